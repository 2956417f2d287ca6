/*
 * Holds one process-wide table of English error messages and their Japanese translations, and
 * exposes static Format and CreateException helpers that pass the shared Instance to
 * MessageFormatter. Localize replaces a message only when the requested language equals
 * MessageFormatter.A and the table holds an entry for that exact English text. Any other text,
 * including messages used elsewhere that have no entry, is returned unchanged.
 */
namespace SalesforceConnector {
using System;
using System.CodeDom.Compiler;
using System.Security;
    internal class ErrorMessages : DataErrorBase {
        private LookupMap<string,string> translations = null;
        /// <summary>
        /// Created once by the static constructor, so Format and CreateException always pass the
        /// same populated table.
        /// </summary>
        public static ErrorMessages Instance;

        static ErrorMessages() {
            Instance = new ErrorMessages();
        }

        /// <summary>
        /// Keys must match the English text passed to CreateException or Format character for
        /// character, including escaped quotes and {0} placeholders. For example, the objectname
        /// and startdate messages thrown by the deleted-records loader are both present. Two
        /// different wordings of the objectname message map to the same translation, so both
        /// wordings localize.
        /// </summary>
        protected internal ErrorMessages() {
            this.translations = new LookupMap<string,string>();
            this.translations.aS("The \'objectname\' input attribute must be specified.", "\'objectname\'入力属性を指定する必要があります。"
                );
            this.translations.aS("The \'convertedstatus\' input attribute must be specified.", "\'convertedstatus\'入力属性を指定する必要があります。"
                    );
            this.translations.aS("The \'leadid\' input attribute must be specified.", "\'leadid\'入力属性を指定する必要があります。");
            this.translations.aS("The \'ownerid\' input attribute must be specified.", "\'ownerid\'入力属性を指定する必要があります。");
            this.translations.aS("Unable to login. Please check the Login Url.", "ログインできません。ログインUrlをご確認ください。");
            this.translations.aS("Invalid action type.", "無効なアクションタイプです。");
            this.translations.aS("Login failed: You must provide a user and password to login.", "ログインに失敗しました。ユーザー名・パスワードを入力する必要があります。"
                    );
            this.translations.aS("The number of input rows does not match the number of input id\'s! Please make sure that there is an id for each updated row."
                    , "入力行の数が入力IDの数と一致していません！更新した各行に対してIDが存在していることをご確認ください。");
            this.translations.aS("The count of fileData does not match with count of fileAttachments.", "fileDataの数がfileAttachmentsの数と一致していません。"
                    );
            this.translations.aS("Server URL or Session ID are not defined.", "Server URLまたはSession IDが定義されていません。");
            this.translations.aS("You must set an ExternalIdColumn to perform an Upsert action.", "Upsert操作を実行するには、ExternalIdColumnを設定する必要があります。"
                    );
            this.translations.aS("Invalid action. Action must be either insert, update, upsert, or delete.", "無効なアクションです。挿入、更新、upsert、削除のアクションタイプのみが使用できます。"
                    );
            this.translations.aS("The \'id\' input attribute must be specified.", "\'id\'入力属性を指定する必要があります。");
            this.translations.aS("The input attribute \'objectname\' must be specified.", "\'objectname\'入力属性を指定する必要があります。"
                    );
            this.translations.aS("Get authentication cookies failed, please check your username and password.", "認証クッキーの取得に失敗しました。ユーザー名・パスワードをご確認ください。"
                    );
            this.translations.aS("The \'startdate\' or \'enddate\' input attribute must be specified.", "\'startdate\'または\'enddate\'入力属性を指定する必要があります。"
                    );
            // The translation keeps the {0} slot, so the XPath argument can still be inserted
            // after the text is translated.
            this.translations.aS("The response received from Salesforce was invalid. XPath: {0}", "Salesforceから受信された応答が無効です。 XPath: {0}"
                );
            this.translations.aS("The \'query\' input attribute must be specified.", "\'query\'入力属性を指定する必要があります。");
            this.translations.aS("The \'querylocator\' input attribute must be specified.", "\'querylocator\'入力属性を指定する必要があります。"
                    );
            // This entry translates only the joining text; the {0} and {1} values inserted into it
            // are not translated through this table.
            this.translations.aS("{0} The description was: {1}", "{0} 説明：{1}");
            this.translations.aS("Could not understand the response from Salesforce! Try to enable logging for more information.", "Salesforceからの応答が理解できません！詳細については、ログ機能を有効にしてください。"
                    );
            this.translations.aS("Internal MelmeTro error: ctx is null in call to ExecSoapService", "内部RSSBusエラー：ctxはExecSoapServiceへの呼び出しにnullです。"
                    );
            this.translations.aS("Unable to process SOAP response, conversion from byte to string failed.", "SOAP応答が処理できません。バイトから文字列への変換に失敗しました。"
                    );
            // From here to the end, each entry maps the English text to the same English text, so
            // Localize returns these messages as they are even for the translated language.
            this.translations.aS("The Location connection property is required if the WriteToFile input is set to true.", "The Location connection property is required if the WriteToFile input is set to true."
                    );
            this.translations.aS("The table name is null or empty.", "The table name is null or empty.");
            this.translations.aS("An error occurred when writing to the file: {0}", "An error occurred when writing to the file: {0}"
                );
            this.translations.aS("Login failed: You must provide the OAuth Token Endpoint for SSO authentication.", "Login failed: You must provide the OAuth Token Endpoint for SSO authentication."
                    );
            this.translations.aS("Login failed: \'{0}\' is not a supported Identity Provider.", "Login failed: \'{0}\' is not a supported Identity Provider."
                    );
            this.translations.aS("SSO Login failed: \'{0}\'.", "SSO Login failed: \'{0}\'.");
            this.translations.aS("Failed to get SAMLReponse Assertion: \'{0}\'", "Failed to get SAMLReponse Assertion: \'{0}\'");
            this.translations.aS("Failed to get Access Token: \'{0}\'", "Failed to get Access Token: \'{0}\'");
            this.translations.aS("Failed to access Identity Url: \'{0}\'", "Failed to access Identity Url: \'{0}\'");
            this.translations.aS("Failed to parse report filter [{0}].", "Failed to parse report filter [{0}].");
            this.translations.aS("Bulk query timeout expired.", "Bulk query timeout expired.");
            this.translations.aS("You must provide a correct IDPName as following options: onelogin(default), pingfederate, okta, adfs."
                    , "You must provide a correct IDPName as following options: onelogin(default), pingfederate, okta, adfs."
                    );
        }

        /// <summary>
        /// The lookup runs on the unformatted message, so it must receive the template with its
        /// placeholders, not the text after arguments are filled in. If DataUtils.sg is true for
        /// the looked-up translation, the original message is kept. A null language throws, because
        /// Equals is called on it.
        /// </summary>
        public string Localize(string language, string message) {
            string localized = message;
            if ((language.Equals(MessageFormatter.A) == true)) {
                string translation = this.translations.t(message);
                if ((DataUtils.sg(translation) == false)) {
                    localized = translation;
                }

            }

            string result = localized;
            return result;
        }

        public static string Format(string message, params Object[] args) {
            string formatted = MessageFormatter.y(Instance, message, args);
            return formatted;
        }

        /// <summary>
        /// Returns the exception rather than throwing it, so callers write throw
        /// ErrorMessages.CreateException(...), as the operations do.
        /// </summary>
        public static SoapFaultException CreateException(string code, string message, params Object[] args) {
            SoapFaultException exception = MessageFormatter.G(Instance, code, message, args);
            return exception;
        }
    }
}
