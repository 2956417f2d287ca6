/*
 * Sends a RetrieveMultiple SOAP request for one page of records and turns the streamed response
 * into rows. The request is built either from templates (entity name, orderings, column set, page
 * info) or from caller-supplied fetch XML with paging values spliced into its fetch tag. The
 * response is then read element by element: ReadElementStart and ReadElementEnd pass the current
 * element path to ProcessStart and ProcessEnd. Those two share state in fields (current attribute
 * key and type, aliased entity and attribute, party lists, paging cookie, more-records flag) and
 * pass values to context.aR. At each entity end a row is counted and context.Ks is called. Execute
 * must run first, because it stores the context and sets the counters the handlers read.
 */
using System;
using System.Data.SqlTypes;
using System.Security;

namespace CrmConnector
{
	///
	/// Reads the records of an entity set from a RetrieveMultiple response, page by page.
	///
	internal class PagedFetchReader : ConnectorBase2, IConnector
	{
        /*
         * Private (internal) Instance Constants
         */
        // xml xpath to the total record count
        private const string	TotalRecordCountPath ="/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/totalrecordcount";
        // xml xpath to "morerecords"
        private const string 	MoreRecordsPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/morerecords";
        // xml xpath to the paging cookie that points to the next record
        private const string    PagingCookiePath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/pagingcookie";
        /// <summary>
        /// Path of the entity list. Its end element sets entitiesFound in ProcessEnd. All path
        /// constants are lowercase because they are compared with the lowercased element path.
        /// </summary>
        private const string    EntitiesPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities";
        /// <summary>
        /// Path of each record. At its start ProcessStart clears formattedKeys and ends
        /// beforeFirstEntity. At its end ProcessEnd counts the record and may emit a row.
        /// </summary>
        private const string    EntityPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity";
        /// <summary>
        /// Path of each attribute key/value pair. At its start ProcessStart flushes the previous
        /// pair's party lists and resets the per-attribute fields, so each pair starts with an
        /// empty key and type.
        /// </summary>
        private const string    AttributePath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype";
        /// <summary>
        /// The text read at this element becomes attributeKey, the name every later value of the
        /// pair is stored under.
        /// </summary>
        private const string    AttributeKeyPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/key";
        /// <summary>
        /// Holds the value for the simple types in ProcessStart. At this element's end, ProcessEnd
        /// reads its "type" XML attribute into attributeType.
        /// </summary>
        private const string    AttributeValuePath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value";
        /// <summary>
        /// Nested value element that carries the number for money and option set attributes.
        /// </summary>
        private const string    ValueValuePath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/value";
        /// <summary>
        /// Id of an entity reference, stored under attributeKey plus AttributeNames.TM.
        /// </summary>
        private const string    ValueIdPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/id";
        /// <summary>
        /// Logical name of an entity reference, stored under attributeKey plus AttributeNames.TY.
        /// </summary>
        private const string    ValueLogicalNamePath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/logicalname";
        /// <summary>
        /// Display name of an entity reference, stored under attributeKey plus AttributeNames.TK.
        /// </summary>
        private const string    ValueNamePath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/name";
        
        // attribute containing the values.
        private const string    PartyAttributePath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/entities/entity/attributes/keyvaluepairofstringanytype";
        /// <summary>
        /// Key of each party inside an entity collection. Its text, lowercased, goes into partyKey.
        /// Only parties whose key equals AttributeNames.TR have their id, logical name and name
        /// collected.
        /// </summary>
        private const string	PartyKeyPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/entities/entity/attributes/keyvaluepairofstringanytype/key";
        /// <summary>
        /// Party id, appended to partyIds when partyKey matches.
        /// </summary>
        private const string	PartyIdPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/entities/entity/attributes/keyvaluepairofstringanytype/value/id";
        /// <summary>
        /// Party logical name, appended to partyLogicalNames when partyKey matches.
        /// </summary>
        private const string	PartyLogicalNamePath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/entities/entity/attributes/keyvaluepairofstringanytype/value/logicalname";
        /// <summary>
        /// Party name, appended to partyNames when partyKey matches.
        /// </summary>
        private const string	PartyNamePath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/entities/entity/attributes/keyvaluepairofstringanytype/value/name";
        
