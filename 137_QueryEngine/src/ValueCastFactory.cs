/*
 * Chooses the converter for a source and target column pair from their mm() type codes. Source
 * code 6 maps to TimeStampCast, 17 to TimeCast, 5 to DateCast, 9 to UuidCast, and 2, 7, 8, 10, 11,
 * 12, 15 and 21 to NumberCast. Any other source code gives null. Example: source 17 with target 23
 * gives a TimeCast, while source 17 with target 5 gives null.
 */
namespace QueryEngine
{
    internal sealed class ValueCastFactory
    {
        public static IValueConverter CreateCast(IColumnInfo sourceColumn, IColumnInfo targetColumn)
        {
            int sourceType = sourceColumn.mm();
            int targetType = targetColumn.mm();
            switch (sourceType)
            {

                case 6:
                {

                    // This test is true unless targetType is 16 or 23, so in every case those two
                    // target codes are the only ones that get a converter.
                    if ((targetType == 16 ? false : targetType != 23))
                    {

                        return null;
                    }
                    return new TimeStampCast();
                }

                case 17:
                {

                    if ((targetType == 16 ? false : targetType != 23))
                    {

                        return null;
                    }
                    return new TimeCast();
                }

                case 5:
                {

                    if ((targetType == 16 ? false : targetType != 23))
                    {

                        return null;
                    }
                    return new DateCast();
                }

                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                case 21:
                {

                    if ((targetType == 16 ? false : targetType != 23))
                    {

                        return null;
                    }
                    return new NumberCast();
                }

                case 9:
                {

                    if ((targetType == 16 ? false : targetType != 23))
                    {

                        return null;
                    }
                    return new UuidCast();
                }
            }
            return null;
        }
    }
}
