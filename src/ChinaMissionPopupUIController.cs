/*
 * Drives the popup that unlocks age 7 through two missions, one paid purchase or one ad-watch
 * trial. Awake caches the children and attaches the help toggle, the back button and the three
 * age-7 buttons. Start centres the popup and calls SetOnSettingUI, which reads the mission state
 * from GameDataManager and saved PlayerPrefs, updates the checks and progress, and chooses which
 * buttons are visible. Once both missions are clear, SetOnSettingUI records age 7 as unlocked and
 * saves. The ad-trial path starts a board on age 7 and sets "PlayChinaByAd" so the ad button stays
 * hidden afterwards.
 */
using MinimalJson;
using UnityEngine;
using UnityEngine.UI;

public class ChinaMissionPopupUIController : MonoBehaviour {
	public static ChinaMissionPopupUIController _sharedInstance;

	Image _specialAgeProgress;

	Button _helpButton;

	Text _missionClearCount;

	Image _mission1Check, _mission2Check;

	Text _mission1Text, _mission2Text, _mission2Process;

	Button _adPlayButton;

	Button _buySpecialAgeButton;

	Button _chinaAgePlayButton;

	RectTransform _helpImage;

	/// <summary>
	/// Only written through SetChinaMissionPopupOnOff and SetVisiblePopUp, so it records the last
	/// requested visibility rather than the object's actual active state.
	/// </summary>
	bool _isMissionPopUpUIOn;

	/// <summary>
	/// Tracks the help image's visibility for the toggle in Awake. SetHelpPopUpVisible resets it to
	/// hidden.
	/// </summary>
	bool _isHelpPopUpOn;

	Button _backButton;

	private void Awake() {
		_sharedInstance = GetComponent<ChinaMissionPopupUIController>();

		_specialAgeProgress = transform.Find("MissionProgress/Image_Full").GetComponent<Image>();

		_helpImage = transform.Find("Help").GetComponent<RectTransform>();

		_helpButton = transform.Find("MissionProgress/Button_Help").GetComponent<Button>();
		_helpButton.onClick.AddListener(() => {
			if (_isHelpPopUpOn) {
				_helpImage.gameObject.SetActive(false);
				_isHelpPopUpOn = false;
			} else {
				_helpImage.gameObject.SetActive(true);
				_isHelpPopUpOn = true;
			}
		});

		_missionClearCount = transform.Find("MissionProgress/Text_Count").GetComponent<Text>();

		_mission1Check = transform.Find("Mission_0/Image_Clear").GetComponent<Image>();
		_mission2Check = transform.Find("Mission_1/Image_Clear").GetComponent<Image>();

		_mission1Text = transform.Find("Mission_0/Text").GetComponent<Text>();
		_mission2Text = transform.Find("Mission_1/Text").GetComponent<Text>();

		_mission2Process = transform.Find("Mission_1/Text_Process").GetComponent<Text>();

		_adPlayButton = transform.Find("Button_Ads_Instant_Play").GetComponent<Button>();
		// Index 7 is passed to all three button wirings below. The purchase listener only buys a
		// product for that index.
		AddFreePlaySpecialAgeButton(_adPlayButton, 7);

		_buySpecialAgeButton = transform.Find("Button_Buy").GetComponent<Button>();
		AddSpecialAgeBuyButtonListener(_buySpecialAgeButton, 7);

		_chinaAgePlayButton = transform.Find("Button_Unlock").GetComponent<Button>();
		AddMissionAgeButtonListener(_chinaAgePlayButton, 7);

		_backButton = transform.Find("BackButton").GetComponent<Button>();
		_backButton.onClick.AddListener(() => {
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");

			// Going back hides this popup and reopens the special-age popup.
			SetVisiblePopUp(false);
			SpecialAgePopupUIController._sharedInstance.SetVisiblePopUp(true);
		});
	}

	private void Start() {
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		SetOnSettingUI();
	}

	private void OnDestroy() {
		_sharedInstance = null;
	}

	#region HelpPopUp
	/// <summary>
	/// Despite its name, this only hides the help image and resets the toggle flag.
	/// </summary>
	public void SetHelpPopUpVisible() {
		_helpImage.gameObject.SetActive(false);
		_isHelpPopUpOn = false;
	}
	#endregion

