/*
 * Picks the converter for a column whose type code changes: 1 to 16 gets a new HexStringConverter,
 * and every other pair gets the shared pass-through instance.
 */
namespace DataProvider
{
    internal sealed class ColumnConverters
    {
        public static ValueConverter DefaultConverter = new PassThroughConverter();

        public static ValueConverter GetConverter(int sourceType, int targetType)
        {
            ValueConverter converter;
            if (sourceType == 1 && targetType == 16)
            {
                converter = new HexStringConverter();
            }
            else
            {
                converter = DefaultConverter;
            }

            return converter;
        }
    }
}
