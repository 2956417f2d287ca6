/*
 * Builds and runs HubSpot REST requests for a connector: select queries, a connection test,
 * updates, a raw HTTP request step and an OAuth sign-in. The select and update commands inherit
 * connection, context and Initialize from SchemaJsonBuilder. They stage URL, parameter and
 * aggregate settings under keys such as url, paramnames#, paramvalues# and repeatelement, then
 * hand them to HubSpotRequestCommand. That command assembles the query string, dispatches GET,
 * POST, PUT or DELETE through an HttpClientWrapper and feeds the JSON response to a RecordPusher.
 * HubSpotSelectCommand keeps column, setting and paging state, and FillRecord writes a rows@next
 * value in the same "rows|offset" form that ExecuteQuery reads back to resume paging.
 */
using System;
using System.Security.Policy;
using System.Runtime;

	namespace ApiRouting
	{
		/// <summary>
		/// Turns a HubSpot select into one request. ExecuteQuery stages parameters from the query
		/// and connection settings and hands this instance to PC along with a
		/// HubSpotRequestCommand, and FillRecord shapes a response record. columnMap, inputSettings
		/// and urlSettings are filled before the request and read back per record, while rows,
		/// queryLimit and pageSize carry paging state between the two.
		/// </summary>
		internal class HubSpotSelectCommand : SchemaJsonBuilder, IRequestHandler, IResultSink
	{
		/// <summary>
		/// Takes one of two paths. When HubSpotIsSelect is "true" it builds a paged table request;
		/// otherwise it runs the ContactStatistics stored procedure directly and reports its first
		/// result row.
		/// </summary>
		public void ExecuteQuery(ConnectorContext variableAccess)
		{
			// Initialize runs before any use of the inherited connection and context members
			// below.
			Initialize(variableAccess);

			LanguageServiceContext langService = (LanguageServiceContext)variableAccess.Ae("language.service");
			PropertyBag queryProps = langService.AA("_query");
			PropertyBag connectionProps = langService.AA("_connection");
			
			// The token is added as an access_token URL parameter only in the branch taken when Pc
			// returns false for it. The other branch stops the query with an authentication error,
			// so no request is sent unless this check passes.
			bool oauthAccessTokenPresent = StringHelper.Pc(connectionProps.md("OAuthAccessToken"));
			if(!oauthAccessTokenPresent)
			{
				connection.nZ("paramnames#", "access_token");
				connection.nZ("paramvalues#", connectionProps.md("OAuthAccessToken"));
			}
			else
			{
				throw new ConnectorException(("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot."));
			}
			
			string isSelect = queryProps.md("HubSpotIsSelect");
			// Only the exact lowercase string "true" takes the table path. Any other value,
			// including null, falls through to the stored procedure branch, because
			// "true".Equals(null) is false.
			bool doNotRunTableLogic = !"true".Equals(isSelect);
			if(!doNotRunTableLogic)
			{
				string tableName = queryProps.md("table");
				string tableUrl = queryProps.md("HubSpotFilter");
        
		        // The operation comes from UrlType. When it parses to 0, the whole table block is
		        // skipped and no request is made.
		        RequestRouter.ApiOperation tableType = RequestRouter.ParseOperation(queryProps.md("UrlType"));
		        bool noTableSelected = tableType.Equals((RequestRouter.ApiOperation)0);
		        if(!noTableSelected)
		        {
			        string tableRepeatName = RequestRouter.GetResourcePath(tableType);
			        // Column metadata for the table is fetched through RequestHelper before the
			        // request, with sysresults set to TRUE and the caller's connectionobject
			        // passed along.
			        PropertyBag tableNameProps = variableAccess.AA();
			        tableNameProps.nZ("query:table", tableName);
			        tableNameProps.nZ("sysresults", "TRUE");
					tableNameProps.nZ("connectionobject", connectionProps.md("connectionobject"));
			        
			        PropertyBag[] queryColumns = variableAccess.nY((IRequestHandler)new RequestHelper(), tableNameProps);
			        for(int queryCounter = 0; queryCounter < queryColumns.Length; queryCounter++)
			        {
				        string outputname = queryColumns[queryCounter].md("other:outputname");
				        bool columnNameIsNull = StringHelper.Pc(outputname);
				        // Columns are keyed by other:outputname, the key FillRecord later uses to
				        // read each response record. Entries for which Pc returns true are not
				        // mapped, but they can still be registered as aggregates below.
				        if(!columnNameIsNull)
				        {
					        columnMap.B(outputname, queryColumns[queryCounter]);
				        }
				        
				        bool columnIsAnAggregate = 
					        StringHelper.D(queryColumns[queryCounter].md("other:isaggregate"), false);
				        
				        // Aggregate columns are registered in pairs: the xpath is the operation's
				        // resource path with the column's relativexpath appended, and the name is
				        // the output name. HubSpotRequestCommand pairs aggregatexpaths and
				        // aggregatenames by index, so both must be added together.
				        if(columnIsAnAggregate)
				        {
					        connection.nZ("aggregatexpaths#", tableRepeatName + queryColumns[queryCounter].md("other:relativexpath"));
					        connection.nZ("aggregatenames#", queryColumns[queryCounter].md("other:outputname"));
				        }
			        }
			        
			        /* Handle Select Columns */
		        	bool setColumns = tableType == (RequestRouter.ApiOperation)40 || 
		        		tableType == (RequestRouter.ApiOperation)31 || 
		        		tableType == (RequestRouter.ApiOperation)59 || 
		        		tableType == (RequestRouter.ApiOperation)58 || 
		        		tableType == (RequestRouter.ApiOperation)65 || 
		        		tableType == (RequestRouter.ApiOperation)66;
		        		
		        	// For operations 40, 31, 59, 58, 65 and 66, each HubSpotSelect entry becomes
		        	// its own property URL parameter, repeated once per column.
		        	if(setColumns)
		        	{
			        	string hubspotSelect = queryProps.md("HubSpotSelect");
			        	int sizeOfColumns = hubspotSelect.Length;
						string[] selectedValues = StringHelper.VJ(hubspotSelect, ",");

						// Estimates the URL cost of listing every property as ten characters per
						// entry plus the raw list length. For 300 entries in a 4000-character list
						// it gives 10*300+4000 = 7000.
						int sizeOriginal = (10 * selectedValues.Length) + sizeOfColumns;
						string columns = queryProps.md("SelectColumns");
						// With SelectColumns "*", the properties are sent only when the estimate
						// stays under 7500 and there are at most 250 entries. In the example
						// above, 300 entries exceed 250, so none are sent. An explicit column list
						// always sends them.
						bool selectCustoms = 
							((columns.Equals("*") && (sizeOriginal < 7500) && (selectedValues.Length <= 250)) || 
							(!columns.Equals("*")));
						if(selectCustoms)
						{
							for (int columnCounter = 0; 
								columnCounter < selectedValues.Length; 
								columnCounter++)
							{
								bool columnIsNotNull = StringHelper.Pc(selectedValues[columnCounter]);
								if(!columnIsNotNull)
								{
									connection.nZ("paramnames#", "property");
									connection.nZ("paramvalues#", selectedValues[columnCounter]);
								}
							}
						}
					}
					else
					{
						// Operation 69 does not list properties; it sends includeProperties=true
						// instead.
						bool setInclude = tableType == (RequestRouter.ApiOperation)69;
						if(setInclude)
						{
							connection.nZ("paramnames#", "includeProperties");
							connection.nZ("paramvalues#", "true");
						}
					}
		        
					// Comma-separated name=value pairs from ExtraUrlParameters become extra URL
					// parameters. The raw setting is also kept in urlSettings, so FillRecord can
					// echo it on each output row.
					bool stringIsNotEmpty = StringHelper.Pc(context.AR("ExtraUrlParameters"));
					if(!stringIsNotEmpty)
					{
						urlSettings.B("ExtraUrlParameters", context.AR("ExtraUrlParameters"));
						string[] paramlist = StringHelper.Vt(context.AR("ExtraUrlParameters"), ',');
						foreach (string param in paramlist)
						{
							int indexOfEqualsSymbol = param.IndexOf('=');
							// A pair is rejected when it has no '=' or when the first '=' is its
							// first or last character. "a=1" passes, while "a", "=1" and "a="
							// throw. TextUtil.q then gets the range before that '=' for the name
							// and the range after it, to the end, for the value.
							bool minIndexReached = indexOfEqualsSymbol == -1 || indexOfEqualsSymbol == param.Length - 1 || indexOfEqualsSymbol == 0;
							if(minIndexReached)
							{
								throw new global::ConnectorException("HubSpotException", "The input for ExtraUrlParameters is incorrect. The input '" + param + "' is not a valid name=value pair.");
							}
							string key = TextUtil.q(param, 0, indexOfEqualsSymbol);
							string value = TextUtil.q(param, indexOfEqualsSymbol+1, param.Length);
                            
							connection.nZ("paramnames#", StringHelper.Pi(key));
							connection.nZ("paramvalues#", StringHelper.Pi(value));
						}
					}

					// The offset starts as HubSpotOffset. The query's own offset replaces it only
					// when Pc returns false for that offset and the operation's offset parameter
					// is named exactly "offset".
					string tableOffsetname = RequestRouter.GetOffsetParameter(tableType);
					string offsetVal = queryProps.md("HubSpotOffset");
					bool offsetIsNotNull = 
						(StringHelper.Pc(queryProps.md("offset")) || !tableOffsetname.Equals("offset"));
					if(!offsetIsNotNull)
					{
						offsetVal = queryProps.md("offset");
					} 
					
					// A rows@next value in the "rows|offset" form, such as "200|200", overrides
					// both the running row count and the offset, so a follow-up call resumes where
					// the last page stopped. It is applied after the offsets above so that it wins
					// over them.
					bool hasNextVal = StringHelper.Pc(variableAccess.AR("rows@next"));
					if(!hasNextVal)
					{
						string[] rownexts = StringHelper.VJ(variableAccess.AR("rows@next"), "|");
						rows = StringHelper.Pr(rownexts[0]);
						offsetVal = rownexts[1];
					}
					
					// The offset parameter is added only when Pc returns false for both the offset
					// value and the operation's parameter name.
					bool setOffetParams = StringHelper.Pc(offsetVal) || StringHelper.Pc(tableOffsetname);
					if(!setOffetParams)
					{
						connection.nZ("paramnames#", tableOffsetname);
						connection.nZ("paramvalues#", (offsetVal ?? ""));
					}
					
					// queryLimit stays 0, which every check in this class treats as no limit,
					// unless the query carries a limit.
					bool isQueryableTable = StringHelper.Pc(queryProps.md("limit"));
					if(!isQueryableTable)
					{
						queryLimit = StringHelper.Pr(queryProps.md("limit"));
					}
					
					this.pageSize = RequestRouter.GetPageSize(tableType);
					
					// For operation 48, a positive limit replaces the operation's page size.
					bool isRecentlyCreatedWithCustomLimit = tableType == (RequestRouter.ApiOperation)48 && queryLimit > 0;
					if(isRecentlyCreatedWithCustomLimit)
					{
						this.pageSize = queryLimit;
					}
					
					// A negative page size skips the count parameter entirely. Zero or more sends
					// it under the operation's own count parameter name.
					bool isQueryable = this.pageSize >= 0;
					if(isQueryable)
					{
						connection.nZ("paramnames#", RequestRouter.GetCountParameter(tableType));
						
						/* Get the smaller value of limit and max possible record count for a table */
						int qcount = this.pageSize;
						// The count sent is the limit when that is positive and below the page
						// size, otherwise the page size, with 100 used when the page size is 0.
						// Page size 250 with limit 30 sends 30, and page size 250 with no limit
						// sends 250. Page size 0 sends 100 even with a limit of 5, because 5 < 0
						// fails.
						bool isLessThanMax = queryLimit > 0 && queryLimit < this.pageSize;
						if(isLessThanMax)
						{							
							qcount = queryLimit;
						}
						else
						{
							bool noLimitSpecified = this.pageSize == 0;
							if(noLimitSpecified)
							{
								qcount = 100;
							}
							else
							{
								qcount = this.pageSize;
							}
						}

						connection.nZ("paramvalues#", qcount + "");
					}
					
					// For operations 66, 67, 78 and 95, the identifying input (listid,
					// associatedcompanyid, email or searchterms) is stored in inputSettings, and
					// FillRecord copies it onto every output row.
					bool isLists = tableType == (RequestRouter.ApiOperation)66;
					if(isLists)
					{
						this.inputSettings.B("listid", variableAccess.AR("listid"));
					}
					else
					{
						bool isCompaniesAssoc = tableType == (RequestRouter.ApiOperation)67;
						if(isCompaniesAssoc)
						{
							this.inputSettings.B("associatedcompanyid", variableAccess.AR("associatedcompanyid"));
						}
						else
						{
							bool isContactsByEmail = tableType == (RequestRouter.ApiOperation)78;
							if(isContactsByEmail)
							{
								this.inputSettings.B("email", variableAccess.AR("email"));
							}
							else
							{
								bool isContactSearch = tableType == (RequestRouter.ApiOperation)95;
								if(isContactSearch)
								{
									this.inputSettings.B("searchterms", variableAccess.AR("searchterms"));
								}
							}
						}
					}
			        
			        // url and repeatelement are staged last. The staged connection settings then
			        // go to PC with a HubSpotRequestCommand and this instance.
			        connection.nZ("url", tableUrl);
			        connection.nZ("repeatelement", tableRepeatName);
			        
			        variableAccess.PC(new HubSpotRequestCommand(), connection, this);
		        }
			        
			}
			else
			{
				// The stored procedure path needs a tablename input and throws when Pc returns
				// true for it, before any request is made.
				string tableName2 = variableAccess.AR("tablename");
				bool tableIsNull = StringHelper.Pc(tableName2);
				if(tableIsNull)
				{
					throw new ConnectorException(
		        	"There is a problem with the stored procedure. Expected a table name to be specified but instead found none for stored procedure [" + queryProps.md("query") + "].");
				}
				string tableRepeatName = "";
		        string tableUrl= "";
		        RequestRouter.ApiOperation tableType = 0;
		        
		        bool isSelectContactStatistics = TextUtil.L(tableName2,"ContactStatistics");
				if(isSelectContactStatistics)
				{
					tableType = (RequestRouter.ApiOperation)64;
					tableUrl = RequestRouter.GetEndpointUrl(tableType);
				}
		        
				// ContactStatistics is the only name recognised here; any other table leaves the
				// operation at 0 and raises an error.
				bool noTableSelected = tableType == 0;
		        if(noTableSelected)
							{
			        throw new ConnectorException(
			        	"Unable to execute the stored procedure " + queryProps.md("query") + 
			        	". There is a problem with the defined table name.");
			    }
		        tableRepeatName = RequestRouter.GetResourcePath(tableType);
		        
		        connection.nZ("url", tableUrl);
				connection.nZ("repeatelement", tableRepeatName);
				// Unlike the table path, this request returns its results as an array that is read
				// right here, rather than handing this instance over.
				PropertyBag[] respTable = 
					variableAccess.nY(new HubSpotRequestCommand(), connection);
			        
		        bool isContactStatistics = tableType == (RequestRouter.ApiOperation)64;
				if(isContactStatistics)
				{
					// Only the first returned record is used: lastnewcontactat goes through
					// FormatUnixDate and contacts is passed through unchanged. An empty result
					// skips this block.
					bool statisticsReturned = respTable.Length > 0;
					if(statisticsReturned)
					{
						PropertyBag contactStatistics = respTable[0];
						context.nI("lastnewcontactat", 
							this.FormatUnixDate(contactStatistics.md("lastnewcontactat")));
						context.nI("contacts", 
							contactStatistics.md("contacts"));
			            context.Am();
			        }
				}
			}
		}

		
		/// <summary>
		/// Returns fixed rsb:info text declaring wildcard inputs and outputs.
		/// </summary>
		public string GetQueryInfo() {
			XmlBuilder sb = new XmlBuilder();
			sb.mk(	"<rsb:info" +
					"                     desc='Executes a request against Hubspot.'>");
			sb.mk(	"<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			sb.mk(	"<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			sb.mk(	"</rsb:info>");
			string s = sb.ToString();
			return s;
		}
		
		/// <summary>
		/// Maps one response record onto the output columns and appends the echoed settings. It
		/// also advances the row count and, when more data exists, writes a rows@next value of the
		/// form "rows|offset".
		/// </summary>
		public void FillRecord(PropertyBag pnt)
		{
			Enumerator enumGetColumn = 
				columnMap.L();
			while (enumGetColumn.Ao())
			{
				string columnId = (string)enumGetColumn.Ax();
				PropertyBag columnProps = 
					columnMap.w(columnId);
				string columnValue = 
					pnt.ne(columnId, 0);
				// Date conversion is only tried in the branch where Pc returns false for the
				// value; other values go out unchanged.
				bool valueIsNotEmpty = StringHelper.Pc(columnValue);
				if(!valueIsNotEmpty)
				{
					string columnDataType = columnProps.md("DataType");
					bool columnDataTypeNotNull = (columnDataType != null);
					// DataType is used, with SystemDataType as the fallback when DataType is null.
					if(!columnDataTypeNotNull)
					{
						columnDataType = columnProps.md("SystemDataType");
					}
					// Both "datetime" and "date" columns are passed through FormatUnixDate.
					bool isDateTimeColumnType = columnDataType.Equals("datetime") || columnDataType.Equals("date");
					if(isDateTimeColumnType)
					{
						columnValue = this.FormatUnixDate(columnValue);
					}
				}
				context.nI(columnProps.md("columnname"), columnValue);				
			}
				
			Enumerator enumFetchSetting = 
				inputSettings.L();
			while (enumFetchSetting.Ao())
			{
				string settingName = (string)enumFetchSetting.Ax();
				context.nI(settingName, inputSettings.w(settingName));				
			}
				
			// rows counts records across pages, since ExecuteQuery can reset it from rows@next
			// before the request.
			rows++;
			
			// The more-data flag is read from has-more first, then from hasMore. When Pc returns
			// true for a flag it counts as false; otherwise StringHelper.D decides, with false as
			// its fallback argument.
			bool otherFlagConfirmsResults = StringHelper.Pc(pnt.md("has-more")) ? false : StringHelper.D(pnt.md("has-more"), false);
			bool hasMoreResults = otherFlagConfirmsResults;
			if(!hasMoreResults)
			{
				hasMoreResults = StringHelper.Pc(pnt.md("hasMore")) ? false : StringHelper.D(pnt.md("hasMore"), false);
			}
			// While more pages exist and the limit is unmet or 0, the marker uses the first of
			// vid-offset, offset and time-offset for which Pc returns false. For example, after
			// 100 rows with vid-offset 5000 it becomes "100|5000".
			bool isLimitNotReached = hasMoreResults && ((rows < this.queryLimit) || this.queryLimit <= 0);
			if(isLimitNotReached)
			{
				bool vidOffsetExists = StringHelper.Pc(pnt.md("vid-offset"));
				if(!vidOffsetExists)
				{
					context.nI("rows@next", rows + "|" + pnt.md("vid-offset"));
				}
				else
				{
					bool pointOffsetExists = StringHelper.Pc(pnt.md("offset"));
					if(!pointOffsetExists)
					{
						context.nI("rows@next", rows + "|" + pnt.md("offset"));
					}
					else
					{
						bool timeOffsetExists = StringHelper.Pc(pnt.md("time-offset"));
						if(!timeOffsetExists)
						{
							context.nI("rows@next", rows + "|" + pnt.md("time-offset"));
						}
					}

				}
			}
			else
			{
				// Without a more-data flag, paging falls back to total_count. With rows 100,
				// total_count 250, offset 0 and pageSize 100, rows@next becomes "100|100"; at rows
				// 250 no marker is written.
				bool isPossibleNextFetch = StringHelper.Pc(pnt.md("total_count"));
				if(!isPossibleNextFetch)
				{
					int totalcount = StringHelper.X(pnt.md("total_count"), 0);
					bool hasNextFetch = rows < totalcount && (this.queryLimit <= 0 || this.queryLimit > rows);
					if(hasNextFetch)
					{
						context.nI("rows@next", rows + "|" + (StringHelper.X(pnt.md("offset"), 0) + this.pageSize));
					}
				}
			}

				// urlSettings holds ExtraUrlParameters, which is echoed onto every row.
				Enumerator nextSettingsGet = 
				urlSettings.L();
			while (nextSettingsGet.Ao())
			{
				string settingNameNext = (string)nextSettingsGet.Ax();
				context.nI(settingNameNext, urlSettings.w(settingNameNext));				
			}
				
			// context.Am() is skipped only when rows exceeds a positive limit. With limit 10, the
			// call that brings rows to 11 skips it, while rows 1 to 10 do not.
			bool performEndofThisFetch = rows > this.queryLimit && this.queryLimit > 0;
			if(!performEndofThisFetch)
			{
				context.Am();
			}
		}
		/// <summary>
		/// Column metadata keyed by output name, filled in ExecuteQuery and walked in FillRecord.
		/// </summary>
		private TypeMap<string,PropertyBag> columnMap = new TypeMap<string,PropertyBag>();
		/// <summary>
		/// Input values copied onto every output row.
		/// </summary>
		private TypeMap<string,string> inputSettings = new TypeMap<string,string>();
		/// <summary>
		/// A value of 0 or less means no limit.
		/// </summary>
		private int queryLimit = 0;
		/// <summary>
		/// Rows produced so far, including earlier pages when resumed from rows@next.
		/// </summary>
		private int rows = 0;
		/// <summary>
		/// Used both for the count parameter and for computing the next offset from total_count.
		/// </summary>
		private int pageSize = 0;
		private TypeMap<string, string> urlSettings = new TypeMap<string, string>();
    }
	/// <summary>
	/// Sends one small request to check the connection, choosing a contacts, events or settings
	/// endpoint from TestConnectionService.
	/// </summary>
	internal class HubSpotTestConnection : SchemaJsonBuilder, IRequestHandler
	{
		public void ExecuteTest(ConnectorContext variableAccess)
		{
			Initialize(variableAccess);
			LanguageServiceContext langService = (LanguageServiceContext)variableAccess.Ae("language.service");
			PropertyBag connectionProps = langService.AA("_connection");
			
			string testUrl = "";
			// Contacts is used when no service is configured.
			string testType = "contacts";
			bool isSetType = !StringHelper.Pc(connectionProps.md("testConnectionService"));
			if(isSetType)
			{
				testType = connectionProps.md("TestConnectionService").ToLower();
			}
			
			bool isContactRequest = testType.Equals("contacts");
			if(isContactRequest)
			{
				// The endpoint URL ends in "?", so HubSpotRequestCommand appends the first
				// parameter directly. Contacts asks for count=1 and events for limit=1.
				testUrl = RequestRouter.GetEndpointUrl((RequestRouter.ApiOperation)40) + "?";
				connection.nZ("repeateelement", RequestRouter.GetResourcePath((RequestRouter.ApiOperation)40));
				connection.nZ("paramnames#", "count");
				connection.nZ("paramvalues#", "1");
			}
			else
			{
				bool isEventRequest = testType.Equals("events");
				if(isEventRequest)
				{
					testUrl = RequestRouter.GetEndpointUrl((RequestRouter.ApiOperation)44) + "?";
					connection.nZ("repeateelement", RequestRouter.GetResourcePath((RequestRouter.ApiOperation)44));
					connection.nZ("paramnames#", "limit");
					connection.nZ("paramvalues#", "1");
				}
				else
				{
					bool isSettingsRequest = testType.Equals("settings");
					if(isSettingsRequest)
					{
						testUrl = RequestRouter.GetEndpointUrl((RequestRouter.ApiOperation)46) + "?";
						connection.nZ("repeateelement", RequestRouter.GetResourcePath((RequestRouter.ApiOperation)46));
					}
				}
			}
			
			// An unrecognised service leaves testUrl empty, and that case throws before any
			// request is made.
			bool isaService = !StringHelper.Pc(testUrl);
			if(!isaService)
			{
				throw ErrorFactory.a("TestConnection", "The service specified in the Test Connection Service property is not supported. You can select Contacts, Events, Prospects, or Settings.", new object[0]);
			}
			
			// Unlike the select and update commands, nothing is thrown here when Pc returns true
			// for the token; the access_token parameter is simply left out.
			bool oauthAccessTokenPresent = StringHelper.Pc(connectionProps.md("OAuthAccessToken"));
			if(!oauthAccessTokenPresent)
			{
				connection.nZ("paramnames#", "access_token");
				connection.nZ("paramvalues#", connectionProps.md("OAuthAccessToken"));
			}

			connection.nZ("requesttype", "GET");
			connection.nZ("url", testUrl);
			connection.nZ("repeatelement", "GET");
			
			// The returned array is not used; the test only needs the request to complete without
			// throwing.
			variableAccess.nY(new HubSpotRequestCommand(), connection);
		}
		
		public string GetTestInfo() {
			XmlBuilder sb = new XmlBuilder();
			sb.mk(	"<rsb:info" +
					"                     desc='Executes a request against Hubspot.'>");
			sb.mk(	"<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			sb.mk(	"<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			sb.mk(	"</rsb:info>");
			string s = sb.ToString();
			return s;
		}
    }
	/// <summary>
	/// Sends an update for one HubSpot table. ExecuteUpdate picks the endpoint, HTTP method and
	/// JSON body from the table name and stages the request, and WriteRecord shapes response
	/// records using column metadata gathered beforehand.
	/// </summary>
	internal class HubSpotUpdateCommand : SchemaJsonBuilder, IRequestHandler, IResultSink
	{
		/// <summary>
		/// Works in a fixed order: the token check comes first, then the table chain, then the
		/// Settings and ContactsInList checks, then the column metadata, and only then is the
		/// request run.
		/// </summary>
		public void ExecuteUpdate(ConnectorContext variableAccess)
		{
			Initialize(variableAccess);
			
			LanguageServiceContext langService = (LanguageServiceContext)variableAccess.Ae("language.service");
			PropertyBag queryProps = langService.AA("_query");
			PropertyBag connectionProps = langService.AA("_connection");
			
			bool oauthAccessTokenPresent = StringHelper.Pc(connectionProps.md("OAuthAccessToken"));
			if(!oauthAccessTokenPresent)
			{
				connection.nZ("paramnames#", "access_token");
				connection.nZ("paramvalues#", connectionProps.md("OAuthAccessToken"));
			}
			else
			{
				throw new ConnectorException(("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot."));
			}
			
			string tableName = queryProps.md("table");
			string tableUrl = "";
			RequestRouter.ApiOperation tableType = 0;

			string bodyPostData = "";
			// POST is the default. Companies, Deals, CompanyProperties, CompanyPropertyGroups,
			// DealProperties, DealPropertyGroups and Settings switch to PUT.
			string tableMethod = "POST";
			// Each branch appends the record's key input to the endpoint: vid plus /profile for
			// Contacts, companyid, dealid, listid, guid for Forms, and name for the property and
			// group tables. Contacts uses BuildPayload with "property", Companies and Deals use it
			// with "name", and the rest use BuildJsonSchema. A table matching none of them leaves
			// the operation at 0 and the URL empty.
			bool isUpdatingContacts = TextUtil.L(tableName,"Contacts");
			if(isUpdatingContacts)
			{
				tableType = (RequestRouter.ApiOperation)105;
				tableUrl = RequestRouter.GetEndpointUrl(tableType) + "/" + StringHelper.Pi(variableAccess.AR("vid")) + "/profile";
				bodyPostData = this.BuildPayload(tableName, "property", "value");
			}
			else
			{
				bool isUpdatingCompanies = TextUtil.L(tableName,"Companies");
				if(isUpdatingCompanies)
				{
					tableType = (RequestRouter.ApiOperation)102;
					tableUrl = RequestRouter.GetEndpointUrl(tableType) + "/" + StringHelper.Pi(variableAccess.AR("companyid"));
					bodyPostData = this.BuildPayload(tableName, "name", "value");
					tableMethod = "PUT";
				}
				else
				{
					bool isUpdatingDeals = TextUtil.L(tableName,"Deals");
					if(isUpdatingDeals)
					{
						tableType = (RequestRouter.ApiOperation)109;
						tableUrl = RequestRouter.GetEndpointUrl(tableType) + "/" + StringHelper.Pi(variableAccess.AR("dealid"));
						bodyPostData = this.BuildPayload(tableName, "name", "value");
						tableMethod = "PUT";
					}
					else
					{
						bool isUpdatingLists = TextUtil.L(tableName,"ContactLists");
						if(isUpdatingLists)
						{
							tableType = (RequestRouter.ApiOperation)106;
							tableUrl = RequestRouter.GetEndpointUrl(tableType) + "/" + StringHelper.Pi(variableAccess.AR("listid"));
							bodyPostData = this.BuildJsonSchema(tableName);
						}
						else
						{
							bool isUpdatingCompCustomProperty = TextUtil.L(tableName,"CompanyProperties");
							if(isUpdatingCompCustomProperty)
							{
								tableType = (RequestRouter.ApiOperation)103;
								tableUrl = RequestRouter.GetEndpointUrl(tableType) + "/" + StringHelper.Pi(variableAccess.AR("name"));
								bodyPostData = this.BuildJsonSchema(tableName);
								tableMethod = "PUT";
							}
							else
							{
								bool isGettingCompcustomPropertyGroup = TextUtil.L(tableName,"CompanyPropertyGroups");
								if(isGettingCompcustomPropertyGroup)
								{
									tableType = (RequestRouter.ApiOperation)104;
									tableUrl = RequestRouter.GetEndpointUrl(tableType) + "/" + StringHelper.Pi(variableAccess.AR("name"));
									bodyPostData = this.BuildJsonSchema(tableName);
									tableMethod = "PUT";
								}
								else
								{
									bool isUpdatingContactProperties = TextUtil.L(tableName,"ContactProperties");
									if(isUpdatingContactProperties)
									{
										tableType = (RequestRouter.ApiOperation)107;
										tableUrl = RequestRouter.GetEndpointUrl(tableType) + "/" + StringHelper.Pi(variableAccess.AR("name"));
										bodyPostData = this.BuildJsonSchema(tableName);
									}
									else
									{
										bool isUpdatingContactPropertyGroups = TextUtil.L(tableName,"ContactPropertyGroups");
										if(isUpdatingContactPropertyGroups)
										{
											tableType = (RequestRouter.ApiOperation)108;
											tableUrl = RequestRouter.GetEndpointUrl(tableType) + "/" + StringHelper.Pi(variableAccess.AR("name"));
											bodyPostData = this.BuildJsonSchema(tableName);
										}
										else
										{
											bool isContactUpdatingDealProperties = TextUtil.L(tableName,"DealProperties");
											if(isContactUpdatingDealProperties)
											{
												tableType = (RequestRouter.ApiOperation)110;
												tableUrl = RequestRouter.GetEndpointUrl(tableType) + "/" + StringHelper.Pi(variableAccess.AR("name"));
												bodyPostData = this.BuildJsonSchema(tableName);
												tableMethod = "PUT";
											}
											else
											{
												bool isUpdatingDealPropertyGroups = TextUtil.L(tableName,"DealPropertyGroups");
												if(isUpdatingDealPropertyGroups)
												{
													tableType = (RequestRouter.ApiOperation)111;
													tableUrl = RequestRouter.GetEndpointUrl(tableType) + "/" + StringHelper.Pi(variableAccess.AR("name"));
													bodyPostData = this.BuildJsonSchema(tableName);
													tableMethod = "PUT";
												}
												else
												{
													bool isContactUpdatingForms = TextUtil.L(tableName,"Forms");
													if(isContactUpdatingForms)
													{
														tableType = (RequestRouter.ApiOperation)112;
														tableUrl = RequestRouter.GetEndpointUrl(tableType) + "/" + StringHelper.Pi(variableAccess.AR("guid"));
														bodyPostData = this.BuildJsonSchema(tableName);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}	
			
			// Settings is checked after the chain, so it sets its own operation, URL and PUT
			// method whatever happened above.
			bool isUpdatingSettings = TextUtil.L(tableName,"Settings");
			if(isUpdatingSettings)
			{
				tableType = (RequestRouter.ApiOperation)113;
				bool isSettingNameEmpty = StringHelper.Pc(variableAccess.AR("name"));
				if(isSettingNameEmpty)
				{
					throw new ConnectorException(
			        	"A Name must be specified in order to insert a new Setting.");
				}
				// The name goes into the query string, and value is added only when Pc returns
				// false for it: name x with value y yields "?name=x&value=" plus Pi of y, followed
				// by "&".
				tableUrl = RequestRouter.GetEndpointUrl(tableType) + "?name=" + 
					variableAccess.AR("name") + "&";
				string value = variableAccess.AR("value");
				bool isSettingValueNotEmpty = StringHelper.Pc(value);
				if(!isSettingValueNotEmpty) 
				{
					tableUrl = tableUrl + "value=" + 
						StringHelper.Pi(value) + "&";
				}
					
				tableMethod = "PUT";
			}
			else
			{
				// ContactsInList is refused before any request, with a pointer to the Contacts
				// table.
				bool isInsertingContactsInList = TextUtil.L(tableName,"ContactsInList");
				if(isInsertingContactsInList)
				{
					throw new ConnectorException(
						"Contacts may not be updated from the ContactsInList table. Please use the Contacts table to update contacts.");
				}
			}
	        
	        string tableRepeatName = RequestRouter.GetResourcePath(tableType);
	        
	        PropertyBag tableNameProps = variableAccess.AA();
	        tableNameProps.nZ("query:table", tableName);
	        tableNameProps.nZ("sysresults", "TRUE");
			tableNameProps.nZ("connectionobject", connectionProps.md("connectionobject"));
	        
	        // Column metadata is fetched the same way as in the select command, but here every
	        // column goes into columnMap, named or not, and aggregates are registered as
	        // xpath/name pairs.
	        PropertyBag[] queryColumns = variableAccess.nY((IRequestHandler)new RequestHelper(), tableNameProps);
	        for(int queryCounter = 0; queryCounter < queryColumns.Length; queryCounter++)
	        {
		        columnMap.T(queryColumns[queryCounter].md("other:outputname"), queryColumns[queryCounter]);
		        
		        bool columnIsAnAggregate = 
			        StringHelper.D(queryColumns[queryCounter].md("other:isaggregate"), false);
			        
		        if(columnIsAnAggregate)
		        {
			        connection.nZ("aggregatexpaths#", tableRepeatName + queryColumns[queryCounter].md("other:relativexpath"));
			        connection.nZ("aggregatenames#", queryColumns[queryCounter].md("other:outputname"));
		        }
	        }
	        
	        // postdata, url, requesttype and repeatelement are staged last. The request then runs
	        // through PC with this instance.
	        connection.nZ("postdata", bodyPostData);
	        connection.nZ("url", tableUrl);
			connection.nZ("requesttype", tableMethod);
	        connection.nZ("repeatelement", tableRepeatName);
	        
	        variableAccess.PC(new HubSpotRequestCommand(), connection, this);
		}
		
		/// <summary>
		/// Returns fixed rsb:info text declaring wildcard inputs and outputs.
		/// </summary>
		public string GetUpdateInfo() {
			XmlBuilder sb = new XmlBuilder();
			sb.mk(	"<rsb:info" +
					"                     desc='Executes a request against Hubspot.'>");
			sb.mk(	"<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			sb.mk(	"<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			sb.mk(	"</rsb:info>");
			string s = sb.ToString();
			return s;
		}

		/// <summary>
		/// Copies each mapped column from the response record to the output under its columnname.
		/// </summary>
		public void WriteRecord(PropertyBag dataRow)
		{
			context.Ad().mm("*");

			Enumerator enumGetColumn = 
				columnMap.H();
			while (enumGetColumn.Ao())
			{
				string columnId = (string)enumGetColumn.Ax();
				PropertyBag columnProps = 
					(PropertyBag)columnMap.w(columnId);
				string columnValue = 
					dataRow.md(columnId);
				bool valueIsNotEmpty = StringHelper.Pc(dataRow.md(columnId));
				if(!valueIsNotEmpty)
				{
					string columnDataType = columnProps.md("systemdatatype");
					// Only "datetime" is converted here, and only in the branch where Pc returns
					// false for the value; unlike FillRecord, "date" columns pass through
					// unchanged.
					bool isDateTimeColumnType = columnDataType.Equals("datetime");
					if(isDateTimeColumnType)
					{
						columnValue = this.FormatUnixDate(dataRow.md(columnId));
					}
				}
				context.nI(columnProps.md("columnname"), columnValue);				
			}
			
			context.Am();
		}

		/// <summary>
		/// Column metadata keyed by output name, filled in ExecuteUpdate and walked in WriteRecord.
		/// </summary>
		private ValueCollection columnMap = new ValueCollection();
    }
	/// <summary>
	/// Executes one HTTP request from the staged settings. It builds the query string from
	/// paramnames and paramvalues, checks for an access token, dispatches on the request type and
	/// hands the JSON body to a RecordPusher. It passes itself to that pusher on both the normal
	/// and the error path, and the responseReceived flag decides whether CaptureMessage treats a
	/// record as data or as an error message.
	/// </summary>
	internal class HubSpotRequestCommand : IRequestHandler, IMessageHandler
	{
        public void ExecuteRequest(ConnectorContext variableAccess)
        {
			/* Set up connection. */
	        HttpClientWrapper cnn = new HttpClientWrapper(variableAccess.An());

			string url = variableAccess.AR("url");
			bool requireToBeAuthenticated = StringHelper.D(variableAccess.AR("requireaccesstoken"), true);			
			
			/* Check for parameters. */
			bool isValidParameters = 
				variableAccess.AQ("paramnames") == variableAccess.AQ("paramvalues");
			// Unequal counts of names and values stop the request, since the loop below reads both
			// lists by the same index.
			if(!isValidParameters)
			{
				throw ErrorFactory.a("ExecuteRequest", "The number of input parameter names must match the number of parameter values.", new object[0]);
			}
			
			/* Add parameters to the url. */
			bool isAuthenticated = ! StringHelper.D(variableAccess.AR("requiresauthentication"), true);
			// "?" goes before the first parameter when the URL has none yet. Otherwise "&" goes
			// before every later parameter unless the URL already ends in "&". For "/contacts"
			// with count=1 and access_token=T, with names and values passed through Pi, the result
			// is "/contacts?count=1&access_token=T".
			for (int paramCounter = 0; paramCounter < variableAccess.AQ("paramnames"); paramCounter++)
		    {
		    	bool stringIsNotNull = 
		    		((url.IndexOf("?") != -1 || paramCounter != 0));
		    	if(!stringIsNotNull)
		    	{
		    		url += "?";
		    	}
		    	else
		    	{
		    		bool firstParamIsNotLast = 
		    			(paramCounter == 0 || url.EndsWith("&"));
		    		if(!firstParamIsNotLast)
		    		{
		    			url += "&";
		    		}
		    	}
		    	
		    	// isAuthenticated starts as the negation of requiresauthentication and becomes
		    	// true as soon as any parameter is named access_token.
		    	bool isAccessTokenPresent = variableAccess.nd("paramnames", paramCounter).Equals("access_token");
		    	if(isAccessTokenPresent)
		    	{
		    		isAuthenticated = true;
		    	}
		    	
		    	url = url + 
		    		 StringHelper.Pi(variableAccess.nd("paramnames", paramCounter)) + "=" +
		             StringHelper.Pi(variableAccess.nd("paramvalues", paramCounter));                
		    }
		    
		    // The request is refused only when requireaccesstoken is in force and isAuthenticated
		    // is still false.
		    bool isAuthenticatedCall = (!requireToBeAuthenticated || isAuthenticated);
		    if(!isAuthenticatedCall)
		    {
				throw new ConnectorException("Unable to request data from HubSpot. Please make sure the OAuth Access Token is specified.");
		    }
		    
		    string requestType = variableAccess.AR("requesttype");
		    string responseData = "";
		    try
		    {
				// requestType is compared exactly with GET, POST, PUT and DELETE. POST and PUT
				// hand contenttype and postdata to the wrapper before the call. Any other value
				// leaves responseData empty but still counts as received.
				bool isGetRequest = ! requestType.Equals("GET");
				if(!isGetRequest)
				{
					responseData = cnn.r(url);
				}
				else
				{
					bool isPostRequest = ! requestType.Equals("POST");
					if(!isPostRequest)
					{
						cnn.F(variableAccess.AR("contenttype"));
						cnn.p(variableAccess.AR("postdata"));
						responseData = cnn.X(url);
					}
					else
					{
						bool isPutRequest = ! requestType.Equals("PUT");
						if(!isPutRequest)
						{
							cnn.F(variableAccess.AR("contenttype"));
							cnn.p(variableAccess.AR("postdata"));
							cnn.T(url);
							responseData = cnn.i();
						}
			            else
			            {
							bool isDeleteRequest = ! requestType.Equals("DELETE");
							if(!isDeleteRequest)
							{
			                	responseData = cnn.w(url);
			                }
			    	    }
		    	    }
			   }
				// Set only after the call returns, so while the error body is parsed in the catch
				// block the flag is still false and CaptureMessage collects a message instead of
				// data.
				this.responseReceived = true;
		    }
		    catch(System.Exception except)
		    {
				// The error body from the wrapper is parsed for a message. When Pc returns false
				// for the result it becomes the exception text; otherwise the original exception's
				// description is used.
				this.errorMessage = this.PushResponse(variableAccess, cnn.g());
				bool getAPIErrorMessage = StringHelper.Pc(this.errorMessage);
				if(!getAPIErrorMessage)
				{
					throw new ConnectorException(this.errorMessage);
				}
				throw new ConnectorException(StringHelper.lz(except));
		    }
		    
			bool queryResponseReceived = this.responseReceived;
			if(queryResponseReceived)
			{
				ValueCollection metaParametersToColumnsMap = new ValueCollection();
				// These JSON paths become columns on each pushed record. Both has-more and hasMore
				// map to has-more, which FillRecord reads for paging, together with offset,
				// vid-offset, time-offset and total_count.
				metaParametersToColumnsMap.T("/json/total_count", "total_count");
				metaParametersToColumnsMap.T("/json/offset", "offset");
				metaParametersToColumnsMap.T("/json/total", "total");
				metaParametersToColumnsMap.T("/json/has-more", "has-more");
  				metaParametersToColumnsMap.T("/json/hasMore", "has-more");
                metaParametersToColumnsMap.T("/json/vid-offset", "vid-offset");
				metaParametersToColumnsMap.T("/json/time-offset", "time-offset");
				
				// Aggregate xpaths and names staged by the callers are paired by index.
				ValueCollection aggExpressionsToColumnsMap = new ValueCollection();
				for (int aggColumnsCounter = 0; 
					aggColumnsCounter < variableAccess.AQ("aggregatexpaths"); 
					aggColumnsCounter++)
				{
					aggExpressionsToColumnsMap.T(
						variableAccess.nd("aggregatexpaths", aggColumnsCounter), 
						variableAccess.nd("aggregatenames", aggColumnsCounter));
				}
				
				// A new RecordPusher is built for each response, and aggregateformat is passed on
				// only when Pc returns false for it. Records are taken from the repeatelement
				// path.
				pusher = new RecordPusher(variableAccess);
				pusher.r(this);
				pusher.E(aggExpressionsToColumnsMap);
				bool isaggAggregateFormat = 
					StringHelper.Pc(variableAccess.AR("aggregateformat"));
				if(!isaggAggregateFormat)
				{
					pusher.U(variableAccess.AR("aggregateformat"));
				}
				pusher.c(RecordPusher.o);
				pusher.T(responseData, metaParametersToColumnsMap, 
					variableAccess.AR("repeatelement"), true);
			}
		}

		public string GetRequestInfo() {
			XmlBuilder sb = new XmlBuilder();
			sb.mk(	"<rsb:info" +
					"                            desc='Executes a request against a given HubSpot url and returns the results.'>");
			sb.mk(	"<input name='requiresauthentication' desc='A boolean stating if the request requires authentication.' default='true' />");
			sb.mk(	"<input name='url'                    desc='The url to execute against.' />");
			sb.mk(	"<input name='requesttype'            desc='The type of request to perform.' values='GET,PUT,POST,DELETE' default='GET' />");
			sb.mk(	"<input name='postdata'               desc='Any postdata to submit to HubSpot. This should be JSON formatted.' />");
			sb.mk(	"<input name='contenttype'            desc='The content type of the post data.' default='application/json' />");
			sb.mk(	"<input name='repeatelement'          desc='An xpath at which the elements to be pushed are located.' required='true' />");
			sb.mk(	"<input name='paramnames#'            desc='Input parameter names to include in the request url.' />");
			sb.mk(	"<input name='paramvalues#'           desc='Input parameter values to include in the request url.' />");
			sb.mk(	"<input name='aggregatexpaths#'       desc='A list of xpaths to aggregates that should be pushed.' />");
			sb.mk(	"<input name='aggregatenames#'        desc='A list of names for aggregates to push.' />");
			sb.mk(	"<input name='aggregateformat'        desc='The format for aggregate columns.' default='json' />");
            sb.mk(	"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            sb.mk(  "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            sb.mk(  "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			sb.mk(	"<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			sb.mk(	"<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
            
			sb.mk(	"");
			sb.mk(	"<output name='hubspot:*'            desc='Output will be dependent upon the request.' />");
			sb.mk(	"</rsb:info>");
			string s = sb.ToString();
			return s;
		}
		
		/// <summary>
		/// Parses an error body under /json with this instance attached, so CaptureMessage can fill
		/// errorMessage. Parsing failures are swallowed, and the current errorMessage is returned,
		/// possibly still empty.
		/// </summary>
		public string PushResponse(ConnectorContext variableAccess, string errorResponse)
		{
			/* Get Error Message */
			try
            {
                pusher = new RecordPusher(variableAccess);
                pusher.r(this);
                pusher.T(errorResponse, new ValueCollection(), "/json", true );
            }
            catch (System.Exception)
            {
            }
            string s = this.errorMessage;
            return s;
		}

		/// <summary>
		/// After a successful response it calls variableAccess.Am(). Otherwise it keeps the
		/// record's message field as errorMessage when Pc returns false for it.
		/// </summary>
		public void CaptureMessage(ConnectorContext variableAccess)
		{
			bool dataReturned = this.responseReceived;
			if(dataReturned)
			{
				variableAccess.Am();
			}
			else
			{
				bool containsError = StringHelper.Pc(variableAccess.Ad().md("message"));
				if(!containsError)
				{
					this.errorMessage = variableAccess.Ad().md("message");
				}
			}
		}
		/// <summary>
		/// Becomes true only after a successful call, and it selects CaptureMessage's behaviour.
		/// </summary>
		private bool responseReceived = false;
		private string errorMessage = "";
		private RecordPusher pusher = null;
    }
	/// <summary>
	/// Obtains HubSpot OAuth tokens for the connector; it does not share state with the request
	/// commands.
	/// </summary>
	internal class HubSpotAuthenticator : IRequestHandler
	{
        /// <summary>
        /// Returns rsb:info text describing RunAuthorization's inputs and outputs, including the
        /// proxy, firewall and certificate options.
        /// </summary>
        public string GetAuthInfo() {
            XmlBuilder sb = new XmlBuilder();
            sb.mk("<rsb:info desc='Authenticate to HubSpot. Gets the OAuth Token given the oauth client id and oauth client secret.'>");
            sb.mk("<input name='oauth_client_id' desc='The consumer key for your Intuit Partner Platform app.'/>");
            sb.mk("<input name='oauth_client_secret' desc='The consumer secret key for your Intuit Partner Platform app.'/>");
            sb.mk("<input name='portalid' desc='The HubSpot PortalId you are authenticating to.' required='true'/>");
            sb.mk("<input name='scope' desc='The scope or permissions you are requesting.'/>");
            sb.mk("<input name='callbackurl' desc='The oauth callback url.' default='http://localhost'/>");
            sb.mk("<output name='expiresin' desc='When the token will expire.'/>");
            sb.mk("<output name='oauthaccesstoken' desc='The access token.'/>");
            sb.mk("<output name='oauthrefreshtoken' desc='The refresh token.'/>");
            sb.mk(  "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            sb.mk(  "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            sb.mk(  "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            sb.mk("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
            sb.mk("</rsb:info>");
            string s = sb.ToString();
            return s;
        }
		
		/// <summary>
		/// Configures an OAuthRequestBuilder with "2.0", "implicit", the client id, the portalId
		/// and scope parameters, and the HubSpot authenticate page. It then runs the builder
		/// through OAuthHelper and copies its results into the expiresin, oauthaccesstoken and
		/// oauthrefreshtoken keys.
		/// </summary>
		public void RunAuthorization(ConnectorContext variableAccess)
		{
			OAuthRequestBuilder oa = new OAuthRequestBuilder();
			oa.v("2.0");
			oa.y("implicit");
			oa.D(variableAccess.AR("oauth_client_id"));

			ValueCollection p = new ValueCollection();
			p.T("portalId", variableAccess.AR("portalid"));
			p.T("scope", variableAccess.AR("scope"));
			oa.r(p);
			oa.J("https://app.hubspot.com/auth/authenticate/");
			oa.q("HubSpot Authorization Successful!");
			oa.B("HubSpot Authorization Failed!");
			// callbackurl is used when Pc returns false for it; otherwise the redirect falls back
			// to localhost, matching the default in GetAuthInfo.
			bool hasRedirectURL = StringHelper.Pc(variableAccess.AR("callbackurl"));
			if(!hasRedirectURL)
			{
				oa.w(variableAccess.AR("callbackurl"));
			}
			else
			{
				oa.w("http://localhost");
			}

 			/* Start and authenticate */
 			OAuthHelper.N(oa, variableAccess, true, 1);
			// expiresin is turned into text by concatenating it with an empty string.
			variableAccess.nI("expiresin", oa.WC() + "");
			variableAccess.nI("oauthaccesstoken",  oa.D());
			variableAccess.nI("oauthrefreshtoken",  oa.Ws());
			variableAccess.Am();
		}
    }
    }
