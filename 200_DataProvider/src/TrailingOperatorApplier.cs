/*
 * Replaces a FROM list of several tables with one chain joined by the joinKind given to the
 * constructor, with no join conditions. WHERE is read before the change and set again after it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
namespace DataProvider {
  internal class TrailingOperatorApplier : RewriteStage {

    public TrailingOperatorApplier(RewriteStage parent, RecordList2<Exception> errors, ColumnKind joinKind)
      : base(parent, errors) {
      this.joinKind = joinKind;
    }
    private ColumnKind joinKind;

    public override void Visit(ColumnSchemaRow node, ILookupProvider lookup) {
      if (!(node is SelectStatement)) {
        return;
      }
      if (node is CompoundSource) {
        Visit(((CompoundSource)node).GetLeft(), lookup);
        Visit(((CompoundSource)node).GetRight(), lookup);
      } else {

        DerivedTable table = (DerivedTable)node;
        SubtreeWalker walker = new SubtreeWalker(this, Errors, lookup);
        table.Accept(walker);

        if (!QueryShapeChecks.HasMultipleTables(table)) {
          return;
        }
        ItemList2<QualifiedName> tables = table.GetTables();
        Predicate where = node.GetWhere();
        QualifiedName chain = tables.GetAt((tables.GetCount() - 1));
        int i = (tables.GetCount() - 1);
        // The chain grows from the last table backwards. With tables a, b, c and a left join, c
        // becomes b LEFT JOIN c, which is wrapped as a nested join, giving a LEFT JOIN (b LEFT
        // JOIN c); kinds other than left, right and full are never wrapped.
        while ((i >= 1)) {
          QualifiedName previous = tables.GetAt((i - 1));
          bool isOuter = ((joinKind == ColumnKind.Left) || (joinKind == ColumnKind.Right) || (joinKind == ColumnKind.Full));
          if ((chain.HasCondition() && isOuter)) {
            chain = (QualifiedName.BeginNestedJoin(chain).BuildUnaliased());
          }
          chain = (ExpressionTreeUtil.AppendOperator(previous, chain, joinKind, false, false, null));
          i--;
        }
        ItemList2<QualifiedName> collapsed = new ItemList2<QualifiedName>();
        collapsed.Add(chain);
        table.SetTables(collapsed);
        table.SetWhere(where);
      }
    }
  }
}