	#region Setting
	public void SetOnSettingUI() {
		_mission1Text.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Mission_Title").Replace("*", " 1");
		_mission2Text.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Mission_Title").Replace("*", " 2");

		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/popup");
		// The play button starts hidden and is shown only when both missions are clear.
		_chinaAgePlayButton.gameObject.SetActive(false);

		if (PlayerPrefs.GetInt("PlayChinaByAd") == 1) {
			_adPlayButton.gameObject.SetActive(false);
			// After an ad trial, the ad button is hidden and the buy button moves to the spot the
			// play button uses once both missions are done.
			_buySpecialAgeButton.transform.localPosition = new Vector3(203.5F, -330, 0);
		}
		int clearCount = 0;
		if (GameDataManager.GetSharedInstance().GetChinaMission1Clear() == 1) {
			_mission1Check.gameObject.SetActive(true);
			clearCount += 1;
		}
		// Balloon clicks of 1–5 update the progress text out of 5, matching
		// Constants._balloonCount. For 0 or more than 5, the text is left unchanged.
		switch (GameDataManager.GetSharedInstance().GetBalloonClickedCount()) {
			case 1:
				_mission2Process.text = "[ 1/5 ]";
				break;
			case 2:
				_mission2Process.text = "[ 2/5 ]";
				break;
			case 3:
				_mission2Process.text = "[ 3/5 ]";
				break;
			case 4:
				_mission2Process.text = "[ 4/5 ]";
				break;
			case 5:
				_mission2Process.text = "[ 5/5 ]";
				break;
		}

		if (GameDataManager.GetSharedInstance().GetChinaMission2Clear() == 1) {
			_mission2Check.gameObject.SetActive(true);
			clearCount += 1;
		}

		// With 0 missions clear, the count text and fill are left unchanged. With one clear, they
		// show 1/2 and 0.5; with two, 2/2 and full.
		switch (clearCount) {
			case 1:
				_missionClearCount.text = "1/2";
				_specialAgeProgress.fillAmount = 0.5F;
				break;
			case 2:
				_missionClearCount.text = "2/2";
				_specialAgeProgress.fillAmount = 1;
				break;
		}

		// Unlocks age 7, clears the China-ad flag, marks the age as new and saves with true. Then
		// it swaps the buy and ad buttons for the play button. This runs again every time
		// SetOnSettingUI is called with both missions clear.
		if (clearCount == 2) {
			GameDataManager.GetSharedInstance().SetChinaAdPlay(false);
			GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[7] = true;
			GameDataManager.GetSharedInstance().SetIsUnlockNewAge(7, true);
			GameDataManager.GetSharedInstance().SaveData(true);
			_buySpecialAgeButton.gameObject.SetActive(false);
			_chinaAgePlayButton.gameObject.SetActive(true);
			_adPlayButton.gameObject.SetActive(false);

			_chinaAgePlayButton.transform.localPosition = new Vector3(203.5F, -330, 0);
		}
	}

	/// <summary>
	/// The click shows the loading UI and passes 1000 to DelayInterstitial before starting the
	/// purchase. The loading UI is not turned off in this listener.
	/// </summary>
	void AddSpecialAgeBuyButtonListener(Button bt, int index) {
		bt.onClick.AddListener(() => {
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");

			LoadingUIController._sharedInstance.SetOnOffLoadingUI(true);

			AdmobManager.GetSharedInstance().DelayInterstitial(1000);

			if (index == 7) {
				UnityInAppPurchaseManager.GetSharedInstance().InitiatingPurchase(Constants._iap_productId_china);
			}
		});
	}

