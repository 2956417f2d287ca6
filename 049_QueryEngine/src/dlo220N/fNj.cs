/*
 * Message catalogue for errors. m passes code, message and args to oLU.c together with the shared
 * instance n. The constructor registers four keys with empty values, and oA returns null for every
 * key and language.
 */
using System;
using dlo220N;

namespace dlo220N
{
	internal class fNj : oUB
	{
		public static oEj m(String code, String message, params object[] args)
		{ return oLU.c(fNj.n, code, message, args); }
		public static fNj n = new fNj();
		private QAN<String, String> messages;

		public fNj()
		{
			this.messages = new QAN<String, String>();
			this.messages.h("Column {0} is required", "");
			this.messages.h("Operator {0} not supported", "");
			this.messages.h("The query field is not specified.", "");
			this.messages.h("When specifying the {0} you should also specify a search term.", "");
		}

		public string oA(string key, string language)
		{
			string result = null;
			return result;
		}
	}
}
