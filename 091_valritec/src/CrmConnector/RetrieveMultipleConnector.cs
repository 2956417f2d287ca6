/*
 * Runs a CRM RetrieveMultiple search and turns the SOAP response into output rows, one row per
 * returned business entity. ProcessRequest reads the paging inputs into fields. It then either
 * builds a QueryExpression body from the entityset, select and criteria inputs, or injects paging
 * attributes into a supplied fetch query, and posts the result after a header from BuildHeader.
 * The response callbacks send each element to OnEndElement or OnStartElement. These share
 * per-column state (party lists, lookup name and type) and per-request state (moreRecords,
 * pagingCookie, resultsReturned, top, pageNumber). Lookup detection relies on column types taken
 * from cache:* inputs or, failing those, from entity metadata loaded at most once per instance.
 */
using System;

namespace CrmConnector {
internal class RetrieveMultipleConnector : OperationBase, IConnectorOperation{

	/// <summary>
	/// Held as the strings "true" or "false"; set from the morerecords attribute of the result
	/// element and checked before a rows@next value is written.
	/// </summary>
	private string moreRecords 		= "false";
	private string pagingCookie 		= "";
	/// <summary>
	/// Seeded from the resultsreturned input and incremented once per pushed row; compared with top
	/// to decide whether further records are emitted.
	/// </summary>
	private int resultsReturned 	= 0;
	/// <summary>
	/// Row limit where -1 means no limit; a value of 0 lets no row through, because 0 &lt;=
	/// resultsReturned holds from the start.
	/// </summary>
	private int top 	= 0;
	/// <summary>
	/// Defaults to 1; the next-page value written to rows@next is this number plus one.
	/// </summary>
	private int pageNumber 		= 1;

	private IExecutionContext context;
	/// <summary>
	/// Both paths are lowercase and element paths are lowercased before comparison, so tag case in
	/// the response does not matter; the direct children of the EntityPath element are the record's
	/// columns.
	/// </summary>
	private static string ResultPath 	= "/envelope/body/retrievemultipleresponse/retrievemultipleresult";
	private static string EntityPath 		= ResultPath + "/businessentities/businessentity";
	private string entityName 		= "";
	private string partyIds 		= "";
	private string partyNames 		= "";
	private string partyTypes 	= "";
	private string lookupType 		= "";
	private string lookupName 	= "";
	private bool inActivityParty 	= false;
	private bool isLookup 		= false;
	/// <summary>
	/// Holds only the SOAP body and closing envelope tag, since ExecuteSearch prepends the header
	/// from BuildHeader; {0} is the entity name, {2}{3}{4} receive column set, page info and
	/// criteria right after it, and {1} the order elements.
	/// </summary>
	private static string RetrieveMultipleTemplate = 
		"\n" +
		"   <soap:Body>\n" +
		"      <web:RetrieveMultiple>\n" +
		"         <web:query xsi:type=\"quer:QueryExpression\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\n" +
		"            xmlns:quer=\"http://schemas.microsoft.com/crm/2006/Query\">\n" +
		"            <quer:EntityName>{0}</quer:EntityName>{2}{3}{4}\n" +
		"            <quer:Orders>{1}\n" +
		"            </quer:Orders>\n"+
		"         </web:query>\n" +
		"      </web:RetrieveMultiple>\n" +
		"   </soap:Body>\n" +
		"</soap:Envelope>";

	/// <summary>
	/// {0} page size, {1} page number, {2} paging cookie; BuildPageInfo escapes all three before
	/// insertion.
	/// </summary>
	private static string PageInfoTemplate = 
		"\n" +
		"            <quer:PageInfo>\n" +
		"               <quer:Count>{0}</quer:Count>\n" +
		"               <quer:PageNumber>{1}</quer:PageNumber>\n" +
		"               <quer:PagingCookie>{2}</quer:PagingCookie>\n" +
		"            </quer:PageInfo>";

	private static string OrderTemplate = 
		"\n" +
		"               <quer:Order>\n" +
		"                  <quer:AttributeName>{0}</quer:AttributeName>\n" +
		"                  <quer:OrderType>{1}</quer:OrderType>\n" +
		"               </quer:Order>";

