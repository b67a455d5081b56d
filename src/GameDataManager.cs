/*
 * Keeps a Unity game's player progress and assorted flags in PlayerPrefs, and can upload that
 * progress to a remote game-data server or download it back. PlayerStatistics holds the progress.
 * SaveData serializes it with BinaryFormatter, stores it as Base64 under one PlayerPrefs key and,
 * when asked, posts the same string as JSON through a coroutine. LoadData and OverwriteData
 * deserialize through PlayerStatisticsBinder, which admits only the few types that object graph
 * contains, then pad the per-age lists to Constants._ageCount. LoadGameDataFromServer fetches a
 * Base64 payload and passes the decoded bytes to a byte[] callback, whose signature matches
 * OverwriteData. The component is reached through a lazily created singleton that survives scene
 * loads.
 */
using UnityEngine;
using System.IO;
using System;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using MinimalJson;

/// <summary>
/// The serialized bytes record these fields by name and type, so changing them affects whether
/// existing saves can still be read back.
/// </summary>
[Serializable]
public class PlayerStatistics
{
    /// <summary>
    /// One entry per age, indexed by age index. A fresh profile unlocks only index 0, and loading
    /// pads the list to Constants._ageCount with false.
    /// </summary>
    public List<bool> _isAgeUnlock = new List<bool>();
    /// <summary>
    /// Per-age unlocked-building counts, copied into GameDataManager._currentUnlockBuildingCount by
    /// LoadData.
    /// </summary>
    public List<int> _unlockBuildingIndex = new List<int>();
    public int _selectedAgeIndex;
    public int _rewindItemCount;
    public int _clearItemCount;
    public int _levelUpItemCount;
    public int _bestScore;
    public bool _isAdViewSort;
}

sealed class PlayerStatisticsBinder : SerializationBinder
{
    /// <summary>
    /// Only the type name is checked and assemblyName is ignored, so the stored assembly does not
    /// have to match the running one.
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (typeName == typeof(PlayerStatistics).FullName) return typeof(PlayerStatistics);
        // Generic type names embed the assembly-qualified element type, for example
        // "System.Collections.Generic.List`1[[System.Boolean, mscorlib, ...]]", so a prefix match
        // with ordinal comparison is used instead of equality.
        if (typeName.StartsWith("System.Collections.Generic.List`1[[System.Boolean,", StringComparison.Ordinal)) return typeof(List<bool>);
        if (typeName.StartsWith("System.Collections.Generic.List`1[[System.Int32,", StringComparison.Ordinal)) return typeof(List<int>);
        // The element arrays are admitted because a serialized List<T> carries its backing array
        // as a member.
        if (typeName == "System.Boolean[]") return typeof(bool[]);
        if (typeName == "System.Int32[]") return typeof(int[]);
        // Any other type name aborts deserialization, so ByteArrayToObject throws for payloads
        // that reference other types.
        throw new SerializationException("Unexpected type: " + typeName);
    }
}

public class GameDataManager : MonoBehaviour 
{
    public delegate void VoidCallback();
    public delegate void ByteCallback(byte[] bytes);
    private static GameDataManager _sharedInstance;

    private VoidCallback _restoreCallback;

    /// <summary>
    /// Allocated in Awake with one slot per age. After LoadData it mirrors
    /// _playerStat._unlockBuildingIndex.
    /// </summary>
    public int[] _currentUnlockBuildingCount;
    public int _playCount;

    public PlayerStatistics _playerStat = new PlayerStatistics();

    /// <summary>
    /// The first call creates a GameObject and adds the component. AddComponent runs Awake before
    /// returning, so the returned instance already has _currentUnlockBuildingCount allocated.
    /// </summary>
    public static GameDataManager GetSharedInstance ()
    {
        if (_sharedInstance == null) {
            var container = new GameObject ("GameDataManager");
            _sharedInstance = container.AddComponent<GameDataManager> ();
            DontDestroyOnLoad (container);
        }

        return _sharedInstance;
    }
	
    void Awake()
    {
        // Must happen before LoadData, which writes into this array.
        _currentUnlockBuildingCount = new int[Constants._ageCount];
    }

