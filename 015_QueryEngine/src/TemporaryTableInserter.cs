/*
 * Inserts rows through a staging table: rows are written into a freshly created table beside the
 * destination, moved into the destination, and then the staging table is dropped. WriteRows holds
 * the provider's sync root lock for the whole run. It creates the staging table, fills it with
 * PrepareCommand and ProcessRows from the base writer, and calls MoveRowsToTable. MoveRowsToTable
 * either copies the staged rows into an existing destination, optionally after dropping or
 * truncating it, or renames the staging table to the destination name when no destination remains.
 * Each step is logged under the "[Insert Temporary Table Mode] " prefix.
 */
using System;
namespace QueryEngine
{
  // Summary:
  //     Insert rows by using the Temporary Table mode.
  internal sealed class TemporaryTableInserter : BatchWriter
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
    public TemporaryTableInserter(BaseSchemaProvider provider, IErrorLogger logger, int limit)
        : base(provider, logger, limit)
    {
    }

    // Summary:
    //     Transfers the rows into a temporary table and then into the destination table.
    //
    // Parameters:
    //   source:
    //     The rows to insert.
    //
    //   table:
    //     The destination table.
    //
    //   columns:
    //     A list of columns to insert.
    //
    //   options:
    //     Overall insert options.
    //
    // Returns:
    //     Rows effected.
    public override AlterColumnResult WriteRows(IResultSet source, IQueryClause table, ColumnDefinition[] columns, AlterColumnRequest options)
    {
      AlterColumnResult result;
      System.Data.Common.DbCommand command = null;
      string tempName = options.TemporaryTableName;
      IQueryClause tempTable;
      object syncRoot;
      System.Data.DataTable dataTable;
      AlterColumnRequest rowOptions;
      System.Exception error;
      bool lockTaken;
      AlterColumnResult returnValue;
      // A null or empty TemporaryTableName falls back to a fixed default suffix.
      bool flag = !StringHelper.IsNullOrEmpty(tempName);
      if (!flag)
      {
        tempName = "evdefen_temporary_table";
      }
      // The staging table sits in the same catalog and schema as the destination. Its name is the
      // destination name, "_" and the suffix; for table "Sales" and the default suffix it is
      // "Sales_evdefen_temporary_table".
      tempTable = new IQueryClause(table.GetCatalog(), table.GetSchema(), table.GetName() + "_" + tempName);
      string[] args;
      object lockObject = default(object);
      try
      {
        try
        {
          flag = this.Logger == null;
          if (!flag)
          {
            IErrorLogger logger = this.Logger;
            int level = BaseSchemaProvider.InfoLevel;
            string prefix = "[Insert Temporary Table Mode] ";
            string format = "Begin to transfer rows into the table {0}.";
            args = new string[1];
            // Table names in log messages are bracket-quoted with Quote('[', ']').
            args[0] = table.Quote('[', ']');
            logger.LogList(level, prefix, format, args);
          }
          syncRoot = this.Provider.GetSyncRoot();
          lockTaken = false;
          try
          {
            // The lock is held across staging, moving and dropping, so another writer using the
            // same sync root waits until the whole transfer has finished.
            System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
            // dropExisting is true, so a staging table left behind by an earlier failed run is
            // removed before the new one is created.
            tempTable = this.CreateTemporaryTable(tempTable, source.GetColumns(), true, options.CreateFlags);
            // The insert command targets the staging table, not the destination, and is built from
            // the source's columns.
            command = this.PrepareCommand(tempTable, source.GetColumns(), out dataTable);
            rowOptions = options.Clone();
            // A negative BatchSize on rowOptions is replaced by 0 before ProcessRows receives it.
            flag = rowOptions.BatchSize >= 0;
            if (!flag)
            {
              rowOptions.BatchSize = 0;
            }
            try
            {
              // BeginWrite and EndWrite bracket only the staging inserts; EndWrite runs even when
              // ProcessRows throws.
              this.Provider.BeginWrite(tempTable);
              result = this.ProcessRows(command, dataTable, source, columns, rowOptions);
            }
            finally
            {
              this.Provider.EndWrite(tempTable);
            }
            flag = this.Logger == null;
            if (!flag)
            {
              IErrorLogger logger = this.Logger;
              int level = BaseSchemaProvider.InfoLevel;
              string prefix = "[Insert Temporary Table Mode] ";
              string format = "{0} row(s) is inserted into the temporary table {1}";
              args = new string[2];
              // A null result is reported as 0 rows.
              args[0] = result == null ? "0" : string.Concat(result.RowsAffected);
              args[1] = tempTable.Quote('[', ']');
              logger.LogList(level, prefix, format, args);
            }
            // MoveRowsToTable receives the source's column definitions, which EnsureSchema
            // compares with the destination's existing columns.
            this.MoveRowsToTable(tempTable, table, source.GetColumns(), options);
            flag = this.Logger == null;
            if (!flag)
            {
              IErrorLogger logger = this.Logger;
              int level = BaseSchemaProvider.InfoLevel;
              string prefix = "[Insert Temporary Table Mode] ";
              string format = "{0} row(s) is inserted into the table {1}.";
              args = new string[2];
              // The count logged for the destination is the staging count from ProcessRows; the
              // copy or rename does not report its own count.
              args[0] = result == null ? "0" : string.Concat(result.RowsAffected);
              args[1] = table.Quote('[', ']');
              logger.LogList(level, prefix, format, args);
            }
            flag = tempTable == null;
            if (!flag)
            {
              // A failed drop of the staging table is logged as a warning and does not fail the
              // call, because the rows have already been moved by this point.
              try
              {
                TableDdl.DropTable(this.Provider, tempTable);
                flag = this.Logger == null;
                if (!flag)
                {
                  IErrorLogger logger = this.Logger;
                  int level = BaseSchemaProvider.InfoLevel;
                  string prefix = "[Insert Temporary Table Mode] ";
                  string format = "The temporary table {0} is deleted.";
                  args = new string[1];
                  args[0] = tempTable.Quote('[', ']');
                  logger.LogList(level, prefix, format, args);
                }
              }
              catch (System.Exception ex)
              {
                error = ex;
                flag = this.Logger == null;
                if (!flag)
                {
                  IErrorLogger logger = this.Logger;
                  int level = BaseSchemaProvider.WarningLevel;
                  string prefix = "[Insert Temporary Table Mode] ";
                  string format = "Unable to delete the temporary table: {0}. Error: {1}";
                  args = new string[2];
                  args[0] = tempTable.Quote('[', ']');
                  args[1] = StringHelper.GetErrorMessage(error);
                  logger.LogList(level, prefix, format, args);
                }
              }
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
        catch (System.Exception ex)
        {
          // Any failure in staging, moving or locking is logged at info level and rethrown
          // unchanged. The staging table is not dropped on this path; the next run's
          // CreateTemporaryTable removes it.
          error = ex;
          flag = this.Logger == null;
          if (!flag)
          {
            this.Logger.LogText(BaseSchemaProvider.InfoLevel, "[Insert Temporary Table Mode] ", "Unable to transfer rows. " + StringHelper.GetErrorMessage(error));
          }
          throw;
        }
      }
      finally
      {
        // The command from PrepareCommand is disposed whether the transfer succeeds or fails.
        flag = command == null;
        if (!flag)
        {
          command.Dispose();
        }
      }
      // A null result from ProcessRows becomes an empty result, so callers never receive null.
      flag = !(result == null);
      if (!flag)
      {
        result = new AlterColumnResult();
      }
      returnValue = result;
      return returnValue;
    }

    // Summary:
    //     Create a INSERT SQL.
    //
    // Parameters:
    //   table:
    //     The insert destination table.
    //
    //   columns:
    //     Columns to insert.
    //
    // Returns:
    //     An INSERT SQL statement.
    protected internal override string BuildStatement(IQueryClause table, ColumnDefinition[] columns)
    {
      IReferenceList<INode> values = new IReferenceList<INode>();
      int index = 0;
      while (index < columns.Length)
      {
        // Each column is paired with a positional marker @p1, @p2 and so on; for columns Id and
        // Name, @p1 goes into Id and @p2 into Name, so values are bound by column position.
        values.Add(new ColumnExpr(columns[index].GetColumnName(), new ParameterMarker("@p" + (index + 1))));
        index++;
      }
      IBulkInsert statement = new IBulkInsert((IConnectionHelper)null);
      statement.SetTable(table);
      statement.SetColumns(values);
      string sql = this.Provider.BuildSql(statement);
      return sql;
    }

    /// <summary>
    /// When dropExisting is true, the table is dropped first, and any drop failure, such as the
    /// table not yet existing, is only logged as a warning. The table is then created with the
    /// given columns and createFlags, and the same table object is returned.
    /// </summary>
    private IQueryClause CreateTemporaryTable(IQueryClause table, ColumnDefinition[] columns, bool dropExisting, int createFlags)
    {
      IQueryClause created;
      bool flag = !dropExisting;
      string[] args;
      if (!flag)
      {
        try
        {
          TableDdl.DropTable(this.Provider, table);
          flag = this.Logger == null;
          if (!flag)
          {
            IErrorLogger logger = this.Logger;
            int level = BaseSchemaProvider.InfoLevel;
            string prefix = "[Insert Temporary Table Mode] ";
            string format = "The temporary table {0} was dropped.";
            args = new string[1];
            args[0] = table.Quote('[', ']');
            logger.LogList(level, prefix, format, args);
          }
        }
        catch (System.Exception)
        {
          flag = this.Logger == null;
          if (!flag)
          {
            IErrorLogger logger = this.Logger;
            int level = BaseSchemaProvider.WarningLevel;
            string prefix = "[Insert Temporary Table Mode] ";
            string format = "Unable to drop the temporary table {0}.";
            args = new string[1];
            args[0] = table.Quote('[', ']');
            logger.LogList(level, prefix, format, args);
          }
        }
      }
      // Creation errors propagate to WriteRows, unlike drop errors.
      Reporter.CreateTable(table, columns, createFlags);
      flag = this.Logger == null;
      if (!flag)
      {
        IErrorLogger logger = this.Logger;
        int level = BaseSchemaProvider.InfoLevel;
        string prefix = "[Insert Temporary Table Mode] ";
        string format = "The temporary table {0} was created.";
        args = new string[1];
        args[0] = table.Quote('[', ']');
        logger.LogList(level, prefix, format, args);
      }
      created = table;
      return created;
    }

    /// <summary>
    /// Runs inside an optional transaction that starts before the destination's metadata is read
    /// and commits only after the copy or rename; any failure rolls it back and rethrows.
    /// </summary>
    private void MoveRowsToTable(IQueryClause tempTable, IQueryClause table, ColumnDefinition[] columns, AlterColumnRequest options)
    {
      ColumnDefinition[] existingColumns;
      System.Exception error;
      bool tableExists;
      bool flag = !options.UseTransaction;
      if (!flag)
      {
        this.Provider.BeginTransaction();
      }
      try
      {
        // If reading the destination's columns throws, the error is discarded and the destination
        // is treated as missing, the same as an empty column list.
        existingColumns = this.Provider.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
      }
      catch (System.Exception ex)
      {
        error = ex;
        existingColumns = null;
      }
      try
      {
        tableExists = existingColumns != null && existingColumns.Length > 0;
        flag = !tableExists;
        string[] args;
        if (!flag)
        {
          // With option 1 and drop action 1, an existing destination is dropped and tableExists is
          // cleared, so the rename branch below replaces it with the staging table. The truncate
          // check runs only when this branch does not apply.
          flag = !options.HasOption(1) || !options.HasDropAction(1);
          if (!flag)
          {
            TableDdl.DropTable(this.Provider, table);
            tableExists = false;
            flag = this.Logger == null;
            if (!flag)
            {
              IErrorLogger logger = this.Logger;
              int level = BaseSchemaProvider.InfoLevel;
              string prefix = "[Insert Temporary Table Mode] ";
              string format = "Drop table {0}";
              args = new string[1];
              args[0] = table.Quote('[', ']');
              logger.LogList(level, prefix, format, args);
            }
          }
          else
          {
            // With option 2 and clear action 1, the destination is emptied but kept, so after the
            // copy below it holds only the staged rows.
            flag = !options.HasOption(2) || !options.HasClearAction(1);
            if (!flag)
            {
              TableDdl.TruncateTable(this.Provider, table);
              flag = this.Logger == null;
              if (!flag)
              {
                IErrorLogger logger = this.Logger;
                int level = BaseSchemaProvider.InfoLevel;
                string prefix = "[Insert Temporary Table Mode] ";
                string format = "Truncate table {0}";
                args = new string[1];
                args[0] = table.Quote('[', ']');
                logger.LogList(level, prefix, format, args);
              }
            }
          }
        }
        // After the drop and truncate decisions, tableExists chooses between copying rows into the
        // destination and renaming the staging table.
        flag = !tableExists;
        if (!flag)
        {
          flag = !options.HasOption(1);
          if (!flag)
          {
            // Schema reconciliation runs only when option 1 is set, and it receives the
            // destination's existing columns for comparison.
            Reporter.EnsureSchema(table, columns, existingColumns, options);
          }
          flag = this.Logger == null;
          if (!flag)
          {
            IErrorLogger logger = this.Logger;
            int level = BaseSchemaProvider.InfoLevel;
            string prefix = "[Insert Temporary Table Mode] ";
            string format = "Ensure the schema for the table {0}";
            args = new string[1];
            args[0] = table.Quote('[', ']');
            logger.LogList(level, prefix, format, args);
          }
          // Rows are copied with INSERT ... SELECT over the staging table's own column list.
          TableDdl.CopyTableRows(this.Provider, tempTable, table);
          flag = this.Logger == null;
          if (!flag)
          {
            IErrorLogger logger = this.Logger;
            int level = BaseSchemaProvider.InfoLevel;
            string prefix = "[Insert Temporary Table Mode] ";
            string format = "Copy table rows from table {0} to {1}";
            args = new string[2];
            args[0] = tempTable.Quote('[', ']');
            args[1] = table.Quote('[', ']');
            logger.LogList(level, prefix, format, args);
          }
        }
        else
        {
          // With no destination left, the staging table is renamed to the destination's name, so
          // its rows are not copied a second time.
          TableDdl.RenameTable(this.Provider, tempTable, table);
          flag = this.Logger == null;
          if (!flag)
          {
            IErrorLogger logger = this.Logger;
            int level = BaseSchemaProvider.InfoLevel;
            string prefix = "[Insert Temporary Table Mode] ";
            string format = "Rename table {0} to {1}";
            args = new string[2];
            args[0] = tempTable.Quote('[', ']');
            args[1] = table.Quote('[', ']');
            logger.LogList(level, prefix, format, args);
          }
        }
        flag = !options.UseTransaction;
        if (!flag)
        {
          this.Provider.CommitTransaction();
        }
      }
      catch (System.Exception ex)
      {
        // Rollback happens only with UseTransaction set. The exception is rethrown to WriteRows,
        // which logs it.
        error = ex;
        flag = !options.UseTransaction;
        if (!flag)
        {
          this.Provider.RollbackTransaction();
        }
        throw;
      }
    }
  }
}