	private static string AllColumnsTemplate = 
		"\n" +
		"            <quer:ColumnSet xsi:type=\"quer:AllColumns\"/>";


	private static string ColumnSetTemplate = 
		"\n" +
		"            <quer:ColumnSet xsi:type=\"quer:ColumnSet\">\n" +
		"              <quer:Attributes>{0}\n" +
		"               </quer:Attributes>\n" +
		"            </quer:ColumnSet>";

	private static string AttributeTemplate = 
		"\n"+
		"                <quer:Attribute>{0}</quer:Attribute>";

	/// <summary>
	/// Returns this operation's input and output declarations as an rsb:info XML fragment; no
	/// request state is used.
	/// </summary>
	public string GetDescription() {
		StringAccumulator stringBuilder = new StringAccumulator ();
		stringBuilder.Append( "<rsb:info                      desc='Returns information about all entities and their columns in MSCRM.'>" );
		stringBuilder.Append( SoapHelper.CommonInputs );
		stringBuilder.Append( "<input name='entityset'        desc='The entity set to search.' required='true' />");
		stringBuilder.Append( "<input name='select'           desc='Specifies a sub set of properties to return.' default='*' />");
		stringBuilder.Append( "<input name='orderby'          desc='Determines what values are used to order a collection of records.' />");
		stringBuilder.Append( "<input name='pagesize'         desc='Determines what the return number of entity per page.' default='50'/>");
		stringBuilder.Append( "<input name='pagecount'        desc='The page number of results currently being read.' />");
		stringBuilder.Append( "<input name='resultsreturned'  desc='Number of results already returned.' />");
		stringBuilder.Append( "<input name='cookiestring'     desc='A cookie string pertaining to the next set of results.' />");
		stringBuilder.Append( "<input name='query'            desc='Query XML that specifies the object to query, the fields to return, and any conditions.' />" );
		stringBuilder.Append( "<input name='top'              desc='Determines the maximum number of records to return.' />");
		stringBuilder.Append( "<input name='cache:*'          desc='The metedata of each columns.' />" );
		stringBuilder.Append( "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" );
		stringBuilder.Append( "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
			"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
			"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
			"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
			"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
			"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
			"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
			"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" );
		stringBuilder.Append( "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
			"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
			"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
			"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
			"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" );
		stringBuilder.Append( "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" );
		stringBuilder.Append( "" );
		stringBuilder.Append( "<output name='*'             desc='Output varies depending on the type of entity.' />" );
		stringBuilder.Append( "</rsb:info>" );
		string result = stringBuilder.ToString();
		return result;
	}
	
	/// <summary>
	/// The context must be stored before posting, because the response callbacks triggered through
	/// HandleResponse write outputs and read cache inputs through it.
	/// </summary>
	public void ProcessRequest (IExecutionContext config) {
		this.context = config;
		this.Initialize (config);
		
		// Reset on every request, whereas the cookie and page number fields are only overwritten
		// when their inputs are present.
		this.resultsReturned = 0;
		bool flag = AttributeHelper.IsNullOrEmpty (this.context.GetInput (AttributeName.ResultsReturned));
		if (!flag) {
			this.resultsReturned = AttributeHelper.ToInt (this.context.GetInput (AttributeName.ResultsReturned));
		}
		flag = AttributeHelper.IsNullOrEmpty (this.context.GetInput (AttributeName.CookieString));
		if (!flag) {
			this.pagingCookie = this.context.GetInput (AttributeName.CookieString);
		}
		flag = AttributeHelper.IsNullOrEmpty (this.context.GetInput (AttributeName.PageCount));
		if (!flag) {
			this.pageNumber = AttributeHelper.ToInt (this.context.GetInput (AttributeName.PageCount));
		}
		string text = this.context.GetInput (AttributeName.Top);
		flag = AttributeHelper.IsNullOrEmpty (text);
		if (!flag) {
			this.top = AttributeHelper.ToInt (text);
		} else {
			// An empty top input becomes -1, which the row logic in OnEndElement reads as no
			// limit.
			this.top = -1;
		}
		string text2 = config.GetInput (AttributeName.PageSize);
		flag = !AttributeHelper.IsNullOrEmpty (text2);
		if (!flag) {
			// Without a pagesize input, SoapHelper.DefaultPageSize is used, turned into a string
			// by string.Concat.
			text2 = string.Concat (SoapHelper.DefaultPageSize);
		}
		// A non-empty query input selects the fetch path; otherwise the entityset input is
		// resolved to an entity name and a QueryExpression is built.
		string text3 = config.GetInput (AttributeName.Query);
		flag = !AttributeHelper.IsNullOrEmpty (text3);
		if (!flag) {
			this.entityName = SoapHelper.GetEntityName (config.GetInput (AttributeName.EntitySet));
			this.ExecuteSearch (config, this.entityName, text2, string.Concat (this.pageNumber), this.pagingCookie);
		} else {
			this.ExecuteFetch (config, text2, string.Concat (this.pageNumber), this.pagingCookie);
		}
		// Checked only after the response is handled, because the response handlers store parse
		// failures in ErrorMessage instead of throwing.
		this.ThrowIfError ("SearchException");
	}

