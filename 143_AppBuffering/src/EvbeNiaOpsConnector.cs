using System;
using System.IO;
using System.Web;


namespace App.Buffering
{
	internal class WorkbenchPostOperation : RestOperationBase, IOperationInfo, IJsonResponseSink
	{
	 
		#region Commands

		public string GetDescription() {
			TextBuilder sb = new TextBuilder();

			sb.ui("<rsb:info                                desc='Performs an SELECT (post) on the desired PreEmptive Analytics Workbench query.' >");
			sb.ui(RestOperationBase.P);
			sb.ui("<input name='URL'                        desc='The URL, including query parameters, to the PreEmptive Analytics Workbench.' required=true />");
			sb.ui("<input name='User'                       desc='The user who is authenticating to the PreEmptive Analytics Workbench.' required=false />");
			sb.ui("<input name='Password'                   desc='The password used to authenticate to the PreEmptive Analytics Workbench.' />");
			sb.ui("<input name='AuthScheme'                 desc='The authorization method to use.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='NONE' />");
			sb.ui("<input name='JSONRequestPath#'           desc='Collection of JSON Paths used to generate the request body, each path must have an JSONRequestValue matching it.' />");
			sb.ui("<input name='JSONRequestValue#'          desc='Collection of JSON Path values, each value must have an JSONRequestPath matching it.' />");
			sb.ui("<input name='RepeatElement'              desc='The JSON path of the repeated element. e.g /Response/Users/User' />");
			sb.ui("<input name='SubRepeatElement'           desc='The JSON path of the sub repeated element (ie a line item). e.g /json/$resources/salesOrderLines/$resources' />");
			sb.ui("<input name='JSONResponsePath#'          desc='Collection of JSON Paths to be renamed, each path must have an JSONResponseAttrName matching it.' />");
			sb.ui("<input name='JSONResponseAttrName#'      desc='Collection of JSON Path attribute names (the attribute name the JSONResponsePath will be output as), each path must have an JSONResponsePath matching it.' />");
			sb.ui("<input name='JSONResponseFieldName#'     desc='Collection of JSON field names as returned in the response, each path must have an JSONResponsePath matching it.' />");
			sb.ui("<input name='JSONArrayResponsePath#'     desc='Collection of JSON Paths to be renamed and put in an array, each path must have an JSONArrayResponseAttrName matching it.' />");
			sb.ui("<input name='JSONArrayResponseAttrName#' desc='Collection of JSON Path attribute names (the attribute name the JSONArrayResponsePath will be output as), each path must have an JSONArrayResponsePath matching it.' />");
			sb.ui("<input name='ResponseJSON'               desc='The response JSON from a previous request, skips the request, and parses this as the response.' />");
			sb.ui("<output name='*'                         desc='Entities may be returned with many values.' />");
			sb.ui("</rsb:info>");

			String retval = sb.ToString();
			return retval;
		}
		
