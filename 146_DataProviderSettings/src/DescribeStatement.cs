/*
 * Parses a keyword followed by one object name token, keeps that name and requires the statement
 * to end right after it; visiting does nothing.
 */
namespace DataProviderSettings
{
    public class DescribeStatement : CommandBase
    {
        public DescribeStatement(CommandParser parser, ServiceContext context)
            : base(context)
        {
            // The first token is skipped without checking it, so the name is always the second
            // token, whatever it is.
            parser.ReadToken();
            this.objectName = parser.ReadToken().Text;
            SqlParser.EnsureEnd(this, parser);
        }
        private DescribeStatement(ServiceContext context)
            : base(context)
        {
        }
        private string objectName = null;
        public string GetObjectName()
        {
            string result = this.objectName;
            return result;
        }
        public override void Accept(CommandVisitor visitor)
        {
        }
        public override object Clone()
        {
            // The private constructor lets Clone build an empty instance without a parser before
            // CopyFrom fills it.
            DescribeStatement result = new DescribeStatement(null);
            result.CopyFrom(this);
            object copy = result;
            return copy;
        }
        protected override void CopyFrom(CommandBase source)
        {
            base.CopyFrom(source);
            DescribeStatement other = (DescribeStatement)source;
            this.objectName = other.objectName;
        }
    }
}
