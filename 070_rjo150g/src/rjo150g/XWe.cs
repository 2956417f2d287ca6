/*
 * Holds this component's error-message table and produces its exceptions. The constructor fills
 * translations with English message templates as keys and Japanese text as values. Lt swaps a
 * message for its table entry only when the requested language equals Xos.X and an entry exists;
 * otherwise it returns the message unchanged. The static y hands the shared instance T, together
 * with source, message and arguments, to Xos.y, which is how XWC, XWD, XWF and XWn raise their
 * errors.
 */
using System;
using EvdeFen.ODBC.MelmeTro;

namespace rjo150g {
    ///<summary>
    ///Describes supported errors returned by the LDAP server.
    ///</summary>
    internal class XWe : Wk {
        /// <summary>
        /// Filled once per instance in the constructor and only read afterwards by Lt.
        /// </summary>
        private XmQ<string, string> translations = null;

        ///<summary>
        ///Initializes the supported languages, exceptions, and descriptions.
        ///</summary>
        protected internal XWe() {
            // Keys must match the message text passed to y exactly, including placeholders such as
            // {0} and trailing punctuation or spaces, for Lt to find them.
            translations = new XmQ<string, string>();
            translations.d("Either AuthUID or AuthDN must be specified.", "AuthUIDまたはAuthDNのいずれかを指定する必要があります。");
            translations.d("You must provide UserBaseDN when providing AuthUID.", "AuthUIDを提供する場合はUserBaseDNを提供する必要があります。");
            translations.d("Could not find user {0}.", "ユーザー{0}が見つかりません。");
            translations.d("The password text can't be encoded to UTF-16LE bytes.", "パスワードテキストをUTF-16LEバイトにエンコードできません。");
            translations.d("Status of last server result: {0}. Last result description: {1}", "サーバーの最終結果の状況: {0}。最終結果の説明: {1}");
            translations.d("Error pushing LDAP search result: {0}", "LDAP検索結果の受け渡しのエラー: {0}");
            translations.d("LDAP Code: {0}. Error due to an attribute problem: {1}", "LDAPコード: {0}。属性の問題に起因するエラー: {1}");
            translations.d("LDAP Code: {0}. Error due to a naming problem with the DN: {1}", "LDAPコード: {0}。DNによる名前付けの問題に起因するエラー: {1}");
            translations.d("LDAP Code: {0}. Error authenticating user {1}", "LDAPコード: {0}。ユーザー{1}の認証のエラー");
            translations.d("LDAP Code: {0}. Error due to a security problem: {1}", "LDAPコード: {0}。セキュリティの問題に起因するエラー: {1}");
            translations.d("LDAP Code: {0}. Error due to a service problem: {1}", "LDAPコード: {0}。サービスの問題に起因するエラー: {1}");
            translations.d("LDAP Code: {0}. Error due to an update problem: {1}.", "LDAPコード: {0}。更新の問題に起因するエラー: {1}。");
            translations.d("LDAP Code: {0}. Connection error: {1}. ", "LDAPコード: {0}。接続エラー: {1}。");
            // Placeholders keep their numbers in the translation even when they appear out of
            // order, so {2} and {1} still refer to the same arguments.
            translations.d("LDAP Code: {0}. Connection status error: {2}. Connection event: {1}", "LDAPコード: {0}。接続状況エラー: {2}。接続イベント: {1}");
            translations.d("LDAP Code: {0}. Disconnection error: {1}", "LDAPコード: {0}。接続の切断エラー: {1}");
            translations.d("Error parsing LDAP search result: {0}", "LDAP検索結果の解析のエラー: {0}");
            translations.d("Password modified successfully", "パスワードは正常に変更されました");
            translations.d("LDAP Code: {0}. Description: {1}", "LDAPコード: {0}。説明: {1}");
            translations.d("pushDataFormat and pushDataFormatCol must be the same length.", "pushDataFormatとpushDataFormatColは同じ長さでなければなりません。");
            translations.d("The schema must be included as input.", "スキーマを入力として含む必要があります。");
            translations.d("The schema element NAME is required.", "スキーマ要素NAMEが必要です。");
            translations.d("The LDAP server returned the following referral. To follow referrals automatically, set FollowRedirects=TRUE in the connection string. REF: {0}", "LDAPサーバーは次のリフェラルを返しました。自動的にリフェラルをフォローするには、接続文字列でFollowRedirects=TRUEを設定します。REF: {0}");
            translations.d("The LDAP referral could not be followed.", "LDAPリフェラルをフォローできませんでした。");
            translations.d("Server name or IP invalid: {0}. You can also use the Port and BaseDN connection properties to specify the LDAP directory.", "サーバー名またはIPが無効です: {0}。PortおよびBaseDN接続プロパティを使用してLDAPディレクトリを指定することもできます。");
            translations.d("When performing an INSERT, a relative distinguished name (RDN) must be specified.", "INSERTを実行する場合は、相対識別名（RDN）を指定する必要があります。");
            translations.d("When modifying the RDN, other attributes cannot be updated.", "RDNを変更する場合、他の属性は更新できません。");
            translations.d("You must specify the Id of the item you wish to modify.", "変更するアイテムのIDを指定する必要があります。");
            translations.d("You must specify the Id of the entry you wish to delete.", "削除するエントリのIDを指定する必要があります。");
            translations.d("Only get, post, merge, and delete are valid actions.", "get、post、merge、deleteだけが有効なアクションです。");
            translations.d("The distinguished name {0} does not exist on the LDAP server.", "識別名{0}はLDAPサーバーに存在しません。");
            translations.d("Results cannot be limited based on the RDN. Only searching by complete DNs is supported.", "結果をRDNに基づいて制限することはできません。完全なDNによる検索だけがサポートされます。");
            translations.d("Wildcard searches cannot be performed on distinguished names. Search using the full DN and the equals operator.", "識別名にワイルドカード検索は実行できません。完全なDNと等価演算子を使用して検索してください。");
            translations.d("LDAP does not support search filters with < or >. Use <= and >= instead.", "LDAPは<または>を使用した検索フィルターをサポートしません。代わりに<=と>=を使用してください。");
            translations.d("The operator {0} is not supported.", "演算子{0}はサポートされていません。");
            translations.d("The server specified in the DN does not match the server specified in the connection string.", "DNで指定されたサーバーは、接続文字列で指定されたサーバーと一致しません。");
            // A message used with y that has no entry here is returned by Lt in English.
            translations.d("The operation {0} has not been mapped.", "操作{0}がマッピングされていません。");
        }

        ///<summary>
        ///Handles looking up the translation for the error messages returned from the API.
        ///</summary>
        public string Lt(string language, string message) {
            // The default is the untouched input, so any other language returns the English text.
            string result = message;
            if (language.Equals(Xos.X)) {
                string translated = translations.I(message);
                // A null from translations.I is treated as no entry, and the English message is
                // kept.
                if (translated != null) {
                    result = translated;
                }
            }
            return result;
        }

        ///<summary>
        ///Creates the exception for the given source and message.
        ///</summary>
        public static XHa y(string source, string message, params object[] args) {
            // Every caller shares the single table held in T instead of building a new one.
            return Xos.y(T, source, message, args);
        }

        /// <summary>
        /// Created when the class is first used, so the table is built once.
        /// </summary>
        public static XWe T = new XWe();
    }
}
