/*
 * Runs one read or write request against a remote REST service for the entity and action named in
 * the inputs. Execute merges settings into the parameters and restores paging state from
 * rows@next. It may authenticate, loads the column metadata, and builds query-string or JSON
 * request parameters before submitting a child operation with itself as the response handler.
 * HandleResponse branches on the shared Phase field to store a token, collect batch results,
 * gather lead ids or push output rows, so Phase must be set before each Submit. Batch writes read
 * their rows from a temp table and write per-row outcomes to LastResultInfo.
 */
using System;
using System.Text;

namespace CertificateHelpers
{
	internal class MarketoQueryExecutor : ConnectorBase, IOperation
	{
		/// <summary>
		/// Assigned at the start of Execute; every helper reads it, so the helpers only work after
		/// Execute has set it.
		/// </summary>
		protected internal RequestContext Host;

		protected internal string EntityName = "";
		protected internal string ActionName = "";

		/// <summary>
		/// Maps each lower-cased column name to its position in Columns, so buildInsertParams can
		/// look up that column's metadata.
		/// </summary>
		internal StringMap<string, int> ColumnIndex = new StringMap<string, int>();
		/// <summary>
		/// Maps each lower-cased column name to the same name with only its first letter lowered,
		/// e.g. "FirstName" gives "firstName"; used as request parameter and JSON field names.
		/// </summary>
		internal StringMap<string, string> ColumnNames = new StringMap<string, string>();

		/// <summary>
		/// Column metadata records; the attributes read are columnName, datatype, isreadonly and
		/// the other:* keys (xpath, attribName, filterable, filterOnly).
		/// </summary>
		protected internal AttributeBag[] Columns;

		internal static byte[] Buffer;

		/// <summary>
		/// Returns information about this RSB to the framework.
		/// </summary>
		public string GetDescription()
		{
			// Builds a fixed descriptor from literal markup; it reads no state.
			StringBuilder sb = new StringBuilder();
			sb.Append("<rsb:info" +
				          "                    desc='Performs the desired procedure, setting up the connection first.'>");
			sb.Append("<input name='*'" +
				          "              desc='Inputs may vary for various operations.' />");
			sb.Append("<output name='id'" +
				          "            desc='Id of the returned entity.' />");
			sb.Append("<output name='*'" +
				          "             desc='Entities may be returned with many values.' />");
			sb.Append("</rsb:info>");
			return sb.ToString();
		}

