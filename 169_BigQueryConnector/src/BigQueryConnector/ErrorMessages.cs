using System;

namespace BigQueryConnector
{
	/// <summary>
	/// Provides a method for grabbing static messages from the message table.
	/// </summary>
	internal class ErrorMessages : ErrorResourceBase
	{
		// Create a singleton instance of this class
		public static ErrorMessages Instance = new ErrorMessages();

		private NameMap<string, string> messages = null;

		/// <summary>
		/// Hide construcor.
		/// </summary>
		protected internal ErrorMessages()
		{
			messages = new NameMap<string, string>();
			messages.Put("If you are using OAuth, you must provide the authtoken. If you are using client login, you must provide the email and password.", "OAuthを使用する場合、authtokenを指定する必要があります。クライアントログインを使用する場合、Emailとパスワードを指定する必要があります。");
			messages.Put("Authentication failed. Reenter your credentials.", "認証に失敗しました。認証情報を再入力してください。");
			messages.Put("Authentication failed: {0}", "認証に失敗しました：{0}");
			messages.Put("The Google service type must be specified for client login.", "クライアントログインにGoogleサービスのタイプを指定する必要があります。");
			messages.Put("Both the OAuth Client Id and Client Secret must be specified.", "OAuthClientIdおよびOAuthClientSecretの両方を指定する必要があります。");
			messages.Put("The token is expired. Tokens are valid for 3600 seconds.", "トークンの有効期限が切れています。有効期限は3600秒です。");
		}

		/// <summary>
		/// Find the requested English message string in the lookedup language dictionary, if available.
		/// </summary>
		/// <param name="language">the language to pull the string out of the lookedup dictionary.</param>
		/// <param name="str">the English string.</param>
		/// <returns>The message string from the lookedup message table; failing that, returns the English string as provided.</returns>
		public string Localize(string language, string str)
		{
			string result = str;
			if (language.Equals(Localization.Japanese))
			{
				string localized = messages.Get(str);
				if (!StringUtils.IsNullOrEmpty(localized))
				{
					result = localized;
				}
			}
			return result;
		}

		/// <summary>
		/// Syntax sugar. Handles message string lookup and parameter formatting.
		/// </summary>
		/// <param name="tableID">The table to look the string up in, if any.</param>
		/// <param name="msg">The English string.</param>
		/// <param name="args">The message string's format arguments.</param>
		/// <returns>the BigQueryException.</returns>
		public static BigQueryException CreateError(string tableID, string msg, params object[] args)
		{
			BigQueryException exception = Localization.CreateError(Instance, tableID, msg, args);
			return exception;
		}

		/// <summary>
		/// Syntax sugar. Handles message string lookup and parameter formatting.
		/// </summary>
		/// <param name="e">the source exception.</param>
		/// <param name="tableID">The the table to look up the string in, if any.</param>
		/// <param name="msg">The English string.</param>
		/// <param name="args">The message string's format arguments.</param>
		/// <returns>the BigQueryException.</returns>
		public static BigQueryException CreateErrorWithInner(System.Exception e, string tableID, string msg, params object[] args)
		{
			BigQueryException exception = Localization.CreateErrorWithInner(Instance, tableID, msg, e, args);
			return exception;
		}
	}
}
