/*
 * Runs remote storage operations through whichever provider client serviceProvider selects, and
 * holds the shared settings that are pushed into that client before each operation. An operation
 * goes through RunAction. RunAction refuses to start while another action is running, records the
 * action in currentAction, and calls PrepareProvider to create the client on first use and load
 * the current settings into it. It then dispatches to the per-action method, which resolves
 * remoteFile or its argument against remoteDirectory and calls the matching client. GetSetting
 * handles a few named options itself and forwards any other option to the current provider's
 * client, created the same lazy way. Callbacks routed through QueueFile and the Raise/Report/Send
 * methods reach the owner's IStatusLog through the On* forwarders, and listing results are kept in
 * listedFiles.
 */
namespace DataProvider
{
	/// <summary>
	/// Every On* method here forwards to statusLog when it is set. The public QueueFile,
	/// ForwardProgress, LogMessage, RaiseNotification, ReportProgress, RaiseData, RaiseStatus,
	/// RaiseState and SendBytes methods route into those On* methods. Each host built in GetSetting
	/// and PrepareProvider is constructed with this instance.
	/// </summary>
	internal sealed class TransferClient : ComponentBase, IStatusLog, IChunkSink
	{
		/// <summary>
		/// Set through the AllowTransferEventOnly option. When it is true, DownloadRemoteFile skips
		/// its 611 check for a missing local file and output stream, and SendBytes calls NB() on
		/// the current client before forwarding the chunk.
		/// </summary>
		private bool transferEventOnly;

		/// <summary>
		/// Filled by SetTimeout. PrepareProvider passes it to the SetEncryptionAlgorithm of
		/// whichever client it prepares, and Reset puts it back to 0.
		/// </summary>
		private int encryptionAlgorithm;

		/// <summary>
		/// Passed as ignore_case to MatchesMask when QueueFile filters listed names against
		/// remoteFile. Reset sets it to true, so matching ignores case unless the
		/// IgnoreFileMaskCasing option turns that off.
		/// </summary>
		private bool ignoreMaskCase;

		/// <summary>
		/// Read only by the provider 1 branch of UploadRemoteFile. When an existing item would be
		/// overwritten, true keeps it and uploads through SetPassword instead of deleting it first.
		/// </summary>
		private bool newVersionOnOverwrite;

		/// <summary>
		/// Pushed to every client through SetOverwrite. DownloadRemoteFile also reads it to guard
		/// an existing local file, and UploadRemoteFile reads it to decide whether to probe for an
		/// existing remote item.
		/// </summary>
		private bool overwrite;

		/// <summary>
		/// Read by ListRemoteDirectory. Providers 6, 12, 9, 13 and 14 receive it as an argument.
		/// For 0, 8 and 7, false passes "/" to o and true skips that call.
		/// </summary>
		protected internal bool recursiveDirList;

		/// <summary>
		/// Selects the branch in every provider switch. The handled values are 0 to 4 and 6 to 14.
		/// Any other value, 5 included, makes PrepareProvider throw 601, makes GetSetting fall back
		/// to base.GetSetting, and makes Close and SendBytes do nothing.
		/// </summary>
		private int serviceProvider;

		/// <summary>
		/// Reset sets it to 0. PrepareProvider pushes it to the client, and DownloadRemoteFile's
		/// local-file checks depend on whether it is 0 or greater. Every UploadRemoteFile branch
		/// calls SetStartByte(0L) on its client afterwards, so uploads never use this value.
		/// </summary>
		private System.Int64 startByte;

		/// <summary>
		/// One client field per provider value, in the same order as the switch cases (0, 6, 11,
		/// 12, 1, 8, 2, 3, 9, 10, 13, 14, 4, 7). Each is created together with its host on first
		/// need, by GetSetting or PrepareProvider, and dropped by Reset.
		/// </summary>
		private WrappedStorageProvider amazonS3Client;

		private AzureBlobTransfer azureBlobClient;

		private AzureFileTransfer azureFileClient;

		private BackblazeTransfer backblazeClient;

		private VirtualFileSystem virtualFileSystem;

		private StorageClassAwareProvider digitalOceanClient;

		private TransferSession2 transferSession;

		private DfsPathCache googleDriveClient;

		private GoogleCloudFileOperations cloudFileOperations;

		private HadoopFileSystem hadoopFileSystem;

		private IbmCloudStorage ibmStorage;

		private LinodeFileOperations linodeOperations;

		private OneDriveFolderCursor folderCursor;

		private WasabiStorage wasabiStorage;

		/// <summary>
		/// 0 means idle. RunAction stores the action code (1 MakeRemoteDirectory, 2
		/// RemoveRemoteDirectory, 3 UploadRemoteFile, 4 DownloadRemoteFile, 5 RenameRemoteFile, 6
		/// DeleteRemoteFile, 7 ListRemoteDirectory, 8 MoveRemoteFile) and restores 0 in a finally
		/// block. CheckNotBusy and QueueFile read it.
		/// </summary>
		private int currentAction;

		/// <summary>
		/// Created once in the constructor, and Reset leaves it alone. ApplyFirewall compares it
		/// with the client's Ns() and hands it to vj when they differ.
		/// </summary>
		private ClearRequest firewallSettings;

		/// <summary>
		/// Created once in the constructor and never replaced by Reset. PrepareProvider passes it
		/// to each prepared client through pM.
		/// </summary>
		private ProxyConfig proxyConfig;

		/// <summary>
		/// Null until SetProxySettings is called. Reset does not clear it, and PrepareProvider
		/// passes whatever it holds to the client's cc.
		/// </summary>
		private CertStoreSettings proxySettings;

		/// <summary>
		/// Passed to the client's vM on every preparation. Reset does not touch it, and it is null
		/// unless assigned.
		/// </summary>
		private CertStoreSettings serverCertSettings;

		/// <summary>
		/// Overwritten on every PrepareProvider call with the NB() result of the client just
		/// prepared, so it follows the last provider used.
		/// </summary>
		private CertStoreSettings channelSettings;

		/// <summary>
		/// Set by SetLogLevel, passed to the client's SZ during preparation, and reset to 0 by
		/// Reset.
		/// </summary>
		private int logLevel;

		/// <summary>
		/// Assigned only in the constructor, and only when the owner implements IStatusLog. While
		/// it is null, every On* forward is silently dropped.
		/// </summary>
		private IStatusLog statusLog;

		/// <summary>
		/// PrepareProvider reads its getters as provider credentials. Providers 0, 8, 9, 13, 14 and
		/// 7 use GetTitle and GetSource. Provider 6 uses GetTitle and GetAuthor as account key and
		/// name. Provider 11 uses GetTitle and GetAuthor. Provider 12 uses GetMode and GetVersion,
		/// provider 10 uses GetPosition, GetFlags, GetWidth and GetLabel, and provider 9 also uses
		/// GetExtra.
		/// </summary>
		private StateBundle state = new StateBundle();

		/// <summary>
		/// QueuedFile entries from the most recent listing. ListRemoteDirectory clears it before
		/// listing and QueueFile appends to it, and the bare NormalizedFileName option reads an
		/// entry by index.
		/// </summary>
		private ItemList listedFiles = new ItemList();

		/// <summary>
		/// Set by SetLocalPath. Providers 1, 3 and 9 receive it through Se, providers 2 and 4
		/// through SetAccessToken, and provider 10 through SetUser.
		/// </summary>
		private TextBuilder localPath = new TextBuilder();

		/// <summary>
		/// Output pattern for NormalizeDate. Reset loads yyyy-MM-dd'T'HH:mm:ss into it, and the
		/// DateFormat option reads or replaces it.
		/// </summary>
		private TextBuilder dateFormat = new TextBuilder();

		/// <summary>
		/// Passed to each client's SetPassword. DownloadRemoteFile also reads it, together with
		/// encryptionKey and encryptionIV, to decide whether a resumed download needs an existing
		/// local file.
		/// </summary>
		private TextBuilder password = new TextBuilder();

		private TextBuilder encryptionIV = new TextBuilder();

		private TextBuilder encryptionKey = new TextBuilder();

		/// <summary>
		/// Target or source file list for transfers, filled by AddLocalFile (SetText) or
		/// SetLocalFiles (CopyFrom). PrepareProvider hands the holder to the client through
		/// SetLocalFiles, and LocalFileExists tests it.
		/// </summary>
		private TextHolder localFiles = new TextHolder();

		private TextBuilder localHost = new TextBuilder();

		/// <summary>
		/// Name used by download, upload, rename and move, resolved against remoteDirectory at
		/// operation time. During a listing it serves as the mask that QueueFile matches names
		/// against.
		/// </summary>
		private TextBuilder remoteFile = new TextBuilder();

		/// <summary>
		/// Rebuilt by SetRemoteDirectory from pathSegments. ResolvePath combines it with names that
		/// do not pass its NC("/") check.
		/// </summary>
		private TextBuilder remoteDirectory = new TextBuilder();

		/// <summary>
		/// Directory segments kept between SetRemoteDirectory calls, so relative changes apply to
		/// the previous directory.
		/// </summary>
		private StringList pathSegments = new StringList();

		/// <summary>
		/// Both streams are null after Reset. A non-null outputStream satisfies
		/// DownloadRemoteFile's target check, and a non-null inputStream satisfies
		/// UploadRemoteFile's source check. Each is passed to the client just before the transfer
		/// call.
		/// </summary>
		private StreamWrapper outputStream = null;

		private StreamWrapper inputStream = null;

		/// <summary>
		/// Candidate patterns handed to FlexibleDate.ParseWithFormats by NormalizeDate when it
		/// reads a listed LastModified value. The result is then formatted with dateFormat, not
		/// with these patterns.
		/// </summary>
		public static System.String[] dateFormats = new System.String[12]
		{
			"yyyy-MM-dd'T'HH:mm:ss.SSS'Z'",
			"yyyy-MM-dd'T'HH:mm:ss.fff'Z'",
			"yyyy-MM-dd'T'HH:mm:ss.SS'Z'",
			"yyyy-MM-dd'T'HH:mm:ss.ff'Z'",
			"yyyy-MM-dd'T'HH:mm:ss.S'Z'",
			"yyyy-MM-dd'T'HH:mm:ss.f'Z'",
			"yyyy-MM-dd'T'HH:mm:ss'Z'",
			"yyyy-MM-dd'T'HH:mm:sszzzz",
			"yyyy-MM-dd HH:mm:ss",
			"yyyyMMdd HH:mm:ss",
			"E, dd MMM yyyy HH:mm:ss z",
			"ddd, dd MMM yyyy HH':'mm':'ss 'GMT'"
		};

		/// <summary>
		/// The order matters here. statusLog is taken only when owner is an IStatusLog, and
		/// firewallSettings and proxyConfig are created before Reset. Reset does not recreate those
		/// two, so the same objects live for the whole lifetime of the instance.
		/// </summary>
		public TransferClient(System.Object owner, System.Object parent) : base(parent)
		{
			bool test_0 = !(owner is IStatusLog);

			if (!test_0)
			{
				statusLog = (IStatusLog)owner;
			}

			firewallSettings = new ClearRequest();
			proxyConfig = new ProxyConfig();
			Reset();
		}

		/// <summary>
		/// Returns options to their defaults and drops every provider client by nulling its field,
		/// so the next GetSetting or PrepareProvider call builds a fresh client and host.
		/// firewallSettings, proxyConfig, proxySettings, serverCertSettings and channelSettings are
		/// left as they are.
		/// </summary>
		private void Reset()
		{
			transferEventOnly = false;
			currentAction = 0;
			outputStream = null;
			encryptionAlgorithm = 0;
			ignoreMaskCase = true;
			newVersionOnOverwrite = false;
			overwrite = false;
			this.recursiveDirList = false;
			pathSegments.Clear();
			serviceProvider = 0;
			startByte = 0L;
			inputStream = null;
			logLevel = 0;
			amazonS3Client = null;
			azureBlobClient = null;
			azureFileClient = null;
			virtualFileSystem = null;
			backblazeClient = null;
			digitalOceanClient = null;
			transferSession = null;
			googleDriveClient = null;
			cloudFileOperations = null;
			hadoopFileSystem = null;
			ibmStorage = null;
			linodeOperations = null;
			folderCursor = null;
			wasabiStorage = null;
			this.state.ResetAll();
			localPath.s();
			dateFormat.C("yyyy-MM-dd'T'HH:mm:ss");
			listedFiles.Clear();
			password.s();
			encryptionIV.s();
			encryptionKey.s();
			this.localFiles.Reset();
			localHost.s();
			remoteFile.s();
			remoteDirectory.s();
		}

