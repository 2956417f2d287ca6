/*
 * Calls the Sugar CRM REST API and turns its JSON replies into output rows on a kSt context.
 * SendRequest attaches an oauth-token header. The token comes from the authtoken input or from
 * GetAccessToken, which first looks for a cached token before logging in with a password grant.
 * The cache is OAuthSettings.txt under oauthsettingslocation, or the static SharedTokens table
 * when that input is not set. ProcessResponse then parses the reply, driving the On* callbacks
 * that track path and depth and pass each record's fields to the context. Create, Update, Delete
 * and Get build a module URL and pick the verb, while MetadataConnector reads module and field
 * lists.
 */
using System;
using System.Collections;
using Labels;

namespace Labels
{
    /// <summary>
    /// The instance fields below are parse state, updated by ProcessResponse and the On* callbacks.
    /// The token cache and its lock are static and shared by all connectors.
    /// </summary>
    internal class SugarCrmConnectorBase : JD {
        /// <summary>
        /// Set by ProcessResponse so the callbacks know which context receives the fields they
        /// collect.
        /// </summary>
        private kSt currentContext;
        /// <summary>
        /// Callbacks store a kSC here instead of throwing it out of the parser. ProcessResponse
        /// rethrows it once the parse returns.
        /// </summary>
        private kSC parseError;
        /// <summary>
        /// Collects the text of the current element. OnData appends to it, and OnEndElement clears
        /// it after each named element, so it holds one field's value at a time.
        /// </summary>
        protected internal kaa valueBuilder = new kaa();
        
        /// <summary>
        /// Keeps the /json/next_offset value unless that value was -1. While non-empty, it is
        /// written as rows@next at the end of each record.
        /// </summary>
        private string nextOffset = "";
        
        /// <summary>
        /// Lower-cased path of the open elements, each name followed by a slash. It starts at / so
        /// that the root json element gives /json/.
        /// </summary>
        private string currentPath = "/";
        
        /// <summary>
        /// Once both this and offsetRead are true, every callback returns at once and the rest of
        /// the reply is ignored.
        /// </summary>
        private bool recordsRead = false;
        
        private bool offsetRead = false;
        
        /// <summary>
        /// True between the start and the end of /json/records/.
        /// </summary>
        private bool inRecords = false;
        
        /// <summary>
        /// Set once any field has been passed to the context. A record end calls xH only when this
        /// is set.
        /// </summary>
        private bool rowWritten = false;
        
        /// <summary>
        /// Name of the depth-3 element whose value is being collected, or empty between fields.
        /// </summary>
        private string currentTable = "";
        
        private bool nestedElement = false;
        
        /// <summary>
        /// Accumulates "name": "value" pairs for child elements of the current field. When
        /// non-empty at the field's end, it is emitted wrapped in braces instead of the plain
        /// value.
        /// </summary>
        private kaa properties = new kaa();
        
        /// <summary>
        /// Starts at -1 so the root element's begin brings it to 0. Keys directly under /json/ then
        /// sit at depth 1, record items at 2 and their fields at 3.
        /// </summary>
        private int depth = -1;
        
        public SugarCrmConnectorBase() {
        }
        
        /// <summary>
        /// Returns the raw reply body, but only when the reply has no content type or has
        /// application/json. The verb is upper-cased first, so get and GET behave the same. POST,
        /// PUT and DELETE pass body to pS and log it at level 3 before the call, while GET sends no
        /// body. The finally block calls v() on the kwt whenever N() is false, after success and
        /// failure alike.
        /// </summary>
        public string SendRequest(kSt context, string url, string body, string method) {
            kwt http = new kwt(context.nz());
            // An authtoken input skips the token lookup entirely. Without it, the token comes from
            // the cache or a fresh login.
            string token = (context.xd("authtoken") == null) ? this.GetAccessToken(context) : context.xd("authtoken");
            if (knC.tp(token)) {
                throw new kSC("Sugar CRM Error", "Failed to retrieve an access token from Sugar CRM.");
            }
            http.G("oauth-token", token);
            try {
                try {
                    method = method.ToUpper();
                    if (method.Equals("GET")) {
                        http.pH(url);
                    }
                    else {
                        if (method.Equals("POST")) {
                            http.pS(body);
                            this.LogMessage(context, "Request: " + body, 3);
                            http.pF(url);
                        }
                        else {
                            if (method.Equals("PUT")) {
                                http.pS(body);
                                this.LogMessage(context, "Request: " + body, 3);
                                http.pn(url);
                            }
                            else {
                                if (method.Equals("DELETE")) {
                                    http.pS(body);
                                    this.LogMessage(context, "Request: " + body, 3);
                                    http.px(url);
                                }
                                else {
                                    throw new kSC("Sugar CRM Error", "Invalid HTTP method: [" + method + "].");
                                }
                            }
                        }
                    }
                }
                catch (kSC ex) {
                    // On a failed call, the reply body and status are read back for the error
                    // message. If reading them fails too, both messages are joined into one kSC.
                    string response = "";
                    string status = "500 - Unknown";
                    try {
                        response = http.o();
                        status = http.t();
                        this.LogMessage(context, "Error Response: " + response, 3);
                    }
                    catch (kSC inner) {
                        throw new kSC("Sugar CRM Error", ex.Message + " " + inner.Message);
                    }
                    // A non-JSON error reply is reported as such before any attempt to parse it.
                    if (((http.I() != null) && !http.I().Equals("application/json"))) {
                        throw new kSC("Sugar CRM Error", "Invalid JSON response. Please check that your SugarCRM version is 7.0 or later.");
                    }
                    // ThrowServerError throws on every path, so control never falls through to the
                    // code after the try.
                    this.ThrowServerError(response, status);
                }
            }
            finally {
                if (!http.N()) {
                    http.v();
                }
            }
            // The same content-type check applies to a successful reply.
            if (((http.I() != null) && !http.I().Equals("application/json"))) {
                throw new kSC("Sugar CRM Error", "Invalid JSON response. Please check that your SugarCRM version is 7.0 or later.");
            }
            string result = http.o();
            return result;
        }
        
