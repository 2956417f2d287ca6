/*
 * Maps type names from schema and catalog data to integer type codes, then works out each column's
 * size, precision and scale and builds column and procedure-parameter metadata from them. Type
 * text goes through MapDataType and GetBinaryFormat, then through a details step
 * (TypeInfoHelper.GetColumnDetails or the local GetColumnDetails), which returns [size, precision,
 * scale], and finally into a metadata constructor. It also parses the pseudo-columns option,
 * recognises driver sys tables, and decides where a table's schema comes from: a per-table .rsd
 * file, sys_tablecolumns.rsd or sys_data.rsd. It builds primary and foreign key names, shortening
 * and hashing them once they reach 128 characters. The class keeps no per-connection state; it
 * reads the global Options.Current, and sqlTypeNames is filled lazily on first use.
 */
using System;

namespace EvdeFen.ODBCm.Redshift {
  # region Misc. Helpers

  /// <summary>
  /// Every member is static. The only internal state is the lazily built sqlTypeNames array plus
  /// the public static fields below.
  /// </summary>
  internal class GenericHelper {
    /// <summary>
    /// Integer type codes that MapDataType produces and MapSqlType and GetColumnDetails consume.
    /// -99 marks an explicitly unspecified type, and 13 is what a null type name maps to.
    /// </summary>
    private const int TypeNotSpecified = -99;
    private const int TypeBinary = 1;
    private const int TypeTinyInt = 2;
    private const int TypeBoolean = 3;
    private const int TypeDate = 5;
    private const int TypeDateTime = 6;
    private const int TypeDecimal = 7;
    private const int TypeDouble = 8;
    private const int TypeGuid = 9;
    private const int TypeSmallInt = 10;
    private const int TypeInt = 11;
    private const int TypeLong = 12;
    private const int TypeUnknown = 13;
    private const int TypeFloat = 15;
    private const int TypeString = 16;
    private const int TypeTime = 17;

    /// <summary>
    /// Encodings returned by GetBinaryFormat. 0 means the name is not an encoded binary name, which
    /// MapDataType tests for with "&gt; 0".
    /// </summary>
    private const int BinaryFormatNone = 0;
    private const int BinaryFormatBase64 = 1;
    private const int BinaryFormatRaw = 2;
    private const int BinaryFormatStream = 3;

    /// <summary>
    /// Direction codes chosen by BuildProcedureParameter from the direction text. A null or
    /// unrecognised direction stays 0.
    /// </summary>
    private const int DirectionUnknown = 0;
    private const int DirectionInput = 1;
    private const int DirectionInputOutput = 2;
    private const int DirectionOutput = 4;
    private const int DirectionResultColumn = 6;

    /// <summary>
    /// Tick count (100 ns units since 0001-01-01) of midnight on 1970-01-01, computed once when the
    /// class is initialised.
    /// </summary>
    public static long UnixEpoch = DateTime.Parse("1970-01-01").Ticks;
    /// <summary>
    /// Shared zero-length array, so callers can return "no entries" without allocating.
    /// </summary>
    public static TableEntry[] EmptyEntries = new TableEntry[0];
    /// <summary>
    /// ParsePseudoColumns turns this array into the separator string ";" that splits table entries.
    /// </summary>
    public static char[] PseudoColumnSeparators = new char[] { ';' };

    /// <summary>
    /// Null until InitSqlTypeNames runs. It holds the plain type names that IsSqlDataType accepts.
    /// </summary>
    private static string[] sqlTypeNames;

    /// <summary>
    /// Shorter overload. It passes isHidden false and null references and extended properties, so
    /// the string size cap in the full overload applies only when isKey is true.
    /// </summary>
    public static TableColumnMetadata BuildTableColumn(
      string catalog, string schema, string table,
      string columnName, string columnSize, int ordinalPosition, string dataType, bool isKey, bool isReadOnly, string nullable,
      string description, string precision, string scale,
      bool isUnique, string autoIncrement, bool isCaseSensitive) {

      TableColumnMetadata column = BuildTableColumn(
        catalog, schema, table,
        columnName, columnSize, ordinalPosition, dataType, isKey, isReadOnly, nullable,
        description, precision, scale,
        isUnique, autoIncrement, isCaseSensitive, false, null, null);
      return column;
    }

    /// <summary>
    /// Builds a TableColumnMetadata instance.
    /// </summary>
    public static TableColumnMetadata BuildTableColumn(
        string catalog, string schema, string table,
        string columnName, string columnSize, int ordinalPosition, string dataType, bool isKey, bool isReadOnly, string nullable,
        string description, string precision, string scale,
        bool isUnique, string autoIncrement, bool isCaseSensitive,
        bool isHidden, string references, PropertyTable extendedProperties) {

      // GetBinaryFormat reads the raw type text, so "binary:raw" keeps its encoding even though
      // MapDataType folds it into TypeBinary. The details array is read by position as size,
      // precision, scale.
      int intDataType = MapDataType(dataType);
      int binaryFormat = GetBinaryFormat(dataType);
      int[] columnDetails = TypeInfoHelper.GetColumnDetails(intDataType, columnSize, scale);
      int size = columnDetails[0];
      int columnPrecision = columnDetails[1];
      int columnScale = columnDetails[2];
      // A column that references another table is capped like a key column below.
      bool hasReferences = !Utility.IsNullOrEmpty(references);

      // key and reference columns of string type are limited in size
      if ((isKey || hasReferences) && intDataType == TypeString) {
        // String key or reference columns are capped in size. If the MaxKeyColumnSize option is
        // positive, size becomes min(option, size): for example option 100 and size 4000 give 100,
        // and precision is left as computed. Otherwise the cap is 255 and precision is pulled down
        // with it: size 4000 and precision 4000 become 255 and 255.
        int maxKeyColumnSize = Options.Current.GetInt(OptionKey.MaxKeyColumnSize);
        if (maxKeyColumnSize > 0) {
          size = Math.Min(maxKeyColumnSize, size);
        } else {
          size = Math.Min(255, size);
          if (columnPrecision > size) {
            columnPrecision = size;
          }
        }
      }

      // With no nullable text, key columns are treated as non-nullable and all other columns as
      // nullable. Otherwise the text is converted by Converter.ToBoolean.
      bool isNullable = nullable != null ? Converter.ToBoolean(nullable) : !isKey;
      bool isAutoIncrement;
      // With no auto-increment text, the flag is inferred as "key and read-only". Otherwise the
      // text is parsed, falling back to false.
      if (autoIncrement != null) {
        isAutoIncrement = Utility.ParseBool(autoIncrement, false);
      } else {
        isAutoIncrement = isKey && isReadOnly;
      }

      // The table name is passed as both table and base table, and the column name as both column
      // and base column, so GetColumnKey gives the same key whichever pair it reads.
      TableColumnMetadata column = new TableColumnMetadata(ordinalPosition, catalog, schema, table, table, columnName, columnName,
        intDataType, binaryFormat, size, columnPrecision, columnScale,
        isUnique, isAutoIncrement, isCaseSensitive, isNullable, isReadOnly, isKey, isHidden,
        description, references, extendedProperties);
      return column;
    }

