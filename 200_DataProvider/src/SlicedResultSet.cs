/*
 * Runs a list of select statements as slices and streams their rows as one result set. The
 * constructor splits the statements into a linked chain of SliceCursor groups holding at most
 * maxSlices each; when metadata is required, the first statement runs at once and forms a group of
 * its own. Fetch(-1) starts at the head, and AdvanceRow walks each group's buffered rows, loading
 * the next batch or moving to the next group as each runs dry. Each group runs its slices serially
 * or on worker threads, buffers rows through the shared UniqueRowSet, and passes its key mask and
 * columns on to the next.
 */
using System;
using System.Threading;
using System.Collections.Generic;

namespace DataProvider
{
  // sliced execution runtime for simple queries
  internal sealed class SlicedResultSet : ResultSet
  {
    SliceCursor head;
    SliceCursor current;

    /// <summary>
    /// Process-wide switch read by every slice: when true, non-direct slices use
    /// factory.CreateScope instead of PushToDriver.
    /// </summary>
    public static bool UseSynchronousSlices = false;

    // number of milliseconds to wait between fetch attempts
    public static int PulseWaitMs = 1000;

    ConnectionSettings5[] columns;
    /// <summary>
    /// Shared with the owning query and passed to every cursor for row loading.
    /// </summary>
    UniqueRowSet uniqueRows;

    public SlicedResultSet(RecordList2<SelectStatement> statements, IStatementBuilder builder, IFactory factory, int commandBehavior, IEmitContext emitContext, bool executeDirect, UniqueRowSet uniqueRows, bool requireMetadata)
    {
      this.uniqueRows = uniqueRows;

      this.head = null;
      int offset = 0;

      // The first cursor detects key columns; later ones are created with detection off and
      // receive the mask through Detach.
      SliceCursor cursor = new SliceCursor(builder, factory, commandBehavior, emitContext, offset, executeDirect, true);
      using (ItemEnumerator<SelectStatement> enumerator = statements.CreateEnumerator())
      {
        while (enumerator.MoveNext())
        {
          SelectStatement statement = enumerator.Current;
          // Trace with maxSlices 10 and 25 statements, metadata found on the first: once head is
          // set, the cursor == head test sends the next statement to a new cursor, so the head
          // holds only statement 1, followed by cursors of 10, 10 and 4 statements at offsets 1,
          // 11 and 21.
          if (cursor == this.head || !(cursor.TryAddSource(statement)))
          {
            //compute base offset
            offset = offset + cursor.GetBufferedCount();
            cursor = cursor.SetNext(new SliceCursor(builder, factory, commandBehavior, emitContext, offset, executeDirect, false));
            cursor.TryAddSource(statement);
          }
          else if (this.head == null)
          {
            // Only the first statement added to a still-headless cursor reaches this branch.
            if (requireMetadata)
            {
              // InitializeMetadata runs that statement immediately and keeps its result for later
              // reading.
              this.columns = cursor.InitializeMetadata();
              if (this.columns != null)
              {
                this.head = cursor;
              }
              else
              {
                // A statement that yields no columns is dropped: its cursor is released and
                // replaced, and the next statement gets the metadata attempt; if none succeeds,
                // head stays null and Fetch(-1) returns false.
                cursor.ReleaseAll();
                offset = offset + cursor.GetBufferedCount(); //compute base offset
                cursor = new SliceCursor(builder, factory, commandBehavior, emitContext, offset, executeDirect, true);
              }
            }
            else
            {
              this.head = cursor;
            }
          }
        }
      }
    }
    public bool IsBuffered()
    {
      return false;
    }
    public bool AdvanceRow()
    {
      while (this.current != null)
      {
        if (this.current.MoveNextRow(this.uniqueRows))
        {
          return true;
        }

        // AdvanceSlice fails only when no cursor is left, which also ends the loop.
        if (AdvanceSlice() && AdvanceRow())
        {
          return true;
        }
      }

      return false;
    }
    public bool Fetch(int mode)
    {
      // Empty groups are skipped until one has buffered rows; returns false if every group is
      // empty.
      if (mode == -1 && this.InitializeCursor())
      {
        while (this.current != null)
        {
          if (this.current.CountBuffered() > 0)
          {
            return true;
          }

          if (!(AdvanceSlice()))
          {
            break;
          }
        }
      }
      else if (mode == -2 && this.current != null)
      {
        // Used by SlicedQuery after switching groups, so the next AdvanceRow starts again at the
        // first buffered row.
        return this.current.ResetIndex();
      }

      return false;
    }
    public void Release()
    {
      SliceCursor cursor;
      // Detach does not unlink cursors, so the chain from head still reaches every group here.
      for (cursor = this.head; cursor != null; cursor = cursor.GetNext()) {
        cursor.ReleaseAll();
      } //end-of-for
    }
    public ConnectionSettings5[] GetColumns()
    {
      return this.columns;
    }
    public object GetValue(int index)
    {
      // Needs a current cursor, which a successful Fetch(-1) provides.
      return this.current.GetSliceValue(index);
    }
    public object GetValueAt(int index, int option)
    {
      return this.current.GetSliceValueAt(index, option);
    }
    public int ColumnCount()
    {
      return this.columns == null ? 0 : this.columns.Length;
    }
    public int RowCount()
    {
      return this.current == null ? 0 : this.current.CountBuffered();
    }
    public void SetSessionSource(IConnectionHandler session)
    {
      SliceCursor cursor;
      // Cursors only store the session; RegisterResult applies it to each slice result, so it must
      // be set before rows are loaded.
      for (cursor = this.head; cursor != null; cursor = cursor.GetNext()) {
        cursor.SetSession(session);
      } //end-of-for
    }
    public bool InitializeCursor()
    {
      this.current = this.head;
      return this.head != null && this.head.PrepareSlice(this.uniqueRows);
    }
    public bool AdvanceSlice()
    {
      if (this.current != null)
      {
        this.current.ReleaseAll();
        // The next cursor inherits the key mask and columns from the finished one before its
        // slices run.
        this.current = this.current.Detach();
      }

      // PrepareSlice always returns true, so this is false only when the chain has ended.
      return this.current != null && this.current.PrepareSlice(this.uniqueRows);
    }
    // sliced-query running
    private sealed class SliceCursor
    {
      /// <summary>
      /// Set by InitializeMetadata; LoadSlices consumes it instead of running slices, which is
      /// enough because such a head cursor holds only that one slice.
      /// </summary>
      ResultSet firstResult; //cached first result-set
      IFactory factory;
      IStatementBuilder builder;
      int commandBehavior;
      IEmitContext emitContext;

