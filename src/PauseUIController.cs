/*
 * Keeps a single resume panel: SetOnSettingUI switches evolve mode off, shows the panel and binds
 * the back button to closing it, while the resume button, the back button and Awake all close it
 * through SetOffSettingUI.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when the player comes back to a paused game; resume closes it.
/// </summary>
public class PauseUIController : MonoBehaviour
{
    public static PauseUIController _sharedInstance;

    void Awake()
    {
        _sharedInstance = GetComponent<PauseUIController>();

        transform.Find("BackgroundImage/ResumeButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            SetOffSettingUI();
        });

        SetOffSettingUI();
    }

    void OnDestroy()
    {
        _sharedInstance = null;
    }

    public void SetOnSettingUI()
    {
        PlaySceneManager._sharedInstance.SetOnOffEvolveMode(false);
        gameObject.SetActive(true);
        transform.localPosition = Vector3.zero;
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(SetOffSettingUI);
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(SetOffSettingUI);
    }

    private void SetOffSettingUI()
    {
        gameObject.SetActive(false);
        // Besides being deactivated, the panel is parked 5000 units above its parent, and showing
        // it moves it back to the origin.
        transform.localPosition = new Vector3(0f, 5000f, 0f);
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(SetOffSettingUI);
    }
}
