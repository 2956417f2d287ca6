/*
 * Holds the shared state and call sequence for an HTTP request and leaves the transport to
 * subclasses through the abstract members. Callers fill the fields through the setters, AddHeader,
 * AddFormField and AddQueryParameter, then call one of the Send methods. Each Send method sets
 * HttpMethod (and, for the ...To variants, RequestTarget), calls PrepareRequest and returns what
 * ReadResponse gives. The fields persist between sends on the same instance. Reset clears only
 * headers, query parameters, form fields and the file path, so credentials, proxy settings and
 * other options carry over. When no file is set, BuildQuery and GetPostData turn the form fields
 * into a URL-encoded body.
 */
using System;
using System.Text;
using System.IO;
using Addressing;

namespace Addressing {
	internal abstract class HttpRequestBase : HttpComponent {
		protected internal RequestContext Context;
		/// <summary>
		/// Every Send method calls this after setting HttpMethod and RequestTarget, so an
		/// implementation can read both here.
		/// </summary>
		protected internal abstract void PrepareRequest();
		public abstract void AddField(String name, String value);
		public abstract String GetUrl();
		public abstract String GetText();
		public abstract int GetStatusCode();
		public abstract String GetContentType2();
		public abstract String ReadResponse();
		public abstract byte[] GetBytes();
		public abstract Stream GetStream();
		/// <summary>
		/// Set by the Send...To methods and by SetRequestTarget; the plain Send methods reuse
		/// whatever target was set earlier.
		/// </summary>
		protected internal string RequestTarget = null;
		protected internal ItemIndex Headers = new ItemIndex();
		protected internal String[] HeaderNames = null;
		protected internal String[] HeaderValues = null;
		protected internal String[] CookieNames = null;
		protected internal String UserName = null;
		protected internal String Password = null;
		protected internal String Accept = "";
		protected internal String UserAgent = "";
		protected internal String Cookie = "";
		protected internal String Boundary = "";
		protected internal String AuthScheme = null;
		protected internal String NoLocal = "false";
		protected internal int MaxRedirects = -1;
		protected internal String ProxyServer = null;
		protected internal String ProxyUser = null;
		protected internal String ProxyPassword = null;
		protected internal String ProxyPort = null;
		protected internal String SslMode = "auto";
		protected internal String ProxyType = null;
		protected internal int MaxItems = -1;
		protected internal String ContentType = null;
		protected internal String RequestBody = null;
		protected internal String ResponseBody = null;
		protected internal ItemIndex QueryParameters = new ItemIndex();
		protected internal int TimeoutSeconds = 60;
		protected internal String Encoding = null;
		protected internal String FilePath = null;
		protected internal String Host = null;
		protected internal String HttpMethod = null;
		protected internal String PostData = null;
		protected internal byte[] PostBytes = null;
		protected internal bool FollowRedirects = true;
		protected internal ItemIndex Options = new ItemIndex();
		protected internal ItemIndex Cookies = new ItemIndex();
		/// <summary>
		/// Both byte buffers start as empty arrays rather than null.
		/// </summary>
		protected internal byte[] BodyBytes = new byte[0];
		protected internal byte[] ResponseBytes = new byte[0];
		protected internal ItemIndex FormFields = new ItemIndex();
		protected internal String ClientCertificate = null;
		protected internal byte[] CertificateBytes = null;
		protected internal String HttpVersion = "1.1";
		protected internal String UrlMode = "URL";
		protected internal String Realm = null;
		protected internal bool VerifySsl = true;
		protected internal String Charset = "utf-8";
		protected internal String SoapAction = null;
		protected internal String Subject = "";
		protected internal String Comment = "";
		protected internal String Signature = null;
		protected internal RequestCallback Callback = null;
		protected internal String Tag = null;
		protected internal int Retries = 1;
		protected internal String LogPath = null;
		protected internal String Referrer = null;
		protected internal bool UseCache = false;
		
		/// <summary>
		/// Joins each key with its URL-encoded value as key=value, putting "&amp;" between pairs;
		/// keys are written without encoding. For example, keys q and n with values x and 1 give
		/// "q=x&amp;n=1", in the order the index enumerates its keys. An empty index gives "".
		/// Every value must be a string, because of the cast.
		/// </summary>
		protected internal String BuildQuery(ItemIndex ht) {
			TextBuilder hd = new TextBuilder();
			KeyEnumerator sh = ht.Keys();
			while (sh.HasNext()) {
				String op = (String) sh.Next();
		    		// The separator is written only once the builder already holds text, so no "&"
		    		// appears before the first pair.
		    		if (hd.Length() > 0) {
						hd.Append("&");
		    		}
		    		hd.Append(op);
		    		hd.Append("=");
		    		hd.Append(ValueHelper.UrlEncode((String) ht.Get(op)));
			}
			// Concatenating with an empty string turns the builder into its text through ToString.
			String r = "" + hd;
			return r;
		}

