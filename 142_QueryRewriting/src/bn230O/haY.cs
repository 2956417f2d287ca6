/*
 * Creates this provider's errors and looks up replacement messages. E builds each error through
 * Pi.O using the shared instance V. e returns the mapped message for a code only when the category
 * equals Pi.V and the mapping is non-empty; otherwise it returns the code itself.
 */
using System;


namespace bn230O
{
	internal class haY : G
	{
		protected internal haY()
		{

			messages = new CEX<string, string>();

			messages.aK("Column {0} is required", "");
			messages.aK("Operator {0} not supported", "");
		}

		public string e(string category, string code)
		{
			string text = code;
			bool isMapped = category.Equals(Pi.V);
			if (isMapped)
			{
				string message = messages.O(code);
				bool empty = lk.fC(message);
				if (!empty)
				{
					text = message;
				}
			}
			return text;
		}

		public static YP E(string code, string message, params object[] args)
		{
			YP result = Pi.O(haY.V, code, message, args);
			return result;
		}

		private CEX<string, string> messages = null;

		public static haY V = new haY();
	}
}
