/*
 * Shows a tutorial overlay with one animated hand for a swipe direction. Each Show method turns on
 * the shadow, destroys any earlier hand and creates the direction's prefab at its marker position
 * as a child of this object. _animationHand tracks that single hand, and HideAllTutorial destroys
 * it and hides the shadow.
 */
using UnityEngine;

public class TutorialShadowController : MonoBehaviour
{
    [SerializeField]
    private GameObject _tutorialShadow;

    [SerializeField]
    [Space]
    private GameObject _animationLeftHandPrefab;
    [SerializeField]
    private GameObject _animationRightHandPrefab;
    [SerializeField]
    private GameObject _animationUpHandPrefab;
    [SerializeField]
    private GameObject _animationDownHandPrefab;

    [SerializeField]
    [Space]
    private Transform _animationHandLeftPosition;
    [SerializeField]
    private Transform _animationHandRightPosition;
    [SerializeField]
    private Transform _animationHandUpPosition;
    [SerializeField]
    private Transform _animationHandDownPosition;

    /// <summary>
    /// The one live hand instance; each Show call replaces it, and HideAllTutorial destroys its
    /// object.
    /// </summary>
    private GameObject _animationHand;

    public void ShowTutorialLeft()
    {
        _tutorialShadow.SetActive(true);
        if (_animationHand != null)
        {
            // Destroy takes effect at the end of the frame, but the reference is overwritten right
            // after, so the old hand is never touched again.
            Destroy(_animationHand);
        }
        _animationHand = Instantiate(_animationLeftHandPrefab, _animationHandLeftPosition.position, Quaternion.identity);
        // SetParent keeps the world position by default, so the hand stays on the marker rather
        // than shifting by this transform.
        _animationHand.transform.SetParent(transform);
    }

    public void ShowTutorialRight()
    {
        _tutorialShadow.SetActive(true);
        if (_animationHand != null)
        {
            Destroy(_animationHand);
        }
        _animationHand = Instantiate(_animationRightHandPrefab, _animationHandRightPosition.position, Quaternion.identity);
        _animationHand.transform.SetParent(transform);
    }

    public void ShowTutorialUp()
    {
        _tutorialShadow.SetActive(true);
        if (_animationHand != null)
        {
            Destroy(_animationHand);
        }
        _animationHand = Instantiate(_animationUpHandPrefab, _animationHandUpPosition.position, Quaternion.identity);
        _animationHand.transform.SetParent(transform);
    }

    public void ShowTutorialDown()
    {
        _tutorialShadow.SetActive(true);
        if (_animationHand != null)
        {
            Destroy(_animationHand);
        }
        _animationHand = Instantiate(_animationDownHandPrefab, _animationHandDownPosition.position, Quaternion.identity);
        _animationHand.transform.SetParent(transform);
    }

    /// <summary>
    /// Also works when no hand exists; then only the shadow is hidden.
    /// </summary>
    public void HideAllTutorial()
    {
        if (_animationHand != null)
        {
            Destroy(_animationHand);
        }
        _tutorialShadow.SetActive(false);
    }
}
