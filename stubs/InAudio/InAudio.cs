// Stands in for InAudio (audio middleware): no sound device, so what plays is logged and kept.
using System.Collections.Generic;
using UnityEngine;

public class InAudioNode : Object
{
    public bool playing;

    public InAudioNode(string name)
    {
        this.name = name;
    }
}

public class InMusicGroup : Object
{
    public bool playing;

    private float _from = 1f, _to = 1f, _start, _duration;
    private bool _eased;

    public InMusicGroup(string name)
    {
        this.name = name;
    }

    public float volume
    {
        get
        {
            // No tween runs; the volume is worked out on each read, so a 2 s fade from 1 to 0 read
            // at 0.5 s gives 0.75, or 0.875 eased.
            float t = _duration <= 0f ? 1f : Mathf.Clamp01((Time.time - _start) / _duration);
            if (_eased)
            {
                t = t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            }
            return _from + (_to - _from) * t;
        }
        set
        {
            _from = _to = value;
            _duration = 0f;
        }
    }

    internal void Fade(float to, float duration, bool eased)
    {
        _from = volume;
        _to = to;
        _start = Time.time;
        _duration = duration;
        _eased = eased;
    }
}

public static class InAudioLeanTween
{
    public enum LeanTweenType
    {
        linear,
        easeInOutQuad
    }
}

public static class InAudio
{
    public static readonly List<string> Played = new List<string>();

    /// <summary>
    /// Plays no sound, and the gameObject is ignored.
    /// </summary>
    public static void Play(GameObject gameObject, InAudioNode node)
    {
        if (node != null)
        {
            node.playing = true;
            Played.Add(node.name);
            Debug.Log("InAudio: play " + node.name);
        }
    }

    public static void Stop(GameObject gameObject, InAudioNode node)
    {
        if (node != null)
        {
            node.playing = false;
            Debug.Log("InAudio: stop " + node.name);
        }
    }

    [RuntimeInitializeOnLoadMethod]
    private static void ResetPlayed()
    {
        Played.Clear();
    }

    public static class Music
    {
        public static void Play(InMusicGroup group)
        {
            Set(group, true, "play");
        }

        public static void Stop(InMusicGroup group)
        {
            Set(group, false, "stop");
        }

        /// <summary>
        /// Pause does what Stop does here: playing goes false and no position is kept to resume
        /// from.
        /// </summary>
        public static void Pause(InMusicGroup group)
        {
            Set(group, false, "pause");
        }

        public static void FadeVolume(InMusicGroup group, float volume, float duration,
            InAudioLeanTween.LeanTweenType type)
        {
            if (group != null)
            {
                group.Fade(volume, duration, type == InAudioLeanTween.LeanTweenType.easeInOutQuad);
                Debug.Log("InAudio: fade " + group.name + " to " + volume + " in " + duration + " s");
            }
        }

        private static void Set(InMusicGroup group, bool playing, string what)
        {
            if (group != null)
            {
                group.playing = playing;
                Debug.Log("InAudio: music " + what + " " + group.name);
            }
        }
    }
}
