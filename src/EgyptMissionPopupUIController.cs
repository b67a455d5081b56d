/*
 * Drives the Egypt age popup, which shows progress on two missions and offers three ways into the
 * age. The player can play it once through a rewarded video, buy it, or play it freely after both
 * missions are cleared. Awake looks up the child widgets and wires each button, then Start and
 * SetOnSettingUI fill texts and bars from GameDataManager and PlayerPrefs. When both missions read
 * as cleared, SetOnSettingUI unlocks age index 6 and saves, replacing the buy and ad buttons with
 * the play button. SetVisiblePopUp keeps the open flag and the active state in step.
 */
using UnityEngine;
using UnityEngine.UI;

public class EgyptMissionPopupUIController : MonoBehaviour {

    // Singletone
    public static EgyptMissionPopupUIController _sharedInstance;

    /// <summary>
    /// Filled image showing missions cleared out of two, at half per mission.
    /// </summary>
    private Image _specialAgeProgress;
    private Button _helpButton;
    private Text _missionClearCount;

    /// <summary>
    /// Clear marks for the two missions. _mission3Check sits under Mission_1 and follows the daily
    /// login mission.
    /// </summary>
    private Image _mission1Check;
    private Image _mission3Check;

    private Text _mission1Text;
    private Text _mission2Text;

    /// <summary>
    /// Filled bar for the three login days counted by the daily bonus popup.
    /// </summary>
    private Image _dailyCheck;

    private Text _day1Text;
    private Text _day2Text;
    private Text _day3Text;

    private Button _adPlayButton;
    private Button _buySpecialAgeButton;
    private Button _egyptAgePlayButton;
    private RectTransform _helpImage;

    /// <summary>
    /// Mirrors whether the popup is shown. It is set only through SetEgyptMissionPopupOnOff, which
    /// SetVisiblePopUp calls.
    /// </summary>
    private bool _isMissionPopUpUIOn;
    /// <summary>
    /// Tracks the help image so the help button can toggle it.
    /// </summary>
    private bool _isHelpPopUpOn;

    private Button _backButton;

    void Awake()
    {
        _sharedInstance = GetComponent<EgyptMissionPopupUIController>();

        _specialAgeProgress = transform.Find("MissionProgress/Image_Full").GetComponent<Image>();
        _helpImage = transform.Find("Help").GetComponent<RectTransform>();
        _helpButton = transform.Find("MissionProgress/Button_Help").GetComponent<Button>();
        // The flag and the image's active state change together, so the next press flips them
        // back.
        _helpButton.onClick.AddListener(()=>{
            if(_isHelpPopUpOn)
            {
                _helpImage.gameObject.SetActive(false);
                _isHelpPopUpOn = false;
            }
            else
            {
                _helpImage.gameObject.SetActive(true);
                _isHelpPopUpOn = true;
            }
        });
        _missionClearCount = transform.Find("MissionProgress/Text_Count").GetComponent<Text>();

        _mission1Check = transform.Find("Mission_0/Image_Clear").GetComponent<Image>();
        _mission3Check = transform.Find("Mission_1/Image_Clear").GetComponent<Image>();

        _mission1Text = transform.Find("Mission_0/Text").GetComponent<Text>();
        _mission2Text = transform.Find("Mission_1/Text").GetComponent<Text>();

        _dailyCheck = transform.Find("Mission_1/Image_DailyCheck_Full").GetComponent<Image>();

        _day1Text = transform.Find("Mission_1/Text_DAY_1").GetComponent<Text>();
        _day2Text = transform.Find("Mission_1/Text_DAY_2").GetComponent<Text>();
        _day3Text = transform.Find("Mission_1/Text_DAY_3").GetComponent<Text>();

        _adPlayButton = transform.Find("Button_Ads_Instant_Play").GetComponent<Button>();
        // All three listeners get age index 6, the only index the buy listener acts on.
        AddFreePlaySpecialAgeButton(_adPlayButton, 6);

        _buySpecialAgeButton = transform.Find("Button_Buy").GetComponent<Button>();
        AddSpecialAgeBuyButtonListener(_buySpecialAgeButton, 6);

        _egyptAgePlayButton = transform.Find("Button_Unlock").GetComponent<Button>();
        AddMissionAgeButtonListener(_egyptAgePlayButton, 6);

        _backButton = transform.Find("BackButton").GetComponent<Button>();
        _backButton.onClick.AddListener(()=>{
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            // Returns to the special age popup by hiding this one and showing that one.
            SetVisiblePopUp(false);
            SpecialAgePopupUIController._sharedInstance.SetVisiblePopUp(true);
        });
    }

