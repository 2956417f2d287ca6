/*
 * Adapts the shared SQL schema provider to an Oracle OCI connection. It reads the server version
 * to cap identifier length, supplies Oracle type mappings, row paging and procedure-call syntax,
 * and builds MERGE statements that load staged rows into a target table. MergeTempTable runs its
 * MERGE between DisableIndexesAndConstraints and EnableIndexesAndConstraints. The index and
 * constraint names found by the first call are kept in pkiIndexStore until the second call
 * re-enables them. Tables made by CreateTempTable are recorded in tempTables, and the index and
 * constraint calls skip those tables. CheckReplicationSupport sets isNeedPostWrite, and
 * CreateChangeReader uses that flag to pick and cache the capture reader.
 */
using System;
using System.Data;
using System.Text;

namespace QueryEngine {
  /// <summary>
  /// Several results are computed once and reused for the life of the instance: the server version
  /// in drp, the capture-support info in LogState and the capture reader in FBulkWriter.
  /// </summary>
  internal class OracleDataProvider : SqlSchemaProvider {

    ////////////////////////////////////////////////////////////////////////
    // PROPERTIES
    //////////////////////////////////////////////////////////////////////
    private int FNameMaxLength;
    /// <summary>
    /// Created by the first CreateChangeReader call and returned unchanged afterwards. ClearCache
    /// resets it but keeps the same instance.
    /// </summary>
    private IChangeSource FBulkWriter;
    /// <summary>
    /// Filled on the first CheckReplicationSupport call and never refreshed. A query failure inside
    /// getSupportInfo therefore stays cached as a partly filled result.
    /// </summary>
    protected internal SourceOptions LogState;
    /// <summary>
    /// Index and constraint entries for one or more tables. Each entry's ColumnName holds the table
    /// name, ColumnType holds the index name and ColumnValue holds the constraint type.
    /// </summary>
    private JsonColumnList<ColumnDescriptor> pkiIndexStore = new JsonColumnList<ColumnDescriptor>();
    /// <summary>
    /// Stays null until the first CreateTempTable call. After that it holds the name of every temp
    /// table created, and those names make the index and constraint calls return early and make
    /// MergeTempTable truncate its source.
    /// </summary>
    private ItemList<string> tempTables = null;
    private Boolean isTempTable = true;
    /// <summary>
    /// Starts true, so the LogMiner readers are chosen unless CheckReplicationSupport runs first
    /// and selects the flashback path.
    /// </summary>
    private Boolean isNeedPostWrite = true;

    //////////////////////////////////////////////////////////////////////
    // CONSTRUCTOR
    //////////////////////////////////////////////////////////////////////

    // The driver's object that provides an ability to send a request to the OracleOci data provider.
    // <param name="parent">
    // parent
    // </param>
    public OracleDataProvider(IResultSource parent) 
      : base(parent) {
    }

    //////////////////////////////////////////////////////////////////////
    // METHOD
    //////////////////////////////////////////////////////////////////////

    protected internal override void OnOpened(Boolean describeParam) {
      // The base must run first, because the lines after it assign drh and read settings through
      // O.
      base.OnOpened(describeParam);
      drh = DatabaseMetaDataBase.dqx;
      if ( describeParam ) {
        // The length cap depends on the server version: 128 when the version's F value is at least
        // 12, otherwise 30. The tablenamemaxsize option can lower the cap but not raise it.
        var maxSize = ( GetServerVersion().F >= 12 ) ? 128 : 30;
        FNameMaxLength = StringUtil.Aq(O("tablenamemaxsize"), maxSize);
        // The configured value is replaced by the cap when it is larger than the cap or equals -1.
        // For example, a setting of 200 on a version of 19 becomes 128. Other values, including
        // zero, are kept as given.
        if ( !( FNameMaxLength <= maxSize && FNameMaxLength != -1 ) ) {
          FNameMaxLength = maxSize;
        }
      }
    }

    public ColumnFilter GetServerVersion() {
      // The version query runs only on the first call, and the result is cached in drp for every
      // later call.
      if ( drp == null ) {
        drp = GetVersion();
      }
      return drp;
    }

    private ColumnFilter GetVersion() {
      IResultCursor command = null;
      DataReader dataReader = null;
      try {
        var query = "SELECT VERSION FROM PRODUCT_COMPONENT_VERSION WHERE PRODUCT LIKE 'Oracle%'";
        // Only the first returned row is read, and only its first two dot-separated parts are
        // used.
        command = oG(new DbRequest(CommandParameter.A(query), 1));
        dataReader = this.lu(command, null, 0);
        if ( dataReader.HasRows() ) {
          var version = (String)dataReader.GetValue(0);
          R(DatabaseMetaDataBase.dqw, "Current database version: ", new[] {version});
          String[] versions = StringUtil.wx(version, '.');
          return new ColumnFilter(StringUtil.ma(versions[0]), StringUtil.ma(versions[1]));
        }
      }
      catch ( System.Exception ex ) {
        // Any failure, including a version text with fewer than two parts, surfaces as a
        // CdcException. No default is returned in that case.
        throw new CdcException("[Oracle]", "Failed to check the database version", ex);
      }
      finally {
        // The reader and the command are released separately, and errors during cleanup are
        // swallowed so they cannot hide the result or the original exception.
        if ( dataReader != null ) {
          try {
            dataReader.Close();
          }
          catch ( System.Exception ) {
          }
        }
        if ( command != null ) {
          try {
            command.Reset();
          }
          catch ( System.Exception ) {
          }
        }
      }
      // This is reached only when the query returns no rows, and it then yields version 12.0.
      return new ColumnFilter(12, 0);
    }

