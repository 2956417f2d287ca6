/*
 * Sends one HTTP request per Execute call for a settings object and turns the client's callbacks
 * into log entries, errors and forwarded sink events. The constructor sets a recorder, an offline
 * client or neither, and SendRequest takes its offline branch whenever offlineClient exists;
 * otherwise it drives a client taken from a pooled request. ExecuteTraced wraps SendRequest in a
 * trace span and always releases the pooled request afterward. While the transfer runs, the
 * internal On* handlers update shared status fields, buffer and mask logged bodies, and record
 * pendingError or statusError. SendRequest then throws pendingError first, then statusError, then
 * an error built by ThrowRequestError.
 */
using EvdeFen.Sql;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;

namespace QueryRewriting {
  internal class ResponseWriter {
    /// <summary>
    /// Created only when settings.rf() returns non-null. It then receives every data chunk in
    /// OnData and a call in OnTransferComplete. The constructor never sets both this and
    /// offlineClient.
    /// </summary>
    private sT recorder = null;
    /// <summary>
    /// Created only when rf() is null and the uu check on settings.Em() fails. Its presence sends
    /// SendRequest down the offline branch and makes OnHeader read the offline header prefixes.
    /// </summary>
    private si offlineClient = null;
    /// <summary>
    /// Holds settings.t() as captured in the offline branch. MaskContent uses it for request bodies
    /// in place of client.u().
    /// </summary>
    private string offlineContentType = null;
    /// <summary>
    /// Holds the method recorded by the offline branch, after any upload substitution. CreateError
    /// reports it as http.method when offlineClient exists.
    /// </summary>
    private string httpMethod = null;
    /// <summary>
    /// Copied from the request buffer's mode in ConfigureLogging. When true, request bodies are
    /// logged in hex and never masked.
    /// </summary>
    private bool requestIsBinary;
    /// <summary>
    /// False after ConfigureLogging. OnHeadersComplete switches it to true when settings.A rejects
    /// the response content type, which turns off response body masking.
    /// </summary>
    private bool responseIsBinary;
    /// <summary>
    /// In the offline branch, a non-uu value here becomes a thrown request error. It is filled
    /// either from the status line or, when an error handler exists, from that handler's
    /// BuildMessage in OnTransferComplete.
    /// </summary>
    private string errorMessage = null;
    /// <summary>
    /// Chosen by HandleResponse for statuses of 400 and above. OnData feeds it response chunks, and
    /// ThrowRequestError takes its message and exception from it.
    /// </summary>
    private ResponseHandlerBase errorHandler = null;
    /// <summary>
    /// Set once request headers have been logged in OnHeadersComplete. This keeps the catch block
    /// in SendRequest from logging the failed request a second time.
    /// </summary>
    private bool requestLogged = false;
    /// <summary>
    /// Keeps HandleResponse to one call per response. It is left false for 301/302, and it is reset
    /// for auth scheme codes 4 and 5 so that the response after the handshake is still handled.
    /// </summary>
    private bool responseHandled;
    /// <summary>
    /// Cleared at the start of every ExecuteTraced. When it is set, ReleaseConnection discards the
    /// pooled request instead of returning it to the pool.
    /// </summary>
    private bool discardConnection;
    /// <summary>
    /// Records whether response headers were already logged for the current hop, so that
    /// OnTransferComplete logs them only when OnHeadersComplete did not.
    /// </summary>
    private bool responseHeadersLogged;
    /// <summary>
    /// Trace span of the current ExecuteTraced. OnStatus and OnError check it for null before
    /// adding attributes or text.
    /// </summary>
    private ICursorHandle span = null;

    /// <summary>
    /// Pooled request from ConnectionPool2 that supplies client. ReleaseConnection clears both
    /// fields together.
    /// </summary>
    private PooledRequest pooledRequest = null;
    /// <summary>
    /// Obtained from pooledRequest in Initialize and nulled by ReleaseConnection. Because it is
    /// null again after every Execute, EnsureInitialized runs Initialize again for the next
    /// request.
    /// </summary>
    private QD client = null;
    /// <summary>
    /// Handed to the pooled request in Initialize. SendRequest sets its deadline, and the catch
    /// block checks IsTimedOut.
    /// </summary>
    private ResponseSink sink = null;
    /// <summary>
    /// Per-request target for forwarded callback events. SetResponseSink and SetProtocolWriter
    /// leave at most one of the two set, and ExecuteTraced clears both when it finishes.
    /// </summary>
    private ResponseSinkBase responseSink = null;
    /// <summary>
    /// A non-null writer also adds "-en" to the pool key, turns on ReduceMemoryAllocation, and
    /// changes the length OnTransfer reports for response blocks.
    /// </summary>
    private IProtocolWriter protocolWriter = null;
    /// <summary>
    /// Replaced by settings.rk() in ConfigureSsl. OnSslServerAuthentication consults it for every
    /// server certificate.
    /// </summary>
    private Mi certificateValidator = MX.W;
    /// <summary>
    /// Encoding used for postData, form fields and multipart parts. ConfigureCharset replaces it
    /// with settings.L().
    /// </summary>
    private string charset = "utf-8";
    /// <summary>
    /// Raw post text. GetPostData prefers it over formFields whenever it is non-null and not "".
    /// </summary>
    private string postData = null;
    /// <summary>
    /// Body set through SetBody. In both branches of SendRequest it takes precedence over postData.
    /// </summary>
    private byte[] body = null;
    /// <summary>
    /// Both masking flags come from settings.s() and settings.v() in ConfigureSsl. Body masking
    /// also requires the matching direction not to be binary.
    /// </summary>
    private bool maskRequestBody = false;
    private bool maskResponseBody = false;
    /// <summary>
    /// Bytes that BuildUploadBody appends after the form parts and before the terminator, with no
    /// part headers of their own.
    /// </summary>
    private byte[] uploadData = new byte[0];
    /// <summary>
    /// Form fields used for query-string URLs, url-encoded bodies and multipart parts alike.
    /// </summary>
    private IList<FormField> formFields = new ValueList<FormField>();
    /// <summary>
    /// Both maskers are rebuilt in ConfigureLogging on every Initialize. MaskContent selects one of
    /// them by direction.
    /// </summary>
    private ParameterMasker requestMasker = null;
    private ParameterMasker responseMasker = null;
    /// <summary>
    /// Status codes, compared as strings through StringUtil.Gs, for which response bodies are
    /// logged even when limitResponseBody is true.
    /// </summary>
    private ValueList<string> bodyLogStatusCodes = null;
    /// <summary>
    /// Taken from settings.rN() in the constructor. Every logging path checks it for null first.
    /// </summary>
    private CommandContext logger = null;

    /// <summary>
    /// Nullable, so that OnData treats an unset value the same as false and logs the request body.
    /// </summary>
    private bool? skipRequestBody = null;
    private bool? limitResponseBody = null;
    /// <summary>
    /// Assigned once per instance by NextRequestId and attached to the request and response log
    /// categories, so that log lines can be grouped by request.
    /// </summary>
    private string requestId = null;
    /// <summary>
    /// logSource and logIndex are set only when logger.Kd(0, LogCategory.Http) holds; otherwise
    /// categories are built with null values.
    /// </summary>
    private string logSource = null;
    private string logIndex = null;

    /// <summary>
    /// Collects body bytes for one direction so they can be logged as one entry. Mode 0 logs the
    /// bytes as text through StringUtil.Vc, and Mode 1 logs them as a hex dump.
    /// </summary>
    internal sealed class LogBuffer {
      public ErrorCategory Category;
      public int Length = 0;
      /// <summary>
      /// Fixed capacity of 8192 bytes. AppendToBuffer replaces the array with a new one of the same
      /// length instead of growing it.
      /// </summary>
      public byte[] Data = new byte[8192];
      public int Mode = 0;
      /// <summary>
      /// Logs the first Length bytes of Data when logger.Kd accepts the level and category. It does
      /// not reset Length, so callers must do that.
      /// </summary>
      public void Flush(int level, CommandContext logger) {
        if ((logger != null) && (logger.Kd(level, Category))) {
          TextBuilder text = new TextBuilder();
          if (Mode == 1) {
            text.ZT(this.ToHex(Data, 0, Length));
          }
          else {
            text.ZT(StringUtil.Vc(Data, 0, Length));
          }
          logger.VV(level, Category, text.ToString());
        }
      }

      /// <summary>
      /// Logs a range supplied by the caller without touching Data. AppendToBuffer uses it for
      /// chunks too large for the buffer.
      /// </summary>
      public void WriteDirect(int level, CommandContext logger, byte[] data, int offset, int count) {
        if ((logger != null) && (logger.Kd(level, Category))) {
          TextBuilder text = new TextBuilder();
          if (Mode == 1) {
            text.ZT(this.ToHex(data, offset, count));
          }
          else {
            text.ZT(StringUtil.Vc(data, offset, count));
          }
          logger.VV(level, Category, text.ToString());
        }
      }

      /// <summary>
      /// Treats the bytes as text whatever Mode is set to. It is used for entries such as
      /// masking-error descriptions that must stay readable.
      /// </summary>
      public void WriteText(int level, CommandContext logger, byte[] data, int offset, int count) {
        if ((logger != null) && (logger.Kd(level, Category))) {
          TextBuilder text = new TextBuilder();
          text.ZT(StringUtil.Vc(data, offset, count));
          logger.VV(level, Category, text.ToString());
        }
      }

      /// <summary>
      /// Writes two uppercase hex digits and a space for each byte, starting a new line after every
      /// 16 bytes. The loop runs from start up to, but not including, end. For 20 bytes from 0, the
      /// output is one row of 16 and a second row of 4.
      /// </summary>
      private string ToHex(byte[] data, int start, int end) {
        TextBuilder text = new TextBuilder("\r\n");
        int index = start;
        int column = 0;
        while (index < end) {
          if (column >= 16) {
            text.ZT("\r\n");
            column = 0;
          }

          text.ZT(data[index].ToString("X02")).ZT(" ");
          column++;
          index++;
        }
        return text.ToString();
      }
    }

    /// <summary>
    /// Both buffers are created in ConfigureLogging only at logging level 3 for Http. While they
    /// are null, WriteBuffer and AppendToBuffer do nothing.
    /// </summary>
    private LogBuffer requestBuffer = null;
    private LogBuffer responseBuffer = null;
    /// <summary>
    /// When true, AcquireRequest requires a pool name and asks ConnectionPool2 for a pooled
    /// request.
    /// </summary>
    private bool usePool = false;

    /// <summary>
    /// Takes the pool flag from settings.Ut().
    /// </summary>
    public ResponseWriter(ServerSettings settings) : this(settings, settings.Ut()) {
    }

    /// <summary>
    /// The sink is created first so it can refer back to this instance. The recorder and
    /// offlineClient are mutually exclusive: the offline client is considered only when rf() is
    /// null.
    /// </summary>
    public ResponseWriter(ServerSettings settings, bool usePool) {
      sink = new ResponseSink(this);
      this.settings = settings;
      this.usePool = usePool;
      this.requestId = NextRequestId();
      bool missing = settings.rf() == null;
      if (!missing) {
        this.recorder = new sT(settings.rf());
      }
      else {
        missing = StringUtil.uu(settings.Em());
        if (!missing) {
          offlineClient = new si(settings);
        }
      }
      logger = settings.rN();
    }

    /// <summary>
    /// Calls client.pa, offlineClient.A and recorder.j for whichever of them exist. After a
    /// completed Execute, client is already null.
    /// </summary>
    public void Close() {
      if (client != null) {
        client.pa();
      }
      if (offlineClient != null) {
        offlineClient.A();
      }
      if (this.recorder != null) {
        this.recorder.j();
      }
    }

    /// <summary>
    /// Public entry point. All the work is done in ExecuteTraced, so every request is traced and
    /// releases its connection.
    /// </summary>
    public void Execute(string method) {
      this.ExecuteTraced(method);
    }

    /// <summary>
    /// Status properties are added only when includeStatus is true and a status line has set
    /// httpStatus. The code is set only when MapStatusCode returns something other than its -1
    /// fallback; for example, a status whose mapping is unknown keeps the builder's default code.
    /// </summary>
    public ErrorRecord.ErrorRecordBuilder CreateError(bool includeStatus) {
      ErrorRecord.ErrorRecordBuilder record = this.settings.jZ(this.httpMethod);
      if (includeStatus && (this.httpStatus != 0)) {
        record.SetProperty("http.status_code", this.httpStatus+"");
        if (offlineClient != null) {
          record.SetProperty("http.method", this.httpMethod);
        }
        else if (client != null) {
          record.SetProperty("http.method", this.client.NB());
        }
        record.SetProperty("exception.code", this.httpStatus+"");
        int code = RequestErrorBuilder.MapStatusCode(this.httpStatus, -1);
        if (code != -1) {
          record.SetCode(code);
        }
      }
      return record;
    }

    public ErrorRecord.ErrorRecordBuilder CreateError() {
      ErrorRecord.ErrorRecordBuilder record = this.CreateError(true);
      return record;
    }

