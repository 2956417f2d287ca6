/*
 * Passes a string value to converter.Format with a target type: dataType when set, else
 * TypeMapper.W of property.Kind. Only a LogException turns into a failure; other exceptions
 * propagate. The check is skipped when StringUtil2.CZ holds for Kind, for non-strings without a
 * dataType, and for type 16 (CHAR) or -99 (NONE).
 */
namespace QueryRewriting
{
	internal class TypeValidator : IStatementBuilder
	{
		// attributes
		private int dataType = -99/*NONE*/;

		private TypeValidator()
		{
		}

		// methods
		public ValidationResult BuildStatement(ConnectionDescriptor property, object value, ValueConverter2 converter)
		{
			var typeString = property.Kind;
			if(!((value is string) || (dataType != -99/*!=NONE*/)) || StringUtil2.CZ(typeString))
				return ValidationResult.Success();
			var type = (dataType != -99/*!=NONE*/) ? dataType : TypeMapper.W(typeString);
			if((type == 16/*CHAR*/) || (type == -99/*NONE*/)) {
				return ValidationResult.Success();
			}
			else {
				try {
					converter.Format((string) value, type, -1);
				}
				catch(LogException) {
					return ValidationResult.Failure("Invalid value \'" + (value
						                                 + ("\' for the type \'" + (typeString + ("\'" + "."))))
					                              );
				}
			}
			return ValidationResult.Success();
		}

		// fields
		private static TypeValidator instance = new TypeValidator();
	}
}
