/*
 * Runs an HTTP request in one of two ways: against a scripted test file that supplies the expected
 * request and a canned response, or for real through an HttpRequestSender set up from the
 * inherited request properties. Send chooses the path. The scripted path checks the URL, the
 * method and the body (by XML or JSON tree comparison, or as trimmed text), then fills Subject and
 * RawData from the script. The live path builds the body (form, query string, multipart or raw),
 * sends it, gathers response headers into Files and decodes the body. The class is also the
 * sender's event sink: it records status, cookies (in Query) and response details, and passes
 * events on to listener when one is set.
 */
using System;
using System.IO;

namespace Formatters
{
    /// <summary>
    /// Passed to HttpRequestSender as its own event sink, so status, cookie and content callbacks
    /// during a live send land in the IHttpEventSink methods below and update this object's fields.
    /// </summary>
    internal class TestHttpConnection : HttpRequestBase, IHttpEventSink
    {
        /// <summary>
        /// Returned by GetProviderName, which Send passes into the sender's UserAgent setting.
        /// </summary>
        protected internal string Banner = "EvdeFen Data Provider Engine - www.dataprovider.example - Accepts: gzip";
        /// <summary>
        /// Written only by SetResponseContent, which keeps the most recent content it was handed.
        /// </summary>
        private byte[] lastContent = null;
        /// <summary>
        /// Every string passed to RecordEntry is kept here, in arrival order, whether or not a
        /// listener is set.
        /// </summary>
        private ObjectList recordedEntries = new ObjectList();
        /// <summary>
        /// statusText, statusCode and httpVersion make up the status line. Until a status callback
        /// arrives, GetStatusLine yields "HTTP/1.1 0 " from these defaults.
        /// </summary>
        private string statusText = "";
        private int statusCode = 0;
        private string httpVersion = "1.1";
        /// <summary>
        /// Optional downstream sink. Each IHttpEventSink method below passes its event here only
        /// when this is non-null.
        /// </summary>
        private IHttpEventSink listener = null;

        public TestHttpConnection()
        {
        }

        /// <summary>
        /// Location becomes the multipart boundary: a fixed marker around the current
        /// DateTime.Now.Ticks, so calls made at different ticks get different boundaries. Payload
        /// holds the bytes HttpUtil.YE gives for "--" plus that boundary, which the multipart
        /// builders place between parts.
        /// </summary>
        private void CreateBoundary()
        {
            Location = "####MelmeTro.IHttpService." + System.Convert.ToString(System.DateTime.Now.Ticks) + ".MelmeTro.IHttpService####";
            Payload = HttpUtil.YE("--" + Location, Encoding);
        }

