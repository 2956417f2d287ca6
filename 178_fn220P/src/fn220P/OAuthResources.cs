/*
 * Supplies OAuth error messages with Japanese translations. A single shared instance, built in the
 * static constructor, fills a map from English text to translated text, and X picks the
 * translation for one locale. The static Localize and CreateException pass Instance to helpers in
 * fk. The English text is the lookup key, so a message translates only if it is passed exactly as
 * written here.
 */
using fn220P;

namespace fn220P
{
    internal class OAuthResources : N
    {
        public static OAuthResources Instance;

        static OAuthResources()
        {
            Instance = new OAuthResources();
        }

        private kuf<string, string> messages = null;

        protected internal OAuthResources()
        {
            // Keys are the exact messages passed by callers, such as JwtGenerator's "Unknown JWT
            // signature algorithm."; placeholders such as {0} appear in both the key and its
            // value.
            messages = new kuf<string, string>();
            messages.a("Timeout. Please try again.", "タイムアウトしました。再度試してください。");
            messages.a("The verifier property must be set before calling this method.", "このメソッドを呼び出す前にVerifierプロパティを設定する必要があります。");
            messages.a("Unknown signature method.", "不明な署名方法。");
            messages.a("Cryptographic packages not available, unable to compute HMAC.", "暗号パッケージは利用不可能です。HMACを計算できません。。");
            messages.a("oauth signature must be specified.", "oauth_signatureを指定する必要があります。");
            messages.a("Unable to set the oauth signature.", "oauth_signatureを設定できません。");
            messages.a("No access token URL specified.", "アクセストークンURLは指定されていません。");
            messages.a("No client Id specified in ClientId property.", "ClientIdプロパティにクライアントIDは指定されていません。");
            messages.a("No client secret specified in ClientSecret property.", "ClientSecretプロパティにクライアントコードは指定されていません。");
            messages.a("Invalid authorization grant type.", "無効な承認許可タイプ。");
            messages.a("RefreshToken is required to refresh the access token.", "アクセストークンを更新するにはRefreshTokenが必要です。");
            messages.a("No request token URL specified.", "リクエストトークンURLは指定されていません。");
            messages.a("No authorization URL specified.", "承認URLは指定されていません。");
            messages.a("No token specified in Token property.", "Tokenプロパティにトークンは指定されていません。");
            messages.a("Invalid URL.", "無効なURL。");
            messages.a("Invalid CallbackURL '{0}'. Protocol scheme must be specified.", "無効なCallbackURL '{0}'。プロトコルスキームを指定する必要があります。");
            messages.a("Unknown JWT signature algorithm.", "不明なJWT署名アルゴリズム。");
            messages.a("The OAuth JWT Issuer, OAuth JWT Scope, OAuth JWT Audience properties must be specified.", "OAuth JWT Issuer、OAuth JWT Scope、OAuth JWT Audienceプロパティを指定する必要があります。");
            messages.a("The OAuth JWT Store Path, OAuth JWT Store Password, OAuth JWT Scope properties must be specified.", "OAuth JWT Store Path、OAuth JWT Store Password、OAuth JWT Scopeプロパティを指定する必要があります。");
            messages.a("Invalid URL.", "無効なURL。");
            messages.a("The RSA-SHA1 oauth signature must be specified.", "RSA-SHA1 oauth_signatureを指定する必要があります。");
            messages.a("Unable to set the oauth signature.", "OAuth署名を設定できません。");
            messages.a("No AuthorizationCode specified.", "No AuthorizationCode specified.");
            messages.a("Unable to launch a browser to complete the OAuth process. Please see documentation for using Headless OAuth.", "The DISPLAY environment is need for OAuth process.");
            messages.a("Invalid URL. URL: {0}", "Invalid URL. URL: {0}");
        }

        /// <summary>ロケール情報を参照し、ロケールに応じたメッセージを返却する。</summary>
        public string X(string locale, string message)
        {
            string result = message;
            // Only the locale equal to fk.X is translated. Any other locale, a message not in the
            // map, or a lookup for which fc.UY holds returns the message unchanged. A null locale
            // would throw, since Equals is called on it.
            if (locale.Equals(fk.X))
            {
                string translated = messages.t(message);
                if (!fc.UY(translated))
                {
                    result = translated;
                }
            }

            string localized = result;
            return localized;
        }

        /// <summary>
        /// Static entry point bound to the shared Instance, so callers need no reference to it.
        /// </summary>
        public static string Localize(string message, params object[] args)
        {
            string result = fk.a(Instance, message, args);
            return result;
        }


        /// <summary>
        /// JwtGenerator calls this as CreateException("OAuthException", message); the code and
        /// message go with Instance to fk.s, and callers throw the hb it returns.
        /// </summary>
        public static hb CreateException(string code, string message, params object[] args)
        {
            hb exception = fk.s(Instance, code, message, args);
            return exception;
        }
    }
}
