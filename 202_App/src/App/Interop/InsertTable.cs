/*
 * Handles INSERT statements: Execute resolves the target table, the result set, the table mappings
 * stored by TableDiscovery and a statement handler, sets the inherited request flags and
 * connection settings, then runs the inherited Process. While Process runs, the overrides below
 * let the handler supply the parent key, register required columns, veto column updates and
 * rebuild each request URL. When CreateHandler yields no handler, they fall back to the base
 * behaviour.
 */
namespace App.Interop
{
	class InsertTable : InsertOperation, IBatchRequest
	{
		private ResultSet resultSet;
		private KeyValueStore<string, string> tableMappings;
		private QueryNode queryNode;
		private IRequestInfo tableInfo;
		private StatementHandlerBase handler;

		public void Execute(IRequestContext context)
		{
			BusinessCentralProvider provider = new BusinessCentralProvider();
			this.bv(context);
			IQueryContext query = (IQueryContext)this.C.QD("query");
			this.queryNode = query.U().AC();
			this.resultSet = DataAccessHelper.x(context, this.queryNode.c());
			this.tableInfo = BusinessCentralProvider.GetCompanyTable(this.dgc, this.C, this.queryNode);
			// Read under the same key TableDiscovery uses when it stores its map from lowercased
			// entity id to table name.
			this.tableMappings = (KeyValueStore<string, string>)DataAccessHelper.Wb(DataAccessHelper.nh(this.C), "tablemappingskey");
			this.g = false;
			this.dga = true;
			this.dgh = this.dgc.uJ("BindOnNavigations", true);
			this.dgg = true;
			provider.ApplyConnectionSettings(context, this.i);
			this.dge = "JSON";
			this.dgd = provider.GetODataVersion(context);
			// Needs the table, result set, query and mappings gathered above.
			this.handler = new StatementHandlerBase.HandlerFactory(this.tableInfo, this.resultSet, query, this.tableMappings).CreateHandler();
			this.Process(context); // inherited
		}

		protected internal override void J(IRequestContext context, KeyValueStore<string, ColumnDef> columns, IBatchRequest request, string name, string parentKey, string baseUrl, string href, BoolNode where)
		{
			// The parentKey argument is never forwarded; ParentKey is passed instead, and it is
			// first replaced by the handler's base URL when a handler exists.
			if (this.handler != null)
			{
				this.ParentKey = this.handler.GetBaseUrl();
			}
			base.J(context, columns, request, name, this.ParentKey, baseUrl, href, where);
		}
		protected internal override void Xb(KeyValueStore<string, ColumnMapping2> columns, IResultSet resultSet, KeyValueStore<string, ColumnMapping2> required, ColumnMapping mapping)
		{
			// The base call comes first, so the handler acts on the column maps as the base left
			// them.
			base.Xb(columns, resultSet, required, mapping);
			if (this.handler != null)
			{
				this.handler.RegisterRequiredColumns(columns, required);
			}
		}
		protected internal override void z(ColumnDef column, string name, IRequestInfo table, string value, KeyValueStore<string, ColumnDef> columns)
		{
			// Columns the handler rejects are dropped from the update without calling the base.
			if (this.handler != null && !this.handler.ShouldUpdateColumn(column))
			{
				return;
			}
			base.z(column, name, table, value, columns);
		}
		protected internal override void ProcessBatch(IRequestContext context)
		{
			// INSERT rejects dgl outright, whereas NavigationTable and SnapshotTable turn it into
			// an OData-Isolation header.
			if (this.dgl)
			{
				throw new ConnectorException("ExecuteInsert", "Atomic batch operations are not supported in INSERT statements. Consider setting EnableAtomicBatchOperations to false.");
			}
			base.ProcessBatch(context);
		}
		protected internal override void AddRequest(
			int index,
			string method,
			BatchRequestBuilder builder,
			IResultSet resultSet,
			ColumnMapping mapping,
			string url)
		{
			if (this.handler != null)
			{
				// The incoming url is discarded whenever a handler exists.
				url = this.handler.BuildUrl(resultSet, mapping);
			}
			base.AddRequest(index, method, builder, resultSet, mapping, url);
		}
		public string GetNullValue()
		{
			string r = "";
			return r;
		}
	}
}
