using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;

namespace DataProvider {
  /// <summary>
  /// Rewrites a FULL OUTER JOIN as a LEFT JOIN chain UNION a RIGHT JOIN chain. The union is placed
  /// in a derived table and the outer query selects * from it.
  /// </summary>
  internal sealed class SubqueryAliasWrapper : RewriteStage {

    public SubqueryAliasWrapper(RewriteStage parent, RecordList2<Exception> errors)
      : base(parent, errors)
    {      
    }

    /// <summary>
    /// The counter gives every derived table created by this instance its own alias: q0, q1 and so
    /// on.
    /// </summary>
    int aliasCounter = 0;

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

        // Only acts when the first join on the source table is a full join. Joins further down the
        // chain are not checked.
        if (!table.GetSourceTable().HasCondition() || table.GetSourceTable().GetCondition().GetJoinKind() != ColumnKind.Full) {
          return;
        }
        ItemList2<Projection> joins = table.GetConditions();
        // Full joins in the list are rebuilt as left in one chain and right in the other; other
        // joins keep their kind. Each join keeps its table and condition.
        QualifiedName leftChain = BuildJoinChain(table.GetSourceTable(), joins, ColumnKind.Left);
        QualifiedName rightChain = BuildJoinChain(table.GetSourceTable(), joins, ColumnKind.Right);

        // Both branches copy the columns, filters and grouping of the original query. The outer
        // query then keeps only the wildcard over the union, plus the order, limit and offset.
        CompoundSource union = new CompoundSource(CreateBranch(leftChain, table), node.GetDialect());
        union.SetTableRef(TableReference.Union);
        union.SetRight(CreateBranch(rightChain, table));

        QualifiedName derived = (QualifiedName.BeginNestedQuery(union).WithAlias($"q{this.aliasCounter++}").Build());
        string alias = derived.GetAlias();
        WildcardSource wildcard = new WildcardSource(QualifiedName.Begin(alias).Create());
        ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
        columns.Add(wildcard);
        table.SetColumns(columns);
        table.SetSourceTable(derived);
        // Filters and grouping are already applied inside each branch. They are cleared here so
        // they are not applied a second time. Order, limit and offset stay on the outer query.
        table.SetHaving(null);
        table.SetGroupBy(new ItemList2<Expression>(), false);
        table.SetWhere(null);
      }
    }
    private QualifiedName BuildJoinChain(QualifiedName source, ItemList2<Projection> joins, ColumnKind kind) {
      QualifiedName chain = (QualifiedName.Begin(source.GetName()).WithParts(source.GetParts()).WithAlias(source.GetAlias()).WithCondition(null).WithParent(source.GetParent()).WithSource(source.GetSource()).WithOptions(source.GetOptions()).WithOrdering(source.GetOrdering()).WithHint(source.GetHint()).Create());
      foreach (Projection join in joins) {
        chain = ExpressionTreeUtil.AppendOperator(chain, join.GetTable(),
          join.GetJoinKind() == ColumnKind.Full ? kind : join.GetJoinKind(),
          join.IsNatural(), join.IsOuter(), join.GetCondition());
      }
      return chain;
    }

    private DerivedTable CreateBranch(QualifiedName source, DerivedTable template) {
      // The branch does not get its own dialect. The dialect is set only on the union.
      DerivedTable branch = new DerivedTable((SqlDialect)null);
      branch.SetColumns(template.GetColumns());
      branch.SetSourceTable(source);
      branch.SetHaving(template.GetHaving());
      branch.SetGroupBy(template.GetGroupBy(), template.GetGroupByFlag());
      branch.SetWhere(template.GetWhere());
      branch.SetLimit(null);
      branch.SetOffset((Expression)null);
      branch.SetAnnotations(new ItemList2<AliasedExpression>());
      return branch;
    }
  }
}
