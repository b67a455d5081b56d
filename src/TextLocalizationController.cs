/*
 * Keeps a Text filled from LocalizationManager by key: Start applies a serialized key, Update
 * re-applies whenever the manager's _localIndex differs from the one last applied, and the two
 * setters swap the key, with or without a replacement, and apply at once.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a localization key on its Text, and shows it again in the new language whenever the
/// language changes.
/// </summary>
public class TextLocalizationController : MonoBehaviour
{
    [SerializeField]
    string _localizationKey;

    [SerializeField]
    bool _isBold = false;

    private string _oldValue = null;
    private string _newValue = null;
    /// <summary>
    /// Starts at -1, so the first comparison differs unless _localIndex is itself -1.
    /// </summary>
    private int _appliedLocalIndex = -1;

    void Start()
    {
        // An empty key leaves the Text as authored; the setters, by contrast, apply whatever key
        // they are given.
        if (!string.IsNullOrEmpty(_localizationKey))
        {
            ApplyLocalization();
        }
    }

    void Update()
    {
        if (!string.IsNullOrEmpty(_localizationKey) && _appliedLocalIndex != LocalizationManager.GetSharedInstance()._localIndex)
        {
            ApplyLocalization();
        }
    }

    public void SetLocalizationString(string key)
    {
        _localizationKey = key;
        _oldValue = null;
        _newValue = null;
        ApplyLocalization();
    }

    public void SetLocalizationStringWithReplace(string key, string oldValue, string newValue)
    {
        _localizationKey = key;
        _oldValue = oldValue;
        _newValue = newValue;
        ApplyLocalization();
    }

    private void ApplyLocalization()
    {
        Text text = GetComponent<Text>();
        _appliedLocalIndex = LocalizationManager.GetSharedInstance()._localIndex;
        // _oldValue decides the mode; SetLocalizationString nulls it, so setting a plain key drops
        // an earlier replacement.
        if (_oldValue == null)
        {
            LocalizationManager.GetSharedInstance().SetLabelLocalization(_localizationKey, _isBold, ref text);
        }
        else
        {
            LocalizationManager.GetSharedInstance().SetLabelLocalizationWithReplace(_localizationKey, _isBold, ref text, _oldValue, _newValue);
        }
    }
}
