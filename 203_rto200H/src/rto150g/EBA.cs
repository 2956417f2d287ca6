/*
 * Maps fixed English error messages to Japanese text and builds the exceptions thrown by the
 * request classes. The constructor fills a table keyed by the exact English message. AV returns
 * the Japanese entry only when its first argument equals EKr.m, and otherwise returns the English
 * text. The static B passes the shared instance n to EKr.N along with the operation name, message
 * and parameter values, so callers never create their own EBA.
 */
using System;
using System.Collections.Generic;

namespace rto150g {
	internal class EBA : fm {

		/// <summary>
		/// Keyed by the complete English text, so a lookup finds an entry only when the message
		/// matches a registered key character for character.
		/// </summary>
		private EVU<string, string> g = null;
		
		/// <summary>
		/// Registers the Japanese translations of the error messages.
		/// </summary>
		protected internal EBA() {
			g = new EVU<string, string> ();
			g.F("Either a recipient_id or recipient_screen_name must be specified when sending a direct message.", "ダイレクトメッセージを送信する場合は、recipient_idまたはrecipient_screen_nameのいずれかを指定する必要があります。" );
			g.F("You must provide valid coordinates, IP address, query, or attributes.", "有効な座標、IPアドレス、クエリー、または属性を提供する必要があります。" );
			g.F("SearchTerms must be specified.", "SearchTermsを指定する必要があります。" );
			g.F("Either user/password or oauth access token/secret must be specified.", "ユーザー/パスワードまたはOAuthアクセストークン/シークレットのいずれかを指定する必要があります。" );
			// The key and its translation both keep the {0} placeholder, so the same parameter
			// values fit either text.
			g.F("The '{0}' attribute must be specified.", "'{0}'属性を指定する必要があります。" );
			g.F("Either a screen name or user Id must be specified to call this operation with app-only authentication.", "この操作を認証なしで呼び出すには、画面名またはユーザーIDのいずれかを指定する必要があります。" );
			g.F("You must use user authentication to interact with this table.", "このテーブルと対話するには、ユーザー認証を使用する必要があります。" );
			g.F("Could not authenticate to Twitter. Please enter your user credentials to authenticate.", "Twitterから認証を受けることができませんでした。認証するユーザー資格情報を入力してください。" );
			g.F("Could not authenticate to Twitter: {0}", "Twitterから認証を受けることができませんでした: {0}" );
			g.F("The user_id or screen_name must be specified.", "user_idまたはscreen_nameを指定する必要があります。" );
			g.F("The OperationName must be specified.", "OperationNameを指定する必要があります。" );
			g.F("The OAuthClientId and OAuthClientSecret connection properties must be specified.", "OAuthClientIdとOAuthClientSecretの接続プロパティを指定する必要があります。" );
			g.F("Invalid AuthMode. Set AuthMode to 'Web' or 'App'.", "無効なAuthModeです。AuthModeを'Web'または'App'に設定してください。" );
			g.F("Authentication is required in all requests to Twitter. Please set the OAuth connection properties.", "Twitterへの要求にはすべて認証が必要です。OAuth接続プロパティを設定してください。" );
			g.F("You must specify the SearchTerms, User, or List fields to retrieve Tweets with application-only authentication.", "Application-Only認証を使用してツイートを取得するには、SearchTerms、User、またはListフィールドを指定する必要があります。" );
			g.F("You must specify the Subscriber, Member, Owner, or ListId fields to retrieve Lists with application-only authentication.", "Application-Only認証を使用してリストを取得するには、Subscriber、Member、Owner、またはListIdフィールドを指定する必要があります。" );
		}
		
		/// <summary>
		/// Gets the Native-language annotation for the specified English-language exception message.
		/// </summary>
		/// <returns>Returns the localized annotation, or the English message if no translation is registered.</returns>
		public string AV (string a, string b) {
            // Starts from the English text, so every path that finds no translation returns the
            // message unchanged.
            string c = b;
			// Equals is called on a itself, so a must not be null.
			bool skip = !a.Equals (EKr.m);
			if (!skip) {
				// A null from g.j means no entry is registered for this message.
				string d = g.j (b);
				skip = d == null;
				if (!skip) {
					c = d;
				}
			}
            return c;
		}
		
		/// <summary>
		/// Builds the exception for the given operation and message, using the
		/// Native-language annotation of the message where one exists.
		/// </summary>
		/// <returns>The exception to throw.</returns>
		public static Enj B (string opName, string exceptionMessage, params Object[] messageParamValues) {
			// Always uses the shared instance n, so every caller gets the same translation table.
			return EKr.N(n, opName, exceptionMessage, messageParamValues);
		}

		/// <summary>
		/// Created once when the class is first used; B depends on it.
		/// </summary>
		public static EBA n = new EBA ();
	}
}
