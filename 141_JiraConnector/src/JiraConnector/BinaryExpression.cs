/*
 * Base for nodes with a left and a right operand. Subclasses supply CombineValues for per-row
 * evaluation and CombineAggregates for reading finished aggregates, and both paths evaluate the
 * left side before the right. The children list is cached and rebuilt lazily after either side
 * changes.
 */
namespace JiraConnector
{
    internal abstract class BinaryExpression : LeafExpression
    {
        private IExpressionNode left;

        private IExpressionNode right;

        /// <summary>
        /// Cache for GetChildren; both setters reset it to null so the next call rebuilds it.
        /// </summary>
        private EntryList<IExpressionNode> children;

        protected abstract IValue CombineValues(IValue leftValue, IValue rightValue);

        protected abstract IValue CombineAggregates(IValue leftValue, IValue rightValue);

        protected BinaryExpression(string name, IExpression innerExpression) : base(name, innerExpression)
        {
        }

        internal void SetLeftChild(IExpressionNode node)
        {
            left = node;
            children = null;
        }

        internal void SetRightChild(IExpressionNode node)
        {
            right = node;
            children = null;
        }

        internal IExpressionNode GetLeftChild()
        {
            return left;
        }

        internal IExpressionNode GetRightChild()
        {
            return right;
        }

        /// <summary>
        /// Compares by reference and checks both sides, so a node used as both operands is replaced
        /// on both.
        /// </summary>
        public override void ReplaceChild(IExpressionNode oldNode, IExpressionNode newNode)
        {
            if (left == oldNode)
            {
                SetLeftChild(newNode);
            }

            if (right == oldNode)
            {
                SetRightChild(newNode);
            }
        }

        /// <summary>
        /// A missing operand counts as constant, so a node with no operands reports itself
        /// constant.
        /// </summary>
        public override bool IsConstant()
        {
            return (left == null || left.IsConstant()) && (right == null || right.IsConstant());
        }

        public override void Bind(IEvalContext context)
        {
            if (left != null)
            {
                left.Bind(context);
            }

            if (right != null)
            {
                right.Bind(context);
            }
        }

        /// <summary>
        /// Returns null when both sides are missing. Otherwise it builds the list once, left before
        /// right, and returns that same instance until a setter clears it, so every caller shares
        /// one list.
        /// </summary>
        public override EntryList<IExpressionNode> GetChildren()
        {
            if (children != null)
            {
                return children;
            }

            if (!(left == null && right == null))
            {
                children = new EntryList<IExpressionNode>();
                if (left != null)
                {
                    children.Add(left);
                }

                if (right != null)
                {
                    children.Add(right);
                }
            }

            return children;
        }

        /// <summary>
        /// Both operands must be set, checked by Guard.Assert, and each is evaluated against the
        /// same row.
        /// </summary>
        protected override IValue ComputeValue(IValueRow row)
        {
            Guard.Assert(left != null && right != null);
            return CombineValues(left.Evaluate(row), right.Evaluate(row));
        }

        public override IValue EvaluateAggregate(IValueRow row)
        {
            Guard.Assert(left != null && right != null);
            return CombineAggregates(left.EvaluateAggregate(row), right.EvaluateAggregate(row));
        }
    }
}
