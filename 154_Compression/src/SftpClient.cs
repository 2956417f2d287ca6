using System;
using System.Globalization;
using System.IO;
namespace Compression {
	/// <summary>
	/// SFTP client that runs the SFTP subsystem over an SSH session and provides
	/// file transfers, file management and directory management.
	/// </summary>
	internal sealed class SftpClient : SshChannel, ISessionHost {
		// Protocol version agreed with the server
		public int NegotiatedVersion = 0;
		// Highest protocol version offered by the client
		private int maxProtocolVersion = 3;
		// Transfer mode for standard file transfers (0 = binary, 1 = ASCII)
		private int transferMode = 0;
		// Set while an outbound packet is being sent
		private bool sending = false;
		// Set while waiting for an inbound packet
		private bool receiving = false;
		// Used to allow the user to abort the current operation
		private bool interrupted = false;
		// Status code of the last SSH_FXP_STATUS response
		private int lastStatusCode = 0;
		// Request id of the last response
		private int lastResponseId = 0;
		// Action currently being performed
		private int currentAction = 0;
		// Session channel carrying the SFTP subsystem
		private IChannel sessionChannel = null;
		// When TRUE, remote paths are resolved on the server
		private bool resolveRemotePaths = true;
		// The current remote path.
		private string remotePath = "";
		// The remote file being handled.
		private string remoteFile = "";
		// Path argument of the next action.
		private string pendingPath = "";
		// The local file being handled.
		private string localFile = "";
		// Whether file masks are matched case-insensitively.
		private bool ignoreMaskCasing = true;
		// Stream that downloaded data is written to.
		private ByteStream downloadStream = null;
		// Stream that uploaded data is read from.
		private ByteStream uploadStream = null;
		// Offset into the file where the transfer starts.
		private long startByte = 0L;
		// Maximum number of bytes to transfer.
		private long transferredDataLimit = 0L;
		// Maximum number of bytes per file data request
		private int maxFileData = 0;
		// Buffer for the length field of an incoming packet
		private byte[] lengthBuffer = null;
		// Number of bytes in the length buffer
		private int lengthBytesRead = 0;
		// Length of the incoming packet (without length field)
		private int packetLength = 0;
		// Incoming packet data buffer
		private byte[] packetBuffer = null;
		// Number of bytes in the packet data buffer
		private int packetBytesRead = 0;
		// Received packets waiting to be processed
		private HeaderCollection responseQueue = new HeaderCollection();
		// Part of the packet being read (0 = length, 1 = data)
		private int readState = 0;
		// Used to generate unique request IDs
		private int requestId = 0;
		// Remote directory handle (used with SSH_FXP_READDIR)
		private byte[] directoryHandle = ByteDefaults.ekh;
		// Remote file properties
		private FileAttributes fileAttributes = null;
		// Format used for file times.
		private string fileTimeFormat = "";
		// Directory listing
		private HeaderCollection directoryEntries = new HeaderCollection();
		// Whether existing files are overwritten.
		private bool overwriteFiles = false;
		// Whether '\' is allowed as a character in names.
		private bool allowBackslashInName = false;
		// When TRUE, transfers are pipelined.
		private bool asyncTransfer = true;
		// When TRUE, file times are copied after a transfer.
		private bool preserveFileTime = false;
		// Maximum number of requests that may be outstanding per file.
		private int maxOutstandingPackets = 8;
		// Listener receiving the events.
		private ISftpListener listener = null;
		// End of line used by the server
		private byte[] serverEol = ByteDefaults.p;
		// End of line used locally
		private byte[] localEol = ByteDefaults.ekk;
		// Used to indicate whether to perform real time uploads.
		private bool realTimeUpload = false;
		// Whether to check for interrupts during transfers.
		private bool checkInterrupt = true;
		// How long a real time upload waits for new data.
		private int realTimeUploadAgeLimit = 1;
		// Queued transfers as pairs of remote and local file names.
		private HeaderCollection pendingTransfers = new HeaderCollection();
		// Maximum number of files transferred at once.
		private int simultaneousTransferLimit = 5;
		// Control flag sent with SSH_FXP_REALPATH.
		private int realPathControlFlag = 1;
		// Timeout for the SFTP channel in milliseconds.
		private int channelTimeout = 2000;
		// Entries to ignore during a directory listing.
		private string[] ignoreEntries = new string[0];
		// Delimiter between several file masks.
		private string fileMaskDelimiter = "";
		// Mask of file names to exclude from a directory listing.
		private string excludeFileMask = "";
		// Command that starts the sftp server; if blank, the sftp subsystem is requested.
		private string sftpServerExec = "";
		// Free space on the server.
		private long freeSpace = 0L;
		// Total space on the server.
		private long totalSpace = 0L;
		// Channel used when the SFTP channel mode is on.
		private SftpChannel sftpChannel = null;
		// When TRUE, errors of an action are not rethrown.
		private bool suppressErrors = false;
		// When TRUE, attributes of symbolic links themselves are requested.
		private bool getSymLinkAttrs = false;
		// When FALSE, connecting to a closed session throws instead of connecting.
		private bool autoConnect = true;
		// Whether directory paths get a trailing '/' before they are resolved.
		private bool normalizeRemotePath = true;
		// When TRUE, operations go through the SFTP channel object.
		private bool useSftpChannel = false;
		// Last error of an action.
		private PgpException lastError = null;
		// Set while the SFTP channel is being opened.
		private bool openingChannel = false;
		// Use SSH_FXP_STAT for obtaining remote file attributes
		private bool useFxpStat = true;
		// Whether file times are formatted as server times.
		private bool useServerFileTime = false;
		// Whether errors while creating parent directories are ignored.
		private bool ignoreMkdirPathErrors = false;
		// Destination of a remote copy.
		private string copyDestination = "";
		// Number of bytes copied by CopyRemoteData().
		private long copyLength = 0L;
		// Write offset used by CopyRemoteData().
		private long copyWriteOffset = 0L;
		// Attributes of the entry being listed.
		private FileAttributes lastAttributes = null;
		public SftpClient(object owner, object parameters) : base(owner, parameters) {
			if (owner is ISftpListener) {
				listener = (ISftpListener)owner;
			}
			InitializeState();
			base.P(false);
		}
		/// <summary>
		/// Resets all properties and variables of the SFTP client to default values.
		/// </summary>
		private void InitializeState() {
			NegotiatedVersion = 0;
			maxProtocolVersion = 3;
			transferMode = 0;
			sending = false;
			receiving = false;
			interrupted = false;
			lastStatusCode = 0;
			lastResponseId = 0;
			currentAction = 0;
			sessionChannel = null;
			resolveRemotePaths = true;
			remotePath = "";
			remoteFile = "";
			pendingPath = "";
			localFile = "";
			ignoreMaskCasing = true;
			startByte = 0L;
			transferredDataLimit = 0L;
			maxFileData = 0;
			freeSpace = 0L;
			totalSpace = 0L;
			lengthBytesRead = 0;
			packetLength = 0;
			packetBuffer = null;
			packetBytesRead = 0;
			responseQueue = new HeaderCollection();
			readState = 0;
			requestId = 0;
			directoryHandle = ByteDefaults.ekh;
			fileAttributes = null;
			fileTimeFormat = "";
			directoryEntries = new HeaderCollection();
			overwriteFiles = false;
			allowBackslashInName = false;
			asyncTransfer = true;
			preserveFileTime = false;
			maxOutstandingPackets = 8;
			serverEol = ByteDefaults.p;
			localEol = ByteDefaults.ekk;
			realTimeUpload = false;
			checkInterrupt = true;
			realTimeUploadAgeLimit = 1;
			pendingTransfers = new HeaderCollection();
			simultaneousTransferLimit = 5;
			realPathControlFlag = 1;
			ignoreEntries = new string[0];
			fileMaskDelimiter = "";
			// Close streams of earlier transfers
			if (downloadStream != null) {
				try {
					downloadStream.ZA();
				} catch (IOException) {
				}
				downloadStream = null;
			}
			if (uploadStream != null) {
				try {
					uploadStream.ZA();
				} catch (IOException) {
				}
				uploadStream = null;
			}
			// The 4-byte length buffer is recreated on each reset so a half-read length from an
			// earlier session is discarded.
			lengthBuffer = new byte[4];
			((ChannelLifecycle)this).P(true);
			((ChannelLifecycle)this).X(true);
			SetMaxFileData(32768);
			((ByteDefaults)this).v("UTF-8");
		}
		/// <summary>
		/// Sets the listener that receives the events.
		/// </summary>
		public override void SetListener(object owner) {
			if (owner is ISftpListener) {
				listener = (ISftpListener)owner;
			}
			base.SetListener(owner);
		}
		/// <summary>
		/// Performs the given action.
		/// </summary>
		public void StartAction(int action) {
			ExecuteAction(action);
		}
		/// <summary>
		/// Sets the path argument of the next action.
		/// </summary>
		public void SetPendingPath(string path) {
			pendingPath = path;
		}
		/// <summary>
		/// Sets a flag that indicates whether to ignore case when evaluating the file masks.
		/// </summary>
		public void SetIgnoreMaskCasing(bool value) {
			ignoreMaskCasing = value;
		}
		/// <summary>
		/// Returns the value of the IgnoreFileMaskCasing option.
		/// </summary>
		public bool IsIgnoreMaskCasing() {
			return ignoreMaskCasing;
		}
		/// <summary>
		/// Sets the block size for file transfers in bytes.
		/// </summary>
		public void SetMaxFileData(int size) {
			// The value is constrained between 4096 bytes (4 K) and 131072 bytes (128 K)
			maxFileData = Math.Max(4096, Math.Min(size, 131072));
			// The receive buffer holds a block plus 256 bytes of headers, and never less than
			// 32768 bytes. With 131072 per block it is 131328.
			packetBuffer = new byte[Math.Max(maxFileData + 256, 32768)];
		}
		/// <summary>
		/// Returns the block size for file transfers in bytes.
		/// </summary>
		public int GetMaxFileData() {
			return maxFileData;
		}
		private string GetLocalEol() {
			return ArrayUtilities.iO(localEol);
		}
		private void SetLocalEol(string value) {
			localEol = ArrayUtilities.iX(value);
		}
		private string GetServerEol() {
			return ArrayUtilities.iO(serverEol);
		}
		private void SetServerEol(string value) {
			serverEol = ArrayUtilities.iX(value);
		}
		/// <summary>
		/// Sets the file transfer mode for standard file transfers (binary or ASCII).
		/// </summary>
		public void SetTransferMode(int mode) {
			if (mode != 0 && mode != 1) {
				throw new PgpException(202, "TransferMode must be either tmBinary or tmASCII.");
			}
			transferMode = mode;
		}
		/// <summary>
		/// Returns the transfer mode used for standard file transfers.
		/// </summary>
		public int GetTransferMode() {
			return transferMode;
		}
		/// <summary>
		/// Sets whether existing files are overwritten.
		/// </summary>
		public void SetOverwriteFiles(bool value) {
			overwriteFiles = value;
			if (sftpChannel != null) {
				sftpChannel.Q(value);
			}
		}
		/// <summary>
		/// Sets the local file to upload, download, or append.
		/// </summary>
		public void SetLocalFile(string path) {
			localFile = path;
		}
		/// <summary>
		/// Sets the remote file to upload, download, or append.
		/// </summary>
		public void SetRemoteFile(string path) {
			if (useSftpChannel) {
				sftpChannel.f(path);
			} else {
				remoteFile = path;
			}
			// Remove old file properties
			fileAttributes = null;
		}
		/// <summary>
		/// Returns the point where file transfers should begin.
		/// </summary>
		public long GetStartByte() {
			return startByte;
		}
		/// <summary>
		/// Sets the point where file transfers should begin.
		/// </summary>
		public void SetStartByte(long value) {
			startByte = value;
		}
		/// <summary>
		/// Returns the maximum number of bytes to transfer.
		/// </summary>
		public long GetTransferredDataLimit() {
			return transferredDataLimit;
		}
		/// <summary>
		/// Sets the maximum number of bytes to transfer.
		/// </summary>
		public void SetTransferredDataLimit(long value) {
			transferredDataLimit = value;
		}
		/// <summary>
		/// Sets the current working directory.
		/// </summary>
		public void ChangeDirectory(string path) {
			if (useSftpChannel) {
				sftpChannel.te(path);
			} else {
				lock (ekt) {
					SetPendingPath(path);
					ExecuteAction(11);
				}
			}
		}
		/// <summary>
		/// Sets whether remote paths are resolved on the server.
		/// </summary>
		public void SetResolveRemotePaths(bool value) {
			resolveRemotePaths = value;
		}
		/// <summary>
		/// Returns whether remote paths are resolved on the server.
		/// </summary>
		public bool GetResolveRemotePaths() {
			return resolveRemotePaths;
		}
		/// <summary>
		/// Called when the session is reset.
		/// </summary>
		public override void ResetSession() {
			base.ResetSession();
			InitializeState();
		}
		public override void Connect() {
			ExecuteAction(0);
		}
		/// <summary>
		/// Logs on to an SFTP server.
		/// </summary>
		protected internal override void OpenSession() {
			if (useSftpChannel) {
				base.OpenSession();
				tO();
				sftpChannel = null;
				CreateSftpChannel();
				sftpChannel.te("");
			} else {
				ExecuteAction(1);
			}
		}
		/// <summary>
		/// Logs off from the SFTP server.
		/// </summary>
		public override void Disconnect() {
			FU(1, "Starting SFTP logoff", "Info");
			ExecuteAction(26);
		}
		/// <summary>
		/// Reads or writes a setting of the SFTP client.
		/// </summary>
		protected internal override string ProcessSetting(ConfigReader setting) {
			// Format of file times in directory listings
			if (setting.a("FileTimeFormat")) {
				if (setting.X()) {
					return fileTimeFormat;
				}
				fileTimeFormat = setting.m();
				return "";
			}
			// INT (0=Binary, 1=ASCII)
			if (setting.a("TransferMode")) {
				if (setting.X()) {
					return GetTransferMode().ToString();
				}
				SetTransferMode(setting.e());
				return "";
			}
			if (setting.a("DisableRealPath")) {
				if (setting.X()) {
					return (!GetResolveRemotePaths()).ToString();
				}
				SetResolveRemotePaths(!setting.a());
				return "";
			}
			// Maximum file data in bytes per SSH_FXP_READ/SSH_FXP_WRITE packet
			if (setting.a("MaxFileData")) {
				if (setting.X()) {
					return GetMaxFileData().ToString();
				}
				SetMaxFileData(setting.e());
				return "";
			}
			// Highest version of the sftp protocol offered by the client.
			if (setting.a("ProtocolVersion")) {
				if (setting.X()) {
					return maxProtocolVersion.ToString();
				}
				maxProtocolVersion = setting.e();
				return "";
			}
			if (setting.a("IgnoreFileMaskCasing")) {
				if (setting.X()) {
					return IsIgnoreMaskCasing().ToString();
				}
				SetIgnoreMaskCasing(setting.a());
				return "";
			}
			if (setting.a("StartByte")) {
				if (setting.X()) {
					return GetStartByte().ToString();
				}
				SetStartByte(setting.f());
				return "";
			}
			if (setting.a("TransferredDataLimit")) {
				if (setting.X()) {
					return GetTransferredDataLimit().ToString();
				}
				SetTransferredDataLimit(setting.f());
				return "";
			}
			if (setting.a("ResetRemotePath")) {
				if (setting.X()) {
					return remotePath;
				}
				SetRemotePath(setting.m());
				return "";
			}
			if (setting.a("LocalEOL")) {
				if (setting.X()) {
					return GetLocalEol() ?? "";
				}
				SetLocalEol(setting.m());
				return "";
			}
			if (setting.a("ServerEOL")) {
				if (setting.X()) {
					return GetServerEol() ?? "";
				}
				SetServerEol(setting.m());
				return "";
			}
			if (setting.a("RealTimeUpload")) {
				if (setting.X()) {
					return realTimeUpload.ToString();
				}
				realTimeUpload = setting.a();
				return "";
			}
			if (setting.a("CheckInterrupt")) {
				if (setting.X()) {
					return checkInterrupt.ToString();
				}
				checkInterrupt = setting.a();
				return "";
			}
			if (setting.a("RealTimeUploadAgeLimit")) {
				if (setting.X()) {
					return realTimeUploadAgeLimit.ToString();
				}
				realTimeUploadAgeLimit = setting.e();
				return "";
			}
			// Comma separated names to ignore during a directory listing.
			if (setting.a("IgnoreEntries")) {
				if (setting.X()) {
					return ArrayUtilities.dm(ignoreEntries, ",");
				}
				ignoreEntries = ArrayUtilities.l(setting.m(), ",", true, false);
				return "";
			}
			if (setting.a("SimultaneousTransferLimit")) {
				if (setting.X()) {
					return simultaneousTransferLimit.ToString();
				}
				simultaneousTransferLimit = setting.e();
				return "";
			}
			// READ ONLY
			if (setting.a("NegotiatedProtocolVersion") && setting.X()) {
				return NegotiatedVersion.ToString();
			}
			if (setting.a("RealPathControlFlag")) {
				if (setting.X()) {
					return realPathControlFlag.ToString();
				}
				realPathControlFlag = setting.e();
				return "";
			}
			if (setting.a("AllowBackslashInName")) {
				if (setting.X()) {
					return allowBackslashInName.ToString();
				}
				allowBackslashInName = setting.a();
				return "";
			}
			// Resolves a symbolic link to its target.
			if (setting.a("ReadLink") && !setting.X()) {
				return ReadLink(setting.m());
			}
			// Sends a raw SFTP packet and returns the response.
			if (setting.a("SendSFTPPacket") && !setting.X()) {
				return SendRawPacket(setting.m());
			}
			if (setting.a("AsyncTransfer")) {
				if (setting.X()) {
					return asyncTransfer.ToString();
				}
				asyncTransfer = setting.a();
				return "";
			}
			if (setting.a("PreserveFileTime")) {
				if (setting.X()) {
					return preserveFileTime.ToString();
				}
				preserveFileTime = setting.a();
				return "";
			}
			if (setting.a("MaxOutstandingPackets")) {
				if (setting.X()) {
					return maxOutstandingPackets.ToString();
				}
				maxOutstandingPackets = setting.e();
				return "";
			}
			if (setting.a("FileMaskDelimiter")) {
				if (setting.X()) {
					return fileMaskDelimiter;
				}
				fileMaskDelimiter = setting.o();
				return "";
			}
			if (setting.a("ExcludeFileMask")) {
				if (setting.X()) {
					return excludeFileMask;
				}
				excludeFileMask = setting.o();
				return "";
			}
			// Verifies whether the local file and remote file have equal contents.
			if (setting.a("CheckFileHash") && setting.X()) {
				ExecuteAction(15);
				return "True";
			}
			if (setting.a("FreeSpace") && setting.X()) {
				return freeSpace.ToString();
			}
			if (setting.a("TotalSpace") && setting.X()) {
				return totalSpace.ToString();
			}
			// Queries the free and total space on the server.
			if (setting.a("GetSpaceInfo") && setting.X()) {
				if (useSftpChannel) {
					sftpChannel.Qk(false);
					freeSpace = sftpChannel.Vi();
					totalSpace = sftpChannel.VT();
				} else {
					ExecuteAction(16);
				}
				return "";
			}
			// When TRUE, the attributes of symbolic links themselves are requested.
			if (setting.a("GetSymLinkAttrs")) {
				if (setting.X()) {
					return getSymLinkAttrs.ToString();
				}
				// Cached attributes were read with the old link mode and are dropped when the mode
				// changes.
				if (getSymLinkAttrs != setting.a()) {
					getSymLinkAttrs = setting.a();
					// Existing file properties are no longer valid
					fileAttributes = null;
				}
				return "";
			}
			if (setting.a("NormalizeRemotePath")) {
				if (setting.X()) {
					return normalizeRemotePath.ToString();
				}
				normalizeRemotePath = setting.a();
				return "";
			}
			// Attributes of the entry being listed
			if (setting.a("AttrAccessTime") && setting.X()) {
				return lastAttributes == null ? "" : FormatTime(lastAttributes.M);
			}
			if (setting.a("AttrCreationTime") && setting.X()) {
				return lastAttributes == null ? "" : FormatTime(lastAttributes.d);
			}
			if (setting.a("AttrFileType") && setting.X()) {
				return lastAttributes == null ? "-1" : string.Concat((object)lastAttributes.S);
			}
			if (setting.a("AttrGroupId") && setting.X()) {
				return lastAttributes == null ? "" : lastAttributes.t;
			}
			if (setting.a("AttrLinkCount") && setting.X()) {
				return lastAttributes == null ? "-1" : string.Concat((object)lastAttributes.b);
			}
			if (setting.a("AttrOwnerId") && setting.X()) {
				return lastAttributes == null ? "" : lastAttributes.lch;
			}
			if (setting.a("AttrPermission") && setting.X()) {
				return lastAttributes == null ? "-1" : string.Concat((object)lastAttributes.lci);
			}
			// Command that starts the sftp server instead of the sftp subsystem.
			if (setting.a("SftpServerExec")) {
				if (setting.X()) {
					return sftpServerExec;
				}
				sftpServerExec = setting.m();
				return "";
			}
			// Whether SSH_FXP_STAT is used to obtain file attributes.
			if (setting.a("UseFxpStat")) {
				if (setting.X()) {
					return useFxpStat.ToString();
				}
				useFxpStat = setting.a();
				return "";
			}
			if (setting.a("UseServerFileTime")) {
				if (setting.X()) {
					return useServerFileTime.ToString();
				}
				useServerFileTime = setting.a();
				return "";
			}
			// Opens the remote file for writing and returns its handle.
			if (setting.a("OpenFile") && setting.X()) {
				return ArrayUtilities.ib(OpenFileHandle(sftpChannel.T(), sftpChannel.X(), true));
			}
			// Closes a previously opened remote file handle.
			if (setting.a("CloseFile") && !setting.X()) {
				CloseRemoteHandle(ArrayUtilities.iC(setting.o()));
				return "";
			}
			// Writes data to the open remote file.
			if (setting.a("SendFileData") && !setting.X()) {
				byte[] data = ArrayUtilities.iC(setting.o());
				sftpChannel.w(sftpChannel.T(), sftpChannel.X(), startByte, data.Length, data);
				return "";
			}
			// EnableDirectUpload is kept for compatibility.
			if (setting.a("UseSFTPChannel") || setting.a("EnableDirectUpload")) {
				if (setting.X()) {
					return useSftpChannel.ToString();
				}
				useSftpChannel = setting.a();
				return "";
			}
			if (setting.a("IgnoreMkdirPathErrors")) {
				if (setting.X()) {
					return ignoreMkdirPathErrors.ToString();
				}
				ignoreMkdirPathErrors = setting.a();
				return "";
			}
			// Copies the remote file on the server (copy-file extension).
			if (setting.a("CopyRemoteFile") && !setting.X()) {
				copyDestination = setting.o();
				ExecuteAction(27);
				return "";
			}
			// Copies remote data on the server (copy-data extension).
			// Value: "destfile=...;length=...;writeoffset=..."
			if (setting.a("CopyRemoteData") && !setting.X()) {
				copyLength = 0L;
				copyWriteOffset = 0L;
				string[] parts = ArrayUtilities.N(setting.o(), ";", true);
				for (int i = 0; i < parts.Length; i++) {
					int separator = parts[i].IndexOf("=", StringComparison.Ordinal);
					// Parts without a name before "=" are skipped. Unparsable numbers fall back to
					// 0.
					if (separator <= 0) {
						continue;
					}
					string name = ArrayUtilities.k(parts[i], 0, separator);
					string value = ArrayUtilities.Vk(parts[i], separator + 1);
					if (ArrayUtilities.VQ(name, "destfile")) {
						copyDestination = value;
					} else if (ArrayUtilities.VQ(name, "length")) {
						try {
							copyLength = long.Parse(value);
						} catch (Exception) {
							copyLength = 0L;
						}
					} else if (ArrayUtilities.VQ(name, "writeoffset")) {
						try {
							copyWriteOffset = long.Parse(value);
						} catch (Exception) {
							copyWriteOffset = 0L;
						}
					}
				}
				ExecuteAction(28);
				return "";
			}
			// Settings common to all SSH clients are handled by the base class.
			return base.ProcessSetting(setting);
		}
		/// <summary>
		/// Converts an outbound or inbound SFTP packet to debug text.
		/// </summary>
		public static string DescribePacket(ByteBuffer packet, bool outgoing, bool includeData, bool includeFileData) {
			ModeListBuilder text = new ModeListBuilder();
			text.qpR("[SFTP] ");
			text.qpR(outgoing ? "Outgoing" : "Incoming");
			text.qpR(" packet type ");
			// Outgoing packets still start with the length field
			int offset = outgoing ? 4 : 0;
			string typeName = "------";
			int type = packet.e(offset) & 255;
			text.qpR("(" + type + ")");
			text.qpR(type >= 100 ? ": " : type >= 10 ? " : " : "  : ");
			switch (type) {
			case 1:
				typeName = "SSH_FXP_INIT";
				break;
			case 2:
				typeName = "SSH_FXP_VERSION";
				break;
			case 3:
				typeName = "SSH_FXP_OPEN";
				break;
			case 4:
				typeName = "SSH_FXP_CLOSE";
				break;
			case 5:
				typeName = "SSH_FXP_READ";
				break;
			case 6:
				typeName = "SSH_FXP_WRITE";
				break;
			case 7:
				typeName = "SSH_FXP_LSTAT";
				break;
			case 8:
				typeName = "SSH_FXP_FSTAT";
				break;
			case 9:
				typeName = "SSH_FXP_SETSTAT";
				break;
			case 10:
				typeName = "SSH_FXP_FSETSTAT";
				break;
			case 11:
				typeName = "SSH_FXP_OPENDIR";
				break;
			case 12:
				typeName = "SSH_FXP_READDIR";
				break;
			case 13:
				typeName = "SSH_FXP_REMOVE";
				break;
			case 14:
				typeName = "SSH_FXP_MKDIR";
				break;
			case 15:
				typeName = "SSH_FXP_RMDIR";
				break;
			case 16:
				typeName = "SSH_FXP_REALPATH";
				break;
			case 17:
				typeName = "SSH_FXP_STAT";
				break;
			case 18:
				typeName = "SSH_FXP_RENAME";
				break;
			case 19:
				typeName = "SSH_FXP_READLINK";
				break;
			case 20:
				typeName = "SSH_FXP_SYMLINK";
				break;
			case 101:
				typeName = "SSH_FXP_STATUS";
				break;
			case 102:
				typeName = "SSH_FXP_HANDLE";
				break;
			case 103:
				typeName = "SSH_FXP_DATA";
				break;
			case 104:
				typeName = "SSH_FXP_NAME";
				break;
			case 105:
				typeName = "SSH_FXP_ATTRS";
				break;
			case 200:
				typeName = "SSH_FXP_EXTENDED";
				break;
			case 201:
				typeName = "SSH_FXP_EXTENDED_REPLY";
				break;
			}
			text.qpR(typeName);
			ByteBuffer reader = new ByteBuffer(packet.v());
			// Skip the length field
			reader.tk(offset);
			// INIT and VERSION have no request id.
			if (packet.e(offset) != 1 && packet.e(offset) != 2) {
				text.qpR(", RequestId: " + packet.h(offset + 1));
			}
			text.qpR(", Size: " + (packet.m() - offset));
			byte[] handle;
			long fileOffset, length;
			switch (type) {
			case 5:
			case 6:
				// Skip type and request id
				reader.c();
				reader.z();
				handle = reader.tG();
				fileOffset = reader.tm();
				// The length is a 32-bit unsigned field and is masked so large values do not print
				// as negative.
				length = reader.z() & 4294967295L;
				text.qpR(string.Concat(new object[] { " (Offset=", fileOffset, " Len=", length, " Handle=", ArrayUtilities.ib(handle), ")" }));
				// With file data display off, write and data packets show only their header
				// fields.
				if (type == 6 && !includeFileData) {
					includeData = false;
				}
				break;
			case 3:
			case 7:
			case 17:
				// Skip type and request id
				reader.c();
				reader.z();
				text.qpR(" (Path=" + reader.ti("UTF-8") + ")");
				break;
			case 103:
				// Skip type and request id
				reader.c();
				reader.z();
				text.qpR(" (Len=" + reader.z() + ")");
				if (!includeFileData) {
					includeData = false;
				}
				break;
			case 102:
				// Skip type and request id
				reader.c();
				reader.z();
				handle = reader.tG();
				text.qpR(" (Handle=" + ArrayUtilities.ib(handle) + ")");
				break;
			}
			if (includeData) {
				TextBuffer dump = new TextBuffer();
				dump.w("\r\n");
				dump.gz(packet.P(offset, packet.m() - offset));
				text.qpR(dump.e());
			}
			return text.j();
		}
		/// <summary>
		/// Traces SFTP packets sent to and received from the server.
		/// </summary>
		public void LogPacket(ByteBuffer packet, bool outgoing) {
			if (getLogLevel() > 1) {
				FU(getLogLevel(), DescribePacket(packet, outgoing, getLogLevel() > 2, this.j()), "Info");
			}
		}
		/// <summary>
		/// Sets the current remote path.
		/// </summary>
		private void SetRemotePath(string path) {
			remotePath = path;
		}
		/// <summary>
		/// Returns whether a download, upload or listing is in progress.
		/// </summary>
		private bool IsTransferring() {
			lock (ekt) {
				return currentAction == 3 || currentAction == 4 || currentAction == 8;
			}
		}
		/// <summary>
		/// Interrupts the current operation and waits until it has stopped.
		/// </summary>
		internal override void WaitForConnection() {
			if (!tS()) {
				return;
			}
			// The transfer state is sampled before taking the lock. A transfer that starts in
			// between is treated as idle.
			bool idle = !IsTransferring();
			lock (ekt) {
				// Prevent multiple calls
				if (interrupted) {
					return;
				}
				interrupted = true;
				EdiHashLookup.k(ekt);
			}
			// With nothing running, the base wait and disconnect happen at once. During a
			// transfer, this waits until the action changes, unless called from the thread running
			// it.
			if (idle) {
				base.WaitForConnection();
				((TransportBase)this).c(false, false);
			} else if ((object)EdiHashLookup.v() != (object)((ChannelLifecycle)this).B()) {
				// Wait until the running transfer has stopped
				int action = currentAction;
				while (currentAction == action) {
					tI();
				}
			}
		}
		/// <summary>
		/// Opens the session channel used as SFTP channel.
		/// </summary>
		private void CreateSftpChannel() {
			lock (ekt) {
				// Waits for any other thread opening the channel. The null check is repeated after
				// the wait, since that thread may have created it.
				while (openingChannel) {
					tI();
				}
				if (sftpChannel != null) {
					return;
				}
				openingChannel = true;
				try {
					if (sftpChannel != null) {
						return;
					}
					// Locate an unused channel
					int channelId = lastChannelId;
					// Channel ids are probed in a circle starting from the last one used. Coming
					// back to the start means every id is taken.
					while (EdiHashLookup.a(channelTable, string.Concat((object)channelId)) != null) {
						channelId = (channelId + 1) % getMaxChannelCount();
						if (channelId == lastChannelId) {
							throw new PgpException(1020, "No channels available.");
						}
					}
					lastChannelId = channelId;
					logInfo("Attempting to open \"session\" channel [" + channelId + "].");
					sftpChannel = new SftpChannel((SshSession2)this, "session", string.Concat((object)channelId));
					sftpChannel.a(channelId, getMaxWindowSize(), getMaxPacketSize());
					EdiHashLookup.P(channelTable, string.Concat((object)channelId), sftpChannel);
					sftpChannel.Q(overwriteFiles);
					sftpChannel.i(transferMode);
					sftpChannel.y(allowBackslashInName);
					sftpChannel.j(maxFileData);
					sftpChannel.X(localEol);
					sftpChannel.s(maxProtocolVersion);
					sftpChannel.tX(channelTimeout);
					sftpChannel.v(sftpServerExec);
					// We need to know when the channel fails or closes
					sftpChannel.yU(this);
				} finally {
					openingChannel = false;
				}
			}
		}
		/// <summary>
		/// Performs the given SFTP action.
		/// </summary>
		private void ExecuteAction(int action) {
			// The previous action is restored in the finally block. Nested calls, such as the
			// auto-connect through StartAction(1), therefore return the outer action to its own
			// state.
			int previousAction;
			lock (ekt) {
				previousAction = currentAction;
				if (action == 0) {
					WaitForConnection();
					return;
				}
				// Only one action may run at a time. A second call while another is active fails
				// rather than queuing.
				if (currentAction != 0) {
					throw new PgpException(143, "Busy performing current action.");
				}
				switch (action) {
				// Connect, no operation, change directory and logoff need no open session
				case 1:
				case 2:
				case 11:
				case 26:
					break;
				default:
					// Actions other than connect, no-op, change directory and logoff need a
					// session. If autoConnect is on, one is opened first; otherwise the call
					// throws.
					if (!tS()) {
						if (autoConnect) {
							StartAction(1);
						} else {
							throw new PgpException(32000, "Connection disconnected.");
						}
					}
					break;
				}
				currentAction = action;
				// A new action clears any interrupt left over from a previous one.
				interrupted = false;
			}
			tO();
			lastError = null;
			try {
				try {
					switch (action) {
					// Connect
					case 1: {
						base.OpenSession();
						tO();
						sftpChannel = null;
						sessionChannel = openChannel("session");
						try {
							if (!ArrayUtilities.iV(sftpServerExec)) {
								// Start the configured sftp server
								o(sessionChannel, "exec", sftpServerExec);
							} else {
								o(sessionChannel, "subsystem", "sftp");
							}
						} catch (PgpException) {
							// If the subsystem or exec request is refused, a plain shell is tried.
							// The INIT exchange below then decides whether an sftp server answers.
							logInfo("Request for sftp subsystem failed; attempting fallback.");
							o(sessionChannel, "shell", null);
						}
						// SSH_FXP_INIT with the latest version supported by the client
						ByteBuffer init = DateFormatter2.T(1);
						init.th(maxProtocolVersion);
						// SSH_FXP_VERSION
						ByteBuffer version = SendRequest(init, (byte)2, 0, "FXP initialization");
						int serverVersion = version.z();
						// The lower of the client's and server's versions is used. A client
						// maximum of 3 and server version 6 give 3.
						NegotiatedVersion = Math.Min(maxProtocolVersion, serverVersion);
						// Newer servers announce their end of line
						if (NegotiatedVersion > 3) {
							while (version.e() < version.m()) {
								string name = version.te();
								string value = version.te();
								if (name.Equals("newline")) {
									serverEol = ArrayUtilities.iX(value);
									break;
								}
							}
						}
						logInfo("Negotiated SFTP protocol draft version: " + NegotiatedVersion);
						if (resolveRemotePaths) {
							try {
								// Resolve the absolute path of the initial remote directory
								remotePath = ResolveRealPath(AppendSlash(remotePath));
							} catch (PgpException ex) {
								throw new PgpException(ex.y(), string.Concat("Could not resolve initial remote path \"", remotePath, "\": ", ex.o()));
							}
						}
						break;
					}
					// Log off
					case 26:
						base.Disconnect();
						break;
					case 2:
						break;
					// Download
					case 3:
						if (asyncTransfer) {
							DownloadPipelined();
						} else {
							DownloadSequential();
						}
						break;
					// Upload and append
					case 4:
					case 5:
						if (asyncTransfer) {
							UploadPipelined();
						} else {
							UploadSequential();
						}
						break;
					// Open and close the remote file
					case 14: {
						string path;
						if (pendingPath.StartsWith(DateFormatter2.h(allowBackslashInName, ByteDefaults.X), StringComparison.Ordinal)) {
							path = pendingPath;
						} else {
							path = DateFormatter2.k(allowBackslashInName, remotePath, pendingPath);
						}
						RemoteFileHandle handle = null;
						try {
							handle = OpenRemoteFile(path, 0L);
						} finally {
							if (handle != null) {
								CloseRemoteHandle(handle.j());
							}
						}
						break;
					}
					// Delete file
					case 6: {
						string path;
						if (pendingPath.StartsWith(DateFormatter2.h(allowBackslashInName, ByteDefaults.X), StringComparison.Ordinal)) {
							path = pendingPath;
						} else {
							path = DateFormatter2.k(allowBackslashInName, remotePath, pendingPath);
						}
						// SSH_FXP_REMOVE
						ByteBuffer request = DateFormatter2.T(13);
						request.B(path, Ht());
						SendRequest(request, (byte)101, 0, "File delete");
						break;
					}
					// Rename file
					case 7: {
						string newPath = pendingPath;
						if (!pendingPath.StartsWith(DateFormatter2.h(allowBackslashInName, ByteDefaults.X), StringComparison.Ordinal)) {
							newPath = DateFormatter2.k(allowBackslashInName, remotePath, newPath);
						}
						// Rename is refused when version 1 was negotiated.
						if (NegotiatedVersion == 1) {
							throw new PgpException(1104, "Server does not support renaming (version " + NegotiatedVersion + ").");
						}
						// The source is always joined to the current remote path, unlike the
						// target, which may be absolute.
						string oldPath = DateFormatter2.k(allowBackslashInName, remotePath, remoteFile);
						// SSH_FXP_RENAME
						ByteBuffer request = DateFormatter2.T(18);
						request.B(oldPath, Ht());
						request.B(newPath, Ht());
						SendRequest(request, (byte)101, 0, "File rename");
						break;
					}
					// List directory
					case 8:
						ReadDirectory();
						break;
					// Make directory
					case 9: {
						// An absolute path starts from root. Otherwise each component is created
						// under the current remote path.
						string path = pendingPath.StartsWith(AlgorithmNames.B, StringComparison.Ordinal) ? "/" : remotePath;
						string[] parts = ArrayUtilities.VX(pendingPath, AlgorithmNames.B);
						ByteBuffer request;
						if (ignoreMkdirPathErrors) {
							// Create each parent directory, ignoring errors
							for (int i = 0; i < parts.Length - 1; i++) {
								path = DateFormatter2.k(allowBackslashInName, path, parts[i]);
								// SSH_FXP_MKDIR with an empty attribute block
								request = DateFormatter2.T(14);
								request.B(path, Ht());
								request.th(0);
								// From version 4 on, the attribute block also carries a type byte
								// after the flags.
								if (NegotiatedVersion >= 4) {
									request.i(2);
								}
								try {
									SendRequest(request, (byte)101, 0, "Make directory");
								} catch (PgpException) {
									// The directory may already exist.
								}
							}
							// Create the last directory and fail if it exists already
							path = DateFormatter2.k(allowBackslashInName, path, parts[parts.Length - 1]);
							request = DateFormatter2.T(14);
							request.B(path, Ht());
							request.th(0);
							if (NegotiatedVersion >= 4) {
								request.i(2);
							}
							SendRequest(request, (byte)101, 0, "Make directory");
						} else {
							for (int i = 0; i < parts.Length; i++) {
								path = DateFormatter2.k(allowBackslashInName, path, parts[i]);
								// Skip directories that already exist
								if (!IsRemoteDirectory(path)) {
									request = DateFormatter2.T(14);
									request.B(path, Ht());
									request.th(0);
									if (NegotiatedVersion >= 4) {
										request.i(2);
									}
									SendRequest(request, (byte)101, 0, "Make directory");
								}
							}
						}
						break;
					}
					// Remove directory
					case 10: {
						string path;
						if (pendingPath.StartsWith(AlgorithmNames.B, StringComparison.Ordinal)) {
							path = pendingPath;
						} else {
							path = DateFormatter2.k(allowBackslashInName, remotePath, pendingPath);
						}
						// SSH_FXP_RMDIR
						ByteBuffer request = DateFormatter2.T(15);
						request.B(path, Ht());
						SendRequest(request, (byte)101, 0, "Remove directory");
						break;
					}
					// Change directory
					case 11: {
						string path = pendingPath;
						if (path == null || path.Length == 0) {
							path = ".";
						}
						// "." or an empty argument keeps the current path. Anything else is joined
						// to it before being resolved.
						if (remotePath != null && remotePath.Length > 0 && !path.Equals(".")) {
							path = DateFormatter2.k(allowBackslashInName, remotePath, path);
						}
						// Resolution is only possible while connected. Offline, the joined path is
						// stored as-is and resolved at connect time.
						if (tS() && resolveRemotePaths) {
							path = ResolveRealPath(AppendSlash(path));
						}
						remotePath = path;
						directoryEntries.Clear();
						break;
					}
					// Set the properties of the remote file, then read them back
					case 12: {
						if (fileAttributes == null) {
							throw new PgpException(1100, "FileAttributes must be set to a valid value before attempting to update remote file properties.");
						}
						RemoteFileHandle handle = null;
						try {
							if (sftpChannel != null) {
								sftpChannel.X(remotePath, remoteFile);
							}
							// From version 4 on, the file is opened and set by handle (FSETSTAT).
							// Older servers get SETSTAT by path.
							if (NegotiatedVersion >= 4) {
								handle = OpenRemoteFile(remoteFile, startByte);
							}
							ByteBuffer request;
							if (handle != null) {
								// SSH_FXP_FSETSTAT
								request = DateFormatter2.T(10);
								request.tB(handle.j());
							} else {
								// SSH_FXP_SETSTAT
								string path = DateFormatter2.k(allowBackslashInName, remotePath, remoteFile);
								request = DateFormatter2.T(9);
								request.B(path, Ht());
							}
							fileAttributes.m(request, NegotiatedVersion);
							SendRequest(request, (byte)101, 0, "Set file properties");
						} finally {
							if (NegotiatedVersion >= 4 && tS() && handle != null) {
								CloseRemoteHandle(handle.j());
							}
						}
						// Attributes are re-read so fileAttributes reflects what the server
						// actually stored.
						fileAttributes = GetRemoteAttributes(remoteFile, getSymLinkAttrs);
						break;
					}
					// Get the properties of the remote file
					case 13:
						fileAttributes = GetRemoteAttributes(remoteFile, getSymLinkAttrs);
						break;
					case 15:
						CheckFileHash();
						break;
					case 16:
						QuerySpaceInfo();
						break;
					case 27:
						CopyRemoteFile();
						break;
					case 28:
						CopyRemoteData();
						break;
					}
				} catch (PgpException ex) {
					// Make the information available to the user
					RaiseError(ex.y(), ex.o());
					lastError = ex;
				}
			} finally {
				HA();
				lock (ekt) {
					// The connect action keeps pendingPath, presumably so an auto-connect does not
					// erase the path of the action that triggered it. Every other action clears
					// it.
					if (currentAction != 1) {
						pendingPath = "";
					}
					currentAction = previousAction;
					// Errors have already been reported to the listener. They are rethrown only
					// when suppressErrors is off, and only after the action state is restored.
					if (lastError != null && !suppressErrors) {
						throw lastError;
					}
					((ByteDefaults)this).l();
				}
				if (sftpChannel != null) {
					sftpChannel.qRU();
				}
			}
		}
		/// <summary>
		/// Reads the attributes of a remote file.
		/// </summary>
		private FileAttributes GetRemoteAttributes(string path, bool symLink) {
			// Make relative paths relative to the current remote path
			if (!path.StartsWith(DateFormatter2.h(allowBackslashInName, ByteDefaults.X), StringComparison.Ordinal)) {
				path = DateFormatter2.k(allowBackslashInName, remotePath, path);
			}
			// STAT or LSTAT is used directly when enabled. Otherwise the attributes are found by
			// listing the current remote path.
			if (useFxpStat) {
				// SSH_FXP_LSTAT or SSH_FXP_STAT
				ByteBuffer request = DateFormatter2.T(symLink ? (byte)7 : (byte)17);
				request.B(path, Ht());
				if (NegotiatedVersion >= 4) {
					// Version 4 and later require an attribute flag mask. 65535 asks for every
					// attribute.
					request.th(65535);
				}
				ByteBuffer response = SendRequest(request, (byte)105, 0, "Get file properties");
				return new FileAttributes(response, NegotiatedVersion);
			}
			// Look the file up in a listing of the remote directory
			OpenDirectory(remotePath);
			bool done = false;
			try {
				do {
					CheckInterrupt();
					// SSH_FXP_READDIR
					ByteBuffer request = DateFormatter2.T(12);
					request.tB(directoryHandle);
					ByteBuffer response = SendRequest(request, (byte)104, 1, "Read remote directory");
					if (SshSession2.getPacketType(response) == 104) {
						int count = response.z();
						for (int i = 0; i < count; i++) {
							string name = response.ti(Ht());
							// Versions up to 3 also send a long name
							if (NegotiatedVersion <= 3) {
								response.ti(Ht());
							}
							FileAttributes attributes = new FileAttributes(response, NegotiatedVersion);
							// The lookup compares against the remoteFile field, not the path
							// argument, and returns the first match. null is returned if no entry
							// matches.
							if (name.Equals(remoteFile)) {
								return attributes;
							}
						}
					} else if (SshSession2.getPacketType(response) == 101) {
						done = true;
					}
				} while (!done);
			} finally {
				CloseDirectory();
			}
			return null;
		}
		/// <summary>
		/// Compares the hash of the local file with the hash of the remote file.
		/// </summary>
		private void CheckFileHash() {
			RemoteFileHandle handle = null;
			try {
				handle = OpenRemoteFile(remoteFile, startByte);
				// check-file-handle extension
				ByteBuffer request = DateFormatter2.T(200);
				request.tl("check-file-handle");
				request.tB(handle.j());
				// The algorithm list depends on ByteDefaults.ekm. When it is set, md5 is not
				// offered.
				request.tl(ByteDefaults.ekm ? "sha256,sha224,sha384,sha512,sha1" : "sha256,sha224,sha384,sha512,sha1,md5");
				// Start offset and length (whole file)
				request.tP(0L);
				request.tP(0L);
				// Block size
				request.th(0);
				ByteBuffer response = SendRequest(request, (byte)201, 0, "Check file hash");
				string algorithm = response.te();
				// Server's file hash
				byte[] remoteHash = response.tk(response.h());
				// Client's file hash
				ResultBuffer localHash = new ResultBuffer();
				// A local hashing failure leaves the local hash empty. The length check below then
				// fails and reports a mismatch.
				try {
					long length = new FileHelper(localFile).k();
					localHash.B(DateFormatter2.s(localFile, 0L, length, algorithm));
				} catch (Exception) {
				}
				if (localHash.h() == remoteHash.Length) {
					bool match = true;
					for (int i = 0; i < remoteHash.Length; i++) {
						if (localHash.tG(i) != remoteHash[i]) {
							match = false;
							break;
						}
					}
					if (match) {
						return;
					}
				}
				throw new PgpException(1109, "Hashes do not match. The remote file is different from the localfile.");
			} finally {
				if (handle != null) {
					CloseRemoteHandle(handle.j());
				}
			}
		}
		/// <summary>
		/// Retrieves the free and total space on the server in bytes.
		/// </summary>
		private void QuerySpaceInfo() {
			ByteBuffer request = DateFormatter2.T(200);
			request.tl("statvfs@openssh.com");
			request.tl(remotePath);
			ByteBuffer response = new ByteBuffer();
			try {
				response = SendRequest(request, (byte)201, 0, "Statvfs");
				// Block size
				long blockSize = response.tm();
				// Fragment size
				response.tm();
				// Total blocks
				long totalBlocks = response.tm();
				// Free blocks
				long freeBlocks = response.tm();
				// Available blocks
				response.tm();
				// Total inodes
				response.tm();
				// Free inodes
				response.tm();
				// Available inodes
				response.tm();
				// File system id
				response.tm();
				// Flags
				response.tm();
				// Maximum file name length
				response.tm();
				freeSpace = freeBlocks * blockSize;
				totalSpace = totalBlocks * blockSize;
				return;
			} catch (Exception ex) {
				freeSpace = totalSpace = 0L;
				RaiseError(ex.GetHashCode(), PgpException.o(ex));
			}
			// Fall back to the space-available extension
			request = DateFormatter2.T(200);
			request.tl("space-available");
			request.tl(remotePath);
			response = new ByteBuffer();
			try {
				response = SendRequest(request, (byte)201, 0, "Query avaliable space");
			} catch (Exception ex) {
				freeSpace = totalSpace = 0L;
				RaiseError(ex.GetHashCode(), PgpException.o(ex));
				return;
			}
			try {
				long bytesOnDevice = response.tm();
				long unusedBytesOnDevice = response.tm();
				long bytesAvailableToUser = response.tm();
				long unusedBytesAvailableToUser = response.tm();
				// Bytes per allocation unit
				response.z();
				// Device-wide figures are preferred. The per-user figures are used only when the
				// device figure is 0.
				freeSpace = unusedBytesOnDevice > 0L ? unusedBytesOnDevice : unusedBytesAvailableToUser;
				totalSpace = bytesOnDevice > 0L ? bytesOnDevice : bytesAvailableToUser;
			} catch (Exception) {
				freeSpace = totalSpace = 0L;
			}
		}
		/// <summary>
		/// Copies the remote file on the server (copy-file extension).
		/// </summary>
		public void CopyRemoteFile() {
			string source = remoteFile;
			if (!source.StartsWith(DateFormatter2.h(allowBackslashInName, ByteDefaults.X), StringComparison.Ordinal)) {
				source = DateFormatter2.k(allowBackslashInName, remotePath, remoteFile);
			}
			string destination = copyDestination;
			if (!destination.StartsWith(DateFormatter2.h(allowBackslashInName, ByteDefaults.X), StringComparison.Ordinal)) {
				destination = DateFormatter2.k(allowBackslashInName, remotePath, copyDestination);
			}
			ByteBuffer request = DateFormatter2.T(200);
			request.tl("copy-file");
			request.tl(source);
			request.tl(destination);
			request.Q(overwriteFiles);
			SendRequest(request, (byte)101, 0, "Copy remote file");
		}
		/// <summary>
		/// Copies data between two remote files on the server (copy-data extension).
		/// </summary>
		public void CopyRemoteData() {
			RemoteFileHandle source = null;
			RemoteFileHandle destination = null;
			try {
				string sourcePath = remoteFile;
				if (!sourcePath.StartsWith(DateFormatter2.h(allowBackslashInName, ByteDefaults.X), StringComparison.Ordinal)) {
					sourcePath = DateFormatter2.k(allowBackslashInName, remotePath, remoteFile);
				}
				// Open the source for reading
				try {
					// currentAction is set briefly so OpenRemoteFile builds a read-mode open (3)
					// and a write-mode open (4). It is reset to 28 afterwards, even on failure.
					currentAction = 3;
					source = OpenRemoteFile(sourcePath, 0L);
				} finally {
					currentAction = 28;
				}
				string destinationPath = copyDestination;
				if (!destinationPath.StartsWith(DateFormatter2.h(allowBackslashInName, ByteDefaults.X), StringComparison.Ordinal)) {
					destinationPath = DateFormatter2.k(allowBackslashInName, remotePath, copyDestination);
				}
				// Open the destination for writing
				try {
					currentAction = 4;
					destination = OpenRemoteFile(destinationPath, copyWriteOffset);
				} finally {
					currentAction = 28;
				}
				ByteBuffer request = DateFormatter2.T(200);
				request.tl("copy-data");
				request.tB(source.j());
				request.tP(startByte);
				request.tP(copyLength);
				request.tB(destination.j());
				request.tP(copyWriteOffset);
				SendRequest(request, (byte)101, 0, "Copy remote data");
			} finally {
				if (source != null) {
					CloseHandle(source.j());
				}
				if (destination != null) {
					CloseHandle(destination.j());
				}
			}
		}
		/// <summary>
		/// Sends an SFTP packet and reads the response.
		/// </summary>
		private ByteBuffer SendRequest(ByteBuffer request, byte expectedType, int allowedStatus, string operation) {
			try {
				lock (ekt) {
					receiving = true;
					lastStatusCode = 0;
				}
				SendPacket(request);
				// SendPacket increments requestId, so the id read here is the id of the packet
				// just sent. This relies on sending staying serialized under ekt.
				return ReceiveResponse(expectedType, allowedStatus, requestId, operation);
			} finally {
				lock (ekt) {
					receiving = false;
					EdiHashLookup.k(ekt);
				}
			}
		}
		/// <summary>
		/// Sends a raw SFTP packet and returns the response as text.
		/// </summary>
		private string SendRawPacket(string text) {
			byte[] data = stringToBytes(text);
			ByteBuffer packet = new ByteBuffer();
			// Room for the length field
			packet.th(0);
			packet.c(data);
			ByteBuffer response = SendRequest(packet, (byte)0, -1, "");
			return bytesToString(response.v());
		}
		/// <summary>
		/// Determines whether the session is connected and not renegotiating keys.
		/// </summary>
		protected internal override bool IsChannelReady() {
			return base.IsChannelReady() && !renegotiating;
		}
		/// <summary>
		/// Sends an SFTP packet to the server.
		/// </summary>
		private void SendPacket(ByteBuffer packet) {
			lock (ekt) {
				// Wait until no other packet is being sent
				while (sending) {
					tI();
				}
				// Sending is held back while keys are renegotiated (see IsChannelReady).
				while (!IsChannelReady()) {
					tI();
				}
				sending = true;
			}
			try {
				// Fill in the packet length
				packet.h(0, (long)(packet.m() - 4));
				// Assign a request id (SSH_FXP_INIT has none)
				if (packet.e(4) != 1) {
					// The request id sits right after the 4-byte length and 1-byte type.
					// SSH_FXP_INIT has no id field, so writing there would corrupt the version
					// number.
					packet.h(5, (long)++requestId);
				}
				sessionChannel.B(packet.P(), 0, packet.m());
			} finally {
				LogPacket(packet, true);
				lock (ekt) {
					sending = false;
					EdiHashLookup.k(ekt);
				}
			}
		}
		/// <summary>
		/// Waits for the next SFTP packet and checks it against the request.
		/// </summary>
		protected internal ByteBuffer ReceiveResponse(int expectedType, int allowedStatus, int expectedId, string operation) {
			lock (ekt) {
				receiving = true;
				try {
					while (responseQueue.Count == 0) {
						tI();
						if (!tS()) {
							throw new PgpException(1001, "Encountered error while waiting for packet: server disconnected.");
						}
					}
				} finally {
					receiving = false;
					EdiHashLookup.k(ekt);
				}
			}
			ByteBuffer response = (ByteBuffer)responseQueue[0];
			responseQueue.RemoveAt(0);
			int type = SshSession2.getPacketType(response);
			try {
				// SSH_FXP_VERSION carries no request id
				if (type != 2) {
					lastResponseId = response.z();
					// Responses are matched strictly in order. An unexpected id is an error rather
					// than being queued for later.
					if (lastResponseId != expectedId) {
						throw new PgpException(1105, operation + " failed: received invalid response from server (expected response id " + expectedId + "; received " + lastResponseId + ").");
					}
				}
				// -1 skips all type and status checks. SendRawPacket relies on this to return
				// whatever the server sends.
				if (allowedStatus != -1) {
					if (type == 101) {
						lastStatusCode = response.z();
						// Status 0 (OK) and the caller's allowed status both pass through to the
						// caller, who then inspects lastStatusCode. Any other status becomes error
						// 1103.
						if (lastStatusCode != 0 && lastStatusCode != allowedStatus) {
							// Version 3 and later send an error message
							string serverMessage;
							// Protocol versions up to 2 carry no message text, so a local
							// description of the code is used instead.
							if (NegotiatedVersion > 2) {
								serverMessage = response.ti(Ht());
							} else {
								serverMessage = DateFormatter2.w(lastStatusCode);
							}
							string message = operation + " failed [" + lastStatusCode + "]";
							if (serverMessage != null && serverMessage.Length > 0) {
								message = message + ": " + serverMessage;
							}
							if (!message.EndsWith(".", StringComparison.Ordinal)) {
								message += ".";
							}
							throw new PgpException(1103, message);
						}
					} else if (type != expectedType) {
						throw new PgpException(1105, operation + " failed: received invalid response from server (expected response type " + expectedType + "; received " + type + ").");
					}
				}
				// Waits until the session channel reports a positive value before returning, so
				// the next request is not sent against an exhausted channel.
				while (sessionChannel.Tv() <= 0L) {
					tI();
				}
			} finally {
				LogPacket(response, false);
			}
			return response;
		}
		/// <summary>
		/// Closes a remote handle.
		/// </summary>
		private void CloseHandle(byte[] handle) {
			// The empty handle placeholder is never sent. Nothing is sent while disconnected.
			if (tS() && !ResultBuffer.k(handle, ByteDefaults.ekh)) {
				// SSH_FXP_CLOSE
				ByteBuffer request = DateFormatter2.T(4);
				request.tB(handle);
				SendRequest(request, (byte)101, 0, "Close file handle");
			}
		}
		/// <summary>
		/// Closes the local files and remote handles of the given transfers.
		/// </summary>
		private void CloseTransferHandles(HeaderCollection handles) {
			for (int i = 0; i < handles.Count; i++) {
				RemoteFileHandle handle = (RemoteFileHandle)handles[i];
				if (!handle.o()) {
					handle.VN();
				}
				// Do not try to close the remote handle if the connection is gone
				if (handle.j() != null && handle.j().Length > 0 && tS()) {
					CloseRemoteHandle(handle.j());
				}
			}
		}
		/// <summary>
		/// Opens a remote directory. The caller must call CloseDirectory afterwards.
		/// </summary>
		public void OpenDirectory(string path) {
			if (useSftpChannel) {
				sftpChannel.QN(path);
			} else {
				// SSH_FXP_OPENDIR
				ByteBuffer request = DateFormatter2.T(11);
				request.B(path, Ht());
				ByteBuffer response = SendRequest(request, (byte)102, 0, "Open remote directory");
				directoryHandle = response.tG();
			}
		}
		/// <summary>
		/// Closes the current remote directory handle.
		/// </summary>
		public void CloseDirectory() {
			if (useSftpChannel) {
				sftpChannel.dT();
			} else {
				CloseHandle(directoryHandle);
				directoryHandle = ByteDefaults.ekh;
			}
		}
		/// <summary>
		/// Lists the current remote directory.
		/// </summary>
		private void ReadDirectory() {
			directoryEntries.Clear();
			if (remotePath == null || remotePath.Length == 0) {
				throw new PgpException(1106, "You must set RemotePath before attempting to list the directory.");
			}
			OpenDirectory(remotePath);
			bool done = false;
			try {
				RaiseStatusMessage(1, "", remotePath);
				do {
					CheckInterrupt();
					// SSH_FXP_READDIR
					ByteBuffer request = DateFormatter2.T(12);
					request.tB(directoryHandle);
					ByteBuffer response = SendRequest(request, (byte)104, 1, "Read remote directory");
					if (SshSession2.getPacketType(response) == 104) {
						int count = response.z();
						// An empty NAME packet ends the listing instead of being treated as a
						// normal reply.
						if (count == 0) {
							FU(1, "Empty directory listing packet. Aborting read remote directory.", "Info");
							done = true;
						}
						for (int i = 0; i < count; i++) {
							string fileName = response.ti(Ht());
							string longName = fileName;
							// Versions up to 3 also send a long name
							if (NegotiatedVersion <= 3) {
								longName = response.ti(Ht());
							}
							FileAttributes attributes = new FileAttributes(response, NegotiatedVersion);
							lastAttributes = attributes;
							DirEntry entry = new DirEntry(longName, fileName, attributes.lcd, attributes.lce, attributes.lcf, FormatTime(attributes.lcj));
							// Without file mask and exclude mask every entry is listed
							bool include = ArrayUtilities.iV(remoteFile) && ArrayUtilities.iV(excludeFileMask);
							if (!include) {
								if (!ArrayUtilities.iV(fileMaskDelimiter)) {
									// Several masks separated by the delimiter
									if (!ArrayUtilities.iV(remoteFile)) {
										// With a delimiter, an entry is included if it matches any
										// mask, and any matching exclude mask removes it again.
										string[] masks = ArrayUtilities.N(remoteFile, fileMaskDelimiter, true);
										for (int index = 0; index < masks.Length && !include; index++) {
											include = FileMask.B(fileName, masks[index], ignoreMaskCasing);
										}
									} else {
										include = true;
									}
									if (!ArrayUtilities.iV(excludeFileMask)) {
										string[] excludes = ArrayUtilities.N(excludeFileMask, fileMaskDelimiter, true);
										bool excluded = false;
										for (int index = 0; index < excludes.Length && !excluded; index++) {
											excluded = FileMask.B(fileName, excludes[index], ignoreMaskCasing);
										}
										if (excluded) {
											include = false;
										}
									}
								} else {
									include = ArrayUtilities.iV(remoteFile) || FileMask.B(fileName, remoteFile, ignoreMaskCasing);
									if (!ArrayUtilities.iV(excludeFileMask) && FileMask.B(fileName, excludeFileMask, ignoreMaskCasing)) {
										include = false;
									}
								}
							}
							if (include) {
								AddListedEntry(entry);
							}
							// lastAttributes is valid only while the listener handles this entry.
							lastAttributes = null;
						}
					} else if (SshSession2.getPacketType(response) == 101) {
						done = true;
					}
				} while (!done);
			} finally {
				CloseDirectory();
			}
			RaiseFileCompleted(1, "", remotePath);
		}
		/// <summary>
		/// Opens a remote file and returns its handle.
		/// </summary>
		public byte[] OpenFileHandle(string path, string fileName, bool write) {
			if (useSftpChannel) {
				return sftpChannel.c(path, fileName, write);
			}
			ByteBuffer request = DateFormatter2.a(path, fileName, write ? 4 : 3, 0L, NegotiatedVersion, transferMode, overwriteFiles, allowBackslashInName, ByteDefaults.X, Ht());
			ByteBuffer response = SendRequest(request, (byte)102, 0, "Open remote file");
			return response.tG();
		}
		/// <summary>
		/// Opens a remote file for the current action.
		/// </summary>
		private RemoteFileHandle OpenRemoteFile(string fileName, long offset) {
			if (fileName.Length == 0) {
				throw new PgpException(1107, "You must set RemoteFile before attempting a download or upload.");
			}
			// The remote attributes are needed when downloading and when appending to an existing file
			FileAttributes attributes = null;
			// Attributes are fetched before a download, and before an append when the remote path
			// exists.
			if (currentAction == 3 || (currentAction == 5 && IsRemoteDirectory(fileName))) {
				attributes = GetRemoteAttributes(fileName, false);
			}
			ByteBuffer request = DateFormatter2.a(remotePath, fileName, currentAction, offset, NegotiatedVersion, transferMode, overwriteFiles, allowBackslashInName, ByteDefaults.X, Ht());
			ByteBuffer response = SendRequest(request, (byte)102, 0, "Open remote file");
			RemoteFileHandle handle = new RemoteFileHandle(fileName, response.tG());
			// An append starts writing at the current remote size. Every other action starts at
			// the given offset.
			if (currentAction == 5 && attributes != null) {
				// Appending starts at the end of the remote file.
				handle.i(attributes.lcf);
			} else {
				handle.i(offset);
			}
			handle.E = transferredDataLimit;
			if (attributes != null) {
				handle.N(attributes.lcf);
				handle.k(attributes.lcj);
				handle.Q(attributes.M);
				handle.u(attributes.d);
			}
			return handle;
		}
		/// <summary>
		/// Closes the given remote file handle.
		/// </summary>
		public void CloseRemoteHandle(byte[] handle) {
			if (useSftpChannel) {
				sftpChannel.Qv(handle);
			} else {
				CloseHandle(handle);
			}
		}
		/// <summary>
		/// Opens queued transfers until the simultaneous transfer limit is reached.
		/// </summary>
		private void OpenQueuedTransfers(HeaderCollection handles) {
			lock (ekt) {
				// The queue holds remote/local name pairs, so at least two entries are needed.
				// Files are opened only up to the simultaneous limit.
				while (pendingTransfers.Count >= 2 && handles.Count < simultaneousTransferLimit) {
					if (!tS()) {
						throw new PgpException(32000, "Connection closed unexpectedly.");
					}
					string remoteName = (string)pendingTransfers[0];
					string localName = (string)pendingTransfers[1];
					pendingTransfers.RemoveAt(0);
					pendingTransfers.RemoveAt(0);
					try {
						RemoteFileHandle handle = null;
						if (currentAction == 3) {
							handle = OpenRemoteFile(remoteName, 0L);
							handle.j(localName, overwriteFiles);
							RaiseStatusMessage(1, handle.Vi(), handle.Vj());
						} else {
							long[] length = new long[1];
							ByteStream input = null;
							try {
								input = RemoteFileHandle.m(localName, length, 0L);
								handle = OpenRemoteFile(remoteName, 0L);
								handle.e(localName, input, true);
								handle.N(length[0]);
								RaiseStatusMessage(0, handle.Vi(), handle.Vj());
							} catch (PgpException) {
								// Close the local stream and pass the error on
								if (input != null) {
									try {
										input.ZA();
									} catch (IOException) {
									}
								}
								throw;
							}
						}
						if (handle != null) {
							handles.Add((object)handle);
						}
					} catch (PgpException ex) {
						RaiseErrorDetail(ex.y(), ex.o(), localName, remoteName);
					}
				}
			}
		}
		/// <summary>
		/// Reads the target of a symbolic link.
		/// </summary>
		private string ReadLink(string path) {
			if (NegotiatedVersion < 3) {
				throw new PgpException(1103, "Not supported for SFTP version " + NegotiatedVersion);
			}
			// SSH_FXP_READLINK
			ByteBuffer request = DateFormatter2.T(19);
			request.B(path, Ht());
			ByteBuffer response = SendRequest(request, (byte)104, 5, "Read link.");
			// Status 5 is allowed through so it can be turned into a clearer message.
			if (lastStatusCode == 5) {
				throw new PgpException(1106, "Cannot resolve symbol link \"" + path + "\": link target does not exist.");
			}
			// Count
			response.z();
			return response.ti(Ht());
		}
		/// <summary>
		/// Downloads files with several outstanding requests per file.
		/// </summary>
		private void DownloadPipelined() {
			HeaderCollection handles = new HeaderCollection();
			// Errors are thrown directly while a single file is transferred
			bool throwErrors = false;
			lock (ekt) {
				// With nothing queued, the single configured file is transferred and errors are
				// thrown rather than reported.
				if (pendingTransfers.Count <= 0) {
					throwErrors = true;
					RemoteFileHandle handle = new RemoteFileHandle(remoteFile, null);
					handle.E = transferredDataLimit;
					handle.i(startByte);
					handle.c(startByte);
					handle.w(localFile);
					handle.y(remoteFile);
					handle.kyk.h(maxOutstandingPackets);
					if (useFxpStat) {
						// State 0 starts by stating the file. State 3 skips straight to opening
						// when STAT is disabled.
						handle.kyk.G(0);
					} else {
						handle.kyk.G(3);
					}
					try {
						if (downloadStream != null) {
							handle.i(downloadStream, emn);
						} else {
							handle.j(localFile, overwriteFiles);
						}
					} catch (PgpException) {
						try {
							handle.VN();
						} catch (PgpException) {
						}
						throw;
					}
					handles.Add((object)handle);
					RaiseStatusMessage(1, handle.Vi(), handle.Vj());
					// Later downloads start at the beginning
					startByte = 0L;
				}
			}
			if (!tS()) {
				throw new PgpException(32000, "Connection closed unexpectedly.");
			}
			lock (ekt) {
				try {
					while (pendingTransfers.Count > 0 || handles.Count > 0) {
						if (pendingTransfers.Count > 0) {
							// Once interrupted, queued files are dropped when nothing is in
							// flight. Nothing more is opened while interrupted.
							if (interrupted && handles.Count == 0) {
								break;
							}
							// Open queued files up to the simultaneous transfer limit
							while (!interrupted && pendingTransfers.Count >= 2 && handles.Count < simultaneousTransferLimit) {
								if (!tS()) {
									throw new PgpException(32000, "Connection closed unexpectedly.");
								}
								string remoteName = (string)pendingTransfers[0];
								string localName = (string)pendingTransfers[1];
								pendingTransfers.RemoveAt(0);
								pendingTransfers.RemoveAt(0);
								try {
									RemoteFileHandle next = new RemoteFileHandle(remoteName, null);
									next.w(localName);
									next.y(remoteName);
									next.kyk.h(maxOutstandingPackets);
									if (useFxpStat) {
										next.kyk.G(0);
									} else {
										next.kyk.G(3);
									}
									next.j(localName, overwriteFiles);
									RaiseStatusMessage(1, next.Vi(), next.Vj());
									handles.Add((object)next);
								} catch (PgpException ex) {
									RaiseErrorDetail(ex.y(), ex.o(), localName, remoteName);
								}
							}
						}
						for (int index = 0; index < handles.Count; index++) {
							if (!tS()) {
								throw new PgpException(32000, "Connection closed unexpectedly.");
							}
							RemoteFileHandle handle = (RemoteFileHandle)handles[index];
							if (handle.o()) {
								handle.kyk.G(1);
								continue;
							}
							// On interrupt, close open files and drop files not yet opened
							if (interrupted && !handle.kyk.P()) {
								// States 4 and 5 already hold a remote handle and must send a
								// close. States up to 3 have no handle yet and can go straight to
								// finished (10).
								if (handle.kyk.j() > 3 && handle.kyk.j() < 6) {
									handle.kyk.G(6);
								} else if (handle.kyk.j() <= 3) {
									handle.kyk.G(10);
								}
							}
							ByteBuffer request;
							if (handle.kyk.j() == 0 && !handle.kyk.P()) {
								// Request the remote file attributes
								if (handle.Vj().Length == 0) {
									throw new PgpException(1107, "You must set RemoteFile before attempting a download or upload.");
								}
								string path = handle.Vj();
								if (!path.StartsWith(DateFormatter2.h(allowBackslashInName, ByteDefaults.X), StringComparison.Ordinal)) {
									path = DateFormatter2.k(allowBackslashInName, remotePath, handle.Vj());
								}
								// SSH_FXP_STAT
								request = DateFormatter2.T(17);
								request.B(path, Ht());
								if (NegotiatedVersion >= 4) {
									request.th(65535);
								}
								SendPacket(request);
								handle.kyk.m(requestId);
								handle.kyk.G(2);
							} else if (handle.kyk.j() == 3 && !handle.kyk.P()) {
								// Open the remote file
								request = DateFormatter2.a(remotePath, handle.Vj(), currentAction, startByte, NegotiatedVersion, transferMode, overwriteFiles, allowBackslashInName, ByteDefaults.X, Ht());
								SendPacket(request);
								handle.kyk.m(requestId);
								handle.kyk.G(4);
							} else if (handle.kyk.j() == 5 && !handle.kyk.P()) {
								// Request more data
								long outstanding = handle.c() - handle.i();
								long requestOffset = handle.c();
								// A read is skipped once the next offset passes the known file
								// size while requests are still outstanding, or when the
								// unacknowledged bytes already fill the channel window. With an
								// unknown size (0) and nothing outstanding, a read is always sent.
								bool skipRead = (handle.N() != 0L && requestOffset <= handle.N() || handle.kyk.D() != 0) && (requestOffset > handle.N() || outstanding >= sessionChannel.z());
								if (!skipRead) {
									// SSH_FXP_READ
									request = DateFormatter2.T(5);
									request.tB(handle.j());
									request.tP(requestOffset);
									// Requests are sized so the outstanding reads never exceed the
									// channel window. With window 100000, 80000 outstanding and
									// 32768 per block, only 20000 is asked for.
									if (sessionChannel.z() < outstanding + maxFileData && outstanding < sessionChannel.z()) {
										// Only ask for what fits in the window
										request.tv(sessionChannel.z() - outstanding);
										handle.c(requestOffset + sessionChannel.z() - outstanding);
									} else {
										request.th(maxFileData);
										handle.c(requestOffset + maxFileData);
									}
									SendPacket(request);
									handle.kyk.m(requestId);
								}
							} else if (handle.kyk.j() == 6 && !handle.kyk.P()) {
								// SSH_FXP_CLOSE
								request = DateFormatter2.T(4);
								request.tB(handle.j());
								SendPacket(request);
								handle.kyk.m(requestId);
								handle.kyk.G(7);
							}
							tI();
							PgpException error = null;
							try {
								if (responseQueue.Count > 0) {
									// Handle the response to the oldest outstanding request
									int lowestId = requestId;
									for (int i = 0; i < handles.Count; i++) {
										RemoteFileHandle candidate = (RemoteFileHandle)handles[i];
										if (candidate.kyk.D() > 0 && candidate.kyk.c() < lowestId) {
											handle = candidate;
											lowestId = candidate.kyk.c();
										}
									}
									// Don't read responses to requests that were not sent yet
									if (((ByteBuffer)responseQueue[0]).h(1) > lowestId) {
										continue;
									}
									ByteBuffer response;
									if (handle.kyk.j() == 2) {
										response = ReceiveResponse(105, 0, lowestId, "Get file properties");
										handle.kyk.x = new FileAttributes(response, NegotiatedVersion);
										handle.kyk.e(lowestId);
										handle.kyk.G(3);
									} else if (handle.kyk.j() == 4) {
										response = ReceiveResponse(102, 0, lowestId, "Open remote file");
										handle.j(response.tG());
										if (handle.kyk.x != null) {
											handle.N(handle.kyk.x.lcf);
											handle.k(handle.kyk.x.lcj);
											handle.Q(handle.kyk.x.M);
											handle.u(handle.kyk.x.d);
										}
										handle.kyk.e(lowestId);
										handle.kyk.G(5);
									} else if (handle.kyk.j() == 5) {
										response = null;
										try {
											response = ReceiveResponse(103, 1, lowestId, "Read remote file");
										} catch (PgpException) {
											// Reading past the end of the file ends the download
											if (lastStatusCode == 23 && handle.c() > handle.N()) {
												response = new ByteBuffer();
												response.z((byte)101);
											} else {
												throw;
											}
										}
										handle.kyk.e(lowestId);
										if (SshSession2.getPacketType(response) == 103) {
											bool limitReached = false;
											byte[] data = response.tG();
											// The data limit is counted in bytes written, not file
											// offsets. With limit 1000, 900 written and a 200-byte
											// block, only 100 bytes are kept and the transfer
											// stops.
											if (handle.E > 0L && data.Length + handle.z() > handle.E) {
												data = ArrayUtilities.Q(data, 0, (int)(handle.E - handle.z()));
												limitReached = true;
											}
											handle.i(handle.i() + data.Length);
											// Once all bytes of a known-size file are in, the
											// request offset is pulled back to the size so no
											// further reads are issued.
											if (handle.i() == handle.N()) {
												handle.c(handle.N());
											}
											handle.o((long)data.Length);
											ByteStream output = handle.P();
											if (output != null) {
												if (transferMode == 1 && DateFormatter2.j(localEol, serverEol)) {
													DateFormatter2.j(output, data, serverEol, localEol);
												} else {
													output.LL(data);
												}
											}
											int percent = handle.N() != 0L ? (int)((double)handle.i() / (double)handle.N() * 100d) : -1;
											bool[] stop = new bool[] { limitReached };
											RaiseTransferProgress(1, handle.Vi(), handle.Vj(), handle.i(), percent, data, stop);
											if (stop[0]) {
												handle.kyk.G(6);
											}
										} else if (SshSession2.getPacketType(response) == 101) {
											// End of file
											if (lastStatusCode == 1 || (lastStatusCode == 23 && handle.c() > handle.N())) {
												handle.kyk.G(6);
											}
										}
									} else if (handle.kyk.j() == 7) {
										response = null;
										try {
											response = ReceiveResponse(103, 1, lowestId, "Close file handle");
										} catch (PgpException ex) {
											RaiseError(ex.y(), PgpException.o((Exception)ex));
											response = new ByteBuffer();
											response.z((byte)101);
										}
										handle.kyk.e(lowestId);
										if (SshSession2.getPacketType(response) == 101 && handle.kyk.D() == 0) {
											handle.kyk.G(10);
										}
									}
								}
							} catch (PgpException ex) {
								error = ex;
							} catch (IOException ex) {
								error = new PgpException(304, "Cannot write LocalFile: " + PgpException.o((Exception)ex));
							}
							bool finished = false;
							if (handle.kyk.j() == 10 || error != null) {
								handle.VN();
								// Code 1103 is a server status failure. The partially written
								// local file is then removed so a broken download is not left
								// behind.
								if (error != null && error.y() == 1103) {
									FileHelper localFileHelper = new FileHelper(handle.Vi());
									localFileHelper.u();
								}
								finished = true;
							}
							if (error != null) {
								if (throwErrors) {
									throw error;
								}
								RaiseErrorDetail(error.y(), error.o(), handle.Vi(), handle.Vj());
							} else if (finished) {
								RaiseFileCompleted(1, handle.Vi(), handle.Vj());
								if (preserveFileTime) {
									SetLocalFileTimes(handle.Vi(), handle.k(), handle.Q(), handle.u());
								}
							}
						}
						// Remove finished transfers
						for (int i = 0; i < handles.Count; ) {
							RemoteFileHandle handle = (RemoteFileHandle)handles[i];
							// State 1 marks handles whose local side closed, and 10 marks
							// completed ones. Both are removed after the pass so indices in the
							// loop above stay valid.
							if (handle.o() || handle.kyk.j() == 10 || handle.kyk.j() == 1) {
								handles.RemoveAt(i);
							} else {
								i++;
							}
						}
					}
				} finally {
					CheckInterrupt();
					CloseTransferHandles(handles);
				}
			}
		}
		/// <summary>
		/// Downloads files with one request at a time.
		/// </summary>
		private void DownloadSequential() {
			HeaderCollection handles = new HeaderCollection();
			// Errors are thrown directly while a single file is transferred
			bool throwErrors = false;
			bool singleTransfer = false;
			lock (ekt) {
				// With queued transfers, the configured single file is ignored.
				if (pendingTransfers.Count > 0) {
					OpenQueuedTransfers(handles);
				} else {
					singleTransfer = true;
					throwErrors = true;
					RemoteFileHandle handle = OpenRemoteFile(remoteFile, startByte);
					handle.E = transferredDataLimit;
					try {
						if (downloadStream != null) {
							handle.i(downloadStream, emn);
						} else {
							handle.j(localFile, overwriteFiles);
						}
					} catch (PgpException) {
						try {
							handle.VN();
							CloseRemoteHandle(handle.j());
						} catch (PgpException) {
						}
						throw;
					}
					handles.Add((object)handle);
					RaiseStatusMessage(1, handle.Vi(), handle.Vj());
					// Later downloads start at the beginning
					startByte = 0L;
				}
			}
			if (!tS()) {
				throw new PgpException(32000, "Connection closed unexpectedly.");
			}
			lock (ekt) {
				try {
					while (true) {
						bool removeFinished = false;
						// Read data in round-robin fashion for all open files
						for (int index = 0; index < handles.Count; index++) {
							if (!tS()) {
								throw new PgpException(32000, "Connection closed unexpectedly.");
							}
							CheckInterrupt();
							((ByteDefaults)this).l();
							RemoteFileHandle handle = (RemoteFileHandle)handles[index];
							if (handle.o()) {
								removeFinished = true;
								continue;
							}
							PgpException error = null;
							bool finished = false;
							try {
								// SSH_FXP_READ
								ByteBuffer request = DateFormatter2.T(5);
								request.tB(handle.j());
								request.tP(handle.i());
								// Reads never ask for more than the current channel window.
								if (sessionChannel.z() < maxFileData) {
									request.th(sessionChannel.z());
								} else {
									request.th(maxFileData);
								}
								ByteBuffer response = SendRequest(request, (byte)103, 1, "Read remote file");
								if (SshSession2.getPacketType(response) == 103) {
									bool limitReached = false;
									byte[] data = response.tG();
									if (handle.E > 0L && data.Length + handle.z() > handle.E) {
										data = ArrayUtilities.Q(data, 0, (int)(handle.E - handle.z()));
										limitReached = true;
									}
									handle.i(handle.i() + data.Length);
									handle.o((long)data.Length);
									ByteStream output = handle.P();
									if (output != null) {
										if (transferMode == 1 && DateFormatter2.j(localEol, serverEol)) {
											DateFormatter2.j(output, data, serverEol, localEol);
										} else {
											output.LL(data);
										}
									}
									int percent = handle.N() == 0L ? -1 : (int)((double)handle.i() / (double)handle.N() * 100d);
									bool[] stop = new bool[] { limitReached };
									RaiseTransferProgress(1, handle.Vi(), handle.Vj(), handle.i(), percent, data, stop);
									finished = stop[0];
								} else if (SshSession2.getPacketType(response) == 101) {
									// End of file
									finished = lastStatusCode == 1;
								}
							} catch (PgpException ex) {
								error = ex;
							} catch (IOException ex) {
								error = new PgpException(304, "Cannot write LocalFile: " + PgpException.o((Exception)ex));
							}
							if (finished || error != null) {
								removeFinished = true;
								handle.VN();
								// Remote handles are not closed after error 201.
								if (error == null || error.y() != 201) {
									try {
										CloseRemoteHandle(handle.j());
									} catch (PgpException ex) {
										if (error == null) {
											error = ex;
										} else {
											// Do not hide the first error
											RaiseErrorDetail(ex.y(), "Failed to close remote file: " + ex.o(), handle.Vi(), handle.Vj());
										}
									}
								}
							}
							if (error != null) {
								if (throwErrors) {
									throw error;
								}
								RaiseErrorDetail(error.y(), error.o(), handle.Vi(), handle.Vj());
							} else if (finished) {
								RaiseFileCompleted(1, handle.Vi(), handle.Vj());
								if (preserveFileTime) {
									SetLocalFileTimes(handle.Vi(), handle.k(), handle.Q(), handle.u());
								}
							}
						}
						// Remove finished transfers
						for (int i = 0; removeFinished && i < handles.Count; ) {
							RemoteFileHandle handle = (RemoteFileHandle)handles[i];
							if (handle.o()) {
								handles.RemoveAt(i);
							} else {
								i++;
							}
						}
						if (!singleTransfer) {
							St(0);
							OpenQueuedTransfers(handles);
						}
						if (handles.Count <= 0) {
							break;
						}
						// Errors are thrown only while exactly one transfer remains in single
						// mode. Once several run, errors are reported per file.
						throwErrors = throwErrors && handles.Count <= 1;
					}
				} finally {
					CloseTransferHandles(handles);
				}
			}
		}
		/// <summary>
		/// Uploads or appends files with several outstanding requests per file.
		/// </summary>
		private void UploadPipelined() {
			HeaderCollection handles = new HeaderCollection();
			// Errors are thrown directly while a single file is transferred
			bool throwErrors = false;
			bool singleTransfer = false;
			lock (ekt) {
				tO();
				if (pendingTransfers.Count <= 0) {
					throwErrors = true;
					singleTransfer = true;
					long[] length = new long[1];
					ByteStream input = null;
					if (uploadStream == null) {
						// Open the local file as a stream for the transfer
						input = RemoteFileHandle.m(localFile, length, startByte);
					}
					RemoteFileHandle handle = new RemoteFileHandle(remoteFile, null);
					handle.E = transferredDataLimit;
					handle.i(startByte);
					handle.w(localFile);
					handle.y(remoteFile);
					handle.kyk.h(maxOutstandingPackets);
					// Uploads open the file directly, appends read the remote size first
					if (currentAction == 4) {
						handle.kyk.G(3);
					} else if (currentAction == 5) {
						handle.kyk.G(0);
					}
					try {
						if (uploadStream != null) {
							try {
								if (startByte > 0L) {
									uploadStream.LH(startByte);
								}
							} catch (IOException) {
								RaiseError(305, "Failed to skip '" + startByte + "' bytes for upload stream.");
							}
							handle.e("", uploadStream, emn);
							try {
								// For an upload the start offset is added back, so progress is
								// measured against the full file size. For an append the stream
								// length alone is used.
								handle.N(uploadStream.Zt() + (currentAction == 4 ? startByte : 0L));
							} catch (Exception) {
							}
						} else {
							handle.e(localFile, input, true);
							// For an append from a file, the skipped bytes are removed from the
							// size to send.
							handle.N(length[0] - (currentAction == 4 ? 0L : startByte));
						}
						if (currentAction == 4) {
							// An upload counts the skipped bytes as already sent, so percentages
							// continue from the resume point.
							handle.m(startByte);
						}
					} catch (PgpException) {
						try {
							handle.VN();
							CloseRemoteHandle(handle.j());
						} catch (PgpException) {
						}
						throw;
					}
					handles.Add((object)handle);
					RaiseStatusMessage(0, handle.Vi(), handle.Vj());
				}
			}
			if (!tS()) {
				throw new PgpException(32000, "Connection closed unexpectedly.");
			}
			byte[] buffer = new byte[maxFileData];
			byte[] sentData = null;
			lock (ekt) {
				try {
					while (pendingTransfers.Count > 0 || handles.Count > 0) {
						if (pendingTransfers.Count > 0) {
							if (interrupted && handles.Count == 0) {
								break;
							}
							// Open queued files up to the simultaneous transfer limit
							while (!interrupted && pendingTransfers.Count >= 2 && handles.Count < simultaneousTransferLimit) {
								if (!tS()) {
									throw new PgpException(32000, "Connection closed unexpectedly.");
								}
								string remoteName = (string)pendingTransfers[0];
								string localName = (string)pendingTransfers[1];
								pendingTransfers.RemoveAt(0);
								pendingTransfers.RemoveAt(0);
								try {
									RemoteFileHandle next = new RemoteFileHandle(remoteName, null);
									next.w(localName);
									next.y(remoteName);
									next.kyk.h(maxOutstandingPackets);
									if (currentAction == 4) {
										next.kyk.G(3);
									} else if (currentAction == 5) {
										next.kyk.G(0);
									}
									long[] length = new long[1];
									ByteStream input = null;
									try {
										input = RemoteFileHandle.m(localName, length, 0L);
										next.e(localName, input, true);
										next.N(length[0]);
										RaiseStatusMessage(0, next.Vi(), next.Vj());
									} catch (PgpException) {
										if (input != null) {
											try {
												input.ZA();
											} catch (IOException) {
											}
										}
										throw;
									}
									handles.Add((object)next);
								} catch (PgpException ex) {
									RaiseErrorDetail(ex.y(), ex.o(), localName, remoteName);
								}
							}
						}
						for (int index = 0; index < handles.Count; index++) {
							if (!tS()) {
								throw new PgpException(32000, "Connection closed unexpectedly.");
							}
							PgpException error = null;
							RemoteFileHandle handle = (RemoteFileHandle)handles[index];
							if (handle.o()) {
								handle.kyk.G(1);
								continue;
							}
							// On interrupt, close open files and drop files not yet opened
							if (interrupted && !handle.kyk.P()) {
								if (handle.kyk.j() > 3 && handle.kyk.j() < 6) {
									handle.kyk.G(6);
								} else if (handle.kyk.j() <= 3) {
									handle.kyk.G(10);
								}
							}
							ByteBuffer request;
							if (handle.kyk.j() == 0 && !handle.kyk.P()) {
								if (currentAction == 5) {
									// Request the remote file attributes
									if (handle.Vj().Length == 0) {
										throw new PgpException(1107, "You must set RemoteFile before attempting a download or upload.");
									}
									string path = handle.Vj();
									if (!path.StartsWith(DateFormatter2.h(allowBackslashInName, ByteDefaults.X), StringComparison.Ordinal)) {
										path = DateFormatter2.k(allowBackslashInName, remotePath, handle.Vj());
									}
									// SSH_FXP_STAT
									request = DateFormatter2.T(17);
									request.B(path, Ht());
									if (NegotiatedVersion >= 4) {
										request.th(65535);
									}
									SendPacket(request);
									handle.kyk.m(requestId);
									handle.kyk.G(2);
								} else {
									handle.kyk.G(3);
									continue;
								}
							} else if (handle.kyk.j() == 3 && !handle.kyk.P()) {
								// Open the remote file
								if (handle.Vj().Length == 0) {
									throw new PgpException(1107, "You must set RemoteFile before attempting a download or upload.");
								}
								request = DateFormatter2.a(remotePath, handle.Vj(), currentAction, startByte, NegotiatedVersion, transferMode, overwriteFiles, allowBackslashInName, ByteDefaults.X, Ht());
								SendPacket(request);
								handle.kyk.m(requestId);
								handle.kyk.G(4);
							} else if (handle.kyk.j() == 5 && !handle.kyk.P()) {
								// Send the next block of data
								if (realTimeUpload && handle.y() == null) {
									handle.P(new DateUtil().f(realTimeUploadAgeLimit));
								}
								try {
									int count = handle.m().Cq(buffer, 0, buffer.Length);
									// Zero bytes read means the end of input, unless a real-time
									// upload is still within its age limit. The file is closed
									// only after all writes are acknowledged.
									if (count <= 0) {
										// A real time upload waits for new data until the age limit
										if (realTimeUpload && handle.y().m(DateUtil.o()) > 0) {
											continue;
										}
										if (handle.kyk.D() == 0) {
											handle.kyk.G(preserveFileTime && !interrupted ? 8 : 6);
										}
									} else {
										// SSH_FXP_WRITE
										request = DateFormatter2.T(6);
										request.tB(handle.j());
										request.tP(handle.i());
										if (transferMode == 1 && DateFormatter2.j(localEol, serverEol)) {
											// Convert line endings
											int originalCount = count;
											sentData = DateFormatter2.X(buffer, localEol, serverEol, count);
											count = sentData.Length;
											request.G(sentData, 0, count);
											// Real time uploads may change the file length at any moment.
											if (!realTimeUpload) {
												// ASCII conversion changes the byte count, so the
												// expected size is adjusted by the difference.
												handle.N(handle.N() + (count - originalCount));
											}
										} else {
											request.G(buffer, 0, count);
											sentData = new byte[count];
											ArrayCopier.m(buffer, 0, sentData, 0, count);
										}
										SendPacket(request);
										handle.kyk.m(requestId);
										handle.i(handle.i() + count);
										handle.m((long)count);
									}
								} catch (PgpException ex) {
									error = ex;
								} catch (IOException ex) {
									error = new PgpException(305, "Cannot read LocalFile: " + PgpException.o((Exception)ex));
								}
							} else if (handle.kyk.j() == 6 && !handle.kyk.P()) {
								// SSH_FXP_CLOSE
								request = DateFormatter2.T(4);
								request.tB(handle.j());
								SendPacket(request);
								handle.kyk.m(requestId);
								handle.kyk.G(7);
							} else if (handle.kyk.j() == 8 && !handle.kyk.P()) {
								// Set the remote file times
								request = BuildSetTimesPacket(handle);
								SendPacket(request);
								handle.kyk.m(requestId);
								handle.kyk.G(9);
							}
							tI();
							try {
								if (responseQueue.Count > 0) {
									// Handle the response to the oldest outstanding request
									int lowestId = requestId;
									for (int i = 0; i < handles.Count; i++) {
										RemoteFileHandle candidate = (RemoteFileHandle)handles[i];
										if (candidate.kyk.D() > 0 && candidate.kyk.c() < lowestId) {
											handle = candidate;
											lowestId = candidate.kyk.c();
										}
									}
									// Don't read responses to requests that were not sent yet
									if (((ByteBuffer)responseQueue[0]).h(1) > lowestId) {
										continue;
									}
									ByteBuffer response;
									if (handle.kyk.j() == 2) {
										try {
											response = ReceiveResponse(105, 0, lowestId, "Get file properties");
											handle.kyk.x = new FileAttributes(response, NegotiatedVersion);
										} catch (PgpException) {
											// Do not fail the upload for this
										}
										handle.kyk.e(lowestId);
										handle.kyk.G(3);
									} else if (handle.kyk.j() == 4) {
										response = null;
										if (singleTransfer) {
											response = ReceiveResponse(102, 0, lowestId, "Open remote file");
										} else {
											try {
												response = ReceiveResponse(102, 0, lowestId, "Open remote file");
											} catch (PgpException ex) {
												// Close the local file and report the error
												if (handle.m() != null) {
													try {
														handle.m().ZA();
													} catch (IOException) {
													}
												}
												handle.kyk.e(lowestId);
												handle.kyk.G(10);
												RaiseErrorDetail(ex.y(), ex.o(), handle.Vi(), handle.Vj());
												continue;
											}
										}
										if (error == null) {
											handle.j(response.tG());
											// Appending continues at the end of the remote file
											if (currentAction == 5 && handle.kyk.x != null) {
												handle.i(handle.kyk.x.lcf);
											}
											handle.kyk.G(5);
										}
										// startByte is cleared after the first open so queued
										// files open from the beginning.
										startByte = 0L;
										handle.kyk.e(lowestId);
									} else if (handle.kyk.j() == 5) {
										try {
											ReceiveResponse(101, 0, lowestId, "Write remote file");
										} catch (PgpException ex) {
											// On a write status failure, the handle's outstanding
											// count is reduced and the loop continues while
											// requests remain. The error is rethrown only when
											// none are left.
											if (ex.y() == 1103) {
												handle.kyk.e(lowestId);
												if (handle.kyk.D() > 0) {
													handle.kyk.h(handle.kyk.D());
													continue;
												}
											}
											throw;
										}
										handle.kyk.e(lowestId);
										int percent = handle.N() != 0L && !realTimeUpload ? (int)((double)handle.w() / (double)handle.N() * 100d) : -1;
										bool[] stop = new bool[1];
										RaiseTransferProgress(0, handle.Vi(), handle.Vj(), handle.w(), percent, sentData, stop);
										if (stop[0]) {
											handle.kyk.G(preserveFileTime && !interrupted ? 8 : 6);
										}
										if (realTimeUpload) {
											handle.P(new DateUtil().f(realTimeUploadAgeLimit));
										}
									} else if (handle.kyk.j() == 7) {
										response = ReceiveResponse(103, 1, lowestId, "Close file handle");
										handle.kyk.e(lowestId);
										if (SshSession2.getPacketType(response) == 101 && handle.kyk.D() == 0) {
											handle.kyk.G(10);
										}
									} else if (handle.kyk.j() == 9) {
										try {
											ReceiveResponse(101, 0, lowestId, "Set file properties");
										} catch (PgpException ex) {
											// Do not fail the upload for failing to set the file times
											RaiseError(1100, string.Concat("Failed to set remote file times. (", PgpException.o(ex), ")"));
										}
										handle.kyk.e(lowestId);
										if (handle.kyk.D() == 0) {
											// Close the remote file once its times are set
											handle.kyk.G(6);
										}
									}
								}
							} catch (PgpException ex) {
								error = ex;
							}
							bool finished = false;
							if (handle.kyk.j() == 10 || error != null) {
								handle.VN();
								finished = true;
							}
							if (error != null) {
								if (throwErrors) {
									throw error;
								}
								RaiseErrorDetail(error.y(), error.o(), handle.Vi(), handle.Vj());
							} else if (finished) {
								RaiseFileCompleted(0, handle.Vi(), handle.Vj());
							}
						}
						// Remove finished transfers
						for (int i = 0; i < handles.Count; ) {
							RemoteFileHandle handle = (RemoteFileHandle)handles[i];
							if (handle.o() || handle.kyk.j() == 10 || handle.kyk.j() == 1) {
								handles.RemoveAt(i);
							} else {
								i++;
							}
						}
					}
				} finally {
					CheckInterrupt();
					CloseTransferHandles(handles);
				}
			}
		}
		/// <summary>
		/// Uploads or appends files with one block at a time per file.
		/// </summary>
		private void UploadSequential() {
			HeaderCollection handles = new HeaderCollection();
			// Errors are thrown directly while a single file is transferred
			bool throwErrors = false;
			// Request ids of writes whose responses are still outstanding
			HeaderCollection pendingWrites = null;
			lock (ekt) {
				tO();
				if (pendingTransfers.Count > 0) {
					OpenQueuedTransfers(handles);
				} else {
					// Only the single-file path pipelines its writes without waiting. Queued
					// transfers use one blocking request per write.
					pendingWrites = new HeaderCollection();
					throwErrors = true;
					long[] length = new long[1];
					ByteStream input = null;
					if (uploadStream == null) {
						// Open the local file as a stream for the transfer
						input = RemoteFileHandle.m(localFile, length, startByte);
					}
					RemoteFileHandle handle = null;
					try {
						handle = OpenRemoteFile(remoteFile, startByte);
					} catch (PgpException) {
						if (input != null) {
							try {
								input.ZA();
							} catch (IOException) {
							}
						}
						if (uploadStream != null && emn) {
							try {
								uploadStream.ZA();
							} catch (IOException) {
							}
						}
						throw;
					}
					try {
						if (uploadStream != null) {
							try {
								if (startByte > 0L) {
									uploadStream.LH(startByte);
								}
							} catch (IOException) {
								RaiseError(305, "Failed to skip '" + startByte + "' bytes for upload stream.");
							}
							handle.e("", uploadStream, emn);
							try {
								handle.N(uploadStream.Zt() + (currentAction == 4 ? startByte : 0L));
							} catch (IOException) {
							}
						} else {
							handle.e(localFile, input, true);
							handle.N(length[0] - (currentAction == 4 ? 0L : startByte));
						}
						if (currentAction == 4) {
							handle.m(startByte);
						}
					} catch (PgpException) {
						try {
							handle.VN();
							CloseRemoteHandle(handle.j());
						} catch (PgpException) {
						}
						throw;
					}
					handles.Add((object)handle);
					RaiseStatusMessage(0, handle.Vi(), handle.Vj());
					// Later uploads start at the beginning
					startByte = 0L;
				}
			}
			if (!tS()) {
				throw new PgpException(32000, "Connection closed unexpectedly.");
			}
			lock (ekt) {
				try {
					byte[] buffer = new byte[maxFileData];
					while (true) {
						bool removeFinished = false;
						// Send data in round-robin fashion for all open files
						for (int index = 0; index < handles.Count; index++) {
							if (!tS()) {
								throw new PgpException(32000, "Connection closed unexpectedly.");
							}
							CheckInterrupt();
							((ByteDefaults)this).l();
							RemoteFileHandle handle = (RemoteFileHandle)handles[index];
							if (handle.o()) {
								removeFinished = true;
								continue;
							}
							if (realTimeUpload && handle.y() == null) {
								handle.P(new DateUtil().f(realTimeUploadAgeLimit));
							}
							PgpException error = null;
							bool finished = false;
							byte[] sentData = null;
							try {
								int count = handle.m().Cq(buffer, 0, buffer.Length);
								if (count <= 0) {
									// A real time upload waits for new data until the age limit
									if (realTimeUpload && handle.y().m(DateUtil.o()) > 0) {
										continue;
									}
									finished = true;
								}
								if (!finished) {
									// SSH_FXP_WRITE
									ByteBuffer request = DateFormatter2.T(6);
									request.tB(handle.j());
									request.tP(handle.i());
									if (transferMode == 1 && DateFormatter2.j(localEol, serverEol)) {
										// Convert line endings
										int originalCount = count;
										sentData = DateFormatter2.X(buffer, localEol, serverEol, count);
										count = sentData.Length;
										request.G(sentData, 0, count);
										// Real time uploads may change the file length at any moment.
										if (!realTimeUpload) {
											handle.N(handle.N() + (count - originalCount));
										}
									} else {
										request.G(buffer, 0, count);
										sentData = new byte[count];
										ArrayCopier.m(buffer, 0, sentData, 0, count);
									}
									lastStatusCode = 0;
									if (pendingWrites != null) {
										// Send without waiting and collect the responses that arrived
										SendPacket(request);
										pendingWrites.Add((object)requestId);
										// Every 200 unacknowledged writes, St(0) is called so the
										// backlog of responses can be drained.
										if (pendingWrites.j() > 200) {
											St(0);
										}
										// Responses that already arrived are consumed in order of
										// the recorded ids. The first failure is kept and the rest
										// are dropped.
										while (responseQueue.Count > 0) {
											try {
												ReceiveResponse(101, 0, (int)pendingWrites[0], "Write remote file");
											} catch (PgpException ex) {
												if (error == null) {
													error = ex;
												}
											} finally {
												pendingWrites.RemoveAt(0);
											}
										}
									} else {
										SendRequest(request, (byte)101, 0, "Write remote file");
									}
									handle.i(handle.i() + count);
									handle.m((long)count);
									int percent = handle.N() != 0L && !realTimeUpload ? (int)((double)handle.w() / (double)handle.N() * 100d) : -1;
									bool[] stop = new bool[1];
									RaiseTransferProgress(0, handle.Vi(), handle.Vj(), handle.w(), percent, sentData, stop);
									finished = stop[0];
									if (realTimeUpload) {
										handle.P(new DateUtil().f(realTimeUploadAgeLimit));
									}
								}
							} catch (PgpException ex) {
								error = ex;
							} catch (IOException ex) {
								error = new PgpException(305, "Cannot read LocalFile: " + PgpException.o((Exception)ex));
							}
							ByteBuffer timesPacket = null;
							if (finished || error != null) {
								removeFinished = true;
								if (error == null && finished && preserveFileTime) {
									// The time packet is built before the handle is closed,
									// because from version 4 on it refers to the remote handle.
									timesPacket = BuildSetTimesPacket(handle);
								}
								handle.VN();
								try {
									// Collect the remaining write responses
									while (pendingWrites != null && pendingWrites.Count > 0) {
										try {
											ReceiveResponse(101, 0, (int)pendingWrites[0], "Write remote file");
										} catch (PgpException ex) {
											if (error == null) {
												error = ex;
											}
										} finally {
											pendingWrites.RemoveAt(0);
										}
									}
									pendingWrites = null;
									if (timesPacket != null && error == null) {
										try {
											SendRequest(timesPacket, (byte)101, 0, "Set file properties");
										} catch (Exception ex) {
											// Do not fail the upload for failing to set the file times
											RaiseError(1100, string.Concat("Failed to set remote file times. (", PgpException.o(ex), ")"));
										}
									}
									CloseRemoteHandle(handle.j());
								} catch (PgpException ex) {
									error = ex;
								}
							}
							if (error != null) {
								if (throwErrors) {
									throw error;
								}
								RaiseErrorDetail(error.y(), error.o(), handle.Vi(), handle.Vj());
							} else if (finished) {
								RaiseFileCompleted(0, handle.Vi(), handle.Vj());
							}
						}
						// Remove finished transfers
						for (int i = 0; removeFinished && i < handles.Count; ) {
							RemoteFileHandle handle = (RemoteFileHandle)handles[i];
							if (handle.o()) {
								handles.RemoveAt(i);
							} else {
								i++;
							}
						}
						// Queued files are opened only in queue mode. A non-null pendingWrites
						// marks the single-file pipelined path.
						if (pendingWrites == null) {
							St(0);
							OpenQueuedTransfers(handles);
						}
						if (handles.Count <= 0) {
							break;
						}
						throwErrors = throwErrors && handles.Count <= 1;
					}
				} finally {
					CloseTransferHandles(handles);
				}
			}
		}
		/// <summary>
		/// Builds the packet that copies the local file times to the remote file.
		/// </summary>
		private ByteBuffer BuildSetTimesPacket(RemoteFileHandle handle) {
			ByteBuffer packet = null;
			try {
				if (NegotiatedVersion >= 4) {
					// SSH_FXP_FSETSTAT
					packet = DateFormatter2.T(10);
					packet.tB(handle.j());
				} else {
					string path = DateFormatter2.k(allowBackslashInName, remotePath, handle.Vj());
					// SSH_FXP_SETSTAT
					packet = DateFormatter2.T(9);
					packet.B(path, Ht());
				}
				FileAttributes attributes = new FileAttributes();
				FileHelper local = new FileHelper(handle.Vi());
				// Select the time fields
				attributes.m(56);
				attributes.tm(local.P());
				attributes.e(local.m());
				attributes.l(local.o());
				attributes.m(packet, NegotiatedVersion);
			} catch (Exception ex) {
				RaiseError(1100, string.Concat("Failed to set remote file times. (", PgpException.o(ex), ")"));
			}
			return packet;
		}
		/// <summary>
		/// Throws when the current operation has been interrupted.
		/// </summary>
		private void CheckInterrupt() {
			if (checkInterrupt) {
				lock (ekt) {
					// Pulsing ekt with a zero wait gives other threads a chance to set the
					// interrupt flag before it is checked.
					EdiHashLookup.B(ekt, 0);
					if (interrupted) {
						throw new PgpException(301, "Interrupted.");
					}
				}
			}
		}
		/// <summary>
		/// Appends '/' to a directory path when remote paths are normalized.
		/// </summary>
		private string AppendSlash(string path) {
			// Empty paths and paths ending in "/", "." or ".." are left as they are. With
			// normalizing off, nothing is changed.
			return ArrayUtilities.iV(path) || !normalizeRemotePath || path.EndsWith("/", StringComparison.Ordinal) || path.EndsWith(".", StringComparison.Ordinal) || path.EndsWith("..", StringComparison.Ordinal) ? path : path + "/";
		}
		/// <summary>
		/// Resolves the absolute path of a remote directory on the server.
		/// </summary>
		private string ResolveRealPath(string path) {
			// SSH_FXP_REALPATH
			ByteBuffer request = DateFormatter2.T(16);
			request.B(path, Ht());
			// The control byte is appended only for values 2 and 3.
			if (realPathControlFlag == 2 || realPathControlFlag == 3) {
				request.z((byte)realPathControlFlag);
			}
			ByteBuffer response = SendRequest(request, (byte)104, 2, "Canonicalize path");
			// SSH_FX_NO_SUCH_FILE
			if (lastStatusCode == 2) {
				throw new PgpException(1106, "Cannot resolve path \"" + path + "\": path does not exist.");
			}
			// Count
			response.z();
			string resolved = response.ti(Ht());
			// The resolved path always ends with the separator, so later joins just append names.
			if (!resolved.EndsWith(AlgorithmNames.B, StringComparison.Ordinal)) {
				resolved += AlgorithmNames.B;
			}
			return resolved;
		}
		/// <summary>
		/// Returns whether the remote path exists.
		/// </summary>
		public bool IsRemoteDirectory(string path) {
			if (!tS()) {
				return false;
			}
			// Make relative paths relative to the current remote path
			if (!path.StartsWith(DateFormatter2.h(allowBackslashInName, ByteDefaults.X), StringComparison.Ordinal)) {
				path = DateFormatter2.k(allowBackslashInName, remotePath, path);
			}
			// SSH_FXP_STAT
			ByteBuffer request = DateFormatter2.T(17);
			request.B(path, Ht());
			// From version 4 on, STAT takes a flag mask. 0 asks only for existence, not details.
			if (NegotiatedVersion >= 4) {
				request.th(0);
			}
			ByteBuffer response = SendRequest(request, (byte)105, 2, "Get file properties");
			if (SshSession2.getPacketType(response) == 101) {
				// SSH_FX_NO_SUCH_FILE
				return lastStatusCode != 2;
			}
			return SshSession2.getPacketType(response) == 105;
		}
		/// <summary>
		/// Formats a file time of the server as a string.
		/// </summary>
		public string FormatTime(long time) {
			return DateFormatter2.Q(time, fileTimeFormat, "MM/dd/yyyy HH:mm:ss", useServerFileTime);
		}
		/// <summary>
		/// Sets the last modified, last accessed and creation time of a local file.
		/// </summary>
		private void SetLocalFileTimes(string path, long modified, long accessed, long created) {
			FileHelper file = new FileHelper(path);
			if (modified > 0L) {
				try {
					file.N(modified);
				} catch (Exception) {
					RaiseError(1100, string.Concat("Failed to set last modified time. (file: ", path, ")"));
				}
			}
			if (accessed > 0L) {
				try {
					file.c(accessed);
				} catch (Exception) {
					RaiseError(1100, string.Concat("Failed to set last accessed time. (file: ", path, ")"));
				}
			}
			if (created > 0L) {
				try {
					file.Q(created);
				} catch (Exception) {
					RaiseError(1100, string.Concat("Failed to set creation time. (file: ", path, ")"));
				}
			}
		}
		public override void RaiseLog(int level, string message) {
			if (listener != null) {
				listener.dF(level, message);
			}
		}
		/// <summary>
		/// Collects incoming channel data into SFTP packets and queues them.
		/// </summary>
		protected internal override void ProcessIncomingData(IChannel channel, ByteBuffer data) {
			// Channel data may split or join SFTP packets arbitrarily, so the length and data
			// parts are assembled across calls using readState, lengthBytesRead and
			// packetBytesRead.
			int remaining = data.z();
			while (remaining > 0) {
				int count;
				if (readState == 0) {
					// Read the packet length
					count = Math.Min(remaining, 4 - lengthBytesRead);
					data.h(lengthBuffer, lengthBytesRead, count);
					lengthBytesRead += count;
					remaining -= count;
					if (lengthBytesRead < 4) {
						continue;
					}
					packetLength = ArrayUtilities.dT(lengthBuffer, 0);
					// A length with the top bit set reads as negative and cannot be framed. The
					// length counter is cleared before throwing so the next call starts on a fresh
					// length field.
					if (packetLength < 0) {
						lengthBytesRead = 0;
						throw new PgpException(1105, "Received invalid SFTP packet length: " + packetLength + ".");
					}
					packetBytesRead = 0;
					readState = 1;
					continue;
				}
				// Read the packet data
				count = Math.Min(remaining, packetLength - packetBytesRead);
				// The buffer grows with the data that actually arrives
				if (packetBytesRead + count > packetBuffer.Length) {
					// Grow to at most the announced packet length and at least what this chunk
					// needs, doubling otherwise. A 40000-byte packet with a 32768-byte buffer
					// grows to 40000 once the chunk would pass 32768, not to 65536. A huge
					// announced length costs memory only as its data actually arrives.
					long newSize = Math.Min((long)packetLength, Math.Max(packetBuffer.Length * 2L, (long)packetBytesRead + count));
					byte[] grown = new byte[(int)newSize];
					Array.Copy(packetBuffer, grown, packetBytesRead);
					packetBuffer = grown;
				}
				data.h(packetBuffer, packetBytesRead, count);
				packetBytesRead += count;
				remaining -= count;
				// A packet is queued only when all of its declared bytes have arrived. Waiters on
				// ekt are then woken so ReceiveResponse can pick it up.
				if (packetBytesRead == packetLength) {
					ByteBuffer packet = new ByteBuffer(packetBuffer, 0, packetLength);
					packet.c();
					DateFormatter2.w(packet, responseQueue);
					lengthBytesRead = 0;
					readState = 0;
					// Reset to reading a length so the next bytes in this same chunk start a new
					// packet.
					EdiHashLookup.k(ekt);
				}
			}
		}
		public override void RaiseDebugMessage(string source, int code, string message, string detail) {
			if (listener != null) {
				listener.bU(source, code, message);
			}
		}
		/// <summary>
		/// Called when a channel is closed.
		/// </summary>
		protected internal override void OnChannelClosed(IChannel channel) {
			base.OnChannelClosed(channel);
			// Unless x is set, a closed channel also disconnects the whole session.
			if (!x) {
				((TransportBase)this).c(false, false);
			}
		}
		/// <summary>
		/// Adds an entry to the directory listing unless it is ignored.
		/// </summary>
		public void AddListedEntry(DirEntry entry) {
			for (int i = 0; i < ignoreEntries.Length; i++) {
				// Ignore entries are lowercased before comparing, so they match only names that
				// equal that lowercase form.
				if (entry.i().Equals(ignoreEntries[i].ToLower(CultureInfo.InvariantCulture))) {
					return;
				}
			}
			directoryEntries.Add((object)entry);
			if (listener != null) {
				listener.qS(entry.j(), entry.i(), entry.N(), entry.Q(), entry.u(), entry.c());
			}
		}
		public override void RaiseMessage(int code, string message) {
			if (listener != null) {
				listener.dC(code, message);
			}
		}
		public void RaiseFileCompleted(int direction, string localName, string remoteName) {
			if (listener != null) {
				listener.bp(direction, localName, remoteName);
			}
		}
		public override void RaiseError(int code, string message) {
			RaiseErrorDetail(code, message, "", "");
		}
		public void RaiseErrorDetail(int code, string message, string localName, string remoteName) {
			if (listener != null) {
				listener.Ct(code, message, localName, remoteName);
			}
		}
		public void RaiseStatusMessage(int direction, string localName, string remoteName) {
			if (listener != null) {
				listener.bb(direction, localName, remoteName);
			}
		}
		public void RaiseTransferProgress(int direction, string localName, string remoteName, long bytesTransferred, int percentDone, byte[] data, bool[] cancel) {
			if (listener != null) {
				listener.A(direction, localName, remoteName, bytesTransferred, percentDone, data, cancel);
			}
		}
		/// <summary>
		/// Returns the name of the channel.
		/// </summary>
		public string GetEmptyString() {
			return "";
		}
		public void RaiseErrorMessage(string source, int code, string message, string localName, string remoteName) {
			RaiseErrorDetail(code, message, localName, remoteName);
		}
		public void RaiseProgressEvent(string source, int direction, string localName, string remoteName, string extra, long bytesTransferred, int percentDone, byte[] data, bool[] cancel) {
			RaiseTransferProgress(direction, localName, remoteName, bytesTransferred, percentDone, data, cancel);
		}
		public void RaiseStatusEvent(string source, int direction, string localName, string remoteName, string extra, string[] values) {
			RaiseStatusMessage(direction, localName, remoteName);
		}
		public void RaiseFileCompletedEvent(string source, int direction, string localName, string remoteName, string extra) {
			RaiseFileCompleted(direction, localName, remoteName);
		}
		public void AddListedEntryEvent(string source, DirEntry entry) {
			AddListedEntry(entry);
		}
		public void OnUnhandledFileEvent(string source, int code, string a, string b, string c, string d) {
		}
		public void OnUnhandledAttrEvent(string source, int code, string a, string b, string c, string d) {
		}
		public void OnUnhandledTransferEvent(string source, int code, string a, string b, string c, string d) {
		}
		public void OnUnhandledDirEvent(string source, int code, string a, string b, string c) {
		}
		public void OnUnhandledLinkEvent(string source, int code, string a, string b, string c) {
		}
		public void OnUnhandledStatusEvent(string source, int code, string a, string b) {
		}
		public void OnUnhandledHandleEvent(string source, int code, string a, string b) {
		}
		public void OnUnhandledCopyEvent(string source, int code, string a, string b, string c) {
		}
		public void OnUnhandledSpaceEvent(string source, int code, string a, string b, string c, string d) {
		}
		public void OnUnhandledDebugEvent(string source, int code, string a, string b, string c) {
		}
	}
}
