/*
 * Holds shared enums and fixed values: game, bottom button, weather and timer states, animation
 * durations, pairs of configuration key names and fallback values, and the string names and
 * integer values of Animator parameters. Nothing here is computed. Callers depend on these strings
 * matching names defined elsewhere, so renaming one here silently breaks that lookup.
 */
using UnityEngine;

public class Constants
{
    public enum GameState
    {
        GameRunning,
        GamePerformingSuperStrike,
        GameStartScreen,
        GameDead,
        GameShop
    }

    public enum BottomButtonState
    {
        kUpgradeButton,
        kEarnButton,
        kNoButton
    }

    public enum WeatherType
    {
        None,
        Snow,
        Sakura
    }

    //Delays
    public const float kInitialDelayForSteps = 0.30f;

    //Timings
    public const float kEnemyFallTime = 0.15f;
    /// <summary>
    /// Values in this group are seconds. EnemyController uses kEnemyFallTime, kEnemyMoveTime and
    /// kEnemyFlyAwayTime as iTween durations, and kEnemyFlyAwayTime also as the delay before the
    /// enemy is destroyed.
    /// </summary>
    public const float kEnemyMoveTime = 0.07f;
    public const float kEnemyFlyAwayTime = 0.30f;
    public const float kProgressBarFlashDuration = 0.1f;
    public const float kSuperStrikePause = 0.40f;
    public const float kEndGameCoinsAnimationInterval = 0.05f;
    public const float kEndGameCoinsAnimationMaxPeriod = 1f;

    //TimerState
    public enum TimerState
    {
        kPhaseOne,
        kPhaseTwo
    }

    //Parse conf
    public const string kParseAnonPass = "YOUR_PARSE_ANON_PASSWORD";
    /// <summary>
    /// From here on, each key name is followed by its default value, of the type the key is meant
    /// to hold.
    /// </summary>
    public const string kConnectRetryTimeParseKey = "ConnectTimeout";
    public const float kConnectRetryTimeParseDefaultValue = 3;

    public const string kLogPurchaseFactorParseKey = "LogPurchaseFactor";
    public const float kLogPurchaseFactorParseDefaultValue = 0.7f;

    public const string kMinimumGameTurnIntervalParseKey = "MinimumGameTurnInterval";
    public const float kMinimumGameTurnIntervalParseDefaultValue = 0.2f;

    public const string kProcentOfProgressAddKillParseKey = "ProcentOfProgressAddKill";
    public const float kProcentOfProgressAddKillParseDefaultValue = 6;

    public const string kTimeIntervalToDecSuperStrikeProgressParseKey = "TimeIntervalToDecSuperStrikeProgress";
    public const float kTimeIntervalToDecSuperStrikeProgressParseDefaultValue = 0.09f;

    public const string kFBFollowUsURLParseKey = "FBFollowUsURL";
    public const string kFBFollowUsURLParseDefaultValue = "https://www.facebook.com/Ralnolor/";

	public const string kURLForSharingAndroidParseKey = "URLForSharingAndroid";
	public const string kURLForSharingAndroidDefaultValue = "https://play.google.com/store/apps/details?id=com.ralnolor.ff";

	public const string kTextForSharingParseKey = "TextForSharing";
	/// <summary>
	/// The {0} placeholder makes this a composite format string that takes one argument, the score.
	/// </summary>
	public const string kTextForSharingDefaultValue = "I've got {0} score in Fist of Fury, can you beat it? #fistoffury #ralnolor";

    public const string kCoinsForVideoParseKey = "CoinsForVideo";
    public const int kCoinsForVideoParseDefaultValue = 100;

    public const string kInAppVerifyStrenghtParseKey = "InAppVerifyStrenght";
    public const int kInAppVerifyStrenghtDefaultValue = 2;

    public const string kEarnButtonPeriodParseKey = "EarnButtonPeriod";
    public const int kEarnButtonPeriodDefaultValue = 1;

    public const string kGetCoinFactorParseKey = "GetCoinFactor";
    public const float kGetCoinFactorParseDefaultValue = 0.3f;

    public const string kLastChanceTimeParseKey = "LastChanceTime";
    public const float kLastChanceTimeParseDefaultValue = 0.1f;

    public const string kCoinPricesKey = "CoinPrices";
    /// <summary>
    /// C# allows no array constants, so this default is static readonly instead of const.
    /// </summary>
    public readonly static int[] kCoinPricesDefaultValue = {250, 500};

    //Animator things
    //SetInteger
    public const string kCharNumber = "CharNumber";
    /// <summary>
    /// For CharAction, the values passed are kCharActionAlive and kCharActionDead, defined below.
    /// </summary>
    public const string kCharAction = "CharAction";

    //SetTrigger
    public const string kResetCharTrigger = "ResetChar";
    public const string kUIState = "UIState";

    public const string kCharActionHitUpTrigger = "CharHitUp";
    public const string kCharActionHitDownTrigger = "CharHitDown";
    public const string kCharActionHitLeftTrigger = "CharHitLeft";
    public const string kCharActionHitRightTrigger = "CharHitRight";
    public const string kCharActionSuperTrigger = "CharSuper";

    public const string kAttackEffectUpTrigger = "AttackUp";
    public const string kAttackEffectDownTrigger = "AttackDown";
    public const string kAttackEffectLeftTrigger = "AttackLeft";
    public const string kAttackEffectRightTrigger = "AttackRight";


    //Animator ints
    //Bob animation
    public const int kCharActionAlive = 0;
    public const int kCharActionDead = 5;

    //UIState
    public const int kUIStateStartScreen = 0;
    /// <summary>
    /// Only these three screens have UIState numbers; the shop and upgrade screens are switched
    /// through their own parameters.
    /// </summary>
    public const int kUIStateGameplayScreen = 1;
    public const int kUIStateEndGameScreen = 2;

    /// <summary>
    /// Bool names, not values for the UIState integer.
    /// </summary>
    public const string kUIStateShopScreenToggle = "ShopToggle";
    public const string kUIStateUpgradeScreenToggle = "UpgradeToggle";
}
