/*
 * Scales a sprite at Start so it covers the main camera's view. When autoDisableSprite is set, it
 * also shows the sprite each frame only while the shared state reports readyForSuperStrike.
 */
using UnityEngine;

[RequireComponent (typeof (SpriteRenderer))]
public class OverlayController : MonoBehaviour {
    private SpriteRenderer _spr;
    private StatePersister _sp;

    //Options
    public float resizeFactor = 1.1f;
    public bool savePictureAspect;
    public bool autoResize = true;
    public bool autoDisableSprite;

    // Use this for initialization
    void Awake () {
        _spr = GetComponent<SpriteRenderer>();
        _sp = Singleton<Toolbox>.Instance.statePersister;
    }

    void Start () {
        if (autoResize) {
            Resize();
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (autoDisableSprite) {
            if (_sp.readyForSuperStrike) {
                _spr.enabled = true;
            } else {
                _spr.enabled = false;
            }
        }

    }

    void Resize() {
        Vector2 sprSize = _spr.sprite.bounds.size;
        // Visible area in world units: the height is twice orthographicSize and the width is that
        // height times the aspect.
        Vector2 windowSize = new Vector2(Camera.main.aspect * Camera.main.orthographicSize * 2, Camera.main.orthographicSize * 2);

        if (savePictureAspect) {
            float overlayScale = 1;
            // To keep the aspect, the larger of the two ratios is used so both sides are covered.
            // Example: a 16 by 10 view and a 4 by 4 sprite give ratios 4 and 2.5, so the scale is
            // 4 times 1.1, or 4.4.
            if (windowSize.y / sprSize.y > windowSize.x / sprSize.x) {
                //Can't scale on X properly bc of y
                overlayScale = windowSize.y / sprSize.y * resizeFactor;
            } else {
                overlayScale = windowSize.x / sprSize.x * resizeFactor;
            }
            transform.localScale = new Vector3(overlayScale, overlayScale, transform.localScale.z);

        } else {
            // Without aspect, each axis is stretched separately to the view size times
            // resizeFactor.
            float overlayScaleX = windowSize.x / sprSize.x * resizeFactor;
            float overlayScaleY = windowSize.y / sprSize.y * resizeFactor;
            transform.localScale = new Vector3(overlayScaleX, overlayScaleY, transform.localScale.z);
        }
    }
}
