/*
 * Translates provider error messages into Japanese and runs two batched Dynamics CRM operations
 * that pack many create or delete requests into one Execute call and read back the multi-part
 * reply. Bni holds an English-to-Japanese message table, and its shared instance c is what the
 * static helpers pass to BYw for formatting text and building exceptions. Bnu and BnQ each read
 * entitycount and entitystartIndex from their BuM input, join one request per index, wrap the
 * result with q and send it through J. The overridden element start and end callbacks then walk
 * the reply, keep three flags between calls, and write success, id and error outputs to the stored
 * request, calling YG for each response item. Qh stores the request before any other work, so it
 * is set before any callback writes to it.
 */
using System;
using eldaBex;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Windows.Forms;

namespace ralriRen
{
	/// <summary>
	/// Message catalog keyed by the exact English text of each message; a lookup hits only when the
	/// text matches a key character for character.
	/// </summary>
	internal class Bni : Pk
	{
		/// <summary>
		/// Maps each English message template to its Japanese text. It is filled only in the
		/// constructor and read by Ib.
		/// </summary>
		private BEf<string, string> translations = null;

		/// <summary>
		/// Adds every pair with the two-argument c call, English first. Keys keep their {0} and {1}
		/// placeholders, so lookups must use the unformatted template.
		/// </summary>
		protected internal Bni()
		{
			translations = new BEf<string, string>();
			// Keys that differ only by a trailing period, such as the two "security response could
			// not be parsed" entries, are separate entries, and each matches only its own
			// spelling.
			translations.c("The number of inputs for RelatedEntityId and RelatedEntityLogicalName must match and must be greater than 0.", "RelatedEntityIdおよびRelatedEntityLogicalNameに対して同数の入力（0以上）を行う必要があります。");
			translations.c("Only one entity may be related at a time in the CRM 4.0 SDK.", "CRM 4.0 SDKには、同時に1つのみの関連エンティティが存在できます。");
			translations.c("Internal config name and value cannot be empty.", "内部構成名および値を空にすることはできません。");
			translations.c("The type {0} could not be resolved.", "型{0}を解決できませんでした。");
			translations.c("The value of {0} must be one of the values present in the following list: {1}", "{0}の値は、以下の一覧に存在する値のいずれかである必要があります。{1}");
			translations.c("The Id must be specified in an update.", "IDを更新時に指定する必要があります。");
			translations.c("Aggregate functions cannot be used with JOIN.", "JOINに集約関数を使用できません。");
			translations.c("GROUP BY in the query is not supported by CRM 4.0.", "CRM 4.0は、クエリに含まれているGROUP BYをサポートしません。");
			translations.c("CRM 4.0 does not support more than one aggregate function.", "CRM 4.0は、1つ以上の集約関数をサポートしません。");
			translations.c("The column {0} does not belong to the table {1}.", "列{0}はテーブル{1}に属していません。");
			translations.c("The current version does not support more than two tables in a JOIN.", "現バージョンは、JOIN内に2つ以上のテーブルをサポートしません。");
			translations.c("The count of the parameters must be 1.", "パラメータの数は1でなければなりません。");
			translations.c("* is invalid for the COUNT_DISTINCT function.", "「*」は、COUNT_DISTINCT関数に対して無効です。");
			translations.c("The aggregate function {0} used in the query is not supported by CRM 4.0.", "CRM 4.0は、クエリに使用している集約関数{0}をサポートしません。");
			translations.c("The column {0} must belong to the group and the aggregate functions.", "集約関数を使用する場合、列{0}がグループに属する必要があります。");
			translations.c("An aggregation function (COUNT, SUM, AVG etc.) is required when using the GROUP BY clause.", "GROUP BY句を使う場合は、集合関数(COUNT, SUM, AVGなど)が１つ必要です。");
			translations.c("'{0}' is a combined primary key and cannot be used with any other comparison except '='.", "'{0}'は結合プライマリキーですが、'='以外の比較用に使用できません。");
			translations.c("{0} has an invalid format in the WHERE clause.", "WHERE句に指定されている{0}の形式は無効です。");
			translations.c("Specifying the StatusCode field in the WHERE clause is not supported.", "WHERE句にStatusCodeフィールドの指定はサポートされていません。");
			translations.c("An Id field must be used to submit the Lookup, Customer, and Owner columns.", "Lookup、Customer、およびOwner列を提出するには、IDフィールドを使用する必要があります。");
			translations.c("The data type {0} is not currently supported.", "現在、データ型{0}はサポートされていません。");
			translations.c("The Id must be specified to delete an entity in Dynamics CRM.", "Dynamics CRMからエントリを削除するには、IDを指定する必要があります。");
			translations.c("Batch UPDATE queries (UPDATE-SELECT) are not supported in CRM 4.0 and 2011.", "CRM 4.0および2011では、バッチUPDATEクエリ(UPDATE-SELECT)はサポートされていません。");
			translations.c("Unable to determine the name of the temporary table used to perform the bulk operation.", "バルク操作を実行するために使用される一時テーブルの名前を決定することができません。");
			translations.c("The ListMember table does not support the update operation", "ListMemberテーブルは、更新操作をサポートしません。");
			translations.c("The CampaignItem table does not support the update operation.", "CampaignItemテーブルは、更新操作をサポートしません。");
			translations.c("The {0} column must be specified to update an entity in Dynamics CRM.", "Dynamics CRM内のエントリを更新するには、{0}列を指定する必要があります。");
			translations.c("Could not update the read-only column {0}.", "読み取り専用の列{0}を更新できませんでした。");
			translations.c("You cannot include any other fields when updating StateCode and StatusCode.", "StateCodeおよびStatusCodeを更新するとき、他のフィールドを含むことはできません。");
			translations.c("No table found in this operation.", "この操作でテーブルが見つかりませんでした。");
			translations.c("The values do not match to the columns.", "値が列に一致しません。");
			translations.c("The columns in the table {0} could not be found.", "テーブル{0}内の列が見つかりませんでした。");
			translations.c("The insert/update could not be executed: The column {0} is read-only.", "列{0}は読み取り専用であるため、挿入/更新が実行できませんでした。");
			translations.c("The Id cannot be specified when inserting an entity in Dynamics CRM.", "Dynamics CRMにエントリを挿入するとき、IDは指定できません。");
			translations.c("The data could not be inserted: The StatusCode was specified. Update the StatusCode after the insert.", "StatusCodeが指定済みであるため、データが挿入できませんでした。挿入操作が完了後にStatusCodeを更新してください。");
			translations.c("The data could not be inserted: The StateCode was specified. Update the StateCode after the insert.", "StateCodeが指定済みであるため、データが挿入できませんでした。挿入操作が完了後にStateCodeを更新してください。");
			translations.c("The table specified in the JOIN criteria does not match the tables in the JOIN.", "JOIN内のテーブルは、JOIN基準に指定したテーブルに一致しません。");
			translations.c("{0} JOIN is not supported in the current version.", "現バージョンに{0} JOINがサポートされていません。");
			translations.c("The FetchXML specified does not correspond to the {0} table selected. Select data from the same table as the FetchXML is designed to return data from.", "指定したFetchXMLは、選択している{0}テーブルに対応しません。FetchXMLがデータを返すテーブルからデータを選択してください。");
			translations.c("Both the StateCode and StatusCode are required to update the object's state.", "オブジェクトの状態を更新するには、StateCodeおよびStatusCodeの両方が必要です。");
			translations.c("The bulk operation could not be executed: The StatusCode was specified. Update the StatusCode after you insert/update the data.", "StatusCodeが指定済みであるため、バルク操作が実行できませんでした。データの挿入/更新が完了後にStatusCodeを更新してください。");
			translations.c("The bulk operation could not be executed: The StatusCode was specified. Update the StateCode after you insert/update the data.", "StateCodeが指定済みであるため、バルク操作が実行できませんでした。データの挿入/更新が完了後にStateCodeを更新してください。");
			translations.c("The table name was not specified.", "テーブル名が指定されていません。");
			translations.c("The number of inputs for Id and PrimaryKey must match.", "IDおよびプライマリキーの入力数は一致する必要があります。");
			translations.c("Unknown operation {0}", "不明な操作{0}です。");
			translations.c("Batch INSERT queries (INSERT-SELECT) aren't supported in CRM 4.0 and 2011.", "CRM 4.0および2011では、バッチINSERTクエリ(INSERT-SELECT)はサポートされていません。");
			translations.c("The CampaignId_Id is null or empty.", "CampaignId_Idはnullまたはemptyです。");
			translations.c("The EntityId is null or empty.", "EntityIdはnullまたはemptyです。");
			translations.c("The ListId_Id is null or empty", "ListId_Idはnullまたはemptyです。");
			translations.c("The security response could not be parsed.", "セキュリティ応答が解析できませんでした。");
			translations.c("The URL attribute is null or empty.", "URL属性はnullまたはemptyです。");
			translations.c("The user attribute is null or empty", "ユーザー属性はnullまたはemptyです。");
			translations.c("The password attribute is null or empty", "パスワード属性はnullまたはemptyです。");
			translations.c("Set the '{0}' connection string property to one of the following values: CRM 4.0, CRM 4.0 IFD, CRM 2011, CRM 2011IFD, CRM Online.", "'{0}'接続文字列プロパティを以下の値のいずれかに設定します。CRM 4.0、CRM 4.0 IFD、CRM 2011、CRM 2011IFD、CRM Online");
			translations.c("Expired Time is null.", "Expired Timeはnullです。");
			translations.c("The OrganizationName attribute is null or empty.", "OrganizationName属性はnullまたはemptyです。");
			translations.c("The CRMTicket is null or empty.", "CRMTicketはnullまたはemptyです。");
			translations.c("Spnego authentication information is null or empty.", "Spnego認証情報はnullまたはemptyです。");
			translations.c("Invalid authentication information.", "無効な認証情報です。");
			translations.c("AssertionId is null or empty.", "AssertionIdはnullまたはemptyです。");
			translations.c("The urnAddress or stsEndpoint could not be obtained.", "URNアドレスまたはSTSエンドポイントを取得できませんでした。");
			translations.c("Failed to login CRM Server: unexpected SPNEGO response. This can be caused by invalid connection settings.", "CRMサーバーへのログインに失敗しました：予期しないSPNEGO応答がありました。無効な接続設定によって発生する可能性があります。");
			translations.c("Failed to login CRM Server: {0}", "CRMサーバーへのログインに失敗しました：{0}");
			translations.c("Specify the organization name for Dynamics CRM 4.0 with IFD authentication.", "IFD認証でDynamics CRM 4.0用の会社名を指定してください。");
			translations.c("The connection string is invalid: Check the URL and the CRM Version properties.", "接続文字列は無効です。URLおよびCRM Versionプロパティを確認してください。");
			translations.c("The specified organization name does not match the organization name in the URL {0}", "指定した会社名がURL{0}内の会社名と違っています。");
			translations.c("Specify the organization name for Dynamics CRM Online or Dynamics CRM 2011 with claim-based authentication.", "Dynamics CRM OnlineまたはDynamics CRM 2011のためにクレームベース認証で会社名を指定する必要があります。");
			translations.c("Unable to obtain an id for the organization '{0}'", "会社'{0}'のためにIDを取得できません。");
			translations.c("Either the SoapBody or RequestName must be specified.", "SoapBodyまたはRequestNameのいずれかを指定する必要があります。");
			translations.c("The new GUID {0} is illegal.", "新しいGUID {0}は無効です。");
			translations.c("The EntitySet attribute is null or empty", "EntitySet属性はnullまたはemptyです。");
			translations.c("The StateCode is null or empty.", "StateCodeはnullまたはemptyです。");
			translations.c("The Id attribute is null or empty", "ID属性はnullまたはemptyです。");
			translations.c("The assignee Id attribute is null or empty", "AssigneeID属性はnullまたはemptyです。");
			translations.c("The assignee type attribute is null or empty", "AssigneeType属性はnullまたはemptyです。");
			translations.c("Invalid ordertype format.", "ordertypeの形式は無効です。");
			translations.c("The order by string is invalid.", "文字列の順序は無効です。");
			translations.c("A valid URL could not be obtained from {0}", "{0}から有効なURLを取得できませんでした。");
			translations.c("A valid import wsdl could not be obtained from {0}", "{0}から有効なImport WSDLを取得できませんでした。");
			translations.c("The STSUrl could not be obtained.", "STSUrlを取得できませんでした。");
			translations.c("The number of PropertyName, PropertyType, and PropertyValue attributes are not equal or not specified.", "propertyname、propertytype、propertyvalue属性の数は等しくありません。または、数値は0です。");
			translations.c("The PropertyName or PropertyType is null or empty", "propertynameまたはpropertytypeはnullまたはemptyです。");
			translations.c("The {0}_LogicalName and {0}_Id are both required to set {0}.", "{0}を設定するには、{0}_LogicalNameおよび{0}_Idの両方が必要です。");
			translations.c("ProofToken is null or empty.", "ProofTokenはnullまたはemptyです。");
			translations.c("A security token signature could not be generated.", "セキュリティトークンシグネチャが生成できませんでした。");
			translations.c("A DAToken could not be obtained: {0}", "DATokenが取得できませんでした：{0}");
			translations.c("The security token for WLID could not be obtained: {0}", "WLIDのためのセキュリティトークンが取得できませんでした：{0}");
			translations.c("The device credentials could not be saved. The file already exists.", "デバイス情報を保存できませんでした。ファイルは既に存在しています。");
			translations.c("The device name and password could not be saved: {0}", "デバイス名およびパスワードを保存できませんでした：{0}");
			translations.c("Invalid device password.", "無効なデバイスパスワードです。");
			translations.c("The Device Name and Password could not be loaded: {0}", "デバイス名およびパスワードを読み込みませんでした：{0}");
			translations.c("Input the DeviceName and DevicePassword or specify a DeviceLocation.", "DeviceNameおよびDevicePasswordを入力してください。または、DeviceLocationを指定してください。");
			translations.c("The security response could not be parsed", "セキュリティ応答の解析に失敗しました。");
			translations.c("The device could not be registered: {0} {1}", "デバイスが登録できませんでした：{0} {1}");
			translations.c("Your credential was not found in Credential Manager: Add a Windows Credential in Credential Manager or specify your account name and password in the connection string.", "ご使用の資格情報が資格情報マネージャーに見つかりませんでした。資格情報マネージャーにWindows資格情報を追加し、または接続文字列にアカウント名とパスワードを指定してください。");
			translations.c("The server requested authentication: Specify the account name and password in the connection string.", "サーバーから認証のリクエストがありました。接続文字列にアカウント名とパスワードを指定してください。");
			translations.c("Data could not be obtained from {0}", "{0}からデータを取得できませんでした。");
			translations.c("The URN address could not be obtained from the Dynamics CRM URL.", "Dynamics CRM URLからURNアドレスを取得できませんでした。");
			translations.c("{0} could not be parsed to a datetime.", "{0}はdatetimeに解析できませんでした。");
			translations.c("The same number of attributes for '{0}_ids' and '{0}_logicalnames' must be specified.", "'{0}_ids'および'{0}_logicalnames'に対して同数の属性を指定する必要があります。");
			translations.c("The array lengths of '{0}' and '{1}' are not equal.", "'{0}'と'{1}'の配列長さは等しいではありません。");
			translations.c("This request is only supported in the CRM 4.0 web service", "このリクエストはCRM 4.0 webサービスのみにサポートされています。");
			translations.c("The primary key of the table should be set in MSCRM 4.0.", "MSCRM 4.0にテーブルのプライマリキーを指定する必要があります。");
			translations.c("Input a value of User or Team for the assignee type.", "AssigneeTypeにUserまたはTeamの値を入力してください。");
			translations.c("The TargetOwned type could not be found for the the entity set named {0}.", "{0}というエンティティセットのTargetOwnedのタイプが見つかりませんでした。");
			translations.c("The fetchXML is null or empty.", "fetchXMLはnullまたはemptyです。");
			translations.c("The XML could not be parsed: {0}", "XMLが解析できませんでした：{0}");
			translations.c("The XML could not be parsed: The xpath could not be processed.", "XMLが解析できませんでした。xpathが処理できませんでした。");
			translations.c("The nonce value could not be obtained", "nonce値が取得できませんでした。");
			translations.c("The HTTP XML signature could not be built.", "HTTP XMLシグネチャがビルドできませんでした。");
			translations.c("The HTTPS XML Signature could not be built.", "HTTPS XMLシグネチャがビルドできませんでした。");
			translations.c("The HTTP XML Digest could not be built.", "HTTP XMLダイジェストがビルドできませんでした。");
			translations.c("The keyed hash could not be computed.", "キー付きハッシュが計算できませんでした。");
			translations.c("The PricingDecimalPrecision attribute is null or empty.", "PricingDecimalPrecision属性はnullまたはemptyです。");
			translations.c("An error ocurred during response XML parsing: {0}", "応答XMLの解析でエラーがありました：{0}");
			translations.c("The scale for the type was invalid.", "タイプ用のスケールは無効です。");
			translations.c("Use CRM 2011 requests for {0}. CRM 4.0 requests are not compatible with {0} in this version.", "{0}のためにCRM 2011リクエストを使用してください。このバージョンでは、CRM 4.0リクエストは{0}に対応しません。");
			translations.c("Use CRM 4.0 requests for {0}. CRM 2011 requests are not compatible with {0} in this version.", "{0}のためにCRM 4.0リクエストを使用してください。このバージョンでは、CRM 2011リクエストは{0}に対応しません。");
			translations.c("The GetSTSUrl operation only works in Dynamics CRM 2011 claim-based authentication or Dynamics CRM Online.", "GetSTSUrl操作は、Dynamics CRM 2011のクレームベース認証、またはDynamics CRM Onlineのみで動作します。");
			translations.c("Multiple adds are not supported in CRM 4.0.", "CRM 4.0では、複数の追加がサポートされていません。");
			translations.c("Multiple updates are not supported in CRM 4.0", "CRM 4.0では、複数の更新がサポートされていません。");
			translations.c("The EntityId_Id is null or empty", "EntityId_Idはnullまたはemptyです。");
			translations.c("The result could not be obtained from the response XML.", "応答XMLから結果が取得できませんでした。");
			translations.c("The entityname '{0}' cannot be used in a SetState operation.", "entityname '{0}'はSetState操作に使用できません。");
			// These last two entries map a message to the same English text, so even under the
			// translating culture Ib returns it unchanged.
			translations.c("Dynamics CRM did not {0} this record due to a previous error.", "Dynamics CRM did not {0} this record due to a previous error.");
			translations.c("The table '{0}' does not support BULK operations.", "The table '{0}' does not support BULK operations.");
		}