		public void Execute(NodeAccessor request) {
			// h must be assigned before anything else, because BuildRequestBody (called further
			// down through http.d) reads the JSON request collections from h rather than from its
			// own parameter.
			h = request;

			string responseXml = ValueHelper.z(request.JE("ResponseXML"), "");
			// The whole request path runs only when ValueHelper.tq accepts the ResponseXML value,
			// which defaults to ""; for any other value Execute returns without building or
			// sending a request.
			if (ValueHelper.tq(responseXml)) {
				W(this);
				if (ValueHelper.e(request.JE("UseHTTPTestFile"), false)) {
					cih = true;
				}

				// The three response collections are read with one shared index i below, so their
				// counts must match; for example, two JSONResponsePath entries with one
				// JSONResponseAttrName fail here rather than in the loop.
				if (request.JP("JSONResponsePath") != request.JP("JSONResponseAttrName")) { throw new RemotingException("EvbeNiaOpsReceiveData", "You must specify an JSONResponsePath for each JSONResponseAttrName, and vice versa."); }
				if (request.JP("JSONResponsePath") != request.JP("JSONResponseFieldName")) { throw new RemotingException("EvbeNiaOpsReceiveData", "You must specify an JSONResponsePath for each JSONResponseFieldName, and vice versa."); }
				
				MessageMap<string, string> responseNames = new MessageMap<string, string>();
				// A non-empty path gives a composite key "field|path", e.g. field "Count" with
				// path "/json/x" gives "Count|/json/x"; an empty path, which TreatAggregations
				// writes for field-only columns, gives the bare field name as key. Either key maps
				// to the output attribute name.
				for (int i = 0; i < request.JP("JSONResponsePath"); i++) {
					if (request.vG("JSONResponsePath", i).Length > 0) {
						responseNames.C(request.vG("JSONResponseFieldName", i) + "|" + request.vG("JSONResponsePath", i), request.vG("JSONResponseAttrName", i));
					} else {
						responseNames.C(request.vG("JSONResponseFieldName", i), request.vG("JSONResponseAttrName", i));
					}
				}
				this.T(responseNames);

				this.ServiceUrl = ValueHelper.z(request.JE("URL"), "");
				HttpRequestSender http = new HttpRequestSender(request.SZ(), RestOperationBase.U(request));
				http.k(this.ServiceUrl + (this.ServiceUrl.LastIndexOf('/') != this.ServiceUrl.Length - 1 ? "/" : "") + RestOperationBase.G);
				http.g("PostDataAfterNegotiate=false");
				http.C("application/json");
				http.y("application/json; charset=utf-8");

				http.V(true);
				http.T((ICredentialSource)this);
				// The body is built at this point from the JSONRequestPath/JSONRequestValue pairs
				// held in h, including the pairs WorkbenchQueryOperation pushed into the
				// properties it passed in.
				http.d(BuildRequestBody());

				try {
					http.I();
				} catch (RemotingException ex) {
					// If ValueHelper.tq accepts http.T(), the exception is rethrown with only
					// ex.X(); otherwise the code below parses http.T() for a /json/ResponseStatus
					// record.
					if (ValueHelper.tq(http.T())) {
						throw new RemotingException("EvbeNiaOpsReceiveData", ex.X());
					}
					// HasFailed is raised before parsing starts. AdvancePaging checks it so that
					// it stores a record into ResultRecord instead of counting pages.
					HasFailed = true;
					JsonBase parser = new JsonBase(request);
					parser.SetResultSink(this);
					parser.ProcessPathOption(null, "/json/ResponseStatus", true);
					parser.PushElement(http.T());
					parser.CommitCurrentRecord();
					// ResultRecord is only set in AdvancePaging's failure branch, so if it is
					// still null here nothing was taken from the error body, and the original
					// message is reported together with the ResponseXML value.
					if (ResultRecord == null) {
						throw new RemotingException("EvbeNiaOpsReceiveData", ex.X() + ":" + ValueHelper.tt(responseXml));
					}
					// If the captured status carries a Message, ErrorCode and Message are
					// reported; otherwise the code falls through to the same generic message used
					// when no record was captured.
					if (!ValueHelper.tq(ResultRecord.cn("Message"))) {
						throw new RemotingException("EvbeNiaOpsReceiveData", ResultRecord.cn("ErrorCode") + ":" + ResultRecord.cn("Message"));
					}
					throw new RemotingException("EvbeNiaOpsReceiveData", ex.X() + ":" + ValueHelper.tt(responseXml));
				}

				if (cij != null) { throw cij; }
		    }
		}

    /// <summary>
    /// Pairs JSONRequestPath[i] with JSONRequestValue[i] by position, so every path needs the value
    /// at the same index. Values starting with '[' or '{' go to json.C and all others go to json.iw
    /// with JsonNodeKind.U. For example, the "[]" that TreatFilters writes for /json/aggregate_on
    /// takes the first branch, and a type name such as "AggregationDTO.PickFilterDTO,
    /// AggregationDTO" takes the second.
    /// </summary>
    public String BuildRequestBody() {
      if (h.JP("JSONRequestPath") != h.JP("JSONRequestValue")) {
        throw new RemotingException("EvbeNiaOpsReceiveData", "You must specify an JSONRequestPath for each JSONRequestValue, and vice versa.");
      }
      JsonRequestBuilder json = new JsonRequestBuilder();
      json.d(false);
      for (int i = 0; i < h.JP("JSONRequestPath"); i++) {
        string path = h.vG("JSONRequestPath", i);
        if (h.vG("JSONRequestValue", i).StartsWith("[") || h.vG("JSONRequestValue", i).StartsWith("{")) {
          json.C(path, h.vG("JSONRequestValue", i));
        }
        else {
          json.iw(path, h.vG("JSONRequestValue", i), JsonNodeKind.U);
        }
      }

      string retval = json.ToString();
      return retval;
    }

    /// <summary>
    /// With HasFailed set, the record from request.Jt() is stored for Execute's catch block to
    /// inspect. Otherwise CurrentPage is incremented before the comparison, so the first call sees
    /// 1. With MaxPages 3, calls 1 to 3 reach request.Jv and the fourth does not; MaxPages 0
    /// removes the limit.
    /// </summary>
    public void AdvancePaging(NodeAccessor request) {
      if (this.HasFailed) {
				this.ResultRecord = request.Jt();
			} else {
       	CurrentPage++;
        if (CurrentPage <= this.MaxPages || this.MaxPages == 0) {
          
          request.Jv();
        }
      }
    }
      #endregion


		/// <summary>
		/// Set only in Execute's failure path. It decides which branch AdvancePaging takes.
		/// </summary>
		protected internal bool HasFailed = false;
		/// <summary>
		/// Stays null until AdvancePaging's failure branch fills it. Execute reads its ErrorCode
		/// and Message.
		/// </summary>
		protected internal SchemaRow ResultRecord = null;

