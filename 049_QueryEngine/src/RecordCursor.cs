/*
 * Reads and writes a long value at offset x plus 8, falling back to a local field whenever base.q
 * is null.
 */
namespace QueryEngine
{
	internal sealed class RecordCursor : CursorBase
	{
		public RecordCursor(SourceStream b, int c) : base(b, c)
		{
		}

		public RecordCursor()
		{
		}

		public long ReadValue()
		{
			bool flag = base.q == null;
			long result;
			if (flag)
			{
				result = this.localValue;
			}
			else
			{
				result = base.q.f(this.x + 8);
			}
			return result;
		}

		public void WriteValue(long b)
		{
			bool flag = base.q == null;
			if (flag)
			{
				this.localValue = b;
			}
			else
			{
				base.q.i(this.x + 8, b);
			}
		}

		public static RecordLocation ToLocation(RecordCursor b)
		{
			return new RecordLocation(b.q, b.x);
		}

		public int Advance(int b)
		{
			// Each step is 12 units, so Advance(2) from offset 0 returns 24.
			this.x += b * 12;
			return this.x;
		}

		private long localValue;
	}
}
