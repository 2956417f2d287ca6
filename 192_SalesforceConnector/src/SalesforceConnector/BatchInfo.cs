namespace SalesforceConnector
{
	// Receives the state and ID of a bulk job from a JSON response.
	internal sealed class BatchInfo : IRecordHandler
	{
		private string state = "UNKNOWN";
		private string id = null;

		public string GetState()
		{
			return state;
		}

		public string GetId()
		{
			return id;
		}

		public void ReadFromContext(IStatementContext context)
		{
			state = context.xo().RP("state").ToLower();
			id = context.xo().RP("id");
		}
	}
}
