/*
 * Builds HTTP requests against a SharePoint site's REST API from context inputs, and parses the
 * JSON replies into rows. SharePointClient reads the site, credential and auth inputs, sets up a
 * VJ request with the matching options and a verbose OData Accept header, and sends it through Ju.
 * It receives the body in chunks through its V callback and hands the accumulated text to
 * SharePointJsonParser.Parse. The parser gets element start, text and end callbacks from a Dk
 * instance through ParserHandler, keeps numeric states on a stack, and fills SharePointEntry rows
 * that it passes to a VOM handler. The remaining classes are helpers: field type names, key=value
 * setting lines, byte and text buffers, a coded exception and a string list.
 */
using System;
using System.Text;
using MelmeTro;

namespace dwo240f {
    /// <summary>
    /// Keeps one state per open element on stateStack, chosen by GetNextState from the parent's
    /// state and the child's name. EndElement then uses the closing element's state to decide where
    /// its text goes. Rows collect into currentRow and go out through EmitRow, and error replies
    /// fill errorCode and errorMessage.
    /// </summary>
    internal class SharePointJsonParser {
        /// <summary>
        /// Holds the state of each open element. The top entry is read when a child starts and when
        /// the element ends, and it is removed after EndElement runs.
        /// </summary>
        private JAY stateStack;

        private Dk parser;

        private string currentElement;

        /// <summary>
        /// Collects the text passed to gW since the last element end. It is reset after every end,
        /// so a parent's value holds only text that came after its last child closed.
        /// </summary>
        private JqO text;

        private VOM rowHandler;

        /// <summary>
        /// The row being filled. Created on entering state 49, or state 50 for an error message,
        /// and cleared after it is emitted.
        /// </summary>
        private SharePointEntry currentRow = null;

        /// <summary>
        /// A nested object for the field being read in state 66: a __metadata or __deferred block,
        /// or a results collection. It becomes the field's value when that field closes.
        /// </summary>
        private SharePointEntry currentObject = null;

        /// <summary>
        /// One entry of a nested results collection, filled in state 113 and added to currentObject
        /// when its state-100 element closes.
        /// </summary>
        private SharePointEntry currentResult = null;

        /// <summary>
        /// When true, the root's first non-error child is treated as the row itself, and the row is
        /// emitted only when the root closes.
        /// </summary>
        private bool singleEntity = false;

        private string errorCode = null;

        private string errorMessage = null;

        /// <summary>
        /// CreateParser runs before Reset. Reset sets errorMessage to an empty string and leaves
        /// errorCode at null.
        /// </summary>
        public SharePointJsonParser(VOM handler, bool singleEntity) {
            this.singleEntity = singleEntity;
            this.rowHandler = handler;
            this.CreateParser();
            this.Reset();
        }

        /// <summary>
        /// Can be called more than once, one chunk after another. Once an error message has been
        /// recorded, every later call throws before any data reaches the parser.
        /// </summary>
        public void Parse(string data) {
            bool noError = LA.Gh(this.errorMessage);
            if (!noError) {
                throw new MelmeTro.RSBException("", this.errorMessage);
            }
            // The data goes to parser.p and then parser.gs. The element callbacks in ParserHandler
            // run from inside these calls.
            this.parser.p(data);
            this.parser.gs();
        }

        /// <summary>
        /// Returns null only when LA.Gh accepts both errorCode and errorMessage. Otherwise it
        /// returns the exception built by VAB.y from the two values.
        /// </summary>
        public MelmeTro.RSBException GetError() {
            MelmeTro.RSBException error;
            bool noError = LA.Gh(this.errorCode) && LA.Gh(this.errorMessage);
            if (!noError) {
                error = VAB.y(this.errorCode, this.errorMessage, new object[0]);
            } else {
                error = null;
            }
            return error;
        }

