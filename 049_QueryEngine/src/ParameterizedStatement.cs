/*
 * Runs statements against the local cache instead of the provider. CreateCursor validates, binds
 * and prepares, then stores a QueryInfo handle and returns null. For an INSERT, PrepareSelect
 * registers the target columns in a cache SchemaIndex and builds converters for some literal
 * types. ExecuteQuery then dispatches on the root node: inserts add rows to that index, while
 * create, delete and drop go to the caching provider. Everything else runs as a cache statement.
 * The schemaIndex and converters fields carry state from PrepareSelect to ExecuteQuery, so that
 * order is needed.
 */
using System;
using System.Globalization;

namespace QueryEngine {

  internal sealed class ParameterizedStatement : StatementBase {
    private SchemaIndex schemaIndex;
    private ColumnValueConverter[] converters;

    public override ConnectionHandle CreateCursor() {
      ValidateOperation();
      ValidateBinding();
      PrepareSelect();
      CurrentHandle = new QueryInfo(connection, new SessionContext(m_cur, 1));
      return null;
    }

    protected internal override void PrepareSelect() {
      if (m_cur.GetRoot() != null) {
        string tableName = m_cur.GetRoot().GetTargetName();
        if (tableName != null) {
          // The stripped name replaces only the last part of TableName; its first two parts are
          // kept.
          tableName = SchemaHelper.StripObjectSuffix(tableName);
          TableName = new QueryField(TableName.GetSchemaName(), TableName.GetTableName(), tableName);
          // For LastResultInfo, diagnostics are cleared unless they already hold a LastResultInfo
          // entry.
          if (StringUtil.EqualsIgnoreCase("LastResultInfo", tableName)) {
            Diagnostics2 diagnostics = connection.GetDiagnostics();
            if (!diagnostics.HasEntry("LastResultInfo")) {
              diagnostics.Clear();
            }
          }
          // The primary field is changed on a clone, and m_cur then points at that clone.
          SqlText statement = (SqlText)m_cur.Clone();
          statement.GetRoot().SetPrimaryField(TableName);
          m_cur = statement;
          if (m_cur.GetInsertStatement() != null) {
            // The metadata is null when LoadColumns failed. Then no converters are made, but every
            // column is still added to the schema index.
            ColumnCollection2 columns = LoadColumns();
            ColumnList<ColumnBase> sources = m_cur.GetInsertStatement().GetTableSources();
            int count = sources.GetCount();
            // One slot per INSERT column, so slot i matches the index GetLiteralValue receives.
            converters = new ColumnValueConverter[count];
            schemaIndex = connection.GetCacheManager().GetCachingProvider().GetOrCreateEntry(TableName, true);
            for (int i = 0; i < count; i++) {
              ColumnBase column = sources.GetAt(i);
              schemaIndex.AddField(column);
              // A converter is made only when all of these hold: the column has no subquery, its
              // literal is a string, it exists in the metadata, and its precision value is one of
              // the five listed codes. The store index is passed as the scale. All other slots
              // stay null.
              if (!column.HasSubquery() && column.GetMeta().GetValue() is string) {
                if (columns != null && columns.ContainsColumn(column.GetName())) {
                  ColumnMetadata metadata = columns.GetColumnByName(column.GetName());
                  int typeCode = metadata.GetPrecision();
                  if (typeCode == 7 || typeCode == 8 || typeCode == 15 || typeCode == 6 || typeCode == 5) {
                    int scale = metadata.GetStoreIndex();
                    converters[i] = new ColumnValueConverter(connection.GetFormatConverter(), connection.GetParseConverter(), typeCode, scale);
                  }
                }
              }
            }
          }
        }
      }
    }

    protected internal override DbConnection2 ExecuteQuery() {
      CachingProvider cache = connection.GetCacheManager().GetCachingProvider();
      IQueryNode root = m_cur.GetRoot();
      DbConnection2 result;
      if (root is InsertStatement) {
        InsertStatement insert = (InsertStatement)root;
        // An INSERT with a source query copies that query's rows; otherwise its own column values
        // are used.
        if (insert.GetSourceQuery() != null) {
          result = InsertFromQuery(insert, schemaIndex);
        }
        else {
          result = InsertValues(insert, schemaIndex);
        }
      }
      else if (root is CreateTableStatement2) {
        // These statements change the cache directly and return an empty result set (limit 0).
        cache.CreateTable((CreateTableStatement2)root);
        result = new ResultSetBuilder(connection, null).ApplyLimit(0).GetResultSet();
      }
      else if (root is DeleteStatement2) {
        cache.ClearTable((DeleteStatement2)root);
        result = new ResultSetBuilder(connection, null).ApplyLimit(0).GetResultSet();
      }
      else if (root is DropStatement) {
        cache.DropTable((DropStatement)root);
        result = new ResultSetBuilder(connection, null).ApplyLimit(0).GetResultSet();
      }
      else {
        CurrentHandle = cache.CreateStatement(new SessionContext(m_cur, commandOptions, null, null));
        result = cache.ExecuteReader(CurrentHandle, parameters, behavior);
      }
      return result;
    }

