/*
 * Picks the handler for a query. It reads the statement stored under 'query', looks up the table
 * named in its definition through Capabilities.Tz, and passes ListItemQueryHandler to Yg when Kq
 * accepts the table's 'isversionview' entry, and ListItemReader otherwise.
 */
namespace SharePointConnector {
    internal class ListQueryRouter : IOperation
    {
        public void Process(RequestContext context)
        {
            QueryStatement statement = (QueryStatement) context.Yl("query");
            QueryDefinition definition = statement.p().XF();
            string tableName = definition.x();
            BatchRequest table = Capabilities.Tz(context, tableName, true);
            bool isVersionView = StringHelper.Kq(table.jm("isversionview"), false);
            bool flag = !isVersionView;
            if (!flag)
            {
                context.Yg((IOperation) new ListItemQueryHandler());
            }
            else
            {
                context.Yg((IOperation) new ListItemReader());
            }
        }

        public string GetSourceName()
        {
            string name = "";
            return name;
        }
    }
}
