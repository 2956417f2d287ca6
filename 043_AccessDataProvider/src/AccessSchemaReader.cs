/*
 * Reads schema metadata (tables, views, foreign keys, primary keys, columns and index columns)
 * from a single database file and returns it as info objects. The constructor fixes connection
 * options, the logger and the data source from the host settings. Each public query opens the file
 * lazily through OpenDatabase and OpenFile, which keep one shared IDataSet in the database field
 * until CloseDatabase drops it. Column lists come from the separate schema provider instead and
 * are cached by upper-cased table name, and GetPrimaryKeys builds on GetColumns.
 */
using System;
using System.Globalization;

namespace AccessDataProvider {

  internal class AccessSchemaReader : ITextWriter {

    private IProviderHost settings;
    private JetSchemaProvider schemaProvider;
    /// <summary>
    /// Message of the last DatabaseOpenException caught in OpenDatabase, reused as the text of the
    /// exception thrown when OpenDatabase refuses to reopen.
    /// </summary>
    private string lastOpenError;
    private ILogger logger;
    private ConnectionOptions options;
    /// <summary>
    /// Only ever receives the "DATASOURCE" entry, so GetSetting lookups for any other name fall
    /// through to the host.
    /// </summary>
    private CodeMap<string, string> properties = new CodeMap<string, string>();
    private IDataSet database = null;
    /// <summary>
    /// Keyed by upper-cased table name. Entries are kept for the reader's lifetime, including
    /// across CloseDatabase.
    /// </summary>
    private CodeMap<string, ColumnInfo[]> columnCache = new CodeMap<string, ColumnInfo[]>();

    public AccessSchemaReader(IProviderHost settings, JetSchemaProvider schemaProvider) {
      this.settings = settings;
      this.schemaProvider = schemaProvider;
      // Options come first, then the logger, then the properties. InitializeLogger therefore runs
      // while properties is still empty, and all its settings come from the host. LoadProperties
      // throws when the host gives no DATASOURCE entry.
      InitializeOptions(settings);
      InitializeLogger();
      LoadProperties();
    }

    internal IDataSet OpenDatabase(bool reopen) {
      IDataSet result;
      try {
        // The database is dropped only when reopen is requested, a database is held and its DXC()
        // returns true. The exception thrown then is a plain Exception, so it leaves the method
        // rather than reaching the catch below.
        bool keepOpen = !reopen || database == null || !database.DXC();
        if (!keepOpen) {
          CloseDatabase();
          throw new System.Exception(lastOpenError);
        }
        result = OpenFile(false);
      } catch (DatabaseOpenException ex) {
        lastOpenError = ex.Message;
        result = OpenFile(true);
      }
      return result;
    }

    internal void CloseDatabase() {
      bool isClosed = database == null;
      if (!isClosed) {
        database.DXy();
      }
      database = null;
    }

    private void InitializeOptions(IProviderHost source) {
      CultureInfo culture;
      // Existing options are left untouched. In the constructor the field is still null, so
      // options are always set there.
      bool condition = options == null;
      if (!condition) {
      }
      else {
        condition = !(source is IJetEngineHost);
        if (!condition) {
          options = ((IJetEngineHost)source).fi();
        }
        else {
          // When the host is not an IJetEngineHost, options use the current culture plus two
          // boolean host settings.
          options = ConnectionOptions.v.I();
          options.e(false);
          culture = CultureInfo.CurrentCulture;
          options.BL(culture);
          options.A(ReadBoolSetting(source, "replaceinvaliddateswithnull"));
          options.c(ReadBoolSetting(source, "convertdatetimetogmt"));
        }
      }
    }

    private static bool ReadBoolSetting(IProviderHost source, string name) {
      // Any exception from the host or from parsing yields false, and false is also the default
      // passed to StringHelper.wa.
      try {
        return StringHelper.wa(source.Kr(name), false);
      }
      catch (Exception) {
        return false;
      }
    }

