/*
 * Statement node storing one label string, read from the formatter when parsed; Clone rebuilds it
 * through the private constructor, and CopyFrom copies the label.
 */
namespace QueryEngine
{
    internal class LabelStatement : ISqlExpression
    {
        private string label;
        public LabelStatement(AggregateFormatter b, IQueryTranslator c) : base(c)
        {
            b.y();
            label = b.a();
            ParameterKind.q(this, b);
        }

        private LabelStatement(IQueryTranslator b) : base(b)
        {
        }

        public string GetLabel()
        {
            string b = label;
            return b;
        }

        public override void Accept(IVisitor b)
        {
        }

        public override object Clone()
        {
            // A null translator is passed here; the base state comes from CopyFrom.
            LabelStatement b = new LabelStatement(null);
            b.CopyFrom(this);
            return b;
        }

        protected override void CopyFrom(ISqlExpression b)
        {
            base.CopyFrom(b);
            LabelStatement c = (LabelStatement)b;
            label = c.label;
        }
    }
}
