/*
 * Drives a popup for two missions tied to age index 6. Awake finds its child widgets by path and
 * wires three buttons. Start, and any later call to SetOnSettingUI, fills in localized labels and
 * progress from GameDataManager and PlayerPrefs. When both missions are clear, that refresh
 * unlocks age 6, saves, and swaps the buy and ad buttons for the play button. The ad button starts
 * a game either at once or after a video ad, and each path sets the "PlayByAd" flag that later
 * hides that button.
 */
using UnityEngine;
using UnityEngine.UI;
using MinimalJson;

public class MissionPopupUIController : MonoBehaviour {
	/// <summary>
	/// Holds the most recently awakened instance and is set back to null in OnDestroy, so callers
	/// must check it before using it.
	/// </summary>
	public static MissionPopupUIController _sharedInstance;

	private Image _specialAgeProgress;

	private Button _helpButton;
	private Text _missionClearCount;
	private Image _mission1Check;
	private Image _mission3Check;
	private Text _mission1Text;
	private Text _mission2Text;

	private Image _dailyCheck;
	private Text _day1Text;
	private Text _day2Text;
	private Text _day3Text;

	private Button _adPlayButton;
	private Button _buySpecialAgeButton;
	private Button _egyptAgePlayButton;

	private RectTransform _helpImage;

	/// <summary>
	/// Only the Set/GetSpecialAgeMissionPopupOnOff pair and SetVisiblePopUp touch this flag;
	/// nothing in this class changes its behaviour because of it.
	/// </summary>
	private bool _isMissionPopUpUIOn;
	private bool _isHelpPopUpOn;

