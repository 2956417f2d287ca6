namespace ralvetro
{
	internal sealed class LongEntryCursor : ralvetro.UXk
	{
		private long localValue = 0;
		public LongEntryCursor(ralvetro.UXl buffer, int offset)
			: base(buffer, offset)
		{
		}
		public LongEntryCursor()
			: base()
		{
		}
		public long GetValue()
		{
			if (i == null)
			{
				return localValue;
			}
			return i.U(I + 8);
		}
		public void SetValue(long value)
		{
			if (i == null)
			{
				localValue = value;
			}
			else
			{
				i.h(I + 8, value);
			}
		}
		public static ralvetro.UXe ToBaseCursor(ralvetro.LongEntryCursor cursor)
		{
			ralvetro.UXe result = new ralvetro.UXe(cursor.i, cursor.I);
			return result;
		}
		public int Advance(int count)
		{
			// Example: I = 4 and count = 2 give I = 28.
			I += count * 12;
			return I;
		}
	}
}
