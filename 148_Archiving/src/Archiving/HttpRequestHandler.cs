/*
 * Runs one HTTP request at a time on a pooled connection, or through an offline test handler, and
 * gathers the response status, headers, cookies, body traces and errors. The public Send methods
 * go through ExecuteRequest, which wraps PerformRequest in an activity and always clears both
 * sinks and releases the connection afterwards. PerformRequest configures the client once per
 * connection (EnsureClient, then InitializeClient), chooses the verb and body, and sends. The
 * internal methods take status, header, cookie, data, redirect and certificate events. Each
 * forwards to whichever sink is set, records state, feeds the redacted traces, and turns bad
 * responses into pendingError or statusError. PerformRequest throws those after the send, so the
 * sinks and form fields must be set before each Send.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Archiving
{
  internal class HttpRequestHandler
  {
    /// <summary>
    /// Created only when options.TE() returns non-null; it receives the content type in
    /// FinishTransfer and every data slice in ProcessData.
    /// </summary>
    private TokenPersister tokenPersister;
    /// <summary>
    /// When set, PerformRequest takes the offline path instead of the pooled client; ResetState
    /// drops it.
    /// </summary>
    private OfflineTestHandler offlineHandler;
    /// <summary>
    /// Only filled on the offline path; RedactBody uses it there in place of the client's request
    /// content type.
    /// </summary>
    private string requestContentType;
    /// <summary>
    /// Verb passed to settings.aO when error details are built; "upload" is replaced with the
    /// configured upload verb.
    /// </summary>
    private string requestMethod;
    private MetadataStatement activity;
    /// <summary>
    /// The pool entry in use. The client comes from session.SetOwner, and ReleaseConnection nulls
    /// both together.
    /// </summary>
    private ConnectionSession session = null;
    private StoreHandleProxy client = null;
    /// <summary>
    /// Built with this handler. It is the owner given to the pooled session and the writer given to
    /// the offline handler, and it also carries the per-request deadline.
    /// </summary>
    private TimedBufferWriter writer = null;
    /// <summary>
    /// The primary and secondary sinks are exclusive through UsePrimarySink/UseSecondarySink and
    /// are cleared after every request.
    /// </summary>
    private BufferWriterBase primarySink = null;
    private AlternateResponseSink secondarySink = null;
    /// <summary>
    /// Starts as the shared null validator; ConfigureCertificates replaces it once a client is
    /// initialised.
    /// </summary>
    private AuthenticationHandler certificateValidator = NullCertificateValidator.Instance;
    /// <summary>
    /// Charset used to encode body text and form fields, and to decode the multipart boundary.
    /// </summary>
    private string charset = "utf-8";
    /// <summary>
    /// Body text is used only when requestBodyBytes is null; form fields are used only when the
    /// text is null or empty.
    /// </summary>
    private string requestBodyText = null;
    private byte[] requestBodyBytes = null;
    /// <summary>
    /// Redaction of request and response trace bodies; copied from settings in
    /// ConfigureCertificates and skipped for binary traces.
    /// </summary>
    private bool redactRequestBody = false;
    private bool redactResponseBody = false;
    /// <summary>
    /// Delimiter bytes written at the start of every multipart body and after each field.
    /// </summary>
    private static byte[] boundary = new byte[] {45, 45, 35, 35, 35, 35, 67, 68, 97, 116, 97, 46, 73, 72, 116, 116, 112, 83, 101, 114, 118, 105, 99, 101, 46, 66, 111, 117, 110, 100, 97, 114, 121, 46, 67, 68, 97, 116, 97, 46, 73, 72, 116, 116, 112, 83, 101, 114, 118, 105, 99, 101, 35, 35, 35, 35};
    /// <summary>
    /// Appended between the fields and the closing dashes of BuildMultipartUpload, but only when
    /// non-empty.
    /// </summary>
    private byte[] multipartTail = new byte[0];
    /// <summary>
    /// Form fields added through AddFormField; this class only adds to the list, so the fields
    /// carry over to later requests on the same handler.
    /// </summary>
    private System.Collections.Generic.IList<HttpRequestHandler.FormField> formFields = new ItemList2<HttpRequestHandler.FormField>();
    /// <summary>
    /// Process-wide counter behind NextRequestId, guarded by idLock.
    /// </summary>
    private static int nextRequestId = 0;
    private static object idLock = new object();
    private SecretRedactor requestRedactor = null;
    private SecretRedactor responseRedactor = null;
    /// <summary>
    /// Status codes whose response bodies are traced even when response body logging is suppressed.
    /// </summary>
    private ItemList2<string> alwaysLoggedStatusCodes = null;
    private ConnectionLogger logger = null;
    private static object syncLock = new object();
    /// <summary>
    /// Null means not configured; only an explicit true suppresses tracing of the request or
    /// response body.
    /// </summary>
    private System.Nullable<bool> suppressRequestBody = default(System.Nullable<bool>);
    private System.Nullable<bool> suppressResponseBody = default(System.Nullable<bool>);
    /// <summary>
    /// Number from NextRequestId, used as the message tag on every request and response log entry.
    /// </summary>
    private string requestId = null;
    private string nodeName = null;
    private string sessionName = null;
    /// <summary>
    /// Exist only when level 3 logging is on; each buffers body bytes until they are flushed to the
    /// log.
    /// </summary>
    private HttpRequestHandler.TraceBuffer requestTrace = null;
    private HttpRequestHandler.TraceBuffer responseTrace = null;
    private bool dedicatedConnection = false;
    private ResponseSettings settings = null;
    /// <summary>
    /// When true, the trace is written as hex and body redaction is skipped for that direction.
    /// </summary>
    private bool requestTraceBinary = false;
    private bool responseTraceBinary = false;
    private string statusText = "";
    private string httpVersion = "1.1";
    private int statusCode = 0;
    /// <summary>
    /// Response cookies by name; a name seen twice holds a CookieCollection instead of a string.
    /// </summary>
    private ConnectionSettings responseCookies = new ConnectionSettings();
    /// <summary>
    /// Response headers keyed by lower-cased name; repeated headers are joined with commas.
    /// </summary>
    private ConnectionSettings responseHeaders = new ConnectionSettings();
    /// <summary>
    /// Cleared during intermediate 401 rounds so that challenge responses do not reach the sinks;
    /// every non-401 status sets it again.
    /// </summary>
    private bool forwardEvents = true;
    private byte[] serverCertificate = null;
    private string certificateIssuer = "";
    private string certificateSubject = "";
    /// <summary>
    /// Shared across instances and filled once, the first time logging is configured.
    /// </summary>
    private static byte[] redactedNotice = null;
    /// <summary>
    /// Set from the response handler in FinishTransfer or from the offline status check; any
    /// non-empty value ends up in ThrowRequestError.
    /// </summary>
    private string errorMessage = null;
    private ResponseHandler responseHandler = null;
    private bool hasErrorResponse = false;
    /// <summary>
    /// pendingError is thrown before statusError at the end of PerformRequest; both are reset at
    /// the start of each request.
    /// </summary>
    private LogException pendingError = null;
    private LogException statusError = null;
    /// <summary>
    /// Set once the request line has been logged, so the error path in PerformRequest does not log
    /// it again.
    /// </summary>
    private bool requestLogged = false;
    /// <summary>
    /// Set by EvaluateResponse so that the response is judged once; redirects and auth retries
    /// clear it so the next response is judged too.
    /// </summary>
    private bool responseHandled = false;
    /// <summary>
    /// When set, ReleaseConnection removes the session from the pool instead of returning it;
    /// ExecuteRequest resets it per request.
    /// </summary>
    private bool discardConnection = false;
    private bool responseHeadersLogged = false;
    /// <summary>
    /// Headers collected from offline test responses and requests, used in logs when the client
    /// reports no headers.
    /// </summary>
    private HtmlWriter offlineResponseHeaders = new HtmlWriter();
    private HtmlWriter offlineRequestHeaders = new HtmlWriter();
    /// <summary>
    /// Counts 401 responses in a row; HandleResponseStatus increments it, and SetStatus and
    /// ForwardProgress reset it.
    /// </summary>
    private int authRetries = 0;

    /**
     * Class Constructor
    */
    public HttpRequestHandler(ResponseSettings options) : this(options, options.Vf())
    {
    }

    /// <summary>
    /// Takes a request id and picks at most one helper: a token persister when options.TE() is
    /// non-null, otherwise possibly the offline handler. No client is created here; that waits for
    /// the first request.
    /// </summary>
    public HttpRequestHandler(ResponseSettings options, bool dedicated)
    {
      writer = new TimedBufferWriter(this);
      settings = options;
      dedicatedConnection = dedicated;
      requestId = NextRequestId();

      if (options.TE() != null)
      {
        this.tokenPersister = new TokenPersister(options.TE());
      }
      else if (!StringUtil.lS(options.gD()))
      {
        offlineHandler = new OfflineTestHandler(options);
      }

      logger = options.TY();
    }

    /// <summary>
    /// Releases whichever helpers exist, each on its own. The fields keep their references, so the
    /// helpers are not recreated afterwards.
    /// </summary>
    public void ReleaseAuthenticators()
    {
      if (client != null)
      {
        client.yp();
      }

      if (offlineHandler != null)
      {
        this.offlineHandler.Interrupt();
      }

      if (tokenPersister != null)
      {
        this.tokenPersister.A();
      }
    }

    public void SendGetRequest()
    {
      ExecuteRequest("get");
    }

    /// <summary>
    /// The method name picks the verb and body handling in PerformRequest; matches include get,
    /// head, post, put, patch, delete and upload.
    /// </summary>
    public void SendRequest(String method)
    {
      ExecuteRequest(method);
    }

    /// <summary>
    /// The value is stored as a string here; FormField also holds byte arrays, which both encoders
    /// handle on their own.
    /// </summary>
    public void AddFormField(String name, String value)
    {
      formFields.Add(new HttpRequestHandler.FormField(name, value));
    }

    /// <summary>
    /// The client is nulled before ReleaseConnection, but the release only checks session, so the
    /// pooled session is still returned or removed. Without the offline handler, later requests
    /// take the pooled path.
    /// </summary>
    public void ResetState()
    {
      primarySink = null;
      secondarySink = null;
      this.offlineHandler = null;
      client = null;

      ReleaseConnection();
    }

    /**
     *  Retrieves information about the current HTTP response.
     */
    public ErrorReport.ErrorReportBuilder BuildErrorDetails(bool includeStatus)
    {
      ErrorReport.ErrorReportBuilder builder = settings.aO(this.requestMethod);

      if (includeStatus && statusCode != 0)
      {
        builder.AddDetailIfNotNull("http.status_code", statusCode + "");
        builder.AddDetailIfNotNull("exception.code", statusCode + "");
        int rc = HttpFailure.MapErrorCode(statusCode, -1);
        if (rc != -1)
        {
          builder.SetCode(rc);
        }
      }

      return builder;
    }

    public ErrorReport.ErrorReportBuilder GetErrorDetails()
    {
      ErrorReport.ErrorReportBuilder builder = BuildErrorDetails(true);
      return builder;
    }

    /// <summary>
    /// Returns the live map. Each pooled request replaces the field with a new map, so a reference
    /// taken earlier keeps the older cookies.
    /// </summary>
    public ConnectionSettings GetResponseCookies()
    {
      ConnectionSettings cookies = responseCookies;
      return cookies;
    }

    public string GetContentType()
    {
      // AddResponseHeader stores names lower-cased, so this lookup matches any casing of the
      // header as received; a missing or non-string value gives null.
      object contentType = responseHeaders.O("content-type");

      if (contentType is string)
      {
        return (string) contentType;
      }
      else
      {
        return null;
      }
    }

    public string GetRequestBody()
    {
      string body;
      // Form encoding takes over only when the text is null or empty. For example, text "" with
      // fields a and b gives "a=…&b=…", and text "x" ignores the fields.
      if ((requestBodyText == null || requestBodyText.Equals("")) && formFields != null && formFields.Count > 0)
      {
        body = EncodeFormFields(formFields);
      }
      else
      {
        body = requestBodyText;
      }

      return body;
    }

    public void SetRequestBodyText(string text)
    {
      requestBodyText = text;
    }

    public void SetRequestBodyBytes(byte[] data)
    {
      requestBodyBytes = data;
    }

    public void UsePrimarySink(BufferWriterBase sink)
    {
      primarySink = sink;
      secondarySink = null;
    }

    public void UseSecondarySink(AlternateResponseSink sink)
    {
      primarySink = null;
      secondarySink = sink;
    }

    /**
     *  Configure connection object based on authentication type
     */
    private void ConfigureAuthentication(ResponseSettings options)
    {
      // Becomes true only in the Kerberos branch when an SPN is configured; it gates the realm
      // suffix on the user and the Kerberos diagnostic log.
      bool hasSpn = false;
      String authType = options.Va();
      bool ntlm2 = !options.ga();
      this.client.gB("UseNTLMv2=" + ntlm2);
      if (!StringUtil.lS(options.b()))
      {
        if (StringUtil.Nu(options.b(), "basic"))
        {
          this.client.dT(0);
        }
        else if (StringUtil.Nu(options.b(), "digest"))
        {
          this.client.dT(1);
        }
        else if (StringUtil.Nu(options.b(), "none"))
        {
          this.client.dT(3);
        }
        else if (StringUtil.Nu(options.b(), "ntlm"))
        {
          // For NTLM, when the session needs negotiation and pre-authentication was requested, a
          // non-empty client K() value is emptied and PreAuthenticate is turned off.
          if (session.NeedsNegotiation() && options.Pe("PreAuthenticate=true"))
          {
            if (!StringUtil.lS(this.client.K()))
            {
              this.client.Wi("");
              this.client.gB("PreAuthenticate=false");
            }
          }

          this.client.dT(4);
        }
        else if (StringUtil.Nu(options.b(), "negotiate") || StringUtil.Nu(options.b(), "kerberos"))
        {
          this.client.dT(5);

          if (!StringUtil.lS(options.gf()))
          {
            hasSpn = true;
          }

          KerberosHelper kerberos = new KerberosHelper();

          // A configured realm wins; otherwise the Kerberos helper supplies one. A lookup failure
          // is logged at level 1 and leaves the realm null.
          String kdefault_realm = null;
          if (!StringUtil.lS(options.gu()))
          {
            kdefault_realm = options.gu();
          }
          else
          {
            try
            {
              kdefault_realm = kerberos.nV();
            }
            catch (System.Exception e)
            {
              if (this.logger != null)
              {
                this.logger.dd(1, LogEntry.HttpKerberos.WithNode(this.nodeName).WithSession(this.sessionName), "Parse krb5conf Realm failed. Exception: {0}", StringUtil.Bl(e));
              }
            }
          }

          if (!StringUtil.lS(kdefault_realm))
          {
            if (hasSpn && !StringUtil.lS(authType) && authType.IndexOf('@') < 0)
            {
              authType = authType + "@" + kdefault_realm;
            }
          }

          // A configured KDC wins; otherwise the first KDC the helper lists for the realm is used.
          // If the lookup throws, the list stays empty and no KDC is set.
          String kdc = null;
          if (!StringUtil.lS(options.gw()))
          {
            kdc = options.gw();
          }
          else
          {
            ItemList2<String> kdcs = new ItemList2<String>();
            try
            {
              kdcs = kerberos.q(kdefault_realm);
            }
            catch (Exception e)
            {
              if (this.logger != null)
              {
                this.logger.dd(1, LogEntry.HttpKerberos.WithNode(this.nodeName).WithSession(this.sessionName), "Parse krb5conf KDC failed. Exception: {0}", StringUtil.Bl(e));
              }
            }

            if (kdcs.GetLength() > 0)
            {
              kdc = kdcs.GetItem(0);
            }
          }

          if (!StringUtil.lS(kdc))
          {
            if (this.logger != null)
            {
              this.logger.dd(2, LogEntry.HttpKerberos.WithNode(this.nodeName).WithSession(this.sessionName), "KDC for Realm {0}: {1}", kdefault_realm, kdc);
            }
            // Splits "host:port" on ':'. "kdc.corp.local:750" gives host "kdc.corp.local" and
            // whatever StringUtil.Nc yields for "750", with 88 as its fallback. A bare host keeps
            // 88, and three or more pieces keep only the first piece and port 88.
            int port = 88;
            String zone = null;
            String[] sKDC = StringUtil.WI(kdc, ":");
            if (sKDC.Length == 2)
            {
              zone = sKDC[0].Trim();
              port = StringUtil.Nc(sKDC[1].Trim(), 88);
            }
            else
            {
              zone = sKDC[0].Trim();
            }

            this.client.gB("KerberosKDC=" + zone);
            this.client.gB("KerberosKDCPort=" + port);
          }

          if (!StringUtil.lS(options.gC()))
          {
            this.client.gB("KerberosServiceRealm=" + options.gC());
          }

          if (!StringUtil.lS(options.gZ()))
          {
            if (this.logger != null)
            {
              this.logger.dd(2, LogEntry.HttpKerberos.WithNode(this.nodeName).WithSession(this.sessionName), "KDC for Realm {0}: {1}", options.gC(), options.gZ());
            }

            // The TGS KDC string is split the same way as the KDC above, with the same fallback
            // port 88.
            String[] sKDC = StringUtil.WI(options.gZ(), ":");
            int port = 88;
            String zone = null;
            if (sKDC.Length == 2)
            {
              zone = sKDC[0].Trim();
              port = StringUtil.Nc(sKDC[1].Trim(), 88);
            }
            else
            {
              zone = sKDC[0].Trim();
            }

            this.client.gB("KerberosTGSKDCHost=" + zone);
            this.client.gB("KerberosTGSKDCPort=" + port);
          }

          // When TV() gives nothing, options.eN receives the helper's value, and the next check
          // reads TV() again.
          if (StringUtil.lS(options.TV()))
          {
            options.eN(kerberos.nd());
          }

          if (!StringUtil.lS(options.TV()))
          {
            this.client.gB("KerberosEncryptionTypes=" + options.TV());
          }

          if (options.Tb())
          {
            this.client.gB("KerberosUseTCP=True");
          }

          // Built only when an SPN is set and level 2 Kerberos logging is on. It names the
          // credential source that applies (the KRB5CCNAME cache when it matches Tg(), then the
          // Tg() file, then a keytab, otherwise "Password") and never writes the password itself.
          if (hasSpn && this.logger != null && this.logger.Wh(2, LogEntry.HttpKerberos))
          {
            HtmlWriter kl = new HtmlWriter();
            kl.pF("[Kerberos Log] ");
            kl.pF("KerberosUser: ").pF(authType).pF(", ").pF("Kerberos AuthType: ");

            bool ccachePresent = false;
            String keyTabCache = null;
            try
            {
              keyTabCache = System.Environment.GetEnvironmentVariable("KRB5CCNAME");
            }
            catch (System.Exception e)
            {
              kl.pF(StringUtil.Bl(e));
            }

            if (!StringUtil.lS(keyTabCache) && StringUtil.Nu(keyTabCache, options.Tg()))
            {
              if (StringUtil.TW(keyTabCache))
              {
                kl.pF("Credentials Cache File [").pF(keyTabCache).pF("], ");
                ccachePresent = true;
              }
              else
              {
                this.logger.dd(2, LogEntry.HttpKerberos.WithNode(this.nodeName).WithSession(this.sessionName), "The credentials cache file specified by the KRB5CCNAME environment variable does not exist.");
              }
            }

            if (!ccachePresent)
            {
              bool cFound = false;
              if (!StringUtil.lS(options.Tg()))
              {
                if (StringUtil.TW(options.Tg()))
                {
                  kl.pF("Credentials Cache File [").pF(options.Tg()).pF("], ");
                  cFound = true;
                }
                else
                {
                  this.logger.dd(2, LogEntry.HttpKerberos.WithNode(this.nodeName).WithSession(this.sessionName), "The credentials cache file specified by the KerberosTicketCache property does not exist.");
                }
              }

              if (!cFound && !StringUtil.lS(options.TT()))
              {
                kl.pF("Keytab File [").pF(options.TT()).pF("], ");
              }
              else
              {
                kl.pF("Password").pF(" ");
              }
            }

            if (!StringUtil.lS(options.gC()))
            {
              kl.pF("KerberosServiceSPN: ").pF(options.gf() + "@" + options.gC()).pF(", ");
            }
            else
            {
              kl.pF("KerberosServiceSPN: ").pF(options.gf() + "@" + kdefault_realm).pF(", ");
            }

            if (!StringUtil.lS(options.TV()))
            {
              kl.pF("Kerberos encryption types: " + options.TV());
            }

            this.logger.dd(2, LogEntry.HttpKerberos.WithNode(this.nodeName).WithSession(this.sessionName), kl.ToString());
          }

          // GSS_C_INTEG_FLAG (2) + GSS_C_CONF_FLAG (16) + GSS_C_MUTUAL_FLAG (4) + GSS_C_REPLAY_FLAG (8) + GSS_C_SEQUENCE_FLAG (32)
          if (options.TL())
          {
            // 62 is the sum of the five flags listed above (2+16+4+8+32). It is placed 20 bytes
            // into the 24-byte buffer, after 16 at offset 0.
            HtmlWriter sb = new HtmlWriter();
            byte[] flags = new byte[24];
            StringUtil.dJ(16, flags, 0, 4);
            StringUtil.dJ(62, flags, 4 * 5, 4);
            sb.pF(StringUtil.lo(StringUtil.WP(flags, false), "utf-8"));
            this.client.gB("KerberosGSSChecksum=" + sb.ToString());
            this.client.gB("KerberosAutoRefreshToken=true");
            this.client.gB("useInternalKerberos=true");
          }

          // Every Kerberos configuration ends by forcing pre-authentication and a retry limit of
          // 3.
          this.client.gB("PreAuthenticate=true");
          this.client.gB("KerberosMaxAuthRetryCount=3");
        }
      }

      if (!StringUtil.lS(options.gf()))
      {
        String kfv = options.gf();
        // Only an '@' after the first character triggers the StringHelper.b call over the range 0
        // to that index.
        if (kfv.IndexOf('@') > 0)
        {
          kfv = StringHelper.b(kfv, 0, kfv.IndexOf('@'));
        }

        this.client.gB("KerberosSPN=\"" + kfv + "\"");
      }

      if (!StringUtil.lS(options.Tq()))
      {
        this.client.gB("KerberosToken=\"" + options.Tq() + "\"");
      }

      if (!StringUtil.lS(options.Tg()))
      {
        this.client.gB("KerberosCredentialsCacheFile=\"" + options.Tg() + "\"");
      }

      if (!StringUtil.lS(options.TT()))
      {
        this.client.gB("KerberosKeytabFile=\"" + options.TT() + "\"");
      }

      // A user is passed unless the client's scheme code is 5 while a ticket cache is configured;
      // the password is also held back under code 5 when a keytab is configured.
      if (this.ShouldSetUser(authType, this.client.V(), options))
      {
        this.client.gS(authType);
      }

      if (this.ShouldSetPassword(options.TR(), this.client.V(), options))
      {
        this.client.im(options.TR());
      }
    }

    private bool ShouldSetUser(String authType, int aType, ResponseSettings options)
    {
      return !StringUtil.lS(authType) && (aType != 5 || StringUtil.lS(options.Tg()));
    }

    private bool ShouldSetPassword(String pass, int aType, ResponseSettings options)
    {
      return !StringUtil.lS(pass) && (aType != 5 || (StringUtil.lS(options.Tg()) && StringUtil.lS(options.TT())));
    }

    /// <summary>
    /// Builds fresh request and response redactors from settings. Rule lists are flat pairs, read
    /// two items per step. Node and session names, the client log level, the body suppression flags
    /// and the trace buffers are set only when logging is enabled; trace buffers need level 3.
    /// </summary>
    private void ConfigureLogging(ResponseSettings options)
    {
      this.requestRedactor = new SecretRedactor();
      this.requestRedactor.AddKeys(options.VT());
      ItemList2<string> rules = options.Vb();
      // Items c and c+1 form one rule, so a list of 4 items yields 2 rules.
      for (int c = 0; c < rules.GetLength(); c += 2)
      {
        this.requestRedactor.AddRule(rules.GetItem(c), rules.GetItem(c + 1));
      }

      this.responseRedactor = new SecretRedactor();
      this.responseRedactor.AddKeys(options.VV());
      rules = options.VL();
      for (int c = 0; c < rules.GetLength(); c += 2)
      {
        this.responseRedactor.AddRule(rules.GetItem(c), rules.GetItem(c + 1));
      }

      this.alwaysLoggedStatusCodes = options.Vo();

      if (options.TY() != null && options.TY().Wh(0, LogEntry.HttpGeneral))
      {
        this.nodeName = options.P();
        this.sessionName = options.D();
        // The logger level goes through ToClientLogLevel, so logger level 3 becomes client level
        // 2.
        this.client.gB("LogLevel=" + ToClientLogLevel(logger.dN()));
        if (HttpRequestHandler.redactedNotice == null)
        {
          HttpRequestHandler.redactedNotice = StringUtil.Bh("Request may contain sensitive data and has been redacted.");
        }

        this.suppressRequestBody = options.gR();
        this.suppressResponseBody = options.gP();

        if (options.TY().Wh(3, LogEntry.HttpGeneral))
        {
          this.requestTrace = new HttpRequestHandler.TraceBuffer();
          this.requestTrace.LogCategory = LogEntry.HttpRequest.WithNode(this.nodeName).WithSession(this.sessionName).WithMessage(this.requestId);
          this.responseTrace = new HttpRequestHandler.TraceBuffer();
          this.responseTrace.LogCategory = LogEntry.HttpResponse.WithNode(this.nodeName).WithSession(this.sessionName).WithMessage(this.requestId);

          // The request trace switches to hex when the configured encoding or Content-encoding
          // header is gzip, compress or deflate, or when either content type fails settings.PC.
          // The response trace starts as text, and LogHeaders may switch it once headers arrive.
          if (IsCompressed(options.f()))
          {
            this.requestTrace.Mode = 1;
          }
          else if (IsCompressed(options.PQ("Content-encoding")))
          {
            this.requestTrace.Mode = 1;
          }
          else if (!options.PC(options.w()))
          {
            this.requestTrace.Mode = 1;
          }
          else if (!options.PC(options.PQ("Content-Type")))
          {
            this.requestTrace.Mode = 1;
          }

          this.requestTraceBinary = this.requestTrace.Mode != 0;
          this.responseTraceBinary = this.responseTrace.Mode != 0;
          this.responseHeadersLogged = false;
        }
      }
    }

    /// <summary>
    /// Passes every extra setting to the client except the three security and trace flags handled
    /// elsewhere. UsePlatformHTTPClient=true is not passed here and becomes KeepAlive=True instead.
    /// </summary>
    private void ApplyOtherSettings(ResponseSettings options)
    {
      bool keepAlive = false;
      if (options.n() != null)
      {
        foreach (String p in options.n())
        {
          if (StringUtil.Nu(p, "UsePlatformHTTPClient=true"))
          {
            keepAlive = true;
          }
          else if (!(StringUtil.Nu(p, "UseInternalSecurityAPI=true") || StringUtil.Nu(p, "UseManagedSecurityAPI=true") || StringUtil.Nu(p, "LogHttpErrorTrace=true")))
          {
            client.gB(p);
          }
        }
      }

      if (keepAlive)
      {
        client.gB("KeepAlive=True");
      }
    }

    /// <summary>
    /// Does nothing without a session. After a ClientException, a timeout, or a redirect with
    /// settings.Vu() set, the session is removed from the pool; otherwise it is released for reuse.
    /// </summary>
    private void ReleaseConnection()
    {
      if (session != null)
      {
        ConnectionPoolManager socketClient = ConnectionPoolManager.GetInstance();
        if (this.discardConnection)
        {
          socketClient.Remove(session);
        }
        else
        {
          socketClient.Release(session);
        }

        client = null;
        session = null;
      }
    }

    private void ConfigureProxy(ResponseSettings options)
    {
      // The proxy flag is lower-cased, and a missing value counts as "false", so only a value
      // equal to "true" ignoring case skips the explicit proxy host.
      String useProxy = options.TP();
      if (StringUtil.lS(useProxy))
      {
        useProxy = "false";
      }
      else
      {
        useProxy = useProxy.ToLower();
      }

      if (!StringUtil.lS(options.Ti()) && !useProxy.Equals("true"))
      {
        // Explicit proxy settings apply only when a host Ti() is given and the flag is not "true".
        // Auth scheme names map to 0–5 and modes auto, always, never, tunnel to 0–3; unmatched
        // names pass nothing.
        this.client.K(options.Ti(), options.Ta());

        if (!StringUtil.lS(options.TD()))
        {
          if (StringUtil.Nu(options.TD(), "basic"))
          {
            this.client.dB(0);
          }
          else if (StringUtil.Nu(options.TD(), "digest"))
          {
            this.client.dB(1);
          }
          else if (StringUtil.Nu(options.TD(), "proprietary"))
          {
            this.client.dB(2);
          }
          else if (StringUtil.Nu(options.TD(), "none"))
          {
            this.client.dB(3);
          }
          else if (StringUtil.Nu(options.TD(), "ntlm"))
          {
            this.client.dB(4);
          }
          else if (StringUtil.Nu(options.TD(), "negotiate"))
          {
            this.client.dB(5);
          }
        }

        if (!StringUtil.lS(options.Tu()))
        {
          this.client.iT(options.Tu());
        }

        if (!StringUtil.lS(options.Tx()))
        {
          this.client.ih(options.Tx());
        }

        if (!StringUtil.lS(options.Tj()))
        {
          this.client.gB("ProxyAuthorization=" + options.Tj());
        }

        if (StringUtil.Nu(options.Tf(), "auto"))
        {
          this.client.dN(0);
        }
        else if (StringUtil.Nu(options.Tf(), "always"))
        {
          this.client.dN(1);
        }
        else if (StringUtil.Nu(options.Tf(), "never"))
        {
          this.client.dN(2);
        }
        else if (StringUtil.Nu(options.Tf(), "tunnel"))
        {
          this.client.dN(3);
        }

        if (!StringUtil.lS(options.Tk()))
        {
          this.client.gB("ProxyExceptionsList=" + options.Tk());
        }
      }

      // A "true" flag skips host configuration, turns off proxy read errors and passes true to
      // client.ig.
      if (useProxy.Equals("true"))
      {
        this.client.gB("RaiseProxyReadErrors=false");
        this.client.ig(true);
      }
    }

    private void ConfigureFirewall(ResponseSettings options)
    {
      // Firewall settings apply only when gh() is given; firewall types none, tunnel, socks4 and
      // socks5 map to 0–3.
      if (!StringUtil.lS(options.gh()))
      {
        client.D();

        this.client.WQ(options.gh());
        this.client.Wu(options.go());

        if (!StringUtil.lS(options.gn()))
        {
          this.client.WC(options.gn());
          this.client.WE(options.gL());
        }

        if (StringUtil.Nu(options.gs(), "none"))
        {
          this.client.dl(0);
        }
        else if (StringUtil.Nu(options.gs(), "tunnel"))
        {
          this.client.dl(1);
        }
        else if (StringUtil.Nu(options.gs(), "socks4"))
        {
          this.client.dl(2);
        }
        else if (StringUtil.Nu(options.gs(), "socks5"))
        {
          this.client.dl(3);
        }
      }
    }

    private void ConfigureCharset(ResponseSettings options)
    {
      // The offline test file is checked during client setup, so a bad file fails InitializeClient
      // before any request is sent.
      if (this.offlineHandler != null)
      {
        this.offlineHandler.ValidateFile();
      }

      this.charset = options.o();
    }

    private void ConfigureCertificates(ResponseSettings options)
    {
      if (options.Tn() != null)
      {
        this.client.Wo(options.Tn());
      }

      // The port comes from VE() unless that is -1, in which case StringUtil.BY derives it from
      // VM(). If it is still -1, the VM() text goes into the thrown error. The user defaults to ""
      // and the domain to "*".
      if (!StringUtil.lS(options.Vs()))
      {
        int port = (options.VE() == -1) ? StringUtil.BY(options.VM()) : options.VE();
        string url = options.Vs();
        string user_name = StringUtil.lS(options.Vn()) ? "" : options.Vn();
        string domain = StringUtil.lS(options.VY()) ? "*" : options.VY();

        if (port == -1)
        {
          throw ErrorMessages.CreateRequestFlags(ErrorMessages.CertTypeMessage, options.VM());
        }

        this.client.k(port, url, user_name, domain);
      }

      if (!StringUtil.lS(options.Vh()))
      {
        CertificateEncoder.A(this.client, options.Vh(), this.logger);
      }

      // The validator and both redaction flags are taken from settings here, so they change only
      // when a client is initialised.
      this.certificateValidator = options.TM();
      this.redactRequestBody = options.gq();
      this.redactResponseBody = options.gg();
    }

    private ConnectionSession AcquireSession(ResponseSettings options)
    {
      string user = options.j();
      string store = options.Vs();
      string domain = options.VY();
      // The pool key is built from URL, user, store, domain and M(), so requests that differ in
      // any of them do not share a connection.
      string key = ConnectionPoolManager.BuildPoolKey(options.Vk(), user, store, domain, options.M());

      // Dedicated connections require a user; without one the request fails before the pool is
      // touched.
      if (dedicatedConnection && StringUtil.lS(user))
      {
        throw ErrorMessages.CreateRequestFlags(ErrorMessages.PoolKeyMessage);
      }

      if (dedicatedConnection && secondarySink != null)
      {
        // A dedicated connection used with a secondary sink gets its own key suffix, so it is
        // never shared with primary-sink use.
        key += "-en";
      }

      return ConnectionPoolManager.GetInstance().Acquire(key, dedicatedConnection);
    }

    /// <summary>
    /// Applied before the specific configuration, so later calls override these values. For
    /// example, the 60 passed to gi here is replaced by settings.VD() in InitializeClient, and HTTP
    /// version 1.1 by settings.gk() in PerformRequest.
    /// </summary>
    private void ApplyDefaults(ResponseSettings options)
    {
      this.client.gg(0);

      this.client.gB("FireTransferForProxyAuthErrors=true");

      this.client.gB("SynchronizeEvents=false");

      this.client.gB("InBufferSize=" + options.VP());

      this.client.gB("SSLIncludeCertChain=True");

      if (StringUtil.lS(options.Vi()))
      {
        this.client.gB("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - gzip");
      }
      else
      {
        this.client.gB("UserAgent=" + options.Vi());
      }

      //HTTP version used
      this.client.gB("HTTPVersion=1.1");

      this.client.dS(1);
      this.client.gi(60);

      this.client.gB("AllowNTLMFallback=True");

      // Only a secondary sink turns on ReduceMemoryAllocation.
      this.client.gB("ReduceMemoryAllocation=" + (secondarySink != null));
    }

    /// <summary>
    /// Applies only the platform-client, internal or managed security API, and
    /// HTTP2HeadersWithoutIndexing entries; ApplyOtherSettings applies the rest later.
    /// </summary>
    private void ApplySecurityOptions(ResponseSettings options)
    {
      if (options.n() == null)
      {
        return;
      }
      foreach (String p in options.n())
      {
        if (StringUtil.Nu(p, "UsePlatformHTTPClient=true"))
        {
          this.client.gB("UsePlatformHTTPClient=true");
        }
        else if (StringUtil.Nu(p, "UseInternalSecurityAPI=true"))
        {
          this.client.gB("UseInternalSecurityAPI=true");
        }
        else if (StringUtil.Nu(p, "UseManagedSecurityAPI=true"))
        {
          this.client.gB("UseManagedSecurityAPI=true");
        }
        else if (StringUtil.da(p, "HTTP2HeadersWithoutIndexing=", true))
        {
          this.client.gB(p);
        }
      }
    }

    /// <summary>
    /// Order matters: acquire and own the session, apply security options, defaults, certificates,
    /// authentication, logging, charset and timeout, then proxy, firewall and remaining settings.
    /// When session.HasSettings() is true, the security, proxy, firewall and other-setting steps
    /// are skipped. Any failure is wrapped, and the acquired session stays in the field so the
    /// caller's cleanup can release it.
    /// </summary>
    private void InitializeClient(ResponseSettings options)
    {
      try
      {
        session = this.AcquireSession(options);

        // The pool returns null when no connection can be handed out; that becomes an
        // idle-connection error.
        if (session == null)
        {
          throw ExceptionFactory.CreateBareError(ErrorMessages.CreateBuilder(ErrorMessages.IdleConnectionMessage).Build());
        }

        this.client = session.SetOwner(this.writer);

        bool nativeClient = session.HasSettings();

        if (!nativeClient)
        {
          ApplySecurityOptions(options);
        }

        this.ApplyDefaults(options);

        this.ConfigureCertificates(options);

        this.ConfigureAuthentication(options);
        this.ConfigureLogging(options);
        this.ConfigureCharset(options);

        // Set Timeout.
        this.client.gi(options.VD());

        if (!nativeClient)
        {
          // Set Proxy Properties
          this.ConfigureProxy(options);

          this.ConfigureFirewall(options);

          this.ApplyOtherSettings(options);
        }
      }
      catch (System.Exception e)
      {
        throw ExceptionFactory.WrapException(e);
      }
    }

    /// <summary>
    /// Runs InitializeClient only when no client exists, that is, on the first request or after a
    /// release. The charset and suppression flags read beforehand are applied again after
    /// initialisation, and a null flag keeps the value that initialisation set.
    /// </summary>
    private void EnsureClient()
    {
      if (this.client == null)
      {
        String cs = this.settings.o();
        System.Nullable<bool> requestFlag = this.settings.gR();
        System.Nullable<bool> responseFlag = this.settings.gP();
        this.InitializeClient(this.settings);

        if (!StringUtil.lS(cs))
        {
          this.charset = cs;
        }

        if (requestFlag.HasValue)
        {
          this.suppressRequestBody = requestFlag.Value;
        }

        if (responseFlag.HasValue)
        {
          this.suppressResponseBody = responseFlag.Value;
        }
      }
    }

    /// <summary>
    /// Records method, URL and protocol version on an activity named after the lower-cased method,
    /// and times the request for a level 2 log line. Failures are recorded on the activity and
    /// rethrown wrapped. The finally block ends the activity, clears both sinks and releases the
    /// connection, so callers must set a sink again for every request.
    /// </summary>
    private void ExecuteRequest(String method)
    {
      this.activity = ServiceRegistry.m.G(ProductInfo.x + ".http." + method.ToLower());
      this.activity.ix("http.method", method);
      this.activity.ix("url.full", UriInfo.NormalizeUrl(this.settings.Vk()));
      this.activity.ix("net.protocol.version", this.settings.gk());

      try
      {
        this.activity.A();
        long start = Clock.j();

        // Cleared before each request so that an earlier timeout or redirect does not cause a
        // healthy connection to be dropped.
        this.discardConnection = false; // Reset it to false

        this.PerformRequest(method);

        long end = Clock.j();

        if (this.logger != null)
        {
          this.logger.dd(2, LogEntry.HttpResponse.WithNode(this.nodeName).WithSession(this.sessionName).WithMessage(this.requestId), "Request completed in {0} ms.", end - start);
        }
      }
      catch (System.Exception e)
      {
        this.activity.Sa(e);
        if (e != null)
        {
          throw ExceptionFactory.WrapException(e);
        }
        else
        {
          throw;
        }
      }
      finally
      {
        this.activity.U();

        // Cleanup.
        this.primarySink = null;
        this.secondarySink = null;

        this.ReleaseConnection();
      }
    }

    /// <summary>
    /// Clears all error state, then takes one of two paths. The offline path sends the body to the
    /// offline handler and derives errors from the status it reports. The pooled path configures
    /// the client for this request, picks the verb and body, sends, and throws whatever error
    /// evaluation left behind.
    /// </summary>
    private void PerformRequest(String method)
    {
      this.pendingError = null;
      this.statusError = null;
      this.errorMessage = null;
      this.hasErrorResponse = false;
      this.responseHandler = null;
      if (this.offlineHandler != null)
      {
        try
        {
          // The offline path calls InitializeClient directly rather than EnsureClient, so it takes
          // a pooled session and reconfigures on every request.
          InitializeClient(settings);

          // Set the URL
          client.gh(this.settings.Vk());

          this.requestMethod = method;

          // Upload becomes the configured upload verb, with a multipart body built from the form
          // fields.
          if (StringHelper.w(method, "upload"))
          {
            // Set to POST.
            method = this.settings.Z();

            this.requestMethod = method;

            this.SetRequestBodyBytes(this.BuildMultipartUpload());
          }

          requestLogged = false;
          this.responseHandled = false;

          object body;
          // A stream from V() is appended after any body bytes. Errors while copying are
          // swallowed, so whatever was written before the failure is sent.
          if (this.settings.V() != null && this.requestBodyBytes != null)
          {
            ByteBuffer2 bt = new ByteBuffer2();

            try
            {
              bt.oS(this.requestBodyBytes);
              bt.oS(StringUtil.Ro(this.settings.V()));
            }
            catch (System.Exception)
            {
            }

            body = bt.e();
          }
          else if (this.settings.V() != null)
          {
            body = StringUtil.Ro(this.settings.V());
          }
          else
          {
            // Body bytes override the text or form-encoded body.
            body = this.GetRequestBody();

            if (this.requestBodyBytes != null)
            {
              body = this.requestBodyBytes;
            }
          }

          if (!StringUtil.lS(this.settings.w()))
          {
            requestContentType = this.settings.w();
          }

          this.offlineHandler.HandleRequest(this.writer, method, body);

          if (pendingError != null)
          {
            throw pendingError;
          }

          if (this.statusError != null)
          {
            throw this.statusError;
          }

          // A non-2xx status other than 101 becomes "HTTP protocol error. <code>". With client
          // code 4 or 5 and fewer than 2 auth retries, the request is first replayed once. For
          // example, 500 under code 0 gives "HTTP protocol error. 500" at once.
          if (StringUtil.lS(errorMessage))
          {
            if (statusCode > 0)
            {
              if (!(statusCode / 100 == 2 || statusCode == 101))
              {
                if ((client.V() == 4 || client.V() == 5) && authRetries < 2)
                {
                  this.offlineHandler.HandleRequest(this.writer, method, body);
                  if (StringUtil.lS(errorMessage) && statusCode > 0 && !(statusCode / 100 == 2 || statusCode == 101))
                  {
                    errorMessage = "HTTP protocol error. " + statusCode;
                  }
                }
                else
                {
                  errorMessage = "HTTP protocol error. " + statusCode;
                }
              }
            }
          }

          if (!StringUtil.lS(this.errorMessage))
          {
            ThrowRequestError((System.Exception) null, this.errorMessage);
          }
        }
        finally
        {
          // Runs even when an error is thrown, so the response trace and error message are always
          // finalised on the offline path.
          FinishTransfer(1);
        }
      }
      else
      {
        // Fresh maps for each pooled request; references returned earlier keep the previous
        // values.
        this.responseCookies = new ConnectionSettings();
        this.responseHeaders = new ConnectionSettings();
        this.requestLogged = false;
        this.responseHandled = false;

        this.EnsureClient();
        // Host and scheme come from System.Uri, which throws on a relative or malformed URL before
        // anything is sent.
        SetTargetFromUrl(this.settings.Vk());
        this.client.gh(this.settings.Vk());
        this.client.WY(this.settings.gk());
        this.client.gg(this.settings.VR());

        if (!StringUtil.lS(this.settings.gx()))
        {
          this.client.Wa(this.settings.gx());
        }

        if (this.settings.V() != null)
        {
          this.client.gx((System.IO.Stream) this.settings.V());
        }

        if (this.settings.Vx())
        {
          this.client.gB("UseChunkedEncoding=true");
        }

        this.client.dS(this.settings.gE());
        if (!StringUtil.lS(this.settings.L()))
        {
          this.client.Wi(this.settings.L());
        }

        if (!StringUtil.lS(this.settings.Tw()))
        {
          this.client.iS(this.settings.Tw());
        }

        if (!StringUtil.lS(this.settings.q()))
        {
          this.client.Wm(this.settings.q());
        }

        if (!StringUtil.lS(this.settings.w()))
        {
          this.client.Wh(this.settings.w());
        }

        if (this.settings.s() != null)
        {
          ParamEnumerator names = this.settings.s().G();
          while (names.aT())
          {
            String name = (String) names.aR();
            this.client.D(name, this.settings.s().e(name));
          }
        }

        if ((this.settings.gY() != null) && (0 < this.settings.gY().al()))
        {
          // Each header line ends in "\r\n", and the last two characters are cut. For example, "A:
          // 1\r\nB: 2\r\n" becomes "A: 1\r\nB: 2".
          String fdJ = BuildOtherHeaders();
          this.client.Wp(StringHelper.b(fdJ, 0, fdJ.Length - 2));
        }
        else
        {
          this.client.Wp("");
        }

        // The body falls back to the text encoded with the current charset when no bytes were set.
        var uploadRaw = this.requestBodyBytes;
        if (uploadRaw == null)
        {
          uploadRaw = StringUtil.lR(this.requestBodyText, this.charset);
        }

        // For patch, put and delete the upper-cased verb is set. An empty body is built from the
        // form fields in the format StringUtil.No(f(), "URL") gives.
        if (StringUtil.Nu(method, "patch") || StringUtil.Nu(method, "put") || StringUtil.Nu(method, "delete"))
        {
          this.client.Wx(method.ToUpper());
          String ib = StringUtil.No(this.settings.f(), "URL");
          if (uploadRaw == null || uploadRaw.Length == 0)
          {
            uploadRaw = this.BuildUploadData(ib);
          }

          this.client.id(uploadRaw);
        }
        else if (StringUtil.Nu(method, "get"))
        {
          if (!StringUtil.lS(this.settings.Th()))
          {
            this.client.WF(this.settings.Th());
          }

          if (this.settings.Ts() != null)
          {
            this.client.gJ((System.IO.Stream) this.settings.Ts());
          }

          this.client.Wx("GET");
          // A GET with the gi() flag and a body sends the body, and the method is renamed "POST",
          // so the dispatch below falls to its last branch.
          if (this.settings.gi() && uploadRaw != null)
          {
            this.client.id(uploadRaw);
            method = "POST";
          }
        }
        else if (StringHelper.w(method, "post"))
        {
          String ib = StringUtil.No(this.settings.f(), "URL");
          // The querystring format appends the form fields to the URL, passes that URL to
          // settings.aY and sends a GET. The method string stays "post", so the dispatch uses its
          // last branch.
          if (StringHelper.w(ib, "querystring"))
          {
            String fdJq = this.settings.Vk() + "?" + EncodeFormFields(formFields);
            this.settings.aY(fdJq);
            this.client.gh(fdJq);
            this.client.Wx("GET");
          }
          else
          {
            if (uploadRaw == null || uploadRaw.Length == 0)
            {
              uploadRaw = this.BuildUploadData(ib);
            }

            this.client.Wx("POST");
            this.client.id(uploadRaw);
          }
        }
        else if (StringHelper.w(method, "upload"))
        {
          uploadRaw = this.BuildMultipartUpload();
          this.client.Wx(this.settings.Z());
          this.client.id(uploadRaw);
        }

        if (this.settings.Vj() > 0)
        {
          // The setting is in seconds. For example, Vj() = 30 gives a deadline 30000 ms after now
          // on the writer.
          long deadline = Clock.j() + (this.settings.Vj() * 1000L);
          this.writer.SetTimeout(deadline);
        }

        System.Exception e = null;
        try
        {
          if (StringHelper.w(method, "get"))
          {
            this.client.gQ(this.client.Vq());
          }
          else if (StringHelper.w(method, "head"))
          {
            this.client.gE(this.client.Vq());
          }
          else if (StringHelper.w(method, "put"))
          {
            this.client.gC(this.client.Vq());
          }
          else if (StringHelper.w(method, "delete"))
          {
            // A DELETE with a body or stream goes through the same call as POST with the verb
            // forced to DELETE; without a body it uses the plain delete call.
            if ((uploadRaw != null && uploadRaw.Length > 0) || this.settings.V() != null)
            {
              this.client.Wx("DELETE");
              this.client.gu(this.client.Vq());
            }
            else
            {
              this.client.gN(this.client.Vq());
            }
          }
          else
          {
            this.client.gu(this.client.Vq());
          }
        }
        catch (System.Exception ex)
        {
          // Client-level failures and timeouts leave the connection unusable, so it is marked for
          // removal from the pool.
          if (ex is ClientException || this.writer.IsTimedOut())
          {
            this.discardConnection = true;
          }

          // If the failure came before the request line was logged, it is logged here together
          // with the error.
          if (!this.requestLogged && this.logger != null)
          {
            String response = RedactRequestLine(this.client.Vq());
            this.logger.dd(2, LogEntry.HttpRequest.WithNode(this.nodeName).WithSession(this.sessionName).WithMessage(this.requestId), "{0} {1}. Error: {2}", this.client.bb().ToUpper(), response, StringUtil.Bl(ex));
          }

          if (this.logger != null && this.settings.Pe("LogHttpErrorTrace=true"))
          {
            this.logger.dd(2, LogEntry.HttpRequest.WithNode(this.nodeName).WithSession(this.sessionName).WithMessage(this.requestId), "{0}. HTTP error trace: {1}", this.client.bb().ToUpper(), ex.ToString());
          }

          e = ex;
        }
        finally
        {
          // A response that no callback has judged is judged here, with the exception passed in.
          // On failure the sinks get direction 1 completion, and the transfer is finished unless
          // the status is 401 or 407. Errors are thrown in this order: pendingError, then
          // statusError, then a generic error built from the exception.
          if (!this.responseHandled)
          {
            this.EvaluateResponse(e);
          }

          if (e != null)
          {
            if (primarySink != null)
            {
              primarySink.WriteCount(1);
            }
            else if (secondarySink != null)
            {
              secondarySink.hE(1);
            }

            if (statusCode != 401 && statusCode != 407)
            {
              FinishTransfer(1);
            }
          }

          if (pendingError != null)
          {
            throw pendingError;
          }

          if (this.statusError != null)
          {
            throw this.statusError;
          }

          if (e != null)
          {
            ThrowRequestError(e, null);
          }
        }
      }
    }

    private void SetTargetFromUrl(String url)
    {
      System.Uri f = new System.Uri(url);
      this.client.gl(f.Host);
      this.client.gT(f.Scheme);
    }

    /// <summary>
    /// Runs the request redactor in header mode with the auth header names and no content type.
    /// </summary>
    private String RedactRequestLine(string line)
    {
      string kot = requestRedactor.RedactWith(line, null, SecretRedactor.AuthHeaderNames);

      return kot;
    }

    /// <summary>
    /// Direction 0 uses the request redactor and request content type, and direction 1 uses the
    /// response redactor and response Content-Type. With useContentType false, the auth header
    /// names are passed and no content type. Any other direction returns the text as given.
    /// </summary>
    private String RedactBody(int direction, String text, bool useContentType)
    {
      String contentType = "";
      SecretRedactor rw = null;

      if (direction == 0)
      {
        rw = this.requestRedactor;
        contentType = offlineHandler != null ? this.requestContentType : client.E();
      }
      else if (direction == 1)
      {
        rw = this.responseRedactor;
        contentType = this.GetContentType();
      }

      if (rw != null)
      {
        string[] names = null;
        if (!useContentType)
        {
          contentType = null;
          names = SecretRedactor.AuthHeaderNames;
        }

        text = rw.RedactWith(text, contentType, names);
      }

      return text;
    }

    /// <summary>
    /// Each field becomes CRLF, a Content-Disposition line (with a base64 marker for byte arrays),
    /// a blank line, the value, CRLF, and the boundary decoded in the current charset. The opening
    /// boundary is not included; callers write it first.
    /// </summary>
    private string BuildMultipartFields(IList<HttpRequestHandler.FormField> fields)
    {
      HtmlWriter v = new HtmlWriter();

      foreach (HttpRequestHandler.FormField field in fields)
      {
        string t = "Content-Disposition: form-data; name=\"" + field.Name + "\"\r\n" + (((field.Value is byte[]) ? "Content-Transfer-Encoding: base64\r\n" : "")) + "\r\n";
        v.pF("\r\n");
        v.pF(t);
        v.pF(field.Value is byte[] ? StringUtil.Sl((byte[]) field.Value) : field.Value);
        v.pF("\r\n");
        v.pF(StringUtil.lo(HttpRequestHandler.boundary, this.charset));
      }

      return v.ToString();
    }

    /**
     * Set the upload data.
     */
    private byte[] BuildUploadData(String format)
    {
      byte[] f = null;

      if (StringUtil.Nu(format, "multipartformdata"))
      {
        f = new byte[0];
        int fL = boundary.Length;
        // Insert boundary.
        f = HttpRequestHandler.Resize(f, fL);
        HttpRequestHandler.CopyInto(boundary, f, 0);

        if (this.formFields != null && this.formFields.Count > 0)
        {
          byte[] tb = StringUtil.lR(BuildMultipartFields(this.formFields), this.charset);
          fL = f.Length;
          f = HttpRequestHandler.Resize(f, f.Length + tb.Length);
          HttpRequestHandler.CopyInto(tb, f, fL);
        }

        fL = f.Length;
        f = HttpRequestHandler.Resize(f, fL + 2);
        byte[] dash = new byte[] {(byte) '-', (byte) '-'};
        HttpRequestHandler.CopyInto(dash, f, fL);
        this.SetContentType("multipart/form-data; boundary=\"####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####\"");
      }
      else
      {
        f = StringUtil.lR(EncodeFormFields(formFields), this.charset);
      }

      return f;
    }

    /// <summary>
    /// The content type is set first, which requires an initialised client. The body is the
    /// boundary, then the fields, then any multipartTail, then "--".
    /// </summary>
    private byte[] BuildMultipartUpload()
    {
      this.SetContentType("multipart/form-data; boundary=\"####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####\"");
      byte[] f = new byte[0];
      int fL = HttpRequestHandler.boundary.Length;
      // Insert boundary.
      f = HttpRequestHandler.Resize(f, fL);
      HttpRequestHandler.CopyInto(HttpRequestHandler.boundary, f, 0);

      if (this.formFields != null && this.formFields.Count > 0)
      {
        byte[] tb = StringUtil.lR(BuildMultipartFields(this.formFields), this.charset);
        fL = f.Length;
        f = HttpRequestHandler.Resize(f, f.Length + tb.Length);
        HttpRequestHandler.CopyInto(tb, f, fL);
      }

      if (this.multipartTail != null && this.multipartTail.Length > 0)
      {
        fL = f.Length;
        f = HttpRequestHandler.Resize(f, f.Length + this.multipartTail.Length);
        HttpRequestHandler.CopyInto(this.multipartTail, f, fL);
      }

      fL = f.Length;
      f = HttpRequestHandler.Resize(f, fL + 2);
      byte[] dash = new byte[] {(byte) '-', (byte) '-'};
      HttpRequestHandler.CopyInto(dash, f, fL);

      return f;
    }

    /// <summary>
    /// Written to both client and settings, so later requests read this content type back from
    /// settings.w().
    /// </summary>
    private void SetContentType(string contentType)
    {
      this.client.Wh(contentType);
      this.settings.Pj(contentType);
    }

    /// <summary>
    /// Writes one "name: value\r\n" line per header. A value flagged by StringUtil.lS is written as
    /// two double-quote characters.
    /// </summary>
    private string BuildOtherHeaders()
    {
      HtmlWriter fdJ = new HtmlWriter();
      ParamEnumerator v = this.settings.gY().aS();
      while (v.aT())
      {
        String name = (String) v.aR();
        String dZ = (String) this.settings.gY().O(name);
        fdJ.pF(name);
        fdJ.pF(": ");
        if (StringUtil.lS(dZ))
        {
          fdJ.pF("\"\"");
        }
        else
        {
          fdJ.pF(dZ);
        }

        fdJ.pF("\r\n");
      }

      return fdJ.ToString();
    }

    /// <summary>
    /// Collects up to 8192 body bytes before logging them. Mode 1 logs hex, any other mode logs
    /// decoded text; Used marks how many bytes are valid.
    /// </summary>
    internal sealed class TraceBuffer
    {
      public CertificateInfo LogCategory;
      public byte[] Buffer = new byte[8192];
      public int Used = 0;
      public int Mode = 0;

      public void LogRemainder(int level, ConnectionLogger logger)
      {
        if (logger == null || !logger.Wh(level, this.LogCategory))
        {
          return;
        }

        HtmlWriter fb = new HtmlWriter();
        if (this.Mode == 1)
        {
          fb.pF(this.FormatHex(this.Buffer, 0, this.Used));
        }
        else
        {
          fb.pF(StringUtil.Wa(this.Buffer, 0, this.Used));
        }
        logger.dd(level, this.LogCategory, fb.ToString());
      }

      public void LogSlice(int level, ConnectionLogger logger, byte[] data, int offset, int length)
      {
        if (logger == null || !logger.Wh(level, this.LogCategory))
        {
          return;
        }

        HtmlWriter fb = new HtmlWriter();
        if (this.Mode == 1)
        {
          fb.pF(this.FormatHex(data, offset, length));
        }
        else
        {
          fb.pF(StringUtil.Wa(data, offset, length));
        }
        logger.dd(level, this.LogCategory, fb.ToString());
      }

      public void LogRaw(int level, ConnectionLogger logger, byte[] data, int offset, int length)
      {
        if (logger == null || !logger.Wh(level, this.LogCategory))
        {
          return;
        }

        HtmlWriter fb = new HtmlWriter();
        fb.pF(StringUtil.Wa(data, offset, length));
        logger.dd(level, this.LogCategory, fb.ToString());
      }

      /// <summary>
      /// Writes two-digit uppercase hex, each followed by a space, and breaks the line after every
      /// 16 bytes. For example, 20 bytes give one line of 16 and a second line of 4.
      /// </summary>
      private string FormatHex(byte[] data, int start, int end)
      {
        HtmlWriter d = new HtmlWriter("\r\n");
        int i = start;
        int h = 0;
        while (i < end)
        {
          if (h >= 16)
          {
            d.pF("\r\n");
            h = 0;
          }

          d.pF(data[i].ToString("X02")).pF(" ");
          h++;
          i++;
        }

        string s = d.ToString();
        return s;
      }
    }

    /// <summary>
    /// Status lines reach the sinks only while forwardEvents is set, but the status is always
    /// recorded and the auth retry count cleared.
    /// </summary>
    internal void SetStatus(int code, string description)
    {
      if (this.forwardEvents)
      {
        if (this.primarySink != null)
        {
          this.primarySink.WriteStatusLine(code, description);
        }

        if (this.secondarySink != null)
        {
          this.secondarySink.dk(code, description);
        }
      }

      this.statusCode = code;
      this.statusText = description;
      this.authRetries = 0; // Clear the auth retries.
    }

    internal void ForwardEvent(string name, int code, string description)
    {
      if (this.forwardEvents)
      {
        if (this.primarySink != null)
        {
          this.primarySink.WriteHeader(name, code, description);
        }

        if (this.secondarySink != null)
        {
          this.secondarySink.u(name, code, description);
        }
      }
    }

    internal void ForwardProgress(int code, string description)
    {
      if (this.forwardEvents)
      {
        if (this.primarySink != null)
        {
          this.primarySink.WriteTrailer(code, description);
        }

        if (this.secondarySink != null)
        {
          this.secondarySink.dR(code, description);
        }
      }

      this.authRetries = 0; // Clear the auth retries.
    }

    /// <summary>
    /// The code and description are always added to the activity as "[code] description". They
    /// replace the stored status only when StringUtil.WB() returns false.
    /// </summary>
    internal void ForwardTrace(int code, String description)
    {
      if (this.activity != null)
      {
        this.activity.So("[" + code + "] " + description);
      }

      if (this.forwardEvents)
      {
        if (this.primarySink != null)
        {
          this.primarySink.WriteRaw(code, description);
        }

        if (this.secondarySink != null)
        {
          this.secondarySink.dT(code, description);
        }
      }

      if (!StringUtil.WB())
      {
        this.statusCode = code;
        this.statusText = description;
      }
    }

    /// <summary>
    /// In offline mode a prefixed name is stripped and recorded for logging. Request-prefixed
    /// headers are then kept out of the header map, while response-prefixed ones are stored. Sinks
    /// see the stripped name. Set-Cookie is never stored here because cookies arrive through
    /// AddResponseCookie.
    /// </summary>
    internal void AddResponseHeader(String name, String value)
    {
      bool cookieHeader = true;

      if (this.offlineHandler != null)
      {
        if (name.StartsWith("HttpOfflineTestResponseHeaders:"))
        {
          name = StringHelper.e(name, "HttpOfflineTestResponseHeaders:".Length);
          this.offlineResponseHeaders.pF(name).pF(": ").pF(value).pF("\r\n");
        }
        else if (name.StartsWith("HttpOfflineTestRequestHeaders:"))
        {
          cookieHeader = false;
          name = StringHelper.e(name, "HttpOfflineTestRequestHeaders:".Length);
          this.offlineRequestHeaders.pF(name).pF(": ").pF(value).pF("\r\n");
        }
      }

      if (this.forwardEvents)
      {
        if (this.primarySink != null)
        {
          this.primarySink.WriteField(name, value);
        }

        if (this.secondarySink != null)
        {
          this.secondarySink.dl(name, value);
        }
      }

      if (!StringUtil.Nu(name, "Set-Cookie"))
      {
        if (cookieHeader)
        {
          // Repeated headers are joined. For example, "Via: a" then "Via: b" stores "a,b" under
          // "via".
          if (this.responseHeaders.ContainsKey(name.ToLower()))
          {
            value = this.responseHeaders.O(name.ToLower()) + "," + value;
          }

          this.responseHeaders.V(name.ToLower(), value);
        }
      }
    }

    /// <summary>
    /// Sinks see the redirect first and may set cancel[0]. When client.O() returns 1, the redirect
    /// is cancelled and the headers and cookies collected so far are cleared. The trace is reset
    /// for the next hop.
    /// </summary>
    internal void BeginResponse(string location, bool[] cancel)
    {
      if (this.forwardEvents)
      {
        if (this.primarySink != null)
        {
          this.primarySink.WriteFlags(location, cancel);
        }

        if (this.secondarySink != null)
        {
          this.secondarySink.dS(location, cancel);
        }
      }

      if (this.client.O() == 1)
      {
        cancel[0] = true;
        this.responseHeaders.Clear();
        this.responseCookies.Clear();
      }

      this.LogRedirect(location, cancel);
      // Settings can require a fresh connection after any redirect, so the current one is marked
      // for removal.
      if (this.settings.Vu())
      {
        this.discardConnection = true;
      }
    }

    internal void AddResponseCookie(String name, String value, String expires, String domain, String path, bool secure)
    {
      if (this.forwardEvents)
      {
        if (this.primarySink != null)
        {
          this.primarySink.WriteRecord(name, value, expires, domain, path, secure);
        }

        if (this.secondarySink != null)
        {
          this.secondarySink.W(name, value, expires, domain, path, secure);
        }
      }

      this.StoreCookie(name, value, expires, domain, path, secure);
    }

    /// <summary>
    /// Hides authentication rounds from the sinks. With client code 1 only the first 401 in a row
    /// is hidden, and with codes 4 or 5 the first two. For example, under code 4, a third 401 in a
    /// row has authRetries 3 and is forwarded. Any other status forwards again.
    /// </summary>
    internal void HandleResponseStatus(String version, int code, String description)
    {
      if (this.activity != null)
      {
        this.activity.ix("http.response.status_code", code + "");
      }

      if (code == 401)
      {
        this.authRetries++;

        if (this.client.V() == 1)
        {
          if (this.authRetries > 1)
          {
            this.forwardEvents = true;
          }
          else
          {
            this.forwardEvents = false;
          }
        }
        else if (this.client.V() == 4 || this.client.V() == 5)
        {
          if (this.authRetries > 2)
          {
            this.forwardEvents = true;
          }
          else
          {
            this.forwardEvents = false;
          }
        }
        else
        {
          this.forwardEvents = true;
        }
      }
      else
      {
        this.forwardEvents = true;
      }

      if (this.forwardEvents)
      {
        if (this.primarySink != null)
        {
          this.primarySink.WriteEntry(version, code, description);
        }

        if (this.secondarySink != null)
        {
          this.secondarySink.J(version, code, description);
        }
      }

      this.httpVersion = version;
      this.statusCode = code;
      this.statusText = description;
    }

    internal void NotifyRequestProgress(int direction)
    {
      if (this.forwardEvents)
      {
        if (this.primarySink != null)
        {
          this.primarySink.WriteCode(direction);
        }

        if (this.secondarySink != null)
        {
          this.secondarySink.hC(direction);
        }
      }

      LogHeaders(direction);
    }

    /// <summary>
    /// Direction 0 logs the request line at level 2 and, at level 3, connection reuse, auth scheme,
    /// user, masked password, Kerberos log and sent headers. Direction 1 logs the status line and
    /// redacted response headers at level 3. Both reset their trace buffer. The response trace
    /// switches to hex when the response content type fails settings.PC.
    /// </summary>
    private void LogHeaders(int direction)
    {
      if (this.logger != null)
      {
        if (direction == 0)
        {
          if (this.requestTrace != null)
          {
            this.requestTrace.Used = 0;
          }

          String response = RedactRequestLine(client.Vq());
          this.logger.dd(2, LogEntry.HttpRequest.WithNode(this.nodeName).WithSession(this.sessionName).WithMessage(this.requestId), "{0} {1}", this.client.bb().ToUpper(), response);
        }
        else
        {
          if (this.responseTrace != null)
          {
            this.responseTrace.Used = 0;

            if (!this.settings.PC(this.GetContentType()))
            {
              this.responseTrace.Mode = 1;
              this.responseTraceBinary = true;
            }
          }

          this.responseHeadersLogged = false;
        }

        if (direction == 0)
        {
          if (this.logger.Wh(3, LogEntry.HttpRequest))
          {
            HtmlWriter fb = new HtmlWriter();
            fb.pF("[");
            if (session.IsOpen())
            {
              fb.pF("Reused");
            }
            else
            {
              fb.pF("New");
            }
            fb.pF("]\r\n[HTTP Headers]\r\n");
            fb.pF("HTTP Auth Scheme: ").pF((object) client.V());
            fb.pF("\r\nUser: ").pF(client.VW());
            fb.pF("\r\nPassword: ").pF(StringUtil.Wg(client.bE(), ".", "*")).pF("\r\n");

            if (client.V() == 4 && (StringUtil.lS(client.VW()) && StringUtil.lS(client.bE())))
            {
              fb.pF("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
              if (statusCode == 401)
              {
                fb.pF("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
              }
            }

            if (client.V() == 5)
            {
              fb.pF("\r\nKerberos: ").pF(client.gB("KerberosLog")).pF("\r\n");
            }

            String headers = client.gB("SentHeaders");

            if (StringUtil.lS(headers))
            {
              headers = this.offlineRequestHeaders.ToString();
            }

            // Headers are redacted here and the whole block again below, so the credential summary
            // is also covered.
            fb.pF(RedactRequestLine(StringUtil.Sx(headers)));

            fb.pF("\r\n");
            this.logger.dd(3, LogEntry.HttpRequest.WithNode(this.nodeName).WithSession(this.sessionName).WithMessage(this.requestId), RedactRequestLine(fb.ToString()));
          }
        }
        else
        {
          if (this.logger.Wh(3, LogEntry.HttpResponse))
          {
            HtmlWriter fb = new HtmlWriter();
            fb.pF("\r\n[HTTP Headers]");
            String headers = client.VG();
            if (StringUtil.lS(headers))
            {
              headers = this.offlineResponseHeaders.ToString();
            }
            fb.pF("\r\n").pF(client.VD()).pF("\r\n").pF(RedactBody(1, StringUtil.Sx(headers), false));
            this.logger.dd(3, LogEntry.HttpResponse.WithNode(this.nodeName).WithSession(this.sessionName).WithMessage(this.requestId), fb.ToString());
            this.responseHeadersLogged = true;
          }
        }
      }

      // After a 401 under client code 4 or 5, the judged flag is cleared so the next response in
      // the handshake is evaluated too.
      if ((client.V() == 4 || client.V() == 5) && authRetries >= 1)
      {
        this.responseHandled = false;
      }

      // The arrival of response headers triggers evaluation once per response; request headers
      // only mark the request line as logged.
      if (direction == 1 && !this.responseHandled)
      {
        this.EvaluateResponse(null);
      }
      else if (direction == 0)
      {
        this.requestLogged = true;
      }
    }

    /// <summary>
    /// Sinks get the completion event before FinishTransfer flushes traces and picks up the error
    /// handler's message.
    /// </summary>
    internal void NotifyResponseProgress(int direction)
    {
      if (this.forwardEvents)
      {
        if (this.primarySink != null)
        {
          this.primarySink.WriteCount(direction);
        }

        if (this.secondarySink != null)
        {
          this.secondarySink.hE(direction);
        }
      }

      this.FinishTransfer(direction);
    }

    /// <summary>
    /// 301 and 302 leave the response unjudged so that the final response after the redirect is
    /// evaluated. Then, in order: no status and no text means an invalid response; configured Vg()
    /// codes set pendingError; To() codes set statusError; and any status from 400 up creates a
    /// ResponseHandler whose mapped error applies only when nothing is already pending.
    /// </summary>
    private void EvaluateResponse(System.Exception error)
    {
      if (statusCode != 301 && statusCode != 302)
      {
        this.responseHandled = true;
      }

      if (this.statusCode == 0 && StringUtil.lS(this.statusText))
      {
        String uM = null;
        if (error != null)
        {
          uM = error.Message;
        }

        bool invalidResponse = false;

        if (uM != null)
        {
          // Missing-host and interrupt messages do not count as invalid responses; a null message
          // never does.
          invalidResponse = !uM.Contains("No such host is known") && !uM.Contains("Thread was interrupted");
        }

        if (invalidResponse)
        {
          // The message reads like "Invalid HTTP response from host:port! <error message>."; the
          // host part is left out when none can be derived from the URL.
          HtmlWriter message = new HtmlWriter();
          String au = HttpFailure.GetHostAndPort(this.settings.Vk());
          message.pF("Invalid HTTP response");
          if (!StringUtil.lS(au))
          {
            message.pF(" from " + au);
          }

          message.pF("!");
          if (uM != null)
          {
            message.pF(" ").pF(uM).pF(".");
          }

          String response = message.ToString();
          if (error != null && this.logger != null)
          {
            this.logger.dd(2, LogEntry.HttpResponse.WithNode(this.nodeName).WithSession(this.sessionName).WithMessage(this.requestId), "Error: " + response + " Stack: {0}", StringUtil.BS(error));
          }

          this.pendingError = ExceptionFactory.CreateErrorWithCause(GetErrorDetails().SetMessage(response).Build(), error);
          ExceptionFactory.SetErrorCode(this.pendingError, 0);
        }
      }

      if (this.settings.Vg() != null && this.settings.Vg().Length > 0)
      {
        // Every match overwrites pendingError, including an invalid-response error set just above.
        for (int i = 0; i < this.settings.Vg().Length; i++)
        {
          if (this.statusCode == this.settings.Vg()[i])
          {
            HtmlWriter message = new HtmlWriter();
            message.pF("Code: ").pF((object) this.statusCode).pF(", Status: ").pF(this.statusText).pF(".");
            string response = message.ToString();

            if (error != null && this.logger != null)
            {
              this.logger.dd(2, LogEntry.HttpResponse.WithNode(this.nodeName).WithSession(this.sessionName).WithMessage(this.requestId), "Error: " + response + " Stack: {0}", StringUtil.BS(error));
            }

            this.pendingError = ExceptionFactory.CreateErrorWithCause(GetErrorDetails().SetMessage(response).Build(), error);
          }
        }
      }

      if (this.settings.To() != null && this.settings.To().Length > 0)
      {
        for (int i = 0; i < this.settings.To().Length; i++)
        {
          if (this.statusCode == this.settings.To()[i])
          {
            this.statusError = ExceptionFactory.CreateMessageOnlyError(GetErrorDetails().SetFormattedMessage("{0}: {1}", this.statusCode, this.statusText).Build(), error);
          }
        }
      }

      if (this.statusCode >= 400)
      {
        try
        {
          String kbw = null;
          if (!StringUtil.lS(settings.gV()))
          {
            kbw = settings.gV();
          }
          else
          {
            kbw = this.GetContentType();
          }

          // A configured error content type wins over the response Content-Type. hasErrorResponse
          // routes later body data into this handler.
          responseHandler = new ResponseHandler(kbw, settings);
          responseHandler.SetRequest(GetErrorDetails());
          this.hasErrorResponse = true;

          if (pendingError == null)
          {
            pendingError = responseHandler.MapStatusCode(statusCode, error);
          }
        }
        catch (LogException e)
        {
          if (this.logger != null)
          {
            this.AppendTrace(this.responseTrace, FormatTraceException(e), false);
          }
        }
      }
    }

    /// <summary>
    /// Gives the token persister the finished direction. At level 3 it flushes the request trace
    /// (direction 0), or logs response headers if not yet logged and flushes the response trace
    /// (direction 1), redacting text traces first. It ends with a level 2 byte count. The handler's
    /// message is read last, so callers checking errorMessage see the parsed body.
    /// </summary>
    private void FinishTransfer(int direction)
    {
      if (this.tokenPersister != null)
      {
        this.tokenPersister.b(client, this.settings, this.charset, direction, (String) this.responseHeaders.O("content-type"));
      }

      if (this.logger != null)
      {
        if (direction == 0)
        {
          if (this.logger.Wh(3, null) && this.requestTrace != null)
          {
            if (this.requestTrace.Used > 0)
            {
              if (this.redactRequestBody && !this.requestTraceBinary)
              {
                this.ReplaceTrace(direction, StringUtil.Wa(this.requestTrace.Buffer, 0, this.requestTrace.Used));
              }

              this.requestTrace.LogRemainder(3, this.logger);
            }
          }
        }
        else
        {
          if (direction == 1)
          {
            if (this.logger.Wh(3, LogEntry.HttpResponse))
            {
              if (!this.responseHeadersLogged)
              {
                String headers = client.VG();

                if (StringUtil.lS(headers))
                {
                  headers = this.offlineResponseHeaders.ToString();
                }

                HtmlWriter fb = new HtmlWriter();
                fb.pF("\r\n[HTTP Headers]");
                fb.pF("\r\n").pF(client.VD()).pF("\r\n").pF(RedactBody(1, StringUtil.Sx(headers), false));
                this.logger.dd(3, LogEntry.HttpResponse.WithNode(this.nodeName).WithSession(this.sessionName).WithMessage(this.requestId), fb.ToString());
                this.responseHeadersLogged = true;
              }

              if (this.responseTrace != null)
              {
                if (this.responseTrace.Used > 0)
                {
                  if (this.redactResponseBody && !this.responseTraceBinary)
                  {
                    this.ReplaceTrace(direction, StringUtil.Wa(this.responseTrace.Buffer, 0, this.responseTrace.Used));
                  }

                  this.responseTrace.LogRemainder(3, this.logger);
                }
              }
            }

            if (client != null)
            {
              this.logger.dd(2, LogEntry.HttpResponse.WithNode(this.nodeName).WithSession(this.sessionName).WithMessage(this.requestId), "{0}, {1} Bytes Transferred", client.VD(), client.gB("BytesTransferred"));
            }
          }
        }
      }

      if (this.hasErrorResponse)
      {
        this.errorMessage = this.responseHandler.GetMessage();
      }
    }

    /// <summary>
    /// Decodes the buffered bytes, redacts them, and refills a fresh buffer of the same size. If
    /// the redacted text no longer fits, it is logged directly instead of buffered. An encoding
    /// error appends its message unbuffered.
    /// </summary>
    private void ReplaceTrace(int direction, String text)
    {
      String h = RedactBody(direction, text, true);

      if (direction == 0)
      {
        if (requestTrace != null)
        {
          requestTrace.Used = 0;
          requestTrace.Buffer = new byte[requestTrace.Buffer.Length];

          try
          {
            this.AppendTrace(requestTrace, StringUtil.Bh(h), true);
          }
          catch (LogException e)
          {
            this.AppendTrace(requestTrace, FormatTraceException(e), false);
          }
        }
      }
      else
      {
        if (responseTrace != null)
        {
          responseTrace.Used = 0;
          responseTrace.Buffer = new byte[responseTrace.Buffer.Length];

          try
          {
            this.AppendTrace(responseTrace, StringUtil.Bh(h), true);
          }
          catch (LogException e)
          {
            this.AppendTrace(responseTrace, FormatTraceException(e), false);
          }
        }
      }
    }

    /// <summary>
    /// The primary sink gets the whole array. For response data the secondary sink gets client.Vs()
    /// bytes instead, or the running total when that is 0 and settings.gD() passes StringUtil.lS.
    /// The same length then goes to ProcessData.
    /// </summary>
    internal void ForwardChunk(int direction, long total, int percent, byte[] data)
    {
      int length = data.Length;
      if (this.forwardEvents && data.Length > 0)
      {
        if (this.primarySink != null)
        {
          ((IBufferWriter) this.primarySink).WriteBlock(direction, total, percent, data);
        }

        if (this.secondarySink != null)
        {
          if (direction == 1)
          {
            length = this.client.Vs();
            if (length == 0 && StringUtil.lS(this.settings.gD()))
            {
              length = (int) total;
            }
          }

          this.secondarySink.F(direction, data, 0, length);
        }
      }

      this.ProcessData(direction, data, 0, length);
    }

    internal void ForwardMessage(string message)
    {
      if (this.forwardEvents)
      {
        if (this.primarySink != null)
        {
          this.primarySink.WriteText(message);
        }

        if (this.secondarySink != null)
        {
          this.secondarySink.hu(message);
        }
      }
    }

    /// <summary>
    /// Zero-length slices are ignored. A body is traced unless its suppression flag is true; a
    /// suppressed response body is still traced when the status, converted by StringUtil.lk, is in
    /// the always-logged list. Text traces are redacted before buffering. Error responses feed
    /// their body to the response handler until it yields an error.
    /// </summary>
    private void ProcessData(int direction, byte[] data, int offset, int length)
    {
      if (length == 0)
      {
        return;
      }

      if (this.tokenPersister != null)
      {
        this.tokenPersister.V(direction, data, offset, length);
      }

      if (this.logger != null && this.logger.Wh(3, null))
      {
        if (direction == 0 && (!suppressRequestBody.HasValue || !suppressRequestBody.Value))
        {
          if (this.redactRequestBody && !this.requestTraceBinary)
          {
            try
            {
              data = StringUtil.Bh(this.RedactBody(direction, StringUtil.Wa(data, offset, length), true));
            }
            catch (LogException e1)
            {
              this.AppendTrace(this.requestTrace, FormatTraceException(e1), false);
            }

            length = data.Length;
          }

          this.AppendTraceData(this.requestTrace, data, offset, length, true);
        }
        else if (direction == 1 && !(suppressResponseBody.HasValue && suppressResponseBody.Value && !this.alwaysLoggedStatusCodes.Contains(StringUtil.lk(this.statusCode))))
        {
          if (this.redactResponseBody && !this.responseTraceBinary)
          {
            try
            {
              data = StringUtil.Bh(this.RedactBody(direction, StringUtil.Wa(data, offset, length), true));
            }
            catch (LogException e1)
            {
              this.AppendTrace(this.responseTrace, FormatTraceException(e1), false);
            }

            length = data.Length;
          }

          this.AppendTraceData(this.responseTrace, data, offset, length, true);
        }
      }

      if (direction == 1 && this.hasErrorResponse)
      {
        if (pendingError == null)
        {
          pendingError = responseHandler.BuildResult(data, offset, length);
        }
      }
    }

    /// <summary>
    /// Ignores a missing trace. Text-mode traces are always buffered, and hex traces log the data
    /// at once unless flush is true.
    /// </summary>
    private void AppendTrace(HttpRequestHandler.TraceBuffer trace, byte[] data, bool flush)
    {
      if (trace == null)
      {
        return;
      }

      if (trace.Mode == 0)
      {
        flush = true;
      }

      this.AppendTraceData(trace, data, 0, data.Length, flush);
    }

    /// <summary>
    /// Appends to the buffer when it fits; otherwise logs what is buffered and starts a new buffer.
    /// For example, with 8000 used, 500 more bytes flush the 8000 and buffer the 500, while 10000
    /// bytes flush and are logged directly. Unbuffered data is always logged at once after the
    /// flush.
    /// </summary>
    private void AppendTraceData(HttpRequestHandler.TraceBuffer trace, byte[] data, int offset, int length, bool buffered)
    {
      if (trace == null)
      {
        return;
      }

      int free = trace.Buffer.Length - trace.Used;
      if (free < length || !buffered)
      {
        if (trace.Used > 0)
        {
          trace.LogRemainder(3, this.logger);
        }

        trace.Used = 0;
        trace.Buffer = new byte[trace.Buffer.Length];
        if (!buffered)
        {
          trace.LogRaw(3, this.logger, data, offset, length);
        }
        else if (length < trace.Buffer.Length)
        {
          Clock.n(data, offset, trace.Buffer, 0, length);
          trace.Used = length;
        }
        else
        {
          trace.LogSlice(3, this.logger, data, offset, length);
        }
      }
      else
      {
        Clock.n(data, offset, trace.Buffer, trace.Used, length);
        trace.Used += length;
      }
    }

    private void LogRedirect(String location, bool[] cancel)
    {
      if (this.logger != null && this.logger.Wh(2, LogEntry.HttpRequest))
      {
        this.logger.dd(2, LogEntry.HttpRequest.WithNode(this.nodeName).WithSession(this.sessionName).WithMessage(this.requestId), "Redirecting to {0}", location);
      }

      this.responseHeadersLogged = false;

      if (this.requestTrace != null)
      {
        this.requestTrace.Used = 0;
      }
    }

    /// <summary>
    /// Gives an empty array unless level 2 request logging is on; an encoding failure also leaves
    /// it empty.
    /// </summary>
    private byte[] FormatTraceException(LogException error)
    {
      byte[] result = new byte[0];
      if (this.logger != null)
      {
        if (this.logger.Wh(2, LogEntry.HttpRequest))
        {
          System.Text.StringBuilder fb = new System.Text.StringBuilder();
          LogEntry.HttpRequest.WithNode(this.nodeName).WithSession(this.sessionName).WithMessage(this.requestId).AppendTo(fb);
          fb.Append("Exception: ").Append(StringUtil.Bl(error));
          try
          {
            result = StringUtil.Bh(fb.ToString());
          }
          catch (LogException)
          {
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Takes the response handler's message before the given one and lets HttpFailure resolve and
    /// classify it. If that returns, errorMessage takes priority, the error is logged, and "Error"
    /// is the last fallback. A 401 uses its own factory, and statuses outside 100–600 (such as 0
    /// when nothing was received) leave the status out of the details.
    /// </summary>
    private void ThrowRequestError(System.Exception error, String message)
    {
      String a = responseHandler == null ? null : responseHandler.GetMessage();
      a = StringUtil.No(a, message);

      HttpFailure failure = new HttpFailure(error, this.settings.Vk(), this.statusCode).WithMessage(a).WithFallbackMessage(this.statusText).WithConnectionCheck(this.settings.TC()).WithErrorMarkers(this.settings.Vq()).WithActivity(GetErrorDetails());
      String str = failure.ResolveMessage();
      failure.WithMessage(str);
      failure.ThrowClassified();

      str = StringUtil.No(this.errorMessage, str);
      if (this.logger != null)
      {
        String st = error == null ? null : StringUtil.BS(error);
        this.logger.dd(2, LogEntry.HttpResponse.WithNode(this.nodeName).WithSession(this.sessionName).WithMessage(this.requestId), "Error: {0} Stack: {1}", str, st);
      }

      str = StringUtil.No(str, "Error");

      if (this.statusCode >= 100 && this.statusCode <= 600)
      {
        if (this.statusCode == 401)
        {
          throw ExceptionFactory.CreateErrorFromInfo(GetErrorDetails().SetMessage(str).Build());
        }
        else
        {
          throw ExceptionFactory.CreateDefaultError(GetErrorDetails().SetMessage(str).Build());
        }
      }
      else
      {
        throw ExceptionFactory.CreateDefaultError(BuildErrorDetails(false).SetMessage(str).Build());
      }
    }

    /// <summary>
    /// Builds the cookie string with optional attributes. For example, value "abc" with path "/"
    /// and secure gives "abc; path=/; secure". A second cookie with the same name turns the entry
    /// into a CookieCollection holding both.
    /// </summary>
    private void StoreCookie(String name, String value, String expires, String domain, String path, bool secure)
    {
      string j = value;

      if (!StringUtil.lS(expires))
      {
        j += ("; expires=" + expires);
      }

      if (!StringUtil.lS(domain))
      {
        j += ("; domain=" + domain);
      }

      if (!StringUtil.lS(path))
      {
        j += ("; path=" + path);
      }

      if (secure)
      {
        j += "; secure";
      }

      if (this.responseCookies.ContainsKey(name))
      {
        if (this.responseCookies.O(name) is CookieCollection)
        {
          ((CookieCollection) this.responseCookies.O(name)).Add(j);
        }
        else
        {
          CookieCollection values = new CookieCollection();
          values.Add((string) this.responseCookies.O(name));
          values.Add(j);
          this.responseCookies.Remove(name);
          this.responseCookies.V(name, values);
        }
      }
      else
      {
        this.responseCookies.V(name, j);
      }
    }

    /// <summary>
    /// Ids run from 0 to 32767 and then restart at 1. When the counter is 32767, "32767" is
    /// returned and the counter becomes 1, so "0" is issued only once per process.
    /// </summary>
    private static string NextRequestId()
    {
      lock (HttpRequestHandler.idLock)
      {
        int id = HttpRequestHandler.nextRequestId;

        if (HttpRequestHandler.nextRequestId >= 32767)
        {
          HttpRequestHandler.nextRequestId = 0;
        }

        HttpRequestHandler.nextRequestId++;

        return id + "";
      }
    }

    /// <summary>
    /// Joins name=value pairs with '&amp;', adding the separator once the writer reports content
    /// through v.al(). A value that throws FormatException leaves "name=" with no value.
    /// </summary>
    private static string EncodeFormFields(IList<HttpRequestHandler.FormField> fields)
    {
      HtmlWriter v = new HtmlWriter();

      foreach (HttpRequestHandler.FormField field in fields)
      {
        if (v.al() > 0)
        {
          v.pF("&");
        }

        v.pF(field.Name);
        v.pF("=");

        try
        {
          v.pF(field.Value is byte[] ? StringUtil.Sl((byte[]) field.Value) : StringUtil.lB((string) field.Value));
        }
        catch (FormatException)
        {
        }
      }

      return v.ToString();
    }

    /// <summary>
    /// Returns a new array of the requested size, copying what fits; growing pads with zeros and
    /// shrinking truncates.
    /// </summary>
    private static byte[] Resize(byte[] source, int size)
    {
      byte[] a = new byte[size];
      int c = (size < source.Length) ? size : source.Length;
      for (int b = 0; b < c; b++)
      {
        a[b] = source[b];
      }

      return a;
    }

    /// <summary>
    /// Unless the validator is active or the certificate is already accepted, it is checked against
    /// settings.Vh(); an exception there leaves the accept flag as it was. Accepted certificates
    /// are only logged. The validator then runs on every certificate, sinks may still change the
    /// verdict, and the certificate, subject and issuer are kept.
    /// </summary>
    internal void ProcessResponseBody(byte[] certificate, String subject, String issuer, String status, bool[] accept)
    {
      bool w = this.certificateValidator.IsActive() || accept[0];

      if (!w)
      {
        try
        {
          accept[0] = CertificateValidation.ValidateCertificateAgainst(this.settings.P(), this.settings.Vh(), this.logger, certificate, accept[0]);
        }
        catch (System.Exception)
        {
        }
      }
      else
      {
        CertificateValidation.LogUserAuthorizedCertificate(this.settings.P(), this.logger, this.settings.Vh(), certificate, accept[0]);
      }

      this.certificateValidator.Validate(this.logger, certificate, this.client, accept);

      if (this.forwardEvents)
      {
        if (this.primarySink != null)
        {
          ((IBufferWriter) this.primarySink).WriteBlock(certificate, subject, issuer, status, accept);
        }

        if (this.secondarySink != null)
        {
          this.secondarySink.F(certificate, subject, issuer, status, accept);
        }
      }

      this.serverCertificate = certificate;
      this.certificateIssuer = issuer;
      this.certificateSubject = subject;
    }

    /// <summary>
    /// Copies as much of the source as fits after the offset, so an oversized source is cut rather
    /// than overflowing.
    /// </summary>
    private static void CopyInto(byte[] source, byte[] target, int offset)
    {
      int a = target.Length - offset;
      a = (a < source.Length) ? a : source.Length;
      for (int b = 0; b < a; b++)
      {
        target[offset + b] = source[b];
      }
    }

    /// <summary>
    /// Maps logger levels to client levels: 1 or less gives 0, 2 gives 1, 3 gives 2, and anything
    /// higher gives 3.
    /// </summary>
    private static int ToClientLogLevel(int level)
    {
      if (level <= 1)
      {
        return 0;
      }
      else if (level == 2)
      {
        return 1;
      }
      else if (level == 3)
      {
        return 2;
      }
      else
      {
        return 3;
      }
    }

    /// <summary>
    /// Logs only when a logger exists, the source is non-null and StringHelper.w(source,
    /// "Kerberos") holds; the level goes through ToLoggerLevel.
    /// </summary>
    internal void LogKerberosEvent(int level, String message, String source)
    {
      if (this.logger != null)
      {
        if (source != null)
        {
          if (StringHelper.w(source, "Kerberos"))
          {
            this.logger.dd(ToLoggerLevel(level), LogEntry.HttpKerberos.WithNode(this.nodeName).WithSession(this.sessionName), message);
          }
        }
      }
    }

    /// <summary>
    /// Shifts client levels up by one for the logger: 0 or less gives 1, 1 gives 2, 2 gives 3, and
    /// 3 or more gives 4.
    /// </summary>
    private static int ToLoggerLevel(int level)
    {
      if (level <= 0)
      {
        return 1;
      }
      else if (level == 1)
      {
        return 2;
      }
      else if (level == 2)
      {
        return 3;
      }
      else
      {
        return 4;
      }
    }

    /// <summary>
    /// Names gzip, compress and deflate as compressed; whether they match is decided by
    /// StringUtil.Nu.
    /// </summary>
    private static bool IsCompressed(String encoding)
    {
      if (StringUtil.Nu(encoding, "gzip") || StringUtil.Nu(encoding, "compress") || StringUtil.Nu(encoding, "deflate"))
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Value is a string or a byte array; both encoders pass byte arrays through StringUtil.Sl and
    /// handle strings their own way.
    /// </summary>
    internal sealed class FormField
    {
      public String Name;
      public Object Value;

      public FormField(String name, Object value)
      {
        this.Name = name;
        this.Value = value;
      }
    }
  }
}
