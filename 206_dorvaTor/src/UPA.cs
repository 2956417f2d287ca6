/*
 * Maps fixed English messages to Japanese and builds localized messages and exceptions through one
 * shared instance. The constructor fills translations with English keys and Japanese texts. Ga
 * looks a text up unless the language equals UnW.w. The static A and v pass the shared instance d
 * to UnW.N and UnW.n, so those helpers work with this translation table.
 */
using System;

using dorvaTor;
namespace dorvaTor {
  internal class UPA : Mz {
    /// <summary>
    /// English message text is the key and Japanese text is the value; only the constructor writes
    /// to it.
    /// </summary>
    private UBS<string,string> translations = null;
    protected internal UPA() {
      translations = new UBS<string,string>();

      translations.I("Timeout. Please try again.", "タイムアウトしました。再度試してください。");
      translations.I("The verifier property must be set before calling this method.", "このメソッドを呼び出す前にVerifierプロパティを設定する必要があります。");
      translations.I("Unknown signature method.", "不明な署名方法。");
      translations.I("Cryptographic packages not available, unable to compute HMAC.", "暗号パッケージは利用不可能です。HMACを計算できません。。");
      translations.I("oauth signature must be specified.", "oauth_signatureを指定する必要があります。");
      translations.I("Unable to set the oauth signature.", "oauth_signatureを設定できません。");
      translations.I("No access token URL specified.", "アクセストークンURLは指定されていません。");
      translations.I("No client Id specified in ClientId property.", "ClientIdプロパティにクライアントIDは指定されていません。");
      translations.I("No client secret specified in ClientSecret property.", "ClientSecretプロパティにクライアントコードは指定されていません。");
      translations.I("Invalid authorization grant type.", "無効な承認許可タイプ。");
      translations.I("RefreshToken is required to refresh the access token.", "アクセストークンを更新するにはRefreshTokenが必要です。");
      translations.I("No request token URL specified.", "リクエストトークンURLは指定されていません。");
      translations.I("No authorization URL specified.", "承認URLは指定されていません。");
      translations.I("No token specified in Token property.", "Tokenプロパティにトークンは指定されていません。");
      translations.I("Invalid URL.", "無効なURL。");
      translations.I("Invalid CallbackURL '{0}'. Protocol scheme must be specified.", "無効なCallbackURL '{0}'。プロトコルスキームを指定する必要があります。");
      translations.I("Unknown JWT signature algorithm.", "不明なJWT署名アルゴリズム。");
      translations.I("The OAuth JWT Issuer, OAuth JWT Scope, OAuth JWT Audience properties must be specified.", 
        "OAuth JWT Issuer、OAuth JWT Scope、OAuth JWT Audienceプロパティを指定する必要があります。");
      translations.I("The OAuth JWT Store Path, OAuth JWT Store Password, OAuth JWT Scope properties must be specified.", 
        "OAuth JWT Store Path、OAuth JWT Store Password、OAuth JWT Scopeプロパティを指定する必要があります。");
      translations.I("Invalid URL.", "無効なURL。");
      translations.I("The RSA-SHA1 oauth signature must be specified.", "RSA-SHA1 oauth_signatureを指定する必要があります。");
      translations.I("Unable to set the oauth signature.", "OAuth署名を設定できません。");
    }

    public string Ga(string language, string text) {
      string c = text;

      // When the language is UnW.w the text is returned as given; otherwise an unlisted message
      // also comes back unchanged, because c keeps the original when the lookup gives null.
      if (!language.Equals(UnW.w)) {
        // get translation
        string val = translations.I(text);
        if (val != null)
          c = val;
      }
      return c;
    }

    public static string A(string message, params object[]  args) {
      string c = UnW.N(d, message, args);
      return c;
    }

    /// <summary>
    /// Returns the UgQ built by UnW.n instead of throwing it, so callers write throw UPA.v(...), as
    /// UPz does.
    /// </summary>
    public static UgQ v(string code, string message, params object[]  args) { 
      UgQ ret = UnW.n(d, code, message, args);
      return ret;
    }

    /// <summary>
    /// Shared instance, created with the class's static state; A and v both pass it on.
    /// </summary>
    public static UPA d = new UPA();
  }
}
