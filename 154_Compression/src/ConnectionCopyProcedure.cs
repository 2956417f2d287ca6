namespace Compression {
	// // // // // // // // // // // // // // // // // //
	// 
	//   Provider class used by the CreateReference operation.
	// 
	// // // // // // // // // // // // // // // // // //
	internal class ConnectionCopyProcedure : ConnectionSetupBase, IRequestPart {
		public void Execute(IRequestContext context) {
			ConnectionHelper = new ODataService(context);

			// Check and set the OData version and response format
			ApplyConnectionSettings(context);
			ConnectionHelper.AddLink(context.xx("sourceid"),
					context.xx("destinationid"),
					context.xx("destinationentityset"));
		}

		public string GetSchemaXml() {
			string schema = "";
			return schema;
		}
		
	} // end of class ConnectionCopyProcedure
}