	// Use this for initialization
	private void Awake() {
		_sharedInstance = GetComponent<MissionPopupUIController>();

		// Find paths are relative to this object. If a child is renamed in the prefab, Find
		// returns null, GetComponent throws, and the rest of Awake never runs.
		_specialAgeProgress = transform.Find("MissionProgress/Image_Full").GetComponent<Image>();

		_helpImage = transform.Find("Help").GetComponent<RectTransform>();

		_helpButton = transform.Find("MissionProgress/Button_Help").GetComponent<Button>();
		// Toggles the help panel. _isHelpPopUpOn starts false, so the panel must start hidden in
		// the prefab or the first click will leave it visible.
		_helpButton.onClick.AddListener(delegate () {
			if(_isHelpPopUpOn) {
				_helpImage.gameObject.SetActive(false);
				_isHelpPopUpOn = false;
			}
			else {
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
		// All three buttons are wired for age index 6.
		AddFreePlaySpecialAgeButton(_adPlayButton, 6);

		_buySpecialAgeButton = transform.Find("Button_Buy").GetComponent<Button>();
		AddSpecialAgeBuyButtonListener(_buySpecialAgeButton, 6);

		_egyptAgePlayButton = transform.Find("Button_Unlock").GetComponent<Button>();
		AddMissionAgeButtonListener(_egyptAgePlayButton, 6);
	}

	void Start() {
		// Snaps the popup onto its anchor, whatever position the prefab stored.
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		SetOnSettingUI();
	}
	
	private void OnDestroy() {
		_sharedInstance = null;
	}

	/// <summary>
	/// Hides the help panel and clears the flag together, keeping the toggle in step for its next
	/// click.
	/// </summary>
	public void SetHelpPopUpVisible() {
		_helpImage.gameObject.SetActive(false);
		_isHelpPopUpOn = false;
	}

	public void SetOnSettingUI() {
		// The "*" in each localized template becomes a space and the number, so the same key
		// serves every mission and every day.
		_mission1Text.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Mission_Title").Replace("*", " 1");
		_mission2Text.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Mission_Title").Replace("*", " 2");

		_day1Text.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Daily_Date").Replace("*", " 1");
		_day2Text.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Daily_Date").Replace("*", " 2");
		_day3Text.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Daily_Date").Replace("*", " 3");

		// The popup sound plays on every call, including refreshes.
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/popup");

		// Hidden first, the play button comes back only at the end, when both missions are clear.
		_egyptAgePlayButton.gameObject.SetActive(false);

		// The ad handlers set PlayByAd to 1. From then on the ad button stays hidden and the buy
		// button moves into the slot at (203.5, -330).
		if(PlayerPrefs.GetInt("PlayByAd") == 1) {
			_adPlayButton.gameObject.SetActive(false);
			_buySpecialAgeButton.transform.localPosition = new Vector3(203.5f, -330, 0);
		}

		// Counts cleared missions out of two. Mission_0 uses GetEgyptMission1Clear and Mission_1
		// uses GetEgyptMission3Clear.
		int clearCount = 0;

		if(GameDataManager.GetSharedInstance().GetEgyptMission1Clear() == 1) {
			_mission1Check.gameObject.SetActive(true);
			clearCount++;
		}

		// Counts 1–3 fill the daily bar in thirds and tint the labels of the days done. Any other
		// value leaves the prefab's look unchanged.
		switch(PlayerPrefs.GetInt("EgyptMission3Count")) {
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

		if(GameDataManager.GetSharedInstance().GetEgyptMission3Clear() == 1) {
			_mission3Check.gameObject.SetActive(true);
			clearCount++;
		}

		// A count of 0 matches no case, so the prefab's text and empty bar stay as they are. A
		// count of 1 gives "1/2" and a half bar.
		switch(clearCount) {
		case 1:
			_missionClearCount.text = "1/2";
			_specialAgeProgress.fillAmount = 0.5f;
			break;
		case 2:
			_missionClearCount.text = "2/2";
			_specialAgeProgress.fillAmount = 1.0f;
			break;
		}

		// Clears the ad-play flag, marks age 6 unlocked and new, then saves with SaveData(true).
		// This repeats on every refresh while both missions stay clear.
		if(clearCount == 2) {
			GameDataManager.GetSharedInstance().SetSpeicalAdPlay(false);			

			GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[6] = true;

			GameDataManager.GetSharedInstance().SetIsUnlockNewAge(6, true);

			GameDataManager.GetSharedInstance().SaveData(true);

			_buySpecialAgeButton.gameObject.SetActive(false);
			_egyptAgePlayButton.gameObject.SetActive(true);

			_adPlayButton.gameObject.SetActive(false);
			// The play button takes the slot the buy button moved into.
			_egyptAgePlayButton.transform.localPosition = new Vector3(203.5f, -330, 0);
		}	
	}

	/// <summary>
	/// Shows the loading overlay and delays the interstitial by 1000 before a store purchase.
	/// Nothing in this handler hides the overlay again, and any index other than 6 shows it without
	/// starting a purchase.
	/// </summary>
	private void AddSpecialAgeBuyButtonListener(Button bt, int index) {
		bt.onClick.AddListener(delegate () {
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");

			LoadingUIController._sharedInstance.SetOnOffLoadingUI(true);

			AdmobManager.GetSharedInstance().DelayInterstitial(1000f);

			if(index == 6)
				UnityInAppPurchaseManager.GetSharedInstance().InitiatingPurchase("2048_age_egypt");
		});
	}

	/// <summary>
	/// All three paths hide the select UI, set SpeicalAdPlay, save, regenerate the board and game,
	/// reset the score and set PlayByAd to 1. In the macOS editor, and for players with no ads,
	/// this happens without a video.
	/// </summary>
	private void AddFreePlaySpecialAgeButton(Button bt, int index) {
		bt.onClick.AddListener(delegate () {
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");

			LoadingUIController._sharedInstance.SetOnOffLoadingUI(true);

			if(Application.platform == RuntimePlatform.OSXEditor) {
				PlaySceneUIController._sharedInstance.SetOnOffSpecialAgeSelectUI(false);
				GameDataManager.GetSharedInstance().SetSpeicalAdPlay(true);
				GameDataManager.GetSharedInstance().SaveData();
				PlayBoardController._sharedInstance.RegenerateBoard(index);
				PlaySceneManager._sharedInstance.RegenerateGame();
				PlaySceneUIController._sharedInstance.SetScore(0);
				LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
				PlayerPrefs.SetInt("PlayByAd", 1);
			}
			else {
				if(GameDataManager.GetSharedInstance().GetIsNoAds()) {
					PlaySceneUIController._sharedInstance.SetOnOffSpecialAgeSelectUI(false);
					GameDataManager.GetSharedInstance().SetSpeicalAdPlay(true);
					GameDataManager.GetSharedInstance().SaveData();
					PlayBoardController._sharedInstance.RegenerateBoard(index);
					PlaySceneManager._sharedInstance.RegenerateGame();
					PlaySceneUIController._sharedInstance.SetScore(0);
					LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
					PlayerPrefs.SetInt("PlayByAd", 1);
				}
				else {
					// Of the three callbacks, only the first starts the game and sends analytics.
					// The second just delays the interstitial and hides the overlay. The third
					// hides the overlay and shows the ads popup.
					AdmobManager.GetSharedInstance().ShowVideoAds(delegate () {
						PlaySceneUIController._sharedInstance.SetOnOffSpecialAgeSelectUI(false);
						GameDataManager.GetSharedInstance().SetSpeicalAdPlay(true);
						GameDataManager.GetSharedInstance().SaveData();
						PlayBoardController._sharedInstance.RegenerateBoard(index);
						PlaySceneManager._sharedInstance.RegenerateGame();
						PlaySceneUIController._sharedInstance.SetScore(0);
						AdmobManager.GetSharedInstance().DelayInterstitial(30f);
						PlayerPrefs.SetInt("PlayByAd", 1);
						LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
						PlaySceneUIController._sharedInstance.AdBalloonCancel();

						JsonObject analyticsParameters = new JsonObject();
						analyticsParameters.set("is_click", true);
						NAnalytics.GetSharedInstance().Set("egypt_played_by_ads", analyticsParameters);
					},
					delegate () {
						AdmobManager.GetSharedInstance().DelayInterstitial(30f);
						LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
					}, delegate () {
						LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
						PopupUIController._sharedInstance.SetOnPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Ads_Title"),
							LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Ads_Text"), "Pop_Restart_Yes", null);	
						PlaySceneUIController._sharedInstance.AdBalloonCancel();
					});
				}
			}			
		});
	}

	private void AddMissionAgeButtonListener(Button bt, int index) {
		bt.onClick.AddListener(delegate () {
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");

			// The click does nothing unless this age is already unlocked.
			if(GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[index]) {
				// The new-age flag and notification are cleared before the confirmation popup, so
				// choosing "No" still clears them.
				GameDataManager.GetSharedInstance().SetIsUnlockNewAge(index, false);
				PlaySceneUIController._sharedInstance.SetSpecialAgeUnlockNoti();

				PopupUIController._sharedInstance.SetOnPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_New_Title"),
					LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_New_Text01"), "Pop_New_Yes", "Pop_New_No", delegate () {
						PlaySceneUIController._sharedInstance.SetOnOffSpecialAgeSelectUI(false);
						GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex = index;
						GameDataManager.GetSharedInstance().SaveData();
						// With the 6 passed from Awake, this branch always runs. A board not of
						// size 4 is destroyed and rebuilt at size 4; otherwise it is regenerated
						// for this age.
						if(GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex == 6) {
							if(PlayBoardController._sharedInstance.GetMapSize() != 4) {
								PlayBoardController._sharedInstance.DestroyBoard();
								PlayBoardController._sharedInstance.InitBoard(4);
							}
							else {
								PlayBoardController._sharedInstance.RegenerateBoard(GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex);
							}
						}
						PlaySceneManager._sharedInstance.RegenerateGame();
						PlaySceneUIController._sharedInstance.SetScore(0);
					}, null);
			}
		});
	}

	/// <summary>
	/// Only records the flag; it neither shows nor hides anything.
	/// </summary>
	public void SetSpecialAgeMissionPopupOnOff(bool onOff) {
		_isMissionPopUpUIOn = onOff;
	}

	public bool GetSpecialAgeMissionPopupOnOff() {
		return _isMissionPopUpUIOn;
	}

	/// <summary>
	/// Sets the flag and the object's active state together, so the two stay in agreement.
	/// </summary>
	public void SetVisiblePopUp(bool isVisible) {
		SetSpecialAgeMissionPopupOnOff(isVisible);
		gameObject.SetActive(isVisible);
	}
}
