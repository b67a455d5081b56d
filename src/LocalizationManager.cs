/*
 * Loads one language's text table and font pair and hands them to UI code through a lazily
 * created, scene-persistent singleton. LoadScript is the entry point: it stores the chosen index
 * in PlayerPrefs, picks fonts, maps the index to a file code, and fills the id-to-text dictionary
 * from an XML resource. The label setters and GetLocalizedString read that dictionary and font
 * pair, so they find nothing until LoadScript has run.
 */
using System.Collections.Generic;
using System.Xml;

using UnityEngine;
using UnityEngine.UI;

public class LocalizationManager : MonoBehaviour
{
	private static LocalizationManager _sharedInstance;
	public int _localIndex = 0;

	private Dictionary<string, string> _scriptDictionary = new Dictionary<string, string>();
	private Font _currBoldFont;
	private Font _currLightFont;

	/// <summary>
	/// Builds the manager on first call; AddComponent runs Awake at once, so _localIndex is already
	/// read from PlayerPrefs when this returns.
	/// </summary>
	public static LocalizationManager GetSharedInstance()
	{
		if (_sharedInstance == null)
		{
			GameObject obj = new GameObject("LocalizationManager");
			_sharedInstance = obj.AddComponent<LocalizationManager>();

			DontDestroyOnLoad(obj);
		}

		return _sharedInstance;
	}

	private void Awake()
	{
		// Defaults to -1 when no language was ever saved, which matches no locale case and so
		// falls to the default branches.
		_localIndex = PlayerPrefs.GetInt("LocalizationIndex", -1);
	}

	public int GetLocalizedTextCount()
	{
		return _scriptDictionary.Count;
	}
	public void LoadScript(int localIndex)
	{
		// Clearing first keeps entries from a previously loaded language out of the new table.
		_scriptDictionary.Clear();
		PlayerPrefs.SetInt("LocalizationIndex", localIndex);

		// 폰트 불러오기
		LoadLocalFont(localIndex);
		
		// 스크립트 불러오기
		string localCode = LocalIndexToLocalCode(localIndex);

		_localIndex = localIndex;

		TextAsset tmpXml = Resources.Load("LocalizationXML/AOT_" + localCode) as TextAsset;
		XmlDocument xmlDoc = new XmlDocument();
		// A null resolver keeps external DTDs or entities referenced by the XML from being
		// fetched.
		xmlDoc.XmlResolver = null;

		xmlDoc.LoadXml(tmpXml.text);

		// Each child element of text/AOT becomes one entry keyed by its element name, so child
		// names must be unique because Add throws on a repeated key.
		XmlNode node = xmlDoc.SelectSingleNode("text/AOT");

		foreach (XmlNode n in node.ChildNodes)
		{
			_scriptDictionary.Add(n.LocalName, n.InnerText);
		}
	}

	public void LoadLocalFont(int localIndex)
	{
		// Both Chinese locales and the stored -1 default are unlisted, so they get built-in Arial
		// for both weights.
		switch (localIndex)
		{
			case ((int)ArkLocalization.Local.English):
			case ((int)ArkLocalization.Local.French):
			case ((int)ArkLocalization.Local.German):
			case ((int)ArkLocalization.Local.Russian):
			case ((int)ArkLocalization.Local.Italian):
			case ((int)ArkLocalization.Local.Portuguese):
			case ((int)ArkLocalization.Local.Spanish):
			case ((int)ArkLocalization.Local.Vietnamse):
			case ((int)ArkLocalization.Local.Turkish):
				_currBoldFont = Resources.Load("Font/Roboto-Bold") as Font;
				_currLightFont = Resources.Load("Font/Roboto-Light") as Font;
				break;
			case ((int)ArkLocalization.Local.Korean):
				_currBoldFont = Resources.Load("Font/NanumSquareEB") as Font;
				_currLightFont = Resources.Load("Font/NanumSquareB") as Font;
				break;
			case ((int)ArkLocalization.Local.Japanese):
				_currBoldFont = Resources.Load("Font/NotoSansJP-Bold") as Font;
				// Japanese pairs a bundled bold face with built-in Arial as the light face.
				_currLightFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
				break;
			case ((int)ArkLocalization.Local.Thai):
				_currBoldFont = Resources.Load("Font/NotoSansThai-Bold") as Font;
				_currLightFont = Resources.Load("Font/NotoSansThai-Regular") as Font;
				break;
			default:
				_currBoldFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
				_currLightFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
				break;
		}
	}

