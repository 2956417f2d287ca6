/*
 * Builds connection objects from a settings map, either with a private object in the http field or
 * with one shared through a static cache keyed by pool name and session id. The first instance for
 * a key creates the entry and fully initializes it. Later instances with that key reuse the entry
 * and reapply only URL, header and logging settings. The nested listener forwards each event to an
 * optional external listener, records status, cookies and certificate data on its owner, and
 * refreshes the entry's last-used time. Companion types translate error messages and rebuild
 * command parameters.
 */
using System;

using rjo150g;



namespace rjo150g
{
internal class Xvy
{
    /// <summary>
    /// Set by SetUrl. It stays null when the settings carry no url, and SetUrl accepts that case.
    /// </summary>
    private string url;
    public Xvy() : this(null)
    {
    }
    public Xvy(Xaa settings) : this(settings, null, null)
    {
    }
    /// <summary>
    /// For pooled instances this is the same object held by the cache entry, so calls made on it
    /// affect every instance that shares the key.
    /// </summary>
    private BX http = null;
    /// <summary>
    /// Created first in the main constructor because both the pooled and the unpooled paths hand it
    /// to the http object.
    /// </summary>
    private Xvy.TI callback = null;
    private Bk listener = null;
    private string cacheKey = null;
    /// <summary>
    /// Non-null only for pooled instances until ReleaseCachedConnection clears it. TI.Touch
    /// refreshes it after events, and skips it once it is null.
    /// </summary>
    private Xvy.Ta cacheEntry = null;
    private string charset = "utf-8";
    private string postText = null;
    private byte[] postBytes = null;
    private string targetLabel = "URL";
    private string responseText = null;
    private byte[] responseBytes = null;
    private byte[] pendingInput = new byte[0];
    private byte[] pendingOutput = new byte[0];
    private string redirectUrl = null;
    private byte[] clientCertificate = null;
    /// <summary>
    /// Filled by SetHeaders. This map belongs to the instance and not to the cache entry, so a
    /// reused pooled instance starts with an empty map.
    /// </summary>
    private Xmn requestHeaders = new Xmn();
    private Xmn extraHeaders = new Xmn();
    private string lastError = "";
    private string logFile = null;
    private int verbosity = 1;
    private bool hideRequestFromLog = false;
    private string connectionId = null;
    private string additionalOption = null;
    private string sslServerCert = null;
    private bool isCached = false;
    private string statusText = "";
    private string httpVersion = "1.1";
    private int statusCode = 0;
    /// <summary>
    /// Each value is either a single cookie string or, once the same name has arrived more than
    /// once, an Xms holding all strings for that name (see TI.x).
    /// </summary>
    private Xmn responseCookies = new Xmn();
    private Xmn responseHeaders = new Xmn();
    private byte[] serverCertEncoded = null;
    private string serverCertIssuer = "";



