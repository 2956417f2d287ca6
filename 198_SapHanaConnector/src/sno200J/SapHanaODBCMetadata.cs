/*
 * Reads database metadata (catalogs, schemas, tables, views, columns, keys and indexes) and turns
 * each result row into a descriptor object. Some of it comes from SQL run against system views,
 * and some from stored procedures called with catalog, schema and table arguments. Procedure
 * results are read by column name: GetOrdinals maps the header names to positions once, before
 * each row loop. GetColumns first runs GetPrimaryKeys so it can flag key columns. The settings
 * passed to SetSettings are shared state that decides whether system objects are hidden and
 * whether detailed table and view types are kept. The static helpers translate between three
 * integer type-code schemes and derive sizes and type names for result fields.
 */
using System;
using System.Data.Common;

namespace sno200J {
  internal sealed class SapHanaODBCMetadata {
    /// <summary>
    /// Every query and procedure call in this class runs on this connection.
    /// </summary>
    private readonly VeV connection;
    private readonly Wl logger;
    /// <summary>
    /// Stays null until SetSettings is called. ShowSystemObjects treats null as "hide system
    /// objects", but ResolveTableType and ResolveViewType read it without a null check, so it must
    /// be set before GetTables or GetViews returns rows.
    /// </summary>
    private VRH settings;
    public SapHanaODBCMetadata(VeV connection, Wl logger) {
      this.connection = connection;
      this.logger = logger;
    }

    /// <summary>
    /// Only column 0 of each row is read, so the other two columns selected by CatalogsQuery are
    /// ignored. The collected names are converted to a string array and passed to uJk.b.
    /// </summary>
    public uJk[] GetCatalogs() {
      Vee command = new Vee(CatalogsQuery, connection, Wl.T);
      QJ reader = command.lz();
      uFR<string> names = new uFR<string>();
      while (reader.rw()) {
        names.Add((string) reader.OJ(0));
      }
      reader.rU();
      return uJk.b(names.h(typeof(string)));
    }

    /// <summary>
    /// Calls the primary-key procedure and returns the key columns in a dictionary keyed by column
    /// name. GetColumns only uses it for membership tests. Index lookups are resolved by name from
    /// the result header, so the procedure's column order doesn't matter.
    /// </summary>
    private RuO<string, SapHanaODBCMetadata.PrimaryKeyColumn> GetPrimaryKeys(string catalog, string schema, string table) {
      VeN command = new VeN(connection, "{CALLQ  JDBC_GET_PRIMARY_KEYS}", logger);
      // u is called on the command before any parameter is bound. The three Q calls then bind
      // catalog, schema and table to positions 0, 1 and 2, all with the same type code.
      command.u();
      command.Q(0, catalog, 9);
      command.Q(1, schema, 9);
      command.Q(2, table, 9);
      QJ reader = command.lz();
      // Column names are mapped to positions before the first row is read; every later CC call
      // uses these positions.
      RuO<string, int> ordinals = GetOrdinals(reader.rB());
      int catalogIndex = ordinals.i("TABLE_CAT");
      int tableIndex = ordinals.i("TABLE_NAME");
      int keyNameIndex = ordinals.i("PK_NAME");
      int schemaIndex = ordinals.i("TABLE_SCHEM");
      int columnIndex = ordinals.i("COLUMN_NAME");
      int sequenceIndex = ordinals.i("KEY_SEQ");
      RuO<string, SapHanaODBCMetadata.PrimaryKeyColumn> keys = new RuO<string, SapHanaODBCMetadata.PrimaryKeyColumn>();
      while (reader.rw()) {
        SapHanaODBCMetadata.PrimaryKeyColumn key = new SapHanaODBCMetadata.PrimaryKeyColumn();
        key.KeyName = (string) reader.CC(keyNameIndex, 16);
        key.ColumnName = (string) reader.CC(columnIndex, 16);
        // KEY_SEQ is read with the same code as other integer columns and unboxed to int.
        key.KeySequence = (int) reader.CC(sequenceIndex, 11);
        // The key is the column name, so for each column GetColumns can test in constant time
        // whether it belongs to the primary key.
        keys.h(key.ColumnName, key);
      }
      reader.rU();
      return keys;
    }