    protected internal int CurrentPage = 0;
    /// <summary>
    /// Zero means AdvancePaging never stops calling request.Jv.
    /// </summary>
    protected internal int MaxPages = 0;


		protected internal string ServiceUrl = "";
	}

	internal class ConnectionSettingsCopier
	{
	 
		/// <summary>
		/// Reads the "_connection" row from the "language.service" container and writes
		/// ConnectionObject, URL, User, Password, AuthScheme and UseHTTPTestFile into requestProps,
		/// each under its own ValueHelper.tq guard. ConnectionObject is stored under the lowercase
		/// key "connectionobject", which WorkbenchQueryOperation.Execute reads back. ValueHelper.Ve
		/// runs last, after the named keys.
		/// </summary>
		public static void CopyConnectionSettings(NodeAccessor request, SchemaRow requestProps) {
			LanguageServiceContainer service = (LanguageServiceContainer) request.Jm("language.service");
			SchemaRow connparams = service.Ji("_connection");

			if (!ValueHelper.tq(connparams.cn("ConnectionObject"))) {
        requestProps.Oi("connectionobject", connparams.cn("ConnectionObject"));
      }

			if (!ValueHelper.tq(connparams.cn("URL"))) {
				string url = connparams.cn("URL");
				if (!url.StartsWith("http")) {
            // Default scheme to HTTP
            url = "http://" + url;
        }
        requestProps.Oi("URL", url);
			}

			if (!ValueHelper.tq(connparams.cn("User"))) {
        requestProps.Oi("User", ValueHelper.tr(connparams.cn("User")));
      }

			if (!ValueHelper.tq(connparams.cn("Password"))) {
        requestProps.Oi("Password", ValueHelper.tr(connparams.cn("Password")));
      }

			if (!ValueHelper.tq(connparams.cn("AuthScheme"))) {
        requestProps.Oi("AuthScheme", connparams.cn("AuthScheme"));
      }
			if (!ValueHelper.tq(connparams.cn("UseHTTPTestFile"))) {
        requestProps.Oi("UseHTTPTestFile", connparams.cn("UseHTTPTestFile"));
      }

			ValueHelper.Ve(requestProps, connparams);
		}
	}
	
	internal class WorkbenchQueryOperation : IOperationInfo, IOperationExecutor {
		/// <summary>
		/// Assigned at the start of Execute. Every helper below reads it, so none of them can run
		/// before Execute.
		/// </summary>
		protected internal NodeAccessor Context;

		protected internal SchemaRow[] QueryColumns;

		public string GetDescription() {
			TextBuilder sb = new TextBuilder();

			sb.ui("<rsb:info                    desc='Performs the desired procedure, setting up the connection first.'>");
			sb.ui("<input name='*'              desc='Inputs may vary for various operations.' />");
      sb.ui("<output name='id'            desc='Id of the returned entity.' />");
			sb.ui("<output name='*'             desc='Entities may be returned with many values.' />");
			sb.ui("</rsb:info>");

			String retval = sb.ToString();
			return retval;
		}
		
		public void Execute(NodeAccessor request) {
			Context = request;

			// connprops starts from request.SZ(), then connection settings are copied over it;
			// this is the row that finally goes to WorkbenchPostOperation.
			SchemaRow connprops = Context.JG();
			connprops.cD(Context.SZ());
			ConnectionSettingsCopier.CopyConnectionSettings(Context, connprops);

			SchemaRow requestProps = Context.JG();
			LanguageServiceContainer service = (LanguageServiceContainer) Context.Jm("language.service");
			SchemaRow connparams = service.Ji("_connection");
			// This key selects this connection's entry in the static MetadataCache. It must be set
			// before TreatFilters and ProcessMetadataRecord use it.
			UserConnectionKey = connparams.cn("_userconnection");
			SchemaRow queryparams = service.Ji("_query");

			requestProps.Oi("query:table", ValueHelper.z(queryparams.cn("Table") , ""));

			requestProps.Oi("connectionobject", ValueHelper.z(connprops.cn("connectionobject") , ""));
			
			QueryColumns = Context.vJ(new ResultTableFactory(), requestProps); 

			// Must run before TreatFilters, which looks up FilterTypes built here.
			TreatDataTypes();

			{
				SchemaRow queryprops = queryparams;
				SchemaRow connectionprops = connprops;
				// TreatFilters reads IncludeAttributes, Where and GroupBy from connprops, so these
				// options have to be handed over before it runs.
				QueryOptionCopier.e(queryprops, connectionprops, new string[] {"IncludeAttributes", 
					"Where","GroupBy","Limit"});
			}

			// MaxItems keeps -1 unless MaxOutputItems is set; a negative value means no limit in
			// ProcessMetadataRecord.
			if (!ValueHelper.tq(connprops.cn("MaxOutputItems"))) { MaxItems = ValueHelper.h(connprops.cn("MaxOutputItems") , -1); }

			TreatFilters(connprops);
			TreatAggregations(connprops);

			// Both Treat methods have already appended their request and response entries to
			// connprops at this point.
			Context.iJ(new WorkbenchPostOperation(), connprops, this);
		}

