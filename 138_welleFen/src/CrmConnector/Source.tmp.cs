/*
 * Implements two connector operations against a CRM SOAP service: one reads entity records page by
 * page, the other changes a record's state and status. RetrieveMultipleConnector reads paging and
 * selection inputs from the ConnectorContext and sends either a QueryExpression RetrieveMultiple
 * body or fetch XML with paging attributes added. Its parse callbacks then walk the response
 * paths, collect column values in instance fields, and write them to the context as each new
 * column or record starts. Paging state (moreRecords, pagingCookie, pageNumber) lives in fields,
 * and a "rows@next" value carries the count, next page number and cookie for a later call.
 * SetStateConnector checks its required inputs, picks a SetState body or a close-request body for
 * opportunity, incident and quote records, and reports success when the Execute response path is
 * seen.
 */
using System;
using System.Security;

namespace CrmConnector
{
	/// <summary>
	/// Connector operation that retrieves entity records page by page.
	/// </summary>
	internal class RetrieveMultipleConnector : ConnectorBaseAlt, IConnector
	{
		//Whether or not more records are available ("true" or "false").
		private string moreRecords = "false";

		//The paging cookie for querying the next page.
		private string pagingCookie = "";

		//The number of results already returned.
		private int resultsReturned = 0;

		//The maximum number of records to return 
		private int maxResults = 0;

		//Page number that is being queried.
		private int pageNumber = 1;

		//The entity name used in the query.
		private string entityName = "";

		//The values collected for the current activity party row.
		private string partyIds = "";
		/// <summary>
		/// partyIds, partyNames and partyTypes grow by one value plus AttributeNames.T for each
		/// partyid element, so several parties in one column end up in one joined string.
		/// lookupType and lookupName hold only the latest type and name attributes seen.
		/// </summary>
		private string partyNames = "";
		private string partyTypes = "";
		private string lookupType = "";
		private string lookupName = "";

		//Whether or not the current row is an activity party.
		private bool isActivityParty = false;

		//Whether or not response has x:type lookup/customer/owner.
		private bool hasLookupType = false;

		//The cache containing the column types.
		private EntityCache columnCache = null;

		//The context that receives the output.
		private ConnectorContext context;

		//The xpath for the entities.
		private static string ResultPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult";
		/// <summary>
		/// Both paths are lowercase and are compared against lowercased parse paths. A path equal
		/// to EntityPath marks one record; a deeper path is one of that record's columns or
		/// something nested inside a column.
		/// </summary>
		private static string EntityPath = ResultPath + "/businessentities/businessentity";

		//The part of the SOAP request with parameters for RetrieveMultiple.
		private static string RequestTemplate = @"
   <soap:Body>
      <web:RetrieveMultiple>
         <web:query xsi:type=""quer:QueryExpression"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""
            xmlns:quer=""http://schemas.microsoft.com/crm/2006/Query"">
            <quer:EntityName>{0}</quer:EntityName>{2}{3}{4}
            <quer:Orders>{1}
            </quer:Orders>
         </web:query>
      </web:RetrieveMultiple>
   </soap:Body>
</soap:Envelope>";

		//The part of the SOAP request with parameters for RetrieveMultiple.
		private static string PageInfoTemplate = @"
            <quer:PageInfo>
               <quer:Count>{0}</quer:Count>
               <quer:PageNumber>{1}</quer:PageNumber>
               <quer:PagingCookie>{2}</quer:PagingCookie>
            </quer:PageInfo>";

		//The part of the SOAP request with parameters for RetrieveMultiple.
		private static string OrderTemplate = @"
               <quer:Order>
                  <quer:AttributeName>{0}</quer:AttributeName>
                  <quer:OrderType>{1}</quer:OrderType>
               </quer:Order>";

		//The part of the SOAP request with parameters for RetrieveMultiple.
		private static string AllColumnsTemplate = @"
            <quer:ColumnSet xsi:type=""quer:AllColumns""/>";

		//The part of the SOAP request with parameters for RetrieveMultiple.
		private static string ColumnSetTemplate = @"
            <quer:ColumnSet xsi:type=""quer:ColumnSet"">
              <quer:Attributes>{0}
               </quer:Attributes>
            </quer:ColumnSet>";

