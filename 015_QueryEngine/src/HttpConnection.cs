/*
 * Builds and configures an HTTP client wrapper from a configuration entry, and optionally shares
 * one underlying client between wrappers through a static pool keyed by connection id and iterator
 * key. The main constructor either creates a fresh client and applies the full configuration, or
 * takes a live pooled client and applies only the per-request subset through Reconfigure. All pool
 * lookups and insertions happen while holding the lock on the static pool map. The nested
 * forwarder receives the client's callbacks, passes each one on to an optional event sink, and
 * records status, cookie, header and certificate data back on the owning wrapper. A small
 * localizer turns known English error messages into their Japanese text when the Japanese culture
 * is active.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace QueryEngine
{

    //Represents an HTTPClient connection.
    internal class HttpConnection
    {
      /// <summary>
      /// Set only by ConfigureUrl; null is accepted there, so a connection can exist with no URL
      /// configured.
      /// </summary>
      private string url;

      /// <summary>
      /// With a null entry, the chain goes to ResolveConnectionId(null), which returns null, then
      /// to a null iterator key; the main constructor then builds no pool key and creates a bare,
      /// unpooled client with no configuration applied.
      /// </summary>
      public HttpConnection()
        : this((IEntry)null)
      {
      }

      /// <summary>
      /// The connection id comes from ResolveConnectionId, so it is null unless the entry's reuse
      /// flag converts to true.
      /// </summary>
      public HttpConnection(IEntry entry)
        : this(entry, HttpConnection.ResolveConnectionId(entry))
      {
      }

      /// <summary>
      /// The iterator key is read from the entry's "iterator@key" value; a null entry passes a null
      /// key, which forms a pool key ending in ":".
      /// </summary>
      public HttpConnection(IEntry entry, string connectionId)
        : this(entry, connectionId, entry != null ? entry.GetValue("iterator@key") : (string)null)
      {
      }
      
      private HttpClientComponent httpClient = null;
      private HttpConnection.ConnectionEventForwarder eventForwarder = null;
      private IHttpClientEvents eventSink = null;
      private string poolKey = null;
      private HttpConnection.PooledConnectionEntry poolEntry = null;
      /// <summary>
      /// Stays "utf-8" unless ConfigureMiscellaneous finds a non-empty "charset" value.
      /// </summary>
      private string charset = "utf-8";
      private string requestUrl = null;
      private byte[] requestData = null;
      private string urlPropertyName = "URL";
      private string requestMethod = null;
      private byte[] responseData = null;
      private bool hasResponse = false;
      /// <summary>
      /// Starts as an empty array rather than null, so code that reads the length sees 0 before
      /// anything is posted.
      /// </summary>
      private byte[] postData = new byte[0];
      private byte[] receivedData = new byte[0];
      private string responseText = null;
      private byte[] rawResponse = null;
      private ConnectionParams requestHeaders = new ConnectionParams();
      private ConnectionParams extraHeaders = new ConnectionParams();
      private string lastError = "";
      private string logFile = null;
      /// <summary>
      /// Defaults to 1, which ToTraceLevel maps to the client's lowest trace level 0;
      /// ConfigureLogging only changes it when the entry has a non-empty "verbosity".
      /// </summary>
      private int verbosity = 1;
      private UniqueList<string> sensitiveParams = null;
      private bool hideRequestFromLog = false;
      private bool hideResponseFromLog = false;
      private string logConnectionId = null;
      private string counterKey = null;
      private string testInputFile = null;
      private string testOutputFile = null;
      private string sslServerCert = null;
      private string contentType = null;
      private string contentEncoding = null;
      private string location = null;
      private string lastModified = null;
      private string etag = null;
      private string transferEncoding = null;
      /// <summary>
      /// -1 stands for an unknown content length, so it can be told apart from a real length of 0.
      /// </summary>
      private int contentLength = -1;
      /// <summary>
      /// True only while this wrapper holds a pool key and a pool entry; the constructor and
      /// DetachFromPool clear all three fields together.
      /// </summary>
      private bool poolOwner = false;
      private bool aborted = false;
      private AliasMap<string, string> cookies = new AliasMap<string, string>();
      private Stream outputStream = null;
      /// <summary>
      /// Set only in the reuse branch of the constructor, where the pooled client was reconfigured
      /// with this entry; every other construction path leaves it null.
      /// </summary>
      private IEntry pendingEntry = null;
      private string statusDescription = "";
      private string httpVersion = "1.1";
      private int statusCode = 0;
      private ConnectionParams receivedCookies = new ConnectionParams();
      private ConnectionParams responseHeaders = new ConnectionParams();
      private byte[] serverCertEncoded = null;
      private string serverCertIssuer = "";
      private string serverCertSubject = "";
      private ConstraintStateList<string> errorMessagePaths = null;
      private ConstraintStateList<string> errorCodePaths = null;
      private ConstraintStateList<RetryRule> retryRules = null;
      private string errorMessageEncoding = null;
      private bool raiseErrors = true;
      private string[] headerNames = new string[0];
      private int[] retryStatusCodes = new int[0];
      private long bytesTransferred = 0L;
      private bool testFileIsByteData = false;

      //Initializes a new HTTPClient instance and sets
      //its internal properties according to the configurable properties
      //specified in the config and (optionally) the connection string.
      public HttpConnection(IEntry entry, string connectionId, string iteratorKey)
      {
        // A caller-supplied id, including an empty one, is kept; only a null id is resolved again
        // from the entry.
        bool skip = !(connectionId == null);
        if (!skip)
        {
          connectionId = HttpConnection.ResolveConnectionId(entry);
        }
        this.eventForwarder = new HttpConnection.ConnectionEventForwarder(this);
        string key = (string)null;
        // An empty or null connection id produces no pool key, so the client is never pooled.
        skip = StringHelper.IsNullOrEmpty(connectionId);
        string[] args;
        if (!skip)
        {
          skip = iteratorKey == null;
          if (!skip)
          {
            // For example, id "c1" with iterator key "k" gives key "c1:k", and with no iterator
            // key it gives "c1:"; different iterator keys therefore get separate pooled clients
            // under the same connection id.
            string keyFormat = "{0}:{1}";
            args = new string[2];
            args[0] = connectionId;
            args[1] = iteratorKey;
            key = StringHelper.Format(keyFormat, args);
          }
          else
          {
            string idFormat = "{0}:";
            args = new string[1];
            args[0] = connectionId;
            key = StringHelper.Format(idFormat, args);
          }
        }
        // Without a key, the wrapper owns a private client that no other wrapper can reuse.
        skip = !StringHelper.IsNullOrEmpty(key);
        AliasMap<string, HttpConnection.PooledConnectionEntry> pool = default(AliasMap<string, HttpConnection.PooledConnectionEntry>);
        if (!skip)
        {
          this.poolOwner = false;
          this.poolKey = (string)null;
          this.httpClient = new HttpClientComponent(this.eventForwarder);
          skip = entry == null;
          if (!skip)
          {
            this.ConfigureAll(entry);
          }
          // A private client always takes the full configuration, so there is nothing left to
          // apply later.
          this.pendingEntry = (IEntry)null;
        }
        else
        {
          this.poolOwner = true;
          this.poolKey = key;
          bool lockTaken = false;
          try
          {
            // Monitor.Enter with a lockTaken flag works like a lock statement, so the lookup, any
            // client creation and the Put all happen as one step for concurrent constructors using
            // the same key.
            System.Threading.Monitor.Enter(pool = HttpConnection.connectionPool, ref lockTaken);
            skip = !HttpConnection.connectionPool.ContainsKey(key);
            if (!skip)
            {
              this.poolEntry = HttpConnection.connectionPool.Get(key);
              // A pooled client that is no longer alive is not reused; this wrapper falls back to
              // a private, fully configured client and drops its pool ownership.
              skip = this.poolEntry.connection.IsAlive();
              if (!skip)
              {
                this.poolOwner = false;
                this.poolEntry = (HttpConnection.PooledConnectionEntry)null;
                this.poolKey = (string)null;
                this.httpClient = new HttpClientComponent(this.eventForwarder);
                skip = entry == null;
                if (!skip)
                {
                  this.ConfigureAll(entry);
                }
                this.pendingEntry = (IEntry)null;
              }
              else
              {
                // Refreshes the entry's last-used time so it counts as recently active.
                this.poolEntry.Touch();
                this.httpClient = this.poolEntry.connection;
                // The shared client's events are redirected to this wrapper's forwarder, so status
                // and cookie data land on whichever wrapper took the client last.
                this.httpClient.SetEventHandler(this.eventForwarder);
                skip = entry == null;
                if (!skip)
                {
                  // Only the per-request settings are applied; authentication, proxy, firewall,
                  // cookies, internal settings and defaults stay as the first wrapper configured
                  // them.
                  this.Reconfigure(entry);
                }
                // poolOwner was set to true on entering this branch and Reconfigure does not
                // change it, so the entry is kept as pendingEntry here.
                skip = !this.IsPoolOwner();
                if (!skip)
                {
                  this.pendingEntry = entry;
                }
              }
            }
            else
            {
              this.httpClient = new HttpClientComponent(this.eventForwarder);
              // A new pooled client is put into KeepAlive mode before configuration so that later
              // wrappers can reuse its open connection.
              this.httpClient.Config("KeepAlive=True");
              this.poolEntry = new HttpConnection.PooledConnectionEntry(this.httpClient);
              skip = entry == null;
              if (!skip)
              {
                this.ConfigureAll(entry);
              }
              // The entry is stored only after ConfigureAll returns; if configuration throws, for
              // example on a bad URL, nothing is added to the pool and the finally block still
              // releases the lock.
              HttpConnection.connectionPool.Put(key, this.poolEntry);
              this.pendingEntry = (IEntry)null;
            }
          }
          finally
          {
            // The lock is released only if Enter actually took it, so an exception thrown inside
            // Enter does not cause an unmatched Exit.
            skip = !lockTaken;
            if (!skip)
            {
              System.Threading.Monitor.Exit(pool);
            }
          }
        }
      }

      //Indicates whether the connection is established.
      public bool IsConnected()
      {
        // The client reports its connected state as an integer, and only the value 1 counts as
        // connected.
        bool connected = this.httpClient.GetConnected() == 1;
        return connected;
      }

      //Indicates whether the connection object can be reused.
      public bool IsPoolOwner()
      {
        bool owner = this.poolOwner;
        return owner;
      }

      //Resets the static connection counter.
      public static void ResetCounter()
      {
        // Static and unsynchronized, so the reset affects every wrapper in the process.
        HttpConnection.connectionCounter = 0;
      }

      //Returns the configured connection id when connection reuse is enabled, otherwise null.
      protected internal static string ResolveConnectionId(IEntry entry)
      {
        string connectionId = (string)null;
        // A null entry, or a flag value that is missing or does not convert to a boolean, falls
        // back to false, and the method then returns null.
        bool skip = entry == null || !StringHelper.ToBoolean(entry.GetValue(""), false);
        if (!skip)
        {
          connectionId = entry.GetValue("connectionid");
        }
        return connectionId;
      }

      //Sets up the URL to connect to.
      private void ConfigureUrl(IEntry entry)
      {
        this.url = entry.GetValue("url");
        bool valid = this.url == null || this.url.ToLower().StartsWith("http://") || this.url.ToLower().StartsWith("https://");
        if (!valid)
        {
          throw MessageLocalizer.CreateException("HttpException", "The url must begin with http:// or https://");
        }
      }

      //Sets authentication properties for the http client.
      private void ConfigureAuthentication(IEntry entry)
      {
        string user = entry.GetValue("user");
        string password = entry.GetValue("password");
        string authScheme = entry.GetValue("");
        string kerberosSpn = entry.GetValue("kerberosspn");
        string kerberosRealm = entry.GetValue("kerberosrealm");
        string kerberosKdc = entry.GetValue("kerberoskdc");
        string kerberosToken = entry.GetValue("kerberostoken");
        string keytabFile = entry.GetValue("kerberosKeytabFile");
        // An empty scheme leaves the client's default scheme in place; the SPN, token, keytab,
        // user and password settings further down are still applied.
        bool skip = StringHelper.IsNullOrEmpty(authScheme);
        if (!skip)
        {
          skip = !TextUtil.EqualsIgnoreCase(authScheme, "basic");
          if (!skip)
          {
            // Scheme names map to client codes as basic 0, digest 1, none 3, ntlm 4, and negotiate
            // or kerberos 5; an unrecognized name leaves the scheme unchanged.
            this.httpClient.SetAuthScheme(0);
          }
          else
          {
            skip = !TextUtil.EqualsIgnoreCase(authScheme, "digest");
            if (!skip)
            {
              this.httpClient.SetAuthScheme(1);
            }
            else
            {
              skip = !TextUtil.EqualsIgnoreCase(authScheme, "none");
              if (!skip)
              {
                this.httpClient.SetAuthScheme(3);
              }
              else
              {
                skip = !TextUtil.EqualsIgnoreCase(authScheme, "ntlm");
                if (!skip)
                {
                  this.httpClient.SetAuthScheme(4);
                }
                else
                {
                  skip = !TextUtil.EqualsIgnoreCase(authScheme, "negotiate") && !TextUtil.EqualsIgnoreCase(authScheme, "kerberos");
                  if (!skip)
                  {
                    // KDC, encryption types and TCP settings are sent to the client only for
                    // negotiate or kerberos, and only the ones with non-empty values.
                    this.httpClient.SetAuthScheme(5);
                    string encryptionTypes = entry.GetValue("KerberosEncryptionTypes");
                    skip = StringHelper.IsNullOrEmpty(kerberosKdc);
                    if (!skip)
                    {
                      this.httpClient.Config("KerberosKDC=" + kerberosKdc);
                    }
                    skip = StringHelper.IsNullOrEmpty(encryptionTypes);
                    if (!skip)
                    {
                      this.httpClient.Config("KerberosEncryptionTypes=" + encryptionTypes);
                    }
                    skip = StringHelper.IsNullOrEmpty(entry.GetValue("KerberosUseTCP"));
                    if (!skip)
                    {
                      this.httpClient.Config("KerberosUseTCP=" + entry.GetValue("KerberosUseTCP"));
                    }
                    // The Kerberos summary log is built only at verbosity 2 or higher; the service
                    // realm and KDC host and port settings inside this block are also applied only
                    // at that verbosity.
                    skip = this.verbosity < 2;
                    if (!skip)
                    {
                      TextBuilder log = new TextBuilder();
                      log.Append("[Kerberos Log] ");
                      log.Append("KerberosUser: ").Append(user).Append(", ").Append("Kerberos AuthType: ");
                      bool usesEnvironmentCache = false;
                      string ticketCache = entry.GetValue("KerberosTicketCache");
                      string environmentCache = System.Environment.GetEnvironmentVariable("KRB5CCNAME");
                      // The KRB5CCNAME cache is used only when that variable is set, equals the
                      // KerberosTicketCache value, and names an existing file.
                      skip = StringHelper.IsNullOrEmpty(environmentCache) || !StringHelper.AreEqual(environmentCache, ticketCache);
                      if (!skip)
                      {
                        skip = !StringHelper.FileExists(environmentCache);
                        if (!skip)
                        {
                          log.Append("Credentials Cache File [").Append(environmentCache).Append("], ");
                          usesEnvironmentCache = true;
                        }
                        else
                        {
                          LogFileWriter.Open(this.logFile).Write(2, "The credentials cache file specified by the KRB5CCNAME environment variable does not exist.");
                        }
                      }
                      // When the environment cache was not used, the log lists the ticket cache if
                      // that file exists, otherwise the keytab if one is set; in all other cases,
                      // including when the ticket cache was listed, it appends "Password".
                      skip = usesEnvironmentCache;
                      if (!skip)
                      {
                        bool usesTicketCache = false;
                        skip = StringHelper.IsNullOrEmpty(ticketCache);
                        if (!skip)
                        {
                          skip = !StringHelper.FileExists(ticketCache);
                          if (!skip)
                          {
                            log.Append("Credentials Cache File [").Append(ticketCache).Append("], ");
                            usesTicketCache = true;
                          }
                          else
                          {
                            LogFileWriter.Open(this.logFile).Write(2, "The credentials cache file specified by the KerberosTicketCache property does not exist.");
                          }
                        }
                        skip = usesTicketCache || StringHelper.IsNullOrEmpty(keytabFile);
                        if (!skip)
                        {
                          log.Append("Keytab File [").Append(keytabFile).Append("], ");
                        }
                        else
                        {
                          log.Append("Password").Append(" ");
                        }
                      }
                      string serviceRealm = entry.GetValue("KerberosServiceRealm");
                      skip = StringHelper.IsNullOrEmpty(serviceRealm);
                      if (!skip)
                      {
                        this.httpClient.Config("KerberosServiceRealm=" + serviceRealm);
                        log.Append("KerberosServiceRealm: ").Append(serviceRealm).Append(" ");
                      }
                      string tgsKdcPort = entry.GetValue("KerberosTGSKDCPort");
                      skip = StringHelper.IsNullOrEmpty(tgsKdcPort);
                      if (!skip)
                      {
                        this.httpClient.Config("KerberosTGSKDCPort=" + tgsKdcPort);
                        log.Append("KerberosTGSKDCPort: ").Append(tgsKdcPort).Append(" ");
                      }
                      string tgsKdcHost = entry.GetValue("KerberosTGSKDCHost");
                      skip = StringHelper.IsNullOrEmpty(tgsKdcHost);
                      if (!skip)
                      {
                        this.httpClient.Config("KerberosTGSKDCHost=" + tgsKdcHost);
                        log.Append("KerberosTGSKDCHost: ").Append(tgsKdcHost).Append(" ");
                      }
                      string kdcPort = entry.GetValue("KerberosKDCPort");
                      skip = StringHelper.IsNullOrEmpty(kdcPort);
                      if (!skip)
                      {
                        this.httpClient.Config("KerberosKDCPort=" + kdcPort);
                        log.Append("KerberosKDCPort: ").Append(kdcPort).Append(" ");
                      }
                      skip = StringHelper.IsNullOrEmpty(encryptionTypes);
                      if (!skip)
                      {
                        log.Append("Kerberos encryption types: " + encryptionTypes);
                      }
                      // The assembled summary is written at level 2 and only when a log file is
                      // configured.
                      skip = StringHelper.IsNullOrEmpty(this.logFile);
                      if (!skip)
                      {
                        LogFileWriter.Open(this.logFile).Write(2, log.ToString());
                      }
                    }
                  }
                }
              }
            }
          }
        }
        // The SPN, token and keytab values are wrapped in double quotes in the config string and
        // are sent whatever the authentication scheme.
        skip = StringHelper.IsNullOrEmpty(kerberosSpn);
        if (!skip)
        {
          this.httpClient.Config("KerberosSPN=\"" + kerberosSpn + "\"");
        }
        skip = StringHelper.IsNullOrEmpty(kerberosToken);
        if (!skip)
        {
          this.httpClient.Config("KerberosToken=\"" + kerberosToken + "\"");
        }
        skip = StringHelper.IsNullOrEmpty(keytabFile);
        if (!skip)
        {
          this.httpClient.Config("KerberosKeytabFile=\"" + keytabFile + "\"");
        }
        // Empty user or password values are skipped, so any credentials already on a reused client
        // stay in place.
        skip = StringHelper.IsNullOrEmpty(user);
        if (!skip)
        {
          this.httpClient.SetUser(user);
        }
        skip = StringHelper.IsNullOrEmpty(password);
        if (!skip)
        {
          this.httpClient.SetPassword(password);
        }
      }

      //Reads the logging settings: the log file, the verbosity, whether
      //to exclude request/response from being logged and the sensitive url parameters.
      private void ConfigureLogging(IEntry entry)
      {
        // Every logging setting depends on "verbosity" being present; without it, logFile stays
        // null and all log writes that check for a log file are skipped.
        bool skip = StringHelper.IsNullOrEmpty(entry.GetValue("verbosity"));
        if (!skip)
        {
          this.logFile = entry.GetValue("logfile");
          this.verbosity = StringHelper.ToInt(entry.GetValue("verbosity"), 1);
          this.hideRequestFromLog = StringHelper.ToBoolean(entry.GetValue("hiderequestfromlogfile"), false);
          this.hideResponseFromLog = StringHelper.ToBoolean(entry.GetValue("hideresponsefromlogfile"), false);
          this.logConnectionId = entry.GetValue("connectionid");
          try
          {
            // Exceptions from the client's LogLevel config are swallowed, so a level the client
            // rejects does not stop configuration.
            this.httpClient.Config("LogLevel=" + HttpConnection.ToTraceLevel(this.verbosity));
          }
          catch (System.Exception)
          {
          }
          // The list is created only when sensitive URL parameters are given, and "Authorization"
          // is added to it only when the authentication scheme is basic; ConfigureMiscellaneous
          // creates an empty list otherwise.
          string sensitiveUrlParams = entry.GetValue("sensitiveurlparams");
          string authScheme = entry.GetValue("");
          skip = StringHelper.IsNullOrEmpty(sensitiveUrlParams);
          if (!skip)
          {
            this.sensitiveParams = new UniqueList<string>();
            this.sensitiveParams.AddRange(StringHelper.SplitList(sensitiveUrlParams, true));
            skip = authScheme == null || !TextUtil.EqualsIgnoreCase(authScheme, "basic");
            if (!skip)
            {
              this.sensitiveParams.Add("Authorization");
            }
          }
        }
      }

      //This is where user defined properties get assigned to the http client.
      private void ConfigureInternalSettings(IEntry entry)
      {
        // Each "internalconfig" value is passed to the client's Config call exactly as written, in
        // index order, so later entries can override earlier ones.
        bool skip = entry.GetCount("internalconfig") <= 0;
        if (!skip)
        {
          int count = entry.GetCount("internalconfig");
          for (int index = 0; index < count; index++)
          {
            this.httpClient.Config(entry.GetValueAt("internalconfig", index));
          }
        }
        string recordFile = entry.GetValue("recordtofile");
        skip = StringHelper.IsNullOrEmpty(recordFile);
        if (!skip)
        {
          this.httpClient.Config("RecordToFile=\"" + recordFile + "\"");
        }
        // UseInternalSecurityAPI takes precedence; UseManagedSecurityAPI is applied only when the
        // internal option is not true.
        skip = !StringHelper.ToBoolean(entry.GetValue("UseInternalSecurityAPI"), false);
        if (!skip)
        {
          this.httpClient.Config("UseInternalSecurityAPI=true");
        }
        else
        {
          skip = !StringHelper.ToBoolean(entry.GetValue("UseManagedSecurityAPI"), false);
          if (!skip)
          {
            this.httpClient.Config("UseManagedSecurityAPI=true");
          }
        }
        // Turning on the platform HTTP client also turns on KeepAlive.
        skip = !StringHelper.ToBoolean(entry.GetValue("UsePlatformHTTP"), false);
        if (!skip)
        {
          this.httpClient.Config("UsePlatformHTTPClient=true");
          this.httpClient.Config("KeepAlive=True");
        }
        skip = StringHelper.IsNullOrEmpty(entry.GetValue("SSLEnabledProtocols"));
        if (!skip)
        {
          this.httpClient.Config("SSLEnabledProtocols=" + entry.GetValue("SSLEnabledProtocols"));
        }
        skip = !StringHelper.ToBoolean(entry.GetValue("PreAuthenticate"), false);
        if (!skip)
        {
          this.httpClient.Config("PreAuthenticate=true");
        }
        skip = StringHelper.IsNullOrEmpty(entry.GetValue("PostDataAfterNegotiate"));
        if (!skip)
        {
          // A value that does not convert to a boolean falls back to true, so the client receives
          // "PostDataAfterNegotiate=True".
          this.httpClient.Config("PostDataAfterNegotiate=" + StringHelper.ToBoolean(entry.GetValue("PostDataAfterNegotiate"), true));
        }
      }

      //Assigns error configurable properties to the given client connection.
      //This allows for error configuration to be set at the time of connection.
      private void ConfigureErrorHandling(IEntry entry)
      {
        if (entry != null)
        {
          // The retry status code list replaces the previous array only when the entry provides
          // one; otherwise a reused wrapper keeps its earlier codes.
          bool skip = StringHelper.IsNullOrEmpty(entry.GetValue("retrystatuscodes"));
          if (!skip)
          {
            string[] codes = StringHelper.SplitList(entry.GetValue("retrystatuscodes"), true);
            this.retryStatusCodes = new int[codes.Length];
            for (int index = 0; index < codes.Length; index++)
            {
              // Each code is parsed with ParseInt; for example "429, 503" gives the array {429,
              // 503}, provided SplitList trims the parts.
              this.retryStatusCodes[index] = StringHelper.ParseInt(codes[index]);
            }
          }
          skip = entry.GetCount("errormessagepath") <= 0;
          if (!skip)
          {
            this.errorMessagePaths = new ConstraintStateList<string>();
            // GetCount is called again on each pass; the list is rebuilt from scratch whenever at
            // least one path exists.
            for (int index = 0; index < entry.GetCount("errormessagepath"); index++)
            {
              this.errorMessagePaths.Add(entry.GetValueAt("errormessagepath", index));
            }
          }
          skip = entry.GetCount("errorcodepath") <= 0;
          if (!skip)
          {
            this.errorCodePaths = new ConstraintStateList<string>();
            for (int index = 0; index < entry.GetCount("errorcodepath"); index++)
            {
              this.errorCodePaths.Add(entry.GetValueAt("errorcodepath", index));
            }
          }
          // Retry rules are built only when the path and value lists are both non-empty and of
          // equal length; for example, 2 paths with 1 value builds no rules.
          skip = entry.GetCount("errorretrypath") <= 0 || entry.GetCount("errorretryvalue") <= 0 || entry.GetCount("errorretrypath") != entry.GetCount("errorretryvalue");
          if (!skip)
          {
            string matchMode = "EQUALS";
            // Only a retrymatch of "CONTAINS" switches the mode; any other or empty value keeps
            // "EQUALS", and one mode applies to every rule.
            skip = StringHelper.IsNullOrEmpty(entry.GetValue("retrymatch")) || !StringHelper.AreEqual(entry.GetValue("retrymatch"), "CONTAINS");
            if (!skip)
            {
              matchMode = "CONTAINS";
            }
            this.retryRules = new ConstraintStateList<RetryRule>();
            for (int index = 0; index < entry.GetCount("errorretrypath"); index++)
            {
              RetryRule rule = new RetryRule("");
              rule.SetPath(entry.GetValueAt("errorretrypath", index));
              rule.SetValue(entry.GetValueAt("errorretryvalue", index));
              // Max retries and wait time are paired with paths by index, so rule i gets them only
              // when those lists have more than i items; a value that does not convert becomes -1.
              skip = entry.GetCount("errormaxreqretries") <= index;
              if (!skip)
              {
                rule.SetMaxRetries(StringHelper.ToInt(entry.GetValueAt("errormaxreqretries", index), -1));
              }
              skip = entry.GetCount("errorretrywaittime") <= index;
              if (!skip)
              {
                rule.SetWaitTime(StringHelper.ToInt(entry.GetValueAt("errorretrywaittime", index), -1));
              }
              rule.SetMatchMode(matchMode);
              this.retryRules.Add(rule);
            }
          }
          skip = StringHelper.IsNullOrEmpty(entry.GetValue("errormessageencoding"));
          if (!skip)
          {
            this.errorMessageEncoding = entry.GetValue("errormessageencoding");
          }
        }
      }

      //Provides client-defined http headers (custom).
      private void ConfigureHeaders(IEntry entry)
      {
        // Header names and values are paired by index; a count mismatch throws
        // ConfigurationException before any header is set.
        bool skip = entry.GetCount("header:name") <= 0;
        if (!skip)
        {
          int nameCount = entry.GetCount("header:name");
          int valueCount = entry.GetCount("header:value");
          if (nameCount != valueCount)
          {
            throw new ConfigurationException("Mismatch between header:name and header:value parameters");
          }
          for (int index = 0; index < nameCount; index++)
          {
            string name = entry.GetValueAt("header:name", index);
            string value = entry.GetValueAt("header:value", index);
            this.requestHeaders.Set(name, value);
          }
        }
      }

      //Specifies proxy properties.
      private void ConfigureProxy(IEntry entry)
      {
        string proxyServer = (string)null;
        string proxyAuto = "false";
        int proxyPort = -1;
        string proxyUser = (string)null;
        string proxyPassword = (string)null;
        string proxyAuthScheme = (string)null;
        string proxyAuthToken = (string)null;
        string proxySslType = "auto";
        string proxyExceptions = (string)null;
        proxyServer = entry.GetValue("proxy_server");
        proxyAuto = entry.GetValue("proxy_auto");
        // A missing proxy_auto becomes "false"; any other value is lowercased, so "TRUE" also
        // enables auto-detection.
        bool skip = !StringHelper.IsNullOrEmpty(proxyAuto);
        if (!skip)
        {
          proxyAuto = "false";
        }
        else
        {
          proxyAuto = proxyAuto.ToLower();
        }
        // Manual proxy settings are read only when a server is given and auto-detection is off.
        skip = StringHelper.IsNullOrEmpty(proxyServer) || proxyAuto.Equals("true");
        if (!skip)
        {
          // A missing or unparsable proxy port becomes 0.
          proxyPort = StringHelper.ToInt(entry.GetValue("proxy_port"), 0);
          proxyUser = entry.GetValue("proxy_user");
          proxyPassword = entry.GetValue("proxy_password");
          proxyAuthToken = entry.GetValue("proxy_authtoken");
          proxyAuthScheme = entry.GetValue("");
          proxyExceptions = entry.GetValue("proxy_exceptions");
          string sslType = entry.GetValue("proxy_ssltype");
          skip = sslType == null;
          if (!skip)
          {
            proxySslType = sslType;
          }
        }
        skip = StringHelper.IsNullOrEmpty(proxyServer) || proxyAuto.Equals("true");
        if (!skip)
        {
          // The proxy authentication scheme codes follow the same mapping as server
          // authentication, plus proprietary as 2; an unknown name sets nothing.
          this.httpClient.SetProxy(proxyServer, proxyPort);
          skip = StringHelper.IsNullOrEmpty(proxyAuthScheme);
          if (!skip)
          {
            skip = !TextUtil.EqualsIgnoreCase(proxyAuthScheme, "basic");
            if (!skip)
            {
              this.httpClient.SetProxyAuthScheme(0);
            }
            else
            {
              skip = !TextUtil.EqualsIgnoreCase(proxyAuthScheme, "digest");
              if (!skip)
              {
                this.httpClient.SetProxyAuthScheme(1);
              }
              else
              {
                skip = !TextUtil.EqualsIgnoreCase(proxyAuthScheme, "proprietary");
                if (!skip)
                {
                  this.httpClient.SetProxyAuthScheme(2);
                }
                else
                {
                  skip = !TextUtil.EqualsIgnoreCase(proxyAuthScheme, "none");
                  if (!skip)
                  {
                    this.httpClient.SetProxyAuthScheme(3);
                  }
                  else
                  {
                    skip = !TextUtil.EqualsIgnoreCase(proxyAuthScheme, "ntlm");
                    if (!skip)
                    {
                      this.httpClient.SetProxyAuthScheme(4);
                    }
                    else
                    {
                      skip = !TextUtil.EqualsIgnoreCase(proxyAuthScheme, "negotiate");
                      if (!skip)
                      {
                        this.httpClient.SetProxyAuthScheme(5);
                      }
                    }
                  }
                }
              }
            }
          }
          skip = StringHelper.IsNullOrEmpty(proxyUser);
          if (!skip)
          {
            this.httpClient.SetProxyUser(proxyUser);
          }
          skip = StringHelper.IsNullOrEmpty(proxyPassword);
          if (!skip)
          {
            this.httpClient.SetProxyPassword(proxyPassword);
          }
          skip = StringHelper.IsNullOrEmpty(proxyAuthToken);
          if (!skip)
          {
            this.httpClient.Config("ProxyAuthorization=" + proxyAuthToken);
          }
          // The SSL type defaults to "auto" (0); always is 1, never 2 and tunnel 3, and an unknown
          // type leaves the client's setting unchanged.
          skip = !TextUtil.EqualsIgnoreCase(proxySslType, "auto");
          if (!skip)
          {
            this.httpClient.SetProxySSL(0);
          }
          else
          {
            skip = !TextUtil.EqualsIgnoreCase(proxySslType, "always");
            if (!skip)
            {
              this.httpClient.SetProxySSL(1);
            }
            else
            {
              skip = !TextUtil.EqualsIgnoreCase(proxySslType, "never");
              if (!skip)
              {
                this.httpClient.SetProxySSL(2);
              }
              else
              {
                skip = !TextUtil.EqualsIgnoreCase(proxySslType, "tunnel");
                if (!skip)
                {
                  this.httpClient.SetProxySSL(3);
                }
              }
            }
          }
          skip = StringHelper.IsNullOrEmpty(proxyExceptions);
          if (!skip)
          {
            this.httpClient.Config("ProxyExceptionsList=" + proxyExceptions);
          }
        }
        // Auto-detection turns off proxy read errors and is applied even when a proxy server is
        // also configured, in which case the manual settings above were skipped.
        skip = !proxyAuto.Equals("true");
        if (!skip)
        {
          this.httpClient.Config("RaiseProxyReadErrors=false");
          this.httpClient.SetProxyAutoDetect(true);
        }
      }

      //Allows the client to specify a firewall.
      private void ConfigureFirewall(IEntry entry)
      {
        string firewallServer = entry.GetValue("firewall_server");
        bool skip = StringHelper.IsNullOrEmpty(firewallServer);
        if (!skip)
        {
          // A missing or unparsable firewall port becomes 0.
          int firewallPort = StringHelper.ToInt(entry.GetValue("firewall_port"), 0);
          string firewallUser = entry.GetValue("firewall_user");
          string firewallPassword = entry.GetValue("firewall_password");
          string firewallType = StringHelper.DefaultIfNull(entry.GetValue("firewall_type"), "");
          // The firewall is reset before the new host is applied, so settings left on a reused
          // client do not carry over.
          this.httpClient.ResetFirewall();
          this.httpClient.SetFirewallHost(firewallServer);
          this.httpClient.SetFirewallPort(firewallPort);
          skip = StringHelper.IsNullOrEmpty(firewallUser);
          if (!skip)
          {
            // The password is set only along with a user; a password with no user is ignored.
            this.httpClient.SetFirewallUser(firewallUser);
            this.httpClient.SetFirewallPassword(firewallPassword);
          }
          // Types map as none 0, tunnel 1, socks4 2 and socks5 3; an empty or unknown type leaves
          // the value produced by the reset.
          skip = !TextUtil.EqualsIgnoreCase(firewallType, "none");
          if (!skip)
          {
            this.httpClient.SetFirewallType(0);
          }
          else
          {
            skip = !TextUtil.EqualsIgnoreCase(firewallType, "tunnel");
            if (!skip)
            {
              this.httpClient.SetFirewallType(1);
            }
            else
            {
              skip = !TextUtil.EqualsIgnoreCase(firewallType, "socks4");
              if (!skip)
              {
                this.httpClient.SetFirewallType(2);
              }
              else
              {
                skip = !TextUtil.EqualsIgnoreCase(firewallType, "socks5");
                if (!skip)
                {
                  this.httpClient.SetFirewallType(3);
                }
              }
            }
          }
        }
      }

      //Sets up miscellaneous configuration properties for the http client 
      //such as the charset, SSL certificates and the local host.
      private void ConfigureMiscellaneous(IEntry entry)
      {
        string charsetValue = entry.GetValue("charset");
        bool skip = StringHelper.IsNullOrEmpty(charsetValue);
        if (!skip)
        {
          this.charset = charsetValue;
        }
        // Makes sure the sensitive parameter list is never null after configuration, even when
        // ConfigureLogging did not create it.
        skip = !(this.sensitiveParams == null);
        if (!skip)
        {
          this.sensitiveParams = new UniqueList<string>();
        }
        // The counter key is static state shared by all wrappers: a non-empty key that differs
        // from the last one seen resets the shared counter, and the same key repeated keeps it
        // counting.
        this.counterKey = entry.GetValue("");
        skip = StringHelper.IsNullOrEmpty(this.counterKey);
        if (!skip)
        {
          skip = this.counterKey.Equals(HttpConnection.lastCounterKey);
          if (!skip)
          {
            HttpConnection.ResetCounter();
          }
          HttpConnection.lastCounterKey = this.counterKey;
        }
        // The current field value is the default, so a missing or unparsable setting keeps what a
        // reused wrapper already had.
        this.testFileIsByteData = StringHelper.ToBoolean(entry.GetValue("__httpTestFileIsByteData"), this.testFileIsByteData);
        this.testInputFile = entry.GetValue("");
        this.testOutputFile = entry.GetValue("");
        this.sslServerCert = entry.GetValue("sslcert");
        // The sslcert value is tried in turn as a certificate file path and then as loaded
        // content; it is also always sent as CA certificates, and each failure is logged at level
        // 4 only when a log file is set.
        skip = StringHelper.IsNullOrEmpty(this.sslServerCert);
        if (!skip)
        {
          bool certLoaded = false;
          skip = !StringHelper.FileExists(this.sslServerCert);
          if (!skip)
          {
            try
            {
              this.httpClient.SetServerCertFile(this.sslServerCert);
              certLoaded = true;
            }
            catch (System.Exception ex)
            {
              skip = StringHelper.IsNullOrEmpty(this.logFile);
              if (!skip)
              {
                LogFileWriter.Open(this.logFile).Write(4, "SSLServerCert File: " + StringHelper.GetErrorMessage(ex));
              }
            }
          }
          // This second attempt runs when the value is not an existing file or loading the file
          // threw.
          skip = certLoaded;
          if (!skip)
          {
            try
            {
              this.httpClient.SetServerCert(9, StringHelper.LoadContent(this.sslServerCert, false), "", "*");
            }
            catch (System.Exception ex)
            {
              skip = StringHelper.IsNullOrEmpty(this.logFile);
              if (!skip)
              {
                LogFileWriter.Open(this.logFile).Write(4, "SSLServerCert Encoded: " + StringHelper.GetErrorMessage(ex));
              }
            }
          }
          try
          {
            this.httpClient.Config("SSLServerCACerts=" + StringHelper.LoadContent(this.sslServerCert, false));
          }
          catch (System.Exception ex)
          {
            skip = StringHelper.IsNullOrEmpty(this.logFile);
            if (!skip)
            {
              LogFileWriter.Open(this.logFile).Write(4, "SSLServerCACert: " + StringHelper.GetErrorMessage(ex));
            }
          }
        }
        skip = StringHelper.IsNullOrEmpty(entry.GetValue("localhost"));
        if (!skip)
        {
          this.httpClient.SetLocalHost(entry.GetValue("localhost"));
        }
        skip = StringHelper.IsNullOrEmpty(entry.GetValue("SSLClientCert"));
        if (!skip)
        {
          // A client certificate store type that ParseCertStoreType does not recognize comes back
          // as -1, which throws ConfigurationException; the password defaults to "" and the
          // subject to "*".
          int certStoreType = StringHelper.ParseCertStoreType(entry.GetValue("SSLClientCertType"));
          string clientCert = entry.GetValue("SSLClientCert");
          string certPassword = StringHelper.IsNullOrEmpty(entry.GetValue("SSLClientCertPassword")) ? "" : entry.GetValue("SSLClientCertPassword");
          string certSubject = StringHelper.IsNullOrEmpty(entry.GetValue("SSLClientCertSubject")) ? "*" : entry.GetValue("SSLClientCertSubject");
          skip = certStoreType != -1;
          if (!skip)
          {
            throw new ConfigurationException("The SSLClientCertType value '" + entry.GetValue("SSLClientCertType") + "' is invalid.");
          }
          this.httpClient.SetClientCert(certStoreType, clientCert, certPassword, certSubject);
        }
      }

      //Applies the default settings of the http client.
      private void ApplyDefaults(IEntry entry)
      {
        // These defaults run before URL and authentication setup in ConfigureAll and are never
        // applied in Reconfigure.
        this.httpClient.SetMaxTransferRate(0L);
        this.httpClient.Config("SynchronizeEvents=false");
        this.httpClient.Config("OutBufferSize=0x10100");
        this.httpClient.Config("InBufferSize=0x10100");
        this.httpClient.Config("SSLIncludeCertChain=True");
        // The built-in user agent string is used only when the entry has no "useragent" value.
        bool skip = !StringHelper.IsNullOrEmpty(entry.GetValue("useragent"));
        if (!skip)
        {
          this.httpClient.Config("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip");
        }
        else
        {
          this.httpClient.Config("UserAgent=" + entry.GetValue("useragent"));
        }
        this.httpClient.Config("HTTPVersion=1.1");
        this.httpClient.SetAllowCompression(true);
        // The timeout of 60 set here is replaced in ConfigureAll by the entry's "timeout" value,
        // which also defaults to 60.
        this.httpClient.SetFollowRedirects(1);
        this.httpClient.SetTimeout(60);
        this.httpClient.Config("AllowNTLMFallback=True");
      }

      //Configures all initial (constructor-based) properties and miscellaneous ones as needed for the http client.
      private void ConfigureAll(IEntry entry)
      {
        // Logging runs first so that logFile and verbosity are already set when
        // ConfigureAuthentication decides whether to write its Kerberos summary.
        this.ConfigureLogging(entry);
        this.ApplyDefaults(entry);
        this.ConfigureUrl(entry);
        this.ConfigureAuthentication(entry);
        int cookieCount = entry.GetCount("cookiename");
        int valueCount = entry.GetCount("cookievalue");
        // The loop runs to the longer of the name and value counts; for example, 3 names and 2
        // values gives 3 iterations.
        cookieCount = cookieCount < valueCount ? valueCount : cookieCount;
        for (int index = 0; index < cookieCount; index++)
        {
          this.cookies.Put(entry.GetValueAt("cookiename", index), entry.GetValueAt("cookievalue", index));
        }
        this.ConfigureHeaders(entry);
        this.httpClient.SetTimeout(StringHelper.ToInt(entry.GetValue("timeout"), 60));
        this.ConfigureProxy(entry);
        this.ConfigureFirewall(entry);
        this.ConfigureInternalSettings(entry);
        this.ConfigureErrorHandling(entry);
        this.ConfigureMiscellaneous(entry);
      }

      //These are properties that specific actions 
      //may need to redefine and could break if the normal connection method is used.
      private void Reconfigure(IEntry entry)
      {
        // Covers the settings a reused pooled client must take from each new entry; the URL check
        // can still throw here, and that exception leaves the pool lock through the constructor's
        // finally block.
        this.ConfigureLogging(entry);
        this.ConfigureUrl(entry);
        this.ConfigureHeaders(entry);
        this.ConfigureErrorHandling(entry);
        this.ConfigureMiscellaneous(entry);
      }

      //Detaches the connection from the pool.
      private void DetachFromPool()
      {
        // Clears the key, ownership and entry together, so IsPoolOwner returns false afterwards;
        // the static pool map itself is not changed.
        this.poolKey = (string)null;
        this.poolOwner = false;
        this.poolEntry = (HttpConnection.PooledConnectionEntry)null;
      }

      //Maps the verbosity to the http client's log level.
      private static int ToTraceLevel(int verbosity)
      {
        int level;
        // Verbosity 1 or lower maps to 0, 2 to 1, 3 to 2, and 4 or higher to 3.
        if (verbosity <= 1)
        {
          level = 0;
        }
        else if (verbosity == 2)
        {
          level = 1;
        }
        else if (verbosity == 3)
        {
          level = 2;
        }
        else
        {
          level = 3;
        }
        return level;
      }
      
      //Maps the http client's log levels to log file levels.
      private static int ToLogLevel(int clientLevel)
      {
        int level;
        // Client levels map back as 0 or lower to 1, 1 to 2, 2 to 3, and 3 or higher to 4; for
        // example, verbosity 3 becomes client level 2, and a client message at level 2 is written
        // at log level 3.
        if (clientLevel <= 0)
        {
          level = 1;
        }
        else if (clientLevel == 1)
        {
          level = 2;
        }
        else if (clientLevel == 2)
        {
          level = 3;
        }
        else
        {
          level = 4;
        }
        return level;
      }

      //Connection counter.
      private static int connectionCounter = 0;

      /// <summary>
      /// Holds the key last seen by ConfigureMiscellaneous, and starts as "" so the first non-empty
      /// key always resets the counter.
      /// </summary>
      private static string lastCounterKey = "";

      //Pool of reusable connections.
      private static AliasMap<string, HttpConnection.PooledConnectionEntry> connectionPool = new AliasMap<string, HttpConnection.PooledConnectionEntry>();

      /// <summary>
      /// Every callback first forwards to the owner's eventSink when one is set and then updates
      /// the owner's fields, so the sink sees each event before the owner's state changes.
      /// </summary>
      internal sealed class ConnectionEventForwarder : IHttpClientEvents, IExtendedFileWriter
      {
        private HttpConnection owner;

        public ConnectionEventForwarder(HttpConnection connection)
        {
          this.owner = connection;
        }

        public void WriteExtIndexed(int code, string description)
        {
          bool skip = this.owner.eventSink == null;
          if (!skip)
          {
            this.owner.eventSink.WriteExtIndexed(code, description);
          }
          // Status code and description are overwritten on each call, so the values left
          // afterwards come from the latest event.
          this.owner.statusCode = code;
          this.owner.statusDescription = description;
          this.OnEvent();
        }

        public void WriteExtNamed(string name, int code, string description)
        {
          bool skip = this.owner.eventSink == null;
          if (!skip)
          {
            this.owner.eventSink.WriteExtNamed(name, code, description);
          }
          this.OnEvent();
        }

        public void WriteExtNumbered(int code, string description)
        {
          bool skip = this.owner.eventSink == null;
          if (!skip)
          {
            this.owner.eventSink.WriteExtNumbered(code, description);
          }
          // When the owner is not the pool owner, its pool fields are cleared; a pool owner keeps
          // its key and entry.
          skip = this.owner.IsPoolOwner();
          if (!skip)
          {
            this.owner.DetachFromPool();
          }
        }

        public void WriteExtCount(int count)
        {
          bool skip = this.owner.eventSink == null;
          if (!skip)
          {
            this.owner.eventSink.WriteExtCount(count);
          }
          this.OnEvent();
        }

        public void WriteExtEntry(int code, string description)
        {
          bool skip = this.owner.eventSink == null;
          if (!skip)
          {
            this.owner.eventSink.WriteExtEntry(code, description);
          }
          // The status is captured only when StringHelper.IsStatusCaptureDisabled returns false.
          skip = StringHelper.IsStatusCaptureDisabled();
          if (!skip)
          {
            this.owner.statusCode = code;
            this.owner.statusDescription = description;
          }
          this.OnEvent();
        }

        public void WriteExtPair(string name, string value)
        {
          bool skip = this.owner.eventSink == null;
          if (!skip)
          {
            this.owner.eventSink.WriteExtPair(name, value);
          }
          this.OnEvent();
        }

        public void WriteExtFlags(string location, bool[] accept)
        {
          bool skip = this.owner.eventSink == null;
          if (!skip)
          {
            this.owner.eventSink.WriteExtFlags(location, accept);
          }
          // While connected, the event is accepted through accept[0] and the header and cookie
          // collections are cleared, so values from an earlier response do not mix with the new
          // one.
          skip = !this.owner.IsConnected();
          if (!skip)
          {
            accept[0] = true;
            this.owner.responseHeaders.Clear();
            this.owner.receivedCookies.Clear();
          }
          this.OnEvent();
        }

        public void WriteExtFullEntry(string name, string value, string expires, string domain, string path, bool secure)
        {
          bool skip = this.owner.eventSink == null;
          if (!skip)
          {
            this.owner.eventSink.WriteExtFullEntry(name, value, expires, domain, path, secure);
          }
          // Builds a single cookie string, for example value "v" with path "/" and secure set
          // gives "v; path=/; secure"; empty attributes are left out.
          string cookie = value;
          skip = StringHelper.IsNullOrEmpty(expires);
          if (!skip)
          {
            cookie = cookie + "; expires=" + expires;
          }
          skip = StringHelper.IsNullOrEmpty(domain);
          if (!skip)
          {
            cookie = cookie + "; domain=" + domain;
          }
          skip = StringHelper.IsNullOrEmpty(path);
          if (!skip)
          {
            cookie = cookie + "; path=" + path;
          }
          skip = !secure;
          if (!skip)
          {
            cookie += "; secure";
          }
          // The first cookie under a name is stored as a string, and a repeated name turns it into
          // a NodeList holding every value in arrival order.
          skip = !this.owner.receivedCookies.ContainsKey(name);
          if (!skip)
          {
            skip = !(this.owner.receivedCookies.Get(name) is NodeList);
            if (!skip)
            {
              ((NodeList)this.owner.receivedCookies.Get(name)).Add(cookie);
            }
            else
            {
              NodeList values = new NodeList();
              values.Add(this.owner.receivedCookies.Get(name));
              values.Add(cookie);
              this.owner.receivedCookies.Remove(name);
              this.owner.receivedCookies.Set(name, values);
            }
          }
          else
          {
            this.owner.receivedCookies.Set(name, cookie);
          }
          this.OnEvent();
        }

        public void WriteExtOrdered(string version, int code, string description)
        {
          bool skip = this.owner.eventSink == null;
          if (!skip)
          {
            this.owner.eventSink.WriteExtOrdered(version, code, description);
          }
          // Version, code and description are saved together, so all three describe the same
          // status line.
          this.owner.httpVersion = version;
          this.owner.statusCode = code;
          this.owner.statusDescription = description;
          this.OnEvent();
        }

        public void WriteExtLength(int length)
        {
          bool skip = this.owner.eventSink == null;
          if (!skip)
          {
            this.owner.eventSink.WriteExtLength(length);
          }
          this.OnEvent();
        }

        public void WriteExtLongBlob(int direction, long total, int percent, byte[] data)
        {
          bool skip = this.owner.eventSink == null;
          if (!skip)
          {
            this.owner.eventSink.WriteExtLongBlob(direction, total, percent, data);
          }
          this.OnEvent();
        }

        public void WriteExtTag(string tag)
        {
          bool skip = this.owner.eventSink == null;
          if (!skip)
          {
            this.owner.eventSink.WriteExtTag(tag);
          }
          this.OnEvent();
        }

        public void WriteExtEntryData(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
          // Validation runs only when the client has not already accepted the certificate; any
          // exception from it is swallowed and leaves accept[0] as it was, and the sink can still
          // change the result afterwards.
          bool accepted = accept[0];
          if (!accepted)
          {
            try
            {
              accept[0] = CertificateValidator.Validate(StringHelper.GetBytes(this.owner.sslServerCert), this.owner.logFile, certEncoded, accept[0]);
            }
            catch (Exception)
            {
            }
          }
          bool skip = this.owner.eventSink == null;
          if (!skip)
          {
            this.owner.eventSink.WriteExtEntryData(certEncoded, certSubject, certIssuer, status, accept);
          }
          // The certificate data is stored whether or not it was accepted.
          this.owner.serverCertEncoded = certEncoded;
          this.owner.serverCertIssuer = certIssuer;
          this.owner.serverCertSubject = certSubject;
          this.OnEvent();
        }

        private void OnEvent()
        {
        }

        /// <summary>
        /// Only messages of the "Kerberos" log type are written, and only when a log file is set;
        /// the client level is converted with ToLogLevel.
        /// </summary>
        public void WriteExtTriple(int level, string message, string logType)
        {
          bool skip = StringHelper.IsNullOrEmpty(this.owner.logFile);
          if (!skip)
          {
            skip = logType == null || !TextUtil.EqualsIgnoreCase(logType, "Kerberos");
            if (!skip)
            {
              // When a connection id was configured, each line is prefixed as "[Connection: id]"
              // followed by a tab and the message.
              skip = StringHelper.IsNullOrEmpty(this.owner.logConnectionId);
              if (!skip)
              {
                LogFileWriter writer = LogFileWriter.Open(this.owner.logFile);
                int logLevel = HttpConnection.ToLogLevel(level);
                string format = "[Connection: {0}]\t{1}";
                string[] args = new string[2];
                args[0] = this.owner.logConnectionId;
                args[1] = message;
                writer.Write(logLevel, format, args);
              }
              else
              {
                LogFileWriter.Open(this.owner.logFile).Write(HttpConnection.ToLogLevel(level), message);
              }
            }
          }
        }
      }

      /// <summary>
      /// Holds a pooled client together with its last-used time, which the constructor refreshes on
      /// each reuse.
      /// </summary>
      internal sealed class PooledConnectionEntry
      {
        private System.DateTime lastUsed;
        public HttpClientComponent connection;
        private long idleTimeout;

        public PooledConnectionEntry(HttpClientComponent client)
        {
          this.connection = client;
          // The idle timeout is fixed at 20 for every entry.
          this.idleTimeout = 20L;
          this.Touch();
        }

        public void Touch()
        {
          // DateTime.Now gives local time.
          this.lastUsed = System.DateTime.Now;
        }
      }
    }

    /// <summary>
    /// Maps known English exception messages to their Japanese translations; any other message is
    /// returned unchanged.
    /// </summary>
    internal class MessageLocalizer : IPathResolver
    {
      private AliasMap<string, string> translations = null;

      protected internal MessageLocalizer()
      {
        translations = new AliasMap<string, string>();
        // The key is the exact English message passed to CreateException by ConfigureUrl, so the
        // translation applies only when that text matches character for character.
        translations.Put("The url must begin with http:// or https://", "URLは http:// または https:// から始まる必要があります。");
      }

      public string ResolvePath(string language, string message)
      {
        string result = message;
        // language must not be null, since Equals is called on it; a translation is used only when
        // the language is Japanese and a non-empty translation exists.
        bool skip = !language.Equals(CultureInitializer.JapaneseLanguage);
        if (!skip)
        {
          string translated = translations.Get(message);
          skip = StringHelper.IsNullOrEmpty(translated);
          if (!skip)
          {
            result = translated;
          }
        }
        return result;
      }

      public static ConnectionException CreateException(string type, string message, params object[] args)
      {
        // Builds the exception with the shared Instance as its resolver, so messages can be
        // translated for the current culture.
        ConnectionException exception = CultureInitializer.CreateException(MessageLocalizer.Instance, type, message, args);
        return exception;
      }

      /// <summary>
      /// A public, mutable static field that is initialized once when the class is first used,
      /// before CreateException reads it.
      /// </summary>
      public static MessageLocalizer Instance = new MessageLocalizer();
    }
}
