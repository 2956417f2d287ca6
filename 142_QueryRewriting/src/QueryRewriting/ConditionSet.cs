/*
 * Holds one column's conditions in disjunctive normal form: the set is an OR of Clause items, and
 * each Clause is an AND of Comparison items, which is how RenderCondition builds it. Disjunction
 * appends both sets' clauses, and Conjunction distributes AND over both sets' clauses. Simplify
 * and FilterByScope rewrite each clause through Clause.Restrict with a Scope, plus Clause.Reduce
 * against Table when the scope is Full. Following the comment in Conjunction, a null result means
 * no usable restriction (TRUE), while an empty set can still be returned. RenderCondition turns
 * the set into query text through the QueryBuilder instance.
 */
using System;

namespace QueryRewriting
{
  class ConditionSet : ItemList<Clause> {
    /// <summary>
    /// Column that IsSelfComparison checks against and that Reduce receives; its source column is
    /// also the left side of every comparison RenderCondition builds.
    /// </summary>
    public Column Table;

    /// <summary>
    /// Creates a set with no clauses; only this class's methods use it, to start a result before
    /// any clause is added.
    /// </summary>
    private ConditionSet(Column tbl) {
      Table= tbl;
    }

    public ConditionSet(Column tbl, Clause crit) {
      Table= tbl;
      Add(crit);
    }

    public Column GetTable() {
      Column result= Table;
      return result;
    }