        /// <summary>
        /// Every pair of state and name without a match returns 255. Neither this switch nor
        /// EndElement has a case for 255, so a 255 parent also gives its children 255, and whole
        /// unknown subtrees are ignored. The list path runs json (0 to 1), d (1 to 17), results (17
        /// to 33), then each item element (33 to 49).
        /// </summary>
        protected internal int GetNextState(int state, string name) {
            int next = 255;
            switch (state) {
                case 0:
                    if (LA.NL(name, "json")) {
                        next = 1;
                    }
                    break;
                // The singleEntity check runs after the "d" check and overrides it. With
                // singleEntity true, a root child named "d" gets 49, not 17, and a new row starts.
                case 1:
                    if (LA.NL(name, "error")) {
                        next = 18;
                    } else {
                        if (LA.NL(name, "d")) {
                            next = 17;
                        }
                        if (this.singleEntity) {
                            next = 49;
                            this.currentRow = new SharePointEntry();
                        }
                    }
                    break;
                case 17:
                    if (LA.NL(name, "results")) {
                        next = 33;
                    }
                    break;
                case 18:
                    if (LA.NL(name, "message")) {
                        next = 34;
                    } else if (LA.NL(name, "code")) {
                        next = 35;
                    }
                    break;
                // Each child of the results element becomes one row, so a fresh SharePointEntry is
                // made per item.
                case 33:
                    this.currentRow = new SharePointEntry();
                    next = 49;
                    break;
                // The "message" branch of an error reply. Its child gets state 50, where
                // EndElement stores a "value" element's text as errorMessage.
                case 34:
                    this.currentRow = new SharePointEntry();
                    next = 50;
                    break;
                // Inside a row, __metadata goes to 65, and its children (81) set the row's Id, Uri
                // and Type. Every other name is a field in 66.
                case 49:
                    if (LA.NL(name, "__metadata")) {
                        next = 65;
                    } else {
                        next = 66;
                    }
                    break;
                case 65:
                    next = 81;
                    break;
                // Decides how a field's children are read. __metadata leads to 97 and sets Id,
                // LinkUri and Type. __deferred leads to 98 and sets LinkUri only. results marks
                // the object as a collection. Any other child goes to 83 as a plain name and
                // value.
                case 66:
                    if (LA.NL(name, "__metadata")) {
                        next = 82;
                        if (this.currentObject == null) {
                            this.currentObject = new SharePointEntry();
                        }
                    } else if (LA.NL(name, "__deferred")) {
                        next = 84;
                        if (this.currentObject == null) {
                            this.currentObject = new SharePointEntry();
                        }
                    } else if (LA.NL(name, "results")) {
                        if (this.currentObject == null) {
                            this.currentObject = new SharePointEntry();
                        }
                        this.currentObject.IsCollection = true;
                        next = 85;
                    } else {
                        next = 83;
                    }
                    break;
                case 82:
                    next = 97;
                    break;
                case 83:
                    next = 99;
                    break;
                case 84:
                    next = 98;
                    break;
                case 85:
                    next = 100;
                    break;
                // Each element under a results collection gets one currentResult, and its children
                // (113) become that entry's names and values.
                case 100:
                    if (this.currentResult == null) {
                        this.currentResult = new SharePointEntry();
                    }
                    next = 113;
                    break;
            }
            return next;
        }

        /// <summary>
        /// Runs with the state of the element that is closing, taken from the stack top. Names and
        /// Values stay parallel: each branch that adds a name also adds one value.
        /// </summary>
        protected internal void EndElement(int state, string name, string value) {
            // The literal text "null" becomes a C# null. Any other text goes through LA.NI before
            // it is stored.
            bool isNull = LA.NL("null", value);
            if (isNull) {
                value = null;
            } else {
                value = LA.NI(value, true);
            }
            switch (state) {
                // In singleEntity mode the row is complete only when the root closes, and this is
                // where it is emitted.
                case 1:
                    if (this.singleEntity) {
                        this.EmitRow(this.currentRow);
                        this.currentRow = null;
                        this.currentObject = null;
                    }
                    break;
                case 35:
                    if (LA.NL("code", name)) {
                        this.errorCode = value;
                    }
                    break;
                // In list mode each item element closing emits its row and clears the nested
                // object and result, so no state leaks into the next item.
                case 49:
                    if (!this.singleEntity) {
                        this.EmitRow(this.currentRow);
                        this.currentRow = null;
                        this.currentObject = null;
                        this.currentResult = null;
                    }
                    break;
                case 50:
                    if (LA.NL("value", name)) {
                        this.errorMessage = value;
                    }
                    break;
                // A field's value is the nested object when one was built for it, otherwise the
                // field's own text. currentObject is cleared so the next field starts fresh.
                case 66:
                    if (!name.StartsWith("_metadata")) {
                        this.currentRow.Names.Add(name);
                        if (this.currentObject != null) {
                            this.currentRow.Values.Add(this.currentObject);
                            this.currentObject = null;
                        } else {
                            this.currentRow.Values.Add(value);
                        }
                    }
                    break;
                case 81:
                    if (LA.NL("id", name)) {
                        this.currentRow.Id = value;
                    } else if (LA.NL("uri", name)) {
                        this.currentRow.Uri = value;
                    } else if (LA.NL("type", name)) {
                        this.currentRow.Type = value;
                    }
                    break;
                case 83:
                    if (!name.StartsWith("_metadata")) {
                        this.currentObject.Names.Add(name);
                        this.currentObject.Values.Add(value);
                    }
                    break;
                case 97:
                    if (LA.NL("id", name)) {
                        this.currentObject.Id = value;
                    } else if (LA.NL("uri", name)) {
                        this.currentObject.LinkUri = value;
                    } else if (LA.NL("type", name)) {
                        this.currentObject.Type = value;
                    }
                    break;
                case 98:
                    if (LA.NL("uri", name)) {
                        this.currentObject.LinkUri = value;
                    }
                    break;
                // Each collection entry is stored under the empty name "" so that Names and Values
                // keep the same length.
                case 100:
                    if (this.currentResult != null) {
                        this.currentObject.Names.Add("");
                        this.currentObject.Values.Add(this.currentResult);
                        this.currentResult = null;
                    }
                    break;
                case 113:
                    this.currentResult.Names.Add(name);
                    this.currentResult.Values.Add(value);
                    break;
            }
        }

        /// <summary>
        /// A hook called with the new state before it is pushed. Here it does nothing.
        /// </summary>
        protected internal void OnStateEntered(int state, string name) {
        }

        /// <summary>
        /// With no handler set, rows are dropped.
        /// </summary>
        protected internal void EmitRow(SharePointEntry row) {
            bool hasHandler = this.rowHandler != null;
            if (hasHandler) {
                this.rowHandler.fP(row);
            }
        }

