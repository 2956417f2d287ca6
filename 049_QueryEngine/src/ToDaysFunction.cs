/*
 * Maps a date on or after 1582-10-15 to a number: the int value of X against that date plus a
 * fixed offset.
 */
namespace QueryEngine
{
	internal class ToDaysFunction : FunctionBase
	{
		public ToDaysFunction() : base("TO_DAYS", 11, 1, 1)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			DateTimeValue value = FunctionBase.ValueCast.lx(d[0], null);
			object result;
			// A null conversion result passes through as null; a date before the start date raises
			// an error that includes the value.
			if (value == null)
			{
				result = null;
			}
			else if (value.g() >= ToDaysFunction.GregorianStart.g())
			{
				result = (int)value.X(ToDaysFunction.GregorianStart, 0) + ToDaysFunction.GregorianStartDays;
			}
			else
			{
				throw ResourceMessages2.CreateException("Function", "The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.", new object[]
				{
					value.ToString()
				});
			}
			return result;
		}

		private static DateTimeValue GregorianStart = new DateTimeValue(1582, 10, 15, 0, 0, 0);

		/// <summary>
		/// Offset added for GregorianStart itself; the result for any later date is this plus what
		/// X returns.
		/// </summary>
		private static int GregorianStartDays = 578101;
	}
}