		public void SetLocalPath(System.String value)
		{
			localPath.C(value);
		}

		/// <summary>
		/// Stores the value in encryptionAlgorithm and changes nothing else. PrepareProvider later
		/// passes it to the client's SetEncryptionAlgorithm.
		/// </summary>
		public void SetTimeout(int value)
		{
			encryptionAlgorithm = value;
		}

		/// <summary>
		/// The same value is returned by the bare EncryptionIV option in GetSetting, and
		/// PrepareProvider passes it to SetInitializationVector.
		/// </summary>
		public System.String GetEncryptionIV()
		{
			System.String retvalue = encryptionIV.E();

			return retvalue;
		}

		public void SetEncryptionIV(System.String value)
		{
			encryptionIV.C(value);
		}

		public System.String GetEncryptionKey()
		{
			System.String retvalue = encryptionKey.E();

			return retvalue;
		}

		public void SetEncryptionKey(System.String value)
		{
			encryptionKey.C(value);
		}

		/// <summary>
		/// Goes through localFiles.SetText, while SetLocalFiles copies a whole holder with
		/// CopyFrom. Both feed the single localFiles instance that PrepareProvider passes to the
		/// client.
		/// </summary>
		public void AddLocalFile(System.String value)
		{
			this.localFiles.SetText(value);
		}

		public void SetLocalFiles(TextHolder value)
		{
			this.localFiles.CopyFrom(value);
		}

		public void SetOverwrite(bool value)
		{
			overwrite = value;
		}

		/// <summary>
		/// Unlike SetRemoteDirectory, this does not call CheckNotBusy, and the name is not merged
		/// with remoteDirectory here. ResolvePath does that when an operation runs.
		/// </summary>
		public void SetRemoteFile(System.String value)
		{
			remoteFile.C(value);
			remoteFile.v("\\", "/");
		}

		/// <summary>
		/// Applies value to pathSegments and then rebuilds remoteDirectory from the segments. When
		/// NC("/") holds for the path, its parts replace pathSegments outright. Otherwise each part
		/// is applied in turn to the existing segments: a part with d(".", part) == 0 is skipped, a
		/// part with d("..", part) == 0 pops the last segment, and any other part is pushed.
		/// </summary>
		public void SetRemoteDirectory(System.String value)
		{
			TextBuilder path = new TextBuilder();

			// Rejects the change with 143 while RunAction is running, so an action in progress
			// keeps the directory it started with.
			this.CheckNotBusy();
			path.C(value);
			path.v("\\", "/");

			// When the condition fails, remoteDirectory and pathSegments are both emptied, so
			// later ResolvePath calls have an empty dir_path to combine with.
			if (path.x() > 0 && !path.Ns("/"))
			{
				StringList arr = new StringList();
				System.Boolean bIsAbsolute;
				int i;
				bIsAbsolute = path.NC("/");

				// SplitPath discards empty entries returned by StringHelper.OF, so arr never
				// contains an empty string to push as a segment.
				SplitPath(path.E(), "/", arr);

				if (bIsAbsolute)
				{
					pathSegments.Clear();

					for (i = 0; i < arr.Count(); i++)
					{
						pathSegments.Add(arr.GetItem(i));
					}
				}
				else
				{

					for (i = 0; i < arr.Count(); i++)
					{
						if (!(d(".", arr.GetItem(i)) == 0))
						{

							// Pops and pushes are applied to pathSegments one part at a time. If a
							// pop finds no segments, the 604 throw leaves the earlier changes in
							// place and skips the rebuild of remoteDirectory below.
							if (d("..", arr.GetItem(i)) == 0)
							{
								if (pathSegments.Count() > 0)
								{
									pathSegments.RemoveAt(pathSegments.Count() - 1);
								}
								else
								{
									throw new ArchiveException(604, "Cannot change to parent directory. The current directory is the root.");
								}
							}
							else
							{
								pathSegments.Add(arr.GetItem(i));
							}
						}
					}
				}

				// After s(), the loop calls q with "/" and then with the segment, once per entry
				// of pathSegments in order. remoteDirectory therefore depends only on the segment
				// list.
				remoteDirectory.s();

				for (i = 0; i < pathSegments.Count(); i++)
				{
					remoteDirectory.q("/");
					remoteDirectory.q(pathSegments.GetItem(i));
				}
			}
			else
			{
				remoteDirectory.C("");
				pathSegments.Clear();
			}
		}

		/// <summary>
		/// Takes effect at the next PrepareProvider call, which hands the value to the client's cc.
		/// </summary>
		public void SetProxySettings(CertStoreSettings value)
		{
			proxySettings = value;
		}

		public void SetLogLevel(int value)
		{
			logLevel = value;
		}

		/// <summary>
		/// Handles AllowTransferEventOnly, DateFormat, EncryptionIV, EncryptionKey,
		/// IgnoreFileMaskCasing, NewVersionOnOverwrite and RecursiveDirList itself. For these, a
		/// bare key returns the current value as text, and a key with a value stores it and returns
		/// an empty string. The bare NormalizedFileName key and a CopyFile key with a value are
		/// special actions. Every other entry goes to the current provider's client.
		/// </summary>
		protected internal override System.String GetSetting(ConfigEntry one_call_level_prefs)
		{
			System.String return_key;

			if (one_call_level_prefs.KeyIs("AllowTransferEventOnly"))
			{

				if (one_call_level_prefs.IsBareKey())
				{
					// Convert.ToString on a bool gives "True" or "False", the same text
					// NewVersionOnOverwrite builds by hand below.
					return_key = System.Convert.ToString(transferEventOnly);
				}
				else
				{
					transferEventOnly = one_call_level_prefs.GetBoolean();
					return_key = "";
				}
			}
			else if (one_call_level_prefs.KeyIs("DateFormat"))
			{

				if (one_call_level_prefs.IsBareKey())
				{
					return_key = dateFormat.E();
				}
				else
				{
					dateFormat.C(one_call_level_prefs.GetValue());
					return_key = "";
				}
			}
			else if (one_call_level_prefs.KeyIs("EncryptionIV"))
			{

				if (one_call_level_prefs.IsBareKey())
				{
					return_key = this.GetEncryptionIV();
				}
				else
				{
					this.SetEncryptionIV(one_call_level_prefs.GetValue());
					return_key = "";
				}
			}
			else if (one_call_level_prefs.KeyIs("EncryptionKey"))
			{

				if (one_call_level_prefs.IsBareKey())
				{
					return_key = this.GetEncryptionKey();
				}
				else
				{
					SetEncryptionKey(one_call_level_prefs.GetValue());
					return_key = "";
				}
			}
			else if (one_call_level_prefs.KeyIs("IgnoreFileMaskCasing"))
			{

				if (one_call_level_prefs.IsBareKey())
				{
					return_key = System.Convert.ToString(ignoreMaskCase);
				}
				else
				{
					ignoreMaskCase = one_call_level_prefs.GetBoolean();
					return_key = "";
				}
			}
			else if (one_call_level_prefs.KeyIs("NewVersionOnOverwrite"))
			{

				if (one_call_level_prefs.IsBareKey())
				{
					return_key = newVersionOnOverwrite ? "True" : "False";
				}
				else
				{
					newVersionOnOverwrite = one_call_level_prefs.GetBoolean();
					return_key = "";
				}
			}
			else if (one_call_level_prefs.KeyIs("NormalizedFileName") && one_call_level_prefs.IsBareKey())
			{
				int ls_file_num;

				// The check runs before the index is parsed, so any provider other than 3 gets 601
				// whatever the index is.
				if (serviceProvider != 3)
				{
					throw new ArchiveException(601, "NormalizedFileName can only be used with the GoogleDrive provider.");
				}
				ls_file_num = one_call_level_prefs.ParseIndex();

				// Indexes outside the list return an empty string rather than throwing. With two
				// listed entries, index 1 returns entry 1's g() and index 2 or -1 returns "".
				if (ls_file_num >= 0 && ls_file_num < listedFiles.Count)
				{
					return_key = ((QueuedFile)listedFiles[ls_file_num]).g();
				}
				else
				{
					return_key = "";
				}
			}
			else if (one_call_level_prefs.KeyIs("RecursiveDirList"))
			{

				if (one_call_level_prefs.IsBareKey())
				{
					return_key = System.Convert.ToString(this.recursiveDirList);
				}
				else
				{
					this.recursiveDirList = one_call_level_prefs.GetBoolean();
					return_key = "";
				}
			}
			else if (one_call_level_prefs.KeyIs("CopyFile") && !one_call_level_prefs.IsBareKey())
			{
				MoveFile(one_call_level_prefs.GetValue());
				return_key = "";
			}
			else
			{

				// Each case builds the client and its host when the field is null, the same
				// construction PrepareProvider uses, so a change to one has to be made in both.
				// The entry is then handed to the client: providers 8 and 7 use ValidateConfig, 6
				// uses ApplyProperty and the others use ProcessOption.
				switch (serviceProvider)
				{
					case 0: // AmazonS3

						if (amazonS3Client == null)
						{
							PrimaryStorageClient host = new PrimaryStorageClient(this);
							amazonS3Client = new WrappedStorageProvider(host, base.P);
							host.U(amazonS3Client);
						}
						return_key = amazonS3Client.ProcessOption(one_call_level_prefs);

						break;

					case 6: // AzureBlob

						if (azureBlobClient == null)
						{
							AzureBlobHost host = new AzureBlobHost(this);
							azureBlobClient = new AzureBlobTransfer(host, base.P);
							host.A(azureBlobClient);
						}
						return_key = azureBlobClient.ApplyProperty(one_call_level_prefs);

						break;

					case 11: // AzureFile

						if (azureFileClient == null)
						{
							AzureFileHost host = new AzureFileHost(this);
							azureFileClient = new AzureFileTransfer(host, base.P);
							host.q(azureFileClient);
						}
						return_key = azureFileClient.ProcessOption(one_call_level_prefs);

						break;

					case 12: // BackblazeB2

						if (backblazeClient == null)
						{
							BackblazeHost host = new BackblazeHost(this);
							backblazeClient = new BackblazeTransfer(host, base.P);
							host.I(backblazeClient);
						}
						return_key = backblazeClient.ProcessOption(one_call_level_prefs);

						break;

					case 1:

						if (virtualFileSystem == null)
						{
							GoogleDriveHost host = new GoogleDriveHost(this);
							virtualFileSystem = new VirtualFileSystem(host, base.P);
							host.U(virtualFileSystem);
						}
						return_key = virtualFileSystem.ProcessOption(one_call_level_prefs);

						break;

					case 8: // DigitalOcean

						if (digitalOceanClient == null)
						{
							SecondaryStorageClient host = new SecondaryStorageClient(this);
							digitalOceanClient = new StorageClassAwareProvider(host, base.P);
							host.U(digitalOceanClient);
						}
						return_key = digitalOceanClient.ValidateConfig(one_call_level_prefs);

						break;

					case 2:

						if (transferSession == null)
						{
							DropboxHost host = new DropboxHost(this);
							transferSession = new TransferSession2(host, base.P, this);
							host.I(transferSession);
						}
						return_key = transferSession.ProcessOption(one_call_level_prefs);

						break;

					case 3: // GoogleDrive

						if (googleDriveClient == null)
						{
							FtpHost host = new FtpHost(this);
							googleDriveClient = new DfsPathCache(host, base.P, this);
							host.W(googleDriveClient);
						}
						return_key = googleDriveClient.ProcessOption(one_call_level_prefs);

						break;

					case 9:

						if (cloudFileOperations == null)
						{
							TertiaryStorageClient host = new TertiaryStorageClient(this);
							cloudFileOperations = new GoogleCloudFileOperations(host, base.P, this);
							host.U(cloudFileOperations);
						}
						return_key = cloudFileOperations.ProcessOption(one_call_level_prefs);

						break;

					case 10:

						if (hadoopFileSystem == null)
						{
							GoogleCloudHost host = new GoogleCloudHost(this);
							hadoopFileSystem = new HadoopFileSystem(host, base.P, this);
							host.U(hadoopFileSystem);
						}
						return_key = hadoopFileSystem.ProcessOption(one_call_level_prefs);

						break;

					case 13:

						if (ibmStorage == null)
						{
							QuaternaryStorageClient host = new QuaternaryStorageClient(this);
							ibmStorage = new IbmCloudStorage(host, base.P, this);
							host.U(ibmStorage);
						}
						return_key = ibmStorage.ProcessOption(one_call_level_prefs);

						break;

					case 14:

						if (linodeOperations == null)
						{
							QuinaryStorageClient host = new QuinaryStorageClient(this);
							linodeOperations = new LinodeFileOperations(host, base.P, this);
							host.U(linodeOperations);
						}
						return_key = linodeOperations.ProcessOption(one_call_level_prefs);

						break;

					case 4:

						if (folderCursor == null)
						{
							SftpHost host = new SftpHost(this);
							folderCursor = new OneDriveFolderCursor(host, base.P, this);
							host.I(folderCursor);
						}
						return_key = folderCursor.ProcessOption(one_call_level_prefs);

						break;

					case 7:

						if (wasabiStorage == null)
						{
							SenaryStorageClient host = new SenaryStorageClient(this);
							wasabiStorage = new WasabiStorage(host, base.P);
							host.U(wasabiStorage);
						}
						return_key = wasabiStorage.ValidateConfig(one_call_level_prefs);

						break;

					default:
						// Reached for provider values with no case, so unknown providers still get
						// the base class's option handling.
						return_key = base.GetSetting(one_call_level_prefs);
						break;
				}
			}

			return return_key;
		}