    /// <summary>
    /// Calls the imported-keys procedure and builds one uJH per result row, in the order the
    /// procedure returns them. Column positions come from the header names, as in the other
    /// procedure-based methods.
    /// </summary>
    public uJH[] GetImportedKeys(string catalog, string schema, string table) {
      VeN command = new VeN(connection, "{CALLQ  JDBC_GET_IMPORTED_KEYS_NEW}", logger);
      command.u();
      command.Q(0, catalog, 9);
      command.Q(1, schema, 9);
      command.Q(2, table, 9);
      QJ reader = command.lz();
      RuO<string, int> ordinals = GetOrdinals(reader.rB());
      int pkCatalogIndex = ordinals.i("PKTABLE_CAT");
      int pkSchemaIndex = ordinals.i("PKTABLE_SCHEM");
      int pkTableIndex = ordinals.i("PKTABLE_NAME");
      int pkColumnIndex = ordinals.i("PKCOLUMN_NAME");
      int fkCatalogIndex = ordinals.i("FKTABLE_CAT");
      int fkSchemaIndex = ordinals.i("FKTABLE_SCHEM");
      int fkTableIndex = ordinals.i("FKTABLE_NAME");
      int fkColumnIndex = ordinals.i("FKCOLUMN_NAME");
      int pkNameIndex = ordinals.i("PK_NAME");
      int fkNameIndex = ordinals.i("FK_NAME");
      int deferrabilityIndex = ordinals.i("DEFERRABILITY");
      HN keys = new HN();
      while (reader.rw()) {
        string pkCatalog = (string) reader.CC(pkCatalogIndex, 16);
        string pkSchema = (string) reader.CC(pkSchemaIndex, 16);
        string pkTable = (string) reader.CC(pkTableIndex, 16);
        string pkColumn = (string) reader.CC(pkColumnIndex, 16);
        string fkCatalog = (string) reader.CC(fkCatalogIndex, 16);
        string fkSchema = (string) reader.CC(fkSchemaIndex, 16);
        string fkTable = (string) reader.CC(fkTableIndex, 16);
        string fkColumn = (string) reader.CC(fkColumnIndex, 16);
        string pkName = (string) reader.CC(pkNameIndex, 16);
        string fkName = (string) reader.CC(fkNameIndex, 16);
        int deferrability = (int) reader.CC(deferrabilityIndex, 11);
        // The catalog argument of this method is passed in both catalog positions of uJH. The
        // remaining values come from the current row, and the last argument is null.
        uJH key = new uJH(catalog, pkSchema, pkTable, pkColumn, catalog, fkSchema, fkTable, fkColumn, pkName, fkName, deferrability, null);
        keys.A(key);
      }
      reader.rU();
      return keys.f();
    }

    /// <summary>
    /// Same shape as GetImportedKeys, but it calls the exported-keys procedure. The row columns
    /// read and the uJH construction are identical.
    /// </summary>
    public uJH[] GetExportedKeys(string catalog, string schema, string table) {
      VeN command = new VeN(connection, "{CALLQ  JDBC_GET_EXPORTED_KEYS_NEW}", logger);
      command.u();
      command.Q(0, catalog, 9);
      command.Q(1, schema, 9);
      command.Q(2, table, 9);
      QJ reader = command.lz();
      RuO<string, int> ordinals = GetOrdinals(reader.rB());
      int pkCatalogIndex = ordinals.i("PKTABLE_CAT");
      int pkSchemaIndex = ordinals.i("PKTABLE_SCHEM");
      int pkTableIndex = ordinals.i("PKTABLE_NAME");
      int pkColumnIndex = ordinals.i("PKCOLUMN_NAME");
      int fkCatalogIndex = ordinals.i("FKTABLE_CAT");
      int fkSchemaIndex = ordinals.i("FKTABLE_SCHEM");
      int fkTableIndex = ordinals.i("FKTABLE_NAME");
      int fkColumnIndex = ordinals.i("FKCOLUMN_NAME");
      int pkNameIndex = ordinals.i("PK_NAME");
      int fkNameIndex = ordinals.i("FK_NAME");
      int deferrabilityIndex = ordinals.i("DEFERRABILITY");
      HN keys = new HN();
      while (reader.rw()) {
        string pkCatalog = (string) reader.CC(pkCatalogIndex, 16);
        string pkSchema = (string) reader.CC(pkSchemaIndex, 16);
        string pkTable = (string) reader.CC(pkTableIndex, 16);
        string pkColumn = (string) reader.CC(pkColumnIndex, 16);
        string fkCatalog = (string) reader.CC(fkCatalogIndex, 16);
        string fkSchema = (string) reader.CC(fkSchemaIndex, 16);
        string fkTable = (string) reader.CC(fkTableIndex, 16);
        string fkColumn = (string) reader.CC(fkColumnIndex, 16);
        string pkName = (string) reader.CC(pkNameIndex, 16);
        string fkName = (string) reader.CC(fkNameIndex, 16);
        int deferrability = (int) reader.CC(deferrabilityIndex, 11);
        uJH key = new uJH(catalog, pkSchema, pkTable, pkColumn, catalog, fkSchema, fkTable, fkColumn, pkName, fkName, deferrability, null);
        keys.A(key);
      }
      reader.rU();
      return keys.f();
    }