		// attribute containing the values.
        private const string    AliasedEntityPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/entitylogicalname";
        /// <summary>
        /// Attribute logical name of an aliased value. Together with the entity logical name it
        /// forms the aliasKey "entity_attribute".
        /// </summary>
        private const string    AliasedAttributePath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/attributelogicalname";
        /// <summary>
        /// Value element of an aliased value. Its start supplies the value, and its end is where
        /// ProcessEnd reads the "type" XML attribute into aliasedType.
        /// </summary>
        private const string    AliasedValuePath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/value";
        
        /// <summary>
        /// Nested value of an aliased value. It is treated the same as AliasedValuePath when a
        /// value is captured.
        /// </summary>
        private const string	AliasedValueValuePath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/value"+"/value";
        /// <summary>
        /// Id of an aliased entity reference.
        /// </summary>
        private const string	AliasedIdPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/value"+"/id";
        /// <summary>
        /// Logical name of an aliased entity reference.
        /// </summary>
        private const string	AliasedLogicalNamePath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/value"+"/logicalname";
        /// <summary>
        /// Display name of an aliased entity reference.
        /// </summary>
        private const string	AliasedNamePath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/attributes/keyvaluepairofstringanytype/value/value"+"/name";
        /// <summary>
        /// Container of each record's formatted values, read only when includeFormatted is true.
        /// </summary>
        private const string    FormattedValuesPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/formattedvalues";
        /// <summary>
        /// Key of a formatted value. It overwrites attributeKey so that the following
        /// FormattedValuePath can look it up.
        /// </summary>
        private const string    FormattedKeyPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/formattedvalues"+"/keyvaluepairofstringstring/key";
        /// <summary>
        /// Text of a formatted value. It is stored under the key that formattedKeys maps the dashed
        /// attribute key to.
        /// </summary>
        private const string    FormattedValuePath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult"+"/entities/entity/formattedvalues"+"/keyvaluepairofstringstring/value";
     
        // soap request used to obtain data.
        private static string	RequestTemplate =
                        "\n"+
                        "  <soap:Body>\n" +
                        "    <RetrieveMultiple xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n" +
                        "      <query i:type=\"b:QueryExpression\"\n"+
                        "      xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\"\n" +
                        "      xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">{2}{4}\n" +
                        "        <b:EntityName>{0}</b:EntityName>\n" +
                        "        <b:Orders>{1}\n" +
                        "        </b:Orders>{3}\n" +
                        "      </query>\n" +
                        "    </RetrieveMultiple>\n" +
                        "  </soap:Body>\n" +
                        "</soap:Envelope>";
    
        // soap request used to obtain the paging information.
        private static string	PageInfoTemplate =
                        "\n" +
                        "         <b:PageInfo>\n" +
                        "           <b:Count>{0}</b:Count>\n" +
                        "           <b:PageNumber>{1}</b:PageNumber>\n" +
                        "           <b:PagingCookie>{2}</b:PagingCookie>\n" +
                        "           <b:ReturnTotalRecordCount>true</b:ReturnTotalRecordCount>\n" +
                        "         </b:PageInfo>";
    
        // soap request used to obtain the orderby information.
        private static string 	OrderTemplate =
                        "\n" +
                        "           <b:OrderExpression>\n" +
                        "              <b:AttributeName>{0}</b:AttributeName>\n" +
                        "              <b:OrderType>{1}</b:OrderType>\n" +
                        "           </b:OrderExpression>";
        
        // soap request used to specify the columns.
        private static string	ColumnSetTemplate =
                        "\n" +
                        "        <b:ColumnSet>\n" +
                        "          <b:AllColumns>{0}</b:AllColumns>\n" +
                        "          <b:Columns>{1}\n" +
                        "          </b:Columns>\n" +
                        "        </b:ColumnSet>";
        
        // soap request used to specify a single column.
        private static string	ColumnTemplate =
                        "\n" +
                        "              <arr:string xmlns:arr=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\">{0}</arr:string>";
        