		/// <summary>
		/// Calls Interrupt only on the client for the current serviceProvider, and only if that
		/// client was created. Clients kept for other providers are left untouched, nothing is
		/// reset, and an unlisted provider value makes this a no-op.
		/// </summary>
		public override void Close()
		{
			int i = serviceProvider;

			switch (i)
			{
				case 0:

					if (amazonS3Client != null)
					{
						amazonS3Client.Interrupt();
					}

					break;

				case 6:

					if (azureBlobClient != null)
					{
						azureBlobClient.Interrupt();
					}

					break;

				case 11:

					if (azureFileClient != null)
					{
						azureFileClient.Interrupt();
					}

					break;

				case 12:

					if (backblazeClient != null)
					{
						backblazeClient.Interrupt();
					}

					break;

				case 1:

					if (virtualFileSystem != null)
					{
						virtualFileSystem.Interrupt();
					}

					break;

				case 8:

					if (digitalOceanClient != null)
					{
						digitalOceanClient.Interrupt();
					}

					break;

				case 2:

					if (transferSession != null)
					{
						transferSession.Interrupt();
					}

					break;

				case 3:

					if (googleDriveClient != null)
					{
						googleDriveClient.Interrupt();
					}

					break;

				case 9:

					if (cloudFileOperations != null)
					{
						cloudFileOperations.Interrupt();
					}

					break;

				case 10:

					if (hadoopFileSystem != null)
					{
						hadoopFileSystem.Interrupt();
					}

					break;

				case 13:

					if (ibmStorage != null)
					{
						ibmStorage.Interrupt();
					}

					break;

				case 14:

					if (linodeOperations != null)
					{
						linodeOperations.Interrupt();
					}

					break;

				case 4:

					if (folderCursor != null)
					{
						folderCursor.Interrupt();
					}

					break;

				case 7:

					if (wasabiStorage != null)
					{
						wasabiStorage.Interrupt();
					}

					break;
			}
		}

		/// <summary>
		/// src is the destination. MoveRemoteFile takes the source from remoteFile resolved against
		/// remoteDirectory.
		/// </summary>
		public void MoveFile(System.String src)
		{
			RunAction(8, src);
		}

		/// <summary>
		/// The sequence is fixed: busy check, record the action, prepare the provider, then
		/// dispatch on currentAction. Codes without a case do nothing after preparation.
		/// </summary>
		private void RunAction(int seq_type, System.String src)
		{
			// The check comes before currentAction is assigned, so a second call during an action
			// throws 143 without disturbing the running one.
			this.CheckNotBusy();
			currentAction = seq_type;

			try
			{
				// PrepareProvider sits inside the try, so its 601 for an unsupported provider, or
				// any failure while configuring, still lets the finally block mark the instance
				// idle.
				this.PrepareProvider();

				switch (currentAction)
				{
					case 6:
						DeleteRemoteFile(src);
						break;
					case 4:
						DownloadRemoteFile();
						break;
					case 7:
						ListRemoteDirectory();
						break;
					case 1:
						MakeRemoteDirectory(src);
						break;
					case 2:
						RemoveRemoteDirectory(src);
						break;
					case 5:
						RenameRemoteFile(src);
						break;
					case 3:
						UploadRemoteFile();
						break;
					case 8:
						MoveRemoteFile(src);
						break;
				}

			}
			finally
			{
				// Restoring 0 on every exit keeps CheckNotBusy from blocking later calls after a
				// failed action, and stops QueueFile from accepting entries once a listing ends.
				currentAction = 0;
			}
		}

