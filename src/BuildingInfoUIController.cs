/*
 * Builds and shows a horizontally scrolling list of the building tiers for one age, marking which
 * tiers the player has unlocked. Awake caches child UI parts and a template item, "Building0".
 * Start picks the age, fills the list with SetAgeBuildingState, then hides the panel.
 * SetOnOffUI(true) refreshes the counters and age title and registers the Android back-button
 * handler. SetOnOffUI(false) parks the panel, destroys every cloned item and unregisters the
 * handler. The age choice is the same in Start and SetOnOffUI: the special-ad flag wins over the
 * China-ad flag, which wins over the player's selected age.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingInfoUIController : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this object wakes and after it
    /// is destroyed.
    /// </summary>
    public static BuildingInfoUIController _sharedInstance;

    Text _currentUnlockedBuildingCountText;

    Text _currentAgeBuildingCountText;

    ScrollRect _scrollRect;

    /// <summary>
    /// Template list item. It is reused as item 0 and cloned for the others, and it is never
    /// destroyed when the panel closes.
    /// </summary>
    GameObject _baseBuildingItem;

    Button _closeButton;

    Image _ageNameBackImage;

    Text _ageNameText;

    private void Awake() {
        _sharedInstance = GetComponent<BuildingInfoUIController>();

        _currentUnlockedBuildingCountText = transform.Find("CurrentBuildingText").GetComponent<Text>();
        _currentAgeBuildingCountText = transform.Find("TotalBuildingCountText").GetComponent<Text>();
        _scrollRect = transform.Find("Scroll View").GetComponent<ScrollRect>();
        // The template is looked up by name under the scroll content, so renaming it breaks both
        // this lookup and the cleanup, which matches on "Building".
        _baseBuildingItem = _scrollRect.content.Find("Building0").gameObject;

        _closeButton = transform.Find("CloseButton").GetComponent<Button>();
        _ageNameBackImage = transform.Find("AgeName/Image").GetComponent<Image>();
        _ageNameText = transform.Find("AgeName/Text").GetComponent<Text>();
    }

    void Start() {
        _closeButton.onClick.AddListener(() => {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            SetOnOffUI(false);
        });

        int ageIndex;
        // Special-ad play maps to age 6 and China-ad play to age 7. When both flags are set, age 6
        // is used because it is checked first.
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay()) {
            ageIndex = 6;
        } else if (GameDataManager.GetSharedInstance().GetChinaAdPlay()) {
            ageIndex = 7;
        } else {
            ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;
        }

        SetAgeBuildingState(ageIndex);

        SetOnOffUI(false);
    }

    #region Controller
    /// <summary>
    /// The on path refreshes the header text but does not rebuild the list items.
    /// </summary>
    public void SetOnOffUI(bool isOn) {
        if (isOn) {
            // Turns evolve mode off before the panel appears.
            PlaySceneManager._sharedInstance.SetOnOffEvolveMode(false);

            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/popup");

            gameObject.SetActive(true);

            // Opening resets the position that closing moved off-screen.
            transform.localPosition = Vector3.zero;

            int ageIndex;
            if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay()) {
                ageIndex = 6;
            } else if (GameDataManager.GetSharedInstance().GetChinaAdPlay()) {
                ageIndex = 7;
                Debug.Log("광고보고 하기");

            } else {
                ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;
            }

            // Shows a one-based count. For example, an unlock index of 3 in age 0 shows "4" next
            // to "/ 9".
            _currentUnlockedBuildingCountText.text = (GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] + 1).ToString();
            _currentAgeBuildingCountText.text = "/ " + Constants._ageBuildingCount[ageIndex].ToString();
            _ageNameText.GetComponent<TextLocalizationController>().SetLocalizationString("Age_" + ageIndex);
            // Sizes the title backing to the localized text width plus 54 px of padding, keeping
            // its current height.
            _ageNameBackImage.rectTransform.sizeDelta = new Vector2(_ageNameText.preferredWidth + 54, _ageNameBackImage.rectTransform.sizeDelta.y);

            AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
        } else {
            gameObject.SetActive(false);

            // Besides deactivating the panel, also moves it 5000 units up.
            transform.localPosition = new Vector3(0, 5000, 0);

            // Walks the children from last to first and destroys each one whose name contains
            // "Building", except the template. Clones get names like "Building0(Clone)", so they
            // match.
            for (var i = _scrollRect.content.childCount - 1; i >= 0; i--) {
                if (_scrollRect.content.GetChild(i).name.Contains("Building") && _scrollRect.content.GetChild(i).gameObject != _baseBuildingItem) {
                    Destroy(_scrollRect.content.GetChild(i).gameObject);
                }
            }

            AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
        }
    }
    #endregion

    #region UI
    /// <summary>
    /// Lays out one item per building of the age, each 230 px to the right of the previous one,
    /// starting at the template's position. Item i is drawn as level i+1, and it is unlocked when i
    /// is at most the age's unlock index. For example, with unlock index 3, items 0–3 (levels 1–4)
    /// are unlocked and the rest are shown locked.
    /// </summary>
    public void SetAgeBuildingState(int ageIndex) {
        for (var i = 0; i < Constants._ageBuildingCount[ageIndex]; i++) {
            GameObject go;
            if (i == 0) {
                go = _baseBuildingItem;
            } else {
                go = Instantiate(_baseBuildingItem);
            }
            // Clones are created with no parent, so they are re-parented under the template's
            // parent and given unit scale before being positioned.
            go.transform.SetParent(_baseBuildingItem.transform.parent);
            go.transform.localScale = Vector3.one;
            go.GetComponent<RectTransform>().anchoredPosition = _baseBuildingItem.GetComponent<RectTransform>().anchoredPosition + new Vector2(i * 230, 0);

            //해금 비해금 설정
            if (i > GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex]) {
                SetBuildingInfo(go, ageIndex, i + 1, false);
            } else {
                SetBuildingInfo(go, ageIndex, i + 1, true);
            }
        }

        // Sets the content width to the template x plus 230·(count − 0.5). For age 0 with 9 items,
        // that is x + 1955, so the scroll ends half an item past the last item's x.
        _scrollRect.content.sizeDelta = new Vector2(_baseBuildingItem.GetComponent<RectTransform>().anchoredPosition.x + 230 * (Constants._ageBuildingCount[ageIndex] - 0.5f), _scrollRect.content.sizeDelta.y);
    }
    #endregion

    #region SetBuilding
    /// <summary>
    /// Fills one item. It enables only the image for the given age, sets the tier sprite (sprite 0
    /// when locked), and writes the tile value and localized level label.
    /// </summary>
    void SetBuildingInfo(GameObject building, int ageIndex, int level, bool isUnlock) {
        // Every item holds one image per age. All except the current age's image are hidden.
        for (var i = 0; i < Constants._ageCount; i++) {
            building.transform.Find("Age" + i + "_Building").GetComponent<Image>().enabled = (i == ageIndex);
        }

        // For age 5 at level 21 when unlocked, a particle effect is spawned under the item instead
        // of changing the sprite. Every other case just sets the sprite.
        if (ageIndex == 5) {
            if(level == 21) {
                if (isUnlock) {
                    GameObject go = Instantiate(Resources.Load("Prefabs/Effects/SpaceAge_Tear_UI")) as GameObject;
                    go.name = "Blackhole";
                    go.transform.SetParent(building.transform);
                    go.transform.localScale = new Vector3(100, 100, 100);
                    go.transform.localPosition = new Vector3(0, 46, 0);
                    go.GetComponent<ParticleSystem>().Play();
                } else {
                    building.transform.Find("Age" + ageIndex + "_Building").GetComponent<SpriteChangeController>().SetSprite((isUnlock ? level : 0), true);
                }
            } else {
                building.transform.Find("Age" + ageIndex + "_Building").GetComponent<SpriteChangeController>().SetSprite((isUnlock ? level : 0), true);
            }
        } else {
            building.transform.Find("Age" + ageIndex + "_Building").GetComponent<SpriteChangeController>().SetSprite((isUnlock ? level : 0), true);
        }

        // The tile value is 2 to the power of the level, so level 1 shows 2 and level 11 shows
        // 2048.
        building.transform.Find("NumberText").GetComponent<Text>().text = ((int)Mathf.Pow(2, level)).ToString();
        // Substitutes the level number for "*" in the localized "List_Level" string.
        building.transform.Find("LevelText").GetComponent<TextLocalizationController>().SetLocalizationStringWithReplace("List_Level", "*", level.ToString());
    }
    #endregion

    #region BackButtonEvent
    /// <summary>
    /// Registered with the Android back-button manager while the panel is open, and closes it the
    /// same way the close button does.
    /// </summary>
    void BackButtonEvent() {
        SetOnOffUI(false);
    }
    #endregion

    private void OnDestroy() {
        _sharedInstance = null;
    }
}