		/// <summary>
		/// Each column's ColumnName goes into DateTimeColumns when DataType is "datetime" and into
		/// TimeColumns when it is "time". A filter type is recorded under other:fieldName, or under
		/// ColumnName when ValueHelper.tq accepts the field name. For example, column "Ver" with
		/// field "AppId_Version" and type "Application" is recorded as FilterTypes["AppId_Version"]
		/// = "Application".
		/// </summary>
		private void TreatDataTypes() {
			SchemaRow prop;
			bool isdatetime;
			bool istime;
			string filtertype;
			string fieldname;
			string upperCasedName;

			foreach (SchemaRow prop_loopVariable in QueryColumns) {
				prop = prop_loopVariable;
				isdatetime = prop.cn("DataType").Equals("datetime");
				istime = prop.cn("DataType").Equals("time");
				filtertype = ValueHelper.z(prop.cn("other:filterType"), "");
				fieldname = ValueHelper.z(prop.cn("other:fieldName"), "");
				upperCasedName = prop.cn("ColumnName");
				if (isdatetime) { DateTimeColumns.Add (upperCasedName); }
				if (istime) { TimeColumns.Add (upperCasedName); }
				if (!ValueHelper.tq(filtertype)) { FilterTypes.e((ValueHelper.tq(fieldname) ? upperCasedName : fieldname), filtertype); }
			}
		}

