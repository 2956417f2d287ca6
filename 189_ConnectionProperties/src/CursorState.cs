/*
 * Holds a cursor record: anchor, depth and total numbers plus name and value text, each with a
 * getter and setter. The constructor calls Reset, so anchor and depth start at -1 and total at 0.
 */
namespace ConnectionProperties
{
	using System;

	internal sealed class CursorState : ICloneable
	{
		public CursorState()
		{
			Reset();
		}

		public void Reset()
		{
			anchor = -1L;
			depth = -1;
			total = 0L;
			name.a();
			value.a();
		}

		public long GetAnchor()
		{
			return anchor;
		}

		public void SetAnchor(long newAnchor)
		{
			anchor = newAnchor;
		}

		public string GetName()
		{
			return name.w();
		}

		public void SetName(string newName)
		{
			name.B(newName);
		}

		public int GetDepth()
		{
			return depth;
		}

		public void SetDepth(int newDepth)
		{
			depth = newDepth;
		}

		public string GetValue()
		{
			return value.w();
		}

		public void SetValue(string newValue)
		{
			value.B(newValue);
		}

		public long GetTotal()
		{
			return total;
		}

		public void SetTotal(long newTotal)
		{
			total = newTotal;
		}

		public object Clone()
		{
			// Shallow copy: the clone gets its own numbers but shares the source's name and value
			// builders.
			return MemberwiseClone();
		}

		private long anchor;

		private int depth;

		private long total;

		private TextBuilder name = new TextBuilder();

		private TextBuilder value = new TextBuilder();
	}
}
