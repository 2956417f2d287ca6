/*
 * Supplies the connector's error messages in a second language and creates its exceptions. The
 * constructor fills translations with fixed English messages paired with Japanese text. Localize
 * swaps a message for its pair only when the language argument equals Bootstrapper.G and the
 * lookup returns a value, and otherwise returns the message unchanged. Create passes the shared
 * Instance, with the source, message and arguments, to Bootstrapper.E and returns what it builds.
 */
using System;
using System.Collections.Generic;

namespace TwitterConnector
{
    class TwitterErrors : ErrorBase
    {

        /// <summary>
        /// Keys are whole English messages, some with a {0} placeholder; only the constructor fills
        /// the table.
        /// </summary>
        private Dictionary2<string, string> translations = null;

        protected internal TwitterErrors()
        {
            translations = new Dictionary2<string, string>();
            translations.j("Either a recipient_id or recipient_screen_name must be specified when sending a direct message.", "ダイレクトメッセージを送信する場合は、recipient_idまたはrecipient_screen_nameのいずれかを指定する必要があります。");
            translations.j("You must provide valid coordinates, IP address, query, or attributes.", "有効な座標、IPアドレス、クエリー、または属性を提供する必要があります。");
            translations.j("SearchTerms must be specified.", "SearchTermsを指定する必要があります。");
            translations.j("Either user/password or oauth access token/secret must be specified.", "ユーザー/パスワードまたはOAuthアクセストークン/シークレットのいずれかを指定する必要があります。");
            translations.j("The '{0}' attribute must be specified.", "'{0}'属性を指定する必要があります。");
            translations.j("Either a screen name or user Id must be specified to call this operation with app-only authentication.", "この操作を認証なしで呼び出すには、画面名またはユーザーIDのいずれかを指定する必要があります。");
            translations.j("You must use user authentication to interact with this table.", "このテーブルと対話するには、ユーザー認証を使用する必要があります。");
            translations.j("Could not authenticate to Twitter. Please enter your user credentials to authenticate.", "Twitterから認証を受けることができませんでした。認証するユーザー資格情報を入力してください。");
            translations.j("Could not authenticate to Twitter: {0}", "Twitterから認証を受けることができませんでした: {0}");
            translations.j("The user_id or screen_name must be specified.", "user_idまたはscreen_nameを指定する必要があります。");
            translations.j("The OperationName must be specified.", "OperationNameを指定する必要があります。");
            translations.j("The OAuthClientId and OAuthClientSecret connection properties must be specified.", "OAuthClientIdとOAuthClientSecretの接続プロパティを指定する必要があります。");
            translations.j("Invalid AuthMode. Set AuthMode to 'Web' or 'App'.", "無効なAuthModeです。AuthModeを'Web'または'App'に設定してください。");
            translations.j("Authentication is required in all requests to Twitter. Please set the OAuth connection properties.", "Twitterへの要求にはすべて認証が必要です。OAuth接続プロパティを設定してください。");
            translations.j("You must specify the SearchTerms, User, or List fields to retrieve Tweets with application-only authentication.", "Application-Only認証を使用してツイートを取得するには、SearchTerms、User、またはListフィールドを指定する必要があります。");
            translations.j("You must specify the Subscriber, Member, Owner, or ListId fields to retrieve Lists with application-only authentication.", "Application-Only認証を使用してリストを取得するには、Subscriber、Member、Owner、またはListIdフィールドを指定する必要があります。");
        }

        public string Localize(string language, string message)
        {
            string str = message;
            // language must not be null, since Equals is called on it; any other language returns
            // message untouched.
            if (language.Equals(Bootstrapper.G))
            {
                String strTmp = translations.Y(message);
                // A null result from Y leaves str as the original message.
                if (strTmp != null)
                {
                    str = strTmp;
                }
            }
            return str;
        }

        public static ConnectionException Create(string source, string message, params object[] args)
        {
            // Uses the static Instance rather than a new TwitterErrors, so the table is built once
            // for the type.
            ConnectionException exc = Bootstrapper.E(Instance, source, message, args);
            return exc;
        }

        //friendly static instance for convenience
        public static TwitterErrors Instance = new TwitterErrors();
    }
}