        /// <summary>
        /// Throws on every path and never returns. A reply that the Ji parse rejects is reported
        /// raw as Server error: [&lt;status&gt; &lt;response&gt;]. When both /json/error/ and
        /// /json/error_message/ exist, their values form the message. A dedicated hint is added
        /// when the reply text contains the invalid access token phrase in any letter case. A JSON
        /// reply lacking either key falls back to the raw form.
        /// </summary>
        public void ThrowServerError(string response, string status) {
            Ji json = new Ji();
            json = new Ji();
            json.a(true);
            try {
                json.G(response);
            }
            catch (System.Exception) {
                throw new kSC("SugarCRMException", "Server error: [" + status + " " + response + "]");
            }
            if ((json.l("/json/error/") && json.l("/json/error_message/"))) {
                json.b("/json/error/");
                string error = json.s();
                json.b("/json/error_message/");
                string message = json.s();
                if (response.ToLower().Contains("the access token provided is invalid")) {
                    throw new kSC("SugarCRMException", "Invalid token error: Please try setting the AuthSettings property to avoid this error. Message details: " + error + ": " + message);
                }
                throw new kSC("SugarCRMException", "Server error: " + error + ": " + message);
            }
            throw new kSC("SugarCRMException", "Server error: [" + status + " " + response + "]");
        }
        
        /// <summary>
        /// Parses the reply once, with this object given to json.R, and the callbacks below record
        /// errors in parseError instead of throwing. That is why parseError is checked after G
        /// returns. Any kSC, whether from the parse or rethrown, is rewrapped as
        /// SugarCRMCoreException with the same message. A reply that knC.tp rejects is refused
        /// before parsing.
        /// </summary>
        public void ProcessResponse(string response, kSt context) {
            if (knC.tp(response)) {
                throw new kSC("Sugar CRM Error", "There was a problem getting the response from Sugar CRM.  Response is null or empty.");
            }
            try {
                // Must be set before the parse, because OnEndElement passes fields into this
                // context.
                this.currentContext = context;
                Ji json = new Ji();
                json = new Ji();
                json.a(false);
                json.R(this);
                json.G(response);
                if ((this.parseError != null)) {
                    throw this.parseError;
                }
            }
            catch (kSC ex) {
                throw new kSC("SugarCRMCoreException", ex.Message);
            }
        }
        
        /// <summary>
        /// Returns a token for the credentials in the context, either cached or from a
        /// password-grant login at the oauth2/token endpoint. The clientid input defaults to sugar,
        /// and user, password and url are required. The cache key is user, password, clientid and
        /// clientsecret concatenated, so a change to any one of them misses the cache and logs in
        /// again.
        /// </summary>
        public string GetAccessToken(kSt context) {
            object lockObject;
            kuC settings;
            settings = context.xL();
            // The password and user entries are passed to FL with null before the kwt is built
            // from these settings.
            knC.LL(context.nz(), settings, false);
            settings.FL("password", null);
            settings.FL("user", null);
            kwt http = new kwt(settings);
            string token = "";
            string user = context.xd("user");
            string password = context.xd("password");
            string clientId = (context.xd("clientid") == null) ? "sugar" : context.xd("clientid");
            string clientSecret = context.xd("clientsecret");
            string url = context.xd("url");
            string settingsLocation = context.xd("oauthsettingslocation");
            string logFile = context.xd("logfile");
            if ((knC.tp(user) || knC.tp(password) || knC.tp(clientId))) {
                throw new kSC("SugarCRMCoreException", "User and Password must be set to connect to Sugar CRM.");
            }
            if (knC.tp(url)) {
                throw new kSC("SugarCRMCoreException", "The URL must be set for all requests to Sugar CRM");
            }
            // TokenLock is held across the cache check, the login and the store. Concurrent
            // callers therefore wait and then find the cached token instead of each logging in.
            // Monitor is re-entrant, which lets StoreSharedToken and RemoveSharedToken take the
            // same lock again inside this block.
            System.Threading.Monitor.Enter(lockObject = TokenLock);
            try {
                token = this.GetCachedToken(user + password + clientId + clientSecret, settingsLocation, logFile);
                if (!knC.tp(token)) {
                    return token;
                }
                // Each value is escaped with knC.rB before it is placed into the template. The
                // clientsecret first goes through knC.ra with "" as its second argument.
                string template = "\"grant_type\":\"password\",\r\n\"client_id\":\"{0}\",\r\n\"client_secret\":\"{1}\",\r\n\"username\":\"{2}\",\r\n\"password\":\"{3}\",\r\n\"platform\":\"base\"\r\n";
                http.pS("{\r\n" + knC.rH(template, new string[] {
                            knC.rB(clientId, false),
                            knC.rB(knC.ra(clientSecret, ""), false),
                            knC.rB(user, false),
                            knC.rB(password, false)
                        }) + "}");
                http.pp("application/json");
                http.pq(true);
                try {
                    try {
                        // RestBaseUrl carries a {0} slot, and knC.rH receives it with the url
                        // input. The token is read from /json/access_token, mapped to the
                        // access_token column of the first row.
                        http.pF(knC.rH((RestBaseUrl + "/oauth2/token"), new string[] {
                                    url
                                }));
                        string response = http.o();
                        kFt reader = new kFt(context);
                        kXJ map = new kXJ();
                        map.w((object)"/json/access_token", (object)"access_token");
                        reader.I(map, new kXv<string>(), true);
                        reader.Q(response);
                        kuC row = reader.e().t(0);
                        token = row.SH("access_token");
                    }
                    catch (kSC ex) {
                        string response = "";
                        string status = "500 - Unknown";
                        try {
                            response = http.o();
                            status = http.t();
                            this.LogMessage(context, "Error Response: " + response, 3);
                        }
                        catch (kSC inner) {
                            throw new kSC("Sugar CRM Error", ex.Message + " " + inner.Message);
                        }
                        // A 404 status gets its own message. Any other status goes through
                        // ThrowServerError, which always throws.
                        if (((status != null) 
                                    && status.Contains("404"))) {
                            throw new kSC("SugarCRMCoreException", "Failed to authenticate with Sugar CRM: 404 Not Found - Please check that your SugarCRM version is 7.0 or later.");
                        }
                        this.ThrowServerError("Failed to authenticate with Sugar CRM. " + response, status);
                    }
                }
                finally {
                    if (!http.N()) {
                        http.v();
                    }
                }
                // When oauthsettingslocation is set, the token and a knO.G() stamp, joined by |,
                // go to OAuthSettings.txt there through knC.v. Otherwise they go into SharedTokens
                // under the credential key. GetCachedToken later splits this same token|stamp
                // form.
                if (!knC.tp(settingsLocation)) {
                    knC.v(context, token + "|" + knO.G(), knC.I(settingsLocation, "OAuthSettings.txt"), false);
                }
                else {
                    this.StoreSharedToken((user + password + clientId + clientSecret), token);
                }
            }
            finally {
                System.Threading.Monitor.Exit(lockObject);
            }
            return token;
        }
        
