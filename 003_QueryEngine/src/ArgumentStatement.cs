/*
 * Statement node that holds one argument string, read from the formatter during parsing; Clone and
 * CopyFrom carry that string into the copy.
 */
namespace QueryEngine
{
    internal class ArgumentStatement : ISqlExpression
    {
        private string argument;

        public ArgumentStatement(AggregateFormatter b, IQueryTranslator c) : base(c)
        {
            b.y();

            argument = b.a();
            ParameterKind.q(this, b);
        }

        private ArgumentStatement(IQueryTranslator b) : base(b)
        {
        }

        public override void Accept(IVisitor b)
        {
        }

        public string GetArgument()
        {
            string b = argument;
            return b;
        }

        public override object Clone()
        {
            // The copy is built with a null translator through the private constructor, then
            // filled from this instance by CopyFrom.
            var fTemp = new ArgumentStatement(null);
            fTemp.CopyFrom(this);
            return fTemp;
        }

        protected override void CopyFrom(ISqlExpression b)
        {
            base.CopyFrom(b);
            ArgumentStatement c = (ArgumentStatement)b;
            argument = c.argument;
        }
    }
}
