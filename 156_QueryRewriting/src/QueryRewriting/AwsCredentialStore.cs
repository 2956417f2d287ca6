using System; using System.Security.Cryptography;
namespace QueryRewriting {
	internal class AwsCredentialStore : IStringReader, IBufferSource, IDataMapper
{
/// <summary>
/// Keyed by the full location string, so all stores for the same location share one entry. Entries
/// are written after reads and after writes.
/// </summary>
private static PropertyDictionary<string, AwsCredentialStore.ContentHash> contentCache = new PropertyDictionary<string, AwsCredentialStore.ContentHash>();
/// <summary>
/// When true, ConfigureClient requests role credentials for every store and skips the
/// execution-environment check.
/// </summary>
protected internal static bool ec2RoleEnabled = false;
	internal sealed class StoragePath
	{
		public static readonly string[] s3Prefixes;
		public static readonly string[] gsPrefixes;
		public readonly string bucket;
		private readonly string objectPath;
		private readonly string uri;
		private StoragePath(string uri, string bucket, string objectPath)
		{
			this.uri = uri;
			this.bucket = bucket;
			this.objectPath = objectPath;
		}

		public static AwsCredentialStore.StoragePath Parse(string location, string[] prefixes)
		{
			string lowered = StringUtil2.Cy(location);
			int start = -1;
			for (int index = 0; index < prefixes.Length; index++)
			{
				int found = lowered.IndexOf(StringUtil2.Cy(prefixes[index]));
				if (found != -1)
				{
					start = found + prefixes[index].Length;
					break;
				}
			}
			AwsCredentialStore.StoragePath result = null;
			if (start != -1)
			{
				string rest = StringHelper.N(location, start);
				int slash = rest.IndexOf('/');
				if (slash != -1)
				{
					result = new AwsCredentialStore.StoragePath(location, StringHelper.Y(rest, 0, slash), StringHelper.N(rest, slash + 1));
				}
				else
				{
					result = new AwsCredentialStore.StoragePath(location, rest, "");
				}
			}
			return result;
		}

		public static bool IsS3Uri(string location)
		{
			bool result;
			if (location == null)
			{
				result = false;
			}
			else
			{
				result = AwsCredentialStore.StoragePath.StartsWithAny(location, AwsCredentialStore.StoragePath.s3Prefixes);
			}
			return result;
		}

		public static bool IsGsUri(string location)
		{
			bool result;
			if (location == null)
			{
				result = false;
			}
			else
			{
				result = AwsCredentialStore.StoragePath.StartsWithAny(location, AwsCredentialStore.StoragePath.gsPrefixes);
			}
			return result;
		}

