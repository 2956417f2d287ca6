namespace App.Buffers {
	using System.Runtime.CompilerServices;

    /// <summary>
    /// POST /resources/<resource endpoint>
    /// Create a new effect of a statement on a remote object in Oracle ERP
    /// </summary>
    internal class ItemInsertHandler : GeneratorBase, IItemHandler {
        // rows returned by the insert
        private IntList<IRowValues> rows = new IntList<IRowValues>();

        private IValueMap columnMap = null;

        /// <inherits/>
        public void InsertItem(IRequestContext connection, IRequestTarget query, RequestContext context) {
            IRowSource source = context.GetRequest();
            // obtain node location and make remote call to insert values            
            string schema = StringHelper.sN(query.tt().dr().h(), connection.Mk());            
            string table = query.tt().F();
            IQueryResult resource = QueryFactory.g((IRequestBase)connection, connection.Ez(), schema, table, true, false);
            IBindingSet bindings = QueryFactory.W(source, connection.Ez(), schema, table);
            QueryBuilder builder = RestDataService.CreateRestDataSource(query.t(), bindings, resource, query.J());
            // perform the insert
            builder.F();
            // Spaces encoded as "+" are rewritten to "%20" for the REST path.
            string url = StringHelper.bg(builder.L(), "+", "%20");
            IHttpUrl client = RestDataService.CreateRestClient(connection, url, true);
            client.x("application/vnd.oracle.adf.resourceitem+json");
            HttpPostCall call = new HttpPostCall(client, RestDataService.CreateSqlQueryWithFilter(source, this, "/json/", false, null));
            call.SetListener(new ErrorHandler());
            call.SetBody(RestDataService.BuildUpdatePayload("/json/", builder.J(), connection, schema, "insert"));
            call.Post();
            // Rows collected through AddRow while the POST response was handled are written to the
            // statement.
            RestDataService.AddRowsToStatement(source, this.rows, this.columnMap);
        }

        /// <inherits/>
        public void AddRow(IRowSource source) {
            if (this.columnMap == null) {
                // The column map is taken from the first row only and is then reused for all later
                // rows.
                this.columnMap = (IValueMap)source.fG().fN();
            }
            this.rows.Add((IRowValues)source.fG().fi());
        }
    }
}
