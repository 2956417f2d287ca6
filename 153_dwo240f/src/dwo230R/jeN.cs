/*
 * Shared error factory and message table. The single instance w is created in the static
 * constructor and passed to yc.Y, which returns the RSBException for a code, message and
 * arguments.
 */
using System;
using MelmeTro;
using dwo230R;
using cwh230R;

namespace dwo230R
{
	internal class jeN : B
	{
		public static jeN w = null;

		static jeN()
		{
			w = new jeN();
		}

		private Nmy<string, string> messages = null;

		protected internal jeN()
		{
			messages = new Nmy<string, string>();
		}

		public static MelmeTro.RSBException I(string code, string message)
		{
			MelmeTro.RSBException error = null;
			error = g(code, message, new object[0]);
			return error;
		}

		public static MelmeTro.RSBException g(string code, string message, object[] args)
		{
			MelmeTro.RSBException error = null;
			error = yc.Y(w, code, message, args);
			return error;
		}

		public static MelmeTro.RSBException R(string message, params object[] args)
		{
			MelmeTro.RSBException error = null;
			error = yc.Y(w, "500", message, args);
			return error;
		}

		/// <summary>
		/// Returns the translation only for locale yc.u when the entry is non-empty; otherwise the
		/// message is unchanged. The locale must not be null, because Equals is called on it.
		/// </summary>
		public string l(string locale, string message)
		{
			string result, translated, text;
			result = message;
			bool skip = !locale.Equals(yc.u);
			if (!skip)
			{
				translated = messages.b(message);
				skip = KK.aG(translated);
				if (!skip)
				{
					result = translated;
				}
			}

			text = result;
			return text;
		}
	}

}
