/*
 * Translates the English error templates that the Google providers raise into Japanese, using a
 * table keyed by the exact English text. The constructor fills that table once, for the shared
 * Instance. LocalizeMessage consults the table only when the culture equals
 * Localization.JapaneseCulture. Otherwise, or when yv flags the looked-up text, it returns the
 * message as given. Callers raise errors through CreateError, which passes Instance, an error
 * code, the English template and its arguments to Localization.CreateError. A caller's template
 * must therefore match a key here character for character for a translation to be found.
 */
namespace QueryEngine
{
	using System;

	/// <summary>
	/// Lookups go by the whole template text, not by error code, so different codes that use one
	/// template share one translation.
	/// </summary>
	internal class GoogleErrorMessages : ErrorCatalogBase
	{
		/// <summary>
		/// Maps each English template to its Japanese text; only the constructor fills it and only
		/// LocalizeMessage reads it.
		/// </summary>
		private SynchronizedTable<string, string> messages = null;

		/// <summary>
		/// Instance calls this once when the type initializes; any further instance would build its
		/// own copy of the same table.
		/// </summary>
		protected internal GoogleErrorMessages()
		{
			this.messages = new SynchronizedTable<string, string>();
			// Keys keep their {0} and {1} placeholders unformatted, and each translation repeats
			// the same indices, so the arguments given to CreateError fit whichever text is
			// chosen.
			this.messages.Swap("The value {0} is not a valid value for the ExtendedProperty schema.", "値{0}はExtendedPropertyスキーマのための有効な値ではありません。");
			// The seven equal-number keys differ only in the type name, and each is a separate
			// key; a caller that builds this text from a variable must produce one of these exact
			// spellings to get a translation.
			this.messages.Swap("You must specify an equal number of Event Types and Event Values", "同数のEventタイプとEvent値を指定する必要があります。");
			this.messages.Swap("You must specify an equal number of Email Types and Email Values", "同数のEmailタイプとEmail値を指定する必要があります。");
			this.messages.Swap("You must specify an equal number of PhoneNumber Types and PhoneNumber Values", "同数のPhoneNumberタイプとPhoneNumber値を指定する必要があります。");
			this.messages.Swap("You must specify an equal number of Address Types and Address Values", "同数のAddressタイプとAddress値を指定する必要があります。");
			this.messages.Swap("You must specify an equal number of Relation Types and Relation Values", "同数のRelationタイプとRelation値を指定する必要があります。");
			this.messages.Swap("You must specify an equal number of Website Types and Website Values", "同数のWebsiteタイプとWebsite値を指定する必要があります。");
			this.messages.Swap("You must specify an equal number of IM Types and IM Values", "同数のIMタイプとIM値を指定する必要があります。");
			// Only the key side must match callers; the translation can lower-case the property
			// names freely because nothing looks it up.
			this.messages.Swap("The UserDefinedName count must equal the UserDefinedValue count.", "userdefinednameの数はuserdefinedvalueの数と同じでなければなりません。");
			this.messages.Swap("The ExtendedPropertyName count must equal the ExtendPropertyValue count.", "extendedpropertynameの数はextendedpropertyvalueの数と同じでなければなりません。");
			// This key appears again two entries below with an identical translation, so the
			// lookup gives the same text whichever entry the table keeps.
			this.messages.Swap("The name of the group must be specified.", "グループ名を指定する必要があります。");
			this.messages.Swap("No results were returned.", "結果は返されませんでした。");
			this.messages.Swap("The name of the group must be specified.", "グループ名を指定する必要があります。");
			this.messages.Swap("The date [{0}] cannot be parsed.", "日付[{0}]が解析できません。");
			this.messages.Swap("The contact group specified cannot be found.", "指定した連絡先グループは無効であるか、または存在しません。");
			this.messages.Swap("The contact specified cannot be found.", "指定した連絡先グループは無効であるか、または存在しません。");
			this.messages.Swap("The name of the contact must be specified.", "連絡先の名前を指定する必要があります。");
			this.messages.Swap("The Google service type must be specified.", "Googleサービスの種類を指定する必要があります。");
			// Multi-sentence keys are single keys; the caller must pass the whole text, second
			// sentence included, or the English is kept.
			this.messages.Swap("You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", "OAuthアクセストークンを提供する必要があります。アクセストークンの取得方法については、ヘルプドキュメントを参照してください。");
			this.messages.Swap("Internal error. _https1 must be initialized before calling EHttpRequest.", "内部エラー。EHttpRequestを呼び出す前に_https1を初期化する必要があります。");
			this.messages.Swap("Authentication failed. Reenter your credentials.", "認証に失敗しました。認証情報を再入力してください。");
			this.messages.Swap("Authentication failed: {0}", "認証に失敗しました：{0}");
			// The routing keys from here on start with a {0} slot ahead of the text; the arguments
			// given to CreateError must supply that first value, and each Japanese version keeps
			// the slot at the front.
			this.messages.Swap("{0}: At least one of the locations specified in the request's origin, destination, or waypoints could not be geocoded.", "{0} : このペアの出発地と目的地の少なくともどちらかがジオコーディングできませんでした。");
			this.messages.Swap("{0}: No route could be found between the origin and destination.", "{0}: 出発地と目的地の間にルートが見つかりませんでした。");
			this.messages.Swap("{0}: Too many waypoints were provided in the request. The maximum allowed waypoints is 8 plus the origin and destination.", "{0}: リクエストに指定したウェイポイントの合計数が多すぎました。出発地と目的地以外に指定できるウェイポイントの最大数は8個となります。");
			this.messages.Swap("{0}: The request is invalid.", "{0}: 指定したリクエストが無効です。");
			this.messages.Swap("{0}: The service has received too many requests from your application within the allowed time period.", "{0}: 一定の期間内にアプリケーションから送信されたリクエストの合計要素数が多すぎました。");
			this.messages.Swap("{0}: The service denied use of the directions service by your application.", "{0}: 距離行列サービスの使用がウェブページによって拒否されました。");
			this.messages.Swap("{0}: A directions request could not be processed due to a server error. The request may succeed if you try again.", "{0}: サーバー エラーが原因で距離行列リクエストを処理できませんでした。もう一度実行すると、リクエストが正常に処理される可能性があります。");
			this.messages.Swap("The origins and the destinations must be specified.", "出発地と目的地を指定する必要があります。");
			this.messages.Swap("{0}: The directions from the given origins and destinations exceeds the per query limit.", "{0}: 出発地と目的地を掛け合わせた数がクエリあたりの上限を超えています。");
			this.messages.Swap("The Id and scope must be specified.", "IDおよび範囲を指定する必要があります。");
			this.messages.Swap("The ACL Id must be specified.", "ACL IDを指定する必要があります。");
			// GooglePlusActivityGetter raises this exact key when no activity Id is given.
			this.messages.Swap("The Id must be specified.", "IDを指定する必要があります。");
			this.messages.Swap("The specified Id of the ACL entry cannot be found.", "ACLエントリのために指定したIDは無効であるか、または存在しません。");
			this.messages.Swap("The name and the type of document must be specified.", "ドキュメント名とドキュメントタイプを指定する必要があります。");
			this.messages.Swap("You must specify either name or Id.", "名前またはIDを指定する必要があります。");
			this.messages.Swap("This operation is not supported in the GAE platform.", "この操作はGAEプラットフォームでサポートされていません。");
			this.messages.Swap("The Id specified is invalid.", "指定したIDは無効です。");
			this.messages.Swap("The PDF link must be specified for downloading a file.", "ファイルをダウンロードするには、PDFのリンクを指定する必要があります。");
			this.messages.Swap("No data was returned from the export.", "エクスポートからデータが返されませんでした。");
			this.messages.Swap("Provide a name for the document.", "ドキュメントに名前を付けて保存します。");
			this.messages.Swap("The files could not be uploaded.", "ファイルがアップロードできませんでした。");
			this.messages.Swap("Either LocalFile or FileData must be specified.", "LocalFileまたはFileDataのいずれかを指定する必要があります。");
			this.messages.Swap("Specify either the address or both the latitude and longitude.", "アドレス、または緯度と経度の両方のいずれかを指定してください。");
			// GooglePlusActivityLister raises this exact key when no user Id is given.
			this.messages.Swap("The UserId parameter must be specified.", "UserIdパラメータを指定する必要があります。");
			// GooglePlusActivityLister raises this verbatim when the user Id is exactly "me" and
			// no auth token was supplied.
			this.messages.Swap("The OAuth authtoken must be specified if the user Id is 'me'.", "ユーザーIDが'me'の場合、OAuth AuthTokenを指定する必要があります。");
			this.messages.Swap("The ActivityId parameter must be specified.", "ActivityIdパラメータを指定する必要があります。");
			// GooglePlusClient.HandleError raises this key and fills {0} with the name:value pairs
			// it collected from a JSON error body, each preceded by a space.
			this.messages.Swap("An error occurred when parsing the JSON. Error message: {0}", "JSONを解析中にエラーが発生しました。エラーメッセージ：{0}");
			this.messages.Swap("The search input must be specified.", "検索項目を入力する必要があります。");
			this.messages.Swap("The search engine Id must be specified.", "検索エンジンIdを指定する必要があります。");
			this.messages.Swap("The API key must be specified.", "APIキーを指定する必要があります。");
			this.messages.Swap("The Num parameter must between 1 and 100", "Numパラメータの値が1~100となる必要があります。");
			this.messages.Swap("Google Desktop is not installed. Google Desktop must be installed on the same machine as the MelmeTro data provider.", "Googleデスクトップがインストールされていません。GoogleデスクトップはCDataデータプロバイダーと同じシステム上にインストールされている必要があります。");
			this.messages.Swap("Specified spreadsheet, worksheet, or row is invalid or does not exist.", "指定したスプレッドシート、ワークシートまたは行は無効であるか、または存在しません。");
			this.messages.Swap("You must specify (a) listfeed, (b) row Id, (c) Id, (d) both the name and sheetname, or (e) sheetname and feedlink.", "(a)リストフィード；(b)行ID；(c) ID；(d)名前とシート名の両方；または(e)シート名とフィードリンクのいずれかを指定する必要があります。");
			this.messages.Swap("You cannot insert a row of empty data into a spreadsheet.", "スプレッドシートに空データの行を挿入できません。");
			this.messages.Swap("The feed link, Id, or name must be specified.", "フィードリンク、ID、または名前を指定する必要があります。");
			this.messages.Swap("You must specify (a) rowlink; (b) row and Id; or (c) row, name, and sheetname.", "(a)行リンク；(b)行とID；または(c)行、名前とシート名のいずれかを指定する必要があります。");
			this.messages.Swap("{0} is invalid or does not exist.", "{0}は無効であるか、または存在しません。");
			// This key has two spaces after "name,"; a caller must reproduce them exactly, or the
			// lookup misses and the English text is returned.
			this.messages.Swap("You must specify (a) Id, (b) sheetname and name,  or (c) sheetname and feedlink.", "(a)ID；(b)シート名と名前；または(c)シート名とフィードリンクのいずれかを指定する必要があります。");
			this.messages.Swap("The range format was invalid. Use the format A1:C4 to specify a range.", "範囲の形式は無効です。範囲を指定するには、A1:C4のような形式を使用します。");
			this.messages.Swap("The query string must be specified while visapilink is specified.", "visapilinkが指定されている場合、クエリ文字列を指定する必要があります。");
			this.messages.Swap("Sheet cannot be renamed: No sheet with name {0} can be found.", "シート名を変更できません。指定したシート名は無効であるか、または存在しません。");
			this.messages.Swap("No value specified for row {0} and column {1}", "行{0}および列{1}のための値が指定されていません。");
			this.messages.Swap("You must either specify the Email in the connection string or the calendar Id in the WHERE clause to query calendar events.", "この動作を行うには、CalendarIDを指定する必要があります。");
			this.messages.Swap("You must specify the Id (event Id) of the event you want to update.", "更新するイベントのID（EventID）を指定する必要があります。");
			this.messages.Swap("You must specify the Id (event Id) of the event you want to delete.", "削除するイベントのID（EventID）を指定する必要があります。");
			this.messages.Swap("Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", "動作はサポートされていません。SELECT、UPDATE、INSERTまたはDELETEを実行する必要があります。");
			this.messages.Swap("You must specify the same number of ReminderMethods and ReminderMinutes.", "同数のReminderMethodsおよびReminderMinutes.を指定する必要があります。");
			this.messages.Swap("You cannot set reminders when creating a new calendar. Default reminders will be used.", "新しいカレンダを作成するとき、アラームを設定できません。デフォルトのアラームが使用されます。");
			// Same key and same translation as the entry just above.
			this.messages.Swap("You cannot set reminders when creating a new calendar. Default reminders will be used.", "新しいカレンダを作成するとき、アラームを設定できません。デフォルトのアラームが使用されます。");
			// This key ends with a space after "Timezone."; callers must include that space for
			// this entry to match.
			this.messages.Swap("You can update only either one of the following combinations, used to perform different operations: (a) ColorId, Hidden, Selected SummaryOverride, and Reminders or (b) Description, Location, Summary, and Timezone. ", "別々の操作を行うために使用される以下の組み合わせから1つのみを更新できます。(a) ColorId、Hidden、Selected SummaryOverride、および (b) Reminders または Description、Location、Summary、Timezone。");
			this.messages.Swap("You must specify a calendar Id to delete a calendar.", "カレンダを削除するには、CalendarIDを指定する必要があります。");
			this.messages.Swap("{0}Types and {1}Values are not the same length.", "{0}タイプと{1}値の長さは違っています。");
			this.messages.Swap("You must specify the same number of values for both {0} and {1}.", "{0}および{1}のために同数の値を指定する必要があります。");
			this.messages.Swap("The operation '{0}' defined in the script cannot be found.", "スクリプトに定義されている操作'{0}'が見つかりませんでした。");
			this.messages.Swap("You cannot list a document by Id. If you want to download a document, please use the DownloadDocument stored procedure. If you are searching for a specific document, you can search by title.", "ドキュメントをIDでリストできません。ドキュメントをダウンロードしたい場合、DownloadDocumentストアドプロシージャを使用してください。特定のドキュメントを検索する場合、タイトルで検索できます。");
			this.messages.Swap("You must specify a title for the new document.", "新しいドキュメントにタイトルを付けて保存する必要があります。");
			this.messages.Swap("You must specify either a StartAddress or a StartLocation.", "StartAddressまたはStartLocationのいずれかを指定する必要があります。");
			this.messages.Swap("You must specify either an EndAddress or EndLocation.", "EndAddressまたはEndLocationのいずれかを指定する必要があります。");
			this.messages.Swap("This action is not supported. This table supports only SELECT statements.", "この動作はサポートされていません。このテーブルはSELECTステートメントのみをサポートします。");
			this.messages.Swap("You must specify a title to rename the document.", "ドキュメント名を変更するにはタイトルを指定する必要があります。");
			this.messages.Swap("You must specify a document Id.", "ドキュメントのIDを指定する必要があります。");
			this.messages.Swap("You must specify a document ETag.", "ドキュメントのETagを指定する必要があります。");
			// Repeats the document Id key from two entries above, with the same translation.
			this.messages.Swap("You must specify a document Id.", "ドキュメントのIDを指定する必要があります。");
			this.messages.Swap("You must specify a document Id for the document or folder you are trying to get access control lists for.", "取得するアクセス制限リストの対象ドキュメントまたは対象フォルダのためのドキュメントIDを指定する必要があります。");
			this.messages.Swap("You must specify a document Id for the document or folder you are trying to add an access control list for.", "追加するアクセス制限リストの対象ドキュメントまたは対象フォルダのためのドキュメントIDを指定する必要があります。");
			this.messages.Swap("You must specify a document Id for the document or folder you are trying to add an access control list for.", "削除対象のアクセス制限リストのためのIDを指定する必要があります。");
			this.messages.Swap("To add new files or folders, you must use the CreateFolder or UploadFile stored procedure.", "新しいファイルまたはフォルダを追加するには、CreateFolderまたはUploadFileストアドプロシージャを使用する必要があります。");
			this.messages.Swap("You cannot make additional changes when trashing or restoring a resource.", "リソースを削除または元に戻すとき、追加の変更を行えません。");
			this.messages.Swap("You must specify the Id of the resource you wish to delete.", "削除対象のリソースのIDを指定する必要があります。");
			this.messages.Swap("To add a new permission, you must specify the ResourceId, Role, Type, and Value.", "新しい許可を追加するには、ResourceId、Role、Type、およびValueを指定する必要があります。");
			this.messages.Swap("To update a permission, you must specify the ResourceId, PermissionId, and Type.", "許可を更新するには、ResourceId、PermissionId、およびTypeを指定する必要があります。");
			// Repeats the add-permission key from two entries above, with the same translation.
			this.messages.Swap("To add a new permission, you must specify the ResourceId, Role, Type, and Value.", "新しい許可を追加するには、ResourceId、Role、Type、およびValueを指定する必要があります。");
			this.messages.Swap("You must specify the ResourceId and the PermissionId of the permission you wish to delete.", "削除対象の許可のResourceIdおよびPermissionIdを指定する必要があります。");
			// Placeholders are indexed, so the Japanese text can name column {1} before {0} while
			// callers keep the same argument order.
			this.messages.Swap("'{0}' is not supported for column '{1}' in ProviderGoogle.", "ProviderGoogleでは、列'{1}'のために'{0}'がサポートされていません。");
			this.messages.Swap("Google Drive does not support the OR operator.", "Google Driveでは、OR演算子がサポートされていません。");
			this.messages.Swap("The Folder column is type boolean, and requires a value of TRUE or FALSE.", "Folder列の型はブールに設定され、値としてはTRUEまたはFALSEが必要です。");
			this.messages.Swap("The column {0} is not a searchable column.", "列{0}は検索可能な列ではありません。");
			this.messages.Swap("Invalid XML: Row element not allowed in XML aggregate.", "無効なXML：行要素は、XML集計で許可されていません。");
			this.messages.Swap("The Id and/or Id type is invalid.", "IDまたは/およびIDタイプが無効です。");
			this.messages.Swap("You can order by only a single column at a time.", "1つ列ずつのみソートできます。");
			this.messages.Swap("You can order by only in ascending order.", "昇順のみでソートできます。");
			this.messages.Swap("SingleEvents must be set to TRUE to order by StartDateTime.", "StartDateTimeでソートするには、SingleEventsをTRUEに設定する必要があります。");
			this.messages.Swap("ORDER BY is only supported for StartDateTime OR Updated.", "ORDER BYはStartDateTimeまたはUpdatedのみのためにサポートされています。");
			this.messages.Swap("ORDER BY is not supported for the {0} table.", "ORDER BYは{0}テーブルでサポートされていません。");
			this.messages.Swap("The operation [{0}] has not been mapped.", "操作[{0}]がマップされていません。");
			this.messages.Swap("The IS operator is not currently supported.", "現在、IS演算子がサポートされていません。");
			// These three keys are registered with an empty translation; LocalizeMessage
			// substitutes the looked-up text only when yv does not flag it.
			this.messages.Swap("The IN operator is not support by Google Spreadsheets.", "");
			this.messages.Swap("You have not entered all the required fields in the connection string, please refer to documentation to see which fields are required.", "");
			this.messages.Swap("The column {0} does not support ordering.", "");
			this.messages.Swap("Null or empty values are not supported in the WHERE clause.", "WHERE句にnullまたはempty値がサポートされていません。");
			this.messages.Swap("The feedlink for the spreadsheet was null or empty. Specify the spreadsheet you wish to access in the Spreadsheet connection property.", "スプレッドシートのフィードリンクはnullまたはemptyです。アクセスするスプレッドシートをSpreadsheet接続プロパティに指定します。");
			this.messages.Swap("Ranges cannot use headers. When specifying a range, set the Header property to false.", "範囲がヘッダを含めません。範囲を指定するとき、HeaderプロパティをFalseに設定します。");
			this.messages.Swap("Invalid connection property: The ShowFormula connection property cannot be True when Header is set to True.", "Invalid connection property: The ShowFormula connection property cannot be True when Header is set to True.");
			this.messages.Swap("The WHERE clause only supports Id when Header=False. Remove any additional columns.", "WHERE句は、HeaderがFalseに設定されている場合のみIDをサポートします。追加列を削除してください。");
			this.messages.Swap("To add new table rows when Header=False, set Id to the row number you want. Note that if you specify an Id already in use, it will overwrite existing data.", "HeaderがFalseに設定されている場合、テーブルに新しい行を追加するには、IDを任意の行番号に設定します。既に使用中のIDを指定した場合は、既存のデータが上書きされてしまうことにご注意ください。");
			// This Header=False key is registered three times, and every copy carries the same
			// translation, so the result does not depend on which copy the table keeps.
			this.messages.Swap("To add new table rows when Header=False, set Id to the row number you want. Note that if you specify an Id already in use, it will overwrite existing data.", "HeaderがFalseに設定されている場合、テーブルに新しい行を追加するには、IDを任意の行番号に設定します。既に使用中のIDを指定した場合は、既存のデータが上書きされてしまうことにご注意ください。");
			// Repeats the unsupported-action key from the calendar group, with the same
			// translation.
			this.messages.Swap("Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", "動作はサポートされていません。SELECT、UPDATE、INSERTまたはDELETEを実行する必要があります。");
			this.messages.Swap("To add new table rows when Header=False, set Id to the row number you want. Note that if you specify an Id already in use, it will overwrite existing data.", "HeaderがFalseに設定されている場合、テーブルに新しい行を追加するには、IDを任意の行番号に設定します。既に使用中のIDを指定した場合は、既存のデータが上書きされてしまうことにご注意ください。");
			this.messages.Swap("The specified spreadsheet or worksheet cannot be found.", "Spreadsheet接続プロパティにスプレッドシートが指定されなく、デフォルトスプレッドシートも見つかりませんでした。");
			this.messages.Swap("No columns exist on this worksheet. Set Header to False to modify data by ranges.", "このワークシート上に列はありません。データを範囲で変更するには、HeaderをFalseに設定します。");
			this.messages.Swap("Unable to detect column data types. There are fewer than {0} rows in the spreadsheet. Lower the number of rows specified in the DetectDataTypes connection property.", "列データの型を検出できません。スプレッドシートには、{0}以下の行があります。DetectDataTypes接続プロパティに指定されている行数を低減します。");
			this.messages.Swap("Only filtering by Id is supported for the {0} table.", "Idによるフィルタリングは {0} テーブルでのみサポートされています。");
		}

