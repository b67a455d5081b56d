using UnityEngine;
using UnityEngine.SocialPlatforms;

#if UNITY_IOS || UNITY_ANDROID
using UnityEngine.SocialPlatforms.GameCenter;
#endif

using UnityEngine.UI;
using UnityEngine.Purchasing;

using WebProtocol;

public class SettingUIController : MonoBehaviour 
{
	public static SettingUIController _sharedInstance = null;

	private Button _sfxButton = null;
	private Button _bgmButton = null;
    private Button _languageButton = null;
	private Button _helpButton = null;
	private Button _closeButton = null;
	private Button _restoreButton = null;
	private Button _achievementButton = null;
	private Button _swipeButton = null;
	private Button _directionalButton = null;
	private RectTransform _swipeButtonSelected = null;
	private RectTransform _directionalButtonSelected = null;

	private Text _versionText = null;

	void Awake()
	{
		_sharedInstance = GetComponent<SettingUIController> ();

		_versionText = transform.Find ("BackgroundImage/Text_Ver").GetComponent<Text> ();
		_versionText.text = "AGE OF 2048 Ver " + Application.version;

		_sfxButton = transform.Find ("BackgroundImage/SFX_Button").GetComponent<Button> ();
		_bgmButton = transform.Find ("BackgroundImage/Sound_Button").GetComponent<Button> ();
		_sfxButton.transform.Find ("Image").GetComponent<SpriteChangeController> ().SetSprite (AudioManager.GetSharedInstance ().IsSfxMute () ? 1 : 0, true);
		_bgmButton.transform.Find ("Image").GetComponent<SpriteChangeController> ().SetSprite (AudioManager.GetSharedInstance ().IsBgmMute () ? 1 : 0, true);
		_languageButton = transform.Find ("BackgroundImage/Language_Button").GetComponent<Button> ();
		_helpButton = transform.Find ("BackgroundImage/Help_Button").GetComponent<Button> ();
		_closeButton = transform.Find ("BackgroundImage/CloseButton").GetComponent<Button> ();
		_restoreButton = transform.Find ("BackgroundImage/Apple_RestoreButton").GetComponent<Button> ();
		_achievementButton = transform.Find ("BackgroundImage/Android_Achievement").GetComponent<Button> ();
		_swipeButton = transform.Find ("BackgroundImage/Button_SwipeType").GetComponent<Button> ();
		_swipeButtonSelected = transform.Find ("BackgroundImage/Button_SwipeType/Selected").GetComponent<RectTransform> ();
		_directionalButton = transform.Find ("BackgroundImage/Button_ButtonType").GetComponent<Button> ();
		_directionalButtonSelected = transform.Find ("BackgroundImage/Button_ButtonType/Selected").GetComponent<RectTransform> ();

		_sfxButton.onClick.AddListener( () =>
        {
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button", 1.0f);
			AudioManager.GetSharedInstance().SetSfxMute(!AudioManager.GetSharedInstance().IsSfxMute());
			_sfxButton.transform.Find("Image").GetComponent<SpriteChangeController>().SetSprite(AudioManager.GetSharedInstance().IsSfxMute() ? 1 : 0, true);
			_sfxButton.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.GetSharedInstance().GetLocalizedString(AudioManager.GetSharedInstance().IsSfxMute() ? "Setting_Sfx_On" : "Setting_Sfx_Off"); 

		});
        
        _bgmButton.onClick.AddListener(() =>
        {
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button", 1.0f);
			AudioManager.GetSharedInstance().SetMute(!AudioManager.GetSharedInstance().IsBgmMute());
			_bgmButton.transform.Find("Image").GetComponent<SpriteChangeController>().SetSprite(AudioManager.GetSharedInstance().IsBgmMute() ? 1 : 0, true);
			_bgmButton.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.GetSharedInstance().GetLocalizedString(AudioManager.GetSharedInstance().IsBgmMute() ? "Setting_Bgn_On" : "Setting_Bgn_Off");
        });

        _languageButton.onClick.AddListener(() =>
        {
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button", 1.0f);
            LanguageSettingUIController._sharedInstance.SetOnUI();
        });

		_helpButton.onClick.AddListener(() =>
        {
            CloseUI();

			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button", 1.0f);
			TutorialUIController._sharedInstance.SetOnTutorial();
        });

		_closeButton.onClick.AddListener(() =>
        {
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button", 1.0f);
            CloseUI();
        });

		_restoreButton.onClick.AddListener (() => {
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button", 1.0f);

			LoadingUIController._sharedInstance.SetOnOffLoadingUI(true);
			UnityInAppPurchaseManager.GetSharedInstance().ProcessAppleRestore();
		});

		_achievementButton.onClick.AddListener (() => {
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button", 1.0f);
			if (Social.localUser.authenticated) {
				Social.ShowAchievementsUI ();
			} else {
				Social.localUser.Authenticate ((bool success) => {
					if (success) {
						Social.ShowAchievementsUI ();
					}
				});
			}
		});
			
		_swipeButton.onClick.AddListener (() => {
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button", 1.0f);
			_swipeButtonSelected.gameObject.SetActive (true);
			_directionalButtonSelected.gameObject.SetActive (false);
			PlaySceneManager._sharedInstance.SetOnOffInput(true);
			ControllerManager._sharedInstance.SetVisible (false);
			GameDataManager.GetSharedInstance ().SetController ((int)CONTROLLER.SWIPE);
		});

		_directionalButton.onClick.AddListener (() => {
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button", 1.0f);
			_swipeButtonSelected.gameObject.SetActive (false);
			_directionalButtonSelected.gameObject.SetActive (true);
			PlaySceneManager._sharedInstance.SetOnOffInput(false);
			ControllerManager._sharedInstance.SetVisible (true);
			GameDataManager.GetSharedInstance ().SetController ((int)CONTROLLER.DIRECTIONAL);
		});

		if (Application.platform != RuntimePlatform.IPhonePlayer)
		{
			_restoreButton.gameObject.SetActive (false);
			_achievementButton.gameObject.SetActive (true);
		}
    }

	void OnDestroy()
	{
		_sharedInstance = null;
	}

	// Use this for initialization
	void Start ()
	{
        gameObject.SetActive(false);

		transform.localPosition = new Vector3 (0f, 5000f, 0f);
	}

    public void SetOnSettingUI()
    {
	    _languageButton.transform.Find ("Text").GetComponent<TextLocalizationController> ().SetLocalizationString (Constants._languageStringKey[LocalizationManager.GetSharedInstance()._localIndex]);

		GetComponent<SpriteChangeController> ().SetSprite (GameDataManager.GetSharedInstance ()._playerStat._selectedAgeIndex, false);
		PlaySceneManager._sharedInstance.SetOnOffEvolveMode (false);
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/popup", 1.0f);

        gameObject.SetActive(true);
        transform.localPosition = Vector3.zero;

		if (GameDataManager.GetSharedInstance ().GetController () == (int)CONTROLLER.SWIPE) {
			_swipeButtonSelected.gameObject.SetActive (true);
			_directionalButtonSelected.gameObject.SetActive (false);
		} else if (GameDataManager.GetSharedInstance ().GetController () == (int)CONTROLLER.DIRECTIONAL) {
			_swipeButtonSelected.gameObject.SetActive (false);
			_directionalButtonSelected.gameObject.SetActive (true);
		}

		AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
    }

    void CloseUI()
    {
        gameObject.SetActive(false);
        transform.localPosition = new Vector3(0f, 5000f, 0f);

		AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
    }

	private void BackButtonEvent()
	{
		CloseUI();
	}
}
