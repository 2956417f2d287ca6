/*
 * Builds the request parameters shared by the CRM connector's operations, starting from the
 * connector context and the stored connection settings. Initialize must run first, because it
 * fills the connection, context, requestParams and deploymentType fields that every instance
 * method after it reads. ApplySecurityContext then refreshes expired security data and carries it
 * and the pricing precision into the request. The remaining members map CRM type names, resolve
 * option-set values, record result info and lay out per-record keys for single and bulk insert or
 * update requests.
 */
using System;

namespace CrmConnector
{

	/// <summary>
	/// <para xml:lang="en">
	/// Performs common operations used by all modules of the CRM connector.
	/// </para>
	/// </summary>
	/// <remarks>
	/// <para xml:lang="en">
	/// This class is used by all the operation modules of the connector since 
	/// they have common setup requirements.
	/// </para>
	/// </remarks>
	internal class CrmRequestBuilder
	{	
			
		/// <summary>
		/// <para xml:lang="en">
		/// Refreshes the security data of the connection when it has expired and 
		/// passes it on to the request parameters.
		/// </para>
		/// </summary>
		/// <param name="profile">
		/// <para xml:lang="en">
		/// The deployment profile of the connection.
		/// </para>
		/// </param> 
		internal void ApplySecurityContext(DeploymentProfile profile)
		{
			// The refresh below runs only when the profile reports the stored security data as
			// expired; otherwise the cached values on the connection are reused unchanged.
			if (!profile.IsNotExpired(connection))
			{
				// The holder receives the fresh security settings from the dispatcher call, and
				// its Request is written back onto the connection under underscore-prefixed keys.
				RequestHolder securityData = new RequestHolder();
				((Dispatcher)context).Hn(profile.CreateEntityCounter(), requestParams, securityData);
				setSecurityData(securityData.Request);
			}

			// This runs on both paths, so the request always carries whatever security values the
			// connection holds after any refresh.
			UpdateSecurityInfo(requestParams, connection);
			// Precision is resolved last, after the security values are in place on requestParams,
			// because the "auto" case issues a further dispatcher call with those same parameters.
			updateRecordset(profile, context, requestParams, connection);
		}
		/// <summary>
		/// Stores each refreshed value on the connection under a leading-underscore key, which
		/// UpdateSecurityInfo later reads back by the same names.
		/// </summary>
		private void setSecurityData(ClientSettings securityData)
		{
			connection.Io("_securitydata", securityData.ns("securitydata"));
			connection.Io("_assertionid", securityData.ns("assertionid"));
			connection.Io("_expiredtime", securityData.ns("expiredtime"));
			connection.Io("_crmticket", securityData.ns("crmticket"));
			connection.Io("_proofToken", securityData.ns("prooftoken"));

			// The Constants.bfx value is forwarded to the request only when it is non-empty, so an
			// unset value never overwrites one already present in requestParams.
			string directory = connection.ns(Constants.bfx);
			if (!StringUtil.Na(directory))
			{
				requestParams.Io(Constants.bfx, directory);
			}
		}
		
