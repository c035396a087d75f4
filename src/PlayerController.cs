/*
 * Drives the player character: it picks the character's animation set and super-strike projectile
 * pool, plays hit effects and punch sounds, throws the body off screen on death, and runs the
 * timed super strike. Start records the spawn position and applies the character index from the
 * shared StatePersister, and ResetChar later puts the player back at that position. SuperStrike
 * switches the shared game state, then a coroutine fires several rounds of projectiles in eight
 * directions. It raises the inspector events for camera shake and enemy clearing on each round,
 * and finally restores the running state. How the projectiles behave depends on bolidType, which
 * SetChar copies from the current character's data.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using EZObjectPools;

public class PlayerController : MonoBehaviour {
	/// <summary>
	/// Number of rounds in one super strike; each round is followed by a wait of
	/// Constants.kSuperStrikePause seconds.
	/// </summary>
	private const int kNumberOfSuperStrikes = 3;
	/// <summary>
	/// World-space offset that each moving projectile travels along every axis it moves on;
	/// diagonal ones move this far on both x and y, about 141 units along the diagonal.
	/// </summary>
	private const float kSuperStrikeDistance = 100.0f;

	#region Inspector Variables
	[Header("Atttack points")]
	public Transform attackPointLeft;
	public Transform attackPointRight;
	public Transform attackPointUp;
	public Transform attackPointUpLeft;
	public Transform attackPointUpRight;
	public Transform attackPointDown;
	public Transform attackPointDownLeft;
	public Transform attackPointDownRight;

	[Space]
	public UnityEvent ShakeCamera;
	public UnityEvent ActivateAfterStrikePause;
	public UnityEvent ClearEnemyArrays;
	#endregion

	/// <summary>
	/// These pools supply the death particle trail and the directional hit effects; when a pool has
	/// no free object, that effect is simply not shown.
	/// </summary>
	public EZObjectPool particleTrailPool;
	public EZObjectPool attackEffectsPool;

	[HideInInspector]
	public StatePersister.BolidType bolidType;


	private Animator _anim;
	private Vector3 _defPos;
	/// <summary>
	/// Pool built from the current character's projectile prefab; it is rebuilt only when the
	/// character index changes.
	/// </summary>
	private EZObjectPool _bolidsPool;
	/// <summary>
	/// Used by index: 0 is the empty punch sound, and 1 and 2 are the two hit sounds PlayPunch
	/// picks between.
	/// </summary>
	private AudioSource[] _audS;
	/// <summary>
	/// Starts at -1 so the first SetChar call always counts as a change and builds the pool.
	/// </summary>
	private int _currentCharIndex = -1;
	/// <summary>
	/// Punches counted since the last character voice line; it is reset to 1 after each voice line.
	/// </summary>
	private int _charSoundCounter;
	private StatePersister _sp;


	#region Monobehaviour
	void Awake() {
		_anim = GetComponent<Animator>();
		_audS = GetComponents<AudioSource>();
		// Fetched in Awake so that Start, and the SetChar call it makes, can rely on it.
		_sp = Toolbox.Instance.statePersister;
	}

	void Start() {
		// Captured before SetChar runs, so ResetChar can return the player to this spot.
		_defPos = transform.position;
		SetChar(_sp.CurrentCharIndex);
	}
	#endregion


	#region public methods
	//sets new char
	public void SetChar(int charIndex)
	{
		// Restores the normal sorting layer, undoing the FlyingPlayer layer that Die sets.
		GetComponent<SpriteRenderer>().sortingLayerName = "Player";
		if(_currentCharIndex != charIndex)
		{
			if(_bolidsPool != null)
			{
				// The previous character's pool is deleted before the new character's pool is
				// created.
				_bolidsPool.DeletePool(true);
			}

			_currentCharIndex = charIndex;
			_anim.SetInteger(Constants.kCharNumber, charIndex);
			// Creates 16 pooled copies of the character's bolid prefab; each Objects or Lights
			// round asks the pool for up to eight of them.
			_bolidsPool = EZObjectPool.CreateObjectPool(_sp.chars[_currentCharIndex].bolid, "BolidsPool", 16, true, true);
		}
		// Runs on every call, even when the index is unchanged, so ResetChar can revive the same
		// character without rebuilding its pool.
		_anim.SetInteger(Constants.kCharAction, Constants.kCharActionAlive);
		_anim.SetTrigger(Constants.kResetCharTrigger);
		// Reads the type through the persister's current index, not through the charIndex
		// argument.
		bolidType = _sp.chars[_sp.CurrentCharIndex].bolidType;
	}


	public void ResetChar()
	{
		transform.position = _defPos;
		// Passing the index that is already active skips pool recreation and only resets the
		// animator state.
		SetChar(_currentCharIndex);
	}


	public void SuperStrike()
	{
		// The state is set before the coroutine starts, and PerformSuperStrike sets it back to
		// GameRunning after the last round.
		_sp.gameState = Constants.GameState.GamePerformingSuperStrike;
		StartCoroutine(PerformSuperStrike());
	}


	public void Die(EnemyController.EnemyDirection deadFromDir, float delay)
	{
		// Switches the animator to the dead state; SetChar sets it back to alive.
		_anim.SetInteger(Constants.kCharAction, Constants.kCharActionDead);
		GetComponent<SpriteRenderer>().sortingLayerName = "FlyingPlayer";
		
		// A float Random.Range includes both ends, so this gives -3..4 before scaling.
		float randPos = Random.Range(0.0f, 7.0f) - 3.0f;
        // After scaling the range is -0.25..0.45; for example, a roll of 5 becomes 2 and then
        // 0.25.
        randPos = (randPos / 10.0f) + 0.05f;  //centralize player and flown direction;
		int dirSign = Random.Range(0, 2);
		if(dirSign == 0)
		{
			dirSign = -1;
		}

		// Visible world-space size of the orthographic camera; for example, orthographicSize 5
		// with aspect 1.6 gives a view 10 high and 16 wide.
		float screenHeight = Camera.main.orthographicSize * 2.0f;
		float screenWidth = (Camera.main.orthographicSize * 2.0f) * Camera.main.aspect;
		Vector3 diff = Vector3.zero;
		// The body is thrown away from the enemy by half a screen, with the cross-axis offset
		// taken from randPos; any direction value other than these four leaves diff at zero, so
		// the body stays put.
		switch(deadFromDir)
		{
		case EnemyController.EnemyDirection.kEnemyRight:
			diff = new Vector3(-screenWidth/2.0f, screenHeight * randPos);
			break;
		case EnemyController.EnemyDirection.kEnemyLeft:
			diff = new Vector3(screenWidth/2.0f, screenHeight * randPos);
			break;
		case EnemyController.EnemyDirection.kEnemyUp:
			diff = new Vector3(screenWidth * randPos, -screenHeight/2.0f);
			break;
		case EnemyController.EnemyDirection.kEnemyDown:
			diff = new Vector3(screenWidth * randPos, screenHeight/2.0f);
			break;
		}

		// Example: a hit from the right on the 10 by 16 view above, with randPos 0.25, gives (-8,
		// 2.5), which becomes (-12, 3.75) after scaling.
		diff *= 1.5f;
		
		// This move waits for the caller's delay; the trail below does not.
		iTween.MoveBy(gameObject, 
		              iTween.Hash("amount", diff,
		            "time", 0.48f,
                    "easetype", iTween.EaseType.easeOutQuad,
		            "space", Space.World,
		            "delay", delay));
		
		GameObject particleTrail;
		// The trail starts from the body's current position and covers the same offset in 0.3 s
		// with no delay, so it runs ahead of the body's 0.48 s move.
		bool available = particleTrailPool.TryGetNextObject(transform.position, Quaternion.identity, out particleTrail);
		if(available == true)
		{
			iTween.MoveBy(particleTrail, 
			              iTween.Hash("amount", diff, 
			            "time", 0.3f, 
			            "easetype", iTween.EaseType.linear));
		}


	}


	//function called by AnimationEvents
	public void PlayEmptyPunch()
	{
		_audS[0].Play();
	}
	public void PlayPunch()
	{
		// Each punch has a 15 percent chance of a voice line, but only once at least three punches
		// have been counted.
		int percentageInt = 15; 
		int charSoundMinPause = 3;  //attacking count before sound comes out

		if(_sp.SoundEnabled == true)
		{
			_charSoundCounter++;  //depends on attacking count before sound comes out;
			int result = Random.Range(0, 100);  //randomly sets sound up;
			// Because the counter restarts at 1 after a voice line, it reaches 3 two punches
			// later, so at least two plain punches separate voice lines.
			if(result < percentageInt && _charSoundCounter >= charSoundMinPause)
			{
				Toolbox.Instance.soundManager.PlayCurrentCharSound();
				_charSoundCounter = 1;
			}

			// An int Random.Range excludes the upper bound, so this picks 0 or 1 with equal odds.
			int soundIndex = Random.Range(0, 2);
			if(soundIndex == 0)
			{
				_audS[1].Play();
			}
			else
			{
				_audS[2].Play();
			}
		}
	}
	#endregion


	#region Animations
	/// <summary>
	/// Each hit method places a pooled effect at an attack point and fires the matching effect and
	/// character triggers; if the pool is empty, the effect is skipped but the character trigger
	/// still fires.
	/// </summary>
	public void AnimateHitLeft()
	{
		GameObject effect;
		// The left hit uses the right attack point, and AnimateHitRight uses the left one.
		if(attackEffectsPool.TryGetNextObject(attackPointRight.position, Quaternion.identity, out effect))
		{
			effect.GetComponent<Animator>().SetTrigger(Constants.kAttackEffectLeftTrigger);
		}
		_anim.SetTrigger(Constants.kCharActionHitLeftTrigger);
	}
	public void AnimateHitRight()
	{
		GameObject effect;
		if(attackEffectsPool.TryGetNextObject(attackPointLeft.position, Quaternion.identity, out effect))
		{
			effect.GetComponent<Animator>().SetTrigger(Constants.kAttackEffectRightTrigger);
		}
		_anim.SetTrigger(Constants.kCharActionHitRightTrigger);
	}
	public void AnimateHitUp()
	{
		GameObject effect;
		if(attackEffectsPool.TryGetNextObject(attackPointUp.position, Quaternion.identity, out effect))
		{
			effect.GetComponent<Animator>().SetTrigger(Constants.kAttackEffectUpTrigger);
		}
		_anim.SetTrigger(Constants.kCharActionHitUpTrigger);
	}
	public void AnimateHitDown()
	{
		GameObject effect;
		if(attackEffectsPool.TryGetNextObject(attackPointDown.position, Quaternion.identity, out effect))
		{
			effect.GetComponent<Animator>().SetTrigger(Constants.kAttackEffectDownTrigger);
		}
		_anim.SetTrigger(Constants.kCharActionHitDownTrigger);
	}
	#endregion


	#region super strike
	/// <summary>
	/// Runs as a coroutine so the rounds are spaced by kSuperStrikePause; with three rounds, the
	/// strike lasts about three pauses before the state returns to GameRunning.
	/// </summary>
	private IEnumerator PerformSuperStrike()
	{
		Toolbox.Instance.soundManager.PlayCurrentCharSuperStrikeSound();

		for(int i = 0; i < kNumberOfSuperStrikes; ++i)
		{
			_anim.SetTrigger(Constants.kCharActionSuperTrigger);
			ShakeCamera.Invoke();
			GenerateAndPushBolids();
			// Raised right after each round's projectiles are spawned, before the wait.
			ClearEnemyArrays.Invoke();
			yield return new WaitForSeconds(Constants.kSuperStrikePause);
		}
		
		// Raised once after the final pause, just before the game state returns to normal play.
		ActivateAfterStrikePause.Invoke();
		_sp.gameState = Constants.GameState.GameRunning;
	}
	
	// Спавнии суперстрейк
	void GenerateAndPushBolids()
	{
		// Objects bolids are pooled and moved 100 units in world space by iTween; their
		// rotation makes the sprite face the way it travels.
		if(bolidType == StatePersister.BolidType.Objects)
		{
			GameObject upBolid = null;
			if(_bolidsPool.TryGetNextObject(attackPointUp.position, Quaternion.identity, out upBolid))
			{
				upBolid.name = "UpBolid";
				upBolid.transform.Rotate(0f, 0f, -90f);
				iTween.MoveBy(upBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                   "y", kSuperStrikeDistance,
				                                   "time", 0.4f,
				                                   "space", Space.World));
            }
			// The bolid spawned at the left attack point is named RightBolid and moves toward +x.
			GameObject leftBolid = null;
			if(_bolidsPool.TryGetNextObject(attackPointLeft.position, Quaternion.identity, out leftBolid))
			{
				leftBolid.name = "RightBolid";
				leftBolid.transform.Rotate(0f, 0f, 180f);
				iTween.MoveBy(leftBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                     "x", kSuperStrikeDistance,
				                                     "time", 0.4f,
				                                     "space", Space.World));
			}               
			GameObject downBolid = null;
			if(_bolidsPool.TryGetNextObject(attackPointDown.position, Quaternion.identity, out downBolid))
			{
				downBolid.name = "DownBolid";
				downBolid.transform.Rotate(0f, 0f, 90f);
				iTween.MoveBy(downBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                     "y", -kSuperStrikeDistance,
				                                     "time", 0.4f,
				                                     "space", Space.World));
			}           
			GameObject rightBolid = null;
			// Left unrotated, so the prefab's default facing is used for the move toward -x.
			if(_bolidsPool.TryGetNextObject(attackPointRight.position, Quaternion.identity, out rightBolid))
			{
				rightBolid.name = "LeftBolid";
				iTween.MoveBy(rightBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                      "x", -kSuperStrikeDistance,
				                                      "time", 0.4f,
				                                      "space", Space.World));
            }           
			// Diagonal bolids move kSuperStrikeDistance on both axes at once.
			GameObject upRightBolid = null;
			if(_bolidsPool.TryGetNextObject(attackPointUpRight.position, Quaternion.identity, out upRightBolid))
			{
				upRightBolid.name = "UpRightBolid";
				upRightBolid.transform.Rotate(0f, 0f, -135f);
				iTween.MoveBy(upRightBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                        "y", kSuperStrikeDistance,
				                                        "x", kSuperStrikeDistance,
				                                        "time", 0.4f,
				                                        "space", Space.World));
			}           
			GameObject downRightBolid = null;
			if(_bolidsPool.TryGetNextObject(attackPointDownRight.position, Quaternion.identity, out downRightBolid))
			{
				downRightBolid.name = "DownRightBolid";
				downRightBolid.transform.Rotate(0f, 0f, 135f);
				iTween.MoveBy(downRightBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                          "x", kSuperStrikeDistance,
				                                          "y", -kSuperStrikeDistance,
				                                          "time", 0.4f,
				                                          "space", Space.World));
			}           
			GameObject downLeftBolid = null;
			if(_bolidsPool.TryGetNextObject(attackPointDownLeft.position, Quaternion.identity, out downLeftBolid))
			{
				downLeftBolid.name = "DownLeftBolid";
				downLeftBolid.transform.Rotate(0f, 0f, 45f);
				iTween.MoveBy(downLeftBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                         "y", -kSuperStrikeDistance,
				                                         "x", -kSuperStrikeDistance,
				                                         "time", 0.4f,
				                                         "space", Space.World));
			}           
			GameObject upLeftBolid = null;
			if(_bolidsPool.TryGetNextObject(attackPointUpLeft.position, Quaternion.identity, out upLeftBolid))
			{
				upLeftBolid.name = "UpLeftBolid";
				upLeftBolid.transform.Rotate(0f, 0f, -45f);
				iTween.MoveBy(upLeftBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                       "x", -kSuperStrikeDistance,
				                                       "y", kSuperStrikeDistance,
				                                       "time", 0.4f,
				                                       "space", Space.World));

			}
		}
		else if(bolidType == StatePersister.BolidType.Machingun)
		{
			// Machingun mode instantiates new copies from every entry of multiBolids instead of
			// taking them from the pool: eight copies per entry in each round.
			GameObject[] bolids = _sp.GetCurrentCharInfo().multiBolids;
			for(int i = 0; i < bolids.Length; ++i)
			{
                GameObject upBolid = Instantiate(bolids[i], attackPointUp.position, Quaternion.identity);
				GameObject upRightBolid = Instantiate(bolids[i], attackPointUpRight.position, Quaternion.identity);
				GameObject rightBolid = Instantiate(bolids[i], attackPointRight.position, Quaternion.identity);
				GameObject downRightBolid = Instantiate(bolids[i], attackPointDownRight.position, Quaternion.identity);
				GameObject downBolid = Instantiate(bolids[i], attackPointDown.position, Quaternion.identity);
				GameObject downLeftBolid = Instantiate(bolids[i], attackPointDownLeft.position, Quaternion.identity);
				GameObject leftBolid = Instantiate(bolids[i], attackPointLeft.position, Quaternion.identity);
				GameObject upLeftBolid = Instantiate(bolids[i], attackPointUpLeft.position, Quaternion.identity);

				upBolid.name = "UpBolid";
				upBolid.transform.Rotate(0f, 0f, -90f);
				iTween.MoveBy(upBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                   "y", kSuperStrikeDistance,
				                                   "time", 0.4f,
				                                   "space", Space.World,
				                                   "delay", (i * 0.4f / bolids.Length / 1.7)));
				
				upRightBolid.name = "UpRightBolid";
				upRightBolid.transform.Rotate(0f, 0f, -135f);
				iTween.MoveBy(upRightBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                        "x", kSuperStrikeDistance,
				                                        "y", kSuperStrikeDistance,
				                                        "time", 0.4f,
				                                        "space", Space.World,
				                                        "delay", (i * 0.4f / bolids.Length / 1.7)));
				
				// In this branch the bolid spawned at the right attack point is named RightBolid
				// and moves toward -x, while the left one moves toward +x.
				rightBolid.name = "RightBolid";
				iTween.MoveBy(rightBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                      "x", -kSuperStrikeDistance,
				                                      "time", 0.4f,
				                                      "space", Space.World,
				                                      "delay", (i * 0.4f / bolids.Length / 1.7)));
				
				downRightBolid.name = "DownRightBolid";
				downRightBolid.transform.Rotate(0f, 0f, 135f);
				iTween.MoveBy(downRightBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                          "x", kSuperStrikeDistance,
				                                          "y", -kSuperStrikeDistance,
				                                          "time", 0.4f,
				                                          "space", Space.World,
				                                          "delay", (i * 0.4f / bolids.Length / 1.7)));
				
				downBolid.name = "DownBolid";
				downBolid.transform.Rotate(0f, 0f, 90f);
				iTween.MoveBy(downBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                     "y", -kSuperStrikeDistance,
				                                     "time", 0.4f,
				                                     "space", Space.World,
				                                     "delay", (i * 0.4f / bolids.Length / 1.7)));
				
				downLeftBolid.name = "DownLeftBolid";
				downLeftBolid.transform.Rotate(0f, 0f, 45f);
				iTween.MoveBy(downLeftBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                         "y", -kSuperStrikeDistance,
				                                         "x", -kSuperStrikeDistance,
				                                         "time", 0.4f,
				                                         "space", Space.World,
				                                         "delay", (i * 0.4f / bolids.Length / 1.7)));
				
				leftBolid.name = "LeftBolid";
				leftBolid.transform.Rotate(0f, 0f, 180f);
				iTween.MoveBy(leftBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                     "x", kSuperStrikeDistance,
				                                     "time", 0.4f,
				                                     "space", Space.World,
				                                     "delay", (i * 0.4f / bolids.Length / 1.7)));
				
				upLeftBolid.name = "UpLeftBolid";
				upLeftBolid.transform.Rotate(0f, 0f, -45f);
				iTween.MoveBy(upLeftBolid, iTween.Hash("easetype", iTween.EaseType.linear,
				                                       "x", -kSuperStrikeDistance,
				                                       "y", kSuperStrikeDistance,
				                                       "time", 0.4f,
				                                       "space", Space.World,
				                                       "delay", (i * 0.4f / bolids.Length / 1.7)));
			}
		}
		else if(bolidType == StatePersister.BolidType.Lights)
		{
			// Lights mode takes pooled objects and orients them at the eight points, but starts no
			// tween for them here.
			GameObject upBolid = null;
			if(_bolidsPool.TryGetNextObject(attackPointUp.position, Quaternion.identity, out upBolid))
			{
				upBolid.name = "UpBolid";
				upBolid.transform.Rotate(0, 0, -90);
			}
			GameObject leftBolid = null;
			if(_bolidsPool.TryGetNextObject(attackPointLeft.position, Quaternion.identity, out leftBolid))
			{
				leftBolid.name = "RightBolid";
				leftBolid.transform.Rotate(0, 0, 180);
			}               
			GameObject downBolid = null;
			if(_bolidsPool.TryGetNextObject(attackPointDown.position, Quaternion.identity, out downBolid))
			{
				downBolid.name = "DownBolid";
				downBolid.transform.Rotate(0, 0, 90);
			}           
			GameObject rightBolid = null;
			if(_bolidsPool.TryGetNextObject(attackPointRight.position, Quaternion.identity, out rightBolid))
			{
				rightBolid.name = "LeftBolid";
			}           
			GameObject upRightBolid = null;
			if(_bolidsPool.TryGetNextObject(attackPointUpRight.position, Quaternion.identity, out upRightBolid))
			{
				upRightBolid.name = "UpRightBolid";
				upRightBolid.transform.Rotate(0, 0, -135);
			}           
			GameObject downRightBolid = null;
			if(_bolidsPool.TryGetNextObject(attackPointDownRight.position, Quaternion.identity, out downRightBolid))
			{
				downRightBolid.name = "DownRightBolid";
				downRightBolid.transform.Rotate(0, 0, 135);
			}           
			GameObject downLeftBolid = null;
			if(_bolidsPool.TryGetNextObject(attackPointDownLeft.position, Quaternion.identity, out downLeftBolid))
			{
				downLeftBolid.name = "DownLeftBolid";
				downLeftBolid.transform.Rotate(0, 0, 45);
			}           
			GameObject upLeftBolid = null;
			if(_bolidsPool.TryGetNextObject(attackPointUpLeft.position, Quaternion.identity, out upLeftBolid))
			{
				upLeftBolid.name = "UpLeftBolid";
				upLeftBolid.transform.Rotate(0, 0, -45);
			}

		}
	}
	#endregion

}