    void Start ()
    {
        // Resets the anchored position to zero before filling the UI, so the panel sits at its
        // anchor whatever its editor position.
        GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        SetOnSettingUI();
    }
    
    void OnDestroy()
    {
        _sharedInstance = null;
    }

    /// <summary>
    /// Hides the help image and clears its flag, so the next help press opens it again.
    /// </summary>
    public void SetHelpPopUpVisible()
    {
        _helpImage.gameObject.SetActive(false);
        _isHelpPopUpOn = false;
    }

    /// <summary>
    /// Fills the popup from saved data. It runs from Start and is public, so it can be called again
    /// to refresh. Checks, colours and fills it turned on are not reset first, so a repeat call
    /// only adds to what is already shown.
    /// </summary>
    public void SetOnSettingUI()
    {
        // Mission_Title and Daily_Date carry a * that is replaced with a space and the number.
        _mission1Text.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Mission_Title").Replace("*", " 1");
        _mission2Text.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Mission_Title").Replace("*", " 2");

        _day1Text.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Daily_Date").Replace("*", " 1");
        _day2Text.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Daily_Date").Replace("*", " 2");
        _day3Text.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Daily_Date").Replace("*", " 3");

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/popup");

        // Hidden by default; it appears only when both missions are cleared below.
        _egyptAgePlayButton.gameObject.SetActive(false);

        // Every path of the ad-play listener stores PlayByAd as 1. After that, the ad button is
        // hidden and the buy button moves into the spot later used for the play button.
        if(PlayerPrefs.GetInt("PlayByAd") == 1)
        {
            _adPlayButton.gameObject.SetActive(false);
            _buySpecialAgeButton.transform.localPosition = new Vector3(203.5f, -330f, 0f);
        }

        // Mission 1 CHeck 
        int clearCount = 0;
        // clearCount counts cleared missions from 0 to 2, and drives the progress text and the
        // unlock below.
        if(GameDataManager.GetSharedInstance().GetEgyptMission1Clear() == 1)
        {
            _mission1Check.gameObject.SetActive(true);
            clearCount++;
        }

        // Mission 2 Check
        switch (PlayerPrefs.GetInt("EgyptMission3Count"))
        {
            // Counts 1 to 3 fill the bar by a third each and turn that many day labels green. A
            // count of 0 or any other value leaves the bar and labels as set in the editor.
            case 1:
                _dailyCheck.fillAmount = 0.333f;
                _day1Text.color = new Color(0.26f, 0.49f, 0.1f);
                break;
            case 2:
                _dailyCheck.fillAmount = 0.666f;
                _day1Text.color = new Color(0.26f, 0.49f, 0.1f);
                _day2Text.color = new Color(0.26f, 0.49f, 0.1f);
                break;
            case 3:
                _dailyCheck.fillAmount = 1f;
                _day1Text.color = new Color(0.26f, 0.49f, 0.1f);
                _day2Text.color = new Color(0.26f, 0.49f, 0.1f);
                _day3Text.color = new Color(0.26f, 0.49f, 0.1f);
                break;
        }
            
        // The daily bonus popup marks mission 3 cleared on the third counted day.
        if(GameDataManager.GetSharedInstance().GetEgyptMission3Clear() == 1)
        {
            _mission3Check.gameObject.SetActive(true);
            clearCount++;
        }

        // With no mission cleared neither case matches, so the count text and the bar keep their
        // editor values.
        switch(clearCount)
        {
            case 1:
            _missionClearCount.text = "1/2";
            _specialAgeProgress.fillAmount = 0.5f;
                break;
            case 2:
            _missionClearCount.text = "2/2";
            _specialAgeProgress.fillAmount = 1f;
                break;
        }

        // With both missions cleared, the unlock flag is set in the player stats, the new-age
        // notice is raised and the data saved. The buy and ad buttons then give way to the play
        // button.
        if(clearCount == 2)
        {
            // Clears the one-off ad play flag that the ad listener sets.
            GameDataManager.GetSharedInstance().SetSpeicalAdPlay(false);

            GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[6] = true;
            GameDataManager.GetSharedInstance().SetIsUnlockNewAge(6, true);
            GameDataManager.GetSharedInstance().SaveData(true);
            _buySpecialAgeButton.gameObject.SetActive(false);

            _egyptAgePlayButton.gameObject.SetActive(true);
            _adPlayButton.gameObject.SetActive(false);
            _egyptAgePlayButton.transform.localPosition = new Vector3(203.5f, -330f, 0f);
        }
    }

