/*
 * Queues INSERT, UPDATE, DELETE and upsert statements as rows in per-table staging entries of a
 * caching provider, then runs each staging entry as one set-based statement against its target
 * table. Execute turns each statement into a BatchPlan, either the one AddCommand prepared or one
 * cached by SQL text. It registers a BatchOperation on both the plan's shared StagingCommand and
 * the executor, then writes the bound row into the command's SchemaIndex. FlushBatch runs the
 * commands grouped by type and copies per-row status from a result entry back onto the operations.
 * Reset discards staged state, and BatchRules checks filters and rewrites null and empty values.
 */
using System;
using System.Security;
using System.Globalization;

namespace QueryEngine
{
  /// <summary>
  /// executed is true once FlushBatch has returned its counts. The next FlushBatch then returns an
  /// empty array, and the next Execute first calls Reset so the new batch starts from nothing.
  /// </summary>
  internal class BatchExecutor : BatchBase, IBatchSession, IBatchResults
  {
    /// <summary>
    /// Every collection starts empty, and the provider, culture and auto-commit choice are taken
    /// from the connection once, here. disableAutoCommit is readonly, so a setting changed later on
    /// the connection does not affect this executor.
    /// </summary>
    public BatchExecutor (DataConnection dss_)
    {
      connection = dss_;
      // Holds one StagingCommand per staging-table key from BatchPlan.MakeKey. Every plan built by
      // this executor shares it, so statements of the same type on the same table add to one
      // command.
      commands = new SynchronizedTable<string, StagingCommand>();
      // Plans cached by the statement text GetPlan takes from the statement. Repeated identical
      // statements reuse one plan and skip re-parsing.
      plans = new SynchronizedTable<string, BatchExecutor.BatchPlan>();
      operations = new TypedList<BatchOperation>();
      executed = false;
      provider = connection.HU().R();
      // A rule set of 0 makes ApplyNullHandling turn a null value into SpecialValues.gii and leave
      // an empty string unchanged, until SetNullMode changes it.
      insertNullRules = 0;
      updateNullRules = 0;
      culture = connection.enh.M();
      disableAutoCommit = connection.Vz("DisableAutoCommitInBatch", connection.Gy(SettingKey.DisableAutoCommitInBatch, true));

      // log is assigned only when this value is at least 4. It stays null otherwise, and every
      // message-building block below runs only when log is non-null.
      int level = connection.sq();
      if (level >= 4)
      {
        log = connection.HQ();
      }
    }


    /// <summary>
    /// Fixes one plan that every later Execute uses until ClearPending. A call made while a plan is
    /// already prepared returns without doing anything. The plan is not stored in plans, and
    /// Execute skips filter validation and planning while it is set.
    /// </summary>
    public void AddCommand (SqlText statement)
    {
      if (preparedPlan != null)
      {
        return;
      }

      // Validation runs before the plan is built, so a filter that is not allowed throws before
      // any StagingCommand is registered.
      BatchRules.ValidateFilter(statement, connection);

      BatchPlan result = new BatchPlan();

      try
      {
        // Any failure in Build is rethrown as a general exception whose message names the
        // statement, with the original as inner exception.
        result.Build(statement.B(), commands);
      }
      catch (Exception e)
      {
        throw new Exception(ErrorFactory.R("The query cannot be executed: {0} is not supported.", new object[] { statement.g() }), e);
      }

      // Assigned only after Build succeeded, so a statement that fails leaves no prepared plan.
      preparedPlan = result;

      if (log != null)
      {
        TextBuilder sb = new TextBuilder();
        sb.NV("Inserting data into memory table ");
        sb.NV(result.GetTemplate().keyTable.GetQualifiedName());
        sb.NV(".");
        sb.NV(" Query:");
        sb.NV(statement.B().ToString());
        sb.NV(".");
        connection.VN(sb.ToString(), 4);
      }
    }


    public void EnableResultCapture (bool enable)
    {
      captureResults = true;
    }


    /// <summary>
    /// preparedPlan is cleared before Reset so that Reset takes its full path: it removes every
    /// staging entry from the provider and empties the plan and command caches.
    /// </summary>
    public void ClearPending ()
    {
      preparedPlan = null;

      Reset();
    }


    /// <summary>
    /// Holds the result-entry items from the last command ExecuteCommands processed while capture
    /// was on. It is null after Reset.
    /// </summary>
    public TypedList<ColumnSpec2> GetLastResults ()
    {
      TypedList<ColumnSpec2> result = lastResults;
      return result;
    }


    public void Run (SqlText statement)
    {
      // Runs the statement with no parameter collection.
      Execute(statement, null);
    }


