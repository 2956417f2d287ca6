namespace ProviderMetadata {
	/// <summary>
	/// Supports an overridable algorithm for table extrapolation.
	/// </summary>
	internal abstract class TableSchemaSourceBase : CoreCommand, IRecordOperation, IOperationSink {
		public abstract void PrepareRequest();

		public abstract void ProcessRow(OperationContext doc);

		protected internal ItemList<TableInfo> Tables = new ItemList<TableInfo>();

		/// <summary>
		/// Can be overriden to customize retrieval of tables for the specific
		/// ApiService.
		/// </summary>
		public virtual void Initialize3(ExecutionContext connProps) {
			var supported = ConnectorUtil.ac(connProps);
			if (!supported) {
				return;
			}

			this.InitializeSettings(connProps);
			ExecuteRequest();
			EmitTables();
		}

		public virtual void InitializeSettings(ExecutionContext connProps) {
			base.Initialize(connProps);
			this.HttpMethod = "get";
			this.Path = "/";
		}

		public virtual void ExecuteRequest() {
			this.PrepareRequest();
			this.Settings.BX(ObjectId);
			this.Settings.h(this.Path);
			this.Settings.C(this.HttpMethod);
			ApplyOperation(Registry, Properties, this, this.Settings);
		}

		/// <summary>
		/// Basic method to take the retrieved tables and
		/// output each record according to known metadata.
		/// </summary>
		public virtual void EmitTables() {
			foreach (TableInfo tableDef in this.Tables)
			{
				if (StringHelper.Tm (tableDef.GetSchemaName ())) {
					tableDef.SetSchemaName (Connection.GM ());
				}
				if (StringHelper.Tm (tableDef.GetCatalogName ())) {
					tableDef.SetCatalogName (Connection.Gw ());
				}

				Request.FM("BaseCatalogName", tableDef.GetCatalogName());
				Request.FM("BaseSchemaName", tableDef.GetSchemaName());
				Request.FM("TableName", tableDef.GetTableName());
				Request.FM("Description", tableDef.GetDescription());
				Request.FM("TableType", "TABLE");
				var others = tableDef.GetColumns().n();
				while (others.Ja()) {
					var attribute = (string) others.JD();
					Request.FM(attribute, (string) tableDef.GetColumns().t(attribute));
				}
				Request.Jo();
			}
		}

		public string GetDefaultValue() {
			string currentTableName = null;
			return currentTableName;
		}
	}
}