		/// <summary>
		/// Brings the current provider's client into line with this instance's settings, creating
		/// the client and host when missing. Case 0 shows the shared sequence: ApplyFirewall, pM,
		/// vM, cc and SZ, the NB() result into channelSettings, provider credentials from state or
		/// localPath, encryption values, overwrite, local host, local files and start byte, with
		/// cL(fw()) last. The other cases use their own credential setters and a slightly different
		/// order.
		/// </summary>
		private void PrepareProvider()
		{

			switch (serviceProvider)
			{
				case 0:
						if (amazonS3Client == null)
						{
							PrimaryStorageClient host = new PrimaryStorageClient(this);
							amazonS3Client = new WrappedStorageProvider(host, base.P);
							host.U(amazonS3Client);
						}
						// Firewall and local host changes can force the connection to drop through
						// ff() inside the helpers, so these run against the existing client before
						// the remaining values are set.
						ApplyFirewall((DnsHttpTransportBase)amazonS3Client);
						amazonS3Client.pM(proxyConfig);
						amazonS3Client.vM(serverCertSettings);
						amazonS3Client.cc(proxySettings);
						amazonS3Client.SZ(logLevel);
						channelSettings = ((ChannelInfo)amazonS3Client).NB();
						amazonS3Client.Y(this.state.GetTitle());
						amazonS3Client.Ks(this.state.GetSource());
						((TransferBase)amazonS3Client).SetEncryptionAlgorithm(encryptionAlgorithm);
						((TransferBase)amazonS3Client).SetPassword(password.E());
						((TransferBase)amazonS3Client).SetInitializationVector(encryptionIV.E());
						amazonS3Client.SetEncryptionKey(encryptionKey.E());
						amazonS3Client.SetOverwrite(overwrite);
						ApplyLocalHost(amazonS3Client);
						amazonS3Client.SetLocalFiles(this.localFiles);
						amazonS3Client.SetStartByte(startByte);
						amazonS3Client.cL(fw());

					break;

				case 6:
						if (azureBlobClient == null)
						{
							AzureBlobHost host = new AzureBlobHost(this);
							azureBlobClient = new AzureBlobTransfer(host, base.P);
							host.A(azureBlobClient);
						}
						ApplyFirewall((DnsHttpTransportBase)azureBlobClient);
						azureBlobClient.pM(proxyConfig);
						azureBlobClient.vM(serverCertSettings);
						azureBlobClient.cc(proxySettings);
						azureBlobClient.SZ(logLevel);
						channelSettings = ((ChannelInfo)azureBlobClient).NB();
						azureBlobClient.SetAccountKey(this.state.GetTitle());
						((BlobServiceRequest)azureBlobClient).SetAccountName(this.state.GetAuthor());
						((TransferBase)azureBlobClient).SetEncryptionAlgorithm(encryptionAlgorithm);
						((TransferBase)azureBlobClient).SetPassword(password.E());
						azureBlobClient.SetInitializationVector(encryptionIV.E());
						((TransferBase)azureBlobClient).SetEncryptionKey(encryptionKey.E());
						azureBlobClient.SetOverwrite(overwrite);
						ApplyLocalHost(azureBlobClient);
						azureBlobClient.SetLocalFiles(this.localFiles);
						((BlobServiceRequest)azureBlobClient).SetPrefix("");
						azureBlobClient.SetStartByte(startByte);
						azureBlobClient.cL(fw());

					break;

				case 11:
						if (azureFileClient == null)
						{
							AzureFileHost host = new AzureFileHost(this);
							azureFileClient = new AzureFileTransfer(host, base.P);
							host.q(azureFileClient);
						}
						ApplyFirewall((DnsHttpTransportBase)azureFileClient);
						azureFileClient.pM(proxyConfig);
						azureFileClient.vM(serverCertSettings);
						azureFileClient.cc(proxySettings);
						azureFileClient.SZ(logLevel);
						channelSettings = ((ChannelInfo)azureFileClient).NB();
						azureFileClient.r(this.state.GetTitle());
						((ProtocolClient)azureFileClient).C(this.state.GetAuthor());
						azureFileClient.SetEncryptionAlgorithm(encryptionAlgorithm);
						azureFileClient.SetPassword(password.E());
						((TransferBase)azureFileClient).SetInitializationVector(encryptionIV.E());
						((TransferBase)azureFileClient).SetEncryptionKey(encryptionKey.E());
						azureFileClient.SetOverwrite(overwrite);
						ApplyLocalHost(azureFileClient);
						azureFileClient.SetLocalFiles(this.localFiles);
						azureFileClient.SetStartByte(startByte);
						azureFileClient.cL(fw());

					break;

				case 12:
						if (backblazeClient == null)
						{
							BackblazeHost host = new BackblazeHost(this);
							backblazeClient = new BackblazeTransfer(host, base.P);
							host.I(backblazeClient);
						}
						ApplyFirewall((DnsHttpTransportBase)backblazeClient);
						backblazeClient.pM(proxyConfig);
						backblazeClient.vM(serverCertSettings);
						backblazeClient.cc(proxySettings);
						backblazeClient.SZ(logLevel);
						channelSettings = ((ChannelInfo)backblazeClient).NB();
						((StorageClient2)backblazeClient).SetApplicationKeyId(this.state.GetMode());
						backblazeClient.SetApplicationKey(this.state.GetVersion());
						backblazeClient.SetEncryptionAlgorithm(encryptionAlgorithm);
						((TransferBase)backblazeClient).SetPassword(password.E());
						backblazeClient.SetInitializationVector(encryptionIV.E());
						backblazeClient.SetEncryptionKey(encryptionKey.E());
						backblazeClient.SetOverwrite(overwrite);
						backblazeClient.SetLocalFiles(this.localFiles);
						ApplyLocalHost(backblazeClient);
						backblazeClient.SetStartByte(startByte);
						backblazeClient.cL(fw());

					break;

				case 1:
						if (virtualFileSystem == null)
						{
							GoogleDriveHost host = new GoogleDriveHost(this);
							virtualFileSystem = new VirtualFileSystem(host, base.P);
							host.U(virtualFileSystem);
						}
						ApplyFirewall((DnsHttpTransportBase)virtualFileSystem);
						virtualFileSystem.pM(proxyConfig);
						virtualFileSystem.vM(serverCertSettings);
						virtualFileSystem.cc(proxySettings);
						virtualFileSystem.SZ(logLevel);
						channelSettings = ((ChannelInfo)virtualFileSystem).NB();
						virtualFileSystem.Se(localPath.E());
						((TransferBase)virtualFileSystem).SetEncryptionAlgorithm(encryptionAlgorithm);
						((TransferBase)virtualFileSystem).SetPassword(password.E());
						((TransferBase)virtualFileSystem).SetInitializationVector(encryptionIV.E());
						virtualFileSystem.SetEncryptionKey(encryptionKey.E());
						virtualFileSystem.SetOverwrite(overwrite);
						virtualFileSystem.SetLocalFiles(this.localFiles);
						ApplyLocalHost(virtualFileSystem);
						virtualFileSystem.SetStartByte(startByte);
						virtualFileSystem.cL(fw());

					break;

				case 8:
						if (digitalOceanClient == null)
						{
							SecondaryStorageClient host = new SecondaryStorageClient(this);
							digitalOceanClient = new StorageClassAwareProvider(host, base.P);
							host.U(digitalOceanClient);
						}
						ApplyFirewall((DnsHttpTransportBase)digitalOceanClient);
						digitalOceanClient.pM(proxyConfig);
						digitalOceanClient.vM(serverCertSettings);
						digitalOceanClient.cc(proxySettings);
						digitalOceanClient.SZ(logLevel);
						channelSettings = ((ChannelInfo)digitalOceanClient).NB();
						digitalOceanClient.Y(this.state.GetTitle());
						digitalOceanClient.Ks(this.state.GetSource());
						((TransferBase)digitalOceanClient).SetEncryptionAlgorithm(encryptionAlgorithm);
						((TransferBase)digitalOceanClient).SetPassword(password.E());
						((TransferBase)digitalOceanClient).SetInitializationVector(encryptionIV.E());
						digitalOceanClient.SetEncryptionKey(encryptionKey.E());
						digitalOceanClient.SetOverwrite(overwrite);
						ApplyLocalHost(digitalOceanClient);
						digitalOceanClient.SetLocalFiles(this.localFiles);
						digitalOceanClient.SetStartByte(startByte);
						digitalOceanClient.cL(fw());

					break;

				case 2:
						if (transferSession == null)
						{
							DropboxHost host = new DropboxHost(this);
							transferSession = new TransferSession2(host, base.P, this);
							host.I(transferSession);
						}
						ApplyFirewall((DnsHttpTransportBase)transferSession);
						transferSession.pM(proxyConfig);
						transferSession.vM(serverCertSettings);
						transferSession.cc(proxySettings);
						transferSession.SZ(logLevel);
						channelSettings = ((ChannelInfo)transferSession).NB();
						transferSession.SetAccessToken(localPath.E());
						((TransferBase)transferSession).SetEncryptionAlgorithm(encryptionAlgorithm);
						((TransferBase)transferSession).SetPassword(password.E());
						((TransferBase)transferSession).SetInitializationVector(encryptionIV.E());
						transferSession.SetEncryptionKey(encryptionKey.E());
						transferSession.SetLocalFiles(this.localFiles);
						ApplyLocalHost(transferSession);
						transferSession.SetOverwrite(overwrite);
						transferSession.SetStartByte(startByte);
						transferSession.cL(fw());

					break;

				case 3:
						if (googleDriveClient == null)
						{
							FtpHost host = new FtpHost(this);
							googleDriveClient = new DfsPathCache(host, base.P, this);
							host.W(googleDriveClient);
						}
						ApplyFirewall((DnsHttpTransportBase)googleDriveClient);
						googleDriveClient.pM(proxyConfig);
						googleDriveClient.vM(serverCertSettings);
						googleDriveClient.cc(proxySettings);
						googleDriveClient.SZ(logLevel);
						channelSettings = ((ChannelInfo)googleDriveClient).NB();
						googleDriveClient.Se(localPath.E());
						((TransferBase)googleDriveClient).SetEncryptionAlgorithm(encryptionAlgorithm);
						((TransferBase)googleDriveClient).SetPassword(password.E());
						googleDriveClient.SetInitializationVector(encryptionIV.E());
						((TransferBase)googleDriveClient).SetEncryptionKey(encryptionKey.E());
						googleDriveClient.SetLocalFiles(this.localFiles);
						ApplyLocalHost(googleDriveClient);
						googleDriveClient.SetOverwrite(overwrite);
						googleDriveClient.SetStartByte(startByte);
						googleDriveClient.cL(fw());

					break;

				case 9:
						if (cloudFileOperations == null)
						{
							TertiaryStorageClient host = new TertiaryStorageClient(this);
							cloudFileOperations = new GoogleCloudFileOperations(host, base.P, this);
							host.U(cloudFileOperations);
						}
						ApplyFirewall((DnsHttpTransportBase)cloudFileOperations);
						cloudFileOperations.pM(proxyConfig);
						cloudFileOperations.vM(serverCertSettings);
						cloudFileOperations.cc(proxySettings);
						cloudFileOperations.SZ(logLevel);
						channelSettings = ((ChannelInfo)cloudFileOperations).NB();
						cloudFileOperations.Y(this.state.GetTitle());
						cloudFileOperations.Se(localPath.E());
						cloudFileOperations.Ks(this.state.GetSource());
						((TransferBase)cloudFileOperations).SetEncryptionAlgorithm(encryptionAlgorithm);
						((TransferBase)cloudFileOperations).SetPassword(password.E());
						((TransferBase)cloudFileOperations).SetInitializationVector(encryptionIV.E());
						cloudFileOperations.SetEncryptionKey(encryptionKey.E());
						cloudFileOperations.SetOverwrite(overwrite);
						ApplyLocalHost(cloudFileOperations);
						cloudFileOperations.SetLocalFiles(this.localFiles);
						cloudFileOperations.Kf(this.state.GetExtra());
						cloudFileOperations.SetStartByte(startByte);
						cloudFileOperations.cL(fw());

					break;

				// Provider 10 takes the most values: GetPosition as auth mechanism, localPath as
				// user, GetFlags through SetPassword2, GetWidth through SetLocalFile and GetLabel
				// as token, besides the common password and encryption values.
				case 10:
						if (hadoopFileSystem == null)
						{
							GoogleCloudHost host = new GoogleCloudHost(this);
							hadoopFileSystem = new HadoopFileSystem(host, base.P, this);
							host.U(hadoopFileSystem);
						}
						ApplyFirewall((DnsHttpTransportBase)hadoopFileSystem);
						hadoopFileSystem.pM(proxyConfig);
						hadoopFileSystem.vM(serverCertSettings);
						hadoopFileSystem.cc(proxySettings);
						hadoopFileSystem.SZ(logLevel);
						channelSettings = ((ChannelInfo)hadoopFileSystem).NB();
						hadoopFileSystem.SetAuthMechanism(this.state.GetPosition());
						hadoopFileSystem.SetUser(localPath.E());
						hadoopFileSystem.SetEncryptionAlgorithm(encryptionAlgorithm);
						((TransferBase)hadoopFileSystem).SetPassword(password.E());
						hadoopFileSystem.SetInitializationVector(encryptionIV.E());
						hadoopFileSystem.SetEncryptionKey(encryptionKey.E());
						hadoopFileSystem.SetOverwrite(overwrite);
						ApplyLocalHost(hadoopFileSystem);
						hadoopFileSystem.SetLocalFiles(this.localFiles);
						hadoopFileSystem.SetPassword2(this.state.GetFlags());
						hadoopFileSystem.SetStartByte(startByte);
						((WebHdfsClient)hadoopFileSystem).SetLocalFile(this.state.GetWidth());
						hadoopFileSystem.SetToken(this.state.GetLabel());
						hadoopFileSystem.cL(fw());

					break;

				case 13:
						if (ibmStorage == null)
						{
							QuaternaryStorageClient host = new QuaternaryStorageClient(this);
							ibmStorage = new IbmCloudStorage(host, base.P, this);
							host.U(ibmStorage);
						}
						ApplyFirewall((DnsHttpTransportBase)ibmStorage);
						ibmStorage.pM(proxyConfig);
						ibmStorage.vM(serverCertSettings);
						ibmStorage.cc(proxySettings);
						ibmStorage.SZ(logLevel);
						channelSettings = ((ChannelInfo)ibmStorage).NB();
						ibmStorage.Y(this.state.GetTitle());
						ibmStorage.Ks(this.state.GetSource());
						((TransferBase)ibmStorage).SetEncryptionAlgorithm(encryptionAlgorithm);
						((TransferBase)ibmStorage).SetPassword(password.E());
						((TransferBase)ibmStorage).SetInitializationVector(encryptionIV.E());
						ibmStorage.SetEncryptionKey(encryptionKey.E());
						ibmStorage.SetOverwrite(overwrite);
						ApplyLocalHost(ibmStorage);
						ibmStorage.SetLocalFiles(this.localFiles);
						ibmStorage.SetStartByte(startByte);
						ibmStorage.cL(fw());

					break;

				case 14:
						if (linodeOperations == null)
						{
							QuinaryStorageClient host = new QuinaryStorageClient(this);
							linodeOperations = new LinodeFileOperations(host, base.P, this);
							host.U(linodeOperations);
						}
						ApplyFirewall((DnsHttpTransportBase)linodeOperations);
						linodeOperations.pM(proxyConfig);
						linodeOperations.vM(serverCertSettings);
						linodeOperations.cc(proxySettings);
						linodeOperations.SZ(logLevel);
						channelSettings = ((ChannelInfo)linodeOperations).NB();
						((PacketFactoryBase<ContentHeaders, ObjectOptions, FileEntry3>)linodeOperations).Y(this.state.GetTitle());
						linodeOperations.Ks(this.state.GetSource());
						((TransferBase)linodeOperations).SetEncryptionAlgorithm(encryptionAlgorithm);
						((TransferBase)linodeOperations).SetPassword(password.E());
						((TransferBase)linodeOperations).SetInitializationVector(encryptionIV.E());
						linodeOperations.SetEncryptionKey(encryptionKey.E());
						linodeOperations.SetOverwrite(overwrite);
						ApplyLocalHost(linodeOperations);
						linodeOperations.SetLocalFiles(this.localFiles);
						linodeOperations.SetStartByte(startByte);
						linodeOperations.cL(fw());

					break;

				case 4:
						if (folderCursor == null)
						{
							SftpHost host = new SftpHost(this);
							folderCursor = new OneDriveFolderCursor(host, base.P, this);
							host.I(folderCursor);
						}
						ApplyFirewall((DnsHttpTransportBase)folderCursor);
						folderCursor.pM(proxyConfig);
						folderCursor.vM(serverCertSettings);
						folderCursor.cc(proxySettings);
						folderCursor.SZ(logLevel);
						channelSettings = ((ChannelInfo)folderCursor).NB();
						folderCursor.SetAccessToken(localPath.E());
						folderCursor.SetEncryptionAlgorithm(encryptionAlgorithm);
						((TransferBase)folderCursor).SetPassword(password.E());
						((TransferBase)folderCursor).SetInitializationVector(encryptionIV.E());
						((TransferBase)folderCursor).SetEncryptionKey(encryptionKey.E());
						folderCursor.SetLocalFiles(this.localFiles);
						ApplyLocalHost(folderCursor);
						folderCursor.SetOverwrite(overwrite);
						folderCursor.SetStartByte(startByte);
						folderCursor.cL(fw());

					break;

				case 7:
						if (wasabiStorage == null)
						{
							SenaryStorageClient host = new SenaryStorageClient(this);
							wasabiStorage = new WasabiStorage(host, base.P);
							host.U(wasabiStorage);
						}
						ApplyFirewall((DnsHttpTransportBase)wasabiStorage);
						wasabiStorage.pM(proxyConfig);
						wasabiStorage.vM(serverCertSettings);
						wasabiStorage.cc(proxySettings);
						wasabiStorage.SZ(logLevel);
						channelSettings = ((ChannelInfo)wasabiStorage).NB();
						wasabiStorage.Y(this.state.GetTitle());
						wasabiStorage.Ks(this.state.GetSource());
						((TransferBase)wasabiStorage).SetEncryptionAlgorithm(encryptionAlgorithm);
						((TransferBase)wasabiStorage).SetPassword(password.E());
						((TransferBase)wasabiStorage).SetInitializationVector(encryptionIV.E());
						wasabiStorage.SetEncryptionKey(encryptionKey.E());
						wasabiStorage.SetOverwrite(overwrite);
						ApplyLocalHost(wasabiStorage);
						wasabiStorage.SetLocalFiles(this.localFiles);
						wasabiStorage.SetStartByte(startByte);
						wasabiStorage.cL(fw());

					break;

				// RunAction calls this before dispatching, so provider values with no case never
				// reach the operation switches below.
				default:
					throw new ArchiveException(601, "The specified ServiceProvider is not supported.");
			}

		}

