/*
 * Replays HTTP exchanges scripted in a text test file in place of a live connection. Each
 * ProcessRequest call loads the file into the static loader and reads the option line at the
 * loader's current line index. It checks the submitted URL, method, headers and body against line
 * ranges named in that option line, then feeds the scripted status, headers and body bytes to a
 * ThrottledResponse. Some options end the run by throwing to act out a disconnect, timeout, reset,
 * incomplete or interrupted exchange. The loader is shared by every instance, so its line index
 * carries from one request to the next, and ClearSharedState resets it after a validation failure.
 */
using System;

namespace DataProvider {
    internal class OfflineTestRunner {
        /// <summary>
        /// Index in the loader's lines of the option line being run, set by ReadOptionLine;
        /// OffsetLine adds it to every relative line number.
        /// </summary>
        private int workingLine;
        /// <summary>
        /// Set by Interrupt and cleared at the start of each ProcessRequest; only the interrupted
        /// option reads it.
        /// </summary>
        private bool interrupted;
        private readonly HttpRequest2 request;
        /// <summary>
        /// Taken from the request once; EnsureStateLoaded compares it with the loader's SourcePath,
        /// and streamresponse= builds file names from it.
        /// </summary>
        private readonly string testFile;
        /// <summary>
        /// The firetimeout option replaces this with "Timeout". Nothing sets it back, so later
        /// requests on the same instance keep the changed text.
        /// </summary>
        private string disconnectMessage = "Disconnect error";

        public OfflineTestRunner(HttpRequest2 request) {
            this.request = request;
            testFile = request.GetRequestData();
        }

        /// <summary>
        /// The loader is static and shared, so it is reset only when it last held a different file;
        /// the same file keeps its current line index.
        /// </summary>
        public void EnsureStateLoaded() {
            if (!testFile.Equals(loader.SourcePath)) {
                loader.Reset();
            }
        }

        /// <summary>
        /// Posts to url and reads host, port and verifier from the JSON reply. The reply's keys are
        /// lowercased, so "LocalHost" in the reply is found as "localhost". Returns "" when a
        /// DetailedException is caught.
        /// </summary>
        public static string RunVerifier(HttpRequest2 verifierRequest, string url, string expectedHost, int expectedPort) {
            string verifier;
            try {
                verifierRequest.SetUrl(url);
                HttpRequest http = new HttpRequest(verifierRequest);
                string response = new RecordingListener().A(http, "POST");
                JsonResponseReader json = new JsonResponseReader();
                json.P(response);
                // If P() reports zero after selecting "/", the reply is treated as an unusable
                // test file.
                json.l("/");
                if (json.P() == 0) {
                    ErrorHandler.GetInstance().Fail("There is a problem with the test file.");
                }
                ConnectionProperties<string, string> values = new ConnectionProperties<string, string>();
                for (int i = 0; i < json.P(); i++) {
                    // Quote characters in each value are passed to ty, so the stored values are
                    // compared with the expected host and port as plain text.
                    values.I(json.v(i).ToLower(), StringUtil.ty(json.E(i), "\"", ""));
                }
                string host = values.j("localhost");
                // The port comes through tk with 0 as its second argument, and it must equal
                // expectedPort exactly.
                int port = StringUtil.tk(values.j("localport"), 0);
                if ("localhost".Equals(expectedHost)) {
                    expectedHost = "127.0.0.1";
                }
                if ("localhost".Equals(host)) {
                    host = "127.0.0.1";
                }
                if (!expectedHost.Equals(host)) {
                    ErrorHandler.GetInstance().Fail("A different localhost was expected");
                }
                if (expectedPort != port) {
                    ErrorHandler.GetInstance().Fail("A different port was expected");
                }
                verifier = values.j("verifier");
            } catch (DetailedException ex) {
                // A failed verifier check also resets the shared loader index, so the next run
                // does not continue from a half-run position.
                ClearSharedState();
                if (VerboseOutput) {
                    Console.Out.WriteLine("Verifier request failed validation: " + StringUtil.xB(ex));
                }
                ErrorHandler.GetInstance().Fail("Verifier request failed validation: " + StringUtil.xB(ex) + ". Stack Trace: " + StringUtil.xH(ex));
                verifier = "";
            }
            return verifier;
        }

        /// <summary>
        /// Static because the loader is static; clearing it affects every OfflineTestRunner in the
        /// process.
        /// </summary>
        public static void ClearSharedState() {
            loader.ResetIndex();
        }

        public void Interrupt() {
            interrupted = true;
        }

