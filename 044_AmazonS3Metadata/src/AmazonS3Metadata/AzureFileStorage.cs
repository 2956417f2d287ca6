/*
 * Exposes an Azure file share through the common storage interface. Paths of the form share/rest
 * are split into the share name and the path inside it. The file client is configured once at
 * construction from the connection settings. Reads download a file with the response handler
 * attached as listener, and listings page through one directory. Deleting reports false, and copy,
 * move and writes are rejected with an exception.
 */
using System;
using System.IO;

namespace AmazonS3Metadata
{
	internal class AzureFileStorage : RequestExecution, IStorageResource
	{
		private AzureFileConnection connection;

		private readonly ConnectionSettings settings;

		private readonly HttpResponseHandler responseHandler;

		public AzureFileStorage(ConnectionSettings settings, HttpResponseHandler responseHandler)
		{
			this.settings = settings;
			this.responseHandler = responseHandler;
			this.Configure(settings);
		}

		public void Upload(ConnectionContext context)
		{
			// For "docs/a/b.txt" the share is "docs" and the file path "a/b.txt". A path with no
			// slash gives null for both, so the check below throws.
			string share = AzureFileStorage.SplitPath(context.GetPath(), true);
			string filePath = AzureFileStorage.SplitPath(context.GetPath(), false);
			bool flag = !StringUtils.IsNullOrEmpty(filePath);
			if (!flag)
			{
				throw new TypeDetectionException("Could not find resource path!");
			}
			// Share and listener are set before DownloadFile so the request targets the right
			// share and its events reach the response handler.
			this.connection.SetShare(share);
			this.connection.SetListener(this.responseHandler);
			this.connection.DownloadFile(filePath);
		}

		public EntryList ListEntries(ConnectionContext context)
		{
			string share = AzureFileStorage.SplitPath(context.GetPath(), true);
			string directory = AzureFileStorage.SplitPath(context.GetPath(), false);
			this.connection.SetShare(share);
			string basePath = context.GetPath();
			// basePath gets a trailing slash so each child path is basePath plus the entry name:
			// "docs/a" plus "x.txt" gives "docs/a/x.txt".
			bool flag = !basePath.EndsWith("/");
			if (flag)
			{
				basePath += "/";
			}
			EntryList entries = ConnectionStringParser.CreateFilterFromSettings(this.settings);
			try
			{
				do
				{
					// Repeats the listing while the connection reports a non-empty next marker.
					// Entries with empty names are skipped, a missing modification time becomes
					// -1, and entry type 0 is passed as true in the fourth argument.
					this.connection.ListDirectory(directory);
					for (int i = 0; i < this.connection.GetEntryCount(); i++)
					{
						string name = this.connection.GetEntryName(i);
						flag = !StringUtils.IsNullOrEmpty(name);
						if (flag)
						{
							long lastModified = (!StringUtils.IsNullOrEmpty(this.connection.GetEntryLastModified(i))) ? DateParser.Parse(this.connection.GetEntryLastModified(i)).ToEpochMillis() : ((long)(-1));
							entries.Add(new ConnectionContext(this.settings.GetStorageKind(), basePath + name, name, this.connection.GetEntryType(i) == 0, lastModified));
						}
					}
					flag = !StringUtils.IsNullOrEmpty(this.connection.GetNextMarker());
				}
				while (flag);
			}
			catch (Exception ex)
			{
				ConnectionStringParser.LogError(this.settings.GetConnectionPool(), ex);
				// A ResourceNotFound error is logged and swallowed, and the entries collected so
				// far, possibly none, are returned. Any other failure is wrapped in
				// TypeDetectionException.
				flag = StringUtils.GetMessage(ex).Contains("ResourceNotFound");
				if (!flag)
				{
					throw new TypeDetectionException(ex);
				}
			}
			return entries;
		}

		public void Close()
		{
			bool flag = this.responseHandler != null;
			if (flag)
			{
				this.responseHandler.Abort();
			}
			this.connection.Interrupt();
		}

		public bool TryDelete(ConnectionContext context)
		{
			// No deletion is attempted; the result is always false.
			bool result = false;
			return result;
		}

		public void Copy(ConnectionContext source, ConnectionContext destination)
		{
			throw new TypeDetectionException("The 'COPY' operation is not supported for this storage.");
		}

		public void Move(ConnectionContext source, ConnectionContext destination)
		{
			throw new TypeDetectionException("The 'MOVE' operation is not supported for this storage.");
		}

		public void WriteStream(ConnectionContext context, IContentStream stream)
		{
			throw new TypeDetectionException("The 'UPLOAD' operation is not supported for this storage.");
		}

