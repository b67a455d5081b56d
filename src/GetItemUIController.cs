using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player how many of an item they just received.
/// </summary>
public class GetItemUIController : MonoBehaviour
{
    public static GetItemUIController _sharedInstance;

    // By ItemType: Undo, LevelUp, Clear.
    private readonly string[] _itemNameKey = { "Main_Undo", "Main_Wand", "Main_Cleaner" };
    private readonly int[] _itemIconIndex = { 0, 2, 1 };

    private SpriteChangeController _iconImage;
    private Text _scriptText;

    void Awake()
    {
        _sharedInstance = GetComponent<GetItemUIController>();

        _iconImage = transform.Find("BackgroundImage/IconImage").GetComponent<SpriteChangeController>();
        _scriptText = transform.Find("BackgroundImage/ScriptText").GetComponent<Text>();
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

    public void SetOnUI(PlaySceneUIController.ItemType itemType, int count)
    {
        _iconImage.SetSprite(_itemIconIndex[(int)itemType]);
        _scriptText.text = LocalizationManager.GetSharedInstance().GetLocalizedString("Next_Text").Replace("*", LocalizationManager.GetSharedInstance().GetLocalizedString(_itemNameKey[(int)itemType])).Replace("@", count.ToString());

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
