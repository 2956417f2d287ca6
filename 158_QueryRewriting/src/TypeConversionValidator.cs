/*
 * Checks that a string value parses as the type named by info.Catalog, using the parser passed in.
 * The private typeCode field stays -99, so the code always comes from DefaultValues2.GetTypeCode
 * on that name.
 */
namespace QueryRewriting
{
	using System;
	internal class TypeConversionValidator : ValidatorBase
	{
		private int typeCode = -99;
		private static TypeConversionValidator instance;
		
		private TypeConversionValidator()
		{
		}
		
		public ValidationResult Validate(DataTypeInfo info, System.Object value, ValueParser2 parser)
		{
			System.String typeName = info.Catalog;
			ValidationResult result;
			// Non-string values and empty type names pass, as do codes 16 and -99, without
			// parsing; a CodedException from ParseValue becomes a failure naming the value and the
			// type.
			if (!(value is System.String) && this.typeCode == -99 || StringUtil.IsNullOrEmpty(typeName))
			{
				result = ValidationResult.Success();
			}
			else
			{
				int code = (this.typeCode != -99) ? this.typeCode : DefaultValues2.GetTypeCode(typeName);
				if (code == 16 || code == -99)
				{
					result = ValidationResult.Success();
				}
				else
				{
					try
					{
						parser.ParseValue((System.String)value, code, -1);
					}
					catch (CodedException)
					{
						result = ValidationResult.Failure("Invalid value '" + value + "' for the type '" + typeName + "'.");
						return result;
					}
					result = ValidationResult.Success();
				}
			}
			return result;
		}
		
		static TypeConversionValidator()
		{
			TypeConversionValidator.instance = new TypeConversionValidator();
		}
	}
}
