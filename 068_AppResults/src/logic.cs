/*
 * Builds and runs HubSpot REST requests for a connector: reading rows, writing records, testing a
 * connection and starting an OAuth sign-in. The select and write commands resolve the target table
 * from the query, ask the host for that table's column metadata, and then collect URL parameters,
 * post data and a repeat element. They hand these to HttpRequestCommand, which assembles the final
 * URL, sends it with the chosen HTTP method and passes the JSON response on. Row callbacks then
 * map each returned record onto output columns by name. The select command keeps paging state in
 * instance fields between Execute and ProcessRecord and carries it between pages as a "rows@next"
 * value in the form count|offset.
 */
using System;
using System.Data.Common;
using System.Resources;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Management;
using System.Web;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using System.Data.SqlTypes;
using System.Net;

namespace App.Results
{
	/*
	 * C12: Connector for QueringObject
	 */
	class HubSpotSelectCommand :  ConnectorCommandBase, IConnectorCommand, IRowProcessor
	{
		/// <summary>
		/// Column metadata keyed by output name; ProcessRecord walks it for every returned row to
		/// pick values and convert date types.
		/// </summary>
		private ValueMap<string,ConnectionRecord> columnsByName = new ValueMap<string,ConnectionRecord>();
		/// <summary>
		/// Request inputs such as listid or email that are echoed back on every output row for the
		/// request kinds that take them.
		/// </summary>
		private ValueMap<string,string> inputValues = new ValueMap<string,string>();
		/// <summary>
		/// Zero means no row limit; a positive value stops both paging and row output once that
		/// many rows have been counted.
		/// </summary>
		private int limit = 0;						//LIMITNUMBER
		/// <summary>
		/// Counts rows across all pages, not just this response, because it is reseeded from the
		/// count half of rows@next when a later page is requested.
		/// </summary>
		private int rowCount = 0;					//offset counter
		/// <summary>
		/// Page size sent to HubSpot for this request kind; 0 means the count parameter is sent as
		/// 100, and a negative value means no count parameter is added.
		/// </summary>
		private int pageSize = 0;					//return row counter for pagination
		/// <summary>
		/// Extra values copied onto every output row; only ExtraUrlParameters is stored here, so
		/// callers see which extra parameters produced the rows.
		/// </summary>
		private ValueMap<string,string> extraOutputs = new ValueMap<string,string>();
		/// <summary>
		/// Runs either a select, when the query's HubSpotIsSelect is the exact string "true", or
		/// the stored-procedure path further down. The select path returns before any rows arrive
		/// and leaves row handling to ProcessRecord.
		/// </summary>
		public void Execute(ExecutionRequest a)
		{
			m(a);
			LanguageService service = (LanguageService) a.eP("language.service");
			ConnectionRecord query = service.ee("_query");
			ConnectionRecord connection = service.ee("_connection");
			// Without an OAuthAccessToken the select is refused with an exception, so every
			// request from this command carries the token as its access_token parameter.
			if (!StringUtil.QJ(connection.qC("OAuthAccessToken"))) {
				I.AL("paramnames#", "access_token");		//Authentica
				I.AL("paramvalues#", connection.qC("OAuthAccessToken"));
			} else {
				throw new HubSpotException("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot.");
			}
			string isSelect = query.qC("HubSpotIsSelect");
			if (isSelect.Equals("true"))			// Network type calls (Select statements);
			{
				string table = query.qC("table");
				string filterUrl = query.qC("HubSpotFilter");			//Url
				HubSpotUrls.RequestKind kind = HubSpotUrls.m( query.qC("UrlType"));
				
				// An unrecognised UrlType ends the command quietly: no HTTP request is sent and no
				// rows are produced.
				if (kind == HubSpotUrls.RequestKind.None) {
					return;
				};
			
				string repeatElement = HubSpotUrls.f(kind);					//RepeateELement
				// Asks the host for this table's column schema so that returned JSON fields can be
				// mapped to column names and aggregate paths.
				ConnectionRecord schemaQuery = a.ee();
				schemaQuery.AL("query:table", table);
				schemaQuery.AL("sysresults", "TRUE");
				schemaQuery.AL("connectionobject", connection.qC("connectionobject"));
				
				ConnectionRecord[] columns = a.Lx(new QueryRequest(), schemaQuery);
				for (int i = 0; i < columns.Length; i++)
				{//构造Name2Column
					string outputName = columns[i].qC("other:outputname");
					if (!StringUtil.QJ(outputName))
					{
						columnsByName.X(outputName, columns[i]);
					}
					// An aggregate column is requested by a path made of the repeat element
					// followed by the column's relative xpath, and the matching name is added at
					// the same index so HttpRequestCommand can pair them.
					if (StringUtil.UU(columns[i].qC("other:isaggregate"), false))
					{
						I.AL("aggregatexpaths#", repeatElement + columns[i].qC("other:relativexpath"));
						I.AL("aggregatenames#", columns[i].qC("other:outputname"));
					}
				}
				//SELECT 列的优化
				if (kind == HubSpotUrls.RequestKind.Contacts || kind == HubSpotUrls.RequestKind.Companies || kind == HubSpotUrls.RequestKind.Deals || kind == HubSpotUrls.RequestKind.RecentContacts || kind == HubSpotUrls.RequestKind.RecentCompanies || kind == HubSpotUrls.RequestKind.ContactsInList)
				{
					string selectList = query.qC("HubSpotSelect");
					int selectLength = selectList.Length;
					string[] properties = StringUtil.UJ(selectList, ",");
					// A rough URL-size estimate of 10 characters per property plus the list
					// itself. With 300 properties and a 3000-character list the estimate is 6000,
					// which is under 7500, but 300 exceeds 250, so a SELECT * sends no property
					// parameters. An explicit column list always sends them.
					int urlLength = 10 * properties.Length + selectLength;
					string selectColumns = query.qC("SelectColumns");

					if ((selectColumns.Equals("*") && urlLength < 7500 && properties.Length <= 250) || !selectColumns.Equals("*")) { //组建GET URI
						for (int i = 0; i < properties.Length; i++)
						{
							if (StringUtil.QJ(properties[i])) continue;
							I.AL("paramnames#", "property");
							I.AL("paramvalues#", properties[i]);
						}
					}
				}
				else if (kind == HubSpotUrls.RequestKind.SalesEmails)//sales emails
				{
					I.AL("paramnames#", "includeProperties");
					I.AL("paramvalues#", "true");
				}

				// Each entry must be name=value; the names and values are added as parameters
				// after the QP call, and the raw setting is also kept so it is echoed on every
				// row.
				if (!StringUtil.QJ(base.q.eW("ExtraUrlParameters"))){
					extraOutputs.X("ExtraUrlParameters",base.q.eW("ExtraUrlParameters"));
					string[] extraParams = StringUtil.UI(base.q.eW("ExtraUrlParameters"), ',');
					foreach (string s in extraParams) {
						int separator = s.IndexOf('=');
						// Rejects entries with no '=' ("abc"), with '=' first ("=abc") or with '='
						// last ("abc="), so both the name and the value hold at least one
						// character.
						if (separator == -1 || separator == (s.Length - 1) || separator ==0) {
							throw new ServiceFaultException("HubSpotException", "The input for ExtraUrlParameters is incorrect. The input '" + s + "' is not a valid name=value pair.");
						}
						string paramName = NameMatcher.Y(s, 0, separator);
						string paramValue = NameMatcher.Y(s, separator +1 , s.Length);
						I.AL("paramnames#", StringUtil.QP(paramName));
						I.AL("paramvalues#", StringUtil.QP(paramValue));
					}
				}
				//构建分页
				string offsetParam = HubSpotUrls.n(kind);
				// Offset precedence runs from HubSpotOffset, to the query's offset (only when this
				// kind pages with a parameter named "offset"), to rows@next, which wins because it
				// is applied last.
				string offset = query.qC("HubSpotOffset");
				if (!StringUtil.QJ(query.qC("offset")) && offsetParam.Equals("offset"))
				{
					offset = query.qC("offset");
				}
				if (!StringUtil.QJ(a.eW("rows@next")))
				{
					// rows@next is written by ProcessRecord as count|offset, for example
					// "100|5678", which restores rowCount to 100 and resumes from offset 5678.
					string[] next = StringUtil.UJ(a.eW("rows@next"), "|");
					rowCount = StringUtil.Qg(next[0]);
					offset = next[1];
				}
				if (!StringUtil.QJ(offset) && !StringUtil.QJ(offsetParam))
				{
					I.AL("paramnames#", offsetParam);
					I.AL("paramvalues#", offset ?? "");
				}
				if (!StringUtil.QJ(query.qC("limit")))//hubspot request
				{
					limit = StringUtil.Qg(query.qC("limit"));
				}
				// For Engagements a positive limit replaces the kind's page size, so a limit of 40
				// requests exactly 40 rows.
				pageSize = HubSpotUrls.k(kind);
				if (kind == HubSpotUrls.RequestKind.Engagements && limit > 0)//hubspotrequest
				{
					pageSize = limit;
				}
				if (pageSize >= 0) {
					I.AL("paramnames#", HubSpotUrls.Q(kind));
					// Worked cases: pageSize 250 with limit 50 sends 50; pageSize 250 with no
					// limit sends 250; pageSize 0 sends 100 whatever the limit is; limit 300 with
					// pageSize 250 sends 250 and relies on paging for the rest.
					int count = pageSize;
					if (limit > 0 && limit < pageSize) {
						count = limit;
					}
					else if (pageSize == 0) {
						//When ratio is 0, set hubspot request to 100
						count = 100;
					}
					else {
						count = pageSize;
					}
					I.AL("paramvalues#", count + "");
				}
				// These inputs are not sent as parameters here; they are only remembered so
				// ProcessRecord can copy them onto each row.
				if (kind == HubSpotUrls.RequestKind.ContactsInList)
				{
					inputValues.X("listid", a.eW("listid"));
				}
				else if (kind == HubSpotUrls.RequestKind.CompanyContacts)
				{
					inputValues.X("associatedcompanyid", a.eW("associatedcompanyid"));
				}
				else if (kind == HubSpotUrls.RequestKind.ContactByEmail)
				{
					inputValues.X("email", a.eW("email"));
				}
				else if (kind == HubSpotUrls.RequestKind.ContactSearch)
				{
					inputValues.X("searchterms", a.eW("searchterms"));
				}
				I.AL("url", filterUrl);						//'query:url'
				I.AL("repeatelement", repeatElement);			//RepeateElement
				// Passes this object as the row processor, so the fields set above must be
				// complete before this call; ProcessRecord then sees each record of the response.
				a.RI(new HttpRequestCommand(), I, this);				//Http equest, table2DataCallBack
				return;
			};
			// Stored-procedure path: the table name comes from the action's tablename input, and
			// only ContactStatistics is recognised; any other name throws.
			string tableName = a.eW("tablename");	//action's parameter
			if (StringUtil.QJ(tableName))//action's parameter is empty
			{
				throw new HubSpotException("There is a problem with the stored procedure. Expected a table name to be specified but instead found none for stored procedure [" + query.qC("query") + "].");
			}
			string procRepeatElement = "";				//RepeateElement
			string procUrl = "";
			HubSpotUrls.RequestKind procKind = HubSpotUrls.RequestKind.None;
			if (NameMatcher.V(tableName, "ContactStatistics"))
			{
				procKind = HubSpotUrls.RequestKind.ContactStatistics;
				procUrl = HubSpotUrls.g(procKind);
			}
			if (procKind == HubSpotUrls.RequestKind.None)
			{
				throw new HubSpotException("Unable to execute the stored procedure " + query.qC("query") + ". There is a problem with the defined table name.");
			}
			procRepeatElement = HubSpotUrls.f(procKind);			//RepeateElement
			I.AL("url", procUrl);
			I.AL("repeatelement", procRepeatElement);	//RepeateElement
			// The request runs without a row processor and returns its records as an array. Only
			// the first record is read below, to output lastnewcontactat and contacts.
			ConnectionRecord[] results = a.Lx(new HttpRequestCommand(), I);//HttpRequest, VoidCallBack
			if (procKind == HubSpotUrls.RequestKind.ContactStatistics && results.Length > 0)
			{
				ConnectionRecord statistics = results[0];
				base.q.LK("lastnewcontactat", p(statistics.qC("lastnewcontactat")));
				base.q.LK("contacts", statistics.qC("contacts"));
				base.q.eq();
			}
		}
		public string Describe()
		{
			DescriptionBuilder input = new DescriptionBuilder();
			input.xe("<rsb:info                     desc='Executes a request against Hubspot.'>");
			input.xe("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			input.xe("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			input.xe("</rsb:info>");
			string description = input.ToString();
			
			return description;
		}
		/// <summary>
		/// Builds one output row per response record: mapped column values first, then the echoed
		/// inputs, then the paging marker and the extra outputs. The row is emitted only while the
		/// limit allows.
		/// </summary>
		public void ProcessRecord(ConnectionRecord a)
		{
			KeyEnumerator keys = columnsByName.D();
			while (keys.qP())
			{
				string name = (string) keys.qu();
				ConnectionRecord column = columnsByName.X(name);
				// The record's value is looked up by the column's output name, and the row is
				// written under the column's columnname.
				string value = a.Ay(name, 0);
				
				if (!StringUtil.QJ(value))
				{
					string dataType = column.qC("DataType");
					// DataType wins over SystemDataType; only "datetime" and "date" values are
					// passed through p, and all other types are written as received.
					if (dataType == null)
					{//no DataType: fall back to SystemDataType
						dataType = column.qC("SystemDataType");
					}
					if (dataType.Equals("datetime") || dataType.Equals("date"))
					{
						value = p(value);
					}
				}
				base.q.LK(column.qC("columnname"), value);
			}
			keys = inputValues.D();
			while (keys.qP())
			{
				string name = (string) keys.qu();
				base.q.LK(name, inputValues.X(name));
			}

			// Counted before the paging checks, so a limit of 10 stops requesting pages on the
			// tenth row.
			rowCount++;

			// A next page is recorded only when has-more or hasMore is true and the limit has not
			// been reached. The offset source is chosen in order: vid-offset, then offset, then
			// time-offset.
			if (((!StringUtil.QJ(a.qC("has-more")) && StringUtil.UU(a.qC("has-more"), false)) || (!StringUtil.QJ(a.qC("hasMore")) && StringUtil.UU(a.qC("hasMore"), false))) && !(rowCount >= limit && limit > 0))
			{
				if (!StringUtil.QJ(a.qC("vid-offset")))
				{
					base.q.LK("rows@next", rowCount + "|" + a.qC("vid-offset"));
				}
				else if (!StringUtil.QJ(a.qC("offset")))
				{
					base.q.LK("rows@next", rowCount + "|" + a.qC("offset"));
				}
				else if (!StringUtil.QJ(a.qC("time-offset")))
				{//SalesEmails endpoint, Offset by time (not ID) is required. 
					base.q.LK("rows@next", rowCount + "|" + a.qC("time-offset"));
				}
			}
			//total_count: total rows available; the next offset advances by pageSize (100 when it is 0)
			else if (!StringUtil.QJ(a.qC("total_count")))
			{
				int totalCount = StringUtil.Z(a.qC("total_count"), 0);
				if (totalCount > rowCount && !(limit > 0 && limit <= rowCount))
				{
					base.q.LK("rows@next", rowCount + "|" + (StringUtil.Z(a.qC("offset"), 0) + (pageSize == 0 ? 100 : pageSize)));
				}
			}
			KeyEnumerator extraKeys = extraOutputs.D();
			while (extraKeys.qP())
			{
				string name = (string) extraKeys.qu();
				base.q.LK(name, extraOutputs.X(name));
			}

			// Rows past the limit are dropped. With limit 5, rows one to five are emitted and a
			// sixth is not. A limit of 0 emits every row.
			if (rowCount <= limit || limit <= 0) {
				base.q.eq();
			}
		}
	}
	/*********************Connector for TestConnection*************/
	class TestConnectionCommand :  ConnectorCommandBase, IConnectorCommand
	{
		/// <summary>
		/// Sends one small GET to the service named by TestConnectionService (contacts by default,
		/// or events or settings) to check that the connection works; an unknown service name
		/// throws.
		/// </summary>
		public void Execute(ExecutionRequest a)
		{
			m(a);
			LanguageService service = (LanguageService) a.eP("language.service");
			ConnectionRecord connection = service.ee("_connection");
			string url = "";
			string serviceName = "contacts";
			if (!StringUtil.QJ(connection.qC("testConnectionService"))) {
				serviceName = connection.qC("TestConnectionService").ToLower();
			}
			if (serviceName.Equals("contacts")) {
				url = HubSpotUrls.g(HubSpotUrls.RequestKind.Contacts) + "?";
				I.AL("repeatelement", HubSpotUrls.f(HubSpotUrls.RequestKind.Contacts));
				// Contacts and events are asked for one record only, so the test stays cheap;
				// settings takes no size parameter.
				I.AL("paramnames#", "count");
				I.AL("paramvalues#", "1");
			} else if (serviceName.Equals("events")) {
				url = HubSpotUrls.g(HubSpotUrls.RequestKind.Events) + "?";
				I.AL("repeatelement", HubSpotUrls.f(HubSpotUrls.RequestKind.Events));
				I.AL("paramnames#", "limit");
				I.AL("paramvalues#", "1");
			} else if (serviceName.Equals("settings")) {
				url = HubSpotUrls.g(HubSpotUrls.RequestKind.Settings) + "?";
				I.AL("repeatelement", HubSpotUrls.f(HubSpotUrls.RequestKind.Settings));
			}

			if (StringUtil.QJ(url)) {
				throw ConnectorExceptions.V("TestConnection", "The service specified in the Test Connection Service property is not supported. You can select Contacts, Events, Prospects, or Settings.");
			}
			// Unlike the select and write commands, a missing token does not throw here and the
			// request is still built.
			if (!StringUtil.QJ(connection.qC("OAuthAccessToken"))) {
				I.AL("paramnames#", "access_token");		//Authentica
				I.AL("paramvalues#", connection.qC("OAuthAccessToken"));
			}
			I.AL("requesttype", "GET");
			I.AL("url", url);
			a.Lx(new HttpRequestCommand(), I);
		}
		public string Describe()
		{
			DescriptionBuilder input = new DescriptionBuilder();
			input.xe("<rsb:info                     desc='Executes a request against Hubspot.'>");
			input.xe("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			input.xe("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			input.xe("</rsb:info>");
			string description = input.ToString();
			return description;
		}
	}
	/*
	 * C13: Connector for ModifyObject
	 */
	class HubSpotWriteCommand :  ConnectorCommandBase, IConnectorCommand, IRowProcessor
	{
		/// <summary>
		/// Column metadata keyed by output name with no filtering, read back by ProcessRecord to
		/// map the response onto columns.
		/// </summary>
		private ParameterMap columnMap = new ParameterMap();
		/// <summary>
		/// Picks the HubSpot endpoint, HTTP method and body from the table name and the record's
		/// key input (vid, companyid, dealid, listid, name or guid), then sends the request with
		/// this object as the row processor.
		/// </summary>
		public void Execute(ExecutionRequest a)
		{
			m(a);
			LanguageService service = (LanguageService) a.eP("language.service");
			ConnectionRecord query = service.ee("_query");
			ConnectionRecord connection = service.ee("_connection");
			if (!StringUtil.QJ(connection.qC("OAuthAccessToken"))) {
				I.AL("paramnames#", "access_token");		//Authentica
				I.AL("paramvalues#", connection.qC("OAuthAccessToken"));
			} else {
				throw new HubSpotException("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot.");
			}
			string table = query.qC("table");
			string url = "";
			HubSpotUrls.RequestKind kind = HubSpotUrls.RequestKind.None;
			string postData = "";//postData
			//Networks：http://developers.hubspot.com/docs/overview
			string method = "POST";
			if (NameMatcher.V(table, "Contacts")) {	//Update
				kind = HubSpotUrls.RequestKind.UpdateContact;
				url = HubSpotUrls.g(kind) + "/" + StringUtil.QP(a.eW("vid")) + "/profile";
				// Contacts and Companies/Deals build the body with different field-name pairs
				// ("property" versus "name", each with "value"), so the two cannot share one call.
				postData = this.V(table, "property", "value");
			} else if (NameMatcher.V(table, "Companies")) {
				kind = HubSpotUrls.RequestKind.UpdateCompany;
				url = HubSpotUrls.g(kind) + "/" +  StringUtil.QP(a.eW("companyid"));
				postData = this.V(table, "name", "value");
				method = "PUT";
			} else if (NameMatcher.V(table, "Deals")) {
				kind = HubSpotUrls.RequestKind.UpdateDeal;
				url = HubSpotUrls.g(kind) + "/" +  StringUtil.QP(a.eW("dealid"));
				postData = this.V(table, "name", "value");
				method = "PUT";
			} else if (NameMatcher.V(table, "ContactLists")) {
				kind = HubSpotUrls.RequestKind.UpdateContactList;
				url = HubSpotUrls.g(kind) + "/" +  StringUtil.QP(a.eW("listid"));
				postData = X(table);
			} else if (NameMatcher.V(table, "CompanyProperties")) {//PUT
				kind = HubSpotUrls.RequestKind.UpdateCompanyProperty;
				url = HubSpotUrls.g(kind) + "/" + StringUtil.QP(a.eW("name"));
				postData = X(table);
				method = "PUT";
			} else if (NameMatcher.V(table, "CompanyPropertyGroups")) {//PUT
				kind = HubSpotUrls.RequestKind.UpdateCompanyPropertyGroup;
				url = HubSpotUrls.g(kind) + "/" + StringUtil.QP(a.eW("name"));
				postData = X(table);
				method = "PUT";
			} else if (NameMatcher.V(table, "ContactProperties")) {
				kind = HubSpotUrls.RequestKind.UpdateContactProperty;
				url = HubSpotUrls.g(kind) + "/" +  StringUtil.QP(a.eW("name"));
				postData = X(table);
				//no put needed
			} else if (NameMatcher.V(table, "ContactPropertyGroups")) {
				kind = HubSpotUrls.RequestKind.UpdateContactPropertyGroup;
				url = HubSpotUrls.g(kind) + "/" +  StringUtil.QP(a.eW("name"));
				postData = X(table);
				//no put needed
			} else if (NameMatcher.V(table, "DealProperties")) {
				kind = HubSpotUrls.RequestKind.UpdateDealProperty;
				url = HubSpotUrls.g(kind) + "/" +  StringUtil.QP(a.eW("name"));
				postData = X(table);
				method = "PUT";
			} else if (NameMatcher.V(table, "DealPropertyGroups")) {
				kind = HubSpotUrls.RequestKind.UpdateDealPropertyGroup;
				url = HubSpotUrls.g(kind) + "/" +  StringUtil.QP(a.eW("name"));
				postData = X(table);
				method = "PUT";
			} else if (NameMatcher.V(table, "Forms")) {
				kind = HubSpotUrls.RequestKind.UpdateForm;
				url = HubSpotUrls.g(kind) + "/" + StringUtil.QP(a.eW("guid"));
				postData = X(table);
				//no put needed
			}
			// Checked after the chain above, so Settings is handled on its own. The name is
			// required and a value is optional. Both are put into the URL with a trailing "&", so
			// HttpRequestCommand adds no extra separator before access_token.
			if (NameMatcher.V(table, "Settings")) {//,send PUT
				kind = HubSpotUrls.RequestKind.UpdateSetting;
				if (StringUtil.QJ(a.eW("name"))) {
					throw new HubSpotException("A Name must be specified in order to insert a new Setting.");
				}
				url = HubSpotUrls.g(kind) + "?name=" + StringUtil.QP(a.eW("name")) + "&";
				string settingValue = a.eW("value");
				if (!StringUtil.QJ(settingValue)) {
					url = url + "value=" + StringUtil.QP(settingValue) + "&";
				}
				method = "PUT";
			} else if (NameMatcher.V(table, "ContactsInList")) {
				throw new HubSpotException("Contacts may not be updated from the ContactsInList table. Please use the Contacts table to update contacts.");
			}
			string repeatElement = HubSpotUrls.f(kind);					//RepeateELement
			ConnectionRecord schemaQuery = a.ee();
			schemaQuery.AL("query:table", table);
			schemaQuery.AL("sysresults", "TRUE");
			schemaQuery.AL("connectionobject", connection.qC("connectionobject"));
			// Loads the table schema as the select command does, so aggregate paths are prefixed
			// with the same repeat element.
			ConnectionRecord[] columns = a.Lx(new QueryRequest(), schemaQuery);
			for (int i = 0; i < columns.Length; i++)
			{
				columnMap.a(columns[i].qC("other:outputname"), columns[i]);
				if (StringUtil.UU(columns[i].qC("other:isaggregate"), false))
				{
					I.AL("aggregatexpaths#", repeatElement + columns[i].qC("other:relativexpath"));
					I.AL("aggregatenames#", columns[i].qC("other:outputname"));
				}
			}
			I.AL("postdata", postData);
			I.AL("url", url);
			I.AL("requesttype", method);
			I.AL("repeatelement", repeatElement);			//RepeateElement
			a.RI(new HttpRequestCommand(), I, this);				//HttpRequest, table2DataCallBack
		}
		public string Describe()
		{
			DescriptionBuilder input = new DescriptionBuilder();
			input.xe("<rsb:info                     desc='Executes a request against Hubspot.'>");
			input.xe("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			input.xe("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			input.xe("</rsb:info>");
			string description = input.ToString();
			return description;
		}
		/// <summary>
		/// Writes one output row per response record: each mapped column is copied under its
		/// columnname, and values whose systemdatatype is exactly "datetime" go through p.
		/// </summary>
		public void ProcessRecord(ConnectionRecord a)
		{
			//上一步清除不输入的列
			q.eA().qB("*");
			KeyEnumerator keys = columnMap.c();
			while (keys.qP())
			{
				string name = (string) keys.qu();//table's name
				ConnectionRecord column = (ConnectionRecord) columnMap.X(name);//table's metadata
				string value = a.qC(name);
				if (!StringUtil.QJ(a.qC(name)))
				{
					string dataType = column.qC("systemdatatype");
					if (dataType.Equals("datetime"))
					{
						value = p(a.qC(name));
					}
				}
				base.q.LK(column.qC("columnname"), value);
			}
			base.q.eq();
		}
	}
	/*
	 * C00: Connector for Request
	 */
	class HttpRequestCommand :  IConnectorCommand, IResponseHandler
	{
		/// <summary>
		/// Set only after the HTTP call returns without throwing; SetErrorMessage uses it to tell
		/// the result rows from the error rows.
		/// </summary>
		private bool succeeded = false;
		/// <summary>
		/// Filled by SetErrorMessage from a row's message field and returned by ParseResponse to
		/// build the exception text.
		/// </summary>
		private string errorMessage = "";
		private ResultWriter writer = null;
		/// <summary>
		/// Builds the final URL from the paired paramnames/paramvalues inputs, checks for a token,
		/// sends the request with the chosen method and passes the JSON response to a ResultWriter
		/// along with this object.
		/// </summary>
		public void Execute(ExecutionRequest a)
		{
			HttpClientWrapper client = new HttpClientWrapper( a.eL());
			string url = a.eW("url");
			bool requireToken = StringUtil.UU( a.eW("requireaccesstoken"), true);
			bool hasToken;
			int i;
			
			// Names and values are paired by index, so unequal counts are rejected before any URL
			// is built.
			if (a.eN("paramnames") != a.eN("paramvalues")) {
				throw ConnectorExceptions.V("ExecuteRequest", "The number of input parameter names must match the number of parameter values.");
			}
			
			// hasToken starts true only when requiresauthentication is false; otherwise it becomes
			// true when a parameter named access_token is seen.
			hasToken = !StringUtil.UU( a.eW("requiresauthentication"), true);
			
			// Example: "base" with parameters a=1 and b=2 gives "base?a=1&b=2". "base?" gets no
			// extra separator before the first parameter, and "base?x=1" gets "&" before it.
			for (i = 0; i < a.eN("paramnames"); ++i) {
				// "?" is added only before the first parameter and only if the URL has none. Otherwise
				// "&" is added unless the URL already ends with one, or with "?" before the first one.
				if (url.IndexOf("?") == -1 && i == 0) {
					url += "?";
				} else if ((i != 0 || !url.EndsWith("?")) && !url.EndsWith("&")) {
					url += "&";
				}
				
				if (a.LA("paramnames", i).Equals("access_token")) {
					hasToken = true;
				}
				url = url + 
						StringUtil.QP(a.LA("paramnames", i)) + "=" + 
						StringUtil.QP(a.LA("paramvalues", i));
			}
			
			// With the default requireaccesstoken of true, a request that needs authentication and
			// has no access_token parameter fails here, before any network call.
			if (requireToken && !hasToken) {
				throw new HubSpotException("Unable to request data from HubSpot. Please make sure the OAuth Access Token is specified.");
			} 
			
			string requestType = a.eW("requesttype");
			string response = "";
			try {
				if (requestType.Equals("GET")) {
					response = client.X(url);
				} else if (requestType.Equals("POST")) {
					client.E(a.eW("contenttype"));
					client.S(a.eW("postdata"));
					response = client.w(url);
				} else if (requestType.Equals("PUT")) {
					client.E(a.eW("contenttype"));
					client.S(a.eW("postdata"));
					client.i(url);
					response = client.H();
				} else if (requestType.Equals("DELETE")) {
					response = client.D(url);
				}
				succeeded = true;
			} catch (System.Exception ex) {
				// On failure the text read from the client is parsed for a HubSpot error message;
				// if none is found, the exception's own text is used instead.
				errorMessage = ParseResponse(a, client.X());
				if (!StringUtil.QJ(errorMessage)) {
					throw new HubSpotException(errorMessage);
				} else {
					throw new HubSpotException(StringUtil.OW(ex));
				}
			}
			
			if (succeeded) {//没触发Err
				// Maps top-level paging fields of the JSON to output names; both has-more and
				// hasMore land in "has-more", so callers see one name whichever field the endpoint
				// uses.
				ParameterMap resultMap = new ParameterMap();
				resultMap.a("/json/total_count", "total_count");
				resultMap.a("/json/offset", "offset");
				resultMap.a("/json/total", "total");
				resultMap.a("/json/has-more", "has-more");
				resultMap.a("/json/hasMore", "has-more");
				resultMap.a("/json/vid-offset", "vid-offset");
				resultMap.a("/json/time-offset", "time-offset");
				
				ParameterMap aggregateMap = new ParameterMap();
				// Aggregate paths and names are paired by index, as the select and write commands
				// added them.
				for (i = 0; i < a.eN("aggregatexpaths"); ++i) {
					aggregateMap.a(a.LA("aggregatexpaths", i), a.LA("aggregatenames", i));
				}
				
				writer = new ResultWriter(a);
				writer.V(this);
				writer.O(aggregateMap);

				if (!StringUtil.QJ(a.eW("aggregateformat"))) {
					writer.a(a.eW("aggregateformat"));
				}

				writer.Q(ResultWriter.E);
				// Records under the repeatelement path become rows, and each carries the paging
				// fields mapped above.
				writer.X(response, resultMap, a.eW("repeatelement"), true);//同一table的rows@next相同
			}
		}
		public string Describe()
		{
			DescriptionBuilder input = new DescriptionBuilder();
			input.xe("<rsb:info                            desc='Executes a request against a given HubSpot url and returns the results.'>");
			input.xe("<input name='requiresauthentication' desc='A boolean stating if the request requires authentication.' default='true' />");
			input.xe("<input name='url'                    desc='The url to execute against.' />");
			input.xe("<input name='requesttype'            desc='The type of request to perform.' values='GET,PUT,POST,DELETE' default='GET' />");
			input.xe("<input name='postdata'               desc='Any postdata to submit to HubSpot. This should be JSON formatted.' />");
			input.xe("<input name='contenttype'            desc='The content type of the post data.' default='application/json' />");
			input.xe("<input name='repeatelement'          desc='An xpath at which the elements to be pushed are located.' required='true' />");
			input.xe("<input name='paramnames#'            desc='Input parameter names to include in the request url.' />");
			input.xe("<input name='paramvalues#'           desc='Input parameter values to include in the request url.' />");
			input.xe("<input name='aggregatexpaths#'       desc='A list of xpaths to aggregates that should be pushed.' />");
			input.xe("<input name='aggregatenames#'        desc='A list of names for aggregates to push.' />");
			input.xe("<input name='aggregateformat'        desc='The format for aggregate columns.' default='json' />");
			input.xe("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			input.xe("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			input.xe("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			input.xe("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			input.xe("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
			input.xe("");
	
			input.xe("<output name='hubspot:*'            desc='Output will be dependent upon the request.' />");
			input.xe("</rsb:info>");
			string description = input.ToString();
			
			return description;
		}

		/// <summary>
		/// Parses an error body as JSON at the root path with this object as the handler and
		/// returns the resulting errorMessage. Parse exceptions are swallowed, so the caller then
		/// falls back to the original exception text.
		/// </summary>
		public string ParseResponse(ExecutionRequest a, string b)
		{
			try {
				writer = new ResultWriter(a);
				writer.V(this);
				writer.X(b, new ParameterMap(), "/json", true);
			} catch (System.Exception) {
			}
			return errorMessage;
		}

		/// <summary>
		/// On success each row is emitted as is. After a failure nothing is emitted, and the row's
		/// message, when present, becomes errorMessage.
		/// </summary>
		public void SetErrorMessage(ExecutionRequest a)
		{
			if (succeeded) {
				a.eq();
			} else {
				if (!StringUtil.QJ(a.eA().qC("message"))) {
					errorMessage = a.eA().qC("message");
				}
			}
		}
	}
	/*
	 * C63: Connector for Credential 
	 */
	class OAuthAuthorizeCommand :  IConnectorCommand
	{
		public string Describe()
		{
			DescriptionBuilder input = new DescriptionBuilder();
			input.xe("<rsb:info desc='Authenticate to HubSpot. Gets the OAuth Token given the oauth client id and oauth client secret.'>");
			input.xe("<input name='oauth_client_id' desc='The consumer key for your Intuit Partner Platform app.'/>");
			input.xe("<input name='oauth_client_secret' desc='The consumer secret key for your Intuit Partner Platform app.'/>");
			input.xe("<input name='portalid' desc='The HubSpot PortalId you are authenticating to.' required='true'/>");
			input.xe("<input name='scope' desc='The scope or permissions you are requesting.'/>");
			input.xe("<input name='callbackurl' desc='The oauth callback url.' default='http://localhost'/>");
			input.xe("<output name='expiresin' desc='When the token will expire.'/>");
			input.xe("<output name='oauthaccesstoken' desc='The access token.'/>");
			input.xe("<output name='oauthrefreshtoken' desc='The refresh token.'/>");
			input.xe("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			input.xe("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			input.xe("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			input.xe("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
			input.xe("</rsb:info>");
			string description = input.ToString();
			
			return description;
		}
		/// <summary>
		/// Starts an OAuth 2.0 implicit sign-in for the given client id and portal, then outputs
		/// the expiry, access token and refresh token read from the builder after the handshake.
		/// </summary>
		public void Execute(ExecutionRequest a)
		{
			OAuthRequestBuilder builder = new OAuthRequestBuilder();
			builder.U("2.0");
			builder.Y("implicit");
			builder.r(a.eW("oauth_client_id"));
			ParameterMap parameters = new ParameterMap();
			// portalId and scope are sent as extra authorization parameters even when empty.
			parameters.a("portalId", a.eW("portalid"));
			parameters.a("scope", a.eW("scope"));
			builder.Z(parameters);
			builder.E("https://app.hubspot.com/auth/authenticate/");
			builder.bE("HubSpot Authorization Successful!");
			builder.bb("HubSpot Authorization Failed!");
			// Falls back to the localhost callback when no callbackurl is given, matching the
			// default in Describe.
			builder.m(StringUtil.QJ(a.eW("callbackurl")) ? "http://localhost" : a.eW("callbackurl"));
			OAuthHandshake.H(builder, a, true, 1);
			// The outputs are read only after OAuthHandshake.H returns, so the builder must hold
			// the tokens by then.
			a.LK("expiresin", builder.Ca() + "");
			a.LK("oauthaccesstoken", builder.a());
			a.LK("oauthrefreshtoken", builder.Co());
			a.eq();
		}
	}
}
