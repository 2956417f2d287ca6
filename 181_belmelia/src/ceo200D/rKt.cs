/*
 * Holds message templates for errors raised by these classes. B builds the qd through Ge.P, using
 * the shared instance P.
 */
using System;

namespace ceo200D
{
	internal class rKt : i
	{
		private ftZ<string, string> messages = null;
		protected internal rKt()
		{
			this.messages = new ftZ<string, string>();
			this.messages.P("Column {0} is required", "");
			this.messages.P("Operator {0} not supported", "");
		}
		/// <summary>
		/// Only for the language Ge.F is the registered text used, and only when it does not
		/// satisfy eL; in every other case the input message is returned unchanged.
		/// </summary>
		public string m(string language, string message)
		{
			string text = message;
			bool flag = language.Equals(Ge.F);
			if (flag)
			{
				string text2 = this.messages.w(message);
				flag = !text2.eL();
				if (flag)
				{
					text = text2;
				}
			}
			return text;
		}
		public static qd B(string code, string message, params object[] args)
		{
			return Ge.P(rKt.P, code, message, args);
		}
		public static rKt P = new rKt();
	}
}
