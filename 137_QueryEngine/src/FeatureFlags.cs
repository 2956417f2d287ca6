/*
 * Keeps an in-memory copy of table rows, filed under strings built from their primary-key values,
 * and runs SELECT, INSERT, UPDATE and DELETE against it; FeatureFlags is a separate switch. Each
 * public operation first calls LoadTable, which reads rows through QueryHelper.F and stores them
 * with their column set in a CachedTable, filed in the shared tables dictionary under a
 * GetTableKey string. Write operations work out the key values of the target row and require every
 * key column to be present. They then look the row up by its BuildRowKey string and add, replace
 * or remove that dictionary entry. Each returns a reader built from the affected count. GetColumns
 * reads column metadata from the cached entry once one exists, and from the connection before
 * that.
 */
namespace QueryEngine
{
  #region DataExpress
  using System;
  using System.Text;

  using System.ComponentModel.Design;
  using System.Data.Common;
  using System.Drawing.Design;
  using System.Security.Permissions;
  using System.Threading;
  using System.Runtime.InteropServices;

  using System.Xml.Schema;
  using System.Xml.Serialization;

  using System.Collections.Generic;

#endregion
  
  internal static class FeatureFlags
  {
    /// <summary>
    /// Always returns false as written, because the local it returns is set to false and never
    /// changed.
    /// </summary>
    public static bool IsEnabled()
    {
      bool StackFrameImpl = false;
      
      return StackFrameImpl;
    }
  }

  /// <summary>
  /// One instance serves one DataConnection. All cached tables, and the TypeMap used to format key
  /// values, live in its fields and are shared by every operation.
  /// </summary>
  internal sealed class TableCacheManager
  {
    private DataConnection connection;
    private TypeMap typeMap;
    /// <summary>
    /// Keyed by GetTableKey output. An entry appears only when LoadTable finds column info for the
    /// table, and Invalidate removes it.
    /// </summary>
    private Dictionary<String, CachedTable> tables;

    public TableCacheManager(DataConnection dataConnection)
    {
      connection = dataConnection;

      tables = new Dictionary<string, CachedTable>();
      // The same TypeMap instance is passed to every BuildRowKey call, so stored and looked-up row
      // keys go through identical value formatting.
      typeMap = dataConnection.GetLogFactory().JP();
      typeMap.B(true);
    }

    /// <summary>
    /// Tries two cached paths. If IsKeyOnlySelect holds, the whole table is reloaded and every row
    /// is returned. Otherwise, if TryGetKeyFilters can extract key filters, only the matching rows
    /// are returned. If neither path applies, the method returns null.
    /// </summary>
    public DataReader Select(JoinStatement statement, ExecutionContext context)
    {
      TableInfo table = statement.fu();
      DataReader result;
      // Called before any LoadTable here, so on a table's first use the columns come from the
      // connection rather than the cache.
      ColumnMetadataCollection columns = GetColumns(table, false);

      if (IsKeyOnlySelect(statement, columns))
      {
        // reload is true, so any cached entry is dropped and refetched before the full listing is
        // produced.
        LoadTable(table, true);
        result = SelectAll(statement, columns);
      }
      else
      {
        List<IDocumentNode> keyNodes;
        if (TryGetKeyFilters(statement, columns, context, out keyNodes))
        {
          // reload is false: an existing cached entry is reused as is.
          LoadTable(table, false);
          result = SelectByKeys(statement, columns, keyNodes);
        }
        else
        {
          result = null;
        }
      }

      return result;
    }

