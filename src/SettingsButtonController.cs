/*
 * Each click plays a tap sound and toggles the settings panel; HideSettingsButton hides the panel
 * without a sound.
 */
using UnityEngine;

public class SettingsButtonController : MonoBehaviour
{
    public GameObject panel;

    // Use this for initialization
    void Start()
    {
    }

    public void SettingsButtonClicked()
    {
        Singleton<Toolbox>.Instance.soundManager.PlayTapSound();
        if (panel.activeSelf)
        {
            panel.SetActive(false);
        }
        else
        {
            panel.SetActive(true);
        }
    }

    public void HideSettingsButton()
    {
        panel.SetActive(false);
    }
}
