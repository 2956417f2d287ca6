/*
 * Maps table-style operations onto MailChimp REST requests. Rs_MailChimpAdoOps.ExecuteOperation
 * checks the inputs and takes the data center from the API key. It then fills {placeholders} in
 * the resource path and turns the table metadata into field, column and xpath lists before handing
 * serverData to a query, insert, update or delete routine; rows from a query come back through
 * AddData. The filter classes turn the MailChimpFilter, MailChimpOrder and MailChimpInsert tokens
 * into request text, and a static registration class installs their factory and maps routine names
 * to types. Other classes handle OAuth token calls, a connection test and shared helpers.
 */
using System;

using brisaro = almera;

namespace almera {
	/// <summary>
	/// Class for Rs_MailChimpAdoOps
	/// </summary>
	internal class Rs_MailChimpAdoOps : brisaro.Rs_AdoOps, brisaro.IRoutine, brisaro.IRecordset {

		#region Member variables and constructors
		/// <summary>
		/// Table metadata with one entry per column. It is loaded from gsh_MailChimpTable the first
		/// time DetermineFieldsAndColumns, BuildResourceString or the update path needs it, and
		/// reused for the rest of this instance's life.
		/// </summary>
		private brisaro.IResourceData[] metaDataStore = null;
		private brisaro.ICmd cmd;
		/// <summary>
		/// Paging position read from rows@next; held in a field so the limit check below compares
		/// against it.
		/// </summary>
		private int offset = 0;
		/// <summary>
		/// Row cap taken from the query's limit; 0 means there is no cap.
		/// </summary>
		private int limit = 0;
		/// <summary>
		/// Column name to value for each placeholder that BuildResourceString filled; AddData
		/// copies these onto every returned row.
		/// </summary>
		private brisaro.ObjectMap foundLookups = new brisaro.ObjectMap();
		public Rs_MailChimpAdoOps() {}
		#endregion