        /// <summary>
        /// Returns the cached token, or null when there is none or it has aged out. The stamp after
        /// | is parsed with knO.y and compared through now.C(...,2), and a result over 54 drops the
        /// token. The file branch coordinates access through a lock file next to OAuthSettings.txt,
        /// while the other branch reads SharedTokens. Every exception is caught and logged only
        /// when a log file is set, so a broken cache leads to a fresh login rather than a failure.
        /// </summary>
        private string GetCachedToken(string key, string settingsLocation, string logFile) {
            string token = null;
            knO now = knO.G();
            try {
                if (!knC.tp(settingsLocation)) {
                    object waitHandle = new object();
                    string settingsFile = "";
                    string lockFile = "";
                    try {
                        try {
                            settingsFile = knC.I(settingsLocation, "OAuthSettings.txt");
                            lockFile = knC.l(null, settingsFile);
                            long start;
                            start = kXt.t();
                            long timeout;
                            timeout = 60000L;
                            // Before waiting, a leftover .lock whose knC.v reading is more than
                            // 60000 below start is passed to knC.M.
                            if ((knC.v(settingsFile + ".lock") < (start - timeout))) {
                                knC.M(settingsFile + ".lock");
                            }
                            // Loops until knC.l returns a non-empty lock file name, calling knC.Ei
                            // with 50 on each pass. Once 60000 has passed since start, a .lock
                            // with a newer knC.v reading than start restarts the window. Otherwise
                            // the .lock goes to knC.M, and the next attempt can take it.
                            for (; lockFile.Equals(""); ) {
                                knC.Ei(waitHandle, 50, true);
                                if ((kXt.t() > (start + timeout))) {
                                    if ((knC.v(settingsFile + ".lock") > start)) {
                                        start = kXt.t();
                                    }
                                    else {
                                        knC.M(settingsFile + ".lock");
                                    }
                                }
                                lockFile = knC.l(null, settingsFile);
                            }
                            string content = knC.D(knC.I(settingsLocation, "OAuthSettings.txt"));
                            // Content without a | makes parts[1] throw. That exception is not a
                            // kSC, so after the finally the outer catch logs it and the method
                            // returns null.
                            string[] parts = knC.EA(content, false, "|");
                            if ((now.C(knO.y(parts[1]), 2) > 54)) {
                                ///expire access token
                                token = null;
                            }
                            else {
                                token = parts[0];
                            }
                        }
                        catch (kSC) {
                            ///does not exist
                            if ((logFile != null)) {
                                kCi.N(logFile).v(3, "The path '" + knC.I(settingsLocation, "OAuthSettings.txt") + "' does not exist.");
                            }
                        }
                    }
                    finally {
                        // Passes the lock file to knC.M whether or not the read succeeded, the
                        // same call used above on leftover locks.
                        knC.M(lockFile);
                    }
                }
                else {
                    ///shared access token
                    if (SharedTokens.ContainsKey((object)key)) {
                        ///check to see if it is expired 
                        string[] parts = knC.EA(SharedTokens.w((object)key).ToString(), false, "|");
                        // Same age test as the file branch. An aged-out entry is also removed from
                        // SharedTokens, so later lookups with this key miss as well.
                        if ((now.C(knO.y(parts[1]), 2) > 54)) {
                            ///expire access token
                            this.RemoveSharedToken(key);
                            token = null;
                        }
                        else {
                            token = parts[0];
                        }
                    }
                }
            }
            catch (System.Exception ex) {
                if ((logFile != null)) {
                    kCi.N(logFile).v(3, "Exception getting shared access token: " + knC.Np(ex));
                }
            }

            return token;
        }
        