        /*
         * Private (internal) Instance Attributes
         */
		private ConnectorContext context;
		/// <summary>
		/// Set when the entity list ends. If an element at AttributeNames.TH starts while this is
		/// still false, ProcessStart records an error in coy.
		/// </summary>
		private bool 	entitiesFound = false;
		/// <summary>
		/// Stays true until the first entity starts, so entity or total-record-count end elements
		/// met earlier never produce a row. Execute sets it back to true before each request.
		/// </summary>
		private bool 	beforeFirstEntity = true;
		/// <summary>
		/// Lowercased text of the morerecords element. Only the exact value "true" lets a row carry
		/// rows@next.
		/// </summary>
		private string	moreRecords = "false"; 
		/// <summary>
		/// Starts with the cookie given by the caller and is sent with the request. It is replaced
		/// by the response's cookie, lowercased and passed through StringUtil.NW, and then written
		/// into rows@next.
		/// </summary>
		private string	pagingCookie = "";
		/// <summary>
		/// Key of the attribute now being read. The formatted-value branch reuses it for the
		/// formatted key.
		/// </summary>
		private string	attributeKey = "";
		/// <summary>
		/// Lowercased type of the current attribute, taken from the value element's "type" XML
		/// attribute. An empty string selects the simple-value branch.
		/// </summary>
		private string  attributeType = "";
		/// <summary>
		/// Type of the value wrapped in an aliased value. It chooses between the option set and
		/// entity reference handling.
		/// </summary>
		private string  aliasedType = "";
		
		// total count of records retrieved.
		private int 	resultsReturned = 0;
		// total count of records to retrieve.
		private int	maxResults = 0;
		// the page number to request.
		private int 	pageNumber = 1;
		// the entity to query
		private string  entityName = "";
		/// <summary>
		/// Party ids of the current entity collection, each followed by AttributeNames.T, so the
		/// list ends with a separator. Two parties give "id1" + T + "id2" + T.
		/// </summary>
		private string  partyIds = "";
		/// <summary>
		/// Party names, built the same way as partyIds.
		/// </summary>
		private string  partyNames = "";
		/// <summary>
		/// Party logical names, built the same way as partyIds.
		/// </summary>
		private string  partyLogicalNames = "";
		/// <summary>
		/// Key of the party now being read. It is reset at each party start so one party's key
		/// cannot apply to the next.
		/// </summary>
		private string  partyKey = "";
		/// <summary>
		/// Entity logical name of the current aliased value. It keeps its value until the next one
		/// is read.
		/// </summary>
		private string  aliasedEntity = "";
		/// <summary>
		/// Attribute logical name of the current aliased value. It also keeps its value until
		/// replaced.
		/// </summary>
		private string  aliasedAttribute = "";
		
		// maps attribute keys to the keys of their formatted values
		private EntityCache formattedKeys = new EntityCache();
		
		/// <summary>
		/// When true, option set values are not written directly. Their keys are instead registered
		/// in formattedKeys so the formatted text is stored in their place.
		/// </summary>
		private bool includeFormatted = false;

        ///
        /// A method response retriving provider info plus a brief overview of usage.
        ///
        public string BuildDescription()
        {
        	// Collects the XML description of this operation's inputs and outputs.
        	DescriptionBuilder		builder;
        	
        	builder = new DescriptionBuilder();
            
            // Opens the info element. Every following entry must come before the closing tag added
            // at the end.
            builder.qD("<rsb:info                      desc='Returns information about all entities and their columns in MSCRM.'>");
            // Inserts ConnectorBase.H between the info opening and the operation-specific inputs.
            builder.qD( ConnectorBase.H );
            // Only entityset is marked required. The select default of '*' matches BuildColumnSet,
            // which asks for all columns on '*'.
            builder.qD("<input name='entityset'        desc='The entity set to search.' required='true' />");
            builder.qD("<input name='select'           desc='Specifies a sub set of properties to return.' default='*' />");
            builder.qD("<input name='orderby'          desc='Determines what values are used to order a collection of records.' />");
            builder.qD("<input name='pagesize'         desc='Determines what the return number of entity per page.' default='50'/>");
            builder.qD("<input name='pagecount'        desc='The page number of results currently being read.' />");
            builder.qD("<input name='resultsreturned'  desc='Number of results already returned.' />");
            builder.qD("<input name='cookiestring'     desc='A cookie string pertaining to the next set of results.' />");
            // When query is given, Execute sends it as fetch XML instead of building a
            // QueryExpression from entityset, select and orderby.
            builder.qD("<input name='query'            desc='Query XML that specifies the object to query, the fields to return, and any conditions.' />");
            builder.qD("<input name='top'              desc='Determines the maximum number of records to return.' />");
            builder.qD("<input name='cache:*'          desc='The metedata of each columns.' />");
            builder.qD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            
            //Connection properties
            builder.qD( "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
                                "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
                                "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
                                "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
                                "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
                                "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
                                "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
                                "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" );
            builder.qD( "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
                                "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
                                "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
                                "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
                                "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" );
            builder.qD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            // An empty entry separates the inputs from the output declaration.
            builder.qD("");
            // Output columns are not fixed. They depend on the attributes each returned record
            // carries.
            builder.qD("<output name='*'             desc='Output varies depending on the type of entity.' />");
            builder.qD( "</rsb:info>" );
            
            // The closing tag is already added, so the builder text is the complete description.
            string result = builder.ToString();
            
            return (result);
        }

