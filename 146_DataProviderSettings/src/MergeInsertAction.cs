/*
 * Merge action of kind Insert holding the column list whose nodes carry the values to insert; the
 * list is kept as given, not copied.
 */
namespace DataProviderSettings
{
    internal class MergeInsertAction : MergeAction
    {
        public MergeInsertAction(ColumnList<CommandNode> values)
            : base(MergeActionKind.Insert)
        {
            this.insertValues = values;
        }
        private ColumnList<CommandNode> insertValues = null;
        public ColumnList<CommandNode> GetInsertValues()
        {
            ColumnList<CommandNode> result = this.insertValues;
            return result;
        }
    }
}
