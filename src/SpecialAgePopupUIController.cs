using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The special ages, Egypt (age 6) and China (age 7); each button opens that age's mission popup.
/// </summary>
public class SpecialAgePopupUIController : MonoBehaviour
{
    public static SpecialAgePopupUIController _sharedInstance;

    void Awake()
    {
        _sharedInstance = GetComponent<SpecialAgePopupUIController>();

        transform.Find("EgyptButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            SetOnMissionPopup(6);
        });

        transform.Find("ChinaButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            SetOnMissionPopup(7);
        });

        transform.Find("BackButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            PlaySceneUIController._sharedInstance.SetOnOffSpecialAgeSelectUI(false);
        });
    }

    /// <summary>
    /// The mission popups do not hide themselves at start, so they are hidden here once every popup has run
    /// its Awake.
    /// </summary>
    void Start()
    {
        EgyptMissionPopupUIController._sharedInstance.SetVisiblePopUp(false);
        ChinaMissionPopupUIController._sharedInstance.SetVisiblePopUp(false);
        SetVisiblePopUp(false);
    }

    void OnDestroy()
    {
        _sharedInstance = null;
    }

    public void SetVisiblePopUp(bool isVisible)
    {
        gameObject.SetActive(isVisible);
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
        if (isVisible)
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/popup");
            transform.localPosition = Vector3.zero;
            AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
        }
        else
        {
            transform.localPosition = new Vector3(0f, 5000f, 0f);
        }
    }

    /// <summary>
    /// Swaps this popup for the mission popup of age 6 or 7; back still closes both.
    /// </summary>
    public void SetOnMissionPopup(int ageIndex)
    {
        gameObject.SetActive(false);
        if (ageIndex == 6)
        {
            EgyptMissionPopupUIController._sharedInstance.SetVisiblePopUp(true);
            EgyptMissionPopupUIController._sharedInstance.SetOnSettingUI();
        }
        else
        {
            ChinaMissionPopupUIController._sharedInstance.SetVisiblePopUp(true);
            ChinaMissionPopupUIController._sharedInstance.SetOnSettingUI();
        }
    }

    private void BackButtonEvent()
    {
        PlaySceneUIController._sharedInstance.SetOnOffSpecialAgeSelectUI(false);
    }
}
