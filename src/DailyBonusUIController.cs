/*
 * Shows the daily bonus popup. Each time the popup opens, it grants one step of a five-step reward
 * cycle. While the Egypt age is locked, it also advances a three-day counter toward an Egypt age
 * mission. CheckIsDailyBonus works out from a stored day whether a bonus is due, and records today
 * when it is, so SetOnOff(true) is meant to follow a true result. Rewards and counters persist
 * through PlayerPrefs and GameDataManager. The confirm button pushes the new item totals to the
 * play scene UI and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DailyBonusUIController : MonoBehaviour {

    /// <summary>
    /// Static handle set in Awake and cleared in OnDestroy, so it is null before this object wakes
    /// and after it is destroyed.
    /// </summary>
    public static DailyBonusUIController _sharedInstance;

    private Button _okButton;
    private Text _scriptText;
    private Image _itemIconImage;

    void Awake ()
    {
        _sharedInstance = GetComponent<DailyBonusUIController>();

        // The child paths are fixed. If one is renamed in the prefab, Find returns null and the
        // GetComponent call throws.
        _okButton = transform.Find("BackgroundImage/ConfirmButton").GetComponent<Button>();
        _itemIconImage = transform.Find("BackgroundImage/IconImage").GetComponent<Image>();
        _scriptText = transform.Find("BackgroundImage/ScriptText").GetComponent<Text>();

        _okButton.onClick.AddListener(()=>{
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/UI_Button");
            // Counts are read back from the player stats here, after SetOnOff has already added
            // this bonus, so the play scene shows the updated totals.
            PlaySceneUIController._sharedInstance.SetItemCount(PlaySceneUIController.ItemType.Undo, GameDataManager.GetSharedInstance()._playerStat._rewindItemCount);
            PlaySceneUIController._sharedInstance.SetItemCount(PlaySceneUIController.ItemType.LevelUp, GameDataManager.GetSharedInstance()._playerStat._levelUpItemCount);
            PlaySceneUIController._sharedInstance.SetItemCount(PlaySceneUIController.ItemType.Clear, GameDataManager.GetSharedInstance()._playerStat._clearItemCount);
            this.SetOnOff(false);
            AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
        });
    }

    void Start ()
    {
        // Hides the popup on the first frame. Awake has already wired the button, so opening it
        // later needs no further setup.
        SetOnOff(false);
    }

    /// <summary>
    /// Returns true when today is at least one day after the stored bonus day, and stores today as
    /// the new bonus day in that case. With nothing stored, the last bonus is taken as two days
    /// ago, so a first run qualifies. Example: stored day D gives a next bonus day of D+1, so the
    /// result is false on day D and true on D+1 or later.
    /// </summary>
    public bool CheckIsDailyBonus()
    {
        string savedDateTime = PlayerPrefs.GetString("DailyBonusTime", string.Empty);
        DateTime savedDT;

        if(savedDateTime == string.Empty)
            savedDT = DateTime.Today.AddDays(-2);
        else
            savedDT = DateTime.Parse(savedDateTime);

        DateTime nextBonusDay = savedDT.AddDays(1);

        if(DateTime.Compare(DateTime.Today, nextBonusDay) != -1)
        {
            // DateTime.Today is midnight, so the stored time is always 00:00:00 and only the date
            // part matters when it is parsed back.
            string saveString = DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss");
            PlayerPrefs.SetString("DailyBonusTime", saveString);
            return true;
        }

        return false;
    }

    public void SetOnOff(bool isOn)
    {
        if (isOn)
        {
            PlaySceneManager._sharedInstance.SetOnOffEvolveMode(false);
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/popup");
            gameObject.SetActive(true);
            transform.localPosition = Vector3.zero;

            // DailyBonusCount holds how many steps of the cycle are done. A count of 0 gives 3
            // undo items, 1 gives 2 clear items, 2 gives 2 level-up items and 3 gives 4 clear
            // items. A count of 4 or any larger value gives 4 level-up items and resets the count
            // to 0, so the cycle repeats every five bonuses.
            int dailyBonusCount = PlayerPrefs.GetInt("DailyBonusCount", 0);
            if (dailyBonusCount + 1 == 1)
            {
                GameDataManager.GetSharedInstance()._playerStat._rewindItemCount += 3;
                GameDataManager.GetSharedInstance().SaveData(true);

                PlayerPrefs.SetInt("DailyBonusCount", dailyBonusCount + 1);
                _itemIconImage.GetComponent<SpriteChangeController>().SetSprite(0);
                // Next_Text uses * for the item name and @ for the amount. The amount written here
                // must match the value added above.
                _scriptText.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Next_Text").Replace("*", LocalizationManager.GetSharedInstance().GetLocalizedString("Main_Undo")).Replace("@", "3");
            }
            else if (dailyBonusCount + 1 == 2)
            {
                GameDataManager.GetSharedInstance()._playerStat._clearItemCount += 2;
                GameDataManager.GetSharedInstance().SaveData(true);

                PlayerPrefs.SetInt("DailyBonusCount", dailyBonusCount + 1);
                _itemIconImage.GetComponent<SpriteChangeController>().SetSprite(1);
                _scriptText.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Next_Text").Replace("*", LocalizationManager.GetSharedInstance().GetLocalizedString("Main_Cleaner")).Replace("@", "2");
            }
            else if (dailyBonusCount + 1 == 3)
            {
                GameDataManager.GetSharedInstance()._playerStat._levelUpItemCount += 2;
                GameDataManager.GetSharedInstance().SaveData(true);

                PlayerPrefs.SetInt("DailyBonusCount", dailyBonusCount + 1);
                _itemIconImage.GetComponent<SpriteChangeController>().SetSprite(2);
                _scriptText.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Next_Text").Replace("*", LocalizationManager.GetSharedInstance().GetLocalizedString("Main_Wand")).Replace("@", "2");
            }
            else if (dailyBonusCount + 1 == 4)
            {
                GameDataManager.GetSharedInstance()._playerStat._clearItemCount += 4;
                GameDataManager.GetSharedInstance().SaveData(true);

                PlayerPrefs.SetInt("DailyBonusCount", dailyBonusCount + 1);
                _itemIconImage.GetComponent<SpriteChangeController>().SetSprite(1);
                _scriptText.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Next_Text").Replace("*", LocalizationManager.GetSharedInstance().GetLocalizedString("Main_Cleaner")).Replace("@", "4");
            }
            else
            {
                PlayerPrefs.SetInt("DailyBonusCount", 0);
                GameDataManager.GetSharedInstance()._playerStat._levelUpItemCount += 4;
                GameDataManager.GetSharedInstance().SaveData(true);

                _itemIconImage.GetComponent<SpriteChangeController>().SetSprite(2);
                _scriptText.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Next_Text").Replace("*", LocalizationManager.GetSharedInstance().GetLocalizedString("Main_Wand")).Replace("@", "4");
            }

            // Index 6 is the age that the Egypt mission popup unlocks. The day counter only
            // advances while that age is still locked.
            if (!GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[6])
            {
                int egyptMissionCount = PlayerPrefs.GetInt("EgyptMission3Count", 0);

                // Each bonus adds one to the count, up to three, and the third marks mission 3
                // cleared. At three or above no branch matches and the count stays where it is.
                if(egyptMissionCount + 1 == 1)
                {
                    PlayerPrefs.SetInt("EgyptMission3Count", egyptMissionCount + 1);
                    Debug.Log("EgpytMission3 Day1");
                }
                else if(egyptMissionCount + 1 == 2)
                {
                    PlayerPrefs.SetInt("EgyptMission3Count", egyptMissionCount + 1);
                    Debug.Log("EgpytMission3 Day2");
                }
                else if(egyptMissionCount + 1 == 3)
                {
                    PlayerPrefs.SetInt("EgyptMission3Count", egyptMissionCount + 1);
                    GameDataManager.GetSharedInstance().SetEgyptMission3Clear(1);
                    Debug.Log("EgpytMission3 Day3");
                }
            }

            // Registered while the popup is open and removed again by the confirm button.
            AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
        }
        else
        {
            this.gameObject.SetActive(false);
            // Besides being deactivated, the popup is moved far off screen. Opening it resets it
            // to the local origin.
            transform.localPosition = new Vector3(0f, 5000f, 0f);
        }
    }

    void BackButtonEvent()
    {
        // A back press closes nothing here; the handler only registers itself again with the
        // back-button manager.
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
    }

    void OnDestroy() {
        _sharedInstance = null;
    }

}