        private void CreateParser() {
            this.parser = new Dk(new SharePointJsonParser.ParserHandler(this));
        }

        private void Reset() {
            this.stateStack = new JAY();
            this.text = new JqO();
            this.currentElement = "";
            this.errorMessage = "";
        }

        /// <summary>
        /// Turns the Dk callbacks into state pushes and EndElement calls on the owning parser,
        /// sharing its stack, text buffer and error fields.
        /// </summary>
        private sealed class ParserHandler : JO, JW {
            private SharePointJsonParser owner;

            public ParserHandler(SharePointJsonParser owner) {
                this.owner = owner;
            }

            public void gW(string value) {
                this.owner.text.Pu(value);
            }

            /// <summary>
            /// The text buffer is reset even when EndElement throws, so text from a failed element
            /// does not carry into the next one.
            /// </summary>
            public void gO(string name) {
                try {
                    this.owner.EndElement((int)this.owner.stateStack.G(), name, this.owner.text.ToString());
                    this.owner.stateStack.t();
                } catch (MelmeTro.RSBException ex) {
                    // Only the first failure is recorded. A message that is already set is kept,
                    // and Parse throws it on its next call.
                    bool noMessage = LA.Gh(this.owner.errorMessage);
                    if (noMessage) {
                        this.owner.errorMessage = LA.EV("The XML could not be parsed: {0}", new string[] {LA.hx(ex)});
                    }
                }
                this.owner.text.U(0);
            }

            public void gL(int code, string value) {
            }

            public void gA(string value) {
            }

            public void gq(string value) {
            }

            public void X() {
            }

            public void h() {
            }

            public void gE(string name) {
                try {
                    this.owner.currentElement = name;
                    // The root element is looked up with state 0 when stateStack.l() returns 0.
                    // Otherwise the parent's state comes from stateStack.G().
                    int state = this.owner.GetNextState((this.owner.stateStack.l() == 0) ? 0 : ((int)this.owner.stateStack.G()), this.owner.currentElement);
                    this.owner.OnStateEntered(state, this.owner.currentElement);
                    this.owner.stateStack.H(state);
                } catch (RSBException ex) {
                    bool noMessage = LA.Gh(this.owner.errorMessage);
                    if (noMessage) {
                        this.owner.errorMessage = LA.EV("The XML could not be parsed: {0}", new string[] {LA.hx(ex)});
                    }
                }
            }
        }
    }

    /// <summary>
    /// A parsed row or nested object. Names and Values are parallel lists. A value is either a
    /// string, possibly null, or another SharePointEntry for nested metadata, deferred links or
    /// collection entries.
    /// </summary>
    internal class SharePointEntry {
        public string Id;

        public string Type;

        public string Uri;

        public string LinkUri;

        public bool IsCollection;

        public JAL Names = new JAL();

        public JAL Values = new JAL();
    }

    /// <summary>
    /// Holds the connection inputs, sends one request at a time, and feeds the response body to the
    /// shared parser. Body chunks are gathered in responseData, and the last parse failure is kept
    /// in responseError.
    /// </summary>
    internal class SharePointClient : Jg, Js {
        protected internal RSBContext context;

        protected internal SharePointJsonParser parser;

        private string siteUrl;

        private string user;

        private string password;

        private string ssoDomain;

        private bool isOnline;

        private bool useSso;

        private RSBException responseError;

        private EO responseData = new EO();

        public SharePointClient(RSBContext context, SharePointJsonParser parser) {
            this.parser = parser;
            this.context = context;
        }

        /// <summary>
        /// Site URL, user and password are required and checked in that order. The first one that
        /// LA.Gh accepts causes the exception returned by VAB.y to be thrown, with the same text
        /// for all three.
        /// </summary>
        public void Initialize() {
            string url = context.GetInput("SiteURL");
            bool empty = LA.Gh(url);
            if (empty) {
                throw VAB.y("SharePointBase", "The user, password, or site URL cannot be empty.", new object[0]);
            }
            this.SetSiteUrl(url);
            string userValue = context.GetInput("user");
            empty = LA.Gh(userValue);
            if (empty) {
                throw VAB.y("SharePointBase", "The user, password, or site URL cannot be empty.", new object[0]);
            }
            this.SetUser(userValue);
            string passwordValue = context.GetInput("password");
            empty = LA.Gh(passwordValue);
            if (empty) {
                throw VAB.y("SharePointBase", "The user, password, or site URL cannot be empty.", new object[0]);
            }
            this.SetPassword(passwordValue);
            string domain = context.GetInput("SSODomain");
            empty = LA.Gh(domain);
            if (!empty) {
                this.SetSsoDomain(domain);
            }
            string edition = context.GetInput("edition");
            // Online is set only for the exact, case-sensitive edition values "sharepointonline"
            // or "online".
            this.SetOnline(!LA.Gh(edition) && (edition.Equals("sharepointonline") || edition.Equals("online")));
            this.SetUseSso(LA.LS(context.GetInput("UseSSO"), false));
        }

        /// <summary>
        /// A URL ending in "/" is passed to JqD.Q with bounds 0 and Length-1. Any other URL, or one
        /// that LA.Gh accepts, is stored as given.
        /// </summary>
        public void SetSiteUrl(string url) {
            bool keep = LA.Gh(url) || !url.EndsWith("/");
            if (keep) {
                siteUrl = url;
            } else {
                siteUrl = JqD.Q(url, 0, url.Length - 1);
            }
        }

