/*
 * Maps English error messages to Japanese text. cd returns the Japanese text only when lang equals
 * Cnv.C and the message is in the table; otherwise it returns msg unchanged. The static b passes
 * the shared instance c to Cnv.g together with a type, message and format arguments, so other
 * operations such as the password reset and search can throw catalog-backed errors.
 */
using System;
namespace calrebex {
	internal class CUj : Un {
		/// <summary>
		/// Keyed by the exact English text. A message gets a translation only if its text,
		/// including its placeholders and punctuation, matches a key character for character.
		/// </summary>
		private CRk<string, string> _errDiag=new CRk<string, string>();

		protected internal CUj() {
			_errDiag.K ("Either AuthUID or AuthDN must be specified.","AuthUIDまたはAuthDNのいずれかを指定する必要があります。");
			_errDiag.K ("You must provide UserBaseDN when providing AuthUID.",
				"AuthUIDを提供する場合はUserBaseDNを提供する必要があります。");
			_errDiag.K ("Could not find user {0}.","ユーザー{0}が見つかりません。");
			_errDiag.K ("The password text can't be encoded to UTF-16LE bytes.",
				"パスワードテキストをUTF-16LEバイトにエンコードできません。");
			_errDiag.K ("Status of last server result: {0}. Last result description: {1}",
				"サーバーの最終結果の状況: {0}。最終結果の説明: {1}");
			_errDiag.K ("Error pushing LDAP search result: {0}","LDAP検索結果の受け渡しのエラー: {0}");
			_errDiag.K (
				"LDAP Code: {0}. Error due to an attribute problem: {1}","LDAPコード: {0}。属性の問題に起因するエラー: {1}");
			_errDiag.K ("LDAP Code: {0}. Error due to a naming problem with the DN: {1}",
				"LDAPコード: {0}。DNによる名前付けの問題に起因するエラー: {1}");
			_errDiag.K ("LDAP Code: {0}. Error authenticating user {1}",
				"LDAPコード: {0}。ユーザー{1}の認証のエラー");
			_errDiag.K ("LDAP Code: {0}. Error due to a security problem: {1}",
				"LDAPコード: {0}。セキュリティの問題に起因するエラー: {1}");
			_errDiag.K ("LDAP Code: {0}. Error due to a service problem: {1}",
				"LDAPコード: {0}。サービスの問題に起因するエラー: {1}");
			// This key ends with a period and the one below ends with a space. Callers must pass
			// exactly the same text, or cd falls back to the English.
			_errDiag.K ("LDAP Code: {0}. Error due to an update problem: {1}.",
				"LDAPコード: {0}。更新の問題に起因するエラー: {1}。");
			_errDiag.K ("LDAP Code: {0}. Connection error: {1}. ","LDAPコード: {0}。接続エラー: {1}。");
			// The placeholders appear in the order {2} then {1} in both languages, so the format
			// arguments fill them the same way in each.
			_errDiag.K (
				"LDAP Code: {0}. Connection status error: {2}. Connection event: {1}","LDAPコード: {0}。接続状況エラー: {2}。接続イベント: {1}");
			_errDiag.K ("LDAP Code: {0}. Disconnection error: {1}","LDAPコード: {0}。接続の切断エラー: {1}");
			_errDiag.K ("Error parsing LDAP search result: {0}","LDAP検索結果の解析のエラー: {0}");
			_errDiag.K ("Password modified successfully","パスワードは正常に変更されました");
			_errDiag.K ("LDAP Code: {0}. Description: {1}","LDAPコード: {0}。説明: {1}");
			_errDiag.K ("pushDataFormat and pushDataFormatCol must be the same length.",
				"pushDataFormatとpushDataFormatColは同じ長さでなければなりません。");
			_errDiag.K ("The schema must be included as input.","スキーマを入力として含む必要があります。");
			_errDiag.K ("The schema element NAME is required.","スキーマ要素NAMEが必要です。");
			_errDiag.K (
				"The LDAP server returned the following referral. To follow referrals automatically, set FollowRedirects=TRUE in the connection string. REF: {0}",
				"LDAPサーバーは次のリフェラルを返しました。自動的にリフェラルをフォローするには、接続文字列でFollowRedirects=TRUEを設定します。REF: {0}");
			_errDiag.K ("The LDAP referral could not be followed.","LDAPリフェラルをフォローできませんでした。");
			_errDiag.K (
				"Server name or IP invalid: {0}. You can also use the Port and BaseDN connection properties to specify the LDAP directory.",
				"サーバー名またはIPが無効です: {0}。PortおよびBaseDN接続プロパティを使用してLDAPディレクトリを指定することもできます。");
			_errDiag.K (
				"When performing an INSERT, a relative distinguished name (RDN) must be specified.",
				"INSERTを実行する場合は、相対識別名（RDN）を指定する必要があります。");
			_errDiag.K ("When modifying the RDN, other attributes cannot be updated.",
				"RDNを変更する場合、他の属性は更新できません。");
			_errDiag.K ("You must specify the Id of the item you wish to modify.",
				"変更するアイテムのIDを指定する必要があります。");
			_errDiag.K ("You must specify the Id of the entry you wish to delete.",
				"削除するエントリのIDを指定する必要があります。");
			_errDiag.K ("Only get, post, merge, and delete are valid actions.",
				"get、post、merge、deleteだけが有効なアクションです。");
			_errDiag.K ("The distinguished name {0} does not exist on the LDAP server.",
				"識別名{0}はLDAPサーバーに存在しません。");
			_errDiag.K (
				"Results cannot be limited based on the RDN. Only searching by complete DNs is supported.",
				"結果をRDNに基づいて制限することはできません。完全なDNによる検索だけがサポートされます。");
			_errDiag.K (
				"Wildcard searches cannot be performed on distinguished names. Search using the full DN and the equals operator.",
				"識別名にワイルドカード検索は実行できません。完全なDNと等価演算子を使用して検索してください。");
			_errDiag.K (
				"LDAP does not support search filters with < or >. Use <= and >= instead.",
				"LDAPは<または>を使用した検索フィルターをサポートしません。代わりに<=と>=を使用してください。");
			_errDiag.K ("The operator {0} is not supported.","演算子{0}はサポートされていません。");
			_errDiag.K (
				"The server specified in the DN does not match the server specified in the connection string.",
				"DNで指定されたサーバーは、接続文字列で指定されたサーバーと一致しません。");
			_errDiag.K ("The operation {0} has not been mapped.","操作{0}がマッピングされていません。");
		}

		/// <summary>
		/// Works as a lookup with fallback. If lang is not Cnv.C, or _errDiag.f returns null for an
		/// unknown message, the original msg is returned. The Japanese text still has its {0} and
		/// {1} placeholders, so formatting must happen after translation.
		/// </summary>
		public string cd(string lang, string msg) {
			string res=msg;
			if (lang.Equals(Cnv.C)) {
				string translated=_errDiag.f(msg);
				if (translated!=null)
					res=translated;
			}
			return res;
		}

		/// <summary>
		/// args are passed through to Cnv.g unchanged, so the placeholders in msg are filled there
		/// and not here.
		/// </summary>
		public static CgF b(string type, string msg, params object[] args) {
			return Cnv.g(c,type,msg,args);
		}

		/// <summary>
		/// Single shared instance that b passes to Cnv.g. Its constructor fills the table once when
		/// the class is initialized.
		/// </summary>
		public static CUj c=new CUj();
	}
}
