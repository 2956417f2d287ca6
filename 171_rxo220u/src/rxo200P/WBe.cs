/*
 * Singleton message table used to localize error text. The constructor registers four English
 * messages, each with an empty translation. f returns the stored translation only when the
 * language equals OV.l and the translation is non-empty; otherwise it returns the message
 * unchanged. n builds an HB through OV.J using this table.
 */
using System;

namespace rxo200P
{
	internal class WBe : F
	{
		public static WBe X = new WBe();

		private iii<string, string> messages;

		private WBe()
		{
			this.messages = new iii<string, string>();
			this.messages.d("Column {0} is required", "");
			this.messages.d("Operator {0} not supported", "");
			this.messages.d("The query field is not specified. When selecting files/folders without an Id, a query or a name to search by is required.", "");
			this.messages.d("When specifying the {0} you should also specify a search term.", "");
		}

		public string f(string language, string message)
		{
			string text = message;
			if (language.Equals(OV.l))
			{
				string translated = this.messages.F(message);
				// An empty translation falls back to the original message, so with the values
				// registered here f returns its input.
				if (!LF.Sk(translated))
				{
					text = translated;
				}
			}
			string result = text;
			return result;
		}

		public static HB n(string code, string message, params object[] args)
		{
			HB error = OV.J(WBe.X, code, message, args);
			return error;
		}
	}
}
