/*
 * Checks string values against the stored pattern, building a new matcher on each call; null and
 * non-string values always pass, and a mismatch fails with a message quoting the value and
 * pattern.
 */
namespace QueryRewriting
{
	using System;
	internal class PatternValidator : ValidatorBase
	{
		private readonly string pattern;
		
		public ValidationResult Validate(DataTypeInfo info, System.Object value, ValueParser2 parser)
		{
			ValidationResult result;
			if (!(value == null || !(value is System.String)))
			{
				RegexMatcher matcher = new RegexMatcher(this.pattern);
				if (!matcher.IsMatch(value.ToString()))
				{
					result = ValidationResult.Failure("Value '" + value + "' does not match required pattern: '" + this.pattern + "'.");
					return result;
				}
			}
			result = ValidationResult.Success();
			return result;
		}
	}
}
