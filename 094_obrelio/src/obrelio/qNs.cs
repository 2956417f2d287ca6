/*
 * Holds the error-message catalog and the factory for errors raised in this package. The
 * constructor fills a table that maps English message texts to Japanese ones. CV returns the
 * Japanese text when language equals qrX.S, and k builds an error through qrX.G with the shared
 * instance G. CV passes the whole message to messages.O, so keys are full sentences whose {0} and
 * {1} placeholders stay unfilled.
 */
using System;
using rsb;
namespace obrelio {
    internal class qNs : NX {
        protected internal qNs() {
            // Each key keeps its placeholders, and its Japanese value uses the same ones, so
            // arguments fill both versions alike.
            messages = new qMj<string, string>();
            messages.N("Unable to process JSON response: conversion from byte to string failed.", "JSON応答を処理できません。バイトから文字列への変換に失敗しました。");
            messages.N("Invalid response.", "無効な応答です。");
            messages.N("Error parsing response data.", "応答データの解析でエラーがありました。");
            messages.N("The distance could not be converted into an int.", "距離を整数に変換できませんでした。");
            messages.N("The input {0} is required for this operation.", "この操作には入力{0}が必要です。");
            messages.N("Error attempting to delete Id {0}. {1}", "ID{0}の削除でエラーがありました。{1}");
            messages.N("Error attempting to unlike the target {0}. {1}", "ターゲット{0}のいいね！の取り消しでエラーがありました。{1}");
            messages.N("To retrieve an insights, the Id or the URL is required. Or, you can specify the target, insight name, or period, from which the URL can be generated.", "インサイトを取得するには、IDまたはURLが必要です。または、URLの生成が可能なターゲット、インサイト名、または期間を指定できます。");
            messages.N("An invalid insert was attempted. Make sure that at least one writable field is specified in the insert.", "無効な挿入が試行されました。少なくとも1つの書き込み可能なフィールドが挿入に指定されていることを確認してください。");
            messages.N("Unable to understand privacy_type {0}. Enter OPEN, CLOSED, or SECRET.", "privacy_type{0}を解釈できません。OPEN、CLOSED、またはSECRETを入力してください。");
            messages.N("Error attempting to like the Id {0}. {1}", "ID{0}のいいね！でエラーがありました。{1}");
            messages.N("Either a link or a message must be specified when inserting a Post.", "投稿の挿入時には、リンクまたはメッセージのいずれかを指定する必要があります。");
            messages.N("Error attempting to update the event Id {0}. {1}", "イベントID{0}の更新でエラーがありました。{1}");
            messages.N("You must be using your own Facebook App to create and retrieve App Insights. Specify the OAuthClientId and OAuthClientSecret connection properties.", "アプリインサイトを作成および取得するには、独自のFacebookアプリを使用する必要があります。OAuthClientIdおよびOAuthClientSecret接続プロパティを指定してください。");
            messages.N("The OAuth Access Token must be specified to perform this operation.", "この操作を実行するには、OAuthアクセストークンを指定する必要があります。");
            messages.N("You must specify the Location connection string property to indicate where the schema file will be saved.", "Location接続文字列プロパティを指定して、スキーマファイルの保存場所を示す必要があります。");
            messages.N("Unable to authenticate as {0}. It is not authorized for use by the current account or Facebook app.", "{0}として認証できません。現在のアカウントまたはFacebookアプリでの使用は承認されていません。");
            messages.N("A target must be specified to perform this operation.", "この操作を実行するには、ターゲットを指定する必要があります。");
            messages.N("Either an Id or a target must be specified to retrieve {0}.", "{0}を取得するには、IDまたはターゲットのいずれかを指定する必要があります。");
            messages.N("Either a target must be specified or an access token must be set in the connection string to retrieve {0}.", "{0}を取得するには、ターゲットを指定するか、接続文字列でアクセストークンを指定する必要があります。");
            messages.N("Either an Id or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "{0}を取得するには、IDまたはSearchTermsを指定するか、接続文字列でアクセストークンを指定する必要があります。");
            messages.N("Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "{0}を取得するには、ID、Target、またはSearchTermsを指定するか、接続文字列でアクセストークンを指定する必要があります。");
            messages.N("Either an Id or a target must be specified to retrieve Insights.", "インサイトを取得するには、IDまたはターゲットのいずれかを指定する必要があります。");
            messages.N("Could not authenticate to Facebook: {0}.", "Facebookに対して認証できませんでした：{0}。");
            messages.N("Could not authenticate to Facebook. Refer to the help documentation for instructions on authenticating to Facebook.", "Facebookに対して認証できませんでした。Facebookに対する認証方法については、ヘルプドキュメントを参照してください。");
        }	
        /// <summary>
        /// Returns message unchanged unless language equals qrX.S and messages.O yields a non-null
        /// text. For example, "Invalid response." gives its Japanese entry under qrX.S, and a text
        /// with no entry comes back as is.
        /// </summary>
        public string CV(string language, string message) {
            string text = message;
            if (language.Equals(qrX.S))
            {
                string translated = messages.O(message);
                if (translated != null)
                {
                    text = translated;
                }
            }
            string result = text;
            return result;
        }	
        /// <summary>
        /// Callers throw the returned qWM directly, so it derives from Exception; the code, message
        /// and arguments go to qrX.G together with G.
        /// </summary>
        public static qWM k(string code, string message, params object[] args) {
            qWM error = qrX.G(G, code, message, args);
            return error;
        }
        /// <summary>
        /// Created during static initialization, and its constructor fills the instance's table.
        /// </summary>
        public static qNs G = new qNs();
        /// <summary>
        /// The null initializer runs before the constructor body, so the table assigned in the
        /// constructor is the one that remains.
        /// </summary>
        private qMj<string, string> messages = null;
    }
}
