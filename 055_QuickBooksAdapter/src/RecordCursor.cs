/*
 * Keeps a record position in a local field when s is null, or otherwise at offset M + 8 through s,
 * and moves M forward in 12-unit record steps.
 */
namespace QuickBooksAdapter
{
	internal sealed class RecordCursor : RecordBase
	{
		public RecordCursor(DataTable table, int offset) : base(table, offset)
		{
		}

		public RecordCursor()
		{
		}

		public long GetPosition()
		{
			bool flag = this.s == null;
			long result;
			if (flag)
			{
				result = this.position;
			}
			else
			{
				result = this.s.W(this.M + 8);
			}
			return result;
		}

		public void SetPosition(long value)
		{
			bool flag = this.s == null;
			if (flag)
			{
				this.position = value;
			}
			else
			{
				this.s.P(this.M + 8, value);
			}
		}

		public static RecordView CreateView(RecordCursor cursor)
		{
			RecordView result = new RecordView(cursor.s, cursor.M);
			return result;
		}

		public int AdvanceRecords(int count)
		{
			// Each record takes 12 units, so a count of 3 moves M forward by 36, and the new M is
			// returned.
			this.M += count * 12;
			int result = this.M;
			return result;
		}

		private long position;
	}
}
