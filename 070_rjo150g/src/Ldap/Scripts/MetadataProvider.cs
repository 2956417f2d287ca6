/*
 * Answers schema and catalog requests for SchemaProviderBase callers by combining one stored
 * ServerConnection with values read from SessionContext, named database (R()) and schema (X()) at
 * each call site. Listing methods pass those values to the connection and wrap its failures in
 * MetadataException. Ad-hoc SQL and procedure calls go through ExecuteStatement, which pairs a
 * StatementBuilder with a CommandExecutor; BuildColumns and ReadRows then turn the QueryResult
 * into ColumnInfo arrays and text-valued rows. Requests aimed at INFORMATION_SCHEMA run no SQL:
 * GetSystemTableRows assembles TABLES, VIEWS, COLUMNS, STATISTICS or SCHEMATA rows in memory from
 * the same listing methods, and GetSystemTableColumns describes them from SystemTableCatalog.
 * GetTables, GetViews, GetColumns, GetStatistics and ExecuteStatement call CheckDatabase outside
 * their try blocks, so its error reaches callers as thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Ldap.Scripts
{
    /// <summary>
    /// Its only field is connection; everything else that varies per request is read from static
    /// members of SessionContext at call time, so results follow whatever SessionContext holds when
    /// each method runs.
    /// </summary>
    internal sealed class MetadataProvider : SchemaProviderBase
    {
        /// <summary>
        /// Set once by the constructor and used by GetTables, GetViews, GetStatistics, GetColumns,
        /// ExecuteStatement, ExecuteProcedure and GetSystemTableRows.
        /// </summary>
        private ServerConnection connection;

        /// <summary>
        /// The argument is stored without a null check, so a null connection fails only when a
        /// later method calls through it.
        /// </summary>
        public MetadataProvider(ServerConnection serverConnection)
        {
            connection = serverConnection;
        }

        /// <summary>
        /// Builds a ColumnInfoSet for tableName by fetching column rows with GetColumns, passing
        /// them through RowHelper.X keyed on "ColumnName", and converting each row collected in
        /// selected with CreateColumnInfo and no alias. Any exception on the way, including the
        /// database and table checks inside GetColumns, is replaced by a code-4 MetadataException
        /// with the generic "Cannot list fields" text, so the original message is not kept.
        /// </summary>
        public override Object ListColumns(string tableName, string columnPattern, int charsetId)
        {
            try
            {
                RowCollection columns = GetColumns(tableName, null);
                // Each entry is cast to DataRecord, so an element of any other type throws and
                // ends in the catch below.
                DataRecord[] records = new DataRecord[columns.f()];
                for (int index = 0; index < columns.f(); index++)
                {
                    records[index] = (DataRecord)columns.K(index);
                }
                RowCollection selected = new RowCollection();
                // selected is passed in empty and read only afterwards, so what it holds after
                // this call decides which columns appear and in what order.
                RowHelper.X(records, "ColumnName", null, selected);
                ColumnInfo[] infos = new ColumnInfo[selected.f()];
                for (int index = 0; index < selected.f(); index++)
                {
                    DataRecord record = (DataRecord)selected.K(index);
                    infos[index] = CreateColumnInfo(record, null, charsetId);
                }
                return new ColumnInfoSet(infos);
            }
            catch (Exception)
            {
                throw new MetadataException(4, MessageFormatter.s("Cannot list fields for table"));
            }
        }

        /// <summary>
        /// The connection's U call receives the database from SessionContext.R() and the schema
        /// from SessionContext.X(); connection failures become code-2 MetadataExceptions carrying
        /// text from ExceptionMessages.l.
        /// </summary>
        protected internal override RowCollection GetTables(RestrictionFilter filter, string tableType)
        {
            string database = SessionContext.R();
            // Kept outside the try so the "No database selected." exception reaches the caller as
            // thrown instead of being rewrapped by the catch below.
            CheckDatabase(database);
            try
            {

                String schema = SessionContext.X();
                return connection.U(database, schema);

            }
            catch (Exception e)
            {
                throw new MetadataException(2, ExceptionMessages.l(e));
            }
        }

        /// <summary>
        /// Same pattern as GetTables, with connection.P receiving a null third argument.
        /// </summary>
        protected internal override RowCollection GetViews(RestrictionFilter filter)
        {
            String database = SessionContext.R();
            CheckDatabase(database);

            try
            {
                String schema = SessionContext.X();
                return connection.P(database, schema, null);
            }
            catch (Exception e)
            {
                throw new MetadataException(2, ExceptionMessages.l(e));
            }
        }

        /// <summary>
        /// Returns a new, empty collection for any name and filter, so callers get no rows rather
        /// than null.
        /// </summary>
        protected internal override RowCollection GetEmptyResult(string name, RestrictionFilter filter)
        {
            RowCollection rows = new RowCollection();
            return rows;
        }

        /// <summary>
        /// Both the database and tableName are validated before the try, so callers see those
        /// messages unchanged; only the connection.I call is wrapped.
        /// </summary>
        protected internal override RowCollection GetStatistics(string tableName, RestrictionFilter filter)
        {
            String database = SessionContext.R();
            CheckDatabase(database);
            CheckTable(tableName);

            try
            {

                String schema = SessionContext.X();
                return connection.I(database, tableName, schema);

            }
            catch (Exception e)
            {
                throw new MetadataException(2, ExceptionMessages.l(e));
            }

        }

        /// <summary>
        /// Used by ListColumns and by the COLUMNS and STATISTICS branches of GetSystemTableRows;
        /// like GetStatistics it validates database and table first and wraps only the connection.m
        /// call.
        /// </summary>
        protected internal override RowCollection GetColumns(string tableName, RestrictionFilter filter)
        {
            String database = SessionContext.R();
            CheckDatabase(database);
            CheckTable(tableName);

            try
            {
                String schema = SessionContext.X();
                return connection.m(database, tableName, schema);
            }
            catch (Exception e)
            {
                throw new MetadataException(2, ExceptionMessages.l(e));
            }
        }

        /// <summary>
        /// Returns a three-element array of database, column descriptions and result. When
        /// request.t matches INFORMATION_SCHEMA under StringUtil.K, rows come from
        /// GetSystemTableRows, columns from GetSystemTableColumns, and the first slot becomes
        /// SessionContext.d(); otherwise sql runs through ExecuteQuery, columns come from the
        /// QueryResult's schema, and the QueryResult itself, with its rows not read here, goes in
        /// the third slot.
        /// </summary>
        protected internal override Object[] GetTableData(string sql, SchemaRequest request, ItemList<ParameterInfo> parameters, int charsetId)
        {
            String database = SessionContext.R();
            // Checked even for INFORMATION_SCHEMA requests, so those also throw when CheckDatabase
            // rejects the value.
            CheckDatabase(database);

            Object result = null;
            String schemaName = request.t;
            var columns = default(ColumnInfo[]);

            if (schemaName != null && StringUtil.K(schemaName, "INFORMATION_SCHEMA"))
            {

                String tableName = request.e;
                // request.bcq supplies the restriction items to both calls; GetSystemTableColumns
                // may set its own copy of the list to null, which does not change what was passed
                // here.
                result = GetSystemTableRows(schemaName, tableName, request.bcq, request.x, request.bct, SessionContext.d());
                columns = GetSystemTableColumns(tableName, request.bcq, charsetId);
                database = SessionContext.d();

            }
            else
            {

                result = this.ExecuteQuery(sql, parameters);
                columns = BuildColumns((QueryResult)result, charsetId);

            }
            Object[] values = new Object[] { database, columns, result };
            return values;
        }

        /// <summary>
        /// Runs the procedure named by routine.g() with routine.l() as arguments and, unlike
        /// GetTableData, reads all result rows now. BuildColumns must run before ReadRows because
        /// ReadRows takes each column's name and type code and reads result values by the same
        /// index.
        /// </summary>
        protected internal override Object[] GetProcedureParameters(string sql, RoutineInfo routine, int charsetId)
        {
            String database = SessionContext.R();
            CheckDatabase(database);

            string procedureName = routine.g();
            if (procedureName == null)
            {
                throw new MetadataException(4, MessageFormatter.s("The procedure name cannot be null."));
            }
            QueryResult result = ExecuteProcedure(procedureName, routine.l());

            ColumnInfo[] columns = BuildColumns(result, charsetId);
            RowCollection rows = ReadRows(columns, result, charsetId);

            Object[] values = new Object[] { database, columns, rows };
            return values;
        }

        /// <summary>
        /// CountRows, CountFunctionRows and CountProcedureRows run identical code: execute sql with
        /// the parameters through ExecuteQuery and return result.Wi(); the database check happens
        /// inside ExecuteStatement.
        /// </summary>
        protected internal override int CountRows(string sql, ColumnsRequest request, ItemList<ParameterInfo> parameters)
        {
            QueryResult result = this.ExecuteQuery(sql, parameters);

            int count = result.Wi();
            return count;
        }

        protected internal override int CountFunctionRows(string sql, IndexesRequest request, ItemList<ParameterInfo> parameters)
        {
            QueryResult result = this.ExecuteQuery(sql, parameters);

            int count = result.Wi();
            return count;
        }

        protected internal override int CountProcedureRows(string sql, ParametersRequest request, ItemList<ParameterInfo> parameters)
        {
            QueryResult result = this.ExecuteQuery(sql, parameters);

            int count = result.Wi();
            return count;
        }

        /// <summary>
        /// Always returns an empty collection, whatever the filter.
        /// </summary>
        protected internal override RowCollection GetForeignKeys(RestrictionFilter filter)
        {
            RowCollection rows = new RowCollection();
            return rows;
        }

        /// <summary>
        /// Like GetForeignKeys, returns no rows for any filter.
        /// </summary>
        protected internal override RowCollection GetTriggers(RestrictionFilter filter)
        {
            RowCollection rows = new RowCollection();
            return rows;
        }

        /// <summary>
        /// Parses sql with ObjectName.w before anything runs, and a parse failure becomes a code-2
        /// MetadataException. The parsed name goes to ExecuteStatement with statement type 1, while
        /// ExecuteProcedure uses 4.
        /// </summary>
        private QueryResult ExecuteQuery(string sql, ItemList<ParameterInfo> parameters)
        {
            ObjectName name = null;
            try
            {
                name = ObjectName.w(sql);
            }
            catch (Exception e)
            {
                throw new MetadataException(2, ExceptionMessages.l(e));
            }
            QueryResult result = ExecuteStatement(name, 1, parameters);
            return result;
        }

        /// <summary>
        /// Gets a DatabaseConnection from connection.q with the database and SessionContext.X(),
        /// configures a StatementBuilder with that connection, statementType and name, then hands
        /// builder and builder.f() to a CommandExecutor with u set to 0 before running
        /// executor.xx(name). A null connection and any execution failure both end as code-2
        /// MetadataExceptions; failures during builder setup are not caught here.
        /// </summary>
        private QueryResult ExecuteStatement(ObjectName name, int statementType, ItemList<ParameterInfo> parameters)
        {
            String schema = SessionContext.R();
            CheckDatabase(schema);
            DatabaseConnection databaseConnection = connection.q(schema, SessionContext.X());
            if (databaseConnection == null)
            {
                throw new MetadataException(2, MessageFormatter.s("The connection is not open."));
            }
            StatementBuilder builder = new StatementBuilder();
            builder.y(databaseConnection);
            builder.O(statementType);
            builder.E(name);

            CommandExecutor executor = new CommandExecutor(databaseConnection);
            executor.d = builder;
            executor.a = builder.f();
            executor.u = 0;

            // Parameters go to executor.xW only when the list is non-null and C() is above zero,
            // so a null list and an empty one behave the same.
            if (parameters != null && parameters.C() > 0)
            {
                executor.xW(parameters);
            }

            try
            {
                QueryResult result = executor.xx(name);
                return result;
            }
            catch (Exception e)
            {
                throw new MetadataException(2, ExceptionMessages.l(e));
            }
        }

        /// <summary>
        /// Looks up the procedure's parameter records on the DatabaseConnection and keeps the names
        /// whose direction is exactly "IN" (string Equals is ordinal and case-sensitive). It then
        /// checks that their count equals the number of arguments before building the parameter
        /// list and running the call with statement type 4.
        /// </summary>
        private QueryResult ExecuteProcedure(string procedureName, RowCollection arguments)
        {

            String schema = SessionContext.R();
            CheckDatabase(schema);
            DatabaseConnection databaseConnection = connection.q(schema, SessionContext.X());

            if (databaseConnection == null)
            {
                throw new MetadataException(2, MessageFormatter.s("The connection is not open."));
            }

            IList<DataRecord> parameterRecords = null;
            try
            {
                // A failure in this lookup is wrapped as code 2; a null list is allowed and counts
                // as zero input parameters.
                parameterRecords = databaseConnection.sK(procedureName);
            }
            catch (Exception e)
            {
                throw new MetadataException(2, ExceptionMessages.l(e));
            }

            int inputCount = 0;
            ValueList<String> inputNames = new ValueList<String>();
            if (parameterRecords != null)
            {
                // A record that throws RecordAccessException while its direction or name is read
                // is skipped, so it neither counts as an input nor fails the call.
                foreach (DataRecord record in parameterRecords)
                {
                    try
                    {
                        string direction = record.Qh("direction");
                        if ("IN".Equals(direction))
                        {
                            inputNames.Add(record.Qh("parametername"));
                        }

                    }
                    catch (RecordAccessException)
                    {
                    }
                }
            }
            inputCount = inputNames.l();

            // Null arguments count as zero, so a procedure with no IN parameters can be called
            // without an argument collection. Example: parameters IN, OUT, IN need exactly two
            // arguments.
            int argumentCount = (arguments == null) ? 0 : arguments.f();
            
            if (inputCount != argumentCount)
            {
                throw new MetadataException(2, MessageFormatter.s("The number of parameters specified is not valid."));
            }

            ItemList<ParameterInfo> parameters = new ItemList<ParameterInfo>();
            // Arguments are matched to IN names by position. A name for which ValueConverter.Xk is
            // true, or which lacks a leading '@', is skipped yet still uses up its argument index:
            // for IN names "@a" and "b" with arguments "1" and "2", only "@a" with "1" is sent.
            // Each argument is cast to String, so a non-string argument throws
            // InvalidCastException here without MetadataException wrapping.
            for (int index = 0; index < inputCount; index++)
            {
                String parameterName = inputNames.a(index);
                if (!ValueConverter.Xk(parameterName) && parameterName.StartsWith("@"))
                {
                    String value = (String)arguments.K(index);

                    parameters.Add(new ParameterInfo(StringUtil.a(parameterName, 1), value));
                }
            }

            // Unlike ExecuteQuery, this parse is not inside a try, so an ObjectName.w failure
            // propagates as thrown.
            ObjectName name = ObjectName.w(procedureName);

            QueryResult result = ExecuteStatement(name, 4, parameters);
            return result;

        }

        /// <summary>
        /// Describes the columns of a built-in table from SystemTableCatalog.j(tableName), and an
        /// unknown table throws. With no items, or when any item's c is "*", every catalog column
        /// is returned in catalog order; otherwise one column is returned per item, in item order.
        /// In both cases each column passes through ColumnInfo.X.
        /// </summary>
        private static ColumnInfo[] GetSystemTableColumns(string tableName, ItemList<RestrictionItem> items, int charsetId)
        {
            ColumnInfo[] result = null;
            ColumnInfo[] tableColumns = SystemTableCatalog.j(tableName);

            if (tableColumns == null)
            {
                throw new MetadataException(2, MessageFormatter.s("The table '{0}' cannot be found.", tableName));
            }

            if (items != null)
            {
                for (int index = 0; index < items.C(); index++)
                {
                    String columnName = items.d(index).c;
                    // A "*" anywhere in the list overrides the other items, because items becomes
                    // null and the loop stops; the change is local to this method.
                    if (columnName.Equals("*"))
                    {
                        items = null;
                        break;
                    }

                }
            }

            if (items == null)
            {
                result = new ColumnInfo[tableColumns.Length];
                for (int index = 0; index < tableColumns.Length; index++)
                {
                    result[index] = ColumnInfo.X(tableColumns[index]);
                }
                return result;
            }
            result = new ColumnInfo[items.C()];
            for (int index = 0; index < items.C(); index++)
            {
                RestrictionItem item = items.d(index);
                ColumnInfo column = null;

                // CONNECTION_LOCAL items have no catalog column, so a ColumnInfo is built from
                // item.L and fixed values; every other item is looked up by its c name.
                if (item.q == RestrictionKind.CONNECTION_LOCAL)
                {
                    column = new ColumnInfo(item.L, "", "", item.L, "", 83, 15, 253, 1, 0);
                }
                else
                {
                    string columnName = item.c;
                    column = FindColumn(tableColumns, columnName);
                    // When the item's L differs from c, the found column goes through ColumnInfo.f
                    // with L for both name arguments. Example: c "TABLE_NAME" with L "name" passes
                    // the TABLE_NAME catalog column to ColumnInfo.f with "name".
                    if (column != null && columnName != null && !columnName.Equals(item.L))
                    {
                        column = ColumnInfo.f(column, item.L, item.L);

                    }
                }

                // A missing column fails the whole request, naming item.c and the table.
                if (column == null)
                {
                    throw new MetadataException(2, MessageFormatter.s("The column '{0}' cannot be found in table '{1}'.", item.c, tableName));
                }
                result[index] = ColumnInfo.X(column);
            }

            return result;
        }

        /// <summary>
        /// Linear scan that returns the first column whose l() matches name under StringUtil.K, or
        /// null when none does.
        /// </summary>
        private static ColumnInfo FindColumn(ColumnInfo[] columns, string name)
        {
            for (int index = 0; index < columns.Length; index++)
            {
                ColumnInfo column = columns[index];
                if (StringUtil.K(name, column.l()))
                {
                    return column;
                }
            }
            return null;
        }

        /// <summary>
        /// Turns the schema table from result.We() into one ColumnInfo per schema row, and a null
        /// schema table yields an empty array. The int and bool fields are read with direct casts,
        /// so a DBNull or a missing column there throws; string fields read with "as" become null
        /// on DBNull.
        /// </summary>
        private static ColumnInfo[] BuildColumns(QueryResult result, int charsetId)
        {
            ColumnInfo[] columns;
            DataTable schemaTable = result.We();
            int count = (schemaTable == null) ? 0 : schemaTable.Rows.Count;
            columns = new ColumnInfo[count];
            for (int index = 0; index < count; index++)
            {
                DataRow row = schemaTable.Rows[index];
                string tableName = row["TableName"] as string;
                string baseTableName = row["BaseTableName"] as string;
                string columnName = row["ColumnName"] as string;
                string baseColumnName = row["BaseColumnName"] as string;
                int columnSize = (int)row["ColumnSize"];
                int dataType = DataTypeMapper.d(row["DataType"].ToString());
                bool allowNull = (bool)row["AllowDBNull"];
                bool isUnique = (bool)row["IsUnique"];
                bool isAutoIncrement = (bool)row["IsAutoIncrement"];
                bool isKey = (bool)row["IsKey"];

                // Flags are OR-ed bits: 1 when nulls are not allowed, 2 for a key, 4 for unique,
                // 512 for auto-increment. Example: a non-null auto-increment key that is not
                // unique gives 1|2|512 = 515.
                int flags = 0;
                if (!allowNull)
                {
                    flags |= 1;
                }

                if (isKey)
                {
                    flags |= 2;
                }

                if (isUnique)
                {
                    flags |= 4;
                }

                if (isAutoIncrement)
                {
                    flags |= 512;
                }

                int scale = 0;
                // Any failure reading or casting NumericScale leaves scale at 0 instead of
                // aborting the column.
                try
                {
                    scale = (int)row["NumericScale"];
                }
                catch (Exception)
                {
                }

                columns[index] = new ColumnInfo(columnName, tableName, baseTableName, columnName, baseColumnName, charsetId, columnSize, dataType, flags, scale);
            }

            ColumnInfo[] built = columns;
            return built;
        }

        /// <summary>
        /// Loops while result.WL() returns true and builds one RecordBuilder per pass, calling Wk
        /// with column.b() and a text value for each column. The value is taken with
        /// result.xY(index) at the column's own index, so columns must be in result order as
        /// BuildColumns produces them. Any exception, even partway through, discards the rows
        /// collected so far and throws a code-2 MetadataException.
        /// </summary>
        private static RowCollection ReadRows(ColumnInfo[] columns, QueryResult result, int charsetId)
        {
            RowCollection rows = new RowCollection();
            try
            {

                while (result.WL())
                {
                    RecordBuilder builder = new RecordBuilder();
                    for (int index = 0; index < columns.Length; index++)
                    {
                        ColumnInfo column = columns[index];
                        string name = column.b();
                        int type = column.C();
                        object value = result.xY(index);
                        string text = null;
                        // Type codes 7, 10, 11 and 12 are formatted through FormatDate and all
                        // others through FormatValue; in both, null and DBNull become null text.
                        switch (type)
                        {
                            case 7:
                            case 10:
                            case 11:
                            case 12:
                                text = FormatDate(value, null);
                                break;
                            default:
                                text = FormatValue(value, null);
                                break;
                        }
                        builder.Wk(name, text);
                    }
                    rows.Add(builder);
                }
            }
            catch (Exception e)
            {
                throw new MetadataException(2, ExceptionMessages.l(e));
            }
            RowCollection read = rows;
            return read;
        }

        /// <summary>
        /// Throws code 2 "No database selected." whenever ValueConverter.Xk returns true for the
        /// value; called ahead of connection use in the listing and execution methods.
        /// </summary>
        private static void CheckDatabase(string database)
        {
            if (ValueConverter.Xk(database))
            {
                throw new MetadataException(2, MessageFormatter.s("No database selected."));
            }
        }

        /// <summary>
        /// Same check for table names; the message includes tableName as given.
        /// </summary>
        private static void CheckTable(string tableName)
        {
            if (ValueConverter.Xk(tableName))
            {
                throw new MetadataException(2, MessageFormatter.s("The table '{0}' cannot be found.", tableName));
            }
        }

        /// <summary>
        /// Null, DBNull and values Convert.ToDateTime cannot handle all yield defaultValue, which
        /// its only caller passes as null. Other values use the year-month-day and 24-hour time
        /// pattern; because no culture is given, the ':' in the pattern takes the current culture's
        /// time separator.
        /// </summary>
        private static string FormatDate(object value, string defaultValue)
        {
            string text;
            if (value == null)
            {
                text = defaultValue;
            }
            else if (value == System.DBNull.Value)
            {
                text = defaultValue;
            }
            else
            {
                try
                {
                    text = Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss");
                }
                catch (Exception)
                {
                    text = defaultValue;
                }
            }

            return text;
        }

        /// <summary>
        /// Like FormatDate without conversion: null and DBNull give defaultValue, anything else its
        /// ToString() result, which follows the current culture for culture-sensitive types.
        /// </summary>
        private static string FormatValue(object value, string defaultValue)
        {
            string text;
            if (value == null)
            {
                text = defaultValue;
            }
            else if (value == System.DBNull.Value)
            {
                text = defaultValue;
            }
            else
            {
                text = value.ToString();
            }

            return text;
        }

        /// <summary>
        /// Changes and returns the same record. record.Wk first gets TABLE_SCHEMA with the schema
        /// argument, after the row builders already passed their own TABLE_SCHEMA. Then, per item,
        /// a CONNECTION_LOCAL item with non-null L calls Wk with L and item.u.T; otherwise, when c
        /// and L differ, Wk gets L and record.Qh(c). Example: c "TABLE_NAME", L "name" leads to
        /// record.Wk("name", record.Qh("TABLE_NAME")). A null items list leaves only the
        /// TABLE_SCHEMA call.
        /// </summary>
        private DataRecord ApplyRestrictions(string schema, DataRecord record, ItemList<RestrictionItem> items)
        {
            record.Wk("TABLE_SCHEMA", schema);

            for (int index = 0; items != null && index < items.C(); index++)
            {
                RestrictionItem item = items.d(index);
                if (item.q == RestrictionKind.CONNECTION_LOCAL && item.L != null)
                {
                    record.Wk(item.L, item.u.T);
                }
                else if (!item.c.Equals(item.L))
                {
                    record.Wk(item.L, record.Qh(item.c));

                }
            }
            DataRecord result = record;
            return result;
        }

        /// <summary>
        /// Each row's key is the array of record.Qh values for each rule's T field, in rule order.
        /// It is compared element by element with Equals against every key already in seen, so the
        /// cost grows with the square of the row count. A matching row goes to rows.m and is not
        /// added to seen, while a new key is added. With no rules the collection is left untouched.
        /// </summary>
        private void RemoveDuplicates(RowCollection rows, ItemList<UniqueKeyRule> rules)
        {
            if (rules.C() == 0)
            {
                return;
            }

            RowCollection seen = new RowCollection();

            for (int index = 0; index < rows.f(); index++)
            {
                DataRecord record = (DataRecord)rows.K(index);
                String[] key = new String[rules.C()];
                for (int part = 0; part < rules.C(); part++)
                {
                    key[part] = record.Qh(rules.d(part).T);
                }

                bool duplicate = false;
                for (int part = 0; part < seen.f(); part++)
                {
                    String[] other = (String[])seen.K(part);
                    bool same = true;
                    for (int position = 0; position < other.Length; position++)
                    {
                        if (!other[position].Equals(key[position]))
                        {
                            same = false;
                            break;
                        }
                    }
                    if (same)
                    {
                        duplicate = true;
                        break;
                    }
                }

                if (duplicate)
                {
                    // index-- passes the current index to rows.m and then lowers index, so the
                    // loop's increment brings it back to the same value on the next pass.
                    rows.m(index--);
                }
                else
                {
                    seen.Add(key);
                }
            }
        }

        /// <summary>
        /// Builds rows for a built-in table named TABLES, VIEWS, COLUMNS, STATISTICS or SCHEMATA
        /// under StringUtil.K; any other name yields an empty collection. Rows for TABLES, VIEWS
        /// and COLUMNS come from the Build*Row helpers and go through ApplyRestrictions, and rows
        /// of every branch except STATISTICS are kept only when RowHelper.C(filter, row, key) is
        /// true. Only RecordAccessException is converted here, to code 1, while MetadataExceptions
        /// from the listing methods pass through.
        /// </summary>
        private RowCollection GetSystemTableRows(string schemaName, string tableName, ItemList<RestrictionItem> items, RestrictionFilter filter, ItemList<UniqueKeyRule> rules, String database)
        {
            RowCollection rows = new RowCollection();
            try
            {
                if (StringUtil.K(tableName, "TABLES"))
                {
                    if (StringUtil.K(schemaName, "INFORMATION_SCHEMA"))
                    {
                        string[] databases;
                        // When ValueConverter.Xk is true for database, the loop covers every entry
                        // of SessionContext.n(); otherwise it covers just the given database.
                        if (ValueConverter.Xk(database))
                        {
                            databases = SessionContext.n();
                        }
                        else
                        {
                            databases = new String[1];
                            databases[0] = database;
                        }
                        for (int index = 0; index < databases.Length; index++)
                        {
                            // These SessionContext calls come before GetTables and before the
                            // SessionContext.R() and K() reads for BuildTableRow in the same pass;
                            // moving them would change which state those reads see.
                            SessionContext.m(databases[index]);
                            SessionContext.y(connection.K(databases[index]).I());
                            RowCollection tables = GetTables(null, "TABLES");
                            for (int rowIndex = 0; rowIndex < tables.f(); rowIndex++)
                            {

                                DataRecord row = BuildTableRow((DataRecord)tables.K(rowIndex), SessionContext.R(), SessionContext.K());
                                // ApplyRestrictions receives the loop entry, so the last
                                // TABLE_SCHEMA passed to Wk is that entry rather than the
                                // SchemaName BuildTableRow chose.
                                row = ApplyRestrictions(databases[index], row, items);

                                if (RowHelper.C(filter, row, "TABLE_NAME"))
                                {

                                    rows.Add(row);
                                }
                            }
                        }
                        // Duplicates are looked for across all entries together after the loop,
                        // and SessionContext.K is then called with INFORMATION_SCHEMA.
                        RemoveDuplicates(rows, rules);
                        SessionContext.K("INFORMATION_SCHEMA");
                    }
                    else
                    {
                        // This path makes no SessionContext changes and no duplicate pass, and
                        // ApplyRestrictions receives the database argument.
                        RowCollection tables = GetTables(null, "TABLES");
                        for (int index = 0; index < tables.f(); index++)
                        {

                            DataRecord row = BuildTableRow((DataRecord)tables.K(index), SessionContext.R(), SessionContext.K());
                            row = ApplyRestrictions(database, row, items);

                            if (RowHelper.C(filter, row, "TABLE_NAME"))
                            {

                                rows.Add(row);
                            }
                        }
                    }
                }
                else if (StringUtil.K(tableName, "VIEWS"))
                {
                    // Mirrors the TABLES branch with GetViews and BuildViewRow; BuildViewRow reads
                    // SchemaName without a guard, so a RecordAccessException there leaves through
                    // the code-1 catch below.
                    if (StringUtil.K(schemaName, "INFORMATION_SCHEMA"))
                    {
                        string[] databases;
                        if (ValueConverter.Xk(database))
                        {
                            databases = SessionContext.n();
                        }
                        else
                        {
                            databases = new String[1];
                            databases[0] = database;
                        }
                        for (int index = 0; index < databases.Length; index++)
                        {
                            SessionContext.m(databases[index]);
                            SessionContext.y(connection.K(databases[index]).I());
                            RowCollection views = GetViews(null);
                            for (int rowIndex = 0; rowIndex < views.f(); rowIndex++)
                            {

                                DataRecord row = BuildViewRow((DataRecord)views.K(rowIndex), SessionContext.R());
                                row = ApplyRestrictions(databases[index], row, items);

                                if (RowHelper.C(filter, row, "TABLE_NAME"))
                                {

                                    rows.Add(row);
                                }
                            }
                        }
                        RemoveDuplicates(rows, rules);
                        SessionContext.K("INFORMATION_SCHEMA");
                    }
                    else
                    {
                        RowCollection views = GetViews(null);
                        for (int index = 0; index < views.f(); index++)
                        {
                            DataRecord view = (DataRecord)views.K(index);
                            DataRecord row = BuildViewRow(view, SessionContext.R());
                            row = ApplyRestrictions(database, row, items);

                            if (RowHelper.C(filter, row, "TABLE_NAME"))
                            {

                                rows.Add(row);
                            }
                        }
                    }
                }
                else if (StringUtil.K(tableName, "COLUMNS"))
                {
                    // Columns are listed for the tables and, through tables.a(views), the views
                    // returned under the current SessionContext state only; there is no loop over
                    // databases and no RemoveDuplicates pass here.
                    RowCollection tables = GetTables(null, "TABLES");
                    RowCollection views = GetViews(null);
                    if (views != null && views.f() > 0)
                    {
                        tables.a(views);
                    }

                    for (int tableIndex = 0; tableIndex < tables.f(); tableIndex++)
                    {
                        DataRecord table = (DataRecord)tables.K(tableIndex);
                        String name;
                        // If reading TableName throws, name becomes null and is handed to
                        // GetColumns, whose CheckTable then decides whether to throw.
                        try
                        {
                            name = ValueConverter.AW(table.Qh("TableName"), "");
                        }
                        catch (Exception)
                        {
                            name = null;
                        }

                        // columnIndex restarts at 0 for each table, so BuildColumnRow numbers
                        // ORDINAL_POSITION from 1 per table.
                        RowCollection columns = GetColumns(name, filter);
                        for (int columnIndex = 0; columnIndex < columns.f(); columnIndex++)
                        {
                            DataRecord column = (DataRecord)columns.K(columnIndex);
                            DataRecord row = BuildColumnRow(column, columnIndex, SessionContext.R());
                            row = ApplyRestrictions(database, row, items);

                            if (RowHelper.C(filter, row, "COLUMN_NAME"))
                            {

                                rows.Add(row);
                            }
                        }
                    }
                }
                else if (StringUtil.K(tableName, "STATISTICS"))
                {
                    // The table name comes from the filter's TABLE_NAME and the schema from
                    // TABLE_SCHEMA, falling back to TABLE_SCHEM when StringHelper.y is true for
                    // it; when StringHelper.y is true for the name, every table from GetTables is
                    // covered.
                    String name = RowHelper.R(filter, "TABLE_NAME", this);
                    String schema = RowHelper.R(filter, "TABLE_SCHEMA", this);

                    if (StringHelper.y(schema))
                    {
                        schema = RowHelper.R(filter, "TABLE_SCHEM", this);
                    }

                    String[] tableNames;
                    if (StringHelper.y(name))
                    {
                        RowCollection tables = GetTables(null, "TABLES");
                        tableNames = new String[tables.f()];
                        for (int index = 0; index < tables.f(); index++)
                        {
                            DataRecord table = (DataRecord)tables.K(index);
                            tableNames[index] = table.Qh("TableName");
                        }

                    }
                    else
                    {
                        tableNames = new String[] { name };
                    }

                    // Each table adds one row per column whose IsKey text, upper-cased, equals
                    // "TRUE"; keyCount restarts at 0 per table and counts only those key columns.
                    for (int index = 0; index < tableNames.Length; index++)
                    {
                        RowCollection columns = GetColumns(tableNames[index], filter);
                        RowCollection statistics = GetStatistics(tableNames[index], null);
                        int keyCount = 0;
                        for (int columnIndex = 0; columnIndex < columns.f(); columnIndex++)
                        {
                            DataRecord column = (DataRecord)columns.K(columnIndex);
                            string isKey = column.Qh("IsKey");
                            isKey = (isKey == null) ? "" : isKey.ToUpper();

                            if (isKey.Equals("TRUE"))
                            {
                                keyCount++;
                                DataRecord keyRow = RecordFactory.d();
                                keyRow.Wk("TABLE_CATALOG", "def");
                                keyRow.Wk("TABLE_CAT", "def");
                                keyRow.Wk("TABLE_SCHEMA", schema);
                                keyRow.Wk("TABLE_SCHEM", schema);
                                keyRow.Wk("TABLE_NAME", column.Qh("TableName"));

                                String columnName = column.Qh("ColumnName");
                                keyRow.Wk("COLUMN_NAME", columnName);
                                bool found = false;
                                // The first statistics row whose column_name matches supplies
                                // key_name for the index and key names and seq_in_index for all
                                // three sequence keys.
                                if (statistics != null && statistics.f() > 0)
                                {
                                    for (int rowIndex = 0; rowIndex < statistics.f(); rowIndex++)
                                    {
                                        DataRecord row = (DataRecord)statistics.K(rowIndex);
                                        if (StringUtil.K(columnName, row.Qh("column_name")))
                                        {
                                            keyRow.Wk("INDEX_NAME", row.Qh("key_name"));
                                            keyRow.Wk("PK_NAME", row.Qh("key_name"));
                                            keyRow.Wk("SEQ_IN_INDEX", row.Qh("seq_in_index"));
                                            keyRow.Wk("ORDINAL_POSITION", row.Qh("seq_in_index"));
                                            keyRow.Wk("KEY_SEQ", row.Qh("seq_in_index"));
                                            found = true;
                                            break;
                                        }
                                    }
                                }

                                // Without a match, the row gets keyCount as its sequence and
                                // PRIMARY as its index name. Example: key columns id and code with
                                // no statistics rows get sequences 1 and 2, both under PRIMARY.
                                if (!found)
                                {
                                    keyRow.Wk("SEQ_IN_INDEX", "" + keyCount);
                                    keyRow.Wk("ORDINAL_POSITION", "" + keyCount);
                                    keyRow.Wk("KEY_SEQ", "" + keyCount);
                                    keyRow.Wk("INDEX_NAME", "PRIMARY");
                                    keyRow.Wk("PK_NAME", "PRIMARY");
                                }

                                rows.Add(keyRow);

                            }
                        }
                    }
                }
                else if (StringUtil.K(tableName, "SCHEMATA"))
                {
                    // One row per SessionContext.n() entry; every row carries the same charset
                    // names from CharsetInfo.P(33).T() and I() and is kept when RowHelper.C
                    // accepts its SCHEMA_NAME.
                    String[] databases = SessionContext.n();

                    CharsetInfo charset = CharsetInfo.P(33);
                    for (int index = 0; index < databases.Length; index++)
                    {
                        DataRecord row = RecordFactory.d();
                        row.Wk("CATALOG_NAME", "def");
                        row.Wk("SCHEMA_NAME", databases[index]);
                        row.Wk("DEFAULT_CHARACTER_SET_NAME", charset.T());
                        row.Wk("DEFAULT_COLLATION_NAME", charset.I());

                        if (RowHelper.C(filter, row, "SCHEMA_NAME"))
                        {

                            rows.Add(row);
                        }
                    }
                }
            }
            catch (RecordAccessException e)
            {
                throw new MetadataException(1, ExceptionMessages.l(e));
            }

            RowCollection result = rows;
            return result;
        }

        /// <summary>
        /// Produces a row with fixed storage values and TABLE_TYPE BASE TABLE; only TABLE_SCHEMA,
        /// TABLE_NAME and CREATE_TIME vary. The SchemaName read is guarded, and an empty or failing
        /// value falls back to the database argument.
        /// </summary>
        private static DataRecord BuildTableRow(DataRecord table, string database, ServerInfo serverInfo)
        {
            DataRecord row = RecordFactory.d();
            row.Wk("TABLE_CATALOG", "def");

            string schema;
            try
            {
                schema = ValueConverter.AW(table.Qh("SchemaName"), "");
            }
            catch (Exception)
            {
                schema = "";
            }

            if ("".Equals(schema))
            {
                schema = database;
            }

            row.Wk("TABLE_SCHEMA", schema);
            row.Wk("TABLE_NAME", ValueConverter.AW(table.Qh("TableName"), ""));
            row.Wk("TABLE_TYPE", "BASE TABLE");
            row.Wk("ENGINE", "MEMORY");
            row.Wk("VERSION", "" + 10);
            row.Wk("ROW_FORMAT", "Fixed");
            row.Wk("TABLE_ROWS", "0");
            row.Wk("AVG_ROW_LENGTH", "4096");
            row.Wk("DATA_LENGTH", "0");
            row.Wk("MAX_DATA_LENGTH", "16384");
            row.Wk("INDEX_LENGTH", "0");
            row.Wk("DATA_FREE", "0");
            row.Wk("CREATE_TIME", serverInfo.H());
            row.Wk("TABLE_COLLATION", "utf8_general_ci");
            row.Wk("CREATE_OPTIONS", "");
            row.Wk("TABLE_COMMENT", "");
            DataRecord result = row;
            return result;
        }

        /// <summary>
        /// Same shape as BuildTableRow for views, with TABLE_TYPE VIEW and fixed view attributes;
        /// here the SchemaName read has no try, so a RecordAccessException propagates to
        /// GetSystemTableRows.
        /// </summary>
        private static DataRecord BuildViewRow(DataRecord view, string database)
        {
            DataRecord row = RecordFactory.d();
            row.Wk("TABLE_CATALOG", "def");

            string schema = ValueConverter.AW(view.Qh("SchemaName"), "");
            if ("".Equals(schema))
            {
                schema = database;
            }

            row.Wk("TABLE_SCHEMA", schema);
            row.Wk("TABLE_NAME", ValueConverter.AW(view.Qh("TableName"), ""));
            row.Wk("TABLE_TYPE", "VIEW");
            row.Wk("VIEW_DEFINITION", "");
            row.Wk("CHECK_OPTION", "NONE");
            row.Wk("IS_UPDATABLE", "NO");
            row.Wk("DEFINER", "");
            row.Wk("SECURITY_TYPE", "");
            row.Wk("CHARACTER_SET_CLIENT", "utf8");
            row.Wk("COLLATION_CONNECTION", "utf8_general_ci");
            DataRecord result = row;
            return result;
        }

        /// <summary>
        /// ORDINAL_POSITION is position + 1, so position 0 becomes "1". IsNullable and IsKey go
        /// through ValueConverter.Ak with false as the second argument, and its result selects YES
        /// or NO and PRI or an empty COLUMN_KEY.
        /// </summary>
        private static DataRecord BuildColumnRow(DataRecord column, int position, string database)
        {
            DataRecord row = RecordFactory.d();
            row.Wk("TABLE_CATALOG", "def");
            row.Wk("TABLE_SCHEMA", database);
            row.Wk("TABLE_NAME", ValueConverter.AW(column.Qh("TableName"), ""));
            row.Wk("COLUMN_NAME", ValueConverter.AW(column.Qh("ColumnName"), ""));
            row.Wk("ORDINAL_POSITION", "" + (position + 1));
            bool isNullable = ValueConverter.Ak(column.Qh("IsNullable"), false);
            if (isNullable)
            {
                row.Wk("IS_NULLABLE", "YES");
            }
            else
            {
                row.Wk("IS_NULLABLE", "NO");
            }
            String typeName = ValueConverter.AW(column.Qh("DataType"), "");
            // precision starts as {0, 0} and is passed to DataTypeMapper.s. Afterwards an entry of
            // -1 suppresses its NUMERIC_PRECISION or NUMERIC_SCALE key, and any other value is
            // written. Example: {10, -1} writes NUMERIC_PRECISION "10" and no NUMERIC_SCALE.
            int[] precision = new int[2];
            String dataType = DataTypeMapper.s(typeName, precision);
            row.Wk("DATA_TYPE", dataType);
            int columnSize = ValueConverter.AX(column.Qh("ColumnSize"), 0);
            row.Wk("CHARACTER_MAXIMUM_LENGTH", "" + columnSize);
            row.Wk("CHARACTER_OCTET_LENGTH", "" + columnSize);
            if (precision[0] != -1)
            {
                row.Wk("NUMERIC_PRECISION", "" + precision[0]);
            }

            if (precision[1] != -1)
            {
                row.Wk("NUMERIC_SCALE", "" + precision[1]);
            }

            row.Wk("CHARACTER_SET_NAME", "utf8");
            row.Wk("COLLATION_NAME", "utf8_general_ci");
            row.Wk("COLUMN_TYPE", DataTypeMapper.s(typeName, columnSize, false));
            bool isKey = ValueConverter.Ak(column.Qh("IsKey"), false);
            if (isKey)
            {
                row.Wk("COLUMN_KEY", "PRI");
            }
            else
            {
                row.Wk("COLUMN_KEY", "");
            }

            row.Wk("EXTRA", "");
            row.Wk("PRIVILEGES", "");
            row.Wk("COLUMN_COMMENT", "");
            DataRecord result = row;
            return result;
        }

        /// <summary>
        /// Builds a ColumnInfo from a column DataRecord. An alias for which ValueConverter.Xk is
        /// false replaces columnName, while baseColumnName keeps the record's value; ListColumns
        /// passes a null alias. Any exception becomes a code-4 MetadataException with text from
        /// ValueConverter.Ek.
        /// </summary>
        private ColumnInfo CreateColumnInfo(DataRecord column, string alias, int charsetId)
        {
            try
            {
                string tableName = ValueConverter.AW(column.Qh("TableName"), "");
                string baseTableName = tableName;
                string columnName = ValueConverter.AW(column.Qh("ColumnName"), "");
                string baseColumnName = columnName;
                if (!ValueConverter.Xk(alias))
                {
                    columnName = alias;
                }
                int columnSize = ValueConverter.AX(column.Qh("ColumnSize"), 0);
                int dataType = DataTypeMapper.d(ValueConverter.AW(column.Qh("DataType"), ""));
                // For type codes 15, 253 and 254, the size is multiplied by
                // CharsetInfo.P(charsetId).X() when that charset is non-null. Example: ColumnSize
                // 20 with X() returning 3 gives 60, while other codes keep 20.
                if (dataType == 15 || dataType == 253 || dataType == 254)
                {
                    CharsetInfo charset = CharsetInfo.P(charsetId);
                    if (charset != null)
                    {
                        columnSize *= charset.X();
                    }
                }

                // Key columns get 2, 4 and 512 together, so a non-nullable key yields 1|2|4|512 =
                // 519 and a nullable non-key column yields 0. Unlike BuildColumns, uniqueness and
                // auto-increment are not read from the record.
                int flags = 0;
                if (!ValueConverter.Ak(column.Qh("IsNullable"), false))
                {
                    flags = flags | 1;
                }

                if (ValueConverter.Ak(column.Qh("IsKey"), false))
                {
                    flags = flags | 2; //primary key
                    flags = flags | 4; //unique
                    flags = flags | 512; //auto increment
                }

                // scale is 5 for every column built here, whatever the record holds.
                int scale = 5;

                ColumnInfo result = new ColumnInfo(columnName, tableName, baseTableName, columnName, baseColumnName, charsetId, columnSize, dataType, flags, scale);
                return result;
            }
            catch (Exception e)
            {
                throw new MetadataException(4, ValueConverter.Ek(e));
            }
        }
    }
}
