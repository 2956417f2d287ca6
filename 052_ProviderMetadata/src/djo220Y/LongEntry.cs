/*
 * Reads and writes a long held in a private field when c is null, and otherwise through c at
 * position e plus 8.
 */
using System.Windows.Forms;

namespace djo220Y
{
	internal sealed class LongEntry : bIZ
	{
		private long _value;

		public LongEntry(bOb sourceBlock, int cursor) : base(sourceBlock, cursor)
		{
		}

		public LongEntry()
		{
		}

		public long GetValue()
		{
			long result;
			if (c == null)
			{
				result = _value;
			}
			else
			{
				result = c.R(e + 8);
			}
			return result;
		}

		public void SetValue(long value)
		{
			if (c == null)
			{
				_value = value;
			}
			else
			{
				c.j(e + 8, value);
			}
		}

		public static bIY ToEntry(LongEntry entry)
		{
			return new bIY(entry.c, entry.e);
		}

		public int Advance(int count)
		{
			// Moves e forward 12 per count, so a count of 2 adds 24.
			this.e += count * 12;
			int cursor = this.e;
			return cursor;
		}
	}
}
