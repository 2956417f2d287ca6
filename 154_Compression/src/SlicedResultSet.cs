/*
 * Merges the results of many sub-queries into one reader by grouping them into a linked chain of
 * slices. Each slice runs its queries when it is prepared, either in order or on worker threads,
 * and buffers their rows through the shared RowPipeline. A slice is closed before the next one in
 * the chain is prepared. NavigateTo(-1) must be called before any row is read.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Compression {
 internal sealed class SlicedResultSet : IResultReader {

     private SliceBuilder firstSlice;

     private SliceBuilder currentSlice;

     private ColumnInfo[] columns;

     private RowPipeline pipeline;

     /// <summary>
     /// Queries fill the current slice until it is full; a new slice is then linked after it, with
     /// an offset equal to the number of queries placed before it. With r set, a candidate first
     /// slice runs its query at once, and a slice that returns no columns is abandoned unlinked.
     /// Example with maxQueries 10 and 25 queries: the slices hold 1, 10, 10 and 4 queries at
     /// offsets 0, 1, 11 and 21.
     /// </summary>
     public SlicedResultSet (ItemList<SchemaRestrictions> a, ConnectionHandle d, NodeFactory h, int i, IVisitor l, bool o, 
        RowPipeline p, bool r) {
         pipeline = p;

         firstSlice = null;

         int s = 0;
         SliceBuilder t = new SliceBuilder (d, h, i, l, s, o, true);

         ItemEnumerator<SchemaRestrictions> w = a.i ();
         try {
             while (w.MoveNext ()) {
                 SchemaRestrictions v = w.Current;

                 // Once chosen, the first slice equals t, so the next query always opens a new
                 // slice; the first slice therefore keeps only one query.
                 if (t != firstSlice && t.TryAddQuery (v)) {
                     // the first slice is already chosen
                     if (firstSlice != null) {
                         continue;
                     }

                     if (r) {
                         // try to get initial metadata from the first slice
                         columns = t.InitializeMetadata ();
                         if (columns != null) {
                             firstSlice = t;
                         } else {
                             // get next slice
                             s += t.GetQueryCount ();
                             t = new SliceBuilder (d, h, i, l, s, o, true);
                         }
                     } else {
                         firstSlice = t;
                     }
                 } else {
                     // start a new slice and add the query to it
                     s += t.GetQueryCount ();
                     // Follow-on slices do not build a key mask; CopyStateToNext hands them the
                     // first slice's mask and columns.
                     t = t.LinkNext (new SliceBuilder (d, h, i, l, s, o, false));
                     t.TryAddQuery (v);
                 }
             }
         } finally {
             if (w != null) {
                 ((IDisposable) w).Dispose ();
             }
         }
     }

     public bool IsCancelled () {
         bool a = false;
         return a;
     }

     /// <summary>
     /// When a slice's rows are used up, the chain moves on and the method recurses into the next
     /// slice. It returns false at the end of the chain, or if NavigateTo(-1) has not been called.
     /// </summary>
     public bool AdvanceRow () {
         while (currentSlice != null) {
             if (currentSlice.AdvanceCursor (pipeline)) {
                 return true;
             }
             // move on to the next slice
             if (MoveToNextSlice () && AdvanceRow ()) {
                 return true;
             }
         }
         return false;
     }

     /// <summary>
     /// -1 restarts at the first slice, preparing slices in turn until one has buffered rows. -2
     /// only resets the current slice's cursor.
     /// </summary>
     public bool NavigateTo (int a) {
         if (a == -1 && BeginSlices ()) {
             do {
                 if (currentSlice != null && currentSlice.GetRowCount () > 0) {
                     return true;
                 }
                 // move on next slice that should be executed
             } while (MoveToNextSlice ());
         } else if (a == -2 && currentSlice != null) {
             return currentSlice.ResetCursor ();
         }
         return false;
     }

     public void Close () {
         SliceBuilder a = firstSlice;
         while (a != null) {
             a.CloseSliceResults ();
             a = a.GetNextSlice ();
         }
     }

     public ColumnInfo[] GetColumns () {
         ColumnInfo[] a = columns;
         return a;
     }

     public object GetValue (int a) {
         object d = currentSlice.GetCellValue (a);
         return d;
     }

     public object GetValueAt (int a, int d) {
         object h = currentSlice.GetCellValueAt (a, d);
         return h;
     }

     public int ColumnCount () {
         int a = columns == null ? 0 : columns.Length;
         return a;
     }

     public int RowCount () {
         int a = currentSlice == null ? 0 : currentSlice.GetRowCount ();
         return a;
     }

     /// <summary>
     /// Parameters are stored in every slice and applied to each reader as it is registered, so
     /// they must be bound before a slice loads.
     /// </summary>
     public void BindParameters (CommandSettings a) {
         SliceBuilder d = firstSlice;
         while (d != null) {
             d.SetParameters (a);
             d = d.GetNextSlice ();
         }
     }

     public bool BeginSlices () {
         currentSlice = firstSlice;
         bool a = firstSlice != null && firstSlice.PrepareRows (pipeline);
         return a;
     }

     /// <summary>
     /// The current slice's readers and rows are released before its key mask and columns pass on.
     /// Preparing the next slice runs its queries.
     /// </summary>
     public bool MoveToNextSlice () {
         if (currentSlice != null) {
             currentSlice.CloseSliceResults ();
             currentSlice = currentSlice.CopyStateToNext ();
         }
         SliceBuilder l = currentSlice;
         bool a = l != null && l.PrepareRows (pipeline);
         return a;
     }

     public static bool UseDirectExecution = false;

     public static int WaitStepMs = 1000;

    /// <summary>
    /// One slice of queries. Its readers wait in results, and up to rowLimit rows at a time are
    /// buffered in rows, refilled from the remaining readers as the cursor passes the end.
    /// firstResult keeps a reader opened early for metadata until the next load uses it.
    /// </summary>
    private sealed class SliceBuilder {
     private IResultReader firstResult;

     private NodeFactory factory;

     private ConnectionHandle connection;

     private int queryOption;

     private IVisitor visitor;

     private ColumnInfo[] columns;

     private SliceBuilder next;

     private CommandSettings parameters;

     private bool pushDown;

     private bool throwsKeyNotFound;

     private bool asynchronous;

     private int sliceOffset;

     private ItemList<SchemaRestrictions> queries = new ItemList<SchemaRestrictions> ();

     private ItemList<ParameterSet> rows = new ItemList<ParameterSet> ();

     private ItemList<IResultReader> results = new ItemList<IResultReader> ();

     private bool exhausted = false;

     private int[] keyMask = null;

     private bool buildKeyMask = false;

     /// <summary>
     /// -1 means before the first buffered row.
     /// </summary>
     private int cursor = -1;

     private int rowLimit = int.MaxValue;

     /// <summary>
     /// Engine settings replace this default when present; a value of zero or less lifts the limit
     /// in TryAddQuery.
     /// </summary>
     private int maxQueries = 10;

     public SliceBuilder (ConnectionHandle d, NodeFactory l, int p, IVisitor y, int z, bool aa, bool ad) {
      factory = l;
      connection = d;
      queryOption = p;
      visitor = y;
      pushDown = aa;
      buildKeyMask = ad;
      sliceOffset = z;
      EngineSettings ae = factory.EM ();
      if (ae != null) {
          asynchronous = ae.y ();
          maxQueries = ae.m ();
      }
      throwsKeyNotFound = factory.Ex ().VO ("ThrowsKeyNotFound", false);
      next = null;
     }

     /// <summary>
     /// Marks the positions of result columns for which tm() holds, then counts the tm() columns of
     /// the table reached by following v().s() while te() holds. If the two counts differ, or
     /// nothing is marked, the mask is dropped. For example, 2 marked result columns against 1
     /// counted column gives a null mask.
     /// </summary>
     private void BuildKeyMask (SchemaRestrictions d, ColumnInfo[] l) {
      if (! buildKeyMask) {
          // we build the key mask just once !
          return;
      }

      keyMask = new int[l.Length];
      int p = 0;
      for (int y = 0; y < l.Length; y ++) {
          if (l[y].tm ()) {
              keyMask[y] = 1;
              p ++;
          }
      }

      if (p > 0) {
          int z = 0;
          ColumnRef aa = d.nR ();
          SourceContext ad = factory.Ex ();
          while (aa != null) {
              if (! aa.te ()) {
                  ColumnInfo[] ae = ad.Kn (aa.m (), aa.e (), aa.G ());
                  foreach (ColumnInfo ag in ae) {
                      if (ag.tm ()) {
                          z ++;
                      }
                  }
              }
              aa = aa.te () ? aa.v ().s () : null;
          }

          if (p != z) {
              // there is a mismatch due to missing primary keys
              keyMask = null;
          }
      } else {
          keyMask = null;
      }
      buildKeyMask = false; // no longer needed
     }

     /// <summary>
     /// A CodedException that StringUtil.kg matches with ODataServiceException returns null instead
     /// of failing, unless ThrowsKeyNotFound is set; callers skip null readers. The traced index
     /// adds sliceOffset, so numbering runs across the whole chain.
     /// </summary>
     private IResultReader ExecuteSlice (SchemaRestrictions d, int l) {
      PlanCache p = factory.KW (visitor.gb ().xn (), new QueryOperation ((IOperation) d), null, visitor.gb ().xx ());
      IResultReader y = null;

      Exception z = null;
      ExecutionTracer aa = LogProvider.s ((IStatement) p);
      try {
          try {
              aa.Ig (p, "Slice execution", l + sliceOffset);

              if (! pushDown) {
                  y = factory.qJ (p, p.CR (), queryOption);
              } else {
                  y = SlicedResultSet.UseDirectExecution ? factory.Ib (p, queryOption, false) : PushToDriver (p);
              }
          } catch (CodedException ad) {
              bool ae = StringUtil.kg (ad, typeof (ODataServiceException));
              if (ae && ! throwsKeyNotFound) {
                  return null;
              }

              z = ad;
              throw;
          } catch (Exception ag) {
              z = ag;
              throw;
          }
      } finally {
          aa.Uq (z, y);
      }

      return y;
     }

     /// <summary>
     /// Null readers are ignored. The first reader registered in a slice sets that slice's columns
     /// and key mask, and logs whether rows will be grouped by the marked column names joined with
     /// "|" or fully united.
     /// </summary>
     private void RegisterResult (SchemaRestrictions d, IResultReader l) {
      if (l == null) {
          return;
      }

      l.BindParameters (parameters);

      if (columns == null) {
          columns = l.GetColumns ();
          BuildKeyMask (d, columns);

          ExecutionTracer ae = LogProvider.s ((IStatement) visitor.gb ().xn ());

          if (! (ae is TraceSink)) {
              if (keyMask != null) {
                  DecimalBuilder y = new DecimalBuilder ();
                  for (int z = 0; z < columns.Length; z ++) {
                      if (columns[z].tm ()) {
                          // append column name
                          if (y.j () > 0) {
                              y.dt ("|");
                          }
                          y.dt (columns[z].v ());
                      }
                  }
                  ae.UK ("Sliced result set will be grouped by key value: " + 
                   y, LogLevel.Info);
              } else {
                  ae.UK ("Sliced result set will be fully united [unknown " + 
                   "key value to group by]", LogLevel.Warning);
              }
          }
      }
     }

     /// <summary>
     /// The limit is set on the first row read: SliceLimits.e when that value is positive,
     /// otherwise EngineSettings.cxh. The method returns true so it can sit in the loop condition.
     /// </summary>
     private bool UpdateRowLimit (IResultReader d) {
      // do manipulation once
      if (rowLimit == int.MaxValue) {
          int p = SliceLimits.e (d);
          rowLimit = p > 0 ? p : EngineSettings.cxh;
      }
      bool y = true;
      return y;
     }

     /// <summary>
     /// Returns true when the buffer reaches rowLimit, leaving the reader open to continue later,
     /// and false when the reader ends. Rows for which the keyed pipeline call returns null are
     /// skipped.
     /// </summary>
     private bool ReadRows (IResultReader d, RowPipeline l) {
      while (d.AdvanceRow () && UpdateRowLimit (d)) {
          ParameterSet p;
          if (keyMask != null) {
              p = l.f (d, keyMask);
              if (p == null) {
                  continue;
              }
          } else {
              p = l.i (d);
          }

          rows.Add (p);

          if (rows.bC () >= rowLimit) {
              return true;
          }
      }

      // no more rows available
      return false;
     }

     /// <summary>
     /// Drains readers from the front of results, closing and removing each one that ends. Example
     /// with rowLimit 100 and readers of 60 and 70 rows: the first fill buffers 60 plus 40, the
     /// second buffers the last 30, and the third returns false.
     /// </summary>
     private bool FillRows (RowPipeline d) {
      // clean old result set every time slices should move
      rows.Clear ();
      cursor = -1;

      while (results.bC () > 0) {
          IResultReader l = results.pM (0);
          if (ReadRows (l, d)) {
              return true;
          }

          try {
              l.Close ();
          } catch (Exception) {
          }
          results.RemoveAt (0);
      }

      // check if we added results for at least one slice
      bool y = rows.bC () > 0;
      return y;
     }

     // execute the slice queries one after another
     private void LoadSequential () {
      // try to retrieve any result set available
      for (int d = 0; d < queries.bC (); d ++) {
          SchemaRestrictions l = queries.pM (d);
          IResultReader p = ExecuteSlice (l, d);
          if (p != null) {
              RegisterResult (l, p);
              results.Add (p);
          }
      }
     }

     // load metadata in a multi-thread mode
     private void LoadParallel () {
      SliceScheduler d = new SliceScheduler ();

      for (int l = 0; l < queries.bC (); l ++) {
          d.StartWorker (new SliceWorker (l, queries.pM (l), this));
      }

      // exceptions checking
      ItemList<Exception> p = null;
      while (true) {
          try {
              SliceWorker y = d.TakeWorker ();
              if (y == null) {
                  break;
              }

              if (y.GetError () != null) {
                  throw y.GetError ();
              }

              IResultReader z = y.GetResult ();
              if (z != null) {
                  RegisterResult (y.GetQuery (), z);
                  results.Add (z);
              }
          } catch (Exception aa) {
              if (p == null) {
                  p = new ItemList<Exception> ();
              }
              p.Add (aa);
          }
      }

      if (p != null) {
          DecimalBuilder ad = new DecimalBuilder ();
          ItemEnumerator<Exception> ah = p.i ();
          try {
              while (ah.MoveNext ()) {
                  Exception ex = ah.Current;
                  string ae = ex.Message;
                  ad.dt (ae == null ? ex.ToString () : ae)
                   .dt ("\n");
              }
          } finally {
              if (ah != null) {
                  ((IDisposable) ah).Dispose ();
              }
          }
          throw new Exception (ad.ToString ());
      }
     }

     /// <summary>
     /// A slice marked exhausted runs nothing until CloseSliceResults clears the flag. A
     /// firstResult opened for metadata replaces running the queries.
     /// </summary>
     private void LoadResults (RowPipeline d) {
      // do result set if it's required
      if (rows.bC () > 0 || exhausted) {
          return;
      }

      Exception l = null;
      ExecutionTracer p = LogProvider.s ((IStatement) visitor.gb ().xn ());
      try {
          p.ER ("Slicing a bunch of queries " + (
           asynchronous ? "asynchronously" : "synchronously"
          ));
          if (firstResult != null) {
              RegisterResult (queries.pM (0), firstResult);
              results.Add (firstResult);
              firstResult = null;
          } else if (asynchronous) {
              // use a bunch of threads to do these queries
              LoadParallel ();
          } else {
              // don't use threads to do the queries
              LoadSequential ();
          }
      } catch (Exception y) {
          l = y;
          throw;
      } finally {
          p.Uq (l, null);
      }

      exhausted = ! FillRows (d);
     }

     private IResultReader PushToDriver (PlanCache d) {
      ExecutionTracer l = LogProvider.s ((IStatement) visitor.gb ().xn ());
      l.UK ("Pushing slice query to the driver", LogLevel.Verbose);
      l.EU (d);

      IResultReader p = connection.qJ (d, d.CR (), queryOption);
      return p;
     }

     /// <summary>
     /// Runs the first query at once and keeps its reader for LoadResults to reuse.
     /// </summary>
     public ColumnInfo[] InitializeMetadata () {
      ExecutionTracer d = LogProvider.s ((IStatement) visitor.gb ().xn ());
      d.UK ("Initializing metadata for the slices", LogLevel.Verbose);
      firstResult = ExecuteSlice (queries.pM (0), 0);

      ColumnInfo[] l = firstResult == null ? null : firstResult.GetColumns ();
      return l;
     }

     public SliceBuilder LinkNext (SliceBuilder d) {
      next = d;
      SliceBuilder l = next;
      return l;
     }

     public SliceBuilder GetNextSlice () {
      SliceBuilder d = next;
      return d;
     }

     public int GetQueryCount () {
      int d = queries.bC ();
      return d;
     }

     /// <summary>
     /// Example: with maxQueries 10, the 10th query is accepted and the 11th is refused.
     /// </summary>
     public bool TryAddQuery (SchemaRestrictions d) {
      bool l, p = maxQueries > 0 && ! (queries.bC () < maxQueries);
      if (! p) {
          // don't overflow slice
          queries.Add (d);
          l = true;
      } else {
          l = false;
      }
      return l;
     }

     public bool ResetCursor () {
      cursor = -1;
      bool d = true;
      return d;
     }

     /// <summary>
     /// Always true; a failure surfaces only as an exception.
     /// </summary>
     public bool PrepareRows (RowPipeline d) {
      LoadResults (d);
      cursor = -1;
      bool l = true;
      return l;
     }

     /// <summary>
     /// At the end of the buffer it refills, and since FillRows resets the cursor to -1, the
     /// recursive call lands on the first new row.
     /// </summary>
     public bool AdvanceCursor (RowPipeline d) {
      int l = cursor + 1;
      bool p, y = l >= rows.bC ();
      if (! y) {
          cursor ++;
          p = true;
      } else {
          // slices must be appended to current result set
          p = FillRows (d) && AdvanceCursor (d);
      }
      return p;
     }

     /// <summary>
     /// Close errors are swallowed so that every reader is attempted.
     /// </summary>
     public void CloseSliceResults () {
      ItemEnumerator<IResultReader> p = results.i ();
      try {
          while (p.MoveNext ()) {
              IResultReader d = p.Current;
              try {
                  if (d != null) {
                      d.Close ();
                  }
              } catch (Exception) {
              }
          }
      } finally {
          if (p != null) {
              ((IDisposable) p).Dispose ();
          }
      }

      try {
          if (firstResult != null) {
              firstResult.Close ();
          }
      } catch (Exception) {
      }
      firstResult = null;
      results.Clear ();
      exhausted = false;
      rows.Clear ();
     }

     public void SetParameters (CommandSettings d) {
      parameters = d;
     }

     public object GetCellValue (int d) {
      object l = cursor < rows.bC () ? rows.pM (cursor)
       .pM (d).JE () : null;
      return l;
     }

     /// <summary>
     /// The second argument is ignored.
     /// </summary>
     public object GetCellValueAt (int d, int l) {
      object p = GetCellValue (d);
      return p;
     }

     public int GetRowCount () {
      int d = rows.bC ();
      return d;
     }

     public SliceBuilder CopyStateToNext () {
      SliceBuilder d;
      bool l = next == null;
      if (! l) {
          next.keyMask = keyMask;
          next.columns = columns;
      }

      d = next;
      return d;
     }

     /// <summary>
     /// Runs one query on its own thread, keeps either the reader or the error, then queues itself
     /// with the scheduler. StartWorker sets the scheduler before the thread starts.
     /// </summary>
     private sealed class SliceWorker {
      private int index;

      private SchemaRestrictions query;

      private SliceBuilder owner;

      private SliceScheduler scheduler;

      private IResultReader result = null;

      private Exception error = null;

      public SliceWorker (int d, SchemaRestrictions l, SliceBuilder p) {
          index = d;
          query = l;
          owner = p;
      }

      public void Run () {
          try {
              result = owner.ExecuteSlice (query, index);
          } catch (Exception d) {
              error = d;
          }
          scheduler.EnqueueWorker (this);
      }

      public Exception GetError () {
          Exception d = error;
          return d;
      }

      public SchemaRestrictions GetQuery () {
          SchemaRestrictions d = query;
          return d;
      }

      public IResultReader GetResult () {
          IResultReader d = result;
          return d;
      }

      public void SetScheduler (SliceScheduler d) {
          scheduler = d;
      }
     }

     /// <summary>
     /// pending is raised before each thread starts, so TakeWorker cannot see zero while a worker
     /// is still expected.
     /// </summary>
     private sealed class SliceScheduler {
      private object sync = new object ();

      private int pending = 0;

      private Queue<SliceWorker> finished = 
       new Queue<SliceWorker> ();

      private static void WaitFor (object d, int l) {
          int p = l * SlicedResultSet.WaitStepMs;
          Monitor.Wait (d, p);
      }

      private static void Signal (object d) {
          Monitor.Pulse (d);
      }

      public SliceScheduler () {
      }

      public void StartWorker (SliceWorker d) {
          d.SetScheduler (this);
          Thread l = new Thread (new ThreadStart (d.Run));
          lock (sync) {
              pending = pending + 1;
          }
          l.Start ();
      }

      /// <summary>
      /// Monitor.Wait releases the lock while waiting, in steps of WaitStepMs, which lets
      /// EnqueueWorker add a worker and pulse. Once every started worker has been taken, the next
      /// call returns null.
      /// </summary>
      public SliceWorker TakeWorker () {
          lock (sync) {
              if (pending <= 0) {
                  return null;
              }

              try {
                  while (finished.Count == 0) {
                      WaitFor (sync, 1);
                  }
                  return finished.Dequeue ();
              } finally {
                  pending = pending - 1;
              }
          }
      }

      public void EnqueueWorker (SliceWorker d) {
          lock (sync) {
              finished.Enqueue (d);
              Signal (sync);
          }
      }
     }
    }
 }
}
