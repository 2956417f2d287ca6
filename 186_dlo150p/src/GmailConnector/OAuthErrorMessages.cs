/*
 * Supplies the message table for OAuth and JWT errors, pairing English texts with Japanese
 * renderings. The shared Instance is built at type initialization. CreateException turns a code
 * and message into a GoogleApiException through ErrorResources.y, Format returns text through
 * ErrorResources.r, and Localize swaps in the Japanese text when the requested language matches.
 * JwtBuilder raises its missing-property and unknown-algorithm errors through CreateException,
 * using texts from this table.
 */
namespace GmailConnector
{
	using System;
	using System.IO;
	using System.Runtime;
	using System.Security;
	using System.Threading;

	// Provides localized strings for OAuth2.
	internal class OAuthErrorMessages : LocalizableBase
	{
		/// <summary>
		/// Keys must match the callers' texts exactly, including placeholders such as {0} in the
		/// CallbackURL message.
		/// </summary>
		private TypeRegistry<string, string> translations = null;
		protected internal OAuthErrorMessages() : base()
		{
			
		
			translations = new TypeRegistry<string, string>();
			translations.S("Timeout. Please try again.", "タイムアウトしました。再度試してください。");
			translations.S("The verifier property must be set before calling this method.", "このメソッドを呼び出す前にVerifierプロパティを設定する必要があります。");
			translations.S("Unknown signature method.", "不明な署名方法。");
			translations.S("Cryptographic packages not available, unable to compute HMAC.", "暗号パッケージは利用不可能です。HMACを計算できません。。");
			translations.S("oauth signature must be specified.", "oauth_signatureを指定する必要があります。");
			translations.S("Unable to set the oauth signature.", "oauth_signatureを設定できません。");
			translations.S("No access token URL specified.", "アクセストークンURLは指定されていません。");
			translations.S("No client Id specified in ClientId property.", "ClientIdプロパティにクライアントIDは指定されていません。");
			translations.S("No client secret specified in ClientSecret property.", "ClientSecretプロパティにクライアントコードは指定されていません。");
			translations.S("Invalid authorization grant type.", "無効な承認許可タイプ。");
			translations.S("RefreshToken is required to refresh the access token.", "アクセストークンを更新するにはRefreshTokenが必要です。");
			translations.S("No request token URL specified.", "リクエストトークンURLは指定されていません。");
			translations.S("No authorization URL specified.", "承認URLは指定されていません。");
			translations.S("No token specified in Token property.", "Tokenプロパティにトークンは指定されていません。");
			translations.S("Invalid URL.", "無効なURL。");
			translations.S("Invalid CallbackURL '{0}'. Protocol scheme must be specified.", "無効なCallbackURL '{0}'。プロトコルスキームを指定する必要があります。");
			translations.S("Unknown JWT signature algorithm.", "不明なJWT署名アルゴリズム。");
			translations.S("The OAuth JWT Issuer, OAuth JWT Scope, OAuth JWT Audience properties must be specified.", "OAuth JWT Issuer、OAuth JWT Scope、OAuth JWT Audienceプロパティを指定する必要があります。");
			translations.S("The OAuth JWT Store Path, OAuth JWT Store Password, OAuth JWT Scope properties must be specified.", "OAuth JWT Store Path、OAuth JWT Store Password、OAuth JWT Scopeプロパティを指定する必要があります。");
			translations.S("Invalid URL.", "無効なURL。");
			translations.S("The RSA-SHA1 oauth signature must be specified.", "RSA-SHA1 oauth_signatureを指定する必要があります。");
			translations.S("Unable to set the oauth signature.", "OAuth署名を設定できません。");
		}
		
		public string Localize(string language, string text)
		{
			string result = text;
			// Only a language equal to ErrorResources.P triggers the lookup. For any other
			// language, or for text absent from the table, the English input comes back unchanged.
			if (language.Equals(ErrorResources.P))
			{
				string translated = translations.K(text);
				if (translated != null)
				{
					result = translated;
				}
			}
			return result;
		}
		

		public static string Format(string message, params object[] args)
		{
			return ErrorResources.r(Instance, message, args);
		}
		

		/// <summary>
		/// For example, JwtBuilder.Build, given an algorithm other than RS256, throws what this
		/// returns for code OAuthException and 'Unknown JWT signature algorithm.'
		/// </summary>
		public static GoogleApiException CreateException(string code, string message, params object[] args)
		{
			return ErrorResources.y(Instance, code, message, args);
		}
		/// <summary>
		/// This is created during static initialization, so the table is filled before any static
		/// method here reads Instance.
		/// </summary>
		public static OAuthErrorMessages Instance = new OAuthErrorMessages();
	}
}