		//The part of the SOAP request with parameters for RetrieveMultiple.
		private static string AttributeTemplate = @"
                <quer:Attribute>{0}</quer:Attribute>";

		#region IAddIn Members

		/// <summary>
		/// Builds the operation's rsb:info description from a fixed list of fragments: the shared
		/// ConnectorBase.H block, one input element per accepted parameter, and a single wildcard
		/// output. The builder's text is then returned.
		/// </summary>
		public string Describe() {
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.qD("<rsb:info                      desc='Returns information about all entities and their columns in MSCRM.'>");
			sb.qD(ConnectorBase.H);
			sb.qD("<input name='entityset'        desc='The entity set to search.' required='true' />");
			sb.qD("<input name='select'           desc='Specifies a sub set of properties to return.' default='*' />");
			sb.qD("<input name='orderby'          desc='Determines what values are used to order a collection of records.' />");
			sb.qD("<input name='pagesize'         desc='Determines what the return number of entity per page.' default='50'/>");
			sb.qD("<input name='pagecount'        desc='The page number of results currently being read.' />");
			sb.qD("<input name='resultsreturned'  desc='Number of results already returned.' />");
			sb.qD("<input name='cookiestring'     desc='A cookie string pertaining to the next set of results.' />");
			sb.qD("<input name='query'            desc='Query XML that specifies the object to query, the fields to return, and any conditions.' />");
			sb.qD("<input name='top'              desc='Determines the maximum number of records to return.' />");
			sb.qD("<input name='cache:*'          desc='The metedata of each columns.' />");
			sb.qD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			sb.qD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			sb.qD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			sb.qD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			sb.qD("");
			sb.qD("<output name='*'             desc='Output varies depending on the type of entity.' />");
			sb.qD("</rsb:info>");
			return sb.ToString();
		}

		/// <summary>
		/// The context is stored in a field before any request is sent, because the parse callbacks
		/// that run during the response write their output through that field rather than through a
		/// parameter.
		/// </summary>
		public void Execute(ConnectorContext crm) {
			//Output
			context = crm;
			S(crm);

			//Init variables and save in class.
			resultsReturned = 0;

			//Get attributes.
			string entityset, pagesize;
			// resultsReturned is reset to 0 just above and replaced only when this attribute has a
			// value, so a first call starts counting at zero and a follow-up call resumes from the
			// count it was given.
			if (!StringUtil.Na(crm.no(AttributeNames.ja))) {
				resultsReturned = StringUtil.NQ(crm.no(AttributeNames.ja));
			}

			// pagingCookie and pageNumber are overwritten only when their attributes have values.
			// Otherwise they keep their current field values, which start as "" and 1.
			if (!StringUtil.Na(crm.no(AttributeNames.je))) {
				pagingCookie = crm.no(AttributeNames.je);
			}

			if (!StringUtil.Na(crm.no(AttributeNames.jp))) {
				pageNumber = StringUtil.NQ(crm.no(AttributeNames.jp));
			}

			pagesize = crm.no(AttributeNames.jN);
			if (!StringUtil.Na(pagesize)) {
				maxResults = StringUtil.NQ(pagesize);
			} else {
				// -1 means no limit. For example, with no value every record passes the check in
				// ProcessElementStart. With "50", counting stops once resultsReturned reaches 50.
				maxResults = -1;
			}

			entityset = crm.no(AttributeNames.jI);
			if (StringUtil.Na(entityset)) {
				entityset = ConnectorBase.x + "";
			}
			string query = crm.no(AttributeNames.a);

			// When no query attribute is given, the QueryExpression path is used. When one is
			// given, the fetch path is used and the entity-name attribute is not read.
			if (StringUtil.Na(query)) {
				entityName = ConnectorBase.P(crm.no(AttributeNames.d));
				// The resolved entity name fills the EntityName element, entityset fills the
				// PageInfo Count, and the page number is passed as text.
				SendRetrieveMultiple(crm, entityName, entityset, pageNumber + "", pagingCookie);
			} else {
				SendFetch(crm, entityset, pageNumber + "", pagingCookie);
			}
			B("SearchException");
		}

