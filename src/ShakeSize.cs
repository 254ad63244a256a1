/// <summary>
/// Camera shake strength: CameraShake starts them at 0.1, 0.2 and 0.4.
/// </summary>
public enum ShakeSize {
    SMALL, MEDIUM, LARGE
}