        /// <summary>
        /// Replaces any earlier entry for the key with a token|stamp value in the form
        /// GetCachedToken splits.
        /// </summary>
        private void StoreSharedToken(string key, string token) {
            object lockObject;
            System.Threading.Monitor.Enter(lockObject = TokenLock);
            try {
                SharedTokens.w((object)key, (object)(token + "|" + knO.G()));
            }
            finally {
                System.Threading.Monitor.Exit(lockObject);
            }
        }
        
        /// <summary>
        /// Reached from inside GetAccessToken's locked block through GetCachedToken. The re-entrant
        /// lock lets it enter again.
        /// </summary>
        private void RemoveSharedToken(string key) {
            object lockObject;
            System.Threading.Monitor.Enter(lockObject = TokenLock);
            try {
                SharedTokens.Q(key);
            }
            finally {
                System.Threading.Monitor.Exit(lockObject);
            }
        }
        
        /// <summary>
        /// Writes only when the logfile input passes the knC.tp check. SendRequest logs request
        /// bodies and error replies at level 3, and GetAccessToken logs error replies at that
        /// level.
        /// </summary>
        public void LogMessage(kSt context, string message, int level) {
            string logFile = context.xd("logfile");
            if (!knC.tp(logFile)) {
                kCi.N(logFile).v(level, message);
            }
        }
        
        /// <summary>
        /// Names are lower-cased on both push and pop, so an element opened as Records is closed by
        /// records. Popping finds the last name/ and passes its index to kaO.J as the cut point.
        /// For example, popping records from /json/records/ finds index 6, the start of records/. A
        /// name that knC.tp rejects leaves the path as it is, and a pop that finds no match throws.
        /// </summary>
        private void UpdatePath(string name, bool remove) {
            if (knC.tp(name)) {
                return;
            }
            if (remove) {
                int index = currentPath.LastIndexOf(name.ToLower() + "/");
                if (index < 0) {
                    throw new kSC("SugarCRMError", "Updating XPath failed.");
                }
                currentPath = kaO.J(currentPath, 0, index);
            }
            else {
                currentPath = currentPath + name.ToLower() + "/";
            }
        }
        
        /// <summary>
        /// Pushes the element onto currentPath and depth, then classifies it. /json/records/ at
        /// depth 1 opens the records section. The first element opened inside records with no
        /// current field becomes currentTable. Any later element opened while a field is current
        /// sets nestedElement. An element whose name knC.tp rejects still counts toward depth, even
        /// though UpdatePath leaves the path alone.
        /// </summary>
        public void OnBeginElement(string name) {
            if ((this.recordsRead && this.offsetRead)) {
                return;
            }
            try {
                UpdatePath(name, false);
                depth++;
                if ((depth == 1) 
                            && currentPath.Equals("/json/records/")) {
                    inRecords = true;
                }
                else {
                    if (((inRecords == true) 
                                && currentTable.Equals(""))) {
                        currentTable = name;
                    }
                    else {
                        if ((currentTable.Equals("") == false)) {
                            this.nestedElement = true;
                        }
                    }
                }
            }
            catch (kSC ex) {
                this.parseError = ex;
            }
        }
        
        /// <summary>
        /// Classifies the end before depth drops, so each check sees the closing element's own
        /// depth. A depth-3 end matching currentTable, in any letter case, completes a field. The
        /// field's value is its collected child pairs if any, otherwise null for the literal text
        /// null, otherwise the text itself. Deeper ends with text add a pair to properties. An
        /// unnamed end at depth 2 closes a record. Depth-1 ends of next_offset and records set
        /// offsetRead and recordsRead.
        /// </summary>
        public void OnEndElement(string name) {
            if ((this.recordsRead && this.offsetRead)) {
                return;
            }
            try {
                if ((depth == 3) 
                            && currentTable.ToLower().Equals(name.ToLower())) {
                    string value = this.valueBuilder.ToString();
                    this.rowWritten = true;
                    if (this.properties.s() > 0) {
                        currentContext.Hq(currentTable, "{" + this.properties.ToString() + "}");
                    }
                    else {
                        if (value.Equals("null")) {
                            currentContext.Hq(currentTable, null);
                        }
                        else {
                            currentContext.Hq(currentTable, value);
                        }
                    }
                    currentTable = "";
                    this.properties.k(0);
                }
                else {
                    if (((depth > 3) 
                                && (this.valueBuilder.s() > 0))) {
                        //add to properties             
                        if (this.properties.s() > 0) {
                            this.properties.Sm(",");
                        }
                        // For example, children id 7 and name x of a field give the pairs "id":
                        // "7","name": "x", and the field's value becomes {"id": "7","name": "x"}.
                        this.properties.Sm(("\"" + knC.rB(name, false) 
                                        + ("\": \"" 
                                        + (knC.rB(this.valueBuilder.ToString(), false) + "\""))));
                    }
                    else {
                        // At a record's end, rows@next is added when an offset is known, and xH
                        // runs once any field has been written.
                        if (((depth == 2) 
                                    && name.Equals(""))) {
                            if (!knC.tp(nextOffset)) {
                                currentContext.Hq("rows@next", nextOffset);
                            }
                            if (this.rowWritten) {
                                currentContext.xH();
                            }
                            this.nestedElement = false;
                        }
                        else {
                            if (((depth == 1) 
                                        && currentPath.Equals("/json/next_offset/"))) {
                                if (!this.valueBuilder.ToString().Equals("-1")) {
                                    nextOffset = this.valueBuilder.ToString();
                                }
                                this.offsetRead = true;
                            }
                            else {
                                if (((depth == 1) 
                                            && currentPath.Equals("/json/records/"))) {
                                    this.recordsRead = true;
                                    inRecords = false;
                                }
                            }
                        }
                    }
                }
                // The decrement and pop come after the classification above, and they run on every
                // end that reaches this point.
                depth--;
                this.UpdatePath(name, true);
            }
            catch (kSC ex) {
                this.parseError = ex;
            }
            // The buffer is cleared after every named end, even one that recorded an error, but
            // not after an unnamed one.
            if (!name.Equals("")) {
                this.valueBuilder.k(0);
            }
        }
        