    /// <summary>
    /// The columnName argument is neither logged nor passed on, so all columns of the table are
    /// returned.
    /// </summary>
    public override IColumnInfo[] GetColumns(String catalogName, String schemaName, String tableName, String columnName) {
      H();
      W(StringUtil.wn("Invoking getColumns({0}, {1}, {2})", new[] {catalogName, schemaName, tableName}), DatabaseMetaDataBase.dqw);
      IColumnInfo[] columns = e(catalogName, schemaName, tableName);
      return columns;
    }

    protected internal override ConnectionProvider CreateProviderConnection(String connectionKey, String optionKey, SyncHashtable<String, String> dataParams) {
      // All arguments are ignored, and the same OCI provider name is always requested.
      return ConnectionProvider.I("System.Data.CData.OracleOci");
    }

    protected internal override SchemaRenamingRewriter CreateTypeMapper() {
      // The current FNameMaxLength is read here. Before OnOpened runs with describeParam true, it
      // still holds the int default of 0.
      return new IndexOfRewriter(this, FNameMaxLength, false, true);
    }

    protected internal override JsonArray GetDataTypes() {
      // Entries are added in the order written, not in variable-number order. For example, v16
      // comes after v13, and v14 comes before v15. Several generic types (BIT, BIGINT, INTEGER,
      // SMALLINT, FLOAT, DOUBLE, DECIMAL) all map to NUMBER with L of 38, and BINARY and VARBINARY
      // both map to BLOB.
      var supportTypes = new JsonArray();

      var v1 = new TypeMapping();
      v1.u = "VARCHAR2";
      v1.A = 16;
      v1.L = 4000;
      v1.v = "VARCHAR2({0})";
      v1.b = "length";
      v1.H = "VARCHAR";
      v1.i = false;
      v1.dut = true;
      v1.r = null;
      v1.Y = null;
      supportTypes.Add(v1);

      var v6 = new TypeMapping();
      v6.u = "CLOB";
      v6.A = 16;
      v6.L = int.MaxValue;
      v6.v = "CLOB";
      v6.b = null;
      v6.H = "VARCHAR";
      v6.i = true;
      v6.dut = true;
      v6.r = null;
      v6.Y = null;
      supportTypes.Add(v6);

      // The CHAR type appears twice: once as CHAR with L of 255, and once as VARCHAR2 with G set
      // and L of int.MaxValue.
      var v2 = new TypeMapping();
      v2.u = "CHAR";
      v2.A = 23;
      v2.L = 255;
      v2.v = "CHAR({0})";
      v2.b = "length";
      v2.H = "CHAR";
      v2.i = false;
      v2.dut = true;
      v2.r = null;
      v2.Y = null;
      supportTypes.Add(v2);

      var v3 = new TypeMapping();
      v3.u = "VARCHAR2";
      v3.G = 16;
      v3.A = 23;
      v3.L = int.MaxValue;
      v3.v = "VARCHAR2({0})";
      v3.b = "length";
      v3.H = "CHAR";
      v3.i = false;
      v3.dut = true;
      v3.r = null;
      v3.Y = null;
      supportTypes.Add(v3);

      var v4 = new TypeMapping();
      v4.u = "NUMBER";
      v4.G = 7;
      v4.A = 3;
      v4.L = 38;
      v4.v = "NUMBER";
      v4.b = null;
      v4.H = "BIT";
      v4.i = true;
      v4.dut = true;
      v4.r = null;
      v4.Y = null;
      supportTypes.Add(v4);

      var v5 = new TypeMapping();
      v5.u = "BLOB";
      v5.A = 1;
      v5.L = int.MaxValue;
      v5.v = "BLOB";
      v5.b = null;
      v5.H = "BINARY";
      v5.i = true;
      v5.dut = true;
      v5.r = null;
      v5.Y = null;
      supportTypes.Add(v5);

      var v7 = new TypeMapping();
      v7.u = "BLOB";
      v7.A = 1;
      v7.L = int.MaxValue;
      v7.v = "BLOB";
      v7.b = null;
      v7.H = "VARBINARY";
      v7.i = true;
      v7.dut = true;
      v7.r = null;
      v7.Y = null;
      supportTypes.Add(v7);

      var v8 = new TypeMapping();
      v8.u = "NUMBER";
      v8.A = 12;
      v8.L = 38;
      v8.v = "NUMBER";
      v8.b = null;
      v8.H = "BIGINT";
      v8.i = true;
      v8.dut = true;
      v8.r = null;
      v8.Y = null;
      supportTypes.Add(v8);

      var v9 = new TypeMapping();
      v9.u = "NUMBER";
      v9.A = 11;
      v9.L = 38;
      v9.v = "NUMBER";
      v9.b = null;
      v9.H = "INTEGER";
      v9.i = true;
      v9.dut = true;
      v9.r = null;
      v9.Y = null;
      supportTypes.Add(v9);

      var v10 = new TypeMapping();
      v10.u = "NUMBER";
      v10.A = 10;
      v10.L = 38;
      v10.v = "NUMBER";
      v10.b = null;
      v10.H = "SMALLINT";
      v10.i = true;
      v10.dut = true;
      v10.r = null;
      v10.Y = null;
      supportTypes.Add(v10);

      var v11 = new TypeMapping();
      v11.u = "NUMBER";
      v11.A = 15;
      v11.L = 38;
      v11.v = "NUMBER";
      v11.b = null;
      v11.H = "FLOAT";
      v11.i = true;
      v11.dut = true;
      v11.r = null;
      v11.Y = null;
      supportTypes.Add(v11);

      var v12 = new TypeMapping();
      v12.u = "NUMBER";
      v12.A = 8;
      v12.L = 38;
      v12.v = "NUMBER";
      v12.b = null;
      v12.H = "DOUBLE";
      v12.i = true;
      v12.dut = true;
      v12.r = null;
      v12.Y = null;
      supportTypes.Add(v12);

      var v13 = new TypeMapping();
      v13.u = "NUMBER";
      v13.A = 7;
      v13.L = 38;
      v13.v = "NUMBER";
      v13.b = null;
      v13.H = "DECIMAL";
      v13.i = true;
      v13.dut = true;
      v13.r = null;
      v13.Y = null;
      supportTypes.Add(v13);

      var v16 = new TypeMapping();
      v16.u = "DATE";
      v16.A = 5;
      v16.L = 7;
      v16.v = "DATE";
      v16.b = null;
      v16.H = "DATE";
      v16.i = true;
      v16.dut = true;
      v16.r = null;
      v16.Y = null;
      supportTypes.Add(v16);

      var v14 = new TypeMapping();
      v14.u = "TIMESTAMP";
      v14.A = 17;
      v14.L = 11;
      v14.v = "TIMESTAMP";
      v14.b = null;
      v14.H = "TIME";
      v14.i = true;
      v14.dut = true;
      v14.r = null;
      v14.Y = null;
      supportTypes.Add(v14);

      var v15 = new TypeMapping();
      v15.u = "TIMESTAMP";
      v15.A = 6;
      v15.L = 11;
      v15.v = "TIMESTAMP";
      v15.b = null;
      v15.H = "TIMESTAMP";
      v15.i = true;
      v15.dut = true;
      v15.r = null;
      v15.Y = null;
      supportTypes.Add(v15);

      var v17 = new TypeMapping();
      // Unlike the other entries, u already carries the fixed length 36, b is null even though v
      // has a {0} placeholder, and dut is false.
      v17.u = "VARCHAR2(36)";
      v17.A = 9;
      v17.L = 36;
      v17.v = "VARCHAR2({0})";
      v17.b = null;
      v17.H = "UUID";
      v17.i = false;
      v17.dut = false;
      v17.r = null;
      v17.Y = null;
      supportTypes.Add(v17);

      return supportTypes;
    }

