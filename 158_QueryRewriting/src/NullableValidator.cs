/*
 * Passes null without any check and hands every other value to the length validator, returning its
 * result unchanged.
 */
namespace QueryRewriting
{
	using System;
	internal class NullableValidator : ValidatorBase
	{
		private readonly LengthRangeValidator lengthValidator;
		
		public ValidationResult Validate(DataTypeInfo info, System.Object value, ValueParser2 parser)
		{
			ValidationResult result;
			if (value != null)
			{
				result = this.lengthValidator.Validate(info, value, parser);
			}
			else
			{
				result = ValidationResult.Success();
			}
			return result;
		}
	}
}
