/*
 * Turns table reads, stored procedures, updates, a connection test and an OAuth sign-in for
 * HubSpot into REST requests. lFI handles reads, lFZ the connection test and lDY updates. Each
 * collects URL parameters as paired paramnames#/paramvalues# entries, plus url, repeatelement and
 * related attributes, on base.C and passes them to lDl. lDl builds the query string, chooses a
 * client call by request type and parses the JSON reply at repeatelement. lFI keeps paging state
 * in a rows@next value of the form rowCount|offset: its HO writes that value and its Ht parses it.
 * lDb runs the OAuth step that produces the access token, which the query classes refuse to run
 * without.
 */
using System;

namespace dho150Y
{
	internal class lFI : lFh, wI, FY
	{
		/// <summary>
		/// Column metadata keyed by output name, filled in Ht from the jY column listing. HO walks
		/// these keys only, writing each value under the column's columnname attribute.
		/// </summary>
		private lgx<string, lCI> columns = new lgx<string, lCI>();

		/// <summary>
		/// Input values saved in Ht, depending on the URL type (listid, associatedcompanyid, email
		/// or searchterms). HO copies them onto every output row.
		/// </summary>
		private lgx<string, string> inputValues = new lgx<string, string>();

		/// <summary>
		/// Row cap taken from the query's limit attribute; zero or less means no cap, which is how
		/// HO and the page-size logic both test it.
		/// </summary>
		private int limit = 0;

		/// <summary>
		/// Rows counted across pages. Ht seeds it from the first part of rows@next and HO adds one
		/// per row, so limit checks span pages rather than restarting per request.
		/// </summary>
		private int rowCount = 0;

		/// <summary>
		/// Page size used for the request's page parameter, and by HO to compute the next offset
		/// from total_count as offset plus pageSize.
		/// </summary>
		private int pageSize = 0;

		/// <summary>
		/// Values echoed onto every output row; only ExtraUrlParameters is ever stored, so the raw
		/// input string is repeated on each row.
		/// </summary>
		private lgx<string, string> extraValues = new lgx<string, string>();

