/*
 * Creates the connector's errors and translates their messages from English to Japanese. A single
 * static Default instance fills the translation table once in its constructor. Create passes that
 * instance and its arguments to ErrorFactory.m. Localize swaps a message for its table entry only
 * when the language argument equals ErrorFactory.V.
 */
using System;
using Microsoft.VisualBasic;

namespace App.Drivers
{
  class TwitterException : ConnectorBase
  {
    /// <summary>
    /// Keys must match an English message word for word, including placeholders such as {0}. Each
    /// Japanese value keeps the same placeholder.
    /// </summary>
    private KeyedStore<string,string> translations=null;

    protected internal TwitterException()
    {
      translations=new KeyedStore<string,string>();
      translations.Q("Either a recipient_id or recipient_screen_name must be specified when sending a direct message.","ダイレクトメッセージを送信する場合は、recipient_idまたはrecipient_screen_nameのいずれかを指定する必要があります。");
      translations.Q("You must provide valid coordinates, IP address, query, or attributes.","有効な座標、IPアドレス、クエリー、または属性を提供する必要があります。");
      translations.Q("SearchTerms must be specified.","SearchTermsを指定する必要があります。");
      translations.Q("Either user/password or oauth access token/secret must be specified.","ユーザー/パスワードまたはOAuthアクセストークン/シークレットのいずれかを指定する必要があります。");
      translations.Q("The '{0}' attribute must be specified.","'{0}'属性を指定する必要があります。");
      translations.Q("Either a screen name or user Id must be specified to call this operation with app-only authentication.","この操作を認証なしで呼び出すには、画面名またはユーザーIDのいずれかを指定する必要があります。");
      translations.Q("You must use user authentication to interact with this table.","このテーブルと対話するには、ユーザー認証を使用する必要があります。");
      translations.Q("Could not authenticate to Twitter. Please enter your user credentials to authenticate.","Twitterから認証を受けることができませんでした。認証するユーザー資格情報を入力してください。");
      translations.Q("Could not authenticate to Twitter: {0}","Twitterから認証を受けることができませんでした: {0}");
      translations.Q("The user_id or screen_name must be specified.","user_idまたはscreen_nameを指定する必要があります。");
      translations.Q("The OperationName must be specified.","OperationNameを指定する必要があります。");
      translations.Q("The OAuthClientId and OAuthClientSecret connection properties must be specified.","OAuthClientIdとOAuthClientSecretの接続プロパティを指定する必要があります。");
      translations.Q("Invalid AuthMode. Set AuthMode to 'Web' or 'App'.","無効なAuthModeです。AuthModeを'Web'または'App'に設定してください。");
      translations.Q("Authentication is required in all requests to Twitter. Please set the OAuth connection properties.","Twitterへの要求にはすべて認証が必要です。OAuth接続プロパティを設定してください。");
      translations.Q("You must specify the SearchTerms, User, or List fields to retrieve Tweets with application-only authentication.","Application-Only認証を使用してツイートを取得するには、SearchTerms、User、またはListフィールドを指定する必要があります。");
      translations.Q("You must specify the Subscriber, Member, Owner, or ListId fields to retrieve Lists with application-only authentication.","Application-Only認証を使用してリストを取得するには、Subscriber、Member、Owner、またはListIdフィールドを指定する必要があります。");
    }

    /// <summary>
    /// Returns the message unchanged when the language differs from ErrorFactory.V or when
    /// translations.e returns null for it. Example: with the matching language, "SearchTerms must
    /// be specified." yields its Japanese entry, while any text not in the table comes back as
    /// given.
    /// </summary>
    public string Localize(string language,string message)
    {
      string result=message;
      if(language.Equals(ErrorFactory.V)) {
        string translated = translations.e(message);
        if (translated!=null) {
          result=translated;
        }
      }
      string localized=result;
      return localized;
    }

    /// <summary>
    /// Callers here pass an operation title as afmt and the English message as avendor. The result
    /// type is global::TwitterException, a different type from this App.Drivers class.
    /// </summary>
    public static global::TwitterException Create(string afmt,string avendor,params object[] aarr)
    {
      global::TwitterException e=ErrorFactory.m(Default,afmt,avendor,aarr);
      return e;
    }

    /// <summary>
    /// Built once during static initialization, so every Create call shares a single translation
    /// table.
    /// </summary>
    public static TwitterException Default = new TwitterException();
  }
}
