namespace Compression {
	internal class ConnectionUploadProcedure : ConnectionSetupBase, IRequestPart {
		
		public void Execute(IRequestContext context) {
			ConnectionHelper = new ODataService(context);

			// Check and set the OData version and response format
			ApplyConnectionSettings(context);
			ConnectionHelper.InvokeOperation(
					context.xx("url"),
					context.xx("urltype"),
					context.xx(""));
		}
		
		public string GetSchemaXml() {
			string schema = "";
			
			return schema;
		}
		
	} // end of class ConnectionUploadProcedure
}