	/// <summary>
	/// The three strings are, in order, page size, page number and paging cookie.
	/// </summary>
	private void ExecuteFetch (IExecutionContext config,string text,string text2,string text3) {
		string text4 = config.GetInput (AttributeName.Query);
		bool flag = !AttributeHelper.IsNullOrEmpty (text4);
		if (!flag) {
			throw ErrorFactory.Create ("CoreException", "The fetchXML is null or empty.", new object[0]);
		}
		string fetchXml = text4;
		// Every "<fetch " in the query is rewritten to carry escaped paging-cookie, page and count
		// attributes; for page 2 and page size 50 the tag becomes <fetch paging-cookie="…"
		// page="2" count="50" followed by its original attributes. A fetch tag not followed by a
		// space gets no paging.
		string oldValue = "<fetch ";
		string[] parts = new string[7];
		parts[0] = "<fetch paging-cookie=\"";
		parts[1] = EscapeValue (text3);
		parts[2] = "\" page=\"";
		parts[3] = EscapeValue (text2);
		parts[4] = "\" count=\"";
		parts[5] = EscapeValue (text);
		parts[6] = "\" ";
		text4 = fetchXml.Replace (oldValue, string.Concat (parts));
		// CRLF pairs are removed and the whole fetch XML is then escaped, so it travels as text
		// inside the body from BuildFetchBody rather than as nested elements.
		text4 = text4.Replace ("\r\n", "");
		text4 = AttributeHelper.EscapeXml (text4);
		string text5 = base.BuildFetchBody (text4);
		// Posted to ServiceUrl with a Fetch SOAP action and the CallerId input placed in the
		// header.
		string text6 = this.GetSoapAction (ServiceNamespace, "Fetch");
		this.HandleResponse (SoapHelper.Post (ServiceUrl, null, text6, this.BuildHeader (config.GetInput (AttributeName.CallerId)) + text5));
	}

	/// <summary>
	/// The orderType parameter carries the entity name into the EntityName slot; the remaining
	/// strings are page size, page number and cookie. Orders come from SoapHelper.BuildOrders with
	/// OrderTemplate, and the criteria input goes in unescaped.
	/// </summary>
	protected internal void ExecuteSearch (IExecutionContext config,string orderType,string text,string text2,string text3) {
		string text4 = this.BuildQuery (orderType, SoapHelper.BuildOrders (config, RetrieveMultipleConnector.OrderTemplate), this.BuildColumnSet (config), this.BuildPageInfo (text, text2, text3), config.GetInput (AttributeName.Criteria));
		string text5 = this.GetSoapAction (ServiceNamespace, "Search");
		this.HandleResponse (SoapHelper.Post (ServiceUrl, null, text5, this.BuildHeader (config.GetInput (AttributeName.CallerId)) + text4));
	}
	