		/// <summary>
		/// Builds the request body description in order: domain and name, one /json/fields row per
		/// requested field, AppId_Version and Time rows if they are missing, filters from Where,
		/// default filters, then /json/aggregate_on. pathIndex maps each field name to its row
		/// number so that later filter entries target the right Row[n].
		/// </summary>
		private void TreatFilters(SchemaRow connprops) {
			string key;
			MessageMap<string, int> pathIndex;
			int ptr;
			SchemaRow prop;
			string path, columnName;
			string[] pickAttrs, findOnly;
			bool adddatelogicalfields, adddatemetadatafetimelogicalfields;
			string domainname;
			ScopeMap domainFields;
			ScopeMap allowedFields;
			ScopeMap filterFieldValue;
			string[] whereClauses;
			string[] whereParts, valueParts;
			string fieldName, filterValue;
			int separatorIndex_loopVariable;
			string asType;
			string filteringType;
			string[] filterValues;
			string boundName;
			int pos;
			KeyEnumerator iterator;
			string wherefield;
			MessageMap<string, string> aggregateOptions, groupByOptions;
			string[] groupByParts;
			int colonIndex;

			if (ValueHelper.tq(Context.JE("QueryDomain"))) { throw new RemotingException("EvbeNiaADOOps", "You must specify a QueryDomain."); }
			if (ValueHelper.tq(Context.JE("QueryName"))) { throw new RemotingException("EvbeNiaADOOps", "You must specify a QueryName."); }

			// MetadataCache is static, so metadata is fetched at most once per UserConnectionKey
			// across all instances. GetBaseFields fills the cache through ProcessMetadataRecord.
			if (!MetadataCache.ContainsKey(UserConnectionKey)) {
				this.GetBaseFields();
			}

			// Each OG call for JSONRequestPath in this method is followed by exactly one for
			// JSONRequestValue, keeping the two collections index-aligned for BuildRequestBody.
			connprops.OG("JSONRequestPath", "/json/domain");
			connprops.OG("JSONRequestValue", Context.JE("QueryDomain"));
			connprops.OG("JSONRequestPath", "/json/name");
			connprops.OG("JSONRequestValue", Context.JE("QueryName"));
			
			pathIndex = new MessageMap<string, int>();
			ptr = 0;
			// Duplicates are skipped by field name. For columns A (field "X"), B (field "X") and C
			// (no field), the rows are 0 = "X" and 1 = C's columnName. A column with an empty
			// field name is stored under its path, so each such column gets its own row.
			if (ValueHelper.tq(connprops.cn("IncludeAttributes"))) {
				foreach (SchemaRow prop_loopVariable in QueryColumns) {
					prop = prop_loopVariable;

					path = ValueHelper.z(prop.cn("columnName"), "");
					columnName = ValueHelper.z(prop.cn("other:fieldName"), "");
					if (!pathIndex.ContainsKey(columnName)) {
						connprops.OG("JSONRequestPath", "/json/fields/Row[" + ptr + "]/field");
						if (!ValueHelper.tq(columnName)) {
							connprops.OG("JSONRequestValue", columnName);
							pathIndex.C(columnName, ptr);
						} else {
							connprops.OG("JSONRequestValue", path);
							pathIndex.C(path, ptr);
						}
						ptr++;
					}
				}
			} else { // we have a hard coded list of attributes
				// For example, "Time,Count" gives Row[0] = Time and Row[1] = Count, in list order.
				pickAttrs = ValueHelper.VN(connprops.cn("IncludeAttributes") , ",");
				for (int j = 0; j < pickAttrs.Length; j++) {
					connprops.OG("JSONRequestPath", "/json/fields/Row[" + ptr + "]/field");
					connprops.OG("JSONRequestValue", pickAttrs[j]);
					pathIndex.C(pickAttrs[j], ptr);
					ptr++;
				}
			}

			// only gather up these fields if they are not already among the attributes
			findOnly = new string[] { "AppId_Version", "Time" };
			adddatelogicalfields = false;
			adddatemetadatafetimelogicalfields = false;


			// AppId_Version and Time always end up in pathIndex, either requested or added here.
			// The flags mark names added only for filtering, so the aggregate pass below skips
			// them.
			for (int j = 0; j < 2; j++) {
				key = findOnly[j];
				if (!pathIndex.ContainsKey(key)) {            
					connprops.OG("JSONRequestPath", "/json/fields/Row[" + ptr + "]/field");
					connprops.OG("JSONRequestValue", key); // the name for this being returned
					pathIndex.C(key, ptr);
					ptr++;
					if (key.Equals("AppId_Version")) {
						adddatelogicalfields = true;
					} else if (key.Equals("Time")) {
						adddatemetadatafetimelogicalfields = true;
					}
				}
			}
			// Must match the key ProcessMetadataRecord builds from domain + "." + name, e.g.
			// QueryDomain "D" and QueryName "Q" give "D.Q".
			domainname = Context.JE("QueryDomain") + "." + Context.JE("QueryName");
			domainFields = (ScopeMap) MetadataCache.W(UserConnectionKey);
			if (!domainFields.ContainsKey(domainname)) { throw new RemotingException("EvbeNiaADOOps", domainname + " not found within the metadata query and does not appear to be supported."); }
			allowedFields = (ScopeMap) domainFields.W(domainname);

			// build a list of queryfilter fields
			filterFieldValue = new ScopeMap();

			if (!ValueHelper.tq(connprops.cn("Where"))) {
				// Where is a '|'-separated list of "field=value" clauses split at the first '='.
				// For example, "Time=min:100|Platform=a;b" gives Time → "min:100" and Platform →
				// "a;b".
				whereClauses = ValueHelper.VN(connprops.cn("Where"), "|");
				foreach (string whereClause_loopVariable in whereClauses) {
					filterValue = whereClause_loopVariable;
          separatorIndex_loopVariable = filterValue.IndexOf('=');
					filterFieldValue.e(StringComparer.b(filterValue, 0, separatorIndex_loopVariable), StringComparer.N(filterValue, separatorIndex_loopVariable+1));
				}
				
				iterator = filterFieldValue.M();
				while (iterator.cH()) {
					key = (string)iterator.cm();

					// Only fields with a filter type from TreatDataTypes produce filter JSON;
					// other Where keys are ignored. "DateRange" maps to RangeFilterDTO, and every
					// other type maps to PickFilterDTO.
					if (FilterTypes.ContainsKey(key)) {
						filteringType = (string) FilterTypes.W(key);
						if (filteringType.Equals("Application")) {
							asType = "AggregationDTO.PickFilterDTO, AggregationDTO";
						} else if (filteringType.Equals("DateRange")) {
							asType = "AggregationDTO.RangeFilterDTO, AggregationDTO";
						} else {
							asType = "AggregationDTO.PickFilterDTO, AggregationDTO";
						}

						connprops.OG("JSONRequestPath", "/json/fields/Row[" + pathIndex.C(key) + "]/filter/__type");
						connprops.OG("JSONRequestValue", asType);
						connprops.OG("JSONRequestPath", "/json/fields/Row[" + pathIndex.C(key) + "]/filter/type");
						connprops.OG("JSONRequestValue", (string) FilterTypes.W(key));

						// Values are ';'-separated. A DateRange entry "min:100;max:200" writes
						// filter/min = 100 and filter/max = 200, while a single "min:100" also
						// gets the max filled in. Pick values "a;b" become filter/values/Row[0]
						// and Row[1].
						filterValues = ValueHelper.VN((string) filterFieldValue.W(key), ";");
						for (int j = 0; j < filterValues.Length; j++) {
							if (filteringType.Equals("DateRange")) {
								boundName = filterValues[j].Substring(0, filterValues[j].IndexOf(':'));
								connprops.OG("JSONRequestPath", "/json/fields/Row[" + pathIndex.C(key) + "]/filter/" + boundName);
								connprops.OG("JSONRequestValue", filterValues[j].Substring(filterValues[j].IndexOf(':') + 1));
								// a single bound gets the opposite bound filled in with its widest value
								if (j == 0 && filterValues.Length == 1) {
									if (boundName.Equals("min")) {
										connprops.OG("JSONRequestPath", "/json/fields/Row[" + pathIndex.C(key) + "]/filter/max");
										connprops.OG("JSONRequestValue", "643445856000000000");
									} else {
										connprops.OG("JSONRequestPath", "/json/fields/Row[" + pathIndex.C(key) + "]/filter/min");
										connprops.OG("JSONRequestValue", "0");
									}
								}
							} else {
								connprops.OG("JSONRequestPath", "/json/fields/Row[" + pathIndex.C(key) + "]/filter/values/Row[" + j + "]");
								// This value begins with a quote rather than '{' or '[', so
								// BuildRequestBody passes it to json.iw.
								connprops.OG("JSONRequestValue", "\"__type\":\"CommonDTO.formatted, CommonDTO\",\"value\":\"" + filterValues[j] + "\"");
							}
						}
					}
				}
			}

			key = "AppId_Version";
			// Without a Where clause for it, the field's whole filter comes from the cached
			// metadata text for this domain. The lookup succeeds because the findOnly loop put
			// both names into pathIndex.
			if (!filterFieldValue.ContainsKey(key)) {            
				connprops.OG("JSONRequestPath", "/json/fields/Row[" + pathIndex.C(key) + "]/filter");
				connprops.OG("JSONRequestValue", (string) allowedFields.W(key));
			}
			key = "Time";
			// overall provide a default filter so we don't get a huge amount of data
			if (!filterFieldValue.ContainsKey(key)) {            
				connprops.OG("JSONRequestPath", "/json/fields/Row[" + pathIndex.C(key) + "]/filter");
				connprops.OG("JSONRequestValue", (string) allowedFields.W(key));
			}

			aggregateOptions = new MessageMap<string, string>();
			// AggregateFields and AggregateOptions are parallel comma lists, and missing options
			// become "". For example, fields "A,B" with options "sum" give A → "sum" and B → "".
			whereParts = ValueHelper.VN(ValueHelper.z(Context.JE("AggregateFields"), ""), ",");
			valueParts = ValueHelper.VN(ValueHelper.z(Context.JE("AggregateOptions"), ""), ",");
			for (int j = 0; j < whereParts.Length; j++)
			{
				fieldName = whereParts[j];
				filterValue = "";
				if (j < valueParts.Length) {
					filterValue = valueParts[j].Trim();
				}
				aggregateOptions.C(fieldName, filterValue);
			}

			groupByOptions = new MessageMap<string, string>();
			if (!ValueHelper.tq(connprops.cn("GroupBy"))) {
				groupByParts = ValueHelper.VN(ValueHelper.z(Context.JE("GroupBy"), ""), ",");
				for (int j = 0; j < groupByParts.Length; j++) {
					// Entries look like "field:option" or just "field". Because colonIndex must be
					// above 0, ":x" is kept whole as a name with an empty option.
					colonIndex = groupByParts[j].IndexOf(':');
					if (colonIndex > 0) {
						groupByOptions.C(groupByParts[j].Substring(0, colonIndex), groupByParts[j].Substring(colonIndex + 1));
					} else {
						groupByOptions.C(groupByParts[j], "");
					}
				}
			}

			whereParts = new string[aggregateOptions.k()];
			valueParts = new string[aggregateOptions.k()];

			pos = 0;
			// First pass, in pathIndex order, over aggregated fields that were also requested. A
			// non-empty GroupBy option wins over the AggregateOptions value; for example, A with
			// AggregateOptions "sum" and GroupBy "A:day" gets "day". Used names are removed from
			// both maps so the second pass does not repeat them.
			iterator = pathIndex.h();
			while (iterator.cH())
			{
				wherefield = (string)iterator.cm();
				if (adddatelogicalfields && StringComparer.a(wherefield, "AppId_Version"))
				{
					continue;
				}
				if (adddatemetadatafetimelogicalfields && StringComparer.a(wherefield, "Time"))
				{
					continue;
				}
				if (aggregateOptions.ContainsKey(wherefield))
				{
					whereParts[pos] = wherefield;
					if (groupByOptions.ContainsKey(wherefield) && !ValueHelper.tq(groupByOptions.C(wherefield)))
					{
						valueParts[pos] = groupByOptions.C(wherefield);
						groupByOptions.g(wherefield);
					}
					else if (!ValueHelper.tq(aggregateOptions.C(wherefield)))
					{
						valueParts[pos] = aggregateOptions.C(wherefield);
					}

					aggregateOptions.g(wherefield);
					pos++;
				}
			}
			// Second pass: GroupBy names still present in aggregateOptions, i.e. aggregated fields
			// that were not requested as attributes.
			iterator = groupByOptions.h();
			while (iterator.cH())
			{
				key = (string)iterator.cm();
				if (aggregateOptions.ContainsKey(key))
				{
					whereParts[pos] = key;
					if (!ValueHelper.tq(groupByOptions.C(key)))
					{
						valueParts[pos] = groupByOptions.C(key);
					}
					groupByOptions.g(key);
					pos++;
				}
			}
			// Sorting keeps each option paired with its field. An options row is written only when
			// its option is non-empty.
			if (pos > 0) {
				SortByName(whereParts, valueParts);
				for (int j = 0; j < pos; j++) {
					connprops.OG("JSONRequestPath", "/json/aggregate_on/Row[" + j + "]/field");
					connprops.OG("JSONRequestValue", whereParts[j]);
					if (!ValueHelper.tq(valueParts[j])) {
						connprops.OG("JSONRequestPath", "/json/aggregate_on/Row[" + j + "]/options");
						connprops.OG("JSONRequestValue", valueParts[j]);
					}
				}
			} else { // an empty array has to be specified
				// "[]" starts with '[', so BuildRequestBody passes it through json.C.
				connprops.OG("JSONRequestPath", "/json/aggregate_on");
				connprops.OG("JSONRequestValue", "[]");
			}

		}

