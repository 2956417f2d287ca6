/*
 * Holds one shared table that maps English message text to a Japanese translation, with each
 * message looked up by its exact text. Localize swaps in the translation only for one language and
 * otherwise returns the text unchanged. Format and CreateException hand the shared instance to
 * Localizer, so formatted messages and configuration errors are built from the same table.
 */
using System;

namespace SalesforceConnector {
	internal class ErrorMessages : ResourceBase {
        /// <summary>
        /// Set once by the static constructor, so it exists before Format or CreateException can
        /// pass it on.
        /// </summary>
        public static ErrorMessages Instance;

        static ErrorMessages() {
            Instance = new ErrorMessages();
        }

		/// <summary>
		/// Keys are the full English messages, placeholders included, so a caller's text must match
		/// character for character or no translation is found. Several entries map a message to the
		/// same English text, which leaves that message unchanged when localized.
		/// </summary>
		private ConnectorTypeMap<string, string> translations = null;

		/// <summary>
		/// Each instance builds its own full table here, but the static helpers only ever use the
		/// shared Instance.
		/// </summary>
		protected internal ErrorMessages() {
			translations = new ConnectorTypeMap<string, string>();
			
			translations.hA("The 'objectname' input attribute must be specified.", "'objectname'入力属性を指定する必要があります。");
			translations.hA("The 'convertedstatus' input attribute must be specified.", "'convertedstatus'入力属性を指定する必要があります。");
			translations.hA("The 'leadid' input attribute must be specified.", "'leadid'入力属性を指定する必要があります。");
			translations.hA("The 'ownerid' input attribute must be specified.", "'ownerid'入力属性を指定する必要があります。");
			translations.hA("Unable to login. Please check the Login Url.", "ログインできません。ログインUrlをご確認ください。");
			translations.hA("Invalid action type.", "無効なアクションタイプです。");
			translations.hA("Login failed: You must provide a user and password to login.", "ログインに失敗しました。ユーザー名・パスワードを入力する必要があります。");
			translations.hA("The number of input rows does not match the number of input id's! Please make sure that there is an id for each updated row.", "入力行の数が入力IDの数と一致していません！更新した各行に対してIDが存在していることをご確認ください。");
			translations.hA("The count of fileData does not match with count of fileAttachments.", "fileDataの数がfileAttachmentsの数と一致していません。");
			translations.hA("Server URL or Session ID are not defined.", "Server URLまたはSession IDが定義されていません。");
			translations.hA("You must set an ExternalIdColumn to perform an Upsert action.", "Upsert操作を実行するには、ExternalIdColumnを設定する必要があります。");
			translations.hA("Invalid action. Action must be either insert, update, upsert, or delete.", "無効なアクションです。挿入、更新、upsert、削除のアクションタイプのみが使用できます。");
			translations.hA("The 'id' input attribute must be specified.", "'id'入力属性を指定する必要があります。");
			// This key is worded differently from the earlier 'objectname' entry, but both share
			// one translation, so both wordings localize alike.
			translations.hA("The input attribute 'objectname' must be specified.", "'objectname'入力属性を指定する必要があります。");
			translations.hA("Get authentication cookies failed, please check your username and password.", "認証クッキーの取得に失敗しました。ユーザー名・パスワードをご確認ください。");
			translations.hA("The 'startdate' or 'enddate' input attribute must be specified.", "'startdate'または'enddate'入力属性を指定する必要があります。");

			// Translations keep every placeholder of their key, such as {0} here and {0} and {1}
			// further down.
			translations.hA("The response received from Salesforce was invalid. XPath: {0}",
				"Salesforceから受信された応答が無効です。 XPath: {0}");

			translations.hA("The 'query' input attribute must be specified.", "'query'入力属性を指定する必要があります。");
			translations.hA("The 'querylocator' input attribute must be specified.", "'querylocator'入力属性を指定する必要があります。");
			translations.hA("{0} The description was: {1}", "{0} 説明：{1}");

			translations.hA("Could not understand the response from Salesforce! Try to enable logging for more information.", 
				"Salesforceからの応答が理解できません！詳細については、ログ機能を有効にしてください。");

			translations.hA("Internal MelmeTro error: ctx is null in call to ExecSoapService", "内部RSSBusエラー：ctxはExecSoapServiceへの呼び出しにnullです。");
			translations.hA("Unable to process SOAP response, conversion from byte to string failed.", "SOAP応答が処理できません。バイトから文字列への変換に失敗しました。");
			translations.hA("The Location connection property is required if the WriteToFile input is set to true.", "The Location connection property is required if the WriteToFile input is set to true.");
			translations.hA("The table name is null or empty.", "The table name is null or empty.");
			translations.hA("An error occurred when writing to the file: {0}", "An error occurred when writing to the file: {0}");

			translations.hA("Login failed: You must provide the OAuth Token Endpoint for SSO authentication.", "Login failed: You must provide the OAuth Token Endpoint for SSO authentication.");

			translations.hA("Login failed: '{0}' is not a supported Identity Provider.", "Login failed: '{0}' is not a supported Identity Provider.");
			translations.hA("SSO Login failed: '{0}'.", "SSO Login failed: '{0}'.");
			translations.hA("Failed to get SAMLReponse Assertion: '{0}'", "Failed to get SAMLReponse Assertion: '{0}'");
			translations.hA("Failed to get Access Token: '{0}'", "Failed to get Access Token: '{0}'");
			translations.hA("Failed to access Identity Url: '{0}'", "Failed to access Identity Url: '{0}'");

			translations.hA("Failed to parse report filter [{0}].", "Failed to parse report filter [{0}].");
			translations.hA("Bulk query timeout expired.", "Bulk query timeout expired.");
			translations.hA("You must provide a correct IDPName as following options: onelogin(default), pingfederate, okta, adfs.", "You must provide a correct IDPName as following options: onelogin(default), pingfederate, okta, adfs.");
		}

		/// <summary>
		/// Starts from the given text and replaces it only when language equals Localizer.g and the
		/// lookup gives a value for which SafeStringUtil.Pd is false. Any other language, an
		/// unknown key or such a value returns the text as passed. A null language throws on the
		/// Equals call.
		/// </summary>
		public string Localize(string language, string text) {
			string result = text;

			if (language.Equals(Localizer.g)) {
				string translated = translations.U(text);
				if (SafeStringUtil.Pd(translated) == false) {
					result = translated;
				}
			}

			string localized = result;
			return localized;
		}

        /// <summary>
        /// Passes the shared instance, the message and the arguments to Localizer.S and returns its
        /// string.
        /// </summary>
        public static string Format(string message, params object[] args) {
            string formatted = Localizer.S(Instance, message, args);
            return formatted;
        }

        /// <summary>
        /// Builds the error through Localizer.a with the shared instance, the code and the message.
        /// The caller throws it, as in 'throw ErrorMessages.CreateException(...)'.
        /// </summary>
        public static ConfigurationError CreateException(string code, string message, params object[] args) {
            ConfigurationError exception = Localizer.a(Instance, code, message, args);
            return exception;
        }

	}
}
