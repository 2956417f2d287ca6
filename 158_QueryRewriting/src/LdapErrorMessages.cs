/*
 * Holds Japanese translations of the English error and status messages used by the LDAP commands,
 * and builds coded exceptions from such messages. The lookup table is filled once in the
 * constructor and read by Localize, which swaps in a translation only for the Japanese locale. The
 * static factories each pair a message format and its arguments with a fixed error code and return
 * the exception for the caller to throw. Instance is created when the type is initialized and
 * shared.
 */
using System;

using EvdeFen.Sql;

namespace QueryRewriting {
	/// <summary>
  /// A simple class to handle the various errors that could be thrown throughout the API- facilitates getting native error messages translated
  /// </summary>
  internal class LdapErrorMessages : IStringTransform {
    /// <summary>
    /// This is a dictionary that gets used for storing localized error messages
    /// </summary>
    private LookupTable<string, string> localizedMessages = null;
    
    /// <summary>
    /// Very simple class constructor for setting up variables
    /// </summary>
    protected internal LdapErrorMessages() {
		// Keys are the English format strings themselves, placeholders included, so a caller's
		// text must match a key exactly, down to punctuation and trailing spaces; the
		// connection-error key, for example, ends with a period and a space. Because lookup
		// happens on the unformatted text, each translation keeps the same {0}, {1} and {2} slots
		// as its key so the arguments can still be filled in afterwards.
		localizedMessages = new LookupTable<string, string>();
		localizedMessages.Add("Either AuthUID or AuthDN must be specified.", "AuthUIDまたはAuthDNのいずれかを指定する必要があります。");
		localizedMessages.Add("You must provide UserBaseDN when providing AuthUID.", "AuthUIDを提供する場合はUserBaseDNを提供する必要があります。");
		localizedMessages.Add("Could not find user {0}.", "ユーザー{0}が見つかりません。");
		localizedMessages.Add("The password text can't be encoded to UTF-16LE bytes.", "パスワードテキストをUTF-16LEバイトにエンコードできません。");
		localizedMessages.Add("Status of last server result: {0}. Last result description: {1}", "サーバーの最終結果の状況: {0}。最終結果の説明: {1}");
		localizedMessages.Add("Error pushing LDAP search result: {0}", "LDAP検索結果の受け渡しのエラー: {0}");
		localizedMessages.Add("LDAP Code: {0}. Error due to an attribute problem: {1}", "LDAPコード: {0}。属性の問題に起因するエラー: {1}");
		localizedMessages.Add("LDAP Code: {0}. Error due to a naming problem with the DN: {1}", "LDAPコード: {0}。DNによる名前付けの問題に起因するエラー: {1}");
		localizedMessages.Add("LDAP Code: {0}. Error authenticating user {1}", "LDAPコード: {0}。ユーザー{1}の認証のエラー");
		localizedMessages.Add("LDAP Code: {0}. Error due to a security problem: {1}", "LDAPコード: {0}。セキュリティの問題に起因するエラー: {1}");
		localizedMessages.Add("LDAP Code: {0}. Error due to a service problem: {1}", "LDAPコード: {0}。サービスの問題に起因するエラー: {1}");
		localizedMessages.Add("LDAP Code: {0}. Error due to an update problem: {1}.", "LDAPコード: {0}。更新の問題に起因するエラー: {1}。");
		localizedMessages.Add("LDAP Code: {0}. Connection error: {1}. ", "LDAPコード: {0}。接続エラー: {1}。");
		// The placeholders appear out of order in this key, and the translation keeps the same
		// numbering, so each argument lands in the matching slot in both languages.
		localizedMessages.Add("LDAP Code: {0}. Connection status error: {2}. Connection event: {1}", "LDAPコード: {0}。接続状況エラー: {2}。接続イベント: {1}");
		localizedMessages.Add("LDAP Code: {0}. Disconnection error: {1}", "LDAPコード: {0}。接続の切断エラー: {1}");
		localizedMessages.Add("Error parsing LDAP search result: {0}", "LDAP検索結果の解析のエラー: {0}");
		localizedMessages.Add("Password modified successfully", "パスワードは正常に変更されました");
		localizedMessages.Add("LDAP Code: {0}. Description: {1}", "LDAPコード: {0}。説明: {1}");
		localizedMessages.Add("pushDataFormat and pushDataFormatCol must be the same length.", "pushDataFormatとpushDataFormatColは同じ長さでなければなりません。");
		localizedMessages.Add("The schema must be included as input.", "スキーマを入力として含む必要があります。");
		localizedMessages.Add("The schema element NAME is required.", "スキーマ要素NAMEが必要です。");
		localizedMessages.Add("The LDAP server returned the following referral. To follow referrals automatically, set FollowRedirects=TRUE in the connection string. REF: {0}", "LDAPサーバーは次のリフェラルを返しました。自動的にリフェラルをフォローするには、接続文字列でFollowRedirects=TRUEを設定します。REF: {0}");
		localizedMessages.Add("The LDAP referral could not be followed.", "LDAPリフェラルをフォローできませんでした。");
		localizedMessages.Add("Server name or IP invalid: {0}. You can also use the Port and BaseDN connection properties to specify the LDAP directory.", "サーバー名またはIPが無効です: {0}。PortおよびBaseDN接続プロパティを使用してLDAPディレクトリを指定することもできます。");
		localizedMessages.Add("When performing an INSERT, a relative distinguished name (RDN) must be specified.", "INSERTを実行する場合は、相対識別名（RDN）を指定する必要があります。");
		localizedMessages.Add("When modifying the RDN, other attributes cannot be updated.", "RDNを変更する場合、他の属性は更新できません。");
		localizedMessages.Add("You must specify the Id of the item you wish to modify.", "変更するアイテムのIDを指定する必要があります。");
		localizedMessages.Add("You must specify the Id of the entry you wish to delete.", "削除するエントリのIDを指定する必要があります。");
		localizedMessages.Add("Only get, post, merge, and delete are valid actions.", "get、post、merge、deleteだけが有効なアクションです。");
		localizedMessages.Add("The distinguished name {0} does not exist on the LDAP server.", "識別名{0}はLDAPサーバーに存在しません。");
		localizedMessages.Add("Results cannot be limited based on the RDN. Only searching by complete DNs is supported.", "結果をRDNに基づいて制限することはできません。完全なDNによる検索だけがサポートされます。");
		localizedMessages.Add("Wildcard searches cannot be performed on distinguished names. Search using the full DN and the equals operator.", "識別名にワイルドカード検索は実行できません。完全なDNと等価演算子を使用して検索してください。");
		localizedMessages.Add("LDAP does not support search filters with < or >. Use <= and >= instead.", "LDAPは<または>を使用した検索フィルターをサポートしません。代わりに<=と>=を使用してください。");
		localizedMessages.Add("The operator {0} is not supported.", "演算子{0}はサポートされていません。");
		// For this key and the last three below, the stored value is the English text itself, so
		// Localize returns these messages unchanged even for the Japanese locale.
		localizedMessages.Add("The operator {0} is not supported for the attribute {1} (type: [{2}]) when SupportEnhancedSQL is False.", "The operator {0} is not supported for the attribute {1} (type: [{2}]) when SupportEnhancedSQL is False.");
		localizedMessages.Add("The server specified in the DN does not match the server specified in the connection string.", "DNで指定されたサーバーは、接続文字列で指定されたサーバーと一致しません。");
		localizedMessages.Add("The operation {0} has not been mapped.", "操作{0}がマッピングされていません。");
		localizedMessages.Add("Invalid encoding ' {0} ' specified for column ' {1} '.", "Invalid encoding ' {0} ' specified for column ' {1} '.");
		localizedMessages.Add("Property ' {0} ' must be specified in connection string.", "Property ' {0} ' must be specified in connection string.");
		// This key is the missing-input message that the commands pass to CreateValidationError,
		// with the property name as its single argument.
		localizedMessages.Add("Property ' {0} ' must be specified in the input.", "Property ' {0} ' must be specified in the input.");
		
    }