    /// <summary>
    /// Appends one operation to the batch and stages its row. Result slots in FlushBatch follow the
    /// order of Execute calls: three calls give a three-element array, index 0 for the first call.
    /// </summary>
    public void Execute (SqlText query, DataValueCollection parameters)
    {
      // A batch that was already flushed is discarded, so its operations and staged rows are not
      // counted again.
      if (executed)
      {
        Reset();
      }

      // A prepared plan takes priority; only without one is the query validated and planned here.
      BatchPlan plan = preparedPlan;

      if (plan == null)
      {
        BatchRules.ValidateFilter(query, connection);

        plan = GetPlan(query);

        if (log != null)
        {
          TextBuilder sb = new TextBuilder();
          sb.NV("Inserting data into memory table ");
          sb.NV(plan.GetTemplate().keyTable.GetQualifiedName());
          sb.NV(".");
          sb.NV(" Query:");
          sb.NV(query.B().ToString());
          sb.NV(".");
          connection.VN(sb.ToString(), 4);
        }
      }

      // The operation is recorded twice. The command's list lets ExecuteCommands assign status
      // rows by position within that command, and the executor's list gives FlushBatch its overall
      // order.
      StagingCommand command = plan.GetTemplate();
      BatchOperation operation = new BatchOperation(null);
      command.AddOperation(operation);

      // Add operation object to list
      operations.Add(operation);

      // The staging entry is created on first use and then kept by the command. BuildSql later
      // reads its columns.
      SchemaIndex table = command.GetOrCreateCommand(provider);
      CellBatch row;

      // The prepared path builds a positional row whose width equals the parameter count and
      // passes the plan's key column names with 1. The ad hoc path maps fields onto the table's
      // existing columns and passes 0.
      if (preparedPlan != null)
      {
        row = BuildRow(table, plan, parameters, false);

        // Apply field changes
        provider.BuildResult(table, plan.GetParameters(), plan.GetColumnNames(), row, 1);
      }
      else
      {
        row = BuildRow(table, plan, parameters, true);
        provider.EmitResult(table, plan.GetParameters(), row, 0);
      }

      if (log != null)
      {
        TextBuilder sb = new TextBuilder();
        sb.NV("Inserted data. Parameters:");

        for (int i = 0; i < row.u(); i++)
        {
          if (i != 0)
          {
            sb.NV(",");
          }

          // The SpecialValues.gii marker that ApplyNullHandling puts in place of a null is logged
          // apart from a plain null.
          if (object.ReferenceEquals(row.k(i), SpecialValues.gii))
          {
            sb.NV("EXPLICIT_NULL");
          }
          else if (row.k(i) == null)
          {
            sb.NV("[null]");
          }
          else
          {
            sb.NV(row.k(i));
          }
        }

        sb.NV(".");
        connection.VN(sb.ToString(), 4);
      }
    }


    /// <summary>
    /// Without a prepared plan, every staging entry is removed from the provider and both caches
    /// are emptied, so the next statements rebuild their commands. With a prepared plan, commands
    /// and plans stay, because the plan's command must remain valid. Only their operations and
    /// staged rows are cleared.
    /// </summary>
    public void Reset ()
    {
      if (preparedPlan == null)
      {
        try
        {
          if (commands != null)
          {
            AttributeEnumerator kvp = commands.GetKeyList();

            while (kvp.UK())
            {
              string key = (string)kvp.UH();
              StagingCommand command = commands.GetItem(key);

              if (command != null)
              {
                // Each command's staging entry is looked up by its key table. Only a non-null
                // result is removed.
                SchemaIndex entry = provider.GetOrCreateEntry(command.keyTable, false);

                if (entry != null)
                {
                  provider.RemoveEntry(entry);
                }
              }
            }
          }
        }
        catch (Exception)
        {
        }
        finally
        {
          // Runs in finally, so the caches are emptied even when removing an entry throws. Any
          // such exception is swallowed.
          plans.Clear();
          commands.Clear();
        }
      }
      else
      {
        try
        {
          if (commands != null)
          {
            AttributeEnumerator kvp = commands.GetKeyList();

            while (kvp.UK())
            {
              string key = (string)kvp.UH();
              StagingCommand command = commands.GetItem(key);

              if (command != null)
              {
                command.GetOperations().Clear();

                SchemaIndex entry = provider.GetOrCreateEntry(command.keyTable, false);

                if (entry != null)
                {
                  entry.Clear();
                }
              }
            }
          }
        }
        catch (Exception)
        {
        }
      }

      // Runs on both paths. After Reset the executor has no operations, no captured results, and
      // can be flushed again.
      operations.Clear();

      lastResults = null;
      executed = false;
    }


    /// <summary>
    /// Runs staged commands and returns one affected-row value per Execute call, in call order.
    /// When auto-commit is switched off here, q() is called on success and auto-commit is switched
    /// back on in finally. On failure, executed stays false, so the staged operations remain for
    /// another attempt.
    /// </summary>
    public int[] FlushBatch ()
    {
      if (executed)
      {
        return new int[0];
      }

      bool autoCommitChanged = false;

      try
      {
        // Auto-commit is turned off only when the setting asks for it and the session reports
        // ready. A failure here is only logged, and the batch runs with auto-commit unchanged.
        if (disableAutoCommit && IsAutoCommitAvailable())
        {
          autoCommitChanged = ChangeAutoCommit(false);
        }
      }
      catch (Exception e)
      {
        connection.VN(e.Message, 2);
      }


      try
      {
        // Fixed order: inserts (1), then upserts (4), updates (2) and deletes (3). Rows staged for
        // several types on the same table are therefore applied in this order, not in Execute
        // order.
        ExecuteCommands(1);
        ExecuteCommands(4);
        ExecuteCommands(2);
        ExecuteCommands(3);

        if (autoCommitChanged)
        {
          // Called only when this method itself switched auto-commit off, so a caller's own
          // transaction is left alone.
          connection.q();
        }

        int count = 0;

        if (operations != null)
        {
          count = operations.CountItems();
        }

        int[] result = new int[count];

        for (int i = 0; i < count; i++)
        {
          result[i] = operations.GetAt(i).GetAffectedRows();
        }

        executed = true;

        return result;
      }
      catch (Exception e)
      {
        // C() is called on the connection before the failure is rethrown as a SinkException tagged
        // "Batch".
        connection.C();
        throw new SinkException("Batch", ExceptionFormatter.R(e), e);
      }
      finally
      {
        // Incremented whatever the outcome, so every flush attempt passes a new number to the
        // statements it creates.
        batchNumber++;

        if (autoCommitChanged)
        {
          ChangeAutoCommit(true);
        }
      }
    }


