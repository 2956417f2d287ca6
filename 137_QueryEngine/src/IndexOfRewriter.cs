/*
 * Rewrites query expressions for a target without INDEXOF. Column references are remapped through
 * DatabaseMetaDataBase.Wu with the stored offset, and INDEXOF calls become INSTR(...) - 1. Each
 * override handles its own case and passes everything else to the SchemaRenamingRewriter base.
 */
namespace QueryEngine
{
  internal class IndexOfRewriter : SchemaRenamingRewriter
	{
		private int _offset = -1;
    public IndexOfRewriter(DatabaseMetaDataBase metadata, int offset, bool legacyMode, bool preparedStatementMode)
      : base(metadata, legacyMode, preparedStatementMode)
		{
			_offset = offset;
    }

		protected override Expression Rewrite(Expression expression)
    {
			// A new ColumnExpression is built only when Wu returns a different TableInfo object;
			// otherwise the original expression goes on to the base rewrite.
			if (expression is ColumnExpression && expression.fv() != null)
			{
				TableInfo column = DatabaseMetaDataBase.Wu(expression.fv(), _offset);
				if (!ReferenceEquals(column, expression.fv()))
				{
					if (expression is ProjectionClause)
					{
						expression = new ProjectionClause(column);
					}
					else if (expression.ma())
					{
						expression = new ColumnExpression(column, expression.e(), expression.n(), expression.fG());
					}
					else
					{
						expression = new ColumnExpression(column, expression.e(), expression.fG());
					}
				}
			}
			else if (expression is AggregateTerm)
      {
				#region function expression
				AggregateTerm func = (AggregateTerm)expression;
        if (StringUtil.Ay(func.e(), "INDEXOF"))
        {
					AggregateTerm translatedFunc = new AggregateTerm("INSTR", func.n(), func.V(), func.ma(), func.A());
          // Subtracting 1 turns INSTR's 1-based position into a 0-based index, so INSTR 3 gives 2.
          // The result is returned at once, so the arguments skip the base rewrite.
          return new AliasExpr(new BinaryExpr(BinaryOperator.Subtract, translatedFunc, new BoolConstant(DataKind.Number, "1")));
        }
				#endregion
			}
			expression = base.Rewrite(expression);
			return expression;
    }

		/// <summary>
		/// The column is remapped before the base renaming runs, and the base receives whichever
		/// object Wu returned.
		/// </summary>
		protected override TableInfo Rewrite(TableInfo column)
    {
      TableInfo translatedColumn = DatabaseMetaDataBase.Wu(column, _offset);
			TableInfo result;

			if (!ReferenceEquals(translatedColumn, column))
      {
        result = base.Rewrite(translatedColumn);
      }
      else
      {
				result = base.Rewrite(column);
      }
      return result;
    }

		protected override Expr Rewrite(Expr function)
    {
      if (function is AggregateTerm)
      {
				#region function expression
				AggregateTerm func = (AggregateTerm)function;
        if (StringUtil.Ay(func.e(), "INDEXOF"))
        {
					// INDEXOF -> INSTR
					AggregateTerm translatedFunc = new AggregateTerm("INSTR", func.n(), func.V(), func.ma(), func.A());
          // Same translation as in the Expression override, but without the AliasExpr wrapper.
          return new BinaryExpr(BinaryOperator.Subtract, translatedFunc, new BoolConstant(DataKind.Number, "1"));
        }
				#endregion
      }
			return base.Rewrite(function);
		}
  }
}
