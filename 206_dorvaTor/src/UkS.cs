/*
 * Sends HTTP requests through the object held in the http field: it applies a configuration node,
 * builds the request (headers, form fields, a plain or multipart body), sends it, then splits the
 * raw header text and decodes the body into responseText. When a consumer id and key are given,
 * clients with the same "id:key" share one http object through a static pool guarded by a lock,
 * and the nested jG listener refreshes that entry's last-used time on its events so c can drop
 * entries idle past jq's timeout. Status, cookies and server certificate data reach the client
 * through jG callbacks while the send call runs, and each event is first forwarded to an optional
 * tracer. When a test file is configured, DoTestRequest replaces the network call: it selects a
 * block of the file using a static index, checks the submitted url, method and body against it,
 * and returns the scripted response.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Web.Mail;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Management;
using System.Security;
using System.Security.Cryptography;
using System.Net.Security;

namespace dorvaTor
{
/// <summary>
/// Each instance keeps per-request state (url, body, response fields) in instance fields, so one
/// instance handles one request at a time and the response getters describe only the most recent
/// request.
/// </summary>
internal class UkS
{
    /// <summary>
    /// Static, so every instance in the process shares it: it is the number of the next block
    /// DoTestRequest takes from a chained test file, and k() puts it back to 0.
    /// </summary>
    private static int testDataIndex=0;
    /// <summary>
    /// Set by ReadUrl from configuration and overwritten by every request method before DoRequest
    /// or DoTestRequest reads it.
    /// </summary>
    private string url;
    /// <summary>
    /// Initializes a new http client.
    /// </summary>
    public UkS()
        : this((UQQ)null)
    {
    }
    /// <summary>
    /// Initializes a new http client with the specified configuration node.
    /// <para/><para/>Config in addition accepts the following configuration node properties:
    /// 
       /// <para>RecordToFile = The output file to save the http response data to after reading it.</para>
    /// <para>UseManagedSecurityAPI = False if a native http fx should be used, true if the managed .NET platform http library should be used.</para>
    /// </summary>
       public UkS(UQQ config):this(config,null,null)
    {   
    }
    /// <summary>
       /// Initializes a new http client with the specified configuration node. When a consumer id and a key
       /// are supplied, the connection is kept open and shared with other clients that use the same id and key.
    /// <para/><para/>Config in addition accepts the following configuration node properties:
    /// 
       /// <para>RecordToFile = The output file to save the http response data to after reading it.</para>
    /// <para>UseManagedSecurityAPI = False if a native http fx should be used, true if the managed .NET platform http library should be used.</para>
    /// </summary>
       public UkS(UQQ config,string consumerId,string key)
    {
        // The listener is created first because both the pooled and the unpooled branch hand it to
        // the http object, and it holds a reference back to this client.
        events = new jG(this);
        // A pool name is built only when the consumer id passes Uni.MB and the key is non-null;
        // for consumer "c1" and key "k1" the name is "c1:k1", the same "id:" prefix that c later
        // matches on.
        string poolName = null;
        if (!Uni.MB(consumerId) && key!=null)
            poolName = Uni.xp("{0}:{1}",consumerId, key);
        if (Uni.MB(poolName))
        {
            // Without a pool name the client owns a private http object, and neither poolKey nor
            // pooledConnection is set, so Touch and ReleaseConnection have no pool entry to act
            // on.
            persistent = false;
            poolKey = null;
                   http = new Fx(events);
            if (config!=null)
              Configure(config);
        }
        else
        {
            persistent = true;
            poolKey = poolName;
            // The lookup and the insert happen under one lock, so two clients built at the same
            // time with the same id and key end up sharing a single pool entry.
            lock(connectionPool)
            {
                if (connectionPool.ContainsKey(poolName))
                {
                    // An existing entry is reused: I() resets its idle clock, this client's
                    // listener is passed to the shared object with M, and only Reconfigure runs,
                    // so settings applied only by Configure (defaults, auth, cookies, timeout,
                    // proxy, firewall, internal settings) stay as the first client set them.
                    pooledConnection = connectionPool.I(poolName);
                    pooledConnection.I();
                    http = pooledConnection.u;
                    http.M(events);
                    if (config!=null)
                        Reconfigure(config);
                }
                else
                {
                    // A new shared object gets the KeepAlive setting before Configure runs, and
                    // the entry is added to the pool only after Configure returns, so a
                    // configuration that throws leaves nothing in the pool.
                    http = new Fx(events);
                    http.Mr("KeepAlive=True");
                    pooledConnection = new jq(http);
                    if (config!=null)
                        Configure(config);
                    connectionPool.I(poolName,pooledConnection);
                }
            }
        }
    }
        /// <summary>
        /// Sends a GET to the given url and returns the decoded response body, which is the same
        /// value v() returns afterwards.
        /// </summary>
        public string k(string requestUrl)
        {
            this.url = requestUrl;
            DoRequest("get");return v();
        }
        /// <summary>
        /// Sends a POST; the body comes from postBytes or postData, or from the form fields,
        /// depending on postDataMode (see DoRequest).
        /// </summary>
        public string x(string requestUrl)
        {
            this.url = requestUrl;
            DoRequest("post");return v();
        }
        /// <summary>
        /// Sends a PATCH with the same body that a POST in the default mode would take from
        /// postBytes or postData.
        /// </summary>
        public string I(string requestUrl)
        {
            this.url = requestUrl;
            DoRequest("patch");
            return v();
        }
        /// <summary>
        /// Sends a DELETE; DoRequest passes no body for this method.
        /// </summary>
        public string g(string requestUrl)
        {
            this.url=requestUrl;
            DoRequest("delete");
            return v();
        }
        /// <summary>
        /// Adds a header to the headers collection; nothing in this class clears that collection,
        /// so the header goes out with every later request from this instance, and Reconfigure can
        /// add more.
        /// </summary>
        public void r(string name, string value)
        {
            headers.d(name,value);
        }
        /// <summary>
        /// Removes this client's pool entry and closes the shared object through RemoveConnection;
        /// an unpooled client has a null poolKey, which RemoveConnection ignores.
        /// </summary>
        public void p()
        {
            ReleaseConnection();
        }
        /// <summary>
        /// Errors while releasing are written to the log when a log file is configured and are not
        /// rethrown, so the http object is disposed in every case.
        /// </summary>
        public void W()
        {
            try
            {
                p();
            }
            catch (Exception ex)
            {
                if (!Uni.MB(logFile))
                    Udy.M(logFile).t(2,"Dispose Error: {0}",Uni.lP(ex));
            }
            http.Dispose();
            // With http now null, any later request, setter or q() call on this instance
            // dereferences null and throws.
            http=null;
        }
    /// <summary>
    /// After a request, this method returns the data that was sent in the http response.
    /// </summary>
    public string v()
      {
        // Null until a request runs; after a failed network request it still holds whatever the
        // catch block decoded from the received bytes before the exception was rethrown.
        return responseText;
      }
    /// <summary>
    /// After a request, this method returns the Content-Type header that was returned
    /// by server.
    /// </summary>
    public string M()
    {
            // DoRequest and DoTestRequest store header names in lower case, so the lookup uses
            // "content-type"; a missing entry or a non-string value gives null.
            object contentType = responseHeaders.s("content-type");
            if (contentType is string)
                return (string)contentType;
            return null;
    }
    /// <summary>
    /// After a request, this method returns a status line of the type "HTTP/1.1 200 OK".
    /// </summary>
    public string s()
    {
        // Built from fields that jG.i, jG.aJ and jG.aC fill in; before any status has arrived it
        // reads "HTTP/1.1 0 " from the field defaults.
        return "HTTP/"+httpVersion+" "+statusCode+" "+statusText;
    }
    public bool q()
        {
            // jG.aP relies on this result: when H() returns 1, a redirect is accepted and the
            // headers and cookies collected so far are cleared.
            return http.H()==1;
        }
    /// <summary>
    /// Sets the data to send in the request body. A value beginning with file:// is read from that file.
    /// </summary>
    public void H(string data)
    {
            postData=data;
        if (!Uni.MB(data) && data.StartsWith("file://"))
            postData=Uni.MM(UlQ.y(data,7));
    }
    /// <summary>
    /// If this method is given the value false, the http request will return response codes for codes 3xx,4xx, and 5xx instead of raising errors.
    /// If this method is given the value true, default behavior is restored and errors will be raised.
    /// You must use this method if you need a response from resources that respond with these response codes, e.g. 404 not found.
    /// </summary>
        public void p(bool raiseErrors)
    {
        // true sends 1 to http.E, the value SetDefaults also sends; false sends 0.
        if (raiseErrors)
            http.E(1);
        else
            http.E(0);
    }
    /// <summary>
    /// Sets the listener that receives the http events.
    /// </summary>
    public void M(FU listener)
    {
        // jG forwards every event to this listener before its own handling, and the test path
        // sends it the scripted response in chunks.
        tracer=listener;
    }
    /// <summary>
    /// Sets the authorization header to use in http requests.
    /// </summary>
    public void v(string authorization)
    {
        // A non-empty value is wrapped in double quotes inside the setting string; an empty value
        // sends the setting with nothing after the equals sign.
        if (!Uni.MB(authorization))
            http.Mr("Authorization=\""+authorization+"\"");
        else
         http.Mr("Authorization=");
    }
        /// <summary>
        /// Passes the content type to the http object; the default-mode POST branch of DoRequest
        /// then reads the current content type back through http.W.
        /// </summary>
        public void N(string contentType)
    {
        http.f(contentType);
    }
    /// <summary>
    /// Returns whether the connection is persistent or not.
    /// </summary>
    public bool r()
    {
        // True from construction with a pool name until ReleaseConnection runs, either by p() or
        // by jG.ae.
        return persistent;
    }

    /// <summary>
    /// Returns the charset from the content type.
    /// </summary>
    public static string f(string contentType)
    {
        // Starts from an empty result and scans the ';' pieces of the value from UlQ.j; the first
        // trimmed piece whose lower-cased text starts with "charset" and whose '=' split gives
        // exactly two parts supplies the trimmed value after '='. For "text/html; charset=UTF-8"
        // the piece "charset=UTF-8" yields "UTF-8".
        string charset="";
        if (contentType!=null && contentType!="")
        {
            foreach (string part in UlQ.j(contentType,";"))
            {
                string value=part.Trim();
                if (value.ToLower().StartsWith("charset"))
                {
                    string[] pair=UlQ.j(value,"=");
                    if (pair.Length==2)
                    {
                        charset=pair[1].Trim();
                        break;
                    }
                }
            }
        }
        // An empty string, not null, means no charset was found, which DoRequest treats as "decode
        // with the configured encoding".
        return charset;
    }

    /// <summary>
    /// Removes any http connections whose consumer id matches the supplied consumer id,
    /// as well as any connections that have stayed unused for too long.
    /// </summary>
    public static void c(string consumerId)
    {
        // Keys are gathered under the lock and removed only after the scan, so the pool is not
        // changed while its keys are being enumerated; RemoveConnection takes the lock again for
        // each removal.
        UBQ<string> expired=new UBQ<string>();
        lock(connectionPool)
        {
            UBl keys=connectionPool.k();
            while (keys.oT())
            {
                string key=(string)keys.oB();
                jq connection=connectionPool.I(key);
                // An entry goes when its key begins with the given consumer id followed by ':'
                // (the form the constructor builds), or when jq.t reports it idle for more than
                // its timeout, whoever owns it.
                if (key.StartsWith(consumerId + ":") || connection.t())
                 expired.Add(key);
            }
        }
        foreach (string key in expired)
            RemoveConnection(key);
    }
        public static void k()
    {
        // Points the shared test index back at the first block of the test file; DoTestRequest
        // calls it after it serves a block that has no NextData.
        testDataIndex=0;
    }

        private void ReadUrl(UQQ config)
        {
            url = config.GetAttr("url");
            if (url != null && !url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://"))
                throw Ukr.E("HttpException", "The url must begin with http:// or https://", new object[0]);

        }

    private void ReadAuth(UQQ config)
        {
            // The Kerberos realm and KDC values are read here but are not passed on by this
            // method.
            string user=config.GetAttr("user");
            string password=config.GetAttr("password");
            string authScheme=config.GetAttr("authscheme");
            string kerberosSpn=config.GetAttr("kerberosspn");
            string kerberosRealm=config.GetAttr("kerberosrealm");
            string kerberosKdc=config.GetAttr("kerberoskdc");
            string kerberosToken=config.GetAttr("kerberostoken");

            // Scheme names map to values for http.q: basic 0, digest 1, none 3, ntlm 4, negotiate
            // 5; any other name leaves the current scheme unchanged, and the logging in DoRequest
            // reads the scheme back, treating 4 as NTLM.
            if (!Uni.MB(authScheme))
            {
                if (UlQ.N(authScheme, "basic"))
                http.q(0);
                      else if (UlQ.N(authScheme, "digest"))
                          http.q(1);
                else if (UlQ.N(authScheme, "none"))
                    http.q(3);
                else if (UlQ.N(authScheme, "ntlm"))
                    http.q(4);
                else if (UlQ.N(authScheme, "negotiate"))
                    http.q(5);
            }
            if (!Uni.MB(kerberosSpn))
                http.Mr("KerberosSPN=\""+kerberosSpn+"\"");
           if (!Uni.MB(kerberosToken))
                http.Mr("KerberosToken=\""+kerberosToken+"\"");
            // User and password are sent only when non-empty, so on a shared object an empty value
            // leaves the previous credential in place.
            if (!Uni.MB(user))
                http.MU(user);
            if (!Uni.MB(password))
                http.VA(password);
    }

    private void ReadInternalConfig(UQQ config)
        {
            // Each internalconfig entry is sent as given, in index order, before the named
            // settings that follow, so a named setting below that sets the same key is applied
            // later.
            if (config.GetAttrCount("internalconfig")>0)
            {
                int count=config.GetAttrCount("internalconfig");
                for (int index=0;index<count;index++)
                {
                     http.Mr((config.GetAttr("internalconfig",index)));
                }
            }
            string recordToFile=config.GetAttr("recordtofile");
            if (!Uni.MB(recordToFile))
             http.Mr("RecordToFile=\""+recordToFile+"\"");

            // These two flags only add settings; a false or missing value sends nothing, and the
            // platform client option also turns on KeepAlive.
            if (Uni.l(config.GetAttr("UseManagedSecurityAPI"),false))
                http.Mr("UseManagedSecurityAPI=true");
            if (Uni.l(config.GetAttr("UsePlatformHTTP"),false))
            {
                http.Mr("UsePlatformHTTPClient=true");
                http.Mr("KeepAlive=True");
            }
            if (!Uni.MB(config.GetAttr("SSLEnabledProtocols")))
                http.Mr("SSLEnabledProtocols="+config.GetAttr("SSLEnabledProtocols"));
    }

    private void ReadHeaders(UQQ config)
        {
            // Names and values are paired by index, so the counts must match; on a mismatch UnQ is
            // thrown before any header from this node is added.
            if (config.GetAttrCount("header:name")>0)
            {
                int nameCount=config.GetAttrCount("header:name");
                int valueCount=config.GetAttrCount("header:value");
                if (nameCount!=valueCount)
                    throw new UnQ("Mismatch between header:name and header:value parameters");
                for (int index=0; index<nameCount;index++)
                {
                    string name=config.GetAttr("header:name",index);
                    string value=config.GetAttr("header:value",index);
                    headers.d(name,value);
                }
            }
    }

        /// <summary>
        /// An explicit proxy is used only when proxy_server is set and proxy_auto is not "true";
        /// with proxy_auto "true" only the automatic-proxy settings at the end apply and
        /// proxy_server is ignored.
        /// </summary>
        private void ReadProxy(UQQ config)
        {
            string server = null;
            string auto = "false";
            int port = -1;
            string user = null;
            string password = null;
            string authScheme = null;
            string authToken = null;
            string sslType = "auto";

            server = config.GetAttr("proxy_server");
            auto = config.GetAttr("proxy_auto");

            // A missing proxy_auto counts as "false", and the value is lower-cased so "TRUE" also
            // selects automatic detection.
            if (Uni.MB(auto))
                auto = "false";
            else
                auto = auto.ToLower();

            if (!Uni.MB(server) && !auto.Equals("true"))
            {
                port = Uni.u(config.GetAttr("proxy_port"), 0);
                user = config.GetAttr("proxy_user");
                password = config.GetAttr("proxy_password");
                authToken = config.GetAttr("proxy_authtoken");
                authScheme = config.GetAttr("proxy_authscheme");
                // proxy_ssltype replaces the "auto" default whenever the attribute is present,
                // even with an unrecognized value, in which case none of the http.VE calls below
                // runs.
                string ssltype = config.GetAttr("proxy_ssltype");
                if (ssltype != null)
                    sslType = ssltype;
            }

            if (!Uni.MB(server) && !auto.Equals("true"))
            {
                // Server and port go first, then the scheme mapping (basic 0, digest 1,
                // proprietary 2, none 3, ntlm 4, negotiate 5); an unknown scheme name sends
                // nothing.
                http.v(server, port);

                if (!Uni.MB(authScheme))
                {
                    if (UlQ.N(authScheme, "basic"))
                        http.Vy(0);
                      else if (UlQ.N(authScheme, "digest"))
                          http.Vy(1);
                    else if (UlQ.N(authScheme, "proprietary"))
                        http.Vy(2);
                    else if (UlQ.N(authScheme, "none"))
                        http.Vy(3);
                    else if (UlQ.N(authScheme, "ntlm"))
                        http.Vy(4);
                    else if (UlQ.N(authScheme, "negotiate"))
                        http.Vy(5);
                }
                if (!Uni.MB(user))
                    http.MG(user);
                if (!Uni.MB(password))
                    http.VO(password);
                if (!Uni.MB(authToken))
                    http.Mr("ProxyAuthorization="+authToken);
                // SSL type mapping for http.VE: auto 0, always 1, never 2, tunnel 3.
                if (UlQ.N(sslType,"auto"))
                    http.VE(0);
                else if (UlQ.N(sslType,"always"))
                    http.VE(1);
                else if (UlQ.N(sslType,"never"))
                    http.VE(2);
                else if (UlQ.N(sslType,"tunnel"))
                    http.VE(3);
            }

            // Automatic detection sends RaiseProxyReadErrors=false and then calls http.VI(true).
            if (auto.Equals("true"))
            {
                http.Mr("RaiseProxyReadErrors=false");
                http.VI(true);
            }
 }

        private void ReadFirewall(UQQ config)
        {
            // Everything here depends on firewall_server; without it none of the firewall calls
            // are made.
            string server = config.GetAttr("firewall_server");
            if (!Uni.MB(server))
            {
                int port = Uni.u(config.GetAttr("firewall_port"), 0);
                string user = config.GetAttr("firewall_user");
                string password = config.GetAttr("firewall_password");
                string type = Uni.s(config.GetAttr("firewall_type"), "");

                // http.v() is called before the server and port are set, and firewall_type
                // defaults to an empty string, which matches none of the names below.
                http.v();

                http.d(server);
                http.I(port);

                // The password is sent only together with a non-empty user, and may then be null.
                if (!Uni.MB(user))
                {
                    http.O(user);
                    http.y(password);
                }

                // Firewall type mapping for http.A: none 0, tunnel 1, socks4 2, socks5 3.
                if (UlQ.N(type,"none"))
                    http.A(0);
                else if (UlQ.N(type,"tunnel"))
                    http.A(1);
                else if (UlQ.N(type,"socks4"))
                    http.A(2);
                else if (UlQ.N(type,"socks5"))
                    http.A(3);
            }
        }


        private void ReadGeneral(UQQ config)
        {
            // A charset attribute replaces the "utf-8" default in encoding, which is used to
            // encode request bodies and decode responses that name no charset or one that fails.
            string charset = config.GetAttr("charset");
            if (!Uni.MB(charset))
                encoding=charset;
            // Log file, verbosity, request hiding and connection id are read only when verbosity
            // is present, so a logfile attribute alone turns on no logging.
            if (!Uni.MB(config.GetAttr("verbosity")))
            {
                logFile=config.GetAttr("logfile");
                verbosity=Uni.u(config.GetAttr("verbosity"),1);
                hideRequest=Uni.l(config.GetAttr("hiderequestfromlogfile"), false);
                connectionId = config.GetAttr("connectionid");

            }
            // Read on every Configure and Reconfigure; a non-empty value switches DoRequest to
            // DoTestRequest for every later call.
            testFile=config.GetAttr("__httptestfile");
            // Kept for the server-certificate check in jG.J, which hands it to Uky.u.
            sslCert=config.GetAttr("sslcert");
            if (!Uni.MB(config.GetAttr("localhost")))
             http.Vc(config.GetAttr("localhost"));
            if (!Uni.MB(config.GetAttr("SSLClientCert")))
            {
                // The type comes from Uni.fl and -1 causes UnQ to be thrown; a missing password
                // becomes "" and a missing subject becomes "*".
                int certType = Uni.fl(config.GetAttr("SSLClientCertType"));
                string cert =  config.GetAttr("SSLClientCert");
                string certPassword = Uni.MB(config.GetAttr("SSLClientCertPassword"))?"":config.GetAttr("SSLClientCertPassword");
                string certSubject = Uni.MB(config.GetAttr("SSLClientCertSubject"))?"*":config.GetAttr("SSLClientCertSubject");
                if (certType == -1)throw new UnQ("The OAuthJWTCertType value '" + config.GetAttr("SSLClientCertType") + "' is invalid.");
                http.M(certType, cert, certPassword, certSubject);
            }
        }

    /// <summary>
    /// Called only from Configure, so a pooled object picked up by a later client keeps these
    /// values, and any of them may be replaced by configuration applied afterwards.
    /// </summary>
    private void SetDefaults()
    {
            http.Mr("SynchronizeEvents=false");
            http.Mr("OutBufferSize=0x10100");
            http.Mr("InBufferSize=0x10100");
            http.Mr("SSLIncludeCertChain=True");
            http.Mr("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip");
            http.Mr("HTTPVersion=1.1");
            http.r(true);
            http.E(1);
            // Sets 60 through http.MM; Configure sends the timeout attribute to the same call soon
            // after, with 60 as the fallback.
            http.MM(60);
    }

    /// <summary>
    /// Defaults go first so every later step can override them; internal settings come after proxy
    /// and firewall, and general settings come last.
    /// </summary>
    private void Configure(UQQ config)
    {
            SetDefaults();

            
        ReadUrl(config);  

        ReadAuth(config);

        // Each "cookie:" attribute becomes a cookie named by the text after that seven-character
        // prefix, with the attribute's value.
        string[] cookieNames=config.ListAttrs("cookie:*");
        if (cookieNames!=null)
        {
            for (int index=0; index<cookieNames.Length;index++)
            {
                string cookieName=cookieNames[index];
                http.k(UlQ.y(cookieName,7),config.GetAttr(cookieName));
            }
        }

        ReadHeaders(config);

        http.MM(  Uni.u(config.GetAttr("timeout"),60));

        ReadProxy(config);
        ReadFirewall(config);
        ReadInternalConfig(config);

        ReadGeneral(config);
    }

        /// <summary>
        /// A client joining an existing pool entry applies only its url, headers and general
        /// settings; headers add to the ones this instance already holds.
        /// </summary>
        private void Reconfigure(UQQ config)
        {
            ReadUrl(config);

            ReadHeaders(config);

            ReadGeneral(config);
        }
    /// <summary>
    /// Shared driver for all request methods: it builds the request on the http object, sends it,
    /// fills responseBytes, responseHeaders and responseText, and logs both sides when a log file
    /// is set.
    /// </summary>
    private void DoRequest(string method)
    {
        // The test path returns before the response fields are reset below, so values from an
        // earlier request stay unless DoTestRequest replaces them.
        if (!Uni.MB(testFile))
        {
         DoTestRequest(method);    
            return;
        }
        responseText=null;
        // cookies and responseHeaders get new collections for each network request; jG.Y fills
        // cookies while the send call runs, and the header split below fills responseHeaders.
        cookies=new UBn();
        responseHeaders=new UBn();
        http.MJ(this.url);
        // In query-string mode a POST becomes a GET: method is changed to "get", so the GET branch
        // below runs with the form fields appended after '?', for example fields a=1 and b=2 give
        // url?a=1&b=2.
        if (UlQ.N(method, "post") && !Uni.MB(postDataMode) && UlQ.N(postDataMode, "querystring"))
        {
            method = "get";
            http.MJ(this.url + "?" + EncodeQuery(formData));
        }
        // All extra headers are joined into one block of "Name: value" lines separated by CRLF,
        // and the trailing CRLF is cut off; an empty value is written as two double-quote
        // characters.
        if (headers!=null && headers.d()>0)
        {
            Ull headerText=new Ull();
            UBl names=headers.r();
            while (names.oT())
            {
                string name=(string)names.oB();
                string value=(string)headers.s(name);
                headerText.SU(name);
                headerText.SU(": ");
                if (Uni.MB(value))
                    headerText.SU("\"\"");
                else
                    headerText.SU(value);
                headerText.SU("\r\n");
            }
            http.Vf(headerText.ToString().Substring(0,headerText.j()-2));
        }
            // postBytes takes priority; otherwise postData is encoded with the configured
            // encoding.
            byte[] body = postBytes;
            if (body == null)
                body= Uni.xW(postData, encoding);
        if (UlQ.N(method, "patch"))
        {
                http.VM("PATCH");
                   http.Vd(body);
        }
        else if (UlQ.N(method, "put"))
        {
            http.VM("PUT");
               http.Vd(body);

        }
        else if (UlQ.N(method, "post"))
        {
                // postDataMode picks the body form: "multipartformdata" builds a multipart body,
                // and any other value (including the default "URL") sends the plain body.
                string mode =postDataMode;
                if (UlQ.N(mode,"querystring"))
                {
                    http.MJ(this.url + "?" + EncodeQuery(formData));
                    http.VM("GET");
                }
                else if (UlQ.N(mode,"multipartformdata"))
                {
                    // The boundary is created once and reused by later requests of this instance.
                    if (Uni.MB(boundary))
                        CreateBoundary();
                       
                    http.VM("POST");
                    http.f("multipart/form-data; boundary=\"" + boundary+"\"");
                    // The multipart body is "--boundary", then the encoded fields, then "--";
                    // every field from EncodeMultipart ends with another "--boundary", so the
                    // final two bytes (45 is '-' in ASCII) turn the last one into the closing
                    // delimiter.
                    byte[] content=new byte[0];
                    int length=boundaryBytes.Length;
                    content=Resize(content,length);
                    Copy(boundaryBytes,content,0);
                       
                       if (formData != null && formData.d()>0)
                       {
                               byte[] fields=Uni.xW(EncodeMultipart(formData),encoding);
                               length=content.Length;
                               content=Resize(content,content.Length+fields.Length);
                               Copy(fields,content,length);
                       }
                       length=content.Length;
                       content=Resize(content,length+2);
                       Copy(new byte[2]{45,45},content,length);

                    http.Vd(content);
                }
                else
                {
                    http.VM("POST");
                        // An empty body falls back to the form fields encoded as a query string,
                        // and the form content type is set if none was set earlier, or over the
                        // multipart type left by an earlier upload or multipart post.
                        if (body == null || body.Length == 0)body = Uni.xW(EncodeQuery(formData), encoding);
                           string contentType = http.W();
                        if (Uni.MB(contentType)
                            || contentType.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService."))
                            http.f("application/x-www-form-urlencoded");
                        http.Vd(body);
                }
        }
        else if (UlQ.N(method, "get"))
        {
            // GET also sends getOption and passes the body computed above.
            http.Vq(getOption);
            http.VM("GET");
               http.Vd(body);
        }
        else if (UlQ.N(method, "delete"))
        {
            // DELETE sets only the verb; no body is passed.
            http.VM("DELETE");
        }
        else if (UlQ.N(method, "upload"))    //Client Sent Upload
        {
                // Builds the same multipart layout as a multipart POST, with uploadContent
                // inserted after the form fields and before the closing "--".
                if (Uni.MB(boundary))
                    CreateBoundary();
                http.VM("POST");
                http.f("multipart/form-data; boundary=\"" + boundary+"\"");
                byte[] content=new byte[0];
                int length=boundaryBytes.Length;
                content=Resize(content,length);
                Copy(boundaryBytes,content,0);
                   if (formData != null && formData.d()>0)
                   {
                           byte[] fields=Uni.xW(EncodeMultipart(formData),encoding);
                           length=content.Length;
                           content=Resize(content,content.Length+fields.Length);
                           Copy(fields,content,length);
                   }
                    if (uploadContent != null && uploadContent.Length > 0)
                    {
                        length = content.Length;
                        content = Resize(content, content.Length + uploadContent.Length);
                        Copy(uploadContent, content, length);
                    }
                        length=content.Length;
                        content=Resize(content,length+2);
                        Copy(new byte[2]{45,45},content,length);
                http.Vd(content);
        }
        try
        {
            // Every verb that is not GET, HEAD or PUT (POST, PATCH, DELETE and upload) goes
            // through http.Mh; the verb itself was already chosen through http.VM above.
            http.MX(0);

            if (!Uni.MB(logFile))
                Udy.M(logFile).t(2,"[Request] {0} {1}",method.ToUpper(),http.y());
            
            if (UlQ.N(method, "get"))
            {
                http.MK(http.y());
            }
            else if (UlQ.N(method, "head"))
            {
                http.MT(http.y());
            }
            else if (UlQ.N(method, "put"))
            {
                http.Mq(http.y());
            }
            else
            {
                http.Mh(http.y());
            }


            // Header lines without ": " are skipped; names are lower-cased so M() can find
            // "content-type", and Set-Cookie lines are left out because jG.Y collects cookies
            // separately.
            this.responseBytes = http.r();
            string[] lines=Uni.xM(http.d(),"\r\n");
            for (int index=0; index<lines.Length;index++)
            {
                string line=lines[index];
                if (line.IndexOf(": ")>-1)
                {
                   string value=UlQ.y(line,line.IndexOf(": ")+2);
                    line=UlQ.I(line,0,line.IndexOf(": "));
                    if (!UlQ.N(line,"Set-Cookie"))
                        responseHeaders.d(line.ToLower(),value);
                }
            }
            // A charset named in Content-Type is tried first; if decoding with it throws, the
            // configured encoding is used instead, and without a charset the configured encoding
            // is used directly.
            string charset=f(M());
            if (!Uni.MB(charset))
            {
                try
                {
                    this.responseText=Uni.xQ(this.responseBytes,charset);
                }
                catch (Exception)
                {
                    responseText=Uni.xQ(this.responseBytes,encoding);
                }
            }
            else
            {
                responseText=Uni.xQ(this.responseBytes,encoding);
            }

        }
        catch (Exception ex)
        {
            // The received bytes are decoded before the exception is wrapped in UnQ, so a caller
            // catching the error can still read the body through v().
            responseText=Uni.xQ(http.r(),encoding);
            throw new UnQ(ex);
        }
        finally
        {
            // Logging runs in finally, so both successful and failed requests are recorded; the
            // password is passed through Uni.N before being written, and sent headers go through
            // RedactAuthorization.
            if (!Uni.MB(logFile))
            {
                Udy.M(logFile).t(2,"[Response] {0}",http.s());

                Ull log=new Ull();
                if (!Uni.MB(connectionId))
                    log.SU("[Connection: ").SU(connectionId).SU("]\t");            	
                log.SU("[Request]\r\n[HTTP Headers]\r\n");
                log.SU("HTTP Auth Scheme: ").SU(http.t());
                log.SU("\r\nUser: ").SU(http.x());
                log.SU("\r\nPassword: ").SU(Uni.N(http.j(),".","*")).SU("\r\n");

                // Scheme value 4 is the one ReadAuth uses for ntlm; with no user and password the
                // log records that cached credentials were used, plus a further note when the
                // status is 401.
                if (http.t() == 4 && Uni.MB(http.x()) && Uni.MB(http.j()))
                {
                    log.SU("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
                    if (this.statusCode == 401)
                        log.SU("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
                }
                log.SU(RedactAuthorization(http.Mr("SentHeaders")));
                // Request bodies are logged only at verbosity 1 or higher, and hideRequest
                // replaces the body with a notice.
                if (verbosity>=1)
                {
                    byte[] data=http.q();
                    if (data!=null)
                    {
                        if (hideRequest)
                            log.SU("Request may contain sensitive data and has been redacted.");
                        else
                            log.SU(Uni.lB(data));
                    }
                }
                log.SU("\r\n");
                Udy.M(logFile).g(3,log.ToString());

                // The same builder is cleared with E(0) and refilled with the response status
                // line, header text and, at verbosity 1 or higher, the response body.
                log.E(0);
                if (!Uni.MB(connectionId))
                    log.SU("[Connection: " + connectionId + "]\t");
                log.SU("[Response]\r\n[HTTP Headers]\r\n").SU(http.s()).SU("\r\n").SU(http.d());
                if (verbosity>=1)
                {
                    byte[] data=http.r();
                    if (data!=null)
                    {
                        log.SU(Uni.lB(data));
                    }
                }
                Udy.M(logFile).g(3,log.ToString());
            }
        }

    }

        /// <summary>
        /// Clock ticks make the boundary differ between calls; boundaryBytes holds "--" plus the
        /// boundary encoded with the encoding current at creation time.
        /// </summary>
        private void CreateBoundary()
        {
            boundary="####MelmeTro.IHttpService." + System.Convert.ToString(System.DateTime.Now.Ticks) + ".MelmeTro.IHttpService####";
            boundaryBytes=Uni.xW("--" + boundary, encoding);
        }

        /// <summary>
        /// The test file is read as lines made of '|'-separated parameters; the first line of a
        /// block names 1-based inclusive line ranges for the expected request, the response headers
        /// and the response body, and NextData gives the 1-based line of the next block's parameter
        /// line.
        /// </summary>
        private void DoTestRequest(string method)
        {

            String bodymock=Uni.MM(testFile);
            string newline ="\r\n";
            // CRLF is preferred over LF; a file with neither gives an empty separator, and the
            // block scan below is then skipped entirely.
            if (bodymock.IndexOf("\r\n") > -1){
                newline ="\r\n";
            } else if (bodymock.IndexOf("\n") > -1){
                newline ="\n";
            } else {
                newline ="";
            }
            string validaterequest="xml";
            //read input
            int requeststart=-1;
            int requestend=-1;
            int responseheadersstart=-1;
            int responseheadersend=-1;
            int responsestart=-1;
            int responseend=-1;
            bool caseinsensitive=true;
            bool ignoreorder=false;
            String expectedurl=null;
            String expectedmethod=null;

            string[] bodyarray= Uni.xM(bodymock, newline);
            if(newline.Length>0){

                int start=0;
                int count=0;

                int nextdata=-1;
                // Blocks are walked along their NextData links and counted. A block is served when
                // its count equals testDataIndex, which then moves up, or when it has no NextData.
                // With three chained blocks, calls one and two take blocks 1 and 2, call three
                // reaches block 3, which has no NextData, so the index resets, and call four
                // starts at block 1 again.
                while(true){
                    if(start>=bodyarray.Length){
                        // A NextData value pointing beyond the last line ends the walk with UnQ.
                        throw new UnQ("The working line: "+ start +" is greater than file lines.");
                    }

                    //get parameters
                    string[] parameters=Uni.xM(bodyarray[start],"|");
                    for(int i=0; i<parameters.Length; i++){
                        parameters[i]=parameters[i].Trim();

                        //set offsets
                        if(parameters[i].ToLower().StartsWith("requestlines=")){
                            parameters[i]=parameters[i].Substring(13);
                            if(parameters[i].IndexOf(",")>0 && parameters[i].IndexOf(",")<parameters[i].Length){
                                requeststart=Uni.MS(parameters[i].Substring(0,parameters[i].IndexOf(",")));
                                requestend=Uni.MS(parameters[i].Substring(parameters[i].IndexOf(",")+1));
                            }

                        }else if(parameters[i].ToLower().StartsWith("responselines=")){
                            parameters[i]=parameters[i].Substring(14);
                            if(parameters[i].IndexOf(",")>0 && parameters[i].IndexOf(",")<parameters[i].Length){
                                responsestart=Uni.MS(parameters[i].Substring(0,parameters[i].IndexOf(",")));
                                responseend=Uni.MS(parameters[i].Substring(parameters[i].IndexOf(",")+1));
                            }

                        }else if(parameters[i].ToLower().StartsWith("responseheaders=")){
                            parameters[i]=parameters[i].Substring(16);
                            if(parameters[i].IndexOf(",")>0 && parameters[i].IndexOf(",")<parameters[i].Length){
                                responseheadersstart=Uni.MS(parameters[i].Substring(0,parameters[i].IndexOf(",")));
                                responseheadersend=Uni.MS(parameters[i].Substring(parameters[i].IndexOf(",")+1));
                            }

                        }else if(parameters[i].ToLower().StartsWith("validaterequest=")){
                            validaterequest=parameters[i].Substring(16);

                        }else if(parameters[i].ToLower().Equals("caseinsensitive")){
                            caseinsensitive=false;

                        }else if(parameters[i].ToLower().Equals("ignoreorder")){
                            ignoreorder=true;

                        }else if(parameters[i].ToLower().StartsWith("nextdata=")){
                            nextdata=Uni.MS(parameters[i].Substring(9));

                        }else if(parameters[i].ToLower().StartsWith("validateurl=")){
                            expectedurl=parameters[i].Substring(12);
                        }else if(parameters[i].ToLower().StartsWith("validatehttpmethod=")){
                            expectedmethod=parameters[i].Substring(19);
                        }

                    }//end for

                    //set the next counter
                    if(nextdata==-1){
                        break;
                    }
                    if(count==testDataIndex){
                        testDataIndex++;
                        break;// matches return the first one that hasn't been used
                    }
                    count++;
                    start=nextdata-1;
                    nextdata=-1;
                    // Only NextData, the expected url and the expected method are cleared between
                    // blocks, so a block that omits a range keeps the range read from an earlier
                    // block in the walk.
                    expectedurl=null;
                    expectedmethod=null;

                }//end
                if(nextdata==-1){
                    k();
                }//end restore count

            }//end  if(newline.Length>0)
            // The url must match exactly, including case; the method is compared through UlQ.N.
            if(expectedurl!=null && !expectedurl.Equals(this.url)){
                throw new UnQ("The submitted url does not match the expected url.\r\nSubmitted "+this.url+
                    ".\r\nExpected "+expectedurl);
            }
            if(expectedmethod!=null && !UlQ.N(expectedmethod, method)){
                throw new UnQ("The submitted method does not match the expected method. Submitted "+method+
                    ". Expected "+expectedmethod+".");
            }


            //try to gather the request validation element
            string requesttext="";
            string response="";

            bool postdataexpected=false;
            // A range is accepted only when its start is at least 1, its end is not below its
            // start and its end does not exceed the line count; for 3,5 the loop reads indices 2
            // to 4 and joins them with CRLF.
            if(requestend>-1 || requeststart>-1){
                postdataexpected=true;
                if(requestend>requeststart-1 && requeststart-1>-1 && requestend<=bodyarray.Length){
                    for(int i=requeststart-1; i<requestend; i++){
                        requesttext=requesttext+bodyarray[i]+"\r\n";
                    }
                }else{
                    throw new UnQ("There is a problem with the test. Please make sure the RequestLines are set properly.");
                }
            }
            // Each header line is split at ": " and stored under a lower-cased name; any exception
            // while splitting becomes UnQ, and responseHeaders is not cleared on this path, so
            // these entries add to what it already holds.
            if(responseheadersend>-1 || responseheadersstart>-1){
                if(responseheadersend>responseheadersstart-1 && responseheadersstart-1>-1 && responseheadersend<=bodyarray.Length){
                    for(int i=responseheadersstart-1; i<responseheadersend; i++){
                        String hv=bodyarray[i];
                        try{
                            string header=UlQ.I(hv, 0,hv.IndexOf(": "));
                            string val=UlQ.y(hv , hv.IndexOf(": ")+2);
                            responseHeaders.d(header.ToLower(), val);
                        }catch(Exception){
                            throw new UnQ("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
                        }
                    }//end for
                }else{
                    throw new UnQ("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
                }
            }
            if(responseend>-1 || responsestart>-1){
                if(responseend>responsestart-1 && responsestart-1>-1 && responseend<=bodyarray.Length){
                    for(int i=responsestart-1; i<responseend; i++){
                        response=response+bodyarray[i]+"\r\n";
                    }
                }else{
                    throw new UnQ("There is a problem with the test. Please make sure the ResponseLines are set properly.");
                }
            }



            //validate
            if(postdataexpected){
                if(Uni.MB(postData)){
                    throw new UnQ("Component failed to submit postdata when postdata was expected.");
                }

                // Here mock holds the submitted postData and data holds the expected lines from
                // the file, both positioned at the root path "/[1]" before the recursive
                // comparison.
                if(validaterequest.ToLower().Equals("xml")){
                    Fi mock=new Fi();
                    Fi data=new Fi();

                    mock.I("ResolveXPathOnSet=false");
                    data.I("ResolveXPathOnSet=false");

                    mock.s(postData);
                    data.s(requesttext);

                    mock.l("/[1]");
                    data.l("/[1]");

                    CompareXml(mock, data, caseinsensitive, ignoreorder);

                }else if(validaterequest.ToLower().Equals("json")){
                    FB mock=new FB();
                    FB data=new FB();

                    mock.l(postData);
                    data.l(requesttext);

                    mock.g("/");
                    data.g("/");

                    CompareJson(mock, data, caseinsensitive, ignoreorder);

                }else if(validaterequest.ToLower().Equals("text")){
                    // Text mode compares the trimmed expected and submitted text exactly.
                    if(!requesttext.Trim().Equals(postData.Trim())){
                        throw new UnQ("The submitted request text does not match the expected request text.");
                    }

                }else{
                    throw new UnQ("Unable to validate a request of type "+validaterequest+". Only XML, JSON, and TEXT are currently supported.");
                }
            }
            // The joined response lines become the response; no status code is set on this path,
            // so s() keeps the earlier values.
            responseText=response;
            responseBytes=Uni.lV(response);
            if(tracer!=null){
                int index=0;
                // The response is sent to the tracer in chunks of at most 1024 bytes: 2500 bytes
                // give 1024, 1024 and 452, exactly 1024 bytes give one chunk, and an empty
                // response gives none.
                for(int i=0; i<responseBytes.Length;){
                    index=i;
                    i+=i+1024<responseBytes.Length?1024:responseBytes.Length-i;
                    byte[] chunk=new byte[i-index];
                    for(int j=0; j<chunk.Length;j++)   {
                        chunk[j]=responseBytes[index+j];
                    }//end for
                    tracer.C(1,i-index,10,chunk);
                }//end for
            }//end if tracer not null
        }

        /// <summary>
        /// Recursive check of one element pair, where data is expected and mock is submitted: name,
        /// prefix, child count, attribute count, each attribute by index, then the value, where an
        /// expected "*" accepts any submitted value.
        /// </summary>
        private void CompareXml(Fi mock, Fi data, bool caseinsensitive, bool ignoreorder){

            if(!(caseinsensitive || data.l().ToLower().Equals(mock.l().ToLower()))
                    || (caseinsensitive && !data.l().Equals(mock.l()))){
                throw new UnQ("Element names do not match. Expected "+data.l()+" but found "+mock.l());
            }
            if(!(caseinsensitive || data.E().ToLower().Equals(mock.E().ToLower()))
                    || (caseinsensitive && !data.E().Equals(mock.E()))){
                throw new UnQ("Prefixes do not match. For element "+data.l()+" expected prefix "+data.E()+" but found "+mock.E());
            }
            if(data.f()!=mock.f()){
                throw new UnQ("Children count does not match for element "+data.l()+".");
            }
            if(data.y()!=mock.y()){
                throw new UnQ("Attribute count does not match for element "+data.l()+".");
            }
            for(int i=0; i<data.y(); i++){
                if(!(!caseinsensitive || data.M(i).Equals(mock.M(i)))
                        || (!caseinsensitive && !data.M(i).ToLower().Equals(mock.M(i).ToLower()))){
                    throw new UnQ("Attributes do not match for element "+data.l()+". Expected attribute named "+data.M(i)+" but instead found "+mock.M(i)+".");
                }
                if(!(!caseinsensitive || data.j(i).Equals(mock.j(i)))
                        || (!caseinsensitive && !data.j(i).ToLower().Equals(mock.j(i).ToLower()))){
                    throw new UnQ("Attribute prefixes do not match for element "+data.l()+" attribute "+data.M(i)+". Expected prefix "+data.j(i)+" but instead found "+mock.j(i)+".");
                }
                if(!data.y(i).Equals(mock.y(i))){
                    throw new UnQ("Attribute values do not match for element "+data.l()+" attribute "+data.M(i)+". Expected value "+data.y(i)+" but instead found "+mock.y(i)+".");
                }
            }//end for
            if(data.yH()!="*" && !data.yH().Equals(mock.yH())){
                throw new UnQ("Element values do not match. Expected element "+data.l()+" to have value "+data.yH()+", but instead found "+mock.yH()+".");
            }
            // Both objects carry a current path, so each child is visited by appending a 1-based
            // "/[n]" to the saved parent path and restoring both paths after the recursive call;
            // skipping the restore would make the next child path build on the child.
            for(int j=0; j<data.f(); j++){
                string datapath=data.W();
                string mockpath=mock.W();
                data.l(datapath+"/["+(j+1)+"]");
                mock.l(mockpath+"/["+(j+1)+"]");

                // With ignoreorder set and Uiz.M returning false for the two names, the submitted
                // side is searched among all its children until Uiz.M returns true for one of
                // them; otherwise it is left at the parent path.
                if(ignoreorder && !Uiz.M(mock.l(),data.l())){
                    mock.l(mockpath);
                    for(int i=0; i<mock.f();i++){
                        mock.l(mockpath+"/["+(i+1)+"]");
                        if(Uiz.M(mock.l(),data.l())){
                            break;//found a match!
                        }else{
                            mock.l(mockpath);
                        }//end isMatch
                    }//end for
                }//end if orderisnottransparent
                //now mock should point to a match
                CompareXml(mock, data, caseinsensitive, ignoreorder);
                data.l(datapath);
                mock.l(mockpath);
            }//end for
        }

        /// <summary>
        /// Same walk as CompareXml for the FB objects: name, child count and value must match
        /// exactly, then children are compared one by one, and with ignoreorder set the submitted
        /// side searches its children for a match.
        /// </summary>
        private void CompareJson(FB mock, FB data, bool caseinsensitive, bool ignoreorder){

            if(!(caseinsensitive || data.M().ToLower().Equals(mock.M().ToLower()))
                    || (caseinsensitive && !data.M().Equals(mock.M()))){
                throw new UnQ("Element names do not match. Expected "+data.M()+" but found "+mock.M());
            }

            if(data.g()!=mock.g()){
                throw new UnQ("Children count does not match for element "+data.M()+".");
            }

            if(!data.l().Equals(mock.l())){
                throw new UnQ("Element values do not match. Expected element "+data.M()+" to have value "+data.l()+", but instead found "+mock.l()+".");
            }

            for(int j=0; j<data.g(); j++){
                string datapath=data.y();
                string mockpath=mock.y();
                data.g(datapath+"/["+(j+1)+"]");
                mock.g(mockpath+"/["+(j+1)+"]");

                if(ignoreorder && !Uiz.M(mock.M(),data.M())){
                    mock.g(mockpath);
                    for(int i=0; i<mock.g();i++){
                        mock.g(mockpath+"/["+(i+1)+"]");
                        if(Uiz.M(mock.M(),data.M())){
                            break;//found a match!
                        }else{
                            mock.g(mockpath);
                        }//end isMatch
                    }//end for
                }//end if orderisnottransparent
                //now mock should point to a match
                CompareJson(mock, data, caseinsensitive, ignoreorder);
                data.g(datapath);
                mock.g(mockpath);
            }//end for

        }


    /// <summary>
    /// Each field becomes CRLF, a Content-Disposition line with a blank line after it, the value
    /// passed through Uni.MG, CRLF and the boundary; field a=1 with boundary B gives
    /// "\r\nContent-Disposition: form-data; name=\"a\"\r\n\r\n1\r\n--B".
    /// </summary>
    private string EncodeMultipart(UBn fields)
        {
            Ull content=new Ull();
            UBl names=fields.r();
            while (names.oT())
        {
                string name=(string)names.oB();
                string disposition="Content-Disposition: form-data; name=\"" + name+"\"\r\n\r\n";
                // The boundary is created here if needed, so the field parts and the opening
                // boundary in DoRequest use the same value.
                if (Uni.MB(boundary))
                    CreateBoundary();
                content.SU("\r\n");
                content.SU(disposition);
                content.SU(Uni.MG((string)fields.s(name)));
                content.SU("\r\n");
                content.SU(Uni.xQ(boundaryBytes, encoding));
            }
            string result=content.ToString();
            return result;
    }


    /// <summary>
    /// A null key or a key not in the pool does nothing; otherwise the entry is removed under the
    /// lock and the shared object is closed with c(false) outside it, with any exception from
    /// closing ignored, which ends the connection for every client sharing that key.
    /// </summary>
    private static void RemoveConnection(string key)
        {
        if (key!=null && connectionPool.ContainsKey(key))
        {
                jq connection=null;
            lock(connectionPool)
            {
                connection=connectionPool.I(key);
                connectionPool.k(key);
            }
            if (connection!=null && connection.u!=null)
            {
                try
                {
                    connection.u.c(false);
                }
                    catch(Exception)
                    {}
            }
        }
    }



    /// <summary>
    /// After this, poolKey is null, so a second call (from p(), W() or jG.ae) finds no entry to
    /// remove; the http field still refers to the object that was closed.
    /// </summary>
    private void ReleaseConnection()
    {
         RemoveConnection(poolKey);
         poolKey=null;
         persistent=false;
         pooledConnection=null;
    }

    /// <summary>
    /// Multiline makes ^ match at each line start, so every Authorization or Proxy-Authorization
    /// line keeps its name and spacing and loses its value, in any letter case: "Authorization:
    /// Basic xyz" becomes "Authorization: [redacted]". Null input gives null.
    /// </summary>
    private static string RedactAuthorization(string sentHeaders)
    {
        if (sentHeaders == null)
            return null;
        return Regex.Replace(sentHeaders, @"^((?:Proxy-)?Authorization:[ \t]*)[^\r\n]+", "$1[redacted]", RegexOptions.IgnoreCase | RegexOptions.Multiline);
    }
        

    /// <summary>
    /// Pairs are joined with '&amp;', added only once the builder is non-empty; names are written
    /// as they are and values pass through Uni.MG, so fields a=1 and b=2 give "a=1&amp;b=2", and no
    /// fields give an empty string.
    /// </summary>
    private static string EncodeQuery(UBn fields)
        {
            Ull query=new Ull();
            UBl names=fields.r();
            while (names.oT())
            {
                string name=(string)names.oB();
                if (query.j()>0)
                    query.SU("&");
                query.SU(name);
                query.SU("=");
                query.SU(Uni.MG((string)fields.s(name)));
            }
            string result=query.ToString();
            return result;
    }


    /// <summary>
    /// Returns a new array of the requested length holding the first min(length, source length)
    /// bytes; growing 3 bytes to 5 leaves the last 2 bytes zero, and shrinking drops the tail.
    /// </summary>
    private static byte[] Resize(byte[] source, int length)
    {
        byte[] result=new byte[length];
        int count=length<source.Length?length:source.Length;
        for (int index=0;index<count;index++)
        {
            result[index]=source[index];
        }
        return result;
    }


    /// <summary>
    /// Copies only as many bytes as fit after offset; a 5-byte source written at offset 8 of a
    /// 10-byte target copies 2 bytes and drops the rest, so callers resize the target first.
    /// </summary>
    private static void Copy(byte[] source, byte[] target, int offset)
    {
        int count=target.Length-offset;
        count=count<source.Length?count:source.Length;
        for (int index=0;index<count;index++)
        {
            target[offset+index]=source[index];
        }
    }
        /// <summary>
        /// Static pool shared by all instances, keyed by "consumerId:key"; every read and write in
        /// this class that changes or fetches an entry locks on this object.
        /// </summary>
        private static UBS<string,jq> connectionPool=new UBS<string,jq>();
        /// <summary>
        /// Set to null by W(); when pooled, the same object is shared with every other client using
        /// the same key.
        /// </summary>
        private Fx http=null;
        private jG events=null;
        /// <summary>
        /// Optional listener; when null, jG handles events without forwarding them.
        /// </summary>
        private FU tracer=null;
        /// <summary>
        /// The pool name this client registered or joined; null for unpooled clients and after
        /// ReleaseConnection.
        /// </summary>
        private string poolKey=null;
        /// <summary>
        /// Used by jG.Touch to refresh the pool entry's idle clock.
        /// </summary>
        private jq pooledConnection=null;
        /// <summary>
        /// Name of the text encoding used for request bodies, multipart boundaries and response
        /// decoding when no usable charset is returned.
        /// </summary>
        private string encoding="utf-8";
       private string postData=null;
       /// <summary>
       /// When non-null this takes priority over postData as the request body.
       /// </summary>
       private byte[] postBytes=null;
    /// <summary>
    /// "querystring" turns a POST into a GET with the form fields in the url, "multipartformdata"
    /// builds a multipart body, and any other value sends the plain body.
    /// </summary>
    private string postDataMode="URL";
        private string responseText=null;
    private byte[] responseBytes=null;     
    /// <summary>
    /// Appended only by the upload branch of DoRequest, between the form fields and the closing
    /// "--".
    /// </summary>
    private byte[] uploadContent=new byte[0];
        private byte[] extraContent=new byte[0];
       private string boundary=null;
       private byte[] boundaryBytes=null;
      /// <summary>
      /// Extra request headers; they persist across requests from this instance.
      /// </summary>
      private UBn headers=new UBn();
      /// <summary>
      /// Form fields used for query strings, multipart parts and the fallback POST body.
      /// </summary>
      private UBn formData=new UBn();
    private string getOption="";
      private string logFile=null;
    /// <summary>
    /// At 1 or higher, request and response bodies are included in the log.
    /// </summary>
    private int verbosity=1;
    private bool hideRequest=false;
    private string connectionId=null;
      private string testFile=null;
    private string sslCert=null;
    private bool persistent=false;
        private string statusText="";
        private string httpVersion="1.1";
       private int statusCode=0;
    /// <summary>
    /// Cookie values by name: one cookie is kept as a string, and repeated names are kept as a UBW
    /// list (see jG.Y).
    /// </summary>
    private UBn cookies=new UBn();
        /// <summary>
        /// Response headers with lower-cased names, filled by DoRequest or by the ResponseHeaders
        /// range of a test file.
        /// </summary>
        private UBn responseHeaders=new UBn();
    /// <summary>
    /// Set by jG.J from the last certificate event.
    /// </summary>
    private byte[] serverCert=null;
    private string serverCertIssuer="";
    private string serverCertSubject="";

        /// <summary>
        /// Receives the http object's events for its owner: each callback forwards to the owner's
        /// tracer first, then records status, cookies or certificate data on the owner, and most
        /// refresh the pool entry through Touch.
        /// </summary>
        internal sealed class jG:FU
        {
            private UkS owner;
            public jG(UkS client)
            {
                owner=client;
            }
            public void aJ(int code,string description)
            {
                if (owner.tracer!=null)
                    owner.tracer.aJ(code,description);
                // Records the code and description as the owner's status, the values s() reports.
                owner.statusCode=code;
                owner.statusText=description;
                Touch();
            }
            public void w(string name,int value,string text)
            {
                if (owner.tracer!=null)
                    owner.tracer.w(name,value,text);
                Touch();
            }
            public void ae(int code,string description)
            {
                if (owner.tracer!=null)
                    owner.tracer.ae(code,description);
                // This event removes and closes the owner's pool entry instead of refreshing it.
                owner.ReleaseConnection();
            }
            public void RT(int value)
            {
                if (owner.tracer!=null)
                    owner.tracer.RT(value);
                Touch();
            }
            public void aC(int code,string description)
            {
                if (owner.tracer!=null)
                    owner.tracer.aC(code,description);
                // The status is overwritten here only when Uni.u() returns false.
                if (!Uni.u())
                {
                    owner.statusCode=code;
                    owner.statusText=description;
                }
                Touch();
            }
            public void am(string name,string value)
            {
                if (owner.tracer!=null)
                    owner.tracer.am(name,value);
                Touch();
            }
            public void aP(string location,bool[] accept)
            {
                if (owner.tracer!=null)
                    owner.tracer.aP(location,accept);
                // Redirects are accepted only when the owner's q() returns true; then the headers
                // and cookies collected so far are cleared, so those of the later response remain.
                if (owner.q())
                {
                    accept[0]=true;
                    owner.responseHeaders.Clear();
                    owner.cookies.Clear();          
                }
                Touch();
            }
            public void Y(string name,string value,string expires,string domain,string path,bool secure)
            {
                if (owner.tracer!=null)
                    owner.tracer.Y(name,value,expires,domain,path,secure);

                // Attributes are appended in a fixed order, so value "x" with path "/" and secure
                // gives "x; path=/; secure"; empty attributes are left out.
                string cookie=value;
                if (!Uni.MB(expires))
                    cookie=cookie + "; expires=" + expires;
                if (!Uni.MB(domain))
                    cookie=cookie + "; domain=" + domain; 
                if (!Uni.MB(path))
                    cookie=cookie + "; path=" + path;
                if (secure)
                    cookie = cookie + "; secure";

                // The first cookie with a name is stored as a string; the second turns it into a
                // UBW holding both (the old entry is removed before the list is added), and later
                // ones are appended to that list.
                if (owner.cookies.ContainsKey(name))
                {
                    if (owner.cookies.s(name) is UBW)
                    {
                        ((UBW)owner.cookies.s(name)).Add(cookie);
                    }
                    else 
                    {
                        UBW values=new UBW();
                        values.Add((string)owner.cookies.s(name));
                        values.Add(cookie);
                        owner.cookies.x(name);
                        owner.cookies.d(name, values);
                    }
                }else
                    owner.cookies.d(name,cookie);

                Touch();
            }
            public void i(string version, int code, string description)
            {
                if (owner.tracer!=null)
                    owner.tracer.i(version,code,description);
                // Supplies the version, code and description that s() joins into the status line.
                owner.httpVersion=version;
                owner.statusCode=code;
                owner.statusText=description;
                Touch();
            }
            public void RD(int value)
            {
                if (owner.tracer!=null)
                    owner.tracer.RD(value);
                Touch();
            }
            public void C(int direction,long bytes,int percent,byte[] text)
            {
                if (owner.tracer!=null)
                    owner.tracer.C(direction,bytes,percent,text);
                Touch();
            }
            public void RL(string message)
            {
                if (owner.tracer!=null)
                    owner.tracer.RL(message);
                Touch();

            }
            public void J(byte[] certEncoded,string certSubject,string certIssuer,string status,bool[] accept)
            {
                try
                {
                    // Uky.u gets the configured sslCert, the log file, the certificate bytes and
                    // the current decision, and its result becomes the decision; any exception
                    // rejects the certificate.
                    accept[0]=Uky.u(owner.sslCert, owner.logFile, certEncoded, accept[0]);
                }
                catch (Exception)
                {
                    accept[0]=false;
                }

                // The tracer is called after the decision is made and receives the same array, so
                // whatever it writes to accept[0] is what the http object sees.
                if (owner.tracer!=null)
                    owner.tracer.J(certEncoded,certSubject,certIssuer,status,accept);
                owner.serverCert=certEncoded;
                owner.serverCertIssuer=certIssuer;
                owner.serverCertSubject=certSubject;
                Touch();
            }

            /// <summary>
            /// Only pooled clients have an entry to refresh; for unpooled clients this does
            /// nothing.
            /// </summary>
            private void Touch()
            {
                if (owner.pooledConnection!=null)
                    owner.pooledConnection.I(); //update the time of last request

            }

        }

        /// <summary>
        /// Pool entry pairing a shared http object with the time it was last used, so c can find
        /// entries idle longer than timeoutMinutes (20).
        /// </summary>
        internal sealed class jq
        {
            public Fx u;
            private DateTime lastUsed;
            private long timeoutMinutes=20;
            /// <summary>
            /// Wraps a connection and sets the last time a data call was performed.
            /// </summary>
            public jq(Fx connection)
            {
                // I() runs at creation, so a new entry does not look idle before its first use.
                u=connection;
                I();
            }
            /// <summary>
            /// Determines whether a cached connection has stayed stale over the default timeout set.
            /// </summary>
            public bool t()
            {
                // Stale only when idle time is strictly greater than 20 minutes: 20.5 minutes idle
                // gives true, exactly 20 gives false.
                TimeSpan idle=DateTime.Now - lastUsed;
                if (idle.TotalMinutes > timeoutMinutes)
                    return true;
                return false;
            }
            /// <summary>
            /// Sets the last time a data call was performed.
            /// </summary>
            public void I()
            {
                // Called when the entry is reused by a new client and on most listener events.
                lastUsed=DateTime.Now;
            }
        }

    }
}