	/// <summary>
	/// Returns null if no font has been loaded yet.
	/// </summary>
	public Font GetCurrentFont(bool isBold)
	{
		if (isBold)
			return _currBoldFont;
		else
			return _currLightFont;
	}

	/**
	 * @brief 해당 텍스트에 현재 로컬에 맞는 폰트 적용 및 텍스트 삽입
	 * @param strId 로컬라이징 시트 id
	 * @param isBold 굵은 폰트
	 * @param uiText 적용할 UI Text 레퍼런스
	 * @remarks 굵은 폰트는 Bold 씌워진 폰트, 얇은 폰트는 Regular/Light 씌워진 폰트 적용
	 */
	public void SetLabelLocalization(string strId, bool isBold, ref Text uiText)
	{
		// A missing id only logs, leaving the label's text and font unchanged.
		if (!_scriptDictionary.ContainsKey(strId))
		{
			Debug.Log("ID does not exist : " + strId + " " + uiText.name);
		}
		else
		{
			uiText.text = _scriptDictionary[strId];
			uiText.font = (isBold == true) ? _currBoldFont : _currLightFont;
		}
	}

	public void SetLabelLocalizationWithReplace(string strId, bool isBold, ref Text uiText, string oldValue, string newValue)
	{
		if (!_scriptDictionary.ContainsKey(strId))
		{
			Debug.Log("ID does not exist : " + strId + " " + uiText.name);
		}
		else
		{
			// Every occurrence is replaced, e.g. an entry "Stage {0}" with oldValue "{0}" and
			// newValue "3" shows "Stage 3"; String.Replace throws on a null or empty oldValue.
			uiText.text = _scriptDictionary[strId].Replace(oldValue, newValue);
			uiText.font = (isBold == true) ? _currBoldFont : _currLightFont;
		}
	}

	/**
	 * @brief 해당 핸든 코드의 해당 로컬 스트링 문자열 획득
	 * @param strId 로컬 핸들 코드
	 * @return 해당 로컬 스트링 문자열 리턴
	 */
	public string GetLocalizedString(string strId)
	{
		if (!_scriptDictionary.ContainsKey(strId))
		{
			Debug.Log("ID does not exist. : " + strId);
			// Callers get null rather than the id when the entry is missing.
			return null;
		}
		else
			return _scriptDictionary[strId];
	}

	/// <summary>
	/// Any index not listed here maps to "eng", so the English file is loaded.
	/// </summary>
	public string LocalIndexToLocalCode(int index)
	{
		// The returned code is appended to "LocalizationXML/AOT_", so Korean loads
		// "LocalizationXML/AOT_kor"; the casing here becomes part of the resource path.
		switch (index)
		{
			case ((int)ArkLocalization.Local.English):
				return "eng";
			case ((int)ArkLocalization.Local.Korean):
				return "kor";
			case ((int)ArkLocalization.Local.French):
				return "fra";
			case ((int)ArkLocalization.Local.ChineseSimplified):
				return "chi_sim";
			case ((int)ArkLocalization.Local.TraditionalChinese):
				return "chi_tra";
			case ((int)ArkLocalization.Local.Japanese):
				return "jpn";
			case ((int)ArkLocalization.Local.German):
				return "deut";
			case ((int)ArkLocalization.Local.Spanish):
				return "esp";
			case ((int)ArkLocalization.Local.Russian):
				return "rus";
			case ((int)ArkLocalization.Local.Italian):
				return "ita";
			case ((int)ArkLocalization.Local.Portuguese):
				return "prt";
			case ((int)ArkLocalization.Local.Thai):
				return "thai";
			case ((int)ArkLocalization.Local.Turkish):
				return "trk";
			case ((int)ArkLocalization.Local.Vietnamse):
				return "Vtm";
			default:
				return "eng";
		}
	}
}