		/// <summary>
		/// Updates the client's firewall through vj only when svc.Ns() does not already equal
		/// firewallSettings after the H call.
		/// </summary>
		private void ApplyFirewall(DnsHttpTransportBase svc)
		{
			svc.Ns().H(firewallSettings.B());

			if (svc.Ns().Equals((object)firewallSettings))
			{
			}
			else
			{

				try
				{
					svc.vj(firewallSettings);
				}
				catch (ArchiveException cex)
				{

					// On code 211 it logs through OnEncPair, calls ff() and retries vj once. An
					// exception from the retry propagates. ArchiveExceptions with other codes are
					// caught and not rethrown, so preparation continues with the client's previous
					// firewall.
					if (cex.U() == 211)
					{
						OnEncPair(1, "Firewall changed, disconnect the current connection", "Info");
						svc.ff();
						svc.vj(firewallSettings);
					}
				}
			}
		}

		/// <summary>
		/// Same pattern as ApplyFirewall, keyed on svc.elj and localHost. A matching value skips
		/// fb, and code 211 leads to ff() and one retry.
		/// </summary>
		private void ApplyLocalHost(DnsHttpTransportBase svc)
		{

			if (svc.elj.Equals(localHost.E()))
			{
			}
			else
			{

				try
				{
					svc.fb(localHost.E());
				}
				catch (ArchiveException cex)
				{

					if (cex.U() == 211)
					{
						OnEncPair(1, "LocalHost changed, disconnect the current connection", "Info");
						svc.ff();
						svc.fb(localHost.E());
					}
				}
			}
		}

		/// <summary>
		/// The argument goes through ResolvePath with remoteDirectory. Providers 0, 8 and 7 fill a
		/// bucket and an object name with SplitLastSegment, require the bucket part and call C then
		/// KI. The others receive the resolved path in a single call.
		/// </summary>
		private void DeleteRemoteFile(System.String wildcards)
		{
			TextBuilder remote_path = new TextBuilder();

			ResolvePath(wildcards, remoteDirectory.E(), remote_path);

			switch (serviceProvider)
			{
				case 0:

					TextBuilder bucket = new TextBuilder();
					TextBuilder object_name = new TextBuilder();

					TransferBase.SplitLastSegment(remote_path.E(), bucket, object_name, true);
					// Throws 604 before any request when the bucket part's x() is 0.
					RequireRemotePath(bucket);
					amazonS3Client.C(bucket.E());
					amazonS3Client.KI(object_name.E());

					break;

				case 6:

					azureBlobClient.SetDelimiter(remote_path.E());

					break;

				case 11:

					azureFileClient.W(remote_path.E());

					break;

				case 12:

					backblazeClient.W(remote_path.E());

					break;

				case 1:

					virtualFileSystem.Delete(remote_path.E());

					break;

				case 8:

					TextBuilder bucket2 = new TextBuilder();
					TextBuilder object_name2 = new TextBuilder();

					TransferBase.SplitLastSegment(remote_path.E(), bucket2, object_name2, true);
					RequireRemotePath(bucket2);
					digitalOceanClient.C(bucket2.E());
					digitalOceanClient.KI(object_name2.E());

					break;

				case 2:

					transferSession.Resume(remote_path.E());

					break;

				case 3:

					googleDriveClient.Delete(remote_path.E());

					break;

				case 9:

					cloudFileOperations.CreateFolder(remote_path.E());

					break;

				case 10:

					hadoopFileSystem.Remove(remote_path.E());

					break;

				case 13:

					ibmStorage.CreateFolder(remote_path.E());

					break;

				case 14:

					linodeOperations.CreateFolder(remote_path.E());

					break;

				case 4:

					folderCursor.ReloadPath(remote_path.E());

					break;

				case 7:

					TextBuilder bucket3 = new TextBuilder();
					TextBuilder object_name3 = new TextBuilder();

					TransferBase.SplitLastSegment(remote_path.E(), bucket3, object_name3, true);
					RequireRemotePath(bucket3);
					wasabiStorage.C(bucket3.E());
					wasabiStorage.KI(object_name3.E());

					break;
			}
		}

		/// <summary>
		/// The argument checks run before ResolvePath or any provider call, so an invalid setup
		/// fails without touching the remote side. Each branch then gives the client outputStream
		/// (null when a local file is the target) before the call.
		/// </summary>
		private void DownloadRemoteFile()
		{
			TextBuilder remote_file_path = new TextBuilder();

			TextBuilder new_path;
			TextBuilder file_name;

			if (remoteFile.x() == 0)
			{
				throw new ArchiveException(604, "Please specify a remote file for download.");
			}

			// Either a local file or an output stream must be set. transferEventOnly lifts this
			// requirement, so with no target at all the call still proceeds to the provider.
			if (!transferEventOnly && this.localFiles.GetLength() == 0 && outputStream == null)
			{
				throw new ArchiveException(611, "Please specify a local file for download");
			}

			// A fresh download (startByte 0) into an existing local file needs overwrite. With
			// localFiles naming an existing file and overwrite false, 608 is thrown. When the
			// holder's GetLength() is 0 there is nothing to check, and the test is skipped.
			if (startByte == 0L && this.localFiles.GetLength() > 0 && this.LocalFileExists(this.localFiles) && !overwrite)
			{
				throw new ArchiveException(608, "LocalFile already exists and Overwrite is False.");
			}

			// A resumed download (startByte > 0) needs the local file to exist, unless any of
			// password, encryptionKey or encryptionIV has x() above 0. For example, startByte 100
			// with all three at x() 0 and no file on disk gives 611.
			if (startByte > 0L && password.x() == 0 && encryptionKey.x() == 0 && encryptionIV.x() == 0 && !this.LocalFileExists(this.localFiles))
			{
				throw new ArchiveException(611, "Local file does not exist and StartByte > 0.");
			}
			ResolvePath(remoteFile.E(), remoteDirectory.E(), remote_file_path);

			switch (serviceProvider)
			{
				case 0:

					new_path = new TextBuilder();
					file_name = new TextBuilder();
					// The stream is given to the client before the path is split, so a 604 from
					// RequireRemotePath leaves the client already holding outputStream.
					amazonS3Client.SetOutputStream(outputStream);
					TransferBase.SplitLastSegment(remote_file_path.E(), new_path, file_name, true);
					RequireRemotePath(new_path);
					amazonS3Client.C(new_path.E());
					amazonS3Client.KP(file_name.E());

					break;

				case 6:

					azureBlobClient.SetOutputStream(outputStream);
					azureBlobClient.v(remote_file_path.E());

					break;

				case 11:

					azureFileClient.SetOutputStream(outputStream);
					azureFileClient.A(remote_file_path.E());

					break;

				case 12:

					backblazeClient.SetOutputStream(outputStream);
					backblazeClient.SetPassword(remote_file_path.E());

					break;

				case 1:

					virtualFileSystem.SetOutputStream(outputStream);
					virtualFileSystem.ListFolderItems(remote_file_path.E());

					break;

				case 8:

					new_path = new TextBuilder();
					file_name = new TextBuilder();
					digitalOceanClient.SetOutputStream(outputStream);
					TransferBase.SplitLastSegment(remote_file_path.E(), new_path, file_name, true);
					RequireRemotePath(new_path);
					digitalOceanClient.C(new_path.E());
					digitalOceanClient.KP(file_name.E());

					break;

				case 2:

					transferSession.SetOutputStream(outputStream);
					transferSession.SetSourcePath(remote_file_path.E());

					break;

				case 3:

					googleDriveClient.SetOutputStream(outputStream);
					googleDriveClient.Refresh(remote_file_path.E());

					break;

				case 9:

					cloudFileOperations.SetOutputStream(outputStream);
					cloudFileOperations.DeleteFolder(remote_file_path.E());

					break;

				case 10:

					hadoopFileSystem.SetOutputStream(outputStream);
					hadoopFileSystem.CacheStatus(remote_file_path.E());

					break;

				case 13:

					ibmStorage.SetOutputStream(outputStream);
					ibmStorage.DeleteFolder(remote_file_path.E());

					break;

				case 14:

					linodeOperations.SetOutputStream(outputStream);
					linodeOperations.DeleteFolder(remote_file_path.E());

					break;

				case 4:

					folderCursor.SetOutputStream(outputStream);
					folderCursor.LoadItem(remote_file_path.E());

					break;

				case 7:

					new_path = new TextBuilder();
					file_name = new TextBuilder();
					wasabiStorage.SetOutputStream(outputStream);
					TransferBase.SplitLastSegment(remote_file_path.E(), new_path, file_name, true);
					RequireRemotePath(new_path);
					wasabiStorage.C(new_path.E());
					wasabiStorage.KP(file_name.E());

					break;
			}
		}

