namespace Compression {
	internal class ConnectionUrlProcedure : ConnectionSetupBase, IRequestPart {
		public void Execute(IRequestContext context) {
			ConnectionHelper = new ODataService(context);

			// Check and set the OData version and response format
			ApplyConnectionSettings(context);
			ConnectionHelper.CallAction(context.xx("url"));
		}
		
		public string GetSchemaXml() {
			string schema = "";
			return schema;
		}
		
	} // end of class ConnectionUrlProcedure
	
}
