/*
 * Builds provider exceptions for Atlassian site lookups through its own localizer, using the same
 * default-language table lookup as JIRAErrors.
 */
using System;

using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.data
{
	internal class JIRASiteErrors : IMessageLocalizer
	{
		private CaseInsensitiveMap<string, string> m_messages = null;

		protected internal JIRASiteErrors()
		{
			m_messages = new CaseInsensitiveMap<string, string>();
			// The empty replacement means Localize returns this template unchanged.
			m_messages.Put("Could not find the Cloud Id for the {0} Atlassian site.", "");
		}

		public static ProviderException Create(string code, string format, params object[] args)
		{
			return ErrorMessages.Create(Instance, code, format, args);
		}

		public string Localize(string language, string message)
		{
			string result = message;
			// A lookup happens only for the default language; any other language returns the
			// message as given.
			if (language.Equals(ErrorMessages.DefaultLanguage))
			{
				string translated = m_messages.Get(message);
				if (!Utils.IsNullOrEmpty(translated))
				{
					result = translated;
				}
			}
			return result;
		}

		public static JIRASiteErrors Instance = new JIRASiteErrors();
	}
}
