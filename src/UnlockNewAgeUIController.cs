/*
 * Shows a popup that names the next age. Awake wires the OK button and starts the popup hidden,
 * and SetOnUI fills in the sprite and localized text, shows the popup and registers SetOffUI as
 * the Android back action. Either the OK button or the back action hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Announces the age after the one whose top building was just built.
/// </summary>
public class UnlockNewAgeUIController : MonoBehaviour
{
    public static UnlockNewAgeUIController _sharedInstance;

    private Text _scriptText;
    private SpriteChangeController _ageImage;

    void Awake()
    {
        // The instance is set in Awake and cleared in OnDestroy, so it is null before this object
        // wakes and after it is destroyed.
        _sharedInstance = GetComponent<UnlockNewAgeUIController>();

        _scriptText = transform.Find("BackgroundImage/ScriptText").GetComponent<Text>();
        _ageImage = transform.Find("BackgroundImage/AgeImage").GetComponent<SpriteChangeController>();
        transform.Find("BackgroundImage/OkButton").GetComponent<Button>().onClick.AddListener(() =>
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

    public void SetOnUI(int currentAge)
    {
        // Example: currentAge 2 shows sprite 3, and the name under key Age_3 replaces the '*' in
        // Unlock_Text.
        int newAge = currentAge + 1;
        _ageImage.SetSprite(newAge);
        _scriptText.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Unlock_Text").Replace("*", LocalizationManager.GetSharedInstance().GetLocalizedString("Age_" + newAge));

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/popup");
        gameObject.SetActive(true);
        transform.localPosition = Vector3.zero;
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(SetOffUI);
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(SetOffUI);
    }

    public bool GetIsOpened()
    {
        return gameObject.activeSelf;
    }

    private void SetOffUI()
    {
        gameObject.SetActive(false);
        // The popup is moved far off screen as well as deactivated; SetOnUI puts it back at the
        // centre.
        transform.localPosition = new Vector3(0f, 5000f, 0f);
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(SetOffUI);
    }
}
