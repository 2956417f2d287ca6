/*
 * Extends QueryScope with a Mid item and a Literal kind, both passed in at construction and read
 * back through getters. They are copied on their own when the scope is cloned.
 */
namespace DataProviders
{
	internal class AliasedScope : QueryScope
    {
        private Mid item;
        private Literal kind;
        /// <summary>
        /// This constructor leaves item and kind null. Clone uses it and then fills every field
        /// through CopyFrom.
        /// </summary>
        public AliasedScope(SqlDialect dialect) : base(dialect)
        {
        }
        public AliasedScope(Mid item, Literal kind, ExprList<ExprNode> sources, ValueExpr where, ValueExpr condition, ExprList<OrderItem> joins, ExprList<SqlExpr> filters, bool grouped, ExprList<Mid> items, ExprList<Literal> parameters, bool distinct, SqlExpr first, SqlExpr second, bool flag, SqlDialect dialect) : base(sources, where, condition, joins, filters, grouped, items, parameters, distinct, first, second, flag, dialect)
        {
            this.item = item;
            this.kind = kind;
        }
        public Literal GetKind()
        {
            Literal result = this.kind;
            return result;
        }
        public Mid GetItem()
        {
            Mid result = this.item;
            return result;
        }
        public override object Clone()
        {
            AliasedScope copy = new AliasedScope((SqlDialect)null);
            copy.CopyFrom(this);
            return copy;
        }
        protected override void CopyFrom(CommandParameters other)
        {
            base.CopyFrom(other);
            AliasedScope source = (AliasedScope)other;
            // base.CopyFrom runs first. The item is then copied through GetObject, which builds a
            // new Mid, and kind is copied through Mk; a null stays null.
            this.item = source.item == null ? null : (Mid)source.item.GetObject();
            this.kind = source.kind == null ? null : (Literal)source.kind.Mk();
        }
    }
}
