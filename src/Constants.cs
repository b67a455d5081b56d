/// <summary>
/// Holds shared static settings: per-age tables, ad unit and service keys, leaderboard IDs, in-app
/// product IDs, language keys and spawn tuning. The per-age tables are indexed by age, where 6 and
/// 7 are the ages the special and China ad flows use.
/// </summary>
public class Constants {
    /// <summary>
    /// Equals the length of each per-age array below. BuildingInfoUIController loops this many
    /// times to toggle age images.
    /// </summary>
    public static readonly int _ageCount = 8;

    /// <summary>
    /// Buildings per age, indexed by age. This sets the item count and scroll width in
    /// BuildingInfoUIController. For example, age 5 has 21, which is why level 21 of age 5 is the
    /// last tier.
    /// </summary>
    public static readonly int[] _ageBuildingCount = { 9, 11, 13, 15, 19, 21, 16, 18 };

    #region Ads
    public static readonly string _rewardedAdId = "YOUR_REWARDED_AD_UNIT_ID";

    public static readonly string _bannerAdId = "YOUR_BANNER_AD_UNIT_ID";

    public static readonly string _rectangleAdId = "YOUR_RECTANGLE_AD_UNIT_ID";

    public static readonly string _interstitialAdId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    #endregion

    #region GameDatabase Server
    public static readonly string _gameDataServerUrl = "https://gamedata.example/live";
    public static readonly string _gameDataServerAppKey = "YOUR_GAME_DATA_APP_KEY";
    #endregion

    #region NAnalytics
    public static readonly string _NAnalyticsAppKey = "YOUR_NANALYTICS_APP_KEY";
    #endregion

    #region Leaderboard ID
    /// <summary>
    /// Eight entries, one per age.
    /// </summary>
    public static readonly string[] _leaderboardId = {
        "YOUR_LEADERBOARD_ID_0",
        "YOUR_LEADERBOARD_ID_1",
        "YOUR_LEADERBOARD_ID_2",
        "YOUR_LEADERBOARD_ID_3",
        "YOUR_LEADERBOARD_ID_4",
        "YOUR_LEADERBOARD_ID_5",
        "YOUR_LEADERBOARD_ID_6",
        "YOUR_LEADERBOARD_ID_7"
    };
    #endregion

    #region InAppBilling Product ID
    public const string _iap_productId_noAd = "com.talbero.2048_noad";
    public const string _iap_productId_undo = "com.talbero.2048_item_undo";
    public const string _iap_productId_magicwand = "com.talbero.2048_item_magicwand";
    public const string _iap_productId_cleaner = "com.talbero.2048_item_cleaner";

    public const string _iap_productId_undoPack = "com.talbero.2048_item_undo_x25";
    public const string _iap_productId_magicwandPack = "com.talbero.2048_item_magicwand_x15";
    public const string _iap_productId_cleanerPack = "com.talbero.2048_item_cleaner_x15";

    public const string _iap_productId_specialOffer = "com.talbero.2048_item_package_0";

    public const string _iap_productId_unlockIndustrial = "com.talbero.2048_age_industrial";
    public const string _iap_productId_unlockClassical = "com.talbero.2048_age_classical";
    public const string _iap_productId_unlockMedieval = "com.talbero.2048_age_medival";
    public const string _iap_productId_unlockGlobal = "com.talbero.2048_age_global";
    public const string _iap_productId_space = "com.talbero.2048_age_space";
    public const string _iap_productId_egypt = "2048_age_egypt";
	/// <summary>
	/// ChinaMissionPopupUIController buys this product for age index 7.
	/// </summary>
	public const string _iap_productId_china = "2048_age_china";
	#endregion

    #region Static
    /// <summary>
    /// Nine entries.
    /// </summary>
    public static readonly int[] _purchaseItemCount = { 5, 3, 3, 25, 15, 15, 24, 24, 24 };
    #endregion

    #region LocalizationStringKey
    /// <summary>
    /// Fourteen language keys.
    /// </summary>
    public static readonly string[] _languageStringKey = {
        "Language_Eng",
        "Language_Kor",
        "Language_Fra",
        "Language_Chi_Sim",
        "Language_Chi_Tra",
        "Language_Jpn",
        "Language_Deut",
        "Language_Esp",
        "Language_Rus",
        "Language_Ita",
        "Language_Prt",
        "Language_Thai",
        "Language_Trk",
        "Language_Vtm"
    };
    #endregion

    #region Santa
    public static readonly int _startSantaCoolTime = 15;

    /// <summary>
    /// One value per age, eight entries like _ageCount.
    /// </summary>
    public static readonly int[] _nextSantaCoolTime = { 50, 60, 70, 80, 90, 100, 80, 80 };

    /// <summary>
    /// This array and the next hold eight entries each, one per age.
    /// </summary>
    public static readonly float[] _santaPercentage = { 0.5f, 0.45f, 0.4f, 0.35f, 0.3f, 0.25f, 0.35f, 0.35f };

    public static readonly float[] _santaPlusPercentage = { 0.05f, 0.04f, 0.03f, 0.02f, 0.01f, 0.01f, 0.02f, 0.02f };

    #endregion

    #region Balloon
    /// <summary>
    /// The China mission popup shows balloon clicks out of this count.
    /// </summary>
    public static readonly int _balloonCount = 5;

    public static readonly float _balloonDelayCount = 90;
    #endregion
}
