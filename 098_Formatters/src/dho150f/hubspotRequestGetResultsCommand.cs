/*
 * Builds and runs HubSpot HTTP requests for select queries, a ContactStatistics stored procedure,
 * updates, connection tests and an OAuth sign-in. HubSpotGetResultsCommand and
 * HubSpotUpdateCommand read the _query and _connection objects from the language.service. They put
 * paramnames#/paramvalues# pairs, url, repeatelement and aggregate entries on this.W and hand
 * these to HubSpotExecuteRequestCommand, passing themselves as well; their mh methods take one row
 * vLq at a time and write output columns. HubSpotExecuteRequestCommand builds the query string,
 * sends the request with the chosen verb, parses the response with paging paths and turns error
 * responses into exceptions. Paging state passes between calls through a rows@next value of the
 * form rowCount|offset, which a later call reads back.
 */
namespace dho150f
{
    /// <summary>
    /// The fields declared further down carry column metadata, extra outputs and paging counters
    /// from me into mh, so mh relies on me having run first on the same instance.
    /// </summary>
    internal class HubSpotGetResultsCommand : vKh, cv, Tc {
        public void me(vIm input) {
			this.Q(input);
			vRj service = ((vRj) input.SC("language.service"));
			vLq query = service.SS("_query");
			vLq connection = service.SS("_connection");
			// Selects and stored procedures both need the connection's OAuthAccessToken. It is
			// added as the first URL parameter, so HubSpotExecuteRequestCommand sees access_token
			// in its parameter loop and does not reject the request.
			if(vmq.PG(connection.GetAttr("OAuthAccessToken"))) {
				throw new vmm("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot.");
			}
			else {
				this.W.SetAttr("paramnames#", "access_token");
				this.W.SetAttr("paramvalues#", connection.GetAttr("OAuthAccessToken"));
			}
			// Only the exact string "true" takes the select path. Any other value, including one
			// with different casing, is handled as a stored procedure call.
			string isSelect = query.GetAttr("HubSpotIsSelect");
			if(isSelect.Equals("true")) {
				string table = query.GetAttr("table");
				string url = query.GetAttr("HubSpotFilter");
				vKu.rO urlType = vKu.U(query.GetAttr("UrlType"));
				// When vKu.U gives NONE for the UrlType attribute, the select path ends without
				// sending any request.
				if(urlType != vKu.rO.NONE) {
					string repeatElement = vKu.Q(urlType);
					// The column query carries the table, sysresults and connectionobject
					// attributes. Each returned entry supplies other:outputname, other:isaggregate
					// and other:relativexpath for the mapping below.
					vLq columnQuery = input.SS();
					columnQuery.SetAttr("query:table", table);
					columnQuery.SetAttr("sysresults", "TRUE");
					columnQuery.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
					vLq[] columnInfo = input.NY(new ch(), columnQuery);
					int index;
					for(index = 0; index < columnInfo.Length; index = index + 1) {
						string outputName = columnInfo[index].GetAttr("other:outputname");
						// Columns without an output name are left out of columnsByName, so mh
						// never emits them.
						if(!(vmq.PG(outputName))) {
							this.columnsByName.X(outputName, columnInfo[index]);
						}
						if(vmq.gI(columnInfo[index].GetAttr("other:isaggregate"), false)) {
							// An aggregate path is the repeat element followed by the column's
							// relative path. HubSpotExecuteRequestCommand pairs each path with the
							// aggregate name at the same index.
							this.W.SetAttr("aggregatexpaths#", repeatElement + columnInfo[index].GetAttr("other:relativexpath"));
							this.W.SetAttr("aggregatenames#", columnInfo[index].GetAttr("other:outputname"));
						}
					}
					if(urlType == vKu.rO.CONTACTS || urlType == vKu.rO.COMPANIES || urlType == vKu.rO.RECENT_COMPANIES || urlType == vKu.rO.RECENT_CONTACTS || urlType == vKu.rO.RECENTLY_CREATED_CONTACTS || urlType == vKu.rO.CONTACTS_IN_LIST) {
						string selectList = query.GetAttr("HubSpotSelect");
						int selectLength = selectList.Length;
						string[] properties = vmq.gM(selectList, ",");
						// The estimate allows ten characters of overhead per property on top of
						// the raw list. For example, 40 properties in a 400-character list give
						// 10*40+400 = 800.
						int estimatedLength = ((10 * properties.Length) + selectLength);
						string selectColumns = query.GetAttr("SelectColumns");
						// With SelectColumns "*", properties are sent only when the estimate is
						// under 7500 and there are at most 250 of them; otherwise none are sent.
						// With an explicit column list they are always sent, each as its own
						// property parameter, and empty entries are skipped.
						if(((selectColumns.Equals("*") && estimatedLength < 7500) && properties.Length <= 250) || !(selectColumns.Equals("*"))) {
							for(index = 0; index < properties.Length; index = index + 1) {
								if(!(vmq.PG(properties[index]))) {
									this.W.SetAttr("paramnames#", "property");
									this.W.SetAttr("paramvalues#", properties[index]);
								}
							}
						}
					}
					else if(urlType == vKu.rO.RECENT_DEALS) {
						this.W.SetAttr("paramnames#", "includeProperties");
						this.W.SetAttr("paramvalues#", "true");
					}
					// The raw ExtraUrlParameters value is kept in extraUrlParameters so that mh
					// repeats it on every output row.
					if(!(vmq.PG(bzv.Sq("ExtraUrlParameters")))) {
						this.extraUrlParameters.X("ExtraUrlParameters", bzv.Sq("ExtraUrlParameters"));
						string[] pairs = vmq.gH(bzv.Sq("ExtraUrlParameters"), ',');
						int pairIndex;
						for(pairIndex = 0; pairIndex < pairs.Length; pairIndex = pairIndex + 1) {
							string pair = pairs[pairIndex];
							int separator = pair.IndexOf('=');
							// A pair needs an '=' that is neither its first nor its last
							// character, so "a=", "=1" and "a" all throw. IndexOf finds the first
							// '=', so in "a=b=c" the separator is at index 1 and the later '='
							// stays on the value side.
							if(separator == -1 || separator == (pair.Length - 1) || separator == 0) {
								throw new vIq("HubSpotException", ("The input for ExtraUrlParameters is incorrect. The input \'" + pair) + "\' is not a valid name=value pair.");
							}
							else {
								string paramName = vuW.Q(pair, 0, separator);
								string paramValue = vuW.Q(pair, (separator + 1), pair.Length);
								this.W.SetAttr("paramnames#", vmq.PW(paramName));
								this.W.SetAttr("paramvalues#", vmq.PW(paramValue));
							}
						}
					}
					// The offset parameter name depends on the URL type. The query's own offset
					// attribute replaces HubSpotOffset only when that name is literally "offset".
					string offsetName = vKu.d(urlType);
					string offsetValue = query.GetAttr("HubSpotOffset");
					if((!vmq.PG(query.GetAttr("offset")) && offsetName.Equals("offset"))) {
						offsetValue = query.GetAttr("offset");
					}
					// rows@next, written by mh on an earlier page, takes priority. For example,
					// "100|500" restores rowCount to 100, so the row limit counts rows across all
					// pages, and sends 500 as the offset.
					if(!(vmq.PG(input.Sq("rows@next")))) {
						string[] nextParts = vmq.gM(input.Sq("rows@next"), "|");
						this.rowCount = vmq.PY(nextParts[0]);
						offsetValue = nextParts[1];
					}
					// The offset parameter is added only when both the name and the value pass the
					// vmq.PG check.
					if(!(vmq.PG(offsetValue)) && !(vmq.PG(offsetName))) {
						this.W.SetAttr("paramnames#", offsetName);
						this.W.SetAttr("paramvalues#", offsetValue == null ? "" : offsetValue);
					}
					if(!(vmq.PG(query.GetAttr("limit")))) {
						this.rowLimit = vmq.PY(query.GetAttr("limit"));
					}
					this.pageSize = vKu.H(urlType);
					// For DEALS, a positive limit replaces the type's page size.
					if(urlType == vKu.rO.DEALS && this.rowLimit > 0) {
						this.pageSize = this.rowLimit;
					}
					// A negative page size means no count parameter is sent. For example, pageSize
					// 250 with limit 50 sends 50. Pageize 0 with no limit sends 100. Pageize 250
					// with limit 0 or 300 sends 250.
					if(this.pageSize >= 0) {
						this.W.SetAttr("paramnames#", vKu.k(urlType));
						int count = this.pageSize;
						if((this.rowLimit > 0 && this.rowLimit < this.pageSize)) {
							count = this.rowLimit;
						}
						else if(this.pageSize == 0) {
							count = 100;
						}
						else {
							count = this.pageSize;
						}
						this.W.SetAttr("paramvalues#", "" + count);
					}
					// Some URL types echo one input value, such as listid or email, onto every
					// output row through extraOutputs.
					if(urlType == vKu.rO.CONTACTS_IN_LIST) {
						this.extraOutputs.X("listid", input.Sq("listid"));
					}
					else if(urlType == vKu.rO.COMPANY_CONTACTS) {
						this.extraOutputs.X("associatedcompanyid", input.Sq("associatedcompanyid"));
					}
					else if(urlType == vKu.rO.CONTACT_BY_EMAIL) {
						this.extraOutputs.X("email", input.Sq("email"));
					}
					else if(urlType == vKu.rO.CONTACT_SEARCH) {
						this.extraOutputs.X("searchterms", input.Sq("searchterms"));
					}
					this.W.SetAttr("url", url);
					this.W.SetAttr("repeatelement", repeatElement);
					// This instance is passed along with the request attributes, so the rows that
					// come back reach the mh method below.
					input.GK(new HubSpotExecuteRequestCommand(), this.W, this);
				}
			}
			else {
				// In the stored-procedure path, the input's tablename chooses the URL. Only
				// ContactStatistics is recognised, and any other name leaves the type at NONE and
				// throws.
				string tableName = input.Sq("tablename");
				if(vmq.PG(tableName)) {
					throw new vmm("There is a problem with the stored procedure. Expected a table name to be specified but instead found none for stored procedure [" + query.GetAttr("query") + "].");
				}
				string procedureRepeatElement = "";
				string procedureUrl = "";
				vKu.rO procedureUrlType = vKu.rO.NONE;
				if(vuW.k(tableName, "ContactStatistics")) {
					procedureUrlType = vKu.rO.CONTACT_STATISTICS;
					procedureUrl = vKu.X(procedureUrlType);
				}
				if(procedureUrlType == vKu.rO.NONE) {
					throw new vmm("Unable to execute the stored procedure " + query.GetAttr("query") + ". There is a problem with the defined table name.");
				}
				procedureRepeatElement = vKu.Q(procedureUrlType);
				this.W.SetAttr("url", procedureUrl);
				this.W.SetAttr("repeatelement", procedureRepeatElement);
				// Here the result rows are returned directly instead of going through mh. Only the
				// first row is read, and its lastnewcontactat passes through this.s before output.
				vLq[] results = input.NY(new HubSpotExecuteRequestCommand(), this.W);
				if(procedureUrlType == vKu.rO.CONTACT_STATISTICS && results.Length >= 1) {
					vLq statistics = results[0];
					bzv.Nm("lastnewcontactat", this.s(statistics.GetAttr("lastnewcontactat")));
					bzv.Nm("contacts", statistics.GetAttr("contacts"));
					bzv.SA();
				}
			}
		}

