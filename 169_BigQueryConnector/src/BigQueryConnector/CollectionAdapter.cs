/*
 * Adapts a ColumnExpr expression list to ItemCollectionBase under an owner.
 */
namespace BigQueryConnector
{
    class CollectionAdapter : ItemCollectionBase
    {
        public CollectionAdapter(CollectionOwner owner, ExpressionList<ColumnExpr> items) : base(owner, items) { }
    }
}
