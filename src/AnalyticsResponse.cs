/*
 * Placeholder response handler that ignores the analytics reply.
 */
using MinimalJson;

public class AnalyticsResponse
{
	public void ProcessResponse(JsonObject response)
	{
	}
}
