/*
 * Drives the play scene's on-screen controls and some state behind them. Awake caches every label
 * and button by path and wires the buttons: each item button either starts a store purchase when
 * its count is zero or acts on PlayBoardController, decrements and saves the count and refreshes
 * labels and interactable flags, while the age buttons and the balloon open their popups. Start
 * fills the labels from GameDataManager and, half a second later, opens the tutorial or daily
 * bonus. Other controllers call back through the shared instance to set score, counts, badges and
 * evolve-mode state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The play scene's HUD: score, best score, the three item buttons, the building list button, the
/// age and special age buttons with their new-age badges, settings, no-ads and the ads balloon.
/// </summary>
public class PlaySceneUIController : MonoBehaviour
{
    public static PlaySceneUIController _sharedInstance;

    /// <summary>
    /// The values double as indexes into _itemButton and _itemCountText, matching the order of the
    /// button names in Awake.
    /// </summary>
    public enum ItemType
    {
        Undo,
        LevelUp,
        Clear
    }

    private Text _scoreText;
    private Text _bestScoreText;

    private Button[] _itemButton;
    private Text[] _itemCountText;
    private GameObject _levelUpSelectedImage;
    /// <summary>
    /// Mirrors the last SetOnOffItemButtonLevelUpState call; the wand button toggles by asking for
    /// its opposite.
    /// </summary>
    private bool _isLevelUpOn = false;

    private Text _buildingCountText;
    private GameObject _buildingNewImage;
    private GameObject _ageNotiImage;
    private GameObject _specialAgeNotiImage;
    private Button _noAdsButton;

    private Button _balloonButton;
    /// <summary>
    /// Id of the current balloon flight, raised on every start and cancel so an older
    /// AdBalloonFlyCoroutine sees the mismatch and stops.
    /// </summary>
    private int _balloonFlight = 0;
    /// <summary>
    /// Seconds a balloon takes to cross from x = -600 to x = 600.
    /// </summary>
    private const float _balloonFlightTime = 15f;

    void Awake()
    {
        _sharedInstance = GetComponent<PlaySceneUIController>();

        _scoreText = transform.Find("ScoreText").GetComponent<Text>();
        _bestScoreText = transform.Find("BestScoreText").GetComponent<Text>();

        string[] itemButtonName = { "UndoButton", "LevelUpButton", "ClearButton" };
        _itemButton = new Button[itemButtonName.Length];
        _itemCountText = new Text[itemButtonName.Length];
        for (int i = 0; i < itemButtonName.Length; i++)
        {
            _itemButton[i] = transform.Find(itemButtonName[i]).GetComponent<Button>();
            _itemCountText[i] = transform.Find(itemButtonName[i] + "/CountText").GetComponent<Text>();
        }
        _levelUpSelectedImage = transform.Find("LevelUpButton/SelectedImage").gameObject;

        _itemButton[(int)ItemType.Undo].onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            // An empty stock turns the tap into a purchase; with stock, undo needs more than one
            // stored board state, otherwise the tap does nothing.
            if (GameDataManager.GetSharedInstance()._playerStat._rewindItemCount <= 0)
            {
                StartItemPurchase(Constants._iap_productId_undo);
            }
            else if (PlayBoardController._sharedInstance.GetPrevStateCount() > 1)
            {
                PlaySceneManager._sharedInstance.SetOnOffEvolveMode(false);
                PlayBoardController._sharedInstance.UndoPlayBoard();
                // The score is read back from the board, so it drops to the restored state's
                // value; SetScore never lowers the best score.
                SetScore(PlayBoardController._sharedInstance.GetCurrentScore());
                GameDataManager.GetSharedInstance()._playerStat._rewindItemCount--;
                GameDataManager.GetSharedInstance().SaveData(false);
                SetItemCount(ItemType.Undo, GameDataManager.GetSharedInstance()._playerStat._rewindItemCount);
                // Both undo and clear availability are recomputed, because undoing changes the
                // board that both checks read.
                SetItemButtonInteractable(ItemType.Undo, PlayBoardController._sharedInstance.GetPrevStateCount() > 1);
                SetItemButtonInteractable(ItemType.Clear, PlayBoardController._sharedInstance.CheckPossibleClearItem());
            }
        });

        // The wand only toggles evolve mode; the tapped building is raised, and the item used, by
        // PlaySceneManager.
        _itemButton[(int)ItemType.LevelUp].onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            if (GameDataManager.GetSharedInstance()._playerStat._levelUpItemCount <= 0)
            {
                StartItemPurchase(Constants._iap_productId_magicwand);
            }
            else
            {
                PlaySceneManager._sharedInstance.SetOnOffEvolveMode(!_isLevelUpOn);
            }
        });

        _itemButton[(int)ItemType.Clear].onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            if (GameDataManager.GetSharedInstance()._playerStat._clearItemCount <= 0)
            {
                StartItemPurchase(Constants._iap_productId_cleaner);
            }
            else if (PlayBoardController._sharedInstance.CheckPossibleClearItem())
            {
                PlaySceneManager._sharedInstance.SetOnOffEvolveMode(false);
                PlayBoardController._sharedInstance.PlayClearAction();
                PlayBoardController._sharedInstance.ClearLevel1_Level2();
                GameDataManager.GetSharedInstance()._playerStat._clearItemCount--;
                GameDataManager.GetSharedInstance().SaveData(false);
                // The count is saved before the label refreshes, so the stored stock matches what
                // is shown.
                SetItemCount(ItemType.Clear, GameDataManager.GetSharedInstance()._playerStat._clearItemCount);
                SetItemButtonInteractable(ItemType.Undo, PlayBoardController._sharedInstance.GetPrevStateCount() > 1);
                SetItemButtonInteractable(ItemType.Clear, PlayBoardController._sharedInstance.CheckPossibleClearItem());
            }
        });

        _buildingCountText = transform.Find("BuildingInfoButton/CountText").GetComponent<Text>();
        _buildingNewImage = transform.Find("BuildingInfoButton/NewImage").gameObject;
        transform.Find("BuildingInfoButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            // GetPlayAgeIndex picks the list, so in a special age the button shows that age's
            // buildings.
            int ageIndex = GetPlayAgeIndex();
            BuildingInfoUIController._sharedInstance.SetAgeBuildingState(ageIndex);
            BuildingInfoUIController._sharedInstance.SetOnOffUI(true);

            // The buildings unlocked so far are now seen, so the new badge goes away.
            GameDataManager.GetSharedInstance()._currentUnlockBuildingCount[ageIndex] = GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex];
            // The saved unlock index plus one is shown as the unlocked count: index 4 in an age of
            // 10 buildings reads "5 / 10"; a new count of 0 hides the badge.
            SetBuildingInfoButton(GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] + 1, Constants._ageBuildingCount[ageIndex], 0);
        });

        _ageNotiImage = transform.Find("AgeButton/NotiImage").gameObject;
        transform.Find("AgeButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            SetOnOffAgeSelectUI(true);
        });

        _specialAgeNotiImage = transform.Find("SpecialAgeButton/NotiImage").gameObject;
        transform.Find("SpecialAgeButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            SetOnOffSpecialAgeSelectUI(true);
        });

        transform.Find("SettingButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            SettingUIController._sharedInstance.SetOnSettingUI();
        });

        _noAdsButton = transform.Find("NoAdsButton").GetComponent<Button>();
        _noAdsButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            StartItemPurchase(Constants._iap_productId_noAd);
        });

        // Each tap on the balloon counts towards the second China mission, then opens the special
        // ages.
        _balloonButton = transform.Find("BalloonButton").GetComponent<Button>();
        _balloonButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            // Taps are counted only while the second China mission is uncleared (0); the tap that
            // brings the count to Constants._balloonCount marks it cleared, and later taps leave
            // the count alone.
            if (GameDataManager.GetSharedInstance().GetChinaMission2Clear() == 0)
            {
                int balloonClickedCount = GameDataManager.GetSharedInstance().GetBalloonClickedCount() + 1;
                GameDataManager.GetSharedInstance().SetBalloonClickedCount(balloonClickedCount);
                if (balloonClickedCount >= Constants._balloonCount)
                {
                    GameDataManager.GetSharedInstance().SetChinaMission2Clear(1);
                }
            }
            // The balloon is cancelled before the special ages open, which also returns the music
            // to the age's track.
            AdBalloonCancel();
            SetOnOffSpecialAgeSelectUI(true);
        });
        _balloonButton.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        _sharedInstance = null;
    }

    void Start()
    {
        SetItemCount(ItemType.Undo, GameDataManager.GetSharedInstance()._playerStat._rewindItemCount);
        SetItemCount(ItemType.LevelUp, GameDataManager.GetSharedInstance()._playerStat._levelUpItemCount);
        SetItemCount(ItemType.Clear, GameDataManager.GetSharedInstance()._playerStat._clearItemCount);

        SetNoAdUIMode(GameDataManager.GetSharedInstance().GetIsNoAds());
        // The banner is turned on only for players who still see ads, just as the no-ads button
        // above is hidden for those who don't.
        if (GameDataManager.GetSharedInstance().GetIsNoAds() == false)
        {
            AdmobManager.GetSharedInstance().SetOnOffBannerView(true);
        }

        SetAgeUnlockNoti();
        SetSpecialAgeUnlockNoti();

        AgeSelectPopupUIController._sharedInstance.SetVisiblePopUp(false);
        LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);

        StartCoroutine(DelayStartPopup());
    }

    /// <summary>
    /// Waits until every popup has hidden itself at its start before the tutorial and the daily
    /// bonus open.
    /// </summary>
    private IEnumerator DelayStartPopup()
    {
        yield return new WaitForSeconds(0.5f);

        // Both checks can pass on the same start, in which case the tutorial and the daily bonus
        // are opened one after the other.
        if (GameDataManager.GetSharedInstance().GetIsFirstPlay())
        {
            TutorialUIController._sharedInstance.SetOnTutorial();
        }

        if (DailyBonusUIController._sharedInstance.CheckIsDailyBonus())
        {
            DailyBonusUIController._sharedInstance.SetOnOff(true);
        }
    }

    public int GetPlayAgeIndex()
    {
        // The special flag is checked first, so with both flags set the index is 6; either flag
        // overrides the saved selected age.
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
            return 6;
        else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
            return 7;
        else
            return GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;
    }

    private void StartItemPurchase(string productId)
    {
        LoadingUIController._sharedInstance.SetOnOffLoadingUI(true);
        // The next interstitial is pushed back by 1000, far beyond the 30 used after a rewarded
        // video, while the purchase is in progress.
        AdmobManager.GetSharedInstance().DelayInterstitial(1000f);
        UnityInAppPurchaseManager.GetSharedInstance().InitiatingPurchase(productId);
    }

    /// <summary>
    /// A score above the saved best becomes the new best, shown and saved.
    /// </summary>
    public void SetScore(int score)
    {
        _scoreText.text = score.ToString();

        // Only a strictly higher score is stored, so an equal score causes no save.
        if (score > GameDataManager.GetSharedInstance()._playerStat._bestScore)
        {
            GameDataManager.GetSharedInstance()._playerStat._bestScore = score;
            GameDataManager.GetSharedInstance().SaveData(false);
            SetBestScore(score);
        }
    }

    public void SetBestScore(int bestScore)
    {
        _bestScoreText.text = bestScore.ToString();
    }

    public void SetItemCount(ItemType itemType, int count)
    {
        _itemCountText[(int)itemType].text = count.ToString();
    }

    public void SetItemButtonInteractable(ItemType itemType, bool isInteractable)
    {
        _itemButton[(int)itemType].interactable = isInteractable;
        // All three labels are recoloured, not just this one.
        SetItemTextColor();
    }

    /// <summary>
    /// Greys each count label while its button can't be pressed.
    /// </summary>
    public void SetItemTextColor()
    {
        for (int i = 0; i < _itemButton.Length; i++)
        {
            _itemCountText[i].color = _itemButton[i].interactable ? Color.white : Color.gray;
        }
    }

    /// <summary>
    /// Marks the wand button and greys the buildings it can't raise while evolve mode is on.
    /// </summary>
    public void SetOnOffItemButtonLevelUpState(bool isOn)
    {
        _isLevelUpOn = isOn;
        _levelUpSelectedImage.SetActive(isOn);
        PlayBoardController._sharedInstance.SetOnOffPlusItemBoard(isOn);
    }

    public void SetBuildingInfoButton(int unlockedCount, int totalCount, int newCount)
    {
        _buildingCountText.text = unlockedCount + " / " + totalCount;
        _buildingNewImage.SetActive(newCount > 0);
    }

    public void SetAgeUnlockNoti()
    {
        bool isNewAge = false;
        // The loop stops two short of Constants._ageCount; indexes 6 and 7 are checked by
        // SetSpecialAgeUnlockNoti instead.
        for (int i = 0; i < Constants._ageCount - 2; i++)
        {
            bool isUnlockNewAge = GameDataManager.GetSharedInstance().GetIsUnlockNewAge(i);
            // Each age's badge in the age popup is set on every pass, and the button badge turns
            // on if any of them is new.
            AgeSelectPopupUIController._sharedInstance.SetOnUnlockedImage(i, isUnlockNewAge);
            isNewAge = isNewAge || isUnlockNewAge;
        }
        _ageNotiImage.SetActive(isNewAge);
    }

    public void SetSpecialAgeUnlockNoti()
    {
        _specialAgeNotiImage.SetActive(GameDataManager.GetSharedInstance().GetIsUnlockNewAge(6) || GameDataManager.GetSharedInstance().GetIsUnlockNewAge(7));
    }

    public void SetNoAdUIMode(bool isNoAds)
    {
        _noAdsButton.gameObject.SetActive(!isNoAds);
    }

    public void SetOnOffAgeSelectUI(bool isOn)
    {
        // Opening or closing the age list always ends evolve mode and switches the board into or
        // out of age-select mode with it.
        PlaySceneManager._sharedInstance.SetOnOffEvolveMode(false);
        AgeSelectPopupUIController._sharedInstance.SetVisiblePopUp(isOn);
        PlayBoardController._sharedInstance.SetOnOffAgeSelectMode(isOn);

        // The handler is removed every time and added back only when opening, so it is registered
        // once while open and not at all when closed; the wrapper exists because the back button
        // takes a method without arguments.
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(AgeSelectBackButtonEvent);
        if (isOn)
        {
            AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(AgeSelectBackButtonEvent);
        }
    }

    private void AgeSelectBackButtonEvent()
    {
        SetOnOffAgeSelectUI(false);
    }

    /// <summary>
    /// Closing the special ages also closes the Egypt and China mission popups opened from them.
    /// </summary>
    public void SetOnOffSpecialAgeSelectUI(bool isOn)
    {
        PlaySceneManager._sharedInstance.SetOnOffEvolveMode(false);
        SpecialAgePopupUIController._sharedInstance.SetVisiblePopUp(isOn);
        if (!isOn)
        {
            EgyptMissionPopupUIController._sharedInstance.SetVisiblePopUp(false);
            ChinaMissionPopupUIController._sharedInstance.SetVisiblePopUp(false);
        }
    }

    public void SetOnOffEgyptSelectUI()
    {
        SetOnOffSpecialAgeSelectUI(true);
        // 6 and 7 are the same indexes GetPlayAgeIndex returns for the special and China plays;
        // the list opens first, then the chosen mission popup on top.
        SpecialAgePopupUIController._sharedInstance.SetOnMissionPopup(6);
    }

    public void SetOnOffChinaSelectUI()
    {
        SetOnOffSpecialAgeSelectUI(true);
        SpecialAgePopupUIController._sharedInstance.SetOnMissionPopup(7);
    }

    public void AdBalloonStart()
    {
        // A second start while a balloon is flying does nothing, so the current flight keeps its
        // timing.
        if (_balloonButton.gameObject.activeSelf)
        {
            return;
        }

        _balloonButton.gameObject.SetActive(true);
        AudioManager.GetSharedInstance().PlayBGM(8);
        // The pre-incremented id goes to the new coroutine, which keeps flying only while
        // _balloonFlight still equals it.
        StartCoroutine(AdBalloonFlyCoroutine(++_balloonFlight));
    }

    private IEnumerator AdBalloonFlyCoroutine(int flight)
    {
        RectTransform balloon = _balloonButton.GetComponent<RectTransform>();
        float flightTime = 0f;
        while (flightTime < _balloonFlightTime)
        {
            // The coroutine runs on this controller, not on the balloon, so hiding the balloon
            // doesn't stop it; a changed id is how a cancel or a newer flight ends it.
            if (flight != _balloonFlight)
            {
                yield break;
            }

            // x moves linearly from -600 to 600 at a fixed y of 400: at 7.5 s of the 15 it is at
            // 0.
            balloon.anchoredPosition = new Vector2(-600f + 1200f * flightTime / _balloonFlightTime, 400f);
            flightTime += Time.deltaTime;
            yield return null;
        }

        // A balloon that reaches the end without a tap is cancelled the same way as a tapped one.
        AdBalloonCancel();
    }

    /// <summary>
    /// Hides a flying balloon and goes back to the age's music.
    /// </summary>
    public void AdBalloonCancel()
    {
        // Returns early when nothing is flying, so the music isn't reset and the id isn't raised
        // for nothing.
        if (!_balloonButton.gameObject.activeSelf)
        {
            return;
        }

        _balloonFlight++;
        _balloonButton.gameObject.SetActive(false);
        // Music goes back to the track for GetPlayAgeIndex, replacing the one AdBalloonStart
        // switched to.
        AudioManager.GetSharedInstance().PlayBGM(GetPlayAgeIndex());
    }
}
