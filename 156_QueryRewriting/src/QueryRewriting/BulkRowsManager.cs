/*
 * Creates, fills, reads, clears and drops helper tables for bulk row work. One of them is named
 * LastResultInfo, and its five fixed columns can be extended. Every operation first resolves the
 * name through ResolveTarget, which looks at a '#'-separated suffix to choose the storage: a new
 * cache database for CACHE, otherwise the transport's source. Storage that is a DialectReader (or
 * an IPlanBuilder for AppendRow) is handled through in-memory result tables. Other storage
 * receives generated CREATE, INSERT, DELETE, DROP or SELECT statements, whose request and results
 * are released in finally blocks. Readers from OpenReader, and requests from QueryTable, stay open
 * for the caller.
 */
using System;
using System.Collections;
using System.Text;

namespace QueryRewriting {
/// <summary>
///	BulkRows 情報へのアクセサ。
/// </summary>
internal class BulkRowsManager {
    /// <summary>
    ///	接続オブジェクトの参照。
    /// </summary>
    private Connection connection;
    /// <summary>
    ///	LastResultInfo テーブルスキーマの定義。
    /// </summary>
    public ResultList<ColumnInfo2> resultColumns;
    /// <summary>
    ///	Constructor.
    /// </summary>
    public BulkRowsManager(Connection connection) : base() {
        this.connection = connection;
    }
    //
    // LastResultInfo related methods.
    //

    /// <summary>
    ///	LastResultInfo テーブルの TableID.
    /// </summary>
    public static SelectQuery ResultsTableName = SelectQuery.StartBuilder("LastResultInfo").S();

