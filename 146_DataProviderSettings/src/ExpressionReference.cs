/*
 * Wraps a BinaryExpression as a named derived column. The operand value it exposes is the wrapped
 * expression itself, and its value comes from evaluating that expression unless IsNull reports
 * true. Matching by name through Equals(string) never succeeds, and Clone gives the copy the same
 * wrapped expression.
 */
namespace DataProviderSettings
{
    internal sealed class ExpressionReference : CommandNode, IDerivedColumn
    {
        /// <summary>
        /// This form passes null for both base names, so the column has no name.
        /// </summary>
        public ExpressionReference(BinaryExpression operation) : base(null, null)
        {
            this.operation = operation;
        }
        public ExpressionReference(string name, BinaryExpression operation)
            : base(name, name)
        {
            this.operation = operation;
        }
        private readonly BinaryExpression operation;


        public override EntityLink GetOperandValue()
        {
            EntityLink result = this.operation;
            return result;
        }
        public override bool Equals(string name)
        {
            bool result = false;
            return result;
        }
        public override bool IsNull()
        {
            // True only when an operation exists and that operation itself reports IsNull.
            bool result = this.operation != null && this.operation.IsNull();
            return result;
        }
        public override ColumnMapping GetValue()
        {
            ColumnMapping result;
            if (!this.IsNull())
            {
                result = this.operation.GetValue();
            }
            else
            {
                result = ColumnMapping.CreateNull();
            }
            return result;
        }
        public override object Clone()
        {
            // The copy keeps this column's name and shares the same operation object; CopyFrom
            // then brings over the base state.
            ExpressionReference result = new ExpressionReference(this.GetName(), this.operation);
            result.CopyFrom(this);
            object copy = result;
            return copy;
        }
        public override bool HasOperation()
        {
            bool result;
            // Reports whether GetOperation returns a non-null value.
            if (this.GetOperation() != null)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
