/*
 * Exposes paired values and names as rows. At each position, column 0 gives the stored value and
 * any other column gives a type 16 UHc holding the name at the same position. It can be rewound
 * only to -1, and qE drops both lists.
 */
using cNU;
using cQU;
using cfv;
using cLZ;
using cLr;
using UHg;
using UHR;
using UIk;
namespace ConnectionProperties
{
	internal sealed class UnpivotRows : QueryResult
	{
		private ElementList<string> names;
		private ElementList<IValueNode> values;
		private ColumnInfo[] columns;
		private int position = -1;
		public UnpivotRows(ElementList<string> names, ElementList<IValueNode> values, ColumnInfo[] columns)
		{
			this.names = names;
			this.values = values;
			this.columns = columns;
		}
		public bool qT()
		{
			return false;
		}
		public bool qn()
		{
			// Example: with 3 values, positions 0, 1 and 2 are reached, and the fourth call
			// returns false without moving.
			bool hasNext = (this.position + 1) < this.values.fs();
			bool result;
			if (!hasNext)
			{
				result = false;
			}
			else
			{
				this.position++;
				result = true;
			}
			return result;
		}
		public bool qZ(int target)
		{
			bool result;
			if (target == -1)
			{
				this.position = -1;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public void qE()
		{
			this.names = null;
			this.values = null;
		}
		public ColumnInfo[] qc()
		{
			return this.columns;
		}
		public object MO(int index)
		{
			// Before the first qn the position is -1, so null is returned.
			bool inRange = this.position >= 0 && this.position < this.values.fs();
			object result;
			if (!inRange)
			{
				result = null;
			}
			else
			{
				result = ((index == 0) ? this.values.Kf(this.position) : new UHc(this.names.Kf(this.position), 16, false));
			}
			return result;
		}
		public object Jn(int index, int length)
		{
			object result = this.MO(index);
			return result;
		}
		public int qh()
		{
			return this.columns.Length;
		}
		public int qR()
		{
			int result = 0;
			return result;
		}
		public void MY(IPathWriter writer)
		{
		}
	}
}
