/*
 * Holds English-to-Japanese translations of OAuth error messages, filled once in the constructor
 * and shared through Instance. Localize returns a translation only when the language equals
 * Translator.JapaneseLanguage and the exact message has an entry; any other language or message
 * comes back unchanged.
 */
using System;

namespace QueryEngine {
internal class OAuthMessageCatalog :  IPathResolver {
private TypedHashtable<string,  string> messages = null;

/// <summary>
/// Keys are the exact English texts callers pass to Localize, so changing an English message here
/// without changing its caller leaves it untranslated.
/// </summary>
protected internal OAuthMessageCatalog() {
  messages = new TypedHashtable<string, string>();
  messages.Set("Timeout. Please try again.", "タイムアウトしました。再度試してください。");
  messages.Set("The verifier property must be set before calling this method.", "このメソッドを呼び出す前にVerifierプロパティを設定する必要があります。");
  messages.Set(
  "Unknown signature method.",
  "不明な署名方法。"
  );
  messages.Set(
  "Cryptographic packages not available, unable to compute HMAC.",
  "暗号パッケージは利用不可能です。HMACを計算できません。。"
  );
  messages.Set(
  "oauth signature must be specified.",
  "oauth_signatureを指定する必要があります。"
  );
  messages.Set("Unable to set the oauth signature.", "oauth_signatureを設定できません。");
  messages.Set("No access token URL specified.", "アクセストークンURLは指定されていません。");
  messages.Set(
  "No client Id specified in ClientId property.",
  "ClientIdプロパティにクライアントIDは指定されていません。"
  );
  messages.Set(
  "No client secret specified in ClientSecret property.",
  "ClientSecretプロパティにクライアントコードは指定されていません。"
  );
  messages.Set(
  "Invalid authorization grant type.",
  "無効な承認許可タイプ。"
  );
  messages.Set(
  "RefreshToken is required to refresh the access token.",
  "アクセストークンを更新するにはRefreshTokenが必要です。"
  );
  messages.Set(
  "No request token URL specified.",
  "リクエストトークンURLは指定されていません。"
  );
  messages.Set(
  "No authorization URL specified.",
  "承認URLは指定されていません。"
  );
  messages.Set(
  "No token specified in Token property.",
  "Tokenプロパティにトークンは指定されていません。"
  );
  messages.Set("Invalid URL.", "無効なURL。");
  // Both texts keep the {0} placeholder, so callers format the string that Localize returns rather
  // than passing an already formatted message.
  messages.Set(
  "Invalid CallbackURL '{0}'. Protocol scheme must be specified.",
  "無効なCallbackURL '{0}'。プロトコルスキームを指定する必要があります。"
  );
  messages.Set("Unknown JWT signature algorithm.", "不明なJWT署名アルゴリズム。");
  messages.Set(
  "The OAuth JWT Issuer, OAuth JWT Scope, OAuth JWT Audience properties must be specified.",
  "OAuth JWT Issuer、OAuth JWT Scope、OAuth JWT Audienceプロパティを指定する必要があります。"
  );
  messages.Set(
  "The OAuth JWT Store Path, OAuth JWT Store Password, OAuth JWT Scope properties must be specified.",
  "OAuth JWT Store Path、OAuth JWT Store Password、OAuth JWT Scopeプロパティを指定する必要があります。"
  );
  messages.Set("Invalid URL.", "無効なURL。");
  messages.Set(
  "The RSA-SHA1 oauth signature must be specified.",
  "RSA-SHA1 oauth_signatureを指定する必要があります。"
  );
  // This key was set earlier with a different translation; which one Localize returns depends on
  // how TypedHashtable.Set treats an existing key.
  messages.Set(
  "Unable to set the oauth signature.",
  "OAuth署名を設定できません。"
  );
  messages.Set(
  "No AuthorizationCode specified.",
  "No AuthorizationCode specified."
  );
}

/// <summary>
/// language must not be null, since Equals is called on it. Example: the Japanese language with
/// "Invalid URL." returns 無効なURL。, while any other language returns "Invalid URL." as given.
/// </summary>
public string Localize(string language, string message) {
  string localized = message;
  bool isJapanese = false;
  isJapanese = language.Equals(Translator.JapaneseLanguage);
  if (isJapanese) {
  string translation = null;
  translation = this.messages.Get(message);
  isJapanese = translation != null;
  if (isJapanese) {
  localized = translation;
  }
  }

  return  localized;
}

/// <summary>
/// A single shared catalog, built when the type initializes.
/// </summary>
public static OAuthMessageCatalog Instance = new OAuthMessageCatalog();
}
}
