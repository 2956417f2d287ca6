/*
 * Turns HTTP failure responses and transport errors into CodedException values.
 * ResponseHandlerBase reads the Content-Type to choose a charset and a JSON or XML reader, and
 * takes three path lists from ServerSettings. DecodeBody then parses the body and walks those
 * lists: server entries that can select the ServerEntry returned, primary paths whose text becomes
 * the error code, and fallback paths whose distinct texts are appended to the message. ProcessBody
 * wraps the message and any record stored by SetError, while MapStatusError and the Retry-After
 * helpers cover throttling and gateway statuses. RequestErrorBuilder gathers an exception, URL and
 * status through chained setters, and ThrowIfFailed throws when the message matches known
 * connection failures or caller patterns.
 */
using System;
using System.Collections;
using System.Globalization;

namespace QueryRewriting {
  internal class ResponseHandlerBase {
    /// <summary>
    /// LoadSettings fills these three lists. The Find methods loop over them without null checks,
    /// so a null list makes DecodeBody swallow the exception and return null.
    /// </summary>
    protected internal ItemList<string> primaryPaths = null;
    protected internal ItemList<string> fallbackPaths = null;
    protected internal ItemList<ServerEntry> servers = null;
    private string charset = "utf-8";
    /// <summary>
    /// ParseContentType sets at most one of these. Whichever is non-null decides whether the body
    /// is parsed as JSON, as XML, or not at all.
    /// </summary>
    private XmlOptions xmlOptions = null;
    protected internal JsonOptions jsonOptions = null;
    /// <summary>
    /// Holds the last non-empty text found through primaryPaths, so a later path overwrites an
    /// earlier one. ProcessBody sends it out as the exception.code property.
    /// </summary>
    private string errorCode = null;
    protected internal readonly TextBuilder messageBuilder = new TextBuilder();
    /// <summary>
    /// SetError stores this record; TakeError hands it out once and then clears it.
    /// </summary>
    private EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder pendingError = null;
    /// <summary>
    /// Fallback texts already appended to messageBuilder. Nothing clears it, so the same sentence
    /// is never added twice, even across repeated DecodeBody calls on one instance.
    /// </summary>
    internal ItemList<string> reportedNames = new ItemList<string>();
    private bool collectAllText = false;
    protected internal int resultCode = 0;
    protected internal ColumnEncodings callback = null;
    protected internal string resultMessage = null;

    /// <summary>
    /// ParseContentType must run first, because the reader it creates copies the charset found in
    /// the Content-Type.
    /// </summary>
    public ResponseHandlerBase(string contentType, ServerSettings settings) {
      this.ParseContentType(contentType);
      this.LoadSettings(settings);
    }

    protected internal void ParseContentType(string contentType) {
      if (!StringUtil.uu(contentType)) {
        // Each ';'-separated part that starts with "charset" and splits on '=' into exactly two
        // pieces supplies the encoding. When several parts qualify, the last one wins.
        string[] parts = StringUtil.au(contentType, true, ";");
        string encoding = null;
        for (int n = 0; n < parts.Length; n++) {
          if (parts[n].StartsWith("charset")) {
            string[] pair = StringUtil.au(parts[n], true, "=");
            if (pair.Length == 2) {
              encoding = pair[1];
            }
          }
        }

        // The charset has to be set before the Create*Options calls below, because both copy
        // this.charset into their "Charset=" setting.
        if (!StringUtil.uu(encoding)) {
          this.charset = encoding;
        }

        contentType = StringUtil.GQ(contentType);

        // "json" is tested before "xml", so a type naming both gets the JSON reader. A type naming
        // neither leaves both readers null, and DecodeBody then returns null.
        if (contentType.IndexOf("json") > -1) {
          jsonOptions = this.CreateJsonOptions();
        } else if (contentType.IndexOf("xml") > -1) {
          xmlOptions = this.CreateXmlOptions();
        }
      }
    }

