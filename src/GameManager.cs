/*
 * Runs a four-direction swipe-to-punch round. Enemies advance slot by slot along per-direction
 * lanes in _arrayOfDirections, with slot 0 at entry and slot 3 nearest the player. Update counts
 * down the turn interval, which UpdateSpeed shortens over time, and calls MakeStep to advance
 * enemies and maybe spawn one through PlaceEnemyAt. Swipes from the detector reach TryToHitEnemy,
 * which clears slot 3 or else slot 2 of the swiped lane and scores. Game state, scores and coins
 * live in the StatePersister from Toolbox, and StartGame runs PrepareArrays before any step
 * indexes the lanes.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class GameManager : MonoBehaviour {

	[Header("Camera animations")]
	public Animator cameraAnimator = null;

	[Header("Pools")]
	public EZObjectPools.EZObjectPool particlesExplPool;
	public EZObjectPools.EZObjectPool particlesTrailPool;
	public EZObjectPools.EZObjectPool enemyPool;

	[Header("Start points")]
	public Transform leftStartPoint;
	public Transform rightStartPoint;
	public Transform upStartPoint;
	public Transform downStartPoint;
	public Transform leftFlyStartPoint;
	public Transform rightFlyStartPoint;
	public Transform upFlyStartPoint;
	public Transform downFlyStartPoint;
	public Transform playerStartPoint;

	[HideInInspector]
	public int currentScore;

	/// <summary>
	/// Distance an enemy moves per step; it is copied into each spawned enemy and also offsets
	/// tutorial enemies one step from their start point.
	/// </summary>
	public float stepSize;
	public SwipeDetectorController swipeDetector;
	public PlayerController playerController;

	public GameObject enemyPrefab;
	public Transform enemiesContainer;

	public UIManager uiManager;

	public GameObject coinPrefab;

	/// <summary>
	/// World-space distance of the hit shake, applied along x or y toward the swiped side;
	/// cameraHitTime is the duration of both the push and the return.
	/// </summary>
	public float cameraHitOffset = 10.0f;
	public float cameraHitTime   = 0.07f;

	public GameObject whiteFlash;

	public ZoneManager zoneManager;

	public TutorialShadowController tutorialShadowCtrl;

	private StatePersister _sp;
	
	private float _timeFromGameStart;
	/// <summary>
	/// Moves from kPhaseOne to kPhaseTwo once in UpdateSpeed and is reset to kPhaseOne by
	/// StartGame.
	/// </summary>
	private Constants.TimerState _timerState;
	/// <summary>
	/// Seconds between steps; it shrinks each running frame but is never set to a value at or below
	/// the persisted minimum.
	/// </summary>
	private float _currentGameTurnInterval;
	/// <summary>
	/// Seconds of interval removed per second of play; UpdateSpeed multiplies it by the frame time.
	/// </summary>
	private float _gameTurnDecrement;
	private float _gameTurnAccelerationDecrement;
	
	/// <summary>
	/// Indexed [direction][slot] with four slots per direction; a null slot is empty, and only
	/// non-tutorial enemies are stored here.
	/// </summary>
	private List<List<EnemyController>> _arrayOfDirections;
	
	/// <summary>
	/// Countdown to the next MakeStep call, decreased by Update while the game is running or in a
	/// super strike.
	/// </summary>
	private float _timeToNextStep;

	/// <summary>
	/// Decreases for each up-lane enemy so newer ones draw behind older ones; StartGame resets it
	/// to 0.
	/// </summary>
	private int _upEnemyOrderInLayer;

	/// <summary>
	/// Rest position that ShakeCameraBack returns the camera to, taken in Awake before any shake
	/// has moved it.
	/// </summary>
	private Vector3 _cameraDefPos;

	private bool _swipedLeft;
	private bool _swipedRight;
	private bool _swipedUp;
	private bool _swipedDown;

	/// <summary>
	/// Current tutorial stage 0 to 3; 100 means no tutorial and matches none of the swipe handlers'
	/// checks.
	/// </summary>
	private int _tutorialStep = 100;

	private void Awake() {
		_cameraDefPos = Camera.main.gameObject.transform.position;
	}

	/// <summary>
	/// _tutorialStep becomes 0 only when the tutorial has not been passed, so a left swipe is
	/// captured as a tutorial swipe. The first zone is picked here, and later ones are picked only
	/// after a death.
	/// </summary>
	private void Start () {
		_sp = Toolbox.Instance.statePersister;

		if (!_sp.tutorialPassed) {
			_tutorialStep = 0;
		}

		zoneManager.SetRandomZone();

		playerController.SetChar (Toolbox.Instance.statePersister.CurrentCharIndex);
	}
	
	/// <summary>
	/// Subscriptions are paired with OnDisable, so a disabled manager receives no swipes and
	/// re-enabling it does not add duplicate handlers.
	/// </summary>
	private void OnEnable () {
		swipeDetector.onLeftSwipe  += LeftSwipe;
		swipeDetector.onRightSwipe += RightSwipe;
		swipeDetector.onUpSwipe    += UpSwipe;
		swipeDetector.onDownSwipe  += DownSwipe;
	}

	private void OnDisable () {
		swipeDetector.onLeftSwipe  -= LeftSwipe;
		swipeDetector.onRightSwipe -= RightSwipe;
		swipeDetector.onUpSwipe    -= UpSwipe;
		swipeDetector.onDownSwipe  -= DownSwipe;
	}
	
	// Update is called once per frame
	private void Update () {
		// Speed is updated before the countdown, so a step taken this frame resets the countdown
		// from the already shortened interval.
		UpdateSpeed ();

		if (_sp.gameState == Constants.GameState.GameRunning ||
		    _sp.gameState == Constants.GameState.GamePerformingSuperStrike) {
			// Only MakeStep resets the countdown, so while it stays at or below zero a step is
			// attempted every frame.
			_timeToNextStep -= Time.deltaTime;
			if (_timeToNextStep <= 0) {
				MakeStep();
			}
		
		}
	}

	public void ShakeCameraOnSuperStrike() {
		Camera.main.gameObject.GetComponent<Animator> ().enabled = true;
		cameraAnimator.SetTrigger ("SuperVibrate");
	}

	public void StartTutorial () {
		StartCoroutine (StartTutorialCorutine ());
	}

	/// <summary>
	/// Enemies are destroyed and the lanes rebuilt before the state becomes GameRunning. The first
	/// step comes through Invoke after kInitialDelayForSteps, while Update's countdown starts from
	/// the full initial interval.
	/// </summary>
	public void StartGame() {

		_upEnemyOrderInLayer = 0;

		_timeFromGameStart = 0;
		_timerState = Constants.TimerState.kPhaseOne;
		_currentGameTurnInterval  = _sp.InitialGameTurnInterval;
		_gameTurnDecrement = _sp.GameTurnDecrementPhaseOne;
		_gameTurnAccelerationDecrement = _sp.GameTurnAccelerationDecrement;
		_timeToNextStep = _currentGameTurnInterval;

		// The camera Animator is enabled only by the kill and super-strike shake triggers and is
		// switched off again here and after the strike pause.
		Camera.main.gameObject.GetComponent<Animator> ().enabled = false;

		RemoveAllEnemies ();

		// A new zone is chosen only when restarting after a death.
		if (_sp.gameState == Constants.GameState.GameDead) {
			zoneManager.SetRandomZone ();
		}
		
		PrepareArrays();
		
		_sp.gameState = Constants.GameState.GameRunning;
		swipeDetector.enabled = true;

		Toolbox.Instance.soundManager.MusicLoud ();

		currentScore = 0;
		uiManager.wasNewMaxScore = false;
		uiManager.UpdateScores ();

		playerController.ResetChar ();

		Invoke ("MakeStep", Constants.kInitialDelayForSteps);
	}

	/// <summary>
	/// Adds the round's score to the running total and raises BestScore only on a strictly higher
	/// score, setting wasNewMaxScore for the end screen.
	/// </summary>
	public void StopGame() {
		_sp.gameState = Constants.GameState.GameDead;
		swipeDetector.enabled = false;
		uiManager.StopProgressBarDec ();
		uiManager.SwitchToEndGameScreen (0.68f);
		Toolbox.Instance.soundManager.MusicQuite ();

		_sp.TotalScore += currentScore;

		if (_sp.BestScore < currentScore) {
			_sp.BestScore = currentScore;
			uiManager.wasNewMaxScore = true;
		}
	}

	public void UpdateChar() {
		playerController.SetChar (_sp.CurrentCharIndex);
		uiManager.UpdateShopButtonLogo ();
	}

	public void ReturningToStartScreen() {
		RemoveAllEnemies();
		playerController.ResetChar ();
		_sp.gameState = Constants.GameState.GameStartScreen;
	}
	
	/// <summary>
	/// During a super strike, an enemy that reaches the player is sent flying instead of ending the
	/// round.
	/// </summary>
	public void EnemyReachedPlayer(EnemyController en) {

		if (_sp.gameState == Constants.GameState.GamePerformingSuperStrike) {
			en.FlyAwayAndDie ();
		} else {
			whiteFlash.GetComponent<Animator> ().SetTrigger ("Flash");

			ShakeCameraOnKilled ();
			StopGame ();
			playerController.Die (en.EnemyDir, 0.2f);
			Toolbox.Instance.soundManager.PlayDeathSound ();
		}
	}

	public void ActivateAfterStrikePause() {
		uiManager.SuperStrikeFinished ();
		StartCoroutine (AfterStrikePause ());
	}
	
	/// <summary>
	/// Unlike a punch kill in EnemyKilled, a bolid kill awards one coin even with double coins
	/// enabled and adds nothing to the progress bar.
	/// </summary>
	public void EnemyKilledByBolid(EnemyController ec) {
		if (ec.coin != null) {
			_sp.TotalCoins++;
		}

		ec.FlyAwayAndDie ();

		currentScore++;
		uiManager.UpdateScores ();
	}

	/// <summary>
	/// While the tutorial waits for a left swipe, this swipe only sets its flag for the coroutine;
	/// at any other stage it falls through to the normal running check.
	/// </summary>
	private void LeftSwipe() {
		
		if (_tutorialStep == 0) {
			_swipedLeft = true;
			return;
		}
		
		if (_sp.gameState != Constants.GameState.GameRunning)
			return;
		
		playerController.AnimateHitLeft();
		TryToHitEnemy(EnemyController.EnemyDirection.kEnemyLeft);
	}
	
	private void RightSwipe() {

		if (_tutorialStep == 1) {
			_swipedRight = true;
			return;
		}

		if (_sp.gameState != Constants.GameState.GameRunning)
			return;
		
		playerController.AnimateHitRight();
		TryToHitEnemy(EnemyController.EnemyDirection.kEnemyRight);
	}
	
	private void UpSwipe() {

		if (_tutorialStep == 2) {
			_swipedUp = true;
			return;
		}


		if (_sp.gameState != Constants.GameState.GameRunning)
			return;
		
		playerController.AnimateHitUp();
		TryToHitEnemy(EnemyController.EnemyDirection.kEnemyUp);
	}

	private void DownSwipe() {

		if (_tutorialStep == 3) {
			_swipedDown = true;
			return;
		}

		if (_sp.gameState != Constants.GameState.GameRunning)
			return;

		playerController.AnimateHitDown();
		TryToHitEnemy(EnemyController.EnemyDirection.kEnemyDown);
	}

	/// <summary>
	/// A punch takes the enemy in slot 3 of the swiped lane if there is one, otherwise the one in
	/// slot 2, never both. For example, with slots 2 and 3 of the left lane filled, a left swipe
	/// clears and scores only slot 3. When a super strike is ready, the swipe triggers it instead.
	/// </summary>
	private void TryToHitEnemy(EnemyController.EnemyDirection direction) {
		
		if (_sp.gameState != Constants.GameState.GameRunning)
			return;
		
		int lastPlace = 3;
		
		if (!_sp.readyForSuperStrike) {

			bool killAchieved = false;

			// The loop visits every lane but acts only on the swiped one, so at most one slot-3
			// enemy is taken.
			for (int i = 0; i < (int)EnemyController.EnemyDirection.DirectionsNumber; i++) {

				if (_arrayOfDirections [i] [lastPlace] != null && i == (int)direction) {
				
					EnemyController ec = _arrayOfDirections [i] [lastPlace];

					ShakeCameraOnHit (direction);
					killAchieved = true;
					// The slot is cleared before EnemyKilled runs, so MakeStep no longer moves
					// this enemy.
					_arrayOfDirections [i] [lastPlace] = null;
					playerController.PlayPunch ();
					EnemyKilled (ec);
				}
			}

			if (!killAchieved && _arrayOfDirections [(int)direction] [lastPlace - 1] != null) {
				EnemyController ec = _arrayOfDirections [(int)direction] [lastPlace - 1];

				ShakeCameraOnHit (direction);
				killAchieved = true;
				_arrayOfDirections [(int)direction] [lastPlace - 1] = null;
				playerController.PlayPunch ();
				EnemyKilled (ec);
			}

			if (!killAchieved) {
				playerController.PlayEmptyPunch ();
			}

		} else {
			playerController.SuperStrike ();
		}
	}
	
	/// <summary>
	/// Teaches left, right, up and down in that order. Each stage places a tutorial enemy, steps it
	/// after one initial turn interval and waits for the matching swipe flag. It then plays the
	/// punch, removes the enemy and pauses 0.2 s. Tutorial enemies stay out of the lanes, so
	/// MakeStep and TryToHitEnemy never touch them.
	/// </summary>
	IEnumerator StartTutorialCorutine() {
		swipeDetector.enabled = true;
		_tutorialStep = 0;

		tutorialShadowCtrl.ShowTutorialLeft ();

		EnemyController ec = PlaceEnemyAt (EnemyController.EnemyDirection.kEnemyLeft, true);

		yield return new WaitForSeconds (_sp.InitialGameTurnInterval);
		ec.Step ();

		yield return new WaitUntil (() => {
			return _swipedLeft;
		});

		playerController.AnimateHitLeft();
		playerController.PlayPunch ();
		ec.FlyAwayAndDie ();

		yield return new WaitForSeconds (0.2f);

		_tutorialStep = 1;

		tutorialShadowCtrl.ShowTutorialRight ();

		ec = PlaceEnemyAt (EnemyController.EnemyDirection.kEnemyRight, true);

		yield return new WaitForSeconds (_sp.InitialGameTurnInterval);
		ec.Step ();

		yield return new WaitUntil (() => {
			return _swipedRight;
		});

		playerController.AnimateHitRight();
		playerController.PlayPunch ();
		ec.FlyAwayAndDie ();

		yield return new WaitForSeconds (0.2f);

		_tutorialStep = 2;

		tutorialShadowCtrl.ShowTutorialUp ();

		ec = PlaceEnemyAt (EnemyController.EnemyDirection.kEnemyUp, true);

		yield return new WaitForSeconds (_sp.InitialGameTurnInterval);
		ec.Step ();

		yield return new WaitUntil (() => {
			return _swipedUp;
		});

		playerController.AnimateHitUp();
		playerController.PlayPunch ();
		ec.FlyAwayAndDie ();

		yield return new WaitForSeconds (0.2f);

		_tutorialStep = 3;

		tutorialShadowCtrl.ShowTutorialDown ();

		ec = PlaceEnemyAt (EnemyController.EnemyDirection.kEnemyDown, true);

		yield return new WaitForSeconds (_sp.InitialGameTurnInterval);
		ec.Step ();

		yield return new WaitUntil (() => {
			return _swipedDown;
		});

		playerController.AnimateHitDown();
		playerController.PlayPunch ();
		ec.FlyAwayAndDie ();

		yield return new WaitForSeconds (0.2f);

		tutorialShadowCtrl.HideAllTutorial ();

		uiManager.ShowBar ();

		// Marking the tutorial passed and resetting the stage to 100 before StartGame returns
		// swipes to normal play.
		_sp.tutorialPassed = true;

		_tutorialStep = 100;

		StartGame ();
	}

	/// <summary>
	/// Coins are doubled only for punch kills here, and each kill also flashes and fills the
	/// progress bar.
	/// </summary>
	private void EnemyKilled(EnemyController ec) {

		if (ec.coin != null) {
			if (_sp.DoubleCoinsEnabled) {
				_sp.TotalCoins += 2;
			} else {
				_sp.TotalCoins++;
			}
		}

		ec.FlyAwayAndDie ();

		currentScore++;
		uiManager.UpdateScores ();

		uiManager.FlashProgressBarByHit ();
		uiManager.AddProgressByHit ();
	}

	void ShakeCameraOnKilled() {
		Camera.main.gameObject.GetComponent<Animator> ().enabled = true;
		cameraAnimator.SetTrigger ("KillVibrate");
	}

	/// <summary>
	/// Stopping the named tween first keeps rapid hits from stacking moves. The camera is pushed
	/// cameraHitOffset toward the swiped side, so a left hit with offset 10 moves it by (-10, 0,
	/// 0), and ShakeCameraBack runs on completion.
	/// </summary>
	void ShakeCameraOnHit(EnemyController.EnemyDirection dir) {

		string hitAnimationName = "CameraHit";

		iTween.StopByName (Camera.main.gameObject, hitAnimationName);

		Vector3 offsetVector = Vector3.zero;

		switch (dir) {
		case EnemyController.EnemyDirection.kEnemyDown:
			offsetVector.y -= cameraHitOffset;
			break;
		case EnemyController.EnemyDirection.kEnemyUp:
			offsetVector.y += cameraHitOffset;
			break;
		case EnemyController.EnemyDirection.kEnemyLeft:
			offsetVector.x -= cameraHitOffset;
			break;
		case EnemyController.EnemyDirection.kEnemyRight:
			offsetVector.x += cameraHitOffset;
			break;
		}

		iTween.MoveBy (Camera.main.gameObject,
			iTween.Hash(
				"name", hitAnimationName,
				"time", cameraHitTime, 
				"amount", offsetVector, 
				"oncompletetarget", this.gameObject,
				"oncomplete", "ShakeCameraBack"
				)
			);
	}

	/// <summary>
	/// Moves to the absolute position saved in Awake, so any offset left by an interrupted push is
	/// undone.
	/// </summary>
	void ShakeCameraBack() {
		string hitAnimationName = "CameraHit";
		iTween.StopByName (Camera.main.gameObject, hitAnimationName);
		iTween.MoveTo (Camera.main.gameObject,
			iTween.Hash(
				"name", hitAnimationName,
				"time", cameraHitTime, 
				"position", _cameraDefPos,
				"easetype", iTween.EaseType.easeOutElastic
				)
		);
	}

	/// <summary>
	/// Finds enemies by the Enemy tag rather than through the lanes, so tutorial enemies are
	/// removed too.
	/// </summary>
	private void RemoveAllEnemies() {
		GameObject[] enemies = GameObject.FindGameObjectsWithTag ("Enemy");
		for (int i = 0; i < enemies.Length; i++) {
			Destroy (enemies [i]);
		}
	}

	private IEnumerator AfterStrikePause() {
		
		// An infinite countdown stops Update from stepping during the pause; it is zeroed before
		// MakeStep below, so a step that ends early is taken again next frame.
		_timeToNextStep = float.PositiveInfinity;
		
		yield return new WaitForSeconds (1.0f);
		
		Camera.main.gameObject.GetComponent<Animator> ().enabled = false;

		_timeToNextStep = 0;
		MakeStep ();
	}


	/// <summary>
	/// Slots are walked from 2 down to 0, so a front enemy frees its slot before the one behind
	/// moves in. With enemies in slots 0 and 1, slot 1 moves to 2, then slot 0 moves to 1. The
	/// outer loop body runs once.
	/// </summary>
	private void MakeStep () {

		if (_sp.gameState != Constants.GameState.GameRunning &&
			_sp.gameState != Constants.GameState.GamePerformingSuperStrike) {
			return;
		}

		bool madeStep = false;
		int pos = 2;

		while (true) {

			for (int i = pos; i >= 0; i--) {
			
				for (int j = 0; j < (int)EnemyController.EnemyDirection.DirectionsNumber; j++) {
				
					if (_arrayOfDirections [j] [i] != null) {
					
						EnemyController ec = _arrayOfDirections [j] [i];

						if (i + 1 == 4) {
							continue;
						}

						// An enemy entering slot 3 starts its last chance and the method returns
						// at once, skipping the spawn and the countdown reset. When called from
						// Update, the countdown therefore stays at or below zero and stepping
						// resumes next frame.
						if (i + 1 == 3) {
						
							ec.Step ();
							madeStep = true;

							ec.StartLastChance ();

							// swap with the next position
							List<EnemyController> tmp = _arrayOfDirections [j];
							EnemyController tmpEc = tmp [i];
							tmp [i] = tmp [i + 1];
							tmp [i + 1] = tmpEc;

							return;

						} else {
						
							ec.Step ();
							madeStep = true;

							// swap with the next position
							List<EnemyController> tmp = _arrayOfDirections [j];
							EnemyController tmpEc = tmp [i];
							tmp [i] = tmp [i + 1];
							tmp [i + 1] = tmpEc;

						}
					}
				}
            }
		
			// A spawn is tried only after a full pass in which no enemy entered slot 3, and the
			// countdown then restarts from the current interval.
			TryToPlaceEnemy ();
			_timeToNextStep = _currentGameTurnInterval;

			break;
		}
	}

	private void TryToPlaceEnemy() {
		if (_sp.gameState == Constants.GameState.GameRunning ||
			_sp.gameState == Constants.GameState.GamePerformingSuperStrike) {

			// Integer Random.Range excludes its upper bound, so with N =
			// ChanceToPassPlacingNewEnemy a spawn happens with chance (N-1)/N, e.g. 3 in 4 for N =
			// 4, and never for N = 1. The direction is uniform over all directions.
			if (UnityEngine.Random.Range (0, _sp.ChanceToPassPlacingNewEnemy) != 0) {
				PlaceEnemyAt (((EnemyController.EnemyDirection)UnityEngine.Random.Range (0, (int)EnemyController.EnemyDirection.DirectionsNumber)));
			}
		}
	}

	/// <summary>
	/// Regular enemies start at their fly-in point, go into slot 0 of their lane and begin flying
	/// in. Tutorial enemies start one stepSize from their start point, never carry a coin and are
	/// not stored in the lanes.
	/// </summary>
	private EnemyController PlaceEnemyAt(EnemyController.EnemyDirection dir, bool tutorial = false) {
		GameObject go = Instantiate (enemyPrefab);

		EnemyController en = go.GetComponent<EnemyController> ();

		go.transform.parent = enemiesContainer;

		en.stepSize = stepSize;
		
		en.particleExplPool  = particlesExplPool;
		en.particleTrailPool = particlesTrailPool;
		
		en.EnemyReachedPlayerAction = EnemyReachedPlayer;
		en.EnemyKilledByBolid       = EnemyKilledByBolid;

		// Random.value lies in [0, 1], so GetCoinFactor acts as the coin probability; 0.1 gives
		// about one enemy in ten.
		if (!tutorial && UnityEngine.Random.value < _sp.GetCoinFactor) {
			en.coin = coinPrefab;
		} else {
			en.coin = null;
		}

		if (dir == EnemyController.EnemyDirection.kEnemyLeft) {
			go.transform.position = leftFlyStartPoint.position;
			en.startPoint = leftStartPoint;

			if (tutorial) {
				go.transform.position = leftStartPoint.position + new Vector3 (stepSize, 0, 0);
			}
        } else if (dir == EnemyController.EnemyDirection.kEnemyRight) {
			go.transform.position = rightFlyStartPoint.position;
			en.startPoint = rightStartPoint;

			if (tutorial) {
				go.transform.position = rightStartPoint.position + new Vector3 (-stepSize, 0, 0);
			}
        } else if (dir == EnemyController.EnemyDirection.kEnemyDown) {
			go.transform.position = downFlyStartPoint.position;
			en.startPoint = downStartPoint;

			if (tutorial) {
				go.transform.position = downStartPoint.position + new Vector3 (0, stepSize, 0);
			}

		} else if (dir == EnemyController.EnemyDirection.kEnemyUp) {

			// Each new up enemy gets a lower sorting order, and its shadow one lower still: the
			// first gets -1 with shadow -2, the second -2 with shadow -3.
			_upEnemyOrderInLayer--;
			go.GetComponent<SpriteRenderer> ().sortingOrder = _upEnemyOrderInLayer;

			Transform shadow = go.transform.Find ("Shadow");
			if (shadow != null) {
				shadow.GetComponent<SpriteRenderer> ().sortingOrder = _upEnemyOrderInLayer - 1;
			}

			go.transform.position = upFlyStartPoint.position;
			en.startPoint = upStartPoint;

			if (tutorial) {
				go.transform.position = upStartPoint.position + new Vector3 (0, -stepSize, 0);
			}
		}

		en.EnemyDir = dir;

		if (!tutorial) {
			// Slot 0 is written unconditionally, replacing any reference already stored there.
			_arrayOfDirections [(int)dir] [0] = en;

			en.MakeFirstFlyStep ();
		}
		
		return en;
	}
	
	/// <summary>
	/// Builds DirectionsNumber lanes of four null slots each, replacing any previous lanes.
	/// </summary>
	public void PrepareArrays() {
		
		_arrayOfDirections = new List<List<EnemyController>>();
		
		for (int i = 0; i < (int)EnemyController.EnemyDirection.DirectionsNumber; i++) {
			List<EnemyController> directionArray = new List<EnemyController>();
			
			for (int j = 0; j < 4; j++) {
				directionArray.Add (null);
			}
			
			_arrayOfDirections.Add (directionArray);
		}
	}

	/// <summary>
	/// Runs only in GameRunning, so speed stays fixed during a super strike. After PhaseOneTime the
	/// decrement switches to the phase-two value. It is then lowered by
	/// GameTurnAccelerationDecrement every frame, as long as it stays positive.
	/// </summary>
	private void UpdateSpeed () {

		if (_sp.gameState == Constants.GameState.GameRunning) {

			_timeFromGameStart += Time.deltaTime;

			if (_timeFromGameStart > _sp.PhaseOneTime && _timerState == Constants.TimerState.kPhaseOne) {

				_timerState = Constants.TimerState.kPhaseTwo;
				_gameTurnDecrement = _sp.GameTurnDecrementPhaseTwo;

			}

			if (_timerState == Constants.TimerState.kPhaseTwo && _gameTurnDecrement - _sp.GameTurnAccelerationDecrement > 0) {
				_gameTurnDecrement -= _sp.GameTurnAccelerationDecrement;
			}
			
			// For example, an interval of 1.0, a decrement of 0.02 and a 0.016 s frame give
			// 0.99968. A result at or below MinimumGameTurnInterval is dropped, leaving the
			// interval at its last value above the minimum.
			float newTurnInterval = _currentGameTurnInterval - _gameTurnDecrement * Time.deltaTime;
			
			if (newTurnInterval > _sp.MinimumGameTurnInterval) {
				_currentGameTurnInterval = newTurnInterval;
			}
		}
	}
} 