    /// <summary>
    /// An index outside 0 to count-1, such as -1 or the count itself, gives 0 instead of throwing.
    /// </summary>
    public int GetRowCount (int i)
    {
      if ((i > -1) && (i < operations.CountItems()))
      {
        return operations.GetAt(i).GetAffectedRows();
      }

      return 0;
    }


    /// <summary>
    /// Returns null both for a successful operation and for an index outside the list.
    /// </summary>
    public Exception GetError (int i)
    {
      if ((i > -1) && (i < operations.CountItems()))
      {
        return operations.GetAt(i).GetErrorValue();
      }

      return null;
    }


    public int GetOperationCount ()
    {
      int count = operations.CountItems();

      return count;
    }


    /// <summary>
    /// Mode 1 sets the insert rules and mode 2 the update rules; any other mode is ignored. The
    /// value is a flag set of bits 1, 2, 4 and 8 read by ApplyNullHandling. It is applied in
    /// BuildRow, so it affects only later Execute calls.
    /// </summary>
    public void SetNullMode (int i, int count)
    {
      if (1 == i)
      {
        insertNullRules = count;
      }
      else if (2 == i)
      {
        updateNullRules = count;
      }
    }


    public void SetOutputEnabled (bool enabled)
    {
      // Stored and handed to each statement that ExecuteCommands creates.
      outputEnabled = enabled;
    }


    /// <summary>
    /// For every staged command of the given type, this builds SQL from the staging schema and
    /// creates a statement for it. It then reads the status rows of the Diagnostics2.y result entry
    /// and copies them onto the command's operations in order. ctx.mT() runs in finally for every
    /// statement that was created.
    /// </summary>
    private void ExecuteCommands (int mode)
    {
      int sendDebug = connection.sq();
      TypedList<StagingCommand> pending = GetCommands(mode);

      for (int i = 0; i < pending.CountItems(); i++)
      {
        StagingCommand command = pending.GetAt(i);
        StatementBase ctx = null;

        try
        {
          try
          {
            string sql = command.BuildSql();
            ctx = new CommandFactory().VV(connection, 1, sql);
            ctx.d(string.Concat(batchNumber));
            ctx.u(false);
            ctx.B(outputEnabled);
            ctx.oF(DataValueCollection.Instance);
          }
          catch (Exception e)
          {
            // Errors from building or setting up the statement are logged only when the debug
            // value is above 0, then rethrown.
            if (sendDebug > 0)
            {
              connection.VN(ExceptionFormatter.R(e), 0);
            }

            throw e;
          }

          TypedList<BatchOperation> batchOperations = command.GetOperations();
          int executedCount = batchOperations.CountItems();

          SchemaIndex batch = provider.GetOrCreateEntry(Diagnostics2.y, false);

          // With no result entry, every operation of this command gets 0. The return then leaves
          // the method, so later commands in pending are not processed.
          if (batch == null)
          {
            for (int j = 0; j < executedCount; j++)
            {
              BatchOperation operation = batchOperations.GetAt(j);
              operation.SetAffectedRows(0);
            }

            return;
          }

          TypedList<ColumnSpec2> results = batch.GetItems();

          // Overwritten for each command, so only the last command's items remain captured.
          if (captureResults)
          {
            lastResults = results;
          }

          ResultReader reader = null;
          int colStatus = -1;
          int colMessage = -1;
          int colCode = -1;
          int colAffected = -1;

          reader = new aBQ(batch);

          // Status columns are found by name, so their order in the result entry does not matter.
          colStatus = reader.oo("Success");
          colMessage = reader.oo("ErrorMessage");
          colCode = reader.oo("ErrorStatusCode");
          colAffected = reader.oo("AffectedRows");

          int o = 0;

          while (reader.oQ())
          {
            System.Exception ex = null;

            // Each status row covers `affected` operations, at least 1. Every operation it covers
            // gets 1 or 0 and the same error, not the row's count.
            int affected = StringUtil.Qj(reader.os(colAffected), 1);
            bool okay = StringUtil.QX(reader.os(colStatus), false);

            if (!okay)
            {
              // A message that StringUtil.yv flags is replaced by the fixed text "An unknown
              // exception occurred.", keeping the error code.
              string errCode = StringUtil.Qs(reader.os(colCode), "BatchException");
              string errMessage = reader.os(colMessage);

              if (StringUtil.yv(errMessage))
              {
                ex = ErrorFactory.q(errCode, "An unknown exception occurred.", new object[0]);
              }
              else
              {
                ex = ErrorFactory.q(errCode, errMessage, new object[0]);
              }
            }

            // Example with 5 operations and rows (ok, 3) then (failed, 0). The first row sets
            // operations 0 to 2 to 1. The second row sets operation 3 to 0 with the exception.
            // Operation 4 keeps the 0 it was constructed with. end is also capped by
            // executedCount.
            int end = o + (affected > 0 ? affected : 1);

            while ((o < end) && (o < executedCount))
            {
              BatchOperation operation = batchOperations.GetAt(o);
              operation.SetAffectedRows(okay ? 1 : 0);
              operation.SetError(ex);

              o++;
            }
          }

          // The summary is logged only from debug level 2. It sums affected rows and counts
          // operations that carry an error.
          if (sendDebug >= 2)
          {
            string tp = "UNKNOWN";

            switch (mode)
            {
              case 1: tp = "INSERT"; break;
              case 4: tp = "UPSERT"; break;
              case 2: tp = "UPDATE"; break;
              case 3: tp = "DELETE"; break;
            }

            int count = 0, fcount = 0;

            using (Cursor2<BatchOperation> cursor = batchOperations.CreateEnumerator())
            {
              while (cursor.MoveNext())
              {
                BatchOperation ot = cursor.Current;
                count += ot.GetAffectedRows();

                if (ot.GetErrorValue() != null)
                {
                  fcount++;
                }
              }
            }

            string dbg = LogFormat.k("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", new object[] { tp, command.targetTable.GetQualifiedName(), executedCount, count, fcount });

            connection.Tl(dbg, 2, "SQL ", "Bulk  ");
          }
        }
        finally
        {
          if (ctx != null)
          {
            ctx.mT();
          }
        }
      }
    }


