/*
 * Parses connection strings one key/value pair at a time, answers typed setting lookups, and reads
 * rows from query results, including results that arrive as pages holding several result sets.
 * ConnectionStringParser walks the text with a character state machine; each ParseNext call
 * returns one pair and leaves position after its separator for the next call. RowReader maps each
 * requested column of a statement to a position in the underlying reader when Initialize runs,
 * then reads or converts values through those positions or through expression accessors;
 * TypedRowReader evaluates accessor columns itself. MultiResultReader splits provider pages into
 * schema rows and data rows, builds a reader per result set, and pulls further pages as rows run
 * out.
 */
using System;
using System.Text;
using System.Data;
using Zh;
using System.Runtime.CompilerServices;
using EvdeFen.ODBCm;

namespace Archiving {
    /// <summary>
    /// Stateful: text and position carry over between ParseNext calls, and the setters change how
    /// the next ParseNext treats separators, braces and keys without '='.
    /// </summary>
    internal class ConnectionStringParser {
        private string text;
        private int position;
        private HtmlWriter buffer;
        private bool odbcSyntax = false;
        private char separator = ';';
        private bool allowBraces = false;

        public ConnectionStringParser(string connectionString) {
            // A null string is rejected here so ParseNext can index text without a check; an empty
            // string is accepted and makes the first ParseNext return null.
            if (connectionString == null) throw ErrorFactory3.I(ErrorCode.ccg, "The connection string is invalid.");
            text = connectionString;
            position = 0;
            buffer = new HtmlWriter();
        }

        public void SetAllowBraces(bool value) {
            allowBraces = value;
        }

        public void SetOdbcSyntax(bool value) {
            odbcSyntax = value;
        }

        public void SetKeywordSeparator(char value) {
            separator = value;
        }

