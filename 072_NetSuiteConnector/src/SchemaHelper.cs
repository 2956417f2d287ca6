/*
 * Static helpers that build and read schema rows for tables, procedures and columns, choose where
 * schema information is taken from, parse select-list rules and check column names in queries.
 * BuildColumnRow is the core builder: the three CreateColumnRow variants only supply defaults
 * before calling it, and BuildColumnRows feeds it the field names of a result row. The Get and Is
 * readers use the same key names that BuildColumnRow passes to bu, with fallbacks such as
 * IsOwnedByDb deriving a value when that key is absent. ParseSelectList turns a rule string into
 * SelectColumn entries, which FilterColumns and MatchesInfoColumn then match against forms and
 * names. ColumnNames and ColumnTypes are parallel arrays set once by the static constructor.
 */
namespace NetSuiteConnector
{
  internal class SchemaHelper
  {
    /// <summary>
    /// Thirty schema column names set by the static constructor; entry i pairs with ColumnTypes[i],
    /// so both arrays must keep the same length and order.
    /// </summary>
    public static string[] ColumnNames;
    public static System.Type[] ColumnTypes;
    /// <summary>
    /// ParseSelectList turns these characters into the separator string for rule entries; the
    /// static constructor sets it again to the same single ';'.
    /// </summary>
    public static char[] Separators = new char[] {
            ';'};


