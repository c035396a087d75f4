/*
 * Nudges a set of UI elements by an offset while a button is held and puts them back on release.
 * Leaving and re-entering the button during a hold undoes and then redoes the nudge.
 */
using UnityEngine;

public class ButtonObjectsMover : MonoBehaviour {
    public GameObject[] objectsToMove;
    public Vector2 offset;

    /// <summary>
    /// Anchored positions recorded in Awake and matched to objectsToMove by index, so that array
    /// must not change afterwards.
    /// </summary>
    Vector2[] _defPoses;
    bool _pressed = false;

    void Awake () {
        FixDefPoses();
    }

    void FixDefPoses() {
        _defPoses = new Vector2[objectsToMove.Length];
        for (int i=0; i < objectsToMove.Length; i++) {
            if (objectsToMove[i] != null) {
                _defPoses[i] = objectsToMove[i].GetComponent<RectTransform>().anchoredPosition;
            }
        }
    }

    public void OnButtonDown() {
        _pressed = true;
        PressObjects();
    }

    public void OnButtonUp() {
        _pressed = false;
        ReleaseObjects();
    }

    public void OnPointerEnter() {
        if (_pressed) {
            PressObjects();
        }
    }

    public void OnPointerExit() {
        if (_pressed) {
            ReleaseObjects();
        }
    }

    void PressObjects() {
        for (int i=0; i < objectsToMove.Length; i++) {
            if (objectsToMove[i] != null) {
                // Adds to the current position rather than the recorded one, so two presses
                // without a release move the elements twice.
                objectsToMove[i].GetComponent<RectTransform>().anchoredPosition += offset;
            }
        }
    }

    void ReleaseObjects() {
        for (int i=0; i < objectsToMove.Length; i++) {
            if (objectsToMove[i] != null) {
                // Setting the recorded position, not subtracting, makes repeated releases
                // harmless.
                objectsToMove[i].GetComponent<RectTransform>().anchoredPosition = _defPoses[i];
            }
        }
    }
}
