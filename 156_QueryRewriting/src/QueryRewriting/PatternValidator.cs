/*
 * Checks string values against pattern with a PatternMatcher2 built on each call. When its Y
 * method returns false, the failure quotes both the value and the pattern. Null and non-string
 * values pass.
 */
namespace QueryRewriting
{
	internal class PatternValidator : IStatementBuilder
	{
		// Attributes
		private readonly string pattern;

		// methods...
		public ValidationResult BuildStatement(ConnectionDescriptor property, object value, ValueConverter2 converter)
		{
			if((value != null) && (value is string)) {
				var regex = new PatternMatcher2(this.pattern);
				if(!regex.Y(value.ToString()))
					return ValidationResult.Failure("Value \'" + (value
						                        + ("\'" + (" does not match required pattern:"
						                                    + (" \'" + (this.pattern + ("\'" + ".")))))));
			}
			return ValidationResult.Success();
		}

	}
}
