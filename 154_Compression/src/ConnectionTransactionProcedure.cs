/*
 * Runs the shared setup and then LoadFeed(true) on a new ODataService. GetCurrentConnection and
 * Disconnect act on that service, and before Execute has created it they return null or do
 * nothing.
 */
namespace Compression {
	internal class ConnectionTransactionProcedure : ConnectionSetupBase, IRequestPart {
		public void Execute(IRequestContext context) {
			ConnectionHelper = new ODataService(context);
			
			// Check and set the OData version and response format
			ApplyConnectionSettings(context);
			ConnectionHelper.LoadFeed(true);
		}
		
		public RecordEntry GetCurrentConnection() {
			RecordEntry feed = ((ConnectionHelper != null) ? ConnectionHelper.GetFeed() : null);

			return feed;
		}
		public void Disconnect() {
			if (ConnectionHelper != null)
				ConnectionHelper.ClearFeed();
		}
		

		public string GetSchemaXml() {
			string schema = "";
		
			return schema;
		}
	} // end of class ConnectionTransactionProcedure
}
