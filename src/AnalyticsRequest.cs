/*
 * Attaches device identifier, OS, device model and a UTC timestamp to caller-supplied analytics
 * JSON.
 */
using System;
using UnityEngine;
using MinimalJson;

public class AnalyticsRequest
{
	public JsonObject data;

	string GetDatetime()
	{
		DateTime now = DateTime.UtcNow;
		// The 's' format gives seconds precision, and {1:000} appends zero-padded milliseconds, so
		// 7 ms becomes ".007".
		return string.Format("{0}.{1:000}", now.GetDateTimeFormats('s')[0], now.Millisecond);
	}

	public JsonObject GetRequestData()
	{
		// data must be assigned before this call; fields are added to that same object.
		data.add("uuid", SystemInfo.deviceUniqueIdentifier);
		data.add("os", SystemInfo.operatingSystem);
		data.add("device_model", SystemInfo.deviceModel);
		data.add("created_at", GetDatetime());
		return data;
	}

	public AnalyticsResponse GetResponseInstance()
	{
		return new AnalyticsResponse();
	}
}