		#region IRecordset interface
		/// <summary>
		/// Executes the operation as defined in the resource data
		/// </summary>
		/// <param name="cmd"></param>
		/// <exception cref="brisaro.BrisaRoException"></exception>
		public void ExecuteOperation(brisaro.ICmd cmd) {
			// Stored first because DetermineFieldsAndColumns, BuildResourceString and AddData all
			// reach the command through this field.
			this.cmd = cmd;
			this.Initialize(cmd);
			// Inputs are copied into serverData so the checks and routines below read everything
			// from one place.
			brisaro.rsString.CopyProperties(cmd.GetInputs(), serverData, false);
			brisaro.ILanguageService languageService = (brisaro.ILanguageService) cmd.GetObject("language.service");
			brisaro.IResourceData queryResource = languageService.GetResourceData("_query");
			brisaro.IResourceData connectionResource = languageService.GetResourceData("_connection");
			brisaro.IResourceData updateResource = languageService.GetResourceData("_update");
			string tableName = queryResource.GetProperty("table");
			string xPath = serverData.GetProperty("xpath");
			string operation = serverData.GetProperty("operation");
			string apikey = serverData.GetProperty("apikey");
			string dataCenter;
			string resource;
			brisaro.DEStringBuilder fieldNames;
			brisaro.DEStringBuilder columnNames;
			brisaro.DEStringBuilder columnXPaths;
			brisaro.DEStringBuilder aggFieldNames;
			brisaro.DEStringBuilder aggColumnXPaths;
			string[] selectColumns;
			string id;
			bool rowscanned;
			int pageSize;
			string filterString;
			string postData;
			brisaro.IResourceData updateResourceData;
			brisaro.IResourceData[] resources;
			brisaro.IResourceData record;
			brisaro.XmlCreator creator;
			brisaro.ObjectList nullUpdateColumns;
			string errMessage;
			string value;
			string columnName;
			string existingValue;
			string newValue;
			string columnType;
			int systemDataType;

			#region Check required inputs
			// Checks run in this order, so the first missing item is the one reported. The API key
			// must contain a dash because the data center is taken from the text after its last
			// dash.
			if (brisaro.rsString.IsNullOrEmpty(tableName)) {
				throw new brisaro.BrisaRoException("MailChimpError", "No table specified");
			} else if (brisaro.rsString.IsNullOrEmpty(operation)) {
				throw new brisaro.BrisaRoException("MailChimpError", "No operation specified");
			} else if (brisaro.rsString.IsNullOrEmpty(apikey)) {
				throw new brisaro.BrisaRoException("MailChimpError", "No API Key specified. The API Key is required for all requests to MailChimp.");
			} else if (apikey.IndexOf('-') == -1) {
				throw new brisaro.BrisaRoException("MailChimpError", "Failed to get data center from API key: [" + apikey + "].");
			}
			#endregion

			serverData.SetProperty("query:table", tableName);
			serverData.SetProperty("connectionobject", connectionResource.GetProperty("connectionobject"));

			dataCenter = "";
			try {
				// Example: a key of abc-xyz gives xyz; with several dashes only the text after the
				// last one is kept.
				dataCenter = brisaro.rsText.Substring(apikey, (apikey.LastIndexOf('-') + 1));
			}catch (Exception) {
				throw new brisaro.BrisaRoException("MailChimpError", "Failed to get data center from API key: [" + apikey + "].");
			}

			serverData.SetProperty("datacenter", dataCenter);
			serverData.SetProperty("connectionobject", connectionResource.GetProperty("connectionobject"));

			resource = serverData.GetProperty("resource");

			if (brisaro.rsString.IsNullOrEmpty(resource)) {
				throw new brisaro.BrisaRoException("MailChimp Error", "No resource specified");
			}

			// Placeholders must be filled before any request is built. This step may run lookup
			// queries through Rs_MailChimpAdo_PreCheck and adds the values it finds to serverData.
			serverData.SetProperty("resource", BuildResourceString(resource, tableName));

			#region Processes SELECT operation (if applicable)

			fieldNames = new brisaro.DEStringBuilder();
			columnNames = new brisaro.DEStringBuilder();
			columnXPaths = new brisaro.DEStringBuilder();
			aggFieldNames = new brisaro.DEStringBuilder();
			aggColumnXPaths = new brisaro.DEStringBuilder();
			// A missing list, or one that starts with *, selects every column; otherwise each
			// named column is added in the order given.
			selectColumns = brisaro.rsString.SplitColumns(queryResource.GetProperty("selectcolumns"), true);
			id = serverData.GetProperty("id");
			// Only a query without an id is a list request. The flag makes field paths carry the
			// table xpath prefix and also sets multiitemresponse below.
			rowscanned = (operation.Equals("mailchimpQuery") && brisaro.rsString.IsNullOrEmpty(id));

			if (selectColumns == null || selectColumns[0].Equals("*")) {
				DetermineFieldsAndColumns(fieldNames, columnNames, columnXPaths, aggFieldNames, aggColumnXPaths, xPath, "*", rowscanned);
			} else {
				foreach (string selectColumn in selectColumns) {
					DetermineFieldsAndColumns(fieldNames, columnNames, columnXPaths, aggFieldNames, aggColumnXPaths, xPath, selectColumn, rowscanned);
				}
			}

			// Field names are lower-cased while column names keep their case. Each list is comma
			// separated, and the column and xpath lists line up entry by entry, as do the two
			// aggregate lists.
			serverData.SetProperty("fields", fieldNames.ToString().ToLower());
			serverData.SetProperty("columns", columnNames.ToString());
			serverData.SetProperty("columnxpaths", columnXPaths.ToString());
			serverData.SetProperty("aggregates", aggFieldNames.ToString().ToLower());
			serverData.SetProperty("aggregatexpaths", aggColumnXPaths.ToString());

			if (operation.Equals("mailchimpQuery")){

				serverData.SetProperty("multiitemresponse", (rowscanned) ? "true" : "false");

				#region Process limit and pagesize

				pageSize = 0;

				try {
					// Defaults to 1000 when no page size is set. A value above 1000, or any
					// BrisaRoException raised while reading it, is rethrown as an Invalid Pagesize
					// error that names the raw setting.
					pageSize = brisaro.rsString.ToInt(connectionResource.GetProperty("pagesize"), 1000);

					if (pageSize > 1000) {
						throw new brisaro.BrisaRoException("MailChimpError", "Page size must be 1000 or less.");
					}
				} catch (brisaro.BrisaRoException) {
					throw new brisaro.BrisaRoException("MailChimpError", "Invalid Pagesize: [" + connectionResource.GetProperty("pagesize") + "]");
				}

				limit = brisaro.rsString.ToInt(queryResource.GetProperty("limit"), 0);

				// A smaller positive limit shrinks the page: limit 250 with page size 1000 asks
				// for 250 items.
				if (limit > 0 && limit < pageSize) {
					pageSize = limit;
				}

				// A rows@next value on the command gives the offset of the next page.
				if (!brisaro.rsString.IsNullOrEmpty(cmd.GetProperty("rows@next"))) {
					String offset_s = cmd.GetProperty("rows@next");
					serverData.SetProperty("offset", offset_s);
					offset = brisaro.rsString.ToInt(offset_s, 0);
				}

				filterString = queryResource.GetProperty("MailChimpFilter");

				// Once the offset reaches a positive limit, for example offset 500 with limit 500,
				// nothing more is requested and the call ends without rows.
				if (limit > 0 && offset >= limit) {
					return;
				}

				serverData.SetProperty("offset", "" + offset);
				serverData.SetProperty("count", "" + pageSize);

				#region Receive the resource from the MailChimp service, process and return

				// Passing this object as the recordset sends each returned row to AddData.
				cmd.ExecuteSPWithResultSet(new Rs_MailChimpAdo_MailChimpQuery(), serverData, this);

				#endregion
				
				#endregion
				
			} else if (operation.Equals("mailchimpAdd")){

				#region Send a request to the MailChimp service to process an INSERT

				// Insert and update expect a single item back, so multiitemresponse is false.
				serverData.SetProperty("multiitemresponse", "false");
				DetermineFieldsAndColumns(fieldNames, columnNames, columnXPaths, aggFieldNames, aggColumnXPaths, xPath, "*", false);

				// The insert body comes from the MailChimpInsert filter token, which
				// MailChimpAdoFilterHandler builds as a JSON object.
				postData = queryResource.GetProperty("MailChimpInsert");

				if (brisaro.rsString.IsNullOrEmpty(postData)) {
					throw new brisaro.BrisaRoException("MailChimp", "Failed to generate post data for INSERT.");
				}

				serverData.SetProperty("postdata", postData);

				// Insert posts postdata without a result set, so AddData is not called here.
				cmd.ExecuteSP(new Rs_MailChimpAdo_MailChimpInsert(), serverData);
				#endregion

			} else if (operation.Equals("mailchimpUpdate")) {  

				#region UPDATE

				serverData.SetProperty("multiitemresponse", "false");
				DetermineFieldsAndColumns(fieldNames, columnNames, columnXPaths, aggFieldNames, aggColumnXPaths, xPath, "*", false);
				// The command's resource data is reused to carry the query for the bypass SELECT
				// below.
				updateResourceData = cmd.GetResourceData();

				if (metaDataStore == null) {
					metaDataStore = cmd.ExecuteSPWithResults(new gsh_MailChimpTable(), serverData);
				}

				brisaro.DEStringBuilder whereStr = new brisaro.DEStringBuilder();

				#region Build query of existing record

				// Only key columns enter the WHERE clause, joined by AND, and single quotes are
				// doubled. A key listid with value a'b gives [listid]='a''b'. A missing value
				// becomes an empty string through String.Concat.
				for (int i = 0; i < metaDataStore.Length; i++) {
					brisaro.IResourceData metaData = metaDataStore[i];
					
					if (!brisaro.rsString.ToBool(metaData.GetProperty("iskey"), false))
						continue;

					columnName = metaData.GetProperty("columnname");
					value = serverData.GetProperty(columnName);

					if (whereStr.Size() > 0) {
						whereStr.Append("AND ");
					}

					whereStr.Append(String.Concat("[", columnName, "]='", (value == null) ? value : value.Replace("'", "''"), "' "));
				}

				// The stored record is read back with a SQL SELECT through the bypass routine, so
				// that unchanged columns can be resent with the patch.
				updateResourceData.SetProperty("query", "SELECT * FROM [" + tableName + "] WHERE " + whereStr.ToString());
				updateResourceData.SetProperty("connection", serverData.GetProperty("connectionobject"));
				resources = cmd.ExecuteSPWithResults(new Rs_MailChimpAdo_MailChimpByPass(), updateResourceData);

				#endregion

				#region Build patch request

				// If no record matches, the update stops. The message names the id input, which
				// may be empty when the key came from another column.
				if (resources == null || resources.Length == 0) {
					errMessage = String.Format("No record found with id '{0}' on the table '{1}'.",id, tableName);
					throw new brisaro.BrisaRoException("MailChimp", errMessage);
				}

				record = resources[0];
				creator = new brisaro.XmlCreator();
				nullUpdateColumns = new brisaro.ObjectList();

				// Columns listed in NullUpdates are stored lower-cased and compared with the
				// metadata column name as it stands.
				foreach (string nullUpdateColumn in brisaro.rsString.SplitColumns(queryResource.GetProperty("NullUpdates"), true)) {
					nullUpdateColumns.Add(nullUpdateColumn.ToLower());
				}

				// Non-key columns only. A required column with neither a stored nor a new value
				// stops the update. Columns absent from the stored record are left out of the
				// patch.
				for (int i = 0; i < metaDataStore.Length; i++) {

					brisaro.IResourceData metaData = metaDataStore[i];

					if (brisaro.rsString.ToBool(metaData.GetProperty("iskey"), false))
						continue;

					columnName = metaData.GetProperty("columnname");
					existingValue = record.GetProperty(columnName);
					newValue = updateResource.GetProperty(columnName);

					if (brisaro.rsString.ToBool(metaData.GetProperty("required"), false) && brisaro.rsString.IsNullOrEmpty(existingValue) && brisaro.rsString.IsNullOrEmpty(newValue)) {
						throw new brisaro.BrisaRoException("MailChimp", String.Format("A value for the column [{0}] is required to update {1}.", columnName, tableName));
					}

					if (record.GetProperty(columnName) == null) { 
						continue;
					}

					value = "";

					// For each column, a NullUpdates column that has a stored value is sent as
					// empty. Otherwise a new value wins over the stored one.
					if (existingValue != null && nullUpdateColumns.Contains(columnName)) {
						value = "";
					} else if (newValue != null) {
						value = newValue;
					} else if (existingValue != null) {
						value = existingValue;
					} else {
						continue;
					}

					// The type decides how XmlCreator writes the value. Names starting with bool
					// become lower-cased booleans; names starting with int, or equal to double or
					// long, become numbers; all others are strings.
					columnType = metaData.GetProperty("systemdatatype");
					systemDataType = brisaro.SystemDataType.StringType;

					if (columnType.ToLower().StartsWith("bool")) {
						systemDataType = brisaro.SystemDataType.BooleanType;
						value = value.ToLower();
					}
					else if (columnType.ToLower().StartsWith("int") || columnType.ToLower().Equals("double") || columnType.ToLower().Equals("long")) {
						systemDataType = brisaro.SystemDataType.NumberType;
					}

					// Each value is placed under /json/ plus its jsonpath, so the created document
					// mirrors the JSON body of the patch.
					creator.AddElement("/json/" + metaData.GetProperty("other:jsonpath"), value, systemDataType);
				}

				// The update body is the creator's text, sent as postdata.
				postData = creator.ToString();
				serverData.SetProperty("postdata", postData);

				#endregion

				#region Send a request to the MailChimp service to process an UPDATE
				cmd.ExecuteSP(new Rs_MailChimpAdo_MailChimpUpdateByPass(), serverData);
				#endregion

				#endregion
			}else if (operation.Equals("mailchimpDelete")) {

				#region DELETE 

				// Delete needs an explicit id and sends no body.
				if (brisaro.rsString.IsNullOrEmpty(id)) {
					throw new brisaro.BrisaRoException("MailChimp", "The id must be specified to perform a DELETE");
				}

				cmd.ExecuteSP(new Rs_MailChimpAdo_MailChimpDelete(), serverData);
				#endregion

			} else{
				throw new brisaro.BrisaRoException("MailChimp", "Invalid operation [" + operation + "]");
			}
			#endregion
		}

