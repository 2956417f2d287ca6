/*
 * The update case of a merge action. When built by MergeStatement, it holds the SET assignments as
 * column expressions, each carrying its new value.
 */
namespace DataProvider
{
    internal class UpdateAction : MergeAction
    {
        private ItemList2<SqlNode> actionColumns;

        public UpdateAction(ItemList2<SqlNode> columns)
            : base(MergeActionKind.Update)
        {
            actionColumns = columns;
        }

        public ItemList2<SqlNode> GetActionColumns()
        {
            return actionColumns;
        }
    }
}
