/*
 * Runs one page of a fetch query and turns each result into a row on the action item. Qh restores
 * paging state from the item (returned count, cookie, page number), picks the page size and cap,
 * and calls ExecuteFetch, which injects those paging attributes into the fetch XML and builds a
 * RetrieveMultiple request. The overridden p and D handlers route to WG and w: text at
 * XPath_executeResultValue is kept in xml64, and when it is set after the request cje is rebuilt
 * from it. Paths under /resultset produce column values, attribute values and one row per result,
 * with rows@next written while more records exist.
 */
using System;

namespace ralriRen {
    using evdefen.util;

    using dai150I;


    internal class BxJ : BPk  , wT {

        /**
   * @exclude
   */
        public string NV() {

            BEA b = new BEA();
            b.tD("<rsb:info                      desc='Returns information about all entities and their columns in MSCRM.'>");
            b.tD(BPd.ciy);
            b.tD("<input name='fetchXML'         desc='The XML to fetch.' required='true' />");
            b.tD("<input name='pagesize'         desc='Determines what the return number of entity per page.' default='50'/>");
            b.tD("<input name='pagecount'        desc='The page number of results currently being read.' />");
            b.tD("<input name='resultsreturned'  desc='Number of results already returned.' />");
            b.tD("<input name='cookiestring'     desc='A cookie string pertaining to the next set of results.' />");
            b.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            b.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            b.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            b.tD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            b.tD("");
            b.tD("<output name='*'             desc='Output varies depending on the type of entity.' />");
            b.tD("</rsb:info>");
            return b.ToString();
        }

        /**
   * @exclude
   */
        public void Qh(BuM j) {
            actionItem = j;
            x(j);

            // resultsReturned, cookieString and pageCount are overwritten only when the matching
            // input passes the check; otherwise they keep the field defaults 0, empty and 1.
            if (!BYn.kj(actionItem.bQ(InputNames.xT))) {
                resultsReturned = BYn.kF(actionItem.bQ(InputNames.xT));
            }

            if (!BYn.kj(actionItem.bQ(InputNames.xj))) {
                cookieString = actionItem.bQ(InputNames.xj);
            }

            if (!BYn.kj(actionItem.bQ(InputNames.xG))) {
                pageCount = BYn.kF(actionItem.bQ(InputNames.xG));
            }

            // Without a page size the default BPd.cja is used, turned into text for the count
            // attribute.
            String pageSize = j.bQ(InputNames.xY);
            if (BYn.kj(pageSize)) {
                pageSize = "" + BPd.cja;
            }

            // -1 marks no cap; WG tests for it explicitly before comparing with resultsReturned.
            String maxValue = actionItem.bQ(InputNames.xd);
            if (!BYn.kj(maxValue)) {
                maxResults = BYn.kF(maxValue);
            }else{
                maxResults = -1;
            }

            // pageCount goes in as text, and the cookie passed is the restored one, before w
            // replaces it with the cookie from this response.
            ExecuteFetch(j, pageSize, "" + pageCount, cookieString);

            // xml64 keeps its empty start value when no value path appeared; only when it holds
            // text is cje replaced by a new Hx built on this and given xml64.
            if (BYn.kj(xml64) == false) {
                cje = new Hx(this);
                cje.B(false);
                cje.f(xml64);
            }
        }

        private void ExecuteFetch(BuM item, string pageSize, string pageCount, string cookieString) {
            // Get fetchXML value from the connector
            String fetchXml = item.bQ(InputNames.T);

            // Throws before anything is sent when the fetchXML input fails the check.
            if (BYn.kj(fetchXml)) {
                throw Bni.i("CoreException", "The fetchXML is null or empty.");
            }


            // Only the first form "<fetch " followed by a space is rewritten, so a fetch element
            // followed by a tab or newline gets no paging attributes. The cookie is escaped for the
            // quoted attribute.
            fetchXml = fetchXml.Replace("<fetch ", "<fetch paging-cookie=\"" + System.Security.SecurityElement.Escape(cookieString) + "\" page=\"" + pageCount + "\" count=\"" + pageSize + "\" ");


            // Line breaks are removed after the paging attributes are added; the text then goes
            // through BYn.kt and i before it is sent.
            fetchXml = fetchXml.Replace("\r\n", "");
            fetchXml = BYn.kt(fetchXml);


            String req = i(fetchXml);

            String uri = BPk.k(((BPd)this).f);
            String sOP = BPk.U("RetrieveMultiple", false);
            // Both branches send req to the endpoint from BPk.k; R chooses the form, and the
            // second prepends the string w returns for RetrieveMultiple and that uri.
            if (((BPd)this).R)
                this.J(BPk.x(((BPd)this).I, uri, sOP, req));
            else
                this.J(BPd.U(((BPd)this).I, null, uri, w(item.bQ(InputNames.Q), "RetrieveMultiple", uri, false) + req));
        }



        public override void p(string uri, string sUA, string specificData, bool link) {
            try {
                // WG sees the text before base.p; exceptions are not rethrown, and a message goes
                // to cjd only while BYn.kj(cjd) holds.
                WG(h.ToString(), cjg, cjf.ToString());
                base.p(uri, sUA, specificData, link);
            }
            catch (Exception e) {
                if (BYn.kj(cjd)) {
                    cjd = BYn.SJ("The XML could not be parsed: {0}", BYn.On(e));
                }
            }
        }