    /// <summary>
    /// Looks up the lowercased key that OnHeader stores. It returns null when the header is absent
    /// or its stored value is not a string.
    /// </summary>
    public string GetContentType() {
      object value = this.responseHeaders.i("content-type");
      string contentType;
      if (value is string) {
        contentType = (string)value;
      }
      else {
        contentType = null;
      }
      return contentType;
    }

    /// <summary>
    /// Before OnStatus has run, httpStatus is 0, so the result is lastCode as recorded by
    /// OnConnected or OnError.
    /// </summary>
    public int GetStatusCode() {
      int code = ((this.httpStatus != 0) ? this.httpStatus : this.lastCode);
      return code;
    }

    /// <summary>
    /// Combines the status-line reason phrase with the description last recorded by OnConnected or
    /// OnError.
    /// </summary>
    public string GetStatusText() {
      string text = StringUtil.na(this.reasonPhrase, this.lastDescription);
      return text;
    }

    /// <summary>
    /// The condition reads as (postData has content) or (formFields is empty). For example,
    /// postData "x=1" is returned as is. A postData of "" with one form field returns the encoded
    /// fields. With no post data and no fields, postData itself is returned, whether "" or null.
    /// </summary>
    public string GetPostData() {
      string data;
      if ((this.postData != null) && !this.postData.Equals("") || !(formFields.Count > 0)) {
        data = this.postData;
      }
      else {
        data = EncodeFormFields(formFields);
      }
      return data;
    }

    /// <summary>
    /// SendRequest reads this body in place of postData, and the offline upload path overwrites it.
    /// </summary>
    public void SetBody(byte[] data) {
      this.body = data;
    }

    /// <summary>
    /// Selecting a sink clears the protocol writer, so events are forwarded to only one of the two.
    /// </summary>
    public void SetResponseSink(ResponseSinkBase target) {
      this.responseSink = target;
      this.protocolWriter = null;
    }

    /// <summary>
    /// The mirror of SetResponseSink: selecting a writer clears the sink.
    /// </summary>
    public void SetProtocolWriter(IProtocolWriter writer) {
      this.responseSink = null;
      this.protocolWriter = writer;
    }

    /// <summary>
    /// Passes the error and the response headers to ResponseHandlerBase.ApplyRetryAfter before the
    /// error is stored, and the stored error replaces any earlier one.
    /// </summary>
    private void SetPendingError(CodedException error) {
      ResponseHandlerBase.ApplyRetryAfter((Exception)error, (Hashtable)this.responseHeaders);
      this.pendingError = error;
    }

    /// <summary>
    /// Maps settings.r() to a scheme code passed to client.Vg: basic 0, digest 1, none 3, ntlm 4,
    /// negotiate or kerberos 5. Any other value leaves the scheme untouched. For codes 4 and 5 it
    /// also sets up Kerberos values. Afterwards, for every scheme, it applies the SPN, token, cache
    /// file, keytab, user and password.
    /// </summary>
    private void ConfigureAuthentication(ServerSettings settings) {
      bool hasServiceSpn = false;
      string user = settings.Up();
      // UseNTLMv2 receives the negation of settings.EH().
      bool useNtlmV2 = !settings.EH();
      this.client.qW("UseNTLMv2=" + useNtlmV2);
      if (!StringUtil.uu(settings.r())) {
        if (StringUtil.nk(settings.r(), "basic")) {
          this.client.Vg(0);
        }
        else
        if (StringUtil.nk(settings.r(), "digest")) {
          this.client.Vg(1);
        }
        else
        if (StringUtil.nk(settings.r(), "none")) {
          this.client.Vg(3);
        }
        else
        if (StringUtil.nk(settings.r(), "ntlm")) {
          // For ntlm, when pooledRequest.G() holds and the PreAuthenticate=true option is present,
          // a client.a() value that passes the uu check is reset through client.W(""), and
          // PreAuthenticate is turned off.
          if (this.pooledRequest.G() && settings.F("PreAuthenticate=true")) {
            if (!StringUtil.uu(this.client.a())) {
              this.client.W("");
              this.client.qW("PreAuthenticate=false");
            }
          }
          this.client.Vg(4);
        }
        else
        if (StringUtil.nk(settings.r(), "negotiate") || StringUtil.nk(settings.r(), "kerberos")) {
          // Eq() is the value later sent as KerberosSPN. Whether it is present decides if the user
          // name gets a realm and whether the Kerberos summary is logged.
          this.client.Vg(5);
          if (!StringUtil.uu(settings.Eq())) {
            hasServiceSpn = true;
          }
          // The realm comes from settings.Et() when that has a value, and otherwise from
          // kerberosConfig.i(). A failure is only logged and leaves realm null.
          Me kerberosConfig = new Me();
          string realm = null;
          if (!StringUtil.uu(settings.Et())) {
            realm = settings.Et();
          }
          else {
            try {
              realm = kerberosConfig.i();
            }
            catch (Exception ex) {
              RealmErrorMessage message = new RealmErrorMessage();
              message.Error = ex;
              if (this.logger != null) {
                this.logger.VK(1, LogCategory.HttpKerberos.WithSource(this.logSource).WithIndex(this.logIndex), new LogEntry(message.Build));
              }
            }
          }
          if (!StringUtil.uu(realm)) {
            // The realm is appended only when there is an SPN and the user has no '@'. For
            // example, user "svc" with realm "R" becomes "svc@R".
            if (hasServiceSpn && !StringUtil.uu(user) && (user.IndexOf('@') < 0)) {
              user = user + "@" + realm;
            }
          }
          string kdc = null;
          if (!StringUtil.uu(settings.Ea())) {
            kdc = settings.Ea();
          }
          else {
            // If the lookup throws, the empty list stays, so kdc remains unset and no KerberosKDC
            // option is sent.
            ValueList<string> kdcs = new ValueList<string>();
            try {
              kdcs = kerberosConfig.i(realm);
            }
            catch (Exception ex) {
              KdcErrorMessage message = new KdcErrorMessage();
              message.Error = ex;
              if (this.logger != null) {
                this.logger.VK(1, LogCategory.HttpKerberos.WithSource(this.logSource).WithIndex(this.logIndex), new LogEntry(message.Build));
              }
            }
            if (kdcs.lK() > 0) {
              kdc = kdcs.RX(0);
            }
          }
          if (!StringUtil.uu(kdc)) {
            if (this.logger != null) {
              this.logger.VV(2, LogCategory.HttpKerberos.WithSource(this.logSource).WithIndex(this.logIndex), "KDC for Realm {0}: {1}", realm, kdc);
            }
            // When StringUtil.FQ splits the value into exactly two parts, the first is the host
            // and the second goes through nJ with 88 as the fallback port. Any other split keeps
            // port 88 and uses the first part as the host.
            int port = 88;
            string[] parts = StringUtil.FQ(kdc, ":");
            string host;
            if (parts.Length == 2) {
              host = parts[0].Trim();
              port = StringUtil.nJ(parts[1].Trim(), 88);
            }
            else {
              host = parts[0].Trim();
            }
            this.client.qW("KerberosKDC=" + host);
            this.client.qW("KerberosKDCPort=" + port);
          }
          if (!StringUtil.uu(settings.EC())) {
            this.client.qW("KerberosServiceRealm=" + settings.EC());
          }
          // Eb() is a second KDC entry, sent as the TGS host and port. It is parsed exactly like
          // the KDC above.
          if (!StringUtil.uu(settings.Eb())) {
            if (this.logger != null) {
              this.logger.VV(2, LogCategory.HttpKerberos.WithSource(this.logSource).WithIndex(this.logIndex), "KDC for Realm {0}: {1}", settings.EC(), settings.Eb());
            }
            string[] parts = StringUtil.FQ(settings.Eb(), ":");
            int port = 88;
            string host;
            if (parts.Length == 2) {
              host = parts[0].Trim();
              port = StringUtil.nJ(parts[1].Trim(), 88);
            }
            else {
              host = parts[0].Trim();
            }
            this.client.qW("KerberosTGSKDCHost=" + host);
            this.client.qW("KerberosTGSKDCPort=" + port);
          }
          // When Ei() fails the uu check, settings are first filled from kerberosConfig.N(). The
          // option is sent only if a value is then present.
          if (StringUtil.uu(settings.Ei())) {
            settings.gn(kerberosConfig.N());
          }
          if (!StringUtil.uu(settings.Ei())) {
            this.client.qW("KerberosEncryptionTypes=" + settings.Ei());
          }
          if (settings.Ez()) {
            this.client.qW("KerberosUseTCP=True");
          }
          // The summary is logged only when an SPN is configured and logger.Kd(2, HttpKerberos)
          // holds. It describes the credential source: the KRB5CCNAME cache, the configured cache
          // (Ev), the keytab (Ex) or a password.
          if (hasServiceSpn && (this.logger != null) && this.logger.Kd(2, LogCategory.HttpKerberos)) {
            TextBuilder log = new TextBuilder();
            log.ZT("[Kerberos Log] ");
            log.ZT("KerberosUser: ").ZT(user).ZT(", ").ZT("Kerberos AuthType: ");
            bool usesCacheVariable = false;
            string cacheFile;
            try {
              cacheFile = Environment.GetEnvironmentVariable("KRB5CCNAME");
            }
            catch (Exception ex) {
              log.ZT(StringUtil.hR(ex));
              cacheFile = null;
            }
            // The environment cache is reported only when KRB5CCNAME passes StringUtil.nk against
            // Ev() and StringUtil.B accepts it. If B rejects it, a level-2 message is logged
            // instead.
            if (!StringUtil.uu(cacheFile) && StringUtil.nk(cacheFile, settings.Ev())) {
              if (StringUtil.B(cacheFile)) {
                log.ZT("Credentials Cache File [").ZT(cacheFile).ZT("], ");
                usesCacheVariable = true;
              }
              else {
                this.logger.VV(2, LogCategory.HttpKerberos.WithSource(this.logSource).WithIndex(this.logIndex), "The credentials cache file specified by the KRB5CCNAME environment variable does not exist.");
              }
            }
            if (!usesCacheVariable) {
              bool usesCacheFile = false;
              if (!StringUtil.uu(settings.Ev())) {
                if (StringUtil.B(settings.Ev())) {
                  log.ZT("Credentials Cache File [").ZT(settings.Ev()).ZT("], ");
                  usesCacheFile = true;
                }
                else {
                  this.logger.VV(2, LogCategory.HttpKerberos.WithSource(this.logSource).WithIndex(this.logIndex), "The credentials cache file specified by the KerberosTicketCache property does not exist.");
                }
              }
              // The keytab is named only when no configured cache file was reported and Ex() has a
              // value. Every other case appends "Password".
              if (!usesCacheFile && !StringUtil.uu(settings.Ex())) {
                log.ZT("Keytab File [").ZT(settings.Ex()).ZT("], ");
              }
              else {
                log.ZT("Password").ZT(" ");
              }
            }
            // The SPN realm comes from EC(), which is sent as KerberosServiceRealm, when that has
            // a value; otherwise the realm resolved above is used.
            if (!StringUtil.uu(settings.EC())) {
              log.ZT("KerberosServiceSPN: ").ZT(settings.Eq() + "@" + settings.EC()).ZT(", ");
            }
            else {
              log.ZT("KerberosServiceSPN: ").ZT(settings.Eq() + "@" + realm).ZT(", ");
            }
            if (!StringUtil.uu(settings.Ei())) {
              log.ZT("Kerberos encryption types: " + settings.Ei());
            }
            this.logger.VV(2, LogCategory.HttpKerberos.WithSource(this.logSource).WithIndex(this.logIndex), log.ToString());
          }
          // When settings.rY() holds, a 24-byte array with four-byte values written at offsets 0
          // and 20 is encoded through Fk and EQ and sent as KerberosGSSChecksum, together with the
          // auto-refresh and internal-Kerberos options.
          if (settings.rY()) {
            TextBuilder checksum = new TextBuilder();
            byte[] checksumBytes = new byte[24];
            StringUtil.rr(16L, checksumBytes, 0, 4);
            StringUtil.rr(62L, checksumBytes, 20, 4);
            checksum.ZT(StringUtil.EQ(StringUtil.Fk(checksumBytes, false), "utf-8"));
            this.client.qW("KerberosGSSChecksum=" + checksum.ToString());
            this.client.qW("KerberosAutoRefreshToken=true");
            this.client.qW("useInternalKerberos=true");
          }
          // Scheme code 5 always ends with PreAuthenticate=true and at most 3 auth retries.
          this.client.qW("PreAuthenticate=true");
          this.client.qW("KerberosMaxAuthRetryCount=3");
        }
      }
      // Without an explicit SPN, one is derived from the URL through Me.i with "HTTP" when
      // settings.rE() holds. A realm suffix is cut at the first '@' when that is not the first
      // character, so "HTTP/h@R" becomes "HTTP/h". The result is sent in double quotes.
      string spn = settings.Eq();
      if (StringUtil.uu(spn) && settings.rE()) {
        spn = Me.i(settings.Uo(), "HTTP");
      }
      if (!StringUtil.uu(spn)) {
        string service;
        if (spn.IndexOf('@') > 0) {
          service = StringSlice.s(spn, 0, spn.IndexOf('@'));
        }
        else {
          service = spn;
        }
        spn = service;
        this.client.qW("KerberosSPN=\"" + spn + "\"");
      }
      if (!StringUtil.uu(settings.Es())) {
        this.client.qW("KerberosToken=\"" + settings.Es() + "\"");
      }
      if (!StringUtil.uu(settings.Ev())) {
        this.client.qW("KerberosCredentialsCacheFile=\"" + settings.Ev() + "\"");
      }
      if (!StringUtil.uu(settings.Ex())) {
        this.client.qW("KerberosKeytabFile=\"" + settings.Ex() + "\"");
      }
      // User and password are applied after the scheme is set, because both checks read the scheme
      // back from client.c().
      if (this.ShouldSetUser(user, this.client.c(), settings)) {
        this.client.qp(user);
      }
      if (this.ShouldSetPassword(settings.rj(), this.client.c(), settings)) {
        this.client.gL(settings.rj());
      }
    }

