/*
 * Wraps a Vy client so callers can set up an HTTP request from an Ayy parameter set, send it, and
 * read the text or binary reply. The constructor either makes a fresh client or, when a user and
 * password are given, borrows one from a static pool keyed by "user:password" that all instances
 * share. Init or ReInit push settings to the client. v() and a(url) then run setMethod, which
 * builds the URL, headers and body, sends the request, and fills strResponse, binResponse and
 * contentTypes. When a test file is configured, setMethod replays sections of that file through
 * mockTest instead. The nested Bm sink takes client events, forwards them to httpParent, and
 * refreshes the pooled Bt record's last-use time, which drives its 20-minute expiry.
 */
using System;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using valritec;

namespace valritec
{
	/// <summary>
	/// This class is the core of the HTTP Service engine.
	/// </summary>
	internal class Axp
	{

        // index of the next section to replay from an HTTP test file
        private static int testSection = 0;
        /// <summary>
        /// Shared by every Axp in the process and keyed by "user:password". All lookups, inserts
        /// and removals take a lock on this object, because different instances can reach it at the
        /// same time.
        /// </summary>
        private static Aho<string, Bt> connectionPool = new Aho<string, Bt> ();

        private string requestUrl;
        /// <summary>
        /// This client is either owned by this instance or borrowed from a pooled Bt record. On
        /// borrowing, the constructor rebinds the client's event sink to this instance's Bm.
        /// </summary>
        private Vy httpClient = null;
        /// <summary>
        /// This sink is built before any client exists, so that a new Vy and a reused pooled one
        /// can both report events back to this instance.
        /// </summary>
        private Bm client = null;
        /// <summary>
        /// Nothing shown here assigns this field. Every Bm callback checks it for null before
        /// forwarding to it.
        /// </summary>
        private VD httpParent = null;
        /// <summary>
        /// Holds the pool key while this instance uses a pooled client. CloseCurrentConnection
        /// passes it to ReleaseConnection and then clears it.
        /// </summary>
        private string connectionRecord = null;
        /// <summary>
        /// Kept so that Bm callbacks can refresh this record's last-used time while a request is in
        /// flight. It is null when the client is not pooled.
        /// </summary>
        private Bt httpRecord = null;
        /// <summary>
        /// Fallback encoding for the request body and the response. It is used when the response
        /// content type names no charset, or when decoding with that charset throws.
        /// </summary>
        private string charset = "utf-8";
        private string postData = null;
        /// <summary>
        /// When non-null, this takes priority over postData as the body bytes in setMethod.
        /// </summary>
        private byte[] requestByteData = null;
        /// <summary>
        /// Compared against "querystring" and "multipartformdata" in setMethod. The default "URL"
        /// matches neither, so POST falls through to the form-urlencoded branch.
        /// </summary>
        private string postDataType = "URL";
        private string strResponse = null;
        private byte[] binResponse = null;
        /// <summary>
        /// Appended after the parameter parts only for the "upload" method. It starts empty, so an
        /// upload with no file data sends just the boundary and the parameters.
        /// </summary>
        private byte[] postFileData = new byte[0];
        /// <summary>
        /// Created lazily by FormMultiPartBoundary. The same value is then reused for every later
        /// multipart request made by this instance.
        /// </summary>
        private string boundaryValue = null;
        private byte[] boundaryValueArrayBytes = null;
        /// <summary>
        /// Name/value pairs from ConfigHeaders. setMethod joins them into one CRLF-separated block
        /// before each request.
        /// </summary>
        private Ahn requestHeaders = new Ahn();
        /// <summary>
        /// Shared by three encodings: the query string, the urlencoded form body, and the multipart
        /// parts.
        /// </summary>
        private Ahn postParameters = new Ahn();
        private string getParameters = "";
        private string logFile = null;
        /// <summary>
        /// Message bodies are written to the log only when this is 1 or more.
        /// </summary>
        private int verbosityLevel = 1;
        private bool hideRequestFromLog = false;
        private string connectionId = null;
        private string testFile = null;
        private string certificateStore = null;
        private bool pooled = false;
        /// <summary>
        /// Written by the Bm status callbacks (K, Xh, Xq) as the response status arrives.
        /// </summary>
        private string connectionResponseDesc = "";
        private string connectionResponseVersion = "1.1";
        /// <summary>
        /// Read in the post-request log, where a 401 adds an NTLM note about missing credentials.
        /// </summary>
        private int connectionResponseCode = 0;
        private Ahn requestCookies = new Ahn();
        /// <summary>
        /// Holds every response header except Set-Cookie, keyed by the lowercased header name. R()
        /// reads the "content-type" entry from it.
        /// </summary>
        private Ahn contentTypes = new Ahn();
        /// <summary>
        /// The Bm.P certificate callback caches the server certificate bytes, issuer and subject in
        /// these three fields.
        /// </summary>
        private byte[] sslServerCertBin = null;
        private string sslServerCertIssuer = "";
        private string sslServerCertSubject = "";