    public override TableAlterResult PrepareSync(DataReader dataReader, TableInfo viewName, SyncOptions options) {
      // The flag change is made on the object returned by U(), and that object, not the caller's,
      // is passed to the base.
      SyncOptions optionsClone = options.U();
      if ( optionsClone.A(1) ) {
        if ( optionsClone.M(32) ) {
          //set flag off
          optionsClone.T &= ~32;
          // When flag 1 is set, bit 32 is cleared from T before the base runs, and the message is
          // logged only if the bit was actually on.
          A(DatabaseMetaDataBase.dqv, "[" + oJ() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
        }
      }
      TableAlterResult reader = base.PrepareSync(dataReader, viewName, optionsClone);
      return reader;
    }

    public override void MergeTempTable(TableInfo sourceName, TableInfo targetName, SyncOptions options) {
      // The merge is refused with UnsupportedException before any database work when A() reports
      // it is not available.
      if ( !A() ) {
        throw new UnsupportedException(ExceptionFactory2.U("The merge operation is not supported in {0} data base.", new object[] {GetProviderName()}));
      }
      // Columns are read from targetName, and their positions drive pkey. A column marked by
      // IsIncludedColumn becomes a key in the MERGE ON clause.
      IColumnInfo[] columns = GetColumns(targetName.I(), targetName.V(), targetName.A(), null);
      ItemList<string> columnNames = new ItemList<string>();
      ItemList<int> pkey = new ItemList<int>();
      for ( var i = 0 ; i < columns.Length ; i++ ) {
        IColumnInfo column = columns[i];
        columnNames.Add(column.mf());
        if ( BackupSqlHelper.IsIncludedColumn(column, options) ) {
          pkey.Add(i);
        }
      }
      int[] pk_index = new int[pkey.CountItems()];
      for ( int j = 0 ; j < pk_index.Length ; j++ ) {
        pk_index[j] = pkey.GetAt(j);
      }

      // targetName becomes the MERGE INTO table and sourceName the USING table. Both names are
      // first shortened to FNameMaxLength and then passed through bX.
      string tempTableName = bX(DatabaseMetaDataBase.Wu(targetName, FNameMaxLength));
      string destinationName = bX(DatabaseMetaDataBase.Wu(sourceName, FNameMaxLength));
      // Creating the merge statement
      String sql = BuildMergeStatement(tempTableName, destinationName, columnNames, pk_index);

      // Indexes and constraints are switched off only for the length of the MERGE. If the MERGE
      // throws, EnableIndexesAndConstraints still runs before the error propagates.
      DisableIndexesAndConstraints(targetName);
      try {
        O(new DbRequest(new CommandParameter(sql, null, OperationType.eA), 1), null, 0);
      }
      finally {
        EnableIndexesAndConstraints(targetName);
      }
      // Only a source that CreateTempTable produced is truncated after a successful merge. A
      // truncate failure is logged and does not fail the merge.
      if ( tempTables != null && tempTables.Contains(sourceName.A()) ) {
        try {
          O(new DbRequest(new CommandParameter("TRUNCATE TABLE " + destinationName, null, OperationType.eA), 1), null, 0);
        }
        catch ( System.Exception e ) {
          R(DatabaseMetaDataBase.D, "Truncating table is failed, ERROR: {0}", new[] {StringUtil.jE(e)});
        }
      }
    }

    // Ignored for the temp tables.
    public override void EnableIndexesAndConstraints(TableInfo gsvp) {
      // The table name is shortened the same way CreateTempTable shortens it, so the tempTables
      // lookup and the pkiIndexStore matches use the stored form.
      TableInfo v1 = DatabaseMetaDataBase.Wu(gsvp, FNameMaxLength);
      if ( tempTables != null && tempTables.Contains(v1.A()) && isTempTable ) {
        R(DatabaseMetaDataBase.dqw, "Ignore PostWrite when the '{0}' table is the temp table. ", new[] {v1.A()});
        return;
      }
      try {
        // The store is walked from the end because Pb(i) removes the entry being processed, which
        // keeps the unvisited lower indexes in place. Entries for other tables stay in the store.
        for ( int i = pkiIndexStore.O() - 1 ; i >= 0 ; i-- ) {
          var info = pkiIndexStore.Ph(i);
          if ( StringUtil.Ay(info.ColumnName, v1.A()) ) {
            // Constraint type "P" marks a primary key, which is re-enabled on the table. Any other
            // entry, including an index with no constraint, is rebuilt, which reverses the
            // UNUSABLE set by DisableIndexesAndConstraints.
            if ( StringUtil.Ay("P", info.ColumnValue) ) {
              R(DatabaseMetaDataBase.dqw, "Enable the '{0}' primary key. ", new[] {info.ColumnType});
              O(new DbRequest(new CommandParameter("ALTER TABLE " + bX(v1) + " ENABLE CONSTRAINT " + info.ColumnType, null, OperationType.eA), 1), null, 0);
            }
            else {
              R(DatabaseMetaDataBase.dqw, "Enable the '{0}' index.", new[] {info.ColumnType});
              O(new DbRequest(new CommandParameter("ALTER INDEX " + info.ColumnType + " REBUILD", null, OperationType.eA), 1), null, 0);
            }
            pkiIndexStore.Pb(i);
          }
        }
      }
      catch ( System.Exception e ) {
        // An exception stops the loop and is only logged. Entries not yet reached stay in
        // pkiIndexStore for a later call.
        R(DatabaseMetaDataBase.D, "Invoking postWrite is failed, ERROR: {0}", new[] {StringUtil.jE(e)});
      }
    }

    // Ignored for the temp tables.
    public override void DisableIndexesAndConstraints(TableInfo gsvp) {
      TableInfo v1 = DatabaseMetaDataBase.Wu(gsvp, FNameMaxLength);
      if ( tempTables != null && tempTables.Contains(v1.A()) && isTempTable ) {
        R(DatabaseMetaDataBase.dqw, "Ignore PreWrite when the '{0}' table is the temp table. ", new[] {v1.A()});
        return;
      }
      var v2 = new SqlBuilder();
      var queryParams = new ExecutionContext();
      // The owner and table-name filters are added only when present, and " AND " is inserted only
      // when an owner condition already exists. The SELECT prefix is put at position 0 after the
      // conditions are known.
      if ( !StringUtil.wF(v1.V()) ) {
        v2.Py(" i.TABLE_OWNER=?");
        queryParams.Add(new IParameterItem("@1", v1.V()));
      }
      if ( StringUtil.wF(v1.A()) == false && v2.C() > 0 ) {
        v2.Py(" AND ");
        v2.Py(" i.TABLE_NAME=?");
        queryParams.Add(new IParameterItem("@2", v1.A()));
      }
      else if ( StringUtil.wF(v1.A()) == false && v2.C() == 0 ) {
        v2.Py(" i.TABLE_NAME=?");
        queryParams.Add(new IParameterItem("@2", v1.A()));
      }
      v2.Dv(0, "SELECT i.INDEX_NAME, c.CONSTRAINT_TYPE FROM ALL_INDEXES i LEFT JOIN USER_CONSTRAINTS c ON i.INDEX_NAME=c.CONSTRAINT_NAME AND i.TABLE_OWNER=c.OWNER WHERE ");
      ResultRowReader v3 = null;
      try {
        try {
          v3 = F(v2.ToString(), queryParams);
          // Each found index is appended to the shared store for this table, and the matching
          // EnableIndexesAndConstraints call later consumes these entries.
          while ( v3.MoveNextRow() ) {
            var item = new ColumnDescriptor();
            item.ColumnName = v1.A();
            item.ColumnType = v3.GetString("INDEX_NAME", "");
            item.ColumnValue = v3.GetString("CONSTRAINT_TYPE", "");
            pkiIndexStore.Add(item);
          }
        }
        finally {
          if ( v3 != null ) {
            v3.Reset();
          }
        }
        // The whole store is scanned, so entries for this table left over from an earlier call are
        // disabled again along with the new ones.
        for ( int i = 0 ; i < pkiIndexStore.O() ; i++ ) {
          var indexInfo = pkiIndexStore.Ph(i);
          if ( StringUtil.Ay(indexInfo.ColumnName, v1.A()) ) {
            if ( StringUtil.Ay("P", indexInfo.ColumnValue) ) {
              R(DatabaseMetaDataBase.dqw, "Disable the '{0}' primary key. ", new[] {indexInfo.ColumnType});
              O(new DbRequest(new CommandParameter("ALTER TABLE " + bX(v1) + " DISABLE CONSTRAINT " + indexInfo.ColumnType, null, OperationType.eA), 1), null, 0);
            }
            else {
              R(DatabaseMetaDataBase.dqw, "Disable the '{0}' index.", new[] {indexInfo.ColumnType});
              O(new DbRequest(new CommandParameter("ALTER INDEX " + indexInfo.ColumnType + " UNUSABLE", null, OperationType.eA), 1), null, 0);
            }
          }
        }
      }
      catch ( System.Exception e ) {
        // Failures are only logged. The caller goes on to write even if some indexes or
        // constraints are still active.
        R(DatabaseMetaDataBase.D, "Invoking preWrite is failed. ERROR: {0}", new[] {StringUtil.jE(e)});
      }
    }

    public override TableInfo CreateTempTable(TableInfo cloneTableName, TableInfo tableName, Boolean useExists, SyncOptions options) {
      // catalog holds the clone table's name, shortened to FNameMaxLength and, when drx.k() is
      // set, passed through StringUtil.mY. It is later used as the table name for GetColumns.
      String catalog = TextHelper.hP(cloneTableName.A(), drx);
      catalog = DatabaseMetaDataBase.Wy(catalog, FNameMaxLength);
      catalog = drx.k() ? StringUtil.mY(catalog) : catalog;
      String schema = TextHelper.hP(cloneTableName.V(), drx);
      schema = drx.k() ? StringUtil.mY(schema) : schema;
      String view = TextHelper.hP(tableName.A(), drx);
      view = DatabaseMetaDataBase.Wy(view, FNameMaxLength);
      view = drx.k() ? StringUtil.mY(view) : view;
      // The new temp table's descriptor has no catalog, and the shortened view name is used for
      // both of its name parts.
      TableInfo viewNameTemp = new TableInfo(null, schema, view, view);
      if ( useExists ) {
        // With useExists set, a table left over under the same name is removed first, so the
        // create below does not collide with it.
        DropTableIfExists(viewNameTemp);
      }
      try {
        IColumnInfo[] dataFields = GetColumns(cloneTableName.I(), cloneTableName.V(), catalog, null);
        // A clone table with no columns is rejected, and the rejection is reported through the
        // wrapped error below.
        if ( dataFields == null || dataFields.Length < 1 ) {
          throw new System.Exception("Lack of the column information.");
        }
        // The columns of the clone table become a GLOBAL TEMPORARY table created with the PRESERVE
        // option.
        BackupSqlHelper.CreateTableFromColumns(this, viewNameTemp, dataFields, "GLOBAL TEMPORARY", "PRESERVE", options);
        isTempTable = true;
      }
      catch ( System.Exception e ) {
        throw ExceptionFactory2.U(GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[] {(viewNameTemp == null ? "" : viewNameTemp.g()), StringUtil.jE(e)});
      }
      if ( tempTables == null ) {
        tempTables = new ItemList<string>();
      }
      // The name is recorded only after the create succeeds, and the list is created the first
      // time it is needed.
      tempTables.Add(viewNameTemp.A());
      return viewNameTemp;
    }

    public override string BuildQueryText(DbObject node) {
      var statement = new CommandParameter(node);
      // The node is rewritten by the type mapper before the SQL is generated, so identifiers are
      // shortened to FNameMaxLength.
      var queryProvider = CreateTypeMapper();
      if ( queryProvider != null ) {
        queryProvider.VisitNode(statement);
      }
      mOh context = new mOh();
      context.L(drx);
      String sql = this.BuildLimitedQuery(statement, drx, context);
      return sql;
    }

    public override IChangeSource CreateChangeReader(Boolean direct, Boolean temp) {
      // The reader kind is fixed on the first call. Later calls return the cached reader even if
      // direct, temp or isNeedPostWrite has since changed.
      if ( FBulkWriter == null ) {
        if ( isNeedPostWrite ) {
          if ( direct ) {

            FBulkWriter = new OperationLogMinerCapture(this, temp);
          }
          else {

            FBulkWriter = new PlainLogMinerCapture(this);
          }
        }
        else {
          if ( direct ) {

            FBulkWriter = new FlashbackCdcQuery(this, temp);
          }
          else {

            FBulkWriter = new FlashbackVersionQuery(this);
          }
        }
      }
      return FBulkWriter;
    }

    public override void CheckReplicationSupport(TableInfo gtv) {
      if ( LogState == null ) {
        // The database-wide logging state is queried only once, while the per-table checks below
        // run on every call.
        LogState = getSupportInfo();
      }
      // The SourceOptions fields store archive-log mode (UseTempTable), all-column supplemental
      // logging (SkipDeletes) and minimal supplemental logging (Verbose). With archive-log mode
      // and either all-column logging or minimal plus table-level logging, the method returns with
      // the LogMiner path selected and never checks flashback.
      if ( LogState.UseTempTable && ( LogState.SkipDeletes || LogState.Verbose && IsSupplementalLoggingEnabled(gtv) ) ) {
        isNeedPostWrite = true;
        return;
      }
      // Flashback is chosen only when LogMiner capture is unavailable and the table is registered
      // in a flashback archive.
      if ( IsFlashbackArchiveEnabled(gtv.A()) ) {
        isNeedPostWrite = false;
        return;
      }
      // Reached when neither capture method is available, and it stops the replication setup.
      throw new CdcException("Replicate", "Please enable the Oracle Logminor or Oracle Flashback When ReplicationType is set to ChangeDataCapture");
    }

    public override void ClearCache() {
      if ( FBulkWriter != null ) {
        // The reader is reset but not discarded, so CreateChangeReader keeps returning this same
        // instance.
        FBulkWriter.Reset();
      }
      base.ClearCache();
    }

    protected internal override String BuildProcedureCall(string query, ExecutionContext parameters) {
      string newquery = null;
      var buff = StringUtil.mE(query.Trim());
      // The prefix test uses the trimmed text returned by StringUtil.mE, but the untouched query
      // is what gets embedded or passed through. Text starting with "?" or "call" is only wrapped
      // in braces.
      if ( !( buff.StartsWith("?") || buff.StartsWith("call") ) ) {
        string returnVal = "";
        string parameterList = "";
        if ( parameters != null ) {
          for ( var i = 0 ; i < parameters.fv() ; i++ ) {
            // A parameter whose e() is 1 or 3 and whose name is RETURN_VALUE adds the "? = "
            // prefix instead of a list placeholder. Every other parameter adds "?,". For example,
            // a RETURN_VALUE parameter plus two others give returnVal "? = " and parameterList
            // "?,?," before the list is closed in parentheses.
            if ( ( parameters.A(i).e() == 1 || parameters.A(i).e() == 3 ) && StringUtil.Ay(parameters.A(i).Q(), "RETURN_VALUE") ) {
              returnVal = "? = ";
            }
            else {
              parameterList += "?,";
            }
          }
          if ( StringUtil.wF(parameterList) == false ) {
            parameterList = "(" + LikeMatcher.R(parameterList, 0, parameterList.Length - 1) + ")";
          }
          else {
            parameterList = "()";
          }
        }
        // With null parameters, no parentheses are added and the result is "{CALL " followed by
        // the query and "}".
        newquery = returnVal + "CALL " + query + parameterList;
      }
      else {
        newquery = query;
      }
      return "{" + newquery + "}";
    }

    protected internal override IProcedureInfo[] GetProcedures(ResultRowReader rdr, string c, string sn, string pn) {
      ItemList<IProcedureInfo> procs = new ItemList<IProcedureInfo>();

      if ( rdr != null ) {
        try {
          while ( rdr.MoveNextRow() ) {
            // lf receives the caller's schema filter sn, and the filter is then applied again to
            // the schema that info reports.
            var catalogName = bD(rdr);
            IProcedureInfo info = lf(rdr, catalogName, sn);
            // An empty schema filter accepts every schema, and an empty name filter accepts every
            // name. Both filters apply independently.
            if ( info != null && ( StringUtil.wF(sn) || StringUtil.Ay(info.A(), sn) ) && ( StringUtil.wF(pn) || StringUtil.Ay(info.e(), pn) ) ) {
              W(StringUtil.wn("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", new[] {info.Q(), info.A(), info.e()}), DatabaseMetaDataBase.dqw);
              procs.Add(info);
            }
          }
        }
        finally {
          try {
            // The reader is always reset, even when a row throws, and errors from the reset itself
            // are ignored.
            rdr.Reset();
          }
          catch ( System.Exception ) {
          }
        }
      }
      W("Success getProcedures. Count:" + procs.CountItems(), DatabaseMetaDataBase.dqw);
      return procs.ToArrayOf(typeof(IProcedureInfo));
    }

    public override object ConvertValue(object value, int targetType, int sourceType) {
      // Type 3 receives booleans as 1 or 0. Type 9 receives the value's text, and a null value
      // goes to the base conversion.
      if ( targetType == 3 && ( value is bool ) ) {
        return (bool)value ? 1 : 0;
      }
      else if ( value != null && targetType == 9 ) {
        return value.ToString();
      }
      return base.ConvertValue(value, targetType, sourceType);
    }

    internal override ItemList<String> GetColumnNames(String catalog, String schema, String table) {
      // The result lists only primary-key column names, in the order GetPrimaryKeys returns them,
      // not every column of the table.
      ColumnRef[] keys = GetPrimaryKeys(catalog, schema, table);
      ItemList<String> names = new ItemList<String>();
      foreach ( ColumnRef key in keys ) {
        names.Add(key.k());
      }
      return names;
    }

    ///////////////////////////////////////////////////////////////////////////
    //
    // Non-public area: PROTECTED + PRIVATE routines
    //
    ///////////////////////////////////////////////////////////////////////////

    private void DropTableIfExists(TableInfo tn) {
      // The block deletes the rows and then drops the table. An error with SQLCODE -942 is
      // absorbed, and any other error is re-raised to the caller.
      var queryTemplate = "BEGIN\n  EXECUTE IMMEDIATE 'DELETE FROM {0}';  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n  EXCEPTION\n  WHEN OTHERS THEN\n  IF SQLCODE != -942 THEN\n    RAISE;\n  END IF;\nEND;";
      var sql = StringUtil.wn(queryTemplate, new[] {bX(tn)});
      var spec = new DbRequest(new CommandParameter(sql, null, OperationType.eA), 1);
      // The block runs with an empty parameter context, because the table name is inserted into
      // the text itself.
      O(spec, new ExecutionContext(), 0);
    }

    private string BuildLimitedQuery(CommandParameter sql, ReplParamTemplate variables, EmptyDialect context) {
      // A null result from S() means no paging, and the query is then rendered as is.
      var limit = sql.S();
      SqlDialect generator = SqlDialect.j(context);
      generator.mF(variables);
      if ( limit != null ) {
        // Paging wraps the query, numbers its rows as "ROW_NUMBER" from ROWNUM, and filters on that
        // column. The two-sided branch compares "ROW_NUMBER" with the offset and with offset plus
        // count. For example, offset 10 and count 5 give ""ROW_NUMBER" > 10 and "ROW_NUMBER" <= 15".
        // A count without an offset filters ROWNUM directly, which needs no numbered column.
        var template = "SELECT * FROM ( SELECT \"SQL\".*, ROWNUM \"ROW_NUMBER\" FROM ({0}) \"SQL\" ) WHERE \"ROW_NUMBER\" {1}";

        if ( limit.L() > 0 && limit.n() > 0 ) {
          var value = "> " + limit.n() + " and \"ROW_NUMBER\" <= " + ( limit.L() + limit.n() );
          template = StringUtil.wn(template, new[] {generator.mt(sql.U()), value});
          return template;
        }
        else if ( limit.L() > 0 || limit.n() > 0 ) {
          // number
          if ( limit.n() > 0 ) {
            // An offset alone keeps the numbered wrapper. For example, offset 20 gives
            // ""ROW_NUMBER" > 20".
            var value = "> " + limit.n();
            template = StringUtil.wn(template, new[] {generator.mt(sql.U()), value});
            return template;
          }
          // first 
          if ( limit.L() > 0 ) {
            // A count alone, for example 5, swaps in the simpler wrapper and produces "WHERE
            // ROWNUM <= 5".
            template = "SELECT * FROM ( SELECT \"SQL\".* FROM ({0}) \"SQL\" ) WHERE ROWNUM {1}";
            var value = "<= " + limit.L();
            template = StringUtil.wn(template, new[] {generator.mt(sql.U()), value});
          }
          return template;
        }
      }
      return generator.mt(sql.U());
    }

    private string BuildMergeStatement(string tpn, string mtn, ItemList<string> cs, int[] pk) {
      var onStr = new SqlBuilder();
      var updateStr = new SqlBuilder();
      var insertStr = new SqlBuilder();
      var selectStr = new SqlBuilder();
      // The columns are walked once, building four lists in parallel: INSERT columns, ON key
      // conditions, UPDATE assignments for non-key columns, and B-prefixed VALUES. Each name is
      // passed through e() first.
      for ( var n = 0 ; n < cs.CountItems() ; n++ ) {
        var cn = cs.GetAt(n);
        //columns insert/select
        if ( insertStr.C() > 0 ) {
          insertStr.Py(",");
        }
        insertStr.Py(e(cn));

        //Keys for on clause, build for update
        Boolean isKey = false;
        // Membership in pk is checked by a linear scan, and the loop stops at the first match. A
        // position listed twice therefore adds only one ON condition.
        for ( var p = 0 ; p < pk.Length ; p++ ) {
          if ( pk[p] == n ) {
            isKey = true;
            if ( onStr.C() > 0 ) {
              onStr.Py(" AND ");
            }
            onStr.Py("A.").Py(e(cn)).Py("=B.").Py(e(cn));
            break;
          }
        }

        //for update clause
        if ( !isKey ) {
          if ( updateStr.C() > 0 ) {
            updateStr.Py(",");
          }
          updateStr.Py("A.").Py(e(cn)).Py("=B.").Py(e(cn));
        }

        if ( selectStr.C() > 0 ) {
          selectStr.Py(",");
        }
        selectStr.Py("B.").Py(e(cn));
      }
      String sql = "MERGE /*+ APPEND */ INTO " + tpn + " A " + "USING " + mtn + " B " + "ON (" + onStr + ")" + ( updateStr.C() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateStr : "" ) + " WHEN NOT MATCHED THEN " + "INSERT (" + insertStr + ") VALUES (" + selectStr + ")";
      return sql;
    }

    private SourceOptions getSupportInfo() {
      IResultCursor comm1 = null;
      DataReader rdr = null;
      var info = new SourceOptions();
      try {
        // Get DB version.
        info.Filter = GetServerVersion();

        var sql = "SELECT LOG_MODE, SUPPLEMENTAL_LOG_DATA_ALL, SUPPLEMENTAL_LOG_DATA_MIN FROM V$DATABASE";
        comm1 = oG(new DbRequest(CommandParameter.A(sql), 1));
        rdr = this.lu(comm1, null, 0);
        if ( rdr.HasRows() ) {
          // The two supplemental-logging columns are read only in ARCHIVELOG mode. Otherwise
          // SkipDeletes and Verbose keep their defaults.
          if ( StringUtil.Ay((string)rdr.GetMappedValue(0, 16), "ARCHIVELOG") ) {
            info.UseTempTable = true;
            if ( StringUtil.Ay((string)rdr.GetMappedValue(1, 16), "YES") ) {
              info.SkipDeletes = true;
            }
            if ( StringUtil.Ay((string)rdr.GetMappedValue(2, 16), "YES") ) {
              info.Verbose = true;
            }
          }
        }

        //check pdb
        if ( info.Filter.F >= 12 ) {
          sql = "SELECT CDB FROM V$DATABASE";
          comm1 = oG(new DbRequest(CommandParameter.A(sql), 1));
          rdr = this.lu(comm1, null, 0);
          if ( rdr.HasRows() ) {
            info.Enabled = StringUtil.Ay((string)rdr.GetMappedValue(0, 16), "YES");
          }
        }
      }
      catch ( System.Exception e ) {
        // Errors are logged rather than thrown, so the caller gets whatever fields were set before
        // the failure.
        W("Failed to check the database log mode : " + StringUtil.jE(e), 2);
      }
      finally {
        if ( rdr != null ) {
          try {
            rdr.Close();
          }
          catch ( System.Exception ) {
          }
        }
        if ( comm1 != null ) {
          try {
            comm1.Reset();
          }
          catch ( System.Exception ) {
          }
        }
      }
      return info;
    }

    // Checks whether all-column supplemental logging is enabled for the table.
    private Boolean IsSupplementalLoggingEnabled(TableInfo gtv) {
      IResultCursor comm1 = null;
      DataReader rdr = null;
      try {
        var owner = gtv.V();
        var tableName = gtv.A();
        // When exactly one table matches, its owner and name, as GetTables reports them, replace
        // the given ones. Otherwise the given values are queried unchanged.
        var findDefaultSchemaVar = GetTables(gtv.I(), owner, tableName, new[] {"table"});
        if ( findDefaultSchemaVar != null && findDefaultSchemaVar.Length == 1 ) {
          owner = findDefaultSchemaVar[0].V();
          tableName = findDefaultSchemaVar[0].W();
        }
        var sql = "SELECT LOG_GROUP_TYPE FROM DBA_LOG_GROUPS WHERE OWNER = ? AND TABLE_NAME = ?";
        ExecutionContext command1Params = new ExecutionContext();
        command1Params.Add(new IParameterItem("@1", owner));
        command1Params.Add(new IParameterItem("@2", tableName));
        comm1 = oG(new DbRequest(CommandParameter.A(sql), 1));
        rdr = this.lu(comm1, command1Params, 0);
        // HasRows advances to the next row, so every log group is checked. It returns true if any
        // row is all-column logging.
        while ( rdr.HasRows() ) {
          if ( StringUtil.Ay((string)rdr.GetValue(0), "ALL COLUMN LOGGING") ) {
            return true;
          }
        }
      }
      catch ( System.Exception e ) {
        // Any query failure is logged, and the method then returns false.
        W(StringUtil.jE(e), 2);
      }
      finally {
        if ( rdr != null ) {
          try {
            rdr.Close();
          }
          catch ( System.Exception ) {
          }
        }
        if ( comm1 != null ) {
          try {
            comm1.Reset();
          }
          catch ( System.Exception ) {
          }
        }
      }
      return false;
    }

    // Checks whether the table is enabled in a flashback archive.
    // <param name="tableName">
    // <returns>
    private Boolean IsFlashbackArchiveEnabled(String tableName) {
      DataReader rdr = null;
      IResultCursor comm = null;
      var value = "";
      try {
        var pms = new ExecutionContext();
        // Both bound values are typed as 16. @p1 carries the table name, and @p2 carries the
        // status text ENABLED.
        pms.Add(new IParameterItem("@p1", 16, tableName));
        pms.Add(new IParameterItem("@p2", 16, "ENABLED"));
        ComparisonNode condition1 = new ComparisonNode(new ColumnExpression("TABLE_NAME"), CompareOp.mWh, new BoolConstant("@p1"));
        ComparisonNode condition2 = new ComparisonNode(new ColumnExpression("STATUS"), CompareOp.mWh, new BoolConstant("@p2"));

        // The query selects TABLE_NAME from DBA_FLASHBACK_ARCHIVE_TABLES under two conditions:
        // TABLE_NAME against @p1 and STATUS against @p2, combined with LogicalOperator.mXM.
        BinaryNode expression = new BinaryNode(condition1, LogicalOperator.mXM, condition2);
        NodeList<Expression> columns = new NodeList<Expression>();
        columns.Add(new ColumnExpression("TABLE_NAME", "TABLE_NAME", null));

        JoinStatement builder = new JoinStatement(null);
        builder.KP(new TableInfo("", "", "DBA_FLASHBACK_ARCHIVE_TABLES"));
        builder.KX(columns);
        builder.Kv(expression);

        var sql = SqlDialect.U();
        sql.n(builder);
        comm = oG(new DbRequest(CommandParameter.A(sql.C()), 1));
        rdr = this.lu(comm, pms, 0);
        if ( rdr.HasRows() ) {
          value = (String)rdr.GetMappedValue(0, 16);
        }
      }
      catch ( System.Exception e ) {
        W(StringUtil.jE(e), 2);
      }
      finally {
        if ( rdr != null ) {
          try {
            rdr.Close();
          }
          catch ( System.Exception ) {
          }
        }
        if ( comm != null ) {
          try {
            comm.Reset();
          }
          catch ( System.Exception ) {
          }
        }
      }
      // The result is true only when a row came back and its TABLE_NAME matches the requested name
      // under StringUtil.Ay. A query error leaves value empty.
      return StringUtil.Ay(value, tableName);
    }

    public static Boolean IsOracleProvider(string v) {
      // An empty or null name is rejected before the provider-name comparison is made.
      return ( !StringUtil.wF(v) ) && StringUtil.AC(v, "System.Data.CData.OracleOci");
    }
  }
}
