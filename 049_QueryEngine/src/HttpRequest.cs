using System;
using System.Collections.Generic;
using System.IO;

namespace QueryEngine
{
    internal class HttpRequest
    {
        private IList<string> internalConfigs = new TypedList<string>();
        private TypedList<string> sensitiveUrlParams = new TypedList<string>(); // Hold the sensitive URL params
        private TypedList<string> sensitiveResponseAttributes = new TypedList<string>(); // Hide from the response.
        private IByteStream attachmentStream = null;
        private IByteStream localStream = null;
        private HeaderCollection headers = new HeaderCollection();
        private SynchronizedTable<string, string> cookies = new SynchronizedTable<string, string>();
        private SynchronizedTable<string, string> contentTypes = new SynchronizedTable<string, string>();
        private string accept = null;
        private string authentication = null; // Authentication scheme
        private string authorization = null; // Hold the Authorization
        private string charset = "utf-8";
        private string contentEncoding = null; // The content encoding
        private string connectionPoolKey = null; // The connection pool key
        private string connectionId = null; // Connection ID
        private string contentType = "application/x-www-form-urlencoded";
        private string httpVersion = null;
        private string ifModifiedSince = null; // If-Modified-Since date
        private string kerberosSpn = null; // Kerberos service principal name
        private string kerberosRealm = null; // Kerberos realm
        private string kerberosKdc = null; // Kerberos KDC
        private string kerberosServiceRealm = null; // Kerberos service realm
        private string kerberosServiceKdc = null; // Kerberos service KDC
        private string kerberosToken = null; // kerberos token
        private string kerberosTicketCache = null; // The Ticket cache file to load
        private string kerberosKeytabFile = null; // The kerberos keytab file to load
        private string kerberosEncryptionTypes = "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5";
        private bool kerberosUseTcp = true; // Use TCP protocol for Kerberos
        private bool spareFlag = false;
        private string localHost = null;
        private string localFile = null;
        private string password = null;
        private string referer = null; // The referer
        private string sslCert = null; // KeyStore file for cert
        private string sslClientCert = null; // Client certificate
        private string sslClientCertPassword = null; // Keystore password
        private string sslClientCertSubject = null; // Keystore certificate subject match
        private string sslClientCertType = null; // Keystore type
        protected internal string url = null;
        private bool hasAttachment = false;
        private string user = null; // User id for remote web site
        private string userAgent = null; // The user agent for this connection
        private bool followRedirects = true;  // Follow HTTP redirects
        private bool transferData = true; // transfer data
        private bool secondaryFlag = true;
        private int timeout = 60; // Connection timeout, default 1 minute.
        private int readTimeout = -1; // time between each read call, -1 = no timeout
        private int transferDataLimit = 102400; // max data size for data to be read. 
        private int inBufferSize = (1024 * 256); // The buffer used to read the http input buffer
        private bool encodePostData = false; // Encode post data flag
        private bool encodeSensitiveAttributes = false; // Encode sensitive attributes
        private bool hideRequest = false; // Hide outputting the http requests
        private bool hideResponse = false; // Hide the response	
        private bool encodeGetPostData = false;
        private bool allowGetWithPostData = false;
        private string logFile = null;
        private int verbosity = -1; // debugging level
        private string postData = null;
        private bool binaryData = false; // The http data is binary file bytes
        private TestSpec testSpec = null;
        private string errorMessageEncoding = null;
        private ValueList<string> errorCodePaths = new ValueList<string>(); // Error code paths
        private ValueList<string> errorMessagePaths = new ValueList<string>(); // Error message paths
        private ValueList<ParseErrorInfo> errorRetryPaths = new ValueList<ParseErrorInfo>(); // Error retry paths
        private string[] platformErrors = new String[0]; // Error platforms
        private bool retryOnCommonError = true;
        private int[] retryStatusCodes = new int[0]; // Retry HTTP errors
        private int[] keyNotFoundStatusCodes = new int[0]; // KeyNotFound HTTP errors 
        private string proxyServer = null;
        private string proxyAuto = "false";
        private int proxyPort = -1;
        private string proxyUser = null;
        private string proxyPassword = null;
        private string proxyAuthScheme = null;
        private string proxyAuthToken = null;
        private string proxySslType = "auto";
        private string proxyExceptions = null;
        private string firewallPassword = null;
        private int firewallPort = 0;
        private string firewallServer = null;
        private string firewallType = null;
        private string firewallUser = null;

        /// <summary>
        /// Create a request from the given connection properties
        /// </summary>
        public HttpRequest(ColumnSpec2 props)
        {
            Load(props);
        }
        /// <summary>
        /// Create an empty request
        /// </summary>
        public HttpRequest()
        {
        }

        public void Load(ColumnSpec2 props)
        {
            try
            {
                transferData = StringUtil.QX(props.eo(""), true);
                if (this.url == null)
                {
                    string requestUrl = ValidateUrl(props);
                    if (requestUrl != null && requestUrl.Length > 0)
                    {
                        this.SetUrl(requestUrl);
                    }
                }
                // Common parameters
                connectionPoolKey = props.eo("connectionpoolkey");
                SetUserAgent(props.eo("useragent"));
                LoadHeaders(props);
                this.LoadRequestOptions(props);
                LoadAuthentication(props);
                LoadLogging(props);
                LoadOtherOptions(props);
                this.SetTimeout(StringUtil.Qj(props.eo("timeout"), timeout));
                LoadProxy(props);
                LoadFirewall(props);
                LoadInternalConfig(props);
            }
            catch (Exception ex)
            {
                throw new TimeParseException(StringUtil.vb(ex));
            }

        }