		/// <summary>
		/// Pairs each underscore-prefixed key on the stored connection with its unprefixed request
		/// key, in the reverse direction of setSecurityData.
		/// </summary>
		private void UpdateSecurityInfo(ClientSettings attributes,  ClientSettings storedProperties)
		{
			string securityData = storedProperties.ns("_securitydata");
			string assertionid = storedProperties.ns("_assertionid");
			string crmticket = storedProperties.ns("_crmticket");
			string expiredtime = storedProperties.ns("_expiredtime");
			string prooftoken = storedProperties.ns("_prooftoken");
			attributes.Io("securitydata", securityData);
			attributes.Io("assertionid", assertionid);
			attributes.Io("crmticket", crmticket);
			attributes.Io("expiredtime", expiredtime);
			attributes.Io("prooftoken", prooftoken);
		}

			
		/// <summary>
		/// <para xml:lang="en">
		/// Initializes custom properties that are common to all the connector operation modules.
		/// </para>
		/// </summary>
		/// <param name="i">
		/// <para xml:lang="en">
		/// The context of the operation requesting module execution.
		/// </para>
		/// </param> 
		protected internal void Initialize(ConnectorContext i)
		{
			// These three fields are stored before anything else, since the settings merge,
			// connection lookup and paging logic below all depend on them.
			context = i;
			requestParams = i.Ke();
			StringUtil.UH(i.KR(), requestParams, false);

			LanguageService db = (LanguageService)i.nv("language.service");
			connection = db.KC("_connection");

			// The deployment type string picks both the type map and the online flag, so an
			// unrecognized value falls through to the legacy type map.
			deploymentType = EndpointBuilder.Q(connection);
			ConnectionStringBuilder.Populate(context, connection, requestParams, deploymentType);

			// The legacy map is chosen for any deployment type outside the seven listed names, so
			// a newly added type must be listed here to get the current map.
			useLegacyTypeMap = !deploymentType.Equals("CRMOnline")
				&& !deploymentType.Equals("CRMOnlineWLID")
				&& !deploymentType.Equals("CRMOnlineOffice365")
				&& !deploymentType.Equals("CRM2011IFD")
				&& !deploymentType.Equals("CRM2011")
				&& !deploymentType.Equals("CRM2013")
				&& !deploymentType.Equals("CRM2013IFD");

			// CRM2011 is the one listed type that can still opt back into the legacy map, through
			// the usev4services connection setting, which defaults to false.
			if (deploymentType.Equals("CRM2011") && StringUtil.t(connection.ns("usev4services"), false))
			{
				useLegacyTypeMap = true;
			}

			isOnline = deploymentType.Equals("CRMOnline")
				|| deploymentType.Equals("CRMOnlineWLID")
				|| deploymentType.Equals("CRMOnlineOffice365")
				|| deploymentType.Equals("CRM2013")
				|| deploymentType.Equals("CRM2013IFD");

			// This must follow the settings merge above, because it reads CaseSensitiveTableNames
			// from requestParams.
			processCaseSensitiveTableNames();						// read the CaseSensitiveTableNames setting

			// Paging adjustment applies only when a rows@next cookie is present, meaning an
			// earlier page has already been returned.
			if (!StringUtil.Na(i.no("rows@next")) ) 
			{
				ClientSettings active = db.KC("_query");

				// -1 marks a setting as absent; the page is trimmed only when both pagesize and
				// limit are positive.
				int pagesize = -1;
				int limit = -1;

				if (StringUtil.Na(connection.ns("pagesize")) == false)
				{
					pagesize = StringUtil.NQ(connection.ns("pagesize"));
				}

				if (StringUtil.Na(active.ns("limit")) == false)
				{
					limit = StringUtil.NQ(active.ns("limit"));
				}

				string entityCookieString = i.no("rows@next");
				// The cookie holds lines separated by CRLF: parts[0] is the count already
				// returned, parts[1] the page count and parts[2], when present, the paging cookie.
				string[] parts = StringUtil.Ux(entityCookieString, "\r\n");

				int resultsReturned = StringUtil.NQ(parts[0]);

				// With limit 50, pagesize 20 and 40 rows returned, fetchingSize is 10, which is
				// below 20, so pagesize becomes "10" and the final page stops at the limit.
				if ((limit > 0) && (pagesize > 0))
				{
					int fetchingSize = limit - resultsReturned;					
					if (fetchingSize > 0)
					{
						// When the remaining count is at least pagesize, or already zero or less,
						// pagesize is left as configured.
						if (fetchingSize < pagesize)
						{
							requestParams.Io("pagesize", fetchingSize.ToString());
						}
					}
				}

				requestParams.Io("resultsreturned", resultsReturned.ToString());
				requestParams.Io("pagecount", parts[1] ?? "");
				// A cookie with only two lines still yields an empty cookiestring instead of an
				// index error on parts[2].
				requestParams.Io("cookiestring", parts.Length > 2 ? (parts[2] ?? "") : "");

			}
		}
			
