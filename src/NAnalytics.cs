/*
 * Sends analytics events as JSON over HTTP from a persistent singleton object. Set validates its
 * input and builds the endpoint from the app key and event key, and SendJsonRequest adds device
 * fields before a coroutine posts the body.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MinimalJson;

public class NAnalytics : MonoBehaviour
{
	const string URL="https://analytics.example/";
	static NAnalytics _instance = null;
	string _appKey = string.Empty;

	public static NAnalytics GetSharedInstance ()
	{
		if (_instance == null) {
			GameObject go = new GameObject ();
			go.name = "NAnalytics";
			_instance = go.AddComponent <NAnalytics> ();
			GameObject.DontDestroyOnLoad (go);
		}
		return _instance;
	}

	void Start()
	{
		InternetChecker.GetSharedInstance (null);
	}

	public void SetAppKey(string appkey)
	{
		_appKey = appkey;
	}

	public string GetAppKey()
	{
		return _appKey;
	}

	public void Set(string key, JsonObject data)
	{
		// Nothing is sent when data is null or no app key is set; each case only logs an error.
		if (data == null) {
			Debug.LogError ("data is null");
			return;
		}

		if (string.IsNullOrEmpty (_appKey)) {
			Debug.LogError ("app key is null");
			return;
		}

		AnalyticsRequest req = new AnalyticsRequest ();
		req.data = data;

		// The path is the base URL, then the app key, then the event key, each followed by "/".
		string hostname = URL + _appKey + "/" + key + "/";
		SendJsonRequest (hostname, req);
	}

	void SendJsonRequest(string hostname, AnalyticsRequest request)
	{
		JsonObject requestData = request.GetRequestData ();
		var bodyRaw = System.Text.Encoding.UTF8.GetBytes(requestData.ToString());

		var headers = new Dictionary<string, string>();

		headers.Add ("Content-Type", "text/json");

		StartCoroutine(AsyncProtocol(hostname, headers, bodyRaw));
	}

	IEnumerator AsyncProtocol(string connectUrl, Dictionary<string, string> header, byte[] body)
	{
		WWW www = new WWW(connectUrl, body, header);

		yield return www;

		// Failures are only logged, and the reply body is not read.
		if (www.error != null) {
			Debug.LogError(www.error);
		}
	}
}
