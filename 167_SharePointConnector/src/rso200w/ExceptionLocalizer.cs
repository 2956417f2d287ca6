/*
 * Keeps a fixed English-to-Japanese table of connector error messages and offers static helpers
 * that pass every message lookup and exception creation through one shared instance. The
 * constructor fills the table once. Localization.getString and Localization.getException receive
 * that instance, and through it getLocalizedString. The English text is the lookup key, so a
 * message reaches Japanese only when it matches an entry exactly, placeholders such as {0}
 * included. Any other message keeps its English text. Format arguments travel with the key, so an
 * entry's placeholders bind to the same arguments in either language.
 */
using System;

namespace rso200w {


internal class ExceptionLocalizer : AbstractExceptionLocalizer {
	/// <summary>
	/// Keyed by the exact English message, with the Japanese text as value. Only the constructor
	/// writes it; afterwards it is only read.
	/// </summary>
	private HashMap<string,string> en_to_ja = null;

	/// <summary>
	/// Fills the whole table during construction, so lookups work as soon as the shared localizer
	/// exists.
	/// </summary>
	protected internal ExceptionLocalizer() {
		en_to_ja = new HashMap<string,string>();
        en_to_ja.setValue("URL is null or empty.", "URL が null または空です。");
		en_to_ja.setValue("The new attachment URL could not be retrieved: {0}", "新しい添付ファイルのURLが取得できませんでした: {0}");
		en_to_ja.setValue("The local filename is invalid.", "指定されたローカルファイル名が無効です。");
		en_to_ja.setValue("Your parameter names and values must contain the same number of entries.", "パラメータ名のエントリ数はパラメータ値のエントリ数と同じでなければなりません。");
		en_to_ja.setValue("This operation is not supported in the GAE platform.", "この操作はGAEプラットフォームでサポートされていません。");
		en_to_ja.setValue("Invalid URL: {0}", "無効なURL: {0}");
		en_to_ja.setValue("The remote file must be specified.", "リモートファイルを指定する必要があります!");
		en_to_ja.setValue("The user, password, or site URL cannot be empty.", "ユーザー、パスワード、またはWebサイトのURLを空にすることはできません。");
		en_to_ja.setValue("The site URL cannot be empty.", "WebサイトのURLを空にすることはできません。");
		en_to_ja.setValue("Each MetadataName must have a corresponding MetadataValue.", "各MetadataNameに対応するMetadataValueを指定する必要があります。");
		en_to_ja.setValue("To perform Single Sign On, you must use the NTLM or NEGOTIATE Auth Scheme.", "NTLMとNEGOTIATE認証方式でシングルなサインオンのみを使用することができます。");
		en_to_ja.setValue("You must either set a password, provide an auth cookie, or enable SSO to connect to SharePoint.", "SharePointに接続するには、パスワードの設定、認証クッキーの設定、SSOの有効化のいずれかを行う必要があります。");
		en_to_ja.setValue("You must either set an auth cookie or specify a username and password to connect to SharePoint Online.", "SharePointオンラインに接続するには、認証クッキーを設定するか、またはユーザー名とパスワードを指定する必要があります。");
		en_to_ja.setValue("You must specify the Location connection string property or specify the Schema Directory where the schema file will be written.", "Location接続文字列プロパティを指定するか、またはスキーマファイルが書き込まれるSchemaDirectoryを指定する必要があります。");
		en_to_ja.setValue("The list must be specified.", "リストを指定する必要があります。");
		// The Japanese value names {1} before {0}. Positional placeholders still take the same
		// arguments as in the English key, so only the word order changes.
		en_to_ja.setValue("Specify the {0} to delete data from {1}.", "{1}からデータを削除するためには、{0}を指定します。");
		en_to_ja.setValue("The list in which the item is to be inserted must be specified.", "項目が挿入されるリストを指定する必要があります。");
		en_to_ja.setValue("Specify the {0} column  to update data in the {1} table.", "{1}テーブルにデータを更新するためには、{0}列を指定します。");
		en_to_ja.setValue("Invalid Id.", "無効なID。");
		en_to_ja.setValue("A taxonomy field with the name {0} could not be located.", "{0}という分類法フィールドが見つかりませんでした。");
		en_to_ja.setValue("Unsupported operator in filter criteria: [{0}]", "フィルタ基準にサポートされていない演算子があります: [{0}]");
		en_to_ja.setValue("There may be additional results to return that were missed by the query. Specify a higher page size to get all results.", "クエリによって返さない結果があるかもしれません。すべての結果を取得するためには、より大きなページサイズを指定してください。");
		en_to_ja.setValue("The request to SharePoint Online could not be authenticated. {0}", "The request to SharePoint Online could not be authenticated. {0}");
		en_to_ja.setValue("The authentication cookie could not be retrieved from SharePoint Online.", "The authentication cookie could not be retrieved from SharePoint Online. {0}");
		en_to_ja.setValue("The table name is required", "The table name is required");
		en_to_ja.setValue("The File connection property is required", "The File connection property is required");
		en_to_ja.setValue("The connection Id does not exist.", "The connection Id does not exist.");
		en_to_ja.setValue("The URL is required", "The URL is required");
		en_to_ja.setValue("Connection set property error, Property: {0} , Value: {1}", "Connection set property error, Property: {0} , Value: {1}");
		en_to_ja.setValue("Connection set property failed.", "Connection set property failed.");
		en_to_ja.setValue("The XML could not be parsed: {0}", "The XML could not be parsed: {0}");
		en_to_ja.setValue("Retrieving SharePoint host name failed.", "Retrieving SharePoint host name is failed.");
		en_to_ja.setValue("Retrieving SharePoint realm failed.", "Retrieving SharePoint realm is failed.");
		en_to_ja.setValue("The {0} column is not found.", "The {0} column is not found.");
		en_to_ja.setValue("The {0} query is invalid. Error: {1}", "The {0} query is invalid. Error: {1}");
		en_to_ja.setValue("The value in set clause could not be evaluated.", "The value in set clause could not be evaluated.");
		en_to_ja.setValue("The column in set clause MUST be the general column.", "The column in set clause MUST be the general column.");
		en_to_ja.setValue("The statement is not an UPDATE statement.", "The statement is not the update statement.");
		en_to_ja.setValue("The '{0}' table is not supported in REST API.", "The '{0}' table is not supported in REST API.");
		en_to_ja.setValue("The batch operation is not supported for the '{0}' table.", "The batch operation does not support for the '{0}' table.");
		en_to_ja.setValue("Both a List and an ItemId must be specified to return Attachments.", "添付ファイルを返すには、ListとItemIdの両方を指定する必要があります。");
		en_to_ja.setValue("Both a List and an ColumnName must be specified to return GetValidTerms.", "Both a List and an ItemId must be specified to return GetValidTerms.");
		en_to_ja.setValue("The List must be specified to return Views.", "クエリで要求するビューの基になるリストを指定してください。");
	}

