/*
 * Decides whether an UPDATE or DELETE batch may run, maps the connection's null-value and
 * empty-value mode strings to a bit mask, and reads rows through two reader types.
 * QueryHelper.TryExecuteBatch approves a batch in one of three ways: from connection settings,
 * from the encryption handler's evaluation, or by walking the WHERE tree in ValidateBatchFilter,
 * which throws unless every leaf is a key column compared with '=' to a literal. ParseColumnFlags
 * and ApplyEmptyValueRule share the bits 1, 2, 4 and 8, and EmptyMarker.Value is what
 * CachedDataReader treats as null. ColumnBinding.Bind picks column ordinals from a reader.
 * CachedDataReader serves rows held in memory, while ReaderAdapter forwards calls to a live
 * CommandResult.
 */
using System;
using System.IO;

namespace QueryRewriting {
    internal class QueryHelper {
        /// <summary>
        /// Returns true at once when passthrough or non-key filters are allowed, or when enhanced
        /// SQL is on and the engine accepts the statement. Otherwise, an Update or Delete with a
        /// target has its filter checked by ValidateBatchFilter against that table's columns. A
        /// failed check is rethrown as a wrapped error when enhanced SQL is off, and is returned as
        /// false when it is on.
        /// </summary>
        public static bool TryExecuteBatch(SqlStatement statement, DataConnection connection, int batchSize) {
            bool passthrough = connection.IsQueryPassthrough();
            // The named string setting wins, and the SettingKey property, defaulting to false, is
            // only its fallback value.
            bool allowNonKeyColumns = connection.GetBoolSetting("AllowNonKeyColumnInWhereClause", connection.GetBoolProperty(SettingKey.AllowNonKeyColumnInWhereClause, false));
            bool useEngine = connection.GetBoolProperty(SettingKey.SupportEnhancedSql, false);
            if (passthrough || allowNonKeyColumns) {
                return true;
            }

            if (useEngine && CanEngineExecute(statement, connection, batchSize)) {
                return true;
            }

            // A null statement, a statement without a target, and any kind other than Update or
            // Delete all reach the final return true without validation.
            try {
                if (statement != null) {
                    DbObject target = statement.GetTarget();
                    if (target != null && (statement.GetKind() == ExpressionKind.Update || statement.GetKind() == ExpressionKind.Delete)) {
                        TableRef table = target.GetIdentifier();
                        ColumnCollection columns = connection.GetTableColumns(table.GetCatalog(), table.GetSchema(), table.GetTable(), true);
                        ValidateBatchFilter(target.GetRelation(), columns);
                    }
                }

                return true;
            } catch (Exception ex) {
                // Reached only after the engine declined or was not consulted; with enhanced SQL
                // on, the exception is swallowed and reported as false.
                if (!useEngine) {
                    object[] args = new object[1];
                    args[0] = statement != null ? statement.GetText() : null;
                    throw ErrorFactory3.Wrap(ErrorCode.GeneralError, ex, "The query cannot be executed: {0} is not supported.", args);
                }

                return false;
            }
        }

        private static bool CanEngineExecute(SqlStatement statement, DataConnection connection, int batchSize) {
            // The batch size travels in its string form; the evaluation counts as success only
            // when a non-null result carries ResultCode.Success.
            StatementInfo info = new StatementInfo(statement, 1, (string)null, StringHelper.FromInt(batchSize));
            EngineResult result = connection.GetEncryptionHandler().Evaluate(info);
            return result != null && result.GetResultCode() == ResultCode.Success;
        }