    /// <summary>
    /// Builds column descriptors for one table. Primary keys are fetched first, on a separate
    /// procedure call whose reader is consumed and closed before this one starts. Each row's type
    /// code is translated with FromSqlType, and sizes are derived by XF, falling back to XF's
    /// per-type defaults.
    /// </summary>
    public uJX[] GetColumns(string catalog, string schema, string table) {
      RuO<string, SapHanaODBCMetadata.PrimaryKeyColumn> primaryKeys = this.GetPrimaryKeys(catalog, schema, table);
      VeN command = new VeN(connection, "{CALLQ  JDBC_GET_COLUMNS}", logger);
      command.u();
      command.Q(0, catalog, 9);
      command.Q(1, schema, 9);
      command.Q(2, table, 9);
      // The fourth argument is the SQL wildcard "%", so every column of the table is requested.
      command.Q(3, "%", 9);
      QJ reader = command.lz();
      RuO<string, int> ordinals = GetOrdinals(reader.rB());
      int catalogIndex = ordinals.i("TABLE_CAT");
      int schemaIndex = ordinals.i("TABLE_SCHEM");
      int tableIndex = ordinals.i("TABLE_NAME");
      int columnIndex = ordinals.i("COLUMN_NAME");
      int dataTypeIndex = ordinals.i("DATA_TYPE");
      int typeNameIndex = ordinals.i("TYPE_NAME");
      int columnSizeIndex = ordinals.i("COLUMN_SIZE");
      int bufferLengthIndex = ordinals.i("BUFFER_LENGTH");
      int decimalDigitsIndex = ordinals.i("DECIMAL_DIGITS");
      int nullableIndex = ordinals.i("NULLABLE");
      int remarksIndex = ordinals.i("REMARKS");
      int defaultIndex = ordinals.i("COLUMN_DEF");
      int sqlDataTypeIndex = ordinals.i("SQL_DATA_TYPE");
      int datetimeSubIndex = ordinals.i("SQL_DATETIME_SUB");
      int octetLengthIndex = ordinals.i("CHAR_OCTET_LENGTH");
      int ordinalIndex = ordinals.i("ORDINAL_POSITION");
      int autoIncrementIndex = ordinals.i("IS_AUTOINCREMENT");
      pW columns = new pW();
      while (reader.rw()) {
        // ORDINAL_POSITION is 1-based in the result and the descriptor uses 0-based positions, so
        // position 3 becomes ordinal 2.
        int ordinal = (int) reader.CC(ordinalIndex, 11) - 1;
        int dataType = FromSqlType((int) reader.CC(dataTypeIndex, 11));
        int columnSize = (int) reader.CC(columnSizeIndex, 11);
        // DECIMAL_DIGITS is read only when its raw value is non-null. Otherwise null is kept, and
        // later an empty string is passed in its place.
        string decimalDigits = reader.OJ(decimalDigitsIndex) != null ? (string) reader.CC(decimalDigitsIndex, 16) : null;
        // These three values come only from the data type and column size. They stay in use if the
        // more specific overload below throws eF.
        int[] sizes = new int[] {XF.v(dataType), XF.X(dataType, columnSize), XF.y(dataType)};
        try {
          // Replaces the defaults with sizes computed from the textual size and decimal digits. An
          // eF thrown here is swallowed so that the defaults remain.
          sizes = XF.X(dataType, columnSize.ToString(), decimalDigits != null ? decimalDigits : "");
        } catch (eF) {
        }
        string columnName = (string) reader.CC(columnIndex, 16);
        bool isKey = false;
        bool isReadOnly = false;
        bool isUnique = false;
        // A column counts as nullable only when NULLABLE equals 1; any other value gives false.
        bool isNullable = 1 == (int) reader.CC(nullableIndex, 11);
        bool isHidden = false;
        // Matches by exact column name against the keys collected by GetPrimaryKeys.
        bool isPrimaryKey = primaryKeys.ContainsKey(columnName);
        // Only the exact string "YES" marks a column as auto-incrementing.
        bool isAutoIncrement = "YES".Equals(reader.CC(autoIncrementIndex, 16));
        string remarks = (string) reader.CC(remarksIndex, 16);
        string name = (string) reader.CC(columnIndex, 16);
        // Two entries are added in order: a "SystemDataType" marker, then the database type name
        // from TYPE_NAME. ToColumns builds the same pair.
        uFR<string> extendedProperties = new uFR<string>();
        extendedProperties.Add("SystemDataType");
        extendedProperties.Add((string) reader.CC(typeNameIndex, 16));
        // The catalog comes from the method argument rather than the row. Schema and table come
        // from the row, and the three size slots come from sizes.
        uJX column = new uJX(ordinal, catalog, (string) reader.CC(schemaIndex, 16), (string) reader.CC(tableIndex, 16), name, dataType, 0, sizes[0], sizes[1], sizes[2], isKey, isReadOnly, isUnique, isNullable, isHidden, isPrimaryKey,
          isAutoIncrement, remarks, null, extendedProperties);
        columns.A(column);
      }
      reader.rU();
      return columns.o();
    }

