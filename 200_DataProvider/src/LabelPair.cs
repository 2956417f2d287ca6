/*
 * Pairs a name and a label, each held in a TextBuffer created by the constructor. There is no
 * Reset.
 */
namespace DataProvider
{
	internal sealed class LabelPair : System.ICloneable
	{
		// Fields
		private TextBuffer name;

		private TextBuffer label;

		// Constructors / destructors
		public LabelPair()
		{
			name = new TextBuffer();
			label = new TextBuffer();
		}

		// Methods
		public string GetName()
		{
			string result = this.name.E();
			return result;
		}

		public void SetName(string value)
		{
			this.name.C(value);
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

		public object Clone()
		{
			// The copy is shallow, so the clone and the original share both buffers.
			object result = MemberwiseClone();
			return result;
		}
	}
}
