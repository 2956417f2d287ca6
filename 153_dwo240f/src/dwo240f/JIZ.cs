/*
 * Looks up text for a message in the given language. When the language equals EE.s and the
 * overrides text passes the LA.Gh check, that text replaces the message.
 */
namespace dwo240f
{
	internal class JIZ : W
	{
		private DPL<string, string> overrides = null;

		protected internal JIZ()
		{
			overrides = new DPL<string, string>();
		}

		public string s(string language, string message)
		{
			string result = message;
			if (language.Equals(EE.s))
			{
				string text = overrides.S(message);
				if (!LA.Gh(text))
				{
					result = text;
				}
			}
			string value = result;
			return value;
		}

		public static JIZ dic = new JIZ();
	}
}