		public void AddFormField(String name, String value) {
			this.FormFields.Put(name, value);
		}

		public void SetCallback(RequestCallback m) {
			this.Callback = m;
		}

		public void AddHeader(String name, String value) {
			this.Headers.Put(name, value);
		}

		/// <summary>
		/// All Send methods follow the same order: set the method, prepare, then read. ReadResponse
		/// runs only after PrepareRequest returns, and an exception from either call reaches the
		/// caller.
		/// </summary>
		public String SendGet() {
			this.HttpMethod = "get";
			this.PrepareRequest();
			String res = this.ReadResponse();
			return res;
		}

		/// <summary>
		/// The target is stored before PrepareRequest runs, so the preparation sees it; it also
		/// stays in place for later sends.
		/// </summary>
		public String SendGetTo(String request) {
			this.RequestTarget = request;
			this.HttpMethod = "get";
			this.PrepareRequest();
			String res = this.ReadResponse();
			return res;
		}
		
		public String SendPost() {
			this.HttpMethod = "post";
			this.PrepareRequest();
			String res = this.ReadResponse();
			return res;
		}

		public String SendPostTo(String request) {
			this.RequestTarget = request;
			this.HttpMethod = "post";
			this.PrepareRequest();
			String res = this.ReadResponse();
			return res;
		}
		
		public String SendPut() {
			this.HttpMethod = "put";
			this.PrepareRequest();
			String res = this.ReadResponse();
			return res;

		}
		
		public String SendPutTo(String request) {
			this.RequestTarget = request;
			this.HttpMethod = "put";
			this.PrepareRequest();
			String res = this.ReadResponse();
			return res;
		}
		
		public String SendDelete() {
			this.HttpMethod = "delete";
			this.PrepareRequest();
			String res = this.ReadResponse();
			return res;
		}
		
		public String SendDeleteTo(String request) {
			this.RequestTarget = request;
			this.HttpMethod = "delete";
			this.PrepareRequest();
			String res = this.ReadResponse();
			return res;
		}

		public String SendHead() {
			this.HttpMethod = "head";
			this.PrepareRequest();
			String res = this.ReadResponse();
			return res;
		}
		
		public String SendHeadTo(String request) {
			this.RequestTarget = request;
			this.HttpMethod = "head";
			this.PrepareRequest();
			String res = this.ReadResponse();
			return res;
		}

		/// <summary>
		/// The method is set to "upload" rather than to an HTTP verb, so PrepareRequest decides how
		/// the request is sent.
		/// </summary>
		public String SendUploadTo(string request) {
			this.RequestTarget = request;
			this.HttpMethod = "upload";
			this.PrepareRequest();
			string res = this.ReadResponse();
			return res;
		}
		
		/// <summary>
		/// The collections are replaced with new ones, not cleared, so an index handed out earlier
		/// by GetHeaders or GetQueryParameters keeps its old entries. Credentials, proxy settings,
		/// timeout, bodies and the method are left untouched.
		/// </summary>
		public void Reset() {
			this.Headers = new ItemIndex();
			this.HeaderNames = null;
			this.HeaderValues = null;
			this.QueryParameters = new ItemIndex();
			this.FilePath = null;
			this.FormFields = new ItemIndex();
		}
		
		/// <summary>
		/// Returns the live Options index rather than a copy, so changes the caller makes affect
		/// this request; GetCookies and GetHeaders behave the same way.
		/// </summary>
		public ItemIndex GetOptions() {
			ItemIndex res = Options;
			return res;
		}
		
		public ItemIndex GetCookies() {
			ItemIndex res = Cookies;
			return res;
		}
	
		public String GetSubject() {
			String res = this.Subject;
			return res;
		}
		
		public String GetComment() {
			String res = this.Comment;
			return res;
		}

		public String GetHttpVersion() {
			String res = this.HttpVersion;
			return res;
		}

		/// <summary>
		/// A null value resets the version to "1.1". "1.0" and "1" both map to "1.0", and "1.1" is
		/// kept. Anything else, such as "2", throws RequestException and leaves HttpVersion
		/// unchanged.
		/// </summary>
		public void SetHttpVersion(String v) {
			if (v == null) {
				HttpVersion = "1.1";
			} else if (v.Equals("1.0") || v.Equals("1")) {
				HttpVersion = "1.0";
			} else if (v.Equals("1.1")) {
				HttpVersion = "1.1";
			} else {
				throw new RequestException("Unknown HTTP Protocol version: " + v);
			}
		}
				
		public String GetRequestTarget() {
			String res = this.RequestTarget;
			return res;
		}

		public void SetRequestTarget(String request) {
			this.RequestTarget = request;
		}
		
