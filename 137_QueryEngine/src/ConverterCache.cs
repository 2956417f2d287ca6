/*
 * Stores one IValueConverter per column and type in a flat array of columnCount × 20 slots, and
 * GetSlot maps each recognised type code to a fixed slot. For example, column 2 with type 16 lands
 * at 2 × 20 + 14 = 54.
 */
namespace QueryEngine
{
	internal sealed class ConverterCache
	{
		private IValueConverter[] converters;

		public ConverterCache(int columnCount)
		{
			// Get and Set do no range checks of their own, so a column at or past columnCount
			// throws IndexOutOfRangeException from the array.
			converters = new IValueConverter[columnCount * SlotCount];
		}

		public IValueConverter Get(int column, int type)
		{
			IValueConverter result = converters[column * SlotCount + GetSlot(type)];
			return result;
		}

		public void Set(int column, int type, IValueConverter converter)
		{
			converters[column * SlotCount + GetSlot(type)] = converter;
		}

		private int GetSlot(int type)
		{
			switch (type)
			{
				case -99:
					return 19;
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
				case 2:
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
					// Unknown types share slot 1, which no known type uses, so their entries can
					// only overwrite each other.
					return 1;
			}
		}

		private static int SlotCount = 20;
	}
}
