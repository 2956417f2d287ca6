/*
 * Base for expression leaves whose value is computed from a list of child expressions. It owns the
 * lazily created child list, the query context and the column built from that context. SetContext
 * stores the context and then asks the subclass for the column, which CreateFrame returns once it
 * exists. Resolving a row is handed to CreateAggregate, and evaluating a row to CreateCountValue;
 * subclasses supply both.
 */
namespace QueryEngine {
    internal abstract class ColumnSourceBase : LeafExpression {
        private ItemList<ExpressionNode2> children;

        private IColumnInfo column;

        private IQueryContext context;

        internal ColumnSourceBase(AggregateTerm term, string GroupByColumnName, IExpression parent) : base(GroupByColumnName, parent) {
            AddObject(term);
        }

        protected IQueryContext GetContext() {
            IQueryContext result = context;
            return result;
        }

        protected override IColumnInfo CreateFrame(int aliases, int keyColIndex) {
            // Until SetContext has built the column, a descriptor is made from the alias count
            // instead.
            IColumnInfo result = ((column != null) ? column : CreateDescriptor(aliases));
            return result;
        }

        public override void Swap(ExpressionNode2 parent, ExpressionNode2 child) {
            // A null parent appends child. Otherwise the first child that is the same object as
            // parent is replaced, and nothing changes when parent is not a child. A null child
            // leaves a null entry in its place.
            ItemList<ExpressionNode2> siblings = GetSiblings();
            if (parent == null) {
                siblings.Add(child);
                return;
            }
            for (int i = 0; i < siblings.CountItems(); i++) {
                ExpressionNode2 node = siblings.GetAt(i);
                if (node == parent) {
                    siblings.SetAt(i, child);
                    break;
                }
            }
        }

        public override ItemList<ExpressionNode2> GetSiblings() {
            // Created on first use, so subclass constructors and later callers all share one list.
            if (children == null) {
                children = new ItemList<ExpressionNode2>();
            }
            ItemList<ExpressionNode2> result = children;
            return result;
        }

        public override bool IsRoot() {
            // True when every child is a root, so a leaf with no children counts as a root.
            foreach (ExpressionNode2 item in GetSiblings().CreateEnumerator()) {
                if (!item.IsRoot()) {
                    return false;
                }
            }
            return true;
        }

        public override void SetContext(IQueryContext processInfo) {
            // The context is stored before CreateColumn runs, so the subclass can read it through
            // GetContext() while building the column and in every later row call.
            context = processInfo;
            column = CreateColumn(processInfo);
        }

        protected override IValueNode ComputeLeafResult(IRow point) {
            IValueNode value = CreateAggregate(point);
            return value;
        }

        public override IValueNode Evaluate(IRow point) {
            IValueNode value = CreateCountValue(point);
            return value;
        }

        protected abstract IColumnInfo CreateColumn(IQueryContext pointData);

        protected abstract IValueNode CreateAggregate(IRow point);

        protected abstract IValueNode CreateCountValue(IRow point);
    }
}