		public void Ht(luF context)
		{
			Y(context);
			lre service = (lre)context.Ge("language.service");
			lCI query = service.GG("_query");
			lCI connection = service.GG("_connection");
			// The access token becomes the first URL parameter; without it the else branch throws
			// before any request or column listing is built.
			if (!lOI.YP(connection.GetAttr("OAuthAccessToken"))) {
				base.C.SetAttr("paramnames#", "access_token");
				base.C.SetAttr("paramvalues#", connection.GetAttr("OAuthAccessToken"));
			}
			else {
				throw new lOF("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot.");
			}
			// Only the exact string "true" selects the read path; any other value, including
			// "TRUE", falls to the stored-procedure branch.
			string isSelect = query.GetAttr("HubSpotIsSelect");
			if (isSelect.Equals("true")) {
				string table = query.GetAttr("table");
				string filterUrl = query.GetAttr("HubSpotFilter");
				lFw.vc urlType = lFw.U(query.GetAttr("UrlType"));
				// When urlType is None the read is skipped entirely, so no request is made and no
				// rows are produced.
				if (!urlType.Equals(lFw.vc.None)) {
					string repeatElement = lFw.Y(urlType);
					lCI columnQuery = context.GG();
					columnQuery.SetAttr("query:table", table);
					columnQuery.SetAttr("sysresults", "TRUE");
					columnQuery.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
					// Named columns are kept for HO. Aggregate columns also register their
					// relative xpath under the repeat element, paired with their output name, and
					// lDl hands these pairs to its reader.
					foreach (lCI column in context.Ny(new jY(), columnQuery)) {
						string outputName = column.GetAttr("other:outputname");
						if (!lOI.YP(outputName)) {
							this.columns.S(outputName, column);
						}
						if (lOI.OK(column.GetAttr("other:isaggregate"), false)) {
							base.C.SetAttr("aggregatexpaths#", repeatElement + column.GetAttr("other:relativexpath"));
							base.C.SetAttr("aggregatenames#", column.GetAttr("other:outputname"));
						}
					}
					// Only these six contact URL types send properties one by one. Companies
					// instead sends includeProperties=true, and other types add nothing here.
					if (urlType == lFw.vc.Contacts || urlType == lFw.vc.RecentContacts || urlType == lFw.vc.RecentlyUpdatedContacts || urlType == lFw.vc.RecentlyCreatedContacts || urlType == lFw.vc.RecentContactsInList || urlType == lFw.vc.ContactsInList) {
						string selectList = query.GetAttr("HubSpotSelect");
						int selectLength = selectList.Length;
						string[] properties = lOI.OU(selectList, ",");
						// The URL length is estimated at 10 characters per property plus the raw
						// select list. Example: 200 properties in a 5000-character list give 2000
						// + 5000 = 7000, which is under 7500 with no more than 250 properties, so
						// each is sent as its own property parameter.
						int urlLength = (10 * properties.Length) + selectLength;
						string selectColumns = query.GetAttr("SelectColumns");
						// An explicit column list always sends its properties. A star select drops
						// them only when the estimate reaches 7500 or there are more than 250
						// properties.
						if (!selectColumns.Equals("*") || (urlLength < 7500 && properties.Length <= 250)) {
							for (int i = 0; i < properties.Length; i++) {
								if (!lOI.YP(properties[i])) {
									base.C.SetAttr("paramnames#", "property");
									base.C.SetAttr("paramvalues#", properties[i]);
								}
							}
						}
					}
					else if (urlType == lFw.vc.Companies) {
						base.C.SetAttr("paramnames#", "includeProperties");
						base.C.SetAttr("paramvalues#", "true");
					}
					// ExtraUrlParameters is split on commas into pairs, and each pair adds one
					// name and one value parameter.
					if (!lOI.YP(base.Q.Gm("ExtraUrlParameters"))) {
						extraValues.S("ExtraUrlParameters", base.Q.Gm("ExtraUrlParameters"));
						string[] pairs = lOI.OB(base.Q.Gm("ExtraUrlParameters"), ',');
						foreach (string pair in pairs) {
							// IndexOf finds the first '='. A pair with no '=', or with '=' in the
							// first or last position, is rejected: "ab", "=b" and "a=" all fail
							// with the luI error.
							int index = pair.IndexOf('=');
							if (index == -1 || index == pair.Length - 1 || index == 0) {
								throw new luI("HubSpotException", "The input for ExtraUrlParameters is incorrect. The input '" + pair + "' is not a valid name=value pair.");
							}
							string name = lgj.Y(pair, 0, index);
							string value = lgj.Y(pair, index + 1, pair.Length);
							base.C.SetAttr("paramnames#", lOI.Ya(name));
							base.C.SetAttr("paramvalues#", lOI.Ya(value));
						}
					}
					// The offset parameter name depends on the URL type. The query's plain offset
					// attribute replaces HubSpotOffset only when that name is exactly "offset".
					string offsetName = lFw.g(urlType);
					string offset = query.GetAttr("HubSpotOffset");
					if (!lOI.YP(query.GetAttr("offset")) && offsetName.Equals("offset")) {
						offset = query.GetAttr("offset");
					}
					// rows@next takes precedence over both offsets above. Example: "250|1234"
					// gives next[0] = 250 for rowCount, so limit checks continue from earlier
					// pages, and next[1] = 1234 for the offset.
					if (!lOI.YP(context.Gm("rows@next"))) {
						string[] next = lOI.OU(context.Gm("rows@next"), "|");
						rowCount = lOI.Yv(next[0]);
						offset = next[1];
					}
					if (!lOI.YP(offset) && !lOI.YP(offsetName)) {
						base.C.SetAttr("paramnames#", offsetName);
						base.C.SetAttr("paramvalues#", offset ?? "");
					}
					if (!lOI.YP(query.GetAttr("limit"))) {
						limit = lOI.Yv(query.GetAttr("limit"));
					}
					// Deals with a positive limit use the limit itself as the page size. A
					// negative page size sends no page parameter at all.
					pageSize = lFw.b(urlType);
					if (urlType == lFw.vc.Deals && limit > 0) {
						pageSize = limit;
					}
					if (pageSize >= 0) {
						base.C.SetAttr("paramnames#", lFw.w(urlType));
						int count = pageSize;
						// Count examples: limit 25 with page size 100 sends 25; no limit with page
						// size 0 sends 100; limit 500 with page size 100 sends 100, and rows@next
						// carries the remaining pages.
						if (limit > 0 && limit < pageSize) {
							count = limit;
						}
						else if (pageSize == 0) {
							count = 100;
						}
						else {
							count = pageSize;
						}
						base.C.SetAttr("paramvalues#", "" + count);
					}
					// The endpoint input for list, company, email or search types is saved here so
					// HO can repeat it on every output row.
					if (urlType.Equals(lFw.vc.ContactsInList)) {
						inputValues.S("listid", context.Gm("listid"));
					}
					else if (urlType.Equals(lFw.vc.CompanyContacts)) {
						inputValues.S("associatedcompanyid", context.Gm("associatedcompanyid"));
					}
					else if (urlType.Equals(lFw.vc.ContactByEmail)) {
						inputValues.S("email", context.Gm("email"));
					}
					else if (urlType.Equals(lFw.vc.ContactSearch)) {
						inputValues.S("searchterms", context.Gm("searchterms"));
					}
					base.C.SetAttr("url", filterUrl);
					base.C.SetAttr("repeatelement", repeatElement);
					// base.C must hold every parameter before this call. This object goes along
					// with it, and its HO holds the per-row logic that relies on the state set
					// above.
					context.qj(new lDl(), base.C, this);
				}
			}
			else {
				// In the stored-procedure branch only ContactStatistics is recognised as a table
				// name; any other name ends in the lOF error below.
				string tableName = context.Gm("tablename");
				if (lOI.YP(tableName)) {
					throw new lOF("There is a problem with the stored procedure. Expected a table name to be specified but instead found none for stored procedure [" + query.GetAttr("query") + "].");
				}
				string repeatElement = "";
				string url = "";
				lFw.vc urlType = lFw.vc.None;
				if (lgj.w(tableName, "ContactStatistics")) {
					urlType = lFw.vc.ContactStatistics;
					url = lFw.x(urlType);
				}
				if (urlType != lFw.vc.None) {
					repeatElement = lFw.Y(urlType);
					base.C.SetAttr("url", url);
					base.C.SetAttr("repeatelement", repeatElement);
					// This request runs through context.Ny, and only the first result row is used.
					// Its two fields make up one output row, and nothing is output when there are
					// no results.
					lCI[] results = context.Ny(new lDl(), base.C);
					if (urlType == lFw.vc.ContactStatistics && results.Length > 0) {
						lCI statistics = results[0];
						base.Q.NH("lastnewcontactat", E(statistics.GetAttr("lastnewcontactat")));
						base.Q.NH("contacts", statistics.GetAttr("contacts"));
						base.Q.GX();
					}
				} else {
					throw new lOF("Unable to execute the stored procedure " + query.GetAttr("query") + ". There is a problem with the defined table name.");
				}
			}
		}

