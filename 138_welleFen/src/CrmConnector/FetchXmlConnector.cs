/*
 * Runs a caller-supplied FetchXML query as a RetrieveMultiple request and turns the returned
 * result XML into output rows, one page at a time. Initialize seeds the paging fields from the
 * context. SendFetch puts page, count and paging-cookie attributes into the fetch element and
 * sends it. The inner result XML captured while that response is handled is parsed again by a
 * RowReader that calls back into this class. ProcessResponse and ProcessError route each tag to
 * ApplyRecord and ApplyResultSet, which share the row counter, limit, more-records flag and paging
 * cookie as fields.
 */
using System;
using rsbutil150j;
using rsbutil150k;
using rsbutil150g;
using rsbutil150d;
using rsbutil150i;	
using rsbutil150h;
using rsbutil150b;

namespace CrmConnector {
	internal class FetchXmlConnector: ConnectorBase2, IConnector {

		/// <summary>
		/// Builds the script description: the FetchXML and paging inputs, proxy, firewall and log
		/// inputs, and a wildcard output whose columns depend on the queried entity.
		/// </summary>
		public string Describe() {
			DescriptionBuilder sb=new DescriptionBuilder();
			sb.qD("<rsb:info                      desc='Returns information about all entities and their columns in MSCRM.'>");
			sb.qD(H);
			sb.qD(  "<input name='fetchXML'         desc='The XML to fetch.' required='true' />");
			sb.qD(  "<input name='pagesize'         desc='Determines what the return number of entity per page.' default='50'/>");
			sb.qD(  "<input name='pagecount'        desc='The page number of results currently being read.' />");
			sb.qD(  "<input name='resultsreturned'  desc='Number of results already returned.' />");
			sb.qD(  "<input name='cookiestring'     desc='A cookie string pertaining to the next set of results.' />");
			sb.qD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			sb.qD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"+
				"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"+
				"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"+
				"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"+
				"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"+
				"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"+
				"<input name='proxy_authtoken'   desc='The proxy authentication token.' />"+
				"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			sb.qD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"+
				"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"+
				"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"+
				"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"+
				"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			sb.qD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			sb.qD("");
			sb.qD(  "<output name='*'             desc='Output varies depending on the type of entity.' />");
			sb.qD("</rsb:info>");
			return sb.ToString();
		}
		/// <summary>
		/// All paths are lowercase because ApplyRecord and ApplyResultSet lowercase the incoming
		/// tag path before comparing it.
		/// </summary>
		private static string ResultValuePath = "/envelope/body/executeresponse/executeresult/results/keyvaluepairofstringanytype/value";
		private static string ResultSetPath = "/resultset";
		/// <summary>
		/// ResultPath itself marks one row; any longer path under it is one of that row's columns.
		/// </summary>
		private static string ResultPath = string.Concat(ResultSetPath, "/result");
		/// <summary>
		/// Holds the inner result document taken from the response value; Initialize hands it to a
		/// new RowReader only if it passes the check there.
		/// </summary>
		private string resultXml = "";
		/// <summary>
		/// Starts from the input cookie, is replaced by the result set's paging-cookie entry, and
		/// is echoed in rows@next.
		/// </summary>
		private string pagingCookie = "";
		/// <summary>
		/// Running count across pages: it is seeded from the input, so the limit applies to the
		/// whole query and not to one page.
		/// </summary>
		private int rowsReturned = 0;
		/// <summary>
		/// -1 means no limit; otherwise rows stop being emitted once rowsReturned reaches this
		/// value.
		/// </summary>
		private int rowLimit = 0;
		/// <summary>
		/// Defaults to page 1; rows@next reports pageNumber+1.
		/// </summary>
		private int pageNumber = 1;
		/// <summary>
		/// Set only from the result set's morerecords entry; it decides whether each emitted row
		/// also carries rows@next.
		/// </summary>
		private bool moreRecords = false;
		/// <summary>
		/// Loaded only when a column type cannot be found among the cache: attributes; once loaded,
		/// it answers every later primary-entity column lookup.
		/// </summary>
		private EntityCache entityCache = null;


		private ConnectorContext context;

