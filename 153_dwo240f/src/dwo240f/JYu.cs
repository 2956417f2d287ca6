/*
 * Builds RSBExceptions through EE.M, using the shared dii instance as the message source. It also
 * resolves per-language message overrides, as JIZ does. Eh fixes the code at "500", and EX passes
 * no format arguments.
 */
using System;

namespace dwo240f
{
	internal class JYu : W
	{
		public static JYu dii;

		static JYu()
		{
			dii = new JYu();
		}

		private DPL<string, string> overrides = null;

		protected internal JYu()
		{
			overrides = new DPL<string, string>();
		}

		public static MelmeTro.RSBException EX(string code, string message)
		{
			MelmeTro.RSBException error = Q(code, message, new object[0]);
			return error;
		}

		public static MelmeTro.RSBException Q(string code, string message, object[] args)
		{
			MelmeTro.RSBException error = EE.M(dii, code, message, args);
			return error;
		}
		public static MelmeTro.RSBException Eh(string message, params object[] args)
		{
			MelmeTro.RSBException error = EE.M(dii, "500", message, args);
			return error;
		}

		/// <summary>
		/// Returns the override when the language equals EE.s and the override passes the LA.Gh
		/// check; otherwise it returns the message unchanged.
		/// </summary>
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
	}
}