        public string Oq()
        {
            // The rsb:info text declares wildcard inputs and outputs, because both depend on the
            // table being queried.
            lgv info = new lgv();
            info.Xl("<rsb:info                     desc='Executes a request against Hubspot.'>");
            info.Xl("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            info.Xl("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            info.Xl("</rsb:info>");
            return info.ToString();
        }

		public void HO(lCI row)
		{
			// Every stored column produces an output value, even a blank one. Non-blank date and
			// datetime values go through E first.
			lgl enumerator = columns.Gm();
			while (enumerator.GC())
			{
				string key = (string)enumerator.Gj();
				lCI column = columns.Y(key);
				string value = row.GetAttr(key, 0);
				if (!lOI.YP(value)) {
					string dataType = column.GetAttr("DataType");
					// DataType is preferred; SystemDataType is read only when DataType is null.
					if (dataType == null) {
						dataType = column.GetAttr("SystemDataType");
					}
					if (dataType.Equals("datetime") || dataType.Equals("date")) {
						value = E(value);
					}
				}
				base.Q.NH(column.GetAttr("columnname"), value);
			}
			enumerator = inputValues.Gm();
			while (enumerator.GC()) {
				string key = (string)enumerator.Gj();
				base.Q.NH(key, inputValues.Y(key));
			}
			rowCount++;
			// Either the has-more or the hasMore attribute can signal another page; lDl already
			// maps both JSON fields to has-more.
			bool hasMore = !lOI.YP(row.GetAttr("has-more")) && lOI.OK(row.GetAttr("has-more"), false);
			if (!hasMore) {
				hasMore = (!lOI.YP(row.GetAttr("hasMore")) && lOI.OK(row.GetAttr("hasMore"), false));
			}
			// While more pages exist and the limit is not reached, rows@next records rowCount and
			// the first offset present, checked in the order vid-offset, offset, time-offset.
			// Example: rowCount 100 with vid-offset 5678 gives "100|5678".
			if (hasMore && (rowCount < limit || limit <= 0)) {
				if (!lOI.YP(row.GetAttr("vid-offset"))) {
					base.Q.NH("rows@next", rowCount + "|" + row.GetAttr("vid-offset"));
				}
				else if (!lOI.YP(row.GetAttr("offset"))) {
					base.Q.NH("rows@next", rowCount + "|" + row.GetAttr("offset"));
				}
				else if (!lOI.YP(row.GetAttr("time-offset"))) {
					base.Q.NH("rows@next", rowCount + "|" + row.GetAttr("time-offset"));
				}
			}
			else {
				// Without a has-more flag, total_count drives paging. Example: total 500, rowCount
				// 100, offset 0 and pageSize 100 give "100|100". Nothing is written once rowCount
				// reaches total_count or the limit.
				if (!lOI.YP(row.GetAttr("total_count"))) {
					int totalCount = lOI.x(row.GetAttr("total_count"), 0);
					if (totalCount > rowCount && (limit <= 0 || limit > rowCount)) {
						base.Q.NH("rows@next", rowCount + "|" + (lOI.x(row.GetAttr("offset"), 0) + pageSize));
					}
				}
			}
			// Extra values are added after paging so every row, not just the last one, carries
			// them.
			lgl extraEnumerator = extraValues.Gm();
			while (extraEnumerator.GC()) {
				string key = (string)extraEnumerator.Gj();
				base.Q.NH(key, extraValues.Y(key));
			}
			// base.Q.GX runs only while rowCount is at most limit or no limit is set. With limit
			// 10, an eleventh row still increments rowCount but never reaches the call.
			if (rowCount <= limit || limit <= 0) {
				base.Q.GX();
			}
		}
	}

