/*
 * Runs remote file operations against one of fifteen numbered service providers, chosen by
 * serviceProvider (0 to 14), through a single object that keeps paths, credentials, flags and a
 * current directory. Each public action goes through RunAction: it refuses to start while another
 * action runs, pushes every stored setting into the provider client, builds that client on first
 * use, and then calls a per-action core method. The core method resolves paths against
 * currentDirectory and calls the client. Provider clients report back through the Notify methods,
 * AddTransferItem and SendChunk, which forward to the owner's listener. Listing results are
 * collected in transferQueue.
 */
using System;

namespace QueryRewriting {
	internal sealed partial class TransferClient : TlsSessionBase, IEventListener, IDriveConfigurable {
		/// <summary>
		/// Set through the "CreateSubFolder" option. While false, EnsureParentFolder returns at
		/// once, so MoveFile never creates missing folders on the target side.
		/// </summary>
		private bool createSubFolder;
		/// <summary>
		/// Set through the "AllowTransferEventOnly" option. It lets DownloadCore run with neither a
		/// local file nor a downloadTarget stream, and it makes SendChunk call BK() on the active
		/// client before each chunk event.
		/// </summary>
		private bool allowTransferEventOnly;
		/// <summary>
		/// Passed unchanged to the client's o() on every action; no range check is made here.
		/// </summary>
		private int retryCount;
		/// <summary>
		/// Reset sets this to true. It is the ignoreCase argument to MatchesMask when listed names
		/// are filtered by remotePath.
		/// </summary>
		private bool ignoreFileMaskCasing;
		/// <summary>
		/// Read only by the provider 1 branch of UploadCore, and only when the target exists and
		/// overwrite is true.
		/// </summary>
		private bool newVersionOnOverwrite;
		private bool overwrite;
		protected internal bool recursiveDirList;
		/// <summary>
		/// Selects the provider for every switch in this class. SetServiceProvider keeps it within
		/// 0 to 14, and the NormalizedFileName message ties value 3 to GoogleDrive.
		/// </summary>
		private int serviceProvider;
		/// <summary>
		/// Given to the client's v() in ConfigureProvider and checked by DownloadCore. UploadCore
		/// overrides it by calling v(0L) before each upload.
		/// </summary>
		private long startByte;
		/// <summary>
		/// Provider clients start as null. HandleOption or ConfigureProvider builds one the first
		/// time it is needed, and the client is then reused until Reset clears it again. An action
		/// only touches the client that matches serviceProvider.
		/// </summary>
		private AzureBlobClient azureBlobClient;
		private BoxClient boxClient;
		private BackblazeB2Client backblazeClient;
		private FtpClient ftpClient;
		private GoogleCloudClient googleCloudClient;
		private GoogleDriveClient googleDriveClient;
		private OneDriveClient oneDriveClient;
		private OneDriveResource webDavClient;
		private SharePointResource sharePointClient;
		/// <summary>
		/// Zero means idle. Otherwise it holds the code RunAction is running: 1 delete file, 2
		/// remove directory, 3 upload, 4 download, 5 rename, 6 create directory, 7 list, 8 move.
		/// </summary>
		private int currentAction;
		private FirewallSettings firewall;
		private ConnectionSettings connectionSettings;
		/// <summary>
		/// Sent to each client through VVw, while proxySecuritySettings goes through ur. Reset
		/// leaves all three certificate fields unchanged.
		/// </summary>
		private CertificateFingerprint securitySettings;
		private CertificateFingerprint proxySecuritySettings;
		/// <summary>
		/// Written only in ConfigureProvider, from the client's NV() after the other security
		/// settings are pushed. It stays null until the first action is configured.
		/// </summary>
		private CertificateFingerprint activeSecuritySettings;
		private int connectionLimit;
		/// <summary>
		/// Assigned only in the constructor, and only when the owner implements IEventListener.
		/// Without it, every On method drops its event.
		/// </summary>
		private IEventListener listener;
		/// <summary>
		/// Reset calls ResetAll on whichever object is held here, which may be one given through
		/// SetTransferOptions. ConfigureProvider reads different numbered values from it per
		/// provider.
		/// </summary>
		private AuthSettings transferOptions = new AuthSettings();
		/// <summary>
		/// ListCore clears this at the start of each listing, and Reset clears it too.
		/// AddTransferItem fills it, and the NormalizedFileName option reads items from it by
		/// index.
		/// </summary>
		private AssertionList transferQueue = new AssertionList();
		private TextBuffer fileDescription = new TextBuffer();
		/// <summary>
		/// Output pattern for listed timestamps. When it has zero q() length, FormatDate leaves
		/// timestamps as received.
		/// </summary>
		private TextBuffer dateFormat = new TextBuffer();
		private TextBuffer userName = new TextBuffer();
		private TextBuffer encryptionIv = new TextBuffer();
		private TextBuffer encryptionKey = new TextBuffer();
		private FileBuffer localFile = new FileBuffer();
		private TextBuffer localHost = new TextBuffer();
		/// <summary>
		/// Holds the remote file for download, upload, rename and move, and the name mask during a
		/// listing. DeleteFileCore writes the resolved path back here.
		/// </summary>
		private TextBuffer remotePath = new TextBuffer();
		/// <summary>
		/// ChangeDirectory keeps currentDirectory and directoryParts in step. Relative paths in
		/// every action are resolved against currentDirectory.
		/// </summary>
		private TextBuffer currentDirectory = new TextBuffer();
		private StringList directoryParts = new StringList();
		/// <summary>
		/// Optional streams used instead of a local file. Setting either one to a non-null stream
		/// clears the local file name.
		/// </summary>
		private CipherStream downloadTarget = null;
		private CipherStream uploadSource = null;

		/// <summary>
		/// The firewall and connection settings objects are created here and not in Reset, so
		/// ResetState keeps the same instances. Reset runs last, so every other field starts from
		/// its defaults.
		/// </summary>
		public TransferClient(object owner, object context) : base(context) {
			if (owner is IEventListener) {
				listener = (IEventListener) owner;
			}
			firewall = new FirewallSettings();
			connectionSettings = new ConnectionSettings();
			this.Reset();
		}

		/// <summary>
		/// Restores defaults and sets every provider client to null, so the next option or action
		/// builds a fresh client. The listener, firewall, connection and certificate settings are
		/// left as they are. currentAction is forced to 0 here without the CheckIdle test.
		/// </summary>
		private void Reset() {
			createSubFolder = false;
			allowTransferEventOnly = false;
			currentAction = 0;
			downloadTarget = null;
			retryCount = 0;
			ignoreFileMaskCasing = true;
			newVersionOnOverwrite = false;
			overwrite = false;
			recursiveDirList = false;
			directoryParts.B();
			serviceProvider = 0;
			startByte = 0L;
			uploadSource = null;
			connectionLimit = 0;
			s3Client = null;
			azureBlobClient = null;
			boxClient = null;
			ftpClient = null;
			backblazeClient = null;
			digitalOceanClient = null;
			googleCloudClient = null;
			googleDriveClient = null;
			googleStorageClient = null;
			oneDriveClient = null;
			ibmStorageClient = null;
			linodeClient = null;
			webDavClient = null;
			sharePointClient = null;
			sftpClient = null;
			transferOptions.ResetAll();
			fileDescription.v();
			// The default output pattern is stored with the same call the string setters use.
			dateFormat.k("yyyy-MM-dd'T'HH:mm:ss");
			transferQueue.Clear();
			userName.v();
			encryptionIv.v();
			encryptionKey.v();
			localFile.N();
			localHost.v();
			remotePath.v();
			currentDirectory.v();
		}

		public string GetFileDescription() {
			return fileDescription.L();
		}

		public void SetFileDescription(string value) {
			fileDescription.k(value);
		}

		public int GetRetryCount() {
			return retryCount;
		}

		public void SetRetryCount(int value) {
			retryCount = value;
		}

		public string GetEncryptionIv() {
			return encryptionIv.L();
		}

		public void SetEncryptionIv(string value) {
			encryptionIv.k(value);
		}

		public string GetEncryptionKey() {
			return encryptionKey.L();
		}

		public void SetEncryptionKey(string value) {
			encryptionKey.k(value);
		}

		public string GetUserName() {
			return userName.L();
		}

		public void SetUserName(string value) {
			userName.k(value);
		}

		public bool IsIdle() {
			return currentAction == 0;
		}

		/// <summary>
		/// Returns the same text as GetLocalFilePath.
		/// </summary>
		public string GetLocalFileName() {
			return this.GetLocalFilePath();
		}

		/// <summary>
		/// Passes the name to localFile.i, while SetLocalFileBuffer passes a whole FileBuffer to
		/// localFile.N. The stream setters call this with "" to drop the file name.
		/// </summary>
		public void SetLocalFileName(string value) {
			localFile.i(value);
		}

		public string GetLocalFilePath() {
			return localFile.P();
		}

		public void SetLocalFileBuffer(FileBuffer value) {
			localFile.N(value);
		}

		public string GetLocalHost() {
			return localHost.L();
		}

		public void SetLocalHost(string value) {
			localHost.k(value);
		}

		public bool GetOverwrite() {
			return overwrite;
		}

		public void SetOverwrite(bool value) {
			overwrite = value;
		}

		public string GetRemotePath() {
			return remotePath.L();
		}

		/// <summary>
		/// The value is stored with the same call the other setters use, then t("\\", "/") is
		/// applied, as ChangeDirectory does with its own input.
		/// </summary>
		public void SetRemotePath(string value) {
			remotePath.k(value);
			remotePath.t("\\", "/");
		}

		public string GetCurrentDirectory() {
			return currentDirectory.L();
		}

		/// <summary>
		/// Tracks the working directory locally; no provider is contacted. Relative input is
		/// applied part by part to directoryParts, and currentDirectory is then rebuilt from those
		/// parts. Error 604 is raised when ".." is used at the root.
		/// </summary>
		public void ChangeDirectory(string path) {
			TextBuffer target = new TextBuffer();
			// Changing directory while an action runs would change how the running action resolves
			// its paths, so it is refused with 143.
			CheckIdle();
			target.k(path);
			target.t("\\", "/");
			// Input with q() of zero or less, or input for which z("/") holds, resets both
			// currentDirectory and directoryParts to the root state.
			if (target.q() <= 0 || target.z("/")) {
				currentDirectory.k("");
				directoryParts.B();
				return;
			}
			StringList parts = new StringList();
			// Whether the path is absolute is decided from the whole text, before SplitPath drops
			// the zero-length pieces.
			bool absolute = target.IW("/");
			SplitPath(target.L(), "/", parts);
			// An absolute path replaces directoryParts with the new pieces, so the previous
			// directory plays no part.
			if (absolute) {
				directoryParts.B();
				for (int i = 0; i < parts.k(); i++) {
					directoryParts.j(parts.E(i));
				}
			} else {
				for (int i = 0; i < parts.k(); i++) {
					// A "." piece leaves the directory unchanged.
					if (C(".", parts.E(i)) == 0) {
						continue;
					}
					// A ".." piece drops the last entry by passing directoryParts.k() minus one
					// back to k. With no entries left it throws 604 instead of going below the
					// root.
					if (C("..", parts.E(i)) == 0) {
						if (directoryParts.k() <= 0) {
							throw new As4Exception(604, "Cannot change to parent directory. The current directory is the root.");
						}
						directoryParts.k(directoryParts.k() - 1);
					} else {
						directoryParts.j(parts.E(i));
					}
				}
			}
			// currentDirectory is rebuilt from scratch: "/" is passed to B ahead of each part, in
			// order.
			currentDirectory.v();
			for (int i = 0; i < directoryParts.k(); i++) {
				currentDirectory.B("/");
				currentDirectory.B(directoryParts.E(i));
			}
		}

