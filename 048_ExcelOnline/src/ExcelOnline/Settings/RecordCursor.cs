/*
 * Stores a long either in a local field, when r is null, or through r at L + 8; Advance steps L in
 * 12-unit strides.
 */
namespace ExcelOnline.Settings
{
	internal sealed class RecordCursor : RecordBase
	{
		private long value;

		public RecordCursor(RecordFile reader, int offset) : base(reader, offset)
		{
		}

		public RecordCursor()
		{
		}

		public long ReadValue()
		{
			long result;
			bool flag = r == null;
			if (flag)
			{
				result = value;
			}
			else
			{
				result = r.o(this.L + 8);
			}
			return result;
		}

		public void WriteValue(long n)
		{
			bool flag = r == null;
			if (flag)
			{
				value = n;
			}
			else
			{
				r.o(this.L + 8, n);
			}
		}

		public static RecordView CreateView(RecordCursor f)
		{
			RecordView result = new RecordView(f.r, f.L);
			return result;
		}

		public int Advance(int a)
		{
			// Example: with L at 24, Advance(2) sets L to 48 and returns 48.
			this.L += a * 12;
			int l = this.L;
			return l;
		}
	}
}