		/// <summary>
		/// Appends the fields, columns and xpaths of the selected column to the given builders.
		/// </summary>
		/// <param name="fieldNames"></param>
		/// <param name="columnNames"></param>
		/// <param name="columnXPaths"></param>
		/// <param name="aggregateNames"></param>
		/// <param name="aggregateXPaths"></param>
		/// <param name="tableXPath"></param>
		/// <param name="selectColumn"></param>
		/// <param name="multiItemResponse"></param>
		private void DetermineFieldsAndColumns(brisaro.DEStringBuilder fieldNames, brisaro.DEStringBuilder columnNames, brisaro.DEStringBuilder columnXPaths, brisaro.DEStringBuilder aggregateNames, brisaro.DEStringBuilder aggregateXPaths, string tableXPath, string selectColumn, bool multiItemResponse) {
			// Loads the metadata on first use, so callers may call this before the store exists.
			if (metaDataStore == null)
				metaDataStore = cmd.ExecuteSPWithResults(new gsh_MailChimpTable(), serverData);
		
			foreach (brisaro.IResourceData metaData in metaDataStore) {
				// Columns without an other:internalname value are never selected.
				if (metaData.GetProperty("other:internalname").Equals(""))
					continue;

				// A column matches either * or its own name, ignoring case. Aggregate columns feed
				// the aggregate lists and ordinary columns feed the column lists. Both kinds
				// always add to fieldNames, with a comma only before entries after the first.
				if ((selectColumn.Equals("*") || selectColumn.ToLower().Equals(metaData.GetProperty("columnname").ToLower()))) {
					if (brisaro.rsString.ToBool(metaData.GetProperty("other:aggregate"), false)) {
						if (fieldNames.Size() > 0) {
							fieldNames.Append(",");
						}
						if (aggregateNames.Size() > 0) {
							aggregateNames.Append(",");
						}
						if (aggregateXPaths.Size() > 0) {
							aggregateXPaths.Append(",");
						}
						
						// Field paths use dots in place of slashes and, for list responses, the
						// table xpath prefix: xpath members with jsonpath a/b gives members.a.b.
						fieldNames.Append((multiItemResponse ? tableXPath + "." : "") + metaData.GetProperty("other:jsonpath").Replace('/', '.'));
						aggregateNames.Append(metaData.GetProperty("columnname"));
						aggregateXPaths.Append(metaData.GetProperty("other:jsonpath"));
					}
					else {
						if (fieldNames.Size() > 0) {
							fieldNames.Append(",");
						}
						if (columnNames.Size() > 0) {
							columnNames.Append(",");
						}
						if (columnXPaths.Size() > 0) {
							columnXPaths.Append(",");
						}

						fieldNames.Append((multiItemResponse ? tableXPath + "." : "") + metaData.GetProperty("other:jsonpath").Replace('/', '.'));
						columnNames.Append(metaData.GetProperty("columnname"));
						columnXPaths.Append(metaData.GetProperty("other:jsonpath"));
					}
				}
			}
		}