		public int GetServiceProvider() {
			return serviceProvider;
		}

		/// <summary>
		/// Only 0 to 14 are accepted; for example, 15 or -1 raises 202. A client built for the
		/// previous provider stays in its field.
		/// </summary>
		public void SetServiceProvider(int value) {
			if (value < 0 || value >= 15) {
				throw new As4Exception(202, "Invalid service provider.");
			}
			serviceProvider = value;
		}

		public long GetStartByte() {
			return startByte;
		}

		public void SetStartByte(long value) {
			startByte = value;
		}

		public AuthSettings GetTransferOptions() {
			return transferOptions;
		}

		/// <summary>
		/// Replaces the held object, so later ConfigureProvider calls and Reset work on the
		/// caller's instance.
		/// </summary>
		public void SetTransferOptions(AuthSettings value) {
			transferOptions = value;
		}

		/// <summary>
		/// Returns the live list and not a snapshot, so the next ListDirectory clears what the
		/// caller holds.
		/// </summary>
		public AssertionList GetTransferQueue() {
			return transferQueue;
		}

		public FirewallSettings GetFirewallSettings() {
			return firewall;
		}

		public void SetFirewallSettings(FirewallSettings value) {
			firewall = value;
		}

		public ConnectionSettings GetConnectionSettings() {
			return connectionSettings;
		}

		public void SetConnectionSettings(ConnectionSettings value) {
			connectionSettings = value;
		}

		public CertificateFingerprint GetSecuritySettings() {
			return securitySettings;
		}

		public void SetSecuritySettings(CertificateFingerprint value) {
			securitySettings = value;
		}

		public CertificateFingerprint GetProxySecuritySettings() {
			return proxySecuritySettings;
		}

		public void SetProxySecuritySettings(CertificateFingerprint value) {
			proxySecuritySettings = value;
		}

		public CertificateFingerprint GetActiveSecuritySettings() {
			return activeSecuritySettings;
		}

		public int GetConnectionLimit() {
			return connectionLimit;
		}

		public void SetConnectionLimit(int value) {
			connectionLimit = value;
		}

		public void ResetState() {
			this.Reset();
		}

		/// <summary>
		/// Handles options that belong to this class first. When option.q() holds, each branch
		/// returns the stored value as text; otherwise it stores the value from option and returns
		/// "". Any other option goes to the client for the current provider.
		/// </summary>
		protected internal override string HandleOption(ConfigReader2 option) {
			if (option.k("AllowTransferEventOnly")) {
				if (option.q()) {
					return allowTransferEventOnly.ToString();
				}
				allowTransferEventOnly = option.W();
				return "";
			}
			if (option.k("CreateSubFolder")) {
				if (option.q()) {
					return createSubFolder.ToString();
				}
				createSubFolder = option.W();
				return "";
			}
			if (option.k("DateFormat")) {
				if (option.q()) {
					return dateFormat.L();
				}
				dateFormat.k(option.k());
				return "";
			}
			if (option.k("EncryptionIV")) {
				if (option.q()) {
					return this.GetEncryptionIv();
				}
				SetEncryptionIv(option.k());
				return "";
			}
			if (option.k("EncryptionKey")) {
				if (option.q()) {
					return GetEncryptionKey();
				}
				SetEncryptionKey(option.k());
				return "";
			}
			if (option.k("IgnoreFileMaskCasing")) {
				if (option.q()) {
					return ignoreFileMaskCasing.ToString();
				}
				ignoreFileMaskCasing = option.W();
				return "";
			}
			if (option.k("NewVersionOnOverwrite")) {
				if (option.q()) {
					// Gives the same "True" and "False" text that bool.ToString produces in the
					// other branches.
					return newVersionOnOverwrite ? "True" : "False";
				}
				newVersionOnOverwrite = option.W();
				return "";
			}
			// Only the q() form is handled here; any other use of this name falls through to the
			// provider client. It reads from the queue that the last listing filled.
			if (option.k("NormalizedFileName") && option.q()) {
				if (serviceProvider != 3) {
					throw new As4Exception(601, "NormalizedFileName can only be used with the GoogleDrive provider.");
				}
				int index = option.o();
				// An index outside the queue gives "" instead of an exception; for example, index
				// 3 with three queued items.
				if (index < 0 || index >= transferQueue.Count) {
					return "";
				}
				return ((TransferItem) transferQueue[index]).t();
			}
			if (option.k("RecursiveDirList")) {
				if (option.q()) {
					return recursiveDirList.ToString();
				}
				recursiveDirList = option.W();
				return "";
			}
			// Provider options may arrive before any action, so the client is built here on
			// demand. ConfigureProvider later reuses the same instance.
			switch (serviceProvider) {
				case 0:
					if (s3Client == null) {
						// The handle is created first with this object, the client is built on it,
						// and the client is then handed back to the handle. This links the two in
						// both directions. The same three steps repeat for every provider below.
						SessionStorageHandle s3Handle = new SessionStorageHandle(this);
						s3Client = new ConfigParser(s3Handle, edu);
						s3Handle.k(s3Client);
					}
					return s3Client.VVU(option);
				case 6:
					if (azureBlobClient == null) {
						AzureBlobContext azureContext = new AzureBlobContext(this);
						azureBlobClient = new AzureBlobClient(azureContext, edu);
						azureContext.W(azureBlobClient);
					}
					return azureBlobClient.VVU(option);
				case 11:
					if (boxClient == null) {
						BoxContext boxContext = new BoxContext(this);
						boxClient = new BoxClient(boxContext, edu);
						boxContext.q(boxClient);
					}
					return boxClient.VVU(option);
				case 12:
					if (backblazeClient == null) {
						BackblazeB2Context backblazeContext = new BackblazeB2Context(this);
						backblazeClient = new BackblazeB2Client(backblazeContext, edu);
						backblazeContext.L(backblazeClient);
					}
					return backblazeClient.VVU(option);
				case 1:
					if (ftpClient == null) {
						FtpContext ftpContext = new FtpContext(this);
						ftpClient = new FtpClient(ftpContext, edu);
						ftpContext.i(ftpClient);
					}
					return ftpClient.VVU(option);
				case 8:
					if (digitalOceanClient == null) {
						ArchiveStorageHandle digitalOceanHandle = new ArchiveStorageHandle(this);
						digitalOceanClient = new DigitalOceanClient(digitalOceanHandle, edu);
						digitalOceanHandle.k(digitalOceanClient);
					}
					return digitalOceanClient.VVU(option);
				case 2:
					if (googleCloudClient == null) {
						GoogleCloudContext googleCloudContext = new GoogleCloudContext(this);
						googleCloudClient = new GoogleCloudClient(googleCloudContext, edu, this);
						googleCloudContext.v(googleCloudClient);
					}
					return googleCloudClient.VVU(option);
				case 3:
					if (googleDriveClient == null) {
						GoogleDriveContext googleDriveContext = new GoogleDriveContext(this);
						googleDriveClient = new GoogleDriveClient(googleDriveContext, edu, this);
						googleDriveContext.N(googleDriveClient);
					}
					return googleDriveClient.VVU(option);
				case 9:
					if (googleStorageClient == null) {
						CloudStorageHandle googleStorageHandle = new CloudStorageHandle(this);
						googleStorageClient = new GoogleStorageFileClient(googleStorageHandle, edu, this);
						googleStorageHandle.k(googleStorageClient);
					}
					return googleStorageClient.VVU(option);
				case 10:
					if (oneDriveClient == null) {
						OneDriveContext oneDriveContext = new OneDriveContext(this);
						oneDriveClient = new OneDriveClient(oneDriveContext, edu, this);
						oneDriveContext.k(oneDriveClient);
					}
					return oneDriveClient.VVU(option);
				case 13:
					if (ibmStorageClient == null) {
						BlobStorageHandle ibmHandle = new BlobStorageHandle(this);
						ibmStorageClient = new IbmStorageFileClient(ibmHandle, edu, this);
						ibmHandle.k(ibmStorageClient);
					}
					return ibmStorageClient.VVU(option);
				case 14:
					if (linodeClient == null) {
						FtpStorageHandle linodeHandle = new FtpStorageHandle(this);
						linodeClient = new LinodeStorageFileClient(linodeHandle, edu, this);
						linodeHandle.k(linodeClient);
					}
					return linodeClient.VVU(option);
				case 4:
					if (webDavClient == null) {
						WebDavContext webDavContext = new WebDavContext(this);
						webDavClient = new OneDriveResource(webDavContext, edu, this);
						webDavContext.i(webDavClient);
					}
					// Providers 4 and 5 take options through GetParameterValue instead of VVU.
					return webDavClient.GetParameterValue(option);
				case 5:
					if (sharePointClient == null) {
						FtpsContext sharePointContext = new FtpsContext(this);
						sharePointClient = new SharePointResource(sharePointContext, edu, this);
						sharePointContext.v(sharePointClient);
					}
					return sharePointClient.GetParameterValue(option);
				case 7:
					if (sftpClient == null) {
						SftpStorageHandle sftpHandle = new SftpStorageHandle(this);
						sftpClient = new SftpClient(sftpHandle, edu);
						sftpHandle.k(sftpClient);
					}
					return sftpClient.VVU(option);
			}
			// Reached when serviceProvider matches none of the cases above.
			return base.HandleOption(option);
		}

		/// <summary>
		/// Each public action below only picks an action code and argument for RunAction. The code
		/// is what AddTransferItem checks to accept listing results.
		/// </summary>
		public void CreateDirectory(string path) {
			RunAction(6, path);
		}

		public void DownloadFile() {
			RunAction(4, "");
		}

