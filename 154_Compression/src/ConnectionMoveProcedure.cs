namespace Compression {
	// // // // // // // // // // // // // // // // // //
	// 
	//   Provider class used by the DeleteReference operation.
	// 
	// // // // // // // // // // // // // // // // // //
	internal class ConnectionMoveProcedure : ConnectionSetupBase, IRequestPart {
		
		public void Execute(IRequestContext context) {
			ConnectionHelper = new ODataService(context);

			// Check and set the OData version and response format
			ApplyConnectionSettings(context);
			ConnectionHelper.DeleteLink(context.xx("sourceid"), context.xx("destinationid"));
		}

		public string GetSchemaXml() {
			string schema = "";
			return schema;
		}
		
	} // end of class ConnectionMoveProcedure
	
}