    /// <summary>
    /// Finds the key of the new row, re-reads that row through QueryHelper.F to get its full
    /// values, and checks that all key columns are present and that the key is not already cached.
    /// Only then does it add the row to the cached table.
    /// </summary>
    public DataReader Insert(InsertSelect statement, ExecutionContext context)
    {
      TableInfo table = statement.fu();

      LoadTable(table, false);

      ColumnMetadataCollection columns = GetColumns(table, false);
      IDocumentNode keyNode = null;

      List<IDocumentNode> keyNodes;

      // keyNode is still null at this point, so the lookup through QueryHelper.C on the table
      // always runs. A single returned node is taken as the key.
      if (keyNode == null)
      {
        QueryHelper.C(statement.fu(), connection, out keyNodes);
        if (keyNodes.Count == 1)
        {
          keyNode = keyNodes[0];
        }
      }

      if (keyNode == null)
      {
        // Fallback: a fresh node is filled from fJ() using a "{0}" template, and it becomes the
        // key only when QueryHelper.C reports success.
        IDocumentNode valueNode = ResultRowFactory.g();
        ReplParamTemplate template = ReplParamTemplate.epz.U();
        template.e("{0}");
        if (QueryHelper.C(statement.fJ(), context, template, columns, true,
                  valueNode))
        {
          keyNode = valueNode;
        }
      }

      // Stays empty unless exactly one non-null row comes back for the key. An empty context gives
      // an empty key node in BuildKeyNode.
      ExecutionContext rowValues = new ExecutionContext();
      
      if (keyNode != null)
      {
        IColumnInfo[] columnInfos;
        List<IDocumentNode> rowNodes =
          QueryHelper.F(connection, statement.fu(), columns, keyNode, out columnInfos);
        // Zero or several matching rows leave rowValues empty, so an ambiguous key never supplies
        // the row values.
        if (rowNodes.Count == 1 && rowNodes[0] != null)
        {
          rowValues =
            QueryHelper.C(rowNodes[0]);
        }
      }

      // Dictionary indexer: this throws KeyNotFoundException when LoadTable did not create an
      // entry, for example when the table name is empty or no column info came back.
      CachedTable cachedTable = tables[GetTableKey(table)];

      IDocumentNode keyValues = BuildKeyNode(table, rowValues);

      // Compares Gu("ColumnName") on the built key node with g() on the key-only column set. Any
      // difference means some key columns are absent, and the operation is rejected.
      if (keyValues.Gu("ColumnName") != GetColumns(table, true).g())
      {
        throw ErrorFactory2.g("MSCACHE",
                    "All primary keys are required to execute {0} operation.", "INSERT");
      }

      // Example: with a single key column holding "7", the row key is "7\0". The duplicate message
      // below shows it as "7|" because NULs are replaced with '|'.
      String rowKey = BuildRowKey(columns, keyValues, typeMap);

      if (FindRow(cachedTable.Rows, rowKey) != null)
      {
        throw ErrorFactory2.g("MSCACHE",
                    "Duplicate key '{0}' in '{1}' table cache was found.", rowKey == null ? "" : rowKey.Replace('\0', '|'), table.A());
      }

      // AddRow returns 1 when it stored the row and 0 when rowValues is null or empty.
      int count = AddRow(cachedTable.Rows, columns, rowValues, typeMap);

      // The affected count goes to QueryBuilder.x, and R() yields the reader returned to the
      // caller.
      DataReader result = new QueryBuilder(connection, null).x(count).R();

      return result;
    }

    /// <summary>
    /// filterKeys, built from fw(), name the existing row. The row's current values are re-read
    /// through QueryHelper.F, and UpdateRow then replaces the entry filed under the old key with
    /// one filed under the key of those values.
    /// </summary>
    public DataReader Update(DeleteStatement2 statement, ExecutionContext context)
    {
      TableInfo table = statement.fu();

      LoadTable(table, false);

      IDocumentNode keyNode = null;
      ColumnMetadataCollection columns = GetColumns(table, false);

      IDocumentNode filterKeys = ResultRowFactory.g();
      ReplParamTemplate template = ReplParamTemplate.epz.U();
      template.e("{0}");
      // Fills filterKeys from fw() against the full column set. The key string of the row to
      // replace is later built from this node.
      QueryHelper.C(columns, statement.fw(), context, template, filterKeys);

      if (filterKeys.Gu("ColumnName") != GetColumns(table, true).g())
      {
        throw ErrorFactory2.g("MSCACHE",
                    "All primary keys are required to execute {0} operation.", "UPDATE");
      }

      if (keyNode == null)
      {
        List<IDocumentNode> keyNodes;
        // A candidate from QueryHelper.C is accepted only when it is the sole result and carries
        // the same Gu("ColumnName") value as filterKeys.
        if (
            QueryHelper.C(statement.fu(), connection, out keyNodes) &&
            (keyNodes.Count == 1 && keyNodes[0].Gu("ColumnName") == filterKeys.Gu("ColumnName")))
        {
          keyNode = keyNodes[0];
        }
      }

      if (keyNode == null)
      {
        IDocumentNode valueNode = ResultRowFactory.g();
        // Same template and the same fw() source as filterKeys. The result is used only if its
        // Gu("ColumnName") matches.
        QueryHelper.C(columns, statement.fw(), context,
              template, valueNode);
        if (valueNode.Gu("ColumnName") == filterKeys.Gu("ColumnName"))
        {
          keyNode = valueNode;
        }
      }

      ExecutionContext rowValues = new ExecutionContext();
      
      if (keyNode != null)
      {
        IColumnInfo[] columnInfos;
        List<IDocumentNode> rowNodes =
          QueryHelper.F(connection, statement.fu(), columns, keyNode, out columnInfos);
        if (rowNodes.Count == 1 && rowNodes[0] != null)
        {
          rowValues =
            QueryHelper.C(rowNodes[0]);
        }
      }

      CachedTable cachedTable = tables[GetTableKey(table)];

      IDocumentNode keyValues = BuildKeyNode(table, rowValues);

      // Second check: the key entries taken from the re-read row must match filterKeys in
      // Gu("ColumnName"). An empty rowValues fails here whenever filterKeys is non-empty.
      if (keyValues.Gu("ColumnName") != filterKeys.Gu("ColumnName"))
      {
        throw ErrorFactory2.g("MSCACHE",
                    "All primary keys are required to execute {0} operation.", "UPDATE");
      }

      // Built from filterKeys, not from the re-read values, so the lookup uses the key the
      // statement named.
      String rowKey = BuildRowKey(columns, filterKeys, typeMap);

      if (FindRow(cachedTable.Rows, rowKey) == null)
      {
        throw ErrorFactory2.g(
              "MSCACHE",
              "Can't find the row cache with primary keys '{0}' in '{1}' table cache.",
              rowKey == null ? "" : rowKey.Replace('\0', '|'),
              table.A());
      }

      // UpdateRow removes the old-key entry and adds the new row under its own key; it returns 0
      // if the old key is not present.
      int count = UpdateRow(cachedTable.Rows, columns, rowValues, filterKeys, typeMap);

      DataReader result = new QueryBuilder(connection, null).x(count).R();

      return result;
    }

