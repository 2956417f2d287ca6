/*
 * Builds provider exceptions through a shared localizer whose lookup table can replace known
 * message templates for the default language.
 */
using System;

using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.data
{
	internal class JIRAErrors : IMessageLocalizer
	{
		private CaseInsensitiveMap<string, string> m_messages = null;

		protected internal JIRAErrors()
		{
			m_messages = new CaseInsensitiveMap<string, string>();
			// Both templates map to an empty string, and Localize keeps the original text when the
			// lookup is empty, so they are returned unchanged.
			m_messages.Put("Column '{0}' is required.", "");
			m_messages.Put("Operator '{0}' not supported.", "");
		}

		public string Localize(string language, string message)
		{
			string result = message;
			// Other languages are never looked up, so their messages are always returned as given.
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

		public static ProviderException Create(string code, string format, params object[] args)
		{
			return ErrorMessages.Create(Instance, code, format, args);
		}

		public static JIRAErrors Instance = new JIRAErrors();
	}
}