        /// <summary>
        /// Initializes a new instance of the <see cref="Axp"/> class.
        /// </summary>
        public Axp()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Axp"/> class from a parameter
        /// initialization packet.
        /// </summary>
        /// <param name="parms">The request parameters.</param>
        public Axp(Ayy parms)
            : this (parms, null, null)
        {
            
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="Axp"/> class.
		/// </summary>
		/// <param name="parms">The request parameters.</param>
        /// <param name="httpUser">User used to build the connection pool key (if any).</param>
        /// <param name="httpPassword">Password used to build the connection pool key (if any).</param>
        public Axp(Ayy parms, string httpUser, string httpPassword)
        {
            // A pool key is built only when the user passes Any.Rx and the password is non-null.
            // For example, "bob" and "pw" give the key "bob:pw". In every other case the instance
            // gets its own unpooled client.
            client = new Bm( this );

            string connKey = null;
            if (!Any.Rx(httpUser) && httpPassword != null)
            {
                connKey = String.Format("{0}:{1}", httpUser, httpPassword);
            }

            if (Any.Rx(connKey))
            {
                pooled = false;
                connectionRecord = null;

                httpClient = new Vy(client);
                if (parms != null)
                {
                    Init(parms);
                }
            }
            else
            {

                pooled = true;


                connectionRecord = connKey;

                // The whole lookup-or-create step runs under the pool lock, Init included, so two
                // instances with the same key cannot both insert a record.
                lock (connectionPool)
                {
                    if (connectionPool.ContainsKey(connKey))
                    {
                        // Reusing a record refreshes its last-used time and points the shared
                        // client at this instance's sink. From then on, events from the shared
                        // client reach this Axp and no longer reach the one that used it before.
                        httpRecord = connectionPool.t(connKey);
                        httpRecord.e();

                        httpClient = httpRecord.F;
                        httpClient.k(client);

                        if (parms != null)
                        {
                            // Only ReInit runs on a reused client. Authentication, cookies, proxy,
                            // firewall, logging and the general settings stay as the first Init
                            // left them for this key.
                            ReInit(parms);
                        }
                    }
                    else
                    {
                        // Create a new one and save it in the pool
                        httpClient = new Vy(client);
                        // KeepAlive is set before Init, so a new pooled client asks for a
                        // persistent connection whatever the parameters say.
                        httpClient.ky("KeepAlive=True");

                        httpRecord = new Bt(httpClient);

                        if (parms != null)
                        {
                            Init(parms);
                        }
                        // The record is stored only after Init succeeds. If Init throws (for
                        // example on a bad URL), nothing is added to the pool.
                        connectionPool.e(connKey, httpRecord);
                    }
                }
            }
        }

        /// <summary>
        /// Submits an HTTP request using the HTTP GET method
        /// </summary>
        /// <returns>The response from the HTTP server</returns>
        public string v()
        {
            // setMethod either sends the request or replays the next test section, and in both
            // cases fills strResponse before this read.
            setMethod("get");
            string result = U();
            // Return
            return result;
        }

        /// <summary>
        /// Submits an HTTP request to the given URL using the HTTP POST method
        /// </summary>
        /// <returns>The response from the HTTP server</returns>
        public string a(string url)
        {
            // This only stores the URL; setMethod passes it to the client. With the default
            // postDataType the request goes out as a form-urlencoded POST.
            requestUrl = url;
            setMethod("post");
            string result = U();

            return result;
        }

        /// <summary>
        /// Returns a defined header in the HTTP response from the server
        /// </summary>
        public string U(string name)
        {
            // The same client call that takes "Name=value" settings strings during configuration
            // is used here with a bare header name.
            string value = httpClient.ky(name);

            // Return
            return value;
        }

        /// <summary>
        /// This method is used to close the current connection. Should only
        /// be called after processing is complete.
        /// </summary>
        public void e()
        {
            // For a pooled client, this removes the key from the pool and closes the shared
            // client. Any other instance still holding that client is affected too.
            this.CloseCurrentConnection();
        }    
    
        
        #region HTTP Getters and Setters
        /// <summary>
        /// Gets the text response string from the server.  The response
        /// is then available to be parsed by the caller.
        /// </summary>
        /// <returns>The text string representation of the
        /// received response from the server.</returns>
        public string  U()
        {
            // Null until a request completes. It is also reset to null at the start of each real
            // request.
            return strResponse;
        }

                        
		/// <summary>
		/// Gets the binary response from the server.  The response is
		/// then available to be parsed by the caller.  This function
		/// is used when the response mime type defines the response as
		/// binary.
		/// </summary>
		/// <returns>The binary array representation of the
		/// received response from the server.</returns>
		public byte[] n()
        {
            // After a mocked request, this holds the bytes that Any.Qx produced from the replayed
            // response text.
            return binResponse;
        }

        /// <summary>
        /// Returns the content type for the last HTTP response.
        /// </summary>
        public string R()
        {
            // Response headers are stored under lowercased names, so this lookup matches
            // "Content-Type" in any case. Anything other than a string entry returns null.
            object ot = contentTypes.t( "content-type" );
            if (ot is string)
            {
                return (string) ot;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns whether the current request was cancelled.
        /// </summary>
        public bool x()
        {
            // Bm.XS calls this to decide whether to set the cancel flag and clear the collected
            // headers and cookies.
            return (httpClient.U() == 1);
        }


		/// <summary>
		/// Sets the charset to use to parse the response.
		/// </summary>
		/// <param name="charset">The charset name.</param>
		public void H(string charset)
		{
			// Overridden by the "charset" parameter when ConfigInternal runs, and by a charset
			// named in each response's content type.
			this.charset = charset;
		}

        /// <summary>
        /// Sets the URL of the request.
        /// </summary>
        /// <param name="url">The URL.</param>
        public void v(string url)
        {
            // Unlike a(url), this also sends the URL to the client right away. setMethod sends
            // requestUrl again before each request anyway.
            this.requestUrl = url;
            httpClient.kH(url);
        }

        /// <summary>
        /// Sets the data to post.  A file:// URL loads the data from that file.
        /// </summary>
        /// <param name="fileurl">The post data or the URL of the file to upload.</param>
        public void s(string fileurl)
        {
			this.postData = fileurl;
			if(!Any.Rx(fileurl) && fileurl.StartsWith("file://"))
			{
				this.postData = Any.a(AUB.v(fileurl, "file://".Length));
			}
        }

		/// <summary>
		/// Sets the content type of the request.
		/// </summary>
		/// <param name="contentType">The content type.</param>
		public void k(string contentType)
		{
			// The default POST branch keeps this content type unless it is empty or starts with
			// this class's generated multipart boundary. In those two cases it is replaced with
			// application/x-www-form-urlencoded.
			this.httpClient.R( contentType );
		}

		/// <summary>
		/// Sets the verbosity level used when logging.
		/// </summary>
		/// <param name="verbosity">The verbosity level.</param>
		public void t(int verbosity)
		{
			this.verbosityLevel = verbosity;
		}
		#endregion

        /// <summary>
        /// Gets the encoding characterset from the content-type header.
        /// </summary>
        /// <returns>The characterset.</returns>
        public static string I(string contentType)
        {
            // Returns "" when the content type is null, empty or has no charset entry, and callers
            // then fall back to the configured charset.
            string res = "";

            if ((contentType != null) && (contentType != ""))
            {
                // Example: "text/html; Charset = UTF-8" gives the pieces "text/html" and "Charset
                // = UTF-8". The second piece starts with "charset" when lowercased, splits at "="
                // into two parts, and the trimmed result is "UTF-8".
                string[] contentTypeArray = AUB.I(contentType, ";");

                int i;
                for (i = 0; i < contentTypeArray.Length; i++)
                {
                    string val = contentTypeArray[i].Trim();

                    if (val.ToLower().StartsWith("charset"))
                    {
                        string[] charsetArray = AUB.I(val, "=");

                        // A piece with more than one "=" does not give exactly two parts, so the
                        // search moves on to the next piece.
                        if (charsetArray.Length == 2)
                        {
                            res = charsetArray[1].Trim();
                            break;
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Closes the pooled HTTP connections of the given key and any that have
        /// been inactive too long.  This should only be called if the client
        /// instance has been shut down.
        /// </summary>
        public static void n(string key)
        {
            // Matching keys are collected first and released only after the lock is left, because
            // ReleaseConnection takes the same lock and changes the pool.
            System.Collections.Generic.List<string> keysToRemove = new System.Collections.Generic.List<string>();
            lock (connectionPool)
            {
                AhU entries = (connectionPool.v());
                // The trailing colon limits matching to keys whose user part is exactly key. For
                // "bob", this matches "bob:pw" but not "bobby:pw".
                string connectionKey = key + ":";
                while ((entries.VE()))
                {
                    // We need to store all of the keys to remove so we are not removing an entry while enumerating.
                    string entryKey = (string) entries.Nz();
                    Bt entryBt = connectionPool.t(entryKey);
                    // Records idle longer than their expiry are removed too, whatever user they
                    // belong to.
                    if (entryKey.StartsWith(connectionKey) || entryBt.n())
                    {
                        keysToRemove.Add(entryKey);
                    }
                }   // end while
            }   // end lock

            foreach (string keyToRemove in keysToRemove)
            {
                ReleaseConnection(keyToRemove);
            }
        }

        public static void o()
        {
            // Restarts the test replay, so the next mocked request uses the first section of the
            // test file again.
            testSection = 0;
        }


		#region Private methods

        private void Initialize(Ayy parms)
        {
            this.requestUrl = parms.GetAttr("url");

            if ((this.requestUrl != null) && !this.requestUrl.ToLower().StartsWith("http://") && !this.requestUrl.ToLower().StartsWith("https://"))
                throw Axh.c("HttpException", "The url must begin with http:// or https://", new object[0]);
        }

        private void ConfigAuthentication(Ayy parms)
        {
            string user, password, authscheme, kerberosspn, kerberosrealm, kerberoskdc, kerberostoken;
            user = parms.GetAttr("user");
            password = parms.GetAttr("password");
            authscheme = parms.GetAttr("authscheme");
            kerberosspn = parms.GetAttr("kerberosspn");
            kerberosrealm = parms.GetAttr("kerberosrealm");
            kerberoskdc = parms.GetAttr("kerberoskdc");
            kerberostoken = parms.GetAttr("kerberostoken");

            // Maps the scheme name to the numeric value passed to the client: basic 0, digest 1,
            // none 3, ntlm 4, negotiate 5. Unrecognized names set nothing, which keeps the
            // client's existing scheme.
            if (!Any.Rx(authscheme))
            {
                if (AUB.m(authscheme, "basic"))
                    this.httpClient.t( 0 );
                else if (AUB.m(authscheme, "digest"))
                    this.httpClient.t( 1 );
                else if (AUB.m(authscheme, "none"))
                    this.httpClient.t( 3 );
                else if (AUB.m(authscheme, "ntlm"))
                    this.httpClient.t( 4 );
                else if (AUB.m(authscheme, "negotiate"))
                    this.httpClient.t( 5 );
            }
            if (!Any.Rx(kerberosspn))
            {
                // The SPN and token are wrapped in double quotes inside the settings string.
                this.httpClient.ky( "KerberosSPN=\"" + kerberosspn + "\"" );
            }
            if (!Any.Rx(kerberostoken))
            {
                this.httpClient.ky( "KerberosToken=\"" + kerberostoken + "\"" );
            }
            if (!Any.Rx(user))
            {
                this.httpClient.kf(user);
            }
            if (!Any.Rx(password))
            {
                this.httpClient.kN(password);
            }
        }

        private void ConfigLogging(Ayy parms)
        {
            // Each internalconfig value is passed to the client unchanged, in the order it appears
            // in the parameters.
            if (parms.GetAttrCount("internalconfig") > 0)
            {
                int i, count;
                count = parms.GetAttrCount("internalconfig");
                for (i = 0; i < count; i++)
                {
                    this.httpClient.ky( parms.GetAttr("internalconfig", i) );
                }
            }

            string strRecordTo = parms.GetAttr("recordtofile");
            if (!Any.Rx(strRecordTo))
            {
                this.httpClient.ky( "RecordToFile=\"" + strRecordTo + "\"" );
            }

            if (Any.kg(parms.GetAttr("UseManagedSecurityAPI"), false))
            {
                this.httpClient.ky("UseManagedSecurityAPI=true");
            }

            if (Any.kg(parms.GetAttr("UsePlatformHTTP"), false))
            {
                // Choosing the platform client also turns KeepAlive on.
                this.httpClient.ky("UsePlatformHTTPClient=true");
                this.httpClient.ky("KeepAlive=True");
            }

            if (!Any.Rx(parms.GetAttr("SSLEnabledProtocols")))
            {
                this.httpClient.ky("SSLEnabledProtocols=" + parms.GetAttr("SSLEnabledProtocols"));
            }
        }

        private void ConfigHeaders(Ayy parms)
        {
            // Header names and values are paired by index, so the i-th header:name goes with the
            // i-th header:value. Unequal counts throw before any header is stored.
            if (parms.GetAttrCount("header:name") > 0)
            {
                int l_intHeaderNameCount = parms.GetAttrCount("header:name");
                int l_intHeaderValueCount = parms.GetAttrCount("header:value");

                if (l_intHeaderNameCount != l_intHeaderValueCount)
                    throw new Anj("Mismatch between header:name and header:value parameters");

                int l_intIndex;
                string l_strCurHeaderName;
                string l_strCurHeaderValue;

                for (l_intIndex = 0; l_intIndex < l_intHeaderNameCount; l_intIndex++)
                {
                    l_strCurHeaderName = parms.GetAttr("header:name", l_intIndex);
                    l_strCurHeaderValue = parms.GetAttr("header:value", l_intIndex);
                    requestHeaders.G(l_strCurHeaderName, l_strCurHeaderValue);
                }
            }
        }
        private void ConfigProxy(Ayy parms)
        {
            string proxyServer = null;
            string proxyAuto = "false";
            int proxyPort = -1;
            string proxyUser = null;
            string proxyPassword = null;
            string proxyAuthToken = null;
            string proxyAuthScheme = null;
            string proxySSLType = "auto";


            // A missing proxy_auto becomes "false", and any given value is lowercased. Only the
            // exact text "true" then turns on automatic proxy detection.
            proxyServer = parms.GetAttr("proxy_server");
            proxyAuto = parms.GetAttr("proxy_auto");
            if (Any.Rx(proxyAuto))
                proxyAuto = "false";          else
                proxyAuto = proxyAuto.ToLower();
            // Manual proxy settings are read only when a server is given and auto mode is off.
            // With proxy_auto=true, proxy_server and the other proxy attributes are ignored.
            if (!Any.Rx(proxyServer) && proxyAuto.Equals("true") == false)
            {
                proxyPort = Any.kw(parms.GetAttr("proxy_port"), 0);
                proxyUser = parms.GetAttr("proxy_user");
                proxyPassword = parms.GetAttr("proxy_password");
                proxyAuthToken = parms.GetAttr("proxy_authtoken");
                proxyAuthScheme = parms.GetAttr("proxy_authscheme");

                var ssltype = parms.GetAttr("proxy_ssltype");
                // An absent proxy_ssltype keeps the "auto" default. An unrecognized value leads to
                // no SSL-type call below.
                if (ssltype != null)
                    proxySSLType = ssltype;
            }

            if (!Any.Rx(proxyServer) && proxyAuto.Equals("true") == false)
            {
                this.httpClient.s( proxyServer, proxyPort );

                if (!Any.Rx(proxyAuthScheme))
                {
                    // Proxy scheme values: basic 0, digest 1, proprietary 2, none 3, ntlm 4,
                    // negotiate 5. The authentication scheme mapping uses the same numbers.
                    if (AUB.m(proxyAuthScheme, "basic"))
                        this.httpClient.km( 0 );
                    else if (AUB.m(proxyAuthScheme, "digest"))
                        this.httpClient.km( 1 );
                    else if (AUB.m(proxyAuthScheme, "proprietary"))
                        this.httpClient.km( 2 );
                    else if (AUB.m(proxyAuthScheme, "none"))
                        this.httpClient.km( 3 );
                    else if (AUB.m(proxyAuthScheme, "ntlm"))
                        this.httpClient.km( 4 );
                    else if (AUB.m(proxyAuthScheme, "negotiate"))
                        this.httpClient.km( 5 );
                }
                if (!Any.Rx(proxyUser))
                {
                    this.httpClient.kL( proxyUser );
                }
                if (!Any.Rx(proxyPassword))
                {
                    this.httpClient.kR( proxyPassword );
                }
                if (!Any.Rx(proxyAuthToken))
                {
                    // The token is passed as the raw value of a ProxyAuthorization setting,
                    // without quotes.
                    this.httpClient.ky( "ProxyAuthorization=" + proxyAuthToken );
                }
                if (AUB.m(proxySSLType, "auto"))
                    this.httpClient.kA( 0 );
                else if (AUB.m(proxySSLType, "always"))
                    this.httpClient.kA( 1 );
                else if (AUB.m(proxySSLType, "never"))
                    this.httpClient.kA( 2 );
                else if (AUB.m(proxySSLType, "tunnel"))
                    this.httpClient.kA( 3 );
            }

            // Auto mode turns off proxy read errors and passes true to kq. It is the only branch
            // that calls either.
            if (proxyAuto.Equals("true"))
            {
                this.httpClient.ky( "RaiseProxyReadErrors=false" );
                this.httpClient.kq(true);
            }
        }

        private void ConfigFirewall(Ayy parms)
        {
            string firewall_server = parms.GetAttr("firewall_server");

            if (!Any.Rx(firewall_server))
            {
                // The port is read through Any.kw with a fallback argument of 0.
                int firewall_port = Any.kw(parms.GetAttr("firewall_port"), 0);
                string firewall_user = parms.GetAttr("firewall_user");
                string firewall_password = parms.GetAttr("firewall_password");
                string firewall_type = Any.kP(parms.GetAttr("firewall_type"), "");

                // The client's I() is called before the server, port and credentials are set.
                this.httpClient.I();

                this.httpClient.H(firewall_server);
                this.httpClient.s(firewall_port);

                // The password is applied only together with a non-empty user.
                if (!Any.Rx(firewall_user))
                {
                    this.httpClient.kw(firewall_user);
                    this.httpClient.o(firewall_password);
                }

                // Firewall type values: none 0, tunnel 1, socks4 2, socks5 3. An empty or unknown
                // type leaves the type unset.
                if (AUB.m(firewall_type, "none"))
                    this.httpClient.I(0);
                else if (AUB.m(firewall_type, "tunnel"))
                    this.httpClient.I(1);
                else if (AUB.m(firewall_type, "socks4"))
                    this.httpClient.I(2);
                else if (AUB.m(firewall_type, "socks5"))
                    this.httpClient.I(3);
            }
        }

        private void ConfigInternal(Ayy parms)
        {
            // This local shadows the field. Only a value that passes Any.Rx replaces this.charset.
            string charset = parms.GetAttr("charset");
            if (!Any.Rx(charset))
                this.charset = charset;

            // The log file, verbosity, redaction flag and connection id are read only when a
            // verbosity attribute exists. Without one, the log file stays null and setMethod
            // writes no log at all.
            if (!Any.Rx(parms.GetAttr("verbosity")))
            {
                this.logFile = parms.GetAttr("logfile");
                this.verbosityLevel = Any.kw(parms.GetAttr("verbosity"), 1);
                this.hideRequestFromLog = Any.kg(parms.GetAttr("hiderequestfromlogfile"), false);
                this.connectionId = parms.GetAttr("connectionid");
            }

            // A non-empty test file sends every later v()/a() call to mockTest instead of the
            // network.
            this.testFile = parms.GetAttr("__httptestfile");
            this.certificateStore = parms.GetAttr("sslcert");

            if (!Any.Rx(parms.GetAttr("localhost")))
            {
                this.httpClient.kU(parms.GetAttr("localhost"));
            }
        }

        private void GeneralConfig()
        {
            // These defaults are applied first in Init, so later steps can override them. The
            // 60-second timeout set here is replaced straight away by the "timeout" attribute,
            // which also defaults to 60.
            this.httpClient.ky("SynchronizeEvents=false");
            this.httpClient.ky("OutBufferSize=0x10100");
            this.httpClient.ky("InBufferSize=0x10100");
            this.httpClient.ky("SSLIncludeCertChain=True");
            this.httpClient.ky("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip");

            this.httpClient.ky("HTTPVersion=1.1");
            this.httpClient.U(true);
            this.httpClient.kk(1);

            this.httpClient.kb(60);
        }

        private void Init(Ayy parms)
        {
            // The order matters. The general defaults come first, URL validation comes next so a
            // bad URL throws before further setup, and later settings (timeout, KeepAlive from
            // UsePlatformHTTP) overwrite the defaults.
            GeneralConfig();

            Initialize(parms);

            ConfigAuthentication(parms);

            ConfigCookies(parms);

            ConfigHeaders(parms);

            this.httpClient.kb(Any.kw(parms.GetAttr("timeout"), 60));

            ConfigProxy(parms);

            ConfigFirewall(parms);

            ConfigLogging(parms);

            ConfigInternal(parms);
        }

        private void ReInit(Ayy parms)
        {
            // Used for reused pooled clients. Only the URL, this instance's headers and the
            // per-call internal settings are refreshed, so client-level settings made by the first
            // Init stay in place.
            Initialize(parms);
            ConfigHeaders(parms);
            ConfigInternal(parms);
        }

        private void ConfigCookies(Ayy parms)
        {
            // Attribute keys look like "cookie:session". Skipping the seven characters of
            // "cookie:" leaves the cookie name, here "session", and the full key is used to read
            // the value.
            string[] cookies = parms.ListAttrs("cookie:*");
            if (cookies != null)
            {
                for (int i = 0; i < cookies.Length; i++)
                {
                    string cookieKey = cookies[i];
                    this.httpClient.t(AUB.v(cookieKey, 7), parms.GetAttr(cookieKey));
                }
            }
        }



		private void setMethod(string method)
		{
			// A configured test file skips all network work, including the response-state reset
			// below.
			string testRequest = this.testFile;
			if(!Any.Rx(testRequest)) {
				mockTest(method);
			} else {

				// Clearing the response text, headers and cookies stops a failed request from
				// leaving data from the previous call behind.
				strResponse = null;
				contentTypes = new Ahn();
				requestCookies = new Ahn();

				// process post data with uri string
				httpClient.kH(requestUrl);
                if (AUB.m(method, "post"))
                {
                    string tempPostDataType = this.postDataType;
                    // A POST with postDataType "querystring" is sent as a GET. For parameters a=1
                    // and b=2 the URL becomes requestUrl?a=1&b=2, and method is rewritten to "get"
                    // for everything that follows.
                    if (!Any.Rx(tempPostDataType) && AUB.m(tempPostDataType, "querystring"))
					{
						// Override method to be a GET.  Add the query string to the end of the request URL
                        method = "get";
                        httpClient.kH(requestUrl + "?" + BuildString(postParameters));
					}
				}

				// process custom headers
				if(requestHeaders != null && requestHeaders.I() > 0)
				{

					// Each header is written as "Name: value\r\n", and an empty value becomes two
					// double-quote characters.
					AUm headerBuffer = new AUm();
					AhU e = (requestHeaders.j());
					while(e.VE()) 
					{
						String name = (String)e.Nz();
						String val = (String)requestHeaders.t(name);

						headerBuffer.gE(name);
						headerBuffer.gE(": ");
						
						if (Any.Rx(val))
							headerBuffer.gE("\"\"");
						else
							headerBuffer.gE(val);
						
						headerBuffer.gE("\r\n");
					}
					// Drops the final two characters, so "A: 1\r\nB: 2\r\n" becomes "A: 1\r\nB: 2"
					// with no trailing CRLF.
					httpClient.kt(headerBuffer.ToString().Substring(0, (headerBuffer.I()-2)));
				}

				// data to post, handle content here
                byte[] arrayPostData = requestByteData;
                if (arrayPostData == null)
				{
					// The raw byte body wins. Otherwise postData is encoded with the configured
					// charset, and this happens even for methods that send no body.
					arrayPostData = Any.kJ(postData, charset);
				}

				if(AUB.m(method, "patch")) {
					httpClient.kg("PATCH");
					httpClient.kV(arrayPostData);
				} else if(AUB.m(method, "put")) {
					httpClient.kg("PUT");
					httpClient.kV(arrayPostData);
				} else if(AUB.m(method, "post")) {
                    // Only the "multipartformdata" test can match here, because a querystring POST
                    // was already turned into a GET above.
                    string tempPostDataType = this.postDataType;
                    if (AUB.m(tempPostDataType, "querystring"))
					{
						httpClient.kH(requestUrl + "?" + BuildString(postParameters));
                        httpClient.kg("GET");
                    }
					else if(AUB.m(tempPostDataType, "multipartformdata"))
					{
						if(Any.Rx(boundaryValue))
							FormMultiPartBoundary();

						httpClient.kg("POST");
						// The boundary is quoted in the header. The body delimiters are built from
						// boundaryValueArrayBytes, which already carries the "--" prefix.
						httpClient.R("multipart/form-data; boundary=\""+boundaryValue+"\"");

						// The multipart branch throws away the body built from postData and
						// requestByteData. Only the boundary, the parameters and the closing bytes
						// are sent.
						arrayPostData = new byte[0];

						// Add Boundary String
                        int len = boundaryValueArrayBytes.Length;
						// Body layout: the opening delimiter, then for each parameter a CRLF, the
						// Content-Disposition header, the value, a CRLF and the delimiter again,
						// and finally the two closing bytes.
						arrayPostData = Resize(arrayPostData, len);
						CopyInto(boundaryValueArrayBytes, arrayPostData, 0);

						// Add Parameter Data
						if(postParameters != null && postParameters.I() > 0)
						{
							byte[] byteBoundaryParameters = Any.kJ(FormMultiPartParameters(postParameters), charset);

							// add multipart parameters
							len = arrayPostData.Length;
							arrayPostData = Resize(arrayPostData,arrayPostData.Length+byteBoundaryParameters.Length);
							CopyInto(byteBoundaryParameters,arrayPostData,len);
						}

						// Add Ending Boundary
						len = arrayPostData.Length;
						// Grows the buffer by two bytes and writes the fixed two-byte terminator
						// after the last delimiter.
						arrayPostData = Resize(arrayPostData, len + 2);
						byte[] ldbyte = new byte [2] {45, 45};
						CopyInto(ldbyte, arrayPostData, len);

						// Set Post Data
						httpClient.kV(arrayPostData);
					}
					else
					{

						// Set Method
						httpClient.kg("POST");

						// Set Post Data (If any was supplied)
						if (arrayPostData == null || arrayPostData.Length == 0)
							arrayPostData = Any.kJ(BuildString(postParameters),charset);

						String contentTypeStr = httpClient.d();

						// An empty content type, or one left over from an earlier multipart
						// request (it starts with the generated boundary prefix), is replaced with
						// the urlencoded type. A content type set through k() is kept.
						if(Any.Rx(contentTypeStr)
							|| contentTypeStr.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService."))
						{
							httpClient.R("application/x-www-form-urlencoded");
						}

						httpClient.kV(arrayPostData);
					}


                }
                else if (AUB.m(method, "get"))
				{
                    // getParameters starts empty and is passed to the client on every GET.
                    httpClient.kP(getParameters);
                    httpClient.kg("GET");
                }
				else if (AUB.m(method, "delete"))
				{
					httpClient.kg("DELETE");
				}
                else if (AUB.m(method, "upload"))
                {
                    // Use HTTP POST and build a Multi-Part form request string
                    if(Any.Rx(boundaryValue))
                        FormMultiPartBoundary();

                    // Upload is built like the multipart POST, except that postFileData is
                    // appended after the parameter parts and before the two closing bytes.
                    // postFileData has to carry its own part headers and trailing delimiter.
                    httpClient.kg("POST");
                    httpClient.R("multipart/form-data; boundary=\"" + boundaryValue + "\"");

                    byte[] arrayBoundaryData = new byte[0];

                    // Add Boundary String
                    int len = boundaryValueArrayBytes.Length;
                    arrayBoundaryData = Resize(arrayBoundaryData, len);
                    CopyInto(boundaryValueArrayBytes, arrayBoundaryData, 0);

                    // Add Parameter Data
                    if (postParameters != null && postParameters.I() > 0)
                    {
                        byte[] byteBoundaryParameters = Any.kJ(FormMultiPartParameters(postParameters), charset);

                        // add multipart parameters
                        len = arrayBoundaryData.Length;
                        arrayBoundaryData = Resize(arrayBoundaryData, arrayBoundaryData.Length + byteBoundaryParameters.Length);
                        CopyInto(byteBoundaryParameters, arrayBoundaryData, len);
                    }

                    // Add Attachment Data
                    if (postFileData != null && postFileData.Length > 0)
                    {
                        len = arrayBoundaryData.Length;
                        arrayBoundaryData = Resize(arrayBoundaryData, arrayBoundaryData.Length + postFileData.Length);
                        CopyInto(postFileData, arrayBoundaryData, len);
                    }

                    len = arrayBoundaryData.Length;
                    arrayBoundaryData = Resize(arrayBoundaryData, len + 2);
                    byte[] ldbyte = new byte[2] { 45, 45 };
                    CopyInto(ldbyte, arrayBoundaryData, len);

                    httpClient.kV(arrayBoundaryData);

                }

				try 
				{
					// The method name picks the client call. GET, HEAD and PUT each have their own
					// call. POST, PATCH, DELETE and upload all go through ks, with the verb set
					// earlier through kg.
					httpClient.kI(0);

					// pre-logging
					if (!Any.Rx(logFile)) 
					{
						Ack.m(logFile).c(2, "[Request] {0} {1}", new object[] {method.ToUpper(), httpClient.Q()});
					}

					if(AUB.m(method, "get")) 
					{
						httpClient.kJ(httpClient.Q());
					} 
					else if(AUB.m(method, "head")) 
					{
						httpClient.ko(httpClient.Q());
					} 
					else if(AUB.m(method, "put")) 
					{
						httpClient.kC(httpClient.Q());
					}
					else
					{
						httpClient.ks(httpClient.Q());				
					}
                    binResponse = httpClient.p();	// updated with Binary value
					
					// Response header lines are split at the first ": ". The name is lowercased
					// before it is stored, and lines without ": " are skipped.
					string[] headers = Any.km(httpClient.j(), "\r\n");

					for(int i = 0; i < headers.Length; i++) 
					{
						string curHeader = headers[i];
						if(curHeader.IndexOf(": ") > -1)
						{
							String v = AUB.v(curHeader, curHeader.IndexOf(": ") + 2);
							curHeader = AUB.k(curHeader, 0, curHeader.IndexOf(": "));
                            // Set-Cookie lines are left out of contentTypes, because cookies are
                            // gathered separately through the sink's f callback.
                            if (!AUB.m(curHeader, "Set-Cookie"))
							{
								contentTypes.G(curHeader.ToLower(), v);
							}
						}
					}

                    // get response content type and set encoding so U() works
					string contentType = this.R();

					// A charset named in the response beats the configured one. If decoding with
					// it throws, the body is decoded again with the configured charset, so a bad
					// charset name never fails the request.
					if(!Any.Rx(contentType))
					{
						try
						{
							// get character set in content type string
							String responseCharset = Axp.I(contentType);
                            // try to decode content based on charset
							if(!Any.Rx(responseCharset))
								strResponse = Any.ko(binResponse, responseCharset);
							else
								strResponse = Any.ko(binResponse, charset);
						}
						catch(Exception)
                        {
                            strResponse = Any.ko(binResponse, charset);
                        }
					}
					else
					{
                        strResponse = Any.ko(binResponse, charset);
					}
				}
				catch(Exception exc)
				{
					// Whatever bytes the client holds are decoded before the exception is wrapped
					// in Anj and rethrown, so U() still gives the partial or error body to a
					// caller that catches it.
					strResponse = Any.ko(httpClient.p(), charset);
					throw new Anj(exc);
				}

				finally
				{
					// post-logging
					if (!Any.Rx(logFile)) 
					{
						Ack.m(logFile).c(2, "[Response] {0}", new object[] {httpClient.F()});

						AUm buf = new AUm();
						if (!Any.Rx(connectionId))
						{
							buf.gE("[Connection: ").gE(connectionId).gE("]\t");
						}

                        buf.gE("[Request]\r\n[HTTP Headers]\r\n");
						buf.gE("HTTP Auth Scheme: ").gE((object)httpClient.G());
						buf.gE("\r\nUser: ").gE(httpClient.t());
						// The password is passed through Any.s before it is written to the log.
						buf.gE("\r\nPassword: ").gE(Any.s(httpClient.v(), ".", "*")).gE("\r\n");

						// The value 4 is the one ConfigAuthentication sets for "ntlm". The note is
						// added only when neither a user nor a password is set on the client.
						if (httpClient.G() == 4 && Any.Rx(httpClient.t()) && Any.Rx(httpClient.v()))
						{
							buf.gE("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");

							if (connectionResponseCode == 401)
							{
								buf.gE("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
							}
						}

						buf.gE(httpClient.ky("SentHeaders"));
						
						if (verbosityLevel >= 1)
						{
							// post the sent data, if any
                            byte[] postedBytes = httpClient.a();
                            if (postedBytes != null)
							{
								// The hiderequestfromlogfile setting replaces the sent body with a
								// fixed notice and still writes the request headers.
								if (hideRequestFromLog)
								{
									buf.gE("Request may contain sensitive data and has been redacted.");
								}
								else
								{
									buf.gE(Any.QO(postedBytes));
								}
							}
						}

						buf.gE("\r\n");
						Ack.m(logFile).I(3, buf.ToString());

						// RESPONSE HEADERS
						buf.G(0);
						if (!Any.Rx(connectionId))
						{
							buf.gE("[Connection: " + connectionId + "]\t");
						}

                        buf.gE("[Response]\r\n[HTTP Headers]\r\n").gE(httpClient.F()).gE("\r\n").gE(httpClient.j());

						if (verbosityLevel >= 1)
						{
                            // This logs the received body again; the variable name is reused from
                            // the request section.
                            byte[] postedBytes = httpClient.p();
                            if (postedBytes != null)
							{
								buf.gE( Any.QO(postedBytes) );
							}
						}

						// Remaining response and output
						Ack.m(logFile).I(3, buf.ToString());
					}
				}
			}
		}

        private void mockTest(string method)
        {
            // Uses the text Any.a returns for the test file path. The first directive line, and
            // each line that nextdata points to, is a "|"-separated list of directives.
            string testText = Any.a(this.testFile);
            string newlineChar = "\r\n";

            // CRLF takes priority, then LF. If the text has neither, the separator is empty, the
            // section scan below is skipped, and no directives are read.
            if (testText.IndexOf("\r\n") <= -1)
            {
                // this is ok still, if there are no new line characters then we need to process 1 line
                if (testText.IndexOf("\n") > -1)
                    newlineChar = "\n";
                else
                    newlineChar = "";
            }

            string tempRequestType = "xml";
            int start_requestLine = -1, end_requestLine = -1, start_responseHeaders = -1, end_responseHeaders = -1, start_responseLines = -1, end_responseLines = -1;
            bool ignoreCase = true;
            bool ignoreSequence = false;
            string tempURL = null;
            string tempMethod = null;

            string[] lines = Any.km(testText, newlineChar);

            if(newlineChar.Length > 0) {
                int ind = 0;
                int count = 0;
                int nextData = -1;
                while(true)
            {
                // A nextdata line number beyond the end of the file throws here, on the next pass.
                if((ind) >= lines.Length) 
                {                    
                    throw new Anj("The working line: " + ind + " is greater than file lines.");
                }

                string[] cd = Any.km(lines[ind], "|");
                for(int i = 0; i < cd.Length; i++)
                {
                    cd[i] = cd[i].Trim();

                    // Line ranges are 1-based and inclusive. Directive names are matched
                    // case-insensitively, so RequestLines=3,5 selects the fourth to sixth entries
                    // of lines, indices 2 to 4.
                    if (cd[i].ToLower().StartsWith("requestlines=")) 
                    {
                        cd[i] = cd[i].Substring(13);
                        if((cd[i].IndexOf(",") > 0) && (cd[i].IndexOf(",") < cd[i].Length))
                        {
                            start_requestLine = Any.RE(cd[i].Substring(0, cd[i].IndexOf(",")));
                            end_requestLine = Any.RE(cd[i].Substring(cd[i].IndexOf(",") + 1));
                        }	
                    } 
                    else if (cd[i].ToLower().StartsWith("responselines=")) 
                    {
                        cd[i] = cd[i].Substring(14);
                        if((cd[i].IndexOf(",") > 0) && (cd[i].IndexOf(",") < cd[i].Length))
                        {
                            start_responseLines = Any.RE(cd[i].Substring(0, cd[i].IndexOf(",")));
                            end_responseLines = Any.RE(cd[i].Substring(cd[i].IndexOf(",") + 1));
                        }
                    } 
                    else if (cd[i].ToLower().StartsWith("responseheaders=")) 
                    {
                        cd[i] = cd[i].Substring(16);
                        if((cd[i].IndexOf(",") > 0) && (cd[i].IndexOf(",") < cd[i].Length))
                        {
                            start_responseHeaders = Any.RE(cd[i].Substring(0, cd[i].IndexOf(",")));
                            end_responseHeaders = Any.RE(cd[i].Substring(cd[i].IndexOf(",") + 1));
                        }
                    }
                    else if (cd[i].ToLower().StartsWith("validaterequest="))
                    {
                        tempRequestType = cd[i].Substring(16);
                    } 
                    else if (cd[i].ToLower().Equals("caseinsensitive"))
                    {
                        // With the default, names and prefixes must match exactly.
                        // "caseinsensitive" sets this flag to false, which makes validateXML and
                        // validateJson compare lowercased names instead.
                        ignoreCase = false;
                    }
                    else if (cd[i].ToLower().Equals("ignoreorder"))
                    {
                        ignoreSequence = true;
                    }
                    else if (cd[i].ToLower().StartsWith("nextdata="))
                    {
                        nextData = Any.RE(cd[i].Substring(9));
                    }
                    else if (cd[i].ToLower().StartsWith("validateurl="))
                    {
                        tempURL = cd[i].Substring(12);
                    }
                    else if (cd[i].ToLower().StartsWith("validatehttpmethod="))
                    {
                        tempMethod = cd[i].Substring(19);
                    }

                }

                // A section without nextdata is the last one and is used as is. The static
                // testSection picks which earlier section this call stops at, and it advances on
                // every call.
                if(nextData == -1)
                    break;
                if(count == testSection)
                {
                    testSection++;
                    break;
                }
                count++;
                ind = nextData - 1;
                nextData = -1;
                // The URL and method expectations are cleared before moving on, so only those on
                // the chosen line apply.
                tempURL = null;
                tempMethod = null;
            }

                if(nextData == -1)
                    o();

            }
            // The URL is compared with exact, case-sensitive equality. The method comparison goes
            // through AUB.m.
            if(tempURL != null && !tempURL.Equals(requestUrl))
                throw new Anj("The submitted url does not match the expected url.\r\nSubmitted " + requestUrl +
                    ".\r\nExpected " + tempURL);
            if(tempMethod != null && !AUB.m(tempMethod, method))
                throw new Anj("The submitted method does not match the expected method. Submitted " + method +
                    ". Expected " + tempMethod + ".");

            string expectedData = "";
            string responseData = "";

            bool validate = false;
            // A range is required to be valid: start at least 1, end at least start, and end no
            // larger than the line count. Otherwise the test throws.
            if (end_requestLine > -1 || start_requestLine > -1)
            {
                validate = true;
                if (end_requestLine > (start_requestLine - 1) && (start_requestLine - 1) > -1 && end_requestLine <= lines.Length)
                {
                    for (int i = (start_requestLine - 1); i < end_requestLine; i++)
                    {
                        expectedData += lines[i] + "\r\n";
                    }
                }
                else
                {
                    throw new Anj("There is a problem with the test. Please make sure the RequestLines are set properly.");
                }
            }
            // Replayed headers go into contentTypes under lowercased names, so R() and the charset
            // lookup read them just as they read real response headers.
            if (end_responseHeaders > -1 || start_responseHeaders > -1)
            {
                if (end_responseHeaders > (start_responseHeaders - 1) && (start_responseHeaders - 1) > -1 && end_responseHeaders <= lines.Length)
                {
                    for (int i = start_responseHeaders - 1; i < end_responseHeaders; i++)
                    {
                        // parse out headers into the response header table
                        string strHeaderRequested = lines[i];
                        try
                        {
                            string header = AUB.k(strHeaderRequested, 0, strHeaderRequested.IndexOf(": "));
                            string value = AUB.v(strHeaderRequested, strHeaderRequested.IndexOf(": ") + 2);

                            contentTypes.G(header.ToLower(), value);
                        }
                        catch (Exception)
                        {
                            // Any exception from splitting a header line at ": " is reported as a
                            // malformed ResponseHeaders range.
                            throw new Anj("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
                        }
                    }
                }
                else
                {
                    throw new Anj("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
                }
            }
            if (end_responseLines > -1 || start_responseLines > -1)
            {
                if (end_responseLines > (start_responseLines - 1) && (start_responseLines - 1) > -1 && end_responseLines <= lines.Length)
                {
                    for (int i = (start_responseLines - 1); i < end_responseLines; i++)
                    {
                        // Each replayed response line gets CRLF appended, the last one included.
                        responseData += lines[i] + "\r\n";
                    }
                }
                else
                {
                    throw new Anj("There is a problem with the test. Please make sure the ResponseLines are set properly.");
                }
            }

            // Validate Request
            if (validate)
            {
                // A RequestLines range makes a non-empty postData mandatory. Bodies set only
                // through requestByteData or parameters are not seen here.
                if (Any.Rx(postData))
                {
                    throw new Anj("Component failed to submit postdata when postdata was expected.");
                }
                else
                {
                    // tempRequestType defaults to "xml" and is matched case-insensitively. Both
                    // documents are loaded and positioned at their root element, "/[1]", before
                    // the recursive comparison.
                    if (tempRequestType.ToLower().Equals("xml"))
                    {
                        Vk sPost = new Vk();
                        Vk cPost = new Vk();

                        sPost.kG("ResolveXPathOnSet=false");
                        cPost.kG("ResolveXPathOnSet=false");

                        sPost.kb(postData);
                        cPost.kb(expectedData);

                        sPost.kk("/[1]");
                        cPost.kk("/[1]");

                        validateXML(sPost, cPost, ignoreCase, ignoreSequence);
                    }
                    else if (tempRequestType.ToLower().Equals("json"))
                    {
                        Vh sPost = new Vh();
                        Vh cPost = new Vh();

                        sPost.l(postData);
                        cPost.l(expectedData);

                        sPost.v("/");
                        cPost.v("/");

                        validateJson(sPost, cPost, ignoreCase, ignoreSequence);
                    }
                    else if (tempRequestType.ToLower().Equals("text"))
                    {
                        // Text mode compares the two whole strings after trimming, and the
                        // comparison is case-sensitive.
                        if (!expectedData.Trim().Equals(postData.Trim()))
                            throw new Anj("The submitted request text does not match the expected request text.");
                    }
                    else
                    {
                        throw new Anj("Unable to validate a request of type " + tempRequestType + ". Only XML, JSON, and TEXT are currently supported.");
                    }
                }
            }

            // Return Data
            strResponse = responseData;
            // binResponse is derived from the replayed text, and any earlier real response is
            // replaced.
            this.binResponse = Any.Qx(responseData);

            if (httpParent != null)
            {
                // report the response in chunks of up to 1024 bytes
                int start = 0;
                int end = 0;

                while (end < this.binResponse.Length)
                {
                    start = end;
                    // Each step advances by 1024 bytes or by what is left. For 2500 bytes the
                    // chunks cover 0–1024, 1024–2048 and 2048–2500, so the last chunk is 452
                    // bytes.
                    end += end + 1024 < this.binResponse.Length ? 1024 : this.binResponse.Length - end;

                    byte[] imByte = new byte[end - start];

                    for (int j = 0; j < imByte.Length; j++)
                    {
                        imByte[j] = this.binResponse[start + j];
                    }

                    httpParent.b(1, (end - start), 10, imByte);

                }
            }       
        }

   

        private void validateXML(Vk sPost, Vk cPost, bool ignoreCase, bool ignoreSequence)
        {
            // With the default flag, names must be exactly equal; with caseinsensitive they are
            // compared lowercased. Prefixes follow the same rule.
            if (!(ignoreCase || cPost.Y().ToLower().Equals(sPost.Y().ToLower())) || (ignoreCase && !cPost.Y().Equals(sPost.Y())))
                throw new Anj("Element names do not match. Expected " + cPost.Y() + " but found " + sPost.Y());

            if (!(ignoreCase || cPost.I().ToLower().Equals(sPost.I().ToLower())) || (ignoreCase && !cPost.I().Equals(sPost.I())))
                throw new Anj("Prefixes do not match. For element " + cPost.Y() + " expected prefix " + cPost.I() + " but found " + sPost.I());

            // Child and attribute counts must match exactly, whatever ignoreOrder says.
            if (cPost.B() != sPost.B())
                throw new Anj("Children count does not match for element " + cPost.Y() + ".");

            if (cPost.c() != sPost.c())
                throw new Anj("Attribute count does not match for element " + cPost.Y() + ".");

            // Attributes are compared by position, so the same attributes in a different order
            // fail. Attribute values are always compared exactly.
            for (int j = 0; j < cPost.c(); j++)
            {
                if (!(!ignoreCase || cPost.d(j).Equals(sPost.d(j))) || !(ignoreCase || cPost.d(j).ToLower().Equals(sPost.d(j).ToLower())))
                    throw new Anj("Attributes do not match for element " + cPost.Y() + ". Expected attribute named " + cPost.d(j) + " but instead found " + sPost.d(j) + ".");

                if (!(!ignoreCase || cPost.v(j).Equals(sPost.v(j))) || !(ignoreCase || cPost.v(j).ToLower().Equals(sPost.v(j).ToLower())))
                    throw new Anj("Attribute prefixes do not match for element " + cPost.Y() + " attribute " + cPost.d(j) + ". Expected prefix " + cPost.v(j) + " but instead found " + sPost.v(j) + ".");

                if (!cPost.Y(j).Equals(sPost.Y(j)))
                    throw new Anj("Attribute values do not match for element " + cPost.Y() + " attribute " + cPost.d(j) + ". Expected value " + cPost.Y(j) + " but instead found " + sPost.Y(j) + ".");
            }

            // An expected value of "*" accepts any submitted value.
            if (!(cPost.n() == "*") && !(cPost.n().Equals(sPost.n())))
            {
                throw new Anj("Element values do not match. Expected element " + cPost.Y() + " to have value " + cPost.n() + ", but instead found " + sPost.n() + ".");
            }

            for (int j = 0; j < cPost.B(); j++)
            {
                // Both documents are moved to child j+1 by appending "/[j+1]" to the current path,
                // and both are moved back afterwards, so the recursion leaves the parents'
                // positions unchanged.
                String xPathString = cPost.t();
                String sPath = sPost.t();
                cPost.kk(xPathString + "/[" + (j + 1) + "]");
                sPost.kk(sPath + "/[" + (j + 1) + "]");

                // With ignoreorder, when the child at the same position has a different name, the
                // submitted children are scanned from the first one on for the first name that
                // matches.
                if (ignoreSequence && !AkF.HH(sPost.Y(), cPost.Y()))
                {
                    sPost.kk(sPath);
                    int k = 0;
                    while (true)
                    {
                        sPost.kk(sPath + "/[" + (k + 1) + "]");
                        if (AkF.HH(sPost.Y(), cPost.Y()))
                            break;
                        sPost.kk(sPath);
                        k++;
                        if (k >= sPost.B())
                            break;
                    }
                }

                validateXML(sPost, cPost, ignoreCase, ignoreSequence);

                cPost.kk(xPathString);
                sPost.kk(sPath);
            }
        }

        private void validateJson(Vh sPost, Vh cPost, bool ignoreCase, bool ignoreSequence)
        {
            // This mirrors validateXML for JSON, minus prefixes and attributes. Values are
            // compared exactly with no "*" wildcard, and children are visited through "/[n]"
            // paths.
            if (!(ignoreCase || cPost.s().ToLower().Equals(sPost.s().ToLower())) || (ignoreCase && !cPost.s().Equals(sPost.s())))
                throw new Anj("Element names do not match. Expected " + cPost.s() + " but found " + sPost.s());

            if (!(cPost.o() == sPost.o()))
                throw new Anj("Children count does not match for element " + cPost.s() + ".");

            if (!(cPost.Y().Equals(sPost.Y())))
            {
                throw new Anj("Element values do not match. Expected element " + cPost.s() + " to have value " + cPost.Y() + ", but instead found " + sPost.Y() + ".");
            }

            for (int j = 0; j < cPost.o(); j++)
            {
                string xPathString = cPost.v();
                string sPath = sPost.v();
                cPost.v(xPathString + "/[" + (j + 1) + "]");
                sPost.v(sPath + "/[" + (j + 1) + "]");

                // With ignoreorder, a submitted child at the same index with a different name is
                // replaced by the first submitted sibling whose name matches.
                if (ignoreSequence && !AkF.HH(sPost.s(), cPost.s()))
                {
                    sPost.v(sPath);
                    int k = 0;
                    while (true)
                    {
                        sPost.v(sPath + "/[" + (k + 1) + "]");
                        if (AkF.HH(sPost.s(), cPost.s()))
                            break;
                        sPost.v(sPath);
                        k++;
                        if (k >= sPost.o())
                            break;
                    }
                }

                validateJson(sPost, cPost, ignoreCase, ignoreSequence);

                cPost.v(xPathString);
                sPost.v(sPath);
            }
        }

        /// <summary>
        /// Gives "name=value" pairs joined by "&amp;", in the order the enumerator returns them.
        /// Values pass through Any.RO and names are written as they are. An empty table gives "".
        /// </summary>
        private static string BuildString(Ahn parameters)
        {
            AUm parametersString = new AUm();
            AhU e = (parameters.j());

            while (e.VE())
            {
                String data = (String)e.Nz();

                if (parametersString.I() > 0)
                {
                    parametersString.gE("&");
                }
                parametersString.gE(data);
                parametersString.gE("=");
                parametersString.gE(Any.RO((String)parameters.t(data)));
            }

            return parametersString.ToString();
        }

        private void FormMultiPartBoundary()
        {
            // The boundary contains the current DateTime tick count, so boundaries made at
            // different times differ. Keeping the prefix fixed lets setMethod recognize a leftover
            // multipart content type.
            boundaryValue = "####MelmeTro.IHttpService."+System.Convert.ToString(System.DateTime.Now.Ticks)+".MelmeTro.IHttpService####";
            // The stored bytes include the leading "--", which makes them the delimiter line
            // written into the body.
            boundaryValueArrayBytes = Any.kJ("--" + boundaryValue, charset);
        }

        private string FormMultiPartParameters(Ahn parms)
        {
            AUm parametersString = new AUm();
            AhU e = parms.j();

            while (e.VE())
            {
                string key = (String)e.Nz();

                // build parameters content
                string parametersContent = "Content-Disposition: form-data; name=\"" + key + "\"\r\n\r\n";

                // A boundary is created here if none exists yet, because every part ends with the
                // delimiter.
                if(Any.Rx(boundaryValue))
                    FormMultiPartBoundary();

                parametersString.gE("\r\n");
                parametersString.gE(parametersContent);
                parametersString.gE(Any.RO((string)parms.t(key)));
                parametersString.gE("\r\n");
                // The delimiter bytes are decoded back to text with the same charset that encoded
                // them.
                parametersString.gE(Any.ko(boundaryValueArrayBytes, charset));
            }

            return parametersString.ToString();
        }

        private static void ReleaseConnection(string key)
        {
            // This membership check is made before the lock. An unknown or null key returns
            // without doing anything.
            if (key == null || !connectionPool.ContainsKey(key))
            {
                return;
            }

            Bt bt = null;
            lock (connectionPool)
            {
                // The record is taken out under the lock, but it is closed afterwards, outside the
                // lock, so a slow close does not block other pool users.
                bt = connectionPool.t(key);
                connectionPool.s(key);

            }
            // Any exception from closing the pooled client is swallowed, so a release never
            // throws.
            if (bt != null && bt.F != null)
            {
                try
                {
                    // close without killing our httpClient
                    bt.F.m(false);
                }
                catch (Exception)
                {
                    // given its from the pool, just ignore any issue with shutting down and closing
                }
            }
        }
        private void CloseCurrentConnection()
        {
            // Clearing the fields afterwards turns this instance into a non-pooled one, and later
            // sink callbacks stop refreshing any record.
            ReleaseConnection(this.connectionRecord);
            this.connectionRecord = null;
            this.pooled = false;
            this.httpRecord = null;
        }

        /// <summary>
        /// Makes a new array of the requested length and copies as much of the source as fits.
        /// Growing from 3 to 5 bytes keeps the 3 bytes and adds two zeros.
        /// </summary>
        private static byte[] Resize(byte[] source, int length) {
            byte[] result = new byte[length];
            int count = length < source.Length ? length : source.Length;
            for(int index = 0; index < count; index++)
                result[index] = source[index];

            return result;
        }

        private static void CopyInto(byte[] source, byte[] target, int offset) {
            // The copy is clipped to the space left after offset. With a 10-byte target, offset 8
            // and a 5-byte source, only 2 bytes are copied, so no write goes past the end.
            int count = target.Length - offset;
            count = count < source.Length ? count : source.Length;
            for(int index = 0; index < count; index++) 
                target[offset + index] = source[index];

        }

		#endregion

		#region Sink

        /// <summary>
        /// Event sink for the Vy client. Each callback forwards to httpParent when one is set,
        /// records status or cookie data on the owner, and refreshes the owner's pooled record
        /// through cancelIfClose.
        /// </summary>
        internal sealed class Bm : VD
        {
            private Axp owner;

            public Bm(Axp outer)
            {
                owner = outer;
                return;
            }


            public void Xh(int r, string u)
            {
                if (owner.httpParent != null)
                {
                    owner.httpParent.Xh(r, u);
                }

                // The owner's status code and description are overwritten with the values this
                // event carries.
                owner.connectionResponseCode = r;
                owner.connectionResponseDesc = u;

                cancelIfClose();

                return;
            }

            public void q(string r, int u, string w)
            {
                if (owner.httpParent != null)
                {
                    owner.httpParent.q(r, u, w);
                }

                cancelIfClose();

                return;
            }

            public void Xi(int r, string u)
            {
                if (owner.httpParent != null)
                {
                    owner.httpParent.Xi(r, u);
                }

                // This event closes the owner's connection. For a pooled client, the key is
                // released from the pool.
                owner.e();
                return;
            }

            public void fw(int r)
            {
                if (owner.httpParent != null)
                {
                    owner.httpParent.fw(r);
                }

                cancelIfClose();

                return;
            }

            public void Xq(int r, string u)
            {
                if (owner.httpParent != null)
                {
                    owner.httpParent.Xq(r, u);
                }

                // The owner's status is updated only when Any.Q() is false.
                if (!Any.Q())
                {
                    owner.connectionResponseCode = r;
                    owner.connectionResponseDesc = u;
                }

                cancelIfClose();

                return;
            }

            public void XK(string r, string u)
            {
                if (owner.httpParent != null)
                {
                    owner.httpParent.XK(r, u);
                }

                cancelIfClose();

                return;
            }

            public void XS(string r, bool[] u)
            {
                if (owner.httpParent != null)
                {
                    owner.httpParent.XS(r, u);
                }

                // Should we Cancel?
                if (owner.x())
                {
                    u[0] = true;
                    owner.contentTypes.Clear();
                    owner.requestCookies.Clear();
                }

                cancelIfClose();
                return;
            }

            public void f(string r, string u, string w, string y, string z, bool aa)
            {
                if (owner.httpParent != null)
                {
                    owner.httpParent.f(r, u, w, y, z, aa);
                }

                // Builds "value; expires=…; domain=…; path=…; secure", leaving out empty parts.
                // For value "abc" and path "/", the result is "abc; path=/".
                String cookie = u;

                if (!Any.Rx(w)) cookie = cookie + "; expires=" + w;
                if (!Any.Rx(y)) cookie = cookie + "; domain=" + y;
                if (!Any.Rx(z)) cookie = cookie + "; path=" + z;
                if (aa) cookie = cookie + "; secure";

                // Already have a cookie with this name, must be a multi-cookie
                if (owner.requestCookies.ContainsKey(r))
                {
                    if (owner.requestCookies.t(r) is AhD)
                    {
                        ((AhD)owner.requestCookies.t(r)).Add(cookie);
                    }
                    else
                    {
                        AhD newList = new AhD();
                        newList.Add((string)owner.requestCookies.t(r));
                        newList.Add(cookie);
                        owner.requestCookies.B(r);
                        owner.requestCookies.G(r, newList);
                    }
                }
                else
                {
                    owner.requestCookies.G(r, cookie);
                }

                cancelIfClose();

                return;
            }

            public void K(string r, int u, string w)
            {
                if (owner.httpParent != null)
                {
                    owner.httpParent.K(r, u, w);
                }

                // The owner's HTTP version, status code and description all come from this
                // callback.
                owner.connectionResponseVersion = r;
                owner.connectionResponseCode = u;
                owner.connectionResponseDesc = w;

                cancelIfClose();
                return;
            }

            public void fN(int r)
            {
                if (owner.httpParent != null)
                {
                    owner.httpParent.fN(r);
                }

                cancelIfClose();

                return;
            }

            public void b(int r, long u, int w, byte[] y)
            {
                if (owner.httpParent != null)
                {
                    owner.httpParent.b(r, u, w, y);
                }

                cancelIfClose();

                return;
            }

            public void ff(string r)
            {
                if (owner.httpParent != null)
                {
                    owner.httpParent.ff(r);
                }

                cancelIfClose();

                return;
            }

            public void P(byte[] r, string u, string w, string y, bool[] z)
            {
                // Check the certificate against the configured store
                try 
                {
                    // AxU.l gets the configured store, the log file, the certificate bytes and the
                    // client's current verdict, and returns the verdict. If it throws, z[0] keeps
                    // the client's verdict and httpParent can still change it.
                    z[0] = AxU.l(owner.certificateStore, owner.logFile, r, z[0]);
                }
                catch (Exception)
                {
                    // Ignore errors
                }

                if (owner.httpParent != null)
                {
                    owner.httpParent.P(r, u, w, y, z);
                }

                // Cache the certificate
                owner.sslServerCertBin = r;
                // w is stored as the issuer and u as the subject.
                owner.sslServerCertIssuer = w;
                owner.sslServerCertSubject = u;
                cancelIfClose();

                return;
            }

            private void cancelIfClose()
            {
                // Only refreshes the pooled record's last-used time, which keeps a connection that
                // is in use from counting as idle. It cancels nothing.
                if (owner.httpRecord != null)
                {
                    owner.httpRecord.e();
                }
            }
        }

        /// <summary>
        /// Inner class saved to hold the httpClient and the time it was last used.
        /// </summary>
        internal sealed class Bt
        {
            /// <summary>
            /// Idle limit in minutes. n() reports expiry only once more than this many minutes have
            /// passed since the last call to e().
            /// </summary>
            private long expiryMinutes = 20;
            private DateTime lastUsed;

            /// <summary>
            /// The pooled client. The constructor that borrows it rebinds its event sink, and
            /// ReleaseConnection closes it.
            /// </summary>
            public Vy F;

            public Bt(Vy F)
            {
                this.F = F;
                // Stamps the record at creation, so a new entry does not count as expired.
                e();
                return;
            }

            public bool n()
            {
                // Uses local wall-clock time. With the 20-minute limit, an entry last used 20.5
                // minutes ago reports true.
                TimeSpan span = (DateTime.Now - lastUsed);
                bool ret;
                if (span.TotalMinutes > expiryMinutes)
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }
                return ret;
            }

            public void e()
            {
                lastUsed = DateTime.Now;
            }
        }
		#endregion
    }
}
