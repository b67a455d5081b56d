/*
 * Offers two ways out when the board is stuck: restart rebuilds the board for the current play age
 * and resets the score, and sort rearranges the buildings, at once for no-ads players or after a
 * rewarded video. SetOnUI shows the panel, optionally without the sort button, and enlarges the
 * banner for players with ads; SetOffUI undoes both and unhooks the back button. Each button
 * closes the panel before acting.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when no building can move: restart in the same age, or, once per player, sort the board
/// after a rewarded video.
/// </summary>
public class NoMoreMoveUIController : MonoBehaviour
{
    public static NoMoreMoveUIController _sharedInstance;

    private Button _sortButton;

    void Awake()
    {
        _sharedInstance = GetComponent<NoMoreMoveUIController>();

        transform.Find("BackgroundImage/RestartButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            SetOffUI();

            // The age comes from GetPlayAgeIndex, so the restart stays in whatever age that
            // reports; board, game state and score are reset in that order.
            PlayBoardController._sharedInstance.RegenerateBoard(PlaySceneUIController._sharedInstance.GetPlayAgeIndex());
            PlaySceneManager._sharedInstance.RegenerateGame();
            PlaySceneUIController._sharedInstance.SetScore(0);
        });

        _sortButton = transform.Find("BackgroundImage/SortButton").GetComponent<Button>();
        _sortButton.onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");
            SetOffUI();

            if (GameDataManager.GetSharedInstance().GetIsNoAds())
            {
                SortBuilding();
                return;
            }

            LoadingUIController._sharedInstance.SetOnOffLoadingUI(true);
            // Of the three callbacks only the first sorts; the first two push the next
            // interstitial back by 30 and hide the loading screen, and the third hides it and
            // shows the ads popup with a single button labelled by the Pop_Restart_Yes key.
            AdmobManager.GetSharedInstance().ShowVideoAds(() =>
            {
                SortBuilding();
                AdmobManager.GetSharedInstance().DelayInterstitial(30f);
                LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
            }, () =>
            {
                AdmobManager.GetSharedInstance().DelayInterstitial(30f);
                LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
            }, () =>
            {
                LoadingUIController._sharedInstance.SetOnOffLoadingUI(false);
                PopupUIController._sharedInstance.SetOnPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Ads_Title"),
                    LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Ads_Text"), "Pop_Restart_Yes");
            });
        });

        // Awake hides the panel directly rather than through SetOffUI, so loading touches neither
        // the banner nor the back button.
        gameObject.SetActive(false);
        transform.localPosition = new Vector3(0f, 5000f, 0f);
    }

    void OnDestroy()
    {
        _sharedInstance = null;
    }

    public void SetOnUI(bool isAdViewSort)
    {
        // A true isAdViewSort hides the sort button, leaving restart as the only choice.
        _sortButton.gameObject.SetActive(!isAdViewSort);
        if (GameDataManager.GetSharedInstance().GetIsNoAds() == false)
            AdmobManager.GetSharedInstance().SetOnOffBiggerBannerView(true);

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/popup");
        gameObject.SetActive(true);
        transform.localPosition = Vector3.zero;
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(SetOffUI);
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(SetOffUI);
    }

    private void SetOffUI()
    {
        if (GameDataManager.GetSharedInstance().GetIsNoAds() == false)
            AdmobManager.GetSharedInstance().SetOnOffBiggerBannerView(false);
        gameObject.SetActive(false);
        transform.localPosition = new Vector3(0f, 5000f, 0f);
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(SetOffUI);
    }

    private void SortBuilding()
    {
        PlayBoardController._sharedInstance.SortBuilding();
        PlaySceneManager._sharedInstance.SetOnSortUI();
    }
}