		/// <summary>
		/// This does not call CheckIdle and reads no currentAction, so it can be called while an
		/// action is running. It does nothing when the current provider's client has not been
		/// built.
		/// </summary>
		public override void AbortTransfer() {
			switch (serviceProvider) {
				case 0:
					if (s3Client != null) {
						s3Client.HV();
					}
					break;
				case 6:
					if (azureBlobClient != null) {
						azureBlobClient.HV();
					}
					break;
				case 11:
					if (boxClient != null) {
						boxClient.HV();
					}
					break;
				case 12:
					if (backblazeClient != null) {
						backblazeClient.HV();
					}
					break;
				case 1:
					if (ftpClient != null) {
						ftpClient.HV();
					}
					break;
				case 8:
					if (digitalOceanClient != null) {
						digitalOceanClient.HV();
					}
					break;
				case 2:
					if (googleCloudClient != null) {
						googleCloudClient.HV();
					}
					break;
				case 3:
					if (googleDriveClient != null) {
						googleDriveClient.HV();
					}
					break;
				case 9:
					if (googleStorageClient != null) {
						googleStorageClient.HV();
					}
					break;
				case 10:
					if (oneDriveClient != null) {
						oneDriveClient.HV();
					}
					break;
				case 13:
					if (ibmStorageClient != null) {
						ibmStorageClient.HV();
					}
					break;
				case 14:
					if (linodeClient != null) {
						linodeClient.HV();
					}
					break;
				case 4:
					if (webDavClient != null) {
						webDavClient.HV();
					}
					break;
				case 5:
					if (sharePointClient != null) {
						sharePointClient.HV();
					}
					break;
				case 7:
					if (sftpClient != null) {
						sftpClient.HV();
					}
					break;
			}
		}

		public void ListDirectory() {
			RunAction(7, "");
		}

		public void DeleteFile(string path) {
			RunAction(1, path);
		}

		public void RemoveDirectory(string path) {
			RunAction(2, path);
		}

		/// <summary>
		/// newName is the new bare name; the file that is renamed is the one in remotePath.
		/// </summary>
		public void RenameFile(string newName) {
			RunAction(5, newName);
		}

		/// <summary>
		/// The file that is moved is the one in remotePath; newPath may be relative to
		/// currentDirectory.
		/// </summary>
		public void MoveFile(string newPath) {
			RunAction(8, newPath);
		}

		/// <summary>
		/// A non-null stream clears the local file name through SetLocalFileName(""). Passing null
		/// keeps whatever name is set.
		/// </summary>
		public void SetDownloadTarget(CipherStream target) {
			downloadTarget = target;
			if (target != null) {
				SetLocalFileName("");
			}
		}

		/// <summary>
		/// As with the download target, a non-null stream clears the local file name, so
		/// UploadCore's check passes on the stream alone.
		/// </summary>
		public void SetUploadSource(CipherStream source) {
			uploadSource = source;
			if (source != null) {
				SetLocalFileName("");
			}
		}

		public void UploadFile() {
			RunAction(3, "");
		}

		/// <summary>
		/// Runs one action at a time. CheckIdle raises 143 if another action is active;
		/// ConfigureProvider then pushes settings, and the matching core method runs.
		/// </summary>
		private void RunAction(int action, string argument) {
			CheckIdle();
			// The code is set before ConfigureProvider, so a second call made from inside a
			// callback hits CheckIdle. AddTransferItem also sees 7 while ListCore runs.
			currentAction = action;
			try {
				ConfigureProvider();
				switch (currentAction) {
					case 6:
						CreateDirectoryCore(argument);
						break;
					case 4:
						DownloadCore();
						break;
					case 7:
						ListCore();
						break;
					case 1:
						DeleteFileCore(argument);
						break;
					case 2:
						RemoveDirectoryCore(argument);
						break;
					case 5:
						RenameCore(argument);
						break;
					case 3:
						UploadCore();
						break;
					case 8:
						MoveCore(argument);
						break;
				}
			}
			finally {
				// Runs even when configuration or the provider call throws, so a failed action
				// never leaves the object busy.
				currentAction = 0;
			}
		}

