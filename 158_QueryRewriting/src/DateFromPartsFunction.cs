/*
 * Builds a DateTimeParameterValue from year, month and day arguments. It returns null when
 * IsValidArgument is true for any of the three. Otherwise it converts each one with
 * ValueConverter.py, range-checks them in order, and throws on the first failure.
 */
namespace QueryRewriting
{
    internal class DateFromPartsFunction : ScalarFunctionBase
	{
		public DateFromPartsFunction() : base("DATEFROMPARTS", 5, 3, 3)
		{
		}

		public override object Invoke(EvaluationContext context, object[] args)
		{
			ValidateArgumentCount(args);
			bool flag = this.IsValidArgument(args[0]) || this.IsValidArgument(args[1]) || this.IsValidArgument(args[2]);
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				int year = ScalarFunctionBase.ValueConverter.py(args[0], 0);
				int month = ScalarFunctionBase.ValueConverter.py(args[1], 0);
				int day = ScalarFunctionBase.ValueConverter.py(args[2], 0);
				// Each check is independent of the others. Year 0 is accepted, and the day is
				// tested only against 1..31, so month 2 with day 30 passes here and is left to the
				// constructor.
				bool flag2 = year >= 0;
				if (!flag2)
				{
					throw FunctionErrors.CreateException("Function", "Function '{0}': Year is not a valid value.", new object[]
					{
						this.GetName()
					});
				}
				bool flag3 = month >= 1 && month <= 12;
				if (!flag3)
				{
					throw FunctionErrors.CreateException("Function", "Function '{0}': Month is not a valid value.", new object[]
					{
						this.GetName()
					});
				}
				bool flag4 = day >= 1 && day <= 31;
				if (!flag4)
				{
					throw FunctionErrors.CreateException("Function", "Function '{0}': Day is not a valid value.", new object[]
					{
						this.GetName()
					});
				}
				result = new DateTimeParameterValue(year, month, day);
			}
			return result;
		}
	}
}
