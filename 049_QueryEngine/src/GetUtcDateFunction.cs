/*
 * Returns a UTC date. With no argument it defers to SysUtcDateTimeFunction. With one argument it
 * converts a string or a DateTimeValue to universal time, and any other value yields null.
 */
using QueryEngine;
using System;

namespace QueryEngine
{
	/// <summary>
	/// Implementation of the SQL function GETUTCDATE().
	/// </summary>
	internal class GetUtcDateFunction: FunctionBase {
		public GetUtcDateFunction() : base("GETUTCDATE", 6, 0, 1) {
		}

		/// <summary>
		/// An optional date argument is accepted
		/// </summary>
		public override object Go(EvaluationContextBase context, object[] args)
		{
			object value;
			DateTimeValue date;
			ValidateArguments(args);

			if ((args != null) && (args.Length > 0)) {
				value = args[0];
				date = null;

				// A parse failure is swallowed, so an argument of "abc" leaves date null and the
				// call returns null instead of raising.
				if (value is string) {
					try {
						date = DateTimeValue.Parse((string)value);
					} catch (Exception) {
					}
				} else if (value is DateTimeValue) {
					date = ((DateTimeValue) value);
				}

				if (date != null) {
					return date.ToUniversalTime();
				}
			} else {
				var function = new SysUtcDateTimeFunction();
				var result = function.Go(context, args);

				return result;
			}

			return null;
		}
	}
}