    /// <summary>
    /// Picks the commands whose operationType equals type, in the order the command table
    /// enumerates its keys.
    /// </summary>
    private TypedList<StagingCommand> GetCommands (int type)
    {
      TypedList<StagingCommand> result = new TypedList<StagingCommand>();

      if (commands != null)
      {
        AttributeEnumerator kvp = commands.GetKeyList();

        while (kvp.UK())
        {
          string key = (string)kvp.UH();
          StagingCommand command = commands.GetItem(key);

          if (command.operationType == type)
          {
            result.Add(command);
          }
        }
      }

      return result;
    }


    /// <summary>
    /// Builds one staged row from the plan's parallel field and value lists. Parameter placeholders
    /// are bound by name, then the null rules of the plan's type are applied: insert rules for type
    /// 1, update rules for type 2, 0 otherwise.
    /// </summary>
    private CellBatch BuildRow (SchemaIndex table, BatchPlan plan, DataValueCollection parameters, bool mapColumns)
    {
      ColumnList<ColumnBase> fields = plan.GetParameters();
      TypedList<object> values = plan.GetValues();
      int rules = 0;

      if (1 == plan.GetTemplate().operationType)
      {
        rules = insertNullRules;
      }
      else if (2 == plan.GetTemplate().operationType)
      {
        rules = updateNullRules;
      }

      int count = fields.C();
      int[] positions = new int[count];
      int width;

      // Fields are matched to existing table columns, and a field with a negative index is
      // appended after them. Example: columns ID, NAME, AGE and fields NAME, CITY give positions 1
      // and 3 and a width of 4.
      if (mapColumns)
      {
        width = table.GetCount();

        for (int i = 0; i < count; i++)
        {
          positions[i] = table.IndexOf(fields.t(i).h());

          if (positions[i] < 0)
          {
            positions[i] = width++;
          }
        }
      }
      else
      {
        // Positional layout: field i goes to cell i.
        width = count;

        for (int i = 0; i < count; i++)
        {
          positions[i] = i;
        }
      }

      CellBatch row = new CellBatch(width);
      row.u(width);

      for (int i = 0; i < count; i++)
      {
        object value = values.GetAt(i);

        // A ColumnRef is a placeholder. It is bound to the first parameter that StringUtil.u
        // matches against its name, and it throws "Unable to bind the parameter" when none
        // matches.
        if (value is ColumnRef)
        {
          string name = ((ColumnRef)value).X();
          DataValue parameter = null;

          for (int j = 0; j < parameters.C(); j++)
          {
            DataValue candidate = parameters.t(j);

            if (candidate != null && StringUtil.u(name, 1, candidate.GetName(), 0))
            {
              parameter = candidate;
              break;
            }
          }

          if (parameter == null)
          {
            throw new Exception(ErrorFactory.R("Unable to bind the parameter: {0}.", new object[] { name }));
          }

          // A parameter with precision 1 is used unchanged. Any other is converted through
          // ColumnMeta.W with this executor's culture.
          if (parameter.GetPrecision() == 1)
          {
            value = parameter.GetValue();
          }
          else
          {
            value = ColumnMeta.W(parameter.GetValue(), null, connection.KA(), culture);
          }
        }

        row.p(positions[i], BatchRules.ApplyNullHandling(value, rules));
      }

      return row;
    }


    /// <summary>
    /// Update and delete statements may first be rewritten in place. The cache key is taken after
    /// that rewrite, so rewritten statements are cached under their new text.
    /// </summary>
    private BatchPlan GetPlan (SqlText statement)
    {
      if (connection.Vz("NormalizeBatchStatement", false))
      {
        IQueryNode node = statement.B();

        if (node is CollateExpression || node is DeleteStatement2)
        {
          statement = NormalizeStatement(statement);
        }
      }

      string sql = statement.g();

      // A cache hit returns the same BatchPlan object, and with it the same shared StagingCommand.
      if (plans.ContainsKey(sql))
      {
        return plans.GetItem(sql);
      }

      BatchPlan plan = new BatchPlan();
      plan.Build(statement.B(), commands);
      plans.Swap(sql, plan);

      return plan;
    }


