/*
 * Holds a range record of two longs, an int size and two text buffers. The constructor creates the
 * buffers and then calls Reset. Reset sets minimum and size to -1, maximum to 0, and calls s() on
 * both buffers. Only minimum, size, label and tag have setters.
 */
namespace DataProvider
{
	internal sealed class RangeState : System.ICloneable
	{
		// Fields
		private long minimum;

		private int size;

		private long maximum;

		private TextBuffer label;

		private TextBuffer tag;

		// Constructors / destructors
		public RangeState()
		{
			label = new TextBuffer();
			tag = new TextBuffer();
			Reset();
		}

		// Methods
		public void Reset()
		{
			// minimum and size start at -1 while maximum starts at 0. Within this class, only
			// Reset assigns maximum.
			minimum = -1L;
			size = -1;
			maximum = 0L;
			label.s();
			tag.s();
		}

		public long GetMinimum()
		{
			long result = minimum;
			return result;
		}

		public void SetMinimum(long value)
		{
			minimum = value;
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

		public int GetSize()
		{
			int result = size;
			return result;
		}

		public void SetSize(int value)
		{
			size = value;
		}

		public string GetTag()
		{
			string result = tag.E();
			return result;
		}

		public void SetTag(string value)
		{
			tag.C(value);
		}

		public long GetMaximum()
		{
			long result = maximum;
			return result;
		}

		public object Clone()
		{
			// The clone copies the numbers but shares the label and tag buffers with the original.
			object result = MemberwiseClone();
			return result;
		}
	}
}
