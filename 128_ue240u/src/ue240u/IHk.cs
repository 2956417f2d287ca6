/*
 * Holds one shared table that pairs English error texts with Japanese ones, and offers static
 * helpers that pass that shared instance to vb. The static constructor creates A once, and the
 * instance constructor fills the table c. Q picks which text to return for a language. K, s and C
 * forward their arguments together with A to vb, so every call they make works with this one table
 * instance.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Timers;
using System.Web;

namespace ue240u {
    internal class IHk : Cu {
        /// <summary>
        /// Shared instance built once by the static constructor. K, s and C pass it to vb as their
        /// first argument.
        /// </summary>
        public static IHk A;
        static IHk() {
            A = new IHk();
        }
        /// <summary>
        /// Holds the English and Japanese text pairs that the constructor adds through c.n. Q is
        /// the only method here that reads it.
        /// </summary>
        private Nqp<string, string> c = null;
        protected internal IHk() {
            c = new Nqp<string, string>();
            // Each call gives c.n an English message and its Japanese counterpart. Q later calls
            // the one-argument c.n with an incoming English message, so the first argument here
            // must match the text callers pass, character for character.
            c.n("Timeout. Please try again.", "タイムアウトしました。再度試してください。");
            c.n("The verifier property must be set before calling this method.", "このメソッドを呼び出す前にVerifierプロパティを設定する必要があります。");
            c.n("Unknown signature method.", "不明な署名方法。");
            c.n("Cryptographic packages not available, unable to compute HMAC.", "暗号パッケージは利用不可能です。HMACを計算できません。。");
            c.n("oauth signature must be specified.", "oauth_signatureを指定する必要があります。");
            c.n("Unable to set the oauth signature.", "oauth_signatureを設定できません。");
            c.n("No access token URL specified.", "アクセストークンURLは指定されていません。");
            c.n("No client Id specified in ClientId property.", "ClientIdプロパティにクライアントIDは指定されていません。");
            c.n("No client secret specified in ClientSecret property.", "ClientSecretプロパティにクライアントコードは指定されていません。");
            c.n("Invalid authorization grant type.", "無効な承認許可タイプ。");
            c.n("RefreshToken is required to refresh the access token.", "アクセストークンを更新するにはRefreshTokenが必要です。");
            c.n("No request token URL specified.", "リクエストトークンURLは指定されていません。");
            c.n("No authorization URL specified.", "承認URLは指定されていません。");
            c.n("No token specified in Token property.", "Tokenプロパティにトークンは指定されていません。");
            c.n("Invalid URL.", "無効なURL。");
            c.n("Invalid CallbackURL '{0}'. Protocol scheme must be specified.", "無効なCallbackURL '{0}'。プロトコルスキームを指定する必要があります。");
            c.n("Unknown JWT signature algorithm.", "不明なJWT署名アルゴリズム。");
            c.n("The OAuthJWTIssuer property must be specified.", "OAuth JWT Issuer、OAuth JWT Scope、OAuth JWT Audienceプロパティを指定する必要があります。");
            c.n("The OAuthJWTCert and OAuthJWTCertSubject properties must be specified when using a signing certificate.", "OAuth JWT Store Path、OAuth JWT Store Password、OAuth JWT Scopeプロパティを指定する必要があります。");
            c.n("Invalid URL.", "無効なURL。");
            c.n("The RSA-SHA1 oauth signature must be specified.", "RSA-SHA1 oauth_signatureを指定する必要があります。");
            c.n("Unable to set the oauth signature.", "OAuth署名を設定できません。");
            c.n("No AuthorizationCode specified.", "No AuthorizationCode specified.");
            c.n("Unable to launch a browser to complete the OAuth process. Please see documentation for using Headless OAuth.", "The DISPLAY environment is need for OAuth process.");
            c.n("Invalid URL. URL: {0}", "Invalid URL. URL: {0}");
        }

        /// <summary>
        /// Returns message unchanged unless language equals vb.t. In that case it asks c.n for the
        /// entry tied to message and uses the result only when jj.Yd on it is false. Otherwise it
        /// falls back to the English text. For example, any language other than vb.t turns "Invalid
        /// URL." into "Invalid URL." with no lookup at all.
        /// </summary>
        public string Q(string language, string message) {
            string rm = message;
            bool flag = language.Equals(vb.t);
            if (flag) {
                string text = c.n(message);
                flag = !jj.Yd(text);
                if (flag) {
                    rm = text;
                }
            }
            return rm;
        }

        /// <summary>
        /// Hands A, key and args to vb.K and returns that string unchanged.
        /// </summary>
        public static string K(string key, params object[] args) {
            string rm = vb.K(A, key, args);
            return rm;
        }

        /// <summary>
        /// Hands A, code, message and args to vb.f and returns the FD it produces. IHo.qq throws
        /// the result of this call.
        /// </summary>
        public static FD s(string code, string message, params object[] args) {
            FD rm = vb.f(A, code, message, args);
            return rm;
        }

        /// <summary>
        /// Same as s, but also passes inner, which vb.U receives between message and args.
        /// </summary>
        public static FD C(Exception inner, string code, string message, params object[] args) {
            FD rm = vb.U(A, code, message, inner, args);
            return rm;
        }
    }
}
