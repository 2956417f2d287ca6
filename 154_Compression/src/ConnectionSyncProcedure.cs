namespace Compression {
	internal class ConnectionSyncProcedure : ConnectionSetupBase, IRequestPart {
		public void Execute(IRequestContext context) {
			ConnectionHelper = new ODataService(context);

			// Check and set the OData version and response format
			ApplyConnectionSettings(context);
			ConnectionHelper.ReadLinks(context.xx("sourceid"), context.xx("destinationentityset"));
		}

		public string GetSchemaXml() {
			string schema = "";
			return schema;
		}
	} // end of class ConnectionSyncProcedure
}
