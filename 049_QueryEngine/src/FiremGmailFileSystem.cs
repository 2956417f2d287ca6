using System;
using System.Collections.Generic;

namespace QueryEngine
{
	/// <summary>
	/// Acts both as the string store handed to callers and as the event handler of its own
	/// DriverClient, so client errors, warnings and info messages arrive in the On* methods below
	/// and are logged under "AUTH".
	/// </summary>
	internal class StorageConnection : IStringStore, IConnectionHandler
	{
		protected internal DriverClient Client;

		protected internal AdapterOptions Config;

		/// <summary>
		/// Static, so every connection in the process shares it, Google ones included. Entries are
		/// keyed by the location's source string and hold the last snapshot read or written, which
		/// lets Lookup skip the network.
		/// </summary>
		private static SynchronizedTable<string, ContentSnapshot> contentCache = new SynchronizedTable<string, ContentSnapshot>();

		private readonly StorageLocation location;

		private ILogSink logger;

		private string logFile;

		/// <summary>
		/// Read by ConfigureAuthentication during Initialize, so changing it affects only
		/// connections that have not yet initialized.
		/// </summary>
		protected internal static bool UseEc2Role = false;

		/// <summary>
		/// Set only after Initialize returns. If Initialize throws, the flag stays false and the
		/// next Lookup or Store runs Initialize again.
		/// </summary>
		protected internal bool IsInitialized = false;

		protected internal StorageConnection(AdapterOptions options, string source, string[] prefixes)
		{
			Config = options;
			// Parse returns null when no prefix of the given list occurs in the source.
			location = StorageLocation.Parse(source, prefixes);
		}

		/// <summary>
		/// Each option is applied only when present and non-empty. The logger is fetched first so
		/// that a failing port or timeout parse can be logged and skipped instead of aborting
		/// setup. Authentication is configured after all firewall, proxy and timeout settings and
		/// before the region.
		/// </summary>
		private void Initialize()
		{
			logger = Config.HQ();
			// The client receives this connection as its handler, which is what routes its
			// callbacks to the On* methods of this class.
			this.Client = new DriverClient((IConnectionHandler)this);
			this.Client.g(location.ObjectPath);
			this.Client.J(true);
			string firewallServer = Config.Hb("FirewallServer");
			if (firewallServer != null && firewallServer.Length > 0)
			{
				this.Client.R(firewallServer);
			}

			string firewallType = Config.Hb("FirewallType");
			// "NONE" is treated the same as an unset value.
			if (firewallType != null && firewallType.Length > 0 && !firewallType.Equals("NONE"))
			{
				this.Client.B(firewallType);
			}

			string firewallUser = Config.Hb("FirewallUser");
			if (firewallUser != null && firewallUser.Length > 0)
			{
				this.Client.k(firewallUser);
			}

			string firewallPassword = Config.Hb("FirewallPassword");
			if (firewallPassword != null && firewallPassword.Length > 0)
			{
				this.Client.u(firewallPassword);
			}

			string firewallPort = Config.Hb("FirewallPort");
			if (firewallPort != null && firewallPort.Length > 0)
			{
				try
				{
					this.Client.E(StringUtil.Qj(firewallPort, 0));
				}
				catch (SinkException ex)
				{
					if (logger != null)
					{
						logger.LogError(0, "AUTH", ex);
					}
				}
			}

			string proxyAutoDetect = Config.Hb("ProxyAutoDetect");
			if (proxyAutoDetect != null && proxyAutoDetect.Length > 0)
			{
				try
				{
					this.Client.Y(StringUtil.QX(proxyAutoDetect, false));
				}
				catch (SinkException ex)
				{
					if (logger != null)
					{
						logger.LogError(0, "AUTH", ex);
					}
				}
			}

			string proxyAuthScheme = Config.Hb("ProxyAuthScheme");
			if (proxyAuthScheme != null && proxyAuthScheme.Length > 0)
			{
				this.Client.W(proxyAuthScheme);
			}

			string proxySslType = Config.Hb("ProxySSLType");
			if (proxySslType != null && proxySslType.Length > 0)
			{
				// "AUTO" is passed on as "AUTOMATIC"; any other value is passed through unchanged.
				if (proxySslType.Equals("AUTO"))
				{
					this.Client.Ig("AUTOMATIC");
				}
				else
				{
					this.Client.Ig(proxySslType);
				}
			}

			string proxyServer = Config.Hb("ProxyServer");
			if (proxyServer != null && proxyServer.Length > 0)
			{
				this.Client.L(proxyServer);
			}

			string proxyUser = Config.Hb("ProxyUser");
			if (proxyUser != null && proxyUser.Length > 0)
			{
				this.Client.IO(proxyUser);
			}

			string proxyPassword = Config.Hb("ProxyPassword");
			if (proxyPassword != null && proxyPassword.Length > 0)
			{
				this.Client.t(proxyPassword);
			}

			string proxyPort = Config.Hb("ProxyPort");
			if (proxyPort != null && proxyPort.Length > 0)
			{
				try
				{
					this.Client.C(StringUtil.Qj(proxyPort, 0));
				}
				catch (SinkException ex)
				{
					if (logger != null)
					{
						logger.LogError(0, "AUTH", ex);
					}
				}
			}

			string timeout = Config.Hb("Timeout");
			if (timeout != null && timeout.Length > 0)
			{
				try
				{
					// The configured value is multiplied by 1000, so "30" becomes 30000.
					this.Client.IE(StringUtil.Qj(timeout, 0) * 1000);
				}
				catch (SinkException ex)
				{
					if (logger != null)
					{
						logger.LogError(0, "AUTH", ex);
					}
				}
			}

			logFile = Config.Hb("Logfile");
			// Virtual, so GoogleStorageConnection replaces only this step while keeping the rest
			// of the setup.
			ConfigureAuthentication();
			string region = Config.Hb("AWSRegion");
			// When AWSRegion is empty, the value returned by the client's B() is passed back to
			// IB.
			if (region == null || region.Length == 0)
			{
				region = this.Client.B();
			}

			this.Client.IB(region);
		}

