/*
 * Plays a hide or unhide animation when the in-app manager's events ask for it, and reports
 * completion through its own events. ScreenHided and ScreenUnhided must be called from outside
 * once the animation finishes; only then do OnHideComplete and OnUnHideComplete fire.
 */
using System;
using UnityEngine;

public class ScreenHiderController : MonoBehaviour {
    public event Action OnHideComplete;
    public event Action OnUnHideComplete;


    private const string kHideAnimatorCode = "Hide";
    private Animator _anim;


    #region MonoBehaviour
    void Awake()
    {
        _anim = GetComponent<Animator>();
    }

    void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable, so a disabled hider ignores the
        // manager's requests.
        Toolbox.Instance.inAppManager.OnNeedToHideScreen += HideScreenWithConnecting;
        Toolbox.Instance.inAppManager.OnNeedToUnHideScreen += UnhideScreen;
    }

    void OnDisable()
    {
        // The unsubscribe is skipped when Toolbox.Instance is null.
        if(Toolbox.Instance != null)
        {
            Toolbox.Instance.inAppManager.OnNeedToHideScreen -= HideScreenWithConnecting;
            Toolbox.Instance.inAppManager.OnNeedToUnHideScreen -= UnhideScreen;
        }
    }
    #endregion

    #region public methods
    public void HideScreenWithConnecting()
    {
        _anim.SetBool(kHideAnimatorCode, true);
    }

    public void UnhideScreen()
    {
        _anim.SetBool(kHideAnimatorCode, false);
    }

    public void ScreenUnhided()
    {
        if(OnUnHideComplete != null)
        {
            OnUnHideComplete();            
        }
    }

    public void ScreenHided()
    {
        if(OnHideComplete != null)
        {
            OnHideComplete();            
        }
    }
    #endregion
}
