/*
 * Answers schema-discovery requests against a SAP HANA database: catalogs, schemas, tables, views,
 * columns, primary and foreign keys, indexes, procedures and functions. Each lookup either
 * prepares a call escape such as JDBC_GET_PRIMARY_KEYS on the shared connection or formats SQL
 * over the SYS catalog views. It then reads every row into an info object, closes the reader and
 * returns an array. Columns of call results are found by name through IndexColumns, while the
 * class's own SQL is read by fixed position, so those indices must follow the SELECT lists in the
 * query constants. An environment given through SetEnvironment decides whether system schemas,
 * synonym columns and detailed table types appear; until one is set they are hidden. Static
 * helpers map server type codes to the connector's data type codes and column sizes, partly for
 * ConvertColumns.
 */
using System;
using System.Collections.Generic;

namespace SapHanaConnector {
  /// <summary>
  /// Holds one connection, its settings and a type mapper for its whole life; the only field that
  /// changes after construction is environment.
  /// </summary>
  internal sealed class MetaDataProvider {
    /// <summary>
    /// Every command in this class is created on this connection for a single call and is not kept
    /// between calls.
    /// </summary>
    private readonly HanaConnection2 connection;
    /// <summary>
    /// Passed to the prepared call commands and to GetSchemas; the other plain SQL commands use
    /// ConnectionSettings2.Default instead.
    /// </summary>
    private readonly ConnectionSettings2 settings;
    /// <summary>
    /// Null until SetEnvironment runs; ShowSystemObjects, GetTableType and GetViewType all treat
    /// null as "hide system objects and report generic types".
    /// </summary>
    private ConnectionSettings environment;
    /// <summary>
    /// Supplies fallback column size, precision and scale in ReadColumns when the catalog query
    /// leaves them null.
    /// </summary>
    private readonly ColumnTypeMapper typeMapper;

