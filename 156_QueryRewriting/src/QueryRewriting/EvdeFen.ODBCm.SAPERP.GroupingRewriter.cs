/*
 * Rewrites a select whose source starts a chain of joins. The leading joins that can move are
 * rebuilt as a nested chain inside a new, uniquely aliased wrapper query, and the first join that
 * cannot move stays attached to that wrapper. Parts of join conditions that match unsupported
 * clauses are split off and ANDed into the select's own predicate. CreateStatement walks the
 * chain, SplitCondition peels off the matching conjunct, and WithSource rebuilds each query around
 * the new chain.
 */
namespace QueryRewriting {

  internal class GroupingRewriter : QueryRewriter {

    public GroupingRewriter(QueryPlanner planner) : base(planner) {
    }

    public override bool IsEmpty() {
      const bool result = true;
      return result;
    }

    protected override ColumnSetNode CreateStatement(QueryPlanner planner, IStateNode state) {
      QueryNode tree = planner.GetQueryTree();

      // Null means no rewrite: the tree is not a SelectNode, it has no source, or the first source
      // is filterable.
      if (!(tree is SelectNode)) {
        return null;
      }

      ResultList<object> unsupported = planner.GetClauses(ContextKey.UnsupportedJoins);
      SelectQuery source = tree.Tv();

      if (source == null) {
        return null;
      }

      if (QueryRewriter.IsFilterable(source))
        return null;

      SelectNode select = (SelectNode)tree.TT();
      ExpressionList<TableSource> joins = null;
      ResultList<PredicateNode> conditions = null;
      PredicateNode movedCondition = null;
      SelectQuery remaining = null;

      JoinKind remainingKind = JoinKind.Unknown;
      PredicateNode remainingCondition = null;

      // The walk stops at the first join that cannot move, so only a leading run of joins is
      // collected.
      while (source != null && source.GetWhere() != null) {
        TableSource join = source.GetWhere();

        SelectQuery parent = source.GetParent();

        source = join.V();
        bool movable = true;
        PredicateNode condition = join.N();

        // A join stays in place when its next source is filterable, or when an unsupported clause
        // is the join, its condition, the parent query or the parent's join.
        if (QueryRewriter.IsFilterable(source)) {
          movable = false;
        } else if (unsupported != null) {
          foreach (object clause in unsupported) {
            if (clause == null)
              continue;

            if (clause == join || clause == condition) {
              movable = false;
              break;
            }

            if (parent != null && (clause == parent || clause == parent.GetWhere())) {
              movable = false;
              break;
            }

            // A clause contained in the condition can only be split off an Inner join. The
            // split-off part accumulates in movedCondition, and the rest remains the join's
            // condition.
            if (QueryPlanner.CompareNodes((Expression)condition, clause) != QueryPlanner.MatchKind.Contains) {
              continue;
            }

            if (join.p() != JoinKind.Inner) {
              movable = false;
              break;
            }
            PredicateNode[] parts = SplitCondition(condition, clause);

            if (parts == null) {
              movable = false;
              break;
            }

            movedCondition = (movedCondition == null ? parts[0] : new LogicalCondition(movedCondition, LogicalOperator.And, parts[0]));
            condition = parts[1];
          }
        }

        if (!movable) {
          remaining = source;
          remainingCondition = condition;
          remainingKind = join.p();
          break;
        }

        if (joins == null) {
          joins = new ExpressionList<TableSource>();
        }

        if (conditions == null) {
          conditions = new ResultList<PredicateNode>();
        }

        joins.Add(join);
        conditions.Add(condition);
      }

      if (joins == null) {
        return null;
      }

      TableSource chain = null;

      // The chain is built from the last collected join backwards, so each join's source wraps the
      // chain built so far. For joins J0, J1 and J2, the result is J0 holding J1 holding J2,
      // matching the walk order.
      for (int index = joins.l() - 1; index >= 0; index--) {
        SelectQuery joined = WithSource(joins.t(index).V(), chain);
        PredicateNode condition = conditions.LB(index);
        JoinKind kind = joins.t(index).p();

        chain = new TableSource(kind, joined, condition);
      }

      SelectQuery rootSource = WithSource(select.Tv(), chain);

      // The wrapper carries the unmoved remaining join (null when every join moved) and the
      // rebuilt root source.
      TableSource remainingJoin = (remaining == null) ? null : new TableSource(remainingKind, remaining, remainingCondition);

      string alias = StatementHandler.CreateUniqueName("mj1234567890");
      SelectQuery wrapper = SelectQuery.StartQualified(null, null, alias).E(remainingJoin).G(rootSource).H(null).m(null).S();
      select.iM(wrapper);

      PredicateNode where = select.Tf();

      // Moved conditions are ANDed after the predicate read from Tf(), or installed alone when
      // that is null.
      if (movedCondition != null) {
        if (where != null) {
          select.iw(new LogicalCondition(where, LogicalOperator.And, movedCondition));
        } else {
          select.iw(movedCondition);
        }
      }

      return select;
    }

    public static SelectQuery WithSource(SelectQuery query, TableSource join) {
      SelectQuery result = SelectQuery.StartQualified(query.GetCatalog(), query.GetSchema(), query.GetName()).N(query.GetAlias()).E(join).G(query.GetParent()).H(query.GetNestedSource()).m(query.GetSource()).W(query.GetModifiers()).t(query.GetOrdering()).S();
      return result;
    }

    /// <summary>
    /// Returns {target, remainder} for an AND tree that reaches target by reference through AND
    /// nodes. Returns null when the condition is not an AND of predicates or target cannot be
    /// reached that way. Example: (A AND B) AND C with target B recurses into A AND B, gets {B, A},
    /// and returns {B, A AND C}.
    /// </summary>
    private PredicateNode[] SplitCondition(PredicateNode condition, object target) {
      if (condition is LogicalCondition) {
        LogicalCondition logical = (LogicalCondition) condition;
        if (logical.GetKind() != LogicalOperator.And)
          return null;

        Expression leftOperand = logical.GetLeft();
        if (!(leftOperand is PredicateNode))
          return null;
        PredicateNode left = (PredicateNode) leftOperand;

        Expression rightOperand = logical.GetRight();
        if (!(rightOperand is PredicateNode))
          return null;

        PredicateNode right = (PredicateNode) rightOperand;

        if (left == target) {
          PredicateNode[] parts = new PredicateNode[2];
          parts[0] = left;
          parts[1] = right;
          return parts;
        }

        if (right == target) {
          PredicateNode[] parts = new PredicateNode[2];
          parts[0] = right;
          parts[1] = left;
          return parts;
        }

        if (QueryPlanner.CompareNodes((Expression)left, target) == QueryPlanner.MatchKind.Contains) {
          PredicateNode[] parts = SplitCondition(left, target);
          if (parts == null) {
            return null;
          }

          parts[1] = new LogicalCondition(parts[1], LogicalOperator.And, right);
          return parts;
        }

        if (QueryPlanner.CompareNodes((Expression)right, target) == QueryPlanner.MatchKind.Contains) {
          PredicateNode[] parts = SplitCondition(right, target);
          if (parts == null) {
            return null;
          }

          parts[1] = new LogicalCondition(parts[1], LogicalOperator.And, left);
          return parts;
        }
      }

      return null;
    }
  }
}
