/*
 * Turns decoded change-stream rows into result rows, and parses parameter strings and rewrites SQL
 * functions and table names for a data provider. ParameterParser uses its nested Tokenizer to
 * split KEY=value text into ParameterEntry objects, where a value is a token, a quoted string or a
 * list of parenthesized pairs. IndexOfRewriter maps table names by schema index and replaces
 * INDEXOF calls with INSTR minus one. DecodedRecordReader reads rows from an inner ResultSet and
 * passes each row's "data" column to a DecodedChangeParser (TestDecodingParser for text lines,
 * JsonChangeParser for JSON). It then returns the queued ChangeRecords one at a time, adding an
 * xid column and, when key columns call for it, a deleted-flag column. The reader's constructor
 * assigns the parser's Columns, which both parsers use to size each record's Values and to match
 * decoded column names to slots.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Data.Common;
using System.Data;
using System.Linq;

namespace DataProvider {
    internal sealed class ConfigurationValues {
        internal string Key; internal string Value; internal string Label; internal string Note;
    }
}

namespace DataProvider {
    // Parses parameter strings of the form KEY=value, where a value is a plain token,
    // a quoted string or a list of (KEY=value) pairs.
    internal sealed class ParameterParser {
        /// <summary>
        /// Kept only so that Fail can quote the whole input in its error message.
        /// </summary>
        private string text;
        /// <summary>
        /// Upper-cased keys in the order they were read; a key that appears twice is added here
        /// twice.
        /// </summary>
        private RecordList2<string> keys;
        /// <summary>
        /// Entries keyed by their upper-cased key; Get looks keys up here unchanged, so callers
        /// must pass upper-case keys.
        /// </summary>
        private ConnectionProperties<string, ParameterEntry> entries;

        /// <summary>
        /// Each call replaces the earlier state, so one instance can parse several strings in turn.
        /// For example, "host=x port=(a=1)(b=2)" yields HOST with text x and PORT with a list of
        /// two entries, A=1 and B=2.
        /// </summary>
        public void Parse(string input) {
            text = input;
            keys = new RecordList2<string>();
            entries = new ConnectionProperties<string, ParameterEntry>();
            ParameterParser.Tokenizer tokenizer = new ParameterParser.Tokenizer(input);
            string key;
            // The loop ends at the end of the input (null) or when only whitespace is left,
            // because the tokenizer then returns an empty token.
            while ((key = tokenizer.NextToken()) != null && key.Length > 0) {
                // Expect consumes the next token and throws through Fail if it is not "=", so
                // "KEY" alone or "KEY value" aborts the whole parse.
                this.Expect(tokenizer, "=");
                object value = this.ReadValue(tokenizer);
                // ReadValue returns null when nothing follows "=", as in a trailing "KEY=".
                // Parsing then stops without an error, and the entries read before it remain.
                if (key == null || key.Length <= 0 || value == null) {
                    break;
                }
                // Keys are upper-cased and values keep their case, so "Host=Abc" is stored as HOST
                // with the value Abc.
                ParameterEntry entry = new ParameterEntry(key.ToUpper(), value);
                this.keys.Add(entry.GetKey());
                this.entries.Put(entry.GetKey(), entry);
            }
        }

        /// <summary>
        /// Returns whatever entries holds for the exact key given; no upper-casing happens here.
        /// </summary>
        public ParameterEntry Get(string key) {
            ParameterEntry entry = this.entries.Get(key);
            return entry;
        }

        // Read a list of (KEY=value) pairs.
        private TypeMappingList ReadList(ParameterParser.Tokenizer tokenizer) {
            TypeMappingList list = new TypeMappingList();
            while (true) {
                this.Expect(tokenizer, "(");
                string key = tokenizer.NextToken();
                this.Expect(tokenizer, "=");
                object value = this.ReadValue(tokenizer);
                this.Expect(tokenizer, ")");
                ParameterEntry entry = new ParameterEntry(key.ToUpper(), value);
                list.Add(entry);
                // Peek rather than read, so that a "(" is left for the next Expect and any other
                // token is left for the caller.
                string next = tokenizer.PeekToken();
                if (next == null || !next.Equals("(")) {
                    break;
                }
            }
            TypeMappingList result = list;
            return result;
        }

        // Read the next value
        private object ReadValue(ParameterParser.Tokenizer tokenizer) {
            string token = tokenizer.PeekToken();
            object value;
            if (StringUtil.IsNullOrEmpty(token)) {
                value = null;
            } else {

                // The opening quote is consumed, then tokens are appended until the closing quote.
                // The same tokenizer is used, so "=", "(" and ")" inside the quotes arrive as
                // tokens of their own and are appended like any other token.
                if (token.Equals("\"")) {
                    SqlBuilder builder = new SqlBuilder();
                    tokenizer.NextToken();
                    while (true) {
                        token = tokenizer.PeekToken();
                        // At the end of the input inside a quoted string, Expect reads null or an
                        // empty token and throws through Fail, so the Equals call below never runs
                        // on a null token.
                        if (StringUtil.IsNullOrEmpty(token)) {
                            this.Expect(tokenizer, "\"");
                        }
                        if (token.Equals("\"")) {
                            tokenizer.NextToken();
                            value = builder.ToString();
                            break;
                        }
                        tokenizer.NextToken();
                        builder.Append(token);

                    }
                } else if (token.Equals("(")) {
                    TypeMappingList list = this.ReadList(tokenizer);
                    value = list;
                } else {
                    // A plain token is consumed and stored as a string, so ParameterEntry.IsText
                    // is true for it.
                    value = tokenizer.NextToken();
                }
            }
            return value;
        }

        // Match the next token of the tokenizer to "expected"
        private void Expect(ParameterParser.Tokenizer tokenizer, string expected) {
            string token = tokenizer.NextToken();
            if (token != null && token.Equals(expected)) {
                return;
            }
            string format = "Expected {0} but found {1} instead at position {2}.";
            string[] args = new string[3];
            args[0] = expected;
            args[1] = token;
            args[2] = (tokenizer.CurrentPosition() + "");
            this.Fail(StringUtil.Format(format, args));
        }

        /// <summary>
        /// Every parse error ends here as a System.Exception whose message carries the full input
        /// text followed by the detail.
        /// </summary>
        private void Fail(string message) {
            throw new System.Exception("Malformed Oracle Parameters: " + this.text + "\r\n " + message);
        }

        /// <summary>
        /// Splits on whitespace and returns "=", "(", ")" and the double quote as one-character
        /// tokens. For example, A = (B="x") gives A, =, (, B, =, ", x, ", ) and then null.
        /// </summary>
        internal sealed class Tokenizer {
            private string text;
            private int position;
            /// <summary>
            /// One buffer is reused for every token and is emptied before each NextToken returns.
            /// </summary>
            private SqlBuilder buffer;
            public Tokenizer(string input) {
                this.text = input;
                this.position = 0;
                this.buffer = new SqlBuilder();
            }

            // Peek the next token of the string
            public string PeekToken() {
                int saved = this.position;
                string token = this.NextToken();
                this.position = saved;
                string result = token;
                return result;
            }

            // Move to the next token of the string
            // Whitespace ends a pending word and is otherwise skipped; '=', '(', ')' and '"' are tokens of their own
            // Returns null if the end of the string has been reached
            public string NextToken() {
                string result;
                // Null only when the position is at or past the end. Input that has only trailing
                // whitespace left returns an empty string, not null.
                if (this.position >= this.text.Length) {
                    result = null;
                } else {
                    while (this.position < this.text.Length) {
                        char ch = this.text[this.position];
                        // Whitespace ends a word only when something is buffered, and the ending
                        // whitespace is left unread to be skipped on the next call. Leading
                        // whitespace is consumed.
                        if (ch == ' ' || ch == '\r' || ch == '\n' || ch == '\t') {
                            if (this.buffer.Length() > 0) {
                                break;
                            }
                            this.position++;
                        } else if (ch == '=' || ch == '(' || ch == ')' || ch == '"') {
                            if (this.buffer.Length() == 0) {
                                this.buffer.Append(ch);
                                this.position++;
                            }
                            break;
                        } else {
                            this.buffer.Append(ch);
                            this.position++;
                        }
                    }
                    string token = this.buffer.ToString();
                    // Emptied here so that the next call, including the one inside PeekToken,
                    // starts with no leftover text.
                    this.buffer.SetLength(0);
                    result = token;
                }
                return result;
            }

            // Returns the current position of the tokenizer
            public int CurrentPosition() {
                int result = this.position;
                return result;
            }
        }
    }
}

namespace DataProvider {
    /// <summary>
    /// Holds one parsed key and its value. ParameterParser stores a string for plain or quoted
    /// values and a TypeMappingList for lists.
    /// </summary>
    internal sealed class ParameterEntry {
        private string key;
        private object value;
        public ParameterEntry(string key, object value) {
            this.key = key;
            this.value = value;
        }

        public string GetKey() {
            string result = this.key;
            return result;
        }

        /// <summary>
        /// False for list entries and for a null value.
        /// </summary>
        public bool IsText() {
            bool result = this.value is string;
            return result;
        }

        /// <summary>
        /// Returns 0 for text entries, so one call both tells whether the entry is a list and gives
        /// its size.
        /// </summary>
        public int GetItemCount() {
            int result;
            if (this.value is TypeMappingList) {
                result = ((TypeMappingList)this.value).Count();
            } else {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Casts without a check, so it is valid only on list entries with an index below
        /// GetItemCount; on a text entry the cast throws InvalidCastException.
        /// </summary>
        public ParameterEntry GetItem(int index) {
            ParameterEntry result = (ParameterEntry)((TypeMappingList)this.value).Get(index);
            return result;
        }

        /// <summary>
        /// Returns null for list entries, so the caller can tell a list from text without a cast.
        /// </summary>
        public string GetText() {
            string result;
            if (this.value is string) {
                result = (string)this.value;
            } else {
                result = null;
            }
            return result;
        }
    }
}

namespace DataProvider {
    /// <summary>
    /// Remaps every table reference through DataAccessBase.MapTableName with a fixed schema index
    /// and replaces INDEXOF calls with INSTR minus one. Every other node goes on to the base
    /// SchemaMappingRewriter.
    /// </summary>
    internal class IndexOfRewriter : SchemaMappingRewriter {
        /// <summary>
        /// The schema index passed to MapTableName for every table reference.
        /// </summary>
        private int schemaIndex = -1;
        public IndexOfRewriter(DataAccessBase provider, int schemaIndex, bool firstFlag, bool secondFlag) : base(provider, firstFlag, secondFlag) {
            this.schemaIndex = schemaIndex;
        }

        protected override SqlNode RewriteSelectItem(SqlNode node) {
            SqlNode result;
            // A column or wildcard that has a table qualifier is rebuilt with the mapped table,
            // keeping its name, alias and data type. The rebuilt node then still goes through
            // base.RewriteSelectItem.
            if (node is ColumnExpression && node.GetTable() != null) {
                QualifiedName table = DataAccessBase.MapTableName(node.GetTable(), this.schemaIndex);
                // The object casts compare references even if QualifiedName overloads ==, so a
                // node is rebuilt only when MapTableName returned a different instance.
                if ((object)table != (object)node.GetTable()) {
                    if (node is WildcardSource) {
                        node = new WildcardSource(table);
                    } else if (node.HasAlias()) {
                        node = new ColumnExpression(table, node.GetName(), node.GetAlias(), node.GetDataType());
                    } else {
                        node = new ColumnExpression(table, node.GetName(), node.GetDataType());
                    }
                }
            } else if (node is FunctionCall) {
                FunctionCall call = (FunctionCall)node;
                // The name is matched case-insensitively, and the return skips base rewriting for
                // this node. INDEXOF(col, 'x') becomes INSTR(col, 'x') - 1 with the same
                // arguments, alias and return type, so an INSTR result of 3 gives 2 and a result
                // of 0 gives -1.
                if (StringUtil.EqualsIgnoreCase(call.GetName(), "INDEXOF")) {
                    FunctionCall instr = new FunctionCall("INSTR", call.GetAlias(), call.GetArguments(), call.HasAlias(), call.GetReturnType());
                    // In the select list the subtraction is wrapped in ExpressionWrapper, while
                    // RewriteValueExpression returns the bare BinaryExpression.
                    result = new ExpressionWrapper(new BinaryExpression(OperatorKind.Subtract, instr, new ValueExpression(LiteralKind.Number, "1")));
                    return result;
                }
            }
            result = base.RewriteSelectItem(node);
            return result;
        }

        /// <summary>
        /// Always delegates to the base; the only difference is whether the mapped name or the
        /// original is passed on.
        /// </summary>
        protected override QualifiedName RewriteTableExpression(QualifiedName table) {
            QualifiedName mapped = DataAccessBase.MapTableName(table, this.schemaIndex);
            QualifiedName result;
            if ((object)mapped != (object)table) {
                result = base.RewriteTableExpression(mapped);
            } else {
                result = base.RewriteTableExpression(table);
            }
            return result;
        }

        /// <summary>
        /// The same INDEXOF rewrite as for select items, for nodes that arrive as expressions; any
        /// other expression goes to the base unchanged.
        /// </summary>
        protected override Expression RewriteValueExpression(Expression expression) {
            FunctionCall call;
            Expression result;
            if (expression is FunctionCall) {
                call = (FunctionCall)expression;
                if (StringUtil.EqualsIgnoreCase(call.GetName(), "INDEXOF")) {
                    FunctionCall instr = new FunctionCall("INSTR", call.GetAlias(), call.GetArguments(), call.HasAlias(), call.GetReturnType());
                    result = new BinaryExpression(OperatorKind.Subtract, instr, new ValueExpression(LiteralKind.Number, "1"));
                    return result;
                }
            }
            result = base.RewriteValueExpression(expression);
            return result;
        }
    }
}

namespace DataProvider {
    // Result set over change records decoded from the "data" column of an underlying change stream reader.
    internal class DecodedRecordReader : ResultSet {
        /// <summary>
        /// Set only by a ReadNext call that returns true; GetValue and ConvertValue read from it,
        /// so ReadNext must succeed first.
        /// </summary>
        public ChangeRecord CurrentRecord;
        /// <summary>
        /// Counts the records ReadNext returns, except kind 4 records that come from a parser other
        /// than JsonChangeParser.
        /// </summary>
        private int recordCount;
        /// <summary>
        /// The table's columns, then the xid column and, when deletes are tracked, the deleted-flag
        /// column.
        /// </summary>
        private ExtendedSettings[] columns;
        /// <summary>
        /// Released in Close after the inner reader is closed.
        /// </summary>
        private EvdeFenStatement statement;
        public ResultSet InnerReader;
        public DecodedChangeParser Parser;
        public string Tag;
        /// <summary>
        /// Records decoded from the current inner row that have not been returned yet; each new
        /// inner row replaces it with the parser's queue.
        /// </summary>
        private Queue<ChangeRecord> pending = new Queue<ChangeRecord>();
        /// <summary>
        /// Set in the constructor when any key column's AllowBatch() is true. It adds the
        /// deleted-flag column and lets delete records through ReadNext.
        /// </summary>
        private bool trackDeletes = false;
        /// <summary>
        /// Ordinals of "xid" and "data" in the inner reader; -1 until the first inner row is read.
        /// </summary>
        public int xidIndex = -1;
        public int dataIndex = -1;
        /// <summary>
        /// Slots in each record's Values where ReadNext writes the xid and the deleted flag; the
        /// flag slot stays -1 when deletes are not tracked.
        /// </summary>
        public int xidColumn = -1;
        public int evdefenSyncColumn = -1;
        public ValueConverter2 converter = new ValueConverter2();

        // columns: the columns of the table being read.
        // keyColumns: the key columns of the table.
        // statement: the statement that is released when the reader is closed.
        // reader: the underlying change stream reader.
        // parser: the parser for the "data" column.
        public DecodedRecordReader(ConnectionSettings5[] columns, ConnectionSettings5[] keyColumns, EvdeFenStatement statement, ResultSet reader, DecodedChangeParser parser) {
            foreach (ConnectionSettings5 key in keyColumns) {
                if (key.AllowBatch()) {
                    this.trackDeletes = true;
                    break;
                }
            }
            // One extra column for xid, and one more for the deleted flag
            int count = this.trackDeletes ? columns.Length + 2 : columns.Length + 1;
            ExtendedSettings[] settings = new ExtendedSettings[count];
            // The greatest column id of the table
            int maxId = columns[0].GetId();
            for (int r = 0; r < columns.Length; ++r) {
                // Copies each table column. The extra columns below pass their names where table
                // columns pass GetPassword(), and that value is the name both parsers match
                // decoded column names against.
                settings[r] = new ExtendedSettings(columns[r].GetId(), columns[r].GetHost(), columns[r].GetDatabase(), columns[r].GetUsername(), columns[r].GetUsername(), columns[r].GetPassword(), columns[r].GetPassword(), columns[r].GetPort(), columns[r].GetTimeout(), columns[r].GetRetryCount(), columns[r].GetRetryDelay(), columns[r].GetPoolSize(), false, false, false, true, false, false, false, columns[r].GetCharset(), columns[r].GetCollation(), OptionListHelpers.GetOptionsOf(columns[r]));
                maxId = columns[r].GetId() > maxId ? columns[r].GetId() : maxId;
            }
            this.xidColumn = columns.Length;
            // The literal 16 sits where table columns pass GetPort(). GetValue reads GetPort() as
            // the type code, and code 16 converts with ReadString.
            settings[this.xidColumn] = new ExtendedSettings(maxId + 1, columns[0].GetHost(), columns[0].GetDatabase(), columns[0].GetUsername(), columns[0].GetUsername(), "xid", "xid", 16, 0, 10, 0, 0, false, false, false, true, false, false, false, "", (string)null, null);
            if (this.trackDeletes) {
                this.evdefenSyncColumn = columns.Length + 1;
                // Built like the xid column but with 3 in that position, which ConvertValue reads
                // with ReadBool.
                settings[this.evdefenSyncColumn] = new ExtendedSettings(maxId + 2, columns[0].GetHost(), columns[0].GetDatabase(), columns[0].GetUsername(), columns[0].GetUsername(), "_cdatasync_deleted", "_cdatasync_deleted", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", (string)null, null);
            }
            this.columns = settings;
            this.statement = statement;
            this.InnerReader = reader;
            this.Parser = parser;
            // The parser sizes record.Values from this array, so the xid and flag slots that
            // ReadNext writes exist in every record.
            this.Parser.Columns = settings;
        }

        /// <summary>
        /// Always false; the end of the data shows only as ReadNext returning false.
        /// </summary>
        public bool AtEnd() {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Returns pending records first. When none are left, it reads the next inner row and
        /// decodes its data column, moving on past rows that decode to nothing. It returns false
        /// only when the inner reader has no more rows and nothing is pending.
        /// </summary>
        public bool ReadNext() {
            bool result;
            ChangeRecord record;
            if (this.InnerReader == null) {
                result = false;
            } else {
                record = new ChangeRecord();
                if (this.pending == null || this.pending.Count == 0) {
                    if (this.InnerReader.ReadNext()) {
                        // Find out the index of xid and the data in the result set.
                        if (this.xidIndex < 0 || this.dataIndex < 0) {
                            ColumnInfoCollection info = new ColumnInfoCollection(this.InnerReader.GetColumns());
                            this.xidIndex = info.FindOrdinal("xid", (string)null);
                            this.dataIndex = info.FindOrdinal("data", (string)null);
                        }
                        // The data column is cast to string, so a non-string value there throws
                        // InvalidCastException.
                        string data = (string)(this.InnerReader.GetValue(this.dataIndex));
                        this.pending = this.Parser.ParseLine(data);
                        // A row that yields no records, such as a "(no-tuple-data)" line or JSON
                        // with no changes, is skipped by recursion; each skipped row adds one call
                        // level.
                        if (this.pending.Count == 0) {
                            // Nothing decoded from this row, try the next one
                            return this.ReadNext();
                        }
                    }
                }
                // Still empty here only when the inner reader had no more rows.
                if (this.pending == null || this.pending.Count == 0) {
                    result = false;
                } else {

                    record = this.pending.Dequeue();
                    // Every record decoded from one inner row gets that row's xid, because the
                    // inner reader does not move until pending is empty.
                    record.Values[this.xidColumn] = this.InnerReader.GetValue(this.xidIndex);
                    if (this.trackDeletes) {
                        // The flag is true only for kind 2 (delete) records.
                        record.Values[this.evdefenSyncColumn] = (record.Kind == 2);
                    }
                    // Without delete tracking only kinds 0, 1 and 4 are returned and the rest are
                    // skipped by recursion; with tracking every kind passes this check.
                    if (!(this.trackDeletes || (record.Kind == 0 || record.Kind == 1 || record.Kind == 4))) {
                        result = this.ReadNext();
                    } else {

                        // Kind 3 records are always skipped.
                        if (record.Kind == 3) {
                            result = this.ReadNext();
                        } else {
                            // Kind 4 records from a parser other than JsonChangeParser (such as
                            // TestDecodingParser's COMMIT records) are returned but not counted.
                            if (!(record.Kind == 4 && !(this.Parser is JsonChangeParser))) {
                                this.recordCount++;
                            }
                            this.CurrentRecord = record;
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Always false; this reader cannot move to a given position.
        /// </summary>
        public bool TrySkipTo(int index) {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Each step catches its own exceptions, so the statement is still released when closing
        /// the inner reader throws; null fields are passed over.
        /// </summary>
        public void Close() {
            if (this.InnerReader != null) {
                try {
                    this.InnerReader.Close();
                } catch (System.Exception) {
                }
            }
            if (this.statement != null) {
                try {
                    this.statement.Release();
                } catch (System.Exception) {
                }
            }
        }

        /// <summary>
        /// Includes the xid column and, when deletes are tracked, the flag column.
        /// </summary>
        public ConnectionSettings5[] GetColumns() {
            ConnectionSettings5[] result = this.columns;
            return result;
        }

        /// <summary>
        /// The type code is the column's GetPort() value; the index must be below GetFieldCount.
        /// </summary>
        public object GetValue(int index) {
            object result = this.ConvertValue(index, this.columns[index].GetPort());
            return result;
        }

        /// <summary>
        /// A null value stays null whatever the code. For example, "12.50 USD" with code 7 is
        /// trimmed to "12.50" and then converted to a decimal; codes not listed return the stored
        /// value unchanged, and 23 is handled like 16.
        /// </summary>
        public object ConvertValue(int index, int typeCode) {
            object value = this.CurrentRecord.Values[index];
            object result;
            if (value == null) {
                result = null;
            } else {
                switch (typeCode) {
                    case 10:
                        result = (short)this.converter.ReadInt(value, 0);
                        break;
                    case 11:
                        result = this.converter.ReadInt(value, 0);
                        break;
                    case 12:
                        result = this.converter.ReadLong(value, 0L);
                        break;
                    case 7:
                    case 21:
                        if (value is string) {
                            value = DecodedRecordReader.ExtractNumeric((string)value);
                        }
                        result = this.converter.ToDecimal(value, 0m);
                        break;
                    case 15:
                        result = this.converter.ToSingle(value, 0.0f);
                        break;
                    case 8:
                        result = this.converter.ReadDouble(value, 0.0d);
                        break;
                    case 16:
                    case 23:
                        result = this.converter.ReadString(value, null);
                        break;
                    case 17:
                        result = this.converter.ToDateObject(value, null);
                        break;
                    case 5:
                    case 6:
                        result = this.converter.ToDate(value, null);
                        break;
                    case 3:
                        result = this.converter.ReadBool(value, false);
                        break;
                    default:
                        result = value;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Includes the extra xid and flag columns.
        /// </summary>
        public int GetFieldCount() {
            int result;
            if (this.columns != null) {
                result = this.columns.Length;
            } else {
                result = 0;
            }
            return result;
        }

        public int GetRecordCount() {
            int result = this.recordCount;
            return result;
        }

        /// <summary>
        /// Does nothing; options have no effect on this reader.
        /// </summary>
        public void ApplyOptions(IConnectionHandler handler) {
        }

        // Trims everything before the first and after the last numeric character.
        public static string ExtractNumeric(string text) {
            int index = 0;
            bool searching = true;
            // When no character is numeric, the start ends at text.Length.
            while (searching && index < text.Length) {
                char ch = text[index];
                switch (ch) {
                    case '+':
                    case ',':
                    case '-':
                    case '.':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        searching = false;
                        break;
                    default:
                        index++;
                        break;
                }
            }
            int start = index;
            index = text.Length - 1;
            bool searchingEnd = true;
            while (searchingEnd && index > 0) {
                char ch = text[index];
                switch (ch)
                {
                    case '+':
                    case ',':
                    case '-':
                    case '.':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        searchingEnd = false;
                        break;
                    default:
                        index--;
                        break;
                }
            }
            // One past the last numeric character found by the backward scan.
            int end = index + 1;
            string result = StringSlicer.Substring(text, start, end);
            return result;
        }
    }
}

namespace DataProvider {
    /// <summary>
    /// The parser contract DecodedRecordReader relies on. Columns must be assigned before
    /// ParseLine, because both parsers size record.Values from it and match names against each
    /// column's GetPassword().
    /// </summary>
    abstract class DecodedChangeParser {
        public ConnectionSettings5[] Columns;

        /// <summary>
        /// Returns the records decoded from one raw line; an empty queue makes the reader go on to
        /// its next row.
        /// </summary>
        public abstract Queue<ChangeRecord> ParseLine(string line);

        /// <summary>
        /// Converts one text value using the type name decoded with it.
        /// </summary>
        public abstract object ConvertValue(string value, string typeName);

        /// <summary>
        /// Shared by subclasses for their type conversions.
        /// </summary>
        public ValueConverter2 Converter = new ValueConverter2();
    }
}

namespace DataProvider {
    /// <summary>
    /// The parsers set Kind to 0 for insert, 1 for update, 2 for delete and 4 for a commit line.
    /// Values is indexed like the parser's Columns.
    /// </summary>
    internal class ChangeRecord {
        public int Kind; public string TableName; public object[] Values;
    }
}

namespace DataProvider {
    internal class TestDecodingParser : DecodedChangeParser {
        /// <summary>
        /// The number of characters cut from the start of each line that is not a COMMIT, before
        /// the operation prefix is matched.
        /// </summary>
        private int offset;
        public TestDecodingParser(int offset) {
            this.offset = offset;
        }

        /// <summary>
        /// Sends a character to the name while a name is being read, and to the value after the
        /// colon.
        /// </summary>
        private void AppendChar(bool toName, char ch, SqlBuilder name, SqlBuilder value) {
            if (toName) {
                name.Append(ch);
            } else {
                value.Append(ch);
            }
        }

        // Convert a change line into a change record
        public override Queue<ChangeRecord> ParseLine(string line) {
            // Parses one line of name[type]:value pairs that follows an INSERT, UPDATE or DELETE
            // prefix. For example, "INSERT: id[integer]:1 name[text]:'O''Brien'" sets the id slot
            // to 1 and the name slot to O'Brien.
            Queue<ChangeRecord> queue = new Queue<ChangeRecord>();
            ChangeRecord record = new ChangeRecord();
            int start;
            bool noTupleData = false;
            // A COMMIT line becomes a kind 4 record with all Values null; its start value is not
            // used, because pairs are parsed only for kinds 0 to 2.
            if (line.StartsWith("COMMIT")) {
                start = "UPDATE: ".Length;
                record.Kind = 4;
            } else {

                line = StringSlicer.SubstringFrom(line, this.offset);
                if (line.StartsWith("INSERT: ")) {
                    start = "INSERT: ".Length;
                    record.Kind = 0;
                } else
                    if (line.StartsWith("UPDATE: ")) {
                    start = "UPDATE: ".Length;
                    record.Kind = 1;
                } else
                    if (line.StartsWith("DELETE: ")) {
                    // "DELETE: " and "UPDATE: " have the same length, so start is 8 here too.
                    start = "UPDATE: ".Length;
                    record.Kind = 2;
                } else {
                    // Thrown before the try block below, so this error is not wrapped in
                    // DetailedException.
                    throw new System.Exception("Unknown operation type, data: " + line);
                }
            }
            // Sized to Columns, which includes the reader's xid and flag slots.
            record.Values = new object[this.Columns.Length];
            ConnectionProperties<string, int> ordinals = new ConnectionProperties<string, int>();
            if (record.Kind == 0 || record.Kind == 1 || record.Kind == 2) {
                bool inSingleQuote = false;
                bool inDoubleQuote = false;
                bool inBrackets = false;
                SqlBuilder name = new SqlBuilder();
                SqlBuilder value = new SqlBuilder();
                SqlBuilder typeName = new SqlBuilder();
                bool readingName = true;
                bool inOldKey = false;
                bool hasType = false;
                bool quotedValue = false;
                int index;
                // Maps each column's GetPassword() value to its index, for matching decoded names.
                for (index = 0; index < this.Columns.Length; ++index)
                    ordinals.Put(this.Columns[index].GetPassword(), index);
                try {
                    // Runs one step past the end, reading an extra space there, so that the last
                    // pair is stored like the others.
                    for (index = start; index < line.Length + 1; index++) {
                        char ch = index < line.Length ? line[index] : ' ';
                        // Single quote
                        if (ch == '\'') {
                            if (!inDoubleQuote) {
                                if (inBrackets)
                                    continue;
                                if (inSingleQuote) {
                                    if (index + 1 < line.Length && line[index + 1] == '\'') {
                                        value.Append(ch); // Escaped single quote
                                        index++;
                                    } else {
                                        inSingleQuote = !inSingleQuote;
                                    }
                                } else {
                                    inSingleQuote = !inSingleQuote;
                                }
                                // Marks a value that began with a quote, so that a quoted 'null'
                                // stays text.
                                if (!readingName && inSingleQuote)
                                    quotedValue = true;
                            } else {
                                if (!inBrackets)
                                    this.AppendChar(readingName, '\'', name, value);
                            }
                        } else // Double quote
                        if (ch == '"') {
                            if (!inSingleQuote) {
                                if (inBrackets)
                                    continue;
                                inDoubleQuote = !inDoubleQuote;
                            } else {
                                if (!inBrackets)
                                    this.AppendChar(readingName, '"', name, value);
                            }
                        } else
                            if (ch == '[') {
                            if (!inDoubleQuote && !inSingleQuote) {
                                if (inBrackets) {
                                    typeName.Append(ch);
                                } else {
                                    inBrackets = true;
                                }
                            } else {
                                this.AppendChar(readingName, '[', name, value);
                            }
                        } else
                            if (ch == ']') {
                            // Closing the brackets while still reading the name sets hasType,
                            // which keeps a typed name from being taken as a marker such as
                            // old-key.
                            if (!inDoubleQuote && !inSingleQuote) {
                                inBrackets = false;
                                if (readingName)
                                    hasType = true;
                            } else {
                                this.AppendChar(readingName, ']', name, value);
                            }
                        } else // Space
                            if (ch == ' ') {
                            if (!inDoubleQuote && !inSingleQuote && !inBrackets) {
                                // Token format: name[type]:value
                                string columnName = name.ToString();
                                // An untyped "(no-tuple-data)" token stops the scan, and the
                                // record is then not enqueued.
                                if (!hasType && columnName.Equals("(no-tuple-data)")) {
                                    noTupleData = true;
                                    break;
                                }
                                string columnValue = value.ToString();
                                string columnType = typeName.ToString();

                                // Only an unquoted null becomes null, and its slot is left at its
                                // default null.
                                if (!quotedValue && columnValue.Equals("null"))
                                    columnValue = null;
                                // Values inside an old-key section and names with no matching
                                // column are ignored.
                                if (columnValue != null && !inOldKey) {
                                    if (ordinals.ContainsKey(columnName)) {
                                        int ordinal = ordinals.Get(columnName);
                                        if (ordinal == -1) {
                                            continue;
                                        }
                                        record.Values[ordinal] = this.ConvertValue(columnValue, columnType);
                                    }
                                }
                            // Reset
                            name.SetLength(0);
                            value.SetLength(0);
                            typeName.SetLength(0);
                            readingName = true;
                            hasType = false;
                            quotedValue = false;
                            } else {
                                // Spaces inside quotes are kept; spaces inside brackets are
                                // dropped.
                                if (!inBrackets)
                                    this.AppendChar(readingName, ' ', name, value);
                            }
                        } else // Colon
                            if (ch == ':') {
                            if (!inDoubleQuote && !inSingleQuote && !inBrackets) {
                                // Values following "old-key:" up to "new-tuple:" are skipped
                                if (hasType == false && name.ToString().Equals("old-key")) {
                                    inOldKey = true;
                                    name.SetLength(0);
                                    index++;
                                } else if (inOldKey && hasType == false && name.ToString().Equals("new-tuple")) {
                                    inOldKey = false;
                                    name.SetLength(0);
                                    index++;
                                } else {
                                    // Any other colon outside quotes and brackets switches from
                                    // name to value and is not kept.
                                    readingName = false;
                                }
                            } else {
                                if (!inBrackets)
                                    this.AppendChar(readingName, ':', name, value);
                            }
                        } else {

                            // Other characters go to the type name inside brackets, and otherwise
                            // to the name or the value.
                            if (inBrackets) {
                                typeName.Append(ch);
                            } else {
                                if (readingName) {
                                    name.Append(ch);
                                } else {
                                    value.Append(ch);
                                }
                            }
                        }
                    }
                } catch (System.Exception ex) {
                    // Any failure in the scan, including a conversion error, is rethrown with the
                    // raw line attached.
                    throw new DetailedException("[TestDecoding]", "Failed to parse log data, raw value: " + line, ex);
                }
            }
            if (!noTupleData) {
                queue.Enqueue(record);
            }
            Queue<ChangeRecord> result = queue;
            return result;
        }

        /// <summary>
        /// DataTypeNames turns the type name into a code. The codes match
        /// DecodedRecordReader.ConvertValue, plus 9 for Guid; code 23 is not listed here, so its
        /// text is returned unchanged, and null text gives null.
        /// </summary>
        public override object ConvertValue(string text, string typeName) {
            int typeCode = DataTypeNames.GetTypeCode(typeName);
            object value = text;
            object result;
            if (value == null) {
                result = null;
            } else {
                switch (typeCode) {
                    case 10:
                        result = (short)this.Converter.ReadInt(value, 0);
                        break;
                    case 11:
                        result = this.Converter.ReadInt(value, 0);
                        break;
                    case 12:
                        result = this.Converter.ReadLong(value, 0L);
                        break;
                    case 7:
                    case 21:
                        if (value is string) {
                            value = DecodedRecordReader.ExtractNumeric((string)value);
                        }
                        result = this.Converter.ToDecimal(value, 0m);
                        break;
                    case 15:
                        result = this.Converter.ToSingle(value, 0.0f);
                        break;
                    case 8:
                        result = this.Converter.ReadDouble(value, 0.0d);
                        break;
                    case 16:
                        result = this.Converter.ReadString(value, null);
                        break;
                    case 17:
                        result = this.Converter.ToDateObject(value, null);
                        break;
                    case 5:
                    case 6:
                        result = this.Converter.ToDate(value, null);
                        break;
                    case 3:
                        result = this.Converter.ReadBool(value, false);
                        break;
                    case 9:
                        result = this.Converter.ToGuid(value);
                        break;
                    default:
                        result = value;
                        break;
                }
            }
            return result;
        }
    }
}

namespace DataProvider {
    /// <summary>
    /// Builds ChangeRecords from JSON through callbacks from JsonResponseReader, which are named
    /// like logging methods. LogInfo raises a nesting depth and LogWarning lowers it; each depth
    /// has its own meaning: 2 is a top-level field, 3 is one change, 4 is a field of the change,
    /// and 5 and 6 are array elements.
    /// </summary>
    internal class JsonChangeParser : DecodedChangeParser, ParserHandlerBase, IErrorSink2 {
        /// <summary>
        /// One queue for the parser's whole life. ParseLine returns this same object, so the
        /// reader's Dequeue calls drain it, and records left undrained remain for the next call.
        /// </summary>
        private Queue<ChangeRecord> records;
        private ChangeRecord current;
        /// <summary>
        /// Raised by LogInfo and lowered by LogWarning; the switch in LogWarning depends on
        /// matching calls.
        /// </summary>
        private int depth;
        /// <summary>
        /// Collects scalar text through LogDebug and is cleared at every LogWarning.
        /// </summary>
        private SqlBuilder buffer;

        /// <summary>
        /// The last "timestamp" value seen at depth 2; each new one overwrites it.
        /// </summary>
        public string Timestamp;

        // Name of the array currently being read
        private string currentKey;
        // Kind of change: insert/update/delete
        private string kind;

        /// <summary>
        /// Parallel lists: index i of the names, values and types describes one column. They are
        /// cleared after each change is built.
        /// </summary>
        private RecordList2<string> columnNames;
        private RecordList2<string> columnValues;
        private RecordList2<string> columnTypes;
        private RecordList2<string> keyNames;
        private RecordList2<string> keyValues;
        private RecordList2<string> keyTypes;

        public JsonChangeParser() {
            this.records = new Queue<ChangeRecord>();
            this.depth = 0;
            this.columnValues = new RecordList2<string>();
            this.columnNames = new RecordList2<string>();
            this.columnTypes = new RecordList2<string>();
            this.keyNames = new RecordList2<string>();
            this.keyValues = new RecordList2<string>();
            this.keyTypes = new RecordList2<string>();
            this.buffer = new SqlBuilder();
        }

        // Convert a JSON change line into change records
        public override Queue<ChangeRecord> ParseLine(string line) {
            JsonResponseReader reader = new JsonResponseReader(this);
            reader.Load(line);
            reader.Parse();
            Queue<ChangeRecord> result = this.records;
            return result;
        }

        /// <summary>
        /// Appends scalar text for the next LogWarning to read.
        /// </summary>
        public void LogDebug(string text) {
            this.buffer.Append(text);
        }

        /// <summary>
        /// These callbacks do nothing here; only LogInfo, LogDebug and LogWarning take part in
        /// parsing.
        /// </summary>
        public void Commit() {
        }

        /// <summary>
        /// Runs when a level closes. What it does depends on the depth before the decrement at the
        /// end.
        /// </summary>
        public void LogWarning(string name) {
            bool matches;
            switch (this.depth) {
                // A top-level field named "timestamp" (any case) sets Timestamp.
                case 2:
                    matches = StringUtil.EqualsIgnoreCase(name, "timestamp");
                    if (matches) {
                        this.Timestamp = this.ReadText(this.buffer);
                    }
                    break;
                // The end of one change: the collected lists are turned into a record and then
                // cleared. A null record, for an empty change, is not enqueued.
                case 3:
                    try {
                        this.current = this.BuildRecord(Columns, this.kind, this.columnNames, this.columnTypes, this.columnValues, this.keyTypes, this.keyValues);
                    } catch (System.Exception ex) {
                        // Wraps any conversion failure with the original exception as its inner
                        // exception.
                        throw new System.Exception("Failed to parse log data, raw value: ", ex);
                    }
                    this.columnValues.Clear();
                    this.columnNames.Clear();
                    this.columnTypes.Clear();
                    this.keyNames.Clear();
                    this.keyValues.Clear();
                    this.keyTypes.Clear();
                    if (this.current != null) {
                        this.records.Enqueue(this.current);
                    }
                    this.current = null;
                    break;
                // A "kind" field gives the insert, update or delete text used by BuildRecord.
                case 4:
                    matches = StringUtil.EqualsIgnoreCase(name, "kind");
                    if (matches) {
                        this.kind = this.ReadText(this.buffer);
                    }
                    break;
                // Array elements are added to the list named by currentKey, which LogInfo set when
                // the array opened at depth 4.
                case 5:
                    if (StringUtil.EqualsIgnoreCase(this.currentKey, "columnnames")) {
                        this.columnNames.Add(this.ReadText(this.buffer));
                    } else if (StringUtil.EqualsIgnoreCase(this.currentKey, "columnvalues")) {
                        this.columnValues.Add(this.ReadText(this.buffer));
                    } else if (StringUtil.EqualsIgnoreCase(this.currentKey, "columntypes")) {
                        this.columnTypes.Add(this.ReadText(this.buffer));
                    }
                    break;
                // Key arrays are one level deeper; their name was set by LogInfo at depth 5.
                case 6:
                    if (StringUtil.EqualsIgnoreCase(this.currentKey, "keynames")) {
                        this.keyNames.Add(this.ReadText(this.buffer));
                    } else if (StringUtil.EqualsIgnoreCase(this.currentKey, "keyvalues")) {
                        this.keyValues.Add(this.ReadText(this.buffer));
                    } else if (StringUtil.EqualsIgnoreCase(this.currentKey, "keytypes")) {
                        this.keyTypes.Add(this.ReadText(this.buffer));
                    }
                    break;
            }
            // Every close lowers the depth and clears the buffer, whatever depth it was at.
            this.depth -= 1;
            this.buffer.SetLength(0);
        }

        public void LogCoded(int code, string message) {
        }

        public void LogError(string message) {
        }

        public void LogTrace(string message) {
        }

        public void Reset() {
        }

        /// <summary>
        /// Every open raises the depth. Depth 3 starts a new change, depth 4 records the field
        /// name, and depth 5 records a name only for the three key arrays.
        /// </summary>
        public void LogInfo(string name) {
            this.depth++;
            if (this.depth == 3) {
                this.current = new ChangeRecord();
            } else if (this.depth == 4) {
                this.currentKey = name;
            } else if (this.depth == 5 && (StringUtil.EqualsIgnoreCase(name, "keynames") || StringUtil.EqualsIgnoreCase(name, "keyvalues") || StringUtil.EqualsIgnoreCase(name, "keytypes"))) {
                this.currentKey = name;
            }
        }

        /// <summary>
        /// Returns null when a change has no values (insert or update) or no key values (delete),
        /// so that ReadNext never sees an empty record.
        /// </summary>
        private ChangeRecord BuildRecord(ConnectionSettings5[] columns, string changeKind, RecordList2<string> names, RecordList2<string> types, RecordList2<string> values, RecordList2<string> keyTypeList, RecordList2<string> keyValueList) {
            ChangeRecord record = new ChangeRecord();
            object converted;

            ConnectionProperties<string, int> ordinals = new ConnectionProperties<string, int>();
            record.Values = new object[columns.Length];
            for (int t = 0; t < columns.Length; t++) {
                ordinals.Put(columns[t].GetPassword(), t);
            }
            // A kind other than insert, update or delete leaves Kind at 0 and is handled as an
            // insert.
            if (StringUtil.EqualsIgnoreCase(changeKind, "insert")) {
                record.Kind = 0;
            } else {
                if (StringUtil.EqualsIgnoreCase(changeKind, "update")) {
                    record.Kind = 1;
                } else {
                    if (StringUtil.EqualsIgnoreCase(changeKind, "delete")) {
                        record.Kind = 2;
                    }
                }
            }
            // Delete records are filled by key column name, so the Values slots follow the
            // Columns order.
            if (record.Kind == 2) {
                // A delete with no key values produces no record.
                if (keyValueList.Length() == 0) {
                    return null;
                }
                for (int t = 0; t < keyValueList.Length(); t++) {
                    converted = this.ConvertValue(keyValueList.GetAt(t), keyTypeList.GetAt(t));
                    // Key names come from the keyNames field and line up by index with the values
                    // and types passed in.
                    string keyName = this.keyNames.GetAt(t);
                    if (keyName != null && ordinals.ContainsKey(keyName)) {
                        int target = ordinals.Get(keyName);
                        if (target != -1) {
                            record.Values[target] = converted;
                        }
                    }
                }
            } else {
                // For each column, the same name is found in names and the value and type at that
                // position are converted. With Columns [id, name, xid], names [name, id] and
                // values ["x", "5"], Values becomes [5, "x", null]; the reader fills the xid slot
                // later.
                int ordinal = 0;
                int position = 0;
                foreach (ConnectionSettings5 column in columns) {
                    if (values.Length() == 0) {
                        return null;
                    }
                    ordinal = ordinals.Get(column.GetPassword());
                    if (ordinal != -1 && names.Contains(column.GetPassword())) {
                        position = names.IndexOf(column.GetPassword());
                        converted = this.ConvertValue(values.GetAt(position), types.GetAt(position));
                        record.Values[ordinal] = converted;
                    }
                }
            }
            ChangeRecord result = record;
            return result;
        }

        // Converts a value using the type name given with it.
        public override object ConvertValue(string text, string typeName) {
            int typeCode = DataTypeNames.GetTypeCode(typeName);
            object value = text;
            object result;
            if (value == null) {
                result = null;
            } else {
                switch (typeCode) {
                    case 10:
                        result = (short)base.Converter.ReadInt(value, 0);
                        break;
                    case 11:
                        result = base.Converter.ReadInt(value, 0);
                        break;
                    case 12:
                        result = base.Converter.ReadLong(value, 0L);
                        break;
                    case 7:
                    case 21:
                        if (value is string) {
                            value = DecodedRecordReader.ExtractNumeric((string)value);
                        }
                        result = base.Converter.ToDecimal(value, 0m);
                        break;
                    case 15:
                        result = base.Converter.ToSingle(value, 0.0f);
                        break;
                    case 8:
                        result = base.Converter.ReadDouble(value, 0.0d);
                        break;
                    case 16:
                        result = base.Converter.ReadString(value, null);
                        break;
                    case 17:
                        result = base.Converter.ToDateObject(value, null);
                        break;
                    case 5:
                    case 6:
                        result = base.Converter.ToDate(value, null);
                        break;
                    case 3:
                        result = base.Converter.ReadBool(value, false);
                        break;
                    case 9:
                        result = base.Converter.ToGuid(value);
                        break;
                    default:
                        result = value;
                        break;
                }
            }
            return result;
        }

        // Returns the buffered text, unquoted; null for an empty buffer or a null literal
        private string ReadText(SqlBuilder text) {
            if (text == null || text.Length() == 0) {
                return null;
            }
            string value = text.ToString();
            if (value.StartsWith("\"")) {
                return StringUtil.Unquote(value, true);
            }
            if (StringUtil.EqualsIgnoreCase("null", value)) {
                return null;
            }
            return value;
        }
    }
}
