using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One button per language of Constants._languageStringKey. A choice loads that language's texts;
/// every localized label then shows itself again in it.
/// </summary>
public class LanguageSettingUIController : MonoBehaviour
{
    public static LanguageSettingUIController _sharedInstance;

    void Awake()
    {
        _sharedInstance = GetComponent<LanguageSettingUIController>();

        for (int i = 0; i < Constants._languageStringKey.Length; i++)
        {
            AddLanguageButtonListener(transform.Find("BackgroundImage/LanguageButton" + i).GetComponent<Button>(), i);
        }

        transform.Find("BackgroundImage/CloseButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            SetOffUI();
        });

        SetOffUI();
    }

    void OnDestroy()
    {
        _sharedInstance = null;
    }

    private void AddLanguageButtonListener(Button button, int index)
    {
        button.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            LocalizationManager.GetSharedInstance().LoadScript(index);

            // The settings' language button names the chosen language.
            SettingUIController._sharedInstance.transform.Find("BackgroundImage/Language_Button/Text").GetComponent<TextLocalizationController>().SetLocalizationString(Constants._languageStringKey[index]);
            SetOffUI();
        });
    }

    public void SetOnUI()
    {
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/popup");
        gameObject.SetActive(true);
        transform.localPosition = Vector3.zero;
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(SetOffUI);
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(SetOffUI);
    }

    private void SetOffUI()
    {
        gameObject.SetActive(false);
        transform.localPosition = new Vector3(0f, 5000f, 0f);
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(SetOffUI);
    }
}
