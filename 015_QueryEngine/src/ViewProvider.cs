/*
 * Abstract source of views: lists names by kind, gives column definitions per view, and rewrites
 * table clauses that name a view.
 */
namespace QueryEngine {
    internal abstract class ViewProvider {

        /// <summary>
        /// Kind strings passed to GetNames; CachedDatabase asks with ViewsKind.
        /// </summary>
        public static readonly string TablesKind = "TABLES";

        public static readonly string ViewsKind = "VIEWS";

        public abstract string[] GetNames(string kind);

        public abstract ColumnDefinition[] GetColumns(string viewName);

        public abstract IQueryClause RewriteTable(IQueryClause table);

        protected ViewProvider() {
        }
    }
}