        /// <summary>
        /// Returns the description block that lists this command's generic inputs and outputs.
        /// </summary>
        public string hG() {
			vug info = new vug();
			info.Al("<rsb:info                     desc=\'Executes a request against Hubspot.\'>");
			info.Al("<input name=\'*\'               desc=\'Inputs may vary depending on the request being executed.\' />");
			info.Al("<output name=\'*\'              desc=\'Outputs may vary depending on the request being executed.\' />");
			info.Al("</rsb:info>");
			return info.ToString();
		}
		
        public HubSpotGetResultsCommand() {

        }

        /// <summary>
        /// Maps each column's output name to its column-info entry; mh iterates it to build output
        /// columns.
        /// </summary>
        private vXb<string,vLq> columnsByName = new vXb<string,vLq>();
        /// <summary>
        /// Input values echoed on every row for URL types such as CONTACTS_IN_LIST or
        /// CONTACT_SEARCH.
        /// </summary>
        private vXb<string,string> extraOutputs = new vXb<string,string>();
        /// <summary>
        /// Zero or less means no limit; every limit check treats 0 as unlimited.
        /// </summary>
        private int rowLimit = 0;
        /// <summary>
        /// Rows seen so far, including those from earlier pages restored from rows@next; mh
        /// increments it once per row.
        /// </summary>
        private int rowCount = 0;
        /// <summary>
        /// Set from vKu.H per URL type; 0 makes both the count parameter and the total_count paging
        /// step fall back to 100.
        /// </summary>
        private int pageSize = 0;
        private vXb<string,string> extraUrlParameters = new vXb<string,string>();

