/*
 * Creates FlattenException errors through Localizer, using one private static instance as the
 * message catalog. GetMessage returns the message it was given unless the language equals
 * Localizer.JapaneseLanguage and ResponseDecoder.JJ returns false for the dictionary's entry. In
 * that case the entry is returned instead.
 */
namespace AmazonS3Metadata
{
	internal class ErrorFactory : IErrorCatalog
	{
		private MessageDictionary<string, string> messages;

		private ErrorFactory()
		{
			messages = new MessageDictionary<string, string>();

			messages.dC("Column {0} is required", "");

			messages.dC("Operator {0} not supported", "");
		}

		public static FlattenException CreateError(string code, string message, params object[] args)
		{
			FlattenException error;

			error = Localizer.CreateError(Instance, code, message, args);

			return error;
		}

		public string GetMessage(string language, string message)
		{
			string value = message;

			string translated;

			bool test1 = !language.Equals(Localizer.JapaneseLanguage);

			if (!test1)
			{
				translated = messages.u(message);

				test1 = ResponseDecoder.JJ(translated);

				if (!test1)
				{
					value = translated;
				}
			}

			return value;
		}

		private static ErrorFactory Instance = new ErrorFactory();
	}
}