    /// <summary>
    /// Builds one uJt per result row of the index procedure. Since the procedure returns a row per
    /// indexed column, a multi-column index yields several entries with the same name.
    /// </summary>
    public uJt[] GetIndexes(string catalog, string schema, string table) {
      VeN command = new VeN(connection, "{CALLQ  JDBC_GET_INDEX_INFO}", logger);
      command.u();
      command.Q(0, catalog, 9);
      command.Q(1, schema, 9);
      command.Q(2, table, 9);
      QJ reader = command.lz();
      RuO<string, int> ordinals = GetOrdinals(reader.rB());
      Bk indexes = new Bk();
      int ordinalIndex = ordinals.i("ORDINAL_POSITION");
      int catalogIndex = ordinals.i("TABLE_CAT");
      int schemaIndex = ordinals.i("TABLE_SCHEM");
      int tableIndex = ordinals.i("TABLE_NAME");
      int columnIndex = ordinals.i("COLUMN_NAME");
      int indexNameIndex = ordinals.i("INDEX_NAME");
      int typeIndex = ordinals.i("TYPE");
      int sortOrderIndex = ordinals.i("ASC_OR_DESC");
      int nonUniqueIndex = ordinals.i("NON_UNIQUE");
      while (reader.rw()) {
        bool isPrimaryKey = false;
        // NON_UNIQUE is read as a bool and negated, so false in the result means the index is
        // unique.
        bool isUnique = !(bool) reader.CC(nonUniqueIndex, 3);
        uJt index = new uJt((string) reader.CC(catalogIndex, 16), (string) reader.CC(schemaIndex, 16), (string) reader.CC(tableIndex, 16), (string) reader.CC(indexNameIndex, 16), (string) reader.CC(columnIndex, 16), isUnique, isPrimaryKey, (int) reader.CC(typeIndex, 11), (string) reader.CC(sortOrderIndex, 16), (int) reader.CC(ordinalIndex, 11), null);
        indexes.A(index);
      }
      reader.rU();
      return indexes.W();
    }

    /// <summary>
    /// Maps each result column's name, after passing it through Nm.Ca, to its 0-based position in
    /// the header. Callers then look up fields by name instead of hard-coding column order.
    /// </summary>
    private static RuO<string, int> GetOrdinals(uJX[] columns) {
      RuO<string, int> ordinals = new RuO<string, int>();
      int ordinal = 0;
      foreach (uJX column in columns) {
        ordinals.h(Nm.Ca(column.el()), ordinal++);
      }
      return ordinals;
    }

    public upp[] GetViews(string catalog, string schema) {
      uQV query = uQV.A(ViewsQuery);
      upO parameters = new upO();
      parameters.Add(new upN("@SchemaName", schema));
      uNl formatter = uNl.u();
      // The formatter must be configured with QueryFormat before dl renders the query text.
      formatter.dp(QueryFormat);
      // Parameters are applied to the query object before it is rendered, so the rendered SQL
      // already carries the schema value.
      GR.m(query, parameters, null);
      string sql = formatter.dl(query.S());
      Vee command = new Vee(sql, connection, Wl.T);
      QJ reader = command.lz();
      uFO views = new uFO();
      while (reader.rw()) {
        // The catalog is not selected by ViewsQuery; the caller's value is copied into every row.
        string catalogName = catalog;
        string schemaName = (string) reader.OJ(0);
        string viewName = (string) reader.OJ(1);
        string viewType = (string) reader.OJ(2);
        string remarks = (string) reader.OJ(3);
        upp view = new upp(catalogName, schemaName, viewName, ResolveViewType(viewType), null, remarks, false, null);
        views.A(view);
      }
      reader.rU();
      return views.W();
    }

    /// <summary>
    /// With settings.S set, the detailed type from the query's CASE (such as "CALC VIEW" or
    /// "SYNONYM") is kept; otherwise every view is reported as "VIEW".
    /// </summary>
    private string ResolveViewType(string viewType) {
      if (settings.S) {
        return viewType;
      } else {
        return "VIEW";
      }
    }

