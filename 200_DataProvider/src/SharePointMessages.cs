/*
 * Holds localized message text for the provider, plus helpers that format messages and build
 * exceptions from that text. One shared Instance fills a table at construction, keyed by the
 * English message text. Localize uses the table only when the requested language equals
 * Messages.SupportedLanguage and otherwise returns the input unchanged. FormatMessage and
 * CreateException pass this shared instance, cast to SettingsBase, to the Messages helpers along
 * with the code, the message and the arguments.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Web;
using System.IO;

namespace DataProvider {
sealed class SharePointMessages : SettingsBase
{
  /// <summary>
  /// The field initializer runs before the static constructor body, so Instance already exists when
  /// ColumnTypeError is built.
  /// </summary>
  public static SharePointMessages Instance  = new SharePointMessages();

  /// <summary>
  /// Built once in the static constructor from RequestDispatcher.ColumnTypes; for example, types
  /// Text and Number give "...Must use one of the following values: 'Text,Number'."
  /// </summary>
  public static readonly string ColumnTypeError;

  static SharePointMessages() {
    string columnTypes = StringUtil.Join(",", RequestDispatcher.ColumnTypes);
    ColumnTypeError = StringUtil.Format(
      "Invalid value specified for the column type. Must use one of the following values: '{0}'.",
      columnTypes);
  }

  /// <summary>
  /// Keys keep their raw {0} and {1} placeholders, so a lookup can match only the message text
  /// before its arguments are filled in.
  /// </summary>
  private ConnectionProperties<string, string> translations = null;

  protected internal SharePointMessages():base() {
    // Some entries repeat the English text as their value, so Localize returns those messages
    // unchanged even for the supported language.
    translations = new ConnectionProperties<string, string>();
    translations.Add("URL is null or empty.", "URL が null または空です。");
    translations.Add("The new attachment URL could not be retrieved: {0}", "新しい添付ファイルのURLが取得できませんでした: {0}");
    translations.Add("The local filename is invalid.", "指定されたローカルファイル名が無効です。");
    translations.Add("Your parameter names and values must contain the same number of entries.", "パラメータ名のエントリ数はパラメータ値のエントリ数と同じでなければなりません。");
    translations.Add("This operation is not supported in the GAE platform.", "この操作はGAEプラットフォームでサポートされていません。");
    translations.Add("Invalid URL: {0}", "無効なURL: {0}");
    translations.Add("The remote file must be specified.", "リモートファイルを指定する必要があります!");
    translations.Add("The user, password, or site URL cannot be empty.", "ユーザー、パスワード、またはWebサイトのURLを空にすることはできません。");
    translations.Add("The site URL cannot be empty.", "WebサイトのURLを空にすることはできません。");
    translations.Add("Each MetadataName must have a corresponding MetadataValue.", "各MetadataNameに対応するMetadataValueを指定する必要があります。");
    translations.Add("To perform Single Sign On, you must use the NTLM or NEGOTIATE Auth Scheme.", "NTLMとNEGOTIATE認証方式でシングルなサインオンのみを使用することができます。");
    translations.Add("You must either set a password, provide an auth cookie, or enable SSO to connect to SharePoint.", "SharePointに接続するには、パスワードの設定、認証クッキーの設定、SSOの有効化のいずれかを行う必要があります。");
    translations.Add("You must either set an auth cookie or specify a username and password to connect to SharePoint Online.", "SharePointオンラインに接続するには、認証クッキーを設定するか、またはユーザー名とパスワードを指定する必要があります。");
    translations.Add("You must specify the Location connection string property or specify the Schema Directory where the schema file will be written.", "Location接続文字列プロパティを指定するか、またはスキーマファイルが書き込まれるSchemaDirectoryを指定する必要があります。");
    translations.Add("The list must be specified.", "リストを指定する必要があります。");
    // The translated text places {1} before {0}, so arguments must be bound by index rather than
    // by position.
    translations.Add("Specify the {0} to delete data from {1}.", "{1}からデータを削除するためには、{0}を指定します。");
    translations.Add("The list in which the item is to be inserted must be specified.", "項目が挿入されるリストを指定する必要があります。");
    translations.Add("Specify the {0} column  to update data in the {1} table.", "{1}テーブルにデータを更新するためには、{0}列を指定します。");
    translations.Add("Invalid Id.", "無効なID。");
    translations.Add("A taxonomy field with the name {0} could not be located.", "{0}という分類法フィールドが見つかりませんでした。");
    translations.Add("Unsupported operator in filter criteria: [{0}]", "フィルタ基準にサポートされていない演算子があります: [{0}]");
    translations.Add("There may be additional results to return that were missed by the query. Specify a higher page size to get all results.", "クエリによって返さない結果があるかもしれません。すべての結果を取得するためには、より大きなページサイズを指定してください。");
    translations.Add("The request to SharePoint Online could not be authenticated. {0}", "The request to SharePoint Online could not be authenticated. {0}");
    translations.Add("The authentication cookie could not be retrieved from SharePoint Online.", "The authentication cookie could not be retrieved from SharePoint Online. {0}");
    translations.Add("The table name is required", "The table name is required");
    translations.Add("The File connection property is required", "The File connection property is required");
    translations.Add("The connection Id does not exist.", "The connection Id does not exist.");
    translations.Add("The URL is required", "The URL is required");
    translations.Add("Connection set property error, Property: {0} , Value: {1}", "Connection set property error, Property: {0} , Value: {1}");
    translations.Add("Connection set property failed.", "Connection set property failed.");
    translations.Add("The XML could not be parsed: {0}", "The XML could not be parsed: {0}");
    translations.Add("Retrieving SharePoint host name failed.", "Retrieving SharePoint host name is failed.");
    translations.Add("Retrieving SharePoint realm failed.", "Retrieving SharePoint realm is failed.");
    translations.Add("The {0} column is not found.", "The {0} column is not found.");
    translations.Add("The {0} query is invalid. Error: {1}", "The {0} query is invalid. Error: {1}");
    translations.Add("The value in set clause could not be evaluated.", "The value in set clause could not be evaluated.");
    translations.Add("The column in set clause MUST be the general column.", "The column in set clause MUST be the general column.");
    translations.Add("The statement is not an UPDATE statement.", "The statement is not the update statement.");
    translations.Add("The '{0}' table is not supported in REST API.", "The '{0}' table is not supported in REST API.");
    translations.Add("The batch operation is not supported for the '{0}' table.", "The batch operation does not support for the '{0}' table.");
    translations.Add("Both a List and an ItemId must be specified to return Attachments.", "添付ファイルを返すには、ListとItemIdの両方を指定する必要があります。");
    translations.Add("Both a List and an ColumnName must be specified to return GetValidTerms.", "Both a List and an ItemId must be specified to return GetValidTerms.");
    translations.Add("The List must be specified to return Views.", "クエリで要求するビューの基になるリストを指定してください。");
  }

  /// <summary>
  /// Example: with the supported language, "Invalid Id." returns its table entry; with any other
  /// language, or when the lookup yields null or empty text, the input text comes back. language
  /// must not be null, because Equals is called on it.
  /// </summary>
  public string Localize(string language, string text) {
    string resource = text;

    if (language.Equals(Messages.SupportedLanguage)) {
      string localized = translations.Get(text);
      if (!StringUtil.IsNullOrEmpty(localized)) {
        resource = localized;
      }
    }
    string result = resource;
    return result;
  }


  /// <summary>
  /// The shared instance is passed as its SettingsBase base type, so the Messages helper works with
  /// this class's settings and translation table.
  /// </summary>
  public static string FormatMessage(string message, params object[] args) {
    string formatted = Messages.GetMessage((SettingsBase) Instance, message, args);
    return formatted;
  }

  /// <summary>
  /// The exception is returned rather than thrown, so callers write "throw
  /// SharePointMessages.CreateException(...)", as Authenticate and FileRetrieval do.
  /// </summary>
  public static DetailedException CreateException(string code, string message, params object[] args) {
    DetailedException exception = Messages.CreateException((SettingsBase) Instance, code, message, args);
    return exception;
  }

}
}