		/// <summary>
		/// Builds the selected client on first use and pushes every shared setting into it before
		/// each action, so changes made between actions take effect. An unknown provider raises
		/// 601.
		/// </summary>
		private void ConfigureProvider() {
			switch (serviceProvider) {
				case 0:
					if (s3Client == null) {
						SessionStorageHandle s3Handle = new SessionStorageHandle(this);
						s3Client = new ConfigParser(s3Handle, edu);
						s3Handle.k(s3Client);
					}
					// Firewall and connection settings go in before the security settings, and
					// activeSecuritySettings is read back only after VVw has received
					// securitySettings.
					ApplyFirewall(s3Client);
					s3Client.xd(connectionSettings);
					s3Client.ur(proxySecuritySettings);
					s3Client.VVw(securitySettings);
					s3Client.Hz(connectionLimit);
					activeSecuritySettings = s3Client.NV();
					// The credentials differ by provider. Providers 0, 7, 8, 9, 13 and 14 use the
					// first and eighth values; 6 and 11 use the first and second; 12 uses the
					// fourth and third.
					s3Client.i(transferOptions.GetFirstValue());
					s3Client.iG(transferOptions.GetEighthValue());
					s3Client.o(retryCount);
					((ContentSource) s3Client).j(userName.L());
					s3Client.s(encryptionIv.L());
					s3Client.F(encryptionKey.L());
					s3Client.M(overwrite);
					ApplyLocalHost(s3Client);
					s3Client.Y(localFile);
					s3Client.v(startByte);
					// XZ() and XX() are pushed last for every provider, after the local file and
					// start byte.
					s3Client.VVg(XZ());
					s3Client.VVn(this.XX());
					break;
				case 6:
					if (azureBlobClient == null) {
						AzureBlobContext azureContext = new AzureBlobContext(this);
						azureBlobClient = new AzureBlobClient(azureContext, edu);
						azureContext.W(azureBlobClient);
					}
					ApplyFirewall(azureBlobClient);
					azureBlobClient.xd(connectionSettings);
					azureBlobClient.ur(proxySecuritySettings);
					azureBlobClient.VVw(securitySettings);
					azureBlobClient.Hz(connectionLimit);
					activeSecuritySettings = azureBlobClient.NV();
					((BlobStorageClient) azureBlobClient).AccessKey(transferOptions.GetFirstValue());
					azureBlobClient.B(transferOptions.GetSecondValue());
					azureBlobClient.o(retryCount);
					((ContentSource) azureBlobClient).j(userName.L());
					((ContentSource) azureBlobClient).s(encryptionIv.L());
					((ContentSource) azureBlobClient).F(encryptionKey.L());
					azureBlobClient.M(overwrite);
					ApplyLocalHost(azureBlobClient);
					azureBlobClient.Y(localFile);
					// Only the provider 6 client receives NN(""), after the local file is set.
					azureBlobClient.NN("");
					azureBlobClient.v(startByte);
					azureBlobClient.VVg(XZ());
					azureBlobClient.VVn(this.XX());
					break;
				case 11:
					if (boxClient == null) {
						BoxContext boxContext = new BoxContext(this);
						boxClient = new BoxClient(boxContext, edu);
						boxContext.q(boxClient);
					}
					ApplyFirewall(boxClient);
					boxClient.xd(connectionSettings);
					boxClient.ur(proxySecuritySettings);
					boxClient.VVw(securitySettings);
					boxClient.Hz(connectionLimit);
					activeSecuritySettings = boxClient.NV();
					((FileShareService) boxClient).SetAccessKey(transferOptions.GetFirstValue());
					((FileShareService) boxClient).SetAccountName(transferOptions.GetSecondValue());
					boxClient.o(retryCount);
					((ContentSource) boxClient).j(userName.L());
					boxClient.s(encryptionIv.L());
					boxClient.F(encryptionKey.L());
					boxClient.M(overwrite);
					ApplyLocalHost(boxClient);
					boxClient.Y(localFile);
					boxClient.v(startByte);
					boxClient.VVg(XZ());
					boxClient.VVn(this.XX());
					break;
				case 12:
					if (backblazeClient == null) {
						BackblazeB2Context backblazeContext = new BackblazeB2Context(this);
						backblazeClient = new BackblazeB2Client(backblazeContext, edu);
						backblazeContext.L(backblazeClient);
					}
					ApplyFirewall(backblazeClient);
					backblazeClient.xd(connectionSettings);
					backblazeClient.ur(proxySecuritySettings);
					backblazeClient.VVw(securitySettings);
					backblazeClient.Hz(connectionLimit);
					activeSecuritySettings = backblazeClient.NV();
					((BackblazeB2Base) backblazeClient).B(transferOptions.GetFourthValue());
					backblazeClient.N(transferOptions.GetThirdValue());
					backblazeClient.o(retryCount);
					backblazeClient.j(userName.L());
					((ContentSource) backblazeClient).s(encryptionIv.L());
					((ContentSource) backblazeClient).F(encryptionKey.L());
					backblazeClient.M(overwrite);
					backblazeClient.Y(localFile);
					ApplyLocalHost(backblazeClient);
					backblazeClient.v(startByte);
					backblazeClient.VVg(XZ());
					backblazeClient.VVn(this.XX());
					break;
				case 1:
					if (ftpClient == null) {
						FtpContext ftpContext = new FtpContext(this);
						ftpClient = new FtpClient(ftpContext, edu);
						ftpContext.i(ftpClient);
					}
					ApplyFirewall(ftpClient);
					ftpClient.xd(connectionSettings);
					ftpClient.ur(proxySecuritySettings);
					ftpClient.VVw(securitySettings);
					ftpClient.Hz(connectionLimit);
					activeSecuritySettings = ftpClient.NV();
					// Providers 1, 2, 3, 4, 5 and 9 receive fileDescription through VKm; provider
					// 10 receives it through VdV instead.
					ftpClient.VKm(fileDescription.L());
					ftpClient.o(retryCount);
					((ContentSource) ftpClient).j(userName.L());
					((ContentSource) ftpClient).s(encryptionIv.L());
					ftpClient.F(encryptionKey.L());
					((ContentSource) ftpClient).M(overwrite);
					ftpClient.Y(localFile);
					ApplyLocalHost(ftpClient);
					((ContentSource) ftpClient).v(startByte);
					ftpClient.VVg(XZ());
					ftpClient.VVn(this.XX());
					break;
				case 8:
					if (digitalOceanClient == null) {
						ArchiveStorageHandle digitalOceanHandle = new ArchiveStorageHandle(this);
						digitalOceanClient = new DigitalOceanClient(digitalOceanHandle, edu);
						digitalOceanHandle.k(digitalOceanClient);
					}
					ApplyFirewall(digitalOceanClient);
					digitalOceanClient.xd(connectionSettings);
					digitalOceanClient.ur(proxySecuritySettings);
					digitalOceanClient.VVw(securitySettings);
					digitalOceanClient.Hz(connectionLimit);
					activeSecuritySettings = digitalOceanClient.NV();
					((ProviderBaseGeneric<CloudCredentials, ObjectProperties, PartInfo>) digitalOceanClient).i(transferOptions.GetFirstValue());
					digitalOceanClient.iG(transferOptions.GetEighthValue());
					digitalOceanClient.o(retryCount);
					((ContentSource) digitalOceanClient).j(userName.L());
					digitalOceanClient.s(encryptionIv.L());
					digitalOceanClient.F(encryptionKey.L());
					digitalOceanClient.M(overwrite);
					ApplyLocalHost(digitalOceanClient);
					digitalOceanClient.Y(localFile);
					digitalOceanClient.v(startByte);
					digitalOceanClient.VVg(XZ());
					digitalOceanClient.VVn(this.XX());
					break;
				case 2:
					if (googleCloudClient == null) {
						GoogleCloudContext googleCloudContext = new GoogleCloudContext(this);
						googleCloudClient = new GoogleCloudClient(googleCloudContext, edu, this);
						googleCloudContext.v(googleCloudClient);
					}
					ApplyFirewall(googleCloudClient);
					googleCloudClient.xd(connectionSettings);
					googleCloudClient.ur(proxySecuritySettings);
					googleCloudClient.VVw(securitySettings);
					googleCloudClient.Hz(connectionLimit);
					activeSecuritySettings = googleCloudClient.NV();
					googleCloudClient.VKm(fileDescription.L());
					googleCloudClient.o(retryCount);
					googleCloudClient.j(userName.L());
					googleCloudClient.s(encryptionIv.L());
					((ContentSource) googleCloudClient).F(encryptionKey.L());
					googleCloudClient.Y(localFile);
					ApplyLocalHost(googleCloudClient);
					((ContentSource) googleCloudClient).M(overwrite);
					googleCloudClient.v(startByte);
					googleCloudClient.VVg(XZ());
					googleCloudClient.VVn(this.XX());
					break;
				case 3:
					if (googleDriveClient == null) {
						GoogleDriveContext googleDriveContext = new GoogleDriveContext(this);
						googleDriveClient = new GoogleDriveClient(googleDriveContext, edu, this);
						googleDriveContext.N(googleDriveClient);
					}
					ApplyFirewall(googleDriveClient);
					googleDriveClient.xd(connectionSettings);
					googleDriveClient.ur(proxySecuritySettings);
					googleDriveClient.VVw(securitySettings);
					googleDriveClient.Hz(connectionLimit);
					activeSecuritySettings = googleDriveClient.NV();
					googleDriveClient.VKm(fileDescription.L());
					googleDriveClient.o(retryCount);
					((ContentSource) googleDriveClient).j(userName.L());
					((ContentSource) googleDriveClient).s(encryptionIv.L());
					googleDriveClient.F(encryptionKey.L());
					googleDriveClient.Y(localFile);
					ApplyLocalHost(googleDriveClient);
					googleDriveClient.M(overwrite);
					googleDriveClient.v(startByte);
					googleDriveClient.VVg(XZ());
					googleDriveClient.VVn(this.XX());
					break;
				case 9:
					if (googleStorageClient == null) {
						CloudStorageHandle googleStorageHandle = new CloudStorageHandle(this);
						googleStorageClient = new GoogleStorageFileClient(googleStorageHandle, edu, this);
						googleStorageHandle.k(googleStorageClient);
					}
					ApplyFirewall(googleStorageClient);
					googleStorageClient.xd(connectionSettings);
					googleStorageClient.ur(proxySecuritySettings);
					googleStorageClient.VVw(securitySettings);
					googleStorageClient.Hz(connectionLimit);
					activeSecuritySettings = googleStorageClient.NV();
					((ProviderBaseGeneric<CloudCredentials, ObjectProperties, PartInfo>) googleStorageClient).i(transferOptions.GetFirstValue());
					googleStorageClient.VKm(fileDescription.L());
					googleStorageClient.iG(transferOptions.GetEighthValue());
					googleStorageClient.o(retryCount);
					((ContentSource) googleStorageClient).j(userName.L());
					googleStorageClient.s(encryptionIv.L());
					googleStorageClient.F(encryptionKey.L());
					googleStorageClient.M(overwrite);
					ApplyLocalHost(googleStorageClient);
					googleStorageClient.Y(localFile);
					// Only provider 9 also takes the seventh transfer option, through ij.
					googleStorageClient.ij(transferOptions.GetSeventhValue());
					googleStorageClient.v(startByte);
					googleStorageClient.VVg(XZ());
					googleStorageClient.VVn(this.XX());
					break;
				case 10:
					if (oneDriveClient == null) {
						OneDriveContext oneDriveContext = new OneDriveContext(this);
						oneDriveClient = new OneDriveClient(oneDriveContext, edu, this);
						oneDriveContext.k(oneDriveClient);
					}
					ApplyFirewall(oneDriveClient);
					oneDriveClient.xd(connectionSettings);
					oneDriveClient.ur(proxySecuritySettings);
					oneDriveClient.VVw(securitySettings);
					oneDriveClient.Hz(connectionLimit);
					activeSecuritySettings = oneDriveClient.NV();
					// Provider 10 takes its auth mechanism and the fifth, sixth and ninth transfer
					// options, none of which the other providers read.
					oneDriveClient.VdK(transferOptions.GetAuthMechanism());
					oneDriveClient.VdV(fileDescription.L());
					oneDriveClient.o(retryCount);
					((ContentSource) oneDriveClient).j(userName.L());
					oneDriveClient.s(encryptionIv.L());
					oneDriveClient.F(encryptionKey.L());
					oneDriveClient.M(overwrite);
					ApplyLocalHost(oneDriveClient);
					oneDriveClient.Y(localFile);
					oneDriveClient.Vdd(transferOptions.GetSixthValue());
					((ContentSource) oneDriveClient).v(startByte);
					oneDriveClient.VdO(transferOptions.GetFifthValue());
					oneDriveClient.VdU(transferOptions.GetNinthValue());
					oneDriveClient.VVg(XZ());
					oneDriveClient.VVn(this.XX());
					break;
				case 13:
					if (ibmStorageClient == null) {
						BlobStorageHandle ibmHandle = new BlobStorageHandle(this);
						ibmStorageClient = new IbmStorageFileClient(ibmHandle, edu, this);
						ibmHandle.k(ibmStorageClient);
					}
					ApplyFirewall(ibmStorageClient);
					ibmStorageClient.xd(connectionSettings);
					ibmStorageClient.ur(proxySecuritySettings);
					ibmStorageClient.VVw(securitySettings);
					ibmStorageClient.Hz(connectionLimit);
					activeSecuritySettings = ibmStorageClient.NV();
					ibmStorageClient.i(transferOptions.GetFirstValue());
					ibmStorageClient.iG(transferOptions.GetEighthValue());
					ibmStorageClient.o(retryCount);
					((ContentSource) ibmStorageClient).j(userName.L());
					ibmStorageClient.s(encryptionIv.L());
					ibmStorageClient.F(encryptionKey.L());
					ibmStorageClient.M(overwrite);
					ApplyLocalHost(ibmStorageClient);
					ibmStorageClient.Y(localFile);
					ibmStorageClient.v(startByte);
					ibmStorageClient.VVg(XZ());
					ibmStorageClient.VVn(this.XX());
					break;
				case 14:
					if (linodeClient == null) {
						FtpStorageHandle linodeHandle = new FtpStorageHandle(this);
						linodeClient = new LinodeStorageFileClient(linodeHandle, edu, this);
						linodeHandle.k(linodeClient);
					}
					ApplyFirewall(linodeClient);
					linodeClient.xd(connectionSettings);
					linodeClient.ur(proxySecuritySettings);
					linodeClient.VVw(securitySettings);
					linodeClient.Hz(connectionLimit);
					activeSecuritySettings = linodeClient.NV();
					((ProviderBaseGeneric<CloudCredentials, ObjectProperties, PartInfo>) linodeClient).i(transferOptions.GetFirstValue());
					linodeClient.iG(transferOptions.GetEighthValue());
					linodeClient.o(retryCount);
					((ContentSource) linodeClient).j(userName.L());
					linodeClient.s(encryptionIv.L());
					linodeClient.F(encryptionKey.L());
					linodeClient.M(overwrite);
					ApplyLocalHost(linodeClient);
					linodeClient.Y(localFile);
					linodeClient.v(startByte);
					linodeClient.VVg(XZ());
					linodeClient.VVn(this.XX());
					break;
				case 4:
					if (webDavClient == null) {
						WebDavContext webDavContext = new WebDavContext(this);
						webDavClient = new OneDriveResource(webDavContext, edu, this);
						webDavContext.i(webDavClient);
					}
					ApplyFirewall(webDavClient);
					webDavClient.xd(connectionSettings);
					webDavClient.ur(proxySecuritySettings);
					webDavClient.VVw(securitySettings);
					webDavClient.Hz(connectionLimit);
					activeSecuritySettings = webDavClient.NV();
					webDavClient.VKm(fileDescription.L());
					webDavClient.o(retryCount);
					webDavClient.j(userName.L());
					webDavClient.s(encryptionIv.L());
					webDavClient.F(encryptionKey.L());
					webDavClient.Y(localFile);
					ApplyLocalHost(webDavClient);
					webDavClient.M(overwrite);
					webDavClient.v(startByte);
					webDavClient.VVg(XZ());
					webDavClient.VVn(this.XX());
					break;
				case 5:
					if (sharePointClient == null) {
						FtpsContext sharePointContext = new FtpsContext(this);
						sharePointClient = new SharePointResource(sharePointContext, edu, this);
						sharePointContext.v(sharePointClient);
					}
					ApplyFirewall(sharePointClient);
					sharePointClient.xd(connectionSettings);
					sharePointClient.ur(proxySecuritySettings);
					sharePointClient.VVw(securitySettings);
					sharePointClient.Hz(connectionLimit);
					activeSecuritySettings = sharePointClient.NV();
					sharePointClient.VKm(fileDescription.L());
					sharePointClient.o(retryCount);
					sharePointClient.j(userName.L());
					((ContentSource) sharePointClient).s(encryptionIv.L());
					sharePointClient.F(encryptionKey.L());
					sharePointClient.Y(localFile);
					ApplyLocalHost(sharePointClient);
					sharePointClient.M(overwrite);
					sharePointClient.v(startByte);
					sharePointClient.VVg(XZ());
					sharePointClient.VVn(this.XX());
					break;
				case 7:
					if (sftpClient == null) {
						SftpStorageHandle sftpHandle = new SftpStorageHandle(this);
						sftpClient = new SftpClient(sftpHandle, edu);
						sftpHandle.k(sftpClient);
					}
					ApplyFirewall(sftpClient);
					sftpClient.xd(connectionSettings);
					sftpClient.ur(proxySecuritySettings);
					sftpClient.VVw(securitySettings);
					sftpClient.Hz(connectionLimit);
					activeSecuritySettings = sftpClient.NV();
					((ProviderBaseGeneric<CloudCredentials, ObjectProperties, PartInfo>) sftpClient).i(transferOptions.GetFirstValue());
					sftpClient.iG(transferOptions.GetEighthValue());
					sftpClient.o(retryCount);
					((ContentSource) sftpClient).j(userName.L());
					sftpClient.s(encryptionIv.L());
					sftpClient.F(encryptionKey.L());
					sftpClient.M(overwrite);
					ApplyLocalHost(sftpClient);
					sftpClient.Y(localFile);
					sftpClient.v(startByte);
					sftpClient.VVg(XZ());
					sftpClient.VVn(this.XX());
					break;
				// Not reached through SetServiceProvider, which accepts only the values handled
				// above.
				default:
					throw new As4Exception(601, "The specified ServiceProvider is not supported.");
			}
		}

