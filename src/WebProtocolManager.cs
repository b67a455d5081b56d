/*
 * Sends one protocol request per short-lived GameObject. SendRequest turns the request's JSON plus
 * a derived api name into a form, and a coroutine posts it, with the stored cookie when one
 * exists. On completion, error or timeout, PreProcessResponse builds the request's Response, the
 * delegate receives it, and the object destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using MinimalJson;

using WebProtocol;

public class WebProtocolManager : MonoBehaviour
{
	/// <summary>
	/// Measured by summing Time.deltaTime, so it follows game time scale rather than real time.
	/// </summary>
	private const float _timeout = 5.0f;
	public delegate void ResponseDelegate(WebProtocol.Response response);

	ResponseDelegate _responseDelegate;

	WebProtocol.Request _request;

	bool _isEncrypt = false;
	string _hostname = string.Empty;

	/// <summary>
	/// Each call makes a new object that survives scene loads until Close destroys it.
	/// </summary>
	public static WebProtocolManager Instance ()
	{
		GameObject go = new GameObject ();
		go.name = "WebProtocolManager";
		return go.AddComponent<WebProtocolManager>();
	}

	void Awake()
	{
		DontDestroyOnLoad (gameObject);
	}

    private void Close()
    {
        Destroy (gameObject);
    }

	public void SetHostname(string hostname)
	{
		_hostname = hostname;
	}

	public bool SendRequest(WebProtocol.Request request, ResponseDelegate responseDelegate)
	{
		// Fails without sending when no hostname was set by SetHostname or an earlier call.
		if (string.IsNullOrEmpty (_hostname))
		{
			return false;
		}

		return SendRequest (_hostname, request, responseDelegate);
	}

	public bool SendRequest(string hostname, WebProtocol.Request request, ResponseDelegate responseDelegate)
	{
		_hostname = hostname;
		_request = request;
        _responseDelegate = responseDelegate;

		var requestData = request.GetRequestData ();
		// A null payload aborts the call and destroys this manager, so it cannot be reused.
		if (requestData == null) {
			Close ();
			return false;
		}

        // The api name is the lowercase class name after the last dot, cut at its last 'v' when a
        // version number follows it: "WebProtocol.ToServer.Authorize" becomes "authorize", and
        // "LoginV2" becomes "login".
        string apiFunction = request.ToString().ToLower();
        int index = apiFunction.LastIndexOf('.') + 1;
        apiFunction = apiFunction.Substring(index);
        index = apiFunction.LastIndexOf('v');
        int version;
        // index > 0 keeps a leading 'v', and a 'v' not followed by digits, as in "leave", is left
        // in place.
        if (index > 0 && int.TryParse(apiFunction.Substring(index + 1), out version))
        {
            apiFunction = apiFunction.Substring(0, index);
        }

		requestData.add ("api", apiFunction);

		var reqData = requestData.ToString();

		WWWForm form = new WWWForm ();

		// When enabled, the JSON text is AES-encrypted by Encoder before going into the "request"
		// form field.
		if (_isEncrypt)
		{
			reqData = Encoder.AES_encrypt (reqData);
		}

		form.AddField ("request", reqData);
		StartCoroutine(AsyncProtocol(_hostname, form));
		return true;
	}

    IEnumerator AsyncProtocol(string connectUrl, WWWForm form)
	{
		Dictionary<string, string> header = Cookie.GetSharedInstance().GetCookie();
        WWW www = null;

		if (header != null)
		{
			// send with cookie
			www = new WWW (connectUrl, form.data, header);
		}
		else 
		{
			// no cookie yet: this request is meant to receive the cookie for the first time.
			www = new WWW (connectUrl, form);
		}

		float progressTime = 0.0f;

		// Stops at completion, on the first error or at the timeout, yielding once per frame.
		while (!www.isDone && www.error == null && progressTime < WebProtocolManager._timeout)
		{
			progressTime += Time.deltaTime;
			yield return 0;
		}

        if (_responseDelegate != null)
        {
            _responseDelegate(PreProcessResponse(www));
        }
        else
        {
            Debug.LogError("response delegate is null");
        }

        Close();
    }

    WebProtocol.Response PreProcessResponse(WWW www)
    {
        var response = _request.GetResponseInstance ();

        // time out
        if (www == null || www.error != null || !www.isDone)
        {
            // -1 marks local failures: unfinished within the timeout or a WWW error, whose text
            // replaces the message.
            response.code = -1;
            response.message = "request time out";

            if (www != null && www.error != null)
            {
                response.message = www.error;
            }

            return response;
        }

        string responseText = www.text;

        if (_isEncrypt)
        {
            responseText = Encoder.AES_decrypt (responseText);
        }


        var responseObject = JsonObject.readFrom (responseText);
        Debug.Log ("[[ProcessResponse]] ( " + response.ToString () + " ) received! : " + responseText);

        // invalid response
        if (responseObject == null || responseObject.get("code") == null || responseObject.get("data") == null)
        {
            response.code = -1;
            response.message = "invalid response data";
            return response;
        }

        // process about response cookie
        if (_request.isReceivedCookie)
        {
            // Cookie handling runs before the code check, so a non-zero reply can still replace
            // the stored cookie.
            response.ProcessWWW (www);
        }

        response.code = responseObject.get("code").asInt();

        // normal
        if (response.code == 0)
        {
            // Only code 0 passes data to the subclass parser; other codes just log the data as a
            // string.
            response.ProcessResponse (responseObject.get ("data") as JsonObject);
        }
        else
        {
            // error message
            Debug.Log ("[[ProcessResponse]] protocol error message : " + responseObject.get ("data").asString ());
        }
        return response;
    }
}
