/*
 * Holds the state of one HTTP request and its response for subclasses to act on. Callers fill in
 * URL, headers, form fields, query parameters, credentials, proxy and timing settings through the
 * setters. A verb method then stores the method name, and optionally the URL, before calling the
 * subclass's Send and returning GetResponseText. This class only reads out ResponseHeaders and
 * ResponseTrailers and never fills them. Reset clears just the per-request collections and
 * FinalUrl, so credentials, proxy settings and timeouts carry over between requests on one
 * instance.
 */
namespace ODataConnector {
    internal abstract class HttpRequestBase : IHttpRequest {
        /// <summary>
        /// Set by nothing in this class; it is left for subclasses to assign and use.
        /// </summary>
        protected internal ReaderContext Context;
        /// <summary>
        /// Every verb method calls this after storing HttpMethod and, where given, Url. A
        /// subclass's Send therefore sees those values already in place.
        /// </summary>
        protected internal abstract void Send();
        public abstract void SetHeader(string name, string value);
        public abstract string GetStatusLine();
        public abstract string GetErrorText();
        public abstract int GetStatusCode();
        public abstract string GetStatusDescription();
        public abstract string GetResponseText();
        public abstract byte[] GetResponseBytes();
        public abstract System.IO.Stream GetResponseStream();
        protected internal string Url = null;
        protected internal NameValueList Headers = new NameValueList();
        protected internal string[] PreserveKeys = null;
        protected internal string[] Excluded = null;
        protected internal string[] Filters = null;
        protected internal string UserName = null;
        protected internal string Password = null;
        protected internal string ContentType = "";
        protected internal string Prefix = "";
        protected internal string Suffix = "";
        protected internal string Separator = "";
        protected internal string Accept = null;
        /// <summary>
        /// Kept as the string "false" rather than a bool; no setter in this class changes it.
        /// </summary>
        protected internal string AllowAutoRedirect = "false";
        /// <summary>
        /// Starts at -1 and is changed only through SetMaxRedirects, which stores any int
        /// unchecked.
        /// </summary>
        protected internal int MaxRedirects = -1;
        protected internal string Referer = null;
        protected internal string Host = null;
        protected internal string RequestBody = null;
        protected internal string Endpoint = null;
        protected internal string DecompressionMode = "auto";
        protected internal string ProxyAddress = null;
        protected internal int ProxyPort = -1;
        protected internal string CookieHeader = null;
        protected internal string Authorization = null;
        protected internal string ClientCertificate = null;
        protected internal NameValueList QueryParameters = new NameValueList();
        /// <summary>
        /// Defaults to 60; SetTimeoutSeconds stores any value, including zero or negatives, without
        /// checking.
        /// </summary>
        protected internal int TimeoutSeconds = 60;
        protected internal string Culture = null;
        /// <summary>
        /// Written only through SetFinalUrl, or ChangeUrl which calls it, and cleared by Reset.
        /// ResolveUrl prefers it over the encoded form fields when it is non-empty.
        /// </summary>
        protected internal string FinalUrl = null;
        protected internal string Identity = null;
        /// <summary>
        /// Holds the lowercase verb name set by the verb methods. Upload stores "upload", which is
        /// not an HTTP method itself.
        /// </summary>
        protected internal string HttpMethod = null;
        protected internal string StatusMessage = null;
        protected internal byte[] RawContent = null;
        protected internal bool KeepAlive = true;
        protected internal NameValueList ResponseHeaders = new NameValueList();
        protected internal NameValueList ResponseTrailers = new NameValueList();
        /// <summary>
        /// Both byte buffers start as empty arrays rather than null, so a length check works before
        /// any request runs.
        /// </summary>
        protected internal byte[] PayloadBytes = new byte[0];
        protected internal byte[] ResponseBytes = new byte[0];
        protected internal NameValueList FormFields = new NameValueList();
        protected internal string FormBoundary = null;
        protected internal byte[] FormFileContent = null;
        /// <summary>
        /// Only SetProtocolVersion narrows this, to "1.0" or "1.1"; the field itself can still be
        /// assigned other text directly.
        /// </summary>
        protected internal string ProtocolVersion = "1.1";
        protected internal string RequestKind = "URL";
        protected internal string SoapAction = null;
        protected internal bool AutoCompress = true;
        protected internal string Encoding = "utf-8";
        protected internal string ProxyBypass = null;
        protected internal string UserAgent = "";
        protected internal string AcceptEncoding = "";
        protected internal string CertificatePassword = null;
        protected internal ProxyConfig ProxyConfig = null;
        protected internal string ProxyUserName = null;
        protected internal int MaxAttempts = 1;
        protected internal string ProxyPassword = null;
        protected internal string ProxyDomain = null;
        protected internal bool Streaming = false;
        /// <summary>
        /// Builds a key=value string from every entry in the list, separated by "&amp;". Keys are
        /// written as they are, while each value first goes through DelimitedListParser.yi. Fields
        /// a=1 and b=2 give "a=" + yi("1") + "&amp;b=" + yi("2"). An empty list gives "".
        /// </summary>
        protected internal string EncodeForm(NameValueList fields) {
            TextBuilder builder = new TextBuilder();
            KeyEnumerator keys = fields.k();
            while (keys.VQ()) {
                string key = (string)keys.VK();
                // The "&" is written only when builder.F() is above zero, which keeps it from
                // leading the string.
                if (builder.F() > 0) {
                    builder.rQ("&");
                }
                builder.rQ(key);
                builder.rQ("=");
                builder.rQ(DelimitedListParser.yi((string)fields.C(key)));
            }
            string encoded = builder.ToString();
            return encoded;
        }
        public void AddFormField(string name, string value) {
            FormFields.O(name, value);
        }
        public void SetProxyConfig(ProxyConfig config) {
            ProxyConfig = config;
        }
        public void AddHeader(string name, string value) {
            Headers.O(name, value);
        }
        /// <summary>
        /// The verbs without a URL argument send to whatever Url already holds. The
        /// "...To"/"...From"/"...Of" forms overwrite Url first, and that value stays set for later
        /// calls.
        /// </summary>
        public string Get() {
            HttpMethod = "get";
            Send();
            string response = GetResponseText();
            return response;
        }
        public string GetFrom(string url) {
            Url = url;
            HttpMethod = "get";
            Send();
            string response = GetResponseText();
            return response;
        }
        public string Post() {
            HttpMethod = "post";
            Send();
            string response = GetResponseText();
            return response;
        }
        public string PostTo(string url) {
            Url = url;
            HttpMethod = "post";
            Send();
            string response = GetResponseText();
            return response;
        }
        public string Put() {
            HttpMethod = "put";
            Send();
            string response = GetResponseText();
            return response;
        }
        public string PutTo(string url) {
            Url = url;
            HttpMethod = "put";
            Send();
            string response = GetResponseText();
            return response;
        }
        public string Delete() {
            HttpMethod = "delete";
            Send();
            string response = GetResponseText();
            return response;
        }
        public string DeleteFrom(string url) {
            Url = url;
            HttpMethod = "delete";
            Send();
            string response = GetResponseText();
            return response;
        }
        /// <summary>
        /// Head returns GetResponseText like the other verbs; whatever the subclass yields for a
        /// body-less response is passed straight back.
        /// </summary>
        public string Head() {
            HttpMethod = "head";
            Send();
            string response = GetResponseText();
            return response;
        }
        public string HeadOf(string url) {
            Url = url;
            HttpMethod = "head";
            Send();
            string response = GetResponseText();
            return response;
        }
        public string Upload(string url) {
            Url = url;
            HttpMethod = "upload";
            Send();
            string response = GetResponseText();
            return response;
        }
        /// <summary>
        /// Only Headers, PreserveKeys, Excluded, QueryParameters, FinalUrl and FormFields are
        /// reset. Url, Filters, credentials, proxy settings, request body, HttpMethod and all
        /// response fields keep their values. The three lists are replaced with new objects, so
        /// lists handed out earlier by the getters are no longer the ones used.
        /// </summary>
        public void Reset() {
            Headers = new NameValueList();
            PreserveKeys = null;
            this.Excluded = null;
            this.QueryParameters = new NameValueList();
            FinalUrl = null;
            FormFields = new NameValueList();
        }
        /// <summary>
        /// Returns the field's own list, not a copy, so callers that change it change the request's
        /// state.
        /// </summary>
        public NameValueList GetResponseHeaders() {
            NameValueList headers = ResponseHeaders;
            return headers;
        }
        public NameValueList GetResponseTrailers() {
            NameValueList trailers = ResponseTrailers;
            return trailers;
        }
        public string GetUserAgent() {
            string agent = this.UserAgent;
            return agent;
        }
        public string GetAcceptEncoding() {
            string encoding = this.AcceptEncoding;
            return encoding;
        }
        public string GetProtocolVersion() {
            string version = ProtocolVersion;
            return version;
        }
        /// <summary>
        /// Matching is exact and case-sensitive, so null defaults to "1.1", and "1" and "1.0" both
        /// map to "1.0". Any other text, such as " 1.1" or "2", throws ProtocolVersionException and
        /// leaves ProtocolVersion unchanged.
        /// </summary>
        public void SetProtocolVersion(string version) {
            if (version == null) {
                ProtocolVersion = "1.1";
            } else if (version.Equals("1.0") || version.Equals("1")) {
                ProtocolVersion = "1.0";
            } else if (version.Equals("1.1")) {
                ProtocolVersion = "1.1";
            } else {
                throw new ProtocolVersionException("Unknown HTTP Protocol version: " + version);
            }
        }
        public string GetUrl() {
            string url = Url;
            return url;
        }
        public void SetUrl(string url) {
            Url = url;
        }
        /// <summary>
        /// Stores the caller's list by reference; AddHeader then writes into that same list. After
        /// SetHeaders(null), AddHeader throws NullReferenceException.
        /// </summary>
        public void SetHeaders(NameValueList headers) {
            Headers = headers;
        }
        public NameValueList GetHeaders() {
            NameValueList headers = Headers;
            return headers;
        }
        public string GetUserName() {
            string user = this.UserName;
            return user;
        }
        public void SetUserName(string user) {
            this.UserName = user;
        }
        public string GetPassword() {
            string password = this.Password;
            return password;
        }
        public void SetPassword(string password) {
            this.Password = password;
        }
        public string GetContentType() {
            string type = ContentType;
            return type;
        }
        public void SetContentType(string type) {
            ContentType = type;
        }
        public string GetAccept() {
            string accept = this.Accept;
            return accept;
        }
        public void SetAccept(string accept) {
            this.Accept = accept;
        }
        public void SetMaxRedirects(int count) {
            MaxRedirects = count;
        }
        public int GetMaxRedirects() {
            int count = MaxRedirects;
            return count;
        }
        public void SetReferer(string referer) {
            this.Referer = referer;
        }
        public string GetReferer() {
            string referer = this.Referer;
            return referer;
        }
        public void SetHost(string host) {
            this.Host = host;
        }
        public string GetHost() {
            string host = this.Host;
            return host;
        }
        public void SetRequestBody(string body) {
            RequestBody = body;
        }
        public string GetRequestBody() {
            string body = RequestBody;
            return body;
        }
        public void SetEndpoint(string endpoint) {
            Endpoint = endpoint;
        }
        public string GetEndpoint() {
            string endpoint = Endpoint;
            return endpoint;
        }
        public void SetDecompressionMode(string mode) {
            DecompressionMode = mode;
        }
        public string GetDecompressionMode() {
            string mode = DecompressionMode;
            return mode;
        }
        public void SetProxyAddress(string address) {
            ProxyAddress = address;
        }
        public string GetProxyAddress() {
            string address = ProxyAddress;
            return address;
        }
        public void SetProxyPort(int port) {
            ProxyPort = port;
        }
        public int GetProxyPort() {
            int port = ProxyPort;
            return port;
        }
        public void SetCookieHeader(string cookies) {
            this.CookieHeader = cookies;
        }
        public string GetCookieHeader() {
            string cookies = this.CookieHeader;
            return cookies;
        }
        public void SetAuthorization(string authorization) {
            Authorization = authorization;
        }
        public string GetAuthorization() {
            string authorization = Authorization;
            return authorization;
        }
        public string GetClientCertificate() {
            string certificate = this.ClientCertificate;
            return certificate;
        }
        public void SetClientCertificate(string certificate) {
            this.ClientCertificate = certificate;
        }
        public NameValueList GetQueryParameters() {
            NameValueList parameters = this.QueryParameters;
            return parameters;
        }
        public void SetQueryParameters(NameValueList parameters) {
            this.QueryParameters = parameters;
        }
        /// <summary>
        /// Adds to the current QueryParameters list, which SetQueryParameters may have replaced
        /// with a caller's list.
        /// </summary>
        public void AddQueryParameter(string name, string value) {
            this.QueryParameters.O(name, value);
        }
        public int GetTimeoutSeconds() {
            int seconds = TimeoutSeconds;
            return seconds;
        }
        public void SetTimeoutSeconds(int seconds) {
            TimeoutSeconds = seconds;
        }
        /// <summary>
        /// Culture has no setter here; it stays null unless assigned directly.
        /// </summary>
        public string GetCulture() {
            string culture = this.Culture;
            return culture;
        }
        public string GetFinalUrl() {
            string url = FinalUrl;
            return url;
        }
        public void ChangeUrl(string url) {
            SetFinalUrl(url);
        }
        /// <summary>
        /// Returns the encoded form only when FinalUrl is null or empty and FormFields.q() is above
        /// zero; otherwise it returns FinalUrl. With FinalUrl null and FormFields.q() at zero, the
        /// result is null.
        /// </summary>
        public string ResolveUrl() {
            string url;
            // Since && binds tighter than ||, this reads as (FinalUrl non-null and non-empty) or
            // (FormFields.q() not above zero).
            bool useFinalUrl = FinalUrl != null && !FinalUrl.Equals("") || !(FormFields.q() > 0);
            if (!useFinalUrl) {
                url = EncodeForm(FormFields);
            } else {
                url = FinalUrl;
            }
            return url;
        }
        /// <summary>
        /// Nothing is stored when DelimitedListParser.yA(url) is true, so FinalUrl then keeps its
        /// earlier value.
        /// </summary>
        public void SetFinalUrl(string url) {
            if (!DelimitedListParser.yA(url)) {
                if (url.StartsWith("file://")) {
                    FinalUrl = DelimitedListParser.H(StringHelper.k(url, "file://".Length));
                } else {
                    FinalUrl = url;
                }
            }
        }
        public void SetIdentity(string identity) {
            Identity = identity;
        }
        public string GetIdentity() {
            string identity = Identity;
            return identity;
        }
        public bool IsKeepAlive() {
            bool keepAlive = KeepAlive;
            return keepAlive;
        }
        public void SetKeepAlive(bool keepAlive) {
            KeepAlive = keepAlive;
        }
        public string GetProxyBypass() {
            string bypass = this.ProxyBypass;
            return bypass;
        }
        public void SetProxyBypass(string bypass) {
            this.ProxyBypass = bypass;
        }
    }
}