		/// <summary>
		/// Every branch pushes exactly one JSONResponsePath, one JSONResponseAttrName and one
		/// JSONResponseFieldName, or nothing at all, so the three counts stay equal as
		/// WorkbenchPostOperation.Execute requires. A column with an xPath maps that path, using
		/// its field name or else its columnName. A field-only column gets an empty path, which
		/// Execute turns into a bare field-name key.
		/// </summary>
		private void TreatAggregations(SchemaRow connprops) {
			SchemaRow prop;
			string path, columnName, fieldName;

			foreach (SchemaRow prop_loopVariable in QueryColumns) {
				prop = prop_loopVariable;

				path = ValueHelper.z(prop.cn("columnName"), "");
				columnName = ValueHelper.z(prop.cn("other:xPath"), "");
				fieldName = ValueHelper.z(prop.cn("other:fieldName"), "");
				if (!ValueHelper.tq(columnName)) { // only add paths that are actual paths
					connprops.Oi("JSONResponsePath#", columnName);
					connprops.Oi("JSONResponseAttrName#", path);
					if (!ValueHelper.tq(fieldName)) {
						connprops.Oi("JSONResponseFieldName#", fieldName);
					} else {
						connprops.Oi("JSONResponseFieldName#", path);
					}
				} else if (!ValueHelper.tq(fieldName)){ // not a path, but a field name?
					connprops.Oi("JSONResponsePath#", "");
					connprops.Oi("JSONResponseAttrName#", path);
					connprops.Oi("JSONResponseFieldName#", fieldName);
				} // if it is not a path, or a field, it's just an attr name for return values, and no change

			}
		}


