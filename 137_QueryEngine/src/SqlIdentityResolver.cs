/*
 * Finds T-SQL identity variables: a column expression whose value is a text constant starting with
 * "@@" (such as @@IDENTITY) is returned as that text, and anything else yields null.
 */
namespace QueryEngine
{
  using System;


  sealed internal class SqlIdentityResolver : EmptyDialect
  {
    public override string GetIdentityVariable(Expr expression)
    {
      ColumnExpr column;
      if (expression is ColumnExpr)
      {
        column = (ColumnExpr)expression;
        if (column.GetValue() is BoolConstant)
        {
          BoolConstant constant = (BoolConstant)column.GetValue();
          if (constant.IsText() && constant.GetText().StartsWith("@@"))
          {
            return constant.GetText();
          }
        }
      }

      return null;
    }

    public static SqlIdentityResolver Instance = new SqlIdentityResolver();
  }
}
