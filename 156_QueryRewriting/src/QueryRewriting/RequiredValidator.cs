/*
 * Fails null and the empty string. Every other value passes, including whitespace-only strings and
 * non-string values.
 */
namespace QueryRewriting
{
	internal class RequiredValidator : IStatementBuilder
	{
		private RequiredValidator()
		{
		}

		// methods
	    public ValidationResult BuildStatement(ConnectionDescriptor property, object value, ValueConverter2 converter)
	    {
			return ((value == null) || ((value is string) && (((string) value).Length == 0)))
				       ? ValidationResult.Failure("Property is required to have a value to establish a connection.")
				       : ValidationResult.Success();
		}

		// fields
		private static readonly RequiredValidator instance = new RequiredValidator();
	}
}
