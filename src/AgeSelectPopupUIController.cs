/*
 * Drives the age selection popup: six age buttons, a back button and a marker image showing the
 * current age. Awake looks up the child objects and attaches click handlers, and SetVisiblePopUp
 * shows or hides the popup and refreshes the lock icons. Clicking an unlocked age asks for
 * confirmation, then saves the choice and rebuilds the play board. Clicking a locked age offers a
 * purchase instead. Every click reads and writes player state through GameDataManager and shows
 * dialogs through the PopupUIController and PlaySceneUIController shared instances.
 */
using UnityEngine;
using UnityEngine.UI;

public class AgeSelectPopupUIController : MonoBehaviour {
	public static AgeSelectPopupUIController _sharedInstance;

	UnityEngine.UI.Button _backButton;
	UnityEngine.UI.Button[] _ageSelectButton;

	Image _selectedImage;

	bool _isAgePopupOn = false;

	private void Awake()
	{
		// Each child lookup below needs a child object with exactly that name; if it is missing,
		// Find returns null and GetComponent throws.
		_sharedInstance = GetComponent<AgeSelectPopupUIController> ();

		_backButton = transform.Find("BackButton").GetComponent<UnityEngine.UI.Button> ();
		_backButton.onClick.AddListener (delegate
			{
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button", 1f, false);
				PlaySceneUIController._sharedInstance.SetOnOffAgeSelectUI(false);
			});

		// The button count is fixed at six, so children AgeButton0 to AgeButton5 must exist.
		_ageSelectButton = new UnityEngine.UI.Button[6];
		for (int i = 0; i < _ageSelectButton.Length; i++)
		{
			_ageSelectButton[i] = transform.Find("AgeButton" + i).GetComponent<UnityEngine.UI.Button>();
			// Passing i into a helper gives each delegate its own copy of the index; capturing the
			// loop variable directly would make all handlers share it.
			AddAgeSelectButtonListener(_ageSelectButton[i], i);
		}

		_selectedImage = transform.Find("SelectedImage").GetComponent<Image>();
	}

	void OnDestroy()
	{
		// Clears the static reference so other code does not reach this destroyed instance.
		_sharedInstance = null;
	}

	// Use this for initialization
	void Start ()
	{
		SetAgeButtonState();
	}
	
	public void SetAgePopupOnOff(bool onOff)
	{
		_isAgePopupOn = onOff;
	}

	public bool GetAgePopupOnOff()
	{
		return _isAgePopupOn;
	}