	/// <summary>
	/// Connection test: sends a GET to the service named in TestConnectionService, defaulting to
	/// contacts, with contacts and events asking for a single record, and ignores the reply.
	/// </summary>
	internal class lFZ : lFh, wI
	{
		public void Ht(luF context)
		{
			Y(context);
			lre service = (lre)context.Ge("language.service");
			lCI connection = service.GG("_connection");
			string url = "";
			string serviceName = "contacts";
			if (!lOI.YP(connection.GetAttr("testConnectionService"))) {
				// The name is lower-cased, so Contacts and CONTACTS both choose the contacts
				// endpoint.
				serviceName = connection.GetAttr("TestConnectionService").ToLower();
			}
			
			if (serviceName.Equals("contacts")) {
				url = lFw.x(lFw.vc.Contacts) + "?";
				base.C.SetAttr("repeateelement", lFw.Y(lFw.vc.Contacts));
				base.C.SetAttr("paramnames#", "count");
				base.C.SetAttr("paramvalues#", "1");
			} else if (serviceName.Equals("events")) {
				url = lFw.x(lFw.vc.Events) + "?";
				base.C.SetAttr("repeateelement", lFw.Y(lFw.vc.Events));
				base.C.SetAttr("paramnames#", "limit");
				base.C.SetAttr("paramvalues#", "1");
			} else if (serviceName.Equals("settings")) {
				url = lFw.x(lFw.vc.Settings) + "?";
				base.C.SetAttr("repeateelement", lFw.Y(lFw.vc.Settings));
			}
			// Only contacts, events and settings set url; any other service name raises the lDu
			// error before a request is made.
			if (lOI.YP(url)) {
				throw lDu.S("TestConnection", "The service specified in the Test Connection Service property is not supported. You can select Contacts, Events, Prospects, or Settings.", new object[0]);
			}
			// Unlike the query classes, no error is raised here without a token; whether that is
			// fatal is left to lDl's requireaccesstoken check.
			if (!lOI.YP(connection.GetAttr("OAuthAccessToken"))) {
				base.C.SetAttr("paramnames#", "access_token");
				base.C.SetAttr("paramvalues#", connection.GetAttr("OAuthAccessToken"));
			}
			base.C.SetAttr("requesttype", "GET");
			base.C.SetAttr("url", url);
			base.C.SetAttr("repeatelement", "GET");
			// The results are not used, so only an exception from lDl signals a failed test.
			context.Ny(new lDl(), base.C);
		}

        public string Oq()
        {
            // Same wildcard description as the read operation.
            lgv info = new lgv();
            info.Xl("<rsb:info                     desc='Executes a request against Hubspot.'>");
            info.Xl("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            info.Xl("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            info.Xl("</rsb:info>");
            return info.ToString();
        }
	}

