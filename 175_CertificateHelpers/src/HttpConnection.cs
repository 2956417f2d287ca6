/*
 * Sends HTTP GET, POST, PUT, PATCH, DELETE and multipart upload requests through a wrapped
 * component, builds the header, form and multipart bodies, and decodes the response into text
 * using the charset from its content type. The constructors configure the component from an
 * attribute bag. When a user and password are given, the component is shared through a static pool
 * keyed by "user:password", guarded by a lock on the pool map and kept alive. A nested forwarder
 * receives the component's events, relays them to an optional listener, records status, cookies
 * and the server certificate on the owning connection, and refreshes the pool entry's last-use
 * time. When a test file attribute is set, a request reads a canned response and validation rules
 * from that file and never contacts a server, and a static counter moves it through the file's
 * blocks from call to call.
 */
#region

using System;
using System.IO;
using System.Text;
using System.Threading;

#endregion

namespace CertificateHelpers
{
	/// <summary>
	/// Instances keep request state between calls. Execute resets only the response text, cookies
	/// and response headers, so form fields, request headers and file parts added before one
	/// request are sent again with the next. The usual order is to construct, set the URL, post
	/// data or fields, call Get, Post or Upload, read the response, and then Close.
	/// </summary>
	internal class HttpConnection
	{
		#region Static Fields

		/// <summary>
		/// Selects which NextData block ExecuteTest uses on its next call. It is static, so every
		/// instance in the process shares it. It returns to 0 through ResetSequence, which
		/// ExecuteTest also calls when it reaches a block with no NextData.
		/// </summary>
		private static int testIteration = 0;
		/// <summary>
		/// Maps "user:password" to a shared component. The constructor, CloseConnectionsWithPrefix
		/// and CloseConnection lock on this map object itself while they read or change it.
		/// </summary>
		private static StringMap<String, PooledConnection> connectionPool = new StringMap<String, PooledConnection>();

		#endregion

		#region Fields

		private string url = null;
		private HttpComponent client = null;
		private ConnectionEventForwarder forwarder = null;
		private IConnectorOperations listener = null;
		/// <summary>
		/// Null for unpooled instances. Otherwise it holds the "user:password" key that
		/// ReleasePooledConnection uses to remove and shut down the shared entry.
		/// </summary>
		private string poolKey = null;
		/// <summary>
		/// The shared pool entry. The forwarder touches it on most events so that
		/// CloseConnectionsWithPrefix does not treat an active connection as expired.
		/// </summary>
		private PooledConnection pooledConnection = null;
		/// <summary>
		/// Encodes post data, multipart headers and the boundary. It also decodes responses when
		/// the response names no charset or decoding with the named one throws.
		/// </summary>
		private string charset = "utf-8";
		/// <summary>
		/// When postDataBytes is null, Execute encodes this text with charset to form the request
		/// body.
		/// </summary>
		private string postData = null;
		private Byte[] postDataBytes = null;
		/// <summary>
		/// Picks the POST body style. "querystring" turns the fields into a GET query,
		/// "multipartformdata" builds a multipart body, and any other value gives a form-urlencoded
		/// body.
		/// </summary>
		private string postEncoding = "URL";
		private string responseText = null;
		private Byte[] responseBytes = null;
		/// <summary>
		/// Holds the file parts added by AddFileField, each already followed by a boundary line.
		/// Upload places them after the form-field parts.
		/// </summary>
		private Byte[] fileData = new Byte[0];
		/// <summary>
		/// Created on first need and then reused by every later multipart body of this instance, so
		/// file parts and the body frame share one boundary.
		/// </summary>
		private string boundary = null;
		private Byte[] boundaryBytes = null;
		private ColumnMap requestHeaders = new ColumnMap();
		private ColumnMap formFields = new ColumnMap();
		/// <summary>
		/// Passed to the component only on GET requests.
		/// </summary>
		private string sessionTag = "";
		/// <summary>
		/// When non-empty, Execute logs every request and response and Close logs release errors
		/// through the store returned for this name.
		/// </summary>
		private string logFile = null;
		/// <summary>
		/// At 1 or more, the logs include the request and response bodies as well as their headers.
		/// </summary>
		private int verbosity = 1;
		private bool hideRequest = false;
		private string connectionId = null;
		/// <summary>
		/// When non-empty, Execute goes to ExecuteTest, which reads this file and sends no network
		/// request.
		/// </summary>
		private string testFile = null;
		private string sslCert = null;
		private bool isPooled = false;
		private string statusDescription = "";
		private string httpVersion = "1.1";
		private int statusCode = 0;
		/// <summary>
		/// Maps a cookie name to one string, or to a MessageList once the same name has been set
		/// more than once during a response.
		/// </summary>
		private ColumnMap cookies = new ColumnMap();
		/// <summary>
		/// Keys are lower-case header names, so GetContentType can look up "content-type" whatever
		/// case the server used.
		/// </summary>
		private ColumnMap responseHeaders = new ColumnMap();
		private Byte[] serverCertificate = null;
		private string certIssuer = "";
		private string certSubject = "";

		#endregion Fields

		#region Constructors

		public HttpConnection() : this(null)
		{
		}

		public HttpConnection(AttributeBag attributes) : this(attributes, null, null)
		{
		}

		/// <summary>
		/// An empty user or a null password gives an unpooled component, configured fully from the
		/// attributes when they are given. With both values present, for example user "a" and
		/// password "b", the key is "a:b". An existing entry under that key is reused, and only
		/// Reconfigure runs. A missing entry gets a new keep-alive component, which is configured
		/// and then stored.
		/// </summary>
		public HttpConnection(AttributeBag attributes, string user, string password)
		{
			forwarder = new ConnectionEventForwarder(this);
			string key = null;
			// An empty password still counts, so user "a" with password "" forms the pool key
			// "a:".
			if (Text2.IsNullOrEmpty(user) == false && password != null)
			{
				key = Text2.Format("{0}:{1}", user, password);
			}
			if (Text2.IsNullOrEmpty(key))
			{
				isPooled = false;
				poolKey = null;
				client = new HttpComponent(forwarder);
				if (attributes != null)
				{
					Configure(attributes);
				}
			}
			else
			{
				isPooled = true;
				poolKey = key;
				StringMap<string, PooledConnection> pool;
				Boolean lockTaken = false;
				try
				{
					// Passing lockTaken by reference lets the finally block release the monitor
					// only if it was really acquired.
					Monitor.Enter(pool = connectionPool, ref lockTaken);
					if (connectionPool.ContainsKey(key))
					{
						pooledConnection = connectionPool.Get(key);
						pooledConnection.Touch();
						client = pooledConnection.connection;
						// Registers this instance's forwarder on the shared component as well, so
						// this instance also receives that component's events.
						client.AddListener(forwarder);
						if (attributes != null)
						{
							// Reconfigure applies only the URL, headers and miscellaneous
							// settings. Authentication, cookies, proxy, firewall, timeout and
							// defaults stay as the instance that created the entry set them.
							Reconfigure(attributes);
						}
					}
					else
					{
						client = new HttpComponent(forwarder);
						client.Config("KeepAlive=True");
						pooledConnection = new PooledConnection(client);
						if (attributes != null)
						{
							Configure(attributes);
						}
						// The entry is stored only after Configure returns. If Configure throws,
						// for instance on a URL without an http or https scheme, nothing is added
						// to the pool.
						connectionPool.Add(key, pooledConnection);
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(pool);
					}
				}
			}
		}

		#endregion Constructors

		#region Public Methods

		/// <summary>
		/// Returns the text Execute stored. In test mode that is the ResponseLines block of the
		/// test file.
		/// </summary>
		public string Get()
		{
			Execute("get");
			string result = ResponseText();
			return result;
		}

		public string Post()
		{
			Execute("post");
			string result = ResponseText();
			return result;
		}

		/// <summary>
		/// Changes only the url field. Execute passes it to the component before sending.
		/// </summary>
		public string PostToUrl(string targetUrl)
		{
			url = targetUrl;
			Execute("post");
			string result = ResponseText();
			return result;
		}

		/// <summary>
		/// Sends a multipart POST made of the form fields followed by every file part added so far.
		/// </summary>
		public string Upload()
		{
			Execute("upload");
			string result = ResponseText();
			return result;
		}