      //buffered query slices to be processed
      RecordList2<SelectStatement> slices = new RecordList2<SelectStatement>();

      //buffered query slice metadata
      ConnectionSettings5[] columns;

      RecordList2<IChildCollection> rows = new RecordList2<IChildCollection>();
      RecordList2<ResultSet> results = new RecordList2<ResultSet>();

      bool exhausted = false;

      SliceCursor next;
      IConnectionHandler session;
      bool executeDirect;
      /// <summary>
      /// One entry per result column, 1 marking a key column; null means rows are united without
      /// key grouping.
      /// </summary>
      int[] keyMask = null;

      bool detectKeys = false;
      bool throwsKeyNotFound = false;

      bool runAsync = false;

      /// <summary>
      /// -1 means positioned before the first buffered row.
      /// </summary>
      int rowIndex = -1;
      /// <summary>
      /// int.MaxValue marks the batch size as not yet computed; EnsureBatchSize sets it on the
      /// first row, and it is kept for the cursor's lifetime.
      /// </summary>
      int batchSize = 2147483647;

      int maxSlices = 10;

      /// <summary>
      /// Added to a slice's index when reporting it, so slice numbers continue across cursors.
      /// </summary>
      int baseOffset;

      public SliceCursor(IStatementBuilder builder, IFactory factory, int commandBehavior, IEmitContext emitContext, int baseOffset, bool executeDirect, bool detectKeys)
      {
        this.factory = factory;
        this.builder = builder;
        this.commandBehavior = commandBehavior;
        this.emitContext = emitContext;
        this.executeDirect = executeDirect;
        this.detectKeys = detectKeys;
        this.baseOffset = baseOffset;

        QueryOptions2 options = factory.GetContextOptions();
        // When context options exist they decide parallel execution (IsFixed) and group size
        // (GetRetryCount); otherwise serial execution and 10 apply.
        if (options != null)
        {
          this.runAsync = options.IsFixed();
          this.maxSlices = options.GetRetryCount();
        }

        this.throwsKeyNotFound = this.factory.GetDefaultOptions().GetBoolValue("ThrowsKeyNotFound", false);

        next = null;
      }
      void DetectKeyColumns(SelectStatement statement, ConnectionSettings5[] resultColumns)
      {
        // Runs at most once per cursor, since detectKeys is cleared at the end.
        if (this.detectKeys == false)
        {
          return;
        }

        this.keyMask = new int[resultColumns.Length];
        int keyCount = 0;

        int index;
        for (index = 0; index < resultColumns.Length; index++)
        {
          if (resultColumns[index].AllowBatch())
          {
            keyMask[index] = 1;
            keyCount++;
          }
        }

        if (keyCount > 0)
        {
          //check if the set of keys found in query meta data is matching
          int tableKeyCount = 0;
          // Starting at statement.GX(), follows GetCondition().g() while a table has a condition;
          // only the table where the chain ends has its AllowBatch indexes counted.
          for (QualifiedName table = statement.GX(); table != null; table = table.HasCondition() ? table.GetCondition().g() : null) {
            if (table.HasCondition() == false)
            {
              ConnectionSettings5[] indexes = this.factory.GetDefaultOptions().GetIndexes(
                  table.GetCatalog(),
                  table.GetSchema(),
                  table.GetName()
                );

              for (index = 0; index < indexes.Length; index++) {
                if (indexes[index].AllowBatch())
                {
                  tableKeyCount++;
                }
              } //end-of-for
            }
          } //end-of-for

          // Example: two key columns in the result against one key index on the table gives a null
          // mask, so rows are added without key grouping.
          if (keyCount != tableKeyCount)
          {
            keyMask = null;
          }
        }
        else
        {
          keyMask = null;
        }
        detectKeys = false;
      }

