namespace Compression {
	internal class ConnectionStartProcedure : ConnectionSetupBase, IRequestPart {
		public void Execute(IRequestContext context) {
			ConnectionHelper = new ODataService(context);

			// Check and set the OData version and response format
			ApplyConnectionSettings(context);
			ConnectionHelper.InsertEntity(context.xx(""));
		}

		public string GetSchemaXml() {
			string schema = "";
			return schema;
		}
	} // end of class ConnectionStartProcedure
}
