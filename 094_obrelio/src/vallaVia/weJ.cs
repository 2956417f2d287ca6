/*
 * Maps English error messages to Japanese texts and returns either on request. The constructor
 * fills the translations table. The static instance m is the one that M passes to wIg.E, so errors
 * raised through M share one table. qm swaps a message for its paired text only when the language
 * equals wIg.f.
 */
using System;

namespace vallaVia {
	internal class weJ : eg {
		/// <summary>
		/// Keyed by the exact English text, so a message that differs by even one character gets no
		/// match in qm and stays in English.
		/// </summary>
		private wBv<String, String> translations = null; // the dictionary for errors

		protected internal weJ() {
			// initialize the dictionary
			translations = new wBv<String, String>();
			// The English strings here must match, character for character, the messages passed to
			// M elsewhere, such as the insert error in wfC, the delete error in weR or the
			// insights error in weN, or no translation is found.
			translations.l("Unable to process JSON response: conversion from byte to string failed.",
				"JSON応答を処理できません。バイトから文字列への変換に失敗しました。");
			translations.l("Invalid response.",
				"無効な応答です。");
			translations.l("Error parsing response data.",
				"応答データの解析でエラーがありました。");
			translations.l("The distance could not be converted into an int.",
				"距離を整数に変換できませんでした。");
			// Placeholders such as {0} and {1} appear in both texts, so the same format arguments
			// fill whichever version is chosen.
			translations.l("The input {0} is required for this operation.",
				"この操作には入力{0}が必要です。");
			translations.l("Error attempting to delete Id {0}. {1}",
				"ID{0}の削除でエラーがありました。{1}");
			translations.l("Error attempting to unlike the target {0}. {1}",
				"ターゲット{0}のいいね！の取り消しでエラーがありました。{1}");
			translations.l("To retrieve an insights, the Id or the URL is required. Or, you can specify the target, insight name, or period, from which the URL can be generated.",
				"インサイトを取得するには、IDまたはURLが必要です。または、URLの生成が可能なターゲット、インサイト名、または期間を指定できます。");
			translations.l("An invalid insert was attempted. Make sure that at least one writable field is specified in the insert.",
				"無効な挿入が試行されました。少なくとも1つの書き込み可能なフィールドが挿入に指定されていることを確認してください。");
			translations.l("Unable to understand privacy_type {0}. Enter OPEN, CLOSED, or SECRET.",
				"privacy_type{0}を解釈できません。OPEN、CLOSED、またはSECRETを入力してください。");
			translations.l("Error attempting to like the Id {0}. {1}",
				"ID{0}のいいね！でエラーがありました。{1}");
			translations.l("Either a link or a message must be specified when inserting a Post.",
				"投稿の挿入時には、リンクまたはメッセージのいずれかを指定する必要があります。");
			translations.l("Error attempting to update the event Id {0}. {1}",
				"イベントID{0}の更新でエラーがありました。{1}");
			translations.l("You must be using your own Facebook App to create and retrieve App Insights. Specify the OAuthClientId and OAuthClientSecret connection properties.",
				"アプリインサイトを作成および取得するには、独自のFacebookアプリを使用する必要があります。OAuthClientIdおよびOAuthClientSecret接続プロパティを指定してください。");
			translations.l("The OAuth Access Token must be specified to perform this operation.",
				"この操作を実行するには、OAuthアクセストークンを指定する必要があります。");
			translations.l("You must specify the Location connection string property to indicate where the schema file will be saved.",
				"Location接続文字列プロパティを指定して、スキーマファイルの保存場所を示す必要があります。");
			translations.l("Unable to authenticate as {0}. It is not authorized for use by the current account or Facebook app.",
				"{0}として認証できません。現在のアカウントまたはFacebookアプリでの使用は承認されていません。");
			translations.l("A target must be specified to perform this operation.",
				"この操作を実行するには、ターゲットを指定する必要があります。");
			translations.l("Either an Id or a target must be specified to retrieve {0}.",
				"{0}を取得するには、IDまたはターゲットのいずれかを指定する必要があります。");
			translations.l("Either a target must be specified or an access token must be set in the connection string to retrieve {0}.",
				"{0}を取得するには、ターゲットを指定するか、接続文字列でアクセストークンを指定する必要があります。");
			translations.l("Either an Id or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.",
				"{0}を取得するには、IDまたはSearchTermsを指定するか、接続文字列でアクセストークンを指定する必要があります。");
			translations.l("Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.",
				"{0}を取得するには、ID、Target、またはSearchTermsを指定するか、接続文字列でアクセストークンを指定する必要があります。");
			translations.l("Either an Id or a target must be specified to retrieve Insights.",
				"インサイトを取得するには、IDまたはターゲットのいずれかを指定する必要があります。");
			translations.l("Could not authenticate to Facebook: {0}.",
				"Facebookに対して認証できませんでした：{0}。");
			translations.l("Could not authenticate to Facebook. Refer to the help documentation for instructions on authenticating to Facebook.",
				"Facebookに対して認証できませんでした。Facebookに対する認証方法については、ヘルプドキュメントを参照してください。");
		}

		/// <summary>
		/// Any language other than wIg.f, or a message with no entry, returns the message as given.
		/// With wIg.f, "Invalid response." comes back as its paired text from the table.
		/// </summary>
		public string qm(string language, string message) {
			string text = message;
			if (language.Equals(wIg.f)) {
				string translated = translations.D(message);
				if (translated != null) {
					text = translated;
				}
			}

			string result = text;
			return result;
		}

		/// <summary>
		/// Supplies the shared instance m as the translation source, so callers pass only a code,
		/// the English message and its arguments. The result is returned for the caller to throw,
		/// as weR and wfC do.
		/// </summary>
		public static wMl M(string code, string message, params object[] args) {
			wMl exception = wIg.E(m, code, message, args);
			return exception;
		}

		/// <summary>
		/// Built by the static initializer, so the constructor runs once and its table serves every
		/// call to M.
		/// </summary>
		public static weJ m = new weJ();
	}
}