    /// <summary>
    /// Always writes locally first; the cloud upload is optional and sends the same Base64 string.
    /// </summary>
    public void SaveData(bool isCloud = false)
    {
        byte[] bytes = ObjectToByteArray(_playerStat);
        string base64String = Convert.ToBase64String(bytes);
        PlayerPrefs.SetString("StageClearState", base64String);

        // On Android and iOS the upload is keyed by the social user id and needs an authenticated
        // user. Elsewhere it is keyed by the device identifier. The empty delegates mean the
        // outcome is only logged by AsyncProtocol.
        if (isCloud)
        {
            if (Application.platform == RuntimePlatform.Android ||
                Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // When the user is not signed in, nothing is uploaded, but the local save above
                // has already happened.
                if (Social.localUser.authenticated)
                {
                    PostGameData(Constants._gameDataServerUrl, Constants._gameDataServerAppKey, Social.localUser.id, base64String
                     , delegate { },
                    delegate { });
                }
            }
            else
            {
                PostGameData(Constants._gameDataServerUrl, Constants._gameDataServerAppKey, SystemInfo.deviceUniqueIdentifier, base64String
                , delegate { },
                delegate { });
            }

        }
    }

    public void LoadData()
    {
        // A missing or empty key counts as a fresh profile.
        if (PlayerPrefs.GetString("StageClearState", string.Empty) == string.Empty)
        {
            Debug.Log("No Data");
            // Builds the default profile. With _ageCount 3 this gives _isAgeUnlock [true, false,
            // false] and _unlockBuildingIndex [0, 0, 0], plus 5 rewind items, 2 clear items and 2
            // level-up items.
            for (int i = 0; i < Constants._ageCount; i++)
            {
                _playerStat._isAgeUnlock.Add(i == 0);
                _playerStat._unlockBuildingIndex.Add(0);
                _playerStat._selectedAgeIndex = 0;
                _playerStat._rewindItemCount = 5;
                _playerStat._clearItemCount = 2;
                _playerStat._levelUpItemCount = 2;
                _playerStat._isAdViewSort = false;
            }
        }
        else
        {
            Debug.Log("Data Exist");
            byte[] bytes = Convert.FromBase64String(PlayerPrefs.GetString("StageClearState"));
            _playerStat = (PlayerStatistics)ByteArrayToObject(bytes);

            // Saves written when fewer ages existed still load. For example, 2 stored entries with
            // _ageCount 3 get one false appended, so later code can index every age.
            while (_playerStat._isAgeUnlock.Count < Constants._ageCount)
                _playerStat._isAgeUnlock.Add(false);

            while (_playerStat._unlockBuildingIndex.Count < Constants._ageCount)
                _playerStat._unlockBuildingIndex.Add(0);
        }

        // Copies each stored per-age count into the runtime array sized in Awake.
        for (int i = 0; i < GetSharedInstance()._playerStat._unlockBuildingIndex.Count; i++)
        {
            GetSharedInstance()._currentUnlockBuildingCount[i] = GetSharedInstance()._playerStat._unlockBuildingIndex[i];
        }
    }

    /// <summary>
    /// Replaces the whole profile with downloaded bytes, pads it like LoadData, then saves it
    /// locally and uploads it again. Unlike LoadData, it does not refresh
    /// _currentUnlockBuildingCount.
    /// </summary>
    public void OverwriteData(byte[] loadedData)
    {
        _playerStat = (PlayerStatistics)ByteArrayToObject(loadedData);

        while (_playerStat._isAgeUnlock.Count < Constants._ageCount)
            _playerStat._isAgeUnlock.Add(false);

        while (_playerStat._unlockBuildingIndex.Count < Constants._ageCount)
            _playerStat._unlockBuildingIndex.Add(0);

        for (int i = 0; i < _playerStat._isAgeUnlock.Count; i++)
        {
            Debug.Log(_playerStat._isAgeUnlock[i]);
        }

        SaveData(true);
    }

    /// <summary>
    /// Serializes the whole object graph reachable from obj. SaveData passes a PlayerStatistics,
    /// which the binder in ByteArrayToObject accepts on the way back.
    /// </summary>
    public byte[] ObjectToByteArray(object obj)
    {
        BinaryFormatter bf = new BinaryFormatter();
        using (var ms = new MemoryStream())
        {
            bf.Serialize(ms, obj);
            return ms.ToArray();
        }
    }

    public object ByteArrayToObject(byte[] arrBytes)
    {
        using (var memStream = new MemoryStream())
        {
            BinaryFormatter binForm = new BinaryFormatter();
            // The binder must be in place before Deserialize so that only PlayerStatistics and its
            // list and array types are bound.
            binForm.Binder = new PlayerStatisticsBinder();
            memStream.Write(arrBytes, 0, arrBytes.Length);
            // Writing leaves the position at the end, so the stream is rewound; otherwise
            // Deserialize would start reading past the data.
            memStream.Seek(0, SeekOrigin.Begin);
            // Callers cast the result to PlayerStatistics. Malformed bytes or unexpected types
            // make this throw a SerializationException.
            return binForm.Deserialize(memStream);
        }
    }