    /// <summary>
    /// Rewrites the statement in place with column data for its target, then returns the same
    /// instance.
    /// </summary>
    private SqlText NormalizeStatement (SqlText statement)
    {
      IQueryNode node = statement.B();
      SynchronizedTable<string, ColumnCollection2> columns = connection.Kj(node);
      new QueryRewriter(columns, node.bs()).ProcessQuery(statement);

      return statement;
    }


    /// <summary>
    /// Without a session this reports false, so FlushBatch leaves auto-commit untouched.
    /// </summary>
    private bool IsAutoCommitAvailable ()
    {
      BaseProvider session = connection.He();

      if (session != null)
      {
        return session.IsReady();
      }

      return false;
    }


    /// <summary>
    /// Returns true when a session existed to receive the change. FlushBatch uses that result to
    /// decide whether to restore auto-commit.
    /// </summary>
    private bool ChangeAutoCommit (bool enabled)
    {
      BaseProvider session = connection.He();

      if (session != null)
      {
        session.SetAutoCommit(enabled);
        return true;
      }

      return false;
    }


    /// <summary>
    /// Holds the parsed shape of one statement: parallel lists of fields and values, the filter key
    /// columns, and the StagingCommand shared by every plan that targets the same staging table.
    /// </summary>
    internal sealed class BatchPlan
    {
      public StagingCommand GetTemplate ()
      {
        StagingCommand result = command;
        return result;
      }


      public ColumnList<ColumnBase> GetParameters ()
      {
        ColumnList<ColumnBase> result = fields;
        return result;
      }


      public TypedList<object> GetValues ()
      {
        TypedList<object> result = values;
        return result;
      }


      public TypedList<string> GetColumnNames ()
      {
        TypedList<string> result = keyColumns;
        return result;
      }


      /// <summary>
      /// Statement types map to codes: InsertStatement 1, CollateExpression 2 (update),
      /// DeleteStatement2 3, SqlSelectStatement 4 (upsert). Any other node throws "Unsupported
      /// statement type."
      /// </summary>
      public void Build (IQueryNode outputStatement, SynchronizedTable<string, StagingCommand> cache)
      {
        string type;

        if (outputStatement is InsertStatement)
        {
          this.statementType = 1;
          type = "@INSERT";
        }
        else if (outputStatement is CollateExpression)
        {
          this.statementType = 2;
          type = "@UPDATE";
        }
        else if (outputStatement is DeleteStatement2)
        {
          this.statementType = 3;
          type = "@DELETE";
        }
        else if (outputStatement is SqlSelectStatement)
        {
          this.statementType = 4;
          type = "@UPSERT";
        }
        else
        {
          throw new Exception(ErrorFactory.R("Unsupported statement type.", new object[0]));
        }

        string databaseName = null;
        string schemaName = null;
        string tableName = null;

        // The three name parts are copied in order, and the type suffix is appended to the last
        // part. Example: parts A, B, Orders on an insert give the staging table A, B,
        // Orders@INSERT. Different statement types on one table therefore never share a command.
        QueryField table = outputStatement.bs();

        if (!StringUtil.yv(table.GetSchemaName()))
        {
          databaseName = table.GetSchemaName();
        }

        if (!StringUtil.yv(table.GetTableName()))
        {
          schemaName = table.GetTableName();
        }

        if (!StringUtil.yv(table.GetColumnName()))
        {
          tableName = table.GetColumnName() + type;
        }

        this.sourceTable = table;
        this.stagingTable = new QueryField(databaseName, schemaName, tableName);

        CollectFields(outputStatement);

        string key = GetCacheKey();

        // The first plan for a staging key creates the command. Later plans reuse it, even when
        // their column lists differ, so their operations accumulate on one command.
        if (cache.ContainsKey(key))
        {
          this.command = cache.GetItem(key);
        }
        else
        {
          this.command = new StagingCommand(sourceTable, stagingTable, statementType);
          cache.Swap(key, command);
        }
      }


      /// <summary>
      /// Computed on first call and kept, because the staging table does not change after Build.
      /// </summary>
      private string GetCacheKey ()
      {
        if (cacheKey == null)
        {
          cacheKey = MakeKey(stagingTable);
        }

        string result = cacheKey;
        return result;
      }


      /// <summary>
      /// Assignments are collected first and filter comparisons after them, into the same parallel
      /// lists, so field i always pairs with value i. Only filter columns are recorded as key
      /// columns.
      /// </summary>
      private void CollectFields (IQueryNode outputStatement)
      {
        this.fields = new ColumnList<ColumnBase>();
        this.values = new TypedList<object>();
        this.keyColumns = new TypedList<string>();

        CollectAssignments(outputStatement.bF(), fields, values);
        CollectFilterValues(outputStatement.bx(), fields, values, keyColumns);
      }


      /// <summary>
      /// Generates a key out of the table.
      /// </summary>
      private string MakeKey (QueryField table)
      {
        // Upper-casing makes the key case-insensitive, so Orders and ORDERS map to one command.
        string qualified = table.BuildQualifiedName('[', ']');
        string upper = qualified.ToUpper();

        return upper;
      }


