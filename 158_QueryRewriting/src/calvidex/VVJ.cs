/*
 * Holds the provider's message table and builds its exceptions. The constructor fills messages
 * with pairs of an English text and a localized text, which is Japanese for most entries and the
 * same English for a few. O returns the localized text only when language equals OF.o and the
 * lookup gives a value for which BV.Ag returns false; in every other case the message passes
 * through unchanged. Q hands the shared instance f, the code, the format and the arguments to
 * OF.u, so every exception built here is tied to this one table.
 */
using System;
using System.Security.Cryptography;

namespace calvidex {
  internal class VVJ : u {

    /// <summary>
    /// Keys are the exact English format strings that callers pass to Q, such as "Property ' {0} '
    /// must be specified in the input.". A key must match character for character, including
    /// spacing and trailing punctuation, for a translation to be found.
    /// </summary>
    private auw<string, string> messages = null;

    protected internal VVJ() {
      messages = new auw<string, string>();
      messages.H("Either AuthUID or AuthDN must be specified.", "AuthUIDまたはAuthDNのいずれかを指定する必要があります。");
      messages.H("You must provide UserBaseDN when providing AuthUID.", "AuthUIDを提供する場合はUserBaseDNを提供する必要があります。");
      messages.H("Could not find user {0}.", "ユーザー{0}が見つかりません。");
      messages.H("The password text can\'t be encoded to UTF-16LE bytes.", "パスワードテキストをUTF-16LEバイトにエンコードできません。");
      messages.H("Status of last server result: {0}. Last result description: {1}", "サーバーの最終結果の状況: {0}。最終結果の説明: {1}");
      messages.H("Error pushing LDAP search result: {0}", "LDAP検索結果の受け渡しのエラー: {0}");
      messages.H("LDAP Code: {0}. Error due to an attribute problem: {1}", "LDAPコード: {0}。属性の問題に起因するエラー: {1}");
      messages.H("LDAP Code: {0}. Error due to a naming problem with the DN: {1}", "LDAPコード: {0}。DNによる名前付けの問題に起因するエラー: {1}");
      messages.H("LDAP Code: {0}. Error authenticating user {1}", "LDAPコード: {0}。ユーザー{1}の認証のエラー");
      messages.H("LDAP Code: {0}. Error due to a security problem: {1}", "LDAPコード: {0}。セキュリティの問題に起因するエラー: {1}");
      messages.H("LDAP Code: {0}. Error due to a service problem: {1}", "LDAPコード: {0}。サービスの問題に起因するエラー: {1}");
      messages.H("LDAP Code: {0}. Error due to an update problem: {1}.", "LDAPコード: {0}。更新の問題に起因するエラー: {1}。");
      messages.H("LDAP Code: {0}. Connection error: {1}. ", "LDAPコード: {0}。接続エラー: {1}。");
      // Placeholder order may differ from numeric order; this entry uses {2} before {1} in both
      // texts.
      messages.H("LDAP Code: {0}. Connection status error: {2}. Connection event: {1}", "LDAPコード: {0}。接続状況エラー: {2}。接続イベント: {1}");
      messages.H("LDAP Code: {0}. Disconnection error: {1}", "LDAPコード: {0}。接続の切断エラー: {1}");
      messages.H("Error parsing LDAP search result: {0}", "LDAP検索結果の解析のエラー: {0}");
      messages.H("Password modified successfully", "パスワードは正常に変更されました");
      messages.H("LDAP Code: {0}. Description: {1}", "LDAPコード: {0}。説明: {1}");
      messages.H("pushDataFormat and pushDataFormatCol must be the same length.", "pushDataFormatとpushDataFormatColは同じ長さでなければなりません。");
      messages.H("The schema must be included as input.", "スキーマを入力として含む必要があります。");
      messages.H("The schema element NAME is required.", "スキーマ要素NAMEが必要です。");
      messages.H("The LDAP server returned the following referral. To follow referrals automatically, set FollowRedirects=TRUE in the connection string. REF: {0}", "LDAPサーバーは次のリフェラルを返しました。自動的にリフェラルをフォローするには、接続文字列でFollowRedirects=TRUEを設定します。REF: {0}");
      messages.H("The LDAP referral could not be followed.", "LDAPリフェラルをフォローできませんでした。");
      messages.H("Server name or IP invalid: {0}. You can also use the Port and BaseDN connection properties to specify the LDAP directory.", "サーバー名またはIPが無効です: {0}。PortおよびBaseDN接続プロパティを使用してLDAPディレクトリを指定することもできます。");
      messages.H("When performing an INSERT, a relative distinguished name (RDN) must be specified.", "INSERTを実行する場合は、相対識別名（RDN）を指定する必要があります。");
      messages.H("When modifying the RDN, other attributes cannot be updated.", "RDNを変更する場合、他の属性は更新できません。");
      messages.H("You must specify the Id of the item you wish to modify.", "変更するアイテムのIDを指定する必要があります。");
      messages.H("You must specify the Id of the entry you wish to delete.", "削除するエントリのIDを指定する必要があります。");
      messages.H("Only get, post, merge, and delete are valid actions.", "get、post、merge、deleteだけが有効なアクションです。");
      messages.H("The distinguished name {0} does not exist on the LDAP server.", "識別名{0}はLDAPサーバーに存在しません。");
      messages.H("Results cannot be limited based on the RDN. Only searching by complete DNs is supported.", "結果をRDNに基づいて制限することはできません。完全なDNによる検索だけがサポートされます。");
      messages.H("Wildcard searches cannot be performed on distinguished names. Search using the full DN and the equals operator.", "識別名にワイルドカード検索は実行できません。完全なDNと等価演算子を使用して検索してください。");
      messages.H("LDAP does not support search filters with < or >. Use <= and >= instead.", "LDAPは<または>を使用した検索フィルターをサポートしません。代わりに<=と>=を使用してください。");
      messages.H("The operator {0} is not supported.", "演算子{0}はサポートされていません。");
      // This entry and the last few repeat the English as their second text, so O returns English
      // for them even in the localized language.
      messages.H("The operator {0} is not supported for the attribute {1} (type: [{2}]) when SupportEnhancedSQL is False.", "The operator {0} is not supported for the attribute {1} (type: [{2}]) when SupportEnhancedSQL is False.");
      messages.H("The server specified in the DN does not match the server specified in the connection string.", "DNで指定されたサーバーは、接続文字列で指定されたサーバーと一致しません。");
      messages.H("The operation {0} has not been mapped.", "操作{0}がマッピングされていません。");
      messages.H("Invalid encoding \' {0} \' specified for column \' {1} \'.", "Invalid encoding \' {0} \' specified for column \' {1} \'.");
      messages.H("Property \' {0} \' must be specified in connection string.", "Property \' {0} \' must be specified in connection string.");
      messages.H("Property \' {0} \' must be specified in the input.", "Property \' {0} \' must be specified in the input.");
    }

    /// <summary>
    /// Example: with language equal to OF.o and message "Could not find user {0}.", the lookup
    /// returns the Japanese text. With any other language, or a message not in the table, the input
    /// comes back as it is. Placeholders are left for later formatting.
    /// </summary>
    public string O(string language, string message) {
      string result = message;
      if (language.Equals(OF.o)) {
        string translated = messages.T(message);
        if (!BV.Ag(translated)) {
          result = translated;
        }
      }
      string returned = result;
      return returned;
    }

    public static Ql Q(string code, string message, params object[] args) {
      Ql exception = OF.u(f, code, message, args);
      return exception;
    }

    /// <summary>
    /// A static initializer, so the constructor runs once and a single table is built and shared by
    /// every call to Q.
    /// </summary>
    public static VVJ f = new VVJ();
    
  }

}