    /// <summary>
    /// Stores the string as given; its format belongs to the callers. A missing key reads back as
    /// an empty string.
    /// </summary>
    public void SetUndoData(string data)
    {
        PlayerPrefs.SetString("UndoData", data);
    }

    public string GetUndoData()
    {
        return PlayerPrefs.GetString("UndoData", string.Empty);
    }

    public void SetPrevScoreData(string data)
    {
        PlayerPrefs.SetString("PrevScoreData", data);
    }

    public string GetPrevScoreData()
    {
        return PlayerPrefs.GetString("PrevScoreData", string.Empty);
    }

    public bool GetIsUnlockNewAge(int ageIndex)
    {
        // Each age has its own key, for example "IsUnlockNewAge2". A key that was never written
        // reads as false.
        return PlayerPrefs.GetInt("IsUnlockNewAge" + ageIndex, 0) == 0 ? false : true;
    }

    public void SetIsUnlockNewAge(int ageIndex, bool isUnlock)
    {
        PlayerPrefs.SetInt("IsUnlockNewAge" + ageIndex, isUnlock ? 1 : 0);
    }

    public void SetReviewVersion(string review)
    {
        PlayerPrefs.SetString("ReviewVersion", review);
    }

    public string GetReviewVersion()
    {
        return PlayerPrefs.GetString("ReviewVersion", "0");
    }

    /// <summary>
    /// Stored as text through Utility, so reading back depends on Utility.StringToDateTime
    /// accepting Utility.DateTimeToString's format.
    /// </summary>
    public void SetReviewDate(DateTime date)
    {
        PlayerPrefs.SetString("ReviewDate", Utility.DateTimeToString(date));
    }

    public DateTime GetReviewDate()
    {
        // Returns a fixed fallback string, parsed the same way, when no date was ever stored.
        return Utility.StringToDateTime(PlayerPrefs.GetString("ReviewDate", "2000/12/31 12:11:11"));
    }

    #region IsFirstPlay
    public void SetIsFirstPlay(bool isFirst)
    {
        PlayerPrefs.SetInt("IsFirstPlay", isFirst ? 1 : 0);
    }

    public bool GetIsFirstPlay()
    {
        // Defaults to true until something writes 0.
        return PlayerPrefs.GetInt("IsFirstPlay", 1) == 1 ? true : false;
    }
    #endregion

    #region IsLoadFromCloud
    public void SetIsLoadFromCloud(bool isLoad)
    {
        PlayerPrefs.SetInt("IsLoadFromCloud", isLoad ? 1 : 0);
    }

    public bool GetIsLoadFromCloud()
    {
        return PlayerPrefs.GetInt("IsLoadFromCloud", 0) == 0 ? false : true;
    }
    #endregion

    #region IsNoAds
    public void SetIsNoAds(bool isNoAds)
    {
        PlayerPrefs.SetInt("IsNoAds", isNoAds ? 1 : 0);
    }

    public bool GetIsNoAds()
    {
        return PlayerPrefs.GetInt("IsNoAds", 0) == 0 ? false : true;
    }
    #endregion

    #region Update
    public void SetUpdateVersion(int versionCode)
    {
        PlayerPrefs.SetInt("VersionCode", versionCode);
    }

    public int GetUpdateVersion()
    {
        // Returns 4 when no version code has been stored.
        return PlayerPrefs.GetInt("VersionCode", 4);
    }

    public bool GetIsUpdated()
    {
        return PlayerPrefs.GetInt("ios_controller", 0) == 0 ? false : true;
    }

    public void SetIsUpdated(bool isUpdated)
    {
        PlayerPrefs.SetInt("ios_controller", isUpdated ? 1 : 0);
    }

    public void SetIsUpdateAge(bool isUpdate)
    {
        PlayerPrefs.SetInt("IsUpdateAge_China", isUpdate ? 1 : 0);
    }

    public bool GetIsUpdateAge()
    {
        // Defaults to true until explicitly cleared.
        return PlayerPrefs.GetInt("IsUpdateAge_China", 1) == 1 ? true : false;
    }

    #endregion