        public void SetUser(string value) {
            user = value;
        }

        public void SetPassword(string value) {
            password = value;
        }

        public void SetSsoDomain(string value) {
            ssoDomain = value;
        }

        public void SetOnline(bool value) {
            isOnline = value;
        }

        public void SetUseSso(bool value) {
            useSso = value;
        }

        public string GetApiUrl() {
            bool noSlash = !siteUrl.EndsWith("/");
            string result;
            if (noSlash) {
                result = siteUrl + "/_api/web";
            } else {
                result = siteUrl + "_api/web";
            }
            return result;
        }

        /// <summary>
        /// Only GET and POST reach http.U, and POST sends the body through http.c first. This
        /// object is passed to http.S. The finally block always calls http.v, whether the request
        /// succeeds or fails.
        /// </summary>
        public void SendRequest(RSBContext context, string url, string method, string body) {
            VJ request = CreateRequest(context, url);
            Ju http = new Ju(request);
            http.S(this);
            try {
                if (LA.NL("GET", method)) {
                    http.U(method);
                } else if (LA.NL("POST", method)) {
                    http.c(body);
                    http.U("POST");
                } else {
                    VAB.y("SharePoint Exception", "The " + method + " method is not supported.", new object[0]);
                }
            } catch (RSBException ex) {
                // On a 400 reply whose exception message LA.Gh accepts, the parse error stored by
                // V is thrown in its place. Otherwise the first exception is rethrown with its
                // stack trace.
                bool badRequest = http.BB() == 400;
                if (badRequest) {
                    if (LA.Gh(ex.GetMessage()) && this.responseError != null) {
                        throw this.responseError;
                    }
                    throw;
                }
                throw;
            } finally {
                if (http != null) {
                    http.v();
                }
            }
        }

        /// <summary>
        /// Changes the array in place and returns the same array. A null array is returned as null.
        /// </summary>
        public string[] EncodeValues(string[] values) {
            bool isNull = values == null;
            string[] result;
            if (isNull) {
                result = values;
            } else {
                for (int i = 0; i != values.Length; i++) {
                    // Each value goes through LA.Gx, and the result goes to LA.ot with "+" and
                    // "%20".
                    values[i] = LA.ot(LA.Gx(values[i]), "+", "%20");
                }
                result = values;
            }
            return result;
        }

        /// <summary>
        /// Each option is added with request.Wj as a "Name=Value" string, depending on which inputs
        /// are present.
        /// </summary>
        private VJ CreateRequest(RSBContext context, string url) {
            VJ request = new VJ(context.GetInputItem(), IO.cQ(context));
            request.Wj("SSLIncludeCertChain=True");
            // The scheme is lower-cased before it is compared, and it defaults to "none". Only
            // "negotiate" and "forms" add options.
            string authScheme = (!LA.Gh(context.GetInput("authscheme"))) ? context.GetInput("authscheme").ToLower() : "none";
            bool flag = authScheme.Equals("negotiate");
            if (flag) {
                request.Wj("AllowNTLMFallback=True");
                request.Wj("PreAuthenticate=True");
                request.Wj("RetryErrorCodes=415");
            } else {
                flag = authScheme.Equals("forms");
                if (flag) {
                    request.Wj("FormBasedAuth=True");
                }
            }
            flag = !LA.Gh(context.GetInput("accesstoken"));
            if (flag) {
                request.Wj("Authorization=" + context.GetInput("accesstoken"));
            }
            flag = !LA.Gh(context.GetInput("kerberostoken"));
            if (flag) {
                request.Wj("KerberosToken=" + context.GetInput("kerberostoken"));
            }
            string spn = context.GetInput("kerberosspn");
            flag = !LA.Gh(spn);
            if (flag) {
                request.Wj("KerberosSPN=\"" + spn + "\"");
            }
            string edition = context.GetInput("edition");
            // FollowRedirects is added only when the edition is online and usesso is on. For other
            // editions the usesso input is not read here.
            flag = LA.Gh(edition) || (!edition.Equals("sharepointonline") && !edition.Equals("online"));
            if (!flag) {
                bool sso = LA.LS(context.GetInput("usesso"), false);
                if (sso) {
                    request.Wj("FollowRedirects=1");
                }
            }
            // The value "*" is replaced by the cookies returned for the siteurl input. The text is
            // then parsed with JP.i and passed to request.j.
            string cookies = context.GetInput("cookies");
            flag = !LA.Gh(cookies);
            if (flag) {
                flag = cookies.Equals("*");
                if (flag) {
                    cookies = SharePointClient.GetSiteCookies(context.GetInput("siteurl"));
                }
                JP cookieData = JP.i(cookies);
                request.j(cookieData.m(), cookieData.U());
            }
            // Verbose OData JSON wraps results in a "d" object with collections under "results",
            // which is the shape GetNextState follows.
            request.G("Accept", "application/json; odata=verbose");
            request.jQ(url);
            return request;
        }

        /// <summary>
        /// Returns an empty string when LA.Gh accepts the URL, so Vqu.fT is not called.
        /// </summary>
        private static string GetSiteCookies(string url) {
            string result;
            bool empty = LA.Gh(url);
            if (empty) {
                result = "";
            } else {
                result = Vqu.fT(url);
            }
            return result;
        }

