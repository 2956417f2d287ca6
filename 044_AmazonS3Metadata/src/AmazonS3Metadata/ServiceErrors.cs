/*
 * Builds FlattenException errors through Localizer and supplies replacement message text by
 * template. The single Instance is made by a private constructor that loads two templates.
 * CreateError passes that instance as an IErrorCatalog, together with the code, message and args,
 * to Localizer.CreateError.
 */
using System;
using System.Linq.Expressions;

namespace AmazonS3Metadata
{
	internal class ServiceErrors : IErrorCatalog
	{
		/// <summary>
		/// Each key is a short template with one placeholder, {0}. Each value is a longer text that
		/// uses both {0} and {1}.
		/// </summary>
		private MessageDictionary<string, string> messages = new MessageDictionary<string, string>();

		private ServiceErrors()
		{
			messages.dC("Column {0} is required", "The specified table {0} has a required column {1} that was not provided.");
			messages.dC("Operator {0} not supported", "The operator {0} is not supported on the column {1}. Please check your query for unsupported operators.");
		}

		public static FlattenException CreateError(string code, string message, params object[] args)
		{
			FlattenException result = Localizer.CreateError((IErrorCatalog)Instance, code, message, args);
			return result;
		}

		/// <summary>
		/// Returns message unchanged unless language equals Localizer.JapaneseLanguage and JJ is
		/// false for the text messages.u returns. A null language throws NullReferenceException at
		/// Equals.
		/// </summary>
		public string TranslateMessage(string language, string message)
		{
			string result = message;
			bool check = !language.Equals(Localizer.JapaneseLanguage);
			if (!check)
			{
				string translated = messages.u(message);
				check = ResponseDecoder.JJ(translated);
				if (!check)
				{
					result = translated;
				}
			}

			return result;
		}

		/// <summary>
		/// Set when the type initializes, through the private constructor, so CreateError always
		/// has a catalog to pass.
		/// </summary>
		public static ServiceErrors Instance = new ServiceErrors();
	}
}
