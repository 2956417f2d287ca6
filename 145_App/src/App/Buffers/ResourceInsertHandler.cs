namespace App.Buffers {
    using System.Runtime.CompilerServices;

    /// <summary>
    /// POST /resources/<resource endpoint>
    /// Create a new effect of a statement on a remote object in Oracle ERP
    /// </summary>
    internal class ResourceInsertHandler : GeneratorBase, IItemHandler {
        /// <inherits/>
        public void Insert(IRequestContext connection, IRequestTarget query, RequestContext context) {
            IRowSource source = context.GetRequest();
            // obtain node location and make remote call to insert values            
            string schema = StringHelper.sN(query.to().dr().h(), connection.Mk());            
            string table = query.to().F();
            IQueryResult resource = QueryFactory.g((IRequestBase)connection, connection.Ez(), schema, table, true, false);
            IBindingSet bindings = QueryFactory.W(source, connection.Ez(), schema, table);
            QueryBuilder builder = RestDataService.CreateRestDataSource(query.t(), bindings, resource, query.J());
            // perform the insert
            builder.F();
            // "+" in the built URL is replaced by "%20", so spaces are encoded the way the REST
            // path expects.
            IHttpUrl client = RestDataService.CreateRestClient(connection, StringHelper.bg(builder.L(), "+", "%20"), true);
            client.x("application/vnd.oracle.adf.resourceitem+json");
            HttpPostCall call = new HttpPostCall(client, RestDataService.CreateSqlQueryWithFilter(source, this, "/json/", false, null));
            call.SetListener(new ErrorHandler());
            // This handler sends DELETE, not POST, and then reports one affected row without
            // reading a count from the response.
            call.Delete();
            source.jw("@affectedrows", "1");
            source.fX();
        }

        /// <inherits/>
        public void Finish(IRowSource source) {
            // Do nothing, we don't expect to receive any data
        }
    }

    /// <summary>
    /// POST /resources/<resource endpoint>
    /// </summary>
    internal class AlternateResourceInsertHandler : ResourceInsertHandler {
    }
}
