/*
 * Scales a sprite so it covers the main orthographic camera's view along one or both axes, either
 * at Start or when Resize is called. The camera size is converted to world units and divided by
 * the sprite's unscaled bounds.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ResizerForCamera : MonoBehaviour
{

    public enum ResizeType
    {
        OnlyX,
        OnlyY,
        BothXY,
        /// <summary>
        /// Scales both axes by one shared factor, so the sprite keeps its proportions.
        /// </summary>
        SaveAspect

    }

    public ResizeType resizeType;

    SpriteRenderer _spr;

    /// <summary>
    /// Multiplies every computed scale, so a value above 1 makes the sprite overshoot the view
    /// slightly.
    /// </summary>
    public float resizeFactor = 1.1f;

    public bool resizeOnStart = true;

    private void Awake()
    {
        _spr = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        if (resizeOnStart)
        {
            Resize();
        }
    }

    public void Resize()
    {
        // Bounds come from the sprite asset, not the transform, so repeated calls give the same
        // result.
        Vector2 objectSize = _spr.sprite.bounds.size;

        // An orthographic view is 2 × orthographicSize tall and aspect times that wide. For
        // example, size 5 at aspect 1.6 gives 16 × 10 world units.
        Vector2 cameraSize = new Vector2(Camera.main.aspect * Camera.main.orthographicSize * 2, Camera.main.orthographicSize * 2);

        if (resizeType == ResizeType.SaveAspect)
        {
            float newScale = 1f;
            // The larger ratio is chosen so that both axes are covered and one overflows. For a 4
            // × 4 sprite and a 16 × 10 view, the ratios are 2.5 and 4. The else branch then gives
            // 4 × 1.1 = 4.4.
            if (cameraSize.y / objectSize.y > cameraSize.x / objectSize.x)
            {
                newScale = cameraSize.y / objectSize.y * resizeFactor;
            }
            else
            {
                newScale = cameraSize.x / objectSize.x * resizeFactor;
            }
            // The z scale is kept on every branch. Axes a mode does not touch also keep their
            // current scale.
            transform.localScale = new Vector3(newScale, newScale, transform.localScale.z);
        }
        else if (resizeType == ResizeType.BothXY)
        {
            float newScaleX = cameraSize.x / objectSize.x * resizeFactor;
            float newScaleY = cameraSize.y / objectSize.y * resizeFactor;
            transform.localScale = new Vector3(newScaleX, newScaleY, transform.localScale.z);
        }
        else if (resizeType == ResizeType.OnlyX)
        {
            float newScaleX = cameraSize.x / objectSize.x * resizeFactor;
            transform.localScale = new Vector3(newScaleX, transform.localScale.y, transform.localScale.z);
        }
        else if (resizeType == ResizeType.OnlyY)
        {
            float newScaleY = cameraSize.y / objectSize.y * resizeFactor;
            transform.localScale = new Vector3(transform.localScale.x, newScaleY, transform.localScale.z);
        }
    }

}
