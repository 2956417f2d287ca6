/*
 * Validates a value as BASE64 text by calling StringUtil2.va on it. Any exception from that call
 * becomes a failure result that quotes the value. Non-string values, null included, pass.
 */
using System;

namespace QueryRewriting
{
	internal class Base64Validator : IStatementBuilder
	{
		private Base64Validator()
		{
		}

		// methods.
		public ValidationResult BuildStatement(ConnectionDescriptor property, object value, ValueConverter2 converter)
		{
			if(value is string) {
				var text = (string) value;
				try {
					StringUtil2.va(text);
				}
				catch(System.Exception) {
					return ValidationResult.Failure("Invalid BASE64 value '" + value + "'.");
				}
			}
			return ValidationResult.Success();
		}

		// fields.
		private static Base64Validator instance = new Base64Validator();
	}
}