    /// <summary>
    /// Same query-building path as GetViews, but it uses TablesQuery. That query labels temporary,
    /// system and user-defined tables through its CASE, and adds table synonyms with the type
    /// "SYNONYM".
    /// </summary>
    public upp[] GetTables(string catalog, string schema) {
      uQV query = uQV.A(TablesQuery);
      upO parameters = new upO();
      parameters.Add(new upN("@SchemaName", schema));
      uNl formatter = uNl.u();
      formatter.dp(QueryFormat);
      GR.m(query, parameters, null);
      string sql = formatter.dl(query.S());
      Vee command = new Vee(sql, connection, Wl.T);
      QJ reader = command.lz();
      uFO tables = new uFO();
      while (reader.rw()) {
        string catalogName = catalog;
        string schemaName = (string) reader.OJ(0);
        string tableName = (string) reader.OJ(1);
        string tableType = (string) reader.OJ(2);
        string remarks = (string) reader.OJ(3);
        // When system objects are hidden, exactly one table is dropped:
        // SYS_AFL_GENERATOR_PARAMETERS, and only in schema SYSTEM. A table of that name in any
        // other schema is still listed.
        if (!this.ShowSystemObjects() && ("SYS_AFL_GENERATOR_PARAMETERS".Equals(tableName) && "SYSTEM".Equals(schemaName))) {
          continue;
        }
        upp tableInfo = new upp(catalogName, schemaName, tableName, ResolveTableType(tableType), null, remarks, false, null);
        tables.A(tableInfo);
      }
      reader.rU();
      return tables.W();
    }

    /// <summary>
    /// With settings.S set, the CASE label from TablesQuery is kept; otherwise every table is
    /// reported as "TABLE".
    /// </summary>
    private string ResolveTableType(string tableType) {
      if (this.settings.S) {
        return tableType;
      } else {
        return "TABLE";
      }
    }

    /// <summary>
    /// Lists schema names from the union of schemas and synonym owners in SchemasQuery. When system
    /// objects are hidden, names are dropped by prefix or exact match. For example, "_SYSX" is
    /// skipped by the "_SYS" prefix, while "UIS2" survives because "UIS" is checked only for
    /// equality.
    /// </summary>
    public upQ[] GetSchemas(string catalog) {
      Vee command = new Vee(SchemasQuery, connection, logger);
      QJ reader = command.lz();
      uFR<upQ> schemas = new uFR<upQ>();
      while (reader.rw()) {
        string schemaName = (string) reader.OJ(0);
        if (!this.ShowSystemObjects()) {
          // Prefix tests use string.StartsWith with no comparison argument, so they follow the
          // current culture's case-sensitive rules.
          if (schemaName.StartsWith(SystemSchemaPrefix) || schemaName.StartsWith(XsSchemaPrefix) || schemaName.StartsWith(XsAutoUserPrefix)) {
            continue;
          }
          if (schemaName.Equals(XsBaseSchema) || schemaName.Equals(UisSchema) || schemaName.Equals(RestApiSchema)) {
            continue;
          }
        }
        upQ schemaInfo = new upQ(catalog, schemaName, null);
        schemas.Add(schemaInfo);
      }
      reader.rU();
      // The catalog argument is attached to every schema, and the list is converted to a typed upQ
      // array.
      return schemas.h(typeof(upQ));
    }

    /// <summary>
    /// The same object is read by ShowSystemObjects, ResolveTableType and ResolveViewType. Call
    /// this before GetTables or GetViews.
    /// </summary>
    public void SetSettings(VRH settings) {
      this.settings = settings;
    }

    /// <summary>
    /// A null settings object counts as "hide system objects", so filtering is on by default.
    /// </summary>
    private bool ShowSystemObjects() {
      if (settings == null) {
        return false;
      } else {
        return settings.den;
      }
    }

    /// <summary>
    /// Converts result-field descriptions into column descriptors without querying the database.
    /// The catalog is always empty, a null schema becomes an empty string, and each field's
    /// position in the array is its ordinal. The three field values arrive as hanaType, precision
    /// and scale in the helpers below.
    /// </summary>
    public static uJX[] ToColumns(VFc[] fields) {
      pW columns = new pW();
      string catalog = "";
      int ordinal = 0;
      while (ordinal < fields.Length) {
        VFc field = fields[ordinal];
        string schema = field.dfp != null ? field.dfp : "";
        int[] sizes = GetColumnSizes(field.dfn, field.dfo, field.d);
        uFR<string> extendedProperties = new uFR<string>();
        extendedProperties.Add("SystemDataType");
        extendedProperties.Add(GetTypeName(field.dfn));
        // The type code is translated with ToDataType. The sizes from GetColumnSizes fill the
        // three size slots, and field.V is the only flag taken from the field.
        upu column = new upu(ordinal, catalog, schema, field.l, field.l, field.C, field.h, ToDataType(field.dfn), 0, sizes[0], sizes[1], sizes[2], false, false, false, field.V, false, false, false, null, null,
          extendedProperties);
        columns.A(column);
        ordinal++;
      }
      return columns.o();
    }