        /// <summary>
        /// Decodes the bytes with knC.rc as UTF-8 and appends them without one pair of enclosing
        /// quotes, so a JSON string and a bare number accumulate the same way. Errors go to
        /// parseError.
        /// </summary>
        public void OnData(byte[] data) {
            if ((this.recordsRead && this.offsetRead)) {
                return;
            }
            try {
                string text = knC.rc(data, "UTF-8");
                if ((text != null)) {
                    this.valueBuilder.Sm(this.StripQuotes(text));
                }
            }
            catch (kSC ex) {
                this.parseError = ex;
            }
        }
        
        /// <summary>
        /// Text is trimmed only when it both starts and ends with a double quote. Text quoted on
        /// one side only is returned unchanged.
        /// </summary>
        private string StripQuotes(string text) {
            string result;
            if ((text.StartsWith("\"") && text.EndsWith("\""))) {
                result = kaO.J(text, 1, (text.Length - 1));
            }
            else {
                result = text;
            }
            return result;
        }
        
        /// <summary>
        /// The callbacks from here on take no action, so comments, attributes, namespaces and
        /// similar events leave the parse state untouched.
        /// </summary>
        public void OnComment(int index, string text) {
        }
        
        public void OnProcessingInstruction(string name, int index, string value) {
        }
        
        public void OnWarning(int code, string message) {
        }
        
        public void OnPropertyValue(int index, string value) {
        }
        
        public void OnEntityReference(string name, string value) {
        }
        
        public void OnEvdeFen(string text) {
        }
        
        public void OnBoolArray(string name, bool[] values) {
        }
        
        public void OnNamespaceDeclaration(string name, string prefix, string uri, string localName, string value, bool isDefault) {
        }
        
        public void OnAttributeValue(string name, int index, string value) {
        }
        /// <summary>
        /// Included in the Create, Delete, Get and Update descriptions. MetadataConnector leaves it
        /// out.
        /// </summary>
        public static string NamespaceXml = "<ns prefix=\'sc\' name=\'http://www.melmetro.com/ns?AdWordsOps/v1/\' />";
        
        /// <summary>
        /// Declares user and password as required and clientid and clientsecret as optional.
        /// GetAccessToken falls back to sugar for clientid.
        /// </summary>
        public static string ConnectionInputs = "<input name=user            desc=\'The Sugar CRM User.\' required=\'true\' /><input name=password        desc=\'The password for the Sugar CRM User.\' required=\'true\' /><input name=clientid        desc=\'The consumer key if using OAuth Authentication.\' /><input name=clientsecret    desc=\'The consumer secret if using OAuth Authentication.\' />";
        
        /// <summary>
        /// Only MetadataConnector's description includes the module input.
        /// </summary>
        public static string ModuleInputs = "<input name=module          desc=\'The module (table) to get data for.\' />";
        
        public static string ExtraInputs = "";
        
        /// <summary>
        /// Static initializers run in textual order, so ConnectionInputs and ExtraInputs must stay
        /// declared above this field, or they would contribute nothing. It adds the timeout,
        /// firewall, proxy, logfile and sslcert inputs to the description of every connector.
        /// </summary>
        public static string AllInputs = ConnectionInputs + ExtraInputs + "<input name=\'timeout\'           desc=\'Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.\' default=\'60\' /><input name=\'firewall_server\'   desc=\'IP Address or host name of the firewall.\' source=\'firewall_host\' /><input name=\'firewall_port\'     desc=\'Port number of the firewall.\' source=\'firewall_port\' /><input name=\'firewall_user\'     desc=\'User ID used to authenticate with the firewall.\' source=\'firewall_user\' /><input name=\'firewall_password\' desc=\'Password used to authenticate with the firewall.\' source=\'firewall_password\' /><input name=\'firewall_type\'     desc=\'The type of the firewall.\' values=\'NONE,TUNNEL,SOCKS4,SOCKS5\' source=\'firewall_type\' default=\'NONE\'/><input name=\'proxy_server\'      desc=\'IP Address or host name of the proxy server used for the request.\' source=\'proxy_server\' /><input name=\'proxy_auto\'        desc=\'Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.\' source=\'proxy_auto\' value=\'TRUE,FALSE\' default=\'FALSE\' /><input name=\'proxy_port\'        desc=\'Port number of the proxy server.\' source=\'proxy_port\' /><input name=\'proxy_user\'        desc=\'User ID used to authenticate with the proxy server.\' source=\'proxy_user\' /><input name=\'proxy_password\'    desc=\'Password used to authenticate with the proxy server.\' source=\'proxy_password\' /><input name=\'proxy_authscheme\'  desc=\'The proxy server&apos;s authentication scheme.\'  values=\'BASIC, DIGEST, PROPRIETARY, NONE, NTLM\' def=\'BASIC\' /><input name=\'proxy_authtoken\'   desc=\'The proxy authentication token.\' /><input name=\'proxy_ssltype\'     desc=\'The proxy server&apos;s SSL type.\'  values=\'AUTO, ALWAYS, NEVER, TUNNEL\' def=\'AUTO\'/><input name=\'logfile\'           desc=\'The connector will log the exchange/transferred data to this file.\'/><input name=sslcert             desc=\'The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.\' def=\'TRUSTED\'/>";
        