    #region IsFirstSanta
    public void SetIsFirstSanta(bool isFirst)
    {
        PlayerPrefs.SetInt("IsFirstSanta", isFirst ? 1 : 0);
    }

    public bool GetIsFirstSanta()
    {
        return PlayerPrefs.GetInt("IsFirstSanta", 1) == 1 ? true : false;
    }
    #endregion

    #region CrossPromotion

    /// <summary>
    /// Stores the flag inverted: true writes 0 and false writes 1, so a missing key reads back as
    /// not clicked.
    /// </summary>
    public void Set2048TycoonClicked(bool isClicked)
    {
        PlayerPrefs.SetInt("2048TycoonClicked_5", isClicked ? 0 : 1);
    }

    public bool Get2048TycoonClicked()
    {
        // Reads the inverted value written by Set2048TycoonClicked: only a stored 0 returns true.
        return PlayerPrefs.GetInt("2048TycoonClicked_5", 1) == 1 ? false : true;
    }

    public void SetAgeOfSolitaireClicked(bool isClicked)
    {
        PlayerPrefs.SetInt("AgeOfSolitaireClicked_5", isClicked ? 0 : 1);
    }

    public bool GetAgeOfSolitaireClicked()
    {
        return PlayerPrefs.GetInt("AgeOfSolitaireClicked_5", 1) == 1 ? false : true;
    }

    public void Set2048WorldClicked(bool isClicked)
    {
        PlayerPrefs.SetInt("2048WorldClicked_5", isClicked ? 0 : 1);
    }

    public bool Get2048WorldClicked()
    {
        return PlayerPrefs.GetInt("2048WorldClicked_5", 1) == 1 ? false : true;
    }
    #endregion

    #region Special Ads

    /// <summary>
    /// These mission getters call GetInt without a default, so an unset key reads as 0.
    /// </summary>
    public void SetEgyptMission1Clear(int isClear)
    {
        PlayerPrefs.SetInt("ClearEgyptMission1", isClear);
    }

    public int GetEgyptMission1Clear()
    {
        return PlayerPrefs.GetInt("ClearEgyptMission1");
    }

    public void SetEgyptMission3Clear(int isClear)
    {
        PlayerPrefs.SetInt("ClearEgyptMission3", isClear);
    }

    public int GetEgyptMission3Clear()
    {
        return PlayerPrefs.GetInt("ClearEgyptMission3");
    }

    public void SetChinaMission1Clear(int isClear)
    {
        PlayerPrefs.SetInt("ClearChinaMission1", isClear);
    }

    public int GetChinaMission1Clear()
    {
        return PlayerPrefs.GetInt("ClearChinaMission1");
    }

    public void SetChinaMission2Clear(int isClear)
    {
        PlayerPrefs.SetInt("ClearChinaMission2", isClear);
    }

    public int GetChinaMission2Clear()
    {
        return PlayerPrefs.GetInt("ClearChinaMission2");
    }

    public void SetBalloonClickedCount(int count)
    {
        PlayerPrefs.SetInt("BalloonClickedCount", count);
    }

    public int GetBalloonClickedCount()
    {
        return PlayerPrefs.GetInt("BalloonClickedCount");
    }

    /// <summary>
    /// Defaults to true until first written, as does GetChinaAdPlay.
    /// </summary>
    public void SetSpeicalAdPlay(bool isPlayed)
    {
        PlayerPrefs.SetInt("SpeicalAgeAdPlay", isPlayed ? 1 : 0);
    }

    public bool GetSpeicalAdPlay()
    {
        return PlayerPrefs.GetInt("SpeicalAgeAdPlay", 1) == 1 ? true : false;
    }

    public void SetChinaAdPlay(bool isPlayed)
    {
        PlayerPrefs.SetInt("ChinaAgeAdPlay", isPlayed ? 1 : 0);
    }

    public bool GetChinaAdPlay()
    {
        return PlayerPrefs.GetInt("ChinaAgeAdPlay", 1) == 1 ? true : false;
    }

    #endregion

    /// <summary>
    /// Plain integer and flag settings, each defaulting to 0 or false when unset.
    /// </summary>
    public void SetController(int controllerNum) { PlayerPrefs.SetInt("Controller", controllerNum); }
    public int GetController() { return PlayerPrefs.GetInt("Controller", 0); }

    public void SetIsChecked(bool isCheck) { PlayerPrefs.SetInt("IsChecked", isCheck ? 1 : 0); }
    public bool GetIsChecked() { return PlayerPrefs.GetInt("IsChecked", 0) == 1 ? true : false; }