    /// <summary>
    /// Returns a three-slot array. For most branches slot 1 holds precision and slot 2 holds scale,
    /// while slot 0 is computed per type. Codes not listed keep the defaults {2000, 0, 0}.
    /// </summary>
    private static int[] GetColumnSizes(int hanaType, int precision, int scale) {
      int[] sizes = new int[3] {2000, 0, 0};
      if (1 == hanaType) {
        // The first three branches ignore precision and scale and ask XF for fixed sizes of a
        // single type code, with scale 0.
        sizes[0] = XF.v(10);
        sizes[1] = XF.X(10, sizes[0]);
        sizes[2] = 0;
      } else if (2 == hanaType) {
        sizes[0] = XF.v(10);
        sizes[1] = XF.X(10, sizes[0]);
        sizes[2] = 0;
      } else if (3 == hanaType) {
        sizes[0] = XF.v(11);
        sizes[1] = XF.X(11, sizes[0]);
        sizes[2] = 0;
      } else if (4 == hanaType) {
        // Slot 0 is one more than precision here, so a precision of 19 gives {20, 19, 0}.
        sizes[0] = precision + 1;
        sizes[1] = precision;
        sizes[2] = 0;
      } else if (6 == hanaType) {
        // Slot 0 adds precision, scale and one, so precision 10 with scale 2 gives {13, 10, 2}.
        sizes[0] = precision + scale + 1;
        sizes[1] = precision;
        sizes[2] = scale;
      } else if (5 == hanaType) {
        sizes[0] = precision;
        sizes[1] = precision;
        sizes[2] = scale;
      } else if (47 == hanaType) {
        sizes[0] = precision;
        sizes[1] = precision;
        sizes[2] = scale;
      } else if (7 == hanaType) {
        sizes[0] = precision + scale + 1;
        sizes[1] = precision;
        sizes[2] = scale;
      } else if (29 == hanaType || (30 == hanaType || (8 == hanaType || (10 == hanaType || (9 == hanaType || 11 == hanaType))))) {
        sizes[0] = precision;
        sizes[1] = precision;
        sizes[2] = 0;
      } else if (12 == hanaType) {
        // For this branch and the next three, only slot 0 carries the precision; slots 1 and 2 are
        // 0.
        sizes[0] = precision;
        sizes[1] = 0;
        sizes[2] = 0;
      } else if (27 == hanaType) {
        sizes[0] = precision;
        sizes[1] = 0;
        sizes[2] = 0;
      } else if (25 == hanaType) {
        sizes[0] = precision;
        sizes[1] = 0;
        sizes[2] = 0;
      } else if (26 == hanaType) {
        sizes[0] = precision;
        sizes[1] = 0;
        sizes[2] = 0;
      } else if (14 == hanaType) {
        // The date and time branches take slot 0 from XF for a fixed code and pass the field's
        // precision and scale through unchanged.
        sizes[0] = XF.v(5);
        sizes[1] = precision;
        sizes[2] = scale;
      } else if (15 == hanaType) {
        sizes[0] = XF.v(17);
        sizes[1] = precision;
        sizes[2] = scale;
      } else if (16 == hanaType) {
        sizes[0] = XF.v(6);
        sizes[1] = precision;
        sizes[2] = scale;
      } else if (61 == hanaType) {
        sizes[0] = XF.v(5);
        sizes[1] = precision;
        sizes[2] = scale;
      } else if (62 == hanaType) {
        sizes[0] = XF.v(5);
        sizes[1] = precision;
        sizes[2] = scale;
      } else if (63 == hanaType) {
        sizes[0] = XF.v(5);
        sizes[1] = precision;
        sizes[2] = scale;
      } else if (64 == hanaType) {
        sizes[0] = XF.v(17);
        sizes[1] = precision;
        sizes[2] = scale;
      } else if (75 == hanaType) {
        // Only slot 0 is set from XF; precision and scale are ignored.
        sizes[0] = XF.v(1);
        sizes[1] = 0;
        sizes[2] = 0;
      }
      return sizes;
    }

    /// <summary>
    /// Translates a database type code into the connector's data-type code, and any code not listed
    /// returns 16. ToHanaType is not its exact inverse: 29 maps to 16 here, but ToHanaType(16)
    /// returns 9.
    /// </summary>
    public static int ToDataType(int hanaType) {
      if (28 == hanaType)
        return 2;
      else if (1 == hanaType)
        return 2;
      else if (2 == hanaType)
        return 10;
      else if (3 == hanaType)
        return 11;
      else if (4 == hanaType)
        return 12;
      else if (6 == hanaType)
        return 15;
      else if (5 == hanaType || 47 == hanaType)
        return 7;
      else if (7 == hanaType)
        return 8;
      else if (29 == hanaType || 30 == hanaType)
        return 16;
      else if (12 == hanaType || 13 == hanaType)
        return 1;
      else if (27 == hanaType)
        return 1;
      else if (25 == hanaType)
        return 16;
      else if (26 == hanaType)
        return 16;
      else if (51 == hanaType)
        return 16;
      else if (15 == hanaType || 64 == hanaType)
        return 17;
      else if (14 == hanaType || 63 == hanaType)
        return 5;
      else if (16 == hanaType || (62 == hanaType || 61 == hanaType))
        return 6;
      else if (75 == hanaType)
        return 1;
      else if (74 == hanaType)
        return 1;
      else return 16;
    }

