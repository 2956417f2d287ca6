/*
 * Average-style result typing, reused by MEDIAN, STDEV, STDEVP, VAR and VARP through the protected
 * constructor.
 */
namespace Aggregates
{
	internal class AverageFunction : AggregateFunction
	{
		public AverageFunction() : base(AggregateFunction.Average)
		{
		}

		protected AverageFunction(string name) : base(name)
		{
		}

		protected override IExpression BuildTypedResult(IExpression[] arguments)
		{
			ColumnInfo columnInfo = arguments[0].ow();
			bool flag = columnInfo == null;
			IExpression result;
			if (flag)
			{
				result = null;
			}
			else
			{
				int num = columnInfo.x();
				// Type code 7 is kept and any other becomes 8; for example, an argument of type 11
				// yields 8.
				if (num != 7)
				{
					num = 8;
				}
				result = new ExpressionRecord(new ColumnDefinition(-1, "", "", "", "", this.on(), this.on(), num, 0, columnInfo.L(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
			}
			return result;
		}
	}
}
