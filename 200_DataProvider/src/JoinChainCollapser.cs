/*
 * Turns a query whose FROM is a source plus only inner or cross joins into an explicit inner-join
 * chain, moving table-to-table column equalities from WHERE into the ON conditions. Visit collects
 * plain copies of the tables and their join conditions, SplitConditions sorts the WHERE
 * predicates, and FindJoinCondition with TakeConditionBetween picks and consumes one equality per
 * join. Equalities left unused stay in WHERE with the other predicates.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
namespace DataProvider {
  internal class JoinChainCollapser : RewriteStage {

    public JoinChainCollapser(RewriteStage parent, RecordList2<Exception> errors)
      : base(parent, errors) {
    }
    public override void Visit(ColumnSchemaRow node, ILookupProvider lookup) {
      if (node is CompoundSource) {
        Visit(((CompoundSource)node).GetLeft(), lookup);
        Visit(((CompoundSource)node).GetRight(), lookup);
      } else {
        DerivedTable table = (DerivedTable)node;
        if (table.GetSourceTable() == null) {
          return;
        }
        SubtreeWalker walker = new SubtreeWalker(this, Errors, lookup);
        table.Accept(walker);
        bool simple = true;
        ItemList2<Projection> joins = table.GetConditions();
        ItemList2<QualifiedName> tables = new ItemList2<QualifiedName>();
        QualifiedName source = table.GetSourceTable();
        // Tables are copied without their join condition or parent, so the chain built below holds
        // only the links added here.
        tables.Add((QualifiedName.BeginWithParts(source.GetCatalog(), source.GetSchema(), source.GetName()).WithAlias(source.GetAlias()).WithCondition(null).WithParent(null).WithSource(source.GetSource()).WithOptions(source.GetOptions()).WithOrdering(source.GetOrdering()).WithHint(source.GetHint()).Create()));
        ItemList2<Predicate> joinConditions = new ItemList2<Predicate>();
        // Any join that is not inner or cross, or whose table has a parent, stops the rewrite and
        // leaves the query unchanged.
        foreach (Projection join in joins) {
          if (((join.GetJoinKind() == ColumnKind.Inner) || (join.GetJoinKind() == ColumnKind.Cross)) && !join.GetTable().HasParent()) {
            QualifiedName joined = join.GetTable();
            tables.Add((QualifiedName.BeginWithParts(joined.GetCatalog(), joined.GetSchema(), joined.GetName()).WithAlias(joined.GetAlias()).WithCondition(null).WithParent(null).WithSource(joined.GetSource()).WithOptions(joined.GetOptions()).WithOrdering(joined.GetOrdering()).WithHint(joined.GetHint()).Create()));
            joinConditions.Add((join.GetCondition()));
          }
          else {
            simple = false;
            break;
          }
        }
        if (!simple) {
          return;
        }
        ItemList2<ComparePredicate> equalities = new ItemList2<ComparePredicate>();
        ItemList2<Predicate> others = new ItemList2<Predicate>();
        // An OR in WHERE is kept whole among the other predicates and goes back into WHERE.
        ExpressionTreeUtil.SplitConditions(node.GetWhere(), equalities, others);
        if ((tables.GetCount() < 2) || (equalities.GetCount() == 0)) {
          return;
        }
        QualifiedName chain = tables.GetAt(0);
        int i = 0;
        while ((i < (tables.GetCount() - 1))) {
          // joinConditions[i] is the ON condition of the join that added tables[i + 1]. For
          // example, with a cross joined to b and c and WHERE a.x = b.x AND c.y = a.y AND a.z > 1,
          // b gets ON a.x = b.x, c gets ON c.y = a.y, and WHERE keeps a.z > 1.
          Predicate condition = joinConditions.GetAt(i);
          Predicate pairCondition = FindJoinCondition(equalities, 0, i, (i + 1), tables);
          pairCondition = ((Predicate)(ExpressionTreeUtil.ConjoinPredicates(condition, pairCondition)));
          QualifiedName next = tables.GetAt((i + 1));
          chain = ExpressionTreeUtil.AppendOperator(chain, next, ColumnKind.Inner, false, false, pairCondition);
          i = (i + 1);
        }
        // Unused equalities are appended after the other predicates and everything is joined by
        // AND from left to right; with nothing left, WHERE becomes null.
        Predicate combined = null;
        foreach (ComparePredicate equality in equalities) {
          others.Add(equality);
        }
        foreach (Predicate other in others) {
          if ((combined == null)) {
            combined = other;
          }
          else {
            combined = new BinaryPredicate(combined, CompareOperator.And, other);
          }
        }
        node.SetSourceTable(chain);
        node.SetWhere(combined);
      }
    }
    /// <summary>
    /// Searches the earlier tables from index first to last in order, so the earliest table linked
    /// to the target supplies the condition.
    /// </summary>
    private ComparePredicate FindJoinCondition(ItemList2<ComparePredicate> equalities, int first, int last, int target, ItemList2<QualifiedName> tables) {
      QualifiedName targetTable = tables.GetAt(target);
      int j = first;
      while ((j <= last)) {
        ComparePredicate found = TakeConditionBetween(equalities, tables.GetAt(j), targetTable);
        if ((found != null)) {
          return found;
        }
        j = (j + 1);
      }
      return null;
    }
    /// <summary>
    /// Matches by alias in either direction and removes the first matching equality, so each one
    /// serves at most one join. The casts hold because SplitConditions only collects comparisons of
    /// two column expressions that name a table.
    /// </summary>
    private ComparePredicate TakeConditionBetween(ItemList2<ComparePredicate> equalities, QualifiedName left, QualifiedName right) {
      int found = -1;
      int i = 0;
      while ((i < equalities.GetCount())) {
        ColumnExpression leftColumn = ((ColumnExpression)(equalities.GetAt(i).GetLeft()));
        QualifiedName leftTable = leftColumn.GetTable();
        ColumnExpression rightColumn = ((ColumnExpression)(equalities.GetAt(i).GetRight()));
        QualifiedName rightTable = rightColumn.GetTable();
        if (((StringUtil.AreEqual(leftTable.GetAlias(), left.GetAlias()) && StringUtil.AreEqual(rightTable.GetAlias(), right.GetAlias())) 
                    || (StringUtil.AreEqual(leftTable.GetAlias(), right.GetAlias()) && StringUtil.AreEqual(rightTable.GetAlias(), left.GetAlias())))) {
          found = i;
          break;
        }
        i = (i + 1);
      }
      ComparePredicate result = null;
      if ((found != -1)) {
        result = equalities.GetAt(found);
        equalities.RemoveAt(found);
      }
      return result;
    }
  }
}