        /// <summary>
        /// Called once per result row. It maps columns, writes extra outputs and paging state, then
        /// calls bzv.SA() unless the row limit has been passed.
        /// </summary>
        public void mh(vLq row) {
			vXT keys = this.columnsByName.Sq();
			while(keys.Sx()) {
				string key = ((string) (keys.SK()));
				vLq column = this.columnsByName.d(key);
				string value = row.GetAttr(key, 0);
				// The column type comes from DataType, or from SystemDataType when DataType is
				// null. Non-empty date and datetime values go through this.s.
				if((!vmq.PG(value) && (column.GetAttr("DataType") == null ? column.GetAttr("SystemDataType") : column.GetAttr("DataType")).Equals("datetime")) || (!vmq.PG(value) && (column.GetAttr("DataType") == null ? column.GetAttr("SystemDataType") : column.GetAttr("DataType")).Equals("date"))) {
					value = this.s(value);
				}
				bzv.Nm(column.GetAttr("columnname"), value);
			}
			keys = this.extraOutputs.Sq();
			while(keys.Sx()) {
				string key = ((string) (keys.SK()));
				bzv.Nm(key, this.extraOutputs.d(key));
			}
			// The row counter is incremented before the paging checks, so rows@next records the
			// count including this row.
			this.rowCount = this.rowCount + 1;
			bool hasMore = false;
			// Both has-more and hasMore are read, because the two response fields can appear with
			// either spelling.
			if(!(vmq.PG(row.GetAttr("has-more"))) && vmq.gI(row.GetAttr("has-more"), false)) {
				hasMore = true;
			}
			if((!(vmq.PG(row.GetAttr("hasMore"))) && vmq.gI(row.GetAttr("hasMore"), false))) {
				hasMore = true;
			}
			// When more rows exist and the limit is not yet reached, the next offset comes from
			// vid-offset, offset or time-offset, first present wins. For example, row 37 with
			// vid-offset 900 writes "37|900".
			if((hasMore && (this.rowCount < this.rowLimit || this.rowLimit <= 0))) {
				if(!(vmq.PG(row.GetAttr("vid-offset")))) {
					bzv.Nm("rows@next", "" + this.rowCount + "|" + row.GetAttr("vid-offset"));
				}
				else if(!(vmq.PG(row.GetAttr("offset")))) {
					bzv.Nm("rows@next", "" + this.rowCount + "|" + row.GetAttr("offset"));
				}
				else if(!(vmq.PG(row.GetAttr("time-offset")))) {
					bzv.Nm("rows@next", "" + this.rowCount + "|" + row.GetAttr("time-offset"));
				}
			}
			else if(!(vmq.PG(row.GetAttr("total_count")))) {
				int totalCount = vmq.d(row.GetAttr("total_count"), 0);
				if((totalCount > this.rowCount && (this.rowLimit <= 0 || this.rowLimit > this.rowCount))) {
					bzv.Nm("rows@next", "" + this.rowCount + "|"
						+ (vmq.d(row.GetAttr("offset"), 0) + (this.pageSize == 0 ? 100 : this.pageSize)));
				}
			}
			vXT parameterKeys = this.extraUrlParameters.Sq();
			while(parameterKeys.Sx()) {
				string parameterKey = ((string) (parameterKeys.SK()));
				bzv.Nm(parameterKey, this.extraUrlParameters.d(parameterKey));
			}
			// With limit 10, rows 1 to 10 reach bzv.SA() and row 11 does not. Rows past a positive
			// limit are dropped, even though fields for them were already set.
			if(!((this.rowCount > this.rowLimit && this.rowLimit > 0))) {
				bzv.SA();
			}
		}
    }
    /// <summary>
    /// Sends one small GET request to a service chosen by the connection's test service setting, to
    /// confirm the connection works.
    /// </summary>
    internal class HubSpotTestConnectionCommand : vKh, cv {
        public void me(vIm input) {
			this.Q(input);
			vRj service = ((vRj) input.SC("language.service"));
			vLq connection = service.SS("_connection");
			string url = "";
			// contacts is the default. The chosen name is lower-cased before it is compared, and
			// only contacts, events and settings produce a URL.
			string testService = "contacts";
			if(!(vmq.PG(connection.GetAttr("testConnectionService")))) {
				testService = connection.GetAttr("TestConnectionService").ToLower();
			}
			if(testService.Equals("contacts")) {
				url = vKu.X(vKu.rO.CONTACTS) + "?";
				this.W.SetAttr("repeateelement", vKu.Q(vKu.rO.CONTACTS));
				this.W.SetAttr("paramnames#", "count");
				this.W.SetAttr("paramvalues#", "1");
			}
			else if(testService.Equals("events")) {
				url = vKu.X(vKu.rO.EVENTS) + "?";
				this.W.SetAttr("repeateelement", vKu.Q(vKu.rO.EVENTS));
				this.W.SetAttr("paramnames#", "limit");
				this.W.SetAttr("paramvalues#", "1");
			}
			else if(testService.Equals("settings")) {
				url = vKu.X(vKu.rO.SETTINGS) + "?";
				this.W.SetAttr("repeateelement", vKu.Q(vKu.rO.SETTINGS));
			}
			if(vmq.PG(url)) {
				throw vKD.n("TestConnection", "The service specified in the Test Connection Service property is not supported. You can select Contacts, Events, Prospects, or Settings.");
			}
			// Unlike the query commands, a missing token does not throw here. The check in
			// HubSpotExecuteRequestCommand then decides, because requireaccesstoken is not set.
			if(!(vmq.PG(connection.GetAttr("OAuthAccessToken")))) {
				this.W.SetAttr("paramnames#", "access_token");
				this.W.SetAttr("paramvalues#", connection.GetAttr("OAuthAccessToken"));
			}
			this.W.SetAttr("requesttype", "GET");
			this.W.SetAttr("url", url);
			this.W.SetAttr("repeatelement", "GET");
			input.NY(new HubSpotExecuteRequestCommand(), this.W);
		}