		/// <summary>
		/// Returns text unchanged unless cultureName equals BYw.j and the table has an entry for
		/// text. cultureName must not be null, because Equals is called on it.
		/// </summary>
		public string Ib(string cultureName, string text)
		{
			string localized = text;

			// Only this one culture is translated; every other culture name falls through and gets
			// the original English.
			if (cultureName.Equals(BYw.j))
			{
				// Lookup uses the one-argument c. A null result means no entry, and the English
				// text is kept.
				string translated = translations.c(text);

				if (translated != null)
				{
					localized = translated;
				}
			}

			// For example, with the matching culture and "The table name was not specified." this
			// returns the Japanese sentence. With any other culture, or with text that has already
			// been formatted so that {0} was replaced, it returns the input as is.
			string result = localized; return result;
		}

		/// <summary>
		/// Formats a message through BYw.B, passing the shared catalog c along with the template
		/// and its arguments.
		/// </summary>
		public static string v(string message, params object[] args)
		{
			string result = BYw.B(c, message, args); return result;
		}

		/// <summary>
		/// Builds the exception object of the named type through BYw.q with the shared catalog.
		/// Callers such as AddEntities throw the returned value themselves.
		/// </summary>
		public static BuA i(string exceptionType, string message, params object[] args)
		{
			BuA result = BYw.q(c, exceptionType, message, args); return result;
		}
		/// <summary>
		/// Single shared catalog used by both static helpers, so the table is built only once for
		/// the type.
		/// </summary>
		public static Bni c = new Bni();
	}