      ResultSet ExecuteSlice(SelectStatement slice, int index)
      {
        IScopeContext scope = this.factory.CreateContext(
            this.emitContext.GetContext().GetFactory(),
            new ParsedStatement((ColumnSchemaRow)slice),
            null,
            this.emitContext.GetContext().GetContext()
          );

        ResultSet result = null;
        System.Exception error = null;
        IDiagnosticsReporter reporter = QueryExecModel.m((EvdeFenStatement)scope);
        try
        {
          reporter.AddSlice(scope, "Slice execution", index + this.baseOffset);
          if (executeDirect)
          {
            result = this.factory.CreateTable(scope, scope.wQ(), this.commandBehavior);
          }
          else
          {
            // Non-direct slices use PushToDriver, which calls builder rather than factory, unless
            // UseSynchronousSlices is set.
            result = SlicedResultSet.UseSynchronousSlices ? this.factory.CreateScope(scope, this.commandBehavior, false) : this.PushToDriver(scope);
          }
        }
        catch (DetailedException w)
        {
          // When the CU check against HttpStatusException holds and ThrowsKeyNotFound is off, the
          // slice yields null and callers skip it; the finally block still reports, with no error.
          bool notFound = StringUtil.CU(w, typeof(HttpStatusException));
          if (notFound && !this.throwsKeyNotFound)
          {
            return null;
          }

          error = w;
          throw;
        }
        catch (System.Exception e)
        {
          error = e;
          throw;
        }
        finally
        {
          reporter.ReportException(error, result);
        }

        return result;
      }
      void RegisterResult(SelectStatement slice, ResultSet result)
      {
        if (result == null)
        {
          return;
        }

        result.SetSessionSource(this.session);

        // Only the first registered result fixes the cursor's columns and key mask.
        if (this.columns == null)
        {
          //cache first slice metadata
          this.columns = result.GetColumns();

          this.DetectKeyColumns(slice, this.columns);

          IDiagnosticsReporter reporter = QueryExecModel.m((EvdeFenStatement)this.emitContext.GetContext().GetFactory());
          if ((reporter is NullTracer) == false)
          {
            //log the columns the results will be grouped by
            if (keyMask != null)
            {
              SqlBuilder keys = new SqlBuilder();
              // Names come from columns whose AllowBatch holds, joined with "|".
              for (int q = 0; q < columns.Length; q++)
              {
                if (columns[q].AllowBatch())
                {
                  if (keys.I() > 0)
                  {
                    keys.NM("|");
                  }
                  keys.NM(this.columns[q].GetPassword());
                }
              }
              reporter.ReportNamed("Sliced result set will be grouped by key value: " + keys, TraceLevel.Info);
            }
            else
            {
              reporter.ReportNamed("Sliced result set will be fully united [unknown key value to group by]", TraceLevel.Debug);
            }
          }
        }
      }
      bool EnsureBatchSize(ResultSet result)
      {
        if (this.batchSize == int.MaxValue)
        {
          int count = InFilter.CountSourceRows(result);
          // Example: if CountSourceRows reports 0 or less, the batch size becomes
          // QueryOptions2.DefaultLimit.
          this.batchSize = count > 0 ? count : QueryOptions2.DefaultLimit;
        }
        return true;
      }
      bool FillRows(ResultSet result, UniqueRowSet unique)
      {
        while (result.AdvanceRow() && this.EnsureBatchSize(result))
        {
          IChildCollection row;
          if (this.keyMask != null)
          {
            // A null from TryAddRow skips the row without counting it toward the batch.
            row = unique.TryAddRow(result, this.keyMask);
            if (row == null)
            {
              continue;
            }
          }
          else
          {
            row = unique.CreateRowFrom(result);
          }

          this.rows.Add(row);
          // Returning true leaves the partly read result at the front of results for the next
          // call.
          if (this.rows.Length() >= this.batchSize)
          {
            return true;
          }
        } //end-of-while

        return false;
      }

