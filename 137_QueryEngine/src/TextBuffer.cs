/*
 * Holds one string that is never null, because SetText stores "" for null; the int-returning
 * setters always return 0.
 */
namespace QueryEngine
{
	internal sealed class TextBuffer
	{
		private string text = "";
		
		public int Length()
		{
			int iResult = text.Length;
			return iResult;
		}

		public int Clear()
		{
			text = "";
			int iOK = 0;
			return iOK;
		}

		public string GetText()
		{
			string sResult = text;
			return sResult;
		}

		public int SetText(string value)
		{
			text = value == null ? "" : value;
			int iOK = 0;
			return iOK;
		}
	}
}
