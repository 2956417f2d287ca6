/*
 * Holds the error-message source for this code. t builds an lfR through lcx.d with the shared
 * instance O, and UL replaces a message with its entry in messages.
 */
using System;
using melmetro;
using rsscommon;

namespace cy160x
{
	internal class lKe : KH
	{
		protected internal lKe()
		{
			this.messages = new lbG<string, string>();
			this.messages.Y("Column {0} is required", "");
		}
		public string UL(string language, string message)
		{
			string text = message;
			// A lookup happens only when language equals lcx.y; any other language, or a message
			// with no entry, returns the message unchanged.
			bool flag = !language.Equals(lcx.y);
			if (!flag)
			{
				string translated = this.messages.j(message);
				bool flag2 = translated != null;
				if (flag2)
				{
					text = translated;
				}
			}
			string result = text;
			return result;
		}

		public static lfR t(string code, string message, params object[] args)
		{
			lfR result = lcx.d(lKe.O, code, message, args);
			return result;
		}

		private lbG<string, string> messages = null;

		public static lKe O = new lKe();
	}
}
