/*
 * Holds the game's configuration as static fields and constants: ad network ids, ad pacing
 * numbers, store and leaderboard ids, notification text, the non-consumable purchase list and the
 * achievement table. AdMediation reads the AdMob app and unit ids, the banner position,
 * ADMOB_FREE_RUNS and ADMOB_AD_INTERVAL from here. Const values are fixed when callers compile,
 * while static fields can be reassigned at runtime.
 */
using System.Collections.Generic;
using GoogleMobileAds.Api;
using PribeNex;
using UnityEngine;

/// <summary>
/// Every member is static or const, so callers read them through the type name and need no instance
/// of this component.
/// </summary>
public class SandboxLibrarySettings : MonoBehaviour {

    #region Global configurations
    public static bool                      IS_PRO                          = false;
    public static int                       NUMBER_OF_FREE_RUNS             = 3;
    public static int                       SHOW_AD_EVERY                   = 2;
    public static int                       ASK_FOR_REVIEW_AFTER_X_RUNS     = 7;
    #endregion

    #region Game specific configurations.

    // Appsflyer
    public static string                    APPSFLYER_SDK_KEY               = "YOUR_APPSFLYER_SDK_KEY";
    public static string                    APPSFLYER_IOS_ID                = "YOUR_APPSFLYER_IOS_APP_ID";
    public static string                    APPSFLYER_GOOGLEPLAY_ID         = "YOUR_GOOGLEPLAY_PACKAGE_ID";

    // Admob
    public static readonly string[]         ADMOB_TEST_DEVICES              = new string[] {
                                                                                };
    public const bool                       ADMOB_TEST_MODE                 = false;
    public const bool                       ADMOB_ADD_TEST_DEVICES          = false;
    /// <summary>
    /// AdMediation.IsInterstitialAvailable counts its own calls in the PlayerPrefs key
    /// admob_totalSessions and returns false while that count is below this value, adding one each
    /// time; with 4, the first four calls return false and move the count from 0 to 4.
    /// </summary>
    public const int                        ADMOB_FREE_RUNS                 = 4;    // Number of app starts before displaying ads
    /// <summary>
    /// After the free calls, IsInterstitialAvailable counts further calls in admob_localSesions:
    /// with 2, two more calls return false (0 to 1, then 1 to 2), and the next returns true only if
    /// an interstitial is loaded, resetting the count to 0; an unloaded ad leaves it at 2, so the
    /// check repeats on the next call.
    /// </summary>
    public const int                        ADMOB_AD_INTERVAL               = 2;    // Number of game overs before displaying interstitials
    public const int                        ADS_REWARDED_VIDEO_COOLDOWN     = 0;
    
    // Banner
    public const string                     ADMOB_ANDROID_APP_ID            = "YOUR_ADMOB_ANDROID_APP_ID";
    /// <summary>
    /// AdMediation.Start hands the Android id to MobileAds.Initialize on Android devices and this
    /// iOS id on iPhone builds and in the macOS editor.
    /// </summary>
    public const string                     ADMOB_IOS_APP_ID                = "YOUR_ADMOB_IOS_APP_ID";
    /// <summary>
    /// Passed with AdSize.Banner to each BannerView that RequestBanner creates, including banners
    /// recreated after a failed load.
    /// </summary>
    public const AdPosition                 ADMOB_BANNER_POSITION           = AdPosition.Bottom;
    /// <summary>
    /// AdMediation.RequestBanner picks one of these two banner ids by the same platform rule as the
    /// app id.
    /// </summary>
    public const string                     ADMOB_ANDROID_BANNER_ID         = "YOUR_ADMOB_ANDROID_BANNER_ID";
    public const string                     ADMOB_IOS_BANNER_ID             = "YOUR_ADMOB_IOS_BANNER_ID";    

    // Interstitials
    public const string                     ADMOB_ANDROID_INTERSTITIAL_ID   = "YOUR_ADMOB_ANDROID_INTERSTITIAL_ID";
    public const string                     ADMOB_IOS_INTERSTITIAL_ID       = "YOUR_ADMOB_IOS_INTERSTITIAL_ID";

    // Rewarded Videos
    public const string                     ADMOB_ANDROID_REWARDED_VIDEO_ID = "YOUR_ADMOB_ANDROID_REWARDED_VIDEO_ID";
    public const string                     ADMOB_IOS_REWARDED_VIDEO_ID     = "YOUR_ADMOB_IOS_REWARDED_VIDEO_ID";

    // Notifications
    public static double                    NOTIFICATION_DELAY              = 86400; // One day in seconds
    public static string                    NOTIFICATION_TITLE              = "We miss ya at Mr Twister";
    public static string                    NOTIFICATION_BODY               = "The gauntlet is waiting: let's go go GO!";

    // IAP
    public static string                    IAP_REMOVE_ADS_ID               = "mr_twister_remove_ads";

    /// <summary>
    /// Static initializers run in textual order, so IAP_REMOVE_ADS_ID is already set when this list
    /// takes its value; reassigning that field later does not change the list.
    /// </summary>
    public static List<string>              NON_CONSUMABLE_IAPS             = new List<string>()
    {
        IAP_REMOVE_ADS_ID,
        "twister_score_achievement_03",
        "twister_score_achievement_05",
        "twister_score_achievement_07",
        "twister_score_achievement_09"

    };

    // Leaderboards
    public static string                    PLAYSTORE_LEADERBOARD_ID        = "YOUR_PLAYSTORE_LEADERBOARD_ID";
    public static string                    IOS_LEADERBOARD_ID              = "mrTwister_bestPlayers";
    
    #endregion

    /// <summary>
    /// Nine entries with requiredValue rising from 15 to 1500, all starting locked; ids 03, 05, 07
    /// and 09 also appear in NON_CONSUMABLE_IAPS.
    /// </summary>
    public static List<AchievementData> achievementData = new List<AchievementData>()
    {
        new AchievementData()
        { achievementId = "twister_score_achievement_01",  achievementName = "Character_01", isUnlocked = false,  requiredValue = 15         },
        new AchievementData()                                                        
        { achievementId = "twister_score_achievement_02",  achievementName = "Character_02", isUnlocked = false,   requiredValue = 25         },
        new AchievementData()                                                        
        { achievementId = "twister_score_achievement_03",  achievementName = "Character_03", isUnlocked = false,   requiredValue = 40         },
        new AchievementData()                                                        
        { achievementId = "twister_score_achievement_04",  achievementName = "Character_04", isUnlocked = false,   requiredValue = 70         },
        new AchievementData()                                                        
        { achievementId = "twister_score_achievement_05",  achievementName = "Character_05", isUnlocked = false,   requiredValue = 120        },
        new AchievementData()                                                        
        { achievementId = "twister_score_achievement_06",  achievementName = "Character_06", isUnlocked = false,   requiredValue = 250        },
        new AchievementData()                                                               
        { achievementId = "twister_score_achievement_07",  achievementName = "Character_07", isUnlocked = false,   requiredValue = 400        },
        new AchievementData()                                                               
        { achievementId = "twister_score_achievement_08",  achievementName = "Character_08", isUnlocked = false,   requiredValue = 750        },
        new AchievementData()
        { achievementId = "twister_score_achievement_09",  achievementName = "Character_09", isUnlocked = false,   requiredValue = 1500       },
    };
}
