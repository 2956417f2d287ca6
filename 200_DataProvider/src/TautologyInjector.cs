/*
 * Replaces DISTINCT with a limit of one row when a query with a source table selects a single
 * ConstantWrapper column. Compound sources are handled side by side, each subtree being walked
 * first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;

namespace DataProvider {
  internal sealed class TautologyInjector : RewriteStage {

    public TautologyInjector(RewriteStage parent, RecordList2<Exception> errors)
      : base(parent, errors) {
    }

    private static readonly ValueExpression LimitOne = new ValueExpression(new SqlValue(LiteralKind.Number, "1"));

    public override void Visit(ColumnSchemaRow node, ILookupProvider lookup) {
      if (node is CompoundSource) {
        Visit(((CompoundSource)node).GetLeft(), lookup);
        Visit(((CompoundSource)node).GetRight(), lookup);
      } else {
        SubtreeWalker walker = new SubtreeWalker(this, Errors, lookup);
        node.Accept(walker);

        DerivedTable table = (DerivedTable)node;
        if (table.GetSourceTable() == null) {
          return;
        }
        // Any limit already set is replaced by LimitOne.
        if (table.IsDistinct() && table.GetColumns().GetCount() == 1 && table.GetColumns().GetAt(0) is ConstantWrapper) {
          table.SetDistinct(false);
          table.SetLimit(LimitOne);
        }
      }
    }
  }
}
