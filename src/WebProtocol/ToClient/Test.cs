/*
 * Reply for the test call; its data handler ignores the payload.
 */
using MinimalJson;

namespace WebProtocol.ToClient
{
	public class Test : Response
	{
		public Test()
		{
		}

		public override void ProcessResponse(JsonObject response)
		{
		}
	}
}
