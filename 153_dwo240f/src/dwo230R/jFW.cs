/*
 * Holds one shared message table. l returns the table's entry only when locale equals yc.u and
 * that entry is non-empty; in every other case the message comes back unchanged.
 */
using System;
using MelmeTro;
using dwo230R;
using cwh230R;

namespace dwo230R
{
	internal class jFW : B
	{
		protected internal jFW()
		{
			messages = new Nmy<string, string>();
		}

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

		private Nmy<string, string> messages = null;

		public static jFW b = new jFW();
	}

}
