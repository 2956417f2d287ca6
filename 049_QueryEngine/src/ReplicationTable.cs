/*
 * Stores replication status in an eleven-column table. Rows are identified either by _id, a hash
 * of the command hash plus source and destination, or by ReplicateId, the command hash alone, as
 * options.KeyColumn selects. A bound accessor from CreateForTable can create and drop the table,
 * read one row per command with QueryStatus, and write a TableRow back with InsertStatus or
 * UpdateStatus. Writes pull every column value through row.GetValue, which calls the owner's
 * GetFieldValue, so the row must already have an owner, as rows from QueryStatus do.
 */
namespace QueryEngine
{

    using System;
    internal sealed class ReplicationTable : StatusTableAccessor
    {
        // Fields
        protected internal static ColumnMetadata[] Columns = new ColumnMetadata[] { new ColumnMetadata(1, "", "", "", "", "_id", null, 0x10, 0xff, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(2, "", "", "", "", "ReplicateId", null, 0x10, 0xff, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(3, "", "", "", "", "Source", null, 0x10, 0xfa0, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(4, "", "", "", "", "Destination", null, 0x10, 0xfa0, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(5, "", "", "", "", "Query", null, 0x10, 0xfa0, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(6, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(7, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(8, "", "", "", "", "Status", null, 0x10, 1, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(9, "", "", "", "", "Info", null, 0x10, 0xfa0, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(10, "", "", "", "", "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(11, "", "", "", "", "Other", null, 0x10, 0xfa0, -1, -1, false, false, false, true, true, false, false, null, null, null) };
        private DataConnection connection;
        private BaseProvider provider;
        private ConnectionOptions options;
        private QueryField table;

        // Methods
        public override bool IsLatestVersion()
        {
            return (StatusTableManager.GetInitialVersion() is ReplicationTable);
        }

        public override bool MatchesColumns(ColumnMetadata[] columns) {
            return ColumnsEqual(Columns, columns);
        }

        public override StatusTableAccessor CreateForTable(DataConnection newConnection, BaseProvider newProvider, QueryField newTable, ConnectionOptions newOptions) {
            return new ReplicationTable { connection = newConnection, provider = newProvider, table = newTable, options = newOptions };
        }

        public override void CreateTable() {
            // Each metadata entry becomes a column definition, and the CREATE TABLE text is
            // rendered with the printer registered for the Sqlite dialect.
            ColumnList<ColumnDefinition2> definitions = new ColumnList<ColumnDefinition2>();
            foreach (ColumnMetadata column in Columns) {
                definitions.Add(TableHelper.ReadColumnInfo(column));
            }
            CreateTableStatement2 statement = new CreateTableStatement2(null);
            statement.SetColumns(definitions);
            statement.SetTable(this.table);
            string format = FormulaPrinter.ForDialect("Sqlite").Render(statement);
            ConnectionHandle handle = null;
            DbConnection2 result = null;
            // The result is closed before the handle is released. Errors in either cleanup step
            // are swallowed, so they cannot replace an exception thrown while preparing or
            // executing. The statement has no parameters, hence the null value list.
            try {
                handle = this.provider.Prepare(new SessionContext(SqlText.Parse(format), 1));
                result = this.provider.Execute(handle, null, 0);
            } finally {
                if (result != null) {
                    try {
                        result.Close();
                    } catch (Exception) {
                    }
                }
                if (handle != null) {
                    try {
                        handle.Release();
                    } catch (Exception) {
                    }
                }
            }
        }

        public override void RemoveTable() {
            TableHelper.DropTableIfExists(this.provider, this.table, false);
        }

        public override TableRow QueryStatus(SqlCommand command, string source, string destination) {
            // KeyColumn is placed into the SQL text exactly as configured, while the key value
            // itself is bound as @p1.
            string cmdText = StringUtil.Format("SELECT {0} FROM {1} WHERE {2} = @p1", new string[] { JoinColumnNames(Columns), this.table.GetQualifiedName(), this.options.KeyColumn });
            string replicateId = SyncStatusContext.ComputeCommandHash(command);
            string id = SyncStatusContext.HashKey(replicateId, source, destination);
            DataValueCollection values = new DataValueCollection();
            // The bound value must match what that column stores. When KeyColumn is ReplicateId
            // (compared case-insensitively), the plain command hash is used. Any other key column
            // uses HashKey of that hash with source and destination. Example: KeyColumn
            // "replicateid" binds the plain command hash.
            if (StringUtil.EqualsIgnoreCase(this.options.KeyColumn, "ReplicateId")) {
                values.Add(new DataValue("@p1", 0x10, (object)replicateId));
            } else {
                values.Add(new DataValue("@p1", 0x10, (object)id));
            }
            // On a match, the row gets this accessor as owner and the command as context, so later
            // GetValue calls and writes resolve through GetFieldValue here.
            object[] record = QueryRow(this.provider, cmdText, values);
            if (record != null) {
                TableRow row = new TableRow(Columns, record);
                row.SetOwner((StatusTableAccessor)this);
                row.SetContext(command);
                return row;
            }
            return null;
        }

        public override void InsertStatus(TableRow row) {
            ColumnList<ColumnBase> assignments = new ColumnList<ColumnBase>();
            DataValueCollection values = new DataValueCollection();
            // Builds one assignment per column, each tied to a numbered parameter. Column i
            // (0-based) maps to @p(i+1) in the statement and to a value named p(i+1), so the
            // eleven columns use p1 to p11.
            int startIndex = 0;
            int length = Columns.Length;
            while (startIndex < length) {
                ColumnMetadata column = Columns[startIndex];
                assignments.Add(new ResultColumn(column.GetDisplayName(), new ColumnRef("@p" + (startIndex + 1))));
                // Each value comes from row.GetValue, which dispatches to the owning accessor, and
                // is tagged with the column's GetPrecision result.
                values.Add(new DataValue("p" + (startIndex + 1), column.GetPrecision(), row.GetValue(column.GetDisplayName())));
                startIndex++;
            }
            FormulaPrinter printer = FormulaPrinter.Create();
            printer.SetTemplate(ReplacementTemplate.Parameters);
            InsertStatement insert = new InsertStatement(null);
            insert.SetTable(this.table);
            insert.SetAssignments(assignments);
            ConnectionHandle handle = null;
            DbConnection2 result = null;
            try {
                SessionContext session = new SessionContext(SqlText.Parse(printer.Render(insert)), 1);
                handle = this.provider.Prepare(session);
                // Uses the same cleanup order as CreateTable: close the result, then release the
                // handle, ignoring errors from either step.
                result = this.provider.Execute(handle, values, 0);
            } finally {
                if (result != null) {
                    try {
                        result.Close();
                    } catch (Exception) {
                    }
                }
                if (handle != null) {
                    try {
                        handle.Release();
                    } catch (Exception) {
                    }
                }
            }
        }

        public override void UpdateStatus(TableRow row) {
            ColumnList<ColumnBase> assignments = new ColumnList<ColumnBase>();
            DataValueCollection values = new DataValueCollection();
            int startIndex = 0;
            int length = Columns.Length;
            while (startIndex < length) {
                ColumnMetadata column = Columns[startIndex];
                assignments.Add(new ResultColumn(column.GetDisplayName(), new ColumnRef("@p" + (startIndex + 1))));
                values.Add(new DataValue("p" + (startIndex + 1), column.GetPrecision(), row.GetValue(column.GetDisplayName())));
                startIndex++;
            }
            // The WHERE parameter takes the next free number. With eleven values already added,
            // the condition is built against @p12 while GetCount is still 11, and value p12 is
            // added afterwards. Building the condition before adding the value keeps both numbers
            // equal.
            LeafExpression condition = null;
            ColumnMetadata idColumn = Columns[0];
            ColumnMetadata replicateIdColumn = Columns[1];
            // Key selection mirrors QueryStatus: ReplicateId when options.KeyColumn names it
            // (case-insensitive), otherwise _id. The key column is also included in the SET list
            // along with every other column.
            if (StringUtil.EqualsIgnoreCase(this.options.KeyColumn, "ReplicateId")) {
                condition = new LeafExpression(new ResultColumn(replicateIdColumn.GetDisplayName()), AtomKind.Equal, new ColumnRef("@p" + (values.GetCount() + 1)));
                values.Add(new DataValue("p" + (values.GetCount() + 1), replicateIdColumn.GetPrecision(), row.GetValue(replicateIdColumn.GetDisplayName())));
            } else {
                condition = new LeafExpression(new ResultColumn(idColumn.GetDisplayName()), AtomKind.Equal, new ColumnRef("@p" + (values.GetCount() + 1)));
                values.Add(new DataValue("p" + (values.GetCount() + 1), idColumn.GetPrecision(), row.GetValue(idColumn.GetDisplayName())));
            }
            FormulaPrinter printer = FormulaPrinter.Create();
            printer.SetTemplate(ReplacementTemplate.Parameters);
            // CollateExpression serves as the update statement here, combining the table, the SET
            // assignments and the key condition.
            CollateExpression update = new CollateExpression(null);
            update.SetTable(this.table);
            update.SetAssignments(assignments);
            update.SetWhere(condition);
            ConnectionHandle handle = null;
            DbConnection2 result = null;
            try {
                SessionContext session = new SessionContext(SqlText.Parse(printer.Render(update)), 1);
                handle = this.provider.Prepare(session);
                result = this.provider.Execute(handle, values, 0);
            } finally {
                if (result != null) {
                    try {
                        result.Close();
                    } catch (Exception) {
                    }
                }
                if (handle != null) {
                    try {
                        handle.Release();
                    } catch (Exception) {
                    }
                }
            }
        }

        public override object GetFieldValue(string field, TableRow row) {
            // Every field, including _id and ReplicateId, is read from a stored column at the
            // index matching Columns. Names not listed below throw.
            if (field.Equals("_id")) {
                return row.Values[0];
            }
            if (field.Equals("ReplicateId")) {
                return row.Values[1];
            }
            if (field.Equals("Source")) {
                return row.Values[2];
            }
            if (field.Equals("Destination")) {
                return row.Values[3];
            }
            if (field.Equals("Query")) {
                return row.Values[4];
            }
            if (field.Equals("LastModTime")) {
                return row.Values[5];
            }
            if (field.Equals("LastRunTime")) {
                return row.Values[6];
            }
            if (field.Equals("Status")) {
                return row.Values[7];
            }
            if (field.Equals("Info")) {
                return row.Values[8];
            }
            if (field.Equals("AffectedRows")) {
                return row.Values[9];
            }
            if (!field.Equals("Other")) {
                throw new Exception("Unknown status table field.");
            }
            return row.Values[10];
        }
    }
}