		protected internal virtual void ConfigureAuthentication()
		{
			this.Client.Iu("AMAZON_S3");
			if (UseEc2Role)
			{
				this.Client.Ik("UseEC2RoleCreds=true");
				this.Client.Ik("UseFirewallForEC2CredsRetrieval=true");
			}
			else
			{
				this.Client.Ik("UseEC2RoleCreds=true");
			}
		}

		public bool Contains(string key)
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// GetSource and GetOAuthPath both ignore their argument, so every key on one connection
		/// maps to the same cache entry and the same remote path. A cached snapshot with content is
		/// returned without touching or initializing the client. An empty or missing entry falls
		/// through to a remote read.
		/// </summary>
		public string Lookup(string key)
		{
			string source = location.GetSource(key);
			ContentSnapshot snapshot = contentCache.GetItem(source);
			if (snapshot != null && snapshot.HasContent())
			{
				string cached = snapshot.Content;
				return cached;
			}

			if (!IsInitialized)
			{
				Initialize();
				IsInitialized = true;
			}

			try
			{
				this.Client.IJ(location.GetOAuthPath(key));
				snapshot = ContentSnapshot.FromBytes(this.Client.i());
			}
			catch (ConnectionRefusedException ex)
			{
				// Only error code 600 is tolerated, and it becomes an empty snapshot. Any other
				// code propagates to the caller.
				if (ex.W() != 600)
				{
					throw;
				}

				snapshot = ContentSnapshot.Empty;
			}
			finally
			{
				// The finally block also runs when the exception is rethrown; in that case the
				// value taken from the cache lookup is stored back.
				contentCache.Swap(source, snapshot);
			}

			// Empty carries "", so a missing object yields an empty string rather than null.
			string content = snapshot.Content;
			return content;
		}

