using UnityEngine;

/// <summary>
/// Watches the connection while the game runs and calls the callback, if one was given, when the
/// connection is lost.
/// </summary>
public class InternetChecker : MonoBehaviour
{
    public delegate void VoidCallback();

    private static InternetChecker _sharedInstance = null;

    private VoidCallback _disconnectCallback = null;
    private NetworkReachability _reachability;

    public static InternetChecker GetSharedInstance(VoidCallback disconnectCallback)
    {
        if (_sharedInstance == null)
        {
            GameObject gameObject = new GameObject("InternetChecker");
            _sharedInstance = gameObject.AddComponent<InternetChecker>();
            DontDestroyOnLoad(gameObject);
        }

        if (disconnectCallback != null)
        {
            _sharedInstance._disconnectCallback = disconnectCallback;
        }

        return _sharedInstance;
    }

    void Awake()
    {
        _reachability = Application.internetReachability;
    }

    void Update()
    {
        NetworkReachability reachability = Application.internetReachability;
        if (reachability == NetworkReachability.NotReachable && _reachability != NetworkReachability.NotReachable && _disconnectCallback != null)
        {
            _disconnectCallback();
        }
        _reachability = reachability;
    }
}
