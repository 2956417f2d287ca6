namespace Compression {
	internal class ConnectionCloseProcedure : ConnectionSetupBase, IRequestPart {
		public void Execute(IRequestContext context) {
			ConnectionHelper = new ODataService(context);
			
			// Check and set the OData version and response format
			ApplyConnectionSettings(context);
			ConnectionHelper.DeleteEntity(context.xx(""));
		}

		
		public string GetSchemaXml() {
			string schema = "";
			
			return schema;
		}
		
	} // end of class ConnectionCloseProcedure
	
}