        public string hG() {
			vug info = new vug();
			info.Al("<rsb:info                     desc=\'Executes a request against Hubspot.\'>");
			info.Al("<input name=\'*\'               desc=\'Inputs may vary depending on the request being executed.\' />");
			info.Al("<output name=\'*\'              desc=\'Outputs may vary depending on the request being executed.\' />");
			info.Al("</rsb:info>");
			return info.ToString();
		}

        public HubSpotTestConnectionCommand() {

        }
    }
    /// <summary>
    /// Builds an update request for one table: the record id or name from the input is added to the
    /// type's base URL, and the request body is the postdata.
    /// </summary>
    internal class HubSpotUpdateCommand : vKh, cv, Tc {
        public void me(vIm input) {
			this.Q(input);
			vRj service = ((vRj) input.SC("language.service"));
			vLq query = service.SS("_query");
			vLq connection = service.SS("_connection");
			// As in the select path, the access token must be the first URL parameter.
			if(vmq.PG(connection.GetAttr("OAuthAccessToken"))) {
				throw new vmm("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot.");
			}
			else {
				this.W.SetAttr("paramnames#", "access_token");
				this.W.SetAttr("paramvalues#", connection.GetAttr("OAuthAccessToken"));
			}
			string table = query.GetAttr("table");
			string url = "";
			vKu.rO urlType = vKu.rO.NONE;
			string postData = "";
			// POST is the default. Companies, Deals, CompanyProperties, CompanyPropertyGroups,
			// DealProperties, DealPropertyGroups and Settings switch to PUT.
			string requestType = "POST";
			if(vuW.k(table, "Contacts")) {
				urlType = vKu.rO.UPDATE_CONTACT;
				url = vKu.X(urlType) + "/" + vmq.PW(input.Sq("vid")) + "/profile";
				// Contacts and Companies/Deals build the body with this.n but with different key
				// names: property/value or name/value. The list, property, group and form tables
				// use this.y instead.
				postData = this.n(table, "property", "value");
			}
			else if(vuW.k(table, "Companies")) {
				urlType = vKu.rO.UPDATE_COMPANY;
				url = vKu.X(urlType) + "/" + vmq.PW(input.Sq("companyid"));
				postData = this.n(table, "name", "value");
				requestType = "PUT";
			}
			else if(vuW.k(table, "Deals")) {
				urlType = vKu.rO.UPDATE_DEAL;
				url = vKu.X(urlType) + "/" + vmq.PW(input.Sq("dealid"));
				postData = this.n(table, "name", "value");
				requestType = "PUT";
			}
			else if(vuW.k(table, "ContactLists")) {
				urlType = vKu.rO.UPDATE_CONTACT_LIST;
				url = vKu.X(urlType) + "/" + vmq.PW(input.Sq("listid"));
				postData = this.y(table);
			}
			else if(vuW.k(table, "CompanyProperties")) {
				urlType = vKu.rO.UPDATE_COMPANY_PROPERTY;
				url = vKu.X(urlType) + "/" + vmq.PW(input.Sq("name"));
				postData = this.y(table);
				requestType = "PUT";
			}
			else if(vuW.k(table, "CompanyPropertyGroups")) {
				urlType = vKu.rO.UPDATE_COMPANY_PROPERTY_GROUP;
				url = vKu.X(urlType) + "/" + vmq.PW(input.Sq("name"));
				postData = this.y(table);
				requestType = "PUT";
			}
			else if(vuW.k(table, "ContactProperties")) {
				urlType = vKu.rO.UPDATE_CONTACT_PROPERTY;
				url = vKu.X(urlType) + "/" + vmq.PW(input.Sq("name"));
				postData = this.y(table);
			}
			else if(vuW.k(table, "ContactPropertyGroups")) {
				urlType = vKu.rO.UPDATE_CONTACT_PROPERTY_GROUP;
				url = vKu.X(urlType) + "/" + vmq.PW(input.Sq("name"));
				postData = this.y(table);
			}
			else if(vuW.k(table, "DealProperties")) {
				urlType = vKu.rO.UPDATE_DEAL_PROPERTY;
				url = vKu.X(urlType) + "/" + vmq.PW(input.Sq("name"));
				postData = this.y(table);
				requestType = "PUT";
			}
			else if(vuW.k(table, "DealPropertyGroups")) {
				urlType = vKu.rO.UPDATE_DEAL_PROPERTY_GROUP;
				url = vKu.X(urlType) + "/" + vmq.PW(input.Sq("name"));
				postData = this.y(table);
				requestType = "PUT";
			}
			else if(vuW.k(table, "Forms")) {
				urlType = vKu.rO.UPDATE_FORM;
				url = vKu.X(urlType) + "/" + vmq.PW(input.Sq("guid"));
				postData = this.y(table);
			}
			// Settings is checked in a second chain after the first. Its values go in the query
			// string rather than in a body, and the URL ends in "&", so the access_token parameter
			// is appended with no separator added.
			if(vuW.k(table, "Settings")) {
				urlType = vKu.rO.UPDATE_SETTING;
				// A setting name is required; the value is optional and is left out of the URL
				// when empty.
				if(vmq.PG(input.Sq("name"))) {
					throw new vmm("A Name must be specified in order to insert a new Setting.");
				}
				url = vKu.X(urlType) + "?name=" + vmq.PW(input.Sq("name")) + "&";
				string settingValue = input.Sq("value");
				if(!(vmq.PG(settingValue))) {
					url = url + "value=" + vmq.PW(settingValue) + "&";
				}
				requestType = "PUT";
			}
			else if(vuW.k(table, "ContactsInList")) {
				throw new vmm("Contacts may not be updated from the ContactsInList table. Please use the Contacts table to update contacts.");
			}
			// Column metadata is loaded the same way as for selects, so the response rows can be
			// mapped by output name in mh.
			string repeatElement = vKu.Q(urlType);
			vLq columnQuery = input.SS();
			columnQuery.SetAttr("query:table", table);
			columnQuery.SetAttr("sysresults", "TRUE");
			columnQuery.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
			vLq[] columnInfo = input.NY(new ch(), columnQuery);
			int index;
			for(index = 0; index < columnInfo.Length; index = index + 1) {
				this.columns.X(columnInfo[index].GetAttr("other:outputname"), columnInfo[index]);
				if(vmq.gI(columnInfo[index].GetAttr("other:isaggregate"), false)) {
					this.W.SetAttr("aggregatexpaths#", repeatElement + columnInfo[index].GetAttr("other:relativexpath"));
					this.W.SetAttr("aggregatenames#", columnInfo[index].GetAttr("other:outputname"));
				}
			}
			this.W.SetAttr("postdata", postData);
			this.W.SetAttr("url", url);
			this.W.SetAttr("requesttype", requestType);
			this.W.SetAttr("repeatelement", repeatElement);
			input.GK(new HubSpotExecuteRequestCommand(), this.W, this);
		}

