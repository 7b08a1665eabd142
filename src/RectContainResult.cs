/// <summary>
/// Three-way result of the Rect Contains extension: wholly inside, overlapping, or disjoint.
/// </summary>
public enum RectContainResult
{
	Inside,
	Partial,
	Outside
}
