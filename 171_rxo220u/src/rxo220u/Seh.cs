/*
 * Holds the state for one storage URI. It pulls the cancellation token and connection out of the
 * context, reads the charset, override and thread settings, and then classifies and parses the URI
 * once during construction. ParseUri picks a type with SeM.d and fills uriParts with the pieces
 * that type needs, such as host and port, bucket, Data Lake file system and account, or query
 * parameters. It also derives remotePath. The other public methods only read or replace this
 * state. Properties must be stored before parsing because some branches read or write them.
 */
using System;
using static rxo220u.pO;

using CancellationToken = rxo220u.WhJ;

namespace rxo220u
{
	internal class Seh
	{
		private readonly CancellationToken cancellation;
		private readonly cef context;
		private readonly tB connection;
		private readonly Ou logger; // Logger

		private string uri;
		private Sec connectionType;
		private string charset;
		private bool overrideCharset;
		private int maxThreads;
		private cOA properties;
		private Sf source;

		/// <summary>
		/// Starts with the branch's own value, then gets any "remotepath" and "remotefile" parts
		/// appended; it stays "" if none apply.
		/// </summary>
		private string remotePath = "";
		private clp<string, string> uriParts = new clp<string, string>();
		/// <summary>
		/// stream is found while parsing a STREAM_INSTANCE URI. currentStream is set only through
		/// Y(SMS) and is independent of it.
		/// </summary>
		private SMS stream = null;
		private SMS currentStream = null;

		/// <summary>
		/// Reads "URI" from the properties as passed in, before JlO.h is applied to them.
		/// </summary>
		public Seh(cef context, cOA properties) : this(context, properties, properties.MH("URI")) { }

		public Seh(cef context, cOA properties, string uri)
		{
			this.uri = uri;
			this.context = context;
			cancellation = (CancellationToken)context.kX("cancellation");
			connection = (tB)context.kX("connection");
			logger = connection.IH();
			maxThreads = Qw(connection.DJ("MaxThreads"), 5);
			Initialize(JlO.h(properties));
		}

		private void Initialize(cOA settings)
		{
			properties = settings;
			charset = Qf(properties.MH("charset"), "utf-8");
			overrideCharset = QH(properties.MH("OverrideCharset"), false);
			// Any parse failure goes through Sen.w, which returns an Af unchanged and maps other
			// exceptions by message text.
			try
			{
				this.ParseUri(uri);
			}
			catch (Exception ex)
			{
				throw Sen.w(ex);
			}
		} // Initialize