        public string hG() {
			vug info = new vug();
			info.Al("<rsb:info                     desc=\'Executes a request against Hubspot.\'>");
			info.Al("<input name=\'*\'               desc=\'Inputs may vary depending on the request being executed.\' />");
			info.Al("<output name=\'*\'              desc=\'Outputs may vary depending on the request being executed.\' />");
			info.Al("</rsb:info>");
			return info.ToString();
		}
		
        public HubSpotUpdateCommand() {

        }

		/// <summary>
		/// Output name to column-info entry. Unlike the select command, names are stored here
		/// without an emptiness check.
		/// </summary>
		private vXD columns = new vXD();

        public void mh(vLq row) {
			// Output attributes are cleared before each row, so values from the previous row do
			// not carry over.
			bzv.Sh().ClearAttrs("*");
			vXT keys = this.columns.P();
			while(keys.Sx()) {
				string key = ((string) (keys.SK()));
				vLq column = ((vLq) (this.columns.P(key)));
				string value = row.GetAttr(key);
				// Only systemdatatype is consulted here, and only datetime values go through
				// this.s.
				if((!vmq.PG(row.GetAttr(key)) && column.GetAttr("systemdatatype").Equals("datetime"))) {
					value = this.s(row.GetAttr(key));
				}
				bzv.Nm(column.GetAttr("columnname"), value);
			}
			bzv.SA();
		}
    }
    /// <summary>
    /// Shared sender for the commands above. It reads url, requesttype, postdata, contenttype,
    /// repeatelement and the indexed paramnames, paramvalues, aggregatexpaths and aggregatenames
    /// inputs.
    /// </summary>
    internal class HubSpotExecuteRequestCommand : cv, Dh {
        public void me(vIm input) {
			vEm http = new vEm(input.SN());
			string url = input.Sq("url");
			bool requireAccessToken = vmq.gI(input.Sq("requireaccesstoken"), true);
			// Names and values are paired by index, so their counts must match before the URL is
			// built.
			if(!(input.Sv("paramnames") == input.Sv("paramvalues"))) {
				throw vKD.n("ExecuteRequest", "The number of input parameter names must match the number of parameter values.");
			}
			// hasAccessToken starts from the requiresauthentication input and becomes true once an
			// access_token parameter is seen.
			bool hasAccessToken = !(vmq.gI(input.Sq("requiresauthentication"), true));
			int index;
			// The first parameter gets "?" unless the URL already has one; later ones get "&"
			// unless the URL already ends with it. For example, "base" with access_token=t and
			// count=1 becomes "base?access_token=t&count=1".
			for(index = 0; index < input.Sv("paramnames"); index = index + 1) {
				if((url.IndexOf("?") != -1 || index != 0)) {
					if(!((index == 0 || url.EndsWith("&")))) {
						url = url + "&";
					}
				}
				else {
					url = url + "?";
				}
				if(input.Nh("paramnames", index).Equals("access_token")) {
					hasAccessToken = true;
				}
				url = url + vmq.PW(input.Nh("paramnames", index)) + "=" + vmq.PW(input.Nh("paramvalues", index));
			}
			if((requireAccessToken && !(hasAccessToken))) {
				throw new vmm("Unable to request data from HubSpot. Please make sure the OAuth Access Token is specified.");
			}
			string requestType = input.Sq("requesttype");
			string response = "";
			try {
				// A request type outside GET, POST, PUT and DELETE sends nothing but is still
				// marked as succeeded, and parsing then runs on an empty response.
				if(requestType.Equals("GET")) {
					response = http.E(url);
				}
				else if(requestType.Equals("POST")) {
					http.H(input.Sq("contenttype"));
					http.I(input.Sq("postdata"));
					response = http.U(url);
				}
				else if(requestType.Equals("PUT")) {
					http.H(input.Sq("contenttype"));
					http.I(input.Sq("postdata"));
					http.r(url);
					response = http.U();
				}
				else if(requestType.Equals("DELETE")) {
					response = http.k(url);
				}
				this.requestSucceeded = true;
			}
			catch(System.Exception ex) {
				// On failure, the text from http.O() is parsed for a message field. That message
				// is thrown when found; otherwise the original exception's text is used.
				this.errorMessage = this.ParseErrorMessage(input, http.O());
				if(!(vmq.PG(this.errorMessage))) {
					throw new vmm(this.errorMessage);
				}
				throw new vmm(vmq.QH(ex));
			}
			if(this.requestSucceeded) {
				vXD pagingPaths = new vXD();
				// Maps response paging fields to row attributes. Both has-more spellings map to
				// has-more.
				pagingPaths.X("/json/total_count", "total_count");
				pagingPaths.X("/json/offset", "offset");
				pagingPaths.X("/json/total", "total");
				pagingPaths.X("/json/has-more", "has-more");
				pagingPaths.X("/json/hasMore", "has-more");
				pagingPaths.X("/json/vid-offset", "vid-offset");
				pagingPaths.X("/json/time-offset", "time-offset");
				vXD aggregates = new vXD();
				// Each aggregate path is paired with the name at the same index.
				for(index = 0; index < input.Sv("aggregatexpaths"); index = index + 1) {
					aggregates.X(input.Nh("aggregatexpaths", index), input.Nh("aggregatenames", index));
				}
				this.parser = new vEq(input);
				this.parser.E(this);
				this.parser.w(aggregates);
				if(!(vmq.PG(input.Sq("aggregateformat")))) {
					this.parser.c(input.Sq("aggregateformat"));
				}
				this.parser.g(vEq.cct);
				// The response is parsed with the paging map and the repeat element given by the
				// calling command.
				this.parser.X(response, pagingPaths, input.Sq("repeatelement"), true);
			}
		}

