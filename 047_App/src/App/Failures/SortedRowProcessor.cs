/*
 * Groups key/value rows by key. The processor supplies a state whose EnsureChild attaches a
 * KeyedNode built from the state's key comparer. MergeEntry then folds each row's value into a
 * per-key slot under that KeyedNode, and it relies on EnsureChild having attached it, since it
 * casts the node's child to KeyedNode.
 */
namespace App.Failures
{
    internal sealed class SortedRowProcessor : RowProcessor
    {
        public SortedRowProcessor(FunctionCall function, ColumnNode column) :
            base (function, column)
        {
        }

        protected override RowProcessor.RowState CreateState(ChildNode node, QueryContext context)
        {
            RowProcessor.RowState state = new SortedRowState(node.ResolveColumn(-1, 1), context);
            return state;
        }

        private sealed class SortedRowState : RowProcessor.RowState
        {
            public SortedRowState(ColumnInfo column, QueryContext context) :
                base (column, context)
            {
            }

            public override Node EnsureChild(ChildList children, int index, bool create)
            {
                Node node = base.EnsureChild(children, index, create);
                // The KeyedNode is added only while the child count is at most index, so the check
                // uses the count left after the base call.
                if (children.Count <= index)
                {
                    KeyedNode keyed = new KeyedNode(this.GetKeyComparer());
                    node.AddChild(keyed);
                }
                return node;
            }

            public override IQueryVisitable MergeEntry(Node node, IQueryVisitable entry)
            {
                // Column 0 holds the grouping key and column 1 the value to accumulate; any other
                // entry type throws InvalidCastException here.
                KeyValueRow row = (KeyValueRow)entry;
                IQueryVisitable keyValue = row.GetValue(0);
                IQueryVisitable value = row.GetValue(1);
                RowKey key = KeyFactory.Create(keyValue);
                KeyedNode keyed = (KeyedNode)node.GetChild();
                IValueSlot slot;
                // The first row for a key creates its slot; later rows with an equal key reuse it,
                // so duplicates accumulate together.
                if (!keyed.ContainsKey(key))
                {
                    slot = new ValueSlot(0, true, key);
                    keyed.Add(key, slot);
                }
                else
                {
                    slot = keyed.Get(key);
                }
                slot.Accumulate(value);
                // The node itself is returned, not the slot, so later entries merge into the same
                // node.
                IQueryVisitable result = node;

                return result;
            }
        }
    }
}
