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
/// Curve shapes used by Easing; Pow raises progress to Easing.rate.
/// </summary>
public enum Graph
{
    Pow
}