		// this updates results from the request with their correct types and correct values
		public void ProcessMetadataRecord(SchemaRow prop) {
			string fieldName;
			ScopeMap fields;
			ScopeMap domainFields;
			string domainname;
			// True only inside GetBaseFields, so records arriving then describe a domain's fields.
			// At any other time they are result rows.
			if (IsResolvingMetadata) {
				fields = new ScopeMap();
				domainname = ValueHelper.z(prop.cn("domain"), "") + "." + ValueHelper.z(prop.cn("name") , "");
				// The field name and the filters entry at the same index i form one pair in the
				// per-domain map.
				for (int i = 0; i < prop.cq("fields"); i++) {
					string tmpPropertyValue = ValueHelper.z(prop.Ot("filters", i), "").Trim();

					// keep the first element when the filters come back as an array
					if (!ValueHelper.tq(tmpPropertyValue) && tmpPropertyValue[0] == '[') {
						tmpPropertyValue = StringComparer.b(tmpPropertyValue, 1, tmpPropertyValue.Length - 1).Trim();
						if (tmpPropertyValue[0] == '{') {
							tmpPropertyValue = "{" + StringComparer.N(tmpPropertyValue, tmpPropertyValue.IndexOf('"'));
						}
					}   

					fields.e(prop.Ot("fields", i), tmpPropertyValue);
				}
				domainFields = new ScopeMap();

				// Both branches leave domainname mapped to the fresh fields map and replace any
				// earlier entry. The first branch changes the cached ScopeMap in place; the second
				// stores a new map under UserConnectionKey.
				if (MetadataCache.ContainsKey(UserConnectionKey) ) {
					domainFields = (ScopeMap) MetadataCache.W(UserConnectionKey);
					if (domainFields.ContainsKey(domainname)) {
						domainFields.V(domainname);
					}
					domainFields.e(domainname, fields);
				} else {
					if (domainFields.ContainsKey(domainname)) {
						domainFields.V(domainname);
					}
					domainFields.e(domainname, fields);
					MetadataCache.e(UserConnectionKey, domainFields);
				}
			} else if (MaxItems < 0 || ItemsReturned < MaxItems) {
				ItemsReturned++;

				using (NodeEnumerator<string> columns = DateTimeColumns.N()) {
					while (columns.MoveNext()) {
						fieldName = columns.Current;
						if (!ValueHelper.tq(prop.cn(fieldName))) {
							// Values are read as a long (0 if unreadable) and reformatted with
							// "yyyy-MM-dd'T'HH:mm:ss"; time columns use an empty pattern instead.
							TimeStamp d = new TimeStamp(ValueHelper.y(prop.cn(fieldName) , 0L));
							prop.Oi(fieldName, d.jt("yyyy-MM-dd'T'HH:mm:ss"));
						}
					}
				}

				using (NodeEnumerator<string> columns = TimeColumns.N()) {
					while (columns.MoveNext()) {
						fieldName = columns.Current;
						if (!ValueHelper.tq(prop.cn(fieldName))) {
							TimeStamp d = new TimeStamp(ValueHelper.y(prop.cn(fieldName) , 0L));
							prop.Oi(fieldName, d.jt(""));
						}
					}
				}

				// AppValue "12_34" sets CompanyId "12" and AppId "34". A value with no '_' sets
				// neither, and parts after the second are ignored.
				string[] appVers = ValueHelper.VN(ValueHelper.z(prop.cn("AppValue") , ""), "_");
				if (appVers.Length >= 2) {
					prop.Oi("CompanyId", appVers[0]);
					prop.Oi("AppId", appVers[1]);
				}
	
				Context.Jv();
			}
		}

