/*
 * Parses a two-token statement: it discards the first token, keeps the second token's text as a
 * name, and then lets NameRules check that the statement ends there. Accept visits nothing.
 * Cloning goes through a private constructor with no dialect, followed by CopyFrom.
 */
namespace DataProvider
{
    public class IdentifierNode : ColumnSchemaRow
    {
        private string name;

        public IdentifierNode(TokenStream tokens, SqlDialect environment)
            : base(environment)
        {
            // The first token is skipped without checking its text.
            tokens.NextToken();
            name = tokens.NextToken()
                .Text;
            NameRules.CheckStatementEnd(this, tokens);
        }

        private IdentifierNode(SqlDialect environment)
            : base(environment)
        {
        }

        public string GetName()
        {
            return name;
        }

        public override void Accept(IVisitor visitor)
        {
        }

        public override object Clone()
        {
            IdentifierNode copy = new IdentifierNode((SqlDialect)null);
            copy.CopyFrom(this);
            return copy;
        }

        /// <summary>
        /// The base state is copied first, then the name. The cast requires the source to be an
        /// IdentifierNode as well.
        /// </summary>
        protected override void CopyFrom(ColumnSchemaRow other)
        {
            base.CopyFrom(other);
            IdentifierNode source = (IdentifierNode)other;
            name = source.name;
        }
    }
}
