/*
 * Steps through a fixed set of how-to pages. SetOnTutorial ends evolve mode, rewinds to page 0 and
 * shows the panel with the back button bound to SetOffTutorial; next advances one page, and close
 * or back hide the panel from any page and clear the first-play flag.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// How-to-play pages. Closing them on the first play ends the first play.
/// </summary>
public class TutorialUIController : MonoBehaviour
{
    public static TutorialUIController _sharedInstance;

    /// <summary>
    /// Pages run 0 to 2, each pairing a sprite index with the key Tutorial_Page_ followed by its
    /// number.
    /// </summary>
    private const int _pageCount = 3;

    private int _page = 0;
    private SpriteChangeController _pageImage;
    private TextLocalizationController _pageText;
    private Button _nextButton;

    void Awake()
    {
        _sharedInstance = GetComponent<TutorialUIController>();

        _pageImage = transform.Find("BackgroundImage/PageImage").GetComponent<SpriteChangeController>();
        _pageText = transform.Find("BackgroundImage/PageText").GetComponent<TextLocalizationController>();

        _nextButton = transform.Find("BackgroundImage/NextButton").GetComponent<Button>();
        _nextButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            // The next button is hidden on the last page, which is what keeps _page inside the
            // page range.
            _page++;
            SetPage();
        });

        transform.Find("BackgroundImage/CloseButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            SetOffTutorial();
        });

        gameObject.SetActive(false);
        transform.localPosition = new Vector3(0f, 5000f, 0f);
    }

    void OnDestroy()
    {
        _sharedInstance = null;
    }

    public void SetOnTutorial()
    {
        PlaySceneManager._sharedInstance.SetOnOffEvolveMode(false);
        _page = 0;
        SetPage();

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/popup");
        gameObject.SetActive(true);
        transform.localPosition = Vector3.zero;
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(SetOffTutorial);
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(SetOffTutorial);
    }

    private void SetPage()
    {
        _pageImage.SetSprite(_page);
        _pageText.SetLocalizationString("Tutorial_Page_" + _page);
        // Shown while _page < 2: visible on pages 0 and 1, hidden on page 2, leaving close as the
        // way out.
        _nextButton.gameObject.SetActive(_page < _pageCount - 1);
    }

    private void SetOffTutorial()
    {
        gameObject.SetActive(false);
        transform.localPosition = new Vector3(0f, 5000f, 0f);
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(SetOffTutorial);

        // Once cleared, GetIsFirstPlay is false, so DelayStartPopup in PlaySceneUIController won't
        // open the tutorial on later starts.
        if (GameDataManager.GetSharedInstance().GetIsFirstPlay())
        {
            GameDataManager.GetSharedInstance().SetIsFirstPlay(false);
        }
    }
}
