/*
 * Authorize request: sends unique_id with the device OS, model and name, and pairs with the client
 * Authorize reply that captures the auth cookie.
 */
using UnityEngine;
using MinimalJson;

namespace WebProtocol.ToServer
{
	public class Authorize : Request
	{
		public string unique_id = string.Empty;

		public Authorize()
		{
		}

		public override JsonObject GetRequestData ()
		{
			var requestData = new JsonObject();
            // unique_id stays empty unless the caller sets it.
            requestData.add("unique_id", unique_id);
            requestData.add("os", SystemInfo.operatingSystem);
            requestData.add("device_model", SystemInfo.deviceModel);
            requestData.add("device_name", SystemInfo.deviceName);
			return requestData;
        }

		public override WebProtocol.Response GetResponseInstance()
		{
			return new WebProtocol.ToClient.Authorize();
		}
    }
}