    private static bool NamesEqual(string first, string second) {
      // Two nulls count as equal and a single null as unequal. Only two non-null strings reach
      // StringUtil.k.
      bool equal = first == null && second == null || first != null && second != null && StringUtil.k(first, second);
      return equal;
    }

    private void LoadProperties() {
      ResultList<string> names;
      string value;
      bool noSettings = this.settings == null;
      if (!noSettings) {
        names = this.settings.fG();
        foreach (string name in names) {
          value = this.settings.Kr(name);
          bool other = !NamesEqual(name, "DATASOURCE");
          if (!other) {
            properties.T("DATASOURCE", value);
          }
        }
        // Called only for its check, so a missing data source fails construction here.
        GetDataSource();
      }
    }

    private String GetDataSource() {
      string value = properties.ContainsKey("DATASOURCE") ? properties.N("DATASOURCE") : null;
      string result;
      bool known = !(value == null);
      if (!known) {
        throw new System.Exception("Data source is unknown");
      }
      result = value;
      return result;
    }

    private void InitializeLogger() {
      string logFile;
      int verbosity;
      string maxLogFileSize;
      bool hasLogger = !(logger == null);
      if (!hasLogger) {
        // Host setting names are passed as written. Only the properties lookup in GetSetting
        // upper-cases them.
        logFile = GetSetting("Logfile");
        verbosity = StringHelper.wq(GetSetting("Verbosity"), 1);
        maxLogFileSize = GetSetting("maxlogfilesize");
        logger = this.settings.fa();
      }
    }

    public void LogConnection(int level, string message) {
      string text;
      bool noLogger = logger == null;
      if (!noLogger) {
        text = "Connection [{0}]: {1}";
        // For example, "_userconnection" = "c1" and message "File format: X" give "Connection
        // [c1]: File format: X".
        text = string.Format(text, GetSetting("_userconnection"), message);
        logger.BK(level, "", text);
      }
    }

    private IDataSet OpenFile(bool reopen) {
      string format;
      IDataSet result;
      // An already held database is closed first only when reopen is true and its DXC() returns
      // true. Otherwise it is returned as is.
      bool keepOpen = database == null || !reopen || database.DXC();
      if (!keepOpen) {
        CloseDatabase();
      }
      bool isOpen = !(database == null);
      if (!isOpen) {
        // The reopen flag is passed on to the factory, and the file path is rebuilt from the
        // DATASOURCE value each time.
        database = DatabaseFactory.F(this, new DatabaseFilePath(GetDataSource()), reopen);
        bool noLogger = logger == null;
        if (!noLogger) {
          format = database.DDG().ToString();
          LogConnection(2, "File format: " + format);
        }
      }
      isOpen = !(database == null);
      if (!isOpen) {
        throw new System.Exception("Could not open database file: " + GetDataSource());
      }
      result = database;
      return result;
    }

    private string GetSetting(string name) {
      string key, result;
      bool hasName = name != null && name.Length != 0;
      if (!hasName) {
        result = null;
      }
      else {
        key = name.ToUpper();
        // Upper-casing only affects the local map. For example, "Verbosity" checks "VERBOSITY" in
        // properties, then asks the host with "Verbosity".
        result = properties.ContainsKey(key) ? properties.N(key) : this.settings == null ? null : this.settings.Kr(name);
      }
      return result;
    }

    public ResultList<TableInfo> GetTables() {
      IDataSet db = OpenDatabase(false);
      bool includeSystemTables = StringHelper.wa(this.settings.Kr("IncludeMSysTables"), false);
      ResultList<TableInfo> tables = new ResultList<TableInfo>();
      foreach (string[] row in db.ws(includeSystemTables)) {
        string name = row[0], description = row[1];
        // A table is never marked as system while IncludeMSysTables is on, whatever row[2] holds.
        bool isSystem = StringHelper.wn(row[2], "true") && !includeSystemTables;
        tables.Add(new TableInfo("EvdeFen", "Access", name, "TABLE", null, description, isSystem, null));
      }
      ResultList<TableInfo> result = tables;
      return result;
    }

