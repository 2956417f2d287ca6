/*
 * Runs statements against navigation-based tables. Execute prepares the inherited request flags,
 * connection settings and OData version, resolves the company table, the mappings stored by
 * TableDiscovery and a statement handler, and then runs the inherited Process. A
 * ConnectorException whose text contains "Resource not found" surfaces as a DeleteFailedException.
 * The overrides route base URLs, column updates, required columns and per-request URLs through the
 * handler when one exists. They also choose the stored href for the Company table and turn dgl
 * into a snapshot isolation header before batching.
 */
using System;


namespace App.Interop
{
	class NavigationTable : tcO, IBatchRequest
	{
		private QueryNode queryNode;
		private IRequestInfo tableInfo;
		private IQueryContext query;
		private ResultSet resultSet;
		private KeyValueStore<string, string> tableMappings;
		private StatementHandlerBase handler;
		public void Execute(IRequestContext context)
		{
			BusinessCentralProvider provider = new BusinessCentralProvider();
			this.bv(context);
			this.g = false;
			this.dga = true;
			this.dgh = this.dgc.uJ("BindOnNavigations", true);
			this.dgg = true;
			provider.ApplyConnectionSettings(context, this.i);
			this.dge = "JSON";
			this.dgd = provider.GetODataVersion(context);
			this.query = (IQueryContext)this.C.QD("query");
			this.queryNode = query.Kf().AC();
			this.tableInfo = BusinessCentralProvider.GetCompanyTable(this.dgc, this.C, this.queryNode);
			this.tableMappings = (KeyValueStore<string, string>)DataAccessHelper.Wb(DataAccessHelper.nh(this.C), "tablemappingskey");
			this.resultSet = DataAccessHelper.x(this.C, this.queryNode.c());
			this.handler = new StatementHandlerBase.HandlerFactory(this.tableInfo, this.resultSet, this.query, this.tableMappings).CreateHandler();
			try
			{
				this.Process(context); // inherited
			}
			catch (ConnectorException e) {
			// Only the text from ts is matched, and the new exception carries only that text.
			string message = StringHelper.ts(e);
			if (message.Contains("Resource not found")) {
				throw new DeleteFailedException(message);
			}
			// Any other ConnectorException is rethrown unchanged, keeping its stack.
			throw;
			}
		}
		protected internal override void J(IRequestContext context, KeyValueStore<string, ColumnDef> columns, IBatchRequest request, string name, string parentKey, string baseUrl, string href, BoolNode where)
		{
			if (this.handler != null)
			{
				// Unlike InsertTable, which swaps the parent key, this path replaces baseUrl and
				// forwards parentKey as given.
				baseUrl = this.handler.GetBaseUrl();
			}
			base.J(context, columns, request, name, parentKey, baseUrl, href, where);
		}
		protected internal override void z(ColumnDef column, string name, IRequestInfo table, string value, KeyValueStore<string, ColumnDef> columns)
		{
			// Columns the handler rejects are skipped without calling the base.
			if (this.handler != null && !this.handler.ShouldUpdateColumn(column))
			{
				return;
			}
			base.z(column, name, table, value, columns);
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
				// The handler's URL replaces the incoming one whenever a handler exists.
				url = this.handler.BuildUrl(resultSet, mapping);
			}
			base.AddRequest(index, method, builder, resultSet, mapping, url);
		}
		protected internal override void Xb(KeyValueStore<string, ColumnMapping2> columns, IResultSet resultSet, KeyValueStore<string, ColumnMapping2> required, ColumnMapping mapping)
		{
			// The handler acts on the column maps after the base call.
			base.Xb(columns, resultSet, required, mapping);
			if (this.handler != null)
			{
				this.handler.RegisterRequiredColumns(columns, required);
			}
		}

		protected internal override string h(KeyValueStore<string, ColumnMapping2> columns, IRequestInfo table, double version, bool flag, IBatchResponse response, string url)
		{
			// base.h is used when Dt holds for the Company setting or when xA does not match the
			// table name to Company; otherwise the other:TableHref value that TableDiscovery wrote
			// for the table is returned.
			return StringHelper.Dt(this.dgc.pr("Company")) || !StringHelper.xA(table.P(), "Company") ? base.h(columns, table, version, flag, response, url) : table.tg("other:TableHref");
		}

		protected internal override void ProcessBatch(IRequestContext context)
		{
			if (this.dgl)
			{
				// The header pair goes in at index 0 of the header:name and header:value lists,
				// and dgl is cleared so the base ProcessBatch sees false.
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
