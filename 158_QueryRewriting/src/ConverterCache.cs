/*
 * Keeps one converter per pair of column ordinal and type code in a flat array with SlotsPerColumn
 * (20) slots for each column. GetSlot folds a type code into a slot, and SetConverter and
 * GetConverter must reach the same slot for a stored converter to be found again.
 */
namespace QueryRewriting
{
	internal sealed class ConverterCache
	{
		private IValueConverter[] converters;
		public ConverterCache(int columnCount)
		{
			this.converters = new IValueConverter[columnCount * ConverterCache.SlotsPerColumn];
		}
		public IValueConverter GetConverter(int ordinal, int typeCode)
		{
			// The index is ordinal * 20 + slot, so ordinal 2 with type code 14 gives slot 9 and
			// index 49. An ordinal at or past the column count given to the constructor falls
			// outside the array.
			IValueConverter result = this.converters[ordinal * ConverterCache.SlotsPerColumn + this.GetSlot(typeCode)];
			return result;
		}
		public void SetConverter(int ordinal, int typeCode, IValueConverter converter)
		{
			this.converters[ordinal * ConverterCache.SlotsPerColumn + this.GetSlot(typeCode)] = converter;
		}
		private int GetSlot(int typeCode)
		{
			// Type code -99 takes the last slot, 19. Unlisted codes share slot 0 with type code 1,
			// and no code maps to slots 1 to 3.
			if (typeCode == -99)
			{
				return 19;
			}
			switch (typeCode)
			{
			case 1:
				return 0;
			case 3:
				return 4;
			case 5:
				return 5;
			case 6:
				return 6;
			case 7:
				return 7;
			case 8:
				return 8;
			case 14:
				return 9;
			case 10:
				return 10;
			case 11:
				return 11;
			case 12:
				return 12;
			case 15:
				return 13;
			case 16:
				return 14;
			case 17:
				return 15;
			case 13:
				return 16;
			case 21:
				return 17;
			case 9:
				return 18;
			default:
				return 0;
			}
		}
		private static int SlotsPerColumn = 20;
	}
}