        public static string ApiVersion = "v10";
        
        /// <summary>
        /// Relies on ApiVersion being initialized first, giving {0}/rest/v10. Callers append the
        /// module or endpoint path, and the {0} slot takes the url input.
        /// </summary>
        public static string RestBaseUrl = "{0}/rest/" + ApiVersion;
        
        public static string ProviderName = "MelmeTro";
        
        /// <summary>
        /// Maps the concatenated credentials to token|stamp strings for callers without
        /// oauthsettingslocation. Being static, it is shared by all instances and guarded by
        /// TokenLock.
        /// </summary>
        private static kXJ SharedTokens = new kXJ();
        
        /// <summary>
        /// One lock guards the whole token cache across every connector instance and both cache
        /// forms.
        /// </summary>
        private static object TokenLock = new object();
    }
    
    internal class CreateConnector : SugarCrmConnectorBase, Jy {
        /// <summary>
        /// Builds the XML description from the namespace and all inputs. The Delete, Get and Update
        /// connectors produce the same text.
        /// </summary>
        public string GetInfo() {
            kaa info = new kaa();
            info.Sm("<rsb:info desc=\'Gets the metadata for the Sugar CRM organization.\'>");
            info.Sm(NamespaceXml);
            info.Sm(AllInputs);
            info.Sm("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        /// <summary>
        /// Posts postdata to the module URL. For example, module Accounts gives
        /// {0}/rest/v10/Accounts before knC.rH receives the url input. A missing postdata stops the
        /// call before any request is made.
        /// </summary>
        public void Execute(kSt context) {
            string module = context.xd("module");
            string id = context.xd("id");
            string template = RestBaseUrl + "/" + module;
            string url = knC.rH(template, new string[] {context.xd("url")});
            string postData = context.xd("postdata");
            if (knC.tp(postData)) {
                throw new kSC("SugarCRMError", "No post data specified");
            }
            this.ProcessResponse(this.SendRequest(context, url, postData, "POST"), context);
        }

        public CreateConnector() {
        }
    }
    
    internal class DeleteConnector : SugarCrmConnectorBase, Jy {
        public string GetInfo() {
            kaa info = new kaa();
            info.Sm("<rsb:info desc=\'Gets the metadata for the Sugar CRM organization.\'>");
            info.Sm(NamespaceXml);
            info.Sm(AllInputs);
            info.Sm("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        /// <summary>
        /// Appends the id, giving {0}/rest/v10/&lt;module&gt;/&lt;id&gt;, and sends DELETE.
        /// postdata is still required.
        /// </summary>
        public void Execute(kSt context) {
            string module = context.xd("module");
            string id = context.xd("id");
            string template = RestBaseUrl + "/" + module;
            string url = knC.rH(template, new string[] {context.xd("url")});
            string postData = context.xd("postdata");
            if (knC.tp(postData)) {
                throw new kSC("SugarCRMError", "No post data specified");
            }
            this.ProcessResponse(this.SendRequest(context, (url + "/" + id), postData, "DELETE"), context);
        }

        public DeleteConnector() {
        }
    }
    
    /// <summary>
    /// Produces one output row per module, with TableName and a Fields JSON string describing that
    /// module's fields.
    /// </summary>
    internal class MetadataConnector : SugarCrmConnectorBase, Jy {
        private kSt metadataContext = null;
        
        protected internal kaa output = new kaa();
        
        protected internal bool includeAll = true;
        
        public string GetInfo() {
            kaa info = new kaa();
            info.Sm("<rsb:info desc=\'Gets the metadata for the Sugar CRM organization.\'>");
            info.Sm(AllInputs);
            info.Sm(ModuleInputs);
            info.Sm("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        /// <summary>
        /// One reply serves both passes. It is POSTed with no body to the metadata endpoint
        /// filtered to the module list and modules. It is read first for /json/full_module_list/
        /// and then again for each module's fields.
        /// </summary>
        public void Execute(kSt context) {
            this.metadataContext = context;
            string template = RestBaseUrl + "/metadata?type_filter=full_module_list,modules";
            string url = knC.rH(template, new string[] {context.xd("url")});
            string response = this.SendRequest(context, url, null, "POST");
            kXC<string> modules = new kXC<string>();
            kFt reader = new kFt(context);
            kXv<string> paths = new kXv<string>();
            paths.Add("/json/full_module_list/");
            reader.I(null, paths, true);
            reader.Q(response);
            kXv<kuC> rows = reader.e();
            // Fails when the module list yields no row.
            if (!(rows.s() >= 1)) {
                throw new kSC("SugarCRMException", "Failed to get moudle list from SugarCRM");
            }
            kuC moduleRow = rows.t(0);
            string[] keys = moduleRow.Sn("*");
            for (
            int index = 0; (index < keys.Length); 
            index++
            ) {
                string key = keys[index];
                // Keys ending in repeatelementorder or starting with _ are skipped. Every other
                // value is taken as a module name.
                if ((!key.EndsWith("repeatelementorder") && !key.StartsWith("_"))) {
                    modules.Add((object)moduleRow.SH(key));
                }
            }
            ///get fields of each module
            reader = new kFt(context);
            kXJ map = new kXJ();
            paths = new kXv<string>();
            System.Collections.IEnumerator enumerator = modules.GetEnumerator();
            try {
                for (
                ; enumerator.MoveNext(); 
                ) {
                    string module = (string)enumerator.Current;
                    // Each module maps the path /json/modules/<name>/fields to a column named
                    // after the module; for example, /json/modules/Accounts/fields maps to
                    // Accounts.
                    map.w((object)("/json/modules/" + (module + "/fields")), (object)module);
                }
            }
            finally {
                System.IDisposable disposable = enumerator as System.IDisposable;
                if ((disposable != null)) {
                    disposable.Dispose();
                }
            }
            reader.t(map);
            reader.J(false);
            reader.I(null, paths, false);
            reader.Q(response);
            kuC fieldsRow = reader.e().t(0);
            keys = fieldsRow.Sn("*");
            for (
            int index = 0; (index < keys.Length); 
            index++
            ) {
                string key = keys[index];
                string fields = fieldsRow.SH(key);
                kFt fieldReader = new kFt(context);
                kXv<string> fieldPaths = new kXv<string>();
                fieldPaths.Add("/json/*");
                fieldReader.I(null, fieldPaths, true);
                fieldReader.Q(fields);
                fields = this.BuildFieldsJson(fieldReader.e());
                // A module whose fields are all skipped by BuildFieldsJson produces no output row.
                if (fields != null) {
                    context.Hq("TableName", moduleRow.SH(key));
                    context.Hq("Fields", fields);
                    context.xH();
                }
            }
        }
        
        /// <summary>
        /// Builds an object keyed field0, field1 and onward. Each entry has name, datatype,
        /// description, isNullable, isReadOnly, columnsize and id_name, each a quoted string
        /// escaped with knC.rB and empty when missing. Fields with no name, a name starting with _,
        /// or any relationship value are skipped without using a number, so the keys stay
        /// contiguous. Returns null when nothing is emitted.
        /// </summary>
        private string BuildFieldsJson(kXv<kuC> fields) {
            kaa json = new kaa();
            int count = 0;
            json.Sm("{");
            kXy<kuC> iterator = fields.o();
            try {
                while (iterator.MoveNext()) {
                    kuC field = iterator.Current;
                    string name = field.SH("name");
                    if (((name == null) 
                                || name.StartsWith("_"))) {
                        continue;
                    }
                    else {
                        if ((field.SH("relationship") != null)) {
                            continue;
                        }
                        // One pair of surrounding quotes is removed before escaping, as
                        // StripQuotes does for parsed values.
                        if ((name.StartsWith("\"") && name.EndsWith("\""))) {
                            name = kaO.J(name, 1, (name.Length - 1));
                        }
                        string type = field.SH("type");
                        string comment = field.SH("comment");
                        string isNull = field.SH("isnull");
                        string readOnly = field.SH("readonly");
                        string length = field.SH("len");
                        string idName = field.SH("id_name");
                        ///encode special chars
                        name = knC.rB(name, false);
                        if (!knC.tp(type)) {
                            type = knC.rB(type, false);
                        }
                        else {
                            type = "";
                        }
                        if (!knC.tp(comment)) {
                            comment = knC.rB(comment, false);
                        }
                        else {
                            comment = "";
                        }
                        if (!knC.tp(isNull)) {
                            isNull = knC.rB(isNull, false);
                        }
                        else {
                            isNull = "";
                        }
                        if (!knC.tp(readOnly)) {
                            readOnly = knC.rB(readOnly, false);
                        }
                        else {
                            readOnly = "";
                        }
                        if (!knC.tp(length)) {
                            length = knC.rB(length, false);
                        }
                        else {
                            length = "";
                        }
                        if (!knC.tp(idName)) {
                            idName = knC.rB(idName, false);
                        }
                        else {
                            idName = "";
                        }
                        if ((json.s() > 1)) {
                            json.Sm(",");
                        }
                        // For example, a first kept field named id of type id gives "field0":
                        // {"name": "id","datatype": "id",...}.
                        json.Sm(("\"field" + (count + ("\": {"))));
                        json.Sm(("\"name\": \"" + (name + "\",")));
                        json.Sm(("\"datatype\": \"" + (type + "\",")));
                        json.Sm(("\"description\": \"" + (comment + "\",")));
                        json.Sm(("\"isNullable\": \"" + (isNull + "\",")));
                        ///needed for edit.
                        json.Sm(("\"isReadOnly\": \"" + (readOnly + "\",")));
                        json.Sm(("\"columnsize\": \"" + (length + "\",")));
                        ///needed for queries to know field is an id for a relationship
                        json.Sm(("\"id_name\": \"" + (idName + "\"")));
                        json.Sm("}");
                        count++;
                    }
                }
            }
            finally {
                if ((iterator != null)) {
                    ((System.IDisposable)iterator).Dispose();
                }
            }
            json.Sm("}");
            string result = ((count > 0) ? json.ToString() : null);
            return result;
        }

        public MetadataConnector() {
        }
    }
    
    internal class GetConnector : SugarCrmConnectorBase, Jy {
        public string GetInfo() {
            kaa info = new kaa();
            info.Sm("<rsb:info desc=\'Gets the metadata for the Sugar CRM organization.\'>");
            info.Sm(NamespaceXml);
            info.Sm(AllInputs);
            info.Sm("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        /// <summary>
        /// Builds one of two request shapes. A filter input switches to POST on
        /// {0}/rest/v10/&lt;module&gt;/filter with a JSON body. Otherwise the call is a GET to the
        /// module, or to one record when id is set, with a query string.
        /// </summary>
        public void Execute(kSt context) {
            string module = context.xd("module");
            string id = context.xd("id");
            string template = RestBaseUrl + "/" + module;
            string url = knC.rH(template, new string[] {context.xd("url")});
            if (!knC.tp(context.xd("filter"))) {
                // The filter text becomes the start of the body, and the other options are
                // appended as "key":"value" pairs escaped with knC.rB. For example, filter F with
                // offset 20 and max_num 5 becomes {F,"offset":"20","max_num":"5"}.
                kaa filter = new kaa(context.xd("filter"));
                if (!knC.tp(context.xd("offset"))) {
                    if ((filter.s() > 0)) {
                        filter.Sm(",");
                    }
                    filter.Sm(("\"offset\":\"" + (knC.rB(context.xd("offset"), false) + "\"")));
                }
                if (!knC.tp(context.xd("max_num"))) {
                    if ((filter.s() > 0)) {
                        filter.Sm(",");
                    }
                    filter.Sm(("\"max_num\":\"" + (knC.rB(context.xd("max_num"), false) + "\"")));
                }
                if (!knC.tp(context.xd("order_by"))) {
                    if ((filter.s() > 0)) {
                        filter.Sm(",");
                    }
                    filter.Sm(("\"order_by\":\"" + (knC.rB(context.xd("order_by"), false) + "\"")));
                }
                if (!knC.tp(context.xd("fields"))) {
                    if ((filter.s() > 0)) {
                        filter.Sm(",");
                    }
                    filter.Sm(("\"fields\":\"" + (knC.rB(context.xd("fields"), false) + "\"")));
                }
                this.ProcessResponse(this.SendRequest(context, (url + "/filter"), ("{" + (filter.ToString() + "}")), "POST"), context);
            }
            else {
                kaa query = new kaa();
                if (!knC.tp(id)) {
                    url = url + "/" + id;
                }
                if (!knC.tp(context.xd("offset"))) {
                    // offset is the first parameter, so the buffer is still empty here and ? is
                    // what gets added.
                    if ((query.s() > 0)) {
                    }
                    else {
                        query.Sm("?");
                    }
                    query.Sm(("offset=" + context.xd("offset")));
                }
                if (!knC.tp(context.xd("max_num"))) {
                    if ((query.s() > 0)) {
                        query.Sm("&");
                    }
                    else {
                        query.Sm("?");
                    }
                    query.Sm(("max_num=" + context.xd("max_num")));
                }
                if (!knC.tp(context.xd("order_by"))) {
                    if ((query.s() > 0)) {
                        query.Sm("&");
                    }
                    else {
                        query.Sm("?");
                    }
                    // order_by and fields pass through knC.tC, while offset and max_num are added
                    // as given. For example, offset 20 and max_num 5 give ?offset=20&max_num=5.
                    query.Sm(("order_by=" + knC.tC(context.xd("order_by"))));
                }
                if (!knC.tp(context.xd("fields"))) {
                    if ((query.s() > 0)) {
                        query.Sm("&");
                    }
                    else {
                        query.Sm("?");
                    }
                    query.Sm(("fields=" + knC.tC(context.xd("fields"))));
                }
                this.ProcessResponse(this.SendRequest(context, (url + query.ToString()), null, "GET"), context);
            }
        }

        public GetConnector() {
        }
    }
    
    internal class UpdateConnector : SugarCrmConnectorBase, Jy {
        public string GetInfo() {
            kaa info = new kaa();
            info.Sm("<rsb:info desc=\'Gets the metadata for the Sugar CRM organization.\'>");
            info.Sm(NamespaceXml);
            info.Sm(AllInputs);
            info.Sm("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        /// <summary>
        /// Uses the same module/id URL as DeleteConnector, sent with PUT and a required postdata
        /// body.
        /// </summary>
        public void Execute(kSt context) {
            string module = context.xd("module");
            string id = context.xd("id");
            string template = RestBaseUrl + "/" + module;
            string url = knC.rH(template, new string[] {context.xd("url")});
            string postData = context.xd("postdata");
            if (knC.tp(postData)) {
                throw new kSC("SugarCRMError", "No post data specified");
            }
            this.ProcessResponse(this.SendRequest(context, (url + "/" + id), postData, "PUT"), context);
        }

        public UpdateConnector() {
        }
    }
    
    internal class RandomSource {
        
        private static System.Random Generator = new System.Random();
    }
    
    internal class Placeholder {
        
        public Placeholder() {
        }
    }
    
    internal class StaticUtility {
        
        private StaticUtility() {
        }
    }
}