      bool LoadRows(UniqueRowSet unique)
      {
        // Each call replaces the buffer with the next batch. Example with batch size 3 and results
        // of 5 and 2 rows: calls yield 3 rows, then 2 plus 1 from the second result, then 1, then
        // false.
        this.rows.Clear();
        this.rowIndex = -1;

        while (this.results.Length() > 0)
        {
          ResultSet result = this.results.GetAt(0);
          if (this.FillRows(result, unique))
          {
            return true;
          }

          try
          {
            // Release failures are ignored so the remaining results can still be read.
            result.Release();
          }
          catch (System.Exception)
          {
          }

          this.results.RemoveAt(0);
        }

        return this.rows.Length() > 0;
      }

      //run slices in serial mode
      void RunSerial()
      {
        int index;
        for (index = 0; index < this.slices.Length(); index++)
        {
          SelectStatement slice = this.slices.GetAt(index);

          // A null result from a suppressed not-found error is left out and never registered.
          ResultSet result = this.ExecuteSlice(slice, index);
          if (result == null)
          {
            continue;
          }
          this.RegisterResult(slice, result);

          this.results.Add(result);
        } //end-of-for
      }

      //run slices in parallel mode
      void RunParallel()
      {
        SliceCollector collector = new SliceCollector();

        int index;
        for (index = 0; index < this.slices.Length(); index++)
        {
          // One thread per slice; results are added in completion order, not slice order.
          collector.Start(new SliceTask(index, this.slices.GetAt(index), this));
        }

        RecordList2<System.Exception> errors = null;

        while (true)
        {
          try
          {
            SliceTask task = collector.Dequeue();
            if (task == null)
            {
              break;
            }

            if (task.GetError() != null)
            {
              // Thrown only to reach the catch below, so every task is still dequeued before
              // errors are reported.
              throw task.GetError();
            }

            ResultSet result = task.GetResult();
            if (result != null)
            {
              RegisterResult(task.GetSource(), result);
              this.results.Add(result);
            }
          }
          catch (System.Exception e)
          {
            if (errors == null)
            {
              errors = new RecordList2<System.Exception>();
            }
            errors.Add(e);
          }
        } //end-of-while

        if (errors != null)
        {
          SqlBuilder message = new SqlBuilder();
          using (ItemEnumerator<System.Exception> enumerator = errors.CreateEnumerator())
          {
            while (enumerator.MoveNext())
            {
              System.Exception error = enumerator.Current;
              string text = error.Message;
              message.NM(text == null ? error.ToString() : text).NM("\n");
            }
          }
          // Results of successful tasks are already in results when this combined error is thrown.
          throw new System.Exception(message.ToString());
        }
      }
      void LoadSlices(UniqueRowSet unique)
      {
        // Slices run once per cursor; exhausted is cleared only by ReleaseAll.
        if (this.rows.Length() > 0 || this.exhausted)
        {
          return;
        }

        System.Exception error = null;
        IDiagnosticsReporter reporter = QueryExecModel.m((EvdeFenStatement)this.emitContext.GetContext().GetFactory());
        {
          try
          {
            reporter.Note("Slicing a bunch of queries " + (this.runAsync ? "asynchronously" : "synchronously"));
            if (this.firstResult != null)
            {
              RegisterResult(slices.GetAt(0) /* first slice in sequence */, this.firstResult);
              this.results.Add(this.firstResult);
              this.firstResult = null;
            }
            else if (!this.runAsync)
            {
              RunSerial(); //serial execution
            }
            else
            {
              RunParallel(); //parallel execution
            }
          }
          catch (System.Exception e)
          {
            error = e;
            throw;
          }
          finally
          {
            reporter.ReportException(error, null);
          }
        }

        // exhausted is set only after the slices ran without an exception.
        LoadRows(unique);
        this.exhausted = true;
      }

