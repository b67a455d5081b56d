/*
 * Base outgoing request: subclasses override the JSON payload and the matching Response that
 * parses replies.
 */
using MinimalJson;

namespace WebProtocol
{
	public class Request
	{
		public bool isReceivedCookie = true;
		public int api_version = 1;

		public Request()
		{
		}

		public virtual JsonObject GetRequestData()
		{
			return new JsonObject();
		}

		public virtual Response GetResponseInstance()
		{
			return null;
		}
	}
}
