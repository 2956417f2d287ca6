/*
 * Keeps every setting of an outgoing HTTP request in a mutable field with a default, while
 * subclasses supply the transport through Execute and the response readers. Each verb helper
 * writes Method (and Target, for the overloads that take a path), calls Execute, and returns
 * ReadBody, so all configuration must be in place before the helper runs. Fields persist between
 * calls on one instance: a second request reuses the headers, query parameters and credentials
 * left by the first unless ResetRequest or a setter replaces them. GetUrl and BuildQueryString
 * turn FormValues into an encoded query string when no Location is set.
 */
namespace App.CertificateSelection
{
	internal abstract class HttpRequestBase : ServiceRequest
	{
		protected internal ExecutionContext Context = null;
		protected internal string Target = null;
		/// <summary>
		/// Headers, QueryParams and FormValues start as empty dictionaries, so AddHeader,
		/// AddQueryParam and AddFormValue work on a new instance without any setup.
		/// </summary>
		protected internal ElementDictionary Headers = new ElementDictionary();
		protected internal string[] Keys = null;
		protected internal string[] Tags = null;
		protected internal string[] Fragments = null;
		protected internal string Host = null;
		protected internal string Origin = null;
		/// <summary>
		/// UserAgent, and Accept and Referer below, start as empty strings rather than null. Their
		/// getters therefore return empty text, not null, unless SetUserAgent stores null.
		/// </summary>
		protected internal string UserAgent = "";
		protected internal string Language = "";
		protected internal string Cookie = "";
		protected internal string Username = "";
		protected internal string ContentEncoding = null;
		/// <summary>
		/// Held as the text "false", not as a bool.
		/// </summary>
		protected internal string Expect100 = "false";
		/// <summary>
		/// This -1 start value, like the one on MaxRedirects, passes unchanged through its getter
		/// and setter; this class gives it no meaning of its own.
		/// </summary>
		protected internal int Retries = - 1;
		protected internal string Proxy = null;
		protected internal string ProxyUser = null;
		protected internal string ProxyPassword = null;
		protected internal string CertificatePath = null;
		protected internal string TransferMode = "auto";
		protected internal string Boundary = null;
		protected internal int MaxRedirects = - 1;
		protected internal string Schema = null;
		protected internal string Scheme = null;
		protected internal string Realm = null;
		protected internal ElementDictionary QueryParams = new ElementDictionary();
		protected internal int TimeoutSeconds = 60;
		protected internal string BodyText = null;
		protected internal string Location = null;
		protected internal string FilePath = null;
		protected internal string Method = null;
		protected internal string MimeType = null;
		protected internal byte[] BodyBytes = null;
		protected internal bool FollowRedirects = true;
		protected internal ElementDictionary FormFields = new ElementDictionary();
		protected internal ElementDictionary Attachments = new ElementDictionary();
		/// <summary>
		/// Payload and Content start as zero-length arrays, so reading them before anything is
		/// stored gives empty data rather than null.
		/// </summary>
		protected internal byte[] Payload = new byte[0];
		protected internal byte[] Content = new byte[0];
		protected internal ElementDictionary FormValues = new ElementDictionary();
		protected internal string RawQuery = null;
		protected internal byte[] ResponseBytes = null;
		/// <summary>
		/// Through SetHttpVersion, only "1.0" or "1.1" can reach this field: the setter maps "1" to
		/// "1.0" and throws on any other text.
		/// </summary>
		protected internal string HttpVersion = "1.1";
		protected internal string RequestType = "URL";
		protected internal string ClientCertificate = null;
		protected internal bool KeepAlive = true;
		protected internal string TextEncoding = "utf-8";
		protected internal string Authority = null;
		protected internal string Accept = "";
		protected internal string Referer = "";
		protected internal string Proxies = null;
		protected internal CookieJar Credentials = null;
		protected internal string Region = null;
		protected internal int Retry = 1;
		protected internal string Session = null;
		protected internal string Locale = null;
		protected internal bool Compression = false;
		/// <summary>
		/// Implemented by subclasses. Every verb helper calls it right after setting Method and
		/// then reads the outcome through ReadBody, so it must leave a response ready for that
		/// reader.
		/// </summary>
		protected internal abstract void Execute();
		public abstract void SetHeader(string name, string value);
		public abstract string ReadResponseText();
		public abstract string GetContentType();
		public abstract int GetStatusCode();
		public abstract string GetStatusDescription();
		public abstract string ReadBody();
		public abstract byte[] ReadBodyBytes();
		public abstract System.IO.Stream GetResponseStream();
		/// <summary>
		/// Joins the pairs as key=value with "&amp;", in the order GetKeys yields them; an empty
		/// dictionary gives "". For example, {a:"x y", b:"1"} gives "a=" + UrlEncode("x y") +
		/// "&amp;b=" + UrlEncode("1").
		/// </summary>
		protected internal string BuildQueryString(ElementDictionary values)
		{
			PathBuilder builder = new PathBuilder();
			KeyEnumerator keys = values.GetKeys();
			while (keys.MoveNext())
			{
				string key = (string)keys.GetCurrent();
				// Every pair adds at least "=", so the length is nonzero after the first pair, and
				// this check puts a separator only between pairs.
				if (builder.GetLength() > 0)
				{
					builder.Append("&");
				}
				builder.Append(key);
				builder.Append("=");
				// Only the value is encoded; the key is appended as it is. A value that is not a
				// string makes the cast throw InvalidCastException.
				builder.Append(MongoHelper.UrlEncode((string)values.Get(key)));
			}
			return builder.ToString();
		}
		/// <summary>
		/// GetUrl turns FormValues into its result when no Location is set, and ResetRequest
		/// discards them.
		/// </summary>
		public void AddFormValue(string name, string value)
		{
			this.FormValues.Put(name, value);
		}
		public void SetCredentials(CookieJar credentials)
		{
			this.Credentials = credentials;
		}
		public void AddHeader(string name, string value)
		{
			this.Headers.Put(name, value);
		}
		/// <summary>
		/// Sends to whatever Target is already set. Every verb helper below follows the same three
		/// steps, and each stores its Method as a lowercase word.
		/// </summary>
		public string Get()
		{
			this.Method = "get";
			this.Execute();
			string body = this.ReadBody();
			return body;
		}
		/// <summary>
		/// Overwrites Target for good, so a later parameterless call goes to this same path.
		/// </summary>
		public string Get(string path)
		{
			this.Target = path;
			this.Method = "get";
			this.Execute();
			string body = this.ReadBody();
			return body;
		}
		public string Post()
		{
			this.Method = "post";
			this.Execute();
			string body = this.ReadBody();
			return body;
		}
		public string Post(string path)
		{
			this.Target = path;
			this.Method = "post";
			this.Execute();
			string body = this.ReadBody();
			return body;
		}
		public string Put()
		{
			this.Method = "put";
			this.Execute();
			string body = this.ReadBody();
			return body;
		}
		public string Put(string path)
		{
			this.Target = path;
			this.Method = "put";
			this.Execute();
			string body = this.ReadBody();
			return body;
		}
		public string Delete()
		{
			this.Method = "delete";
			this.Execute();
			string body = this.ReadBody();
			return body;
		}
		public string Delete(string path)
		{
			this.Target = path;
			this.Method = "delete";
			this.Execute();
			string body = this.ReadBody();
			return body;
		}
		public string Head()
		{
			this.Method = "head";
			this.Execute();
			string body = this.ReadBody();
			return body;
		}
		public string Head(string path)
		{
			this.Target = path;
			this.Method = "head";
			this.Execute();
			string body = this.ReadBody();
			return body;
		}
		/// <summary>
		/// "upload" is not an HTTP verb, so how it is sent is left to the subclass's Execute. Only
		/// this path-taking form exists.
		/// </summary>
		public string Upload(string path)
		{
			this.Target = path;
			this.Method = "upload";
			this.Execute();
			string body = this.ReadBody();
			return body;
		}
		/// <summary>
		/// Clears headers, Keys, Tags, query parameters, Location and form values only. Target,
		/// Method, bodies, proxy and credential settings are kept. The dictionaries are replaced,
		/// not emptied, so one obtained earlier through a getter keeps its old entries.
		/// </summary>
		public void ResetRequest()
		{
			this.Headers = new ElementDictionary();
			this.Keys = null;
			this.Tags = null;
			this.QueryParams = new ElementDictionary();
			this.Location = null;
			this.FormValues = new ElementDictionary();
		}
		/// <summary>
		/// This getter and the other dictionary getters return the live object, so entries the
		/// caller adds become part of the request.
		/// </summary>
		public ElementDictionary GetFormFields()
		{
			ElementDictionary value = this.FormFields;
			return value;
		}
		public ElementDictionary GetAttachments()
		{
			ElementDictionary value = this.Attachments;
			return value;
		}
		public string GetAccept()
		{
			string value = this.Accept;
			return value;
		}
		public string GetReferer()
		{
			string value = this.Referer;
			return value;
		}
		public string GetHttpVersion()
		{
			string value = this.HttpVersion;
			return value;
		}
		/// <summary>
		/// Matching is exact and case-sensitive. null and "1.1" give "1.1", while "1.0" and "1"
		/// give "1.0". Any other text, such as " 1.1" or "2", throws MongoBsonException and leaves
		/// the version unchanged.
		/// </summary>
		public void SetHttpVersion(string version)
		{
			if (version == null)
			{
				this.HttpVersion = "1.1";
			}
			else
			{
				if (version.Equals("1.0") || version.Equals("1"))
				{
					this.HttpVersion = "1.0";
				}
				else
				{
					if (version.Equals("1.1"))
					{
						this.HttpVersion = "1.1";
					}
					else
					{
						throw new MongoBsonException("Unknown HTTP Protocol version: " + version);
					}
				}
			}
		}
		public string GetPath()
		{
			string value = this.Target;
			return value;
		}
		public void SetPath(string value)
		{
			this.Target = value;
		}
		/// <summary>
		/// Stores the caller's dictionary itself, so later changes on either side show in both.
		/// Storing null makes a later AddHeader fail with NullReferenceException.
		/// </summary>
		public void SetHeaders(ElementDictionary value)
		{
			this.Headers = value;
		}
		public ElementDictionary GetHeaders()
		{
			ElementDictionary value = this.Headers;
			return value;
		}
		public string GetHost()
		{
			string value = this.Host;
			return value;
		}
		public void SetHost(string value)
		{
			this.Host = value;
		}
		public string GetOrigin()
		{
			string value = this.Origin;
			return value;
		}
		public void SetOrigin(string value)
		{
			this.Origin = value;
		}
		public string GetUserAgent()
		{
			string value = this.UserAgent;
			return value;
		}
		public void SetUserAgent(string value)
		{
			this.UserAgent = value;
		}
		public string GetContentEncoding()
		{
			string value = this.ContentEncoding;
			return value;
		}
		public void SetContentEncoding(string value)
		{
			this.ContentEncoding = value;
		}
		public void SetRetries(int value)
		{
			this.Retries = value;
		}
		public int GetRetries()
		{
			int value = this.Retries;
			return value;
		}
		public void SetProxy(string value)
		{
			this.Proxy = value;
		}
		public string GetProxy()
		{
			string value = this.Proxy;
			return value;
		}
		public void SetProxyUser(string value)
		{
			this.ProxyUser = value;
		}
		public string GetProxyUser()
		{
			string value = this.ProxyUser;
			return value;
		}
		public void SetProxyPassword(string value)
		{
			this.ProxyPassword = value;
		}
		public string GetProxyPassword()
		{
			string value = this.ProxyPassword;
			return value;
		}
		public void SetCertificatePath(string value)
		{
			this.CertificatePath = value;
		}
		public string GetCertificatePath()
		{
			string value = this.CertificatePath;
			return value;
		}
		public void SetTransferMode(string value)
		{
			this.TransferMode = value;
		}
		public string GetTransferMode()
		{
			string value = this.TransferMode;
			return value;
		}
		public void SetBoundary(string value)
		{
			this.Boundary = value;
		}
		public string GetBoundary()
		{
			string value = this.Boundary;
			return value;
		}
		public void SetMaxRedirects(int value)
		{
			this.MaxRedirects = value;
		}
		public int GetMaxRedirects()
		{
			int value = this.MaxRedirects;
			return value;
		}
		public void SetSchema(string value)
		{
			this.Schema = value;
		}
		public string GetSchema()
		{
			string value = this.Schema;
			return value;
		}
		public void SetScheme(string value)
		{
			this.Scheme = value;
		}
		public string GetScheme()
		{
			string value = this.Scheme;
			return value;
		}
		public string GetRealm()
		{
			string value = this.Realm;
			return value;
		}
		public void SetRealm(string value)
		{
			this.Realm = value;
		}
		public ElementDictionary GetQueryParams()
		{
			ElementDictionary value = this.QueryParams;
			return value;
		}
		public void SetQueryParams(ElementDictionary value)
		{
			this.QueryParams = value;
		}
		/// <summary>
		/// Adds to whichever dictionary QueryParams holds now, including one the caller passed to
		/// SetQueryParams.
		/// </summary>
		public void AddQueryParam(string name, string value)
		{
			this.QueryParams.Put(name, value);
		}
		public int GetTimeoutSeconds()
		{
			int value = this.TimeoutSeconds;
			return value;
		}
		public void SetTimeoutSeconds(int value)
		{
			this.TimeoutSeconds = value;
		}
		public string GetBodyText()
		{
			string value = this.BodyText;
			return value;
		}
		public string GetLocation()
		{
			string value = this.Location;
			return value;
		}
		public void SetUrl(string value)
		{
			this.SetLocation(value);
		}
		/// <summary>
		/// &amp;&amp; binds tighter than ||, so Location is returned whenever it is non-empty or
		/// there are no form values; in the second case it may be null or "". Otherwise only the
		/// query string is returned, with no base address: Location null with {q:"a"} gives "q=" +
		/// UrlEncode("a").
		/// </summary>
		public string GetUrl()
		{
			string value;
			if ((this.Location != null) && !this.Location.Equals("") || !(this.FormValues.GetCount() > 0))
			{
				value = this.Location;
			}
			else
			{
				value = this.BuildQueryString(this.FormValues);
			}
			return value;
		}
		public void SetLocation(string value)
		{
			if (!MongoHelper.IsNullOrEmpty(value))
			{
				if (value.StartsWith("file://"))
				{
					this.Location = MongoHelper.ReadFileText(StringUtil.Substring(value, "file://".Length));
				}
				else
				{
					this.Location = value;
				}
			}
		}
		public void SetFilePath(string value)
		{
			this.FilePath = value;
		}
		public string GetFilePath()
		{
			string value = this.FilePath;
			return value;
		}
		public bool GetFollowRedirects()
		{
			bool value = this.FollowRedirects;
			return value;
		}
		public void SetFollowRedirects(bool value)
		{
			this.FollowRedirects = value;
		}
		public string GetAuthority()
		{
			string value = this.Authority;
			return value;
		}
		public void SetAuthority(string value)
		{
			this.Authority = value;
		}
	}
}
