/*
 * Pairs a list of tables with an optional condition; the one-argument constructor leaves the
 * condition null.
 */
namespace QueryEngine
{
	internal class TableFilter2 : IValueSource
	{
		#region fields

		private readonly	ColumnList<ColumnBase>	tables;
		private	ExpressionBase	condition;

		#endregion

		#region public methods

		public TableFilter2(ColumnList<ColumnBase> tableList) : this(tableList, null)
		{
		}
		public TableFilter2(ColumnList<ColumnBase> tableList, ExpressionBase	conditionValue)
		{
			tables = tableList;
			condition = conditionValue;
		}

		public ColumnList<ColumnBase>	GetTables()
		{
			return tables;
		}
		public ExpressionBase GetCondition()
		{
			return condition;
		}
		#endregion
		public object	GetValue()
		{
			// The copy takes a duplicate of the table list and, when present, of the condition,
			// both through GetValue; tables must be non-null, or this throws
			// NullReferenceException.
			TableFilter2	copy = new TableFilter2((ColumnList<ColumnBase>)this.tables.GetValue());
			if(null != this.condition)
				copy.condition = (ExpressionBase)this.condition.GetValue();

			object	result = copy;

			return	result;
		}
	}
}
