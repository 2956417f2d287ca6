/*
 * Queues SQL statements with their parameter sets and runs them one by one against a shared
 * connection. Enqueue can rewrite an insert or update column list so that null and empty-string
 * values are converted or dropped. It applies the options from SetOption when each statement is
 * queued, so options must be set before statements are added. Execute fills per-statement
 * affected-row counts and errors, gathers result readers, writes one diagnostics row per statement
 * and can log per-table summaries. Reset clears the queue for reuse.
 */
using System.Collections.Generic;
using System;
using System.Text;
using QueryEngine;


namespace QueryEngine {
  class BatchCommandRunner : BatchBase, IBatchResults, IBatchSession {
    DataConnection connection;

    /// <summary>
    /// Parallel to parameters: entry i of each list belongs to the same statement, which is why
    /// Enqueue adds to both even when the parameter set is null.
    /// </summary>
    TypedList<SqlText> statements;
    TypedList<DataValueCollection> parameters;

    /// <summary>
    /// Sentinel returned by ApplyNullHandling to mean the column is removed from the statement; it
    /// is compared by reference only.
    /// </summary>
    static readonly object Skip = new object();

    /// <summary>
    /// Sized to the statement count on each Execute, with index k matching statement k. Reset
    /// leaves both arrays alone, so the getters keep reporting the last run.
    /// </summary>
    int[] affectedRows;
    SinkException[] errors;

    /// <summary>
    /// Bit flags read by ApplyNullHandling: 1 turns null into an empty string, 2 turns an empty
    /// string into null, 4 drops null columns and 8 drops empty-string columns. Zero disables
    /// rewriting.
    /// </summary>
    int insertOptions = 0;
    int updateOptions = 0;
    /// <summary>
    /// Cache filled by GetHiddenColumns from the first statement's table and cleared by Reset.
    /// </summary>
    ColumnCollection2 hiddenColumns = null;

    bool collectResults = true;
    /// <summary>
    /// Readers gathered across Execute calls while collectResults is set; null until the first list
    /// arrives.
    /// </summary>
    TypedList<ColumnSpec2> results;

    public BatchCommandRunner(DataConnection b) {
      this.connection = b;
      this.insertOptions = 0;
      this.updateOptions = 0;
      this.statements = new TypedList<SqlText>();
      this.parameters = new TypedList<DataValueCollection>();
    }

    /// <summary>
    /// Code 1 sets the insert options and code 2 the update options; any other code is ignored.
    /// Only statements queued afterwards are affected.
    /// </summary>
    public void SetOption(int b, int c) {
      if(1==b) {
        this.insertOptions = c;
      }
      else if(2==b) {
        this.updateOptions = c;
      }
    }

    public void Add(SqlText b) {
      Enqueue(b, null);
    }

