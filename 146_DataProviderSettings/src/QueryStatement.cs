/*
 * Parses a keyword, a required QUERY keyword and a name token and keeps only the name; visiting
 * does nothing and Clone copies the name through CopyFrom.
 */
namespace DataProviderSettings
{
    public class QueryStatement : CommandBase
    {
        public QueryStatement(ServiceContext context)
            : base(context)
        {
        }
        private string name = null;
        public string GetName()
        {
            string result = this.name;
            return result;
        }

        public override void Accept(CommandVisitor visitor)
        {
        }
        public QueryStatement(CommandParser parser, ServiceContext context)
            : base(context)
        {
            // The first keyword is consumed without checking; tokens after the name are left in
            // the parser for the caller.
            parser.ReadToken();
            parser.Expect("QUERY");
            this.name = parser.ReadToken().Text;
        }
        public override object Clone()
        {
            QueryStatement result = new QueryStatement(null);
            result.CopyFrom(this);
            object copy = result;
            return copy;
        }
        protected override void CopyFrom(CommandBase source)
        {
            base.CopyFrom(source);
            QueryStatement other = (QueryStatement)source;
            this.name = other.name;
        }
    }
}