		public void Dispose()
		{
			bool flag = this.responseHandler != null;
			if (flag)
			{
				this.responseHandler.Finish();
			}
			this.connection.Dispose();
		}

		public static ResultKind[] GetCapabilities()
		{
			return new ResultKind[]
			{
				ResultKind.AzureFile
			};
		}

		private void Configure(ConnectionSettings settings)
		{
			this.connection = new AzureFileConnection(settings);
			this.connection.Config("FollowRedirects=1");
			// Timeout is parsed with 60 as the fallback, and keep-alive defaults to on.
			this.connection.SetTimeout(StringUtils.ParseInt(this.settings.GetConnectionProperty("Timeout"), 60));
			this.connection.Config("KeepAlive=" + StringUtils.BoolToString(StringUtils.ParseBool(settings.GetConnectionProperty("UseHTTPKeepAlive"), true)));
			this.connection.Config("TransferredDataLimit=10000000");
			string account = this.settings.GetConnectionProperty("AzureStorageAccount");
			string accessKey = this.settings.GetConnectionProperty("AzureAccessKey");
			string sharedAccessSignature = this.settings.GetConnectionProperty("AzureSharedAccessSignature");
			bool flag = !StringUtils.IsNullOrEmpty(account);
			if (!flag)
			{
				throw new TypeDetectionException("AzureStorageAccount is required to connect to Azure File Storage.");
			}
			this.connection.SetAccount(account);
			// An access key takes precedence over a shared access signature. It is decoded only to
			// check that it is valid Base64; the original string is what gets set. Without either
			// value, configuration fails.
			flag = !StringUtils.IsNullOrEmpty(accessKey);
			if (flag)
			{
				try
				{
					StringUtils.FromBase64(accessKey);
				}
				catch (Exception)
				{
					throw new TypeDetectionException("The provided AzureAccessKey is not a valid Base-64 string.");
				}
				this.connection.SetAccessKey(accessKey);
			}
			else
			{
				flag = !StringUtils.IsNullOrEmpty(sharedAccessSignature);
				if (!flag)
				{
					throw new TypeDetectionException("One of the following properties is required to authenticate with Azure Blob Storage: \r\nAzureAccessKey\r\nAzureSharedAccessSignature");
				}
				this.connection.Config("SharedAccessSignature=" + sharedAccessSignature);
			}
			// Endpoint, proxy, firewall, SSL and header settings are applied last, once the
			// account and credentials are in place.
			AzureFileStorage.SetEndpoint(this.connection, settings);
			ConnectionConfigurator.ApplyProxySettings(this.connection, settings);
			ConnectionConfigurator.ApplyFirewallSettings((ConnectionConfigurator.IFirewallConfigurable)this.connection, settings);
			ConnectionConfigurator.ApplySslSettings(this.connection, settings);
			ConnectionConfigurator.ApplyHeaderSettings((ConnectionConfigurator.IHeaderConfigurable)this.connection, settings);
		}

		private static string SplitPath(string path, bool share)
		{
			string result = null;
			// Splits at the first slash. It returns null when there is no slash, and it throws
			// when the share part is empty, as for "/a/b".
			int index = path.IndexOf("/");
			bool flag = index != -1;
			if (flag)
			{
				flag = share;
				if (flag)
				{
					result = PathMatch.Substring(path, 0, index);
					flag = !StringUtils.IsNullOrEmpty(result);
					if (!flag)
					{
						throw new TypeDetectionException("Could not find Azure file share!");
					}
				}
				else
				{
					result = PathMatch.SubstringFrom(path, index + 1);
				}
			}
			return result;
		}

		private static void SetEndpoint(AzureFileConnection connection, ConnectionSettings settings)
		{
			// AzureEnvironment defaults to GLOBAL, and all comparisons ignore case. USGOVT and
			// USGOVTDOD share one suffix, and GERMANY and CHINA each have their own. Any other
			// value gets the global suffix.
			string environment = StringUtils.Coalesce(settings.GetProperty("AzureEnvironment"), "GLOBAL");
			string endpoint = ".core.windows.net";
			bool flag = StringUtils.EqualsIgnoreCase(environment, "USGOVT") || StringUtils.EqualsIgnoreCase(environment, "USGOVTDOD");
			if (flag)
			{
				endpoint = ".core.usgovcloudapi.net";
			}
			else
			{
				flag = StringUtils.EqualsIgnoreCase(environment, "GERMANY");
				if (flag)
				{
					endpoint = ".core.cloudapi.de";
				}
				else
				{
					flag = StringUtils.EqualsIgnoreCase(environment, "CHINA");
					if (flag)
					{
						endpoint = ".core.chinacloudapi.cn";
					}
				}
			}
			connection.Config("Endpoint=" + endpoint);
		}
	}
}
