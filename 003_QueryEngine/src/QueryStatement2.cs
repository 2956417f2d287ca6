/*
 * Statement node whose only own data is a position string, read after the QUERY step when it is
 * parsed from a formatter.
 */
namespace QueryEngine
{
    internal class QueryStatement2 : ISqlExpression
    {
        private string position;
        public QueryStatement2(IQueryTranslator b) : base(b)
        {
        }

        public string GetPosition()
        {
            string b = this.position;
            return b;
        }

        public override void Accept(IVisitor b)
        {
        }

        public QueryStatement2(AggregateFormatter b, IQueryTranslator c) : base(c)
        {
            b.y();
            b.E("QUERY");
            this.position = b.a();
        }

        public override object Clone()
        {
            // Built with a null translator, then filled by CopyFrom, which copies the base state
            // and the position string.
            QueryStatement2 b = new QueryStatement2(null);
            b.CopyFrom(this);
            return b;
        }

        protected override void CopyFrom(ISqlExpression b)
        {
            base.CopyFrom(b);
            QueryStatement2 c = (QueryStatement2)b;
            this.position = c.position;
        }
    }
}