    /// <summary>
    /// Resolves the key with the same two-step lookup as Insert and Update, but it compares against
    /// the key-only column set and never re-reads the row. The key node itself supplies the values
    /// used for checking and removal.
    /// </summary>
    public DataReader Delete(DeleteSelect statement, ExecutionContext context)
    {
      TableInfo table = statement.fu();

      LoadTable(table, false);

      IDocumentNode keyNode = null;
      ColumnMetadataCollection keyColumns = GetColumns(table, true);

      if (keyNode == null)
      {
        List<IDocumentNode> keyNodes;
        if (QueryHelper.C(statement.fu(), connection, out keyNodes) &&
            keyNodes.Count == 1 && keyNodes[0].Gu("ColumnName") == keyColumns.g())
        {
          keyNode = keyNodes[0];
        }
      }

      if (keyNode == null)
      {
        IDocumentNode valueNode = ResultRowFactory.g();
        ReplParamTemplate template = ReplParamTemplate.epz.U();
        template.e("{0}");
        QueryHelper.C(keyColumns, statement.fw(), context, template, valueNode);

        if (valueNode.Gu("ColumnName") == keyColumns.g())
        {
          keyNode = valueNode;
        }
      }

      // rowValues comes straight from keyNode through QueryHelper.C, so only key entries take part
      // below.
      ExecutionContext rowValues =
        QueryHelper.C(keyNode);

      IDocumentNode keyValues = BuildKeyNode(table, rowValues);

      if (keyValues.Gu("ColumnName") != keyColumns.g())
      {
        throw ErrorFactory2.g("MSCACHE",
                    "All primary keys are required to execute {0} operation.", "DELETE");
      }

      CachedTable cachedTable = tables[GetTableKey(table)];

      // Built over keyColumns only. For example, key values id=7 give "7\0", the same string
      // AddRow stored for that row.
      String rowKey = BuildRowKey(keyColumns, keyValues, typeMap);

      if (FindRow(cachedTable.Rows, rowKey) == null)
      {
        throw ErrorFactory2.g(
              "MSCACHE",
              "Can't find the row cache with primary keys '{0}' in '{1}' table cache.",
              rowKey == null ? "" : rowKey.Replace('\0', '|'),
              table.A());
      }

      // RemoveRow rebuilds the key from rowValues and removes that entry, returning 1 if it was
      // present and 0 otherwise.
      int count = RemoveRow(cachedTable.Rows, keyColumns, rowValues, typeMap);

      DataReader result = new QueryBuilder(connection, null).x(count).R();

      return result;
    }

    /// <summary>
    /// Drops a table's cached entry so the next LoadTable refetches it. A null table or a table
    /// that is not cached leaves the dictionary untouched.
    /// </summary>
    public void Invalidate(TableInfo table)
    {
      if (table != null && IsCached(table))
      {
        String tableKey;
        tableKey = GetTableKey(table);
        tables.Remove(tableKey);
      }
    }