    /// <summary>
    /// Any translated messages are pulled out of the dictionary here
    /// </summary>
    /// <param name="locale"> Expected to be in 'xx-YY' format (language, country).'</param>
    /// <param name="message">This is the techncial error message in the default language English</param>
    /// <returns></returns>
    public string Localize(string locale, string message) {
      // The input is the fallback: for any other locale, or when the lookup gives a null or empty
      // value, the message comes back unchanged. locale must not be null because Equals is called
      // on it.
      string retstr = message;
      if (locale.Equals(CoreInitializer.JapaneseLocale)) {
		string localized = localizedMessages.Get(message);
		if (!StringUtil.IsNullOrEmpty(localized)) {
				retstr = localized;
		}
      }
      return retstr;
    }

    /// <summary>
    /// Any parameters are captured and embedded, the "baseMessage" will have the correct language version
    /// </summary>
    /// <param name="baseMessage"></param>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static ErrorRecord.ErrorRecordBuilder CreateError(String baseMessage, params object[] parameters) {
      // Only records the format and its arguments on a new builder; this method does no lookup in
      // the table, and the caller builds and throws the record, as SetPasswordCommand does.
      ErrorRecord.ErrorRecordBuilder builder = new ErrorRecord.ErrorRecordBuilder().SetMessageFormat(baseMessage, parameters);
      return builder;
    }

	public static CodedException CreateConnectionError(string message, params object[] pars) {
		// Connection and server errors are both marked with the ExternalServer source and differ
		// in code; the connection variant finishes with BuildWithSource while the other factories
		// use Build.
		CodedException e = ExceptionFactory.NewErrorException(new ErrorRecord.ErrorRecordBuilder().SetMessageFormat(message, pars).SetSource(ErrorCode.ExternalServer).SetCode(0x00050003).BuildWithSource());
		return e;
	}

	public static CodedException CreateOperationError(string message, params object[] pars) {
		// The operation, parse and validation factories set no source and each carries its own
		// fixed code.
		CodedException e = ExceptionFactory.NewErrorException(new ErrorRecord.ErrorRecordBuilder().SetMessageFormat(message, pars).SetCode(0x00060004).Build());
		return e;
	}

	public static CodedException CreateServerError(string message, params object[] pars) {
		CodedException e = ExceptionFactory.NewErrorException(new ErrorRecord.ErrorRecordBuilder().SetMessageFormat(message, pars).SetSource(ErrorCode.ExternalServer).SetCode(0x00050002).Build());
		return e;
	}

	public static CodedException CreateParseError(string message, params object[] pars) {
		CodedException e = ExceptionFactory.NewErrorException(new ErrorRecord.ErrorRecordBuilder().SetMessageFormat(message, pars).SetCode(0x00060002).Build());
		return e;
	}

	public static CodedException CreateValidationError(string message, params object[] pars) {
		// Used by the commands for their missing-input checks; the returned exception still has to
		// be thrown by the caller.
		CodedException e = ExceptionFactory.NewErrorException(new ErrorRecord.ErrorRecordBuilder().SetMessageFormat(message, pars).SetCode(0x00060003).Build());
		return e;
	}

	/// <summary>
	/// Created once when the type is initialized and shared by every caller that uses it.
	/// </summary>
	public static LdapErrorMessages Instance = new LdapErrorMessages();
  }
}
