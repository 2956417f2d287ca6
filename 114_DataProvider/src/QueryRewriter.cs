/*
 * Walks a parsed statement tree and lets subclasses replace pieces of it. Every Rewrite method
 * returns its input reference when nothing changed and a new object otherwise, and callers compare
 * references to decide whether to rebuild a parent or call a setter on it; RewriteList also drops
 * elements whose rewrite returned null. RewriteStatement enters RewriteNode, which walks the
 * column, table and criteria clauses, then group, having and order lists for source nodes, and
 * column specs for create and rename statements. currentNode and currentPhase record where the
 * walk is and are restored around each nested node.
 */
namespace DataProvider {
  internal abstract partial class QueryRewriter {
    /// <summary>
    /// Set on entry to RewriteNode and restored on exit, so after a nested node it points at the
    /// enclosing one again.
    /// </summary>
    protected CacheScope currentNode;
    /// <summary>
    /// Clause being walked, readable by overriding hooks; each clause step sets it before calling
    /// hooks, and it starts as None.
    /// </summary>
    protected QueryRewriter.RewritePhase currentPhase = QueryRewriter.RewritePhase.None;

    protected QueryRewriter() {
    }

    /// <summary>
    /// Reports whether the walk from statement.K() recorded a change; the changes are made on the
    /// tree itself.
    /// </summary>
    public bool RewriteStatement(CommandText statement) {
      return RewriteNode(statement.K());
    }

    protected virtual ColumnSpec RewriteColumn(ColumnSpec column) {
      return column;
    }

    protected virtual ColumnDefinition RewriteFromItem(ColumnDefinition item) {
      if (item is ColumnExpression2) {
        ColumnExpression2 expression = (ColumnExpression2)item;
        Collection<TableSource> args = expression.j();
        Collection<TableSource> nargs = new Collection<TableSource>();
        bool changed = false;
        Enumerator2<TableSource> enumerator = args.K();

        try {
          while (enumerator.MoveNext()) {
            TableSource arg = enumerator.Current;
            TableSource narg = RewriteExpression(arg);

            if ((object)narg != (object)arg) {
              changed = true;
            }

            nargs.Add(narg);
          }
        } finally {
          // Disposing in finally releases the enumerator even when a hook throws partway through
          // the arguments.
          if (enumerator != null) {
            ((System.IDisposable)enumerator).Dispose();
          }
        }

        if (changed) {
          return new ColumnExpression2(expression.A(), expression.W(), nargs, expression.f());
        }
      } else {
        if (item.@in() != null) {
          TableSource o = item.@in();
          TableSource no = RewriteExpression(o);

          if ((object)o != (object)no) {
            return new SourceMapping(item.A(), no);
          }
        }
      }

      return item;
    }

    /// <summary>
    /// Null passes through. The three parts are handled in order, and each rebuild copies from
    /// table, which may already be the copy made by the step before, so an earlier change is kept.
    /// </summary>
    protected virtual TableRef RewriteTableReference(TableRef table) {
      if (table == null) {
        return table;
      }

      if (table.H()) {
        // The node from o() is rewritten in place through RewriteNode; its result is not used, so
        // this alone yields no new TableRef.
        RewriteNode(table.o());
      }

      if (table.T()) {
        TableRef source = table.u();
        TableRef newSource = RewriteTableReference(source);

        if ((object)source != (object)newSource) {
          table = new TableRef(table.D(), table.q(), table.A(), table.M(), table.C(), newSource, table.o(), table.I());
        }
      }

      if (table.B()) {
        JoinClause join = table.C();
        JoinClause newJoin = RewriteQuerySpec(join);

        if ((object)join != (object)newJoin) {
          table = new TableRef(table.D(), table.q(), table.A(), table.M(), newJoin, table.u(), table.o(), table.I());
        }
      }

      return table;
    }