        /// <summary>
        /// These callbacks have empty bodies. Of the callbacks shown, only V with a kind argument
        /// reacts.
        /// </summary>
        public void gs(int code, string value) {
        }

        public void r(string name, int code, string value) {
        }

        public void gg(int code, string value) {
        }

        public void gs(int code) {
        }

        public void gD(int code, string value) {
        }

        public void gJ(string name, string value) {
        }

        public void k(int code, string name, string value) {
        }

        public void gV(string value, bool[] flags) {
        }

        public void V(byte[] data, string first, string second, string third, bool[] flags) {
        }

        public void gg(string value) {
        }

        public void D(string first, string second, string third, string fourth, string fifth, bool option) {
        }

        public void gD(int code) {
        }

        public void P(string name, int code, string value) {
        }

        /// <summary>
        /// Kind 1 is the response body. Each chunk is added to responseData and the text taken
        /// from it is passed to Parse. A parse error is stored so that SendRequest can
        /// throw it on a 400.
        /// </summary>
        public void V(int kind, long position, int count, byte[] data) {
            bool isBody = kind == 1;
            if (isBody) {
                try {
                    this.responseData.a(data);
                    bool hasParser = this.parser != null;
                    if (hasParser) {
                        this.parser.Parse(this.responseData.c());
                    }
                } catch (RSBException ex) {
                    // Only the most recent failure is kept, so a later one replaces an earlier
                    // one.
                    this.responseError = ex;
                }
            }
        }
    }

    internal class SharePointFieldTypes {
        /// <summary>
        /// Uses XmlConvert.DecodeName, which turns _xHHHH_ escapes back into characters, so
        /// "My_x0020_Field" becomes "My Field".
        /// </summary>
        public static string DecodeName(string name) {
            return System.Xml.XmlConvert.DecodeName(name);
        }

        /// <summary>
        /// Maps a numeric field kind to a lower-case type name. For example, 9 gives "number", and
        /// 0, 2, any negative number and anything above 33 give "text".
        /// </summary>
        public static string GetTypeName(int kind) {
            string result;
            switch (kind) {
                case 0:
                    result = "text";
                    break;
                case 1:
                    result = "integer";
                    break;
                case 2:
                    result = "text";
                    break;
                case 3:
                    result = "note";
                    break;
                case 4:
                    result = "datetime";
                    break;
                case 5:
                    result = "counter";
                    break;
                case 6:
                    result = "choice";
                    break;
                case 7:
                    result = "lookup";
                    break;
                case 8:
                    result = "boolean";
                    break;
                case 9:
                    result = "number";
                    break;
                case 10:
                    result = "currency";
                    break;
                case 11:
                    result = "url";
                    break;
                case 12:
                    result = "computed";
                    break;
                case 13:
                    result = "threading";
                    break;
                case 14:
                    result = "guid";
                    break;
                case 15:
                    result = "multichoice";
                    break;
                case 16:
                    result = "gridchoice";
                    break;
                case 17:
                    result = "calculated";
                    break;
                case 18:
                    result = "file";
                    break;
                case 19:
                    result = "attachments";
                    break;
                case 20:
                    result = "user";
                    break;
                case 21:
                    result = "recurrence";
                    break;
                case 22:
                    result = "crossprojectlink";
                    break;
                case 23:
                    result = "modstat";
                    break;
                case 24:
                    result = "error";
                    break;
                case 25:
                    result = "contenttypeid";
                    break;
                case 26:
                    result = "pageseparator";
                    break;
                case 27:
                    result = "threadindex";
                    break;
                case 28:
                    result = "workflowstatus";
                    break;
                case 29:
                    result = "alldayevent";
                    break;
                case 30:
                    result = "workfloweventtype";
                    break;
                case 31:
                    result = "geolocation";
                    break;
                case 32:
                    result = "outcomechoice";
                    break;
                case 33:
                    result = "maxitems";
                    break;
                default:
                    result = "text";
                    break;
            }
            return result;
        }
    }

    /// <summary>
    /// Parses one "name[index]=value" line. The value may be quoted, with backslash escapes. A line
    /// without "=" is marked name-only.
    /// </summary>
    internal class SettingEntry {
        private string raw = "";

        private string name = "";

        private string value = "";

        private bool nameOnly = false;

        /// <summary>
        /// -1 means not yet parsed. GetIndex fills it from indexText.
        /// </summary>
        private int index = -1;

        private string indexText = "";

        public SettingEntry(string text) : this(text, false) {
        }