    public void Enqueue(SqlText b, DataValueCollection c) {

      IQueryNode g = null;
      // Update options win when a statement has both parts; the options of the chosen part are
      // then used below.
      if(this.updateOptions > 0&&b.co()!=null) {
        g = b.co();
      }
      else if(this.insertOptions > 0&&b.cT()!=null) {
        g = b.cT();
      }

      // The chosen node is cloned at most once, on the first column whose value changes. removed
      // counts dropped columns, so k - removed still addresses the right slot in the shrinking
      // clone.
      if(g!=null) {
        IQueryNode h = null;
        int removed = 0;

        ColumnList<ColumnBase> j = g.bF();
        for(int k = 0; k < j.C(); k++) {
          ColumnBase m = j.t(k);

          object n;

          DataValue p;

          // Parameter-bound columns take their value from the statement's parameter set; if no
          // bound value is found, the column is left alone.
          if(m.HasSubquery()) {
            p = ColumnBinder.J(c, (ColumnRef)m.GetExpression());
            if(p!=null) {
              n = p.GetValue(); }
            else {
              continue;
            }
          }
          else {
            p = null;
            // Columns already in ResultColumn form are left as they are; other expressions are
            // considered only if EvaluateNull yields a constant.
            if((m.GetExpression() is ResultColumn))
        continue;
            else {
              ColumnMeta q = m.GetExpression().EvaluateNull();
              if(q!=null)
                if(ValueKind.Null==q.n()) {
            n = null;
                }
                else {
                  n = q.O();
                }
              else
                continue;
            }
          }

          // The options follow whichever part was chosen above, checked by reference against the
          // update part.
          object r = ApplyNullHandling(n, g==b.co() ? this.updateOptions : this.insertOptions);

          // Reference comparison: only a replacement value or Skip from ApplyNullHandling counts
          // as a change. Example with options 6 (4|2) and columns a=null, b='', c=1: a returns
          // Skip and is removed (removed=1); b becomes null and its literal is written at index
          // 1-1=0 of the clone; c is untouched.
          if(r!=n) {
            if(h==null) {
              h = CloneNode(g); }
            if(r==Skip) {
              h.f().Remove((ColumnRef)m.GetExpression());
              h.bF().Remove(m);
              removed++;
            }
            else if(m.HasSubquery()) {
              // Bound columns keep their place in the statement; only the parameter value changes.
              p.SetValue(r); }
            else {

              ColumnMeta q;

              if(r==null)
                q = ColumnMeta.E();
              else if("".Equals(r))
                q = ColumnMeta.q();
              else
                continue;

              // Replaces the column in the clone with a constant null or empty-string literal,
              // keeping the column's identity.
              h.bF().J(k - removed, new ResultColumn(m.h(), m.n(), new ColumnRef(q)));
            }
          }
        }

        if(h!=null) {
          // The rewritten statement keeps the original's other parts and kind; only the chosen
          // node is swapped.
          b = new SqlText(b.g(), h, b.a());
        }

      }

      this.statements.Add(b);
      // A null parameter set is stored as null so both lists stay aligned; otherwise the set is
      // stored through CloneAll.
      this.parameters.Add(c==null ? null : (DataValueCollection)c.CloneAll());
    }

    public void Reset() {
      this.statements.Clear();
      this.parameters.Clear();
      this.hiddenColumns = null;
      this.results = null;
    }