    public ResultList<TableInfo> GetViews() {
      IDataSet db = OpenDatabase(false);
      IRecordCursor2 cursor = null;
      ResultList<string[]> filter;
      ResultList<TableInfo> views;
      string name, definition;
      ResultList<TableInfo> result;
      try {
        filter = new ResultList<string[]>();
        filter.Add(new string[] { "*", "*" });
        views = new ResultList<TableInfo>();
        // The wildcard filter pair is passed to the cursor. Its field 1 is read as the name and
        // field 2 as the definition.
        cursor = new DefinedViewsCursor(db, filter);
        while (cursor.Kv()) {
          name = (string)cursor.Ka(1);
          definition = (string)cursor.Ka(2);
          views.Add(new TableInfo("EvdeFen", "Access", name, "VIEW", "Query", definition, false, null));
        }
        result = views;
      } finally {
        // The cursor is released even when reading a row throws.
        if (cursor != null) cursor.KP();
      }
      return result;
    }

    public ForeignKeyInfo[] GetForeignKeys(string table, bool byPrimaryTable) {
      IDataSet db = OpenDatabase(false);
      bool filtered = false;
      ResultList<IDataRelation> relations;
      // When StringHelper.wX(table) is true, relations for the whole database are used. Otherwise
      // only the named table's, and an unknown table gives an empty array.
      if (StringHelper.wX(table)) {
        relations = db.DXr();
      }
      else {
        bool includeSystemTables = StringHelper.wa(this.settings.Kr("IncludeMSysTables"), false);
        IResultRow tableRow = db.fs(table, includeSystemTables);
        if (tableRow == null)
          return new ForeignKeyInfo[0];
        relations = db.wi(tableRow);
        filtered = true;
      }
      if (relations == null) {
        return new ForeignKeyInfo[0];
      }
      ResultList<ForeignKeyInfo> keys = new ResultList<ForeignKeyInfo>();
      foreach (IDataRelation relation in relations) {
        // Relations for which DtK() or Dtf() returns true are skipped.
        if (relation.DtK() || relation.Dtf()) {
          continue;
        }
        IResultRow foreignRow = relation.DtD(), primaryRow = relation.DtB();
        string primaryTable = primaryRow.Name(), foreignTable = foreignRow.Name();
        if (filtered) {
          // byPrimaryTable keeps relations whose primary table matches. Otherwise it keeps those
          // whose foreign table matches.
          if (byPrimaryTable && !StringHelper.wn(primaryTable, table)) {
            continue;
          }
          if (!byPrimaryTable && !StringHelper.wn(foreignTable, table)) {
            continue;
          }
        }
        ResultList<IDataColumn> foreignColumns = relation.Dtt();
        ResultList<IDataColumn> primaryColumns = relation.DtG();
        // Primary table "Orders" and foreign table "Lines" give "Orders_PK" and "Orders_Lines_FK".
        string primaryKeyName = primaryTable + "_PK", foreignKeyName = primaryTable + "_" + foreignTable + "_FK";
        int position = 0;
        foreach (IDataColumn foreignColumnInfo in foreignColumns) {
          // Foreign and primary columns are paired by position, and the key sequence is that
          // position plus one, starting at 1.
          IDataColumn primaryColumnInfo = primaryColumns.rM(position);
          string primaryColumn = primaryColumnInfo.En();
          string foreignColumn = foreignColumnInfo.En();
          ForeignKeyInfo key = new ForeignKeyInfo((short)(position + 1), "EvdeFen", "Access", primaryTable, primaryColumn, "EvdeFen", "Access", foreignTable, foreignColumn, primaryKeyName, foreignKeyName, 7, null);
          position++;
          keys.Add(key);
        }
      }
      return keys.p(typeof(ForeignKeyInfo));
    }

