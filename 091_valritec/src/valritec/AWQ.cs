/*
 * Builds a paged CRM query, sends it, and turns the streamed XML response into output rows. fT
 * reads the paging inputs and then chooses one of two requests: a RetrieveMultiple QueryExpression
 * assembled from the static templates, or a caller-supplied fetch XML with paging attributes
 * spliced in. Either way the envelope goes to base.t. While the response is parsed, h and A
 * forward element starts and ends to ProcessElementStart and ProcessElementEnd. Those two methods
 * share flags and accumulators, so a start records lookup or activity-party details that the
 * matching end uses to name output columns. Each closing business entity emits one row, and
 * moreRecords and pagingCookie feed the rows@next value.
 */
namespace valritec
{
    using System;
    using System.Security;
    using System.Windows.Forms;

    internal class AWQ : AeF, VV
    {
        /// <summary>
        /// Lower-case element path of the result node. It is compared against path.ToLower(), so it
        /// must stay entirely lower case.
        /// </summary>
        private static string resultPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult";
        /// <summary>
        /// Each record's element sits exactly at this path, and longer paths are elements inside
        /// the current record. For example, ".../businessentity/name" closes a column called name.
        /// </summary>
        private static string entityPath = (resultPath + "/businessentities/businessentity");
        /// <summary>
        /// Placeholders are {0} entity name, {1} orders, {2} column set, {3} page info and {4}
        /// criteria, matching the argument order in BuildSearchBody. The text closes the envelope
        /// but never opens it, because SearchRecords puts the result of base.k in front of it.
        /// </summary>
        private static string searchTemplate = "\n   <soap:Body>\n      <web:RetrieveMultiple>\n         <web:query xsi:type=\"quer:QueryExpression\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\n            xmlns:quer=\"http://schemas.microsoft.com/crm/2006/Query\">\n            <quer:EntityName>{0}</quer:EntityName>{2}{3}{4}\n            <quer:Orders>{1}\n            </quer:Orders>\n         </web:query>\n      </web:RetrieveMultiple>\n   </soap:Body>\n</soap:Envelope>";
        private static string pageInfoTemplate = "\n            <quer:PageInfo>\n               <quer:Count>{0}</quer:Count>\n               <quer:PageNumber>{1}</quer:PageNumber>\n               <quer:PagingCookie>{2}</quer:PagingCookie>\n            </quer:PageInfo>";
        private static string orderTemplate = "\n               <quer:Order>\n                  <quer:AttributeName>{0}</quer:AttributeName>\n                  <quer:OrderType>{1}</quer:OrderType>\n               </quer:Order>";
        private static string allColumnsTemplate = "\n            <quer:ColumnSet xsi:type=\"quer:AllColumns\"/>";
        private static string columnSetTemplate = "\n            <quer:ColumnSet xsi:type=\"quer:ColumnSet\">\n              <quer:Attributes>{0}\n               </quer:Attributes>\n            </quer:ColumnSet>";
        private static string attributeTemplate = "\n                <quer:Attribute>{0}</quer:Attribute>";
        /// <summary>
        /// Kept as the text "true" or "false" and set from the morerecords attribute of the result
        /// element. While it stays "false", no rows@next value is written.
        /// </summary>
        private string moreRecords = "false";
        private Amj parameters;
        private string pagingCookie = "";
        /// <summary>
        /// Starts from the caller's resultsreturned input, so that top limits the total across
        /// pages rather than per page.
        /// </summary>
        private int resultsReturned = 0;
        /// <summary>
        /// A value of -1 means no top was given; ProcessElementEnd then treats the row count as
        /// unlimited.
        /// </summary>
        private int top = 0;
        private int pageNumber = 1;
        private string entitySet = "";
        private string partyIds = "";
        private string partyNames = "";
        private string partyTypes = "";
        private string lookupType = "";
        private string lookupName = "";
        /// <summary>
        /// Both flags are set when a column element starts and are consumed and reset when a direct
        /// column of the record ends.
        /// </summary>
        private bool isActivityParty = false;
        private bool isLookup = false;
        /// <summary>
        /// Stays null until a column's type cannot be found in the cache:* parameters. It is then
        /// loaded once and used for every later column.
        /// </summary>
        private Ahn columnTypes = null;