      //proceed one query after previous one has finished
      ResultSet PushToDriver(IScopeContext scope)
      {
        IDiagnosticsReporter reporter = QueryExecModel.m((EvdeFenStatement)this.emitContext.GetContext().GetFactory());
        reporter.ReportNamed("Pushing slice query to the driver", TraceLevel.Verbose);

        reporter.ReportLocation(scope);

        // Uses builder, unlike the direct and synchronous paths in ExecuteSlice, which call
        // factory.
        ResultSet result = builder.CreateTable(scope, scope.wQ(), this.commandBehavior);
        return result;
      }
      public ConnectionSettings5[] InitializeMetadata()
      {
        IDiagnosticsReporter reporter = QueryExecModel.m((EvdeFenStatement)this.emitContext.GetContext().GetFactory());
        reporter.ReportNamed("Initializing metadata for the slices", TraceLevel.Verbose);
        // May be null when ExecuteSlice suppressed a not-found error, which makes the constructor
        // drop this cursor.
        this.firstResult = this.ExecuteSlice(this.slices.GetAt(0) /* first slice in sequence */, 0);
        ConnectionSettings5[] result = this.firstResult == null ? null : this.firstResult.GetColumns();
        return result;
      }
      public SliceCursor SetNext(SliceCursor cursor)
      {
        this.next = cursor;
        return this.next;
      }
      public SliceCursor GetNext()
      {
        return this.next;
      }
      public int GetBufferedCount()
      {
        return this.slices.Length();
      }
      public bool TryAddSource(SelectStatement slice)
      {
        // Zero or a negative maxSlices means no limit.
        if (this.maxSlices <= 0 || this.slices.Length() < this.maxSlices)
        {
          this.slices.Add(slice);
          return true;
        }

        return false;
      }
      public bool ResetIndex()
      {
        this.rowIndex = -1;
        return true;
      }
      public bool PrepareSlice(UniqueRowSet unique)
      {
        this.LoadSlices(unique);

        this.rowIndex = -1;
        return true;
      }
      public bool MoveNextRow(UniqueRowSet unique)
      {
        int nextIndex = this.rowIndex + 1;
        if (nextIndex < this.rows.Length())
        {
          this.rowIndex++;
          return true;
        }

        // The recursive call starts at the new batch's first row, since LoadRows reset rowIndex to
        // -1.
        return this.LoadRows(unique) && MoveNextRow(unique);
      }
      public void ReleaseAll()
      {
        ResultSet result;

        using (ItemEnumerator<ResultSet> enumerator = this.results.CreateEnumerator())
        {
          while (enumerator.MoveNext())
          {
            result = enumerator.Current;
            try
            {
              if (result != null)
              {
                result.Release();
              }
            }
            catch (System.Exception)
            {
            }
          }
        }

        try
        {
          if (this.firstResult != null)
          {
            this.firstResult.Release();
          }
        }
        catch (System.Exception)
        {
        }
        // exhausted is cleared so LoadSlices could run the slices again; keyMask, columns and
        // batchSize are kept.
        this.firstResult = null;
        this.results.Clear();
        this.exhausted = false;
        this.rows.Clear();
      }