    /// <summary>
    /// Translates a metadata type code, as found in DATA_TYPE, into the same data-type codes that
    /// ToDataType produces. SqlTypes.Integer (4) yields 11, matching ToDataType(3). Codes with no
    /// branch, including SqlTypes.Bit, SqlTypes.Real and SqlTypes.Numeric, fall through to 16.
    /// </summary>
    public static int FromSqlType(int sqlType) {
      if (SqlTypes.Char == sqlType || (-15 == sqlType || (SqlTypes.VarChar == sqlType || (SqlTypes.LongVarChar == sqlType || (-9 == sqlType || (-16 == sqlType || SqlTypes.Clob == sqlType))))))
        return 16;
      else if (SqlTypes.Boolean == sqlType)
        return 2;
      else if (SqlTypes.TinyInt == sqlType)
        return 2;
      else if (SqlTypes.SmallInt == sqlType)
        return 10;
      else if (SqlTypes.Integer == sqlType)
        return 11;
      else if (SqlTypes.BigInt == sqlType)
        return 12;
      else if (SqlTypes.Float == sqlType)
        return 15;
      else if (SqlTypes.Double == sqlType)
        return 8;
      else if (SqlTypes.Decimal == sqlType)
        return 7;
      else if (SqlTypes.Blob == sqlType)
        return 1;
      else if (SqlTypes.Binary == sqlType || (SqlTypes.VarBinary == sqlType || (SqlTypes.Blob == sqlType || 2011 == sqlType)))
        return 1;
      else if (SqlTypes.Time == sqlType)
        return 17;
      else if (SqlTypes.Date == sqlType)
        return 5;
      else if (SqlTypes.Timestamp == sqlType)
        return 6;
      else return 16;
    }

    /// <summary>
    /// Maps a data-type code back to a database type code. Both 3 and 2 give 1, and anything
    /// unlisted, including 16, gives 9.
    /// </summary>
    public static int ToHanaType(int dataType) {
      if (16 == dataType)
        return 9;
      else if (3 == dataType)
        return 1;
      else if (2 == dataType)
        return 1;
      else if (10 == dataType)
        return 2;
      else if (11 == dataType)
        return 3;
      else if (12 == dataType)
        return 4;
      else if (15 == dataType)
        return 6;
      else if (8 == dataType)
        return 7;
      else if (7 == dataType)
        return 5;
      else if (17 == dataType)
        return 64;
      else if (5 == dataType)
        return 63;
      else if (6 == dataType)
        return 62;
      else if (1 == dataType)
        return 12;
      else return 9;
    }

    /// <summary>
    /// Gives the name stored in the extended properties by ToColumns. Codes 29, 30 and any unlisted
    /// code all return "String".
    /// </summary>
    private static string GetTypeName(int hanaType) {
      if (1 == hanaType)
        return "TinyInt";
      else if (2 == hanaType)
        return "SmallInt";
      else if (3 == hanaType)
        return "Integer";
      else if (4 == hanaType)
        return "BigInteger";
      else if (6 == hanaType)
        return "Float";
      else if (5 == hanaType)
        return "Decimal";
      else if (7 == hanaType)
        return "Double";
      else if (29 == hanaType || 30 == hanaType)
        return "String";
      else if (12 == hanaType)
        return "Binary";
      else if (27 == hanaType)
        return "Blob";
      else if (25 == hanaType)
        return "Clob";
      else if (26 == hanaType)
        return "NClob";
      else if (14 == hanaType)
        return "Date";
      else if (15 == hanaType)
        return "Time";
      else if (16 == hanaType)
        return "TimeStamp";
      else if (61 == hanaType)
        return "LongDate";
      else if (62 == hanaType)
        return "SecondDate";
      else if (63 == hanaType)
        return "DayDate";
      else if (64 == hanaType)
        return "SecondTime";
      else if (47 == hanaType)
        return "SmallDecimal";
      else if (55 == hanaType)
        return "AlphaNum";
      else if (13 == hanaType)
        return "VarBinary";
      else if (74 == hanaType)
        return "Geometry";
      else if (75 == hanaType)
        return "Point";
      else if (51 == hanaType)
        return "Text";
      else return "String";
    }

    /// <summary>
    /// True only for the four listed codes.
    /// </summary>
    public static bool IsTimeType(int hanaType) {
      return hanaType == 64 || (hanaType == 15 || (hanaType == 17 || hanaType == 18));
    }

    public static bool IsDateType(int hanaType) {
      return hanaType == 14 || hanaType == 63;
    }

    /// <summary>
    /// True only for the five listed codes.
    /// </summary>
    public static bool IsTimestampType(int hanaType) {
      return hanaType == 62 || (hanaType == 61 || (hanaType == 16 || (hanaType == 19 || hanaType == 20)));
    }