        public SettingEntry(string text, bool unescape) {
            this.raw = text;
            bool empty = text == null || text.Length == 0;
            if (!empty) {
                int pos = text.IndexOf("=");
                bool flag = pos == -1;
                if (flag) {
                    this.nameOnly = true;
                    this.name = text.Trim();
                } else {
                    this.name = JqD.Q(text, 0, pos).Trim();
                    flag = pos < text.Length - 1;
                    if (flag) {
                        this.value = JqD.H(text, pos + 1).Trim();
                    }
                    // A quote is dropped from the start, and from the end only if one is there.
                    // Unescaping happens only for quoted values.
                    flag = this.value.StartsWith("\"");
                    if (flag) {
                        int end = this.value.Length;
                        flag = this.value[end - 1] == '"';
                        if (flag) {
                            end--;
                        }
                        this.value = JqD.Q(this.value, 1, end);
                        if (unescape) {
                            JqO builder = new JqO();
                            int i = 0;
                            // A backslash followed by r, n or t gives CR, LF or tab, and a
                            // backslash followed by any other character gives that character. So
                            // \" gives a quote and \\ gives one backslash. A backslash at the very
                            // end is kept as it is.
                            while (i < this.value.Length) {
                                bool escaped = this.value[i] == '\\' && i + 1 < this.value.Length;
                                if (escaped) {
                                    i++;
                                    if (this.value[i] == 'r') {
                                        builder.Pu('\r');
                                    } else if (this.value[i] == 'n') {
                                        builder.Pu('\n');
                                    } else if (this.value[i] == 't') {
                                        builder.Pu('\t');
                                    } else {
                                        builder.Pu(this.value[i]);
                                    }
                                } else {
                                    builder.Pu(this.value[i]);
                                }
                                i++;
                            }
                            this.value = builder.ToString();
                        }
                    }
                }
                // The text from "[" up to "]" becomes indexText, and the bracket part is cut out
                // of the name. If there is no "]", everything after "[" is used.
                pos = this.name.IndexOf("[");
                empty = pos == -1;
                if (!empty) {
                    int close = this.name.IndexOf("]", pos);
                    if (close < 0) {
                        close = this.name.Length;
                    }
                    if (close != pos) {
                        this.indexText = JqD.Q(this.name, pos + 1, close).Trim();
                    }
                    this.name = JqD.Q(this.name, 0, pos) + ((close == this.name.Length) ? "" : JqD.H(this.name, close + 1));
                }
            }
        }

        /// <summary>
        /// The index is parsed again on every call while it is negative. A name without brackets
        /// leaves indexText empty, int.Parse throws, and the result stays -1.
        /// </summary>
        public int GetIndex() {
            bool unset = this.index < 0;
            if (unset) {
                try {
                    this.index = int.Parse(this.indexText);
                } catch (Exception) {
                }
            }
            return this.index;
        }

        public bool IsNameOnly() {
            return this.nameOnly;
        }

        public bool IsNamed(string other) {
            return LA.NL(this.name, other);
        }

        public string GetName() {
            return this.name;
        }

        public string GetValue() {
            return this.value;
        }

        public string GetRaw() {
            return this.raw;
        }

        public string GetValueText() {
            return this.value;
        }

        public bool GetBoolean() {
            string text = this.value.ToLower().Trim();
            return LA.LS(text, false);
        }

        public int GetInt() {
            string text = this.value.ToLower().Trim();
            return LA.LQ(text, 0);
        }

        public long GetLong() {
            string text = this.value.ToLower().Trim();
            return LA.LO(text, 0L);
        }
    }

    /// <summary>
    /// Static byte-array helpers. Copy clamps its arguments so it never reads outside the source.
    /// </summary>
    internal class ByteArrays {
        public static byte[] Empty = new byte[0];

        /// <summary>
        /// Offset is clamped to 0..Length and count to 0..Length-offset. For example, with 10
        /// bytes, offset 12 and count 5, offset becomes 10 and count 0, so an empty array is
        /// returned. A null source returns the shared Empty array.
        /// </summary>
        public static byte[] Copy(byte[] data, int offset, int count) {
            byte[] result;
            if (data == null) {
                result = ByteArrays.Empty;
            } else {
                if (offset < 0) {
                    offset = 0;
                } else if (offset > data.Length) {
                    offset = data.Length;
                }
                if (count < 0) {
                    count = 0;
                }
                if (count > data.Length - offset) {
                    count = data.Length - offset;
                }
                result = ByteArrays.CopyRange(data, offset, count);
            }
            return result;
        }

        private static byte[] CopyRange(byte[] data, int offset, int count) {
            byte[] result = new byte[count];
            JAA.c(data, offset, result, 0, count);
            return result;
        }

        /// <summary>
        /// Any failure is wrapped in an RSBException with code "Converter2", and the original is
        /// kept as the inner exception.
        /// </summary>
        internal static byte[] Transform(byte[] data, int offset, int count) {
            try {
                return LA.hj(LA.oh(data, offset, count));
            } catch (Exception ex) {
                throw new RSBException("Converter2", LA.hx(ex), ex);
            }
        }
    }

    /// <summary>
    /// An exception that carries an integer code, 0 unless one is given. GetMessageOf throws
    /// NullReferenceException when passed null.
    /// </summary>
    internal class CodedException : Exception {
        public static string GetMessageOf(Exception ex) {
            return ex.Message;
        }

        private int code = 0;

        public CodedException(Exception inner, int code, string message) : base(message, inner) {
            this.code = code;
        }

        public CodedException(int code, string message) : this(null, code, message) {
        }

        public CodedException(string message) : this(0, message) {
        }

        public virtual int GetCode() {
            return this.code;
        }

        public virtual string GetText() {
            return base.Message;
        }
    }

    /// <summary>
    /// A growable byte buffer. length counts the valid bytes, and the array may be larger. Text is
    /// encoded and decoded with encoding, which defaults to UTF-8, so SetEncoding must be called
    /// before SetText or AppendText if another encoding is wanted.
    /// </summary>
    internal sealed class ByteBuffer {
        private byte[] buffer;

