/*
 * Updates existing rows one source row at a time with a parameterized UPDATE. The key columns form
 * the WHERE clause and the other columns form the SET list. WriteRows builds the statement with
 * BuildUpdateStatement, creates one parameter for each marker the parsed statement reports, and
 * maps each parameter to a source column by name before any row is read. Each pass of the loop
 * copies the current row's values into the shared parameter list and runs the same request again.
 * The whole run holds the provider's sync root lock, and an optional transaction wraps the row
 * loop so that a failing row rolls back earlier ones.
 */
using System;
namespace QueryEngine
{
  // Summary:
  //     Updates the existing rows of a table that match the key columns.
  internal sealed class DuplicateRowUpdater : BatchWriter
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
    public DuplicateRowUpdater(BaseSchemaProvider provider, IErrorLogger logger, int limit)
        : base(provider, logger, limit)
    {
    }

    // Summary:
    //     Updates one table row for every source row.
    //
    // Parameters:
    //   source:
    //     The source rows.
    //
    //   table:
    //     The destination table.
    //
    //   columns:
    //     A list of columns to update.
    //
    //   options:
    //     Overall options.
    //
    // Returns:
    //     Rows effected.
    public override AlterColumnResult WriteRows(IResultSet source, IQueryClause table, ColumnDefinition[] columns, AlterColumnRequest options)
    {
      // lockObject records the object that was actually locked, so the finally block releases that
      // same monitor.
      object lockObject = default(object);
      AlterColumnResult result = new AlterColumnResult();
      object syncRoot = this.Provider.GetSyncRoot();
      string sql;
      ColumnCheck commandText;
      ParameterList parameters;
      ParameterMarker marker;
      ColumnDefinition[] sourceColumns;
      int[] columnIndexes;
      int i;
      QueryParameter2 parameter;
      int j;
      ColumnDefinition sourceColumn;
      string columnName;
      DbCommandRequest request;
      IResultSet reader;
      TextBuilder builder;
      int columnIndex;
      object value;
      ColumnDefinition column;
      System.Exception error;
      // Monitor.Enter sets lockTaken only once the lock is held, and the finally block calls Exit
      // only when it is true, so an exception before or during Enter never calls Exit on a monitor
      // this thread does not own.
      bool lockTaken = false;
      AlterColumnResult returnValue;
      IReferenceEnumerator<ParameterMarker> enumerator;
      bool flag;
      try
      {
        System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
        sql = this.BuildUpdateStatement(table, columns);
        // The generated SQL is parsed back so that the statement's own parameter markers, not the
        // column array, decide which parameters exist and in what order.
        commandText = ColumnCheck.Parse(sql);
        parameters = new ParameterList();
        enumerator = commandText.GetStatement().GetParameters().GetEnumerator();
        try
        {
          while (enumerator.MoveNext())
          {
            marker = enumerator.Current;
            // Every parameter starts with a null value, and the row loop below overwrites each one
            // for every row.
            parameters.Add(new QueryParameter2(marker.GetName(), (object)null));
          }
        }
        finally
        {
          flag = enumerator == null;
          if (!flag)
          {
            ((System.IDisposable)enumerator).Dispose();
          }
        }
        sourceColumns = source.GetColumns();
        // columnIndexes[i] holds the source column position for parameter i, or -1 when no source
        // column matches it.
        columnIndexes = new int[parameters.GetCount()];
        i = 0;
        while (i < parameters.GetCount())
        {
          parameter = parameters.GetAt(i);
          columnIndexes[i] = -1;
          j = 0;
          while (j < sourceColumns.Length)
          {
            sourceColumn = sourceColumns[j];
            // A source column is matched by its column name, or by its plain name when the column
            // name is null or empty.
            columnName = StringHelper.IsNullOrEmpty(sourceColumn.GetColumnName()) ? sourceColumn.GetName() : sourceColumn.GetColumnName();
            // The comparison ignores case and adds the "@" prefix that BuildUpdateStatement gives
            // each marker, so a source column "id" matches the parameter "@Id".
            flag = !StringHelper.EqualsIgnoreCase(parameter.GetName(), "@" + columnName);
            if (!flag)
            {
              columnIndexes[i] = j;
              break;
            }
            j++;
          }
          i++;
        }
        // One request is built once and reused for every row; only the parameter values change
        // between executions.
        request = new DbCommandRequest(commandText, 1);
        // The transaction starts only after the statement and mappings are prepared, so a failure
        // while building them never leaves a transaction open here.
        flag = !options.UseTransaction;
        if (!flag)
        {
          this.Provider.BeginTransaction();
        }
        this.Provider.BeginWrite(table);
        try
        {
          while (source.IsClosed())
          {
            reader = null;
            try
            {
              // The builder is reset for each row, so the logged parameter text covers only the
              // current row.
              builder = null;
              i = 0;
              while (i < columnIndexes.Length)
              {
                parameter = parameters.GetAt(i);
                columnIndex = columnIndexes[i];
                value = null;
                column = null;
                // An unmatched parameter (-1) is sent as null for every row, and its log entry has
                // no source column.
                flag = columnIndex == -1;
                if (!flag)
                {
                  column = sourceColumns[columnIndex];
                  value = source.GetValueAt(columnIndex);
                }
                parameter.SetValue(value);
                flag = this.Logger == null;
                if (!flag)
                {
                  // The first entry creates the builder and each later entry is preceded by ", ",
                  // which gives a list such as "[Parameter Column:Id, DataType:..., Value:7],
                  // [Parameter Column:Name, ...]".
                  flag = !(builder == null);
                  if (!flag)
                  {
                    builder = new TextBuilder();
                  }
                  else
                  {
                    builder.Append(", ");
                  }
                  // Without a matched column, the entry shows the parameter name with placeholder
                  // type and value; otherwise it shows the source column's name, its data type and
                  // the value, with "<NULL>" for null.
                  flag = !(column == null);
                  if (!flag)
                  {
                    TextBuilder target = builder;
                    string format = "[Parameter Column:{0}, DataType:{1}, Value:{2}]";
                    object[] formatArgs = new object[3];
                    formatArgs[0] = parameter.GetName();
                    formatArgs[1] = "<UNKNOWN>";
                    formatArgs[2] = "<NULL>";
                    target.Append(ErrorFormatter.Format(format, formatArgs));
                  }
                  else
                  {
                    TextBuilder target = builder;
                    string format = "[Parameter Column:{0}, DataType:{1}, Value:{2}]";
                    object[] formatArgs = new object[3];
                    formatArgs[0] = column.GetName();
                    formatArgs[1] = column.GetDataType();
                    formatArgs[2] = value == null ? "<NULL>" : value;
                    target.Append(ErrorFormatter.Format(format, formatArgs));
                  }
                }
                i++;
              }
              flag = this.Logger == null;
              if (!flag)
              {
                IErrorLogger logger = this.Logger;
                int level = BaseSchemaProvider.InfoLevel;
                string prefix = "";
                string format = "Prepared Parameters: {0}.";
                object[] formatArgs = new object[1];
                formatArgs[0] = builder.ToString();
                logger.LogText(level, prefix, ErrorFormatter.Format(format, formatArgs));
              }
              // Each row's command runs through ExecuteQuery with the shared parameter list, and
              // the finally block closes the returned reader whether or not the call succeeds.
              reader = this.Provider.ExecuteQuery(request, parameters, 0);
              result.RowsAffected += reader.GetFieldCount();
            }
            catch (System.Exception ex)
            {
              // A failing row is logged at level 2 and rethrown, which ends the loop and reaches
              // the outer catch that rolls back.
              error = ex;
              flag = this.Logger == null;
              if (!flag)
              {
                IErrorLogger logger = this.Logger;
                int level = 2;
                string prefix = "";
                string format = "Updating duplicate row is failed. Error:{0}";
                string[] args = new string[1];
                args[0] = StringHelper.GetErrorMessage(error);
                logger.LogList(level, prefix, format, args);
              }
              throw;
            }
            finally
            {
              flag = reader == null;
              if (!flag)
              {
                reader.Close();
              }
            }
          }
          // The commit happens only after the loop has finished; any exception skips it.
          flag = !options.UseTransaction;
          if (!flag)
          {
            this.Provider.CommitTransaction();
          }
        }
        catch (System.Exception ex)
        {
          // With UseTransaction set, the rollback covers every row already executed in this call;
          // without it, nothing is rolled back here and the exception is simply rethrown.
          error = ex;
          flag = !options.UseTransaction;
          if (!flag)
          {
            this.Provider.RollbackTransaction();
          }
          throw;
        }
        // The success message is logged at level 5 with the accumulated RowsAffected, only after
        // the loop and the commit complete.
        flag = this.Logger == null;
        if (!flag)
        {
          IErrorLogger logger = this.Logger;
          int level = 5;
          string prefix = "";
          string format = "Updating duplicate row is successful. Effected Row: {0}";
          string[] args = new string[1];
          args[0] = result.RowsAffected + "";
          logger.LogList(level, prefix, format, args);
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
      returnValue = result;
      return returnValue;
    }

    // Summary:
    //     Not used by this mode.
    //
    // Parameters:
    //   table:
    //     The destination table.
    //
    //   columns:
    //     Columns to write.
    //
    // Returns:
    //     Always null.
    protected internal override string BuildStatement(IQueryClause table, ColumnDefinition[] columns)
    {
      string sql = null;
      return sql;
    }

    protected internal string BuildUpdateStatement(IQueryClause table, ColumnDefinition[] columns)
    {
      IBulkUpdate statement = new IBulkUpdate((IConnectionHelper)null);
      IReferenceList<INode> assignments = new IReferenceList<INode>();
      // If no column is a key, the condition stays null and SetWhere receives null.
      OrderSpec condition = null;
      int index = 0;
      while (index < columns.Length)
      {
        ColumnDefinition column = columns[index];
        string name = column.GetName();
        bool flag = !column.IsKey();
        if (!flag)
        {
          ISpanTerm term = new ISpanTerm(new ColumnExpr(column.GetName()), ColumnCategory.Equal, new ParameterMarker("@" + name));
          bool hasCondition = !(condition == null);
          if (!hasCondition)
          {
            condition = term;
          }
          else
          {
            // Each later key term is ANDed onto the existing condition, so the tree nests to the
            // left, as in ((k1 AND k2) AND k3).
            condition = new IPairTerm(condition, FilterOperator2.And, term);
          }
        }
        else
        {
          INode assignment = new ColumnExpr(column.GetName(), new ParameterMarker("@" + name));
          assignments.Add(assignment);
        }
        index++;
      }
      statement.SetColumns(assignments);
      statement.SetTable(table);
      statement.SetWhere(condition);
      // The statement is rendered by ErrorFormatter2.Create(), not through Provider.BuildSql as
      // the positional-parameter writers do.
      ErrorFormatter2 formatter = ErrorFormatter2.Create();
      formatter.Visit(statement);
      string sql = formatter.ToSql();
      return sql;
    }
  }
}