    /// <summary>
    /// Only stores its arguments; no query runs here, and environment stays null until
    /// SetEnvironment is called.
    /// </summary>
    public MetaDataProvider(HanaConnection2 connection, ConnectionSettings2 settings, ColumnTypeMapper typeMapper) {
      this.connection = connection;
      this.settings = settings;
      this.typeMapper = typeMapper;
    }
    /// <summary>
    /// Gets the catalog names available in this source.
    /// </summary>
    /// <returns>
    /// An array of catalog names.
    /// </returns>
    public CatalogInfo[] GetCatalogs() {
      // Uses the default settings rather than the stored ones and runs the fixed catalog query
      // with no parameters.
      SqlCommand command = new SqlCommand(MetaDataProvider.CatalogsQuery, this.connection, ConnectionSettings2.Default);
      DataReader reader = command.Execute();
      ResultList<string> names = new ResultList<string>();
      while (reader.Read()) {
        // Only the first column is read and upper-cased, so a stored name db1 is reported as DB1;
        // the description and status columns are not read.
        names.Add(((string) reader.GetValue(0)).ToUpper());
      }
      reader.Close();
      // One CatalogInfo is built per name, in row order; no rows gives an empty array.
      CatalogInfo[] catalogs = CatalogInfo.FromNames(names.ToArray(typeof(string)));
      return catalogs;
    }
    /// <summary>
    /// Gets a description of the primary key columns in the specified table.
    /// </summary>
    /// <param name="catalog">The catalog of the table you are interested in.</param>
    /// <param name="schema">The schema of the table to you are interested in.</param>
    /// <param name="table">The table to consider.</param>
    /// <returns>
    /// An array of <see cref="PrimaryKeyInfo" /> instances that make up the primary key on the table.
    /// </returns>
    public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
      // The call takes catalog, schema and table, in that order, as parameters 0 to 2.
      PreparedCommand command = new PreparedCommand(this.connection, "{CALLQ  JDBC_GET_PRIMARY_KEYS}", this.settings);
      command.Prepare();
      // The catalog is upper-cased to match the case GetCatalogs reports, and null stays null;
      // schema and table are passed unchanged.
      command.SetParameter(0, (object)(catalog == null ? (string) (object) null : catalog.ToUpper()), 9);
      command.SetParameter(1, (object)schema, 9);
      command.SetParameter(2, (object)table, 9);
      ResultList<PrimaryKeyInfo> keys = new ResultList<PrimaryKeyInfo>();
      DataReader reader = (DataReader) null;
      try
      {
        // Executed inside the try so the finally block still closes the reader and discards
        // results if reading a row throws.
        reader = command.Execute();
        // Result columns are located by name, so the procedure's column order may change without
        // breaking the lookups below.
        LookupMap<string, int> columnIndex = MetaDataProvider.IndexColumns(reader.GetColumns());
        int catalogColumn = columnIndex.Get("TABLE_CAT");
        int tableColumn = columnIndex.Get("TABLE_NAME");
        int keyNameColumn = columnIndex.Get("PK_NAME");
        int schemaColumn = columnIndex.Get("TABLE_SCHEM");
        int columnNameColumn = columnIndex.Get("COLUMN_NAME");
        int keySeqColumn = columnIndex.Get("KEY_SEQ");
        while (reader.Read())
        {
          // The catalog of each key comes from the argument rather than from TABLE_CAT, and
          // KEY_SEQ is unboxed as a short.
          keys.Add(new PrimaryKeyInfo((short) reader.GetTypedValue(keySeqColumn, 10), (string) reader.GetTypedValue(keyNameColumn, 16), catalog == null ? (string) null : catalog.ToUpper(), (string) reader.GetTypedValue(schemaColumn, 16), (string) reader.GetTypedValue(tableColumn, 16), (string) reader.GetTypedValue(columnNameColumn, 16), (string) null));
        }
      }
      finally
      {
        // Closing the reader comes before discarding the command's results, the same order every
        // method here uses.
        if (reader != null)
          reader.Close();
        if (command != null)
          command.DiscardResults();
      }
      PrimaryKeyInfo[] result = keys.ToArray(typeof (PrimaryKeyInfo));
      return result;
    }
    /// <summary>
    /// Builds a map from column name to key info so GetColumns can flag key columns with one
    /// ContainsKey check per row; the map is keyed by column name alone.
    /// </summary>
    private LookupMap<string, PrimaryKeyInfo> GetPrimaryKeyMap(string catalog, string schema, string table) {
      // Callers pass an already upper-cased catalog, so upper-casing it again here leaves it
      // unchanged.
      PrimaryKeyInfo[] pk = this.GetPrimaryKeys(catalog == null ? (string) (object) null : catalog.ToUpper(), schema, table);
      LookupMap<string, PrimaryKeyInfo> keyMap = new LookupMap<string, PrimaryKeyInfo>();
      PrimaryKeyInfo[] keys = pk;
      int index = 0;
      while (index < keys.Length)
      {
        PrimaryKeyInfo k = keys[index];
        // Each primary key column contributes one entry; a table without a primary key gives an
        // empty map and no column is flagged as a key.
        keyMap.Put(k.GetColumnName(), k);
        ++index;
      }
      LookupMap<string, PrimaryKeyInfo> result = keyMap;
      return result;
    }
    /// <summary>
    /// Gets a description of the foreign keys that the specified table imports from other tables.
    /// </summary>
    /// <param name="catalog">The catalog of the table you are interested in.</param>
    /// <param name="schema">The schema of the table you are interested in.</param>
    /// <param name="table">The table to consider.</param>
    /// <returns>
    /// An array of <see cref="ForeignKeyInfo" /> instances describing the foreign keys of the given table.
    /// </returns>    
    public ForeignKeyInfo[] GetImportedKeys(string catalog, string schema, string table) {
      // Calls the imported-keys procedure with catalog, schema and table; the twelve result
      // columns are then located by name.
      PreparedCommand command = new PreparedCommand(this.connection, "{CALLQ  JDBC_GET_IMPORTED_KEYS_NEW}", this.settings);
      command.Prepare();
      command.SetParameter(0, (object)(catalog == null ? (string) (object) null : catalog.ToUpper()), 9);
      command.SetParameter(1, (object)schema, 9);
      command.SetParameter(2, (object)table, 9);
      DataReader reader = command.Execute();
      LookupMap<string, int> columnIndex = MetaDataProvider.IndexColumns(reader.GetColumns());
      int pkCatalogColumn = columnIndex.Get("PKTABLE_CAT");
      int pkSchemaColumn = columnIndex.Get("PKTABLE_SCHEM");
      int pkTableColumn = columnIndex.Get("PKTABLE_NAME");
      int pkColumnColumn = columnIndex.Get("PKCOLUMN_NAME");
      int fkCatalogColumn = columnIndex.Get("FKTABLE_CAT");
      int fkSchemaColumn = columnIndex.Get("FKTABLE_SCHEM");
      int fkTableColumn = columnIndex.Get("FKTABLE_NAME");
      int fkColumnColumn = columnIndex.Get("FKCOLUMN_NAME");
      int pkNameColumn = columnIndex.Get("PK_NAME");
      int fkNameColumn = columnIndex.Get("FK_NAME");
      int deferrabilityColumn = columnIndex.Get("DEFERRABILITY");
      int keySeqColumn = columnIndex.Get("KEY_SEQ");
      ForeignKeyList keys = new ForeignKeyList();
      while (reader.Read())
      {
        // KEY_SEQ is read as text and parsed with 1 as the fallback, DEFERRABILITY is unboxed as
        // an int, and both the primary and the foreign catalog come from the argument.
        ForeignKeyInfo key = new ForeignKeyInfo(SettingMatcher.ParseShort((string) reader.GetTypedValue(keySeqColumn, 16), (short) 1), catalog == null ? (string) null : catalog.ToUpper(), (string) reader.GetTypedValue(pkSchemaColumn, 16), (string) reader.GetTypedValue(pkTableColumn, 16), (string) reader.GetTypedValue(pkColumnColumn, 16), catalog == null ? (string) null : catalog.ToUpper(), (string) reader.GetTypedValue(fkSchemaColumn, 16), (string) reader.GetTypedValue(fkTableColumn, 16), (string) reader.GetTypedValue(fkColumnColumn, 16), (string) reader.GetTypedValue(pkNameColumn, 16), (string) reader.GetTypedValue(fkNameColumn, 16), (int) reader.GetTypedValue(deferrabilityColumn, 11), (string) null);
        keys.Add(key);
      }
      // The reader is closed and the command's results discarded before the array is built.
      reader.Close();
      command.DiscardResults();
      ForeignKeyInfo[] result = keys.ToArray();
      return result;
    }
    /// <summary>
    /// Gets a description of the foreign keys in other tables that reference the specified table.
    /// </summary>
    /// <param name="catalog">The primary catalog of the table you are interested in.</param>
    /// <param name="schema">The primary schema of the table you are interested in.</param>
    /// <param name="table">The table to consider.</param>
    /// <returns>
    /// An array of <see cref="ForeignKeyInfo" /> instances that reference the given table.
    /// </returns>    
    public ForeignKeyInfo[] GetExportedKeys(string catalog, string schema, string table) {
      // Same flow and row mapping as GetImportedKeys, differing only in the procedure called, so a
      // change to one row mapping must be mirrored in the other.
      PreparedCommand command = new PreparedCommand(this.connection, "{CALLQ  JDBC_GET_EXPORTED_KEYS_NEW}", this.settings);
      command.Prepare();
      command.SetParameter(0, (object)(catalog == null ? (string) (object) null : catalog.ToUpper()), 9);
      command.SetParameter(1, (object)schema, 9);
      command.SetParameter(2, (object)table, 9);
      DataReader reader = command.Execute();
      LookupMap<string, int> columnIndex = MetaDataProvider.IndexColumns(reader.GetColumns());
      int pkCatalogColumn = columnIndex.Get("PKTABLE_CAT");
      int pkSchemaColumn = columnIndex.Get("PKTABLE_SCHEM");
      int pkTableColumn = columnIndex.Get("PKTABLE_NAME");
      int pkColumnColumn = columnIndex.Get("PKCOLUMN_NAME");
      int fkCatalogColumn = columnIndex.Get("FKTABLE_CAT");
      int fkSchemaColumn = columnIndex.Get("FKTABLE_SCHEM");
      int fkTableColumn = columnIndex.Get("FKTABLE_NAME");
      int fkColumnColumn = columnIndex.Get("FKCOLUMN_NAME");
      int pkNameColumn = columnIndex.Get("PK_NAME");
      int fkNameColumn = columnIndex.Get("FK_NAME");
      int deferrabilityColumn = columnIndex.Get("DEFERRABILITY");
      int keySeqColumn = columnIndex.Get("KEY_SEQ");
      ForeignKeyList keys = new ForeignKeyList();
      while (reader.Read())
      {
        // Builds each ForeignKeyInfo exactly as GetImportedKeys does: KEY_SEQ parsed from text
        // with fallback 1, and the argument catalog used on both sides.
        ForeignKeyInfo key = new ForeignKeyInfo(SettingMatcher.ParseShort((string) reader.GetTypedValue(keySeqColumn, 16), (short) 1), catalog == null ? (string) null : catalog.ToUpper(), (string) reader.GetTypedValue(pkSchemaColumn, 16), (string) reader.GetTypedValue(pkTableColumn, 16), (string) reader.GetTypedValue(pkColumnColumn, 16), catalog == null ? (string) null : catalog.ToUpper(), (string) reader.GetTypedValue(fkSchemaColumn, 16), (string) reader.GetTypedValue(fkTableColumn, 16), (string) reader.GetTypedValue(fkColumnColumn, 16), (string) reader.GetTypedValue(pkNameColumn, 16), (string) reader.GetTypedValue(fkNameColumn, 16), (int) reader.GetTypedValue(deferrabilityColumn, 11), (string) null);
        keys.Add(key);
      }
      reader.Close();
      command.DiscardResults();
      ForeignKeyInfo[] result = keys.ToArray();
      return result;
    }
    /// <summary>
    /// Runs one column query, appends a ColumnInfo per row to retColumns and marks key columns from
    /// pkMap; GetColumns calls it with ColumnsQuery and optionally again with SynonymColumnsQuery
    /// on the same list.
    /// </summary>
    private void ReadColumns(string database, string schema, string table, string sql, ColumnInfoList retColumns, LookupMap<string, PrimaryKeyInfo> pkMap) {
      PreparedCommand command = new PreparedCommand(this.connection, sql, this.settings);
      command.Prepare();
      // Both queries are a UNION of two SELECTs, each filtering "(schema = ? OR ? IS NULL) AND
      // (name = ? OR ? IS NULL)". So schema, schema, table, table is bound twice, and a null value
      // makes its OR true, dropping that filter.
      command.SetParameter(0, (object)schema, 9);
      command.SetParameter(1, (object)schema, 9);
      command.SetParameter(2, (object)table, 9);
      command.SetParameter(3, (object)table, 9);
      command.SetParameter(4, (object)schema, 9);
      command.SetParameter(5, (object)schema, 9);
      command.SetParameter(6, (object)table, 9);
      command.SetParameter(7, (object)table, 9);
      DataReader reader = command.Execute();
      // These fixed indices follow the SELECT list order of ColumnsQuery and SynonymColumnsQuery,
      // so adding or reordering a selected column there must shift them.
      int schemaColumn = 0;
      int tableColumn = 1;
      int columnNameColumn = 2;
      int ordinalColumn = 3;
      int typeIdColumn = 4;
      int typeNameColumn = 5;
      int maxLengthColumn = 10;
      int precisionColumn = 8;
      int datetimePrecisionColumn = 11;
      int scaleColumn = 9;
      int nullableColumn = 7;
      int autoIncrementColumn = 12;
      int commentsColumn = 13;
      while (reader.Read())
      {
        // POSITION is one-based in the catalog, so position 1 becomes ordinal 0.
        int ordinal = (int) reader.GetTypedValue(ordinalColumn, 11) - 1;
        int typeId = (int) reader.GetTypedValue(typeIdColumn, 11);
        // DATA_TYPE_ID is looked up in TypeTable; an id with no entry yields -99.
        int dataType = MetaDataProvider.MapTypeId(typeId);
        object precision = reader.GetValue(precisionColumn);
        object columnSize = reader.GetValue(maxLengthColumn);
        object scale = reader.GetValue(scaleColumn);
        string columnName = (string) reader.GetValue(columnNameColumn);
        string typeName = (string) reader.GetValue(typeNameColumn);
        // The type name here is the query's DATA_TYPE, in which CHAR, NCHAR and BINARY were
        // already rewritten. For date and time types, the datetime precision becomes both
        // precision and column size, and scale is -1.
        if ("DATE".Equals(typeName) || "TIME".Equals(typeName) || "TIMESTAMP".Equals(typeName))
        {
          precision = reader.GetValue(datetimePrecisionColumn);
          scale = (object) -1;
          columnSize = precision;
        }
        else if (columnSize != null)
        {
          // Reached when CHARACTER_MAXIMUM_LENGTH is set, which the query does for the character,
          // LOB and binary types: a VARCHAR(50) gives size 50, precision 0, scale 0.
          scale = (object) 0;
          precision = (object) 0;
        }
        else if (precision != null)
        {
          // Only DECIMAL and SMALLDECIMAL have a numeric precision, so the size comes from the
          // type mapper and the read scale is kept. DECIMAL(10,2) keeps precision 10 and scale 2;
          // a null scale becomes -1.
          columnSize = (object) this.typeMapper.GetColumnSize(dataType);
          if (scale == null)
            scale = (object) -1;
        }
        else if (columnSize == null)
        {
          // Every remaining type, such as the integer and floating types, takes precision, scale
          // and size from the type mapper for its mapped data type.
          precision = this.typeMapper.GetPrecision(dataType);
          scale = this.typeMapper.GetScale(dataType);
          columnSize = (object) this.typeMapper.GetColumnSize(dataType);
        }
        // Read-only, unique, hidden and identity are never derived from the catalog here and are
        // always false.
        bool isReadOnly = false;
        bool isUnique = false;
        bool isHidden = false;
        // IS_NULLABLE is unboxed as an int and only the value 1 counts as nullable.
        bool isNullable = 1 == (int) reader.GetTypedValue(nullableColumn, 11);
        bool isIdentity = false;
        // A column counts as a key when its name appears in the primary key map built by
        // GetColumns.
        bool isKey = pkMap.ContainsKey(columnName);
        // Read as a boolean, so only a true value marks a column as auto-increment.
        bool isAutoIncrement = true.Equals(reader.GetTypedValue(autoIncrementColumn, 3));
        string comments = (string) reader.GetTypedValue(commentsColumn, 16);
        string name = (string) reader.GetTypedValue(columnNameColumn, 16);
        // The extra info is a key/value pair: the label SystemDataType followed by the DATA_TYPE
        // text from the query.
        ResultList<string> extraInfo = new ResultList<string>();
        extraInfo.Add("SystemDataType");
        extraInfo.Add((string) reader.GetTypedValue(typeNameColumn, 16));
        // The database name is upper-cased unless null, and the object values for size, precision
        // and scale are unboxed to int here.
        ColumnInfo column = new ColumnInfo(ordinal, database == null ? (string) null : database.ToUpper(), (string) reader.GetTypedValue(schemaColumn, 16), (string) reader.GetTypedValue(tableColumn, 16), name, dataType, 0, (int) columnSize, (int) precision, (int) scale, isReadOnly, isUnique, isHidden, isNullable, isIdentity, isKey, isAutoIncrement, comments, (string) null, (System.Collections.Generic.IList<string>) extraInfo);
        retColumns.Add(column);
      }
      // Reader and results are released before returning, so each call leaves nothing open on the
      // connection.
      reader.Close();
      command.DiscardResults();
    }
    /// <summary>
    /// Gets a description of table columns available in the specified catalog.</summary>
    /// <param name="catalog">A catalog name; "" retrieves columns without a catalog; null means catalog should not be used to narrow the search.</param>
    /// <param name="schema">A schema name; "" retrieves columns without a schema; null means schema name should not be used to narrow the search.</param>
    /// <param name="table">A table name; "" retrieves columns without a table; null means tableName should not be used to narrow the search.</param>
    /// <returns>An array of <see cref="ColumnInfo"/> objects describing requested columns.</returns>
    public ColumnInfo[] GetColumns(string catalog, string schema, string table) {
      // The primary key map is fetched first with the same catalog, schema and table so
      // ReadColumns can flag key columns as it reads them.
      LookupMap<string, PrimaryKeyInfo> pkMap = this.GetPrimaryKeyMap(catalog == null ? (string) (object) null : catalog.ToUpper(), schema, table);
      ColumnInfoList retColumns = new ColumnInfoList();
      // Reads the columns of tables and views, ordered by schema, table and position.
      this.ReadColumns(catalog == null ? (string) (object) null : catalog.ToUpper(), schema, table, MetaDataProvider.ColumnsQuery, retColumns, pkMap);
      // Synonym columns are read only when the environment shows system objects; they are appended
      // after the first set, so the combined array is ordered within each part, not across both.
      if (this.ShowSystemObjects())
        this.ReadColumns(catalog == null ? (string) (object) null : catalog.ToUpper(), schema, table, MetaDataProvider.SynonymColumnsQuery, retColumns, pkMap);
      ColumnInfo[] columns = retColumns.ToArray();
      return columns;
    }
    /// <summary>
    /// Gets a description of the stored procedures available in the given catalog.
    /// </summary>
    /// <param name="catalog">The catalog of the procedures you are interested in; "" retrieves those without a catalog; null means that catalog should not be used to narrow the search.</param>
    /// <param name="schemaPattern">The schemaPattern of the procedures you are interested in; "" retrieves those without a schema; null means that the schemaPattern name should not be used to narrow the search.</param>    
    /// <returns>
    /// An array of <see cref="ProcedureInfo" /> instances describing the procedures.
    /// </returns>
    public ProcedureInfo[] GetProcedures(string catalog, string schemaPattern) {
      // Calls the procedures procedure with catalog, schema pattern and a name pattern as
      // parameters 0 to 2.
      PreparedCommand command = new PreparedCommand(this.connection, "{CALLQ  JDBC_GET_PROCEDURES}", this.settings);
      command.Prepare();
      command.SetParameter(0, (object)(catalog == null ? (string) (object) null : catalog.ToUpper()), 9);
      command.SetParameter(1, (object)schemaPattern, 9);
      // The name pattern is the wildcard %, so no procedure name narrows the result.
      command.SetParameter(2, (object)"%", 9);
      DataReader reader = command.Execute();
      LookupMap<string, int> columnIndex = MetaDataProvider.IndexColumns(reader.GetColumns());
      int catalogColumn = columnIndex.Get("PROCEDURE_CAT");
      int schemaColumn = columnIndex.Get("PROCEDURE_SCHEM");
      int nameColumn = columnIndex.Get("PROCEDURE_NAME");
      int typeColumn = columnIndex.Get("PROCEDURE_TYPE");
      int remarksColumn = columnIndex.Get("REMARKS");
      ProcedureList procedures = new ProcedureList();
      while (reader.Read())
      {
        // PROCEDURE_TYPE is read as text, and the catalog again comes from the argument instead of
        // PROCEDURE_CAT.
        ProcedureInfo procedure = new ProcedureInfo(catalog == null ? (string) null : catalog.ToUpper(), (string) reader.GetTypedValue(schemaColumn, 16), (string) reader.GetTypedValue(nameColumn, 16), (string) reader.GetTypedValue(typeColumn, 16), (string) reader.GetTypedValue(remarksColumn, 16), (System.Collections.Generic.IList<string>) null);
        procedures.Add(procedure);
      }
      reader.Close();
      command.DiscardResults();
      ProcedureInfo[] result = procedures.ToArray();
      return result;
    }
    /// <summary>
    /// Gets a description of stored procedure columns in the catalog that match the specified column name pattern.
    /// </summary>
    /// <param name="catalog">The catalog of the procedures you are interested in; "" retrieves those without a catalog; null means that catalog should not be used to narrow the search.</param>
    /// <param name="schemaPattern">The schemaPattern of the procedures you are interested in; "" retrieves those without a schema; null means that the schemaPattern name should not be used to narrow the search.</param>
    /// <param name="procedureNamePattern">Must match the procedure name as it is stored in the database.</param>
    /// <returns>An array of <see cref="ProcedureColumnInfo"/> objects describing procedure columns.</returns>    
    public ProcedureColumnInfo[] GetProcedureColumns(string catalog, string schemaPattern, string procedureNamePattern) {
      // Calls the procedure-columns procedure with catalog, schema pattern, procedure name pattern
      // and column name pattern as parameters 0 to 3.
      PreparedCommand command = new PreparedCommand(this.connection, "{CALLQ  JDBC_GET_PROCEDURE_COLUMNS}", this.settings);
      command.Prepare();
      command.SetParameter(0, (object)(catalog == null ? (string) (object) null : catalog.ToUpper()), 9);
      command.SetParameter(1, (object)schemaPattern, 9);
      command.SetParameter(2, (object)procedureNamePattern, 9);
      // The column name pattern is the wildcard %, so all columns of each matched procedure are
      // returned.
      command.SetParameter(3, (object)"%", 9);
      DataReader reader = command.Execute();
      LookupMap<string, int> columnIndex = MetaDataProvider.IndexColumns(reader.GetColumns());
      int catalogColumn = columnIndex.Get("PROCEDURE_CAT");
      int schemaColumn = columnIndex.Get("PROCEDURE_SCHEM");
      int procedureNameColumn = columnIndex.Get("PROCEDURE_NAME");
      int columnNameColumn = columnIndex.Get("COLUMN_NAME");
      int columnTypeColumn = columnIndex.Get("COLUMN_TYPE");
      int dataTypeColumn = columnIndex.Get("DATA_TYPE");
      int lengthColumn = columnIndex.Get("LENGTH");
      int precisionColumn = columnIndex.Get("PRECISION");
      int ordinalColumn = columnIndex.Get("ORDINAL_POSITION");
      int scaleColumn = columnIndex.Get("SCALE");
      int remarksColumn = columnIndex.Get("REMARKS");
      int nullableColumn = columnIndex.Get("IS_NULLABLE");
      int typeNameColumn = columnIndex.Get("TYPE_NAME");
      ProcedureColumnList columns = new ProcedureColumnList();
      while (reader.Read())
      {
        // ORDINAL_POSITION is one-based and is passed below as ordinal - 1, matching the
        // zero-based ordinals of ReadColumns.
        int ordinal = (int) reader.GetTypedValue(ordinalColumn, 11);
        // Only the text YES, in any case, marks a column nullable; NO, null or anything else gives
        // false.
        bool isNullable = SettingMatcher.EqualsIgnoreCase("YES", (string) reader.GetTypedValue(nullableColumn, 16));
        bool isKey = false;
        object sqlType = reader.GetTypedValue(dataTypeColumn, 11);
        // A null DATA_TYPE is replaced by JdbcTypes.Null (0) so the int unboxing below cannot
        // fail; MapFromHanaType then falls through to 16 for it.
        if (sqlType == null)
          sqlType = MetaDataProvider.JdbcTypes.Null;
        string typeName = (string) reader.GetTypedValue(typeNameColumn, 16);
        // The type name is passed along because MapFromHanaType needs it to tell spatial types
        // apart within JdbcTypes.Other.
        int dataType = MetaDataProvider.MapFromHanaType((int) sqlType, typeName);
        // COLUMN_NAME is passed twice, and COLUMN_TYPE, LENGTH, PRECISION and SCALE are each
        // unboxed as int.
        ProcedureColumnInfo column = new ProcedureColumnInfo(ordinal - 1, (string) reader.GetTypedValue(columnNameColumn, 16), catalog == null ? (string) null : catalog.ToUpper(), (string) reader.GetTypedValue(schemaColumn, 16), (string) reader.GetTypedValue(procedureNameColumn, 16), (string) reader.GetTypedValue(columnNameColumn, 16), (int) reader.GetTypedValue(columnTypeColumn, 11), dataType, (int) reader.GetTypedValue(lengthColumn, 11), (int) reader.GetTypedValue(precisionColumn, 11), (int) reader.GetTypedValue(scaleColumn, 11), isNullable, isKey, typeName, (string) reader.GetTypedValue(remarksColumn, 16), (System.Collections.Generic.IList<string>) null);
        columns.Add(column);
      }
      reader.Close();
      command.DiscardResults();
      ProcedureColumnInfo[] result = columns.ToArray();
      return result;
    }
    /// <summary>
    /// Retrieves a description of the given table's indices and statistics.
    /// </summary>
    /// <param name="catalog">The catalog of the table you are interested in; "" retrieves those without a catalog; null means that catalog should not be used to narrow the search.</param>
    /// <param name="schemaPattern">The schema of the table you are interested in; "" retrieves those without a schema; null means that schema should not be used to narrow the search.</param>
    /// <param name="table">The table to consider.</param>
    /// <returns>
    /// An array of <see cref="IndexInfo" /> instances representing table indexes.
    /// </returns>    
    public IndexInfo[] GetIndexInfo(string catalog, string schemaPattern, string table) {
      // Calls the index procedure with catalog, schema pattern and table, followed by two fixed
      // arguments.
      PreparedCommand command = new PreparedCommand(this.connection, "{CALLQ  JDBC_GET_INDEX_INFO}", this.settings);
      command.Prepare();
      command.SetParameter(0, (object)(catalog == null ? (string) (object) null : catalog.ToUpper()), 9);
      command.SetParameter(1, (object)schemaPattern, 9);
      command.SetParameter(2, (object)table, 9);
      // After the three name arguments, the call takes the fixed values 0 and 1 as parameters 3
      // and 4.
      command.SetParameter(3, (object)0, 3);
      command.SetParameter(4, (object)1, 3);
      DataReader reader = command.Execute();
      LookupMap<string, int> columnIndex = MetaDataProvider.IndexColumns(reader.GetColumns());
      IndexInfoList indexes = new IndexInfoList();
      int ordinalColumn = columnIndex.Get("ORDINAL_POSITION");
      int catalogColumn = columnIndex.Get("TABLE_CAT");
      int schemaColumn = columnIndex.Get("TABLE_SCHEM");
      int tableColumn = columnIndex.Get("TABLE_NAME");
      int columnNameColumn = columnIndex.Get("COLUMN_NAME");
      int indexNameColumn = columnIndex.Get("INDEX_NAME");
      int typeColumn = columnIndex.Get("TYPE");
      int sortOrderColumn = columnIndex.Get("ASC_OR_DESC");
      int nonUniqueColumn = columnIndex.Get("NON_UNIQUE");
      while (reader.Read())
      {
        // Primary key status is never set here and is always false; key columns come from
        // GetPrimaryKeys instead.
        bool isPrimaryKey = false;
        // NON_UNIQUE is unboxed as a bool and negated, so false from the server means a unique
        // index.
        bool isUnique = !(bool) reader.GetTypedValue(nonUniqueColumn, 3);
        IndexInfo index = new IndexInfo(catalog == null ? (string) null : catalog.ToUpper(), (string) reader.GetTypedValue(schemaColumn, 16), (string) reader.GetTypedValue(tableColumn, 16), (string) reader.GetTypedValue(indexNameColumn, 16), (string) reader.GetTypedValue(columnNameColumn, 16), isUnique, isPrimaryKey, (int) reader.GetTypedValue(typeColumn, 11), (string) reader.GetTypedValue(sortOrderColumn, 16), (int) reader.GetTypedValue(ordinalColumn, 11), (string) null);
        indexes.Add(index);
      }
      reader.Close();
      command.DiscardResults();
      IndexInfo[] result = indexes.ToArray();
      return result;
    }
    /// <summary>
    /// Maps each normalized result column name to its zero-based position, letting callers look up
    /// call results by name; an empty column array gives an empty map.
    /// </summary>
    private static LookupMap<string, int> IndexColumns(ColumnInfo[] columns) {
      LookupMap<string, int> columnIndex = new LookupMap<string, int>();
      int position = 0;
      ColumnInfo[] items = columns;
      int index = 0;
      while (index < items.Length)
      {
        ColumnInfo c = items[index];
        // Names pass through SettingMatcher.NormalizeKey before storing, and position advances in
        // step with index, so each value equals the column's array index.
        columnIndex.Put(SettingMatcher.NormalizeKey(c.GetColumnName()), position++);
        ++index;
      }
      LookupMap<string, int> result = columnIndex;
      return result;
    }
    /// <summary>
    /// Gets a description of the views available in the given catalog.
    /// </summary>
    /// <param name="catalog">The catalog of the views you are interested in; "" retrieves those without a catalog; null means that catalog should not be used to narrow the search.</param>
    /// <param name="schema">The schema of the views you are interested in; "" retrieves those without a catalog; null means that schemaPattern should not be used to narrow the search.</param>
    /// <returns>
    /// An array of <see cref="TableInfo" /> instances that describe views.
    /// </returns>
    public TableInfo[] GetViews(string catalog, string schema) {
      // With a catalog, the prefix is its quoted upper-case name plus a dot, e.g. db1 becomes
      // "DB1". and the query reads "DB1".SYS.VIEWS; with null or empty the prefix is empty.
      string catalogPrefix = SettingMatcher.IsNullOrEmpty(catalog) ? "" : this.QuoteIdentifier(catalog.ToUpper()) + ".";
      string tableQuery = MetaDataProvider.ViewsQuery;
      // Both placeholders get the same prefix: {0} precedes SYS.VIEWS and {1} precedes
      // SYS.SYNONYMS.
      string finalquery = SettingMatcher.Format(tableQuery, true, (object) catalogPrefix, (object) catalogPrefix);
      SqlText sqlText = SqlText.Parse(finalquery);
      SqlParameterCollection parameters = new SqlParameterCollection();
      // The query tests "SCHEMA_NAME = @SchemaName OR @SchemaName IS NULL", so a null schema lists
      // views of every schema.
      parameters.Add(new SqlParameter("@SchemaName", (object) schema));
      SqlFormatter formatter = SqlFormatter.Create();
      formatter.SetIdentifierFormat(MetaDataProvider.QuoteFormat);
      // Values are bound into the parsed text first; the formatter then renders it with
      // QuoteFormat into a plain SQL string, which runs as an ordinary command rather than a
      // prepared call.
      SqlExecutor.BindParameters(sqlText, parameters, (SqlOptions) null);
      string sql = formatter.Format(sqlText.GetStatement());
      SqlCommand command = new SqlCommand(sql, this.connection, ConnectionSettings2.Default);
      DataReader dt = command.Execute();
      TableList tables = new TableList();
      while (dt.Read())
      {
        // The catalog of each view comes from the argument; the query returns only schema, name,
        // type and comments.
        string catalogName = catalog == null ? (string) null : catalog.ToUpper();
        string schemaName = (string) dt.GetValue(0);
        string viewName = (string) dt.GetValue(1);
        string viewType = (string) dt.GetValue(2);
        string comments = (string) dt.GetValue(3);
        // System schemas are filtered here after the query, not in SQL, and only when the
        // environment does not ask for system objects.
        if (this.ShowSystemObjects() || !MetaDataProvider.IsSystemSchema(schemaName))
        {
          TableInfo view = new TableInfo(catalogName, schemaName, viewName, this.GetViewType(viewType), (string) null, comments, false, (System.Collections.Generic.IList<string>) null);
          tables.Add(view);
        }
      }
      dt.Close();
      TableInfo[] result = tables.ToArray();
      return result;
    }
    /// <summary>
    /// Returns the detailed view type from the query, such as CALC VIEW or SYNONYM, only when the
    /// environment asks for table types; otherwise every row is reported as VIEW.
    /// </summary>
    private string GetViewType(string baseReturnType) {
      string viewType;
      if (this.environment != null && this.environment.IncludeTableTypes)
        viewType = baseReturnType;
      else
        viewType = "VIEW";
      return viewType;
    }
    /// <summary>
    /// Gets a description of the tables available in the given catalog.
    /// </summary>
    /// <param name="catalog">The catalog of the tables you are interested in; "" retrieves those without a catalog; null means that catalog should not be used to narrow the search.</param>
    /// <param name="schema">The schema of the tables you are interested in; "" retrieves those without a catalog; null means that schemaPattern should not be used to narrow the search.</param>
    /// <returns>
    /// An array of <see cref="TableInfo" /> instances that describe tables.
    /// </returns>
    public TableInfo[] GetTables(string catalog, string schema) {
      // Builds the same kind of catalog prefix as GetViews, for SYS.TABLES and SYS.SYNONYMS.
      string catalogPrefix = SettingMatcher.IsNullOrEmpty(catalog) ? "" : this.QuoteIdentifier(catalog.ToUpper()) + ".";
      string tableQuery = MetaDataProvider.TablesQuery;
      string finalquery = SettingMatcher.Format(tableQuery, true, (object) catalogPrefix, (object) catalogPrefix);
      SqlText sqlText = SqlText.Parse(finalquery);
      SqlParameterCollection parameters = new SqlParameterCollection();
      // A null schema makes "@SchemaName IS NULL" true, so tables and table synonyms of every
      // schema are listed.
      parameters.Add(new SqlParameter("@SchemaName", (object) schema));
      SqlFormatter formatter = SqlFormatter.Create();
      formatter.SetIdentifierFormat(MetaDataProvider.QuoteFormat);
      SqlExecutor.BindParameters(sqlText, parameters, (SqlOptions) null);
      string sql = formatter.Format(sqlText.GetStatement());
      SqlCommand command = new SqlCommand(sql, this.connection, ConnectionSettings2.Default);
      DataReader reader = command.Execute();
      TableList tables = new TableList();
      while (reader.Read())
      {
        string catalogName = catalog == null ? (string) null : catalog.ToUpper();
        string schemaName = (string) reader.GetValue(0);
        string tableName = (string) reader.GetValue(1);
        string tableType = (string) reader.GetValue(2);
        string comments = (string) reader.GetValue(3);
        // Rows in system schemas are skipped unless the environment shows system objects.
        if (!this.ShowSystemObjects() && MetaDataProvider.IsSystemSchema(schemaName))
          continue;
        // This one table in the SYSTEM schema is always skipped, even when system objects are
        // shown; both names are compared exactly and case-sensitively.
        if ("SYS_AFL_GENERATOR_PARAMETERS".Equals(tableName) && "SYSTEM".Equals(schemaName))
          continue;
        // Each TableInfo takes the argument catalog and a type chosen by GetTableType.
        TableInfo tableInfo = new TableInfo(catalogName, schemaName, tableName, this.GetTableType(tableType), (string) null, comments, false, (System.Collections.Generic.IList<string>) null);
        tables.Add(tableInfo);
      }
      reader.Close();
      TableInfo[] result = tables.ToArray();
      return result;
    }
    /// <summary>
    /// Returns the query's computed type, such as SYSTEM TABLE, GLOBAL TEMPORARY or SYNONYM, only
    /// when the environment asks for table types; otherwise every row is TABLE.
    /// </summary>
    private string GetTableType(string baseReturnType) {
      string tableType;
      if (this.environment != null && this.environment.IncludeTableTypes)
        tableType = baseReturnType;
      else
        tableType = "TABLE";
      return tableType;
    }
    /// <summary>
    /// Wraps the name in double quotes and doubles any quote inside it, so ab"c becomes "ab""c".
    /// Callers check for null and empty first, since a null argument would throw a
    /// NullReferenceException.
    /// </summary>
    private string QuoteIdentifier(string catalog) {
      string quoted = "\"" + catalog.Replace("\"", "\"\"") + "\"";
      return quoted;
    }
    /// <summary>
    /// Gets a description of the system or user functions available in the given catalog.
    /// </summary>
    /// <param name="catalog">The catalog for the function you are interested in; "" retrieves those without a catalog; null means that catalog should not be used to narrow the search.</param>
    /// <param name="schema">The schema for the function you are interested in; "" retrieves those without a catalog; null means that schemaPattern should not be used to narrow the search.</param>
    /// <param name="function">The function to consider.</param>
    /// <returns>
    /// An array of <see cref="ProcedureInfo" /> instances describing system or user functions in the given catalog.
    /// </returns>    
    public ProcedureInfo[] GetFunctions(string catalog, string schema, string function) {
      // The catalog is upper-cased before the query text is built, and again when rows are read.
      string sql = this.BuildFunctionsQuery(catalog == null ? (string) null : catalog.ToUpper(), schema, function);
      SqlCommand command = new SqlCommand(sql, this.connection, ConnectionSettings2.Default);
      DataReader reader = command.Execute();
      // ReadProcedures consumes every row, and the reader is closed here afterwards.
      ProcedureInfo[] functions = this.ReadProcedures(catalog == null ? (string) null : catalog.ToUpper(), reader);
      reader.Close();
      ProcedureInfo[] result = functions;
      return result;
    }
    /// <summary>
    /// Reads columns 0 to 3 by position, which matches the SELECT order of FunctionsQuery; the
    /// caller owns the reader and must close it.
    /// </summary>
    public ProcedureInfo[] ReadProcedures(string catalog, DataReader dt) {
      ProcedureList procedures = new ProcedureList();
      while (dt.Read())
      {
        string catalogName = catalog == null ? (string) null : catalog.ToUpper();
        string schemaName = (string) dt.GetValue(0);
        string functionName = (string) dt.GetValue(1);
        string definition = (string) dt.GetValue(2);
        string functionType = (string) dt.GetValue(3);
        // The function name is passed twice to ProcedureInfo, and FUNCTION_TYPE and DEFINITION
        // come straight from the row.
        ProcedureInfo procedure = new ProcedureInfo(catalogName, schemaName, functionName, functionName, functionType, false, definition, (System.Collections.Generic.IList<string>) null);
        procedures.Add(procedure);
      }
      ProcedureInfo[] result = procedures.ToArray();
      return result;
    }
    /// <summary>
    /// Builds the functions query as a finished SQL string: an optional catalog prefix, then a
    /// WHERE clause for whichever of schema and function is present.
    /// </summary>
    public string BuildFunctionsQuery(string catalog, string schema, string function) {
      // An argument counts as absent when null, empty or the text null in any case, so "NULL"
      // behaves like no filter.
      bool hasCatalog = !SettingMatcher.IsNullOrEmpty(catalog) && !SettingMatcher.EqualsIgnoreCase("null", catalog);
      bool hasSchema = !SettingMatcher.IsNullOrEmpty(schema) && !SettingMatcher.EqualsIgnoreCase("null", schema);
      bool hasFunction = !SettingMatcher.IsNullOrEmpty(function) && !SettingMatcher.EqualsIgnoreCase("null", function);
      // With a catalog, the quoted prefix is placed before SYS.FUNCTIONS; without one the query
      // reads SYS.FUNCTIONS directly.
      string sql = hasCatalog ? SettingMatcher.Format(MetaDataProvider.FunctionsQuery, true, (object) (this.QuoteIdentifier(catalog.ToUpper()) + "."), (object) (this.QuoteIdentifier(catalog.ToUpper()) + ".")) : SettingMatcher.Format(MetaDataProvider.FunctionsQuery, true, (object) "", (object) "");
      // Schema "S" with no function appends only " WHERE SCHEMA_NAME = @SchemaName "; with both
      // absent, no WHERE clause is added and all functions are returned.
      if (hasSchema && hasFunction)
        sql += " WHERE SCHEMA_NAME = @SchemaName AND FUNCTION_NAME = @FunctionName ";
      else if (hasSchema || hasFunction)
        sql += hasSchema ? " WHERE SCHEMA_NAME = @SchemaName " : " WHERE FUNCTION_NAME = @FunctionName ";
      SqlText sqlText = SqlText.Parse(sql);
      SqlParameterCollection parameters = new SqlParameterCollection();
      // A parameter is added only when its clause was appended, so the parsed text never holds an
      // unbound or an extra name.
      if (hasFunction)
        parameters.Add(new SqlParameter("@FunctionName", (object) function));
      if (hasSchema)
        parameters.Add(new SqlParameter("@SchemaName", (object) schema));
      SqlFormatter formatter = SqlFormatter.Create();
      formatter.SetIdentifierFormat(MetaDataProvider.QuoteFormat);
      SqlExecutor.BindParameters(sqlText, parameters, (SqlOptions) null);
      string result = formatter.Format(sqlText.GetStatement());
      return result;
    }
    /// <summary>
    /// Builds the function parameters query, filtering both halves of its UNION by schema and/or
    /// function name; absent means null, empty or the text null, as in BuildFunctionsQuery.
    /// </summary>
    public string BuildFunctionParametersQuery(string catalog, string schema, string function) {
      string tail1 = "";
      string tail2 = "";
      bool hasSchema = !SettingMatcher.IsNullOrEmpty(schema) && !SettingMatcher.EqualsIgnoreCase("null", schema);
      bool hasFunction = !SettingMatcher.IsNullOrEmpty(function) && !SettingMatcher.EqualsIgnoreCase("null", function);
      if (hasSchema && hasFunction)
      {
        // Two tails are needed because the first SELECT aliases its table FP and the second FPC,
        // so each filter must use its own alias.
        tail1 = " WHERE FP.SCHEMA_NAME = @SchemaName AND FP.FUNCTION_NAME = @FunctionName ";
        tail2 = " WHERE FPC.SCHEMA_NAME = @SchemaName AND FPC.FUNCTION_NAME = @FunctionName ";
      }
      else if (hasSchema || hasFunction)
      {
        tail1 = hasSchema ? " WHERE FP.SCHEMA_NAME = @SchemaName " : " WHERE FP.FUNCTION_NAME = @FunctionName ";
        tail2 = hasSchema ? " WHERE FPC.SCHEMA_NAME = @SchemaName " : " WHERE FPC.FUNCTION_NAME = @FunctionName ";
      }
      // tail1 fills {0} after the FUNCTION_PARAMETERS alias and tail2 fills {1} after the join, so
      // scalar parameters and table-type columns are filtered alike.
      string sql = SettingMatcher.Format(MetaDataProvider.FunctionParametersQuery, true, (object) tail1, (object) tail2);
      SqlText sqlText = SqlText.Parse(sql);
      SqlParameterCollection parameters = new SqlParameterCollection();
      if (hasFunction)
        parameters.Add(new SqlParameter("@FunctionName", (object) function));
      if (hasSchema)
        parameters.Add(new SqlParameter("@SchemaName", (object) schema));
      SqlFormatter formatter = SqlFormatter.Create();
      formatter.SetIdentifierFormat(MetaDataProvider.QuoteFormat);
      SqlExecutor.BindParameters(sqlText, parameters, (SqlOptions) null);
      string result = formatter.Format(sqlText.GetStatement());
      return result;
    }
    /// <summary>
    /// Reads columns 0 to 10 by position, following the SELECT order of FunctionParametersQuery;
    /// the caller owns the reader and closes it.
    /// </summary>
    public ProcedureColumnInfo[] ReadFunctionParameters(string catalog, DataReader rs) {
      ProcedureColumnList parameters = new ProcedureColumnList();
      while (rs.Read())
      {
        string schemaName = (string) rs.GetValue(0);
        string functionName = (string) rs.GetValue(1);
        // FUNCTION_ID is unboxed as a long and turned into text, which becomes the identifier
        // argument of ProcedureColumnInfo.
        string functionId = string.Concat((object) (long) rs.GetValue(2));
        string parameterName = (string) rs.GetValue(3);
        string typeName = (string) rs.GetValue(4);
        int typeId = (int) rs.GetTypedValue(5, 11);
        int columnSize = (int) rs.GetTypedValue(6, 11);
        string scaleText;
        // SCALE is unboxed as an int; if that throws, for example on a null value, the text falls
        // back to "0".
        try
        {
          scaleText = string.Concat((object) (int) rs.GetValue(7));
        }
        catch (Exception)
        {
          scaleText = "0";
        }
        int ordinal = (int) rs.GetTypedValue(8, 11);
        string parameterType = (string) rs.GetValue(9);
        string nullableText = (string) rs.GetValue(10);
        // IS_NULLABLE text is parsed as a boolean, with false used when it cannot be parsed.
        bool isNullable = SettingMatcher.ParseBool(nullableText, false);
        bool isKey = false;
        int scale = 0;
        // Parsing is guarded as well; if it throws, scale stays 0.
        try
        {
          scale = SettingMatcher.ParseInt(scaleText, 0);
        }
        catch (Exception)
        {
        }
        int direction = 0;
        // PARAM_TYPE is text, and the second half of the union always yields TABLE_TYPE, so the
        // parse is guarded and direction stays 0 if it throws.
        try
        {
          direction = SettingMatcher.ParseInt(parameterType, 0);
        }
        catch (Exception)
        {
        }
        // The ordinal is passed as read, without the minus one applied in ReadColumns and
        // GetProcedureColumns; precision is always 0, and type ids are mapped through TypeTable.
        ProcedureColumnInfo parameter = new ProcedureColumnInfo(ordinal, functionId, catalog == null ? (string) null : catalog.ToUpper(), schemaName, functionName, functionName, parameterName, direction, MetaDataProvider.MapTypeId(typeId), columnSize, 0, scale, isNullable, isKey, typeName, (string) null, (System.Collections.Generic.IList<string>) null);
        parameters.Add(parameter);
      }
      ProcedureColumnInfo[] result = parameters.ToArray();
      return result;
    }
    /// <summary>
    /// Builds the filtered parameter query, runs it with default settings, reads all rows through
    /// ReadFunctionParameters, then closes the reader.
    /// </summary>
    public ProcedureColumnInfo[] GetFunctionParameters(string catalog, string schema, string function) {
      string sql = this.BuildFunctionParametersQuery(catalog == null ? (string) null : catalog.ToUpper(), schema, function);
      SqlCommand command = new SqlCommand(sql, this.connection, ConnectionSettings2.Default);
      DataReader rs = command.Execute();
      ProcedureColumnInfo[] parameters = this.ReadFunctionParameters(catalog == null ? (string) null : catalog.ToUpper(), rs);
      rs.Close();
      ProcedureColumnInfo[] result = parameters;
      return result;
    }
    /// <summary>
    /// Unlike the other SQL queries, this runs with the stored settings and binds no parameters;
    /// the catalog only sets the prefix.
    /// </summary>
    public SchemaInfo[] GetSchemas(string catalog) {
      string catalogPrefix = SettingMatcher.IsNullOrEmpty(catalog) ? "" : this.QuoteIdentifier(catalog.ToUpper()) + ".";
      string tableQuery = MetaDataProvider.SchemasQuery;
      // The prefix fills {0} before SYS.SCHEMAS, and schemas that own synonyms are merged in by
      // the UNION, with DISTINCT removing duplicates.
      string finalquery = SettingMatcher.Format(tableQuery, true, (object) catalogPrefix, (object) catalogPrefix);
      SqlCommand command = new SqlCommand(finalquery, this.connection, this.settings);
      DataReader rs = command.Execute();
      ResultList<SchemaInfo> schemas = new ResultList<SchemaInfo>();
      while (rs.Read())
      {
        string schemaName = (string) rs.GetValue(0);
        // System schemas are skipped unless the environment shows system objects.
        if (!this.ShowSystemObjects() && MetaDataProvider.IsSystemSchema(schemaName))
          continue;
        SchemaInfo schemaInfo = new SchemaInfo(catalog == null ? (string) null : catalog.ToUpper(), schemaName, (System.Collections.Generic.IList<string>) null);
        schemas.Add(schemaInfo);
      }
      rs.Close();
      SchemaInfo[] result = schemas.ToArray(typeof (SchemaInfo));
      return result;
    }
    /// <summary>
    /// Must be called before the listing methods to expose system objects, synonym columns or
    /// detailed table types; it replaces any earlier environment, and passing null restores the
    /// hidden defaults.
    /// </summary>
    public void SetEnvironment(ConnectionSettings env) {
      this.environment = env;
    }
    /// <summary>
    /// Without an environment, system objects are hidden; otherwise the environment's
    /// IncludeSystemObjects flag decides.
    /// </summary>
    private bool ShowSystemObjects() {
      bool show;
      if (this.environment == null)
        show = false;
      else
        show = this.environment.IncludeSystemObjects;
      return show;
    }
    /// <summary>
    /// Turns name records into column descriptors without touching the server; mapToDecimal only
    /// changes the type name stored in the extra info.
    /// </summary>
    public static ColumnInfo[] ConvertColumns(NameRecord[] types, bool mapToDecimal) {
      ColumnInfoList retArr = new ColumnInfoList();
      // The catalog is always the empty string, so upper-casing it below still gives "".
      string catalog = "";
      int i = 0;
      while (i < types.Length)
      {
        NameRecord record = types[i];
        // A null Description gives an empty schema name.
        string schema = record.Description != null ? record.Description : "";
        // GetSizes returns column size, precision and scale, in that order, computed from the
        // record's Size, Flags and Kind.
        int[] sizes = MetaDataProvider.GetSizes(record.Size, record.Flags, record.Kind);
        ResultList<string> extraInfo = new ResultList<string>();
        extraInfo.Add("SystemDataType");
        extraInfo.Add(MetaDataProvider.GetSystemDataTypeName(record.Size, mapToDecimal));
        // The position i becomes the zero-based ordinal, Tag is passed twice, and the data type
        // comes from MapToJdbcType on Size and Id.
        ColumnDescriptor column = new ColumnDescriptor(i, catalog == null ? (string) null : catalog.ToUpper(), schema, record.Tag, record.Tag, record.Key, record.Value, MetaDataProvider.MapToJdbcType(record.Size, record.Id), 0, sizes[0], sizes[1], sizes[2], false, false, false, record.Enabled, false, false, false, (string) null, (string) null, (System.Collections.Generic.IList<string>) extraInfo);
        retArr.Add(column);
        ++i;
      }
      ColumnInfo[] result = retArr.ToArray();
      return result;
    }
    /// <summary>
    /// Matches by prefix for _SYS, SAP_XS and XSSQLCC_AUTO_USER and by exact name for the other
    /// five, all case-sensitive. So _SYS_BIC is a system schema while SYSTEM is not, and a null
    /// schema throws.
    /// </summary>
    private static bool IsSystemSchema(string schema) {
      bool isSystem;
      if (schema.StartsWith(MetaDataProvider.SysSchemaPrefix) || schema.StartsWith(MetaDataProvider.SapXsSchemaPrefix) || schema.StartsWith(MetaDataProvider.XsSqlccSchemaPrefix))
        isSystem = true;
      else if (schema.Equals(MetaDataProvider.HanaXsBaseSchema) || schema.Equals(MetaDataProvider.UisSchema) || schema.Equals(MetaDataProvider.SapRestApiSchema) || schema.Equals(MetaDataProvider.SysSchema) || schema.Equals(MetaDataProvider.SysDatabasesSchema))
        isSystem = true;
      else
        isSystem = false;
      return isSystem;
    }
    /// <summary>
    /// Returns column size, precision and scale; an unlisted type keeps the defaults of size 2000,
    /// precision 0 and scale 0.
    /// </summary>
    private static int[] GetSizes(int type, int length, int scale) {
      int[] sizes = new int[3];
      sizes[0] = 2000;
      int[] retArray = sizes;
      if (1 == type)
      {
        // These three types take their size from TypeSizes and their precision from TypeSizes as
        // well, with scale 0.
        retArray[0] = TypeSizes.GetColumnSize(10);
        retArray[1] = TypeSizes.GetPrecision(10, retArray[0]);
        retArray[2] = 0;
      }
      else if (2 == type)
      {
        retArray[0] = TypeSizes.GetColumnSize(10);
        retArray[1] = TypeSizes.GetPrecision(10, retArray[0]);
        retArray[2] = 0;
      }
      else if (3 == type)
      {
        retArray[0] = TypeSizes.GetColumnSize(11);
        retArray[1] = TypeSizes.GetPrecision(11, retArray[0]);
        retArray[2] = 0;
      }
      else if (4 == type)
      {
        // One position is added to the length for the size: a length of 19 gives size 20,
        // precision 19, scale 0.
        retArray[0] = length + 1;
        retArray[1] = length;
        retArray[2] = 0;
      }
      else if (6 == type)
      {
        // Both length and scale are added plus one, so length 10 and scale 2 give size 13,
        // precision 10, scale 2.
        retArray[0] = length + scale + 1;
        retArray[1] = length;
        retArray[2] = scale;
      }
      else if (5 == type)
      {
        // Size and precision both equal the length, and the scale is kept.
        retArray[0] = length;
        retArray[1] = length;
        retArray[2] = scale;
      }
      else if (47 == type)
      {
        retArray[0] = length;
        retArray[1] = length;
        retArray[2] = scale;
      }
      else if (7 == type)
      {
        retArray[0] = length + scale + 1;
        retArray[1] = length;
        retArray[2] = scale;
      }
      else if (29 == type || 30 == type || (8 == type || 10 == type) || (9 == type || 11 == type))
      {
        // This group has no scale, so size and precision both equal the length.
        retArray[0] = length;
        retArray[1] = length;
        retArray[2] = 0;
      }
      else if (12 == type)
      {
        // These types report only a size, the length, with precision and scale 0.
        retArray[0] = length;
        retArray[1] = 0;
        retArray[2] = 0;
      }
      else if (27 == type)
      {
        retArray[0] = length;
        retArray[1] = 0;
        retArray[2] = 0;
      }
      else if (25 == type)
      {
        retArray[0] = length;
        retArray[1] = 0;
        retArray[2] = 0;
      }
      else if (26 == type)
      {
        retArray[0] = length;
        retArray[1] = 0;
        retArray[2] = 0;
      }
      else if (14 == type)
      {
        // The size comes from TypeSizes, while precision and scale are the given values.
        retArray[0] = TypeSizes.GetColumnSize(5);
        retArray[1] = length;
        retArray[2] = scale;
      }
      else if (15 == type)
      {
        retArray[0] = TypeSizes.GetColumnSize(17);
        retArray[1] = length;
        retArray[2] = scale;
      }
      else if (16 == type)
      {
        retArray[0] = TypeSizes.GetColumnSize(6);
        retArray[1] = length;
        retArray[2] = scale;
      }
      else if (61 == type)
      {
        retArray[0] = TypeSizes.GetColumnSize(5);
        retArray[1] = length;
        retArray[2] = scale;
      }
      else if (62 == type)
      {
        retArray[0] = TypeSizes.GetColumnSize(5);
        retArray[1] = length;
        retArray[2] = scale;
      }
      else if (63 == type)
      {
        retArray[0] = TypeSizes.GetColumnSize(5);
        retArray[1] = length;
        retArray[2] = scale;
      }
      else if (64 == type)
      {
        retArray[0] = TypeSizes.GetColumnSize(17);
        retArray[1] = length;
        retArray[2] = scale;
      }
      else if (75 == type)
      {
        // This type takes its size from TypeSizes, with precision and scale 0.
        retArray[0] = TypeSizes.GetColumnSize(1);
        retArray[1] = 0;
        retArray[2] = 0;
      }
      return retArray;
    }
    /// <summary>
    /// Scans TypeTable one entry of three values at a time and returns the mapped code of the first
    /// entry whose id matches; 27 entries means at most 27 comparisons.
    /// </summary>
    private static int MapTypeId(int typeId) {
      int i;
      for (i = 0; i < MetaDataProvider.TypeTable.Length / MetaDataProvider.TypeEntrySize; ++i)
      {
        // Ids that appear more than once, such as 93 for SECONDDATE and TIMESTAMP, resolve to the
        // first entry; both of those map to 6, so the order does not change the result.
        if ((int) MetaDataProvider.TypeTable[i * MetaDataProvider.TypeEntrySize + MetaDataProvider.TypeIdOffset] == typeId)
          return (int) MetaDataProvider.TypeTable[i * MetaDataProvider.TypeEntrySize + MetaDataProvider.MappedTypeOffset];
      }
      // -99 is returned for any id absent from the table, and ReadColumns and
      // ReadFunctionParameters pass it on unchanged.
      return -99;
    }
    /// <summary>
    /// baseType 64 is tested before anything else, so it yields 1 whatever the type is; unlisted
    /// types fall through to 16.
    /// </summary>
    public static int MapToJdbcType(int type, int baseType) {
      int dataType;
      if (64 == baseType)
        dataType = 1;
      else if (28 == type)
        dataType = 3;
      else if (1 == type)
        dataType = 14;
      else if (2 == type)
        dataType = 10;
      else if (3 == type)
        dataType = 11;
      else if (4 == type)
        dataType = 12;
      else if (6 == type)
        dataType = 15;
      else if (5 == type || 47 == type)
        dataType = 7;
      else if (7 == type)
        dataType = 8;
      else if (29 == type || 30 == type)
        dataType = 16;
      else if (12 == type)
        dataType = 1;
      else if (13 == type)
        dataType = 1;
      else if (27 == type)
        dataType = 1;
      else if (25 == type)
        dataType = 16;
      else if (26 == type)
        dataType = 16;
      else if (51 == type)
        dataType = 16;
      else if (15 == type || 64 == type)
        dataType = 17;
      else if (14 == type || 63 == type)
        dataType = 5;
      else if (16 == type || 62 == type || 61 == type)
        dataType = 6;
      else if (75 == type)
        dataType = 1;
      else if (74 == type)
        dataType = 1;
      else
        dataType = 16;
      return dataType;
    }
    /// <summary>
    /// Maps JdbcTypes codes to the connector's data types, using the type name only for
    /// JdbcTypes.Other; any code not listed, including JdbcTypes.Null, yields 16.
    /// </summary>
    public static int MapFromHanaType(int sqltype, string typeName) {
      int dataType;
      // Every character and character LOB code, named or written as a literal, maps to 16.
      if (MetaDataProvider.JdbcTypes.Char == sqltype || -15 == sqltype || (MetaDataProvider.JdbcTypes.VarChar == sqltype || MetaDataProvider.JdbcTypes.LongVarChar == sqltype) || (-9 == sqltype || -16 == sqltype || MetaDataProvider.JdbcTypes.Clob == sqltype) || 2011 == sqltype)
        dataType = 16;
      else if (MetaDataProvider.JdbcTypes.Boolean == sqltype)
        dataType = 3;
      else if (MetaDataProvider.JdbcTypes.TinyInt == sqltype)
        dataType = 14;
      else if (MetaDataProvider.JdbcTypes.SmallInt == sqltype)
        dataType = 10;
      else if (MetaDataProvider.JdbcTypes.Integer == sqltype)
        dataType = 11;
      else if (MetaDataProvider.JdbcTypes.BigInt == sqltype)
        dataType = 12;
      else if (MetaDataProvider.JdbcTypes.Float == sqltype || MetaDataProvider.JdbcTypes.Real == sqltype)
        dataType = 15;
      else if (MetaDataProvider.JdbcTypes.Double == sqltype)
        dataType = 8;
      else if (MetaDataProvider.JdbcTypes.Decimal == sqltype)
        dataType = 7;
      else if (MetaDataProvider.JdbcTypes.Blob == sqltype)
        dataType = 1;
      else if (MetaDataProvider.JdbcTypes.Binary == sqltype || MetaDataProvider.JdbcTypes.VarBinary == sqltype || MetaDataProvider.JdbcTypes.Blob == sqltype)
        dataType = 1;
      else if (MetaDataProvider.JdbcTypes.Time == sqltype)
        dataType = 17;
      else if (MetaDataProvider.JdbcTypes.Date == sqltype)
        dataType = 5;
      else if (MetaDataProvider.JdbcTypes.Timestamp == sqltype)
        dataType = 6;
      else if (MetaDataProvider.JdbcTypes.Other == sqltype && (SettingMatcher.EqualsIgnoreCase(typeName, "ST_GEOMETRY") || SettingMatcher.EqualsIgnoreCase(typeName, "ST_POINT")))
        dataType = 1;
      else
        dataType = 16;
      return dataType;
    }
    /// <summary>
    /// Gives the name stored under SystemDataType in the extra info. mapToDecimal switches some
    /// names, so base type 4 is BigInt with it and BigInteger without, and unlisted codes become
    /// String.
    /// </summary>
    private static string GetSystemDataTypeName(int baseType, bool mapToDecimal) {
      string typeName;
      if (1 == baseType)
        typeName = "TinyInt";
      else if (28 == baseType)
        typeName = "Boolean";
      else if (2 == baseType)
        typeName = "SmallInt";
      else if (3 == baseType)
        typeName = "Integer";
      else if (4 == baseType)
        typeName = mapToDecimal ? "BigInt" : "BigInteger";
      else if (6 == baseType)
        typeName = mapToDecimal ? "Real" : "Float";
      else if (5 == baseType)
        typeName = "Decimal";
      else if (7 == baseType)
        typeName = "Double";
      else if (29 == baseType)
        typeName = "String";
      else if (30 == baseType)
        typeName = mapToDecimal ? "NString" : "String";
      else if (12 == baseType)
        typeName = "Binary";
      else if (27 == baseType)
        typeName = "Blob";
      else if (25 == baseType)
        typeName = "Clob";
      else if (26 == baseType)
        typeName = "NClob";
      else if (14 == baseType)
        typeName = "Date";
      else if (15 == baseType)
        typeName = "Time";
      else if (16 == baseType)
        typeName = "TimeStamp";
      else if (61 == baseType)
        typeName = mapToDecimal ? "LongDate" : "TimeStamp";
      else if (62 == baseType)
        typeName = mapToDecimal ? "SecondDate" : "TimeStamp";
      else if (63 == baseType)
        typeName = "DayDate";
      else if (64 == baseType)
        typeName = "SecondTime";
      else if (47 == baseType)
        typeName = "SmallDecimal";
      else if (55 == baseType)
        typeName = "AlphaNum";
      else if (13 == baseType)
        typeName = "VarBinary";
      else if (74 == baseType)
        typeName = "Geometry";
      else if (75 == baseType)
        typeName = "Point";
      else if (51 == baseType)
        typeName = "Text";
      else if (10 == baseType)
        typeName = "Nvarchar";
      else if (9 == baseType)
        typeName = mapToDecimal ? "VarChar" : "String";
      else if (11 == baseType)
        typeName = mapToDecimal ? "NVarChar" : "String";
      else
        typeName = "String";
      return typeName;
    }

