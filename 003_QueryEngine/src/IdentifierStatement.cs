/*
 * Statement node holding a single identifier string, taken from the formatter at parse time;
 * copies keep the same string through CopyFrom.
 */
namespace QueryEngine
{
    internal class IdentifierStatement : ISqlExpression
    {
        private string identifier;

        public IdentifierStatement(AggregateFormatter b, IQueryTranslator c) : base(c)
        {
            b.y();

            this.identifier = b.a();
            ParameterKind.q(this, b);
        }

        private IdentifierStatement(IQueryTranslator b) : base(b)
        {
        }

        public override void Accept(IVisitor b)
        {
        }

        public string GetIdentifier()
        {
            string b = this.identifier;
            return b;
        }

        public override object Clone()
        {
            // The private constructor takes a null translator; CopyFrom then fills in the base
            // state and the identifier.
            var eTemp = new IdentifierStatement(null);
            eTemp.CopyFrom(this);
            return eTemp;
        }

        protected override void CopyFrom(ISqlExpression b)
        {
            base.CopyFrom(b);
            IdentifierStatement c = (IdentifierStatement)b;
            this.identifier = c.identifier;
        }
    }
}
