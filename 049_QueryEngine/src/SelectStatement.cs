/*
 * Runs a SELECT through the provider, with a schema-only shortcut. When the behavior flag tested
 * by TestFlagTwo is set and DisableSchemaOnlyQuery is off, no query is sent. Instead the table's
 * non-hidden columns are read from metadata, and an empty ObjectResultSet over them is returned.
 */
namespace QueryEngine {

  internal sealed class SelectStatement : CacheableQueryBase {
    protected internal override void PrepareSelect() {
      Bind();
    }

    protected internal override DbConnection2 ExecuteQuery() {
      if (ColumnFlagHelper.TestFlagTwo(behavior) && !connection.GetBool(SettingKey.DisableSchemaOnlyQuery, false)) {
        SqlText statement = m_cur;
        QueryField table = ResolveTableName();
        SynchronizedTable<string, ColumnCollection2> columnsByTable = new SynchronizedTable<string, ColumnCollection2>();
        // If the table or its name cannot be resolved, or no column is non-hidden, the original
        // statement is kept with an empty column map.
        if (table != null && table.GetColumnName() != null) {
          OptionSetTwo options = new OptionSetTwo();
          options.Enabled = false;
          options.Visible = false;
          options.Sortable = false;
          options.Hidden = false;
          ColumnMetadata[] metadata = connection.GetColumns(table.GetSchemaName(), table.GetTableName(), table.GetColumnName(), options);
          ColumnList<ColumnBase> columns = new ColumnList<ColumnBase>();
          for (int i = 0; i < metadata.Length; i++) {
            if (!metadata[i].IsHidden()) {
              columns.Add(new ResultColumn(metadata[i].GetDisplayName()));
            }
          }
          if (columns.GetCount() > 0) {
            QueryBlock select = new QueryBlock((SqlDialect2)null);
            select.SetTableSources(columns);
            select.SetPrimaryField(TableName);
            statement = new SqlText(select);
            // The map is keyed by lower-cased table name and holds the full metadata, hidden
            // columns included.
            columnsByTable.Swap(table.GetColumnName().ToLower(), new ColumnCollection2(metadata));
          }
        }
        ObjectResultSet result = new ObjectResultSet(connection, statement.GetRoot(), new TypedList<ColumnSpec2>());
        result.Bind(columnsByTable);
        return result;
      }
      return BuildResultSet();
    }

    /// <summary>
    /// Empty override: the bound statement is ignored here.
    /// </summary>
    public override void OnCommandBound(SqlText statement) {
    }

    protected internal override DbConnection2 BuildResultSet() {
      BaseProvider provider = GetProvider();
      SessionContext context = new SessionContext(m_cur, GetCommandOptions(), null, null);
      int commandBehavior = GetCommandBehavior();
      CurrentHandle = provider.CreateStatement(context);
      DbConnection2 result = provider.ExecuteReader(CurrentHandle, parameters, commandBehavior);
      return result;
    }
  }
}
