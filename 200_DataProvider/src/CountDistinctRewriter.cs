/*
 * Replaces select-list columns of the form COUNT(DISTINCT(...)) with a single COUNT_DISTINCT call.
 * The new call takes the inner DISTINCT's arguments and keeps the COUNT's alias. Compound queries
 * are split into their sides, and each plain select is walked with a SubtreeWalker before its
 * columns are rewritten in place.
 */
using System;

namespace DataProvider
{
  internal sealed class CountDistinctRewriter : RewriteStage
  {
    public CountDistinctRewriter(RewriteStage previous, RecordList2<Exception> errors) : base(previous, errors)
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
          DerivedTable select = (DerivedTable)query;
          SubtreeWalker walker = new SubtreeWalker(this, Errors, lookup);
          select.Accept(walker);
          // The column loop is skipped when QueryShapeChecks.ListHasFunctionCall reports no
          // function call in the list.
          if (!QueryShapeChecks.ListHasFunctionCall(select.GetColumns())) return;
          int num = 0;
          while (num < select.GetColumns().GetCount())
          {
            SqlNode column = select.GetColumns().GetAt(num);
            if (column is FunctionCall && StringUtil.EqualsIgnoreCase("COUNT", column.GetName()))
            {
              FunctionCall count = (FunctionCall)column;
              // Only COUNT's first argument is examined, so a COUNT must carry at least one
              // argument. For example, COUNT(DISTINCT(a, b)) AS n becomes COUNT_DISTINCT(a, b) AS
              // n.
              Expression argument = count.GetArguments().GetAt(0);
              if (argument is FunctionCall)
              {
                FunctionCall distinct = (FunctionCall)argument;
                if (StringUtil.EqualsIgnoreCase("DISTINCT", distinct.GetName()))
                {
                  FunctionCall countDistinct = new FunctionCall("COUNT_DISTINCT", count.GetAlias(), distinct.GetArguments());
                  select.GetColumns().SetAt(num, countDistinct);
                }
              }
            }
            num = checked(num + 1);
          }
        }
      }
    }
  }
}
