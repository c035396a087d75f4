/*
 * Drives one enemy: it falls in to startPoint, advances one fixed step per Step call along its
 * direction, and then either reaches the player through a delayed last-chance call or is knocked
 * off screen. Every movement tween is named with kActionName, so a new move stops the previous
 * one; the fly-away tween is not named. Outcomes go to two callbacks set by the owner. _killed,
 * reset in OnEnable, blocks further moves and reports once the enemy is dying.
 */
using UnityEngine;
using System;
using EZObjectPools;

public class EnemyController : MonoBehaviour {
    private const string kActionName = "MoveAction";

    private Animator _anim;

    //Activate enemy
    [HideInInspector]
    public Action<EnemyController> EnemyReachedPlayerAction;
    [HideInInspector]
    public Action<EnemyController> EnemyKilledByBolid;

    public float stepSize;
    public GameObject shadow;

    /// <summary>
    /// The four real directions map to Animator State 0 to 3, and DirectionsNumber equals that
    /// count, 4. FlyAwayAndDie sets State 4.
    /// </summary>
    public enum EnemyDirection {kEnemyUp, kEnemyDown, kEnemyLeft, kEnemyRight, DirectionsNumber};

    public EnemyDirection EnemyDir {
        get {
            return _dir;
        }
        set
        {
            _dir = value;
            // Needs Awake to have run, because SetEnemyDirection uses _anim and _spr.
            SetEnemyDirection(_dir);
        }
    }

    private EnemyDirection _dir;

    //Death paratemers
    private bool _killed;

    private SpriteRenderer _spr;

    public Transform startPoint;

    [Header("Coin")]
    public GameObject coin;
    public float coinFlyHeight = 30;
    public float coinFlyWidth = 15;
    public float coinFlyTime = 0.5f;

    [HideInInspector]
    public EZObjectPool particleExplPool;
    [HideInInspector]
    public EZObjectPool particleTrailPool;

    void Awake() {
        _anim = GetComponent<Animator>();
        _spr = GetComponent<SpriteRenderer>();
    }

    void OnEnable() {
        iTween.Stop(this.gameObject);
        _killed = false;

        // Clearing tweens and pending invokes here means a re-enabled object keeps no move or
        // KillPlayer call from earlier use.
        CancelInvoke();
    }

    void OnDisable() {
        CancelInvoke();
    }

    public void FlyAwayAndDie() {
        if (_killed) {
            return;
        }
        // Cancels a pending last-chance call so the dying enemy cannot still report reaching the
        // player.
        CancelInvoke("KillPlayer");
        _killed = true;

        iTween.StopByName(this.gameObject, kActionName);

        ProduceCoinIfNeeded();

        _spr.sortingLayerName = "FlyingPlayer";

        particleExplPool.TryGetNextObject(transform.position, Quaternion.identity);

        _anim.SetInteger("State", 4);

        shadow.SetActive(false);

        float randomFactor = UnityEngine.Random.Range(0f, 7f) - 3f;
        // Range(0, 7) - 3 lies in -3..4, so randomFactor lies in -0.25..0.45 and sets the sideways
        // drift as a fraction of the screen.
        randomFactor = randomFactor / 10 + 0.05f;
         
        int shiftDirectionSign = UnityEngine.Random.Range(0, 2);
        if (shiftDirectionSign == 0)
        {
            shiftDirectionSign = -1;
        }
        
        float vertSize = Camera.main.orthographicSize * 2;
        // Screen size in world units. Example: orthographicSize 5 and aspect 1.6 give a view 10
        // high and 16 wide, so a right-side enemy flies 8 right and between -2.5 and 4.5
        // vertically.
        float horSize = Camera.main.orthographicSize * 2 * Camera.main.aspect;

        Vector3 amount = Vector3.zero;
        switch (_dir)
        {
            case EnemyDirection.kEnemyRight:
                amount = new Vector3(horSize / 2, vertSize * randomFactor);
                break;
            case EnemyDirection.kEnemyLeft:
                amount = new Vector3(-horSize / 2, vertSize * randomFactor);
                break;
            case EnemyDirection.kEnemyUp:
                amount = new Vector3(horSize * randomFactor, vertSize / 2);
                break;
            case EnemyDirection.kEnemyDown:
                amount = new Vector3(horSize * randomFactor, -vertSize / 2);
                break;
            default:
                break;
        }

        iTween.MoveBy(this.gameObject, iTween.Hash("amount", amount, "time", Constants.kEnemyFlyAwayTime, "easetype", iTween.EaseType.linear, "space", Space.World));

        GameObject trail;
        if (particleTrailPool.TryGetNextObject(transform.position, Quaternion.identity, out trail))
        {
            // The trail gets the same offset but without World space, so it moves in its own local
            // space.
            iTween.MoveBy(trail, iTween.Hash("amount", amount, "time", Constants.kEnemyFlyAwayTime, "easetype", iTween.EaseType.linear));
        }
        
        // Destruction is timed to the end of the fly-away tween.
        Destroy(this.gameObject, Constants.kEnemyFlyAwayTime);
    }