		/// <summary>
		/// Replaces path elements wrapped by {} such as /lists/{list_id}/members with the value from the column marked with other:jsonpath="list_id"
		/// </summary>
		/// <param name="resource"></param>
		/// <param name="tableName"></param>
		/// <returns></returns>
		public string BuildResourceString(string resource, string tableName) {
			string result = resource;

			// Loops until no { is left after the first character; a brace at position 0 is not
			// treated as a placeholder. Each pass replaces every occurrence of one placeholder, so
			// the loop then moves on to the next one.
			while (result.IndexOf("{") > 0) {
				int start = result.IndexOf("{");

				if (metaDataStore == null)
					metaDataStore = cmd.ExecuteSPWithResults(new gsh_MailChimpTable(), serverData);

				// The name between the braces is matched against each column's other:jsonpath,
				// ignoring case; a name with no match throws.
				string paramname = brisaro.rsText.Substring(result, start + 1, result.IndexOf("}", start));
				string columnname = "";
				string xpath = "";
				foreach (brisaro.IResourceData metaData in metaDataStore) {
					xpath = metaData.GetProperty("other:jsonpath");
					if (xpath.ToLower().Equals(paramname.ToLower())) {
						columnname = metaData.GetProperty("columnname");
						break;
					}
				}

				if (columnname.Equals("")) {
					throw new brisaro.BrisaRoException("MailChimp Error", "Failed to build resource from inputs");
				}

				string paramvalue = "";
				// A value already in serverData is used as it is. Otherwise
				// Rs_MailChimpAdo_PreCheck fetches the first id from the parent resource, and that
				// value is stored in serverData for later placeholders and requests.
				if (serverData.GetProperty(columnname) != null) {
					paramvalue = serverData.GetProperty(columnname);
				} else {
					Rs_MailChimpAdo_PreCheck precheck = new Rs_MailChimpAdo_PreCheck();
					paramvalue = precheck.PreCheckForValue(cmd, serverData, columnname, xpath, tableName);
					serverData.SetProperty(columnname, paramvalue);
				}
				result = result.Replace("{" + paramname + "}", paramvalue);
				// Recorded so that AddData sets the value on every returned row, because the path
				// carried it rather than the response.
				this.foundLookups.Put(columnname, paramvalue);
			}

			return result;
		}

		/// <summary>
		/// Returns the description of the routine
		/// </summary>
		/// <returns></returns>
		public string GetDesc() {
			// Describes the routine in rsb:info form: any inputs, an id output and any other
			// outputs.
			brisaro.DEStringBuilder sb = new brisaro.DEStringBuilder();
			sb.Append("<rsb:info                     desc='Lists the tables available in Sugar CRM.'>");
			sb.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.Append("<output name='id'             desc='Id of the returned entity.' />");
			sb.Append("<output name='*'              desc='Entities may be returned with many values.' />");
			sb.Append("</rsb:info>");
			return sb.ToString();
		}

		/// <summary>
		/// Adds the looked up values to the record and passes it on.
		/// </summary>
		/// <param name="serverData"></param>
		public void AddData(brisaro.IResourceData serverData) {
			// Sets each filled placeholder value on the row under its column name, then hands the
			// row on through cmd.Filter.
			brisaro.KeyIterator newDataNameEnum = this.foundLookups.Keys();
			while (newDataNameEnum.HasNext()) {
				string newDataName = (string) newDataNameEnum.Next();
				serverData.SetProperty(newDataName, "" + this.foundLookups.Get(newDataName));
			}
			cmd.Filter();
		}
		#endregion
	}

	/// <summary>
	/// A filter for MailChimpAdo Query Operations. Designed to handle MailChimpFilter, MailChimpOrder, and
	/// MailChimpInsert special filters.
	/// </summary>	
	internal class MailChimpAdoFilter : brisaro.BrisaRoFilter {

		/// <summary>
		/// All work is delegated to the handler, which keeps the culture between calls.
		/// </summary>
		private MailChimpAdoFilterHandler handler = new MailChimpAdoFilterHandler();

		public MailChimpAdoFilter() {}
	
