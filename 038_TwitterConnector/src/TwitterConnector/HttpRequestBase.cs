/*
 * Holds the settings of one HTTP request in mutable fields and leaves the transport to subclasses.
 * Each verb helper may store a new Url, records the lowercase verb, calls the subclass's Prepare
 * and returns ReadResponse, so Prepare always sees the verb already set. Fields persist between
 * calls on one instance: a helper without a URL reuses the last one, and Reset clears only part of
 * the state. Request bodies come either from a local file path or from form fields joined by
 * BuildQueryString.
 */
using TwitterConnector;
using System;
using System.IO;
namespace TwitterConnector
{
internal abstract class HttpRequestBase : HttpMessageBase
{
protected internal OperationContext Connection;
protected internal abstract void Prepare();
public abstract void SetHeader(string p0, string p1);
public abstract string GetResponseText();
public abstract string GetResponseUrl();
public abstract int GetStatusCode();
public abstract string GetStatusText();
public abstract string ReadResponse();
public abstract byte[] ReadResponseBytes();
public abstract Stream GetResponseStream();
/// <summary>
/// Set by SetUrl and by every verb helper that takes a URL; the overloads without one send to
/// whatever is stored here.
/// </summary>
protected internal string Url = null;
/// <summary>
/// Headers, Cookies, QueryParams, ResponseHeaders and FormFields start as empty sets, so the add
/// methods can call l without a null check; SetHeaders and SetCookies replace the whole set.
/// </summary>
protected internal ConnectionPropertySet Headers = new ConnectionPropertySet();
protected internal string[] AcceptTypes = null;
protected internal string[] Scopes = null;
protected internal string[] Exclusions = null;
protected internal string AccessToken = null;
protected internal string Verifier = null;
protected internal string ContentType = "";
protected internal string UserAgent = "";
protected internal string Referer = "";
protected internal string Origin = "";
protected internal string Realm = null;
protected internal string KeepAlive = "false";
protected internal int RetryCount = -1;
protected internal string ProxyHost = null;
protected internal string ProxyUsername = null;
protected internal string ProxyPassword = null;
protected internal string ProxyDomain = null;
protected internal string DecompressionMode = "auto";
protected internal string ProxyScheme = null;
protected internal int MaxRedirects = -1;
protected internal string CertificatePath = null;
protected internal string CertificatePassword = null;
protected internal string ClientName = null;
protected internal ConnectionPropertySet Cookies = new ConnectionPropertySet();
protected internal int TimeoutSeconds = 60;
protected internal string Host = null;
protected internal string FilePath = null;
protected internal string MimeType = null;
/// <summary>
/// Lowercase name written by the verb helpers, one of get, post, put, delete, head or upload,
/// before Prepare runs.
/// </summary>
protected internal string Verb = null;
protected internal string Label = null;
protected internal byte[] Payload = null;
protected internal bool FollowRedirects = true;
protected internal ConnectionPropertySet QueryParams = new ConnectionPropertySet();
protected internal ConnectionPropertySet ResponseHeaders = new ConnectionPropertySet();
/// <summary>
/// Both start as empty arrays rather than null.
/// </summary>
protected internal byte[] BodyBytes = new byte[0];
protected internal byte[] FileBytes = new byte[0];
protected internal ConnectionPropertySet FormFields = new ConnectionPropertySet();
protected internal string ContentDisposition = null;
protected internal byte[] RawData = null;
protected internal string ProtocolVersion = "1.1";
protected internal string RequestKind = "URL";
protected internal string Proxy = null;
protected internal bool VerifyCertificate = true;
protected internal string CharacterEncoding = "utf-8";
protected internal string IfMatch = null;
protected internal string XAuthUser = "";
protected internal string XAuthPassword = "";
protected internal string SessionId = null;
protected internal RequestHandler Handler = null;
protected internal string CallbackUrl = null;
protected internal int MaxConnections = 1;
protected internal string OAuthToken = null;
protected internal string OAuthSecret = null;
protected internal bool Streaming = false;
public HttpRequestBase() : base()
{
}
/// <summary>
/// Walks the set's keys and appends name=value for each, with a &amp; before a pair whenever ab.O()
/// is positive; names go in as they are and only values pass through StringUtil.PW. For keys a and
/// b holding 1 and 2 the result is "a=" + PW("1") + "&amp;b=" + PW("2").
/// </summary>
protected internal string BuildQueryString(ConnectionPropertySet q)
{
StringBuilderList ab = new StringBuilderList();
IEnumeratorWrapper ad = q.Y();
while (ad.CM())
{
string ae = (string)ad.Cq();
if (ab.O() > 0)
{
ab.Cn("&");
}
ab.Cn(ae);
ab.Cn("=");
ab.Cn(StringUtil.PW((string)q.E(ae)));
}
string af = ab.ToString();
return af;
}
public void AddFormField(string q, string ab)
{
FormFields.l(q, ab);
}
public void SetResponseHandler(RequestHandler q)
{
Handler = q;
}
public void AddHeader(string q, string ab)
{
Headers.l(q, ab);
}
/// <summary>
/// Sends to the Url already stored, so a URL must have been set earlier on this instance.
/// </summary>
public string Get()
{
Verb = "get";
Prepare();
string q = ReadResponse();
return q;
}
public string Get(string q)
{
Url = q;
Verb = "get";
Prepare();
string ab = ReadResponse();
return ab;
}
public string Post()
{
Verb = "post";
Prepare();
string q = ReadResponse();
return q;
}
public string Post(string q)
{
Url = q;
Verb = "post";
Prepare();
string ab = ReadResponse();
return ab;
}
public string Put()
{
Verb = "put";
Prepare();
string q = ReadResponse();
return q;
}
public string Put(string q)
{
Url = q;
Verb = "put";
Prepare();
string ab = ReadResponse();
return ab;
}
public string Delete()
{
Verb = "delete";
Prepare();
string q = ReadResponse();
return q;
}
public string Delete(string q)
{
Url = q;
Verb = "delete";
Prepare();
string ab = ReadResponse();
return ab;
}
public string Head()
{
Verb = "head";
Prepare();
string q = ReadResponse();
return q;
}
public string Head(string q)
{
Url = q;
Verb = "head";
Prepare();
string ab = ReadResponse();
return ab;
}
public string Upload(string q)
{
Url = q;
Verb = "upload";
Prepare();
string ab = ReadResponse();
return ab;
}
/// <summary>
/// Replaces headers, cookies and form fields with new empty sets and nulls accept types, scopes and
/// the file path; Url, Verb, query parameters, credentials, proxy and timeout settings all survive.
/// </summary>
public void Reset()
{
Headers = new ConnectionPropertySet();
AcceptTypes = null;
this.Scopes = null;
Cookies = new ConnectionPropertySet();
FilePath = null;
FormFields = new ConnectionPropertySet();
}
public ConnectionPropertySet GetQueryParams()
{
ConnectionPropertySet q = QueryParams;
return q;
}
public ConnectionPropertySet GetResponseHeaders()
{
ConnectionPropertySet q = ResponseHeaders;
return q;
}
public string GetXAuthUser()
{
string q = XAuthUser;
return q;
}
public string GetXAuthPassword()
{
string q = XAuthPassword;
return q;
}
public string GetProtocolVersion()
{
string q = ProtocolVersion;
return q;
}
/// <summary>
/// Accepts only exact strings: null and "1.1" store "1.1", "1.0" and "1" store "1.0", and anything
/// else, such as "2" or " 1.1", throws ProtocolVersionException and leaves the old value.
/// </summary>
public void SetProtocolVersion(string q)
{
if (q == null)
{
ProtocolVersion = "1.1";
}
else
{
if (q.Equals("1.0") || q.Equals("1"))
{
ProtocolVersion = "1.0";
}
else
{
if (q.Equals("1.1"))
{
ProtocolVersion = "1.1";
}
else
{
throw new ProtocolVersionException("Unknown HTTP Protocol version: " + q);
}
}
}
}
public string GetUrl()
{
string q = Url;
return q;
}
public void SetUrl(string q)
{
Url = q;
}
public void SetHeaders(ConnectionPropertySet q)
{
Headers = q;
}
public ConnectionPropertySet GetHeaders()
{
ConnectionPropertySet q = Headers;
return q;
}
public string GetAccessToken()
{
string q = AccessToken;
return q;
}
public void SetAccessToken(string q)
{
AccessToken = q;
}
public string GetVerifier()
{
string q = Verifier;
return q;
}
public void SetVerifier(string q)
{
Verifier = q;
}
public string GetContentType()
{
string q = ContentType;
return q;
}
public void SetContentType(string q)
{
ContentType = q;
}
public string GetRealm()
{
string q = Realm;
return q;
}
public void SetRealm(string q)
{
Realm = q;
}
public void SetRetryCount(int q)
{
this.RetryCount = q;
}
public int GetRetryCount()
{
int q = this.RetryCount;
return q;
}
public void SetProxyHost(string q)
{
this.ProxyHost = q;
}
public string GetProxyHost()
{
string q = this.ProxyHost;
return q;
}
public void SetProxyUsername(string q)
{
ProxyUsername = q;
}
public string GetProxyUsername()
{
string q = ProxyUsername;
return q;
}
public void SetProxyPassword(string q)
{
ProxyPassword = q;
}
public string GetProxyPassword()
{
string q = ProxyPassword;
return q;
}
public void SetProxyDomain(string q)
{
ProxyDomain = q;
}
public string GetProxyDomain()
{
string q = ProxyDomain;
return q;
}
public void SetDecompressionMode(string q)
{
DecompressionMode = q;
}
public string GetDecompressionMode()
{
string q = DecompressionMode;
return q;
}
public void SetProxyScheme(string q)
{
ProxyScheme = q;
}
public string GetProxyScheme()
{
string q = ProxyScheme;
return q;
}
public void SetMaxRedirects(int q)
{
MaxRedirects = q;
}
public int GetMaxRedirects()
{
int q = MaxRedirects;
return q;
}
public void SetCertificatePath(string q)
{
CertificatePath = q;
}
public string GetCertificatePath()
{
string q = CertificatePath;
return q;
}
public void SetCertificatePassword(string q)
{
CertificatePassword = q;
}
public string GetCertificatePassword()
{
string q = CertificatePassword;
return q;
}
public string GetClientName()
{
string q = this.ClientName;
return q;
}
public void SetClientName(string q)
{
this.ClientName = q;
}
public ConnectionPropertySet GetCookies()
{
ConnectionPropertySet q = Cookies;
return q;
}
public void SetCookies(ConnectionPropertySet q)
{
Cookies = q;
}
public void AddCookie(string q, string ab)
{
Cookies.l(q, ab);
}
public int GetTimeoutSeconds()
{
int q = TimeoutSeconds;
return q;
}
public void SetTimeoutSeconds(int q)
{
TimeoutSeconds = q;
}
/// <summary>
/// Host has no setter in this class, so it stays null unless a subclass assigns it.
/// </summary>
public string GetHost()
{
string q = Host;
return q;
}
public string GetFilePath()
{
string q = FilePath;
return q;
}
public void SetFilePath(string q)
{
SetLocalFile(q);
}
/// <summary>
/// The form fields are encoded only when no file path is set and FormFields.T() is positive;
/// otherwise the file path itself is returned, which can be null or empty.
/// </summary>
public string GetFormBody()
{
string q;
if ((FilePath == null || FilePath.Equals("")) && FormFields.T() > 0)
{
q = BuildQueryString(FormFields);
}
else
{
q = FilePath;
}
return q;
}
public void SetLocalFile(string q)
{
if (!StringUtil.Pl(q))
{
if (q.StartsWith("file://"))
{
FilePath = StringUtil.f(PathUtils.X(q, "file://".Length));
}
else
{
FilePath = q;
}
}
}
public void SetMimeType(string q)
{
MimeType = q;
}
public string GetMimeType()
{
string q = MimeType;
return q;
}
public bool GetFollowRedirects()
{
bool q = FollowRedirects;
return q;
}
public void SetFollowRedirects(bool q)
{
FollowRedirects = q;
}
/// <summary>
/// The ETag accessors read and write the IfMatch field.
/// </summary>
public string GetEtag()
{
string q = IfMatch;
return q;
}
public void SetEtag(string q)
{
IfMatch = q;
}
}
}
