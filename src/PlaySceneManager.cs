/*
 * Runs the play scene: it sets up the camera and theme, turns pointer drags, arrow keys and
 * evolve-mode taps into board actions, and refreshes the UI after each move. Start sizes the board
 * and calls RegenerateGame, which syncs the background, scores, item buttons, ads, analytics and
 * the seasonal Santa counters for the current age. Each swipe goes through ProcessSwipe, which
 * blocks input and then runs a coroutine that moves tiles, respawns, updates the UI and may
 * trigger Santa. Most methods read the age the same way, with the special and China ad modes
 * taking precedence over the player's selected age.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using MinimalJson;

public class PlaySceneManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other scripts can reach the live instance only
    /// while this scene object exists.
    /// </summary>
    public static PlaySceneManager _sharedInstance = null;

    public enum Theme
    {
        Normal,
        SantaVill
    }

	/// <summary>
	/// Normal orthographic size during play; Awake enlarges it on narrower screens, and the zoom
	/// coroutine eases to and back from it.
	/// </summary>
	private float _gameCameraSize = 6.67f;
	/// <summary>
	/// Orthographic size the camera eases down to while it is focused on a building in
	/// SetZoomCoroutine.
	/// </summary>
	private float _zoomCameraSize = 2f;
    private Theme _theme;

    /// <summary>
    /// Gates pointer swipes and evolve taps; ProcessSwipe clears it and ProcessSwipeCoroutine sets
    /// it again only for the swipe controller.
    /// </summary>
    private bool _isInputEnable = true;

    /// <summary>
    /// _startPos is where the press began and is used for the 50-pixel drag threshold; _oldPos is
    /// last frame's pointer position and gives the swipe direction.
    /// </summary>
    private Vector3 _startPos;
    private Vector3 _oldPos;
    private bool _isSwipeStart = false;

    /// <summary>
    /// While true, drags do not swipe and a press followed by a release on the same tile spends a
    /// level-up item on it.
    /// </summary>
    private bool _isEvolveMode = false;
    private TileController _touchedTile = null;

    private SpriteChangeController _bgImage;
    /// <summary>
    /// Move count at which Santa may appear; only values above zero arm it, so the default 0 and
    /// the -1 set after Santa appears both keep it off until it is reset.
    /// </summary>
    private int _santaCoolTime;
    private int _moveCount;
    /// <summary>
    /// Chance in the 0..1 range checked against Random.value on each eligible move; it grows after
    /// each miss and is reset after a hit.
    /// </summary>
    private float _santaPercentage = 0.5f;
    private float _santaPlusPercentage = 0.05f;

    void Awake()
    {
        Application.targetFrameRate = 60;

        _sharedInstance = gameObject.GetComponent<PlaySceneManager>();
        GameManager.GetSharedInstance();

		// A screen narrower than this ratio gets a larger camera so the board still fits its
		// width. For example, 1080x2340 gives 0.4615, a difference of 0.1007, times 16 is 1.611,
		// so the size becomes about 8.28; wider screens keep 6.67.
		float needAspectRatio = 0.5622189f;
		float myAspectRatio = (float)Screen.width / Screen.height;
		if (needAspectRatio > myAspectRatio) {
			_gameCameraSize = 6.67f + (needAspectRatio - myAspectRatio) * 16;
			Camera.main.orthographicSize = _gameCameraSize;
		}

        _bgImage = GameObject.Find("BackgroundCanvas/BackgroundImage").GetComponent<SpriteChangeController>();

        // The Santa theme is chosen for November through February, but Santa only acts in November
        // and December (see ProcessSwipeCoroutine and RegenerateGame).
        if (System.DateTime.Now.Month == 11 || System.DateTime.Now.Month == 12 || System.DateTime.Now.Month == 1 || System.DateTime.Now.Month == 2)
        {
            _theme = Theme.SantaVill;
        }

        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
	}

    void OnDestroy () {
        _sharedInstance = null;
	}

	void Start () {
        int ageIndex;
        // The special and China ad modes force age indices 6 and 7; this same selection is
        // repeated in most methods that need the age.
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
        {
            ageIndex = 6;
        }
        else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
        {
            ageIndex = 7;
        }
        else
        {
            ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;
        }

        // The first balloon shows after the base delay, and every later one after twice that
        // delay, because the coroutine restarts itself.
        StartCoroutine(AdBalloonStartCoroutine(Constants._balloonDelayCount));

        // Age 5 gets a 5x5 board; every other index, including the ad-mode indices 6 and 7, gets
        // 4x4.
        if (ageIndex < 5)
        {
            PlayBoardController._sharedInstance.InitBoard(4);
        }
        else if (ageIndex == 5)
        {
            PlayBoardController._sharedInstance.InitBoard(5);
        }
        else if (ageIndex >= 6)
        {
            PlayBoardController._sharedInstance.InitBoard(4);
        }

        Debug.Log("Controller Default");
        // A stored controller of 0 is treated as unset and replaced by swipe; this has to happen
        // before RegenerateGame, which reads the controller to show or hide the directional pad.
        if (GameDataManager.GetSharedInstance().GetController() == 0)
            GameDataManager.GetSharedInstance().SetController((int)CONTROLLER.SWIPE);
        
        RegenerateGame();
	}

    public Theme GetTheme()
    {
        return _theme;
    }

    private IEnumerator AdBalloonStartCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        PlaySceneUIController._sharedInstance.AdBalloonStart();

        StartCoroutine(AdBalloonStartCoroutine(Constants._balloonDelayCount * 2));
    }

    private void BackButtonEvent()
    {
        // Confirming saves the previous tile data and quits only on Android; on other platforms
        // the Yes button just logs.
        PopupUIController.VoidCallback yesAction = delegate
        {
            Debug.Log("Quit");

            if (Application.platform == RuntimePlatform.Android)
            {
                PlayBoardController._sharedInstance.SavePrevTileData();
                Application.Quit();
            }
        };

        PopupUIController.VoidCallback noAction = delegate
        {
            return;
        };

        // Title and text are passed already localized, while the button labels are passed as keys.
        PopupUIController._sharedInstance.SetOnPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Quit_Title"),
                                                        LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Quit_Text"),
                                                        "Pop_Restart_Yes",
                                                        "Pop_Restart_No",
                                                        yesAction,
                                                        noAction);

    }

    public void PointerDown()
    {
        if (_isInputEnable)
        {
            // Only a press made while input is enabled arms a swipe, so presses during a move
            // animation are ignored.
            _startPos = Input.mousePosition;
            _oldPos = _startPos;
            _isSwipeStart = true;
        }
    }

    public void PointerUp()
    {
        _isSwipeStart = false;
    }

    public void OnDrag()
    {
        if (_isInputEnable)
        {
            if (_isEvolveMode == false && _isSwipeStart)
            {
                // The distance is measured from the press origin, but the direction comes from the
                // movement since last frame. The four diagonal quadrants map to the board
                // directions: up-left is Upper, down-left is Left, up-right is Right and
                // down-right is Lower. A delta with an exactly zero component matches none of
                // them.
                if ((Input.mousePosition - _startPos).magnitude > 50f)
                {
                    Vector3 deltaVec = Input.mousePosition - _oldPos;

                    // ProcessSwipe clears _isSwipeStart, so a single press produces at most one
                    // swipe.
                    if (deltaVec.x < 0 && deltaVec.y > 0)
                    {
                        ProcessSwipe(PlayBoardController.Direction.Upper);
                    }
                    else if (deltaVec.x < 0 && deltaVec.y < 0)
                    {
                        ProcessSwipe(PlayBoardController.Direction.Left);
                    }
                    else if (deltaVec.x > 0 && deltaVec.y > 0)
                    {
                        ProcessSwipe(PlayBoardController.Direction.Right);
                    }
                    else if (deltaVec.x > 0 && deltaVec.y < 0)
                    {
                        ProcessSwipe(PlayBoardController.Direction.Lower);
                    }
                }

                // Updated every frame while the swipe is armed, including before the threshold is
                // reached, so the direction reflects only the latest frame's motion.
                _oldPos = Input.mousePosition;
            }
        }
	}
	
	void Update () {
        if (Input.GetMouseButtonDown(0))
        {
            // The tile under the press is recorded here; the level-up happens on release only if
            // the same tile is still under the pointer. Only the first collider OverlapPointAll
            // returns is considered.
            if (_isEvolveMode)
            {
                Vector3 inputPos = Input.mousePosition;
                // A z of 5 gives ScreenToWorldPoint a depth in front of the camera before the
                // point is reduced to 2D.
                inputPos.z = 5f;
                Vector2 worldInputPos = Camera.main.ScreenToWorldPoint(inputPos);
                Collider2D[] cols = Physics2D.OverlapPointAll(worldInputPos);
                if (cols.Length > 0)
                {
                    _touchedTile = cols[0].GetComponent<TileController>();
                }
            }
        } else if (Input.GetMouseButtonUp(0)) {
            int ageIndex;
            if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
            {
                ageIndex = 6;
            }
            else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
            {
                ageIndex = 7;
            }
            else
            {
                ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;
            }

            if (_isEvolveMode && _touchedTile != null)
            {
                Vector3 inputPos = Input.mousePosition;
                inputPos.z = 5f;
                Vector2 worldInputPos = Camera.main.ScreenToWorldPoint(inputPos);
                Collider2D[] cols = Physics2D.OverlapPointAll(worldInputPos);
                if (cols.Length > 0 && _touchedTile == cols[0].GetComponent<TileController>())
                {
                    // A level-up applies only when the tile has a building and that building's level
                    // is below both the age's top level minus one and the highest unlocked index
                    // plus one.
                    if (_touchedTile.GetBuilding() != null &&  // 선택한 타일에 건물이 있는 지
                        _touchedTile.GetBuilding().GetLevel() < Constants._ageBuildingCount[ageIndex] - 1 &&  // 건물의 레벨이 해당 시대의 최대 건물이 아닌지
                        _touchedTile.GetBuilding().GetLevel() < GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] + 1)  // 최대 건물이 아닌 건물 중 현재 해금된 건물을 초과한 건물이 아닌지
                    {
                        // Evolve mode is left before the building changes, so a single item gives
                        // one level. After the level is raised and the state is saved, the item
                        // count is decremented, saved, shown on the button, and the Clear button
                        // is rechecked against the new board.
                        SetOnOffEvolveMode(false);

                        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/stick");
                        PlayBoardController._sharedInstance.PlusOneLevel(_touchedTile.GetBuilding());
                        _touchedTile.GetBuilding().ApplyLevel();
                        PlayBoardController._sharedInstance.SaveCurrentBuildingState();
                        PlayBoardController._sharedInstance.SetOnOffPlusItemBoard(false);

                        GameDataManager.GetSharedInstance()._playerStat._levelUpItemCount--;
                        GameDataManager.GetSharedInstance().SaveData(false);
                        PlaySceneUIController._sharedInstance.SetItemCount(PlaySceneUIController.ItemType.LevelUp, GameDataManager.GetSharedInstance()._playerStat._levelUpItemCount);

                        PlaySceneUIController._sharedInstance.SetItemButtonInteractable(PlaySceneUIController.ItemType.Clear, PlayBoardController._sharedInstance.CheckPossibleClearItem());
                    }
                }
            }
        }

        // These are else-if branches, so at most one key action runs per frame. The arrow keys
        // call ProcessSwipe without checking _isInputEnable.
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            ProcessSwipe(PlayBoardController.Direction.Upper);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            ProcessSwipe(PlayBoardController.Direction.Lower);
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            ProcessSwipe(PlayBoardController.Direction.Left);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            ProcessSwipe(PlayBoardController.Direction.Right);
        }
        else if (Input.GetKeyUp(KeyCode.E))
        {
            SetOnOffEvolveMode(true);
        }
	}

    public void ProcessSwipe(PlayBoardController.Direction dir)
    {
        // Input is blocked before the coroutine starts, so drags and taps are ignored until the
        // move settles and ProcessSwipeCoroutine re-enables input.
        _isInputEnable = false;
        _isSwipeStart = false;

        StartCoroutine(ProcessSwipeCoroutine(dir));
    }

    IEnumerator ProcessSwipeCoroutine(PlayBoardController.Direction dir)
    {
        int ageIndex;
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
        {
            ageIndex = 6;
        }
        else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
        {
            ageIndex = 7;
        }
        else
        {
            ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;
        }

        // A nonzero move count after MoveTileDirection means at least one tile moved; the counter
        // is reset to 0 right away so the next swipe starts counting from zero.
        PlayBoardController._sharedInstance.MoveTileDirection(dir);
        
        if (PlayBoardController._sharedInstance.GetMoveCount() > 0)
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/move");
            
            PlayBoardController._sharedInstance.SetMoveCount(0);

            // The wait lets the move play out before input returns and new tiles appear. With a
            // non-swipe controller, _isInputEnable stays false here, and SetOnOffInput is the
            // other way to set it.
            yield return new WaitForSeconds(0.15f);

            if (GameDataManager.GetSharedInstance().GetController() == (int)CONTROLLER.SWIPE)
            {
                _isInputEnable = true;
            }

            // The Respawn argument is fixed per age: 2 for age 0, 1 for age 1, and otherwise 1
            // with a 90% chance and 2 with a 10% chance (Random.Range(0, 100) returns 0..99).
            if (ageIndex == 0)
            {
                PlayBoardController._sharedInstance.Respawn(2);
            }
            else if (ageIndex == 1)
            {
                PlayBoardController._sharedInstance.Respawn(1);
            }
            else
            {
                PlayBoardController._sharedInstance.Respawn(Random.Range(0, 100) < 90 ? 1 : 2);
            }
            
            PlaySceneUIController._sharedInstance.SetScore(PlayBoardController._sharedInstance.GetCurrentScore());

            // After a move the Undo button is only switched on, never off, whenever at least one
            // previous state exists.
            if (PlayBoardController._sharedInstance.GetPrevStateCount() > 0)
            {
                PlaySceneUIController._sharedInstance.SetItemButtonInteractable(PlaySceneUIController.ItemType.Undo, true);
            }

            PlaySceneUIController._sharedInstance.SetItemButtonInteractable(PlaySceneUIController.ItemType.Clear, PlayBoardController._sharedInstance.CheckPossibleClearItem());

            _moveCount++;

            if (_theme == Theme.SantaVill)
            {
                if (System.DateTime.Now.Month == 11 || System.DateTime.Now.Month == 12)
                {
                    // Santa can only appear once the cool time is armed and reached. On a hit the
                    // chance resets to the age's base value and the cool time goes to -1 until
                    // StartSantaCoolTime arms it again. On a miss the chance grows by the age's
                    // increment, for example 0.5 to 0.55 to 0.6, until a check succeeds.
                    if (_santaCoolTime > 0 && _moveCount >= _santaCoolTime)
                    {
                        if (_santaPercentage > Random.value)
                        {
                            SantaController._sharedInstance.PlaySantaAction();
                            _santaPercentage = Constants._santaPercentage[ageIndex];
                            _santaCoolTime = -1;
                        }
                        else
                        {
                            _santaPercentage += Constants._santaPlusPercentage[ageIndex];
                        }
                    }
                }
            }
        }
        else
        {
            if (GameDataManager.GetSharedInstance().GetController() == (int)CONTROLLER.SWIPE)
            {
                _isInputEnable = true;
            }

            // When no tile moved, the no-more-moves UI opens only if neither the Upper nor the
            // Left direction can move; it receives the stored sort-ad flag.
            if (!PlayBoardController._sharedInstance.CheckMovable(PlayBoardController.Direction.Upper) &&
                !PlayBoardController._sharedInstance.CheckMovable(PlayBoardController.Direction.Left))
            {
                NoMoreMoveUIController._sharedInstance.SetOnUI(GameDataManager.GetSharedInstance()._playerStat._isAdViewSort);
            }
        }
    }

	public void SetOnSortUI () {
		// Sets the sort-ad flag and saves once; later calls only log.
		if (GameDataManager.GetSharedInstance()._playerStat._isAdViewSort == false) {
			GameDataManager.GetSharedInstance()._playerStat._isAdViewSort = true;
			GameDataManager.GetSharedInstance().SaveData(false);
		} else {
			Debug.Log("Already View");
		}
	}

    public void StartSantaCoolTime()
    {
        // Arms Santa relative to the current move count, for example move 12 plus a cool time of
        // 30 gives 42. The age comes from PlaySceneUIController, not from the ad-mode selection
        // used elsewhere in this class.
        _santaCoolTime = _moveCount + Constants._nextSantaCoolTime[PlaySceneUIController._sharedInstance.GetPlayAgeIndex()];
    }

    public void SetOnOffInput(bool enabled)
    {
        _isInputEnable = enabled;
    }

    public void SetOnOffEvolveMode(bool isEvolveMode)
    {
        // Returning early on an unchanged state keeps the Level Up button UI from being toggled
        // twice.
        if (isEvolveMode == _isEvolveMode)
        {
            return;
        }

        _isEvolveMode = isEvolveMode;

        // Clearing the swipe flag stops a drag that began before the mode change from swiping.
        _isSwipeStart = false;

        PlaySceneUIController._sharedInstance.SetOnOffItemButtonLevelUpState(isEvolveMode);
    }

    /// <summary>
    /// Resets the scene's UI and per-game counters for the current board and age; Start calls it,
    /// and it can be called again, so every step sets state rather than adding to it.
    /// </summary>
    public void RegenerateGame()
    {
        if (GameDataManager.GetSharedInstance().GetIsNoAds() == false)
        {
            AdmobManager.GetSharedInstance().SetOnOffBiggerBannerView(false);
        }

        int ageIndex;
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
        {
            ageIndex = 6;
            _bgImage.SetSprite(ageIndex);
        }
        else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
        {
            ageIndex = 7;
            _bgImage.SetSprite(ageIndex);
        }
        else
        {
            ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;
            Debug.Log("ageindex - " + ageIndex);
            _bgImage.SetSprite(ageIndex);
        }

        PlaySceneUIController._sharedInstance.SetBestScore(GameDataManager.GetSharedInstance()._playerStat._bestScore);
        PlaySceneUIController._sharedInstance.SetScore(PlayBoardController._sharedInstance.GetCurrentScore());

        if (GameDataManager.GetSharedInstance().GetController() == (int)CONTROLLER.SWIPE)
        {
            ControllerManager._sharedInstance.SetVisible(false);
        }
        else if (GameDataManager.GetSharedInstance().GetController() == (int)CONTROLLER.DIRECTIONAL)
        {
            ControllerManager._sharedInstance.SetVisible(true);
        }

        if (_isEvolveMode)
        {
            SetOnOffEvolveMode(false);
            PlayBoardController._sharedInstance.SetOnOffPlusItemBoard(false);
        }

        // Undo needs more than one saved state here, while after a move more than zero is enough.
        PlaySceneUIController._sharedInstance.SetItemButtonInteractable(PlaySceneUIController.ItemType.Undo, (PlayBoardController._sharedInstance.GetPrevStateCount() > 1));
        PlaySceneUIController._sharedInstance.SetItemButtonInteractable(PlaySceneUIController.ItemType.LevelUp, true);
        PlaySceneUIController._sharedInstance.SetItemButtonInteractable(PlaySceneUIController.ItemType.Clear, PlayBoardController._sharedInstance.CheckPossibleClearItem());
        PlaySceneUIController._sharedInstance.SetItemTextColor();

        // The number of buildings unlocked beyond the stored current unlock count, for example an
        // unlock index of 7 against a current count of 5 gives 2; it is passed to the building
        // info button along with the next level and the age's building total.
        int newUnlockCount = GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] - GameDataManager.GetSharedInstance()._currentUnlockBuildingCount[ageIndex];

        JsonObject eventParam = new JsonObject();
        eventParam.set("age_index", ageIndex);

        NAnalytics.GetSharedInstance().Set("start_age", eventParam);

        PlayBoardController._sharedInstance.SetTileAge(ageIndex);
        PlaySceneUIController._sharedInstance.SetBuildingInfoButton(GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] + 1, Constants._ageBuildingCount[ageIndex], newUnlockCount);

        // Background music is chosen by age only outside the special and China ad modes.
        if (!GameDataManager.GetSharedInstance().GetSpeicalAdPlay() && !GameDataManager.GetSharedInstance().GetChinaAdPlay())
        {
            AudioManager.GetSharedInstance().PlayBGM(ageIndex);
        }

        if (GameDataManager.GetSharedInstance().GetIsNoAds() == false)
        {
            AdmobManager.GetSharedInstance().SetOnInterstitialAd();
        }

        // The gift popup is offered only on a fresh board, with at most one saved state, and once
        // the highest unlocked index is above 4.
        if (PlayBoardController._sharedInstance.GetPrevStateCount() <= 1 && GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] > 4)
        {
            StartCoroutine(DelayShowAdPopup());
        }

        // Resetting _moveCount also rebases the Santa cool time, which is compared against this
        // counter.
        _moveCount = 0;

        if (System.DateTime.Now.Month == 11 || System.DateTime.Now.Month == 12)
        {
            // The first Santa game of a season uses the start cool time. Later games reset the
            // cool time only if it is not -1, so a Santa that has already appeared stays off until
            // StartSantaCoolTime is called.
            if (GameDataManager.GetSharedInstance().GetIsFirstSanta())
            {
                GameDataManager.GetSharedInstance().SetIsFirstSanta(false);
                _santaCoolTime = Constants._startSantaCoolTime;
            }
            else if (_santaCoolTime >= 0)
            {
                _santaCoolTime = Constants._nextSantaCoolTime[ageIndex];
            }

            _santaPercentage = Constants._santaPercentage[ageIndex];
            _santaPlusPercentage = Constants._santaPlusPercentage[ageIndex];
        }
    }

    IEnumerator DelayShowAdPopup()
    {
        // The popup opens half a second after RegenerateGame starts this coroutine.
        yield return new WaitForSeconds(0.5f);

        int ageIndex;
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
        {
            ageIndex = 6;
        }
        else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
        {
            ageIndex = 7;
        }
        else
        {
            ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;
        }

        // The offered gift is one level above the highest unlocked index, lowered by one when that
        // would equal the age's building count. For example, with 10 buildings and an unlock index
        // of 9, level 10 becomes 9.
        int level = GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] + 1;
        if (level == Constants._ageBuildingCount[ageIndex])
        {
            level--;
        }

        PopupUIController.VoidCallback yesAction = delegate
        {
            // In the macOS editor the building is granted directly, with no ad and no analytics
            // event.
            if (Application.platform == RuntimePlatform.OSXEditor)
            {
                PlayBoardController._sharedInstance.RandomConstructBuilding(level);
            }
            else
            {
                if (GameDataManager.GetSharedInstance().GetIsNoAds())
                {
                    PlayBoardController._sharedInstance.RandomConstructBuilding(level);
                    LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
                }
                else
                {
                    // The loading UI stays up while the video ad runs, and every callback hides
                    // it. The building is granted only in the first callback; after the first and
                    // second callbacks the interstitial is delayed by 30 seconds, and the third
                    // callback opens the failure popup.
                    LoadingUIController._sharedInstance.SetOnOffLoadingUI(true);

                    AdmobManager.GetSharedInstance().ShowVideoAds(
                    delegate
                    {
                        PlayBoardController._sharedInstance.RandomConstructBuilding(level);
                        AdmobManager.GetSharedInstance().DelayInterstitial(30f);
                        LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
                    },
                    delegate
                    {
                        Debug.Log("Close Ad");
                        AdmobManager.GetSharedInstance().DelayInterstitial(30f);
                        LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
                    },
                    delegate
                    {
                        LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
                        Debug.Log("ad failed");
                        StartCoroutine(DelayAdFailedPopup());
                    });
                }

                JsonObject eventParam = new JsonObject();
                eventParam.set("is_click", true);

                NAnalytics.GetSharedInstance().Set("gift_popup_ad_click", eventParam);
            }
        };

        PopupUIController.VoidCallback noAction = delegate
        {
            JsonObject eventParam = new JsonObject();
            eventParam.set("is_click", false);

            NAnalytics.GetSharedInstance().Set("gift_popup_ad_click", eventParam);
        };

        // The localized text's "*" placeholder is replaced with the offered level.
        PopupUIController._sharedInstance.SetOnPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Adstart_Title"),
                                                       LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Adstart_Text").Replace("*", level.ToString()),
                                                       "Pop_Adstart_Yes",
                                                       "Pop_Adstart_Cancel",
                                                       yesAction,
                                                       noAction);
    }

    IEnumerator DelayAdFailedPopup()
    {
        // The short wait opens the popup after the ad failure callback that hid the loading UI has
        // finished. The popup has a single button and no callback.
        yield return new WaitForSeconds(0.1f);

        PopupUIController._sharedInstance.SetOnPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Ads_Title"),
                                                       LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Ads_Text"),
                                                       "Pop_Restart_Yes",
                                                       null);
    }

	public void SetZoom (Transform buildingTransform, bool isGetItemPopup) {
        int ageIndex;
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
        {
            ageIndex = 6;
        }
        else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
        {
            ageIndex = 7;
        }
        else
        {
            ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;
        }

        // Each age index from 0 to 7 reports its own achievement at 100 percent, only when a local
        // user is signed in; any other index reports nothing.
        if (ageIndex == 0) {
            if (Social.localUser.authenticated) {
                Social.ReportProgress("ACHIEVEMENT_ID_AGE_0", 100, (bool success) => {});
            }
        } else if (ageIndex == 1) {
            if (Social.localUser.authenticated) {
                Social.ReportProgress("ACHIEVEMENT_ID_AGE_1", 100, (bool success) => {});
            }
        } else if (ageIndex == 2) {
            if (Social.localUser.authenticated) {
                Social.ReportProgress("ACHIEVEMENT_ID_AGE_2", 100, (bool success) => {});
            }
        } else if (ageIndex == 3) {
            if (Social.localUser.authenticated) {
                Social.ReportProgress("ACHIEVEMENT_ID_AGE_3", 100, (bool success) => {});
            }
        } else if (ageIndex == 4) {
            if (Social.localUser.authenticated) {
                Social.ReportProgress("ACHIEVEMENT_ID_AGE_4", 100, (bool success) => {});
            }
        } else if (ageIndex == 5) {
            if (Social.localUser.authenticated) {
                Social.ReportProgress("ACHIEVEMENT_ID_AGE_5", 100, (bool success) => {});
            }
        } else if (ageIndex == 6) {
            if (Social.localUser.authenticated) {
                Social.ReportProgress("ACHIEVEMENT_ID_AGE_6", 100, (bool success) => {});
            }
        } else if (ageIndex == 7) {
            if (Social.localUser.authenticated) {
                Social.ReportProgress("ACHIEVEMENT_ID_AGE_7", 100, (bool success) => {});
            }
        }

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/makewonder");
        // Music is lowered for the zoom and restored to 1 at the end of SetZoomCoroutine.
        AudioManager.GetSharedInstance().SetBgmVolume(0.3f);

        // Any pending ad balloon is cancelled before the camera zooms.
        PlaySceneUIController._sharedInstance.AdBalloonCancel();

        StartCoroutine(SetZoomCoroutine(buildingTransform, isGetItemPopup));
	}

	IEnumerator SetZoomCoroutine (Transform buildingTransform, bool isGetItemPopup) {
        int ageIndex;
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
        {
            ageIndex = 6;
        }
        else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
        {
            ageIndex = 7;
        }
        else
        {
            ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;
        }

		// 화면이 모두 그려지고 팝업이 노출되도록 프레임 시간 필요
		yield return new WaitForSeconds(0.15f);
		
		float elapsedTime = 0f;
		float duration = 1f;

		Vector3 startPos = Camera.main.transform.position;

		// The target is recalculated every frame so the camera follows the building's current
		// position; age 4 aims 2 units above it, and other ages 1 unit. elapsedTime runs from 0 to
		// 1 second, which is also the ease's progress.
		while (elapsedTime < duration) {
			Vector3 endPos = new Vector3(buildingTransform.position.x, (ageIndex == 4 ? buildingTransform.position.y + 2f : buildingTransform.position.y + 1f), -10f);

			Camera.main.transform.position = new Vector3(easeInOutQuad(startPos.x, endPos.x, elapsedTime), easeInOutQuad(startPos.y, endPos.y, elapsedTime), -10f);
			Camera.main.orthographicSize = easeInOutQuad(_gameCameraSize, _zoomCameraSize, elapsedTime);
			elapsedTime += Time.deltaTime;

			yield return null;
		}

		// The loop can stop just short of the target, so the zoom size is set exactly afterwards.
		Camera.main.orthographicSize = _zoomCameraSize;

		yield return new WaitForSeconds(2f);

		// The camera holds the zoom while the new-age unlock UI is open, and returns only once
		// that UI has closed.
		while (UnlockNewAgeUIController._sharedInstance.GetIsOpened()) {
			yield return null;
		}

        // iTween moves the camera back to the origin over 0.3 seconds, while the loop below eases
        // the size in step; multiplying by 3.33333 maps 0..0.3 seconds to 0..1 of progress.
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", new Vector3(0f, 0f, -10f), "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad.ToString()));
        elapsedTime = 0f;

        while (elapsedTime < 0.3f)
        {
            Camera.main.orthographicSize = easeInOutQuad(_zoomCameraSize, _gameCameraSize, elapsedTime * 3.33333f);
            elapsedTime += Time.deltaTime;

            yield return null;
        }

        Camera.main.orthographicSize = _gameCameraSize;

        AudioManager.GetSharedInstance().SetBgmVolume(1f);
    }

	/// <summary>
	/// Quadratic ease-in-out over progress 0..1: value is doubled, the first half accelerates and
	/// the second decelerates. For a size going from 6.67 to 2, progress 0.25 gives 6.67 -
	/// 4.67*0.5*0.25, about 6.09, and 0.5 gives the midpoint 4.335.
	/// </summary>
	private float easeInOutQuad (float start, float end, float value) {
		value /= .5f;
		end -= start;
		if (value < 1) return end * .5f * value * value + start;
		value--;
		return -end * .5f * (value * (value - 2) - 1) + start;
	}

    private IEnumerator DelayOnInterstitial()
    {
        // Waits half a second, then requests the interstitial unless ads are removed.
        yield return new WaitForSeconds(0.5f);

        if (GameDataManager.GetSharedInstance().GetIsNoAds() == false)
        {
            AdmobManager.GetSharedInstance().SetOnInterstitialAd();
        }
    }

    private void OnApplicationPause(bool pause)
    {
    }
}
