/*
 * Parses a keyword followed by a database name token, keeps the name and requires the statement to
 * end after it; visiting does nothing.
 */
namespace DataProviderSettings
{
    public class UseStatement : CommandBase
    {
        public UseStatement(CommandParser parser, ServiceContext context)
            : base(context)
        {
            // The keyword is consumed without checking, and the next token is taken as the name
            // whatever it is.
            parser.ReadToken();
            this.databaseName = parser.ReadToken().Text;
            SqlParser.EnsureEnd(this, parser);
        }
        private UseStatement(ServiceContext context)
            : base(context)
        {
        }
        public override void Accept(CommandVisitor visitor)
        {
        }
        private string databaseName = null;
        public string GetDatabaseName()
        {
            string result = this.databaseName;
            return result;
        }
        public override object Clone()
        {
            // The private constructor lets Clone create an empty instance that CopyFrom fills with
            // the base state and the name.
            UseStatement result = new UseStatement(null);
            result.CopyFrom(this);
            object copy = result;
            return copy;
        }
        protected override void CopyFrom(CommandBase source)
        {
            base.CopyFrom(source);
            UseStatement other = (UseStatement)source;
            this.databaseName = other.databaseName;
        }
    }
}