        ///
        /// Sends the query and reads the returned records.
        ///
		public void Execute( ConnectorContext  context )
		{
			// Kept in a field because the parse handlers, not Execute, pass the values to
			// context.aR.
			this.context = context;
			this.S( context );
			// Reset first, then overwritten when a prior count is supplied. This count is what
			// limits rows against top.
			this.resultsReturned = 0;
            string pageSize; 
            string fetchXml;
           
            // Continuation inputs from a previous page (count so far, paging cookie, page number)
            // are read only when StringUtil.Na returns false for them. Otherwise the field
            // initializers stay: cookie "", page 1.
            if(!StringUtil.Na(this.context.no(AttributeNames.ja)))
            {
                this.resultsReturned = StringUtil.NQ(this.context.no(AttributeNames.ja));
            }
            if(!StringUtil.Na(this.context.no(AttributeNames.je)))
            {
                this.pagingCookie = this.context.no(AttributeNames.je);
            }
			if(!StringUtil.Na(this.context.no(AttributeNames.jp)))
			{
				this.pageNumber = StringUtil.NQ(this.context.no(AttributeNames.jp));
			}
			// maxResults of -1 means no limit, and ProcessEnd checks for that value. With top "5"
			// and no prior count, at most 5 rows are emitted. With top "0", none are.
			string top = this.context.no(AttributeNames.jN);
			if(!StringUtil.Na(top))
			{
				this.maxResults = StringUtil.NQ(top);
			}else
			{
			    this.maxResults = -1;
			}

			// Page size comes from its own input and falls back to ConnectorBase.x, turned into a
			// string by string.Concat.
			pageSize = context.no(AttributeNames.jI);
						
			if (StringUtil.Na(pageSize))
			{
				pageSize = string.Concat(ConnectorBase.x);
			}
			// The second argument, false, is passed to StringUtil.t together with the input.
			this.includeFormatted = StringUtil.t(context.no(AttributeNames.j), false);
            // Fetch XML takes precedence. Only when it is absent is the request built from the
            // entity name and the templates.
            fetchXml  =context.no( AttributeNames.a );
            this.beforeFirstEntity = true;
            if (StringUtil.Na(fetchXml))
            {
                this.entityName = ConnectorBase.P(context.no( AttributeNames.d ));
                this.SendFetchRequest(context, this.entityName, pageSize, string.Concat(this.pageNumber), this.pagingCookie);
            }
			else
			{  
		        // The page size travels as the fetch count and the page number as a string. The
		        // cookie is whatever the continuation input gave, or "".
		        this.SendFetchXml(context, pageSize, string.Concat(this.pageNumber), this.pagingCookie);
			}
		        
            // Called after the request is sent, with the name of the exception kind.
            this.B("SearchException");
        }