	/// <summary>
	/// Applies an insert or update to one table. It picks the endpoint, request type and JSON body
	/// by table name, sends the request through lDl with itself passed to context.qj, and outputs
	/// the mapped columns of the reply.
	/// </summary>
	internal class lDY : lFh, wI, FY
	{
		/// <summary>
		/// Column metadata keyed by output name, read back in HO.
		/// </summary>
		private lgu columns = new lgu();

		public void Ht(luF context)
		{
			Y(context);
			lre service = (lre)context.Ge("language.service");
			lCI query = service.GG("_query");
			lCI connection = service.GG("_connection");
			// Same token rule as the read path: without a token no request is built.
			if (!lOI.YP(connection.GetAttr("OAuthAccessToken"))) {
				base.C.SetAttr("paramnames#", "access_token");
				base.C.SetAttr("paramvalues#", connection.GetAttr("OAuthAccessToken"));
			}
			else {
				throw new lOF("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot.");
			}
			string table = query.GetAttr("table");
			string url = "";
			lFw.vc urlType = lFw.vc.None;
			string postData = "";
			// POST is the default. Companies, Deals, CompanyProperties, CompanyPropertyGroups,
			// DealProperties, DealPropertyGroups and Settings switch to PUT.
			string requestType = "POST";
			// Each table appends its record key (vid, companyid, dealid, listid, name or guid) to
			// its base URL after lOI.Ya, and Contacts also adds /profile. Contacts, Companies and
			// Deals build the body with S and a pair of field names; the other tables use c.
			if (lgj.w(table, "Contacts")) {
				urlType = lFw.vc.UpdateContacts;
				url = lFw.x(urlType) + "/" + lOI.Ya(context.Gm("vid")) + "/profile";
				postData = S(table, "property", "value");
			}
			else if (lgj.w(table, "Companies")) {
				urlType = lFw.vc.UpdateCompanies;
				url = lFw.x(urlType) + "/" + lOI.Ya(context.Gm("companyid"));
				postData = S(table, "name", "value");
				requestType = "PUT";
			}
			else if (lgj.w(table, "Deals")) {
				urlType = lFw.vc.UpdateDeals;
				url = lFw.x(urlType) + "/" + lOI.Ya(context.Gm("dealid"));
				postData = S(table, "name", "value");
				requestType = "PUT";
			}
			else if (lgj.w(table, "ContactLists")) {
				urlType = lFw.vc.UpdateContactLists;
				url = lFw.x(urlType) + "/" + lOI.Ya(context.Gm("listid"));
				postData = c(table);
			}
			else if (lgj.w(table, "CompanyProperties")) {
				urlType = lFw.vc.UpdateCompanyProperties;
				url = lFw.x(urlType) + "/" + lOI.Ya(context.Gm("name"));
				postData = c(table);
				requestType = "PUT";
			}
			else if (lgj.w(table, "CompanyPropertyGroups")) {
				urlType = lFw.vc.UpdateCompanyPropertyGroups;
				url = lFw.x(urlType) + "/" + lOI.Ya(context.Gm("name"));
				postData = c(table);
				requestType = "PUT";
			}
			else if (lgj.w(table, "ContactProperties")) {
				urlType = lFw.vc.UpdateContactProperties;
				url = lFw.x(urlType) + "/" + lOI.Ya(context.Gm("name"));
				postData = c(table);
			}
			else if (lgj.w(table, "ContactPropertyGroups")) {
				urlType = lFw.vc.UpdateContactPropertyGroups;
				url = lFw.x(urlType) + "/" + lOI.Ya(context.Gm("name"));
				postData = c(table);
			}
			else if (lgj.w(table, "DealProperties")) {
				urlType = lFw.vc.UpdateDealProperties;
				url = lFw.x(urlType) + "/" + lOI.Ya(context.Gm("name"));
				postData = c(table);
				requestType = "PUT";
			}
			else if (lgj.w(table, "DealPropertyGroups")) {
				urlType = lFw.vc.UpdateDealPropertyGroups;
				url = lFw.x(urlType) + "/" + lOI.Ya(context.Gm("name"));
				postData = c(table);
				requestType = "PUT";
			}
			else if (lgj.w(table, "Forms")) {
				urlType = lFw.vc.UpdateForms;
				url = lFw.x(urlType) + "/" + lOI.Ya(context.Gm("guid"));
				postData = c(table);
			}
			// Settings is tested by a separate if, outside the chain above, and requires a name
			// while value is optional. The URL ends in '&', so lDl appends the access token
			// directly without adding a separator.
			if (lgj.w(table, "Settings")) {
				urlType = lFw.vc.UpdateSettings;
				if (lOI.YP(context.Gm("name"))) {
					throw new lOF("A Name must be specified in order to insert a new Setting.");
				}
				url = lFw.x(urlType) + "?name=" + context.Gm("name") + "&";
				string value = context.Gm("value");
				if (!lOI.YP(value)) {
					url = url + "value=" + lOI.Ya(value) + "&";
				}
				requestType = "PUT";
			}
			else if (lgj.w(table, "ContactsInList")) {
				// ContactsInList is rejected outright; updates to those contacts must go through
				// the Contacts table.
				throw new lOF("Contacts may not be updated from the ContactsInList table. Please use the Contacts table to update contacts.");
			}
			string repeatElement = lFw.Y(urlType);
			lCI columnQuery = context.GG();
			columnQuery.SetAttr("query:table", table);
			columnQuery.SetAttr("sysresults", "TRUE");
			columnQuery.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
			// Unlike the read path, every listed column is stored, including one with no output
			// name.
			foreach (lCI column in context.Ny(new jY(), columnQuery)) {
				columns.S(column.GetAttr("other:outputname"), column);
				if (lOI.OK(column.GetAttr("other:isaggregate"), false)) {
					base.C.SetAttr("aggregatexpaths#", repeatElement + column.GetAttr("other:relativexpath"));
					base.C.SetAttr("aggregatenames#", column.GetAttr("other:outputname"));
				}
			}
			// These are the attributes lDl reads for the request; contenttype is not set here.
			base.C.SetAttr("postdata", postData);
			base.C.SetAttr("url", url);
			base.C.SetAttr("requesttype", requestType);
			base.C.SetAttr("repeatelement", repeatElement);
			context.qj(new lDl(), base.C, this);
		}

