/*
 * Holds one reference record of two longs and six text values, each text value in its own
 * TextBuffer. The constructor creates all six buffers and then calls Reset. Reset sets start and
 * end to -1 and calls s() on each buffer. Only name, label and owner can be read back, while kind,
 * source, target, start and end have setters only.
 */
namespace DataProvider
{
	internal sealed class ReferenceState : System.ICloneable
	{
		// Fields
		private long start;

		private long end;

		private TextBuffer name;

		private TextBuffer label;

		private TextBuffer kind;

		private TextBuffer owner;

		private TextBuffer source;

		private TextBuffer target;

		// Constructors / destructors
		public ReferenceState()
		{
			name = new TextBuffer();
			label = new TextBuffer();
			kind = new TextBuffer();
			owner = new TextBuffer();
			source = new TextBuffer();
			target = new TextBuffer();
			// This call must follow the buffer constructions, because Reset calls s() on every one
			// of them.
			Reset();
		}

		// Methods
		public void Reset()
		{
			// start and end both begin at -1 after construction and after each Reset.
			start = -1L;
			end = -1L;
			name.s();
			label.s();
			kind.s();
			owner.s();
			source.s();
			target.s();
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

		public void SetKind(string value)
		{
			kind.C(value);
		}

		public string GetOwner()
		{
			string result = owner.E();
			return result;
		}

		public void SetOwner(string value)
		{
			owner.C(value);
		}

		public void SetSource(string value)
		{
			source.C(value);
		}

		public void SetTarget(string value)
		{
			target.C(value);
		}

		public void SetStart(long value)
		{
			start = value;
		}

		public void SetEnd(long value)
		{
			end = value;
		}

		public object Clone()
		{
			// Shallow copy: the clone gets its own start and end but shares all six TextBuffer
			// objects.
			object result = MemberwiseClone();
			return result;
		}
	}
}
