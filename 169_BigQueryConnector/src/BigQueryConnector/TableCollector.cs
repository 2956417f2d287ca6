/*
 * Collects table references from a query model into a caller-supplied list while visiting columns,
 * clauses and range entries. Each element is checked against columnRules with a ColumnRule kind:
 * when Pq is true the result of PC is added, and when PY is true the nested part is walked. Nested
 * subqueries and expressions use a fresh collector whose list is passed to tableReferences.A,
 * whereas clause queries reuse this collector. MergeRanges rewrites only references already
 * collected.
 */
using System;

namespace BigQueryConnector {
  /**
   * Helper class to collect the tables referenced by an SQL expression.
   */
  internal sealed class TableCollector : ModelVisitor {
    /// <summary>
    /// Shared output list; nested collectors write to their own list instead.
    /// </summary>
    private readonly ExpressionList<DatasetReference> tableReferences;
    private readonly ColumnRules columnRules;

    public TableCollector(ExpressionList<DatasetReference> tableReferences,
        ColumnRules columnRules) {
      this.tableReferences = tableReferences;
      this.columnRules = columnRules;
    }

    /// <summary>
    /// Exactly one branch runs, chosen by J(), then h(), else a plain column; the join and source
    /// checks always follow.
    /// </summary>
    public void VisitColumn(DatasetReference element) {
      if (element.J()) {
        if (columnRules.Pq(element, ColumnRule.Subquery)) {
          tableReferences.Add(columnRules.PC(element, ColumnRule.Subquery));
        }
        if (columnRules.PY(element, ColumnRule.Subquery)) {
          QueryNode resultRow = element.m();
          ExpressionList<DatasetReference> nestedReferences =
            new ExpressionList<DatasetReference>();
          // A fresh list keeps the nested references apart until the walk succeeds, so a failing
          // walk leaves tableReferences untouched.
          TableCollector subTableReferencesCollector =
            new TableCollector(nestedReferences, columnRules);
          try {
            // Collect table referenced by nested query:
            resultRow.nj(subTableReferencesCollector);
          }
          catch (Exception e) {
            throw new BigQueryException("TableCollector", StringUtils.sA(e));
          }
          tableReferences.A(nestedReferences);
        }
      } else if (element.h()) {
        if (columnRules.Pq(element, ColumnRule.Expression)) {
          tableReferences.Add(columnRules.PC(element, ColumnRule.Expression));
        }
        if (columnRules.PY(element, ColumnRule.Expression)) {
          DatasetReference complexExpression = element.U();
          ExpressionList<DatasetReference> nestedReferences =
            new ExpressionList<DatasetReference>();
          TableCollector subTableReferencesCollector =
            new TableCollector(nestedReferences, columnRules);
          try {
            // Collect table referenced by nested query:
            complexExpression.nj(subTableReferencesCollector);
          }
          catch (Exception e) {
            throw new BigQueryException("TableCollector", StringUtils.sA(e));
          }
          tableReferences.A(nestedReferences);
        }
      } else {
        // GS() picks between the Column and Aliased rules, so at most one of these two adds.
        if (!element.GS() && columnRules.Pq(element, ColumnRule.Column)) {
          tableReferences.Add(columnRules.PC(element, ColumnRule.Column));
        }
        if (element.GS() && columnRules.Pq(element, ColumnRule.Aliased)) {
          tableReferences.Add(columnRules.PC(element, ColumnRule.Aliased));
        }
        for (ChainNode node = element.f(); node != null; node = node.p()) {
          DatasetReference valueExpression = node.Q();
          if (columnRules.Pq(valueExpression, ColumnRule.Column)) {
            tableReferences.Add(columnRules.PC(valueExpression, ColumnRule.Column));
          }
        }
      }

      // Joined elements go through VisitColumn again, so a chain of joins is followed recursively.
      if (element.Gv()) {
        JoinDescriptor join = element.L();
        DatasetReference joined = join.b();
        VisitColumn(joined);
      }

      // A source is checked only when it is non-null and bJ is false for its L() value.
      Identity source = element.W();
      if (source != null && !StringUtils.bJ(source.L())) {
        DatasetReference tableColumnSource = DatasetReference.f(source.L());
        if (columnRules.Pq(tableColumnSource, ColumnRule.Source)) {
          tableReferences.Add(columnRules.PC(tableColumnSource, ColumnRule.Source));
        }
      }
    }

    public void VisitConstraint(CommandSource element) {
    }

    public void VisitComment(ColumnExpr element) {
    }

    /// <summary>
    /// Only CreateTableClause and QualifiedComparison carry a query; their references land straight
    /// in tableReferences.
    /// </summary>
    public void VisitClause(Condition element) {
      QueryNode query;
      if (element is CreateTableClause) {
        query = ((CreateTableClause)element).X();
      } else if (element is QualifiedComparison) {
        query = ((QualifiedComparison)element).r();
      } else {
        return;
      }
      if (!columnRules.PY(DatasetReference.X(query).G(), ColumnRule.Subquery)) {
        return;
      }
      try {
        query.nj(this);
      }
      catch (Exception e) {
        throw new BigQueryException("TableCollector", StringUtils.sA(e));
      }
    }

    public void MergeRanges(RangeEntry element) {
      string name = element.y();
      int count = tableReferences.t();
      // Going backwards keeps unvisited indices stable, and replacements appended at the end are
      // never revisited: with count 3 and i = 1, the old entry 2 shifts to 1 and the replacement
      // sits at 2.
      for (int i = count - 1; i >= 0; --i) {
        DatasetReference tableReference = tableReferences.D(i);
        if (StringUtils.BY(tableReference.v(), name)) {
          tableReferences.RemoveAt(i);
          tableReferences.Add(DatasetReference.W(tableReference.v()).A(element.X())
              .h(tableReference.y()).U());
        }
      }
    }
  }
}
