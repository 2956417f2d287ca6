using System;
using System.Collections.Generic;

namespace Archiving
{
  /// <summary>
  /// Builds table, column and parameter metadata and resolves where table definitions come from.
  /// </summary>
  internal class MetadataHelpers
  {
    public static long UnixEpochTicks = 621355968000000000;
    public static ColumnMetadata2[] EmptyItems = new ColumnMetadata2[0];
    /// <summary>
    /// The names are lowercased as they are stored so IsKnownSystemTable can match any casing by
    /// lowercasing its input.
    /// </summary>
    static MetadataHelpers()
    {
      SystemTableNames.Add("sys_catalogs".ToLower());
      SystemTableNames.Add("sys_schemas".ToLower());
      SystemTableNames.Add("sys_tables".ToLower());
      SystemTableNames.Add("sys_tablecolumns".ToLower());
      SystemTableNames.Add("sys_procedures".ToLower());
      SystemTableNames.Add("sys_procedureparameters".ToLower());
      SystemTableNames.Add("sys_functions".ToLower());
      SystemTableNames.Add("sys_functionparameters".ToLower());
      SystemTableNames.Add("sys_keycolumns".ToLower());
      SystemTableNames.Add("sys_primarykeys".ToLower());
      SystemTableNames.Add("sys_foreignkeys".ToLower());
      SystemTableNames.Add("sys_connection_props".ToLower());
      SystemTableNames.Add("sys_connection_properties".ToLower());
      SystemTableNames.Add("sys_sqlinfo".ToLower());
      SystemTableNames.Add("sys_querystats".ToLower());
      SystemTableNames.Add("sys_syncstatus".ToLower());
      SystemTableNames.Add("sys_options".ToLower());
      SystemTableNames.Add("sys_identity".ToLower());
      SystemTableNames.Add("sys_indexes".ToLower());
      SystemTableNames.Add("sys_schema_files".ToLower());
      SystemTableNames.Add("sys_connection_hierarchy".ToLower());
      SystemTableNames.Add("sys_lastresultinfo".ToLower());
      SystemTableNames.Add("sys_querymetrics".ToLower());
      SystemTableNames.Add("sys_call".ToLower());
      SystemTableNames.Add("sys_sps".ToLower());
      SystemTableNames.Add("sys_spparams".ToLower());
      SystemTableNames.Add("sys_data".ToLower());
      SystemTableNames.Add("sys_transaction".ToLower());
      SystemTableNames.Add("sys_connect".ToLower());
      SystemTableNames.Add("sys_disconnect".ToLower());
      SystemTableNames.Add("sys_information".ToLower());
      SystemTableNames.Add("sys_tableTypes".ToLower());
      SystemTableNames.Add("sys_resultset_close".ToLower());
      SystemTableNames.Add("sys_extensionColumns".ToLower());
    }
    public static ColumnDefinition BuildColumn(string catalog, string schema, string table, string columnName,
      string columnSize, int ordinal, string dataType, bool isKey, bool isReadOnly, string nullable,
      string description, string precision, string scale, bool isUnique, string autoIncrement, bool isHidden)
    {
      ColumnDefinition column =
        BuildColumn(catalog, schema, table, columnName, columnSize, ordinal, dataType, isKey, isReadOnly, nullable,
          description, precision, scale, isUnique, autoIncrement, isHidden, false, null, null);
      return column;
    }
    public static ColumnDefinition BuildColumn(string catalog, string schema, string table, string columnName,
      string columnSize, int ordinal, string dataType, bool isKey, bool isReadOnly, string nullable,
      string description, string precision, string scale, bool isUnique, string autoIncrement, bool isHidden,
      bool isComputed, string references, ConnectionSettings attributes)
    {
      int typeCode = GetDataTypeCode(dataType);
      int binaryFormat = GetBinaryFormat(dataType);
      int[] sizes = PrecisionCalculator.ParseSizes(typeCode, columnSize, scale);
      int size = sizes[0];
      int precisionValue = sizes[1];
      int scaleValue = sizes[2];
      bool hasReferences = !StringUtil.IsBlank(references);
      bool isNullable, isAutoIncrement;
      // Key and referencing string columns are capped so they can be indexed: the configured
      // maximum when it is positive, otherwise 255. Only the 255 branch also lowers the precision
      // to the new size.
      if ((isKey || hasReferences) && typeCode == 16)
      {
        int maxKeySize = ConnectorSetup.DefaultSettings.GetInt(ContextKey.MaxKeyColumnSize);
        if (maxKeySize > 0)
        {
          size = Math.Min(maxKeySize, size);
        }
        else
        {
          size = Math.Min(255, size);
          if (precisionValue > size)
          {
            precisionValue = size;
          }
        }
      }
      // When nullability is not given, key columns default to not nullable and other columns to
      // nullable.
      isNullable = nullable != null ? ConfigParser.ParseBool(nullable) : !isKey;
      if (autoIncrement != null)
      {
        isAutoIncrement = StringUtil.ParseBool(autoIncrement, false);
      }
      else
      {
        // Without an explicit auto-increment value, a read-only key column is treated as
        // auto-increment, and non-key columns never are.
        isAutoIncrement = isKey ? isReadOnly : false;
      }
      ColumnDefinition column =
        new ColumnDefinition(ordinal, catalog, schema, table, table, columnName, columnName, typeCode, binaryFormat,
          size, precisionValue, scaleValue, isUnique, isAutoIncrement, isHidden, isNullable, isReadOnly, isKey,
          isComputed, description, references, attributes);
      return column;
    }
    /// <summary>
    /// Generates the run-time namespace of a table.
    /// </summary>
    /// <param name="column">The column whose table is described.</param>
    /// <returns>The complete namespace of a table.</returns>
    public static string GetQualifiedName(ColumnDefinition column)
    {
      string name =
        FormatQualifiedName(column.TableName(), column.DefaultValue(), column.AliasName(), column.DefaultExpression());
      return name;
    }
    /// <summary>
    /// Generates the run-time namespace of a table.
    /// </summary>
    /// <param name="catalog">The table's run-time catalog full path.</param>
    /// <param name="tablePath">The table's run-time full path, used instead of the catalog when set.</param>
    /// <param name="name">The table's run-time name.</param>
    /// <param name="physicalName">The table's physical name, used instead of the name when set.</param>
    /// <returns>The complete namespace of a table.</returns>
    public static string FormatQualifiedName(string catalog, string tablePath, string name,
      string physicalName)
    {
      // A non-blank table path takes the place of the catalog, and a non-blank physical name takes
      // the place of the name, giving "[path][name]".
      string path = StringUtil.IsBlank(tablePath) ? catalog : tablePath;
      string tableName = StringUtil.IsBlank(physicalName) ? name : physicalName;
      string format = "[{0}][{1}]";
      string[] values = new string[2];
      values[0] = path;
      values[1] = tableName;
      return StringUtil.Format(format, values);
    }
    /// <summary>
    /// Generates the run-time description of a procedure parameter.
    /// </summary>
    /// <param name="catalog">The parameter's run-time catalog full path.</param>
    /// <param name="schema">The parameter's run-time schema path.</param>
    /// <param name="procedure">The procedure's name.</param>
    /// <param name="name">The parameter's name.</param>
    /// <param name="direction">The parameter's direction, e.g. IN, OUT, INOUT or RESULT_COLUMN.</param>
    /// <param name="dataType">The parameter's data type.</param>
    /// <param name="columnSize">The parameter's size.</param>
    /// <param name="scale">The parameter's scale.</param>
    /// <param name="description">The parameter's description.</param>
    /// <param name="ordinal">The parameter's ordinal.</param>
    /// <param name="attributes">The parameter's attributes.</param>
    /// <returns>The parameter's information.</returns>
    public static ParameterInfo2 BuildProcedureParameter(string catalog, string schema, string procedure, string name,
      string direction, bool isKey, bool isReadOnly, bool isCaseSensitive, string dataType,
      string columnSize, string scale, string description, int ordinal, ItemList2<string> attributes)
    {
      // Directions are matched ignoring case; unknown or null directions give code 0.
      int directionCode = 0;
      if (direction != null)
      {
        if (StringHelper.EqualsIgnoreCase(direction, "IN") || StringHelper.EqualsIgnoreCase(direction, "INPUT"))
        {
          directionCode = 1;
        }
        else if (StringHelper.EqualsIgnoreCase(direction, "OUT") || StringHelper.EqualsIgnoreCase(direction, "OUTPUT"))
        {
          directionCode = 4;
        }
        else if (StringHelper.EqualsIgnoreCase(direction, "INOUT"))
        {
          directionCode = 2;
        }
        else if (StringHelper.EqualsIgnoreCase(direction, "RESULT_COLUMN"))
        {
          directionCode = 6;
        }
        else
        {
          directionCode = 0;
        }
      }
      if (StringUtil.IsBlank(dataType))
      {
        dataType = "string";
      }
      int typeCode = GetDataTypeCode(dataType);
      int[] sizes = PrecisionCalculator.ParseSizes(typeCode, columnSize, scale);
      int size = sizes[0];
      int precisionValue = sizes[1];
      int scaleValue = sizes[2];
      // The parameter's full name has the form [catalog][schema][procedure][@name].
      string[] parts = new string[9];
      parts[0] = "[";
      parts[1] = catalog;
      parts[2] = "][";
      parts[3] = schema;
      parts[4] = "][";
      parts[5] = procedure;
      parts[6] = "][@";
      parts[7] = name;
      parts[8] = "]";
      ParameterInfo2 parameter =
        new ParameterInfo2(ordinal, string.Concat(parts), catalog, schema, procedure, procedure,
          name, directionCode, typeCode, size, precisionValue, scaleValue, isKey, isReadOnly,
          PrecisionCalculator.IsSigned(typeCode), description, isCaseSensitive, attributes);
      return parameter;
    }
    /// <summary>
    /// Gets the binary format of a data type name.
    /// </summary>
    /// <param name="typeName">The data type name, e.g. binary:raw.</param>
    /// <returns>0 if the type is not binary, otherwise the binary format.</returns>
    public static int GetBinaryFormat(string typeName)
    {
      int length = typeName.Length;
      // Names of six characters or fewer, including "binary" itself, are not given a format here
      // and return 0; GetDataTypeCode maps plain "binary" to code 1 on its own.
      if (length <= 6 || !StringUtil.RegionMatches("binary", 0, typeName, 0, 6))
      {
        return 0;
      }
      // "binary" followed by any suffix other than RAW or STREAM, and "binary" followed by a
      // single character, all fall back to format 1, the same as BASE64.
      if (length > 7)
      {
        // The suffix starts after the separator at index 6, so "binary:raw" yields "RAW".
        string format = StringHelper.Substring(typeName, 7).ToUpper();
        if (format.Equals("RAW"))
        {
          return 2;
        }
        if (format.Equals("STREAM"))
        {
          return 3;
        }
        if (format.Equals("BASE64"))
        {
          return 1;
        }
      }
      return 1;
    }
    /// <summary>
    /// Parses the corresponding API type
    /// </summary>
    /// <param name="typeName">A output data type string</param>
    /// <returns>The corresponding API type</returns>
    public static int GetDataTypeCode(string typeName)
    {
      if (typeName == null)
      {
        // A null type name maps to code 13, which GetTypeName does not list and reports as
        // "string".
        return 13;
      }
      // Only the "System." prefix is lowercased here; the comparisons below ignore case either
      // way.
      if (typeName.StartsWith("xs:"))
      {
        typeName = StringHelper.Substring(typeName, 3);
      }
      else if (typeName.StartsWith("System."))
      {
        typeName = StringHelper.Substring(typeName, 7).ToLower();
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "string") || StringHelper.EqualsIgnoreCase(typeName, "longvarchar"))
      {
        return 16;
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "char"))
      {
        return 23;
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "int") || StringHelper.EqualsIgnoreCase(typeName, "integer") ||
          StringHelper.EqualsIgnoreCase(typeName, "int32"))
      {
        return 11;
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "long") || StringHelper.EqualsIgnoreCase(typeName, "int64") ||
          StringHelper.EqualsIgnoreCase(typeName, "bigint"))
      {
        return 12;
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "short") || StringHelper.EqualsIgnoreCase(typeName, "int16") ||
          StringHelper.EqualsIgnoreCase(typeName, "smallint"))
      {
        return 10;
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "tinyint"))
      {
        return 14;
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "bool") || StringHelper.EqualsIgnoreCase(typeName, "boolean"))
      {
        return 3;
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "float") || StringHelper.EqualsIgnoreCase(typeName, "real"))
      {
        return 15;
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "double"))
      {
        return 8;
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "decimal") || StringHelper.EqualsIgnoreCase(typeName, "numeric"))
      {
        return 7;
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "datetime") || StringHelper.EqualsIgnoreCase(typeName, "timestamp"))
      {
        return 6;
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "date"))
      {
        return 5;
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "time") || StringHelper.EqualsIgnoreCase(typeName, "timespan"))
      {
        return 17;
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "binary") || StringHelper.EqualsIgnoreCase(typeName, "varbinary") ||
          StringHelper.EqualsIgnoreCase(typeName, "longvarbinary"))
      {
        return 1;
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "uuid"))
      {
        return 9;
      }
      if (StringHelper.EqualsIgnoreCase(typeName, "DATA_TYPE_NOT_SPECIFIED"))
      {
        return -99;
      }
      // Unknown names fall back to string (16), except names such as "binary:raw" that carry a
      // binary format.
      return GetBinaryFormat(typeName) > 0 ? 1 : 16;
    }
    /// <summary>
    /// Identifies if a type is an integer type
    /// </summary>
    /// <param name="typeCode">An API data type</param>
    /// <returns>A bool indicates if the specific type is an integer type</returns>
    public static bool IsIntegerTypeCode(int typeCode)
    {
      bool result;
      switch (typeCode)
      {
        case (2):
        case (10):
        case (11):
        case (12):
        case (14):
        case (18):
        case (19):
        case (20):
          result = true;
          break;
        default:
          result = false;
          break;
      }
      return result;
    }
    /// <summary>
    /// Identifies if a type is a float type
    /// </summary>
    /// <param name="typeCode">An API data type</param>
    /// <returns>A bool indicates if the specific type is a float type</returns>
    public static bool IsFloatTypeCode(int typeCode)
    {
      bool result;
      switch (typeCode)
      {
        case (7):
        case (8):
        case (15):
        case (21):
          result = true;
          break;
        default:
          result = false;
          break;
      }
      return result;
    }
    /// <summary>
    /// Parses the API type
    /// </summary>
    /// <param name="typeCode">An API data type</param>
    /// <returns>A system data type</returns>
    public static string GetTypeName(int typeCode)
    {
      string result;
      switch (typeCode)
      {
        case (16):
          result = "string";
          break;
        case (23):
          result = "char";
          break;
        case (11):
          result = "int";
          break;
        case (12):
          result = "long";
          break;
        case (10):
          result = "short";
          break;
        case (14):
          result = "tinyint";
          break;
        case (3):
          result = "bool";
          break;
        case (15):
          result = "float";
          break;
        case (8):
          result = "double";
          break;
        case (7):
          result = "decimal";
          break;
        case (6):
          result = "datetime";
          break;
        case (5):
          result = "date";
          break;
        case (17):
          result = "time";
          break;
        case (1):
          result = "binary";
          break;
        case (9):
          result = "uuid";
          break;
        default:
          result = "string";
          break;
      }
      return result;
    }
    /// <summary>
    /// Identifies if a type name is one of the known built-in type names
    /// </summary>
    /// <param name="typeName">The type to be identified</param>
    /// <returns>A bool indicates if the specified type is a known built-in type</returns>
    public static bool IsKnownTypeName(string typeName)
    {
      if (StringUtil.IsBlank(typeName))
      {
        return false;
      }
      EnsureKnownTypeNames();
      foreach (string knownName in knownTypeNames)
      {
        // This checks whether the known name contains the given text, so parts of a name such as
        // "int" or "bin" also count as known.
        if (StringUtil.ContainsItem(knownName, typeName))
        {
          return true;
        }
      }
      return false;
    }
    private static void EnsureKnownTypeNames()
    {
      // The list is built on first use and not locked; two threads that both find it null each
      // build an equal array, and either result is kept.
      if (knownTypeNames == null)
      {
        string[] names = new string[26];
        names[0] = "string";
        names[1] = "tinyint";
        names[2] = "int";
        names[3] = "integer";
        names[4] = "int32";
        names[5] = "long";
        names[6] = "int64";
        names[7] = "bigint";
        names[8] = "short";
        names[9] = "int16";
        names[10] = "bool";
        names[11] = "boolean";
        names[12] = "float";
        names[13] = "real";
        names[14] = "double";
        names[15] = "decimal";
        names[16] = "numeric";
        names[17] = "datetime";
        names[18] = "timestamp";
        names[19] = "date";
        names[20] = "time";
        names[21] = "timespan";
        names[22] = "binary";
        names[23] = "varbinary";
        names[24] = "longvarbinary";
        names[25] = "uuid";
        knownTypeNames = names;
      }
    }
    /// <summary>
    /// Gets the fractional scale for an API type
    /// </summary>
    /// <param name="typeCode">The API type</param>
    /// <returns>6 for decimal and double types, otherwise 0</returns>
    public static int GetFractionalScale(int typeCode)
    {
      int scale;
      if (typeCode == 7 || typeCode == 8)
      {
        scale = 6;
      }
      else
      {
        scale = 0;
      }
      return scale;
    }
    private static string[] knownTypeNames;
    private static string[] oAuthMethods =
      new string[] { "GetOAuthAccessToken", "GetOAuthAuthorizationUrl", "RefreshOAuthAccessToken" };
    internal static HashSet<string> SystemTableNames =
      new HashSet<string>();
    public static char[] ListSeparators = new char[] { ';' };
    /// <summary>
    /// Unrolls a table name to its original format.
    /// </summary>
    /// <param name="name">The name to be unrolled.</param>
    /// <returns>The unrolled name.</returns>
    public static string StripTableSuffix(string name)
    {
      string result;
      // Only one suffix is removed, checked in the order #Cache, #Deleted, #Temp.
      if (NameValidator.IsCacheTable(name))
      {
        result =
          StringHelper.Substring(name, 0, name.Length - "#Cache".Length);
      }
      else if (NameValidator.IsDeletedTable(name))
      {
        result =
          StringHelper.Substring(name, 0, name.Length - "#Deleted".Length);
      }
      else if (NameValidator.IsTempTable(name))
      {
        result =
          StringHelper.Substring(name, 0, name.Length - "#Temp".Length);
      }
      else
      {
        result = name;
      }
      return result;
    }
    /// <summary>
    /// Obtains where the definition of a table or procedure comes from.
    /// </summary>
    /// <param name="path">The location of the .rsd files</param>
    /// <param name="catalog">The catalog of built-in scripts</param>
    /// <param name="tableName">The table's name if it sits within a separate file.</param>
    /// <returns>The source of the table or procedure definition</returns>
    public static ColumnSourceKind GetColumnSourceKind(string path, ScriptCatalog catalog,
      string tableName)
    {
      // A #Deleted table is always read from the data file, before any per-table script is looked
      // for.
      if (tableName != null && tableName.Length > 0 && NameValidator.IsDeletedTable(tableName))
      {
        return ColumnSourceKind.DataFile;
      }
      string columnsFile = "sys_tablecolumns.rsd";
      string columnsPath = StringUtil.CombinePath(path, columnsFile);
      if (tableName != null && tableName.Length > 0)
      {
        string tableFile = tableName + ".rsd";
        string tablePath = "";
        // If the table name cannot be combined into a path, the path stays empty and only the
        // built-in catalog is checked.
        try
        {
          tablePath = StringUtil.CombinePath(path, tableFile);
        }
        catch (Exception)
        {
        }
        if ((tablePath.Length > 0 && StringUtil.FileExists(tablePath)) || catalog.HasScript(tableFile))
        {
          return ColumnSourceKind.TableFile;
        }
      }
      // With no folder, only the built-in scripts are searched for sys_tablecolumns.rsd.
      if (!StringUtil.IsBlank(path))
      {
        if (StringUtil.FileExists(columnsPath) || catalog.HasScript(columnsFile))
        {
          return ColumnSourceKind.TableColumnsFile;
        }
      }
      else
      {
        if (catalog.HasScript(columnsFile))
        {
          return ColumnSourceKind.TableColumnsFile;
        }
      }
      // With no table file and no sys_tablecolumns.rsd, sys_data.rsd decides between the data file
      // and a per-table file.
      return HasSysDataFile(path, catalog) ? ColumnSourceKind.DataFile : ColumnSourceKind.TableFile;
    }
    /// <summary>
    /// Returns a boolean indicating whether sys_data.rsd is available.
    /// </summary>
    /// <param name="path">The location of the .rsd files</param>
    /// <param name="catalog">The catalog of built-in scripts</param>
    /// <returns>whether to use sys_data.rsd</returns>
    public static bool HasSysDataFile(string path, ScriptCatalog catalog)
    {
      string dataFile = "sys_data.rsd";
      string dataPath = StringUtil.CombinePath(path, dataFile);
      if (!StringUtil.IsBlank(path) && StringUtil.FileExists(dataPath))
      {
        return true;
      }
      return catalog.HasScript(dataFile);
    }
    /// <summary>
    /// Gets a bool value to indicate if a table is sys catalogs, schemas etc.
    /// </summary>
    /// <param name="name">Name of the table</param>
    /// <returns>A bool indicates if it is a system table</returns>
    public static bool IsReservedSystemTable(string name)
    {
      bool result;
      // Some names are matched by prefix and others exactly, so "sys_callable" counts as reserved
      // while "sys_options2" does not. Two license names are reserved without being in
      // SystemTableNames.
      if (StringUtil.StartsWith(name, "sys_", true))
      {
        result =
          StringUtil.StartsWith(name, "sys_catalogs", true) ||
          StringUtil.StartsWith(name, "sys_schemas", true) ||
          StringUtil.StartsWith(name, "sys_tables", true) ||
          StringUtil.StartsWith(name, "sys_tablecolumns", true) ||
          StringUtil.StartsWith(name, "sys_procedures", true) ||
          StringUtil.StartsWith(name, "sys_procedureparameters", true) ||
          StringUtil.StartsWith(name, "sys_functions", true) ||
          StringUtil.StartsWith(name, "sys_functionparameters", true) ||
          StringUtil.StartsWith(name, "sys_keycolumns", true) ||
          StringUtil.EqualsIgnoreCase(name, "sys_primarykeys") ||
          StringUtil.EqualsIgnoreCase(name, "sys_foreignkeys") ||
          StringUtil.EqualsIgnoreCase(name, "sys_connection_props") ||
          StringUtil.EqualsIgnoreCase(name, "sys_connection_properties") ||
          StringUtil.EqualsIgnoreCase(name, "sys_sqlinfo") ||
          StringUtil.StartsWith(name, "sys_querystats", true) ||
          StringUtil.StartsWith(name, "sys_syncstatus", true) ||
          StringUtil.EqualsIgnoreCase(name, "sys_options") ||
          StringUtil.EqualsIgnoreCase(name, "sys_identity") ||
          StringUtil.EqualsIgnoreCase(name, "sys_indexes") ||
          StringUtil.EqualsIgnoreCase(name, "sys_schema_files") ||
          StringUtil.EqualsIgnoreCase(name, "sys_connection_hierarchy") ||
          StringUtil.EqualsIgnoreCase(name, "sys_lastresultinfo") ||
          StringUtil.EqualsIgnoreCase(name, "sys_querymetrics") ||
          StringUtil.StartsWith(name, "sys_call", true) ||
          StringUtil.StartsWith(name, "sys_sps", true) ||
          StringUtil.StartsWith(name, "sys_spparams", true) ||
          StringUtil.StartsWith(name, "sys_data", true) ||
          StringUtil.StartsWith(name, "sys_transaction", true) ||
          StringUtil.StartsWith(name, "sys_connect", true) ||
          StringUtil.EqualsIgnoreCase(name, "sys_disconnect") || StringUtil.EqualsIgnoreCase(name, "sys_information") ||
          StringUtil.StartsWith(name, "sys_tableTypes", true) ||
          StringUtil.StartsWith(name, "sys_resultset_close", true) ||
          StringUtil.EqualsIgnoreCase(name, "sys_extensionColumns") ||
          StringUtil.EqualsIgnoreCase(name, "sys_installtriallicense") ||
          StringUtil.EqualsIgnoreCase(name, "sys_activatelicense");
      }
      else
      {
        result = false;
      }
      return result;
    }
    /// <summary>
    /// Gets a bool value to indicate if a table is one of the known system tables, e.g. sys_call or sys_sps
    /// </summary>
    /// <param name="name">Name of the table</param>
    /// <returns>A bool indicates if it is a known system table</returns>
    public static bool IsKnownSystemTable(string name)
    {
      // The lookup is an exact match on the lowercased name, unlike the prefix rules in
      // IsReservedSystemTable.
      bool result = StringUtil.StartsWith(name, "sys_", true) &&
        SystemTableNames.Contains(name.ToLower());
      return result;
    }
    /// <summary>
    /// Gets the size, precision and scale of a column from the connection settings and the column's properties
    /// </summary>
    /// <param name="connection">The connection whose settings supply the defaults</param>
    /// <param name="typeCode">The column's type</param>
    /// <param name="columnSize">The column's size</param>
    /// <param name="precision">The column's precision</param>
    /// <param name="scale">The column's scale</param>
    /// <param name="limitKeySize">If TRUE, the size of a string column is limited to the maximum key column size.</param>
    /// <returns>The column's size, precision and scale.</returns>
    public static int[] ComputeColumnSizes(DbConnection2 connection, int typeCode, string columnSize,
      string precision, string scale, bool limitKeySize)
    {
      Nullable<int> defaultColumnSize, booleanColumnSize, datetimeColumnSize, timeColumnSize, dateColumnSize,
        defaultDecimalPrecision, defaultDecimalScale, defaultTimestampScale, maxPrecision, maxKeyColumnSize;
      int size, precisionValue, scaleValue;
      int maxKeySize;
      // This connection type supplies its defaults through typed options; any other connection
      // reads them as text settings by name.
      if (connection is EvdeFenConnection)
      {
        defaultColumnSize = ((EvdeFenConnection)connection).GetOptions().DefaultColumnSize;
        booleanColumnSize = ((EvdeFenConnection)connection).GetOptions().BooleanColumnSize;
        datetimeColumnSize = ((EvdeFenConnection)connection).GetOptions().DatetimeColumnSize;
        dateColumnSize = ((EvdeFenConnection)connection).GetOptions().DateColumnSize;
        timeColumnSize = ((EvdeFenConnection)connection).GetOptions().TimeColumnSize;
        defaultDecimalPrecision = ((EvdeFenConnection)connection).GetOptions().DefaultDecimalPrecision;
        defaultDecimalScale = ((EvdeFenConnection)connection).GetOptions().DefaultDecimalScale;
        defaultTimestampScale = ((EvdeFenConnection)connection).GetOptions().DefaultTimestampScale;
        maxPrecision = ((EvdeFenConnection)connection).GetOptions().MaxPrecision;
        maxKeyColumnSize = ((EvdeFenConnection)connection).GetOptions().MaxKeyColumnSize;
      }
      else
      {
        defaultColumnSize = GetIntSetting(connection, "defaultcolumnsize");
        booleanColumnSize = GetIntSetting(connection, "booleancolumnsize");
        datetimeColumnSize = GetIntSetting(connection, "datetimecolumnsize");
        dateColumnSize = GetIntSetting(connection, "datecolumnsize");
        timeColumnSize = GetIntSetting(connection, "timecolumnsize");
        defaultDecimalPrecision = GetIntSetting(connection, "defaultdecimalprecision");
        defaultDecimalScale = GetIntSetting(connection, "defaultdecimalscale");
        defaultTimestampScale = GetIntSetting(connection, "defaulttimestampscale");
        maxPrecision = GetIntSetting(connection, "maxprecision");
        maxKeyColumnSize = GetIntSetting(connection, "MaxKeyColumnSize");
      }
      size = -1;
      precisionValue = -1;
      scaleValue = -1;
      // A size that does not parse is left at -1 and the defaults and normalizers below fill it
      // in.
      if (!StringUtil.IsBlank(columnSize))
      {
        try
        {
          size = Int32.Parse(columnSize);
        }
        catch (Exception)
        {
        }
      }
      switch (typeCode)
      {
        case (16): // string
          // The default column size is used only when no positive size was given.
          if (size <= 0 && defaultColumnSize.HasValue)
          {
            size = defaultColumnSize.Value;
          }
          scaleValue = PrecisionCalculator.NormalizeScale(typeCode, scaleValue);
          size = PrecisionCalculator.NormalizeSize(typeCode, size, scaleValue);
          precisionValue = PrecisionCalculator.GetPrecision(typeCode, size);
          // When no maximum key size is configured on the connection, the global setting is used
          // with 255 as its default.
          if (limitKeySize)
          {
            if (maxKeyColumnSize.HasValue)
            {
              maxKeySize = maxKeyColumnSize.Value;
            }
            else
            {
              maxKeySize =
                ConnectorSetup.DefaultSettings.GetIntOrDefault(ContextKey.MaxKeyColumnSize, 255);
            }
            size = Math.Min(maxKeySize, size);
          }
          break;
        case (3): // boolean
          if (booleanColumnSize.HasValue)
          {
            size = booleanColumnSize.Value;
          }
          scaleValue = PrecisionCalculator.NormalizeScale(typeCode, scaleValue);
          size = PrecisionCalculator.NormalizeSize(typeCode, size, scaleValue);
          precisionValue = PrecisionCalculator.GetPrecision(typeCode, size);
          break;
        case (10):
        case (11):
        case (12):
        case (14):
          scaleValue = PrecisionCalculator.NormalizeScale(typeCode, scaleValue);
          size = PrecisionCalculator.NormalizeSize(typeCode, size, scaleValue);
          precisionValue = PrecisionCalculator.GetPrecision(typeCode, size);
          break;
        case (7):
        case (8):
        case (15):
          // A decimal's default precision also becomes its size when no size was given; an
          // explicit precision below overrides it.
          if (7 == typeCode && defaultDecimalPrecision.HasValue)
          {
            precisionValue = defaultDecimalPrecision.Value;
            if (size <= 0)
            {
              size = defaultDecimalPrecision.Value;
            }
          }
          if (!StringUtil.IsBlank(precision))
          {
            try
            {
              precisionValue = Int32.Parse(precision);
            }
            catch (Exception)
            {
            }
          }
          if (!StringUtil.IsBlank(scale))
          {
            try
            {
              scaleValue = Int32.Parse(scale);
            }
            catch (Exception)
            {
            }
          }
          // The default decimal scale is used only when no scale was parsed.
          if (7 == typeCode && scaleValue < 0 && defaultDecimalScale.HasValue)
          {
            scaleValue = defaultDecimalScale.Value;
          }
          scaleValue = PrecisionCalculator.NormalizeScale(typeCode, scaleValue);
          size = PrecisionCalculator.NormalizeSize(typeCode, size, scaleValue);
          if (precisionValue < 0)
          {
            precisionValue = PrecisionCalculator.GetPrecision(typeCode, size);
          }
          // A precision above the maximum lowers both precision and size to that maximum; for
          // example, precision 50 with maximum 38 gives size 38 and precision 38.
          if (maxPrecision.HasValue && precisionValue > maxPrecision.Value)
          {
            size = precisionValue = maxPrecision.Value;
          }
          // A scale above the size is set one below it, so size 10 with scale 12 gives scale 9.
          if (scaleValue > size)
          {
            scaleValue = size - 1;
          }
          break;
        case (5): // date and time types
        case (6):
        case (17):
          // Only the size setting for this exact date or time type is applied.
          if (timeColumnSize.HasValue && 17 == typeCode)
          {
            size = timeColumnSize.Value;
          }
          else if (datetimeColumnSize.HasValue && 6 == typeCode)
          {
            size = datetimeColumnSize.Value;
          }
          else if (dateColumnSize.HasValue && 5 == typeCode)
          {
            size = dateColumnSize.Value;
          }
          if (!StringUtil.IsBlank(scale))
          {
            try
            {
              scaleValue = Int32.Parse(scale);
            }
            catch (Exception)
            {
            }
          }
          // Datetime and time take the default timestamp scale when the scale is zero, negative or
          // missing; date does not.
          if ((6 == typeCode || 17 == typeCode) && scaleValue <= 0 && defaultTimestampScale.HasValue)
          {
            scaleValue = defaultTimestampScale.Value;
          }
          scaleValue = PrecisionCalculator.NormalizeScale(typeCode, scaleValue);
          size = PrecisionCalculator.NormalizeSize(typeCode, size, scaleValue);
          precisionValue = PrecisionCalculator.GetPrecision(typeCode, size);
          if (scaleValue > size)
          {
            scaleValue = size - 1;
          }
          break;
        case (1):
          scaleValue = PrecisionCalculator.NormalizeScale(typeCode, scaleValue);
          size = PrecisionCalculator.NormalizeSize(typeCode, size, scaleValue);
          precisionValue = PrecisionCalculator.GetPrecision(typeCode, size);
          break;
        default:
          scaleValue = PrecisionCalculator.NormalizeScale(typeCode, scaleValue);
          size = PrecisionCalculator.NormalizeSize(typeCode, size, scaleValue);
          precisionValue = PrecisionCalculator.GetPrecision(typeCode, size);
          break;
      }
      // These final clamps keep scale no greater than precision and precision no greater than size
      // for every type.
      if (precisionValue > size)
      {
        precisionValue = size;
      }
      if (scaleValue > precisionValue)
      {
        scaleValue = precisionValue;
      }
      int[] sizes = new int[3];
      sizes[0] = size;
      sizes[1] = precisionValue;
      sizes[2] = scaleValue;
      return sizes;
    }
    /// <summary>
    /// Converts the results from a schema procedure into a PROCEDUREPARAMETERS result set.
    /// </summary>
    /// <param name="rows">The output result set.</param>
    /// <param name="connection">The connection.</param>
    /// <returns>The result set with data.</returns>
    public static ColumnCollection ParseResultColumns(ItemList2<IConfigSource> rows, EvdeFenConnection connection)
    {
      int ordinal = 0;
      ColumnCollection columns = new ColumnCollection();
      for (int rowIndex = 0; rowIndex < rows.GetLength(); rowIndex++)
      {
        IConfigSource row = rows.GetItem(rowIndex);
        bool isPseudoColumn = false;
        // Summary rows are skipped, output and data rows become columns, input rows become pseudo
        // columns, and any other type is dropped.
        string type = row.GetValue("info:type").ToUpper();
        if (type.Equals("SUMMARY"))
        {
          continue;
        }
        if (!type.Equals("OUTPUT") && !type.Equals("DATA"))
        {
          if (!type.Equals("INPUT"))
          {
            continue;
          }
          isPseudoColumn = true;
        }
        string name = row.GetValue("info:name");
        string dataType = row.GetValue("info:datatype");
        if (dataType == null || dataType.Equals(""))
        {
          dataType = "string";
        }
        string references = row.GetValue("info:references");
        bool hasReferences = !StringUtil.IsBlank(references);
        bool isKey = StringUtil.ParseBool(row.GetValue("info:iskey"), false);
        bool isReadOnly = StringUtil.ParseBool(row.GetValue("info:isreadonly"), false);
        bool isNullable = StringUtil.ParseBool(row.GetValue("info:isnullable"), !isKey);
        string description = row.GetValue("info:description");
        // An empty description is replaced by the column name.
        if (description == null || description.Length <= 0)
        {
          description = name;
        }
        int typeCode = GetDataTypeCode(dataType);
        int[] sizes =
          ComputeColumnSizes(connection, typeCode, row.GetValue("info:columnsize"), row.GetValue
            ("info:precision"), row.GetValue("info:scale"), isKey ? true : hasReferences);
        int size = sizes[0];
        int precision = sizes[1];
        int scale = sizes[2];
        if (connection.IsUpperCaseIdentifiers())
        {
          name = name.ToUpper();
        }
        ItemList2<string> attributes = new ItemList2<string>();
        if (isPseudoColumn)
        {
          attributes.Add("IsPseudoColumn");
          attributes.Add("true");
        }
        string[] infoKeys = row.GetKeys("info:*");
        for (int keyIndex = 0; keyIndex < infoKeys.Length; keyIndex++)
        {
          int valueCount = row.GetValueCount(infoKeys[keyIndex]);
          string value;
          // Keys with several values are joined with commas; attributes are stored as alternating
          // key and value entries.
          if (valueCount > 1)
          {
            HtmlWriter builder = new HtmlWriter();
            for (int valueIndex = 0; valueIndex < valueCount; valueIndex++)
            {
              if (builder.GetLength() > 0)
              {
                builder.Append(",");
              }
              builder.Append(row.GetValueAt(infoKeys[keyIndex], valueIndex));
            }
            value = builder.ToString();
          }
          else
          {
            value = row.GetValue(infoKeys[keyIndex]);
          }
          attributes.Add(infoKeys[keyIndex]);
          attributes.Add(value);
        }
        string[] otherKeys = row.GetKeys("other:*");
        for (int keyIndex = 0; keyIndex < otherKeys.Length; keyIndex++)
        {
          attributes.Add(otherKeys[keyIndex]);
          attributes.Add(row.GetValue(otherKeys[keyIndex]));
        }
        string table = row.GetValue("other:table");
        // A blank table name or one that contains "*" leaves the column without a table.
        if (StringUtil.IsBlank(table) || StringUtil.ContainsItem("*", table))
        {
          table = "";
        }
        int binaryFormat = GetBinaryFormat(dataType);
        bool isAutoIncrement = !isKey ? false : isReadOnly;
        columns.Add(new ColumnDefinition(ordinal++, "", "", table, name, typeCode, binaryFormat, size, precision, scale,
          false, isAutoIncrement, false, isNullable, isReadOnly, isKey, false, description, references,
          attributes));
      }
      return columns;
    }
    private static string ShortenName(string name, int maxLength)
    {
      string result;
      if (name.Length <= maxLength)
      {
        result = name;
      }
      else
      {
        // The suffix records the original length, so "customer_orders_archive" (23 characters) cut
        // to 12 becomes "customer_" plus "_23". The result is always exactly maxLength characters
        // when the name is longer.
        string suffix = "_" + name.Length;
        result =
          StringHelper.Substring(name, 0, maxLength - suffix.Length) + suffix;
      }
      return result;
    }
    private static string ComputeNameHash(string text)
    {
      short hash = 0;
      for (int i = 0; i < text.Length; i++)
      {
        // The hash wraps within 16 bits at every step, so any length of text gives a value between
        // -32768 and 32767, written as two bytes of hex.
        hash = (short)(hash * 31 + text[i]);
      }
      return StringUtil.ToHexString(hash, 2, true);
    }
    /// <summary>
    /// Names the Foreign Key of a column.
    /// </summary>
    /// <param name="column">The foreign key column.</param>
    /// <param name="primaryCatalog">The primary key catalog name.</param>
    /// <param name="primarySchema">The primary key schema name.</param>
    /// <param name="primaryTable">The primary key table name.</param>
    /// <param name="primaryColumn">The primary key column name.</param>
    /// <returns>The generated Key name.</returns>
    public static string BuildForeignKeyName(ColumnDefinition column, string primaryCatalog, string primarySchema,
      string primaryTable, string primaryColumn)
    {
      string name = ForeignKeyName
        (column.Name(), column.TypeName(), column.TableName(), column.AliasName(), primaryCatalog, primarySchema,
          primaryTable, primaryColumn);
      return name;
    }
    /// <summary>
    /// Names the Foreign Key.
    /// </summary>
    /// <param name="catalog">The Catalog name.</param>
    /// <param name="schema">The Schema name.</param>
    /// <param name="table">The table name.</param>
    /// <param name="column">The foreign key column name.</param>
    /// <param name="primaryCatalog">The primary key catalog name.</param>
    /// <param name="primarySchema">The primary key schema name.</param>
    /// <param name="primaryTable">The primary key table name.</param>
    /// <param name="primaryColumn">The primary key column name.</param>
    /// <returns>The generated Key name.</returns>
    public static string ForeignKeyName(string catalog, string schema, string table,
      string column, string primaryCatalog, string primarySchema, string primaryTable,
      string primaryColumn)
    {
      HtmlWriter fullName = new HtmlWriter();
      fullName.Append("FK");
      HtmlWriter shortName;
      string result;
      if (ConnectorSetup.DefaultSettings.GetBool(ContextKey.QualifyKeyNames, false) && !StringUtil.IsBlank(catalog))
      {
        fullName.Append("_").Append(catalog);
      }
      // The foreign key side's schema is controlled by a separate setting from the catalog, while
      // the referenced side's schema follows the key name setting.
      if (ConnectorSetup.DefaultSettings.GetBool(ContextKey.QualifyForeignKeySchema, false) && !StringUtil.IsBlank(schema))
      {
        fullName.Append("_").Append(schema);
      }
      fullName.Append("_").Append(table);
      fullName.Append("_").Append(column);
      fullName.Append("_REF");
      // The referenced side's catalog and schema are both controlled by the key name setting.
      if (ConnectorSetup.DefaultSettings.GetBool(ContextKey.QualifyKeyNames, false) && !StringUtil.IsBlank(primaryCatalog))
      {
        fullName.Append("_").Append(primaryCatalog);
      }
      if (ConnectorSetup.DefaultSettings.GetBool(ContextKey.QualifyKeyNames, false) && !StringUtil.IsBlank(primarySchema))
      {
        fullName.Append("_").Append(primarySchema);
      }
      fullName.Append("_").Append(primaryTable);
      fullName.Append("_").Append(primaryColumn);
      // A full name under 128 characters is used as is; at 128 or more each part is cut to 12
      // characters and a hash of the full name is appended, so two long names that share the cut
      // prefixes still differ by their last four hex digits.
      if (fullName.GetLength() < 128)
      {
        result = fullName.ToString();
      }
      else
      {
        shortName = new HtmlWriter();
        shortName.Append("FK");
        if (ConnectorSetup.DefaultSettings.GetBool(ContextKey.QualifyKeyNames, false) && !StringUtil.IsBlank(catalog))
        {
          shortName.Append("_").Append(ShortenName(catalog, 12));
        }
        if (ConnectorSetup.DefaultSettings.GetBool(ContextKey.QualifyForeignKeySchema, false) &&
            !StringUtil.IsBlank(schema))
        {
          shortName.Append("_").Append(ShortenName(schema, 12));
        }
        shortName.Append("_").Append(ShortenName(table, 12));
        shortName.Append("_").Append(ShortenName(column, 12));
        shortName.Append("_REF");
        if (ConnectorSetup.DefaultSettings.GetBool(ContextKey.QualifyKeyNames, false) && !StringUtil.IsBlank(primaryCatalog))
        {
          shortName.Append("_").Append(ShortenName(primaryCatalog, 12));
        }
        if (ConnectorSetup.DefaultSettings.GetBool(ContextKey.QualifyKeyNames, false) && !StringUtil.IsBlank(primarySchema))
        {
          shortName.Append("_").Append(ShortenName(primarySchema, 12));
        }
        shortName.Append("_").Append(ShortenName(primaryTable, 12));
        shortName.Append("_").Append(ShortenName(primaryColumn, 12));
        shortName.Append("_").Append(ComputeNameHash(fullName.ToString()));
        result = shortName.ToString();
      }
      return result;
    }
    /// <summary>
    /// Gets the Primary Key's Name.
    /// </summary>
    /// <param name="catalog">The Catalog name.</param>
    /// <param name="schema">The Schema name.</param>
    /// <param name="table">The table name.</param>
    /// <param name="column">The key column name.</param> 
    /// <returns>The calculated primary key name.</returns>
    public static string BuildPrimaryKeyName(string catalog, string schema, string table,
      string column)
    {
      HtmlWriter fullName = new HtmlWriter();
      fullName.Append("PK");
      HtmlWriter shortName;
      string result;
      if (ConnectorSetup.DefaultSettings.GetBool(ContextKey.QualifyKeyNames, false) && !StringUtil.IsBlank(catalog))
      {
        fullName.Append("_").Append(catalog);
      }
      if (ConnectorSetup.DefaultSettings.GetBool(ContextKey.QualifyKeyNames, false) && !StringUtil.IsBlank(schema))
      {
        fullName.Append("_").Append(schema);
      }
      fullName.Append("_").Append(table);
      fullName.Append("_").Append(column);
      // A full name under 128 characters is used as is; otherwise each part is cut to 27
      // characters and a hash of the full name is appended to keep cut names apart.
      if (fullName.GetLength() < 128)
      {
        result = fullName.ToString();
      }
      else
      {
        shortName = new HtmlWriter();
        shortName.Append("PK");
        if (ConnectorSetup.DefaultSettings.GetBool(ContextKey.QualifyKeyNames, false) && !StringUtil.IsBlank(catalog))
        {
          shortName.Append("_").Append(ShortenName(catalog, 27));
        }
        if (ConnectorSetup.DefaultSettings.GetBool(ContextKey.QualifyKeyNames, false) && !StringUtil.IsBlank(schema))
        {
          shortName.Append("_").Append(ShortenName(schema, 27));
        }
        shortName.Append("_").Append(ShortenName(table, 27));
        shortName.Append("_").Append(ShortenName(column, 27));
        shortName.Append("_").Append(ComputeNameHash(fullName.ToString()));
        result = shortName.ToString();
      }
      return result;
    }
    /// <summary>
    /// Checks to see if an identifier is one of the OAuth procedures.
    /// </summary>
    /// <returns>Boolean</returns>
    public static bool IsOAuthMethod(string name)
    {
      bool result = StringUtil.ContainsIgnoreCase(oAuthMethods, name);
      return result;
    }
    /// <summary>
    /// Returns the dummy column in a stored procedure to hold the return value.
    /// </summary>
    /// <param name="catalog">The Catalog name.</param>
    /// <param name="schema">The Schema name.</param>
    /// <param name="table">The table name.</param> 
    /// <returns>Information about one single procedure column.</returns>
    public static ColumnDefinition[] CreateDummyColumns(string catalog, string schema, string table)
    {
      ColumnDefinition[] columns = new ColumnDefinition[1];
      columns[0] =
        BuildColumn(catalog, schema, table, "DUMMY", "255", 0, "string", false, true,
          null, "", "", "", false, null, false);
      return columns;
    }
    /// <summary>
    /// Identifies if a table is a system table of this data source.
    /// </summary>
    /// <param name="catalog">The Catalog name.</param>
    /// <param name="schema">The Schema name.</param>
    /// <param name="table">The table name.</param> 
    /// <returns>A boolean indicate if it is a system table, e.g. sys_tables.</returns>
    public static bool IsMySqlEvdeFenSource(string catalog, string schema, string table)
    {
      if (IsKnownSystemTable(table))
      {
        // A blank catalog or schema matches, as does a catalog that contains "EvdeFen" or a
        // schema that contains "MySQL".
        if (StringUtil.IsBlank(catalog) || StringUtil.ContainsItem(catalog, "EvdeFen"))
        {
          return StringUtil.IsBlank(schema) ||
            StringUtil.ContainsItem(schema, "MySQL");
        }
      }
      return false;
    }
    /// <summary>
    /// Identifies if a table is the dual table.
    /// </summary>
    /// <param name="catalog">The Catalog name</param>
    /// <param name="schema">The Schema name.</param>
    /// <param name="table">The table/procedure name.</param> 
    /// <returns>A boolean indicate if it is the dual table.</returns>
    public static bool IsDualTable(string catalog, string schema, string table)
    {
      // Any table name containing "dual" counts; catalog and schema are not used.
      bool result = StringUtil.ContainsItem(table, "dual");
      return result;
    }
    /// <summary>
    /// Identifies if a table is handled as a user table rather than a built-in system table.
    /// </summary>
    /// <param name="name">The table name.</param> 
    /// <returns>A boolean indicate if this is handled as a user table.</returns> 
    public static bool IsUserTable(string name)
    {
      bool result;
      if (StringUtil.StartsWith(name, "sys_", true))
      {
        // The standard metadata tables are handled as user tables even though they start with
        // "sys_"; other known system tables are not. The check is whether the fixed name contains
        // the given one, so a short name such as "sys_" also matches.
        bool isMetadataTable =
          StringUtil.ContainsItem("sys_catalogs", name) ||
          StringUtil.ContainsItem("sys_schemas", name) ||
          StringUtil.ContainsItem("sys_tables", name) ||
          StringUtil.ContainsItem("sys_tablecolumns", name) ||
          StringUtil.ContainsItem("sys_procedures", name) ||
          StringUtil.ContainsItem("sys_procedureparameters", name) ||
          StringUtil.ContainsItem("sys_functions", name) ||
          StringUtil.ContainsItem("sys_functionparameters", name) ||
          StringUtil.ContainsItem("sys_indexes", name) ||
          StringUtil.ContainsItem("sys_primarykeys", name) ||
          StringUtil.ContainsItem("sys_keycolumns", name) ||
          StringUtil.ContainsItem("sys_foreignkeys", name);
        if (isMetadataTable)
        {
          result = true;
        }
        else
        {
          result = !IsKnownSystemTable(name);
        }
      }
      else
      {
        result = true;
      }
      return result;
    }
    private static Nullable<int> GetIntSetting(DbConnection2 connection, string name)
    {
      string value = connection.GetStringSetting(name);
      if (!StringUtil.IsBlank(value))
      {
        // A setting that does not parse gives no value, so the caller applies its own default.
        try
        {
          return new Nullable<int>(StringUtil.ParseInt(value, 0));
        }
        catch (Exception)
        {
        }
      }
      return default(Nullable<int>);
    }
  }
  /// <summary>
  /// A pair of text values.
  /// </summary>
  internal class TextPair2
  {
    public string LeftText;
    public string RightText;
  }
}
