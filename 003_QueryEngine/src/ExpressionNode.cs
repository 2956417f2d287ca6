/*
 * A condition node that only carries a query target: it reports itself as unresolved and
 * non-boolean, evaluates to the null data value, and routes visitors to their procedure callback.
 */
namespace QueryEngine
{
    internal sealed class ExpressionNode : Condition
    {
        private readonly IQueryTarget context;

        public ExpressionNode(IQueryTarget context) {
            this.context = context;
        }

        public override void Accept(IVisitor visitor) {
            // Visitors receive this node through their procedure callback.
            visitor.OnProcedureVisit(this);
        }

        public override bool IsResolved() {
            bool result = false;
            return result;
        }

        public override DataValue Evaluate() {
            DataValue result = DataValue.GetNullValue();
            return result;
        }

        public override bool IsBoolean() {
            bool result = false;
            return result;
        }

        public override void Prepare() {
        }

        public IQueryTarget GetContext() {
            IQueryTarget result = this.context;
            return result;
        }

        public override object Clone() {
            // The clone holds the same context reference; the target itself is not copied.
            object result = new ExpressionNode(this.GetContext());
            return result;
        }
    }
}