    /// <summary>
    /// Rewrites the join condition and the right-hand table reference and builds a new JoinClause
    /// only when either reference changed.
    /// </summary>
    protected virtual JoinClause RewriteQuerySpec(JoinClause join) {
      JoinBase condition = join.v();
      JoinBase newCondition = RewriteCondition(condition);
      TableRef right = join.l();
      TableRef newRight = RewriteTableReference(right);

      if ((object)condition != (object)newCondition || (object)right != (object)newRight) {
        return new JoinClause(join.B(), newRight, newCondition, join.T(), join.Y());
      } else {
        return join;
      }
    }

    /// <summary>
    /// Dispatches by type; a null or unmatched expression comes back as given. For
    /// BinaryExpression2 both sides are always rewritten, and the node is rebuilt with the same Y()
    /// when either changed.
    /// </summary>
    protected virtual TableSource RewriteExpression(TableSource expression) {
      if (expression is ColumnDefinition) {
        return RewriteFromItem((ColumnDefinition)expression);
      } else if (expression is JoinBase) {
        return RewriteCondition((JoinBase)expression);
      } else if (expression is BinaryExpression2) {
        BinaryExpression2 binary = (BinaryExpression2)expression;
        TableSource left = RewriteExpression(binary.s());
        TableSource right = RewriteExpression(binary.q());

        if ((object)left != (object)binary.s() || (object)right != (object)binary.q()) {
          return new BinaryExpression2(binary.Y(), left, right);
        }
      }

      return expression;
    }

    protected virtual FilterNode RewriteItem(FilterNode item) {
      return item;
    }

    /// <summary>
    /// A hook deletes a sub-expression by returning null. In a LogicalExpression the surviving side
    /// replaces the node, so deleting A from A AND B gives B, but only when that side is a
    /// JoinBase; otherwise, or when both sides vanish, it throws. A NOT whose operand is deleted
    /// becomes null. A null condition returns null, so an absent WHERE or HAVING passes through.
    /// </summary>
    protected virtual JoinBase RewriteCondition(JoinBase condition) {
      if (condition is LogicalExpression) {
        LogicalExpression logical = (LogicalExpression)condition;
        TableSource nrbextr = RewriteExpression(logical.r());
        TableSource nrbextb = RewriteExpression(logical.B());

        if (nrbextr == null) {
          if (nrbextb is JoinBase) {
            return (JoinBase)nrbextb;
          } else {
            throw new System.Exception(ErrorFactory2.M("Deleting the left or right expression of SqlCondition is not supported."));
          }
        } else if (nrbextb == null) {
          if (nrbextr is JoinBase) {
            return (JoinBase)nrbextr;
          } else {
            throw new System.Exception(ErrorFactory2.M("Deleting the left or right expression of SqlCondition is not supported."));
          }
        } else if ((object)nrbextr != (object)logical.r() || (object)nrbextb != (object)logical.B()) {
          return new LogicalExpression(nrbextr, logical.C(), nrbextb);
        }
      } else if (condition is NotExpression) {
        NotExpression negation = (NotExpression)condition;
        TableSource cnext = RewriteExpression(negation.l());

        if (cnext == null) {
          return null;
        } else if ((object)cnext != (object)negation.l()) {
          return new NotExpression(cnext);
        }
      } else if (condition is OuterJoin) {
        OuterJoin outerJoin = (OuterJoin)condition;
        TableSource nexpr = RewriteExpression(outerJoin.ih());
        bool orMode = false;

        if (nexpr == null) {
          throw new System.Exception(ErrorFactory2.M("Deleting the left or right expression of SqlCondition is not supported."));
        }

        if ((object)nexpr != (object)outerJoin.ih() || orMode) {
          return new OuterJoin(nexpr, outerJoin.l(), outerJoin.s(), outerJoin.dU());
        }
      } else if (condition is InnerJoin) {
        InnerJoin innerJoin = (InnerJoin)condition;

        // The node from q() is rewritten in place; a new InnerJoin around the same q() is returned
        // only so the change shows as a new reference.
        bool nstart = RewriteNode(innerJoin.q());

        if (nstart) {
          return new InnerJoin(innerJoin.q());
        }
      } else if (condition is global::BinaryExpression) {
        global::BinaryExpression binary = (global::BinaryExpression)condition;
        TableSource operand = RewriteExpression(binary.ih());

        // Without iZ() only ih() is rewritten; with it, ih(), iZ() and da() are all rewritten, and
        // a deleted ih() or iZ() throws.
        if (binary.iZ() == null) {
          if (operand == null) {
            throw new System.Exception(ErrorFactory2.M("Deleting the left or right expression of SqlCondition is not supported."));
          } else if ((object)operand != (object)binary.ih()) {
            return new global::BinaryExpression(operand, binary.dU(), binary.dL(), null, binary.da());
          }
        } else {
          TableSource begin = RewriteExpression(binary.iZ());
          TableSource ebegin = RewriteExpression(binary.da());

          if (operand == null || begin == null) {
            throw new System.Exception(ErrorFactory2.M("Deleting the left or right expression of SqlCondition is not supported."));
          }

          if ((object)operand != (object)binary.ih() || (object)begin != (object)binary.iZ() || (object)ebegin != (object)binary.da()) {
            return new global::BinaryExpression(operand, binary.dU(), binary.dL(), begin, ebegin);
          }
        }
      }

      return condition;
    }