		public override brisaro.TypedList<String> GetDesc() {
			return handler.GetDesc();
		}
	
		public override String convertFilter(String descString, brisaro.FilterContext filterContext) {
			return handler.convertFilter(descString, filterContext);
		}
	}

	/// <summary>
	/// Converts the MailChimpFilter, MailChimpOrder and MailChimpInsert tokens.
	/// </summary>
	internal class MailChimpAdoFilterHandler : brisaro.BrisaRoFilterBase {

		/// <summary>
		/// Culture setting read from the filter context on each filterToken call; MakeJsonValue
		/// uses it to parse doubles.
		/// </summary>
		private String culture;

		public MailChimpAdoFilterHandler() {}
	
		public override brisaro.TypedList<String> GetDesc() {
			brisaro.TypedList<String> baseList = base.GetDesc();
			baseList.Add("MailChimpFilter");
			baseList.Add("MailChimpOrder");
			baseList.Add("MailChimpInsert");
			return baseList;
		}
	
		public override String convertFilter(String descString, brisaro.FilterContext filterContext) {
			// The handler's own tokens are tried first. A null or empty result, which
			// MailChimpFilter and unknown tokens always give, falls back to the base conversion.
			String returnString = filterToken(descString, filterContext);
			if (returnString == null || returnString.Length == 0) {
				returnString = base.convertFilter(descString, filterContext);
			}
			return returnString;
		}

		private String filterToken(String descString, brisaro.FilterContext filterContext) {
			brisaro.TypedList<brisaro.IResourceData> superColumns = filterContext.MetaData;
			culture = filterContext.Settings.GetValue("culture");
			if (brisaro.rsText.Compare(descString, "MailChimpFilter")) {
				brisaro.DEStringBuilder whereString = new brisaro.DEStringBuilder();

				// MailChimpFilter only validates the WHERE tree: BuildWhere throws on a filter
				// over a non-key column, and the token itself yields empty text.
				if (filterContext.Statement != null && filterContext.Statement.GetWhere() != null && filterContext.Statement.GetWhere().Expression != null) {
					BuildWhere(filterContext.Statement.GetWhere().Expression, filterContext.Parameters, whereString, superColumns);
				}
				return "";
			} else if (brisaro.rsText.Compare(descString, "MailChimpInsert")) {
				brisaro.DEStringBuilder insertString = new brisaro.DEStringBuilder();

				if (filterContext.Statement != null && filterContext.Statement.GetInsert() != null && filterContext.Statement.GetInsert().Values != null) {
					BuildJsonString(insertString, filterContext.Parameters, superColumns, filterContext.Statement.GetInsert().Values);
				}
				// Insert text is wrapped in braces with CRLF line breaks, so the result is a JSON
				// object even when no values were added.
				return "{\r\n" + insertString.ToString() + "\r\n}";
			}else if (brisaro.rsText.Compare(descString, "MailChimpOrder")) {
				// Uses the base orderby conversion and accepts only a single column; two or more
				// columns throw.
				String[] orders = brisaro.rsString.Split(base.convertFilter("orderby", filterContext), true, ",");
				if (orders.Length < 1) {
					return "";
				}else if (orders.Length > 1) {
					throw new brisaro.BrisaRoException("MailChimpException", "MailChimp only supports ORDER BY with one column at a time.");
				}
				
				String[] order = brisaro.rsString.Split(orders[0], true, " ");
				// The first word becomes sort_field, unquoted, and the second becomes sort_dir,
				// upper-cased. An order of name desc yields sort_field name and sort_dir DESC, as
				// JSON member text without braces.
				return "  \"sort_field\": \"" + brisaro.rsString.Unquote(order[0], false) + "\",\r\n  \"sort_dir\": \"" + order[1].Trim().ToUpper() + "\"";
			}else {
				return "";
			}
		}

		/// <summary>
		/// Walks the where expression tree and rejects filters on columns that are not keys.
		/// </summary>
		/// <param name="current"></param>
		/// <param name="parameters"></param>
		/// <param name="whereString"></param>
		/// <param name="metadata"></param>
		private void BuildWhere(brisaro.TreeNode current, brisaro.TypedList<brisaro.Parameter> parameters, brisaro.DEStringBuilder whereString, brisaro.TypedList<brisaro.IResourceData> metadata) {
			// ListNode branches are walked left, then right; any other node is read as a
			// BinaryNode comparison. Its left column is checked against the metadata ignoring
			// case, and a match whose ISKEY is not true throws. Only key columns, or columns
			// absent from the metadata, pass.
			if (current == null) {
				return;
			}else if (current is brisaro.ListNode) {
				brisaro.ListNode lnode = (brisaro.ListNode) current;

				BuildWhere(lnode.left, parameters, whereString, metadata);
				BuildWhere(lnode.right, parameters, whereString, metadata);
			}else {
				brisaro.BinaryNode next = (brisaro.BinaryNode) current;
				String operatorName = next.Operator.ToUpper();
				String columnName = next.LeftExpr.Name.ToLower();
				foreach (brisaro.IResourceData metaData in metadata) {
					if (metaData.GetProperty("ColumnName") == null || !metaData.GetProperty("ColumnName").ToLower().Equals(columnName) || metaData.GetProperty("ISKEY").ToLower().Equals("true")) {
						continue;
					}
					throw new brisaro.BrisaRoException("MailChimp Exception", "Filtering is not supported by the MailChimp 3.0 API at this time.");
				}
			}
		}