    /// <summary>
    /// Virtual so a subclass can change the reader setup. The base version always adds
    /// CacheContent=False and the charset taken from the Content-Type.
    /// </summary>
    protected internal virtual JsonOptions CreateJsonOptions() {
      JsonOptions options = new JsonOptions();
      options.N(true);
      options.iY("CacheContent=False");
      options.iY("Charset=" + this.charset);
      JsonOptions result = options;
      return result;
    }

    protected internal virtual XmlOptions CreateXmlOptions() {
      XmlOptions options = new XmlOptions();
      options.W(true);
      options.mt("CacheContent=False");
      options.mt("Charset=" + this.charset);
      XmlOptions result = options;
      return result;
    }

    /// <summary>
    /// The record stored here is built on by whichever runs next, ProcessBody or CreateStatusError,
    /// in place of a fresh record.
    /// </summary>
    public void SetError(EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder builder) {
      pendingError = builder;
    }

    public string BuildMessage() {
      string message = this.messageBuilder.ToString();
      return message;
    }

    public virtual void Configure(int code, ColumnEncodings encodings, string message) {
      this.resultCode = code;
      this.callback = encodings;
      resultMessage = message;
    }

    /// <summary>
    /// Hands out a stored record at most once. Afterward, or when none was stored, it returns a new
    /// builder with source ErrorCode.None.
    /// </summary>
    protected internal EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder TakeError() {
      if (pendingError != null) {
        EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder builder = pendingError;
        pendingError = null;
        return builder;
      } else {
        return new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetSource(ErrorCode.None);
      }
    }

    /// <summary>
    /// Returns null when decoding fails or no server entry matched. Even then, the decode may
    /// already have added text to messageBuilder and set errorCode, and BuildMessage still shows
    /// that text.
    /// </summary>
    public CodedException ProcessBody(byte[] data, int offset, int length) {
      ServerEntry entry = DecodeBody(data, offset, length);

      if (entry == null) {
        return null;
      } else {
        string code = StringUtil.na(errorCode, "");
        CodedException error = ExceptionFactory.N(TakeError().SetMessage(this.messageBuilder.ToString()).SetProperty("exception.code", code).Build());
        ExceptionFactory.z(error, entry);
        return error;
      }
    }

    public ServerEntry DecodeBody(byte[] data, int offset, int length) {
      try {
        // Any exception from decoding or parsing is swallowed below and reported as null, the same
        // result as an unsupported content type.
        string text = StringUtil.z(data, offset, length, this.charset);
        if (jsonOptions != null) {
          jsonOptions.i(text);
        } else if (xmlOptions != null) {
          xmlOptions.mj(text);
        } else {
          return null;
        }

        return this.ParseResult();
      } catch (Exception) {
      }

      return null;
    }

    /// <summary>
    /// Builds on the pending record. The code comes from MapStatusCode with default 0, so 429 gives
    /// 262148 and 502, 503, 504 or 524 give 262149. The status is stored as both http.status_code
    /// and exception.code, and the cause is attached.
    /// </summary>
    private CodedException CreateStatusError(int status, string message, Exception cause) {
      CodedException error = ExceptionFactory.v(TakeError().SetCode(RequestErrorBuilder.MapStatusCode(status, 0)).SetProperty("http.status_code", string.Concat(status)).SetProperty("exception.code", string.Concat(status)).SetMessage(message).Build(), cause);
      return error;
    }

    /// <summary>
    /// Only 429, 502, 503, 504 and 524 produce an exception; every other status returns null.
    /// </summary>
    public CodedException MapStatusError(int status, Exception cause) {
      CodedException error = null;

      if (status == 429) {
        error = this.CreateStatusError(status, "HTTP 429: Too many requests", cause);
      } else if (status == 502) {
        error = this.CreateStatusError(status, "HTTP 502: Bad Gateway", cause);
      } else if (status == 503) {
        error = this.CreateStatusError(status, "HTTP 503: Service Unavailable", cause);
      } else if (status == 504) {
        error = this.CreateStatusError(status, "HTTP 504: Gateway Timeout", cause);
      } else if (status == 524) {
        error = this.CreateStatusError(status, "HTTP 524: A Timeout Occurred", cause);
      }

      return error;
    }