      /// <summary>
      /// A value with a subquery keeps its expression, a null-kind value is stored as null, and any
      /// other value is stored as converted by val.i("").
      /// </summary>
      private void CollectAssignments (ColumnList<ColumnBase> fieldsSource, ColumnList<ColumnBase> targetFields, TypedList<object> targetValues)
      {
        int c = fieldsSource.C();

        for (int i = 0; i < c; i++)
        {
          ColumnBase sourceField = fieldsSource.t(i);

          targetFields.Add(new ResultColumn(sourceField.h()));

          if (sourceField.HasSubquery())
          {
            targetValues.Add(sourceField.GetExpression());
          }
          else
          {
            ColumnMeta val = sourceField.X();

            if (val.n() == ValueKind.Null)
            {
              targetValues.Add(null);
            }
            else
            {
              targetValues.Add(val.i(""));
            }
          }
        }
      }


      /// <summary>
      /// Walks AND and OR trees left side first. From each comparison it takes the column name from
      /// the ResultColumn side and the value from the other side. A comparison with no column side
      /// adds nothing.
      /// </summary>
      private void CollectFilterValues (Expression el, ColumnList<ColumnBase> targetFields, TypedList<object> targetValues, TypedList<string> targetKeys)
      {
        if (el is LeafExpression)
        {
          LeafExpression opt = (LeafExpression)el;

          string fieldName = null;
          ColumnRef constField = null;
          ColumnMeta paramField = null;

          if (opt.B())
          {
            constField = (ColumnRef)opt.L();
          }
          else if (opt.L() is ResultColumn)
          {
            fieldName = ((ResultColumn)opt.L()).h();
          }
          else if (opt.L() is ColumnRef)
          {
            paramField = ((ColumnRef)opt.L()).EvaluateNull();
          }
          else if (opt.L() is RoutineReference)
          {
            paramField = ((RoutineReference)opt.L()).EvaluateNull();
          }

          if (opt.Y())
          {
            constField = (ColumnRef)opt.M();
          }
          else if (opt.M() is ResultColumn)
          {
            fieldName = ((ResultColumn)opt.M()).h();
          }
          else if (opt.M() is ColumnRef)
          {
            paramField = ((ColumnRef)opt.M()).EvaluateNull();
          }
          else if (opt.M() is RoutineReference)
          {
            paramField = ((RoutineReference)opt.M()).EvaluateNull();
          }

          // The field, key and value are added together only when a column name was found, keeping
          // the three lists aligned.
          if (!StringUtil.yv(fieldName))
          {
            targetFields.Add(new ResultColumn(fieldName));
            targetKeys.Add(fieldName);

            if (constField != null)
            {
              targetValues.Add(constField);
            }
            else
            {
              if (paramField.n() == ValueKind.Null)
              {
                targetValues.Add(null);
              }
              else
              {
                targetValues.Add(paramField.i(null));
              }
            }
          }
        }
        else if (el is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)el;

          if (binary.v() is Expression)
          {
            CollectFilterValues((Expression)binary.v(), targetFields, targetValues, targetKeys);
          }

          if (binary.t() is Expression)
          {
            CollectFilterValues((Expression)binary.t(), targetFields, targetValues, targetKeys);
          }
        }
      }


      private StagingCommand command;
      private ColumnList<ColumnBase> fields;
      private TypedList<object> values;
      private TypedList<string> keyColumns;
      private QueryField sourceTable;
      private QueryField stagingTable;
      private int statementType;
      private string cacheKey;
    }


    /// <summary>
    /// Pairs a real target table with its staging table and statement type, and collects the
    /// operations whose rows are staged in that table's SchemaIndex.
    /// </summary>
    internal sealed class StagingCommand
    {
      public readonly QueryField targetTable;

      /// <summary>
      /// The staging entry is created on the first call and reused afterwards.
      /// </summary>
      public SchemaIndex GetOrCreateCommand (CachingProvider provider)
      {
        SchemaIndex result;

        if (schemaIndex == null)
        {
          schemaIndex = provider.GetOrCreateEntry(keyTable, true);
        }

        result = schemaIndex;
        return result;
      }


      /// <summary>
      /// Needs the staging entry from GetOrCreateCommand, which Execute always calls before a
      /// flush. Columns are listed in staging-schema order, each bracketed, and read from the
      /// staging name plus "#Temp". An insert gives the shape INSERT INTO target (cols) SELECT cols
      /// FROM staging#Temp.
      /// </summary>
      public string BuildSql ()
      {
        QueryField target = targetTable;
        TextBuilder sb = new TextBuilder();

        ColumnMetadata[] columns = schemaIndex.ToArray();

        for (int i = 0; i < columns.Length; i++)
        {
          if (sb.k() > 0)
          {
            sb.NV(", ");
          }

          sb.NV("[").NV(IdentifierQuoter2.eg(columns[i].GetDisplayName())).NV("]");
        }

        string targetName = this.QuoteTableName(target, '[', ']');
        QueryField tempTable = new QueryField(keyTable.GetSchemaName(), keyTable.GetTableName(), keyTable.GetColumnName() + "#Temp");
        string tempName = this.QuoteTableName(tempTable, '[', ']');
        string sql;

        if (operationType == 1)
        {
          TextBuilder hsb = new TextBuilder();
          hsb.NV("INSERT INTO ").NV(targetName).NV(" (").NV(sb.ToString()).NV(") ");
          hsb.NV("SELECT ").NV(sb.ToString()).NV(" FROM ").NV(tempName);
          sql = hsb.ToString();
        }
        else if (operationType == 2)
        {
          TextBuilder hsb = new TextBuilder();
          hsb.NV("UPDATE ").NV(targetName).NV(" (").NV(sb.ToString()).NV(") ");
          hsb.NV("SELECT ").NV(sb.ToString()).NV(" FROM ").NV(tempName);
          sql = hsb.ToString();
        }
        else if (operationType == 3)
        {
          TextBuilder hsb = new TextBuilder();
          hsb.NV("DELETE FROM ").NV(targetName).NV(" ");
          hsb.NV("WHERE EXISTS SELECT ").NV(sb.ToString()).NV(" FROM ").NV(tempName);
          sql = hsb.ToString();
        }
        else if (operationType == 4)
        {
          TextBuilder hsb = new TextBuilder();
          hsb.NV("UPSERT INTO ").NV(targetName).NV(" (").NV(sb.ToString()).NV(") ");
          hsb.NV("SELECT ").NV(sb.ToString()).NV(" FROM ").NV(tempName);
          sql = hsb.ToString();
        }
        else
        {
          // Only types 1 to 4 produce SQL; any other type throws with the bracketed target name.
          throw new Exception(ErrorFactory.R("Invalid query [{0}].", new object[] { targetName }));
        }

        return sql;
      }


