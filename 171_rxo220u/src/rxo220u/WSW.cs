/*
 * Describes a rectangular cell block on one sheet by sheet index and inclusive first and last rows
 * and columns. The constructor goes through Set, which orders each pair so first never exceeds
 * last. The accessors return the bounds, Y tests whether a cell lies in the block, and ToString
 * formats it with one-based rows.
 */
namespace rxo220u
{
	internal class WSW
	{
		private int sheet = -1;

		private int firstRow = -1;

		private int firstCol = -1;

		private int lastRow = -1;

		private int lastCol = -1;

		/// <summary>
		/// Shared instance with every field at -1; Set keeps it as is because equal bounds are
		/// never swapped.
		/// </summary>
		public static WSW H = new WSW(-1, -1, -1, -1, -1);

		public WSW(int sheet, int firstRow, int firstCol, int lastRow, int lastCol)
		{
			this.Set(sheet, firstRow, firstCol, lastRow, lastCol);
		}

		/// <summary>
		/// Swaps reversed bounds, e.g. first row 7 and last row 2 are stored as 2..7, so Y and the
		/// accessors can rely on first &lt;= last.
		/// </summary>
		private void Set(int sheet, int firstRow, int firstCol, int lastRow, int lastCol)
		{
			this.sheet = sheet;
			this.firstRow = firstRow;
			this.firstCol = firstCol;
			this.lastRow = lastRow;
			this.lastCol = lastCol;
			bool rowsSwapped = this.firstRow > this.lastRow;
			if (rowsSwapped)
			{
				int swap = this.firstRow;
				this.firstRow = this.lastRow;
				this.lastRow = swap;
			}
			bool colsSwapped = (this.firstCol > this.lastCol);
			if (colsSwapped)
			{
				int swap = this.firstCol;
				this.firstCol = this.lastCol;
				this.lastCol = swap;
			}
		}

		public bool Y(int sheet, int row, int col)
		{
			// Both ends are included, and the sheet index must match exactly.
			bool contains = this.sheet == sheet && row >= this.firstRow && row <= this.lastRow && col >= this.firstCol && col <= this.lastCol;
			return contains;
		}

		public int G()
		{
			int result = this.sheet;
			return result;
		}

		public int K()
		{
			int result = this.firstRow;
			return result;
		}

		public int S()
		{
			int result = this.firstCol;
			return result;
		}

		public int O()
		{
			int result = this.lastRow;
			return result;
		}

		public int i()
		{
			int result = this.lastCol;
			return result;
		}

		/// <summary>
		/// Writes WJO.n of the first column, the first row plus one, a colon, then the same for the
		/// last corner, so row 0 is written as 1.
		/// </summary>
		public override string ToString()
		{
			ckS builder = new ckS();
			builder.Mg(WJO.n(this.firstCol));
			builder.Mg(this.firstRow + 1);
			builder.Mg(":");
			builder.Mg(WJO.n(this.lastCol));
			builder.Mg(this.lastRow + 1);
			string result = builder.ToString();
			return result;
		}

		public override bool Equals(object obj)
		{
			bool isNull = obj == null;
			bool result;
			if (isNull)
			{
				result = false;
			}
			else
			{
				bool otherType = !(obj is WSW);
				if (otherType)
				{
					result = false;
				}
				else
				{
					WSW other = (WSW)obj;
					result = (other.K() == this.firstRow && other.O() == this.lastRow && other.S() == this.firstCol && other.i() == this.lastCol);
				}
			}
			return result;
		}

		public override int GetHashCode()
		{
			int result = base.GetHashCode();
			return result;
		}
	}
}