		/// <summary>
		/// Stores the given index itself, so later AddHeader calls write into the caller's object.
		/// </summary>
		public void SetHeaders(ItemIndex ht) {
			this.Headers = ht;
		}

		public ItemIndex GetHeaders() {
			ItemIndex res = Headers;
			return res;
		}

		public String GetUserName() {
			String res = UserName;
			return res;
		}

		public void SetUserName(String v) {
			UserName = v;
		}

		public String GetPassword() {
			String res = Password;
			return res;
		}

		public void SetPassword(String v) {
			Password = v;
		}

		public String GetAccept() {
			String res = Accept;
			return res;
		}

		public void SetAccept(String v) {
			Accept = v;
		}
		
		public String GetAuthScheme() {
			String res = AuthScheme;
			return res;
		}

		public void SetAuthScheme(String v) {
			AuthScheme = v;
		}

		public void SetMaxRedirects(int v) {
			MaxRedirects = v;
		}

		public int GetMaxRedirects() {
			int res = MaxRedirects;
			return res;
		}

		public void SetProxyServer(String v) {
			ProxyServer = v;
		}

		public String GetProxyServer() {
			String res = ProxyServer;
			return res;
		}

		public void SetProxyUser(String v) {
			ProxyUser = v;
		}
		
		public String GetProxyUser() {
			String res = ProxyUser;
			return res;
		}

		public void SetProxyPassword(String v) {
			ProxyPassword = v;
		}

		public String GetProxyPassword() {
			String res = ProxyPassword;
			return res;
		}
		
		public void SetProxyPort(String v) {
			ProxyPort = v;
		}

		public String GetProxyPort() {
			String res = ProxyPort;
			return res;
		}

		public void SetSslMode(String v) {
			SslMode = v;
		}

		public String GetSslMode() {
			String res = SslMode;
			return res;
		}

		public void SetProxyType(String v) {
			ProxyType = v;
		}

		public String GetProxyType() {
			String res = ProxyType;
			return res;
		}
		
		public void SetMaxItems(int v) {
			MaxItems = v;
		}

		public int GetMaxItems() {
			int res = MaxItems;
			return res;
		}

		public void SetContentType(String v) {
			ContentType = v;
		}
		
		public String GetContentType() {
			String res = ContentType;
			return res;
		}

		public void SetRequestBody(String v) {
			RequestBody = v;
		}
		
		public String GetRequestBody() {
			String res = RequestBody;
			return res;
		}
		
		
		public String GetResponseBody() {
			String res = ResponseBody;
			return res;
		}

		public void SetResponseBody(String v) {
			ResponseBody = v;
		}

		public ItemIndex GetQueryParameters() {
			ItemIndex res = QueryParameters;
			return res;
		}
		
		public void SetQueryParameters(ItemIndex v) {
			this.QueryParameters = v;
		}
		
		public void AddQueryParameter(String name, String value) {
			this.QueryParameters.Put(name, value);
		}
		
		public int GetTimeoutSeconds() {
			int res = TimeoutSeconds;
			return res;
		}
		
		public void SetTimeoutSeconds(int v) {
			TimeoutSeconds = v;
		}
		
		public String GetEncoding() {
			String res = Encoding;
			return res;
		}

		public String GetFilePath() {
			String res = this.FilePath;
			return res;
		}

		/// <summary>
		/// Another name for SetFilePath, with the same rules.
		/// </summary>
		public void SetFile(String href) {
			this.SetFilePath(href);		
		}

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, FilePath is returned when it is non-empty or
		/// when there are no form fields at all. The body is built from the form fields only when
		/// there is no file path and at least one field exists. For example, with FilePath null and
		/// fields a=1 and b=2, the result is "a=1&amp;b=2"; with FilePath null and no fields, the
		/// result is null.
		/// </summary>
		public String GetPostData() {
			String href = "";
			if (this.FilePath != null && !this.FilePath.Equals("") || this.FormFields.Count() <= 0) {
				href = this.FilePath;
			} else {
				href = this.BuildQuery(FormFields);
			}
			return href;
		}
		
		public void SetFilePath(String href) {
			if (!ValueHelper.IsEmpty(href)) {
				if (href.StartsWith("file://")) {
					this.FilePath = ValueHelper.ToLocalPath(StringHelper.Substring(href, "file://".Length));
				} else {
					this.FilePath = href;
				}
			}
		}

		public void SetHost(String v) {
			Host = v;
		}

		public String GetHost() {
			String res = Host;
			return res;
		}

		public bool GetFollowRedirects() {
			bool res = FollowRedirects;
			return res;
		}

		public void SetFollowRedirects(bool v) {
			FollowRedirects = v;
		}

		public String GetSoapAction() {
			String res = SoapAction;
			return res;
		}

		public void SetSoapAction(String v) {
			SoapAction = v;
		}
	}
}
