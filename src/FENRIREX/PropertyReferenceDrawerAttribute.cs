using System;

namespace FENRIREX
{
	/// <summary>
	/// Editor marker: the framework's editor draws the class's references in the given mode.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class PropertyReferenceDrawerAttribute : Attribute
	{
		public enum DisplayMode
		{
			FENRIREXMode
		}

		public readonly DisplayMode displayMode;

		public PropertyReferenceDrawerAttribute(DisplayMode displayMode)
		{
			this.displayMode = displayMode;
		}
	}
}
