/*
 * Turns a connection URI into a storage kind, a remote path and a map of per-kind remote values,
 * and carries the connection's properties, logger, cancellation flag and thread limit for the rest
 * of the request. The constructor takes the cancellation flag and connection from the action
 * context, then Initialize reads the charset options and runs ParseLocation, which branches on the
 * kind returned by ConnectionTypeRegistry. Each branch either replaces remoteValues with a
 * parser's result or fills the initial dictionary. A shared tail then appends any "remotepath" and
 * "remotefile" values and strips a leading separator for every kind except local files. The
 * browser, the response handler and the storage factory read the results through the accessors.
 */
using System;
namespace AmazonS3Metadata
{
	internal class ConnectionSettings
	{
		public ConnectionSettings(IActionContext context, IPropertyBag properties, string uri)
		{
			this.uri = uri;
			this.context = context;
			// The context must hold "cancellation" and "connection" values; the connection is
			// dereferenced at once, so an absent one makes GetLogger throw here.
			this.cancellation = (CancellationFlag)context.GetValue("cancellation");
			this.connection = (S3Connection)context.GetValue("connection");
			this.logger = this.connection.GetLogger();
			// MaxThreads defaults to 5 through ResponseDecoder.ToInt when the connection property
			// gives no value.
			this.maxThreads = ResponseDecoder.ToInt(this.connection.GetProperty("MaxThreads"), 5);
			// The caller's bag is stored wrapped, and every later read and write in this class
			// goes through the wrapper.
			this.Initialize(PropertyBagWrapper.Wrap(properties));
		}
		private void Initialize(IPropertyBag properties)
		{
			this.properties = properties;
			// Charset defaults to "utf-8". OverrideCharset, false by default, makes
			// HttpResponseHandler skip both Content-Type parsing and byte detection and always
			// decode with this charset.
			this.charset = ResponseDecoder.Coalesce(this.properties.Get("charset"), "utf-8");
			this.overrideCharset = ResponseDecoder.ToBool(this.properties.Get("OverrideCharset"), false);
			try
			{
				this.ParseLocation(this.uri);
			}
			catch (Exception innerException)
			{
				// Any failure while parsing, including the exceptions ParseLocation throws itself,
				// is rethrown as the storage exception built by ConnectionStringParser.
				throw ConnectionStringParser.ToStorageException(innerException);
			}
		}
		private void ParseLocation(string location)
		{
			S3Connection activeConnection = (S3Connection)this.context.GetValue("connection");
			// The detected kind selects exactly one branch below; a kind none of them names is
			// handled by ParseCloudConnection at the end.
			this.storageKind = ConnectionTypeRegistry.DetectConnectionType(location, activeConnection);
			bool flag = this.storageKind == ResultKind.Ftp || this.storageKind == ResultKind.Ftps;
			if (flag)
			{
				// The FTP and SFTP parsers return their own dictionary, which replaces the initial
				// one; remotePath stays "" here and is built only by the tail from "remotepath"
				// and "remotefile".
				this.remoteValues = ConnectionStringParser.ParseFtpConnection(location);
			}
			else
			{
				flag = (this.storageKind == ResultKind.WebHdfs || this.storageKind == ResultKind.WebHdfsSecure);
				if (flag)
				{
					// The WebHDFS parser returns the base URL at index 0 and the path at index 1;
					// the path is set directly rather than through the "remotepath" key.
					string[] array = ConnectionStringParser.ParseWebHdfsConnection(location);
					this.remoteValues = new MessageDictionary<string, string>();
					this.remoteValues.Put("baseUrl", array[0]);
					this.remotePath = array[1];
				}
				else
				{
					flag = (this.storageKind == ResultKind.Sftp);
					if (flag)
					{
						this.remoteValues = ConnectionStringParser.ParseSftpConnection(location);
					}
					else
					{
						flag = (this.storageKind == ResultKind.Smb || this.storageKind == ResultKind.Unc);
						if (flag)
						{
							// SMB and UNC locations are validated and then used whole as the
							// remote path, with an empty remote-value map.
							ResponseDecoder.ValidatePath(this.uri);
							this.remoteValues = new MessageDictionary<string, string>();
							this.remotePath = this.uri;
						}
						else
						{
							flag = (this.storageKind == ResultKind.LocalFile);
							if (flag)
							{
								// Local paths keep their leading separator, because the tail
								// strips it only for non-local kinds; remoteValues stays the
								// initial empty map.
								this.uri = ConnectionStringParser.NormalizePathSeparator(this.uri);
								this.remotePath = this.uri;
							}
							else
							{
								flag = (this.storageKind == ResultKind.Stream);
								if (flag)
								{
									// The input stream is opened once per connection and cached
									// under "STREAM", so later settings on the same connection
									// reuse it instead of reopening; the remote path stays "".
									ConnectionCache cache = activeConnection.GetCache();
									FileSink sink = (FileSink)cache.Get("STREAM");
									flag = (sink == null);
									if (flag)
									{
										// Input files are tried in order and the first that
										// FileStreamFactory opens is kept; the buffer is
										// RowScanDepth × 2048 bytes, so the default 1000 gives
										// 2,048,000. If none opens, stream stays null and nothing
										// is cached.
										int num = ResponseDecoder.ToInt(this.GetProperty("RowScanDepth"), 1000);
										StringCollection<string> files = activeConnection.GetInputFiles();
										ListItemEnumerator<string> enumerator = files.GetItemEnumerator();
										try
										{
											while (enumerator.MoveNext())
											{
												string text = enumerator.Current;
												sink = FileStreamFactory.Open(activeConnection.ResolvePath(text), false, num * 2048);
												flag = (sink != null);
												if (flag)
												{
													cache.Put("STREAM", sink);
													break;
												}
											}
										}
										finally
										{
											if (enumerator != null)
											{
												((IDisposable)enumerator).Dispose();
											}
										}
									}
									this.stream = sink;
								}
								else
								{
									flag = (this.storageKind == ResultKind.AzureDataLakeGen1);
									if (flag)
									{
										RegexMatcher matcher = new RegexMatcher("adl:\\/\\/([a-zA-Z0-9]+)\\.azuredatalakestore.net@");
										string account = matcher.Match(location).HasCurrent() ? matcher.Match(location).GetGroupValue(1) : this.properties.Get("account");
										flag = ResponseDecoder.IsNullOrEmpty(account);
										if (!flag)
										{
											this.properties.Set("account", account);
										}
										else
										{
											throw new FlattenException("", "You must specify an account by specifying it in the AzureAccount connection property or in the URI like (adl://Account.azuredatalakestore.net/PathToDirectoryOrFile;)");
										}
										// Gen1 sets the remote path directly from the URI and adds
										// nothing to remoteValues.
										this.remotePath = UriHelper.GetAdlPath(location);
									}
									else
									{
										flag = (this.storageKind == ResultKind.AzureDataLakeGen2Blob || this.storageKind == ResultKind.AzureDataLakeGen2Dfs);
										if (flag)
										{
											string fileSystem = "";
											string gen2Account = this.properties.Get("account");
											string environment = this.properties.Get("AzureEnvironment");
											RegexMatcher fullMatcher = new RegexMatcher("abfs[s]{0,1}:\\/\\/([a-z0-9-]+)@([a-z0-9]+)\\.dfs\\.core\\.windows\\.net(\\/.*){0,1}");
											RegexMatcher shortMatcher = new RegexMatcher("abfs[s]{0,1}:\\/\\/([a-z0-9-]+)(\\/.*){0,1}");
											bool matched = fullMatcher.IsMatch(location);
											if (matched)
											{
												MatchReader match = fullMatcher.Match(location);
												fileSystem = match.GetGroupValue(1);
												gen2Account = match.GetGroupValue(2);
												this.remotePath = match.GetGroupValue(3);
											}
											else
											{
												matched = shortMatcher.IsMatch(location);
												if (matched)
												{
													MatchReader match = shortMatcher.Match(location);
													fileSystem = match.GetGroupValue(1);
													this.remotePath = match.GetGroupValue(2);
												}
											}
											// Both checks run after matching, so a URI that fits
											// neither pattern fails here on the empty file system.
											matched = ResponseDecoder.IsNullOrEmpty(fileSystem);
											if (matched)
											{
												throw new TypeDetectionException("Please specify the filesystem for the URI (e.g. abfss://myfilesystem/myuri)");
											}
											matched = ResponseDecoder.IsNullOrEmpty(gen2Account);
											if (matched)
											{
												throw new TypeDetectionException("The AzureAccount connection property is required for connecting to Azure Data Lake Gen2 storage.");
											}
											// These puts go into the field's initial dictionary,
											// since this branch never replaces it.
											this.remoteValues.Put("ADLGen2FileSystem", fileSystem);
											this.remoteValues.Put("ADLGen2Account", gen2Account);
											this.remoteValues.Put("ADLGen2Domain", AzureUrlHelper.BuildEndpoint(location, gen2Account, environment));
										}
										else
										{
											flag = (this.storageKind == ResultKind.AmazonS3 || this.storageKind == ResultKind.GoogleCloudStorage || this.storageKind == ResultKind.DigitalOceanSpaces || this.storageKind == ResultKind.AzureBlob || this.storageKind == ResultKind.Wasabi || this.storageKind == ResultKind.IbmCloudObjectStorage);
											if (flag)
											{
												string bucketUri = UriHelper.GetBucketUri(location);
												string prefix = ConnectionTypeRegistry.GetPrefix(this.storageKind);
												string bucketName = PathMatch.SubstringFrom(bucketUri, prefix.Length);
												flag = ResponseDecoder.IsNullOrEmpty(bucketName);
												if (flag)
												{
													throw new TypeDetectionException("The bucket name is required for connecting to storage.");
												}
												flag = bucketName.EndsWith("/");
												if (flag)
												{
													bucketName = PathMatch.SubstringRange(bucketName, 0, bucketName.Length - 1);
												}
												this.remoteValues.Put("BucketName", bucketName);
												string remotePathPart = "";
												// Everything after the bucket URI becomes
												// "remotepath", which the tail appends to the remote
												// path; when the bucket URI is as long as the
												// location the value is "".
												flag = (bucketUri.Length <= location.Length);
												if (flag)
												{
													remotePathPart = PathMatch.SubstringFrom(location, bucketUri.Length);
												}
												this.remoteValues.Put("remotepath", remotePathPart);
											}
											else
											{
												// Kinds not named above are parsed generically, and
												// the result replaces remoteValues.
												this.remoteValues = ConnectionStringParser.ParseCloudConnection(this.storageKind, location);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// The final remote path is remotePath + "remotepath" + "remotefile", in that order,
			// for whichever keys the branch left in remoteValues.
			flag = this.remoteValues.ContainsKey("remotepath");
			if (flag)
			{
				this.remotePath += this.remoteValues.Get("remotepath");
			}
			flag = this.remoteValues.ContainsKey("remotefile");
			if (flag)
			{
				this.remotePath += this.remoteValues.Get("remotefile");
			}
			// One leading "/" or platform separator is dropped for every kind but LocalFile, so
			// "/dir/a" becomes "dir/a"; only one character goes, so "//dir" becomes "/dir".
			bool startsWithSeparator = this.remotePath.StartsWith("/") || this.remotePath.StartsWith(PathInfo.GetSeparator());
			flag = (this.storageKind != ResultKind.LocalFile && startsWithSeparator);
			if (flag)
			{
				this.remotePath = PathMatch.SubstringFrom(this.remotePath, 1);
			}
		}
		public void SetProperty(string name, string value)
		{
			this.properties.Set(name, value);
		}
		public string GetProperty(string name)
		{
			string result = this.properties.Get(name);
			return result;
		}
		public string GetStringWithDefault(string name, int defaultValue)
		{
			string result = this.properties.GetStringOrDefault(name, defaultValue);
			return result;
		}
		public string GetPropertyOr(string name, string defaultValue)
		{
			// Returns defaultValue when Coalesce finds no property value.
			string result = ResponseDecoder.Coalesce(this.GetProperty(name), defaultValue);
			return result;
		}
		public int GetPropertyInt(string name)
		{
			int result = this.properties.GetInt(name);
			return result;
		}
		public int GetIntPropertyOr(string name, int defaultValue)
		{
			int result = ResponseDecoder.ToInt(this.properties.Get(name), defaultValue);
			return result;
		}
		public string GetRemoteValue(string key)
		{
			string result = this.remoteValues.Get(key);
			return result;
		}
		public string GetRemoteValueOr(string key, string defaultValue)
		{
			string result = ResponseDecoder.Coalesce(this.remoteValues.Get(key), defaultValue);
			return result;
		}
		public string GetConnectionProperty(string name)
		{
			string result = this.connection.GetProperty(name);
			return result;
		}
		public S3Connection GetConnection()
		{
			S3Connection result = this.connection;
			return result;
		}
		public StringCollection<string> GetRemoteKeys()
		{
			// The keys are copied into a new list on each call, so changing the returned list does
			// not touch remoteValues.
			KeyEnumerator keys = this.remoteValues.GetKeyEnumerator();
			StringCollection<string> list = new StringCollection<string>();
			while (keys.MoveNext())
			{
				list.Add((string)keys.GetCurrent());
			}
			StringCollection<string> result = list;
			return result;
		}
		public string GetCharset()
		{
			string result = this.charset;
			return result;
		}
		public bool IsOverrideCharset()
		{
			bool result = this.overrideCharset;
			return result;
		}
		public ResultKind GetStorageKind()
		{
			ResultKind result = this.storageKind;
			return result;
		}
		public string GetRemotePath()
		{
			string result = this.remotePath;
			return result;
		}
		public FileSink GetStream()
		{
			// Null unless the kind is Stream and an input file could be opened or was already
			// cached.
			FileSink result = this.stream;
			return result;
		}
		public IJsonStreamSink GetWriter()
		{
			IJsonStreamSink result = this.writer;
			return result;
		}
		public FileSink GetOutput()
		{
			FileSink result = this.output;
			return result;
		}
		public void SetOutput(FileSink output)
		{
			// HttpResponseHandler copies the output sink in its constructor, so it must be set
			// here before the handler is built, or given to the handler later through its
			// SetOutputStream.
			this.output = output;
		}
		public IActionContext GetContext()
		{
			IActionContext result = this.context;
			return result;
		}
		public CancellationFlag GetCancellation()
		{
			CancellationFlag result = this.cancellation;
			return result;
		}
		public IPropertyBag GetProperties()
		{
			IPropertyBag result = this.properties;
			return result;
		}
		public ExecutionLogger GetConnectionPool()
		{
			ExecutionLogger result = this.logger;
			return result;
		}
		public int GetMaxThreads()
		{
			int result = this.maxThreads;
			return result;
		}
		private readonly CancellationFlag cancellation;
		private readonly IActionContext context;
		private readonly S3Connection connection;
		private readonly ExecutionLogger logger;
		private string uri;
		private ResultKind storageKind;
		private string charset;
		private string remotePath = "";
		private MessageDictionary<string, string> remoteValues = new MessageDictionary<string, string>();
		private bool overrideCharset;
		private FileSink stream = null;
		private IPropertyBag properties;
		private IJsonStreamSink writer;
		private FileSink output;
		private int maxThreads;
	}
}
