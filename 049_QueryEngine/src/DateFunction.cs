/*
 * Reduces its argument to a date. A DateTimeValue is used directly, and anything else is
 * converted, with conversion errors swallowed into a null result. The year, month and day are then
 * rebuilt with value type 1 set.
 */
using System;

namespace QueryEngine
{
	internal class DateFunction : FunctionBase
	{
		public DateFunction() : base("DATE", 5, 1, 1)
		{
		}

		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			CheckArguments(args);
			DateTimeValue value = null;
			if (args[0] is DateTimeValue)
			{
				value = (DateTimeValue)args[0];
			}
			else
			{
				try
				{
					value = ValueCast.ToDateTimeValue(args[0], null);
				}
				catch (Exception)
				{
				}
			}
			if (value == null)
			{
				return null;
			}
			value = new DateTimeValue(value.GetYear(), value.GetMonth(), value.GetDay());
			value.SetValueType(1);
			return value;
		}
	}
}
