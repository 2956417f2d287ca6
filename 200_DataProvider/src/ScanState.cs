/*
 * Holds mutable scan settings: start, step, end and limit, plus the current text, code and
 * character, each behind a plain getter and setter with no logic of its own.
 */
namespace DataProvider
{
	internal sealed class ScanState : BaseComponent
	{

		/// <summary>
		/// The defaults are start 0, step 1, end and limit -1, code 0 and character '\0'. Text
		/// starts as an empty string, not null.
		/// </summary>
		public ScanState()
		{
			this.start = 0;
			this.step = 1;
			this.end = -1;
			this.limit = -1;
			this.code = 0;
			this.character = '\0';
		}

		public int GetCode()
		{
			int value = this.code;
			return value;
		}

		/// <summary>
		/// The char is widened to int when stored, so GetCode returns its numeric value.
		/// </summary>
		public void SetCode(char value)
		{
			this.code = value;
		}

		public char GetCharacter()
		{
			char value = this.character;
			return value;
		}

		public void SetCharacter(char value)
		{
			this.character = value;
		}

		/// <summary>
		/// Returns the text set by SetText.
		/// </summary>
		public string GetPath()
		{
			string obj = this.text;
			return obj;
		}

		public void SetText(string value)
		{
			this.text = value;
		}

		/// <summary>
		/// Returns the start value set by SetStart.
		/// </summary>
		public int IsEnabled()
		{
			int value = this.start;
			return value;
		}

		public void SetStart(int value)
		{
			this.start = value;
		}

		public int GetEnd()
		{
			int value = this.end;
			return value;
		}

		public void SetEnd(int value)
		{
			this.end = value;
		}

		public int GetLimit()
		{
			int value = this.limit;
			return value;
		}

		public void SetLimit(int value)
		{
			this.limit = value;
		}

		public int GetStep()
		{
			int value = this.step;
			return value;
		}

		public void SetStep(int value)
		{
			this.step = value;
		}

		private string text = "";

		private int code;

		private char character;

		private int start;

		private int step;

		private int end;

		private int limit;
	}
}