		/// <summary>
		/// <para xml:lang="en">
		/// Returns the C# data type for ADO.NET that maps to the given CRM data type.
		/// </para>
		/// </summary>
		/// <param name="type">
		/// <para xml:lang="en">
		/// The CRM data type to be converted.
		/// </para>
		/// </param>
		protected internal string ResolveTypeName(string type)
		{
			// The flag set in Initialize chooses the map. The two maps differ: only the legacy map
			// knows calendarrules and internal, while only the current map knows bigint,
			// entityname, managedproperty and double.
			if (useLegacyTypeMap)
			{
				return getDataTypeCRM4(type);
			}
			else
			{
				return getDataTypeCRM3(type);
			}
		}
			
		/// <summary>
		/// <para xml:lang="en">
		/// Returns the corresponding case sensitive table name.
		/// </para>
		/// </summary>
		/// <param name="tableName">
		/// <para xml:lang="en">
		/// The table name to compare.
		/// </para>
		/// </param>
		protected internal string GetCaseSensitiveName(string tableName)
		{
			// A table name matching an entry in the configured list returns that entry's exact
			// casing. Any other name is lowercased, so "Account" becomes "account" unless listed.
			if (this.caseSensitiveTables != null)
			{
				for (int i=0; i<this.caseSensitiveTables.Length; i++)
				{
					if (StringArrayHelper.S(this.caseSensitiveTables[i], tableName))
					{
						return this.caseSensitiveTables[i];
					}
				}
			}
			return tableName.ToLower();
		}

		// gets the CaseSensitiveTableNames from the request parameters and splits it into an array
		private void processCaseSensitiveTableNames()
		{
			// The comma-separated setting is split and each entry trimmed, so "Account, Contact"
			// yields "Account" and "Contact".
			string caseSensitiveTableNames = requestParams.ns("CaseSensitiveTableNames");
			this.caseSensitiveTables = StringArrayHelper.y(caseSensitiveTableNames, ",", false);
			for (int i=0; i<this.caseSensitiveTables.Length; i++)
			{
				this.caseSensitiveTables[i] = this.caseSensitiveTables[i].Trim();
			}
		}

