/*
 * Picks a converter for a change of type code: HexStringConverter for source 1 to target 16, and
 * otherwise the shared PassThroughConverter, which RowFilterReader recognises by Equals.
 */
namespace QueryRewriting
{
	internal sealed class ConverterFactory
	{
		public static IValueConverter DefaultConverter = new PassThroughConverter();
		public static IValueConverter CreateConverter(int sourceType, int targetType, ValueParser2 parser)
		{
			if (sourceType == 1 && targetType == 16)
			{
				return new HexStringConverter(parser);
			}
			return ConverterFactory.DefaultConverter;
		}
	}
}
