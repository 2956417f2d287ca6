using System;

namespace ks230A {
  internal sealed class PQF : Pbd {
    /// <summary>
    /// Filter that returns all visible tables.
    /// </summary>
    private readonly Pwi m_fromFilter;

    /// <summary>
    /// Filter that returns tables that are visible to the
    /// query specification.
    /// </summary>
    private readonly Pwi m_visibleFilter;

    /// <summary>
    /// Filled by the two filters during validation and cleared for each new query specification.
    /// </summary>
    private readonly PoN<PdM> m_tables = new PoN<PdM>();

    public PQF() {
      // Both filters share m_tables and the same table list.
      m_fromFilter = new Pwi(m_tables, new FromClauseFilter());
      m_visibleFilter = new Pwi(m_tables, new VisibleTableFilter());
    }

    /// <summary>
    /// Unused.
    /// </summary>
    /// <param name="t">
    /// a table reference.
    /// </param>
    public void JZ(PdM t) {
      // Do nothing.
    }

    /// <summary>
    /// Visits a query specification.
    /// </summary>
    /// <param name="qs">
    /// a query specification.
    /// </param>
    public void JZ(PoS qs) {
      Pdu l_selectStmt;
      PoN<PdM> l_tables;
      Pot l_pot;
      PNt l_orderByColumn;

      if (qs is Pdu) {
        // Set the select statement.
        l_selectStmt = (Pdu)qs;

        // Get the table references.
        l_tables = l_selectStmt.R();
        // Clearing first keeps tables from an earlier query out of this check.
        m_tables.Clear();

        // Validate the table references.
        foreach (PdM t in l_tables) {
          try {
            t.JB(m_fromFilter);
            t.JB(m_visibleFilter);
          } catch (System.Exception e) {
            throw new uu("SqlColumnSourceChecker",
                SH.Un(e));
          }
        }

        // Validate the expressions in the select list.
        foreach (Por l_column in l_selectStmt.AN()) {
          CheckColumn(l_column, PbH.SELECT_LIST, l_selectStmt.AN());
        }

        // Validate the expression in the where clause.
        if (null != l_selectStmt.AY()) {
          CheckExpression(l_selectStmt.AY(), PbH.CONDITION, l_selectStmt.AN());
        }

        // Validate the expressions in the group by clause.
        if (null != l_selectStmt.TA()) {
          foreach (Pot l_groupByItem in l_selectStmt.TA()) {
            l_pot = l_groupByItem;

            // Only column items are checked; other GROUP BY expressions pass unchecked.
            if (l_pot is Por) {
              CheckColumn((Por)l_pot, PbH.GROUP_BY, l_selectStmt.AN());
            }
          }
        }

        // Validate the expression in the having clause.
        if (null != l_selectStmt.s()) {
          CheckExpression(l_selectStmt.s(), PbH.CONDITION, l_selectStmt.AN());
        }

        // Validate the expressions in the order by clause.
        if (null != l_selectStmt.TV()) {
          foreach (PNt l_orderByItem in l_selectStmt.TV()) {
            l_orderByColumn = l_orderByItem;

            if (l_orderByColumn.P() is Por) {
              CheckColumn((Por)l_orderByColumn.P(),
                  PbH.ORDER_BY, l_selectStmt.AN());
            }
          }
        }
      }
    }

    /// <summary>
    /// Functions are checked through their arguments. Columns of type PwX are skipped, and only PQt
    /// columns are matched against tables.
    /// </summary>
    private void CheckColumn(Por p,
                             PbH cc,
                             PoN<Por> sc) {
      if (p is PQw) {
        foreach (Pot t in ((PQw)p).X()) {
          CheckExpression(t, cc, sc);
        }
      } else if (!(p is PwX) && (p is PQt)) {
        CheckColumnSource((PQt)p, cc, sc);
      }
    }

    /// <summary>
    /// Walks conditions and operations recursively. Logical types other than PQC and PQi, and any
    /// other node, are not inspected.
    /// </summary>
    private void CheckExpression(Pot p,
                                 PbH cc,
                                 PoN<Por> sc) {
      PNw l_operation;

      if (p is Por) {
        CheckColumn((Por)p, cc, sc);
      } else if (p is PQl) {
        if (p is PQC) {
          CheckExpression(((PQC)p).v(), cc, sc);
          CheckExpression(((PQC)p).q(), cc, sc);
        } else if (p is PQi) {
          CheckExpression(((PQi)p).X(), cc, sc);
          CheckExpression(((PQi)p).k(), cc, sc);
        }
      } else if (p is PNw) {
        l_operation = (PNw)p;
        CheckExpression(l_operation.y(), cc, sc);
        CheckExpression(l_operation.g(), cc, sc);
      }
    }

