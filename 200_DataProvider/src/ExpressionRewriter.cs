/*
 * Flattens concat chains in each select-list column into CONCAT calls, using one ConcatFlattener.
 * Compound queries are split into their sides, and unlike the sibling stages, no SubtreeWalker
 * runs here. Only columns the matcher actually changed are written back.
 */
using System;

namespace DataProvider
{
  internal sealed class ExpressionRewriter : RewriteStage
  {
    private readonly ConcatFlattener concatFlattener = new ConcatFlattener();

    public ExpressionRewriter(RewriteStage previous, RecordList2<Exception> errors) : base(previous, errors)
    {
    }

    public override void Visit(ColumnSchemaRow query, ILookupProvider lookup)
    {
      checked
      {
        if (!(query is SelectStatement)) return;
        if (query is CompoundSource)
        {
          Visit(((CompoundSource)query).GetLeft(), lookup);
          Visit(((CompoundSource)query).GetRight(), lookup);
        }
        else
        {
          ItemList2<SqlNode> columns = query.GetColumns();
          int num = 0;
          while (num < columns.GetCount())
          {
            SqlNode column = query.GetColumns().GetAt(num);
            SqlNode rewritten = (SqlNode)ExpressionTreeUtil.RewriteWithMatcher(column, null, concatFlattener);
            if (column != rewritten) columns.SetAt(num, rewritten);
            num = checked(num + 1);
          }
          // The same list, updated in place, is passed back through SetColumns.
          query.SetColumns(columns);
        }
      }
    }
  }
}