		/// <summary>
		/// Helper method that properly formats data types, nested paths and strings for the inserted values
		/// </summary>
		/// <param name="jsonBuilder"></param>
		/// <param name="parameters"></param>
		/// <param name="metaDatalist"></param>
		/// <param name="insertValues"></param>
		private void BuildJsonString(brisaro.DEStringBuilder jsonBuilder, brisaro.TypedList<brisaro.Parameter> parameters, brisaro.TypedList<brisaro.IResourceData> metaDatalist, brisaro.TypedList<brisaro.InsertValue> insertValues) {
			brisaro.ObjectMap nextLevelData = new brisaro.ObjectMap();
			String columnName;
			String jsonPath;
			String value;
			String dataType;
			bool nested;
			brisaro.Parameter parameter;
			String valueWrapper;
			String[] pathParts;
			brisaro.DEStringBuilder nestedBuilder;

			// Default values are skipped. Parameter values take the parameter's type, while
			// literal values keep the expression text.
			foreach (brisaro.InsertValue insertValue in insertValues) {
				if (insertValue is brisaro.DefaultValue)
					continue;

				columnName = insertValue.ColumnName;
				jsonPath = "";
				value = "";
				dataType = "";
				nested = false;

				if (insertValue.Expression.IsParameter() && parameters != null) {
					parameter = brisaro.ParameterTools.Find(parameters, insertValue.Expression.Text);
					if (parameter != null && parameter.Value != null) {
						value = parameter.Value.ToString();
						dataType = parameter.DataType.ToLower();
					}
				} else {
					value = insertValue.Expression.Text;
				}

				// When the column is found in the metadata, its datatype replaces any parameter
				// type, defaulting to string. An empty jsonpath ends the whole build at once, so
				// the values after it are not added.
				foreach (brisaro.IResourceData metaData in metaDatalist) {
					if (brisaro.rsCompare.EqualsIgnoreCase(metaData.GetProperty("ColumnName"), columnName)) {
						jsonPath = metaData.GetProperty("other:jsonpath");
						if (brisaro.rsString.IsNullOrEmpty(jsonPath))
							return;
						if (jsonPath.Contains("/"))
							nested = true;
						if (!brisaro.rsString.IsNullOrEmpty(metaData.GetProperty("datatype"))) {
							dataType = metaData.GetProperty("datatype").ToLower();
						} else {
							dataType = "string";
						}
						break;
					}
				}

				// Empty values are left out of the JSON.
				if (brisaro.rsString.IsNullOrEmpty(value))
					continue;

				// Only string values are quoted; every other type is written bare.
				valueWrapper = dataType.Equals("string") ? "\"" : "";

				// A path with a slash puts the value into a sub-object named by its first part,
				// keyed by the second part; any parts after the second are ignored. Example:
				// location/lat and location/lng with 1.5 and 2 become
				// "location":{"lat":1.5,"lng":2}, with keys lower-cased.
				if (nested) {
					pathParts = brisaro.rsString.Split(jsonPath, true, "/");
					if (nextLevelData.ContainsKey(pathParts[0])) {
						nestedBuilder = (brisaro.DEStringBuilder) nextLevelData.Get(pathParts[0]);
					} else {
						nestedBuilder = new brisaro.DEStringBuilder();
					}
					if (nestedBuilder.Size() > 0) {
						nestedBuilder.Append(",");
					}
					nestedBuilder.Append(String.Concat("\"", brisaro.rsString.Unquote(pathParts[1].ToLower(), false), "\":", valueWrapper, brisaro.rsString.Unquote(MakeJsonValue(value, dataType), false), valueWrapper));
					nextLevelData.Put(pathParts[0], nestedBuilder);
				} else {
					if (jsonBuilder.Size() > 0) {
						jsonBuilder.Append(",");
					}
					jsonBuilder.Append(String.Concat("\"", brisaro.rsString.Unquote(jsonPath.ToLower(), false), "\":", valueWrapper, brisaro.rsString.Unquote(MakeJsonValue(value, dataType), false), valueWrapper));
				}
			}

			// Sub-objects are written after all flat members, one for each first path part, in the
			// map's key order.
			brisaro.KeyIterator keyEnum = nextLevelData.Keys();
			while (keyEnum.HasNext()) {
				String key = (String) keyEnum.Next();
				if (jsonBuilder.Size() > 0) {
					jsonBuilder.Append(",");
				}
				jsonBuilder.Append(String.Concat("\"", brisaro.rsString.Unquote(key.ToLower(), false), "\":{", ((brisaro.DEStringBuilder) nextLevelData.Get(key)).ToString(), "}"));
			}
		}