        ///
        /// Construct the soap request from the fetch XML.
        ///
		private void  SendFetchXml(ConnectorContext  context,string top, string page, string cookieString)
		{
			// The input is read again here rather than passed in. If it is missing, this method
			// throws.
			string query = context.no( AttributeNames.a );
			if (StringUtil.Na( query))
			{
				throw ExceptionFactory.u("CoreException", "The fetchXML is null or empty.", new object[0]);
			}
			// Paging is added by text replacement: every "<fetch " becomes "<fetch
			// paging-cookie=\"C\" page=\"P\" count=\"N\" ". For example, page "2" with count "50"
			// yields page="2" count="50". A fetch tag written without a space after "fetch" gets
			// no paging attributes.
			string original = query;
			string fetchTag = "<fetch ";
			string[] parts = new string[7];
			parts[0] = "<fetch paging-cookie=\"";
			parts[1] = cookieString;
			parts[2] = "\" page=\"";
			parts[3] = page;
			parts[4] = "\" count=\"";
			parts[5] = top;
			parts[6] = "\" ";
			query = original.Replace(fetchTag, string.Concat(parts));
			// Windows line breaks are removed before the text goes to StringUtil.NW and then to O.
			query = query.Replace("\r\n", "");
			query = StringUtil.NW( query);
			string request = this.O( query );
            
			// Both branches send to the same entityset value. The flag c picks which ConnectorBase
			// y overload builds the message.
			string entityset = ConnectorBase2.E( this.A );
            if (this.c)
            {
                this.G(ConnectorBase2.y(this.cpc, entityset, ConnectorBase2.r("RetrieveMultiple", false), request));
            }
            else
            {
                // In this branch the text from i(...) for RetrieveMultiple is prefixed to the
                // request body.
                this.G(ConnectorBase.y(this.cpc, (SecureMessageBuilder)null, entityset, this.i(context.no(AttributeNames.H), "RetrieveMultiple", entityset, false) + request));
            }
			
		}

        ///
        /// Construct the soap request with ordering.
        ///
        protected internal void SendFetchRequest(ConnectorContext context, string entityName, string top, string page, string cookieString)
        {
            // Orderings come from ConnectorBase.u using OrderTemplate. The jf input fills the
            // template's {4} slot, next to the page info.
            string query = this.BuildRequest(entityName, ConnectorBase.u(context, OrderTemplate), this.BuildColumnSet(context), this.BuildPageInfo(top, page, cookieString), context.no(AttributeNames.jf));

            // Sending follows the same two branches on c as SendFetchXml.
            string entityset = ConnectorBase2.E( this.A );
            if (this.c)
            {
                this.G(ConnectorBase2.y(this.cpc, entityset, ConnectorBase2.r("RetrieveMultiple", false), query));
            }
            else
            {
                this.G(ConnectorBase.y(this.cpc, (SecureMessageBuilder)null, entityset, this.i(context.no(AttributeNames.H), "RetrieveMultiple", entityset, false) + query));
            }
        }

        ///
        /// Construct the soap request.
        ///
        private string  BuildRequest(string entityName, string orders, string columnSet, string pageInfo, string metadataOnly)
        {
            // Placeholder order: {0} escaped entity name, {1} orders, {2} column set, {3} page
            // info, {4} the extra value, with null turned into "". Only the entity name is escaped
            // here.
            string  request = string.Format(RequestTemplate, SecurityElement.Escape(entityName), orders, columnSet, pageInfo, metadataOnly == null ? "" : metadataOnly);
            
            return (request);
        }
        
        ///
        /// Generate the record's column.
        ///
        protected internal string BuildColumnSet( ConnectorContext context )
        {
            string columns = context.no(  AttributeNames.jR );
            string columnsXml =
                "";
            string[] parts;
            int index;
            string result;
            
            // An empty select or "*" adds no column elements, which makes AllColumns true. For
            // "name,city" two string elements are added and AllColumns is false. Parts are not
            // trimmed, so " city" keeps its space.
            if ( ! ( StringUtil.Na( columns ) || columns.Equals("*") ) )
            {
                parts =  columns.Split(',');
                for ( index = 0;  index < parts.Length;  index++ )
                {
                    columnsXml = columnsXml + string.Format(ColumnTemplate, SecurityElement.Escape(parts[index]));
                }
            }
            
            // AllColumns is derived from whether any column text was produced, so the flag and the
            // Columns list cannot disagree.
            result = string.Format(ColumnSetTemplate, StringUtil.Na(columnsXml) ? "true":"false", columnsXml);
            
            return (result);
        }
        
