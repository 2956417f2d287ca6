/*
 * Splits a SELECT statement into several statements, one per value found for a configured column.
 * rQ clears its shared state, collects criteria into q, calls the subclass hook w, then expands. V
 * maps a lowercased table name to candidate columns, and i sets the batch size. The hook must fill
 * V on each call, because V is cleared after every select.
 */
using System;
using System.Data.Common;

namespace fn240G {
  abstract class gci : igv {
    protected internal KR J;
    protected internal string L;
    public abstract void w();
    /// <summary>
    /// Returns null when connection.dq() is true, and for any statement that is not a SELECT or
    /// that produces no expanded statements.
    /// </summary>
    public MgX[] rQ(Lc connection, MgX statement) {
      izc query;
      MgX[] expanded, result;
      bool skip = !connection.dq();
      if (!skip) {
        result = null;
      } else {
        J = connection;
        query = statement.e();
        expanded = null;
        skip = !(query.w() == MiN.Select);
        if (!skip) {
          // The lowercased table name is stored in L, so the keys in V must be lowercase too.
          L = query.A().x().ToLower();
          results.Clear();
          V.Clear();
          q.Clear();
          CollectCriteria((izc)query.PC());
          this.w();
          ExpandQueries(statement);
          skip = results.SC() <= 0;
          if (!skip) {
            expanded = results.m(typeof(MgX));
            results.Clear();
          }
          V.Clear();
          q.Clear();
        }
        result = expanded;
      }
      return result;
    }
    private void ExpandQueries(MgX statement) {
      izc query = statement.e();
      iDz criteria;
      string column;
      iTH<string> values;
      string value;
      gcM rewriter;
      izc copy;
      // Expands only when V has an entry for the current table.
      bool skip = !this.H(L);
      if (!skip) {
        criteria = query.D().PI();
        skip = criteria == null;
        if (!skip) {
          string[] columns = V.p(L);
          for (int index = 0; index < columns.Length; index++) {
            column = columns[index];
            values = new iTH<string>();
            // A positive i collects values through cP.e with i as the limit; otherwise cP.o is
            // used.
            skip = this.i <= 0;
            if (!skip) {
              cP.e(criteria, values, column, this.i);
            } else {
              cP.o((iDA)criteria, values, column);
            }
            skip = values.SC() <= 0;
            if (!skip) {
              gEP<string> enumerator = values.g();
              try {
                while (enumerator.MoveNext()) {
                  value = enumerator.get_Current();
                  try {
                    rewriter = new gcM(column, value, this.i);
                    copy = query.Av();
                    rewriter.rI(copy);
                    // Each value yields a rewritten copy of the query, so the original statement
                    // is left unchanged.
                    results.Add(new MgX(copy, 1));
                  } catch (Exception error) {
                    throw new bv("", Pi.JR(error));
                  }
                }
              } finally {
                skip = enumerator == null;
                if (!skip) {
                  ((IDisposable)enumerator).Dispose();
                }
              }
              // Only the first column that yields values is expanded. Later columns in V are never
              // looked at.
              return;
            }
          }
        }
      }
    }
    protected internal virtual bool H(string table) {
      bool contains = V.ContainsKey((object)table);
      return contains;
    }
    private void CollectCriteria(izc query) {
      gcM collector = new gcM(q);
      try {
        collector.rI(query);
      } catch (Exception error) {
        throw new bv("", Pi.JR(error));
      }
    }
    protected internal MFw<string, string[]> V = new MFw<string, string[]>();
    protected internal MFw<string, gcg> q = new MFw<string, gcg>();
    /// <summary>
    /// The default of -1 selects the cP.o path in ExpandQueries.
    /// </summary>
    protected internal int i = -1;
    private iTH<MgX> results = new iTH<MgX>();
  }
}
