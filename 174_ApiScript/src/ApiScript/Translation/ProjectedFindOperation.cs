/*
 * A find whose projection is narrowed to the table's columns. ApplyContext fills the base
 * properties straight from the request instead of calling base.ApplyContext, and AppendQuery hands
 * the query writing to a ProjectedFindCommand.
 */
namespace ApiScript.Translation {
    internal sealed class ProjectedFindOperation : FindOperation {
        private readonly TableReference table;

        public ProjectedFindOperation(DatabaseSession session, ConnectionSettings settings, TableReference table) : base(session, settings) {
            this.table = table;
        }

        protected internal override void ApplyContext(FindRequest request) {
            // The first column is a reference named by table.GetCollectionName(). Request columns
            // are added only when shape.nI() is true, and then only those with a non-null RN()
            // whose name differs from shape.G().
            DocumentList<Document> columns = new DocumentList<Document>();
            ColumnReference idColumn = new ColumnReference(table.GetCollectionName());
            columns.Add(idColumn);
            QueryShape shape = request.RF();
            if (shape.nI()) {
                for (int index = 0; index < request.RW().j(); index++) {
                    Document column = request.RW().c(index);
                    bool include = false;
                    if (column.RN() != null && !StringHelper.SY(shape.G(), column.E())) {
                        include = true;
                    }
                    if (include) {
                        columns.Add(column);
                    }
                }
            }
            Server = QueryShape.d(null, shape.n(), table.Name).d();
            Batch = columns;
            ReadPreference = request.RR();
            Context = request;
            // The request is cast to QueryState here, so any other request type throws
            // InvalidCastException.
            BatchIndex = ((QueryState) request).t();
            Limit = ((QueryState) request).o();
        }

        protected internal override void AppendQuery(BsonWriter writer, BinaryExpression query) {
            ProjectedFindCommand command = new ProjectedFindCommand(Cluster, Options, table);
            // The command receives Context, so ApplyContext must have run before this is called.
            command.ApplyContext(Context);
            command.AppendQuery(writer, query);
        }
    }
}
