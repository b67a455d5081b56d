/*
 * Runs the new-version popup: Awake wires the two buttons and hides the panel, SetOnPopupUI shows
 * it and hooks the back button to closing it, and every way out goes through SetOffPopupUI, which
 * also unhooks that handler.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Announces a new version in the store: update opens the store page, later closes.
/// </summary>
public class NewUpdatePopupUIController : MonoBehaviour
{
    public static NewUpdatePopupUIController _sharedInstance;

    void Awake()
    {
        _sharedInstance = GetComponent<NewUpdatePopupUIController>();

        transform.Find("BackgroundImage/UpdateButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            // The app's own Application.identifier is appended to the store URI, so the page
            // opened is this app's listing; the popup then closes whichever way the store call
            // goes.
            Application.OpenURL("market://details?id=" + Application.identifier);
            SetOffPopupUI();
        });

        transform.Find("BackgroundImage/LaterButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            SetOffPopupUI();
        });

        SetOffPopupUI();
    }

    void OnDestroy()
    {
        _sharedInstance = null;
    }

    public void SetOnPopupUI()
    {
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/popup");
        gameObject.SetActive(true);
        transform.localPosition = Vector3.zero;
        // Removing before setting keeps a second open from stacking the same close handler.
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(SetOffPopupUI);
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(SetOffPopupUI);
    }

    private void SetOffPopupUI()
    {
        gameObject.SetActive(false);
        transform.localPosition = new Vector3(0f, 5000f, 0f);
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(SetOffPopupUI);
    }
}
