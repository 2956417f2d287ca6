/*
 * Reads catalog, schema, table, column and key metadata from a database that describes itself
 * through sys_* tables, and carries out table synchronisation steps against it. OnOpened must run
 * first: it overlays SYS_SQLINFO rows onto the capability context and reads sys_tabletypes into
 * the two type-name arrays that GetTables uses to split tables from views. The metadata getters
 * log the call and hand off to inherited fetch helpers. PrepareSync trims sync options by
 * capability, while the temp-table, merge and marker methods build SQL text and run it through
 * inherited execute helpers. GetDataTypes returns a fixed type list, plus UUID when the driver
 * reports it.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Threading;


namespace QueryEngine {
  internal class SqlSchemaProvider : DatabaseMetaDataBase, ILogSink {

    /// <summary>
    /// Names of table types whose sys_tabletypes TYPE is exactly "TABLE". It stays null until
    /// OnOpened reads at least one TABLE or VIEW row, and ClearCache sets it back to null.
    /// </summary>
    private string[] tableNames = null;

    /// <summary>
    /// Names of table types whose sys_tabletypes TYPE is exactly "VIEW". It is assigned together
    /// with tableNames, so one can be an empty array while the other has entries.
    /// </summary>
    private string[] viewNames = null;

    public SqlSchemaProvider ( IResultSource owner ) : base( owner ) {}

    /// <summary>
    /// Base setup runs first, then capabilities, then table types. Both reads log failures and do
    /// not throw, so a connection whose sys tables are missing still opens with default
    /// capabilities and null type arrays.
    /// </summary>
    protected internal override void OnOpened ( bool schemaCaseSensitive ) {
      base.OnOpened( schemaCaseSensitive );
      // GetCapabilities supplies the starting context. initializeCapabilities writes SYS_SQLINFO
      // values into that same object and returns it.
      supportedCapabilities = initializeCapabilities( GetCapabilities() );
      initializeSchemaConfigs();
    }

    /// <summary>
    /// No code in this class reads sys_tabletypes again after this. A later unfiltered GetTables
    /// therefore runs a single query that keeps every row.
    /// </summary>
    public override void ClearCache () {
      base.ClearCache();
      viewNames = null;
      tableNames = null;
    }

    public override ConnectionContext GetCapabilities () {
      // Every call takes the base context and forces multiple reading statements on, whatever
      // SYS_SQLINFO said.
      ConnectionContext ret = base.GetCapabilities();
      ret.supportsMultipleReadingStatements = true;
      return ret;
    }

    public override DataTypeEntry[] GetCatalogs () {
      checkReleased();
      // CatalogName is aliased to TABLE_CATALOG before the rows are handed to convertToCatalog.
      DataTypeEntry[] ret = convertToCatalog( executeQuery( "SELECT CatalogName as TABLE_CATALOG FROM sys_catalogs", null ) );
      return ret;
    }

    public override IIndexInfo[] GetSchemas ( string catalog ) {
      checkReleased();
      // The message is logged at the verbosityInfo level.
      logDebug( string.Format( "Invoking getSchemas({0})", catalog ), verbosityInfo );

      IIndexInfo[] ret = fetchSchemas( catalog );
      return ret;
    }

    public override IColumnInfo[] GetColumns ( string catalog, string schema,
      string tableName, string columnNamePattern ) {
      checkReleased();
      logDebug( string.Format( "Invoking getColumns({0}, {1}, {2})", catalog, schema, tableName ), verbosityInfo );

      IColumnInfo[] ret = fetchColumns( catalog, schema, tableName );
      return ret;
    }

    public override ITableEntry[] GetTables ( string catalog,
      string schema, string tableName, string[] types ) {

      // The types list is formatted only when the configured Verbosity option text equals
      // verbosityInfo as a string. For types ["TABLE","VIEW"] the log shows "{TABLE, VIEW}". For
      // null or empty types it shows an empty string.
      if ( string.Equals( StringUtil.toString( verbosityInfo ), driverProperties.GetOptionString( "Verbosity" ) ) ) {
        SqlBuilder sb = new SqlBuilder();
        if ( types != null && types.Length > 0 ) {
          sb.append( "{" ).append( types[0] );
          for ( int i = 1; i < types.Length; i++ ) {
            sb.append( ", " ).append( types[i] );
          }
          sb.append( "}" );
        }
        logDebug( string.Format( "Invoking getTables({0}, {1}, {2})", catalog,
          schema, sb.ToString() ), verbosityInfo );
      }

      // Each non-null filter is bound as a named parameter rather than spliced into the SQL. The
      // first filter present opens the WHERE clause and later ones are joined with AND. For
      // catalog "c", schema null and table "t" this gives " WHERE  CatalogName = @catalog AND
      // TableName = @table" with two parameters. An empty string is not null, so it filters for
      // equality with "".
      SqlBuilder cond = new SqlBuilder();
      ExecutionContext param = new ExecutionContext();
      if ( catalog != null ) {
        if ( cond.length() == 0 ) cond.append( " WHERE " );
        cond.append( " CatalogName = @catalog" );
        param.Add( new IParameterItem( "catalog", catalog ) );
      }
      if ( schema != null ) {
        if ( cond.length() == 0 ) {
          cond.append( " WHERE " );
        } else {
          cond.append( " AND " );
        }
        cond.append( " SchemaName = @schema" );
        param.Add( new IParameterItem( "schema", schema ) );
      }
      if ( tableName != null ) {
        if ( cond.length() == 0 ) {
          cond.append( " WHERE " );
        } else {
          cond.append( " AND " );
        }
        cond.append( " TableName = @table" );
        param.Add( new IParameterItem( "table", tableName ) );
      }

      ITableEntry[] ret;
      if ( types == null ) {
        // With no type filter, tables and views are fetched by two identical queries, each
        // filtered by the table-type names read from sys_tabletypes. If that read failed or
        // returned nothing, both name arrays stay null, the first query keeps every row, and
        // the view query is skipped so no row appears twice.
        ITableEntry[] table = initAllCapabilities( "SELECT * FROM sys_tables " + cond, tableNames, param );
        ITableEntry[] view = ( tableNames == null && viewNames == null ) ? new ITableEntry[0]
          : initAllCapabilities( "SELECT * FROM sys_tables " + cond, viewNames, param );
        // Table rows come first, followed by view rows.
        ret = combine( table, view );
      } else{
        // With an explicit list, a row is kept only if its TableType equals one entry exactly and
        // case-sensitively. An empty array therefore matches no row and gives an empty result.
        ret = initAllCapabilities( "SELECT * FROM sys_tables " + cond, types, param );
      }
      return ret;
    }

    public override ColumnRef[] GetPrimaryKeys ( string catalog, string schema,
      string table ) {
        checkReleased();
      logDebug( string.Format( "Invoking getPrimaryKeys({0}, {1}, {2})", catalog, schema,
        table ), verbosityInfo );

      ColumnRef[] ret = fetchPrimaryKeys( catalog, schema, table );
      return ret;
    }

    public override IForeignKeyInfo[] GetForeignKeys ( string catalog, string schema,
      string table, int fkType ) {
      checkReleased();
      logDebug( string.Format( "Invoking getForeignKeys({0}, {1}, {2}, {3})", catalog,
        schema, table, fkType+"" ), verbosityInfo );

      // fkType is passed through unchanged; it was turned into a string above only for the log
      // text.
      IForeignKeyInfo[] ret = fetchForeignKeys( catalog, schema, table, fkType );
      return ret;
    }


    public override string GetProviderName () {
      // The "providername" option wins when it is non-empty. A null driverProperties, or an option
      // that is missing or empty, falls back to the built-in default name.
      string ret = this.driverProperties != null ? this.driverProperties.GetOptionString( "providername" ) : null;
      return ret != null && ret.Length > 0 ? ret : "EvdeFenDriver";
    }

    protected internal override string GetConnectionString ( SyncHashtable<string,string> properties ) {
      string metaDataQuery = null;
      return metaDataQuery;
    }

    protected internal override ConnectionProvider CreateProviderConnection ( string className, string metaDataQuery, SyncHashtable<string,string> properties ) {
      // The provider is resolved by className alone.
      ConnectionProvider dmd = ConnectionProvider.getInstance( className );
      return dmd;
    }

    protected internal override SchemaRenamingRewriter CreateTypeMapper () {
      SchemaRenamingRewriter ret = new SchemaRenamingRewriter( this, true, true );
      return ret;
    }

    public override object ConvertValue ( object obj, int colId, int sqlDataType ) {
      object ret;
      // Boxed time values are converted with the shared conversionContext, and colId and
      // sqlDataType are not consulted for them. Every other value goes through the base
      // conversion.
      if ( obj is TimeValueBox ) {
        ret = convertTimeValue( ( TimeValueBox ) obj, conversionContext );
      } else {
        ret = base.ConvertValue( obj, colId, sqlDataType );
      }
      return ret;
    }

    /// <summary>
    /// Builds one ColumnDefinition3 per reader field from the schema-table row at the same index.
    /// Optional schema columns are tested with Columns.IndexOf, so a provider that omits them
    /// yields defaults instead of an exception.
    /// </summary>
    protected internal override ItemList<ColumnDefinition3> ReadColumnMetadata ( IDataReader dr, DbObject field ) {
      DataTable schemaTable = dr.GetSchemaTable();
      int fldCount = dr.FieldCount;

      ItemList<ColumnDefinition3> ret = new ItemList<ColumnDefinition3>();
      for ( int i = 0; i < fldCount; i++ ) {
        DataRow schemaRow = schemaTable.Rows[i];
        string baseCatalogName = null;
        string baseSchemaName = null;
        string baseTableName = null;
        string tableAlias = null;
        string columnName = null;
        bool isKey;
        // 16 is the fallback type code. It is the same code the VARCHAR mapping uses in
        // GetDataTypes.
        int dataType = 16;

        try {
          // DataRow's string indexer throws when the column does not exist, so a missing
          // BaseCatalogName leaves null. The "as string" cast also turns DBNull into null.
          baseCatalogName = schemaRow[ "BaseCatalogName" ] as string;
        } catch ( Exception ) { }

        baseSchemaName = schemaRow["BaseSchemaName"] as string;

        // The field's own table info is used only when its field index count equals the reader's
        // field count. That keeps position i pointing at the same column in both.
        if ( field != null && field.getFieldIndex() != null &&
          field.getFieldIndex().getCount() == fldCount ) {
          TableInfo tableColumn = getFieldTable( field, i );
          if ( tableColumn != null ) {
            baseTableName = tableColumn.getName();
            tableAlias = tableColumn.getAlias();
          }
        }
        // The fallback order is BaseTableName, then TableName, then null when neither schema
        // column exists. The alias is then set equal to the chosen table name.
        if ( baseTableName == null ) {
          try {
            baseTableName = schemaRow["BaseTableName"] as string;
          } catch {
            try {
              baseTableName = schemaRow["TableName"] as string;
            } catch { }
          }
          tableAlias = baseTableName;
        }
        columnName = schemaRow["ColumnName"] as string;

        // isKey also sets the nullable default below, so key columns are treated as non-nullable
        // unless IsNullable says otherwise.
        isKey = false;
        if ( schemaTable.Columns.IndexOf( "IsKey" ) > -1 ) {
          isKey = toBoolean( schemaRow[ "IsKey" ], false );
        }

        // When DataType and DataTypeName are both DBNull, the code is 16. When only DataType is
        // DBNull, the name is converted, so DataTypeName "INTEGER" goes through
        // convertDataTypeFromString. Otherwise CompactDataType is parsed, with 16 as the parse
        // fallback.
        if ( DBNull.Value.Equals( schemaRow["DataType"] ) ) {
          if ( DBNull.Value.Equals( schemaRow["DataTypeName"] ) ) {
            dataType = 16;
          } else {
            dataType = convertDataTypeFromString( ( string ) schemaRow["DataTypeName"] );
          }
        } else {
          dataType = StringUtil.parseInt( ( string ) schemaRow["CompactDataType"], 16 );
        }

        string systemDataType = MetaHelper.getSystemType( dataType );
        // Code 9 is reported as "UUID", matching the UUID mapping that GetDataTypes adds with
        // dataType 9.
        if ( dataType == 9 ) {//UUID
          systemDataType = "UUID";
        }

        // The properties are stored as a flat list of alternating names and values.
        ItemList<string> propertyList = new ItemList<string>();
        propertyList.Add( "SystemDataType" );
        propertyList.Add( systemDataType );
        // Ordinal falls back to the loop index. The column name fills both name slots. Nullable is
        // !isKey when the IsNullable column is absent, and !isKey is also passed to toBoolean as
        // its fallback.
        ret.Add( new ColumnDefinition3(
          schemaTable.Columns.IndexOf( "Ordinal" ) > -1 ? toInt( schemaRow["Ordinal"], i ) : i,
          baseCatalogName,
          baseSchemaName,
          baseTableName,
          tableAlias,
          columnName,
          columnName,
          dataType,
          0,
          schemaTable.Columns.IndexOf( "ColumnSize" ) > -1 ? toInt( schemaRow["ColumnSize"], 0 ) : 0,
          schemaTable.Columns.IndexOf( "NumericPrecision" ) > -1 ? toInt( schemaRow["NumericPrecision"], 0 ) : 0,
          schemaTable.Columns.IndexOf( "NumericScale" ) > -1 ? toInt( schemaRow["NumericScale"], 0 ) : 0,
          false,
          false,
          false,
          schemaTable.Columns.IndexOf( "IsNullable" ) > -1 ? toBoolean( schemaRow["IsNullable"], !isKey ) : (!isKey),
          schemaTable.Columns.IndexOf( "IsReadOnly" ) > -1 ? toBoolean( schemaRow["IsReadOnly"], false ) : false,
          isKey,
          schemaTable.Columns.IndexOf( "IsAutoIncrement" ) > -1 ? toBoolean( schemaRow["IsAutoIncrement"], false ) : false,
          null,
          null,
          propertyList
        ) );
      }

      return ret;
    }

    public override TableAlterResult PrepareSync ( DataReader reader, TableInfo table, SyncOptions transferOptions ) {

      // All adjustments are made on the object returned by clone(), and that object is what
      // base.PrepareSync receives.
      SyncOptions importingTransferOptions = transferOptions.clone();

      // Under merge mode 1, bmTxOption is zeroed when option 1 is set and capability 6 is missing.
      // Option 32 is always stripped: & -33 clears the bit worth 32, so a tableOption of 47
      // becomes 15.
      if ( importingTransferOptions.executesMerge( 1 ) ) {
        if ( importingTransferOptions.containsOption( 1 ) ) {
          if ( importingTransferOptions.bmTxOption != 0 && !hasCapability( 6 ) ) {
            importingTransferOptions.bmTxOption = 0;
            logWarning( SqlCategory, "[" + getDriverSerial() + "|Q-Id]\t[SQL |Cache ] ", "The 'RENAME BACKUP MANAGER' is disabled, because it requires drop table and rename table capabilities.", new string[0] );
          }
        }
        if ( importingTransferOptions.containsOption( 32 ) ) {
          importingTransferOptions.tableOption &= -33;
          logWarning( SqlCategory, "[" + getDriverSerial() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", new string[0] );
        }
      }
      // For transfer policies above 1, capability 7 gates bmTxOption under merge mode 2 with flag
      // 1. limitRowCount is copied from the caller's options only when transaction statements are
      // supported; otherwise it is 0.
      if ( importingTransferOptions.transferPolicy > 1 ) {
        if ( importingTransferOptions.executesMerge( 2 ) && importingTransferOptions.containsFlag( 1 ) ) {
          if ( importingTransferOptions.bmTxOption != 0 && !hasCapability( 7 ) ) {
            importingTransferOptions.bmTxOption = 0;
            logWarning( SqlCategory, "[" + getDriverSerial() + "|Q-Id]\t[SQL |Cache ] ", "The 'ROWS BACKUP MANAGER' is disabled, because it requires create table, drop table and rename table capabilities.", new string[0] );
          }
        }
        if ( GetCapabilities().supportsTransactionStatements ) {
          importingTransferOptions.limitRowCount = transferOptions.limitRowCount;
        } else {
          importingTransferOptions.limitRowCount = 0;
        }
      }
      TableAlterResult ret = base.PrepareSync( reader, table, importingTransferOptions );
      return ret;
    }

    public override void UpdateSyncMarkers (
      TableInfo current, TableInfo import, SyncOptions transferOptions ) {

      IColumnInfo[] importKeys = GetColumns(
        current.getCatalog(),
        current.getSchema(),
        current.getName(),
        null
      );
      // Source and replace names are quoted by withQuota. The key column is inserted into the SQL
      // exactly as given.
      string keyColumn = transferOptions.syncKeyColumn;
      string sourceTable = withQuota( getTableName( import, nameResolver ) );
      string replaceTable = withQuota( getTableName( current, nameResolver ) );
      string updateRevSync = buildUpdateRevisionSyncQuery( sourceTable, replaceTable, keyColumn );
      // Revision rows are closed first. Rows that the backup INSERT below adds afterwards are
      // therefore not touched by this UPDATE.
      executeUpdate( new DbRequest( new CommandParameter( updateRevSync, null, OperationType.Other ), 1 ), null, 0 );

      // Unless merge mode 4 is in effect, every row of the current table is copied into the import
      // table.
      if ( !transferOptions.executesMerge( 4 ) ) {
        string backupData = buildTempDataBackupQuery( sourceTable, replaceTable );
            executeUpdate( new DbRequest( new CommandParameter( backupData, null, OperationType.Other ), 1 ), null, 0 );
      }

    }

    /// <summary>
    /// For source S, replace R and key k, the query is roughly: UPDATE S SET _cdatasync_active =
    /// false, _cdatasync_end = (SELECT _cdatasync_start FROM R WHERE R.k = S.k) WHERE
    /// S._cdatasync_active = true AND S.k = (SELECT k FROM R WHERE R.k = S.k). Only active S rows
    /// whose key exists in R change. Each scalar subquery expects at most one R row per key.
    /// </summary>
    private string buildUpdateRevisionSyncQuery ( string sourceTable, string replaceTable, string keyColumn  ) {
      string ret = "UPDATE "+sourceTable
        +" SET _cdatasync_active = false, _cdatasync_end = "
        +"( SELECT _cdatasync_start FROM "+replaceTable
        +" WHERE "+ replaceTable+"."+keyColumn
        +" = "+sourceTable+"."+keyColumn+") WHERE "
        +sourceTable+"._cdatasync_active = true AND "+sourceTable+"."+keyColumn
        +" = ( SELECT "+keyColumn+" FROM "
        +replaceTable+ " WHERE "+replaceTable+"."+keyColumn
        +" = "+sourceTable+"."+keyColumn+")";
      return ret;
    }
    private string buildTempDataBackupQuery ( string sourceTable, string replaceTable ) {
        // SELECT * maps columns by position, so both tables need the same column count and order.
        string ret = "INSERT INTO " + sourceTable +" SELECT * FROM " + replaceTable;
        return ret;
    }

    public override TableInfo CreateTempTable ( TableInfo src, TableInfo target,
      bool dropTableIfExists, SyncOptions transferOptions ) {
      // The temp table takes the target's catalog, schema and name, each passed through
      // getSqlName.
      TableInfo tmpTable = new TableInfo( getSqlName( target.getCatalog() ), getSqlName( target.getSchema() ), getSqlName( target.getName() ) );

      if ( dropTableIfExists ) {
        string tempTableName = tmpTable.getFullName();
        string tempTableQuery = "DROP TABLE IF EXISTS " + tempTableName;
        CommandParameter tempTableQueryParam = new CommandParameter( tempTableQuery, null, OperationType.Other );
        // A failed drop is only logged. Creation still proceeds, and if the table survived the
        // drop, creation is expected to fail below.
        try {
          executeUpdate( new DbRequest( tempTableQueryParam, 1 ), null, 0 );
        } catch ( Exception ex ) {
          logWarning( SqlCategory, "Unable to drop the temp table[{0}], error: {1}", new string[] { tempTableName, StringUtil.getErrorMessage( ex ) } );
        }
      }

      try {
        // Missing names, missing source columns and creation errors are all caught below and
        // rethrown as one provider error that carries the temp table name and the cause's message.
        if ( ( src == null || String.IsNullOrEmpty( src.getName() ) ) || ( tmpTable == null || String.IsNullOrEmpty( tmpTable.getName() ) ) )
          throw new Exception( "Lack of the original table name or temp table name." );
        IColumnInfo[] cDriverCol = GetColumns( src.getCatalog(), src.getSchema(), src.getName(), null );
        if ( cDriverCol == null || cDriverCol.Length < 1 )
          throw new Exception( "Lack of the column information." );

        BackupSqlHelper.CreateTableFromColumns( this, tmpTable, cDriverCol, null, null, transferOptions );

      } catch ( Exception e ) {
        throw ExceptionFactory2.create( GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].",
          new object[] { tmpTable == null ? "" : tmpTable.getFullName(), StringUtil.getErrorMessage( e ) } );
      }
      return tmpTable;
    }

    public override void MergeTempTable ( TableInfo tempTable, TableInfo table, SyncOptions transferOptions ) {
      // No table names are available to report here, so both placeholders show UNKNOWN.
      if ( ( tempTable == null || String.IsNullOrEmpty( tempTable.getName() ) ) || ( table == null || String.IsNullOrEmpty( table.getName() ) ) ) {
        throw ExceptionFactory2.create( GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
          new object[] { "UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required." } );
      }

      IColumnInfo[] cols = null;
      Exception cause = null;
      // The target name is normalised with getSqlName, the same way CreateTempTable names its temp
      // table.
      TableInfo targetTable = new TableInfo( getSqlName( table.getCatalog() ), getSqlName( table.getSchema() ), getSqlName( table.getName() ) );
      try {
        cols = GetColumns( tempTable.getCatalog(), tempTable.getSchema(), tempTable.getName(), null );
      } catch ( Exception e ) {
        cause = e;
      } finally {
        // This check runs in finally, so it also runs after a caught exception. Either a failed
        // read or an empty column list raises the provider error, with the caught message or a
        // fixed text as the cause.
        if ( cols == null || cols.Length == 0 ) {
          string causeMsg;
          if ( cause != null ) {
            causeMsg = StringUtil.getErrorMessage( cause );
          } else {
            causeMsg = "Failed to retrieve the source table schema";
          }
          throw ExceptionFactory2.create( GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
            new object[] { tempTable.getFullName(), withQuota( targetTable ), causeMsg } );
        }
      }
      try {
        // The column list read from the temp table drives the merge, and errors are rewrapped with
        // both table names.
        BackupSqlHelper.MergeIntoTable( this, tempTable, cols, targetTable, transferOptions );
      } catch ( Exception e ) {
        throw ExceptionFactory2.create( GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
          new object[] { tempTable.getFullName(), withQuota( targetTable ), StringUtil.getErrorMessage( e ) } );
      }
    }

    public override void ExecuteMergeStatement ( TableInfo srcTable, TableInfo tgtTable, IColumnInfo[] columns,
      IColumnInfo[] criteria ) {

      // Both lists must be non-empty, because an empty ON clause or an empty INSERT list would
      // produce invalid SQL.
      if ( columns == null || columns.Length == 0 )
        throw new Exception( "Columns of merge statement cannot be null or empty" );

      if ( criteria == null || criteria.Length == 0 )
        throw new Exception( "Column criteria of merge statement cannot be null or empty" );

      SqlSchemaProvider sdd = this;
      string src = sdd.withQuota( srcTable );

      // S aliases the source and D aliases the target throughout the generated statement.
      string Salias = "S";
      string tgt = sdd.withQuota( tgtTable );
      string Talias = "D";

      SqlBuilder sbON = new SqlBuilder();
      SqlBuilder sbUpd = new SqlBuilder();
      SqlBuilder sbInsCName = new SqlBuilder();
      SqlBuilder sbInsCValue = new SqlBuilder();

      // Each criterion adds D.col=S.col to the ON clause, joined with AND. Criteria [id] and
      // columns [id, name] give: MERGE INTO T AS D USING Src AS S ON (D.id=S.id) WHEN MATCHED THEN
      // UPDATE SET D.name=S.name WHEN NOT MATCHED THEN INSERT (id, name) VALUES (S.id, S.name);
      // with names wrapped by quoteColumn.
      for ( int i = 0; i < criteria.Length; i++ ) {
        IColumnInfo cord = criteria[i];
        IColumnInfo ctgt = criteria[i];
        string cordName = sdd.quoteColumn( cord.getBaseName() );
        string ctgtName = sdd.quoteColumn( ctgt.getBaseName() );
        if ( sbON.length() > 0 ) {
          sbON.append( " AND " );
        }
        sbON.append( Talias ).append( "." ).append( ctgtName );
        sbON.append( "=" );
        sbON.append( Salias ).append( "." ).append( cordName );
      }

      for ( int i = 0; i < columns.Length; i++ ) {
        IColumnInfo corc = columns[i];
        IColumnInfo ctac = columns[i];
        string corcName = sdd.quoteColumn( corc.getBaseName() );
        string ctacName = sdd.quoteColumn( ctac.getBaseName() );
        // Join columns are left out of UPDATE SET because they already match. If every column is a
        // criterion, the SET list is empty and the WHEN MATCHED clause is left out.
        if ( !CU_NameMatchOneOf( criteria, corc ) ) {
          if ( sbUpd.length() > 0 ) {
            sbUpd.append( ", " );
          }
          sbUpd.append( Talias ).append( "." ).append( ctacName );
          sbUpd.append( "=" );
          sbUpd.append( Salias ).append( "." ).append( corcName );
        }
        if ( sbInsCName.length() > 0 ) {
          sbInsCName.append( ", " );
        }
        sbInsCName.append( ctacName );
        if ( sbInsCValue.length() > 0 ) {
          sbInsCValue.append( ", " );
        }
        sbInsCValue.append( Salias ).append( "." ).append( corcName );
      }

      SqlBuilder query = new SqlBuilder();
      query.append( "MERGE INTO " ).append( tgt )
        .append( " AS " ).append( Talias ).append( " USING " ).append( src )
        .append( " AS " ).append( Salias ).append( " ON (" ).append( sbON ).append( ")" )
        .append( sbUpd.length() > 0 ? " WHEN MATCHED THEN UPDATE SET " + sbUpd : "" )
        .append( " WHEN NOT MATCHED THEN" )
        .append( " INSERT (" ).append( sbInsCName ).append( ")" )
        .append( " VALUES (" ).append( sbInsCValue ).append( ");" );

      // The statement runs through the reader path. The finally block closes the reader and resets
      // the command, and it swallows their errors so they cannot replace an exception from
      // execution.
      DbRequest tsc = new DbRequest( CommandParameter.create( query.ToString() ), 1 );

      IResultCursor dbcmd = null;
      DataReader dr = null;

      try {
        dbcmd = sdd.createCommand( tsc );
        dr = sdd.executeReader( dbcmd, new ExecutionContext(), 0 );
      } finally {
        if ( dr != null ) {
          try {
            dr.Close();
          } catch ( Exception closeex ) {
          }
        }
        if ( dbcmd != null ) {
          try {
            dbcmd.Reset();
          } catch ( Exception closeex ) {
          }
        }
      }
    }
    /// <summary>
    /// Base names are compared ordinally and case-sensitively, so "ID" does not match "id". Two
    /// null names do match.
    /// </summary>
    bool CU_NameMatchOneOf ( IColumnInfo[] columns, IColumnInfo column ) {
      string name = column.getBaseName();
      foreach ( IColumnInfo columnImpl in columns ) {
        if ( string.Equals( name, columnImpl.getBaseName(), StringComparison.Ordinal ) )
          return true;
      }
      return false;
    }

    /// <summary>
    /// Fourteen fixed mappings are always returned. BINARY and VARBINARY share type code 1. If
    /// reading the driver's DATATYPES schema throws, the fixed list is returned as it stands.
    /// </summary>
    protected internal override JsonArray GetDataTypes () {
      JsonArray ret = new JsonArray();

      TypeMapping varcharTD = new TypeMapping();
      varcharTD.name = "VARCHAR";
      varcharTD.dataType = 16;
      varcharTD.maxLength = Int32.MaxValue;
      varcharTD.createParams = "VARCHAR({0})";
      varcharTD.createParamsFormat = "length";
      varcharTD.javaClassName = "VARCHAR";
      varcharTD.autoIncrement = false;
      varcharTD.caseSensitive = true;
      varcharTD.defPrecision = null;
      varcharTD.defScale = null;
      ret.Add( varcharTD );

      TypeMapping charTD = new TypeMapping();
      charTD.name = "CHAR";
      charTD.dataType = 23;
      charTD.maxLength = Int32.MaxValue;
      charTD.createParams = "CHAR({0})";
      charTD.createParamsFormat = "length";
      charTD.javaClassName = "CHAR";
      charTD.autoIncrement = false;
      charTD.caseSensitive = true;
      charTD.defPrecision = null;
      charTD.defScale = null;
      ret.Add( charTD );

      TypeMapping bitTD = new TypeMapping();
      bitTD.name = "BIT";
      bitTD.dataType = 3;
      bitTD.maxLength = 1;
      bitTD.createParams = "BIT";
      bitTD.createParamsFormat = null;
      bitTD.javaClassName = "BIT";
      bitTD.autoIncrement = true;
      bitTD.caseSensitive = true;
      bitTD.defPrecision = null;
      bitTD.defScale = null;
      ret.Add( bitTD );

      TypeMapping binaryTD = new TypeMapping();
      binaryTD.name = "BINARY";
      binaryTD.dataType = 1;
      binaryTD.maxLength = Int32.MaxValue;
      binaryTD.createParams = "BINARY({0})";
      binaryTD.createParamsFormat = "length";
      binaryTD.javaClassName = "BINARY";
      binaryTD.autoIncrement = false;
      binaryTD.caseSensitive = true;
      binaryTD.defPrecision = null;
      binaryTD.defScale = null;
      ret.Add( binaryTD );

      TypeMapping varbinaryTD = new TypeMapping();
      varbinaryTD.name = "VARBINARY";
      varbinaryTD.dataType = 1;
      varbinaryTD.maxLength = Int32.MaxValue;
      varbinaryTD.createParams = "VARBINARY({0})";
      varbinaryTD.createParamsFormat = "length";
      varbinaryTD.javaClassName = "VARBINARY";
      varbinaryTD.autoIncrement = false;
      varbinaryTD.caseSensitive = true;
      varbinaryTD.defPrecision = null;
      varbinaryTD.defScale = null;
      ret.Add( varbinaryTD );

      TypeMapping bigintTD = new TypeMapping();
      bigintTD.name = "BIGINT";
      bigintTD.dataType = 12;
      bigintTD.maxLength = 19;
      bigintTD.createParams = "BIGINT";
      bigintTD.createParamsFormat = null;
      bigintTD.javaClassName = "BIGINT";
      bigintTD.autoIncrement = true;
      bigintTD.caseSensitive = true;
      bigintTD.defPrecision = null;
      bigintTD.defScale = null;
      ret.Add( bigintTD );

      TypeMapping integerTD = new TypeMapping();
      integerTD.name = "INTEGER";
      integerTD.dataType = 11;
      integerTD.maxLength = 10;
      integerTD.createParams = "INTEGER";
      integerTD.createParamsFormat = null;
      integerTD.javaClassName = "INTEGER";
      integerTD.autoIncrement = true;
      integerTD.caseSensitive = true;
      integerTD.defPrecision = null;
      integerTD.defScale = null;
      ret.Add( integerTD );

      TypeMapping smallintTD = new TypeMapping();
      smallintTD.name = "SMALLINT";
      smallintTD.dataType = 10;
      smallintTD.maxLength = 5;
      smallintTD.createParams = "SMALLINT";
      smallintTD.createParamsFormat = null;
      smallintTD.javaClassName = "SMALLINT";
      smallintTD.autoIncrement = true;
      smallintTD.caseSensitive = true;
      smallintTD.defPrecision = null;
      smallintTD.defScale = null;
      ret.Add( smallintTD );

      TypeMapping floatTD = new TypeMapping();
      floatTD.name = "FLOAT";
      floatTD.dataType = 15;
      floatTD.maxLength = 24;
      floatTD.createParams = "FLOAT";
      floatTD.createParamsFormat = null;
      floatTD.javaClassName = "FLOAT";
      floatTD.autoIncrement = true;
      floatTD.caseSensitive = true;
      floatTD.defPrecision = null;
      floatTD.defScale = null;
      ret.Add( floatTD );

      TypeMapping doubleTD = new TypeMapping();
      doubleTD.name = "DOUBLE";
      doubleTD.dataType = 8;
      doubleTD.maxLength = 53;
      doubleTD.createParams = "DOUBLE";
      doubleTD.createParamsFormat = null;
      doubleTD.javaClassName = "DOUBLE";
      doubleTD.autoIncrement = true;
      doubleTD.caseSensitive = true;
      doubleTD.defPrecision = null;
      doubleTD.defScale = null;
      ret.Add( doubleTD );

      TypeMapping decimalTD = new TypeMapping();
      decimalTD.name = "DECIMAL";
      decimalTD.dataType = 7;
      decimalTD.maxLength = 38;
      decimalTD.createParams = "DECIMAL({0},{1})";
      decimalTD.createParamsFormat = "precision, scale";
      decimalTD.javaClassName = "DECIMAL";
      decimalTD.autoIncrement = true;
      decimalTD.caseSensitive = false;
      decimalTD.defPrecision = "38";
      decimalTD.defScale = "0";
      ret.Add( decimalTD );

      TypeMapping dateTD = new TypeMapping();
      dateTD.name = "DATE";
      dateTD.dataType = 5;
      dateTD.maxLength = 3;
      dateTD.createParams = "DATE";
      dateTD.createParamsFormat = null;
      dateTD.javaClassName = "DATE";
      dateTD.autoIncrement = true;
      dateTD.caseSensitive = true;
      dateTD.defPrecision = null;
      dateTD.defScale = null;
      ret.Add( dateTD );

      TypeMapping timeTD = new TypeMapping();
      timeTD.name = "TIME";
      timeTD.dataType = 17;
      timeTD.maxLength = 5;
      timeTD.createParams = "TIME";
      timeTD.createParamsFormat = null;
      timeTD.javaClassName = "TIME";
      timeTD.autoIncrement = true;
      timeTD.caseSensitive = true;
      timeTD.defPrecision = null;
      timeTD.defScale = null;
      ret.Add( timeTD );

      TypeMapping datetimeTD = new TypeMapping();
      datetimeTD.name = "TIMESTAMP";
      datetimeTD.dataType = 6;
      datetimeTD.maxLength = 8;
      datetimeTD.createParams = "TIMESTAMP";
      datetimeTD.createParamsFormat = null;
      datetimeTD.javaClassName = "TIMESTAMP";
      datetimeTD.autoIncrement = true;
      datetimeTD.caseSensitive = true;
      datetimeTD.defPrecision = null;
      datetimeTD.defScale = null;
      ret.Add( datetimeTD );

      //DATATYPES
      DataTable capinfo;
      try {
        capinfo = this.drvConn.GetSchema( "DATATYPES" );
      } catch ( Exception ) {
        return ret;
      }

      // The first item of each row is upper-cased, so the UUID check below ignores case. A null
      // schema table leaves the list empty and adds no UUID.
      ItemList<string> cinfo = new ItemList<string>();
      if ( capinfo != null ) {
        for ( int i = 0; i < capinfo.Rows.Count; i++ ) {
          cinfo.Add( ( ( string ) capinfo.Rows[i].ItemArray[0] ).ToUpper() );
        }
      }

      if ( cinfo.Contains( "UUID" ) ) {
        TypeMapping uuidTD = new TypeMapping();
        uuidTD.name = "UUID";
        uuidTD.dataType = 9;
        uuidTD.maxLength = 16;
        uuidTD.createParams = "UUID";
        uuidTD.createParamsFormat = null;
        uuidTD.javaClassName = "UUID";
        uuidTD.autoIncrement = false;
        uuidTD.caseSensitive = false;
        uuidTD.defPrecision = null;
        uuidTD.defScale = null;
        ret.Add( uuidTD );
      }

      return ret;
    }

    /// <summary>
    /// Both loops walk columns.Length entries of colmap and skip entries that are -1, so SQL
    /// placeholders and command parameters stay aligned. Parameter numbers come from the colmap
    /// position, so colmap [2,-1,0] gives p1 for columns[2] and p3 for columns[0].
    /// </summary>
    public override DbCommand CreateUpsertCommand ( TableInfo target, IColumnInfo[] columns, int[] colmap, out DataTable insertColumns ) {
      DbCommand ret;
      ReplParamTemplate sfmt = defaultFormatter;
      SqlBuilder prmBuff = new SqlBuilder();
      SqlBuilder valBuff = new SqlBuilder();
      for ( int i = 0; i < columns.Length; i++ ) {
        if ( colmap[i] == -1 ) continue;
        IColumnInfo col = columns[colmap[i]];
        if ( prmBuff.length() > 0 ) {
          prmBuff.append( "," ); valBuff.append( "," );
        }
        prmBuff.append( sfmt.format( col.getBaseName() ) );
        // The value placeholder text is "@p" plus the position, formatted through defaultFormatter
        // like the column names.
        valBuff.append( new BoolConstant( "@p" + ( i + 1 ) ).format( sfmt ) );
      }

      string q_tablenm = this.withQuota( target );
      string insquery = ( "UPSERT INTO " + q_tablenm + " (" + prmBuff.ToString() + ") VALUES (" + valBuff.ToString() + ")" );
      ReplParamTemplate firm = getFormatter();

      DbCommand dbcmd = getConnection().CreateCommand();
      dbcmd.CommandText = insquery;
      dbcmd.UpdatedRowSource = UpdateRowSource.None;
      // insertColumns receives one object-typed column per mapped column, in the same order.
      // SourceColumn ties each parameter to one of these columns by base name.
      insertColumns = new DataTable();

      for ( int i = 0; i < columns.Length; i++ ) {
        if ( colmap[i] == -1 ) continue;
        IColumnInfo col = columns[colmap[i]];
        DbParameter pm1 = dbcmd.CreateParameter();
        pm1.SourceColumn = col.getBaseName();
        pm1.DbType = (DbType)col.getDataType();
        pm1.ParameterName = "p"+ ( i + 1 );
        dbcmd.Parameters.Add( pm1 );
        insertColumns.Columns.Add( new DataColumn( col.getBaseName(), typeof( object ) ) );
      }
      ret = dbcmd;
      return ret;
    }

    public override void AddRow ( DataTable data, object[] vals ) {
      // Values must follow the column order of the data table, as DataRowCollection.Add expects.
      data.Rows.Add( vals );
    }

    protected internal override ILogSink CreateLogger () {
      // Verbosity starts at verbosityNone. A non-empty option is parsed with that value as the
      // fallback, and a CdcException from parsing leaves it unchanged.
      string verb = driverProperties.GetOptionString( "Verbosity" );
      int verbosity = verbosityNone;
      if ( !StringUtil.isEmpty( verb ) ) {
        try {
          verbosity = StringUtil.parseInt( verb, verbosity );
        } catch ( CdcException ex ) { }
      }
      // The logger also receives the merge mode that this provider's SQL capabilities select.
      ILogSink ret = new BulkTableWriter( this, driverProperties.GetLogger(), verbosity, getMergeMode() );
      return ret;
    }

    private void initializeSchemaConfigs () {
      ResultRowReader ds = null;
      JsonArray tableType = new JsonArray();
      JsonArray viewType = new JsonArray();
      try {
        ds = executeQuery( "SELECT * FROM sys_tabletypes", new ExecutionContext() );
        while ( ds.MoveNextRow() ) {
          string name = ds.GetString( "NAME" );
          string type = ds.GetString( "TYPE" );

          // TYPE is compared case-sensitively, and rows with any other TYPE are ignored.
          if ( "TABLE".Equals( type ) ) {
            tableType.Add( name );
          } else if ( "VIEW".Equals( type ) ) {
            viewType.Add( name );
          }
        }
        // Both arrays are assigned only when at least one row matched. Otherwise they stay null,
        // which switches GetTables to its single-query path.
        if ( tableType.size() > 0 || viewType.size() > 0 ) {
          tableNames = ( string[] ) tableType.ToArray( typeof( string ) );
          viewNames = ( string[] ) viewType.ToArray( typeof( string ) );
        }
      } catch ( Exception e ) {
        logWarning( SqlCategory, "Unable to get the tabletypes from the evdefen driver. Error: {0}", new string[] { e.Message } );
      } finally {
        // The reader is reset even after a failure, and errors from the reset are ignored.
        try {
          if ( ds != null ) {
            ds.Reset();
          }
        } catch ( Exception e ) { }
      }
    }

    /// <summary>
    /// Capability 16 selects 1 even when 8 is also present. Capability 8 alone selects 2, and
    /// neither selects 3.
    /// </summary>
    private int getMergeMode () {
      int ret = 3;
      if ( hasSqlCapability( 16 ) ) {
        ret = 1;
      } else if ( hasSqlCapability( 8 ) ) {
        ret = 2;
      }

      return ret;
    }

    private ConnectionContext initializeCapabilities ( ConnectionContext defaultValues ) {
      ResultRowReader ds = null;
      string providerProperties = "";
      try {
        ds = executeQuery( "SELECT * FROM SYS_SQLINFO", new ExecutionContext() );
        // Null values are skipped, so the defaults stay in place. Names that are not recognised
        // are ignored. The flags compare case-sensitively against "YES", or against "true" for
        // merge_always and checkcache_use_parentid.
        while ( ds.MoveNextRow() ) {
          string name = ds.GetString( "NAME" );
          string value = ds.GetString( "VALUE" );

          if ( value == null ) continue;

          if ( "support_transaction".Equals( name ) ) {
            defaultValues.supportsTransactionStatements = "YES".Equals( value );
          } else if ( "sql_cap".Equals( name ) ) {
            defaultValues.sqlCapabilities = StringUtil.toStringArray( value, true, ',' );
          } else if ( "merge_always".Equals( name ) ) {
            defaultValues.mergeAlways = "true".Equals( value );
          } else if ( "supports_multiple_catalogs".Equals( name ) ) {
            defaultValues.supportsMultipleCatalogs = "YES".Equals( value );
          } else if ( "supports_multiple_schemas".Equals( name ) ) {
            defaultValues.supportsMultipleSchemas = "YES".Equals( value );
          } else if ( "replication_skip_tables".Equals( name ) ) {
            defaultValues.replication_skip_tables = StringUtil.toStringArray( value, true, ',' );
          } else if ( "replication_min_date_query".Equals( name ) ) {
            defaultValues.replication_min_date_query = value;
          } else if ( "replication_min_function".Equals( name ) ) {
            defaultValues.replication_min_function = value;
          } else if ( "replication_start_date".Equals( name ) ) {
            defaultValues.replication_start_date = value;
          } else if ( "replication_max_date_query".Equals( name ) ) {
            defaultValues.replication_max_date_query = value;
          } else if ( "replication_max_function".Equals( name ) ) {
            defaultValues.replication_max_function = value;
          } else if ( "ignore_intervals_on_initial_replicate".Equals( name ) ) {
            defaultValues.ignore_intervals_on_initial_replicate = StringUtil.toStringArray( value, true, ',' );
          } else if ( "checkcache_use_parentid".Equals( name ) ) {
            defaultValues.checkcache_use_parentid = "true".Equals( value );
          } else if ( "replication_timecheck_columns".Equals( name ) ) {
            defaultValues.replication_timecheck_columns = StringUtil.toStringArray( value, true, ',' );
          } else if ( "key_properties".Equals( name ) ) {

            providerProperties = value;
          }

        }
      } catch ( Exception e ) {
        logWarning( SqlCategory, "Unable to get the capabilities from the evdefen driver. Error: {0}", new string[] { e.Message } );
      } finally {
        try {
          if ( ds != null ) {
            ds.Reset();
          }
        } catch ( Exception e ) { }
      }
      // key_properties becomes an empty array when it is absent. primaryKey_skip is forced true
      // whatever SYS_SQLINFO says.
      defaultValues.availableConnectionProperties = toStringArray( providerProperties );
      defaultValues.primaryKey_skip = true;
      return defaultValues;
    }

    private string[] toStringArray ( string str ) {
      // The input is trimmed, then split on commas. A null or empty split result becomes a new
      // empty array, so callers never receive null.
      string[] ary = StringUtil.split( StringUtil.trimString( str ), true, "," );
      if ( ary == null || ary.Length <= 0 ) {
        return new string[0];
      } else {
        return ary;
      }
    }

    /// <summary>
    /// Unlike the initialization reads, query errors propagate to GetTables. The reader is still
    /// reset in finally, including when mapping throws.
    /// </summary>
    private ITableEntry[] initAllCapabilities ( string sql, string[] type, ExecutionContext param ) {
      ResultRowReader ds = null;
      try {
        ds = executeQuery( sql, param );
        ITableEntry[] ret = initAllCapabilities( ds, type );
        logDebug( "Success getTables. tableCount:" + ret.Length + "", verbosityInfo );
        return ret;
      } finally {
        if ( ds != null ) {
          ds.Reset();
        }
      }
    }

    /// <summary>
    /// Columns other than the five standard ones become per-row custom attributes. An extra column
    /// Owner gives ["Owner", value]. Missing standard values default to "". A null type keeps every
    /// row.
    /// </summary>
    private ITableEntry[] initAllCapabilities ( ResultRowReader ds, string[] type ) {
      ItemList<ITableEntry> tableVec = new ItemList<ITableEntry>();
      if ( ds != null ) {
        ItemList<string> colNames = ds.ColumnNames();
        ItemList<string> customs = new ItemList<string>();
        if ( colNames != null ) {
          for ( int i = 0; i < colNames.CountItems(); i++ ) {
            string colName = colNames.GetAt( i );
            if ( "CatalogName".Equals( colName ) ||
          "SchemaName".Equals( colName ) ||
          "TableName".Equals( colName ) ||
          "TableType".Equals( colName ) ||
          "Description".Equals( colName ) ) {
              continue;
            }
            customs.Add( colName );
          }
        }

        while ( ds.MoveNextRow() ) {
          string _catalog = ds.GetString( "CatalogName", "" );
          string _schema = ds.GetString( "SchemaName", "" );
          string _table = ds.GetString( "TableName", "" );
          string _type = ds.GetString( "TableType", "" );
          string _remarks = ds.GetString( "Description", "" );

          if ( type != null ) {
            bool match = false;
            for ( int i = 0; i < type.Length; i++ ) {
              if ( string.Equals( _type, type[i] ) ) {
                match = true;
                break;
              }
            }
            if ( !match ) {
              continue;
            }
          }

          ItemList<string> customAttribue = null;
          if ( customs.CountItems() > 0 ) {
            customAttribue = new ItemList<string>();
            for ( int i = 0; i < customs.CountItems(); i++ ) {
              customAttribue.Add( customs.GetAt( i ) );
              // Name and value alternate, following the order of the columns in the result set.
              customAttribue.Add( ds.GetString( customs.GetAt( i ) ) );
            }
          }

          tableVec.Add( new ITableEntry( _catalog, _schema, _table, _type, null, _remarks, false, customAttribue ) );
        }
      }

      return tableVec.ToArrayOf( typeof( ITableEntry ) );
    }
  }
}
