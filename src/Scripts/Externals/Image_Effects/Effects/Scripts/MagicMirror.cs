/// <summary>
/// Enumerates three combine modes with explicit values zero, one and two.
/// </summary>
public enum CombineMode
{
	Max = 0,
	Min = 1,
	Intensity = 2,
}
