/*
 * Merge action of kind Update holding the SET items, each a column node carrying its new value;
 * the list is kept as given.
 */
namespace DataProviderSettings
{
    internal class MergeUpdateAction : MergeAction
    {
        public MergeUpdateAction(ColumnList<CommandNode> setClauses)
            : base(MergeActionKind.Update)
        {
            this.setClauses = setClauses;
        }
        private ColumnList<CommandNode> setClauses = null;
        public ColumnList<CommandNode> GetSetClauses()
        {
            ColumnList<CommandNode> result = this.setClauses;
            return result;
        }
    }
}