    public void Step() {
        if (_killed) {
            return;
        }
        iTween.StopByName(this.gameObject, kActionName);

        Vector3 amount = Vector3.zero;

        if (_dir == EnemyDirection.kEnemyLeft) {
            // Direction names where the enemy stands: one on the left moves right and one above
            // moves down, each by stepSize.
            amount.x += stepSize;
        } else if (_dir == EnemyDirection.kEnemyRight) {
            amount.x -= stepSize;
        } else if (_dir == EnemyDirection.kEnemyUp) {
            amount.y -= stepSize;
        } else if (_dir == EnemyDirection.kEnemyDown) {
            amount.y += stepSize;
        }

        // The unfinished step was stopped above where it stood, so this step starts from there and
        // lasts kEnemyMoveTime.
        iTween.MoveBy(this.gameObject, iTween.Hash("name", kActionName, "amount", amount, "time", Constants.kEnemyMoveTime));
    }

    public void MakeFirstFlyStep() {
        iTween.StopByName(this.gameObject, kActionName);
        // easeOutBack overshoots startPoint slightly before settling on it.
        iTween.MoveTo(this.gameObject, iTween.Hash("position", startPoint, "time", Constants.kEnemyFallTime, "easetype", iTween.EaseType.easeOutBack, "name", kActionName));
    }

    public void StartLastChance() {
        // KillPlayer fires after LastChanceTime seconds, unless FlyAwayAndDie or disabling cancels
        // it first.
        Invoke("KillPlayer", Singleton<Toolbox>.Instance.statePersister.LastChanceTime);
    }

    //PRIVATE

    private void SetEnemyDirection(EnemyDirection dir) {
        _anim.SetInteger("State", (int)dir);

        switch (dir)
        {
            case EnemyDirection.kEnemyDown:
                _spr.sortingLayerName = "EnemyDown";
                break;
            case EnemyDirection.kEnemyUp:
                _spr.sortingLayerName = "EnemyUp";
                break;
            case EnemyDirection.kEnemyLeft:
            case EnemyDirection.kEnemyRight:
                _spr.sortingLayerName = "EnemyLeftRight";
                break;
            default:
                break;
        }
    }


    private void OnTriggerEnter2D(Collider2D other) {
        if (_killed) {
            return;
        }

        if (other.CompareTag("Bolid")) {
            EnemyKilledByBolid(this);
        }
    }

    private void KillPlayer() {
        // The call arrives late through Invoke, so both the subscriber and _killed are checked at
        // that moment.
        if (EnemyReachedPlayerAction != null && !_killed)
        {
            EnemyReachedPlayerAction(this);
        }
    }

    private void ProduceCoinIfNeeded() {
        if (coin != null) {
            GameObject coinObj = Instantiate(coin, transform.position, Quaternion.identity);

            int shiftDirectionSign = UnityEngine.Random.Range(0, 2);
            if (shiftDirectionSign == 0)
            {
                shiftDirectionSign = -1;
            }

            // The coin rises coinFlyHeight and drifts coinFlyWidth to a random side over
            // coinFlyTime.
            iTween.MoveBy(coinObj, iTween.Hash("y", coinFlyHeight, "x", coinFlyWidth*shiftDirectionSign, "time", coinFlyTime));

            Singleton<Toolbox>.Instance.soundManager.PlayCoinSound();
        }
    }
}
