/*
 * Holds the request settings and response members shared by HTTP-style requests, along with
 * accessors for them. Callers set headers, cookies, form values, body, proxy and firewall settings
 * through the fields and setters, then call a verb method. Each verb method stores the verb, and
 * optionally the resource, in fields. It then calls the abstract PerformRequest and returns
 * GetResponseBody, so what comes back depends on the subclass's implementations. Settings persist
 * across calls until Reset clears the per-request parts; the resource, proxy, firewall and
 * credential settings are not touched by Reset.
 */
using System;
using App.Connectors.Amazon;
using System.Text;
using System.IO;
using System.Net;
using System.Xml.Schema;

namespace App.Connectors.Amazon
{
  internal abstract class HttpRequestBase : RequestBase
  {
    protected internal ConnectorContext Context;

    /// <summary>
    /// Set by SetResource and by every verb overload that takes a resource, and kept afterwards, so
    /// a later no-argument verb call reuses the last value.
    /// </summary>
    protected internal string Resource = null;

    protected internal LookupTable RequestHeaders = new LookupTable();

    protected internal string[] HeaderNames = null;

    protected internal string[] HeaderValues = null;

    protected internal string[] Attachments = null;

    protected internal string Accept = null;

    protected internal string Referer = null;

    protected internal string UserAgent = "";

    protected internal string From = "";

    protected internal string Range = "";

    protected internal string IfModifiedSince = "";

    protected internal string Authorization = null;

    /// <summary>
    /// Kept as text rather than a bool, and this class has no accessor for it.
    /// </summary>
    protected internal string KeepAlive = "false";

    /// <summary>
    /// Defaults to -1 and is stored by SetTimeout without any range check; it is a separate value
    /// from TimeoutSeconds, and neither setter touches the other.
    /// </summary>
    protected internal int Timeout = -1;

    protected internal string FirewallHost = null;

    protected internal string FirewallUser = null;

    protected internal string FirewallPassword = null;

    protected internal string FirewallType = null;

    /// <summary>
    /// Defaults to "auto"; SetProxyMode accepts any string, including null.
    /// </summary>
    protected internal string ProxyMode = "auto";

    protected internal string ProxyServer = null;

    /// <summary>
    /// Defaults to -1, and SetProxyPort stores any int unchecked.
    /// </summary>
    protected internal int ProxyPort = -1;

    protected internal string ProxyUser = null;

    protected internal string ProxyPassword = null;

    protected internal string ProxyAuthScheme = null;

    protected internal LookupTable RequestCookies = new LookupTable();

    /// <summary>
    /// Defaults to 60 and is independent of Timeout.
    /// </summary>
    protected internal int TimeoutSeconds = 60;

    protected internal string StatusLine = null;

    protected internal string Body = null;

    protected internal string RequestContentType = null;

    /// <summary>
    /// Holds the lower-case word written by each verb method just before PerformRequest: "get",
    /// "post", "put", "delete", "head" or "upload".
    /// </summary>
    protected internal string Verb = null;

    protected internal string RedirectLocation = null;

    protected internal byte[] BodyBytes = null;

    protected internal bool Enabled = true;

    protected internal LookupTable ResponseHeaders = new LookupTable();

    protected internal LookupTable ResponseCookies = new LookupTable();

    /// <summary>
    /// Starts as an empty array, so reads before any request see zero bytes rather than null.
    /// </summary>
    protected internal byte[] ReceivedBytes = new byte[0];

    protected internal byte[] SentBytes = new byte[0];

    protected internal LookupTable FormValues = new LookupTable();

    protected internal string ResponseText = null;

    protected internal byte[] UploadData = null;

    /// <summary>
    /// SetHttpVersion only ever stores "1.0" or "1.1" here.
    /// </summary>
    protected internal string HttpVersion = "1.1";

    protected internal string Method = "URL";

    protected internal string SessionId = null;

    protected internal bool FollowRedirects = true;

    protected internal string Encoding = "utf-8";

    protected internal string ContentKey = null;

    protected internal string UserName = "";

    protected internal string Password = "";

    protected internal string Token = null;

    protected internal co Callback = null;

    protected internal string Host = null;

    protected internal int RetryCount = 1;

    protected internal string Region = null;

    protected internal string ServiceName = null;

    protected internal bool Aborted = false;

    public HttpRequestBase ()
    {
    }

    protected internal abstract void PerformRequest ();

    public abstract void SetHeader (string name, string value);

    public abstract string GetContentType ();

    public abstract string GetContent ();

    public abstract int GetStatusCode ();

    public abstract string GetStatusText ();

    public abstract string GetResponseBody ();

    public abstract byte[] GetResponseBytes ();

    public abstract Stream GetResponseStream ();