		/// <summary>
		/// Lists remoteDirectory, with no file name added. Entries come back through QueueFile,
		/// which keeps them only because RunAction set currentAction to 7.
		/// </summary>
		private void ListRemoteDirectory()
		{
			TextBuilder remote_file_path = new TextBuilder();

			// Cleared before any provider call, so a failed listing leaves the list empty instead
			// of holding the previous results.
			listedFiles.Clear();
			remote_file_path.q(remoteDirectory.E());

			TextBuilder new_path;
			TextBuilder file_name;

			switch (serviceProvider)
			{
				case 0:

					new_path = new TextBuilder();
					file_name = new TextBuilder();

					TransferBase.SplitLastSegment(remote_file_path.E(), new_path, file_name, true);

					// When the bucket part's x() is 0, nI() is called instead of the paged loop
					// below.
					if (new_path.x() == 0)
					{
						amazonS3Client.nI();
					}
					else
					{
						amazonS3Client.C(new_path.E());

						if (!this.recursiveDirList)
						{
							amazonS3Client.o("/");
						}

						if (file_name.x() > 0)
						{

							// file_name receives q("/") unless Nl("/") already holds. It is then
							// passed to KK, with Kq(true).
							if (!file_name.Nl("/"))
							{
								file_name.q("/");
							}
							amazonS3Client.KK(file_name.E());
							amazonS3Client.Kq(true);
						}

						try
						{

							// The body always runs at least once, and repeats while m(nK())
							// returns more than 0.
							do
							{
								amazonS3Client.nS();
							}
							while (((ByteConstants)this).m(amazonS3Client.nK()) > 0);
						}
						finally
						{
							amazonS3Client.KK("");
							amazonS3Client.Kq(false);
							amazonS3Client.o("");
						}
					}

					break;

				case 6:

					// Providers 6, 12, 9, 13 and 14 receive recursiveDirList as an argument.
					// Providers 11, 1, 2, 3, 10 and 4 receive only the path.
					azureBlobClient.s(remote_file_path.E(), this.recursiveDirList);

					break;

				case 11:

					azureFileClient.C(remote_file_path.E());

					break;

				case 12:

					backblazeClient.j(remote_file_path.E(), this.recursiveDirList);

					break;

				case 1:

					virtualFileSystem.Purge(remote_file_path.E());

					break;

				case 8:

					new_path = new TextBuilder();
					file_name = new TextBuilder();

					TransferBase.SplitLastSegment(remote_file_path.E(), new_path, file_name, true);

					if (new_path.x() == 0)
					{
						digitalOceanClient.nI();
					}
					else
					{
						digitalOceanClient.C(new_path.E());

						if (!this.recursiveDirList)
						{
							digitalOceanClient.o("/");
						}

						if (file_name.x() > 0)
						{

							if (!file_name.Nl("/"))
							{
								file_name.q("/");
							}
							digitalOceanClient.KK(file_name.E());
							digitalOceanClient.Kq(true);
						}

						try
						{

							do
							{
								digitalOceanClient.nS();
							}
							while (((ByteConstants)this).m(digitalOceanClient.nK()) > 0);
						}
						finally
						{
							digitalOceanClient.KK("");
							digitalOceanClient.Kq(false);
							digitalOceanClient.o("");
						}
					}

					break;

				case 2:

					transferSession.ProcessAll(remote_file_path.E());

					break;

				case 3:

					googleDriveClient.AddPageTokenFilter(remote_file_path.E());

					break;

				case 9:

					cloudFileOperations.ScanDirectory(remote_file_path.E(), this.recursiveDirList);

					break;

				case 10:

					hadoopFileSystem.ListDirectory(remote_file_path.E());

					break;

				case 13:

					ibmStorage.ScanDirectory(remote_file_path.E(), this.recursiveDirList);

					break;

				case 14:

					linodeOperations.ScanDirectory(remote_file_path.E(), this.recursiveDirList);

					break;

				case 4:

					folderCursor.CreateFolder(remote_file_path.E());

					break;

				case 7:

					new_path = new TextBuilder();
					file_name = new TextBuilder();

					TransferBase.SplitLastSegment(remote_file_path.E(), new_path, file_name, true);

					if (new_path.x() == 0)
					{
						wasabiStorage.nI();
					}
					else
					{
						wasabiStorage.C(new_path.E());

						if (!this.recursiveDirList)
						{
							wasabiStorage.o("/");
						}

						if (file_name.x() > 0)
						{

							if (!file_name.Nl("/"))
							{
								file_name.q("/");
							}
							wasabiStorage.KK(file_name.E());
							wasabiStorage.Kq(true);
						}

						try
						{

							do
							{
								wasabiStorage.nS();
							}
							while (((ByteConstants)this).m(wasabiStorage.nK()) > 0);
						}
						finally
						{
							wasabiStorage.KK("");
							wasabiStorage.Kq(false);
							wasabiStorage.o("");
						}
					}

					break;
			}

		}

		/// <summary>
		/// The resolved path is split into a bucket and a folder key with the true flag for
		/// providers 0, 8 and 7, and into parent and name with the false flag for 1, 3 and 4. The
		/// remaining providers take the whole path. remoteFile is then passed the resolved path.
		/// </summary>
		private void MakeRemoteDirectory(System.String wildcards)
		{
			TextBuilder remote_dir_path = new TextBuilder();

			ResolvePath(wildcards, remoteDirectory.E(), remote_dir_path);

			TextBuilder parent_path;
			TextBuilder dir_name;

			switch (serviceProvider)
			{
				case 0:

					TextBuilder bucket = new TextBuilder();
					TextBuilder folder_key = new TextBuilder();

					TransferBase.SplitLastSegment(remote_dir_path.E(), bucket, folder_key, true);
					amazonS3Client.C(bucket.E());

					// When folder_key's x() is 0, nB() is called. Otherwise folder_key gets q("/")
					// unless Nl("/") holds, then goes to KN.
					if (folder_key.x() == 0)
					{
						amazonS3Client.nB();
					}
					else
					{

						if (!folder_key.Nl("/"))
						{
							folder_key.q("/");
						}
						amazonS3Client.KN(folder_key.E());
					}
					break;

				case 6:

					azureBlobClient.SetPrefix(remote_dir_path.E());

					break;

				case 11:

					azureFileClient.K(remote_dir_path.E());

					break;

				case 12:

					backblazeClient.o(remote_dir_path.E());

					break;

				case 1:

					parent_path = new TextBuilder();
					dir_name = new TextBuilder();

					TransferBase.SplitLastSegment(remote_dir_path.E(), parent_path, dir_name, false);
					virtualFileSystem.SetHeaderIfValue(parent_path.E(), dir_name.E());

					break;

				case 8:

					TextBuilder bucket2 = new TextBuilder();
					TextBuilder folder_key2 = new TextBuilder();

					TransferBase.SplitLastSegment(remote_dir_path.E(), bucket2, folder_key2, true);
					digitalOceanClient.C(bucket2.E());

					if (folder_key2.x() == 0)
					{
						digitalOceanClient.nB();
					}
					else
					{

						if (!folder_key2.Nl("/"))
						{
							folder_key2.q("/");
						}
						digitalOceanClient.KN(folder_key2.E());
					}
					break;

				case 2:

					transferSession.Cancel(remote_dir_path.E());

					break;

				case 3:

					parent_path = new TextBuilder();
					dir_name = new TextBuilder();

					TransferBase.SplitLastSegment(remote_dir_path.E(), parent_path, dir_name, false);
					googleDriveClient.HasValueAt(parent_path.E(), dir_name.E());

					break;

				case 9:

					cloudFileOperations.DeleteItem(remote_dir_path.E());

					break;

				case 10:

					hadoopFileSystem.MakeDirectory(remote_dir_path.E());

					break;

				case 13:

					ibmStorage.DeleteItem(remote_dir_path.E());

					break;

				case 14:

					linodeOperations.DeleteItem(remote_dir_path.E());

					break;

				case 4:

					parent_path = new TextBuilder();
					dir_name = new TextBuilder();

					TransferBase.SplitLastSegment(remote_dir_path.E(), parent_path, dir_name, false);
					folderCursor.WriteAttribute(parent_path.E(), dir_name.E());

					break;

				case 7:

					TextBuilder bucket3 = new TextBuilder();
					TextBuilder folder_key3 = new TextBuilder();

					TransferBase.SplitLastSegment(remote_dir_path.E(), bucket3, folder_key3, true);
					wasabiStorage.C(bucket3.E());

					if (folder_key3.x() == 0)
					{
						wasabiStorage.nB();
					}
					else
					{

						if (!folder_key3.Nl("/"))
						{
							folder_key3.q("/");
						}
						wasabiStorage.KN(folder_key3.E());
					}
					break;
			}

			// Reached only when the provider call did not throw, so a failed creation leaves
			// remoteFile as it was.
			remoteFile.C(remote_dir_path.E());
		}

		/// <summary>
		/// For providers 0, 8 and 7 with an empty folder key (x() is 0), nS() runs first. Then KI
		/// is called with the GetContentType() of each entry of nn(), and nc() follows. Otherwise
		/// the folder key gets q("/") unless Nl("/") holds, and goes to KI.
		/// </summary>
		private void RemoveRemoteDirectory(System.String wildcards)
		{
			TextBuilder src_path = new TextBuilder();

			ResolvePath(wildcards, remoteDirectory.E(), src_path);

			switch (serviceProvider)
			{
				case 0:

					TextBuilder bucket = new TextBuilder();
					TextBuilder folder_key = new TextBuilder();

					TransferBase.SplitLastSegment(src_path.E(), bucket, folder_key, true);
					amazonS3Client.C(bucket.E());

					if (folder_key.x() == 0)
					{
						amazonS3Client.nS();

						// nn().Count is read again on each pass, so the bound follows whatever
						// nn() returns as KI is called.
						for (int file_index = 0; file_index < amazonS3Client.nn().Count; ++file_index)
						{
							amazonS3Client.KI(((ObjectOptions)amazonS3Client.nn()[file_index]).GetContentType());
						}

						amazonS3Client.nc();
					}
					else
					{

						if (!folder_key.Nl("/"))
						{
							folder_key.q("/");
						}
						amazonS3Client.KI(folder_key.E());
					}

					break;

				case 6:

					azureBlobClient.SetApiVersion(src_path.E());

					break;

				case 11:

					azureFileClient.B(src_path.E());

					break;

				case 12:

					backblazeClient.I(src_path.E());

					break;

				case 1:

					virtualFileSystem.SetInitializationVector(src_path.E());

					break;

				case 8:

					TextBuilder bucket2 = new TextBuilder();
					TextBuilder folder_key2 = new TextBuilder();

					TransferBase.SplitLastSegment(src_path.E(), bucket2, folder_key2, true);
					digitalOceanClient.C(bucket2.E());

					if (folder_key2.x() == 0)
					{
						digitalOceanClient.nS();

						for (int file_index = 0; file_index < digitalOceanClient.nn().Count; ++file_index)
						{
							digitalOceanClient.KI(((ObjectOptions)digitalOceanClient.nn()[file_index]).GetContentType());
						}

						digitalOceanClient.nc();
					}
					else
					{

						if (!folder_key2.Nl("/"))
						{
							folder_key2.q("/");
						}
						digitalOceanClient.KI(folder_key2.E());
					}

					break;

				case 2:

					transferSession.Restart(src_path.E());

					break;

				case 3:

					googleDriveClient.SetEncryptionKey(src_path.E());

					break;

				case 9:

					cloudFileOperations.ListFiles(src_path.E());

					break;

				case 10:

					hadoopFileSystem.DeleteEntry(src_path.E());

					break;

				case 13:

					ibmStorage.ListFiles(src_path.E());

					break;

				case 14:

					linodeOperations.ListFiles(src_path.E());

					break;

				case 4:

					folderCursor.SetCreateLinkScope(src_path.E());

					break;

				case 7:

					TextBuilder bucket3 = new TextBuilder();
					TextBuilder folder_key3 = new TextBuilder();

					TransferBase.SplitLastSegment(src_path.E(), bucket3, folder_key3, true);
					wasabiStorage.C(bucket3.E());

					if (folder_key3.x() == 0)
					{
						wasabiStorage.nS();

						for (int file_index = 0; file_index < wasabiStorage.nn().Count; ++file_index)
						{
							wasabiStorage.KI(((ObjectOptions)wasabiStorage.nn()[file_index]).GetContentType());
						}

						wasabiStorage.nc();
					}
					else
					{

						if (!folder_key3.Nl("/"))
						{
							folder_key3.q("/");
						}
						wasabiStorage.KI(folder_key3.E());
					}

					break;
			}

		}

