/*
 * Base for expressions computed directly from a row: EvaluateRow forwards to ComputeValue, there
 * is no raw text, both width bounds are int.MaxValue, and the node is its own single operand.
 */
namespace JiraConnector
{
    internal abstract class LeafExpression : ExpressionNode, IExpressionNode
    {
        protected abstract IValue ComputeValue(IValueRow row);

        protected LeafExpression(string name, IExpression innerExpression) : base(name, innerExpression)
        {
        }

        protected override IValue EvaluateRow(IValueRow row)
        {
            return ComputeValue(row);
        }

        /// <summary>
        /// Null here makes BuildColumnDescriptor fall back to an empty string.
        /// </summary>
        public override string GetRawText()
        {
            return null;
        }

        public override int GetMinWidth()
        {
            return int.MaxValue;
        }

        public override int GetMaxWidth()
        {
            return int.MaxValue;
        }

        public override IExpression[] GetOperands()
        {
            return new IExpression[] { this };
        }
    }
}
