/*
 * Stores one converter per column and data type in a flat array of 20 slots per column, addressed
 * as column times 20 plus the slot the type code maps to.
 */
namespace QueryEngine
{
	internal sealed class ConverterMap
	{
		private ValueCaster[] converters;

		public ConverterMap(int columnCount)
		{
			converters = new ValueCaster[columnCount * SlotsPerColumn];
		}

		public ValueCaster GetConverter(int column, int dataType)
		{
			// Example: column 2 with type code 16 uses index 2 * 20 + 14 = 54. A column at or past
			// the constructor's count falls outside the array and throws IndexOutOfRangeException.
			return converters[column * SlotsPerColumn + GetSlot(dataType)];
		}

		public void SetConverter(int column, int dataType, ValueCaster converter)
		{
			converters[column * SlotsPerColumn + GetSlot(dataType)] = converter;
		}

		private int GetSlot(int dataType)
		{
			switch (dataType)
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
				// Unknown types share slot 1, which no known type uses, so they can only
				// overwrite each other's converter.
				return 1;
			}
		}

		/// <summary>
		/// Has to exceed the highest slot GetSlot returns, which is 19.
		/// </summary>
		private static int SlotsPerColumn = 20;
	}
}