    /// <summary>
    /// Key built from this column's names, in the same "[table][column]" form as the overload
    /// below.
    /// </summary>
    public static string GetColumnKey(TableColumnMetadata column) {
      string key = GetColumnKey(column.GetTableName(), column.GetBaseTableName(), column.GetColumnName(), column.GetBaseColumnName());
      return key;
    }

    public static string GetColumnKey(string table, string baseTable, string column, string baseColumn) {
      // Base names win whenever they are non-empty. For example, table "Orders", base table "",
      // column "Id" and base column "OrderId" give "[Orders][OrderId]".
      string tableName = Utility.IsNullOrEmpty(baseTable) ? table : baseTable;
      string columnName = Utility.IsNullOrEmpty(baseColumn) ? column : baseColumn;
      string key = Utility.Format("[{0}][{1}]", new string[] { tableName, columnName });
      return key;
    }

    /// <summary>
    /// Builds the metadata of a stored procedure parameter.
    /// </summary>
    public static ProcedureParameterMetadata BuildProcedureParameter(string catalog, string schema, string procedure, string parameterName,
      string direction, bool isNullable, bool isRequired, string dataType, string columnSize, string scale, string description,
      int ordinal, ItemList<string> extendedProperties) {
      // Direction text is matched case-insensitively: "in" or "Input" give 1, "OUT" or "OUTPUT"
      // give 4, "INOUT" gives 2 and "RESULT_COLUMN" gives 6. Any other value, or null, stays 0
      // (unknown).
      int directionCode = DirectionUnknown;
      if (direction != null) {
        if (StringHelper.EqualsIgnoreCase(direction, "IN") || StringHelper.EqualsIgnoreCase(direction, "INPUT")) {
          directionCode = DirectionInput;
        } else if (StringHelper.EqualsIgnoreCase(direction, "OUT") || StringHelper.EqualsIgnoreCase(direction, "OUTPUT")) {
          directionCode = DirectionOutput;
        } else if (StringHelper.EqualsIgnoreCase(direction, "INOUT")) {
          directionCode = DirectionInputOutput;
        } else if (StringHelper.EqualsIgnoreCase(direction, "RESULT_COLUMN")) {
          directionCode = DirectionResultColumn;
        } else {
          directionCode = DirectionUnknown;
        }
      }
      // A missing type becomes "string". A null type would otherwise map to TypeUnknown (13) in
      // MapDataType.
      if (Utility.IsNullOrEmpty(dataType)) {
        dataType = "string";
      }
      int intDataType = MapDataType(dataType);
      int[] columnDetails = TypeInfoHelper.GetColumnDetails(intDataType, columnSize, scale);
      int size = columnDetails[0];
      int precision = columnDetails[1];
      int scaleValue = columnDetails[2];
      // For example, catalog "C", schema "S", procedure "P" and parameter "id" give
      // "[C][S][P][@id]". Null parts concatenate as empty text.
      string fullName = "[" + catalog + "][" + schema + "][" + procedure + "][@" + parameterName + "]";
      // The SQL type name is derived from the mapped code by TypeInfoHelper, not from the original
      // type text.
      return new ProcedureParameterMetadata(ordinal, fullName, catalog, schema, procedure, parameterName, directionCode,
        intDataType, size, precision, scaleValue, isNullable, isRequired, TypeInfoHelper.GetSqlTypeName(intDataType),
        description, extendedProperties);
    }

    /// <summary>
    /// Returns the encoding of binary types such as "binary:raw".
    /// </summary>
    public static int GetBinaryFormat(string dataType) {
      // dataType must not be null, because its Length is read before any check.
      int length = dataType.Length;
      int format;
      // The name must be longer than six characters and, per Utility.RegionMatches, start with
      // "binary". The bare name "binary" therefore gives BinaryFormatNone here; MapDataType
      // handles it by name instead.
      if (length > 6 && Utility.RegionMatches("binary", 0, dataType, 0, 6)) {
        format = BinaryFormatBase64;
        // The substring starts at index 7, which skips the separator at index 6. So "binary:raw"
        // gives "RAW" and Raw, and "binary:stream" gives Stream. An unrecognised suffix such as
        // "binary:hex", or a seven-character name such as "binaryX", stays Base64.
        if (length > 7) {
          string encoding = StringHelper.Substring(dataType, 7).ToUpper();
          if (encoding.Equals("RAW")) {
            format = BinaryFormatRaw;
          } else if (encoding.Equals("STREAM")) {
            format = BinaryFormatStream;
          } else if (encoding.Equals("BASE64")) {
            format = BinaryFormatBase64;
          }
        }
      } else {
        format = BinaryFormatNone;
      }
      return format;
    }