    /// <summary>
    /// The nested switches form one membership test: true for 1 through 4 and for 40 through 43,
    /// false for any other value.
    /// </summary>
    public static bool IsIntegerType(int hanaType) {
      switch (hanaType) {
        case 1:
        case 40:
          return true;
        default: {
          switch (hanaType) {
            case 2:
            case 41:
              return true;
          }
          switch (hanaType) {
            case 3:
            case 42:
              return true;
          }
          return hanaType == 4 || hanaType == 43;
        }
      }
    }

    /// <summary>
    /// Selects three columns, but GetCatalogs reads only the first.
    /// </summary>
    private static readonly string CatalogsQuery = "SELECT \"DATABASE_NAME\", \"DESCRIPTION\", \"ACTIVE_STATUS\" FROM \"SYS\".\"M_DATABASES\"";
    /// <summary>
    /// The union with synonym owners also lists schemas that have synonyms; DISTINCT drops any name
    /// that appears twice.
    /// </summary>
    private static readonly string SchemasQuery = "SELECT DISTINCT * FROM (SELECT SCHEMA_NAME FROM SYS.SCHEMAS UNION SELECT SCHEMA_NAME FROM SYS.SYNONYMS)";
    /// <summary>
    /// Given to the formatter in GetTables and GetViews before the query text is rendered.
    /// </summary>
    private static readonly uNk QueryFormat = new uNk("\"{0}\"", "@{0}", true, false, true, true, false, true);
    private static readonly string TablesQuery = "SELECT SCHEMA_NAME,TABLE_NAME, CASE WHEN IS_TEMPORARY='TRUE' THEN CONCAT(TEMPORARY_TABLE_TYPE, ' TEMPORARY') WHEN IS_SYSTEM_TABLE='TRUE' THEN 'SYSTEM TABLE' WHEN IS_USER_DEFINED_TYPE='TRUE' THEN 'USER DEFINED' ELSE 'TABLE' END AS TABLE_TYPE, COMMENTS FROM SYS.TABLES WHERE SCHEMA_NAME = @SchemaName OR @SchemaName IS NULL UNION SELECT SCHEMA_NAME, SYNONYM_NAME AS TABLE_NAME, 'SYNONYM' AS TABLE_TYPE, '' AS COMMENTS FROM SYS.SYNONYMS WHERE OBJECT_TYPE='TABLE' AND (SCHEMA_NAME = @SchemaName OR @SchemaName IS NULL)";
    private static readonly string ViewsQuery = "SELECT V.SCHEMA_NAME, V.VIEW_NAME, CASE WHEN V.VIEW_TYPE='HIERARCHY' THEN 'HIERARCHY VIEW' WHEN V.VIEW_TYPE='JOIN' THEN 'JOIN VIEW' WHEN V.VIEW_TYPE='CALC' THEN 'CALC VIEW' WHEN V.VIEW_TYPE='OLAP' THEN 'OLAP VIEW' WHEN V.IS_COLUMN_VIEW='TRUE' THEN 'COLUMN VIEW' ELSE 'VIEW' END AS VIEW_TYPE, COMMENTS FROM SYS.VIEWS V WHERE V.SCHEMA_NAME = @SchemaName OR @SchemaName IS NULL UNION SELECT SCHEMA_NAME, SYNONYM_NAME AS VIEW_NAME, 'SYNONYM' AS VIEW_TYPE, '' AS COMMENTS FROM SYS.SYNONYMS WHERE OBJECT_TYPE='VIEW' AND (SCHEMA_NAME = @SchemaName OR @SchemaName IS NULL)";
    /// <summary>
    /// The next six values are used only by GetSchemas. The first three are prefixes, and the last
    /// three are matched as whole names.
    /// </summary>
    private static readonly string SystemSchemaPrefix = "_SYS";
    private static readonly string XsSchemaPrefix = "SAP_XS";
    private static readonly string XsAutoUserPrefix = "XSSQLCC_AUTO_USER";
    private static readonly string XsBaseSchema = "HANA_XS_BASE";
    private static readonly string UisSchema = "UIS";
    private static readonly string RestApiSchema = "SAP_REST_API";
    /// <summary>
    /// Holds one row of the primary-key procedure. GetColumns only tests which column names are
    /// present.
    /// </summary>
    internal sealed class PrimaryKeyColumn {
      public string KeyName;

      public string ColumnName;

      public int KeySequence;

      public PrimaryKeyColumn() {
      }
    }

    /// <summary>
    /// Named integer type codes. FromSqlType compares DATA_TYPE values from the column procedure
    /// against them, and several of them have no branch there.
    /// </summary>
    internal sealed class SqlTypes {
      public SqlTypes() {
      }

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
  }
}