        /// <summary>
        /// Operation 1 reads the insert modes, 2 reads the update modes, and any other value leaves
        /// both null, so the result is 0. Bit 4 ignores nulls, 1 turns null into empty, 8 ignores
        /// empties and 2 turns empty into null. For example, nullMode "INSERTASEMPTY" with
        /// emptyMode "IGNOREININSERT" gives 1 | 8 = 9.
        /// </summary>
        public static int ParseColumnFlags(DataConnection connection, int operation) {
            int flags = 0;
            string nullMode = null;
            string emptyMode = null;
            if (operation == 1) {
                nullMode = connection.GetNullValueMode().GetInsertMode();
                emptyMode = connection.GetEmptyValueMode().GetInsertMode();
            } else if (operation == 2) {
                nullMode = connection.GetNullValueMode().GetUpdateMode();
                emptyMode = connection.GetEmptyValueMode().GetUpdateMode();
            }

            if (!StringHelper.IsNullOrEmpty(nullMode)) {
                if (nullMode.Equals("IGNOREININSERT")) {
                    flags |= 4;
                } else if (nullMode.Equals("INSERTASEMPTY")) {
                    flags |= 1;
                }
            }

            if (!StringHelper.IsNullOrEmpty(emptyMode)) {
                if (emptyMode.Equals("IGNOREININSERT")) {
                    flags |= 8;
                } else if (emptyMode.Equals("INSERTASNULL")) {
                    flags |= 2;
                }
            }

            // These update keywords are tested whatever the operation was, so a mode string sets a
            // bit whenever it equals any keyword in either group.
            if (!StringHelper.IsNullOrEmpty(nullMode)) {
                if (nullMode.Equals("IGNOREINUPDATE")) {
                    flags |= 4;
                } else if (nullMode.Equals("UPDATETOEMPTY")) {
                    flags |= 1;
                }
            }

            if (!StringHelper.IsNullOrEmpty(emptyMode)) {
                if (emptyMode.Equals("IGNOREINUPDATE")) {
                    flags |= 8;
                } else if (emptyMode.Equals("UPDATETONULL")) {
                    flags |= 2;
                }
            }

            return flags;
        }

        /// <summary>
        /// Applies a ParseColumnFlags mask to one value, and null stands for "ignore this value". A
        /// null value gives null with bit 4, "" with bit 1 and EmptyMarker.Value otherwise, so
        /// flags 0 turn null into the marker. An empty string gives null with bit 8 or bit 2 and
        /// stays "" otherwise. Every other value comes back unchanged.
        /// </summary>
        public static object ApplyEmptyValueRule(object value, int flags) {
            if (value == null) {
                if ((flags & 4) > 0) {
                    return null;
                }

                // CachedDataReader detects this marker by reference, not by content.
                value = EmptyMarker.Value;
                if ((flags & 1) > 0) {
                    value = "";
                }
            } else if ("".Equals(value)) {
                if ((flags & 8) > 0) {
                    return null;
                }

                if ((flags & 2) > 0) {
                    value = null;
                }
            }

            return value;
        }