        /// <summary>
        /// Returns null once position has reached the end of text. Otherwise Token holds the key
        /// without trailing white space, PreviousToken holds StringUtil.li of it, and NextToken
        /// holds the value, null for a bare ODBC key.
        /// </summary>
        public PageTokens ParseNext()
        {
            if (position >= text.Length)
            {
                return (PageTokens)null;
            }
            PageTokens token = new PageTokens();
            buffer.pv(0);
            // States: 1 before a key, 2 in a key, 3 just after '=', 4 before a value, 5 unquoted
            // value, 6/7 inside and after a double quote, 8/9 the same for single quotes, 13/14
            // the same for braces, 15 a value that began with '}', 10 after a closed quoted value,
            // 11 after a NUL, 12 after an ODBC key with no '='.
            int state = 1;
            int length = text.Length;
            // Declared outside the loop so the final check can tell whether the scan stopped on a
            // separator.
            char current = char.MinValue;
            while (position < length)
            {
                current = text[position];
                switch (state)
                {
                    case 1:
                        // Separators and white space between pairs are skipped; a NUL moves to
                        // state 11.
                        if (separator != current && !char.IsWhiteSpace(current))
                        {
                            if (current == char.MinValue)
                            {
                                state = 11;
                                break;
                            }
                            if ('=' != current)
                            {
                                state = 2;
                                buffer.pF(current);
                                break;
                            }
                            // A leading '=' reaches state 3 with an empty key, which state 3 then
                            // rejects.
                            state = 3;
                            break;
                        }
                        break;
                    case 2:
                        if ('=' == current)
                        {
                            state = 3;
                            break;
                        }
                        // In ODBC syntax a key may stand alone, so "Trusted;" ends the pair with a
                        // null value.
                        if (odbcSyntax && separator == current)
                        {
                            state = 12;
                            token.Token = TrimTrailing(buffer);
                            token.PreviousToken = StringUtil.li(token.Token);
                            break;
                        }
                        buffer.pF(current);
                        break;
                    case 3:
                        // A doubled '=' is a literal '=' inside the key: "a==b=c" gives key "a=b"
                        // and value "c".
                        if ('=' == current)
                        {
                            state = 2;
                            buffer.pF('=');
                            break;
                        }
                        // Any other character ends the key ("User ID =x" gives "User ID"); that
                        // same character is then handled by the state-4 block below as the first
                        // character of the value.
                        token.Token = TrimTrailing(buffer);
                        token.PreviousToken = StringUtil.li(token.Token);
                        if (token.PreviousToken == null || token.PreviousToken.Length == 0)
                        {
                            throw ErrorFactory3.I(ErrorCode.ccg, "Invalid connection string syntax at index [{0}]", new object[1]
                            {
              (object) position
                            });
                        }
                        if (!IsValidKeyName(token.PreviousToken, separator))
                        {
                            throw ErrorFactory3.I(ErrorCode.ccg, "Invalid connection string key name [{0}]", new object[1]
                            {
              (object) token.PreviousToken
                            });
                        }
                        buffer.pv(0);
                        state = 4;
                        break;
                    // States 4 and 5 do their work after the switch, so a character that moves
                    // into them from state 3 or 15 is handled in the same iteration.
                    case 4:
                        break;
                    case 5:
                        break;
                    case 6:
                        // Inside double quotes every character is kept except '"', which may close
                        // the value or begin an escaped quote; a NUL before the closing quote is
                        // an error.
                        if ('"' == current)
                        {
                            state = 7;
                            break;
                        }
                        if (char.MinValue == current)
                        {
                            throw ErrorFactory3.I(ErrorCode.ccg, "Invalid connection string syntax at index [{0}]", new object[1]
                            {
              (object) position
                            });
                        }
                        buffer.pF(current);
                        break;
                    case 7:
                        // Two quotes stand for one: name="a""b" gives a"b. Any other character
                        // means the previous quote closed the value, which is taken untrimmed, and
                        // this character is then checked as state 10.
                        if ('"' == current)
                        {
                            state = 6;
                            buffer.pF(current);
                            break;
                        }
                        token.NextToken = ExtractValue(buffer, false);
                        state = 10;
                        break;
                    case 8:
                        if ('\'' == current)
                        {
                            state = 9;
                            break;
                        }
                        if (char.MinValue == current)
                        {
                            throw ErrorFactory3.I(ErrorCode.ccg, "Invalid connection string syntax at index [{0}]", new object[1]
                            {
              (object) position
                            });
                        }
                        buffer.pF(current);
                        break;
                    case 9:
                        // Same escaping for single quotes: 'it''s' gives it's.
                        if ('\'' == current)
                        {
                            state = 8;
                            buffer.pF(current);
                            break;
                        }
                        token.NextToken = ExtractValue(buffer, false);
                        state = 10;
                        break;
                    case 10:
                        break;
                    case 11:
                        // After a NUL, only more NULs or white space may follow up to the end of
                        // the text.
                        if (current != char.MinValue && !char.IsWhiteSpace(current))
                        {
                            throw ErrorFactory3.I(ErrorCode.ccg, "Invalid connection string syntax at index [{0}]", new object[1]
                            {
              (object) position
                            });
                        }
                        break;
                    case 13:
                        // With allowBraces, ';' and '=' inside braces are literal and "}}" stands
                        // for one '}', so {a}}b;c} gives a}b;c.
                        if ('}' == current)
                        {
                            state = 14;
                            break;
                        }
                        if (char.MinValue == current)
                        {
                            throw ErrorFactory3.I(ErrorCode.ccg, "Invalid connection string syntax at index [{0}]", new object[1]
                            {
              (object) position
                            });
                        }
                        buffer.pF(current);
                        break;
                    case 14:
                        // A second '}' is an escaped brace; anything else means the value closed
                        // at the previous '}'.
                        if ('}' == current)
                        {
                            state = 13;
                            buffer.pF(current);
                            break;
                        }
                        token.NextToken = ExtractValue(buffer, false);
                        state = 10;
                        break;
                    case 15:
                        // A value starting with '}' is plain text such as "}x", except that "}}"
                        // opens a braced value.
                        if ('}' == current)
                        {
                            state = 13;
                            break;
                        }
                        buffer.pF('}');
                        state = 5;
                        break;
                    default:
                        throw ErrorFactory3.I(ErrorCode.ccg, "Invalid connection string syntax at index [{0}]", new object[1]
                        {
              (object) position
                        });
                }
                // An unquoted value runs up to the separator; the break leaves the separator
                // unconsumed by the loop.
                if (state == 5)
                {
                    if (separator == current)
                    {
                        break;
                    }
                    buffer.pF(current);
                }
                else if (state == 4)
                {
                    // The first significant character picks the value's form: single quote, double
                    // quote, brace (only with allowBraces) or plain text.
                    if ('\'' == current)
                    {
                        state = 8;
                    }
                    else if ('"' == current)
                    {
                        state = 6;
                    }
                    else if (allowBraces && '{' == current)
                    {
                        state = 13;
                    }
                    else if (allowBraces && '}' == current)
                    {
                        state = 15;
                    }
                    else
                    {
                        // For "a=;" the separator arrives here and NextToken is never assigned,
                        // whereas "a= ;" first passes white space and gets "".
                        if (separator == current || current == char.MinValue)
                        {
                            break;
                        }
                        if (!char.IsWhiteSpace(current))
                        {
                            state = 5;
                            buffer.pF(current);
                        }
                        else
                        {
                            token.NextToken = ""; // a blank value gives ""; a value that follows replaces it
                        }
                    }
                }
                else if (state == 10 || state == 12)
                {
                    // After a quoted value or a bare ODBC key only white space may come before the
                    // separator; a NUL moves to state 11, and anything else, as in name="x"y, is
                    // an error.
                    if (!char.IsWhiteSpace(current))
                    {
                        if (separator == current)
                        {
                            break;
                        }
                        if (current != char.MinValue)
                        {
                            throw ErrorFactory3.I(ErrorCode.ccg, "Invalid connection string syntax at index [{0}]", new object[1]
                            {
              (object) position
                            });
                        }
                        state = 11;
                    }
                }
                // Skipped on a break, so position stays on the separator that ended the pair.
                ++position;
            }
            switch (state)
            {
                // Ending in state 1 (only separators or white space were left) returns a token
                // with no key assigned; ending in state 4 or 11 keeps whatever the loop set.
                case 1:
                case 4:
                case 11:
                    break;
                case 2:
                    // A key with no '=' at the end of the text is valid only in ODBC syntax.
                    if (odbcSyntax)
                    {
                        token.Token = TrimTrailing(buffer);
                        token.PreviousToken = StringUtil.li(token.Token);
                        token.NextToken = (string)null;
                        break;
                    }
                    throw ErrorFactory3.I(ErrorCode.ccg, "Invalid connection string syntax at index [{0}]", new object[1]
                    {
            (object) position
                    });
                case 3:
                    // Text that ends right after '=' still yields the key, with NextToken not
                    // assigned; an empty key is an error.
                    token.Token = TrimTrailing(buffer);
                    token.PreviousToken = StringUtil.li(token.Token);
                    if (token.PreviousToken == null || token.PreviousToken.Length <= 0)
                    {
                        throw ErrorFactory3.I(ErrorCode.ccg, "Invalid connection string syntax at index [{0}]", new object[1]
                        {
              (object) position
                        });
                    }
                    break;
                case 5:
                    // Unquoted values are trimmed at both ends, and one that then ends in a quote,
                    // as in key=abc", is rejected.
                    token.NextToken = ExtractValue(buffer, true);
                    if (token.NextToken.Length > 0)
                    {
                        char ch = token.NextToken[token.NextToken.Length - 1];
                        if ('\'' == ch || '"' == ch)
                            throw ErrorFactory3.I(ErrorCode.ccg, "Invalid connection string syntax at index [{0}]", new object[1]
                            {
              (object) position
                            });
                    }
                    break;
                case 7:
                case 9:
                case 10:
                case 14:
                    // A closed quoted or braced value keeps its inner white space: name=" a "
                    // gives " a ".
                    token.NextToken = ExtractValue(buffer, false);
                    break;
                case 12:
                    token.NextToken = (string)null;
                    break;
                // Ending inside quotes or braces, or with a value that is just '}', is an error.
                default:
                    throw ErrorFactory3.I(ErrorCode.ccg, "Invalid connection string syntax at index [{0}]", new object[1]
                    {
            (object) position
                    });
            }
            // Steps over the separator that stopped the loop so the next call starts on the
            // following pair; after a full scan position already equals text.Length.
            if (separator == current && position < text.Length)
                ++position;
            return token;
        }