    public void SetAdPreviousAge(int previousAge) { PlayerPrefs.SetInt("AdPreviousAge", previousAge); }
    public int GetAdPreviousAge() { return PlayerPrefs.GetInt("AdPreviousAge", 0); }

    private void PostGameData(string hostname, string appKey, string userName, string gameData, VoidCallback successCallback, VoidCallback failedCallback)
    {
        // Appends the current second (0–59), for example "?dnl=37", so consecutive requests
        // usually differ in URL. The hostname must not already carry a query string.
        hostname += "?dnl=" + DateTime.Now.Second;

        JsonObject jsonData = new JsonObject();
        jsonData.add("appkey", appKey);
        jsonData.add("username", userName);
        // The order field is 0 for an upload and 1 for a download in LoadGameDataFromServer.
        jsonData.add("order", 0);
        jsonData.add("data", gameData);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "text/json");
        headers.Add("Cache-Control", "no-store");

        // A non-null body makes WWW send a POST with these headers.
        byte[] body = Encoding.UTF8.GetBytes(jsonData.ToString());
        StartCoroutine(AsyncProtocol(hostname, headers, body, successCallback, failedCallback));
    }

    IEnumerator AsyncProtocol(string connectUrl, Dictionary<string, string> header, byte[] body, VoidCallback successCallback, VoidCallback failedCallback)
    {
        WWW www = new WWW(connectUrl, body, header);

        // The timeout adds up Time.deltaTime, which is scaled game time, so with a time scale of 0
        // the request waits until it finishes or errors.
        float progressTime = 0.0f;
        // Waits for up to about 5 seconds of frame time; an unfinished request is then a failure.
        while (!www.isDone && www.error == null && progressTime < 5f)
        {
            progressTime += Time.deltaTime;
            yield return 0;
        }

        // A timed-out request has isDone false and may have no error text, so the failure path can
        // log a null message.
        if (www.error != null || !www.isDone)
        {
            Debug.LogError(www.error);
            if (failedCallback != null)
            {
                failedCallback();
            }
        }
        else
        {
            Debug.Log("Save Success");
            if (successCallback != null)
            {
                successCallback();
            }
        }
    }

    /// <summary>
    /// Picks the username the same way SaveData does, but does not check that the social user is
    /// authenticated.
    /// </summary>
    public void LoadGameDataFromServer(string hostname, string appKey, ByteCallback successCallback, VoidCallback failedCallback)
    {
        hostname += "?dnl=" + DateTime.Now.Second;

        JsonObject jsonData = new JsonObject();
        jsonData.add("appkey", appKey);
        if (Application.platform == RuntimePlatform.Android)
            jsonData.add("username", Social.localUser.id);
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            jsonData.add("username", Social.localUser.id);
        else
            jsonData.add("username", SystemInfo.deviceUniqueIdentifier);
        jsonData.add("order", 1);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "text/json");
        headers.Add("Cache-Control", "no-store");

        byte[] body = Encoding.UTF8.GetBytes(jsonData.ToString());
        StartCoroutine(LoadAsyncProtocol(hostname, headers, body, successCallback, failedCallback));
    }

    IEnumerator LoadAsyncProtocol(string connectUrl, Dictionary<string, string> header, byte[] body, ByteCallback successCallback, VoidCallback failedCallback)
    {
        WWW www = new WWW(connectUrl, body, header);

        float progressTime = 0.0f;
        while (!www.isDone && www.error == null && progressTime < 5f)
        {
            progressTime += Time.deltaTime;
            yield return 0;
        }

        if (www.error != null || !www.isDone)
        {
            Debug.LogError("Load Failed : " + www.error);
            if (failedCallback != null)
            {
                failedCallback();
            }
        }
        else
        {
            // The response text is stripped of quotes because the payload is sent as a quoted
            // string. The literal "error" means the server holds no data for this user.
            string base64String = www.text.Replace("\"", string.Empty);
            if (base64String == "error")
            {
                Debug.Log("Not Found Data");
                if (failedCallback != null)
                {
                    failedCallback();
                }
            }
            else
            {
                // The Base64 text is only decoded when a success callback was supplied.
                if (successCallback != null)
                {
                    byte[] bytes = System.Convert.FromBase64String(base64String.Replace("\"", string.Empty));
                    successCallback(bytes);
                }
            }
        }
    }
}
