/*
 * Gives a select with no FROM clause a placeholder source table named by DummyTableName, after
 * clearing its annotations and GROUP BY. Compound selects are handled by visiting both sides, and
 * each node's subtree is walked with a SubtreeWalker before the node itself is changed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
namespace DataProvider {
  internal sealed class EmptyClauseFiller : RewriteStage {

    public EmptyClauseFiller(RewriteStage parent, RecordList2<Exception> errors)
      : base(parent, errors) {
    }
    private static readonly string DummyTableName = "#DUMMY";

    public override void Visit(ColumnSchemaRow node, ILookupProvider lookup) {
      if (!(node is SelectStatement)) {
        return;
      }
      if (node is CompoundSource) {
        Visit(((CompoundSource)node).GetLeft(), lookup);
        Visit(((CompoundSource)node).GetRight(), lookup);
      } else {
        SubtreeWalker walker = new SubtreeWalker(this, Errors, lookup);
        node.Accept(walker);

        DerivedTable table = (DerivedTable)node;
        // A select that already has a source table is left unchanged.
        if (table.GetSourceTable() != null) {
          return;
        }
        if (table.GetAnnotations() != null && table.GetAnnotations().GetCount() > 0) {
          table.SetAnnotations(new ItemList2<AliasedExpression>());
        }
        if (table.GetGroupBy() != null && table.GetGroupBy().GetCount() > 0) {
          table.SetGroupBy(new ItemList2<Expression>(), false);
        }
        table.SetSourceTable(QualifiedName.Begin(DummyTableName).Create());
      }
    }
  }
}