        /// <summary>
        /// Describes every input this command reads, including proxy, firewall, timeout and log
        /// settings.
        /// </summary>
        public string hG() {
			vug info = new vug();
			info.Al("<rsb:info                            desc=\'Executes a request against a given HubSpot url and returns the results.\'>");
			info.Al("<input name=\'requiresauthentication\' desc=\'A boolean stating if the request requires authentication.\' default=\'true\' />");
			info.Al("<input name=\'url\'                    desc=\'The url to execute against.\' />");
			info.Al("<input name=\'requesttype\'            desc=\'The type of request to perform.\' values=\'GET,PUT,POST,DELETE\' default=\'GET\' />");
			info.Al("<input name=\'postdata\'               desc=\'Any postdata to submit to HubSpot. This should be JSON formatted.\' />");
			info.Al("<input name=\'contenttype\'            desc=\'The content type of the post data.\' default=\'application/json\' />");
			info.Al("<input name=\'repeatelement\'          desc=\'An xpath at which the elements to be pushed are located.\' required=\'true\' />");
			info.Al("<input name=\'paramnames#\'            desc=\'Input parameter names to include in the request url.\' />");
			info.Al("<input name=\'paramvalues#\'           desc=\'Input parameter values to include in the request url.\' />");
			info.Al("<input name=\'aggregatexpaths#\'       desc=\'A list of xpaths to aggregates that should be pushed.\' />");
			info.Al("<input name=\'aggregatenames#\'        desc=\'A list of names for aggregates to push.\' />");
			info.Al("<input name=\'aggregateformat\'        desc=\'The format for aggregate columns.\' default=\'json\' />");
			info.Al("<input name=\'timeout\'           desc=\'Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.\' default=\'60\' />");
			info.Al("<input name=\'proxy_server\'      desc=\'IP Address or host name of the proxy server used for the request.\' source=\'proxy_server\' /><input name=\'proxy_auto\'        desc=\'Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.\' source=\'proxy_auto\' value=\'TRUE,FALSE\' default=\'FALSE\' /><input name=\'proxy_port\'        desc=\'Port number of the proxy server.\' source=\'proxy_port\' /><input name=\'proxy_user\'        desc=\'User ID used to authenticate with the proxy server.\' source=\'proxy_user\' /><input name=\'proxy_password\'    desc=\'Password used to authenticate with the proxy server.\' source=\'proxy_password\' /><input name=\'proxy_authscheme\'  desc=\'The proxy server&apos;s authentication scheme.\'  values=\'BASIC, DIGEST, PROPRIETARY, NONE, NTLM\' def=\'BASIC\' /><input name=\'proxy_authtoken\'   desc=\'The proxy authentication token.\' /><input name=\'proxy_ssltype\'     desc=\'The proxy server&apos;s SSL type.\'  values=\'AUTO, ALWAYS, NEVER, TUNNEL\' def=\'AUTO\'/>");
			info.Al("<input name=\'firewall_server\'   desc=\'IP Address or host name of the firewall.\' source=\'firewall_host\' /><input name=\'firewall_port\'     desc=\'Port number of the firewall.\' source=\'firewall_port\' /><input name=\'firewall_user\'     desc=\'User ID used to authenticate with the firewall.\' source=\'firewall_user\' /><input name=\'firewall_password\' desc=\'Password used to authenticate with the firewall.\' source=\'firewall_password\' /><input name=\'firewall_type\'     desc=\'The type of the firewall.\' values=\'NONE,TUNNEL,SOCKS4,SOCKS5\' source=\'firewall_type\' default=\'NONE\'/>");
			info.Al("<input name=\'logfile\'           desc=\'The connector will log the exchange/transferred data to this file.\'/>");
			info.Al("<input name=internalconfig#     desc=\'Sets a configuration setting on component.\'/>");
			info.Al("");
			info.Al("<output name=\'hubspot:*\'            desc=\'Output will be dependent upon the request.\' />");
			info.Al("</rsb:info>");
			return info.ToString();
		}
		