		/// <summary>
		/// dst_path is the new name, not a path. A value for which Gl("/") holds is rejected with
		/// 601 before ResolvePath. The old name comes from remoteFile resolved against
		/// remoteDirectory.
		/// </summary>
		private void RenameRemoteFile(System.String dst_path)
		{
			TextBuilder remote_dir_path = new TextBuilder();
			remote_dir_path.C(dst_path);

			if (remoteFile.x() == 0)
			{
				throw new ArchiveException(604, "Please specify a remote file for rename.");
			}

			if (remote_dir_path.Gl("/"))
			{
				throw new ArchiveException(601, "Renaming a file to a different path is not supported.");
			}
			// The builder that held dst_path for the Gl check is reused to hold the resolved
			// source path, after s().
			remote_dir_path.s();
			ResolvePath(remoteFile.E(), remoteDirectory.E(), remote_dir_path);

			switch (serviceProvider)
			{
				// Providers 0, 6, 11, 12 and 8 throw 601 here, after PrepareProvider has already
				// configured the client.
				case 0:

					throw new ArchiveException(601, "RenameFile is not supported for AmazonS3.");

				case 6:

					throw new ArchiveException(601, "RenameFile is not supported for AzureBlob.");

				case 11:

					throw new ArchiveException(601, "RenameFile is not supported for AzureFile.");

				case 12:

					throw new ArchiveException(601, "RenameFile is not supported for BackblazeB2.");

				case 1:

					// Providers 1, 2, 3, 10 and 4 call Reset on the client's GetLocalFiles()
					// before renaming, so the local files PrepareProvider just set are not used by
					// the rename.
					virtualFileSystem.GetLocalFiles().Reset();
					virtualFileSystem.Overwrite2(remote_dir_path.E(), dst_path);

					break;

				case 8:

					throw new ArchiveException(601, "RenameFile is not supported for DigitalOcean.");

				case 2:

					((TransferBase)transferSession).GetLocalFiles().Reset();
					transferSession.WriteAttribute(remote_dir_path.E(), dst_path);

					break;

				case 3:

					((TransferBase)googleDriveClient).GetLocalFiles().Reset();
					googleDriveClient.UpdateResourceName(remote_dir_path.E(), dst_path);

					break;

				case 9:

					cloudFileOperations.RenameFile(remote_dir_path.E(), dst_path);

					break;

				case 10:

					hadoopFileSystem.GetLocalFiles().Reset();
					hadoopFileSystem.HasValueAt(remote_dir_path.E(), dst_path);

					break;

				case 13:

					ibmStorage.RenameFile(remote_dir_path.E(), dst_path);

					break;

				case 14:

					linodeOperations.RenameFile(remote_dir_path.E(), dst_path);

					break;

				case 4:

					((TransferBase)folderCursor).GetLocalFiles().Reset();
					folderCursor.RenameOrMove(remote_dir_path.E(), dst_path);

					break;

				case 7:

					// Provider 7 fills bucket and object name from the resolved source, requires
					// the bucket, and then calls CopyObject with dst_path.
					TextBuilder bucket = new TextBuilder();
					TextBuilder object_name = new TextBuilder();

					TransferBase.SplitLastSegment(remote_dir_path.E(), bucket, object_name, true);
					RequireRemotePath(bucket);
					wasabiStorage.C(bucket.E());
					wasabiStorage.CopyObject(object_name.E(), dst_path);

					break;
			}

		}

		/// <summary>
		/// Requires a remote name (604) and a local file or input stream (611). The name is then
		/// resolved against remoteDirectory. Every branch sets the client's start byte to 0 and
		/// gives it inputStream (null when a local file is the source). Existing items are handled
		/// per provider: some branches probe and throw 608, some delete first, and others pass
		/// overwrite on.
		/// </summary>
		private void UploadRemoteFile()
		{
			TextBuilder remote_file_path = new TextBuilder();

			TextBuilder new_path;
			TextBuilder file_name;

			System.Boolean item_exists;
			System.Boolean keep_version;

			if (remoteFile.x() == 0)
			{
				throw new ArchiveException(604, "Please specify a remote file for upload.");
			}

			if (this.localFiles.GetLength() == 0 && inputStream == null)
			{
				throw new ArchiveException(611, "Please specify a local file for upload.");
			}
			ResolvePath(remoteFile.E(), remoteDirectory.E(), remote_file_path);

			switch (serviceProvider)
			{
				case 0:

					new_path = new TextBuilder();
					file_name = new TextBuilder();

					TransferBase.SplitLastSegment(remote_file_path.E(), new_path, file_name, true);
					RequireRemotePath(new_path);
					amazonS3Client.SetStartByte(0L);
					amazonS3Client.C(new_path.E());

					// With overwrite false, KG is called on the object name. Any ArchiveException
					// from KG counts as the item being absent, and a successful KG throws 608
					// before anything is uploaded. With overwrite true, no probe is made.
					if (!overwrite)
					{
						item_exists = false;

						try
						{
							amazonS3Client.KG(file_name.E());
							item_exists = true;
						}
						catch (ArchiveException)
						{
						}

						if (item_exists)
						{
							throw new ArchiveException(608, "Item with the same name already exists.");
						}
					}
					amazonS3Client.SetInputStream(inputStream);
					amazonS3Client.KN(file_name.E());

					break;

				case 6:

					azureBlobClient.SetInputStream(inputStream);
					azureBlobClient.SetStartByte(0L);
					azureBlobClient.SetAccountName(remote_file_path.E());

					break;

				case 11:

					azureFileClient.SetInputStream(inputStream);
					azureFileClient.SetStartByte(0L);
					azureFileClient.s(remote_file_path.E());

					break;

				case 12:

					backblazeClient.SetInputStream(inputStream);
					backblazeClient.SetStartByte(0L);
					backblazeClient.p(remote_file_path.E(), overwrite);

					break;

				case 1:

					new_path = new TextBuilder();
					file_name = new TextBuilder();
					keep_version = false;

					// Worked case: when Exists is true and overwrite is false, 608 is thrown. With
					// overwrite true and newVersionOnOverwrite false, the item is deleted and
					// SetHeader gets the parent and name parts. With newVersionOnOverwrite true,
					// nothing is deleted and SetPassword receives the full path.
					if (virtualFileSystem.Exists(remote_file_path.E()))
					{

						if (!overwrite)
						{
							throw new ArchiveException(608, "Item with the same name already exists.");
						}

						if (newVersionOnOverwrite)
						{
							keep_version = true;
						}
						else
						{
							virtualFileSystem.Delete(remote_file_path.E());
						}
					}
					virtualFileSystem.SetInputStream(inputStream);
					virtualFileSystem.SetStartByte(0L);

					if (keep_version)
					{
						virtualFileSystem.SetPassword(remote_file_path.E());
					}
					else
					{
						TransferBase.SplitLastSegment(remote_file_path.E(), new_path, file_name, false);
						virtualFileSystem.SetHeader(new_path.E(), file_name.E());
					}

					break;

				case 8:

					new_path = new TextBuilder();
					file_name = new TextBuilder();

					TransferBase.SplitLastSegment(remote_file_path.E(), new_path, file_name, true);
					RequireRemotePath(new_path);
					digitalOceanClient.SetStartByte(0L);
					digitalOceanClient.C(new_path.E());

					if (!overwrite)
					{
						item_exists = false;

						try
						{
							digitalOceanClient.KG(file_name.E());
							item_exists = true;
						}
						catch (ArchiveException)
						{
						}

						if (item_exists)
						{
							throw new ArchiveException(608, "Item with the same name already exists.");
						}
					}
					digitalOceanClient.SetInputStream(inputStream);
					digitalOceanClient.KN(file_name.E());

					break;

				case 2:

					// && short-circuits, so TryOpen is not called at all when overwrite is true.
					// Providers 10 and 4 below use the same form.
					if (!overwrite && transferSession.TryOpen(remote_file_path.E()))
					{
						throw new ArchiveException(608, "Item with the same name already exists.");
					}
					transferSession.SetInputStream(inputStream);
					transferSession.SetStartByte(0L);
					transferSession.SetFolderCursor(remote_file_path.E());

					break;

				case 3:

					new_path = new TextBuilder();
					file_name = new TextBuilder();

					// Provider 3 always deletes an existing item before storing when overwrite is
					// true. It has no keep-version path like provider 1.
					if (googleDriveClient.Exists(remote_file_path.E()))
					{

						if (!overwrite)
						{
							throw new ArchiveException(608, "Item with the same name already exists.");
						}
						else
						{
							googleDriveClient.Delete(remote_file_path.E());
						}
					}
					googleDriveClient.SetInputStream(inputStream);
					googleDriveClient.SetStartByte(0L);

					TransferBase.SplitLastSegment(remote_file_path.E(), new_path, file_name, false);
					googleDriveClient.Store(new_path.E(), file_name.E());

					break;

				case 9:

					cloudFileOperations.SetInputStream(inputStream);
					cloudFileOperations.SetStartByte(0L);
					// Providers 9, 13, 14 and 12 receive overwrite as an argument and make no
					// probe here.
					cloudFileOperations.UploadFile(remote_file_path.E(), overwrite);

					break;

				case 10:

					if (!overwrite && hadoopFileSystem.TryGetStatus(remote_file_path.E()))
					{
						throw new ArchiveException(608, "Item with the same name already exists.");
					}
					hadoopFileSystem.SetInputStream(inputStream);
					hadoopFileSystem.SetStartByte(0L);
					hadoopFileSystem.SetLocalFile(remote_file_path.E());

					break;

				case 13:

					ibmStorage.SetInputStream(inputStream);
					ibmStorage.SetStartByte(0L);
					ibmStorage.UploadFile(remote_file_path.E(), overwrite);

					break;

				case 14:

					linodeOperations.SetInputStream(inputStream);
					linodeOperations.SetStartByte(0L);
					linodeOperations.UploadFile(remote_file_path.E(), overwrite);

					break;

				case 4:

					new_path = new TextBuilder();
					file_name = new TextBuilder();

					if (!overwrite && folderCursor.SetSearchLink(remote_file_path.E()))
					{
						throw new ArchiveException(608, "Item with the same name already exists.");
					}
					folderCursor.SetInputStream(inputStream);
					folderCursor.SetStartByte(0L);

					TransferBase.SplitLastSegment(remote_file_path.E(), new_path, file_name, false);
					folderCursor.ExecuteWithMode(new_path.E(), file_name.E());

					break;

				case 7:

					new_path = new TextBuilder();
					file_name = new TextBuilder();

					TransferBase.SplitLastSegment(remote_file_path.E(), new_path, file_name, true);
					RequireRemotePath(new_path);
					wasabiStorage.SetStartByte(0L);
					wasabiStorage.C(new_path.E());

					if (!overwrite)
					{
						item_exists = false;

						try
						{
							wasabiStorage.KG(file_name.E());
							item_exists = true;
						}
						catch (ArchiveException)
						{
						}

						if (item_exists)
						{
							throw new ArchiveException(608, "Item with the same name already exists.");
						}
					}
					wasabiStorage.SetInputStream(inputStream);
					wasabiStorage.KN(file_name.E());

					break;
			}

		}

