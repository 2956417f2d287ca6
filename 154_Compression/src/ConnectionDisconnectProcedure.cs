namespace Compression {
	internal class ConnectionDisconnectProcedure : ConnectionSetupBase, IRequestPart {
		public void Execute(IRequestContext context) {
			ConnectionHelper = new ODataService(context);

			// Check and set the OData version and response format
			ApplyConnectionSettings(context);
			ConnectionHelper.LoadServiceDocument();
		}

		public string GetSchemaXml() {
			string schema = "";
			return schema;
		}
		
	} // end of class ConnectionDisconnectProcedure
}