		#endregion

		#region SearchDynamics

		/// <summary>
		/// Adds paging attributes to the caller's fetch XML, then sends it through the "Fetch"
		/// address. An empty query attribute raises CoreException before anything is sent.
		/// </summary>
		private void SendFetch(ConnectorContext crm, string pagesize, string pagecount, string cookiestring) {
			string query = crm.no(AttributeNames.a);
			if (StringUtil.Na(query))
				throw ExceptionFactory.u("CoreException", "The fetchXML is null or empty.");
			// Every "<fetch " is rewritten, and each inserted value is XML-escaped. For example,
			// with cookie "", page "2" and count "50", "<fetch mapping='logical'>" becomes "<fetch
			// paging-cookie=\"\" page=\"2\" count=\"50\" mapping='logical'>". A tag written as
			// "<fetch>" without a trailing space gets no paging attributes.
			query = query.Replace("<fetch ", "<fetch paging-cookie=\"" + SecurityElement.Escape(cookiestring) + "\" page=\""
			   + SecurityElement.Escape(pagecount) + "\" count=\"" + SecurityElement.Escape(pagesize) + "\" ");
			// Only CRLF pairs are removed; a lone LF or CR stays in the query.
			query = query.Replace("\r\n", "");
			query = StringUtil.NW(query);

			string topXML = qR(query);
			string xmlurl = O(A, "Fetch");
			G(ConnectorBase.y(cpc, null, xmlurl, qv(crm.no(AttributeNames.H)) + topXML));
		}

		/// <summary>
		/// Builds a QueryExpression RetrieveMultiple body and sends it through the "Search"
		/// address. The text from qv is placed in front of the body, which itself closes
		/// soap:Envelope without opening it.
		/// </summary>
		protected internal void SendRetrieveMultiple(ConnectorContext crm, string topxml, string pagesize, string pagecount, string cookiestring) {
			// Arguments map in order to the template's placeholders: escaped entity name to {0},
			// orders to {1}, column set to {2}, page info to {3}, and the raw value of the jf
			// attribute to {4}. That last value is inserted without escaping.
			string body = BuildRequestBody(SecurityElement.Escape(topxml), ConnectorBase.u(crm, OrderTemplate), BuildColumnSet(crm), BuildPageInfo(pagesize, pagecount, cookiestring), crm.no(AttributeNames.jf));
			string xmlurl = O(A, "Search");
			G(ConnectorBase.y(cpc, null, xmlurl, qv(crm.no(AttributeNames.H)) + body));
		}

		/// <summary>
		/// Turns a comma-separated select list into ColumnSet XML. For example, "name,revenue"
		/// gives two Attribute elements inside a ColumnSet. An empty select, or "*", gives
		/// AllColumns.
		/// </summary>
		protected internal string BuildColumnSet(ConnectorContext crm) {
			string select = crm.no(AttributeNames.jR);

			string selectXml = "";
			// Items are not trimmed, so "name, revenue" yields an attribute " revenue" with its
			// leading space kept.
			if (!StringUtil.Na(select) && !select.Equals("*")) {
				string[] selects = select.Split(',');
				for (int i = 0; i < selects.Length; i++) {
					selectXml += String.Format(AttributeTemplate, SecurityElement.Escape(selects[i]));
				}
			}

			string xml = StringUtil.Na(selectXml) ? AllColumnsTemplate : String.Format(ColumnSetTemplate, selectXml);
			return xml;
		}

		/// <summary>
		/// A null query becomes "", so the {4} slot in RequestTemplate is left empty instead of
		/// failing the format.
		/// </summary>
		private string BuildRequestBody(string topxml, string ordersXml, string columnXml, string pageXml, string query) {
			string body =
			   string.Format(RequestTemplate, topxml, ordersXml, columnXml, pageXml, (query == null) ? "" : query);
			return body;
		}