        private int length;

        private string encoding = Encoding.UTF8.WebName;

        internal ByteBuffer() {
            this.buffer = new byte[256];
        }

        internal ByteBuffer SetEncoding(string name) {
            this.encoding = name;
            return this;
        }

        /// <summary>
        /// The existing array is reused only when it is strictly longer than count. Otherwise it is
        /// replaced by a clamped copy.
        /// </summary>
        internal ByteBuffer Set(byte[] data, int offset, int count) {
            bool fits = this.buffer.Length > count;
            if (fits) {
                JAA.c(data, offset, this.buffer, 0, count);
            } else {
                this.buffer = ByteArrays.Copy(data, offset, count);
            }
            this.length = count;
            return this;
        }

        internal ByteBuffer Set(byte[] data, int count) {
            return this.Set(data, 0, count);
        }

        internal ByteBuffer Set(byte[] data) {
            return this.Set(data, data.Length);
        }

        internal ByteBuffer SetText(string text) {
            return this.Set(LA.EQ(text, this.encoding));
        }

        internal ByteBuffer AppendText(string text) {
            return this.Append(LA.EQ(text, this.encoding));
        }

        internal ByteBuffer Append(byte[] data) {
            return this.Append(data, 0, data.Length);
        }

        /// <summary>
        /// The third argument is an end index, not a count, so count = end - start. A null array is
        /// ignored here, but Append(byte[]) reads data.Length before it gets here.
        /// </summary>
        internal ByteBuffer Append(byte[] data, int start, int end) {
            if (data != null) {
                int count = end - start;
                this.EnsureCapacity(count);
                JAA.c(data, start, this.buffer, this.length, count);
                this.length += count;
            }
            return this;
        }

        /// <summary>
        /// Grows to the needed size plus a quarter. For example, length 250 with 20 more bytes
        /// needs 270, which is over 256, so a 337-byte array is made and the 250 valid bytes are
        /// copied.
        /// </summary>
        private void EnsureCapacity(int extra) {
            int needed = this.length + extra;
            if (this.buffer.Length < needed) {
                byte[] larger = new byte[needed + needed / 4];
                JAA.c(this.buffer, 0, larger, 0, this.length);
                this.buffer = larger;
            }
        }

        internal byte[] ToArray() {
            byte[] result = new byte[this.length];
            JAA.c(this.buffer, 0, result, 0, this.length);
            return result;
        }

        /// <summary>
        /// The end index is exclusive, so the result holds end - start bytes.
        /// </summary>
        internal byte[] GetRange(int start, int end) {
            byte[] result = new byte[end - start];
            JAA.c(this.buffer, start, result, 0, end - start);
            return result;
        }

        internal int GetLength() {
            return this.length;
        }

        /// <summary>
        /// Only the first length bytes are decoded. Failures are wrapped with code
        /// "CustomByteBuffer2".
        /// </summary>
        public string GetString() {
            try {
                return LA.F(this.buffer, 0, this.length, this.encoding);
            } catch (Exception ex) {
                throw new RSBException("CustomByteBuffer2", LA.hx(ex), ex);
            }
        }
    }

    /// <summary>
    /// Skips null chunks before they reach ByteBuffer.Append(byte[]), which would dereference them.
    /// </summary>
    internal class ByteCollector {
        private ByteBuffer buffer = new ByteBuffer();

        public void Append(byte[] data) {
            if (data != null) {
                this.buffer.Append(data);
            }
        }

        public byte[] ToArray() {
            return this.buffer.ToArray();
        }

        public int GetLength() {
            return this.buffer.GetLength();
        }
    }

    /// <summary>
    /// Editable text over a JqO. Several edits, such as Trim, Skip and SetLength, work by cutting
    /// out a range and resetting the text with SetText.
    /// </summary>
    internal class TextBuffer {
        private JqO text;

        public TextBuffer() {
            this.text = new JqO();
        }

        /// <summary>
        /// The old content is cleared first. A value accepted by LA.Gh leaves the buffer empty.
        /// </summary>
        public void SetText(string value) {
            this.text.Q(0);
            if (!LA.Gh(value)) {
                this.text.Pu(value);
            }
        }

        public void CopyFrom(TextBuffer other) {
            this.SetText(other.GetText());
        }

        public void Clear() {
            this.text.Q(0);
        }

        public string GetText() {
            return text.ToString();
        }

        public int ToInt() {
            return LA.LQ(text.ToString(), 0);
        }

        public byte[] ToBytes() {
            return this.ToAsciiBytes(this.GetText());
        }

        public int GetLength() {
            return this.text.i();
        }

        /// <summary>
        /// A prefix longer than the text gives false before any comparison, and an empty prefix
        /// gives true. EndsWith compares the last suffix.Length characters the same way.
        /// </summary>
        public bool StartsWith(string prefix) {
            if (prefix.Length > this.text.i()) {
                return false;
            }
            for (int i = 0; i < prefix.Length; i++) {
                if (prefix[i] != this.text.c(i)) {
                    return false;
                }
            }
            return true;
        }