    /// <summary>
    /// Walks the keys of values and writes key=value pairs, with "&amp;" written before a pair only
    /// when query.W() is above zero. Keys go in as they are, and each value passes through
    /// ConnectorUtil.XM. For keys a and b this yields "a=" + XM(va) + "&amp;b=" + XM(vb), in
    /// whatever order the h() enumerator returns the keys.
    /// </summary>
    protected internal string BuildQueryString (LookupTable values)
    {
      oRk query = new oRk();
      ojF keys = values.h();
      while (keys.AY())
      {
        string key = (string) keys.AN();
        string value = (string) values.W(key);
        if (query.W() > 0)
        {
          query.Lo("&");
        }
        query.Lo(key);
        query.Lo("=");
        query.Lo(ConnectorUtil.XM(value));
      }
      string result = query.ToString();
      return result;
    }

    /// <summary>
    /// Form values only reach GetPostData's result while Body is null or empty.
    /// </summary>
    public void AddFormValue (string name, string value)
    {
      FormValues.k(name, value);
    }

    public void SetCallback (co callback)
    {
      Callback = callback;
    }

    /// <summary>
    /// Goes into the current RequestHeaders table. SetRequestHeaders replaces that table, dropping
    /// entries added earlier, and Reset swaps in a new empty one.
    /// </summary>
    public void AddRequestHeader (string name, string value)
    {
      RequestHeaders.k(name, value);
    }

    /// <summary>
    /// Verb must be set before PerformRequest runs. Resource is whatever an earlier overload or
    /// SetResource left there, or null if neither has run.
    /// </summary>
    public string Get ()
    {
      Verb = "get";
      PerformRequest();
      string response = this.GetResponseBody();
      return response;
    }

    /// <summary>
    /// Overwrites Resource before the request, and the new value stays for later no-argument calls.
    /// </summary>
    public string Get (string resource)
    {
      Resource = resource;
      Verb = "get";
      PerformRequest();
      string response = this.GetResponseBody();
      return response;
    }

    public string Post ()
    {
      Verb = "post";
      PerformRequest();
      string response = this.GetResponseBody();
      return response;
    }

    public string Post (string resource)
    {
      Resource = resource;
      Verb = "post";
      PerformRequest();
      string response = this.GetResponseBody();
      return response;
    }

    public string Put ()
    {
      Verb = "put";
      PerformRequest();
      string response = this.GetResponseBody();
      return response;
    }

    public string Put (string resource)
    {
      Resource = resource;
      Verb = "put";
      PerformRequest();
      string response = this.GetResponseBody();
      return response;
    }

    public string Delete ()
    {
      Verb = "delete";
      PerformRequest();
      string response = this.GetResponseBody();
      return response;
    }

    public string Delete (string resource)
    {
      Resource = resource;
      Verb = "delete";
      PerformRequest();
      string response = this.GetResponseBody();
      return response;
    }

    public string Head ()
    {
      Verb = "head";
      PerformRequest();
      string response = this.GetResponseBody();
      return response;
    }

    public string Head (string resource)
    {
      Resource = resource;
      Verb = "head";
      PerformRequest();
      string response = this.GetResponseBody();
      return response;
    }

    /// <summary>
    /// Follows the same pattern as the other resource overloads, but with the verb "upload"; unlike
    /// the others, it has no overload without a resource.
    /// </summary>
    public string Upload (string resource)
    {
      Resource = resource;
      Verb = "upload";
      PerformRequest();
      string response = this.GetResponseBody();
      return response;
    }

    /// <summary>
    /// Clears only the per-request inputs: headers, the header name and value arrays, cookies, body
    /// and form values. Resource, Verb, RequestContentType, credentials, proxy and firewall
    /// settings, and all response members keep their values.
    /// </summary>
    public void Reset ()
    {
      RequestHeaders = new LookupTable();
      HeaderNames = null;
      HeaderValues = null;
      RequestCookies = new LookupTable();
      Body = null;
      FormValues = new LookupTable();
    }

    /// <summary>
    /// Returns the ResponseHeaders field as currently assigned; nothing in this class fills it.
    /// </summary>
    public LookupTable GetHeaders ()
    {
      LookupTable value = ResponseHeaders;
      return value;
    }

    public LookupTable GetCookies ()
    {
      LookupTable value = ResponseCookies;
      return value;
    }

    public string GetUserName ()
    {
      string value = UserName;
      return value;
    }

    public string GetPassword ()
    {
      string value = this.Password;
      return value;
    }

    public string GetHttpVersion ()
    {
      string value = HttpVersion;
      return value;
    }

    /// <summary>
    /// Matches exactly, with no trimming. Null gives "1.1", "1" or "1.0" gives "1.0", and "1.1"
    /// gives "1.1". Anything else, such as "2" or "1.10", throws ConnectorException and leaves
    /// HttpVersion unchanged.
    /// </summary>
    public void SetHttpVersion (string version)
    {
      if (version == null)
      {
        HttpVersion = "1.1";
      }
      else if (version.Equals("1.0") || version.Equals("1"))
      {
        HttpVersion = "1.0";
      }
      else if (version.Equals("1.1"))
      {
        HttpVersion = "1.1";
      }
      else
      {
        throw new ConnectorException("Unknown HTTP Protocol version: " + version);
      }
    }

    public string GetResource ()
    {
      string value = Resource;
      return value;
    }

