/*
 * Exercises the game's rounds end to end: each test starts the main scene through World, drives it
 * with taps, swipes and frames stepped by EngineHost, then asserts on the state persister, game
 * manager, UI animator, played sounds and scene objects. The helpers read and write private fields
 * by name through World.Get and World.Set, so renaming such a field breaks these tests only when
 * they run. Frozen stops the turn timer so Put can place enemies in exact lane slots. Wait and
 * LaneWith step frames until a condition holds and fail the test when it never does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using Xunit;
using Dir = EnemyController.EnemyDirection;
using State = Constants.GameState;

public class GameTests
{
    // Screen directions by lane, in EnemyDirection order: up, down, left, right.
    static readonly Vector2[] kToward = { new Vector2(0, 1), new Vector2(0, -1), new Vector2(-1, 0), new Vector2(1, 0) };

    static StatePersister Sp => World.Sp;
    static GameManager Gm => World.Gm;
    static ProgressBarController Bar => World.Ui.barController;
    static bool Running => Sp.gameState == State.GameRunning;
    static int UiState => World.Ui.uiAnimator.GetInteger("UIState");
    static int Bolids => GameObject.FindGameObjectsWithTag("Bolid").Length;
    /// <summary>
    /// Tests below expect source 0 to play on a miss and source 1 or 2 on a hit.
    /// </summary>
    static AudioSource[] Punches => World.Get<AudioSource[]>(Gm.playerController, "_audS");

    static bool Killed(EnemyController e) => World.Get<bool>(e, "_killed");

    /// <summary>
    /// Steps exactly one frame after the swipe so the game handles it before the caller asserts; a
    /// lane outside 0 to 3 throws on the table lookup.
    /// </summary>
    static void Swipe(int lane)
    {
        Program.Swipe(kToward[lane].x, kToward[lane].y);
        EngineHost.Frame();
    }

    static void Play(bool tutorialPassed = true)
    {
        World.Start(tutorialPassed);
        World.Do("tap", "play");
    }

    // A round whose turns stand still, lanes empty, so the test fills the slots itself.
    static void Frozen()
    {
        Play();
        // With an infinite wait the timer never reaches zero, so turns stand still until a test
        // sets it back to 0 to force one step.
        World.Set(Gm, "_timeToNextStep", float.PositiveInfinity);
        Gm.PrepareArrays();
    }

    static EnemyController Put(Dir lane, int slot, bool coin = false)
    {
        var e = World.Place(lane);
        // Without a coin prefab the kill pays nothing, which the coin test below relies on.
        e.coin = coin ? Gm.coinPrefab : null;
        // Slot 0 is cleared before the store, so for slot 2 or 3 the lane's slot 0 ends empty,
        // while for slot 0 the enemy is written back there; any enemy already at slot 0 of this
        // lane drops out of the array.
        World.Lanes[(int)lane][0] = null;
        World.Lanes[(int)lane][slot] = e;
        return e;
    }

    // Frames until some lane holds an enemy in the slot; that lane.
    static int LaneWith(int slot)
    {
        int lane = -1;
        // FirstOrDefault with -1 as default yields -1 while no lane has the slot filled, and the
        // assignment inside the lambda keeps the lane found on the frame that ends the wait.
        Wait(() => (lane = Enumerable.Range(0, 4).FirstOrDefault(l => World.Lanes[l][slot] != null, -1)) >= 0);
        return lane;
    }

    static void Wait(Func<bool> done, float seconds = 20)
    {
        // done is checked before each frame, so a condition already true costs no frame; the
        // default 20 seconds allows up to 1200 frames, and the final assert calls done once more.
        for (int f = 0; f < seconds * 60 && !done(); f++)
        {
            EngineHost.Frame();
        }
        Assert.True(done());
    }

    [Fact]
    public void LaunchLoadsMainWithManagersSignedInAndQuietMusic()
    {
        World.Start();
        var tb = Toolbox.Instance;
        Func<bool> managers = () => tb.statePersister != null && tb.soundManager != null && tb.gameCenterManager != null && tb.inAppManager != null;
        // Once the main scene is up, the scene loader object is expected to be gone.
        Assert.Null(UnityEngine.Object.FindObjectOfType<NextSceneLoader>());
        Assert.NotNull(World.Ui);
        Assert.True(managers());
        Assert.True(Sp.CharOpened("kid") && Sp.CharOpened("master"));
        Assert.False(Sp.CharOpened("monk"));
        Assert.True(FB.IsInitialized);
        Assert.Contains("ActivateApp", FB.LoggedEvents);
        Assert.True(Social.localUser.authenticated);
        // Outside a round the music is expected at volume 0.4, against 1 during a round, as the
        // next round test checks.
        EngineHost.Run(0.2f);
        Assert.True(tb.soundManager.musicGroup.playing);
        Assert.Equal(0.4f, tb.soundManager.musicGroup.volume, 3);
        // Reloading the splash scene must keep the same Toolbox and its managers rather than build
        // a second set.
        EngineHost.LoadScene("Splash");
        Assert.Same(tb, Toolbox.Instance);
        Assert.True(managers());
        World.NoExceptions();
    }

    [Fact]
    public void TutorialGuidesFourSwipesThenStartsTheRound()
    {
        Play(tutorialPassed: false);
        // The progress bar stays hidden through the tutorial and shows once the round starts.
        Assert.False(Bar.gameObject.activeSelf);
        World.Do("up");
        foreach (var side in new[] { "left", "right", "up", "down" })
        {
            EngineHost.Run(0.5f);
            // Single throws unless exactly one enemy is still alive, so each half second must
            // bring one guided enemy at a time.
            var guided = GameObject.FindGameObjectsWithTag("Enemy").Select(g => g.GetComponent<EnemyController>()).Single(e => !Killed(e));
            // Substring(6) drops the kEnemy prefix, so kEnemyLeft becomes left, which must match
            // the expected order left, right, up, down.
            Assert.Equal(side, guided.EnemyDir.ToString().Substring(6).ToLowerInvariant());
            Assert.False(Sp.tutorialPassed);
            World.Do(side);
            Assert.True(Killed(guided));
        }
        Assert.True(Sp.tutorialPassed);
        Assert.True(Running);
        Assert.True(Bar.gameObject.activeSelf);
        Assert.Null(EngineHost.Find("TutorialShadow"));
        World.NoExceptions();
    }

    [Fact]
    public void RoundKillsTheNearEnemyAndShortensTurns()
    {
        Play();
        Assert.Equal(1f, Toolbox.Instance.soundManager.musicGroup.volume, 3);
        Assert.True(Bar.IsInvoking("DecProgressByOne"));
        // Slots 2 and 3 are the ones a swipe reaches, as the slot tests below show; the coin makes
        // this kill pay exactly one.
        int lane = LaneWith(2);
        var e = World.Lanes[lane][2];
        e.coin = Gm.coinPrefab;
        Swipe(lane);
        Assert.True(Killed(e));
        Assert.Null(World.Lanes[lane][2]);
        Assert.Equal(1, Gm.currentScore);
        Assert.Equal(1, Sp.TotalCoins);
        Assert.True(Bar.Procent > 0);
        // The camera starts at (0, 0, -10) and must have been shaken off that spot by the hit.
        Assert.NotEqual(new Vector3(0, 0, -10), Camera.main.transform.position);
        Assert.True(Punches[1].isPlaying || Punches[2].isPlaying);
        Assert.False(Punches[0].isPlaying);
        // A lane empty in both reachable slots makes this swipe a miss, so sound 0 plays and the
        // score stays 1.
        Swipe(Enumerable.Range(0, 4).First(l => World.Lanes[l][2] == null && World.Lanes[l][3] == null));
        Assert.True(Punches[0].isPlaying);
        Assert.Equal(1, Gm.currentScore);
        Assert.True(World.Get<float>(Gm, "_currentGameTurnInterval") < Sp.InitialGameTurnInterval);
        float floor = Sp.MinimumGameTurnInterval + 0.0001f;
        // Set just above the minimum: after one frame the value must still equal floor, not the
        // minimum or less, so a decrement that would cross the minimum is expected to be skipped
        // whole.
        World.Set(Gm, "_currentGameTurnInterval", floor);
        EngineHost.Frame();
        Assert.Equal(floor, World.Get<float>(Gm, "_currentGameTurnInterval"));
        World.NoExceptions();
    }

    [Fact]
    public void DeathAfterLastChanceSavesScoresAndCountsCoinsOnTheEndScreen()
    {
        World.Start();
        // One paid kill in this round must lift total score 4 to 5, set best score to 1 and raise
        // coins 10 to 11.
        Sp.TotalCoins = 10;
        Sp.TotalScore = 4;
        World.Do("tap", "play");
        int lane = LaneWith(2);
        World.Lanes[lane][2].coin = Gm.coinPrefab;
        Swipe(lane);
        // The next enemy reaching slot 3 gets a last chance; with no swipe it kills the player
        // within 0.15 s.
        LaneWith(3);
        Assert.True(Running);
        EngineHost.Run(0.15f);
        Assert.Equal(State.GameDead, Sp.gameState);
        Assert.True(Gm.whiteFlash.GetComponent<Animator>().GetBool("Flash"));
        Assert.True(Gm.cameraAnimator.GetBool("KillVibrate"));
        Assert.Contains("deathSound", InAudio.Played);
        Assert.Equal(5, Sp.TotalScore);
        Assert.Equal(1, Sp.BestScore);
        EngineHost.Run(0.7f);
        Assert.Equal(Constants.kUIStateEndGameScreen, UiState);
        // The end screen first shows the stored 10 coins and counts up to 11 within the next 1.5
        // s.
        Assert.Equal("10", World.Ui.endgameTotalCoinsText.text);
        EngineHost.Run(1.5f);
        Assert.Equal("11", World.Ui.endgameTotalCoinsText.text);
        Assert.True(World.Ui.newBestImage.activeSelf);
        // The death is expected to throw the player more than three steps from the origin.
        Assert.True(Gm.playerController.transform.position.magnitude > 3 * Gm.stepSize);
        World.NoExceptions();
    }

    [Fact]
    public void FullBarArmsTheSuperStrikeWhoseBolidsKill()
    {
        Play();
        var overlay = UnityEngine.Object.FindObjectOfType<OverlayController>().GetComponent<SpriteRenderer>();
        int lane = LaneWith(2);
        // 95 plus one kill must fill the bar and arm the super strike; the bar then holds at 100
        // while armed.
        Bar.Procent = 95;
        Swipe(lane);
        Assert.True(Sp.readyForSuperStrike);
        Assert.Contains("fullEnergySound", InAudio.Played);
        Assert.True(overlay.enabled);
        // Placed at slot 0 of the left lane, out of a swipe's reach, this enemy can only be killed
        // by a bolid.
        var target = World.Place(Dir.kEnemyLeft);
        EngineHost.Run(0.3f);
        Assert.Equal(100f, Bar.Procent);
        int score = Gm.currentScore, volleys = 0;
        // Each volley shakes the camera once, so counting ShakeCamera calls counts volleys: 8
        // bolids at once, then 3 volleys within 1.3 s.
        Gm.playerController.ShakeCamera.AddListener(() => volleys++);
        Swipe(lane);
        Assert.Equal(State.GamePerformingSuperStrike, Sp.gameState);
        Assert.Contains("kid_super", InAudio.Played);
        Assert.Equal(8, Bolids);
        EngineHost.Run(1.3f);
        Assert.Equal(3, volleys);
        Assert.True(Killed(target));
        Assert.True(Gm.currentScore > score);
        Assert.DoesNotContain(World.Lanes.SelectMany(l => l), e => ReferenceEquals(e, target));
        // An enemy placed during the strike must hold at slot 0 for at least 0.8 s, then step to
        // slot 1 within another 0.4 s once turns resume.
        var waiting = World.Place(Dir.kEnemyDown);
        EngineHost.Run(0.8f);
        Assert.Same(waiting, World.Lanes[(int)Dir.kEnemyDown][0]);
        EngineHost.Run(0.4f);
        Assert.Same(waiting, World.Lanes[(int)Dir.kEnemyDown][1]);
        Assert.True(Running);
        // After the strike the round runs on disarmed, with the overlay off and the bar draining
        // again.
        Assert.False(Sp.readyForSuperStrike);
        Assert.False(overlay.enabled);
        Assert.True(Bar.IsInvoking("DecProgressByOne"));
        World.NoExceptions();
    }

    [Fact]
    public void SwipeFiresOncePastFivePercentInTheDominantDirection()
    {
        Play();
        var got = new List<string>();
        var sd = Gm.swipeDetector;
        sd.onLeftSwipe += () => got.Add("left");
        sd.onRightSwipe += () => got.Add("right");
        sd.onUpSwipe += () => got.Add("up");
        sd.onDownSwipe += () => got.Add("down");
        // From the press at (540, 960), the first press moves (0, -96), which must fire nothing,
        // then (-60, 100), which fires up because the vertical part is larger, then (-400, 100),
        // which must not fire again in the same press; the second press fires right at (97, -50).
        // So 96 falls short while 97 and 100 pass.
        var c = new Vector2(540, 960);
        foreach (var press in new[] { new[] { new Vector2(0, -96), new Vector2(-60, 100), new Vector2(-400, 100) }, new[] { new Vector2(97, -50) } })
        {
            EngineHost.MouseDown(c);
            EngineHost.Frame();
            foreach (var move in press)
            {
                EngineHost.MouseMove(c + move);
                EngineHost.Frame();
            }
            EngineHost.MouseUp();
            EngineHost.Frame();
        }
        Assert.Equal(new[] { "up", "right" }, got);
    }

    [Fact]
    public void BackClosesUpgradeThenShopThenLeavesTheEndScreen()
    {
        World.Start();
        var anim = World.Ui.uiAnimator;
        var upgrade = World.Ui.upgradeButton;
        World.Do("tap", "upgrade");
        World.Do("tap", "shop");
        // Back closes only the topmost panel: the upgrade panel first, leaving the shop open.
        World.Do("back");
        Assert.False(anim.GetBool("UpgradeToggle"));
        Assert.True(anim.GetBool("ShopToggle"));
        World.Do("tap", "back");
        Assert.False(anim.GetBool("ShopToggle"));
        Assert.Equal(Constants.kUIStateStartScreen, UiState);
        World.Do("tap", "play");
        // Left idle, the round ends by itself once an enemy reaches the player.
        Wait(() => Sp.gameState == State.GameDead);
        EngineHost.Run(1f);
        Assert.Equal(Constants.kUIStateEndGameScreen, UiState);
        Assert.False(upgrade.activeSelf);
        // From the end screen, Escape must go straight to the start screen, clear every enemy and
        // put the player back at the origin.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.Equal(Constants.kUIStateStartScreen, UiState);
        Assert.Equal(State.GameStartScreen, Sp.gameState);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
        Assert.Equal(Vector3.zero, Gm.playerController.transform.position);
        // The upgrade button is expected back between 0.1 and 0.2 s after leaving the end screen.
        EngineHost.Run(0.1f);
        Assert.False(upgrade.activeSelf);
        EngineHost.Run(0.1f);
        Assert.True(upgrade.activeSelf);
        World.NoExceptions();
    }

    [Fact]
    public void EachRoundAfterADeathShowsOneZoneCrossAndItsWeather()
    {
        World.Start();
        var zm = Gm.zoneManager;
        var seen = new HashSet<string>();
        Func<string> shown = () =>
        {
            var zone = zm.zones.Single(z => z.cross.activeSelf);
            // The shown zone must have its weather particle on and the other off; Single also
            // requires exactly one zone cross to be active.
            Assert.Equal(zone.weather == Constants.WeatherType.Snow, zm.weatherManager.snowParticle.activeSelf);
            Assert.Equal(zone.weather == Constants.WeatherType.Sakura, zm.weatherManager.sakuraParticle.activeSelf);
            return zone.name;
        };
        // Each death picks a zone for the next round, and every zone must have shown up within 20
        // rounds.
        for (int round = 0; round < 20 && seen.Count < zm.zones.Length; round++)
        {
            seen.Add(shown());
            World.Do("tap", "play");
            Wait(() => Sp.gameState == State.GameDead);
        }
        Assert.Equal(zm.zones.Length, seen.Count);
        // Every change of weather, then an index past the end, which keeps the zone.
        foreach (int i in new[] { 0, 1, 0, 2, 3 })
        {
            zm.SetZone(i);
            // Math.Min(i, 2) treats index 3 as past the end, so three zones are expected and
            // SetZone(3) must leave zone 2 shown.
            Assert.Equal(zm.zones[Math.Min(i, 2)].name, shown());
        }
        World.NoExceptions();
    }

    [Fact]
    public void SwipeKillsOnlyTheNearestOfItsLaneInTheLastTwoSlots()
    {
        Frozen();
        // Slot 3 is nearest the player and slot 2 the far reachable slot; the right-lane enemy at
        // slot 1 stays out of reach.
        var far = Put(Dir.kEnemyLeft, 2);
        var near = Put(Dir.kEnemyLeft, 3);
        var outside = Put(Dir.kEnemyRight, 1);
        Swipe((int)Dir.kEnemyLeft);
        Assert.True(Killed(near));
        Assert.False(Killed(far));
        Assert.NotEqual(new Vector3(0, 0, -10), Camera.main.transform.position);
        Assert.True(Punches[1].isPlaying || Punches[2].isPlaying);
        // With the near one gone, the same swipe now reaches the enemy at slot 2.
        Swipe((int)Dir.kEnemyLeft);
        Assert.True(Killed(far));
        // Slot 1 is out of reach, so this is a miss and the score stays at 2 from the two kills.
        Swipe((int)Dir.kEnemyRight);
        Assert.False(Killed(outside));
        Assert.True(Punches[0].isPlaying);
        Assert.Equal(2, Gm.currentScore);
        // Rapid hits while every attack effect of a fixed pool still shows: the hit still lands.
        Gm.playerController.attackEffectsPool.AutoResize = false;
        for (int i = 0; i < 8; i++)
        {
            Swipe((int)Dir.kEnemyUp);
        }
        var last = Put(Dir.kEnemyUp, 3);
        Swipe((int)Dir.kEnemyUp);
        Assert.True(Killed(last));
        World.NoExceptions();
    }

    [Fact]
    public void HitDuringLastChanceSavesThePlayer()
    {
        Frozen();
        var e = Put(Dir.kEnemyDown, 2);
        // A zero timer forces one turn on the next frame, moving the enemy from slot 2 to slot 3
        // and scheduling KillPlayer there.
        World.Set(Gm, "_timeToNextStep", 0f);
        EngineHost.Frame();
        Assert.Same(e, World.Lanes[(int)Dir.kEnemyDown][3]);
        Assert.True(e.IsInvoking("KillPlayer"));
        // A swipe within that window must kill the enemy, and 0.3 s later the round must still be
        // running.
        Swipe((int)Dir.kEnemyDown);
        EngineHost.Run(0.3f);
        Assert.True(Killed(e));
        Assert.True(Running);
        World.NoExceptions();
    }

    [Fact]
    public void EnemyReachingThePlayerDuringSuperStrikeFliesOff()
    {
        Frozen();
        Sp.gameState = State.GamePerformingSuperStrike;
        var e = World.Place(Dir.kEnemyUp);
        // Started by hand during a strike, the last chance must end with the enemy killed, the
        // strike state kept and no death sound.
        e.StartLastChance();
        EngineHost.Run(0.2f);
        Assert.True(Killed(e));
        Assert.Equal(State.GamePerformingSuperStrike, Sp.gameState);
        Assert.DoesNotContain("deathSound", InAudio.Played);
        World.NoExceptions();
    }

    [Fact]
    public void KillPaysNoCoinWithoutOneAndTwoWithDoubleCoins()
    {
        Frozen();
        // No coin prefab, so the kill pays 0 coins and plays no coin sound.
        Put(Dir.kEnemyLeft, 3);
        Swipe((int)Dir.kEnemyLeft);
        Assert.Equal(0, Sp.TotalCoins);
        Assert.DoesNotContain("coinSound", InAudio.Played);
        Sp.DoubleCoinsEnabled = true;
        // With double coins one coin pays 2, and the score counts both kills.
        Put(Dir.kEnemyRight, 3, coin: true);
        Swipe((int)Dir.kEnemyRight);
        Assert.Equal(2, Sp.TotalCoins);
        Assert.Contains("coinSound", InAudio.Played);
        Assert.Equal(2, Gm.currentScore);
        World.NoExceptions();
    }

    [Fact]
    public void BolidKillPaysOneCoinOnceAndNoBar()
    {
        Frozen();
        Sp.DoubleCoinsEnabled = true;
        // Stopping the decay keeps the bar at 50, so any gain from the bolid kill would show.
        Bar.StopDecrementingProgress();
        Bar.Procent = 50;
        var e = Put(Dir.kEnemyUp, 3, coin: true);
        EngineHost.Run(0.5f);
        for (int i = 0; i < 2; i++)
        {
            // Two bolids land on the same enemy in one frame, yet even with double coins the kill
            // must pay one coin, score once and leave the bar unchanged.
            UnityEngine.Object.Instantiate(Sp.chars[0].bolid, e.transform.position, Quaternion.identity);
        }
        EngineHost.Frame();
        Assert.True(Killed(e));
        Assert.Equal(1, Sp.TotalCoins);
        Assert.Equal(1, Gm.currentScore);
        Assert.Equal(50f, Bar.Procent);
        World.NoExceptions();
    }

    [Fact]
    public void LightsAndMachingunFireEightWaysAVolley()
    {
        Frozen();
        // Index 1 fires 8 bolids and index 3 fires 16 in the first frame; the count covers all
        // bolids in the scene, so the 3 s run must clear the first strike's bolids.
        foreach (var (index, count) in new[] { (1, 8), (3, 16) })
        {
            Sp.CurrentCharIndex = index;
            Gm.UpdateChar();
            Gm.playerController.SuperStrike();
            EngineHost.Frame();
            Assert.Equal(count, Bolids);
            EngineHost.Run(3f);
        }
        World.NoExceptions();
    }

    [Fact]
    public void TurnsShortenSlowerAfterPhaseOneAndOnlyWhileRunning()
    {
        Frozen();
        // Setting the elapsed time to PhaseOneTime makes the next frame switch to phase two.
        World.Set(Gm, "_timeFromGameStart", Sp.PhaseOneTime);
        EngineHost.Frame();
        Assert.Equal(Constants.TimerState.kPhaseTwo, World.Get<Constants.TimerState>(Gm, "_timerState"));
        float before = World.Get<float>(Gm, "_currentGameTurnInterval");
        EngineHost.Frame();
        float step = before - World.Get<float>(Gm, "_currentGameTurnInterval");
        // Per frame the interval must drop by the phase-two rate spread over about 60 frames a
        // second; the bounds 1/61 and 1/59 allow for a frame time near 1/60 s.
        Assert.InRange(step, Sp.GameTurnDecrementPhaseTwo / 61, Sp.GameTurnDecrementPhaseTwo / 59);
        // During a super strike the interval must not shrink at all.
        Sp.gameState = State.GamePerformingSuperStrike;
        before = World.Get<float>(Gm, "_currentGameTurnInterval");
        EngineHost.Run(0.5f);
        Assert.Equal(before, World.Get<float>(Gm, "_currentGameTurnInterval"));
        World.NoExceptions();
    }

    [Fact]
    public void EnemyEnteringTheLastSlotEndsTheTurnAtOnce()
    {
        Frozen();
        var near = Put(Dir.kEnemyLeft, 2);
        var far = Put(Dir.kEnemyUp, 0);
        // One forced turn: the left enemy enters slot 3 and the turn ends there, leaving the up
        // enemy at slot 0; the next frame steps it and only then restarts the timer.
        World.Set(Gm, "_timeToNextStep", 0f);
        EngineHost.Frame();
        Assert.Same(near, World.Lanes[(int)Dir.kEnemyLeft][3]);
        Assert.Same(far, World.Lanes[(int)Dir.kEnemyUp][0]);
        EngineHost.Frame();
        Assert.Same(far, World.Lanes[(int)Dir.kEnemyUp][1]);
        Assert.True(World.Get<float>(Gm, "_timeToNextStep") > 0);
        // The step that ends a super strike pause may end its turn at once too; the next frame steps again.
        Frozen();
        near = Put(Dir.kEnemyLeft, 2);
        far = Put(Dir.kEnemyUp, 0);
        Gm.ActivateAfterStrikePause();
        // Waits at most 2 s for the pause to end and its step to bring the near enemy to slot 3.
        Wait(() => World.Lanes[(int)Dir.kEnemyLeft][3] == near, 2);
        EngineHost.Frame();
        Assert.Same(far, World.Lanes[(int)Dir.kEnemyUp][1]);
        World.NoExceptions();
    }

    [Fact]
    public void SplashHoldsTheMainSceneWhileTheEngineSplashShows()
    {
        World.Start();
        // The host is reset with only the data path set again, so the splash scene starts cold but
        // with the saved data.
        EngineHost.Reset();
        EngineHost.PersistentDataPath = World.DataPath;
        MainScene.Register();
        // While the engine's own splash shows, the splash scene must hold off the main scene,
        // whose StatePersister appears only after the splash ends.
        EngineHost.ShowingSplashScreen = true;
        EngineHost.LoadScene("Splash");
        EngineHost.Run(1f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<StatePersister>());
        EngineHost.ShowingSplashScreen = false;
        EngineHost.Run(0.2f);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<StatePersister>());
        World.NoExceptions();
    }

    [Fact]
    public void NoNewBestWhenTheRoundFallsShortButTheTotalGrows()
    {
        Frozen();
        // A round score of 3 adds to total 10 for 13 but stays below best 5, so no new-best badge
        // shows.
        Sp.BestScore = 5;
        Sp.TotalScore = 10;
        Gm.currentScore = 3;
        Gm.StopGame();
        EngineHost.Run(1.5f);
        Assert.Equal(5, Sp.BestScore);
        Assert.Equal(13, Sp.TotalScore);
        Assert.False(World.Ui.newBestImage.activeSelf);
        Assert.Equal(Constants.kUIStateEndGameScreen, UiState);
        World.NoExceptions();
    }

    [Fact]
    public void EscapeDoesNothingDuringARound()
    {
        Play();
        // During a round, Escape must leave the gameplay screen and the running state untouched.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.Equal(Constants.kUIStateGameplayScreen, UiState);
        Assert.True(Running);
        World.NoExceptions();
    }
}
