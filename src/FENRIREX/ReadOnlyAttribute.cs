using UnityEngine;

namespace FENRIREX
{
	/// <summary>
	/// Editor marker: the field is shown in the inspector but cannot be edited there.
	/// </summary>
	public class ReadOnlyAttribute : PropertyAttribute
	{
	}
}