	/// <summary>
	/// Builds the ColumnSet from the comma-separated select input; "name,accountid" yields two
	/// Attribute elements. Items are escaped but not trimmed, so a space after a comma stays part
	/// of the attribute name.
	/// </summary>
	protected internal string BuildColumnSet (IExecutionContext config) {
		string text = config.GetInput (AttributeName.Select);
		string text2 = "";
		bool flag = AttributeHelper.IsNullOrEmpty (text) || text.Equals ("*");
		string retstr;
		if (!flag) {
			string[] array = text.Split (new char[] {
				','
			});
			for (int i = 0; i < array.Length; i++) {
				text2 += string.Format (RetrieveMultipleConnector.AttributeTemplate, EscapeValue (array [i]));
			}
			retstr = AttributeHelper.IsNullOrEmpty (text2) ? RetrieveMultipleConnector.AllColumnsTemplate : string.Format (RetrieveMultipleConnector.ColumnSetTemplate, text2);
		} else {
			retstr = RetrieveMultipleConnector.AllColumnsTemplate;
		}
		return retstr;
	}

	/// <summary>
	/// Only the entity name is escaped here, since orders, column set and page info arrive as
	/// finished XML; a null criteria is replaced by an empty string.
	/// </summary>
	private string BuildQuery (string entityName, string orders, string columnSet, string pageInfo, string criteria) {
		string xmlstr = RetrieveMultipleTemplate;
		object[] parameter = new object[5];
		parameter[0] = EscapeValue (entityName);
		parameter[1] = orders;
		parameter[2] = columnSet;
		parameter[3] = pageInfo;
		parameter[4] = criteria==null? "": criteria;
		string retstr = string.Format (xmlstr, parameter);
		
		return retstr;
	}
	

	/// <summary>
	/// Escaping keeps markup characters in the cookie from breaking the PageInfo element.
	/// </summary>
	private string BuildPageInfo (string pageSize, string page, string cookie) {
		string retstr = string.Format (PageInfoTemplate, EscapeValue (pageSize), EscapeValue (page), EscapeValue (cookie));
		return retstr;
	}

	private static string EscapeValue (string value) {
		return value == null ? null : AttributeHelper.EscapeXml (value);
	}

	/// <summary>
	/// Runs OnEndElement with the current path, element name and accumulated text before the base
	/// handler. An exception becomes a "could not be parsed" message only if ErrorMessage is still
	/// empty, so the first error is kept.
	/// </summary>
	public override void ProcessResponse (string text, string text2, string text3, bool option) {
		try {
			this.ApplyEntityPath (CurrentPath.ToString (), CurrentElement, base.CurrentText.ToString ());
			base.ProcessResponse (text, text2, text3, option);
		} catch (System.Exception ex) {
			bool flag = !AttributeHelper.IsNullOrEmpty (base.ErrorMessage);
			if (!flag) {
				base.ErrorMessage = AttributeHelper.Format ("The XML could not be parsed: {0}", new string[] {AttributeHelper.GetMessage (ex)});
			}
		}
	}

	/// <summary>
	/// Calls the base handler first, then OnStartElement, which reads CurrentAttributes; failures
	/// are stored the same way as in ProcessResponse.
	/// </summary>
	public override void FinishResponse (string text, string text2, string text3, bool option) {
		try {
			base.FinishResponse (text, text2, text3, option);
			this.ApplyResultElement (CurrentPath.ToString (), CurrentElement);
		} catch (System.Exception ex) {
			bool flag = !AttributeHelper.IsNullOrEmpty (base.ErrorMessage);
			if (!flag) {
				base.ErrorMessage = AttributeHelper.Format ("The XML could not be parsed: {0}", new string[] {AttributeHelper.GetMessage (ex)});
			}
		}
	}

	protected internal void ApplyEntityPath (string text, string text2, string text3) {
		OnEndElement (text, text2, text3);
	}

	protected internal void ApplyResultElement (string text, string text2) {
		OnStartElement (text, text2);
	}

