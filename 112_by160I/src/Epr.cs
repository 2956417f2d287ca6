/*
 * Provides the package's error factory and an English-to-Japanese message table. py builds an Etg
 * through EWW.n, passing the shared instance J. gp returns the table entry for a message when the
 * language equals EWW.x. Templates with {0} are stored unformatted, and py passes message and args
 * separately, so the template text is the key.
 */
using System;
using System.Web;
using EvdeFen.DotNetDA.Common;
using EvdeFen.DotNetDA.Providers.Predicates;

namespace by160I {
	internal class Epr : pb {
		/// <summary>
		/// Keyed by the exact English message text; a message that differs in any character finds
		/// no entry.
		/// </summary>
		private EXp<string, string> translations = null;
		protected internal Epr() : base() {
			// Filled once per instance, and J is the only instance created in this file.
			this.translations = new EXp<string, string>();
			this.translations.R("You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", "OAuthアクセストークンを提供する必要があります。アクセストークンの取得方法については、ヘルプドキュメントを参照してください。");
			this.translations.R("The response from Google Analytics was null or empty.", "Google Analyticsからの応答はnullまたはemptyです。");
			this.translations.R("Service is null. Ensure the Service input is set in the schema file.", "サービスはnullです。Service入力がスキーマファイルに設定されていることを確認してください。");
			this.translations.R("The date value [{0}] could not be parsed.", "日付値[{0}]の解析でエラーがありました。");
			this.translations.R("You must specify a profile Id to retrieve data from a Google Analytics profile.", "Google Analyticsプロファイルからデータを取得するには、プロファイルIDを指定する必要があります。");
			this.translations.R("No start date specified.", "開始日は指定されていません。");
			this.translations.R("No end date specified.", "終了日は指定されていません。");
			this.translations.R("No metrics specified.", "メトリックは指定されていません。");
			this.translations.R("An output folder was not specified. If the OutputFolder input is not set, the Location connection property will be used.", "出力フォルダを指定する必要があります。OutputFolder入力が設定されていない場合、Location接続プロパティが使用されます。");
			this.translations.R("The table name is null or empty.", "テーブル名はnullまたはemptyです。");
			this.translations.R("An error occurred when writing to the file: {0}", "このファイルの書き込み中にエラーが発生しました：{0}");
			this.translations.R("No profiles found for specified profile '{0}'", "指定したプロファイル'{0}'に一致するプロファイルが見つかりませんでした。");
			this.translations.R("No operation specified", "操作は指定されていません。");
			this.translations.R("The PageSize specified in the connection is not set to a valid integer.", "接続に指定されたPageSizeは有効な値ではありません。");
			this.translations.R("Only one value can be set for StartDate.", "StartDateに1つの値のみが設定できます。");
			this.translations.R("Only one value can be set for EndDate.", "EndDateに1つの値のみが設定できます。");
			this.translations.R("At least one metric must be specified in the query.", "クエリに少なくとも1つのメトリックを指定する必要があります。");
			this.translations.R("At most ten metrics can be specified in the query.", "クエリに指定できるメトリックの最大数は10つです。");
			this.translations.R("At most seven dimensions can be specified in the query.", "クエリに指定できるディメンションの最大数は7つです。");
			this.translations.R("Unrecognized column {0}.", "認識されていない{0}列です。");
			this.translations.R("Value for UseDefaultMetrics connection property is not set to a valid boolean.", "UseDefaultMetrics接続プロパティに設定されている値は有効なブール値ではありません。");
			this.translations.R("Value for UseDefaultDimensions connection property is not set to a valid boolean.", "UseDefaultDimensions接続プロパティに設定されている値は有効なブール値ではありません。");
			this.translations.R("Unknown operation: {0}", "不明な操作：{0}");
			this.translations.R("The operator '{0}' is not supported for Dimensions.", "ディメンションは演算子'{0}'をサポートしません。");
			this.translations.R("The operator '{0}' is not supported for Metrics.", "メトリックは演算子'{0}'をサポートしません。");
			this.translations.R("Unrecognized operator in WHERE clause: '{0}'.", "WHERE句に認識されていない演算子'{0}'があります。");
			this.translations.R("Only 'equals' is supported for [{0}] in the WHERE clause.", "WHERE句に、[{0}]に対して'equals'のみがサポートされています。");
			this.translations.R("The SQL could not be parsed: {0}", "SQLの解析で内部エラーがありました：{0}");
			this.translations.R("Connection failed: {0}", "接続に失敗しました：{0}");
			// These keys map to identical English text, so gp returns the same string whichever
			// language applies.
			this.translations.R("(TBD)The validity time must small than 3600 in second.", "(TBD)The validity time must small than 3600 in second.");
			this.translations.R("The column [{0}] is not supported for filtering in the Management API.", "The column [{0}] is not supported for filtering in the Management API.");
			this.translations.R("ORDER BY is not supported by the Management API.", "ORDER BY is not supported by the Management API.");
		}
		/// <summary>
		/// Returns message itself unless language equals EWW.x and the table holds a non-null entry
		/// for it. language must be non-null, since Equals is called on it.
		/// </summary>
		public string gp(string language, string message) {
			string result = message;

			bool flag = !language.Equals(EWW.x);

			if (!flag) {
				// The one-argument R is used as the lookup; a null result leaves the English
				// message in place.
				string translated = this.translations.R(message);

				flag = translated == null;

				if (!flag) {
					result = translated;
				}
			}

			string text = result;

			return text;
		}

		/// <summary>
		/// Builds the error through EWW.n with J as the first argument. The code, such as
		/// AnalyticsCoreException, and the args are passed through unchanged.
		/// </summary>
		public static Etg py(string code, string message, params object[] args) {
			Etg error = EWW.n(J, code, message, args);
			return error;
		}

		/// <summary>
		/// Static and created once, so every py call shares this instance and its table.
		/// </summary>
		public static Epr J = new Epr();
	}
}