	/// <summary>
	/// Batched create. Each index in the input range adds one create request to a combined Execute
	/// body, and each ExecuteMultipleResponseItem in the reply produces one output row.
	/// </summary>
	internal class Bnu : BPk, wT
	{
		/// <summary>
		/// Input and output object for the current call. It is set by Qh and written to by
		/// OnElementEnd as the reply is parsed.
		/// </summary>
		internal BuM request;

		/// <summary>
		/// Returns the operation's self-description as rsb:info markup: its inputs, including the
		/// request-name and entity-set attributes, the count and start index, timeout, proxy and
		/// firewall settings, and its success and id outputs.
		/// </summary>
		public string NV()
		{
			BEA info = new BEA();
			info.tD("<rsb:info                          desc='Adds given entities.'>");
			info.tD(BPd.ciy);
			info.tD("<input name='multiplerequestname#' desc='The name of each request in a multiple request.' required='true' />");
			info.tD("<input name='entityset:*'          desc='The entity set to add to, the attribute value must match to requestname,' required='true' />");
			info.tD("<input name='newid:*'              desc='The new key id of record.' />");
			info.tD("<input name='propertyname:*'       desc='The name of a property to insert, the attribute value must match to requestname.' />");
			info.tD("<input name='propertyvalue:*'      desc='The value of the property to insert. Use the index# to match the name and data, the attribute value must match to requestname.' />");
			info.tD("<input name='propertytype:*'       desc='The type of property you are inserting. For example, Edm.String, the attribute value must match to requestname.' />");
			info.tD("<input name='entitycount'          desc='The number of entity to add' required='true' />");
			info.tD("<input name='entitystartIndex'     desc='The start index of entity to add' required='true' />");
			info.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			info.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			info.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.tD("");
			info.tD("<output name='success'             desc='Whether or not the entity was added.' />");
			info.tD("<output name='id'                  desc='Id of the new entity.' />");
			info.tD("</rsb:info>");

			string result = info.ToString(); return result;
		}

