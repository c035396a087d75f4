/*
 * Sets this button's normal and pressed sprites to the shop-button images of the persister's
 * current character. UpdatePicture relies on the Button and Image that Awake caches.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopButtonController : MonoBehaviour
{
    private Image _untapImage;
    private Button _button;

    // Use this for initialization
    void Awake()
    {
        _button = GetComponent<Button>();
        _untapImage = GetComponent<Image>();
    }

    public void UpdatePicture()
    {
        _untapImage.sprite =
            Singleton<Toolbox>.Instance.statePersister.chars[Singleton<Toolbox>.Instance.statePersister.CurrentCharIndex].shopButton;
        var spriteState = _button.spriteState;
        spriteState.pressedSprite = Singleton<Toolbox>.Instance.statePersister.chars[Singleton<Toolbox>.Instance.statePersister.CurrentCharIndex]
            .shopButtonTapped;
        _button.spriteState = spriteState;
    }
}
