/*
 * Represents a function call in a select list as a ColumnAssignment whose arguments can be nested
 * calls, column references or literal tokens. RenderCall turns the call back into SQL text,
 * recursing into nested calls and quoting column names through the given quoter.
 * GetExpressionArguments returns the column-like arguments, which QueryParser walks during name
 * resolution. BuildArgumentKey forms a text key from the call's name and its column arguments.
 */
using System;
using System.Data.SqlTypes;
using System.Security.Principal;
using SecureStorage;

namespace SecureStorage {
    internal class FunctionCall : ColumnAssignment
    {
        /// <summary>
        /// Items are FunctionCall, ColumnAssignment or Token objects, and RenderCall handles each
        /// of these kinds separately.
        /// </summary>
        public ExpressionList Arguments = new ExpressionList();

        /// <summary>
        /// Reused by every RenderCall on this instance and cleared at its start. A nested call
        /// renders into its own instance's builder, so recursion does not overwrite the outer text.
        /// </summary>
        private SqlTextBuilder builder = new SqlTextBuilder();

        public FunctionCall(string name) : base(name)
        {
            Kind = NodeKind.Function;
        }

        /// <summary>
        /// Arguments gets a new list object built from this call's arguments instead of the same
        /// reference, so adding or removing arguments on the copy leaves the original's list
        /// unchanged.
        /// </summary>
        public override ColumnAssignment Clone()
        {
            FunctionCall copy = new FunctionCall("");
            copy.Table = Table;
            copy.Name = Name;
            copy.Alias = this.Alias;
            copy.Value = Value;
            copy.Arguments = new ExpressionList(this.Arguments);
            copy.Kind = NodeKind.Function;
            ColumnAssignment result = copy;
            return result;
        }

        public string RenderCall(IdentifierQuoter quoter)
        {
            builder.SetLength(0);
            builder.Append(Name).Append("(");
            // CAST reads its arguments by position: 0 is the operand, 1 the target type and 2 a
            // length, where "-1" means no length. For example, with operand price, type VARCHAR
            // and length 20 the output is CAST(<quoted price> AS VARCHAR(20)); with "-1" it is
            // CAST(<quoted price> AS VARCHAR).
            if (StringHelper.EqualsIgnoreCase(Name, "CAST"))
            {
                ColumnAssignment operand = (ColumnAssignment)Arguments.ItemAt(0);

                // A nested call such as CAST(LOWER(x) AS ...) is rendered in full, while a plain
                // column operand is quoted by name.
                if (operand is FunctionCall)
                {
                    builder.Append(((FunctionCall)operand).RenderCall(quoter));
                }
                else
                {
                    builder.Append(quoter.QuoteIdentifier(operand.Name));
                }

                builder.Append(" AS ").Append(this.Arguments.ItemAt(1));

                if (!Arguments.ItemAt(2).Equals("-1"))
                {
                    builder.Append("(").Append(this.Arguments.ItemAt(2)).Append(")");
                }
            }
            else
            {
                // Other functions list their arguments comma-separated with no spaces, in stored
                // order.
                for (int i = 0; i < Arguments.Count(); i++)
                {
                    if (i > 0)
                    {
                        builder.Append(",");
                    }

                    object argument = Arguments.ItemAt(i);

                    if (argument is FunctionCall)
                    {
                        FunctionCall call = (FunctionCall)argument;
                        builder.Append(call.RenderCall(quoter));
                    }
                    else if (argument is ColumnAssignment)
                    {
                        ColumnAssignment column = (ColumnAssignment)argument;
                        builder.Append(quoter.QuoteIdentifier(column.Name));
                    }
                    else
                    {
                        // Anything that is not a ColumnAssignment is cast to Token, so any other
                        // argument type fails here with an InvalidCastException.
                        Token token = (Token)argument;
                        if (token.Kind == TokenKind.String)
                        {
                            // String literals are single-quoted with embedded quotes doubled, so
                            // O'Brien becomes 'O''Brien'.
                            builder.Append("'" + token.Text.Replace("'", "''") + "'");
                        }
                        else if (token.Kind == TokenKind.Number)
                        {
                            builder.Append(token.Text);
                        }
                        else if (token.Quoted)
                        {
                            // A quoted non-string token is wrapped in double quotes directly,
                            // without going through the quoter and without escaping.
                            builder.Append("\"" + token.Text + "\"");
                        }
                        else
                        {
                            builder.Append(token.Text);
                        }
                    }
                }
            }

            builder.Append(")");
            string text = builder.ToString();
            return text;
        }

        /// <summary>
        /// Keeps only the ColumnAssignment arguments; a FunctionCall argument is included because
        /// it is a ColumnAssignment, and literal tokens are dropped. QueryParser.ResolveItem
        /// recurses through this list.
        /// </summary>
        public TokenList<ColumnAssignment> GetExpressionArguments()
        {
            TokenList<ColumnAssignment> columns = new TokenList<ColumnAssignment>();
            foreach (object argument in Arguments)
            {
                if (argument is ColumnAssignment)
                {
                    columns.Add((ColumnAssignment)argument);
                }
            }

            TokenList<ColumnAssignment> result = columns;
            return result;
        }

        /// <summary>
        /// Appends the call's name, then "_" plus each column name or nested key, and skips literal
        /// tokens. For example, SUM(price) gives "SUM_price" and ROUND(AVG(price), 2) gives
        /// "ROUND_AVG_price". As a result, ROUND(x, 2) and ROUND(x, 3) produce the same key.
        /// </summary>
        public static string BuildArgumentKey(FunctionCall call)
        {
            SqlTextBuilder key = new SqlTextBuilder();
            key.Append(call.Name);
            for (int i = 0; i < call.Arguments.Count(); i++)
            {
                object argument = call.Arguments.ItemAt(i);
                if (argument is FunctionCall)
                {
                    key.Append("_" + BuildArgumentKey((FunctionCall)argument));
                }
                else if (argument is ColumnAssignment)
                {
                    key.Append("_" + ((ColumnAssignment)argument).Name);
                }
            }
            string text = key.ToString();
            return text;
        }
    }
}
