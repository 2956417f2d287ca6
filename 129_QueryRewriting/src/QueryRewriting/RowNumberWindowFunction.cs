/*
 * Implements _ROW_NUMBER_ as a window function with one synthetic argument, whose per-row value
 * comes from the evaluation context. Both combine methods pass that first value through.
 */
namespace QueryRewriting
{
    internal sealed class RowNumberWindowFunction : WindowFunctionBase
    {
        /// <summary>
        /// Stays at int.MaxValue until SetRowNumber stores a number, which happens only when fC()
        /// returns null.
        /// </summary>
        private int rowNumber = int.MaxValue;
        public RowNumberWindowFunction(Call call, QueryNode parent) : base(call, "_ROW_NUMBER_", parent)
        {
            // Adds the synthetic argument through qR; the combine methods read index 0 of the
            // values list.
            this.qR(null, new RowNumberArgument((QueryNode)this));
        }
        protected override Column BindRow(QueryContext2 context)
        {
            // Builds the column metadata itself instead of going through the base BindRow.
            Column column = new ColumnInfo(-1, "", "", "", "", fw(), vN(), 11, 0, 11, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return column;
        }
        protected override IWindowValue CombineRowValues(CacheList<IWindowValue> values, object key)
        {
            IWindowValue value = values.ai(0);
            return value;
        }
        protected override IWindowValue CombineFinalValues(CacheList<IWindowValue> values)
        {
            IWindowValue value = values.ai(0);
            return value;
        }
        public override void SetRowNumber(int number)
        {
            if (fC() == null)
            {
                this.rowNumber = number;
            }
        }
        public override int GetRowNumber()
        {
            int number = this.rowNumber;
            return number;
        }
        public sealed class RowNumberArgument : ServerFunctionNode
        {
            /// <summary>
            /// Set by BindRow and read by BuildRowNumberValue, so binding must come first. The
            /// private copy constructor leaves it null on clones.
            /// </summary>
            private QueryContext2 context;
            public RowNumberArgument(QueryNode parent) : base(new Literal(LiteralKind.Null, (string)null), parent, (string)null) { }
            private RowNumberArgument(RowNumberArgument other) : base((ServerFunctionNode)other) { }
            public override void BindRow(QueryContext2 rowContext)
            {
                base.BindRow(rowContext);
                context = rowContext;
            }
            public override IWindowValue BuildRowNumberValue(EvaluationContext evaluationContext)
            {
                IWindowValue value = new ConstantValue((object)evaluationContext.iD(), 11, context.Mj());
                return value;
            }
            protected override Cloneable CloneArgument()
            {
                Cloneable copy = new RowNumberArgument(this);
                return copy;
            }
        }
    }
}
