/*
 * Reads one table's column layout from the database, then copies the current row of a row set or
 * data reader into that layout; it also keeps a status table holding one sync record per table.
 * TableSchema's constructor stores its inputs and runs LoadSchema straight away. LoadSchema
 * queries a catalog, or DbConnection.GetSchema for SqlServerDialect, and falls back to the row
 * set's own columns when no catalog row is seen. PopulateFrom builds columnMap on its first call
 * and then fills each ColumnInfo's value and the results list. SyncStatusStore opens its own
 * DbConnection and makes sure the status table exists; Save inserts or updates depending on
 * whether GetEntry finds a row.
 */
using System;

namespace QueryEngine {
/// <summary>
/// Holds the ColumnInfo list for one table plus the values of the latest row passed to
/// PopulateFrom; results and each column's value are overwritten on every call, so only the last
/// row is kept.
/// </summary>
internal class TableSchema
{
    /// <summary>
    /// Column layout in the order the schema rows were read (ORDINAL_POSITION on the
    /// SqlServerDialect path); filled only during construction by LoadSchema or LoadFromRowSet.
    /// </summary>
    private ResultList<ColumnInfo> columns;

    private DatabaseConnection connection;

    /// <summary>
    /// Set from the connection's settings in the constructor and stays false when connection is
    /// null; when true, PopulateFrom cuts text longer than the column's max length instead of only
    /// warning.
    /// </summary>
    private bool truncateOversized;

    private System.Data.IDataReader reader;

    /// <summary>
    /// One ResultRow per mapped source position of the last populated row; cleared at the start of
    /// each PopulateFrom that has a source.
    /// </summary>
    private ResultList<ResultRow> results;

    /// <summary>
    /// May be replaced inside LoadSchema: taken from the connection when null and upper-cased for
    /// OracleDataAccessProvider, and error messages show the replaced value.
    /// </summary>
    private string tableName;

    /// <summary>
    /// Built once, on the first PopulateFrom, and reused afterwards: entry i holds the index into
    /// columns for source field i. A source field whose name matches no column keeps the default 0
    /// and so feeds column 0.
    /// </summary>
    private int[] columnMap;

    /// <summary>
    /// Last-resort column source, read by LoadFromRowSet when no catalog rows were found.
    /// </summary>
    private IRowSet rowSet;

    /// <summary>
    /// Used only on the SqlServerDialect path; when null there, LoadSchema creates its own
    /// connection and closes it afterwards, while a connection supplied by the caller is left open.
    /// </summary>
    private System.Data.Common.DbConnection dbConnection;

    /// <summary>
    /// Overload with no reader and no DbConnection, so the SqlServerDialect path creates and closes
    /// its own connection.
    /// </summary>
    public TableSchema(IRowSet rowSet, DatabaseConnection connection, string tableName)
        : this(null, rowSet, connection, null, tableName)
    {
    }

    /// <summary>
    /// Fields must all be assigned before LoadSchema runs, since it reads connection, rowSet,
    /// tableName, dbConnection and truncatedColumns. Any schema failure reaches the caller from
    /// here as a MetadataException.
    /// </summary>
    public TableSchema(System.Data.IDataReader reader, IRowSet rowSet, DatabaseConnection connection, System.Data.Common.DbConnection dbConnection, string tableName)
    {
        if (connection != null)
        {
            truncateOversized = connection.o().D();
        }

        this.connection = connection;
        this.rowSet = rowSet;
        this.reader = reader;
        this.tableName = tableName;
        truncatedColumns = new TypedHashtable<string, int>();
        this.dbConnection = dbConnection;
        LoadSchema();
    }

    /// <summary>
    /// Set true by the first schema row read on either catalog path; LoadSchema uses it to decide
    /// whether to fall back to the row set.
    /// </summary>
    private bool schemaFound = false;

    /// <summary>
    /// Column names already reported as truncated, so the truncation warning is logged only once
    /// per column for this TableSchema.
    /// </summary>
    private TypedHashtable<string, int> truncatedColumns = null;