		/// <summary>
		/// Reads the whole file into memory and adds it as a file part. Any failure while opening,
		/// reading or adding the file is reported as one exception with a fixed message. Errors
		/// while closing the reader are ignored.
		/// </summary>
		public void UploadFile(string fieldName, string fileName)
		{
			FileReader reader = null;
			try
			{
				reader = new FileReader(fileName);
				var content = Text2.ReadAllBytes(reader);
				AddFileField(fieldName, fileName, content);
			}
			catch (System.Exception)
			{
				throw new MarketoException("Unable to open the file.");
			}
			finally
			{
				try
				{
					if (reader != null)
					{
						reader.Close();
					}
				}
				catch (System.Exception)
				{
				}
			}
		}

		/// <summary>
		/// Appends one part to fileData as CRLF, the header, the content, CRLF, and then "--" plus
		/// the boundary. Example: with empty fileData, a header of H bytes, content of C bytes and
		/// boundary bytes of length B, fileData ends up 2+H+C+2+B bytes long. Execute's leading
		/// boundary line then frames each part.
		/// </summary>
		public void AddFileField(String fieldName, string fileName, Byte[] content)
		{
			string name = fieldName;
			string header = "Content-Disposition: form-data; name=\"" + name + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n";
			int offset = fileData.Length;
			// The boundary must exist before the trailing boundary bytes are copied in further
			// down.
			if (Text2.IsNullOrEmpty(boundary))
			{
				CreateBoundary();
			}
			var headerBytes = Text2.GetBytes(header, charset);
			// Each Resize copies the old bytes into a larger array. The two new bytes at the old
			// end then receive CR and LF.
			fileData = Resize(fileData, fileData.Length + headerBytes.Length + 2);
			fileData[offset] = 13;
			fileData[offset + 1] = 10;
			CopyInto(headerBytes, fileData, offset + 2);
			Byte[] body = content;
			offset = fileData.Length;
			fileData = Resize(fileData, fileData.Length + body.Length);
			CopyInto(body, fileData, offset);
			offset = fileData.Length;
			fileData = Resize(fileData, fileData.Length + boundaryBytes.Length + 2);
			fileData[offset] = 13;
			fileData[offset + 1] = 10;
			CopyInto(boundaryBytes, fileData, offset + 2);
		}

		/// <summary>
		/// Form fields go into the query string, the urlencoded body or the multipart parts,
		/// depending on postEncoding and the request method.
		/// </summary>
		public void AddFormField(string name, string value)
		{
			formFields.Add(name, value);
		}

		/// <summary>
		/// Request headers are joined into one block and handed to the component when the request
		/// is sent.
		/// </summary>
		public void AddRequestHeader(string name, string value)
		{
			requestHeaders.Add(name, value);
		}

		/// <summary>
		/// For a pooled instance this removes the pool entry and shuts down the shared component,
		/// which affects every instance using the same key. For an unpooled instance the key is
		/// null and nothing happens.
		/// </summary>
		public void ReleaseConnection()
		{
			ReleasePooledConnection();
		}

		/// <summary>
		/// Release errors are only logged, so the component is still disposed. After this the
		/// client field is null, and methods that use it must not be called.
		/// </summary>
		public void Close()
		{
			try
			{
				ReleaseConnection();
			}
			catch (System.Exception ex)
			{
				if (!Text2.IsNullOrEmpty(logFile))
				{
					CertificateStore.Get(logFile).WriteFormat(2, "Dispose Error: {0}", Text2.GetMessage(ex));
				}
			}
			client.Dispose();
			client = null;
		}

		public string ResponseText()
		{
			string result = responseText;
			return result;
		}

