/*
 * Keeps a stack of back-button handlers and runs the newest one when Escape (Android Back) is
 * pressed. Each press pops the top handler before running it, except the bottom entry, which stays
 * registered and runs on every later press.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class AndroidBackButtonManager : MonoBehaviour
{
    public delegate void VoidCallback();

    private static AndroidBackButtonManager _sharedInstance = null;

    List<VoidCallback> _backButtonEventList = new List<VoidCallback>();

    public static AndroidBackButtonManager GetSharedInstance()
    {
        if (_sharedInstance == null)
        {
            GameObject newGo = new GameObject("AndroidBackButtonManager");

            _sharedInstance = newGo.AddComponent<AndroidBackButtonManager>();
            DontDestroyOnLoad(newGo);
        }

        return _sharedInstance;
    }


    void Awake()
    {
        // An instance placed in a scene makes itself the shared one.
        _sharedInstance = GetComponent<AndroidBackButtonManager>();
    }

    public void SetBackButtonEvent(VoidCallback backButtonEvent)
    {
        _backButtonEventList.Add(backButtonEvent);
    }

    public void RemoveBackButtonEvent(VoidCallback backButtonEvent)
    {
        // Removes only the first matching delegate, so a handler added twice needs two removals.
        _backButtonEventList.Remove(backButtonEvent);
    }

    public void ClearBackButtonEvent()
    {
        _backButtonEventList.Clear();
    }

    // Update is called once per frame
    void Update()
    {
        // On Android, the Back button is reported as the Escape key.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (_backButtonEventList.Count > 0)
            {
                VoidCallback callback = _backButtonEventList[_backButtonEventList.Count - 1];
                // Only pops while more than one entry remains. With [A, B], a press runs B and
                // leaves [A]; later presses keep running A.
                if (_backButtonEventList.Count > 1)
                {
                    _backButtonEventList.RemoveAt(_backButtonEventList.Count - 1);
                }
                callback();
            }
        }
    }
}