		/// <summary>
		/// The procedure can execute any size query, including inserts, updates, and deletes.
		/// </summary>
		public void Execute(RequestContext context)
		{
			this.Host = context;
			AttributeBag inputParams = Host.GetParameters();
			// Also, add the settings as parameters.
			inputParams.CopyFrom(Host.GetSettings());

			// rows@next has the form count|pageToken, optionally followed by
			// |moreAvailableRows|remainingIDs, as written by HandleResponse. For "25|abc",
			// ItemCount becomes 25 and nextPageToken=abc is sent; a four-part value also restores
			// the pending lead-id state.
			if (!ValueHelper.IsEmpty(inputParams.GetAttr("rows@next"))) {
				string[] tokens = ValueHelper.Split(inputParams.GetAttr("rows@next"), "|");
				ItemCount = ValueHelper.ToInt(tokens[0], 0);
				// If tokens[1] (nextPageToken) is populated, set the QueryParamName/Value
				if (tokens[1].Length > 0) {
					inputParams.AppendAttr("QueryParamName", "nextPageToken");
					inputParams.AppendAttr("QueryParamValue", tokens[1]);
				}
				
				if (tokens.Length == 4) {
					moreAvailableRows = tokens[2];
					remainingIDs.SetLength(0);
					remainingIDs.Append(tokens[3]);
				}
			}
			
			ConnectionHelper.CopyConnectionAttributes(Host, inputParams);
			// Assign the OAuthAccessToken if it exists.
			ILanguageService tot = (ILanguageService)Host.GetProcessorFor("language.service");
			// Phase 1 makes HandleResponse store the returned token in accessToken, which is then
			// passed on and saved in the _connection attributes.
			if (!ValueHelper.IsEmpty(inputParams.GetAttr("token"))) {
				Phase = 1;
				Host.Submit(new MarketoAuthenticateOperation(), inputParams, this);
				inputParams.AppendAttr("token", accessToken);
				tot.GetAttrs("_connection").SetAttr("_oauthaccesstoken", accessToken);
			}
			
			EntityName = ValueHelper.GetOrDefault(inputParams.GetAttr("Entity"), "");
			ActionName = ValueHelper.GetOrDefault(inputParams.GetAttr("Action"), "");

			// Back to Phase 0 so that later responses are treated as output rows.
			Phase = 0;
			// Create the record used to retrieve the column list.
			AttributeBag collItemBase = Host.GetParameters();
			AttributeBag sqlHeaders = tot.GetAttrs("_query");
			AttributeBag updateHeaders = tot.GetAttrs("_update");
			AttributeBag queryParams = tot.GetAttrs("_where");
			collItemBase.SetAttr("query:table", ValueHelper.GetOrDefault(sqlHeaders.GetAttr("Table"), ""));
			collItemBase.SetAttr("connectionobject", ValueHelper.GetOrDefault(inputParams.GetAttr("connectionobject"), ""));
			// The column list is fetched for the table named in the _query attributes;
			// createColumnPositionEntries needs Columns to be filled first.
			Columns = Host.ExtractChildren(new ColumnListRequest(), collItemBase);
			
			createColumnPositionEntries();
			
			TempTableManager dsg = new TempTableManager(Host);
			if (StringHelper.EqualsIgnoreCase(ActionName, "Get")) {
				AttributeCopier.CopyAttributes(sqlHeaders, inputParams, new string[] {"Where", "IncludeAttributes", "Limit"});
				// The page size is capped by the rows still allowed. With MaxOutputItems 100,
				// ItemCount 80 and BatchSize 50, batchSize=20 is sent. When ItemCount has already
				// reached the maximum, no batchSize is added.
				if (!ValueHelper.IsEmpty(inputParams.GetAttr("MaxOutputItems"))) {
					MaxItems = ValueHelper.ToInt(inputParams.GetAttr("MaxOutputItems"), -1);
					if (MaxItems - ItemCount > 0) {
						int batchSize = ValueHelper.ToInt(inputParams.GetAttr("BatchSize"), -1);
						inputParams.AppendAttr("QueryParamName", "batchSize");
						inputParams.AppendAttr("QueryParamValue", batchSize < MaxItems - ItemCount ? ValueHelper.IntToString(batchSize) : ValueHelper.IntToString(MaxItems - ItemCount));
					}
				} else if(!ValueHelper.IsEmpty(inputParams.GetAttr("BatchSize"))) {
					inputParams.AppendAttr("QueryParamName", "batchSize");
					inputParams.AppendAttr("QueryParamValue", inputParams.GetAttr("BatchSize"));
				}
				if(StringHelper.EqualsIgnoreCase(EntityName, "Leads")) {
					// For "*", a comma list of fields is built from the column metadata.
					// filterOnly columns are skipped, and an xpath is used only when it has no
					// '/'. Columns whose xpath contains '/' are left out, and columnName is used
					// when there is no xpath.
					if(inputParams.GetAttr("IncludeAttributes").Equals("*")) {
						TextBuilder tempFSB = new TextBuilder();
						foreach(AttributeBag col in Columns) {
							if(!ValueHelper.ToBool(col.GetAttr("other:filterOnly"), false)) {
								if(!ValueHelper.IsEmpty(col.GetAttr("other:xpath"))) {
									if(col.GetAttr("other:xpath").IndexOf('/') < 0) {
										if(tempFSB.Length() > 0) {
											tempFSB.Append(",");
										}
										tempFSB.Append(col.GetAttr("other:xpath"));
									}
								} else {
									if(tempFSB.Length() > 0) {
										tempFSB.Append(",");
									}
									tempFSB.Append(col.GetAttr("columnName"));
								}
							}
						}
						inputParams.AppendAttr("QueryParamName", "fields");
						inputParams.AppendAttr("QueryParamValue", tempFSB.ToString());
					} else {
						inputParams.AppendAttr("QueryParamName", "fields");
						inputParams.AppendAttr("QueryParamValue", inputParams.GetAttr("IncludeAttributes"));
					}
				} else if(StringHelper.EqualsIgnoreCase(EntityName, "Activities") || StringHelper.EqualsIgnoreCase(EntityName, "LeadChanges")) {
					// Fallback since-time used when no ActivityDate filter is present. Where
					// filters are ';'-separated "name[op]value" items. For "ActivityDate[op]X|Y"
					// the value X is used: the text after ']' is cut at a '|' found past its first
					// character.
					string activityDateSince = "1000-01-01T00:00:00-00:00";
					string[] tempAL = ValueHelper.Split(ValueHelper.GetOrDefault(inputParams.GetAttr("Where"), ""), ";");
					foreach(string filter in tempAL) {
						if(filter.ToLower().StartsWith("activitydate")) {
							activityDateSince = filter.Substring(filter.IndexOf(']') + 1);
							if(activityDateSince.IndexOf('|') > 0) {
								activityDateSince = activityDateSince.Remove(activityDateSince.IndexOf('|'));
							}
						}
					}
					// A paging token is fetched only on the first page; later pages already carry
					// one from rows@next.
					this.getPagingToken(inputParams, activityDateSince);
					if(!ValueHelper.IsEmpty(inputParams.GetAttr("ActivityTypeId"))) {
						inputParams.AppendAttr("QueryParamName", "activityTypeIds");
						inputParams.AppendAttr("QueryParamValue", inputParams.GetAttr("ActivityTypeId"));
					}
				}
				// Order matters: buildFilter may replace Resource or add filter parameters, and
				// writeQueryColumnEntries adds the response mapping. Only then is the query
				// submitted, and its rows reach HandleResponse in Phase 0.
				this.buildFilter(inputParams);
				writeQueryColumnEntries(inputParams);
				Host.Submit(new RestQueryOperation(), inputParams, this);
			
			} else if (StringHelper.EqualsIgnoreCase(ActionName, "Post")) {
				// Support the Batch operation (for inserts only).
				if (TempTableManager.GetSelectKind(sqlHeaders) ==
					 (TempTableManager.OperationKind.Insert)) {
					// Phase 2 makes HandleResponse copy each response into BatchResults.
					// Temp-table row i supplies the values for Row[i] in the request.
					Phase = 2;
					AttributeBag[] keyFilter;
					keyFilter = dsg.SelectAll(sqlHeaders.GetAttr("TempSelectTable"), "", true);
					for (int i = 0; i < keyFilter.Length; i++) {
						buildInsertParams(inputParams, keyFilter[i], i);
					}
					// Suppress the error.
					inputParams.SetAttr("ErrorOnReason", "FALSE");
					// Cleared before the submit so that BatchResults holds only this call's
					// results.
					BatchResults.Clear();
				} else {
					buildInsertParams(inputParams, updateHeaders);
				}
				
				inputParams.SetAttr("Operation", "INSERT");
				Host.Submit(new MarketoRestWriter(), inputParams, this);
				// A batch yielding no results raises an error. Otherwise the temp table is
				// dropped, the results are written to LastResultInfo and Phase is reset.
				if (Phase == 2) {
					if (BatchResults.Size() == 0) {
						throw new MarketoException("Unable to process the batch operation!");
					}
					dsg.DropTable(sqlHeaders.GetAttr("TempSelectTable"));
					writeOutResults(BatchResults);
					Phase = 0;
				}
			
			} else if (StringHelper.EqualsIgnoreCase(ActionName, "Merge")) {
				// Support the Batch operation (for inserts and updates only)
				if (TempTableManager.GetSelectKind(sqlHeaders) ==
					 (TempTableManager.OperationKind.Merge)) {
					Phase = 2;
					AttributeBag[] keyFilter;
					keyFilter = dsg.SelectAll(sqlHeaders.GetAttr("TempSelectTable"), "", true);
					for (int i = 0; i < keyFilter.Length; i++) {
						buildInsertParams(inputParams, keyFilter[i], i);
					}
					// Suppress the error.
					inputParams.SetAttr("ErrorOnReason", "FALSE");
					BatchResults.Clear();
				} else {
					// Both bags start at row 0, so the new values and the where-clause values land
					// in the same Row[0] entry unless a '#n' suffix says otherwise.
					buildInsertParams(inputParams, updateHeaders);
					buildInsertParams(inputParams, queryParams);
				}
				
				inputParams.SetAttr("Operation", "UPDATE");
				Host.Submit(new MarketoRestWriter(), inputParams, this);
				if (Phase == 2) {
					if (BatchResults.Size() == 0) {
						throw new MarketoException("Unable to process the batch operation!");
					}
					dsg.DropTable(sqlHeaders.GetAttr("TempSelectTable"));
					writeOutResults(BatchResults);
					Phase = 0;
				}
			
			} else if (StringHelper.EqualsIgnoreCase(ActionName, "Delete")) {
				// Support the Batch operation (for deletes only)
				if (TempTableManager.GetSelectKind(sqlHeaders) ==
					 (TempTableManager.OperationKind.Delete)) {
					Phase = 2;
					AttributeBag[] keyFilter;
					keyFilter = dsg.SelectAll(sqlHeaders.GetAttr("TempSelectTable"), "", true);
					for (int i = 0; i < keyFilter.Length; i++) {
						buildInsertParams(inputParams, keyFilter[i], i);
					}
					// Suppress the error.
					inputParams.SetAttr("ErrorOnReason", "FALSE");
					BatchResults.Clear();
				} else {
					// Without a batch table, each Where item "Col[op]value" becomes a lower-cased
					// column entry holding the text after ']'. For example, "Id[=]5" gives id=5,
					// which buildInsertParams then writes as a row.
					AttributeCopier.CopyAttributes(sqlHeaders, inputParams, new string[] {"Where"});
					AttributeBag filterParams = Host.GetParameters();
					filterParams.UseVectorItem(true);
					string[] keyFilter;
					keyFilter = ValueHelper.Split(inputParams.GetAttr("Where"), ";");
						
					if(keyFilter != null) {
						foreach(string filter in keyFilter) {
							string colName = StringHelper.Substring(filter, 0, filter.IndexOf('[')).ToLower();
							filterParams.AppendAttr(colName, StringHelper.Substring(filter, filter.IndexOf(']') + 1));
						}
					}
					buildInsertParams(inputParams, filterParams);
				}
				
				inputParams.SetAttr("Operation", "DELETE");
				Host.Submit(new MarketoRestWriter(), inputParams, this);
				if (Phase == 2) {
					if (BatchResults.Size() == 0) {
						throw new MarketoException("Unable to process the batch operation!");
					}
					dsg.DropTable(sqlHeaders.GetAttr("TempSelectTable"));
					writeOutResults(BatchResults);
					Phase = 0;
				}
			
			} else {
				// Any other action, including an empty one, is rejected before anything is
				// submitted.
				throw new MarketoException("Only Get, Post, Merge, and Delete are valid actions.");
			}
		}
		