		public void Initialize(ConnectorContext iaq) {
			context=iaq;

			S(iaq);
			// Seed the paging fields from the context; where a check fails, the field initializers
			// (0 rows, empty cookie, page 1) stand.
			if (!StringUtil.Na(context.no(AttributeNames.ja))) {
				rowsReturned=StringUtil.NQ(context.no(AttributeNames.ja));
			}
			if (!StringUtil.Na(context.no(AttributeNames.je))) {
				pagingCookie = context.no(AttributeNames.je);
			}
			if (!StringUtil.Na(context.no(AttributeNames.jp))) {
				pageNumber = StringUtil.NQ(context.no(AttributeNames.jp));
			}
			// Page size sent as the fetch count; without an input it falls back to ConnectorBase.x
			// turned into a string.
			string count = iaq.no(AttributeNames.jI);
			if (StringUtil.Na(count)) {
				count = "" + ConnectorBase.x;
			}
			// The row limit comes from a separate input; -1 is the unlimited marker tested in
			// ApplyRecord.
			string page = context.no(AttributeNames.jN);
			if (!StringUtil.Na(page)) {
				rowLimit = StringUtil.NQ(page);
			}else{
				rowLimit = -1;
			}
			// Page number and count are passed as strings because they are spliced straight into
			// the fetch element's attributes.
			SendFetch(iaq, count, "" + pageNumber, pagingCookie);

			// The reader gets this connector as its handler, so the inner result set's tags come
			// back through ProcessResponse and ProcessError.
			if (!StringUtil.Na(resultXml)) {
				R = new RowReader((IResponseHandler)this);
				R.B(false);
				R.mT(resultXml);
			}
		}

		private void SendFetch(ConnectorContext inArgs, string count, string page, string paging) {
			string fetch=inArgs.no(AttributeNames.a);
			if(StringUtil.Na(fetch)) {
				throw ExceptionFactory.u("CoreException", "The fetchXML is null or empty.");
			}
			// Example: with page 2 and count 50, '<fetch mapping=...' becomes '<fetch
			// paging-cookie="…" page="2" count="50" mapping=...'. Only the literal '<fetch ' with
			// its trailing space is rewritten. SecurityElement.Escape keeps quotes and angle
			// brackets in the cookie from breaking the attribute.
			fetch=fetch.Replace("<fetch ", "<fetch paging-cookie=\"" + System.Security.SecurityElement.Escape(paging) + "\" page=\"" + page + "\" count=\"" + count + "\" ");
			// Only CRLF pairs are removed; lone line feeds remain.
			fetch=fetch.Replace("\r\n", "");
			fetch=StringUtil.NW(fetch);
			string s=this.O(fetch);
			string entity=ConnectorBase2.E(A);
			// The c flag picks between the two inherited send paths; both name the
			// RetrieveMultiple action and carry s.
			if(((ConnectorBase) this).c) {
				G(ConnectorBase2.y(cpc, entity, ConnectorBase2.r("RetrieveMultiple", false), s));
				} else {
				G(ConnectorBase.y(cpc, (SecureMessageBuilder)null, entity, i(inArgs.no(AttributeNames.H), "RetrieveMultiple", entity, false)+s));
				}
		}

		/// <summary>
		/// Passes the inherited coz, cpa and l to ApplyRecord as tag path, current tag and text,
		/// before the base handling. Any exception is caught and stored as a parse message in coy
		/// under the StringUtil.Na check on coy, so parsing goes on.
		/// </summary>
		public override void ProcessResponse(string openTag, string currentTag, string data, bool wasEvdeFen) {
			try {
				ApplyRecord(coz.ToString(), cpa, l.ToString());
				base.ProcessResponse(openTag, currentTag, data, wasEvdeFen);
			} catch(System.Exception e) {
				if(StringUtil.Na(coy)) {
					coy = StringUtil.Uw("The XML could not be parsed: {0}", new string[]{StringUtil.bU(e)});
				}
			}
		}

		/// <summary>
		/// Runs the base handling first, then ApplyResultSet for the same tag path; failures are
		/// stored in coy as in ProcessResponse.
		/// </summary>
		public override void ProcessError(string openTag, string currentTag, string data, bool wasEvdeFen) {
			try {
				base.ProcessError(openTag, currentTag, data, wasEvdeFen);
				ApplyResultSet(coz.ToString(), cpa);
			} catch(System.Exception e) {
				if(StringUtil.Na(coy)) {
					coy = StringUtil.Uw("The XML could not be parsed: {0}", new string[]{StringUtil.bU(e)});
				}
			}
		}

