using System;

namespace FENRIREX
{
	/// <summary>
	/// Editor marker: exposes a property or method to the framework's editor under a display name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
	public class ExposedAttribute : Attribute
	{
		public readonly string displayName;

		public ExposedAttribute(string displayName)
		{
			this.displayName = displayName;
		}
	}
}