		/// <summary>
		/// All three values are escaped here, so a paging cookie that contains XML reaches the
		/// server as text inside PagingCookie.
		/// </summary>
		private string BuildPageInfo(string pagesize, string pagecount, string cookiestring) {
			string xml =
			   string.Format(PageInfoTemplate, SecurityElement.Escape(pagesize), SecurityElement.Escape(pagecount), SecurityElement.Escape(cookiestring));
			return xml;
		}
		/// <summary>
		/// Runs the record logic before the base handler. Any exception is caught so parsing
		/// continues, and its message is stored in coy only when coy is still empty, so the first
		/// failure's message is kept.
		/// </summary>
		public override void HandleStartElement(string PK_A5_S, string szDataFromServer, string systemID, bool isCompressed) {
			try {
				OnElementStart(coz.ToString(), cpa, l.ToString());
				base.HandleStartElement(PK_A5_S, szDataFromServer, systemID, isCompressed);
			} catch (Exception ex) {
				if (StringUtil.Na(coy)) {
					coy = StringUtil.Uw("The XML could not be parsed: {0}", StringUtil.bU(ex));
				}
			}
		}

		/// <summary>
		/// In the end handler the base handler runs first and the record logic second, the reverse
		/// of the start handler. Errors are captured the same way, first message kept.
		/// </summary>
		public override void HandleEndElement(string PK_A5_S, string szDataFromServer, string systemID, bool isCompressed) {
			try {
				base.HandleEndElement(PK_A5_S, szDataFromServer, systemID, isCompressed);
				OnElementEnd(coz.ToString(), cpa);
			} catch (Exception ex) {
				if (StringUtil.Na(coy)) {
					coy = StringUtil.Uw("The XML could not be parsed: {0}", StringUtil.bU(ex));
				}
			}
		}

		protected internal void OnElementStart(string path, string name, string text) {
			ProcessElementStart(path, name, text);
		}
		protected internal void OnElementEnd(string path, string name) {
			ProcessElementEnd(path, name);
		}
		/// <summary>
		/// Handles an element start inside the result. A nested partyid adds to the party ids, a
		/// direct child of a record writes out the values collected so far and resets them, and the
		/// record element itself counts a result.
		/// </summary>
		private void ProcessElementStart(string path, string name, string text) {
			string relativePath;
			string[] parts = null;
			// Only the path is lowercased here. name and text keep their case in the output keys
			// and values.
			if (path.ToLower().StartsWith(EntityPath)) {
				if (path.Length > EntityPath.Length) {
					relativePath = NameMatcher.c(path, EntityPath.Length + 1, path.Length);

					// relativePath comes from NameMatcher.c over positions EntityPath.Length + 1
					// through path.Length, and a "/" in it means the element sits deeper than a
					// direct column of the record.
					if (relativePath.Contains("/")) {
						parts = NameMatcher.P(relativePath, "/");

						// Matches exactly three segments, with the second "activityparty" and the
						// third "partyid", in any case. Each match appends this element's text and
						// a separator, so two parties give "id1" + T + "id2" + T.
						if (parts.Length == 3 && parts[1].ToLower().Equals("activityparty") && parts[2].ToLower().Equals("partyid")) {
							// then we're in an activity party row, so set the distinguishing field for it
							// do this before adding the item so as to more easily support reversing fields later
							partyIds = partyIds + text + AttributeNames.T;
						}
					} else {

						// we're creating yet another customer row, so this marks the end of the last customer row
						// so save the last customer row just found
						if (isActivityParty) {
							// The output keys are this element's name plus a fixed suffix. The
							// values come from state built up by earlier end events, and which
							// branch runs depends on the flags those events set: party lists
							// first, then lookup data, otherwise the plain text.
							context.aR((name + AttributeNames.Tb), partyIds);
							context.aR((name + AttributeNames.TI), partyTypes);
							context.aR((name + AttributeNames.Te), partyNames);
						} else if (hasLookupType) {
							context.aR((name + AttributeNames.TM), text);
							context.aR((name + AttributeNames.TK), lookupName);
							context.aR((name + AttributeNames.TY), lookupType);
						} else {
							context.aR((name), text);
						}
						// Resetting here keeps one column's party or lookup data from carrying
						// over into the next column's output.
						isActivityParty = false;
						hasLookupType = false;
						partyIds = "";
						partyTypes = "";
						partyNames = "";
						lookupName = "";
						lookupType = "";
					}

				} else if (path.Length == EntityPath.Length) {
					//The end of the page.
					if (maxResults == -1 || maxResults > resultsReturned) {
						// The count goes up only while below the limit. For example, with
						// maxResults 50 and resultsReturned 49, it becomes 50. The next check, 50
						// < 50, fails, so no rows@next is written, but context.Ks() still runs.
						resultsReturned++;
						//Retrieve the next page.
						if (moreRecords.Equals("true") && (resultsReturned < maxResults || maxResults == -1)) {
							// The value holds three lines: results so far, next page number, and
							// the current cookie. For example, "50\r\n2\r\n<cookie>". Those are
							// the same values the resultsreturned, page-number and cookie inputs
							// of a later Execute take back in.
							context.aR("rows@next", resultsReturned + "\r\n" + (pageNumber + 1) + "\r\n" + pagingCookie);
						}
						context.Ks();
					}
				}
			}
		}