		/// <summary>
		/// Dispatches on the lowercased tag path. The response value field fills resultXml. A
		/// closed row is counted and emitted. Deeper paths are row columns written as output
		/// attributes.
		/// </summary>
		protected internal void ApplyRecord(string tag, string curTag, string data) {		
			string TAG = tag.ToLower();
			if(TAG.Equals(ResultValuePath)) {
				resultXml = data;
			} else if(TAG.Equals(ResultPath)) {
				// Every emitted row counts toward the limit. On the last page no rows@next output
				// is written.
				if (rowLimit == -1 || rowLimit > rowsReturned) {
					// Example: a limit of 100 with a seeded rowsReturned of 98 lets two more rows
					// through; later rows are still parsed but not emitted.
					rowsReturned++;
					if (moreRecords) {
						// The value is rowsReturned, the next page and the cookie joined by CRLF;
						// after 12 rows on page 1 it reads 12, 2, then the cookie.
						context.aR("rows@next", "" + rowsReturned + "\r\n" + (pageNumber+1) + "\r\n" + pagingCookie);
					}
					context.Ks();
				}
			} else if(TAG.StartsWith(ResultPath)) {
				// The exact ResultPath test above has to come first, because every column path
				// also starts with ResultPath. nType starts empty, so an unresolved column falls
				// through to a plain write.
				string nType="";//fake out the sequence
				// A tag without a dot is a column of the primary entity and gets its type
				// resolved; dotted tags belong to linked entities.
				if (curTag.IndexOf(".")==-1) //primary entity
					{
					if (entityCache == null) //no metadata
						{
						// Lookup order: the type cached under 'cache:' plus the tag, then the same
						// key with the TM suffix, then with the Tb suffix, each lowercased. Entity
						// metadata is fetched only when all three checks fail.
						nType = context.no("cache:" + curTag);
						if (StringUtil.Na(nType)) {
							string id = context.no("cache:" + curTag + AttributeNames.TM);
							string lookup = context.no("cache:" + curTag + AttributeNames.Tb);
							if (!StringUtil.Na(id)) {
								nType=id.ToLower();
							}else if(!StringUtil.Na(lookup)){
								nType=lookup.ToLower();
							}else {
								// Any failure while fetching metadata leaves nType empty, so the
								// column is written under its plain name.
								RetrieveEntityOperation org = new RetrieveEntityOperation();
								string organizationname=""; //orgName
								try {
									organizationname = org.SendRetrieveEntityRequest(context);
									entityCache = ConnectorBase2.B(context, organizationname);
									nType=(string)entityCache.u(curTag.ToLower());
								}catch(System.Exception) {
									nType="";
								}
							}
						}else {
							nType=nType.ToLower();
						}
					}else {
						nType=(string)entityCache.u(curTag.ToLower());
					}
				} else {//related entities - these are always lookups
					// nType stays empty on this branch, so the value goes out under the rewritten
					// tag with no suffix.
					curTag=StringUtil.d(curTag,".","_");
				}
				// Lookup, customer and owner columns are written under the tag plus
				// AttributeNames.TM; a primary column ownerid of type owner goes out as ownerid
				// followed by that suffix.
				if(!StringUtil.Na(nType) && (nType.Equals("lookup") || nType.Equals("customer") || nType.Equals("owner"))) {
					context.aR(curTag + AttributeNames.TM, data);
				} else {
					context.aR(curTag, data);
				}
			} 
		}

		/// <summary>
		/// Runs after the base handler has processed the element. At the result set it reads
		/// morerecords (true only for exactly "1") and paging-cookie from R's entries. On a column
		/// element it emits each entry as currentTag_name.
		/// </summary>
		protected internal void ApplyResultSet(string tag, string currentTag) {
			string TAG = tag.ToLower();
			if(TAG.Equals(ResultSetPath)) {
				int count = R.Q();
				for(int i=0;i<count;i++) {
					if(R.x(i).Equals("morerecords")) {
						moreRecords = (R.r(i).Equals("1")?true:false);
					} else if(R.x(i).Equals("paging-cookie")) {
						pagingCookie = R.r(i);
					}
				}
			} else if(TAG.StartsWith(ResultPath) && tag.Length>ResultPath.Length) {
				// The length test skips the row element itself, so only column elements emit; an
				// entry name on column ownerid becomes ownerid_name.
				int count = R.Q();
				for(int i=0;i<count;i++) {
						context.aR(currentTag + "_" + R.x(i), R.r(i));
				}
			}
		}
	}
}