    private bool IsCached(TableInfo table)
    {
      bool StackFrameImpl = tables.ContainsKey(GetTableKey(table));

      return StackFrameImpl;
    }

    /// <summary>
    /// Fetches and caches a table when reload is true or no entry exists, and only for a table with
    /// a non-empty A(). The old entry is invalidated first, so the tables.Add at the end never
    /// meets an existing key.
    /// </summary>
    private void LoadTable(TableInfo table, bool reload)
    {
      if ((reload || !IsCached(table)) && table != null &&
          !String.IsNullOrEmpty(table.A()))
      {
        Invalidate(table);
        Dictionary<String, IDocumentNode> rows = new Dictionary<string, IDocumentNode>();
        ColumnMetadataCollection cachedColumns = new ColumnMetadataCollection();

        ColumnMetadataCollection columns =
          GetColumns(table, false);
        IColumnInfo[] columnInfos;
        // No key node is passed here, unlike the per-row reads in Insert and Update. The rows
        // returned are what gets cached.
        List<IDocumentNode> rowNodes = QueryHelper.F(connection, table, columns, null, out columnInfos);
        // No entry is added when columnInfos is null or empty. The table then stays uncached, and
        // later tables[...] lookups for it throw.
        if (columnInfos != null)
        {
          if (columnInfos.Length > 0)
          {
            for (int i = 0; i < columnInfos.Length; i++)
            {
              IColumnInfo column = columnInfos[i];
              // Some columns are known and matched as key by IsPrimaryKeyByName while Xy() is
              // false. These are rebuilt through IColumnInfo.R with every attribute copied except
              // one argument passed as true, because later code picks key columns by Xy().
              if (!column.Xy() && columns.U(column.mf()) &&
                  columns.IsPrimaryKeyByName(column.mf()))
              {
                column = IColumnInfo.R(
                             column, column.mJ(),
                             column.mw(), column.mK(),
                             column.mc(),
                             column.mq(), column.mf(), column.mu(),
                             column.mm(), column.mX(), column.mr(),
                             column.mv(),
                             column.mG(), column.mN(), column.mZ(),
                             column.Xa(),
                             column.XE(), column.Xl(), true,
                             column.Xi(),
                             column.Xs(), column.Xh());
              }

              cachedColumns.Q(column);
            }

            for (int i = 0; i < rowNodes.Count; i++)
            {
              if (rowNodes[i] != null)
              {
                // Row nodes hold parallel ColumnName/ColumnValue entries read by index. Entry j
                // pairs name j with value j.
                int fieldCount = rowNodes[i].Gu("ColumnName");
                ExecutionContext rowValues = new ExecutionContext();
                for (int j = 0; j < fieldCount; j++)
                {
                  String columnName = rowNodes[i].Dw("ColumnName", j);
                  String columnValue = rowNodes[i].Dw("ColumnValue", j);
                  rowValues.Add(new IParameterItem(columnName, columnValue));
                }

                // Rows without any fields are skipped, since AddRow would store nothing for them.
                if (rowValues.get_Count() > 0)
                {
                  AddRow(rows, cachedColumns, rowValues, typeMap);
                }
              }
            }

            tables.Add(GetTableKey(table), new CachedTable(cachedColumns, rows));
          }
        }
      }
    }

    /// <summary>
    /// Returns every cached row. Dictionary enumeration order is unspecified, so the result order
    /// need not follow the source order.
    /// </summary>
    private DataReader SelectAll(JoinStatement statement, ColumnMetadataCollection columns)
    {
      CachedTable cachedTable = tables[GetTableKey(statement.fu())];
      List<IDocumentNode> rows = new List<IDocumentNode>();

      foreach (IDocumentNode row in cachedTable.Rows.Values)
      {
        rows.Add(row);
      }

      DataReader result;

      result = CreateResult(statement, columns, rows);

      return result;
    }