		/// <summary>
		/// The source is remoteFile resolved against remoteDirectory, while dst_path is passed on
		/// as given. Providers 0, 8 and 7 fill bucket and name from both the source and dst_path,
		/// require both bucket parts, and call d with the source name and the destination parts.
		/// </summary>
		private void MoveRemoteFile(System.String dst_path)
		{
			TextBuilder remote_dir_path = new TextBuilder();
			remote_dir_path.C(dst_path);

			TextBuilder new_path;
			TextBuilder file_name;
			TextBuilder dst_bucket;
			TextBuilder dst_name;

			if (remoteFile.x() == 0)
			{
				throw new ArchiveException(604, "Please specify a remote file for rename.");
			}
			// The builder loaded with dst_path is emptied with s() and reused for the resolved
			// source path. dst_path itself is not resolved against remoteDirectory.
			remote_dir_path.s();
			ResolvePath(remoteFile.E(), remoteDirectory.E(), remote_dir_path);

			switch (serviceProvider)
			{
				case 0:

					new_path = new TextBuilder();
					file_name = new TextBuilder();
					dst_bucket = new TextBuilder();
					dst_name = new TextBuilder();

					TransferBase.SplitLastSegment(remote_dir_path.E(), new_path, file_name, true);
					TransferBase.SplitLastSegment(dst_path, dst_bucket, dst_name, true);
					// Both checks throw the same 604 message. Providers 0 and 8 test the
					// destination first, while provider 7 tests the source first.
					RequireRemotePath(dst_bucket);
					RequireRemotePath(new_path);
					amazonS3Client.C(new_path.E());
					amazonS3Client.d(file_name.E(), dst_bucket.E(), dst_name.E());

					break;

				case 6:

					azureBlobClient.B(remote_dir_path.E(), dst_path);

					break;

				case 11:

					azureFileClient.m(remote_dir_path.E(), dst_path);

					break;

				case 12:

					backblazeClient.DeleteFileVersions(remote_dir_path.E(), dst_path);

					break;

				case 1:

					// Providers 1, 2, 3, 10 and 4 call Reset on the client's GetLocalFiles()
					// before the call, as RenameRemoteFile does.
					virtualFileSystem.GetLocalFiles().Reset();
					virtualFileSystem.CopyTo(remote_dir_path.E(), dst_path);

					break;

				case 8:

					new_path = new TextBuilder();
					file_name = new TextBuilder();
					dst_bucket = new TextBuilder();
					dst_name = new TextBuilder();

					TransferBase.SplitLastSegment(remote_dir_path.E(), new_path, file_name, true);
					TransferBase.SplitLastSegment(dst_path, dst_bucket, dst_name, true);
					RequireRemotePath(dst_bucket);
					RequireRemotePath(new_path);
					digitalOceanClient.C(new_path.E());
					digitalOceanClient.d(file_name.E(), dst_bucket.E(), dst_name.E());

					break;

				case 2:

					((TransferBase)transferSession).GetLocalFiles().Reset();
					transferSession.CancelFile(remote_dir_path.E(), dst_path);

					break;

				case 3:

					((TransferBase)googleDriveClient).GetLocalFiles().Reset();
					googleDriveClient.Link(remote_dir_path.E(), dst_path);

					break;

				case 9:

					cloudFileOperations.MoveFile(remote_dir_path.E(), dst_path);

					break;

				case 10:

					hadoopFileSystem.GetLocalFiles().Reset();
					hadoopFileSystem.CopyFile(remote_dir_path.E(), dst_path);

					break;

				case 13:

					ibmStorage.MoveFile(remote_dir_path.E(), dst_path);

					break;

				case 14:

					linodeOperations.MoveFile(remote_dir_path.E(), dst_path);

					break;

				case 4:

					((TransferBase)folderCursor).GetLocalFiles().Reset();
					folderCursor.ApplyParsedPair(remote_dir_path.E(), dst_path);

					break;

				case 7:

					new_path = new TextBuilder();
					file_name = new TextBuilder();
					dst_bucket = new TextBuilder();
					dst_name = new TextBuilder();

					TransferBase.SplitLastSegment(remote_dir_path.E(), new_path, file_name, true);
					TransferBase.SplitLastSegment(dst_path, dst_bucket, dst_name, true);
					RequireRemotePath(new_path);
					RequireRemotePath(dst_bucket);
					wasabiStorage.C(new_path.E());
					wasabiStorage.d(file_name.E(), dst_bucket.E(), dst_name.E());

					break;
			}

		}

		/// <summary>
		/// Guards against starting an action, or changing the remote directory, while RunAction is
		/// between setting currentAction and its finally block.
		/// </summary>
		private void CheckNotBusy()
		{

			if (currentAction != 0)
			{
				throw new ArchiveException(143, "Busy performing current action");
			}

		}

		/// <summary>
		/// Throws 604 "RemotePath must be specified." when x() of the given part is 0. It is used
		/// on bucket parts before any bucket-style request.
		/// </summary>
		private void RequireRemotePath(TextBuilder remote_dir)
		{
			if (remote_dir.x() == 0)
			{
				throw new ArchiveException(604, "RemotePath must be specified.");
			}

		}

		/// <summary>
		/// out_path is first loaded with wildcards. Only when that gives x() above 0 and NC("/")
		/// does not hold is it rebuilt from dir_path, a "/" and wildcards. A "/" goes before
		/// dir_path only when dir_path itself has x() above 0 and fails NC("/"). Otherwise dir_path
		/// is ignored.
		/// </summary>
		private void ResolvePath(System.String wildcards, System.String dir_path, TextBuilder out_path)
		{
			out_path.C(wildcards);

			if (out_path.x() > 0 && !out_path.NC("/"))
			{
				out_path.C(dir_path);

				if (out_path.x() > 0 && !out_path.NC("/"))
				{
					out_path.C("/");
					out_path.q(dir_path);
				}
				out_path.q("/");
				out_path.q(wildcards);
			}

		}

		/// <summary>
		/// Returns the H() result of a FileHandle built from the holder's GetString().
		/// DownloadRemoteFile uses it for both the overwrite check and the resume check.
		/// </summary>
		private System.Boolean LocalFileExists(TextHolder source_file)
		{
			System.Boolean return_bool = false;

			if (new FileHandle(source_file.GetString()).H())
			{
				return_bool = true;
			}
			return return_bool;
		}

		/// <summary>
		/// Does nothing when either the text or dateFormat has x() of 0, leaving the value as the
		/// provider sent it. Otherwise the text is parsed against dateFormats and written back in
		/// dateFormat.
		/// </summary>
		private void NormalizeDate(TextBuilder file_date_text)
		{
			TextBuilder mask = new TextBuilder();
			mask.C(dateFormat.E());

			FlexibleDate file_date;
			int hour;

			if (file_date_text.x() > 0 && mask.x() > 0)
			{
				file_date = new FlexibleDate(FlexibleDate.ParseWithFormats(file_date_text.E(), dateFormats, true));

				// For providers other than 1, and when Nl("Z") holds for the text,
				// UtcOffsetHours() hours are added before formatting. An offset of 2 moves the
				// parsed time 2 hours later.
				if (serviceProvider != 1 && file_date_text.Nl("Z"))
				{
					hour = file_date.UtcOffsetHours();
					file_date.AddHours(hour);
				}
				file_date_text.C(file_date.Format(dateFormat.E()));
			}
		}

		/// <summary>
		/// Arguments are passed straight through. src_path is the listed name and remote_path is
		/// the mask, which QueueFile takes from remoteFile.
		/// </summary>
		private System.Boolean MatchesMask(TextBuilder src_path, TextBuilder remote_path, System.Boolean ignore_case)
		{
			System.Boolean match_ok = WildcardMatcher2.MatchesIgnoreCase(src_path.E(), remote_path.E(), ignore_case);

			return match_ok;
		}

		/// <summary>
		/// oStrParts is cleared first, and only non-empty parts are kept. If StringHelper.OF
		/// returned "", "a", "", "b", the list becomes a, b.
		/// </summary>
		private void SplitPath(System.String str, System.String delim, StringList oStrParts)
		{
			oStrParts.Clear();

			string[] parts = StringHelper.OF(str, delim);

			for (int index = 0; index < parts.Length; ++index)
			{

				if (parts[index].Length > 0)
				{
					oStrParts.Add(parts[index]);
				}
			}
		}

		/// <summary>
		/// Entries are kept only while a listing (action 7) runs, and only if remoteFile's x() is 0
		/// or the name matches it as a mask. Accepted entries have LastModified normalized, are
		/// stored in listedFiles and are raised through OnEncryptedFile. A null Path leaves
		/// file_info as newly constructed for the match.
		/// </summary>
		public void QueueFile(string Path, bool isDir, long FileSize, string LastModified, string Id)
		{
			var file_info = new TextBuilder();

			if (Path != null)
			{
				file_info.C(Path);
			}

			if (currentAction == 7 && (remoteFile.x() == 0 || MatchesMask(file_info, remoteFile, ignoreMaskCase)))
			{
				var file_info2 = new TextBuilder();

				file_info2.C(LastModified);

				this.NormalizeDate(file_info2);

				LastModified = file_info2.E();
				// The QueuedFile holds the normalized date, so NormalizedFileName and the
				// OnEncryptedFile callback see the same text.
				var listed_file = new QueuedFile(Path, LastModified, isDir, FileSize, Id);
				listedFiles.Add((object)listed_file);
				OnEncryptedFile(Path, isDir, FileSize, LastModified);
			}

		}

		/// <summary>
		/// These sink methods only route calls to the matching On* forwarder, and do nothing when
		/// statusLog is null.
		/// </summary>
		public void ForwardProgress(int Value)
		{
			this.OnEncIndex(Value);
		}

		public void LogMessage(int Action, string Source)
		{
			this.OnEncLabel(Action, Source);
		}

		public void RaiseNotification(int TraceFlags, string Msg, string Suffix)
		{
			OnEncPair(TraceFlags, Msg, Suffix);
		}

		public void ReportProgress(int TransferType, long BytesTransferred, long BytesTotal, int PercentDone)
		{
			OnEncRange(TransferType, BytesTransferred, BytesTotal, PercentDone);
		}

		public void RaiseData(byte[] FileBuffer, string FileName, string FileType, string FileMask, bool[] RetVal)
		{
			OnEnvelope(FileBuffer, FileName, FileType, FileMask, RetVal);
		}

		public void RaiseStatus(string Message)
		{
			OnMessage(Message);
		}

		public void RaiseState(int Token)
		{
			OnEncCount(Token);
		}

		/// <summary>
		/// When transferEventOnly is true, NB() is called on the current provider's client first;
		/// an unlisted provider value skips that call. OnEncTransfer is called afterwards in every
		/// case.
		/// </summary>
		public void SendBytes(int Si, long BytesProcessed, int BytesChunk, byte[] pBuf)
		{
			if (transferEventOnly)
			{

				switch (serviceProvider)
				{
					case 0:
						amazonS3Client.NB();
						break;
					case 6:
						azureBlobClient.NB();
						break;
					case 11:
						azureFileClient.NB();
						break;
					case 12:
						backblazeClient.NB();
						break;
					case 1:
						virtualFileSystem.NB();
						break;
					case 8:
						digitalOceanClient.NB();
						break;
					case 2:
						transferSession.NB();
						break;
					case 3:
						googleDriveClient.NB();
						break;
					case 9:
						cloudFileOperations.NB();
						break;
					case 10:
						hadoopFileSystem.NB();
						break;
					case 13:
						ibmStorage.NB();
						break;
					case 14:
						linodeOperations.NB();
						break;
					case 4:
						folderCursor.NB();
						break;
					case 7:
						wasabiStorage.NB();
						break;
					default:
						break;
				}
			}
			OnEncTransfer(Si, BytesProcessed, BytesChunk, pBuf);
		}

		/// <summary>
		/// All On* methods below follow this pattern: they forward unchanged to statusLog and do
		/// nothing when no owner log was given in the constructor.
		/// </summary>
		public void OnEncryptedFile(System.String file_path, System.Boolean isDir, System.Int64 file_size, System.String LastModified)
		{

			if (statusLog != null)
			{
				statusLog.OnEncryptedFile(file_path, isDir, file_size, LastModified);
			}
		}

		public void OnEncIndex(int Value)
		{

			if (statusLog != null)
			{
				statusLog.OnEncIndex(Value);
			}
		}

		public override void OnEncLabel(int Action, string Source)
		{

			if (statusLog != null)
			{
				statusLog.OnEncLabel(Action, Source);
			}
		}

		public void OnEncPair(int TraceFlags, string Msg, string Suffix)
		{

			if (statusLog != null)
			{
				statusLog.OnEncPair(TraceFlags, Msg, Suffix);
			}
		}

		public void OnEncRange(int TransferType, long BytesTransferred, long BytesTotal, int PercentDone)
		{

			if (statusLog != null)
			{
				statusLog.OnEncRange(TransferType, BytesTransferred, BytesTotal, PercentDone);
			}
		}

		public void OnEnvelope(byte[] FileBuffer, string FileName, string FileType, string FileMask, bool[] RetVal)
		{

			if (statusLog != null)
			{
				statusLog.OnEnvelope(FileBuffer, FileName, FileType, FileMask, RetVal);
			}
		}

		public void OnMessage(string Message)
		{

			if (statusLog != null)
			{
				statusLog.OnMessage(Message);
			}
		}

		public void OnEncCount(int Token)
		{

			if (statusLog != null)
			{
				statusLog.OnEncCount(Token);
			}
		}

		public void OnEncTransfer(int Si, long BytesProcessed, int BytesChunk, byte[] pBuf)
		{

			if (statusLog != null)
			{
				statusLog.OnEncTransfer(Si, BytesProcessed, BytesChunk, pBuf);
			}
		}
	}
}
