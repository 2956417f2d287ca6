/*
 * Runs a paged fetch query and turns the response into output rows. fT restores paging state from
 * the item, then SendFetchRequest adds cookie, page and count attributes to the fetch text and
 * sends it. When o sees ResultValuePath it keeps that element's text in resultXml, and fT passes
 * that text to a new Vk built on this instance. The /resultset paths that Q and o test are rooted
 * in that inner text rather than in the envelope. Q reads the more-records flag and cookie there,
 * and o counts each row against maxResults and attaches the state the next page needs.
 */
using System;

namespace valritec
{
    /// <summary>
    /// Exceptions inside the A and h overrides are not rethrown; cgm keeps only the first message,
    /// and later ones are dropped.
    /// </summary>
    internal class AFR : AeT, VV
    {

        /// <summary>
        /// The text comes from at.ToString() after the gE calls. fetchXML is the only input marked
        /// required, and the descriptor gives pagesize a default of 50 and timeout a default of 60.
        /// </summary>
        public string wD()
        {

            AUm at = new AUm();

            at.gE("<rsb:info                      desc='Returns information about all entities and their columns in MSCRM.'>");

            at.gE(AeV.f);  //standard input settings 
            at.gE("<input name='fetchXML'         desc='The XML to fetch.' required='true' />");

            at.gE("<input name='pagesize'         desc='Determines what the return number of entity per page.' default='50'/>");
            at.gE("<input name='pagecount'        desc='The page number of results currently being read.' />");
            at.gE("<input name='resultsreturned'  desc='Number of results already returned.' />");
            at.gE("<input name='cookiestring'     desc='A cookie string pertaining to the next set of results.' />");
            at.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            at.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            at.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            at.gE("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            at.gE("");

            // The wildcard output fits o and Q, which emit keys taken from the response, such as
            // column names and name_entry pairs, rather than a fixed set.
            at.gE("<output name='*'             desc='Output varies depending on the type of entity.' />");
            at.gE("</rsb:info>");

            string result = at.ToString();

            return result;
        }

        // invoke
        public void fT(Amj item)
        {
            // o and Q write every output value to this field, so it must point at the current item
            // before any response path is handled.
            input = item;
            this.F(item);

            // Assign variables that aren't already set.
            if (!Any.Rx(input.Vf(AFi.qa)))
            {
                // Each of the three paging fields is assigned only when Any.Rx does not hold for
                // its entry; otherwise it keeps its initial value (0 rows, page 1, empty cookie),
                // so a first call starts at the beginning.
                this.resultsReturned = Any.RE(input.Vf(AFi.qa));
            }
            if (!Any.Rx(input.Vf(AFi.qM)))
            {
                this.pagingCookie = input.Vf(AFi.qM);
            }
            if (!Any.Rx(input.Vf(AFi.qs)))
            {
                this.pageNumber = Any.RE(input.Vf(AFi.qs));
            }

            // pageSize stays a string because it is spliced into the fetch tag as text; when the
            // entry is missing, AeV.M supplies it.
            string pageSize = item.Vf(AFi.qW);
            if (Any.Rx(pageSize))
            {
                pageSize = AeV.M.ToString();
            }

            // A maxResults of -1 removes the limit in o; any other value caps resultsReturned,
            // which also counts rows from earlier pages.
            string maxValue = input.Vf(AFi.qK);
            if (!Any.Rx(maxValue))
            {
                this.maxResults = Any.RE(maxValue);
            }
            else
            {
                this.maxResults = -1;
            }

            // pageNumber and pagingCookie have to be assigned above before this call, because it
            // splices them into the request.
            SendFetchRequest(item, pageSize, pageNumber.ToString(), this.pagingCookie);

            // resultXml is set only in o at ResultValuePath, so an empty value here means that
            // element never arrived and no rows are produced.
            if (!Any.Rx(this.resultXml)) 
            {
                // The new Vk is built on this instance and stored in base.E, which is the same E
                // that Q reads entry names and values from.
                base.E = new Vk(this);
                base.E.G(false);
                base.E.kb(this.resultXml);
            }
        }



        /// <summary>
        /// Throws a CoreException when the AFi.a entry is empty, before anything is sent. Example:
        /// an empty cookie, page 2 and size 50 turn "&lt;fetch x='y'&gt;" into "&lt;fetch
        /// paging-cookie=\"\" page=\"2\" count=\"50\" x='y'&gt;".
        /// </summary>
        private void SendFetchRequest(Amj item, string pageSize, string page, string cookie)
        {
            string text = item.Vf(AFi.a);
            if (Any.Rx(text))
            {
                throw AWp.a("CoreException", "The fetchXML is null or empty.", new object[0]);
            }
            // Only an opening tag written as "<fetch " with a trailing space matches, and every
            // such occurrence gets the attributes. The cookie is XML-escaped because it goes
            // inside a double-quoted attribute.
            text = text.Replace("<fetch ", "<fetch paging-cookie=\"" + System.Security.SecurityElement.Escape(cookie) + "\" page=\"" + page + "\" count=\"" + pageSize + "\" ");
            // Only CR LF pairs are removed; a lone line feed stays in the text.
            text = text.Replace("\r\n", "");
            text = Any.Ru(text);

            string urlService = this.G(text);

            string tableName = AeT.k(base.p);

            // Both branches pass the same urlService text and the "RetrieveMultiple" name; base.T
            // only decides which helper combines them with cgq and tableName.
            if (base.T)
            {
                this.t(AeT.G(cgq, tableName, AeT.m("RetrieveMultiple", false), urlService));                
            }
            else
            {
                this.t(AeV.k(cgq, null, tableName, this.v(item.Vf(AFi.N), "RetrieveMultiple", tableName, false) + urlService));
            }

        }



        /// <summary>
        /// o runs before base.A in the same try, so if o throws, base.A is skipped for this call
        /// and processing continues without an exception.
        /// </summary>
        public override void A(string ns, string name, string qname, bool empty)
        {
            try
            {
                o((cgn.ToString()), cgp, cgo.ToString());
                base.A(ns, name, qname, empty);
            }
            catch (Exception ex)
            {
                if (Any.Rx(cgm))
                {
                    this.cgm = Any.ky("The XML could not be parsed: {0}", new string[]
					{
						Any.Qa(ex)
					});
                }
            }
        }

        public override void h(string ns, string name, string qname, bool empty)
        {
            try
            {
                // Here base.h runs before Q, the reverse of A, where o comes first.
                base.h(ns, name, qname, empty);
                this.Q((cgn.ToString()), cgp);

                
            }
            catch (Exception ex)
            {
                if (Any.Rx(this.cgm))
                {
                    this.cgm = Any.ky("The XML could not be parsed: {0}", new string[]
					{
						Any.Qa(ex)
					});
                }
            }
        }


        // Look for well-known XML elements, and handle them appropriately.
        protected internal void o(string path, string name, string value)
        {


            // Only the incoming path is lowercased, and it is compared with the static paths as
            // they are written. Those constants must therefore stay all lowercase to match
            // anything.
            string key = path.ToLower();
            if (key.Equals(ResultValuePath))
            {
                // The element's text is kept whole, and fT hands it to Vk after the request
                // returns.
                this.resultXml = value;
            }
            else
            {
                if (key.Equals(ResultPath))
                {
                    // Example: maxResults 50 with resultsReturned restored as 48 lets two more
                    // rows through, counted as 49 and 50; the next check, 50 > 50, fails, and
                    // later rows are skipped.
                    if (this.maxResults == -1 || this.maxResults > this.resultsReturned)
                    {
                        // Every pushed row is counted; the next-page data is set only when more
                        // records exist, so on the last page rows are pushed without it.
                        this.resultsReturned++;
                        if (this.moreRecords)
                        {
                            // The value joins three lines: the count after this row, the next page
                            // number and the cookie from Q, which are the fields fT restores on a
                            // later call. Example: row 51 on page 2 with cookie c gives 51, 3 and
                            // c.
                            input.Mu("rows@next", this.resultsReturned + Environment.NewLine + (this.pageNumber + 1) + Environment.NewLine + this.pagingCookie);
                        }
                        input.Nb();
                    }
                }
                else
                {
                    // Paths below a row carry column values, and the column's type decides whether
                    // the key gets the AFi.YO suffix.
                    if (key.StartsWith(ResultPath))
                    {
                        string text = "";

                        if (name.IndexOf(".") == -1) //This would exclude linked attributes
                        {
                            // attributeTypes stays null until the provider cache loads once. After
                            // that, each later column is looked up there directly, and the
                            // per-column cache: entries are no longer read.
                            if (this.attributeTypes == null)
                            {
                                //If this is the first attribute to receive cache
                                text = input.Vf("cache:" + name);

                                if (Any.Rx(text))
                                {
                                    //Try explicit cache
                                    string text2 = input.Vf("cache:" + name + AFi.YO);
                                    // Both explicit entries are read, but the AFi.YO one wins when
                                    // both are set; either is lowercased so it compares against
                                    // the lowercase type names below.
                                    string text3 = input.Vf("cache:" + name + AFi.Yb);
                                    if (!Any.Rx(text2))
                                    {
                                        text = text2.ToLower();
                                    }
                                    else
                                    {
                                        if (!Any.Rx(text3))
                                        {
                                            text = text3.ToLower();
                                        }
                                        else
                                        {
                                            //Use cache stored by the provider
                                            AFF cacheReader = new AFF();
                                            string cacheKey = "";
                                            try
                                            {
                                                // Any exception while loading or reading the
                                                // provider cache leaves text empty, so the column is
                                                // written under its plain name. A failure before
                                                // attributeTypes is assigned means the next column
                                                // tries the load again.
                                                cacheKey = cacheReader.W(input);
                                                this.attributeTypes = AeT.I(input, cacheKey);
                                                // Unlike the cache: entries, this value is used
                                                // without lowercasing.
                                                text = (string)this.attributeTypes.t(name.ToLower());
                                            }
                                            catch (Exception)
                                            {
                                                text = "";
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    text = text.ToLower();
                                }
                            }
                            else
                            {
                                text = (string)this.attributeTypes.t(name.ToLower());
                            }
                        }
                        else
                        {
                            // Names containing a dot skip the type lookup, so text stays empty and
                            // the value is written under the converted name without a suffix.
                            name = Any.F(name, ".", "_");
                        }
                        // && binds tighter than ||, so the plain name is used when Any.Rx holds
                        // for text or text is none of lookup, customer and owner; only those three
                        // types get the AFi.YO suffix.
                        if (Any.Rx(text) || !text.Equals("lookup") && !text.Equals("customer") && !text.Equals("owner"))
                        {
                            input.Mu(name, value);
                        }
                        else
                        {
                            input.Mu(name + AFi.YO, value);
                        }
                    }
                }
            }
        }

        // Look for well-known XML elements, and handle them appropriately.
        protected internal void Q(string path, string name)
        {

            string key = path.ToLower();
            if (key.Equals(ResultSetPath))
            {
                // Each of the c() entries of E is checked by name; entries other than morerecords
                // and paging-cookie are ignored, and a missing morerecords entry leaves the
                // previous flag in place.
                int count = base.E.c();
                int j = 0;
                while (j < count)
                {
                    if (base.E.d(j).Equals("morerecords"))
                    {

                        // Only the exact text "1" sets the flag; any other value, such as "0" or
                        // "true", clears it.
                        if (base.E.Y(j).Equals("1"))
                        {
                            this.moreRecords = true;
                        }
                        else
                        {
                            this.moreRecords = false;
                        }
                    }
                    else
                    {
                        if (base.E.d(j).Equals("paging-cookie"))
                        {
                            this.pagingCookie = base.E.Y(j);
                        }
                    }
                    j++;
                }
            }
            else
            {
                // The length check excludes the row element itself, whose lowercased path equals
                // ResultPath. Each entry of a column element becomes its own output named
                // name_entry; for example, column ownerid with entry name gives ownerid_name.
                if (key.StartsWith(ResultPath) && path.Length > ResultPath.Length)
                {
                    int count = base.E.c();
                    int j = 0;
                    while (j < count)
                    {
                        input.Mu(name + "_" + base.E.d(j), base.E.Y(j));
                        j++;
                    }
                }
            }
        }

        /// <summary>
        /// Reassigned by fT on every call; o and Q write their outputs here.
        /// </summary>
        private Amj input;
        private string resultXml = "";
        private string pagingCookie = "";
        private int resultsReturned = 0;
        /// <summary>
        /// Holds 0 only until fT runs, which always sets it to the parsed limit or -1.
        /// </summary>
        private int maxResults = 0;
        /// <summary>
        /// Starts at 1 so that a call without a page entry requests the first page.
        /// </summary>
        private int pageNumber = 1;
        private bool moreRecords = false;
        /// <summary>
        /// Filled lazily from the provider cache by o and kept for the rest of this instance's
        /// life.
        /// </summary>
        private Ahn attributeTypes = null;

        /// <summary>
        /// Compared against lowercased paths, so all three constants stay lowercase.
        /// </summary>
        private static string ResultValuePath = "/envelope/body/executeresponse/executeresult/results/keyvaluepairofstringanytype/value";
        private static string ResultSetPath = "/resultset";
        private static string ResultPath = ResultSetPath + "/result";
    }

}
