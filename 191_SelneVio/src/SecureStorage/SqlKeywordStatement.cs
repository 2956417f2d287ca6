/*
 * Parses and renders INTO-style statements of the form KEYWORD INTO table followed by DEFAULT
 * VALUES, a column list with a VALUES list, or a column list with a SELECT. The constructor reads
 * the target table, then either the DEFAULT VALUES marker or the column list, then either a nested
 * select or the value list. Target columns live in the inherited selectItems, and each VALUES
 * entry is stored as the Value of the column at the same position. FormatName rebuilds the
 * statement using Keyword, which subclasses such as InsertStatement set.
 */
using System;
using System.Data.SqlTypes;
using System.IO;
using System.Security.Principal;
using SecureStorage;

namespace SecureStorage {
    internal class SqlKeywordStatement : QueryBuilder
    {
        /// <summary>
        /// Set only for the INSERT ... SELECT form. FormatName checks it first when choosing how to
        /// render the source.
        /// </summary>
        private QueryBuilder2 selectQuery;

        /// <summary>
        /// Controls only the word printed by FormatName; parsing does not depend on it.
        /// </summary>
        protected internal string Keyword = "INSERT";

        public SqlKeywordStatement()
        {
        }

        public SqlKeywordStatement(SqlTokenizer tokenizer)
        {
            ReadIntoTarget(tokenizer);

            // DEFAULT VALUES takes the place of the column list, and the inherited isDistinct flag
            // records that it was present.
            if (!TryReadDefaultValues(tokenizer))
            {
                this.ReadColumnList(tokenizer);
            }

            Token token = tokenizer.PeekToken();
            // In the SELECT form, the nested select consumes the rest of the input, so no VALUES
            // list or group columns are read afterwards.
            if (token.Equals("SELECT"))
            {
                tokenizer.ReadToken();
                this.selectQuery = new QueryBuilder2(tokenizer);

                // The select must return exactly as many items as there are target columns,
                // because the two lists are paired by position.
                if (this.selectQuery.selectItems.Count() != selectItems.Count())
                {
                    throw tokenizer.CreateError(ErrorFactory.Format("SQL column count does not match."));
                }

                for (int i = 0; i < selectItems.Count(); i++)
                {
                    // A star on either side is rejected because positional pairing needs explicit
                    // column names.
                    if (selectItems.ItemAt(i).Name.Equals("*") || this.selectQuery.selectItems.ItemAt(i).Name.Equals("*"))
                    {
                        throw ErrorFactory.Create("QueryException", "Column name '*' cannot be used for INSERT-SELECT query.");
                    }

                    // Each select item is aliased to its target column. For example, INSERT INTO t
                    // (a, b) SELECT x, y FROM s aliases x as a and y as b.
                    this.selectQuery.selectItems.ItemAt(i).Alias = selectItems.ItemAt(i).Name;
                }
            }
            else
            {
                // After DEFAULT VALUES no VALUES list is read, but group columns are still
                // collected.
                if (!isDistinct)
                {
                    ReadValueList(tokenizer);
                }

                CollectGroupColumns(tokenizer);
            }
        }

        protected internal override QueryBuilder CreateEmpty()
        {
            QueryBuilder statement = new SqlKeywordStatement();
            return statement;
        }

        public override string FormatName(IdentifierQuoter quoter)
        {
            SqlTextBuilder builder = new SqlTextBuilder();
            builder.Append(this.Keyword).Append(" INTO ").Append(quoter.QuoteIdentifier(keyword));
            // The column list is printed only when columns exist, so a DEFAULT VALUES insert
            // renders without parentheses.
            if (selectItems.Count() > 0)
            {
                builder.Append(" (");
                for (int i = 0; i < selectItems.Count(); i++)
                {
                    if (i > 0)
                    {
                        builder.Append(", ");
                    }

                    builder.Append(quoter.QuoteIdentifier(selectItems.ItemAt(i).Name));
                }

                builder.Append(")");
            }

            if (this.selectQuery != null)
            {
                builder.Append(" ").Append(this.selectQuery.FormatName(quoter));
            }
            else if (isDistinct)
            {
                builder.Append(" DEFAULT VALUES");
            }
            else
            {
                if (selectItems.Count() > 0)
                {
                    builder.Append(" VALUES (");
                    for (int i = 0; i < selectItems.Count(); i++)
                    {
                        if (i > 0)
                        {
                            builder.Append(", ");
                        }

                        // Parameter values are rendered through Render, and other values are
                        // formatted as ordinary tokens.
                        if (selectItems.ItemAt(i).Value.IsParameter())
                        {
                            builder.Append(selectItems.ItemAt(i).Value.Render(quoter));
                        }
                        else
                        {
                            builder.Append(SqlTokenizer.FormatToken(selectItems.ItemAt(i).Value, quoter));
                        }
                    }

                    builder.Append(")");
                }
            }

            string text = builder.ToString();
            return text;
        }

