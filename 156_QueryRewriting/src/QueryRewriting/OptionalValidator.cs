/*
 * Lets null pass and hands every other value to rangeValidator, returning its result unchanged.
 */
namespace QueryRewriting
{
	internal class OptionalValidator : IStatementBuilder
	{
		// attributes
		private readonly RangeValidator rangeValidator;

		// methods
		public ValidationResult BuildStatement(ConnectionDescriptor property, object value, ValueConverter2 converter)
		{
			return (value != null)
				       ? rangeValidator.BuildStatement(property, value, converter)
				       : ValidationResult.Success();
		}
	}
}