    public PrimaryKeyInfo[] GetPrimaryKeys(string table) {
      ResultList<string> tableNames = new ResultList<string>();
      ResultList<TableInfo> tables = GetTables();
      if (StringHelper.wX(table)) {
        foreach (TableInfo info in GetTables()) {
          tableNames.Add(info.p());
        }
      }
      else {
        tableNames.Add(table);
      }
      ResultList<PrimaryKeyInfo> keys = new ResultList<PrimaryKeyInfo>();
      foreach (string tableName in tableNames) {
        ColumnInfo[] columns = GetColumns(tableName);
        // The sequence restarts at 1 for each table. A table whose second and fourth columns
        // satisfy JI() gets entries 1 and 2 under "<table>_PK".
        short sequence = 1;
        string keyName = tableName + "_PK";
        foreach (ColumnInfo column in columns) {
          if (column.JI()) {
            keys.Add(new PrimaryKeyInfo(sequence, keyName, "EvdeFen", "Access", tableName, column.b(), null));
            sequence++;
          }
        }
      }
      PrimaryKeyInfo[] result = keys.p(typeof(PrimaryKeyInfo));
      return result;
    }

    public ColumnInfo[] GetColumns(string table) {
      // A null table throws here. Names differing only in case share one cache entry.
      string key = table.ToUpper();
      ResultList<string[]> filter;
      IRecordCursor2 cursor;
      ColumnInfo[] columns, result;
      bool notCached = !columnCache.ContainsKey(key);
      if (!notCached) {
        result = columnCache.N(key);
      }
      else {
        filter = new ResultList<string[]>();
        filter.Add(new string[] { "*", "*" });
        // Columns come from the schema provider, not from the IDataSet opened by OpenDatabase.
        cursor = schemaProvider.OpenTableCursor(table, filter);
        columns = cursor.KU();
        columnCache.T(key, columns);
        result = columns;
      }
      return result;
    }

    public ConnectionOptions GetConnectionOptions() {
      ConnectionOptions result = options;
      return result;
    }

    private void AddIndexColumns(string table, IDataSet db, ResultList<ViewInfo> result) {
      bool includeSystemTables = StringHelper.wa(this.settings.Kr("IncludeMSysTables"), false);
      IResultRow tableRow = db.fs(table, includeSystemTables);
      ResultList<Index> indexes;
      bool isPrimary, isUnique;
      int position;
      if (tableRow == null)
        return;
      indexes = tableRow.GetIndexes();
      if (indexes != null) {
        foreach (Index index in indexes) {
          string indexName = index.DDa();
          ResultList<IFieldInfo> fields = index.DDK();
          isPrimary = index.DDy(); isUnique = index.DDs();
          position = 0;
          // One entry per column of each index. The position restarts at 0 for every index, unlike
          // the 1-based sequences used for keys.
          foreach (IFieldInfo field in fields) {
            string columnName = field.DDJ();
            result.Add(new ViewInfo("EvdeFen", "Access", table, indexName, columnName, isUnique, isPrimary, 3, "A", position++, null));
          }
        }
      }
    }

    public ViewInfo[] GetIndexes(string table) {
      IDataSet db = OpenDatabase(false);
      ResultList<ViewInfo> indexColumns = new ResultList<ViewInfo>();
      // When StringHelper.wX(table) is true, index columns of every table from GetTables are
      // gathered into one array. An unknown table adds nothing.
      if (StringHelper.wX(table)) {
        foreach (TableInfo info in GetTables()) {
          this.AddIndexColumns(info.p(), db, indexColumns);
        }
      }
      else {
        this.AddIndexColumns(table, db, indexColumns);
      }
      ViewInfo[] result = indexColumns.p(typeof(ViewInfo));
      return result;
    }
  }
}