        /// <summary>
        /// Runs one scripted exchange. The checks run first (URL, method, request headers, request
        /// lines). Scripted failures come next, then status, response headers and the two body
        /// sends. The incomplete and interrupted checks run last. Each step depends only on the
        /// options parsed from the current option line.
        /// </summary>
        public void ProcessRequest(ThrottledResponse response, string method, object postData) {
            if (VerboseOutput) {
                Console.Out.WriteLine(method.ToUpper() + " " + request.GetUrl());
                if (postData is byte[]) {
                    string text = StringUtil.IB((byte[])postData);
                    Console.Out.WriteLine("  " + text);
                } else if (postData is string) {
                    string text = (string)postData;
                    text = text.Replace("\n", "\n  ");
                    Console.Out.WriteLine("  " + text);
                }
                Console.Out.WriteLine();
            }
            // Cleared before any response data is sent, so only an Interrupt call made during this
            // request can satisfy the interrupted option.
            interrupted = false;
            string charset = request.GetCharset();
            // Loading happens before the option line is read, because ReadOptionLine uses the
            // loader's LineIndex and Lines.
            loader.Load(testFile, request);
            ValidationOptions options = new ValidationOptions();
            // Tags holds the whole file's lines; every range option is a 1-based position into
            // this array after OffsetLine.
            options.Tags = loader.Lines;
            try {
                // With an empty LineSeparator no option line is read and all options keep their
                // defaults, so none of the optional checks or scripted behaviours run.
                if (loader.LineSeparator.Length > 0) {
                    string[] entries = ReadOptionLine();
                    ParseOptions(options, entries);
                }
                string requestBody = "";
                string responseBody = "";
                FileBody responseFile = null;
                // Suffix holds the validateurl= value; the URL check runs unless StringUtil.vO
                // rejects that value.
                if (!StringUtil.vO(options.Suffix)) {
                    ValidateUrl(options);
                }
                string expectedMethod = options.GetDescription();
                if (!StringUtil.vO(expectedMethod) && !StringSlicer.I(expectedMethod, method)) {
                    // The reported "Lines" are StatusIndex and RequestIndex, the start lines of
                    // the requestlines= and responselines= ranges.
                    ErrorHandler.GetInstance().Fail("The submitted method does not match the expected method. Submitted " + method + ". Expected " + expectedMethod + ".\r\nLines: " + options.StatusIndex + "-" + options.RequestIndex);
                }
                if (options.HasPrimaryFilter()) {
                    ValidateRequestHeaders(options, response);
                }
                if (options.HasHeaderFilter()) {
                    // Reading the request lines here only captures the expected text; it is
                    // compared with postData later, before the bytes are sent.
                    requestBody = ReadRequestLines(options);
                }
                if (!StringUtil.vO(options.Prefix)) {
                    // statuscode= adds progress events 0 and 1 around the status and headers, and
                    // the status is written with "1.1" and the code passed to tk with 200.
                    response.OnProgress(0);
                }
                // firedisconnect and firetimeout both send header event 1 with disconnectMessage
                // and then throw. Nothing after this point runs, including the status line and
                // bodies.
                if (options.SkipEmpty || options.Strict) {
                    response.SendHeader(1, disconnectMessage);
                    throw new ParseException(disconnectMessage);
                }
                if (options.KeepTrailing) {
                    // ressetconnection throws before any status or headers are written.
                    throw new ParseException("Cannot conclude ssl handshake. Cause: Connection reset.");
                }
                if (!StringUtil.vO(options.Prefix)) {
                    response.WriteEncoded("1.1", StringUtil.tk(options.Prefix, 200), "");
                }
                if (options.HasBodyFilter()) {
                    ApplyResponseHeaders(options, response);
                }
                if (!StringUtil.vO(options.Prefix)) {
                    response.OnProgress(1);
                }
                // responselines= takes precedence; streamresponse= is used only when no response
                // line range applies. A file that cannot be opened is reported through Fail and
                // leaves responseFile null, so the line-based path sends responseBody instead.
                if (options.HasRequestFilter()) {
                    responseBody = ReadResponseLines(options);
                } else if (!StringUtil.vO(options.Label)) {
                    try {
                        responseFile = new FileBody(options.Label);
                    } catch (Exception ex) {
                        ErrorHandler.GetInstance().Fail("Could not access " + options.Label + ": " + StringUtil.xB(ex) + ". Stack Trace: " + StringUtil.xH(ex));
                    }
                }
                try {
                    if (!StringUtil.vO(requestBody)) {
                        ValidateRequestData(requestBody, postData, options);
                        // encoderequest chooses StringUtil.Iq for the request bytes; otherwise rk
                        // is given the request charset.
                        byte[] requestBytes = options.StrictOrder ? StringUtil.Iq(requestBody) : StringUtil.rk(requestBody, charset);
                        // The expected request body is sent on channel 0 with no target stream, so
                        // it reaches the response through OnData.
                        SendBytes(response, requestBytes, null, 0, request.GetTransferDataLimit());
                    }
                    if (responseFile == null) {
                        byte[] responseBytes = options.RequireAll ? StringUtil.Iq(responseBody) : StringUtil.rk(responseBody, charset);
                        // The response body goes on channel 1 and, when GetRequestBody returns a
                        // stream, is written into that stream instead of through OnData.
                        SendBytes(response, responseBytes, request.GetRequestBody(), 1, request.GetTransferDataLimit());
                    } else {
                        SendStream(response, responseFile, request.GetRequestBody(), 1, request.GetTransferDataLimit());
                    }
                } catch (Exception ex) {
                    ErrorHandler.GetInstance().Fail(StringUtil.xB(ex) + ". Stack Trace: " + StringUtil.xH(ex));
                }
                if (options.Compact) {
                    // incompleteresponse throws only after all body bytes have been delivered.
                    throw new ParseErrorDetails("Http response data is incomplete.");
                }
                if (options.TrimValues) {
                    // With the interrupted option, Interrupt must have been called while the data
                    // was sent. Then the run ends with a ParseException; otherwise Fail is called.
                    if (!interrupted) {
                        ErrorHandler.GetInstance().Fail("Expected the connection to be interrupted, but interrupt() was not called");
                    } else {
                        throw new ParseException("Interrupted.");
                    }
                }
            } catch (ParseErrorDetails) {
                throw;
            } catch (DetailedException ex) {
                // Any other DetailedException resets the shared line index before it propagates,
                // so the next request starts from the loader's reset position.
                ClearSharedState();
                if (VerboseOutput) {
                    Console.Out.WriteLine("Request failed validation: " + StringUtil.xB(ex));
                }
                throw;
            }
        }