		/// <summary>
		/// Passes firewall.N() to the session's Nc().P and compares Nc() with firewall; when they
		/// are equal, uO is not called. Error 211 from uO is reported as an informational message,
		/// then Hb() runs and uO is called again.
		/// </summary>
		private void ApplyFirewall(SoapClientBase session) {
			((IProviderHost) session).Nc().P(firewall.N());
			if (((IProviderHost) session).Nc().Equals(firewall)) {
				return;
			}
			try {
				session.uO(firewall);
			} catch (As4Exception ex) {
				if (ex.N() == 211) {
					this.OnErrorMessage(1, "Firewall changed, disconnect the current connection", "Info");
					session.Hb();
					session.uO(firewall);
				}
			}
		}

		/// <summary>
		/// Pushes localHost only when it differs from the session's eek. On error 211 it reports an
		/// informational message, calls Hb(), and repeats VVS.
		/// </summary>
		private void ApplyLocalHost(SoapClientBase session) {
			if (session.eek.Equals(localHost.L())) {
				return;
			}
			try {
				session.VVS(localHost.L());
			} catch (As4Exception ex) {
				if (ex.N() == 211) {
					this.OnErrorMessage(1, "LocalHost changed, disconnect the current connection", "Info");
					session.Hb();
					session.VVS(localHost.L());
				}
			}
		}