        /// <summary>
        /// The token after INTO becomes the target table, and it is kept so that Resolve can check
        /// whether it was quoted.
        /// </summary>
        public void ReadIntoTarget(SqlTokenizer tokenizer)
        {
            tokenizer.ExpectKeyword("INTO");
            Token token = tokenizer.ReadToken();
            if (token.IsEmpty())
            {
                throw tokenizer.CreateError(ErrorFactory.Format("Expected table name but statement ended prematurely."));
            }

            defaultKind = token;
            keyword = token.Text;
        }

        public bool TryReadDefaultValues(SqlTokenizer tokenizer)
        {
            Token token = tokenizer.PeekToken();
            if (token.Equals("DEFAULT"))
            {
                tokenizer.ReadToken();
                tokenizer.ExpectKeyword("VALUES");
                isDistinct = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The list must open with '('. ParseColumnList then reads names up to the closing ')' into
        /// selectItems.
        /// </summary>
        public void ReadColumnList(SqlTokenizer tokenizer)
        {
            if (!tokenizer.ReadToken().Equals("("))
            {
                throw tokenizer.CreateError(ErrorFactory.Format("Expected '('. Found: {0}", tokenizer.CurrentToken()));
            }

            ParseColumnList(tokenizer, ")");
        }

        /// <summary>
        /// Both VALUES and '(' are required. The loop then reads exactly one token per value and
        /// assigns it to the column at the same position.
        /// </summary>
        public void ReadValueList(SqlTokenizer tokenizer)
        {
            if (!tokenizer.ReadToken().Equals("VALUES"))
            {
                throw tokenizer.CreateError(ErrorFactory.Format("Expected 'VALUES'. Found: {0}", tokenizer.CurrentToken()));
            }

            if (!tokenizer.ReadToken().Equals("("))
            {
                throw tokenizer.CreateError(ErrorFactory.Format("Expected '('. Found: {0}", tokenizer.CurrentToken()));
            }

            int index = 0;
            while (true)
            {
                Token token = tokenizer.ReadToken();
                if (token.IsEmpty())
                {
                    throw tokenizer.CreateError(ErrorFactory.Format("Expected value but statement ended prematurely."));
                }

                // This guard runs before each assignment, so a value beyond the last column fails
                // instead of indexing past the list.
                if (index >= selectItems.Count())
                {
                    throw tokenizer.CreateError(ErrorFactory.Format("VALUE clause has more values than the column list."));
                }

                // Each placeholder becomes a named parameter taken from parameterCounter, which is
                // incremented after use. For example, VALUES (?, ?) with the counter at 0 gives @0
                // and @1.
                if (token.Equals(Token.Placeholder))
                {
                    token = new Token("@" + this.parameterCounter++, TokenKind.Identifier);
                }
                else if (token.Kind == TokenKind.Symbol && token.Equals("("))
                {
                    token = tokenizer.ReadToken();
                    tokenizer.ExpectToken(")");
                }

                selectItems.ItemAt(index).Value = token;
                index++;
                token = tokenizer.ReadToken();
                if (token == null)
                {
                    throw tokenizer.CreateError(ErrorFactory.Format("Expected ')' but statement ended prematurely."));
                }

                if (token.Equals(")"))
                {
                    break;
                }

                // Each value is a single token, so an expression such as 1 + 2 fails here at the
                // '+'.
                if (!token.Equals(","))
                {
                    throw tokenizer.CreateError(ErrorFactory.Format("Expected ',', found '{0}'", token));
                }
            }

            // This check fires when fewer values than columns were given, so every column must
            // receive a value.
            if (index < selectItems.Count())
            {
                throw tokenizer.CreateError(ErrorFactory.Format("VALUE clause has more values than the column list."));
            }
        }
    }
}