	/// <summary>
	/// Three cases for paths under EntityPath. A nested activityparty/partyid value is appended to
	/// partyIds. A direct child (a column) is written as output and clears the per-column state.
	/// The EntityPath element itself ends a record and may push a row.
	/// </summary>
	private void OnEndElement (string text, string text2, string text3) {
		bool flag = !text.ToLower ().StartsWith (EntityPath);
		if (!flag) {
			flag = (text.Length <= EntityPath.Length);
			if (!flag) {
				// Strips EntityPath and the following slash;
				// .../businessentity/to/activityparty/partyid leaves to/activityparty/partyid,
				// which splits into exactly the three parts checked below.
				string text4 = TextHelper.Substring (text, EntityPath.Length + 1, text.Length);
				flag = !text4.Contains ("/");
				if (!flag) {
					string[] array = TextHelper.Split (text4, "/");
					flag = (array.Length != 3 || !array [1].ToLower ().Equals ("activityparty") || !array [2].ToLower ().Equals ("partyid"));
					if (!flag) {
						// Each id is followed by the separator, so the joined output ends with a
						// trailing separator.
						this.partyIds = this.partyIds + text3 + AttributeName.Separator;
					}
				} else {
					// Party columns are written under the three party suffixes, lookup columns
					// under the lookup suffixes with the element text as the id, and any other
					// column under the plain element name.
					flag = !this.inActivityParty;
					if (!flag) {
						this.context.SetOutput (text2 + AttributeName.PartyIdsSuffix, this.partyIds);
						this.context.SetOutput (text2 + AttributeName.PartyTypesSuffix, this.partyTypes);
						this.context.SetOutput (text2 + AttributeName.PartyNamesSuffix, this.partyNames);
					} else {
						flag = !this.isLookup;
						if (!flag) {
							this.context.SetOutput (text2 + AttributeName.LookupIdSuffix, text3);
							this.context.SetOutput (text2 + AttributeName.LookupNameSuffix, this.lookupName);
							this.context.SetOutput (text2 + AttributeName.LookupTypeSuffix, this.lookupType);
						} else {
							this.context.SetOutput (text2, text3);
						}
					}
					// Cleared after every column so party lists and lookup flags never leak into
					// the next column.
					this.inActivityParty = false;
					this.isLookup = false;
					this.partyIds = "";
					this.partyTypes = "";
					this.partyNames = "";
					this.lookupName = "";
					this.lookupType = "";
				}
			} else {
				flag = (text.Length != EntityPath.Length);
				if (!flag) {
					// Once top is set and reached, a record is skipped entirely, with no count and
					// no row.
					flag = (this.top != -1 && this.top <= this.resultsReturned);
					if (!flag) {
						this.resultsReturned++;
						// With top 3 and resultsReturned rising from 2 to 3, this row is pushed
						// but rows@next is not written; it is also skipped whenever the server did
						// not report more records.
						flag = (!this.moreRecords.Equals ("true") || (this.top <= this.resultsReturned && this.top != -1));
						if (!flag) {
							// Three values joined by CRLF: rows returned so far, the next page
							// number and the paging cookie.
							this.context.SetOutput ("rows@next", this.resultsReturned + "\r\n" + (this.pageNumber + 1) + "\r\n" + this.pagingCookie);
						}
						this.context.PushRow();
					}
				}
			}
		}
	}

	/// <summary>
	/// Null until some column has no cache:* hint; once loaded it answers every later column, and
	/// cache inputs are no longer read.
	/// </summary>
	private MetadataCache metadata = null;// The table store metadata.