	/// <summary>
	/// Returns en_string unchanged unless language equals Localization.JAPANESE and the table gives
	/// a non-empty translation. For example, asking for "Invalid Id." in Japanese returns its table
	/// value, while an unknown key or any other language returns the input. Equals is called on
	/// language, so language must not be null.
	/// </summary>
	public String getLocalizedString(String language, String en_string) {
		String result = en_string;
		if (language.Equals(Localization.JAPANESE)) {
			string ja_string = en_to_ja.getValue(en_string);
			// A null or empty translation falls back to the English text instead of producing a
			// blank message.
			if (!Strings.isNullOrEmpty(ja_string)) {
				result = ja_string;
			}
		}
		return result;
	}

	/// <summary>
	/// Hands the shared localizer, the English key and the arguments to Localization.getString,
	/// which reaches getLocalizedString through the localizer.
	/// </summary>
	public static string getString(string en_string, params object[] formatArguments) {
		string result = Localization.getString(localizer, en_string, formatArguments);
		return result;
	}

	/// <summary>
	/// Builds the exception but does not throw it. Callers write "throw
	/// ExceptionLocalizer.getException(...)".
	/// </summary>
	public static SDKException getException(string SQLState, string en_string, params object[] formatArguments) {
		SDKException exception = Localization.getException(localizer, SQLState, en_string, formatArguments);
		return exception;
	}

	/// <summary>
	/// The shared instance passed to Localization by both static helpers. The static initializer
	/// creates it, and so fills its table, before either helper can run.
	/// </summary>
	public static ExceptionLocalizer localizer = new ExceptionLocalizer();
}
}
