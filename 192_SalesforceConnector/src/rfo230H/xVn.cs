/*
 * Holds the connector's English message catalogue with Japanese translations, and builds localized
 * messages and exceptions from it. The static constructor creates the single instance C. q and Y
 * pass C, a message template and its arguments to uk.p and uk.Q. d is the lookup that turns a
 * template into its translation for a given language.
 */
using System;
using rfo230H;



namespace rfo230H {
internal class xVn : R {
   /// <summary>
   /// Shared instance used by q and Y; it is set once by the static constructor before any static
   /// member is used.
   /// </summary>
   public static xVn C;
   static xVn() {
      C = new xVn();
   }

   /// <summary>
   /// Keys are the exact English templates, placeholders such as {0} included. A message that
   /// differs in any character, including one already formatted with its arguments, finds no
   /// translation.
   /// </summary>
   private AcR<string, string> translations = null;

   /// <summary>
   /// Several entries map a message to the same English text, so for those, translation returns it
   /// unchanged. Two different English wordings of the objectname requirement map to the same
   /// Japanese text.
   /// </summary>
   protected internal xVn() {
      translations = new AcR<string, string>();
      translations.Pi("The 'objectname' input attribute must be specified.", "'objectname'入力属性を指定する必要があります。");
      translations.Pi("The 'convertedstatus' input attribute must be specified.", "'convertedstatus'入力属性を指定する必要があります。");
      translations.Pi("The 'leadid' input attribute must be specified.", "'leadid'入力属性を指定する必要があります。");
      translations.Pi("The 'ownerid' input attribute must be specified.", "'ownerid'入力属性を指定する必要があります。");
      translations.Pi("Unable to login. Please check the Login Url.", "ログインできません。ログインUrlをご確認ください。");
      translations.Pi("Invalid action type.", "無効なアクションタイプです。");
      translations.Pi("Login failed: You must provide a user and password to login.", "ログインに失敗しました。ユーザー名・パスワードを入力する必要があります。");
      translations.Pi("The number of input rows does not match the number of input id's! Please make sure that there is an id for each updated row.", "入力行の数が入力IDの数と一致していません！更新した各行に対してIDが存在していることをご確認ください。");
      translations.Pi("The count of fileData does not match with count of fileAttachments.", "fileDataの数がfileAttachmentsの数と一致していません。");
      translations.Pi("Server URL or Session ID are not defined.", "Server URLまたはSession IDが定義されていません。");
      translations.Pi("You must set an ExternalIdColumn to perform an Upsert action.", "Upsert操作を実行するには、ExternalIdColumnを設定する必要があります。");
      translations.Pi("Invalid action. Action must be either insert, update, upsert, or delete.", "無効なアクションです。挿入、更新、upsert、削除のアクションタイプのみが使用できます。");
      translations.Pi("The 'id' input attribute must be specified.", "'id'入力属性を指定する必要があります。");
      translations.Pi("The input attribute 'objectname' must be specified.", "'objectname'入力属性を指定する必要があります。");
      translations.Pi("Get authentication cookies failed, please check your username and password.", "認証クッキーの取得に失敗しました。ユーザー名・パスワードをご確認ください。");
      translations.Pi("The 'startdate' or 'enddate' input attribute must be specified.", "'startdate'または'enddate'入力属性を指定する必要があります。");
      translations.Pi("The response received from Salesforce was invalid. XPath: {0}", "Salesforceから受信された応答が無効です。 XPath: {0}");
      translations.Pi("The 'query' input attribute must be specified.", "'query'入力属性を指定する必要があります。");
      translations.Pi("The 'querylocator' input attribute must be specified.", "'querylocator'入力属性を指定する必要があります。");
      translations.Pi("{0} The description was: {1}", "{0} 説明：{1}");
      translations.Pi("Could not understand the response from Salesforce! Try to enable logging for more information.", "Salesforceからの応答が理解できません！詳細については、ログ機能を有効にしてください。");
      translations.Pi("Internal MelmeTro error: ctx is null in call to ExecSoapService", "内部RSSBusエラー：ctxはExecSoapServiceへの呼び出しにnullです。");
      translations.Pi("Unable to process SOAP response, conversion from byte to string failed.", "SOAP応答が処理できません。バイトから文字列への変換に失敗しました。");
      translations.Pi("The Location connection property is required if the WriteToFile input is set to true.", "The Location connection property is required if the WriteToFile input is set to true.");
      translations.Pi("The table name is null or empty.", "The table name is null or empty.");
      translations.Pi("An error occurred when writing to the file: {0}", "An error occurred when writing to the file: {0}");
      translations.Pi("Login failed: You must provide the OAuth Token Endpoint for SSO authentication.", "Login failed: You must provide the OAuth Token Endpoint for SSO authentication.");
      translations.Pi("Login failed: '{0}' is not a supported Identity Provider.", "Login failed: '{0}' is not a supported Identity Provider.");
      translations.Pi("SSO Login failed: '{0}'.", "SSO Login failed: '{0}'.");
      translations.Pi("Failed to get SAMLReponse Assertion: '{0}'", "Failed to get SAMLReponse Assertion: '{0}'");
      translations.Pi("Failed to get Access Token: '{0}'", "Failed to get Access Token: '{0}'");
      translations.Pi("Failed to access Identity Url: '{0}'", "Failed to access Identity Url: '{0}'");
      translations.Pi("Failed to parse report filter [{0}].", "Failed to parse report filter [{0}].");
      translations.Pi("Bulk query timeout expired.", "Bulk query timeout expired.");
      translations.Pi("You must provide a correct IDPName as following options: onelogin(default), pingfederate, okta, adfs.", "You must provide a correct IDPName as following options: onelogin(default), pingfederate, okta, adfs.");
   }

   /// <summary>
   /// Translation applies only when language equals uk.l. Otherwise, or when the lookup finds
   /// nothing or an entry that Ec.DA flags, the message comes back exactly as given.
   /// </summary>
   public string d(string language, string message) {
      string result = message;
      bool skip;
      skip = !language.Equals(uk.l);
      if (!skip) {
         string translated;
         translated = translations.W(message);
         skip = Ec.DA(translated);
         if (!skip) {
         	result = translated;
         }
      }
      return result;
   }
   /// <summary>
   /// Returns the text that uk.p builds from C, the template and its arguments. The template, not
   /// its formatted form, has to be passed for a translation to be found.
   /// </summary>
   public static string q(string message, params object[] args) {
      string result = uk.p(C, message, args);
      return result;
   }
   /// <summary>
   /// Builds the os exception that callers throw, from a code such as 'QueryException' or '500',
   /// the template and its arguments. Callers across the connector throw its result directly.
   /// </summary>
   public static os Y(string code, string message, params object[] args) {
      os result = uk.Q(C, code, message, args);
      return result;
   }
}
}
