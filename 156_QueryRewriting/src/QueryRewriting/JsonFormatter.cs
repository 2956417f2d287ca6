namespace QueryRewriting
{
	// I am a module that formats text characters for use in JSON output.
	internal class JsonFormatter
	{
		// Method that returns the JSON formatted text of the value.
		public string Format(string text)
		{
			// The one-argument form uses false for the option.
			string e = this.Format(text, false);
			return e;
		}
		// Method that returns the JSON formatted text of the value.
		public string Format(string text, bool option)
		{
			string f;
			try
			{
				// A null or empty text gives the empty string.
				bool g = StringUtil2.CZ(text);
				if (!g)
				{
					StringUtil2.Uy(text, option, this.buffer);
				}
				f = this.buffer.ToString();
			}
			finally
			{
				// The shared buffer is cleared even when formatting throws, so the next call
				// starts empty; this makes one instance unsafe to use from several threads at
				// once.
				this.buffer.k(0);
			}
			return f;
		}

		// I am a string appender.
		private TextBuilder buffer = new TextBuilder();

		public JsonFormatter()
		{
		}
	}
}