	/// <summary>
	/// Starts an age-7 trial. In the macOS editor, and for players with no-ads, the board is
	/// regenerated straight away. Otherwise the same steps wait for a finished rewarded video. In
	/// each success path, setting the China-ad flag and clearing the special-ad flag makes other
	/// code, such as BuildingInfoUIController, pick age 7.
	/// </summary>
	void AddFreePlaySpecialAgeButton(Button bt, int index) {
		bt.onClick.AddListener(() => {
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");

			LoadingUIController._sharedInstance.SetOnOffLoadingUI(true);

			// The editor branch repeats the no-ads steps and returns, so no ad is requested when
			// running in the macOS editor.
			if (Application.platform == RuntimePlatform.OSXEditor) {
				PlaySceneUIController._sharedInstance.SetOnOffSpecialAgeSelectUI(false);

				GameDataManager.GetSharedInstance().SetChinaAdPlay(true);
				GameDataManager.GetSharedInstance().SetSpeicalAdPlay(false);
				GameDataManager.GetSharedInstance().SaveData();

				// Regenerates the board with the age index, then restarts the game and zeroes the
				// score.
				PlayBoardController._sharedInstance.RegenerateBoard(index);
				PlaySceneManager._sharedInstance.RegenerateGame();
				PlaySceneUIController._sharedInstance.SetScore(0);

				LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);

				// Remembered in PlayerPrefs so that SetOnSettingUI hides the ad button from then
				// on.
				PlayerPrefs.SetInt("PlayChinaByAd", 1);
				return;
			}
			if (GameDataManager.GetSharedInstance().GetIsNoAds()) {
				PlaySceneUIController._sharedInstance.SetOnOffSpecialAgeSelectUI(false);

				GameDataManager.GetSharedInstance().SetChinaAdPlay(true);
				GameDataManager.GetSharedInstance().SetSpeicalAdPlay(false);
				GameDataManager.GetSharedInstance().SaveData();

				PlayBoardController._sharedInstance.RegenerateBoard(index);
				PlaySceneManager._sharedInstance.RegenerateGame();
				PlaySceneUIController._sharedInstance.SetScore(0);

				LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);

				PlayerPrefs.SetInt("PlayChinaByAd", 1);
			} else {
				// Three callbacks follow: the ad completed, the ad was closed, and the ad failed.
				// Only completion starts the trial.
				AdmobManager.GetSharedInstance().ShowVideoAds(() => {
					//광고시청 완료
					PlaySceneUIController._sharedInstance.SetOnOffSpecialAgeSelectUI(false);

					GameDataManager.GetSharedInstance().SetChinaAdPlay(true);
					GameDataManager.GetSharedInstance().SetSpeicalAdPlay(false);
					GameDataManager.GetSharedInstance().SaveData();

					PlayBoardController._sharedInstance.RegenerateBoard(index);
					PlaySceneManager._sharedInstance.RegenerateGame();
					PlaySceneUIController._sharedInstance.SetScore(0);

					AdmobManager.GetSharedInstance().DelayInterstitial(30); //광고보기후 30초뒤에 광고보게 함

					PlayerPrefs.SetInt("PlayChinaByAd", 1);

					LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);

					// Cancels the ad balloon and logs "china_played_by_ads" with is_click true.
					PlaySceneUIController._sharedInstance.AdBalloonCancel();
					JsonObject param = new JsonObject();
					param.set("is_click", true);
					NAnalytics.GetSharedInstance().Set("china_played_by_ads", param);
				}, () => {
					//광고시청 닫기
					AdmobManager.GetSharedInstance().DelayInterstitial(30); //광고보기 취소후 30초뒤에 광고보게 함
					// Closing the ad only restores the UI, so the player stays where they were.
					LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
				}, () => {
					//광고시청 실패
					LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
					// A failure shows a localized popup and cancels the ad balloon. The
					// interstitial delay is not changed here.
					PopupUIController._sharedInstance.SetOnPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Ads_Title"),
						LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Ads_Text"), "Pop_Restart_Yes");

					PlaySceneUIController._sharedInstance.AdBalloonCancel();
				});
			}
		});
	}

	/// <summary>
	/// Does nothing unless age index is already unlocked. Otherwise it clears the new-age mark and
	/// refreshes the unlock notice, then asks for confirmation before switching. A confirmed switch
	/// saves the selected age first, so the board code below reads the new value.
	/// </summary>
	void AddMissionAgeButtonListener(Button bt, int index) {
		bt.onClick.AddListener(() => {
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");

			if (GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[index]) {
				GameDataManager.GetSharedInstance().SetIsUnlockNewAge(index, false);
				PlaySceneUIController._sharedInstance.SetSpecialAgeUnlockNoti();
				PopupUIController._sharedInstance.SetOnPopupUI(
				LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_New_Title"),
				LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_New_Text01"),
				"Pop_New_Yes",
				"Pop_New_No",
				() => {
					PlaySceneUIController._sharedInstance.SetOnOffSpecialAgeSelectUI(false);

					GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex = index;
					GameDataManager.GetSharedInstance().SaveData();

					if (GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex == 7) {
						// Age 7 needs a map size of 4. A board of another size is destroyed and
						// rebuilt at size 4, and a board already that size is regenerated for the
						// age.
						if (PlayBoardController._sharedInstance.GetMapSize() != 4) {
							PlayBoardController._sharedInstance.DestroyBoard();
							PlayBoardController._sharedInstance.InitBoard(4);
						} else {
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

	#endregion

	public void SetChinaMissionPopupOnOff(bool onOff) {
		_isMissionPopUpUIOn = onOff;
	}

	public bool GetChinaMissionPopupOnOff() {
		return _isMissionPopUpUIOn;
	}

	/// <summary>
	/// Keeps the recorded flag and the active state in step. Call this rather than SetActive
	/// directly so GetChinaMissionPopupOnOff stays accurate.
	/// </summary>
	public void SetVisiblePopUp(bool isVisible) {
		SetChinaMissionPopupOnOff(isVisible);
		gameObject.SetActive(isVisible);
	}
}
