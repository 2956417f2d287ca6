/*
 * Base for operators with one operand: ReplaceOperand stores it, and alias, constancy, binding and
 * cached-column lookup are all passed on to it. BuildEvaluator sends the operand's JT result
 * through ProcessRow, and Evaluate sends the operand's Evaluate result through ProcessOutput, so
 * subclasses shape rows and output without holding the operand themselves. IsConstant, GetAlias,
 * Bind and both evaluators use the operand without a null check, so it has to be set first.
 */
namespace QueryRewriting
{
    /// <summary>
    /// Operator that passes its single operand through, letting subclasses process
    /// each row and each output value.
    /// </summary>
    internal abstract class ForwardingOperator : ExpressionBase2
    {
        private IFieldValue operand;
        private ValueList<IFieldValue> children;

        protected abstract IDataValue ProcessRow(IDataValue value);
        protected abstract IDataValue ProcessOutput(IDataValue value);

        protected ForwardingOperator(string name, IFieldSet source) : base(name, source)
        {
        }

        protected IFieldSet GetSource()
        {
            return this.operand;
        }

        public override void ReplaceOperand(IFieldValue oldOperand, IFieldValue newOperand)
        {
            this.operand = newOperand;
            // Dropping the cache makes GetChildren2 rebuild its one-element list around the new
            // operand.
            this.children = null;
        }

        public override ValueList<IFieldValue> GetChildren2()
        {
            // Built lazily, and stays null while no operand is set.
            if (this.children == null && this.operand != null)
            {
                this.children = new ValueList<IFieldValue>();
                this.children.Add(this.operand);
            }
            return this.children;
        }

        public override bool IsConstant()
        {
            return this.operand.IsConstant();
        }

        public override string GetAlias()
        {
            return this.operand.GetAlias();
        }

        public override void Bind(IExecutionContext context)
        {
            this.operand.Bind(context);
        }

        protected override IDataValue BuildEvaluator(IRowList2 rows)
        {
            return ProcessRow(this.operand.JT(rows));
        }

        public override IDataValue Evaluate(IRowList2 rows)
        {
            return ProcessOutput(this.operand.Evaluate(rows));
        }

        protected override ErrorInfo GetCachedColumn(int index, int offset)
        {
            // Without an operand, the lookup falls back to the base Y(index).
            return this.operand == null ? this.Y(index) : this.operand.pa(index, offset);
        }
    }
}
