namespace ProviderMetadata {
	using System.Collections.Generic;

    /// <summary>
	/// Supports an overridable algorithm for view extrapolation.
	/// </summary>
	internal abstract class ViewSchemaSourceBase : CoreCommand, IRecordOperation, IOperationSink, IMetadataSource {
		public abstract void PrepareRequest();

		public abstract void ProcessRow(OperationContext doc);

		protected internal IList<TableInfo> Views = new ItemList<TableInfo>();

		/// <summary>
		/// Can be overriden to customize retrieval of views for the specific
		/// ApiService.
		/// </summary>
		public virtual void Initialize4(ExecutionContext connProps) {
			if (!ConnectorUtil.aO(connProps)) {
				return;
			}

			InitializeSettings(connProps);
			ExecuteRequest();
			EmitViews();
		}

		public virtual void InitializeSettings(ExecutionContext connProps) {
			base.Initialize(connProps);
			this.HttpMethod = "get";
			this.Path = "/";
		}

		public virtual void ExecuteRequest() {
			this.PrepareRequest();
			this.Settings.BX(base.ObjectId);
			this.Settings.h(this.Path);
			this.Settings.C(this.HttpMethod);
			ApplyOperation(Registry, Properties, this, this.Settings);
		}

		public string GetDefaultValue() {
			string currentTableName = null;
			return currentTableName;
		}

		/// <summary>
		/// Basic method to take the retrieved views and
		/// output each record according to known metadata.
		/// </summary>
		public virtual void EmitViews() {
			foreach (TableInfo tableDef in this.Views) {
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
				Request.FM("TableType", "VIEW");
				var others = tableDef.GetColumns().n();
				while (others.Ja()) {
					var attribute = (string) others.JD();
					Request.FM(attribute, (string) tableDef.GetColumns().t(attribute));
				}
				Request.Jo();
			}
		}
	}
}