        public string Oq()
        {
            // Same wildcard description as the read operation.
            lgv info = new lgv();
            info.Xl("<rsb:info                     desc='Executes a request against Hubspot.'>");
            info.Xl("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            info.Xl("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            info.Xl("</rsb:info>");
            return info.ToString();
        }

		public void HO(lCI row)
		{
			// Output attributes are cleared first so values from a previous row do not carry into
			// this one.
			Q.GO().ClearAttrs("*");
			lgl enumerator = columns.L();
			while (enumerator.GC())
			{
				string key = (string)enumerator.Gj();
				lCI column = (lCI)columns.S(key);
				string value = row.GetAttr(key);
				if (!lOI.YP(row.GetAttr(key))) {
						// Only a systemdatatype of exactly "datetime" goes through E; date columns
						// pass unchanged, unlike in the read path.
						string dataType = column.GetAttr("systemdatatype");
						if (dataType.Equals("datetime")) {
							value = E(row.GetAttr(key));
						}
				}
				Q.NH(column.GetAttr("columnname"), value);
			}
			Q.GX();
		}
	}

	/// <summary>
	/// Executes one HTTP request described by context attributes and parses its JSON reply. E
	/// reuses the same parsing, with this object attached, to pull a message out of an error body.
	/// </summary>
	internal class lDl : wI, vN
	{
		/// <summary>
		/// Set once a client call returns without an exception; Hf uses it to tell result parsing
		/// apart from error parsing.
		/// </summary>
		private bool succeeded = false;

		/// <summary>
		/// Filled by Hf from a message attribute while an error body is being parsed; E returns it.
		/// </summary>
		private string errorMessage = "";

		/// <summary>
		/// Reader for the current parse, replaced on each E call and on each successful request.
		/// </summary>
		private lDI reader = null;

		public string E(luF context, string content)
		{
			// The content is parsed with this object attached through k. A parse exception is
			// caught, and the return value is whatever errorMessage holds afterward.
			try {
				reader = new lDI(context);
				reader.k(this);
				reader.S(content, new lgu(), "/json", true);
			}
			catch (Exception) {
			}
			return errorMessage;
		}