    /// <summary>
    /// Rewrites the statement with the NormalizeKeyFilter rule before building the result. It then
    /// resolves each key node to a cached row, and throws if any node lacks a key column.
    /// </summary>
    private DataReader SelectByKeys(JoinStatement statement, ColumnMetadataCollection columns, List<IDocumentNode> keyNodes)
    {
      Normalizer normalizer = new Normalizer();
      OptionSet options = new OptionSet();
      options.W(RuleKind.NormalizeKeyFilter, true);
      statement = (JoinStatement)normalizer.iJ(new ColumnFilter2(options), statement, null);

      TableInfo table = statement.fu();
      CachedTable cachedTable = tables[GetTableKey(table)];

      List<IDocumentNode> rows = new List<IDocumentNode>();
      // Tracks key strings already handled: two key nodes that both give "7\0" yield the row once.
      // Keys with no cached row add nothing.
      List<String> rowKeys = new List<String>();

      foreach (IDocumentNode keyValues in keyNodes)
      {
        if (keyValues.Gu("ColumnName") != GetColumns(table, true).g())
        {
          throw ErrorFactory2.g("MSCACHE",
                      "All primary keys are required to execute {0} operation.", "SELECT");
        }

        String rowKey = BuildRowKey(columns, keyValues, typeMap);

        if (!rowKeys.Contains(rowKey))
        {
          rowKeys.Add(rowKey);
          IDocumentNode row = FindRow(cachedTable.Rows, rowKey);
          if (row != null)
          {
            rows.Add(row);
          }
        }
      }

      DataReader result;

      result = CreateResult(statement, columns, rows);

      return result;
    }

    /// <summary>
    /// Wraps the chosen rows in a RowListResultSet. The column set is registered under the
    /// lowercased statement.A().
    /// </summary>
    private DataReader CreateResult(JoinStatement statement, ColumnMetadataCollection columns, List<IDocumentNode> rows)
    {
      SyncHashtable<String, ColumnMetadataCollection> columnMap = new SyncHashtable<string, ColumnMetadataCollection>();
      columnMap.Put(statement.A().ToLowerInvariant(), columns);
      RowListResultSet result = new RowListResultSet(connection, statement, rows);

      result.Initialize(columnMap);

      return result;
    }

    /// <summary>
    /// Copies into a new node only the items whose lowercased name is a key column, appending each
    /// pair at index Gu("ColumnName"). Example: {ID=7, Name=x} with key column id gives one pair
    /// ("id", "7"). A null table, a null context or an empty context yields an empty node.
    /// </summary>
    private IDocumentNode BuildKeyNode(TableInfo table, ExecutionContext rowValues)
    {
      IDocumentNode keyValues = ResultRowFactory.g();

      if (table != null && rowValues != null)
      {
        if (rowValues.get_Count() > 0)
        {
          ColumnMetadataCollection keyColumns = GetColumns(table, true);

          foreach (IParameterItem item in rowValues.fr())
          {
            String columnName =
              item.Q().ToLowerInvariant();
            if (keyColumns.U(columnName))
            {
              int fieldCount = keyValues.Gu("ColumnName");
              keyValues.sm("ColumnName", columnName, fieldCount);
              keyValues.sm("ColumnValue", item.O(), fieldCount);
            }
          }
        }
      }

      return keyValues;
    }

    /// <summary>
    /// Returns null for a null dictionary, a null key or a missing key, so callers can test the
    /// result directly.
    /// </summary>
    private static IDocumentNode FindRow(
      Dictionary<String, IDocumentNode> rows, String rowKey)
    {
      IDocumentNode result;

      if (rows != null && rowKey != null && rows.ContainsKey(rowKey))
      {
        result = rows[rowKey];
      }
      else
      {
        result = null;
      }

      return result;
    }

    /// <summary>
    /// Stores one row. Each item's lowercased name is checked against the column set. Names not
    /// found directly are matched against each column's internal or plain name, and for those the
    /// Xy() of the matching column decides whether the item is a key. Known items with non-null
    /// values go into the row node under StringUtil.wI(name). Key items also go into keyValues,
    /// which gives the dictionary key.
    /// </summary>
    private static int AddRow(
      Dictionary<String, IDocumentNode> rows, ColumnMetadataCollection columns, ExecutionContext rowValues,
      TypeMap typeMap)
    {

      int result = 0;

      if (rows != null && columns != null && rowValues != null &&
          rowValues.get_Count() > 0)
      {
        IDocumentNode rowNode = ResultRowFactory.g();
        IDocumentNode keyValues = ResultRowFactory.g();

        foreach (IParameterItem item in rowValues.fr())
        {
          String columnName =
            item.Q() == null ? "" : item.Q().ToLowerInvariant();
          String fieldName = StringUtil.wI(item.Q());
          String value = item.O();
          bool isKey = false;
          bool isKnown = columns.U(columnName);
          if (isKnown)
          {
            isKey = columns.IsPrimaryKeyByName(columnName);
          }
          else
          {
            // Only runs for names the column set does not recognise directly. The first column
            // whose chosen name matches through StringUtil.Ay wins.
            foreach (IColumnInfo column in columns.B().CreateEnumerator())
            {
              String name;

              if (OperationRegistry.OptionMap.U(ConnectionOption.UseInternalColumnName))
              {
                name = column.cD("internalcolumnname");
                if (StringUtil.wF(name))
                {
                  name = column.mf();
                }
              }
              else
              {
                name = column.mf();
              }

              if (StringUtil.Ay(name, columnName))
              {
                isKnown = true;
                isKey = column.Xy();
                break;
              }
            }
          }

          if (isKnown)
          {
            if (value != null)
            {
              rowNode.DK(fieldName, value);
            }

            if (isKey)
            {
              int fieldCount = keyValues.Gu("ColumnName");
              keyValues.sm("ColumnName", columnName, fieldCount);
              keyValues.sm("ColumnValue", value, fieldCount);
            }
          }
        }

        // Dictionary.Add throws ArgumentException when the key already exists, which is why Insert
        // checks FindRow before calling this method.
        rows.Add(BuildRowKey(columns, keyValues, typeMap), rowNode);
        result++;
      }

      return result;
    }

