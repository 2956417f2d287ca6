/*
 * Lets a query target be used as an SqlExpression. It never resolves and evaluates to the shared
 * null DataValue.
 */
namespace QueryEngine
{
	internal sealed class ExpressionWrapper2 : SqlExpression
	{
		private readonly IQueryTarget query;

		public ExpressionWrapper2(IQueryTarget target)
		{
			query = target;
		}

		public IQueryTarget GetQuery()
		{
			return query;
		}

		public override bool IsResolved()
		{
			return false;
		}

		public override DataValue Evaluate()
		{
			return DataValue.GetNullValue();
		}

		public override object Clone()
		{
			// Copies by cloning the held query, without going through CopyFrom.
			object result = new ExpressionWrapper2((IQueryTarget)query.Clone());
			return result;
		}

		protected override void CopyFrom(SqlExpression other)
		{
		}
	}
}