		public void Ht(luF context)
		{
			lDF client = new lDF(context.GN());
			string url = context.Gm("url");
			bool requireToken = lOI.OK(context.Gm("requireaccesstoken"), true);
			// Names and values are paired by index, so unequal counts are rejected before any URL
			// is built.
			if (context.GA("paramnames") != context.GA("paramvalues")) {
				throw lDu.S("ExecuteRequest", "The number of input parameter names must match the number of parameter values.", new object[0]);
			}
			// hasToken starts from the requiresauthentication input, which defaults to true, and
			// is also set when an access_token parameter appears. requireaccesstoken, which also
			// defaults to true, decides whether missing it throws.
			bool hasToken = !lOI.OK(context.Gm("requiresauthentication"), true);
			int index = 0;
			while (index < context.GA("paramnames")) {
				// '?' goes before the first parameter only when the URL has none. Each later
				// parameter gets '&' unless the URL already ends with one, so a base ending in '?'
				// or '&' gets no doubled separator.
				if (url.IndexOf("?") == -1 && index == 0) {
					url += "?";
				}
				else if (index != 0 && !url.EndsWith("&")) {
					url += "&";
				}
				if (context.NO("paramnames", index).Equals("access_token")) {
					hasToken = true;
				}
				url = url + lOI.Ya(context.NO("paramnames", index)) + "=" + lOI.Ya(context.NO("paramvalues", index));
				index++;
			}
			if (requireToken && !hasToken) {
				throw new lOF("Unable to request data from HubSpot. Please make sure the OAuth Access Token is specified.");
			}
			string requestType = context.Gm("requesttype");
			string response = "";
			try {
				// Only GET, POST, PUT and DELETE map to a client call. POST and PUT both set the
				// content type and body before sending.
				if (requestType.Equals("GET")) {
					response = client.E(url);
				}
				else if (requestType.Equals("POST")) {
					client.J(context.Gm("contenttype"));
					client.M(context.Gm("postdata"));
					response = client.g(url);
				}
				else if (requestType.Equals("PUT")) {
					client.J(context.Gm("contenttype"));
					client.M(context.Gm("postdata"));
					client.a(url);
					response = client.r();
				}
				else if (requestType.Equals("DELETE")) {
					response = client.x(url);
				}
				this.succeeded = true;
			}
			catch (System.Exception ex) {
				// The error body from client.a() is parsed with E. A message found there becomes
				// the lOF text; otherwise the exception itself supplies the text through lOI.KQ.
				this.errorMessage = this.E(context, client.a());
				if (!lOI.YP(this.errorMessage)) {
					throw new lOF(this.errorMessage);
				}
				throw new lOF(lOI.KQ(ex));
			}
			if (this.succeeded) {
				// Paging fields at the top of the reply are mapped to the names lFI.HO reads; both
				// has-more and hasMore map to has-more.
				lgu mappings = new lgu();
				mappings.S("/json/total_count", "total_count");
				mappings.S("/json/offset", "offset");
				mappings.S("/json/total", "total");
				mappings.S("/json/has-more", "has-more");
				mappings.S("/json/hasMore", "has-more");
				mappings.S("/json/vid-offset", "vid-offset");
				mappings.S("/json/time-offset", "time-offset");
				lgu aggregates = new lgu();
				int aggregateIndex = 0;
				// Aggregate xpaths and names are paired by index, in the order lFI and lDY add
				// them.
				while (aggregateIndex < context.GA("aggregatexpaths")) {
					aggregates.S(context.NO("aggregatexpaths", aggregateIndex), context.NO("aggregatenames", aggregateIndex));
					aggregateIndex++;
				}
				this.reader = new lDI(context);
				this.reader.k(this);
				this.reader.E(aggregates);
				if (!lOI.YP(context.Gm("aggregateformat"))) {
					this.reader.I(context.Gm("aggregateformat"));
				}
				this.reader.Q(lDI.v);
				this.reader.S(response, mappings, context.Gm("repeatelement"), true);
			}
		}

