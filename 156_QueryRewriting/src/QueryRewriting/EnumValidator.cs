/*
 * Accepts a string value when StringUtil2.uQ holds for it with property.Owner. It also accepts the
 * value when StringUtil2.UN returns true for the list StringUtil2.ky builds from
 * property.Description and ','. Otherwise the failure quotes Description. Non-string values pass.
 */
namespace QueryRewriting
{
	internal class EnumValidator : IStatementBuilder
	{
		private EnumValidator()
		{
		}

	    // methods
	    public ValidationResult BuildStatement(ConnectionDescriptor property, object value, ValueConverter2 converter)
	    {
			if(value is string) {
				if(StringUtil2.uQ((string) value, property.Owner))
					return ValidationResult.Success();
				var validValues = StringUtil2.ky(property.Description, ",");
				if(!StringUtil2.UN(validValues, (string) value, true))
				    return ValidationResult.Failure("The value \'" + value
					                 + ("\' is not allowed. Possible values are: '"
					                    + (property.Description + "\'")));
			}
			return ValidationResult.Success();
	    }

		// fields
		public static EnumValidator Instance = new EnumValidator();
	}
}