    /// <summary>
    /// Offsets within each three-value TypeTable entry: id, name, mapped data type.
    /// </summary>
    private static readonly int TypeIdOffset = 0;
    private static readonly int TypeNameOffset = 1;
    private static readonly int MappedTypeOffset = 2;
    /// <summary>
    /// Entry size used by MapTypeId to step through TypeTable and to count its entries.
    /// </summary>
    private static readonly int TypeEntrySize = 3;
    /// <summary>
    /// Flat array of triples: a numeric type id, a type name and the mapped data type. Adding an
    /// entry means appending all three values in that order, or every later lookup shifts.
    /// </summary>
    private static readonly object[] TypeTable = new object[]{
      (object) 12, (object) "VARCHAR", (object) 16, (object) (-9), (object) "NVARCHAR", (object) 16, (object) (-9), (object) "ALPHANUM", (object) 16, (object) (-9), (object) "SHORTTEXT", (object) 16, (object) (-3),
      (object) "VARBINARY", (object) 1, (object) (-4), (object) "BLOB", (object) 1, (object) (-1), (object) "CLOB", (object) 16, (object) (-10), (object) "NCLOB", (object) 16, (object) (-10), (object) "TEXT", (object) 16, (object) (-10), (object) "BINTEXT", (object) 16, (object) (-6),
      (object) "TINYINT", (object) 14, (object) 5, (object) "SMALLINT", (object) 10, (object) 4, (object) "INTEGER", (object) 11, (object) (-5), (object) "BIGINT", (object) 12, (object) 3, (object) "DECIMAL", (object) 7, (object) 3000, (object) "SMALLDECIMAL", (object) 7, (object) 7, (object) "REAL|FLOAT", (object) 15, (object) 8, (object) "DOUBLE", (object) 8, (object) 91, (object) "DATE", (object) 5, (object) 92, (object) "TIME", (object) 17, (object) 93, (object) "SECONDDATE", (object) 6, (object) 93, (object) "TIMESTAMP", (object) 6, (object) 29812, (object) "ST_GEOMETRY", (object) 1, (object) 16, (object) "BOOLEAN", (object) 3, (object) 4711, (object) "ARRAY", (object) 1, (object) (-8), (object) "NCHAR", (object) 16, (object) 1, (object) "CHAR", (object) 16
    };
    /// <summary>
    /// Named type codes following the java.sql.Types values, used by MapFromHanaType and as the
    /// fallback for a null DATA_TYPE.
    /// </summary>
    internal sealed class JdbcTypes {
      public static readonly int Bit = -7;
      public static readonly int TinyInt = -6;
      public static readonly int SmallInt = 5;
      public static readonly int Integer = 4;
      public static readonly int BigInt = -5;
      public static readonly int Float = 6;
      public static readonly int Real = 7;
      public static readonly int Double = 8;
      public static readonly int Numeric = 2;
      public static readonly int Decimal = 3;
      public static readonly int Char = 1;
      public static readonly int VarChar = 12;
      public static readonly int LongVarChar = -1;
      public static readonly int Date = 91;
      public static readonly int Time = 92;
      public static readonly int Timestamp = 93;
      public static readonly int Binary = -2;
      public static readonly int VarBinary = -3;
      public static readonly int LongVarBinary = -4;
      public static readonly int Null = 0;
      public static readonly int Other = 1111;
      public static readonly int JavaObject = 2000;
      public static readonly int Distinct = 2001;
      public static readonly int Struct = 2002;
      public static readonly int Array = 2003;
      public static readonly int Blob = 2004;
      public static readonly int Clob = 2005;
      public static readonly int Ref = 2006;
      public static readonly int DataLink = 70;
      public static readonly int Boolean = 16;
      public static readonly int RowId = -8;
    }
    /// <summary>
    /// Lists table columns, then view columns, with a UNION and four placeholders in each half. The
    /// CASE expressions set NUMERIC_PRECISION only for decimal types, CHARACTER_MAXIMUM_LENGTH only
    /// for length-based types and DATETIME_PRECISION only for date and time types, and ReadColumns
    /// reads the result positionally.
    /// </summary>
    private static readonly string ColumnsQuery = "SELECT SCHEMA_NAME AS TABLE_SCHEMA, \n        TABLE_NAME, \n        COLUMN_NAME, \n        POSITION AS ORDINAL_POSITION, \n        DATA_TYPE_ID, \n        CASE DATA_TYPE_NAME WHEN 'BINARY' THEN 'VARBINARY' WHEN 'CHAR' THEN 'VARCHAR' WHEN 'NCHAR' THEN 'NVARCHAR' ELSE DATA_TYPE_NAME END AS DATA_TYPE, \n        DEFAULT_VALUE AS COLUMN_DEFAULT, \n        IS_NULLABLE, \n        CASE DATA_TYPE_NAME WHEN 'DECIMAL' THEN LENGTH WHEN 'SMALLDECIMAL' THEN LENGTH ELSE NULL END AS NUMERIC_PRECISION, \n        CASE DATA_TYPE_NAME WHEN 'DECIMAL' THEN SCALE WHEN 'SMALLDECIMAL' THEN SCALE ELSE NULL END AS NUMERIC_SCALE, \n        CASE DATA_TYPE_NAME WHEN 'ALPHANUM' THEN LENGTH WHEN 'BLOB' THEN LENGTH WHEN 'CLOB' THEN LENGTH WHEN 'NCLOB' THEN LENGTH \n                WHEN 'NVARCHAR' THEN LENGTH WHEN 'SHORTTEXT' THEN LENGTH WHEN 'TEXT'THEN LENGTH \n                WHEN 'VARBINARY' THEN LENGTH WHEN 'VARCHAR' THEN LENGTH ELSE NULL END AS CHARACTER_MAXIMUM_LENGTH, \n        CASE DATA_TYPE_NAME WHEN 'DATE' THEN LENGTH WHEN 'TIME' THEN LENGTH WHEN 'TIMESTAMP' THEN LENGTH ELSE NULL END AS DATETIME_PRECISION, \n        CASE WHEN GENERATION_TYPE IS NOT NULL THEN TRUE ELSE FALSE END AS IS_AUTOINCREMENT, \n        COMMENTS AS COMMENTS \nFROM SYS.TABLE_COLUMNS \nWHERE ( SCHEMA_NAME = ? OR ? IS NULL ) AND ( TABLE_NAME = ?  OR ? IS NULL ) \nUNION \nSELECT SCHEMA_NAME AS TABLE_SCHEMA, \n        VIEW_NAME AS TABLE_NAME, \n        COLUMN_NAME, \n        POSITION AS ORDINAL_POSITION, \n        DATA_TYPE_ID, \n        CASE DATA_TYPE_NAME WHEN 'BINARY' THEN 'VARBINARY' WHEN 'CHAR' THEN 'VARCHAR' WHEN 'NCHAR' THEN 'NVARCHAR' ELSE DATA_TYPE_NAME END AS DATA_TYPE, \n        DEFAULT_VALUE AS COLUMN_DEFAULT, \n        IS_NULLABLE, \n        CASE DATA_TYPE_NAME WHEN 'DECIMAL' THEN LENGTH WHEN 'SMALLDECIMAL' THEN LENGTH ELSE NULL END AS NUMERIC_PRECISION, \n        CASE DATA_TYPE_NAME WHEN 'DECIMAL' THEN SCALE WHEN 'SMALLDECIMAL' THEN SCALE ELSE NULL END AS NUMERIC_SCALE, \n        CASE DATA_TYPE_NAME WHEN 'ALPHANUM' THEN LENGTH WHEN 'BLOB' THEN LENGTH WHEN 'CLOB' THEN LENGTH WHEN 'NCLOB' THEN LENGTH \n                WHEN 'NVARCHAR' THEN LENGTH WHEN 'SHORTTEXT' THEN LENGTH WHEN 'TEXT'THEN LENGTH \n                WHEN 'VARBINARY' THEN LENGTH WHEN 'VARCHAR' THEN LENGTH ELSE NULL END AS CHARACTER_MAXIMUM_LENGTH, \n        CASE DATA_TYPE_NAME WHEN 'DATE' THEN LENGTH WHEN 'TIME' THEN LENGTH WHEN 'TIMESTAMP' THEN LENGTH ELSE NULL END AS DATETIME_PRECISION, \n        CASE WHEN GENERATION_TYPE IS NOT NULL THEN TRUE ELSE FALSE END AS IS_AUTOINCREMENT, \n        COMMENTS AS COMMENTS \nFROM SYS.VIEW_COLUMNS \nWHERE ( SCHEMA_NAME = ? OR ? IS NULL ) AND ( VIEW_NAME = ? OR ? IS NULL ) \nORDER BY TABLE_SCHEMA, TABLE_NAME, ORDINAL_POSITION";
    /// <summary>
    /// Same fourteen columns as ColumnsQuery, but each row joins a synonym to the table or view it
    /// names, reporting the synonym's schema and name as the table.
    /// </summary>
    private static readonly string SynonymColumnsQuery = "SELECT S.SCHEMA_NAME AS TABLE_SCHEMA, \n        SYNONYM_NAME AS TABLE_NAME, \n        COLUMN_NAME, \n        POSITION AS ORDINAL_POSITION, \n        DATA_TYPE_ID, \n        CASE DATA_TYPE_NAME WHEN 'BINARY' THEN 'VARBINARY' WHEN 'CHAR' THEN 'VARCHAR' WHEN 'NCHAR' THEN 'NVARCHAR' ELSE DATA_TYPE_NAME END AS DATA_TYPE, \n        DEFAULT_VALUE AS COLUMN_DEFAULT, \n        IS_NULLABLE, \n        CASE DATA_TYPE_NAME WHEN 'DECIMAL' THEN LENGTH WHEN 'SMALLDECIMAL' THEN LENGTH ELSE NULL END AS NUMERIC_PRECISION, \n        CASE DATA_TYPE_NAME WHEN 'DECIMAL' THEN SCALE WHEN 'SMALLDECIMAL' THEN SCALE ELSE NULL END AS NUMERIC_SCALE, \n        CASE DATA_TYPE_NAME WHEN 'ALPHANUM' THEN LENGTH WHEN 'BLOB' THEN LENGTH WHEN 'CLOB' THEN LENGTH WHEN 'NCLOB' THEN LENGTH \n                WHEN 'NVARCHAR' THEN LENGTH WHEN 'SHORTTEXT' THEN LENGTH WHEN 'TEXT'THEN LENGTH \n                WHEN 'VARBINARY' THEN LENGTH WHEN 'VARCHAR' THEN LENGTH ELSE NULL END AS CHARACTER_MAXIMUM_LENGTH, \n        CASE DATA_TYPE_NAME WHEN 'DATE' THEN LENGTH WHEN 'TIME' THEN LENGTH WHEN 'TIMESTAMP' THEN LENGTH ELSE NULL END AS DATETIME_PRECISION, \n        CASE WHEN GENERATION_TYPE IS NOT NULL THEN TRUE ELSE FALSE END AS IS_AUTOINCREMENT, \n        COMMENTS AS COMMENTS \nFROM SYS.TABLE_COLUMNS C INNER JOIN SYS.SYNONYMS S ON C.TABLE_NAME = S.OBJECT_NAME AND C.SCHEMA_NAME =  S.OBJECT_SCHEMA\nWHERE ( S.SCHEMA_NAME = ? OR ? IS NULL ) AND ( S.SYNONYM_NAME = ?  OR ? IS NULL ) \nUNION \nSELECT S.SCHEMA_NAME AS TABLE_SCHEMA, \n        SYNONYM_NAME AS TABLE_NAME, \n        COLUMN_NAME, \n        POSITION AS ORDINAL_POSITION, \n        DATA_TYPE_ID, \n        CASE DATA_TYPE_NAME WHEN 'BINARY' THEN 'VARBINARY' WHEN 'CHAR' THEN 'VARCHAR' WHEN 'NCHAR' THEN 'NVARCHAR' ELSE DATA_TYPE_NAME END AS DATA_TYPE, \n        DEFAULT_VALUE AS COLUMN_DEFAULT, \n        IS_NULLABLE, \n        CASE DATA_TYPE_NAME WHEN 'DECIMAL' THEN LENGTH WHEN 'SMALLDECIMAL' THEN LENGTH ELSE NULL END AS NUMERIC_PRECISION, \n        CASE DATA_TYPE_NAME WHEN 'DECIMAL' THEN SCALE WHEN 'SMALLDECIMAL' THEN SCALE ELSE NULL END AS NUMERIC_SCALE, \n        CASE DATA_TYPE_NAME WHEN 'ALPHANUM' THEN LENGTH WHEN 'BLOB' THEN LENGTH WHEN 'CLOB' THEN LENGTH WHEN 'NCLOB' THEN LENGTH \n                WHEN 'NVARCHAR' THEN LENGTH WHEN 'SHORTTEXT' THEN LENGTH WHEN 'TEXT'THEN LENGTH \n                WHEN 'VARBINARY' THEN LENGTH WHEN 'VARCHAR' THEN LENGTH ELSE NULL END AS CHARACTER_MAXIMUM_LENGTH, \n        CASE DATA_TYPE_NAME WHEN 'DATE' THEN LENGTH WHEN 'TIME' THEN LENGTH WHEN 'TIMESTAMP' THEN LENGTH ELSE NULL END AS DATETIME_PRECISION, \n        CASE WHEN GENERATION_TYPE IS NOT NULL THEN TRUE ELSE FALSE END AS IS_AUTOINCREMENT, \n        COMMENTS AS COMMENTS \nFROM SYS.VIEW_COLUMNS V INNER JOIN SYS.SYNONYMS S ON V.VIEW_NAME = S.OBJECT_NAME AND V.SCHEMA_NAME =  S.OBJECT_SCHEMA\nWHERE ( S.SCHEMA_NAME = ? OR ? IS NULL ) AND ( S.SYNONYM_NAME = ? OR ? IS NULL ) \nORDER BY TABLE_SCHEMA, TABLE_NAME, ORDINAL_POSITION";
    /// <summary>
    /// Only DATABASE_NAME is read by GetCatalogs; the statement runs unchanged.
    /// </summary>
    private static readonly string CatalogsQuery = "SELECT \"DATABASE_NAME\", \"DESCRIPTION\", \"ACTIVE_STATUS\" FROM \"SYS\".\"M_DATABASES\"";
    /// <summary>
    /// {0} takes the quoted catalog prefix, and the outer DISTINCT removes schemas found in both
    /// lists.
    /// </summary>
    private static readonly string SchemasQuery = "SELECT DISTINCT * FROM (SELECT SCHEMA_NAME FROM {0}SYS.SCHEMAS UNION SELECT SCHEMA_NAME FROM SYS.SYNONYMS)";
    /// <summary>
    /// The computed TABLE_TYPE column is what GetTableType passes through, and table synonyms are
    /// added with type SYNONYM and empty comments.
    /// </summary>
    private static readonly string TablesQuery = "SELECT SCHEMA_NAME,TABLE_NAME, CASE WHEN IS_TEMPORARY='TRUE' THEN CONCAT(TEMPORARY_TABLE_TYPE, ' TEMPORARY') WHEN IS_SYSTEM_TABLE='TRUE' THEN 'SYSTEM TABLE' WHEN IS_USER_DEFINED_TYPE='TRUE' THEN 'USER DEFINED' ELSE 'TABLE' END AS TABLE_TYPE, COMMENTS FROM {0}SYS.TABLES WHERE SCHEMA_NAME = @SchemaName OR @SchemaName IS NULL UNION SELECT SCHEMA_NAME, SYNONYM_NAME AS TABLE_NAME, 'SYNONYM' AS TABLE_TYPE, '' AS COMMENTS FROM {1}SYS.SYNONYMS WHERE OBJECT_TYPE='TABLE' AND (SCHEMA_NAME = @SchemaName OR @SchemaName IS NULL)";
    /// <summary>
    /// View types come from VIEW_TYPE and IS_COLUMN_VIEW, and view synonyms are added with type
    /// SYNONYM; the column order matches the positions GetViews reads.
    /// </summary>
    private static readonly string ViewsQuery = "SELECT V.SCHEMA_NAME, V.VIEW_NAME, CASE WHEN V.VIEW_TYPE='HIERARCHY' THEN 'HIERARCHY VIEW' WHEN V.VIEW_TYPE='JOIN' THEN 'JOIN VIEW' WHEN V.VIEW_TYPE='CALC' THEN 'CALC VIEW' WHEN V.VIEW_TYPE='OLAP' THEN 'OLAP VIEW' WHEN V.IS_COLUMN_VIEW='TRUE' THEN 'COLUMN VIEW' ELSE 'VIEW' END AS VIEW_TYPE, COMMENTS FROM {0}SYS.VIEWS V WHERE V.SCHEMA_NAME = @SchemaName OR @SchemaName IS NULL UNION SELECT SCHEMA_NAME, SYNONYM_NAME AS VIEW_NAME, 'SYNONYM' AS VIEW_TYPE, '' AS COMMENTS FROM {1}SYS.SYNONYMS WHERE OBJECT_TYPE='VIEW' AND (SCHEMA_NAME = @SchemaName OR @SchemaName IS NULL)";
    /// <summary>
    /// BuildFunctionsQuery appends any WHERE clause after this text, and ReadProcedures reads its
    /// four columns by position.
    /// </summary>
    private static readonly string FunctionsQuery = "SELECT SCHEMA_NAME, FUNCTION_NAME, DEFINITION, FUNCTION_TYPE FROM {0}SYS.FUNCTIONS";
    /// <summary>
    /// {0} and {1} receive the WHERE tails from BuildFunctionParametersQuery. The second half takes
    /// each table-type column's type id from SYS.DATA_TYPES by joining on the type name.
    /// </summary>
    private static readonly string FunctionParametersQuery = "SELECT FP.SCHEMA_NAME AS SCHEMA_NAME, FP.FUNCTION_NAME AS FUNCTION_NAME, FP.FUNCTION_OID AS FUNCTION_ID, FP.PARAMETER_NAME AS PARAMETER_NAME, FP.DATA_TYPE_NAME AS DATA_TYPE_NAME, FP.DATA_TYPE_ID as DATA_TYPE_ID, FP.LENGTH AS COLUMNSIZE, FP.SCALE AS SCALE, FP.POSITION AS ORDINAL, FP.PARAMETER_TYPE AS PARAM_TYPE, FP.IS_NULLABLE AS IS_NULLABLE FROM SYS.FUNCTION_PARAMETERS FP {0} UNION SELECT FPC.SCHEMA_NAME AS SCHEMA_NAME, FPC.FUNCTION_NAME AS FUNCTION_NAME, FPC.FUNCTION_OID AS FUNCTION_ID, FPC.COLUMN_NAME AS PARAMETER_NAME, FPC.DATA_TYPE_NAME AS DATA_TYPE_NAME, DATA_TYPES.TYPE_ID AS DATA_TYPE_ID, FPC.LENGTH AS COLUMNSIZE, FPC.SCALE AS SCALE, FPC.POSITION AS ORDINAL, 'TABLE_TYPE' AS PARAM_TYPE, FPC.IS_NULLABLE AS IS_NULLABLE FROM SYS.FUNCTION_PARAMETER_COLUMNS FPC JOIN (SELECT TYPE_ID, TYPE_NAME FROM SYS.DATA_TYPES GROUP BY TYPE_ID, TYPE_NAME) AS DATA_TYPES ON FPC.DATA_TYPE_NAME = DATA_TYPES.TYPE_NAME {1}";
    /// <summary>
    /// Prefixes and exact names that IsSystemSchema uses to hide system schemas; the comparisons
    /// are case-sensitive.
    /// </summary>
    private static readonly string SysSchemaPrefix = "_SYS";
    private static readonly string SapXsSchemaPrefix = "SAP_XS";
    private static readonly string XsSqlccSchemaPrefix = "XSSQLCC_AUTO_USER";
    private static readonly string HanaXsBaseSchema = "HANA_XS_BASE";
    private static readonly string UisSchema = "UIS";
    private static readonly string SapRestApiSchema = "SAP_REST_API";
    private static readonly string SysSchema = "SYS";
    private static readonly string SysDatabasesSchema = "SYS_DATABASES";
    /// <summary>
    /// Formatting used for every SQL statement this class builds; its first pattern wraps names in
    /// double quotes, consistent with QuoteIdentifier.
    /// </summary>
    private static readonly IdentifierFormat QuoteFormat = new IdentifierFormat("\"{0}\"", "@{0}", true, false, true, true, false, true);
  }
}