        public bool EndsWith(string suffix) {
            if (suffix.Length > this.text.i()) {
                return false;
            }
            int start = this.text.i() - suffix.Length;
            for (int j = start; j < this.text.i(); j++) {
                if (suffix[j - start] != this.text.c(j)) {
                    return false;
                }
            }
            return true;
        }

        public void Trim() {
            this.Trim(' ');
        }

        /// <summary>
        /// Removes the given character from both ends. The left loop stops at the end of the
        /// text, so text made only of that character becomes empty.
        /// </summary>
        public void Trim(char value) {
            int i;
            for (i = 0; i < this.GetLength() && this.CharAt(i) == value; i++) {
            }
            this.Skip(i);
            for (i = this.GetLength(); i > 0 && this.CharAt(i - 1) == value; i--) {
            }
            this.SetLength(i);
        }

        public void Append(string value) {
            this.text.Pu(value);
        }

        public void Append(int value) {
            this.text.Pu(string.Concat(value));
        }

        public void Append(long value) {
            this.text.Pu(string.Concat(value));
        }

        public char CharAt(int position) {
            return text.c(position);
        }

        public void Append(char value) {
            this.text.Pu(value);
        }

        public void TakeFrom(int start) {
            this.SetText(JqD.n(this.text, start));
        }

        public void TakeRange(int start, int end) {
            this.SetText(JqD.c(this.text, start, end));
        }

        public bool HasSuffix(string suffix) {
            return LA.NN(text.ToString(), suffix);
        }

        public bool EqualsText(string other) {
            return LA.NL(text.ToString(), other);
        }

        public int IndexOf(string value) {
            return text.e(value);
        }

        public int IndexOf(string value, int start) {
            return text.i(value, start);
        }

        public int IndexOf(char value, int start) {
            return text.i(string.Concat(value), start);
        }

        public int LastIndexOf(string value) {
            return text.R(value);
        }

        public int LastIndexOf(char value) {
            return this.LastIndexOf(string.Concat(value));
        }

        public string ToUpper() {
            return text.ToString().ToUpper();
        }

        /// <summary>
        /// Replaces only the first match. Nothing changes when there is no match.
        /// </summary>
        public void Replace(string oldValue, string newValue) {
            int pos = this.text.e(oldValue);
            if (pos >= 0) {
                this.text.v(pos, pos + oldValue.Length, newValue);
            }
        }

        /// <summary>
        /// Shortening keeps the first length characters, and lengthening pads with spaces. For
        /// example, "ab" with length 4 becomes "ab" followed by two spaces.
        /// </summary>
        public void SetLength(int length) {
            if (this.GetLength() == length) {
                return;
            }
            if (this.GetLength() > length) {
                this.TakeRange(0, length);
            } else {
                for (int i = this.GetLength(); i < length; i++) {
                    this.Append(' ');
                }
            }
        }

        /// <summary>
        /// Counts larger than the text are clamped, so Skip(10) on "abc" leaves it empty.
        /// </summary>
        public void Skip(int count) {
            if (count > this.GetLength()) {
                count = this.GetLength();
            }
            this.TakeFrom(count);
        }

        public void AppendUrlEncoded(string value) {
            this.Append(LA.Gx(value));
        }

        public void AppendEscaped(string value) {
            this.Append(LA.GW(value));
        }

        public void AppendEncoded(string value) {
            this.Append(LA.Gv(value));
        }

        /// <summary>
        /// Makes one byte per character by a plain cast, so the array has as many bytes as the text
        /// has characters.
        /// </summary>
        private byte[] ToAsciiBytes(string value) {
            byte[] result = new byte[value.Length];
            for (int i = 0; i < value.Length; i++) {
                result[i] = (byte)value[i];
            }
            return result;
        }
    }

    /// <summary>
    /// A plain holder for three strings, with no checks.
    /// </summary>
    internal class StringTriple {
        public string First;

        public string Second;

        public string Third;

        public StringTriple() {
        }

        public StringTriple(string first, string second, string third) {
            this.First = first;
            this.Second = second;
            this.Third = third;
        }
    }

    /// <summary>
    /// A list of strings whose reads never fail. Add, SetSize and Insert return 0 in every case.
    /// </summary>
    internal class StringList {
        private JAL items = new JAL();

        /// <summary>
        /// An index out of range, or a null entry, gives an empty string rather than an exception.
        /// </summary>
        public string Get(int index) {
            bool outOfRange = index < 0 || index >= this.items.m();
            string result;
            if (outOfRange) {
                result = "";
            } else if (this.items.l(index) == null) {
                result = "";
            } else {
                result = this.items.l(index).ToString();
            }
            return result;
        }

        public int Add(string value) {
            this.items.w(value);
            return 0;
        }

        public int SetSize(int size) {
            this.items.y(size);
            return 0;
        }

        /// <summary>
        /// items.l is passed the value first and the index second.
        /// </summary>
        public int Insert(int index, string value) {
            this.items.l(value, index);
            return 0;
        }

        public int GetCount() {
            return this.items.m();
        }

        public void Clear() {
            this.items.y(0);
        }

        /// <summary>
        /// Any text that int.Parse rejects gives 0. This includes the empty string that Get returns
        /// for a bad index.
        /// </summary>
        public int GetInt(int index) {
            int result;
            try {
                result = int.Parse(this.Get(index));
            } catch (Exception) {
                result = 0;
            }
            return result;
        }
    }
}
