/*
 * Implements a BigQuery SQL dialect and the column type record it produces. The dialect parses
 * FIRST_VALUE and LAST_VALUE calls that carry an IGNORE NULLS or RESPECT NULLS modifier, and
 * rewinds the token stream when that form does not match. It maps source type names to BigQuery
 * type names, and it turns a column definition into a ColumnTypeInfo, promoting NUMERIC to
 * BIGNUMERIC when precision or scale is out of range. ColumnTypeInfo then writes its four values
 * into a config record at a given index.
 */
using System;
using System.Data.Common;

namespace BigQueryConnector
{
    #region BigQueryDialect

    class BigQueryDialect : NullDatabase
    {

        /// <summary>
        /// Matches only NAME(dotted.name IGNORE|RESPECT NULLS) followed by an OVER clause, where
        /// NAME is FIRST_VALUE or LAST_VALUE. For any other input it returns null and leaves the
        /// stream where it started.
        /// </summary>
        public override ConditionOperand ParseWindowFunction(TokenStream parser)
        {
            Token tok1 = parser.Peek();

            // Saved so that a partial match that has already consumed tokens can be undone at the
            // end.
            int savePos = parser.GetPosition();

            ConditionOperand result = null;

            if (tok1.Type == TokenType.Identifier)
            {
                parser.Next();
                Token tok2 = parser.Peek();
                if ((StringUtils.EqualsIgnoreCase("FIRST_VALUE", tok1.Text) || StringUtils.EqualsIgnoreCase("LAST_VALUE", tok1.Text)) && tok2.Type == TokenType.OpenParen)
                {
                    parser.Next();
                    // The argument must be a plain or dotted column name such as t.col, not a
                    // general expression.
                    string argument = ParseNameList(parser);
                    ExpressionList<ConditionOperand> args = new ExpressionList<ConditionOperand>();
                    Token t3 = parser.Peek();
                    if (t3.Type == TokenType.Identifier && (StringUtils.EqualsIgnoreCase(t3.Text, "IGNORE") || StringUtils.EqualsIgnoreCase(t3.Text, "RESPECT")))
                    {
                        parser.Next();
                        Token t4 = parser.Peek();
                        if (t4.Type == TokenType.Identifier && StringUtils.EqualsIgnoreCase(t4.Text, "NULLS"))
                        {
                            parser.Next();
                            if (parser.Peek().Type == TokenType.CloseParen)
                            {
                                IndentBuilder argExpr = new IndentBuilder();
                                // Argument and modifier become one text literal, for example
                                // "t.col IGNORE NULLS", and that literal is the only argument.
                                argExpr.Append(argument).Append(" ").Append(t3.Text).Append(" ").Append(t4.Text);
                                args.Add(new Literal(LiteralKind.Text, argExpr.ToString()));
                                parser.Next();

                                // The OVER clause is parsed with a QueryList built around a fresh
                                // dialect instance.
                                WindowClause over = ExpressionTypeCheck.ParseOver(parser, new QueryList(new BigQueryDialect()));
                                result = new WindowFunction(tok1.Text, args, over);
                            }
                        }
                    }
                }
            }

            if (result == null)
            {
                // Rewinding lets the caller try other parsers on the same tokens. When the first
                // token was not an identifier nothing was consumed, so the rewind has no effect.
                parser.SetPosition(savePos);
            }

            ConditionOperand ret = result;
            return ret;
        }

        /// <summary>
        /// Consumes the first token unconditionally, then each dot together with the token after
        /// it, so a . b . c yields "a.b.c". The token after a dot is not type-checked.
        /// </summary>
        public string ParseNameList(TokenStream parser)
        {
            IndentBuilder ret = new IndentBuilder();

            Token up1 = parser.Peek();
            ret.Append(up1.Text);
            parser.Next();

            while ((up1 = parser.Peek()).Type == TokenType.Dot)
            {
                ret.Append(up1.Text);
                parser.Next();

                ret.Append(parser.Peek().Text);
                parser.Next();
            }

            string R = ret.ToString();
            return R;
        }

        /// <summary>
        /// Comparisons here are case-sensitive, so a lowercase type name matches no branch and is
        /// copied through with no size, precision or scale.
        /// </summary>
        public static ColumnTypeInfo BuildColumnType(ColumnDefinition column)
        {
            ColumnTypeInfo result = new ColumnTypeInfo();
            result.TypeName = column.TypeName;
            string argType = column.TypeName;
            if (argType.Equals("STRING") || argType.Equals("BYTES"))
            {
                // For STRING and BYTES the column's precision is stored as the size.
                if (!StringUtils.IsNullOrEmpty(column.Precision))
                {
                    result.Size = column.Precision;
                }
            }
            else if (argType.Equals("UUID"))
            {
                // UUID is stored as STRING here, whereas ToStandardTypeName keeps it as UUID.
                result.TypeName = "STRING";
            }
            else if (argType.Equals("NUMERIC") || argType.Equals("BIGNUMERIC"))
            {
                int precision = -1;
                int scale = 0;
                if (!StringUtils.IsNullOrEmpty(column.Precision))
                {
                    // An unparsable precision becomes -1, which disables the promotion check
                    // below.
                    precision = StringUtils.ToInt32(column.Precision, -1);
                    result.Precision = column.Precision;
                }
                if (!StringUtils.IsNullOrEmpty(column.Scale))
                {
                    scale = StringUtils.ToInt32(column.Scale, 0);
                    result.Scale = column.Scale;
                }
                // With precision 38 and scale 9, 38 > 9 + 29 is false, so the type stays NUMERIC.
                // Precision 40 with scale 2 (40 > 31) or any scale above 9 gives BIGNUMERIC.
                // Without a precision no promotion happens, whatever the scale.
                if (precision != -1 && (scale > 9 || precision > scale + 29))
                {
                    result.TypeName = "BIGNUMERIC";
                }
            }

            ColumnTypeInfo ret = result;
            return ret;
        }

