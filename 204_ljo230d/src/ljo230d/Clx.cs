/*
 * Checks a parsed query context once, at construction, and records which of its parts fall under
 * each uNo kind in the map G. Tables and filters are recorded only when their checks fail.
 * Columns, aggregates, orderings, limit and offset are recorded every time they are present, and
 * grouping is recorded for CoI queries with a non-null g(). Each recording also moves
 * completionState from low to partial. lq and lW then expose that state and the map, while the
 * other three getters return null.
 */
using System;
using System.Data.Common;


using EvdeFen.Dynamics365;

namespace ljo230d  {
  #region Queryer Implementations

  internal sealed class Clx : Cmx {

    /// <summary>
    /// Starts at low and moves only to partial in this class, so it stays low when Parse records
    /// nothing.
    /// </summary>
    private uCC completionState = uCC.low;        // Query Completion State

    /// <summary>
    /// A kind can map to an empty list: filter and grouping are recorded with a null object, which
    /// creates the key but adds no entry.
    /// </summary>
    internal uav<uNo, Car<object>> G = new uav<uNo, Car<object>>();  // Parser Features

    public Clx(uCY context)
      : base() {
      // Parse runs only here, so all state is final before any getter is called.
      Parse(context);
    }

    public uCC lq() {
      uCC result = completionState;
      return result;
    }

    public uCY ll() {
      return null;
    }

    public Car<object> lk() {
      return null;
    }

    public uav<object, object> lX() {
      return null; 
    }

    public uav<uNo, Car<object>> lW() {
      return G;
    }

    private void Parse(uCY context) {
      // A null context, or a null g() on its U() result, leaves the state at low and G empty.
      CxH t = context != null ? context.U() : null;

      if(context == null || t.g() == null) {
        return;
      }

      CoN n = t.g();

      // Table Options
      if(n is CoI) {
        // CoI queries check every table in their o() collection; any other query checks only the
        // single table from Wn().
        CQE<Col> tables = ((CoI)n).o().K();
        try {
          while(tables.MoveNext()) {
            Col currTable = tables.get_Current(); 
            if(IsTableSupported(currTable) == false) {
              SetCompletion(uCC.partial);
              AddFeature(currTable, uNo.Table);
            }
          }
        } finally {
          if(tables != null) {
            ((IDisposable)tables).Dispose();
          }
        }
      } else {
        if(IsTableSupported(n.Wn()) == false) {
          SetCompletion(uCC.partial);
          AddFeature(n.Wn(), uNo.Table);
        }
      }

      // Column Options
      CQa<Ctz> columns = n.XW();
      CQE<Ctz> columnsEnum = columns.K();
      try {
        while(columnsEnum.MoveNext()) {
          Ctz currColumn = (Ctz)columnsEnum.get_Current();
          // Every column is recorded whatever its content, so any query with a column yields
          // partial.
          SetCompletion(uCC.partial);
          AddFeature(currColumn, uNo.Column);
        }
      } finally {
        if(columnsEnum != null) {
          ((IDisposable)columnsEnum).Dispose();
        }
      }

      // Filter Options
      if(n.Wb() != null) {
        if(IsFilterSupported(n.Wb()) == false) {
          SetCompletion(uCC.partial);
          AddFeature(null, uNo.Filter);
        }
      }

      // Aggregate Functions
      if(n.XX() != null) {
        CQE<CQt> aggregates = n.XX().K();
        try {
          while(aggregates.MoveNext()) {
            CQt currAgg = aggregates.get_Current();
            SetCompletion(uCC.partial);
            AddFeature(currAgg, uNo.Aggregate);
          }
        } finally {
          if(aggregates != null) {
            ((IDisposable)aggregates).Dispose();
          }
        }
      }

      // Grouping Options
      if(n is CoI && ((CoI)n).g() != null) {
        SetCompletion(uCC.partial);
        AddFeature(null, uNo.Grouping);
      }

      // Ordering Options
      if(n.Xl() != null) {
        CQE<Cxt> ordering = n.Xl().K();
        try {
          while(ordering.MoveNext()) {
            Cxt currOrder = ordering.get_Current();
            SetCompletion(uCC.partial);
            AddFeature(currOrder, uNo.Ordering);
          }
        } finally {
          if(ordering != null) {
            ((IDisposable)ordering).Dispose();
          }
        }
      }

      // Limit Clause
      if(n.s() != null) {
        SetCompletion(uCC.partial);
        AddFeature(n.s(), uNo.Limit);
      }

      // Offset Clause
      if(n.r() != null) {
        SetCompletion(uCC.partial);
        AddFeature(n.r(), uNo.Offset);
      }
    }

    /// <summary>
    /// Returns false when either the ey() or the eU() check on the table holds; otherwise true.
    /// </summary>
    private bool IsTableSupported(Col table) {
      if(table.ey()) {
        return false;
      } 

      if(table.eU()) {
        return false;
      }

      return true; 
    }

    /// <summary>
    /// Walks the predicate tree recursively. For a CtN node, each side that is a CQz must pass. A
    /// Ctu node passes only for the three listed CEF values or when i() equals "PREDICT TRUE". Any
    /// other node type passes.
    /// </summary>
    private bool IsFilterSupported(CQz ec) {
      if(ec is CtN) {
        CtN k = (CtN)ec;
        if(k.L() is CQz) {
          if(IsFilterSupported((CQz)k.L()) == false) {
            return false;
          }
        }
        if(k.r() is CQz) {
          if(IsFilterSupported((CQz)k.r()) == false) {
            return false;
          }
        }
      } else if(ec is Ctu) {
        Ctu l = (Ctu)ec;
        if(!((l.g() == CEF.RaThansl06) || (l.g() == CEF.RaThansl10) || (l.g() == CEF.RaThansl12) || "PREDICT TRUE".Equals(l.i()))) {
          return false;
        }
      }
      return true;
    }

    private void SetCompletion(uCC cc) {
      // Low cannot replace partial, and full cannot replace partial or low. For example, with the
      // state at partial, a call with full leaves partial, while a call with partial is always
      // stored.
      if((cc == uCC.low && completionState == uCC.partial) || (cc == uCC.full && (completionState == uCC.partial || completionState == uCC.low))) {
        return;
      }
      completionState = cc;
    }

    /// <summary>
    /// When the kind is not yet a key, a new list is made for it. A null object leaves the list as
    /// it is, so the kind is still recorded.
    /// </summary>
    private void AddFeature(object c, uNo o) {
      Car<object> l;
      if(G.ContainsKey(o) == false) {
        l = new Car<object>();
        G.K(o, l);
      } else {
        l = G.o(o);
      }
      if(c != null) {
        l.Add(c);
      }
    }

  }
  #endregion
}
