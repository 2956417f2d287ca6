/*
 * Holds one record of two integer counters and three text values. Each text value lives in its own
 * TextBuffer, which the constructor creates once and the class keeps for its whole life. Reset
 * sets both integers to zero and calls s() on every buffer. The accessors pass strings straight to
 * and from those buffers.
 */
namespace DataProvider
{
	internal sealed class CursorState : System.ICloneable
	{
		// Fields
		private int count;

		private int extra;

		private TextBuffer name;

		private TextBuffer label;

		private TextBuffer note;

		// Constructors / destructors
		public CursorState()
		{
			name = new TextBuffer();
			label = new TextBuffer();
			note = new TextBuffer();
			// Reset calls s() on each buffer, so it can only run after all three buffers have been
			// created above.
			Reset();
		}

		// Methods
		public void Reset()
		{
			count = 0;
			extra = 0;
			name.s();
			label.s();
			note.s();
		}

		public string GetName()
		{
			string result = name.E();
			return result;
		}

		public void SetName(string value)
		{
			name.C(value);
		}

		public string GetLabel()
		{
			string result = label.E();
			return result;
		}

		public void SetLabel(string value)
		{
			label.C(value);
		}

		public string GetNote()
		{
			string result = note.E();
			return result;
		}

		public void SetNote(string value)
		{
			note.C(value);
		}

		public int GetCount()
		{
			int result = count;
			return result;
		}

		public void SetCount(int value)
		{
			count = value;
		}

		public object Clone()
		{
			// MemberwiseClone makes a shallow copy: the integers are copied, but the clone holds
			// the same three TextBuffer objects as the original.
			object result = MemberwiseClone();
			return result;
		}
	}
}