    /// <summary>
    /// Builds the replacement row from columns the set knows by name, and collects its key values.
    /// The entry under oldKeyValues' key is then moved to the new key. Example: a key change from 7
    /// to 8 removes "7\0" and adds "8\0". If the old key is absent, nothing changes and 0 is
    /// returned.
    /// </summary>
    private static int UpdateRow(
      Dictionary<String, IDocumentNode> rows, ColumnMetadataCollection columns, ExecutionContext rowValues,
      IDocumentNode oldKeyValues, TypeMap typeMap)
    {
      int result = 0;

      if (rows != null && columns != null && rowValues != null &&
          rowValues.get_Count() > 0)
      {
        IDocumentNode rowNode = ResultRowFactory.g();
        IDocumentNode keyValues = ResultRowFactory.g();

        foreach (IParameterItem item in rowValues.fr())
        {
          String columnName =
            item.Q() == null ? "" : item.Q().ToLowerInvariant();
          String fieldName = StringUtil.wi(item.Q(), true);
          String value = item.O();
          if (columns.U(columnName))
          {
            if (value != null)
            {
              rowNode.DK(fieldName, value);
            }

            if (columns.IsPrimaryKeyByName(columnName))
            {
              int fieldCount = keyValues.Gu("ColumnName");
              keyValues.sm("ColumnName", columnName, fieldCount);
              keyValues.sm("ColumnValue", value, fieldCount);
            }
          }
        }

        String oldRowKey = BuildRowKey(columns, oldKeyValues, typeMap);
        String newRowKey = BuildRowKey(columns, keyValues, typeMap);

        if (oldRowKey != null && rows.ContainsKey(oldRowKey))
        {
          rows.Remove(oldRowKey);
          rows.Add(newRowKey, rowNode);
          result++;
        }
      }

      return result;
    }

    /// <summary>
    /// Copies every item into keyValues without filtering. BuildRowKey then uses only the pairs
    /// whose names match key columns.
    /// </summary>
    private static int RemoveRow(
      Dictionary<String, IDocumentNode> rows, ColumnMetadataCollection columns, ExecutionContext rowValues,
      TypeMap typeMap)
    {
      int result = 0;

      if (rows != null && columns != null)
      {
        IDocumentNode keyValues = ResultRowFactory.g();
        foreach (IParameterItem item in rowValues.fr())
        {
          int fieldCount = keyValues.Gu("ColumnName");
          keyValues.sm("ColumnName", item.Q(), fieldCount);
          keyValues.sm("ColumnValue", item.O(), fieldCount);
        }

        String rowKey = BuildRowKey(columns, keyValues, typeMap);
        if (rows.ContainsKey(rowKey))
        {
          rows.Remove(rowKey);
          result++;
        }
      }

      return result;
    }

