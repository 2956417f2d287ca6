/*
 * Builds and reads schema metadata rows kept as string attributes on attribute items.
 * BuildColumnSchemaDetailed is the core builder: the shorter column factories and
 * BuildColumnSchemas delegate to it, and it derives size, precision, scale and nullability from
 * its inputs and from provider options. The static getters read those attributes back, some of
 * them as typed values. Other helpers classify table names by suffix, parse column filter strings
 * and match rows against them, pick a schema source from .rsd scripts, and copy IDataReader or
 * DataTable rows into attribute items. The only shared state is the static arrays set once by the
 * static constructor, plus provider options that are read at call time.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace CalendarEvents
{
  internal class SchemaRows
  {
    /// <summary>
    /// ColumnNames and ColumnTypes are parallel arrays of 30 entries, so index i of ColumnTypes
    /// gives the type of the column named at index i of ColumnNames.
    /// </summary>
    public static string[] ColumnNames;
    public static Type[] ColumnTypes;
    /// <summary>
    /// Holds only ';' and is turned into a string for splitting filter entries in
    /// ParseColumnFilters.
    /// </summary>
    public static char[] Separators;

    /// <summary>
    /// Runs once before first use of the class and fills the three static arrays, so any reordering
    /// in one column array must be matched in the other.
    /// </summary>
    static SchemaRows()
    {
      string[] e = new string[30];
      e[0] = "Id";
      e[1] = "ColumnName";
      e[2] = "ColumnOrdinal";
      e[3] = "Ordinal";
      e[4] = "TableName";
      e[5] = "BaseServerName";
      e[6] = "BaseSchemaName";
      e[7] = "BaseCatalogName";
      e[8] = "BaseTableName";
      e[9] = "BaseColumnName";
      e[10] = "IsDBGenerated";
      e[11] = "ColumnSize";
      e[12] = "IsLong";
      e[13] = "IsKey";
      e[14] = "IsRowVersion";
      e[15] = "SystemDataType";
      e[16] = "DataType";
      e[17] = "IsNullable";
      e[18] = "IsExpression";
      e[19] = "IsHidden";
      e[20] = "IsReadOnly";
      e[21] = "Description";
      e[22] = "IsAutoIncrement";
      e[23] = "IsUnique";
      e[24] = "NonVersionedProviderType";
      e[25] = "AllowDBNull";
      e[26] = "ProviderType";
      e[27] = "NumericScale";
      e[28] = "NumericPrecision";
      e[29] = "ORDINAL_POSITION";
      ColumnNames = e;
      Type[] f = new Type[30];
      f[0] = typeof (string);
      f[1] = typeof (string);
      f[2] = typeof (int);
      f[3] = typeof (int);
      f[4] = typeof (string);
      f[5] = typeof (string);
      f[6] = typeof (string);
      f[7] = typeof (string);
      f[8] = typeof (string);
      f[9] = typeof (string);
      f[10] = typeof (bool);
      f[11] = typeof (int);
      f[12] = typeof (bool);
      f[13] = typeof (bool);
      f[14] = typeof (bool);
      f[15] = typeof (Type);
      f[16] = typeof (Type);
      f[17] = typeof (bool);
      f[18] = typeof (bool);
      f[19] = typeof (bool);
      f[20] = typeof (bool);
      f[21] = typeof (string);
      f[22] = typeof (bool);
      f[23] = typeof (bool);
      f[24] = typeof (int);
      f[25] = typeof (bool);
      f[26] = typeof (int);
      f[27] = typeof (int);
      f[28] = typeof (int);
      f[29] = typeof (int);
      ColumnTypes = f;
      char[] a = new char[1];
      a[0] = ';';
      Separators = a;
    }

    /// <summary>
    /// Only Table and View map to their own labels; every other SchemaKind value is recorded as
    /// STORED_PROCEDURE.
    /// </summary>
    public static AttributeItemBase CreateTableSchema(string catalog, string schema, string table, SchemaKind kind, string properties)
    {
      AttributeItemBase item = RecordFactory.CreateDefault();
      item.SetAttr("Id", table);
      item.SetAttr("TableName", table);
      item.SetAttr("CatalogName", catalog);
      item.SetAttr("SchemaName", schema);
      switch (kind)
      {
        case SchemaKind.Table:
          item.SetAttr("Type", "TABLE");
          break;
        case SchemaKind.View:
          item.SetAttr("Type", "VIEW");
          break;
        default:
          item.SetAttr("Type", "STORED_PROCEDURE");
          break;
      }
      item.SetAttr("Properties", properties);
      return item;
    }
    /// <summary>
    /// Unlike CreateTableSchema, this builds its record directly from a new DataRecordHelper and
    /// sets no Type or Properties attribute.
    /// </summary>
    public static AttributeItemBase CreateProcedureSchema(string catalog, string schema, string procedure)
    {
      DataRecordHelper helper = new DataRecordHelper();
      DataRecordItem item = new DataRecordItem(helper);
      item.SetAttr("Id", procedure);
      item.SetAttr("ProcedureName", procedure);
      item.SetAttr("CatalogName", catalog);
      item.SetAttr("SchemaName", schema);
      return item;
    }
    /// <summary>
    /// Defaults the size to "2000" and passes empty description, properties and scale with
    /// nullability left unset, so BuildColumnSchemaDetailed decides nullability from isKey and
    /// isReadOnly.
    /// </summary>
    public static AttributeItemBase CreateColumnSchema(string catalog, string schema, string table, string column, int ordinal, string dataType, bool isKey, bool isReadOnly)
    {
      AttributeItemBase row = SchemaRows.BuildColumnSchemaDetailed(catalog, schema, table, column, "2000", ordinal, dataType, isKey, isReadOnly, null, "", "", "", false, null, false);
      return row;
    }
    /// <summary>
    /// Passes null properties and scale; a null scale, like an empty one, keeps the default scale
    /// of 6 in BuildColumnSchemaDetailed.
    /// </summary>
    public static AttributeItemBase CreateColumnSchemaWithDescription(string catalog, string schema, string table, string column, int ordinal, string dataType, bool isKey, bool isReadOnly, string description)
    {
      AttributeItemBase row = SchemaRows.BuildColumnSchemaDetailed(catalog, schema, table, column, "2000", ordinal, dataType, isKey, isReadOnly, null, description, null, null, false, null, false);
      return row;
    }
    public static AttributeItemBase BuildColumnSchema(string catalog, string schema, string table, string column, string size, int ordinal, string dataType, bool isKey, bool isReadOnly, string isNullable, string description, string properties, string scale)
    {
      AttributeItemBase row = SchemaRows.BuildColumnSchemaDetailed(catalog, schema, table, column, size, ordinal, dataType, isKey, isReadOnly, isNullable, description, properties, scale, false, null, false);
      return row;
    }
    /// <summary>
    /// Every column factory in this class ends here, and all attribute values are written as
    /// strings.
    /// </summary>
    public static AttributeItemBase BuildColumnSchemaDetailed(string catalog, string schema, string table, string column, string size, int ordinal, string dataType, bool isKey, bool isReadOnly, string isNullable, string description, string properties, string scale, bool isGenerated, string ownedByDb, bool isHidden)
    {
      DataRecordHelper helper = new DataRecordHelper();
      DataRecordItem item = new DataRecordItem(helper);
      item.u(true);
      // A null or empty size falls back to "2000", and the catch below retries with the same
      // fallback when parsing the given size throws.
      if ((size == null || size.Length == 0))
        size = "2000";
      int columnSize;
      try
      {
        columnSize = ConnectionStringCodec.g(size);
      }
      catch (Exception)
      {
        columnSize = ConnectionStringCodec.g("2000");
      }
      // Precision is columnSize clamped to 1..38: 2000 gives 38, 10 gives 10, and 0 or a negative
      // value gives 1.
      int precision = Math.Max(1, Math.Min(columnSize, 38));
      int defaultScale = 6;
      // A missing scale, or one that parses to 0, keeps the default of 6; numericScale is then
      // capped by precision, so precision 4 gives scale 4.
      if ((scale != null) && scale.Length > 0 && ConnectionStringCodec.g(scale) != 0)
        defaultScale = ConnectionStringCodec.g(scale);
      int numericScale = Math.Min(precision, defaultScale);
      // For string key columns the size is capped by the MaxPrimaryKeyColumnSize option when it is
      // above 0, otherwise by 255, so 2000 becomes 255. This cap runs after precision is computed,
      // so precision is unaffected.
      if (isKey && StringUtil2.NT("string", dataType))
      {
        int maxKeySize = GoogleProviderRegistry.ProviderOptions.n("MaxPrimaryKeyColumnSize");
        if (maxKeySize > 0)
          columnSize = Math.Min(maxKeySize, columnSize);
        else
          columnSize = Math.Min(255, columnSize);
      }
      // When isNullable is null, the column is nullable only if it is neither a key nor read-only;
      // otherwise the given text is parsed.
      bool nullable = (isNullable == null) ? !isKey && !isReadOnly : ValueParser.ParseBool(isNullable);
      item.SetAttr("IsKey", StringUtil2.kZ(isKey));
      item.SetAttr("IsReadOnly", StringUtil2.kZ(isReadOnly));
      item.SetAttr("IsHidden", StringUtil2.kZ(isHidden));
      // IsOwnedByDB is set only when given, so IsOwnedByDb falls back to the key and read-only
      // rule for rows without it.
      if (ownedByDb != null)
        item.SetAttr("IsOwnedByDB", ownedByDb);
      DbType dbType = ConnectionStringCodec.d(ConnectionStringCodec.c(dataType));
      string nullableValue = nullable ? "true" : "false";
      // The Id combines table and column as "[table][column]", e.g. "[Events][Start]", so rows
      // with the same column name in different tables keep distinct ids.
      item.SetAttr("Id", string.Format("[{0}][{1}]", table, column));
      item.SetAttr("ColumnName", column);
      item.SetAttr("ColumnOrdinal", "" + ordinal);
      item.SetAttr("Ordinal", "" + ordinal);
      item.SetAttr("TableName", table);
      item.SetAttr("BaseServerName", "");
      item.SetAttr("BaseSchemaName", schema);
      item.SetAttr("BaseCatalogName", catalog);
      item.SetAttr("BaseTableName", table);
      item.SetAttr("BaseColumnName", column);
      item.SetAttr("IsLong", "false");
      item.SetAttr("IsRowVersion", "false");
      item.SetAttr("SystemDataType", dataType);
      item.SetAttr("DataType", dataType);
      item.SetAttr("IsNullable", nullableValue);
      item.SetAttr("IsDBGenerated", "" + isGenerated);
      item.SetAttr("IsExpression", "false");
      item.SetAttr("Description", description);
      item.SetAttr("IsAutoIncrement", "false");
      item.SetAttr("IsUnique", StringUtil2.kZ(isKey));
      item.SetAttr("NonVersionedProviderType", "" + (int) ConnectionStringCodec.d(ConnectionStringCodec.c(dataType)));
      item.SetAttr("AllowDBNull", nullableValue);
      item.SetAttr("ProviderType", "" + (int) ConnectionStringCodec.d(ConnectionStringCodec.c(dataType)));
      item.SetAttr("Properties", properties);
      // ORDINAL_POSITION is one-based while ColumnOrdinal and Ordinal keep the given value, so
      // ordinal 0 writes "0" to those two and "1" here.
      item.SetAttr("ORDINAL_POSITION", "" + (ordinal + 1));
      // Numeric types get fixed sizes (Int32 4, Double and Int64 8, Decimal 17) plus the derived
      // precision and scale; every other type keeps columnSize and writes 255 for both precision
      // and scale.
      switch (dbType)
      {
        case DbType.Int32:
          item.SetAttr("ColumnSize", "4");
          item.SetAttr("NumericPrecision", "" + precision);
          item.SetAttr("NumericScale", "" + numericScale);
          break;
        case DbType.Double:
        case DbType.Int64:
          item.SetAttr("ColumnSize", "8");
          item.SetAttr("NumericPrecision", "" + precision);
          item.SetAttr("NumericScale", "" + numericScale);
          break;
        case DbType.Decimal:
          item.SetAttr("ColumnSize", "17");
          item.SetAttr("NumericPrecision", "" + precision);
          item.SetAttr("NumericScale", "" + numericScale);
          break;
        default:
          item.SetAttr("ColumnSize", "" + columnSize);
          item.SetAttr("NumericPrecision", "" + byte.MaxValue);
          item.SetAttr("NumericScale", "" + byte.MaxValue);
          break;
      }
      return item;
    }

    /// <summary>
    /// The three suffix checks lowercase both sides, so "Events#CACHE" also counts as a cache
    /// table.
    /// </summary>
    public static bool IsCacheTable(string tableName)
    {
      return tableName.ToLower().EndsWith("#Cache".ToLower());
    }

    public static bool IsTempTable(string tableName)
    {
      return tableName.ToLower().EndsWith("#Temp".ToLower());
    }

    public static bool IsDeletedTable(string tableName)
    {
      return tableName.ToLower().EndsWith("#Deleted".ToLower());
    }

    /// <summary>
    /// Suffixes are checked in the order Cache, Deleted, Temp, and the first match sets the length
    /// passed on. For example "Events#Cache" (12 characters) gives 12 - 6 = 6.
    /// </summary>
    public static string StripTableSuffix(string tableName)
    {
      string delimiter;
      int indexOfDelim;
      string value;
      if (IsCacheTable(tableName))
        value = OptionMatcher.m(tableName, 0, tableName.Length - "#Cache".Length);
      else if (IsDeletedTable(tableName))
        value = OptionMatcher.m(tableName, 0, tableName.Length - "#Deleted".Length);
      else if (IsTempTable(tableName))
        value = OptionMatcher.m(tableName, 0, tableName.Length - "#Temp".Length);
      else
      {
        // Only names without one of the suffixes use the TableNameDelimiter option. An empty
        // delimiter, or one not found in the name, returns the name unchanged; otherwise the index
        // of its first occurrence bounds the result.
        delimiter = GoogleProviderRegistry.ProviderOptions.B("TableNameDelimiter", "");
        if ((! delimiter.Equals("")))
        {
          indexOfDelim = tableName.IndexOf(delimiter);
          if (indexOfDelim > -1)
            value = OptionMatcher.m(tableName, 0, indexOfDelim);
          else
            value = tableName;
        }
        else
          value = tableName;
      }
      return value;
    }

    /// <summary>
    /// Despite the name, this keeps the filters whose table matches tableName by StringUtil2.NT or
    /// is "*", and drops the rest.
    /// </summary>
    public static ItemList<ColumnFilter> ExcludeMatchingFilters(string filters, string tableName)
    {
      ItemList<ColumnFilter> allFilters = ParseColumnFilters(filters);
      ItemList<ColumnFilter> tableFilters = new ItemList<ColumnFilter>();
      using (ItemEnumerator<ColumnFilter> enumerator = allFilters.m())
      {
        while (enumerator.MoveNext())
        {
          ColumnFilter filter = enumerator.Current;
          if (((StringUtil2.NT(tableName, filter.TableName) || filter.TableName.Equals("*"))))
            tableFilters.Add(filter);
        }
      }
      return tableFilters;
    }

    /// <summary>
    /// Each entry is read as "table=columns", with the column part split on ','.
    /// </summary>
    public static ItemList<ColumnFilter> ParseColumnFilters(string filters)
    {
      ItemList<ColumnFilter> result = new ItemList<ColumnFilter>();
      // Input that StringUtil2.LC accepts yields an empty list, with no entries parsed.
      if (StringUtil2.LC(filters))
        return result;
      string[] entries = StringUtil2.K(filters, true, new string(SchemaRows.Separators));
      foreach (string entry in entries)
      {
        string[] parts = OptionMatcher.i(entry, "=");
        // A "*" table part adds a single all-columns, all-tables filter and returns at once.
        // Filters added by earlier entries stay in the list, and later entries are not read.
        if (parts[0].Equals("*"))
        {
          result.Add(new ColumnFilter()
          {
            ColumnName = "*",
            Access = ColumnAccess.All,
            TableName = "*"
          });
          return result;
        }
        string[] columns = StringUtil2.NM(parts[1], ',');
        foreach (string column in columns)
        {
          ColumnAccess access;
          // A "*" column means All, and any column containing '-' means Exclude. Every hyphen is
          // then removed from the stored name, so "-Location" is stored as "Location" with Exclude
          // access.
          if (column.Equals("*"))
            access = ColumnAccess.All;
          else if (column.Contains("-"))
            access = ColumnAccess.Exclude;
          else
            access = ColumnAccess.Include;
          result.Add(new ColumnFilter()
          {
            ColumnName = (column.IndexOf('-') > -1 ? column.Replace("-", "") : column),
            Access = access,
            TableName = parts[0]
          });
        }
      }
      return result;
    }

    /// <summary>
    /// A read-only registry counts as complete without checking. Otherwise each column name is
    /// added to a ConnectionStringReader, and a value from it is compared with one from
    /// GetCurrentColumns().
    /// </summary>
    public static bool IsSchemaComplete(ColumnRegistry registry)
    {
      ConnectionStringReader names = new ConnectionStringReader();
      if (registry.IsReadOnly)
        return true;
      using (ItemEnumerator<ColumnInfo> enumerator = registry.Columns.m())
      {
        while (enumerator.MoveNext())
          names.B(enumerator.Current.GetName(), 0);
      }
      return names.x() == registry.GetCurrentColumns().B();
    }

    /// <summary>
    /// Returns false when no column is "*", and true when "*" appears and query.v.B() is not above
    /// 1; "*" together with more columns throws with code 400.
    /// </summary>
    public static bool ValidateWildcardColumn(SelectDefinition query)
    {
      using (ItemEnumerator<ColumnRef> enumerator = query.v.m())
      {
        while (enumerator.MoveNext())
        {
          ColumnRef column = enumerator.Current;
          if (column.d.Equals("*"))
          {
            if (query.v.B() > 1)
              throw ErrorFactory2.m(400, "'*' must be the only column in the query when used.");
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Column names come only from ListAttrs of the row returned by rows.L(0), so attributes
    /// present only on other rows add no column. Each column is typed string, non-key and
    /// read-only, with ordinals counting from 0; empty input gives an empty list.
    /// </summary>
    public static ItemList<AttributeItemBase> BuildColumnSchemas(string catalog, string schema, ItemList<AttributeItemBase> rows, TableSource table)
    {
      ItemList<AttributeItemBase> result = new ItemList<AttributeItemBase>();
      if (rows.B() >= 1)
      {
        string[] names = rows.L(0).ListAttrs();
        int ordinal = 0;
        foreach (string name in names)
          result.Add(SchemaRows.CreateColumnSchema(catalog, schema, table.m, name, ordinal++, "string", false, true));
        return result;
      }
      return result;
    }

    /// <summary>
    /// The order of checks decides the result: deleted tables always read from data, then a
    /// per-table script wins, then sys_tablecolumns.rsd, and only after that does the presence of
    /// sys_data.rsd choose between Data and Table.
    /// </summary>
    public static SchemaSource ResolveSchemaSource(string location, ScriptRegistry scripts, string tableName)
    {
      // The condition is true only for a non-empty name that ends in "#Deleted".
      if (!(tableName == null || tableName.Length <= 0 || !SchemaRows.IsDeletedTable(tableName)))
        return SchemaSource.Data;
      string columnsScript = "sys_tablecolumns.rsd";
      string columnsPath = StringUtil2.g(location, columnsScript);
      if (tableName != null && tableName.Length > 0)
      {
        string tableScript = tableName + ".rsd";
        string tablePath = "";
        // If building the table path throws, tablePath stays empty, which skips the file check so
        // that only the script registry is consulted.
        try
        {
          tablePath = StringUtil2.g(location, tableScript);
        }
        catch (Exception)
        {
        }
        if ((tablePath.Length > 0 && new OAuthSettingsFile(tablePath).i()) || scripts.HasScript(tableScript))
          return SchemaSource.Table;
      }
      // When StringUtil2.LC(location) is true, no file checks are made and only the script
      // registry is consulted.
      if (!StringUtil2.LC(location))
      {
        if (new OAuthSettingsFile(columnsPath).i() || scripts.HasScript(columnsScript))
          return SchemaSource.TableColumns;
        else
          return !SchemaRows.HasSchemaDefinition(location, scripts) ? SchemaSource.Table : SchemaSource.Data;
      }
      else
        return scripts.HasScript(columnsScript) ? SchemaSource.TableColumns : (!SchemaRows.HasSchemaDefinition(location, scripts) ? SchemaSource.Table : SchemaSource.Data);
    }

    /// <summary>
    /// Checks for sys_data.rsd as a file at the location and in the script registry, or only in the
    /// registry when StringUtil2.LC(location) is true.
    /// </summary>
    public static bool HasSchemaDefinition(string location, ScriptRegistry scripts)
    {
      string dataScript = "sys_data.rsd";
      string dataPath = StringUtil2.g(location, dataScript);
      bool flag;
      if (StringUtil2.LC(location))
        flag = scripts.HasScript(dataScript);
      else
        flag = new OAuthSettingsFile(dataPath).i() || scripts.HasScript(dataScript);
      return flag;
    }

    internal static string GetTableName(AttributeItemBase row)
    {
      return row.GetAttr("TableName");
    }

    internal static string GetId(AttributeItemBase row)
    {
      return row.GetAttr("Id");
    }

    /// <summary>
    /// Prefers COLUMN_NAME and falls back to ColumnName when that attribute yields null, so rows
    /// from either naming style can be read.
    /// </summary>
    internal static string GetColumnName(AttributeItemBase row)
    {
      string str = row.GetAttr("COLUMN_NAME");
      if (str == null)
        str = row.GetAttr("ColumnName");
      return str;
    }

    internal static int GetOrdinal(AttributeItemBase row)
    {
      return StringUtil2.kQ(row.GetAttr("Ordinal"));
    }

    internal static bool GetIsNullable(AttributeItemBase row)
    {
      return StringUtil2.Nx(StringUtil2.km(ConnectionStringCodec.g(row.GetAttr("IsNullable"), typeof (bool), "")), false);
    }

    internal static int GetColumnSize(AttributeItemBase row)
    {
      return StringUtil2.kQ(row.GetAttr("ColumnSize"));
    }

    internal static string GetSystemDataType(AttributeItemBase row)
    {
      return row.GetAttr("SystemDataType");
    }

    internal static Type GetSystemType(AttributeItemBase row)
    {
      return (Type) ConnectionStringCodec.g(row.GetAttr("SystemDataType"), typeof (Type), "");
    }

    internal static bool GetIsGenerated(AttributeItemBase row)
    {
      return StringUtil2.Nx(StringUtil2.km(ConnectionStringCodec.g(row.GetAttr("IS_GENERATEDCOLUMN"), typeof (bool), "")), false);
    }

    internal static bool GetIsKey(AttributeItemBase row)
    {
      return StringUtil2.Nx(row.GetAttr("IsKey"), false);
    }

    /// <summary>
    /// An explicit IsOwnedByDB attribute wins; without it a column counts as owned by the database
    /// only when it is both a key and read-only.
    /// </summary>
    internal static bool IsOwnedByDb(AttributeItemBase row)
    {
      if (row.GetAttr("IsOwnedByDB") == null)
        return SchemaRows.GetIsKey(row) && SchemaRows.GetIsReadOnly(row);
      else
        return StringUtil2.Nx(row.GetAttr("IsOwnedByDB"), false);
    }

    internal static string GetBaseServerName(AttributeItemBase row)
    {
      return row.GetAttr("BaseServerName");
    }

    internal static string GetBaseSchemaName(AttributeItemBase row)
    {
      return row.GetAttr("BaseSchemaName");
    }

    internal static string GetBaseCatalogName(AttributeItemBase row)
    {
      return row.GetAttr("BaseCatalogName");
    }

    internal static string GetBaseTableName(AttributeItemBase row)
    {
      return row.GetAttr("BaseTableName");
    }

    internal static string GetBaseColumnName(AttributeItemBase row)
    {
      return row.GetAttr("BaseColumnName");
    }

    internal static string GetDescription(AttributeItemBase row)
    {
      return row.GetAttr("Description");
    }

    internal static bool GetIsExpression(AttributeItemBase row)
    {
      return StringUtil2.Nx(StringUtil2.km(ConnectionStringCodec.g(row.GetAttr("IsExpression"), typeof (bool), "")), false);
    }

    internal static bool GetIsReadOnly(AttributeItemBase row)
    {
      return StringUtil2.Nx(StringUtil2.km(ConnectionStringCodec.g(row.GetAttr("IsReadOnly"), typeof (bool), "")), false);
    }

    internal static bool GetIsUnique(AttributeItemBase row)
    {
      return StringUtil2.Nx(StringUtil2.km(ConnectionStringCodec.g(row.GetAttr("IsUnique"), typeof (bool), "")), false);
    }

    /// <summary>
    /// Returns true on the first filter whose name matches the row's info:name with Include or All
    /// access. Exclude filters never cause a match, and an empty list returns false.
    /// </summary>
    public static bool MatchesColumnFilter(ItemList<ColumnFilter> filters, AttributeItemBase row)
    {
      string attr = row.GetAttr("info:name");
      using (ItemEnumerator<ColumnFilter> enumerator = filters.m())
      {
        while (enumerator.MoveNext())
        {
          ColumnFilter filter = enumerator.Current;
          if ((StringUtil2.NT(filter.ColumnName, attr) && ((filter.Access == ColumnAccess.Include) || (filter.Access == ColumnAccess.All))))
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Only the exact, case-sensitive type names "decimal" and "double" get a default scale of 6;
    /// every other type gets 0.
    /// </summary>
    internal static int GetDefaultScale(AttributeItemBase row)
    {
      return (!(SchemaRows.GetSystemDataType(row).Equals("decimal") || SchemaRows.GetSystemDataType(row).Equals("double")) ? 0 : 6);
    }

    internal static ItemList<AttributeItemBase> WrapRows(ICollection<AttributeItemBase> rows)
    {
      ItemList<AttributeItemBase> result = new ItemList<AttributeItemBase>();
      foreach (AttributeItemBase source in rows)
      {
        // Each source is cast to DataRecordItem, so an item of any other AttributeItemBase type
        // raises InvalidCastException.
        AttributeItemBase copy = new DataRecordItem(DataRecordHelper.H(((DataRecordItem) source).T(), false), true);
        result.Add(copy);
      }
      return result;
    }

    /// <summary>
    /// Field names are taken first, then optionally renamed, and then every row is read. The reader
    /// is closed in the finally block even when reading throws.
    /// </summary>
    public static ItemList<AttributeItemBase> ReadSchemaRows(IDataReader reader, DataConnection connection)
    {
      ItemList<AttributeItemBase> result = new ItemList<AttributeItemBase>();
      try
      {
        DataTable schemaTable = reader.GetSchemaTable();
        string[] strArray = new string[reader.FieldCount];
        for (int index = 0; index < strArray.Length; ++index)
          strArray[index] = reader.GetName(index);
        // With UseInternalName on, each field whose schema row has a BaseTableName is renamed to
        // that table's InternalColumnName. This assumes that schema table row index matches field
        // index.
        if (GoogleProviderRegistry.ProviderOptions.B("UseInternalName"))
        {
          StringMap<string, StringMap<string, string>> tableMaps = new StringMap<string, StringMap<string, string>>();
          for (int index = 0; index < strArray.Length; ++index)
          {
            string baseTable = schemaTable.Rows[index]["BaseTableName"] as string;
            if (!(StringUtil2.LC(baseTable) || StringUtil2.LC(strArray[index])))
            {
              baseTable = baseTable.ToLower();
              // Column lookups are cached per lowercased base table, so connection.ar runs once
              // for each table rather than once for each field.
              if (!tableMaps.ContainsKey(baseTable))
              {
                ItemList<AttributeItemBase> tableColumns = connection.ar(baseTable, SchemaProvider.LookupMode.ByTable);
                StringMap<string, string> nameMap = new StringMap<string, string>();
                using (ItemEnumerator<AttributeItemBase> enumerator = tableColumns.m())
                {
                  while (enumerator.MoveNext())
                  {
                    AttributeItemBase column = enumerator.Current;
                    string columnName = SchemaRows.GetColumnName(column);
                    string internalName = column.GetAttr("InternalColumnName");
                    // Columns lacking either name are skipped, so fields mapping to them keep
                    // their reader names.
                    if (!(StringUtil2.LC(columnName) || StringUtil2.LC(internalName)))
                      nameMap.O(columnName, internalName);
                  }
                }
                tableMaps.O(baseTable, nameMap);
              }
              if (tableMaps.ContainsKey(baseTable) && tableMaps.A(baseTable).ContainsKey(strArray[index]))
                strArray[index] = tableMaps.A(baseTable).A(strArray[index]);
            }
          }
        }
        while (reader.Read())
        {
          DataRecordHelper helper = new DataRecordHelper();
          DataRecordItem item = new DataRecordItem(helper);
          item.u(true);
          for (int index = 0; index < strArray.Length; ++index)
          {
            string str1 = strArray[index];
            object obj = reader.GetValue(index);
            // Null and DBNull values are stored as empty strings, so a missing value is
            // indistinguishable from a real empty string.
            if (obj == null || obj == DBNull.Value)
              obj = "";
            string str2 = StringUtil2.Lj(str1);
            item.SetAttr(str2, StringUtil2.km(obj));
          }
          result.Add(item);
        }
        return result;
      }
      finally
      {
        // Exceptions from Close are swallowed so that a close failure neither replaces the
        // returned result nor hides an exception thrown while reading.
        try
        {
          reader.Close();
        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>
    /// Applies the same conversion as the row loop in ReadSchemaRows, with names taken from the
    /// DataTable columns and with no internal-name mapping.
    /// </summary>
    public static ItemList<AttributeItemBase> ReadDataTableRows(DataTable table)
    {
      ItemList<AttributeItemBase> result = new ItemList<AttributeItemBase>();
      foreach (DataRow dataRow in table.Rows)
      {
        DataRecordHelper helper = new DataRecordHelper();
        DataRecordItem item = new DataRecordItem(helper);
        item.u(true);
        for (int index = 0; index < table.Columns.Count; ++index)
        {
          string str1 = table.Columns[index].ColumnName;
          object obj = dataRow[index];
          if (obj == null || obj == DBNull.Value)
            obj = "";
          string str2 = StringUtil2.Lj(str1);
          item.SetAttr(str2, StringUtil2.km(obj));
        }
        result.Add(item);
      }
      return result;
    }

    /// <summary>
    /// A null or empty column passes without any check. Otherwise the normalized name must match a
    /// known column or a pattern, or a QueryException is thrown.
    /// </summary>
    public static void ValidateQueryColumn(string column, ItemList<AttributeItemBase> columns, ItemList<AttributeItemBase> patterns, string tableName)
    {
      if (column == null || column.Length <= 0)
        return;
      column = SchemaRows.NormalizeColumnName(column);
      using (ItemEnumerator<AttributeItemBase> enumerator = columns.m())
      {
        while (enumerator.MoveNext())
        {
          if (StringUtil2.NT(column, SchemaRows.GetColumnName(enumerator.Current)))
            return;
        }
      }
      using (ItemEnumerator<AttributeItemBase> enumerator = patterns.m())
      {
        while (enumerator.MoveNext())
        {
          string str1 = SchemaRows.GetColumnName(enumerator.Current);
          if (str1 == null)
            continue;
          if ("*".Equals(str1))
            return;
          // A trailing "*" is a case-insensitive prefix match, so "Attendee*" accepts
          // "attendees_count", and a lone "*" accepts any column.
          if (str1.EndsWith("*"))
          {
            string str2 = (str1.ToLower()).Substring(0, str1.Length - 1);
            if ((column.ToLower()).StartsWith(str2))
              return;
          }
          if (StringUtil2.NT(column, str1))
            return;
        }
      }
      throw LocalizedText.m("QueryException", "Unrecognized column [{0}] in query for table [{1}].", column, tableName);
    }

    /// <summary>
    /// A '#' takes precedence over '.'. With a '#', the index of the last one bounds the text
    /// passed to OptionMatcher.m; otherwise the index after the last '.' is passed to
    /// OptionMatcher.L; a name with neither is returned unchanged.
    /// </summary>
    private static string NormalizeColumnName(string column)
    {
      int num = column.LastIndexOf('#');
      if (num > -1)
        return OptionMatcher.m(column, 0, num);
      num = column.LastIndexOf('.');
      if (num > -1)
        return  OptionMatcher.L(column, num + 1);
      return column;
    }
  }
}
