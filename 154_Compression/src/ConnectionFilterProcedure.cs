namespace Compression {
	internal class ConnectionFilterProcedure : ConnectionSetupBase, IRequestPart {
		protected internal bool IncludeProperties = true;
		
		protected internal bool IncludeMetadata = false;

		public void Execute(IRequestContext context) {
			ConnectionHelper = new ODataService(context);

			// Check and set the OData version and response format
			ApplyConnectionSettings(context);

			// Retrive information
			this.IncludeProperties = StringUtil.HL(context.xx("includeproperties"), this.IncludeProperties);
			ConnectionHelper.LoadSchema(this.IncludeProperties, this.IncludeMetadata);
		}

		public string GetSchemaXml() {
			string schema = "";
			return schema;
		}
		
	} // end of class ConnectionFilterProcedure
}
