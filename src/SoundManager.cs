/*
 * Plays game and UI sounds and controls background music through InAudio. Sound effects are gated
 * on the StatePersister's SoundEnabled flag, and starting music is gated on MusicEnabled. The
 * component registers itself on Toolbox in Awake and survives scene loads. It looks up the
 * StatePersister in Start, so every method that reads _sp needs Start to have run first. Each
 * effect plays on this GameObject, which StopScoreCountLoop also targets.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour
{
    [Header("Options")]
    public bool playMusicOnStart;

    [Header("In-game sounds")]

    public InAudioNode shSound;
    public InAudioNode coinSound;
    public InAudioNode deathSound;
    public InAudioNode fullEnergySound;

    [Header("UI sounds")]

    public InAudioNode popupSound;
    public InAudioNode sliderSound;
    public InAudioNode buttonSound;

    public InAudioNode newBestSound;

    public InAudioNode scoreCountLoop;

    [Header("Music")]

    public InMusicGroup musicGroup;

    /// <summary>
    /// Assigned in Start from Toolbox. The sound flags are read through it on every call, so
    /// toggles take effect immediately.
    /// </summary>
    StatePersister _sp;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Singleton<Toolbox>.Instance.soundManager = this;
    }

    // Use this for initialization
    void Start()
    {
        _sp = Singleton<Toolbox>.Instance.statePersister;

        // Music is faded to 0.4 volume over half a second before it is started.
        MusicQuite();

        if (playMusicOnStart)
        {
            PlayMusic();
        }
    }

    public void PlayShSound()
    {
        if (_sp.SoundEnabled)
        {
            InAudio.Play(gameObject, shSound);
        }
    }

    public void PlayNewBestSound()
    {
        if (_sp.SoundEnabled)
        {
            InAudio.Play(gameObject, newBestSound);
        }
    }

    public void PlayTapSound()
    {
        if (_sp.SoundEnabled)
        {
            InAudio.Play(gameObject, buttonSound);
        }
    }

    public void PlayCoinSound()
    {
        if (_sp.SoundEnabled)
        {
            InAudio.Play(gameObject, coinSound);
        }
    }

    public void PlayDeathSound()
    {
        if (_sp.SoundEnabled)
        {
            InAudio.Play(gameObject, deathSound);
        }
    }

    public void PlaySliderSound()
    {
        if (_sp.SoundEnabled)
        {
            InAudio.Play(gameObject, sliderSound);
        }
    }

    public void PlayPopupSound()
    {
        if (_sp.SoundEnabled)
        {
            InAudio.Play(gameObject, popupSound);
        }
    }

    public void PlayFullEnergySound()
    {
        if (_sp.SoundEnabled)
        {
            InAudio.Play(gameObject, fullEnergySound);
        }
    }

    public void PlayCurrentCharSuperStrikeSound()
    {
        if (_sp.SoundEnabled)
        {
            // CurrentCharIndex indexes chars directly, so a stored index outside the array throws
            // here.
            InAudio.Play(gameObject, _sp.chars[_sp.CurrentCharIndex].superSound);
        }
    }

    public void PlayCurrentCharSound()
    {
        if (_sp.SoundEnabled)
        {
            InAudio.Play(gameObject, _sp.chars[_sp.CurrentCharIndex].sound);
        }
    }

    /// <summary>
    /// Plays any node passed in, under the same SoundEnabled gate.
    /// </summary>
    public void PlaySound(InAudioNode sound)
    {
        if (_sp.SoundEnabled)
        {
            InAudio.Play(gameObject, sound);
        }
    }

    public void StartScoreCountLoop()
    {
        if (_sp.SoundEnabled)
        {
            InAudio.Play(gameObject, scoreCountLoop);
        }
    }

    public void StopScoreCountLoop()
    {
        // Not gated on SoundEnabled, so a loop started before sound was turned off can still be
        // stopped.
        InAudio.Stop(gameObject, scoreCountLoop);
    }

    public void PlayMusic()
    {
        // Only this method checks musicGroup for null. The fade, stop, pause and resume calls pass
        // it straight to InAudio.
        if (_sp.MusicEnabled && musicGroup != null)
        {
            InAudio.Music.Play(musicGroup);
        }
    }

    public void MusicLoud()
    {
        // MusicLoud and MusicQuite switch between volumes 1 and 0.4 with a 0.5-second eased fade.
        InAudio.Music.FadeVolume(musicGroup, 1f, 0.5f, InAudioLeanTween.LeanTweenType.easeInOutQuad);
    }

    public void MusicQuite()
    {
        InAudio.Music.FadeVolume(musicGroup, 0.4f, 0.5f, InAudioLeanTween.LeanTweenType.easeInOutQuad);
    }

    public void StopMusic()
    {
        InAudio.Music.Stop(musicGroup);
    }

    public void PauseMusic()
    {
        InAudio.Music.Pause(musicGroup);
    }

    public void ResumeMusic()
    {
        // Unlike PlayMusic, this does not check MusicEnabled.
        InAudio.Music.Play(musicGroup);
    }

}
