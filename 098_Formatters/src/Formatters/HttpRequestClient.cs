/*
 * Wraps an HTTP sender so that a caller can configure it from a ConnectorAttributes set, send GET,
 * POST, PUT or DELETE requests, and read back the response text, headers, cookies and server
 * certificate. Each client either owns a private sender or shares one through a static pool. The
 * pool is keyed by a string built from the constructor's k and m, locked on the pool object
 * itself, and swept by idle time. The nested EventForwarder receives the sender's events, relays
 * them to an optional listener, and writes status, cookie and certificate data back into the
 * owning client while refreshing its pool timestamp. When a test file attribute is present,
 * SendRequest reads canned responses from that file and checks the submitted URL, method and body
 * against it, with no network traffic. The expected order is: construct, optionally set the URL,
 * body, listener or authorization, call a verb method, then read GetResponseText or
 * GetContentType; Release or Dispose drops any pool entry.
 */
namespace Formatters
{
    using System;
    using System.Collections;
    using System.Threading;
    /// <summary>
    /// Holds per-request state in instance fields, so one instance serves one request at a time;
    /// only the pool and the replay index are static.
    /// </summary>
    internal class HttpRequestClient
    {
        /// <summary>
        /// Set by ReadUrl, by the Get, Post and Delete arguments, or by SetRequestUrl; Put sends to
        /// whatever value is already here.
        /// </summary>
        private string url;

        /// <summary>
        /// With no attributes, Configure never runs, so the sender keeps its own settings and
        /// ApplyDefaults is not applied.
        /// </summary>
        public HttpRequestClient()
            : this(null)
        {
        }

        /// <summary>
        /// Passes no pool key, so the client is never pooled and always builds its own sender.
        /// </summary>
        public HttpRequestClient(ConnectorAttributes d)
            : this(d, null, null)
        {
        }

        /// <summary>
        /// Either created for this client alone or taken from a pool entry that earlier clients
        /// also used.
        /// </summary>
        private HttpRequestSender sender = null;

        /// <summary>
        /// Built first in the constructor because every sender, new or reused, is handed this
        /// object to deliver its events.
        /// </summary>
        private EventForwarder eventForwarder = null;

        private IHttpEventSink listener = null;

        /// <summary>
        /// Null when not pooled; otherwise the key under which pooledConnection sits in
        /// connectionPool.
        /// </summary>
        private string poolKey = null;

        /// <summary>
        /// Refreshed by every forwarded event so the entry does not count as idle while requests
        /// are in progress.
        /// </summary>
        private PooledConnection pooledConnection = null;

        /// <summary>
        /// Used to encode post bodies, form data and the boundary, and to decode responses whose
        /// content type names no charset or names one that fails.
        /// </summary>
        private string charset = "utf-8";

        /// <summary>
        /// Body text for POST and PUT; it is also the only thing ReplayTestFile compares against
        /// the expected request.
        /// </summary>
        private string postData = null;

        /// <summary>
        /// When non-null, it is sent in place of the encoded postData.
        /// </summary>
        private byte[] postBytes = null;

        /// <summary>
        /// SendRequest compares this against "querystring" and "multipartformdata"; any other
        /// value, including this default, takes the plain POST branch.
        /// </summary>
        private string postMode = "URL";

        private string responseText = null;

        private byte[] responseBytes = null;

        /// <summary>
        /// Appended after the form fields in an upload body, before the closing bytes.
        /// </summary>
        private byte[] uploadBytes = new byte[0];

        private byte[] extraBytes = new byte[0];

        /// <summary>
        /// Created on first need by CreateBoundary and then reused for every later multipart body
        /// on this client.
        /// </summary>
        private string boundary = null;

        /// <summary>
        /// The encoded form of "--" plus the boundary; it starts a multipart body and follows each
        /// field block.
        /// </summary>
        private byte[] boundaryBytes = null;

        /// <summary>
        /// Filled from paired header:name and header:value attributes and sent as one block on
        /// every request.
        /// </summary>
        private NameMap requestHeaders = new NameMap();

        private NameMap formFields = new NameMap();

        private string getQuery = "";

        /// <summary>
        /// Only read when the verbosity attribute is present, so a logfile attribute given alone
        /// leaves logging off.
        /// </summary>
        private string logFile = null;

        /// <summary>
        /// At 1 or above, the request and response bodies are written to the log as well as the
        /// headers.
        /// </summary>
        private int verbosity = 1;

        private bool hideRequest = false;

        private string connectionId = null;

        /// <summary>
        /// When set, SendRequest replays this file instead of sending anything.
        /// </summary>
        private string testFile = null;

        /// <summary>
        /// Passed to ResponseFilter.V when the server certificate arrives; if that check throws, a
        /// non-empty value here causes the certificate to be rejected.
        /// </summary>
        private string sslCert = null;

        private bool pooled = false;

        private string statusText = "";

        private string httpVersion = "1.1";

        private int statusCode = 0;

        /// <summary>
        /// Each cookie name maps to one string, or to an ObjectList once the same name arrives more
        /// than once in a response.
        /// </summary>
        private NameMap cookies = new NameMap();

        /// <summary>
        /// Names are stored lowercased, so GetContentType can look up "content-type" whatever case
        /// the server used.
        /// </summary>
        private NameMap responseHeaders = new NameMap();

        private byte[] serverCertificate = null;

        private string certIssuer = "";

