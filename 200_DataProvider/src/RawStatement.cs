/*
 * Captures the rest of the input text after the current position as a trimmed string, then drains
 * the token stream. Accept visits nothing. Cloning copies the captured text through CopyFrom, and
 * SetRemainder replaces it.
 */
namespace DataProvider
{
    internal class RawStatement : ColumnSchemaRow
    {
        private string remainder;

        public RawStatement(SqlDialect environment)
            : base(environment)
        {
        }

        public RawStatement(TokenStream tokens, SqlDialect environment)
            : base(environment)
        {
            // GetCount serves as a character offset into ReadString(). For the text 'RUN a b ' at
            // offset 3, the rest is ' a b ', which is trimmed to 'a b'.
            string rest = tokens.ReadString()
                .Substring(tokens.GetCount());
            remainder = rest.Trim();
            // Tokens are read until HasMoreTokens reports true, so nothing after this point is
            // parsed as another statement.
            while (!tokens.HasMoreTokens())
            {
                tokens.NextToken();
            }
        }

        public override void Accept(IVisitor visitor)
        {
        }

        public override object Clone()
        {
            RawStatement copy = new RawStatement((SqlDialect)null);
            copy.CopyFrom(this);
            return copy;
        }

        protected override void CopyFrom(ColumnSchemaRow other)
        {
            base.CopyFrom(other);
            RawStatement source = (RawStatement)other;
            remainder = source.remainder;
        }

        public string GetRemainder()
        {
            return remainder;
        }

        public void SetRemainder(string value)
        {
            remainder = value;
        }
    }
}