		private static bool StartsWithAny(string location, string[] prefixes)
		{
			for (int index = 0; index < prefixes.Length; index++)
			{
				string lowered = StringUtil2.Cy(location);
				string prefix = StringUtil2.Cy(prefixes[index]);
				if (lowered.StartsWith(prefix) && lowered.Length > prefix.Length)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Ignores name and works from the object path alone. An empty or null path gives
		/// "OAuthSettings.txt"; otherwise the path is split at its last '/' and rejoined, so
		/// "a/b/t.txt" comes back unchanged while "/t.txt" loses its leading slash.
		/// </summary>
		public string GetTokenFileName(string name)
		{
			string folder = "";
			bool hasPath = this.objectPath != null && this.objectPath.Length != 0;
			string fileName;
			if (!hasPath)
			{
				fileName = "OAuthSettings.txt";
			}
			else
			{
				int slash = this.objectPath.LastIndexOf('/');
				if (slash == -1)
				{
					fileName = this.objectPath;
				}
				else
				{
					folder = StringHelper.Y(this.objectPath, 0, slash);
					fileName = StringHelper.N(this.objectPath, slash + 1);
				}
			}
			string result;
			if (folder.Length > 0)
			{
				result = folder + "/" + fileName;
			}
			else
			{
				result = fileName;
			}
			return result;
		}

		/// <summary>
		/// Ignores name and returns the full location given to Parse, which ReadValue and SetValue
		/// use as the cache key.
		/// </summary>
		public string GetUri(string name)
		{
			string value = this.uri;
			return value;
		}

		static StoragePath()
		{
			string[] s3 = new string[1];
			s3[0] = "s3://";
			AwsCredentialStore.StoragePath.s3Prefixes = s3;
			string[] gs = new string[1];
			gs[0] = "gs://";
			AwsCredentialStore.StoragePath.gsPrefixes = gs;
		}
	}

	/// <summary>
	/// Pairs the text of a file with vq of its SHA-256 digest. IsEmpty is true when content is
	/// non-null and has at least one character, so the Empty instance answers false.
	/// </summary>
	internal sealed class ContentHash
	{
		public readonly string hash;
		public readonly string content;
		private ContentHash(byte[] bytes)
		{
			if (bytes.Length == 0)
			{
				this.content = "";
				this.hash = null;
			}
			else
			{
				try
				{
					this.content = StringUtil2.gD(bytes, "utf-8");
					using (SHA256 sha = SHA256.Create())
					{
						this.hash = StringUtil2.vq(sha.ComputeHash(bytes));
					}
				}
				catch (EncodingException)
				{
					throw;
				}
			}
		}
		/// <summary>
		/// Null and zero-length input both return the shared Empty instance, whose content is ""
		/// and whose hash is null.
		/// </summary>
		public static AwsCredentialStore.ContentHash FromBytes(byte[] bytes)
		{
			AwsCredentialStore.ContentHash result;
			if (bytes == null || bytes.Length == 0)
			{
				result = AwsCredentialStore.ContentHash.Empty;
			}
			else
			{
				result = new AwsCredentialStore.ContentHash(bytes);
			}
			return result;
		}

		public bool IsEmpty()
		{
			bool result = this.content != null && this.content.Length > 0;
			return result;
		}

		public static readonly AwsCredentialStore.ContentHash Empty = new AwsCredentialStore.ContentHash(new byte[0]);
	}
	protected internal IDecoder sessionHandler = AcceptingCertificateValidator.Instance;
	protected internal LegacyBuffer client;
	protected internal IConnectionHost settings;
	/// <summary>
	/// Set only after Initialize returns, so an Initialize that throws runs again on the next read
	/// or write.
	/// </summary>
	protected internal bool initialized = false;
	private readonly AwsCredentialStore.StoragePath storagePath;
	private IOutputSink logger;
	private string logFile;
	protected internal AwsCredentialStore(IConnectionHost host, string location, string[] prefixes)
	{
		this.settings = host;
		this.storagePath = AwsCredentialStore.StoragePath.Parse(location, prefixes);
		this.sessionHandler = ComponentAccessor.GetDefaultSettings(host);
	}

	/// <summary>
	/// Each connection setting reaches the client only when it is non-null and non-empty. Port,
	/// proxy-detection and timeout values that throw LogException while being parsed are logged and
	/// skipped, so they do not stop initialization.
	/// </summary>
	private void Initialize()
	{
		this.logger = this.settings.yj();
		this.client = new LegacyBuffer((IBufferSource)this);
		this.client.I(this.storagePath.bucket);
		this.client.Ig(true);
		string firewallServer = this.settings.rx("FirewallServer");
		if (firewallServer != null && firewallServer.Length > 0)
		{
			this.client.O(firewallServer);
		}
		string firewallType = this.settings.rx("FirewallType");
		if (firewallType != null && firewallType.Length > 0 && !firewallType.Equals("NONE"))
		{
			this.client.zj(firewallType);
		}
		string firewallUser = this.settings.rx("FirewallUser");
		if (firewallUser != null && firewallUser.Length > 0)
		{
			this.client.W(firewallUser);
		}
		string firewallPassword = this.settings.rx("FirewallPassword");
		if (firewallPassword != null && firewallPassword.Length > 0)
		{
			this.client.H(firewallPassword);
		}
		string firewallPort = this.settings.rx("FirewallPort");
		if (firewallPort != null && firewallPort.Length > 0)
		{
			try
			{
				this.client.F(StringUtil2.uB(firewallPort, 0));
			}
			catch (LogException ex)
			{
				if (this.logger != null)
				{
					this.logger.Log(0, LogCategory.AuthGeneral, ex);
				}
			}
		}
		string proxyAutoDetect = this.settings.rx("ProxyAutoDetect");
		if (proxyAutoDetect != null && proxyAutoDetect.Length > 0)
		{
			try
			{
				this.client.Il(StringUtil2.uD(proxyAutoDetect, false));
			}
			catch (LogException ex)
			{
				if (this.logger != null)
				{
					this.logger.Log(0, LogCategory.AuthGeneral, ex);
				}
			}
		}
		string proxyAuthScheme = this.settings.rx("ProxyAuthScheme");
		if (proxyAuthScheme != null && proxyAuthScheme.Length > 0)
		{
			this.client.zn(proxyAuthScheme);
		}
		string proxySslType = this.settings.rx("ProxySSLType");
		if (proxySslType != null && proxySslType.Length > 0)
		{
			// The setting value "AUTO" is passed as "AUTOMATIC"; any other value goes through as
			// given.
			if (proxySslType.Equals("AUTO"))
			{
				this.client.zP("AUTOMATIC");
			}
			else
			{
				this.client.zP(proxySslType);
			}
		}
		string proxyServer = this.settings.rx("ProxyServer");
		if (proxyServer != null && proxyServer.Length > 0)
		{
			this.client.IO(proxyServer);
		}
		string proxyUser = this.settings.rx("ProxyUser");
		if (proxyUser != null && proxyUser.Length > 0)
		{
			this.client.IH(proxyUser);
		}
		string proxyPassword = this.settings.rx("ProxyPassword");
		if (proxyPassword != null && proxyPassword.Length > 0)
		{
			this.client.IX(proxyPassword);
		}
		string proxyPort = this.settings.rx("ProxyPort");
		if (proxyPort != null && proxyPort.Length > 0)
		{
			try
			{
				this.client.Ie(StringUtil2.uB(proxyPort, 0));
			}
			catch (LogException ex)
			{
				if (this.logger != null)
				{
					this.logger.Log(0, LogCategory.AuthGeneral, ex);
				}
			}
		}
		string timeout = this.settings.rx("Timeout");
		if (timeout != null && timeout.Length > 0)
		{
			try
			{
				// The setting is multiplied by 1000 before it reaches gY, so "30" becomes 30000.
				this.client.gY(StringUtil2.uB(timeout, 0) * 1000);
			}
			catch (LogException ex)
			{
				if (this.logger != null)
				{
					this.logger.Log(0, LogCategory.AuthGeneral, ex);
				}
			}
		}
		this.logFile = this.settings.rx("Logfile");
		// Runs before GG, so the provider and credential options set by ConfigureClient or an
		// override are already on the client when GG is called.
		this.ConfigureClient();
		string detectedRegion;
		try
		{
			detectedRegion = this.client.GG();
		}
		catch (Exception ex2)
		{
			// Any failure of the first GG call leads to one retry after "IMDSVersion=1" is set on
			// the client.
			DisposableGuard.Observe(ex2);
			this.client.gH("IMDSVersion=1");
			try
			{
				detectedRegion = this.client.GG();
			}
			catch (WrappedResolverException ex3)
			{
				DisposableGuard.Rethrow(ex3);
				// Gives detectedRegion a value after DisposableGuard.Rethrow, so the region step
				// below still has one to use.
				detectedRegion = null;
			}
		}
		string region = this.settings.rx("AWSRegion");
		// An explicit AWSRegion setting wins over the detected region; only an empty or missing
		// setting lets detectedRegion through.
		if (region == null || region.Length == 0)
		{
			this.client.IC(detectedRegion);
		}
		else
		{
			this.client.IC(region);
		}
		this.client.gH("SSLIncludeCertChain=true");
	}

	/// <summary>
	/// Selects "AMAZON_S3" and chooses credentials. With the static flag set, role credentials are
	/// forced. Otherwise the value that D returns for AWS_EXECUTION_ENV is checked against
	/// "AWS_Lambda" with CZ and UV.
	/// </summary>
	protected internal virtual void ConfigureClient()
	{
		this.client.zo("AMAZON_S3");
		if (AwsCredentialStore.ec2RoleEnabled)
		{
			this.client.gH("UseEC2RoleCreds=true");
			this.client.gH("UseFirewallForEC2CredsRetrieval=true");
		}
		else
		{
			string executionEnvironment = ColumnMapRewriter.D("AWS_EXECUTION_ENV", null, this.logger);
			bool notLambda = StringUtil2.CZ(executionEnvironment) || !StringUtil2.UV(executionEnvironment, "AWS_Lambda", true);
			// Only when that check passes are role credentials turned off and the three AWS_*
			// values from D handed to the client, the session token as a "SessionToken=" option.
			if (!notLambda)
			{
				this.client.gH("UseEC2RoleCreds=false");
				string accessKey = ColumnMapRewriter.D("AWS_ACCESS_KEY_ID", null, this.logger);
				string secretKey = ColumnMapRewriter.D("AWS_SECRET_ACCESS_KEY", null, this.logger);
				string sessionToken = ColumnMapRewriter.D("AWS_SESSION_TOKEN", null, this.logger);
				this.client.D(accessKey);
				this.client.IW(secretKey);
				this.client.gH("SessionToken=" + sessionToken);
			}
			else
			{
				this.client.gH("UseEC2RoleCreds=true");
			}
		}
	}

	public bool Contains(string name)
	{
		bool result = true;
		return result;
	}

	/// <summary>
	/// Returns the cached text when the cache holds an entry whose IsEmpty is true, without
	/// initializing the client. Otherwise it initializes once, fetches the token file through gR
	/// and br, and caches the result. When I() of a WrappedResolverException is 600, the file
	/// counts as Empty; any other value rethrows.
	/// </summary>
	public string ReadValue(string name)
	{
		string uri = this.storagePath.GetUri(name);
		AwsCredentialStore.ContentHash cached = AwsCredentialStore.contentCache.Y(uri);
		string content;
		if (cached != null && cached.IsEmpty())
		{
			content = cached.content;
		}
		else
		{
			if (!this.initialized)
			{
				this.Initialize();
				this.initialized = true;
			}
			try
			{
				try
				{
					this.client.gR(this.storagePath.GetTokenFileName(name));
					cached = AwsCredentialStore.ContentHash.FromBytes(this.client.br());
				}
				catch (WrappedResolverException ex)
				{
					DisposableGuard.Observe(ex);
					if (ex.I() == 600)
					{
						cached = AwsCredentialStore.ContentHash.Empty;
					}
					else
					{
						throw;
					}
				}
			}
			finally
			{
				// Runs even when a non-600 failure propagates; in that case cached still holds
				// whatever the first lookup returned, possibly null.
				AwsCredentialStore.contentCache.W(uri, cached);
			}
			content = cached.content;
		}
		return content;
	}

	/// <summary>
	/// Reports a change when the remote content is empty, the cached content is empty, the remote
	/// and cached hashes differ, or the remote and new content differ. Example: remote, cache and
	/// new all "abc" give false, while a new "xyz" with the same remote and cache gives true.
	/// </summary>
	private bool HasChanged(PropertyDictionary<string, AwsCredentialStore.ContentHash> cache, string key, AwsCredentialStore.ContentHash newValue, AwsCredentialStore.ContentHash remoteValue)
	{
		AwsCredentialStore.ContentHash cachedValue = AwsCredentialStore.ContentHash.Empty;
		if (cache.ContainsKey(key))
		{
			cachedValue = cache.Y(key);
		}
		bool changed = false;
		if (!remoteValue.IsEmpty())
		{
			changed = true;
		}
		else if (!cachedValue.IsEmpty() || !remoteValue.hash.Equals(cachedValue.hash) || !remoteValue.content.Equals(newValue.content))
		{
			changed = true;
		}
		bool result;
		if (!changed)
		{
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Always reads the remote file first, counting I() of 600 as an empty file. It uploads and
	/// caches the new text only when HasChanged says so; otherwise it caches the remote copy.
	/// </summary>
	public void SetValue(string name, string value)
	{
		if (!this.initialized)
		{
			this.Initialize();
			this.initialized = true;
		}
		string uri = this.storagePath.GetUri(name);
		string fileName = this.storagePath.GetTokenFileName(name);
		AwsCredentialStore.ContentHash remote = null;
		try
		{
			this.client.gR(fileName);
			remote = AwsCredentialStore.ContentHash.FromBytes(this.client.br());
		}
		catch (WrappedResolverException ex)
		{
			DisposableGuard.Observe(ex);
			if (ex.I() == 600)
			{
				remote = AwsCredentialStore.ContentHash.Empty;
			}
			else
			{
				throw;
			}
		}
		AwsCredentialStore.ContentHash updated = AwsCredentialStore.ContentHash.FromBytes(StringUtil2.gl(value, "utf-8"));
		if (this.HasChanged(AwsCredentialStore.contentCache, uri, updated, remote))
		{
			this.client.MA(StringUtil2.gl(value, "utf-8"));
			try
			{
				this.client.gF(fileName);
			}
			catch (WrappedResolverException ex)
			{
				DisposableGuard.Rethrow(ex);
			}
			AwsCredentialStore.contentCache.W(uri, updated);
		}
		else
		{
			AwsCredentialStore.contentCache.W(uri, remote);
		}
	}

	public void SetNumber(string name, int value)
	{
	}

	public void Remove(string name)
	{
	}

	public static bool IsStorageUri(string location)
	{
		bool result = AwsCredentialStore.StoragePath.IsS3Uri(location) || AwsCredentialStore.StoragePath.IsGsUri(location);
		return result;
	}

	public void MapDataQuad(string first, string second, string third, string fourth)
	{
	}

	public void MapDataCount(int count)
	{
	}

	public void MapDataText(int code, string message)
	{
		if (this.logger != null)
		{
			this.logger.Log(0, LogCategory.AuthGeneral, message);
		}
	}

	public void MapDataFlags(int first, int second, bool[] flags)
	{
	}

	public void MapDataPair(string name, string value)
	{
	}

	public void MapDataTriple(int level, string message, string detail)
	{
		if (this.logger != null)
		{
			this.logger.Log(5, LogCategory.AuthGeneral, message);
		}
	}

	public void MapDataName(string name, string value)
	{
	}

	public void MapDataFull(string key, string owner, string ownerId, long size, string modified, string etag, string storageClass, string versionId, string contentType, bool isLatest, bool isDeleted)
	{
	}

	public void MapDataRecord(int index, string name, string value, long size, string modified, string etag, string owner)
	{
	}

	public void MapDataLabel(string name, string value)
	{
	}

	public void MapDataSpan(int direction, long bytesTransferred, long total, int percentDone)
	{
	}

	/// <summary>
	/// When sessionHandler is not ready, only the certificate, status and accept[0] are logged
	/// through CertificateValidation. Otherwise the handler receives the logger, certificate,
	/// client and whole accept array.
	/// </summary>
	public void MapDataBlob(byte[] certificate, string subject, string issuer, string status, bool[] accept)
	{
		if (!this.sessionHandler.IsReady())
		{
			CertificateValidation.LogAuthorizedCert(this.logger, "*", status, certificate, accept[0]);
		}
		else
		{
			this.sessionHandler.Decode(this.logger, certificate, this.client, accept);
		}
	}

	public void MapDataKey(string message)
	{
		if (this.logger != null)
		{
			this.logger.Log(5, LogCategory.AuthGeneral, message);
		}
	}

	public void MapDataIndex(int index)
	{
	}

	public void MapDataChunk(int direction, long offset, int length, byte[] data)
	{
	}

	public static IStringReader Create(IConnectionHost host, string location)
	{
		IStringReader result;
		if (AwsCredentialStore.StoragePath.IsGsUri(location))
		{
			GoogleCredentialStore googleStore = new GoogleCredentialStore(host, location);
			result = googleStore;
		}
		else
		{
			AwsCredentialStore awsStore = new AwsCredentialStore(host, location, AwsCredentialStore.StoragePath.s3Prefixes);
			result = awsStore;
		}
		return result;
	}
}}
