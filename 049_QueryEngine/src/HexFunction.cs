/*
 * Renders a number or a string as uppercase hexadecimal text, and renders null as the text "NULL".
 */
using System;
using QueryEngine;

namespace QueryEngine
{
	/// <summary>
	/// Built-in function that converts an integer to its hexadecimal representation.
	/// </summary>
	internal class HexFunction: FunctionBase {
		public HexFunction() : base("HEX", 16, 1, 1) {
		}

		/// <summary>
		/// 1 parameter is required.
		/// </summary>
		public override object Go(EvaluationContextBase context, object[] args) {
			ValidateArguments(args);

			String result = "";

			if (IsNull(args[0])) {
				result = "null";
			} else if (args[0] is long || args[0] is int || args[0] is double) {
				long number = ValueCast.ToLong(args[0], 0L);
				// The base-16 conversion gives lowercase digits until the final ToUpper, so 255
				// becomes "FF".
				result = System.Convert.ToString(number, 16);
			} else if (args[0] is string) {
				var text = ValueCast.ToStringValue(args[0], null);

				// Each UTF-16 code unit is appended without padding, so "AB" gives "4142", but a
				// character below 0x10 gives a single digit.
				foreach (int code in text) {
					result += string.Format("{0:X}", code);
				}
			} else {
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("The parameter is not a valid value."));
			}

			return result.ToUpper();
		}
	}
}