		/// <summary>
		/// Returns null when the response had no content-type header or its stored value is not a
		/// string.
		/// </summary>
		public string GetContentType()
		{
			object value = responseHeaders.Get("content-type");
			string result;
			if (value is string)
			{
				result = (String)value;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// True only when the component reports a connected state equal to 1.
		/// </summary>
		public bool IsConnected()
		{
			bool result = client.GetConnectedState() == 1;
			return result;
		}

		public void SetCharset(String value)
		{
			charset = value;
		}

		/// <summary>
		/// Execute sets the component URL again from the url field, so this value also holds for
		/// later requests.
		/// </summary>
		public void SetUrl(String value)
		{
			url = value;
			client.SetUrl(value);
		}

		public void SetPostData(string data)
		{
			postData = data;
			if (Text2.IsNullOrEmpty(data) || data.StartsWith("file://") == false)
			{
				return;
			}
			postData = Text2.ReadFileText(StringHelper.SubstringFrom(data, "file://".Length));
		}

		public void SetListener(IConnectorOperations value)
		{
			listener = value;
		}

		/// <summary>
		/// A non-empty value is sent quoted in the Authorization setting. An empty or null value
		/// clears that setting.
		/// </summary>
		public void SetAuthorization(String value)
		{
			if (!Text2.IsNullOrEmpty(value))
			{
				client.Config("Authorization=\"" + value + "\"");
			}
			else
			{
				client.Config("Authorization=");
			}
		}

		public void SetSessionTag(string value)
		{
			sessionTag = value;
		}

		/// <summary>
		/// Sets the component's content type. A POST with urlencoded encoding keeps a content type
		/// set here instead of using the form default.
		/// </summary>
		public void SetRawHeader(string value)
		{
			client.SetContentType(value);
		}

		/// <summary>
		/// Splits on ";" and returns the value of the first trimmed part whose lower-case form
		/// starts with "charset" and which splits on "=" into exactly two pieces. Example:
		/// "text/html; charset=ISO-8859-1" gives "ISO-8859-1". Returns "" for null, empty or no
		/// match. Quotes around the value are kept, and Execute falls back to its own charset if
		/// decoding with the returned name throws.
		/// </summary>
		public static string ExtractCharset(String contentType)
		{
			string found = "";
			if (contentType != null && contentType != "")
			{
				var parts = StringHelper.Split(contentType, ";");
				for (int i = 0; i < parts.Length; i++)
				{
					var part = parts[i].Trim();
					if (part.ToLower().StartsWith("charset"))
					{
						var pair = StringHelper.Split(part, "=");
						if (pair.Length == 2)
						{
							found = pair[1].Trim();
							break;
						}
					}
				}
			}
			string result = found;
			return result;
		}

		/// <summary>
		/// Matches keys that start with prefix plus ":", so the prefix is the user part of the key.
		/// Example: "alice" matches "alice:pw" but not "alice2:pw". Any expired entry is also
		/// closed, whatever its key. Keys are collected under the lock and closed afterwards, so no
		/// entry is removed from the map while its keys are being enumerated.
		/// </summary>
		public static void CloseConnectionsWithPrefix(String prefix)
		{
			StringMap<String, HttpConnection.PooledConnection> pool;
			var toClose = new RecordCollection<string>();
			Boolean lockTaken = false;
			try
			{
				Monitor.Enter(pool = connectionPool, ref lockTaken);
				var keys = connectionPool.GetKeys();
				var keyPrefix = prefix + ":";
				while (keys.MoveNext())
				{
					var key = (string)keys.GetCurrent();
					var entry = connectionPool.Get(key);
					if (key.StartsWith(keyPrefix) || entry.IsExpired())
					{
						toClose.Add(key);
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(pool);
				}
			}
			foreach (string key in toClose)
			{
				CloseConnection(key);
			}
		}

		public static void ResetSequence()
		{
			testIteration = 0;
		}

		#endregion Public Methods

		#region Private Methods

		private void ApplyUrl(AttributeBag attributes)
		{
			url = attributes.GetAttr("url");
			if (url != null && url.ToLower().StartsWith("http://") == false && url.ToLower().StartsWith("https://") == false)
			{
				throw ErrorFactory.Create("HttpException", "The url must begin with http:// or https://");
			}
		}

		/// <summary>
		/// Maps scheme names, ignoring case, to component scheme codes. Unknown names leave the
		/// component's scheme unchanged. The user and the password are applied only when non-empty.
		/// </summary>
		private void ApplyAuthentication(AttributeBag attributes)
		{
			var user = attributes.GetAttr("user");
			var password = attributes.GetAttr("password");
			var authScheme = attributes.GetAttr("authscheme");
			var kerberosSpn = attributes.GetAttr("kerberosspn");
			var kerberosRealm = attributes.GetAttr("kerberosrealm");
			var kerberosKdc = attributes.GetAttr("kerberoskdc");
			var kerberosToken = attributes.GetAttr("kerberostoken");
			if (Text2.IsNullOrEmpty(authScheme) == false)
			{
				if (StringHelper.EqualsIgnoreCase(authScheme, "basic"))
				{ client.SetAuthScheme(0); }
				else if (StringHelper.EqualsIgnoreCase(authScheme, "digest"))
				{ client.SetAuthScheme(1); }
				else if (StringHelper.EqualsIgnoreCase(authScheme, "none"))
				{ client.SetAuthScheme(3); }
				else if (StringHelper.EqualsIgnoreCase(authScheme, "ntlm"))
				{ client.SetAuthScheme(4); }
				else if (StringHelper.EqualsIgnoreCase(authScheme, "negotiate"))
				{ client.SetAuthScheme(5); }
			}
			if (Text2.IsNullOrEmpty(kerberosSpn) == false)
			{ client.Config("KerberosSPN=\"" + kerberosSpn + "\""); }
			if (Text2.IsNullOrEmpty(kerberosToken) == false)
			{ client.Config("KerberosToken=\"" + kerberosToken + "\""); }
			if (Text2.IsNullOrEmpty(user) == false)
			{ client.SetUser(user); }
			if (Text2.IsNullOrEmpty(password) == false)
			{ client.SetPassword(password); }
		}

		/// <summary>
		/// Each internalconfig value is passed to the component unchanged, in attribute order.
		/// Configure runs this after the defaults, authentication, proxy and firewall, so a raw
		/// setting with the same name is applied after theirs.
		/// </summary>
		private void ApplyInternalConfig(AttributeBag attributes)
		{
			if (attributes.GetAttrCount("internalconfig") > 0)
			{
				var count = attributes.GetAttrCount("internalconfig");
				for (int i = 0; i < count; i++)
				{ client.Config(attributes.GetAttr("internalconfig", i)); }
			}
			var recordFile = attributes.GetAttr("recordtofile");
			if (!Text2.IsNullOrEmpty(recordFile))
			{ client.Config("RecordToFile=\"" + recordFile + "\""); }
			// A missing or unparseable value counts as false.
			if (Text2.ToBool(attributes.GetAttr("UseManagedSecurityAPI"), false))
			{ client.Config("UseManagedSecurityAPI=true"); }
			if (Text2.ToBool(attributes.GetAttr("UsePlatformHTTP"), false))
			{
				client.Config("UsePlatformHTTPClient=true");
				client.Config("KeepAlive=True");
			}
			if (!Text2.IsNullOrEmpty(attributes.GetAttr("SSLEnabledProtocols")))
			{ client.Config("SSLEnabledProtocols=" + attributes.GetAttr("SSLEnabledProtocols")); }
		}

		/// <summary>
		/// Names and values are paired by index. If the counts differ, it throws before any header
		/// is added. Example: two header:name values with one header:value fails.
		/// </summary>
		private void ApplyHeaders(AttributeBag attributes)
		{
			if (attributes.GetAttrCount("header:name") > 0)
			{
				var nameCount = attributes.GetAttrCount("header:name");
				var valueCount = attributes.GetAttrCount("header:value");
				if (nameCount != valueCount)
				{
					throw new MarketoException("Mismatch between header:name and header:value parameters");
				}
				for (int i = 0; i < nameCount; i++)
				{
					var name = attributes.GetAttr("header:name", i);
					var value = attributes.GetAttr("header:value", i);
					requestHeaders.Add(name, value);
				}
			}
		}


		/// <summary>
		/// The proxy is used when proxy_server is non-empty or proxy_auto equals "true" in any
		/// case. A missing or non-numeric port becomes 0. With no proxy_ssltype the SSL mode is
		/// "auto", which is still applied as code 0. Unknown scheme or SSL names leave those
		/// settings unchanged.
		/// </summary>
		private void ApplyProxy(AttributeBag attributes)
		{
			string server = null;
			string auto = "false";
			int port = -1;
			string user = null;
			string password = null;
			string authScheme = null;
			string authToken = null;
			string sslType = "auto";
			server = attributes.GetAttr("proxy_server");
			auto = attributes.GetAttr("proxy_auto");
			string sslValue;
			if (Text2.IsNullOrEmpty(auto))
			{ auto = "false"; }
			else
			{ auto = auto.ToLower(); }
			if (Text2.IsNullOrEmpty(server) == false || auto.Equals("true"))
			{
				port = Text2.ToInt(attributes.GetAttr("proxy_port"), 0);
				user = attributes.GetAttr("proxy_user");
				password = attributes.GetAttr("proxy_password");
				authToken = attributes.GetAttr("proxy_authtoken");
				authScheme = attributes.GetAttr("proxy_authscheme");
				sslValue = attributes.GetAttr("proxy_ssltype");
				if (sslValue != null)
				{ sslType = sslValue; }
			}
			if (Text2.IsNullOrEmpty(server) == false || auto.Equals("true"))
			{
				client.SetProxy(server, port);
				if (Text2.IsNullOrEmpty(authScheme) == false)
				{
					if (StringHelper.EqualsIgnoreCase(authScheme, "basic"))
					{ client.SetProxyAuthScheme(0); }
					else if (StringHelper.EqualsIgnoreCase(authScheme, "digest"))
					{ client.SetProxyAuthScheme(1); }
					else if (StringHelper.EqualsIgnoreCase(authScheme, "proprietary"))
					{ client.SetProxyAuthScheme(2); }
					else if (StringHelper.EqualsIgnoreCase(authScheme, "none"))
					{ client.SetProxyAuthScheme(3); }
					else if (StringHelper.EqualsIgnoreCase(authScheme, "ntlm"))
					{ client.SetProxyAuthScheme(4); }
					else if (StringHelper.EqualsIgnoreCase(authScheme, "negotiate"))
					{ client.SetProxyAuthScheme(5); }
				}
				if (Text2.IsNullOrEmpty(user) == false)
				{ client.SetProxyUser(user); }
				if (Text2.IsNullOrEmpty(password) == false)
				{ client.SetProxyPassword(password); }
				if (Text2.IsNullOrEmpty(authToken) == false)
				{ client.Config("ProxyAuthorization=" + authToken); }
				if (StringHelper.EqualsIgnoreCase(sslType, "auto"))
				{ client.SetProxySSL(0); }
				else if (StringHelper.EqualsIgnoreCase(sslType, "always"))
				{ client.SetProxySSL(1); }
				else if (StringHelper.EqualsIgnoreCase(sslType, "never"))
				{ client.SetProxySSL(2); }
				else if (StringHelper.EqualsIgnoreCase(sslType, "tunnel"))
				{ client.SetProxySSL(3); }
			}
			// Auto-detection is switched on after the explicit proxy settings, with proxy read
			// errors not raised.
			if (auto.Equals("true"))
			{
				client.Config("RaiseProxyReadErrors=false");
				client.SetProxyAutoDetect(true);
			}
		}

		/// <summary>
		/// Does nothing without firewall_server. ResetFirewall runs first so no earlier firewall
		/// values remain. The password is applied only together with a non-empty user. An empty or
		/// unknown type leaves the type as it is after the reset.
		/// </summary>
		private void ApplyFirewall(AttributeBag attributes)
		{
			var server = attributes.GetAttr("firewall_server");
			if (Text2.IsNullOrEmpty(server) == false)
			{
				var port = Text2.ToInt(attributes.GetAttr("firewall_port"), 0);
				var user = attributes.GetAttr("firewall_user");
				var password = attributes.GetAttr("firewall_password");
				var type = Text2.Coalesce(attributes.GetAttr("firewall_type"), "");
				client.ResetFirewall();
				client.SetFirewallHost(server);
				client.SetFirewallPort(port);
				if (Text2.IsNullOrEmpty(user) == false)
				{
					client.SetFirewallUser(user);
					client.SetFirewallPassword(password);
				}
				if (StringHelper.EqualsIgnoreCase(type, "none"))
				{ client.SetFirewallType(0); }
				else if (StringHelper.EqualsIgnoreCase(type, "tunnel"))
				{ client.SetFirewallType(1); }
				else if (StringHelper.EqualsIgnoreCase(type, "socks4"))
				{ client.SetFirewallType(2); }
				else if (StringHelper.EqualsIgnoreCase(type, "socks5"))
				{ client.SetFirewallType(3); }
			}
		}

		/// <summary>
		/// The logging fields are read only when a verbosity attribute is present; otherwise they
		/// keep their current values. On a reused pooled component, each instance therefore gets
		/// its own log settings through Reconfigure. sslcert is passed to the certificate check in
		/// the forwarder.
		/// </summary>
		private void ApplyMiscSettings(AttributeBag attributes)
		{
			var charsetValue = attributes.GetAttr("charset");
			if (!Text2.IsNullOrEmpty(charsetValue))
			{ charset = charsetValue; }
			if (!Text2.IsNullOrEmpty(attributes.GetAttr("verbosity")))
			{
				logFile = attributes.GetAttr("logfile");
				verbosity = Text2.ToInt(attributes.GetAttr("verbosity"), 1);
				hideRequest = Text2.ToBool(attributes.GetAttr("hiderequestfromlogfile"), false);
				connectionId = attributes.GetAttr("connectionid");
			}
			testFile = attributes.GetAttr("__httptestfile");
			sslCert = attributes.GetAttr("sslcert");
			if (!Text2.IsNullOrEmpty(attributes.GetAttr("localhost")))
			{ client.SetLocalHost(attributes.GetAttr("localhost")); }
		}

		/// <summary>
		/// Configure calls this first so attribute-driven settings applied afterwards take
		/// precedence. The 60 timeout is set again by Configure from the timeout attribute.
		/// </summary>
		private void ApplyDefaults()
		{
			client.Config("SynchronizeEvents=false");
			client.Config("OutBufferSize=0x10100");
			client.Config("InBufferSize=0x10100");
			client.Config("SSLIncludeCertChain=True");
			client.Config("UserAgent=EvdeFen Data Provider Engine - www.evdefen.example - Accepts: gzip");
			client.Config("HTTPVersion=" + "1.1");

			client.SetAllowCompression(true);
			client.SetFollowRedirects(1);
			client.SetTimeout(60);
		}

		/// <summary>
		/// The cookie loop takes every attribute named "cookie:*" and removes the 7-character
		/// "cookie:" prefix. Example: attribute "cookie:sid" adds cookie "sid" with that
		/// attribute's value. The timeout attribute defaults to 60 when missing or unparseable.
		/// </summary>
		private void Configure(AttributeBag attributes)
		{
			ApplyDefaults();
			ApplyUrl(attributes);
			ApplyAuthentication(attributes);
			string[] cookieNames = attributes.ListAttrs("cookie:*");
			if (cookieNames != null)
			{
				for (int i = 0; i < cookieNames.Length; i++)
				{
					string name = cookieNames[i];
					client.AddCookie(StringHelper.SubstringFrom(name, 7), attributes.GetAttr(name));
				}
			}
			ApplyHeaders(attributes);
			client.SetTimeout(Text2.ToInt(attributes.GetAttr("timeout"), 60));
			ApplyProxy(attributes);
			ApplyFirewall(attributes);
			ApplyInternalConfig(attributes);
			ApplyMiscSettings(attributes);
		}

		/// <summary>
		/// Runs for pooled components that already exist, so it leaves alone the settings that are
		/// shared through the component.
		/// </summary>
		private void Reconfigure(AttributeBag attributes)
		{
			ApplyUrl(attributes);
			ApplyHeaders(attributes);
			ApplyMiscSettings(attributes);
		}

		/// <summary>
		/// In test mode it hands off to ExecuteTest. Otherwise it clears the response state, sets
		/// the URL, builds headers and the body for the method, and sends the request. It then
		/// parses the headers and decodes the body. Logging runs in the finally block whether or
		/// not the request succeeded. Any send or parse failure is rethrown wrapped, after
		/// responseText has been filled with whatever data arrived.
		/// </summary>
		private void Execute(string method)
		{
			if (Text2.IsNullOrEmpty(testFile) == false)
			{ ExecuteTest(method); }
			else
			{
				responseText = null;
				cookies = new ColumnMap();
				responseHeaders = new ColumnMap();
				client.SetUrl(url);
				if (StringHelper.EqualsIgnoreCase(method, "post"))
				{
					var encoding = postEncoding;
					if (Text2.IsNullOrEmpty(encoding) == false && StringHelper.EqualsIgnoreCase(encoding, "querystring"))
					{
						method = "get";
						client.SetUrl(url + "?" + BuildQueryString(formFields));
					}
				}
				// Each header is written as "Name: value" plus CRLF, and an empty value is sent as
				// two quote characters. The Substring then drops the final CRLF. Example: {A:"1",
				// B:""} gives A: 1, CRLF, then B: followed by the two quotes.
				if (requestHeaders != null && requestHeaders.Count() > 0)
				{
					var headerText = new TextBuilder();
					var keys = requestHeaders.GetKeys();
					while (keys.MoveNext())
					{
						string name = (string)keys.GetCurrent();
						string value = (string)requestHeaders.Get(name);
						headerText.Append(name);
						headerText.Append(": ");
						if (Text2.IsNullOrEmpty(value))
						{ headerText.Append("\"\""); }
						else
						{ headerText.Append(value); }
						headerText.Append("\r\n");
					}
					client.SetOtherHeaders(headerText.ToString().Substring(0, headerText.GetLength() - 2));
				}
				// Raw bytes take precedence. Otherwise postData is encoded with the current
				// charset.
				Byte[] body = postDataBytes;
				if (body == null)
				{ body = Text2.GetBytes(postData, charset); }
				// PATCH and PUT send the body as built above.
				if (StringHelper.EqualsIgnoreCase(method, "patch"))
				{
					client.SetHttpMethod("PATCH");
					client.SetPostDataBytes(body);
				}
				else if (StringHelper.EqualsIgnoreCase(method, "put"))
				{
					client.SetHttpMethod("PUT");
					client.SetPostDataBytes(body);
				}
				else if (StringHelper.EqualsIgnoreCase(method, "post"))
				{
					var encoding = postEncoding;
					if (StringHelper.EqualsIgnoreCase(encoding, "querystring"))
					{
						client.SetUrl(url + "?" + BuildQueryString(formFields));
						client.SetHttpMethod("GET");
					}
					else if (StringHelper.EqualsIgnoreCase(encoding, "multipartformdata"))
					{
						// The multipart body starts with "--" plus the boundary and then takes the
						// field parts, each ending in a boundary line. A final "--" turns the last
						// line into the closing delimiter. postData is not used. Example: one
						// field f=v gives the boundary line, CRLF, the disposition header for f, a
						// blank line, v, CRLF, and the boundary followed by "--".
						if (Text2.IsNullOrEmpty(boundary))
						{ CreateBoundary(); }
						client.SetHttpMethod("POST");
						client.SetContentType("multipart/form-data; boundary=\"" + boundary + "\"");
						body = new Byte[0];
						int offset = boundaryBytes.Length;
						body = Resize(body, offset);
						CopyInto(boundaryBytes, body, 0);
						if (formFields != null && formFields.Count() > 0)
						{
							var fieldBytes = Text2.GetBytes(BuildMultipartFields(formFields), charset);
							offset = body.Length;
							body = Resize(body, body.Length + fieldBytes.Length);
							CopyInto(fieldBytes, body, offset);
						}
						offset = body.Length;
						body = Resize(body, offset + 2);
						Byte[] terminator = new Byte[2];
						terminator[0] = 0x2D;
						terminator[1] = 0x2D;
						CopyInto(terminator, body, offset);
						client.SetPostDataBytes(body);
					}
					else
					{
						client.SetHttpMethod("POST");
						// When there is no post data, the urlencoded form fields become the body.
						// Example: a=1 and b=2 give "a=1&b=2".
						if (body == null || body.Length == 0)
						{
							body = Text2.GetBytes(BuildQueryString(formFields), charset);
						}
						var contentType = client.GetContentType();
						// A content type set earlier, such as through SetRawHeader, is kept. The
						// form type is only a default, and it also replaces the multipart type left
						// by an earlier upload or multipart post.
						if (Text2.IsNullOrEmpty(contentType)
							|| contentType.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService."))
						{
							client.SetContentType("application/x-www-form-urlencoded");
						}
						client.SetPostDataBytes(body);
					}
				}
				else if (StringHelper.EqualsIgnoreCase(method, "get"))
				{
					// The session tag is applied only for GET.
					client.SetSessionTag(sessionTag);
					client.SetHttpMethod("GET");
				}
				else if (StringHelper.EqualsIgnoreCase(method, "delete"))
				{
					client.SetHttpMethod("DELETE");
				}
				else if (StringHelper.EqualsIgnoreCase(method, "upload"))
				{
					// Built like the multipart POST, except that the file parts from AddFileField
					// go after the field parts and before the closing "--".
					if (Text2.IsNullOrEmpty(boundary))
					{ CreateBoundary(); }
					client.SetHttpMethod("POST");
					client.SetContentType("multipart/form-data; boundary=\"" + boundary + "\"");
					Byte[] uploadBody = new Byte[0];
					int offset = boundaryBytes.Length;
					uploadBody = Resize(uploadBody, offset);
					CopyInto(boundaryBytes, uploadBody, 0);
					if (formFields != null && formFields.Count() > 0)
					{
						var fieldBytes = Text2.GetBytes(BuildMultipartFields(formFields), charset);
						offset = uploadBody.Length;
						uploadBody = Resize(uploadBody, uploadBody.Length + fieldBytes.Length);
						CopyInto(fieldBytes, uploadBody, offset);
					}
					if (fileData != null && fileData.Length > 0)
					{
						offset = uploadBody.Length;
						uploadBody = Resize(uploadBody, uploadBody.Length + fileData.Length);
						CopyInto(fileData, uploadBody, offset);
					}
					offset = uploadBody.Length;
					uploadBody = Resize(uploadBody, offset + 2);
					Byte[] terminator = new Byte[2];
					terminator[0] = 0x2D;
					terminator[1] = 0x2D;
					CopyInto(terminator, uploadBody, offset);
					client.SetPostDataBytes(uploadBody);
				}
				try
				{
					// The start byte is reset to 0 before every request.
					client.SetStartByte(0L);
					if (!Text2.IsNullOrEmpty(logFile))
					{
						CertificateStore.Get(logFile).WriteFormat(2, "[Request] {0} {1}", method.ToUpper(), client.GetUrl());
					}
					// Only get, head and put have their own send calls. Post, patch, delete and
					// upload all go through DoPost, using the method name set on the component
					// above.
					if (StringHelper.EqualsIgnoreCase(method, "get"))
					{
						client.DoGet(client.GetUrl());
					}
					else if (StringHelper.EqualsIgnoreCase(method, "head"))
					{
						client.DoHead(client.GetUrl());
					}
					else if (StringHelper.EqualsIgnoreCase(method, "put"))
					{
						client.DoPut(client.GetUrl());
					}
					else
					{
						client.DoPost(client.GetUrl());
					}
					responseBytes = client.GetTransferredData();
					// Lines without ": " are skipped, such as the status line and blank lines.
					// Example: "Content-Type: text/html" is stored as "content-type" with value
					// "text/html". Set-Cookie lines are skipped here because cookies arrive
					// through OnCookieSet.
					var headerLines = Text2.SplitString(client.GetTransferredHeaders(), "\r\n");
					for (int i = 0; i < headerLines.Length; i++)
					{
						string headerName = headerLines[i];
						if (headerName.IndexOf(": ") > -1)
						{
							var headerValue = StringHelper.SubstringFrom(headerName, headerName.IndexOf(": ") + 2);
							headerName = StringHelper.SubstringRange(headerName, 0, headerName.IndexOf(": "));
							if (StringHelper.EqualsIgnoreCase(headerName, "Set-Cookie") == false)
							{
								responseHeaders.Add(headerName.ToLower(), headerValue);
							}
						}
					}
					// The response's own charset is tried first. If it is missing, or decoding
					// with it throws, the configured charset is used.
					var responseCharset = ExtractCharset(GetContentType());
					if (Text2.IsNullOrEmpty(responseCharset) == false)
					{
						try
						{
							responseText = Text2.GetString(responseBytes, responseCharset);
						}
						catch (System.Exception)
						{
							responseText = Text2.GetString(responseBytes, charset);
						}
					}
					else
					{
						responseText = Text2.GetString(responseBytes, charset);
					}
				}
				catch (System.Exception ex)
				{
					// The data received before the failure is kept in responseText, so
					// ResponseText can still read it after the exception.
					responseText = Text2.GetString(client.GetTransferredData(), charset);
					throw new MarketoException(ex);
				}
				finally
				{
					// The status line is logged first. Then come a request entry and a response
					// entry, written at a different level through the same log store.
					if (!Text2.IsNullOrEmpty(logFile))
					{
						CertificateStore.Get(logFile).WriteFormat(2, "[Response] {0}", client.GetStatusLine());
						TextBuilder log = new TextBuilder();
						if (!Text2.IsNullOrEmpty(connectionId))
						{
							log.Append("[Connection: ").Append(connectionId).Append("]\t");
						}
						log.Append("[Request]\r\n[HTTP Headers]\r\n");
						log.Append("HTTP Auth Scheme: ").Append(client.GetAuthScheme());
						log.Append("\r\nUser: ").Append(client.GetUser());
						// Each character of the password is replaced with "*" by the "." pattern.
						log.Append("\r\nPassword: ").Append(Text2.ReplacePattern(client.GetPassword(), ".", "*")).Append("\r\n");
						// Code 4 is the value that ApplyAuthentication sets for "ntlm". statusCode
						// comes from the forwarder's status events.
						if (client.GetAuthScheme() == 4 && Text2.IsNullOrEmpty(client.GetUser()) && Text2.IsNullOrEmpty(client.GetPassword()))
						{
							log.Append("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
							if (statusCode == 401)
							{ log.Append("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n"); }
						}
						log.Append(client.Config("SentHeaders"));
						if (verbosity >= 1)
						{
							var data = client.GetPostData();
							if (data != null)
							{
								if (hideRequest)
								{ log.Append("Request may contain sensitive data and has been redacted."); }
								else
								{ log.Append(Text2.BytesToText(data)); }
							}
						}
						log.Append("\r\n");
						CertificateStore.Get(logFile).Write(3, log.ToString());
						// The builder is emptied and reused for the response entry.
						log.SetLength(0);
						if (!Text2.IsNullOrEmpty(connectionId))
						{
							log.Append("[Connection: " + connectionId + "]\t");
						}
						log.Append("[Response]\r\n[HTTP Headers]\r\n").Append(client.GetStatusLine()).Append("\r\n").Append(client.GetTransferredHeaders());
						if (verbosity >= 1)
						{
							var data = client.GetTransferredData();
							if (data != null)
							{
								log.Append(Text2.BytesToText(data));
							}
						}
						CertificateStore.Get(logFile).Write(3, log.ToString());
					}
				}
			}
		}

		/// <summary>
		/// The tick count makes the boundary differ between instances created at different moments.
		/// boundaryBytes holds "--" plus the boundary, encoded with the charset current at this
		/// call. Changing charset later does not re-encode it.
		/// </summary>
		private void CreateBoundary()
		{
			boundary = "####MelmeTro.IHttpService." + Convert.ToString(DateTime.Now.Ticks) + ".MelmeTro.IHttpService####";
			boundaryBytes = Text2.GetBytes("--" + boundary, charset);
		}

		/// <summary>
		/// Reads a test file of settings lines made of "|"-separated entries, with 1-based
		/// inclusive line ranges for the request, response headers and response body. It validates
		/// the URL, method and post data against them and then sets the response from the file. The
		/// line break is detected as CRLF, then LF. A file with neither skips the settings loop
		/// entirely, so nothing is validated and the response is empty.
		/// </summary>
		private void ExecuteTest(string method)
		{
			var content = Text2.ReadFileText(testFile);
			string lineBreak = "\r\n";
			if (content.IndexOf("\r\n") > -1)
			{
			}
			else if (content.IndexOf("\n") > -1)
			{
				lineBreak = "\n";
			}
			else
			{
				lineBreak = "";
			}
			string validateType = "xml";
			int headerStart = -1;
			int headerEnd = -1;
			int requestStart = -1;
			int requestEnd = -1;
			int responseStart = -1;
			int responseEnd = -1;
			bool caseSensitive = true;
			bool ignoreOrder = false;
			string validateUrl = null;
			string validateMethod = null;
			var lines = Text2.SplitString(content, lineBreak);
			if (lineBreak.Length > 0)
			{
				int lineIndex = 0;
				int iteration = 0;
				int nextData = -1;
				while (true)
				{
					// Reached when the file has no lines, or when a NextData value points past the
					// last line.
					if (lineIndex >= lines.Length) { throw new MarketoException("The working line: " + lineIndex + " is greater than file lines."); }
					string[] settings;
					settings = Text2.SplitString(lines[lineIndex], "|");
					for (int i = 0; i < settings.Length; i++)
					{
						settings[i] = settings[i].Trim();
						if (settings[i].ToLower().StartsWith("requestlines="))
						{
							// Substring removes the 13 characters of "requestlines=". The other
							// branches cut 14, 16, 16, 9, 12 and 19 characters, the lengths of
							// their own keys. A range needs a comma after at least one character,
							// as in "3,5".
							settings[i] = settings[i].Substring(13);
							if (settings[i].IndexOf(",") > 0 && settings[i].IndexOf(",") < settings[i].Length)
							{
								requestStart = Text2.ParseInt(settings[i].Substring(0, settings[i].IndexOf(",")));
								requestEnd = Text2.ParseInt(settings[i].Substring(settings[i].IndexOf(",") + 1));
							}
						}
						else if (settings[i].ToLower().StartsWith("responselines="))
						{
							settings[i] = settings[i].Substring(14);
							if (settings[i].IndexOf(",") > 0 && settings[i].IndexOf(",") < settings[i].Length)
							{
								responseStart = Text2.ParseInt(settings[i].Substring(0, settings[i].IndexOf(",")));
								responseEnd = Text2.ParseInt(settings[i].Substring(settings[i].IndexOf(",") + 1));
							}
						}
						else if (settings[i].ToLower().StartsWith("responseheaders="))
						{
							settings[i] = settings[i].Substring(16);
							if (settings[i].IndexOf(",") > 0 && settings[i].IndexOf(",") < settings[i].Length)
							{
								headerStart = Text2.ParseInt(settings[i].Substring(0, settings[i].IndexOf(",")));
								headerEnd = Text2.ParseInt(settings[i].Substring(settings[i].IndexOf(",") + 1));
							}
						}
						else if (settings[i].ToLower().StartsWith("validaterequest="))
						{
							validateType = settings[i].Substring(16);
						}
						else if (settings[i].ToLower().Equals("caseinsensitive"))
						{
							caseSensitive = false;
						}
						else if (settings[i].ToLower().Equals("ignoreorder"))
						{
							ignoreOrder = true;
						}
						else if (settings[i].ToLower().StartsWith("nextdata="))
						{
							nextData = Text2.ParseInt(settings[i].Substring(9));
						}
						else if (settings[i].ToLower().StartsWith("validateurl="))
						{
							validateUrl = settings[i].Substring(12);
						}
						else if (settings[i].ToLower().StartsWith("validatehttpmethod="))
						{
							validateMethod = settings[i].Substring(19);
						}
					}
					// NextData chains settings blocks. Call k stops at the k-th block. For
					// example, with line 1 "NextData=10", the first call uses line 1 and the
					// second jumps to line 10. Settings from earlier blocks persist unless a later
					// block overrides them; ValidateUrl and ValidateHttpMethod hold only for their own block.
					if (nextData == -1) { break; }
					if (iteration == testIteration)
					{ testIteration++; break; }
					else
					{
						iteration++;
						lineIndex = nextData - 1;
						nextData = -1;
						validateUrl = null;
						validateMethod = null;
					}
				}
				if (nextData == -1)
				{ ResetSequence(); }
			}
			// The URL must match exactly, including case. The method is compared without regard to
			// case.
			if (validateUrl != null && validateUrl.Equals(url) == false)
			{
				throw new MarketoException("The submitted url does not match the expected url.\r\nSubmitted " + url +
					".\r\nExpected " + validateUrl);
			}
			if (validateMethod != null && StringHelper.EqualsIgnoreCase(validateMethod, method) == false)
			{
				throw new MarketoException("The submitted method does not match the expected method. Submitted " +
					method + ". Expected " + validateMethod + ".");
			}
			string expectedRequest = "";
			string responseLines = "";
			Boolean validateRequest = false;
			if (requestEnd > -1 || requestStart > -1)
			{
				validateRequest = true;
				if (requestEnd > requestStart - 1 && requestStart - 1 > -1 && requestEnd <= lines.Length)
				{
					for (int i = requestStart - 1; i < requestEnd; i++)
					{ expectedRequest = expectedRequest + lines[i] + "\r\n"; }
				}
				else
				{
					throw new MarketoException("There is a problem with the test. Please make sure the RequestLines are set properly.");
				}
			}
			// The headers are added to responseHeaders under lower-case names, so GetContentType
			// works in test mode. ExecuteTest does not clear responseHeaders first, so entries
			// from earlier calls on this instance remain.
			if (headerEnd > -1 || headerStart > -1)
			{
				if (headerEnd > headerStart - 1 && headerStart - 1 > -1 && headerEnd <= lines.Length)
				{
					for (int i = headerStart - 1; i < headerEnd; i++)
					{
						string line = lines[i];
						try
						{
							string name = StringHelper.SubstringRange(line, 0, line.IndexOf(": "));
							string value = StringHelper.SubstringFrom(line, line.IndexOf(": ") + 2);
							responseHeaders.Add(name.ToLower(), value);
						}
						catch (System.Exception)
						{
							throw new MarketoException("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
						}
					}
				}
				else
				{
					throw new MarketoException("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
				}
			}
			if (responseEnd > -1 || responseStart > -1)
			{
				if (responseEnd > responseStart - 1 && responseStart - 1 > -1 && responseEnd <= lines.Length)
				{
					for (int i = responseStart - 1; i < responseEnd; i++)
					{ responseLines = responseLines + lines[i] + "\r\n"; }
				}
				else
				{
					throw new MarketoException("There is a problem with the test. Please make sure the ResponseLines are set properly.");
				}
			}
			// Only postData is validated. A missing or empty postData fails when request lines are
			// expected.
			if (validateRequest)
			{
				if (Text2.IsNullOrEmpty(postData))
				{
					throw new MarketoException("Component failed to submit postdata when postdata was expected.");
				}
				if (validateType.ToLower().Equals("xml"))
				{
					var actualXml = new XmlNodeReader();
					var expectedXml = new XmlNodeReader();
					actualXml.Config("ResolveXPathOnSet=false");
					expectedXml.Config("ResolveXPathOnSet=false");
					actualXml.SetInput(postData);
					expectedXml.SetInput(expectedRequest);
					actualXml.SetXPath("/[1]");
					expectedXml.SetXPath("/[1]");
					CompareXml(actualXml, expectedXml, caseSensitive, ignoreOrder);
				}
				else if (validateType.ToLower().Equals("json"))
				{
					var actualJson = new JsonNodeReader();
					var expectedJson = new JsonNodeReader();
					actualJson.SetInput(postData);
					expectedJson.SetInput(expectedRequest);
					actualJson.SetXPath("/");
					expectedJson.SetXPath("/");
					CompareJson(actualJson, expectedJson, caseSensitive, ignoreOrder);
				}
				else if (validateType.ToLower().Equals("text"))
				{
					// Text comparison trims both sides and is case-sensitive, whatever the
					// CaseInsensitive setting.
					if (expectedRequest.Trim().Equals(postData.Trim()) == false)
					{
						throw new MarketoException("The submitted request text does not match the expected request text.");
					}
				}
				else
				{
					throw new MarketoException("Unable to validate a request of type " + validateType + ". Only XML, JSON, and TEXT are currently supported.");
				}
			}
			// The response is the ResponseLines text with each line ending in CRLF, or empty when
			// no range was given.
			responseText = responseLines;
			responseBytes = Text2.ToBytes(responseLines);
			if (listener != null)
			{
				int start = 0;
				for (int i = 0; i < responseBytes.Length;)
				{
					start = i;
					// Steps through the response in blocks of up to 1024 bytes. Example: 2500
					// bytes give blocks of 1024, 1024 and 452. The first and third arguments to
					// the listener are fixed at 1 and 10.
					i += i + 1024 < responseBytes.Length ? 1024 : responseBytes.Length - i;
					var block = new Byte[i - start];
					for (int j = 0; j < block.Length; j++)
					{ block[j] = responseBytes[start + j]; }
					listener.OnDataBlock(1, i - start, 10, block);
				}
			}
		}

		/// <summary>
		/// Compares the two current nodes, then recurses into their children, and throws on the
		/// first difference. Names and prefixes follow caseSensitive. Child and attribute counts
		/// must be equal. Attributes are compared by index, with values always case-sensitive. An
		/// expected element text of "*" accepts any actual text.
		/// </summary>
		private void CompareXml(XmlNodeReader actual, XmlNodeReader expected, bool caseSensitive, bool ignoreOrder)
		{
			if ((caseSensitive == false && expected.GetElementName().ToLower().Equals(actual.GetElementName().ToLower()) == false) ||
							(caseSensitive == true && expected.GetElementName().Equals(actual.GetElementName()) == false))
			{
				throw new MarketoException("Element names do not match. Expected " + expected.GetElementName() + " but found " + actual.GetElementName());
			}
			if ((caseSensitive == false && expected.GetPrefix().ToLower().Equals(actual.GetPrefix().ToLower()) == false) ||
				(caseSensitive == true && expected.GetPrefix().Equals(actual.GetPrefix()) == false))
			{
				throw new MarketoException("Prefixes do not match. For element " + expected.GetElementName() + " expected prefix " +
						expected.GetPrefix() + " but found " + actual.GetPrefix());
			}
			if (expected.GetChildCount() != actual.GetChildCount())
			{
				throw new MarketoException("Children count does not match for element " + expected.GetElementName() + ".");
			}
			if (expected.GetAttributeCount() != actual.GetAttributeCount())
			{
				throw new MarketoException("Attribute count does not match for element " + expected.GetElementName() + ".");
			}
			for (int i = 0; i < expected.GetAttributeCount(); i++)
			{
				if ((caseSensitive == true && expected.GetAttributeName(i).Equals(actual.GetAttributeName(i)) == false) ||
					(caseSensitive == false && expected.GetAttributeName(i).ToLower().Equals(actual.GetAttributeName(i).ToLower()) == false))
				{
					throw new MarketoException("Attributes do not match for element " + expected.GetElementName() + ". Expected " +
							"attribute named " + expected.GetAttributeName(i) + " but instead found " +
							actual.GetAttributeName(i) + ".");
				}
				if ((caseSensitive == true && expected.GetAttributePrefix(i).Equals(actual.GetAttributePrefix(i)) == false) ||
					(caseSensitive == false && expected.GetAttributePrefix(i).ToLower().Equals(actual.GetAttributePrefix(i).ToLower()) == false))
				{
					throw new MarketoException("Attribute prefixes do not match for element " + expected.GetElementName() +
							" attribute " + expected.GetAttributeName(i) + ". Expected prefix " + expected.GetAttributePrefix(i) +
							" but instead found " + actual.GetAttributePrefix(i) + ".");
				}
				if (expected.GetAttributeValue(i).Equals(actual.GetAttributeValue(i)) == false)
				{
					throw new MarketoException("Attribute values do not match for element " + expected.GetElementName() +
							" attribute " + expected.GetAttributeName(i) + ". Expected value " + expected.GetAttributeValue(i) +
							" but instead found " + actual.GetAttributeValue(i) + ".");
				}
			}
			if (expected.GetElementText() != "*" && expected.GetElementText().Equals(actual.GetElementText()) == false)
			{
				throw new MarketoException("Element values do not match. Expected element " + expected.GetElementName() + " to have value " +
						expected.GetElementText() + ", but instead found " + actual.GetElementText() + ".");
			}
			// Both paths are saved before moving to the i-th child. With ignoreOrder, when names
			// differ, the actual parent's children are searched for the first one whose name
			// matches. If none matches, actual is left at the parent path and the recursion
			// compares the parent against the expected child. With several children of the same
			// name, the search always picks the first of them.
			for (int i = 0; i < expected.GetChildCount(); i++)
			{
				string path = expected.GetXPath();
				string actualPath = actual.GetXPath();
				expected.SetXPath(path + "/[" + (i + 1) + "]");
				actual.SetXPath(actualPath + "/[" + (i + 1) + "]");
				if (ignoreOrder && OutputWriter.NamesMatch(actual.GetElementName(), expected.GetElementName()) == false)
				{
					actual.SetXPath(actualPath);
					for (int j = 0; j < actual.GetChildCount(); j++)
					{
						actual.SetXPath(actualPath + "/[" + (j + 1) + "]");
						if (OutputWriter.NamesMatch(actual.GetElementName(), expected.GetElementName()))
						{ break; }
						else
						{ actual.SetXPath(actualPath); }
					}
				}
				CompareXml(actual, expected, caseSensitive, ignoreOrder);
				// Restoring both paths lets the next iteration build its child path from the
				// parent again.
				expected.SetXPath(path);
				actual.SetXPath(actualPath);
			}
		}

		/// <summary>
		/// Works like CompareXml without prefix or attribute checks. The element text has no "*"
		/// wildcard and is always compared case-sensitively.
		/// </summary>
		private void CompareJson(JsonNodeReader actual, JsonNodeReader expected, bool caseSensitive, bool ignoreOrder)
		{
			if ((caseSensitive == false && expected.GetElementName().ToLower().Equals(actual.GetElementName().ToLower()) == false) ||
				(caseSensitive == true && expected.GetElementName().Equals(actual.GetElementName()) == false))
			{
				throw new MarketoException("Element names do not match. Expected " + expected.GetElementName() + " but found " + actual.GetElementName());
			}
			if (expected.GetChildCount() != actual.GetChildCount())
			{
				throw new MarketoException("Children count does not match for element " + expected.GetElementName() + ".");
			}
			if (expected.GetElementText().Equals(actual.GetElementText()) == false)
			{
				throw new MarketoException("Element values do not match. Expected element " + expected.GetElementName() + " to have value " +
						expected.GetElementText() + ", but instead found " + actual.GetElementText() + ".");
			}
			for (int i = 0; i < expected.GetChildCount(); i++)
			{
				string path = expected.GetXPath();
				string actualPath = actual.GetXPath();
				expected.SetXPath(path + "/[" + (i + 1) + "]");
				actual.SetXPath(actualPath + "/[" + (i + 1) + "]");
				if (ignoreOrder && OutputWriter.NamesMatch(actual.GetElementName(), expected.GetElementName()) == false)
				{
					actual.SetXPath(actualPath);
					for (int j = 0; j < actual.GetChildCount(); j++)
					{
						actual.SetXPath(actualPath + "/[" + (j + 1) + "]");
						if (OutputWriter.NamesMatch(actual.GetElementName(), expected.GetElementName()))
						{ break; }
						else
						{ actual.SetXPath(actualPath); }
					}
				}
				CompareJson(actual, expected, caseSensitive, ignoreOrder);
				expected.SetXPath(path);
				actual.SetXPath(actualPath);
			}
		}

		/// <summary>
		/// Each field becomes CRLF, its disposition header, a blank line, the urlencoded value,
		/// CRLF, and the boundary line decoded from boundaryBytes. Values are urlencoded here too.
		/// The callers in Execute create the boundary before calling this.
		/// </summary>
		private string BuildMultipartFields(ColumnMap fields)
		{
			var text = new TextBuilder();
			KeyEnumerator keys = fields.GetKeys();
			while (keys.MoveNext())
			{
				string name = (string)keys.GetCurrent();
				string header = "Content-Disposition: form-data; name=\"" + name + "\"\r\n\r\n";
				if (Text2.IsNullOrEmpty(boundary))
				{
					CreateBoundary();
				}
				text.Append("\r\n");
				text.Append(header);
				text.Append(Text2.UrlEncode((string)fields.Get(name)));
				text.Append("\r\n");
				text.Append(Text2.GetString(boundaryBytes, charset));
			}
			var result = text.ToString();
			return result;
		}

		/// <summary>
		/// A null or absent key does nothing. The entry is read and removed under the pool lock,
		/// and its component is shut down outside the lock with any shutdown error ignored.
		/// </summary>
		private static void CloseConnection(string key)
		{
			PooledConnection entry;
			if (key != null && connectionPool.ContainsKey(key))
			{
				entry = null;
				Boolean lockTaken = false;
				StringMap<String, HttpConnection.PooledConnection> pool;
				try
				{
					Monitor.Enter(pool = connectionPool, ref lockTaken);
					entry = connectionPool.Get(key);
					connectionPool.Remove(key);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(pool);
					}
				}
				if (entry != null && entry.connection != null)
				{
					try
					{
						entry.connection.Shutdown(false);
					}
					catch (System.Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Clearing the key makes a second call pass null to CloseConnection, so it does nothing.
		/// The forwarder also calls this when the component reports that it closed.
		/// </summary>
		private void ReleasePooledConnection()
		{
			CloseConnection(poolKey);
			poolKey = null;
			isPooled = false;
			pooledConnection = null;
		}

		/// <summary>
		/// Adds "&amp;" before every pair except the first, checking whether the builder is still
		/// empty. Example: {a:"1", b:"2"} gives "a=1&amp;b=2", and an empty map gives "". Names are
		/// not encoded, only values.
		/// </summary>
		private static string BuildQueryString(ColumnMap fields)
		{
			var text = new TextBuilder();
			KeyEnumerator keys = fields.GetKeys();
			while (keys.MoveNext())
			{
				string name = (string)keys.GetCurrent();
				if (text.GetLength() > 0)
				{
					text.Append("&");
				}
				text.Append(name);
				text.Append("=");
				text.Append(Text2.UrlEncode((string)fields.Get(name)));
			}
			var result = text.ToString();
			return result;
		}

		/// <summary>
		/// Copies the smaller of the two lengths, and any new bytes stay zero. Example: resizing 3
		/// bytes to 5 copies bytes 0 to 2 and leaves bytes 3 and 4 at zero.
		/// </summary>
		private static Byte[] Resize(Byte[] source, int length)
		{
			var resized = new Byte[length];
			int count = length < source.Length ? length : source.Length;
			for (int i = 0; i < count; i++)
			{
				resized[i] = source[i];
			}
			Byte[] result = resized;
			return result;
		}

		/// <summary>
		/// Copies at most target.Length minus offset bytes, so anything beyond the target's end is
		/// dropped. Callers resize the target first so the whole source fits.
		/// </summary>
		private static void CopyInto(Byte[] source, Byte[] target, int offset)
		{
			int count = target.Length - offset;
			count = count < source.Length ? count : source.Length;
			for (int i = 0; i < count; i++)
			{
				target[offset + i] = source[i];
			}
		}

		#endregion Private Methods

		#region Nested Types

		/// <summary>
		/// Handles the component's events for one owner. Each handler first passes the event to the
		/// owner's listener, when one is set, then updates the owner's state and touches the pool
		/// entry. OnClosed releases the pool entry instead of touching it.
		/// </summary>
		internal sealed class ConnectionEventForwarder : IConnectorOperations
		{
			private HttpConnection owner;
			public ConnectionEventForwarder(HttpConnection connection)
			{
				owner = connection;
			}

			public void OnStatusChanged(int code, string description)
			{
				if (owner.listener != null)
				{
					owner.listener.OnStatusChanged(code, description);
				}
				owner.statusCode = code;
				owner.statusDescription = description;
				TouchPool();
			}

			public void OnHeaderNotified(string name, int code, string value)
			{
				if (owner.listener != null)
				{
					owner.listener.OnHeaderNotified(name, code, value);
				}
				TouchPool();
			}

			/// <summary>
			/// Removes the owner's pool entry and shuts down the shared component, which other
			/// instances using the same key also lose.
			/// </summary>
			public void OnClosed(int code, string description)
			{
				if (owner.listener != null)
				{
					owner.listener.OnClosed(code, description);
				}
				owner.ReleasePooledConnection();
			}

			public void OnProgress(int value)
			{
				if (owner.listener != null)
				{
					owner.listener.OnProgress(value);
				}
				TouchPool();
			}

			/// <summary>
			/// The owner's status fields change only when Text2.IsQuiet returns false.
			/// </summary>
			public void OnErrorReceived(int code, string description)
			{
				if (owner.listener != null)
				{
					owner.listener.OnErrorReceived(code, description);
				}
				if (Text2.IsQuiet() == false)
				{
					owner.statusCode = code;
					owner.statusDescription = description;
				}
				TouchPool();
			}

			public void OnMessageReceived(string name, string value)
			{
				if (owner.listener != null)
				{
					owner.listener.OnMessageReceived(name, value);
				}
				TouchPool();
			}

			/// <summary>
			/// After the listener has run, a connected owner forces result[0] to true and clears
			/// the headers and cookies collected so far.
			/// </summary>
			public void OnAuthChallenge(string value, Boolean[] result)
			{
				if (owner.listener != null)
				{
					owner.listener.OnAuthChallenge(value, result);
				}
				if (owner.IsConnected() == true)
				{
					result[0] = true;
					owner.responseHeaders.Clear();
					owner.cookies.Clear();
				}
				TouchPool();
			}

			/// <summary>
			/// Builds the value with its optional attributes in a fixed order. Example: value "a",
			/// path "/", secure gives "a; path=/; secure". A second cookie with the same name turns
			/// the stored string into a MessageList holding both.
			/// </summary>
			public void OnCookieSet(string name, string value, string expires, string domain, string path, Boolean secure)
			{
				if (owner.listener != null)
				{
					owner.listener.OnCookieSet(name, value, expires, domain, path, secure);
				}
				string cookie = value;
				if (!Text2.IsNullOrEmpty(expires))
				{
					cookie = cookie + "; expires=" + expires;
				}
				if (!Text2.IsNullOrEmpty(domain))
				{
					cookie = cookie + "; domain=" + domain;
				}
				if (!Text2.IsNullOrEmpty(path))
				{
					cookie = cookie + "; path=" + path;
				}
				if (secure)
				{
					cookie = cookie + "; secure";
				}
				if (owner.cookies.ContainsKey(name))
				{
					if (owner.cookies.Get(name) is MessageList)
					{
						((MessageList)owner.cookies.Get(name)).Add((object)cookie);
					}
					else
					{
						MessageList values = new MessageList();
						values.Add((object)((string)owner.cookies.Get(name)));
						values.Add((object)cookie);
						owner.cookies.Remove(name);
						owner.cookies.Add(name, values);
					}
				}
				else
				{
					owner.cookies.Add(name, cookie);
				}
				TouchPool();
			}

			public void OnVersionChanged(string version, int code, string description)
			{
				if (owner.listener != null)
				{
					owner.listener.OnVersionChanged(version, code, description);
				}
				owner.httpVersion = version;
				owner.statusCode = code;
				owner.statusDescription = description;
				TouchPool();
			}

			public void OnPhaseChanged(int phase)
			{
				if (owner.listener != null)
				{
					owner.listener.OnPhaseChanged(phase);
				}
				TouchPool();
			}

			public void OnDataBlock(int direction, long bytesTransferred, int percentDone, byte[] text)
			{
				if (owner.listener != null)
				{
					owner.listener.OnDataBlock(direction, bytesTransferred, percentDone, text);
				}
				TouchPool();
			}

			public void OnTextReceived(string text)
			{
				if (owner.listener != null)
				{
					owner.listener.OnTextReceived(text);
				}
				TouchPool();
			}

			/// <summary>
			/// accept[0] is replaced by the validator's result, which is given sslCert, logFile,
			/// the certificate bytes and the earlier accept value. If the validator throws, the
			/// result is false. The listener then sees this result and may change it. The
			/// certificate and its names are stored on the owner.
			/// </summary>
			public void OnFileReceived(byte[] certEncoded, string subject, string issuer, string status, Boolean[] accept)
			{
				try
				{
					accept[0] = CertificateValidator.IsCertificateTrusted(owner.sslCert, owner.logFile, certEncoded, accept[0]);
				}
				catch (System.Exception)
				{
					accept[0] = false;
				}
				if (owner.listener != null)
				{
					owner.listener.OnFileReceived(certEncoded, subject, issuer, status, accept);
				}
				owner.serverCertificate = certEncoded;
				owner.certIssuer = issuer;
				owner.certSubject = subject;
				TouchPool();
			}

			/// <summary>
			/// Does nothing for unpooled owners.
			/// </summary>
			private void TouchPool()
			{
				if (owner.pooledConnection != null)
				{
					owner.pooledConnection.Touch();
				}
			}
		}

		/// <summary>
		/// A pooled component with its last-use time. Touch sets that time to now, and IsExpired
		/// compares the idle time against expiryMinutes.
		/// </summary>
		internal sealed class PooledConnection
		{
			private DateTime lastUsed;
			public HttpComponent connection;

			public PooledConnection(HttpComponent component)
			{
				connection = component;
				Touch();
			}

			/// <summary>
			/// Expired only when idle strictly longer than expiryMinutes. Example: 20.5 idle
			/// minutes is expired, and exactly 20 is not. The local clock is used for both
			/// readings.
			/// </summary>
			public Boolean IsExpired()
			{
				TimeSpan idle = DateTime.Now - lastUsed;
				bool result;
				if (idle.TotalMinutes > expiryMinutes)
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}

			public void Touch()
			{
				lastUsed = DateTime.Now;
			}
			/// <summary>
			/// Fixed at 20 and compared with the idle span's TotalMinutes.
			/// </summary>
			private long expiryMinutes = 20;
		}

		#endregion Nested Types
	}
}