        public string Oq()
        {
            // The rsb:info text lists the inputs Ht reads, with paramnames#, paramvalues#,
            // aggregatexpaths# and aggregatenames# as indexed lists, along with timeout, proxy,
            // firewall and log inputs.
            lgv info = new lgv();
            info.Xl("<rsb:info                            desc='Executes a request against a given HubSpot url and returns the results.'>");
            info.Xl("<input name='requiresauthentication' desc='A boolean stating if the request requires authentication.' default='true' />");
            info.Xl("<input name='url'                    desc='The url to execute against.' />");
            info.Xl("<input name='requesttype'            desc='The type of request to perform.' values='GET,PUT,POST,DELETE' default='GET' />");
            info.Xl("<input name='postdata'               desc='Any postdata to submit to HubSpot. This should be JSON formatted.' />");
            info.Xl("<input name='contenttype'            desc='The content type of the post data.' default='application/json' />");
            info.Xl("<input name='repeatelement'          desc='An xpath at which the elements to be pushed are located.' required='true' />");
            info.Xl("<input name='paramnames#'            desc='Input parameter names to include in the request url.' />");
            info.Xl("<input name='paramvalues#'           desc='Input parameter values to include in the request url.' />");
            info.Xl("<input name='aggregatexpaths#'       desc='A list of xpaths to aggregates that should be pushed.' />");
            info.Xl("<input name='aggregatenames#'        desc='A list of names for aggregates to push.' />");
            info.Xl("<input name='aggregateformat'        desc='The format for aggregate columns.' default='json' />");
            info.Xl("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            info.Xl("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            info.Xl("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            info.Xl("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            info.Xl("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
            info.Xl("");
            info.Xl("<output name='hubspot:*'            desc='Output will be dependent upon the request.' />");
            info.Xl("</rsb:info>");
            return info.ToString();
        }

		public void Hf(luF context)
		{
			// After a successful request each call to Hf reaches context.GX. While an error body
			// is parsed nothing is output, and only a message attribute is kept; a later message
			// overwrites an earlier one.
			if (succeeded) {
				context.GX();
			}
			else if (!lOI.YP(context.GO().GetAttr("message"))) {
				errorMessage = context.GO().GetAttr("message");
			}
		}
	}

	/// <summary>
	/// OAuth 2.0 sign-in: collects the client id, portal id, scope and callback URL, runs the flow
	/// through lDg.Y, and outputs the expiry, access token and refresh token.
	/// </summary>
	internal class lDb : wI
	{
		public string Oq()
		{
			// portalid is the only input marked required, and the three outputs listed match the
			// NH calls in Ht.
			lgv info = new lgv();
			info.Xl("<rsb:info desc='Authenticate to HubSpot. Gets the OAuth Token given the oauth client id and oauth client secret.'>");
			info.Xl("<input name='oauth_client_id' desc='The consumer key for your Intuit Partner Platform app.'/>");
			info.Xl("<input name='oauth_client_secret' desc='The consumer secret key for your Intuit Partner Platform app.'/>");
			info.Xl("<input name='portalid' desc='The HubSpot PortalId you are authenticating to.' required='true'/>");
			info.Xl("<input name='scope' desc='The scope or permissions you are requesting.'/>");
			info.Xl("<input name='callbackurl' desc='The oauth callback url.' default='http://localhost'/>");
			info.Xl("<output name='expiresin' desc='When the token will expire.'/>");
			info.Xl("<output name='oauthaccesstoken' desc='The access token.'/>");
			info.Xl("<output name='oauthrefreshtoken' desc='The refresh token.'/>");
			info.Xl("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			info.Xl("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			info.Xl("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.Xl("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
			info.Xl("</rsb:info>");
			return info.ToString();
		}

		public void Ht(luF context)
		{
			lDO oauth = new lDO();
			oauth.F("2.0");
			oauth.E("implicit");
			oauth.I(context.Gm("oauth_client_id"));
			// portalId and scope are gathered into one lgu and handed to oauth.o together.
			lgu parameters = new lgu();
			parameters.S("portalId", context.Gm("portalid"));
			parameters.S("scope", context.Gm("scope"));
			oauth.o(parameters);
			oauth.a("https://app.hubspot.com/auth/authenticate/");
			oauth.b("HubSpot Authorization Successful!");
			oauth.L("HubSpot Authorization Failed!");
			// The callback URL falls back to the same default that the info text lists.
			if (!lOI.YP(context.Gm("callbackurl"))) {
				oauth.r(context.Gm("callbackurl"));
			}
			else {
				oauth.r("http://localhost");
			}
			lDg.Y(oauth, context, true, 1);
			// All three results are set before context.GX, with the expiry converted to a string
			// by concatenation.
			context.NH("expiresin", "" + oauth.bt());
			context.NH("oauthaccesstoken", oauth.J());
			context.NH("oauthrefreshtoken", oauth.bf());
			context.GX();
		}
	}
}