    /// <summary>
    /// Returns TypeUnknown (13) for null. Every non-null name maps to some code, with TypeString as
    /// the fallback.
    /// </summary>
    public static int MapDataType(string dataType) {
      int intDataType;
      if (dataType == null) {
        intDataType = TypeUnknown;
      } else {
        // "xs:" is stripped and the case kept, while "System." is stripped and the rest
        // lower-cased. For example, "System.Int32" becomes "int32" and maps to TypeInt. Only one
        // prefix is removed.
        if (dataType.StartsWith("xs:")) {
          dataType = StringHelper.Substring(dataType, 3);
        } else if (dataType.StartsWith("System.")) {
          dataType = StringHelper.Substring(dataType, 7).ToLower();
        }

        // All comparisons ignore case, and several aliases share a code: "timestamp" maps like
        // "datetime", and "real" like "float".
        if (StringHelper.EqualsIgnoreCase(dataType, "string") || StringHelper.EqualsIgnoreCase(dataType, "longvarchar")) {
          intDataType = TypeString;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "int") || StringHelper.EqualsIgnoreCase(dataType, "integer") || StringHelper.EqualsIgnoreCase(dataType, "int32")) {
          intDataType = TypeInt;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "long") || StringHelper.EqualsIgnoreCase(dataType, "int64") || StringHelper.EqualsIgnoreCase(dataType, "bigint")) {
          intDataType = TypeLong;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "short") || StringHelper.EqualsIgnoreCase(dataType, "int16") || StringHelper.EqualsIgnoreCase(dataType, "smallint")) {
          intDataType = TypeSmallInt;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "tinyint")) {
          intDataType = TypeTinyInt;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "bool") || StringHelper.EqualsIgnoreCase(dataType, "boolean")) {
          intDataType = TypeBoolean;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "float") || StringHelper.EqualsIgnoreCase(dataType, "real")) {
          intDataType = TypeFloat;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "double")) {
          intDataType = TypeDouble;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "decimal") || StringHelper.EqualsIgnoreCase(dataType, "numeric")) {
          intDataType = TypeDecimal;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "datetime") || StringHelper.EqualsIgnoreCase(dataType, "timestamp")) {
          intDataType = TypeDateTime;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "date")) {
          intDataType = TypeDate;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "time") || StringHelper.EqualsIgnoreCase(dataType, "timespan")) {
          intDataType = TypeTime;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "binary")) {
          intDataType = TypeBinary;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "varbinary")) {
          intDataType = TypeBinary;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "longvarbinary")) {
          intDataType = TypeBinary;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "uuid")) {
          intDataType = TypeGuid;
        } else if (StringHelper.EqualsIgnoreCase(dataType, "DATA_TYPE_NOT_SPECIFIED")) {
          intDataType = TypeNotSpecified;
        } else if (GetBinaryFormat(dataType) > 0) {
          intDataType = TypeBinary;
        } else {
          // string is the default data type
          intDataType = TypeString;
        }
      }
      return intDataType;
    }

    /// <summary>
    /// Gives one canonical name per code. For example, MapDataType("integer") is 11, which maps
    /// back to "int". The binary encoding is lost, and TypeUnknown (13) and TypeNotSpecified (-99)
    /// both come back as "string".
    /// </summary>
    public static string MapSqlType(int sqlType) {
      switch (sqlType) {
        case TypeString:
          return "string";
        case TypeInt:
          return "int";
        case TypeLong:
          return "long";
        case TypeSmallInt:
          return "short";
        case TypeTinyInt:
          return "tinyint";
        case TypeBoolean:
          return "bool";
        case TypeFloat:
          return "float";
        case TypeDouble:
          return "double";
        case TypeDecimal:
          return "decimal";
        case TypeDateTime:
          return "datetime";
        case TypeDate:
          return "date";
        case TypeTime:
          return "time";
        case TypeBinary:
          return "binary";
        case TypeGuid:
          return "uuid";
        default:
          // string is the default data type
          return "string";
      }
    }

    /// <summary>
    /// Accepts only the plain names in sqlTypeNames, compared without case. Prefixed or encoded
    /// names such as "xs:int" or "binary:raw" return false, even though MapDataType maps them.
    /// </summary>
    public static bool IsSqlDataType(string inputType) {
      if (Utility.IsNullOrEmpty(inputType)) {
        return false;
      }
      // The list must be built before the loop reads it.
      InitSqlTypeNames();
      foreach (string typeName in sqlTypeNames) {
        if (Utility.EqualsIgnoreCase(typeName, inputType)) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Builds the name list on the first call only, and later calls reuse it.
    /// </summary>
    private static void InitSqlTypeNames() {
      if (sqlTypeNames == null) {
        sqlTypeNames = new string[] {
          "string", "tinyint", "int", "integer", "int32",
          "long", "int64", "bigint", "short", "int16", "bool", "boolean", "float", "real", "double", "decimal", "numeric",
          "datetime", "timestamp", "date", "time", "timespan", "binary", "varbinary", "longvarbinary", "uuid"
        };
      }
    }

    /// <summary>
    /// Decimal (7) and double (8) default to scale 6. Every other code, float included, gets 0.
    /// </summary>
    public static int GetDefaultScale(int dataType) {
      if (dataType == TypeDecimal || dataType == TypeDouble) {
        return 6;
      }
      return 0;
    }

    /// <summary>
    /// Strips the #Cache, #Deleted or #Temp suffix from a table name.
    /// </summary>
    public static string GetTableBase(string table) {
      // Only the first matching check applies, and it drops as many trailing characters as its
      // suffix has. For "Orders#Cache", six characters go and "Orders" is left, assuming
      // TableNames.IsCached accepts it.
      if (TableNames.IsCached(table)) {
        return StringHelper.Substring(table, 0, table.Length - "#Cache".Length);
      }
      if (TableNames.IsDeleted(table)) {
        return StringHelper.Substring(table, 0, table.Length - "#Deleted".Length);
      }
      if (TableNames.IsTemp(table)) {
        return StringHelper.Substring(table, 0, table.Length - "#Temp".Length);
      }
      return table;
    }

    /// <summary>
    /// Returns the pseudo columns configured for the given table.
    /// </summary>
    public static ItemList<PseudoColumn> GetPseudoColumns(string value, string table) {
      // The option text is parsed again on every call. Entries keep the table if its name matches
      // case-insensitively or if the entry's table is "*", which marks an entry for all tables.
      ItemList<PseudoColumn> allPseudoColumns = ParsePseudoColumns(value);
      ItemList<PseudoColumn> tablePseudoColumns = new ItemList<PseudoColumn>();
      foreach (PseudoColumn pseudoColumn in allPseudoColumns) {
        if (Utility.EqualsIgnoreCase(table, pseudoColumn.Table) || pseudoColumn.Table.Equals("*")) {
          tablePseudoColumns.Add(pseudoColumn);
        }
      }
      return tablePseudoColumns;
    }

    /// <summary>
    /// Parses the "table=column,column;table=column" pseudo columns option.
    /// </summary>
    public static ItemList<PseudoColumn> ParsePseudoColumns(string value) {
      // A null or empty option yields an empty list, not an error.
      ItemList<PseudoColumn> pseudoColumns = new ItemList<PseudoColumn>();
      if (Utility.IsNullOrEmpty(value)) {
        return pseudoColumns;
      }
      // Entries are split on ";", and the flag passed to Utility.SplitList controls how Utility
      // treats the parts.
      string[] entries = Utility.SplitList(value, true, new string(PseudoColumnSeparators));
      foreach (string entry in entries) {
        // Each entry must split on "=" into exactly two parts. Otherwise a
        // ConnectionStringException is raised that quotes the whole option value, so an entry such
        // as "Orders" with no "=" fails.
        string[] pair = StringHelper.Split(entry, "=");
        if (pair.Length != 2) {
          throw Errors.Create("ConnectionStringException",
            "Invalid value for Pseudo Columns connection option [{0}]. Expected 'name=value' pairs.", new object[] { value });
        }
        if (pair[0].Equals("*")) {
          PseudoColumn allColumns = new PseudoColumn();
          allColumns.Name = "*";
          allColumns.Kind = PseudoColumnKind.All;
          allColumns.Table = "*";
          pseudoColumns.Add(allColumns);
          return pseudoColumns;
        }
        string[] columnNames = Utility.Split(pair[1], ',');
        foreach (string columnName in columnNames) {
          PseudoColumnKind kind;
          // "*" marks all columns, and any hyphen marks an exclusion. All hyphens are then removed
          // from the name, so "-Id" becomes "Id" and "Order-Id" becomes "OrderId", both Excluded.
          if (columnName.Equals("*")) {
            kind = PseudoColumnKind.All;
          } else if (columnName.Contains("-")) {
            kind = PseudoColumnKind.Excluded;
          } else {
            kind = PseudoColumnKind.Included;
          }
          PseudoColumn pseudoColumn = new PseudoColumn();
          pseudoColumn.Name = columnName.IndexOf('-') > -1 ? columnName.Replace("-", "") : columnName;
          pseudoColumn.Kind = kind;
          pseudoColumn.Table = pair[0];
          pseudoColumns.Add(pseudoColumn);
        }
      }
      return pseudoColumns;
    }

    /// <summary>
    /// Determines where the schema of the given table comes from.
    /// </summary>
    public static SchemaSource GetSchemaSource(string folder, DriverConnection connection, string table) {
      // Deleted tables always read their schema from data, before any file lookup.
      if (table != null && table.Length > 0 && TableNames.IsDeleted(table)) {
        return SchemaSource.Data;
      }
      string tableColumnsFile = "sys_tablecolumns.rsd";
      // The path is computed even when the folder is empty, but it is only checked for a file when
      // the folder is non-empty.
      string tableColumnsPath = Utility.CombinePath(folder, tableColumnsFile);
      if (table != null && table.Length > 0) {
        string tableFile = table + ".rsd";
        string tablePath = "";
        // If the per-table path cannot be built, the exception is swallowed and tablePath stays
        // "", so only the connection's resources are checked for the table file.
        try {
          tablePath = Utility.CombinePath(folder, tableFile);
        } catch (Exception) { }
        // A table-specific .rsd file, on disk or as a resource, takes priority over the shared
        // sys_tablecolumns.rsd and sys_data.rsd.
        if ((tablePath.Length > 0 && Utility.FileExists(tablePath)) || connection.HasResource(tableFile)) {
          return SchemaSource.Schema;
        }
      }
      // The decision order is sys_tablecolumns.rsd (Columns), then sys_data.rsd (Data), then
      // Schema. Without a folder, sys_tablecolumns.rsd is looked for only among the resources.
      if (!Utility.IsNullOrEmpty(folder)) {
        if (Utility.FileExists(tableColumnsPath) || connection.HasResource(tableColumnsFile)) {
          return SchemaSource.Columns;
        } else if (HasSysData(folder, connection)) {
          return SchemaSource.Data;
        } else {
          return SchemaSource.Schema;
        }
      } else {
        if (connection.HasResource(tableColumnsFile)) {
          return SchemaSource.Columns;
        } else if (HasSysData(folder, connection)) {
          return SchemaSource.Data;
        } else {
          return SchemaSource.Schema;
        }
      }
    }

    public static bool HasSysData(string folder, DriverConnection connection) {
      string sysDataFile = "sys_data.rsd";
      // The disk path is only consulted when a folder is set. Otherwise only the connection's
      // resources decide.
      string sysDataPath = Utility.CombinePath(folder, sysDataFile);
      if (!Utility.IsNullOrEmpty(folder)) {
        if (Utility.FileExists(sysDataPath)) {
          return true;
        }
      }
      return connection.HasResource(sysDataFile);
    }

    public static bool IsPseudoColumn(ItemList<PseudoColumn> pseudoColumns, string column) {
      foreach (PseudoColumn pseudoColumn in pseudoColumns) {
        if ((Utility.EqualsIgnoreCase(pseudoColumn.Name, column) && pseudoColumn.Kind != PseudoColumnKind.Excluded) || pseudoColumn.Kind == PseudoColumnKind.All) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns whether the specified table is one of the driver sys tables or not.
    /// </summary>
    public static bool IsSysTable(string table) {
      // Names not starting with "sys_" are rejected at once. The rest match either by prefix,
      // ignoring case, so "sys_querystats_x" is a sys table, or through Utility.MatchesName for
      // the exact names below.
      if (!Utility.StartsWith(table, "sys_", true)) {
        return false;
      }
      return Utility.StartsWith(table, "sys_catalogs", true) ||
             Utility.StartsWith(table, "sys_schemas", true) ||
             Utility.StartsWith(table, "sys_tables", true) ||
             Utility.StartsWith(table, "sys_tablecolumns", true) ||
             Utility.StartsWith(table, "sys_procedures", true) ||
             Utility.StartsWith(table, "sys_procedureparameters", true) ||
             Utility.StartsWith(table, "sys_keycolumns", true) ||
             Utility.MatchesName(table, "sys_primarykeys") ||
             Utility.MatchesName(table, "sys_foreignkeys") ||
             Utility.MatchesName(table, "sys_connection_props") ||
             Utility.MatchesName(table, "sys_connection_properties") ||
             Utility.MatchesName(table, "sys_sqlinfo") ||
             Utility.StartsWith(table, "sys_querystats", true) ||
             Utility.StartsWith(table, "sys_syncstatus", true) ||
             Utility.MatchesName(table, "sys_options") ||
             Utility.MatchesName(table, "sys_identity") ||
             Utility.MatchesName(table, "sys_indexes") ||
             Utility.MatchesName(table, "sys_schema_files") ||
             Utility.MatchesName(table, "sys_connection_hierarchy") ||
             Utility.StartsWith(table, "sys_call", true) ||
             Utility.StartsWith(table, "sys_sps", true) ||
             Utility.StartsWith(table, "sys_spparams", true) ||
             Utility.StartsWith(table, "sys_data", true) ||
             Utility.StartsWith(table, "sys_transaction", true) ||
             Utility.StartsWith(table, "sys_connect", true) ||
             Utility.MatchesName(table, "sys_disconnect") ||
             Utility.MatchesName(table, "sys_information") ||
             Utility.StartsWith(table, "sys_tableTypes", true) ||
             Utility.StartsWith(table, "sys_resultset_close", true) ||
             Utility.MatchesName(table, "sys_extensionColumns") ||
             Utility.MatchesName(table, "sys_installtriallicense") ||
             Utility.MatchesName(table, "sys_activatelicense");
    }

    public static bool IsKnownSysTable(string table) {
      // Unlike IsSysTable, this needs exact case-insensitive equality and has no licence names.
      // For example, "sys_data_2" is a sys table but not a known one.
      bool isSysTable = Utility.EqualsIgnoreCase("sys_catalogs", table) ||
         Utility.EqualsIgnoreCase("sys_schemas", table) ||
         Utility.EqualsIgnoreCase("sys_tables", table) ||
         Utility.EqualsIgnoreCase("sys_tablecolumns", table) ||
         Utility.EqualsIgnoreCase("sys_procedures", table) ||
         Utility.EqualsIgnoreCase("sys_procedureparameters", table) ||
         Utility.EqualsIgnoreCase("sys_keycolumns", table) ||
         Utility.EqualsIgnoreCase("sys_primarykeys", table) ||
         Utility.EqualsIgnoreCase("sys_foreignkeys", table) ||
         Utility.EqualsIgnoreCase("sys_connection_props", table) ||
         Utility.EqualsIgnoreCase("sys_connection_properties", table) ||
         Utility.EqualsIgnoreCase("sys_sqlinfo", table) ||
         Utility.EqualsIgnoreCase("sys_querystats", table) ||
         Utility.EqualsIgnoreCase("sys_syncstatus", table) ||
         Utility.EqualsIgnoreCase("sys_options", table) ||
         Utility.EqualsIgnoreCase("sys_identity", table) ||
         Utility.EqualsIgnoreCase("sys_indexes", table) ||
         Utility.EqualsIgnoreCase("sys_schema_files", table) ||
         Utility.EqualsIgnoreCase("sys_connection_hierarchy", table) ||
         Utility.EqualsIgnoreCase("sys_call", table) ||
         Utility.EqualsIgnoreCase("sys_sps", table) ||
         Utility.EqualsIgnoreCase("sys_spparams", table) ||
         Utility.EqualsIgnoreCase("sys_data", table) ||
         Utility.EqualsIgnoreCase("sys_transaction", table) ||
         Utility.EqualsIgnoreCase("sys_connect", table) ||
         Utility.EqualsIgnoreCase("sys_disconnect", table) ||
         Utility.EqualsIgnoreCase("sys_information", table) ||
         Utility.EqualsIgnoreCase("sys_tableTypes", table) ||
         Utility.EqualsIgnoreCase("sys_resultset_close", table) ||
         Utility.EqualsIgnoreCase("sys_extensionColumns", table);
      return isSysTable;
    }

    /// <summary>
    /// Computes size, precision and scale of a column, applying the configured defaults and limits.
    /// </summary>
    public static int[] GetColumnDetails(PropertySet properties, int dataType, string columnSize, string precisionValue, string scaleValue, bool isKey) {
      // A null value means "no configured override". These values come from the typed column
      // defaults of ConnectionSettings, or else are read from the property set by name.
      int? defaultColumnSize, booleanColumnSize, dateTimeColumnSize, timeColumnSize, dateColumnSize,
        defaultDecimalPrecision, defaultDecimalScale, defaultTimestampScale, maxPrecision, maxKeyColumnSize;
      if (properties is ConnectionSettings) {
        ConnectionSettings settings = (ConnectionSettings)properties;
        defaultColumnSize = settings.GetColumnDefaults().DefaultColumnSize;
        booleanColumnSize = settings.GetColumnDefaults().BooleanColumnSize;
        dateTimeColumnSize = settings.GetColumnDefaults().DateTimeColumnSize;
        dateColumnSize = settings.GetColumnDefaults().DateColumnSize;
        timeColumnSize = settings.GetColumnDefaults().TimeColumnSize;
        defaultDecimalPrecision = settings.GetColumnDefaults().DefaultDecimalPrecision;
        defaultDecimalScale = settings.GetColumnDefaults().DefaultDecimalScale;
        defaultTimestampScale = settings.GetColumnDefaults().DefaultTimestampScale;
        maxPrecision = settings.GetColumnDefaults().MaxPrecision;
        maxKeyColumnSize = settings.GetColumnDefaults().MaxKeyColumnSize;
      } else {
        // A missing or empty property gives null, which leaves the type's own defaults in force.
        defaultColumnSize = GetIntProperty(properties, "defaultcolumnsize");
        booleanColumnSize = GetIntProperty(properties, "booleancolumnsize");
        dateTimeColumnSize = GetIntProperty(properties, "datetimecolumnsize");
        dateColumnSize = GetIntProperty(properties, "datecolumnsize");
        timeColumnSize = GetIntProperty(properties, "timecolumnsize");
        defaultDecimalPrecision = GetIntProperty(properties, "defaultdecimalprecision");
        defaultDecimalScale = GetIntProperty(properties, "defaultdecimalscale");
        defaultTimestampScale = GetIntProperty(properties, "defaulttimestampscale");
        maxPrecision = GetIntProperty(properties, "maxprecision");
        maxKeyColumnSize = GetIntProperty(properties, "MaxKeyColumnSize");
      }

      // -1 marks a value that is not yet known. A columnSize that does not parse also leaves size
      // at -1.
      int size = -1;
      int precision = -1;
      int scale = -1;

      if (!Utility.IsNullOrEmpty(columnSize)) {
        try { size = int.Parse(columnSize); } catch (Exception) { }
      }
      switch (dataType) {
        case TypeString: {
          // A missing or non-positive string size takes the configured default column size, if one
          // is set.
          if (size <= 0) {
            if (defaultColumnSize.HasValue) {
              size = defaultColumnSize.Value;
            }
          }
          scale = TypeInfoHelper.AdjustScale(dataType, scale);
          size = TypeInfoHelper.AdjustSize(dataType, size, scale);
          precision = TypeInfoHelper.GetPrecision(dataType, size);
          // Key string columns are capped by the configured MaxKeyColumnSize, or else by the
          // global option with a default of 255. For example, size 4000 with nothing configured
          // becomes 255. Precision is brought down to that size by the final check at the end.
          if (isKey) {
            int maxSize;
            if (maxKeyColumnSize.HasValue) {
              maxSize = maxKeyColumnSize.Value;
            } else {
              maxSize = Options.Current.GetInt(OptionKey.MaxKeyColumnSize, 255);
            }
            size = Math.Min(maxSize, size);
          }
          break;
        }
        case TypeBoolean: {
          // A configured boolean size replaces any size given for the column.
          if (booleanColumnSize.HasValue) {
            size = booleanColumnSize.Value;
          }
          scale = TypeInfoHelper.AdjustScale(dataType, scale);
          size = TypeInfoHelper.AdjustSize(dataType, size, scale);
          precision = TypeInfoHelper.GetPrecision(dataType, size);
          break;
        }
        case TypeTinyInt:
        case TypeSmallInt:
        case TypeInt:
        case TypeLong: {
          // Integer types ignore the given precision and scale text. All three values come from
          // TypeInfoHelper.
          scale = TypeInfoHelper.AdjustScale(dataType, scale);
          size = TypeInfoHelper.AdjustSize(dataType, size, scale);
          precision = TypeInfoHelper.GetPrecision(dataType, size);
          break;
        }
        case TypeDecimal:
        case TypeDouble:
        case TypeFloat: {
          // For decimals, a configured default precision sets precision and, when no size was
          // given, size as well. Explicit precision and scale text then override it.
          if (dataType == TypeDecimal) {
            if (defaultDecimalPrecision.HasValue) {
              precision = defaultDecimalPrecision.Value;
              if (size <= 0) {
                size = defaultDecimalPrecision.Value;
              }
            }
          }
          if (!Utility.IsNullOrEmpty(precisionValue)) {
            try { precision = int.Parse(precisionValue); } catch (Exception) { }
          }
          if (!Utility.IsNullOrEmpty(scaleValue)) {
            try { scale = int.Parse(scaleValue); } catch (Exception) { }
          }
          // The default decimal scale is used only when no scale text parsed, that is when scale
          // is still negative.
          if (dataType == TypeDecimal) {
            if (scale < 0) {
              if (defaultDecimalScale.HasValue) {
                scale = defaultDecimalScale.Value;
              }
            }
          }
          scale = TypeInfoHelper.AdjustScale(dataType, scale);
          size = TypeInfoHelper.AdjustSize(dataType, size, scale);
          // Precision is derived from size only when neither a default nor explicit text supplied
          // it.
          if (precision < 0) {
            precision = TypeInfoHelper.GetPrecision(dataType, size);
          }
          // Precision above the configured maximum clamps size and precision together. For
          // example, precision 50 with a maximum of 38 sets both to 38.
          if (maxPrecision.HasValue) {
            if (precision > maxPrecision.Value) {
              size = precision = maxPrecision.Value;
            }
          }
          // A scale wider than the size is cut to one less than the size. For example, size 5 and
          // scale 8 give scale 4.
          if (scale > size) {
            scale = size - 1;
          }
          break;
        }
        case TypeDate:
        case TypeDateTime:
        case TypeTime: {
          // A configured size for time, datetime or date replaces the given columnSize. Each
          // branch applies only to its own type code.
          if (timeColumnSize.HasValue && dataType == TypeTime) {
            size = timeColumnSize.Value;
          } else if (dateTimeColumnSize.HasValue && dataType == TypeDateTime) {
            size = dateTimeColumnSize.Value;
          } else if (dateColumnSize.HasValue && dataType == TypeDate) {
            size = dateColumnSize.Value;
          }
          if (!Utility.IsNullOrEmpty(scaleValue)) {
            try { scale = int.Parse(scaleValue); } catch (Exception) { }
          }
          // Datetime and time columns with scale 0 or less take the default timestamp scale, so an
          // explicit "0" with a default of 3 becomes 3. Date columns keep their scale.
          if (dataType == TypeDateTime || dataType == TypeTime) {
            if (scale <= 0) {
              if (defaultTimestampScale.HasValue) {
                scale = defaultTimestampScale.Value;
              }
            }
          }
          scale = TypeInfoHelper.AdjustScale(dataType, scale);
          size = TypeInfoHelper.AdjustSize(dataType, size, scale);
          precision = TypeInfoHelper.GetPrecision(dataType, size);
          if (scale > size) {
            scale = size - 1;
          }
          break;
        }
        case TypeBinary: {
          scale = TypeInfoHelper.AdjustScale(dataType, scale);
          size = TypeInfoHelper.AdjustSize(dataType, size, scale);
          precision = TypeInfoHelper.GetPrecision(dataType, size);
          break;
        }
        default: {
          scale = TypeInfoHelper.AdjustScale(dataType, scale);
          size = TypeInfoHelper.AdjustSize(dataType, size, scale);
          precision = TypeInfoHelper.GetPrecision(dataType, size);
          break;
        }
      }
      // Final normalisation keeps scale within precision and precision within size. For example,
      // size 10, precision 12 and scale 15 become 10, 10 and 10. The array order (size, precision,
      // scale) is what callers index by.
      if (precision > size) {
        precision = size;
      }
      if (scale > precision) {
        scale = precision;
      }

      return new int[] { size, precision, scale };
    }

    /// <summary>
    /// Builds the column metadata from the attributes of the schema items.
    /// </summary>
    public static ColumnList BuildColumns(ItemList<SchemaItem> items, ConnectionSettings settings) {
      // Ordinals count only the items kept, starting at 0, so skipped items leave no gaps.
      int ordinal = 0;
      ColumnList columns = new ColumnList();
      for (int itemIndex = 0; itemIndex < items.Count(); itemIndex++) {
        SchemaItem item = items.Get(itemIndex);
        bool isInput = false;
        // Every item needs an info:type value, because ToUpper is called on it directly.
        string itemType = item.GetValue("info:type").ToUpper();
        // SUMMARY items and any type other than OUTPUT, DATA or INPUT are skipped. INPUT items are
        // kept but flagged as pseudo columns below.
        if (itemType.Equals("SUMMARY")) {
          continue;
        }
        if (!(itemType.Equals("OUTPUT") || itemType.Equals("DATA"))) {
          if (!itemType.Equals("INPUT")) {
            continue;
          }
          isInput = true;
        }
        string name = item.GetValue("info:name");
        string dataType = item.GetValue("info:datatype");
        // A missing or empty type defaults to string, so MapDataType never sees null here.
        if (dataType == null || dataType.Equals("")) {
          dataType = "string";
        }
        string references = item.GetValue("info:references");
        bool hasReferences = !Utility.IsNullOrEmpty(references);
        bool isKey = Utility.ParseBool(item.GetValue("info:iskey"), false);
        bool isReadOnly = Utility.ParseBool(item.GetValue("info:isreadonly"), false);
        // With no info:isnullable value, key columns default to non-nullable and all other columns
        // to nullable.
        bool isNullable = Utility.ParseBool(item.GetValue("info:isnullable"), !isKey);
        string description = item.GetValue("info:description");
        if (description == null || description.Length == 0) {
          // An empty description falls back to the column name.
          description = name;
        }
        int intDataType = MapDataType(dataType);
        // Reference columns are passed as keys, so GetColumnDetails gives them the same string
        // size cap as key columns.
        int[] columnDetails = GetColumnDetails(settings, intDataType, item.GetValue("info:columnsize"),
          item.GetValue("info:precision"), item.GetValue("info:scale"), isKey || hasReferences);
        int size = columnDetails[0];
        int precision = columnDetails[1];
        int scale = columnDetails[2];
        // A name is needed whenever upper-case identifiers are on, because ToUpper is called on
        // it.
        if (settings.UsesUpperCaseIdentifiers()) {
          name = name.ToUpper();
        }

        // Extended properties form a flat list of alternating key and value, with the
        // IsPseudoColumn/true pair first for INPUT items.
        ItemList<string> extendedProperties = new ItemList<string>();
        if (isInput) {
          extendedProperties.Add("IsPseudoColumn");
          extendedProperties.Add("true");
        }
        string[] infoKeys = item.GetKeys("info:*");
        for (int i = 0; i < infoKeys.Length; i++) {
          string value;
          int valueCount = item.GetValueCount(infoKeys[i]);
          // Multi-valued keys are joined with commas. For example, values "a" and "b" give "a,b".
          if (valueCount > 1) {
            TextBuilder builder = new TextBuilder();
            for (int j = 0; j < valueCount; j++) {
              if (builder.Length() > 0) {
                builder.Append(",");
              }
              builder.Append(item.GetValueAt(infoKeys[i], j));
            }
            value = builder.ToString();
          } else {
            value = item.GetValue(infoKeys[i]);
          }
          extendedProperties.Add(infoKeys[i]);
          extendedProperties.Add(value);
        }
        string[] otherKeys = item.GetKeys("other:*");
        // other:* keys are added through GetValue, as single values without joining.
        for (int i = 0; i < otherKeys.Length; i++) {
          extendedProperties.Add(otherKeys[i]);
          extendedProperties.Add(item.GetValue(otherKeys[i]));
        }

        string table = item.GetValue("other:table");
        // A missing table or "*" becomes "", meaning the column is not bound to one table.
        if (Utility.IsNullOrEmpty(table) || Utility.EqualsIgnoreCase("*", table)) {
          table = "";
        }
        // The binary encoding is taken from the raw type text, so "binary:raw" still gives Raw.
        int binaryFormat = GetBinaryFormat(dataType);
        // Auto-increment is inferred from key plus read-only and is never read from the item.
        bool isAutoIncrement = isKey && isReadOnly;
        // Catalog and schema are empty, and the unique, case-sensitive and hidden flags are false.
        // ordinal++ assigns the current value and then advances it.
        columns.Add(new TableColumnMetadata(ordinal++, "", "", table, name, intDataType, binaryFormat, size, precision, scale,
          false, isAutoIncrement, false, isNullable, isReadOnly, isKey, false, description, references, extendedProperties));
      }
      return columns;
    }

    // shortens a name part, keeping its length as suffix
    private static string Shorten(string name, int maxLength) {
      // The name is cut and its original length appended. For example, a 20-character name with
      // maxLength 12 gets suffix "_20" (3 characters), so 9 characters plus "_20" make 12.
      if (name.Length > maxLength) {
        string suffix = "_" + name.Length;
        return StringHelper.Substring(name, 0, maxLength - suffix.Length) + suffix;
      }
      return name;
    }

    private static string HashName(string name) {
      // Each character is folded in with hash * 31 + c, and the short cast wraps the result to 16
      // bits. For example, "AB" gives 0 * 31 + 65 = 65, then 65 * 31 + 66 = 2081. Utility.ToHex
      // formats the final value.
      short hash = 0;
      for (int i = 0; i < name.Length; i++) {
        hash = (short)(hash * 31 + name[i]);
      }
      return Utility.ToHex(hash, 2, true);
    }

    /// <summary>
    /// Uses the column's own catalog, schema, table and column as the referencing side.
    /// </summary>
    public static string GetForeignKeyName(TableColumnMetadata column, string refCatalog, string refSchema, string refTable, string refColumn) {
      string name = GetForeignKeyName(column.GetCatalog(), column.GetSchema(), column.GetTableName(), column.GetColumnName(),
        refCatalog, refSchema, refTable, refColumn);
      return name;
    }

    /// <summary>
    /// Builds a foreign key name, shortened and hashed if it reaches 128 characters.
    /// </summary>
    public static string GetForeignKeyName(string catalog, string schema, string table, string column,
      string refCatalog, string refSchema, string refTable, string refColumn) {
      // The full form is "FK_table_column_REF_refTable_refColumn", with catalog and schema parts
      // inserted when the key-name options are on and the values are non-empty.
      TextBuilder builder = new TextBuilder();
      builder.Append("FK");
      if (Options.Current.GetBool(OptionKey.IncludeCatalogInKeyNames, false) && !Utility.IsNullOrEmpty(catalog)) {
        builder.Append("_").Append(catalog);
      }
      if (Options.Current.GetBool(OptionKey.IncludeSchemaInKeyNames, false) && !Utility.IsNullOrEmpty(schema)) {
        builder.Append("_").Append(schema);
      }
      builder.Append("_").Append(table);
      builder.Append("_").Append(column);
      builder.Append("_REF");
      if (Options.Current.GetBool(OptionKey.IncludeCatalogInKeyNames, false) && !Utility.IsNullOrEmpty(refCatalog)) {
        builder.Append("_").Append(refCatalog);
      }
      if (Options.Current.GetBool(OptionKey.IncludeCatalogInKeyNames, false) && !Utility.IsNullOrEmpty(refSchema)) {
        builder.Append("_").Append(refSchema);
      }
      builder.Append("_").Append(refTable);
      builder.Append("_").Append(refColumn);
      // Names under 128 characters are returned unchanged. Longer ones are rebuilt from parts cut
      // to 12 characters each.
      if (builder.Length() < 128) {
        return builder.ToString();
      }

      TextBuilder shortBuilder = new TextBuilder();
      shortBuilder.Append("FK");
      if (Options.Current.GetBool(OptionKey.IncludeCatalogInKeyNames, false) && !Utility.IsNullOrEmpty(catalog)) {
        shortBuilder.Append("_").Append(Shorten(catalog, 12));
      }
      if (Options.Current.GetBool(OptionKey.IncludeSchemaInKeyNames, false) && !Utility.IsNullOrEmpty(schema)) {
        shortBuilder.Append("_").Append(Shorten(schema, 12));
      }
      shortBuilder.Append("_").Append(Shorten(table, 12));
      shortBuilder.Append("_").Append(Shorten(column, 12));
      shortBuilder.Append("_REF");
      if (Options.Current.GetBool(OptionKey.IncludeCatalogInKeyNames, false) && !Utility.IsNullOrEmpty(refCatalog)) {
        shortBuilder.Append("_").Append(Shorten(refCatalog, 12));
      }
      if (Options.Current.GetBool(OptionKey.IncludeCatalogInKeyNames, false) && !Utility.IsNullOrEmpty(refSchema)) {
        shortBuilder.Append("_").Append(Shorten(refSchema, 12));
      }
      shortBuilder.Append("_").Append(Shorten(refTable, 12));
      shortBuilder.Append("_").Append(Shorten(refColumn, 12));
      // The hash covers the full, unshortened name, so two long names that shorten alike still
      // differ unless their hashes collide.
      shortBuilder.Append("_").Append(HashName(builder.ToString()));
      return shortBuilder.ToString();
    }

    /// <summary>
    /// Builds a primary key name, shortened and hashed if it reaches 128 characters.
    /// </summary>
    public static string GetPrimaryKeyName(string catalog, string schema, string table, string column) {
      // The full form is "PK_table_column", with optional catalog and schema parts inserted under
      // the key-name option.
      TextBuilder builder = new TextBuilder();
      builder.Append("PK");
      if (Options.Current.GetBool(OptionKey.IncludeCatalogInKeyNames, false) && !Utility.IsNullOrEmpty(catalog)) {
        builder.Append("_").Append(catalog);
      }
      if (Options.Current.GetBool(OptionKey.IncludeCatalogInKeyNames, false) && !Utility.IsNullOrEmpty(schema)) {
        builder.Append("_").Append(schema);
      }
      builder.Append("_").Append(table);
      builder.Append("_").Append(column);
      // At 128 characters or more, parts are cut to 27 characters each and a hash of the full name
      // is appended, as for foreign keys.
      if (builder.Length() < 128) {
        return builder.ToString();
      }

      TextBuilder shortBuilder = new TextBuilder();
      shortBuilder.Append("PK");
      if (Options.Current.GetBool(OptionKey.IncludeCatalogInKeyNames, false) && !Utility.IsNullOrEmpty(catalog)) {
        shortBuilder.Append("_").Append(Shorten(catalog, 27));
      }
      if (Options.Current.GetBool(OptionKey.IncludeCatalogInKeyNames, false) && !Utility.IsNullOrEmpty(schema)) {
        shortBuilder.Append("_").Append(Shorten(schema, 27));
      }
      shortBuilder.Append("_").Append(Shorten(table, 27));
      shortBuilder.Append("_").Append(Shorten(column, 27));
      shortBuilder.Append("_").Append(HashName(builder.ToString()));
      return shortBuilder.ToString();
    }

    internal static TableColumnMetadata[] DUMMY_COLUMN(string catalog, string schema, string table) {
      // One read-only string column, "DUMMY", with size 255 at ordinal 0. Because it is not a key
      // and the nullable and auto-increment texts are null, it comes out nullable and not
      // auto-increment.
      TableColumnMetadata[] dummyColumns = new TableColumnMetadata[] {
        BuildTableColumn(catalog, schema, table, "DUMMY", "255", 0, "string", false, true, null, "", "", "", false, null, false)
      };
      return dummyColumns;
    }

    /// <summary>
    /// A sys table requested in a namespace other than the driver's own one does not exist.
    /// </summary>
    internal static bool DoesNotSupportExclusiveSysTables(string catalog, string schema, string table) {
      // Returns true only for an exact known sys table when a non-empty catalog other than
      // "EvdeFen" or a non-empty schema other than "Redshift" is given, compared without case. For
      // example, ("Other", "", "sys_tables") gives true, while ("", "redshift", "SYS_TABLES")
      // gives false.
      if (Utility.StartsWith(table, "sys_", true) && IsKnownSysTable(table)) {
        if ((!Utility.IsNullOrEmpty(catalog) && !Utility.EqualsIgnoreCase(catalog, "EvdeFen")) ||
            (!Utility.IsNullOrEmpty(schema) && !Utility.EqualsIgnoreCase(schema, "Redshift"))) {
          return true;
        }
      }
      return false;
    }

    internal static bool IsDualTable(string catalog, string schema, string table) {
      // Only the table name is compared, without case, so "DUAL" matches whatever catalog and
      // schema are given.
      bool isDual = Utility.EqualsIgnoreCase(table, "dual");
      return isDual;
    }

    private static int? GetIntProperty(PropertySet properties, string name) {
      // Returns null for a missing or empty value, or if parsing throws. A non-empty value goes
      // through Utility.ParseInt with 0 as its fallback.
      string value = properties.GetProperty(name);
      if (!Utility.IsNullOrEmpty(value)) {
        try {
          return new int?(Utility.ParseInt(value, 0));
        } catch (Exception) {
        }
      }
      return null;
    }
  }

  /// <summary>
  /// Filled by ParsePseudoColumns. Table "*" marks an entry for all tables, and Name has had its
  /// hyphens removed, with exclusion carried by Kind instead.
  /// </summary>
  internal class PseudoColumn {
    public string Name;
    public string Table;
    public PseudoColumnKind Kind;
  }

  #endregion
}