        /// <summary>
        /// Steps end back from al() while pp(end - 1) is white space, then hands the range [0, end)
        /// to StringHelper.V.
        /// </summary>
        private static string TrimTrailing(HtmlWriter builder) {
            int end;
            for (end = builder.al(); 0 < end && char.IsWhiteSpace(builder.pp(end - 1)); --end)
            {
            }
            return StringHelper.V(builder, 0, end);
        }

        /// <summary>
        /// With trim false the whole range is passed on, which is how quoted and braced values keep
        /// their spaces; with trim true white space is skipped at both ends first.
        /// </summary>
        private static string ExtractValue(HtmlWriter builder, bool trim) {
            int end = builder.al();
            int start = 0;
            if (trim) {
                for (; start < end && char.IsWhiteSpace(builder.pp(start)); ++start) {
                }
                for (; 0 < end && char.IsWhiteSpace(builder.pp(end - 1)); --end) {
                }
            }
            return StringHelper.V(builder, start, end);
        }

        /// <summary>
        /// Accepts a non-empty key that does not start with the separator or white space and has no
        /// NUL; inner spaces such as in "User ID" pass.
        /// </summary>
        private static bool IsValidKeyName(string key, char separator) {
            return key != null && 0 < key.Length && separator != key[0] && (!char.IsWhiteSpace(key[0]) && -1 == key.IndexOf(char.MinValue));
        }
    }
    internal class ConnectionStringDefaults {
        public ConnectionStringDefaults() {
        }
    }
    internal class SettingsReader : ISettingsStore {
        private DbConnection2 connection;
        private KeyedStore<string, string> values;

        /// <summary>
        /// Names beginning with '_' go to the connection through lv; all others are passed through
        /// StringUtil.li and looked up in values, with ContainsKey checked first so a missing key
        /// gives null.
        /// </summary>
        public string ResolveValue(string s)
        {
            if (s.StartsWith("_"))
            {
                return connection.lv(s);
            }
            else
            {
                string key = StringUtil.li(s);
                return (values.ContainsKey(key)) ? values.e(key) : null;
            }
        }
        public bool GetBoolean(string s, bool d) {
            return StringUtil.NG(ResolveValue(s), d);
        }
        public int GetInt32(string s, int d) {
            int i;
            // Any exception during lookup or conversion yields d, so malformed text reads as the
            // default.
            try {
                i = StringUtil.Nc(ResolveValue(s), d);
            } catch (Exception) {
                i = d;
            }
            return i;
        }
        public void SetValue(string s, string v) {
            // Exceptions from iT are caught and dropped, so the caller is not told whether the
            // write happened.
            try {
                connection.iT(s, v);
            } catch (Exception) {
            }
        }
        public DbConnection2 GetSource() {
            DbConnection2 config = connection;
            return config;
        }
    }
    /// <summary>
    /// Reads a statement's select-list columns from an underlying reader: ordinals maps each
    /// requested column to an underlying position, -1 when there is none, and accessors holds the
    /// expression accessor of columns computed from expressions.
    /// </summary>
    internal class RowReader : RecordReaderBase, IRecordReader, IByteColumnReader {
        protected internal int[] ordinals;
        protected internal ColumnAccessor[] accessors;
        protected internal CommandCursor cursor;
        private readonly SqlStatement2 statement;
        private ObjectName sourceTable;
        private BufferList<Clause> columns;
        private ExpressionBuilder expressionBuilder;
        private CacheResolverBase nameResolver;
        private bool useColumnName;
        /// <summary>
        /// Row number kept by the move methods; -1 before the first move and after Close.
        /// </summary>
        private int position;