    /// <summary>
    /// Any user that passes the uu check is set, except for scheme code 5, where it is set only
    /// when no credentials cache file (Ev) is configured.
    /// </summary>
    private bool ShouldSetUser(string user, int authScheme, ServerSettings settings) {
      bool result;
      if (!StringUtil.uu(user)) {
        if (authScheme != 5) {
          result = true;
        }
        else {
          result = StringUtil.uu(settings.Ev());
        }
      }
      else {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Any password that passes the uu check is set, except for scheme code 5, where it is set only
    /// when neither a cache file (Ev) nor a keytab (Ex) is configured.
    /// </summary>
    private bool ShouldSetPassword(string password, int authScheme, ServerSettings settings) {
      bool result;
      if (!StringUtil.uu(password)) {
        if (authScheme != 5) {
          result = true;
        }
        else {
          result = StringUtil.uu(settings.Ev()) && StringUtil.uu(settings.Ex());
        }
      }
      else {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Rebuilds both maskers on every Initialize. Logging fields, the client LogLevel and the body
    /// buffers are set only when the settings logger is non-null and Kd(0, Http) holds; the buffers
    /// additionally need Kd(3, Http).
    /// </summary>
    private void ConfigureLogging(ServerSettings settings) {
      this.requestMasker = new ParameterMasker();
      this.requestMasker.N(settings.ri());
      // The rule list is consumed in pairs. For example, [a, b, c, d] results in
      // requestMasker.i(a, b) and then requestMasker.i(c, d).
      ValueList<string> requestRules = settings.UY();
      int index = 0;
      while (index < requestRules.lK()) {
        this.requestMasker.i(requestRules.RX(index), requestRules.RX(index + 1));
        index += 2;
      }
      this.responseMasker = new ParameterMasker();
      this.responseMasker.N(settings.rz());
      ValueList<string> responseRules = settings.UE();
      index = 0;
      while (index < responseRules.lK()) {
        this.responseMasker.i(responseRules.RX(index), responseRules.RX(index + 1));
        index += 2;
      }
      this.bodyLogStatusCodes = settings.Ur();
      if ((settings.rN() != null) && settings.rN().Kd(0, LogCategory.Http)) {
        this.logSource = settings.D();
        this.logIndex = settings.o();
        // The logger level from Vb() is lowered by one step through ToHttpLogLevel; for example,
        // logger level 3 sends LogLevel=2.
        this.client.qW("LogLevel=" + ResponseWriter.ToHttpLogLevel(this.logger.Vb()));
        // redactedNotice is static and built once for all instances.
        if (ResponseWriter.redactedNotice == null) {
          ResponseWriter.redactedNotice = StringUtil.hc("Request may contain sensitive data and has been redacted.");
        }
        this.skipRequestBody = new bool?(settings.Ef());
        this.limitResponseBody = new bool?(settings.Ej());
        if (settings.rN().Kd(3, LogCategory.Http)) {
          this.requestBuffer = new ResponseWriter.LogBuffer();
          this.requestBuffer.Category = LogCategory.HttpRequest.WithSource(this.logSource).WithIndex(this.logIndex).WithMessage(this.requestId);
          this.responseBuffer = new ResponseWriter.LogBuffer();
          this.responseBuffer.Category = LogCategory.HttpResponse.WithSource(this.logSource).WithIndex(this.logIndex).WithMessage(this.requestId);
          // The request buffer switches to hex when the configured encoding or the
          // Content-encoding header is gzip, compress or deflate, or when settings.A rejects the
          // configured content type or the Content-Type header. The response buffer starts in text
          // mode; OnHeadersComplete may switch it later.
          if (ResponseWriter.IsCompressed(settings.q())) {
            this.requestBuffer.Mode = 1;
          }
          else if (ResponseWriter.IsCompressed(settings.gj("Content-encoding"))) {
            this.requestBuffer.Mode = 1;
          }
          else if (!settings.A(settings.t())) {
            this.requestBuffer.Mode = 1;
          }
          else if (!settings.A(settings.gj("Content-Type"))) {
            this.requestBuffer.Mode = 1;
          }
          this.requestIsBinary = !(this.requestBuffer.Mode == 0);
          this.responseIsBinary = !(this.responseBuffer.Mode == 0);
          this.responseHeadersLogged = false;
        }
      }
    }

    /// <summary>
    /// Passes every option in settings.k() to client.qW except the platform-client, the two
    /// security-API and the LogHttpErrorTrace options. The platform-client option instead adds
    /// KeepAlive=True. Options starting with HTTP2HeadersWithoutIndexing= are passed here and also
    /// in ApplySecurityOptions.
    /// </summary>
    private void ApplyOtherSettings(ServerSettings settings) {
      bool usePlatformClient = false;
      if (settings.k() != null) {
        foreach (string option in settings.k()) {
          if (StringUtil.nk(option, "UsePlatformHTTPClient=true")) {
            usePlatformClient = true;
          }
          else if (!StringUtil.nk(option, "UseInternalSecurityAPI=true") && !StringUtil.nk(option, "UseManagedSecurityAPI=true") && !StringUtil.nk(option, "LogHttpErrorTrace=true")) {
            this.client.qW(option);
          }
        }
      }
      if (usePlatformClient) {
        this.client.qW("KeepAlive=True");
      }
    }

    /// <summary>
    /// Returns the pooled request to ConnectionPool2 or discards it, depending on
    /// discardConnection. Clearing client here is what makes the next request go through Initialize
    /// again.
    /// </summary>
    private void ReleaseConnection() {
      if (this.pooledRequest != null) {
        ConnectionPool2 pool = ConnectionPool2.GetInstance();
        if (this.discardConnection) {
          pool.DiscardRequest(this.pooledRequest);
        }
        else {
          pool.ReturnRequest(this.pooledRequest);
        }
        this.client = null;
        this.pooledRequest = null;
      }
    }

    /// <summary>
    /// autoDetect treats a uu value as "false" and lowercases any other value. An explicit proxy is
    /// configured only when rq() has a value and auto-detect is off, with rw() mapped to codes
    /// basic 0, digest 1, none 3, ntlm 4, negotiate 5, and rt() mapped to auto 0, always 1, never
    /// 2, tunnel 3. When auto-detect is on, the client instead gets RaiseProxyReadErrors=false and
    /// gn(true).
    /// </summary>
    private void ConfigureProxy(ServerSettings settings) {
      string autoDetect = settings.rm();
      if (StringUtil.uu(autoDetect)) {
        autoDetect = "false";
      }
      else {
        autoDetect = autoDetect.ToLower();
      }
      if (!StringUtil.uu(settings.rq()) && !autoDetect.Equals("true")) {
        this.client.t(settings.rq(), settings.rp());
        if (!StringUtil.uu(settings.rw())) {
          if (StringUtil.nk(settings.rw(), "basic")) {
            this.client.VQ(0);
          }
          else
          if (StringUtil.nk(settings.rw(), "digest")) {
            this.client.VQ(1);
          }
          else
          if (StringUtil.nk(settings.rw(), "none")) {
            this.client.VQ(3);
          }
          else
          if (StringUtil.nk(settings.rw(), "ntlm")) {
            this.client.VQ(4);
          }
          else
          if (StringUtil.nk(settings.rw(), "negotiate")) {
            this.client.VQ(5);
          }
        }
        if (!StringUtil.uu(settings.ra())) {
          this.client.gK(settings.ra());
        }
        if (!StringUtil.uu(settings.rH())) {
          this.client.gb(settings.rH());
        }
        if (!StringUtil.uu(settings.rD())) {
          this.client.qW("ProxyAuthorization=" + settings.rD());
        }
        if (StringUtil.nk(settings.rt(), "auto")) {
          this.client.Ve(0);
        }
        else
        if (StringUtil.nk(settings.rt(), "always")) {
          this.client.Ve(1);
        }
        else
        if (StringUtil.nk(settings.rt(), "never")) {
          this.client.Ve(2);
        }
        else
        if (StringUtil.nk(settings.rt(), "tunnel")) {
          this.client.Ve(3);
        }
        if (!StringUtil.uu(settings.ro())) {
          this.client.qW("ProxyExceptionsList=" + settings.ro());
        }
      }
      if (autoDetect.Equals("true")) {
        this.client.qW("RaiseProxyReadErrors=false");
        this.client.gn(true);
      }
    }

    /// <summary>
    /// Does nothing unless Er() has a value. EG() and EY() are applied only when EG() is present,
    /// and EU() maps none 0, tunnel 1, socks4 2, socks5 3 to client.Vy; any other value leaves it
    /// unset.
    /// </summary>
    private void ConfigureFirewall(ServerSettings settings) {
      bool hasFirewall = !StringUtil.uu(settings.Er());
      if (hasFirewall) {
        this.client.s();
        this.client.gg(settings.Er());
        this.client.gX(settings.EE());
        if (!StringUtil.uu(settings.EG())) {
          this.client.gd(settings.EG());
          this.client.gq(settings.EY());
        }
        if (StringUtil.nk(settings.EU(), "none")) {
          this.client.Vy(0);
        }
        else
        if (StringUtil.nk(settings.EU(), "tunnel")) {
          this.client.Vy(1);
        }
        else
        if (StringUtil.nk(settings.EU(), "socks4")) {
          this.client.Vy(2);
        }
        else
        if (StringUtil.nk(settings.EU(), "socks5")) {
          this.client.Vy(3);
        }
      }
    }

    /// <summary>
    /// The charset is always replaced with settings.L(), even when that value is null or "".
    /// </summary>
    private void ConfigureCharset(ServerSettings settings) {
      if (offlineClient != null) {
        offlineClient.h();
      }
      this.charset = settings.L();
    }

    /// <summary>
    /// The certificate store type comes from Uf() unless that is -1, in which case Uk() is
    /// converted through StringUtil.Ay. A result of -1 throws the invalid-type error quoting Uk().
    /// The password falls back to "" and the subject filter to "*". The masking flags are also set
    /// here.
    /// </summary>
    private void ConfigureSsl(ServerSettings settings) {
      if (settings.rL() != null) {
        this.client.gc(settings.rL());
      }
      if (!StringUtil.uu(settings.UG())) {
        int certStoreType = ((settings.Uf() == -1) ? StringUtil.Ay(settings.Uk()) : settings.Uf());
        string certStore = settings.UG();
        string certPassword = StringUtil.uu(settings.UL()) ? "" : settings.UL();
        string certSubjectFilter = StringUtil.uu(settings.UN()) ? "*" : settings.UN();
        if (certStoreType == -1) {
          string format = ErrorMessages.InvalidCertTypeMessage;
          object[] args = new object[1];
          args[0] = settings.Uk();
          throw ErrorMessages.CreateCodedException(format, args);
        }
        this.client.p(certStoreType, certStore, certPassword, certSubjectFilter);
      }
      if (!StringUtil.uu(settings.UU())) {
        MH.c(this.client, settings.UU(), this.logger);
      }
      this.certificateValidator = settings.rk();
      this.maskRequestBody = settings.s();
      this.maskResponseBody = settings.v();
    }

    /// <summary>
    /// The pool key combines the URL, the pool name, the certificate store, the subject filter and
    /// settings.j(). With pooling on, a pool name is required, and a protocol writer adds "-en" to
    /// the key, so requests that use a writer are kept apart from those that do not.
    /// </summary>
    private PooledRequest AcquireRequest(ServerSettings settings) {
      string poolName = settings.H();
      string certStore = settings.UG();
      string certSubjectFilter = settings.UN();
      string key = ConnectionPool2.BuildPoolKey(settings.Uo(), poolName, certStore, certSubjectFilter, settings.j());
      if (this.usePool && StringUtil.uu(poolName)) {
        throw ErrorMessages.CreateCodedException(ErrorMessages.PoolKeyMissingMessage, new object[0]);
      }
      if (this.usePool && (this.protocolWriter != null)) {
        key += "-en";
      }
      PooledRequest request = ConnectionPool2.GetInstance().Acquire(key, this.usePool);
      return request;
    }

    /// <summary>
    /// Fixed client defaults. When Uq() is not set, a built-in UserAgent string is sent. The qS(60)
    /// value here is overridden later in Initialize by settings.Uw().
    /// </summary>
    private void ConfigureDefaults(ServerSettings settings) {
      this.client.qM(0L);
      this.client.qW("FireTransferForProxyAuthErrors=true");
      this.client.qW("SynchronizeEvents=false");
      this.client.qW("InBufferSize=" + settings.Um());
      this.client.qW("SSLIncludeCertChain=True");
      if (StringUtil.uu(settings.Uq())) {
        this.client.qW("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - gzip");
      }
      else {
        this.client.qW("UserAgent=" + settings.Uq());
      }
      this.client.qW("HTTPVersion=1.1");
      this.client.Vl(1);
      this.client.qS(60);
      this.client.qW("AllowNTLMFallback=True");
      this.client.qW("ReduceMemoryAllocation=" + (this.protocolWriter != null));
    }

    /// <summary>
    /// Forwards only the platform-client, the two security-API and the HTTP2HeadersWithoutIndexing
    /// options. Initialize calls it before ConfigureDefaults, and only when pooledRequest.t() is
    /// false.
    /// </summary>
    private void ApplySecurityOptions(ServerSettings settings) {
      if (settings.k() == null) {
        return;
      }
      foreach (string option in settings.k()) {
        if (StringUtil.nk(option, "UsePlatformHTTPClient=true")) {
          this.client.qW("UsePlatformHTTPClient=true");
        }
        else if (StringUtil.nk(option, "UseInternalSecurityAPI=true")) {
          this.client.qW("UseInternalSecurityAPI=true");
        }
        else if (StringUtil.nk(option, "UseManagedSecurityAPI=true")) {
          this.client.qW("UseManagedSecurityAPI=true");
        }
        else if (StringUtil.aD(option, "HTTP2HeadersWithoutIndexing=", true)) {
          this.client.qW(option);
        }
      }
    }

    /// <summary>
    /// The order matters. The pooled request must exist before anything else, and a null one raises
    /// the idle-connection error. Security options go first. ConfigureLogging needs client for the
    /// LogLevel option. Proxy, firewall and pass-through options run only when pooledRequest.t() is
    /// false. Every exception is wrapped by ExceptionFactory.u.
    /// </summary>
    private void Initialize(ServerSettings settings) {
      try {
        this.pooledRequest = AcquireRequest(settings);
        if (this.pooledRequest == null) {
          throw ExceptionFactory.N(ErrorMessages.BuildError(ErrorMessages.IdleConnectionMessage, new object[0]).Build());
        }
        this.client = this.pooledRequest.t((ResponseSinkBase)this.sink);
        if (!this.pooledRequest.t()) {
          ApplySecurityOptions(settings);
        }
        this.ConfigureDefaults(settings);
        this.ConfigureSsl(settings);
        this.ConfigureAuthentication(settings);
        this.ConfigureLogging(settings);
        this.ConfigureCharset(settings);
        this.client.qS(settings.Uw());
        if (!this.pooledRequest.t()) {
          this.ConfigureProxy(settings);
          this.ConfigureFirewall(settings);
          this.ApplyOtherSettings(settings);
        }
      }
      catch (Exception ex) {
        throw ExceptionFactory.u(ex);
      }
    }

    /// <summary>
    /// Runs Initialize only while client is null. The charset and the two body-logging flags are
    /// read from settings before Initialize and written back after it.
    /// </summary>
    private void EnsureInitialized() {
      if (this.client == null) {
        string configuredCharset = this.settings.L();
        bool? skipBody = new bool?(this.settings.Ef());
        bool? limitBody = new bool?(this.settings.Ej());
        this.Initialize(this.settings);
        if (!StringUtil.uu(configuredCharset)) {
          this.charset = configuredCharset;
        }
        if (skipBody != null) {
          this.skipRequestBody = new bool?(skipBody.Value);
        }
        if (limitBody != null) {
          this.limitResponseBody = new bool?(limitBody.Value);
        }
      }
    }

    /// <summary>
    /// The span name adds the lowercased method; for example, "GET" gives Constants2.r +
    /// ".http.get". The elapsed milliseconds are logged at level 2 after a successful send.
    /// Failures are recorded on the span and rethrown wrapped. The finally block always ends the
    /// span, clears the sink and writer, and releases the pooled request.
    /// </summary>
    private void ExecuteTraced(string method) {
      this.span = Tracer.e.P(Constants2.r + ".http." + method.ToLower());
      this.span.L("http.method", method);
      this.span.L("url.full", UriParser.G(this.settings.Uo()));
      this.span.L("net.protocol.version", this.settings.ED());
      try {
        try {
          this.span.k();
          long start = ArrayUtil.h();
          this.discardConnection = false;
          this.SendRequest(method);
          long end = ArrayUtil.h();
          if (this.logger != null) {
            this.logger.VV(2, LogCategory.HttpResponse.WithSource(this.logSource).WithIndex(this.logIndex).WithMessage(this.requestId), "Request completed in {0} ms.", (end - start));
          }
        }
        catch (Exception ex) {
          this.span.M(ex);
          throw ExceptionFactory.u(ex);
        }
      }
      finally {
        this.span.F();
        this.responseSink = null;
        this.protocolWriter = null;
        this.ReleaseConnection();
      }
    }

    /// <summary>
    /// Clears the error state left by any earlier request, then either hands the request to the
    /// offline client or configures and dispatches the pooled client. Errors recorded by the
    /// callbacks are thrown in a fixed order: pendingError, then statusError, then the message or
    /// exception, which goes through ThrowRequestError.
    /// </summary>
    private void SendRequest(string method) {
      this.pendingError = null;
      this.statusError = null;
      this.errorMessage = null;
      this.hasErrorHandler = false;
      this.errorHandler = null;
      if (this.offlineClient != null) {
        try {
          // The offline branch still runs the full Initialize, so client exists for status, scheme
          // and logging calls.
          this.Initialize(this.settings);
          this.client.qO(this.settings.Uo());
          this.httpMethod = method;
          // An "upload" method is replaced with settings.C() and the multipart upload body, which
          // overwrites any earlier SetBody value.
          if (StringSlice.F(method, "upload")) {
            method = this.settings.C();
            this.httpMethod = method;
            this.SetBody(this.BuildUploadBody());
          }
          this.requestLogged = false;
          this.responseHandled = false;
          object payload;
          // Payload order: body followed by the E() bytes, combined through svs; otherwise the E()
          // bytes alone; otherwise GetPostData, replaced by body when body is set.
          if ((this.settings.E() != null) && (this.body != null)) {
            svs combined = new svs();
            try {
              combined.nn(this.body);
              combined.nn(StringUtil.k(this.settings.E()));
            }
            catch (Exception) {
            }
            payload = combined.q();
          }
          else if (this.settings.E() != null) {
            payload = StringUtil.k(this.settings.E());
          }
          else {
            payload = this.GetPostData();
            if (this.body != null) {
              payload = this.body;
            }
          }
          if (!StringUtil.uu(this.settings.t())) {
            this.offlineContentType = this.settings.t();
          }
          this.offlineClient.i(this.sink, method, payload);
          if (this.settings.Ub() && (this.settings.UC() != null)) {
            this.settings.UC().c();
          }
          if (this.pendingError != null) {
            throw this.pendingError;
          }
          if (this.statusError != null) {
            throw this.statusError;
          }
          if (StringUtil.uu(this.errorMessage)) {
            // A status outside 2xx, and not 101, becomes "HTTP protocol error. <code> <reason>";
            // for example, 500 with "Internal Server Error" gives "HTTP protocol error. 500
            // Internal Server Error". For scheme codes 4 and 5 with fewer than two 401s so far,
            // the request is sent once more before that message is built.
            if ((this.httpStatus > 0) && ((this.httpStatus / 100) != 2) && (this.httpStatus != 101)) {
              if (((this.client.c() == 4) || (this.client.c() == 5)) && (this.authAttempts < 2)) {
                this.offlineClient.i(this.sink, method, payload);
                if (StringUtil.uu(this.errorMessage) && this.httpStatus > 0 && (this.httpStatus / 100) != 2
                    && this.httpStatus != 101) {
                  this.errorMessage = "HTTP protocol error. " + this.httpStatus
                      + (StringUtil.uu(this.reasonPhrase) ? "" : " " + this.reasonPhrase);
                }
              }
              else {
                this.errorMessage = "HTTP protocol error. " + this.httpStatus + (StringUtil.uu(this.reasonPhrase) ? "" : " " + this.reasonPhrase);
              }
            }
          }
          if (!StringUtil.uu(this.errorMessage)) {
            this.ThrowRequestError(null, this.errorMessage);
          }
        }
        finally {
          // Runs even when an error is thrown, so the response log and the recorder are always
          // finalized in offline mode.
          this.OnTransferComplete(1);
        }
      }
      else {
        // New header and cookie maps for each request, so OnHeader and OnSetCookie never merge in
        // values from an earlier request.
        this.cookies = new ColumnEncodings();
        this.responseHeaders = new ColumnEncodings();
        this.requestLogged = false;
        this.responseHandled = false;
        this.EnsureInitialized();
        this.SetHostAndScheme(this.settings.Uo());
        this.client.qO(this.settings.Uo());
        this.client.gO(this.settings.ED());
        this.client.qM(this.settings.Uj());
        if (!StringUtil.uu(this.settings.Eo())) {
          this.client.gf(this.settings.Eo());
        }
        if (this.settings.E() != null) {
          this.client.qj((Stream)this.settings.E());
        }
        if (this.settings.UH()) {
          this.client.qW("UseChunkedEncoding=true");
        }
        this.client.Vl(this.settings.Ek());
        if (!StringUtil.uu(this.settings.G())) {
          this.client.W(this.settings.G());
        }
        if (!StringUtil.uu(this.settings.rC())) {
          this.client.gE(this.settings.rC());
        }
        if (!StringUtil.uu(this.settings.Y())) {
          this.client.q(this.settings.Y());
        }
        if (!StringUtil.uu(this.settings.t())) {
          this.client.L(this.settings.t());
        }
        if (this.settings.N() != null) {
          IStreamSource names = this.settings.N().Jn();
          while (names.cb()) {
            string name = (string)names.cI();
            this.client.h(name, this.settings.N().t(name));
          }
        }
        // BuildOtherHeaders ends every line with "\r\n", so the last two characters are cut before
        // the block is passed to client.gu.
        if ((this.settings.EL() != null) && (this.settings.EL().M() > 0)) {
          string otherHeaders = this.BuildOtherHeaders();
          this.client.gu(StringSlice.s(otherHeaders, 0, otherHeaders.Length - 2));
        }
        else {
          this.client.gu("");
        }
        string baseUrl = null;
        byte[] data = this.body;
        // The body falls back to postData encoded in the configured charset.
        if (data == null) {
          data = StringUtil.EO(this.postData, this.charset);
        }
        // For PATCH, PUT and DELETE, a null or empty body is built from formFields, using the
        // encoding from q(), or "URL" when none is set.
        if (StringUtil.nk(method, "patch") || StringUtil.nk(method, "put") || StringUtil.nk(method, "delete")) {
          this.client.gM(method.ToUpper());
          string encoding = StringUtil.na(this.settings.q(), "URL");
          if ((data == null) || (data.Length == 0)) {
            data = this.BuildRequestBody(encoding);
          }
          this.client.gr(data);
        }
        else
        if (StringUtil.nk(method, "get")) {
          if (!StringUtil.uu(this.settings.rU())) {
            this.client.gV(this.settings.rU());
          }
          if (this.settings.rG() != null) {
            this.client.qY((Stream)this.settings.rG());
          }
          this.client.gM("GET");
          // When Ep() holds and data is non-null, the body is attached to the GET. The local
          // method becomes "POST", so the dispatch below falls through to the final qn branch.
          if (this.settings.Ep() && (data != null)) {
            this.client.gr(data);
            method = "POST";
          }
        }
        else if (StringSlice.F(method, "post")) {
          string encoding = StringUtil.na(this.settings.q(), "URL");
          // Query-string encoding turns the POST into a GET with the fields on the URL. The URL is
          // always joined with '?' and written into settings for the duration of the request.
          if (StringSlice.F(encoding, "querystring")) {
            baseUrl = this.settings.Uo();
            string url = this.settings.Uo() + "?" + ResponseWriter.EncodeFormFields(formFields);
            this.settings.jB(url);
            this.client.qO(url);
            this.client.gM("GET");
          }
          else {
            if ((data == null) || (data.Length == 0)) {
              data = this.BuildRequestBody(encoding);
            }
            this.client.gM("POST");
            this.client.gr(data);
          }
        }
        else
        if (StringSlice.F(method, "upload")) {
          data = this.BuildUploadBody();
          this.client.gM(StringUtil.Gf(this.settings.C()));
          this.client.gr(data);
        }
        else
        if (!StringUtil.uu(method)) {
          this.client.gM(StringUtil.Gf(method));
        }
        // UD() is in seconds; for example, 30 gives a deadline 30000 ms after ArrayUtil.h().
        if (this.settings.UD() > 0) {
          long deadline = ArrayUtil.h() + ((long)this.settings.UD()) * 1000L;
          this.sink.SetTimeout(deadline);
        }
        Exception failure = null;
        if (this.settings.Ub() && (this.settings.UC() != null)) {
          this.settings.UC().c();
        }
        // Dispatch is by the local method, which may have changed above. GET, HEAD and PUT each
        // have their own call. DELETE uses qn after setting the DELETE verb again when there is a
        // body or an E() stream, and qL otherwise. Everything else uses qn.
        try {
          if (StringSlice.F(method, "get")) {
            this.client.qr(this.client.cO());
          }
          else
          if (StringSlice.F(method, "head")) {
            this.client.qI(this.client.cO());
          }
          else
          if (StringSlice.F(method, "put")) {
            this.client.qb(this.client.cO());
          }
          else
          if (StringSlice.F(method, "delete")) {
            if ((data != null) && (data.Length != 0) || (this.settings.E() != null)) {
              this.client.gM("DELETE");
              this.client.qn(this.client.cO());
            }
            else {
              this.client.qL(this.client.cO());
            }
          }
          else {
            this.client.qn(this.client.cO());
          }
        }
        catch (Exception ex) {
          ResponseWriter.RequestErrorMessage message = new ResponseWriter.RequestErrorMessage();
          message.Error = ex;
          message.Owner = this;
          ExceptionScope.Log(message.Error);
          // A WebRequestException or a timed-out sink marks the pooled request for discard. The
          // failed request is logged unless its headers were already logged, and a full trace is
          // logged when the LogHttpErrorTrace option is present.
          if ((message.Error is WebRequestException) || this.sink.IsTimedOut()) {
            this.discardConnection = true;
          }
          if (!this.requestLogged && (this.logger != null)) {
            this.logger.VK(2, LogCategory.HttpRequest.WithSource(this.logSource).WithIndex(this.logIndex).WithMessage(this.requestId), new LogEntry(message.Build));
          }
          if ((this.logger != null) && this.settings.F("LogHttpErrorTrace=true")) {
            this.logger.VK(2, LogCategory.HttpRequest.WithSource(this.logSource).WithIndex(this.logIndex).WithMessage(this.requestId), new LogEntry(message.BuildTrace));
          }
          failure = message.Error;
        }
        finally {
          // Restores the URL that the query-string POST path wrote into settings.
          if (baseUrl != null) {
            this.settings.jB(baseUrl);
          }
          // Handles the response here when no callback did, passing the failure so that a missing
          // status line can become an error.
          if (!this.responseHandled) {
            this.HandleResponse(failure);
          }
          // On failure the sink or writer still receives a final event for direction 1.
          // OnTransferComplete is skipped for 401 and 407.
          if (failure != null) {
            if (this.responseSink != null) {
              this.responseSink.WriteFinal(1);
            }
            else if (this.protocolWriter != null) {
              this.protocolWriter.WriteFinal(1);
            }
            if ((this.httpStatus != 401) && (this.httpStatus != 407)) {
              this.OnTransferComplete(1);
            }
          }
          if (this.pendingError != null) {
            throw this.pendingError;
          }
          if (this.statusError != null) {
            throw this.statusError;
          }
          if (failure != null) {
            this.ThrowRequestError(failure, null);
          }
        }
      }
    }

    /// <summary>
    /// Passes the URL's host and scheme to the client; a URL that System.Uri cannot parse throws
    /// before anything is sent.
    /// </summary>
    private void SetHostAndScheme(string url) {
      Uri uri = new Uri(url);
      this.client.qu(uri.Host);
      this.client.qc(uri.Scheme);
    }

    /// <summary>
    /// Masks only with the ParameterMasker.axg patterns, with no content type; this is used for
    /// URLs and request header dumps.
    /// </summary>
    private string MaskRequest(string text) {
      string masked = this.requestMasker.i(text, null, ParameterMasker.axg);
      return masked;
    }

    /// <summary>
    /// Direction 0 uses the request masker with the offline content type or client.u(). Direction 1
    /// uses the response masker with the response Content-Type. Any other direction returns the
    /// text unchanged. When useContentType is false, the content type is dropped and the axg
    /// patterns are used instead.
    /// </summary>
    private string MaskContent(int direction, string text, bool useContentType) {
      string contentType = "";
      ParameterMasker masker = null;
      if (direction == 0) {
        masker = this.requestMasker;
        contentType = ((this.offlineClient != null) ? this.offlineContentType : this.client.u());
      }
      else if (direction == 1) {
        masker = this.responseMasker;
        contentType = GetContentType();
      }
      if (masker != null) {
        string[] patterns = null;
        if (!useContentType) {
          contentType = null;
          patterns = ParameterMasker.axg;
        }
        text = masker.i(text, contentType, patterns);
      }
      string masked = text;
      return masked;
    }

    /// <summary>
    /// Each part is "\r\n", then the headers, then the value, then "\r\n", then the Boundary bytes.
    /// CR and LF are stripped from a field's content type, and a Content-Type line is added only
    /// when something remains. Byte-array values are passed through StringUtil.uQ under a base64
    /// transfer-encoding header.
    /// </summary>
    private string BuildMultipartParts(IList<FormField> fields) {
      TextBuilder parts = new TextBuilder();
      foreach (FormField field in fields) {
        string contentTypeHeader = "";
        if (!StringUtil.uu(field.ContentType)) {
          string contentType = Regex.Replace(field.ContentType, "[\\r\\n]", "").Trim();
          if (!StringUtil.uu(contentType)) {
            contentTypeHeader = "Content-Type: " + contentType + "\r\n";
          }
        }
        string headers = "Content-Disposition: form-data; name=\"" + field.Name + "\"\r\n" + ((field.Value is Byte[]) ? "Content-Transfer-Encoding: base64\r\n" : "") + contentTypeHeader + "\r\n";
        parts.ZT("\r\n");
        parts.ZT(headers);
        parts.ZT((field.Value is Byte[]) ? StringUtil.uQ((byte[])field.Value) : field.Value);
        parts.ZT("\r\n");
        parts.ZT(StringUtil.EQ(ResponseWriter.Boundary, this.charset));
      }
      string result = parts.ToString();
      return result;
    }

    /// <summary>
    /// Only "multipartformdata" builds a multipart body: Boundary, then the encoded parts, then the
    /// two-byte terminator, and the matching multipart content type is set. Every other encoding
    /// produces url-encoded form fields.
    /// </summary>
    private byte[] BuildRequestBody(string encoding) {
      byte[] data = null;
      if (StringUtil.nk(encoding, "multipartformdata")) {
        data = new byte[0];
        int offset = ResponseWriter.Boundary.Length;
        data = ResponseWriter.Resize(data, offset);
        ResponseWriter.CopyInto(ResponseWriter.Boundary, data, 0);
        if ((this.formFields != null) && (this.formFields.Count > 0)) {
          byte[] parts = StringUtil.EO(this.BuildMultipartParts(this.formFields), this.charset);
          offset = data.Length;
          data = ResponseWriter.Resize(data, data.Length + parts.Length);
          ResponseWriter.CopyInto(parts, data, offset);
        }
        offset = data.Length;
        data = ResponseWriter.Resize(data, offset + 2);
        byte[] terminator = new byte[2];
        terminator[0] = 45;
        terminator[1] = 45;
        ResponseWriter.CopyInto(terminator, data, offset);
        this.SetContentType("multipart/form-data; boundary=\"####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####\"");
      }
      else {
        data = StringUtil.EO(EncodeFormFields(formFields), charset);
      }
      byte[] result = data;
      return result;
    }

    /// <summary>
    /// Same layout as the multipart body, with uploadData inserted after the form parts. The
    /// content type is set first, so it is present even when there are no fields or data.
    /// </summary>
    private byte[] BuildUploadBody() {
      this.SetContentType("multipart/form-data; boundary=\"####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####\"");
      byte[] data = new byte[0];
      int offset = ResponseWriter.Boundary.Length;
      data = ResponseWriter.Resize(data, offset);
      ResponseWriter.CopyInto(ResponseWriter.Boundary, data, 0);
      if ((formFields != null) && (formFields.Count > 0)) {
        byte[] parts = StringUtil.EO(this.BuildMultipartParts(formFields), this.charset);
        offset = data.Length;
        data = ResponseWriter.Resize(data, data.Length + parts.Length);
        ResponseWriter.CopyInto(parts, data, offset);
      }
      if ((this.uploadData != null) && (this.uploadData.Length > 0)) {
        offset = data.Length;
        data = ResponseWriter.Resize(data, data.Length + this.uploadData.Length);
        ResponseWriter.CopyInto(this.uploadData, data, offset);
      }
      offset = data.Length;
      data = ResponseWriter.Resize(data, offset + 2);
      byte[] terminator = new byte[2];
      terminator[0] = 45;
      terminator[1] = 45;
      ResponseWriter.CopyInto(terminator, data, offset);
      byte[] result = data;
      return result;
    }

    /// <summary>
    /// Writes the content type to both the client and settings, so the masking and recording paths
    /// that read settings see the same value.
    /// </summary>
    private void SetContentType(string contentType) {
      this.client.L(contentType);
      this.settings.u(contentType);
    }

    /// <summary>
    /// Writes one "Name: value\r\n" line per entry of settings.EL(), with "\"\"" in place of a
    /// value that fails the uu check. For example, an entry X with value 1 gives "X: 1\r\n".
    /// </summary>
    private string BuildOtherHeaders() {
      TextBuilder headers = new TextBuilder();
      IStreamSource names = this.settings.EL().k();
      while (names.cb()) {
        string name = (string)names.cI();
        string value = (string)this.settings.EL().i(name);
        headers.ZT(name);
        headers.ZT(": ");
        if (StringUtil.uu(value)) {
          headers.ZT("\"\"");
        }
        else {
          headers.ZT(value);
        }
        headers.ZT("\r\n");
      }
      string result = headers.ToString();
      return result;
    }

    /// <summary>
    /// Text-mode buffers always keep the bytes (keep is forced to true). Only hex buffers honour
    /// keep=false, which logs the data immediately as text.
    /// </summary>
    private void WriteBuffer(ResponseWriter.LogBuffer buffer, byte[] data, bool keep) {
      if (buffer != null) {
        if (buffer.Mode == 0) {
          keep = true;
        }
        this.AppendToBuffer(buffer, data, 0, data.Length, keep);
      }
    }

    /// <summary>
    /// When the chunk fits and keep holds, it is appended. Otherwise the buffered bytes are flushed
    /// and the buffer is reset, and then the chunk is either logged at once as text (when keep is
    /// false), copied into the fresh buffer, or logged directly when it is at least the buffer's
    /// size. For example, Length 8000 with a 500-byte chunk flushes the 8000 bytes and then stores
    /// the 500.
    /// </summary>
    private void AppendToBuffer(ResponseWriter.LogBuffer buffer, byte[] data, int offset, int count, bool keep) {
      if (buffer != null) {
        int free = buffer.Data.Length - buffer.Length;
        if (free < count || !keep) {
          if (buffer.Length > 0) {
            buffer.Flush(3, this.logger);
          }
          buffer.Length = 0;
          buffer.Data = new byte[buffer.Data.Length];
          if (!keep) {
            buffer.WriteText(3, this.logger, data, offset, count);
          }
          else if (count < buffer.Data.Length) {
            ArrayUtil.h(data, offset, buffer.Data, 0, count);
            buffer.Length += count;
          }
          else {
            buffer.WriteDirect(3, this.logger, data, offset, count);
          }
        }
        else {
          ArrayUtil.h(data, offset, buffer.Data, buffer.Length, count);
          buffer.Length += count;
        }
      }
    }

    /// <summary>
    /// Direction 0 is the request and 1 the response. Buffers are reset, the request line and
    /// header dumps are logged at levels 2 and 3, and the response buffer switches to hex when
    /// settings.A rejects the content type. After the headers, the response is handled once per
    /// hop, and requestLogged is set after a request.
    /// </summary>
    private void OnHeadersComplete(int direction) {
      if (this.logger != null) {
        if (direction == 0) {
          if (this.requestBuffer != null) {
            this.requestBuffer.Length = 0;
          }
          if (this.logger.Kd(2, LogCategory.HttpRequest)) {
            string url = this.MaskRequest(this.client.cO());
            this.logger.VV(2, LogCategory.HttpRequest.WithSource(this.logSource).WithIndex(this.logIndex).WithMessage(this.requestId), "{0} {1}", this.client.NB().ToUpper(), url);
          }
        }
        else {
          if (this.responseBuffer != null) {
            this.responseBuffer.Length = 0;
            if (!this.settings.A(this.GetContentType())) {
              this.responseBuffer.Mode = 1;
              this.responseIsBinary = true;
            }
          }
          this.responseHeadersLogged = false;
        }
        if (direction == 0) {
          if (this.logger.Kd(3, LogCategory.HttpRequest)) {
            TextBuilder log = new TextBuilder();
            log.ZT("[");
            // Reports whether the pooled request was reused or new. The password is passed through
            // StringUtil.aG before it is written.
            if (this.pooledRequest.h()) {
              log.ZT("Reused");
            }
            else {
              log.ZT("New");
            }
            log.ZT("]\r\n[HTTP Headers]\r\n");
            log.ZT("HTTP Auth Scheme: ").ZT((object)this.client.c());
            log.ZT("\r\nUser: ").ZT(this.client.cZ());
            log.ZT("\r\nPassword: ").ZT(StringUtil.aG(this.client.Nu(), ".", "*")).ZT("\r\n");
            if ((this.client.c() == 4) && StringUtil.uu(this.client.cZ()) && StringUtil.uu(this.client.Nu())) {
              log.ZT("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
              if (this.httpStatus == 401) {
                log.ZT("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
              }
            }
            if (this.client.c() == 5) {
              log.ZT("\r\nKerberos: ").ZT(this.client.qW("KerberosLog")).ZT("\r\n");
            }
            // Falls back to the headers collected by OnHeader in offline mode.
            string sentHeaders = this.client.qW("SentHeaders");
            if (StringUtil.uu(sentHeaders)) {
              sentHeaders = this.offlineRequestHeaders.ToString();
            }
            log.ZT(this.MaskRequest(StringUtil.hA(sentHeaders)));
            log.ZT("\r\n");
            this.logger.VV(3, LogCategory.HttpRequest.WithSource(this.logSource).WithIndex(this.logIndex).WithMessage(this.requestId), this.MaskRequest(log.ToString()));
          }
        }
        else {
          if (this.logger.Kd(3, LogCategory.HttpResponse)) {
            TextBuilder log = new TextBuilder();
            log.ZT("\r\n[HTTP Headers]");
            string receivedHeaders = this.client.cQ();
            if (StringUtil.uu(receivedHeaders)) {
              receivedHeaders = this.offlineResponseHeaders.ToString();
            }
            log.ZT("\r\n").ZT(this.client.cE()).ZT("\r\n").ZT(this.MaskContent(1, StringUtil.hA(receivedHeaders), false));
            this.logger.VV(3, LogCategory.HttpResponse.WithSource(this.logSource).WithIndex(this.logIndex).WithMessage(this.requestId), log.ToString());
            this.responseHeadersLogged = true;
          }
        }
      }
      // During the scheme 4/5 handshakes, an earlier 401 would have marked the response handled,
      // so the flag is cleared here to let the final response reach HandleResponse.
      if (((this.client.c() == 4) || (this.client.c() == 5)) && (this.authAttempts >= 1)) {
        this.responseHandled = false;
      }
      if (direction == 1 && !this.responseHandled) {
        this.HandleResponse(null);
      }
      else if (direction == 0) {
        this.requestLogged = true;
      }
    }

    /// <summary>
    /// Turns the current status into recorded errors. A missing status line with an exception
    /// becomes an "Invalid HTTP response" error. Codes listed in rx() set pendingError, codes
    /// listed in rr() set statusError, and statuses of 400 and above install an error handler.
    /// Redirects 301/302 leave responseHandled false so that the next hop is handled.
    /// </summary>
    private void HandleResponse(Exception error) {
      ResponseWriter.ErrorHolder holder = new ResponseWriter.ErrorHolder();
      holder.Error = error;

      if ((this.httpStatus == 301) || (this.httpStatus == 302)) {
      }
      else {
        this.responseHandled = true;
      }
      if ((this.httpStatus == 0) && StringUtil.uu(this.reasonPhrase)) {
        string message = null;
        if (holder.Error != null) {
          message = holder.Error.Message;
        }
        if (message != null) {
          bool ignored;
          // Host-not-found errors, errors matched by ExceptionScope.Filter, and thread
          // interruptions are not turned into a pending error here.
          if (!RequestErrorBuilder.IsHostNotFound(holder.Error) && !ExceptionScope.Filter(holder.Error) && !message.Contains("Thread was interrupted")) {
            ignored = false;
          }
          else {
            ignored = true;
          }
          if (!ignored) {
            ResponseWriter.InvalidResponseMessage logMessage = new ResponseWriter.InvalidResponseMessage();
            logMessage.Holder = holder;
            TextBuilder text = new TextBuilder();
            // Builds text such as "Invalid HTTP response from host:port! <message>.", leaving out
            // the " from" part when FormatHostPort gives nothing.
            string hostPort = RequestErrorBuilder.FormatHostPort(this.settings.Uo());
            text.ZT("Invalid HTTP response");
            if (!StringUtil.uu(hostPort)) {
              text.ZT(" from " + hostPort);
            }
            text.ZT("!");
            if (message != null) {
              text.ZT(" ").ZT(message).ZT(".");
            }
            logMessage.Text = text.ToString();
            if ((holder.Error != null) && (this.logger != null)) {
              this.logger.VK(2, LogCategory.HttpResponse.WithSource(this.logSource).WithIndex(this.logIndex).WithMessage(this.requestId), new LogEntry(logMessage.Build));
            }
            ErrorRecord.ErrorRecordBuilder record = this.CreateError().SetMessage(logMessage.Text);
            // Transient web errors get the fixed code 262145 instead of the default one.
            if ((holder.Error is WebRequestException) && RequestErrorBuilder.IsTransientWebError((WebRequestException)(object)holder.Error)) {
              record.SetCode(262145);
            }
            CodedException exception = ExceptionFactory.v(record.Build(), holder.Error);
            ExceptionFactory.r(exception, 0);
            this.SetPendingError(exception);
          }
        }
      }
      int statusCode = this.GetStatusCode();
      string statusText = GetStatusText();
      // Every listed code that matches replaces pendingError, so the last matching entry wins. The
      // message has the form "Code: 404, Status: Not Found.".
      if ((this.settings.rx() != null) && (this.settings.rx().Length > 0)) {
        int index = 0;
        while (index < this.settings.rx().Length) {
          if (statusCode == this.settings.rx()[index]) {
            ResponseWriter.StatusErrorMessage logMessage = new ResponseWriter.StatusErrorMessage();
            logMessage.Holder = holder;
            TextBuilder text = new TextBuilder();
            text.ZT("Code: ").ZT((object)statusCode).ZT(", Status: ").ZT(statusText).ZT(".");
            logMessage.Text = text.ToString();
            if ((holder.Error != null) && (this.logger != null)) {
              this.logger.VK(2, LogCategory.HttpResponse.WithSource(this.logSource).WithIndex(this.logIndex).WithMessage(this.requestId), new LogEntry(logMessage.Build));
            }
            this.SetPendingError((CodedException)ExceptionFactory.v(this.CreateError().SetMessage(logMessage.Text).Build(), holder.Error));
          }
          index++;
        }
      }
      if ((this.settings.rr() != null) && (this.settings.rr().Length > 0)) {
        int index = 0;
        while (index < this.settings.rr().Length) {
          if (statusCode == this.settings.rr()[index]) {
            this.statusError = ExceptionFactory.i(this.CreateError().SetMessageFormat("{0}: {1}", new object[] { statusCode, statusText }).Build(), holder.Error);
          }
          index++;
        }
      }
      // The configured content type, when present, overrides the response's own Content-Type for
      // the handler. The handler's status error is kept only when no pendingError exists yet. A
      // CodedException raised while setting up the handler is written into the response log buffer
      // instead of being thrown.
      if (this.httpStatus >= 400) {
        try {
          string configuredType = this.settings.i();
          string contentType = StringUtil.uu(configuredType) ? this.GetContentType() : configuredType;
          this.errorHandler = this.settings.Us();
          if (this.errorHandler == null) {
            this.errorHandler = new ResponseHandlerBase(contentType, this.settings);
          }
          this.errorHandler.Configure(this.httpStatus, this.responseHeaders, contentType);
          this.errorHandler.SetError(this.CreateError());
          this.hasErrorHandler = true;
          if (this.pendingError == null) {
            this.SetPendingError(this.errorHandler.MapStatusError(this.httpStatus, holder.Error));
          }
        }
        catch (CodedException ex) {
          if (this.logger != null) {
            this.WriteBuffer(this.responseBuffer, DescribeMaskingError(ex), false);
          }
        }
      }
    }

    /// <summary>
    /// Called once per direction when a transfer ends, and also directly by SendRequest. It passes
    /// the transfer to the recorder, logs the masked buffered body, and logs the response headers
    /// if no earlier step did. Finally, when an error handler exists, its message is copied into
    /// errorMessage, which the offline branch checks.
    /// </summary>
    private void OnTransferComplete(int direction) {
      if (this.recorder != null) {
        this.recorder.j(this.client, this.settings, this.charset, direction, (string)this.responseHeaders.i("content-type"));
      }
      if (this.logger != null) {
        if (direction == 0) {
          if (this.logger.Kd(3, null) && (this.requestBuffer != null)) {
            if (this.requestBuffer.Length > 0) {
              // Masking runs over the whole buffered text here. ReplaceBufferContent rewrites the
              // buffer before Flush logs it.
              if (this.maskRequestBody && !this.requestIsBinary) {
                this.ReplaceBufferContent(direction, StringUtil.Vc(this.requestBuffer.Data, 0, this.requestBuffer.Length));
              }
              this.requestBuffer.Flush(3, this.logger);
            }
          }
        }
        else if (direction == 1) {
          if (this.logger.Kd(3, LogCategory.HttpResponse)) {
            if (!this.responseHeadersLogged) {
              string receivedHeaders = this.client.cQ();
              if (StringUtil.uu(receivedHeaders)) {
                receivedHeaders = this.offlineResponseHeaders.ToString();
              }
              TextBuilder log = new TextBuilder();
              log.ZT("\r\n[HTTP Headers]");
              log.ZT("\r\n").ZT(this.client.cE()).ZT("\r\n").ZT(this.MaskContent(1, StringUtil.hA(receivedHeaders), false));
              this.logger.VV(3, LogCategory.HttpResponse.WithSource(this.logSource).WithIndex(this.logIndex).WithMessage(this.requestId), log.ToString());
              this.responseHeadersLogged = true;
            }
            if (this.responseBuffer != null) {
              if (this.responseBuffer.Length > 0) {
                if (this.maskResponseBody && !this.responseIsBinary) {
                  this.ReplaceBufferContent(direction, StringUtil.Vc(this.responseBuffer.Data, 0, this.responseBuffer.Length));
                }
                this.responseBuffer.Flush(3, this.logger);
              }
            }
          }
          // A level-2 summary pairs the client's status from cE() with its BytesTransferred value.
          if ((this.client != null) && this.logger.Kd(2, LogCategory.HttpResponse)) {
            this.logger.VV(2, LogCategory.HttpResponse.WithSource(this.logSource).WithIndex(this.logIndex).WithMessage(this.requestId), "{0}, {1} Bytes Transferred", this.client.cE(), this.client.qW("BytesTransferred"));
          }
        }
      }
      if (this.hasErrorHandler) {
        this.errorMessage = this.errorHandler.BuildMessage();
      }
    }

    /// <summary>
    /// Masks the buffered text with content-type-aware rules, then refills the cleared buffer with
    /// the masked bytes. If encoding the masked text throws a CodedException, a description of the
    /// error is logged in its place.
    /// </summary>
    private void ReplaceBufferContent(int direction, string text) {
      string masked = this.MaskContent(direction, text, true);
      if (direction == 0) {
        if (this.requestBuffer != null) {
          this.requestBuffer.Length = 0;
          this.requestBuffer.Data = new byte[this.requestBuffer.Data.Length];
          try {
            this.WriteBuffer(this.requestBuffer, StringUtil.hc(masked), true);
          }
          catch (CodedException ex) {
            this.WriteBuffer(this.requestBuffer, this.DescribeMaskingError(ex), false);
          }
        }
      }
      else {
        if (this.responseBuffer != null) {
          this.responseBuffer.Length = 0;
          this.responseBuffer.Data = new byte[this.responseBuffer.Data.Length];
          try {
            this.WriteBuffer(this.responseBuffer, StringUtil.hc(masked), true);
          }
          catch (CodedException ex) {
            this.WriteBuffer(this.responseBuffer, this.DescribeMaskingError(ex), false);
          }
        }
      }
    }

    /// <summary>
    /// A zero-length chunk is ignored entirely. Otherwise the recorder receives the raw bytes. At
    /// level 3, the request body is buffered unless skipRequestBody is true, and the response body
    /// only when limitResponseBody is not true or the status is listed in bodyLogStatusCodes. Text
    /// bodies are masked chunk by chunk when masking is on.
    /// </summary>
    private void OnData(int direction, byte[] data, int offset, int count) {
      if (count != 0) {
        if (this.recorder != null) {
          this.recorder.c(direction, data, offset, count);
        }
        if ((this.logger != null) && this.logger.Kd(3, null)) {
          bool logRequestBody;
          if (!this.skipRequestBody.HasValue || !this.skipRequestBody.Value) {
            logRequestBody = true;
          }
          else {
            logRequestBody = false;
          }
          bool logResponseBody;
          if (!this.limitResponseBody.HasValue || !this.limitResponseBody.Value || this.bodyLogStatusCodes.Contains(StringUtil.Gs(this.httpStatus))) {
            logResponseBody = true;
          }
          else {
            logResponseBody = false;
          }
          if ((direction == 0) && logRequestBody) {
            if (this.maskRequestBody && !this.requestIsBinary) {
              try {
                data = StringUtil.hc(this.MaskContent(direction, StringUtil.Vc(data, offset, count), true));
              }
              catch (CodedException ex) {
                // If masking fails on a request chunk, an error description is logged and an empty
                // chunk is buffered instead.
                this.WriteBuffer(this.requestBuffer, this.DescribeMaskingError(ex), false);
                data = new byte[0];
                offset = 0;
              }
              count = data.Length;
            }
            this.AppendToBuffer(this.requestBuffer, data, offset, count, true);
          }
          else if ((direction == 1) && logResponseBody) {
            if (this.maskResponseBody && !this.responseIsBinary) {
              try {
                data = StringUtil.hc(this.MaskContent(direction, StringUtil.Vc(data, offset, count), true));
              }
              catch (CodedException ex) {
                // If masking fails on a response chunk, an error description is logged and the
                // chunk is left out of the log.
                this.WriteBuffer(this.responseBuffer, this.DescribeMaskingError(ex), false);
                logResponseBody = false;
              }
              count = data.Length;
            }
            if (logResponseBody) {
              this.AppendToBuffer(this.responseBuffer, data, offset, count, true);
            }
          }
        }
        // The error handler receives data and count as they stand at this point, which are the
        // masked bytes when response masking replaced them. Only the first handler error is kept.
        if ((direction == 1) && this.hasErrorHandler) {
          if (this.pendingError == null) {
            this.SetPendingError(this.errorHandler.ProcessBody(data, offset, count));
          }
        }
      }
    }

    /// <summary>
    /// Clears the per-hop logging state, so the next hop's response headers are logged again and
    /// its request body starts from an empty buffer.
    /// </summary>
    private void LogRedirect(string location, bool[] accept) {
      bool logEnabled = this.logger != null && this.logger.Kd(2, LogCategory.HttpRequest);
      if (logEnabled) {
        this.logger.VV(2, LogCategory.HttpRequest.WithSource(this.logSource).WithIndex(this.logIndex).WithMessage(this.requestId), "Redirecting to {0}", location);
      }
      this.responseHeadersLogged = false;
      if (this.requestBuffer != null) {
        this.requestBuffer.Length = 0;
      }
    }

    /// <summary>
    /// Returns an empty array unless logger.Kd(2, HttpRequest) holds. Otherwise it returns the
    /// category prefix followed by "Exception: " and StringUtil.hR(error) as bytes. A
    /// CodedException during encoding also leaves the result empty.
    /// </summary>
    private byte[] DescribeMaskingError(CodedException error) {
      byte[] data = new byte[0];
      if (this.logger != null && this.logger.Kd(2, LogCategory.HttpRequest)) {
        StringBuilder text = new StringBuilder();
        LogCategory.HttpRequest.WithSource(this.logSource).WithIndex(this.logIndex).WithMessage(this.requestId).AppendTo(text);
        text.Append("Exception: ").Append(StringUtil.hR(error));
        try {
          data = StringUtil.hc(text.ToString());
        }
        catch (CodedException) {
        }
      }
      byte[] result = data;
      return result;
    }

    /// <summary>
    /// The message is chosen from the handler's message, then the given message, then the status
    /// text, and passed through RequestErrorBuilder, whose ThrowIfFailed may throw first. Any
    /// exception from the handler takes precedence next. Otherwise a status from 100 to 600 gives
    /// an error carrying the status (a dedicated one for 401), and any other status gives an error
    /// without status properties.
    /// </summary>
    private void ThrowRequestError(Exception cause, string message) {
      ResponseWriter.FailureMessage logMessage = new ResponseWriter.FailureMessage();
      logMessage.Error = cause;
      string handlerMessage = (this.errorHandler == null) ? null : this.errorHandler.BuildMessage();
      handlerMessage = StringUtil.na(handlerMessage, message);
      RequestErrorBuilder builder = new RequestErrorBuilder(logMessage.Error, UriParser.G(this.settings.Uo()), this.httpStatus).WithMessage(handlerMessage).WithFallbackMessage(this.GetStatusText()).ThrowOnFailure(this.settings.rb()).WithFailurePatterns(this.settings.rv()).WithRecord(this.CreateError());
      string text = builder.GetMessage();
      builder.WithMessage(text);
      builder.ThrowIfFailed();
      text = StringUtil.na(this.errorMessage, text);
      logMessage.Text = text;
      if (this.logger != null) {
        this.logger.VK(2, LogCategory.HttpResponse.WithSource(this.logSource).WithIndex(this.logIndex).WithMessage(this.requestId), new LogEntry(logMessage.Build));
      }
      text = StringUtil.na(text, "Error");
      if (this.errorHandler != null) {
        CodedException handlerError = this.errorHandler.GetError();
        if (handlerError != null) {
          throw handlerError;
        }
      }
      if ((this.httpStatus >= 100) && (this.httpStatus <= 600)) {
        if (this.httpStatus == 401) {
          throw ExceptionFactory.D(this.CreateError().SetMessage(text).Build());
        }
        throw ExceptionFactory.r(this.CreateError().SetMessage(text).Build());
      }
      throw ExceptionFactory.r(this.CreateError(false).SetMessage(text).Build());
    }

    /// <summary>
    /// Builds the stored cookie text; for example, value "x" with path "/" and secure gives "x;
    /// path=/; secure". A repeated name turns the single entry into a StringList2 holding both
    /// values, and further repeats are appended to that list.
    /// </summary>
    private void AddCookie(string name, string value, string expires, string domain, string path, bool secure) {
      string cookie = value;
      if (!StringUtil.uu(expires)) {
        cookie = cookie + "; expires=" + expires;
      }
      if (!StringUtil.uu(domain)) {
        cookie = cookie + "; domain=" + domain;
      }
      if (!StringUtil.uu(path)) {
        cookie = cookie + "; path=" + path;
      }
      if (secure) {
        cookie += "; secure";
      }
      if (this.cookies.ContainsKey(name)) {
        if (this.cookies.i(name) is StringList2 values) {
          values.Add(cookie);
        }
        else {
          values = new StringList2();
          values.Add((string)this.cookies.i(name));
          values.Add(cookie);
          this.cookies.Remove(name);
          this.cookies.u(name, values);
        }
      }
      else {
        this.cookies.u(name, cookie);
      }
    }

    /// <summary>
    /// Joins "name=value" pairs with "&amp;". Byte-array values go through StringUtil.uQ and
    /// strings through StringUtil.uh. A DecodeException leaves that field's value empty while
    /// keeping "name=".
    /// </summary>
    private static string EncodeFormFields(IList<FormField> fields) {
      TextBuilder query = new TextBuilder();
      foreach (FormField field in fields) {
        if (query.Y() > 0) {
          query.ZT("&");
        }
        query.ZT(field.Name);
        query.ZT("=");
        try {
          query.ZT((field.Value is Byte[]) ? StringUtil.uQ((byte[])field.Value) : StringUtil.uh((string)field.Value));
        }
        catch (DecodeException) {
        }
      }
      string result = query.ToString();
      return result;
    }

    /// <summary>
    /// Returns a new array of the given size holding the leading bytes of source; extra space is
    /// zero-filled. For example, resizing 3 bytes to 5 keeps the 3 bytes followed by 2 zeros.
    /// </summary>
    private static byte[] Resize(byte[] source, int size) {
      byte[] resized = new byte[size];
      int count = ((size < source.Length) ? size : source.Length);
      int index = 0;
      while (index < count) {
        resized[index] = source[index];
        index++;
      }
      byte[] result = resized;
      return result;
    }

    /// <summary>
    /// Copies as much of source as fits from offset to the end of target. For example, 4 bytes into
    /// a 10-byte target at offset 8 copies only the first 2.
    /// </summary>
    private static void CopyInto(byte[] source, byte[] target, int offset) {
      int count = target.Length - offset;
      count = ((count < source.Length) ? count : source.Length);
      int index = 0;
      while (index < count) {
        target[offset + index] = source[index];
        index++;
      }
    }

    /// <summary>
    /// Converts logger levels to the client LogLevel: values up to 1 give 0, 2 gives 1, 3 gives 2,
    /// and anything higher gives 3.
    /// </summary>
    private static int ToHttpLogLevel(int level) {
      int result;
      if (level <= 1) {
        result = 0;
      }
      else if (level == 2) {
        result = 1;
      }
      else if (level == 3) {
        result = 2;
      }
      else {
        result = 3;
      }
      return result;
    }

    /// <summary>
    /// Converts client log levels to logger levels for Kerberos messages: values up to 0 give 1, 1
    /// gives 2, 2 gives 3, and anything higher gives 4.
    /// </summary>
    private static int ToLoggerLevel(int level) {
      int result;
      if (level <= 0) {
        result = 1;
      }
      else if (level == 1) {
        result = 2;
      }
      else if (level == 2) {
        result = 3;
      }
      else {
        result = 4;
      }
      return result;
    }

    /// <summary>
    /// Hands out ids under a shared lock. Once the counter reaches 32767 it restarts, so the ids
    /// run 0 to 32767 and then 1 to 32767 on every later cycle.
    /// </summary>
    private static string NextRequestId() {
      string id;
      lock (ResponseWriter.counterLock) {
        int current = ResponseWriter.requestCounter;
        if (ResponseWriter.requestCounter >= 32767) {
          ResponseWriter.requestCounter = 0;
        }
        ResponseWriter.requestCounter++;
        id = current + "";
      }
      return id;
    }

    /// <summary>
    /// Recognizes the gzip, compress and deflate encodings through StringUtil.nk. ConfigureLogging
    /// uses the result to log compressed request bodies in hex.
    /// </summary>
    private static bool IsCompressed(string encoding) {
      bool result;
      if (StringUtil.nk(encoding, "gzip") || StringUtil.nk(encoding, "compress") || StringUtil.nk(encoding, "deflate")) {
        result = true;
      }
      else {
        result = false;
      }
      return result;
    }


    // Callers

    internal void OnConnected(int statusCode, string description) {
      // Each handler forwards its event only while forwardEvents is true, which lets OnStatus hide
      // intermediate authentication responses.
      if (this.forwardEvents) {
        if (this.responseSink != null) {
          this.responseSink.WriteStatusLine(statusCode, description);
        }
        if (this.protocolWriter != null) {
          this.protocolWriter.WriteStatusLine(statusCode, description);
        }
      }
      // The code and description recorded here are what GetStatusCode and GetStatusText fall back
      // on when no status line arrives. authAttempts is reset for each new connection.
      this.lastCode = statusCode;
      this.lastDescription = description;
      this.authAttempts = 0;
    }

    internal void OnConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (this.forwardEvents) {
        if (this.responseSink != null) {
          this.responseSink.WriteNamedValue(connectionEvent, statusCode, description);
        }
        if (this.protocolWriter != null) {
          this.protocolWriter.WriteNamedValue(connectionEvent, statusCode, description);
        }
      }
    }

    internal void OnDisconnected(int statusCode, string description) {
      if (this.forwardEvents) {
        if (this.responseSink != null) {
          this.responseSink.WriteError(statusCode, description);
        }
        if (this.protocolWriter != null) {
          this.protocolWriter.WriteError(statusCode, description);
        }
      }
      this.authAttempts = 0;
    }

    /// <summary>
    /// Error details are added to the span. They replace the fallback code and description only
    /// when StringUtil.h() is false.
    /// </summary>
    internal void OnError(int errorCode, string description) {
      if (this.span != null) {
        this.span.t("[" + errorCode + "] " + description);
      }
      if (this.forwardEvents) {
        if (this.responseSink != null) {
          this.responseSink.WriteWarning(errorCode, description);
        }
        if (this.protocolWriter != null) {
          this.protocolWriter.WriteWarning(errorCode, description);
        }
      }
      if (!StringUtil.h()) {
        this.lastCode = errorCode;
        this.lastDescription = description;
      }
    }

    /// <summary>
    /// In offline mode, the field prefixes mark which test headers are request headers and which
    /// are response headers, and request headers are kept out of responseHeaders. Set-Cookie is
    /// never stored here. Other names are lowercased, and repeats are joined with a comma; for
    /// example, "Vary: A" followed by "Vary: B" is stored as "A,B".
    /// </summary>
    internal void OnHeader(string field, string value) {
      bool isResponseHeader = true;
      if (this.offlineClient != null) {
        if (field.StartsWith("HttpOfflineTestResponseHeaders:")) {
          field = StringSlice.h(field, "HttpOfflineTestResponseHeaders:".Length);
          this.offlineResponseHeaders.ZT(field).ZT(": ").ZT(value).ZT("\r\n");
        }
        else if (field.StartsWith("HttpOfflineTestRequestHeaders:")) {
          isResponseHeader = false;
          field = StringSlice.h(field, "HttpOfflineTestRequestHeaders:".Length);
          this.offlineRequestHeaders.ZT(field).ZT(": ").ZT(value).ZT("\r\n");
        }
      }
      if (this.forwardEvents) {
        if (this.responseSink != null) {
          this.responseSink.WriteText(field, value);
        }
        if (this.protocolWriter != null) {
          this.protocolWriter.WriteText(field, value);
        }
      }
      if (!StringUtil.nk(field, "Set-Cookie")) {
        if (isResponseHeader) {
          if (this.responseHeaders.ContainsKey(field.ToLower())) {
            value = this.responseHeaders.i(field.ToLower()) + "," + value;
          }
          this.responseHeaders.u(field.ToLower(), value);
        }
      }
    }

    internal void OnRedirect(string location, bool[] accept) {
      if (this.forwardEvents) {
        if (this.responseSink != null) {
          this.responseSink.WriteFlags(location, accept);
        }
        if (this.protocolWriter != null) {
          this.protocolWriter.WriteFlags(location, accept);
        }
      }
      // When client.NH() is 1, the redirect is accepted, and the headers and cookies of the
      // previous hop are dropped.
      if (this.client.NH() == 1) {
        accept[0] = true;
        this.responseHeaders.Clear();
        this.cookies.Clear();
      }
      this.LogRedirect(location, accept);
      // When settings.Ua() holds, a redirect marks the pooled request for discard.
      if (this.settings.Ua()) {
        this.discardConnection = true;
      }
    }

    internal void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (this.forwardEvents) {
        if (this.responseSink != null) {
          this.responseSink.WriteRequestLine(name, value, expires, domain, path, secure);
        }
        if (this.protocolWriter != null) {
          this.protocolWriter.WriteRequestLine(name, value, expires, domain, path, secure);
        }
      }
      this.AddCookie(name, value, expires, domain, path, secure);
    }

    /// <summary>
    /// Counts 401 responses to hide authentication rounds from the sink. Scheme code 1 forwards
    /// from the second 401 on, and codes 4 and 5 from the third. For example, an NTLM exchange
    /// forwards nothing for its first two 401s. The status is stored even when it is not forwarded.
    /// </summary>
    internal void OnStatus(string version, int statusCode, string description) {
      if (this.span != null) {
        this.span.L("http.response.status_code", statusCode+"");
      }
      if (statusCode == 401) {
        this.authAttempts++;
        if (this.client.c() == 1) {
          if (this.authAttempts > 1) {
            this.forwardEvents = true;
          }
          else {
            this.forwardEvents = false;
          }
        }
        else if (((this.client.c() == 4) || (this.client.c() == 5))) {
          if (this.authAttempts > 2) {
            this.forwardEvents = true;
          }
          else {
            this.forwardEvents = false;
          }
        }
        else {
          this.forwardEvents = true;
        }
      }
      else {
        this.forwardEvents = true;
      }
      if (this.forwardEvents) {
        if (this.responseSink != null) {
          this.responseSink.WriteBinding(version, statusCode, description);
        }
        if (this.protocolWriter != null) {
          this.protocolWriter.WriteBinding(version, statusCode, description);
        }
      }
      this.httpVersion = version;
      this.httpStatus = statusCode;
      this.reasonPhrase = description;
    }

    internal void OnStartTransfer(int direction) {
      if (this.forwardEvents) {
        if (this.responseSink != null) {
          this.responseSink.WriteCount(direction);
        }
        if (this.protocolWriter != null) {
          this.protocolWriter.WriteCount(direction);
        }
      }
      // The start of each direction's transfer is where headers are logged and the response is
      // handled.
      this.OnHeadersComplete(direction);
    }

    internal void OnEndTransfer(int direction) {
      if (this.forwardEvents) {
        if (this.responseSink != null) {
          this.responseSink.WriteFinal(direction);
        }
        if (this.protocolWriter != null) {
          this.protocolWriter.WriteFinal(direction);
        }
      }
      this.OnTransferComplete(direction);
    }

    /// <summary>
    /// For response blocks sent to a protocol writer, the length comes from client.cR(). When that
    /// is 0 and Em() is set, bytesTransferred is used instead. OnData receives this same length.
    /// </summary>
    internal void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      int length = text.Length;
      if (this.forwardEvents && text.Length > 0) {
        if (this.responseSink != null) {
          ((IResponseSink)this.responseSink).WriteBlock(direction, bytesTransferred, percentDone, text);
        }
        if (this.protocolWriter != null) {
          if (direction == 1) {
            length = this.client.cR();
            if (length == 0 && !StringUtil.uu(this.settings.Em())) {
              length = (int)bytesTransferred;
            }
          }
          this.protocolWriter.WriteBlock(direction, text, 0, length);
        }
      }
      this.OnData(direction, text, 0, length);
    }

    internal void OnSslStatus(string message) {
      ServiceBase.B(this.logger, (ErrorCategory)LogCategory.SslCertificate, this.logSource, message);
      if (this.forwardEvents) {
        if (this.responseSink != null) {
          this.responseSink.WriteLine(message);
        }
        if (this.protocolWriter != null) {
          this.protocolWriter.WriteLine(message);
        }
      }
    }

    /// <summary>
    /// Unless the validator's VT() holds or the certificate is already accepted, ServiceBase.X
    /// decides acceptance, and an exception from it leaves the decision unchanged. Otherwise
    /// ServiceBase.w receives the current decision. The validator's c call then gets the accept
    /// array last. The subject and issuer of the final certificate are kept.
    /// </summary>
    internal void OnSslServerAuthentication(byte[] certEncoded, string subject, string issuer, string status, bool[] accept) {
      if (!this.certificateValidator.VT() && (!accept[0])) {
        try {
          accept[0] = ServiceBase.X(this.settings.D(), this.settings.UU(), this.logger, status, certEncoded, accept[0]);
        }
        catch (Exception) {
        }
      }
      else {
        ServiceBase.w(this.settings.D(), this.logger, this.settings.UU(), status, certEncoded, accept[0]);
      }
      this.certificateValidator.c(this.logger, certEncoded, this.client, accept);
      if (this.forwardEvents) {
        if (this.responseSink != null) {
          ((IResponseSink)this.responseSink).WriteRaw(certEncoded, subject, issuer, status, accept);
        }
        if (this.protocolWriter != null) {
          this.protocolWriter.WriteRaw(certEncoded, subject, issuer, status, accept);
        }
      }
      this.certIssuer = issuer;
      this.certSubject = subject;
    }

    /// <summary>
    /// Only messages whose log type passes StringSlice.F against "Kerberos" are logged, at the
    /// level given by ToLoggerLevel.
    /// </summary>
    internal void OnLog(int level, string message, string logType) {
      if (this.logger != null) {
        if ((logType != null) && StringSlice.F(logType, "Kerberos")) {
          this.logger.VV(ToLoggerLevel(level), LogCategory.HttpKerberos.WithSource(this.logSource).WithIndex(this.logIndex), message);
        }
      }
    }

    /// <summary>
    /// Message objects like this one are handed to LogEntry as a Build delegate rather than as a
    /// finished string.
    /// </summary>
    private sealed class RealmErrorMessage {
      public Exception Error;

      public string Build() {
        string format = "Parse krb5conf Realm failed. Exception: {0}";
        string text = StringUtil.VD(format, true, StringUtil.hR(this.Error));
        return text;
      }
    }

    private sealed class KdcErrorMessage {
      public Exception Error;

      public string Build() {
        string format = "Parse krb5conf KDC failed. Exception: {0}";
        string text = StringUtil.VD(format, true, StringUtil.hR(this.Error));
        return text;
      }
    }

    /// <summary>
    /// Build and BuildTrace read the method and URL from the owner's client, so they need that
    /// client to be set when they run. The URL is masked in Build, and BuildTrace includes the full
    /// exception text.
    /// </summary>
    private sealed class RequestErrorMessage {
      public Exception Error;
      public ResponseWriter Owner;

      public string Build() {
        string format = "{0} {1}. Error: {2}";
        string text = StringUtil.VD(format, true, this.Owner.client.NB().ToUpper(), this.Owner.MaskRequest(this.Owner.client.cO()), StringUtil.hR(this.Error));
        return text;
      }

      public string BuildTrace() {
        string format = "{0}. HTTP error trace: {1}";
        string text = StringUtil.VD(format, true, this.Owner.client.NB().ToUpper(), this.Error.ToString());
        return text;
      }
    }

    /// <summary>
    /// Wraps the exception so that the message objects in HandleResponse can share it.
    /// </summary>
    private sealed class ErrorHolder {
      public Exception Error;
    }

    private sealed class InvalidResponseMessage {
      public ResponseWriter.ErrorHolder Holder;
      public string Text;

      public string Build() {
        string format = "Error: " + this.Text + " Stack: {0}";
        string text = StringUtil.VD(format, true, StringUtil.hs(this.Holder.Error));
        return text;
      }
    }

    private sealed class StatusErrorMessage {
      public ResponseWriter.ErrorHolder Holder;
      public string Text;

      public string Build() {
        string format = "Error: " + this.Text + " Stack: {0}";
        string text = StringUtil.VD(format, true, StringUtil.hs(this.Holder.Error));
        return text;
      }
    }

    private sealed class FailureMessage {
      public string Text;
      public Exception Error;

      public string Build() {
        string format = "Error: {0} Stack: {1}";
        string text = StringUtil.VD(format, true, this.Text, (this.Error == null) ? null : StringUtil.hs(this.Error));
        return text;
      }
    }

    /// <summary>
    /// Value holds either a string or a byte array; the encoders check for byte arrays and cast
    /// everything else to string.
    /// </summary>
    internal sealed class FormField {
      public string Name;
      public object Value;
      public string ContentType;
    }

    /// <summary>
    /// Given its value in the constructor. SendRequest also writes the query-string URL into it and
    /// restores it afterward.
    /// </summary>
    private ServerSettings settings = null;
    private string lastDescription = "";
    private int lastCode = 0;
    private string reasonPhrase = "";
    /// <summary>
    /// httpVersion, httpStatus and reasonPhrase hold the last status line seen by OnStatus. A
    /// httpStatus of 0 means none has been seen.
    /// </summary>
    private string httpVersion = "1.1";
    private int httpStatus = 0;
    private ColumnEncodings cookies = new ColumnEncodings();
    private ColumnEncodings responseHeaders = new ColumnEncodings();
    /// <summary>
    /// Switched off by OnStatus during authentication rounds. Every event handler checks it before
    /// forwarding.
    /// </summary>
    private bool forwardEvents = true;
    private string certIssuer = "";
    private string certSubject = "";
    /// <summary>
    /// Set when HandleResponse installs an error handler and cleared at the start of SendRequest.
    /// OnData and OnTransferComplete use it to involve the handler.
    /// </summary>
    private bool hasErrorHandler = false;
    /// <summary>
    /// Whichever error was recorded most recently through SetPendingError. SendRequest throws it
    /// before statusError.
    /// </summary>
    private CodedException pendingError = null;
    private CodedException statusError = null;
    /// <summary>
    /// Filled only by OnHeader in offline mode. The header dumps use it when the client reports no
    /// headers.
    /// </summary>
    private TextBuilder offlineResponseHeaders = new TextBuilder();
    private TextBuilder offlineRequestHeaders = new TextBuilder();
    /// <summary>
    /// Incremented for each 401 and reset by OnConnected and OnDisconnected. It decides when events
    /// are forwarded and when the offline branch retries.
    /// </summary>
    private int authAttempts = 0;
    /// <summary>
    /// Opening delimiter for multipart bodies, and appended after every part by
    /// BuildMultipartParts.
    /// </summary>
    private static byte[] Boundary = new byte[] {45, 45, 35, 35, 35, 35, 67, 68, 97, 116, 97, 46, 73, 72, 116, 116, 112, 83, 101, 114, 118, 105, 99, 101, 46, 66, 111, 117, 110, 100, 97, 114, 121, 46, 67, 68, 97, 116, 97, 46, 73, 72, 116, 116, 112, 83, 101, 114, 118, 105, 99, 101, 35, 35, 35, 35};
    /// <summary>
    /// Shared by every instance and guarded by counterLock inside NextRequestId.
    /// </summary>
    private static int requestCounter = 0;
    private static object counterLock = new object();
    private static byte[] redactedNotice = null;
  }
}
