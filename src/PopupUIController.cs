/*
 * Holds one reusable message panel and its pending actions. Each SetOnPopupUI overload stores the
 * callbacks for the buttons it shows, nulls the others, sets button labels through
 * TextLocalizationController and hands title and text to ShowPopupUI, which shows the panel and
 * hooks the back button. Every button routes through PressButton and the back button through
 * BackButtonEvent; both close via SetOffPopupUI.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shared message popup, with one button or with yes and no. Title and text arrive localized;
/// button labels arrive as localization keys. A press closes the popup before its action runs, so
/// the action may open the popup again.
/// </summary>
public class PopupUIController : MonoBehaviour
{
    public delegate void VoidCallback();

    public static PopupUIController _sharedInstance;

    public Color _unlockButtonColor = new Color(0.96f, 0.6f, 0.14f);
    public Color _defaultOkButtonColor = new Color(0.3f, 0.69f, 0.31f);

    private Text _titleText;
    private Text _scriptText;
    private Button _okButton;
    private Button _yesButton;
    private Button _noButton;
    private Color _defaultNoButtonColor;

    private VoidCallback _okAction;
    private VoidCallback _yesAction;
    private VoidCallback _noAction;

    void Awake()
    {
        _sharedInstance = GetComponent<PopupUIController>();

        _titleText = transform.Find("BackgroundImage/TitleText").GetComponent<Text>();
        _scriptText = transform.Find("BackgroundImage/ScriptText").GetComponent<Text>();

        _okButton = transform.Find("BackgroundImage/OkButton").GetComponent<Button>();
        _okButton.onClick.AddListener(() => PressButton(_okAction));

        _yesButton = transform.Find("BackgroundImage/YesButton").GetComponent<Button>();
        _yesButton.onClick.AddListener(() => PressButton(_yesAction));

        _noButton = transform.Find("BackgroundImage/NoButton").GetComponent<Button>();
        _noButton.onClick.AddListener(() => PressButton(_noAction));
        // Read from the no button's Image before any overload recolours it, so later two-button
        // popups without custom colours get the prefab's colour back.
        _defaultNoButtonColor = _noButton.GetComponent<Image>().color;

        SetOffPopupUI();
    }

    void OnDestroy()
    {
        _sharedInstance = null;
    }

    public void SetOnPopupUI(string title, string text, string okKey, VoidCallback okAction = null)
    {
        _okAction = okAction;
        // Clearing the yes and no actions keeps the back button from running a no action left over
        // from an earlier two-button popup.
        _yesAction = null;
        _noAction = null;

        _okButton.gameObject.SetActive(true);
        _yesButton.gameObject.SetActive(false);
        _noButton.gameObject.SetActive(false);
        _okButton.transform.Find("Text").GetComponent<TextLocalizationController>().SetLocalizationString(okKey);

        ShowPopupUI(title, text);
    }

    public void SetOnPopupUI(string title, string text, string yesKey, string noKey, VoidCallback yesAction, VoidCallback noAction = null)
    {
        // The short overload resets both colours to the defaults, so a custom-coloured popup never
        // passes its colours on to the next one.
        SetOnPopupUI(title, text, yesKey, noKey, yesAction, noAction, _defaultOkButtonColor, _defaultNoButtonColor);
    }

    public void SetOnPopupUI(string title, string text, string yesKey, string noKey, VoidCallback yesAction, VoidCallback noAction, Color yesColor, Color noColor)
    {
        _okAction = null;
        _yesAction = yesAction;
        _noAction = noAction;

        _okButton.gameObject.SetActive(false);
        _yesButton.gameObject.SetActive(true);
        _noButton.gameObject.SetActive(true);
        _yesButton.transform.Find("Text").GetComponent<TextLocalizationController>().SetLocalizationString(yesKey);
        _noButton.transform.Find("Text").GetComponent<TextLocalizationController>().SetLocalizationString(noKey);
        // Colours are set on every two-button show; the one-button form leaves the ok button's
        // colour untouched.
        _yesButton.GetComponent<Image>().color = yesColor;
        _noButton.GetComponent<Image>().color = noColor;

        ShowPopupUI(title, text);
    }

    private void ShowPopupUI(string title, string text)
    {
        _titleText.text = title;
        _scriptText.text = text;

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/popup");
        gameObject.SetActive(true);
        transform.localPosition = Vector3.zero;

        // Removing before setting keeps a reopen, including one from inside an action, from
        // stacking the back handler.
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
    }

    private void SetOffPopupUI()
    {
        gameObject.SetActive(false);
        transform.localPosition = new Vector3(0f, 5000f, 0f);
        // The stored actions are not cleared on close; the next SetOnPopupUI overwrites all three.
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
    }

    private void PressButton(VoidCallback action)
    {
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
        SetOffPopupUI();
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Back closes the popup the way "no" does; a one-button popup just closes.
    /// </summary>
    private void BackButtonEvent()
    {
        // As in PressButton, the popup is closed before the callback runs, so the no action can
        // open a new popup.
        VoidCallback noAction = _noAction;
        SetOffPopupUI();
        if (noAction != null)
        {
            noAction();
        }
    }
}
