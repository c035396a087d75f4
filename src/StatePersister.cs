/*
 * Keeps player settings and progress in SecurePlayerPrefs behind properties, each returning a
 * default when its key is absent. It reads tunable values from the ParseManager config, falling
 * back to Constants, and holds the character definitions with their unlock state. Most setters
 * write and then call SaveSettings. The SoundEnabled, MusicEnabled and TotalCoins setters, and the
 * unlock helpers, only write and rely on a later save or on quitting. Awake registers the object
 * on Toolbox and starts Facebook. Start refreshes the time manager, unlocks default characters and
 * starts sign-in. Raising BestScore or TotalScore reports the new value to a leaderboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Facebook.Unity;
using HM.AdsManagerSingleton;
using UnityEngine;

public class StatePersister : MonoBehaviour
{

    #region CONST
    /// <summary>
    /// Storage key names. Renaming one makes the value stored under the old name unreachable, so
    /// the property falls back to its default.
    /// </summary>
    const string kSoundEnabledPrefsKey = "SoundEnabled";
    const string kMusicEnabledPrefsKey = "MusicEnabled";
    const string kRecEnabledPrefsKey = "RecEnabled";
    const string kTotalScorePrefsKey = "TotalScore";
    const string kTotalCoinsPrefsKey = "TotalCoins";
    const string kBestScorePrefsKey = "BestScore";
    const string kCurrentCharIndexPrefsKey = "CurrentCharIndex";
    const string kDoubleCoinsPrefsKey = "DoubleCoinsEnabled";
    const string kPopupAdsRemovedPrefsKey = "PopupAdsRemoved";
    const string kUnlockAllBoughtPrefsKey = "UnlockAllBought";
    const string kUnlockAllRemoveAdsBoughtPrefsKey = "UnlockAllRemoveAdsBought";

    const string kTutorialPassedPrefsKey = "TutorialPassed";

    const string kdeviceIDPrefsKey = "DeviceID";
    #endregion CONST

    public enum CharAbility
    {
        None,
        DoubleCoins
    }

    /// <summary>
    /// Within this class only Like is checked, by OpenCharsForLike.
    /// </summary>
    public enum OpensFor { Coins, Like, Money, CoinsAndMoney}

    public enum BolidType { Objects, Lights, Machingun}

    /// <summary>
    /// Public game state field that starts at the start-screen state.
    /// </summary>
    public Constants.GameState gameState = Constants.GameState.GameStartScreen;

    #region PUBLIC VARIABLES

    public bool tutorialPassed;

    [HideInInspector]
    public bool readyForSuperStrike = false;

    [Header("Characters")]
    public CharInfo[] chars;

    [HideInInspector]
    public int totalCoinsLastValue;

    /// <summary>
    /// Per-character definition. Its iapPostfix doubles as the storage key that marks the character
    /// as unlocked.
    /// </summary>
    [System.Serializable]
    public class CharInfo
    {
        public string name;
        public int priceTier;
        public string iapPostfix;
        public string fromGame;
        public string url;
        public CharAbility ability;
        public OpensFor opensFor;
        public GameObject bolid;
        public GameObject[] multiBolids;
        public BolidType bolidType;
        public InAudioNode sound;
        public InAudioNode superSound;
        public Sprite shopButton;
        public Sprite shopButtonTapped;
        /// <summary>
        /// Defaults to true, so a newly added entry is unlocked at every Start unless this is
        /// cleared.
        /// </summary>
        public bool openedByDefault = true;
    }

    #endregion PUBLIC VARIABLES

    #region PROPERTIES

    /// <summary>
    /// Defaults to true when nothing is stored. The setter does not call SaveSettings.
    /// </summary>
    public bool SoundEnabled
    {

        get
        {
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey(kSoundEnabledPrefsKey))
            {
                return SecPlayerPrefs.SecurePlayerPrefs.GetBool(kSoundEnabledPrefsKey);
            }
            else
            {
                return true;
            }
        }
        set
        {
            SecPlayerPrefs.SecurePlayerPrefs.SetBool(kSoundEnabledPrefsKey, value);
        }

    }

    public bool MusicEnabled
    {
        get
        {
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey(kMusicEnabledPrefsKey))
            {
                return SecPlayerPrefs.SecurePlayerPrefs.GetBool(kMusicEnabledPrefsKey);
            }
            else
            {
                return true;
            }
        }
        set
        {
            SecPlayerPrefs.SecurePlayerPrefs.SetBool(kMusicEnabledPrefsKey, value);
        }

    }

    /// <summary>
    /// Defaults to 0. The setter writes without saving, so a coin change is flushed only by a later
    /// save or by OnApplicationQuit.
    /// </summary>
    public int TotalCoins
    {
        get
        {
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey(kTotalCoinsPrefsKey))
            {
                return SecPlayerPrefs.SecurePlayerPrefs.GetInt(kTotalCoinsPrefsKey);
            }
            else
            {
                return 0;
            }
        }
        set
        {
            SecPlayerPrefs.SecurePlayerPrefs.SetInt(kTotalCoinsPrefsKey, value);
        }

    }

    public int BestScore
    {

        get
        {
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey(kBestScorePrefsKey))
            {
                return SecPlayerPrefs.SecurePlayerPrefs.GetInt(kBestScorePrefsKey);
            }
            else
            {
                return 0;
            }
        }
        set
        {
            // A value is reported only when it beats the stored one (0 when none is stored yet).
            // The value is stored even when it is smaller.
            if(BestScore < value)
            {
                ReportBestScore(value);
            }
            // For example, with 120 stored, setting 150 reports and stores 150, and setting 100
            // afterwards stores 100 without reporting.
            SecPlayerPrefs.SecurePlayerPrefs.SetInt(kBestScorePrefsKey, value);
            SaveSettings();
        }

    }

    public int TotalScore
    {
        get
        {
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey(kTotalScorePrefsKey))
            {
                return SecPlayerPrefs.SecurePlayerPrefs.GetInt(kTotalScorePrefsKey);
            }
            else
            {
                return 0;
            }
        }
        set
        {
            // Same rule as BestScore: only an increase over the stored total is reported.
            if (TotalScore < value)
            {
                ReportTotalScore(value);
            }
            SecPlayerPrefs.SecurePlayerPrefs.SetInt(kTotalScorePrefsKey, value);
            SaveSettings();
        }

    }

    /// <summary>
    /// No range check is made here. GetCurrentCharInfo and the SoundManager index chars with this
    /// value directly.
    /// </summary>
    public int CurrentCharIndex
    {

        get
        {
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey(kCurrentCharIndexPrefsKey))
            {
                return SecPlayerPrefs.SecurePlayerPrefs.GetInt(kCurrentCharIndexPrefsKey);
            }
            else
            {
                return 0;
            }
        }
        set
        {
            SecPlayerPrefs.SecurePlayerPrefs.SetInt(kCurrentCharIndexPrefsKey, value);
            SaveSettings();
        }

    }

    public bool DoubleCoinsEnabled
    {
        get
        {
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey(kDoubleCoinsPrefsKey))
            {
                return SecPlayerPrefs.SecurePlayerPrefs.GetBool(kDoubleCoinsPrefsKey);
            }
            else
            {
                return false;
            }
        }
        set
        {
            SecPlayerPrefs.SecurePlayerPrefs.SetBool(kDoubleCoinsPrefsKey, value);
            SaveSettings();
        }

    }

    /// <summary>
    /// Backed by the "PopupAdsRemoved" key, whose name differs from the property's.
    /// </summary>
    public bool RemoveAllAdsBought
    {
        get
        {
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey(kPopupAdsRemovedPrefsKey))
            {
                return SecPlayerPrefs.SecurePlayerPrefs.GetBool(kPopupAdsRemovedPrefsKey);
            }
            else
            {
                return false;
            }
        }
        set
        {
            SecPlayerPrefs.SecurePlayerPrefs.SetBool(kPopupAdsRemovedPrefsKey, value);
            SaveSettings();
        }

    }

    public bool UnlockAllHeroesBought
    {
        get
        {
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey(kUnlockAllBoughtPrefsKey))
            {
                return SecPlayerPrefs.SecurePlayerPrefs.GetBool(kUnlockAllBoughtPrefsKey);
            }
            else
            {
                return false;
            }
        }
        set
        {
            SecPlayerPrefs.SecurePlayerPrefs.SetBool(kUnlockAllBoughtPrefsKey, value);
            SaveSettings();
        }

    }

    public bool UnlockAllHeroesRemoveAdsBought
    {

        get
        {
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey(kUnlockAllRemoveAdsBoughtPrefsKey))
            {
                return SecPlayerPrefs.SecurePlayerPrefs.GetBool(kUnlockAllRemoveAdsBoughtPrefsKey);
            }
            else
            {
                return false;
            }
        }
        set
        {
            SecPlayerPrefs.SecurePlayerPrefs.SetBool(kUnlockAllRemoveAdsBoughtPrefsKey, value);
            SaveSettings();
        }

    }

    /// <summary>
    /// Returns an empty string when nothing is stored.
    /// </summary>
    public string DeviceID
    {
        get
        {
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey(kdeviceIDPrefsKey))
            {
                return SecPlayerPrefs.SecurePlayerPrefs.GetString(kdeviceIDPrefsKey);
            }
            else
            {
                return string.Empty;
            }
        }
        set
        {
            SecPlayerPrefs.SecurePlayerPrefs.SetString(kdeviceIDPrefsKey, value);
            SaveSettings();
        }

    }

    /// <summary>
    /// Remote-config properties query the _pm.config dictionary on every access, with the value
    /// type given by the out variable. A missing key, or one that lookup rejects, yields the
    /// constant from Constants.
    /// </summary>
    public float ConnectRetryTime
    {
        get
        {
            float value;
            if (_pm.config.TryGetValue(Constants.kConnectRetryTimeParseKey, out value))
            {
                return value;
            }
            else
            {
                return Constants.kConnectRetryTimeParseDefaultValue;
            }
        }
    }

    public float LogPurchaseFactor
    {
        get
        {
            float value;
            if (_pm.config.TryGetValue(Constants.kLogPurchaseFactorParseKey, out value))
            {
                return value;
            }
            else
            {
                return Constants.kLogPurchaseFactorParseDefaultValue;
            }
        }
    }

    public float MinimumGameTurnInterval
    {
        get
        {
            float value;
            if (_pm.config.TryGetValue(Constants.kMinimumGameTurnIntervalParseKey, out value))
            {
                return value;
            }
            else
            {
                return Constants.kMinimumGameTurnIntervalParseDefaultValue;
            }
        }
    }

    /// <summary>
    /// Keeps only the list entries that are longs and casts each to int, so other numeric types are
    /// dropped. For example, [100, 2.5, 300] yields [100, 300]. The fallback returns a copy of the
    /// constant array, so callers can change the result without altering the defaults.
    /// </summary>
    public int[] CoinPrices
    {
        get
        {
            List<object> value;
            var fetched = _pm.config.TryGetValue(Constants.kCoinPricesKey, out value);

            if (fetched)
            {
                var longs = value.OfType<long>().ToArray();
                var ret = Array.ConvertAll(longs, input => (int)input);
                return ret;
            }
            else
            {
                var ret = new int[Constants.kCoinPricesDefaultValue.Length];
                Array.Copy(Constants.kCoinPricesDefaultValue, ret,
                    Constants.kCoinPricesDefaultValue.Length);
                return ret;
            }
        }
    }

    /// <summary>
    /// These timing and chance values are fixed in code and are not read from the config.
    /// </summary>
    public float InitialGameTurnInterval
    {
        get
        {
            return 0.5f;
        }
    }

    public float GameTurnDecrementPhaseOne
    {
        get
        {
            return 0.0135f;
        }
    }

    public float GameTurnDecrementPhaseTwo
    {
        get
        {
            return 0.0018f;
        }
    }

    public float GameTurnAccelerationDecrement
    {
        get
        {
            return 0.0000001f;
        }
    }

    public float PhaseOneTime
    {
        get
        {
            return 15f;
        }
    }

    public int ChanceToPassPlacingNewEnemy
    {
        get
        {
            return 5;
        }
    }

    public int CoinsForVideo
    {
        get
        {
            int value;
            if (_pm.config.TryGetValue(Constants.kCoinsForVideoParseKey, out value))
            {
                return value;
            }
            else
            {
                return Constants.kCoinsForVideoParseDefaultValue;
            }
        }
    }

    public float GetCoinFactor
    {
        get
        {
            float value;
            if (_pm.config.TryGetValue(Constants.kGetCoinFactorParseKey, out value))
            {
                return value;
            }
            else
            {
                return Constants.kGetCoinFactorParseDefaultValue;
            }
        }
    }

    public float TimeIntervalToDecSuperStrikeProgress
    {
        get
        {
            float value;
            if (_pm.config.TryGetValue(Constants.kTimeIntervalToDecSuperStrikeProgressParseKey, out value))
            {
                return value;
            }
            else
            {
                return Constants.kTimeIntervalToDecSuperStrikeProgressParseDefaultValue;
            }
        }
    }

    public float PercentOfProgressAddKill
    {
        get
        {
            float value;
            if (_pm.config.TryGetValue(Constants.kProcentOfProgressAddKillParseKey, out value))
            {
                return value;
            }
            else
            {
                return Constants.kProcentOfProgressAddKillParseDefaultValue;
            }
        }
    }

    public float LastChanceTime
    {
        get
        {
            float value;
            if (_pm.config.TryGetValue(Constants.kLastChanceTimeParseKey, out value))
            {
                return value;
            }
            else
            {
                return Constants.kLastChanceTimeParseDefaultValue;
            }
        }
    }

    public string URLForSharingAndroid
    {
        get
        {
            string value;
            if (_pm.config.TryGetValue(Constants.kURLForSharingAndroidParseKey, out value))
            {
                return value;
            }
            else
            {
                return Constants.kURLForSharingAndroidDefaultValue;
            }
        }
    }

    public string URLForSharingIOS
    {
        get
        {
            return string.Empty;
        }
    }

    public string TextForSharing
    {
        get
        {
            string value;
            if (_pm.config.TryGetValue(Constants.kTextForSharingParseKey, out value))
            {
                return value;
            }
            else
            {
                return Constants.kTextForSharingDefaultValue;
            }
        }
    }

    public string FBFollowUsURL
    {
        get
        {
            string value;
            if (_pm.config.TryGetValue(Constants.kFBFollowUsURLParseKey, out value))
            {
                return value;
            }
            else
            {
                return Constants.kFBFollowUsURLParseDefaultValue;
            }
        }
    }

    public int EarnButtonPeriod
    {
        get
        {
            int value;
            if (_pm.config.TryGetValue(Constants.kEarnButtonPeriodParseKey, out value))
            {
                return value;
            }
            else
            {
                return Constants.kEarnButtonPeriodDefaultValue;
            }
        }
    }

    /// <summary>
    /// Uses a literal key rather than a Constants entry and falls back to 2.
    /// </summary>
    public int InAppVerifyLevel
    {
        get
        {
            int value;
            if (_pm.config.TryGetValue("InAppVerifyStrenght", out value))
            {
                return value;
            }
            else
            {
                return 2;
            }
        }
    }

    #endregion

    #region PRIVATE VARIABLES

    /// <summary>
    /// Set in the Inspector. Every config-backed property dereferences it.
    /// </summary>
    [SerializeField]
    ParseManager _pm;

    #endregion PRIVATE VARIABLES

    #region MONO

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        // These settings apply to the whole application and are set once, when this object wakes.
        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;

        Singleton<Toolbox>.Instance.statePersister = this;

        // Facebook starts in Awake, before any Start method on this object runs.
        InitFB();
    }

    void Start()
    {

        Singleton<HM.TimeManagerSingleton.TimeManager>.Instance.UpdateNow();

        // Default unlocks are written before sign-in starts, and they are not saved here.
        OpenDefaultChars();

        // Relies on GameCenterManager having registered itself on Toolbox in its own Awake.
        InitGameService();
    }

    private void OnEnable()
    {
        // Each time-manager update refreshes the ads settings through OnTimeManagerUpdated.
        Singleton<HM.TimeManagerSingleton.TimeManager>.Instance.OnTimeManagerUpdated +=
            OnTimeManagerUpdated;
    }

    private void OnDisable()
    {
        // The null check covers disabling when the time manager singleton no longer exists.
        if (Singleton<HM.TimeManagerSingleton.TimeManager>.Instance != null)
        {
            Singleton<HM.TimeManagerSingleton.TimeManager>.Instance.OnTimeManagerUpdated -=
                OnTimeManagerUpdated;
        }
    }

    #endregion

    #region PUBLIC METHODS

    public void RegisterFBEventWatchVideo()
    {
        FB.LogAppEvent("watched-video");
    }

    /// <summary>
    /// Shown as an Inspector button that works in and out of Play mode. It wipes every stored key,
    /// including unlocks and purchases, without calling Save.
    /// </summary>
    [EasyButtons.Button(EasyButtons.ButtonMode.AlwaysEnabled)]
    public void ClearPlayerPrefs()
    {
        SecPlayerPrefs.SecurePlayerPrefs.DeleteAll();
    }

    public CharInfo GetCurrentCharInfo()
    {
        // Throws when the stored index lies outside chars.
        return chars[CurrentCharIndex];
    }

    public void OpenCharByIAPPostfix(string iapPostfix)
    {
        // Marks a character unlocked under its postfix key, without saving.
        SecPlayerPrefs.SecurePlayerPrefs.SetBool(iapPostfix, true);
    }

    public CharInfo GetCharByIAPPostfix(string iapPostfix)
    {
        // Linear search in which the first match wins. Returns null when no character has this
        // postfix.
        for (int i = 0; i < chars.Length; i++)
        {
            if (chars[i].iapPostfix == iapPostfix)
            {
                return chars[i];
            }
        }
        return null;
    }

    public bool CharOpened(string iapPostfix)
    { 
        // Either unlock-all purchase opens every character regardless of the per-character keys.
        if (UnlockAllHeroesBought || UnlockAllHeroesRemoveAdsBought)
        {
            return true;
        }
        // Checks only that the key exists, so a stored false still counts as opened.
        return SecPlayerPrefs.SecurePlayerPrefs.HasKey(iapPostfix);
    }

    public void SaveSettings()
    {
        MyDebug.Log("SP: Saving settings");
        SecPlayerPrefs.SecurePlayerPrefs.Save();
    }

    /// <summary>
    /// Unlocks every character whose opensFor is Like.
    /// </summary>
    public void OpenCharsForLike()
    {
        for (int i = 0; i < chars.Length; i++)
        {
            CharInfo ch = chars[i];
            if (ch.opensFor == OpensFor.Like)
            {
                OpenCharByIAPPostfix(ch.iapPostfix);
            }
        }
    }

    /// <summary>
    /// Also turns on each character's ability. Enabling DoubleCoinsEnabled is the only step here
    /// that saves.
    /// </summary>
    public void OpenAllChars()
    {
        for (int i = 0; i < chars.Length; i++)
        {
            CharInfo ch = chars[i];
            OpenCharByIAPPostfix(ch.iapPostfix);
            CheckIfNeedToEnableSpecialForChar(ch.iapPostfix);
        }
    }

    public void AddCoinsForVideo()
    {
        MyDebug.Log("SP: Adding coins for video");
        // A read-modify-write through the TotalCoins property, which does not save.
        TotalCoins += CoinsForVideo;
    }

    public bool IfCharOpenedByIndex(int charIndex)
    {
        // An index outside the array yields false instead of throwing.
        if (charIndex < 0 || charIndex >= chars.Length)
        {
            return false;
        }
        string charPostfix = chars[charIndex].iapPostfix;
        return CharOpened(charPostfix);
    }

    public void CheckIfNeedToEnableSpecialForChar(string charPostfix)
    {
        // Needs a postfix that matches a character, since the lookup returns null otherwise. Only
        // DoubleCoins has an effect: it sets and saves DoubleCoinsEnabled.
        switch (GetCharByIAPPostfix(charPostfix).ability)
        {
            case CharAbility.None:
                break;
            case CharAbility.DoubleCoins:
                DoubleCoinsEnabled = true;
                break;
            default:
                break;
        }
    }

    #endregion

    #region PRIVATE METHODS

    /// <summary>
    /// Runs on every Start and writes true for each default character. Keys of other characters are
    /// never removed here.
    /// </summary>
    void OpenDefaultChars()
    {
        for (int i = 0; i < chars.Length; i++)
        {
            CharInfo ch = chars[i];
            if (ch.openedByDefault)
            {
                SecPlayerPrefs.SecurePlayerPrefs.SetBool(ch.iapPostfix, true);
            }
        }
    }

    /// <summary>
    /// Private lookup by name in which the first match wins. Returns null when no character
    /// matches.
    /// </summary>
    CharInfo GetCharForName(string charName)
    {
        for (int i = 0; i < chars.Length; i++)
        {
            CharInfo ch = chars[i];
            if (ch.name == charName)
            {
                return ch;
            }
        }
        return null;
    }

    /// <summary>
    /// Static, so it reaches GameCenterManager only through Toolbox. Sign-in is attempted only when
    /// no user is signed in yet, and its outcome is only logged.
    /// </summary>
    static void InitGameService()
    {
        Singleton<Toolbox>.Instance.gameCenterManager.InitPlatform();

        bool userAuthenticated = Singleton<Toolbox>.Instance.gameCenterManager.IsAuthenticated;

        if (!userAuthenticated)
        {
            Singleton<Toolbox>.Instance.gameCenterManager.Authenticate((bool success, string error) =>
            {
                if (success)
                {
                    MyDebug.Log("GC: Sign-In Successfully");
                    MyDebug.Log("GC: Local User Details : " + Singleton<Toolbox>.Instance.gameCenterManager.Username);
                }
                else
                {
                    MyDebug.Log("GC: Sign-In Failed with error " + error);
                }
            });
        }
    }

    void ReportBestScore(int n)
    {
        // The name must match an entry's name in GameCenterManager's leaderboard list, or the
        // score is silently dropped.
        Singleton<Toolbox>.Instance.gameCenterManager.ReportScore("BEST_SCORE", n);
    }

    void ReportTotalScore(int n)
    {
        Singleton<Toolbox>.Instance.gameCenterManager.ReportScore("TOTAL_SCORE", n);
    }

    #endregion

    private void OnApplicationQuit()
    {
        // Flushes writes from setters and helpers that do not save on their own.
        SaveSettings();
    }

    void OnTimeManagerUpdated(HM.TimeManagerSingleton.TimeManager timeManager)
    {
        // Called on every time-manager update while this component is enabled.
        Singleton<AdsManager>.Instance.UpdateSettings();
    }

    void InitFB()
    {
        // An already-initialized SDK only gets an activation event. Otherwise InitCallback sends
        // that event once initialization finishes.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            MyDebug.LogWhite("FB: Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// Facebook calls this when its UI hides or shows the game. A time scale of 0 freezes all
    /// time-scaled updates until it is set back to 1.
    /// </summary>
    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }
}