		private String MakeJsonValue(String value, String dataType) {
			String returnValue = value;
			// Date types go through SqlTools parsing and conversion; any failure becomes a Failed
			// parsing date value error.
			if (dataType.StartsWith("date")) {
				brisaro.SqlTools sqlTools;
				try {
					sqlTools = brisaro.SqlTools.Parse(returnValue, false, true);
					returnValue = sqlTools.ConvertDate("", false);
				}catch (Exception) {
					throw new brisaro.BrisaRoException("Error", "Failed parsing date value [" + value + "]");
				}
			}else if (dataType.Equals("double")) {
				// Doubles are read in the configured culture, or the current one when none is set,
				// and written in the invariant culture: 1,5 under a culture with a comma decimal
				// becomes 1.5. Parse errors are not wrapped here.
				if (!brisaro.rsString.IsNullOrEmpty(culture)) {
					returnValue = Double.Parse(returnValue, System.Globalization.CultureInfo.GetCultureInfo(culture)).ToString(System.Globalization.CultureInfo.InvariantCulture);
				}else {
					returnValue = Double.Parse(returnValue, System.Globalization.CultureInfo.CurrentCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
			}else if (dataType.StartsWith("bool")) {
				// Boolean types are normalized to the words true or false.
				try {
					bool boolVal = brisaro.rsString.ToBool(value, false);
					returnValue = (boolVal) ? "true" : "false";
				}catch (Exception) {
					throw new brisaro.BrisaRoException("Error", "Failed parsing boolean value [" + value + "]");
				}
			}
			
			return returnValue;
		}
	}

	/// <summary>
	/// Factory for the MailChimp ADO.NET Filter
	/// </summary>	
	internal sealed class Rs_MailChimpAdoFilterFactory : brisaro.BrisaRoFilterFactory {

		public Rs_MailChimpAdoFilterFactory() {}

		/// <summary>
		/// Returns the filter for the MailChimp Adapter
		/// </summary>
		/// <returns></returns>
		public override brisaro.BrisaRoFilter GetBrisaRoFilter() {
			// Returns a new filter, and with it a new handler, on each call.
			return new MailChimpAdoFilter();
		}

	}

	/// <summary>
	/// Routine that performs the desired OAuth operation.
	/// </summary>
	internal class Rs_MailChimpAdo : brisaro.IRoutine, brisaro.IRecordset {

		#region Member variables and constructors
		/// <summary>
		/// Kept so AddData can pass each row on through the command.
		/// </summary>
		protected internal brisaro.ICmd cmd;
		protected internal string operation;

		public Rs_MailChimpAdo() {}
		#endregion

		#region IRoutine interface

		public string GetDesc() {
			brisaro.DEStringBuilder sb = new brisaro.DEStringBuilder();
			sb.Append("<rsb:info                     desc='Performs the desired stored procedure, after first setting up the connection.'>");
			sb.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.Append("<output name='id'             desc='Id of the returned entity.' />");
			sb.Append("<output name='*'              desc='Entities may be returned with many values.' />");
			sb.Append("</rsb:info>");
			return sb.ToString();
		}
		
		/// <summary>
		/// Perform the desired operation
		/// </summary>
		/// <param name="cmd"></param>
		/// <exception cref="brisaro.BrisaRoException"></exception>
		public void ExecuteOperation(brisaro.ICmd cmd) {
			// The operation name picks the OAuth routine; any other name throws before the OAuth
			// inputs are checked.
			operation = "";
			this.cmd = cmd;
			brisaro.IResourceData serverData = cmd.GetResourceData();
			serverData.CopyFrom(cmd.GetInputs());
			operation = cmd.GetProperty("Operation");

			brisaro.IRoutine sp;

			if (operation.Equals("mailchimpGetOAuthAccessToken")) {
				sp = new Rs_MailChimpAdo_GetOAuthAccessToken();
			}else if (operation.Equals("mailchimpGetUserAuthorizationURL")) {
				sp = new Rs_MailChimpAdo_GetOAuthAuthorizationUrl();
			}else {
				throw new brisaro.BrisaRoException("OAuthException", "Invalid operation name: [" + operation + "]");
			}

			// Inputs are verified before the routine runs, and each result row comes back through
			// AddData.
			rsOAuthTool.VerifyOAuthInputs(cmd, serverData);
			cmd.ExecuteSPWithResultSet(sp, serverData, this);
		}

		public void AddData(brisaro.IResourceData serverData) {
			// Maps each result row's token fields onto the OAuth output names; ExpiresIn is always
			// -1.
			serverData.SetProperty("OAuthAccessToken", serverData.GetProperty("oauthtoken"));
			serverData.SetProperty("OAuthRefreshToken", serverData.GetProperty("refresh_token"));
			serverData.SetProperty("ExpiresIn", "-1");
			cmd.Filter();
		}

		#endregion

	}

	/// <summary>
	/// MailChimp ADO.NET Registration and Metadata Settings
	/// </summary>
	internal class Rs_MailChimpAdos {
		#region Member variables and Constructors
		
		public static bool isInit;
		public static bool isInitialized;
		public static String[] initedForExtensions;
		public static String[] initTagList;
		public static brisaro.IMap<String, Type> routineDict;
		public static brisaro.IMap<String, Type> recordsetDict;
		public static brisaro.PData connectProps;

		// Initialize properties and the factory
		static Rs_MailChimpAdos(){
			// Runs once, before first use. It installs the filter factory and maps three routine
			// names to the types that run them. connectProps hides properties matching UseOAuth=*,
			// and recordsetDict is left null.
			isInit = false;
			isInitialized = false;
			initedForExtensions = new string[0];
			initTagList = new string[0];
			routineDict = new brisaro.IMap<String, Type>();
			recordsetDict = null;
			connectProps = new brisaro.PData();
			connectProps.HideProperties("UseOAuth=*");
			brisaro.Factory.SetFilterFactory(new Rs_MailChimpAdoFilterFactory());
			routineDict.Add("MELMETRO.MAILCHIMPADOOPS.OAUTH", typeof(Rs_MailChimpAdo));
			routineDict.Add("MELMETRO.MAILCHIMPADOOPS.TESTCONNECTION", typeof(Rs_MailChimpAdo_TestConnection));
			routineDict.Add("MELMETRO.MAILCHIMPADOOPS.EXECUTEOPERATION", typeof(Rs_MailChimpAdoOps));
		}

		public Rs_MailChimpAdos() {}

		#endregion
	}
	
	/// <summary>
	/// A routine to test the connection to MailChimp.
	/// </summary>
	internal class Rs_MailChimpAdo_TestConnection : brisaro.Rs_AdoOps, brisaro.IRoutine {

		public Rs_MailChimpAdo_TestConnection() {}

		/// <summary>
		/// Performs a test request against the MailChimp services to test if the connection is valid.
		/// </summary>
		/// <param name="cmd"></param>
		/// <exception cref="brisaro.BrisaRoException"></exception>
		public void ExecuteOperation(brisaro.ICmd cmd) {
			// Requires the OAuth inputs, then an API key containing a dash, then an OAuth access
			// token, checked in that order.
			serverData = cmd.GetResourceData();
			rsOAuthTool.VerifyOAuthInputs(cmd, serverData);
			
			string apikey = serverData.GetProperty("apikey");

			if (brisaro.rsString.IsNullOrEmpty(apikey)) {
				throw new brisaro.BrisaRoException("MailChimpError", "No API Key specified. The API Key is required for all requests to MailChimp.");	
			}else if (apikey.IndexOf('-') == -1) {
				throw new brisaro.BrisaRoException("MailChimpError", "Failed to get data center from API key: [" + apikey + "].");		
			}else if (brisaro.rsString.IsNullOrEmpty(serverData.GetProperty("oauthaccesstoken"))) {
				throw new brisaro.BrisaRoException("TestConnectionException", "The OAuth Token is required to retrieve data from MailChimp.");	
			}

			string dataCenter = "";
			try {
				dataCenter = brisaro.rsText.Substring(apikey, (apikey.LastIndexOf('-') + 1));
			}catch (Exception) {
				throw new brisaro.BrisaRoException("MailChimpError", "Failed to get data center from API key: [" + apikey + "].");	
			}
			
			serverData.SetProperty("datacenter", dataCenter);

			// A request for one list id is enough to show that the key, token and data center are
			// accepted.
			serverData.SetProperty("resource", "lists");
			serverData.SetProperty("xpath", "lists");
			serverData.SetProperty("fields", "lists.id");
			serverData.SetProperty("columns", "id");
			serverData.SetProperty("columnxpaths", "id");
			serverData.SetProperty("aggregates", "");
			serverData.SetProperty("aggregatexpaths", "");
			serverData.SetProperty("count", "1");

			// success is set only when the query returns without error. A BrisaRoException is
			// rethrown as a TestConnectionException with the same message; other exception types
			// pass through unchanged.
			try {
				cmd.ExecuteSP(new Rs_MailChimpAdo_MailChimpQuery(), serverData);
				cmd.SetProperty("success", "true");
				cmd.Filter();
			}catch (brisaro.BrisaRoException e) {
				throw new brisaro.BrisaRoException("TestConnectionException", e.Message);
			}
		}

		/// <summary>
		/// Returns the description of the routine
		/// </summary>
		/// <returns></returns>
		public string GetDesc() {
			brisaro.DEStringBuilder sb = new brisaro.DEStringBuilder();
			sb.Append("<rsb:info                     desc='Test the connection to MailChimp.'>");
			sb.Append("<output name='success'        desc='Whether the test was successful or not.' />");
			sb.Append("</rsb:info>");
			return sb.ToString();
		}

	}

	/// <summary>
	/// General helper class for common MailChimp needs.
	/// </summary>
	internal class Rs_MailChimpAdoBase {

		#region Member variables and Constructors
		
		/// <summary>
		/// True if we want to retrieve only selected fields, false if we want to retrieve all available
		/// </summary>
		private bool specifySelect = false;
		
		/// <summary>
		/// Creates a MailChimpAdoBase, which is not meant to be used outside the framework.
		/// </summary>
		public Rs_MailChimpAdoBase(){}

		#endregion

		/// <summary>
		/// Sets whether or not specifying fields is enabled
		/// </summary>
		/// <param name="enabledBool"></param>
		protected internal void SetSpecifyEnabled(bool enabledBool) {
			specifySelect = enabledBool;
		}

		/// <summary>
		/// Is the module enabled
		/// </summary>
		/// <returns></returns>
		protected internal bool IsSpecifyEnabled() {
			bool result = specifySelect;
			return result;
		}

		/// <summary>
		/// Converts a map with a key to one that will be case insensitive
		/// </summary>
		/// <param name="originalMap"></param>
		/// <returns></returns>
		protected internal static brisaro.IMap<String, brisaro.DEStringBuilder> InsensitiveConvert(brisaro.IMap<String, brisaro.DEStringBuilder> originalMap) {
			brisaro.IMap<String, brisaro.DEStringBuilder> map = new brisaro.IMap<String, brisaro.DEStringBuilder>();

			brisaro.KeyIterator keyEnum = originalMap.Keys();
			while (keyEnum.HasNext()) {
				String nextKey = (String) keyEnum.Next();
				map.Add(nextKey.ToLower(), originalMap.Get(nextKey));
			}
			return map;
		}

		/// <summary>
		/// Converts a map with a key to one that will be case insensitive
		/// </summary>
		/// <param name="originalMap"></param>
		/// <returns></returns>
		protected internal static brisaro.IMap<String, brisaro.ValueList<String>> InsensitiveConvertList(brisaro.IMap<String, brisaro.ValueList<String>> originalMap) {
			brisaro.IMap<String, brisaro.ValueList<String>> map = new brisaro.IMap<String, brisaro.ValueList<String>>();

			brisaro.KeyIterator keyEnum = originalMap.Keys();
			while (keyEnum.HasNext()) {
				String nextKey = (String) keyEnum.Next();
				map.Add(nextKey.ToLower(), originalMap.Get(nextKey));
			}
			return map;
		}

		/// <summary>
		/// Retrieves the resource data of the command, carrying over the metadata when specifying fields is enabled
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="serverData"></param>
		/// <returns></returns>
		protected internal brisaro.IResourceData BuildTableResource(brisaro.ICmd cmd, brisaro.IResourceData serverData) {
			// Only when field selection is enabled is the metadata captured before serverData is
			// replaced by the command's resource data, then reapplied with results switched on.
			brisaro.ObjectMap actualData = null;
			if (specifySelect) {
				actualData = (brisaro.ObjectMap) serverData.GetMetaData();
			}
			serverData = cmd.GetResourceData();
			if (specifySelect) {
				serverData.SetResults(true);
				serverData.SetResults(actualData);
			}
			return serverData;
		}

		/// <summary>
		/// Returns whether the resource has columns or properties
		/// </summary>
		/// <param name="resourceData"></param>
		/// <returns></returns>
		protected internal bool IsRsrcProps(brisaro.IResourceData resourceData) {
			// With field selection enabled, the answer rests on the column count; otherwise it
			// rests on the number of property names.
			bool rrspec = false;
			if (specifySelect) {
				brisaro.ObjectList columns = (brisaro.ObjectList) resourceData.GetColumns();
				if (columns.Count() > 0) {
					rrspec = true;
				}
			} else if (resourceData.GetPropertyNames().Length > 0) {
				rrspec = true;
			}
			return rrspec;
		}
	}
}
