/// <summary>
/// Easing kinds used by Easing.
/// </summary>
public enum EaseAnimator2D
{
    linear,
    easeIn,
    easeOut,
    easeInOut
}

/// <summary>
/// Curve shapes used by Easing.
/// </summary>
public enum Graph
{
    Pow
}