    /// <summary>
    ///	LastResultInfo テーブルが持つべきカラム定義のリスト。
    /// </summary>
    public ResultList<ColumnInfo2> GetResultColumns() {
        // Built only on the first call and cached in resultColumns afterwards. The five fixed
        // columns come first, at positions 0 to 4. Extra columns follow from the connection's
        // secondary service when one exists, or otherwise from the LastResultColumns option.
        if (this.resultColumns == null) {
            this.resultColumns = new ResultList<ColumnInfo2>();
            this.resultColumns.Add(new ColumnInfo2(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
            this.resultColumns.Add(new ColumnInfo2(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
            this.resultColumns.Add(new ColumnInfo2(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
            this.resultColumns.Add(new ColumnInfo2(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
            this.resultColumns.Add(new ColumnInfo2(4, null, null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, null, null, null));
            // When a provider exists the option is never consulted, even if the provider returns
            // null and adds nothing.
            IColumnProvider provider = connection.GetSecondaryService();

            if (provider != null) {
                ColumnInfo2[] columns;
                columns = provider.GetColumns();
                if (columns != null) {
                    for (int index = 0; index < columns.Length; ++index) {
                        this.resultColumns.Add(columns[index]);
                    }
                }
            }
            else {
                object option;
                option = connection.GetRawOption(OptionKey.LastResultColumns);
                // The option may hold full column definitions or bare names. Each name becomes a
                // ColumnInfo2 built with the arguments 16 and 255. Any other option value adds no
                // columns.
                if (option is ColumnInfo2[]) {
                    ColumnInfo2[] columns;
                    columns = (ColumnInfo2[])option;
                    for (int index = 0; index < columns.Length; ++index) {
                        this.resultColumns.Add(columns[index]);
                    }
                }
                else if (option is string[]) {
                    string[] columnNames;
                    columnNames = (string[])option;
                    for (int index = 0; index < columnNames.Length; ++index) {
                        this.resultColumns.Add(new ColumnInfo2(columnNames[index], 16, 255));
                    }
                }
            }
        }
        return this.resultColumns;
    }

    /// <summary>
    ///	テーブルのストレージオブジェクトと名前を保持する。
    /// </summary>
    private sealed class TableTarget {
        /// <summary>
        ///	ストレージオブジェクト
        /// </summary>
        public readonly IQuerySource table;
        /// <summary>
        ///	アクセスキー
        /// </summary>
        public readonly SelectQuery name;
        /// <summary>
        ///	ID文字列
        /// </summary>
        public readonly string cacheKey;
        /// <summary>
        ///	構築
        /// </summary>
        public TableTarget(IQuerySource table, SelectQuery name, string cacheKey) {
            // cacheKey is the rendered resolved name, as computed in ResolveTarget.
            this.table = table;
            this.name = name;
            this.cacheKey = cacheKey;
        } // End:TableTarget
    } // End: private class TableTarget


    ///	スキーマ名文字列とストレージオブジェクトを取得する。
    private BulkRowsManager.TableTarget ResolveTarget(SelectQuery tableName) {
        // Only the text after the last '#' is treated as a suffix. A name without '#' keeps its
        // text and uses the default storage.
        string name;
        int separatorIndex;
        name = tableName.GetName();
        separatorIndex = name.LastIndexOf("#");


        IQuerySource source = null;
        // A TEMP match changes only the name. A CACHE match also creates a cache database, which
        // becomes the storage for this call.
        if (separatorIndex > -1) {
            var suffix = StringHelper.N(name, separatorIndex + 1);

            if (StringUtil2.um(suffix, "TEMP")) {
                name = StringHelper.Y(name, 0, separatorIndex);
            } else if (StringUtil2.uQ(suffix, "CACHE")) {
                source = this.connection.CreateCacheDatabase(false);
                name = StringHelper.Y(name, 0, separatorIndex);
            }
        }

        // No suffix, a TEMP suffix, or a suffix matching neither test all fall back to the source
        // from the connection's transport.
        if (source == null) {
            source = connection.GetTransport().D();
        }

        // The catalog and schema are taken from the original name, and only the table part comes
        // from the possibly shortened name.
        SelectQuery resolvedName = SelectQuery.StartQualified(tableName.GetCatalog(), tableName.GetSchema(), name).S();
        string cacheKey = resolvedName.Render();

        return new TableTarget(source, resolvedName, cacheKey);
    }

    /// <summary>
    /// 指定されたテーブルに行の内容を書き込む。
    /// </summary>
    private void WriteToPlan(BulkRowsManager.TableTarget target, ResultRow row) {

        // The cast assumes the storage implements IPlanBuilder; storage that does not makes it
        // throw InvalidCastException.
        IPlanBuilder planBuilder = (IPlanBuilder)target.table;
        ResultTable table = planBuilder.BuildPlan(target.name);
        // A missing table raises an error naming the resolved table.
        if (table == null) {
            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError, "The table [{0}] does not exist.", new object[] { target.name.GetName() });
        }

        // Two row shapes are handled the same way. Every key name is first passed to table.W. A
        // RowValues sized from table.k() is then filled at the index table.m() gives for each name
        // and added through table.F.
        if (row.xd()) {
            Hashtable propKeys;

            propKeys = row.xn();

            // The hashtable's values are the positions the row's values are read from, keyed by
            // column name.
            foreach (Object o in propKeys.Keys)
            {
                    table.W((string)o);
            }

            RowValues adaptToRowValue;

            adaptToRowValue = new RowValues(table.k());
            adaptToRowValue.R(table.k());

            foreach (Object o in propKeys.Keys) {
                string keyName;
                int columnIdx;
                string columnValue;
                keyName = (string)o;

                columnIdx = table.m(keyName);
                columnValue = row.Br((int)propKeys[o]);

                adaptToRowValue.W(columnIdx, columnValue);
            }
            table.F(adaptToRowValue);
        }
        else {
            string[] keyNames;
            keyNames = row.xj();
            for (int index = 0; index < keyNames.Length; ++index) {
                table.W(keyNames[index]);
            }

            RowValues adaptToRowValue;
            adaptToRowValue = new RowValues(table.k());
            adaptToRowValue.R(table.k());
            for (int index = 0; index < keyNames.Length; ++index) {
                int columnIdx;
                string columnValue;
                columnIdx = table.m(keyNames[index]);
                columnValue = row.Br(keyNames[index]);

                adaptToRowValue.W(columnIdx, columnValue);
            }
            table.F(adaptToRowValue);
        }
    }


    /// <summary>
    ///	LastResultInfo の既定カラムに指定されたカラムを加えた定義を取得する。
    /// </summary>
    public ColumnInfo2[] BuildResultColumns(ColumnInfo2[] takes) {
        // Rebuilds the same five fixed columns on every call, without the cache and without
        // provider or option columns. Columns from takes are appended after them; a null takes
        // adds none.
        ResultList<ColumnInfo2> columns;

        // Add Default Table columns.
        columns = new ResultList<ColumnInfo2>();
        columns.Add(new ColumnInfo2(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
        columns.Add(new ColumnInfo2(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
        columns.Add(new ColumnInfo2(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
        columns.Add(new ColumnInfo2(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
        columns.Add(new ColumnInfo2(4, null, null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, null, null, null));

        // Add Any Table columns.
        if (takes != null) {
            foreach (ColumnInfo2 takesCol in takes) {
                columns.Add(takesCol);
            }
        }

        return columns.Y(typeof(ColumnInfo2));
    }

    /// <summary>
    ///	指定された名前でテーブルを作成する。
    /// </summary>
    public void CreateTableWithColumns(SelectQuery tableName, ColumnInfo2[] takes) {
        connection.GetClientIdentity().Log(3, LogCategory.SqlBulk, "Create BulkRows table:" + tableName.Render(), new object[0]);
        // テーブル作成。

        BulkRowsManager.TableTarget target;
        AliasDeclaration createTableNode;
        ExpressionList<ColumnDefinition> columns;


        target = this.ResolveTarget(tableName);
        // An existing table is left as is, even if its columns differ from takes.
        if (TableChecker.H(target.table, target.name)) {
            // 何もしない(テーブルがあるときは作り直さない)。
        }
        else {
            createTableNode = new AliasDeclaration((ConnectionOptions)null);
            createTableNode.iM(target.name);

            columns = new ExpressionList<ColumnDefinition>();
            foreach (var t in takes) {
                ColumnDefinition column;
                column = new ColumnDefinition();
                column.D = t.J();
                column.g = NameNormalizer.N(t.m());
                column.M = string.Concat(t.l());
                column.I = string.Concat(t.U());
                columns.Add(column);
            }
            createTableNode.A(columns);
            string sql;
            ICommandText command;
            // The sql string built from the declaration is executed with no parameters. Failures
            // are logged at level 3 and rethrown, and results and request are released either way.
            sql = Printer.b().CU(createTableNode);
            command = ICommandText.J(sql);
            CacheRequest request;
            request = null;
            IItemCollection results;
            results = null;
            try {
                request = target.table.GetItem(new ConnectionSource(command, 1));
                results = target.table.GetItemOptions(
                    request,
                    /* takeParams */ null,
                    /* bulkRows */ 0);
            }
            catch (System.Exception x) {
                connection.GetClientIdentity().Log(3, LogCategory.SqlBulk, ExceptionText.c(x), new object[0]);
                throw;
            }
            finally {
                if (results != null) { results.ClearItems(); }
                if (request != null) { request.ReleaseNode(); }
            }
        }
    }
    /// <summary>
    ///	"LastResultInfo"テーブルを作成する。
    /// </summary>
    public void CreateResultsTable() {
        connection.GetClientIdentity().Log(3, LogCategory.SqlBulk, "Create BulkRows Results table.", new object[0]);
        // Uses the cached list, so extra columns from the provider or the option are part of the
        // created table.
        ResultList<ColumnInfo2> columns = this.GetResultColumns();
        this.CreateTableWithColumns(ResultsTableName, columns.Y(typeof(ColumnInfo2)));
    }

    /// <summary>
    ///	指定されたテーブルをドロップする。
    /// </summary>
    public void DropTable(SelectQuery tableName) {
        connection.GetClientIdentity().Log(3, LogCategory.SqlBulk, "Drop BulkRows table:" + tableName.Render(), new object[0]);
        BulkRowsManager.TableTarget target = this.ResolveTarget(tableName);

        // DialectReader storage is changed in place and does nothing when the table is absent.
        // Other storage runs DROP TABLE with the name in brackets, and its failures are logged and
        // rethrown.
        if (target.table is DialectReader) {
            DialectReader reader = (DialectReader)target.table;
            ResultTable table = reader.Cr(target.name);
            if (table != null) {
                reader.k(table);
            }
        }
        else {
            string sql = "DROP TABLE " + BulkRowsManager.QuoteName(target);
            IItemCollection results = null;
            CacheRequest request = null;
            try {
                request = target.table.GetItem(new ConnectionSource(ICommandText.J(sql), 1));
                results = target.table.GetItemOptions(request, /* params */ null, /* bulkRows */ 0);
            }
            catch (System.Exception x) {
                connection.GetClientIdentity().Log(3, LogCategory.SqlBulk, ExceptionText.c(x), new object[0]);
                throw;
            }
            finally {
                if (results != null) { results.ClearItems(); }
                if (request != null) { request.ReleaseNode(); }
            }
        }
    }

    /// <summary>
    ///	値をカラムの型に合わせて変換する。
    /// </summary>
    private object ConvertValue(string value, int sqlType, int length) {
        object converted = null;
        // Type code 3 becomes a bool: "1", or a StringHelper.F match against y, yes, true or T,
        // gives true, and everything else gives false. value must not be null here, since Equals
        // is called on it.
        if (sqlType == 3) { // This type is a boolean.
            bool isBooleanValue = (value.Equals("1") || StringHelper.F(value, "y") || StringHelper.F(value, "yes") || StringHelper.F(value, "true") || StringHelper.F(value, "T"));
            if (isBooleanValue) {
                converted = true;
            }
            else {
                converted = false;
            }
        }
        else { // Else, get StringValue.
            converted = value;
        }

        return converted;
    } // End: object ConvertValue ( string value, int sqlType, int length )

    /// <summary>
    ///	指定されたテーブルに行の内容を追加する。
    /// </summary>
    public void InsertRows(SelectQuery tableName, ResultRow row) {
        connection.GetClientIdentity().Log(3, LogCategory.SqlBulk, "Insert data to BulkRows table:" + tableName.Render(), new object[0]);
        BulkRowsManager.TableTarget target;
        target = this.ResolveTarget(tableName);

        // DialectReader storage receives the row through WriteToPlan. Other storage has its column
        // list fetched and an INSERT built with one parameter per column.
        if (target.table is DialectReader) {
            this.WriteToPlan(target, row);
        }
        else {
            // SQLコンストラクトの作成
            ColumnInfo2[] columns;
            try {
                columns = target.table.GetProcedures(target.name.GetCatalog(), target.name.GetSchema(), target.name.GetName(), /* like */ null);
            }
            catch (System.Exception x) {
                throw ExceptionConverter.ConvertWithContext(x, ErrorCode.GeneralError);
            }

            if (columns != null && columns.Length > 0) {
                TextBuilder columnNameBuffer = new TextBuilder();
                TextBuilder valueBuffer = new TextBuilder();
                BindParameterList parameters = new BindParameterList();

                // Column names are bracketed and joined with ", ". Each value gets a placeholder
                // of '@' plus a name taken from parameters.l() before that Add. The same name
                // binds the row value for that column, converted by ConvertValue with the column's
                // type code.
                foreach (ColumnInfo2 column in columns) {
                    if (columnNameBuffer.D() > 0) {
                        columnNameBuffer.Md(", ");
                        valueBuffer.Md(", ");
                    }

                    string columnName = column.J();
                    columnNameBuffer.Md("[" + columnName + "]");

                    string parameterName = string.Concat(parameters.l());
                    valueBuffer.Md("@" + parameterName);

                    int sqlType = column.m();
                    object convertedObjectValue;
                    convertedObjectValue = this.ConvertValue(row.Br(columnName), sqlType, 0);

                    parameters.Add(new BindParameter(parameterName, column.m(), convertedObjectValue));
                }

                // Every listed column is inserted, with the table name bracket-quoted by
                // QuoteName. The row value for a column is whatever row.Br returns for that name.
                string sql = "INSERT INTO " + BulkRowsManager.QuoteName(target) + " (" + columnNameBuffer.ToString() + ") VALUES (" + valueBuffer.ToString() + ")";

                ICommandText command = ICommandText.J(sql);
                CacheRequest request = null;
                IItemCollection results = null;
                try {
                    ColumnMapRewriter.F(command, parameters, connection.GetServerOptions());
                    request = target.table.GetItem(new ConnectionSource(command, 1));
                    results = target.table.GetItemOptions(request, parameters, -100);
                }
                catch (System.Exception x) {
                    connection.GetClientIdentity().Log(3, LogCategory.SqlBulk, ExceptionText.c(x), new object[0]);
                    throw;
                }
                finally {
                    if (results != null) { results.ClearItems(); }
                    if (request != null) { request.ReleaseNode(); }
                }
            }
            else {
                // A null or empty column list means the table is treated as missing.
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError, "Unable to retrieve columns for table [{0}].", new object[] { target.name.Render() });
            }
        }
    }

    /// <summary>
    ///	指定されたテーブルの内容を全て消去する。
    /// </summary>
    public void ClearTable(SelectQuery tableName) {
        connection.GetClientIdentity().Log(3, LogCategory.SqlBulk, "Clear data from BulkRows table:" + tableName.Render(), new object[0]);
        BulkRowsManager.TableTarget target = this.ResolveTarget(tableName);

        if (target.table is DialectReader) {
            ResultTable table = ((DialectReader)target.table).Cr(target.name);
            if (table != null) {
                table.S();
            }
        }
        else {
            // A DELETE failure here is logged at level 3 but not rethrown, so callers see no
            // exception.
            string sql = "DELETE FROM " + BulkRowsManager.QuoteName(target);
            IItemCollection results = null;
            CacheRequest request = null;
            try {
                request = target.table.GetItem(new ConnectionSource(ICommandText.J(sql), 1));
                results = target.table.GetItemOptions(request, /* params */ null, /* bulkRows */ 0);
            }
            catch (System.Exception x) {
                connection.GetClientIdentity().Log(3, LogCategory.SqlBulk, ExceptionText.c(x), new object[0]);
            }
            finally {
                if (results != null) { results.ClearItems(); }
                if (request != null) { request.ReleaseNode(); }
            }
        }
    }

    /// <summary>
    /// "LastResultInfo"テーブルを指定されたカラムを加えて作成する。
    /// </summary>
    public void RecreateResults(ColumnInfo2[] firstParam) {
        // Goes through CreateTableWithColumns, so an existing LastResultInfo is kept and the extra
        // columns are not added to it.
        this.CreateTable("LastResultInfo", this.BuildResultColumns(firstParam));
    }


    /// <summary>
    ///	指定されたテーブルが存在するかを確認する。
    /// </summary>
    public bool HasTable(string someTbId) {
        return this.TableExists(SelectQuery.StartBuilder(someTbId).S());
    }

    /// <summary>
    ///	指定されたテーブルが存在するかを確認する。
    /// </summary>
    public bool TableExists(SelectQuery tableName) {
        BulkRowsManager.TableTarget target;
        target = this.ResolveTarget(tableName);

        ColumnInfo2[] columns;

        try {
            columns = target.table.GetProcedures(target.name.GetCatalog(), target.name.GetSchema(), target.name.GetName(), /* like */ null);
        }
        catch (System.Exception) {
            return false;
        }

        // A table counts as existing only when its column list is non-empty. Any exception while
        // fetching the list counts as absent.
        if (columns != null && columns.Length > 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    ///	指定されたテーブルに行を追加する。
    /// </summary>
    public void AppendRow(SelectQuery tableName, RowValues values) {
        BulkRowsManager.TableTarget target;
        target = this.ResolveTarget(tableName);
        // Only IPlanBuilder storage can append. Any other storage raises "Feature is not
        // supported."
        if (target.table is IPlanBuilder) {
            IPlanBuilder planBuilder = (IPlanBuilder)target.table;
            ResultTable table = planBuilder.BuildPlan(target.name);
            if (table == null) {
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError, "The table [{0}] does not exist.", new object[] { tableName.GetName() });
            }
            table.F(values);
        }
        else {
            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError, "Feature is not supported.", new object[0]);
        }
    }

    /// <summary>
    ///	指定されたテーブルの情報テーブルを作成する。
    /// </summary>
    public void CreateTable(string somethingTableId, ColumnInfo2[] firstParam) {
        this.CreateTableWithColumns(SelectQuery.StartBuilder(somethingTableId).S(), firstParam);
    }

    /// <summary>
    ///	指定されたテーブルの全ての行を取得する。
    /// </summary>
    public ResultRow[] ReadRowsByName(string someTbId) {
        return this.ReadRows(SelectQuery.StartBuilder(someTbId).S());
    }

    /// <summary>
    ///	指定されたテーブルの全ての行を取得する。
    /// </summary>
    public ResultRow[] ReadRows(SelectQuery tableName) {
        BulkRowsManager.TableTarget target = this.ResolveTarget(tableName);
        connection.GetClientIdentity().Log(3, LogCategory.SqlBulk, "Query data from BulkRows table:" + tableName.Render(), new object[0]);
        // The cast is unchecked, so storage that is not a DialectReader throws
        // InvalidCastException. Name resolution and logging have already happened by then.
        DialectReader reader = (DialectReader)target.table;
        ResultRow[] rows = reader.t(target.name);
        return rows;
    }

    /// <summary>
    ///	指定されたテーブル名に対応する結果オブジェクトを取得する。
    /// </summary>
    public ResultReaderBase OpenReader(SelectQuery tableName) {
        BulkRowsManager.TableTarget target = this.ResolveTarget(tableName);

        // In-memory storage yields a RowSetReader over the table. Other storage runs SELECT * and
        // hands request and items to a CursorReader, which releases both in Close.
        if (target.table is DialectReader) {
            connection.GetClientIdentity().Log(3, LogCategory.SqlBulk, "Query data from BulkRows table:" + tableName.Render(), new object[0]);
            DialectReader reader = (DialectReader)target.table;
            return new RowSetReader(reader.p(target.name, false));
        }
        else {
            // The request runs and is read through the one resolved target; the returned reader
            // owns the request and the items and frees both in Close.
            connection.GetClientIdentity().Log(3, LogCategory.SqlBulk, "Query data from BulkRows table:" + tableName.Render(), new object[0]);
            CacheRequest request = target.table.GetItem(new ConnectionSource(ICommandText.J("SELECT * FROM " + BulkRowsManager.QuoteName(target)), 1));
            IQuerySource source = target.table;
            IItemCollection items = source.GetItemOptions(request, null, 0);

            return new CursorReader(request, items);
        }
    }

    /// <summary>
    ///	テーブル名から実際のストレージオブジェクトを取得する。
    /// </summary>
    public IQuerySource GetTable(string someTableId) {
        return this.FindTable(SelectQuery.StartBuilder(someTableId).S());
    }

    /// <summary>
    ///	テーブル名から実際のストレージオブジェクトを取得する。
    /// </summary>
    public IQuerySource FindTable(SelectQuery tableName) {
        BulkRowsManager.TableTarget target = this.ResolveTarget(tableName);

        // ResolveTarget always returns a new object, so the null branch is never taken.
        return target == null ? null : target.table;
    }

    private static string QuoteName(BulkRowsManager.TableTarget target) {
        // Renders the resolved name with '[' and ']' as quote characters, for use in the generated
        // DELETE, DROP, INSERT and SELECT statements.
        return target.name.RenderWithQuotes('[', ']');
    }

    /// <summary>
    ///	指定されたテーブルを問い合わせるクエリノードを取得する。
    /// </summary>
    public CacheRequest QueryTable(SelectQuery tableName) {
        // Only GetItem is called on the request; it is not run through GetItemOptions, and
        // releasing it is left to the caller.
        connection.GetClientIdentity().Log(3, LogCategory.SqlBulk, "Query data from BulkRows table:" + tableName.Render(), new object[0]);
        BulkRowsManager.TableTarget target = this.ResolveTarget(tableName);

        StringBuilder buff;
        buff = new StringBuilder();

        buff.Append("SELECT * FROM ").Append(BulkRowsManager.QuoteName(target));

        ConnectionSource req;
        req = new ConnectionSource(ICommandText.J(buff.ToString()), 1);

        CacheRequest stmt = target.table.GetItem(req);
        return stmt;
    }

    /// <summary>
    /// Holds nothing to free, so it does nothing.
    /// </summary>
    public void Release() {
    }

}
}
