using System.Collections.Generic;

/// <summary>
/// Holds the web API's auth cookie between requests.
/// </summary>
public class Cookie
{
    private static Cookie _sharedInstance = null;

    private string _cookie = null;

    public static Cookie GetSharedInstance()
    {
        if (_sharedInstance == null)
        {
            _sharedInstance = new Cookie();
        }

        return _sharedInstance;
    }

    public void SetCookie(string cookie)
    {
        _cookie = cookie;
    }

    public void ClearCookie()
    {
        _cookie = null;
    }

    /// <summary>
    /// The request header that sends the stored cookie, or null when none is stored.
    /// </summary>
    public Dictionary<string, string> GetCookie()
    {
        if (_cookie == null)
        {
            return null;
        }

        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("Cookie", _cookie);
        return header;
    }
}