		/// <summary>
		/// The request is stored first because the element callbacks write to it; x then runs with
		/// the same input before the requests are built and sent.
		/// </summary>
		public void Qh(BuM input)
		{
			request = input;
			this.x(input);
			this.AddEntities(input);// do the add
		}

		/// <summary>
		/// Builds one create request for each index from entitystartIndex up to, but not including,
		/// entitystartIndex plus entitycount, joins them, and sends them in one Execute call.
		/// </summary>
		protected internal void AddEntities(BuM input)
		{
			string service = BPk.k(((BPd)this).f);
			// Missing or unparsable values become 0 through the default passed to BYn.T. A count
			// of 0 leaves the loop empty, and the Execute call is still made with an empty request
			// list.
			int count = BYn.T(input.bQ("entitycount"), 0);
			int startIndex = BYn.T(input.bQ("entitystartIndex"), 0);
			// Exclusive upper bound. For example, a start of 2 and a count of 3 give indices 2, 3
			// and 4.
			int endIndex = startIndex + count;
			string requests = "";

			int index = startIndex;

			while (index < endIndex)
			{
				// Reads the index-th value of the request-name input; that name is the suffix that
				// ties together this request's other attributes.
				string requestName = input.mr(InputNames.i, index);
				// The entity set is looked up per request under the key made of the InputNames.c
				// prefix, a colon and the request name.
				string entitySet = input.bQ(InputNames.c + ":" + requestName);

				// A single missing entity set aborts the whole batch before anything is sent, even
				// if earlier indices were valid.
				if (BYn.kj(entitySet))
				{
					throw Bni.i("CoreException", "The EntitySet attribute is null or empty");
				}

				// Collects the attributes that belong to this request name as a string fragment,
				// which fills the second slot of the create template.
				string attributes = BPk.T(input, requestName);
				// Requests are appended in index order, so the order of items in the reply matches
				// the order of the inputs.
				string createRequest = this.BuildCreateRequest(entitySet, attributes, BPk.x(input, requestName)); requests += createRequest;
				index++;
			}

			// q wraps the joined requests into the body sent with Execute.
			string body = q(requests);

			// The two branches build the call differently. When R is set, the action header from
			// BPk.U goes as a separate argument; otherwise the text returned by w, built from the
			// InputNames.Q input, is put in front of the body.
			if (((BPd)this).R)
			{
				J(BPk.x(((BPd)this).I, service, BPk.U("Execute", false), body));
			}
			else
			{
				J(BPd.U(((BPd)this).I, null, service, this.w(input.bQ(InputNames.Q), "Execute", service, false) + body));
			}
		}

