/*
 * Chooses a value converter from the source and target column type codes read with GetPort, and
 * returns null wherever no conversion is set up.
 */
namespace DataProvider
{
    internal sealed class ValueConverterFactory
    {
        public static ValueConverter CreateConverter(ConnectionSettings5 source, ConnectionSettings5 target, QueryOptions options, ValueConverter3 converter)
        {
            int sourceType = source.GetPort();
            int targetType = target.GetPort();
            // targetIsText covers target codes 16 and 23. The date, time, timestamp and uuid
            // source codes get a converter only for these targets.
            bool targetIsText = targetType == 16 || targetType == 23;
            ValueConverter result;
            switch (sourceType)
            {
                case 6:
                    result = targetIsText ? new TimestampValueConverter() : null;
                    break;
                case 17:
                    result = targetIsText ? new TimeValueConverter() : null;
                    break;
                case 5:
                    result = targetIsText ? new DateValueConverter() : null;
                    break;
                // These are numeric source codes. A text target gets NumberValueConverter, an
                // identical code needs no converter, and another numeric code in the list gets
                // NumericValueConverter. For example, source 11 to target 8 gives
                // NumericValueConverter(8). Target 3 gives null because 3 is missing from the
                // target list.
                case 3:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 14:
                case 15:
                case 21:
                    if (targetIsText)
                    {
                        result = new NumberValueConverter(converter);
                    }
                    else if (sourceType == targetType)
                    {
                        result = null;
                    }
                    else if (targetType == 11 || targetType == 12 || targetType == 14 || targetType == 10 || targetType == 15 || targetType == 8 || targetType == 7 || targetType == 21)
                    {
                        result = new NumericValueConverter(targetType);
                    }
                    else
                    {
                        result = null;
                    }
                    break;
                case 9:
                    result = targetIsText ? new UuidValueConverter(converter) : null;
                    break;
                default:
                    result = null;
                    break;
            }
            return result;
        }
    }
}
