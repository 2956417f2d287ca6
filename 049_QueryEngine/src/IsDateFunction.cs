using System;
using QueryEngine;

namespace QueryEngine
{
	/// <summary>
	/// Implementation of the SQL function ISDATE().
	/// Returns 1 when the value can be read as a date, 0 otherwise.
	/// </summary>
	internal class IsDateFunction: FunctionBase {
		public IsDateFunction() : base("ISDATE", 11, 1, 2) {
		}

		/// <summary>
		/// The value and an optional format are accepted.
		/// </summary>
		public override object Go(EvaluationContextBase context, object[] args)
		{
			ValidateArguments(args);

			// A null input gives 0 rather than null.
			if (IsNull(args[0])) {
				return 0;
			}

			string value = ValueCast.ToStringValue(args[0], null);
			string format = "";
			// An empty or null format is treated as no format, and the free-form Parse is used.
			if (args.Length > 1) {
				format = ValueCast.ToStringValue(args[1], null);
			}

			if (value == null || value.Length == 0) {
				return 0;
			}

			int result;
			// The parsed value is thrown away. Only whether parsing throws decides the 1 or 0
			// result.
			try {
				if (format != null && format.Length > 0) {
					DateTimeValue.ParseExact(value, format);
				} else {
					DateTimeValue.Parse(value);
				}
				result = 1;
			} catch (Exception) {
				result = 0;
			}

			return result;
		}
	}
}
