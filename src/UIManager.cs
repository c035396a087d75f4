/*
 * Runs the start, gameplay, end-game, shop and upgrade screens by setting Animator parameters and
 * switching UI objects on and off, reading and writing player data through the shared
 * StatePersister held in _sp. Button handlers wired from the UI change the saved state first and
 * then call the Update* helpers, so visible buttons, prices and counters follow that state. Events
 * from the shop scroller, the ads manager and the in-app manager are subscribed in OnEnable and
 * removed in OnDisable, and each one refreshes the matching views. Ad places are tried in a fixed
 * order at startup and at game over, and none of them play once ad removal is bought. The end-game
 * coin total counts up in a coroutine, starting from the value saved when play began.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HM.AdsManagerSingleton;
using TMPro;
using System.IO;

public class UIManager : MonoBehaviour
{
    public Animator uiAnimator;
    public GameManager gameManager;

    [Header("Gameplay screen")]
    public BitmapText currentScoreText;
    public BitmapText totalCoinsText;
    public ProgressBarController barController;
    public GameObject inGameUIObject;

    [Header("Endgame Screen")]
    public Text endgameScoreText;
    public Text bestScoreText;
    public TextMeshProUGUI endgameTotalCoinsText;
    public SettingsButtonController settButtonController;
    public GameObject newBestImage;

    [Header("Bottom buttons")]
    public GameObject upgradeButton;
    public GameObject watchVideoButton;
    public Text watchVideoButtonText;

    [Header("Shop screen")]
    public Text charName;
    public ScrollControllerNew scrollController;
    public ShopButtonController shopButtonController;
    public GameObject selectButton;
    public GameObject likeButton;
    public GameObject selectedSprite;
    public GameObject buyCoinsButton;
    public GameObject buyMoneyButton;
    public BuyCoinsButtonController buyCoinsButtonController;
    public Text buyCoinsButtonText;
    public Text buyMoneyButtonText;
    public Text allCoinsNumber;
    public RectTransform allCoinsTransorm;
    public GameObject fromText;
    public TextMeshProUGUI fromGameName;

    [SerializeField]
    [Header("Upgrade Screen")]
    private GameObject _restorePurchasesItem;
    [SerializeField]
    private GameObject _removeAdsButton;
    [SerializeField]
    private GameObject _removeAdsDoneImage;
    [SerializeField]
    private GameObject _unlockAllButton;
    [SerializeField]
    private GameObject _unlockAllDoneImage;
    [SerializeField]
    private GameObject _unlockAllRemoveAdsButton;
    [SerializeField]
    private GameObject _unlockAllRemoveAdsDoneImage;
    [SerializeField]
    private TextMeshProUGUI _removeAdsPrice;
    [SerializeField]
    private TextMeshProUGUI _unlockAllPrice;
    [SerializeField]
    private TextMeshProUGUI _unlockAllRemoveAdsPrice;

    [Header("Settings buttons")]
    public Image soundImage;
    public Image musicImage;

    [Header("Settings buttons sprites")]
    public Sprite soundEnabledIcon;
    public Sprite soundDisabledIcon;
    public Sprite musicEnabledIcon;
    public Sprite musicDisabledIcon;

    [SerializeField]
    [Space]
    private Texture2D _icon;


    /// <summary>
    /// AnimateNewBest reads this to decide whether to play the new-best sound and show the image;
    /// OnDisable resets it to false.
    /// </summary>
    [HideInInspector] public bool wasNewMaxScore;

    /// <summary>
    /// Index into _sp.chars of the character currently shown in the shop. It can differ from the
    /// one in use (_sp.CurrentCharIndex) until Select is pressed.
    /// </summary>
    private int _currentSelectedCharInShop;
    /// <summary>
    /// Set when the like page is opened. OnApplicationFocus checks it when the app regains focus
    /// and then opens the characters that unlock for a like.
    /// </summary>
    private bool _openingForLike;
    private StatePersister _sp;
    /// <summary>
    /// Number of end screens that must pass before the earn-coins video button can show again.
    /// WatchVideoButtonPressed sets it to _sp.EarnButtonPeriod, and UpdateVideoButtonVisibility
    /// counts it down.
    /// </summary>
    private int _gamesBeforeShowEarnButton;

    //for coins
    private bool _animatingCoins;
    /// <summary>
    /// _fromCoins and _toCoins hand the counting range to the coroutine, which is started by name
    /// and takes no arguments.
    /// </summary>
    private int _fromCoins;
    private int _toCoins;
    /// <summary>
    /// Link for the selected character's source game. UpdateFromButton sets it and UrlButtonPressed
    /// opens it.
    /// </summary>
    private string _gameUrl;

    private void Start()
    {
        // _sp has to be assigned before anything else, because every later call in this method
        // reads it.
        _sp = Toolbox.Instance.statePersister;
        _currentSelectedCharInShop = _sp.CurrentCharIndex;
        charName.text = _sp.chars[_currentSelectedCharInShop].name;
        shopButtonController.UpdatePicture();
        UpdateFromButton();
        UpdateShopButtons();
        _gamesBeforeShowEarnButton = 0;
        _restorePurchasesItem.SetActive(false);
        UpdateSettingsButtonsSprites();

        // If the alert place starts an ad, nothing else runs. Otherwise the startup ad plays only
        // when ads are not removed and the corner main-menu place reports an ad as available.
        bool runADAfterWatchIt = AdsManager.Instance.StartAdAtPlace("p_alert");
        if (!runADAfterWatchIt)
        {
            bool removedAdsBought = _sp.RemoveAllAdsBought;
            if (!removedAdsBought && AdsManager.Instance.IsAdAvailable("p_corner_main_menu"))
            {
                AdsManager.Instance.StartAdAtPlace("p_startup");
            }
        }
    }

    private void OnEnable()
    {
        scrollController.onCharChangedInShop += ShopCharChangedByDrag;
        AdsManager.Instance.OnPlaceFinished += OnADVideoFinished;  
        Toolbox.Instance.inAppManager.OnBought += OnIAPBought;
    }

    private void OnDisable()
    {
        wasNewMaxScore = false;
        scrollController.onCharChangedInShop -= ShopCharChangedByDrag;
        // Each subscription made in OnEnable is removed here; the null checks skip a manager that
        // is no longer available.
        if (AdsManager.Instance != null)
        {
            AdsManager.Instance.OnPlaceFinished -= OnADVideoFinished;
        }
        if (Toolbox.Instance != null)
        {
            Toolbox.Instance.inAppManager.OnBought -= OnIAPBought;
        }
    }

    private void Update()
    {
        // Escape (the back key on Android under Unity) acts as Back only on the upgrade, shop or
        // end-game screen. On the start and gameplay screens it is ignored.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (uiAnimator.GetBool(Constants.kUIStateUpgradeScreenToggle) || uiAnimator.GetBool(Constants.kUIStateShopScreenToggle) || uiAnimator.GetInteger(Constants.kUIState) == Constants.kUIStateEndGameScreen)
            {
                BackButtonPressed();
            }
        }
    }

    #region button pressed methods
    public void PlayButtonPressed()
    {
        AdsManager.Instance.CancelAllAds();
        // Stops any end-game coin count that is still running, so it cannot keep writing the label
        // or playing the count loop during play.
        StopCoroutine("AnimateEndGameScreenCoinsCorutine");
        Toolbox.Instance.soundManager.StopScoreCountLoop();
        Toolbox.Instance.soundManager.PlayTapSound();
        settButtonController.HideSettingsButton();
        // Saves the coin total at game start; the end screen later counts up from this value to
        // the new total.
        _sp.totalCoinsLastValue = _sp.TotalCoins;
        if (_sp.tutorialPassed)
        {
            SwitchToGameplayScreen();
            barController.StartDecrementingProgress();
            gameManager.StartGame();
        }
        else
        {
            SwitchToGameplayScreen();
            // The tutorial runs without the progress bar. ShowBar turns it back on and starts its
            // decrement.
            barController.gameObject.SetActive(false);
            gameManager.StartTutorial();
        }
    }

    public void ShopButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayTapSound();
        Toolbox.Instance.soundManager.StopScoreCountLoop();
        newBestImage.SetActive(false);
        uiAnimator.SetBool(Constants.kUIStateShopScreenToggle, true);
        UpdateShopButtons();
        UpdateAllCoinsInShop();
    }

    public void LeadersButtonPressed()
    {
        AdsManager.Instance.CancelAllAds();
        Toolbox.Instance.soundManager.StopScoreCountLoop();
        Toolbox.Instance.soundManager.PlayTapSound();
        Toolbox.Instance.gameCenterManager.ShowLeaderboard();
    }

    public void BackButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayTapSound();
        settButtonController.HideSettingsButton();
        // Closes the topmost layer first. The upgrade overlay goes before the shop, and only when
        // neither is open does the end-game screen return to the start screen.
        if (uiAnimator.GetBool(Constants.kUIStateUpgradeScreenToggle))
        {
            uiAnimator.SetBool(Constants.kUIStateUpgradeScreenToggle, false);
        }
        else if (!uiAnimator.GetBool(Constants.kUIStateShopScreenToggle))
        {
            //This is for back from endgame screen
            StopCoroutine("AnimateEndGameScreenCoinsCorutine");
            Toolbox.Instance.soundManager.StopScoreCountLoop();
            uiAnimator.SetInteger(Constants.kUIState, Constants.kUIStateStartScreen);
            inGameUIObject.SetActive(false);
            gameManager.ReturningToStartScreen();
            // Passing true makes the upgrade button appear 0.15 s later through Invoke instead of
            // at once.
            UpdateVideoButtonVisibility(true);
        }
        else
        {
            uiAnimator.SetBool(Constants.kUIStateShopScreenToggle, false);
        }
    }

    public void ShopSelectButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayTapSound();
        // Only a character that is already opened can be selected; for any other character the tap
        // just plays the sound.
        if (_sp.CharOpened(_sp.chars[_currentSelectedCharInShop].iapPostfix))
        {
            _sp.CurrentCharIndex = _currentSelectedCharInShop;
            gameManager.UpdateChar();
            BackButtonPressed();
        }
    }

    public void UpgradeButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayTapSound();
        uiAnimator.SetBool(Constants.kUIStateUpgradeScreenToggle, true);
        UpdateUpgradeScreenButtons();
    }

    public void ShopLikeButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayTapSound();
        _openingForLike = true;
        Application.OpenURL("https://social.example/game-page");
    }

    public void WatchVideoButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayTapSound();
        if (AdsManager.Instance.IsAdAvailable("p_watch_video"))
        {
            // The cooldown restarts before the ad begins, so the button stays hidden for the next
            // EarnButtonPeriod end screens. Coins are granted later, in OnADVideoFinished.
            _gamesBeforeShowEarnButton = _sp.EarnButtonPeriod;
            watchVideoButton.SetActive(false);
            AdsManager.Instance.StartAdAtPlace("p_watch_video");
        }
    }

    public void BuyCoinsButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayTapSound();
        // The price is looked up by the character's tier in CoinPrices. For example, with a price
        // of 500 and 450 coins, nothing happens; with exactly 500, the purchase goes through,
        // which matches the enabled check in UpdateShopButtons.
        int priceForChar = _sp.CoinPrices[_sp.chars[_currentSelectedCharInShop].priceTier];
        bool toExpensive = priceForChar > _sp.TotalCoins;
        if (!toExpensive)
        {
            // The character is opened before the coins are taken. Shop buttons, the coin counter
            // and the scroller colours are then refreshed to show the change.
            _sp.OpenCharByIAPPostfix(_sp.chars[_currentSelectedCharInShop].iapPostfix);
            _sp.TotalCoins -= priceForChar;
            UpdateShopButtons();
            UpdateAllCoinsInShop();
            scrollController.UpdateColors();
        }

    }

    public void BuyMoneyButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayTapSound();
        // This only starts the store purchase. The UI refreshes when the in-app manager raises
        // OnBought.
        Toolbox.Instance.inAppManager.BuyCharByName(_sp.chars[_currentSelectedCharInShop].iapPostfix);
    }

    public void RestorePurchasesButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayTapSound();
        Toolbox.Instance.inAppManager.RestorePurchases();
    }

    public void BuyRemoveAdsButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayTapSound();
        Toolbox.Instance.inAppManager.BuyRemoveAds();
    }

    public void BuyUnlockAllButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayTapSound();
        Toolbox.Instance.inAppManager.BuyUnlockAll();
    }

    public void BuyUnlockAllRemoveAdsButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayTapSound();
        Toolbox.Instance.inAppManager.BuyRemoveUnlock();
    }

    public void UrlButtonPressed()
    {
        // Does nothing until UpdateFromButton has stored a link for a character that has a source
        // game.
        if (!string.IsNullOrEmpty(_gameUrl))
        {
            Application.OpenURL(_gameUrl);
        }
    }

    #endregion

    public void UpdateShopButtonLogo()
    {
        shopButtonController.UpdatePicture();
    }

    public void SwitchToEndGameScreen(float pause)
    {
        // Runs the end-game switch by method name after pause seconds.
        Invoke("SwitchToEndGameScreen", pause);
    }
    
    public void SwitchToEndGameScreen()
    {
        UpdateEndGameScores();
        UpdateVideoButtonVisibility();
        uiAnimator.SetInteger(Constants.kUIState, Constants.kUIStateEndGameScreen);
        // The new-best check runs 0.25 s after the screen state changes.
        Invoke("AnimateNewBest", 0.25f);
        bool removedAdsBought = _sp.RemoveAllAdsBought;
        // The full game-over ad is tried first and the corner ad is the fallback; neither plays
        // once ad removal is bought.
        if (!removedAdsBought && AdsManager.Instance.IsAdAvailable("p_game_over"))
        {
            AdsManager.Instance.StartAdAtPlace("p_game_over");
        }
        else
        {
            if (!removedAdsBought && AdsManager.Instance.IsAdAvailable("p_corner_game_over"))
            {
                AdsManager.Instance.StartAdAtPlace("p_corner_game_over");
            }
        }
    }

    public void SwitchToGameplayScreen()
    {
        newBestImage.SetActive(false);
        uiAnimator.SetInteger(Constants.kUIState, Constants.kUIStateGameplayScreen);
        inGameUIObject.SetActive(true);
        UpdateScores();
    }

    public void UpdateScores()
    {
        currentScoreText.Text = gameManager.currentScore.ToString();
        bestScoreText.text = _sp.BestScore.ToString();
        totalCoinsText.Text = _sp.TotalCoins.ToString();
    }

    public void UpdateEndGameScores()
    {
        // Counts the coin label up from the start-of-game total to the current total. It is also
        // called after a rewarded video, which restarts the count so it covers the new coins.
        AnimateEndGameScreenCoins(_sp.totalCoinsLastValue, _sp.TotalCoins);
        endgameScoreText.text = gameManager.currentScore.ToString();
    }


    public void FlashProgressBarByHit()
    {
        // Hits are ignored unless the game state is GameRunning.
        if (Toolbox.Instance.statePersister.gameState != Constants.GameState.GameRunning)
        {
            return;
        }
        barController.FlashBar();
    }

    public void AddProgressByHit()
    {
        barController.AddProgressByKill();
    }

    public void StopProgressBarDec()
    {
        barController.StopDecrementingProgress();
    }

    public void SuperStrikeFinished()
    {
        barController.StartDecrementingProgress();
    }

    public void AnimateNewBest()
    {
        if (wasNewMaxScore)
        {
            Toolbox.Instance.soundManager.PlayNewBestSound();
            bestScoreText.text = _sp.BestScore.ToString();
            newBestImage.SetActive(true);
        }
    }

    public void BlockTouch()
    {

    }

    public void ShowBar()
    {
        barController.gameObject.SetActive(true);
        barController.StartDecrementingProgress();
    }

    public void ShareButtonPressed()
    {
        string imagePath = Application.persistentDataPath + "/icon.jpg";

        if (!File.Exists(imagePath))     // if this file doesn't exist, write it
        {
            MyDebug.Log("UIM: Image file not found, writing new one");
            // EncodeToJPG needs the icon texture to be readable. The file is written once, and
            // later shares reuse it from persistent storage.
            byte[] jpgBytes = _icon.EncodeToJPG();
            MyDebug.Log("UIM: Encoded to " + jpgBytes.Length + " bytes");
            File.WriteAllBytes(imagePath, jpgBytes);
            MyDebug.Log("UIM: file closed");
        }

        MyDebug.Log("UIM: image path " + imagePath);

        // TextForSharing is used as a format string, with the current score as its first argument.
        string text = string.Format(Toolbox.Instance.statePersister.TextForSharing, gameManager.currentScore);
        string tURLforAndroidShare = Toolbox.Instance.statePersister.URLForSharingAndroid;
        GetComponent<NativeShare>().Share(text, imagePath, tURLforAndroidShare, string.Empty);
    }

    public void MusicButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayTapSound();
        // The saved flag is flipped first, and music is then started or stopped to match its new
        // value.
        _sp.MusicEnabled = !_sp.MusicEnabled;
        if (!_sp.MusicEnabled)
        {
            Toolbox.Instance.soundManager.StopMusic();
        }
        else
        {
            Toolbox.Instance.soundManager.PlayMusic();
        }
        UpdateSettingsButtonsSprites();
    }

    public void SoundButtonPressed()
    {
        // The flag changes before the tap sound is requested, so the sound manager sees the new
        // setting.
        _sp.SoundEnabled = !_sp.SoundEnabled;
        Toolbox.Instance.soundManager.PlayTapSound();
        UpdateSettingsButtonsSprites();
    }

    private void OnADVideoFinished(string place)
    {
        MyDebug.Log("UIManager: On video end " + place);
        // Only the rewarded place grants coins. The end screen's count then restarts from the
        // game-start total up to the new one.
        if (place == "p_watch_video")
        {
            _sp.RegisterFBEventWatchVideo();
            _sp.AddCoinsForVideo();
            UpdateEndGameScores();
        }
    }

    private void OnApplicationFocus(bool focusStatus)
    {
        // Regaining focus after the like page was opened counts as the like. Like-locked
        // characters open and the shop view refreshes.
        if (focusStatus && _openingForLike)
        {
            _sp.OpenCharsForLike();
            UpdateShopButtons();
            scrollController.UpdateColors();
        }
    }

    private void ShopCharChangedByDrag(int charIndex)
    {
        charName.text = _sp.chars[charIndex].name;
        _currentSelectedCharInShop = charIndex;
        UpdateFromButton();
        UpdateShopButtons();
    }

    private void UpdateFromButton()
    {
        // A character with a fromGame name shows the source label and stores its link for
        // UrlButtonPressed.
        if (!string.IsNullOrEmpty(_sp.chars[_currentSelectedCharInShop].fromGame))
        {
            fromText.SetActive(true);
            fromGameName.text = _sp.chars[_currentSelectedCharInShop].fromGame;
            _gameUrl = _sp.chars[_currentSelectedCharInShop].url;
        }
        else
        {
            fromText.SetActive(false);
        }
    }

    private void UpdateUpgradeScreenButtons()
    {
        // Store prices are read again each time the upgrade screen opens or a purchase completes.
        _removeAdsPrice.text = Toolbox.Instance.inAppManager.GetPriceForRemoveAds();
        _unlockAllPrice.text = Toolbox.Instance.inAppManager.GetPriceForUnlockAll();
        _unlockAllRemoveAdsPrice.text = Toolbox.Instance.inAppManager.GetPriceForUnlockAllRemoveAds();

        // The combined pack counts as both ad removal and unlock-all, so buying it marks all three
        // rows as done.
        if (_sp.RemoveAllAdsBought || _sp.UnlockAllHeroesRemoveAdsBought)
        {
            _removeAdsButton.SetActive(false);
            _removeAdsDoneImage.SetActive(true);
        }

        if (_sp.UnlockAllHeroesBought || _sp.UnlockAllHeroesRemoveAdsBought)
        {
            _unlockAllButton.SetActive(false);
            _unlockAllDoneImage.SetActive(true);
        }

        if (_sp.UnlockAllHeroesRemoveAdsBought)
        {
            _unlockAllRemoveAdsButton.SetActive(false);
            _unlockAllRemoveAdsDoneImage.SetActive(true);
        }
    }

    private void UpdateShopButtons()
    {
        string postFix = _sp.chars[_currentSelectedCharInShop].iapPostfix;
        // One state is shown, chosen in this order: in use, opened, then the character's opensFor
        // rule. The first match wins, so an opened character never shows a price.
        if (_currentSelectedCharInShop == _sp.CurrentCharIndex)
        {
            likeButton.SetActive(false);
            selectButton.SetActive(false);
            selectedSprite.SetActive(true);
            buyCoinsButton.SetActive(false);
            buyMoneyButton.SetActive(false);
        }
        else if (_sp.CharOpened(postFix))
        {
            likeButton.SetActive(false);
            selectButton.SetActive(true);
            selectedSprite.SetActive(false);
            buyCoinsButton.SetActive(false);
            buyMoneyButton.SetActive(false);
        }
        else if (_sp.chars[_currentSelectedCharInShop].opensFor == StatePersister.OpensFor.Like)
        {
            likeButton.SetActive(true);
            selectButton.SetActive(false);
            selectedSprite.SetActive(false);
            buyCoinsButton.SetActive(false);
            buyMoneyButton.SetActive(false);
        }
        else if (_sp.chars[_currentSelectedCharInShop].opensFor == StatePersister.OpensFor.Coins)
        {
            likeButton.SetActive(false);
            selectButton.SetActive(false);
            selectedSprite.SetActive(false);
            buyCoinsButton.SetActive(true);
            buyMoneyButton.SetActive(false);
            int priceTier = _sp.chars[_currentSelectedCharInShop].priceTier;
            int priceForChar = _sp.CoinPrices[priceTier];
            buyCoinsButtonText.text = priceForChar.ToString();
            // If coins fall short, the buy button stays visible but disabled; having exactly the
            // price is enough.
            buyCoinsButtonController.Enabled = priceForChar <= _sp.TotalCoins;
        }
        else if (_sp.chars[_currentSelectedCharInShop].opensFor == StatePersister.OpensFor.CoinsAndMoney)
        {
            likeButton.SetActive(false);
            selectButton.SetActive(false);
            selectedSprite.SetActive(false);
            buyCoinsButton.SetActive(true);
            buyMoneyButton.SetActive(true);
            int priceTier = _sp.chars[_currentSelectedCharInShop].priceTier;
            int priceForChar = _sp.CoinPrices[priceTier];
            buyCoinsButtonText.text = priceForChar.ToString();
            buyCoinsButtonController.Enabled = priceForChar <= _sp.TotalCoins;
            buyMoneyButtonText.text = Toolbox.Instance.inAppManager.GetPriceForChar(_sp.chars[_currentSelectedCharInShop].iapPostfix);
        }
        else if (_sp.chars[_currentSelectedCharInShop].opensFor == StatePersister.OpensFor.Money)
        {
            likeButton.SetActive(false);
            selectButton.SetActive(false);
            selectedSprite.SetActive(false);
            buyCoinsButton.SetActive(false);
            buyMoneyButton.SetActive(true);
            buyMoneyButtonText.text = Toolbox.Instance.inAppManager.GetPriceForChar(_sp.chars[_currentSelectedCharInShop].iapPostfix);
        }
    }

    private void UpdateSettingsButtonsSprites()
    {
        if (_sp.SoundEnabled)
        {
            soundImage.sprite = soundEnabledIcon;
        }
        else
        {
            soundImage.sprite = soundDisabledIcon;
        }

        if (_sp.MusicEnabled)
        {
            musicImage.sprite = musicEnabledIcon;
        }
        else
        {
            musicImage.sprite = musicDisabledIcon;
        }
    }

    private void UpdateVideoButtonVisibility(bool pauseUpgradeActivation = false)
    {
        // On the start screen the upgrade button shows and the earn button hides. In the dead
        // state this is reversed, with the earn button gated by the cooldown and by ad
        // availability. In any other state, nothing but the label changes.
        int coinsForVideo = Toolbox.Instance.statePersister.CoinsForVideo;
        watchVideoButtonText.text = "earn " + coinsForVideo.ToString() + " coins";
        if (Toolbox.Instance.statePersister.gameState == Constants.GameState.GameStartScreen)
        {
            watchVideoButton.SetActive(false);
            if (!pauseUpgradeActivation)
            {
                upgradeButton.SetActive(true);
            }
            else {
                Invoke("ActivateUpgradeButton", 0.15f);
            }
            
        }
        else if (Toolbox.Instance.statePersister.gameState == Constants.GameState.GameDead)
        {
            upgradeButton.SetActive(false);
            // For example, with EarnButtonPeriod 3 set after a video, the next end screens count
            // down 2, 1, 0, and the third one shows the button if an ad is ready.
            if (_gamesBeforeShowEarnButton > 0)
            {
                _gamesBeforeShowEarnButton--;
            }
            if (_gamesBeforeShowEarnButton <= 0 && AdsManager.Instance.IsAdAvailable("p_watch_video"))
            {
                watchVideoButton.SetActive(true);
            }
            else
            {
                watchVideoButton.SetActive(false);
            }

        }
    }

    private void ActivateUpgradeButton()
    {
        upgradeButton.SetActive(true);
    }

    private void UpdateAllCoinsInShop()
    {
        allCoinsNumber.text = _sp.TotalCoins.ToString();
        // Rebuilds the number's layout and then its container, so the coin row resizes to the new
        // digit count within the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(allCoinsNumber.rectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(allCoinsTransorm);
    }

    private void OnIAPBought()
    {
        // The event does not say which product was bought, so every view a purchase could affect
        // is refreshed.
        UpdateShopButtonLogo();
        UpdateShopButtons();
        scrollController.UpdateColors();
        UpdateUpgradeScreenButtons();
    }

    private void AnimateEndGameScreenCoins(int fromValue, int toValue)
    {
        endgameTotalCoinsText.text = fromValue.ToString();
        _fromCoins = fromValue;
        _toCoins = toValue;
        // Stopping the coroutine by name before restarting it keeps only one count running.
        // _fromCoins and _toCoins must already be set, because the coroutine reads them.
        StopCoroutine("AnimateEndGameScreenCoinsCorutine");
        StartCoroutine("AnimateEndGameScreenCoinsCorutine");
    }

    private IEnumerator AnimateEndGameScreenCoinsCorutine()
    {
        //wait for animation of counting coins
        int curCoins = _fromCoins;
        int diff = _toCoins - _fromCoins;

        float interval = Constants.kEndGameCoinsAnimationInterval;
        // The count is capped at kEndGameCoinsAnimationMaxPeriod by shrinking the step. For
        // example, with an interval of 0.05 s and a cap of 2 s, 100 coins would take 5 s, so the
        // interval becomes 0.05 / (5 / 2) = 0.02 s.
        float timeToCount = diff * interval;
        if (timeToCount > Constants.kEndGameCoinsAnimationMaxPeriod)
        {
            interval = interval / (timeToCount / Constants.kEndGameCoinsAnimationMaxPeriod);
        }

        yield return new WaitForSeconds(0.15f);
        Toolbox.Instance.soundManager.StartScoreCountLoop();
        // Counting stops early if the game leaves the dead state, and the final total is written
        // after the loop either way. If toValue is not above fromValue, the loop never runs.
        while (_sp.gameState == Constants.GameState.GameDead && curCoins < _toCoins)
        {
            endgameTotalCoinsText.text = curCoins.ToString();
            endgameTotalCoinsText.ForceMeshUpdate();
            // Updating the mesh and rebuilding the parent layout at each step keeps the container
            // sized to the changing number.
            LayoutRebuilder.ForceRebuildLayoutImmediate(endgameTotalCoinsText.rectTransform.parent.GetComponent<RectTransform>());
            yield return new WaitForSeconds(interval);
            curCoins++;
        }
        Toolbox.Instance.soundManager.StopScoreCountLoop();
        endgameTotalCoinsText.text = _toCoins.ToString();
        endgameTotalCoinsText.ForceMeshUpdate();
        LayoutRebuilder.ForceRebuildLayoutImmediate(endgameTotalCoinsText.rectTransform.parent.GetComponent<RectTransform>());
    }
}
