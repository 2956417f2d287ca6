/*
 * Sends a paged FetchXML query as a RetrieveMultiple SOAP request and turns the parsed response
 * into output rows in the execution context. Run copies the caller's paging inputs (rows already
 * returned, cookie, page, page size and row limit) into fields. SendFetchRequest then writes page,
 * count and cookie into the fetch element and sends the envelope through p. During parsing, the
 * overridden w and B callbacks pass each element path to OnElementStart and OnElementText. These
 * record the morerecords flag and paging cookie, copy column values and the indexed entries of v
 * into the context, and call UN for each emitted /result. A string captured at the execute-result
 * value path is then given to a new SoapXmlWriter on this object, so the same callbacks handle the
 * result set it holds.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace CrmConnector {
    class FetchXmlOperation : EntityOperationBase, IConnectorOperation {
        /// <summary>
        /// The context given to Run. The parse callbacks read cached column types from it and write
        /// column values, rows@next and row ends into it.
        /// </summary>
        private IExecutionContext m_request;

        /// <summary>
        /// Builds the rsb:info text that lists this operation's inputs, their defaults (page size
        /// 50, timeout 60) and a single wildcard output. The only part not written as a literal
        /// here is SoapHelper.A.
        /// </summary>
        public string GetDescriptor()
        {
            StringAccumulator buffer = new StringAccumulator();
            buffer.OC("<rsb:info                      desc='Returns information about all entities and their columns in MSCRM.'>");
            buffer.OC(SoapHelper.A);
            buffer.OC("<input name='fetchXML'         desc='The XML to fetch.' required='true' />");
            buffer.OC("<input name='pagesize'         desc='Determines what the return number of entity per page.' default='50'/>");
            buffer.OC("<input name='pagecount'        desc='The page number of results currently being read.' />");
            buffer.OC("<input name='resultsreturned'  desc='Number of results already returned.' />");
            buffer.OC("<input name='cookiestring'     desc='A cookie string pertaining to the next set of results.' />");
            buffer.OC("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            buffer.OC("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
            + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
            + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
            + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
            + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
            + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
            + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
            + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            buffer.OC("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
            + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
            + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
            + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
            + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            buffer.OC("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            buffer.OC("");
            buffer.OC("<output name='*'             desc='Output varies depending on the type of entity.' />");
            buffer.OC("</rsb:info>");
            string returnString = buffer.ToString();
            return returnString;
        }

        /// <summary>
        /// The order of steps matters. The paging fields must hold the caller's values before
        /// SendFetchRequest copies them into the fetch element, and m_resultCount and
        /// m_resultstoIgnore must be set before any /result element is parsed, because
        /// OnElementText compares them on every row.
        /// </summary>
        public void Run(IExecutionContext p_dynamicscrmRequest)
        {
            // Stored first because OnElementText and OnElementStart write to m_request, and
            // OnElementText also reads cached column types from it while the response is parsed.
            m_request = p_dynamicscrmRequest;
            S(p_dynamicscrmRequest);
            bool b;

            // resultsreturned seeds m_resultCount, so the count of emitted rows continues from
            // what earlier pages produced. Without it the count starts at the initializer value 0.
            b = AttributeHelper.dG(m_request.yJ(AttributeName.aK));
            if (!b)
            {
                m_resultCount = AttributeHelper.du(m_request.yJ(AttributeName.aK));
            }

            // A cookie given by the caller, such as the third line of an earlier rows@next value,
            // replaces the empty default in f_cookieString.
            b = AttributeHelper.dG(m_request.yJ(AttributeName.ae));
            if (!b)
            {
                f_cookieString = m_request.yJ(AttributeName.ae);
            }

            // Without a pagecount input the page stays at the initializer value 1.
            b = AttributeHelper.dG(m_request.yJ(AttributeName.am));
            if (!b)
            {
                m_pagecount = AttributeHelper.du(m_request.yJ(AttributeName.am));
            }

            // The pagesize input becomes the count attribute of the fetch element.
            string fetchCount = p_dynamicscrmRequest.yJ(AttributeName.af);

            b = AttributeHelper.dG(fetchCount);
            if (b)
            {
                // When dG flags the pagesize, the value of SoapHelper.t is used instead.
                // Concatenating it with an empty string turns it into text.
                fetchCount = "" + SoapHelper.t;
            }

            // A value of -1 means no limit. When the attribute is set, rows are output only while
            // the running count, which starts from resultsreturned, is below that number.
            string xmlResultsToIgnore = m_request.yJ(AttributeName.ay);
            b = AttributeHelper.dG(xmlResultsToIgnore);
            if (!b)
            {
                m_resultstoIgnore = AttributeHelper.du(xmlResultsToIgnore);
            }
            else
            {
                m_resultstoIgnore = -1;
            }

            // Page and cookie are passed as text. With an empty cookie the paging-cookie attribute
            // is still written, with an empty value.
            SendFetchRequest(p_dynamicscrmRequest, fetchCount, "" + m_pagecount, f_cookieString);

            // f_More holds the text found at the execute-result value path of the response. When
            // dG does not flag it, that text goes through a new SoapXmlWriter bound to this
            // object, so its elements reach the same overrides and are matched against the
            // /resultset paths.
            b = AttributeHelper.dG(f_More);
            if (!b)
            {
                v = new SoapXmlWriter(this);
                v.e(false);
                v.XH(f_More);
            }
        }

        /// <summary>
        /// Adds paging attributes to the caller's FetchXML, wraps it as a RetrieveMultiple request
        /// and sends it through p. The fetchXML input is required: when dG flags it, a
        /// CoreException is thrown before anything is sent.
        /// </summary>
        private void SendFetchRequest(IExecutionContext request, string pCount, string pPage, string pCookie)
        {
            string _fetchXML = request.yJ(AttributeName.K);
            bool b = AttributeHelper.dG(_fetchXML);
            if (b)
            {
                throw ErrorFactory.j("CoreException", "The fetchXML is null or empty.", new object[0]);
            }
            else
            {
                // Only the first space after the "<fetch" tag is matched, so a fetch element
                // written with a line break or tab after "fetch" gets no paging attributes. The
                // cookie is escaped for the quoted attribute.
                _fetchXML = _fetchXML.Replace("<fetch ", "<fetch paging-cookie=\"" + SecurityElement.Escape(pCookie) + "\" page=\"" + pPage + "\" count=\"" + pCount + "\" ");
                // For example, page 2, count 50 and an empty cookie turn an opening '<fetch ' into
                // '<fetch paging-cookie="" page="2" count="50" '. This step then removes only CRLF
                // pairs; lone line feeds stay in the query.
                _fetchXML = _fetchXML.Replace("\r\n", "");
                _fetchXML = AttributeHelper.dT(_fetchXML);
                string _Body = W(_fetchXML);

                // entityName is derived from cem through EntityOperationBase.F and is passed to
                // whichever envelope builder is chosen below.
                string entityName = EntityOperationBase.F(cem);
                bool useBindingHeader = cen;
                // When cen is true, the body goes out with the header from EntityOperationBase.q
                // for RetrieveMultiple. Otherwise SoapHelper.Y receives a header from R, built
                // from the request's r attribute, followed by the body.
                if (useBindingHeader)
                {
                    p(EntityOperationBase.A(cel, entityName, EntityOperationBase.q("RetrieveMultiple", false), _Body));
                }
                else
                {
                    p(SoapHelper.Y(cel, null, entityName, R(request.yJ(AttributeName.r), "RetrieveMultiple", entityName, false) + _Body));
                }


            }
        }

        /// <summary>
        /// Text callback. OnElementText sees the element path and text before base.B runs.
        /// Exceptions are swallowed so parsing continues, and J is assigned only when dG holds for
        /// it, so an earlier message is not replaced.
        /// </summary>
        public override void B(string pEntity, string pID, string pColumns, bool pEnd)
        {
            try
            {
                OnElementText(cej.ToString(), H, O.ToString());
                base.B(pEntity, pID, pColumns, pEnd);
            }
            catch (Exception ex)
            {
                if (AttributeHelper.dG(J))
                {
                    J = AttributeHelper.Sa("The XML could not be parsed: {0}", new string[] { AttributeHelper.hB(ex) });
                }
            }
        }
        /// <summary>
        /// Start callback. Here base.w runs first and OnElementStart second, reading v.L and v.c by
        /// index. Failures are handled as in B.
        /// </summary>
        public override void w(string pEntity, string pID, string pColumns, bool pEnd)
        {

            try
            {
                base.w(pEntity, pID, pColumns, pEnd);
                OnElementStart(cej.ToString(), H);
            }
            catch (Exception ex)
            {
                if (AttributeHelper.dG(J))
                {
                    J = AttributeHelper.Sa("The XML could not be parsed: {0}", new string[] { AttributeHelper.hB(ex) });
                }
            }
        }
        /// <summary>
        /// Text captured at the execute-result value path. Run checks it after the request has been
        /// sent.
        /// </summary>
        private string f_More = "";
        /// <summary>
        /// Paging cookie. It holds the caller's value when the request is built, is replaced by the
        /// paging-cookie found at the resultset start, and is repeated as the last line of
        /// rows@next.
        /// </summary>
        private string f_cookieString = "";
        /// <summary>
        /// Running count of emitted rows. It is seeded from resultsreturned and incremented once
        /// per emitted /result.
        /// </summary>
        private int m_resultCount = 0;
        /// <summary>
        /// Run assigns this in both of its branches, so the initializer value 0 is replaced before
        /// any parsing.
        /// </summary>
        private int m_resultstoIgnore = 0;
        /// <summary>
        /// Page number written into the fetch element. rows@next carries this value plus one.
        /// </summary>
        private int m_pagecount = 1;
        /// <summary>
        /// Set from morerecords at the resultset start. rows@next is written only while it is true.
        /// </summary>
        private bool m_moreRecords = false;
        /// <summary>
        /// Built on first need inside OnElementText and reused for every later column name handled
        /// by this operation.
        /// </summary>
        private MetadataCache m_metadataCache = null;

        /// <summary>
        /// OnElementText and OnElementStart compare these with lowercased element paths, so the
        /// constants must stay lowercase to match.
        /// </summary>
        private static string f_retrieveMultipleRequest = "/envelope/body/executeresponse/executeresult/results/keyvaluepairofstringanytype/value";
        private static string f_resultSet = "/resultset";
        /// <summary>
        /// OnElementText tests this path with Equals before StartsWith, so the /result element
        /// itself ends a row and only longer paths are treated as columns.
        /// </summary>
        private static string f_resultString = f_resultSet + "/result";


        /// <summary>
        /// Dispatches on the lowercased path. Text at the execute-result value path goes to f_More,
        /// the end of each /result may emit a row, and deeper paths under /result become column
        /// values keyed by pName.
        /// </summary>
        protected internal void OnElementText(string pElement, string pName, string pText)
        {
            string tmpElement = pElement.ToLower();
            if (tmpElement.Equals(f_retrieveMultipleRequest))
            {
                f_More = pText;
            }
            else if (tmpElement.Equals(f_resultString))
            {

                // A row is emitted only when the limit is off (-1) or still above the running
                // count, so once m_resultCount reaches the limit no further row is output.
                bool b = m_resultstoIgnore != -1 && !(m_resultstoIgnore > m_resultCount);
                // Example: with a limit of 120 and resultsreturned 100, rows are emitted while the
                // count runs from 100 to 119. That gives 20 rows, and later /result elements add
                // nothing.
                if (!b)
                {


                    // Every emitted row is counted. rows@next is set only while morerecords is
                    // "1"; when there are no more rows it stays at the last value or is never set,
                    // which tells the caller there is no next page.
                    m_resultCount++;
                    // Example: with resultsreturned 100 and pagecount 2, after 50 rows rows@next
                    // holds 150, 3 and the cookie joined by CRLF. These line up with the
                    // resultsreturned, pagecount and cookiestring inputs.
                    b = !m_moreRecords;
                    if (!b)
                    {

                        m_request.vf("rows@next", m_resultCount + "\r\n" + (m_pagecount + 1) + "\r\n" + f_cookieString);

                    }

                    // Each emitted /result element ends one output row.
                    m_request.UN();
                }
            }
            else if (tmpElement.StartsWith(f_resultString))
            {
                // Undotted names get a column type. The lookup tries, in order, a cache: entry for
                // the name, then the cache: entries with AttributeName.ql and then qv appended,
                // then entity metadata. Dotted names skip the lookup and keep an empty type.
                string tmpType = "";
                bool b = pName.IndexOf(".") == -1;
                if (b)
                {
                    // Once m_metadataCache exists, the cache: entries are no longer read and every
                    // type comes from the metadata.
                    b = m_metadataCache == null;
                    if (b)
                    {
                        tmpType = m_request.yJ("cache:" + pName);
                        b = AttributeHelper.dG(tmpType);
                        if (b)
                        {
                            // Try as a lookup
                            string pStrName = m_request.yJ("cache:" + pName + AttributeName.ql);
                            string pReName = m_request.yJ("cache:" + pName + AttributeName.qv);
                            b = AttributeHelper.dG(pStrName);
                            if (!b)
                            {
                                tmpType = pStrName.ToLower();
                            }
                            else
                            {
                                b = AttributeHelper.dG(pReName);
                                if (!b)
                                {
                                    tmpType = pReName.ToLower();
                                }
                                else
                                {
                                    // Metadata is fetched through a separate
                                    // RetrieveEntityOperation using this context. If that throws
                                    // before m_metadataCache is assigned, the type stays empty and
                                    // the next undotted name without a cache entry tries again.
                                    RetrieveEntityOperation retrieveOperation = new RetrieveEntityOperation();
                                    string entityXml = "";
                                    try
                                    {
                                        entityXml = retrieveOperation.SendRetrieveRequest(m_request);
                                        m_metadataCache = EntityOperationBase.m(m_request, entityXml);
                                        tmpType = (string)m_metadataCache.D(pName.ToLower());
                                    }
                                    catch (Exception)
                                    {
                                        tmpType = "";
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Types from the context are lowercased so the comparison below
                            // matches regardless of case. A type taken from the metadata is
                            // compared as returned.
                            tmpType = tmpType.ToLower();
                        }
                    }
                    else
                    {
                        tmpType = (string)m_metadataCache.D(pName.ToLower());
                    }

                }
                else
                {
                    // Dotted names are passed through AttributeHelper.p with '.' and '_' before
                    // being used as the output key.
                    pName = AttributeHelper.p(pName, ".", "_");
                }
                // Only the types lookup, customer and owner store the text under pName with
                // AttributeName.ql appended. Any other type, or an empty one, stores it under
                // pName itself.
                b = AttributeHelper.dG(tmpType) || !tmpType.Equals("lookup") && !tmpType.Equals("customer") && !tmpType.Equals("owner");
                if (!b)
                {
                    m_request.vf(pName + AttributeName.ql, pText);
                }
                else
                {
                    m_request.vf(pName, pText);
                }
            }
        }



        /// <summary>
        /// At the resultset start it records paging state before any result row is parsed, which
        /// OnElementText needs when it writes rows@next. At starts below a /result child it stores
        /// every indexed name and value of v as pName_name.
        /// </summary>
        protected internal void OnElementStart(string pElement, string pName)
        {
            string tmpElement = pElement.ToLower();
            int count, i;
            if (tmpElement.Equals(f_resultSet))
            {
                count = v.q();
                for (i = 0; i < count; i++)
                {
                    bool b = !v.L(i).Equals("morerecords");
                    if (!b)
                    {
                        // Only the exact text "1" turns more records on; any other value turns it
                        // off.
                        m_moreRecords = v.c(i).Equals("1") ? true : false;
                    }
                    else if (v.L(i).Equals("paging-cookie"))
                    {
                        // The response's cookie overwrites the caller's, so rows@next carries the
                        // cookie from this response when one is present.
                        f_cookieString = v.c(i);
                    }
                }
            }
            else if (tmpElement.StartsWith(f_resultString) && pElement.Length > f_resultString.Length)
            {
                count = v.q();
                for (i = 0; i < count; i++)
                {
                    m_request.vf(pName + "_" + v.L(i), v.c(i));
                }
            }
        }
    }
}