    public void SetResource (string value)
    {
      Resource = value;
    }

    public void SetRequestHeaders (LookupTable value)
    {
      RequestHeaders = value;
    }

    public LookupTable GetRequestHeaders ()
    {
      LookupTable value = RequestHeaders;
      return value;
    }

    public string GetAccept ()
    {
      string value = Accept;
      return value;
    }

    public void SetAccept (string value)
    {
      Accept = value;
    }

    public string GetReferer ()
    {
      string value = Referer;
      return value;
    }

    public void SetReferer (string value)
    {
      Referer = value;
    }

    public string GetUserAgent ()
    {
      string value = UserAgent;
      return value;
    }

    public void SetUserAgent (string value)
    {
      UserAgent = value;
    }

    public string GetAuthorization ()
    {
      string value = Authorization;
      return value;
    }

    public void SetAuthorization (string value)
    {
      Authorization = value;
    }

    public void SetTimeout (int value)
    {
      Timeout = value;
    }

    public int GetTimeout ()
    {
      int value = Timeout;
      return value;
    }

    public void SetFirewallHost (string value)
    {
      FirewallHost = value;
    }

    public string GetFirewallHost ()
    {
      string value = FirewallHost;
      return value;
    }

    public void SetFirewallUser (string value)
    {
      FirewallUser = value;
    }

    public string GetFirewallUser ()
    {
      string value = FirewallUser;
      return value;
    }

    public void SetFirewallPassword (string value)
    {
      FirewallPassword = value;
    }

    public string GetFirewallPassword ()
    {
      string value = FirewallPassword;
      return value;
    }

    public void SetFirewallType (string value)
    {
      FirewallType = value;
    }

    public string GetFirewallType ()
    {
      string value = FirewallType;
      return value;
    }

    public void SetProxyMode (string value)
    {
      ProxyMode = value;
    }

    public string GetProxyMode ()
    {
      string value = ProxyMode;
      return value;
    }

    public void SetProxyServer (string value)
    {
      ProxyServer = value;
    }

    public string GetProxyServer ()
    {
      string value = ProxyServer;
      return value;
    }

    public void SetProxyPort (int value)
    {
      ProxyPort = value;
    }

    public int GetProxyPort ()
    {
      int value = ProxyPort;
      return value;
    }

    public void SetProxyUser (string value)
    {
      this.ProxyUser = value;
    }

    public string GetProxyUser ()
    {
      string value = this.ProxyUser;
      return value;
    }

    public void SetProxyPassword (string value)
    {
      ProxyPassword = value;
    }

    public string GetProxyPassword ()
    {
      string value = ProxyPassword;
      return value;
    }

    public string GetProxyAuthScheme ()
    {
      string value = ProxyAuthScheme;
      return value;
    }

    public void SetProxyAuthScheme (string value)
    {
      ProxyAuthScheme = value;
    }

    public LookupTable GetRequestCookies ()
    {
      LookupTable value = RequestCookies;
      return value;
    }

    public void SetRequestCookies (LookupTable value)
    {
      RequestCookies = value;
    }

    public void AddRequestCookie (string name, string value)
    {
      RequestCookies.k(name, value);
    }

    public int GetTimeoutSeconds ()
    {
      int value = TimeoutSeconds;
      return value;
    }

    public void SetTimeoutSeconds (int value)
    {
      TimeoutSeconds = value;
    }

    public string GetStatusLine ()
    {
      string value = StatusLine;
      return value;
    }

    public string GetBody ()
    {
      string value = Body;
      return value;
    }

    public void SetPostData (string value)
    {
      SetBody(value);
    }

    /// <summary>
    /// Body wins when it is non-empty; otherwise form values are used when FormValues.W() is
    /// positive. For example, Body "x" with form values returns "x". Body null with form values
    /// returns the built query string. Body null with no form values returns Body itself, which is
    /// null.
    /// </summary>
    public string GetPostData ()
    {
      string value;
      bool useBody = (Body != null && !Body.Equals("")) || ! (FormValues.W() > 0);
      if (!useBody)
      {
        value = BuildQueryString(FormValues);
      }
      else
      {
        value = Body;
      }
      return value;
    }

    public void SetBody (string value)
    {
      if (!ConnectorUtil.XE(value))
      {
        if (value.StartsWith("file://"))
        {
          Body = ConnectorUtil.j(StringUtil.F(value, "file://".Length));
        }
        else
        {
          Body = value;
        }
      }
    }

    public void SetRequestContentType (string value)
    {
      RequestContentType = value;
    }

    public string GetRequestContentType ()
    {
      string value = RequestContentType;
      return value;
    }

    /// <summary>
    /// Enabled defaults to true; none of the verb methods here check it.
    /// </summary>
    public bool IsEnabled ()
    {
      bool value = Enabled;
      return value;
    }

    public void SetEnabled (bool value)
    {
      Enabled = value;
    }

    public string GetContentKey ()
    {
      string value = ContentKey;
      return value;
    }

    public void SetContentKey (string value)
    {
      ContentKey = value;
    }
  }
}
