/*
 * Abstract base for an HTTP request: it keeps every request setting in protected fields with
 * public getters and setters, and leaves sending and reading the response to subclasses. Each verb
 * method sets Verb, and optionally Url, then calls Prepare and then GetResponse, so a subclass
 * sees the final verb and URL by the time Prepare runs. State carries over between calls on the
 * same instance. Reset clears only headers, columns, tables, cookies, the file path and arguments.
 * GetRequestData picks between the file path and the URL-encoded arguments as the data to send.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace CodeMessages {
  /// <summary>
  /// Subclasses supply Prepare and the readers of the response (string, error, status, content
  /// type, bytes, stream), and this class supplies the shared state and the verb entry points.
  /// </summary>
  internal abstract class HttpRequest : IConnectionProperties {
    protected internal ExecutionContext Parameters;

    /// <summary>
    /// Called by every verb method after Verb (and Url, for the ...From/...To forms) has been
    /// assigned, and before GetResponse.
    /// </summary>
    protected internal abstract void Prepare();

    public abstract void SetPayload(String name, String value);

    public abstract String ReadString();

    public abstract String ReadError();

    public abstract int GetStatusCode();

    public abstract String GetContentType2();

    /// <summary>
    /// Its result is the value that every verb method returns.
    /// </summary>
    public abstract String GetResponse();

    public abstract byte[] GetBytes();

    public abstract Stream GetStream();

    protected internal String Url = null;
    protected internal KeyValueStore Headers = new KeyValueStore();
    protected internal String[] Columns = null;
    protected internal String[] Tables = null;
    protected internal String[] Fields = null;
    protected internal String ContentType = null;
    protected internal String Username = null;
    protected internal String Body = "";
    protected internal String Extra = "";
    protected internal String Prefix = "";
    protected internal String Suffix = "";
    protected internal String ErrorMessage = null;
    protected internal String Chunked = "false";
    /// <summary>
    /// -1 until SetRetryCount assigns a value.
    /// </summary>
    protected internal int RetryCount = -1;
    protected internal String Cookie = null;
    protected internal String Referrer = null;
    protected internal String Authorization = null;
    protected internal String ProxyUrl = null;
    protected internal String Mode = "auto";
    protected internal String Protocol = null;
    /// <summary>
    /// -1 until SetPort is called.
    /// </summary>
    protected internal int Port = -1;
    protected internal String Host = null;
    protected internal String Scheme = null;
    protected internal String Query = null;
    protected internal KeyValueStore Cookies = new KeyValueStore();
    protected internal int ReadTimeout = 60;             // seconds
    protected internal String Checksum = null;
    protected internal String FilePath = null;
    protected internal String Proxy = null;
    protected internal String Verb = null;
    protected internal String Tag = null;
    protected internal byte[] Content = null;
    protected internal Boolean FollowRedirects = true;
    protected internal KeyValueStore QueryParams = new KeyValueStore();
    protected internal KeyValueStore FormData = new KeyValueStore();
    /// <summary>
    /// Both buffers start as empty arrays rather than null.
    /// </summary>
    protected internal byte[] RequestBuffer = new byte[0];
    protected internal byte[] ResponseBuffer = new byte[0];
    protected internal KeyValueStore Arguments = new KeyValueStore();
    protected internal String Session = null;
    protected internal byte[] RawBody = null;

    protected internal String HttpVersion = "1.1";

    protected internal String Transport = "URL"; 

    protected internal String Realm = null;

    protected internal Boolean KeepAlive = true;

    protected internal String Charset = "utf-8";

    protected internal String Certificate = null;

    protected internal String UserAgent = "";
    
    protected internal String Accept = "";

    protected internal String ContentEncoding = null;
    
    protected internal ConnectorBase Config = null;

    protected internal String Proxies = null;

    /// <summary>
    /// Starts at 1, and nothing in this class changes it.
    /// </summary>
    protected internal int MaxRedirects = 1;

    protected internal String Cache = null;

    protected internal String Context = null;

    protected internal Boolean Verbose = false;

    public HttpRequest()
      : base() {
    }

    /// <summary>
    /// Joins the entries of the store as key=value pairs separated by "&amp;", in the order GetKeys
    /// gives. Only the values pass through UrlEncode; the keys are appended unchanged. For example,
    /// {a:"1", b:"2"} gives "a=1&amp;b=2", and an empty store gives "". Every pair appends "=", so
    /// the buffer is non-empty after the first pair and "&amp;" is placed only between pairs.
    /// </summary>
    protected internal String BuildQueryString(KeyValueStore squery) {
      TextBuilder buffer = new TextBuilder();
      KeyEnumerator aenum = squery.GetKeys();
      while(aenum.HasMoreElements()) {
        String key = (String)aenum.NextElement();
        if ( buffer.Length() > 0 ) {
          buffer.Append("&");
        }
        buffer.Append(key);
        buffer.Append("=");
        buffer.Append(StringUtil.UrlEncode((String)squery.Get(key)));

      }
      String result = buffer.ToString();
      return result;
    }
  
    public void AddArgument(String name, String value) {
      Arguments.Put(name, value);
    }
  
    public void SetConfig(ConnectorBase config) {
      Config = config;
    }
  
    public void AddHeader(String name, String value) {
      Headers.Put(name, value);
    }
  
    /// <summary>
    /// Uses whatever Url is already set; the same holds for Post, Put, Delete and Head.
    /// </summary>
    public String Get() {
      Verb = "get";

      Prepare();

      String response = this.GetResponse();

      return response;
    }
    
    /// <summary>
    /// The URL passed in replaces Url and stays set for later calls that do not take a URL.
    /// </summary>
    public String GetFrom(String url) {
      Url = url;
      Verb = "get";
      
      Prepare();
      
      String response = this.GetResponse();
      
      return response;
    }
  
    public String Post() {
      Verb = "post";

      Prepare();

      String response = this.GetResponse();

      return response;
    }
    
    public String PostTo(String url) {
      Url = url;
      Verb = "post";
      
      Prepare();
      
      String response = this.GetResponse();
      
      return response;
    }
    
    public String Put() {
      Verb = "put";

      Prepare();

      String response = this.GetResponse();

      return response;
    }
    
    public String PutTo(String url) {
      Url = url;
      Verb = "put";
      
      Prepare();
      
      String response = this.GetResponse();
      
      return response;
    }

    public String Delete() {
      Verb = "delete";

      Prepare();

      String response = this.GetResponse();

      return response;
    }
    
    public String DeleteFrom(String url) {
      Url = url;
      Verb = "delete";
      
      Prepare();
      
      String response = this.GetResponse();
      
      return response;
    }

    public String Head() {
      Verb = "head";

      Prepare();

      String response = this.GetResponse();

      return response;
    }
    
    public String HeadFrom(String url) {
      Url = url;
      Verb = "head";
      
      Prepare();
      
      String response = this.GetResponse();
      
      return response;
    }

    /// <summary>
    /// "upload" is not a standard HTTP method name, so what gets sent depends entirely on how the
    /// subclass's Prepare and GetResponse treat this verb.
    /// </summary>
    public String Upload(String url) {
      Url = url;
      Verb = "upload";
      
      Prepare();
      
      String response = this.GetResponse();
      
      return response;
    }

    /// <summary>
    /// Url, Verb, Body, ContentType, QueryParams, FormData and all the other settings survive a
    /// Reset, so reusing the instance for a new request carries them over unless they are set
    /// again.
    /// </summary>
    public void Reset() {
      Headers = new KeyValueStore();
      Columns = null;
      Tables = null;
      this.Cookies = new KeyValueStore();
      this.FilePath = null;
      Arguments = new KeyValueStore();
    }

    public KeyValueStore GetQueryParams() {
      // Returns the live store and not a copy, so changes the caller makes show up in the request;
      // the same is true of GetFormData, GetHeaders and GetCookies.
      KeyValueStore returnMoo = QueryParams;
      return returnMoo;
    }

    public KeyValueStore GetFormData() {
      KeyValueStore returnMoo = FormData;
      return returnMoo;
    }

    public String GetUserAgent() {
      String rvalue = this.UserAgent;
      return rvalue;
    }

    public String GetAccept() {
      String rvalue = Accept;
      return rvalue;
    }

    public String GetHttpVersion() {
      String rString = HttpVersion;
      return rString;
    }

    /// <summary>
    /// A null argument gives "1.1", "1" or "1.0" give "1.0", and "1.1" is kept as is. Any other
    /// string throws ProtocolException and leaves HttpVersion unchanged. The comparison is exact,
    /// so " 1.1" or "HTTP/1.1" throw.
    /// </summary>
    public void SetHttpVersion(String paramString) {
      if (paramString == null)
        this.HttpVersion = "1.1";
      else if ((paramString.Equals("1.0")) || (paramString.Equals("1")))
        this.HttpVersion = "1.0";
      else if (paramString.Equals("1.1"))
        this.HttpVersion = "1.1";
      else
        throw new ProtocolException(
            "Unknown HTTP Protocol version: " + paramString);
    }

    public String GetUrl() {
      String returnString = Url;
      return returnString;
    }

    public void SetUrl(String url) {
      Url = url;
    }

    public void SetHeaders(KeyValueStore value) {
      Headers = value;
    }

    public KeyValueStore GetHeaders() {
      KeyValueStore returnMoo = Headers;
      return returnMoo;
    }

    public String GetContentType() {
      String rvalue = this.ContentType;
      return rvalue;
    }

    public void SetContentType(String value) {
      this.ContentType = value;
    }

    public String GetUsername() {
      String rvalue = Username;
      return rvalue;
    }

    public void SetUsername(String value) {
      Username = value;
    }

    public String GetBody() {
      String rvalue = Body;
      return rvalue;
    }

    public void SetBody(String value) {
      Body = value;
    }

    public String GetErrorMessage() {
      String rvalue = ErrorMessage;
      return rvalue;
    }

    public void SetErrorMessage(String value) {
      ErrorMessage = value;
    }

    public void SetRetryCount(int value) {
      this.RetryCount = value;
    }

    public int GetRetryCount() {
      int rvalue = this.RetryCount;
      return rvalue;
    }

    public void SetCookie(String value) {
      this.Cookie = value;
    }

    public String GetCookie() {
      String returnString = this.Cookie;
      return returnString;
    }

    public void SetReferrer(String value) {
      this.Referrer = value;
    }

    public String GetReferrer() {
      String rvalue = this.Referrer;
      return rvalue;
    }

    public void SetAuthorization(String value) {
      Authorization = value;
    }

    public String GetAuthorization() {
      String rvalue = Authorization;
      return rvalue;
    }

    public void SetProxyUrl(String value) {
      ProxyUrl = value;
    }

    public String GetProxyUrl() {
      String rvalue = ProxyUrl;
      return rvalue;
    }

    public void SetMode(String value) {
      Mode = value;
    }

    public String GetMode() {
      String rvalue = Mode;
      return rvalue;
    }

    public void SetProtocol(String value) {
      this.Protocol = value;
    }

    public String GetProtocol() {
      String rvalue = this.Protocol;
      return rvalue;
    }

    public void SetPort(int port) {
      this.Port = port;
    }

    public int GetPort() {
      int rvalue = this.Port;
      return rvalue;
    }

    public void SetHost(String server) {
      Host = server;
    }

    public String GetHost() {
      String rvalue = Host;
      return rvalue;
    }

    public void SetScheme(String value) {
      this.Scheme = value;
    }

    public String GetScheme() {
      String rvalue = this.Scheme;
      return rvalue;
    }

    public String GetQuery() {
      String rvalue = Query;
      return rvalue;
    }

    public void SetQuery(String value) {
      Query = value;
    }

    public KeyValueStore GetCookies() {
      KeyValueStore returnMoo = this.Cookies;
      return returnMoo;
    }

    public void SetCookies(KeyValueStore value) {
      this.Cookies = value;
    }

    /// <summary>
    /// The pair goes into Cookies, the same store that GetCookies returns, that SetCookies replaces
    /// and that Reset clears.
    /// </summary>
    public void AddParameter(String name, String value) {
      this.Cookies.Put(name, value);
    }

    public int GetReadTimeout() {
      int rvalue = ReadTimeout;
      return rvalue;
    }

    public void SetReadTimeout(int seconds) {
      ReadTimeout = seconds;
    }

    public String GetChecksum() {
      String rvalue = Checksum;
      return rvalue;
    }

    public String GetFilePath() {
      String rvalue = this.FilePath;
      return rvalue;
    }

    public void SetFilePath(String path) {
      SetFileUri(path);
    }

    /// <summary>
    /// The encoded Arguments are returned only when FilePath is null or empty and at least one
    /// argument exists. Otherwise FilePath is returned as is, which can be null or "". For example,
    /// with no file and arguments {x:"1"} the result is "x=1"; with FilePath "/tmp/a.txt" the
    /// arguments are ignored.
    /// </summary>
    public String GetRequestData() {
      String rvalue;
      if ((this.FilePath == null || this.FilePath.Equals("")) && (Arguments.Size() > 0))
        rvalue = BuildQueryString(Arguments);
      else
        rvalue = this.FilePath;
      return rvalue;
    }

    public void SetFileUri(String uri) {
      if (!StringUtil.IsNullOrEmpty(uri)) {
        if (uri.StartsWith("file://"))
          this.FilePath = StringUtil.UrlDecode(JsonUtil.Substring(uri, "file://".Length));
        else
          this.FilePath = uri;
      }
    }

    public void SetProxy(String value) {
      Proxy = value;
    }

    public String GetProxy() {
      String rvalue = Proxy;
      return rvalue;
    }

    /// <summary>
    /// Defaults to true.
    /// </summary>
    public Boolean GetFollowRedirects() {
      return FollowRedirects;
    }

    public void SetFollowRedirects(Boolean state) {
      FollowRedirects = state;
    }

    public String GetCertificate() {
      String rvalue = Certificate;
      return rvalue;
    }

    public void SetCertificate(String value) {
      Certificate = value;
    }
  }
}
