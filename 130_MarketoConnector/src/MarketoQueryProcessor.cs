/*
 * Runs one Get, Post, Merge or Delete request against a REST service and writes the results out.
 * It first restores paging state from the incoming "rows@next" value and gets an access token if
 * none was given. It then loads the column metadata for the queried table and turns the query,
 * update and where items into query parameters or JSON request paths. The built input goes to a
 * reader or writer operation, with this object passed as the handler. HandleResponse uses
 * batchPhase to tell what each response is: 1 for a token, 2 for a batch write result, 3 for a
 * lead id from the SOAP call, and 0 for an output row. Paging state lives in rowOffset,
 * soapPageToken and pendingLeadIds and is written back into each output row's "rows@next".
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MarketoConnector
{
	/// <summary>
	/// State set in ExecuteRequest is read later by HandleResponse through the fields declared near
	/// the end of the class, so one instance serves one request at a time.
	/// </summary>
	internal class MarketoQueryProcessor : ActionBase, IConnectorAction
	{
		/// <summary>
		/// Returns a fixed rsb:info block that declares a wildcard input, an id output and wildcard
		/// outputs; the result never depends on the request.
		/// </summary>
		public string GetProcedureInfo()
		{
			StringAccumulator info = new StringAccumulator();

			info.Append("<rsb:info                    desc='Performs the desired procedure, setting up the connection first.'>");
			info.Append("<input name='*'              desc='Inputs may vary for various operations.' />");
			info.Append("<output name='id'            desc='Id of the returned entity.' />");
			info.Append("<output name='*'             desc='Entities may be returned with many values.' />");
			info.Append("</rsb:info>");

			
			string sResult = info.ToString();
 
			return sResult;
		}

		public void ExecuteRequest(ExecutionContext context)
		{
			Context = context;
			JsonResponse input = Context.CreateItem();
			input.CopyFrom(Context.GetInput());
			
			// rows@next is the continuation value written by HandleResponse, either
			// "offset|nextPageToken" or "offset|nextPageToken|soapPageToken|pendingIds". For
			// example, "200|T" resumes at row 200 with nextPageToken T, and a four-part value also
			// restores the SOAP page token and the lead ids not yet sent.
			if (!StringSplitter.IsEmpty(input.Get("rows@next")))
			{
				String[] splitInfo = StringSplitter.Split(input.Get("rows@next"), "|");
				rowOffset = StringSplitter.ToInt(splitInfo[0], 0);
				if (splitInfo[1].Length > 0)
				{
					input.Add("QueryParamName", "nextPageToken");
					input.Add("QueryParamValue", splitInfo[1]);
				}
				if (splitInfo.Length == 4)
				{
					soapPageToken = splitInfo[2];
					// The buffer is emptied first so that it holds exactly the carried-over id
					// list.
					pendingLeadIds.SetLength(0);
					pendingLeadIds.Append(splitInfo[3]);
				}
			}

			RequestSetup.Configure(Context, input);
			
			LanguageService languageService = (LanguageService)Context.GetService("language.service");
			
			// With no token supplied, batchPhase 1 makes HandleResponse store the token from the
			// token operation's response. The token is then added to the input and also stored on
			// the _connection item.
			if (StringSplitter.IsEmpty(input.Get("token")))
			{
				batchPhase = 1;
				AccessTokenOperation tokenOperation = new AccessTokenOperation();
				Context.Execute(tokenOperation, input, this);
    
				input.Add("token", accessToken);
				languageService.GetItem("_connection").Set("_oauthaccesstoken", accessToken);
			}
			
            EntityName = StringSplitter.DefaultIfEmpty(input.Get("Entity"), "");
            ActionName = StringSplitter.DefaultIfEmpty(input.Get("Action"), "");
			// Setting batchPhase back to 0 makes later responses count as output rows unless a
			// branch picks another phase.
			batchPhase = 0;
			JsonResponse metadataRequest = Context.CreateItem();
			JsonResponse queryItem = languageService.GetItem("_query");
			JsonResponse updateItem = languageService.GetItem("_update");
			JsonResponse whereItem = languageService.GetItem("_where");
			metadataRequest.Set("query:table", StringSplitter.DefaultIfEmpty(queryItem.Get("Table"), ""));
			metadataRequest.Set("connectionobject", StringSplitter.DefaultIfEmpty(input.Get("connectionobject"), ""));
			// The metadata for the table named in the query item drives everything below: the name
			// lookups, the fields list, the response mappings and which columns are written.
			ColumnMetadata = Context.Query(new RecordFetchRequest(), metadataRequest);
			
			// Must run before AddFilterParameters and AddRequestValues, because both look names up
			// in the maps it fills.
			BuildColumnMaps();
			TempTableManager tempTables = new TempTableManager(Context);

			if (StringHelper.EqualsIgnoreCase(ActionName, "Get"))
			{
				QueryOptionsMapper.CopyRequestOptions(queryItem, input, new string[] { "Where", "IncludeAttributes", "Limit" });

                if (!StringSplitter.IsEmpty(input.Get("MaxOutputItems")))
                {
                    maxOutputItems = StringSplitter.ToInt(input.Get("MaxOutputItems"), -1);

                    // The page size is the smaller of BatchSize and the rows still allowed.
                    // Example: MaxOutputItems 500, rowOffset 450 and BatchSize 100 give batchSize
                    // 50. Once rowOffset reaches 500, no batchSize is added.
                    if (maxOutputItems - rowOffset > 0)
                    {
                        int iBatchSize = StringSplitter.ToInt(input.Get("BatchSize"), -1);
                        input.Add("QueryParamName", "batchSize");
                        input.Add("QueryParamValue", iBatchSize < maxOutputItems - rowOffset ? StringSplitter.FromInt(iBatchSize) : StringSplitter.FromInt(maxOutputItems - rowOffset));
                    }
                }
                else
                {
                    if (!StringSplitter.IsEmpty(input.Get("BatchSize")))
                    {
                        input.Add("QueryParamName", "batchSize");
                        input.Add("QueryParamValue", input.Get("BatchSize"));
                    }
                }
 
                if (StringHelper.EqualsIgnoreCase(EntityName, "Leads")) //Fields is not an accepted parameter for non "Leads" queries.
                {
                    // "*" expands to every column that is not filter-only, in metadata order. A
                    // column with an xpath adds that xpath only when it contains no '/', and a
                    // column without one adds its column name. Example: xpaths "email" and
                    // "address/city" plus a plain column "Id" give "email,Id".
                    if (input.Get("IncludeAttributes").Equals("*"))
                    {
                        StringAccumulator fields = new StringAccumulator();
                        foreach (JsonResponse column in ColumnMetadata)
                        {
                            if (!StringSplitter.ToBool(column.Get("other:filterOnly"), false))
                            {
                                if (!StringSplitter.IsEmpty(column.Get("other:xpath")))
                                {
                                    if (column.Get("other:xpath").IndexOf('/') < 0)
                                    {
                                        if (fields.GetLength() > 0)
                                        {
                                            fields.Append(",");
                                        }
                                        fields.Append(column.Get("other:xpath"));
                                    }
                                }
                                else
                                {
                                    if (fields.GetLength() > 0)
                                    {
                                        fields.Append(",");
                                    }
                                    fields.Append(column.Get("columnName"));
                                }
                                
                            }
                        }
                        input.Add("QueryParamName", "fields");
                        input.Add("QueryParamValue", fields.ToString());

                    }
                    else
                    {
                        input.Add("QueryParamName", "fields");
                        input.Add("QueryParamValue", input.Get("IncludeAttributes"));
                    }

                }
 
                if (StringHelper.EqualsIgnoreCase(EntityName, "Activities") || StringHelper.EqualsIgnoreCase(EntityName, "LeadChanges")) 
                {
                    //Specifying FAKE value for last token required when resource 
                    //is Activities or LeadChanges, to make Marketo return some data. Otherwise returns empty.
                    string sinceDate = "1000-01-01T00:00:00-00:00";
                    // Where is a semicolon-separated list of items shaped like name[...]value, and
                    // only the parts before '[' and after ']' are used.
                    String[] filterItems = StringSplitter.Split(StringSplitter.DefaultIfEmpty(input.Get("Where"), ""), ";");

                    foreach (string sFilterItem in filterItems)
                    {
                        // The text after ']' of an activitydate item becomes the since date, cut
                        // at a '|' that is not its first character. A later activitydate item
                        // overrides an earlier one; for example, "ActivityDate[x]D|E" yields D.
                        if (sFilterItem.ToLower().StartsWith("activitydate"))
                        {
                            sinceDate = StringHelper.Substring(sFilterItem, sFilterItem.IndexOf(']') + 1); 
                            if (sinceDate.IndexOf('|') > 0)
                            {
                                sinceDate = StringHelper.Substring(sinceDate, 0, sinceDate.IndexOf('|'));
                            }
                        }
                    }
                    // A new paging token is fetched only on the first page; later pages use the
                    // nextPageToken restored from rows@next at the top.
                    AddActivityPagingToken(input, sinceDate);
                    
                    if (!StringSplitter.IsEmpty(input.Get("ActivityTypeId")))
                    {
                        input.Add("QueryParamName", "activityTypeIds");
                        input.Add("QueryParamValue", input.Get("ActivityTypeId"));
                    }
                }
 
                // Filters go in after the fields and paging parameters; for Leads they may replace
                // the Resource with a list or program path instead of adding parameters.
                AddFilterParameters(input);
                this.AddResponseMappings(input);
 
                // Each row read here arrives in HandleResponse with batchPhase 0 and is counted
                // and written there.
                Context.Execute(new MarketoOpsReceiveData(), input, this);
			}
			else if (StringHelper.EqualsIgnoreCase(ActionName, "Post"))
			{
                //A table generated from a where clause may be passed in when one specified. 
				
                if (TempTableManager.GetTempTableKind(queryItem) == TempTableManager.TempTableKind.Insert)
				{
					// With an insert temp table, each row is added under its own row index and
					// batchPhase 2 makes HandleResponse collect each write result; without one,
					// the single _update item becomes row 0.
					batchPhase = 2;
					JsonResponse[] rows = tempTables.ReadTable(queryItem.Get("TempSelectTable"), "", true);
					int i;
					for (i = 0; i < rows.Length; i++)
					{
						AddRequestValues(input, rows[i], i);
					}
					input.Set("ErrorOnReason", "FALSE");
					// Results from an earlier batch are cleared so the list holds only what this
					// writer reports.
					pendingBatchRecords.Clear();
				}
				else
				{
					AddRequestValues(input, updateItem);
				}
                    
				input.Set("Operation", "INSERT");
 
				Context.Execute(new MarketoRestWriter(), input, this);
                
				// An empty result list raises an error before the temp table is dropped; otherwise
				// the temp table is dropped and its results replace LastResultInfo.
				if (batchPhase == 2)
				{
					if (pendingBatchRecords.GetCount() == 0)
					{
						throw new MarketoCallException("Unable to process the batch operation!");
					}
					tempTables.DropTable(queryItem.Get("TempSelectTable"));
					WriteLastResultInfo(pendingBatchRecords);
					batchPhase = 0;
				}
                
			}
			else if (StringHelper.EqualsIgnoreCase(ActionName, "Merge"))
            {
                //A table generated from a where clause may be passed in when one specified. 
				
                if (TempTableManager.GetTempTableKind(queryItem) == TempTableManager.TempTableKind.Update)
				{
					batchPhase = 2;
					JsonResponse[] rows = tempTables.ReadTable(queryItem.Get("TempSelectTable"), "", true);
					int i;
					for (i = 0; i < rows.Length; i++)
					{
						AddRequestValues(input, rows[i], i);
					}
					input.Set("ErrorOnReason", "FALSE");
					pendingBatchRecords.Clear();
				}
				else
				{
					// Without a temp table, the update values and the where values both go into
					// the same request, so the where columns land in row 0 next to the new values.
					AddRequestValues(input, updateItem);
					AddRequestValues(input, whereItem);
				}
                
				input.Set("Operation", "UPDATE");
 
				Context.Execute(new MarketoRestWriter(), input, this);
                    
				if (batchPhase == 2)
				{
					if (pendingBatchRecords.GetCount() == 0)
					{
						throw new MarketoCallException("Unable to process the batch operation!");
					}
					tempTables.DropTable(queryItem.Get("TempSelectTable"));
					WriteLastResultInfo(pendingBatchRecords);
					batchPhase = 0;
				}
                
			}
			else if (StringHelper.EqualsIgnoreCase(ActionName, "Delete"))
			{
                //A table generated from a where clause may be passed in when one specified. 
				
                if (TempTableManager.GetTempTableKind(queryItem) == TempTableManager.TempTableKind.Delete)
				{
					batchPhase = 2;
					JsonResponse[] rows = tempTables.ReadTable(queryItem.Get("TempSelectTable"), "", true);
					int i;
					for (i = 0; i < rows.Length; i++)
					{
						AddRequestValues(input, rows[i], i);
					}
					input.Set("ErrorOnReason", "FALSE");
					pendingBatchRecords.Clear();
				}
				else
				{
					// Where items are parsed into an item keyed by the lower-cased name, with the
					// text after ']' as the value, so AddRequestValues can treat them like column
					// values. Example: "Id[=]5" gives id=5.
					QueryOptionsMapper.CopyRequestOptions(queryItem, input, new string[] { "Where" });

					// Get the where clause:
					JsonResponse filterItem = Context.CreateItem();
					// Ignoring case lets AddRequestValues find these lower-case keys when it looks
					// them up by the lower-first API name.
					filterItem.SetIgnoreCase(true);

					String[] filterValues = StringSplitter.Split(input.Get("Where"), ";");
					if (filterValues != null)
					{
						foreach (string sCompareValue in filterValues)
						{
							string token = StringHelper.Substring(sCompareValue, 0, sCompareValue.IndexOf('[')).ToLower();
							filterItem.Add(token, StringHelper.Substring(sCompareValue, sCompareValue.IndexOf(']') + 1));
						}
					}

					AddRequestValues(input, filterItem);
				}
                
				input.Set("Operation", "DELETE");
 
				Context.Execute(new MarketoRestWriter(), input, this);
                    
				if (batchPhase == 2)
				{
					if (pendingBatchRecords.GetCount() == 0)
					{
						throw new MarketoCallException("Unable to process the batch operation!");
					}
					tempTables.DropTable(queryItem.Get("TempSelectTable"));
					WriteLastResultInfo(pendingBatchRecords);
					batchPhase = 0;
				}
                
			}
			else
			{
				throw new MarketoCallException("Only Get, Post, Merge, and Delete are valid actions.");
			}
			
		}
		
		/// <summary>
		/// Create the mapping from columnname to index internally.
        /// </summary>
        private void BuildColumnMaps()
        {
            // Both maps are keyed by the lower-cased column name. One gives the column's position
            // in ColumnMetadata, and the other gives the name with only its first letter lowered,
            // the form sent to the API. Example: "FirstName" maps firstname to its index and
            // firstname to "firstName".
            for (int i = 0; i < ColumnMetadata.Length; i++)
            {
                columnIndexByName.Put(ColumnMetadata[i].Get("columnName").ToLower(), i);
				columnNameByAlias.Put(ColumnMetadata[i].Get("columnName").ToLower(), ToLowerFirst(ColumnMetadata[i].Get("columnName")));
            }
        }
		
        /// <summary>
        /// Add the filter parameters to the request.
        /// </summary>
        /// <param name="values"></param>
        private void AddFilterParameters(JsonResponse values)
        {
            string[] items;
            if (!StringSplitter.IsEmpty(values.Get("Where")))
            {
                items = StringSplitter.Split(values.Get("Where"), ";");

				// LeadChanges needs the text "fields" somewhere in Where, checked without regard
				// to case.
				if (StringHelper.EqualsIgnoreCase(EntityName, "LeadChanges") && !values.Get("Where").ToLower().Contains("fields"))
                {
                    throw new ConnectorException("MarketoADO", "The Fields filter must be specified for the Activities_LeadChanges table.");
                }

				//Smart List Response
				if (EntityName.Equals("Leads"))
                {
                    // Leads accepts exactly one filter item. A listid or programid filter changes
                    // the Resource path, and any other name is sent as filterType, with its raw
                    // value list as filterValues.
                    if (items.Length > 1)
                    {
                        throw new ConnectorException("MarketoADO", "Only one filter can be used at a time for the Leads table.");
                    }
                    string sFilterType = items[0].Substring(0, items[0].IndexOf('['));
                    string sFilterValue = items[0].Substring(items[0].IndexOf(']') + 1);
                    if (StringHelper.EqualsIgnoreCase(sFilterType, "listid"))
                    {
                        // A comma after the first character means several ids, which the path form
                        // cannot hold; for example, "123,456" is rejected.
                        if (sFilterValue.IndexOf(',') > 0)
                        {
                            throw new ConnectorException("MarketoADO", "Only one ListId value can be specified as a filter.");
                        }
                        values.Set("Resource", "/list/" + sFilterValue + "/leads.json");
                    }
                    else if (StringHelper.EqualsIgnoreCase(sFilterType, "programid"))
                    {
                        if (sFilterValue.IndexOf(',') > 0)
                        {
                            throw new ConnectorException("MarketoADO", "Only one ProgramId value can be specified as a filter.");
                        }
                        values.Set("Resource", "/leads/programs/" + sFilterValue + ".json");
                    }
                    else
                    {
                        values.Add("QueryParamName", "filterType");
                        values.Add("QueryParamValue", sFilterType);
                        values.Add("QueryParamName", "filterValues");
                        values.Add("QueryParamValue", sFilterValue);
                    }
                }
                else
                {
                    //Not Leads, but other parameters exist.
                    foreach (string sFilterItem in items)
                    {
                        string token = StringHelper.Substring(sFilterItem, 0, sFilterItem.IndexOf('[')).ToLower();
						String[] sFilterValues = StringSplitter.Split(StringHelper.Substring(sFilterItem, sFilterItem.IndexOf(']') + 1), ",");
                        foreach (string sCompareValue in sFilterValues)
                        {
                            values.Add("QueryParamName", columnNameByAlias.Get(token));
                            values.Add("QueryParamValue", sCompareValue);
                        }
                    }
                }
            }
            else
            {
                // Leads with no Where get their ids from the SOAP endpoint and send at most 300
                // per request; the rest stay in pendingLeadIds and travel to the next page inside
                // rows@next.
                if (EntityName.Equals("Leads")) //We have to call the SOAP API to get leadId's to pass in for "Leads" queries if it's not a smart list.
                {
                    if (!StringSplitter.IsEmpty(Context.GetConnectionProperty("SOAPEndpoint")))
                    {
						items = StringSplitter.Split(pendingLeadIds.ToString(), ",");
                        // New ids are fetched only when fewer than 300 are buffered and either a
                        // SOAP page token remains or the buffer is empty. Example: 120 buffered
                        // ids with no token means no fetch, so those 120 go out as one page.
                        if (items.Length < 300 && (!StringSplitter.IsEmpty(soapPageToken) || pendingLeadIds.GetLength() == 0))
                        {
                            //We accumulate up to 300 commas delimited id's, or all of the id's if a nextpagetoken
                            //is returned from the SOAP response.
                            FetchLeadIdsFromSoap();
							items = StringSplitter.Split(pendingLeadIds.ToString(), ",");
                        }

                        StringAccumulator idList = new StringAccumulator();
                       
                        // The buffer is cleared before the split so only ids past the first 300
                        // are put back. Example: 750 ids send 300 now and keep 450.
                        pendingLeadIds.SetLength(0);

                        for(int i = 0; i < items.Length; i++)
                        {
                            if (i < 300)
                            {
                                if (idList.GetLength() > 0)
                                {
                                    idList.Append(",");
                                }
                                idList.Append(items[i]);
                            }
                            else
                            {
                                if (pendingLeadIds.GetLength() > 0)
                                {
                                    pendingLeadIds.Append(",");
                                }
                                pendingLeadIds.Append(items[i]);
                            }
                        }
                        
                        values.Add("QueryParamName", "filterType");
                        values.Add("QueryParamValue", "id");
                        values.Add("QueryParamName", "filterValues");
                        values.Add("QueryParamValue", idList.ToString());
                    }
                    else
                    {
                        throw new ConnectorException("MarketoADO", "A filter or the SOAP connection properties must be specified when querying the " + EntityName + " table.");
                    }
                }
            }
        }

        /// <summary>
        /// Columns with an xpath become response path and attribute-name pairs. Columns with only
        /// an attribName set the colAttributeName# and colName# entries instead, and columns with
        /// neither get no mapping.
        /// </summary>
        private void AddResponseMappings(JsonResponse values)
        {
            foreach (JsonResponse column in ColumnMetadata)
            {
                if (!StringSplitter.IsEmpty(column.Get("other:xpath")))
                {
                    values.Add("JSONResponsePath", column.Get("other:xpath"));
                    values.Add("JSONResponseAttrName", column.Get("columnName"));
                }
                else if (!StringSplitter.IsEmpty(column.Get("other:attribName")))
                {
                    values.Set("colAttributeName#", column.Get("other:attribName"));
                    values.Set("colName#", column.Get("columnName"));
                }
            }
        }

        /// <summary>
        /// Single-item writes always start at row 0.
        /// </summary>
        private void AddRequestValues(JsonResponse values, JsonResponse table)
        {
            AddRequestValues(values, table, 0);
        }
			
        /// <summary>
        /// Fills JSONRequestPath and JSONRequestValue pairs. For Leads writes other than Delete, it
        /// first adds the action (InsertAction or createOrUpdate), plus lookupField id for Merge.
        /// Because batch writes call this once per row, those entries are added once per row too.
        /// </summary>
        private void AddRequestValues(JsonResponse values, JsonResponse table, int rowIndex)
        {
            if (StringHelper.EqualsIgnoreCase(EntityName, "Leads") && !StringHelper.EqualsIgnoreCase(ActionName, "Delete"))
            {
                values.Add("JSONRequestPath", "/json/action");
                
                values.Add("JSONRequestValue", StringSplitter.DefaultIfEmpty(values.Get("InsertAction"), "createOrUpdate"));

                if (StringHelper.EqualsIgnoreCase(ActionName, "Merge"))
                {
                    values.Add("JSONRequestPath", "/json/lookupField");
                    values.Add("JSONRequestValue", "id");
                }
            }
            string[] columnNames = table.GetNames();
            foreach (string columnRaw in columnNames)
            {
                // A name given more than once is rejected; repeated values must use name#n so that
                // each lands in its own row.
                if (table.GetCount(columnRaw) > 1)
                {
                    throw new ConnectorException("MarketoADO", "If you wish to update multiple line items, you must use the hash notation; for example, LineItem_Description#1 or LineItem_Description#2.");
                }
                string column = columnRaw;
                int iRowIndex = rowIndex;
                
                // A "#n" suffix picks the row directly: "Email#2" writes to Row[2] whatever
                // rowIndex is. A suffix that is not a number gives row 0.
                int index = column.IndexOf("#");
                if (index >= 0)
                {
                    iRowIndex = StringSplitter.ToInt(StringHelper.Substring(column, index + 1), 0);
                    column = StringHelper.Substring(column, 0, index);
                }
                column = column.ToLower();
				
				string sAPIName = ToLowerFirst(columnNameByAlias.Get(column));
            	
                // Names missing from the metadata are skipped, so unknown item entries never reach
                // the request.
                if (columnIndexByName.ContainsKey(column))
                {
                    int iColumn = columnIndexByName.Get(column);
					string sDataType = ColumnMetadata[iColumn].Get("datatype");
					bool bIsReadOnly = StringSplitter.ToBool(ColumnMetadata[iColumn].Get("isreadonly"), false);
					bool bIsFilterable = StringSplitter.ToBool(ColumnMetadata[iColumn].Get("other:filterable"), false);
					bool bIsFilterOnly = StringSplitter.ToBool(ColumnMetadata[iColumn].Get("other:filterOnly"), false);

                    // Filter-only columns are written once at the top level as /json/name, outside
                    // any row, and their value is not split.
                    if (bIsFilterOnly)
                    {
                        values.Add("JSONRequestPath", "/json/" + sAPIName);
                        values.Add("JSONRequestValue", table.Get(sAPIName));
                        continue;//Skip the rest, but continue the loop.
                    }

                    // Read-only columns are dropped unless they are also filterable.
                    if (bIsReadOnly && !bIsFilterable)
                    {   
                        continue;//Skip the rest, but continue the loop.
                    }

                    // Each comma-separated value goes to the next row, starting at the chosen
                    // index; for example, "a,b" at row 0 writes Row[0] and Row[1]. Date columns
                    // are reformatted to yyyy-MM-dd, and datetime columns go through the other
                    // FormatDate branch.
                    String[] values2 = StringSplitter.Split(table.Get(sAPIName), ",");

                    foreach (string valueAssigned in values2)
                    {
                        values.Add("JSONRequestPath", "/json/input/Row[" + iRowIndex + "]/" + sAPIName);
                        if (StringHelper.EqualsIgnoreCase(sDataType, "date"))
                        {
                            values.Add("JSONRequestValue", FormatDate(valueAssigned, true));
                        }
                        else if (StringHelper.EqualsIgnoreCase(sDataType, "datetime"))
                        {
                            values.Add("JSONRequestValue", FormatDate(valueAssigned, false));
                        }
                        else
                        {
                            values.Add("JSONRequestValue", valueAssigned);
                        }
                        iRowIndex++;
                    }
                }
            }
        }

        private void WriteLastResultInfo(RecordList<JsonResponse> rowSet)
        {
            //Set the table to the last result:
            TempTableManager tempTables = new TempTableManager(Context);
            // Dropping first means LastResultInfo holds only the results of this batch.
            tempTables.DropTable("LastResultInfo");
            ColumnDefinition[] columns = tempTables.CreateResultTable(
                            new ColumnDefinition[] { new ColumnDefinition("Id", "VARCHAR", 30) });

            int iIndex0 = -1;
            int iIndex1 = -1;
            int iIndex2 = -1;
            int iIndex3 = -1;
            int iIndex4 = -1;

            // Column positions are found by name in the definitions that CreateResultTable
            // returns, so their order does not matter.
            for (int i = 0; i < columns.Length; i++)
            {
                if (columns[i].GetName().Equals("Id"))
                {
                    iIndex0 = i;
                }
                else if (columns[i].GetName().Equals("Success"))
                {
                    iIndex1 = i;
                }
                else if (columns[i].GetName().Equals("ErrorStatusCode"))
                {
                    iIndex2 = i;
                }
                else if (columns[i].GetName().Equals("ErrorMessage"))
                {
                    iIndex3 = i;
                }
                else if (columns[i].GetName().Equals("ErrorDescription"))
                {
                    iIndex4 = i;
                }
            }
   
            foreach (JsonResponse value in rowSet)
            {
                string[] values = new String[columns.Length];
                string id = value.Get("id");
                string status = value.Get("status");
                // A missing reason code counts as 0, which means success. An empty code gives
                // Success True and "Success!" unless a reason message exists. Any other code gives
                // False with the reason message, or an empty message. The status goes into
                // ErrorMessage and the message into ErrorDescription.
                string errorCode = StringSplitter.DefaultIfEmpty(value.Get("reasoncode"), "0");
                string sSuccess = errorCode.Equals("0") ? "True" : "False";
                string message = StringSplitter.DefaultIfEmpty(value.Get("reasonmessage"), StringSplitter.ToBool(sSuccess, false) ? "Success!" : "");
                values[iIndex0] = id;
                values[iIndex1] = sSuccess;
                values[iIndex2] = errorCode;
                values[iIndex3] = status;
                values[iIndex4] = message;
                tempTables.InsertRow("LastResultInfo", columns, values);
            }
        }
        private void AddActivityPagingToken(JsonResponse values, string dtToken)
        {
            // Runs only on the first page; it sends a separate request for a paging token from the
            // given since date, or from the default when that date is empty.
            if (StringSplitter.IsEmpty(values.Get("rows@next")))
            {
                JsonResponse tokenRequest = Context.CreateItem();
                RequestSetup.Configure(Context, tokenRequest);
                tokenRequest.Add("Resource", "/activities/pagingtoken.json");
                tokenRequest.Add("RepeatElement", "/json");
                tokenRequest.Add("JSONResponsePath", "/json/nextPageToken");
                tokenRequest.Add("JSONResponseAttrName", "nextPageToken");
                tokenRequest.Add("QueryParamName", "sinceDatetime");
                tokenRequest.Add("QueryParamValue", dtToken.Length > 0 ? dtToken : "1000-01-01T00:00:00-00:00");
                JsonResponse[] results = Context.Query(new MarketoOpsReceiveData(), tokenRequest);
                // Failing to get a token stops the query, because the activity reads need it.
                if (results.Length == 0 || StringSplitter.IsEmpty(results[0].Get("nextpagetoken")))
                {
                    throw new ConnectorException("MarketoADO", "Failed to retrieve the paging token for activities.");
                }

                values.Add("QueryParamName", "nextPageToken");
                values.Add("QueryParamValue", results[0].Get("nextpagetoken"));
            }
        }

        internal ParameterMap<string, int> columnIndexByName = new ParameterMap<string, int>();
        internal ParameterMap<string, string> columnNameByAlias = new ParameterMap<string, string>();

        /// <summary>
        /// Expects a non-empty string and lowers only its first character; for example, "FirstName"
        /// becomes "firstName".
        /// </summary>
        private static string ToLowerFirst(string s)
        {
            string sReturnString = char.ToLower(s[0]) + StringHelper.Substring(s, 1);
            return sReturnString; 
        }

        private static string FormatDate(string toParse, bool dateOnly)
        {
			DateParser format = null;
            try
            {
                // Parse failures are rethrown with the offending text in the message.
                format = DateParser.Parse(toParse);
            }
            catch (ConnectorException)
            {
                throw new ConnectorException("MarketoQueryItemImpl", "Invalid Datetime format specified (" + toParse + ")");
            }
            string formattedDate;
            if (dateOnly)
            {
                formattedDate = format.Format("yyyy-MM-dd");
            }
            else
            {
                formattedDate = format.Format(""); 
            }
            return formattedDate;
        }

        protected internal ExecutionContext Context;
        /// <summary>
        /// A value of -1 means no row limit; otherwise HandleResponse stops writing rows once
        /// rowOffset reaches this value.
        /// </summary>
        protected internal int maxOutputItems = -1;
        /// <summary>
        /// Counts the rows written across pages, because it is restored from rows@next on each
        /// call.
        /// </summary>
        protected internal int rowOffset = 0;
        protected internal string EntityName;
        protected internal string ActionName;
        /// <summary>
        /// Tells HandleResponse how to treat each response: 0 output row, 1 token, 2 batch result,
        /// 3 SOAP lead id.
        /// </summary>
        protected internal int batchPhase = 0;
        /// <summary>
        /// Copies of the batch write results, collected in phase 2 and written to LastResultInfo.
        /// </summary>
        protected internal RecordList<JsonResponse> pendingBatchRecords = new RecordList<JsonResponse>();
        private string accessToken;
        /// <summary>
        /// Comma-separated lead ids fetched from SOAP but not yet sent.
        /// </summary>
        private StringAccumulator pendingLeadIds = new StringAccumulator();
        /// <summary>
        /// The SOAP paging token; a non-empty value means more lead ids can be fetched.
        /// </summary>
        private string soapPageToken;
        protected internal JsonResponse[] ColumnMetadata;

		private void FetchLeadIdsFromSoap()
		{
			JsonResponse request = Context.CreateItem();
			// Starts from a copy of the original input and adds the flags for the SOAP lead fetch.
			// The SOAP page token is passed as rows@next so that operation resumes where it
			// stopped.
			request.CopyFrom(Context.GetInput());
			
			request.Add("GetLeadIdsForRest", "true");

            request.Add("SOAPOperation", "GetMultipleLeads");

			if (!StringSplitter.IsEmpty(soapPageToken))
			{
				request.Set("rows@next", rowOffset + "|" + soapPageToken);
			}
			// Phase 3 sends each returned lead to the id buffer in HandleResponse; it is reset to
			// 0 afterwards so later responses are output rows again.
			batchPhase = 3;
			
			Context.Execute(new MarketoOperationRouter(), request, this);
			
			batchPhase = 0;
		}
		
		public void HandleResponse(JsonResponse response)
		{
			if (batchPhase == 1)
			{
				accessToken = response.Get("oauthaccesstoken");
			}
			else if (batchPhase == 2)
			{
				JsonResponse record = Context.CreateItem();
				record.SetIgnoreCase(response.GetIgnoreCase());
				StringSplitter.CopyValues(response, record, true);
				pendingBatchRecords.Add(record);
			}
			else if (batchPhase == 3)
			{
				// Ids are appended comma-separated, and the token is the second part of the SOAP
				// response's rows@next.
				if (pendingLeadIds.GetLength() > 0)
				{
					pendingLeadIds.Append(",");
				}
				pendingLeadIds.Append(response.Get("id"));
                if (!StringSplitter.IsEmpty(response.Get("rows@next")))
                {
                    String[] splitInfo = StringSplitter.Split(response.Get("rows@next"), "|");
                    soapPageToken = splitInfo[1];
                }
			}
			else
			{
				// Rows past MaxOutputItems are dropped. Example: with a limit of 3, rows 1 and 2
				// carry rows@next, row 3 is written without it, and any later row returns here.
				if (maxOutputItems >= 0 && rowOffset >= maxOutputItems)
				{
					return;
				}
				rowOffset++;
				if (rowOffset < maxOutputItems || maxOutputItems < 0)
				{
					// While SOAP paging still has a token or unsent ids, the four-part value is
					// written so the next call restores them. Otherwise the two-part value is
					// written only when there is a nextpagetoken and moreresults is not false; a
					// missing moreresults counts as true.
					if (!StringSplitter.IsEmpty(soapPageToken) || pendingLeadIds.GetLength() > 0)
					{
						response.Set("rows@next", rowOffset + "|" + StringSplitter.DefaultIfEmpty(response.Get("nextpagetoken"), "") + "|" + soapPageToken + "|" + pendingLeadIds.ToString());
					}
					else
					{
						if (StringSplitter.ToBool(response.Get("moreresults"), true) && !StringSplitter.IsEmpty(response.Get("nextpagetoken")))
						{
							response.Set("rows@next", rowOffset + "|" + response.Get("nextpagetoken"));
						}
					}
				}

				Context.WriteOutput();
			}
		}
	}
}
