/*
 * Builds PP errors through NY with the shared Instance attached, and holds Japanese wording for a
 * fixed set of English messages. g looks a message up only when the language equals NY.m. It keeps
 * the English text when the table's answer fails the aa.SZ check.
 */
using System;

namespace dbo230h
{

  internal class GoogleAuthMessages : S
  {

    public static PP Error(string code, string message, params Object[] args)
    {
      PP error = NY.H(Instance, code, message, args);
      return error;
    }

    public static PP Error(Exception cause, string code, String message, params Object[] args)
    {
      PP error = NY.j(Instance, code, message, cause, args);
      return error;
    }

    /// <summary>
    /// Created once when the type loads and passed by both Error overloads.
    /// </summary>
    public static GoogleAuthMessages Instance = new GoogleAuthMessages();

    private hlD<string, string> translations = null;

    protected internal GoogleAuthMessages()
    {
      this.translations = new hlD<string, string>();
      // The keys are the English message texts themselves. If a message passed to Error changes,
      // the key here must change the same way, or its translation is no longer found.
      this.translations.k("If you are using OAuth, you must provide the authtoken. If you are using client login, you must provide the email and password.", "OAuthを使用する場合、authtokenを指定する必要があります。クライアントログインを使用する場合、Emailとパスワードを指定する必要があります。");
      this.translations.k("Authentication failed. Reenter your credentials.", "認証に失敗しました。認証情報を再入力してください。");
      this.translations.k("Authentication failed: {0}", "認証に失敗しました：{0}");
      this.translations.k("The Google service type must be specified for client login.", "クライアントログインにGoogleサービスのタイプを指定する必要があります。");
      this.translations.k("Both the OAuth Client Id and Client Secret must be specified.", "OAuthClientIdおよびOAuthClientSecretの両方を指定する必要があります。");
      this.translations.k("The token is expired. Tokens are valid for 3600 seconds.", "トークンの有効期限が切れています。有効期限は3600秒です。");
    }

    public String g(string language, string message)
    {
      string result = message;

      // For any other language, the message comes back as passed in.
      if (language.Equals(NY.m))
      {
        string translated = this.translations.k(message);

        if (!aa.SZ(translated))
        {
          result = translated;
        }
      }

      return result;
    }

  }

}
