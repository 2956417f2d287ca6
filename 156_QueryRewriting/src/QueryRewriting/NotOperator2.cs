namespace QueryRewriting {
    using System.Data.Common;
    /**
     * Logical SQL operator to perform a logical negation.
     */
    internal class NotOperator2 : DelegatingOperator, FilterPredicate, ILeafNode, ITreeNode, IValueHolder, IObjectHolder2 {
        private WrapperNode predicate;
        private bool hidden;
        private TableSource table;
        private IWriterCursor cursor;

        public NotOperator2(WrapperNode expression, ITreeNode operand, TableSource source, bool isHidden) : base("NOT", operand) {
            hidden = isHidden;
            PushValue(expression);
            predicate = expression;
            table = source;
        }

        public TableSource GetSourceB() {
            return table;
        }

        public PredicateNode GetSourceA() {
            return predicate;
        }

        public override void Enter(IWriterCursor A) {
            base.Enter(A);

            cursor = A;

            var B = GetInner();
            if (B != null) {
                // The first item of the inner operand is added as this node's input after the base
                // setup and after the cursor is stored.
                AddItem(B.GetFirst());
            }
        }

        protected override IObjectHolder2 TransformFetchedRow(IObjectHolder2 A) {
            //NOT NULL is always unknown, and hence so is the result of the expression
            IObjectHolder2 result;
            // An empty operand gives Unknown, in line with three-valued logic.
            if (A.IsHeldObjectEmpty()) {
                result = ThreeValuedBoolean.Unknown;
            } else {
                // Only a value equal to True gives False; any other value, even one that is not a
                // boolean, gives True.
                result = A.CompareHeldObject(ThreeValuedBoolean.True, cursor) == 0 ? ThreeValuedBoolean.False : ThreeValuedBoolean.True;
            }

            return result;
        }

        public override bool HasChildren() {
            return true;
        }

        public override bool IsHidden() {
            var allow = base.IsHidden() || hidden;
            return allow;
        }

        public override bool IsSelected() {
            // A node tied to a table counts as selected whatever the base class reports.
            var allow = table != null || base.IsSelected();
            return allow;
        }

        public override string GetCaption() {
            // Returns null when there is no table or no query; otherwise the caption is the query
            // alias.
            var source = table == null ? null : table.GetQuery() == null ? null : table.GetQuery().GetAlias();
            return source;
        }

        protected override IObjectHolder2 TransformForwardRow(IObjectHolder2 A) {
            // Forwarded rows are negated the same way as fetched rows.
            var result = TransformFetchedRow(A);

            return result;
        }
    }
}
