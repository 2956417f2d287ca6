/*
 * Removes the ORDER BY of a plain select when every item in it is a constant. An item counts as
 * constant when it is a ConstantWrapper or a column whose alias names a constant column of the
 * select list. Compound queries are split into their sides, and each select is walked with a
 * SubtreeWalker first.
 */
using System;

namespace DataProvider
{
  internal class JoinConditionRewriter2 : RewriteStage
  {
    public JoinConditionRewriter2(RewriteStage previous, RecordList2<Exception> errors) : base(previous, errors)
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
          ItemList2<Expression> orderBy = select.GetOrderBy();
          if (orderBy == null || orderBy.GetCount() == 0) return;
          int num = 0;
          while (num < orderBy.GetCount())
          {
            Expression item = orderBy.GetAt(num);
            // Any non-constant item returns at once and keeps the whole ORDER BY. For example,
            // ordering by a constant and by k, where the select list has a constant aliased k, is
            // cleared; adding a plain column keeps it.
            if (item is ConstantWrapper || (item is ColumnExpression && IsConstantColumn((ColumnExpression)item, select)))
            {
              num = checked(num + 1);
              continue;
            }
            return;
          }
          select.SetOrderBy(new ItemList2<Expression>(), false);
        }
      }
    }

    /// <summary>
    /// Matches the ORDER BY column's alias case-insensitively against the select-list aliases. If
    /// no constant matches, it looks recursively into the query the source table takes its rows
    /// from.
    /// </summary>
    private bool IsConstantColumn(ColumnExpression column, SelectStatement select)
    {
      ItemList2<SqlNode> columns = select.GetColumns();
      bool result;
      for (int i = 0; i < columns.GetCount(); i = checked(i + 1))
      {
        SqlNode node = columns.GetAt(i);
        if (StringUtil.EqualsIgnoreCase(column.GetAlias(), node.GetAlias()) && node is ConstantWrapper)
        {
          return true;
        }
      }
      QualifiedName source = select.GetSourceTable();
      if (source.HasSource())
      {
        result = IsConstantColumn(column, source.GetSource());
      }
      else
      {
        result = false;
      }
      return result;
    }
  }
}