		/// <summary>
		/// -1 means no output limit.
		/// </summary>
		protected internal int MaxItems = -1;
		/// <summary>
		/// Counts rows output across pages and is restored from rows@next, so MaxItems applies to
		/// the whole result, not one page.
		/// </summary>
		protected internal int ItemCount = 0;
		/// <summary>
		/// Comma-separated lead ids that are known but not yet queried; they are carried between
		/// pages through rows@next.
		/// </summary>
		private TextBuilder remainingIDs = new TextBuilder();
		
		/// <summary>
		/// Selects the HandleResponse branch: 0 outputs rows, 1 stores the access token, 2 collects
		/// batch results, 3 collects lead ids.
		/// </summary>
		protected internal int Phase = 0;
		protected internal RecordCollection<AttributeBag> BatchResults = new RecordCollection<AttributeBag>();
		
		/// <summary>
		/// Fills both lookup maps keyed by lower-cased column name, e.g. "FirstName" gives key
		/// "firstname" with index i and notation "firstName".
		/// </summary>
		private void createColumnPositionEntries() {
			for(int i = 0; i < Columns.Length; ++i) {
				ColumnIndex.Put(Columns[i].GetAttr("columnName").ToLower(), i);
				ColumnNames.Put(Columns[i].GetAttr("columnName").ToLower(), toQueryNotation(Columns[i].GetAttr("columnName")));
			}
		}
		
