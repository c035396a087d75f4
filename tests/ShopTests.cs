/*
 * Checks the shop, in-app purchases, ads, settings, leaderboards, sharing and remote config
 * through the World and EngineHost harness. Tests set ParseServer, ReceiptServer and BillingHost
 * beforehand to decide whether config arrives, payments go through and receipts validate, then
 * read results from SecurePlayerPrefs, the log and which named objects exist. Config pushes a new
 * server value and reruns the config fetch, and Round plays a round to its end screen so a test
 * can go back and play again. Shop drags move the carousel 416 pixels a card, so -832 goes two
 * cards on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.OurUtils;
using HM.AdsManagerSingleton;
using Parse;
using SecPlayerPrefs;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    static UIManager Ui => World.Ui;
    static StatePersister Sp => World.Sp;
    static InAppManager Iap => Toolbox.Instance.inAppManager;
    /// <summary>
    /// A named object being found is taken as that button or panel showing.
    /// </summary>
    static bool On(string name) => EngineHost.Find(name) != null;
    static int Logged(string text) => EngineHost.Log.Count(l => l.Contains(text));
    /// <summary>
    /// Reads a private text field of UIManager by name.
    /// </summary>
    static string Tmp(string field) => World.Get<TextMeshProUGUI>(Ui, field).text;

    // The server's config changed and the running app fetches it again.
    static void Config(string key, object value)
    {
        ParseServer.SetConfig(key, value);
        // Reruns the manager's connect coroutine by its string name, so the method must keep that
        // name; 0.1 s lets the fetch complete.
        UnityEngine.Object.FindObjectOfType<ParseManager>().StartCoroutine("ConnectCorutine");
        EngineHost.Run(0.1f);
    }

    // Plays a round with this score and lets the enemies end it.
    static void Round(int score = 0)
    {
        World.Do("tap", "play");
        // Set right after play is tapped, so it becomes the round's final score when no enemy is
        // killed.
        World.Gm.currentScore = score;
        // Up to 40 half-second steps, 20 s, for the enemies to end the round, then 2 s for the end
        // screen to settle.
        for (int i = 0; i < 40 && Sp.gameState != Constants.GameState.GameDead; i++)
        {
            EngineHost.Run(0.5f);
        }
        EngineHost.Run(2f);
    }

    [Fact]
    public void ShopDragSelectBuyLikeAndFromGame()
    {
        World.Start();
        Sp.TotalCoins = 100;
        World.Do("tap", "shop");
        Assert.Equal("100", Ui.allCoinsNumber.text);
        // Two cards on from kid is monk, index 2, costing 250 coins, more than the 100 held, so
        // the buy button is disabled and tapping it opens nothing.
        World.Do("drag", "-832");
        Assert.Equal("Monk", Ui.charName.text);
        Assert.Contains("sliderSound", InAudio.Played);
        Assert.Equal("monk", InAudio.Played.Last());
        Assert.Equal("250", Ui.buyCoinsButtonText.text);
        Assert.False(Ui.buyCoinsButton.GetComponent<Button>().interactable);
        World.Do("tap", "buycoins");
        Assert.False(Sp.CharOpened("monk"));
        Sp.TotalCoins = 300;
        World.Do("back");
        World.Do("tap", "shop");
        World.Do("tap", "buycoins");
        Assert.True(Sp.CharOpened("monk"));
        // 300 minus 250 leaves 50.
        Assert.Equal(50, Sp.TotalCoins);
        // Selecting sets the current index to 2, closes the shop and puts monk's sprite on the
        // shop button.
        World.Do("tap", "select");
        Assert.Equal(2, Sp.CurrentCharIndex);
        Assert.Equal("monk", Ui.shopButtonController.GetComponent<Image>().sprite.name);
        Assert.False(Ui.uiAnimator.GetBool("ShopToggle"));
        World.Do("tap", "shop");
        // The shop reopens on monk, so two more cards reach ninja at index 4.
        World.Do("drag", "-832");
        Assert.Equal("Ninja", Ui.charName.text);
        World.Do("tap", "url");
        // Like opens the page but unlocks ninja only once the app regains focus.
        World.Do("tap", "like");
        EngineHost.Focus(false);
        Assert.False(Sp.CharOpened("ninja"));
        World.Do("focus");
        Assert.True(Sp.CharOpened("ninja"));
        Assert.Equal(new[] { "https://games.example/other-game", "https://social.example/game-page" }, EngineHost.OpenedUrls);
        Assert.True(On("select"));
        // A material on a card image marks it greyed; only card 3, robot, is still locked.
        var grey = Enumerable.Range(0, 5).Select(i => EngineHost.Find("card" + i).transform.Find("CharImage").GetComponent<Image>().material != null);
        Assert.Equal(new[] { false, false, false, true, false }, grey);
        World.NoExceptions();
    }

    [Fact]
    public void PurchasesAreVerifiedAtTheConfiguredLevel()
    {
        World.Start();
        var hider = EngineHost.Find("hider").GetComponent<Animator>();
        var hides = new List<bool>();
        // Each handler records the Hide flag when it fires, so the list shows hiding and then
        // unhiding taking effect in order.
        Iap.OnNeedToHideScreen += () => hides.Add(hider.GetBool("Hide"));
        Iap.OnNeedToUnHideScreen += () => hides.Add(hider.GetBool("Hide"));
        World.Do("tap", "upgrade");
        Assert.Equal(new[] { "$1.99", "$4.99", "$5.99" }, new[] { Tmp("_removeAdsPrice"), Tmp("_unlockAllPrice"), Tmp("_unlockAllRemoveAdsPrice") });
        World.Do("tap", "removeads");
        Assert.False(Sp.RemoveAllAdsBought);
        Assert.Equal(new[] { true, false }, hides);
        BillingHost.Pays = true;
        // Level 0 grants the purchase without a check; at level 1 robot, three cards on at -1248,
        // is then bought for $1.99.
        Config("InAppVerifyStrenght", 0);
        World.Do("tap", "removeads");
        Assert.True(Sp.RemoveAllAdsBought);
        Assert.True(On("removeadsdone"));
        Config("InAppVerifyStrenght", 1);
        World.Do("back");
        World.Do("tap", "shop");
        World.Do("drag", "-1248");
        Assert.Equal("$1.99", Ui.buyMoneyButtonText.text);
        World.Do("tap", "buymoney");
        Assert.True(Sp.CharOpened("robot"));
        Assert.True(On("select"));
        // At level 2 the receipt server must answer VALIDATED before unlock-all is granted, which
        // then writes a key for every character's postfix.
        Config("InAppVerifyStrenght", 2);
        World.Do("tap", "unlockall");
        Assert.False(Sp.UnlockAllHeroesBought);
        ReceiptServer.Answer = "VALIDATED";
        World.Do("tap", "unlockall");
        Assert.True(Sp.UnlockAllHeroesBought);
        Assert.All(Sp.chars, c => Assert.True(SecurePlayerPrefs.HasKey(c.iapPostfix)));
        Assert.True(On("unlockalldone"));
        Assert.False(hider.GetBool("Hide"));
        World.NoExceptions();
    }

    [Fact]
    public void IosVerifierChecksTransactionIdsOnParse()
    {
        World.Start();
        BillingHost.Pays = true;
        Iap.BuyRemoveAds();
        var product = World.Get<IStoreController>(Iap, "_controller").products.WithID(Application.identifier + ".removeads");
        var verifier = UnityEngine.Object.FindObjectOfType<InAppVerifier>();
        var outcomes = new List<string>();
        void Verify()
        {
            verifier.VerifyPurchaseIOS(product, p => outcomes.Add("ok"), p => outcomes.Add("fail"), p => outcomes.Add("error"));
            // Nine seconds lets each check finish or run into its timeout before the next.
            EngineHost.Run(9f);
        }
        // A validated receipt stores its transaction ID in InApp; the same ID checked again fails,
        // no server answer gives an error, and only one record is ever stored.
        ReceiptServer.Answer = "VALIDATED";
        Verify();
        Assert.Equal(product.transactionID, ParseServer.Objects("InApp").Single()["transID"]);
        Verify();
        ReceiptServer.Answer = null;
        Verify();
        Assert.Equal(new[] { "ok", "fail", "error" }, outcomes);
        Assert.Single(ParseServer.Objects("InApp"));
        World.NoExceptions();
    }

    [Fact]
    public void VideoEarnsCoinsThenWaitsEarnButtonPeriodGames()
    {
        World.Start();
        // With period 2 the earn button shows after the first round, stays hidden after the second
        // and shows again after the third.
        Config("EarnButtonPeriod", 2);
        Round();
        Assert.True(On("earn"));
        Assert.Equal("earn 100 coins", Ui.watchVideoButtonText.text);
        World.Do("tap", "earn");
        Assert.Equal(100, Sp.TotalCoins);
        Assert.Contains("watched-video", FB.LoggedEvents);
        // The end screen counts the 100 coins up within 1.5 s, and the button hides once used.
        World.Do("wait", "1.5");
        Assert.Equal("100", Ui.endgameTotalCoinsText.text);
        Assert.False(On("earn"));
        World.Do("back");
        Round();
        Assert.False(On("earn"));
        World.Do("back");
        Round();
        Assert.True(On("earn"));
        World.NoExceptions();
    }

    [Fact]
    public void GameOverAdUnlessRemovedAndPlayOrLeadersCancelAds()
    {
        World.Start();
        var places = AdsManager.Instance.StartedPlaces;
        Round();
        // The end of a round cancels all ads once and starts the game-over placement; opening
        // leaders cancels them again.
        Assert.Equal(1, Logged("Ads: cancel all"));
        Assert.Equal("p_game_over", places.Last());
        World.Do("tap", "leaders");
        Assert.Equal(2, Logged("Ads: cancel all"));
        World.Do("back");
        // With ads removed no placement starts, and the idle rounds pay no coins.
        Sp.RemoveAllAdsBought = true;
        int count = places.Count;
        Round();
        Assert.Equal(count, places.Count);
        Assert.Equal(0, Sp.TotalCoins);
        World.NoExceptions();
    }

    [Fact]
    public void SettingsToggleSoundAndMusicAndKeepThem()
    {
        World.Start();
        var music = Toolbox.Instance.soundManager.musicGroup;
        Assert.True(music.playing);
        World.Do("tap", "settings");
        World.Do("tap", "sound");
        World.Do("tap", "music");
        Assert.False(music.playing);
        Assert.Equal("sound_off", Ui.soundImage.sprite.name);
        Assert.Equal("music_off", Ui.musicImage.sprite.name);
        // Restart must read both settings back: sound off and music not playing.
        World.Restart();
        Assert.False(Sp.SoundEnabled);
        Assert.False(Toolbox.Instance.soundManager.musicGroup.playing);
        Assert.Equal("music_off", Ui.musicImage.sprite.name);
        World.Do("tap", "settings");
        World.Do("tap", "music");
        World.Do("tap", "sound");
        Assert.True(Toolbox.Instance.soundManager.musicGroup.playing);
        Assert.Equal("sound_on", Ui.soundImage.sprite.name);
        Assert.Equal("music_on", Ui.musicImage.sprite.name);
        World.NoExceptions();
    }

    [Fact]
    public void LeaderboardsGetRisesOverStoredScores()
    {
        World.Start();
        Round(3);
        // Best takes the highest round, 3 then 5, while total adds them, 3 + 5 = 8.
        Assert.Equal(3, PlayGamesPlatform.Scores["lb_best_score"]);
        Assert.Equal(3, PlayGamesPlatform.Scores["lb_total_score"]);
        World.Do("back");
        Round(5);
        Assert.Equal(5, PlayGamesPlatform.Scores["lb_best_score"]);
        Assert.Equal(8, PlayGamesPlatform.Scores["lb_total_score"]);
        World.Do("back");
        World.Do("tap", "leaders");
        Assert.Contains("GPG: leaderboard lb_best_score: 5", EngineHost.Log);
        World.NoExceptions();
    }

    [Fact]
    public void ShareWritesTheIconOnceAndSharesScoreAndAddress()
    {
        World.Start();
        World.Gm.currentScore = 7;
        World.Do("tap", "share");
        // Shared twice: the first share finds no icon, logs that once and writes it, and the
        // second reuses the file.
        World.Do("tap", "share");
        string path = Path.Combine(World.DataPath, "icon.jpg");
        // The file must start with the JPEG start marker.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(path).Take(2));
        Assert.Equal(1, Logged("Image file not found"));
        var share = Ui.GetComponent<NativeShare>().LastShare;
        Assert.StartsWith("I've got 7 score", share.text);
        Assert.Equal(path, share.imagePath);
        Assert.Equal(Sp.URLForSharingAndroid, share.url);
        Assert.Contains("com.ralnolor.ff", share.url);
        World.NoExceptions();
    }

    [Fact]
    public void RemoteConfigArrivesOnceTheServerIsReachable()
    {
        World.Start();
        World.Restart(() =>
        {
            // The server is down during startup, so the defaults stay and login is retried.
            ParseServer.Reachable = false;
            ParseServer.SetConfig("CoinsForVideo", 40);
            ParseServer.SetConfig("CoinPrices", new object[] { 100, 2.5, 900 });
        });
        Assert.Equal(100, Sp.CoinsForVideo);
        Assert.Contains("PM: Login failed, retrying", EngineHost.Log);
        ParseServer.Reachable = true;
        EngineHost.Run(3f);
        Assert.Equal(40, Sp.CoinsForVideo);
        // From prices 100, 2.5 and 900 the 2.5 entry is dropped; EarnButtonPeriod keeps its
        // default 1 because it was not sent.
        Assert.Equal(new[] { 100, 900 }, Sp.CoinPrices);
        Assert.Equal(1, Sp.EarnButtonPeriod);
        World.Do("tap", "shop");
        World.Do("drag", "-832");
        Assert.Equal("100", Ui.buyCoinsButtonText.text);
        World.NoExceptions();
    }

    [Fact]
    public void SecondStartReadsBackSavedProgress()
    {
        World.Start();
        Sp.TotalCoins = 120;
        Sp.OpenCharByIAPPostfix("monk");
        World.Do("tap", "shop");
        // One card on is master, index 1.
        World.Do("drag", "-416");
        World.Do("tap", "select");
        Round(4);
        World.Restart();
        // Coins stay 120 with no kill in the round, best and total both take its 4, and the master
        // selection and monk survive the restart.
        Assert.Equal((120, 4, 4, 1), (Sp.TotalCoins, Sp.BestScore, Sp.TotalScore, Sp.CurrentCharIndex));
        Assert.True(Sp.CharOpened("monk"));
        Assert.Equal("master", Ui.shopButtonController.GetComponent<Image>().sprite.name);
        Assert.Equal("Master", Ui.charName.text);
        World.NoExceptions();
    }

    [Fact]
    public void ShopShowsOneStatePerCard()
    {
        World.Start();
        Sp.TotalCoins = 300;
        World.Do("tap", "shop");
        string[] buttons = { "selected", "select", "like", "buycoins", "buymoney", "url" };
        // Lists the buttons found, in array order, for the card in view.
        string Shown() => string.Join(" ", buttons.Where(On));
        var states = new List<string> { Shown() };
        for (int i = 0; i < 4; i++)
        {
            World.Do("drag", "-416");
            states.Add(Shown());
        }
        // Card by card: kid is selected, master can be selected, monk bought with coins or money,
        // robot only with money, ninja by like or the link.
        Assert.Equal(new[] { "selected", "select", "buycoins buymoney", "buymoney", "like url" }, states);
        // Two cards back lands on monk, whose money price is $0.99.
        World.Do("drag", "832");
        Assert.Equal("$0.99", Ui.buyMoneyButtonText.text);
        // Select, and a coin button left enabled after the coins dropped, do nothing for a locked card.
        Ui.ShopSelectButtonPressed();
        Sp.TotalCoins = 100;
        Ui.BuyCoinsButtonPressed();
        // Neither call may change the selected index 0, spend the 100 coins or open monk.
        Assert.Equal((0, 100, false), (Sp.CurrentCharIndex, Sp.TotalCoins, Sp.CharOpened("monk")));
        World.NoExceptions();
    }

    // A hard fling is capped at 4% of the screen width a frame, spins down, wraps and settles on a card.
    [Fact]
    public void CarouselFlingIsCappedWrapsAndSettles()
    {
        World.Start();
        World.Do("tap", "shop");
        var scroll = Ui.scrollController;
        scroll.OnBeginDrag(null);
        // A 200 pixel delta is far above the cap, so the carousel moves at capped speed, wraps
        // past the last card and must settle on robot, card 3, centred at x 540 with scale 2.
        scroll.OnEndDrug(new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(200, 0) });
        EngineHost.Run(3f);
        Assert.Equal("Robot", Ui.charName.text);
        var xs = Enumerable.Range(0, 5).Select(i => EngineHost.Find("card" + i).GetComponent<RectTransform>().anchoredPosition.x).ToArray();
        Assert.Equal(540f, xs[3], 3);
        Assert.Equal(2f, EngineHost.Find("card3").transform.localScale.x, 3);
        // Sorted, the cards sit 416 pixels apart, from 124 to 1788.
        Assert.Equal(new[] { 124f, 540f, 956f, 1372f, 1788f }, xs.OrderBy(x => x).Select(x => (float)Math.Round(x)));
        Assert.Equal("robot", InAudio.Played.Last());
        World.NoExceptions();
    }

    [Fact]
    public void PurchaseOutcomesCombinedRestoreAndServerSilence()
    {
        World.Start();
        BillingHost.Pays = true;
        ReceiptServer.Answer = null;
        World.Do("tap", "upgrade");
        World.Do("tap", "unlockallremoveads");
        Assert.True(EngineHost.Find("hider").GetComponent<Animator>().GetBool("Hide"));
        // With no server answer, eight seconds ends the wait: the screen unhides, the error is
        // logged and nothing is granted.
        World.Do("wait", "8");
        Assert.False(EngineHost.Find("hider").GetComponent<Animator>().GetBool("Hide"));
        Assert.False(Sp.UnlockAllHeroesRemoveAdsBought);
        Assert.Contains(EngineHost.Log, l => l.Contains("Verification server error"));
        ReceiptServer.Answer = "VALIDATED";
        World.Do("tap", "unlockallremoveads");
        // The combined product grants unlock-all and ad removal, turns on double coins and shows
        // every done marker in place of the three buy buttons.
        Assert.True(Sp.UnlockAllHeroesRemoveAdsBought && Sp.DoubleCoinsEnabled);
        Assert.True(On("removeadsdone") && On("unlockalldone") && On("unlockallremoveadsdone"));
        Assert.False(On("removeads") || On("unlockall") || On("unlockallremoveads"));
        Sp.ClearPlayerPrefs();
        // After the stored prefs are cleared, restore must grant the combined product and the
        // robot key again within 1 s.
        Ui.RestorePurchasesButtonPressed();
        EngineHost.Run(1f);
        Assert.True(Sp.UnlockAllHeroesRemoveAdsBought && SecurePlayerPrefs.HasKey("robot"));
        World.NoExceptions();
    }

    [Fact]
    public void IosVerifierLevelsBelowIdCheck()
    {
        World.Start();
        BillingHost.Pays = true;
        Iap.BuyCharByName("robot");
        var product = World.Get<IStoreController>(Iap, "_controller").products.WithID(Application.identifier + ".robot");
        var verifier = UnityEngine.Object.FindObjectOfType<InAppVerifier>();
        var outcomes = new List<string>();
        void Verify(InAppVerifier.VerificationStrenght level)
        {
            verifier.VerifyPurchaseIOS(product, p => outcomes.Add("ok"), p => outcomes.Add("fail"), p => outcomes.Add("error"), level);
            EngineHost.Run(9f);
        }
        ReceiptServer.Answer = null;
        // With no server, DontVerify and LocalVerify pass; NOT VALID fails the receipt level, and
        // an unreachable Parse server makes the ID level an error.
        Verify(InAppVerifier.VerificationStrenght.DontVerify);
        Verify(InAppVerifier.VerificationStrenght.LocalVerify);
        ReceiptServer.Answer = "NOT VALID";
        Verify(InAppVerifier.VerificationStrenght.ReceiptVerify);
        ReceiptServer.Answer = "VALIDATED";
        ParseServer.Reachable = false;
        Verify(InAppVerifier.VerificationStrenght.ReceiptAndIDVerify);
        ParseServer.Reachable = true;
        // A receipt altered after the store issued it fails the local check.
        typeof(Product).GetProperty("receipt").SetValue(product, product.receipt.Replace("robot", "kid"));
        Verify(InAppVerifier.VerificationStrenght.LocalVerify);
        Assert.Equal(new[] { "ok", "ok", "fail", "error", "fail" }, outcomes);
        // No ID check succeeded, so no InApp record exists.
        Assert.Empty(ParseServer.Objects("InApp"));
        World.NoExceptions();
    }

    [Fact]
    public void SettingsPanelTogglesAndTapIsHeardOnlyWithSoundOn()
    {
        World.Start();
        World.Do("tap", "settings");
        Assert.True(On("settingspanel"));
        World.Do("tap", "settings");
        Assert.False(On("settingspanel"));
        World.Do("tap", "settings");
        // Clicks are counted with sound on; the tap that turns sound off is not heard and the one
        // that turns it back on is, so the click follows the new setting.
        int taps = InAudio.Played.Count(n => n == "buttonSound");
        World.Do("tap", "sound");
        Assert.Equal(taps, InAudio.Played.Count(n => n == "buttonSound"));
        World.Do("tap", "sound");
        Assert.Equal(taps + 1, InAudio.Played.Count(n => n == "buttonSound"));
        World.Do("tap", "play");
        // Starting a round closes the settings panel.
        Assert.False(On("settingspanel"));
        World.NoExceptions();
    }

    // Play services missing: the first start still signs in and marks the key, the next does not; found again clears it.
    [Fact]
    public void PlayServiceCheckedKeyAndNoReportsSignedOut()
    {
        World.Start();
        World.Restart(() => PlatformUtils.Supported = false);
        Assert.True(Social.localUser.authenticated);
        Assert.True(SecurePlayerPrefs.HasKey("PlayServiceChecked"));
        World.Restart(() => PlatformUtils.Supported = false);
        Assert.False(Social.localUser.authenticated);
        Assert.Contains("GC: Sign-In Failed with error GCM: No Play service", EngineHost.Log);
        Round(2);
        World.Do("back");
        Round(3);
        // Signed out, neither round reports any score.
        Assert.Empty(PlayGamesPlatform.Scores);
        World.Restart();
        Assert.True(Social.localUser.authenticated);
        Assert.False(SecurePlayerPrefs.HasKey("PlayServiceChecked"));
        World.NoExceptions();
    }

    [Fact]
    public void OpenedCharRules()
    {
        World.Start();
        Sp.TotalCoins = 50;
        // Clearing the prefs resets coins to 0 and closes even kid; index -1 counts as not opened.
        Sp.ClearPlayerPrefs();
        Assert.Equal((0, false, false), (Sp.TotalCoins, Sp.CharOpened("kid"), Sp.IfCharOpenedByIndex(-1)));
        // A key stored as false still counts as opened, so only its presence matters; index 5 is
        // past the end and counts as closed.
        SecurePlayerPrefs.SetBool("monk", false);
        Assert.True(Sp.CharOpened("monk"));
        Assert.False(Sp.IfCharOpenedByIndex(5));
        Sp.OpenCharsForLike();
        // Like opens ninja, index 4; monk stays open from its key and the rest stay closed after
        // the clear.
        Assert.Equal(new[] { false, false, true, false, true }, Enumerable.Range(0, 5).Select(Sp.IfCharOpenedByIndex));
        Assert.False(Sp.DoubleCoinsEnabled);
        // Unlock-all counts robot as opened without a key and without double coins; OpenAllChars
        // then turns double coins on.
        Sp.UnlockAllHeroesBought = true;
        Assert.True(Sp.IfCharOpenedByIndex(3));
        Assert.False(Sp.DoubleCoinsEnabled);
        Sp.OpenAllChars();
        Assert.True(Sp.DoubleCoinsEnabled);
        World.Restart();
        // The keys written by OpenAllChars survive a restart.
        Assert.True(SecurePlayerPrefs.HasKey("kid") && SecurePlayerPrefs.HasKey("robot"));
        World.NoExceptions();
    }
}