      public void SetSession(IConnectionHandler session)
      {
        this.session = session;
      }
      public object GetSliceValue(int index)
      {
        return this.rowIndex < this.rows.Length() ? this.rows.GetAt(this.rowIndex).GetAt(index).GetValue() : null;
      }
      public object GetSliceValueAt(int index, int option)
      {
        return this.GetSliceValue(index);
      }
      public int CountBuffered()
      {
        return this.rows.Length();
      }
      public SliceCursor Detach()
      {
        if (this.next != null)
        {
          // Later cursors are created with key detection off, so the mask decided by the first
          // result is carried along here.
          this.next.keyMask = this.keyMask;
          this.next.columns = this.columns;
        }

        return this.next;
      }
      sealed class SliceTask
      {
        int index;
        SelectStatement source;
        ResultSet result = null;

        SlicedResultSet.SliceCursor owner;

        SliceCollector collector;
        System.Exception error = null;

        public SliceTask(int index, SelectStatement source, SlicedResultSet.SliceCursor owner)
        {
          this.index = index;
          this.source = source;
          this.owner = owner;
        }
        public void RunSlice()
        {
          try
          {
            // Runs on the worker thread; an exception is stored for the collector rather than
            // escaping the thread.
            this.result = this.owner.ExecuteSlice(this.source, index);
          }
          catch (System.Exception e)
          {
            this.error = e;
          }

          // Every task enqueues itself, error or not, so Dequeue receives one task per Start.
          this.collector.Enqueue(this);
        }
        public System.Exception GetError()
        {
          return this.error;
        }
        public SelectStatement GetSource()
        {
          return this.source;
        }
        public ResultSet GetResult()
        {
          return this.result;
        }

        public void Bind(SliceCollector collector)
        {
          this.collector = collector;
        }
      }

      sealed class SliceCollector
      {
        /// <summary>
        /// Guards pending and completed; workers and the dequeuing thread coordinate through
        /// Monitor on it.
        /// </summary>
        object syncRoot = new object();

        /// <summary>
        /// Started minus dequeued tasks; Dequeue returns null once it reaches zero.
        /// </summary>
        int pending = 0;
        Queue<SliceTask> completed = new Queue<SliceTask>();

        static void WaitOn(object monitor, int periods)
        {
          // With the default PulseWaitMs of 1000, one period waits up to 1000 ms; a pulse from
          // Enqueue wakes it sooner.
          int timeout = periods * SlicedResultSet.PulseWaitMs;
          Monitor.Wait(monitor, timeout);
        }
        static void PulseOn(object monitor)
        {
          Monitor.Pulse(monitor);
        }

        // top-level trigger
        public void Start(SliceTask task)
        {
          //exec worker thread
          task.Bind(this);

          Thread worker = new Thread(new ThreadStart(task.RunSlice));
          {
            bool locked = false;
            try
            {
              Monitor.Enter(this.syncRoot, ref locked);

              // Incremented before the thread starts, so Dequeue cannot see zero while this task
              // is still running.
              pending++; //online workers spawn
            }
            finally
            {
              if (locked == true)
              {
                Monitor.Exit(this.syncRoot);
              }
            }
          }
          worker.Start();
        }

        // client-side response fetch
        public SliceTask Dequeue()
        {
          SliceTask task;
          bool locked = false;
          try
          {
            Monitor.Enter(this.syncRoot, ref locked);
            if (this.pending <= 0)
            {
              // spawn checkpoint reached
              return null;
            }

            try
            {
              // Monitor.Wait releases the lock while waiting; the loop rechecks after each timeout
              // or pulse.
              while (completed.Count == 0)
              {
                WaitOn(syncRoot, 1);
              }

              task = completed.Dequeue();
            }
            finally
            {
              // Decremented even if waiting throws, keeping the count in step with tasks handed
              // out.
              pending--;
            }
          }
          finally
          {
            if (locked == true)
            {
              Monitor.Exit(this.syncRoot);
            }
          }

          return task;
        }

        // worker post-trigger
        public void Enqueue(SliceTask task)
        {
          bool locked = false;
          try
          {
            Monitor.Enter(this.syncRoot, ref locked);

            completed.Enqueue(task);
            PulseOn(this.syncRoot);
          }
          finally
          {
            if (locked == true)
            {
              Monitor.Exit(this.syncRoot);
            }
          }
        }
      }
    }
  }
}