		/// <summary>
		/// With a Where clause, LeadChanges requires the text "fields" somewhere in it. Leads allow
		/// a single filter, where listid or programid (one value only) change the Resource path and
		/// other columns become filterType/filterValues. For other entities, each comma-separated
		/// value becomes its own parameter, e.g. "Id[=]1,2" sends id=1 and id=2.
		/// </summary>
		private void buildFilter(AttributeBag inputParams) {
			if(!ValueHelper.IsEmpty(inputParams.GetAttr("Where"))) {
				string[] filterList = ValueHelper.Split(inputParams.GetAttr("Where"), ";");
				if(StringHelper.EqualsIgnoreCase(EntityName, "LeadChanges") && !inputParams.GetAttr("Where").ToLower().Contains("fields")) {
					throw new MarketoException2("MarketoADO", "The Fields filter must be specified for the Activities_LeadChanges table.");
				}
				
				if(EntityName.Equals("Leads")) {
					if(filterList.Length > 1) {
						throw new MarketoException2("MarketoADO", "Only one filter can be used at a time for the Leads table.");
					}
					String filterColumn = filterList[0].Substring(0, filterList[0].IndexOf('['));
					String filterValues = filterList[0].Substring(filterList[0].IndexOf(']') + 1);
					if(StringHelper.EqualsIgnoreCase(filterColumn, "listid")) {
						if(filterValues.IndexOf(',') > 0) {
							throw new MarketoException2("MarketoADO", "Only one ListId value can be specified as a filter.");
						}
						inputParams.SetAttr("Resource", "/list/" + filterValues + "/leads.json");
					} else if(StringHelper.EqualsIgnoreCase(filterColumn, "programid")) {
						if(filterValues.IndexOf(',') > 0) {
							throw new MarketoException2("MarketoADO", "Only one ProgramId value can be specified as a filter.");
						}
						inputParams.SetAttr("Resource", "/leads/programs/" + filterValues + ".json");
					} else {
						inputParams.AppendAttr("QueryParamName", "filterType");
						inputParams.AppendAttr("QueryParamValue", filterColumn);
						inputParams.AppendAttr("QueryParamName", "filterValues");
						inputParams.AppendAttr("QueryParamValue", filterValues);
					}
					
				} else {
					foreach(string filter in filterList) {
						string colName = StringHelper.Substring(filter, 0, filter.IndexOf('[')).ToLower();
						string[] colValues = ValueHelper.Split(StringHelper.Substring(filter, filter.IndexOf(']') + 1), ",");
						foreach(string colVal in colValues) {
							inputParams.AppendAttr("QueryParamName", ColumnNames.Get(colName));
							inputParams.AppendAttr("QueryParamValue", colVal);
						}
					}
				}
			} else {
				// Without a filter, Leads are read by id through the SOAPEndpoint setting. More
				// ids are fetched when fewer than 300 are pending and either more rows exist or
				// none are pending. Each request takes the first 300, e.g. 450 pending ids send
				// 300 and keep 150 in remainingIDs.
				if(EntityName.Equals("Leads")) {
					if(!ValueHelper.IsEmpty(Host.GetSetting("SOAPEndpoint"))) {
						string[] leadIDList = ValueHelper.Split(remainingIDs.ToString(), ",");
						if(leadIDList.Length < 300 && (!ValueHelper.IsEmpty(moreAvailableRows) || remainingIDs.Length() == 0)) {
							getRemainingLeadIDs();
							leadIDList = ValueHelper.Split(remainingIDs.ToString(), ",");
						}
						TextBuilder tempIDs = new TextBuilder();
						remainingIDs.SetLength(0);
						for(int i = 0; i < leadIDList.Length; i++) {
							if(i < 300) {
								if(tempIDs.Length() > 0) {
									tempIDs.Append(",");
								}
								tempIDs.Append(leadIDList[i]);
							} else {
								if(remainingIDs.Length() > 0) {
									remainingIDs.Append(",");
								}
								remainingIDs.Append(leadIDList[i]);
							}
						}
						inputParams.AppendAttr("QueryParamName", "filterType");
						inputParams.AppendAttr("QueryParamValue", "id");
						inputParams.AppendAttr("QueryParamName", "filterValues");
						inputParams.AppendAttr("QueryParamValue", tempIDs.ToString());
					} else {
						throw new MarketoException2("MarketoADO", "A filter or the SOAP connection properties must be specified when querying the " + EntityName + " table.");						
					}
				}
			}
		}
		