		/// <summary>
		/// Fills template BPk.G: slot 0 is the entity set, slot 1 the attributes, slot 2 the key
		/// value, slot 3 the request type name and slot 4 the request name. The template must use
		/// these slot numbers for the values to land in the right places.
		/// </summary>
		private string BuildCreateRequest(string entitySet, string attributes, string keyValue)
		{
			string template = BPk.G;

			string result;
			object[] args = new object[5];

			args[0] = entitySet;
			args[1] = attributes;
			args[2] = keyValue;
			args[3] = "CreateRequest";
			args[4] = "Create";
			result = string.Format(template, args); return result;
		}

		/// <summary>
		/// End-tag callback. The local handler runs before base.p, so it reads h and cjf as they
		/// stand before the base handler processes the closing tag.
		/// </summary>
		public override void p(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			try
			{
				// h.ToString() is passed as the path and cjf.ToString() as the element text, which
				// OnElementEnd writes into outputs.
				OnElementEnd(h.ToString(), localName, cjf.ToString());
				base.p(uri, localName, qualifiedName, isEmpty);
			}
			catch (System.Exception ex)
			{
				// Exceptions are swallowed here. Only the first failure is kept in cjd; later ones
				// leave it unchanged.
				bool hasError = !BYn.kj(cjd);

				if (!hasError)
				{
					Bnu self = this;
					string format = "The XML could not be parsed: {0}";
					string[] args = new string[1];
					args[0] = BYn.On(ex);
					self.cjd = BYn.SJ(format, args);
				}
			}
		}

