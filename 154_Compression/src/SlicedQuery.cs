/*
 * Presents a run of query slices as one forward-only result. The constructor composes the first
 * batch into a SlicedResultSet. When that reader runs out, AdvanceRow closes it, asks the visitor
 * for slices still pending on the same source, and composes the next batch. Parameters bound
 * earlier are stored and re-applied to each new batch. Columns are taken once, from the first
 * accepted batch, and Close releases whatever is still pending for the source.
 */
using System;

namespace Compression {
 internal sealed class SlicedQuery : IResultReader, ISlicedSource {
     private IResultReader inner;

     private IVisitor visitor;

     private bool planOption;

     private ColumnRef source;

     private ConnectionHandle connection;

     private NodeFactory factory;

     private int queryOption;

     private bool pushDown;

     private ColumnInfo[] columns;

     private CommandSettings parameters;

     private RowPipeline pipeline;

     public SlicedQuery (IVisitor a, QueryOperation[] d, ColumnRef h, bool i, ConnectionHandle o, NodeFactory p, 
        int r, bool s) {
         visitor = a;

         planOption = i;
         source = h;
         connection = o;
         factory = p;
         queryOption = r;
         pushDown = s;

         pipeline = new RowPipeline (a.gb ());

         // Batches are tried until one yields column metadata or nothing is pending; if nothing
         // qualifies, inner stays null and so does columns.
         while (d != null && ! ComposeSlices (d, true)) {
             d = LoadPendingSlices ();
         }

         columns = inner == null ? null : inner.GetColumns ();
     }

     private bool ComposeSlices (QueryOperation[] a, bool d) {
      RemoteSource h = new ResultBuilderImpl ();
      ExecutionTracer i = LogProvider.s ((IStatement) visitor.gb ().xn ());
      i.UK ("Executing h-sliced query! Composing united result " + 
       "set with slices", LogLevel.Verbose);

      for (int o = 0; o < a.Length; o ++) {
          QueryOperation p = a[o];
          h.l (p.N ());
          i.UK (o, p.P ().ToString ());
      }

      SlicedResultSet r = new SlicedResultSet (h.X (), connection, factory, queryOption, visitor, pushDown, pipeline, d);
      // Only the initial call discards a batch without columns; batches loaded later are kept
      // regardless.
      inner = d && r.GetColumns () == null ? null : r;
      bool s = ! (inner == null);
      return s;
     }

     // load incrementally slices
     private QueryOperation[] LoadPendingSlices () {
      ExecutionTracer a = LogProvider.s ((IStatement) visitor.gb ().xn ());
      // Returns null when gV is false for the source key. It also returns null when the rebuilt
      // plan lists no operations, so callers have a single end marker.
      bool o = visitor.gb ().gV (source.h ());
      if (! o) {
          a.UK ("There are no pending slices", LogLevel.Info);
          return null;
      }

      a.UK ("Continue with pending slices", LogLevel.Info);
      QueryPlan d = visitor.IV (planOption, true, source);
      QueryOperation[] h = d.gg ();
      o = h == null || h.Length == 0;
      return o ? null : h;
     }

     public bool IsCancelled () {
      bool a = false;
      return a;
     }

     /// <summary>
     /// Each spent reader is closed before the next batch is loaded. A new batch receives the
     /// stored parameters and is rewound with NavigateTo(-1) before the loop tries it again. The
     /// result is false once no batch follows.
     /// </summary>
     public bool AdvanceRow () {
      while (inner != null) {
          if (inner.AdvanceRow ()) {
              return true;
          }

          inner.Close (); // close previous execution
          inner = null;

          ExecutionTracer h = LogProvider.s ((IStatement) visitor.gb ().xn ());
          Exception o = null;
          bool a;
          try {
              h.ER ("Look for pending slices.");
              QueryOperation[] i = LoadPendingSlices ();
              a = i != null && ComposeSlices (i, false) && inner != null;
          } catch (Exception s) {
              o = s;
              throw;
          } finally {
              h.Uq (o, null);
          }

          if (a) {
              inner.BindParameters (parameters);
              inner.NavigateTo (-1);
          }
      }

      return false;
     }

     public bool NavigateTo (int a) {
      bool h = ! (a == -1);
      bool d;
      if (! h) {
          if (inner != null && inner.NavigateTo (a)) {
              d = true;
          } else {
              // If the current reader cannot rewind, one row is advanced to load a later batch.
              // NavigateTo(-2) then resets that batch's cursor, so the row just advanced is read
              // again. Any target other than -1 returns false.
              d = AdvanceRow () && inner != null && inner.NavigateTo (-2);
          }
      } else {
          d = false;
      }
      return d;
     }

     public void Close () {
      pipeline.Clear ();
      bool a = inner == null;
      if (! a) {
          inner.Close ();
          inner = null;
      }
      visitor.gb ().gI (source.h ());
     }

     public ColumnInfo[] GetColumns () {
      ColumnInfo[] a = columns;
      return a;
     }

     public object GetValue (int a) {
      object d = inner != null ? inner.GetValue (a) : null;
      return d;
     }

     public object GetValueAt (int a, int d) {
      object h = inner != null ? inner.GetValueAt (a, d) : null;
      return h;
     }

     public int ColumnCount () {
      int a = columns != null ? columns.Length : 0;
      return a;
     }

     public int RowCount () {
      int a = inner != null ? inner.RowCount () : 0;
      return a;
     }

     public void BindParameters (CommandSettings a) {
      parameters = a;
      bool d = inner == null;
      if (! d) {
          inner.BindParameters (a);
      }
     }

     public bool IsSentinel (int a) {
      bool d = a == -1;
      return d;
     }

     public int GetInnerRowCount () {
      int a = inner == null ? 0 : inner.RowCount ();
      return a;
     }

     public void SetPosition (int a) {
     }

     public int GetFetchMode () {
      int a = 1;
      return a;
     }

     public bool HasInner () {
      bool a = ! (inner == null);
      return a;
     }

     public bool IsOpen () {
      bool a = ! (inner == null);
      return a;
     }

     public bool SupportsRewind () {
      bool a = true;
      return a;
     }
 }
}