    private string serverCertSubject = "";
    /// <summary>
    /// A key is built only when sessionId is non-null and Xor.Xk(poolName) is false, using the
    /// pattern {0}:{1}. For example, pool "p" with session "7" gives "p:7".
    /// </summary>
    public Xvy(Xaa settings, string poolName, string sessionId)
    {
        callback = new Xvy.TI(this);
        string key = null;
        if (!Xor.Xk(poolName) && sessionId != null)
        {
            key = Xor.At("{0}:{1}", new string[] { poolName, sessionId });
        }
        // With no key, the instance gets its own http object, and the whole Initialize sequence
        // runs when settings are given.
        if (Xor.Xk(key))
        {
            isCached = false;
            cacheKey = null;
            this.http = new BX(callback);
            if (settings != null)
            {
                Initialize(settings);
            }
        }
        else
        {
            isCached = true;
            cacheKey = key;
            // The lookup and the insertion run inside one lock on connectionCache, so concurrent
            // constructors for the same key that also lock it cannot both add an entry.
            lock (connectionCache)
            {
                if (connectionCache.ContainsKey(key))
                {
                    cacheEntry = connectionCache.I(key);
                    // Refreshes the entry's last-used time so that s does not treat the entry as
                    // expired while this instance starts using it.
                    cacheEntry.b();
                    this.http = cacheEntry.w;
                    this.http.E(callback);
                    if (settings != null)
                    {
                        // Authentication, proxy, firewall, cookies, timeout and internal config
                        // are not applied on this path, so values given for them in later settings
                        // have no effect on a reused entry.
                        ApplyRequestSettings(settings);
                    }
                }
                else
                {
                    this.http = new BX(callback);
                    this.http.Oy("KeepAlive=True");
                    cacheEntry = new Xvy.Ta(this.http);
                    if (settings != null)
                    {
                        Initialize(settings);
                    }
                    // Added only after Initialize returns. If Initialize throws, for example from
                    // SetUrl on a bad url, nothing is cached for the key.
                    connectionCache.d(key, cacheEntry);
                }
            }
        }
    }
    /// <summary>
    /// Compares http.v() with 1. TI.YA uses the result to decide whether to force acceptance and
    /// clear the recorded headers and cookies.
    /// </summary>
    public bool d()
    {
        return this.http.v() == 1;
    }
    /// <summary>
    /// Removes every entry whose key starts with poolName plus ":", or that has been idle for more
    /// than its expiry. For example, pool "p" removes "p:1" and "p:2" but not "pp:1". Keys are
    /// collected first so the cache is not changed during enumeration, and removal runs after the
    /// lock is released.
    /// </summary>
    public static void s(string poolName)
    {
        Xma<string> removable = new Xma<string>();
        lock (connectionCache)
        {
            Xmr keys = connectionCache.C();
            string prefix = poolName + ":";
            while (keys.QB())
            {
                string key = (string)keys.Qh();
                Xvy.Ta entry = connectionCache.I(key);
                if (key.StartsWith(prefix) || entry.d())
                {
                    removable.Add(key);
                }
            }
        }
        foreach (string key in removable)
        {
            RemoveCachedConnection(key);
        }
    }
    private void SetUrl(Xaa settings)
    {
        url = settings.Qh("url");
        bool valid = url == null || url.ToLower().StartsWith("http://") || url.ToLower().StartsWith("https://");
        if (!valid)
        {
            // This exact text is also the lookup key in XvG's translation table, so the two
            // strings must change together.
            throw XvG.b("HttpException", "The url must begin with http:// or https://", new object[0]);
        }
    }
    private void SetAuthentication(Xaa settings)
    {
        string user = settings.Qh("user");
        string password = settings.Qh("password");
        string authScheme = settings.Qh("");
        string kerberosSpn = settings.Qh("kerberosspn");
        string kerberosRealm = settings.Qh("kerberosrealm");
        string kerberosKdc = settings.Qh("kerberoskdc");
        string kerberosToken = settings.Qh("kerberostoken");
        // Names are compared through Xry.K and mapped to codes for http.y: basic 0, digest 1, none
        // 3, ntlm 4, negotiate 5. An unrecognized name makes no y call.
        if (!Xor.Xk(authScheme))
        {
            if (Xry.K(authScheme, "basic"))
            {
                this.http.y(0);
            }
            else if (Xry.K(authScheme, "digest"))
            {
                this.http.y(1);
            }
            else if (Xry.K(authScheme, "none"))
            {
                this.http.y(3);
            }
            else if (Xry.K(authScheme, "ntlm"))
            {
                this.http.y(4);
            }
            else if (Xry.K(authScheme, "negotiate"))
            {
                this.http.y(5);
            }
        }
        if (!Xor.Xk(kerberosSpn))
        {
            // Values are wrapped in double quotes inside the option string. For example, spn
            // HTTP/host becomes KerberosSPN="HTTP/host".
            this.http.Oy("KerberosSPN=\"" + kerberosSpn + "\"");
        }
        if (!Xor.Xk(kerberosToken))
        {
            this.http.Oy("KerberosToken=\"" + kerberosToken + "\"");
        }
        if (!Xor.Xk(user))
        {
            this.http.OG(user);
        }
        if (!Xor.Xk(password))
        {
            this.http.Wn(password);
        }
    }
    private void SetInternalConfig(Xaa settings)
    {
        // Each indexed internalconfig value is passed to Oy unchanged, in index order, before the
        // named options below.
        if (settings.QB("internalconfig") > 0)
        {
            int count = settings.QB("internalconfig");
            for (int index = 0; index < count; index++)
            {
                this.http.Oy(settings.WJ("internalconfig", index));
            }
        }
        string recordToFile = settings.Qh("recordtofile");
        if (!Xor.Xk(recordToFile))
        {
            this.http.Oy("RecordToFile=\"" + recordToFile + "\"");
        }
        if (Xor.Ak(settings.Qh("UseManagedSecurityAPI"), false))
        {
            this.http.Oy("UseManagedSecurityAPI=true");
        }
        if (Xor.Ak(settings.Qh("UsePlatformHTTP"), false))
        {
            // UsePlatformHTTP also sends KeepAlive=True, the same option pooled objects receive in
            // the constructor.
            this.http.Oy("UsePlatformHTTPClient=true");
            this.http.Oy("KeepAlive=True");
        }
        if (!Xor.Xk(settings.Qh("SSLEnabledProtocols")))
        {
            this.http.Oy("SSLEnabledProtocols=" + settings.Qh("SSLEnabledProtocols"));
        }
    }
    private void SetHeaders(Xaa settings)
    {
        // Names and values are paired by index. Unequal counts throw Xoa before any header is
        // added, so two names with one value add nothing.
        if (settings.QB("header:name") > 0)
        {
            int nameCount = settings.QB("header:name");
            int valueCount = settings.QB("header:value");
            if (nameCount != valueCount)
            {
                throw new Xoa("Mismatch between header:name and header:value parameters");
            }
            for (int index = 0; index < nameCount; index++)
            {
                string name = settings.WJ("header:name", index);
                string value = settings.WJ("header:value", index);
                requestHeaders.g(name, value);
            }
        }
    }
    private void SetProxy(Xaa settings)
    {
        string proxyServer = null;
        string proxyAuto = "false";
        int proxyPort = -1;
        string proxyUser = null;
        string proxyPassword = null;
        string proxyAuthScheme = null;
        string proxyAuthToken = null;
        string proxySslType = "auto";
        proxyServer = settings.Qh("proxy_server");
        proxyAuto = settings.Qh("proxy_auto");
        if (Xor.Xk(proxyAuto))
        {
            proxyAuto = "false";
        }
        else
        {
            proxyAuto = proxyAuto.ToLower();
        }
        // Manual proxy values are read only when proxy_server is set and proxy_auto is not "true".
        // With auto on, the server, port and credentials are ignored.
        if (!Xor.Xk(proxyServer) && !proxyAuto.Equals("true"))
        {
            proxyPort = Xor.AX(settings.Qh("proxy_port"), 0);
            proxyUser = settings.Qh("proxy_user");
            proxyPassword = settings.Qh("proxy_password");
            proxyAuthToken = settings.Qh("proxy_authtoken");
            proxyAuthScheme = settings.Qh("");
            string sslType = settings.Qh("proxy_ssltype");
            if (sslType != null)
            {
                proxySslType = sslType;
            }
        }
        // This test repeats the one above, so the -1 starting value of proxyPort never reaches
        // http.K.
        if (!Xor.Xk(proxyServer) && !proxyAuto.Equals("true"))
        {
            this.http.K(proxyServer, proxyPort);
            if (!Xor.Xk(proxyAuthScheme))
            {
                // Codes for http.WB follow the SetAuthentication numbering, with "proprietary"
                // added at 2. Unrecognized names make no WB call.
                if (Xry.K(proxyAuthScheme, "basic"))
                {
                    this.http.WB(0);
                }
                else if (Xry.K(proxyAuthScheme, "digest"))
                {
                    this.http.WB(1);
                }
                else if (Xry.K(proxyAuthScheme, "proprietary"))
                {
                    this.http.WB(2);
                }
                else if (Xry.K(proxyAuthScheme, "none"))
                {
                    this.http.WB(3);
                }
                else if (Xry.K(proxyAuthScheme, "ntlm"))
                {
                    this.http.WB(4);
                }
                else if (Xry.K(proxyAuthScheme, "negotiate"))
                {
                    this.http.WB(5);
                }
            }
            if (!Xor.Xk(proxyUser))
            {
                this.http.Wl(proxyUser);
            }
            if (!Xor.Xk(proxyPassword))
            {
                this.http.Wh(proxyPassword);
            }
            if (!Xor.Xk(proxyAuthToken))
            {
                this.http.Oy("ProxyAuthorization=" + proxyAuthToken);
            }
            // proxySslType stays "auto" when proxy_ssltype is absent. The codes are auto 0, always
            // 1, never 2, tunnel 3, and any other value skips Wd.
            if (Xry.K(proxySslType, "auto"))
            {
                this.http.Wd(0);
            }
            else if (Xry.K(proxySslType, "always"))
            {
                this.http.Wd(1);
            }
            else if (Xry.K(proxySslType, "never"))
            {
                this.http.Wd(2);
            }
            else if (Xry.K(proxySslType, "tunnel"))
            {
                this.http.Wd(3);
            }
        }
        // Auto mode also sends RaiseProxyReadErrors=false before calling Wa(true).
        if (proxyAuto.Equals("true"))
        {
            this.http.Oy("RaiseProxyReadErrors=false");
            this.http.Wa(true);
        }
    }
    private void SetFirewall(Xaa settings)
    {
        string firewallServer = settings.Qh("firewall_server");
        // The whole firewall block depends on firewall_server alone. Port, user, password and type
        // are read only inside it.
        if (!Xor.Xk(firewallServer))
        {
            int firewallPort = Xor.AX(settings.Qh("firewall_port"), 0);
            string firewallUser = settings.Qh("firewall_user");
            string firewallPassword = settings.Qh("firewall_password");
            string firewallType = Xor.AW(settings.Qh("firewall_type"), "");
            this.http.I();
            this.http.a(firewallServer);
            this.http.l(firewallPort);
            // The password is passed only together with a user. A password given without a user is
            // never sent.
            if (!Xor.Xk(firewallUser))
            {
                this.http.WE(firewallUser);
                this.http.d(firewallPassword);
            }
            // Firewall type codes for http.s are none 0, tunnel 1, socks4 2, socks5 3. Any other
            // name makes no s call.
            if (Xry.K(firewallType, "none"))
            {
                this.http.s(0);
            }
            else if (Xry.K(firewallType, "tunnel"))
            {
                this.http.s(1);
            }
            else if (Xry.K(firewallType, "socks4"))
            {
                this.http.s(2);
            }
            else if (Xry.K(firewallType, "socks5"))
            {
                this.http.s(3);
            }
        }
    }
    private void SetLoggingAndSecurity(Xaa settings)
    {
        string requestedCharset = settings.Qh("charset");
        if (!Xor.Xk(requestedCharset))
        {
            charset = requestedCharset;
        }
        // logfile, verbosity, hiderequestfromlogfile and connectionid are read only when verbosity
        // is given. Otherwise the instance keeps its field defaults: verbosity 1, a null log file,
        // and the request not hidden.
        if (!Xor.Xk(settings.Qh("verbosity")))
        {
            logFile = settings.Qh("logfile");
            verbosity = Xor.AX(settings.Qh("verbosity"), 1);
            hideRequestFromLog = Xor.Ak(settings.Qh("hiderequestfromlogfile"), false);
            connectionId = settings.Qh("connectionid");
        }
        additionalOption = settings.Qh("");
        // Kept for TI.k, which passes it with logFile to XWk.U when the server certificate event
        // arrives.
        sslServerCert = settings.Qh("sslcert");
        if (!Xor.Xk(settings.Qh("localhost")))
        {
            this.http.Wc(settings.Qh("localhost"));
        }
    }
    /// <summary>
    /// Runs first in Initialize, so the settings applied afterwards come later than these fixed
    /// options. For example, OE(60) here is followed by OE with the timeout setting.
    /// </summary>
    private void ApplyDefaults()
    {
        this.http.Oy("SynchronizeEvents=false");
        this.http.Oy("OutBufferSize=0x10100");
        this.http.Oy("InBufferSize=0x10100");
        this.http.Oy("SSLIncludeCertChain=True");
        this.http.Oy("UserAgent=EvdeFen Data Provider Engine - www.evdefen.example - Accepts: gzip");
        this.http.Oy("HTTPVersion=1.1");
        this.http.O(true);
        this.http.WO(1);
        this.http.OE(60);
    }
    /// <summary>
    /// Applies the default and configured settings to this connection.
    /// </summary>
    /// <param name="settings">The settings to read the values from.</param>
    private void Initialize(Xaa settings)
    {
        ApplyDefaults();
        SetUrl(settings);
        SetAuthentication(settings);
        // Every key matching cookie:* is sent with Xry.a(key, 7). The 7 equals the length of
        // "cookie:", so "cookie:sid" is paired with the value stored under that full key.
        string[] cookieKeys = settings.QN("cookie:*");
        if (cookieKeys != null)
        {
            for (int index = 0; index < cookieKeys.Length; index++)
            {
                string cookieKey = cookieKeys[index];
                this.http.n(Xry.a(cookieKey, 7), settings.Qh(cookieKey));
            }
        }
        SetHeaders(settings);
        // Overrides the 60 set in ApplyDefaults. The same 60 is passed to AX as its second
        // argument.
        this.http.OE(Xor.AX(settings.Qh("timeout"), 60));
        SetProxy(settings);
        SetFirewall(settings);
        // Internal config runs after proxy and firewall, so its raw option strings are sent after
        // theirs.
        SetInternalConfig(settings);
        SetLoggingAndSecurity(settings);
    }
    /// <summary>
    /// Used only when a pooled entry is reused, so the shared object's connection-level
    /// configuration stays as the first instance set it.
    /// </summary>
    private void ApplyRequestSettings(Xaa settings)
    {
        SetUrl(settings);
        SetHeaders(settings);
        SetLoggingAndSecurity(settings);
    }
    /// <summary>
    /// The entry is taken out of the map under the lock, and f(false) is called after the lock is
    /// released. Any exception from f is discarded, and the entry is already removed by then.
    /// </summary>
    private static void RemoveCachedConnection(string key)
    {
        if (key == null || !connectionCache.ContainsKey(key))
        {
            return;
        }
        Xvy.Ta entry = null;
        lock (connectionCache)
        {
            entry = connectionCache.I(key);
            connectionCache.P(key);
        }
        if (entry != null && entry.w != null)
        {
            try
            {
                entry.w.f(false);
            }
            catch (System.Exception)
            {
            }
        }
    }
    /// <summary>
    /// Called from TI.Yu. It drops the shared entry for every instance using this key, then marks
    /// this instance unpooled so Touch stops refreshing the dropped entry.
    /// </summary>
    private void ReleaseCachedConnection()
    {
        RemoveCachedConnection(cacheKey);
        cacheKey = null;
        isCached = false;
        cacheEntry = null;
    }
    private static int instanceCounter = 0;
    /// <summary>
    /// Keyed by the pool:session strings built in the constructor. Each Ta holds the shared object
    /// and its last-used time.
    /// </summary>
    private static XmQ<string, Xvy.Ta> connectionCache = new XmQ<string, Xvy.Ta>();
    /// <summary>
    /// Each handler first forwards to owner.listener when one is set, then updates owner state,
    /// then calls Touch. Event activity therefore keeps a pooled entry from expiring in s.
    /// </summary>
    internal sealed class TI : Bk
    {
        private Xvy owner;



