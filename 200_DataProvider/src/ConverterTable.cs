/*
 * Holds converters in one array of columnCount × 20 entries. Set and Get share the same index
 * formula, so a converter is found only with the same ordinal and type it was stored under, and
 * unset entries read as null.
 */
namespace DataProvider
{
    /// <summary>
    /// A flat table of converters keyed by column ordinal and type slot, 20 slots per column.
    /// </summary>
    internal sealed class ConverterTable
    {
        /// <summary>
        /// This value sizes the array and scales every index, so construction and lookup must use
        /// the same value.
        /// </summary>
        private static int SlotCount = 20;

        /// <summary>
        /// An ordinal at or beyond the constructed column count throws IndexOutOfRangeException
        /// from the array access.
        /// </summary>
        public ValueConverter Get(int ordinal, int dataType)
        {
            // For example, ordinal 2 with type 16 reads index 2 * 20 + 14 = 54.
            ValueConverter converter = converters[ordinal * SlotCount + GetSlot(dataType)];

            return converter;
        }

        private ValueConverter[] converters;

        public ConverterTable(int columnCount)
        {
            converters = new ValueConverter[columnCount * ConverterTable.SlotCount];
        }

        public void Set(int ordinal, int dataType, ValueConverter converter)
        {
            converters[ordinal * SlotCount + GetSlot(dataType)] = converter;
        }

        /// <summary>
        /// Maps a type code to a slot from 0 to 19; slots 2 and 3 are never produced, and codes 5
        /// to 8 and 10 to 12 keep their own number as slot. Because all unlisted codes share slot
        /// 1, converters set for two different unlisted types on one column overwrite each other.
        /// </summary>
        private int GetSlot(int dataType)
        {
            int slot;
            // Type -99 uses slot 19, the last of the 20 slots of a column.
            if (dataType != -99)
            {
                switch (dataType)
                {
                    case 1:
                        slot = 0;
                        break;
                    case 3:
                        slot = 4;
                        break;
                    case 5:
                        slot = 5;
                        break;
                    case 6:
                        slot = 6;
                        break;
                    case 7:
                        slot = 7;
                        break;
                    case 8:
                        slot = 8;
                        break;
                    case 14:
                        slot = 9;
                        break;
                    case 10:
                        slot = 10;
                        break;
                    case 11:
                        slot = 11;
                        break;
                    case 12:
                        slot = 12;
                        break;
                    case 15:
                        slot = 13;
                        break;
                    case 16:
                        slot = 14;
                        break;
                    case 17:
                        slot = 15;
                        break;
                    case 13:
                        slot = 16;
                        break;
                    case 21:
                        slot = 17;
                        break;
                    case 9:
                        slot = 18;
                        break;
                    // Unlisted types share slot 1, which no listed type uses.
                    default:
                        slot = 1;
                        break;
                }
            }
            else
            {
                slot = 19;
            }

            return slot;
        }
    }
}