        ///
        /// Generate the soap request's paging information.
        ///
        private string  BuildPageInfo(string count, string page, string cookie)
        {
            // Count, page and cookie are placed as given. ReturnTotalRecordCount is always true in
            // the template.
            string result = string.Format(PageInfoTemplate, count, page, (cookie));
            return(result);
        }
        
        
		public override void ReadElementStart(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			try {
				// The handler runs before the base start is called, using the element path in coz,
				// cpa and base.l as the value.
				this.DispatchStart( this.coz.ToString(), this.cpa, base.l.ToString());
				base.ReadElementStart(uri, localName, qualifiedName, isEmpty);
			}
			catch (System.Exception e)
			{
				// Any exception is caught so parsing can go on. Only the first message is kept in
				// coy, and later ones are dropped.
				if (StringUtil.Na(this.coy))
				{
					this.coy = StringUtil.Uw("The XML could not be parsed: {0}", new string[] { StringUtil.bU(e) });
				}
			}
		}

		public override void ReadElementEnd(string uri, string localName, string qualifiedName, bool isEmpty) {
			try {
				// For end elements the base runs before the handler, the reverse of the start
				// order.
				base.ReadElementEnd(uri, localName, qualifiedName, isEmpty);
				this.DispatchEnd( this.coz.ToString(), this.cpa);
			}
			catch (System.Exception e)
			{
				// As at start, only the first parse error is recorded.
				if (StringUtil.Na(this.coy))
				{
					this.coy = StringUtil.Uw("The XML could not be parsed: {0}", new string[] { StringUtil.bU(e) });
				}
			}
		}

        protected internal void DispatchStart(string elementName, string propertyName, string value)
		{
		    // Forwards unchanged to ProcessStart.
		    this.ProcessStart( elementName, propertyName, value);
		}
		
        protected internal void DispatchEnd(string elementName, string propertyName)
		{
		    // Forwards unchanged to ProcessEnd.
		    this.ProcessEnd( elementName, propertyName);
		}
		