        private void LoadHeaders(ColumnSpec2 props)
        {
            // Load the headers.
            if (props.em("header:name") > 0)
            {
                int nameCount = props.em("header:name");
                int valueCount = props.em("header:value");
                int count = System.Math.Min(nameCount, valueCount);
                for (int i = 0; i < count; i++)
                {
                    SetHeader(props.HN("header:name", i), props.HN("header:value", i));
                }
            }
            // Load the cookies
            int cookieCount = props.em("cookiename");
            cookieCount = System.Math.Max(cookieCount, props.em("cookievalue"));
            for (int i = 0; i < cookieCount; i++)
            {
                this.SetCookie(props.HN("cookiename", i), props.HN("cookievalue", i));
            }
        }

        private void LoadRequestOptions(ColumnSpec2 props)
        {
            SetSslCert(props.eo("sslcert"));
            SetLocalHost(props.eo("localhost"));
            this.SetSslClientCert(props.eo("SSLClientCert"));
            SetSslClientCertPassword(props.eo("SSLClientCertPassword"));
            SetSslClientCertSubject(StringUtil.yv(props.eo("SSLClientCertSubject")) ? "*" : props.eo("SSLClientCertSubject"));
            this.SetSslClientCertType(props.eo("SSLClientCertType"));
            if (!StringUtil.yv(props.eo("contenttype")))
            {
                this.SetContentType(props.eo("contenttype"));
            }
            SetHttpVersion(props.eo(""));
            SetTransferDataLimit(props.eo("TransferDataLimit"));
            SetIfModifiedSince(props.eo("ifmodifiedsince"));
            SetFollowRedirects(StringUtil.QX(props.eo("followredirects"), followRedirects));
            SetAccept(props.eo("accept"));
            SetReferer(props.eo("referer"));
            SetLocalFile(props.eo("localfile"));
            this.SetContentEncoding(props.eo("contentencoding"));
            this.SetInBufferSize(StringUtil.Qj(props.eo("HttpInBufferSize"), inBufferSize));
            SetAllowGetWithPostData(StringUtil.QX(props.eo("AllowGETwithPostData"), allowGetWithPostData));
            // Binary Mime Types
            AddBinaryContentType("application/x-protobuf");
            AddBinaryContentType("application/grpc");
            AddBinaryContentType("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
            AddBinaryContentType("application/vnd.openxmlformats-officedocument.spreadsheetml.document");
            AddBinaryContentType("application/vnd.openxmlformats-officedocument.presentationml.document");
            AddBinaryContentType("application/octet-stream");
            AddBinaryContentType("application/x-thrift");
            AddBinaryContentType("application/zip");
        }

        private void LoadAuthentication(ColumnSpec2 props)
        {
            SetUser(props.eo("user"));
            SetPassword(props.eo("password"));
            SetAuthorization(props.eo(""));
            SetEncodeGetPostData(StringUtil.QX(props.eo(""), false));
            this.SetAuthentication(props.eo("authentication"));
            SetKerberosSpn(props.eo("kerberosspn"));
            SetKerberosRealm(props.eo("kerberosrealm"));
            SetKerberosKdc(props.eo("kerberoskdc"));
            SetKerberosServiceRealm(props.eo("kerberosservicerealm"));
            SetKerberosServiceKdc(props.eo("kerberosservicekdc"));
            SetKerberosToken(props.eo("kerberostoken"));
            SetKerberosTicketCache(props.eo("kerberosTicketCache"));
            SetKerberosKeytabFile(props.eo("kerberosKeytabFile"));
            SetKerberosEncryptionTypes(StringUtil.Qs(props.eo("kerberosEncryptionTypes"), "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5"));
            SetKerberosUseTcp(StringUtil.QO(props.eo("kerberosUseTCP"), true));
        }
        private void LoadLogging(ColumnSpec2 props)
        {
            if (!StringUtil.yv(props.eo("verbosity")))
            {
                SetLogFile(props.eo("logfile"));
                this.SetVerbosity(props.eo("verbosity"));
                SetHideRequest(StringUtil.QX(props.eo("hidingrequest"), false));
                SetHideResponse(StringUtil.QX(props.eo("hidingresponse"), false));
                this.SetConnectionId(props.eo("connectionid"));
                String sensitiveurlparams = props.eo("sensitiveurlparams");
                if (!StringUtil.yv(sensitiveurlparams))
                {
                    SetSensitiveUrlParams(sensitiveurlparams);
                    if (!(authorization == null) && StringUtil.Qn(authorization, "basic")) // For all http requests that have basic Authorization, both request/response needs to hide the Authorization section
                    {
                        sensitiveUrlParams.Add("Authorization");
                    }
                }
                String sensitiveresponseattributes = props.eo("sensitiveresponseattributes");
                if (sensitiveresponseattributes != null && !StringUtil.yv(sensitiveresponseattributes))
                {
                    SetSensitiveResponseAttributes(sensitiveresponseattributes);
                }
            }
        }
        private void LoadOtherOptions(ColumnSpec2 props)
        {
            // Set the other properties
            if (!StringUtil.yv(props.eo("attachfile")))
                this.SetAttachFile(props.eo("attachfile"));
            if (!StringUtil.yv(props.eo("charset")))
                SetCharset(props.eo("charset"));
            if (!StringUtil.yv(props.eo("retryoncommonerror")))
                SetRetryOnCommonError(StringUtil.QX(props.eo("retryoncommonerror"), true));
            if (!StringUtil.yv(props.eo("platformerrors")))
            {
                string[] errors = StringUtil.AZ(props.eo("platformerrors"), true);
                platformErrors = new string[errors.Length];
                for (int i = 0; i < platformErrors.Length; i++)
                {
                    platformErrors[i] = errors[i];
                }
            }

            LoadErrorHandling(props);
            if (!StringUtil.yv(props.eo("encodingsensitiveattributes")))
                SetEncodeSensitiveAttributes(StringUtil.QX(props.eo("encodingsensitiveattributes"), false));
            if (!StringUtil.yv(props.eo("encodingsensitivepostdata")))
                SetEncodePostData(StringUtil.QX(props.eo("encodingsensitivepostdata"), false));
            postData = props.eo("");
            binaryData = StringUtil.QX(props.eo("__httpTestFileIsByteData"), binaryData);
            String testName = props.eo("");
            String testValue = props.eo("");
            if (!StringUtil.yv(testName))
            {
                testSpec = TestSpec.Parse(testName, testValue);
            }
        }

        private void LoadProxy(ColumnSpec2 props)
        {
            proxyServer = props.eo("proxy_server");
            this.proxyAuto = props.eo("proxy_auto");
            proxyPort = StringUtil.Qj(props.eo("proxy_port"), 0);
            proxyUser = props.eo("proxy_user");
            this.proxyPassword = props.eo("proxy_password");
            string sslType = props.eo("proxy_ssltype");
            if (sslType != null)
            {
                this.proxySslType = props.eo("proxy_ssltype");
            }
            proxyAuthToken = props.eo("proxy_authtoken");
            proxyAuthScheme = props.eo("");
            proxyExceptions = props.eo("proxy_exceptions");
        }

        private void LoadFirewall(ColumnSpec2 props)
        {
            this.firewallServer = props.eo("firewall_server");
            firewallPort = StringUtil.Qj(props.eo("firewall_port"), 0);
            this.firewallUser = props.eo("firewall_user");
            this.firewallPassword = props.eo("firewall_password");
            firewallType = StringUtil.Qs(props.eo("firewall_type"), "");
        }
        private void LoadInternalConfig(ColumnSpec2 props)
        {
            if (props.em("internalconfig") > 0)
            {
                // Set the internal configuration information
                int count = props.em("internalconfig");
                for (int i = 0; i < count; i++)
                {
                    AddInternalConfig(props.HN("internalconfig", i));
                }
            }
            {
                string recordFile = props.eo("recordtofile");
                if (!StringUtil.yv(recordFile))
                {
                    AddInternalConfig("RecordToFile=\"" + recordFile + "\"");
                }
                if (StringUtil.QX(props.eo("UseInternalSecurityAPI"), false))
                {
                    AddInternalConfig("UseInternalSecurityAPI=true");
                }
                else if (StringUtil.QX(props.eo("UseManagedSecurityAPI"), false))
                {
                    AddInternalConfig("UseManagedSecurityAPI=true");
                }
                if (StringUtil.QX(props.eo("UsePlatformHTTP"), false))
                {
                    AddInternalConfig("UsePlatformHTTPClient=true");
                }
                String protocols = props.eo("SSLEnabledProtocols");
                if (!StringUtil.yv(protocols))
                {
                    AddInternalConfig("SSLEnabledProtocols=" + props.eo("SSLEnabledProtocols"));
                }
                if (StringUtil.QX(props.eo("PreAuthenticate"), false))
                {
                    AddInternalConfig("PreAuthenticate=true");
                }

                String postAfterNegotiate = props.eo("PostDataAfterNegotiate");
                if (!StringUtil.yv(postAfterNegotiate))
                {
                    AddInternalConfig("PostDataAfterNegotiate=" + StringUtil.QX(props.eo("PostDataAfterNegotiate"), true));
                }

                AddInternalConfig("AlwaysFireStartTransfer=" + StringUtil.QX(props.eo("AlwaysFireStartTransfer"), true));
            }
        }
        /// <summary>
        /// Get the current defined Accept attribute.
        /// Only applies to HTTP protocol
        /// </summary>
        /// <returns>Returns the string defined by the Accept attribute, or null if not set.</returns>
        public string GetAccept()
        {
            return this.accept;
        }
        /// <summary>
        /// Sets a new accept for this connection
        /// </summary>
        /// <param name="accept">Any allowable string.</param>
        public void SetAccept(string accept)
        {
            this.accept = accept;
        }
        /// <summary>
        /// Get the connection attachment stream.
        /// </summary>
        /// <returns>The stream object.</returns>
        public IByteStream GetAttachment()
        {
            return this.attachmentStream;
        }
        /// <summary>
        /// Open up a file and map to the attached stream. 
        /// </summary>
        /// <param name="attachfile">The file name to open.</param>
        /// <exception cref="TimeParseException">If the file cannot be opened.</exception>
        public void SetAttachFile(string attachfile)
        {
            try
            {
                SetAttachment((Stream)(IByteStream)new BufferedFileReader(attachfile));
            }
            catch (System.Exception)
            {
                throw new TimeParseException("Unable to open the file.");
            }
        }
        /// <summary>
        /// Attach a stream to this connection
        /// </summary>
        /// <param name="s">The stream object.</param>
        public void SetAttachment(Stream s)
        {
            if (s != null)
            {
                attachmentStream = (IByteStream)s;
                // We want to alert the ptr parse routines that there's an attachment that exists.
                hasAttachment = true;
            }
        }
        /// <summary>
        /// The authorization used to login to an HTTP site.
        /// </summary>
        /// <returns>The authorization or null of not specified.</returns>
        public string GetAuthorization()
        {
            return this.authorization;
        }
        /// <summary>
        /// The authorization used to login to an HTTP site.
        /// </summary>
        /// <param name="auth">The authorization or null of not specified.</param>
        public void SetAuthorization(string auth)
        {
            this.authorization = auth;
        }
        /// <summary>
        /// The authentication scheme requested by the user.
        /// </summary>
        /// <returns>The authentication scheme or null if not specified.</returns>
        public string GetAuthentication()
        {
            return this.authentication;
        }
        /// <summary>
        ///  Sets the authentication scheme.
        ///  This flag lets the user decide which scheme to trigger as part of the user request.
        /// </summary>
        /// <param name="auth">The authentication scheme.</param>
        public void SetAuthentication(string auth)
        {
            this.authentication = auth;
        }
        /// <summary>
        /// The character encoding used for this connection.
        /// </summary>
        /// <returns>The character encoding.</returns>
        public string GetCharset()
        {
            return this.charset;
        }
        /// <summary>
        /// The character encoding to use for this connection
        /// </summary>
        /// <param name="charset">The character set name.</param>
        public void SetCharset(string charset)
        {
            this.charset = charset;
        }
        /// <summary>
        /// Gets the cookies to send with the http request.
        /// </summary>
        /// <returns>The table of cookie names and values.</returns>
        public SynchronizedTable<string, string> GetCookies()
        {
            return this.cookies;
        }
        /// <summary>
        /// The name and value of a cookie to add to the http request.
        /// </summary>
        /// <param name="name">The cookie name.</param>
        /// <param name="value">The cookie value.</param>
        public void SetCookie(string name, string value)
        {
            this.cookies.Swap(name, value);
        }
        /// <summary>
        /// Adds an http content-type that should be treated as binary.
        /// </summary>
        /// <param name="contentType">A valid mime type string.</param>
        public void AddBinaryContentType(String contentType)
        {
            contentTypes.Swap(contentType.ToLower(), "binary");
        }
        /// <summary>
        /// Determines if the given content type is textual.
        /// </summary>
        /// <param name="contentType">A valid MIME type</param>
        /// <returns>True if the type is textual only</returns>
        public bool IsTextContentType(String contentType)
        {
            if (StringUtil.yv(contentType))
            {
                return true; // the default it is textual.
            }
            contentType = StringUtil.FV(contentType.ToLower(), true, ";")[0];
            if (contentTypes.ContainsKey(contentType))
            {
                return contentTypes.GetItem(contentType).Equals("text");
            }
            return true; // We don't know so assume it's text.
        }
        /// <summary>
        /// Get the list of internal configuration settings
        /// </summary>
        /// <returns>Returns an IList of strings</returns>
        public IList<string> GetInternalConfigs()
        {
            return this.internalConfigs;
        }
        /// <summary>
        /// Set the internal configuration name[=value] associated with the connection.
        /// </summary>
        /// <param name="config">A string.</param>
        public void AddInternalConfig(string config)
        {
            this.internalConfigs.Add(config);
        }
        /// <summary>
        /// Get the connection id.
        /// </summary>
        /// <returns>string defining the id.</returns>
        public string GetConnectionId()
        {
            return this.connectionId;
        }
        /// <summary>
        /// Sets the connection id. Usefull when logging and debugging an application.
        /// </summary>
        /// <param name="connid"></param>
        public void SetConnectionId(string connid)
        {
            this.connectionId = connid;
        }
        /// <summary>
        /// Gets the connection pool key.
        /// </summary>
        /// <returns></returns>
        public string GetConnectionPoolKey()
        {
            return connectionPoolKey;
        }
        /// <summary>
        /// Sets the connection pool key.
        /// </summary>
        /// <param name="connection"></param>
        public void SetConnectionPoolKey(string connection)
        {
            connectionPoolKey = connection;
        }
        /// <summary>
        /// Get the connection list of http accept encodings
        /// </summary>
        /// <returns>Returns null if none has been specified.</returns>
        public string GetContentEncoding()
        {
            return contentEncoding;
        }
        /// <summary>
        /// The "Accept-Encodings" that are accepted when a GET request.
        /// is performed.
        /// </summary>
        /// <param name="encodings"></param>
        public void SetContentEncoding(string encodings)
        {
            this.contentEncoding = encodings;
        }
        /// <summary>
        /// Get the data upload stream content type.
        /// </summary>
        /// <returns></returns>
        public string GetContentType()
        {
            return contentType;
        }
        /// <summary>
        /// This sets the mime content type to upload to a server
        /// </summary>
        /// <param name="contenttype"></param>
        public void SetContentType(string contenttype)
        {
            contentType = contenttype;
        }
        /// <summary>
        /// The post data stream requires encoding before calling the back end process.
        /// </summary>
        /// <returns></returns>
        public bool GetEncodePostData()
        {
            return this.encodePostData;
        }
        /// <summary>
        /// Sets whether the post data stream requires encoding before being sent.
        /// </summary>
        /// <param name="flag"></param>
        public void SetEncodePostData(Boolean flag)
        {
            this.encodePostData = flag;
        }
        /// <summary>
        /// Sets whether sensitive attributes need encoding before passing them to the back end process.
        /// </summary>
        /// <param name="flag"></param>
        public void SetEncodeSensitiveAttributes(Boolean flag)
        {
            encodeSensitiveAttributes = flag;
        }
        /// <summary>
        /// Gets whether sensitive attributes need encoding before passing them to the back end process.
        /// </summary>
        /// <returns></returns>
        public Boolean GetEncodeSensitiveAttributes()
        {
            return this.encodeSensitiveAttributes;
        }
        /// <summary>
        /// Sets server side retry statuses.
        /// </summary>
        /// <param name="props"></param>
        public void LoadErrorHandling(ColumnSpec2 props)
        {
            if (!StringUtil.yv(props.eo("retrystatuscodes")))
            {
                string[] rs = StringUtil.AZ(props.eo("retrystatuscodes"), true);
                retryStatusCodes = new int[rs.Length];
                for (int j = 0; j < rs.Length; j++)
                    retryStatusCodes[j] = StringUtil.cu(rs[j]);
            }
            if (!StringUtil.yv(props.eo("keynotfoundstatuscodes")))
            {
                String[] knf = StringUtil.AZ(props.eo("keynotfoundstatuscodes"), true);
                keyNotFoundStatusCodes = new int[knf.Length];
                for (int j = 0; j < knf.Length; j++)
                    keyNotFoundStatusCodes[j] = StringUtil.cu(knf[j]);
            }

            if (!StringUtil.yv(props.eo("errormessageencoding")))
                SetErrorMessageEncoding(props.eo("errormessageencoding"));
            int count = props.em("errorcodepath");
            if (count > 0)
            {
                for (int j = 0; j < count; j++)
                {
                    errorCodePaths.Add(props.HN("errorcodepath", j));
                }
            }
            count = props.em("errormessagepath");
            if (count > 0)
            {
                for (int j = 0; j < count; j++)
                {
                    errorMessagePaths.Add(props.HN("errormessagepath", j));
                }
            }
            count = props.em("errorretrypath");
            if (count > 0)
            {
                string match = "EQUALS";
                if (!(StringUtil.yv(props.eo("retrymatch")) || !StringUtil.Qn(props.eo("retrymatch"), "CONTAINS")))
                {
                    match = "CONTAINS";
                }
                for (int j = 0; j < count; j++)
                {
                    ParseErrorInfo ept = new ParseErrorInfo("");
                    ept.SetSource(props.HN("errorretrypath", j));
                    ept.SetText(props.HN("errorretryvalue", j));
                    if (props.em("errormaxreqretries") > j)
                        ept.SetIndex(StringUtil.Qj(props.HN("errormaxreqretries", j), -1));
                    if (props.em("errorretrywaittime") > j)
                        ept.SetLength(StringUtil.Qj(props.HN("errorretrywaittime", j), -1));
                    ept.SetOperator(match);
                    this.errorRetryPaths.Add(ept);
                }
            }
        }

        /// <summary>
        /// Sets server side retry statuses.
        /// </summary>
        /// <param name="settings"></param>
        public void SetErrorHandling(SynchronizedTable<string, String[]> settings)
        {
            String[] retryStatusCodeValues = settings.GetItem("retrystatuscodes");
            if (retryStatusCodeValues != null)
            {
                retryStatusCodes = new int[retryStatusCodeValues.Length];
                for (int j = 0; j < retryStatusCodeValues.Length; j++)
                    retryStatusCodes[j] = StringUtil.cu(retryStatusCodeValues[j]);
            }
            String[] errormessageencoding = settings.GetItem("errormessageencoding");
            if (errormessageencoding != null)
            {
                if (settings.GetCount() > 0)
                    SetErrorMessageEncoding(errormessageencoding[0]);
            }
            String[] errorcodepath = settings.GetItem("errorcodepath");
            if (errorcodepath != null)
            {
                for (int j = 0; j < errorcodepath.Length; j++)
                {
                    errorCodePaths.Add(errorcodepath[j]);
                }
            }
            String[] errormessagepath = settings.GetItem("errormessagepath");
            if (errormessagepath != null)
            {
                for (int j = 0; j < errormessagepath.Length; j++)
                {
                    errorMessagePaths.Add(errormessagepath[j]);
                }
            }
            String[] errorretrypath = settings.GetItem("errorretrypath");
            if (errorretrypath != null && errorretrypath.Length > 0)
            {
                string match = "EQUALS";
                String[] retrymatch = settings.GetItem("retrymatch");
                if (retrymatch != null && retrymatch.Length > 0 && StringUtil.Ql(retrymatch[0], "CONTAINS"))
                {
                    match = "CONTAINS";
                }

                String[] errorretryvalue = settings.GetItem("errorretryvalue");
                String[] errormaxreqretries = settings.GetItem("errormaxreqretries");
                String[] errorretrywaittime = settings.GetItem("errorretrywaittime");
                for (int j = 0; j < errorretrypath.Length; j++)
                {
                    ParseErrorInfo ept = new ParseErrorInfo("");
                    ept.SetSource(errorretrypath[j]);
                    ept.SetText(errorretryvalue[j]);
                    if (errormaxreqretries != null && errormaxreqretries.Length > j)
                        ept.SetIndex(StringUtil.Qj(errormaxreqretries[j], -1));
                    if (errorretrywaittime != null && errorretrywaittime.Length > j)
                        ept.SetLength(StringUtil.Qj(errorretrywaittime[j], -1));
                    ept.SetOperator(match);
                    this.errorRetryPaths.Add(ept);
                }
            }
        }
        /// <summary>
        /// The list of error codepaths
        /// </summary>
        /// <returns>an ordered list</returns>
        public ValueList<string> GetErrorCodePaths()
        {
            return this.errorCodePaths;
        }
        /// <summary>
        /// Returns the current error message encoding such as XML or JSON
        /// </summary>
        /// <returns></returns>
        public String GetErrorMessageEncoding()
        {
            return this.errorMessageEncoding;
        }
        /// <summary>
        /// Sets the current error message encoding such as XML or JSON
        /// </summary>
        /// <param name="encoding"></param>
        public void SetErrorMessageEncoding(String encoding)
        {
            this.errorMessageEncoding = encoding;
        }
        /// <summary>
        /// The list of error messagepaths
        /// </summary>
        /// <returns></returns>
        public ValueList<String> GetErrorMessagePaths()
        {
            return this.errorMessagePaths;
        }
        /// <summary>
        /// Get the password for logging into the firewall proxy
        /// </summary>
        /// <returns>Returns null if nothing is set</returns>
        public String GetFirewallPassword()
        {
            return this.firewallPassword;
        }
        /// <summary>
        /// Set the password used to log into the firewall proxy
        /// </summary>
        /// <param name="password">a valid password string for the firewall proxy</param>
        public void SetFirewallPassword(string password)
        {
            this.firewallPassword = password;
        }
        /// <summary>
        /// Gets the firewall proxy server port.
        /// </summary>
        /// <returns></returns>
        public int GetFirewallPort()
        {
            return firewallPort;
        }
        /// <summary>
        /// Sets the firewall proxy server port
        /// </summary>
        /// <param name="port">The firewall port number</param>
        public void SetFirewallPort(int port)
        {
            firewallPort = port;
        }
        /// <summary>
        /// Gets the firewall proxy server name.
        /// </summary>
        /// <returns>the proxy name or null if not known</returns>
        public String GetFirewallServer()
        {
            return this.firewallServer;
        }
        /// <summary>
        /// Sets the firewall proxy server name.
        /// </summary>
        /// <param name="server">a valid server name</param>
        public void SetFirewallServer(String server)
        {
            this.firewallServer = server;
        }
        /// <summary>
        /// The firewall server type (SOCKS4 or SOCKS5).
        /// </summary>
        /// <returns>or null if not defined</returns>
        public String GetFirewallType()
        {
            return firewallType;
        }
        /// <summary>
        /// Sets the firewall server type (SOCKS4 or SOCKS5).
        /// </summary>
        /// <param name="firewallType">HTTP, SOCKS4 or SOCKS5</param>
        public void SetFirewallType(string firewallType)
        {
            this.firewallType = firewallType;
        }
        /// <summary>
        /// The firewall server username
        /// </summary>
        /// <returns>the username or null if not defined</returns>
        public string GetFirewallUser()
        {
            return this.firewallUser;
        }
        /// <summary>
        /// Sets the firewall server username
        /// </summary>
        /// <param name="user">a valid username</param>
        public void SetFirewallUser(String user)
        {
            this.firewallUser = user;
        }
        /// <summary>
        /// The object holding all the headers of the http request.
        /// </summary>
        /// <returns>object holding list of headers</returns>
        public HeaderCollection GetHeaders()
        {
            return this.headers;
        }
        /// <summary>
        /// Returns a copy object of the headers object
        /// </summary>
        /// <returns></returns>
        public HeaderCollection GetAllHeaders()
        {
            HeaderCollection copy = (HeaderCollection)headers.Clone();
            if (!StringUtil.yv(GetAuthentication()))
            {
                copy.C("Authorization", GetAuthentication());
            }
            if (!StringUtil.yv(GetUserAgent()))
            {
                copy.C("User-Agent", GetUserAgent());
            }
            if (!StringUtil.yv(GetAccept()))
                copy.C("Accept", GetAccept());
            if (!StringUtil.yv(GetContentEncoding()))
            {
                copy.C("Accept-Encoding", GetContentEncoding());
            }
            if (!StringUtil.yv(GetContentType()))
            {
                copy.C("Content-Type", GetContentType());
            }
            if (!StringUtil.yv(this.GetIfModifiedSince()))
            {
                copy.C("If-Modified-Since", this.GetIfModifiedSince());
            }
            if (!StringUtil.yv(GetReferer()))
            {
                copy.C("Referer", GetReferer());
            }
            return copy;
        }
        /// <summary>
        /// Returns a single header for the http request
        /// </summary>
        /// <param name="header">The header name.</param>
        /// <returns>The header value or null if not found.</returns>
        public String GetHeader(string header)
        {
            if (headers.ContainsKey(header))
            {
                return (String)headers.M(header);
            }
            return null;
        }
        /// <summary>
        /// Sets an http connection header name and value
        /// </summary>
        /// <param name="name">The header name.</param>
        /// <param name="value">The header value.</param>
        public void SetHeader(string name, string value)
        {
            headers.C(name, value);
        }
        /// <summary>
        /// Determines if the connection automically follows http redirects.
        /// </summary>
        /// <returns></returns>
        public bool GetFollowRedirects()
        {
            return this.followRedirects;
        }
        /// <summary>
        /// Sets the connection to automically follow http redirects.
        /// </summary>
        /// <param name="flag"></param>
        public void SetFollowRedirects(bool flag)
        {
            this.followRedirects = flag;
        }
        /// <summary>
        /// Determines if the connection should hide http request information.
        /// </summary>
        /// <returns></returns>
        public bool GetHideRequest()
        {
            return this.hideRequest;
        }
        /// <summary>
        /// Sets the connection to output/not http request information.
        /// </summary>
        /// <param name="flag"></param>
        public void SetHideRequest(Boolean flag)
        {
            this.hideRequest = flag;
        }
        /// <summary>
        /// Determines if the connection should hide http response information.
        /// </summary>
        /// <returns></returns>
        public bool GetHideResponse()
        {
            return this.hideResponse;
        }
        /// <summary>
        /// Sets the connection to output/not http response information.
        /// </summary>
        /// <param name="flag"></param>
        public void SetHideResponse(Boolean flag)
        {
            this.hideResponse = flag;
        }
        /// <summary>
        /// This is the post data stream.
        /// </summary>
        /// <returns></returns>
        public string GetPostData()
        {
            return this.postData;
        }
        /// <summary>
        /// Sets the post data stream
        /// </summary>
        /// <param name="postdata"></param>
        public void SetPostData(String postdata)
        {
            this.postData = postdata;
        }
        /// <summary>
        /// Determines if the http response should be treated as binary data that cannot be parsed.
        /// </summary>
        /// <remarks>
        /// Only used by the HTTP Connection API.
        /// </remarks>
        /// <returns></returns>
        public bool IsBinaryData()
        {
            return this.binaryData;
        }
        /// <summary>
        /// Changes the http response to be treated as binary (true) or as can be parsed (false)
        /// </summary>
        /// <param name="flag"></param>
        public void SetBinaryData(Boolean flag)
        {
            this.binaryData = flag;
        }
        /// <summary>
        /// Get the http protocol version
        /// </summary>
        /// <returns></returns>
        public String GetHttpVersion()
        {
            return this.httpVersion;
        }
        /// <summary>
        /// Sets the protocol of the connection
        /// </summary>
        /// <param name="protocol"></param>
        public void SetHttpVersion(String protocol)
        {
            if (!StringUtil.yv(protocol))
            {
                String version = protocol;
                if (version.Equals("1.0") || version.Equals("1"))
                {
                    this.httpVersion = "1.0";
                }
                else if (version.Equals("1.1"))
                {
                    this.httpVersion = "1.1";
                }
                else if (version.Equals("2.0"))
                {
                    this.httpVersion = "2.0";
                }
                else
                {
                    throw new TimeParseException("Unknown HTTP Protocol version: " + version);
                }
            }
            else
            {
                this.httpVersion = "1.1";
            }
        }
        /// <summary>
        /// Get this connection If-Modified-Since date for HTTP GET requests
        /// </summary>
        /// <returns></returns>
        public String GetIfModifiedSince()
        {
            return this.ifModifiedSince;
        }
        /// <summary>
        /// Set the http modified if since date value.
        /// </summary>
        /// <param name="date"></param>
        public void SetIfModifiedSince(String date)
        {
            this.ifModifiedSince = date;
        }
        /// <summary>
        /// Determines if the post data in HTTP GET requests requires encoding.
        /// </summary>
        /// <returns></returns>
        public bool GetEncodeGetPostData()
        {
            return encodeGetPostData;
        }
        /// <summary>
        /// Set the flag to state whether the post data in HTTP GET requests requires encoding.
        /// </summary>
        /// <param name="flag"></param>
        public void SetEncodeGetPostData(bool flag)
        {
            encodeGetPostData = flag;
        }
        /// <summary>
        /// Determines if POST data exists on HTTP GET requests, then POST data will be sent.
        /// </summary>
        /// <returns></returns>
        public bool GetAllowGetWithPostData()
        {
            return allowGetWithPostData;
        }
        /// <summary>
        /// Sets a flag if POST data exists on HTTP GET requests, if so, then POST data will be sent.
        /// </summary>
        /// <param name="flag"></param>
        public void SetAllowGetWithPostData(bool flag)
        {
            allowGetWithPostData = flag;
        }
        public String GetKerberosSpn()
        {
            return kerberosSpn;
        }
        public void SetKerberosSpn(String kerberosPrincipleName)
        {
            kerberosSpn = kerberosPrincipleName;
        }
        public String GetKerberosRealm()
        {
            return kerberosRealm;
        }
        public void SetKerberosRealm(String kerberosRealm)
        {
            this.kerberosRealm = kerberosRealm;
        }
        public String GetKerberosKdc()
        {
            return kerberosKdc;
        }
        public void SetKerberosKdc(String kerberosKDC)
        {
            kerberosKdc = kerberosKDC;
        }
        public String GetKerberosServiceRealm()
        {
            return kerberosServiceRealm;
        }
        public void SetKerberosServiceRealm(String kerberosServerRealm)
        {
            kerberosServiceRealm = kerberosServerRealm;
        }
        public String GetKerberosServiceKdc()
        {
            return kerberosServiceKdc;
        }
        public void SetKerberosServiceKdc(String kerberosServerKDC)
        {
            kerberosServiceKdc = kerberosServerKDC;
        }
        public String GetKerberosToken()
        {
            return kerberosToken;
        }
        public void SetKerberosToken(String kerberosTicket)
        {
            kerberosToken = kerberosTicket;
        }
        public String GetKerberosTicketCache()
        {
            return kerberosTicketCache;
        }
        public void SetKerberosTicketCache(String path)
        {
            kerberosTicketCache = path;
        }
        public String GetKerberosKeytabFile()
        {
            return kerberosKeytabFile;
        }
        public void SetKerberosKeytabFile(String path)
        {
            kerberosKeytabFile = path;
        }
        public String GetKerberosEncryptionTypes()
        {
            return kerberosEncryptionTypes;
        }
        public void SetKerberosEncryptionTypes(String types)
        {
            kerberosEncryptionTypes = types;
        }
        public bool GetKerberosUseTcp()
        {
            return kerberosUseTcp;
        }
        public void SetKerberosUseTcp(bool usetcp)
        {
            kerberosUseTcp = usetcp;
        }
        public bool GetSpareFlag()
        {
            return spareFlag;
        }
        public int[] GetKeyNotFoundStatusCodes()
        {
            return keyNotFoundStatusCodes;
        }
        public void SetKeyNotFoundStatusCodes(int[] codes)
        {
            keyNotFoundStatusCodes = codes;
        }
        public String GetLocalFile()
        {
            return localFile;
        }
        public void SetLocalFile(String file)
        {
            localFile = file;
        }
        public IByteStream GetLocalStream()
        {
            return localStream;
        }
        public void SetLocalStream(IByteStream stream)
        {
            localStream = stream;
        }
        public String GetLocalHost()
        {
            return localHost;
        }
        public void SetLocalHost(String localhost)
        {
            localHost = localhost;
        }
        public string GetLogFile()
        {
            return logFile;
        }
        public void SetLogFile(String file)
        {
            logFile = (file);
        }
        public TestSpec GetTestSpec()
        {
            return testSpec;
        }
        public void SetTestSpec(TestSpec spec)
        {
            testSpec = spec;
        }
        public String GetPassword()
        {
            return password;
        }
        public void SetPassword(String password)
        {
            this.password = password;
        }
        public String GetProxyAuto()
        {
            return proxyAuto;
        }
        public void SetProxyAuto(String flag)
        {
            proxyAuto = flag;
        }
        public String GetProxyAuthScheme()
        {
            return proxyAuthScheme;
        }
        public void SetProxyAuthScheme(string scheme)
        {
            proxyAuthScheme = scheme;
        }
        public String GetProxyAuthToken()
        {
            return proxyAuthToken;
        }
        public String GetProxyExceptions()
        {
            return proxyExceptions;
        }
        public void SetProxyExceptions(String exceptions)
        {
            proxyExceptions = exceptions;
        }
        public String GetProxyPassword()
        {
            return proxyPassword;
        }
        public void SetProxyPassword(string pw)
        {
            proxyPassword = pw;
        }
        public int GetProxyPort()
        {
            return proxyPort;
        }
        public void SetProxyPort(int port)
        {
            proxyPort = port;
        }
        public String GetProxyServer()
        {
            return proxyServer;
        }
        public void SetProxyServer(string server)
        {
            proxyServer = server;
        }
        public String GetProxySslType()
        {
            return proxySslType;
        }
        public void SetProxySslType(String ssltype)
        {
            proxySslType = ssltype;
        }
        public String GetProxyUser()
        {
            return proxyUser;
        }
        public void SetProxyUser(String user)
        {
            proxyUser = user;
        }
        public String GetReferer()
        {
            return referer;
        }
        public void SetReferer(String referer)
        {
            this.referer = referer;
        }
        public bool GetRetryOnCommonError()
        {
            return retryOnCommonError;
        }
        public void SetRetryOnCommonError(bool flage)
        {
            retryOnCommonError = flage;
        }
        public ValueList<ParseErrorInfo> GetErrorRetryPaths()
        {
            return errorRetryPaths;
        }
        public String[] GetPlatformErrors()
        {
            return platformErrors;
        }
        public void SetPlatformErrors(String[] names)
        {
            platformErrors = names;
        }
        public int[] GetRetryStatusCodes()
        {
            return retryStatusCodes;
        }
        public void SetRetryStatusCodes(int[] codes)
        {
            retryStatusCodes = codes;
        }
        public void SetSensitiveUrlParams(String vals)
        {
            sensitiveUrlParams = StringUtil.vT(StringUtil.AZ(vals, true));
        }
        public TypedList<string> GetSensitiveUrlParams()
        {
            return this.sensitiveUrlParams;
        }
        public void SetSensitiveResponseAttributes(String vals)
        {
            sensitiveResponseAttributes = StringUtil.vT(StringUtil.AZ(vals, true));
        }
        public TypedList<string> GetSensitiveResponseAttributes()
        {
            return this.sensitiveResponseAttributes;
        }
        public String GetSslCert()
        {
            return this.sslCert;
        }
        public void SetSslCert(String file)
        {
            sslCert = file;
        }
        public string GetSslClientCert()
        {
            return sslClientCert;
        }
        public void SetSslClientCert(String file)
        {
            sslClientCert = file;
        }
        public String GetSslClientCertPassword()
        {
            return this.sslClientCertPassword;
        }
        public void SetSslClientCertPassword(String pw)
        {
            this.sslClientCertPassword = pw;
        }
        public String GetSslClientCertSubject()
        {
            return this.sslClientCertSubject;
        }
        public void SetSslClientCertSubject(string name)
        {
            sslClientCertSubject = name;
        }
        public String GetSslClientCertType()
        {
            return this.sslClientCertType;
        }
        public void SetSslClientCertType(string type)
        {
            sslClientCertType = type;
        }
        public int GetTransferDataLimit()
        {
            return transferDataLimit;
        }
        public void SetTransferDataLimit(String size)
        {
            SetTransferDataLimit(StringUtil.Qj(size, transferDataLimit));
        }
        public void SetTransferDataLimit(int size)
        {
            transferDataLimit = size;
        }
        public int GetInBufferSize()
        {
            return inBufferSize;
        }
        public void SetInBufferSize(int buffersize)
        {
            inBufferSize = buffersize;
        }
        public int GetTimeout()
        {
            return timeout;
        }
        public void SetTimeout(int timeout)
        {
            this.timeout = timeout;
        }
        public int GetReadTimeout()
        {
            return readTimeout;
        }
        public String GetUrl()
        {
            return url;
        }
        public void SetUrl(String id)
        {
            url = id;
        }
        public bool HasAttachment()
        {
            return hasAttachment;
        }
        public String GetUser()
        {
            return user;
        }
        public void SetUser(String user)
        {
            this.user = user;
        }
        public String GetUserAgent()
        {
            return userAgent;
        }
        public void SetUserAgent(String useragent)
        {
            userAgent = useragent;
        }
        public bool GetTransferData()
        {
            return transferData;
        }
        public void SetTransferData(bool flag)
        {
            transferData = flag;
        }
        public bool GetSecondaryFlag()
        {
            return secondaryFlag;
        }
        public int GetVerbosity()
        {
            return verbosity;
        }
        public void SetVerbosity(String debuglevel)
        {
            verbosity = StringUtil.Qj(debuglevel, 1);
        }

        private string ValidateUrl(ColumnSpec2 props)
        {
            string requestUrl = props.eo("url");
            if (requestUrl != null && !requestUrl.ToLower().StartsWith("http://") && !requestUrl.ToLower().StartsWith("https://"))
            {
                throw UrlResolver.CreateRequest("HttpException", "The url must begin with http:// or https://", new object[0]);
            }
            return requestUrl;
        }
    }
}