        public RowReader(ConnectionBase2 connection, SqlStatement2 statement, CacheReader reader) : base(connection, reader)
        {
            this.statement = statement;
            // A null statement is allowed; sourceTable and columns stay null and Initialize builds
            // empty column arrays.
            if (this.statement != null)
            {
                sourceTable = this.statement.NN();
                columns = this.statement.NQ();
            }
            useColumnName = false;
            position = -1;
        }

        public void SetTypeMap(ExpressionBuilder builder)
        {
            expressionBuilder = builder;
        }

        public void SetNameResolver(CacheResolverBase resolver)
        {
            nameResolver = resolver;
        }

        public void SetCursor(CommandCursor value)
        {
            cursor = value;
        }

        public void SetUseColumnName(bool value)
        {
            useColumnName = value;
        }

        /// <summary>
        /// Must run before reading. expressionBuilder has to exist before BuildColumns asks it for
        /// accessors, and BuildOrdinals reads the accessors array BuildColumns fills. Columns that
        /// reach CreateColumn call nameResolver.ix, so SetNameResolver has to come first for them.
        /// </summary>
        public void Initialize()
        {
            if (cursor == null)
            {
                cursor = new CommandCursor(Y, statement, bmo.go());
            }
            // BC(this) runs whether the cursor was supplied or created here.
            cursor.BC(this);
            if (expressionBuilder == null)
            {
                expressionBuilder = new ExpressionBuilder();
            }
            BuildColumns(columns);
            BuildOrdinals();
        }

        public int GetPosition()
        {
            return position;
        }