    /// <summary>
    /// Tries three sources in turn: a catalog query for every dialect except SqlServerDialect,
    /// GetSchema for SqlServerDialect, and the row set's own columns if neither produced a row.
    /// Errors from the first two are kept in error rather than thrown, so the fallback still runs.
    /// A successful fallback clears the error. Any error left at the end becomes a
    /// MetadataException naming the table and the last column read.
    /// </summary>
    private void LoadSchema()
    {
        columns = new ResultList<ColumnInfo>();
        // Last column name read, used only so the final error message can point to where reading
        // stopped.
        string columnName = null;
        System.Exception error = null;
        results = new ResultList<ResultRow>();
        System.Text.StringBuilder query;
        string schemaTable, nameField, lengthField, typeField, tableField;
        bool opened;
        System.Data.IDataReader schemaReader;
        string name;
        int maxLength, parsed;
        bool include;
        string typeName;
        System.Data.DbType dbType;
        ColumnInfo column;
        bool ownsConnection;
        System.Data.DataTable schema;
        object length;
        string message;
        // A null tableName is replaced from the connection before any query is built.
        if (tableName == null)
        {
            tableName = connection.I();
        }

        // Catalog-query path. Defaults are the INFORMATION_SCHEMA.COLUMNS names, overridden per
        // dialect below.
        if (connection != null && tableName != null && !(connection.D().IK() is SqlServerDialect))
        {
            query = new System.Text.StringBuilder();
            schemaTable = "INFORMATION_SCHEMA.COLUMNS";
            nameField = "COLUMN_NAME";
            lengthField = "CHARACTER_MAXIMUM_LENGTH";
            typeField = "DATA_TYPE";
            tableField = "TABLE_NAME";
            // For OracleDataAccessProvider the table name is upper-cased before it goes into the
            // WHERE literal, and a different view is read whose length column is DATA_LENGTH.
            if (connection.D().IK() is OracleDataAccessProvider)
            {
                tableName = tableName.ToUpper();
                schemaTable = "USER_TAB_COLS";
                lengthField = "DATA_LENGTH";
            }
            else if (connection.D().IK() is MySqlDialect)
            {
                // For MySqlDialect both the table reference and the filter column are lower-cased
                // before going through s().
                schemaTable = connection.D().s(schemaTable.ToLower());
                tableField = tableField.ToLower();
            }
            else
            {
                schemaTable = connection.D().s(schemaTable);
            }

            if (connection.D().IK() is SqliteCSharpProvider)
            {
                // EscapeLiteral doubles single quotes, so a table named ab'c is written as 'ab''c'
                // inside the literal.
                query.Append("PRAGMA table_info('").Append(EscapeLiteral(tableName)).Append("')");
                nameField = "NAME";
                typeField = "TYPE";
            }
            else
            {
                // Produces SELECT * FROM <schema table> WHERE <table column> = '<escaped name>',
                // with the filter column passed through s().
                query.Append("SELECT * FROM ").Append(schemaTable).Append(" WHERE ").Append(connection.D().s(tableField)).
                    Append(" = '").Append(EscapeLiteral(tableName)).Append("'");
            }

            // opened records whether this method itself called M(), so G() in the finally block
            // runs only in that case.
            opened = false;
            schemaReader = null;
            try
            {
                if (connection.D().C())
                {
                    connection.M();
                    opened = true;
                }

                // Runs with an empty parameter list; the table name is already embedded as an
                // escaped literal.
                schemaReader = connection.r(query.ToString(), System.Data.CommandBehavior.SingleResult, new ResultList<QueryParameter>());
                while (schemaReader.Read())
                {
                    // Any returned row counts as finding the schema, even a row that the
                    // MySqlDialect filter below drops.
                    schemaFound = true;
                    name = (string) schemaReader[nameField];
                    columnName = name;
                    // The length is used only when it is present and, if it is a long, lies in
                    // 1..int.MaxValue; values of other types are parsed from their text. For
                    // example 50 gives 50, while DBNull, a long of 0 or 3000000000, and text that
                    // fails to parse all give 2147483647, which the truncation check treats as no
                    // limit.
                    if (!(connection.D().IK() is SqliteCSharpProvider) && schemaReader[lengthField] != System.DBNull.Value &&
                        schemaReader[lengthField] != null && (!(schemaReader[lengthField] is long) ||
                        (long) schemaReader[lengthField] <= 2147483647L && (long) schemaReader[lengthField] > 0L))
                    {
                        maxLength = int.TryParse(schemaReader[lengthField].ToString(), out parsed) ? parsed : -1;
                        // A parse failure leaves -1, and a stored -1 also ends up here; both
                        // become int.MaxValue.
                        if (maxLength == -1)
                        {
                            maxLength = 2147483647;
                        }
                    }
                    else
                    {
                        maxLength = 2147483647;
                    }

                    // For MySqlDialect, rows whose table_schema is information_schema are read but
                    // not added, so same-named tables in that schema don't add columns.
                    include = !(connection.D().IK() is MySqlDialect) || !schemaReader["table_schema"].ToString().ToLower().Equals("information_schema");
                    typeName = (string) schemaReader[typeField];
                    dbType = ParseDbType(connection, typeName);
                    // On this path and the SqlServerDialect path the type code is the DbType's
                    // integer value, and that number is what IsTextType later tests.
                    column = new ColumnInfo(name, (int) dbType, maxLength, null);
                    column.SetDbType(dbType);
                    if (include)
                    {
                        columns.Add(column);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The error is kept rather than thrown so the row-set fallback can still run;
                // columns added before the failure stay in the list.
                error = ex;
            }
            finally
            {
                // Failures while closing the reader or calling G() are swallowed; only the query
                // error captured above is reported.
                try
                {
                    if (schemaReader != null)
                    {
                        schemaReader.Close();
                    }

                    if (opened)
                    {
                        connection.G();
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        // Decided before a connection may be created below: true only when the caller passed no
        // DbConnection, and only then is it closed in the finally block.
        ownsConnection = dbConnection == null;
        if (connection != null && connection.D().IK() is SqlServerDialect)
        {
            if (dbConnection == null)
            {
                // The new connection's string is D().I() with a single space appended.
                dbConnection = DatabaseProvider.FromName(connection.D().E()).CreateConnection2(connection.D().I() + " ");
            }

            // Opening happens outside the try, so a failure here propagates directly instead of
            // going through the MetadataException path; a caller-supplied connection opened here
            // is not closed afterwards.
            if (dbConnection.State == System.Data.ConnectionState.Closed)
            {
                dbConnection.Open();
            }

            try
            {
                // The restriction array is catalog, schema, table and column, so only the table
                // name filters; same-named tables in several schemas all contribute their columns.
                schema = dbConnection.GetSchema("Columns", new string[]{null, null, tableName, null});
                // The rows are re-sorted by ORDINAL_POSITION through the default view and copied
                // back into a table, so columns follow their declared order.
                schema.DefaultView.Sort = "ORDINAL_POSITION ASC";
                schema = schema.DefaultView.ToTable();
                foreach (System.Data.DataRow row in schema.Rows)
                {
                    schemaFound = true;
                    name = row["COLUMN_NAME"].ToString();
                    columnName = name;
                    length = row["CHARACTER_MAXIMUM_LENGTH"];
                    // Same clamp as the catalog path: DBNull, null, non-positive or above
                    // int.MaxValue becomes int.MaxValue. The value is unboxed as long, so a boxed
                    // value of any other type throws and is recorded as the error.
                    if (length == System.DBNull.Value || length == null || (long) length <= 0L || (long) length > 2147483647L)
                    {
                        length = 2147483647;
                    }

                    // Turns both branches into an int: the long read from the row or the int
                    // literal set above.
                    length = System.Convert.ToInt32(length);
                    // DATA_TYPE is parsed as an integer and mapped through MapDbType for both the
                    // stored type code and the DbType.
                    column = new ColumnInfo(name, MapDbTypeCode(int.Parse(row["DATA_TYPE"].ToString())), (int) length, null);
                    column.SetDbType(MapDbType(int.Parse(row["DATA_TYPE"].ToString())));
                    columns.Add(column);
                }
            }
            catch (System.Exception ex)
            {
                error = ex;
            }
            finally
            {
                if (ownsConnection && dbConnection != null)
                {
                    dbConnection.Close();
                }
            }
        }

        // Fallback when neither catalog path saw a row and a row set exists; a successful read
        // discards any earlier error.
        if (!schemaFound && rowSet != null)
        {
            try
            {
                LoadFromRowSet();
                error = null;
            }
            catch (System.Exception ex)
            {
                error = ex;
            }
        }

        if (error != null)
        {
            // The column name is added only when one was read, to show where reading stopped.
            if (columnName != null && !columnName.Equals(""))
            {
                message = MetadataHelper.Hm("Failed to read schema for table: [{0}]. Source column: [{1}]. Details: {2}",
                    new string[]{tableName, columnName, MetadataHelper.QN(error)});
            }
            else
            {
                message = MetadataHelper.Hm("Failed to read schema for table: [{0}]. Details: {1}", new string[]{tableName, MetadataHelper.QN(error)});
            }

            // Every schema failure, whichever path raised it, surfaces as this MetadataException
            // with code "500".
            throw new MetadataException("500", message);
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal: ab'c becomes
    /// ab''c, and null stays null. SyncStatusStore uses it too.
    /// </summary>
    internal static string EscapeLiteral(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Returns the list object itself; the next PopulateFrom clears and refills the same list.
    /// </summary>
    public ResultList<ResultRow> GetResults()
    {
        ResultList<ResultRow> rows = results;
        return rows;
    }

    /// <summary>
    /// Same as PopulateFrom with no reader, so the values come from the row set.
    /// </summary>
    public void Populate(IRowSet source)
    {
        PopulateFrom(source, null);
    }

    /// <summary>
    /// Copies the current row of source, or of dataReader when source is null, into the columns and
    /// rebuilds results. Nothing happens when both are missing or the reader is closed, and source
    /// wins when both are given. Text longer than the column's limit is either cut or only warned
    /// about, depending on truncateOversized.
    /// </summary>
    public void PopulateFrom(IRowSet source, System.Data.IDataReader dataReader)
    {
        int count;
        System.Data.DbType dbType;
        int index;
        ColumnInfo column;
        int position;
        string sourceName;
        object value, cellValue;
        if (source != null || dataReader != null && !dataReader.IsClosed)
        {
            results.Clear();
            // count is the source's field count; it bounds the map build and the copy loop below.
            count = source != null ? ColumnHelper.GetColumnCount(source) : GetFieldCount(dataReader);
            dbType = System.Data.DbType.String;
            // The map comes from the first source's field names only; later calls whose fields are
            // in a different order reuse it unchanged.
            if (this.columnMap == null)
            {
                this.columnMap = new int[count];
                index = 0;
                // For each column, the first source field with the same name (ignoring case) gets
                // that column's index. Reader names use 1-based ordinals through GetColumnName.
                // For example, columns [Id, Name] and source fields [name, id] give columnMap [1,
                // 0].
                Cursor<ColumnInfo> cursor = columns.B();
                try
                {
                    while (cursor.MoveNext())
                    {
                        column = cursor.Current;
                        for (position = 0; position < count; position++)
                        {
                            sourceName = source == null ? GetColumnName(dataReader, position + 1) : source.GetColumns()[position].r();
                            if (column.GetName().ToLower().Equals(sourceName.ToLower()))
                            {
                                this.columnMap[position] = index;
                                break;
                            }
                        }

                        index++;
                    }
                }
                finally
                {
                    if (cursor != null)
                    {
                        ((System.IDisposable) cursor).Dispose();
                    }
                }
            }

            // Walks the source positions in order, putting the value at position i into column
            // columnMap[i]; it stops once the map is longer than the current source's field count.
            for (position = 0; position < this.columnMap.Length; position++)
            {
                column = columns.Ru(this.columnMap[position]);
                dbType = column.GetDbType();
                if (position >= count)
                {
                    break;
                }

                // value starts as an empty string and is replaced only on the row-set path; the
                // reader path reads its own value below.
                value = "";
                if (source != null)
                {
                    // If GetValue throws, both the value and the DbType come from ColumnHelper
                    // instead; a DateTimeValue result is passed through Wr() first.
                    try
                    {
                        value = source.GetValue(position);
                        if (value is DateTimeValue)
                        {
                            value = ((DateTimeValue) value).Wr();
                        }
                    }
                    catch (System.Exception)
                    {
                        value = ColumnHelper.GetValue(source, position);
                        dbType = ColumnHelper.GetDbType(source, position);
                    }
                }

                // Reader values are read by 1-based ordinal through ReadValue, which subtracts
                // one.
                cellValue = source != null ? value : ReadValue(dataReader, position + 1);
                // When o().Z() is true, DateTime values go through the dialect's Le() together
                // with the column's DbType, or with ColumnHelper's DbType if the row-set read
                // failed.
                if (connection.o().Z() && cellValue != null && cellValue is System.DateTime)
                {
                    cellValue = connection.D().IK().Le(cellValue, dbType);
                }

                column.SetValue(cellValue);
                // Only the six text type codes are checked, using the value's string length; a
                // limit of int.MaxValue means this never fires.
                if (IsTextType(column.GetTypeCode()) && column.GetValue() != null && column.GetValue().ToString().Length > column.GetMaxLength())
                {
                    // When truncating, only the first cut per column name is logged, tracked
                    // through truncatedColumns.
                    if (truncateOversized)
                    {
                        column.SetValue(column.GetValue().ToString().Substring(0, column.GetMaxLength()));
                        if (!truncatedColumns.ContainsKey(column.GetName()))
                        {
                            connection.T(
                                "Warning: The size of data for the column '" + column.GetName() + "' with size '" +
                                column.GetValue().ToString().Length + "' is too large for this column and will be truncated.'",
                                3);
                            truncatedColumns.Set(column.GetName(), column.GetValue().ToString().Length);
                        }
                    }
                    else
                    {
                        // Without truncation the value is kept whole and the warning is logged for
                        // every oversized value.
                        connection.T(
                            "Warning: The size of data for the column '" + column.GetName() + "' with size '" +
                            column.GetValue().ToString().Length + "' is too large for this column and may be truncated.'",
                            3);
                    }
                }

                // Results follow source-field order; each entry carries the column's DbType and
                // its final value.
                results.Add(new ResultRow(column.GetDbType(), column.GetValue()));
            }
        }
    }

    /// <summary>
    /// True for the six listed type codes only, compared as plain numbers against
    /// ColumnInfo.GetTypeCode().
    /// </summary>
    private bool IsTextType(int typeCode)
    {
        bool isText;
        switch (typeCode)
        {
        case 12:
        case 16:
        case -9:
        case -16:
        case -1:
        case -15:
            isText = true;
            break;
        default:
            isText = false;
            break;
        }

        bool result = isText;
        return result;
    }

    /// <summary>
    /// Builds the columns from the row set's own column descriptions, turning a non-positive length
    /// into int.MaxValue. SetDbType is never called for these columns, so their DbType stays the
    /// enum default. An empty column array is treated as a missing table and throws.
    /// </summary>
    private void LoadFromRowSet()
    {
        global::QueryEngine.ColumnInfo[] sourceColumns = rowSet.GetColumns();
        schemaFound = sourceColumns.Length > 0;
        int index, maxLength;
        ColumnInfo column;
        if (schemaFound)
        {
            for (index = 0; index < sourceColumns.Length; index++)
            {
                maxLength = sourceColumns[index].D();
                if (maxLength <= 0)
                {
                    maxLength = 2147483647;
                }

                column = new ColumnInfo(sourceColumns[index].x(), sourceColumns[index].o(), maxLength, null);
                columns.Add(column);
            }
        }
        else
        {
            throw new MetadataException("500", "Unable to find table: [" + tableName + "].");
        }
    }

    /// <summary>
    /// Runs sql on an already open connection and hands back the reader, which the caller must
    /// close.
    /// </summary>
    public static System.Data.Common.DbDataReader ExecuteReader(System.Data.Common.DbConnection connection, string sql)
    {
        System.Data.Common.DbCommand command = connection.CreateCommand();
        command.CommandText = sql;
        System.Data.Common.DbDataReader dataReader = command.ExecuteReader();
        return dataReader;
    }

    /// <summary>
    /// -1 asks GetValues for every value.
    /// </summary>
    public object[] GetAllValues()
    {
        object[] values = GetValues(-1);
        return values;
    }

    /// <summary>
    /// Returns the current column values: in source-field order through columnMap once it exists,
    /// otherwise in column order. A count of -1 means all values; a positive count sizes the array
    /// and stops filling at that many, leaving any extra slots null. Returns null when columns is
    /// null.
    /// </summary>
    public object[] GetValues(int count)
    {
        object[] values;
        int index;
        object[] result;
        if (columns == null)
        {
            result = null;
        }
        else
        {
            // This first array is replaced when a map exists, because the map's length can differ
            // from the column count.
            values = new object[count == -1 ? columns.h() : count];
            index = 0;
            if (this.columnMap != null)
            {
                values = new object[count == -1 ? this.columnMap.Length : count];
                foreach (int mapped in this.columnMap)
                {
                    if (count != -1 && index >= count)
                    {
                        break;
                    }

                    values[index++] = columns.Ru(mapped).GetValue();
                }
            }
            else
            {
                Cursor<ColumnInfo> cursor = columns.B();
                try
                {
                    while (cursor.MoveNext())
                    {
                        values[index++] = cursor.Current.GetValue();
                        if (!(count == -1 || index < count))
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    if (cursor != null)
                    {
                        ((System.IDisposable) cursor).Dispose();
                    }
                }
            }

            result = values;
        }

        return result;
    }

    /// <summary>
    /// Integer form of MapDbType's result, stored as ColumnInfo's type code on the SqlServerDialect
    /// path.
    /// </summary>
    public int MapDbTypeCode(int code)
    {
        int result = (int) MapDbType(code);
        return result;
    }

    /// <summary>
    /// Maps integer DATA_TYPE codes from GetSchema to DbType; any code not listed falls through to
    /// DbType.String. For example, 20 gives Int64, 7 gives Date and 999 gives String.
    /// </summary>
    public System.Data.DbType MapDbType(int code)
    {
        System.Data.DbType type = System.Data.DbType.String;
        System.Data.DbType result;
        switch (code)
        {
        case 129:
        case 130:
        case 200:
        case 201:
        case 202:
        case 203:
            type = System.Data.DbType.String;
            break;
        case 2:
        case 3:
            type = System.Data.DbType.Int32;
            break;
        case 20:
            type = System.Data.DbType.Int64;
            break;
        case 4:
        case 5:
            type = System.Data.DbType.Double;
            break;
        case 6:
            type = System.Data.DbType.Currency;
            break;
        case 7:
            type = System.Data.DbType.Date;
            break;
        case 135:
            type = System.Data.DbType.DateTime;
            break;
        case 11:
            type = System.Data.DbType.Boolean;
            break;
        case 14:
        case 131:
            type = System.Data.DbType.Decimal;
            break;
        case 204:
        case 205:
            type = System.Data.DbType.Binary;
            break;
        case 17:
            type = System.Data.DbType.Byte;
            break;
        }

        result = type;
        return result;
    }

    /// <summary>
    /// Takes a 1-based ordinal and converts it for the reader's 0-based indexer, so ordinal 1 reads
    /// field 0.
    /// </summary>
    public static object ReadValue(System.Data.IDataReader dataReader, int ordinal)
    {
        ordinal--;
        object value = dataReader[ordinal];
        return value;
    }

    /// <summary>
    /// Takes a 1-based ordinal, like ReadValue.
    /// </summary>
    public static string GetColumnName(System.Data.IDataReader dataReader, int ordinal)
    {
        ordinal--;
        // This takes the name of the reader's field at that position.
        string name = dataReader.GetName(ordinal);
        return name;
    }

    public static int GetFieldCount(System.Data.IDataReader dataReader)
    {
        int count = dataReader.FieldCount;
        return count;
    }

    /// <summary>
    /// Maps a catalog type name to a DbType: the name is lower-cased, cut at its first parenthesis,
    /// then compared exactly. For example, VARCHAR(50) becomes varchar and gives String, and
    /// decimal(10,2) gives Decimal. Unlisted names such as char or nchar give DbType.Object.
    /// </summary>
    public static System.Data.DbType ParseDbType(DatabaseConnection connection, string typeName)
    {
        string name = typeName.ToLower();
        bool isOracle = connection != null && connection.D().IK() is OracleDataAccessProvider;
        System.Data.DbType fallback, result;
        if (name.Contains("("))
        {
            name = name.Substring(0, name.IndexOf("("));
        }

        fallback = System.Data.DbType.Object;
        if (name.Equals("int16") || name.Equals("tinyint") || name.Equals("smallint"))
        {
            result = System.Data.DbType.Int16;
        }
        else if (name.Equals("int32") || name.Equals("mediumint") || name.Equals("int") || (!isOracle && name.Equals("timestamp")) ||
            name.Equals("number"))
        {
            // timestamp maps here except for OracleDataAccessProvider, where it becomes DateTime
            // below; number with any precision, such as number(10,2), also maps to Int32.
            result = System.Data.DbType.Int32;
        }
        else if (name.Equals("int64") || name.Equals("bigint"))
        {
            result = System.Data.DbType.Int64;
        }
        else if (name.Equals("uint16"))
        {
            result = System.Data.DbType.UInt16;
        }
        else if (name.Equals("uint32"))
        {
            result = System.Data.DbType.UInt32;
        }
        else if (name.Equals("uint64"))
        {
            result = System.Data.DbType.UInt64;
        }
        else if (name.Equals("single"))
        {
            result = System.Data.DbType.Single;
        }
        else if (name.Equals("double") || name.Equals("float"))
        {
            result = System.Data.DbType.Double;
        }
        else if (name.Equals("decimal"))
        {
            result = System.Data.DbType.Decimal;
        }
        else if (name.Equals("datetime") || name.Equals("date") || name.Equals("smalldatetime") || (isOracle && name.Equals("timestamp")))
        {
            result = System.Data.DbType.DateTime;
        }
        else if (name.Equals("datetime2"))
        {
            result = System.Data.DbType.DateTime2;
        }
        else if (name.Equals("time"))
        {
            result = System.Data.DbType.Time;
        }
        else if (name.Equals("boolean") || name.Equals("bit"))
        {
            result = System.Data.DbType.Boolean;
        }
        else if (name.Equals("nvarchar") || name.Equals("tinytext") || name.Equals("text") || name.Equals("longtext") ||
            name.Equals("mediumtext") || name.Equals("ntext") || name.Equals("character varying") || name.Equals("varchar2") ||
            name.Equals("varchar") || name.Equals("clob"))
        {
            result = System.Data.DbType.String;
        }
        else if (name.Equals("binary") || name.Equals("varbinary") || name.Equals("image"))
        {
            result = System.Data.DbType.Binary;
        }
        else if (name.Equals("currency"))
        {
            result = System.Data.DbType.Currency;
        }
        else if (name.Equals("guid"))
        {
            result = System.Data.DbType.Guid;
        }
        else if (name.Equals("xml"))
        {
            result = System.Data.DbType.Xml;
        }
        else
        {
            result = fallback;
        }

        return result;
    }

    /// <summary>
    /// Describes one column plus the current row's value for it; name, type code and max length are
    /// fixed at construction, while the DbType and value are set afterwards.
    /// </summary>
    public sealed class ColumnInfo
    {
        private string name;

        private int typeCode;

        private int maxLength;

        private object value;

        private System.Data.DbType dbType;

        public System.Data.DbType GetDbType()
        {
            System.Data.DbType result = dbType;
            return result;
        }

        public void SetDbType(System.Data.DbType type)
        {
            dbType = type;
        }

        public string GetName()
        {
            string result = name;
            return result;
        }

        public int GetTypeCode()
        {
            int result = typeCode;
            return result;
        }

        public int GetMaxLength()
        {
            int result = maxLength;
            return result;
        }

        public object GetValue()
        {
            object result = value;
            return result;
        }

        public void SetValue(object newValue)
        {
            value = newValue;
        }

        public ColumnInfo(string name, int typeCode, int maxLength, object value)
        {
            this.name = name;
            this.typeCode = typeCode;
            this.maxLength = maxLength;
            this.value = value;
        }
    }
}

/// <summary>
/// Keeps one row per table name in a status table on its own connection, holding the last
/// modification and run times, a status and an info text. The constructor sets up the connection
/// and table through EnsureOpen, and Save calls it again before writing.
/// </summary>
internal class SyncStatusStore
{
    private DatabaseProvider provider;

    private System.Data.Common.DbConnection connection;

    private string providerName;

    private string connectionString;

    /// <summary>
    /// Parameter pattern taken from the provider; FormatParameterName combines it with names such
    /// as p1.
    /// </summary>
    private string parameterFormat;

    /// <summary>
    /// Set only from the connection's state right after opening; once true, EnsureOpen returns at
    /// once without any further checks.
    /// </summary>
    private bool isOpen;

    /// <summary>
    /// Empty until EnsureOpen replaces it; EnsureOpen also replaces the column names below with
    /// their metadata-set forms.
    /// </summary>
    private String statusTable = "";

    private String tableNameColumn = "TableName";

    private String lastModTimeColumn = "LastModTime";

    private String lastRunTimeColumn = "LastRunTime";

    private String statusColumn = "Status";

    private String infoColumn = "Info";

    /// <summary>
    /// Opens the connection and makes sure the status table exists during construction, so a bad
    /// provider or connection string fails here.
    /// </summary>
    public SyncStatusStore(string providerName, string connectionString)
    {
        this.providerName = providerName;
        this.connectionString = connectionString;
        isOpen = false;
        EnsureOpen();
    }

    /// <summary>
    /// Resolves the provider from its name, falling back to a generic provider that carries that
    /// name, and opens a connection. It then sets the parameter format and the identifier names and
    /// makes sure the table exists. If the connection opens but its state isn't Open, isOpen stays
    /// false and the whole sequence runs again on the next call.
    /// </summary>
    private bool EnsureOpen()
    {
        bool result;
        if (isOpen)
        {
            result = true;
        }
        else
        {
            if (!MetadataHelper.Hs(providerName))
            {
                provider = DatabaseProvider.FromName(providerName);
                if (provider == null)
                {
                    provider = DatabaseProvider.FromKind(ProviderKind.Generic);
                    provider.SetProviderName(providerName);
                }
            }

            if (provider != null && !MetadataHelper.Hs(connectionString))
            {
                try
                {
                    // First tries the connection string with Pooling set to False through
                    // ResolveSetting; if that throws, the original string is used as given.
                    this.connection = provider.CreateConnection2(ResolveSetting(connectionString, "Pooling", "False"));
                }
                catch (System.Exception)
                {
                    this.connection = provider.CreateConnection2(connectionString);
                }

                this.connection.Open();
                isOpen = this.connection.State == System.Data.ConnectionState.Open;
            }

            // Reached with no connection when Hs reported the provider name or the connection
            // string as unusable.
            if (this.connection == null || provider == null)
            {
                throw new System.Exception(
                    "Couldn't create a cache connection, please make sure you have set the cache settings properly.");
            }

            this.parameterFormat = provider.GetParameterPrefix();
            // The table name is the fixed EVDEFEN_SYNC_STATUS, and it and every column name pass
            // through GetMetadataSet().l() before going into SQL.
            statusTable = provider.GetMetadataSet().l("EVDEFEN_SYNC_STATUS");
            tableNameColumn = provider.GetMetadataSet().l(tableNameColumn);
            lastModTimeColumn = provider.GetMetadataSet().l(lastModTimeColumn);
            lastRunTimeColumn = provider.GetMetadataSet().l(lastRunTimeColumn);
            statusColumn = provider.GetMetadataSet().l(statusColumn);
            infoColumn = provider.GetMetadataSet().l(infoColumn);
            result = EnsureStatusTable();
        }

        return result;
    }

    /// <summary>
    /// Probes the table with a query whose WHERE 0=1 returns no rows: if the command runs, the
    /// table counts as existing, and any exception counts as absent.
    /// </summary>
    private bool TableExists(string table)
    {
        string sql;
        bool exists;
        System.Data.Common.DbDataReader dataReader;
        System.Data.Common.DbCommand command;
        bool result;
        if (this.connection == null || provider == null)
        {
            result = false;
        }
        else
        {
            table = provider.GetMetadataSet().l(table);
            sql = "SELECT * FROM " + table + " WHERE 0=1";
            dataReader = null;
            try
            {
                command = this.connection.CreateCommand();
                command.CommandText = sql;
                dataReader = command.ExecuteReader();
                exists = true;
            }
            catch (System.Exception)
            {
                exists = false;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }

            result = exists;
        }

        return result;
    }

    /// <summary>
    /// Creates the table only when the probe says it is missing. In the template, slots {0} to {3}
    /// line up with the four type names and {4} to {8} with the five column names in the array, so
    /// the table name column is the 250-length varchar and the key, and Info uses the max text
    /// type.
    /// </summary>
    private bool EnsureStatusTable()
    {
        String sql;
        bool result;
        if (this.connection == null || provider == null)
        {
            result = false;
        }
        else if (!TableExists("EVDEFEN_SYNC_STATUS"))
        {
            sql = "CREATE TABLE " + statusTable + " ({4} {0}, {5} {1}, {6} {1}, {7} {2}, {8} {3}, PRIMARY KEY ({4}))";
            sql = MetadataHelper.Hm(sql, new string[]{
                provider.GetVarCharTypeName(250),
                provider.GetDateTimeTypeName(),
                provider.GetVarCharTypeName(1),
                provider.GetMaxTextTypeName(),
                tableNameColumn,
                lastModTimeColumn,
                lastRunTimeColumn,
                statusColumn,
                infoColumn
            });
            result = ExecuteNonQuery(sql, new ResultList<ParameterEntry>());
        }
        else
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Binds parameters by position as p1, p2 and so on in list order, so the SQL's placeholders
    /// must follow the same order. A null value is bound as DBNull, and a DateTimeValue is replaced
    /// in the list itself by its Wr() result before binding. Any failure is rethrown as a plain
    /// Exception carrying the SQL text and the inner message.
    /// </summary>
    private bool ExecuteNonQuery(string sql, ResultList<ParameterEntry> parameters)
    {
        System.Data.Common.DbCommand command;
        int index;
        System.Data.Common.DbParameter parameter;
        bool result;
        try
        {
            command = this.connection.CreateCommand();
            command.CommandText = sql;
            for (index = 0; index < parameters.Count; index++)
            {
                parameter = command.CreateParameter();
                parameter.ParameterName = FormatParameterName("p" + (index + 1));
                if (parameters[index].value is DateTimeValue)
                {
                    parameters[index].value = (parameters[index].value as DateTimeValue).Wr();
                }

                parameter.Value = parameters[index].value == null ? System.DBNull.Value : parameters[index].value;
                ParameterBinder.a(provider, parameter);
                command.Parameters.Add(parameter);
            }

            command.ExecuteNonQuery();
            result = true;
        }
        catch (System.Exception ex)
        {
            throw new System.Exception("Query: [" + sql + "] failed. Details: " + ex.Message);
        }

        return result;
    }

    /// <summary>
    /// When Hs(tableName) is false, only that table's row is deleted, with the name inlined as an
    /// escaped literal; otherwise every row in the status table is deleted.
    /// </summary>
    public bool DeleteEntry(string tableName)
    {
        string sql;
        bool result;
        if (!MetadataHelper.Hs(tableName))
        {
            sql = "DELETE FROM " + statusTable + " WHERE " + tableNameColumn + " = '" + TableSchema.EscapeLiteral(tableName) + "'";
        }
        else
        {
            sql = "DELETE FROM " + statusTable;
        }

        result = ExecuteNonQuery(sql, new ResultList<ParameterEntry>());
        return result;
    }

    private void AppendAssignment(SqlBuilder builder, ResultList<ParameterEntry> parameters, string column, object value)
    {
        AppendAssignment(builder, parameters, column, value, false);
    }

    /// <summary>
    /// Null values are skipped, so an update never sets a column to NULL. Otherwise the entry is
    /// added first and the placeholder is named from parameters.h(), which must stay in step with
    /// ExecuteNonQuery's positional p1, p2 numbering. A comma is written first only when
    /// builder.B() is positive and noSeparator is false.
    /// </summary>
    private void AppendAssignment(SqlBuilder builder, ResultList<ParameterEntry> parameters, string column, object value, bool noSeparator)
    {
        if (value != null)
        {
            if (builder.B() > 0 && !noSeparator)
            {
                builder.eW(",");
            }

            parameters.Add(new ParameterEntry(column, value));
            builder.eW(column).eW("=").eW(FormatParameterName("p" + parameters.h()));
        }
    }

    /// <summary>
    /// Inserts when GetEntry finds no row for the table, otherwise updates only the fields that are
    /// not null. The statement is built either way but runs only when hasData holds: Hs accepts the
    /// table name and at least one time is set or Hs accepts status or info. For example, an
    /// existing entry with status R, info null and no times gives UPDATE ... SET Status=p1 WHERE
    /// TableName=p2 in the provider's parameter form.
    /// </summary>
    public bool Save(SyncEntry entry)
    {
        string sql;
        bool hasData;
        ResultList<ParameterEntry> parameters;
        String placeholders, insert;
        SqlBuilder update;
        bool result;
        if (!EnsureOpen())
        {
            result = false;
        }
        else
        {
            sql = "";
            hasData = (entry.lastModTime != null || entry.lastRunTime != null || !MetadataHelper.Hs(entry.status) || !MetadataHelper.Hs(entry.info)) &&
                !MetadataHelper.Hs(entry.tableName);
            parameters = new ResultList<ParameterEntry>();
            if (GetEntry(entry.tableName) == null)
            {
                // The insert always binds all five values as p1 to p5 in column order; nulls are
                // stored as DBNull by ExecuteNonQuery.
                placeholders = FormatParameterName("p1") + "," + FormatParameterName("p2") + "," + FormatParameterName("p3") + "," +
                    FormatParameterName("p4") + "," + FormatParameterName("p5");
                insert = "INSERT INTO " + statusTable + " (" + tableNameColumn + ", " + lastModTimeColumn + ", " + lastRunTimeColumn + ", " +
                    statusColumn + ", " + infoColumn + ") VALUES (" + placeholders + ")";
                parameters.Add(new ParameterEntry(tableNameColumn, entry.tableName));
                parameters.Add(new ParameterEntry(lastModTimeColumn, entry.lastModTime));
                parameters.Add(new ParameterEntry(lastRunTimeColumn, entry.lastRunTime));
                parameters.Add(new ParameterEntry(statusColumn, entry.status));
                parameters.Add(new ParameterEntry(infoColumn, entry.info));
                sql = insert;
            }
            else
            {
                update = new SqlBuilder();
                AppendAssignment(update, parameters, lastModTimeColumn, entry.lastModTime);
                AppendAssignment(update, parameters, lastRunTimeColumn, entry.lastRunTime);
                AppendAssignment(update, parameters, statusColumn, entry.status);
                AppendAssignment(update, parameters, infoColumn, entry.info);
                update.eW(" WHERE ");
                // The table-name assignment comes after the WHERE, so its parameter is always
                // numbered last, matching its position in the list.
                AppendAssignment(update, parameters, tableNameColumn, entry.tableName, true);
                update.a(0, "UPDATE " + statusTable + " SET ");
                sql = update.ToString();
            }

            result = hasData && ExecuteNonQuery(sql, parameters);
        }

        return result;
    }

    public string FormatParameterName(string name)
    {
        string format = parameterFormat;
        string result;
        result = MetadataHelper.Hm(format, new string[]{name});
        return result;
    }

    /// <summary>
    /// Returns the stored row for tableName, or null when there is none; only the first matching
    /// row is read. Query errors propagate to the caller, and the reader is closed either way.
    /// </summary>
    public SyncEntry GetEntry(string tableName)
    {
        SyncEntry entry = new SyncEntry();
        entry.tableName = tableName;
        string sql;
        System.Data.Common.DbDataReader dataReader;
        SyncEntry result;
        sql = "SELECT * FROM " + statusTable + " WHERE " + tableNameColumn + " ='" + TableSchema.EscapeLiteral(tableName) + "'";
        dataReader = null;
        try
        {
            dataReader = TableSchema.ExecuteReader(connection, sql);
            if (dataReader.Read())
            {
                entry = ReadEntry(dataReader);
            }
            else
            {
                entry = null;
            }
        }
        catch (System.Exception ex)
        {
            throw ex;
        }
        finally
        {
            if (dataReader != null)
            {
                dataReader.Close();
            }
        }

        result = entry;
        return result;
    }

    /// <summary>
    /// Looks up fixed column names, changed only by ReadField's case handling. Empty values become
    /// an empty string, or default(DateTime) for the times, which are still wrapped, so no field of
    /// a read entry is null.
    /// </summary>
    private SyncEntry ReadEntry(System.Data.Common.DbDataReader dataReader)
    {
        SyncEntry entry = new SyncEntry();
        string info = (string) ReadField(dataReader, "Info", false);
        string status = (string) ReadField(dataReader, "Status", false);
        System.DateTime lastRunTime = (System.DateTime) ReadField(dataReader, "LastRunTime", true);
        System.DateTime lastModTime = (System.DateTime) ReadField(dataReader, "LastModTime", true);
        string tableName = (string) ReadField(dataReader, "TableName", false);
        entry.info = info;
        entry.status = status;
        entry.lastRunTime = new DateTimeValue(lastRunTime);
        entry.lastModTime = new DateTimeValue(lastModTime);
        entry.tableName = tableName;
        SyncEntry result = entry;
        return result;
    }

    /// <summary>
    /// Returns false only when closing throws; having no connection counts as success.
    /// </summary>
    public bool Close()
    {
        bool result = true;
        if (connection != null)
        {
            try
            {
                connection.Close();
            }
            catch (System.Exception)
            {
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Upper- or lower-cases the column name according to the provider's JA() and Jt() flags; when
    /// both are set, lower case wins because it runs second. A null value or one whose text is
    /// empty, DBNull included, gives an empty string, or default(DateTime) when isDate is set.
    /// </summary>
    private object ReadField(System.Data.Common.DbDataReader dataReader, string name, bool isDate)
    {
        object value = null;
        object result;
        if (provider.JA())
        {
            name = name.ToUpper();
        }

        if (provider.Jt())
        {
            name = name.ToLower();
        }

        if (dataReader[name] != null && !dataReader[name].ToString().Equals(""))
        {
            value = dataReader[name];
        }
        else
        {
            value = "";
            if (isDate)
            {
                value = default(System.DateTime);
            }
        }

        result = value;
        return result;
    }

    /// <summary>
    /// Rebuilds a connection string from the parsed options, replacing the value of key (matched
    /// ignoring case) with value; a null or empty value drops that key. A key that isn't already
    /// among the options is never added. With a non-null prefix the output is
    /// prefix?name=value&amp;name=value; otherwise each pair goes to ConnectionStringBuilder, with
    /// its value passed through i() using a pattern for leading and trailing quotes.
    /// </summary>
    public static string BuildQueryString(ColumnOptions options, string prefix, string key, string value)
    {
        bool asQuery = !(prefix == null);
        SqlBuilder query = new SqlBuilder(asQuery ? prefix : "");
        ConnectionStringBuilder builder = new ConnectionStringBuilder();
        ConnectionStringEntries entries = options.y();
        bool first = true;
        while (entries.cS())
        {
            string name = entries.cY().ToString();
            string entryValue = name.ToLower().Equals(key.ToLower()) ? value : (string) options.a(name);
            bool skip = name.ToLower().Equals(key.ToLower()) && (value == null || value.Equals(""));
            if (!skip)
            {
                if (asQuery)
                {
                    query.eW(first ? "?" : "&").eW(name).eW("=").eW(entryValue);
                    first = false;
                }
                else
                {
                    builder.AppendPair(name, MetadataHelper.i(entryValue, "^\"|\"$|^'|'$", ""));
                }
            }
        }

        string result = asQuery ? query.ToString() : builder.ToConnectionString();
        return result;
    }

    /// <summary>
    /// ParseConnection always leaves prefix[0] null, so this always takes the connection-string
    /// branch of BuildQueryString.
    /// </summary>
    public static string ResolveSetting(string connectionString, string key, string value)
    {
        string[] prefix = new string[1];
        ColumnOptions options = ParseConnection(connectionString, prefix);
        string result = BuildQueryString(options, prefix[0], key, value);
        return result;
    }

    /// <summary>
    /// prefix needs at least one slot; its first element is set to null.
    /// </summary>
    public static ColumnOptions ParseConnection(string connectionString, string[] prefix)
    {
        string found = null;
        ColumnOptions options = IntParser.x(connectionString);
        prefix[0] = found;
        ColumnOptions result = options;
        return result;
    }

    /// <summary>
    /// The name is kept alongside the value, but ExecuteNonQuery binds by list position, not by
    /// this name.
    /// </summary>
    internal sealed class ParameterEntry
    {
        public string name;

        public object value;

        public ParameterEntry(string name, object value)
        {
            this.name = name;
            this.value = value;
        }
    }

    /// <summary>
    /// The parameterless form uses empty strings for the table, status and info and null times;
    /// empty strings are not null, so the update path in Save still assigns status and info.
    /// </summary>
    public sealed class SyncEntry
    {
        public string tableName;

        public DateTimeValue lastModTime;

        public DateTimeValue lastRunTime;

        public string status;

        public string info;

        public SyncEntry()
            : this("", null, null, "", "")
        {
        }

        public SyncEntry(string tableName, DateTimeValue lastModTime, DateTimeValue lastRunTime, string status, string info)
        {
            this.tableName = tableName;
            this.lastModTime = lastModTime;
            this.lastRunTime = lastRunTime;
            this.status = status;
            this.info = info;
        }
    }
}

/// <summary>
/// Merges two argument arrays and hands the result to the subclass's Render.
/// </summary>
internal abstract class ArgumentMerger
{
    public abstract string Render(string[] arguments);

    /// <summary>
    /// Adds the first array, skipped when null or empty, then the second, which must not be null
    /// because its Length is read unchecked. The combined list goes through M(typeof(string))
    /// before Render, so [a, b] and [c] reach Render in the order a, b, c.
    /// </summary>
    public string Combine(string[] first, string[] second)
    {
        ResultList<string> combined = new ResultList<string>();
        string[] values;
        string result;
        if (first != null && first.Length > 0)
        {
            foreach (string item in first)
            {
                combined.Add(item);
            }
        }

        if (second.Length > 0)
        {
            foreach (string item in second)
            {
                combined.Add(item);
            }
        }

        values = combined.M(typeof (string));
        result = Render(values);
        return result;
    }
}
}