        /// <summary>
        /// Serves a send from a test script instead of the network. It reads option lines split on
        /// '|', gathers 1-based line ranges for the expected request, the response headers and the
        /// response body, checks the submitted request against them, then sets Subject, RawData and
        /// response headers as a live send would. Every mismatch or bad range ends in a
        /// ConnectorException.
        /// </summary>
        public void ValidateAgainstTestFile()
        {
            string script = HttpUtil.L(Context.bV(""));
            // CRLF is preferred when the script has any CRLF; otherwise LF; otherwise the
            // separator stays empty and option parsing below is skipped, so every range stays -1
            // and the response is the empty string.
            string lineBreak = "\r\n";
            if (script.IndexOf("\r\n") <= -1)
            {
                if (script.IndexOf("\n") > -1)
                {
                    lineBreak = "\n";
                }
                else
                {
                    lineBreak = "";
                }
            }
            // Defaults used when the option line leaves them out: XML comparison, case-sensitive
            // names, and -1 for every range, meaning "not given".
            string validateAs = "xml";
            int headersStart = -1;
            int headersEnd = -1;
            int requestStart = -1;
            int requestEnd = -1;
            int responseStart = -1;
            int responseEnd = -1;
            bool caseSensitive = true;
            string[] lines = HttpUtil.Yd(script, lineBreak);
            if (lineBreak.Length > 0)
            {
                int lineIndex = 0;
                int round = 0;
                while (true)
                {
                    if (lineIndex >= lines.Length)
                    {
                        throw new ConnectorException("The working line: " + lineIndex + " is greater than file lines.");
                    }
                    int nextData = -1;
                    string[] options = HttpUtil.YX(lines[lineIndex], '|');
                    for (int k = 0; k < options.Length; k++)
                    {
                        options[k] = options[k].Trim();
                        // Option keys are matched case-insensitively through ToLower, while the
                        // text after '=' keeps its case. Each range option takes "start,end".
                        // Without a comma after the first character both ends stay -1 and that
                        // section is skipped.
                        if (options[k].ToLower().StartsWith("requestlines="))
                        {
                            options[k] = options[k].Substring(13);
                            if (options[k].IndexOf(",") > 0 && options[k].IndexOf(",") < options[k].Length)
                            {
                                requestStart = HttpUtil.Ty(options[k].Substring(0, options[k].IndexOf(",")));
                                requestEnd = HttpUtil.Ty(options[k].Substring(options[k].IndexOf(",") + 1));
                            }
                        }
                        else if (options[k].ToLower().StartsWith("responselines="))
                        {
                            options[k] = options[k].Substring(14);
                            if (options[k].IndexOf(",") > 0 && options[k].IndexOf(",") < options[k].Length)
                            {
                                responseStart = HttpUtil.Ty(options[k].Substring(0, options[k].IndexOf(",")));
                                responseEnd = HttpUtil.Ty(options[k].Substring(options[k].IndexOf(",") + 1));
                            }
                        }
                        else if (options[k].ToLower().StartsWith("responseheaders="))
                        {
                            options[k] = options[k].Substring(16);
                            if (options[k].IndexOf(",") > 0 && options[k].IndexOf(",") < options[k].Length)
                            {
                                headersStart = HttpUtil.Ty(options[k].Substring(0, options[k].IndexOf(",")));
                                headersEnd = HttpUtil.Ty(options[k].Substring(options[k].IndexOf(",") + 1));
                            }
                        }
                        else if (options[k].ToLower().StartsWith("validaterequest="))
                        {
                            validateAs = options[k].Substring(16);
                        }
                        else if (options[k].ToLower().Equals("caseinsensitive"))
                        {
                            caseSensitive = false;
                        }
                        else if (options[k].ToLower().StartsWith("nextdata="))
                        {
                            nextData = HttpUtil.Ty(options[k].Substring(9));
                        }
                        else if (options[k].ToLower().StartsWith("validateurl="))
                        {
                            string expectedUrl = options[k].Substring(12);
                            if (!expectedUrl.Equals(base.RequestUrl))
                            {
                                throw new ConnectorException("The submitted url does not match the expected url.\r\nSubmitted " + base.RequestUrl + ".\r\nExpected " + expectedUrl);
                            }
                        }
                        else if (options[k].ToLower().StartsWith("validatehttpmethod="))
                        {
                            string expectedMethod = options[k].Substring(19);
                            if (!StringUtil.s(expectedMethod, Method))
                            {
                                throw new ConnectorException("The submitted method does not match the expected method. Submitted " + Method + ". Expected " + expectedMethod + ".");
                            }
                        }
                    }
                    // A line without NextData ends the walk without advancing testRound, so later
                    // calls keep ending on that same last line.
                    if (nextData == -1)
                    {
                        break;
                    }
                    if (round == testRound)
                    {
                        testRound++;
                        break;
                    }
                    round++;
                    lineIndex = nextData - 1;
                }
            }
            string expectedRequest = "";
            string response = "";
            bool hasRequest = false;
            if (requestEnd > -1 || requestStart > -1)
            {
                hasRequest = true;
                // Ranges are 1-based and inclusive, with 1 <= start <= end <= line count. Example:
                // RequestLines=3,5 in a 10-line script joins lines[2], lines[3] and lines[4], each
                // followed by "\r\n"; RequestLines=0,4 fails the start check and throws.
                if (requestEnd > requestStart - 1 && requestStart - 1 > -1 && requestEnd <= lines.Length)
                {
                    for (int k = requestStart - 1; k < requestEnd; k++)
                    {
                        expectedRequest = expectedRequest + lines[k] + "\r\n";
                    }
                }
                else
                {
                    throw new ConnectorException("There is a problem with the test. Please make sure the RequestLines are set properly.");
                }
            }
            if (headersEnd > -1 || headersStart > -1)
            {
                // Each header line is split at its first ": ", and the name is lowercased before
                // it goes into Files, matching the lowercase keys a live send stores and
                // GetContentEncoding reads. Any exception while splitting a line is rethrown as
                // the "specified properly" error.
                if (headersEnd > headersStart - 1 && headersStart - 1 > -1 && headersEnd <= lines.Length)
                {
                    for (int k = headersStart - 1; k < headersEnd; k++)
                    {
                        string headerLine = lines[k];
                        try
                        {
                            string headerName = StringUtil.Q(headerLine, 0, headerLine.IndexOf(": "));
                            string headerValue = StringUtil.N(headerLine, headerLine.IndexOf(": ") + 2);
                            Files.K(headerName.ToLower(), headerValue);
                        }
                        catch (Exception)
                        {
                            throw new ConnectorException("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
                        }
                    }
                }
                else
                {
                    throw new ConnectorException("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
                }
            }
            if (responseEnd > -1 || responseStart > -1)
            {
                if (responseEnd > responseStart - 1 && responseStart - 1 > -1 && responseEnd <= lines.Length)
                {
                    for (int k = responseStart - 1; k < responseEnd; k++)
                    {
                        response = response + lines[k] + "\r\n";
                    }
                }
                else
                {
                    throw new ConnectorException("There is a problem with the test. Please make sure the ResponseLines are set properly.");
                }
            }
            // The body is checked only when RequestLines was given; ValidateRequest alone leaves
            // the submitted body unchecked.
            if (hasRequest)
            {
                if (HttpUtil.To(base.Body))
                {
                    throw new ConnectorException("Component failed to submit postdata when postdata was expected.");
                }
                if (validateAs.ToLower().Equals("xml"))
                {
                    XmlTree actual = new XmlTree();
                    XmlTree expected = new XmlTree();
                    // Both trees get the same setting and start path "/[1]", so CompareXml begins
                    // the two walks from matching positions.
                    actual.t("ResolveXPathOnSet=false");
                    expected.t("ResolveXPathOnSet=false");
                    actual.Y(base.Body);
                    expected.Y(expectedRequest);
                    actual.A("/[1]");
                    expected.A("/[1]");
                    CompareXml(actual, expected, caseSensitive);
                }
                else if (validateAs.ToLower().Equals("json"))
                {
                    JsonTree actual = new JsonTree();
                    JsonTree expected = new JsonTree();
                    actual.h(base.Body);
                    expected.h(expectedRequest);
                    actual.D("/");
                    expected.D("/");
                    CompareJson(actual, expected, caseSensitive);
                }
                else if (validateAs.ToLower().Equals("text"))
                {
                    // Text mode ignores leading and trailing whitespace on both sides but is
                    // otherwise exact, and ignores CaseInsensitive.
                    if (!expectedRequest.Trim().Equals(base.Body.Trim()))
                    {
                        throw new ConnectorException("The submitted request text does not match the expected request text.");
                    }
                }
                else
                {
                    throw new ConnectorException("Unable to validate a request of type " + validateAs + ". Only XML, JSON, and TEXT are currently supported.");
                }
            }
            // Subject gets the scripted response text and RawData gets HttpUtil.pa's result for
            // it, so ReadString and ReadBytes answer as after a live send.
            base.Subject = response;
            RawData = HttpUtil.pa(response);
            if (listener != null)
            {
                int offset = 0;
                // Replays RawData to the listener in pieces of at most 1024 bytes. Example: 2500
                // bytes go out as 1024, 1024 and 452, with offset reaching 1024, 2048 and then
                // 2500, which ends the loop.
                while (offset < RawData.Length)
                {
                    int start = offset;
                    offset += offset + 1024 < RawData.Length ? 1024 : RawData.Length - offset;
                    byte[] chunk = new byte[offset - start];
                    for (int k = 0; k < chunk.Length; k++)
                    {
                        chunk[k] = RawData[start + k];
                    }
                    listener.WriteChunk(1, offset - start, 10, chunk);
                }
            }
        }

        /// <summary>
        /// Recursive comparison of the element each tree currently points at. Names (L), prefixes
        /// (I), attribute names and attribute prefixes follow caseSensitive; attribute values (N)
        /// and element values (z) are always compared exactly. Counts are checked before the child
        /// loop, so both trees have the same number of children to visit.
        /// </summary>
        private void CompareXml(XmlTree actual, XmlTree expected, bool caseSensitive)
        {
            if (!caseSensitive && !expected.L().ToLower().Equals(actual.L().ToLower()) || caseSensitive && !expected.L().Equals(actual.L()))
            {
                throw new ConnectorException("Element names do not match. Expected " + expected.L() + " but found " + actual.L());
            }
            if (!caseSensitive && !expected.I().ToLower().Equals(actual.I().ToLower()) || caseSensitive && !expected.I().Equals(actual.I()))
            {
                throw new ConnectorException("Prefixes do not match. For element " + expected.L() + " expected prefix " + expected.I() + " but found " + actual.I());
            }
            if (expected.Y() != actual.Y())
            {
                throw new ConnectorException("Children count does not match for element " + expected.L() + ".");
            }
            if (expected.t() != actual.t())
            {
                throw new ConnectorException("Attribute count does not match for element " + expected.L() + ".");
            }
            for (int k = 0; k < expected.t(); k++)
            {
                if (caseSensitive && !expected.L(k).Equals(actual.L(k)) || !caseSensitive && !expected.L(k).ToLower().Equals(actual.L(k).ToLower()))
                {
                    throw new ConnectorException("Attributes do not match for element " + expected.L() + ". Expected attribute named " + expected.L(k) + " but instead found " + actual.L(k) + ".");
                }
                if (caseSensitive && !expected.P(k).Equals(actual.P(k)) || !caseSensitive && !expected.P(k).ToLower().Equals(actual.P(k).ToLower()))
                {
                    throw new ConnectorException("Attribute prefixes do not match for element " + expected.L() + " attribute " + expected.L(k) + ". Expected prefix " + expected.P(k) + " but instead found " + actual.P(k) + ".");
                }
                if (!expected.N(k).Equals(actual.N(k)))
                {
                    throw new ConnectorException("Attribute values do not match for element " + expected.L() + " attribute " + expected.L(k) + ". Expected value " + expected.N(k) + " but instead found " + actual.N(k) + ".");
                }
            }
            // An expected value of "*" accepts any actual element value, but the element's name,
            // attributes and children are still compared.
            if (expected.z() != "*" && !expected.z().Equals(actual.z()))
            {
                throw new ConnectorException("Element values do not match. Expected element " + expected.L() + " to have value " + expected.z() + ", but instead found " + actual.z() + ".");
            }
            // For each child k the current path from expected.R() gets "/[k+1]" added (1-based)
            // and is passed to A on both trees. After the recursive call the saved path goes back
            // to A, so the next sibling is built from the parent and not from the child just
            // visited.
            for (int k = 0; k < expected.Y(); k++)
            {
                string parent = expected.R();
                expected.A(parent + "/[" + (k + 1) + "]");
                actual.A(parent + "/[" + (k + 1) + "]");
                CompareXml(actual, expected, caseSensitive);
                expected.A(parent);
                actual.A(parent);
            }
        }

        /// <summary>
        /// JSON counterpart of CompareXml. Only names (Y) follow caseSensitive; values (B) must
        /// match exactly and there is no "*" wildcard. Children are walked by the same save-path,
        /// descend, restore-path pattern through G and D.
        /// </summary>
        private void CompareJson(JsonTree actual, JsonTree expected, bool caseSensitive)
        {
            if (!caseSensitive && !expected.Y().ToLower().Equals(actual.Y().ToLower()) || caseSensitive && !expected.Y().Equals(actual.Y()))
            {
                throw new ConnectorException("Element names do not match. Expected " + expected.Y() + " but found " + actual.Y());
            }
            if (expected.L() != actual.L())
            {
                throw new ConnectorException("Children count does not match for element " + expected.Y() + ".");
            }
            if (!expected.B().Equals(actual.B()))
            {
                throw new ConnectorException("Element values do not match. Expected element " + expected.Y() + " to have value " + expected.B() + ", but instead found " + actual.B() + ".");
            }
            for (int k = 0; k < expected.L(); k++)
            {
                string parent = expected.G();
                expected.D(parent + "/[" + (k + 1) + "]");
                actual.D(parent + "/[" + (k + 1) + "]");
                CompareJson(actual, expected, caseSensitive);
                expected.D(parent);
                actual.D(parent);
            }
        }

        /// <summary>
        /// Unless HttpUtil.To holds for Context.bV(""), the whole exchange is answered by
        /// ValidateAgainstTestFile and nothing is sent. Otherwise a new HttpRequestSender is set up
        /// from this object's properties, the body is built for the chosen method, the request is
        /// sent, and response headers and body are collected. The sender is disposed in the finally
        /// block on both success and failure.
        /// </summary>
        protected internal override void Send()
        {
            if (!HttpUtil.To(Context.bV("")))
            {
                ValidateAgainstTestFile();
            }
            else
            {
                HttpRequestSender sender = new HttpRequestSender(this);
                sender.yl("OutBufferSize=0x10100");
                sender.yl("InBufferSize=0x10100");
                sender.yl("SynchronizeEvents=false");
                sender.yl("SSLIncludeCertChain=True");
                // The UsePlatformHTTP lookup falls back to false through HttpUtil.C's second
                // argument.
                bool usePlatformHttp = HttpUtil.C(Context.bV("UsePlatformHTTP"), false);
                if (usePlatformHttp)
                {
                    sender.yl("UsePlatformHTTPClient=true");
                }
                if (Debug)
                {
                    sender.yl("UseManagedSecurityAPI=true");
                }
                sender.cw(true);
                sender.yl("UserAgent=" + this.GetProviderName());
                if (!HttpUtil.To(CertificatePath))
                {
                    sender.yl("RecordToFile=\"" + CertificatePath + "\"");
                }
                if (!HttpUtil.To(ClientSecret))
                {
                    sender.yl("Authorization=\"" + ClientSecret + "\"");
                }
                // Each entry of Cookies is passed to yl on its own, like the setting strings
                // above.
                if (!(Cookies == null || Cookies.Length <= 0))
                {
                    for (int k = 0; k < Cookies.Length; k++)
                    {
                        sender.yl(Cookies[k]);
                    }
                }
                // Subject, Query and Files are reset before sending, so cookies and headers from
                // an earlier send on this object do not mix into this response.
                base.Subject = null;
                base.Query = new NameMap();
                Files = new NameMap();
                sender.yJ(base.RequestUrl);
                // base.Referer's value selects the number passed to sender.cl: basic 0, digest 1,
                // none 3, ntlm 4, negotiate 5. Any other value leaves cl uncalled. The finally
                // block's check for 4 matches the ntlm code here.
                if (!HttpUtil.To(base.Referer))
                {
                    if (StringUtil.s(base.Referer, "basic"))
                    {
                        sender.cl(0);
                    }
                    else if (StringUtil.s(base.Referer, "digest"))
                    {
                        sender.cl(1);
                    }
                    else if (StringUtil.s(base.Referer, "none"))
                    {
                        sender.cl(3);
                    }
                    else if (StringUtil.s(base.Referer, "ntlm"))
                    {
                        sender.cl(4);
                    }
                    else if (StringUtil.s(base.Referer, "negotiate"))
                    {
                        sender.cl(5);
                    }
                }
                if (!HttpUtil.To(Domain))
                {
                    sender.yl("KerberosSPN=\"" + Domain + "\"");
                }
                // A POST whose ResultFormat is "querystring" is turned into a GET here, and the
                // Method property itself is changed to "get". From then on, body dispatch and the
                // send call take their GET branches, and later uses of this object also see "get".
                if (StringUtil.s(Method, "post"))
                {
                    if (!HttpUtil.To(ResultFormat) && StringUtil.s(ResultFormat, "querystring"))
                    {
                        Method = "get";
                        sender.yJ(base.RequestUrl + "?" + BuildQueryString(Params));
                    }
                }
                sender.yl("HTTPVersion=" + ProtocolVersion);
                // Failures opening the file are rethrown as ConnectorException carrying only the
                // original message.
                if (Filename != null)
                {
                    System.IO.Stream fileStream = null;
                    try
                    {
                        fileStream = HttpUtil.W(Context, Filename);
                    }
                    catch (Exception ex)
                    {
                        throw new ConnectorException(ex.Message);
                    }
                    sender.bd(fileStream);
                }
                if (FollowRedirects)
                {
                    sender.yy(1);
                }
                else
                {
                    sender.yy(0);
                }
                // Form entries are passed to sender.R one key at a time, in the order the cursor
                // yields them.
                if (!(Form == null || Form.s() <= 0))
                {
                    KeyCursor cursor = Form.j();
                    while (cursor.br())
                    {
                        string key = (string)cursor.bf();
                        sender.R(key, (string)Form.h(key));
                    }
                }
                // Each header becomes name, ": ", value and "\r\n", with a value for which
                // HttpUtil.To holds written as two quote characters. The Substring ends at Q()
                // minus two, the length of the final "\r\n" separator.
                if (!(Headers == null || Headers.s() <= 0))
                {
                    LogBuilder headerText = new LogBuilder();
                    KeyCursor cursor = Headers.j();
                    while (cursor.br())
                    {
                        string key = (string)cursor.bf();
                        string value = (string)Headers.h(key);
                        headerText.xa(key);
                        headerText.xa(": ");
                        if (HttpUtil.To(value))
                        {
                            headerText.xa("\"\"");
                        }
                        else
                        {
                            headerText.xa(value);
                        }
                        headerText.xa("\r\n");
                    }
                    sender.yu(headerText.ToString().Substring(0, headerText.Q() - 2));
                }
                if (!HttpUtil.To(Boundary))
                {
                    sender.yx(Boundary);
                }
                sender.yS(this.Timeout);
                if (!HttpUtil.To(Realm))
                {
                    sender.yr(Realm);
                }
                if (!HttpUtil.To(Proxy))
                {
                    sender.yw(Proxy);
                }
                if (!HttpUtil.To(Host))
                {
                    sender.yk(Host);
                }
                // Gzip set to "true" also skips the Authorization/proxy block below, which runs
                // only when HttpUtil.To fails for Authorization and Gzip is not "true".
                if (Gzip.Equals("true"))
                {
                    sender.yl("RaiseProxyReadErrors=false");
                    sender.yT(true);
                }
                if (!(HttpUtil.To(Authorization) || Gzip.Equals("true")))
                {
                    sender.v(Authorization, Port);
                    // Proxy scheme codes follow the server scheme codes above, plus "proprietary"
                    // as 2, which has no server-side counterpart.
                    string proxyScheme = GetContentType();
                    if (!HttpUtil.To(proxyScheme))
                    {
                        if (StringUtil.s(proxyScheme, "basic"))
                        {
                            sender.yi(0);
                        }
                        else if (StringUtil.s(proxyScheme, "digest"))
                        {
                            sender.yi(1);
                        }
                        else if (StringUtil.s(proxyScheme, "proprietary"))
                        {
                            sender.yi(2);
                        }
                        else if (StringUtil.s(proxyScheme, "none"))
                        {
                            sender.yi(3);
                        }
                        else if (StringUtil.s(proxyScheme, "ntlm"))
                        {
                            sender.yi(4);
                        }
                        else if (StringUtil.s(proxyScheme, "negotiate"))
                        {
                            sender.yi(5);
                        }
                    }
                    if (!HttpUtil.To(base.UserAgent))
                    {
                        sender.yf(base.UserAgent);
                    }
                    if (!HttpUtil.To(base.Cookie))
                    {
                        sender.ya(base.Cookie);
                    }
                    string proxyAuthorization = GetCharset();
                    if (!HttpUtil.To(proxyAuthorization))
                    {
                        sender.yl("ProxyAuthorization=" + proxyAuthorization);
                    }
                    // Proxy mode: auto 0, always 1, never 2, tunnel 3. Any other value leaves yp
                    // uncalled.
                    string proxyMode = GetMode();
                    if (StringUtil.s(proxyMode, "auto"))
                    {
                        sender.yp(0);
                    }
                    else if (StringUtil.s(proxyMode, "always"))
                    {
                        sender.yp(1);
                    }
                    else if (StringUtil.s(proxyMode, "never"))
                    {
                        sender.yp(2);
                    }
                    else if (StringUtil.s(proxyMode, "tunnel"))
                    {
                        sender.yp(3);
                    }
                }
                // The firewall block is skipped entirely when HttpUtil.To holds for GetData(). The
                // firewall password from GetOrigin is passed only when a firewall user is present.
                if (!HttpUtil.To(GetData()))
                {
                    sender.O();
                    sender.yH(GetData());
                    sender.yn(GetMaxRedirects());
                    string firewallUser = this.GetAccept();
                    if (!HttpUtil.To(firewallUser))
                    {
                        sender.yc(firewallUser);
                        sender.yd(GetOrigin());
                    }
                    // Firewall type codes: none 0, tunnel 1, socks4 2, socks5 3.
                    string firewallType = GetLanguage();
                    if (StringUtil.s(firewallType, "none"))
                    {
                        sender.yg(0);
                    }
                    else if (StringUtil.s(firewallType, "tunnel"))
                    {
                        sender.yg(1);
                    }
                    else if (StringUtil.s(firewallType, "socks4"))
                    {
                        sender.yg(2);
                    }
                    else if (StringUtil.s(firewallType, "socks5"))
                    {
                        sender.yg(3);
                    }
                }
                // The default body comes from base.Body through HttpUtil.YE with Encoding. The
                // multipart branches below replace it with bodies they build themselves.
                byte[] body = HttpUtil.YE(base.Body, Encoding);
                if (StringUtil.s(Method, "patch"))
                {
                    sender.yb("PATCH");
                    sender.cZ(this.Server);
                    sender.yo(body);
                }
                else if (StringUtil.s(Method, "put"))
                {
                    sender.yb("PUT");
                    sender.cZ(this.Server);
                    sender.yo(body);
                }
                else if (StringUtil.s(Method, "post"))
                {
                    sender.cZ(this.Server);
                    if (StringUtil.s(ResultFormat, "querystring"))
                    {
                        sender.yJ(base.RequestUrl + "?" + BuildQueryString(Params));
                        sender.yb("GET");
                    }
                    else if (StringUtil.s(ResultFormat, "multipartformdata"))
                    {
                        if (HttpUtil.To(Location))
                        {
                            CreateBoundary();
                        }
                        sender.yb("POST");
                        sender.cZ("multipart/form-data; boundary=\"" + Location + "\"");
                        body = new byte[1];
                        body[0] = 10;
                        int offset = body.Length;
                        body = ResizeBuffer(body, body.Length + Payload.Length + 1);
                        CopyInto(Payload, body, offset);
                        body[body.Length - 1] = 10;
                        byte[] fields = HttpUtil.YE(BuildMultipartFields(Params), Encoding);
                        offset = body.Length;
                        body = ResizeBuffer(body, body.Length + fields.Length);
                        CopyInto(fields, body, offset);
                        // Closing marker: the last existing byte (the line feed after the final
                        // Payload) is overwritten with '-' (45), and two bytes are added: '-' and
                        // a line feed. The body therefore ends with Payload followed by "--". With
                        // no Params, the line feed after the first Payload is the one overwritten.
                        int last = body.Length;
                        body = ResizeBuffer(body, last + 2);
                        body[last - 1] = 45;
                        body[last] = 45;
                        body[last + 1] = 10;
                        sender.yo(body);
                    }
                    else
                    {
                        sender.yb("POST");
                        // A POST with a null or zero-length body sends Params as a query-string
                        // body.
                        if (body == null || body.Length == 0)
                        {
                            body = HttpUtil.YE(BuildQueryString(Params), Encoding);
                        }
                        // The content type read back from sender.X() is replaced with the
                        // url-encoded type when HttpUtil.To holds for it or when it carries the
                        // multipart boundary marker CreateBoundary uses, since this body is not
                        // multipart.
                        string contentType = sender.X();
                        if (HttpUtil.To(contentType)
                            || contentType.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService."))
                        {
                            sender.cZ("application/x-www-form-urlencoded");
                        }
                        sender.yo(body);
                    }
                }
                else if (StringUtil.s(Method, "get"))
                {
                    sender.yb("GET");
                }
                else if (StringUtil.s(Method, "delete"))
                {
                    sender.yb("DELETE");
                }
                else if (StringUtil.s(Method, "upload"))
                {
                    if (HttpUtil.To(Location))
                    {
                        CreateBoundary();
                    }
                    sender.yb("POST");
                    sender.cZ("multipart/form-data; boundary=\"" + Location + "\"");
                    byte[] uploadBody = new byte[0];
                    uploadBody = ResizeBuffer(uploadBody, Payload.Length + 1);
                    CopyInto(Payload, uploadBody, 0);
                    uploadBody[Payload.Length] = 10;
                    if (!(this.ContentBytes == null || this.ContentBytes.Length <= 0))
                    {
                        int offset = uploadBody.Length;
                        byte[] fields = HttpUtil.YE(BuildMultipartFields(Params), Encoding);
                        uploadBody = ResizeBuffer(uploadBody, uploadBody.Length + fields.Length);
                        CopyInto(fields, uploadBody, offset);
                    }
                    if (!(BinaryBody == null || BinaryBody.Length <= 0))
                    {
                        int offset = uploadBody.Length;
                        uploadBody = ResizeBuffer(uploadBody, uploadBody.Length + BinaryBody.Length);
                        CopyInto(BinaryBody, uploadBody, offset);
                    }
                    int last = uploadBody.Length;
                    uploadBody = ResizeBuffer(uploadBody, last + 2);
                    uploadBody[last - 1] = 45;
                    uploadBody[last] = 45;
                    uploadBody[last + 1] = 10;
                    sender.yo(uploadBody);
                }
                try
                {
                    // The send call follows Method: get goes to yE, head to yZ, put to bH, and any
                    // other method (post, patch, delete, upload) to bg. Each receives the URL from
                    // sender.D().
                    sender.yV(0L);
                    if (!HttpUtil.To(Hostname))
                    {
                        LogSink.L(Hostname).K(2, "[Request] {0} {1}", new string[] { Method.ToUpper(), sender.D() });
                    }
                    if (StringUtil.s(Method, "get"))
                    {
                        sender.yE(sender.D());
                    }
                    else if (StringUtil.s(Method, "head"))
                    {
                        sender.yZ(sender.D());
                    }
                    else if (StringUtil.s(Method, "put"))
                    {
                        sender.bH(sender.D());
                    }
                    else
                    {
                        sender.bg(sender.D());
                    }
                    RawData = sender.j();
                    // Response headers are stored in Files under lowercase names. Set-Cookie lines
                    // are skipped here because cookies reach Query through AddCookie.
                    string[] headerLines = HttpUtil.Yd(sender.F(), "\r\n");
                    for (int k = 0; k < headerLines.Length; k++)
                    {
                        string headerLine = headerLines[k];
                        if (headerLine.IndexOf(": ") > -1)
                        {
                            string value = StringUtil.N(headerLine, headerLine.IndexOf(": ") + 2);
                            headerLine = StringUtil.Q(headerLine, 0, headerLine.IndexOf(": "));
                            if (!StringUtil.s(headerLine, "Set-Cookie"))
                            {
                                Files.K(headerLine.ToLower(), value);
                            }
                        }
                    }
                    // The body is decoded with the charset named in the response Content-Type. If
                    // that charset throws, Encoding is used instead; Encoding is also used when no
                    // charset is found.
                    string charset = ExtractCharset(this.GetContentEncoding());
                    if (!HttpUtil.To(charset))
                    {
                        try
                        {
                            base.Subject = HttpUtil.Ym(RawData, charset);
                        }
                        catch (Exception)
                        {
                            base.Subject = HttpUtil.Ym(RawData, Encoding);
                        }
                    }
                    else
                    {
                        base.Subject = HttpUtil.Ym(RawData, Encoding);
                    }
                }
                catch (Exception ex)
                {
                    // Even on failure, Subject is filled from whatever sender.j() holds, so
                    // callers can read what came back before the exception.
                    base.Subject = HttpUtil.Ym(sender.j(), Encoding);
                    throw new ConnectorException(ex);
                }
                finally
                {
                    // Logging runs in finally, so a failed request is still logged. It writes a
                    // request entry and a response entry, both at level 3. Raw sent and received
                    // bytes are included only when KeepAlive is set or RetryCount is at least 4.
                    if (!HttpUtil.To(Hostname))
                    {
                        LogSink.L(Hostname).K(2, "[Response] {0}", new string[] { sender.m() });
                        LogBuilder log = new LogBuilder();
                        if (!HttpUtil.To(ClientId))
                        {
                            log.xa("\t[Connection: ").xa(ClientId).xa("]\t");
                        }
                        log.xa("[Request]\r\n[HTTP Headers]\r\n");
                        log.xa("HTTP Auth Scheme: ").xa((object)sender.L());
                        log.xa("\r\nUser: ").xa(sender.v());
                        log.xa("\r\nPassword: ").xa(HttpUtil.D(sender.G(), ".", "*")).xa("\r\n");
                        // Auth code 4 is ntlm, per the mapping above. The extra lines note that
                        // cached credentials were used, and that the server still answered 401.
                        if (sender.L() == 4 && HttpUtil.To(sender.v()) && HttpUtil.To(sender.G()))
                        {
                            log.xa("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
                            if (statusCode == 401)
                            {
                                log.xa("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
                            }
                        }
                        log.xa(sender.yl("SentHeaders"));
                        if (KeepAlive || RetryCount >= 4)
                        {
                            byte[] sent = sender.B();
                            if (sent != null)
                            {
                                log.xa(HttpUtil.po(sent));
                            }
                        }
                        log.xa("\r\n");
                        LogSink.L(Hostname).R(3, log.ToString());
                        // log.m(0) is called before the response section is written, so the
                        // request text already logged is not sent again.
                        log.m(0);
                        if (!HttpUtil.To(ClientId))
                        {
                            log.xa("\t[Connection: " + ClientId + "]\t");
                        }
                        log.xa("[Response]\r\n[HTTP Headers]\r\n").xa(sender.m()).xa("\r\n").xa(sender.F());
                        if (KeepAlive || RetryCount >= 4)
                        {
                            byte[] received = sender.j();
                            if (received != null)
                            {
                                log.xa(HttpUtil.po(received));
                            }
                        }
                        LogSink.L(Hostname).R(3, log.ToString());
                    }
                    sender.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the value of the first ";"-separated piece that starts with "charset" (any case)
        /// and gives exactly two pieces around "=". Null, empty, or no such piece returns "".
        /// Example: with pieces "text/html" and " charset=utf-8", the second is trimmed, matches,
        /// and "utf-8" is returned.
        /// </summary>
        public string ExtractCharset(string contentType)
        {
            string charset = "";
            if (contentType != null && (contentType != ""))
            {
                string[] parts = StringUtil.P(contentType, ";");
                for (int k = 0; k < parts.Length; k++)
                {
                    string part = parts[k].Trim();
                    if (part.ToLower().StartsWith("charset"))
                    {
                        string[] pair = StringUtil.P(part, "=");
                        if (pair.Length == 2)
                        {
                            charset = pair[1].Trim();
                            break;
                        }
                    }
                }
            }
            return charset;
        }

        /// <summary>
        /// Builds the status line from httpVersion, statusCode and statusText, for example
        /// "HTTP/1.1 200 OK". Its output is the same as GetStatusLine's.
        /// </summary>
        public override string GetResponseUri()
        {
            LogBuilder line = new LogBuilder();
            line.xa("HTTP/");
            line.xa(httpVersion);
            line.xa(" ");
            line.xa((object)statusCode);
            line.xa(" ");
            line.xa(this.statusText);
            return line.ToString();
        }

        public override string GetStatusLine()
        {
            LogBuilder line = new LogBuilder();
            line.xa("HTTP/");
            line.xa(httpVersion);
            line.xa(" ");
            line.xa((object)statusCode);
            line.xa(" ");
            line.xa(this.statusText);
            return line.ToString();
        }

        public override int GetStatusCode()
        {
            return statusCode;
        }

        /// <summary>
        /// Reads the lowercase "content-type" key that both the live and scripted paths store in
        /// Files. Returns null when the header is absent or stored as something other than a
        /// string.
        /// </summary>
        public override string GetContentEncoding()
        {
            object value = Files.h("content-type");
            if (value is string)
            {
                return (string)value;
            }
            return null;
        }

        public override string ReadString()
        {
            return base.Subject;
        }

        public override byte[] ReadBytes()
        {
            return RawData;
        }

        /// <summary>
        /// The stream holds Subject re-encoded with Encoding, not RawData, so it can differ from
        /// the received bytes when the response used another charset.
        /// </summary>
        public override System.IO.Stream ReadStream()
        {
            if (base.Subject != null)
            {
                return new MemoryStream(HttpUtil.YE(base.Subject, Encoding));
            }
            return null;
        }

        /// <summary>
        /// Builds one form-data part for each entry of fields: a Content-Disposition line naming
        /// the field, a blank line, the value through HttpUtil.Ts, a line feed, the boundary text
        /// from Payload and a line feed. An empty map gives "". The boundary is created lazily
        /// before first use.
        /// </summary>
        private string BuildMultipartFields(NameMap fields)
        {
            LogBuilder text = new LogBuilder();
            KeyCursor cursor = fields.j();
            while (cursor.br())
            {
                string name = (string)cursor.bf();
                string disposition = "Content-Disposition: form-data; name=\"" + name + "\"\n\n";
                if (HttpUtil.To(Location))
                {
                    CreateBoundary();
                }
                text.xa(disposition);
                text.xa(HttpUtil.Ts((string)fields.h(name)));
                text.xa('\n');
                text.xa(HttpUtil.Ym(Payload, Encoding));
                text.xa('\n');
            }
            return text.ToString();
        }

        /// <summary>
        /// Adds one file part to BinaryBody: a form-data header with the file name and an
        /// octet-stream type, the file's bytes from HttpUtil.X, then a line feed, Payload and a
        /// line feed. BinaryBody must already be non-null. Example: BinaryBody of 100 bytes, a
        /// header of 80, a file of 500 and a Payload of 40 grow it to 180, 680 and then 722, with
        /// line feeds at 680 and 721.
        /// </summary>
        public override void SetHeader(string name, string fileName)
        {
            string disposition = "Content-Disposition: form-data; name=\"" + name + "\"; filename=\"" + fileName + "\"\nContent-Type: application/octet-stream\n\n";
            int offset = BinaryBody.Length;
            if (HttpUtil.To(Location))
            {
                CreateBoundary();
            }
            byte[] header = HttpUtil.YE(disposition, Encoding);
            BinaryBody = ResizeBuffer(BinaryBody, BinaryBody.Length + header.Length);
            CopyInto(header, BinaryBody, offset);
            byte[] content = new byte[0];
            try
            {
                content = HttpUtil.X(Context, fileName);
            }
            catch (Exception ex)
            {
                BinaryBody = ResizeBuffer(BinaryBody, offset);
                throw new ConnectorException(ex);
            }
            offset = BinaryBody.Length;
            BinaryBody = ResizeBuffer(BinaryBody, BinaryBody.Length + content.Length);
            CopyInto(content, BinaryBody, offset);
            offset = BinaryBody.Length;
            BinaryBody = ResizeBuffer(BinaryBody, BinaryBody.Length + Payload.Length + 2);
            BinaryBody[offset] = 10;
            CopyInto(Payload, BinaryBody, offset + 1);
            BinaryBody[Payload.Length + offset + 1] = 10;
        }

        /// <summary>
        /// Passes the status to listener first, then always records it.
        /// </summary>
        public void SetStatus(int code, string text)
        {
            if (listener != null)
            {
                listener.SetStatus(code, text);
            }
            statusCode = code;
            this.statusText = text;
        }

        public void NotifyMessage(string message, int code, string detail)
        {
            if (listener != null)
            {
                listener.NotifyMessage(message, code, detail);
            }
        }

        public void NotifyError(int code, string message)
        {
            if (listener != null)
            {
                listener.NotifyError(code, message);
            }
        }

        public void NotifyProgress(int percent)
        {
            if (listener != null)
            {
                listener.NotifyProgress(percent);
            }
        }

        /// <summary>
        /// Unlike SetStatus, the code and text are recorded here only when HttpUtil.e() is false.
        /// </summary>
        public void NotifyStatus(int code, string text)
        {
            if (listener != null)
            {
                listener.NotifyStatus(code, text);
            }
            if (!HttpUtil.e())
            {
                statusCode = code;
                this.statusText = text;
            }
        }

        public void NotifyHeader(string name, string value)
        {
            if (listener != null)
            {
                listener.NotifyHeader(name, value);
            }
        }

        /// <summary>
        /// With FollowRedirects set, this overrides whatever listener put in accept[0] with true,
        /// and clears the headers (Files) and cookies (Query) gathered so far, so only the final
        /// response's values remain.
        /// </summary>
        public void ResetCookies(string location, bool[] accept)
        {
            if (listener != null)
            {
                listener.ResetCookies(location, accept);
            }
            if (FollowRedirects)
            {
                accept[0] = true;
                Files.Clear();
                base.Query.Clear();
            }
        }

        /// <summary>
        /// Stores the cookie under its name as value plus any "; expires=", "; domain=", "; path="
        /// and "; secure" parts that were given. A first cookie of a name is stored as a string; a
        /// second turns the entry into an ObjectList holding both; later ones are added to that
        /// list. Example: value "abc", path "/" and secure give "abc; path=/; secure".
        /// </summary>
        public void AddCookie(string name, string value, string expires, string domain, string path, bool secure)
        {
            if (listener != null)
            {
                listener.AddCookie(name, value, expires, domain, path, secure);
            }
            string cookie = value;
            if (!HttpUtil.To(expires))
            {
                cookie = cookie + "; expires=" + expires;
            }
            if (!HttpUtil.To(domain))
            {
                cookie = cookie + "; domain=" + domain;
            }
            if (!HttpUtil.To(path))
            {
                cookie = cookie + "; path=" + path;
            }
            if (secure)
            {
                cookie += "; secure";
            }
            if (base.Query.ContainsKey(name))
            {
                if (base.Query.h(name) is ObjectList)
                {
                    ((ObjectList)base.Query.h(name)).Add(cookie);
                }
                else
                {
                    ObjectList values = new ObjectList();
                    values.Add((string)base.Query.h(name));
                    values.Add(cookie);
                    base.Query.P(name);
                    base.Query.K(name, values);
                }
            }
            else
            {
                base.Query.K(name, cookie);
            }
        }

        /// <summary>
        /// Sets version, code and text together after listener has seen them. GetStatusLine reads
        /// these three fields.
        /// </summary>
        public void SetHttpStatus(String version, int code, String text)
        {
            if (listener != null)
            {
                listener.SetHttpStatus(version, code, text);
            }
            httpVersion = version;
            statusCode = code;
            this.statusText = text;
        }

        public void NotifyCode(int code)
        {
            if (listener != null)
            {
                listener.NotifyCode(code);
            }
        }

        public void WriteChunk(int direction, long length, int kind, byte[] data)
        {
            if (listener != null)
            {
                listener.WriteChunk(direction, length, kind, data);
            }
        }

        public void RecordEntry(String entry)
        {
            if (listener != null)
            {
                listener.RecordEntry(entry);
            }
            recordedEntries.Add(entry);
        }

        /// <summary>
        /// ResponseFilter.F decides accept[0] first. If it throws, the exception is swallowed and
        /// accept[0] keeps its incoming value. listener then sees, and may change, that decision.
        /// subject and issuer are stored into Username and Password respectively.
        /// </summary>
        public void SetResponseContent(byte[] content, string issuer, string subject, string status, bool[] accept)
        {
            try
            {
                accept[0] = ResponseFilter.F(Context, content, accept[0]);
            }
            catch (Exception)
            {
            }
            if (listener != null)
            {
                listener.SetResponseContent(content, issuer, subject, status, accept);
            }
            lastContent = content;
            Username = subject;
            Password = issuer;
        }

        /// <summary>
        /// Returns a new array of the requested size holding the first min(size, source.Length)
        /// bytes of source. Growing pads with zeros; shrinking truncates. Example: 5 bytes resized
        /// to 8 keeps those 5 and adds 3 zeros; resized to 2 keeps the first 2.
        /// </summary>
        public byte[] ResizeBuffer(byte[] source, int size)
        {
            byte[] resized = new byte[size];
            int count = size < source.Length ? size : source.Length;
            int k = 0;
            while (k < count)
            {
                resized[k] = source[k];
                k++;
            }
            return resized;
        }

        /// <summary>
        /// Copies source into target starting at offset, clipped at target's end, so bytes that do
        /// not fit are dropped without error. Callers resize target first so everything fits.
        /// </summary>
        public void CopyInto(byte[] source, byte[] target, int offset)
        {
            int count = target.Length - offset;
            count = count < source.Length ? count : source.Length;
            int k = 0;
            while (k < count)
            {
                target[offset + k] = source[k];
                k++;
            }
        }

        public string GetProviderName()
        {
            return Banner;
        }

        /// <summary>
        /// Static, so the position in the test script's NextData chain is shared by every instance
        /// in the process. It is changed only by ValidateAgainstTestFile, which advances it by one
        /// when a call stops at the matching round.
        /// </summary>
        private static int testRound = 0;
    }
}