        public string wD()
        {
            AUm item = new AUm();
            item.gE("<rsb:info                      desc='Returns information about all entities and their columns in MSCRM.'>");
            item.gE(AeV.f);
            item.gE("<input name='entityset'        desc='The entity set to search.' required='true' />");
            item.gE("<input name='select'           desc='Specifies a sub set of properties to return.' default='*' />");
            item.gE("<input name='orderby'          desc='Determines what values are used to order a collection of records.' />");
            item.gE("<input name='pagesize'         desc='Determines what the return number of entity per page.' default='50'/>");
            item.gE("<input name='pagecount'        desc='The page number of results currently being read.' />");
            item.gE("<input name='resultsreturned'  desc='Number of results already returned.' />");
            item.gE("<input name='cookiestring'     desc='A cookie string pertaining to the next set of results.' />");
            item.gE("<input name='query'            desc='Query XML that specifies the object to query, the fields to return, and any conditions.' />");
            item.gE("<input name='top'              desc='Determines the maximum number of records to return.' />");
            item.gE("<input name='cache:*'          desc='The metedata of each columns.' />");
            item.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            item.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            item.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            item.gE("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            item.gE("");
            item.gE("<output name='*'             desc='Output varies depending on the type of entity.' />");
            item.gE("</rsb:info>");
            return item.ToString();
        }

        /// <summary>
        /// Reads the paging state, picks between the fetch XML and the QueryExpression request, and
        /// builds and hands off the chosen one. Counters are reset first, so a reused instance does
        /// not carry a previous call's count.
        /// </summary>
        public void fT(Amj parameters)
        {
            this.parameters = parameters;
            base.F(parameters);
            this.resultsReturned = 0;
            if (!Any.Rx(this.parameters.Vf(AFi.qa)))
            {
                this.resultsReturned = Any.RE(this.parameters.Vf(AFi.qa));
            }
            if (!Any.Rx(this.parameters.Vf(AFi.qM)))
            {
                this.pagingCookie = this.parameters.Vf(AFi.qM);
            }
            if (!Any.Rx(this.parameters.Vf(AFi.qs)))
            {
                this.pageNumber = Any.RE(this.parameters.Vf(AFi.qs));
            }
            // An absent top becomes -1. For example, top=10 lets at most 10 rows out in total,
            // counting the resultsreturned already produced on earlier pages.
            string topValue = this.parameters.Vf(AFi.qK);
            if (!Any.Rx(topValue))
            {
                this.top = Any.RE(topValue);
            }
            else
            {
                this.top = -1;
            }
            // A missing pagesize falls back to AeV.M, turned into text because the templates take
            // strings.
            string pageSize = parameters.Vf(AFi.qW);
            if (Any.Rx(pageSize))
            {
                pageSize = AeV.M + "";
            }
            // Without a query parameter the request is built from entityset, select and orderby.
            // With one, the given fetch XML is sent instead, and entityset is not read on that
            // path.
            string fetchXml = parameters.Vf(AFi.a);
            if (Any.Rx(fetchXml))
            {
                this.entitySet = AeV.v(parameters.Vf(AFi.v));
                this.SearchRecords(parameters, this.entitySet, pageSize, this.pageNumber + "", this.pagingCookie);
            }
            else
            {
                this.FetchRecords(parameters, pageSize, this.pageNumber + "", this.pagingCookie);
            }
            base.H("SearchException");
        }

        private void FetchRecords(Amj parameters, string pageSize, string pageNumber, string pagingCookie)
        {
            string fetchXml = parameters.Vf(AFi.a);
            // fT only reaches here with a query present, so this check matters only for other
            // callers.
            if (Any.Rx(fetchXml))
            {
                throw AWp.a("CoreException", "The fetchXML is null or empty.", new object[0]);
            }
            // Every "<fetch " gets paging-cookie, page and count attributes in front of its
            // existing ones, and each inserted value is escaped. For example, <fetch
            // mapping="logical"> with page "2" and count "50" becomes <fetch paging-cookie=""
            // page="2" count="50" mapping="logical">. A tag written as "<fetch>" with no space is
            // left unchanged. CRLF pairs are removed afterwards.
            string query = fetchXml.Replace("<fetch ", string.Concat(new string[] { "<fetch paging-cookie=\"", SecurityElement.Escape(pagingCookie), "\" page=\"", SecurityElement.Escape(pageNumber), "\" count=\"", SecurityElement.Escape(pageSize), "\" " })).Replace("\r\n", "");
            query = Any.Ru(query);
            string body = base.U(query);
            string rootName = j(base.p, "Fetch");
            base.t(AeV.k(cgq, null, rootName, base.k(parameters.Vf(AFi.N)) + body));
        }

        protected internal void SearchRecords(Amj parameters, string entitySet, string pageSize, string pageNumber, string pagingCookie)
        {
            // Orders come from AeV.t filled through orderTemplate. Criteria (AFi.qL) are inserted
            // exactly as given, so they must already be valid query XML. The entity set, page
            // values and column names are escaped.
            string body = this.BuildSearchBody(entitySet, AeV.t(parameters, AWQ.orderTemplate), this.BuildColumnSet(parameters), this.BuildPageInfo(pageSize, pageNumber, pagingCookie), parameters.Vf(AFi.qL));
            string rootName = j(base.p, "Search");
            base.t(AeV.k(cgq, null, rootName, base.k(parameters.Vf(AFi.N)) + body));
        }

        /// <summary>
        /// A select that is missing or exactly "*" yields the AllColumns element. Otherwise the
        /// value is split on commas, one escaped Attribute per piece. For example, "name,city"
        /// gives two Attribute elements. Pieces are not trimmed, so "name, city" keeps the leading
        /// space in " city", and a trailing comma adds an empty Attribute.
        /// </summary>
        protected internal string BuildColumnSet(Amj parameters)
        {
            string select = parameters.Vf(AFi.qT);
            string attributes = "";
            if (!(Any.Rx(select) || select.Equals("*")))
            {
                foreach (string column in select.Split(new char[] { ',' }))
                {
                    attributes = attributes + string.Format(AWQ.attributeTemplate, SecurityElement.Escape(column));
                }
            }
            if (!Any.Rx(attributes))
            {
                return string.Format(AWQ.columnSetTemplate, attributes);
            }
            return AWQ.allColumnsTemplate;
        }

        private string BuildSearchBody(string entitySet, string orders, string columnSet, string pageInfo, string criteria)
        {
            // A null criteria becomes empty text, so nothing follows the page info before the
            // Orders element.
            return string.Format(AWQ.searchTemplate, new object[] { SecurityElement.Escape(entitySet), orders, columnSet, pageInfo, (criteria == null) ? "" : criteria });
        }

        private string BuildPageInfo(string pageSize, string pageNumber, string pagingCookie)
        {
            return string.Format(AWQ.pageInfoTemplate, SecurityElement.Escape(pageSize), SecurityElement.Escape(pageNumber), SecurityElement.Escape(pagingCookie));
        }

        /// <summary>
        /// End-of-element handler. The record hook runs before base.A and receives cgn, cgp and cgo
        /// as path, name and text. Exceptions from either call are caught here and not rethrown.
        /// cgm is written only while Any.Rx holds for its current value, so an earlier stored
        /// message is not replaced.
        /// </summary>
        public override void A(string localName, string namespaceUri, string qualifiedName, bool isEmpty)
        {
            try
            {
                this.OnElementEnd(cgn.ToString(), cgp, cgo.ToString());
                base.A(localName, namespaceUri, qualifiedName, isEmpty);
            }
            catch (Exception exception)
            {
                if (Any.Rx(cgm))
                {
                    cgm = Any.ky("The XML could not be parsed: {0}", new string[] { Any.Qa(exception) });
                }
            }
        }

        /// <summary>
        /// Start-of-element handler. Here base.h runs first, then the record hook gets cgn and cgp.
        /// Errors are caught and recorded in cgm under the same rule as in A.
        /// </summary>
        public override void h(string localName, string namespaceUri, string qualifiedName, bool isEmpty)
        {
            try
            {
                base.h(localName, namespaceUri, qualifiedName, isEmpty);
                this.OnElementStart(cgn.ToString(), cgp);
            }
            catch (Exception exception)
            {
                if (Any.Rx(cgm))
                {
                    cgm = Any.ky("The XML could not be parsed: {0}", new string[] { Any.Qa(exception) });
                }
            }
        }

        protected internal void OnElementEnd(string path, string name, string text)
        {
            this.ProcessElementEnd(path, name, text);
        }

        protected internal void OnElementStart(string path, string name)
        {
            this.ProcessElementStart(path, name);
        }

        /// <summary>
        /// Handles three shapes of closing path under entityPath: a three-part nested
        /// activity-party id, a direct column of the record, or the record element itself. Deeper
        /// elements that are not party ids are ignored.
        /// </summary>
        private void ProcessElementEnd(string path, string name, string text)
        {
            if (path.ToLower().StartsWith(AWQ.entityPath))
            {
                if (path.Length > AWQ.entityPath.Length)
                {
                    string relativePath = AUB.k(path, AWQ.entityPath.Length + 1, path.Length);
                    if (relativePath.Contains("/"))
                    {
                        string[] segments = AUB.I(relativePath, "/");
                        // Matches relative paths of the form <column>/activityparty/partyid. Each
                        // party id is appended with the AFi.Y separator, so partyIds lines up with
                        // the types and names collected at the element's start.
                        if ((segments.Length == 3) && (segments[1].ToLower().Equals("activityparty") && segments[2].ToLower().Equals("partyid")))
                        {
                            this.partyIds = this.partyIds + text + AFi.Y;
                        }
                    }
                    else
                    {
                        // A direct column has closed. Activity-party columns write three outputs,
                        // using the Yb, YW and YM suffixes, from the accumulated lists. Lookup
                        // columns write the text plus the name and type captured at start, using
                        // the YO, YP and Yi suffixes. Any other column is written under its own
                        // name.
                        if (this.isActivityParty)
                        {
                            this.parameters.Mu(name + AFi.Yb, this.partyIds);
                            this.parameters.Mu(name + AFi.YW, this.partyTypes);
                            this.parameters.Mu(name + AFi.YM, this.partyNames);
                        }
                        else if (this.isLookup)
                        {
                            this.parameters.Mu(name + AFi.YO, text);
                            this.parameters.Mu(name + AFi.YP, this.lookupName);
                            this.parameters.Mu(name + AFi.Yi, this.lookupType);
                        }
                        else
                        {
                            this.parameters.Mu(name, text);
                        }
                        // Reset after each direct column, so the next column does not inherit
                        // party lists or lookup attributes.
                        this.isActivityParty = false;
                        this.isLookup = false;
                        this.partyIds = "";
                        this.partyTypes = "";
                        this.partyNames = "";
                        this.lookupName = "";
                        this.lookupType = "";
                    }
                }
                else if (path.Length == AWQ.entityPath.Length)
                {
                    // One record has closed. It is counted and emitted only while under top. For
                    // example, with top=5 and resultsReturned=4, the row becomes the 5th and is
                    // emitted, but 5>5 fails, so no rows@next is written. A following record fails
                    // the outer test and is skipped.
                    if ((this.top == -1) || (this.top > this.resultsReturned))
                    {
                        this.resultsReturned++;
                        if (this.moreRecords.Equals("true") && ((this.top > this.resultsReturned) || (this.top == -1)))
                        {
                            // Written before Nb as "count CRLF next page CRLF cookie". For
                            // example, after row 3 of page 1 with cookie C, the value is
                            // "3\r\n2\r\nC".
                            this.parameters.Mu("rows@next", string.Concat(new object[] { this.resultsReturned, "\r\n", this.pageNumber + 1, "\r\n", this.pagingCookie }));
                        }
                        this.parameters.Nb();
                    }
                }
            }
        }

        /// <summary>
        /// On the result element, reads the paging attributes. On a column inside a record, records
        /// what ProcessElementEnd later needs to shape that column's outputs.
        /// </summary>
        private void ProcessElementStart(string path, string name)
        {
            string lowerPath = path.ToLower();
            if (lowerPath.Equals(AWQ.resultPath))
            {
                int count = base.E.c();
                for (int i = 0; i < count; i++)
                {
                    // The morerecords attribute name is matched in any case, and only the value
                    // "1" counts as true. PagingCookie is matched with exact case.
                    if (base.E.d(i).ToLower().Equals("morerecords"))
                    {
                        this.moreRecords = base.E.Y(i).Equals("1") ? "true" : "false";
                    }
                    else if (base.E.d(i).Equals("PagingCookie"))
                    {
                        this.pagingCookie = base.E.Y(i);
                    }
                }
            }
            else if (lowerPath.StartsWith(AWQ.entityPath) && (path.Length > AWQ.entityPath.Length))
            {
                string relativePath = AUB.k(path, AWQ.entityPath.Length + 1, path.Length);
                if (relativePath.Contains("/"))
                {
                    string[] segments = AUB.I(relativePath, "/");
                    if ((segments.Length == 3) && (segments[1].ToLower().Equals("activityparty") && segments[2].ToLower().Equals("partyid")))
                    {
                        // Type and name attributes of each party id are appended with the same
                        // AFi.Y separator used for the ids at the element's end.
                        this.isActivityParty = true;
                        int count = base.E.c();
                        if (count > 0)
                        {
                            for (int i = 0; i < count; i++)
                            {
                                if (base.E.d(i).ToLower().Equals("type"))
                                {
                                    this.partyTypes = this.partyTypes + base.E.Y(i) + AFi.Y;
                                }
                                else if (base.E.d(i).ToLower().Equals("name"))
                                {
                                    this.partyNames = this.partyNames + base.E.Y(i) + AFi.Y;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The type is looked up in order: cache:<name>, then cache:<name>+YO, then
                    // cache:<name>+Yb. Only if all three are absent is columnTypes built through
                    // AFS and AeF.e and queried by the lower-cased name. Once built, it replaces
                    // the cache lookups for all later columns. Only the first source is
                    // lower-cased here.
                    string columnType = "";
                    if (this.columnTypes == null)
                    {
                        columnType = this.parameters.Vf("cache:" + name);
                        if (Any.Rx(columnType))
                        {
                            string lookupCache = this.parameters.Vf("cache:" + name + AFi.YO);
                            string partyCache = this.parameters.Vf("cache:" + name + AFi.Yb);
                            if (!Any.Rx(lookupCache))
                            {
                                columnType = lookupCache;
                            }
                            else if (!Any.Rx(partyCache))
                            {
                                columnType = partyCache;
                            }
                            else
                            {
                                string xmlString = new AFS().G(this.parameters);
                                this.columnTypes = AeF.e(this.parameters, xmlString);
                                columnType = (string) this.columnTypes.t(name.ToLower());
                            }
                        }
                        else
                        {
                            columnType = columnType.ToLower();
                        }
                    }
                    else
                    {
                        columnType = (string) this.columnTypes.t(name.ToLower());
                    }
                    // The comparison is case-sensitive, so types from the YO or Yb caches or from
                    // columnTypes must already be lower case to mark a lookup.
                    if (!Any.Rx(columnType) && (columnType.Equals("lookup") || columnType.Equals("customer") || columnType.Equals("owner")))
                    {
                        this.isLookup = true;
                    }
                    // Type and name attributes are captured for every direct column. They are only
                    // written out when isLookup is set, and are cleared when the column ends.
                    int count = base.E.c();
                    if (count > 0)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            if (base.E.d(i).ToLower().Equals("type"))
                            {
                                this.lookupType = base.E.Y(i);
                            }
                            else if (base.E.d(i).ToLower().Equals("name"))
                            {
                                this.lookupName = base.E.Y(i);
                            }
                        }
                    }
                }
            }
        }
    }
}