		// Method is used for the legacy services and returns the appropriate data type
		private string getDataTypeCRM4(string type)
		{
			// Matching is on the lowercased name, so "Boolean" and "BOOLEAN" both map to "bool". A
			// name missing from this list raises an ADOCoreException.
			if (type.ToLower().Equals("boolean"))
			{
				return "bool";
			} 
			else if (type.ToLower().Equals("calendarrules"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("customer"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("datetime"))
			{
				return "datetime";
			}
			else if (type.ToLower().Equals("decimal"))
			{
				return "decimal";
			}
			else if (type.ToLower().Equals("float"))
			{
				return "double";
			}
			else if (type.ToLower().Equals("integer"))
			{
				return "int";
			}
			else if (type.ToLower().Equals("internal"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("lookup"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("memo"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("money"))
			{
				return "decimal";
			}
			else if (type.ToLower().Equals("owner"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("partylist"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("picklist"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("primarykey"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("state"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("status"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("string"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("uniqueidentifier"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("virtual"))
			{
				return "string";
			}
			else
			{
				throw ExceptionFactory.u("ADOCoreException", 
				                         "The type {0} could not be resolved.", new object[] { type });			
			}
		}
			
		// Method is used for the current services and returns the approriate native CRM data type
		 private string getDataTypeCRM3(string type)
		{
			// Matching is on the lowercased type, and any unlisted type raises the same
			// ADOCoreException as the legacy map.
			if (type.ToLower().Equals("uniqueidentifier"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("picklist"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("primarykey"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("bigint"))
			{
				return "long";
			}
			else if (type.ToLower().Equals("money"))
			{
				return "decimal";
			}
			else if (type.ToLower().Equals("memo"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("virtual"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("decimal"))
			{
				return "decimal";
			}
			else if (type.ToLower().Equals("float"))
			{
				return "double";
			}
			else if (type.ToLower().Equals("boolean"))
			{
				return "bool";
			}
			else if (type.ToLower().Equals("string"))
			{
				return "string";
			}
			else if ((type.ToLower().Equals("lookup"))||(type.ToLower().Equals("entityname")))
			{
				return "string";
			}	
			else if (type.ToLower().Equals("state"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("datetime"))
			{
				return "datetime";
			}
			else if (type.ToLower().Equals("integer"))
			{
				return "int";
			}
			else if (type.ToLower().Equals("owner"))
			{
				return "string";
			} 
			else if ((type.ToLower().Equals("status"))||(type.ToLower().Equals("managedproperty")))
			{
				return "string";
			}
			else if  (type.ToLower().Equals("customer"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("partylist"))
			{
				return "string";
			}
			else if (type.ToLower().Equals("double"))
			{
				return "double";
			}
			else
			{
				throw ExceptionFactory.u("ADOCoreException", 
				                         "The type {0} could not be resolved.", new object[] { type });			
			}
		}

		// if OptionsSets exist pick the correct option.
		public static string ValidateOptionValue(string columnAppliedTo, string type, string value, string domain, string valueType)
		{
			// The input value is returned unchanged when the domain or value is empty, when the
			// domain has no lines, or when the type is not one of the six handled here.
			string returnStr = value;

			if (!StringUtil.Na(domain) && !StringUtil.Na(value))
			{
				string[] sValues = NameMatcher.P(domain, "\n");

				if ((sValues == null) || (!(sValues.Length > 0)))
				{
					return returnStr;
				}

				string type_local = type.ToLower();
				// For lookup, owner and customer the value must equal one of the domain lines, and
				// that line is returned; otherwise the full domain, with newlines turned into
				// commas, appears in the error.
				if ((type_local.Equals("lookup")) || (type_local.Equals("owner")) || (type_local.Equals("customer")))
				{
					bool blnFound = false;
					for (int i = 0; i < sValues.Length; ++i)
					{
						if (value.ToLower().Equals(sValues[i]))
						{
							blnFound = true;
							returnStr = sValues[i];
							break;
						}
					}
					if (!blnFound)
					{
						throw ExceptionFactory.u("ADOCoreException", 
							"The value of {0} must be one of the values present in the following list: {1}", 
							new object[] { columnAppliedTo, domain.Replace('\n', ',') }); 
					}
					return returnStr;
				}

				// Picklist, status and state lines are tab-separated, with the name before the
				// stored value. With the line "Red<TAB>1", an input of "red" returns "1".
				if ((type_local.Equals("picklist")) || (type_local.Equals("status")) || (type_local.Equals("state")))
				{
					bool blnFound = false;
					string values = "";
					for (int i = 0; i < sValues.Length; ++i)
					{
						if (!StringUtil.Na(sValues[i]))
						{
							string[] keyvalue = sValues[i].Split(new char[] { '\x0009' });
							// Two-field lines, or any line when valueType is null, are compared by
							// name alone. Three-field lines, when a valueType is given, must also
							// match their third field.
							if (!((keyvalue.Length != 2) && (valueType != null)))
							{
								// The collected names end in a comma, and the error below passes
								// values minus its last character, so that trailing comma is
								// dropped.
								values += keyvalue[0] + ",";
							
								if (value.ToLower().Equals((keyvalue[0].ToLower())))
								{
									blnFound = true;
									returnStr = keyvalue[1];
									break;
								}
							}
							else if (keyvalue.Length == 3)
							{
								values += keyvalue[0] + ",";
								
								if (value.ToLower().Equals((keyvalue[0].ToLower()))
									&& valueType.Equals(keyvalue[2].ToLower()))
								{
									blnFound = true;
									returnStr = keyvalue[1];
									break;
								}
							}
						}
					}
					if (!blnFound)
					{
						throw ExceptionFactory.u("ADOCoreException", 
							"The value of {0} must be one of the values present in the following list: {1}", 
							new object[] { columnAppliedTo, NameMatcher.c(values, 0, values.Length - 1) }); 
					}
				}
			}
			return returnStr;
		}

		/// <summary>
		/// Performs the reverse of ValidateOptionValue for picklist, status and state: a stored
		/// value is matched case-insensitively against the second field and the name is returned,
		/// so "1" with the line "Red&lt;TAB&gt;1" yields "Red". Unmatched values come back
		/// unchanged.
		/// </summary>
		public static string MapOptionValue(string type, string value, string domain)
		{
			string returnStr = value;

			if (!StringUtil.Na(domain))
			{
				string[] values = NameMatcher.P(domain, "\n");

				if ((values == null) || (!(values.Length > 0)))
				{
					return returnStr;
				}

				string type_local = type.ToLower();


				if ((type_local.Equals("picklist")) || (type_local.Equals("status")) || (type_local.Equals("state")))
				{
					for (int i1 = 0; i1 < values.Length; ++i1)
					{
						if (!StringUtil.Na(values[i1]))
						{
							string[] keyvalue = values[i1].Split(new char[] { '\x0009' });
							if ((keyvalue.Length == 2) || (keyvalue.Length == 3))
							{
								if (value.ToLower().Equals(keyvalue[1].ToLower()))
								{
									returnStr = keyvalue[0];
									break;
								}
							}
						}
					}
				}
			}
			return returnStr;
		}

		protected internal ColumnInfo[] GetResultInfoColumns(ConnectorContext i)
		{
			ClientSettings settings = i.Ke();
			// The helper is created on first use and then kept, so every later metadata call on
			// this instance shares it.
			if (metadataHelper == null)
			{
				metadataHelper = new MetadataHelper(i);
			}
			
			// The result info is described by a single Id column, 30 characters wide, before it is
			// passed to the helper.
			ColumnInfo[] colList = new ColumnInfo[] {
				new ColumnInfo("Id", "VARCHAR", 30)
			};

			// Any exception from loading LastResultInfo is ignored, and the columns are still
			// returned from Q.
			try
			{
				metadataHelper.J("LastResultInfo");
			}
			catch (Exception)
			{}

			ColumnInfo[] returnValue = metadataHelper.Q(colList);
			return returnValue;
		}

		protected internal void SetResultInfo(ConnectorContext i, string idValue, bool success, string eCode,
			string message, ColumnInfo[] columns )
		{
			ClientSettings settings = i.Ke();
			if (metadataHelper == null)
			{
				metadataHelper = new MetadataHelper(i);
			}
			
			// Column positions are looked up once per instance and cached, so later calls reuse
			// the positions from the first columns array passed in.
			if (resultInfoHash == null)
			{
				resultInfoHash = new ValueIndexMap<string, int>();

				int successIndex = -1;
				int errorStatusCodeIndex = -1;
				int errorMessageIndex = -1;
				int errorDescriptionIndex = -1;
				int idIndex = -1;

				for (int j = 0; j < columns.Length; j++)
				{
					if (columns[j].c().Equals("Success"))
					{
						successIndex = j;
					}
					else if (columns[j].c().Equals("ErrorStatusCode"))
					{
						errorStatusCodeIndex = j;
					}
					else if (columns[j].c().Equals("ErrorMessage"))
					{
						errorMessageIndex = j;
					}
					else if (columns[j].c().Equals("ErrorDescription"))
					{
						errorDescriptionIndex = j;
					}
					else if (columns[j].c().Equals("Id"))
					{
						idIndex = j;
					}
				}
				resultInfoHash.V("Success", successIndex);
				resultInfoHash.V("ErrorStatusCode", errorStatusCodeIndex);
				resultInfoHash.V("ErrorMessage", errorMessageIndex);
				resultInfoHash.V("ErrorDescription", errorDescriptionIndex);
				// The Id column's position is stored under the lowercase key "id", and the lookup
				// below reads that same key.
				resultInfoHash.V("id", idIndex);
			}

			// The row has exactly five slots, so each cached position must fall between 0 and 4.
			string[] parts = new string[]{"",
				                             "",
				                             "",
				                             "",
				                             ""
			                             };

			parts[resultInfoHash.V("Success")] = success ? "true" : "false";
			// An empty error code is written as "0".
			parts[resultInfoHash.V("ErrorStatusCode")] = (StringUtil.Na(eCode) ? ("0") : (eCode));
			parts[resultInfoHash.V("ErrorMessage")] = message;
			parts[resultInfoHash.V("ErrorDescription")] = "";
			parts[resultInfoHash.V("id")] = idValue;

			metadataHelper.k("LastResultInfo", columns, parts);
		}

		protected internal int GetBatchSize()
		{
			// Batch size defaults to 100, and only configured values from 1 to 99 replace it: "40"
			// gives 40, while "0" or "250" give 100.
			int rtnValue = 100;

			string props = connection.ns("batchsize");

			if (StringUtil.Na(props) == false)
			{
				int sz = StringUtil.NQ(props);
				if ((sz > 0) && (sz < 100))
				{
					rtnValue = sz;
				}
			}

			return rtnValue;
		}

		protected internal ClientSettings[] RetrieveEntities(ConnectorContext i, string Symbol)
		{
			ClientSettings settings = i.Ke();
			if (metadataHelper == null)
			{
				metadataHelper = new MetadataHelper(i);
			}
			ClientSettings[] results = metadataHelper.G(Symbol);
			return results;
		}

		protected internal void LoadEntityMetadata(ConnectorContext i, string Symbol)
		{
			ClientSettings settings = i.Ke();
			if (metadataHelper == null)
			{
				metadataHelper = new MetadataHelper(i);
			}
			metadataHelper.J(Symbol);
		}

		protected internal void BuildUpdateRecords(ClientSettings[] data, bool isModify, 
			int startIndex, int endIndex, string tableName, ObjectList value)
		{
			// An empty data array returns before entitycount is written, so those keys keep
			// whatever values they already had.
			if (data.Length == 0)
			{
				return;
			}
			
			int recordCount = 0;
			// The range is inclusive and clamped to the array, so startIndex 0 and endIndex 9 over
			// a 5-record array builds records 0 through 4, and entitycount becomes 5.
			for (int i = startIndex; (i <= endIndex) && (i < data.Length); i++)		// Using a for statement here to improve performance 
			{
				DescriptionBuilder columnNames = new DescriptionBuilder();
				DescriptionBuilder columnValues = new DescriptionBuilder();

				ClientSettings record = data[i];

				// IF IS UPDATE OPERATION: SKIP THE Id FIELD AND SET NecessarilyExcludeId FLAG
				//        ELSE: DON'T SKIP ID FIELD
				string[] keyNames = record.KX();

				bool blnNecessarilyExcludeId = false;
				for (int j=0; j<keyNames.Length; ++j)
				{
					String curKeyName = keyNames[j];
					string curKeyValue = record.ns(curKeyName);

					// On a modify, the id field's value is added to value and stored under its own
					// Id key instead of joining the column lists.
					if (isModify)
					{
						if (NameMatcher.J(curKeyName , "id"))
						{
							value.Add(curKeyValue);
							blnNecessarilyExcludeId = true;
							this.requestParams.Io("Id:record" + i, curKeyValue);
							continue;
						}
					}
					columnNames.qD(curKeyName);
					columnValues.qD(curKeyValue);
					columnNames.qD("%SEP% ");
					columnValues.qD("%SEP% ");
				}

				// A modify record without an id field fails the whole call, so records already
				// built in this range are not counted.
				if (isModify && (!blnNecessarilyExcludeId))
				{
					throw ExceptionFactory.u("ADOCoreException", 
						"The Id must be specified in an update.", new object[0]);
				}

				// Fields are formed: field1%SEP% field2%SEP% field3%SEP% etc...
				this.requestParams.Io("table:record" + i, tableName);
				// Each column is followed by "%SEP% ", which is 6 characters, and subtracting 6
				// drops the last one. Columns a and b therefore give "a%SEP% b".
				this.requestParams.Io("ColumnName:record" + i, NameMatcher.Q(columnNames, 0, columnNames.E() - 6));
				this.requestParams.Io("ColumnValue:record" + i, NameMatcher.Q(columnValues, 0, columnValues.E() - 6));
				this.requestParams.Io("Separator:record" + i, "%SEP%");
				recordCount++;
			}
			this.requestParams.Io("entitycount", recordCount.ToString());
			// The start index is stored alongside the count, since the record keys above use the
			// absolute index i and not a position starting at zero.
			this.requestParams.Io("entitystartIndex", startIndex.ToString());
		}

		protected internal void SetPrimaryKeyProperties(ClientSettings connInfo)
		{
			// Fields is formed: field1 | field2 | field3 | etc..
			string identifier = connInfo.ns("primarykey");
			// The primary key lists column names separated by ColumnSeparator, and the id lists
			// values separated by ValueSeparator, in the same order.
			string key = connInfo.ns("id");

			if ((!StringUtil.Na(key)) && (!StringUtil.Na(identifier)))
			{
				// Split identifier and key
				String[] aCols;
				String[] aKeys;

				// With primarykey "a,b" and id "1|2", position 0 pairs a with 1 and position 1
				// pairs b with 2.
				aCols = StringUtil.Ux(identifier, ColumnSeparator);
				aKeys = StringUtil.Ux(key, ValueSeparator);

				// Unequal counts throw before any property is written, so connInfo is never left
				// partly filled.
				if (aCols.Length != aKeys.Length)
				{
					throw ExceptionFactory.u("ExecuteOperationException", 
						"The number of inputs for Id and PrimaryKey must match.", new object[0]);
				}

				for (int j=0; j<aCols.Length; j++)
				{
					connInfo.HM("propertyname", aCols[j], j);
					connInfo.HM("propertyvalue", aKeys[j], j);
				}
			}
		}

		protected internal void BuildBulkRequest()
		{
			// Option-set resolution is enabled unless UseNameForPickListValue is set to false.
			bool resolveOptions
				= StringUtil.t(connection.ns("UseNameForPickListValue"), true);

			string[] indexes = requestParams.nC("table:*");

			if (indexes.Length == 0)
			{
				throw ExceptionFactory.u("ExecuteOperationException", "No table found in this operation.", new object[0]);
			}

			for (int i=0; i<indexes.Length; i++)
			{
				// Record keys are read with suffixes counting from record0, one for each table key
				// found, while request numbers below count from 1.
				string index = "record" + i;

				string tableName = requestParams.ns("table:" + index);			// setup parameters
				string id = requestParams.ns("id:" + index);
				string separator = requestParams.ns("separator:" + index);
				// A record without its own separator falls back to a comma.
				if (StringUtil.Na(separator))
				{
					separator = ",";
				}

				string[] cols = StringUtil.Ux(requestParams.ns("columnName:" + index), separator);
				string[] vals = StringUtil.Ux(requestParams.ns("columnValue:" + index), separator);

				if (cols.Length != vals.Length)
				{
					throw ExceptionFactory.u("ExecuteOperationException", 										// validate parameters
						"The values do not match to the columns.", new object[0]);
				}

				string[] dataTypes = new String[cols.Length];

				requestParams.Io("query:table", tableName);

				// Column metadata is fetched per record using the query:table value set just
				// above, so each record is checked against its own table.
				ClientSettings[] colInfo			// get the columns/cell info from the table
					= ((Dispatcher)context).ae(new ColumnQueryCommand(), requestParams);

				if (colInfo.Length == 0)
				{
					throw ExceptionFactory.u("ExecuteOperationException", 										// validate table
						"The columns in the table {0} could not be found.", new object[] { tableName });
				}


				// Request i+1 names its entity set and, when an id was given, its target entity
				// id.
				requestParams.Io("multiplerequestname#" + (i + 1), "request" + (i + 1));
				requestParams.Io("entityset:request" + (i + 1), tableName);
				if (!StringUtil.Na(id))
				{
					requestParams.Io("entityid:request" + (i + 1), id);
				}

				int count = 0;
				for (int j=0; j<cols.Length; j++)				// go through each column:value pair in the record prop
				{
					// Empty values are skipped entirely, so they never reach the request and are
					// not checked against the table.
					if (StringUtil.Na(vals[j]))
					{
						continue;
					}

					bool foundFlag = false;
					bool isKey = false;								// check if this is the key column

					for (int k=0; k<colInfo.Length; k++)			// compare to each column
					{
						String columnName = colInfo[k].ns("columnname");

						if (NameMatcher.J(columnName, cols[j]))		// match = everything's translated so we just need to setup the param and ship it
						{
							// Read-only columns, StatusCode and StateCode are rejected. Status and
							// state must be changed in a separate update after the bulk insert or
							// update.
							if (colInfo[k].ns("IsReadOnly").ToLower().Equals("true"))
							{
								throw ExceptionFactory.u("ExecuteOperationException",
									"The insert/update could not be executed: The column {0} is read-only.", new object[] { columnName });
							}

							if (colInfo[k].ns("InternalColumnName").ToLower().Equals("statuscode"))
							{
								throw new BulkOperationException("ExecuteOperationException",
									"The bulk operation could not be executed: The StatusCode was specified. Update the StatusCode after you insert/update the data.");
							}

							if (colInfo[k].ns("InternalColumnName").ToLower().Equals("statecode"))
							{
								throw new BulkOperationException("ExecuteOperationException",
									"The bulk operation could not be executed: The StateCode was specified. Update the StateCode after you insert/update the data.");
							}

							isKey = StringUtil.t(colInfo[k].ns("iskey"), false);

							// The matched column's original name and data source type replace the
							// caller's column name for the request.
							cols[j] = colInfo[k].ns("originalname");
							dataTypes[j] = colInfo[k].ns("datasourcedatatype");

							if (!StringUtil.Na(colInfo[k].ns("Values"))
								&& resolveOptions)
							{
								vals[j] = ValidateOptionValue(colInfo[k].ns("OriginalName"), colInfo[k].ns("DataSourceDataType"), vals[j], colInfo[k].ns("Values"), null);
							}

							foundFlag = true;
							break;
						}
					}
					if (foundFlag)
					{
						// A key column's value becomes the request's new id and is not counted.
						// Other columns fill 1-based property slots, so the third non-key column
						// lands in slot #3.
						if (isKey)
						{
							requestParams.Io("newid:request" + (i + 1), vals[j]);		// place parameter
						}
						else
						{
							requestParams.Io("propertyname:request" + (i + 1) + "#" + (count + 1), cols[j]);
							requestParams.Io("propertyvalue:request" + (i + 1) + "#" + (count + 1), vals[j]);
							requestParams.Io("propertytype:request" + (i + 1) + "#" + (count + 1), dataTypes[j]);
							count++;
						}
					}
					else
					{
						// Any column with no match in the table's metadata aborts the whole bulk
						// request.
						throw ExceptionFactory.u("ExecuteOperationException", "The column {0} does not belong to the table {1}.", new object[] { cols[j], tableName });
					}
				}

			}

		}

		private void updateRecordset(DeploymentProfile p, ConnectorContext _dataSourceSetup, ClientSettings _assertion, ClientSettings props)
		{
			// Precision is looked up in order: the cached _defaultprecision, then the
			// defaultprecision setting, then "2".
			string precision = props.ns("_defaultprecision"); 
			if (StringUtil.Na(precision))
			{
				precision = props.ns("defaultprecision");
				if (StringUtil.Na(precision))
				{
					precision = "2";
				}
			}
			// For "auto", the precision is fetched with a cache-writer call, using "2" when the
			// result is empty, and is cached under _defaultprecision so later calls skip the
			// fetch.
			if (precision.ToLower().Equals("auto"))
			{
				ClientSettings[] pattributes = ((Dispatcher)_dataSourceSetup).ae(p.CreateCacheWriter(), _assertion);
				if (pattributes != null)
				{
					precision = StringUtil.Un(pattributes[0].ns("pricingdecimalprecision"), "2");
				}
				_assertion.Io("pricingdecimalprecision", precision);
				props.Io("_defaultprecision", precision);
			}
			else
			{
				_assertion.Io("pricingdecimalprecision", precision);
			}
		}

		// Stores the reference to the connector context object.
		protected internal ClientSettings connection;
		protected internal ConnectorContext context = null;
		protected internal ClientSettings requestParams = null;
		protected internal string deploymentType = null;
		protected internal bool useLegacyTypeMap = false;
		protected internal bool isOnline = false;
		protected internal string[] caseSensitiveTables = null;

		private MetadataHelper metadataHelper = null;
		private ValueIndexMap<string, int> resultInfoHash = null;

		public CrmRequestBuilder () {}

		/// <summary>
		/// The primary key column list and id value list use different separators, so a comma can
		/// appear inside a key value.
		/// </summary>
		public static string ColumnSeparator = ",";
		public static string ValueSeparator = "|";
	}
}