    /// <summary>
    /// Builds one row sized to the index and puts each INSERT column at the position its name has
    /// there. Columns with a subquery take parameters in order: with three columns where only the
    /// first and third have one, they take parameters 0 and 1. Those values are formatted with the
    /// current culture; other columns use their literal. A missing or null parameter throws and
    /// names the parameter. A null value is stored as the null marker.
    /// </summary>
    private DbConnection2 InsertValues(InsertStatement insert, SchemaIndex index) {
      if (schemaIndex != null) {
        ColumnList<ColumnBase> columns = insert.GetTableSources();
        int parameterIndex = 0;
        CellBatch row = new CellBatch(index.GetCount());
        row.SetSize(index.GetCount());
        for (int i = 0; i < columns.GetCount(); i++) {
          ColumnBase column = columns.GetAt(i);
          int position = index.IndexOf(column.GetName());
          string value = null;
          if (column.HasSubquery()) {
            if (parameterIndex >= parameters.GetCount()) {
              throw new SinkException("CDataStatement", ErrorFactory.Format("Unable to bind the parameter: {0}.",
                new object[] { ((ColumnRef)column.GetExpression()).GetParameterName() }));
            }
            DataValue parameter = parameters.GetAt(parameterIndex++);
            if (parameter == null) {
              throw new SinkException("CDataStatement", ErrorFactory.Format("Unable to bind the parameter: {0}.",
                new object[] { ((ColumnRef)column.GetExpression()).GetParameterName() }));
            }
            value = ColumnMeta.FormatValue(parameter.GetValue(), null, connection.GetFormatOptions(), CultureInfo.CurrentCulture);
          }
          else {
            value = GetLiteralValue(column, i);
          }
          row.SetCell(position, value == null ? SpecialValues.NullMarker : value);
        }
        index.AddFilter(row);
      }
      return new ResultSetBuilder(connection, null).ApplyLimit(1).GetResultSet();
    }

    private DbConnection2 InsertFromQuery(InsertStatement insert, SchemaIndex index) {
      if (schemaIndex != null) {
        ColumnSource query = insert.GetSourceQuery();
        // The source query runs as its own command with the same parameters, and each of its
        // result rows adds one index row.
        StatementBase command = new CommandFactory().Create(connection, new SqlText((IQueryNode)query));
        DbConnection2 results = command.Execute(parameters);
        while (results.MoveNext()) {
          int valueIndex = 0;
          // Expanding per row turns a projection in the source list into the table's column names.
          ColumnList<ColumnBase> columns = ExpandColumns(query);
          ColumnList<ColumnBase> targets = insert.GetTableSources();
          CellBatch row = new CellBatch(index.GetCount());
          row.SetSize(index.GetCount());
          for (int i = 0; i < columns.GetCount(); i++) {
            ColumnBase column = i < targets.GetCount() ? targets.GetAt(i) : columns.GetAt(i);
            int position = index.IndexOf(column.GetName());
            // Values are read as strings in query order and placed by the INSERT column's name
            // (the source column's past that list) into the index positions; a null is stored as
            // the null marker.
            string value = (string)results.GetScaledValue(valueIndex++, 16);
            row.SetCell(position, value == null ? SpecialValues.NullMarker : value);
          }
          index.AddFilter(row);
        }
      }
      return new ResultSetBuilder(connection, null).ApplyLimit(1).GetResultSet();
    }

    /// <summary>
    /// Column lookup uses the suffix-stripped name, with Visible set and Enabled and Sortable
    /// cleared. Any exception is logged at level 1 and becomes null.
    /// </summary>
    private ColumnCollection2 LoadColumns() {
      string tableName = TableName.GetColumnName();
      tableName = tableName != null ? SchemaHelper.StripObjectSuffix(tableName) : tableName;
      OptionSetTwo options = new OptionSetTwo();
      options.Visible = true;
      options.Enabled = false;
      options.Sortable = false;
      try {
        return new ColumnCollection2(connection.GetColumns(TableName.GetSchemaName(), TableName.GetTableName(), tableName, options));
      }
      catch (Exception e) {
        connection.Log(StringUtil.GetExceptionMessage(e), 1, "META", "Cache ");
        return null;
      }
    }

    private string GetLiteralValue(ColumnBase column, int index) {
      ColumnMeta meta = column.GetMeta();
      object value = meta.GetValue();
      // A null literal returns null, which callers store as the null marker. A string with a
      // converter at this index is parsed and reformatted, and anything else uses the literal's
      // own text.
      if (meta.GetKind() == ValueKind.Null) {
        return null;
      }
      if (value is string && converters[index] != null) {
        return converters[index].ConvertValue((string)value);
      }
      return meta.ToText(null);
    }

    /// <summary>
    /// Each ColumnProjection becomes one ResultColumn per table column. These come from the schema
    /// index when the source is a cache source, and otherwise from the connection's table metadata.
    /// Other columns pass through in place, so (projection, x) over columns a and b gives (a, b,
    /// x).
    /// </summary>
    private ColumnList<ColumnBase> ExpandColumns(ColumnSource query) {
      ColumnList<ColumnBase> result = new ColumnList<ColumnBase>();
      ColumnList<ColumnBase> sources = query.GetTableSources();
      for (int i = 0; i < sources.GetCount(); i++) {
        ColumnBase column = sources.GetAt(i);
        if (column is ColumnProjection) {
          ColumnMetadata[] metadata;
          if (DataTypeMapper.IsCacheSource(query.GetSourceName())) {
            metadata = schemaIndex.ToArray();
          }
          else {
            QueryField table = query.GetPrimaryField();
            metadata = connection.GetTableColumns(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
          }
          foreach (ColumnMetadata item in metadata) {
            result.Add(new ResultColumn(item.GetDisplayName()));
          }
        }
        else {
          result.Add(column);
        }
      }
      return result;
    }
  }
}
