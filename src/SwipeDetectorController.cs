/*
 * Detects at most one swipe per press of the mouse or a touch. Once the pointer moves more than a
 * share of the camera height from where the press began, the dominant axis and its sign choose
 * which of four events to raise. A latch blocks further events until release or disable.
 */
using UnityEngine;

public class SwipeDetectorController : MonoBehaviour
{
    public event System.Action onLeftSwipe, onRightSwipe, onUpSwipe, onDownSwipe;

    [SerializeField]
    private float _minVertScreenPart = 0.05f;
    
    private bool _wasSwipe;
    private Vector3 _startPos;
    private float minPixelPath;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _startPos = Input.mousePosition;
        }

        if (Input.GetMouseButton(0) && !_wasSwipe)
        {
            Vector3 currentPos = Input.mousePosition;
            Vector3 offsetVect = currentPos - _startPos;
            // The larger single-axis offset is tested against the threshold, e.g. 0.05 of a 1920
            // px height needs more than 96 px.
            float minDistance = Mathf.Max(Mathf.Abs(offsetVect.x), Mathf.Abs(offsetVect.y));
            if (minDistance > minPixelPath)
            {
                _wasSwipe = true;
                TestTouchPathAndMakeAction(offsetVect);
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            _wasSwipe = false;
        }
    }

    void OnEnable()
    {
        // The threshold is fixed at enable time from the main camera's pixel height.
        minPixelPath = Camera.main.pixelHeight * _minVertScreenPart;
    }

    void OnDisable()
    {
        // Clearing the latch lets the first press after re-enabling trigger a swipe.
        _wasSwipe = false;
    }

    void TestTouchPathAndMakeAction(Vector3 offset)
    {
        // When both axes are equal, the swipe counts as vertical.
        if (Mathf.Abs(offset.x) > Mathf.Abs(offset.y))
        {
            if (offset.x > 0)
            {
                ActionSwipedRight();
            }
            else
            {
                ActionSwipedLeft();
            }
        }
        else
        {
            if (offset.y > 0)
            {
                ActionSwipedUp();
            }
            else
            {
                ActionSwipedDown();
            }
        }
    }

    private void ActionSwipedLeft()
    {
        if (onLeftSwipe != null)
            onLeftSwipe();
    }
    
    private void ActionSwipedRight()
    {
        if (onRightSwipe != null)
            onRightSwipe();
    }

    private void ActionSwipedUp()
    {
        if (onUpSwipe != null)
            onUpSwipe();
    }

    private void ActionSwipedDown()
    {
        if (onDownSwipe != null)
            onDownSwipe();
    }
}
