/*
 * Supplies Japanese translations for a fixed set of English messages and builds localized
 * exceptions. g passes the shared instance p, together with the code, message and arguments, to
 * OV.J to produce an HB.
 */
namespace rxo200P {
internal class WBX : F {
    private iii<string, string> translations = null;
    protected internal WBX() {
        translations = new iii<string, string>();
        translations.d("If you are using OAuth, you must provide the authtoken. If you are using client login, you must provide the email and password.", "OAuthを使用する場合、authtokenを指定する必要があります。クライアントログインを使用する場合、Emailとパスワードを指定する必要があります。");
        translations.d("Authentication failed. Reenter your credentials.", "認証に失敗しました。認証情報を再入力してください。");
        translations.d("Authentication failed: {0}", "認証に失敗しました：{0}");
        translations.d("The Google service type must be specified for client login.", "クライアントログインにGoogleサービスのタイプを指定する必要があります。");
        translations.d("Both the OAuth Client Id and Client Secret must be specified.", "OAuthClientIdおよびOAuthClientSecretの両方を指定する必要があります。");
        translations.d("The token is expired. Tokens are valid for 3600 seconds.", "トークンの有効期限が切れています。有効期限は3600秒です。");
    }
    public string f(string language, string message) {
        string result = message;
        // The translation is used only when the language equals OV.l and a non-empty translation
        // exists; otherwise the message is returned unchanged.
        if (language.Equals(OV.l)) {
            // Lookup is by the exact English text, placeholders such as {0} included, so callers
            // must pass the untranslated format string.
            string translated = translations.F(message);
            if (!LF.Sk(translated)) {
                result = translated;
            }
        }
        return result;
    }
    public static HB g(string code, string message, params object[] args) {
        return OV.J(p, code, message, args);
    }
    public static WBX p = new WBX();
}
}
