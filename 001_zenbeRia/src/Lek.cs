namespace zenbeRia {

using System;

/// <summary>
/// Represents the captions of all user interface elements in a form or message box.
/// </summary>
    internal class Lek : eB {
        /// <summary>
        /// Maps each English default message to its Japanese text; the English string itself is the
        /// lookup key, so a caller's default must match an entry character for character to be
        /// translated.
        /// </summary>
        private LQH<string, string> translations = null;
        /// <summary>
        /// Built once through the static R field, so every lookup shares this one table; adding a
        /// message means adding its exact English default here.
        /// </summary>
        protected internal Lek() {
            // Constructs a Captions instance with the default list of key-value pairs. The default implementation
            // translates the keys according to the Japanese locale.
            translations = new LQH<string, string>();
		    translations.B("Either AuthUID or AuthDN must be specified.","AuthUIDまたはAuthDNのいずれかを指定する必要があります。");
		    translations.B("You must provide UserBaseDN when providing AuthUID.","AuthUIDを提供する場合はUserBaseDNを提供する必要があります。");
		    translations.B("Could not find user {0}.","ユーザー{0}が見つかりません。");
            translations.B("The password text can't be encoded to UTF-16LE bytes.","パスワードテキストをUTF-16LEバイトにエンコードできません。");
            translations.B("Status of last server result: {0}. Last result description: {1}","サーバーの最終結果の状況: {0}。最終結果の説明: {1}");
		    translations.B("Error pushing LDAP search result: {0}","LDAP検索結果の受け渡しのエラー: {0}");
		    translations.B("LDAP Code: {0}. Error due to an attribute problem: {1}","LDAPコード: {0}。属性の問題に起因するエラー: {1}");
		    translations.B("LDAP Code: {0}. Error due to a naming problem with the DN: {1}","LDAPコード: {0}。DNによる名前付けの問題に起因するエラー: {1}");
		    translations.B("LDAP Code: {0}. Error authenticating user {1}","LDAPコード: {0}。ユーザー{1}の認証のエラー");
		    translations.B("LDAP Code: {0}. Error due to a security problem: {1}","LDAPコード: {0}。セキュリティの問題に起因するエラー: {1}");
		    translations.B("LDAP Code: {0}. Error due to a service problem: {1}","LDAPコード: {0}。サービスの問題に起因するエラー: {1}");
		    translations.B("LDAP Code: {0}. Error due to an update problem: {1}.","LDAPコード: {0}。更新の問題に起因するエラー: {1}。");
		    translations.B("LDAP Code: {0}. Connection error: {1}. ","LDAPコード: {0}。接続エラー: {1}。");
		    // The placeholders appear as {0}, {2}, {1} on purpose in both languages; the
		    // connection event is argument 1 and the status error argument 2, so swapping them
		    // would mislabel the values.
		    translations.B("LDAP Code: {0}. Connection status error: {2}. Connection event: {1}","LDAPコード: {0}。接続状況エラー: {2}。接続イベント: {1}");
		    translations.B("LDAP Code: {0}. Disconnection error: {1}","LDAPコード: {0}。接続の切断エラー: {1}");
		    translations.B("Error parsing LDAP search result: {0}","LDAP検索結果の解析のエラー: {0}");
		    translations.B("Password modified successfully","パスワードは正常に変更されました");
		    translations.B("LDAP Code: {0}. Description: {1}","LDAPコード: {0}。説明: {1}");
		    translations.B("pushDataFormat and pushDataFormatCol must be the same length.","pushDataFormatとpushDataFormatColは同じ長さでなければなりません。");
		    translations.B("The schema must be included as input.","スキーマを入力として含む必要があります。");
		    translations.B("The schema element NAME is required.","スキーマ要素NAMEが必要です。");
		    translations.B("The LDAP server returned the following referral. To follow referrals automatically, set FollowRedirects=TRUE in the connection string. REF: {0}","LDAPサーバーは次のリフェラルを返しました。自動的にリフェラルをフォローするには、接続文字列でFollowRedirects=TRUEを設定します。REF: {0}");
		    translations.B("The LDAP referral could not be followed.","LDAPリフェラルをフォローできませんでした。");
		    translations.B("Server name or IP invalid: {0}. You can also use the Port and BaseDN connection properties to specify the LDAP directory.","サーバー名またはIPが無効です: {0}。PortおよびBaseDN接続プロパティを使用してLDAPディレクトリを指定することもできます。");
		    translations.B("When performing an INSERT, a relative distinguished name (RDN) must be specified.","INSERTを実行する場合は、相対識別名（RDN）を指定する必要があります。");
		    translations.B("When modifying the RDN, other attributes cannot be updated.","RDNを変更する場合、他の属性は更新できません。");
		    translations.B("You must specify the Id of the item you wish to modify.","変更するアイテムのIDを指定する必要があります。");
		    translations.B("You must specify the Id of the entry you wish to delete.","削除するエントリのIDを指定する必要があります。");
		    translations.B("Only get, post, merge, and delete are valid actions.","get、post、merge、deleteだけが有効なアクションです。");
		    translations.B("The distinguished name {0} does not exist on the LDAP server.","識別名{0}はLDAPサーバーに存在しません。");
		    translations.B("Results cannot be limited based on the RDN. Only searching by complete DNs is supported.","結果をRDNに基づいて制限することはできません。完全なDNによる検索だけがサポートされます。");
		    translations.B("Wildcard searches cannot be performed on distinguished names. Search using the full DN and the equals operator.","識別名にワイルドカード検索は実行できません。完全なDNと等価演算子を使用して検索してください。");
		    translations.B("LDAP does not support search filters with < or >. Use <= and >= instead.","LDAPは<または>を使用した検索フィルターをサポートしません。代わりに<=と>=を使用してください。");
		    translations.B("The operator {0} is not supported.","演算子{0}はサポートされていません。");
		    translations.B("The server specified in the DN does not match the server specified in the connection string.","DNで指定されたサーバーは、接続文字列で指定されたサーバーと一致しません。");
		    translations.B("The operation {0} has not been mapped.","操作{0}がマッピングされていません。");
        }

        /// <summary>
        /// Provides captions for user-interface elements.
        /// </summary>
        /// <param name="key">The locale identifier of the current culture.</param>
        /// <param name="default_">The value to return if the the key is not found.</param>
        /// <returns>The caption.</returns>
        public string Hp(string key, string default_) {
            // Starts from the English default so that any other culture, or a Japanese lookup that
            // finds nothing, still returns readable text.
            string value_ = default_;
            // Determine if the culture is Japanese.
            if (key.Equals(LSB.p)) { 
                // The culture is Japanese, so see if the caption exists in the Japanese locale.
                string value_2 = translations.B(default_);
                // If the caption exists, return it.
                if (value_2 != null) value_ = value_2;
            }
            // Return the caption.
            return value_;
        }

        /// <summary>
        /// Retrieves an error, warning, or informational message that should be displayed to the user.
        /// </summary>
        /// <param name="key">The key that identifies the caption to retrieve.</param>
        /// <param name="default_">The caption to return if the key is not found in the current locale.</param>
        /// <param name="parameters">Replacement text for any tokens in the caption.</param>
        public static LUc S(string key, string default_, params object[] parameters) {
            // Always goes through the shared R provider; the key names the error kind, while
            // default_ is both the fallback text and the key into the translation table.
            LUc value_ = LSB.E(R, key, default_, parameters);
            // Return the string.
            return (value_);
        }

        /// <summary>
        /// Caption provider to use for localization and customization.
        /// </summary>
        public static Lek R = new Lek();
    }
}
