/*
 * Holds one ORDER BY or GROUP BY item: the expression, its scope, and the descending and
 * nulls-first flags, all fixed at construction.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;
namespace QueryEngine
{
	internal class OrderItem : IValueSource
	{
		#region fields

		private readonly	ExpressionBase	expression;

		private readonly	Scope	scope;

		private readonly	bool	descending;
		private readonly	bool	nullsFirst;
		#endregion

		#region public methods

		public OrderItem(ExpressionBase expressionValue, Scope scopeValue, bool descendingValue, bool nullsFirstValue)
		{
			expression = expressionValue;

			scope = scopeValue;

			descending = descendingValue;

			nullsFirst = nullsFirstValue;
		}

		// If this column name is in ORDER BY/GROUP BY clause as "ORDER BY 1", return the column name.
		public string	GetSourceText()
		{
			// Only plain columns and column references yield text; a column reference's token is
			// formatted with an empty-string default, and any other expression gives null.
			if(expression is ColumnBase)
				return ((ColumnBase)expression).GetAlias();
			else if(expression is ColumnRef)
				return ((ColumnRef)expression).GetToken().FormatDefault("");
			else
				return null;
		}

		public Scope	GetScope()
		{
			return scope;
		}

		public ExpressionBase	GetSource()
		{
			return expression;
		}

		public bool	IsDescending()
		{
			return descending;
		}
		public bool	IsNullsFirst()
		{
			return nullsFirst;
		}

		#endregion
		public object	GetValue()
		{
			// The copy shares the expression and scope objects with this item.
			object	copy = new OrderItem(	this.expression,
										this.scope
									 ,
										this.descending,
										this.nullsFirst
									 );

			return	copy;
		}
	}
}
