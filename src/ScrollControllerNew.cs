/*
 * Runs a looping horizontal carousel of UI elements. Drags move every element by the pointer
 * delta, and a fast release becomes a per-frame spin that slows down until the element nearest the
 * centre snaps to the middle. Elements that pass the left or right border jump to the other end,
 * so the strip wraps around. Each move rescales the elements near the centre, and when the nearest
 * index changes it plays a slider sound and raises onCharChangedInShop. Indices into _objects are
 * used directly as character indices in the state persister.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollControllerNew : MonoBehaviour
{
    [Header("Scroll settings")]
    [SerializeField]
    private float _speedToStartSpin = 5f;

    [SerializeField]
    private float _speedToStopSpin = 1f;

    [SerializeField]
    private float _decelerationFactor = 0.95f;

    [SerializeField]
    private float _spacing = 16f;

    [SerializeField]
    [Space]
    private float _centerObjectScale = 2f;

    /// <summary>
    /// Fraction of the panel width, measured from its centre, inside which elements grow toward
    /// _centerObjectScale; outside that zone they stay at scale 1.
    /// </summary>
    [SerializeField]
    private float _procentWidthToStartScale = 0.25f;

    [SerializeField]
    [Space]
    private RectTransform[] _objects;

    [SerializeField]
    [Space]
    private Material _bwMaterial;

    public event System.Action<int> onCharChangedInShop;

    private int _currentShopCharIndex;
    private SoundManager _sm;
    private StatePersister _sp;
    private ScrollState _scrollState = ScrollState.Nothing;

    private float _elementWidth;
    private float _selfWidth;
    private float _allObjectsWidth;

    private float _spiningSpeed;
    /// <summary>
    /// The same elements as _objects, kept in left-to-right visual order so that the first and last
    /// entries are the ones that wrap; _objects keeps inspector order, whose indices are the
    /// character indices.
    /// </summary>
    private List<RectTransform> _objectsPositionList;

    private float _leftBorder;
    private float _rightBorder;
    private float _dragFactor;

    void Awake()
    {
        _sm = Singleton<Toolbox>.Instance.soundManager;
        _sp = Singleton<Toolbox>.Instance.statePersister;
        _elementWidth = _objects[0].sizeDelta.x;
        _selfWidth = transform.root.GetComponent<RectTransform>().sizeDelta.x;
        // Total strip width: for 5 elements 100 wide with spacing 16 it is 500 + 64 = 564.
        _allObjectsWidth = _elementWidth * _objects.Length + _spacing * (_objects.Length - 1);
    }

    void Start()
    {
        _objectsPositionList = _objects.ToList();
        // With that strip and a 400-wide panel, the left border is -164 + 200 = 36 and the right
        // border is 564 - 50 = 514.
        _leftBorder = 0f - (_allObjectsWidth - _selfWidth) + _selfWidth / 2f;
        _rightBorder = _selfWidth + (_allObjectsWidth - _selfWidth) - _elementWidth / 2f;
        // Converts screen-pixel deltas into canvas units of the reference resolution, e.g. 1080 /
        // 720 = 1.5.
        _dragFactor = Screen.width / transform.root.
            GetComponent<CanvasScaler>().referenceResolution.x;
        // Set before the move, so centring on the saved character counts as no change and plays no
        // sound or event.
        _currentShopCharIndex = _sp.CurrentCharIndex;
        MoveToObject(_sp.CurrentCharIndex);
    }

    void Update()
    {
        if (_scrollState == ScrollState.Drugging || _scrollState == ScrollState.Spinnig)
        {
            CheckAndTransferElementOnMove();
        }

        if (_scrollState == ScrollState.Spinnig)
        {
            Spin();
        }
    }

    void OnEnable()
    {
        UpdateColors();
    }

    public void OnBeginDrag(BaseEventData data)
    {
        // A new drag may start from rest or interrupt a spin.
        if (_scrollState != ScrollState.Nothing && _scrollState != ScrollState.Spinnig)
            return;
        _scrollState = ScrollState.Drugging;
    }

    public void OnDrag(BaseEventData data)
    {
        if (_scrollState != ScrollState.Drugging)
            return;
        if (data is PointerEventData touchData)
        {
            float distance = touchData.delta.x;
            MoveObjects(distance / _dragFactor);
        }
    }

    public void OnEndDrug(BaseEventData data)
    {
        if (_scrollState != ScrollState.Drugging)
            return;
        _scrollState = ScrollState.Nothing;
        
        if (data is PointerEventData touchData)
        {
            float distance = touchData.delta.x;
            // The release speed is the last frame's pointer delta. Above the threshold it is
            // clamped to 4% of screen width: 70 px on a 1000 px screen becomes 40, then 40 / 1.25
            // = 32 canvas units per frame.
            if (Mathf.Abs(distance) > _speedToStartSpin)
            {
                if (Mathf.Abs(distance) > Screen.width * 0.04f)
                {
                    if (distance < 0)
                    {
                        distance = Screen.width * -0.04f;
                    }
                    else
                    {
                        distance = Screen.width * 0.04f;
                    }
                }
                _spiningSpeed = distance / _dragFactor;
                _scrollState = ScrollState.Spinnig;
            }
            else
            {
                StabilizeOnNearest();
            }
        }
    }

    void Spin()
    {
        MoveObjects(_spiningSpeed);
        // Speed decays by the same factor each frame, so 32 at 0.95 falls below 1 after about 68
        // frames.
        _spiningSpeed *= _decelerationFactor;
        if (Mathf.Abs(_spiningSpeed) < _speedToStopSpin)
        {
            _scrollState = ScrollState.Nothing;
            StabilizeOnNearest();
        }
    }

    void CheckAndTransferElementOnMove()
    {
        // The loop is capped at Count and stops at the first element still inside the border. Each
        // wrapped element is placed one step after the current last one and moved to the end of
        // the list.
        for (int i = 0; i < _objectsPositionList.Count; i++)
        {
            RectTransform elementToMoveMin = _objectsPositionList[0];
            RectTransform elementToMoveMax = _objectsPositionList[_objectsPositionList.Count - 1];
        
            if (elementToMoveMin.anchoredPosition.x < _leftBorder)
            {
                float newPosX = elementToMoveMax.anchoredPosition.x + _elementWidth + _spacing;
                Vector2 newMinPos = elementToMoveMin.anchoredPosition;
                newMinPos.x = newPosX;
                elementToMoveMin.anchoredPosition = newMinPos;
                _objectsPositionList.Remove(elementToMoveMin);
                _objectsPositionList.Add(elementToMoveMin);
            }
            else
            {
                break;
            }
        }

        // Mirror pass: an element past the right border goes one step before the current first one
        // and moves to the front of the list.
        for (int i = _objectsPositionList.Count - 1; i >= 0; i--)
        {
            RectTransform elementToMoveMin = _objectsPositionList[0];
            RectTransform elementToMoveMax = _objectsPositionList[_objectsPositionList.Count - 1];
        
            if (elementToMoveMax.anchoredPosition.x > _rightBorder)
            {
                float newPosX = elementToMoveMin.anchoredPosition.x - _elementWidth - _spacing;
                Vector2 newMaxPos = elementToMoveMax.anchoredPosition;
                newMaxPos.x = newPosX;
                elementToMoveMax.anchoredPosition = newMaxPos;
                _objectsPositionList.Remove(elementToMoveMax);
                _objectsPositionList.Insert(0, elementToMoveMax);
            }
            else
            {
                break;
            }
        }
    }

    void MoveObjects(float offset)
    {
        for (int i = 0; i < _objects.Length; i++)
        {
            RectTransform obj = _objects[i];
            Vector2 newPos = obj.anchoredPosition;
            newPos.x += offset;
            obj.anchoredPosition = newPos;
        }
        ScaleElements();
        // The nearest index comes from _objects order, so it stays the character index however the
        // elements have wrapped.
        int nearestIndex = GetNearestToCenterCharIndex();
        if (_currentShopCharIndex != nearestIndex)
        {
            _sm.PlaySliderSound();
            _currentShopCharIndex = nearestIndex;
            if (onCharChangedInShop != null)
                onCharChangedInShop(_currentShopCharIndex);
        }
    }

    void ScaleElements()
    {
        float middle = _selfWidth / 2f;
        float startScale = _selfWidth * _procentWidthToStartScale;
        for (int i = 0; i < _objectsPositionList.Count; i++)
        {
            var distFromMiddle = Mathf.Abs(middle - _objectsPositionList[i].anchoredPosition.x);
            if (distFromMiddle < startScale)
            {
                // Linear from _centerObjectScale at the centre down to 1 at the edge of the zone:
                // a zone of 100, distance 50 and scale 2 give 1.5.
                float newScale = (1 - distFromMiddle / startScale) * (_centerObjectScale - 1) + 1;
                _objectsPositionList[i].localScale = new Vector3(newScale, newScale, 1);
            }
            else
            {
                _objectsPositionList[i].localScale = Vector3.one;
            }
        }
    }

    void StabilizeOnNearest()
    {
        int nearestIndex = GetNearestToCenterCharIndex();
        MoveToObject(nearestIndex, true);
    }

    void MoveToObject(int objectIndex, bool afterStabilization = false)
    {
        // Shifts everything so the chosen element lands at the panel centre, then wraps any
        // elements pushed past a border; this move can still raise the change event.
        _scrollState = ScrollState.Stabilizing;
        float toMove = _selfWidth / 2f - _objects[objectIndex].anchoredPosition.x;
        MoveObjects(toMove);
        CheckAndTransferElementOnMove();
        _scrollState = ScrollState.Nothing;
        if (afterStabilization)
        {
            // Only a snap after a drag or spin plays the character's own sound; the first
            // placement in Start does not.
            _sm.PlaySound(_sp.chars[objectIndex].sound);
        }
    }

    int GetNearestToCenterCharIndex()
    {
        // The strict comparison keeps the lowest index on ties.
        float minDistance = float.MaxValue;
        int nearestObjectIndex = 0;
        for (int i = 0; i < _objects.Length; i++)
        {
            float distance = _selfWidth / 2f - _objects[i].anchoredPosition.x;
            float absDistance = Mathf.Abs(distance);
            float absMinDistance = Mathf.Abs(minDistance);
            if (absDistance < absMinDistance)
            {
                nearestObjectIndex = i;
                minDistance = distance;
            }
        }

        return nearestObjectIndex;
    }

    public void UpdateColors()
    {
        for (int i = 0; i < _objects.Length; i++)
        {
            // Needs a child named CharImage with an Image. Characters not yet opened get the
            // black-and-white material, and opened ones get the default material.
            Image img = _objects[i].Find("CharImage").GetComponent<Image>();
            if (!_sp.IfCharOpenedByIndex(i))
            {
                img.material = _bwMaterial;
            }
            else
            {
                img.material = null;
            }
        }
    }

    private enum ScrollState
    {
        Drugging,
        Spinnig,
        Stabilizing,
        Nothing
    }
}
