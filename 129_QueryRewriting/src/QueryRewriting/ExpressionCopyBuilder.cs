/*
 * Collects an expression, an optional alias and a table through chained With calls, then Build
 * produces a copy of the expression's node type carrying them. Build tests the expression's type
 * in a fixed order, and the first match decides. The table is used only for AllColumnsRef and
 * ColumnReference, and unrecognised types come back unchanged.
 */
namespace QueryRewriting
{
	/// <summary>
	/// Builds a copy of an expression with a new alias or source table.
	/// </summary>
	internal sealed class ExpressionCopyBuilder
	{
		private string alias = null;
		/// <summary>
		/// Passed to the copied node together with the alias; WithAlias sets it to true, while
		/// WithAliasAndFlag lets the caller choose.
		/// </summary>
		private bool aliasFlag = false;
		private Expression expression = null;
		private SqlTable table = null;

		public ExpressionCopyBuilder WithAlias(string alias)
		{
			this.alias = alias;
			this.aliasFlag = true;
			return this;
		}

		public ExpressionCopyBuilder WithAliasAndFlag(string alias, bool flag)
		{
			this.alias = alias;
			this.aliasFlag = flag;
			return this;
		}

		public ExpressionCopyBuilder WithExpression(Expression expression)
		{
			this.expression = expression;
			return this;
		}

		public ExpressionCopyBuilder WithTableSource(SqlTable table)
		{
			this.table = table;
			return this;
		}

		public Expression Build()
		{
			Expression retVal;
			if (expression is NamedDerivedTable)
			{
				NamedDerivedTable derived = (NamedDerivedTable)expression;
				// Same three-way rule as the Call and Aliased branches below: a given alias yields
				// a copy with that alias and flag, no alias with IsNullable() false returns the
				// original object, and otherwise a copy without an alias is built.
				if (alias != null)
				{
					retVal = new NamedDerivedTable(derived.GetName(), alias, derived.GetArguments(), aliasFlag, derived.GetModifiers(), derived.GetOverClause());
				}
				else if (!derived.IsNullable())
				{
					retVal = expression;
				}
				else
				{
					retVal = new NamedDerivedTable(derived.GetName(), derived.GetArguments(), derived.GetModifiers(), derived.GetOverClause());
				}
			}
			else if (expression is Call)
			{
				Call call = (Call)expression;
				if (alias != null)
				{
					retVal = new Call(call.GetName(), alias, call.GetArguments(), aliasFlag, call.GetModifiers());
				}
				else if (!call.IsNullable())
				{
					retVal = expression;
				}
				else
				{
					retVal = new Call(call.GetName(), call.GetArguments(), call.GetModifiers());
				}
			}
			else if (expression is Aliased)
			{
				Aliased aliased = (Aliased)expression;
				if (alias != null)
				{
					retVal = new Aliased(alias, (Join)aliased.GetChild(), aliasFlag);
				}
				else if (!aliased.IsNullable())
				{
					retVal = expression;
				}
				else
				{
					retVal = new Aliased(aliased.GetName(), (Join)aliased.GetChild(), false);
				}
			}
			else if (expression is AllColumnsRef)
			{
				retVal = new AllColumnsRef(table != null ? table : ((AllColumnsRef)expression).GetTable());
			}
			else if (expression is ColumnReference)
			{
				ColumnReference column = (ColumnReference)expression;
				if (alias != null)
				{
					// A null table keeps the column's own table.
					retVal = new ColumnReference(table != null ? table : column.GetTable(), column.GetName(), alias, (Expression)null, aliasFlag);
				}
				else
				{
					retVal = new ColumnReference(table != null ? table : column.GetTable(), column.GetName());
				}
			}
			else if (expression is NamedItem)
			{
				// The alias becomes the item's name even when it was never set, and the child is
				// cast to Literal.
				retVal = new NamedItem(alias, (Literal)((NamedItem)expression).GetChild());
			}
			else
			{
				retVal = expression;
			}
			return retVal;
		}
	}
}