        /// <summary>
        /// Parses an error response with the repeat element /json. Because requestSucceeded is
        /// still false, mu stores the message attribute in errorMessage instead of passing items
        /// on.
        /// </summary>
        public string ParseErrorMessage(vIm input, string responseText) {
			try {
				this.parser = new vEq(input);
				this.parser.E(this);
				this.parser.X(responseText, new vXD(), "/json", true);
			}
			catch(System.Exception) {
			}
			return this.errorMessage;
		}
		
        public HubSpotExecuteRequestCommand() {

        }

        /// <summary>
        /// Set only after the HTTP call returns without an exception; it decides what mu does with
        /// each parsed item.
        /// </summary>
        private bool requestSucceeded = false;
        private string errorMessage = "";
        private vEq parser = null;

        /// <summary>
        /// After success, each parsed item goes to item.SA(). Before that, only a non-empty message
        /// attribute is kept, as the error text.
        /// </summary>
        public void mu(vIm item) {
			if(this.requestSucceeded) {
				item.SA();
			}
			else if(!(vmq.PG(item.Sh().GetAttr("message")))) {
				this.errorMessage = item.Sh().GetAttr("message");
			}
		}
    }
    /// <summary>
    /// Runs a HubSpot OAuth sign-in and returns the token values as output attributes.
    /// </summary>
    internal class HubSpotOAuthCommand : cv {
        public string hG() {
			vug info = new vug();
			info.Al("<rsb:info desc=\'Authenticate to HubSpot. Gets the OAuth Token given the oauth client id and oauth client secret.\'>");
			info.Al("<input name=\'oauth_client_id\' desc=\'The consumer key for your Intuit Partner Platform app.\'/>");
			info.Al("<input name=\'oauth_client_secret\' desc=\'The consumer secret key for your Intuit Partner Platform app.\'/>");
			info.Al("<input name=\'portalid\' desc=\'The HubSpot PortalId you are authenticating to.\' required=\'true\'/>");
			info.Al("<input name=\'scope\' desc=\'The scope or permissions you are requesting.\'/>");
			info.Al("<input name=\'callbackurl\' desc=\'The oauth callback url.\' default=\'http://localhost\'/>");
			info.Al("<output name=\'expiresin\' desc=\'When the token will expire.\'/>");
			info.Al("<output name=\'oauthaccesstoken\' desc=\'The access token.\'/>");
			info.Al("<output name=\'oauthrefreshtoken\' desc=\'The refresh token.\'/>");
			info.Al("<input name=\'timeout\'           desc=\'Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.\' default=\'60\' />");
			info.Al("<input name=\'proxy_server\'      desc=\'IP Address or host name of the proxy server used for the request.\' source=\'proxy_server\' /><input name=\'proxy_auto\'        desc=\'Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.\' source=\'proxy_auto\' value=\'TRUE,FALSE\' default=\'FALSE\' /><input name=\'proxy_port\'        desc=\'Port number of the proxy server.\' source=\'proxy_port\' /><input name=\'proxy_user\'        desc=\'User ID used to authenticate with the proxy server.\' source=\'proxy_user\' /><input name=\'proxy_password\'    desc=\'Password used to authenticate with the proxy server.\' source=\'proxy_password\' /><input name=\'proxy_authscheme\'  desc=\'The proxy server&apos;s authentication scheme.\'  values=\'BASIC, DIGEST, PROPRIETARY, NONE, NTLM\' def=\'BASIC\' /><input name=\'proxy_authtoken\'   desc=\'The proxy authentication token.\' /><input name=\'proxy_ssltype\'     desc=\'The proxy server&apos;s SSL type.\'  values=\'AUTO, ALWAYS, NEVER, TUNNEL\' def=\'AUTO\'/>");
			info.Al("<input name=\'firewall_server\'   desc=\'IP Address or host name of the firewall.\' source=\'firewall_host\' /><input name=\'firewall_port\'     desc=\'Port number of the firewall.\' source=\'firewall_port\' /><input name=\'firewall_user\'     desc=\'User ID used to authenticate with the firewall.\' source=\'firewall_user\' /><input name=\'firewall_password\' desc=\'Password used to authenticate with the firewall.\' source=\'firewall_password\' /><input name=\'firewall_type\'     desc=\'The type of the firewall.\' values=\'NONE,TUNNEL,SOCKS4,SOCKS5\' source=\'firewall_type\' default=\'NONE\'/>");
			info.Al("<input name=sslcert             desc=\'The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.\' def=\'TRUSTED\'/>");
			info.Al("</rsb:info>");
			return info.ToString();
		}
		