      public TypedList<BatchOperation> GetOperations ()
      {
        TypedList<BatchOperation> result = operations;
        return result;
      }


      public readonly QueryField keyTable;
      public readonly int operationType;

      /// <summary>
      /// Writes each non-empty name part between c1 and c2, with a dot only between parts that were
      /// written. Three non-empty parts give the shape [a].[b].[c], each passed through
      /// IdentifierQuoter2.eg.
      /// </summary>
      private string QuoteTableName (QueryField table, char c1, char c2)
      {
        TextBuilder sb = new TextBuilder();

        string first = table.GetSchemaName();

        if (!StringUtil.yv(first))
        {
          sb.NV(c1).NV(IdentifierQuoter2.eg(first)).NV(c2);
        }

        string second = table.GetTableName();

        if (!StringUtil.yv(second))
        {
          if (sb.k() != 0)
          {
            sb.NV('.');
          }

          sb.NV(c1).NV(IdentifierQuoter2.eg(second)).NV(c2);
        }

        string third = table.GetColumnName();

        if (!StringUtil.yv(third))
        {
          if (sb.k() != 0)
          {
            sb.NV('.');
          }

          sb.NV(c1).NV(IdentifierQuoter2.eg(third)).NV(c2);
        }

        string result = sb.ToString();
        return result;
      }


      public StagingCommand (QueryField insertTable, QueryField mergeTable, int type)
      {
        this.targetTable = insertTable;
        this.keyTable = mergeTable;
        this.operationType = type;
      }


      public void AddOperation (BatchOperation op)
      {
        operations.Add(op);
      }


      private SchemaIndex schemaIndex;
      private TypedList<BatchOperation> operations = new TypedList<BatchOperation>();
    }
    private DataConnection connection;

    private SynchronizedTable<string, StagingCommand> commands;
    private SynchronizedTable<string, BatchPlan> plans;

    private TypedList<BatchOperation> operations;

    private bool executed;

    private CachingProvider provider;

    private BatchPlan preparedPlan;

    private int insertNullRules;
    private int updateNullRules;

    private System.Globalization.CultureInfo culture;
    private TypedList<ColumnSpec2> lastResults;

    private ILogSink log;

    private int batchNumber = 1;

    private bool captureResults = true;
    private readonly bool disableAutoCommit;

