/*
 * Parses EXEC or EXECUTE calls with an optional comma-separated parameter list, and renders them
 * back as EXEC proc name = value, .... The procedure name is stored in the inherited defaultKind
 * and keyword fields. Each parameter is stored in selectItems as a ColumnAssignment holding its
 * name and value token. Placeholders and unnamed literals receive generated @n names from
 * parameterCounter.
 */
using System;
using System.Data.SqlTypes;
using System.Security.Principal;
using SecureStorage;

namespace SecureStorage {
    internal class StoredProcedureStatement : QueryBuilder
    {

        public StoredProcedureStatement()
        {
        }

        public StoredProcedureStatement(SqlTokenizer tokenizer)
        {
            ReadProcedureName(tokenizer);
            ReadParameters(tokenizer);
        }

        private void ReadProcedureName(SqlTokenizer tokenizer)
        {
            Token token = tokenizer.ReadToken();

            // EXEC with nothing after it is rejected; a name is required even though parameters
            // are optional.
            if (token.IsEmpty())
            {
                throw tokenizer.CreateError(ErrorFactory.Format("Expected stored procedure name but statement ended prematurely."));
            }

            defaultKind = token;
            keyword = token.Text;
        }

        private void ReadParameters(SqlTokenizer tokenizer)
        {
            // Having no parameters is allowed, which leaves selectItems empty.
            if (tokenizer.IsAtEnd())
            {
                return;
            }

            while (true)
            {
                Token name = tokenizer.ReadToken();
                Token value = name;
                if (name.IsEmpty())
                {
                    throw tokenizer.CreateError(ErrorFactory.Format("Expected parameter=value expression but statement ended prematurely."));
                }

                Token next = tokenizer.PeekToken();
                // The token after the name decides the form. A comma or the end of input means a
                // bare argument; anything else must be = followed by a value.
                if (tokenizer.IsAtEnd() || next.Equals(","))
                {
                    // A bare identifier is used as both name and value, with "@" added to the
                    // value when it is not already a parameter. A bare literal such as 5 instead
                    // gets a generated name. For example, with the counter at 0, EXEC p @a, 5
                    // gives (@a, @a) and (@0, 5).
                    if (name.Kind == TokenKind.Identifier)
                    {
                        value = new Token(name.IsParameter() ? name.Text : "@" + name.Text, TokenKind.Identifier);
                    }
                    else
                    {
                        name = new Token("@" + this.parameterCounter++, TokenKind.Identifier);
                    }
                }
                else
                {
                    Token op = tokenizer.ReadToken();
                    value = tokenizer.ReadToken();
                    if (op.IsEmpty() || value.IsEmpty())
                    {
                        throw tokenizer.CreateError(ErrorFactory.Format("Expected parameter=value expression but statement ended prematurely."));
                    }

                    if (!op.Equals("="))
                    {
                        throw tokenizer.CreateError(ErrorFactory.Format("Expected '=' but found '{0}'.", op.Text));
                    }

                    // A placeholder value becomes the next generated parameter, so x = ? with the
                    // counter at 1 gives x = @1.
                    if (value.Equals(Token.Placeholder))
                    {
                        value = new Token("@" + this.parameterCounter++, TokenKind.Identifier);
                    }
                }

                selectItems.Add(new ColumnAssignment(name.Text, "", value));
                next = tokenizer.PeekToken();
                // The loop ends at end of input; any other token after a parameter must be a
                // comma, which is then consumed.
                if (next.IsEmpty())
                {
                    break;
                }

                if (!next.Equals(","))
                {
                    throw tokenizer.CreateError(ErrorFactory.Format("Expected ',', found '{0}'", next.Text));
                }

                tokenizer.ReadToken();
            }
        }

        public override string FormatName(IdentifierQuoter quoter)
        {
            SqlTextBuilder builder = new SqlTextBuilder();
            // A space always follows the procedure name, even when there are no parameters.
            builder.Append("EXEC ").Append(quoter.QuoteIdentifier(keyword)).Append(" ");
            for (int i = 0; i < selectItems.Count(); i++)
            {
                if (i > 0)
                {
                    builder.Append(", ");
                }

                builder.Append(quoter.QuoteIdentifier(selectItems.ItemAt(i).Name)).Append(" = ");
                // Parameter values go through Render, and literal values go through FormatToken.
                if (selectItems.ItemAt(i).Value.IsParameter())
                {
                    builder.Append(selectItems.ItemAt(i).Value.Render(quoter));
                }
                else
                {
                    builder.Append(SqlTokenizer.FormatToken(selectItems.ItemAt(i).Value, quoter));
                }
            }

            string text = builder.ToString();
            return text;
        }
    }
}
