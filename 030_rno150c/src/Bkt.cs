/*
 * Runs one HTTP exchange for the base class in one of two ways and then serves the results through
 * the overrides near the end. When the BXm.mt check on w.fr("") fails, CY calls t(), which reads a
 * scripted test file and may check the submitted body against expected lines. It then loads
 * scripted headers into m and the response text into r and cmv. Otherwise CY copies the base
 * properties, headers, proxy and firewall settings onto a pu client, builds a body for the chosen
 * method, sends it, and parses the headers and charset. The multipart bodies share the boundary in
 * cmx and cmy with BuildFormFields and dX, which collects file parts in D. The pY handlers forward
 * each event to eventTarget and record the status line, cookies in Q and messages.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace rno150c
{
    /// <summary>
    /// Because Bkt is a pY, it can be passed to pu's constructor in CY. Each pY handler below
    /// forwards to eventTarget only when that field is non-null.
    /// </summary>
    internal class Bkt : BkL, pY
    {
        /// <summary>
        /// j() returns this text, and CY sends it as the UserAgent setting.
        /// </summary>
        protected internal string cnd = "Sample Data Provider Engine - www.dataprovider.example - Accepts: gzip";
        /// <summary>
        /// Static, so every instance shares it. t() raises it each time it stops on a block that
        /// has a nextdata option, so later runs in the same process move on to later blocks of the
        /// test file.
        /// </summary>
        private static int testBlockCounter = 0;
        /// <summary>
        /// Set to the last byte array passed to v.
        /// </summary>
        private byte[] serverCertificate = null;
        /// <summary>
        /// Every message passed to dQ is appended here.
        /// </summary>
        private BvD receivedMessages = new BvD();

        public Bkt()
        {
        }

        /// <summary>
        /// The boundary text includes the current tick count, so boundaries made at different times
        /// differ. cmy holds "--" plus that text as bytes and is written as the separator between
        /// parts. Callers only create it when BXm.mt(cmx) holds, so later parts reuse the same
        /// boundary.
        /// </summary>
        private void CreateBoundary()
        {
            cmx = "####MelmeTro.IHttpService." + Convert.ToString(System.DateTime.Now.Ticks) + ".MelmeTro.IHttpService####";
            cmy = BXm.ne("--" + cmx, NN);
        }

        /// <summary>
        /// statusDescription, statusCode and httpVersion are written by Jv, JE and u and read by
        /// Xs, Xo and Xd. Before any of those handlers runs, Xs returns "HTTP/1.1 0 ".
        /// </summary>
        private string statusDescription = "";
        private int statusCode = 0;
        private string httpVersion = "1.1";
        /// <summary>
        /// When set, it receives every forwarded event and the chunked scripted response from t().
        /// </summary>
        private pY eventTarget = null;

        /// <summary>
        /// Replays a scripted exchange. An option line picks 1-based line ranges for the expected
        /// request, the response headers and the response body. The body submitted in a is then
        /// validated, and r, cmv and m are filled as if a server had answered.
        /// </summary>
        public void t()
        {
            string content = BXm.F(w.fr(""));
            string lineBreak = "\r\n";
            // CRLF is preferred, then a bare LF. With neither, lineBreak stays empty, no option
            // line is parsed, every range stays -1, and the result is an empty response with no
            // validation.
            if (content.IndexOf("\r\n") <= -1)
            {
                if (content.IndexOf("\n") > -1)
                {
                    lineBreak = "\n";
                }
                else
                {
                    lineBreak = "";
                }
            }
            // A range value of -1 means the range is not set. Validation defaults to XML with
            // case-sensitive names unless an option changes that.
            string validationType = "xml";
            int headersStart = -1;
            int headersEnd = -1;
            int requestStart = -1;
            int requestEnd = -1;
            int responseStart = -1;
            int responseEnd = -1;
            bool caseSensitive = true;
            string[] lines = BXm.nK(content, lineBreak);
            if (lineBreak.Length > 0)
            {
                int lineIndex = 0;
                int blockIndex = 0;
                // Each pass parses the option line at lineIndex. nextdata gives the 1-based line
                // of the next block's option line. Options are not reset between blocks, so a
                // setting from an earlier block stays in force unless a later block sets it again.
                // Example: with testBlockCounter 1 and a first line of "nextdata=20", block 0 is
                // passed, blockIndex becomes 1 and line index 19 is parsed. If that line has no
                // nextdata, the loop stops there and the counter is left unchanged.
                while (true)
                {
                    if (lineIndex >= lines.Length)
                    {
                        // A nextdata value beyond the end of the file ends the test with this
                        // error instead of an index exception.
                        throw new BXi("The working line: " + lineIndex + " is greater than file lines.");
                    }
                    int nextData = -1;
                    // Options are separated by '|' and trimmed. Keys are matched
                    // case-insensitively by lowercasing, while the values keep their case.
                    string[] options = BXm.na(lines[lineIndex], '|');
                    for (int optionIndex = 0; optionIndex < options.Length; optionIndex++)
                    {
                        options[optionIndex] = options[optionIndex].Trim();
                        string option = options[optionIndex];
                        if (option.ToLower().StartsWith("requestlines="))
                        {
                            option = option.Substring(13);
                            // The value has the form "start,end", for example "requestlines=3,5".
                            // A missing comma or a leading comma leaves the range unset.
                            if (option.IndexOf(",") > 0 && option.IndexOf(",") < option.Length)
                            {
                                requestStart = BXm.ms(option.Substring(0, option.IndexOf(",")));
                                requestEnd = BXm.ms(option.Substring(option.IndexOf(",") + 1));
                            }
                        }
                        else if (option.ToLower().StartsWith("responselines="))
                        {
                            option = option.Substring(14);
                            if (option.IndexOf(",") > 0 && option.IndexOf(",") < option.Length)
                            {
                                responseStart = BXm.ms(option.Substring(0, option.IndexOf(",")));
                                responseEnd = BXm.ms(option.Substring(option.IndexOf(",") + 1));
                            }
                        }
                        else if (option.ToLower().StartsWith("responseheaders="))
                        {
                            option = option.Substring(16);
                            if (option.IndexOf(",") > 0 && option.IndexOf(",") < option.Length)
                            {
                                headersStart = BXm.ms(option.Substring(0, option.IndexOf(",")));
                                headersEnd = BXm.ms(option.Substring(option.IndexOf(",") + 1));
                            }
                        }
                        else if (option.ToLower().StartsWith("validaterequest="))
                        {
                            // The value is kept as written and lowercased only when compared
                            // against xml, json or text.
                            validationType = option.Substring(16);
                        }
                        else if (option.ToLower().Equals("caseinsensitive"))
                        {
                            caseSensitive = false;
                        }
                        else if (option.ToLower().StartsWith("nextdata="))
                        {
                            // A line without a nextdata option ends the scan at this block.
                            nextData = BXm.ms(option.Substring(9));
                        }
                        else if (option.ToLower().StartsWith("validateurl="))
                        {
                            string expectedUrl = option.Substring(12);
                            // The URL is compared exactly and case-sensitively against cmp, and
                            // every block passed through the loop applies its own check.
                            if (!expectedUrl.Equals(cmp))
                            {
                                throw new BXi("The submitted url does not match the expected url.\r\nSubmitted " + cmp + ".\r\nExpected " + expectedUrl);
                            }
                        }
                        else if (option.ToLower().StartsWith("validatehttpmethod="))
                        {
                            string expectedMethod = option.Substring(19);
                            if (!BAB.l(expectedMethod, this.B))
                            {
                                throw new BXi("The submitted method does not match the expected method. Submitted " + this.B + ". Expected " + expectedMethod + ".");
                            }
                        }
                    }
                    // The loop stops either at the last block in the chain or at the block whose
                    // index equals testBlockCounter. In the second case the counter moves on for
                    // the next run.
                    if (nextData == -1)
                    {
                        break;
                    }
                    if (blockIndex == testBlockCounter)
                    {
                        testBlockCounter++;
                        break;
                    }
                    blockIndex++;
                    lineIndex = nextData - 1;
                }
            }
            string expectedRequest = "";
            string responseText = "";
            bool validateRequest = false;
            // Setting either bound turns validation on. Both bounds must then satisfy 1 <= start
            // <= end <= lines.Length. The range is inclusive: "3,5" copies lines[2] through
            // lines[4], each followed by CRLF whatever the file's own line break is.
            if (requestEnd > -1 || requestStart > -1)
            {
                validateRequest = true;
                if (requestEnd > requestStart - 1 && requestStart - 1 > -1 && requestEnd <= lines.Length)
                {
                    for (int index = requestStart - 1; index < requestEnd; index++)
                    {
                        expectedRequest = expectedRequest + lines[index] + "\r\n";
                    }
                }
                else
                {
                    throw new BXi("There is a problem with the test. Please make sure the RequestLines are set properly.");
                }
            }
            // Each header line is split at its first ": ", and the name is lowercased before it
            // goes into m. Any exception during the split is rethrown as a ResponseHeaders error.
            if (headersEnd > -1 || headersStart > -1)
            {
                if (headersEnd > headersStart - 1 && headersStart - 1 > -1 && headersEnd <= lines.Length)
                {
                    for (int index = headersStart - 1; index < headersEnd; index++)
                    {
                        string headerLine = lines[index];
                        try
                        {
                            string headerName = BAB.c(headerLine, 0, headerLine.IndexOf(": "));
                            string headerValue = BAB.F(headerLine, headerLine.IndexOf(": ") + 2);
                            m.S(headerName.ToLower(), headerValue);
                        }
                        catch (Exception)
                        {
                            throw new BXi("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
                        }
                    }
                }
                else
                {
                    throw new BXi("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
                }
            }
            // The same inclusive 1-based range check as for the request lines applies here. The
            // response text always ends with CRLF after every line.
            if (responseEnd > -1 || responseStart > -1)
            {
                if (responseEnd > responseStart - 1 && responseStart - 1 > -1 && responseEnd <= lines.Length)
                {
                    for (int index = responseStart - 1; index < responseEnd; index++)
                    {
                        responseText = responseText + lines[index] + "\r\n";
                    }
                }
                else
                {
                    throw new BXi("There is a problem with the test. Please make sure the ResponseLines are set properly.");
                }
            }
            if (validateRequest)
            {
                // Expected request lines require a body in a, so validation fails here before any
                // comparison.
                if (BXm.mt(a))
                {
                    throw new BXi("Component failed to submit postdata when postdata was expected.");
                }
                // Both documents get the same setting and are placed at "/[1]" before CompareXml
                // walks them side by side.
                if (validationType.ToLower().Equals("xml"))
                {
                    pS actualXml = new pS();
                    pS expectedXml = new pS();
                    actualXml.Ac("ResolveXPathOnSet=false");
                    expectedXml.Ac("ResolveXPathOnSet=false");
                    actualXml.Am(a);
                    expectedXml.Am(expectedRequest);
                    actualXml.Au("/[1]");
                    expectedXml.Au("/[1]");
                    CompareXml(actualXml, expectedXml, caseSensitive);
                }
                else if (validationType.ToLower().Equals("json"))
                {
                    pC actualJson = new pC();
                    pC expectedJson = new pC();
                    actualJson.e(a);
                    expectedJson.e(expectedRequest);
                    actualJson.q("/");
                    expectedJson.q("/");
                    CompareJson(actualJson, expectedJson, caseSensitive);
                }
                else if (validationType.ToLower().Equals("text"))
                {
                    // Only leading and trailing whitespace is ignored. expectedRequest joins its
                    // lines with CRLF, so for multi-line text to match, a must use CRLF inside as
                    // well.
                    if (!expectedRequest.Trim().Equals(a.Trim()))
                    {
                        throw new BXi("The submitted request text does not match the expected request text.");
                    }
                }
                else
                {
                    throw new BXi("Unable to validate a request of type " + validationType + ". Only XML, JSON, and TEXT are currently supported.");
                }
            }
            // r and cmv hold the scripted response exactly as the live path would, so XX, XC and
            // XL behave the same in both modes.
            r = responseText;
            cmv = BXm.yt(responseText);
            if (eventTarget != null)
            {
                int chunkStart = 0;
                // The bytes go to eventTarget in pieces of at most 1024. For example, 2500 bytes
                // arrive as 1024, 1024 and 452, each with direction 1 and its own length.
                for (int position = 0; position < cmv.Length; )
                {
                    chunkStart = position;
                    // The conditional binds before "+=", so position advances by 1024 or by
                    // whatever remains, whichever is smaller.
                    position += position + 1024 < cmv.Length ? 1024 : cmv.Length - position;
                    byte[] chunk = new byte[position - chunkStart];
                    for (int copyIndex = 0; copyIndex < chunk.Length; copyIndex++)
                    {
                        chunk[copyIndex] = cmv[chunkStart + copyIndex];
                    }
                    eventTarget.k(1, position - chunkStart, 10, chunk);
                }
            }
        }

        /// <summary>
        /// Compares two trees recursively and throws a BXi at the first difference. The order of
        /// checks follows the error messages: name, prefix, child count, attribute count, each
        /// attribute, value, then the children. Attributes are compared by position, so their order
        /// matters.
        /// </summary>
        private void CompareXml(pS actual, pS expected, bool caseSensitive)
        {
            // The test is true in two cases: when the comparison is case-insensitive and the
            // lowercased values differ, or when it is case-sensitive and the exact values differ.
            if (!(caseSensitive || expected.H().ToLower().Equals(actual.H().ToLower())) || caseSensitive && !expected.H().Equals(actual.H()))
            {
                throw new BXi("Element names do not match. Expected " + expected.H() + " but found " + actual.H());
            }
            if (!(caseSensitive || expected.b().ToLower().Equals(actual.b().ToLower())) || caseSensitive && !expected.b().Equals(actual.b()))
            {
                throw new BXi("Prefixes do not match. For element " + expected.H() + " expected prefix " + expected.b() + " but found " + actual.b());
            }
            if (expected.O() != actual.O())
            {
                throw new BXi("Children count does not match for element " + expected.H() + ".");
            }
            if (expected.p() != actual.p())
            {
                throw new BXi("Attribute count does not match for element " + expected.H() + ".");
            }
            for (int index = 0; index < expected.p(); index++)
            {
                if ((caseSensitive && !expected.q(index).Equals(actual.q(index))) || (!caseSensitive && !expected.q(index).ToLower().Equals(actual.q(index).ToLower())))
                {
                    throw new BXi("Attributes do not match for element " + expected.H() + ". Expected attribute named " + expected.q(index) + " but instead found " + actual.q(index) + ".");
                }
                if ((caseSensitive && !expected.F(index).Equals(actual.F(index))) || (!caseSensitive && !expected.F(index).ToLower().Equals(actual.F(index).ToLower())))
                {
                    throw new BXi("Attribute prefixes do not match for element " + expected.H() + " attribute " + expected.q(index) + ". Expected prefix " + expected.F(index) + " but instead found " + actual.F(index) + ".");
                }
                // Attribute values are always compared exactly; caseSensitive does not apply to
                // them.
                if (!expected.I(index).Equals(actual.I(index)))
                {
                    throw new BXi("Attribute values do not match for element " + expected.H() + " attribute " + expected.q(index) + ". Expected value " + expected.I(index) + " but instead found " + actual.I(index) + ".");
                }
            }
            // An expected value of "*" matches any actual value. Otherwise the values must be
            // equal, regardless of caseSensitive.
            if (expected.N() != "*" && !expected.N().Equals(actual.N()))
            {
                throw new BXi("Element values do not match. Expected element " + expected.H() + " to have value " + expected.N() + ", but instead found " + actual.N() + ".");
            }
            // The current position is saved so that both cursors can go back to the parent after
            // each child. Otherwise the next sibling path "/[i+1]" would be resolved under the
            // previous child. Child indices are 1-based: under "/[1]" the children are "/[1]/[1]",
            // "/[1]/[2]" and so on.
            for (int index = 0; index < expected.O(); index++)
            {
                string path = expected.m();
                expected.Au(path + "/[" + (index + 1) + "]");
                actual.Au(path + "/[" + (index + 1) + "]");
                CompareXml(actual, expected, caseSensitive);
                expected.Au(path);
                actual.Au(path);
            }
        }

        /// <summary>
        /// The JSON form of CompareXml checks name, child count and value, then recurses into each
        /// child the same way. Only the name honours caseSensitive, and values have no "*"
        /// wildcard.
        /// </summary>
        private void CompareJson(pC actual, pC expected, bool caseSensitive)
        {
            if (!(caseSensitive || expected.j().ToLower().Equals(actual.j().ToLower())) || caseSensitive && !expected.j().Equals(actual.j()))
            {
                throw new BXi("Element names do not match. Expected " + expected.j() + " but found " + actual.j());
            }
            if (expected.b() != actual.b())
            {
                throw new BXi("Children count does not match for element " + expected.j() + ".");
            }
            if (!expected.x().Equals(actual.x()))
            {
                throw new BXi("Element values do not match. Expected element " + expected.j() + " to have value " + expected.x() + ", but instead found " + actual.x() + ".");
            }
            for (int index = 0; index < expected.b(); index++)
            {
                string path = expected.N();
                expected.q(path + "/[" + (index + 1) + "]");
                actual.q(path + "/[" + (index + 1) + "]");
                CompareJson(actual, expected, caseSensitive);
                expected.q(path);
                actual.q(path);
            }
        }

        /// <summary>
        /// Entry point for one exchange. The scripted mode runs instead of any network request when
        /// the BXm.mt check on w.fr("") fails.
        /// </summary>
        protected internal override void CY()
        {
            if (!BXm.mt(w.fr("")))
            {
                t();
            }
            else
            {
                // The client is built around this instance and disposed in the finally block of
                // the request try.
                pu http = new pu(this);
                http.Kh("OutBufferSize=0x10100");
                http.Kh("InBufferSize=0x10100");
                http.Kh("SynchronizeEvents=false");
                http.Kh("SSLIncludeCertChain=True");
                // UsePlatformHTTP is read from w.fr and defaults to false when it is absent.
                bool usePlatformHttp = BXm.nL(w.fr("UsePlatformHTTP"), false);
                if (usePlatformHttp)
                {
                    http.Kh("UsePlatformHTTPClient=true");
                }
                if (cnc)
                {
                    http.Kh("UseManagedSecurityAPI=true");
                }
                http.l(true);
                http.Kh("UserAgent=" + j());
                if (!BXm.mt(Nw))
                {
                    http.Kh("RecordToFile=\"" + Nw + "\"");
                }
                if (!BXm.mt(Nf))
                {
                    http.Kh("Authorization=\"" + Nf + "\"");
                }
                // Each entry of C is passed on as a settings string unchanged, after the fixed
                // settings, so an entry can override them.
                if (C != null && C.Length > 0)
                {
                    for (int index = 0; index < this.C.Length; index++)
                    {
                        http.Kh((this.C)[index]);
                    }
                }
                // r, Q and m are reset before sending so a previous exchange's text, cookies or
                // headers cannot carry over. JY clears m and Q again when cmw is set.
                r = null;
                Q = new BvS();
                m = new BvS();
                http.Kq(cmp);
                // Names map to numbers: basic 0, digest 1, none 3, ntlm 4, negotiate 5. Any other
                // value leaves the client's scheme as it is.
                if (!BXm.mt(s))
                {
                    if (BAB.l(s, "basic"))
                    {
                        http.A(0);
                    }
                    else if (BAB.l(s, "digest"))
                    {
                        http.A(1);
                    }
                    else if (BAB.l(s, "none"))
                    {
                        http.A(3);
                    }
                    else if (BAB.l(s, "ntlm"))
                    {
                        http.A(4);
                    }
                    else if (BAB.l(s, "negotiate"))
                    {
                        http.A(5);
                    }
                }
                if (!BXm.mt(cmq))
                {
                    http.Kh("KerberosSPN=\"" + cmq + "\"");
                }
                // A post with z set to querystring is rewritten here into a get on the URL with a
                // query string. The method switch below therefore sends it as GET and skips the
                // post branch.
                if (BAB.l(this.B, "post"))
                {
                    if (!BXm.mt(z) && BAB.l(z, "querystring"))
                    {
                        this.B = "get";
                        http.Kq(cmp + "?" + I(base.o));
                    }
                }
                http.Kh("HTTPVersion=" + H);
                // Any failure while opening Np is rethrown as a BXi that carries only the original
                // message.
                if (Np != null)
                {
                    Stream stream = null;
                    try
                    {
                        stream = BXm.y(w, Np);
                    }
                    catch (Exception ex)
                    {
                        throw new BXi(ex.Message);
                    }
                    http.KT(stream);
                }
                if (cmw)
                {
                    http.Z(1);
                }
                else
                {
                    http.Z(0);
                }
                // Each cmt entry goes to http.H as one name and value pair.
                if (cmt != null && cmt.V() > 0)
                {
                    Bvo keys = cmt.R();
                    while (keys.fP())
                    {
                        string key = (string)keys.fT();
                        http.H(key, (string)cmt.w(key));
                    }
                }
                // The extra headers are joined as "Name: value" lines separated by CRLF. An empty
                // value is written as two double-quote characters, for example "A: 1" followed by
                // "B: \"\"".
                if (base.y != null && base.y.V() > 0)
                {
                    BAu otherHeaders = new BAu();
                    Bvo headerNames = base.y.R();
                    while (headerNames.fP())
                    {
                        string headerName = (string)headerNames.fT();
                        string headerValue = (string)base.y.w(headerName);
                        otherHeaders.XB(headerName);
                        otherHeaders.XB(": ");
                        if (BXm.mt(headerValue))
                        {
                            otherHeaders.XB("\"\"");
                        }
                        else
                        {
                            otherHeaders.XB(headerValue);
                        }
                        otherHeaders.XB("\r\n");
                    }
                    http.Kf(otherHeaders.ToString().Substring(0, otherHeaders.F() - 2));
                }
                if (!BXm.mt(base.j))
                {
                    http.KK(base.j);
                }
                http.KR(cmu);
                if (!BXm.mt(NK))
                {
                    http.KU(NK);
                }
                if (!BXm.mt(N))
                {
                    http.Kg(N);
                }
                if (!BXm.mt(base.K))
                {
                    http.Kl(base.K);
                }
                // When f is "true", the proxy block below is skipped entirely, even if c is set.
                if (f.Equals("true"))
                {
                    http.Kh("RaiseProxyReadErrors=false");
                    http.KP(true);
                }
                // Proxy scheme names map to numbers: basic 0, digest 1, proprietary 2, none 3,
                // ntlm 4, negotiate 5. Unmatched names change nothing, and the same rule applies
                // to the SSL mode mapping further down.
                if (!BXm.mt(c) && !f.Equals("true"))
                {
                    http.K(c, base.P);
                    string proxyAuthScheme = this.Xu();
                    if (!BXm.mt(proxyAuthScheme))
                    {
                        if (BAB.l(proxyAuthScheme, "basic"))
                        {
                            http.KA(0);
                        }
                        else if (BAB.l(proxyAuthScheme, "digest"))
                        {
                            http.KA(1);
                        }
                        else if (BAB.l(proxyAuthScheme, "proprietary"))
                        {
                            http.KA(2);
                        }
                        else if (BAB.l(proxyAuthScheme, "none"))
                        {
                            http.KA(3);
                        }
                        else if (BAB.l(proxyAuthScheme, "ntlm"))
                        {
                            http.KA(4);
                        }
                        else if (BAB.l(proxyAuthScheme, "negotiate"))
                        {
                            http.KA(5);
                        }
                    }
                    if (!BXm.mt(cmr))
                    {
                        http.Ks(cmr);
                    }
                    if (!BXm.mt(V))
                    {
                        http.KY(V);
                    }
                    string proxyAuthorization = this.Xz();
                    if (!BXm.mt(proxyAuthorization))
                    {
                        http.Kh("ProxyAuthorization=" + proxyAuthorization);
                    }
                    string proxySsl = CW();
                    if (BAB.l(proxySsl, "auto"))
                    {
                        http.Km(0);
                    }
                    else if (BAB.l(proxySsl, "always"))
                    {
                        http.Km(1);
                    }
                    else if (BAB.l(proxySsl, "never"))
                    {
                        http.Km(2);
                    }
                    else if (BAB.l(proxySsl, "tunnel"))
                    {
                        http.Km(3);
                    }
                }
                // The firewall settings are applied only when CJ() returns a value. The type maps
                // none to 0, tunnel to 1, socks4 to 2 and socks5 to 3.
                string firewallHost = CJ();
                if (!BXm.mt(firewallHost))
                {
                    http.G();
                    http.q(CJ());
                    http.w(CM());
                    string firewallUser = Cs();
                    if (!BXm.mt(firewallUser))
                    {
                        http.c(firewallUser);
                        http.x(Cd());
                    }
                    string firewallType = this.Co();
                    if (BAB.l(firewallType, "none"))
                    {
                        http.R(0);
                    }
                    else if (BAB.l(firewallType, "tunnel"))
                    {
                        http.R(1);
                    }
                    else if (BAB.l(firewallType, "socks4"))
                    {
                        http.R(2);
                    }
                    else if (BAB.l(firewallType, "socks5"))
                    {
                        http.R(3);
                    }
                }
                // Built from a with NN. patch and put send it as it is, while a plain post
                // replaces it only when it is empty.
                byte[] body = BXm.ne(a, NN);
                if (BAB.l(this.B, "patch"))
                {
                    http.KI("PATCH");
                    http.U(base.i);
                    http.KJ(body);
                }
                else if (BAB.l(this.B, "put"))
                {
                    http.KI("PUT");
                    http.U(base.i);
                    http.KJ(body);
                }
                else if (BAB.l(this.B, "post"))
                {
                    http.U(base.i);
                    if (BAB.l(z, "querystring"))
                    {
                        http.Kq(cmp + "?" + I(base.o));
                        http.KI("GET");
                    }
                    else if (BAB.l(z, "multipartformdata"))
                    {
                        // Layout: LF, the boundary bytes, LF, then the fields, each ending in the
                        // boundary and LF. The closing step overwrites the final LF with '-' and
                        // adds "-" and LF, so the body ends with the boundary followed by "--" and
                        // LF. With no fields, the LF after the first boundary is the byte that is
                        // overwritten.
                        if (BXm.mt(cmx))
                        {
                            CreateBoundary();
                        }
                        http.KI("POST");
                        // The boundary in the header is cmx in quotes, without the leading "--"
                        // that cmy carries.
                        http.U("multipart/form-data; boundary=\"" + cmx + "\"");
                        body = new byte[1];
                        body[0] = 10;
                        int offset = body.Length;
                        body = q(body, body.Length + cmy.Length + 1);
                        U(cmy, body, offset);
                        body[body.Length - 1] = 10;
                        byte[] formFields = BXm.ne(BuildFormFields(base.o), NN);
                        offset = body.Length;
                        body = q(body, body.Length + formFields.Length);
                        U(formFields, body, offset);
                        int last = body.Length;
                        body = q(body, last + 2);
                        body[last - 1] = 45;
                        body[last] = 45;
                        body[last + 1] = 10;
                        http.KJ(body);
                    }
                    else
                    {
                        http.KI("POST");
                        // An empty body falls back to I(base.o) encoded with NN.
                        if (body == null || body.Length == 0)
                        {
                            body = BXm.ne(I(base.o), NN);
                        }
                        string contentType = http.y();
                        // The content type is also replaced when it begins with the multipart
                        // prefix that CreateBoundary produces.
                        if (BXm.mt(contentType)
                            || contentType.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService."))
                        {
                            http.U("application/x-www-form-urlencoded");
                        }
                        http.KJ(body);
                    }
                }
                else if (BAB.l(this.B, "get"))
                {
                    http.KI("GET");
                }
                else if (BAB.l(this.B, "delete"))
                {
                    http.KI("DELETE");
                }
                else if (BAB.l(this.B, "upload"))
                {
                    // Layout: the boundary bytes and LF, the form fields when b is non-empty, then
                    // any file parts collected in D by dX. As in the post case, the last existing
                    // byte is overwritten with '-' before "-" and LF are appended, which closes
                    // the final boundary.
                    if (BXm.mt(cmx))
                    {
                        CreateBoundary();
                    }
                    http.KI("POST");
                    http.U("multipart/form-data; boundary=\"" + cmx + "\"");
                    byte[] uploadBody = new byte[0];
                    uploadBody = q(uploadBody, cmy.Length + 1);
                    U(cmy, uploadBody, 0);
                    uploadBody[cmy.Length] = 10;
                    if (b != null && b.Length > 0)
                    {
                        int offset = uploadBody.Length;
                        byte[] formFields = BXm.ne(BuildFormFields(base.o), NN);
                        uploadBody = q(uploadBody, uploadBody.Length + formFields.Length);
                        U(formFields, uploadBody, offset);
                    }
                    if (this.D != null && this.D.Length > 0)
                    {
                        int offset = uploadBody.Length;
                        uploadBody = q(uploadBody, uploadBody.Length + this.D.Length);
                        U(this.D, uploadBody, offset);
                    }
                    int last = uploadBody.Length;
                    uploadBody = q(uploadBody, last + 2);
                    uploadBody[last - 1] = 45;
                    uploadBody[last] = 45;
                    uploadBody[last + 1] = 10;
                    http.KJ(uploadBody);
                }
                try
                {
                    http.KB(0L);
                    // When Ng is set, a one-line entry at level 2 records the method in upper case
                    // and http.x().
                    if (!BXm.mt(Ng))
                    {
                        BCC requestLog = BCC.p(Ng);
                        int requestLevel = 2;
                        string requestFormat = "[Request] {0} {1}";
                        string[] requestArgs = new string[2];
                        requestArgs[0] = this.B.ToUpper();
                        requestArgs[1] = http.x();
                        requestLog.A(requestLevel, requestFormat, requestArgs);
                    }
                    // Only get, head and put have their own calls. Post, patch, delete and upload
                    // all go through Kw with the method chosen above.
                    if (BAB.l(this.B, "get"))
                    {
                        http.Kn(http.x());
                    }
                    else if (BAB.l(this.B, "head"))
                    {
                        http.Kx(http.x());
                    }
                    else if (BAB.l(this.B, "put"))
                    {
                        http.Kc(http.x());
                    }
                    else
                    {
                        http.Kw(http.x());
                    }
                    cmv = http.w();
                    // The raw headers are split on CRLF. Lines without ": " are skipped, and
                    // Set-Cookie lines are kept out of m.
                    string[] headerLines = BXm.nK(http.N(), "\r\n");
                    for (int index = 0; index < headerLines.Length; index++)
                    {
                        string headerName = headerLines[index];
                        if (headerName.IndexOf(": ") > -1)
                        {
                            string headerValue = BAB.F(headerName, headerName.IndexOf(": ") + 2);
                            headerName = BAB.c(headerName, 0, headerName.IndexOf(": "));
                            if (!BAB.l(headerName, "Set-Cookie"))
                            {
                                m.S(headerName.ToLower(), headerValue);
                            }
                        }
                    }
                    // The charset comes from the stored content-type. If decoding with it throws,
                    // or no charset is given, NN is used, so an unknown charset name never fails
                    // the request.
                    string charset = I(Xf());
                    if (!BXm.mt(charset))
                    {
                        try
                        {
                            r = BXm.ni(cmv, charset);
                        }
                        catch (Exception)
                        {
                            r = BXm.ni(cmv, NN);
                        }
                    }
                    else
                    {
                        r = BXm.ni(cmv, NN);
                    }
                }
                catch (Exception ex)
                {
                    // Whatever the client holds is kept in r before the error is rethrown as a
                    // BXi.
                    r = BXm.ni(http.w(), NN);
                    throw new BXi(ex);
                }
                finally
                {
                    // Runs whether the request succeeded or failed. When Ng is set, it logs the
                    // status line at level 2 and full request and response entries at level 3.
                    // Body bytes are included only when cmz is set or cnb is greater than 3.
                    if (!BXm.mt(Ng))
                    {
                        BCC responseLog = BCC.p(Ng);
                        int responseLevel = 2;
                        string responseFormat = "[Response] {0}";
                        string[] responseArgs = new string[1];
                        responseArgs[0] = http.O();
                        responseLog.A(responseLevel, responseFormat, responseArgs);
                        BAu log = new BAu();
                        if (!BXm.mt(Nc))
                        {
                            log.XB("\t[Connection: ").XB(Nc).XB("]\t");
                        }
                        log.XB("[Request]\r\n[HTTP Headers]\r\n");
                        log.XB("HTTP Auth Scheme: ").XB(http.A());
                        log.XB("\r\nUser: ").XB(http.F());
                        log.XB("\r\nPassword: ").XB(BXm.e(http.I(), ".", "*")).XB("\r\n");
                        // Auth scheme 4 is the ntlm value from the mapping above. The note is
                        // added when no user or password was set on the client.
                        if (http.A() == 4 && BXm.mt(http.F()) && BXm.mt(http.I()))
                        {
                            log.XB("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
                            if (statusCode == 401)
                            {
                                log.XB("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
                            }
                        }
                        // Authorization values are masked before the sent headers reach the log.
                        log.XB(MaskAuthorizationHeaders(http.Kh("SentHeaders")));
                        if (cmz || cnb > 3)
                        {
                            byte[] data = http.U();
                            if (data != null)
                            {
                                log.XB(BXm.yE(data));
                            }
                        }
                        log.XB("\r\n");
                        BCC.p(Ng).N(3, log.ToString());
                        log.V(0);
                        if (!BXm.mt(Nc))
                        {
                            log.XB("\t[Connection: " + Nc + "]\t");
                        }
                        log.XB("[Response]\r\n[HTTP Headers]\r\n").XB(http.O()).XB("\r\n").XB(http.N());
                        if (cmz || cnb > 3)
                        {
                            byte[] data = http.w();
                            if (data != null)
                            {
                                log.XB(BXm.yE(data));
                            }
                        }
                        BCC.p(Ng).N(3, log.ToString());
                    }
                    http.Dispose();
                }
            }
        }

        /// <summary>
        /// Replaces everything after "Authorization:" or "Proxy-Authorization:" at the start of any
        /// line with " ********", ignoring case. For example, "authorization: Basic abc" becomes
        /// "authorization: ********". A null or empty input is returned unchanged.
        /// </summary>
        private static string MaskAuthorizationHeaders(string headers)
        {
            if (string.IsNullOrEmpty(headers))
            {
                return headers;
            }
            return Regex.Replace(headers, @"^((?:Proxy-)?Authorization:)[^\r\n]*", "$1 ********", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Returns the charset parameter of a content-type value, or "" when there is none. The
        /// first ';' part that starts with "charset" in any case and splits into exactly two pieces
        /// on '=' wins. Example: "text/xml; Charset = UTF-8" gives "UTF-8". Quotes around the value
        /// are kept.
        /// </summary>
        public string I(string contentType)
        {
            string charset = "";
            if (contentType != null && contentType != "")
            {
                string[] parts = BAB.S(contentType, ";");
                for (int index = 0; index < parts.Length; index++)
                {
                    string part = (parts[index]).Trim();
                    if (part.ToLower().StartsWith("charset"))
                    {
                        string[] pair = BAB.S(part, "=");
                        if (pair.Length == 2)
                        {
                            charset = (pair[1]).Trim();
                            break;
                        }
                    }
                }
            }
            return charset;
        }

        /// <summary>
        /// Builds "HTTP/version code description", for example "HTTP/1.1 200 OK". The initial 999
        /// is always overwritten by statusCode before it is used.
        /// </summary>
        public override string Xs()
        {
            int code = 999;
            BAu statusLine = new BAu();
            statusLine.XB("HTTP/");
            statusLine.XB(httpVersion);
            statusLine.XB(" ");
            code = statusCode;
            statusLine.XB(code);
            statusLine.XB(" ");
            statusLine.XB(statusDescription);
            return statusLine.ToString();
        }

        /// <summary>
        /// Builds the same status line as Xs.
        /// </summary>
        public override string Xo()
        {
            int code = 999;
            BAu statusLine = new BAu();
            statusLine.XB("HTTP/");
            statusLine.XB(httpVersion);
            statusLine.XB(" ");
            code = statusCode;
            statusLine.XB(code);
            statusLine.XB(" ");
            statusLine.XB(statusDescription);
            return statusLine.ToString();
        }

        public override int Xd()
        {
            int code = statusCode;
            return code;
        }

        /// <summary>
        /// Returns null when m holds no content-type entry or the entry is not a string.
        /// </summary>
        public override string Xf()
        {
            object contentType = m.w("content-type");
            return contentType is string ? (string)contentType : null;
        }

        public override string XX()
        {
            string text = r;
            return text;
        }

        public override byte[] XC()
        {
            byte[] data = cmv;
            return data;
        }

        /// <summary>
        /// The stream is built from r re-encoded with NN, not from the raw bytes in cmv.
        /// </summary>
        public override Stream XL()
        {
            return r != null ? new MemoryStream(BXm.ne(r, NN)) : null;
        }

        /// <summary>
        /// Each field is written as its Content-Disposition line, a blank line, the value passed
        /// through BXm.mE, LF, the boundary decoded back to text with NN, and LF. Lines end in LF
        /// only. An empty field set returns "".
        /// </summary>
        private string BuildFormFields(BvS fields)
        {
            BAu builder = new BAu();
            Bvo names = fields.R();
            while (names.fP())
            {
                string name = (string)names.fT();
                string disposition = "Content-Disposition: form-data; name=\"" + name + "\"\n\n";
                if (BXm.mt(cmx))
                {
                    CreateBoundary();
                }
                builder.XB(disposition);
                builder.XB(BXm.mE((string)(fields.w(name))));
                builder.XB('\n');
                builder.XB(BXm.ni(cmy, NN));
                builder.XB('\n');
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Appends one file part to D: header, file bytes, LF, boundary, LF. D must already be
        /// non-null. If reading the file throws, D is cut back to its earlier length so the
        /// half-written header is removed, and the error is rethrown.
        /// </summary>
        public override void dX(string name, string fileName)
        {
            string disposition = "Content-Disposition: form-data; name=\"" + name + "\"; filename=\"" + fileName + "\"\nContent-Type: application/octet-stream\n\n";
            int offset = this.D.Length;
            if (BXm.mt(cmx))
            {
                CreateBoundary();
            }
            byte[] header = BXm.ne(disposition, NN);
            this.D = q(this.D, this.D.Length + header.Length);
            U(header, this.D, offset);
            byte[] fileContent = new byte[0];
            try
            {
                fileContent = BXm.q(w, fileName);
            }
            catch (Exception ex)
            {
                this.D = q(this.D, offset);
                throw new BXi(ex);
            }
            offset = this.D.Length;
            this.D = q(this.D, this.D.Length + fileContent.Length);
            U(fileContent, this.D, offset);
            offset = this.D.Length;
            // The part grows by the boundary length plus 2: LF at offset, the boundary from
            // offset+1, and LF at offset plus the boundary length plus 1.
            this.D = q(this.D, this.D.Length + cmy.Length + 2);
            this.D[offset] = 10;
            U(cmy, this.D, offset + 1);
            this.D[cmy.Length + offset + 1] = 10;
        }

        /// <summary>
        /// Forwards first, then records the status for Xs, Xo and Xd.
        /// </summary>
        public void Jv(int code, string description)
        {
            if (eventTarget != null)
            {
                eventTarget.Jv(code, description);
            }
            statusCode = code;
            statusDescription = description;
        }

        public void i(string name, int code, string description)
        {
            if (eventTarget != null)
            {
                eventTarget.i(name, code, description);
            }
        }

        public void Jk(int code, string description)
        {
            if (eventTarget != null)
            {
                eventTarget.Jk(code, description);
            }
        }

        public void dP(int value)
        {
            if (eventTarget != null)
            {
                eventTarget.dP(value);
            }
        }

        /// <summary>
        /// The status is recorded only when BXm.D() is false.
        /// </summary>
        public void JE(int code, string description)
        {
            if (eventTarget != null)
            {
                eventTarget.JE(code, description);
            }
            if (!BXm.D())
            {
                statusCode = code;
                statusDescription = description;
            }
        }

        public void Jn(string name, string value)
        {
            if (eventTarget != null)
            {
                eventTarget.Jn(name, value);
            }
        }

        /// <summary>
        /// When cmw is set, accept[0] is forced to true after eventTarget has had its say,
        /// overriding its choice. Headers and cookies gathered so far are cleared as well.
        /// </summary>
        public void JY(string location, bool[] accept)
        {
            if (eventTarget != null)
            {
                eventTarget.JY(location, accept);
            }
            if (cmw)
            {
                accept[0] = true;
                m.Clear();
                Q.Clear();
            }
        }

        /// <summary>
        /// Builds "value; expires=..; domain=..; path=..; secure", leaving out empty parts.
        /// Example: value "1", path "/", secure gives "1; path=/; secure". A first cookie under a
        /// name is stored as a string. A second one turns the entry into a BvD holding both, and
        /// later ones are added to that list.
        /// </summary>
        public void o(string name, string value, string expires, string domain, string path, bool secure)
        {
            if (eventTarget != null)
            {
                eventTarget.o(name, value, expires, domain, path, secure);
            }
            string cookie = value;
            if (!BXm.mt(expires))
            {
                cookie = cookie + "; expires=" + expires;
            }
            if (!BXm.mt(domain))
            {
                cookie = cookie + "; domain=" + domain;
            }
            if (!BXm.mt(path))
            {
                cookie = cookie + "; path=" + path;
            }
            if (secure)
            {
                cookie += "; secure";
            }
            if (Q.ContainsKey(name))
            {
                if (Q.w(name) is BvD)
                {
                    ((BvD)Q.w(name)).Add(cookie);
                }
                else
                {
                    BvD cookies = new BvD();
                    cookies.Add((string)Q.w(name));
                    cookies.Add(cookie);
                    Q.N(name);
                    Q.S(name, cookies);
                }
            }
            else
            {
                Q.S(name, cookie);
            }
        }

        /// <summary>
        /// Sets all three status fields, so a later Xs reflects the version the server reported.
        /// </summary>
        public void u(string version, int code, string description)
        {
            if (eventTarget != null)
            {
                eventTarget.u(version, code, description);
            }
            httpVersion = version;
            statusCode = code;
            statusDescription = description;
        }

        public void dr(int value)
        {
            if (eventTarget != null)
            {
                eventTarget.dr(value);
            }
        }

        public void k(int direction, long length, int percent, byte[] data)
        {
            if (eventTarget != null)
            {
                eventTarget.k(direction, length, percent, data);
            }
        }

        public void dQ(string message)
        {
            if (eventTarget != null)
            {
                eventTarget.dQ(message);
            }
            receivedMessages.Add(message);
        }

        /// <summary>
        /// x[0] is replaced by the result of BkR.U, or false if that throws. eventTarget then sees
        /// that value and may change it, and because arrays are references the caller gets the
        /// final value. d, l and h are stored afterwards whatever the decision.
        /// </summary>
        public void v(byte[] d,string h,string l,string n,bool[]x){try{x[0]=BkR.U(w,d,x[0]);}catch(Exception){x[0]=false;}if(eventTarget!=null){eventTarget.v(d,h,l,n,x);}serverCertificate=d;Ns=l;Ny=h;}

        /// <summary>
        /// Returns a new array of newLength holding the start of source. It truncates when shorter
        /// and pads with zeros when longer: 3 bytes grown to 5 end in two zeros. Shrinking is used
        /// to roll D back in dX.
        /// </summary>
        public byte[] q(byte[] source, int newLength)
        {
            byte[] result = new byte[newLength];
            int count = newLength < source.Length ? newLength : source.Length;
            for (int index = 0; index < count; index++)
            {
                result[index] = source[index];
            }
            return result;
        }

        /// <summary>
        /// Copies source into target at offset, clipped to the space left, and never throws for a
        /// source that is too long. Example: target length 10, offset 8, source 5 bytes copies 2.
        /// An offset past the end makes count negative, so nothing is copied.
        /// </summary>
        public void U(byte[] source, byte[] target, int offset)
        {
            int count = target.Length - offset;
            count = count < source.Length ? count : source.Length;
            for (int index = 0; index < count; index++)
            {
                target[offset + index] = source[index];
            }
        }

        /// <summary>
        /// Returns cnd, which CY sends as the UserAgent setting.
        /// </summary>
        public string j()
        {
            string userAgent = cnd;
            return userAgent;
        }
    }
}