    /// <summary>
    /// Returns either the key columns only (keysOnly, picked by Xy()) or the full set. The full set
    /// is read from the cached entry when one exists, otherwise from the connection. For a cached
    /// table without keysOnly, the cached collection itself is returned, not a copy. A table
    /// neither cached nor reachable through a connection yields an empty collection.
    /// </summary>
    private ColumnMetadataCollection GetColumns(TableInfo table, bool keysOnly)
    {
      ColumnMetadataCollection result = new ColumnMetadataCollection();
      if (IsCached(table))
      {
        CachedTable cachedTable = tables[GetTableKey(table)];
        if (cachedTable != null)
        {
          if (keysOnly)
          {
            foreach (IColumnInfo column in cachedTable.PrimaryKeys.B().CreateEnumerator())
            {
              if (column.Xy())
              {
                result.Q(column);
              }
            }
          }
          else
          {
            // The field named PrimaryKeys holds every cached column, because LoadTable stores the
            // full set there.
            result = cachedTable.PrimaryKeys;
          }
        }
      }
      else if (connection != null)
      {
        ColumnOptions options = new ColumnOptions();
        options.q = true;
        options.e = false;
        options.c = true;
        // s follows the ShowAPICallColumn connection option and defaults to false.
        options.s = connection.GetBoolOption("ShowAPICallColumn", false);

        string pseudoColumns = connection.GetOptionString("PseudoColumns");
        ColumnMetadataCollection tmpCollection;

        // Looks the columns up by the same three table parts that GetTableKey joins, then filters
        // them through FilterColumns with the PseudoColumns option string.
        tmpCollection =
          new ColumnMetadataCollection(connection.x(table.I(), table.V(), table.A(), options))
            .FilterColumns(table.A(), false, pseudoColumns);

        if (tmpCollection != null)
        {
          if (keysOnly)
          {
            foreach (IColumnInfo column in tmpCollection.B().CreateEnumerator())
            {
              if (column.Xy())
              {
                result.Q(column);
              }
            }
          }
          else
          {
            result = tmpCollection;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// True only when fw() is null, every fJ() expression is a ColumnExpression naming a key
    /// column, and the number of Xy() columns equals the number of expressions. Example: with key
    /// id, "id" alone passes and "id, name" fails.
    /// </summary>
    private static bool IsKeyOnlySelect(DbObject statement, ColumnMetadataCollection columns)
    {
      bool result;

      if (columns == null || columns.g() == 0 || statement == null || statement.fw() != null)
      {
        result = false;
      }
      else
      {
        foreach (Expression expression in statement.fJ().fr())
        {
          if (!(expression is ColumnExpression) || !columns.U(expression.e()) ||
              !columns.IsPrimaryKeyByName(expression.e()))
          {
            return false;
          }
        }

        int keyCount = 0;

        foreach (IColumnInfo column in columns.B().CreateEnumerator())
        {
          if (column.Xy())
          {
            keyCount++;
          }
        }

        if (keyCount != statement.fJ().get_Count())
        {
          result = false;
        }
        else
        {
          result = true;
        }
      }

      return result;
    }

    /// <summary>
    /// Succeeds only when each fJ() expression is either a known ColumnExpression or a ColumnExpr
    /// whose text passes StringUtil.AC against "#S_C_H#". Then QueryHelper.W must fill keyNodes
    /// from fw() for the key columns. keyNodes is always set to a list, even when the method
    /// returns false.
    /// </summary>
    private static bool TryGetKeyFilters(DbObject statement, ColumnMetadataCollection columns, ExecutionContext context, out List<IDocumentNode> keyNodes)
    {
      bool result;

      keyNodes = new List<IDocumentNode>();

      if (columns != null && columns.g() != 0 && statement != null)
      {
        foreach (Expression expression in statement.fJ().fr())
        {
          if ((expression is ColumnExpression) && columns.U(expression.e()))
          {
            continue;
          }

          if (!(expression is ColumnExpr) || !StringUtil.AC("#S_C_H#", expression.fZ().fr().Q("")))
          {
            return false;
          }
        }

        ColumnMetadataCollection keyColumns = new ColumnMetadataCollection();
        foreach (IColumnInfo column in columns.B().CreateEnumerator())
        {
          if (column.Xy())
          {
            keyColumns.Q(column);
          }
        }

        ReplParamTemplate template = ReplParamTemplate.epz.U();
        template.e("{0}");
        if (QueryHelper.W(keyColumns, statement.fw(), context, template, keyNodes))
        {
          result = true;
        }
        else
        {
          result = false;
        }
      }
      else
      {
        result = false;
      }

      return result;
    }

    /// <summary>
    /// Joins key values in column-collection order, not in keyValues order, each value formatted
    /// and ending in NUL, and lowercases the result. Example: columns (id key, region key, name)
    /// with values region=EU, id=7 give "7\0eu\0", assuming neither type is 5, 17 or 6. The result
    /// is null when there are no values or more values than columns.
    /// </summary>
    private static String BuildRowKey(ColumnMetadataCollection columns, IDocumentNode keyValues, TypeMap typeMap)
    {
      String rowKey;

      int valueCount = 0;
      if (keyValues != null)
      {
        valueCount = keyValues.Gu("ColumnName");
      }

      int columnCount = 0;
      if (columns != null)
      {
        columnCount = columns.g();
      }

      if (valueCount == 0 || columnCount < valueCount)
      {
        rowKey = null;
      }
      else
      {
        int matched = 0;
        System.Text.StringBuilder builder = new StringBuilder();
        foreach (IColumnInfo column in columns.B().CreateEnumerator())
        {
          if (column.Xy())
          {
            String keyColumnName = GetKeyColumnName(column);
            for (int i = 0; i < valueCount; i++)
            {
              String columnName = keyValues.Dw("ColumnName", i);
              String columnValue = keyValues.Dw("ColumnValue", i);

              // Pairs missing a name or a value are skipped, so such a key column contributes
              // nothing to the string.
              if ((columnName == null) || (columnValue == null))
              {
                continue;
              }

              if (StringUtil.Ay(columnName, keyColumnName))
              {
                builder.Append(FormatKeyValue(column, columnValue, typeMap));
                matched++;
                break;
              }
            }

            // Stops scanning columns once every supplied value has been placed.
            if (matched == valueCount)
            {
              break;
            }
          }
        }

        rowKey = builder.ToString().ToLowerInvariant();
      }

      return rowKey;
    }

    /// <summary>
    /// Appends NUL after each value so boundaries stay distinct: "1","23" gives "1\023\0" while
    /// "12","3" gives "12\03\0". A null value becomes a bare NUL. Data types 5, 17 and 6 are passed
    /// through typeMap.V and then typeMap.CG; other types keep their raw text.
    /// </summary>
    private static String FormatKeyValue(IColumnInfo column, String value, TypeMap typeMap)
    {
      String result;

      if (value == null)
      {
        result = "\0";
      }
      else
      {
        int dataType = column.mm();
        switch (dataType)
        {
          case 5:
            object intValue = typeMap.V(value, 5, 0);
            value = typeMap.CG(intValue);
            break;
          case 17:
            object longValue = typeMap.V(value, 17, 0);
            value = typeMap.CG(longValue);
            break;
          case 6:
            object doubleValue = typeMap.V(value, 6, 0);
            value = typeMap.CG(doubleValue);
            break;
        }

        result = value + "\0";
      }

      return result;
    }

    /// <summary>
    /// Joins the three table parts with NUL terminators and lowercases the result. Example: parts
    /// "Sales", null and "Orders" give "sales\0\0orders\0". It returns null when the table or its
    /// A() is null or empty.
    /// </summary>
    private static String GetTableKey(TableInfo table)
    {
      String result;

      if (table == null || String.IsNullOrEmpty(table.A()))
      {
        result = null;
      }
      else
      {
        string catalog = table.I();
        string schema = table.V();
        string tableName = table.A();

        StringBuilder builder = new StringBuilder();
        if (catalog != null)
        {
          builder.Append(catalog);
        }

        builder.Append('\0');


        if (schema != null)
        {
          builder.Append(schema);
        }

        builder.Append('\0');

        if (tableName != null)
        {
          builder.Append(tableName);
        }

        builder.Append('\0');
        result = builder.ToString().ToLowerInvariant();
      }

      return result;
    }

    /// <summary>
    /// Uses the internalcolumnname attribute when the UseInternalColumnName option is set and the
    /// attribute is non-empty; otherwise it uses mf(). BuildRowKey compares key value names against
    /// the result.
    /// </summary>
    private static String GetKeyColumnName(IColumnInfo column)
    {
      string columnName = column.mf();
      string internalName;

      if (OperationRegistry.OptionMap.U(ConnectionOption.UseInternalColumnName))
      {
        internalName = column.cD("internalcolumnname");
        if (!String.IsNullOrEmpty(internalName))
        {
          columnName = internalName;
        }
      }

      string result = columnName;

      return result;
    }

    /// <summary>
    /// Pairs a table's cached column set with its rows. Rows maps BuildRowKey strings to the row
    /// nodes that AddRow and UpdateRow build.
    /// </summary>
    private sealed class CachedTable
    {
      public ColumnMetadataCollection PrimaryKeys;

      public Dictionary<String, IDocumentNode> Rows;

      public CachedTable(ColumnMetadataCollection primaryKeys, Dictionary<String, IDocumentNode> rows)
      {
        this.PrimaryKeys = primaryKeys;
        this.Rows = rows;
      }
    }
  }
}
