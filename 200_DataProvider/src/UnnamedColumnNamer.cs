/*
 * Gives an alias to select-list columns that have none, when they are NamedColumn or FunctionCall
 * nodes. Each alias is "c" followed by a per-select count of renamed columns, so in SELECT x AS a,
 * f(y), g(z), f(y) becomes c1 and g(z) becomes c2. Compound queries are split into their sides,
 * and each select is walked with a SubtreeWalker first.
 */
using System;

namespace DataProvider
{
  internal sealed class UnnamedColumnNamer : RewriteStage
  {
    public UnnamedColumnNamer(RewriteStage previous, RecordList2<Exception> errors) : base(previous, errors)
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
          SubtreeWalker walker = new SubtreeWalker(this, Errors, lookup);
          query.Accept(walker);
          DerivedTable select = (DerivedTable)query;
          ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
          int num = 0;
          foreach (SqlNode column in select.GetColumns())
          {
            if (column.HasAlias())
            {
              columns.Add(column);
              continue;
            }
            if (column is NamedColumn)
            {
              num++;
              columns.Add(new NamedColumn(column.GetName(), string.Concat("c", num), ((NamedColumn)column).GetArguments(), true, ((NamedColumn)column).GetQualifier(), ((NamedColumn)column).GetOptions()));
              continue;
            }
            if (column is FunctionCall)
            {
              num++;
              columns.Add(new FunctionCall(column.GetName(), string.Concat("c", num), ((FunctionCall)column).GetArguments(), ((FunctionCall)column).GetQualifier()));
              continue;
            }
            columns.Add(column);
          }
          // A fresh list is built in the original order and set only when at least one column was
          // renamed. All other columns are copied as they are.
          if (num > 0) select.SetColumns(columns);
        }
      }
    }
  }
}
