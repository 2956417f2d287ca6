/*
 * Defines the command shapes a parser produces, plus helpers that read and write column and type
 * text. CommandBase2 holds a kind, a column list and three flags (updatable, forward-only,
 * sensitive) that are set once at construction. Each subclass fixes the kind and some of the
 * flags, and UpdateCommand and JoinCommand add a source name and key lists. DialectUtilities works
 * on a TokenStream: ParseColumnDefinition reads a name, then ParseDataType reads a possibly
 * multi-word type name and its parenthesized arguments, then any PRIMARY KEY and NOT NULL markers.
 * BuildColumnDefinition and FormatTypeName write the same pieces back as text.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// Has no members; it only gives the commands a common base type.
    /// </summary>
    public abstract class StatementBase { }

    public abstract class CommandBase2 : StatementBase
    {
        /// <summary>
        /// The kind of this command.
        /// </summary>
        protected readonly DataTypeCode kind;

        /// <summary>
        /// The three flags are readonly and set only by the constructor; only columns can change
        /// later, through SetColumns.
        /// </summary>
        protected readonly bool isUpdatable;

        protected readonly bool isForwardOnly;

        protected readonly bool isSensitive;

        /// <summary>
        /// The columns of this command.
        /// </summary>
        protected ItemList2<ColumnSpec3> columns;

        protected CommandBase2(DataTypeCode kind, ItemList2<ColumnSpec3> columns, bool isUpdatable, bool isForwardOnly, bool isSensitive)
        {
            this.kind = kind;
            this.columns = columns;
            this.isUpdatable = isUpdatable;
            this.isForwardOnly = isForwardOnly;
            this.isSensitive = isSensitive;
        }

        /// <summary>
        /// Kind-only form: an empty column list and all three flags false.
        /// </summary>
        protected CommandBase2(DataTypeCode kind) : this(kind, new ItemList2<ColumnSpec3>(), false, false, false) { }

        /// <summary>
        /// Returns the columns of this command.
        /// </summary>
        /// <returns></returns>
        public ItemList2<ColumnSpec3> GetColumns()
        {
            ItemList2<ColumnSpec3> result = columns;
            return (result);
        }

        public bool IsUpdatable()
        {
            bool result = isUpdatable;
            return (result);
        }

        public bool IsSensitive()
        {
            bool result = isSensitive;
            return (result);
        }

        public bool IsForwardOnly()
        {
            bool result = isForwardOnly;
            return (result);
        }

        /// <summary>
        /// Returns the kind of this command.
        /// </summary>
        /// <returns></returns>
        public DataTypeCode GetKind()
        {
            DataTypeCode result = kind;
            return (result);
        }

        /// <summary>
        /// Sets the columns of this command.
        /// </summary>
        /// <param name="columns"></param>
        public void SetColumns(ItemList2<ColumnSpec3> columns)
        {
            // Replaces the list reference; the old list is neither copied nor cleared.
            this.columns = columns;
        }
    }

    internal sealed class BatchCommand : CommandBase2
    {
        /// <summary>
        /// This constructor takes forward-only before updatable, while the base takes updatable
        /// first, so the call swaps them back. Sensitive is always false.
        /// </summary>
        public BatchCommand(ItemList2<ColumnSpec3> columns, bool isForwardOnly, bool isUpdatable) : base(DataTypeCode.Batch, columns, isUpdatable, isForwardOnly, false) { }
    }

    internal sealed class UpdateCommand : CommandBase2
    {
        private readonly QualifiedName source;
        private readonly ColumnSource columnSource;

        /// <summary>
        /// Uses the kind-only base constructor, so the column list starts empty and all flags are
        /// false.
        /// </summary>
        public UpdateCommand(QualifiedName source, ColumnSource columnSource) : base(DataTypeCode.Update)
        {
            this.source = source;
            this.columnSource = columnSource;
        }

        /// <summary>
        /// The source name is null in this form, so anything reading GetSource must allow for null.
        /// </summary>
        public UpdateCommand(ColumnSource columnSource) : this(null, columnSource) { }

        public ColumnSource GetColumnSource()
        {
            ColumnSource result = columnSource;
            return (result);
        }

        public QualifiedName GetSource()
        {
            QualifiedName result = source;
            return (result);
        }
    }

    internal class JoinCommand : CommandBase2
    {
        private readonly QualifiedName source;
        private readonly ItemList2<SqlNode> joinColumns;
        private readonly ItemList2<SqlNode> rightKeys;
        /// <summary>
        /// The ColumnSpec3 list passed to the base is always empty; the join's own columns are kept
        /// in joinColumns.
        /// </summary>
        public JoinCommand(ItemList2<SqlNode> joinColumns, QualifiedName source, ItemList2<SqlNode> rightKeys) : base(DataTypeCode.Join, new ItemList2<ColumnSpec3>(), false, false, false)
        {
            this.joinColumns = joinColumns;
            this.source = source;
            this.rightKeys = rightKeys;
        }

        /// <summary>
        /// This GetColumns hides the base method with a different return type. A reference typed as
        /// JoinCommand gets joinColumns, while one typed as CommandBase2 gets the empty base list.
        /// </summary>
        public ItemList2<SqlNode> GetColumns()
        {
            ItemList2<SqlNode> result = joinColumns;
            return (result);
        }

        public QualifiedName GetSource()
        {
            QualifiedName result = source;
            return (result);
        }

        public ItemList2<SqlNode> GetRightKeys()
        {
            ItemList2<SqlNode> result = rightKeys;
            return (result);
        }
    }

    internal sealed class SelectCommand : CommandBase2
    {
        /// <summary>
        /// Select commands are never updatable, forward-only or sensitive.
        /// </summary>
        public SelectCommand(ItemList2<ColumnSpec3> columns) : base(DataTypeCode.Select, columns, false, false, false) { }
    }

    internal abstract class ColumnSource
    {
        private readonly CollectorContext kind;
        private readonly ItemList2<SqlNode> keys;
        /// <summary>
        /// kind and keys are fixed at construction. ConstantColumn passes null keys, so GetKeys can
        /// return null.
        /// </summary>
        protected ColumnSource(CollectorContext kind, ItemList2<SqlNode> keys)
        {
            this.kind = kind;
            this.keys = keys;
        }

        public CollectorContext GetKind()
        {
            CollectorContext result = this.kind;
            return (result);
        }

        public ItemList2<SqlNode> GetKeys()
        {
            ItemList2<SqlNode> result = this.keys;
            return (result);
        }
    }

    internal class ConstantColumn : ColumnSource
    {
        private Expression constant;
        public ConstantColumn(Expression constant) : base(CollectorContext.Constant, null) { this.constant = constant; }

        public Expression GetConstant()
        {
            Expression result = constant;
            return (result);
        }
    }

    /// <summary>
    /// Result of ParseDataType: a type name plus the argument texts found in its parentheses,
    /// possibly none.
    /// </summary>
    internal class TypeFormat
    {
        private string typeName;
        private string[] parameters;
        public TypeFormat(string typeName, string[] parameters) { this.typeName = typeName; this.parameters = parameters; }
        public string GetTypeName() { string result = typeName; return (result); }
        public string[] GetParameters() { string[] result = this.parameters; return (result); }
    }

    internal class DialectUtilities
    {
        public static TypeFormat ParseDataType(TokenStream tokens, string[] typeNames)
        {
            // The first token is always consumed as the first word of the type name.
            Token token = tokens.NextToken();
            string typeName = null;
            // With no list of known names, the token text is taken as the type name without any
            // check.
            if (typeNames == null)
            {
                typeName = token.Text;
            }
            else
            {
                tokens.PeekToken();
                string singleWordMatch = null;
                string multiWordMatch = null;
                for (int i = 0; i < typeNames.Length; i++)
                {
                    string candidate = typeNames[i];
                    // The number of spaces in a candidate is how many more tokens it spans; DOUBLE
                    // PRECISION spans one more.
                    int spaces = CountChar(candidate, ' ');
                    if (spaces > 0)
                    {
                        Token[] following = tokens.PeekTokens(spaces);
                        string rest = JoinTokens(following);
                        // A multi-word candidate is compared, via StringUtil.tA, with the current
                        // token and the peeked tokens joined by single spaces. On a match those
                        // tokens are consumed and the search stops.
                        if (StringUtil.tA(candidate, token.Text + " " + rest))
                        {
                            multiWordMatch = candidate;
                            for (int skip = 0; skip < spaces; skip++)
                            {
                                tokens.NextToken();
                            }
                            break;
                        }
                    }
                    else if (StringUtil.tA(token.Text, candidate))
                    {
                        // A single-word match does not stop the loop, so a later match replaces
                        // it. Example: with candidates DOUBLE and DOUBLE PRECISION and input
                        // DOUBLE PRECISION, if tA accepts both comparisons, DOUBLE is recorded
                        // first, then the two-word name wins and PRECISION is consumed.
                        singleWordMatch = candidate;
                    }
                }

                if (multiWordMatch != null || singleWordMatch != null)
                {
                    typeName = multiWordMatch == null ? singleWordMatch : multiWordMatch;
                }
            }

            // Throws when a list of names was given and no candidate matched.
            if (typeName == null)
            {
                throw ErrorFormatter.I("DialectUtilities", "Invalid data type formatter.", new Object[] { });
            }

            token = tokens.PeekToken();
            RecordList2<string> lstConstrArgs = new RecordList2<string>();
            // Arguments are read only when the next token is an opening parenthesis. Otherwise
            // that token stays in the stream and the argument array is empty.
            if (token.MatchesText("("))
            {
                tokens.NextToken();
                while (!tokens.HasMoreTokens())
                {
                    token = tokens.NextToken();
                    if (token.Kind == TokenKind.EndOfInput)
                    {
                        throw ErrorFormatter.I("DialectUtilities", "Invalid data type formatter.", new Object[] { });
                    }

                    // A comma is skipped by taking the following token, and a closing parenthesis
                    // ends the list; reaching end of input first throws.
                    if (token.MatchesText(","))
                    {
                        token = tokens.NextToken();
                    }

                    if (token.MatchesText(")"))
                    {
                        break;
                    }

                    lstConstrArgs.Add(token.Text);
                }
            }

            return new TypeFormat(typeName, lstConstrArgs.ToTypedArray(typeof(string)));
        }

        public static string FormatTypeName(string typeName, string precision, string scale)
        {
            string result;
            // Precision is checked first, so a scale given without a precision is dropped. With
            // both set, DECIMAL, 10 and 2 give DECIMAL(10,2); with only precision 10 the result is
            // DECIMAL(10).
            if (StringUtil.vO(precision))
            {
                result = typeName;
            }
            else if (StringUtil.vO(scale))
            {
                result = typeName + ("(" + (precision + ")"));
            }
            else
            {
                string[] parts = new string[6];
                parts[0] = typeName;
                parts[1] = "(";
                parts[2] = precision;
                parts[3] = ",";
                parts[4] = scale;
                parts[5] = ")";
                result = string.Concat(parts);
            }

            return result;
        }

        public static string BuildColumnDefinition(ColumnSpec3 column, NameCaseOptions options)
        {
            SqlBuilder definition = new SqlBuilder();
            // Every part is preceded by a space, so the result begins with one. The label goes
            // through SqlQuoter.o and then through options.I.
            definition.NM(" ").NM(options.I(SqlQuoter.o(column.Label, options)));
            // Alias and DefaultValue hold the type's first and second arguments, the same fields
            // ParseColumnDefinition fills.
            definition.NM(" ").NM(FormatTypeName(column.SqlType, column.Alias, column.DefaultValue));
            // The Unsigned flag marks a primary key here, matching ParseColumnDefinition, which
            // sets it when it reads PRIMARY KEY.
            if (column.Unsigned)
            {
                definition.NM(" PRIMARY KEY");
            }

            if (!StringUtil.vO(column.Comment))
            {
                // Comment holds the default expression text, which is written after DEFAULT
                // unchanged.
                definition.NM(" DEFAULT ").NM(column.Comment);
            }

            string result = definition.ToString();
            return result;
        }

        public static ColumnSpec3 ParseColumnDefinition(TokenStream tokens, string[] typeNames, SqlDialect dialect)
        {
            Token token = tokens.NextToken();
            ColumnSpec3 column = new ColumnSpec3();
            // The name token is formatted by the dialect when one is given.
            column.Label = GetColumnTypeName(token, dialect);
            TypeFormat format = ParseDataType(tokens, typeNames);
            column.SqlType = format.GetTypeName();
            if (format.GetParameters().Length >= 1)
            {
                column.Alias = format.GetParameters()[0];
            }

            if (format.GetParameters().Length >= 2)
            {
                column.DefaultValue = format.GetParameters()[1];
            }

            // The constraint markers may appear in any order and may repeat. Require is used for
            // the second word of each pair, and the first other token ends the loop without being
            // consumed.
            while (true)
            {
                token = tokens.PeekToken();
                if (token.MatchesText("PRIMARY"))
                {
                    tokens.NextToken();
                    tokens.Require("KEY");
                    column.Unsigned = true;
                }
                else if (token.MatchesText("NOT"))
                {
                    tokens.NextToken();
                    tokens.Require("NULL");
                    column.Nullable = false;
                }
                else
                {
                    break;
                }
            }

            return column;
        }

        public static string GetColumnTypeName(Token token, SqlDialect dialect)
        {
            string name = null;
            // With a null dialect, or a name for which StringUtil.vO is true, the raw token text
            // is used.
            if (dialect != null)
            {
                name = dialect.FormatQualifiedName(token);
            }

            string result;
            if (StringUtil.vO(name))
            {
                result = token.Text;
            }
            else
            {
                result = name;
            }

            return result;
        }

        public static string FormatUnaryMinus(FunctionCall function, IdentifierFormatter formatter)
        {
            SqlBuilder builder = new SqlBuilder();
            ItemList2<Expression> arguments = function.GP();
            // No arguments gives null rather than an empty -(), so callers must handle null.
            if (arguments.GetCount() == 0)
            {
                return null;
            }

            // Example: arguments a and b give -(a, b), each argument rendered through
            // formatter.AO.
            builder.NM("-(");
            for (int i = 0; i < arguments.GetCount(); i++)
            {
                if (i > 0)
                {
                    builder.NM(", ");
                }

                builder.NM(formatter.AO(arguments.GetAt(i)));
            }
            builder.NM(")");
            string result = builder.ToString();
            return result;
        }

        private static int CountChar(string text, char character)
        {
            // A null string counts as zero.
            int count = 0;
            if (text == null)
            {
                return count;
            }

            for (int i = 0; i < text.Length; i++)
            {
                if (character == text[i])
                {
                    count += 1;
                }
            }

            return count;
        }

        private static string JoinTokens(Token[] tokens)
        {
            // Null or empty input gives an empty string. Otherwise the token texts are joined with
            // single spaces, the same separator the candidate type names use.
            string result = "";
            if (tokens != null && tokens.Length != 0)
            {
                SqlBuilder builder = new SqlBuilder();
                for (int i = 0; i < tokens.Length; i++)
                {
                    if (i != 0)
                    {
                        builder.NM(" ");
                    }

                    builder.NM(tokens[i].Text);
                }
                result = builder.ToString();
            }

            return result;
        }
    }

}