		/// <summary>
		/// IsResolvingMetadata is raised around the metadata call so that records routed back to
		/// this object take the cache branch of ProcessMetadataRecord. The finally block lowers it
		/// even when the call throws, so later data rows are not handled as metadata.
		/// </summary>
		private void GetBaseFields() {
			IsResolvingMetadata = true;
			try {
				SchemaRow apiconnectionprops = Context.JG();
				apiconnectionprops.cD(Context.SZ());

				ConnectionSettingsCopier.CopyConnectionSettings(Context, apiconnectionprops);

				Context.iJ(new MetadataQueryOperation(), apiconnectionprops, this);
			}
			finally {

				IsResolvingMetadata = false;
			}
		}

		/// <summary>
		/// Keyed by UserConnectionKey. Each value is a ScopeMap from "domain.name" to a ScopeMap of
		/// field name → filter text, shared by all instances.
		/// </summary>
		protected internal static ScopeMap MetadataCache = new ScopeMap();

    /// <summary>
    /// A selection sort over the filled part of mainValues; the first null marks the end, since the
    /// arrays are sized for all aggregate fields. currentValues is swapped in step. For example,
    /// ["B","A",null] with [ "x",null,null ] becomes ["A","B",null] with [null,"x",null]. The order
    /// follows String.CompareTo, which is culture-sensitive.
    /// </summary>
    private void SortByName(string[] mainValues, string[] currentValues) {
      int length = mainValues.Length;
      int j, index;
      string currentMainValue, currentSideValue;

      for (int k = 0; k < length - 1; k++) {
        if (mainValues[0] == null) { break; }
        index = k;

        for (j = k + 1; j < length; j++) {
          if (mainValues[j] == null) {
            break;
          }
          if (mainValues[j].CompareTo(mainValues[index]) < 0) {
            index = j;
          }
        }

        if (index != k) {
          currentMainValue = mainValues[k];
          mainValues[k] = mainValues[index];
          mainValues[index] = currentMainValue;
          
          currentSideValue = currentValues[k];
          currentValues[k] = currentValues[index];
          currentValues[index] = currentSideValue;
        }
      }
    }

		/// <summary>
		/// Filled by TreatDataTypes with ColumnName values and read by ProcessMetadataRecord to
		/// reformat those columns.
		/// </summary>
		protected internal ItemCollection<string> DateTimeColumns = new ItemCollection<string>(), TimeColumns = new ItemCollection<string>();

		/// <summary>
		/// Maps a field name to its filter type, e.g. "DateRange", for TreatFilters.
		/// </summary>
		protected internal ScopeMap FilterTypes = new ScopeMap();

		/// <summary>
		/// MaxItems -1 means unlimited; ItemsReturned counts the rows ProcessMetadataRecord has
		/// accepted.
		/// </summary>
		protected internal int MaxItems = -1, ItemsReturned = 0;

		protected internal string UserConnectionKey = "";

    protected internal bool IsResolvingMetadata = false;
	}

	/// <summary>
	/// Both overrides delegate to a MetadataStore that each instance creates for itself.
	/// </summary>
	internal class MetadataForwarder : MetadataProviderBase
	{
		public override ItemCollection<string> GetKeys() {
			ItemCollection<string> retval = store.OK();
			return retval;
		}

		public override string ResolveValue(string usersProvided, MetadataRequestOptions provider) {
			string retval = store.Gt(usersProvided, provider);
			return retval;
		}

		private MetadataStore store = new MetadataStore();
	}

}