		/// <summary>
		/// Start-tag callback. base.D runs first, so OnElementStart receives cjg after the base
		/// handler has updated it for this element.
		/// </summary>
		public override void D(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			try
			{
				base.D(uri, localName, qualifiedName, isEmpty);
				OnElementStart(h.ToString(), cjg);
			}
			catch (System.Exception ex)
			{
				// Same first-error-wins rule as the end-tag callback: an exception is stored in
				// cjd only if cjd is still empty.
				bool hasError = !BYn.kj(cjd);

				if (!hasError)
				{
					Bnu self = this;
					string format = "The XML could not be parsed: {0}";
					string[] args = new string[1];
					args[0] = BYn.On(ex);
					self.cjd = BYn.SJ(format, args);
				}
			}
		}

		/// <summary>
		/// Sets the flags that tell OnElementEnd whether it is inside a response item or a fault.
		/// It writes no outputs.
		/// </summary>
		protected internal void OnElementStart(string path, string name)
		{
			// Normalizes the name with q before comparing, so the comparisons below are made
			// against the name q returns.
			name = ((BPd)this).q(name);

			// Entering a response item. OnElementEnd clears this flag when the item's end tag
			// arrives.
			if (name.Equals("ExecuteMultipleResponseItem"))
			{
				inResponseItem = true;
			}

			if (name.Equals("Fault"))
			{
				this.inFault = true;
			}
		}

		/// <summary>
		/// Turns reply elements into output rows. A value element inside a response item means
		/// success, the end of an item without one means failure, and ErrorCode and Message inside
		/// a fault become error outputs.
		/// </summary>
		protected internal void OnElementEnd(string path, string name, string text)
		{
			name = ((BPd)this).q(name);

			// Elements outside any ExecuteMultipleResponseItem produce no success row, though a
			// fault that is still open can record error text.
			if (inResponseItem)
			{
				// Records success and the element text as the InputNames.xi output, which NV
				// describes as the new entity's id, then calls YG. More than one value element
				// inside the same item would call YG more than once.
				if (name.Equals("value"))
				{
					responseFound = true;
					request.mu("success", "true");
					request.mu(InputNames.xi, text);
					request.YG();
				}
				else if (name.Equals("ExecuteMultipleResponseItem"))
				{
					// An item that closes with no value element yields success false, so every
					// item produces at least one YG call.
					if (!responseFound)
					{
						request.mu("success", "false");
						request.YG();
					}

					// Both flags are reset at the item's end so the next item starts clean.
					inResponseItem = false; responseFound = false;
				}
				else if (name.Equals("Fault"))
				{
					// A fault's end tag clears inFault only when it arrives inside a response
					// item.
					this.inFault = false;
				}
			}

			// This check runs after the Fault end tag has cleared the flag, so the Fault element's
			// own closing text is not recorded. ErrorCode and Message end before their item does,
			// so they are written before that item's failure YG.
			if (this.inFault)
			{
				if (name.Equals("ErrorCode"))
				{
					request.mu("errors_statuscode", text);
				}

				if (name.Equals("Message"))
				{
					request.mu("errors_message", text);
				}
			}
		}

