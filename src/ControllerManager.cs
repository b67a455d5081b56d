/*
 * Provides an on-screen directional pad as an alternative to the play scene's normal input.
 * SetVisible toggles the pad and switches PlaySceneManager input off while the pad is shown and
 * back on when it is hidden. Each press method sends one swipe direction to PlaySceneManager and
 * sets that button's image to full opacity. Because the images come from serialized fields, they
 * must be assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllerManager : MonoBehaviour {

    public static ControllerManager _sharedInstance;

    /// <summary>
    /// Mirrors the last value passed to SetVisible, and is read by GetControllerVisible.
    /// </summary>
    private bool _isControllerOn;

    RectTransform _controllerPosition;

    [SerializeField]
    Image _backgroundImage;

    [SerializeField]
    Image _arrowImage;

    [SerializeField]
    Image _upperButtonImage;

    [SerializeField]
    Image _LowerButtonImage;

    [SerializeField]
    Image _rightButtonImage;

    [SerializeField]
    Image _leftButtonImage;

    [SerializeField]
    GameObject _virtualPad;

    private void Awake() {
        _sharedInstance = GetComponent<ControllerManager>();
    }

    private void OnDestroy() {
        _sharedInstance = null;
    }

    void Start () {
		
	}

    #region VirtualPad
    public GameObject GetVirtualPad() {
        return _virtualPad;
    }
    #endregion

    /// <summary>
    /// Shows or hides the pad's images without deactivating the object, unlike SetVisible.
    /// </summary>
    public void SetVisibleImage(bool isVisible) {
        _backgroundImage.enabled = isVisible;
        _arrowImage.enabled = isVisible;
        _upperButtonImage.enabled = isVisible;
        _LowerButtonImage.enabled = isVisible;
        _rightButtonImage.enabled = isVisible;
        _leftButtonImage.enabled = isVisible;
    }

    /// <summary>
    /// Pad visibility and scene input are kept opposite: showing the pad turns normal input off,
    /// and hiding it turns input back on.
    /// </summary>
    public void SetVisible(bool isVisible) {
        gameObject.SetActive(isVisible);

        if (isVisible) {
            _isControllerOn = isVisible;
            PlaySceneManager._sharedInstance.SetOnOffInput(false);
        } else {
            _isControllerOn = isVisible;
            PlaySceneManager._sharedInstance.SetOnOffInput(true);
        }
    }

    public bool GetControllerVisible() {
        return _isControllerOn;
    }

    #region Button
    /// <summary>
    /// Sends an upward swipe. The button's alpha is set to 1, keeping its RGB, and nothing in this
    /// file lowers it again.
    /// </summary>
    public void PressUpperButton() {
        PlaySceneManager._sharedInstance.ProcessSwipe(PlayBoardController.Direction.Upper);
        _upperButtonImage.color = new Color(_upperButtonImage.color.r, _upperButtonImage.color.g, _upperButtonImage.color.b, 1.0F);
    }

    public void PressLowerButton() {
        PlaySceneManager._sharedInstance.ProcessSwipe(PlayBoardController.Direction.Lower);
        _LowerButtonImage.color = new Color(_LowerButtonImage.color.r, _LowerButtonImage.color.g, _LowerButtonImage.color.b, 1.0F);
    }

    public void PressRightButton() {
        PlaySceneManager._sharedInstance.ProcessSwipe(PlayBoardController.Direction.Right);
        _rightButtonImage.color = new Color(_rightButtonImage.color.r, _rightButtonImage.color.g, _rightButtonImage.color.b, 1.0F);
    }

    public void PressLeftButton() {
        PlaySceneManager._sharedInstance.ProcessSwipe(PlayBoardController.Direction.Left);
        _leftButtonImage.color = new Color(_leftButtonImage.color.r, _leftButtonImage.color.g, _leftButtonImage.color.b, 1.0F);
    }
    #endregion
}
