/*
 * Translate returns the message ID unless the language is Localizer.JapaneseLanguage and u finds a
 * value for which JJ does not hold. CreateException, used by OpenFileHandler, wraps any exception
 * in a FlattenException with code 300 and the text from yp.
 */
using System;

namespace AmazonS3Metadata
{
	internal class HdfsErrorMessages : IErrorCatalog
	{
		private MessageDictionary<string, string> messages = new MessageDictionary<string, string>();

		protected internal HdfsErrorMessages()
		{
		}

		public string Translate(string messageSource, string messageID)
		{
			string text = messageID;
			if (messageSource.Equals(Localizer.JapaneseLanguage))
			{
				string text2 = messages.u(messageID);
				if (!ResponseDecoder.JJ(text2))
				{
					text = text2;
				}
			}
			string result = text;
			return result;
		}

		public static FlattenException CreateException(Exception thr)
		{
			FlattenException result = new FlattenException("300", ResponseDecoder.yp(thr));
			return result;
		}

		public static HdfsErrorMessages Instance = new HdfsErrorMessages();
	}
}
