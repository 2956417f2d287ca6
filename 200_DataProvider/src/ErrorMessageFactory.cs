/*
 * Provides one shared factory that builds DetailedException instances through
 * Messages.CreateException. It can also swap a message template for a stored translation when the
 * requested language is Messages.SupportedLanguage.
 */
namespace DataProvider
{
	internal class ErrorMessageFactory : SettingsBase
	{
		private ConnectionProperties<string, string> translations;

		public static ErrorMessageFactory Instance = new ErrorMessageFactory();

		private ErrorMessageFactory()
		{
			translations = new ConnectionProperties<string, string>();
			translations.I("Column {0} is required", "");
			translations.I("Operator {0} not supported", "");
		}

		public static DetailedException CreateError(string code, string message, params object[] args)
		{
			return Messages.CreateException(Instance, code, message, args);
		}

		public string ResolveMessage(string language, string message)
		{
			string result = message;
			// language must not be null, since Equals is called on it; any other language keeps
			// the original message.
			if (language.Equals(Messages.SupportedLanguage))
			{
				string translated = translations.j(message);
				if (!StringUtil.vO(translated))
				{
					result = translated;
				}
			}
			return result;
		}
	}
}
