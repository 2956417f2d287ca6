/*
 * Holds a long index and three text values, each kept in a TextBuffer that the constructor creates
 * before it calls Reset. Reset sets index to -1 and calls s() on every buffer. Each accessor
 * passes its string straight to or from its buffer.
 */
namespace DataProvider
{
	internal sealed class HistoryState : System.ICloneable
	{
		// Fields
		private long index;

		private TextBuffer key;

		private TextBuffer value;

		private TextBuffer extra;

		// Constructors / destructors
		public HistoryState()
		{
			key = new TextBuffer();
			value = new TextBuffer();
			extra = new TextBuffer();
			Reset();
		}

		// Methods
		public void Reset()
		{
			// The index starts at -1 after construction and after every Reset, not at 0.
			index = -1L;
			key.s();
			value.s();
			extra.s();
		}

		public string GetKey()
		{
			string result = key.E();
			return result;
		}

		public void SetKey(string text)
		{
			key.C(text);
		}

		public string GetValue()
		{
			string result = value.E();
			return result;
		}

		public void SetValue(string text)
		{
			value.C(text);
		}

		public string GetExtra()
		{
			string result = extra.E();
			return result;
		}

		public void SetExtra(string text)
		{
			extra.C(text);
		}

		public long GetIndex()
		{
			long result = index;
			return result;
		}

		public void SetIndex(long position)
		{
			index = position;
		}

		public object Clone()
		{
			// The clone gets its own copy of index, but it shares the key, value and extra buffers
			// with the original.
			object result = MemberwiseClone();
			return result;
		}
	}
}
