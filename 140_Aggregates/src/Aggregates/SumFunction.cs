/*
 * SUM aggregate that widens some argument type codes for its typed result.
 */
namespace Aggregates
{
	internal sealed class SumFunction : AggregateFunction
	{
		public SumFunction() : base(AggregateFunction.Sum)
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
				// Maps 14 to 11 and both 10 and 11 to 12, leaving other codes as they are; for
				// example, 11 gives 12 and 7 stays 7.
				switch (num)
				{
				case 14:
					num = 11;
					break;
				case 10:
				case 11:
					num = 12;
					break;
				}
				result = new ExpressionRecord(new ColumnDefinition(-1, "", "", "", "", this.on(), this.on(), num, 0, columnInfo.L(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
			}
			return result;
		}
	}
}