		/// <summary>
		/// Set when a value element has been seen in the current response item. It decides between
		/// success and failure at the item's end.
		/// </summary>
		private bool responseFound = false;

		/// <summary>
		/// True between the start and end tags of an ExecuteMultipleResponseItem.
		/// </summary>
		private bool inResponseItem = false;

		/// <summary>
		/// True from a Fault start tag until its end tag inside a response item; while set,
		/// ErrorCode and Message text is copied to outputs.
		/// </summary>
		private bool inFault = false;
	}

	/// <summary>
	/// Batched delete. Every index builds a DeleteRequest for one id in a single entity set, and
	/// each reply item produces one success row. Its NV text describes an update, but the code
	/// sends deletes.
	/// </summary>
	internal class BnQ : BPk, wT
	{
		/// <summary>
		/// The input object from Qh. The element callbacks write success and error outputs to it.
		/// </summary>
		private BuM request;

		/// <summary>
		/// Returns the operation's rsb:info description: entity set, per-request entity ids, count,
		/// start index, timeout, proxy and firewall inputs, and success and id outputs.
		/// </summary>
		public string NV()
		{
			BEA info = new BEA();
			info.tD("<rsb:info                         desc='Update given entities.'>");
			info.tD(BPd.ciy);
			info.tD("<input name='entityset'          desc='The entity set to update, the attribute value must match to requestname,' required='true' />");
			info.tD("<input name='entityid:*'         desc='The entity id to update, the attribute value must match to requestname,' required='true' />");
			info.tD("<input name='entitycount'        desc='The number of entity id to delete' required='true' />");
			info.tD("<input name='entitystartIndex'   desc='The start index of entity to delete' required='true' />");
			info.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			info.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			info.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.tD("");
			info.tD("<output name='success'             desc='Whether or not the entity was updated.' />");
			info.tD("<output name='id'                  desc='Id of the entity.' />");
			info.tD("</rsb:info>");

			string result = info.ToString(); return result;
		}

		/// <summary>
		/// Stores the request before anything else so the reply callbacks have a target, then runs
		/// base.x and the delete batch.
		/// </summary>
		public void Qh(BuM input)
		{
			request = input;
			base.x(input);
			DeleteEntities(input);
		}

		/// <summary>
		/// Loops from entitystartIndex for entitycount indices, building one DeleteRequest from
		/// DeleteRequestTemplate for each, and sends them all in one Execute call.
		/// </summary>
		protected internal void DeleteEntities(BuM input)
		{
			string service = BPk.k(((BPd)this).f);
			int count = BYn.T(input.bQ("entitycount"), 0);
			int startIndex = BYn.T(input.bQ("entitystartIndex"), 0);
			int endIndex = startIndex + count;
			string requests = "";
			// Unlike the create batch, one entity set applies to every id in the batch; it is read
			// once under the bare InputNames.c key.
			string entitySet = input.bQ(InputNames.c);

			int index = startIndex;

			while (index < endIndex)
			{
				// The check sits inside the loop, so an empty entity set throws only when there is
				// at least one index to process. With a count of 0 the empty Execute call goes
				// ahead.
				if (BYn.kj(entitySet))
				{
					throw Bni.i("CoreException", "The EntitySet attribute is null or empty");
				}

				// Ids are read from keys built from the literal prefix and the index. For example,
				// index 2 reads "entityid:request2", so the ids must be numbered to match the
				// start index.
				string entityId = input.bQ("entityid:request" + index);

				// The entity set fills slot 0, the LogicalName, and the id fills slot 1, the Id.
				// BYn.SJ does the substitution, as it does for the error message text.
				string deleteRequest = BYn.SJ(DeleteRequestTemplate, new string[2]
				{
					entitySet, entityId
				}); requests += deleteRequest;
				index++;
			}

			// Same wrapping and send path as the create batch: q builds the body, and the R flag
			// picks which call form is used.
			string body = q(requests);

			if (((BPd)this).R)
			{
				J(BPk.x(((BPd)this).I, service, BPk.U("Execute", false), body));
			}
			else
			{
				J(BPd.U(((BPd)this).I, null, service, w(input.bQ(InputNames.Q), "Execute", service, false) + body));
			}
		}