		private void ParseUri(string value)
		{
			tB conn = (tB)context.kX("connection");
			connectionType = SeM.d(value, (Xl)conn);
			if (connectionType == Sec.FTP_INSTANCE || connectionType == Sec.FTPS_INSTANCE)
			{
				uriParts = Sen.q(value);
			}
			else if (connectionType == Sec.WEBHDFS_INSTANCE || connectionType == Sec.WEBHDFS_SECURE_INSTANCE)
			{
				string[] hdfsParts = Sen.f(value);
				uriParts = new clp<string, string>();
				uriParts.HJ("baseUrl", hdfsParts[0]);
				remotePath = hdfsParts[1];
			}
			else if (connectionType == Sec.SFTP_INSTANCE)
			{
				uriParts = Sen.l(value);
			}
			else if (connectionType == Sec.HTTP_INSTANCE || connectionType == Sec.HTTPS_INSTANCE)
			{
				Wj(uri);
				uriParts = new clp<string, string>();
				remotePath = uri;
			}
			else if (connectionType == Sec.FILE_INSTANCE)
			{
				uri = Sen.R(uri);
				remotePath = uri;
			}
			else if (connectionType == Sec.STREAM_INSTANCE)
			{
				// The stream is cached in the connection's ON() settings under "STREAM", so later
				// sessions skip the search. Otherwise each name from ID() is tried in order and
				// the first non-null SMp.R result is cached. The last argument is RowScanDepth ×
				// 2048, which is 2,048,000 with the fallback of 1000.
				JJu settings = conn.ON();
				SMS found = (SMS)settings.aM("STREAM");
				if (found == null)
				{
					int rowScanDepth = Qw(this.K("RowScanDepth"), 1000);
					JQl<string> names = conn.ID();
					cue<string> enumerator = names.U();
					try
					{
						while (enumerator.MoveNext())
						{
							string name = enumerator.Current;
							found = SMp.R(conn.Y(name), false, rowScanDepth * 2048);
							if (found != null)
							{
								settings.Dt("STREAM", found);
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
				stream = found;
			}
			else if (connectionType == Sec.AZUREDATALAKE_INSTANCE)
			{
				// The account comes from the pattern's host capture when it matches, and from the
				// "account" property otherwise. It is written back so later property reads see it.
				pB accountPattern = new pB("adl:\\/\\/([a-zA-Z0-9]+)\\.azuredatalakestore.net@");
				string account = accountPattern.T(value).V() ? accountPattern.T(value).m(1) : properties.MH("account");
				if (!YF(account))
				{
					properties.NI("account", account);
				}
				else
				{
					throw new Af("", "You must specify an account by specifying it in the AzureAccount connection property or in the URI like (adl://Account.azuredatalakestore.net/PathToDirectoryOrFile;)");
				}
				remotePath = SRJ.K(value);
			}
			else if (connectionType == Sec.AZUREDATALAKE_GEN2_INSTANCE || connectionType == Sec.AZUREDATALAKE_GEN2_SSL_INSTANCE)
			{
				string fileSystem = "";
				string account = properties.MH("account");
				string environment = properties.MH("AzureEnvironment");
				pB fullPattern = new pB("abfs[s]{0,1}:\\/\\/([a-z0-9-]+)@([a-z0-9]+)\\.dfs\\.core\\.windows\\.net(\\/.*){0,1}");
				pB shortPattern = new pB("abfs[s]{0,1}:\\/\\/([a-z0-9-]+)(\\/.*){0,1}");
				if (fullPattern.G(value))
				{
					pc match = fullPattern.T(value);
					fileSystem = match.m(1);
					account = match.m(2);
					remotePath = match.m(3);
				}
				else if (shortPattern.G(value))
				{
					pc match = shortPattern.T(value);
					fileSystem = match.m(1);
					remotePath = match.m(2);
				}
				if (YF(fileSystem))
				{
					throw new pS("Please specify the filesystem for the URI (e.g. abfss://myfilesystem/myuri)");
				}
				if (YF(account))
				{
					throw new pS("The AzureAccount connection property is required for connecting to Azure Data Lake Gen2 storage.");
				}
				uriParts.HJ("ADLGen2FileSystem", fileSystem);
				uriParts.HJ("ADLGen2Account", account);
				uriParts.HJ("ADLGen2Domain", StW.i(value, account, environment));
			}
			else if (connectionType == Sec.WASABI_NATIVE_CONNECTION || connectionType == Sec.ORACLE_NATIVE_CONNECTION
				|| connectionType == Sec.S3_COMPATIBLE_NATIVE_CONNECTION || connectionType == Sec.AMAZON_SIMPLE_STORAGE_SERVICE_NATIVE_CONNECTION
				|| connectionType == Sec.GOOGLE_STORAGE_NATIVE_CONNECTION || connectionType == Sec.IBM_OBJECT_STORAGE)
			{
				// The bucket is the part of SRJ.m's root after the scheme prefix, minus one
				// trailing "/". Whatever follows the root in value becomes "remotepath".
				string root = SRJ.m(value);
				string prefix = SeM.Y(connectionType);
				string bucket = cuZ.l(root, prefix.Length);
				if (YF(bucket))
				{
					throw new pS("The bucket name is required for connecting to storage.");
				}
				if (bucket.EndsWith("/"))
				{
					bucket = cuZ.m(bucket, 0, bucket.Length - 1);
				}
				uriParts.HJ("BucketName", bucket);
				string path = "";
				if (root.Length <= value.Length)
				{
					path = cuZ.l(value, root.Length);
				}
				uriParts.HJ("remotepath", path);
			}
			else
			{
				// The remaining types, NONE included, use the generic path-and-query parser.
				uriParts = Sen.q(connectionType, value);
			}

			// The folder is appended before the file, so "dir/" and "a.csv" give "dir/a.csv" after
			// any branch prefix.
			if (uriParts.ContainsKey("remotepath"))
			{
				remotePath += uriParts.m("remotepath");
			}

			if (uriParts.ContainsKey("remotefile"))
			{
				remotePath += uriParts.m("remotefile");
			}

			// Remote types lose one leading separator so their paths are relative. FILE_INSTANCE
			// keeps it, so an absolute path like "/home/x" survives.
			bool startsWithSeparator = remotePath.StartsWith("/") || remotePath.StartsWith(cuB.Y());
			if (connectionType != Sec.FILE_INSTANCE && startsWithSeparator)
			{
				remotePath = cuZ.l(remotePath, 1);
			}
		} // ParseUri

		public void b(string name, string value)
		{
			properties.NI(name, value);
		} // b

		public string K(string name)
		{
			string value = properties.MH(name);
			return value;
		} // K

		public string j(string name, int index)
		{
			string value = properties.ND(name, index);
			return value;
		} // j

		public string Y(string name, string defaultValue)
		{
			string value = Qf(K(name), defaultValue);
			return value;
		} // Y

		public int O(string name)
		{
			int value = properties.My(name);
			return value;
		} // O

		public int h(string name, int defaultValue)
		{
			int value = Qw(properties.MH(name), defaultValue);
			return value;
		} // h

		/// <summary>
		/// Which keys exist depends on the type, for example "host", "port", "BucketName" or
		/// "ADLGen2Account".
		/// </summary>
		public string w(string key)
		{
			string value = uriParts.m(key);
			return value;
		} // w

		public string A(string key, string defaultValue)
		{
			string value = Qf(uriParts.m(key), defaultValue);
			return value;
		} // A

		public string U(string name)
		{
			string value = connection.DJ(name);
			return value;
		} // U

		public tB K()
		{
			tB value = connection;
			return value;
		}

		public JQl<string> G()
		{
			cuV keys = uriParts.U();
			JQl<string> result = new JQl<string>();
			while (keys.Ft())
			{
				result.Add((string)keys.FB());
			}
			JQl<string> names;
			return names = result;
		} // G

		public string i()
		{
			string value = charset;
			return value;
		} // i

		public bool m()
		{
			bool value = overrideCharset;
			return value;
		} // m

		public Sec Y()
		{
			Sec value = connectionType;
			return value;
		} // Y

		public string T()
		{
			string value = remotePath;
			return value;
		} // T

		public SMS E()
		{
			SMS value = stream;
			return value;
		} // E

		public Sf f()
		{
			Sf value = source;
			return value;
		} // f

		public SMS V()
		{
			SMS value = this.currentStream;
			return value;
		} // V

		public void Y(SMS value)
		{
			this.currentStream = value;
		} // Y

		public cef x()
		{
			cef value = context;
			return value;
		} // x

		public CancellationToken S()
		{
			CancellationToken value = cancellation;
			return value;
		} // S

		public cOA j()
		{
			cOA value = properties;
			return value;
		} // j

		public Ou R()
		{
			Ou value = logger;
			return value;
		} // R

		public int b()
		{
			int value = maxThreads;
			return value;
		} // b
	} // Seh
}
