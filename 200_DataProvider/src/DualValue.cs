/*
 * Pairs two strings, each held in a TextBuffer created by the constructor. Unlike the other state
 * records it has no Reset.
 */
namespace DataProvider
{
	internal sealed class DualValue : System.ICloneable
	{
		// Fields
		private TextBuffer primary;

		private TextBuffer secondary;

		// Constructors / destructors
		public DualValue()
		{
			primary = new TextBuffer();
			secondary = new TextBuffer();
		}

		// Methods
		public string GetPrimary()
		{
			string result = primary.E();
			return result;
		}

		public void SetPrimary(string value)
		{
			primary.C(value);
		}

		public string GetSecondary()
		{
			string result = secondary.E();
			return result;
		}

		public void SetSecondary(string value)
		{
			secondary.C(value);
		}

		public object Clone()
		{
			// The copy is shallow, so the clone and the original share both TextBuffer objects.
			object result = MemberwiseClone();
			return result;
		}
	}
}