        private string certSubject = "";
        /// <summary>
        /// Builds a pool key only when k passes the HttpUtil.To check and m is non-null. Without a
        /// usable key, the client gets its own fully configured sender. With a key, the pool is
        /// searched under its lock. A hit reuses the stored sender, points its events at this
        /// client, and applies only the per-client settings. A miss creates a keep-alive sender,
        /// configures it fully, and stores it under the key.
        /// </summary>
        public HttpRequestClient(ConnectorAttributes d, string k, string m)
        {
            eventForwarder = new EventForwarder(this);
            string o = null;
            bool p;
            if (!HttpUtil.To(k) && m != null)
            {
                o = HttpUtil.YU("{0}:{1}", k, m);
            }

            // This branch also covers a key that fails the same check, so such a client is treated
            // as unpooled.
            if (HttpUtil.To(o))
            {
                pooled = false;
                poolKey = null;
                sender = new HttpRequestSender(eventForwarder);
                if (d != null)
                {
                    Configure(d);
                }
            }
            else
            {
                pooled = true;
                poolKey = o;
                p = false;
                KeyValueStore<string, PooledConnection> x = default(KeyValueStore<string, PooledConnection>);
                try
                {
                    // The ref flag records whether the lock was actually taken, and the finally
                    // block exits only in that case. The lock stays held through Configure, so two
                    // constructors with the same key cannot both create an entry.
                    Monitor.Enter((object)(x = connectionPool), ref p);
                    if (connectionPool.ContainsKey(o))
                    {
                        pooledConnection = connectionPool.K(o);
                        // Resets the idle clock, so a sweep running after this point will not
                        // treat the entry as expired.
                        pooledConnection.Touch();
                        sender = pooledConnection.Engine;
                        // Redirects the shared sender's events to this client's forwarder; any
                        // earlier client that still holds this sender stops receiving them.
                        sender.cJ(eventForwarder);
                        if (d != null)
                        {
                            // The shared sender keeps the authentication, proxy, firewall, cookie
                            // and internal settings from whichever client created it; only the
                            // URL, headers and options are read again.
                            Reconfigure(d);
                        }
                    }
                    else
                    {
                        sender = new HttpRequestSender(eventForwarder);
                        // Pooled senders get this setting before Configure runs, so the connection
                        // can be reused by later clients.
                        sender.yl("KeepAlive=True");
                        pooledConnection = new PooledConnection(sender);
                        if (d != null)
                        {
                            Configure(d);
                        }

                        // The entry is stored only after Configure completes; if Configure throws,
                        // nothing is added to the pool.
                        connectionPool.h(o, pooledConnection);
                    }
                }
                finally
                {
                    if (p)
                    {
                        Monitor.Exit((object)x);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the URL, sends, and returns responseText; SendRequest clears that field first, so
        /// a response from an earlier call is never returned.
        /// </summary>
        public string Get(string d)
        {
            this.url = d;
            SendRequest("get");
            string result = GetResponseText();
            return result;
        }

        /// <summary>
        /// With the default postMode, the body is postData or postBytes, and the form fields are
        /// used only when both are empty.
        /// </summary>
        public string Post(string d)
        {
            this.url = d;
            SendRequest("post");
            string result = GetResponseText();
            return result;
        }

        /// <summary>
        /// Takes no URL, so the target is the one last set by ReadUrl, SetRequestUrl or an earlier
        /// verb call.
        /// </summary>
        public string Put()
        {
            SendRequest("put");
            string result = GetResponseText();
            return result;
        }

        public string Delete(string d)
        {
            this.url = d;
            SendRequest("delete");
            string result = GetResponseText();
            return result;
        }

        /// <summary>
        /// Removes this client's pool entry and passes its sender to RemovePoolEntry's close call;
        /// later clients constructed with the same key start a new sender.
        /// </summary>
        public void Release()
        {
            ReleasePoolEntry();
        }

        /// <summary>
        /// Errors from Release are written to the log, if a log file is set, and then dropped, so
        /// the sender is disposed in every case. After this, sender is null and no other member
        /// that uses it can be called.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Release();
            }
            catch (System.Exception ex)
            {
                if (!HttpUtil.To(logFile))
                {
                    LogSink.L(logFile).K(2, "Dispose Error: {0}", HttpUtil.pI(ex));
                }
            }

            sender.Dispose();
            sender = null;
        }
        /// <summary>
        /// Null before any request; after a replay, it holds the selected response lines, each
        /// followed by "\r\n".
        /// </summary>
        public string GetResponseText()
        {
            string result = responseText;
            return result;
        }

        /// <summary>
        /// Returns null when the response had no Content-Type header or when the stored value is
        /// not a string.
        /// </summary>
        public string GetContentType()
        {
            object obj = responseHeaders.h("content-type");
            string result = null;
            if (obj is string)
            {
                result = (string)obj;
            }

            return result;
        }

        /// <summary>
        /// Also used by OnReset to decide whether to clear the response headers and cookies.
        /// </summary>
        public bool IsConnected()
        {
            bool result = sender.W() == 1;
            return result;
        }

        /// <summary>
        /// SendRequest sets the sender URL from this field again, so a later SendRequest would
        /// apply this value even without the sender call here.
        /// </summary>
        public void SetRequestUrl(string d)
        {
            this.url = d;
            sender.yJ(d);
        }

        public void SetPostDataFile(string d)
        {
            postData = d;
            if (!HttpUtil.To(d) && d.StartsWith("file://"))
            {
                postData = HttpUtil.L(StringUtil.N(d, "file://".Length));
            }
        }

        public void SetListener(IHttpEventSink d)
        {
            listener = d;
        }

        /// <summary>
        /// An empty value sends "Authorization=" with nothing after it, which replaces any value
        /// set earlier on this sender.
        /// </summary>
        public void SetAuthorization(string d)
        {
            if (!HttpUtil.To(d))
            {
                sender.yl("Authorization=\"" + d + "\"");
            }
            else
            {
                sender.yl("Authorization=");
            }
        }

        /// <summary>
        /// SendRequest overwrites this for multipart and upload bodies. For a plain POST, it
        /// overwrites it only when it is empty or is the automatically generated multipart type.
        /// </summary>
        public void SetContentType(string d)
        {
            sender.cZ(d);
        }

        /// <summary>
        /// Returns the first charset value found in a Content-Type string, or "" when the input is
        /// null or empty or has no usable charset piece. For example, "text/xml;
        /// Charset=ISO-8859-1" yields "ISO-8859-1". The prefix test is done in lowercase, but a
        /// piece that does not split into exactly two parts at "=" is skipped.
        /// </summary>
        public static string ParseCharset(string d)
        {
            string result = "";
            if (d != null && d != "")
            {
                string[] array = StringUtil.P(d, ";");
                int i;
                for (i = 0; i < array.Length; i++)
                {
                    string text = array[i].Trim();
                    if (text.ToLower().StartsWith("charset"))
                    {
                        string[] array2 = StringUtil.P(text, "=");
                        if (array2.Length == 2)
                        {
                            result = array2[1].Trim();
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Works in two phases. Under the pool lock, it collects keys that start with d followed by
        /// a colon, plus any expired entry whatever its key. After the lock is released, it removes
        /// each collected key through RemovePoolEntry. This keeps the pool unchanged while its
        /// cursor is walked, and it closes the senders outside the lock. For example, d "srv"
        /// matches "srv:alice" but not "srv2:alice".
        /// </summary>
        public static void RemovePoolEntriesWithPrefix(string d)
        {
            StringList<string> keys = new StringList<string>();
            bool flag = false;
            KeyValueStore<string, PooledConnection> x = default(KeyValueStore<string, PooledConnection>);
            try
            {
                Monitor.Enter((object)(x = connectionPool), ref flag);
                KeyCursor cursor = connectionPool.A();
                string prefix = d + ":";
                while (cursor.br())
                {
                    string key = (string)cursor.bf();
                    PooledConnection entry = connectionPool.K(key);
                    if (key.StartsWith(prefix) || entry.IsExpired())
                    {
                        keys.Add((object)key);
                    }
                }
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit((object)x);
                }
            }

            IEnumerator enumerator = keys.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    string key = (string)enumerator.Current;
                    RemovePoolEntry(key);
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// testIndex is shared by every client, so this makes the next replay, from any instance,
        /// start at the file's first data block.
        /// </summary>
        public static void ResetIndex()
        {
            testIndex = 0;
        }

        private void ReadUrl(ConnectorAttributes d)
        {
            url = d.GetAttr("url");
            if (url != null && !url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://"))
            {
                throw ErrorFactory2.h("HttpException", "The url must begin with http:// or https://");
            }
        }

        /// <summary>
        /// Maps the scheme names to codes 0, 1, 3, 4 and 5 for sender.cl; an unrecognized or empty
        /// name leaves the sender's scheme unchanged. The user and password are passed on only when
        /// present, and the Kerberos SPN and token are quoted into option strings.
        /// </summary>
        private void ConfigureAuth(ConnectorAttributes d)
        {
            string user = d.GetAttr("user");
            string password = d.GetAttr("password");
            string authScheme = d.GetAttr("authscheme");
            string kerberosSpn = d.GetAttr("kerberosspn");
            string kerberosRealm = d.GetAttr("kerberosrealm");
            string kerberosKdc = d.GetAttr("kerberoskdc");
            string kerberosToken = d.GetAttr("kerberostoken");
            if (!HttpUtil.To(authScheme))
            {
                if (StringUtil.s(authScheme, "basic"))
                {
                    sender.cl(0);
                }
                else if (StringUtil.s(authScheme, "digest"))
                {
                    sender.cl(1);
                }
                else if (StringUtil.s(authScheme, "none"))
                {
                    sender.cl(3);
                }
                else if (StringUtil.s(authScheme, "ntlm"))
                {
                    sender.cl(4);
                }
                else if (StringUtil.s(authScheme, "negotiate"))
                {
                    sender.cl(5);
                }
            }

            if (!HttpUtil.To(kerberosSpn))
            {
                sender.yl("KerberosSPN=\"" + kerberosSpn + "\"");
            }

            if (!HttpUtil.To(kerberosToken))
            {
                sender.yl("KerberosToken=\"" + kerberosToken + "\"");
            }

            if (!HttpUtil.To(user))
            {
                sender.yw(user);
            }

            if (!HttpUtil.To(password))
            {
                sender.yk(password);
            }
        }

        /// <summary>
        /// Runs after ApplyDefaults within Configure, so each internalconfig entry reaches the
        /// sender after the defaults, in the order given in the attributes.
        /// </summary>
        private void ConfigureInternal(ConnectorAttributes d)
        {
            if (0 < d.GetAttrCount("internalconfig"))
            {
                int attrCount = d.GetAttrCount("internalconfig");
                int i;
                for (i = 0; i < attrCount; i++)
                {
                    sender.yl(d.GetAttr("internalconfig", i));
                }
            }

            string attr = d.GetAttr("recordtofile");
            if (!HttpUtil.To(attr))
            {
                sender.yl("RecordToFile=\"" + attr + "\"");
            }

            if (HttpUtil.C(d.GetAttr("UseManagedSecurityAPI"), false))
            {
                sender.yl("UseManagedSecurityAPI=true");
            }

            // Turning on the platform client also turns on keep-alive on the same sender.
            if (HttpUtil.C(d.GetAttr("UsePlatformHTTP"), false))
            {
                sender.yl("UsePlatformHTTPClient=true");
                sender.yl("KeepAlive=True");
            }

            if (!HttpUtil.To(d.GetAttr("SSLEnabledProtocols")))
            {
                sender.yl("SSLEnabledProtocols=" + d.GetAttr("SSLEnabledProtocols"));
            }
        }
        /// <summary>
        /// Header names and values are paired by position, so the two counts must be equal. For
        /// example, two names with one value throw before any header is stored.
        /// </summary>
        private void ReadHeaders(ConnectorAttributes d)
        {
            if (0 < d.GetAttrCount("header:name"))
            {
                int attrCount = d.GetAttrCount("header:name");
                int attrCount2 = d.GetAttrCount("header:value");
                if (attrCount != attrCount2)
                {
                    throw new ConnectorException("Mismatch between header:name and header:value parameters");
                }

                int i;
                for (i = 0; i < attrCount; i++)
                {
                    string attr = d.GetAttr("header:name", i);
                    string attr2 = d.GetAttr("header:value", i);
                    requestHeaders.K(attr, attr2);
                }
            }
        }

        /// <summary>
        /// A proxy_auto value of "true", in any case, wins over an explicit proxy_server. In that
        /// mode, the explicit proxy settings are neither read nor applied. Only an explicit server
        /// with auto off applies the port (default 0), credentials, authorization token, scheme and
        /// SSL mode. The SSL mode falls back to "auto" (code 0) when absent.
        /// </summary>
        private void ConfigureProxy(ConnectorAttributes d)
        {
            string proxyServer = null;
            string proxyAuto = "false";
            int proxyPort = -1;
            string proxyUser = null;
            string proxyPassword = null;
            string proxyAuthScheme = null;
            string proxyAuthToken = null;
            string proxySslType = "auto";
            proxyServer = d.GetAttr("proxy_server");
            proxyAuto = d.GetAttr("proxy_auto");
            if (HttpUtil.To(proxyAuto))
            {
                proxyAuto = "false";
            }
            else
            {
                proxyAuto = proxyAuto.ToLower();
            }

            if (!HttpUtil.To(proxyServer) && !proxyAuto.Equals("true"))
            {
                proxyPort = HttpUtil.P(d.GetAttr("proxy_port"), 0);
                proxyUser = d.GetAttr("proxy_user");
                proxyPassword = d.GetAttr("proxy_password");
                proxyAuthToken = d.GetAttr("proxy_authtoken");
                proxyAuthScheme = d.GetAttr("proxy_authscheme");
                string attr = d.GetAttr("proxy_ssltype");
                if (attr != null)
                {
                    proxySslType = attr;
                }
            }

            if (!HttpUtil.To(proxyServer) && !proxyAuto.Equals("true"))
            {
                sender.v(proxyServer, proxyPort);
                if (!HttpUtil.To(proxyAuthScheme))
                {
                    // The proxy scheme codes match ConfigureAuth's codes, plus code 2 for
                    // "proprietary"; an unrecognized name leaves the sender's proxy scheme
                    // unchanged.
                    if (StringUtil.s(proxyAuthScheme, "basic"))
                    {
                        sender.yi(0);
                    }
                    else if (StringUtil.s(proxyAuthScheme, "digest"))
                    {
                        sender.yi(1);
                    }
                    else if (StringUtil.s(proxyAuthScheme, "proprietary"))
                    {
                        sender.yi(2);
                    }
                    else if (StringUtil.s(proxyAuthScheme, "none"))
                    {
                        sender.yi(3);
                    }
                    else if (StringUtil.s(proxyAuthScheme, "ntlm"))
                    {
                        sender.yi(4);
                    }
                    else if (StringUtil.s(proxyAuthScheme, "negotiate"))
                    {
                        sender.yi(5);
                    }
                }

                if (!HttpUtil.To(proxyUser))
                {
                    sender.yf(proxyUser);
                }

                if (!HttpUtil.To(proxyPassword))
                {
                    sender.ya(proxyPassword);
                }

                if (!HttpUtil.To(proxyAuthToken))
                {
                    sender.yl("ProxyAuthorization=" + proxyAuthToken);
                }

                if (StringUtil.s(proxySslType, "auto"))
                {
                    sender.yp(0);
                }
                else if (StringUtil.s(proxySslType, "always"))
                {
                    sender.yp(1);
                }
                else if (StringUtil.s(proxySslType, "never"))
                {
                    sender.yp(2);
                }
                else if (StringUtil.s(proxySslType, "tunnel"))
                {
                    sender.yp(3);
                }
            }

            // Proxy read errors are suppressed in automatic mode before yT(true) is called.
            if (proxyAuto.Equals("true"))
            {
                sender.yl("RaiseProxyReadErrors=false");
                sender.yT(true);
            }
        }

        /// <summary>
        /// Does nothing unless firewall_server is set. The password is applied only together with a
        /// user, and an unrecognized or missing type leaves the type code unset.
        /// </summary>
        private void ConfigureFirewall(ConnectorAttributes d)
        {
            string attr = d.GetAttr("firewall_server");
            if (!HttpUtil.To(attr))
            {
                int port = HttpUtil.P(d.GetAttr("firewall_port"), 0);
                string attr2 = d.GetAttr("firewall_user");
                string attr3 = d.GetAttr("firewall_password");
                string firewallType = HttpUtil.YY(d.GetAttr("firewall_type"), "");
                // Called before the host and port are set.
                sender.O();
                sender.yH(attr);
                sender.yn(port);
                if (!HttpUtil.To(attr2))
                {
                    sender.yc(attr2);
                    sender.yd(attr3);
                }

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
        }

        /// <summary>
        /// Also runs on reuse through Reconfigure, so each pooled client gets its own charset,
        /// logging and test-file settings. The localhost value, however, goes to the shared sender.
        /// </summary>
        private void ReadOptions(ConnectorAttributes d)
        {
            string attr = d.GetAttr("charset");
            if (!HttpUtil.To(attr))
            {
                charset = attr;
            }

            if (!HttpUtil.To(d.GetAttr("verbosity")))
            {
                logFile = d.GetAttr("logfile");
                verbosity = HttpUtil.P(d.GetAttr("verbosity"), 1);
                hideRequest = HttpUtil.C(d.GetAttr("hiderequestfromlogfile"), false);
                connectionId = d.GetAttr("connectionid");
            }

            testFile = d.GetAttr("__httptestfile");
            sslCert = d.GetAttr("sslcert");
            if (!HttpUtil.To(d.GetAttr("localhost")))
            {
                sender.yq(d.GetAttr("localhost"));
            }
        }

        /// <summary>
        /// Runs only through Configure, that is, on a newly created sender. A reused pool entry
        /// keeps whatever its creator applied.
        /// </summary>
        private void ApplyDefaults()
        {
            sender.yl("SynchronizeEvents=false");
            sender.yl("OutBufferSize=0x10100");
            sender.yl("InBufferSize=0x10100");
            sender.yl("SSLIncludeCertChain=True");
            sender.yl("UserAgent=EvdeFen Data Provider Engine - www.evdefen.example - Accepts: gzip");
            sender.yl("HTTPVersion=1.1");
            sender.cw(true);
            sender.yy(1);
            // This 60 is replaced shortly afterwards in Configure by the timeout attribute, which
            // also defaults to 60.
            sender.yS(60);
        }

        /// <summary>
        /// The order matters: defaults come first, so the attribute-driven steps that follow reach
        /// the sender after them, and ReadUrl runs early so a bad URL throws before the rest of the
        /// setup.
        /// </summary>
        private void Configure(ConnectorAttributes d)
        {
            ApplyDefaults();
            ReadUrl(d);
            ConfigureAuth(d);
            // Each attribute named like "cookie:session" becomes a cookie named from the text
            // after the seven-character "cookie:" prefix, here "session", with the attribute's
            // value.
            string[] array = d.ListAttrs("cookie:*");
            if (array != null)
            {
                int i;
                for (i = 0; i < array.Length; i++)
                {
                    string text = array[i];
                    sender.R(StringUtil.N(text, 7), d.GetAttr(text));
                }
            }

            ReadHeaders(d);
            sender.yS(HttpUtil.P(d.GetAttr("timeout"), 60));
            ConfigureProxy(d);
            ConfigureFirewall(d);
            ConfigureInternal(d);
            ReadOptions(d);
        }

        /// <summary>
        /// Reads only the fields that differ per client; the shared sender's connection settings
        /// stay as its creator set them.
        /// </summary>
        private void Reconfigure(ConnectorAttributes d)
        {
            ReadUrl(d);
            ReadHeaders(d);
            ReadOptions(d);
        }

        /// <summary>
        /// Either replays the test file or builds and sends a real request. On the real path, it
        /// clears the response state, applies the URL and headers, builds the body for the verb,
        /// sends the request, then parses the headers and decodes the text. The finally block
        /// writes the request and response logs on both success and failure.
        /// </summary>
        private void SendRequest(string d)
        {
            if (!HttpUtil.To(testFile))
            {
                ReplayTestFile(d);
            }
            else
            {
                responseText = null;
                // New maps are needed because OnCookie and the header parsing below write into
                // these fields during the send.
                cookies = new NameMap();
                responseHeaders = new NameMap();
                sender.yJ(url);
                // In querystring mode, a POST becomes a GET, with the form fields appended to the
                // URL. For example, fields a and b give url?a=1&b=2, with each value passed
                // through HttpUtil.Ts.
                if (StringUtil.s(d, "post"))
                {
                    string mode = postMode;
                    if (!HttpUtil.To(mode) && StringUtil.s(mode, "querystring"))
                    {
                        d = "get";
                        sender.yJ(url + "?" + BuildQueryString(formFields));
                    }
                }

                // Writes each header as "Name: value\r\n", with an empty value written as two
                // quote characters, then cuts the final two characters so the last "\r\n" is not
                // sent.
                if (requestHeaders != null && requestHeaders.s() > 0)
                {
                    LogBuilder headerBuilder = new LogBuilder();
                    KeyCursor cursor = requestHeaders.j();
                    while (cursor.br())
                    {
                        string name = (string)cursor.bf();
                        string value = (string)requestHeaders.h(name);
                        headerBuilder.xa(name);
                        headerBuilder.xa(": ");
                        if (HttpUtil.To(value))
                        {
                            headerBuilder.xa("\"\"");
                        }
                        else
                        {
                            headerBuilder.xa(value);
                        }

                        headerBuilder.xa("\r\n");
                    }

                    sender.yu(headerBuilder.ToString().Substring(0, headerBuilder.Q() - 2));
                }

                // postBytes wins over postData; postData is encoded with the configured charset.
                byte[] body = postBytes;
                if (body == null)
                {
                    body = HttpUtil.YE(postData, charset);
                }

                if (StringUtil.s(d, "patch"))
                {
                    sender.yb("PATCH");
                    sender.yo(body);
                }
                else if (StringUtil.s(d, "put"))
                {
                    sender.yb("PUT");
                    sender.yo(body);
                }
                else if (StringUtil.s(d, "post"))
                {
                    string mode = postMode;
                    if (StringUtil.s(mode, "querystring"))
                    {
                        sender.yJ(url + "?" + BuildQueryString(formFields));
                        sender.yb("GET");
                    }
                    else if (StringUtil.s(mode, "multipartformdata"))
                    {
                        // The multipart body is the boundary bytes, then each form field block
                        // from BuildFormData (each ending in the boundary again), then two closing
                        // bytes. postData and postBytes are not part of this body.
                        if (HttpUtil.To(boundary))
                        {
                            CreateBoundary();
                        }

                        sender.yb("POST");
                        sender.cZ("multipart/form-data; boundary=\"" + boundary + "\"");
                        byte[] multipart = new byte[0];
                        int length = boundaryBytes.Length;
                        // Resize and CopyInto grow the array one section at a time, each copy
                        // starting where the previous section ended.
                        multipart = Resize(multipart, length);
                        CopyInto(boundaryBytes, multipart, 0);
                        if (formFields != null && formFields.s() > 0)
                        {
                            byte[] fieldBytes = HttpUtil.YE(BuildFormData(formFields), charset);
                            length = multipart.Length;
                            multipart = Resize(multipart, multipart.Length + fieldBytes.Length);
                            CopyInto(fieldBytes, multipart, length);
                        }

                        length = multipart.Length;
                        multipart = Resize(multipart, length + 2);
                        byte[] terminator = new byte[]
                        {
                            45,
                            45
                        };
                        CopyInto(terminator, multipart, length);
                        sender.yo(multipart);
                    }
                    else
                    {
                        sender.yb("POST");
                        // Form fields are sent only when there is no other body. In that case the
                        // content type falls back to form-urlencoded if none was set, or over the
                        // multipart type left by an earlier upload or multipart post.
                        if (body == null || body.Length == 0)
                        {
                            body = HttpUtil.YE(BuildQueryString(formFields), charset);
                        }

                        string contentType = sender.X();
                        if (HttpUtil.To(contentType)
                            || contentType.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService."))
                        {
                            sender.cZ("application/x-www-form-urlencoded");
                        }

                        sender.yo(body);
                    }
                }
                else if (StringUtil.s(d, "get"))
                {
                    // Only GET passes getQuery to the sender; other verbs ignore it.
                    sender.yM(getQuery);
                    sender.yb("GET");
                }
                else if (StringUtil.s(d, "delete"))
                {
                    sender.yb("DELETE");
                }
                else if (StringUtil.s(d, "upload"))
                {
                    // Same layout as the multipart POST, except that uploadBytes is inserted after
                    // the form fields and before the closing bytes.
                    if (HttpUtil.To(boundary))
                    {
                        CreateBoundary();
                    }

                    sender.yb("POST");
                    sender.cZ("multipart/form-data; boundary=\"" + boundary + "\"");
                    byte[] upload = new byte[0];
                    int length = boundaryBytes.Length;
                    upload = Resize(upload, length);
                    CopyInto(boundaryBytes, upload, 0);
                    if (formFields != null && formFields.s() > 0)
                    {
                        byte[] fieldBytes = HttpUtil.YE(BuildFormData(formFields), charset);
                        length = upload.Length;
                        upload = Resize(upload, upload.Length + fieldBytes.Length);
                        CopyInto(fieldBytes, upload, length);
                    }

                    if (uploadBytes != null && uploadBytes.Length > 0)
                    {
                        length = upload.Length;
                        upload = Resize(upload, upload.Length + uploadBytes.Length);
                        CopyInto(uploadBytes, upload, length);
                    }

                    length = upload.Length;
                    upload = Resize(upload, length + 2);
                    byte[] terminator = new byte[]
                    {
                        45,
                        45
                    };
                    CopyInto(terminator, upload, length);
                    sender.yo(upload);
                }

                try
                {
                    sender.yV(0L);
                    if (!HttpUtil.To(logFile))
                    {
                        LogSink.L(logFile).K(2, "[Request] {0} {1}", new string[]
                        {
                            d.ToUpper(),
                            sender.D()
                        });
                    }

                    // The method name set earlier by yb stays on the sender. GET, HEAD and PUT
                    // have their own send calls, and every other verb, including DELETE and both
                    // multipart forms, goes through bg.
                    if (StringUtil.s(d, "get"))
                    {
                        sender.yE(sender.D());
                    }
                    else if (StringUtil.s(d, "head"))
                    {
                        sender.yZ(sender.D());
                    }
                    else if (StringUtil.s(d, "put"))
                    {
                        sender.bH(sender.D());
                    }
                    else
                    {
                        sender.bg(sender.D());
                    }

                    responseBytes = sender.j();
                    // Splits the raw headers at "\r\n" and each line at its first ": ". Lines
                    // without ": ", such as the status line, are skipped, and Set-Cookie lines are
                    // left out because cookies arrive through OnCookie. For example,
                    // "Content-Type: text/xml" is stored as "content-type" → "text/xml".
                    string[] headerLines = HttpUtil.Yd(sender.F(), "\r\n");
                    int i;
                    for (i = 0; i < headerLines.Length; i++)
                    {
                        string line = headerLines[i];
                        if (line.IndexOf(": ") > -1)
                        {
                            string value = StringUtil.N(line, line.IndexOf(": ") + 2);
                            line = StringUtil.Q(line, 0, line.IndexOf(": "));
                            if (!StringUtil.s(line, "Set-Cookie"))
                            {
                                responseHeaders.K(line.ToLower(), value);
                            }
                        }
                    }

                    // Decodes with the response's own charset when it names one, and falls back to
                    // the configured charset when there is none or when that decode throws.
                    string responseCharset = ParseCharset(GetContentType());
                    if (!HttpUtil.To(responseCharset))
                    {
                        try
                        {
                            responseText = HttpUtil.Ym(responseBytes, responseCharset);
                        }
                        catch (System.Exception)
                        {
                            responseText = HttpUtil.Ym(responseBytes, charset);
                        }
                    }
                    else
                    {
                        responseText = HttpUtil.Ym(responseBytes, charset);
                    }
                }
                catch (System.Exception ex)
                {
                    // Keeps whatever body the sender received, so a caller catching the
                    // ConnectorException can still read the server's error text.
                    responseText = HttpUtil.Ym(sender.j(), charset);
                    throw new ConnectorException(ex);
                }
                finally
                {
                    if (!HttpUtil.To(logFile))
                    {
                        LogSink.L(logFile).K(2, "[Response] {0}", new string[]
                        {
                            sender.m()
                        });
                        LogBuilder logBuilder = new LogBuilder();
                        if (!HttpUtil.To(connectionId))
                        {
                            logBuilder.xa("[Connection: ").xa(connectionId).xa("]\t");
                        }

                        logBuilder.xa("[Request]\r\n[HTTP Headers]\r\n");
                        logBuilder.xa("HTTP Auth Scheme: ").xa(sender.L());
                        logBuilder.xa("\r\nUser: ").xa(sender.v());
                        // The password is passed through HttpUtil.D before it is logged.
                        logBuilder.xa("\r\nPassword: ").xa(HttpUtil.D(sender.G(), ".", "*")).xa("\r\n");
                        // Code 4 is the one ConfigureAuth assigns for "ntlm", so this note is
                        // written only for that scheme with no user and no password set.
                        if (sender.L() == 4 && HttpUtil.To(sender.v()) && HttpUtil.To(sender.G()))
                        {
                            logBuilder.xa("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
                            if (statusCode == 401)
                            {
                                logBuilder.xa("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
                            }
                        }

                        // The same yl call used to set options is used here with a bare name, and
                        // its return value is logged.
                        logBuilder.xa(sender.yl("SentHeaders"));
                        if (verbosity >= 1)
                        {
                            byte[] sentBody = sender.B();
                            if (sentBody != null)
                            {
                                // With hideRequest set, a fixed notice replaces the body in the
                                // log, but the response body below is still logged in full.
                                if (hideRequest)
                                {
                                    logBuilder.xa("Request may contain sensitive data and has been redacted.");
                                }
                                else
                                {
                                    logBuilder.xa(HttpUtil.po(sentBody));
                                }
                            }
                        }

                        logBuilder.xa("\r\n");
                        LogSink.L(logFile).R(3, logBuilder.ToString());
                        logBuilder.m(0);
                        if (!HttpUtil.To(connectionId))
                        {
                            logBuilder.xa("[Connection: " + connectionId + "]\t");
                        }

                        logBuilder.xa("[Response]\r\n[HTTP Headers]\r\n").xa(sender.m()).xa("\r\n").xa(sender.F());
                        if (verbosity >= 1)
                        {
                            byte[] receivedBody = sender.j();
                            if (receivedBody != null)
                            {
                                logBuilder.xa(HttpUtil.po(receivedBody));
                            }
                        }

                        LogSink.L(logFile).R(3, logBuilder.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// The boundary wraps the current tick count in a fixed prefix and suffix. A plain POST
        /// uses that prefix to recognize, and then replace, a content type left behind by a
        /// multipart body. boundaryBytes adds the leading "--" and is encoded with the configured
        /// charset.
        /// </summary>
        private void CreateBoundary()
        {
            boundary = "####MelmeTro.IHttpService." + Convert.ToString(DateTime.Now.Ticks) + ".MelmeTro.IHttpService####";
            boundaryBytes = HttpUtil.YE("--" + boundary, charset);
        }

        /// <summary>
        /// Serves a canned response from the test file. Directive lines hold "|"-separated items:
        /// RequestLines, ResponseLines and ResponseHeaders (each "start,end", as 1-based inclusive
        /// line numbers), ValidateRequest, CaseInsensitive, IgnoreOrder, NextData, ValidateUrl and
        /// ValidateHttpMethod. Item names ignore case, but values keep it. Each call picks the data
        /// block whose position equals testIndex and advances that index. The chosen block's ranges
        /// supply the expected request, the response headers and the response text, and an optional
        /// listener is fed the response.
        /// </summary>
        private void ReplayTestFile(string d)
        {
            string content = HttpUtil.L(testFile);
            string lineBreak = "\r\n";
            // CRLF is preferred, then LF. With neither, the directive scan is skipped, every range
            // stays -1, and the response is empty.
            if (content.IndexOf("\r\n") > -1)
            {
            }
            else if (content.IndexOf("\n") > -1)
            {
                lineBreak = "\n";
            }
            else
            {
                lineBreak = "";
            }

            string validateType = "xml";
            int headerStart = -1;
            int headerEnd = -1;
            int requestStart = -1;
            int requestEnd = -1;
            int responseStart = -1;
            int responseEnd = -1;
            bool caseSensitive = true;
            bool ignoreOrder = false;
            string validateUrl = null;
            string validateMethod = null;
            string[] lines = HttpUtil.Yd(content, lineBreak);
            if (lineBreak.Length > 0)
            {
                // Starts at the file's first line and follows each NextData pointer to the next
                // block's directive line.
                int lineIndex = 0;
                int dataIndex = 0;
                int nextData = -1;
                while (true)
                {
                    // Thrown when a NextData value points past the end of the file.
                    if (lineIndex >= lines.Length)
                    {
                        throw new ConnectorException("The working line: " + lineIndex + " is greater than file lines.");
                    }

                    string[] parts = HttpUtil.Yd(lines[lineIndex], "|");
                    for (int k = 0; k < parts.Length; k++)
                    {
                        parts[k] = parts[k].Trim();
                        if (parts[k].ToLower().StartsWith("requestlines="))
                        {
                            parts[k] = parts[k].Substring(13);
                            // The comma must not be the first character; for example,
                            // "RequestLines=4,6" gives start 4 and end 6 after conversion with
                            // HttpUtil.Ty.
                            if (parts[k].IndexOf(",") > 0 && parts[k].IndexOf(",") < parts[k].Length)
                            {
                                requestStart = HttpUtil.Ty(parts[k].Substring(0, parts[k].IndexOf(",")));
                                requestEnd = HttpUtil.Ty(parts[k].Substring(parts[k].IndexOf(",") + 1));
                            }
                        }
                        else if (parts[k].ToLower().StartsWith("responselines="))
                        {
                            parts[k] = parts[k].Substring(14);
                            if (parts[k].IndexOf(",") > 0 && parts[k].IndexOf(",") < parts[k].Length)
                            {
                                responseStart = HttpUtil.Ty(parts[k].Substring(0, parts[k].IndexOf(",")));
                                responseEnd = HttpUtil.Ty(parts[k].Substring(parts[k].IndexOf(",") + 1));
                            }
                        }
                        else if (parts[k].ToLower().StartsWith("responseheaders="))
                        {
                            parts[k] = parts[k].Substring(16);
                            if (parts[k].IndexOf(",") > 0 && parts[k].IndexOf(",") < parts[k].Length)
                            {
                                headerStart = HttpUtil.Ty(parts[k].Substring(0, parts[k].IndexOf(",")));
                                headerEnd = HttpUtil.Ty(parts[k].Substring(parts[k].IndexOf(",") + 1));
                            }
                        }
                        else if (parts[k].ToLower().StartsWith("validaterequest="))
                        {
                            validateType = parts[k].Substring(16);
                        }
                        else if (parts[k].ToLower().Equals("caseinsensitive"))
                        {
                            caseSensitive = false;
                        }
                        else if (parts[k].ToLower().Equals("ignoreorder"))
                        {
                            ignoreOrder = true;
                        }
                        else if (parts[k].ToLower().StartsWith("nextdata="))
                        {
                            nextData = HttpUtil.Ty(parts[k].Substring(9));
                        }
                        else if (parts[k].ToLower().StartsWith("validateurl="))
                        {
                            validateUrl = parts[k].Substring(12);
                        }
                        else if (parts[k].ToLower().StartsWith("validatehttpmethod="))
                        {
                            validateMethod = parts[k].Substring(19);
                        }
                    }

                    // A block without NextData is the last one and is always used once reached,
                    // even if its position is below testIndex.
                    if (nextData == -1)
                    {
                        break;
                    }

                    // For example, with three blocks and testIndex 0, block 0 is used and
                    // testIndex becomes 1. With testIndex 2, the walk reaches block 2, which has
                    // no NextData, so it is used and the index is reset to 0.
                    if (dataIndex == testIndex)
                    {
                        testIndex++;
                        break;
                    }

                    // Only the URL and method expectations are cleared between blocks; ranges, the
                    // validation type and the two flags carry over from earlier blocks unless a
                    // later block sets them again.
                    dataIndex++;
                    lineIndex = nextData - 1;
                    nextData = -1;
                    validateUrl = null;
                    validateMethod = null;
                }

                if (nextData == -1)
                {
                    ResetIndex();
                }
            }

            // The URL must match exactly, including case; the method is compared through
            // StringUtil.s.
            if (validateUrl != null && !validateUrl.Equals(url))
            {
                throw new ConnectorException("The submitted url does not match the expected url.\r\nSubmitted " + url +
                    ".\r\nExpected " + validateUrl);
            }

            if (validateMethod != null && !StringUtil.s(validateMethod, d))
            {
                throw new ConnectorException("The submitted method does not match the expected method. Submitted " + d +
                    ". Expected " + validateMethod + ".");
            }

            string expectedRequest = "";
            string response = "";
            bool validateRequest = false;
            // A range is valid when start is at least 1, end is at least start, and end does not
            // exceed the line count. The selected lines are joined, each followed by "\r\n".
            // Giving only one end of a range leaves the other at -1 and throws.
            if (requestEnd > -1 || requestStart > -1)
            {
                validateRequest = true;
                if (requestEnd > requestStart - 1 && requestStart - 1 > -1 && requestEnd <= lines.Length)
                {
                    int lineIndex = requestStart - 1;
                    while (lineIndex < requestEnd)
                    {
                        expectedRequest = expectedRequest + lines[lineIndex] + "\r\n";
                        lineIndex++;
                    }
                }
                else
                {
                    throw new ConnectorException("There is a problem with the test. Please make sure the RequestLines are set properly.");
                }
            }

            if (headerEnd > -1 || headerStart > -1)
            {
                // Each header line must contain ": "; any failure while splitting a line is
                // reported as a test setup error. Names are lowercased, as on the real path.
                if (headerEnd > headerStart - 1 && headerStart - 1 > -1 && headerEnd <= lines.Length)
                {
                    int lineIndex = headerStart - 1;
                    while (lineIndex < headerEnd)
                    {
                        string headerLine = lines[lineIndex];
                        try
                        {
                            string name = StringUtil.Q(headerLine, 0, headerLine.IndexOf(": "));
                            string value = StringUtil.N(headerLine, headerLine.IndexOf(": ") + 2);
                            responseHeaders.K(name.ToLower(), value);
                        }
                        catch (System.Exception)
                        {
                            throw new ConnectorException("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
                        }

                        lineIndex++;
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
                    int lineIndex = responseStart - 1;
                    while (lineIndex < responseEnd)
                    {
                        response = response + lines[lineIndex] + "\r\n";
                        lineIndex++;
                    }
                }
                else
                {
                    throw new ConnectorException("There is a problem with the test. Please make sure the ResponseLines are set properly.");
                }
            }

            // Validation needs postData. XML trees are compared from their first root element, and
            // JSON trees from the root. TEXT is compared after trimming both sides, with exact
            // case.
            if (validateRequest)
            {
                if (HttpUtil.To(postData))
                {
                    throw new ConnectorException("Component failed to submit postdata when postdata was expected.");
                }

                if (validateType.ToLower().Equals("xml"))
                {
                    XmlTree submittedXml = new XmlTree();
                    XmlTree expectedXml = new XmlTree();
                    submittedXml.t("ResolveXPathOnSet=false");
                    expectedXml.t("ResolveXPathOnSet=false");
                    submittedXml.Y(postData);
                    expectedXml.Y(expectedRequest);
                    submittedXml.A("/[1]");
                    expectedXml.A("/[1]");
                    CompareXml(submittedXml, expectedXml, caseSensitive, ignoreOrder);
                }
                else if (validateType.ToLower().Equals("json"))
                {
                    JsonTree submittedJson = new JsonTree();
                    JsonTree expectedJson = new JsonTree();
                    submittedJson.h(postData);
                    expectedJson.h(expectedRequest);
                    submittedJson.D("/");
                    expectedJson.D("/");
                    CompareJson(submittedJson, expectedJson, caseSensitive, ignoreOrder);
                }
                else
                {
                    if (!validateType.ToLower().Equals("text"))
                    {
                        throw new ConnectorException("Unable to validate a request of type " + validateType + ". Only XML, JSON, and TEXT are currently supported.");
                    }

                    if (!expectedRequest.Trim().Equals(postData.Trim()))
                    {
                        throw new ConnectorException("The submitted request text does not match the expected request text.");
                    }
                }
            }

            // The replayed text becomes both the response text and the response bytes, so
            // GetResponseText returns the lines exactly as written in the file.
            responseText = response;
            responseBytes = HttpUtil.pa(response);
            if (listener != null)
            {
                // Feeds the listener chunks of at most 1024 bytes. For example, 2500 bytes arrive
                // as 1024, 1024 and 452; an empty response sends no chunk.
                int start = 0;
                int offset = 0;
                while (offset < responseBytes.Length)
                {
                    start = offset;
                    offset += (offset + 1024 < responseBytes.Length) ? 1024 : (responseBytes.Length - offset);
                    byte[] chunk = new byte[offset - start];
                    for (int pos = 0; pos < chunk.Length; pos++)
                    {
                        chunk[pos] = responseBytes[start + pos];
                    }

                    listener.OnData(1, offset - start, 10, chunk);
                }
            }
        }

        /// <summary>
        /// Compares the submitted tree d against the expected tree k, starting at their current
        /// elements. It checks the name and prefix (case by m), the child and attribute counts, the
        /// attribute names, prefixes and values (values always exact), and the element value. A "*"
        /// value in the expected tree matches any value. It then recurses into each child,
        /// restoring both trees' saved positions afterwards.
        /// </summary>
        private void CompareXml(XmlTree d, XmlTree k, bool m, bool o)
        {
            if ((m || !k.L().ToLower().Equals(d.L().ToLower())) && (!m || !k.L().Equals(d.L())))
            {
                throw new ConnectorException("Element names do not match. Expected " + k.L() + " but found " + d.L());
            }

            if ((m || !k.I().ToLower().Equals(d.I().ToLower())) && (!m || !k.I().Equals(d.I())))
            {
                throw new ConnectorException(string.Concat(new string[]
                {
                    "Prefixes do not match. For element ",
                    k.L(),
                    " expected prefix ",
                    k.I(),
                    " but found ",
                    d.I()
                }));
            }

            if (k.Y() != d.Y())
            {
                throw new ConnectorException("Children count does not match for element " + k.L() + ".");
            }

            if (k.t() != d.t())
            {
                throw new ConnectorException("Attribute count does not match for element " + k.L() + ".");
            }

            int num;
            for (num = 0; num < k.t(); num++)
            {
                if ((m && !k.L(num).Equals(d.L(num))) || (!m && !k.L(num).ToLower().Equals(d.L(num).ToLower())))
                {
                    throw new ConnectorException(string.Concat(new string[]
                    {
                        "Attributes do not match for element ",
                        k.L(),
                        ". Expected attribute named ",
                        k.L(num),
                        " but instead found ",
                        d.L(num),
                        "."
                    }));
                }

                if ((m && !k.P(num).Equals(d.P(num))) || (!m && !k.P(num).ToLower().Equals(d.P(num).ToLower())))
                {
                    throw new ConnectorException(string.Concat(new string[]
                    {
                        "Attribute prefixes do not match for element ",
                        k.L(),
                        " attribute ",
                        k.L(num),
                        ". Expected prefix ",
                        k.P(num),
                        " but instead found ",
                        d.P(num),
                        "."
                    }));
                }

                if (!k.N(num).Equals(d.N(num)))
                {
                    throw new ConnectorException(string.Concat(new string[]
                    {
                        "Attribute values do not match for element ",
                        k.L(),
                        " attribute ",
                        k.L(num),
                        ". Expected value ",
                        k.N(num),
                        " but instead found ",
                        d.N(num),
                        "."
                    }));
                }
            }

            if (k.z() != "*" && !k.z().Equals(d.z()))
            {
                throw new ConnectorException(string.Concat(new string[]
                {
                    "Element values do not match. Expected element ",
                    k.L(),
                    " to have value ",
                    k.z(),
                    ", but instead found ",
                    d.z(),
                    "."
                }));
            }

            int num2;
            // Children are addressed by 1-based position. With o set and the names at a position
            // disagreeing, the submitted children are searched for the first one whose name
            // matches. When none does, d is left on the parent, and that is what the recursive
            // call compares. Because the search always starts at the first child, two expected
            // children with the same name are both matched to the same submitted child.
            for (num = 0; num < k.Y(); num++)
            {
                string text = k.R();
                string text2 = d.R();
                k.A(text + "/[" + (num + 1) + "]");
                d.A(text2 + "/[" + (num + 1) + "]");
                if (o && !NameMatcher.t(d.L(), k.L()))
                {
                    d.A(text2);
                    num2 = 0;
                    while (num2 < d.Y())
                    {
                        d.A(text2 + "/[" + (num2 + 1) + "]");
                        if (NameMatcher.t(d.L(), k.L()))
                        {
                            break;
                        }

                        d.A(text2);
                        num2++;
                    }
                }

                CompareXml(d, k, m, o);
                k.A(text);
                d.A(text2);
            }
        }

        /// <summary>
        /// Follows the same walk as CompareXml, but compares only the names, child counts and
        /// values. Values are always compared exactly, and there is no "*" wildcard.
        /// </summary>
        private void CompareJson(JsonTree d, JsonTree k, bool m, bool o)
        {
            if ((m || !k.Y().ToLower().Equals(d.Y().ToLower())) && (!m || !k.Y().Equals(d.Y())))
            {
                throw new ConnectorException("Element names do not match. Expected " + k.Y() + " but found " + d.Y());
            }

            if (k.L() != d.L())
            {
                throw new ConnectorException("Children count does not match for element " + k.Y() + ".");
            }

            if (!k.B().Equals(d.B()))
            {
                throw new ConnectorException(string.Concat(new string[]
                {
                    "Element values do not match. Expected element ",
                    k.Y(),
                    " to have value ",
                    k.B(),
                    ", but instead found ",
                    d.B(),
                    "."
                }));
            }

            int num;
            for (num = 0; num < k.L(); num++)
            {
                string text = k.G();
                string text2 = d.G();
                k.D(text + "/[" + (num + 1) + "]");
                d.D(text2 + "/[" + (num + 1) + "]");
                if (o && !NameMatcher.t(d.Y(), k.Y()))
                {
                    d.D(text2);
                    int num2 = 0;
                    while (num2 < d.L())
                    {
                        d.D(text2 + "/[" + (num2 + 1) + "]");
                        if (NameMatcher.t(d.Y(), k.Y()))
                        {
                            break;
                        }

                        d.D(text2);
                        num2++;
                    }
                }

                CompareJson(d, k, m, o);
                k.D(text);
                d.D(text2);
            }
        }

        /// <summary>
        /// Builds one block per field: "\r\n", the Content-Disposition line naming the field, a
        /// blank line, the value through HttpUtil.Ts, "\r\n", then the boundary text decoded from
        /// boundaryBytes. For example, field "a" produces "\r\nContent-Disposition: form-data;
        /// name=\"a\"\r\n\r\n&lt;value&gt;\r\n--&lt;boundary&gt;". An empty map gives "".
        /// </summary>
        private string BuildFormData(NameMap d)
        {
            LogBuilder builder = new LogBuilder();
            KeyCursor cursor = d.j();
            while (cursor.br())
            {
                string name = (string)cursor.bf();
                string disposition = "Content-Disposition: form-data; name=\"" + name + "\"\r\n\r\n";
                if (HttpUtil.To(boundary))
                {
                    CreateBoundary();
                }

                builder.xa("\r\n");
                builder.xa(disposition);
                builder.xa(HttpUtil.Ts((string)d.h(name)));
                builder.xa("\r\n");
                builder.xa(HttpUtil.Ym(boundaryBytes, charset));
            }

            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// A null or unknown key does nothing. Otherwise, the entry is taken out under the pool
        /// lock, and its sender is closed after the lock is released. Errors from closing are
        /// dropped, so one failing sender does not stop a sweep from RemovePoolEntriesWithPrefix.
        /// </summary>
        private static void RemovePoolEntry(string d)
        {
            if (d != null && connectionPool.ContainsKey(d))
            {
                PooledConnection entry = null;
                bool flag = false;
                KeyValueStore<string, PooledConnection> x = default(KeyValueStore<string, PooledConnection>);
                try
                {
                    Monitor.Enter((object)(x = connectionPool), ref flag);
                    entry = connectionPool.K(d);
                    connectionPool.U(d);
                }
                finally
                {
                    if (flag)
                    {
                        Monitor.Exit((object)x);
                    }
                }

                if (entry != null && entry.Engine != null)
                {
                    try
                    {
                        entry.Engine.cE(false);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Also triggered by OnClosed. Clearing pooledConnection stops TouchConnection from
        /// refreshing an entry that is no longer in the pool; the sender field itself is left
        /// unchanged.
        /// </summary>
        private void ReleasePoolEntry()
        {
            RemovePoolEntry(poolKey);
            poolKey = null;
            pooled = false;
            pooledConnection = null;
        }
        /// <summary>
        /// Joins the fields as name=value pairs separated by "&amp;", using the builder's length to
        /// detect the first pair. For example, a=1 and b=2 give "a=1&amp;b=2", with each value
        /// passed through HttpUtil.Ts.
        /// </summary>
        private static string BuildQueryString(NameMap d)
        {
            LogBuilder builder = new LogBuilder();
            KeyCursor cursor = d.j();
            while (cursor.br())
            {
                string name = (string)cursor.bf();
                if (builder.Q() > 0)
                {
                    builder.xa("&");
                }

                builder.xa(name);
                builder.xa("=");
                builder.xa(HttpUtil.Ts((string)d.h(name)));
            }

            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Returns a new array of length k that holds the first min(k, d.Length) bytes of d.
        /// Growing 3 bytes to 5 leaves two trailing zeros, and shrinking to 2 cuts off the rest.
        /// </summary>
        private static byte[] Resize(byte[] d, int k)
        {
            byte[] array = new byte[k];
            int num = (k < d.Length) ? k : d.Length;
            int i = 0;
            while (i < num)
            {
                array[i] = d[i];
                i++;
            }

            byte[] result = array;
            return result;
        }

        /// <summary>
        /// Copies d into k starting at offset m, limited to the room left in k. For example, with k
        /// of length 10, m 8 and d of length 5, only 2 bytes are copied. An m beyond k's end copies
        /// nothing.
        /// </summary>
        private static void CopyInto(byte[] d, byte[] k, int m)
        {
            int num = k.Length - m;
            num = ((num < d.Length) ? num : d.Length);
            int i = 0;
            while (i < num)
            {
                k[m + i] = d[i];
                i++;
            }
        }

        /// <summary>
        /// Shared by every instance and thread; it selects which data block of the test file the
        /// next replay uses.
        /// </summary>
        private static int testIndex = 0;

        /// <summary>
        /// Doubles as its own lock object for every Monitor.Enter in this class.
        /// </summary>
        private static KeyValueStore<string, PooledConnection> connectionPool = new KeyValueStore<string, PooledConnection>();
        /// <summary>
        /// Each handler passes the event to the owner's listener first, then records any status,
        /// cookie or certificate data on the owner, and then refreshes the pool timestamp. OnClosed
        /// instead releases the pool entry.
        /// </summary>
        internal sealed class EventForwarder : IHttpEventSink
        {
            private HttpRequestClient owner;

            public EventForwarder(HttpRequestClient d)
            {
                owner = d;
            }

            public void OnStatusChanged(int d, string m)
            {
                if (owner.listener != null)
                {
                    owner.listener.OnStatusChanged(d, m);
                }

                owner.statusCode = d;
                owner.statusText = m;
                TouchConnection();
            }

            public void OnRedirect(string d, int m, string o)
            {
                if (owner.listener != null)
                {
                    owner.listener.OnRedirect(d, m, o);
                }

                TouchConnection();
            }

            public void OnClosed(int d, string m)
            {
                if (owner.listener != null)
                {
                    owner.listener.OnClosed(d, m);
                }

                owner.ReleasePoolEntry();
            }

            public void OnProgress(int d)
            {
                if (owner.listener != null)
                {
                    owner.listener.OnProgress(d);
                }

                TouchConnection();
            }

            public void OnFailure(int d, string m)
            {
                if (owner.listener != null)
                {
                    owner.listener.OnFailure(d, m);
                }

                // The status code and text are recorded here only when HttpUtil.e() returns false.
                if (!HttpUtil.e())
                {
                    owner.statusCode = d;
                    owner.statusText = m;
                }

                TouchConnection();
            }

            public void OnMessage(string d, string m)
            {
                if (owner.listener != null)
                {
                    owner.listener.OnMessage(d, m);
                }

                TouchConnection();
            }

            /// <summary>
            /// The listener sees the flag array before it is changed. If the sender is connected,
            /// m[0] is set to true, and the collected headers and cookies are cleared.
            /// </summary>
            public void OnReset(string d, bool[] m)
            {
                if (owner.listener != null)
                {
                    owner.listener.OnReset(d, m);
                }

                if (owner.IsConnected())
                {
                    m[0] = true;
                    owner.responseHeaders.Clear();
                    owner.cookies.Clear();
                }

                TouchConnection();
            }

            /// <summary>
            /// Rebuilds the cookie text with any non-empty expires, domain and path parts, plus ";
            /// secure" when flagged. The first value under a name is stored as a string. A second
            /// value replaces it with an ObjectList that holds both, and later values are appended
            /// to that list.
            /// </summary>
            public void OnCookie(string d, string m, string o, string p, string w, bool x)
            {
                if (owner.listener != null)
                {
                    owner.listener.OnCookie(d, m, o, p, w, x);
                }

                string text = m;
                if (!HttpUtil.To(o))
                {
                    text = text + "; expires=" + o;
                }

                if (!HttpUtil.To(p))
                {
                    text = text + "; domain=" + p;
                }

                if (!HttpUtil.To(w))
                {
                    text = text + "; path=" + w;
                }

                if (x)
                {
                    text += "; secure";
                }

                if (owner.cookies.ContainsKey(d))
                {
                    if (owner.cookies.h(d) is ObjectList)
                    {
                        ((ObjectList)owner.cookies.h(d)).Add(text);
                    }
                    else
                    {
                        ObjectList values = new ObjectList();
                        values.Add((string)owner.cookies.h(d));
                        values.Add(text);
                        owner.cookies.P(d);
                        owner.cookies.K(d, values);
                    }
                }
                else
                {
                    owner.cookies.K(d, text);
                }

                TouchConnection();
            }

            public void OnVersionStatus(string d, int m, string o)
            {
                if (owner.listener != null)
                {
                    owner.listener.OnVersionStatus(d, m, o);
                }

                owner.httpVersion = d;
                owner.statusCode = m;
                owner.statusText = o;
                TouchConnection();
            }

            public void OnPhase(int d)
            {
                if (owner.listener != null)
                {
                    owner.listener.OnPhase(d);
                }

                TouchConnection();
            }

            public void OnData(int d, long m, int o, byte[] p)
            {
                if (owner.listener != null)
                {
                    owner.listener.OnData(d, m, o, p);
                }

                TouchConnection();
            }

            public void OnText(string d)
            {
                if (owner.listener != null)
                {
                    owner.listener.OnText(d);
                }

                TouchConnection();
            }

            /// <summary>
            /// w[0] is first set from ResponseFilter.V, given the configured certificate, the log
            /// file, the received certificate and the incoming decision. If V throws, w[0] becomes
            /// false only when sslCert is set, and is otherwise left unchanged. The listener is
            /// called afterwards, so it sees, and may change, that result.
            /// </summary>
            public void OnFile(byte[] d, string m, string o, string p, bool[] w)
            {
                try
                {
                    w[0] = ResponseFilter.V(owner.sslCert, owner.logFile, d, w[0]);
                }
                catch (System.Exception)
                {
                    if (!HttpUtil.To(owner.sslCert))
                    {
                        w[0] = false;
                    }
                }

                if (owner.listener != null)
                {
                    owner.listener.OnFile(d, m, o, p, w);
                }

                owner.serverCertificate = d;
                owner.certIssuer = o;
                owner.certSubject = m;
                TouchConnection();
            }

            private void TouchConnection()
            {
                if (owner.pooledConnection != null)
                {
                    owner.pooledConnection.Touch();
                }
            }
        }
        /// <summary>
        /// Pairs a sender with its last-use time; an entry idle for more than timeoutMinutes is
        /// removed by the next RemovePoolEntriesWithPrefix sweep.
        /// </summary>
        internal sealed class PooledConnection
        {
            private DateTime lastUsed;

            public HttpRequestSender Engine;

            private long timeoutMinutes = 20L;
            public PooledConnection(HttpRequestSender d)
            {
                Engine = d;
                Touch();
            }

            /// <summary>
            /// The comparison is strictly greater than, so an entry idle for exactly 20 minutes is
            /// still live, while one idle for 20.5 minutes is expired.
            /// </summary>
            public bool IsExpired()
            {
                TimeSpan timeSpan = DateTime.Now - lastUsed;
                bool result;
                if (timeSpan.TotalMinutes > timeoutMinutes)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }

                return result;
            }

            public void Touch()
            {
                lastUsed = DateTime.Now;
            }
        }
    }
}