    /// <summary>
    /// Acts only on a CodedException for which ExceptionFactory.fg gives a negative value. It then
    /// passes a positive Retry-After delay to ExceptionFactory.r.
    /// </summary>
    public static void ApplyRetryAfter(Exception error, Hashtable headers) {
      if (!(error is CodedException) || ExceptionFactory.fg((CodedException) error) >= 0) {
        return;
      }

      int delay = GetRetryAfterSeconds(headers);
      if (delay > 0) {
        ExceptionFactory.r((CodedException) error, delay);
      }
    }

    /// <summary>
    /// The lookup uses the lowercase key "retry-after", and a default Hashtable compares keys
    /// case-sensitively. A value that is not a string makes the cast throw InvalidCastException.
    /// </summary>
    public static int GetRetryAfterSeconds(Hashtable headers) {
      if (headers == null) {
        return -1;
      }
      return ParseRetryAfter((string) headers["retry-after"]);
    }

    /// <summary>
    /// Returns milliseconds for a value made only of digits, read as seconds: "120" gives 120000.
    /// Zero fails this branch and falls through to date parsing, where it fails again and gives -1.
    /// So does any digit string that StringUtil.Gp cannot convert.
    /// </summary>
    public static int ParseRetryAfter(string value) {
      value = StringUtil.uk(value);
      if (StringUtil.uu(value)) {
        return -1;
      }

      bool numeric = true;
      for (int n = 0; n < value.Length; n++) {
        char c = value[n];
        if (c >= '0' && c <= '9') {
          continue;
        }
        numeric = false;
        break;
      }

      if (numeric) {
        try {
          int seconds = StringUtil.Gp(value);
          if (seconds > 0) {
            // 2147483 * 1000 = 2147483000 still fits in an int (max 2147483647); one more second
            // would overflow, so larger values return -1.
            if (seconds <= 2147483) {
              return seconds * 1000;
            } else {
              return -1;
            }
          }
        } catch (Exception) {
        }
      }

      try {
        // Any other value must match the RFC 1123 HTTP-date pattern exactly, read with the
        // invariant culture and as UTC. The difference of the two sx() values is returned when it
        // is positive and fits an int. A past date or a parse failure gives -1.
        DateTimeParameterValue date = new DateTimeParameterValue(DateTime.ParseExact(value, "ddd, dd MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal));
        long target = date.sx();
        long now = DateTimeParameterValue.s().sx();
        if (target > now) {
          long delay = target - now;
          if (delay <= 2147483647L) {
            return (int) delay;
          } else {
            return -1;
          }
        }
      } catch (Exception) {
      }
      return -1;
    }

    private ServerEntry ParseResult() {
      if (jsonOptions != null) {
        ServerEntry result = this.FindJsonResult();
        return result;
      } else if (xmlOptions != null) {
        ServerEntry result = this.FindXmlResult();
        return result;
      } else {
        return null;
      }
    }

    /// <summary>
    /// Makes three independent passes; the break only ends the first one. The first server entry
    /// whose path passes iQ and whose C accepts the text there becomes the result. Every primary
    /// path then adds "[text] " and updates errorCode, and a path yields nothing when H() is 5.
    /// Each fallback text is added as a sentence: "Bad input" becomes "Bad input. " and "Done."
    /// becomes "Done. ". Texts already in reportedNames are skipped.
    /// </summary>
    protected internal virtual ServerEntry FindJsonResult() {
      ServerEntry result = null;
      for (int n = 0; n < servers.o(); n++) {
        ServerEntry entry = servers.o(n);

        if (jsonOptions.iQ(entry.N())) {
          jsonOptions.it(entry.N());
          string text = StringUtil.FD(jsonOptions.Z(), true);

          if (entry.C(text)) {
            result = entry;
            break;
          }
        }
      }

      for (int n = 0; n < primaryPaths.o(); n++) {
        string path = primaryPaths.o(n);

        if (jsonOptions.iQ(path)) {
          jsonOptions.it(path);
          string text = jsonOptions.H() == 5 ? null : StringUtil.FD(jsonOptions.Z(), true);

          if (!StringUtil.uu(text)) {
            if (this.messageBuilder.Y() > 0) {
              this.messageBuilder.QQ(0, "[" + text + "] ");
            } else {
              this.messageBuilder.ZT("[" + text + "] ");
            }

            errorCode = text;
          }
        }
      }

      for (int n = 0; n < this.fallbackPaths.o(); n++) {
        string path = this.fallbackPaths.o(n);

        if (jsonOptions.iQ(path)) {
          jsonOptions.it(path);
          string text = StringUtil.FD(jsonOptions.Z(), true);

          if (StringUtil.uu(text)) {
            // When the value at the fallback path fails the StringUtil.uu test, a text is searched
            // among its numbered children. collectAllText picks CollectText or FindFirstText.
            text = collectAllText ? CollectText(jsonOptions) : FindFirstText(jsonOptions);
          }

          if (!StringUtil.uu(text) && !reportedNames.Contains(text)) {
            this.messageBuilder.ZT(text + (text.EndsWith(".") ? " " : ". "));
            reportedNames.Add(text);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Walks the children basePath + "/[1]", "/[2]" and so on, for n below options.G(). It recurses
    /// when Z() fails the uu test and stops at the first non-empty text. It calls it(basePath)
    /// again before returning, so the caller goes on from the same base path.
    /// </summary>
    private static string FindFirstText(JsonOptions options) {
      string text = null;
      string basePath = options.m();
      for (int n = 0; n < options.G(); n++) {
        options.it(basePath + "/[" + (n + 1) + "]");
        if (!StringUtil.uu(options.Z())) {
          text = options.Z();
        } else {
          text = FindFirstText(options);
        }

        if (!StringUtil.uu(text)) {
          break;
        }
      }

      options.it(basePath);

      string result = text;
      return result;
    }

    /// <summary>
    /// Same walk as FindFirstText, but it visits every child and appends each non-empty value
    /// followed by a space. Two values "a" and "b" give "a b ".
    /// </summary>
    private static string CollectText(JsonOptions options) {
      TextBuilder builder = new TextBuilder();
      string basePath = options.m();
      int count = options.G();
      for (int n = 0; n < count; n++) {
        options.it(basePath + "/[" + (n + 1) + "]");
        if (!StringUtil.uu(options.Z())) {
          builder.ZT(options.Z()).ZT(" ");
        } else {
          builder.ZT(CollectText(options));
        }
      }

      options.it(basePath);

      string result = builder.ToString();
      return result;
    }

    /// <summary>
    /// Mirrors FindJsonResult for XML. A primary or fallback path may hold an '@' that is not its
    /// last character. In that case, the pieces StringSlice.s and StringSlice.h cut on either side
    /// of the first '@' serve as element path and attribute name, and mP(attribute) is read in
    /// place of z(). There is no H() check here, and an empty fallback value is not searched
    /// further.
    /// </summary>
    private ServerEntry FindXmlResult() {
      ServerEntry result = null;
      for (int n = 0; n < servers.o(); n++) {
        ServerEntry entry = servers.o(n);
        
        if (xmlOptions.mk(entry.N())) {
          xmlOptions.mG(entry.N());
          string text = StringUtil.FD(xmlOptions.z(), true);

          if (entry.C(text)) {
            result = entry;
            break;
          }
        }
      }

      for (int n = 0; n < primaryPaths.o(); n++) {
        string path = primaryPaths.o(n);
        string element = path;
        string attribute = null;

        if (path.IndexOf('@') > -1 && path.IndexOf('@') < path.Length - 1) {
          element = StringSlice.s(path, 0, path.IndexOf('@'));
          attribute = StringSlice.h(path, path.IndexOf('@') + 1);
        }

        if (xmlOptions.mk(element)) {
          xmlOptions.mG(element);
          string text = "";
          if (attribute != null) {
            text = StringUtil.uL(xmlOptions.mP(attribute));
          } else {
            text = StringUtil.uL(xmlOptions.z());
          }

          if (!StringUtil.uu(text)) {
            if (this.messageBuilder.Y() > 0) {
              this.messageBuilder.QQ(0, "[" + text + "] ");
            } else {
              this.messageBuilder.ZT("[" + text + "] ");
            }

            errorCode = text;
          }
        }
      }

      for (int n = 0; n < this.fallbackPaths.o(); n++) {
        string path = this.fallbackPaths.o(n);

        // For an attribute path, both the full path and its element part must pass mk before any
        // text is read.
        if (xmlOptions.mk(path)) {
          string element = path;
          string attribute = null;

          if (path.IndexOf('@') > -1 && path.IndexOf('@') < path.Length - 1) {
            element = StringSlice.s(path, 0, path.IndexOf('@'));
            attribute = StringSlice.h(path, path.IndexOf('@') + 1);
          }

          if (xmlOptions.mk(element)) {
            xmlOptions.mG(element);
            string text = "";
            if (attribute != null) {
              text = StringUtil.uL(xmlOptions.mP(attribute));
            } else {
              text = StringUtil.uL(xmlOptions.z());
            }

            if (!StringUtil.uu(text) && !reportedNames.Contains(text)) {
              this.messageBuilder.ZT(text + (text.EndsWith(".") ? " " : ". "));
              reportedNames.Add(text);
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// A null settings object throws NullReferenceException here, so the constructor fails.
    /// </summary>
    private void LoadSettings(ServerSettings settings) {
      this.primaryPaths = settings.x();
      this.fallbackPaths = settings.z();
      this.servers = settings.rs();
    }

    /// <summary>
    /// The base version always returns null.
    /// </summary>
    public virtual CodedException GetError() {
      CodedException error = null;
      return error;
    }
  }

  /// <summary>
  /// Each chained setter stores one value and returns the same instance, and ThrowIfFailed later
  /// reads them all. The constructor takes the failing exception, the request URL and the HTTP
  /// status.
  /// </summary>
  internal class RequestErrorBuilder {
    private Exception exception;
    private string message;
    private string url;
    private int statusCode;
    private string fallbackMessage;
    private bool throwOnFailure;
    private string[] failurePatterns;
    private EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder record;

    public RequestErrorBuilder(Exception error, string requestUrl, int status) {
      this.exception = error;
      this.url = requestUrl;
      this.statusCode = status;
    }

    public RequestErrorBuilder WithMessage(string text) {
      this.message = text;
      RequestErrorBuilder self = this;
      return self;
    }

    public RequestErrorBuilder WithFallbackMessage(string text) {
      this.fallbackMessage = text;
      RequestErrorBuilder self = this;
      return self;
    }

    public RequestErrorBuilder ThrowOnFailure(bool enabled) {
      this.throwOnFailure = enabled;
      RequestErrorBuilder self = this;
      return self;
    }

    public RequestErrorBuilder WithFailurePatterns(string[] patterns) {
      this.failurePatterns = patterns;
      RequestErrorBuilder self = this;
      return self;
    }

    public RequestErrorBuilder WithRecord(EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder builder) {
      this.record = builder;
      RequestErrorBuilder self = this;
      return self;
    }

    /// <summary>
    /// An explicit message wins. Otherwise, a WebRequestException whose h() is 301 uses
    /// StringUtil.hR of the exception only for 2xx statuses, and fallbackMessage for other
    /// statuses. Any other exception uses hR directly. With no exception, the stored message,
    /// possibly null, is returned.
    /// </summary>
    public string GetMessage() {
      string text = this.message;
      if (this.exception != null && StringUtil.uu(text)) {
        if ((this.exception is WebRequestException) && ((WebRequestException) this.exception).h() == 301) {
          if (this.statusCode >= 200 && this.statusCode <= 299) {
            text = StringUtil.hR(this.exception);
          } else {
            text = fallbackMessage;
          }
        } else {
          text = StringUtil.hR(this.exception);
        }
      }

      string result = text;
      return result;
    }

    /// <summary>
    /// 11001 -> WSAHOST_NOT_FOUND
    /// 
    /// This thrown when the host is unreachable due to a DNS issue or if internet is not connected.
    /// System error: UnknownHostException
    /// No such host is known
    /// </summary>

    public static bool IsHostNotFound(Exception error) {
      if (error != null) {
        if ((error is WebRequestException) && ((WebRequestException) error).h() == 11001) {
          return true;
        }
        string text = error.Message;
        if (text.Contains("System error: UnknownHostException")) {
          return true;
        }
        if (text.Contains("No such host is known")) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// 201 -> CONN_FAILURE
    /// 10060 -> WSAETIMEDOUT
    /// 10052 -> WSAENETRESET
    /// </summary>
    public static bool IsTransientWebError(WebRequestException error) {
      if (error != null) {
        int code = error.h();
        return IsConnectionFailure(code);
      }
      return false;
    }

    /// <summary>
    /// 201 -> CONN_FAILURE
    /// 10060 -> WSAETIMEDOUT
    /// 10052 -> WSAENETRESET
    /// </summary>

    private static bool IsConnectionFailure(int code) {
      bool result = (code == 201 || code == 10060 || code == 10052);
      return result;
    }

    /// <summary>
    /// Single statuses are tested before the ranges, so 401, 404 and 429 get their own codes, 403
    /// gets 262146 and 502 gets 262149. Statuses outside 400–599 return defaultCode.
    /// </summary>
    public static int MapStatusCode(int status, int defaultCode) {
      if (status == 401) {
        return 262147;
      } else if (status == 429) {
        return 262148;
      } else if (status == 404) {
        return 262150;
      } else if (status >= 400 && status <= 499) {
        return 262146;
      } else if (status >= 500 && status <= 599) {
        return 262149;
      } else {
        return defaultCode;
      }
    }

    /// <summary>
    /// Returns the host alone, or "host:port" when UriParser.M() is not -1. An address failing the
    /// uu test, or any parse exception, gives null.
    /// </summary>
    public static string FormatHostPort(string address) {
      if (StringUtil.uu(address)) {
        return null;
      } else {
        try {
          UriParser uri = new UriParser(address);
          string host = uri.u();

          if (uri.M() != -1) {
            host = host + ":" + uri.M();
          }
          return host;
        } catch (Exception) {
          return null;
        }
      }
    }

    /// <summary>
    /// Uses the record from WithRecord once and then clears it. Without one, a fresh record carries
    /// statusCode as http.status_code and exception.code, plus the URL through SetPropertyIfValid.
    /// Code and message are set on either record, and the stored exception becomes the cause.
    /// </summary>
    private CodedException CreateError(int code, string text) {
      EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder builder = record;
      record = null;

      if (builder == null) {
        builder = new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetSource(ErrorCode.None).SetProperty("http.status_code", statusCode + "").SetProperty("exception.code", statusCode + "").SetPropertyIfValid("http.url", this.url);
      }

      builder.SetCode(code).SetMessage(text);
      CodedException error = ExceptionFactory.v(builder.Build(), this.exception);
      return error;
    }

    /// <summary>
    /// Returns normally when nothing matches. detail is the message, or fallbackMessage when the
    /// message fails the uu test. It gets the prefix "Unable to connect to host. " unless it
    /// already contains the host. Most checks below test the raw message; the SSL and
    /// aborted-connection checks test detail.
    /// </summary>
    public void ThrowIfFailed() {
      string text = GetMessage() ?? "";
      string detail = (StringUtil.uu(text) ? this.fallbackMessage : text) ?? "";

      string host = FormatHostPort(this.url);
      // The default is 0, so a status outside 400–599 gives code 0 wherever this code is used
      // below.
      int code = MapStatusCode(statusCode, 0);

      if (!StringUtil.uu(host) && !detail.Contains(host)) {
        detail = "Unable to connect to " + host + ". " + detail;
      }

      if (throwOnFailure) {
        if (text.Contains("Action impossible while not connected.")) {
          throw CreateError(code, detail);
        }

        // Timeouts get 262145 whatever the status, and the check runs before the 504 branch, so a
        // 504 with a "Timeout" message also gets 262145.
        if (text.StartsWith("Timeout")) {
          throw CreateError(262145, detail);
        }

        if (text.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond")) {
          throw CreateError(262145, detail);
        }

        if (text.Contains("Connection failed: An existing connection was forcibly closed")) {
          throw CreateError(code, detail);
        }

        if (text.StartsWith("Connection failed: Connection reset by peer")) {
          throw CreateError(code, detail);
        }

        if (detail.Contains("Remote host disconnected during SSL negotiation")) {
          throw CreateError(code, detail);
        }

        if (text.StartsWith("Connection Closed") || text.StartsWith("Connection closed")) {
          throw CreateError(code, detail);
        }

        if (detail.Contains("An established connection was aborted by the software in your host machine")) {
          throw CreateError(code, detail);
        }

        // A 504 builds its own message without the host prefix and uses code 262149.
        if (statusCode == 504) {
          TextBuilder builder = new TextBuilder();
          builder.ZT("HTTP protocol error. 504 GATEWAY_TIMEOUT. ");
          if (!StringUtil.uu(text)) {
            builder.ZT(text);
          }
          throw CreateError(262149, builder.ToString());
        }

        if (this.exception is WebRequestException) {
          ThrowForWebError((WebRequestException) this.exception, text, host);
        }
      }

      // Caller patterns apply even when throwOnFailure is false. The first pattern found in the
      // message throws with the status-mapped code.
      if (this.failurePatterns != null) {
        for (int n = 0; n < this.failurePatterns.Length; n++) {
          string pattern = this.failurePatterns[n];

          if (text.Contains(pattern)) {
            throw CreateError(code, detail);
          }
        }
      }
    }

    /// <summary>
    /// Throws only for certain h() values. IsConnectionFailure codes get 262145, 276 keeps code 0,
    /// and the other listed numbers get the status-mapped code. Any other number returns, and
    /// ThrowIfFailed goes on to the failure patterns. The host prefix here is added even when
    /// detail already contains the host.
    /// </summary>
    private void ThrowForWebError(WebRequestException webError, string text, string host) {
      bool fail = false;
      int code = 0;
      int errorNumber = webError.h();

      if (IsConnectionFailure(errorNumber)) {
        code = 262145;
        fail = true;
      } else if (errorNumber == 276) {
        fail = true;
      } else if (errorNumber == 163 || errorNumber == 164 || errorNumber == 165 || errorNumber == 32000 || errorNumber == 10054 || errorNumber == 10035) {
        code = MapStatusCode(this.statusCode, 0);
        fail = true;
      }

      if (fail) {
        string detail = text;

        // fallbackMessage is used only when StringUtil.nk(fallbackMessage, "OK") is false; failing
        // that, hR of the exception is used.
        if (StringUtil.uu(detail) && !StringUtil.nk(fallbackMessage, "OK")) {
          detail = fallbackMessage;
        }

        if (StringUtil.uu(detail)) {
          detail = StringUtil.hR(this.exception);
        }

        if (!StringUtil.uu(host)) {
          detail = "Unable to connect to " + host + ". " + detail;
        }
        throw CreateError(code, detail);
      }
    }
  }
}