        /// <summary>
        /// Upper-cases the input and maps known aliases onto one BigQuery name, e.g. "varchar" to
        /// STRING and "bit" to BOOL. A null argument fails at ToUpper.
        /// </summary>
        public override string ToStandardTypeName(string srcType)
        {
            srcType = srcType.ToUpper();

            //
            // String types
            //
            if (srcType.Equals("STRING") || srcType.Equals("VARCHAR") || srcType.Equals("TEXT") || srcType.Equals("NVARCHAR") || srcType.Equals("LONGTEXT") || srcType.Equals("CHAR"))
            {
                return "STRING";
            }

            //
            // Integer types
            //
            if (srcType.Equals("TINYINT") || srcType.Equals("SMALLINT") || srcType.Equals("INT") || srcType.Equals("INTEGER") || srcType.Equals("BIGINT") || srcType.Equals("INT64"))
            {
                return "INT64";
            }

            //
            // Float types
            //
            if (srcType.Equals("FLOAT") || srcType.Equals("FLOAT64") || srcType.Equals("DOUBLE") || srcType.Equals("REAL"))
            {
                return "FLOAT64";
            }

            //
            // Numeric types
            //
            if (srcType.Equals("NUMERIC") || srcType.Equals("DECIMAL"))
            {
                return "NUMERIC";
            }

            if (srcType.Equals("BIGNUMERIC"))
            {
                return "BIGNUMERIC";
            }

            //
            // Boolean types
            //
            if (srcType.Equals("BOOLEAN") || srcType.Equals("BOOL") || srcType.Equals("BIT"))
            {
                return "BOOL";
            }

            //
            // Binary types
            //
            if (srcType.Equals("BYTES") || srcType.Equals("BINARY") || srcType.Equals("VARBINARY"))
            {
                return "BYTES";
            }

            //
            // Date and time types
            //
            if (srcType.Equals("DATE"))
            {
                return "DATE";
            }

            if (srcType.Equals("TIME"))
            {
                return "TIME";
            }

            if (srcType.Equals("DATETIME"))
            {
                return "DATETIME";
            }

            if (srcType.Equals("TIMESTAMP"))
            {
                return "TIMESTAMP";
            }

            //
            // Geography type
            //
            if (srcType.Equals("GEOGRAPHY"))
            {
                return "GEOGRAPHY";
            }

            //
            // JSON type
            //
            if (srcType.Equals("JSON"))
            {
                return "JSON";
            }

            //
            // Interval type
            //
            if (srcType.Equals("INTERVAL"))
            {
                return "INTERVAL";
            }

            //
            // Range types
            //
            if (srcType.Equals("RANGE_DATE"))
            {
                // Range names use an underscore form as input and return BigQuery's parameterized
                // RANGE<...> syntax.
                return "RANGE<DATE>";
            }

            if (srcType.Equals("RANGE_TIMESTAMP"))
            {
                return "RANGE<TIMESTAMP>";
            }

            if (srcType.Equals("RANGE_DATETIME"))
            {
                return "RANGE<DATETIME>";
            }

            //
            // UUID type
            //
            if (srcType.Equals("UUID"))
            {
                return "UUID";
            }

            // Any name not listed above raises an error rather than passing through.
            throw new BigQueryException("GoogleBigQuery", "Unknown or unsupported BigQuery type: " + srcType);
        }

        public override SqlBuilderOptions GetIdentifierQuoting()
        {
            // Returns one static options object shared by every dialect instance: identifiers
            // wrapped in backticks and names prefixed with @.
            SqlBuilderOptions ret = _ctx;
            return ret;
        }

        public BigQueryDialect()
        {
        }

        private static SqlBuilderOptions _ctx = new SqlBuilderOptions("`{0}`", "@{0}", true, false, true, false, false);
    }

    /// <summary>
    /// Holds the resolved type of one column. Every field is a string, so numbers stay textual.
    /// </summary>
    class ColumnTypeInfo
    {
        public string TypeName;

        /// <summary>
        /// Defaults to empty strings so that unset values are written as "" rather than null.
        /// TypeName has no default.
        /// </summary>
        public string Precision = "";
        public string Scale = "";
        public string Size = "";

        /// <summary>
        /// Writes the four values under fixed keys at index num, so several columns can share one
        /// record.
        /// </summary>
        public void WriteSchemaOptions(ConfigRecord row, int num)
        {
            row.SetValue("ColumnType", TypeName, num);
            row.SetValue("ColumnPrecision", Precision, num);
            row.SetValue("ColumnScale", Scale, num);
            row.SetValue("ColumnSize", Size, num);
        }
    }

    #endregion

}
