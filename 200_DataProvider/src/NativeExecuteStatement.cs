/*
 * Parses a statement made of the NativeExecute keyword followed by one token, whose text is kept
 * verbatim as the command text, and rejects a further token. Accept visits nothing. Cloning goes
 * through the dialect-less constructor plus CopyFrom.
 */
using System;

namespace DataProvider
{
    public class NativeExecuteStatement : ColumnSchemaRow
    {
        private string commandText;
        /// <summary>
        /// This is the keyword the parsing constructor expects at the start of the statement.
        /// </summary>
        public static readonly string NativeExecuteKeyword = "NativeExecute";

        public NativeExecuteStatement(SqlDialect environment)
            : base(environment)
        {
        }

        public NativeExecuteStatement(TokenStream tokens, SqlDialect environment)
            : base(environment)
        {
            tokens.Expect(NativeExecuteKeyword);
            // The whole command must arrive as a single token. An empty token means the input
            // ended right after the keyword.
            Token token = tokens.NextToken();
            if (token.IsEmpty())
            {
                throw ErrorFormatter.CreateException("QueryException", "Expected a native statement after 'NativeExecute', but statement ended prematurely.", new object[0]);
            }
            commandText = token.Text;
            token = tokens.PeekToken();
            // After the command text, parsing fails unless HasMoreTokens reports true or the next
            // token is Token.Empty, so a further real token is reported as unexpected.
            if (!(tokens.HasMoreTokens() || token.Equals(Token.Empty)))
            {
                throw ErrorFormatter.CreateException("QueryException", "Unexpected token encountered: [{0}].", new object[] { token.Text });
            }
        }

        public string GetCommandText()
        {
            return commandText;
        }

        public override void Accept(IVisitor visitor)
        {
        }

        public override object Clone()
        {
            NativeExecuteStatement copy = new NativeExecuteStatement((SqlDialect)null);
            copy.CopyFrom(this);
            return copy;
        }

        protected override void CopyFrom(ColumnSchemaRow other)
        {
            base.CopyFrom(other);
            NativeExecuteStatement source = (NativeExecuteStatement)other;
            commandText = source.GetCommandText();
        }
    }
}
