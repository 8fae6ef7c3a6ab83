/// <summary>
/// Lists easing curve shapes, from an instant step up to quintic.
/// </summary>
public enum EasingType
{
    Step,
    Linear,
    Sine,
    Quadratic,
    Cubic,
    Quartic,
    Quintic
}