        public override void D(string uri, string sUA, string specificData, bool link) {
            try {
                // base.D runs before w here, the reverse of the order in p.
                base.D(uri, sUA, specificData, link);
                w(h.ToString(), cjg);
            }
            catch (Exception e) {
                if (BYn.kj(cjd)) {
                    cjd = BYn.SJ("The XML could not be parsed: {0}", BYn.On(e));
                }
            }
        }



        protected internal void WG(string s5, string opStrRef, string text) {
            string opName = s5.ToLower();
            // Any text at the value path replaces xml64, so if several such values appear the last
            // one is used by Qh.
            if (opName.Equals(XPath_executeResultValue)) {
                xml64 = text;
            }
            if (opName.Equals(XPath_resultResult)) {
                // Fires once per result element, at its text. resultsReturned grows for every
                // emitted row; rows@next is added only when more records exist.
                // Example: with a cap of 3 and 3 already returned, no row is emitted.
                if ((maxResults == -1) || (maxResults > resultsReturned)) {
                    resultsReturned++;
                    if (crm_more_values) {
                        // The value packs the three fields Qh restores, separated by CRLF.
                        // Example: page 1, cookie C and this being the third row gives 3, 2 and C;
                        // it is written per row while crm_more_values is set, so each row carries
                        // the count up to itself.
                        actionItem.mu("rows@next", "" + resultsReturned + "\r\n" + (pageCount + 1) + "\r\n" + cookieString);
                    }
                    actionItem.YG();
                }
            }
            else if (opName.StartsWith(XPath_resultResult)) {
                // For a child of a result element the column type picks the output key. Names
                // without a dot take the type from colNameDB once loaded, else from cache: values
                // on the item (plain, then with the Wh suffix, then the Wi suffix), else by
                // loading colNameDB for the entity that Bxl yields.
                String colType = "";
                if (opStrRef.IndexOf(".") == -1) {
                    if (colNameDB == null) {
                        colType = actionItem.bQ("cache:" + opStrRef);
                        if (BYn.kj(colType)) {
                            String lookupCached = actionItem.bQ("cache:" + opStrRef + InputNames.Wh);
                            String otherCached = actionItem.bQ("cache:" + opStrRef + InputNames.Wi);
                            if (BYn.kj(lookupCached) == false) {
                                colType = lookupCached.ToLower();
                            } else
                                if (BYn.kj(otherCached) == false) {
                                    colType = otherCached.ToLower();
                                } else {
                                    Bxl actionUtils = new Bxl();
                                    String entityName = "";
                                    try {
                                        entityName = actionUtils.n(actionItem);
                                        // colNameDB is kept for later columns, so only the first
                                        // uncached column triggers the load; if BPk.R throws the
                                        // field stays null and the next such column tries again.
                                        colNameDB = BPk.R(actionItem, entityName);
                                        colType = (String)colNameDB.U(opStrRef.ToLower());
                                    }
                                    catch (Exception) {
                                        colType = "";
                                    }
                                }
                        }
                        else {
                            colType = colType.ToLower();
                        }
                    }
                    else {
                        colType = ((String)colNameDB.U(opStrRef.ToLower()));
                    }
                }else{
                    // Dotted names skip the type lookup, so colType stays empty and they are
                    // written under their plain key.
                    opStrRef = BYn.Cf(opStrRef, ".", "_");
                }
                // Lookup, customer and owner columns get the InputNames.Wh suffix on their key;
                // every other type, or an unknown one, uses the column name as is.
                if ((BYn.kj(colType) == false) && (colType.Equals("lookup") || colType.Equals("customer") || colType.Equals("owner"))) {
                    actionItem.mu("" + opStrRef + InputNames.Wh, text);
                }
                else {
                    actionItem.mu("" + opStrRef, text);
                }
            }

        }

        protected internal void w(string s5, string opStrRef) {
            string opName = s5.ToLower();
            // At the resultset element, morerecords sets crm_more_values (true only for the text
            // 1) and paging-cookie replaces cookieString, which then feeds rows@next.
            if (opName.Equals(XPath_result)) {
                int len = cje.L();
                for (int i = 0; i < len; i++) {
                    if (cje.g(i).Equals("morerecords")) {
                        crm_more_values = ((cje.H(i).Equals("1")) ? true : false);
                    }
                    else if (cje.g(i).Equals("paging-cookie")) {
                        cookieString = cje.H(i);
                    }
                }
            }
            else if (opName.StartsWith(XPath_resultResult)) {
                int len = cje.L();
                // The length test skips the result element itself; for its children every
                // attribute becomes opStrRef_attribute. Example: an attribute name on column
                // ownerid is stored as ownerid_name.
                if (opName.Length > XPath_resultResult.Length) {
                    for (int i = 0; i < len; i++) {
                        actionItem.mu("" + opStrRef + "_" + cje.g(i), cje.H(i));
                    }
                }
            }
        }






        /// <summary>
        /// Text found at XPath_executeResultValue; Qh rebuilds cje only when it is non-empty.
        /// </summary>
        private String xml64 = "";

        private String cookieString = "";
        private int resultsReturned = 0;
        private int maxResults = 0;
        private int pageCount = 1; // Starts on the first page!
        private bool crm_more_values = false;
        /// <summary>
        /// Column-to-type map loaded at most once per instance by WG and reused for every later
        /// column.
        /// </summary>
        private BEB colNameDB = null;
        private BuM actionItem = null;

        static String XPath_executeResultValue = "/envelope/body/executeresponse/executeresult/results/keyvaluepairofstringanytype/value";
        static String XPath_result = "/resultset";
        static String XPath_resultResult = XPath_result + "/result";
    }
}
