/// <summary>
/// Enumerates three angle modes with explicit values zero, one and two.
/// </summary>
public enum StorkeAnimationAngleMode
{
    RotateLeft = 0,
    RotateRight = 1,
    Jitter = 2,
}