		/// <summary>
		/// Resolves path against currentDirectory and hands the full path to the current provider.
		/// EnsureParentFolder calls this too, with an already resolved path.
		/// </summary>
		private void CreateDirectoryCore(string path) {
			TextBuffer fullPath = new TextBuffer();
			ResolvePath(path, currentDirectory.L(), fullPath);
			switch (serviceProvider) {
				case 0: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer key = new TextBuffer();
					// Providers 0, 7 and 8 split the path with ContentSource.OV using true.
					// RequireRemotePath raises 604 when the first part comes out empty.
					ContentSource.OV(fullPath.L(), bucket, key, true);
					RequireRemotePath(bucket);
					s3Client.Y(bucket.L());
					s3Client.iZ(key.L());
					break;
				}
				case 6:
					azureBlobClient.G(fullPath.L());
					break;
				case 11:
					boxClient.P(fullPath.L());
					break;
				case 12:
					backblazeClient.u(fullPath.L());
					break;
				case 1:
					ftpClient.j(fullPath.L());
					break;
				case 8: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer key = new TextBuffer();
					ContentSource.OV(fullPath.L(), bucket, key, true);
					RequireRemotePath(bucket);
					digitalOceanClient.Y(bucket.L());
					digitalOceanClient.iZ(key.L());
					break;
				}
				case 2:
					googleCloudClient.t(fullPath.L());
					break;
				case 3:
					googleDriveClient.N(fullPath.L());
					break;
				case 9:
					googleStorageClient.CreateFolder(fullPath.L());
					break;
				case 10:
					oneDriveClient.x(fullPath.L());
					break;
				case 13:
					ibmStorageClient.CreateFolder(fullPath.L());
					break;
				case 14:
					linodeClient.CreateFolder(fullPath.L());
					break;
				case 4:
					webDavClient.Open(fullPath.L());
					break;
				case 5:
					sharePointClient.DeleteResource(fullPath.L());
					break;
				case 7: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer key = new TextBuffer();
					ContentSource.OV(fullPath.L(), bucket, key, true);
					RequireRemotePath(bucket);
					sftpClient.Y(bucket.L());
					sftpClient.iZ(key.L());
					break;
				}
			}
		}

		/// <summary>
		/// Checks the remote and local targets before any provider call, then resolves remotePath
		/// against currentDirectory and starts the fetch.
		/// </summary>
		private void DownloadCore() {
			TextBuffer fullPath = new TextBuffer();
			if (remotePath.q() == 0) {
				throw new As4Exception(604, "Please specify a remote file for download.");
			}
			// Raises 611 unless allowTransferEventOnly is set, localFile.A() is non-zero, or a
			// downloadTarget stream exists.
			if (!(allowTransferEventOnly || localFile.A() != 0 || downloadTarget != null)) {
				throw new As4Exception(611, "Please specify a local file for download");
			}
			// Raises 608 only when startByte is 0, localFile.A() is above zero, the file exists
			// and overwrite is false. For example, a fresh download onto an existing file with
			// Overwrite off fails.
			if (!(startByte != 0L || localFile.A() <= 0 || !LocalFileExists(localFile) || overwrite)) {
				throw new As4Exception(608, "LocalFile already exists and Overwrite is False.");
			}
			// Raises 611 when startByte is above zero, userName, encryptionKey and encryptionIv
			// all have q() of zero, and the local file does not exist. Setting any one of those
			// three skips the check.
			if (!(startByte <= 0L || userName.q() != 0 || encryptionKey.q() != 0 || encryptionIv.q() != 0 || LocalFileExists(localFile))) {
				throw new As4Exception(611, "Local file does not exist and StartByte > 0.");
			}
			ResolvePath(remotePath.L(), currentDirectory.L(), fullPath);
			switch (serviceProvider) {
				case 0: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer key = new TextBuffer();
					// The stream, which may be null, is given to the client with z before the
					// fetch for every provider.
					s3Client.z(downloadTarget);
					ContentSource.OV(fullPath.L(), bucket, key, true);
					RequireRemotePath(bucket);
					s3Client.Y(bucket.L());
					s3Client.Ne(key.L());
					break;
				}
				case 6:
					azureBlobClient.z(downloadTarget);
					azureBlobClient.L(fullPath.L());
					break;
				case 11:
					boxClient.z(downloadTarget);
					boxClient.t(fullPath.L());
					break;
				case 12:
					backblazeClient.z(downloadTarget);
					backblazeClient.F(fullPath.L());
					break;
				case 1:
					ftpClient.z(downloadTarget);
					ftpClient.L(fullPath.L());
					break;
				case 8: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer key = new TextBuffer();
					digitalOceanClient.z(downloadTarget);
					ContentSource.OV(fullPath.L(), bucket, key, true);
					RequireRemotePath(bucket);
					digitalOceanClient.Y(bucket.L());
					digitalOceanClient.Ne(key.L());
					break;
				}
				case 2:
					googleCloudClient.z(downloadTarget);
					googleCloudClient.q(fullPath.L());
					break;
				case 3:
					googleDriveClient.z(downloadTarget);
					googleDriveClient.u(fullPath.L());
					break;
				case 9:
					googleStorageClient.z(downloadTarget);
					googleStorageClient.DeleteFile(fullPath.L());
					break;
				case 10:
					oneDriveClient.z(downloadTarget);
					oneDriveClient.u(fullPath.L());
					break;
				case 13:
					ibmStorageClient.z(downloadTarget);
					ibmStorageClient.DeleteFile(fullPath.L());
					break;
				case 14:
					linodeClient.z(downloadTarget);
					linodeClient.DeleteFile(fullPath.L());
					break;
				case 4:
					webDavClient.z(downloadTarget);
					webDavClient.Refresh(fullPath.L());
					break;
				case 5:
					sharePointClient.z(downloadTarget);
					sharePointClient.DownloadResource(fullPath.L());
					break;
				case 7: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer key = new TextBuffer();
					sftpClient.z(downloadTarget);
					ContentSource.OV(fullPath.L(), bucket, key, true);
					RequireRemotePath(bucket);
					sftpClient.Y(bucket.L());
					sftpClient.Ne(key.L());
					break;
				}
			}
		}

		/// <summary>
		/// Clears the queue, then asks the provider to list currentDirectory. Entries come back
		/// through AddTransferItem while currentAction is 7. remotePath is not used as the
		/// directory here; it only filters names.
		/// </summary>
		private void ListCore() {
			TextBuffer directory = new TextBuffer();
			transferQueue.Clear();
			directory.B(currentDirectory.L());
			switch (serviceProvider) {
				case 0: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer prefix = new TextBuffer();
					ContentSource.OV(directory.L(), bucket, prefix, true);
					// When the first part from ContentSource.OV is empty, Ec() is called instead
					// of the paged listing below.
					if (bucket.q() == 0) {
						s3Client.Ec();
					} else {
						s3Client.Y(bucket.L());
						// ii("/") is sent only for a non-recursive listing. A non-empty prefix
						// gets "/" through B unless IA("/") holds, then goes to it with iH(true).
						if (!recursiveDirList) {
							s3Client.ii("/");
						}
						if (prefix.q() > 0) {
							if (!prefix.IA("/")) {
								prefix.B("/");
							}
							s3Client.it(prefix.L());
							s3Client.iH(true);
						}
						try {
							// Calls En() repeatedly until A(fE()) on this object returns zero or
							// less, so a listing can take more than one request.
							do {
								s3Client.En();
							} while (((EmptyArrays) this).A(s3Client.fE()) > 0);
						}
						finally {
							// Passes "", false and "" back to it, iH and ii even when a request
							// throws, so the next action on this reused client does not keep the
							// listing's values.
							s3Client.it("");
							s3Client.iH(false);
							s3Client.ii("");
						}
					}
					break;
				}
				case 6:
					azureBlobClient.j(directory.L(), recursiveDirList);
					break;
				case 11:
					boxClient.k(directory.L());
					break;
				case 12:
					backblazeClient.eJ(directory.L(), recursiveDirList);
					break;
				case 1:
					ftpClient.v(directory.L());
					break;
				case 8: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer prefix = new TextBuffer();
					ContentSource.OV(directory.L(), bucket, prefix, true);
					if (bucket.q() == 0) {
						digitalOceanClient.Ec();
					} else {
						digitalOceanClient.Y(bucket.L());
						if (!recursiveDirList) {
							digitalOceanClient.ii("/");
						}
						if (prefix.q() > 0) {
							if (!prefix.IA("/")) {
								prefix.B("/");
							}
							digitalOceanClient.it(prefix.L());
							digitalOceanClient.iH(true);
						}
						try {
							do {
								digitalOceanClient.En();
							} while (((EmptyArrays) this).A(digitalOceanClient.fE()) > 0);
						}
						finally {
							digitalOceanClient.it("");
							digitalOceanClient.iH(false);
							digitalOceanClient.ii("");
						}
					}
					break;
				}
				case 2:
					googleCloudClient.u(directory.L());
					break;
				case 3:
					googleDriveClient.G(directory.L());
					break;
				case 9:
					googleStorageClient.ListRecursive(directory.L(), recursiveDirList);
					break;
				case 10:
					oneDriveClient.j(directory.L());
					break;
				case 13:
					ibmStorageClient.ListRecursive(directory.L(), recursiveDirList);
					break;
				case 14:
					linodeClient.ListRecursive(directory.L(), recursiveDirList);
					break;
				case 4:
					webDavClient.ReadAll(directory.L());
					break;
				case 5:
					sharePointClient.Traverse(directory.L());
					break;
				case 7: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer prefix = new TextBuffer();
					ContentSource.OV(directory.L(), bucket, prefix, true);
					if (bucket.q() == 0) {
						sftpClient.Ec();
					} else {
						sftpClient.Y(bucket.L());
						if (!recursiveDirList) {
							sftpClient.ii("/");
						}
						if (prefix.q() > 0) {
							if (!prefix.IA("/")) {
								prefix.B("/");
							}
							sftpClient.it(prefix.L());
							sftpClient.iH(true);
						}
						try {
							do {
								sftpClient.En();
							} while (((EmptyArrays) this).A(sftpClient.fE()) > 0);
						}
						finally {
							sftpClient.it("");
							sftpClient.iH(false);
							sftpClient.ii("");
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Resolves path, hands it to the provider, and then stores the resolved path in
		/// remotePath. If the provider call throws, remotePath keeps its old value.
		/// </summary>
		private void DeleteFileCore(string path) {
			TextBuffer fullPath = new TextBuffer();
			ResolvePath(path, currentDirectory.L(), fullPath);
			switch (serviceProvider) {
				case 0: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer key = new TextBuffer();
					ContentSource.OV(fullPath.L(), bucket, key, true);
					s3Client.Y(bucket.L());
					// For providers 0, 7 and 8, an empty key part leads to EW(). Otherwise the key
					// gets "/" through B unless IA("/") holds, and then goes to iB.
					if (key.q() == 0) {
						s3Client.EW();
					} else {
						if (!key.IA("/")) {
							key.B("/");
						}
						s3Client.iB(key.L());
					}
					break;
				}
				case 6:
					azureBlobClient.N(fullPath.L());
					break;
				case 11:
					boxClient.j(fullPath.L());
					break;
				case 12:
					backblazeClient.s(fullPath.L());
					break;
				case 1: {
					TextBuffer folder = new TextBuffer();
					TextBuffer name = new TextBuffer();
					// Providers 1, 3, 4 and 5 split with ContentSource.OV using false and pass
					// both parts to the client.
					ContentSource.OV(fullPath.L(), folder, name, false);
					ftpClient.E(folder.L(), name.L());
					break;
				}
				case 8: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer key = new TextBuffer();
					ContentSource.OV(fullPath.L(), bucket, key, true);
					digitalOceanClient.Y(bucket.L());
					if (key.q() == 0) {
						digitalOceanClient.EW();
					} else {
						if (!key.IA("/")) {
							key.B("/");
						}
						digitalOceanClient.iB(key.L());
					}
					break;
				}
				case 2:
					googleCloudClient.W(fullPath.L());
					break;
				case 3: {
					TextBuffer folder = new TextBuffer();
					TextBuffer name = new TextBuffer();
					ContentSource.OV(fullPath.L(), folder, name, false);
					googleDriveClient.P(folder.L(), name.L());
					break;
				}
				case 9:
					googleStorageClient.DeleteFolder(fullPath.L());
					break;
				case 10:
					oneDriveClient.A(fullPath.L());
					break;
				case 13:
					ibmStorageClient.DeleteFolder(fullPath.L());
					break;
				case 14:
					linodeClient.DeleteFolder(fullPath.L());
					break;
				case 4: {
					TextBuffer folder = new TextBuffer();
					TextBuffer name = new TextBuffer();
					ContentSource.OV(fullPath.L(), folder, name, false);
					webDavClient.OpenWithFilter(folder.L(), name.L());
					break;
				}
				case 5: {
					TextBuffer folder = new TextBuffer();
					TextBuffer name = new TextBuffer();
					ContentSource.OV(fullPath.L(), folder, name, false);
					sharePointClient.CreateResource(folder.L(), name.L());
					break;
				}
				case 7: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer key = new TextBuffer();
					ContentSource.OV(fullPath.L(), bucket, key, true);
					sftpClient.Y(bucket.L());
					if (key.q() == 0) {
						sftpClient.EW();
					} else {
						if (!key.IA("/")) {
							key.B("/");
						}
						sftpClient.iB(key.L());
					}
					break;
				}
			}
			// Uses the same call SetRemotePath uses but skips its backslash step, since fullPath
			// is already resolved.
			remotePath.k(fullPath.L());
		}

		/// <summary>
		/// Resolves path against currentDirectory and hands it to the provider. Providers 0, 7 and
		/// 8 take the bucket and key parts instead.
		/// </summary>
		private void RemoveDirectoryCore(string path) {
			TextBuffer fullPath = new TextBuffer();
			ResolvePath(path, currentDirectory.L(), fullPath);
			switch (serviceProvider) {
				case 0: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer key = new TextBuffer();
					ContentSource.OV(fullPath.L(), bucket, key, true);
					s3Client.Y(bucket.L());
					// With an empty key part, En() is called, each entry in i() has its GetEtag
					// value passed to iZ, and then Ex() runs.
					if (key.q() == 0) {
						s3Client.En();
						for (int i = 0; i < s3Client.i().Count; i++) {
							s3Client.iZ(((ObjectProperties) s3Client.i()[i]).GetEtag());
						}
						s3Client.Ex();
					} else {
						if (!key.IA("/")) {
							key.B("/");
						}
						s3Client.iZ(key.L());
					}
					break;
				}
				case 6:
					azureBlobClient.k(fullPath.L());
					break;
				case 11:
					boxClient.Y(fullPath.L());
					break;
				case 12:
					backblazeClient.E(fullPath.L());
					break;
				case 1:
					ftpClient.q(fullPath.L());
					break;
				case 8: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer key = new TextBuffer();
					ContentSource.OV(fullPath.L(), bucket, key, true);
					digitalOceanClient.Y(bucket.L());
					if (key.q() == 0) {
						digitalOceanClient.En();
						for (int i = 0; i < digitalOceanClient.i().Count; i++) {
							digitalOceanClient.iZ(((ObjectProperties) digitalOceanClient.i()[i]).GetEtag());
						}
						digitalOceanClient.Ex();
					} else {
						if (!key.IA("/")) {
							key.B("/");
						}
						digitalOceanClient.iZ(key.L());
					}
					break;
				}
				case 2:
					googleCloudClient.L(fullPath.L());
					break;
				case 3:
					googleDriveClient.h(fullPath.L());
					break;
				case 9:
					googleStorageClient.ListEntries(fullPath.L());
					break;
				case 10:
					oneDriveClient.t(fullPath.L());
					break;
				case 13:
					ibmStorageClient.ListEntries(fullPath.L());
					break;
				case 14:
					linodeClient.ListEntries(fullPath.L());
					break;
				case 4:
					webDavClient.OpenAt(fullPath.L());
					break;
				case 5:
					sharePointClient.RemoveEntry(fullPath.L());
					break;
				case 7: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer key = new TextBuffer();
					ContentSource.OV(fullPath.L(), bucket, key, true);
					sftpClient.Y(bucket.L());
					if (key.q() == 0) {
						sftpClient.En();
						for (int i = 0; i < sftpClient.i().Count; i++) {
							sftpClient.iZ(((ObjectProperties) sftpClient.i()[i]).GetEtag());
						}
						sftpClient.Ex();
					} else {
						if (!key.IA("/")) {
							key.B("/");
						}
						sftpClient.iZ(key.L());
					}
					break;
				}
			}
		}

		/// <summary>
		/// Renames the file in remotePath to newName. It raises 604 with no remotePath, 601 when
		/// newName passes Io("/"), and 601 for providers 0, 6, 8 and 12.
		/// </summary>
		private void RenameCore(string newName) {
			TextBuffer fullPath = new TextBuffer();
			fullPath.k(newName);
			if (remotePath.q() == 0) {
				throw new As4Exception(604, "Please specify a remote file for rename.");
			}
			// fullPath first holds newName only for this check. v() then empties it before it is
			// reused for the source path.
			if (fullPath.Io("/")) {
				throw new As4Exception(601, "Renaming a file to a different path is not supported.");
			}
			fullPath.v();
			ResolvePath(remotePath.L(), currentDirectory.L(), fullPath);
			switch (serviceProvider) {
				case 0:
					throw new As4Exception(601, "RenameFile is not supported for AmazonS3.");
				case 6:
					throw new As4Exception(601, "RenameFile is not supported for AzureBlob.");
				case 11:
					boxClient.h(fullPath.L(), newName);
					break;
				case 12:
					throw new As4Exception(601, "RenameFile is not supported for BackblazeB2.");
				case 1:
					// Providers 1, 2, 3, 4, 5 and 10 call M().N() on the client before renaming;
					// MoveCore does the same for these providers.
					ftpClient.M().N();
					ftpClient.L(fullPath.L(), newName);
					break;
				case 8:
					throw new As4Exception(601, "RenameFile is not supported for DigitalOcean.");
				case 2:
					googleCloudClient.M().N();
					googleCloudClient.t(fullPath.L(), newName);
					break;
				case 3:
					googleDriveClient.M().N();
					googleDriveClient.o(fullPath.L(), newName);
					break;
				case 9:
					googleStorageClient.RenameFile(fullPath.L(), newName);
					break;
				case 10:
					oneDriveClient.M().N();
					oneDriveClient.v(fullPath.L(), newName);
					break;
				case 13:
					ibmStorageClient.RenameFile(fullPath.L(), newName);
					break;
				case 14:
					linodeClient.RenameFile(fullPath.L(), newName);
					break;
				case 4:
					webDavClient.M().N();
					webDavClient.SaveContent(fullPath.L(), newName);
					break;
				case 5:
					sharePointClient.M().N();
					sharePointClient.RenameResource(fullPath.L(), newName);
					break;
				// Provider 7 splits the source with true, requires the first part, and passes the
				// second part with newName to ew.
				case 7: {
					TextBuffer folder = new TextBuffer();
					TextBuffer name = new TextBuffer();
					ContentSource.OV(fullPath.L(), folder, name, true);
					RequireRemotePath(folder);
					sftpClient.Y(folder.L());
					sftpClient.ew(name.L(), newName);
					break;
				}
			}
		}

		/// <summary>
		/// Checks remotePath and then a local file or upload stream, raising 604 or 611. It
		/// resolves the target, and each provider applies overwrite in its own way.
		/// </summary>
		private void UploadCore() {
			TextBuffer fullPath = new TextBuffer();
			if (remotePath.q() == 0) {
				throw new As4Exception(604, "Please specify a remote file for upload.");
			}
			if (localFile.A() == 0 && uploadSource == null) {
				throw new As4Exception(611, "Please specify a local file for upload.");
			}
			ResolvePath(remotePath.L(), currentDirectory.L(), fullPath);
			switch (serviceProvider) {
				case 0: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer key = new TextBuffer();
					ContentSource.OV(fullPath.L(), bucket, key, true);
					RequireRemotePath(bucket);
					// The start byte pushed in ConfigureProvider is replaced with 0, so uploads do
					// not use startByte.
					s3Client.v(0L);
					s3Client.Y(bucket.L());
					// Without overwrite, Ni probes the key. Any As4Exception from the probe counts
					// as absent; a probe that returns raises 608.
					if (!overwrite) {
						bool exists = false;
						try {
							s3Client.Ni(key.L());
							exists = true;
						} catch (As4Exception) {
						}
						if (exists) {
							throw new As4Exception(608, "Item with the same name already exists.");
						}
					}
					s3Client.so(uploadSource);
					// iR runs for the same key whether or not iB succeeds.
					try {
						s3Client.iB(key.L());
					}
					finally {
						s3Client.iR(key.L());
					}
					break;
				}
				case 6:
					azureBlobClient.so(uploadSource);
					azureBlobClient.v(0L);
					azureBlobClient.j(fullPath.L());
					break;
				case 11:
					boxClient.so(uploadSource);
					boxClient.v(0L);
					boxClient.r(fullPath.L());
					break;
				case 12:
					backblazeClient.so(uploadSource);
					backblazeClient.v(0L);
					backblazeClient.ef(fullPath.L(), overwrite);
					break;
				case 1: {
					TextBuffer folder = new TextBuffer();
					TextBuffer name = new TextBuffer();
					bool newVersion = false;
					// ftpClient.M is the same probe RemoteDirectoryExists uses for provider 1. An
					// existing target either fails with 608, switches to the o() upload when
					// newVersionOnOverwrite is set, or goes to j() before the split upload.
					if (ftpClient.M(fullPath.L())) {
						if (!overwrite) {
							throw new As4Exception(608, "Item with the same name already exists.");
						}
						if (newVersionOnOverwrite) {
							newVersion = true;
						} else {
							ftpClient.j(fullPath.L());
						}
					}
					ftpClient.so(uploadSource);
					((ContentSource) ftpClient).v(0L);
					if (newVersion) {
						ftpClient.o(fullPath.L());
					} else {
						ContentSource.OV(fullPath.L(), folder, name, false);
						ftpClient.B(folder.L(), name.L());
					}
					break;
				}
				case 8: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer key = new TextBuffer();
					ContentSource.OV(fullPath.L(), bucket, key, true);
					RequireRemotePath(bucket);
					digitalOceanClient.v(0L);
					digitalOceanClient.Y(bucket.L());
					if (!overwrite) {
						bool exists = false;
						try {
							digitalOceanClient.Ni(key.L());
							exists = true;
						} catch (As4Exception) {
						}
						if (exists) {
							throw new As4Exception(608, "Item with the same name already exists.");
						}
					}
					digitalOceanClient.so(uploadSource);
					try {
						digitalOceanClient.iB(key.L());
					}
					finally {
						digitalOceanClient.iR(key.L());
					}
					break;
				}
				case 2:
					// The existence probe runs only when overwrite is false, so overwriting costs
					// no extra request.
					if (!overwrite && googleCloudClient.M(fullPath.L())) {
						throw new As4Exception(608, "Item with the same name already exists.");
					}
					googleCloudClient.so(uploadSource);
					googleCloudClient.v(0L);
					googleCloudClient.r(fullPath.L());
					break;
				case 3: {
					TextBuffer folder = new TextBuffer();
					TextBuffer name = new TextBuffer();
					// Provider 3 probes even when overwriting. An existing item with overwrite set
					// is passed to N() before the upload.
					if (googleDriveClient.v(fullPath.L())) {
						if (!overwrite) {
							throw new As4Exception(608, "Item with the same name already exists.");
						}
						googleDriveClient.N(fullPath.L());
					}
					googleDriveClient.so(uploadSource);
					googleDriveClient.v(0L);
					ContentSource.OV(fullPath.L(), folder, name, false);
					googleDriveClient.F(folder.L(), name.L());
					break;
				}
				case 9:
					googleStorageClient.so(uploadSource);
					googleStorageClient.v(0L);
					// Providers 9, 13 and 14 get the overwrite flag passed into the upload call
					// and run no probe here.
					googleStorageClient.UploadFile(fullPath.L(), overwrite);
					break;
				case 10:
					if (!overwrite && oneDriveClient.N(fullPath.L())) {
						throw new As4Exception(608, "Item with the same name already exists.");
					}
					oneDriveClient.so(uploadSource);
					((ContentSource) oneDriveClient).v(0L);
					oneDriveClient.C(fullPath.L());
					break;
				case 13:
					ibmStorageClient.so(uploadSource);
					ibmStorageClient.v(0L);
					ibmStorageClient.UploadFile(fullPath.L(), overwrite);
					break;
				case 14:
					linodeClient.so(uploadSource);
					linodeClient.v(0L);
					linodeClient.UploadFile(fullPath.L(), overwrite);
					break;
				case 4: {
					TextBuffer folder = new TextBuffer();
					TextBuffer name = new TextBuffer();
					if (!overwrite && webDavClient.TryExecute(fullPath.L())) {
						throw new As4Exception(608, "Item with the same name already exists.");
					}
					webDavClient.so(uploadSource);
					webDavClient.v(0L);
					ContentSource.OV(fullPath.L(), folder, name, false);
					webDavClient.OpenWithQuery(folder.L(), name.L());
					break;
				}
				case 5: {
					TextBuffer folder = new TextBuffer();
					TextBuffer name = new TextBuffer();
					if (!overwrite && sharePointClient.TryNavigate(fullPath.L())) {
						throw new As4Exception(608, "Item with the same name already exists.");
					}
					sharePointClient.so(uploadSource);
					sharePointClient.v(0L);
					ContentSource.OV(fullPath.L(), folder, name, false);
					sharePointClient.UploadFile(folder.L(), name.L());
					break;
				}
				case 7: {
					TextBuffer bucket = new TextBuffer();
					TextBuffer key = new TextBuffer();
					ContentSource.OV(fullPath.L(), bucket, key, true);
					RequireRemotePath(bucket);
					sftpClient.v(0L);
					sftpClient.Y(bucket.L());
					if (!overwrite) {
						bool exists = false;
						try {
							sftpClient.Ni(key.L());
							exists = true;
						}
						catch (As4Exception) {
						}
						if (exists) {
							throw new As4Exception(608, "Item with the same name already exists.");
						}
					}
					sftpClient.so(uploadSource);
					try {
						sftpClient.iB(key.L());
					}
					finally {
						sftpClient.iR(key.L());
					}
					break;
				}
			}
		}

		/// <summary>
		/// Moves the file in remotePath to newPath, with both resolved against currentDirectory.
		/// When createSubFolder is set, missing folders on the target side are created first.
		/// </summary>
		private void MoveCore(string newPath) {
			TextBuffer source = new TextBuffer();
			TextBuffer target = new TextBuffer();
			TextBuffer targetCopy = new TextBuffer();
			if (remotePath.q() == 0) {
				throw new As4Exception(604, "Please specify a remote file for rename.");
			}
			ResolvePath(remotePath.L(), currentDirectory.L(), source);
			ResolvePath(newPath, currentDirectory.L(), target);
			// targetCopy keeps the resolved target before target is changed by i(0, slash).
			// newPath is then rebound to that copy, so each provider receives the resolved target.
			targetCopy.IE(target);
			newPath = targetCopy.L();
			int slash = target.Iu("/");
			// When Iu("/") returns -1, EnsureParentFolder is not called.
			if (slash > -1) {
				target.i(0, slash);
				EnsureParentFolder(target.L());
			}
			switch (serviceProvider) {
				case 0: {
					TextBuffer sourceBucket = new TextBuffer();
					TextBuffer sourceKey = new TextBuffer();
					TextBuffer targetBucket = new TextBuffer();
					TextBuffer targetKey = new TextBuffer();
					ContentSource.OV(source.L(), sourceBucket, sourceKey, true);
					ContentSource.OV(newPath, targetBucket, targetKey, true);
					// Provider 7 checks the source bucket before the target bucket, while 0 and 8
					// check the target first. Any empty bucket raises 604.
					RequireRemotePath(targetBucket);
					RequireRemotePath(sourceBucket);
					s3Client.Y(sourceBucket.L());
					s3Client.h(sourceKey.L(), targetBucket.L(), targetKey.L());
					break;
				}
				case 6:
					azureBlobClient.L(source.L(), newPath);
					break;
				case 11:
					boxClient.B(source.L(), newPath);
					break;
				case 12:
					backblazeClient.eS(source.L(), newPath);
					break;
				case 1:
					ftpClient.M().N();
					ftpClient.W(source.L(), newPath);
					break;
				case 8: {
					TextBuffer sourceBucket = new TextBuffer();
					TextBuffer sourceKey = new TextBuffer();
					TextBuffer targetBucket = new TextBuffer();
					TextBuffer targetKey = new TextBuffer();
					ContentSource.OV(source.L(), sourceBucket, sourceKey, true);
					ContentSource.OV(newPath, targetBucket, targetKey, true);
					RequireRemotePath(targetBucket);
					RequireRemotePath(sourceBucket);
					digitalOceanClient.Y(sourceBucket.L());
					digitalOceanClient.h(sourceKey.L(), targetBucket.L(), targetKey.L());
					break;
				}
				case 2:
					googleCloudClient.M().N();
					googleCloudClient.q(source.L(), newPath);
					break;
				case 3:
					googleDriveClient.M().N();
					googleDriveClient.L(source.L(), newPath);
					break;
				case 9:
					googleStorageClient.CopyFile(source.L(), newPath);
					break;
				case 10:
					oneDriveClient.M().N();
					oneDriveClient.x(source.L(), newPath);
					break;
				case 13:
					ibmStorageClient.CopyFile(source.L(), newPath);
					break;
				case 14:
					linodeClient.CopyFile(source.L(), newPath);
					break;
				case 4:
					webDavClient.M().N();
					webDavClient.MoveItem(source.L(), newPath);
					break;
				case 5:
					sharePointClient.M().N();
					sharePointClient.CopyResource(source.L(), newPath);
					break;
				case 7: {
					TextBuffer sourceBucket = new TextBuffer();
					TextBuffer sourceKey = new TextBuffer();
					TextBuffer targetBucket = new TextBuffer();
					TextBuffer targetKey = new TextBuffer();
					ContentSource.OV(source.L(), sourceBucket, sourceKey, true);
					ContentSource.OV(newPath, targetBucket, targetKey, true);
					RequireRemotePath(sourceBucket);
					RequireRemotePath(targetBucket);
					sftpClient.Y(sourceBucket.L());
					sftpClient.h(sourceKey.L(), targetBucket.L(), targetKey.L());
					break;
				}
			}
		}

		/// <summary>
		/// Answers whether a remote folder exists, for EnsureParentFolder. Several providers get
		/// "/" through B unless IA("/") holds before the query.
		/// </summary>
		private bool RemoteDirectoryExists(string path) {
			TextBuffer folder = new TextBuffer();
			switch (serviceProvider) {
				case 0:
					folder.k(path);
					if (!folder.IA("/")) {
						folder.B("/");
					}
					return s3Client.TryParseConfig(folder.L());
				case 6:
					folder.k(path);
					if (!folder.IA("/")) {
						folder.B("/");
					}
					return azureBlobClient.r(folder.L());
				case 11:
					return boxClient.G(path);
				case 12:
					folder.k(path);
					if (!folder.IA("/")) {
						folder.B("/");
					}
					return backblazeClient.L(folder.L());
				case 1:
					return ftpClient.M(path);
				case 8:
					folder.k(path);
					if (!folder.IA("/")) {
						folder.B("/");
					}
					return digitalOceanClient.i(folder.L());
				case 2:
					return googleCloudClient.M(path);
				case 3:
					return googleDriveClient.v(path);
				case 9:
					folder.k(path);
					if (!folder.IA("/")) {
						folder.B("/");
					}
					return googleStorageClient.TryCreateFile(folder.L());
				case 10:
					return oneDriveClient.N(path);
				case 13:
					folder.k(path);
					if (!folder.IA("/")) {
						folder.B("/");
					}
					return ibmStorageClient.TryCreateFile(folder.L());
				case 14:
					folder.k(path);
					if (!folder.IA("/")) {
						folder.B("/");
					}
					return linodeClient.TryCreateFile(folder.L());
				case 4:
					return webDavClient.TryExecute(path);
				case 5:
					return sharePointClient.TryNavigate(path);
				case 7:
					folder.k(path);
					if (!folder.IA("/")) {
						folder.B("/");
					}
					return sftpClient.i(folder.L());
				// An unknown provider answers true, which also stops EnsureParentFolder from going
				// further.
				default:
					return true;
			}
		}

		/// <summary>
		/// Does nothing unless createSubFolder is set or the folder already exists. Otherwise it
		/// splits path with false, recurses on the first part and then creates path, so ancestors
		/// are created before their children. The recursion stops at the first ancestor
		/// RemoteDirectoryExists reports.
		/// </summary>
		private void EnsureParentFolder(string path) {
			if (!createSubFolder) {
				return;
			}
			if (RemoteDirectoryExists(path)) {
				return;
			}
			TextBuffer parent = new TextBuffer();
			TextBuffer name = new TextBuffer();
			ContentSource.OV(path, parent, name, false);
			EnsureParentFolder(parent.L());
			CreateDirectoryCore(path);
		}

		/// <summary>
		/// Error 143 marks a call made while RunAction is in progress.
		/// </summary>
		private void CheckIdle() {
			if (currentAction != 0) {
				throw new As4Exception(143, "Busy performing current action");
			}
		}

		/// <summary>
		/// Used on the first part of ContentSource.OV splits; error 604 when q() is zero.
		/// </summary>
		private void RequireRemotePath(TextBuffer value) {
			if (value.q() == 0) {
				throw new As4Exception(604, "RemotePath must be specified.");
			}
		}

		/// <summary>
		/// When path has q() of zero or less, or IW("/") holds for it, only the first k(path)
		/// stands. Otherwise result receives directory through k, with "/" ahead of it when
		/// directory is non-empty and fails IW("/"), followed by B("/") and B(path).
		/// </summary>
		private void ResolvePath(string path, string directory, TextBuffer result) {
			result.k(path);
			if (result.q() <= 0 || result.IW("/")) {
				return;
			}
			result.k(directory);
			if (result.q() > 0 && !result.IW("/")) {
				result.k("/");
				result.B(directory);
			}
			result.B("/");
			result.B(path);
		}

		/// <summary>
		/// Checks the path GetLocalFilePath returns, through G() on a new ExpiryParser.
		/// </summary>
		private bool LocalFileExists(FileBuffer file) {
			return new ExpiryParser(file.P()).G();
		}

		/// <summary>
		/// Rewrites a listed timestamp in place. Input with zero q(), or an empty dateFormat, is
		/// left untouched. Otherwise the value is parsed against DateFormats and written back with
		/// dateFormat.
		/// </summary>
		private void FormatDate(TextBuffer value) {
			TextBuffer format = new TextBuffer();
			format.k(dateFormat.L());
			if (value.q() <= 0 || format.q() <= 0) {
				return;
			}
			TimestampFormatter time = new TimestampFormatter(TimestampFormatter.v(value.L(), DateFormats, true));
			// For providers other than 1, a value for which IA("Z") holds is shifted by the offset
			// TimestampFormatter.N gives for time.r().
			if (serviceProvider != 1 && value.IA("Z")) {
				int offset = TimestampFormatter.N(time.r());
				time.t(offset);
			}
			value.k(time.j(dateFormat.L()));
		}

		private bool MatchesMask(TextBuffer name, TextBuffer mask, bool ignoreCase) {
			return PathComparer.r(name.L(), mask.L(), ignoreCase);
		}

		/// <summary>
		/// Clears parts and adds only the pieces from StringHelper.Sv that are longer than zero.
		/// </summary>
		private void SplitPath(string path, string separator, StringList parts) {
			parts.B();
			string[] pieces = StringHelper.Sv(path, separator);
			for (int i = 0; i < pieces.Length; i++) {
				if (pieces[i].Length > 0) {
					parts.j(pieces[i]);
				}
			}
		}

		/// <summary>
		/// Providers call this for each listed entry. It is ignored outside a listing and when the
		/// name fails the remotePath mask. An accepted entry gets its timestamp reformatted, is
		/// queued, and is raised through OnFileItem with the same timestamp.
		/// </summary>
		public void AddTransferItem(string fileName, bool isDirectory, long size, string timestamp, string details) {
			TextBuffer name = new TextBuffer();
			// A null name leaves the buffer as constructed, while TransferItem and OnFileItem
			// still receive the null.
			if (fileName != null) {
				name.k(fileName);
			}
			if (currentAction != 7) {
				return;
			}
			// During a listing, a non-empty remotePath serves as the name mask; an empty one
			// accepts every entry.
			if (remotePath.q() != 0 && !this.MatchesMask(name, remotePath, ignoreFileMaskCasing)) {
				return;
			}
			TextBuffer date = new TextBuffer();
			date.k(timestamp);
			FormatDate(date);
			timestamp = date.L();
			TransferItem item = new TransferItem(fileName, timestamp, isDirectory, size, details);
			transferQueue.Add(item);
			OnFileItem(fileName, isDirectory, size, timestamp);
		}

		/// <summary>
		/// These callback methods pass provider events straight to the matching On method, which
		/// reaches the listener only when one was given.
		/// </summary>
		public void NotifyState(int state) {
			OnActionChanged(state);
		}

		public void NotifyLog(int level, string message) {
			OnMessage(level, message);
		}

		public void NotifyError(int code, string message, string category) {
			this.OnErrorMessage(code, message, category);
		}

		public void NotifyProgress(int direction, long bytesTransferred, long totalBytes, int percentDone) {
			OnProgress(direction, bytesTransferred, totalBytes, percentDone);
		}

		public void NotifyFileData(byte[] data, string name, string path, string details, bool[] flags) {
			OnFileData(data, name, path, details, flags);
		}

		public void NotifyRemotePath(string path) {
			OnRemotePath(path);
		}

		public void NotifyStatusCode(int code) {
			OnStatusCode(code);
		}

		/// <summary>
		/// With allowTransferEventOnly set, BK() is called on the current provider's client before
		/// the chunk is forwarded. Provider 5 has no case here, and the chunk event is raised in
		/// every case.
		/// </summary>
		public void SendChunk(int direction, long position, int length, byte[] data) {
			if (allowTransferEventOnly) {
				switch (serviceProvider) {
					case 0:
						s3Client.BK();
						break;
					case 6:
						azureBlobClient.BK();
						break;
					case 11:
						boxClient.BK();
						break;
					case 12:
						backblazeClient.BK();
						break;
					case 1:
						ftpClient.BK();
						break;
					case 8:
						digitalOceanClient.BK();
						break;
					case 2:
						googleCloudClient.BK();
						break;
					case 3:
						googleDriveClient.BK();
						break;
					case 9:
						googleStorageClient.BK();
						break;
					case 10:
						oneDriveClient.BK();
						break;
					case 13:
						ibmStorageClient.BK();
						break;
					case 14:
						linodeClient.BK();
						break;
					case 4:
						webDavClient.BK();
						break;
					case 7:
						sftpClient.BK();
						break;
				}
			}
			this.OnChunk(direction, position, length, data);
		}

		/// <summary>
		/// Each On method forwards unchanged to the listener and drops the event when there is
		/// none.
		/// </summary>
		public void OnFileItem(string fileName, bool isDirectory, long size, string timestamp) {
			if (listener != null) {
				listener.OnFileItem(fileName, isDirectory, size, timestamp);
			}
		}

		public void OnActionChanged(int state) {
			if (listener != null) {
				listener.OnActionChanged(state);
			}
		}

		public override void OnMessage(int level, string message) {
			if (listener != null) {
				listener.OnMessage(level, message);
			}
		}

		public void OnErrorMessage(int code, string message, string category) {
			if (listener != null) {
				listener.OnErrorMessage(code, message, category);
			}
		}

		public void OnProgress(int direction, long bytesTransferred, long totalBytes, int percentDone) {
			if (listener != null) {
				listener.OnProgress(direction, bytesTransferred, totalBytes, percentDone);
			}
		}

		public void OnFileData(byte[] data, string name, string path, string details, bool[] flags) {
			if (listener != null) {
				listener.OnFileData(data, name, path, details, flags);
			}
		}

		public void OnRemotePath(string path) {
			if (listener != null) {
				listener.OnRemotePath(path);
			}
		}

		public void OnStatusCode(int code) {
			if (listener != null) {
				listener.OnStatusCode(code);
			}
		}

		public void OnChunk(int direction, long position, int length, byte[] data) {
			if (listener != null) {
				listener.OnChunk(direction, position, length, data);
			}
		}

		/// <summary>
		/// Input patterns for TimestampFormatter.v in FormatDate, covering fractional-second,
		/// offset and named-day timestamp forms.
		/// </summary>
		public static string[] DateFormats = new string[] {"yyyy-MM-dd'T'HH:mm:ss.SSS'Z'", "yyyy-MM-dd'T'HH:mm:ss.fff'Z'", "yyyy-MM-dd'T'HH:mm:ss.SS'Z'", "yyyy-MM-dd'T'HH:mm:ss.ff'Z'", "yyyy-MM-dd'T'HH:mm:ss.S'Z'", "yyyy-MM-dd'T'HH:mm:ss.f'Z'", "yyyy-MM-dd'T'HH:mm:ss'Z'", "yyyy-MM-dd'T'HH:mm:sszzzz", "yyyy-MM-dd HH:mm:ss", "yyyyMMdd HH:mm:ss", "E, dd MMM yyyy HH:mm:ss z", "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'"};
	}
}