        /// <summary>
        /// Each move calls cursor.Rd() first, then asks bmo to move; position changes only when the
        /// move succeeds, and any exception is rethrown through ExceptionFactory.WrapException.
        /// While N is true, every move returns false at once.
        /// </summary>
        public override bool MovePrevious()
        {
            if (N)
            {
                return false;
            }
            else
            {
                try
                {
                    cursor.Rd();
                    if (bmo.gY())
                    {
                        --position;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    throw ExceptionFactory.WrapException(ex);
                }
            }
        }

        public override bool MoveNext()
        {
            if (N)
            {
                return false;
            }
            else
            {
                try
                {
                    cursor.Rd();
                    if (bmo.ga())
                    {
                        ++position;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    throw ExceptionFactory.WrapException(ex);
                }
            }
        }

        /// <summary>
        /// On success position becomes row as given, not a count of steps.
        /// </summary>
        public override bool MoveTo(int row)
        {
            if (N)
            {
                return false;
            }
            else
            {
                try
                {
                    cursor.Rd();
                    if (bmo.la(row))
                    {
                        position = row;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    throw ExceptionFactory.WrapException(ex);
                }
            }
        }

        /// <summary>
        /// Runs only while N is false; Rd() is called on the cursor before that reference is
        /// dropped, then base.Close() runs.
        /// </summary>
        public override void Close()
        {
            if (!N)
            {
                sourceTable = null;
                columns = null;
                q = null;
                m = null;
                ordinals = null;
                cursor.Rd();
                cursor = null;
                position = -1;
                base.Close();
            }
        }

        /// <summary>
        /// -99 makes ReadValue return the value as bmo gives it, with no conversion; scale -1
        /// passes no scale.
        /// </summary>
        public override object GetValue(int column)
        {
            return ReadValue(column, -99, -1);
        }

        public override object GetConvertedValue(int column, int type)
        {
            return ReadValue(column, type, -1);
        }

        /// <summary>
        /// Gives false instead of throwing when ordinals are not built, the column has no
        /// underlying position, or bmo is not an IByteColumnReader; otherwise asks bmo with the
        /// mapped position.
        /// </summary>
        public bool IsDbNullAt(int column, int type)
        {
            bool flag;
            if (ordinals == null || ordinals[column] <= -1 || (!((object)bmo is IByteColumnReader) || !((IByteColumnReader)(object)bmo).IsDbNullAt(ordinals[column], type)))
                flag = false;
            else
                flag = true;
            return flag;
        }

        /// <summary>
        /// Translates column through ordinals and hands the call to bmo as an IByteColumnReader.
        /// </summary>
        public bool GetBytes(int column, out byte[] data, out int offset, out int length, out System.Text.Encoding encoding)
        {
            return ((IByteColumnReader)(object)bmo).GetBytes(ordinals[column], out data, out offset, out length, out encoding);
        }

        /// <summary>
        /// Hook for function columns: this version describes them through the name resolver like
        /// plain columns, while TypedRowReader uses the accessor's metadata.
        /// </summary>
        protected internal virtual ColumnDefinition CreateField(int index, string tableName, Clause clause, ColumnAccessor accessor)
        {
            return CreateColumn(index, tableName, clause);
        }

        /// <summary>
        /// Columns with ordinal -1 give null in this class. With an accessor, the raw value from
        /// bmo.lF is converted through ConvertValue; without one, ReadFallbackValue reads it.
        /// </summary>
        protected internal virtual object ReadValue(int column, int type, int scale)
        {
            if (bmo == null)
            {
                return null;
            }
            else
            {
                int index = ordinals[column];
                object obj = (object)null;
                if (index > -1)
                {
                    ColumnAccessor accessor = accessors[column];
                    if (accessor != null)
                    {
                        // Precision() of the column definition is what ConvertValue receives as
                        // the source type and names in its error message.
                        int sourceType = q[column].Precision();
                        obj = bmo.lF(index);
                        if (type == -99)
                            return obj;
                        else
                            return (object)ConvertValue(type, scale, obj, accessor, sourceType);
                    }

                    obj = (object)ReadFallbackValue(column, type, index);
                }

                return obj;
            }
        }

        /// <summary>
        /// When true, BuildOrdinals gives accessor columns ordinal -1 so their values come from the
        /// accessor rather than from bmo.
        /// </summary>
        protected internal virtual bool UseAccessorValues()
        {
            return false;
        }

        /// <summary>
        /// With type -99 the definition's Precision() is used as the type to read, or bmo.lF when q
        /// has no definition for the column, as happens when CreateColumn could not resolve it.
        /// </summary>
        protected internal object ReadFallbackValue(int column, int type, int ordinal)
        {
            try
            {
                if (type == -99)
                {
                    ColumnDefinition definition = q[column];
                    return definition != null ? bmo.ig(ordinal, definition.Precision()) : bmo.lF(ordinal);
                }
                return bmo.ig(ordinal, type);
            }
            catch (Exception ex)
            {
                throw ExceptionFactory.WrapException(ex);
            }
        }

        /// <summary>
        /// On failure: when r(type) is true the error goes to u, if set, and null is returned;
        /// otherwise a set C produces a new error naming the column and both type names, and an
        /// unset C rethrows the original exception with its stack.
        /// </summary>
        protected internal object ConvertValue(int type, int scale, object value, ColumnAccessor accessor, int sourceType)
        {
            try
            {
                return cursor.Rg().Wv(value, type, scale, null);
            }
            catch (Exception ex)
            {
                if (r(type))
                {
                    if (u != null)
                    {
                        u.dh(0, LogEntry.SqlResultSet, ex);
                    }

                    return (object)null;
                }
                else
                {
                    if (base.C)
                    {
                        throw ErrorFactory3.I(ErrorCode.ccg, "Error obtaining value for column '" + accessor.BW(cursor).Sg() + "'. Failed to convert  to datatype: '" + MetadataHelpers.GetTypeName(type) + "'. The original datatype of the column is: '" + MetadataHelpers.GetTypeName(sourceType) + "'.");
                    }
                    throw;
                }
            }
        }

        protected internal ColumnDefinition CreateFieldDescriptor(int index, Clause clause, ColumnAccessor accessor)
        {
            // global::ColumnMetadata is the accessor's description, a different type from the
            // ColumnMetadata built on the next line; the clause's U() serves as both name and
            // label, and the type code is mapped through TypeCodeMapper.H.
            global::ColumnMetadata metadata = accessor.Bd(cursor);
            return (ColumnDefinition)new ColumnMetadata(index, "", "", (string)null, (string)null, clause.U(), clause.U(), TypeCodeMapper.H(metadata.ccc), 0, metadata.d, metadata.W, metadata.i, false, false, false, true, true, false, false, (object)null, (object)null, (object)null);
        }

        /// <summary>
        /// Fills q and accessors in step with the select list, one slot per clause; a null list
        /// gives empty arrays, and slots stay null where no definition can be made.
        /// </summary>
        private void BuildColumns(BufferList<Clause> list)
        {
            int length = list == null ? 0 : list.L();
            q = new ColumnDefinition[length];
            accessors = new ColumnAccessor[length];
            for (int index = 0; index < length; ++index)
            {
                Clause clause = list.w(index);
                ObjectName table = clause.NY();
                ColumnDefinition column = (ColumnDefinition)null;
                string tableName = table == null ? (string)null : table.X();
                // When the accessor is a FunctionExpression whose BW match reports ST() true, no
                // accessor is kept and the column is described by CreateColumn like a plain
                // column.
                if ((object)clause is FunctionCall)
                {
                    ColumnAccessor accessor = expressionBuilder.SF(clause);
                    ColumnMatch match = null;
                    if (accessor is FunctionExpression)
                        match = ((FunctionExpression)(object)accessor).BW(cursor);
                    if (match == null || !match.ST())
                    {
                        column = CreateField(index, tableName, clause, accessor);
                        accessors[index] = accessor;
                    }
                }
                else if ((object)clause is TableNode && (accessors[index] = expressionBuilder.SF(clause)) != null)
                {
                    column = CreateFieldDescriptor(index, clause, accessors[index]);
                }
                if (column == null)
                {
                    column = CreateColumn(index, tableName, clause);
                }

                q[index] = column;
            }
        }

        /// <summary>
        /// Builds a lookup from lower-cased underlying names to positions, then finds each
        /// requested column in it. With qualifyNames both sides use "table.column", so clause ID on
        /// table Orders is looked up as "orders.id"; a column not found gets -1.
        /// </summary>
        private void BuildOrdinals()
        {
            bool qualifyNames = statement != null && (statement.Nu() || statement.NC());
            ConnectionSettings lookup = null;
            if (bmo != null)
            {
                try
                {
                    ColumnDefinition[] sourceColumns = bmo.go();
                    if (sourceColumns != null && sourceColumns.Length > 0)
                    {
                        lookup = new ConnectionSettings();
                        int num = 0;
                        foreach (ColumnDefinition definition in sourceColumns)
                        {
                            // DefaultExpression() is preferred; AliasName() is used when it is
                            // null.
                            string key = definition.DefaultExpression() != null ? definition.DefaultExpression().ToLower() : definition.AliasName().ToLower();
                            if (qualifyNames)
                            {
                                // The underlying column's DefaultValue() is the table part; when
                                // StringUtil.lS is true for it, sourceTable's X() is tried, and if
                                // lS is true for that too the key stays unqualified.
                                string str = definition.DefaultValue();
                                if (StringUtil.lS(str))
                                {
                                    ObjectName table = sourceTable;
                                    str = table != null ? table.X() : null;
                                }

                                string qualifiedKey = StringUtil.lS(str) ? key : str.ToLower() + "." + key;
                                // Only the first underlying column with a given key is passed to
                                // V, so with two columns named id the first one's position is
                                // used.
                                if (!lookup.ContainsKey(qualifiedKey))
                                {
                                    lookup.V(qualifiedKey, (object)num);
                                }
                            }
                            else if (!lookup.ContainsKey(key))
                            {
                                lookup.V(key, (object)num);
                            }

                            ++num;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ExceptionFactory.WrapException(ex);
                }
            }

            ObjectName defaultTable = sourceTable;
            int count = columns == null ? 0 : columns.L();
            ordinals = new int[count];
            for (int index = 0; index < count; ++index)
            {
                Clause clause = columns.w(index);
                // For TypedRowReader, accessor columns are not looked up at all.
                if (accessors[index] != null && UseAccessorValues())
                {
                    ordinals[index] = -1;
                }
                else
                {
                    object obj = (object)null;
                    if (lookup != null)
                    {
                        if ((object)clause is ColumnExpression)
                        {
                            // useColumnName picks U() instead of D() as the name.
                            string name = useColumnName ? clause.U() : clause.D();
                            if (qualifyNames)
                            {
                                ObjectName table = clause.NY();
                                if (table == null)
                                {
                                    table = defaultTable;
                                }

                                if (table != null)
                                {
                                    string tableName = table.X();
                                    if (!StringUtil.lS(tableName))
                                    {
                                        name = tableName.ToLower() + "." + name;
                                    }
                                }
                            }

                            if (name != null)
                            {
                                obj = lookup.O(name.ToLower());
                            }
                        }
                        else if ((object)clause is FunctionCall)
                        {
                            string name = clause.U();
                            if (qualifyNames && defaultTable != null)
                            {
                                string tableName = defaultTable.X();
                                if (!StringUtil.lS(tableName))
                                {
                                    name = tableName.ToLower() + "." + name;
                                }
                            }

                            obj = lookup.O(name.ToLower());
                        }
                        else
                        {
                            ObjectName table = clause.NY();
                            if (table == null)
                            {
                                table = defaultTable;
                            }

                            string name = clause.U();
                            if (name == null)
                            {
                                // A clause without U() takes its name from nameResolver, which
                                // therefore has to be set.
                                name = nameResolver.ix(table, clause).DefaultExpression();
                            }

                            if (qualifyNames && table != null)
                            {
                                string tableName = table.X();
                                if (!StringUtil.lS(tableName))
                                {
                                    name = tableName.ToLower() + "." + name;
                                }
                            }

                            obj = lookup.O(name.ToLower());
                        }
                    }

                    int ordinal = -1;
                    if (obj != null)
                    {
                        // The position found is unboxed from the lookup; no match keeps -1.
                        ordinal = (int)obj;
                    }

                    ordinals[index] = ordinal;
                }
            }
        }

        /// <summary>
        /// Resolves the clause first with no table, then against sourceTable, and returns null when
        /// neither gives a definition. Names from the clause win; only when both are null are they
        /// taken from the definition.
        /// </summary>
        private ColumnDefinition CreateColumn(int index, string tableName, Clause clause)
        {
            ColumnDefinition definition = nameResolver.ix((ObjectName)null, clause);
            if (definition == null)
            {
                definition = nameResolver.ix(sourceTable, clause);
            }

            string columnName = (object)clause is ColumnExpression ? clause.D() : clause.U();
            string label = clause.U();
            if (columnName == null && label == null && definition != null)
            {
                columnName = definition.AliasName();
                label = definition.DefaultExpression();
            }

            if (definition != null)
            {
                // When statement.Nu() is true, the definition's IsUnique, IsReadOnly and
                // IsExpression are replaced by true, false and false; all other fields come from
                // the definition.
                if (statement.Nu())
                    return (ColumnDefinition)new ColumnMetadata(index, definition.Name(), definition.TypeName(), definition.TableName(), tableName, columnName, label, definition.Precision(), definition.Scale(), definition.Length(), definition.Digits(), definition.Rank(), definition.IsUnsigned(), definition.IsAutoIncrement(), definition.IsKey(), true, definition.IsHidden(), false, false, definition.CollationName(), definition.Remarks(), (object)AttributeHelpers.PairsOf(definition));
                else
                    return (ColumnDefinition)new ColumnMetadata(index, definition.Name(), definition.TypeName(), definition.TableName(), tableName, columnName, label, definition.Precision(), definition.Scale(), definition.Length(), definition.Digits(), definition.Rank(), definition.IsUnsigned(), definition.IsAutoIncrement(), definition.IsKey(), definition.IsUnique(), definition.IsHidden(), definition.IsReadOnly(), definition.IsExpression(), definition.CollationName(), definition.Remarks(), (object)AttributeHelpers.PairsOf(definition));
            }
            else
                return (ColumnDefinition)null;
        }
    }
    /// <summary>
    /// Evaluates expression columns through their accessors instead of reading them from bmo:
    /// UseAccessorValues gives them ordinal -1 and ReadValue sends them to the accessor.
    /// </summary>
    internal class TypedRowReader : RowReader {
        public TypedRowReader(ConnectionBase2 connection, SqlStatement2 statement, CacheReader reader) : base(connection, statement, reader)
        {
        }

        protected internal override ColumnDefinition CreateField(int index, string tableName, Clause clause, ColumnAccessor accessor)
        {
            return CreateFieldDescriptor(index, clause, accessor);
        }

        protected internal override bool UseAccessorValues()
        {
            return true;
        }

        /// <summary>
        /// Columns with an underlying position read through ReadFallbackValue; others need an
        /// accessor or give null. The accessor's value is returned as is for type -99 or when the
        /// requested type equals its own type code from TypeCodeMapper.H, so conversion runs only
        /// on a mismatch.
        /// </summary>
        protected internal override object ReadValue(int column, int type, int scale)
        {
            if (bmo == null)
            {
                return null;
            }
            else
            {
                int index = ordinals[column];
                if (index > -1)
                {
                    return ReadFallbackValue(column, type, index);
                }

                object obj;
                ColumnAccessor accessor = accessors[column];
                if (accessor == null)
                {
                    return null;
                }
                try
                {
                    // Failures here and in Bd below go to u, when set, before being rethrown
                    // wrapped.
                    obj = accessor.iY(cursor, bmo);
                }
                catch (Exception ex)
                {
                    if (u != null)
                    {
                        u.dh(0, LogEntry.SqlResultSet, ex);
                    }

                    throw ExceptionFactory.WrapException(ex);
                }

                if (type == -99)
                    return obj;
                global::ColumnMetadata metadata;
                try
                {
                    metadata = accessor.Bd(cursor);
                }
                catch (Exception ex)
                {
                    if (u != null)
                    {
                        u.dh(0, LogEntry.SqlResultSet, ex);
                    }

                    throw ExceptionFactory.WrapException(ex);
                }

                int sourceType = TypeCodeMapper.H(metadata.ccc);
                if (type == sourceType)
                {
                    return obj;
                }

                return (object)ConvertValue(type, scale, obj, accessor, sourceType);
            }
        }
    }
    internal class MultiResultReader : RecordReaderBase, IBufferedSource {
        private IPageProvider provider;
        private ItemList2<IConfigSource> page;
        private PlanOwner owner;
        /// <summary>
        /// Columns of the current result set; MoveNext reuses them when a later page continues the
        /// same set.
        /// </summary>
        private ColumnCollection columns;
        private ObjectName targetTable;
        /// <summary>
        /// -1 until AdvancePage takes the first page.
        /// </summary>
        private int index = -1;

        public MultiResultReader(ConnectionBase2 connection, IPageProvider provider, PlanOwner owner) : base(connection, null)
        {
            this.provider = provider;
            this.owner = owner;
        }

        /// <summary>
        /// AdvancePage has to load the first page, and GetTargetTable has to run before
        /// CreateReader, which uses targetTable.
        /// </summary>
        public void Initialize()
        {
            AdvancePage();
            targetTable = GetTargetTable(owner);
            bmo = CreateReader();
            if (bmo != null)
            {
                q = bmo.go();
            }
        }

        /// <summary>
        /// Hands the current reader to gF() and drops it, then stays on the same page if rows
        /// remain there or takes the next one; returns false when no page is left. CreateReader
        /// then consumes the new set's rows from index.
        /// </summary>
        public bool NextResult()
        {
            if (bmo != null)
            {
                bmo.gF();
                bmo = null;
                q = null;
            }
            AdvancePage();
            if (page == null)
            {
                return false;
            }
            else
            {
                bmo = CreateReader();
                q = bmo.go();
                return true;
            }
        }

        /// <summary>
        /// True when the current reader implements IBufferedMarker; false with no reader.
        /// </summary>
        public bool IsSchemaReader()
        {
            if (bmo != null && bmo is IBufferedMarker)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike MoveNext, MovePrevious and MoveTo defer to the base class without fetching pages.
        /// </summary>
        public override bool MovePrevious()
        {
            return base.MovePrevious();
        }

        public override bool MoveNext()
        {
            if (bmo == null)
            {
                return false;
            }

            if (bmo.ga())
            {
                return true;
            }

            // When the current reader runs out, further pages are fetched. A page that starts with
            // a schema row belongs to the next result set, so it ends this one. Unread rows left on
            // the current page likewise start the next result set.
            if (page != null && index < page.GetLength())
            {
                return false;
            }

            // Pages with no rows are skipped. A page starting with data rows continues this result
            // set with the existing columns and targetTable.
            while (provider.Sp())
            {
                ItemList2<IConfigSource> rows = provider.Sz();
                if (rows.GetLength() > 0)
                {
                    SetPage(rows);
                    // SetPage has already made this the current page, so NextResult builds the
                    // next result set from it.
                    if (rows.GetItem(0).pi("@isschema") != null)
                    {
                        return false;
                    }

                    bmo = new CommandResultBuilder(Y, null).I(columns, ReadDataRows(), targetTable);
                    // If this page's reader yields no row, the loop moves on to another page.
                    if (bmo.ga())
                    {
                        return true;
                    }
                }
            }

            // Out of pages: the reader is handed to gF() and dropped, so later MoveNext calls
            // return false at once.
            if (bmo != null)
            {
                bmo.gF();
                bmo = null;
            }

            return false;
        }

        public override bool MoveTo(int row)
        {
            return base.MoveTo(row);
        }

        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// The first call takes the first page. Later calls keep the current page while it has
        /// unread rows, take another while Sp() is true, and otherwise set page to null.
        /// </summary>
        private void AdvancePage()
        {
            if (page == null)
            {
                page = provider.Sz();
                index = 0;
            }
            else
            {
                if (index < page.GetLength())
                {
                    return;
                }

                if (!provider.Sp())
                {
                    page = null;
                    return;
                }

                page = provider.Sz();
                index = 0;
            }
        }

        /// <summary>
        /// Consumes rows from index: schema rows first, then data rows up to the next schema row.
        /// Without schema rows the columns come from provider.Bd(), and when X() is true for them a
        /// CachedExecutor over the raw data rows is used after b(-1). With schema rows,
        /// FieldFactory.f turns them into definitions for targetTable.
        /// </summary>
        private CacheReader CreateReader()
        {
            ItemList2<IConfigSource> schemaRows = ReadSchemaRows();
            ItemList2<IConfigSource> dataRows = ReadDataRows();
            CommandResultBuilder builder = new CommandResultBuilder(Y, null);

            if (schemaRows == null)
            {
                columns = provider.Bd();
                if (columns.X())
                {
                    CachedExecutor executor = new CachedExecutor(Y, null, dataRows);
                    executor.b(-1);
                    return executor;
                }

                return builder.I(columns, dataRows, targetTable);
            }

            ColumnDefinition[] definitions = FieldFactory.f(Y, targetTable.H(), schemaRows);
            columns = new ColumnCollection(definitions);
            return builder.U(owner.O(), columns, dataRows, targetTable);
        }

        /// <summary>
        /// Replaces page and restarts index at 0; the current reader is handed to gF() with any
        /// exception ignored, and bmo becomes null either way.
        /// </summary>
        private void SetPage(ItemList2<IConfigSource> rows)
        {
            page = rows;
            index = 0;
            if (bmo == null)
            {
                return;
            }

            try
            {
                bmo.gF();
            }
            catch (Exception)
            {
            }
            finally
            {
                bmo = (CacheReader)null;
            }
        }

        private ItemList2<IConfigSource> ReadSchemaRows()
        {
            ItemList2<IConfigSource> rows = (ItemList2<IConfigSource>)null;
            for (; index < page.GetLength(); ++index)
            {
                IConfigSource row = page.GetItem(index);
                if (row.pi("@isschema") == null)
                {
                    break;
                }

                if (rows == null)
                {
                    rows = new ItemList2<IConfigSource>();
                }

                if (row.pi("@start") != null && rows.GetLength() > 0)
                {
                    break;
                }

                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Takes rows from index up to the next schema row or the end of the page, leaving index on
        /// that schema row; the list can be empty.
        /// </summary>
        private ItemList2<IConfigSource> ReadDataRows()
        {
            ItemList2<IConfigSource> rows = new ItemList2<IConfigSource>();
            for(; index < page.GetLength(); ++index)
            {
                IConfigSource row = page.GetItem(index);

                if(row.pi("@isschema") != null)
                {
                    break;
                }

                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Uses the table of an insert or truncate statement, else the SpName entry from plan.L();
        /// if that lookup or its cast throws, a name built from "DUMMY" is returned.
        /// </summary>
        private static ObjectName GetTargetTable(PlanOwner plan)
        {
            SqlStatement statement = plan.O();
            if (statement.AsInsert() != null)
            {
                return statement.AsInsert().NN();
            }
            if (statement.AsTruncate() != null)
            {
                return statement.AsTruncate().NN();
            }
            try
            {
                return (ObjectName)plan.L().e("SpName");
            }
            catch (Exception)
            {
                return ObjectName.U("DUMMY").QT();
            }
        }
    }
}