        /// <summary>
        /// Recurses over the filter tree. Every ComparisonExpression must be column = literal,
        /// where the column exists in columns and is either a primary key or has the IsValidInWhere
        /// property set to true. Every LogicalExpression must be And, and anything else throws. For
        /// "id = 5 AND name = 'x'" both leaves are checked, so the query fails unless name is a key
        /// or flagged.
        /// </summary>
        private static void ValidateBatchFilter(Condition condition, ColumnCollection columns) {
            if (condition is ComparisonExpression) {
                bool isKey = false;
                bool isEquals = false;
                bool hasLiteral = false;
                string columnName = "";
                ComparisonExpression comparison = (ComparisonExpression)condition;
                if (comparison.GetOperator() == ComparisonOp.Equal) {
                    isEquals = true;
                }

                // A name on the left takes priority and the literal may sit on either side, so "5
                // = id" passes too. Two names give hasLiteral false, and with no name at all
                // columnName stays "".
                if (comparison.GetLeft() is NamedExpression) {
                    columnName = ((NamedExpression)comparison.GetLeft()).GetName();
                    if (comparison.GetRight() is LiteralExpression) {
                        hasLiteral = true;
                    }
                } else if (comparison.GetRight() is NamedExpression) {
                    columnName = ((NamedExpression)comparison.GetRight()).GetName();
                    if (comparison.GetLeft() is LiteralExpression) {
                        hasLiteral = true;
                    }
                }

                // A column absent from columns, or a null collection, leaves isKey false, so the
                // error message names that column.
                if (columns != null && columns.Contains(columnName)) {
                    if (columns.IsPrimaryKey(columnName)) {
                        isKey = true;
                    } else {
                        string setting = columns.GetColumnProperty(columnName, UpdateCommand2.IsValidInWhereSetting);
                        if (StringHelper.ToBool(setting, false)) {
                            isKey = true;
                        }
                    }
                }

                // All three conditions must hold at once: a key column, an '=' operator and a
                // literal operand.
                if (!(isKey && isEquals && hasLiteral)) {
                    string message =
                        "Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.";
                    object[] args = new object[1];
                    args[0] = columnName;
                    throw ErrorFactory3.Create(ErrorCode.GeneralError, message, args);
                }
            } else if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;
                // OR and any other operator are rejected with an empty column name, because no
                // single column is at fault.
                if (logical.GetOperator() != LogicalOperator.And) {
                    string message =
                        "Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.";
                    object[] args = new object[1];
                    args[0] = "";
                    throw ErrorFactory3.Create(ErrorCode.GeneralError, message, args);
                }

                // A child that is not a Condition is skipped without any check.
                if (logical.GetLeft() is Condition) {
                    ValidateBatchFilter((Condition)logical.GetLeft(), columns);
                }

                if (logical.GetRight() is Condition) {
                    ValidateBatchFilter((Condition)logical.GetRight(), columns);
                }
            } else {
                string message =
                    "Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.";
                object[] args = new object[1];
                args[0] = "";
                throw ErrorFactory3.Create(ErrorCode.GeneralError, message, args);
            }
        }
    }

    /// <summary>
    /// Holds column descriptors and the chosen subset of them as ordinals, with a matching name for
    /// each ordinal; Bind fills both from a reader.
    /// </summary>
    internal class ColumnBinding {
        public string[] ColumnNames;
        public int[] Ordinals;
        public readonly ColumnDescriptor[] Columns;

        public virtual void Prepare() {
        }

        public virtual void Prepare(int value) {
        }

        /// <summary>
        /// Each ordinal must be a valid index into Columns, and ColumnNames is rebuilt in the same
        /// order from each descriptor's GetNativeTypeName.
        /// </summary>
        public void SetOrdinals(int[] ordinals) {
            this.Ordinals = ordinals;
            this.ColumnNames = new string[this.Ordinals.Length];
            for (int i = 0; i < this.Ordinals.Length; i++) {
                this.ColumnNames[i] = Columns[this.Ordinals[i]].GetNativeTypeName();
            }
        }

        /// <summary>
        /// Does nothing when Columns is null. When the reader reports table names, the ordinals
        /// come from looking up those names, and when it returns null they come from the
        /// descriptors that pass IsIncluded.
        /// </summary>
        protected internal virtual void Bind(RecordReaderBase reader) {
            if (Columns != null) {
                string[] names = reader.GetTableNames();
                if (names == null) {
                    this.SetOrdinals(GetIncludedOrdinals());
                } else {
                    this.Ordinals = new int[names.Length];
                    for (int i = 0; i < names.Length; i++) {
                        this.Ordinals[i] = reader.GetOrdinal(names[i]);
                    }

                    // Passes the freshly filled array back through SetOrdinals only to rebuild
                    // ColumnNames.
                    this.SetOrdinals(this.Ordinals);
                }
            }
        }

        /// <summary>
        /// Gathers, in ascending order, the indexes of non-null descriptors accepted by IsIncluded,
        /// then copies them into an array.
        /// </summary>
        private int[] GetIncludedOrdinals() {
            ItemList<int> included = new ItemList<int>();
            for (int i = 0; i < Columns.Length; i++) {
                if (Columns[i] != null && IsIncluded(Columns[i])) {
                    included.Add(i);
                }
            }

            int[] result = new int[included.GetCount()];
            for (int i = 0; i < included.GetCount(); i++) {
                result[i] = included.GetItem(i);
            }

            return result;
        }

        /// <summary>
        /// The default inclusion rule; subclasses may override it.
        /// </summary>
        protected internal virtual bool IsIncluded(ColumnDescriptor column) {
            return column.IsSigned();
        }
    }

    /// <summary>
    /// Serves rows already loaded into memory as IStringList entries, and an EmptyMarker.Value cell
    /// reads as null through GetString.
    /// </summary>
    internal sealed class CachedDataReader : RecordReaderBase {
        private ItemList<IStringList> rows;
        private AttributeMap ordinalMap;
        private int position;
        private IStringList currentRow;
        private int rowCount;
        private string[] columnNames;
        private string[] tableNames;
        private StreamWrapper openStream;
        private int streamOrdinal;

        /// <summary>
        /// A null source leaves an empty reader, with rowCount 0, so MoveNext returns false at
        /// once. tableNames stays null when the source list is empty, which makes
        /// ColumnBinding.Bind fall back to IsIncluded.
        /// </summary>
        public CachedDataReader(ReaderSource source) {
            this.position = -1;
            this.rowCount = 0;
            if (source != null) {
                this.ordinalMap = source.GetOrdinalMap();
                rows = source.GetRows();
                this.rowCount = rows.GetCount();
                ItemList<string> names = source.GetTableNames();
                if (names != null && names.GetCount() > 0) {
                    tableNames = names.ToArray();
                }

                ColumnDescriptor[] columns = source.GetColumns();
                int count = columns.Length;
                columnNames = new string[count];
                for (int i = 0; i < count; i++) {
                    columnNames[i] = columns[i].GetNativeTypeName();
                }

                streamOrdinal = -1;
            }
        }

        /// <summary>
        /// Tries the exact name, then its lower-case form, for example "ID" and then "id", and
        /// returns -1 when neither matches or there is no map.
        /// </summary>
        public override int GetOrdinal(string name) {
            if (this.ordinalMap == null) {
                return -1;
            }

            if (this.ordinalMap.ContainsKey(name)) {
                return (int)this.ordinalMap.GetValue(name);
            }

            name = name.ToLower();
            if (this.ordinalMap.ContainsKey(name)) {
                return (int)this.ordinalMap.GetValue(name);
            }

            return -1;
        }

        /// <summary>
        /// position starts at -1, so the first call loads row 0. Each successful advance closes any
        /// stream opened on the previous row, while calls past the end return false and keep the
        /// last row.
        /// </summary>
        public override bool MoveNext() {
            this.position++;
            if (this.position < this.rowCount) {
                currentRow = rows.GetItem(this.position);
                this.ReleaseStream();
                return true;
            }

            return false;
        }

        public override string[] GetColumnNames() {
            return columnNames;
        }

        public override string[] GetTableNames() {
            return tableNames;
        }

        public override int GetRowCount() {
            return this.rowCount;
        }

        public override bool IsNull(int ordinal) {
            if (currentRow == null) {
                return true;
            }

            string value = currentRow.GetValue(ordinal);
            if (object.ReferenceEquals(EmptyMarker.Value, value)) {
                return true;
            }

            return value != null;
        }

        public override string GetString(int ordinal) {
            if (currentRow == null) {
                return null;
            }

            // Only the marker instance itself is turned into null; another string with the same
            // characters is returned as it is.
            string value = currentRow.GetValue(ordinal);
            if (object.ReferenceEquals(EmptyMarker.Value, value)) {
                return null;
            }

            return value;
        }

        /// <summary>
        /// When an ordinal map exists, the row is read as a CachedRowSource and the raw record
        /// value is taken, so stream objects can be reached. Only a StreamWrapper value is copied
        /// into buffer, and any other case returns -1: no row, the marker, or any other value. An
        /// IOException is rethrown wrapped.
        /// </summary>
        public override int GetBytes(int ordinal, byte[] buffer, int offset, int length) {
            if (currentRow != null) {
                object value;
                if (this.ordinalMap != null) {
                    value = ((CachedRowSource)currentRow).GetRecord().GetValues().GetValue(ordinal);
                } else {
                    value = currentRow.GetValue(ordinal);
                }

                if (object.ReferenceEquals(EmptyMarker.Value, value)) {
                    return -1;
                }

                if (value is StreamWrapper) {
                    try {
                        return ((StreamWrapper)value).ReadInto(buffer, offset, length);
                    } catch (IOException ex) {
                        throw ErrorFactory.Wrap(ex, ErrorCode.GeneralError);
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Drops the ordinal map and rows, so GetOrdinal then returns -1, and closes any open
        /// stream.
        /// </summary>
        public override void ClearRecords() {
            this.ordinalMap = null;
            rows = null;
            this.ReleaseStream();
        }

        /// <summary>
        /// Close errors are swallowed, and the stream fields are reset either way.
        /// </summary>
        private void ReleaseStream() {
            if (openStream != null) {
                try {
                    openStream.CloseStream();
                } catch (Exception) {
                }

                openStream = null;
                streamOrdinal = -1;
            }
        }
    }

    /// <summary>
    /// Forward-only view over a CommandResult; a rowCount of -1 means unknown, and then GetRowCount
    /// throws.
    /// </summary>
    internal sealed class ReaderAdapter : RecordReaderBase {
        private CommandResult result;
        private CommandBase command;
        private string[] columnNames;
        private int rowCount;

        public ReaderAdapter(CommandBase command, CommandResult result) : this(command, result, -1) {
        }

        public ReaderAdapter(CommandBase command, CommandResult result, int rowCount) {
            this.command = command;
            this.result = result;
            this.rowCount = rowCount;
            ColumnDescriptor[] columns = null;
            int count = 0;
            // A failure while reading columns is swallowed and leaves columnNames empty.
            try {
                columns = this.result.GetColumns();
                count = columns.Length;
            } catch (Exception) {
            }

            this.columnNames = new string[count];
            for (int i = 0; i < count; i++) {
                this.columnNames[i] = columns[i].GetNativeTypeName();
            }
        }

        /// <summary>
        /// Searches the result's columns in order, ignoring case, on every call, and returns -1 on
        /// any error or when nothing matches.
        /// </summary>
        public override int GetOrdinal(string name) {
            if (this.result == null) {
                return -1;
            }

            try {
                ColumnDescriptor[] columns = this.result.GetColumns();
                int count = columns == null ? 0 : columns.Length;
                for (int i = 0; i < count; i++) {
                    ColumnDescriptor column = columns[i];
                    if (StringUtil.EqualsIgnoreCase(name, column.GetNativeTypeName())) {
                        return i;
                    }
                }
            } catch (Exception) {
            }

            return -1;
        }

        public override int GetOrdinal(NamedReference reference) {
            // A NamedExpression is looked up by its name, and any other reference by its alias.
            string name = reference is NamedExpression ? reference.GetName() : reference.GetAlias();
            return GetOrdinal(name);
        }

        /// <summary>
        /// An exception from Read is treated as end of data.
        /// </summary>
        public override bool MoveNext() {
            if (this.result != null) {
                try {
                    return this.result.Read();
                } catch (Exception) {
                }
            }

            return false;
        }

        public override string[] GetColumnNames() {
            return this.columnNames;
        }

        /// <summary>
        /// Returning null makes ColumnBinding.Bind select columns through IsIncluded.
        /// </summary>
        public override string[] GetTableNames() {
            return null;
        }

        public override int GetRowCount() {
            if (rowCount == -1) {
                throw ExceptionFactory.Create("NotImplemented", "This feature is not yet implemented.", new object[0]);
            }

            return rowCount;
        }

        public override bool IsNull(int ordinal) {
            if (this.result == null) {
                return false;
            }

            try {
                this.result.EnsureColumn(ordinal);
                return true;
            } catch (Exception ex) {
                throw ErrorFactory.Wrap(ex, ErrorCode.GeneralError);
            }
        }

        /// <summary>
        /// A negative ordinal or a missing result gives null, and any other failure is rethrown
        /// wrapped, after the value is cast to string.
        /// </summary>
        public override string GetString(int ordinal) {
            if (ordinal < 0) {
                return null;
            }

            if (this.result == null) {
                return null;
            }

            try {
                return (string)this.result.GetValue(ordinal, 16);
            } catch (Exception ex) {
                throw ErrorFactory.Wrap(ex, ErrorCode.GeneralError);
            }
        }

        public override int GetBytes(int ordinal, byte[] buffer, int offset, int length) {
            throw ErrorFactory3.Create(ErrorCode.GeneralError, "Not Implemented.", new object[0]);
        }

        /// <summary>
        /// Each release runs in its own try, so a failure to close the result still lets the
        /// command be released; the result is closed first.
        /// </summary>
        public override void ClearRecords() {
            try {
                this.result.Close();
            } catch (Exception) {
            }

            try {
                this.command.Release();
            } catch (Exception) {
            }
        }
    }
}
