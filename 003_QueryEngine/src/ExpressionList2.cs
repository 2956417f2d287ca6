/*
 * Holds a fixed array of expressions as one expression. It never resolves and always evaluates to
 * the null DataValue. Clone wraps the same array, so element changes show in both copies.
 */
namespace QueryEngine
{
	internal sealed class ExpressionList2 : SqlExpression
	{
		private readonly SqlExpression[] items;

		public ExpressionList2(SqlExpression[] items)
		{
			this.items = items;
		}

		public SqlExpression[] GetItems()
		{
			SqlExpression[] value = items;
			return value;
		}

		public override bool IsResolved()
		{
			bool resolved = false;
			return resolved;
		}

		public override DataValue Evaluate()
		{
			DataValue value = DataValue.GetNullValue();
			return value;
		}

		public override object Clone()
		{
			ExpressionList2 copy = new ExpressionList2(items);
			copy.CopyFrom(this);
			ExpressionList2 result = copy;
			return result;
		}

		protected override void CopyFrom(SqlExpression source)
		{
		}
	}
}