	/// <summary>
	/// Reads attributes. The result element supplies the more-records flag and paging cookie. Party
	/// elements add their type and name to the party lists. Column elements decide whether the
	/// column is a lookup and record its type and name attributes.
	/// </summary>
	private void OnStartElement (string text, string text2) { 
		string text3 = text.ToLower ();
		bool flag;
		if (text3.Equals (ResultPath)) {
			int i = this.CurrentAttributes.Count ();
			for (int j = 0; j < i; j++) {
				flag = !CurrentAttributes.GetName(j).ToLower ().Equals ("morerecords");
				if(!flag)
				{
					// Only "1" counts as more records; any other value stores "false".
					this.moreRecords = CurrentAttributes.GetValue(j).Equals("1")?"true":"false";
				}
				else
				{
					// Unlike morerecords, this attribute name is matched case-sensitively.
					flag = !CurrentAttributes.GetName(j).Equals("PagingCookie");
					if(!flag)
					{
						this.pagingCookie = CurrentAttributes.GetValue(j);
					}
				}
			}
		} else {
			
			
			flag = text3.StartsWith(RetrieveMultipleConnector.EntityPath) && text.Length > RetrieveMultipleConnector.EntityPath.Length;
			if(flag)
			{
				string text4 = TextHelper.Substring(text, RetrieveMultipleConnector.EntityPath.Length + 1, text.Length);
				flag = text4.Contains("/");
				if(flag)
				{
					string[] array = TextHelper.Split(text4, "/");
					flag = (array.Length != 3 || !array[1].ToLower().Equals("activityparty") || !array[2].ToLower().Equals("partyid"));
					if(!flag)
					{
						this.inActivityParty = true;
						int i = this.CurrentAttributes.Count();
						flag = (i > 0);
						if(flag)
						{
							for (int j = 0; j < i; j++) {
								flag = CurrentAttributes.GetName(j).ToLower().Equals("type");
								if(flag)
								{
									// Appended in arrival order with a trailing separator, so
									// entries line up with partyIds only when every party carries
									// both type and name.
									this.partyTypes = this.partyTypes + CurrentAttributes.GetValue(j) + AttributeName.Separator;
								}
								else
								{
									flag = CurrentAttributes.GetName(j).ToLower().Equals("name");
									if(flag)
									{
										this.partyNames = this.partyNames + CurrentAttributes.GetValue(j) + AttributeName.Separator;
									}
								}
							}
						}
					}
				}
				else
				{
					// Type lookup order: cache:<column>, then the same key with the lookup id
					// suffix, then with the party ids suffix, then entity metadata.
					string text5 = "";
					flag = (this.metadata == null);
					if(flag)
					{
						text5 = this.context.GetInput("cache:" + text2);
						flag = AttributeHelper.IsNullOrEmpty(text5);
						if(flag)
						{
							string text6 = this.context.GetInput("cache:" + text2 + AttributeName.LookupIdSuffix);
							string text7 = this.context.GetInput("cache:" + text2 + AttributeName.PartyIdsSuffix);
							flag = !AttributeHelper.IsNullOrEmpty(text6);
							if(flag)
							{
								text5 = text6;
							}
							else
							{
								flag = !AttributeHelper.IsNullOrEmpty(text7);
								if(flag)
								{
									text5 = text7;
								}
								else
								{
									// The describe request is built for the current context; the
									// loaded metadata is kept and looked up by lowercased column
									// name.
									DescribeEntityOperation describe = new DescribeEntityOperation();
									string text8 = describe.BuildDescribeRequest(this.context);
									this.metadata = OperationBase.LoadMetadata(this.context, text8);
									text5 = (string)this.metadata.Get(text2.ToLower());
								}
							}
						}
						else
						{
							// Only the plain cache value is lowercased; values from the suffixed
							// cache inputs are compared as given.
							text5 = text5.ToLower();
						}
					}
					else
					{
						text5 = (string)this.metadata.Get(text2.ToLower());
					}
					// Lookup, customer and owner types set isLookup, so OnEndElement writes id,
					// name and type outputs for the column.
					flag = (!AttributeHelper.IsNullOrEmpty(text5) && (text5.Equals("lookup") || text5.Equals("customer") || text5.Equals("owner")));
					if(flag)
					{
						this.isLookup = true;
					}
					// Type and name attributes are recorded even for non-lookup columns, but
					// OnEndElement uses them only when isLookup is set; if an attribute repeats,
					// the last value wins.
					int i = this.CurrentAttributes.Count();
					flag = (i > 0);
					if(flag)
					{
						for (int j = 0; j < i; j++) {
							flag = CurrentAttributes.GetName(j).ToLower().Equals("type");
							if(flag)
							{
								this.lookupType = CurrentAttributes.GetValue(j);
							}
							else
							{
								flag = CurrentAttributes.GetName(j).ToLower().Equals("name");
								if(flag)
								{
									this.lookupName = CurrentAttributes.GetValue(j);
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
