using QueryEngine;

namespace QueryEngine
{
	/// <summary>
	/// Implementation of the SQL function HOUR().
	/// </summary>
	internal class HourFunction: FunctionBase {
		public HourFunction() : base("HOUR", 11, 1, 1) {
		}

		/// <summary>
		/// 1 parameter is required.
		/// </summary>
		public override object Go(EvaluationContextBase context, object[] args)
		{
			ValidateArguments(args);
			DateTimeValue date;
			object result;

			// A null input gives a null result. Other values are converted with a fresh
			// DateTimeValue as the fallback.
			if (IsNull(args[0])) {
				return null;
			} else {
				date = ValueCast.ToDateTime(args[0], new DateTimeValue());
				result = date.GetHour();
			}

			return result;
		}
	}
}