		/// <summary>
		/// The cached snapshot defaults to Empty when the source has no entry, which has no
		/// content. The first Store for a source in a process therefore always counts as changed.
		/// </summary>
		private bool HasChanged(SynchronizedTable<string, ContentSnapshot> cache, string key, ContentSnapshot content, ContentSnapshot remote)
		{
			ContentSnapshot cached = ContentSnapshot.Empty;
			if (cache.ContainsKey(key))
			{
				cached = cache.GetItem(key);
			}

			bool changed = false;
			// No upload is needed only when the remote copy has content, its MD5 matches the
			// cached one and the new content equals it.
			if (!remote.HasContent())
			{
				changed = true;
			}
			else if (!cached.HasContent() || !remote.Md5Hash.Equals(cached.Md5Hash) || !remote.Content.Equals(content.Content))
			{
				changed = true;
			}

			if (!changed)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Store reads the remote copy before deciding to write, so an identical value is not
		/// uploaded again. Afterwards the cache holds either the uploaded content or the remote
		/// copy, and a following Lookup is answered from it.
		/// </summary>
		public void Store(string key, string value)
		{
			if (!IsInitialized)
			{
				Initialize();
				IsInitialized = true;
			}

			string source = location.GetSource(key);
			string path = location.GetOAuthPath(key);
			ContentSnapshot remote = null;
			try
			{
				this.Client.IJ(path);
				remote = ContentSnapshot.FromBytes(this.Client.i());
			}
			catch (ConnectionRefusedException ex)
			{
				if (ex.W() != 600)
				{
					throw;
				}

				remote = ContentSnapshot.Empty;
			}

			ContentSnapshot content = ContentSnapshot.FromBytes(StringUtil.mn(value, "utf-8"));
			// Example: remote "abc", cached "abc" with the same hash, and new value "abc" gives no
			// upload, and the remote snapshot is cached. A new value "abd" differs from the remote
			// content, so it is uploaded and cached.
			if (HasChanged(contentCache, source, content, remote))
			{
				this.Client.h(StringUtil.mn(value, "utf-8"));
				this.Client.Ih(path);
				contentCache.Swap(source, content);
			}
			else
			{
				contentCache.Swap(source, remote);
			}
		}

		public void StoreInt(string key, int value)
		{
		}

		public void Remove(string key)
		{
		}

		/// <summary>
		/// True only when the source starts with a known prefix and has more text after it.
		/// </summary>
		public static bool IsCloudUri(string source)
		{
			bool result = StorageLocation.IsAmazonUri(source) || StorageLocation.IsGoogleUri(source);
			return result;
		}

		public void OnAuthenticate(string first, string second, string third, string fourth)
		{
		}

		public void OnClose(int code)
		{
		}

		/// <summary>
		/// The code is ignored. Errors are logged at level 0, while warnings and info messages use
		/// level 5.
		/// </summary>
		public void OnError(int code, string message)
		{
			if (logger != null)
			{
				logger.LogText(0, "AUTH", message);
			}
		}

		public void OnRows(int first, int second, bool[] flags)
		{
		}

		public void OnStatement(string first, string second)
		{
		}

		public void OnWarning(int code, string message, string detail)
		{
			if (logger != null)
			{
				logger.LogText(5, "AUTH", message);
			}
		}

		public void OnPing(string first, string second)
		{
		}

		public void OnTableDefined(string first, string second, string third, long size, string fourth, string fifth, string sixth, string seventh, string eighth, bool firstFlag, bool secondFlag)
		{
		}

		public void OnColumnDefined(int index, string first, string second, long size, string third, string fourth, string fifth)
		{
		}

		public void OnSchema(string first, string second)
		{
		}

		public void OnRange(int index, long start, long end, int count)
		{
		}

		/// <summary>
		/// Passes the first accept flag and the logFile read during Initialize to the certificate
		/// logger, using "*" for the host argument.
		/// </summary>
		public void SaveFile(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			SslCertificateChecker.LogValidation(logFile, "*", certificate, accept[0]);
		}

		public void OnInfo(string message)
		{
			if (logger != null)
			{
				logger.LogText(5, "AUTH", message);
			}
		}

		public void OnReset(int code)
		{
		}

		public void OnBlob(int index, long offset, int length, byte[] data)
		{
		}

		public static IStringStore CreateConnection(AdapterOptions options, string source)
		{
			IStringStore connection;
			if (StorageLocation.IsGoogleUri(source))
			{
				connection = new GoogleStorageConnection(options, source);
			}
			else
			{
				connection = new StorageConnection(options, source, StorageLocation.AmazonPrefixes);
			}

			return connection;
		}

		/// <summary>
		/// Splits a source URI into ObjectPath, which Initialize hands to the client, and a key
		/// path used to name the object read and written.
		/// </summary>
		internal sealed class StorageLocation
		{
			public static readonly string[] AmazonPrefixes;

			public static readonly string[] GooglePrefixes;

			public readonly string ObjectPath;

			private readonly string keyPath;

			private readonly string source;

			private StorageLocation(string source, string objectPath, string keyPath)
			{
				this.source = source;
				ObjectPath = objectPath;
				this.keyPath = keyPath;
			}

			/// <summary>
			/// The prefix may occur anywhere in the source, since IndexOf is used, and the first
			/// prefix in array order that matches wins. Position ends just past that prefix, and
			/// the text from there on is divided at its first '/'.
			/// </summary>
			public static StorageLocation Parse(string source, string[] prefixes)
			{
				string lowered = StringUtil.cI(source);
				int position = -1;
				for (int index = 0; index < prefixes.Length; index++)
				{
					int found = lowered.IndexOf(StringUtil.cI(prefixes[index]));
					if (found != -1)
					{
						position = found + prefixes[index].Length;
						break;
					}
				}

				if (position == -1)
				{
					return null;
				}

				string rest = StringUtil2.S(source, position);
				position = rest.IndexOf('/');
				// Without a '/', the whole remainder becomes ObjectPath and the key path is empty.
				if (position == -1)
				{
					StorageLocation whole = new StorageLocation(source, rest, "");
					return whole;
				}

				StorageLocation split = new StorageLocation(source, StringUtil2.C(rest, 0, position), StringUtil2.S(rest, position + 1));
				return split;
			}

			public static bool IsAmazonUri(string source)
			{
				if (source == null)
				{
					return false;
				}

				bool result = StartsWithAny(source, AmazonPrefixes);
				return result;
			}

			public static bool IsGoogleUri(string source)
			{
				if (source == null)
				{
					return false;
				}

				bool result = StartsWithAny(source, GooglePrefixes);
				return result;
			}

			private static bool StartsWithAny(string source, string[] prefixes)
			{
				for (int index = 0; index < prefixes.Length; index++)
				{
					string lowered = StringUtil.cI(source);
					string prefix = StringUtil.cI(prefixes[index]);
					if (lowered.StartsWith(prefix) && lowered.Length > prefix.Length)
					{
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// An empty key path falls back to "OAuthSettings.txt". Otherwise the path is rebuilt
			/// from the parts around its last '/': "a/b/c.txt" gives folder "a/b" and file "c.txt",
			/// hence "a/b/c.txt", while "c.txt" stays "c.txt".
			/// </summary>
			public string GetOAuthPath(string key)
			{
				string fileName;
				string folder = "";
				if (keyPath == null || keyPath.Length == 0)
				{
					fileName = "OAuthSettings.txt";
				}
				else
				{
					int slash = keyPath.LastIndexOf('/');
					if (slash == -1)
					{
						fileName = keyPath;
					}
					else
					{
						folder = StringUtil2.C(keyPath, 0, slash);
						fileName = StringUtil2.S(keyPath, slash + 1);
					}
				}

				if (folder.Length > 0)
				{
					string path = folder + "/" + fileName;
					return path;
				}

				return fileName;
			}

			public string GetSource(string key)
			{
				string result = source;
				return result;
			}

			static StorageLocation()
			{
				string[] prefixes = new string[1];
				prefixes[0] = "s3://";
				AmazonPrefixes = prefixes;
				prefixes = new string[1];
				prefixes[0] = "gs://";
				GooglePrefixes = prefixes;
			}
		}

		/// <summary>
		/// Immutable pair of decoded text and hash string. Empty is a single shared instance with
		/// Content "" and a null hash.
		/// </summary>
		internal sealed class ContentSnapshot
		{
			public static ContentSnapshot Empty = new ContentSnapshot(new byte[0]);

			public readonly string Md5Hash;

			public readonly string Content;

			private ContentSnapshot(byte[] data)
			{
				// Zero-length data leaves Md5Hash null. HasChanged never compares the hash of a
				// snapshot without content, because its HasContent checks come first.
				if (data.Length == 0)
				{
					Content = "";
					Md5Hash = null;
				}
				else
				{
					try
					{
						Content = StringUtil.me(data, "utf-8");
						Md5Hash = StringUtil.GO(ColumnBinder.xT("MD5", data));
					}
					catch (TimeParseException)
					{
						throw;
					}
				}
			}

			/// <summary>
			/// Null and zero-length input both return the shared Empty instance, so the constructor
			/// only sees non-empty arrays from here.
			/// </summary>
			public static ContentSnapshot FromBytes(byte[] data)
			{
				ContentSnapshot snapshot;
				if (data == null || data.Length == 0)
				{
					snapshot = Empty;
					return snapshot;
				}

				snapshot = new ContentSnapshot(data);
				return snapshot;
			}

			public bool HasContent()
			{
				bool result;
				if (Content == null || !(Content.Length > 0))
				{
					result = false;
				}
				else
				{
					result = true;
				}

				return result;
			}
		}
	}

	/// <summary>
	/// Uses the same caching, lookup and store logic as its base. Only the prefix list and the
	/// authentication step differ.
	/// </summary>
	internal sealed class GoogleStorageConnection : StorageConnection
	{
		public GoogleStorageConnection(AdapterOptions options, string source) : base(options, source, StorageLocation.GooglePrefixes)
		{
		}

		/// <summary>
		/// Runs inside Initialize, so the metadata requests happen on the first Lookup or Store,
		/// not at construction. A failure there propagates and leaves IsInitialized false.
		/// </summary>
		protected internal override void ConfigureAuthentication()
		{
			this.Client.Iu("GOOGLE_STORAGE");
			GoogleMetadataAuth auth = new GoogleMetadataAuth(Config);
			auth.FetchMetadataToken();
			this.Client.Ik("OAuthAuthorization=" + auth.GetAuthorization());
			this.Client.Ik("GoogleProjectId=" + auth.GetProjectId());
		}

		internal sealed class GoogleMetadataAuth
		{
			private readonly AdapterOptions options;

			private string tokenType;

			private int expiresIn;

			private string accessToken;

			private string projectId;

			private string serviceAccount;

			public GoogleMetadataAuth(AdapterOptions options)
			{
				this.options = options;
			}

			public string GetAuthorization()
			{
				string authorization = tokenType + " " + this.accessToken;
				return authorization;
			}

			public string GetProjectId()
			{
				string result = projectId;
				return result;
			}

			/// <summary>
			/// Makes three GETs in order on one shared request: the project id, the service account
			/// list, then a token for the chosen account. The "Metadata-Flavor", "Google" pair is
			/// set once before the first call.
			/// </summary>
			public void FetchMetadataToken()
			{
				HttpRequest request = ColumnBinder.xb((DataConnection)(object)options);
				request.f("Metadata-Flavor", "Google");
				HttpRequestHandler2 handler = new HttpRequestHandler2(request);
				request.BF("http://metadata.google.internal/computeMetadata/v1/project/project-id");
				projectId = new StateHandler().L(handler, "GET");
				request.BF("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/");
				string[] accounts = StringUtil.Ag(new StateHandler().L(handler, "GET"), '\n');
				// The last entry of the newline-split list is chosen. The template appends "token"
				// directly, so the account needs its trailing '/': the "default/" fallback yields
				// ".../service-accounts/default/token".
				if (accounts.Length > 0)
				{
					serviceAccount = accounts[accounts.Length - 1];
				}
				else
				{
					serviceAccount = "default/";
				}

				request.hF("application/json");
				request.hL("application/json");
				HttpRequest tokenRequest = request;
				string template = "http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/{0}token";
				string[] args = new string[1];
				args[0] = serviceAccount;
				tokenRequest.BF(StringUtil.mw(template, args));
				TextRequestChannel json = new TextRequestChannel();
				json.h("StringProcessingOptions=1");
				// The token response is parsed as JSON, and token_type, expires_in and
				// access_token are read by path. GetAuthorization joins token_type and
				// access_token with a space.
				json.q(new StateHandler().L(handler, "GET"));
				json.p();
				json.f("/json/token_type");
				tokenType = json.J();
				json.f("/json/expires_in");
				expiresIn = StringUtil.Qj(json.J(), 0);
				json.f("/json/access_token");
				accessToken = json.J();
			}
		}
	}

	/// <summary>
	/// Keys are compared with ordinal, case-insensitive rules. The first item added for a key is
	/// kept, later items whose key differs only in casing are dropped silently, and items keep
	/// their insertion order.
	/// </summary>
	internal class UniqueKeyCollection<TItem>
	{
		private System.Collections.Generic.Dictionary<string, object> keys = new System.Collections.Generic.Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// One shared value for every entry, so the dictionary records only which keys are present.
		/// </summary>
		private static object marker = new object();

		private TypedList<TItem> items = new TypedList<TItem>();

		public UniqueKeyCollection()
		{
		}

		public void AddUnique(string key, TItem item)
		{
			if (!keys.ContainsKey(key))
			{
				keys.Add(key, marker);
				items.Add(item);
				return;
			}
		}

		/// <summary>
		/// Returns the live list, so later AddUnique calls show up in a previously returned result.
		/// </summary>
		public TypedList<TItem> GetValues()
		{
			TypedList<TItem> result = items;
			return result;
		}
	}
	
	/// <summary>
	/// The parser state is 0 outside &lt;sync&gt;, 4 inside &lt;sync&gt; between pairs, 1 inside
	/// &lt;before&gt;, 2 inside &lt;after&gt;, and 3 inside a table element, where column values
	/// and text are collected.
	/// </summary>
	internal class SyncScriptReader : SyncHandler
	{
		private int state = 0;

		private string fileName = null;

		private string currentColumn = "";

		private string currentType = "";

		private XmlStreamReader reader;

		private TypedList<SyncBlock> blocks = new TypedList<SyncBlock>();

		private SyncBlock currentBlock = null;

		/// <summary>
		/// Errors are stored instead of thrown inside callbacks. Once one is set, the start and end
		/// handlers return early, and ReadBlocks throws it after parsing.
		/// </summary>
		private System.Exception error = null;

		private TextBuilder text = null;

		private TypedList<NameValueEntry> currentRows;

		public SyncScriptReader(string fileName)
		{
			reader = new XmlStreamReader(this, new object());
			reader.ax();
			reader.u("CacheContent=false");
			state = 0;
			this.fileName = fileName;
			text = new TextBuilder();
		}

		/// <summary>
		/// The blocks list is never cleared, so a second call adds the parsed blocks again after
		/// those already present.
		/// </summary>
		public SyncBlock[] ReadBlocks()
		{
			reader.R(fileName);
			if (error != null)
			{
				throw error;
			}

			SyncBlock[] result = blocks.ToTypedArray(typeof(SyncBlock));
			return result;
		}

		/// <summary>
		/// Only text inside a table element is kept. The builder is nulled at every end tag and
		/// recreated here, so each column value starts empty.
		/// </summary>
		public void AppendText(string value)
		{
			if (state == 3)
			{
				if (text == null)
				{
					text = new TextBuilder();
				}

				text.NV(StringUtil.yd(value));
			}
		}

		public void OnComment(string value)
		{
		}

		/// <summary>
		/// Closing a column whose name matches currentColumn adds one row entry with the collected
		/// text and the column's type. Only &lt;/after&gt; clears currentCommand, so a
		/// &lt;before&gt; followed by an &lt;after&gt; fill one command, while an &lt;after&gt;
		/// followed by a &lt;before&gt; produce separate commands.
		/// </summary>
		public void OnEndElement(string prefix, string qualifiedName, string uri, bool isEmpty)
		{
			if (error != null)
			{
				return;
			}

			string localName = StripPrefix(qualifiedName);
			if (state == 3 && StringUtil2.k(localName, currentColumn))
			{
				if (currentRows != null)
				{
					currentRows.Add(new NameValueEntry(currentColumn, text == null ? "" : text.ToString(), currentType));
				}
			}
			else if (StringUtil2.k(localName, "after"))
			{
				if (currentBlock != null)
				{
					currentBlock.currentCommand = null;
				}

				state = 2;
			}
			else if (StringUtil2.k(localName, "before"))
			{
				state = 1;
			}
			else if (StringUtil2.k(localName, "sync"))
			{
				currentBlock = null;
				currentRows = null;
				state = 0;
			}

			text = null;
		}

		public void OnEntityRef(string name)
		{
		}

		public void OnWarning(int code, string message)
		{
		}

		public void OnAttributes(string name, string[] attributes)
		{
		}

		public void OnEvdefen(string value)
		{
		}

		public void OnText(string value)
		{
		}

		public void OnWhitespace(string value)
		{
		}

		public void OnProcessing(string target, string data)
		{
		}

		public void OnStartElement(string prefix, string qualifiedName, string uri, bool isEmpty)
		{
			if (error != null)
			{
				return;
			}

			string localName = StripPrefix(qualifiedName);
			if (StringUtil2.k(localName, "after"))
			{
				if (currentBlock.currentCommand == null)
				{
					currentBlock.currentCommand = currentBlock.AddCommand();
				}

				state = 2;
				// An "isupsert" attribute whose value parses as true marks the command as isQuery.
				// Exceptions while reading attributes are swallowed, leaving the flag unchanged.
				if (!currentBlock.currentCommand.isQuery)
				{
					for (int index = 0; index < reader.u(); index++)
					{
						try
						{
							if (StringUtil.Qn(DecodeName(reader.C(index)), "isupsert") && StringUtil.QX(StringUtil.yd(reader.f(index)), false))
							{
								currentBlock.currentCommand.isQuery = true;
								break;
							}
						}
						catch (System.Exception)
						{
						}
					}
				}
			}
			else if (StringUtil2.k(localName, "before"))
			{
				currentBlock.currentCommand = currentBlock.AddCommand();
				state = 1;
			}
			else if (StringUtil2.k(localName, "sync"))
			{
				currentBlock = new SyncBlock();
				blocks.Add(currentBlock);
				state = 4;
			}
			else if (state == 2 || state == 1)
			{
				// This case arises for a table element directly after </after>, before any new
				// <before>, because currentCommand was cleared.
				if (currentBlock.currentCommand == null)
				{
					error = new System.Exception("The <before> and <after> blocks must be contained in <sync> blocks. More than one set of <before> and <after> blocks must appear in pairs. Error Position: (" + reader.W + "," + reader.Z() + ").");
				}
				else
				{
					bool isQualified = false;
					SyncCommand command = currentBlock.currentCommand;
					string tableName = command.table;
					// The qualified form is a "table" element with exactly three attributes named
					// catalog, schema and name, in that order. Otherwise the element's own name is
					// the table name and its attributes are column values.
					if ("table".Equals(localName) && reader.u() == 3 && "catalog".Equals(DecodeName(reader.C(0))) && "schema".Equals(DecodeName(reader.C(1))) && "name".Equals(DecodeName(reader.C(2))))
					{
						isQualified = true;
					}

					if (isQualified)
					{
						command.catalog = StringUtil.yd(reader.f(0));
						command.schema = StringUtil.yd(reader.f(1));
						command.table = StringUtil.yd(reader.f(2));
						command.hasQualifiedName = true;
					}
					else if (tableName.Length == 0)
					{
						command.table = localName;
					}
					else if (!StringUtil2.k(tableName, localName))
					{
						error = new System.Exception("The table name does not match. Expected: [" + tableName + "]. Error Position: (" + reader.W + "," + reader.Z() + ").");
					}

					// Rows inside <after> (state 2) go to beforeRows, and rows inside <before>
					// (state 1) go to afterRows. Render depends on this mapping.
					if (state == 2)
					{
						currentRows = command.beforeRows;
					}
					else
					{
						currentRows = command.afterRows;
					}

					if (!isQualified)
					{
						for (int index = 0; index < reader.u(); index++)
						{
							// Example: <Orders Id="5"/> adds the row Id = "5" with an empty type.
							currentRows.Add(new NameValueEntry(DecodeName(reader.C(index)), StringUtil.yd(reader.f(index)), ""));
						}
					}

					state = 3;
				}
			}
			else if (state == 3)
			{
				currentColumn = localName;
				currentType = reader.d("type");
			}
			else if (state != 0)
			{
				error = new System.Exception("Unexpected element encountered: [" + qualifiedName + "]");
			}
		}

		public void OnEndAttribute(string name, string value)
		{
		}

		/// <summary>
		/// "x:Orders" becomes "Orders"; names without a colon are returned as given.
		/// </summary>
		private static string StripPrefix(string name)
		{
			string localName = name;
			int colon;
			if ((colon = localName.IndexOf(':')) > -1)
			{
				localName = StringUtil2.S(name, colon + 1);
			}

			string result = localName;
			return result;
		}

		/// <summary>
		/// XmlConvert.DecodeName turns _xHHHH_ escapes back into characters, so "Order_x0020_Id"
		/// becomes "Order Id".
		/// </summary>
		private static string DecodeName(string name)
		{
			string result = System.Xml.XmlConvert.DecodeName(name);
			return result;
		}
	}

	internal class SyncBlock
	{
		private TypedList<SyncCommand> commands = new TypedList<SyncCommand>();

		/// <summary>
		/// Public because SyncScriptReader uses it to decide which command the next &lt;after&gt;
		/// joins.
		/// </summary>
		public SyncCommand currentCommand = null;

		public int GetCount()
		{
			int count = commands.CountItems();
			return count;
		}

		public SyncCommand GetCommand(int index)
		{
			SyncCommand command = commands.GetAt(index);
			return command;
		}

		public SyncCommand AddCommand()
		{
			SyncCommand command = new SyncCommand();
			commands.Add(command);
			SyncCommand result = command;
			return result;
		}
	}

	internal class NameValueEntry
	{
		public string Name;

		public string Value;

		public string DataType;

		public NameValueEntry(string name, string value, string dataType)
		{
			Name = name;
			Value = value;
			DataType = dataType;
		}
	}

	internal class SyncCommand
	{
		public string catalog = "";

		public string schema = "";

		public string table = "";

		public TypedList<NameValueEntry> afterRows = new TypedList<NameValueEntry>();

		public TypedList<NameValueEntry> beforeRows = new TypedList<NameValueEntry>();

		public TypedList<NameValueEntry> parameters = new TypedList<NameValueEntry>();

		public bool isQuery = false;

		public bool hasQualifiedName = false;

		public string BuildSql()
		{
			string sql = Render(null);
			return sql;
		}

		/// <summary>
		/// Rows from &lt;before&gt; alone (beforeRows empty) give a DELETE. &lt;after&gt; alone, or
		/// the isupsert flag, gives the insert form. Both give an UPDATE. The parameters list is
		/// never cleared, so each Render call appends more entries and numbering continues from the
		/// current count.
		/// </summary>
		public string Render(FormulaPrinter printer)
		{
			if (beforeRows.CountItems() == 0 && afterRows.CountItems() == 0)
			{
				throw new System.Exception("Unable to execute command: either 'after' or 'before' must be present.");
			}

			IQueryNode statement;
			if (beforeRows.CountItems() == 0)
			{
				statement = BuildDelete();
			}
			else if (isQuery || afterRows.CountItems() == 0)
			{
				statement = BuildInsert();
			}
			else
			{
				statement = this.BuildUpdate();
			}

			if (printer == null)
			{
				printer = FormulaPrinter.C();
			}

			string sql = printer.MW(statement);
			return sql;
		}

		private IQueryNode BuildUpdate()
		{
			QueryField target;
			ColumnList<ColumnBase> columns = new ColumnList<ColumnBase>();
			Cursor2<NameValueEntry> rows = beforeRows.CreateEnumerator();
			try
			{
				while (rows.MoveNext())
				{
					NameValueEntry row = rows.Current;
					string value = row.Value;
					bool unchanged = false;
					Cursor2<NameValueEntry> originals = afterRows.CreateEnumerator();
					try
					{
						while (originals.MoveNext())
						{
							NameValueEntry original = originals.Current;
							// The first same-named original decides whether the value is
							// unchanged. A name missing from afterRows is always included.
							if (!original.Name.Equals(row.Name))
							{
								continue;
							}

							string originalValue = original.Value;
							if (originalValue.Equals(value))
							{
								unchanged = true;
							}

							break;
						}
					}
					finally
					{
						if (originals != null)
						{
							((IDisposable)originals).Dispose();
						}
					}

					if (unchanged)
					{
						continue;
					}

					int index = parameters.CountItems();
					columns.Add(new ResultColumn(Unquote(row.Name), new ColumnRef("@_" + index)));
					parameters.Add(new NameValueEntry("_" + index, Unquote(row.Value), row.DataType));
				}
			}
			finally
			{
				if (rows != null)
				{
					((IDisposable)rows).Dispose();
				}
			}

			if (hasQualifiedName)
			{
				target = new QueryField(StringUtil.yv(catalog) ? null : catalog, StringUtil.yv(schema) ? null : schema, StringUtil.yv(table) ? null : table);
			}
			else
			{
				target = new QueryField(table);
			}

			CollateExpression update = new CollateExpression(null);
			update.xr(target);
			// BuildCondition runs after the SET loop, so its parameter numbers follow those of the
			// changed columns.
			update.xG(BuildCondition());
			update.xV(columns);
			IQueryNode node = update;
			return node;
		}

		/// <summary>
		/// Every beforeRows entry becomes a column with its own parameter. With isQuery set, a
		/// SqlSelectStatement is built instead of an InsertStatement.
		/// </summary>
		private IQueryNode BuildInsert()
		{
			QueryField target;
			ColumnList<ColumnBase> columns = new ColumnList<ColumnBase>();
			Cursor2<NameValueEntry> rows = beforeRows.CreateEnumerator();
			try
			{
				while (rows.MoveNext())
				{
					NameValueEntry row = rows.Current;
					int index = parameters.CountItems();
					columns.Add(new ResultColumn(Unquote(row.Name), new ColumnRef("@_" + index)));
					parameters.Add(new NameValueEntry("_" + index, Unquote(row.Value), row.DataType));
				}
			}
			finally
			{
				if (rows != null)
				{
					((IDisposable)rows).Dispose();
				}
			}

			if (!hasQualifiedName)
			{
				target = new QueryField(table);
			}
			else
			{
				target = new QueryField(StringUtil.yv(catalog) ? null : catalog, StringUtil.yv(schema) ? null : schema, StringUtil.yv(table) ? null : table);
			}

			IQueryNode statement;
			if (!isQuery)
			{
				statement = new InsertStatement(null);
			}
			else
			{
				statement = new SqlSelectStatement(null);
			}

			statement.xr(target);
			statement.xV(columns);
			IQueryNode node = statement;
			return node;
		}

		/// <summary>
		/// "\"Name\"" becomes Name. A string of two characters or fewer, such as "\"\"", is
		/// returned unchanged.
		/// </summary>
		protected internal static string Unquote(string name)
		{
			bool plain = name.Length <= 2 || !name.StartsWith("\"") || !name.EndsWith("\"");
			string result;
			if (!plain)
			{
				result = StringUtil2.C(name, 1, name.Length - 1);
			}
			else
			{
				result = name;
			}

			return result;
		}

		private IQueryNode BuildDelete()
		{
			QueryField target;
			if (!hasQualifiedName)
			{
				target = new QueryField(table);
			}
			else
			{
				target = new QueryField(StringUtil.yv(catalog) ? null : catalog, StringUtil.yv(schema) ? null : schema, StringUtil.yv(table) ? null : table);
			}

			DeleteStatement2 delete = new DeleteStatement2(null);
			delete.xr(target);
			delete.xG(BuildCondition());
			IQueryNode node = delete;
			return node;
		}

		private Expression BuildCondition()
		{
			Expression condition = null;
			Cursor2<NameValueEntry> rows = afterRows.CreateEnumerator();
			try
			{
				while (rows.MoveNext())
				{
					NameValueEntry row = rows.Current;
					int index = parameters.CountItems();
					if (condition == null)
					{
						condition = new LeafExpression(new ResultColumn(Unquote(row.Name)), AtomKind.Equal, new ColumnRef("@_" + index));
					}
					else
					{
						condition = new BinaryExpression(condition, Connective.And, new LeafExpression(new ResultColumn(Unquote(row.Name)), AtomKind.Equal, new ColumnRef("@_" + index)));
					}

					parameters.Add(new NameValueEntry("_" + index, Unquote(row.Value), row.DataType));
				}
			}
			finally
			{
				if (rows != null)
				{
					((IDisposable)rows).Dispose();
				}
			}

			Expression result = condition;
			return result;
		}
	}

	/// <summary>
	/// Guards are static and keyed by the StringUtil.Hj form of the path, so every instance naming
	/// the same file shares one guard.
	/// </summary>
	internal class ResourceBase
	{
		private static SynchronizedTable<string, ReaderWriterGuard> fileGuards = new SynchronizedTable<string, ReaderWriterGuard>();

		protected internal string FilePath;

		protected internal ILogSink Logger;

		public ResourceBase(string filePath, ILogSink logger)
		{
			FilePath = filePath;
			Logger = logger;
		}

		/// <summary>
		/// On a miss, the new guard is stored in the table, so later callers for the same key
		/// receive that same object.
		/// </summary>
		protected internal ReaderWriterGuard GetFileCache()
		{
			string key = StringUtil.Hj(FilePath, true);
			ReaderWriterGuard guard;
			ReaderWriterGuard result;
			if (fileGuards.ContainsKey(key))
			{
				guard = fileGuards.GetItem(key);
			}
			else
			{
				guard = new ReaderWriterGuard(0, key);
				fileGuards.Swap(key, guard);
			}

			result = guard;
			return result;
		}
	}

	internal sealed class ViewDefinitionReader : ResourceBase, IFileReaderEvents, ICharSink
	{
		private JsonPathReader reader;

		private TypedList<string> names;

		private TypedList<string> values;

		private string query;

		private int depth = 0;

		private TextBuilder text = new TextBuilder();

		private int position = -1;

		private int count = 0;

		public ViewDefinitionReader(string filePath, ILogSink logger) : base(filePath, logger)
		{
			base.FilePath = filePath;
		}

		/// <summary>
		/// The read guard is held for the whole parse and released in a finally, even on failure.
		/// Any parse exception is replaced by the ErrorFactory one. The reader is disposed and
		/// nulled after each parse, so WriteChars ignores later input and the next Load builds a
		/// new reader.
		/// </summary>
		public void Load()
		{
			ReaderWriterGuard guard = this.GetFileCache();
			try
			{
				guard.AcquireRead();
				if (reader == null)
				{
					reader = new JsonPathReader(this);
					reader.h("StringProcessingOptions=3");
				}

				// Counters and lists are reset, so Load can run again and the previous results are
				// discarded.
				position = -1;
				count = 0;
				depth = 0;
				names = new TypedList<string>();
				values = new TypedList<string>();
				try
				{
					try
					{
						reader.O(base.FilePath);
						reader.p();
					}
					catch (System.Exception)
					{
						throw ErrorFactory.q("UserDefinedViewReader", "Unable to read from the file.");
					}
				}
				finally
				{
					if (reader != null)
					{
						reader.Dispose();
						reader = null;
					}
				}

				// Advance works against this count.
				count = names.CountItems();
			}
			finally
			{
				guard.ReleaseRead();
			}
		}

		/// <summary>
		/// Position starts at -1. With count 2, the first call moves to 0 and the second to 1, both
		/// returning true, and later calls return false.
		/// </summary>
		public bool Advance()
		{
			bool result;
			if (names == null)
			{
				result = false;
			}
			else if (position >= count - 1)
			{
				result = false;
			}
			else
			{
				position++;
				result = true;
			}

			return result;
		}

		/// <summary>
		/// GetName and GetValue read the entry at the current position, which stays -1 until the
		/// first successful Advance.
		/// </summary>
		public string GetName()
		{
			string result;
			if (names == null)
			{
				result = null;
			}
			else
			{
				result = names.GetAt(position);
			}

			return result;
		}

		public string GetValue()
		{
			string result;
			if (values == null)
			{
				result = null;
			}
			else
			{
				result = values.GetAt(position);
			}

			return result;
		}

		public void AppendText(string value)
		{
			if (depth == 3)
			{
				text.NV(value);
			}
		}

		/// <summary>
		/// The depth is lowered only after the switch, so each case sees the same depth the element
		/// had when it started.
		/// </summary>
		public void OnEndElement(string name)
		{
			switch (depth)
			{
			case 3:
				if (StringUtil.Qn("query", name))
				{
					query = text.ToString();
					text.f(0);
				}

				break;
			// Closing a depth-2 element records one view named after the element, with its query
			// text, or null when it has no query child.
			case 2:
				AddView(name, query);
				query = null;
				break;
			}

			depth--;
		}

		public void OnFormat(int code, string value)
		{
		}

		public void OnComment(string value)
		{
		}

		public void OnEvdefen(string value)
		{
		}

		public void OnEndDocument()
		{
		}

		public void OnStartDocument()
		{
		}

		public void OnStartElement(string name)
		{
			depth++;
			text.f(0);
		}

		/// <summary>
		/// Characters are forwarded only while a parse is running; outside Load the reader is null
		/// and input is dropped.
		/// </summary>
		public void WriteChars(char[] buffer, int offset, int length)
		{
			if (reader != null)
			{
				reader.v(buffer, offset, length);
			}
		}

		private void AddView(string name, string definition)
		{
			names.Add(name);
			values.Add(definition);
		}
	}
}