    /// <summary>
    /// Rewrites each element through RewriteElement and keeps non-null results, so for [a, b, c] a
    /// hook returning null for b gives [a, c]. The new list is returned only if some reference
    /// changed; otherwise the copy is discarded and the given list returned.
    /// </summary>
    protected virtual Collection<T> RewriteList<T>(Collection<T> list) where T : class {
      Collection<T> newList = new Collection<T>();
      bool changed = false;
      Enumerator2<T> enumerator = list.K();

      try {
        while (enumerator.MoveNext()) {
          T item = enumerator.Current;
          T newItem = RewriteElement(item);

          if ((object)item != (object)newItem) {
            changed = true;
          }

          if ((object)newItem != null) {
            newList.Add(newItem);
          }
        }
      } finally {
        if (enumerator != null) {
          ((System.IDisposable)enumerator).Dispose();
        }
      }

      return changed ? newList : list;
    }

    /// <summary>
    /// A SelectStatement runs its clause steps, then the dF() list in the GroupBy phase and G() in
    /// the Having phase, storing results through setters; a compound node recurses into K() and
    /// A(). Every source node then has its ih() list rewritten in the OrderBy phase.
    /// </summary>
    private bool RewriteSourceNode(SourceNode2 node) {
      bool changed = false;

      if (node is SelectStatement) {
        SelectStatement select = (SelectStatement)node;

        if (RewriteClauses(select)) {
          changed = true;
        }

        currentPhase = QueryRewriter.RewritePhase.GroupBy;
        Collection<TableSource> nd = RewriteList<TableSource>(select.dF());

        if ((object)nd != (object)select.dF()) {
          select.j(nd, select.dV());
          changed = true;
        }

        currentPhase = QueryRewriter.RewritePhase.Having;
        JoinBase nh = RewriteCondition(select.G());

        if ((object)nh != (object)select.G()) {
          select.j(nh);
          changed = true;
        }
      } else if (node is BinaryExpression) {
        BinaryExpression compound = (BinaryExpression)node;
        SourceNode2 left = compound.K();
        SourceNode2 right = compound.A();
        // Both sides are rewritten into locals before being combined, so the right side is walked
        // even when the left one changed.
        bool leftChanged = RewriteSourceNode(left);
        bool rightChanged = RewriteSourceNode(right);
        changed = leftChanged || rightChanged;
      }

      currentPhase = QueryRewriter.RewritePhase.OrderBy;
      Collection<FilterNode> nd1 = RewriteList<FilterNode>(node.ih());

      if ((object)nd1 != (object)node.ih()) {
        node.Rw(nd1);
        changed = true;
      }

      return changed;
    }

    /// <summary>
    /// All three steps always run; their flags are combined afterwards rather than short-circuited.
    /// </summary>
    private bool RewriteClauses(CacheScope node) {
      bool ochanged = false;

      if (RewriteColumns(node)) {
        ochanged = true;
      }

      if (RewriteTables(node)) {
        ochanged = true;
      }

      if (RewriteCriteria(node)) {
        ochanged = true;
      }

      return ochanged;
    }

