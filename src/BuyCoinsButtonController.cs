/*
 * Shows a coin purchase button as active or dimmed. It sets the alpha of its text and two images,
 * and turns its Button and EventTrigger on or off together.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BuyCoinsButtonController : MonoBehaviour {
    [SerializeField]
    private Text _text;
    [SerializeField]
    private Image _pic;
    [SerializeField]
    private Image _selfPic;
    [SerializeField]
    private float _disabledOpacity;
    [SerializeField]
    private Button _button;
    [SerializeField]
    private EventTrigger _eventTrigger;

    private bool _enabled;

    public bool Enabled {
        get { return _enabled; }
        set {
            // Only a real change calls UpdateState, so repeated assignments of the same value do
            // nothing.
            if (_enabled != value) {
                _enabled = value;
                UpdateState();
            }
        }
    }

    private void Start() {
        // _enabled starts false, so unless Enabled was set true earlier, the button begins dimmed
        // and not clickable.
        UpdateState();
    }

    void UpdateState() {
        if (_enabled)
        {
            Color textC = _text.color;
            Color picC = _pic.color;
            Color selfPicC = _selfPic.color;

            // Only alpha changes; each colour is read back first so its RGB is kept.
            textC.a = 1;
            picC.a = 1;
            selfPicC.a = 1;

            _text.color = textC;
            _pic.color = picC;
            _selfPic.color = selfPicC;

            _button.interactable = true;
            _eventTrigger.enabled = true;
        }
        else
        {
            Color textC = _text.color;
            Color picC = _pic.color;
            Color selfPicC = _selfPic.color;

            // _disabledOpacity is used as an alpha on the same 0 to 1 scale as the 1 in the
            // enabled branch.
            textC.a = _disabledOpacity;
            picC.a = _disabledOpacity;
            selfPicC.a = _disabledOpacity;

            _text.color = textC;
            _pic.color = picC;
            _selfPic.color = selfPicC;

            _button.interactable = false;
            _eventTrigger.enabled = false;
        }
    }
}