    private bool outputEnabled = true;
  }


  /// <summary>
  /// Result slot for one executed statement. affectedRows starts at 0 and stays 0 when no status
  /// row reaches this operation, and error stays null unless a failed row sets it.
  /// </summary>
  internal class BatchOperation
  {
    public BatchOperation (SqlText stmt_)
    {
      statement = stmt_;
      affectedRows = 0;
    }


    public void SetAffectedRows (int status_)
    {
      affectedRows = status_;
    }


    public void SetError (Exception ex_)
    {
      error = ex_;
    }


    public int GetAffectedRows ()
    {
      int result = affectedRows;
      return result;
    }


    public Exception GetErrorValue ()
    {
      Exception result = error;
      return result;
    }


    private SqlText statement;

    private int affectedRows;
    private Exception error;
  }


  /// <summary>
  /// Provides some misc functions.
  /// </summary>
  internal sealed class BatchRules
  {
    /// <summary>
    /// Ensures that a batch update or delete filters only on key columns compared with '=',
    /// unless filtering on any column is allowed.
    /// </summary>
    public static void ValidateFilter (SqlText query, DataConnection dss_)
    {
      // The check is skipped when either permission holds, when the query or its node is null, and
      // for any command kind other than Update or Delete.
      bool allowFilterOnAnything = dss_.sO();
      bool allowNonKeyColumnInWhereClause = dss_.Vz("AllowNonKeyColumnInWhereClause", dss_.Gy(SettingKey.AllowNonKeyColumnInWhereClause, false));

      if ((!allowFilterOnAnything) && (!allowNonKeyColumnInWhereClause) && (query != null) && (query.B() != null) && (CommandKind.Update == query.a() || CommandKind.Delete == query.a()))
      {
        IQueryNode node = query.B();
        QueryField table = node.bs();
        // The target's column metadata is fetched with the same three name parts that BatchPlan
        // reads from the statement.
        ColumnCollection2 columns = dss_.p(table.GetSchemaName(), table.GetTableName(), table.GetColumnName(), true);

        CheckFilter(node.bx(), columns);
      }
    }


    /// <summary>
    /// Rule 1 reads q() from the x and enq settings, and rule 2 reads W(); any other rule leaves
    /// both null and returns 0. insType adds 4 or 1 and updType adds 8 or 2. Example:
    /// "INSERTASEMPTY" with "IGNOREININSERT" gives 1 | 8 = 9.
    /// </summary>
    public static int GetNullHandlingFlags (DataConnection dss_, int rule)
    {
      int flags = 0;

      string insType = null;
      string updType = null;

      if (1 == rule)
      {
        insType = dss_.x.q();
        updType = dss_.enq.q();
      }
      else if (2 == rule)
      {
        insType = dss_.x.W();
        updType = dss_.enq.W();
      }

      if (!StringUtil.yv(insType))
      {
        if (insType.Equals("IGNOREININSERT"))
        {
          flags |= 4;
        }
        else if (insType.Equals("INSERTASEMPTY"))
        {
          flags |= 1;
        }
      }

      if (!StringUtil.yv(updType))
      {
        if (updType.Equals("IGNOREININSERT"))
        {
          flags |= 8;
        }
        else if (updType.Equals("INSERTASNULL"))
        {
          flags |= 2;
        }
      }

      if (!StringUtil.yv(insType))
      {
        if (insType.Equals("IGNOREINUPDATE"))
        {
          flags |= 4;
        }
        else if (insType.Equals("UPDATETOEMPTY"))
        {
          flags |= 1;
        }
      }

      if (!StringUtil.yv(updType))
      {
        if (updType.Equals("IGNOREINUPDATE"))
        {
          flags |= 8;
        }
        else if (updType.Equals("UPDATETONULL"))
        {
          flags |= 2;
        }
      }

      int result = flags;
      return result;
    }


    /// <summary>
    /// Bit 4 drops a null, and otherwise a null becomes SpecialValues.gii, or "" when bit 1 is set.
    /// An empty string becomes null under bit 8 or 2. Example with 9: null becomes "" and ""
    /// becomes null. With 0, null becomes SpecialValues.gii and "" is kept.
    /// </summary>
    public static object ApplyNullHandling (object value, int ruleSet)
    {
      if (value == null)
      {
        // null

        if ((ruleSet & 4) > 0)
        {
          return null;
        }

        value = SpecialValues.gii;

        if ((ruleSet & 1) > 0)
        {
          value = "";
        }
      }
      else
      {
        // not null

        if ("".Equals(value))
        {
          // empty
          if ((ruleSet & 8) > 0)
          {
            return null;
          }

          if ((ruleSet & 2) > 0)
          {
            value = null;
          }
        }
      }

      return value;
    }


    /// <summary>
    /// Every leaf must be an Equal comparison between a ResultColumn and a ColumnRef, in either
    /// order. The column must pass index.O and be searchable or flagged valid in WHERE. A missing
    /// filter is neither a leaf nor a binary expression, so it throws.
    /// </summary>
    private static void CheckFilter (Expression whereClause, ColumnCollection2 index)
    {
      if (whereClause is LeafExpression)
      {
        bool okay = false, compEq = false, fieldCheck = false;
        string fieldName = "";

        LeafExpression comparison = (LeafExpression)whereClause;

        if (comparison.g() == AtomKind.Equal)
        {
          compEq = true;
        }

        if (comparison.L() is ResultColumn)
        {
          fieldName = ((ResultColumn)comparison.L()).h();

          if (comparison.M() is ColumnRef)
          {
            fieldCheck = true;
          }
        }
        else if (comparison.M() is ResultColumn)
        {
          fieldName = ((ResultColumn)comparison.M()).h();

          if (comparison.L() is ColumnRef)
          {
            fieldCheck = true;
          }
        }

        // A column unknown to the metadata, or metadata that is null, leaves okay false, and the
        // column name is reported in the exception.
        if ((index != null) && (index.O(fieldName)))
        {
          if (index.IsSearchableByName(fieldName))
          {
            okay = true;
          }
          else
          {
            string validInWhere = index.GetExtraInfo(fieldName, UpdateStatement.ValidInWhereAttribute);

            if (StringUtil.QX(validInWhere, false))
            {
              okay = true;
            }
          }
        }

        if ((!okay) || (!compEq) || (!fieldCheck))
        {
          throw ErrorFactory.q("", ErrorFactory.R("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", new object[] { fieldName }), new object[0]);
        }
      }
      else if (whereClause is BinaryExpression)
      {
        BinaryExpression binary = (BinaryExpression)whereClause;

        // Only AND joins are accepted. "ID = ? AND CODE = ?" passes when both columns qualify,
        // while any OR throws before its sides are checked.
        if (binary.a() != Connective.And)
        {
          throw ErrorFactory.q("", ErrorFactory.R("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", new object[] { "" }), new object[0]);
        }

        if (binary.v() is Expression)
        {
          CheckFilter((Expression)binary.v(), index);
        }

        if (binary.t() is Expression)
        {
          CheckFilter((Expression)binary.t(), index);
        }
      }
      else
      {
        throw ErrorFactory.q("", ErrorFactory.R("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", new object[] { "" }), new object[0]);
      }
    }
  }
}