        /// <summary>
        /// The vEI object is configured with "2.0", "implicit", the client id, a portalId and scope
        /// parameter map, the authorization address and success and failure page texts.
        /// </summary>
        public void me(vIm input) {
			vEI oauth = new vEI();
			oauth.B("2.0");
			oauth.H("implicit");
			oauth.c(input.Sq("oauth_client_id"));
			vXD authParams = new vXD();
			authParams.X("portalId", input.Sq("portalid"));
			authParams.X("scope", input.Sq("scope"));
			oauth.Q(authParams);
			oauth.r("https://app.hubspot.com/auth/authenticate/");
			oauth.V("HubSpot Authorization Successful!");
			oauth.s("HubSpot Authorization Failed!");
			// An empty callbackurl falls back to the local host default that the info block also
			// lists.
			if(!(vmq.PG(input.Sq("callbackurl")))) {
				oauth.n(input.Sq("callbackurl"));
			}
			else {
				oauth.n("http://localhost");
			}
			vEY.i(oauth, input, true, 1);
			// The token values are read back from the vEI object after vEY.i runs, then written as
			// expiresin, oauthaccesstoken and oauthrefreshtoken before input.SA().
			input.Nm("expiresin", "" + oauth.kt());
			input.Nm("oauthaccesstoken", oauth.O());
			input.Nm("oauthrefreshtoken", oauth.kh());
			input.SA();
		}
		
        public HubSpotOAuthCommand() {

        }
    }
}
