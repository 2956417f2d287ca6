/*
 * Holds a fixed table that pairs English error and status messages from the LDAP operations with
 * Japanese text. MH returns the Japanese text when the requested language equals Mal.H and the
 * table has an entry. A single shared instance is created in a static field, and P hands it to
 * Mal.m together with an error name, a message and format arguments. Callers such as the search,
 * modify and reset-password operations then throw the MKN that P returns. Placeholders like {0}
 * and {1} appear in both languages, so format arguments fill in the same way after translation.
 */
using System;
namespace gallaZa
{
	internal class MHz : tl
	{
		protected internal MHz()
		{
			// The table is filled once, here. Each key is the English text as callers write it,
			// with placeholders and trailing punctuation or spaces included, so a caller's message
			// must carry the same text to be found.
			this.translations = new Mxp<string, string>();
			this.translations.I("Either AuthUID or AuthDN must be specified.", "AuthUIDまたはAuthDNのいずれかを指定する必要があります。");
			this.translations.I("You must provide UserBaseDN when providing AuthUID.", "AuthUIDを提供する場合はUserBaseDNを提供する必要があります。");
			this.translations.I("Could not find user {0}.", "ユーザー{0}が見つかりません。");
			this.translations.I("The password text can't be encoded to UTF-16LE bytes.", "パスワードテキストをUTF-16LEバイトにエンコードできません。");
			this.translations.I("Status of last server result: {0}. Last result description: {1}", "サーバーの最終結果の状況: {0}。最終結果の説明: {1}");
			this.translations.I("Error pushing LDAP search result: {0}", "LDAP検索結果の受け渡しのエラー: {0}");
			this.translations.I("LDAP Code: {0}. Error due to an attribute problem: {1}", "LDAPコード: {0}。属性の問題に起因するエラー: {1}");
			this.translations.I("LDAP Code: {0}. Error due to a naming problem with the DN: {1}", "LDAPコード: {0}。DNによる名前付けの問題に起因するエラー: {1}");
			this.translations.I("LDAP Code: {0}. Error authenticating user {1}", "LDAPコード: {0}。ユーザー{1}の認証のエラー");
			this.translations.I("LDAP Code: {0}. Error due to a security problem: {1}", "LDAPコード: {0}。セキュリティの問題に起因するエラー: {1}");
			this.translations.I("LDAP Code: {0}. Error due to a service problem: {1}", "LDAPコード: {0}。サービスの問題に起因するエラー: {1}");
			this.translations.I("LDAP Code: {0}. Error due to an update problem: {1}.", "LDAPコード: {0}。更新の問題に起因するエラー: {1}。");
			this.translations.I("LDAP Code: {0}. Connection error: {1}. ", "LDAPコード: {0}。接続エラー: {1}。");
			// Placeholder order differs from position order in this entry: {2} comes before {1} in
			// both languages, so each argument keeps its meaning after translation.
			this.translations.I("LDAP Code: {0}. Connection status error: {2}. Connection event: {1}", "LDAPコード: {0}。接続状況エラー: {2}。接続イベント: {1}");
			this.translations.I("LDAP Code: {0}. Disconnection error: {1}", "LDAPコード: {0}。接続の切断エラー: {1}");
			this.translations.I("Error parsing LDAP search result: {0}", "LDAP検索結果の解析のエラー: {0}");
			this.translations.I("Password modified successfully", "パスワードは正常に変更されました");
			this.translations.I("LDAP Code: {0}. Description: {1}", "LDAPコード: {0}。説明: {1}");
			this.translations.I("pushDataFormat and pushDataFormatCol must be the same length.", "pushDataFormatとpushDataFormatColは同じ長さでなければなりません。");
			this.translations.I("The schema must be included as input.", "スキーマを入力として含む必要があります。");
			this.translations.I("The schema element NAME is required.", "スキーマ要素NAMEが必要です。");
			this.translations.I("The LDAP server returned the following referral. To follow referrals automatically, set FollowRedirects=TRUE in the connection string. REF: {0}", "LDAPサーバーは次のリフェラルを返しました。自動的にリフェラルをフォローするには、接続文字列でFollowRedirects=TRUEを設定します。REF: {0}");
			this.translations.I("The LDAP referral could not be followed.", "LDAPリフェラルをフォローできませんでした。");
			this.translations.I("Server name or IP invalid: {0}. You can also use the Port and BaseDN connection properties to specify the LDAP directory.", "サーバー名またはIPが無効です: {0}。PortおよびBaseDN接続プロパティを使用してLDAPディレクトリを指定することもできます。");
			this.translations.I("When performing an INSERT, a relative distinguished name (RDN) must be specified.", "INSERTを実行する場合は、相対識別名（RDN）を指定する必要があります。");
			this.translations.I("When modifying the RDN, other attributes cannot be updated.", "RDNを変更する場合、他の属性は更新できません。");
			this.translations.I("You must specify the Id of the item you wish to modify.", "変更するアイテムのIDを指定する必要があります。");
			this.translations.I("You must specify the Id of the entry you wish to delete.", "削除するエントリのIDを指定する必要があります。");
			this.translations.I("Only get, post, merge, and delete are valid actions.", "get、post、merge、deleteだけが有効なアクションです。");
			this.translations.I("The distinguished name {0} does not exist on the LDAP server.", "識別名{0}はLDAPサーバーに存在しません。");
			this.translations.I("Results cannot be limited based on the RDN. Only searching by complete DNs is supported.", "結果をRDNに基づいて制限することはできません。完全なDNによる検索だけがサポートされます。");
			this.translations.I("Wildcard searches cannot be performed on distinguished names. Search using the full DN and the equals operator.", "識別名にワイルドカード検索は実行できません。完全なDNと等価演算子を使用して検索してください。");
			this.translations.I("LDAP does not support search filters with < or >. Use <= and >= instead.", "LDAPは<または>を使用した検索フィルターをサポートしません。代わりに<=と>=を使用してください。");
			this.translations.I("The operator {0} is not supported.", "演算子{0}はサポートされていません。");
			this.translations.I("The server specified in the DN does not match the server specified in the connection string.", "DNで指定されたサーバーは、接続文字列で指定されたサーバーと一致しません。");
			this.translations.I("The operation {0} has not been mapped.", "操作{0}がマッピングされていません。");
		}

		/// <summary>
		/// Falls back to the message passed in: a language other than Mal.H, or a lookup that
		/// returns null, returns message unchanged. Example: with language Mal.H and "Could not
		/// find user {0}." the Japanese text is returned with {0} still in it, because no
		/// formatting happens here.
		/// </summary>
		public string MH(string language, string message)
		{
			string result = message;
			// language must not be null, since Equals is called on it.
			bool flag = language.Equals(Mal.H);
			if (flag)
			{
				string value = this.translations.d(message);
				flag = (value != null);
				if (flag)
				{
					result = value;
				}
			}
			return result;
		}

		/// <summary>
		/// Passes the shared instance h so that Mal.m can reach this table. name is a category
		/// label such as "LDAP Search Entries Exception", and args fill the message placeholders.
		/// The result is an exception, since callers throw it.
		/// </summary>
		public static MKN P(string name, string message, params object[] args)
		{
			MKN result = Mal.m(MHz.h, name, message, args);
			return result;
		}

		/// <summary>
		/// Built when the class is first used, and the constructor fills the table before P can
		/// read h.
		/// </summary>
		public static MHz h = new MHz();

		/// <summary>
		/// The null is replaced in the constructor before any lookup can happen.
		/// </summary>
		private Mxp<string, string> translations = null;
	}
}
