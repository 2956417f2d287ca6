/*
 * Maps integer type codes to column sizes and default scales by overriding TypeDescriptorBase
 * members. Unlisted codes fall back to the requested size, scale 0 or size 255. The static
 * constructor stores an instance with no connection in the base class's DefaultInstance.
 */
using System.Drawing.Design;

namespace QueryEngine {
	internal class DataTypeLimits : TypeDescriptorBase {
		/// <summary>
		/// Returns a fixed width for codes 2, 3, 7, 8, 10, 11, 12 and 15, and returns requestedSize
		/// unchanged for unlisted codes.
		/// </summary>
		public override int ComputeColumnSize(int dataType, int requestedSize, bool clampToMaximum)
		{
			int size;
			int maximumSize;
			int result;
			int type = dataType;
			bool check;
			switch (type)
			{
			case 2:
				result = 4;
				break;
			case 10:
				result = 6;
				break;
			case 11:
				result = 11;
				break;
			case 12:
				result = 20;
				break;
			case 15:
				result = 13;
				break;
			case 8:
				result = 22;
				break;
			case 7:
				result = 30;
				break;
			case 3:
				result = 5;
				break;
			case 5:
				// A configured DateColumnSize of -1 or less counts as unset, so 10 is used; a
				// value of 12 is returned as is.
				check = DateColumnSize <= -1;
				if (!check)
				{
					result = DateColumnSize;
				}
				else
				{
					result = 10;
				}
				break;
			case 17:
				check = TimeColumnSize <= -1;
				if (!check)
				{
					result = TimeColumnSize;
				}
				else
				{
					result = 16;
				}
				break;
			case 6:
				check = DateTimeColumnSize <= -1;
				if (!check)
				{
					result = DateTimeColumnSize;
				}
				else
				{
					result = 33;
				}
				break;
			case 16:
			case 23:
				size = requestedSize;
				// Only exactly -1 counts as unspecified and becomes 2000; with clampToMaximum set
				// and GetStringDefaultSize() returning 255, that 2000 is cut to 255.
				check = size != -1;
				if (!check)
				{
					size = 2000;
				}
				maximumSize = this.GetStringDefaultSize();
				check = !(clampToMaximum && size > maximumSize);
				if (!check)
				{
					size = maximumSize;
				}
				result = size;
				break;
			default:
				result = requestedSize;
				break;
			}
			return result;
		}

		protected internal override int GetDefaultScale(int dataType)
		{
			int scale;
			int type = dataType;
			switch (type)
			{
			case 2:
			case 3:
			case 5:
			case 10:
			case 11:
			case 12:
				scale = 0;
				break;
			case 7:
				scale = 6;
				break;
			case 6:
			case 17:
				scale = 7;
				break;
			default:
				scale = 0;
				break;
			}
			return scale;
		}

		protected internal override int GetDefaultSize(int dataType)
		{
			int size;
			int type = dataType;
			switch (type)
			{
			case 2:
				size = 3;
				break;
			case 10:
				size = 5;
				break;
			case 11:
				size = 10;
				break;
			case 12:
				size = 19;
				break;
			case 15:
				size = 7;
				break;
			case 8:
				size = 15;
				break;
			case 7:
				size = 28;
				break;
			case 3:
				size = 1;
				break;
			// Codes 6, 17 and 5 report size 0 here, while ComputeColumnSize gives them configured
			// or fallback widths.
			case 6:
			case 17:
			case 5:
				size = 0;
				break;
			case 16:
				size = 2000;
				break;
			default:
				size = 255;
				break;
			}
			return size;
		}


		public DataTypeLimits(DataConnection connection)
			: base(connection)
		{
		}

		static DataTypeLimits()
		{
			TypeDescriptorBase.DefaultInstance = new DataTypeLimits(null);
		}
	}
}