		/// <summary>
		/// Handles an element end. At the result element it reads the paging attributes. Inside a
		/// record it either collects activity-party attributes or works out the column's type and
		/// captures type and name attributes for lookups.
		/// </summary>
		private void ProcessElementEnd(string path, string name) {
			string lowerPath = path.ToLower();
			if (lowerPath.Equals(ResultPath)) {
				//The page information.
				int count = R.Q();
				for (int index = 0; index < count; index++) {
					// "morerecords" is matched in any case and only the value "1" gives "true".
					// "PagingCookie" must match exactly, so a cookie attribute in another case
					// leaves pagingCookie as it was.
					if (R.x(index).ToLower().Equals("morerecords")) {
						moreRecords = R.r(index).Equals("1") ? "true" : "false";
					} else if (R.x(index).Equals("PagingCookie")) {
						pagingCookie = R.r(index);
					}
				}
			} else if (lowerPath.StartsWith(EntityPath)) {
				if (path.Length > EntityPath.Length) {
					//Distinguishing Fields
					string relativePath = NameMatcher.c(path, EntityPath.Length + 1, path.Length);
					if (relativePath.Contains("/")) {
						//Suppose it is A AND B AND C/attribute/partyid/id
						string[] parts = NameMatcher.P(relativePath, "/");
						// The same three-segment match as in the start handler. Here it sets
						// isActivityParty and appends each type and name attribute with a
						// separator, so the lists line up with partyIds entry by entry.
						if (parts.Length == 3 && parts[1].ToLower().Equals("activityparty") && parts[2].ToLower().Equals("partyid")) {
							isActivityParty = true;
							int itemCount = R.Q();
							if (itemCount > 0) {
								for (int index = 0; index < itemCount; index++) {
									if (R.x(index).ToLower().Equals("type")) {
										partyTypes = partyTypes
										   + R.r(index) + AttributeNames.T;
									} else if (R.x(index).ToLower().Equals("name")) {
										partyNames = partyNames + R.r(index)
										   + AttributeNames.T;
									}
								}
							}
						}
					} else {
						String att = "";
						// The column type is looked up in order: context value "cache:" + name,
						// then that key with the TM suffix, then with the Tb suffix, then a
						// describe request. Once columnCache is built, every later column is read
						// only from it.
						if (columnCache == null) {
							att = context.no("cache:" + name);

							if (StringUtil.Na(att)) {
								string subAtt = context.no("cache:" + name
								   + AttributeNames.TM);
								string subAtt2 = context.no("cache:" + name + AttributeNames.Tb);
								if (!StringUtil.Na(subAtt)) {
									att = subAtt;
								} else if (!StringUtil.Na(subAtt2)) {
									att = subAtt2;
								} else {
									// This describe request is sent at most once per connector
									// instance, because columnCache stays set afterwards and the
									// outer check then skips this whole branch.
									LegacyDescribeEntityOperation cac = new LegacyDescribeEntityOperation();
									string XML = cac.SendDescribeEntityRequest(context);
									columnCache = ConnectorBaseAlt.y(context, XML);
									att = (string)columnCache.u(name.ToLower());
								}
							} else {
								// Only the plain "cache:" + name value is lowercased. Values from
								// the suffixed keys or the cache are compared as they are, and the
								// comparison below is case-sensitive.
								att = att.ToLower();
							}
						} else {
							att = (string)columnCache.u(name.ToLower());
						}

						// A lookup, customer or owner column makes the next direct-column start
						// write the TM, TK and TY keys in place of the plain name.
						if (!StringUtil.Na(att) && (att.Equals("lookup") || att.Equals("customer") || att.Equals("owner"))) {
							hasLookupType = true;
						}

						// Type and name attributes are captured for every direct column, whatever
						// its type. They are used only when hasLookupType is set, and are cleared
						// at the next column start.
						int attributeCount = R.Q();
						if (attributeCount > 0) {
							for (int index = 0; index < attributeCount; index++) {
								if (R.x(index).ToLower().Equals("type")) {
									lookupType = R.r(index);
								} else if (R.x(index).ToLower().Equals("name")) {
									lookupName = R.r(index);
								}
							}
						}
					}
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Connector operation that sets the state and status of an entity record.
	/// </summary>
	internal class SetStateConnector : ConnectorBase2, IConnector
	{
		//The context that receives the output.
		private ConnectorContext context;

		//Whether or not the action succeeds.
		private bool succeeded = false;

		//Half SOAP request to execute the statue and state of the entity.
		private static string SetStateTemplate = @"
<soap:Body>
  <Execute xmlns=""http://schemas.microsoft.com/xrm/2011/Contracts/Services"">
    <request xmlns:a=""http://schemas.microsoft.com/xrm/2011/Contracts"" xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"">
      <a:Parameters xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic"">
        <a:KeyValuePairOfstringanyType>
          <c:key>EntityMoniker</c:key>
          <c:value i:type=""a:EntityReference"">
            <a:Id>{1}</a:Id>
            <a:LogicalName>{0}</a:LogicalName>
            <a:Name i:nil=""true"" />
          </c:value>
        </a:KeyValuePairOfstringanyType>
        <a:KeyValuePairOfstringanyType>
          <c:key>State</c:key>
          <c:value i:type=""a:OptionSetValue"">
            <a:Value>{2}</a:Value>
          </c:value>
        </a:KeyValuePairOfstringanyType>
        <a:KeyValuePairOfstringanyType>
          <c:key>Status</c:key>
          <c:value i:type=""a:OptionSetValue"">
            <a:Value>{3}</a:Value>
          </c:value>
        </a:KeyValuePairOfstringanyType>
      </a:Parameters>
      <a:RequestId i:nil=""true"" />
      <a:RequestName>SetState</a:RequestName>
    </request>
  </Execute>
</soap:Body>
</soap:Envelope>";

		//Half SOAP request to execute the statue and state of the entity.
		private static string CloseTemplate = @"
<soap:Body>
  <Execute xmlns=""http://schemas.microsoft.com/xrm/2011/Contracts/Services"">
    <request xmlns:a=""http://schemas.microsoft.com/xrm/2011/Contracts"" xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"">
      <a:Parameters xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic"">
        <a:KeyValuePairOfstringanyType>
          <c:key>{0}</c:key>
          <c:value i:type=""a:Entity"">
            <a:Attributes>
              <a:KeyValuePairOfstringanyType>
                <c:key>{1}</c:key>
                <c:value i:type=""a:EntityReference"">
                  <a:Id>{2}</a:Id>
                  <a:LogicalName>{3}</a:LogicalName>
                  <a:Name i:nil=""true"" />
                </c:value>
              </a:KeyValuePairOfstringanyType>
              <a:KeyValuePairOfstringanyType>
                <c:key>subject</c:key>
                <c:value i:type=""d:string"" xmlns:d=""http://www.w3.org/2001/XMLSchema"">{4}</c:value>
              </a:KeyValuePairOfstringanyType>
            </a:Attributes>
            <a:EntityState i:nil=""true"" />
            <a:FormattedValues />
            <a:Id>00000000-0000-0000-0000-000000000000</a:Id>
            <a:LogicalName>{5}</a:LogicalName>
            <a:RelatedEntities />
          </c:value>
        </a:KeyValuePairOfstringanyType>
        <a:KeyValuePairOfstringanyType>
          <c:key>Status</c:key>
          <c:value i:type=""a:OptionSetValue"">
            <a:Value>{6}</a:Value>
          </c:value>
        </a:KeyValuePairOfstringanyType>
      </a:Parameters>
      <a:RequestId i:nil=""true"" />
      <a:RequestName>{7}</a:RequestName>
    </request>
  </Execute>
</soap:Body>
</soap:Envelope>";

		//Half SOAP request to execute the Opprotunity statue and state of the entity.
		private static string OpportunityCloseTemplate = String.Format(CloseTemplate, "OpportunityClose", "opportunityid",
		   "{0}", "opportunity", "{1}", "opportunityclose", "{2}", "{3}");

		//Half SOAP request to execute the Indident statue and state of the entity.
		private static string IncidentCloseTemplate = String.Format(CloseTemplate, "IncidentResolution", "incidentid",
		   "{0}", "incident", "{1}", "incidentresolution", "{2}", "CloseIncident");


		//Half SOAP request to execute the Quote statue and state of the entity.
		private static string QuoteCloseTemplate = String.Format(CloseTemplate, "QuoteClose", "quoteid",
		   "{0}", "quote", "{1}", "quoteclose", "{2}", "CloseQuote");

		#region IAddIn Members

		/// <summary>
		/// Builds the SetState operation's rsb:info description the same way as the retrieve
		/// operation: fixed fragments, then the builder's text, with id as the single output.
		/// </summary>
		public string Describe() {
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.qD("<rsb:info                    desc='State entity' statue and state.'>");
			sb.qD(ConnectorBase.H);
			sb.qD("<input name='id'             desc='The guid of the item that is being set statue and state' required='true' />");
			sb.qD("<input name='entityset'      desc='The entity set to add to.' required='true' />");
			sb.qD("<input name='statuscode'     desc='statuecode' required='true'/>");
			sb.qD("<input name='statecode'      desc='statecode'  required='true'/>");
			sb.qD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			sb.qD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			sb.qD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			sb.qD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			sb.qD("");
			sb.qD("<output name='id'            desc='Id of the entity.' />");
			sb.qD("</rsb:info>");
			return sb.ToString();
		}

		private string applicationUrl = "";
		private string entitySet = "";
		/// <summary>
		/// The context goes into a field before any request is sent, because CheckExecuteResponse
		/// writes its output through that field during parsing.
		/// </summary>
		public void Execute(ConnectorContext crm) {
			//Output
			context = crm;

			S(crm);

			// The entity set, status code and state code are each required, and each missing one
			// raises SetStateException before any request is built. The entity-type attribute is
			// optional and is passed on unchecked.
			entitySet = crm.no(AttributeNames.d);
			if (StringUtil.Na(entitySet)) {
				throw ExceptionFactory.u("SetStateException", "The EntitySet attribute is null or empty");
			}

			string statuscode = crm.no(AttributeNames.R);
			if (StringUtil.Na(statuscode)) {
				throw ExceptionFactory.u("SetStateException", "The StatusCode is null or empty.");
			}

			string statecode = crm.no(AttributeNames.N);
			if (StringUtil.Na(statecode)) {
				throw ExceptionFactory.u("SetStateException", "The StateCode is null or empty.");
			}

			string entityType = crm.no(AttributeNames.f);
			ExecuteSetState(crm, applicationUrl, entitySet, statuscode, statecode, entityType);

		}

		/// <summary>
		/// The id is required and raises CoreException when empty. All values are XML-escaped
		/// before going into the body, and the send path then depends on c.
		/// </summary>
		protected internal void ExecuteSetState(ConnectorContext crm, String appUrl, String entityset,
		   String statuscode, String statecode, string entityType) {
			string id = crm.no(AttributeNames.jb);
			if (StringUtil.Na(id)) {
				throw ExceptionFactory.u("CoreException", "The Id attribute is null or empty");
			}

			string xmlurl = E(A);
			string body = BuildRequestBody(appUrl, SecurityElement.Escape(entityset), SecurityElement.Escape(id),
			   SecurityElement.Escape(statecode), SecurityElement.Escape(statuscode), SecurityElement.Escape(entityType));
			// When c is true, the body goes out with the header from ConnectorBase2.r and the
			// method returns. Otherwise the text from i is prepended and ConnectorBase.y sends it.
			if (c) {
				G(ConnectorBase2.y(cpc, xmlurl, ConnectorBase2.r("Execute", false), body));
				return;
			}
			G(ConnectorBase.y(cpc, null, xmlurl, i(crm.no(AttributeNames.H), "Execute", xmlurl, false) + body));
		}

		/// <summary>
		/// Chooses the request body from the entity set and state code. The close templates are
		/// built in static initializers that run in the order they are written, so CloseTemplate
		/// must stay declared above them; otherwise it would still be null when String.Format runs
		/// on it.
		/// </summary>
		private string BuildRequestBody(string appUrl, string entitySetName, string id, string stateCode,
		   string statusCode, string entityType) {
			string body;
			// Matching is exact and case-sensitive on the escaped values. For example,
			// "opportunity" with state "1" gives a WinOpportunity close, "2" gives
			// LoseOpportunity, and any other state uses plain SetState. In the opportunity case
			// entityType fills the subject and statusCode the Status value.
			if (entitySetName.Equals("opportunity")) {
				if (stateCode.Equals("1")) {
					body = String.Format(OpportunityCloseTemplate, id, entityType, statusCode,
					   "WinOpportunity");
				} else if (stateCode.Equals("2")) {
					body = String.Format(OpportunityCloseTemplate, id, entityType, statusCode,
					   "LoseOpportunity");
				} else {
					body = String.Format(SetStateTemplate, entitySetName, id,
					   stateCode, statusCode);
				}
			} else if (entitySetName.Equals("incident")) {
				// For incident, only state "1" builds a CloseIncident request with an
				// incidentresolution record. Any other state uses SetState.
				if (stateCode.Equals("1")) {
					body = String.Format(IncidentCloseTemplate, id, entityType, statusCode);
				} else {
					body = String.Format(SetStateTemplate, entitySetName, id,
					   stateCode, statusCode);
				}
			} else if (entitySetName.Equals("quote")) {
				// For quote, only state "3" builds a CloseQuote request. Any other state, and any
				// other entity set, uses the generic SetState template with both codes.
				if (stateCode.Equals("3")) {
					body = String.Format(QuoteCloseTemplate, id, entityType, statusCode);
				} else {
					body = String.Format(SetStateTemplate, entitySetName, id,
					   stateCode, statusCode);
				}
			} else {
				body = String.Format(SetStateTemplate, entitySetName, id, stateCode, statusCode);
			}
			return body;
		}

		/// <summary>
		/// Checks each start path for the Execute response before calling the base handler.
		/// Exceptions are swallowed, and the first message is kept in coy.
		/// </summary>
		public override void HandleStartElement(string PK_A5_S, string szDataFromServer, string systemID, bool isCompressed) {
			try {
				CheckExecuteResponse(coz.ToString(), cpa, l.ToString());
			
                base.HandleStartElement(PK_A5_S, szDataFromServer, systemID, isCompressed);
			} catch (Exception ex) {
				if (StringUtil.Na(coy)) {
					coy = StringUtil.Uw("The XML could not be parsed: {0}", StringUtil.bU(ex));
				}
			}
		}

		/// <summary>
		/// When the Execute response path appears, the requested id is echoed back, success is set
		/// to "true", and context.Ks() runs. When the AttributeNames.TH path appears and no success
		/// was seen, success is "false".
		/// </summary>
		protected internal void CheckExecuteResponse(string path, string name, string text) {
			if (path.ToLower().Equals("/envelope/body/executeresponse")) {
				succeeded = true;
				context.aR(AttributeNames.jb, context.no(AttributeNames.jb));
				context.aR("success", "true");
				context.Ks();
			} else if (path.ToLower().Equals(AttributeNames.TH) && !succeeded) {
				context.aR("success", "false");
			}
		}
		#endregion
	}
}