    private void CheckColumnSource(PQt lhs,
                                   PbH cc,
                                   PoN<Por> sc) {
      PoN<PdM> ps = new PoN<PdM>();
      PoN<Por> al;

      // If any table is derived (AE), every column is accepted, because its source cannot be
      // resolved here.
      foreach (PdM t in m_tables) {
        if (t.AE()) {
          // Derived columns will have no context.
          return;
        }
      }

      // Resolve the table references on the column.
      if (null != lhs.TL()) {
        Pde.W<PdM>(m_tables, ps, new TableNameComparator<PdM>(lhs.TL().g()));
      } else {
        ps = m_tables;
      }

      al = new PoN<Por>();

      foreach (PdM t_0 in ps) {
        // A table with AU set accepts the column without checking it.
        if (t_0.AU()) {
          return;
        }

        if (true == t_0.Ak()) {
          Pde.W<Por>(t_0.b().AN(), al,
              new ColumnNameComparator<Por>(lhs.X()));

          // Stops at the first table that has the column, so a name present in several tables is
          // not reported as ambiguous.
          if (al.y() > 0) {
            return;
          }
        }
      }

      // The select list may supply context for ORDER BY.
      if ((cc == PbH.ORDER_BY) && (null == lhs.TL())) {
        Pde.W<Por>(sc, al, new ColumnNameComparator<Por>(lhs.X()));
        if (al.y() > 0) {
          return;
        }
      }

      // The message uses the alias k(), not the name X().
      throw PgP.b(null,
          "Unknown column '{0}'.", lhs.k());
    }

    /// <summary>
    /// Unused.
    /// </summary>
    /// <param name="c">
    /// a column.
    /// </param>
    public void JZ(Por c) {
      // Do nothing.
    }

    /// <summary>
    /// Unused.
    /// </summary>
    /// <param name="l">
    /// an operation.
    /// </param>
    public void JZ(PQl l) {
      // Do nothing.
    }

    /// <summary>
    /// Unused.
    /// </summary>
    /// <param name="u">
    /// a user-defined function.
    /// </param>
    public void JZ(PQX u) {
      // Do nothing.
    }

    // Determines whether or not the table is in the FROM clause.
    private sealed class FromClauseFilter : wN {
      public PdM ST(PdM t, Pwu ft) {
        PdM t2 = null;

        // Goes down through nested expression tables to the first real table and keeps the outer
        // name g().
        if (t.Ay()) {
          // Need to keep going down to get the TABLE instance
          // if an EXPRESSION is defined underneath...
          for (PdM l_child = t.E(); null != l_child;
              l_child = l_child.E()) {
            if (l_child.Ak()) {
              t2 = new PdM(l_child.b(), t.g());
              break;
            }

            if (l_child.Ay() == false) {
              break;
            }
          }
        }

        if (null == t2) {
          t2 = new PdM(t.b(), t.g());
        }

        return t2;
      }

      public System.Boolean Sw(PdM t, Pwu ft) {
        PdM t2;
        System.Boolean b = false;

        // STATIC always passes. SCHEMA passes only when a real table lies below, and the search
        // stops at a non-expression node or at one where Ab() is set.
        if ((Pwu.STATIC == ft)) {
          b = true;
        } else if (ft == (Pwu.SCHEMA)) {
          for (t2 = t.E(); null != t2; t2 = t2.E()) {
            if (t2.Ak()) {
              b = true;
              break;
            }

            if ((t2.Ay() == false) || t2.Ab()) {
              break;
            }
          }
        }

        return b;
      }

      public System.Boolean Se(PdM t, Pwu ft) {
        System.Boolean l_openFilter;

        if (ft == (Pwu.SCHEMA)) {
          l_openFilter = true;
        } else {
          l_openFilter = false;
        }

        return l_openFilter;
      }
    }

    /// <summary>
    /// Determines whether or not the table is visible in the query
    /// specification.
    /// </summary>
    private sealed class VisibleTableFilter : wN {
      public PdM ST(PdM t, Pwu ft) {
        // Keeps only schema and name, so visibility is judged without the catalog or alias parts.
        return (new PdM((System.String)null, (System.String)null, t.y(), t.g()));
      }

      public System.Boolean Sw(PdM t, Pwu ft) {
        return ((Pwu.CATALOG == ft) || (Pwu.TABLE == ft) || (Pwu.ALIAS
            == ft));
      }

      public System.Boolean Se(PdM t, Pwu ft) {
        System.Boolean l_openFilter;

        if (ft == Pwu.SCHEMA) {
          l_openFilter = true;
        } else {
          l_openFilter = false;
        }

        return l_openFilter;
      }
    }

    private sealed class TableNameComparator<TTable> : Pli<TTable> where TTable : PbQ {
      private readonly System.String m_name;

      public TableNameComparator(System.String n) {
        m_name = n;
      }

      /// <summary>
      /// Returns 0 only on a match; all else, null included, returns -1, so this acts as an
      /// equality predicate and gives no ordering.
      /// </summary>
      public System.Int32 GZ(TTable o) {
        System.Int32 l_rc;

        if (null == o) {
          l_rc = -1;
        } else if (SH.EH(m_name, ((PdM)(System.Object)o).g())) {
          l_rc = 0;
        } else {
          l_rc = -1;
        }

        return l_rc;
      }
    }

    private sealed class ColumnNameComparator<TColumn> : Pli<TColumn> where TColumn : Por {
      private readonly System.String m_name;

      public ColumnNameComparator(System.String n) {
        m_name = n;
      }

      /// <summary>
      /// Matches by alias; any PwX column matches every name.
      /// </summary>
      public System.Int32 GZ(TColumn c) {
        System.Int32 l_rc;

        if (null == c) {
          l_rc = -1;
        } else if (SH.EH(m_name, c.k())) {
          l_rc = 0;
        } else if (c is PwX) {
          l_rc = 0;
        } else {
          l_rc = -1;
        }

        return l_rc;
      }
    }
  } // !PQF
} // !ks230A
