// Stands in for iTween (tweening library): each tween is an iTween component on its target, ticking
// in Update on scaled time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs each tween as an iTween component added to its target: a static call reads options from a
/// case-insensitive Hashtable, Update waits out the delay, fixes the start and end, eases on scaled
/// deltaTime, then destroys itself before sending oncomplete.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutQuad,
        easeOutBack,
        easeOutElastic,
        easeInCubic,
        easeOutExpo
    }

    private const int kMoveBy = 0, kMoveTo = 1, kValueTo = 2;

    private static readonly List<iTween> _running = new List<iTween>();

    private int _kind;
    private string _name;
    private float _time, _delay, _elapsed;
    private EaseType _ease;
    private bool _world, _started, _stopped;
    private Vector3 _from, _to, _amount;
    private Transform _toTransform;
    private string _onComplete, _onUpdate;
    private GameObject _onCompleteTarget, _onUpdateTarget;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, kMoveBy);
        // Only x and y override the amount here; a z key is ignored, unlike iTween, which also
        // reads z.
        tween._amount = args["amount"] is Vector3 amount ? amount : Vector3.zero;
        tween._amount.x = Number(args, "x", tween._amount.x);
        tween._amount.y = Number(args, "y", tween._amount.y);
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, kMoveTo);
        // Only a position key sets the goal; x, y and z keys are ignored, unlike iTween, so
        // without position the object moves to the world origin.
        tween._toTransform = args["position"] as Transform;
        tween._to = args["position"] is Vector3 position ? position : Vector3.zero;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, kValueTo);
        tween._from.x = Number(args, "from", 0f);
        tween._to.x = Number(args, "to", 0f);
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Kill();
        }
    }

    public static void StopByName(GameObject target, string name)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            if (tween._name == name)
            {
                tween.Kill();
            }
        }
    }

    public static void StopByName(string name)
    {
        foreach (iTween tween in _running.ToArray())
        {
            if (tween != null && tween._name == name)
            {
                tween.Kill();
            }
        }
    }

    private static iTween Launch(GameObject target, Hashtable args, int kind)
    {
        iTween tween = target.AddComponent<iTween>();
        tween._kind = kind;
        tween._name = args["name"] as string;
        tween._time = Number(args, "time", 1f);
        tween._delay = Number(args, "delay", 0f);
        object ease = args["easetype"];
        tween._ease = ease is string easeName ? (EaseType)Enum.Parse(typeof(EaseType), easeName, true)
            : ease is EaseType easeType ? easeType : EaseType.easeOutExpo;
        tween._world = args["space"] is Space space && space == Space.World;
        tween._onComplete = args["oncomplete"] as string;
        tween._onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
        tween._onUpdate = args["onupdate"] as string;
        tween._onUpdateTarget = args["onupdatetarget"] as GameObject ?? target;
        _running.Add(tween);
        return tween;
    }

    private static float Number(Hashtable args, string key, float fallback)
    {
        return args[key] == null ? fallback : Convert.ToSingle(args[key]);
    }

    private static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.linear:
                return t;
            case EaseType.easeOutQuad:
                return t * (2f - t);
            case EaseType.easeInCubic:
                return t * t * t;
            case EaseType.easeOutBack:
                t -= 1f;
                return t * t * (2.70158f * t + 1.70158f) + 1f;
            case EaseType.easeOutElastic:
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3) + 1);
            default:
                return 1f - (float)Math.Pow(2, -10 * t);
        }
    }

    private void Update()
    {
        if (_stopped)
        {
            return;
        }
        if (!_started)
        {
            _delay -= Time.deltaTime;
            if (_delay > 0f)
            {
                return;
            }
            _started = true;
            _from = _kind == kValueTo ? _from : transform.position;
            if (_kind == kMoveBy)
            {
                _to = _from + (_world ? _amount : transform.rotation * _amount);
            }
            else if (_kind == kMoveTo && _toTransform != null)
            {
                _to = _toTransform.position;
            }
        }
        _elapsed += Time.deltaTime;
        bool done = _elapsed >= _time;
        Vector3 value = done ? _to : _from + (_to - _from) * Ease(_ease, _elapsed / _time);
        if (_kind == kValueTo)
        {
            if (_onUpdate != null && _onUpdateTarget != null)
            {
                _onUpdateTarget.SendMessage(_onUpdate, value.x);
            }
        }
        else
        {
            transform.position = value;
        }
        if (done)
        {
            Kill();
            if (_onComplete != null && _onCompleteTarget != null)
            {
                _onCompleteTarget.SendMessage(_onComplete);
            }
        }
    }

    private void Kill()
    {
        _stopped = true;
        _running.Remove(this);
        Destroy(this);
    }

    private void OnDestroy()
    {
        _running.Remove(this);
    }

    [RuntimeInitializeOnLoadMethod]
    private static void ResetRunning()
    {
        _running.Clear();
    }
}