    /// <summary>
    /// Runs each queued statement in order and returns the affected-row array, which is the same
    /// array GetAffectedRows reads later.
    /// </summary>
    public int[] Execute() {
      int b = this.statements.CountItems();
      this.affectedRows = new int[b];
      this.errors = new SinkException[b];

      bool c = false;

      // There is one statement object per kind. Each is created on first use and reused for every
      // later statement of that kind within this call.
      StatementBase d = null, f = null, h = null, j = null;

      for(int k = 0; k < b; k++) {

        c = false;

        SqlText l = this.statements.GetAt(k);

        StatementBase m;

        DataValueCollection o = this.parameters.GetAt(k);
        DbConnection2 p = null;

        // Kinds are tested in the order insert, update, delete, upsert. A statement matching none
        // is not run and keeps 0 rows with no error, so it is reported as a success.
        if(l.cT()!=null) {
          if(d==null) {
            d = new InsertCommand();
            d.q(1);
            d.O(this.connection);
          }
          m = d;
          c = true;
        }
        else if(l.co()!=null) {
          if(f==null) {
            f = new UpdateStatement();
            f.O(this.connection);
          }
          m = f;
        }
        else if(l.cg()!=null) {
          if(h==null) {
            h = new DeleteStatement();
            h.O(this.connection);
          }
          m = h;
        }
        else if(l.cr()!=null) {
          if(j==null) {
            j = new UpsertStatement();
            j.O(this.connection);
          }
          m = j;
        }
        else {
          m = null;
        }

        if(m!=null) {
          m.q(1);
          m.ox(l);
          m.ConfigureOptions();
          // A SinkException marks only this statement as failed with 0 rows, and the loop goes on.
          // Any other exception leaves Execute after the finally block closes the reader.
          try {
            try {
              p = m.oF(o);

              this.affectedRows[k] = p.GetAffectedRows();

              // An insert that touches no rows is recorded as an error, but it keeps its 0 count
              // and nothing is thrown.
              if(c&&this.affectedRows[k]==0) {
                this.errors[k] = new SinkException("SimulationDbBatch", "The affectedRows for Input statement is zero."); }

              if(this.collectResults) {
                // The first list fetched is kept as it is, and later lists are appended to it.
                TypedList<ColumnSpec2> q = this.connection.KG().u();

                if(this.results!=null) {
                  foreach(ColumnSpec2 r in q) {
                    this.results.Add(r); }
                }
                else
                  this.results = q;
              }
            }
            catch(SinkException s) {
              this.affectedRows[k] = 0;
              this.errors[k] = s; }
          }
          finally {
            // Errors from closing are swallowed so they cannot replace the statement's outcome.
            if(p!=null) {
              try {
                p.Close(); }
              catch(System.Exception) {
              }
            }
          }
        }
      }

      ColumnCollection2 x = GetHiddenColumns();

      Diagnostics2 y = this.connection.Ks();

      // If the diagnostics lack the Diagnostics2.y entry, J is called with the hidden column
      // names, or with null when there are none; otherwise C is called for that entry.
      if(!y.W(Diagnostics2.y)) {
        y.J(x==null ? null : x.GetAllColumns()); }
      else {
        y.C(Diagnostics2.y);
      }

      // Builds one diagnostics row per statement: "true", or "false" followed by the error code
      // and message text.
      for(int k = 0; k < this.affectedRows.Length; k++) {

        CellBatch ab = new CellBatch();

        if(this.errors[k]==null) {
          ab.Add("true"); }
        else {
          ab.Add("false");
          ab.Add(this.errors[k].GetCode());
          ab.Add(StringUtil.vb(this.errors[k]));
        }

        // With hidden columns, the row is padded with nulls up to the width that y.M(null)
        // reports. It is then filled with the hidden columns' values, read from the first reader
        // the connection currently holds.
        if(x!=null&&x.Count() > 0) {
          int ad = y.M(null).Length;

          while(ab.u() < ad) {
            ab.Add(null); }

          TypedList<ColumnSpec2> q = this.connection.KG().u();

          if(q!=null&&q.CountItems() > 0) {

            ColumnSpec2 r = q.GetAt(0);

            int af;
            for(af = 0; af < x.Count(); af++) {
              ab.Add(r.GetString(x.GetColumnName(af))); }
          }
        }

        y.J(Diagnostics2.y, ab);
      }

      // Summaries are logged only when connection.sq() is 2 or more.
      if(this.connection.sq() >= 2) {
        LogSummary(CommandKind.Insert);
        LogSummary(CommandKind.Update);
        LogSummary(CommandKind.Delete);
        LogSummary(CommandKind.Upsert);
      }
      int[] aj = this.affectedRows;

      return aj;
    }

    /// <summary>
    /// Logs one line per table for statements of the given kind, with the operation count, summed
    /// affected rows and failure count; c marks statements already handled. Example: INSERT t1 (3
    /// rows), INSERT T1 (2 rows, failed) and INSERT t2 (1 row) give a t1 line with 2 operations, 5
    /// rows and 1 failure, then a t2 line.
    /// </summary>
    void LogSummary(CommandKind b) {
      bool[] c = new bool[this.statements.CountItems()];
      string d = "UNKNOWN";
      switch(b) {
      case CommandKind.Insert: {
          d = "INSERT";
          break;
        }
      case CommandKind.Update: {
          d = "UPDATE";
          break;
        }
      case CommandKind.Delete: {
          d = "DELETE";
          break;
        }
      case CommandKind.Upsert: {
          d = "UPSERT";
          break;
        }
      }
      for(int f = 0; f < this.statements.CountItems(); f++) {
        if(c[f])
          continue;

        SqlText h = this.statements.GetAt(f);

        if(h.a()!=b) {
          c[f] = true; }
        else {

          string j;
          if(h.B().bs()!=null) {
            j = h.B().bs().GetQualifiedName(); }
          else {
            j = "UNKNOWN TABLE";
          }

          // Table names are compared in lower case, so grouping ignores case, and statements
          // without a table share one UNKNOWN TABLE group.
          string k = j.ToLower();

          int l = 0;
          int m = 0;
          int o = 0;

          for(int p = f; p < this.statements.CountItems(); p++) {
            if(c[p])
              continue;

            SqlText q = this.statements.GetAt(p);

            string r;
            if(q.B().bs()!=null) {
              r = q.B().bs().GetQualifiedName().ToLower();
            }
            else {
              r = "unknown table";
            }


            if(!k.Equals(r))
              continue;

            c[p] = true;
            l++;
            m += this.affectedRows[p];

            if(this.errors[p]!=null) {
              o++; }
          }

          string s = LogFormat.k("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", d, j, l, m, o);
          this.connection.Tl(s, 2, "SQL ", "Bulk  ");
        }
      }
    }

