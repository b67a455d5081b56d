/*
 * Creates one lasting game object that, as it starts, chooses a localization script, loads saved
 * data, registers audio, starts in-app purchasing and attaches handlers for purchase success,
 * failure, cancel, verification failure and restore. The success handler changes the player's
 * saved item counts, ad setting or age unlocks for the product id it is given, refreshes any UI
 * controllers that exist, saves and records an analytics entry. Start signs in on iPhone and
 * Android, offers to replace local data with server data, and starts a location lookup, while a
 * settings file fetched in Awake controls local pushes and the update popup. The _isPurchasing and
 * _isLogin flags are shared with OnApplicationPause, which skips the pause menu while either is
 * set or an ad is playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using MinimalJson;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Only GetSharedInstance assigns this, and Awake does not, so it refers to the component built
    /// there and stays null until the first call.
    /// </summary>
    static private GameManager _sharedInstance = null;
    /// <summary>
    /// AddComponent on a new active GameObject runs Awake before it returns, so all the setup in
    /// Awake happens inside this first call. _sharedInstance is assigned only after that, when
    /// AddComponent returns.
    /// </summary>
    static public GameManager GetSharedInstance()
    {
        if (_sharedInstance == null)
        {
            GameObject gameObject = new GameObject("GameManager");
            _sharedInstance = gameObject.AddComponent<GameManager>();

            // Keeps the object, its running coroutines and the purchase handlers it registered
            // alive across scene loads, including the PlayScene load after a server data
            // overwrite.
            DontDestroyOnLoad(gameObject);
        }

        return _sharedInstance;
    }
    
    /// <summary>
    /// Set to true only through SetIsPurchasing, and cleared by each of the five store callbacks
    /// registered in Awake. OnApplicationPause reads it so that leaving the foreground for the
    /// store does not open the pause menu.
    /// </summary>
    private bool _isPurchasing = false;
    /// <summary>
    /// True only from the start of the mobile sign-in in Start until its callback, for success and
    /// failure alike. OnApplicationPause uses it in the same way as _isPurchasing.
    /// </summary>
    private bool _isLogin = false;
    
    private void Awake()
    {
        // The coroutine runs up to its first yield here and finishes in a later frame, so the push
        // flag and update popup take effect after the rest of Awake has run.
        StartCoroutine(GetAppSetting());

        // A _localIndex of -1 means no language has been stored, so the device language picks the
        // script index. Otherwise the stored index is loaded again. For example, a device set to
        // Japanese loads script 5, while English, generic SystemLanguage.Chinese and any other
        // language not listed fall through to 0.
        if(LocalizationManager.GetSharedInstance()._localIndex == -1)
        {
            switch(Application.systemLanguage)
            {
                case (SystemLanguage.Korean):
                    LocalizationManager.GetSharedInstance().LoadScript(1);
                    break;
                case (SystemLanguage.French):
                    LocalizationManager.GetSharedInstance().LoadScript(2);
                    break;
                case (SystemLanguage.ChineseSimplified):
                    LocalizationManager.GetSharedInstance().LoadScript(3);
                    break;
                case (SystemLanguage.ChineseTraditional):
                    LocalizationManager.GetSharedInstance().LoadScript(4);
                    break;
                case (SystemLanguage.Japanese):
                    LocalizationManager.GetSharedInstance().LoadScript(5);
                    break;
                case (SystemLanguage.German):
                    LocalizationManager.GetSharedInstance().LoadScript(6);
                    break;
                case (SystemLanguage.Spanish):
                    LocalizationManager.GetSharedInstance().LoadScript(7);
                    break;
                case (SystemLanguage.Russian):
                    LocalizationManager.GetSharedInstance().LoadScript(8);
                    break;
                case (SystemLanguage.Italian):
                    LocalizationManager.GetSharedInstance().LoadScript(9);
                    break;
                case (SystemLanguage.Portuguese):
                    LocalizationManager.GetSharedInstance().LoadScript(10);
                    break;
                case (SystemLanguage.Thai):
                    LocalizationManager.GetSharedInstance().LoadScript(11);
                    break;
                case (SystemLanguage.Turkish):
                    LocalizationManager.GetSharedInstance().LoadScript(12);
                    break;
                case (SystemLanguage.Vietnamese):
                    LocalizationManager.GetSharedInstance().LoadScript(13);
                    break;
                default:
                    LocalizationManager.GetSharedInstance().LoadScript(0);
                    break;
            }
        }
        else
        {
            LocalizationManager.GetSharedInstance().LoadScript(LocalizationManager.GetSharedInstance()._localIndex);
        }
        
        // Saved data is loaded before any code below reads or changes it. The purchase handlers
        // add to _playerStat and call SaveData, so they depend on this load.
        GameDataManager.GetSharedInstance().LoadData();

        // Both ad-play flags start false on each launch. The restore handler also clears them.
        GameDataManager.GetSharedInstance().SetSpeicalAdPlay(false);
        GameDataManager.GetSharedInstance().SetChinaAdPlay(false);
                
        // Registers nine BGM clips in this order. The balloon clip is the only one passed false as
        // its second argument.
        AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/stone", true);
        AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/classic", true);
        AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/medieval", true);
        AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/industrial", true);
        AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/global", true);
        AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/space", true);
        AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/egypt", true);
        AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/china", true);
        AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/balloon", false);
        
        // Only one 2D effect is registered here, under the key ScoreUp.
        AudioManager.GetSharedInstance().Add2DAudioClip("Sounds/SFX/score_up", "ScoreUp", 1f, true);

        // Awake runs once for this object, so each handler below is added to the purchase manager
        // once. A second GameManager component would add a second set.
        UnityInAppPurchaseManager.GetSharedInstance().InitInAppPurchase();
        // The handler gets the purchased product id as x. Ids are matched by exact string, and an
        // id that matches no case changes no data. It still hides the loading UI, delays
        // interstitials and clears _isPurchasing.
        UnityInAppPurchaseManager.GetSharedInstance().PurchaseSuccessCallback += new UnityInAppPurchaseManager.StringCallback(x =>
        {
            if (LoadingUIController._sharedInstance != null)
            {
                LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
            }

            AdmobManager.GetSharedInstance().DelayInterstitial(30f);

            switch (x)
            {
                // Sets the no-ads flag and switches the play scene to its no-ad layout if that
                // scene's controller exists. It then hides both banner sizes at once and saves.
                case "com.talbero.2048_noad":
                    GameDataManager.GetSharedInstance().SetIsNoAds(true);
                    
                    if (PlaySceneUIController._sharedInstance != null)
                    {
                        PlaySceneUIController._sharedInstance.SetNoAdUIMode(GameDataManager.GetSharedInstance().GetIsNoAds());
                    }
                    
                    AdmobManager.GetSharedInstance().SetOnOffBannerView(false);
                    AdmobManager.GetSharedInstance().SetOnOffBiggerBannerView(false);

                    GameDataManager.GetSharedInstance().SaveData(true);

                    // Each case records one entry under the key iap, with an iap_type label and a
                    // price that is a literal in this code rather than a value read from the
                    // store.
                    JsonObject nol = new JsonObject();
                    nol.set("iap_type", "no_ads");
                    nol.set("price", 1.99f);
                    NAnalytics.GetSharedInstance().Set("iap", nol);
                    Debug.Log("No Ads Purchase");
                    break;
                case "com.talbero.2048_item_undo":
                    // Item counts come from Constants._purchaseItemCount. Indexes 0 to 2 are the
                    // single undo, level-up and clear items, 3 to 5 the larger packs in the same
                    // order, and 6 to 8 the three parts of the package. For example, if
                    // _rewindItemCount is 2 and _purchaseItemCount[0] is 5, the count becomes 7.
                    GameDataManager.GetSharedInstance()._playerStat._rewindItemCount += Constants._purchaseItemCount[0];
                    if (PlaySceneUIController._sharedInstance != null)
                    {
                        // The play-scene counter is refreshed only when that controller's static
                        // instance exists. The count in _playerStat changes either way.
                        PlaySceneUIController._sharedInstance.SetItemCount(PlaySceneUIController.ItemType.Undo, GameDataManager.GetSharedInstance()._playerStat._rewindItemCount);
                    }

                    if (GetItemUIController._sharedInstance != null)
                    {
                        // GetItemUIController is passed the amount just added, not the new total.
                        GetItemUIController._sharedInstance.SetOnUI(PlaySceneUIController.ItemType.Undo, Constants._purchaseItemCount[0]);
                    }

                    GameDataManager.GetSharedInstance().SaveData(true);

                    JsonObject j2 = new JsonObject();
                    j2.set("iap_type", "rewind");
                    j2.set("price", 0.99f);
                    NAnalytics.GetSharedInstance().Set("iap", j2);
                    break;
                case "com.talbero.2048_item_magicwand":
                    GameDataManager.GetSharedInstance()._playerStat._levelUpItemCount += Constants._purchaseItemCount[1];
                    if (PlaySceneUIController._sharedInstance != null)
                    {
                        PlaySceneUIController._sharedInstance.SetItemCount(PlaySceneUIController.ItemType.LevelUp, GameDataManager.GetSharedInstance()._playerStat._levelUpItemCount);
                    }

                    if (GetItemUIController._sharedInstance != null)
                    {
                        GetItemUIController._sharedInstance.SetOnUI(PlaySceneUIController.ItemType.LevelUp, Constants._purchaseItemCount[1]);
                    }

                    GameDataManager.GetSharedInstance().SaveData(true);

                    JsonObject j3 = new JsonObject();
                    j3.set("iap_type", "magic_wand");
                    j3.set("price", 0.99f);
                    NAnalytics.GetSharedInstance().Set("iap", j3);
                    break;
                case "com.talbero.2048_item_cleaner":
                    GameDataManager.GetSharedInstance()._playerStat._clearItemCount += Constants._purchaseItemCount[2];
                    if (PlaySceneUIController._sharedInstance != null)
                    {
                        PlaySceneUIController._sharedInstance.SetItemCount(PlaySceneUIController.ItemType.Clear, GameDataManager.GetSharedInstance()._playerStat._clearItemCount);
                    }

                    if (GetItemUIController._sharedInstance != null)
                    {
                        GetItemUIController._sharedInstance.SetOnUI(PlaySceneUIController.ItemType.Clear, Constants._purchaseItemCount[2]);
                    }

                    GameDataManager.GetSharedInstance().SaveData(true);

                    JsonObject j4 = new JsonObject();
                    j4.set("iap_type", "broom");
                    j4.set("price", 0.99f);
                    NAnalytics.GetSharedInstance().Set("iap", j4);
                    break;
                case "com.talbero.2048_item_undo_x25":
                    GameDataManager.GetSharedInstance()._playerStat._rewindItemCount += Constants._purchaseItemCount[3];
                    if (PlaySceneUIController._sharedInstance != null)
                    {
                        PlaySceneUIController._sharedInstance.SetItemCount(PlaySceneUIController.ItemType.Undo, GameDataManager.GetSharedInstance()._playerStat._rewindItemCount);
                    }

                    if (GetItemUIController._sharedInstance != null)
                    {
                        GetItemUIController._sharedInstance.SetOnUI(PlaySceneUIController.ItemType.Undo, Constants._purchaseItemCount[3]);
                    }

                    GameDataManager.GetSharedInstance().SaveData(true);

                    JsonObject j5 = new JsonObject();
                    j5.set("iap_type", "rewind_pack");
                    j5.set("price", 3.99f);
                    NAnalytics.GetSharedInstance().Set("iap", j5);
                    break;
                case "com.talbero.2048_item_magicwand_x15":
                    GameDataManager.GetSharedInstance()._playerStat._levelUpItemCount += Constants._purchaseItemCount[4];
                    if (PlaySceneUIController._sharedInstance != null)
                    {
                        PlaySceneUIController._sharedInstance.SetItemCount(PlaySceneUIController.ItemType.LevelUp, GameDataManager.GetSharedInstance()._playerStat._levelUpItemCount);
                    }

                    if (GetItemUIController._sharedInstance != null)
                    {
                        GetItemUIController._sharedInstance.SetOnUI(PlaySceneUIController.ItemType.LevelUp, Constants._purchaseItemCount[4]);
                    }

                    GameDataManager.GetSharedInstance().SaveData(true);

                    JsonObject j6 = new JsonObject();
                    j6.set("iap_type", "magic_wand_pack");
                    j6.set("price", 3.99f);
                    NAnalytics.GetSharedInstance().Set("iap", j6);
                    break;
                case "com.talbero.2048_item_cleaner_x15":
                    GameDataManager.GetSharedInstance()._playerStat._clearItemCount += Constants._purchaseItemCount[5];
                    if (PlaySceneUIController._sharedInstance != null)
                    {
                        PlaySceneUIController._sharedInstance.SetItemCount(PlaySceneUIController.ItemType.Clear, GameDataManager.GetSharedInstance()._playerStat._clearItemCount);
                    }

                    if (GetItemUIController._sharedInstance != null)
                    {
                        GetItemUIController._sharedInstance.SetOnUI(PlaySceneUIController.ItemType.Clear, Constants._purchaseItemCount[5]);
                    }

                    GameDataManager.GetSharedInstance().SaveData(true);

                    JsonObject j7 = new JsonObject();
                    j7.set("iap_type", "broom_pack");
                    j7.set("price", 3.99f);
                    NAnalytics.GetSharedInstance().Set("iap", j7);
                    break;
                // The package adds to all three item types at once and refreshes all three
                // counters. Unlike the single-item cases, it does not call GetItemUIController.
                case "com.talbero.2048_item_package_0":
                    GameDataManager.GetSharedInstance()._playerStat._rewindItemCount += Constants._purchaseItemCount[6];
                    GameDataManager.GetSharedInstance()._playerStat._levelUpItemCount += Constants._purchaseItemCount[7];
                    GameDataManager.GetSharedInstance()._playerStat._clearItemCount += Constants._purchaseItemCount[8];
                    if (PlaySceneUIController._sharedInstance != null)
                    {
                        PlaySceneUIController._sharedInstance.SetItemCount(PlaySceneUIController.ItemType.Undo, GameDataManager.GetSharedInstance()._playerStat._rewindItemCount);
                        PlaySceneUIController._sharedInstance.SetItemCount(PlaySceneUIController.ItemType.LevelUp, GameDataManager.GetSharedInstance()._playerStat._levelUpItemCount);
                        PlaySceneUIController._sharedInstance.SetItemCount(PlaySceneUIController.ItemType.Clear, GameDataManager.GetSharedInstance()._playerStat._clearItemCount);
                    }

                    GameDataManager.GetSharedInstance().SaveData(true);

                    JsonObject j8 = new JsonObject();
                    j8.set("iap_type", "special_offer");
                    j8.set("price", 9.99f);
                    NAnalytics.GetSharedInstance().Set("iap", j8);
                    break;
                case "com.talbero.2048_age_classical":
                    // Each age unlock sets _isAgeUnlock[i] and calls SetIsUnlockNewAge(i, true)
                    // with the same index: 1 to 5 for the cases here, and 6 and 7 for the two
                    // special ages below. No purchase sets index 0.
                    GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[1] = true;
                    GameDataManager.GetSharedInstance().SetIsUnlockNewAge(1, true);

                    if (PlaySceneUIController._sharedInstance != null)
                    {
                        // The play-scene unlock notice and the age-select buttons are refreshed
                        // only when their controllers exist. Otherwise only the saved data
                        // changes.
                        PlaySceneUIController._sharedInstance.SetAgeUnlockNoti();
                    }

                    if (AgeSelectPopupUIController._sharedInstance != null)
                    {
                        AgeSelectPopupUIController._sharedInstance.SetAgeButtonState();
                    }

                    GameDataManager.GetSharedInstance().SaveData(true);

                    JsonObject j9 = new JsonObject();
                    j9.set("iap_type", "unlock_classical");
                    j9.set("price", 0.99f);
                    NAnalytics.GetSharedInstance().Set("iap", j9);
                    break;
                case "com.talbero.2048_age_medival":
                    GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[2] = true;
                    GameDataManager.GetSharedInstance().SetIsUnlockNewAge(2, true);

                    if (PlaySceneUIController._sharedInstance != null)
                    {
                        PlaySceneUIController._sharedInstance.SetAgeUnlockNoti();
                    }

                    if (AgeSelectPopupUIController._sharedInstance != null)
                    {
                        AgeSelectPopupUIController._sharedInstance.SetAgeButtonState();
                    }

                    GameDataManager.GetSharedInstance().SaveData(true);

                    JsonObject j10 = new JsonObject();
                    j10.set("iap_type", "unlock_medieval");
                    j10.set("price", 0.99f);
                    NAnalytics.GetSharedInstance().Set("iap", j10);
                    break;
                case "com.talbero.2048_age_industrial":
                    GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[3] = true;
                    GameDataManager.GetSharedInstance().SetIsUnlockNewAge(3, true);

                    if (PlaySceneUIController._sharedInstance != null)
                    {
                        PlaySceneUIController._sharedInstance.SetAgeUnlockNoti();
                    }

                    if (AgeSelectPopupUIController._sharedInstance != null)
                    {
                        AgeSelectPopupUIController._sharedInstance.SetAgeButtonState();
                    }

                    GameDataManager.GetSharedInstance().SaveData(true);

                    JsonObject j11 = new JsonObject();
                    j11.set("iap_type", "unlock_industrial");
                    j11.set("price", 0.99f);
                    NAnalytics.GetSharedInstance().Set("iap", j11);
                    break;
                case "com.talbero.2048_age_global":
                    GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[4] = true;
                    GameDataManager.GetSharedInstance().SetIsUnlockNewAge(4, true);

                    if (PlaySceneUIController._sharedInstance != null)
                    {
                        PlaySceneUIController._sharedInstance.SetAgeUnlockNoti();
                    }

                    if (AgeSelectPopupUIController._sharedInstance != null)
                    {
                        AgeSelectPopupUIController._sharedInstance.SetAgeButtonState();
                    }

                    GameDataManager.GetSharedInstance().SaveData(true);

                    JsonObject j12 = new JsonObject();
                    j12.set("iap_type", "unlock_global");
                    j12.set("price", 0.99f);
                    NAnalytics.GetSharedInstance().Set("iap", j12);
                    break;
                case "com.talbero.2048_age_space":
                    GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[5] = true;
                    GameDataManager.GetSharedInstance().SetIsUnlockNewAge(5, true);

                    if (PlaySceneUIController._sharedInstance != null)
                    {
                        PlaySceneUIController._sharedInstance.SetAgeUnlockNoti();
                    }

                    if (AgeSelectPopupUIController._sharedInstance != null)
                    {
                        AgeSelectPopupUIController._sharedInstance.SetAgeButtonState();
                    }

                    GameDataManager.GetSharedInstance().SaveData(true);

                    JsonObject j13 = new JsonObject();
                    j13.set("iap_type", "unlock_space");
                    j13.set("price", 0.99f);
                    NAnalytics.GetSharedInstance().Set("iap", j13);
                    break;
                // Instead of refreshing the age-select popup, the two special ages hide their
                // mission popup and show the special-age popup. Both steps depend on
                // SpecialAgePopupUIController existing.
                case "2048_age_egypt":
                    Debug.Log("Egypt Purchaseed");
                    GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[6] = true;
                    GameDataManager.GetSharedInstance().SetIsUnlockNewAge(6, true);

                    if (SpecialAgePopupUIController._sharedInstance != null)
                    {
                        EgyptMissionPopupUIController._sharedInstance.SetVisiblePopUp(false);
                        SpecialAgePopupUIController._sharedInstance.SetVisiblePopUp(true);
                    }

                    GameDataManager.GetSharedInstance().SaveData(true);

                    JsonObject j14 = new JsonObject();
                    j14.set("iap_type", "unlock_egypt");
                    j14.set("price", 0.99f);
                    NAnalytics.GetSharedInstance().Set("iap", j14);
                    break;
                case "2048_age_china":
                    Debug.Log("China Purchaseed");
                    GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[7] = true;
                    GameDataManager.GetSharedInstance().SetIsUnlockNewAge(7, true);

                    if (SpecialAgePopupUIController._sharedInstance != null)
                    {
                        ChinaMissionPopupUIController._sharedInstance.SetVisiblePopUp(false);
                        SpecialAgePopupUIController._sharedInstance.SetVisiblePopUp(true);
                    }

                    GameDataManager.GetSharedInstance().SaveData(true);

                    JsonObject j15 = new JsonObject();
                    j15.set("iap_type", "unlock_china");
                    j15.set("price", 0.99f);
                    NAnalytics.GetSharedInstance().Set("iap", j15);
                    break;
            }

            // This runs after the switch, so it applies to matched and unmatched ids alike.
            _isPurchasing = false;
        });

        // The failure and cancel handlers do the same three things: hide the loading UI, clear the
        // flag and delay interstitials. Neither changes saved data or records analytics.
        UnityInAppPurchaseManager.GetSharedInstance().PurchaseFailedCallback += new UnityInAppPurchaseManager.VoidCallback(() =>
        {
            if (LoadingUIController._sharedInstance != null)
            {
                LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
            }

            _isPurchasing = false;

            AdmobManager.GetSharedInstance().DelayInterstitial(30f);
        });

        UnityInAppPurchaseManager.GetSharedInstance().PurchaseCanceledCallback += new UnityInAppPurchaseManager.VoidCallback(() =>
        {
            if (LoadingUIController._sharedInstance != null)
            {
                LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
            }

            _isPurchasing = false;

            AdmobManager.GetSharedInstance().DelayInterstitial(30f);
        });

        // Verification failure is recorded under its own key, verification_failed, with a price of
        // 0, not under iap. It changes no player data.
        UnityInAppPurchaseManager.GetSharedInstance().VelificationFailedCallback += new UnityInAppPurchaseManager.VoidCallback(() =>
        {
            if (LoadingUIController._sharedInstance != null)
            {
                LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
            }

            JsonObject j = new JsonObject();
            j.set("iap_type", "velification_failed");
            j.set("price", 0f);
            NAnalytics.GetSharedInstance().Set("verification_failed", j);

            _isPurchasing = false;

            AdmobManager.GetSharedInstance().DelayInterstitial(30f);
        });

        // The bool x is only logged. The handler changes no item counts or unlocks, and unlike the
        // other handlers it does not delay interstitials.
        UnityInAppPurchaseManager.GetSharedInstance().RestoreCallback += new UnityInAppPurchaseManager.BoolCallback(x =>
        {
            if (LoadingUIController._sharedInstance != null)
            {
                LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
            }

            // Whatever their earlier values, both ad-play flags are false after this handler runs.
            if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
            {
                GameDataManager.GetSharedInstance().SetSpeicalAdPlay(false);
            }

            if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
            {
                GameDataManager.GetSharedInstance().SetChinaAdPlay(false);
            }
                       
            _isPurchasing = false;
            
            Debug.Log("Apple Restore : " + x);
        });

        // Start runs after Awake, so the location entry from PostGeoHash is set after this key has
        // been set.
        NAnalytics.GetSharedInstance().SetAppKey(Constants._NAnalyticsAppKey);
    }

    /// <summary>
    /// Nothing in this class sets the flag to true, so a true value always comes from a caller of
    /// SetIsPurchasing.
    /// </summary>
    public bool GetIsPurchaising()
    {
        return _isPurchasing;
    }

    public void SetIsPurchasing(bool isPurchasing)
    {
        _isPurchasing = isPurchasing;
    }

    /// <summary>
    /// A value of 1 lets OnApplicationPause schedule local notifications, and any other value stops
    /// them. It starts at 1 and is replaced by local_push only when the settings download succeeds,
    /// so a failed download leaves pushes on.
    /// </summary>
    private int _isPushEnable = 1;

    // Use this for initialization
    void Start()
    {     
        // On iPhone and Android, sign-in comes first and server data is requested only after it
        // succeeds. Every other platform, including the editor, skips sign-in and requests server
        // data at once.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            // Set before Authenticate because the sign-in UI can take the app out of the
            // foreground. While it is set, OnApplicationPause does not open the pause menu.
            _isLogin = true;

            Debug.Log("Authenticate Start");

            Social.localUser.Authenticate(success =>
            {
                _isLogin = false;

                if (success == true)
                {
                    Debug.Log("Authenticate Success");

                    // The server check runs once per GetIsLoadFromCloud state. The flag is set
                    // before the request is made, so this path does not retry after a failed
                    // request.
                    if (!GameDataManager.GetSharedInstance().GetIsLoadFromCloud())
                    {
                        GameDataManager.GetSharedInstance().SetIsLoadFromCloud(true);
                        Debug.Log("Load From Server");

                        // Shows or hides the on-screen controller to match the saved setting. A
                        // value other than SWIPE or DIRECTIONAL leaves it as it is.
                        if (GameDataManager.GetSharedInstance().GetController() == (int)CONTROLLER.SWIPE)
                        {
                            ControllerManager._sharedInstance.SetVisible(false);
                        }
                        else if (GameDataManager.GetSharedInstance().GetController() == (int)CONTROLLER.DIRECTIONAL)
                        {
                            ControllerManager._sharedInstance.SetVisible(true);
                        }

                        Debug.Log("Check Controller");

                        // The byte callback does not apply the server data itself. It opens a
                        // confirmation popup and keeps the bytes for the Yes action. The last
                        // argument is null.
                        GameDataManager.GetSharedInstance().LoadGameDataFromServer(Constants._gameDataServerUrl, Constants._gameDataServerAppKey,
                            new GameDataManager.ByteCallback(bytes =>
                            {
                                // Only the Yes action is given, and the other is null, so choosing
                                // No leaves local data as it was, as far as this code goes.
                                PopupUIController._sharedInstance.SetOnPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Data_Title"), LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Data_Being"), "Pop_Restart_Yes", "Pop_Restart_No",
                                        new PopupUIController.VoidCallback(() =>
                                        {
                                            // The data is overwritten before the scene reload so
                                            // that the new PlayScene starts from the server data.
                                            // The loading UI is turned on first because
                                            // LoadSceneAsync completes over later frames.
                                            GameDataManager.GetSharedInstance().OverwriteData(bytes);

                                            LoadingUIController._sharedInstance.SetOnOffLoadingUI(true);
                                            SceneManager.LoadSceneAsync("PlayScene");
                                        }), null);
                            }), null);
                    }
                }
                else
                {
                    Debug.Log("Authenticate Failed");
                }
            });
        }
        else
        {
            // The flag is set before the request, the same as on mobile, but this branch does not
            // check it.
            GameDataManager.GetSharedInstance().SetIsLoadFromCloud(true);

            // This is the same confirm-then-overwrite flow as the mobile branch, without sign-in
            // or the controller update.
            GameDataManager.GetSharedInstance().LoadGameDataFromServer(Constants._gameDataServerUrl, Constants._gameDataServerAppKey,
                new GameDataManager.ByteCallback(bytes =>
                {
                    PopupUIController._sharedInstance.SetOnPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Data_Title"), LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Data_Being"), "Pop_Restart_Yes", "Pop_Restart_No",
                            new PopupUIController.VoidCallback(() =>
                            {
                                GameDataManager.GetSharedInstance().OverwriteData(bytes);

                                LoadingUIController._sharedInstance.SetOnOffLoadingUI(true);
                                SceneManager.LoadSceneAsync("PlayScene");
                            }), null);
                }), null);
        }

        // Runs on every platform without waiting for sign-in, so the location lookup proceeds
        // alongside it.
        PostGeoHash();
    }

    /// <summary>
    /// Public entry point that starts the location coroutine. Each call starts a new request and
    /// records a new entry.
    /// </summary>
    public void PostGeoHash()
    {
        StartCoroutine(GetLocation());
    }

    IEnumerator GetLocation()
    {
        // The yield suspends the coroutine until the request completes. On an error it logs and
        // ends without recording anything.
        WWW www = new WWW("http://ip-api.com/json");
        yield return www;
        if (www.error != null)
        {
            Debug.Log("Get location error : " + www.error);
            yield break;
        }

        JsonObject jsonObject = MinimalJson.JsonObject.readFrom(www.text);

        // Only lat and lon are read from the response. They are stored nested as location.lat and
        // location.lon under the key geohash, and no geohash encoding happens here.
        double lat = jsonObject.get("lat").asDouble();
        double lon = jsonObject.get("lon").asDouble();

        JsonObject json = new JsonObject();
        JsonObject obj = new JsonObject();
        obj.set("lat", lat);
        obj.set("lon", lon);
        json.set("location", obj);
        NAnalytics.GetSharedInstance().Set("geohash", json);

    }

    IEnumerator GetAppSetting()
    {
        // The random value from 0 to 999999 gives each request a different URL, which keeps HTTP
        // caches from returning an old copy of the settings file.
        WWW www = new WWW("http://settings.example/2048.setting.txt?a=" + UnityEngine.Random.Range(0, 1000000));
        yield return www;
        if (www.error != null)
        {
            Debug.Log("Get Ad Ratio error : " + www.error);
            yield break;
        }

        JsonObject obj = JsonObject.readFrom(www.text);
        // The settings JSON must hold local_push and the version key for the current platform.
        _isPushEnable = obj.get("local_push").asInt();

        // A value of 0 never triggers the update popup.
        int version = 0;

        // iPhone reads last_version_ios. Every other platform, including Android and the editor,
        // reads last_version_aos.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            version = obj.get("last_version_ios").asInt();
        }
        else
        {
            version = obj.get("last_version_aos").asInt();
        }

        Debug.Log("Version Code : " + version);

        // The popup shows only when the remote version is greater than the stored one, and the
        // stored value is raised first. For example, stored 0 and remote 12 stores 12 and shows
        // the popup. A later run with remote 12 then finds 12 < 12 false and shows nothing, if the
        // stored value has persisted.
        if (GameDataManager.GetSharedInstance().GetUpdateVersion() < version)
        {
            GameDataManager.GetSharedInstance().SetUpdateVersion(version);
            NewUpdatePopupUIController._sharedInstance.SetOnPopupUI();
        }
    }

    /// <summary>
    /// Unity calls this with true when the app goes to the background and false when it returns.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause == true)
        {
            // The pause menu is skipped while an ad, a purchase or a sign-in is in progress, since
            // each of these takes focus away while the player is still in the game.
            if (AdmobManager.GetSharedInstance().GetRewardedVideoPlaying() || AdmobManager.GetSharedInstance().GetInterstitialPlaying() || _isPurchasing || _isLogin)
            {
                Debug.Log("Video Playing or Interstitial Playing or Purchasing or Login");
            }
            else
            {
                PauseUIController._sharedInstance.SetOnSettingUI();
            }

            // Notifications are scheduled even when the pause menu was skipped. Each time the app
            // is backgrounded, three are set for 1, 4 and 7 days from now. The first two use the
            // Push_2day text and the third uses Push_7day.
            if (_isPushEnable == 1)
            {
                LocalPushManager.GetSharedInstance().SetLocalNotification("10000", "d1_push", "Age of 2048", LocalizationManager.GetSharedInstance().GetLocalizedString("Push_2day"), new Color(76f / 255f, 175f / 255f, 178f / 255f, 1f), System.DateTime.Now.AddDays(1));
                LocalPushManager.GetSharedInstance().SetLocalNotification("15000", "d4_push", "Age of 2048", LocalizationManager.GetSharedInstance().GetLocalizedString("Push_2day"), new Color(76f / 255f, 175f / 255f, 178f / 255f, 1f), System.DateTime.Now.AddDays(4));
                LocalPushManager.GetSharedInstance().SetLocalNotification("20000", "d7_push", "Age of 2048", LocalizationManager.GetSharedInstance().GetLocalizedString("Push_7day"), new Color(76f / 255f, 175f / 255f, 178f / 255f, 1f), System.DateTime.Now.AddDays(7));
            }
        }
        else
        {
            // Called on resume, so local pushes set on one pause are cleared when the app next
            // returns to the foreground.
            LocalPushManager.GetSharedInstance().ClearLocalPush();
        }
    }
}