		/// <summary>
		/// End-tag callback. It also passes isEmpty, so OnElementEnd can ignore a Response element
		/// that has no content.
		/// </summary>
		public override void p(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			try
			{
				// Runs before base.p, so path and text reflect h and cjf as they stand before the
				// base handler processes the closing tag.
				OnElementEnd(h.ToString(), localName, cjf.ToString(), isEmpty);
				base.p(uri, localName, qualifiedName, isEmpty);
			}
			catch (System.Exception ex)
			{
				// Exceptions are swallowed; only the first error message is kept in cjd.
				bool hasError = !BYn.kj(cjd);

				if (!hasError)
				{
					BnQ self = this;
					string format = "The XML could not be parsed: {0}";
					string[] args = new string[1];
					args[0] = BYn.On(ex);
					self.cjd = BYn.SJ(format, args);
				}
			}
		}

		/// <summary>
		/// Start-tag callback. It calls the base first so that cjg names the element being opened.
		/// </summary>
		public override void D(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			try
			{
				// OnElementStart needs cjg as the base handler has set it for this element, which
				// is why it runs after base.D.
				base.D(uri, localName, qualifiedName, isEmpty);
				OnElementStart(h.ToString(), cjg);
			}
			catch (System.Exception ex)
			{
				bool hasError = !BYn.kj(cjd);

				if (!hasError)
				{
					BnQ self = this;
					string format = "The XML could not be parsed: {0}";
					string[] args = new string[1];
					args[0] = BYn.On(ex);
					self.cjd = BYn.SJ(format, args);
				}
			}
		}

		/// <summary>
		/// Same flag handling as the create batch: it marks entry into a response item and into a
		/// fault.
		/// </summary>
		protected internal void OnElementStart(string path, string name)
		{
			name = ((BPd)this).q(name);

			if (name.Equals("ExecuteMultipleResponseItem"))
			{
				this.inResponseItem = true;
			}

			if (name.Equals("Fault"))
			{
				inFault = true;
			}
		}

		/// <summary>
		/// Success here depends on a non-empty Response element rather than a value element, and no
		/// id output is written. Failure and error text are handled the same way as in the create
		/// batch.
		/// </summary>
		protected internal void OnElementEnd(string path, string name, string text, bool isEmpty)
		{
			name = ((BPd)this).q(name);

			if (this.inResponseItem)
			{
				// A self-closing or empty Response does not count as success; the item then falls
				// to the success false row when it closes.
				if (!isEmpty && name.Equals("Response"))
				{
					responseFound = true;
					request.mu("success", "true");
					request.YG();
				}
				else if (name.Equals("ExecuteMultipleResponseItem"))
				{
					// An item with no counted Response produces one success false row, so each
					// item yields at least one YG call.
					if (!responseFound)
					{
						request.mu("success", "false");
						request.YG();
					}

					// Resets both item flags so results from one item do not carry into the next.
					this.inResponseItem = false; responseFound = false;
				}
				else if (name.Equals("Fault"))
				{
					// Clears the fault flag when the fault closes inside an item. The check below
					// then runs with the flag already cleared.
					inFault = false;
				}
			}

			// ErrorCode and Message texts are copied while a fault is open. They precede the
			// item's end, so the failure row carries them.
			if (inFault)
			{
				if (name.Equals("ErrorCode"))
				{
					request.mu("errors_statuscode", text);
				}

				if (name.Equals("Message"))
				{
					request.mu("errors_message", text);
				}
			}
		}

		/// <summary>
		/// Set once a non-empty Response is seen in the current item. It decides the row written
		/// when the item ends.
		/// </summary>
		private bool responseFound = false;

		/// <summary>
		/// True between an ExecuteMultipleResponseItem's start and end tags.
		/// </summary>
		private bool inResponseItem = false;

		/// <summary>
		/// True while inside a Fault within a response item; it gates the error outputs.
		/// </summary>
		private bool inFault = false;

		/// <summary>
		/// One OrganizationRequest of type DeleteRequest whose Target is an EntityReference: slot 0
		/// is the logical name and slot 1 the id. The a, b and i prefixes are not declared here, so
		/// the fragment parses only inside markup that declares them, such as the body built by q
		/// and w.
		/// </summary>
		private static string DeleteRequestTemplate = "\n  <c:OrganizationRequest i:type=\"a:DeleteRequest\">\n    <a:Parameters>\n      <a:KeyValuePairOfstringanyType>\n        <b:key>Target</b:key>\n        <b:value i:type=\"a:EntityReference\">\n          <a:Id>{1}</a:Id>\n          <a:LogicalName>{0}</a:LogicalName>\n          <a:RelatedEntities xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n        </b:value>\n      </a:KeyValuePairOfstringanyType>\n    </a:Parameters>\n    <a:RequestId i:nil=\"true\" />\n    <a:RequestName>Delete</a:RequestName>\n  </c:OrganizationRequest>";
	}
}
