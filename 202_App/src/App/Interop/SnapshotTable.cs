/*
 * Runs the inherited n for a query after building a statement handler from the company table, the
 * result set, the query and the mappings stored by TableDiscovery. The overrides let that handler
 * supply the base URL and the per-request URLs. They also pick the stored href for the Company
 * table and turn dgl into an OData-Isolation snapshot header before batching.
 */
namespace App.Interop
{
	class SnapshotTable : tht, IBatchRequest
	{
		public void Execute(IRequestContext context)
		{
			this.bv(context);
			IQueryContext query = (IQueryContext)this.C.QD("query");
			QueryNode node = query.KK().AC();
			IRequestInfo table = BusinessCentralProvider.GetCompanyTable(this.dgc, this.C, node);
			KeyValueStore<string, string> tableMappings = (KeyValueStore<string, string>)DataAccessHelper.Wb(DataAccessHelper.nh(this.C), "tablemappingskey");
			ResultSet resultSet = DataAccessHelper.x(this.C, node.c());
			// Assigned before n is called; the overrides fall back to the base when it is null.
			handler = new StatementHandlerBase.HandlerFactory(table, resultSet, query, tableMappings).CreateHandler();
			this.n(context, new BusinessCentralProvider());
		}

		private StatementHandlerBase handler;
		protected internal override string h(KeyValueStore<string, ColumnMapping2> columns, IRequestInfo table, double version, bool flag, IBatchResponse response, string url)
		{
			// Same href choice as NavigationTable.h: the stored other:TableHref only for the
			// Company table with a Company setting present.
			return StringHelper.Dt(this.dgc.pr("Company")) || !StringHelper.xA(table.P(), "Company") ? base.h(columns, table, version, flag, response, url) : table.tg("other:TableHref");
		}
		protected internal override string pY(BoolNode where, IRequestInfo table, double version)
		{
			string baseUrl = this.handler != null ? this.handler.GetBaseUrl() : null;
			// When Dt holds for the handler's URL, including when no handler exists, base.pY
			// decides.
			return !StringHelper.Dt(baseUrl) ? baseUrl : base.pY(where, table, version);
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
				url = this.handler.BuildUrl(resultSet, mapping);
			}
			base.AddRequest(index, method, builder, resultSet, mapping, url);
		}
		protected internal override void ProcessBatch(IRequestContext context)
		{
			if (this.dgl)
			{
				// Writes the pair at index 0 and clears dgl before the base call, as
				// NavigationTable does.
				this.i.pX("header:name", "OData-Isolation", 0);
				this.i.pX("header:value", "snapshot", 0);
				this.dgl = false;
			}
			base.ProcessBatch(context);
		}
		public string GetNullValue()
		{
			string r = "";
			return r;
		}
	}
}