    private void AddSpecialAgeBuyButtonListener(Button bt, int index)
    {
        bt.onClick.AddListener(() => {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            LoadingUIController._sharedInstance.SetOnOffLoadingUI(true);
            // Pushes back the next interstitial while the purchase runs. The loading overlay shown
            // above is not lifted here.
            AdmobManager.GetSharedInstance().DelayInterstitial(1000);
            // Only index 6 starts a purchase. Any other index shows the overlay and returns
            // without buying.
            if (index == 6)
            {
                UnityInAppPurchaseManager.GetSharedInstance().InitiatingPurchase("2048_age_egypt");
            }
        });
    }

    /// <summary>
    /// Starts a one-off play of the age at index without unlocking it. In the macOS editor and for
    /// players without ads, it starts at once; otherwise it starts in the first ShowVideoAds
    /// callback. Each starting path sets the special ad play flag, regenerates the board for the
    /// index, resets the game and score, and stores PlayByAd as 1.
    /// </summary>
    private void AddFreePlaySpecialAgeButton(Button bt, int index)
    {
        bt.onClick.AddListener(() => {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            LoadingUIController._sharedInstance.SetOnOffLoadingUI(true);
            
            // In the macOS editor the video is skipped and the same start sequence runs directly.
            if (Application.platform == RuntimePlatform.OSXEditor)
            {
                PlaySceneUIController._sharedInstance.SetOnOffSpecialAgeSelectUI(false);
                GameDataManager.GetSharedInstance().SetSpeicalAdPlay(true);
                GameDataManager.GetSharedInstance().SetChinaAdPlay(false);
                GameDataManager.GetSharedInstance().SaveData(false);
                PlayBoardController._sharedInstance.RegenerateBoard(index);
                PlaySceneManager._sharedInstance.RegenerateGame();
                PlaySceneUIController._sharedInstance.SetScore(0);
                LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
                // Stored so that SetOnSettingUI hides the ad button on later runs.
                PlayerPrefs.SetInt("PlayByAd", 1);
            }
            else
            {
                if (GameDataManager.GetSharedInstance().GetIsNoAds())
                {
                    PlaySceneUIController._sharedInstance.SetOnOffSpecialAgeSelectUI(false);
                    GameDataManager.GetSharedInstance().SetSpeicalAdPlay(true);
                    GameDataManager.GetSharedInstance().SetChinaAdPlay(false);
                    GameDataManager.GetSharedInstance().SaveData(false);
                    PlayBoardController._sharedInstance.RegenerateBoard(index);
                    PlaySceneManager._sharedInstance.RegenerateGame();
                    PlaySceneUIController._sharedInstance.SetScore(0);
                    LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
                    PlayerPrefs.SetInt("PlayByAd", 1);
                }
                else
                {
                    // The first callback starts the ad-reward play. The second defers the
                    // interstitial and lifts the loading overlay. The third also shows the ads popup.
                    AdmobManager.GetSharedInstance().ShowVideoAds(() => {
                        PlaySceneUIController._sharedInstance.SetOnOffSpecialAgeSelectUI(false);
                        GameDataManager.GetSharedInstance().SetSpeicalAdPlay(true);
                        GameDataManager.GetSharedInstance().SetChinaAdPlay(false);
                        GameDataManager.GetSharedInstance().SaveData(false);
                        PlayBoardController._sharedInstance.RegenerateBoard(index);
                        PlaySceneManager._sharedInstance.RegenerateGame();
                        PlaySceneUIController._sharedInstance.SetScore(0);
                        // Pushes back the next interstitial right after the rewarded video.
                        AdmobManager.GetSharedInstance().DelayInterstitial(30);
                        PlayerPrefs.SetInt("PlayByAd", 1);
                        LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);

                        // AdsButton Animation End
                        PlaySceneUIController._sharedInstance.AdBalloonCancel();
                        
                        // Records that the age was played through an ad, with is_click set to
                        // true.
                        MinimalJson.JsonObject analytic = new MinimalJson.JsonObject();
                        analytic.set("is_click", true);
                        NAnalytics.GetSharedInstance().Set("egypt_played_by_ads", analytic);
                    }, () => {
                        AdmobManager.GetSharedInstance().DelayInterstitial(30);
                        LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
                    }, () => {
                        LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
                        PopupUIController._sharedInstance.SetOnPopupUI(
                            LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Ads_Title"),
                            LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Ads_Text"),
                            "Pop_Restart_Yes");
                            // AdsButton Animation End
                            PlaySceneUIController._sharedInstance.AdBalloonCancel();
                    });
                }
            }
        });
    }

    /// <summary>
    /// Lets the player enter the age at index once it is unlocked; while it is locked, a press only
    /// plays the click sound. An unlocked press clears the new-age flag, refreshes the unlock
    /// notice and asks for confirmation. Only a yes switches the age and resets the game and score.
    /// </summary>
    private void AddMissionAgeButtonListener(Button bt, int index)
    {
        bt.onClick.AddListener(()=>{
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            if (GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[index])
            {
                // The new-age flag is cleared on the press itself, so the notice is used up even
                // if the player answers no.
                GameDataManager.GetSharedInstance().SetIsUnlockNewAge(index, false);
                PlaySceneUIController._sharedInstance.SetSpecialAgeUnlockNoti();

                PopupUIController._sharedInstance.SetOnPopupUI(
                    LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_New_Title"),
                    LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_New_Text01"),
                    "Pop_New_Yes",
                    "Pop_New_No",
                    ()=>{
                        PlaySceneUIController._sharedInstance.SetOnOffSpecialAgeSelectUI(false);
                        // The selection is stored and saved before the board is rebuilt.
                        GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex = index;
                        GameDataManager.GetSharedInstance().SaveData(false);
                        if (GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex == 6)
                        {
                            // Age 6 plays on a board of map size 4. A board of another size is
                            // destroyed and rebuilt at size 4, while a size-4 board is only
                            // regenerated for the age. Other indices skip this and go straight to
                            // RegenerateGame.
                            if (PlayBoardController._sharedInstance.GetMapSize() != 4)
                            {
                                PlayBoardController._sharedInstance.DestroyBoard();
                                PlayBoardController._sharedInstance.InitBoard(4);
                            }
                            else
                            {
                                PlayBoardController._sharedInstance.RegenerateBoard(GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex);
                            }
                        }
                        PlaySceneManager._sharedInstance.RegenerateGame();
                        PlaySceneUIController._sharedInstance.SetScore(0);
                    }
                );
            }
        });
    }

    /// <summary>
    /// Only sets the flag. Showing or hiding the popup is done by SetVisiblePopUp.
    /// </summary>
    public void SetEgyptMissionPopupOnOff(bool onOff)
    {
        _isMissionPopUpUIOn = onOff;
    }

    public bool GetEgyptMissionPopupOnOff()
    {
        return _isMissionPopUpUIOn;
    }

    /// <summary>
    /// Keeps the open flag and the object's active state together, which SetActive alone would not.
    /// </summary>
    public void SetVisiblePopUp(bool isVisible)
    {
        this.SetEgyptMissionPopupOnOff(isVisible);
        this.gameObject.SetActive(isVisible);
    }
}
