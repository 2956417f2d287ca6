/*
 * Lists deleted directory users or groups through the Graph deletedItems endpoint. ProcessRequest
 * rewrites the incoming query into a select of the id column, stores it back in the context under
 * "query", applies connection defaults and then runs the base feed query against the deleted-items
 * URL. Only the users and groups tables are accepted, and any other table name raises an error.
 * Errors that are not already a CodedException are wrapped in one with code 500.
 */
using System;

namespace Compression {
    internal class GetDeletedOperation : FeedQueryProcessor, IRequestPart {
        internal static char[] separators;

        public void ProcessRequest(IRequestContext p) {
            base.ConfigureRequest(p);
            ODataVersionSetting = "4.0";
            ((ODataRequestWriter)this).SetDateTimeOffsetFormat("");
            // The rewritten query replaces the original in the context and Query is read back from
            // it, so the base query sees only the id column.
            QueryOperation selectQuery = this.BuildSelectQuery(p);
            p.SetObject("query", selectQuery);
            Query = (QueryOperation)p.GetObject("query");
            AzureAdConnection.ApplyDefaults(Parameters, Connection);
            UrlBuilder = new InlineCountQueryBuilder();
            UseIdUrl = false;
            if (Query.GetStatement().GetColumnList().Contains("*")) {
                IncludeSelect = false;
            }
            string tableName = Query.GetStatement().GetTableName();
            Parameters.Set("tablename", tableName);
            if (StringUtil.EqualsIgnoreCase(tableName, "users") || StringUtil.EqualsIgnoreCase(tableName, "groups")) {
                base.MaxPageSize = 999;
            }
            if (!StringUtil.EqualsIgnoreCase(tableName, "users") && !StringUtil.EqualsIgnoreCase(tableName, "groups")) {
                throw OperationException.CreateError("500", "This table does not support '{0}'.", new object[] { "GetDeleted" });
            }
            // For users the URL is AzureAdConnection.BaseUrl plus this path and user, for groups
            // the path and group; TableHref gets the same URL.
            string deletedPath = "directory/deletedItems/microsoft.graph.";
            if (StringUtil.EqualsIgnoreCase(tableName, "users")) {
                SourceUrl = AzureAdConnection.BaseUrl + deletedPath + "user";
            } else if (StringUtil.EqualsIgnoreCase(tableName, "groups")) {
                SourceUrl = AzureAdConnection.BaseUrl + deletedPath + "group";
            }
            TableHref = SourceUrl;
            UrlBuilder.SetIgnoreCase(false);
            try {
                this.ExecuteQuery(p);
            } catch (Exception ex) {
                string message = StringUtil.GetMessage(ex);
                if (ex is CodedException) {
                    throw;
                }
                throw new CodedException("500", message, ex);
            }
        }

        /// <summary>
        /// Builds a new statement with a single id column and copies WHERE, ORDER BY, GROUP BY,
        /// table name and limit from the original statement, so filters and limits still apply.
        /// </summary>
        private QueryOperation BuildSelectQuery(IRequestContext p) {
            string queryText = null;
            SqlDialect dialect = null;
            IExpressionList<EntityProperty> columns = new IExpressionList<EntityProperty>();
            EntityTypeMarker idMarker = new EntityTypeMarker("id");
            QueryOperation original = (QueryOperation)p.GetObject("query");
            // The text is lowercased before the keyword swap, so GETDELETED FROM Users becomes
            // select id from users.
            queryText = original.GetStatement().ToString().ToLower();
            queryText = queryText.Replace("getdeleted", "select id");
            ExpandExpression statement = new ExpandExpression(dialect);
            idMarker.SetExpression(new ColumnExpression(new ColumnInfo("id", 16, 255)));
            columns.Add(idMarker);
            statement.SetColumns(columns);
            statement.SetWhere(original.GetStatement().GetWhere());
            statement.SetOrderBy(original.GetStatement().GetOrderBy());
            statement.SetGroupBy(original.GetStatement().GetGroupBy());
            statement.SetTableName(original.GetStatement().GetTableName());
            statement.SetLimit(original.GetStatement().GetLimit());
            return new QueryOperation(queryText, statement, OperationKind.Select);
        }

        protected internal QueryOperation Query = null;
        protected internal IRequestContext MaxResults = null;
        protected internal string deletedItemsPath = null;
        protected internal string selection = null;
        protected internal SqlDialect filterNode = null;
        protected internal IExpressionList<EntityProperty> selectItems = new IExpressionList<EntityProperty>();
        protected internal EntityTypeMarker idColumn = new EntityTypeMarker("id");
    }
}