		private void ProcessStart(string elementName, string propertyName, string value)
		{
                    // Lowercased so it matches the lowercase path constants.
                    string path = elementName.ToLower();
                    // The type-specific branch runs before the structural chain below. So at a new
                    // pair's start, the type still belongs to the previous pair until the reset
                    // there.
                    if ( this.attributeType.Equals("") || 
                         this.attributeType.Equals("bigint") || 
                         this.attributeType.Equals("boolean") || 
                         this.attributeType.Equals("calendarrules") || 
                         this.attributeType.Equals("datetime") || 
                         this.attributeType.Equals("decimal") || 
                         this.attributeType.Equals("double") || 
                         this.attributeType.Equals("int") || 
                         this.attributeType.Equals("managedproperty") || 
                         this.attributeType.Equals("memo") || 
                         this.attributeType.Equals("partylist") || 
                         this.attributeType.Equals("string") || 
                         this.attributeType.Equals("guid")  || 
                         this.attributeType.Equals("virtual")) 
                    {
                    	    if ( path.Equals(AttributeValuePath) ) 
				    {
				        // Simple types store the raw text under the attribute key.
				        this.context.aR(this.attributeKey, value);
				    }
                    }else if ( this.attributeType.Equals("money") )
                    {
                        // Money stores only the nested value, not the outer element's text.
                        if ( path.Equals(ValueValuePath) )
				    {
				        this.context.aR(this.attributeKey, value);
				    }
                    }else if ( this.attributeType.Equals("optionsetvalue") )
                    {
                        if ( path.Equals(ValueValuePath) ) 
				    {
				        // With formatted values on, the key is passed to formattedKeys.u paired
				        // with itself, and no raw value is stored. The formatted text later fills
				        // that key instead.
				        if (this.includeFormatted) {
				            // we let the row setting handle the type.
				            formattedKeys.u(this.attributeKey, this.attributeKey);
				        }else {
				            this.context.aR(this.attributeKey, value);
				        }
				    }
                    }else if ( this.attributeType.Equals("entityreference") )
                    {             
			            // An entity reference becomes up to three context entries, the key plus
			            // the TM, TY and TK suffixes.
			            if ( path.Equals(ValueIdPath) )
					    {
						    this.context.aR(this.attributeKey + AttributeNames.TM, value);
					    }else if ( path.Equals(ValueLogicalNamePath) )
					    {
						    this.context.aR(this.attributeKey + AttributeNames.TY, value);
					    }else if ( path.Equals(ValueNamePath) )
					    {
					        this.context.aR(this.attributeKey + AttributeNames.TK, value);
					    }
                    }else if ( this.attributeType.Equals("entitycollection") )
                    {
                        if( path.Equals(PartyKeyPath) )
                    	{
                        	 // Lowercased before being compared with AttributeNames.TR.
                        	 this.partyKey = value.ToLower();
                    	}
                        // Parties with another key are skipped. Matching ones are added to the
                        // lists flushed at the next pair start.
                        if( this.partyKey.Equals(AttributeNames.TR) && path.Equals(PartyIdPath) )
                        {
                            this.partyIds = this.partyIds + value + AttributeNames.T;
                        }else if( this.partyKey.Equals(AttributeNames.TR) && path.Equals(PartyLogicalNamePath) )
                        {
                            this.partyLogicalNames = this.partyLogicalNames + value + AttributeNames.T;
                        }else if( this.partyKey.Equals(AttributeNames.TR) && path.Equals(PartyNamePath) )
                        {
                            this.partyNames = this.partyNames + value + AttributeNames.T;
                        }
                    }else if ( this.attributeType.Equals("aliasedvalue") )
                    {
                        // With aliasedEntity "account" and aliasedAttribute "name", aliasKey is
                        // "account_name". dashedKey comes from attributeKey through StringUtil.d
                        // with "." and "-".
                        string aliasKey = aliasedEntity+"_"+aliasedAttribute;
                        string dashedKey = StringUtil.d(this.attributeKey, ".", "-");
                        
                        if ( path.Equals(AliasedValuePath) || path.Equals(AliasedValueValuePath) )
                        {
                        	// Empty values are not stored, but an option set key is still
                        	// registered below.
                        	if ( !StringUtil.Na(value) )
	                        {
	                            this.context.aR(aliasKey, value);
	                            this.context.aR(dashedKey, value);
	                        }

                            // Maps dashedKey to aliasKey, so the formatted text found under the
                            // dashed key is stored under the alias key.
                            if ( aliasedType.Equals("optionsetvalue")  && this.includeFormatted)
                            {
                                formattedKeys.u(dashedKey, aliasKey);
                            }
                        }else if ( path.Equals(AliasedEntityPath) )
                        {
                            // These names must arrive before the value for aliasKey to match it.
                            // Otherwise the previous alias's names are used.
                            aliasedEntity = value;
                        }else if ( path.Equals(AliasedAttributePath) )
                        {
                            aliasedAttribute = value;
                        }else if ( aliasedType.Equals("entityreference") )
                        {
                            // Aliased entity references store id, logical name and name under
                            // aliasKey with the same suffixes as plain references.
                            if (path.Equals(AliasedIdPath))
                            {
                             	this.context.aR(aliasKey + AttributeNames.TM, value);
                            }else if (path.Equals(AliasedLogicalNamePath))
                            {
                                this.context.aR(aliasKey + AttributeNames.TY, value);
                            }else if (path.Equals(AliasedNamePath))
                            {
                               this.context.aR(aliasKey + AttributeNames.TK, value);
                            }
                            
                        }
                    }
                    
                    
                    // Structural events, handled whatever the attribute type.
                    if ( path.Equals(AttributeKeyPath) )
					{
						this.attributeKey = value;
					}else if ( path.Equals(PartyAttributePath) )
				    {
				        // A new party starts with an empty key so it cannot inherit the previous
				        // one's match.
				        this.partyKey = "";
				    }else if ( path.Equals(AttributePath) )
					{
                       if ( this.attributeType.Equals("entitycollection") )
                       {
                           // Entity collections are written only when the next pair begins, as
                           // three joined lists.
                           this.context.aR(this.attributeKey + AttributeNames.Tb, this.partyIds);
                           this.context.aR(this.attributeKey + AttributeNames.TI, this.partyLogicalNames);
                           this.context.aR(this.attributeKey + AttributeNames.Te, this.partyNames);
                       }
					 
					   // Per-attribute state is cleared so values of the new pair are not mixed
					   // with the last one.
					   this.attributeKey = "";
					   this.attributeType = "";
					   this.partyIds = "";
					   this.partyLogicalNames = "";
					   this.partyNames = "";
					   
					}else if ( path.Equals(EntityPath) )
					{
                       // Clearing here keeps option set registrations from one record from
                       // matching another record's formatted values.
                       this.beforeFirstEntity = false;
                       this.formattedKeys.Clear();
					}else if ( path.Equals(MoreRecordsPath) )
					{
						this.moreRecords = value.ToLower();
					}else if ( path.Equals(PagingCookiePath) )
					{
						// The stored cookie is lowercased and passed through StringUtil.NW before
						// it is reused in rows@next.
						this.pagingCookie = StringUtil.NW( value.ToLower());
					}else if ( path.Equals(AttributeNames.TH) && !this.entitiesFound)
					{
                        if (StringUtil.Na(this.coy))
                        {
                            this.coy = "The result could not be obtained from the response XML.";
                        }
					}else if ( this.includeFormatted && path.Equals(FormattedKeyPath))
				    {
				        
				        // The formatted key overwrites attributeKey, because FormattedValuePath
				        // reads its key from there.
				        this.attributeKey = value;
				        
				    }else if( this.includeFormatted && path.Equals(FormattedValuePath) )
				    {
                        string dashedKey = StringUtil.d(this.attributeKey, ".", "-");
                        
				        // Only keys registered earlier for this record receive formatted text.
				        // Others are ignored.
				        if (this.formattedKeys.N() > 0 && this.formattedKeys.ContainsKey(dashedKey)) 
				        {
                            // The mapped key is the attribute key itself for plain option sets, or
                            // the aliasKey for aliased ones.
                            string mappedFormattedKey = this.formattedKeys.u(dashedKey).ToString();
                            if (!StringUtil.Na(mappedFormattedKey)) {
                                this.context.aR(mappedFormattedKey, value);
                            }
				        }
				    }
		}