    /// <summary>
    /// True only when pred is on Table itself and uses one of the five equality or ordering
    /// operators; any other operator, or any other column, gives false.
    /// </summary>
    private bool IsSelfComparison(Comparison pred) {
      bool result;
      if (Table.Equals(pred.GetColumn())==false) result= false;
      else {
        switch (pred.GetOperator()) {
          case ExecutionMode.Equal:
          case ExecutionMode.LessThan:
          case ExecutionMode.LessOrEqual:
          case ExecutionMode.GreaterThan:
          case ExecutionMode.GreaterOrEqual: {
            result= true;
            break;
          }
          default: {
            result= false;
            break;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Restricts each clause in turn and, for Scope.Full, reduces it as well. A clause that
    /// Restrict rejects makes the whole result null and stops the scan. A clause that Reduce turns
    /// to null is skipped; if the result holds no clause yet, it goes back to null. A clause
    /// reduced to size 0 still creates the result set but is not added to it. A set with no clauses
    /// gives null.
    /// </summary>
    private ConditionSet Simplify(Scope defaultDefaultFlags, EvaluationContext evalDc, ConnectionContext cc) {
      ConditionSet result= null;
      {
        ItemEnumerator<Clause> clauses= Iterate();
        while (clauses.MoveNext()) {
          Clause crit= clauses.Current;
          Clause restricted= crit.Restrict(defaultDefaultFlags);
          if (restricted==null) {
            result= null;
            break;
          }
          if (defaultDefaultFlags==Scope.Full) {
            restricted= restricted.Reduce(GetTable(), evalDc, cc);
          }
          if (restricted!=null) {
            if (result==null) {
              result= new ConditionSet(GetTable());
            }
            if (restricted.Size()>0) {
              result.Add(restricted);
            }
          }
          if (restricted==null&&result!=null&&result.Size()==0) {
            result= null;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Builds the OR of both sets by appending this set's restricted clauses and then other's into
    /// a new set on this set's table. Any clause that fails to restrict makes the result null at
    /// once, and no clause is reduced here. For example, {a, b} OR {c} gives {a, b, c}.
    /// </summary>
    public ConditionSet Disjunction(ConditionSet other, Scope defaultDefaultFlags, EvaluationContext evalDc, ConnectionContext cc) {
      ConditionSet result;
      if (other==null) {
        result= null;
      }
      else {
        ConditionSet crs= null;
        {
          ItemEnumerator<Clause> clauses= Iterate();
          while (clauses.MoveNext()) {
            Clause clause= clauses.Current;
            Clause restricted= clause.Restrict(defaultDefaultFlags);
            if (restricted==null) {
              return null;
            }
            if (crs==null) {
              crs= new ConditionSet(GetTable(), restricted);
            }
            else {
              crs.Add(restricted);
            }
          }
          {
            ItemEnumerator<Clause> otherClauses= other.Iterate();
            while (otherClauses.MoveNext()) {
              Clause otherClause= otherClauses.Current;
              Clause restricted= otherClause.Restrict(defaultDefaultFlags);
              if (restricted==null) {
                return null;
              }
              if (crs==null) {
                crs= new ConditionSet(GetTable(), restricted);
              }
              else {
                crs.Add(restricted);
              }
            }
          }
          // Reached only when the other set is non-null; if both sets had no clauses, the result
          // is an empty set.
          if (crs==null) {
            crs= new ConditionSet(GetTable());
          }
          Assert.IsTrue(crs!=null, "wrong disjunction");
          result= crs;
        }
      }
      return result;
    }

    /// <summary>
    /// ANDs two OR-sets by pairing each clause here with each clause of otherDisjunction and
    /// merging each pair's comparisons into one clause. For {a, b} AND {c, d} the pairs give the
    /// clauses ac, ad, bc and bd, in that order. Both sides are restricted anew for every pair, so
    /// each right clause is restricted once per left clause. A null otherDisjunction falls back to
    /// Simplify on this set alone.
    /// </summary>
    public ConditionSet Conjunction(ConditionSet otherDisjunction, Scope defaultDefaultFlags, EvaluationContext evalDc, ConnectionContext cc) {
      ConditionSet result;
      if (otherDisjunction==null) {
        result= Simplify(defaultDefaultFlags, evalDc, cc);
      }
      else {
        ConditionSet combined= null;
        {
          ItemEnumerator<Clause> clauses= Iterate();
          while (clauses.MoveNext()) {
            Clause left= clauses.Current;
            {
              ItemEnumerator<Clause> otherClauses= otherDisjunction.Iterate();
              while (otherClauses.MoveNext()) {
                Clause right= otherClauses.Current;
                Clause leftRestricted= left.Restrict(defaultDefaultFlags);
                Clause rightRestricted= right.Restrict(defaultDefaultFlags);
                Clause merged;
                // A side that fails to restrict is treated as TRUE inside the AND, so the other
                // side stands alone. If both fail, the pair is TRUE and the whole result is null.
                if (leftRestricted==null) {
                  if (rightRestricted==null) {
                    return null;
                  }
                  merged= rightRestricted;
                }
                else {
                  if (rightRestricted==null) {
                    merged= leftRestricted;
                  }
                  else {
                    // The right side's comparisons are added onto the clause that Restrict
                    // returned for the left side, so merged is that same object, not a new clause.
                    merged= leftRestricted;
                    {
                      ItemEnumerator<Comparison> comparisons= rightRestricted.Iterate();
                      while (comparisons.MoveNext()) {
                        Comparison comparison= comparisons.Current;
                        merged.Add(comparison);
                      }
                    }
                  }
                }
                // As in Simplify, a pair that Reduce turns to null is dropped and a size-0 clause
                // is not added; if no clause has been kept yet, the combined set goes back to
                // null.
                if (merged!=null) {
                  if (defaultDefaultFlags==Scope.Full) {
                    merged= merged.Reduce(GetTable(), evalDc, cc);
                  }
                  if (merged!=null) {
                    if (combined==null) {
                      combined= new ConditionSet(GetTable());
                    }
                    if (merged.Size()>0) {
                      combined.Add(merged);
                    }
                  }
                }
                if (merged==null&&combined!=null&&combined.Size()==0) {
                  combined= null;
                }
              }
            }
          }
        }
        result= combined;
      }
      return result;
    }

    /// <summary>
    /// Uses Column.Compare, whereas IsSelfComparison uses Equals.
    /// </summary>
    public bool SameTable(ConditionSet other) {
      bool result= Table.Compare(other.Table)==0;
      return result;
    }

    /// <summary>
    /// Removes from each clause the comparisons that IsSelfComparison matches, then restricts what
    /// is left. The whole result is null if a clause ends up with no comparisons (all dropped, or
    /// empty to begin with), if Restrict rejects one, or if the set has no clauses. For example, a
    /// clause whose only comparison is an equality on Table leaves nothing behind and nulls the
    /// result.
    /// </summary>
    public ConditionSet FilterByScope(Scope defaultDefaultFlags) {
      ConditionSet result= null;
      {
        ItemEnumerator<Clause> clauses= Iterate();
        while (clauses.MoveNext()) {
          Clause left= clauses.Current;
          Clause reduced= null;
          {
            ItemEnumerator<Comparison> comparisons= left.Iterate();
            while (comparisons.MoveNext()) {
              Comparison comparison= comparisons.Current;
              if (IsSelfComparison(comparison)) {
                continue;
              }
              if (reduced==null) {
                reduced= new Clause();
              }
              reduced.Add(comparison);
            }
          }
          if (reduced==null) {
            result= null;
            break;
          }
          Clause crit= reduced.Restrict(defaultDefaultFlags);
          if (crit==null) {
            result= null;
            break;
          }
          if (result==null) {
            result= new ConditionSet(GetTable(), crit);
          }
          else {
            result.Add(crit);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Builds a left-nested expression with Table's column on the left of each comparison.
    /// Comparisons within a clause are joined with AND and clauses with OR, so clauses x, y, z give
    /// ((x OR y) OR z). A comparison with a null value ends the build with a null result, and so
    /// does an empty set or an empty first clause.
    /// </summary>
    public string RenderCondition() {
      Condition columnCondition= GetTable().GetColumn().ToCondition();
      ConditionExpression current= null;
      ConditionExpression combined= null;
      {
        ItemEnumerator<Clause> clauses= Iterate();
        while (clauses.MoveNext()) {
          Clause clause= clauses.Current;
          ConditionExpression clauseCondition= null;
          {
            ItemEnumerator<Comparison> comparisons= clause.Iterate();
            while (comparisons.MoveNext()) {
              Comparison comparison= comparisons.Current;
              Condition value= comparison.GetValue();
              if (value==null) {
                current= null;
                break;
              }
              current= new ComparisonCondition(columnCondition, comparison.GetOperator(), value);
              if (clauseCondition==null) {
                clauseCondition= current;
              }
              else {
                current= new CompoundCondition(clauseCondition, LogicalOperator.And, current);
                clauseCondition= current;
              }
            }
          }
          // A null here comes from a null comparison value or from an empty first clause, and it
          // abandons the whole rendering.
          if (current==null) {
            break;
          }
          if (combined==null) {
            combined= current;
          }
          else {
            current= new CompoundCondition(combined, LogicalOperator.Or, current);
            combined= current;
          }
        }
      }
      string result= current==null ? null : QueryBuilder.GetInstance().Render(current);
      return result;
    }

    /// <summary>
    /// True when no clause holds any comparison, including when the set has no clauses at all.
    /// </summary>
    public bool IsEmpty() {
      {
        ItemEnumerator<Clause> clauses= Iterate();
        while (clauses.MoveNext()) {
          Clause clause= clauses.Current;
          if (clause.Size()>0) {
            return false;
          }
        }
      }
      return true;
    }
  }
}
