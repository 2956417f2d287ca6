/*
 * Fails a value that is null or an empty string and passes anything else, including
 * whitespace-only strings and non-string values; the private constructor means only the class
 * itself creates instances, as its static field does.
 */
namespace QueryRewriting
{
	using System;
	internal class RequiredValidator : ValidatorBase
	{
		private static readonly RequiredValidator instance = new RequiredValidator();
		
		private RequiredValidator()
		{
		}
		
		public ValidationResult Validate(DataTypeInfo info, System.Object value, ValueParser2 parser)
		{
			ValidationResult result;
			if (value == null || (value is System.String && ((System.String)value).Length == 0))
			{
				result = ValidationResult.Failure("Property is required to have a value to establish a connection.");
			}
			else
			{
				result = ValidationResult.Success();
			}
			return result;
		}
	}
}