    /// <summary>
    /// Returns 0 before any Execute and for indexes past the last statement.
    /// </summary>
    public int GetAffectedRows(int b) {
      if(this.affectedRows!=null&&b < this.affectedRows.Length) {
        return this.affectedRows[b];
      }

      return 0;
    }

    /// <summary>
    /// Null means success, no run yet, or an index past the end.
    /// </summary>
    public System.Exception GetError(int b) {
      if(this.errors!=null&&b < this.errors.Length) {
        return this.errors[b];
      }

      return null;
    }

    public int GetCount() {
      if(this.statements!=null) {
        return this.statements.CountItems(); }

      return 0;
    }

    /// <summary>
    /// Only InsertStatement and CollateExpression nodes are copied, into fresh column lists that
    /// hold the same column objects; any other node is returned as it is.
    /// </summary>
    static IQueryNode CloneNode(IQueryNode b) {
      IQueryNode j;
      if((b is InsertStatement)) {
        j = new InsertStatement(b.C());
      }
      else if((b is CollateExpression)) {
        j = new CollateExpression(b.C());
      }
      else {
        return b;
      }

      int c = b.bF().C();
      ColumnList<ColumnBase> d = new ColumnList<ColumnBase>();

      for(int f = 0; f < c; f++)
        d.Add(b.bF().t(f));

      ColumnList<ColumnRef> h = j.f();

      c = b.f().C();

      for(int f = 0; f < c; f++)
        h.Add(b.f().t(f));

      j.xV(d);

      j.xr(b.bs());
      j.xG(b.bx());

      return j;

    }

    /// <summary>
    /// Reads the first statement's table metadata from the connection and keeps that table's hidden
    /// columns for the whole batch. Returns null without caching when there are no statements or
    /// the first one has no table.
    /// </summary>
    ColumnCollection2 GetHiddenColumns() {
      if(this.hiddenColumns==null&&this.statements.CountItems() > 0) {
        SqlText b = this.statements.GetAt(0);
        QueryField c = b.B().bs();
        if(c==null) {
          return null;
        }

        ColumnCollection2 d = new ColumnCollection2();

        ColumnCollection2 f = this.connection.u(c.GetSchemaName(), c.GetTableName(), c.GetColumnName());

        for(int h = 0; h < f.Count(); h++) {
          ColumnMetadata j = f.GetColumn(h);

          if(j.IsHidden()) {
            d.Append(j); }
        }

        this.hiddenColumns = d;
      }

      return hiddenColumns;
    }

    /// <summary>
    /// Skip is tested before conversion, so with options 5 (4|1) a null is dropped rather than
    /// turned into an empty string. Values other than null and the empty string pass through
    /// unchanged.
    /// </summary>
    object ApplyNullHandling(object b, int c) {
      if(c > 0) {
        if(b==null) {
          if((c & 4) > 0) {
            return Skip; }

          if((c & 1) > 0) {
            b = ""; }
        }
        else if("".Equals(b)) {
          if((c & 8) > 0) {
            return Skip; }

          if((c & 2) > 0) {
            b = null; }
        }
      }

      return b;
    }

    public void OnDone(SqlText b) {
    }


    public void ResetAll() {
      Reset();
    }

    public void SetCollectResults(bool b) {
      collectResults = b;
    }

    public TypedList<ColumnSpec2> GetReaders() {
      return this.results;
    }

  }
}