        /// <summary>
        /// Creates a listener that forwards the events of the HTTP component
        /// to the owning connection.
        /// </summary>
        /// <param name="owner">The owning connection.</param>
        public TI(Xvy owner)
        {
            this.owner = owner;
        }
        public void YM(int code, string description)
        {
            if (owner.listener != null)
            {
                owner.listener.YM(code, description);
            }
            // YM, YG and N all write statusCode and statusText, so whichever fires last determines
            // the stored values.
            owner.statusCode = code;
            owner.statusText = description;
            Touch();
        }
        public void B(string name, int code, string text)
        {
            if (owner.listener != null)
            {
                owner.listener.B(name, code, text);
            }
            Touch();
        }
        public void Yu(int code, string description)
        {
            if (owner.listener != null)
            {
                owner.listener.Yu(code, description);
            }
            // Unlike the other handlers, this one does not call Touch. It removes the owner's
            // pooled entry instead.
            owner.ReleaseCachedConnection();
        }
        public void WG(int direction)
        {
            if (owner.listener != null)
            {
                owner.listener.WG(direction);
            }
            Touch();
        }
        public void YG(int code, string description)
        {
            if (owner.listener != null)
            {
                owner.listener.YG(code, description);
            }
            // Status is stored here only when Xor.E() returns false.
            if (!Xor.E())
            {
                owner.statusCode = code;
                owner.statusText = description;
            }
            Touch();
        }
        public void Yr(string field, string value)
        {
            if (owner.listener != null)
            {
                owner.listener.Yr(field, value);
            }
            Touch();
        }
        public void YA(string location, bool[] accept)
        {
            if (owner.listener != null)
            {
                owner.listener.YA(location, accept);
            }
            // The listener sees accept first. When owner.d() holds, accept[0] is then forced true,
            // and headers and cookies recorded so far are cleared so they do not mix with values
            // arriving later.
            if (owner.d())
            {
                accept[0] = true;
                owner.responseHeaders.Clear();
                owner.responseCookies.Clear();
            }
            Touch();
        }
        public void x(string name, string value, string expires, string domain, string path, bool secure)
        {
            if (owner.listener != null)
            {
                owner.listener.x(name, value, expires, domain, path, secure);
            }
            // Attributes are appended in a fixed order: expires, domain, path, secure. For
            // example, value "abc" with path "/" and secure gives "abc; path=/; secure".
            string cookie = value;
            if (!Xor.Xk(expires))
            {
                cookie = cookie + "; expires=" + expires;
            }
            if (!Xor.Xk(domain))
            {
                cookie = cookie + "; domain=" + domain;
            }
            if (!Xor.Xk(path))
            {
                cookie = cookie + "; path=" + path;
            }
            if (secure)
            {
                cookie += "; secure";
            }
            // The second value for a name replaces the stored string with an Xms holding both
            // values. The third and later values are appended to that Xms.
            if (owner.responseCookies.ContainsKey(name))
            {
                if (owner.responseCookies.g(name) is Xms)
                {
                    ((Xms)owner.responseCookies.g(name)).Add(cookie);
                }
                else
                {
                    Xms values = new Xms();
                    values.Add((string)owner.responseCookies.g(name));
                    values.Add(cookie);
                    owner.responseCookies.f(name);
                    owner.responseCookies.g(name, values);
                }
            }
            else
            {
                owner.responseCookies.g(name, cookie);
            }
            Touch();
        }
        public void N(string version, int code, string description)
        {
            if (owner.listener != null)
            {
                owner.listener.N(version, code, description);
            }
            owner.httpVersion = version;
            owner.statusCode = code;
            owner.statusText = description;
            Touch();
        }
        public void WA(int percent)
        {
            if (owner.listener != null)
            {
                owner.listener.WA(percent);
            }
            Touch();
        }
        public void o(int direction, long bytesTransferred, int percentDone, byte[] text)
        {
            if (owner.listener != null)
            {
                owner.listener.o(direction, bytesTransferred, percentDone, text);
            }
            Touch();
        }
        public void Wr(string message)
        {
            if (owner.listener != null)
            {
                owner.listener.Wr(message);
            }
            Touch();
        }
        public void k(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            try
            {
                // XWk.U sets acceptance from the sslcert setting, the log file, the encoded
                // certificate and the incoming decision. If it throws, accept[0] keeps its
                // incoming value, and the listener runs afterwards and can still change it.
                accept[0] = XWk.U(owner.sslServerCert, owner.logFile, certEncoded, accept[0]);
            }
            catch (System.Exception)
            {
            }
            if (owner.listener != null)
            {
                owner.listener.k(certEncoded, certSubject, certIssuer, status, accept);
            }
            owner.serverCertEncoded = certEncoded;
            owner.serverCertIssuer = certIssuer;
            owner.serverCertSubject = certSubject;
            Touch();
        }
        /// <summary>
        /// Shared by most handlers so that any activity postpones expiry of the owner's pooled
        /// entry.
        /// </summary>
        private void Touch()
        {
            if (owner.cacheEntry != null)
            {
                owner.cacheEntry.b();
            }
        }
    }
    /// <summary>
    /// Holds a shared object with a fixed 20-minute idle expiry. The constructor and TI.Touch call
    /// b to reset the idle clock.
    /// </summary>
    internal sealed class Ta
    {
        private System.DateTime lastUsed;
        public BX w;
        private long expiryMinutes = 20L;
        /// <summary>
        /// Creates a pooled entry for the given HTTP component.
        /// </summary>
        /// <param name="http">The HTTP component to keep.</param>
        public Ta(BX http)
        {
            w = http;
            b();
        }
        /// <summary>
        /// Gets whether the entry has been unused longer than the expiry time.
        /// </summary>
        /// <returns>Whether the entry has expired.</returns>
        public bool d()
        {
            // Uses local wall-clock time with a strict comparison: 21 idle minutes counts as
            // expired, exactly 20 does not.
            System.TimeSpan idle = System.DateTime.Now - lastUsed;
            return idle.TotalMinutes > expiryMinutes;
        }
        public void b()
        {
            lastUsed = System.DateTime.Now;
        }
    }
}
}
namespace rjo150g
{
/// <summary>
/// Supplies translated messages through the shared S instance. The table is keyed by the
/// untranslated message text.
/// </summary>
internal class XvG : Wk
{
    private XmQ<string, string> translations = null;
    protected internal XvG()
    {
        translations = new XmQ<string, string>();
        translations.d("The url must begin with http:// or https://", "URLは http:// または https:// から始まる必要があります。");
    }
    public string Lt(string language, string message)
    {
        string result = message;
        // The table is consulted only when language equals Xos.X. Other languages, and messages
        // not found in the table, come back unchanged.
        if (language.Equals(Xos.X))
        {
            string translated = translations.I(message);
            if (translated != null)
            {
                result = translated;
            }
        }
        return result;
    }
    /// <summary>
    /// Passes the shared S instance to Xos.y, so messages raised through b can be translated by Lt.
    /// </summary>
    public static XHa b(string errorType, string message, params object[] args)
    {
        return Xos.y(S, errorType, message, args);
    }
    public static XvG S = new XvG();
}
}
namespace rjo150g
{
internal class XvH
{
    private bool retainParameters = false;
    public XvH()
    {
    }
    protected internal bool y()
    {
        return retainParameters;
    }
    /// <summary>
    /// Returns a copy with every key lowercased, so "Url" becomes "url". Keys that differ only in
    /// case map to the same lowercase key.
    /// </summary>
    protected internal static XmQ<string, Xra> U(XmQ<string, Xra> source)
    {
        XmQ<string, Xra> result = new XmQ<string, Xra>();
        Xmr keys = source.C();
        while (keys.QB())
        {
            string key = (string)keys.Qh();
            result.d(key.ToLower(), source.I(key));
        }
        return result;
    }
    /// <summary>
    /// The parameters are replaced by command.iD(). When retainParameters is set, the old Qu()
    /// value is captured before the replacement and given to the new parameters through Qz, after
    /// Qc(true).
    /// </summary>
    protected internal Xaa O(XHy command, Xaa parameters)
    {
        Xmn retained = null;
        if (retainParameters)
        {
            retained = (Xmn)(object)parameters.Qu();
        }
        parameters = command.iD();
        if (retainParameters)
        {
            parameters.Qc(true);
            parameters.Qz(retained);
        }
        return parameters;
    }
    /// <summary>
    /// When retainParameters is set, this returns true if QG() reports a count above zero through
    /// f(). Otherwise it returns true if the Qo() array is non-empty.
    /// </summary>
    protected internal bool g(Xaa parameters)
    {
        bool hasValues = false;
        if (retainParameters)
        {
            Xms values = (Xms)(object)parameters.QG();
            if (values.f() > 0)
            {
                hasValues = true;
            }
        }
        else
        {
            if (parameters.Qo().Length > 0)
            {
                hasValues = true;
            }
        }
        return hasValues;
    }
}
}
