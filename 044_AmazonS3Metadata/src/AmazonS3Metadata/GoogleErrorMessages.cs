/*
 * Keeps Japanese versions of the English error messages raised by the Google OAuth code, shared
 * through the static Instance. CreateException hands this catalog, a name, the English text and
 * its arguments to Localizer.CreateError. Translate returns the English text unless the language
 * is Localizer.JapaneseLanguage and u gives a value for which JJ does not hold.
 */
using System;

namespace AmazonS3Metadata
{
	internal class GoogleErrorMessages : IErrorCatalog
	{
		private MessageDictionary<string, string> messages = new MessageDictionary<string, string>();

		protected internal GoogleErrorMessages()
		{
			messages.dC("If you are using OAuth, you must provide the authtoken. If you are using client login, you must provide the email and password.", "OAuthを使用する場合、authtokenを指定する必要があります。クライアントログインを使用する場合、Emailとパスワードを指定する必要があります。");
			messages.dC("Authentication failed. Reenter your credentials.", "認証に失敗しました。認証情報を再入力してください。");
			messages.dC("Authentication failed: {0}", "認証に失敗しました：{0}");
			messages.dC("The Google service type must be specified for client login.", "クライアントログインにGoogleサービスのタイプを指定する必要があります。");
			messages.dC("Both the OAuth Client Id and Client Secret must be specified.", "OAuthClientIdおよびOAuthClientSecretの両方を指定する必要があります。");
			messages.dC("The token is expired. Tokens are valid for 3600 seconds.", "トークンの有効期限が切れています。有効期限は3600秒です。");
		}

		/// <summary>
		/// The English text is both the lookup key and the fallback, so callers must pass it
		/// exactly as registered, placeholders such as {0} included.
		/// </summary>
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

		public static FlattenException CreateException(string name, string messageText, params object[] arguments)
		{
			return Localizer.CreateError(Instance, name, messageText, arguments);
		}

		public static GoogleErrorMessages Instance = new GoogleErrorMessages();
	}
}