        private void ProcessEnd(string elementName, string propertyName) 
        {
	            string path = elementName.ToLower();
				// Type detection happens at the value element's end, where R gives access to the
				// element's XML attributes.
				if ( path.Equals(EntitiesPath) )
				{
					this.entitiesFound = true;
				}else if ( path.Equals(AttributeValuePath) )
				{
                    // Loops over R.Q() entries. Where R.x(id), lowercased, is "type", R.r(id)
                    // lowercased and passed through ConnectorBase2.P becomes attributeType.
                    int count = this.R.Q();
                    if (0 < count) 
                    {
						for ( int id = 0; id < count; id++ )
                        {
                            if ( this.R.x(id).ToLower().Equals("type") )
                            {
                                this.attributeType = this.R.r(id).ToLower();
                                this.attributeType = ConnectorBase2.P( this.attributeType );
                            }
                        }
                    }
				}else if ( path.Equals(AliasedValuePath) )
				{
                    // The same scan for the aliased value's type.
                    int count = this.R.Q();
                    if (0 < count) 
                    {
						for ( int id = 0; id < count; id++ )
                        {

                            if ( this.R.x(id).ToLower().Equals("type") )
                            {
                                this.aliasedType = this.R.r(id).ToLower();
                                this.aliasedType = ConnectorBase2.P( this.aliasedType );
                            }
                        }
                    }
				}else if ( !this.beforeFirstEntity && (path.Equals(EntityPath) || path.Equals(TotalRecordCountPath)) )
				{
					// A row is counted only while under the limit. With top 3 and 2 rows already
					// returned, the count becomes 3, rows@next is not written because 3 > 3 is
					// false, and Ks is still called.
					if ( maxResults == -1 || this.maxResults > this.resultsReturned )
					{
                        this.resultsReturned = this.resultsReturned + 1;
						// With more records pending and room left, rows@next carries count, next
						// page and cookie, separated by CRLF. The 50th row of page 1 gives
						// "50\r\n2\r\n" plus the cookie.
						if ( moreRecords.Equals("true") && 
						   (this.maxResults > this.resultsReturned || maxResults == -1 ) )
						{
						    this.context.aR("rows@next", this.resultsReturned + "\r\n" + ((pageNumber) + 1) + "\r\n" + pagingCookie);
						}

						this.context.Ks();
					}
				}
		}
    	
    /// <summary>
    /// All state comes from the field initializers. Execute sets the request-specific values before
    /// any parsing.
    /// </summary>
    public PagedFetchReader()  
    {
    }
    }
}