    public static SearchRecord CreateObjectInfo(string catalog, string schema, string name, ObjectKind kind, string properties)
    {
      SearchRecord info = RowFactory.X();
      info.bu("Id", name);
      info.bu("TableName", name);
      info.bu("CatalogName", catalog);
      info.bu("SchemaName", schema);
      // Only Table and View get their own type text; any other ObjectKind is given
      // "STORED_PROCEDURE".
      if (kind == ObjectKind.Table)
      {
        info.bu("Type", "TABLE");
      }
      else
      {
        if (kind == ObjectKind.View)
        {
          info.bu("Type", "VIEW");
        }
        else
        {
          info.bu("Type", "STORED_PROCEDURE");
        }
      }
      info.bu("Properties", properties);
      return info;
    }
    public static SearchRecord CreateProcedureInfo(string catalog, string schema, string name)
    {
      SearchRecord info = RowFactory.X();
      info.bu("Id", name);
      info.bu("ProcedureName", name);
      info.bu("CatalogName", catalog);
      info.bu("SchemaName", schema);
      return info;
    }
    public static SearchRecord CreateColumnRow(string catalog, string schema, string table, string column, int ordinal, string dataType, bool isKey, bool isReadOnly)
    {
      // Defaults: size "2000", nullable null (so nullability follows isKey and isReadOnly), empty
      // description, properties and scale, not generated, not hidden, and a null ownedByDb, so no
      // IsOwnedByDB entry is written and IsOwnedByDb later derives it.
      SearchRecord row = BuildColumnRow(catalog, schema, table, column, "2000", ordinal, dataType, isKey, isReadOnly, (string)null, "", "", "", false, (string)null, false);
      return row;
    }
    public static SearchRecord CreateColumnRowWithDescription(string catalog, string schema, string table, string column, int ordinal, string dataType, bool isKey, bool isReadOnly, string description)
    {
      SearchRecord row = BuildColumnRow(catalog, schema, table, column, "2000", ordinal, dataType, isKey, isReadOnly, (string)null, description, "", "", false, (string)null, false);
      return row;
    }
    public static SearchRecord CreateColumnRowFull(string catalog, string schema, string table, string column, string size, int ordinal, string dataType, bool isKey, bool isReadOnly, string nullable, string description, string properties, string scale)
    {
      SearchRecord row = BuildColumnRow(catalog, schema, table, column, size, ordinal, dataType, isKey, isReadOnly, nullable, description, properties, scale, false, (string)null, false);
      return row;
    }
    /// <summary>
    /// Size sets precision, which caps scale, and dataType picks which size and precision entries
    /// are used. Types Int32, Double, Int64 and Decimal get fixed sizes 4, 8, 8 and 17 with the
    /// derived precision and scale; every other type gets the possibly capped size with precision
    /// and scale of 255.
    /// </summary>
    public static SearchRecord BuildColumnRow(string catalog, string schema, string table, string column, string size, int ordinal, string dataType, bool isKey, bool isReadOnly, string nullable, string description, string properties, string scale, bool isGenerated, string ownedByDb, bool isHidden)
    {
      RowStore store = new RowStore();
      IRecordMarker marker = new IRecordMarker(store);
      marker.w(true);
      SearchRecord row = marker;
      int columnSize, precision, numericScale, maxKeySize;
      bool isNullable;
      System.Data.DbType dbType;
      string nullableText;
      // A null or empty size is treated as "2000".
      if (!(size != null && size.Length > 0))
      {
        size = "2000";
      }
      try
      {
        columnSize = ValueConverter.L(size);
      }
      catch(System.Exception)
      {
        columnSize = ValueConverter.L("2000");
      }
      // Precision is the size clamped to 1..38: size "4000" gives 38, "10" gives 10, "0" gives 1.
      // It comes from the size, not the type, so an Int32 column with the default size still
      // reports 38.
      precision = System.Math.Max(1, System.Math.Min(columnSize, 38));
      numericScale = 6;
      if (scale != null && scale.Length > 0)
      {
        numericScale = ValueConverter.L(scale);
      }
      // Scale defaults to 6 and can never exceed precision: size "3" with no scale gives precision
      // 3 and scale 3.
      numericScale = System.Math.Min(precision, numericScale);
      // Key columns whose dataType passes the Lc check against "string" have their size capped by
      // the MaxPrimaryKeyColumnSize setting when it is positive, otherwise by 255; size "2000"
      // becomes 255 when the setting is 0. Only the default branch of the switch below uses this
      // size.
      if (isKey && ValueHelper.Lc("string", dataType))
      {
        maxKeySize = AppSettings.I.Y("MaxPrimaryKeyColumnSize");
        if (maxKeySize > 0)
        {
          columnSize = System.Math.Min(maxKeySize, columnSize);
        }
        else
        {
          columnSize = System.Math.Min(255, columnSize);
        }
      }
      // An explicit nullable string decides; without one, key or read-only columns are
      // non-nullable and all others nullable.
      isNullable = nullable != null ? BoolParser.O(nullable) : (isKey || isReadOnly) ? false : true;
      row.bu("IsKey", ValueHelper.sA(isKey));
      row.bu("IsReadOnly", ValueHelper.sA(isReadOnly));
      row.bu("IsHidden", ValueHelper.sA(isHidden));
      // A null ownedByDb leaves the entry out, so IsOwnedByDb falls back to key AND read-only for
      // this row.
      if (ownedByDb != null)
      {
        row.bu("IsOwnedByDB", ownedByDb);
      }
      dbType = ValueConverter.D(ValueConverter.O(dataType));
      nullableText = isNullable ? "true" : "false";
      // Row id combines table and column, e.g. table "Customer" and column "Email" give
      // "[Customer][Email]".
      row.bu("Id", string.Format("[{0}][{1}]", table, column));
      row.bu("ColumnName", column);
      row.bu("ColumnOrdinal", "" + ordinal);
      row.bu("Ordinal", "" + ordinal);
      row.bu("TableName", table);
      row.bu("BaseServerName", "");
      row.bu("BaseSchemaName", schema);
      row.bu("BaseCatalogName", catalog);
      row.bu("BaseTableName", table);
      row.bu("BaseColumnName", column);
      row.bu("IsLong", "false");
      row.bu("IsRowVersion", "false");
      row.bu("SystemDataType", dataType);
      row.bu("DataType", dataType);
      row.bu("IsNullable", nullableText);
      // Concatenating a bool produces "True" or "False", unlike the lowercase "true"/"false" used
      // for IsNullable and AllowDBNull.
      row.bu("IsDBGenerated", "" + isGenerated);
      row.bu("IsExpression", "false");
      row.bu("Description", description);
      row.bu("IsAutoIncrement", "false");
      row.bu("IsUnique", ValueHelper.sA(isKey));
      row.bu("NonVersionedProviderType", "" + (int)ValueConverter.D(ValueConverter.O(dataType)));
      row.bu("AllowDBNull", nullableText);
      row.bu("ProviderType", "" + (int)ValueConverter.D(ValueConverter.O(dataType)));
      row.bu("Properties", properties);
      // One more than ordinal, so when callers count from 0, as BuildColumnRows does, ordinal 0
      // gives ORDINAL_POSITION 1.
      row.bu("ORDINAL_POSITION", "" + (ordinal + 1));
      switch (dbType)
      {
        case System.Data.DbType.Int32:
        {
          row.bu("ColumnSize", "4");
          row.bu("NumericPrecision", "" + precision);
          row.bu("NumericScale", "" + numericScale);
          break;
        }
        case System.Data.DbType.Double:
        case System.Data.DbType.Int64:
        {
          row.bu("ColumnSize", "8");
          row.bu("NumericPrecision", "" + precision);
          row.bu("NumericScale", "" + numericScale);
          break;
        }
        case System.Data.DbType.Decimal:
        {
          row.bu("ColumnSize", "17");
          row.bu("NumericPrecision", "" + precision);
          row.bu("NumericScale", "" + numericScale);
          break;
        }
        default:
        {
          row.bu("ColumnSize", "" + columnSize);
          row.bu("NumericPrecision", "" + 255);
          row.bu("NumericScale", "" + 255);
          break;
        }
      }
      return row;
    }
    public static bool HasCacheSuffix(string tableName)
    {
      // The name and suffix are both lowercased before comparing, so "Orders#CACHE" matches; a
      // null name throws NullReferenceException.
      bool result = tableName.ToLower().EndsWith("#Cache".ToLower());
      return result;
    }
    public static bool HasTempSuffix(string tableName)
    {
      bool result = tableName.ToLower().EndsWith("#Temp".ToLower());
      return result;
    }
    public static bool HasDeletedSuffix(string tableName)
    {
      bool result = tableName.ToLower().EndsWith("#Deleted".ToLower());
      return result;
    }
    /// <summary>
    /// Only the first matching suffix is handled, tested in the order #Cache, #Deleted, #Temp. The
    /// length passed is the name length minus the suffix length, e.g. 12 - 6 = 6 for
    /// "Orders#Cache". The TableNameDelimiter setting is consulted only when no suffix matched, and
    /// then the first occurrence of the delimiter sets the cut point.
    /// </summary>
    public static string StripTableSuffix(string tableName)
    {
      if (HasCacheSuffix(tableName))
      {
        return StringHelper.s(tableName, 0, tableName.Length - "#Cache".Length);
      }
      if (HasDeletedSuffix(tableName))
      {
        return StringHelper.s(tableName, 0, tableName.Length - "#Deleted".Length);
      }
      if (HasTempSuffix(tableName))
      {
        return StringHelper.s(tableName, 0, tableName.Length - "#Temp".Length);
      }
      string delimiter = AppSettings.I.P("TableNameDelimiter", "");
      if (!delimiter.Equals(""))
      {
        int index = tableName.IndexOf(delimiter);
        if (index > -1)
        {
          return StringHelper.s(tableName, 0, index);
        }
      }
      return tableName;
    }
    /// <summary>
    /// Filter out column rules that do not appy to this form of the table.
    /// </summary>
    public static ResultList<SelectColumn> FilterColumns(string selectList, string form)
    {
      ResultList<SelectColumn> columns = ParseSelectList(selectList);
      ResultList<SelectColumn> filtered = new ResultList<SelectColumn>();
      ResultEnumerator<SelectColumn> enumerator = columns.r();
      try
      {
        while (enumerator.MoveNext())
        {
          SelectColumn column = enumerator.Current;
          // Rules parsed from a bare "*" entry carry Table "*" and are kept for every form.
          if ((ValueHelper.Lc(form, column.Table)) || (column.Table.Equals("*")))
          {
            filtered.Add(column);
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((System.IDisposable)enumerator).Dispose();
        }
      }
      return filtered;
    }
    public static ResultList<SelectColumn> ParseSelectList(string selectList)
    {
      ResultList<SelectColumn> columns = new ResultList<SelectColumn>();
      if (ValueHelper.sR(selectList))
      {
        return columns;
      }
      // Each entry has the shape form=name,name,... and the form part becomes the Table of every
      // SelectColumn built from it.
      string[] entries = ValueHelper.D(selectList, true, new string(Separators));
      foreach (string entry in entries)
      {
        string[] parts = StringHelper.r(entry, "=");
        SelectColumn column;
        // An entry whose form part is "*" adds one FormAll rule and returns at once: rules from
        // earlier entries stay in the list, and later entries are never parsed.
        if (parts[0].Equals("*"))
        {
          column = new SelectColumn();
          column.Name = "*";
          column.Kind = ColumnKind.FormAll;
          column.Table = "*";
          columns.Add(column);
          return columns;
        }
        string[] names = ValueHelper.LB(parts[1], ',');
        foreach (string name in names)
        {
          ColumnKind kind;
          // Name kinds: "*" is FormAll, a name containing "-" is FormAndColumn, anything else is
          // FormOnly. For "Customer=Name,-Email", Name becomes FormOnly and Email becomes
          // FormAndColumn with the hyphen removed.
          if (name.Equals("*"))
          {
            kind = ColumnKind.FormAll;
          }
          else if (name.Contains("-"))
          {
            kind = ColumnKind.FormAndColumn;
          }
          else
          {
            kind = ColumnKind.FormOnly;
          }
          column = new SelectColumn();
          column.Name = ((name.IndexOf('-') > -1) ? name.Replace("-", "") : name);
          column.Kind = kind;
          column.Table = parts[0];
          columns.Add(column);
        }
      }
      return columns;
    }
    public static bool HasMatchingKeys(QueryPlan plan)
    {
      ColumnMap keys = new ColumnMap();
      // When plan.i is false no comparison is made and the result is true.
      if (!plan.i)
      {
        return true;
      }
      ResultEnumerator<DataRowItem> enumerator = plan.p.r();
      try
      {
        while (enumerator.MoveNext())
        {
          DataRowItem item = enumerator.Current;
          keys.Y(item.D(), 0);
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((System.IDisposable)enumerator).Dispose();
        }
      }
      // True only when the ColumnMap built from every item's D() reports a C() equal to
      // plan.Y().g().
      return keys.C() == plan.Y().g();
    }
    public static bool IsSingleStarSelect(QueryBuilder query)
    {
      ResultEnumerator<ProjectedColumn> enumerator = query.bfg.r();
      try
      {
        while (enumerator.MoveNext())
        {
          ProjectedColumn column = enumerator.Current;
          // The first "*" column decides: alone it returns true, alongside any other column it
          // throws a 400 error, and a query with no "*" returns false.
          if (column.V.Equals("*"))
          {
            if (query.bfg.g() > 1)
            {
              throw ProviderException.q(400, "'*' must be the only column in the query when used.");
            }
            return true;
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((System.IDisposable)enumerator).Dispose();
        }
      }
      return false;
    }
    public static ResultList<SearchRecord> BuildColumnRows(string catalog, string schema, ResultList<SearchRecord> rows, ColumnContext context)
    {
      ResultList<SearchRecord> result = new ResultList<SearchRecord>();
      // With no rows there are no field names to describe, so an empty list is returned.
      if (rows.g() < 1)
      {
        return result;
      }
      // Column names come from the first row only; each becomes a non-key, read-only "string"
      // column, so with CreateColumnRow's defaults every one has size 2000 and is non-nullable,
      // numbered from ordinal 0.
      string[] names = rows.N(0).np();
      int ordinal = 0;
      foreach (string name in names)
      {
        result.Add(CreateColumnRow(catalog, schema, context.F, name, ordinal++, "string", false, true));
      }
      return result;
    }
    /// <summary>
    /// Find out what kind of cache we should use.
    /// </summary>
    public static SchemaSource ResolveSchemaSource(string feature, SchemaProvider provider, string tableName)
    {
      // Checks run in a fixed order and the first hit wins: a #Deleted table uses NoCache; a
      // per-table .rsd file gives ModifiedTable; sys_tablecolumns.rsd gives AllTables; otherwise
      // existing sys_data.rsd gives NoCache, and ModifiedTable is the final default.
      if (tableName != null && tableName.Length > 0 && HasDeletedSuffix(tableName))
      {
        return SchemaSource.NoCache;
      }
      string columnsFile = "sys_tablecolumns.rsd";
      string columnsPath = ValueHelper.g(feature, columnsFile);
      if (tableName != null && tableName.Length > 0)
      {
        string tableFile = tableName + ".rsd";
        string tablePath = "";
        try
        {
          tablePath = ValueHelper.g(feature, tableFile);
        }
        catch(System.Exception)
        {
        }
        if ((tablePath.Length > 0 && new PathHelper(tablePath).e()) || provider.s(tableFile))
        {
          return SchemaSource.ModifiedTable;
        }
      }
      // The file path is tested with PathHelper.e only when feature passes the sR check; otherwise
      // provider.s alone decides.
      if (!ValueHelper.sR(feature))
      {
        if ((new PathHelper(columnsPath).e()) || provider.s(columnsFile))
        {
          return SchemaSource.AllTables;
        }
      }
      else
      {
        if (provider.s(columnsFile))
        {
          return SchemaSource.AllTables;
        }
      }
      if (HasDataSchema(feature, provider))
      {
        return SchemaSource.NoCache;
      }
      return SchemaSource.ModifiedTable;
    }
    /// <summary>
    /// Find out if we have any cached data at all, return true if we DO, false if we DO NOT.
    /// </summary>
    public static bool HasDataSchema(string feature, SchemaProvider provider)
    {
      string dataFile = "sys_data.rsd";
      string dataPath = ValueHelper.g(feature, dataFile);
      // As in ResolveSchemaSource, the path check is skipped when feature fails the sR check,
      // leaving provider.s to decide.
      if (!ValueHelper.sR(feature) && new PathHelper(dataPath).e())
      {
        return true;
      }
      return provider.s(dataFile);
    }
    internal static string GetTableName(SearchRecord record)
    {
      string value = record.nQ("TableName");
      return value;
    }
    internal static string GetRowId(SearchRecord record)
    {
      string value = record.nQ("Id");
      return value;
    }
    internal static string GetColumnName(SearchRecord record)
    {
      // Rows carrying COLUMN_NAME take precedence; ColumnName, the key BuildColumnRow writes, is
      // used only when nQ gives null.
      string value = record.nQ("COLUMN_NAME");
      if (value == null)
      {
        value = record.nQ("ColumnName");
      }
      return value;
    }
    internal static int GetOrdinal(SearchRecord record)
    {
      int value = ValueHelper.sK(record.nQ("Ordinal"));
      return value;
    }
    internal static bool IsNullableColumn(SearchRecord record)
    {
      object value = ValueConverter.m(record.nQ("IsNullable"), typeof(bool), "");
      bool result = ValueHelper.I(ValueHelper.sL(value), false);
      return result;
    }
    internal static int GetColumnSize(SearchRecord record)
    {
      int value = ValueHelper.sK(record.nQ("ColumnSize"));
      return value;
    }
    internal static string GetSystemDataType(SearchRecord record)
    {
      string value = record.nQ("SystemDataType");
      return value;
    }
    internal static System.Type GetClrType(SearchRecord record)
    {
      object value = ValueConverter.m(record.nQ("SystemDataType"), typeof(System.Type), "");
      System.Type type = (System.Type)value;
      return type;
    }
    internal static bool IsGeneratedColumn(SearchRecord record)
    {
      object value = ValueConverter.m(record.nQ("IS_GENERATEDCOLUMN"), typeof(bool), "");
      bool result = ValueHelper.I(ValueHelper.sL(value), false);
      return result;
    }
    internal static bool IsKeyColumn(SearchRecord record)
    {
      string value = record.nQ("IsKey");
      bool result = ValueHelper.I(value, false);
      return result;
    }
    internal static bool IsOwnedByDb(SearchRecord record)
    {
      bool result;
      // Rows built with a null ownedByDb have no IsOwnedByDB entry, so ownership is then derived
      // as key AND read-only.
      if (record.nQ("IsOwnedByDB") == null)
      {
        result = (IsKeyColumn(record)) && (IsReadOnlyColumn(record));
      }
      else
      {
        result = ValueHelper.I(record.nQ("IsOwnedByDB"), false);
      }
      return result;
    }
    internal static string GetBaseServerName(SearchRecord record)
    {
      string value = record.nQ("BaseServerName");
      return value;
    }
    internal static string GetBaseSchemaName(SearchRecord record)
    {
      string value = record.nQ("BaseSchemaName");
      return value;
    }
    internal static string GetBaseCatalogName(SearchRecord record)
    {
      string value = record.nQ("BaseCatalogName");
      return value;
    }
    internal static string GetBaseTableName(SearchRecord record)
    {
      string value = record.nQ("BaseTableName");
      return value;
    }
    internal static string GetBaseColumnName(SearchRecord record)
    {
      string value = record.nQ("BaseColumnName");
      return value;
    }
    internal static string GetDescription(SearchRecord record)
    {
      string value = record.nQ("Description");
      return value;
    }
    internal static bool IsExpressionColumn(SearchRecord record)
    {
      object value = ValueConverter.m(record.nQ("IsExpression"), typeof(bool), "");
      bool result = ValueHelper.I(ValueHelper.sL(value), false);
      return result;
    }
    internal static bool IsReadOnlyColumn(SearchRecord record)
    {
      object value = ValueConverter.m(record.nQ("IsReadOnly"), typeof(bool), "");
      bool result = ValueHelper.I(ValueHelper.sL(value), false);
      return result;
    }
    internal static bool IsUniqueColumn(SearchRecord record)
    {
      object value = ValueConverter.m(record.nQ("IsUnique"), typeof(bool), "");
      bool result = ValueHelper.I(ValueHelper.sL(value), false);
      return result;
    }
    public static bool MatchesInfoColumn(ResultList<SelectColumn> columns, SearchRecord record)
    {
      string name = record.nQ("info:name");
      ResultEnumerator<SelectColumn> enumerator = columns.r();
      try
      {
        while (enumerator.MoveNext())
        {
          SelectColumn column = enumerator.Current;
          // A rule that is not FormAndColumn matches any record, so a list holding any FormOnly or
          // FormAll rule returns true for every record; an empty list returns false.
          if ((ValueHelper.Lc(column.Name, name)) || (column.Kind != ColumnKind.FormAndColumn))
          {
            return true;
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((System.IDisposable)enumerator).Dispose();
        }
      }
      return false;
    }
    internal static int GetDecimalScale(SearchRecord record)
    {
      int scale;
      // The type names are compared exactly, so "Decimal" or "DOUBLE" count as other types and
      // give scale 0; a row with no SystemDataType throws NullReferenceException.
      bool isOther = !GetSystemDataType(record).Equals("decimal") && !GetSystemDataType(record).Equals("double");
      if (!isOther)
      {
        scale = 6;
      }
      else
      {
        scale = 0;
      }
      return scale;
    }
    internal static ResultList<SearchRecord> WrapRows(System.Collections.Generic.ICollection<SearchRecord> rows)
    {
      ResultList<SearchRecord> result = new ResultList<SearchRecord>();
      foreach (SearchRecord row in rows)
      {
        // Each row is cast to IRecordMarker, so any other SearchRecord implementation throws
        // InvalidCastException.
        SearchRecord copy = new IRecordMarker(RowStore.s(((IRecordMarker)row).s(), false), true);
        result.Add(copy);
      }
      return result;
    }
    public static ResultList<SearchRecord> ReadRows(System.Data.IDataReader reader, TableResolver resolver)
    {
      ResultList<SearchRecord> rows;
      try
      {
        rows = new ResultList<SearchRecord>();
        // Row i of the schema table describes field i, which lets the loop below pair each field
        // name with its BaseTableName.
        System.Data.DataTable schemaTable = reader.GetSchemaTable();
        string[] names = new string[reader.FieldCount];
        for (int i = 0; i < names.Length; i++)
        {
          names[i] = reader.GetName(i);
        }
        // When the UseInternalName setting holds, field names are replaced with the
        // InternalColumnName from the source table's metadata wherever one is defined.
        if (AppSettings.I.j("UseInternalName"))
        {
          ColumnCache<string, ColumnCache<string, string>> internalNames = new ColumnCache<string, ColumnCache<string, string>>();
          for (int i = 0; i < names.Length; i++)
          {
            string table = schemaTable.Rows[i]["BaseTableName"] as string;
            if (!ValueHelper.sR(table) && !ValueHelper.sR(names[i]))
            {
              // Table names are lowercased so metadata for each table is fetched from the resolver
              // once, however its fields spell it.
              table = table.ToLower();
              if (!internalNames.ContainsKey(table))
              {
                ResultList<SearchRecord> metadata = resolver.Od(table, ProviderMode.Fv.GetMetadataForSourcedColumn);
                ColumnCache<string, string> map = new ColumnCache<string, string>();
                ResultEnumerator<SearchRecord> enumerator = metadata.r();
                try
                {
                  while (enumerator.MoveNext())
                  {
                    SearchRecord column = enumerator.Current;
                    string columnName = GetColumnName(column);
                    string internalName = column.nQ("InternalColumnName");
                    if (!ValueHelper.sR(columnName) && !ValueHelper.sR(internalName))
                    {
                      map.P(columnName, internalName);
                    }
                  }
                }
                finally
                {
                  if (enumerator != null)
                  {
                    ((System.IDisposable)enumerator).Dispose();
                  }
                }
                internalNames.P(table, map);
              }
              // Fields without an internal name in the map keep their reader name.
              if ((internalNames.ContainsKey(table)) && (internalNames.O(table).ContainsKey(names[i])))
              {
                names[i] = internalNames.O(table).O(names[i]);
              }
            }
          }
        }
        while (reader.Read())
        {
          RowStore store = new RowStore();
          IRecordMarker marker = new IRecordMarker(store);
          marker.w(true);
          SearchRecord row = marker;
          for (int i = 0; i < names.Length; i++)
          {
            string name = names[i];
            object value = reader.GetValue(i);
            // Null and DBNull values are stored as empty strings, so the row makes no distinction
            // between a database null and an empty value.
            if ((value == null) || (value == System.DBNull.Value))
            {
              value = "";
            }
            string key = ValueHelper.sU(name);
            row.bu(key, ValueHelper.sL(value));
          }
          rows.Add(row);
        }
      }
      finally
      {
        // The reader is closed even when reading fails, and any error from Close is swallowed so
        // the original exception, if any, is the one that surfaces.
        try
        {
          reader.Close();
        }
        catch (System.Exception)
        {
        }
      }
      return rows;
    }
    /// <summary>
    /// Converts rows the same way as ReadRows, with DBNull stored as empty text, but takes names
    /// straight from the DataTable columns with no internal-name mapping.
    /// </summary>
    public static ResultList<SearchRecord> ReadDataTableRows(System.Data.DataTable table)
    {
      ResultList<SearchRecord> rows = new ResultList<SearchRecord>();
      foreach (System.Data.DataRow dataRow in table.Rows)
      {
        RowStore store = new RowStore();
        IRecordMarker marker = new IRecordMarker(store);
        marker.w(true);
        SearchRecord row = marker;
        for (int i = 0; i < table.Columns.Count; i++)
        {
          string name = table.Columns[i].ColumnName;
          object value = dataRow[i];
          if ((value == null) || (value == (object)System.DBNull.Value))
          {
            value = "";
          }
          string key = ValueHelper.sU(name);
          row.bu(key, ValueHelper.sL(value));
        }
        rows.Add(row);
      }
      return rows;
    }
    public static void ValidateColumnAccess(string column, ResultList<SearchRecord> knownColumns, ResultList<SearchRecord> allowedColumns, string tableName)
    {
      // A null or empty column name is not checked at all.
      if (!(column != null && column.Length > 0))
      {
        return;
      }
      // "Customer.Email" is trimmed to "Email", the text after the last '.'.
      column = TrimColumnQualifier(column);
      ResultEnumerator<SearchRecord> enumerator = knownColumns.r();
      try
      {
        while (enumerator.MoveNext())
        {
          SearchRecord known = enumerator.Current;
          if (ValueHelper.Lc(column, GetColumnName(known)))
          {
            return;
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((System.IDisposable)enumerator).Dispose();
        }
      }
      // Only names missing from knownColumns reach the allow rules; a rule with no column name is
      // skipped.
      enumerator = allowedColumns.r();
      try
      {
        while (enumerator.MoveNext())
        {
          SearchRecord rule = enumerator.Current;
          string allowed = GetColumnName(rule);
          if (allowed == null)
          {
            continue;
          }
          if ("*".Equals(allowed))
          {
            return;
          }
          // A trailing "*" is a case-insensitive prefix rule: "cust*" lets "CustomField" through
          // because "customfield" starts with "cust".
          if (allowed.EndsWith("*"))
          {
            string prefix = allowed.ToLower().Substring(0, allowed.Length - 1);
            if (column.ToLower().StartsWith(prefix))
            {
              return;
            }
          }
          if (ValueHelper.Lc(column, allowed))
          {
            return;
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((System.IDisposable)enumerator).Dispose();
        }
      }
      string kind = "QueryException";
      string message = "Unrecognized column [{0}] in query for table [{1}].";
      object[] args = new object[2];
      args[0] = column;
      args[1] = tableName;
      // Reached only when neither the known columns nor any allow rule accepted the name; the
      // message holds the trimmed column and the table name.
      throw QueryExceptionFactory.m(kind, message, args);
    }
    private static string TrimColumnQualifier(string column)
    {
      // A '#' takes precedence over a '.': the index of the last '#' is passed as the length, so
      // for "Email#Cache" it is 5. Only when there is no '#' is the text after the last '.' used.
      int index = column.LastIndexOf('#');
      if (index > -1)
      {
        return StringHelper.s(column, 0, index);
      }
      index = column.LastIndexOf('.');
      if (index > -1)
      {
        return StringHelper.L(column, index + 1);
      }
      return column;
    }
    static SchemaHelper()
    {
      // Names and types are filled index by index, e.g. index 11 is ColumnSize with int and index
      // 15 is SystemDataType with System.Type; adding an entry to one array needs the matching
      // entry at the same index in the other.
      string[] names = new string[30];
      names[0] = "Id";
      names[1] = "ColumnName";
      names[2] = "ColumnOrdinal";
      names[3] = "Ordinal";
      names[4] = "TableName";
      names[5] = "BaseServerName";
      names[6] = "BaseSchemaName";
      names[7] = "BaseCatalogName";
      names[8] = "BaseTableName";
      names[9] = "BaseColumnName";
      names[10] = "IsDBGenerated";
      names[11] = "ColumnSize";
      names[12] = "IsLong";
      names[13] = "IsKey";
      names[14] = "IsRowVersion";
      names[15] = "SystemDataType";
      names[16] = "DataType";
      names[17] = "IsNullable";
      names[18] = "IsExpression";
      names[19] = "IsHidden";
      names[20] = "IsReadOnly";
      names[21] = "Description";
      names[22] = "IsAutoIncrement";
      names[23] = "IsUnique";
      names[24] = "NonVersionedProviderType";
      names[25] = "AllowDBNull";
      names[26] = "ProviderType";
      names[27] = "NumericScale";
      names[28] = "NumericPrecision";
      names[29] = "ORDINAL_POSITION";
      ColumnNames = names;

      System.Type[] types = new System.Type[30];
      types[0] = typeof(string);
      types[1] = typeof(string);
      types[2] = typeof(int);
      types[3] = typeof(int);
      types[4] = typeof(string);
      types[5] = typeof(string);
      types[6] = typeof(string);
      types[7] = typeof(string);
      types[8] = typeof(string);
      types[9] = typeof(string);
      types[10] = typeof(bool);
      types[11] = typeof(int);
      types[12] = typeof(bool);
      types[13] = typeof(bool);
      types[14] = typeof(bool);
      types[15] = typeof(System.Type);
      types[16] = typeof(System.Type);
      types[17] = typeof(bool);
      types[18] = typeof(bool);
      types[19] = typeof(bool);
      types[20] = typeof(bool);
      types[21] = typeof(string);
      types[22] = typeof(bool);
      types[23] = typeof(bool);
      types[24] = typeof(int);
      types[25] = typeof(bool);
      types[26] = typeof(int);
      types[27] = typeof(int);
      types[28] = typeof(int);
      types[29] = typeof(int);
      ColumnTypes = types;
      char[] separators = new char[1];
      separators[0] = ';';
      Separators = separators;
    }
  }
}
