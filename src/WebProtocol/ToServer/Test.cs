/*
 * Test request sending only the api field, answered by ToClient.Test.
 */
namespace WebProtocol.ToServer
{
	public class Test : Request
	{
		public Test()
		{
		}

		public override WebProtocol.Response GetResponseInstance()
		{
			return new WebProtocol.ToClient.Test();
		}
	}
}