    /// <summary>
    /// Column specs are I() for a CreateStatement and the r() list of the s() row for a
    /// RenameOperation; the new list is stored back only when RewriteList returned a different
    /// list.
    /// </summary>
    private bool RewriteColumnSpecs(CacheScope node) {
      if (node is CreateStatement) {
        CreateStatement create = (CreateStatement)node;
        Collection<ColumnSpec> yp1 = create.I();
        Collection<ColumnSpec> yp2 = RewriteList(yp1);

        if ((object)yp2 != (object)yp1) {
          create.C(yp2);
          return true;
        }
      } else if (node is RenameOperation) {
        RenameOperation rename = (RenameOperation)node;
        JW row = rename.s();
        Collection<ColumnSpec> yp1 = row.r();
        Collection<ColumnSpec> yp2 = RewriteList(yp1);

        if ((object)yp2 != (object)yp1) {
          row.W(yp2);
          return true;
        }
      }

      return false;
    }

    private bool HasColumnSpecs(CacheScope node) {
      return node is CreateStatement || node is RenameOperation;
    }

    private bool RewriteColumns(CacheScope node) {
      bool changed = false;

      currentPhase = QueryRewriter.RewritePhase.Columns;
      Collection<ColumnDefinition> nit = RewriteList<ColumnDefinition>(node.it());

      if ((object)nit != (object)node.it()) {
        node.RP(nit);
        changed = true;
      }

      return changed;
    }

    private bool RewriteCriteria(CacheScope node) {
      bool changed = false;

      currentPhase = QueryRewriter.RewritePhase.Criteria;
      JoinBase pl = RewriteCondition(node.iP());

      if ((object)pl != (object)node.iP()) {
        node.Rx(pl);
        changed = true;
      }

      return changed;
    }

    /// <summary>
    /// A SelectStatement rewrites its whole D() list; other nodes rewrite the single table from
    /// ic() when present.
    /// </summary>
    private bool RewriteTables(CacheScope node) {
      bool changed = false;

      currentPhase = QueryRewriter.RewritePhase.Tables;

      if (node is SelectStatement) {
        SelectStatement select = (SelectStatement)node;
        Collection<TableRef> st = RewriteList<TableRef>(select.D());

        if ((object)st != (object)select.D()) {
          select.v(st);
          changed = true;
        }
      } else if (node.ic() != null) {
        TableRef table = RewriteTableReference(node.ic());

        if ((object)table != (object)node.ic()) {
          node.RJ(table);
          changed = true;
        }
      }

      return changed;
    }

    private bool RewriteNode(CacheScope node) {
      bool changed = false;
      // Phase and node are saved because RewriteTableReference and InnerJoin conditions call
      // RewriteNode for nested nodes partway through an outer walk.
      QueryRewriter.RewritePhase previousPhase = currentPhase;
      CacheScope previousNode = currentNode;
      currentNode = node;

      // Source nodes take the path with group, having and order steps; other nodes run only the
      // three clause steps.
      if (node is SourceNode2) {
        changed = RewriteSourceNode((SourceNode2)node);
      } else {
        changed = RewriteClauses(node);
      }

      if (HasColumnSpecs(node)) {
        changed = RewriteColumnSpecs(node);
      }

      currentPhase = previousPhase;
      currentNode = previousNode;
      return changed;
    }

    /// <summary>
    /// Sends an element to the hook for its type; ColumnDefinition and TableRef are tested before
    /// the general TableSource case, and an element matching no case is returned as is.
    /// </summary>
    private T RewriteElement<T>(T item) where T : class {
      if (item is ColumnDefinition) {
        return (T)(object)RewriteFromItem((ColumnDefinition)(object)item);
      } else if (item is TableRef) {
        return (T)(object)RewriteTableReference((TableRef)(object)item);
      } else if (item is TableSource) {
        return (T)(object)RewriteExpression((TableSource)(object)item);
      } else if (item is FilterNode) {
        return (T)(object)RewriteItem((FilterNode)(object)item);
      } else if (item is ColumnSpec) {
        return (T)(object)RewriteColumn((ColumnSpec)(object)item);
      } else {
        return item;
      }
    }
  }
}