	public void SetAgeButtonState()
	{
		// Only the first Constants._ageCount - 2 buttons get their lock icon updated from the
		// unlock flags.
		for (int i = 0; i < Constants._ageCount - 2; i++)
		{
			if (GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[i])
			{
				_ageSelectButton[i].transform.Find("LockImage").GetComponent<Image>().enabled = false;
			}
			else
			{
				_ageSelectButton[i].transform.Find("LockImage").GetComponent<Image>().enabled = true;
			}
		}

		// The marker is shown only when the special ad flag is off and the selected age has one of
		// those buttons.
		if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay() == false)
		{
			if (GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex < Constants._ageCount - 2)
			{
				_selectedImage.enabled = true;
				// Each age row is 152 units lower than the one above it, so selected index 2 gives
				// y = 514 - 304 = 210.
				_selectedImage.rectTransform.anchoredPosition = new Vector2(-150f, 514 - GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex * 152);
			}
			else
			{
				_selectedImage.enabled = false;
			}
		}
		else
		{
			_selectedImage.enabled = false;
		}
	}

	private void AddAgeSelectButtonListener(UnityEngine.UI.Button bt, int index)
	{
		bt.onClick.AddListener(delegate
			{
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button", 1f, false);

				// Before handling the click, the special and China ad flags are cleared whenever
				// unlock entries 6 and 7 are false.
				if (GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[6] == false)
				{
					GameDataManager.GetSharedInstance().SetSpeicalAdPlay(false);
				}
				if (GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[7] == false)
				{
					GameDataManager.GetSharedInstance().SetChinaAdPlay(false);
				}

				if (index >= Constants._ageCount)
				{
					PopupUIController._sharedInstance.SetOnPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Update_Title"), LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Update_Text01"), "Pop_Update_Ok", null);
				}
				else if (GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[index])
				{
					// An unlocked age first has its new-age notice cleared, then a Yes/No
					// confirmation opens; the switch happens only on Yes.
					GameDataManager.GetSharedInstance().SetIsUnlockNewAge(index, false);
					PlaySceneUIController._sharedInstance.SetAgeUnlockNoti();
					PopupUIController._sharedInstance.SetOnPopupUI(	LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_New_Title"),
						LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_New_Text01"),
						"Pop_New_Yes", "Pop_New_No", delegate
						{
							PlaySceneUIController._sharedInstance.SetOnOffAgeSelectUI(false);
							// The index is stored before the board branches below, because they
							// read it back from player stats.
							GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex = index;
							GameDataManager.GetSharedInstance().SetAdPreviousAge(index);
							GameDataManager.GetSharedInstance().SaveData(false);

							// Index 5 uses map size 5 and every other index uses size 4. If the
							// board already has that size, it is regenerated in place; otherwise
							// it is destroyed and rebuilt. For example, picking age 5 on a size-4
							// board calls DestroyBoard and InitBoard(5).
							if (GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex < 5)
							{
								if(PlayBoardController._sharedInstance.GetMapSize() != 4)
								{
									PlayBoardController._sharedInstance.DestroyBoard();
									PlayBoardController._sharedInstance.InitBoard(4);
								}else
								{
									PlayBoardController._sharedInstance.RegenerateBoard(GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex);
								}
							}	
							else if(GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex == 5)
							{
								if(PlayBoardController._sharedInstance.GetMapSize() != 5)
								{
									PlayBoardController._sharedInstance.DestroyBoard();
									PlayBoardController._sharedInstance.InitBoard(5);
								}else
								{
									PlayBoardController._sharedInstance.RegenerateBoard(GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex);
								}
							}	
							else if(GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex >= 6)
							{
								if(PlayBoardController._sharedInstance.GetMapSize() != 4)
								{
									PlayBoardController._sharedInstance.DestroyBoard();
									PlayBoardController._sharedInstance.InitBoard(4);
								}else
								{
									PlayBoardController._sharedInstance.RegenerateBoard(GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex);
								}
							}
							
							// The game and score are reset after the board exists in its new form.
							PlaySceneManager._sharedInstance.RegenerateGame();
							PlaySceneUIController._sharedInstance.SetScore(0);
						},
						null
					);
				}
				else
				{
					GameDataManager.GetSharedInstance().SetSpeicalAdPlay(false);
					GameDataManager.GetSharedInstance().SetChinaAdPlay(false);

					// The dialog title is the localized age name, and every "*" in the unlock text
					// is replaced by that same name.
					PopupUIController._sharedInstance.SetOnPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("Age_" + index),
					LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Unlock_Text").Replace("*", LocalizationManager.GetSharedInstance().GetLocalizedString("Age_" + index)),
					"Pop_Unlock_Unlock", "Pop_Unlock_Ok",
					delegate
					{
						// The loading overlay appears and the interstitial is postponed before a
						// purchase starts; indices 1 to 5 each start their own product purchase,
						// and any other index starts none.
						LoadingUIController._sharedInstance.SetOnOffLoadingUI(true);
						AdmobManager.GetSharedInstance().DelayInterstitial(1000f);

						if(index == 1)
						{
							UnityInAppPurchaseManager.GetSharedInstance().InitiatingPurchase("com.talbero.2048_age_classical");
						}
						else if(index == 2)
						{
							UnityInAppPurchaseManager.GetSharedInstance().InitiatingPurchase("com.talbero.2048_age_medival");
						}
						else if(index == 3)
						{
							UnityInAppPurchaseManager.GetSharedInstance().InitiatingPurchase("com.talbero.2048_age_industrial");
						}
						else if(index == 4)
						{
							UnityInAppPurchaseManager.GetSharedInstance().InitiatingPurchase("com.talbero.2048_age_global");
						}
						else if(index == 5)
						{
							UnityInAppPurchaseManager.GetSharedInstance().InitiatingPurchase("com.talbero.2048_age_space");
						}
					},
					null, PopupUIController._sharedInstance._unlockButtonColor, PopupUIController._sharedInstance._defaultOkButtonColor);
				}
			});
	}

	public void SetOnUnlockedImage(int index, bool isEnabled)
	{
		_ageSelectButton[index].transform.Find("UnlockedImage").GetComponent<Image>().enabled = isEnabled;
		_ageSelectButton[index].transform.Find("UnlockedImage/Text").GetComponent<Text>().enabled = isEnabled;
	}

	public void SetVisiblePopUp(bool isVisible)
	{
		for (int i = 0; i < _ageSelectButton.Length; i++)
		{
			if (isVisible)
			{
				_ageSelectButton[i].transform.GetComponent<UnityEngine.UI.Button>().enabled = true;
			}
			else
			{
				_ageSelectButton[i].transform.GetComponent<UnityEngine.UI.Button>().enabled = false;
			}
		}

		SetAgeButtonState();
		SetAgePopupOnOff(isVisible);
		// Buttons and lock icons are updated before the object is activated or deactivated.
		this.gameObject.SetActive(isVisible);
	}
}
