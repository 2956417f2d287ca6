/*
 * Wraps one string field that starts empty; every change replaces the field, and GetText, GetValue
 * and GetContent all return that same reference.
 */
namespace ConnectionProperties
{
	internal sealed class MutableString
	{
		public int Length()
		{
			return psBuffer_.Length;
		}
		public int Clear()
		{
			psBuffer_ = "";
			return 0;
		}
		public string GetText()
		{
			return psBuffer_;
		}
		public string GetValue()
		{
			return psBuffer_;
		}
		public string GetContent()
		{
			return psBuffer_;
		}
		public int SetText(string psValue)
		{
			// Mapping null to "" keeps Length from meeting a null field after SetText.
			psBuffer_ = (psValue == null) ? "" : psValue;
			return 0;
		}
		public int CopyFrom(MutableString other)
		{
			psBuffer_ = other.GetContent();
			return 0;
		}
		public int Append(string psValue)
		{
			// C# treats a null operand as empty here, so appending null leaves the text unchanged.
			psBuffer_ = psBuffer_ + psValue;
			return 0;
		}

		// ***************************** attributes *****************************
		private string psBuffer_ = "";
	}
}
