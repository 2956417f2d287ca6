/*
 * Supplies translated error messages: the constructor fills a table that pairs English message
 * texts with Japanese ones, and JV returns the translation when asked for the language AnA.a. The
 * static members H and a route formatting and error creation through AnA together with the one
 * shared instance Q, so those calls all use the same table. Placeholders such as {0} are part of
 * the stored keys.
 */
using System;
using System.Linq;
using System.Xml.Xsl;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Forms;
using System.Resources;
using System.Management;
using valritec;

namespace valritec {
	/// <summary>
	/// Derives from FA; its instance behaviour is the lookup in JV, and the static members wrap AnA
	/// calls with Q.
	/// </summary>
	class AWp : FA {
		/// <summary>
		/// Fills the whole table at construction, one e call per message, with the English text
		/// first and its Japanese rendering second; a new message needs one more call here.
		/// </summary>
		protected internal AWp() {
			translations = new Aho<string, string>();
			// Relationship and internal configuration messages come first; each key is the
			// complete message text a caller passes in.
			translations.e("The number of inputs for RelatedEntityId and RelatedEntityLogicalName must match and must be greater than 0.", "RelatedEntityIdおよびRelatedEntityLogicalNameに対して同数の入力（0以上）を行う必要があります。");
			translations.e("Only one entity may be related at a time in the CRM 4.0 SDK.", "CRM 4.0 SDKには、同時に1つのみの関連エンティティが存在できます。");
			translations.e("Internal config name and value cannot be empty.", "内部構成名および値を空にすることはできません。");
			// Keys like this one contain the {0} placeholder, so the unformatted message is what
			// must be looked up; the sentence with a type name already filled in is a different
			// string.
			translations.e("The type {0} could not be resolved.", "型{0}を解決できませんでした。");
			translations.e("The value of {0} must be one of the values present in the following list: {1}", "{0}の値は、以下の一覧に存在する値のいずれかである必要があります。{1}");
			translations.e("The Id must be specified in an update.", "IDを更新時に指定する必要があります。");
			// Entries from here cover query checks: joins, grouping, aggregate functions, column
			// ownership and the WHERE clause.
			translations.e("Aggregate functions cannot be used with JOIN.", "JOINに集約関数を使用できません。");
			translations.e("GROUP BY in the query is not supported by CRM 4.0.", "CRM 4.0は、クエリに含まれているGROUP BYをサポートしません。");
			translations.e("CRM 4.0 does not support more than one aggregate function.", "CRM 4.0は、1つ以上の集約関数をサポートしません。");
			translations.e("The column {0} does not belong to the table {1}.", "列{0}はテーブル{1}に属していません。");
			translations.e("The current version does not support more than two tables in a JOIN.", "現バージョンは、JOIN内に2つ以上のテーブルをサポートしません。");
			translations.e("The count of the parameters must be 1.", "パラメータの数は1でなければなりません。");
			translations.e("* is invalid for the COUNT_DISTINCT function.", "「*」は、COUNT_DISTINCT関数に対して無効です。");
			translations.e("The aggregate function {0} used in the query is not supported by CRM 4.0.", "CRM 4.0は、クエリに使用している集約関数{0}をサポートしません。");
			translations.e("The column {0} must belong to the group and the aggregate functions.", "集約関数を使用する場合、列{0}がグループに属する必要があります。");
			translations.e("An aggregation function (COUNT, SUM, AVG etc.) is required when using the GROUP BY clause.", "GROUP BY句を使う場合は、集合関数(COUNT, SUM, AVGなど)が１つ必要です。");
			translations.e("'{0}' is a combined primary key and cannot be used with any other comparison except '='.", "'{0}'は結合プライマリキーですが、'='以外の比較用に使用できません。");
			translations.e("{0} has an invalid format in the WHERE clause.", "WHERE句に指定されている{0}の形式は無効です。");
			translations.e("Specifying the StatusCode field in the WHERE clause is not supported.", "WHERE句にStatusCodeフィールドの指定はサポートされていません。");
			// Data type and lookup column messages, followed by the rules for delete, update and
			// insert requests.
			translations.e("An Id field must be used to submit the Lookup, Customer, and Owner columns.", "Lookup、Customer、およびOwner列を提出するには、IDフィールドを使用する必要があります。");
			translations.e("The data type {0} is not currently supported.", "現在、データ型{0}はサポートされていません。");
			translations.e("The Id must be specified to delete an entity in Dynamics CRM.", "Dynamics CRMからエントリを削除するには、IDを指定する必要があります。");
			translations.e("Batch UPDATE queries (UPDATE-SELECT) are not supported in CRM 4.0 and 2011.", "CRM 4.0および2011では、バッチUPDATEクエリ(UPDATE-SELECT)はサポートされていません。");
			translations.e("Unable to determine the name of the temporary table used to perform the bulk operation.", "バルク操作を実行するために使用される一時テーブルの名前を決定することができません。");
			// Update restrictions for particular tables and columns; in several keys the {0}
			// placeholder stands for a column name supplied by the caller.
			translations.e("The ListMember table does not support the update operation", "ListMemberテーブルは、更新操作をサポートしません。");
			translations.e("The CampaignItem table does not support the update operation.", "CampaignItemテーブルは、更新操作をサポートしません。");
			translations.e("The {0} column must be specified to update an entity in Dynamics CRM.", "Dynamics CRM内のエントリを更新するには、{0}列を指定する必要があります。");
			translations.e("Could not update the read-only column {0}.", "読み取り専用の列{0}を更新できませんでした。");
			translations.e("You cannot include any other fields when updating StateCode and StatusCode.", "StateCodeおよびStatusCodeを更新するとき、他のフィールドを含むことはできません。");
			translations.e("No table found in this operation.", "この操作でテーブルが見つかりませんでした。");
			translations.e("The values do not match to the columns.", "値が列に一致しません。");
			translations.e("The columns in the table {0} could not be found.", "テーブル{0}内の列が見つかりませんでした。");
			translations.e("The insert/update could not be executed: The column {0} is read-only.", "列{0}は読み取り専用であるため、挿入/更新が実行できませんでした。");
			// Insert rules: ids, StatusCode and StateCode may not be set when inserting.
			translations.e("The Id cannot be specified when inserting an entity in Dynamics CRM.", "Dynamics CRMにエントリを挿入するとき、IDは指定できません。");
			translations.e("The data could not be inserted: The StatusCode was specified. Update the StatusCode after the insert.", "StatusCodeが指定済みであるため、データが挿入できませんでした。挿入操作が完了後にStatusCodeを更新してください。");
			translations.e("The data could not be inserted: The StateCode was specified. Update the StateCode after the insert.", "StateCodeが指定済みであるため、データが挿入できませんでした。挿入操作が完了後にStateCodeを更新してください。");
			// Join criteria and FetchXML table checks.
			translations.e("The table specified in the JOIN criteria does not match the tables in the JOIN.", "JOIN内のテーブルは、JOIN基準に指定したテーブルに一致しません。");
			translations.e("{0} JOIN is not supported in the current version.", "現バージョンに{0} JOINがサポートされていません。");
			translations.e("The FetchXML specified does not correspond to the {0} table selected. Select data from the same table as the FetchXML is designed to return data from.", "指定したFetchXMLは、選択している{0}テーブルに対応しません。FetchXMLがデータを返すテーブルからデータを選択してください。");
			translations.e("Both the StateCode and StatusCode are required to update the object's state.", "オブジェクトの状態を更新するには、StateCodeおよびStatusCodeの両方が必要です。");
			translations.e("The bulk operation could not be executed: The StatusCode was specified. Update the StatusCode after you insert/update the data.", "StatusCodeが指定済みであるため、バルク操作が実行できませんでした。データの挿入/更新が完了後にStatusCodeを更新してください。");
			translations.e("The bulk operation could not be executed: The StatusCode was specified. Update the StateCode after you insert/update the data.", "StateCodeが指定済みであるため、バルク操作が実行できませんでした。データの挿入/更新が完了後にStateCodeを更新してください。");
			// Required-input messages for table names, ids, primary keys and unknown operations.
			translations.e("The table name was not specified.", "テーブル名が指定されていません。");
			translations.e("The number of inputs for Id and PrimaryKey must match.", "IDおよびプライマリキーの入力数は一致する必要があります。");
			translations.e("Unknown operation {0}", "不明な操作{0}です。");
			translations.e("Batch INSERT queries (INSERT-SELECT) aren't supported in CRM 4.0 and 2011.", "CRM 4.0および2011では、バッチINSERTクエリ(INSERT-SELECT)はサポートされていません。");
			// Null or empty checks for campaign, entity and list ids; the EntityId key ends with a
			// period and the ListId_Id key does not, and a caller's text has to match the exact
			// form.
			translations.e("The CampaignId_Id is null or empty.", "CampaignId_Idはnullまたはemptyです。");
			translations.e("The EntityId is null or empty.", "EntityIdはnullまたはemptyです。");
			translations.e("The ListId_Id is null or empty", "ListId_Idはnullまたはemptyです。");
			// Connection and login messages: security response, URL, user, password, version
			// property, expiry and ticket checks.
			translations.e("The security response could not be parsed.", "セキュリティ応答が解析できませんでした。");
			translations.e("The URL attribute is null or empty.", "URL属性はnullまたはemptyです。");
			translations.e("The user attribute is null or empty","ユーザー属性はnullまたはemptyです。");
			translations.e("The password attribute is null or empty","パスワード属性はnullまたはemptyです。");
			translations.e("Set the '{0}' connection string property to one of the following values: CRM 4.0, CRM 4.0 IFD, CRM 2011, CRM 2011IFD, CRM Online.", "'{0}'接続文字列プロパティを以下の値のいずれかに設定します。CRM 4.0、CRM 4.0 IFD、CRM 2011、CRM 2011IFD、CRM Online");
			translations.e("Expired Time is null.", "Expired Timeはnullです。");
			translations.e("The OrganizationName attribute is null or empty.", "OrganizationName属性はnullまたはemptyです。");
			translations.e("The CRMTicket is null or empty.", "CRMTicketはnullまたはemptyです。");
			// Authentication steps: negotiate responses, assertion ids, URN addresses and token
			// endpoints.
			translations.e("Spnego authentication information is null or empty.", "Spnego認証情報はnullまたはemptyです。");
			translations.e("Invalid authentication information.", "無効な認証情報です。");
			translations.e("AssertionId is null or empty.", "AssertionIdはnullまたはemptyです。");
			translations.e("The urnAddress or stsEndpoint could not be obtained.", "URNアドレスまたはSTSエンドポイントを取得できませんでした。");
			translations.e("Failed to login CRM Server: unexpected SPNEGO response. This can be caused by invalid connection settings.", "CRMサーバーへのログインに失敗しました：予期しないSPNEGO応答がありました。無効な接続設定によって発生する可能性があります。");
			translations.e("Failed to login CRM Server: {0}", "CRMサーバーへのログインに失敗しました：{0}");
			// Organization name checks tied to the URL and the authentication mode.
			translations.e("Specify the organization name for Dynamics CRM 4.0 with IFD authentication.", "IFD認証でDynamics CRM 4.0用の会社名を指定してください。");
			translations.e("The connection string is invalid: Check the URL and the CRM Version properties.", "接続文字列は無効です。URLおよびCRM Versionプロパティを確認してください。");
			translations.e("The specified organization name does not match the organization name in the URL {0}", "指定した会社名がURL{0}内の会社名と違っています。");
			translations.e("Specify the organization name for Dynamics CRM Online or Dynamics CRM 2011 with claim-based authentication.", "Dynamics CRM OnlineまたはDynamics CRM 2011のためにクレームベース認証で会社名を指定する必要があります。");
			translations.e("Unable to obtain an id for the organization '{0}'", "会社'{0}'のためにIDを取得できません。");
			// Request-building messages for the body or request name, new ids, entity sets, state
			// codes and assignee fields.
			translations.e("Either the SoapBody or RequestName must be specified.", "SoapBodyまたはRequestNameのいずれかを指定する必要があります。");
			translations.e("The new GUID {0} is illegal.", "新しいGUID {0}は無効です。");
			// Matches, without a final period, the message the add and delete batch builders pass
			// to a when an entity set is empty.
			translations.e("The EntitySet attribute is null or empty", "EntitySet属性はnullまたはemptyです。");
			translations.e("The StateCode is null or empty.", "StateCodeはnullまたはemptyです。");
			translations.e("The Id attribute is null or empty", "ID属性はnullまたはemptyです。");
			translations.e("The assignee Id attribute is null or empty", "AssigneeID属性はnullまたはemptyです。");
			translations.e("The assignee type attribute is null or empty", "AssigneeType属性はnullまたはemptyです。");
			translations.e("Invalid ordertype format.", "ordertypeの形式は無効です。");
			translations.e("The order by string is invalid.", "文字列の順序は無効です。");
			translations.e("A valid URL could not be obtained from {0}", "{0}から有効なURLを取得できませんでした。");
			translations.e("A valid import wsdl could not be obtained from {0}", "{0}から有効なImport WSDLを取得できませんでした。");
			translations.e("The STSUrl could not be obtained.", "STSUrlを取得できませんでした。");
			// Property input checks: the name, type and value inputs must line up in number, and
			// name and type may not be empty.
			translations.e("The number of PropertyName, PropertyType, and PropertyValue attributes are not equal or not specified.", "propertyname、propertytype、propertyvalue属性の数は等しくありません。または、数値は0です。");
			translations.e("The PropertyName or PropertyType is null or empty", "propertynameまたはpropertytypeはnullまたはemptyです。");
			translations.e("The {0}_LogicalName and {0}_Id are both required to set {0}.", "{0}を設定するには、{0}_LogicalNameおよび{0}_Idの両方が必要です。");
			// Security token, signature and device credential messages.
			translations.e("ProofToken is null or empty.", "ProofTokenはnullまたはemptyです。");
			translations.e("A security token signature could not be generated.", "セキュリティトークンシグネチャが生成できませんでした。");
			translations.e("A DAToken could not be obtained: {0}", "DATokenが取得できませんでした：{0}");
			translations.e("The security token for WLID could not be obtained: {0}", "WLIDのためのセキュリティトークンが取得できませんでした：{0}");
			translations.e("The device credentials could not be saved. The file already exists.", "デバイス情報を保存できませんでした。ファイルは既に存在しています。");
			translations.e("The device name and password could not be saved: {0}", "デバイス名およびパスワードを保存できませんでした：{0}");
			translations.e("Invalid device password.", "無効なデバイスパスワードです。");
			translations.e("The Device Name and Password could not be loaded: {0}", "デバイス名およびパスワードを読み込みませんでした：{0}");
			translations.e("Input the DeviceName and DevicePassword or specify a DeviceLocation.", "DeviceNameおよびDevicePasswordを入力してください。または、DeviceLocationを指定してください。");
			// Same sentence as an earlier entry but without its final period, stored as a separate
			// key.
			translations.e("The security response could not be parsed", "セキュリティ応答の解析に失敗しました。");
			translations.e("The device could not be registered: {0} {1}", "デバイスが登録できませんでした：{0} {1}");
			// Credential lookup and server authentication prompts.
			translations.e("Your credential was not found in Credential Manager: Add a Windows Credential in Credential Manager or specify your account name and password in the connection string.", "ご使用の資格情報が資格情報マネージャーに見つかりませんでした。資格情報マネージャーにWindows資格情報を追加し、または接続文字列にアカウント名とパスワードを指定してください。");
			translations.e("The server requested authentication: Specify the account name and password in the connection string.", "サーバーから認証のリクエストがありました。接続文字列にアカウント名とパスワードを指定してください。");
			// Data retrieval, URN, date parsing and array length messages.
			translations.e("Data could not be obtained from {0}", "{0}からデータを取得できませんでした。");
			translations.e("The URN address could not be obtained from the Dynamics CRM URL.", "Dynamics CRM URLからURNアドレスを取得できませんでした。");
			translations.e("{0} could not be parsed to a datetime.", "{0}はdatetimeに解析できませんでした。");
			translations.e("The same number of attributes for '{0}_ids' and '{0}_logicalnames' must be specified.", "'{0}_ids'および'{1}_logicalnames'に対して同数の属性を指定する必要があります。");
			translations.e("The array lengths of '{0}' and '{1}' are not equal.", "'{0}'と'{1}'の配列長さは等しいではありません。");
			// Version compatibility messages for requests, primary keys and assignee types.
			translations.e("This request is only supported in the CRM 4.0 web service", "このリクエストはCRM 4.0 webサービスのみにサポートされています。");
			translations.e("The primary key of the table should be set in MSCRM 4.0.", "MSCRM 4.0にテーブルのプライマリキーを指定する必要があります。");
			translations.e("Input a value of User or Team for the assignee type.", "AssigneeTypeにUserまたはTeamの値を入力してください。");
			translations.e("The TargetOwned type could not be found for the the entity set named {0}.", "{0}というエンティティセットのTargetOwnedのタイプが見つかりませんでした。");
			// XML parsing messages; the {0} form has the same wording as the parse error format
			// the batch builders store in cgm.
			translations.e("The fetchXML is null or empty.", "fetchXMLはnullまたはemptyです。");
			translations.e("The XML could not be parsed: {0}", "XMLが解析できませんでした：{0}");
			translations.e("The XML could not be parsed: The xpath could not be processed.", "XMLが解析できませんでした。xpathが処理できませんでした。");
			// Signature, digest and keyed hash messages, then precision, response parsing and type
			// scale messages.
			translations.e("The nonce value could not be obtained", "nonce値が取得できませんでした。");
			translations.e("The HTTP XML signature could not be built.", "HTTP XMLシグネチャがビルドできませんでした。");
			translations.e("The HTTPS XML Signature could not be built.", "HTTPS XMLシグネチャがビルドできませんでした。");
			translations.e("The HTTP XML Digest could not be built.", "HTTP XMLダイジェストがビルドできませんでした。");
			translations.e("The keyed hash could not be computed.", "キー付きハッシュが計算できませんでした。");
			translations.e("The PricingDecimalPrecision attribute is null or empty.", "PricingDecimalPrecision属性はnullまたはemptyです。");
			translations.e("An error ocurred during response XML parsing: {0}", "応答XMLの解析でエラーがありました：{0}");
			translations.e("The scale for the type was invalid.", "タイプ用のスケールは無効です。");
			// Requests tied to one service version, and multiple operations a version does not
			// allow.
			translations.e("Use CRM 2011 requests for {0}. CRM 4.0 requests are not compatible with {0} in this version.", "{0}のためにCRM 2011リクエストを使用してください。このバージョンでは、CRM 4.0リクエストは{0}に対応しません。");
			translations.e("Use CRM 4.0 requests for {0}. CRM 2011 requests are not compatible with {0} in this version.", "{0}のためにCRM 4.0リクエストを使用してください。このバージョンでは、CRM 2011リクエストは{0}に対応しません。");
			translations.e("The GetSTSUrl operation only works in Dynamics CRM 2011 claim-based authentication or Dynamics CRM Online.", "GetSTSUrl操作は、Dynamics CRM 2011のクレームベース認証、またはDynamics CRM Onlineのみで動作します。");
			translations.e("Multiple adds are not supported in CRM 4.0.", "CRM 4.0では、複数の追加がサポートされていません。");
			translations.e("Multiple updates are not supported in CRM 4.0", "CRM 4.0では、複数の更新がサポートされていません。");
			// Result extraction and entity name checks for state changes close the table.
			translations.e("The EntityId_Id is null or empty", "EntityId_Idはnullまたはemptyです。");
			translations.e("The result could not be obtained from the response XML.", "応答XMLから結果が取得できませんでした。");
			translations.e("The entityname '{0}' cannot be used in a SetState operation.", "entityname '{0}'はSetState操作に使用できません。");
			translations.e("Dynamics CRM did not {0} this record due to a previous error.", "Dynamics CRM did not {0} this record due to a previous error.");
			translations.e("The table '{0}' does not support BULK operations.", "The table '{0}' does not support BULK operations.");
		}
		/// <summary>
		/// Starts as null, but instance field initializers run before the constructor body, so the
		/// table the constructor creates replaces it and is what JV reads.
		/// </summary>
		private Aho<string, string> translations = null;
		/// <summary>
		/// Returns text unchanged unless language equals AnA.a; language must not be null because
		/// Equals is called on it, while text is only passed on to t.
		/// </summary>
		public string JV(string language, string text) {
			string result = text;
			// The comparison is ordinal and case-sensitive, so a code that differs only in letter
			// case skips the table.
			if (language.Equals(AnA.a)) {
				string translated = translations.t(text);
				// A null from t counts as no entry, so messages missing from the table come back
				// exactly as given.
				if (!(translated == null)) {
					result = translated; 
				}
			}
			return result;
		}
		/// <summary>
		/// Passes the shared instance Q to AnA.v together with the format and its arguments.
		/// </summary>
		public static string H(string format, params object[] args) {
			return AnA.v(Q, format, args);
		}
		/// <summary>
		/// Creates an Amy through AnA.C, again with Q; the batch builders call it with the code
		/// CoreException and throw the result.
		/// </summary>
		public static Amy a(string code, string message, params object[] args) {
			return AnA.C(Q, code, message, args);
		}
		/// <summary>
		/// Built once when the type is initialized; because its constructor fills the table, H, a
		/// and any other use of Q share that one table.
		/// </summary>
		public static AWp Q = new AWp();
	}
}
