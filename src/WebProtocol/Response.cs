/*
 * Base reply with code and message; subclasses override hooks reading JSON data or WWW headers.
 */
using UnityEngine;
using MinimalJson;

namespace WebProtocol
{
	public class Response
	{
		public int code;
		public string message = string.Empty;

		public Response()
		{
		}

		public virtual void ProcessResponse(JsonObject response)
		{
		}

		public virtual void ProcessWWW(WWW www)
		{
		}
	}
}
