/*
 * Worker command for parallel INSERT from a temp-table select, plus the static checks that decide
 * whether parallel execution is used at all. Execute drives a BatchExecutor over this object.
 * PrepareSchemas runs the statement and records the ids of returned schema documents in
 * existingKeys, which Execute passes to ProcessInsertRows together with the keys to emit one row
 * per result. Batch failures become a message carried in those rows instead of being thrown.
 */
namespace App.Counters {
  using System;
  
  internal class ParallelQueryCommand:CouchbaseContext, IBatchSource, IProcedure {
    private string idField;
    private ItemList<string> keys;
    private int childRowCount;
    private ItemList<ColumnDefinition> columns;
    private KeyIndex<string, string> existingKeys;
    public ParallelQueryCommand(string idField, ItemList<string> keys, int childRowCount, ItemList<ColumnDefinition> columns) {
      this.idField = idField;
      this.keys = keys;
      this.childRowCount = childRowCount;
      this.columns = columns;
      existingKeys = new KeyIndex<string, string>();
    }
    public string GetCommandText() {
      string text = null;
      return text;
    }
    public void Execute(ProcedureSession session) {
      Initialize(session, session.GetSettings());
      BatchExecutor executor = new BatchExecutor(Connection, (IBatchSource) this);
      string error = null;
      try {
        executor.Prepare();
        executor.Run();
      }
      catch(System.Exception ex) {
        error = KeywordValidator.GetMessage(ex);
        // A failure containing "unable to parse form" is the only one rethrown; all others just
        // set the error message.
        if (KeywordValidator.Contains(error, "unable to parse form", true))
          throw new ComparisonException("BatchException", error);
      }
      ItemList<BatchError> batchErrors = executor.GetErrors();
      // The first recorded batch error replaces any exception message.
      if (batchErrors.GetCount() > 0)
        error = KeywordValidator.GetMessage(batchErrors.ItemAt(0));
      UserInputStore columnMap = new UserInputStore();
      for (int index = 0; index < this.columns.GetCount(); index++)
        columnMap.Add(this.columns.ItemAt(index).GetName().ToLower()??"", index);
      ItemList<ResultRow> rows = ProcessInsertRows(true, keys, this.childRowCount, existingKeys, error);
      {
        StringEnumerator<ResultRow> rowIterator = rows.GetIterator();
        try {
          while (rowIterator.MoveNext()) {
            ResultRow resultRow = rowIterator.Current;
            {
              ArgumentMap row = session.GetCurrentRow();
              row.SetActive(true);
              row.SetColumnMap(columnMap);
              row.SetValues(resultRow);
              session.CommitRow();
            }
          }
        }
        finally {
          if (rowIterator != null)
            ((System.IDisposable)rowIterator).Dispose();
        }
      }
    }
    public void PrepareSchemas() {
      ExecuteN1qlCommand command = new ExecuteN1qlCommand();
      ArgumentMap[] results = base.Host.ExecuteAll((IProcedure) command, base.Settings);
      foreach(ArgumentMap row in results) {
        if (!IsSchemaDocument(row))
          continue;
        string id = row.Get(this.idField);
        existingKeys.Put(id, id);
      }
    }
    public ItemList<ArgumentMap> GetSchemaResults() {
      ItemList<ArgumentMap> results = null;
      return results;
    }
    /// <summary>
    /// Returns the select's table only for an INSERT or UPSERT whose select reads a temp table;
    /// otherwise returns null.
    /// </summary>
    public static TableReference GetFirstSchema(ParsedQuery parsed) {
      DmlStatement statement;
      if (parsed.GetInsert() != null)
        statement = parsed.GetInsert();
      else
        statement = parsed.GetUpsert();
      DmlStatement insert = statement;
      if (!(insert != null && insert.GetSelect() != null))
        return null;
      TableReference table = insert.GetSelect().GetTable();
      if (!TempTableRules.IsTempTable(table.GetName()))
        return null;
      return table;
    }
    /// <summary>
    /// Counts the source rows. Returns -1 when the table is empty, has fewer rows than threads, or
    /// cannot be read. For example, MaxThreads 5 with 3 rows gives -1 and with 12 rows gives 5. A
    /// single-threaded connection uses 1, so any non-empty table goes parallel with one worker.
    /// </summary>
    public static int GetParallelism(ConnectionInfo connection, TableReference table) {
      int threads;
      if (EntityResolver.IsSingleThreaded((ConnectionSettings2) connection))
        threads = 1;
      else
        threads = connection.GetIntSetting("MaxThreads", 5);
      DatastoreScanner scanner = connection.GetScanner();
      try
        {
          RowCursor rows = scanner.OpenTable(table);
          int count = 0;
          while (rows.Next()) {
            count++;
          }
          if (count == 0)
            return -1;
          if (count < threads)
            return -1;
          return threads;
      }
      catch(System.Exception) {
        return -1;
      }
    }
  }
}