        /// <summary>
        /// Takes the line at the loader's current index as the option line and records it in
        /// workingLine. Entries are separated by "|", and "%7C", the percent-encoded pipe, is
        /// handled per entry so a literal pipe can appear in a value.
        /// </summary>
        private string[] ReadOptionLine() {
            workingLine = loader.LineIndex;
            string[] lines = loader.Lines;
            if (workingLine >= lines.Length) {
                ErrorHandler.GetInstance().Fail("The working line: " + workingLine + " is greater than file lines.");
            }
            string[] entries = StringUtil.UX(lines[workingLine], "|");
            for (int i = 0; i < entries.Length; i++) {
                entries[i] = StringUtil.ty(entries[i], "%7C", "|");
                entries[i] = StringUtil.ty(entries[i], " =", "=");
            }
            // The shared index falls back to 0 unless a nextdata= entry moves it. Example: option
            // line at 4 with nextdata=6 sets LineIndex to 10 for the next request. 9 is the length
            // of "nextdata=". Only the first such entry counts.
            loader.LineIndex = 0;
            foreach (string entry in entries) {
                if (StringUtil.tU(entry, "nextdata=", true)) {
                    loader.LineIndex = workingLine + StringUtil.Sw(StringSlicer.j(entry, 9));
                    break;
                }
            }
            return entries;
        }

        /// <summary>
        /// Turns a line number relative to the option line into a 1-based absolute position.
        /// Example: workingLine 4 and value 1 give 1 + 4 + 1 = 6, and Tags[5] is the line right
        /// after the option line. -1 is kept unchanged, and so is any value whose sum would not be
        /// positive.
        /// </summary>
        private int OffsetLine(int line) {
            if (line != -1 && line + workingLine + 1 > 0) {
                line += workingLine + 1;
            }
            return line;
        }

        /// <summary>
        /// Options are read in order, so a later duplicate overwrites an earlier one. Keys are
        /// matched on the lowercased entry, while most values keep their original case. The
        /// skipheaders=, skipurlparameters= and skiprequestelements= lists are lowercased.
        /// </summary>
        private void ParseOptions(ValidationOptions options, string[] entries) {
            foreach (string entry in entries) {
                string option = entry.Trim();
                string lower = option.ToLower();
                if (lower.StartsWith("requestheaders=")) {
                    // 15, 13, 14 and 16 are the lengths of "requestheaders=", "requestlines=",
                    // "responselines=" and "responseheaders=". Each range needs a comma after at
                    // least one character; otherwise the option is ignored.
                    option = StringSlicer.j(option, 15);
                    if (option.IndexOf(",") > 0) {
                        options.LineStart = OffsetLine(StringUtil.Sw(StringSlicer.g(option, 0, option.IndexOf(",")).Trim()));
                        options.LineEnd = OffsetLine(StringUtil.Sw(StringSlicer.j(option, option.IndexOf(",") + 1).Trim()));
                    }
                } else if (lower.StartsWith("requestlines=")) {
                    option = StringSlicer.j(option, 13);
                    if (option.IndexOf(",") > 0) {
                        options.StatusIndex = OffsetLine(StringUtil.Sw(StringSlicer.g(option, 0, option.IndexOf(",")).Trim()));
                        options.HeaderIndex = OffsetLine(StringUtil.Sw(StringSlicer.j(option, option.IndexOf(",") + 1).Trim()));
                    }
                } else if (lower.StartsWith("responselines=")) {
                    // responselines= fills RequestIndex and ResponseIndex, which ReadResponseLines
                    // uses as its range.
                    option = StringSlicer.j(option, 14);
                    if (option.IndexOf(",") > 0) {
                        options.RequestIndex = OffsetLine(StringUtil.Sw(StringSlicer.g(option, 0, option.IndexOf(",")).Trim()));
                        options.ResponseIndex = OffsetLine(StringUtil.Sw(StringSlicer.j(option, option.IndexOf(",") + 1).Trim()));
                    }
                } else if (lower.StartsWith("responseheaders=")) {
                    // responseheaders= fills BodyIndex and UrlIndex, which ApplyResponseHeaders
                    // uses as its range.
                    option = StringSlicer.j(option, 16);
                    if (option.IndexOf(",") > 0) {
                        options.BodyIndex = OffsetLine(StringUtil.Sw(StringSlicer.g(option, 0, option.IndexOf(",")).Trim()));
                        options.UrlIndex = OffsetLine(StringUtil.Sw(StringSlicer.j(option, option.IndexOf(",") + 1).Trim()));
                    }
                } else if (lower.StartsWith("validaterequest=")) {
                    options.DefaultFormat = StringSlicer.j(option, 16).Trim();
                } else if (lower.Equals("caseinsensitive")) {
                    // caseinsensitive clears IncludeHeaders. That flag is passed to CompareXml and
                    // CompareJson as caseSensitive and picks exact text comparison for text
                    // bodies.
                    options.IncludeHeaders = false;
                } else if (lower.Equals("ignoreorder")) {
                    // ignoreorder sets IgnoreCase, which the comparers receive as ignoreOrder.
                    options.IgnoreCase = true;
                } else if (lower.Equals("validaterequestheaders")) {
                    options.ShowDetails = true;
                } else if (lower.Equals("encoderequest")) {
                    options.StrictOrder = true;
                } else if (lower.Equals("encoderesponse")) {
                    options.RequireAll = true;
                } else if (lower.StartsWith("statuscode=")) {
                    options.Prefix = StringSlicer.j(option, 11).Trim();
                } else if (lower.StartsWith("validateurl=")) {
                    options.Suffix = StringSlicer.j(option, 12).Trim();
                } else if (lower.StartsWith("validatehttpmethod=")) {
                    options.SetDescription(StringSlicer.j(option, 19).Trim());
                } else if (lower.Equals("firedisconnect")) {
                    options.SkipEmpty = true;
                } else if (lower.Equals("firetimeout")) {
                    // firetimeout shares the throw path with firedisconnect but changes the
                    // message sent and thrown.
                    options.Strict = true;
                    disconnectMessage = "Timeout";
                } else if (lower.Equals("normalizenewlines")) {
                    options.Verbose = true;
                } else if (lower.Equals("ressetconnection")) {
                    options.KeepTrailing = true;
                } else if (lower.Equals("interrupted")) {
                    options.TrimValues = true;
                } else if (lower.Equals("incompleteresponse")) {
                    options.Compact = true;
                } else if (lower.StartsWith("skipheaders=")) {
                    // skipheaders= is split on commas, while the other two lists below are split
                    // on "+".
                    options.IgnoreHeaders = StringUtil.UX(StringSlicer.j(lower, 12), ",");
                } else if (lower.StartsWith("skipurlparameters=")) {
                    options.IncludeUrls = StringUtil.UX(StringSlicer.j(lower, 18), "+");
                } else if (lower.StartsWith("skiprequestelements=")) {
                    options.ExcludeFields = StringUtil.UX(StringSlicer.j(lower, 20), "+");
                } else if (lower.StartsWith("streamresponse=")) {
                    // The stream file name is built from testFile and the option's value through
                    // StringUtil.d and StringUtil.F.
                    string folder = StringUtil.d(testFile);
                    options.Label = StringUtil.F(folder, StringSlicer.j(option, 15));
                }
            }
        }

