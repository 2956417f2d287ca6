/*
 * Collects column expressions and join items into lists of its own, together with an operator
 * context, and hands the live lists to callers.
 */
namespace QueryEngine
{
	internal sealed class SelectPlan
	{
		private	OperatorParts	context;
		private	ColumnList<OrderItem>	joinConditions = new ColumnList<OrderItem>();
		private	ColumnList<ExpressionBase>	columns = new ColumnList<ExpressionBase>();

		public SelectPlan(ExpressionBase[] columnItems, OrderItem[] joinItems, OperatorParts	contextValue)
		{
			// Both arrays must be non-null, since foreach over null throws NullReferenceException.
			foreach(OrderItem item in joinItems)
				joinConditions.Add(item);

			foreach(ExpressionBase column in columnItems)
				this.columns.Add(column);

			context = contextValue;
		}

		public ColumnList<OrderItem>	GetJoinConditions()
		{
			return joinConditions;
		}

		public ColumnList<ExpressionBase>	GetColumns()
		{
			return this.columns;
		}

		public OperatorParts	GetContext()
		{
			return context;
		}
	}
}