		/// <summary>
		/// Returns the Japanese text only when culture equals Localization.JapaneseCulture and yv
		/// does not flag the table's text for that key; every other case returns message unchanged.
		/// For example, the Japanese culture with "No results were returned." gives
		/// "結果は返されませんでした。", while any other culture gives back the English. culture must not be
		/// null, because Equals is called on it.
		/// </summary>
		public string LocalizeMessage(string culture, string message)
		{
			string localized = message;

			if (culture.Equals(QueryEngine.Localization.JapaneseCulture))
			{
				// The lookup uses the template as written, so message must still contain its
				// placeholders rather than already-formatted values.
				string text = this.messages.GetItem(message);

				if (!QueryEngine.StringUtil.yv(text))
				{
					localized = text;
				}
			}

			string resource = localized;
			return resource;
		}

		/// <summary>
		/// Builds the SinkException for a Google error by passing this catalog to
		/// Localization.CreateError. errorCode is passed through unchanged, for example
		/// "PlusActivityGetException". message must be one of the English keys above for Japanese
		/// output to be possible.
		/// </summary>
		public static QueryEngine.SinkException CreateError(string errorCode, string message, params object[] args)
		{
			QueryEngine.SinkException error = QueryEngine.Localization.CreateError(QueryEngine.GoogleErrorMessages.Instance, errorCode, message, args);
			return error;
		}

		/// <summary>
		/// Created when the type initializes; the constructor fills the table then, so the table is
		/// complete before any CreateError call can use Instance.
		/// </summary>
		public static QueryEngine.GoogleErrorMessages Instance = new QueryEngine.GoogleErrorMessages();
	}
}
