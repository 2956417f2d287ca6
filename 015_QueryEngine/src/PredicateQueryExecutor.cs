namespace QueryEngine
{
  // Summary:
  //     Deletes the rows that match the given column values.
  internal sealed class PredicateQueryExecutor : BatchWriter
  {
    // Summary:
    //     Create a new instance of the class.
    //
    // Parameters:
    //   provider:
    //     A schema provider.
    //
    //   logger:
    //     A logger.
    //
    //   limit:
    //     A value passed to the base writer.
    public PredicateQueryExecutor(BaseSchemaProvider provider, IErrorLogger logger, int limit)
        : base(provider, logger, limit)
    {
    }

    // Summary:
    //     Executes the statement once for every source row.
    //
    // Parameters:
    //   source:
    //     The source rows.
    //
    //   table:
    //     The destination table.
    //
    //   columns:
    //     A list of columns.
    //
    //   options:
    //     Overall options.
    //
    // Returns:
    //     Rows effected.
    public override AlterColumnResult WriteRows(IResultSet source, IQueryClause table, ColumnDefinition[] columns, AlterColumnRequest options)
    {
      // Same lock and BeginWrite/EndWrite pairing as the other writers, but there is no staging
      // table and no transaction. Each row runs straight against the target.
      AlterColumnResult result;
      System.Data.Common.DbCommand command = null;
      object syncRoot;
      System.Data.DataTable dataTable;
      AlterColumnRequest rowOptions;
      bool lockTaken;
      AlterColumnResult returnValue;
      object lockObject = default(object);
      bool flag;
      try
      {
        syncRoot = this.Provider.GetSyncRoot();
        lockTaken = false;
        try
        {
          System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
          command = this.PrepareCommand(table, source.GetColumns(), out dataTable);
          // The options are cloned so that clamping a negative batch size to 0 leaves the caller's
          // request unchanged.
          rowOptions = options.Clone();
          flag = rowOptions.BatchSize >= 0;
          if (!flag)
          {
            rowOptions.BatchSize = 0;
          }
          try
          {
            this.Provider.BeginWrite(table);
            result = this.ProcessRows(command, dataTable, source, columns, rowOptions);
          }
          finally
          {
            this.Provider.EndWrite(table);
          }
        }
        finally
        {
          flag = !lockTaken;
          if (!flag)
          {
            System.Threading.Monitor.Exit(lockObject);
          }
        }
      }
      finally
      {
        flag = command == null;
        if (!flag)
        {
          command.Dispose();
        }
      }
      // A null result from ProcessRows is replaced by an empty result, so the return value is
      // never null.
      flag = !(result == null);
      if (!flag)
      {
        result = new AlterColumnResult();
      }
      returnValue = result;
      return returnValue;
    }

    // Summary:
    //     Create a DELETE SQL.
    //
    // Parameters:
    //   table:
    //     The table to delete from.
    //
    //   columns:
    //     Columns to match.
    //
    // Returns:
    //     A DELETE SQL statement.
    protected internal override string BuildStatement(IQueryClause table, ColumnDefinition[] columns)
    {
      // The columns are ANDed in order as "col = @pN", numbered from 1. An empty column array
      // leaves the condition null, so the DELETE has no WHERE and would remove every row.
      OrderSpec condition = null;
      int index = 0;
      while (index < columns.Length)
      {
        ColumnExpr column = new ColumnExpr(columns[index].GetColumnName());
        ParameterMarker marker = new ParameterMarker("@p" + (index + 1));
        bool flag = !(condition == null);
        if (!flag)
        {
          condition = new ISpanTerm(column, ColumnCategory.Equal, marker);
        }
        else
        {
          // Each new term wraps the tree built so far, which gives the left-nested form ((c1 AND
          // c2) AND c3).
          condition = new IPairTerm(condition, FilterOperator2.And, new ISpanTerm(column, ColumnCategory.Equal, marker));
        }
        index++;
      }
      IBulkDelete statement = new IBulkDelete((IConnectionHelper)null);
      statement.SetTable(table);
      statement.SetWhere(condition);
      string sql = this.Provider.BuildSql(statement);
      return sql;
    }
  }
}
