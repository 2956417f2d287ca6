/*
 * Holds a name, an alias and two SqlExpr lists (onItems and usingItems). All four are fixed at
 * construction and exposed only through getters; nothing here checks or combines them.
 */
namespace DataProviders
{
	public class JoinClause
    {
        private readonly ExprList<SqlExpr> usingItems;
        private readonly ExprList<SqlExpr> onItems;
        private readonly string name;
        private readonly string alias;
        /// <summary>
        /// The short form leaves alias and usingItems null, so callers of GetAlias and
        /// GetUsingItems must handle null.
        /// </summary>
        public JoinClause(string name, ExprList<SqlExpr> onItems) : this(name, (string)null, onItems, (ExprList<SqlExpr>)null)
        {
        }
        public JoinClause(string name, string alias, ExprList<SqlExpr> onItems, ExprList<SqlExpr> usingItems)
        {
            this.name = name;
            this.alias = alias;
            this.onItems = onItems;
            this.usingItems = usingItems;
        }
        public ExprList<SqlExpr> GetUsingItems()
        {
            ExprList<SqlExpr> result = this.usingItems;
            return result;
        }
        public ExprList<SqlExpr> GetOnItems()
        {
            ExprList<SqlExpr> result = this.onItems;
            return result;
        }
        public string GetAlias()
        {
            string result = this.alias;
            return result;
        }
        public string GetName()
        {
            string result = this.name;
            return result;
        }
    }
}