		/// <summary>
		/// Columns with an xpath map that JSON response path to their column name. Columns with
		/// only other:attribName set colAttributeName# and colName# instead.
		/// </summary>
		private void writeQueryColumnEntries(AttributeBag inputParams) {
			foreach(AttributeBag col in Columns) {
				if(!ValueHelper.IsEmpty(col.GetAttr("other:xpath"))) {
					inputParams.AppendAttr("JSONResponsePath", col.GetAttr("other:xpath"));
					inputParams.AppendAttr("JSONResponseAttrName", col.GetAttr("columnName"));
				} else if (! ValueHelper.IsEmpty(col.GetAttr("other:attribName"))) {
					inputParams.SetAttr("colAttributeName#", col.GetAttr("other:attribName"));
					inputParams.SetAttr("colName#", col.GetAttr("columnName"));
				}
			}
		}
		
		private void buildInsertParams(AttributeBag inputParams, AttributeBag insertCols) {
			buildInsertParams(inputParams, insertCols, 0);
		}
		
		/// <summary>
		/// For Leads writes other than Delete, the action (InsertAction or createOrUpdate) is
		/// added, plus lookupField=id for Merge. Each attribute must hold one value, and a "#n"
		/// suffix picks the start row instead of startRow. Columns not in ColumnIndex are ignored,
		/// filterOnly columns go to /json/name, and read-only non-filterable ones are skipped. For
		/// other columns, comma-split values fill consecutive rows, e.g. "Email#2" holding "a,b"
		/// gives Row[2]/email=a and Row[3]/email=b.
		/// </summary>
		private void buildInsertParams(AttributeBag inputParams, AttributeBag insertCols, int startRow) {
			if(StringHelper.EqualsIgnoreCase(EntityName, "Leads") && !StringHelper.EqualsIgnoreCase(ActionName, "Delete")) {
				inputParams.AppendAttr("JSONRequestPath", "/json/action");
				inputParams.AppendAttr("JSONRequestValue", ValueHelper.GetOrDefault(inputParams.GetAttr("InsertAction"), "createOrUpdate"));
				if(StringHelper.EqualsIgnoreCase(ActionName, "Merge")) {
					inputParams.AppendAttr("JSONRequestPath", "/json/lookupField");
					inputParams.AppendAttr("JSONRequestValue", "id");
				}
			}
			string[] allCols = insertCols.ListAttrs();
			for (int i = 0; i < allCols.Length; i++) {
				string colname = allCols[i];
				if (insertCols.GetAttrCount(colname) > 1) {
					throw new MarketoException2("MarketoADO", "If you wish to update multiple " +
						"line items, you must use the hash notation; for example, " +
						"LineItem_Description#1 or LineItem_Description#2.");
				}
				string acolname = colname;
				int num = startRow;
				int loc = acolname.IndexOf("#");
				if (loc >= 0) {
					num = ValueHelper.ToInt(acolname.Substring(loc + 1), 0);
					acolname = acolname.Remove(loc);
				}
				acolname = acolname.ToLower();
				string nleadname = toQueryNotation(ColumnNames.Get(acolname));
				if (ColumnIndex.ContainsKey(acolname)) {
					int joneind = ColumnIndex.Get(acolname);
					string jtype = Columns[joneind].GetAttr("datatype");
					bool readonly_Renamed = ValueHelper.ToBool(Columns[joneind].GetAttr("isreadonly"), false);
					bool filterable = ValueHelper.ToBool(Columns[joneind].GetAttr("other:filterable"), false);
					bool filterOnly = ValueHelper.ToBool(Columns[joneind].GetAttr("other:filterOnly"), false);
					if(filterOnly) {
						inputParams.AppendAttr("JSONRequestPath", "/json/" + nleadname);
						inputParams.AppendAttr("JSONRequestValue", insertCols.GetAttr(nleadname));
					} else if (readonly_Renamed && !filterable) {
					} else {
						String[] tempIDs = ValueHelper.Split(insertCols.GetAttr(nleadname), ",");
						foreach(String tempID in tempIDs) {
							inputParams.AppendAttr("JSONRequestPath", "/json/input/Row[" + num + "]/" + nleadname);
							// date columns are sent as yyyy-MM-dd and datetime columns in the
							// parser's default format; other types are sent unchanged.
							if (StringHelper.EqualsIgnoreCase(jtype, "date")) {
								inputParams.AppendAttr("JSONRequestValue", getSqlValueFromInputString(tempID, true));
							} else if (StringHelper.EqualsIgnoreCase(jtype, "datetime")) {
								inputParams.AppendAttr("JSONRequestValue", getSqlValueFromInputString(tempID, false));
							} else {
								inputParams.AppendAttr("JSONRequestValue", tempID);
							}
							num++;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Recreates LastResultInfo with an Id column plus whatever AppendResultInfo adds, then
		/// finds each output column's position by name. A row succeeds when reasoncode is absent or
		/// "0"; a success with no message gets "Success!", while any non-zero code gives False and
		/// an empty default message.
		/// </summary>
		private void writeOutResults(RecordCollection<AttributeBag> results) {
			// Create the output result table.
			TempTableManager dsg = new TempTableManager(Host);
			ColumnDefinition[] resultColumns = new[] {new ColumnDefinition("Id", "VARCHAR", 30)};
			dsg.DropTable("LastResultInfo");
			ColumnDefinition[] retColumns = dsg.AppendResultInfo(resultColumns);
			int colID = -1;
			int success = -1;
			int errorCode = -1;
			int errorStatus = -1;
			int errorReason = -1;
			for (int i = 0; i < retColumns.Length; i++) {
				if (retColumns[i].GetName().Equals("Id")) {
					colID = i;
				} else if (retColumns[i].GetName().Equals("Success")) {
					success = i;
				} else if (retColumns[i].GetName().Equals("ErrorStatusCode")) {
					errorCode = i;
				} else if (retColumns[i].GetName().Equals("ErrorMessage")) {
					errorStatus = i;
				} else if (retColumns[i].GetName().Equals("ErrorDescription")) {
					errorReason = i;
				}
			}
			foreach (AttributeBag procTemp in results) {
				string[] values = new string[retColumns.Length];
				string id = procTemp.GetAttr("id");
				string status = procTemp.GetAttr("status");
				string reasonCode = ValueHelper.GetOrDefault(procTemp.GetAttr("reasoncode"), "0");
				string isSuccess = reasonCode.Equals("0") ? "True" : "False";
				String reasonMessage = ValueHelper.GetOrDefault(procTemp.GetAttr("reasonmessage"), ValueHelper.ToBool(isSuccess, false) ? "Success!" : "");
				values[colID] = id;
				values[success] = isSuccess;
				values[errorCode] = reasonCode;
				values[errorStatus] = status;
				values[errorReason] = reasonMessage;
				// Write out the values to the table.
				dsg.InsertRow("LastResultInfo", retColumns, values);
			}
		}
		
		/// <summary>
		/// Asks the paging-token resource for a token valid since sinceTime, or since the fallback
		/// time when that is empty. The call throws when no token comes back, and it adds nothing
		/// when rows@next is already set.
		/// </summary>
		private void getPagingToken(AttributeBag inputParams, string sinceTime) {
			// If the rows@next is empty, it means that we're at the first instance
			// of query execution and we need to determine a token from the service.
			if(ValueHelper.IsEmpty(inputParams.GetAttr("rows@next"))) {
				AttributeBag tokenParams = Host.GetParameters();
				ConnectionHelper.CopyConnectionAttributes(Host, tokenParams);
				tokenParams.AppendAttr("Resource", "/activities/pagingtoken.json");
				tokenParams.AppendAttr("RepeatElement", "/json");
				tokenParams.AppendAttr("JSONResponsePath", "/json/nextPageToken");
				tokenParams.AppendAttr("JSONResponseAttrName", "nextPageToken");
				tokenParams.AppendAttr("QueryParamName", "sinceDatetime");
				tokenParams.AppendAttr("QueryParamValue", sinceTime.Length > 0 ? sinceTime : "1000-01-01T00:00:00-00:00");
				AttributeBag[] nextPageNode = Host.ExtractChildren(new RestQueryOperation(), tokenParams);
				if(nextPageNode.Length == 0 || ValueHelper.IsEmpty(nextPageNode[0].GetAttr("nextpagetoken"))) {
					throw new MarketoException2("MarketoADO", "Failed to retrieve the paging token for activities.");
				}
				inputParams.AppendAttr("QueryParamName", "nextPageToken");
				inputParams.AppendAttr("QueryParamValue", nextPageNode[0].GetAttr("nextpagetoken"));
			}
		}

		/// <summary>
		/// Lowers only the first character, so the name must be non-empty.
		/// </summary>
		private static string toQueryNotation(string name) {
			return char.ToLower(name[0]) + StringHelper.Substring(name, 1);
		}

		/// <summary>
		/// A parse failure is rethrown with the offending value in its message; dateOnly drops the
		/// time part.
		/// </summary>
		private static string getSqlValueFromInputString(string value, bool dateOnly) {
			DateParser parsed = null;
			try {
				parsed = DateParser.Parse(value);
			} catch (MarketoException2) {
				throw new MarketoException2("MarketoQueryItemImpl", "Invalid Datetime format specified (" + value + ")");
			}
			if (dateOnly) {
				return parsed.Format("yyyy-MM-dd");
			}
			return parsed.Format("");
		}

		/// <summary>
		/// Runs a child request in Phase 3, so each returned record appends its id to remainingIDs.
		/// When moreAvailableRows is set it is passed on as ItemCount|moreAvailableRows so that the
		/// child continues where it stopped. Phase returns to 0 afterwards.
		/// </summary>
		private void getRemainingLeadIDs() {
			AttributeBag leadParams = Host.GetParameters();
			leadParams.CopyFrom(Host.GetSettings());
			leadParams.AppendAttr("GetLeadIdsForRest", "true");
			leadParams.AppendAttr("SOAPOperation", "GetMultipleLeads");
			if (!ValueHelper.IsEmpty(moreAvailableRows)) {
				leadParams.SetAttr("rows@next", ItemCount + "|" + moreAvailableRows);
			}
			Phase = 3;
			Host.Submit(new MarketoDescribedOperation(), leadParams, this);
			Phase = 0;
		}

		private string accessToken;
		private string moreAvailableRows;
		
		/// <summary>
		/// Handles records produced by child procedures. Depending on the current phase it stores
		/// the access token, collects batch results, collects lead ids or outputs the row.
		/// </summary>
		public void HandleResponse(AttributeBag procReturn) {
			if (Phase == 1) {
				accessToken = procReturn.GetAttr("oauthaccesstoken");
			} else if (Phase == 2) {
				AttributeBag procTemp = Host.GetParameters();
				procTemp.UseVectorItem(procReturn.IsVectorItem());
				ValueHelper.CopyInto(procReturn, procTemp, true);
				BatchResults.Add(procTemp);
			} else if (Phase == 3) {
				if(remainingIDs.Length() > 0) {
					remainingIDs.Append(",");
				}
				remainingIDs.Append(procReturn.GetAttr("id"));
				if(!ValueHelper.IsEmpty(procReturn.GetAttr("rows@next"))) {
					string[] tempAL = ValueHelper.Split(procReturn.GetAttr("rows@next"), "|");
					// The second rows@next part is kept so the next getRemainingLeadIDs call can
					// resume from it.
					moreAvailableRows = tempAL[1];
				}
			} else {
				// Output received rows when the MaxOutputItems is not defined
				// or the MaxOutputItems is defined but the number of received
				// records is lower than the MaxOutputItems.
				if (MaxItems < 0 || ItemCount < MaxItems) {
					ItemCount++;
					if ((ItemCount < MaxItems) || (MaxItems < 0)) {
						if(!ValueHelper.IsEmpty(moreAvailableRows) || remainingIDs.Length() > 0) {
							procReturn.SetAttr("rows@next", ItemCount + "|" + ValueHelper.GetOrDefault(procReturn.GetAttr("nextpagetoken"), "") + "|" + moreAvailableRows + "|" + remainingIDs.ToString());
						} else if(ValueHelper.ToBool(procReturn.GetAttr("moreresults"), true) && !ValueHelper.IsEmpty(procReturn.GetAttr("nextpagetoken"))) {
							procReturn.SetAttr("rows@next", ItemCount + "|" + procReturn.GetAttr("nextpagetoken"));
						}
					}
					Host.PushRecord();
				}
			}
		}
	}
}
