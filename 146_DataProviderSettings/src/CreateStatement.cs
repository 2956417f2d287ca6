/*
 * Parses a statement made of a keyword, a table name and a single alias token, keeps the name, a
 * ClientInfo built from it and the alias, and requires the input to end after the alias.
 */
namespace DataProviderSettings
{
    public class CreateStatement : CommandBase
    {
        public CreateStatement(CommandParser parser, ServiceContext context)
            : base(context)
        {
            // The leading keyword is consumed without checking its text.
            parser.ReadToken();
            this.TableName = parser.ReadName().Text;
            this.Table = new ClientInfo(this.TableName);
            // The alias is whatever token follows the name; no AS keyword is looked for.
            this.alias = parser.ReadToken().Text;
            SqlParser.EnsureEnd(this, parser);
        }
        private CreateStatement(ServiceContext context)
            : base(context)
        {
        }
        private string alias = null;
        public string GetAlias()
        {
            string result = this.alias;
            return result;
        }
        public override object Clone()
        {
            // The private constructor gives Clone an empty instance with a null context, and
            // CopyFrom fills in the base state and the alias.
            CreateStatement result = new CreateStatement(null);
            result.CopyFrom(this);
            object copy = result;
            return copy;
        }
        protected override void CopyFrom(CommandBase source)
        {
            base.CopyFrom(source);
            CreateStatement other = (CreateStatement)source;
            this.alias = other.alias;
        }

        public override void Accept(CommandVisitor visitor)
        {
        }
    }
}
