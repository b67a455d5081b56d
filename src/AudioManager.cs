/*
 * Singleton that manages game audio on one persistent object. It holds an indexed list of BGM
 * sources, a keyed dictionary of 2D and 3D sources, and its own AudioSource for one-shot effects.
 * Clips come from Resources by path. The BGM and SFX mute choices are stored in PlayerPrefs. SFX
 * loudness is the global AudioListener volume, while BGM sources ignore the listener volume and
 * pause. BGM is therefore controlled through _bgmVolume and per-source mute. The static
 * collections are created in GetSharedInstance, so the manager must be reached through it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
    private static AudioManager _audioManager;
    /// <summary>
    /// Both collections are rebuilt whenever GetSharedInstance creates a new manager, so entries
    /// from a destroyed manager are dropped.
    /// </summary>
    private static List<AudioSource> _bgmAudioSourceList;
    private static Dictionary<string, AudioSource> _audioSourceDictionary;

    /// <summary>
    /// Volume applied when PlayBGM starts a track and used as the fade-in target.
    /// </summary>
    public float _bgmVolume = 1;
    
    /// <summary>
    /// Creates the manager object with the manager component, an AudioSource used by
    /// PlaySimpleSound and an AudioListener, and keeps it across scene loads.
    /// </summary>
    public static AudioManager GetSharedInstance()
    {
        if (_audioManager == null)
        {
            _audioSourceDictionary = new Dictionary<string, AudioSource>();
            _bgmAudioSourceList = new List<AudioSource>();

            //오디오매니저 오브젝트 생성
            GameObject AudioManagerObj = new GameObject();
            AudioManagerObj.name = "AudioManager";
            AudioManagerObj.AddComponent< AudioManager >();
            _audioManager = AudioManagerObj.GetComponent<AudioManager>();

            //SFX AudioSource Setting
            AudioManagerObj.AddComponent< AudioSource >();
            AudioManagerObj.AddComponent< AudioListener >();
            
            
            DontDestroyOnLoad(AudioManagerObj);
        }
        return _audioManager;
    } 

    void Awake()
    {
    }

    void Start()
    {   
        // Re-applies the stored SFX mute to the listener volume at startup.
        SetSfxMute(IsSfxMute());
    }

    //2D 사운드
    public AudioClip Add2DAudioClip(string audioClipName, string key, float volume, bool isLoop = false)
    {
        // Resources.Load returns null for a missing path. The source is still added, and the keyed
        // methods then log that the clip is null. Dictionary.Add throws if the key is already
        // registered.
        AudioClip audioClip = (AudioClip)Resources.Load(audioClipName);

        GameObject newAudioClipObj = new GameObject("AudioSource_" + key);
        newAudioClipObj.AddComponent< AudioSource >();
        newAudioClipObj.GetComponent<AudioSource>().clip = audioClip;
        newAudioClipObj.GetComponent<AudioSource>().loop = isLoop;
        newAudioClipObj.name = key;
        newAudioClipObj.GetComponent<AudioSource>().spatialBlend = 0;
        newAudioClipObj.GetComponent<AudioSource>().volume = volume;
        newAudioClipObj.transform.parent = this.transform;
        _audioSourceDictionary.Add(key, newAudioClipObj.GetComponent<AudioSource>());
        return audioClip;
    }

    /// <summary>
    /// Works on a keyed dictionary source, not the BGM list. An unknown key throws
    /// KeyNotFoundException from GetAudioSource.
    /// </summary>
    public AudioClip ChangeBGM(string audioClipName, string key, bool isLoop = false)
    {
        AudioSource audioSource = GetAudioSource(key);

        audioSource.clip = (AudioClip)Resources.Load(audioClipName);
        audioSource.loop = isLoop;
        audioSource.name = key;
        audioSource.spatialBlend = 0;

        return audioSource.clip;
    }

    /// <summary>
    /// A source's position in the list is its BGM index; the first one added is index 0.
    /// DelayOnSound's PlayBGM(6) and PlayBGM(7) need at least seven and eight sources. Ignoring
    /// listener pause and volume keeps BGM unaffected by SetSfxVolume, SetSfxMute and
    /// SetPauseListener.
    /// </summary>
    public AudioSource AddBgmAudioClip(string audioClipName, bool isLoop = false)
    {
        AudioClip audioClip = (AudioClip)Resources.Load(audioClipName);

        GameObject newAudioClipObj = new GameObject();
        newAudioClipObj.AddComponent< AudioSource >();
        newAudioClipObj.GetComponent<AudioSource>().clip = audioClip;
        newAudioClipObj.GetComponent<AudioSource>().loop = isLoop;
        newAudioClipObj.GetComponent<AudioSource>().ignoreListenerPause = true;
        newAudioClipObj.GetComponent<AudioSource>().ignoreListenerVolume = true;
        newAudioClipObj.GetComponent<AudioSource>().spatialBlend = 0;
        
        newAudioClipObj.transform.parent = this.transform;
        _bgmAudioSourceList.Add(newAudioClipObj.GetComponent<AudioSource>());

        return newAudioClipObj.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries not yet visited.
    /// </summary>
    public void RemoveBgmAudioClip()
    {
        for(int i = _bgmAudioSourceList.Count - 1; i >= 0; i--)
        {
            Destroy(_bgmAudioSourceList[i].gameObject);
            _bgmAudioSourceList.RemoveAt(i);
        }
    }

    /// <summary>
    /// Updates existing sources now and the stored value for later plays and fades.
    /// </summary>
    public void SetBgmVolume(float volume)
    {
        _bgmVolume = volume;

        foreach(AudioSource source in _bgmAudioSourceList)
        {
            source.volume = volume;
        }
    }

    /// <summary>
    /// Persists the BGM mute and applies it to existing sources. PlayBGM and FadeInBgm read the
    /// preference again when they start a track.
    /// </summary>
    public void SetMute(bool isMute)
    {
        PlayerPrefs.SetInt("IsBgmMute", isMute == true ? 1 : 0);

        foreach(AudioSource source in _bgmAudioSourceList)
        {
            source.mute = isMute;
        }
    }

    /// <summary>
    /// Sets the global listener volume to 0 or 1; BGM is unaffected because its sources ignore the
    /// listener volume.
    /// </summary>
    public void SetSfxMute(bool isMute)
    {
        PlayerPrefs.SetInt("IsSfxMute", (isMute == true ? 1 : 0));

        AudioListener.volume = isMute == true ? 0 : 1;
    }

    /// <summary>
    /// Not persisted, unlike SetSfxMute.
    /// </summary>
    public void SetSfxVolume(float volume)
    {
        AudioListener.volume = volume;
    }

    public bool IsBgmMute()
    {
        // A missing key defaults to 0, meaning unmuted.
        return PlayerPrefs.GetInt("IsBgmMute", 0) == 0 ? false : true;
    }

    public bool IsSfxMute()
    {
        return PlayerPrefs.GetInt("IsSfxMute", 0) == 0 ? false : true;
    }

	//3D 사운드
	public void Add3DAudioClip(string audioClipName, string key, Vector3 position, float volume, bool isLoop = false)
	{
		AudioClip audioClip = (AudioClip)Resources.Load(audioClipName);
        
		GameObject newAudioClipObj = new GameObject();
		newAudioClipObj.AddComponent< AudioSource >();
		newAudioClipObj.GetComponent<AudioSource>().clip = audioClip;
		newAudioClipObj.GetComponent<AudioSource>().loop = isLoop;
		newAudioClipObj.GetComponent<AudioSource>().volume = volume;
		newAudioClipObj.GetComponent<AudioSource>().spatialBlend = 1;
		newAudioClipObj.name = key;

		newAudioClipObj.transform.parent = this.transform;
		newAudioClipObj.transform.position = position;
		_audioSourceDictionary.Add(key, newAudioClipObj.GetComponent<AudioSource>());
	}

    /// <summary>
    /// Follows the given parent at its origin and is destroyed along with that parent. Linear
    /// rolloff keeps full volume within 5 units and fades to silence at fadeOutDistance; with the
    /// default 100, volume is about half at 52.5 units. A Doppler level of 0 stops movement from
    /// shifting the pitch.
    /// </summary>
    public AudioSource Add3DAudioClip(string audioClipName, string key, Transform parent, float volume, float fadeOutDistance = 100, bool isLoop = false)
    {
        AudioClip audioClip = (AudioClip)Resources.Load(audioClipName);

        GameObject newAudioClipObj = new GameObject();
        newAudioClipObj.AddComponent< AudioSource >();
        newAudioClipObj.GetComponent<AudioSource>().clip = audioClip;
        newAudioClipObj.GetComponent<AudioSource>().loop = isLoop;
        newAudioClipObj.GetComponent<AudioSource>().dopplerLevel = 0;
        newAudioClipObj.GetComponent<AudioSource>().volume = volume;
        newAudioClipObj.GetComponent<AudioSource>().spatialBlend = 1;

        newAudioClipObj.name = key;
        newAudioClipObj.GetComponent<AudioSource>().minDistance = 5;
        newAudioClipObj.GetComponent<AudioSource>().maxDistance = fadeOutDistance;

        newAudioClipObj.transform.parent = parent;
        newAudioClipObj.transform.localPosition = Vector3.zero;

        newAudioClipObj.GetComponent<AudioSource>().rolloffMode = AudioRolloffMode.Linear;

        _audioSourceDictionary.Add(key, newAudioClipObj.GetComponent<AudioSource>());

        return newAudioClipObj.GetComponent<AudioSource>();
    }

    //간단 Sound 관리
    public void PlaySimpleSound(string path, float vol = 1f, bool ignoreListenerVolume = false)
    {
        AudioClip clip = (AudioClip)Resources.Load(path);
        PlaySimpleSound(clip, vol, ignoreListenerVolume);
    }

    /// <summary>
    /// All one-shots share the manager's own source, and each call overwrites its volume, blend,
    /// distances, pitch and listener-volume setting.
    /// </summary>
    public void PlaySimpleSound(AudioClip audioClip, float vol, bool ignoreListenerVolume = false)
    {
        AudioSource tempAudioSource = _audioManager.GetComponent<AudioSource>();
        tempAudioSource.volume = vol;

        tempAudioSource.spatialBlend = 0;
        tempAudioSource.minDistance = 100000;
        tempAudioSource.maxDistance = 100000;
        tempAudioSource.pitch = 1;             
        tempAudioSource.ignoreListenerVolume = ignoreListenerVolume;

        tempAudioSource.PlayOneShot(audioClip);
    }

    /// <summary>
    /// Each call makes a throwaway object that is destroyed one second after the clip's length.
    /// </summary>
    public void PlaySimple3DSound(string path, Vector3 pos)
    {
        AudioClip clip = (AudioClip)Resources.Load(path);
        GameObject tempGo = new GameObject();   
        tempGo.AddComponent<AudioSource>();
        tempGo.GetComponent<AudioSource>().clip = clip;
        tempGo.GetComponent<AudioSource>().loop = false;
        tempGo.transform.position = pos;

        tempGo.GetComponent<AudioSource>().Play();

        StartCoroutine(Remove3DSoundObject(tempGo, clip.length + 1));
    }

    IEnumerator Remove3DSoundObject(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy(go);
    }

    /// <summary>
    /// An unknown key throws KeyNotFoundException from the dictionary indexer; a null clip only
    /// logs and returns null.
    /// </summary>
    public AudioClip PlayAudioSource(string key)
    {
        AudioSource audioSource = _audioSourceDictionary[key];

        if (audioSource.clip == null)
        {
            Debug.Log("key : " + key + "\tAudioClip is null");
            return null;
        }

        audioSource.Play();
        return audioSource.clip;
    }

    public void PauseAudioSource(string key)
    {
        AudioSource audioSource = _audioSourceDictionary[key];

        if (audioSource.clip == null)
        {
            Debug.Log("key : " + key + "\tAudioClip is null");
            return;
        }

        audioSource.Pause();
    }

    /// <summary>
    /// If the requested track is already playing, nothing changes, not even its pitch. Otherwise
    /// every BGM stops and the track starts with the current volume and stored mute. An index
    /// outside the list throws.
    /// </summary>
    public void PlayBGM(int index, float pitch = 1f)
    {
        if(_bgmAudioSourceList[index].isPlaying == false)
        {
            StopBGM();

            AudioSource source = _bgmAudioSourceList[index];
            
            source.pitch = pitch;
            source.volume = _bgmVolume;
            source.mute = IsBgmMute();
            source.Play();
        }
    }

    /// <summary>
    /// Other BGM tracks are not stopped. The coroutine is started by name, so it takes its settings
    /// as the single BgmFadeInfo argument.
    /// </summary>
    public AudioSource PlayBgmWithFadeIn(int index, float duration)
    {
        BgmFadeInfo bgmFadeInfo = new BgmFadeInfo();
        bgmFadeInfo._bgmIndex = index;
        bgmFadeInfo._duration = duration;

        if(_bgmAudioSourceList[index] != null)
        {
            StartCoroutine("FadeInBgm", bgmFadeInfo);
        }

        return _bgmAudioSourceList[index];
    }

    IEnumerator FadeInBgm(BgmFadeInfo info)
    {
        float currTime = 0;
        AudioSource audioSrc = _bgmAudioSourceList[info._bgmIndex];

        audioSrc.volume = 0;
        audioSrc.Play();
        audioSrc.mute = PlayerPrefs.GetInt("IsBgmMute", 0) == 1 ? true : false;

        // Volume rises linearly toward _bgmVolume. With a duration of 2 and volume 1, it is about
        // 0.5 after one second. A duration of 0 skips the loop and sets the final volume at once.
        while(currTime < info._duration)
        {
            if(audioSrc != null)
            {
                audioSrc.volume = Mathf.Lerp(0, _bgmVolume, currTime / info._duration);
            }

            currTime += Time.deltaTime;

            yield return null;
        }

        if(audioSrc != null)
        {        
            audioSrc.volume = _bgmVolume;
        }
    }

    /// <summary>
    /// Pauses by setting pitch to 0 rather than calling Pause, so isPlaying stays true. PlayBGM and
    /// GetPlayingBgmIndex still treat the track as playing.
    /// </summary>
    public void PauseBGM()
    {
        foreach(AudioSource source in _bgmAudioSourceList)
        {
            source.pitch = 0;
        }
    }

    /// <summary>
    /// Resets every source to pitch 1, discarding any pitch passed to PlayBGM.
    /// </summary>
    public void ResumeBGM()
    {
        foreach(AudioSource source in _bgmAudioSourceList)
        {
            source.pitch = 1;
        }
    }

    public void StopBGM()
    {
        foreach(AudioSource source in _bgmAudioSourceList)
        {
            source.Stop();
        }
    }

    /// <summary>
    /// Returns the lowest playing index, or -1 when none plays; tracks paused by PauseBGM count as
    /// playing.
    /// </summary>
    public int GetPlayingBgmIndex()
    {
        for(int i = 0; i < _bgmAudioSourceList.Count; i++)
        {
            if(_bgmAudioSourceList[i].isPlaying == true)
            {
                return i;
            }
        }

        return -1;
    }

    public void StopAudioSource(string key)
    {
        AudioSource audioSource = _audioSourceDictionary[key];

        if (audioSource.clip == null)
        {
            Debug.Log("key : " + key + "\tAudioClip is null");
            return;
        }
        audioSource.Stop();
    }

    public bool GetIsAudioSourcePlaying(string key)
    {
        AudioSource audioSource = _audioSourceDictionary[key];

        if (audioSource.clip == null)
        {
            Debug.Log("key : " + key + "\tAudioClip is null");
            return false;
        }

        return audioSource.isPlaying;
    }

    public void SetVolume(string key, float volume)
    {
        AudioSource audioSource = _audioSourceDictionary[key];

        if (audioSource.clip == null)
        {
            Debug.Log("key : " + key + "\tAudioClip is null");
            return;
        }

        audioSource.volume = volume;
    }


    public void SetPitch(string key, float pitch)
    {
        AudioSource audioSource = _audioSourceDictionary[key];

        if (audioSource.clip == null)
        {
            Debug.Log("key : " + key + "\tAudioClip is null");
            return;
        }

        audioSource.pitch = pitch;
    }

    public void SetLoop(string key, bool isLooping)
    {
        AudioSource audioSource = _audioSourceDictionary[key];

        if (audioSource.clip == null)
        {
            Debug.Log("key : " + key + "\tAudioClip is null");
            return;
        }

        audioSource.loop = isLooping;
    }

    //리스너 Volume
    public void SetListenerVolume(float volume)
    {
        AudioListener.volume = volume;
    }

    public void SetPauseListener(bool isPause)
    {
        // BGM sources ignore this pause because of ignoreListenerPause.
        AudioListener.pause = isPause;
    }

    // AudioSource를 가져옴.
    public AudioSource GetAudioSource(string key)
    {
        return _audioSourceDictionary[key];
    }

    //특정 사운드 키 삭제
    public void Remove3DAudioClip(string keyname)
    {
        if (_audioSourceDictionary.ContainsKey(keyname))
        {
            Destroy(_audioSourceDictionary[keyname].gameObject);
            _audioSourceDictionary.Remove(keyname);
        }
    }

    /// <summary>
    /// Clearing the reference lets the next GetSharedInstance build a new manager.
    /// </summary>
    void OnDestroy()
    {
        _audioManager = null;
    }
}

/// <summary>
/// Carries both fade arguments, because starting a coroutine by name passes only one object.
/// </summary>
class BgmFadeInfo
{
    public int _bgmIndex;
    public float _duration;
}