        private void ValidateUrl(ValidationOptions options) {
            MatchUrlPattern(options, options.Suffix, request.GetUrl());
        }

        /// <summary>
        /// Static and takes object state so it can be called with null. With null there are no
        /// ignored URL parameters and no line numbers in the message. The UrlMatcher writes its
        /// reason into the builder, and that text is used only on mismatch.
        /// </summary>
        public static void MatchUrlPattern(object state, string expected, string actual) {
            ValidationOptions options = (ValidationOptions)state;
            string lines = options == null ? "" : ".\r\nLines: " + options.StatusIndex + "-" + options.RequestIndex;
            UrlMatcher matcher = new UrlMatcher();
            if (options != null) {
                matcher.SetIgnoredParameters(options.IncludeUrls);
            }
            SqlBuilder message = new SqlBuilder();
            if (!matcher.CompareUrls(expected, actual, message)) {
                ErrorHandler.GetInstance().Fail(message.ToString() + lines);
            }
        }

        /// <summary>
        /// Returns true when tU accepts name against any entry; an empty list never skips.
        /// </summary>
        private static bool IsSkipped(string[] skipped, string name) {
            foreach (string entry in skipped) {
                if (StringUtil.tU(name, entry, true)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts scripted request headers that the request satisfies and fails if too few match.
        /// The range check requires 1 ≤ LineStart ≤ LineEnd + 1 and LineEnd ≤ Tags.Length. Example:
        /// LineStart 6, LineEnd 8 scans Tags[5..7] with expectedCount 8 - 6 = 2.
        /// </summary>
        private void ValidateRequestHeaders(ValidationOptions options, ThrottledResponse response) {
            if (options.LineEnd <= options.LineStart - 1 || options.LineStart - 1 <= -1 || options.LineEnd > options.Tags.Length) {
                ErrorHandler.GetInstance().Fail("There is a problem with the test. Please make sure the RequestHeaders are set properly.");
                return;
            }
            CookieJar requestHeaders = request.BuildRequestHeaders();
            int matched = 0;
            int expectedCount = options.LineEnd - options.LineStart;
            for (int i = options.LineStart - 1; i < options.LineEnd; i++) {
                // expectedCount is checked before each line, so once skipped headers bring it to 0
                // the method returns without the final count check.
                if (expectedCount == 0) {
                    return;
                }
                string line = options.Tags[i];
                // Lines starting with ":" are passed over. A line with no colon is allowed only if
                // it contains "HTTP", for example a request line.
                if (line.StartsWith(":")) {
                    continue;
                }
                if (line.IndexOf(':') < 0) {
                    if (!line.Contains("HTTP")) {
                        ErrorHandler.GetInstance().Fail("The request header (" + line + ") is not valid.");
                    }
                    continue;
                }
                string name = StringSlicer.g(line, 0, line.IndexOf(":"));
                string value = StringSlicer.j(line, line.IndexOf(":") + 1).Trim();
                // Every scripted header is reported to the response before it is compared,
                // including skipped ones.
                response.OnStatusUpdate("HttpOfflineTestRequestHeaders:" + name.ToLower(), value);
                if (StringUtil.tm(options.IgnoreHeaders, name.ToLower())) {
                    expectedCount--;
                } else if (StringUtil.tA(name, "Host") || StringUtil.tA(name, "User-Agent") || StringUtil.tA(name, "Content-Length")) {
                    matched++;
                } else if (StringUtil.tA(name, "Accept-Encoding") && StringUtil.tA(value, "gzip, deflate")) {
                    matched++;
                } else if (StringUtil.tA(name, "Cookie")) {
                    bool found = false;
                    ConnectionStringEnumerator keys = request.GetHeaders().W();
                    while (keys.ie()) {
                        if (StringUtil.tA((string)keys.ib(), name)) {
                            found = true;
                            break;
                        }
                    }
                    // A scripted Cookie header fails only when no request header matches its name
                    // and GetResponseHeaders().F() is 0. It is counted either way.
                    if (!found && request.GetResponseHeaders().F() == 0) {
                        ErrorHandler.GetInstance().Fail("Cookie header is present in the test file but no cookies were found in the request.");
                    }
                    matched++;
                } else if (requestHeaders.ContainsKey(name)) {
                    string actual = (string)requestHeaders.Y(name);
                    // OAuth Authorization values are normalized on both sides so their changing
                    // fields do not cause a mismatch. For other headers, a scripted value that tA
                    // matches against the request's Authorization header is counted and skips the
                    // exact comparison.
                    if (name.Equals("Authorization") && value.Contains("OAuth")) {
                        value = NormalizeOAuthHeader(value);
                        actual = NormalizeOAuthHeader(actual);
                    } else if (StringUtil.tA((string)requestHeaders.Y("Authorization"), value)) {
                        matched++;
                        continue;
                    }
                    if (!actual.Equals(value)) {
                        ErrorHandler.GetInstance().Fail("The request header (" + name + ") value does not match: \r\nExpected: " + value + "\r\nActual: " + actual);
                    } else {
                        matched++;
                    }
                }
            }
            // Headers that the request lacks are neither failed nor counted, so they show up only
            // here as a shortfall.
            if (matched < expectedCount) {
                ErrorHandler.GetInstance().Fail("There is a problem with the test. Please make sure all the RequestHeaders are set properly.");
            }
        }

        /// <summary>
        /// Joins Tags[StatusIndex-1 .. HeaderIndex-1] into the expected request body. Each line
        /// gets CRLF appended unless the test file is byte data. Example: StatusIndex 10,
        /// HeaderIndex 11 gives Tags[9] + CRLF + Tags[10] + CRLF. A bad range is reported through
        /// Fail and yields "".
        /// </summary>
        private string ReadRequestLines(ValidationOptions options) {
            SqlBuilder body = new SqlBuilder();
            if (options.HeaderIndex <= options.StatusIndex - 1 || options.StatusIndex - 1 <= -1 || options.HeaderIndex > options.Tags.Length) {
                ErrorHandler.GetInstance().Fail("There is a problem with the test. Please make sure the RequestLines are set properly.");
            } else {
                for (int i = options.StatusIndex - 1; i < options.HeaderIndex; i++) {
                    body.NM(options.Tags[i]);
                    if (!request.GetTestFileIsByteData()) {
                        body.NM("\r\n");
                    }
                }
            }
            return body.ToString();
        }

        /// <summary>
        /// Reports each scripted response header and turns Set-Cookie lines into WriteHeader calls.
        /// The range rules match ValidateRequestHeaders.
        /// </summary>
        private void ApplyResponseHeaders(ValidationOptions options, ThrottledResponse response) {
            string separator = ": ";
            if (options.UrlIndex <= options.BodyIndex - 1 || options.BodyIndex - 1 <= -1 || options.UrlIndex > options.Tags.Length) {
                ErrorHandler.GetInstance().Fail("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
                return;
            }
            for (int i = options.BodyIndex - 1; i < options.UrlIndex; i++) {
                string line = options.Tags[i];
                // A line starting with ":" is itself skipped, and it switches the separator to a
                // bare ":" for the remaining lines.
                if (line.StartsWith(":")) {
                    separator = ":";
                    continue;
                }
                try {
                    // Example: for "Content-Type: text/plain", IndexOf gives 12 and the value
                    // offset is 12 + 2 = 14. A line with no separator gives -1, and any exception
                    // from a line is reported through Fail.
                    int index = line.IndexOf(separator);
                    string name = StringSlicer.g(line, 0, index);
                    string value = StringSlicer.j(line, index + separator.Length);
                    response.OnStatusUpdate("HttpOfflineTestResponseHeaders:" + name.ToLower(), value);
                    if (StringUtil.tA(name, "Set-Cookie")) {
                        // The cookie name is the part before the first "=" and the rest is the
                        // cookie value. Example: "sid=abc; Path=/" gives name "sid" and value
                        // "abc; Path=/".
                        int equals = value.IndexOf("=");
                        string cookieName = StringSlicer.g(value, 0, equals);
                        response.WriteHeader(cookieName, StringSlicer.j(value, equals + 1), null, null, null, false);
                    }
                } catch (Exception ex) {
                    ErrorHandler.GetInstance().Fail("There is a problem with the test. Please make sure the ResponseHeaders are specified properly. Stack Trace: " + StringUtil.xH(ex));
                }
            }
        }

        /// <summary>
        /// Same assembly as ReadRequestLines, over Tags[RequestIndex-1 .. ResponseIndex-1], and it
        /// produces the scripted response body.
        /// </summary>
        private string ReadResponseLines(ValidationOptions options) {
            SqlBuilder body = new SqlBuilder();
            if (options.ResponseIndex <= options.RequestIndex - 1 || options.RequestIndex - 1 <= -1 || options.ResponseIndex > options.Tags.Length) {
                ErrorHandler.GetInstance().Fail("There is a problem with the test. Please make sure the ResponseLines are set properly.");
            } else {
                for (int i = options.RequestIndex - 1; i < options.ResponseIndex; i++) {
                    body.NM(options.Tags[i]);
                    if (!request.GetTestFileIsByteData()) {
                        body.NM("\r\n");
                    }
                }
            }
            return body.ToString();
        }

        /// <summary>
        /// Compares the submitted body with the expected request text in the format named by
        /// validaterequest=. The format name is matched case-insensitively, and an unknown name is
        /// reported as unsupported.
        /// </summary>
        private void ValidateRequestData(string expected, object postData, ValidationOptions options) {
            if (postData == null) {
                ErrorHandler.GetInstance().Fail("Component failed to submit postdata when postdata was expected.");
            }
            // A byte[] body is turned into text through StringUtil.xk for the structured formats.
            // The text format works from the raw bytes when they exist.
            byte[] bytes = postData is byte[] ? (byte[])postData : null;
            string submitted = postData is string ? (string)postData : StringUtil.xk(bytes);
            string format = options.DefaultFormat.ToLower();
            if (format.Equals("url")) {
                // The body is compared as if it were a query string by prefixing both sides with
                // "URL?". skipurlparameters= therefore applies, and encoderequest passes the
                // expected text through StringUtil.Ij first.
                MatchUrlPattern(options, "URL?" + (options.StrictOrder ? StringUtil.Ij(expected).Trim() : expected.Trim()), "URL?" + submitted.Trim());
            } else if (format.Equals("xml")) {
                XmlNavigator submittedXml = new XmlNavigator();
                XmlNavigator expectedXml = new XmlNavigator();
                // Both documents get the same setting and start at "/[1]", so the recursive
                // comparison begins at matching top-level positions.
                submittedXml.AA("ResolveXPathOnSet=false");
                expectedXml.AA("ResolveXPathOnSet=false");
                submittedXml.Al(submitted);
                expectedXml.Al(expected);
                submittedXml.z("/[1]");
                expectedXml.z("/[1]");
                try {
                    // The submitted document is passed first as actual. IncludeHeaders, IgnoreCase
                    // and ExcludeFields are passed as caseSensitive, ignoreOrder and skipped.
                    CompareXml(submittedXml, expectedXml, options.IncludeHeaders, options.IgnoreCase, options.ExcludeFields);
                } catch (DetailedException ex) {
                    ErrorHandler.GetInstance().Fail(ex.GetMessage() + " Lines: " + options.StatusIndex + "-" + options.RequestIndex + ". Stack Trace: " + StringUtil.xH(ex));
                }
            } else if (format.Equals("json")) {
                JsonResponseReader submittedJson = new JsonResponseReader();
                JsonResponseReader expectedJson = new JsonResponseReader();
                submittedJson.P(submitted);
                expectedJson.P(expected);
                submittedJson.l("/");
                expectedJson.l("/");
                try {
                    CompareJson(submittedJson, expectedJson, options.IncludeHeaders, options.IgnoreCase, options.ExcludeFields);
                } catch (DetailedException ex) {
                    ErrorHandler.GetInstance().Fail(ex.GetMessage() + " Lines: " + options.StatusIndex + "-" + options.RequestIndex + ". Stack Trace: " + StringUtil.xH(ex));
                }
            } else if (format.Equals("ndjson") || format.Equals("ldjson") || format.Equals("jsonlines") || format.Equals("jsonl")) {
                // Each line is compared as its own JSON document, and the line counts must match
                // first. A failure message includes the zero-based index of the differing line.
                string[] submittedLines = StringUtil.ti(submitted, true, "\n");
                string[] expectedLines = StringUtil.ti(expected, true, "\n");
                if (submittedLines.Length != expectedLines.Length) {
                    ErrorHandler.GetInstance().Fail("Unable to validate " + options.DefaultFormat + " request.  The number of submitted lines does not match the number of lines in the file.");
                }
                for (int i = 0; i < submittedLines.Length; i++) {
                    JsonResponseReader submittedJson = new JsonResponseReader();
                    JsonResponseReader expectedJson = new JsonResponseReader();
                    submittedJson.P(submittedLines[i]);
                    expectedJson.P(expectedLines[i]);
                    submittedJson.l("/");
                    expectedJson.l("/");
                    try {
                        CompareJson(submittedJson, expectedJson, options.IncludeHeaders, options.IgnoreCase, options.ExcludeFields);
                    } catch (DetailedException ex) {
                        ErrorHandler.GetInstance().Fail(ex.GetMessage() + " Lines: " + options.StatusIndex + "-" + options.RequestIndex + "; Index: " + i + ". Stack Trace: " + StringUtil.xH(ex));
                    }
                }
            } else if (format.Equals("text")) {
                string actual = null;
                // Under encoderequest, bytes go through StringUtil.IB, or a string body through IO
                // after trimming. Otherwise rH is given the bytes and charset, with the trimmed
                // string as a fallback.
                if (options.StrictOrder) {
                    if (bytes != null) {
                        actual = StringUtil.IB(bytes);
                    } else {
                        actual = StringUtil.IO(submitted.Trim());
                    }
                } else {
                    actual = StringUtil.rH(bytes, request.GetCharset());
                    if (StringUtil.vO(actual) && submitted != null) {
                        actual = submitted.Trim();
                    }
                }
                string expectedText = expected;
                // Expected text is trimmed only for text test files, so byte-data files keep
                // leading and trailing bytes.
                if (!request.GetTestFileIsByteData()) {
                    expectedText = expectedText.Trim();
                }
                // normalizenewlines turns CRLF into LF on both sides and trims the actual text
                // again afterwards.
                if (options.Verbose) {
                    actual = actual.Replace("\r\n", "\n");
                    expectedText = expectedText.Replace("\r\n", "\n");
                    actual = actual.Trim();
                }
                // With IncludeHeaders set (the default unless caseinsensitive was given) the texts
                // must be equal exactly; otherwise tA decides.
                bool same = options.IncludeHeaders && expectedText.Equals(actual) || !options.IncludeHeaders && StringUtil.tA(expectedText, actual);
                if (!same) {
                    ErrorHandler.GetInstance().Fail("The submitted request text does not match the expected request text.\r\nSubmitted: " + actual + ".\r\nExpected: " + expected.Trim());
                }
            } else {
                ErrorHandler.GetInstance().Fail("Unable to validate a request of type " + options.DefaultFormat + ". Only XML, JSON, NDJSON, URL and TEXT are currently supported.");
            }
        }

        /// <summary>
        /// Compares one XML node pair and then recurses into children. The checks follow the
        /// failure messages: element name, prefix, child count, attribute count, each attribute,
        /// then the element value. Attribute values are always compared exactly, even when
        /// caseSensitive is false.
        /// </summary>
        private void CompareXml(XmlNavigator actual, XmlNavigator expected, bool caseSensitive, bool ignoreOrder, string[] skipped) {
            bool namesMatch = caseSensitive ? expected.q().Equals(actual.q()) : expected.q().ToLower().Equals(actual.q().ToLower());
            if (!namesMatch) {
                ErrorHandler.GetInstance().Fail("Element names do not match. Expected " + expected.q() + " but found " + actual.q());
            }
            bool prefixesMatch = caseSensitive ? expected.j().Equals(actual.j()) : expected.j().ToLower().Equals(actual.j().ToLower());
            if (!prefixesMatch) {
                ErrorHandler.GetInstance().Fail("Prefixes do not match. For element " + expected.q() + " expected prefix " + expected.j() + " but found " + actual.j());
            }
            if (expected.m() != actual.m()) {
                ErrorHandler.GetInstance().Fail("Children count does not match for element " + expected.q() + ".");
            }
            if (expected.A() != actual.A()) {
                ErrorHandler.GetInstance().Fail("Attribute count does not match for element " + expected.q() + ".");
            }
            for (int i = 0; i < expected.A(); i++) {
                string name = expected.I(i);
                string prefix = expected.p(i);
                string value = expected.U(i);
                string foundName = null;
                string foundPrefix = null;
                string foundValue = null;
                // An expected attribute is paired with the first actual attribute that tA accepts
                // on both name and prefix, so attribute order does not matter.
                for (int j = 0; j < actual.A(); j++) {
                    if (StringUtil.tA(name, actual.I(j)) && StringUtil.tA(prefix, actual.p(j))) {
                        foundName = actual.I(j);
                        foundPrefix = actual.p(j);
                        foundValue = actual.U(j);
                        break;
                    }
                }
                if (foundName == null) {
                    ErrorHandler.GetInstance().Fail("Provider missing attribute [" + name + "] for element [" + expected.q() + "]");
                }
                if (caseSensitive && !name.Equals(foundName)) {
                    ErrorHandler.GetInstance().Fail("Attributes do not match for element " + expected.q() + ". Expected attribute named " + expected.I(i) + " but instead found " + actual.I(i) + ".");
                }
                bool prefixMatch = caseSensitive ? prefix.Equals(foundPrefix) : StringUtil.tA(prefix, foundPrefix);
                if (!prefixMatch) {
                    ErrorHandler.GetInstance().Fail("Attribute prefixes do not match for element " + expected.q() + " attribute " + expected.I(i) + ". Expected prefix " + expected.p(i) + " but instead found " + actual.p(i) + ".");
                }
                if (!value.Equals(foundValue)) {
                    ErrorHandler.GetInstance().Fail("Attribute values do not match for element " + expected.q() + " attribute " + expected.I(i) + ". Expected value " + expected.U(i) + " but instead found " + actual.U(i) + ".");
                }
            }
            // An expected value of "*" matches any value, and names in skipped skip only the value
            // check; children are still compared.
            if (!IsSkipped(skipped, expected.q()) && !expected.Y().Equals("*") && !expected.Y().Equals(actual.Y())) {
                ErrorHandler.GetInstance().Fail("Element values do not match. Expected element " + expected.q() + " to have value " + expected.Y() + ", but instead found " + actual.Y() + ".");
            }
            int childCount = expected.m();
            // Both readers are cursors that are moved in place. Each path is saved, the reader
            // steps to the 1-based child /[i+1], and the path is restored after the recursive
            // call. Without the restore, the next sibling path would be built from inside the
            // child.
            for (int i = 0; i < childCount; i++) {
                string expectedPath = expected.x();
                string actualPath = actual.x();
                expected.z(expectedPath + "/[" + (i + 1) + "]");
                // The actual child count is read while still on the parent, because the reader
                // moves to the child on the next line.
                int actualCount = actual.m();
                actual.z(actualPath + "/[" + (i + 1) + "]");
                // With ignoreOrder, a child whose name differs is swapped for the first actual
                // child with an accepted name. Two expected siblings with the same name both land
                // on that first match.
                if (ignoreOrder && !StringUtil.tA(actual.q(), expected.q())) {
                    bool found = false;
                    for (int j = 0; j < actualCount; j++) {
                        actual.z(actualPath + "/[" + (j + 1) + "]");
                        if (StringUtil.tA(actual.q(), expected.q())) {
                            found = true;
                            break;
                        }
                    }
                    if (!found) {
                        ErrorHandler.GetInstance().Fail("Element name not found in submitted xml. Expected " + expected.q() + " but could not find it.");
                    }
                }
                CompareXml(actual, expected, caseSensitive, ignoreOrder, skipped);
                expected.z(expectedPath);
                actual.z(actualPath);
            }
        }

        /// <summary>
        /// JSON counterpart of CompareXml. Names and child counts are checked and values are
        /// compared unless skipped, then children are compared recursively using the same
        /// save-and-restore of reader paths.
        /// </summary>
        private void CompareJson(JsonResponseReader actual, JsonResponseReader expected, bool caseSensitive, bool ignoreOrder, string[] skipped) {
            bool namesMatch = caseSensitive ? expected.U().Equals(actual.U()) : expected.U().ToLower().Equals(actual.U().ToLower());
            if (!namesMatch) {
                ErrorHandler.GetInstance().Fail("Element names do not match. Expected " + expected.U() + " but found " + actual.U());
            }
            if (expected.P() != actual.P()) {
                ErrorHandler.GetInstance().Fail("Children count does not match for element " + expected.U() + ".");
            }
            if (!IsSkipped(skipped, expected.U()) && !expected.o().Equals(actual.o())) {
                ErrorHandler.GetInstance().Fail("Element values do not match. Expected element " + expected.U() + " to have value " + expected.o() + ", but instead found " + actual.o() + ".");
            }
            int childCount = expected.P();
            for (int i = 0; i < childCount; i++) {
                string path = expected.g();
                string actualPath = actual.g();
                expected.l(path + "/[" + (i + 1) + "]");
                actual.l(actualPath + "/[" + (i + 1) + "]");
                // A child is in place when order is not ignored, or when NodeComparer.j accepts
                // the names and at least one name is non-empty or tA accepts the values. When both
                // names are empty, only the values can place the child.
                bool inPlace = !ignoreOrder || NodeComparer.j(actual.U(), expected.U()) && (!actual.U().Equals("") || !expected.U().Equals("") || StringUtil.tA(actual.o(), expected.o()));
                if (!inPlace) {
                    // Otherwise the actual reader scans from the parent for the first child that
                    // NodeComparer.j accepts. It stops there if the name is skipped or the values
                    // agree, and fails if they differ. When nothing matches, the reader is left on
                    // the parent path for the recursive call.
                    actual.l(actualPath);
                    int actualCount = actual.P();
                    for (int j = 0; j < actualCount; j++) {
                        actual.l(actualPath + "/[" + (j + 1) + "]");
                        if (NodeComparer.j(actual.U(), expected.U())) {
                            if (IsSkipped(skipped, expected.U()) || StringUtil.tA(actual.o(), expected.o())) {
                                break;
                            }
                            ErrorHandler.GetInstance().Fail("Element values do not match. Expected element " + expected.U() + " to have value " + expected.o() + ", but instead found " + actual.o() + ".");
                        }
                        actual.l(actualPath);
                    }
                }
                CompareJson(actual, expected, caseSensitive, ignoreOrder, skipped);
                expected.l(path);
                actual.l(actualPath);
            }
        }

        /// <summary>
        /// Used only for OAuth Authorization values, on both the expected and actual text. The
        /// patterns are regular expressions covering the timestamp digits, the nonce and the
        /// signature, which change on every signing, and fixed placeholders stand in for them. The
        /// lazy .*? stops at the first closing quote, so neighbouring parameters are not covered.
        /// </summary>
        private string NormalizeOAuthHeader(string header) {
            string timestamp = "oauth_timestamp=\"TIMESTAMP\"";
            string nonce = "oauth_nonce=\"NONCE\"";
            string signature = "oauth_signature=\"CONSTANT_SIGNATURE\"";
            header = StringUtil.tX(header, "oauth_timestamp=\"\\d*?\"", timestamp);
            header = StringUtil.tX(header, "oauth_nonce=\".*?\"", nonce);
            header = StringUtil.tX(header, "oauth_signature=\".*?\"", signature);
            return header;
        }

        /// <summary>
        /// null data still reaches SendStream, which then only signals OnStep for the channel.
        /// </summary>
        private void SendBytes(ThrottledResponse response, byte[] data, DataStream target, int channel, int bufferSize) {
            if (data == null) {
                SendStream(response, null, target, channel, bufferSize);
            } else {
                BinaryValue source = new BinaryValue(data);
                SendStream(response, source, target, channel, bufferSize);
            }
        }

        /// <summary>
        /// Copies source to target in blocks of bufferSize, or hands each block to the response on
        /// the channel when there is no target. A bufferSize below 1 becomes 102400. Oe is called
        /// on both streams in finally, even when reading fails.
        /// </summary>
        private void SendStream(ThrottledResponse response, DataStream source, DataStream target, int channel, int bufferSize) {
            try {
                if (source != null) {
                    if (bufferSize < 1) {
                        bufferSize = 102400;
                    }
                    byte[] buffer = new byte[bufferSize];
                    int count;
                    while ((count = source.s(buffer)) != -1) {
                        if (target != null) {
                            target.A(buffer, 0, count);
                        } else {
                            // A full block passes the shared buffer itself, which the next read
                            // reuses. A short block gets a fresh array of exactly count bytes.
                            byte[] chunk = buffer;
                            if (count < buffer.Length) {
                                chunk = new byte[count];
                                Clock.U(buffer, 0, chunk, 0, count);
                            }
                            response.OnData(channel, count, 10, chunk);
                        }
                    }
                }
                // OnStep runs once per call after all data, including when there was no source.
                response.OnStep(channel);
            } finally {
                if (source != null) {
                    source.Oe();
                }
                if (target != null) {
                    target.Oe();
                }
            }
        }

        /// <summary>
        /// Global switch for console tracing in ProcessRequest and RunVerifier.
        /// </summary>
        public static bool VerboseOutput = false;
        /// <summary>
        /// One loader for the whole process. Its file and line index are shared by all runners,
        /// which is why EnsureStateLoaded and ClearSharedState are static-aware.
        /// </summary>
        private static TextLoader loader = new TextLoader();
    }
}
