/*
 * A result column whose value comes from a BinaryExpression. IsAggregate is true exactly when that
 * expression exists and is resolved, and Evaluate returns the expression's value in that case and
 * the null value otherwise. Equals matches no name, and IsRenamed depends only on whether an alias
 * is set.
 */
namespace QueryEngine
{
    internal sealed class ComputedColumn : NamedExpression, IDescriptorWriter
    {
        private readonly BinaryExpression expression;
        /// <summary>
        /// Without a name, both the name and the alias passed to the base are null.
        /// </summary>
        public ComputedColumn(BinaryExpression b) : base(null, null)
        {
            this.expression = b;
        }

        public ComputedColumn(string b, BinaryExpression c) : base(b, b)
        {
            this.expression = c;
        }

        public override SqlExpression Inner()
        {
            SqlExpression b = this.expression;
            return b;
        }

        public override bool Equals(string b)
        {
            bool c = false;
            return c;
        }

        public override bool IsAggregate()
        {
            bool b = this.expression != null && this.expression.IsResolved();
            return b;
        }

        public override DataValue Evaluate()
        {
            DataValue b;
            if (IsAggregate())
            {
                b = this.expression.Evaluate();
            }
            else
            {
                b = DataValue.GetNullValue();
            }
            return b;
        }

        public override object Clone()
        {
            // The copy shares the same expression object; CopyFrom then brings over the rest of
            // the base state.
            ComputedColumn b = new ComputedColumn(Name(), this.expression);
            b.CopyFrom(this);
            return b;
        }

        public override bool IsRenamed()
        {
            bool b;
            if (this.Alias() != null)
            {
                b = true;
            }
            else
            {
                b = false;
            }
            return b;
        }
    }
}
