/*
 * Serves the SFTP subsystem for one SSH connection. Channel bytes are reassembled into
 * length-prefixed packets and dispatched by packet type to handlers, which parse the request and
 * answer with a status, handle, name, attributes or data reply. Each operation resolves the client
 * path against the user root and raises a before and after notification through the owning
 * SftpServerSession, which can veto or change the outcome through the shared one-element status
 * array. The local filesystem is used only when a local root is set. Open files and listings stay
 * in the handles table until closed or the session ends, and SyncRoot-guarded flags allow one
 * packet to be handled and one reply sent at a time.
 */
using System;
namespace DataProvider {
	using System.Net.Sockets;
	using System.Collections;
	using System.IO;
	internal sealed class SftpRequestHandler : SshServerSession, ISftpSession {
		/// <summary>
		/// Comma-separated list searched by substring in HandleExtendedRequest; the first
		/// client-proposed name found anywhere in it is chosen, and the whole list is quoted back
		/// when none matches.
		/// </summary>
		private const string SupportedHashAlgorithms = "sha256,sha224,sha384,sha512,sha1,md5";
		/// <summary>
		/// Shared empty array used instead of null wherever a name list is cleared or absent.
		/// </summary>
		private static string[] EmptyNames = new string[0];
		/// <summary>
		/// Upper bound for the negotiated protocol version; HandleInit takes the minimum of this
		/// and the client's request, and new SFTP channels receive it too.
		/// </summary>
		private int maxVersion;
		/// <summary>
		/// Version agreed in HandleInit; it decides the wire layout used by the handlers, e.g.
		/// whether long names are sent (3 or below), whether attribute flags and rename flags are
		/// read (above 3), and whether an access field is read on open (5 or above).
		/// </summary>
		private int protocolVersion;
		/// <summary>
		/// Stays null when the owner is not an SftpServerSession, in which case every Notify method
		/// does nothing.
		/// </summary>
		private SftpServerSession server = null;
		/// <summary>
		/// Channel data value of the SFTP channel; when empty, GetCurrentChannel returns null and
		/// CreateChannelObject falls back to the base channel type.
		/// </summary>
		protected internal string channelId = "";
		/// <summary>
		/// True while one thread is sending a reply, so SendResponse callers queue behind it.
		/// </summary>
		private bool sending = false;
		/// <summary>
		/// Holds the 4-byte length prefix of the next packet, which may arrive split across several
		/// channel reads; lengthBytesRead counts how many of its bytes are filled.
		/// </summary>
		private byte[] lengthBytes = new byte[4];
		private int lengthBytesRead = 0;
		private int packetLength = 0;
		private byte[] packetData = new byte[4096];
		private int packetBytesRead = 0;
		/// <summary>
		/// Reassembly state: 0 while collecting the length prefix, 1 while collecting the packet
		/// body.
		/// </summary>
		private int readState = 0;
		/// <summary>
		/// Set while ProcessPacket is running a handler, so packets from other threads wait rather
		/// than interleave.
		/// </summary>
		private bool processing = false;
		private string languageTag = "";
		private string errorMessage = "";
		private string longName = "";
		/// <summary>
		/// Reset to ByteConstants.DefaultKey before each read notification; ReadFromHandle compares
		/// it by reference afterwards to detect whether it was replaced during the notification.
		/// </summary>
		private byte[] transferData = ByteConstants.DefaultKey;
		/// <summary>
		/// Canonical local directory backing the virtual paths; empty means no local filesystem is
		/// used and GetEncryptionList returns false.
		/// </summary>
		private string localRoot = "";
		/// <summary>
		/// Maps handle id strings to ArchiveFile objects for open files and directory listings;
		/// entries are added by RegisterHandle or RegisterHandleAs and removed on close or session
		/// end.
		/// </summary>
		private Hashtable handles = new Hashtable();
		private int handleCounter = 0;
		/// <summary>
		/// Names supplied through SetAllowedPaths; ListDirectory uses them to replace a directory
		/// listing when they are set during its after-notification.
		/// </summary>
		private string[] listingNames = EmptyNames;
		private string userRoot = "";
		private string currentUser = "";
		/// <summary>
		/// One-shot text for the next status reply; SendStatus fills it from the code when empty
		/// and clears it after use so it never carries into a later reply.
		/// </summary>
		private string statusMessage = "";
		/// <summary>
		/// Records whether SetAllowedPaths was called since ListDirectory last cleared it.
		/// </summary>
		private bool listingNamesSet = false;
		/// <summary>
		/// When true, ResolvePath rejects and GetRootedPath clamps any path that normalizes outside
		/// the user root.
		/// </summary>
		private bool restrictToHome = false;
		private bool followSymlinks = true;
		private bool listAll = true;
		private bool closeOpenHandlesOnDelete = false;
		/// <summary>
		/// Maximum number of entries returned by one directory read reply.
		/// </summary>
		private int maxListEntries = 200;

		/// <summary>
		/// The owner is kept as server only when it is an SftpServerSession; otherwise
		/// notifications and logging are skipped.
		/// </summary>
		internal SftpRequestHandler(object owner, Socket socket, string connectionId) : base(owner, socket, connectionId) {
			if (owner != null && owner is SftpServerSession) {
				server = (SftpServerSession)owner;
			}
			SetDefaults(100, 1);
		}
		/// <summary>
		/// The value becomes the maximum protocol version, not a packet size.
		/// </summary>
		public void SetMaxPacketSize(int value) {
			maxVersion = value;
		}
		public string GetMacList() {
			return channelId;
		}
		public void SetCompressionList(string value) {
			channelId = value;
		}
		public void SetErrorMessage(string value) {
			errorMessage = value;
		}
		public string[] GetCompressionAlgorithms() {
			return listingNames;
		}
		/// <summary>
		/// Marks the names as set so ListDirectory can tell that an event handler supplied a
		/// listing; null becomes the empty array.
		/// </summary>
		public void SetAllowedPaths(string[] names) {
			listingNamesSet = true;
			listingNames = names != null ? names : EmptyNames;
		}
		public string GetCompressionList() {
			return localRoot;
		}
		/// <summary>
		/// A non-empty directory is canonicalized and loses one trailing slash or backslash unless
		/// it is a single character, so "/data/" becomes "/data" while "/" stays "/"; an
		/// IOException is rethrown as ArchiveException.
		/// </summary>
		public void SetWorkingDirectory(string directory) {
			if (directory.Length > 0) {
				FileHandle file = new FileHandle(directory);
				try {
					directory = file.GetCanonicalPath();
					if ((directory.EndsWith("\\", StringComparison.Ordinal) || directory.EndsWith("/", StringComparison.Ordinal)) && directory.Length > 1) {
						directory = StringHelper.Substring(directory, 0, directory.Length - 1);
					}
				} catch (IOException e) {
					throw new ArchiveException(e);
				}
			}
			localRoot = directory;
		}
		/// <summary>
		/// True when a local root is set, which is the condition every operation checks before
		/// touching local files.
		/// </summary>
		public bool GetEncryptionList() {
			return localRoot.Length > 0;
		}
		public bool IsRestrictedToHome() {
			return restrictToHome;
		}
		public void SetRestrictToHome(bool value) {
			restrictToHome = value;
		}
		public bool GetUserName() {
			return followSymlinks;
		}
		public void SetFollowSymlinks(bool value) {
			followSymlinks = value;
		}
		public string GetUserRoot() {
			return userRoot;
		}
		/// <summary>
		/// Stores the home directory combined onto "/", so later joins and the home-directory
		/// checks work from an absolute virtual path.
		/// </summary>
		public void SetUserRoot(string value) {
			userRoot = FileOps.CombinePath("/", value, true);
		}
		/// <summary>
		/// Produces increasing decimal ids "1", "2", "3" and so on under SyncRoot, so concurrent
		/// opens never receive the same id.
		/// </summary>
		private string NextHandleId() {
			lock (SyncRoot) {
				handleCounter = handleCounter + 1;
				return handleCounter.ToString();
			}
		}
		public string GetAuthMessage() {
			return currentUser;
		}
		public void SetLastRequestedPath(string value) {
			currentUser = value;
		}
		public string GetCurrentDirectory() {
			return longName;
		}
		public void SetMacList(string value) {
			longName = value;
		}
		public int GetAllowedMethods() {
			return maxListEntries;
		}
		public void SetMaxOpenEntries(int value) {
			maxListEntries = value;
		}
		public string GetEncryptionAlgorithms() {
			return statusMessage;
		}
		public void SetSignatureList(string value) {
			statusMessage = value;
		}
		public override bool IsConnected() {
			return server.IsConnected();
		}
		/// <summary>
		/// Waits until no other reply is being sent and the key exchange has finished, then claims
		/// the sending flag before writing outside the lock.
		/// </summary>
		private void SendResponse(PacketBuffer packet) {
			lock (SyncRoot) {
				while (sending) {
					WaitForSignal();
				}
				while (!IsKeysEstablished()) {
					WaitForSignal();
				}
				sending = true;
			}
			try {
				// Fills the 4-byte placeholder written by CreateResponse with the packet length
				// excluding the prefix itself; a 9-byte reply gets 5.
				packet.SetInt32At(0, packet.GetLength() - 4);
				SendChannelDataWithWindow(GetCurrentChannel(), packet.GetBuffer(), 0, packet.GetLength());
			} finally {
				// The finally block logs the packet, releases the sending flag and wakes waiters
				// even if the send throws, so later replies never block forever.
				LogPacket(packet, true);
				lock (SyncRoot) {
					sending = false;
					SystemUtils.PulseAll(SyncRoot);
				}
			}
		}
		/// <summary>
		/// Returns null when no SFTP channel id is recorded; otherwise the channel is looked up on
		/// the server by that id.
		/// </summary>
		protected internal SshChannel GetCurrentChannel() {
			if (channelId == null || channelId.Length == 0) {
				return null;
			}
			return server.GetChannel(channelId);
		}
		protected internal byte ReadPacketType(PacketBuffer packet) {
			return packet.GetByteAt(0);
		}
		/// <summary>
		/// Starts every reply with a zero length placeholder, which SendResponse overwrites,
		/// followed by the type byte.
		/// </summary>
		private PacketBuffer CreateResponse(byte type) {
			PacketBuffer packet = new PacketBuffer();
			packet.WriteInt32(0);
			packet.WriteByte(type);
			return packet;
		}
		/// <summary>
		/// Makes a first pass over the length prefixes from the current position to the end of the
		/// packet to count the strings, then reads that many UTF-8 strings.
		/// </summary>
		private string[] ReadStringList(PacketBuffer packet) {
			int count = 0;
			int position = packet.GetPosition();
			while (position < packet.GetLength()) {
				int length = packet.GetInt32At(position);
				position += 4 + length;
				count++;
			}
			string[] values = new string[count];
			for (int i = 0; i < count; i++) {
				values[i] = packet.ReadEncodedString("UTF-8");
			}
			return values;
		}
		/// <summary>
		/// An empty statusMessage is replaced by the standard text for the code before the reply is
		/// built; the message is then cleared so the next status starts fresh.
		/// </summary>
		private void SendStatus(int requestId, int code) {
			if (statusMessage.Length == 0) {
				statusMessage = FileOps.GetErrorMessage(code);
			}
			PacketBuffer response = CreateResponse(101);
			response.WriteInt32(requestId);
			response.WriteInt32(code);
			response.WriteEncoded(statusMessage, "UTF-8");
			statusMessage = "";
			response.WriteString(languageTag);
			SendResponse(response);
		}
		/// <summary>
		/// Writes the file name, then for protocol 3 and below a long name, then the attributes; a
		/// null attributes value is replaced by an empty EntryHeader so every entry carries an
		/// attributes block.
		/// </summary>
		private void WriteNameEntry(PacketBuffer packet, EntryHeader attributes, string entryLongName, string fileName) {
			packet.WriteEncoded(fileName, "UTF-8");
			if (protocolVersion <= 3) {
				if (entryLongName.Length > 0) {
					packet.WriteEncoded(entryLongName, "UTF-8");
				} else {
					// Without a supplied long name, an ls-style line is built: mode string, link
					// count 1, owner and group ("0" when empty), size, modification date, and
					// name.
					string dateFormat = "MMM d HH:mm";
					string line = fileName;
					if (attributes != null) {
						line = attributes.ToModeString() + " 1";
						line = line + " " + (attributes.GetUserName().Length > 0 ? attributes.GetUserName() : "0");
						line = line + " " + (attributes.GetGroupName().Length > 0 ? attributes.GetGroupName() : "0");
						line = line + " " + attributes.GetSize();
						// Age is computed in milliseconds, and the limit 15552000000 equals 180
						// days; when server.GetMode() is true, files older than that or dated in
						// the future show the year instead of the time.
						DateTime modified = new DateTime(UnixTime.FromUnixMillis(attributes.GetWriteTime()));
						long ageMillis = (DateTime.Now.Ticks - modified.Ticks) / 10000L;
						if (server != null && server.GetMode() && (ageMillis < 0L || ageMillis > 15552000000L)) {
							dateFormat = "MMM dd yyyy";
						}
						line = line + " " + FlexibleDate.FormatDate(new DateTime(UnixTime.FromUnixMillis(attributes.GetWriteTime())), dateFormat) + " " + fileName;
					}
					packet.WriteEncoded(line, "UTF-8");
				}
			}
			// The attributes block is written even when none were supplied, because the reply
			// layout always includes one.
			if (attributes == null) {
				attributes = new EntryHeader();
			}
			attributes.WriteTo(packet, protocolVersion);
		}
		/// <summary>
		/// Sets the attribute flags unconditionally; for protocol 3 and below the file type kept by
		/// GetVersion is folded into the POSIX mode, with 1 adding the regular-file bit, 2 the
		/// directory bit and 3 the symbolic-link bit, because older versions carry the type only in
		/// the mode.
		/// </summary>
		private void NormalizeAttributes(EntryHeader attributes) {
			attributes.SetFlags(4799);
			if (protocolVersion <= 3) {
				if (attributes.GetVersion() == 2) {
					attributes.SetMode(attributes.GetMode() | 16384);
				}
				if (attributes.GetVersion() == 1) {
					attributes.SetMode(attributes.GetMode() | 32768);
				}
				if (attributes.GetVersion() == 3) {
					attributes.SetMode(attributes.GetMode() | 40960);
				}
			}
		}
		/// <summary>
		/// Formats and reports the packet only above log level 1; above level 2 the formatting is
		/// more detailed, and file data is included only when IsLogSftpFileData allows it.
		/// </summary>
		public void LogPacket(PacketBuffer packet, bool outgoing) {
			if (GetLogLevel() > 1) {
				NotifyExitStatus(GetLogLevel(), SftpTransferSession.FormatPacket(packet, outgoing, GetLogLevel() > 2, IsLogSftpFileData()), "Info");
			}
		}
		/// <summary>
		/// Spins on WaitForSignal until it can claim the processing flag, so only one packet is
		/// handled at a time; the flag is cleared in finally, even when a handler throws.
		/// </summary>
		protected internal void ProcessPacket(PacketBuffer packet) {
			while (true) {
				lock (SyncRoot) {
					if (!processing) {
						processing = true;
						break;
					}
				}
				WaitForSignal();
			}
			errorMessage = "";
			try {
				LogPacket(packet, false);
				// The type is read from absolute offset 0, and the caller has already moved the
				// position past it, so each handler starts by reading the request id.
				switch (ReadPacketType(packet)) {
				case 1:
					HandleInit(packet);
					break;
				case 16:
					HandleCreateHandle(packet);
					break;
				case 11:
					HandleOpenDirectory(packet);
					break;
				case 12:
					HandleReadDir(packet);
					break;
				case 4:
					HandleStat(packet);
					break;
				case 7:
				case 8:
				case 17:
					HandleAttributesRequest(packet);
					break;
				case 13:
					HandleRemoveFile(packet);
					break;
				case 18:
					HandleRename(packet);
					break;
				case 15:
					HandleRemoveDirectory(packet);
					break;
				case 14:
					HandleMakeDirectory(packet);
					break;
				case 9:
				case 10:
					HandleSetStat(packet);
					break;
				case 3:
					HandleOpen(packet);
					break;
				case 5:
					HandleRead(packet);
					break;
				case 6:
					HandleWrite(packet);
					break;
				case 200:
					HandleExtendedRequest(packet);
					break;
				default:
					LogInfo("Received unsupported SFTP packet type: " + ReadPacketType(packet) + ".");
					// Unknown types still consume the request id so the client receives status 8,
					// operation unsupported, for the correct request.
					SendStatus(packet.ReadInt32(), 8);
					break;
				}
			} finally {
				lock (SyncRoot) {
					processing = false;
				}
			}
		}
		/// <summary>
		/// Replies with a VERSION packet carrying the lower of the client and server versions; a
		/// client asking for 6 against a maximum of 4 gets 4.
		/// </summary>
		protected internal void HandleInit(PacketBuffer packet) {
			int version = packet.ReadInt32();
			// A zero or negative requested version is treated as 1 so the negotiated version is
			// never below 1.
			if (version <= 0) {
				version = 1;
			}
			protocolVersion = Math.Min(version, maxVersion);
			LogInfo("Negotiated SFTP protocol draft version: " + protocolVersion);
			packet = CreateResponse(2);
			packet.WriteInt32(protocolVersion);
			// Above version 3, a "newline" extension is added, taking its value from the server.
			if (server != null && protocolVersion > 3) {
				packet.WriteString("newline");
				packet.WriteString(server.GetCompressionAlgorithms());
			}
			SendResponse(packet);
		}
		/// <summary>
		/// Handles the path canonicalization request: an optional control byte (default 1) and
		/// optional compose-path strings follow the path. The reply is a NAME packet with exactly
		/// one entry.
		/// </summary>
		protected internal void HandleCreateHandle(PacketBuffer packet) {
			int requestId = packet.ReadInt32();
			string path = packet.ReadEncodedString("UTF-8");
			int control = 1;
			string[] composePath = EmptyNames;
			// Optional trailing fields are read only when bytes remain, which allows older clients
			// that send only the path.
			if (packet.RemainingCount() > 0) {
				control = packet.ReadByte();
			}
			if (packet.RemainingCount() > 0) {
				composePath = ReadStringList(packet);
			}
			int[] status = new int[1];
			string[] resolved = new string[] { "" };
			EntryHeader attributes = new EntryHeader();
			OpenFile(path, control, composePath, resolved, status);
			if (status[0] == 0) {
				GetFileAttributes(resolved[0], false, 0, attributes, status);
				// Control value 3 requires the stat to succeed, so a missing path is answered with
				// status 2; for other control values, a failed stat still returns the resolved
				// name.
				if (control == 3 && status[0] != 0) {
					SendStatus(requestId, 2);
				} else {
					PacketBuffer response = CreateResponse(104);
					response.WriteInt32(requestId);
					response.WriteInt32(1);
					WriteNameEntry(response, attributes, longName, resolved[0]);
					SendResponse(response);
				}
			} else {
				SendStatus(requestId, status[0]);
			}
		}
		/// <summary>
		/// Answers the open-directory request with a HANDLE reply carrying the listing handle id,
		/// or a status on failure.
		/// </summary>
		protected internal void HandleOpenDirectory(PacketBuffer packet) {
			int requestId = packet.ReadInt32();
			string path = packet.ReadEncodedString("UTF-8");
			string[] handle = new string[] { "" };
			int[] status = new int[1];
			ListDirectory(path, handle, status);
			if (status[0] == 0) {
				PacketBuffer response = CreateResponse(102);
				response.WriteInt32(requestId);
				response.WriteString(handle[0]);
				SendResponse(response);
			} else {
				SendStatus(requestId, status[0]);
			}
		}
		/// <summary>
		/// Handles packet type 4, which closes the given handle, and always answers with a status
		/// reply.
		/// </summary>
		protected internal void HandleStat(PacketBuffer packet) {
			int requestId = packet.ReadInt32();
			string handle = packet.ReadString();
			int[] status = new int[1];
			CloseHandle(handle, status);
			SendStatus(requestId, status[0]);
		}
		/// <summary>
		/// Pulls up to maxListEntries entries from the listing handle; a status of 1 (end of
		/// listing) or 9 (bad handle) stops the loop, and count becomes the number of entries read
		/// before it.
		/// </summary>
		protected internal void HandleReadDir(PacketBuffer packet) {
			int requestId = packet.ReadInt32();
			string handle = packet.ReadString();
			int[] status = new int[1];
			string[] name = new string[] { "" };
			EntryHeader[] entries = new EntryHeader[maxListEntries];
			string[] names = new string[maxListEntries];
			string[] longNames = new string[maxListEntries];
			int count = maxListEntries;
			for (int i = 0; i < maxListEntries; i++) {
				entries[i] = new EntryHeader();
				GetHandleAttributes(handle, name, entries[i], status);
				names[i] = name[0];
				longNames[i] = longName;
				// With maxListEntries 200 and a listing of 3 names, the fourth call returns status
				// 1, so count is 3 and one NAME reply carries the 3 entries.
				if (status[0] == 1 || status[0] == 9) {
					count = i;
					break;
				}
			}
			// When no entry was read, the stopping status is sent instead, which is how the client
			// learns that the listing has ended.
			if (count > 0) {
				PacketBuffer response = CreateResponse(104);
				response.WriteInt32(requestId);
				response.WriteInt32(count);
				for (int i = 0; i < count; i++) {
					WriteNameEntry(response, entries[i], longNames[i], names[i]);
				}
				SendResponse(response);
			} else {
				SendStatus(requestId, status[0]);
			}
		}
		/// <summary>
		/// Serves types 7, 8 and 17 with one path; only type 8 treats the string as a handle id.
		/// </summary>
		protected internal void HandleAttributesRequest(PacketBuffer packet) {
			int requestId = packet.ReadInt32();
			string path = packet.ReadEncodedString("UTF-8");
			// Version 3 and below carry no requested-attribute flags, so all 16 low bits are
			// requested.
			int flags = 65535;
			if (protocolVersion > 3) {
				flags = packet.ReadInt32();
			}
			bool byHandle = ReadPacketType(packet) == 8;
			int[] status = new int[1];
			EntryHeader attributes = new EntryHeader();
			GetFileAttributes(path, byHandle, flags, attributes, status);
			if (status[0] == 0) {
				PacketBuffer response = CreateResponse(105);
				response.WriteInt32(requestId);
				attributes.WriteTo(response, protocolVersion);
				SendResponse(response);
			} else {
				SendStatus(requestId, status[0]);
			}
		}
		/// <summary>
		/// Types 9 and 10 share this path; 10 addresses an open handle. Attributes are parsed with
		/// the negotiated version's layout.
		/// </summary>
		protected internal void HandleSetStat(PacketBuffer packet) {
			int requestId = packet.ReadInt32();
			string path = packet.ReadEncodedString("UTF-8");
			bool byHandle = ReadPacketType(packet) == 10;
			EntryHeader attributes = new EntryHeader(packet, protocolVersion);
			int[] status = new int[1];
			SetFileStat(path, byHandle, attributes, status);
			SendStatus(requestId, status[0]);
		}
		/// <summary>
		/// Parses the requested attributes after the path and creates the directory with them,
		/// answering with a status.
		/// </summary>
		protected internal void HandleMakeDirectory(PacketBuffer packet) {
			int requestId = packet.ReadInt32();
			string path = packet.ReadEncodedString("UTF-8");
			EntryHeader attributes = new EntryHeader(packet, protocolVersion);
			int[] status = new int[1];
			CreateDirectory(path, attributes, status);
			SendStatus(requestId, status[0]);
		}
		/// <summary>
		/// Rename flags exist on the wire only above version 3; older clients get 0.
		/// </summary>
		protected internal void HandleRename(PacketBuffer packet) {
			int requestId = packet.ReadInt32();
			string source = packet.ReadEncodedString("UTF-8");
			string target = packet.ReadEncodedString("UTF-8");
			int flags = 0;
			if (protocolVersion > 3) {
				flags = packet.ReadInt32();
			}
			int[] status = new int[1];
			RenameFile(source, target, flags, status);
			SendStatus(requestId, status[0]);
		}
		protected internal void HandleRemoveFile(PacketBuffer packet) {
			int requestId = packet.ReadInt32();
			string path = packet.ReadEncodedString("UTF-8");
			int[] status = new int[1];
			RemoveFile(path, status);
			SendStatus(requestId, status[0]);
		}
		protected internal void HandleRemoveDirectory(PacketBuffer packet) {
			int requestId = packet.ReadInt32();
			string path = packet.ReadEncodedString("UTF-8");
			int[] status = new int[1];
			RemoveDirectory(path, status);
			SendStatus(requestId, status[0]);
		}
		/// <summary>
		/// Answers with a HANDLE reply holding the new handle id, or a status when the open is
		/// refused or fails.
		/// </summary>
		protected internal void HandleOpen(PacketBuffer packet) {
			int requestId = packet.ReadInt32();
			string path = packet.ReadEncodedString("UTF-8");
			int access = 0;
			// The desired-access field precedes the open flags only from version 5.
			if (protocolVersion >= 5) {
				access = packet.ReadInt32();
			}
			int flags = packet.ReadInt32();
			EntryHeader attributes = new EntryHeader(packet, protocolVersion);
			int[] status = new int[1];
			string[] handle = new string[] { "" };
			OpenFileHandle(path, access, flags, attributes, handle, status);
			if (status[0] == 0) {
				PacketBuffer response = CreateResponse(102);
				response.WriteInt32(requestId);
				response.WriteString(handle[0]);
				SendResponse(response);
			} else {
				SendStatus(requestId, status[0]);
			}
		}
		/// <summary>
		/// Allocates a buffer of the client-requested length and sends back only the count bytes
		/// that were actually read or supplied.
		/// </summary>
		protected internal void HandleRead(PacketBuffer packet) {
			int requestId = packet.ReadInt32();
			string handle = packet.ReadString();
			long offset = packet.ReadInt64();
			int length = packet.ReadInt32();
			int[] status = new int[1];
			byte[] data = new byte[length];
			int count = ReadFromHandle(handle, offset, length, data, status);
			if (status[0] == 0) {
				PacketBuffer response = CreateResponse(103);
				response.WriteInt32(requestId);
				response.WriteLengthPrefixed(data, 0, count);
				SendResponse(response);
			} else {
				SendStatus(requestId, status[0]);
			}
		}
		/// <summary>
		/// Reads the offset and length-prefixed data, writes them through the handle, and answers
		/// with a status.
		/// </summary>
		protected internal void HandleWrite(PacketBuffer packet) {
			int requestId = packet.ReadInt32();
			string handle = packet.ReadString();
			long offset = packet.ReadInt64();
			byte[] data = packet.ReadBlock();
			int[] status = new int[1];
			WriteToHandle(handle, data, offset, status);
			SendStatus(requestId, status[0]);
		}
		/// <summary>
		/// Supports check-file (by handle or by name) and md5-hash (by handle or by name); any
		/// other extended request gets status 8. The reply uses type 201.
		/// </summary>
		protected internal void HandleExtendedRequest(PacketBuffer packet) {
			int requestId = packet.ReadInt32();
			string request = packet.ReadString();
			// Unsupported requests return before any further fields are read, so their payload is
			// never parsed.
			if (!request.Equals("check-file-handle") && !request.Equals("check-file-name") && !request.Equals("md5-hash-handle") && !request.Equals("md5-hash")) {
				SendStatus(requestId, 8);
				return;
			}
			string algorithm = "";
			string target = packet.ReadString();
			string localPath = "";
			// The md5 forms and the check-file forms differ in the fields that follow, so these
			// two flags steer all parsing below.
			bool isMd5 = request.Equals("md5-hash-handle") || request.Equals("md5-hash");
			bool byHandle = request.Equals("check-file-handle") || request.Equals("md5-hash-handle");
			long fileSize = 0L;
			if (byHandle) {
				ArchiveFile file = FindHandle(target);
				if (file == null) {
					SendStatus(requestId, 9);
					return;
				}
				if (file.IsAppendMode()) {
					SendStatus(requestId, 24);
					return;
				}
				localPath = file.GetDirectory();
				if (StringHelper.IsNullOrEmpty(localPath)) {
					SendStatus(requestId, 8);
					return;
				}
				fileSize = new FileHandle(localPath).GetLength();
			} else {
				localPath = GetRootedPath(target);
				FileHandle local = new FileHandle(localPath);
				if (local.IsDirectory()) {
					SendStatus(requestId, 24);
					return;
				}
				if (!local.Exists()) {
					SendStatus(requestId, 10);
					return;
				}
				fileSize = local.GetLength();
			}
			if (isMd5) {
				algorithm = "md5";
			} else {
				// The client's comma-separated proposal is scanned in order, and the first name
				// found by substring within SupportedHashAlgorithms wins.
				string[] proposed = StringHelper.Split(packet.ReadString(), ",");
				for (int i = 0; i < proposed.Length; i++) {
					if (SupportedHashAlgorithms.IndexOf(proposed[i], StringComparison.Ordinal) >= 0) {
						algorithm = proposed[i];
						break;
					}
				}
			}
			if (algorithm.Length == 0) {
				statusMessage = "Unsupported hash algorithms proposed. Supported hash algorithms: " + SupportedHashAlgorithms;
				SendStatus(requestId, 4);
				return;
			}
			long start = packet.ReadInt64();
			long length = packet.ReadInt64();
			// A length of 0 means hash from start to the end of the file; with a size of 1000 and
			// a start of 200, the length becomes 800.
			if (length == 0L) {
				length = fileSize - start;
			}
			// Ranges past the end of the file are refused with status 4 and an explanatory
			// message.
			if (start + length > fileSize) {
				statusMessage = "Hash data more than file size.";
				SendStatus(requestId, 4);
				return;
			}
			ByteBuffer hash = new ByteBuffer();
			PacketBuffer response;
			if (isMd5) {
				string quickCheck = packet.ReadString();
				// Empty files cannot satisfy the quick check, so status 8 is returned.
				if (fileSize == 0L) {
					SendStatus(requestId, 8);
					return;
				}
				// The quick-check hash covers the first min(fileSize, 2048) bytes; only when the
				// client's quick-check text equals it is the requested range hashed, otherwise the
				// returned hash is empty.
				int quickLength = fileSize < 2048L ? (int)fileSize : 2048;
				try {
					hash.Append(FileOps.ComputeHash(localPath, 0L, quickLength, algorithm));
				} catch (Exception) {
				}
				// Hash failures are swallowed, so a failed computation yields an empty or partial
				// hash rather than an error status.
				if (quickCheck.Equals(hash.GetText())) {
					try {
						hash.AssignBytes(FileOps.ComputeHash(localPath, start, length, algorithm));
					} catch (Exception) {
					}
				} else {
					hash.ResetCapacity();
				}
				response = CreateResponse(201);
				response.WriteInt32(requestId);
				response.WriteString("md5-hash");
				response.WriteString(hash.GetText());
			} else {
				// A block size of 0 hashes the whole range as one block; otherwise there is one
				// hash per block, appended in order.
				int blockSize = packet.ReadInt32();
				try {
					// Rounds up: a length of 2500 with a block size of 1024 gives 3 blocks.
					int blocks = blockSize == 0 ? 1 : (int)((length + blockSize - 1L) / blockSize);
					for (int i = 0; i < blocks; i++) {
						long blockOffset = (long)i * blockSize;
						// The last block takes whatever is left, so in the example above the third
						// hash covers 2500 - 2048 = 452 bytes starting at start + 2048.
						if (i == blocks - 1) {
							hash.Append(FileOps.ComputeHash(localPath, start + blockOffset, length - blockOffset, algorithm));
						} else {
							hash.Append(FileOps.ComputeHash(localPath, start + blockOffset, blockSize, algorithm));
						}
					}
				} catch (Exception) {
				}
				response = CreateResponse(201);
				response.WriteInt32(requestId);
				response.WriteString(algorithm);
				response.Append(hash.ToArray());
			}
			SendResponse(response);
		}
		/// <summary>
		/// Only when an SFTP channel id is set is an SftpChannel built, with a 4096-byte buffer,
		/// the version cap, and the server's value as secondary bytes; otherwise the base channel
		/// is created.
		/// </summary>
		protected internal override SshChannel CreateChannelObject(SshTransportBase transport, string type, string data) {
			if (StringHelper.IsNullOrEmpty(channelId)) {
				return base.CreateChannelObject(transport, type, data);
			}
			SftpChannel channel = new SftpChannel(transport, type, data);
			channel.SetBufferSize(4096);
			channel.SetMaxProtocolVersion(maxVersion);
			channel.SetSecondaryBytes(StringHelper.ToBytes(server.GetCompressionAlgorithms()));
			return channel;
		}
		/// <summary>
		/// Forgets the SFTP channel id when that channel closes, so GetCurrentChannel returns null
		/// afterwards.
		/// </summary>
		protected internal override void OnChannelClosed(SshChannel channel) {
			if (StringHelper.AreEqual(channelId, channel.GetChannelData())) {
				channelId = "";
			}
			base.OnChannelClosed(channel);
		}
		/// <summary>
		/// Data on the SFTP channel is fed into packet reassembly; data on other channels goes to
		/// the base class.
		/// </summary>
		protected internal override void OnChannelDataReceived(SshChannel channel, PacketBuffer data) {
			if (channelId.Equals(channel.GetChannelData())) {
				ForwardReceivedBytes(data.ReadBlock());
			} else {
				base.OnChannelDataReceived(channel, data);
			}
		}
		/// <summary>
		/// Copies at most the bytes left in source from sourceOffset and returns the number copied,
		/// which callers use to advance their offsets.
		/// </summary>
		private int CopyChunk(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count) {
			count = Math.Min(source.Length - sourceOffset, count);
			IoUtil.CopyRange(source, sourceOffset, target, targetOffset, count);
			return count;
		}
		protected internal void ForwardReceivedBytes(byte[] data) {
			ProcessReceivedBytes(data);
		}
		/// <summary>
		/// Called on channel EOF to process a write packet that arrived incomplete. More than 21
		/// bytes means the type, request id, empty-handle length, offset and data length fields
		/// could all be present.
		/// </summary>
		protected internal void ProcessPendingPacket() {
			if (packetBytesRead > 21) {
				PacketBuffer pending = new PacketBuffer(packetData, 0, packetBytesRead);
				byte type = pending.ReadByte();
				if (type == 6) {
					pending.ReadInt32();
					pending.ReadString();
					pending.ReadInt64();
					// Overwrites the declared data length with the bytes actually buffered; with
					// 100 bytes buffered and the position at 26, the length becomes 70, so the
					// partial data is written.
					pending.SetInt32At(pending.GetPosition(), packetBytesRead - pending.GetPosition() - 4);
					// Position 1 skips the type byte, matching what handlers expect from
					// ProcessReceivedBytes.
					pending.SetPosition(1);
					ProcessPacket(pending);
				}
			}
		}
		/// <summary>
		/// A two-state parser that can take input in chunks of any size: state 0 gathers the 4-byte
		/// length across calls, and state 1 gathers that many body bytes. Each complete packet is
		/// dispatched and the parser returns to state 0 within the same input.
		/// </summary>
		protected internal void ProcessReceivedBytes(byte[] data) {
			int remaining = data.Length;
			int offset = 0;
			int count;
			while (remaining > 0) {
				if (readState == 0) {
					// With 10 input bytes and a length of 5, the first pass takes 4 length bytes,
					// the next takes 5 body bytes and dispatches, and the last byte starts the
					// next length prefix.
					count = Math.Min(remaining, 4 - lengthBytesRead);
					offset += CopyChunk(data, offset, lengthBytes, lengthBytesRead, count);
					lengthBytesRead += count;
					remaining -= count;
					if (lengthBytesRead >= 4) {
						packetLength = StringHelper.ToInt32(lengthBytes, 0);
						// The body buffer only grows, so it is reused for all later packets that
						// fit.
						if (packetLength > packetData.Length) {
							packetData = new byte[packetLength];
						}
						packetBytesRead = 0;
						readState = 1;
					}
					continue;
				}
				// Takes only the bytes still missing from the current packet, leaving any extra
				// for the next one.
				count = Math.Min(remaining, packetLength - packetBytesRead);
				offset += CopyChunk(data, offset, packetData, packetBytesRead, count);
				packetBytesRead += count;
				remaining -= count;
				// The reset to state 0 happens before dispatch, so parsing is ready for the next
				// packet once the handler returns.
				if (packetBytesRead == packetLength) {
					PacketBuffer packet = new PacketBuffer(packetData, 0, packetLength);
					// Moves past the type byte so handlers begin at the request id; ProcessPacket
					// reads the type from absolute offset 0 instead.
					packet.ReadByte();
					lengthBytesRead = 0;
					readState = 0;
					ProcessPacket(packet);
				}
			}
		}
		/// <summary>
		/// Assigns a fresh id and stores the file under it, all inside SyncRoot.
		/// </summary>
		private void RegisterHandle(ArchiveFile file) {
			lock (SyncRoot) {
				file.SetName(NextHandleId());
				SystemUtils.SyncSet(handles, file.GetName(), file);
			}
		}
		/// <summary>
		/// Used when the open notification or the open step already chose a handle id, which is
		/// kept as given.
		/// </summary>
		private void RegisterHandleAs(ArchiveFile file, string name) {
			lock (SyncRoot) {
				file.SetName(name);
				SystemUtils.SyncSet(handles, file.GetName(), file);
			}
		}
		protected internal ArchiveFile FindHandle(string handle) {
			return (ArchiveFile)SystemUtils.SyncGet(handles, handle);
		}
		/// <summary>
		/// Closes the first handle whose local path equals path and returns true; it returns false
		/// when the close throws or no handle matches. The entry stays in the handles table.
		/// </summary>
		public bool HasOpenHandleForPath(string path) {
			IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(handles);
			while (keys.MoveNext()) {
				ArchiveFile file = (ArchiveFile)SystemUtils.SyncGet(handles, keys.Current);
				if (file.GetDirectory().Equals(path)) {
					try {
						file.Close();
						return true;
					} catch (Exception) {
						return false;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Removes by the file's current name, so the name must not change after registration.
		/// </summary>
		private void RemoveHandle(ArchiveFile file) {
			handles.Remove(file.GetName());
		}
		/// <summary>
		/// Closes every open handle when the session ends; the first close that throws stops the
		/// loop, but the table is still cleared.
		/// </summary>
		private void CloseAllHandles() {
			lock (SyncRoot) {
				IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(handles);
				try {
					while (keys.MoveNext()) {
						string key = (string)keys.Current;
						ArchiveFile file = (ArchiveFile)SystemUtils.SyncGet(handles, key);
						file.Close();
					}
				} catch (Exception) {
				}
				handles.Clear();
			}
		}
		/// <summary>
		/// Relative paths are joined to the user root before normalizing; it returns null when home
		/// restriction is on and the result lies outside the root, and callers treat null as
		/// permission denied.
		/// </summary>
		protected internal string ResolvePath(string path) {
			if (!FileOps.IsRootedPath(path)) {
				path = FileOps.CombinePath(GetUserRoot(), path, true);
			}
			path = FileOps.NormalizePath(path);
			if (restrictToHome && !FileOps.IsUnderDirectory(path, GetUserRoot())) {
				return null;
			}
			return path;
		}
		/// <summary>
		/// Maps a virtual path to a local filesystem path under the local root. Unlike ResolvePath,
		/// a path outside home is clamped to the user root instead of rejected.
		/// </summary>
		protected internal string GetRootedPath(string path) {
			if (!FileOps.IsRootedPath(path)) {
				path = FileOps.CombinePath(GetUserRoot(), path, true);
			}
			if (restrictToHome && !FileOps.IsUnderDirectory(FileOps.NormalizePath(path), GetUserRoot())) {
				path = GetUserRoot();
			}
			// GetCompressionList returns localRoot, so the path is resolved against the local root
			// directory.
			return FileOps.ResolvePath(GetCompressionList(), path);
		}
		/// <summary>
		/// Errors are reported to the server with this connection's id; without a server they are
		/// dropped.
		/// </summary>
		public override void HandleError(ArchiveException error) {
			if (server != null) {
				server.OnLog(GetHostKeyList(), error.GetCode(), error.GetMessage());
			}
		}
		/// <summary>
		/// Any partial write packet is processed before the base class handles EOF.
		/// </summary>
		protected internal override void OnChannelEof(SshChannel channel) {
			ProcessPendingPacket();
			base.OnChannelEof(channel);
		}
		/// <summary>
		/// Handles are closed first so no file stays open after the session is gone.
		/// </summary>
		public override void OnSessionClosed(int code, string description) {
			CloseAllHandles();
			base.OnSessionClosed(code, description);
		}
		/// <summary>
		/// The server fills accept and homeDirectory; on acceptance, the home becomes the user root
		/// and the user name is stored for later notifications through GetAuthMessage.
		/// </summary>
		protected internal override void ForwardAuthResult(string user, string authMethod, string password, string publicKey, bool[] accept, bool[] partialSuccess, string[] availableMethods, string keyAlgorithm) {
			string[] homeDirectory = new string[] { "" };
			if (server != null) {
				server.ForwardExtendedRequest(GetHostKeyList(), user, authMethod, password, publicKey, accept, partialSuccess, availableMethods, homeDirectory, keyAlgorithm);
			}
			if (accept[0]) {
				SetUserRoot(homeDirectory[0]);
				SetLastRequestedPath(user);
			}
		}
		/// <summary>
		/// Joins the compose-path parts onto the path, resolves the result, and leaves the final
		/// name choice and status to the open notification.
		/// </summary>
		public void OpenFile(string path, int control, string[] composePath, string[] resolved, int[] status) {
			string combined = FileOps.CombinePaths(path, composePath);
			path = ResolvePath(combined);
			if (path == null) {
				DenyOutsideHome(combined, status);
			} else {
				resolved[0] = path;
				NotifyDirectoryOpen(GetHostKeyList(), GetAuthMessage(), path, control, resolved, status);
			}
		}
		/// <summary>
		/// Resolves a path or an open handle's path, fills attributes from the local file when a
		/// local root is set, then lets the notification adjust attributes and status before
		/// normalizing the type bits.
		/// </summary>
		public void GetFileAttributes(string target, bool byHandle, int flags, EntryHeader attributes, int[] status) {
			string path;
			if (byHandle) {
				ArchiveFile file = FindHandle(target);
				if (file == null) {
					status[0] = 9;
					return;
				}
				path = file.GetPath();
			} else {
				path = ResolvePath(target);
				if (path == null) {
					DenyOutsideHome(target, status);
					return;
				}
			}
			// A missing or failing local file sets status 2, but the notification below still runs
			// and may change the outcome.
			if (GetEncryptionList()) {
				try {
					string localPath = GetRootedPath(path);
					if (!FileOps.ApplyFileAttributes(localPath, attributes, protocolVersion, followSymlinks)) {
						status[0] = 2;
					}
				} catch (ArchiveException e) {
					status[0] = 2;
					HandleError(e);
				}
			}
			// Cleared before the notification so a long name from an earlier entry never leaks
			// into this one.
			longName = "";
			NotifyDirectoryRead(GetHostKeyList(), GetAuthMessage(), path, flags, attributes, status);
			// Normalized again after the notification so type bits added by a handler reach the
			// mode.
			NormalizeAttributes(attributes);
		}
		/// <summary>
		/// Applies attributes to a path, or to a handle's path; on a handle that is still open,
		/// they are stored and applied when it closes.
		/// </summary>
		public void SetFileStat(string target, bool byHandle, EntryHeader attributes, int[] status) {
			string path;
			if (byHandle) {
				ArchiveFile file = FindHandle(target);
				if (file == null) {
					status[0] = 9;
					return;
				}
				// Attributes for an open file are held until CloseHandle, and no notification is
				// raised now.
				if (!file.IsClosed()) {
					file.SetEntry(attributes);
					return;
				}
				path = file.GetPath();
			} else {
				path = ResolvePath(target);
				if (path == null) {
					DenyOutsideHome(target, status);
					return;
				}
			}
			// The after-notification runs only when the before-notification leaves status 0.
			NotifyFileStatus(GetHostKeyList(), GetAuthMessage(), path, attributes, true, status);
			if (status[0] == 0) {
				ApplyAttributes(attributes, status, path);
				NotifyFileStatus(GetHostKeyList(), GetAuthMessage(), path, attributes, false, status);
			}
		}
		/// <summary>
		/// Only the modification time is applied locally. ArchiveException maps to status 2, and
		/// any other exception maps to status 4 with code 2003 reported.
		/// </summary>
		private void ApplyAttributes(EntryHeader attributes, int[] status, string path) {
			if (GetEncryptionList()) {
				try {
					string localPath = GetRootedPath(path);
					FileOps.SetModifiedTime(localPath, attributes);
				} catch (ArchiveException e) {
					status[0] = 2;
					HandleError(e);
				} catch (Exception e) {
					status[0] = 4;
					string message = e.Message;
					HandleError(new ArchiveException(2003, message));
				}
			}
		}
		/// <summary>
		/// Resolves, asks the before-notification, creates the local directory when a local root is
		/// set, applies the requested attributes, and then raises the after-notification.
		/// </summary>
		public void CreateDirectory(string path, EntryHeader attributes, int[] status) {
			string requested = path;
			path = ResolvePath(requested);
			if (path == null) {
				DenyOutsideHome(requested, status);
				return;
			}
			NotifyFileOpen(GetHostKeyList(), GetAuthMessage(), path, attributes, true, status);
			if (status[0] != 0) {
				return;
			}
			if (GetEncryptionList()) {
				try {
					string localPath = GetRootedPath(path);
					FileHandle directory = new FileHandle(localPath);
					if (!directory.MakeDirectory()) {
						status[0] = 4;
						SetErrorMessage("Cannot create directory \"" + path + "\".");
					}
					// The attributes are applied even when creation returned false, and
					// SetFileStat may overwrite the status 4 set above.
					SetFileStat(path, false, attributes, status);
				} catch (Exception e) {
					string message = "Could not create directory \"" + path + "\": " + ArchiveException.Describe(e);
					status[0] = 2;
					OnError(2002, message);
				}
			}
			NotifyFileOpen(GetHostKeyList(), GetAuthMessage(), path, attributes, false, status);
		}
		/// <summary>
		/// Resolves, asks the before-notification, deletes the local directory, and reports the
		/// result to the after-notification; a failed delete gives status 22.
		/// </summary>
		public void RemoveDirectory(string path, int[] status) {
			string requested = path;
			path = ResolvePath(requested);
			if (path == null) {
				DenyOutsideHome(requested, status);
				return;
			}
			NotifyFileAction(GetHostKeyList(), GetAuthMessage(), path, true, status);
			if (status[0] != 0) {
				return;
			}
			if (GetEncryptionList()) {
				try {
					string localPath = GetRootedPath(path);
					FileHandle directory = new FileHandle(localPath);
					if (!directory.Delete()) {
						status[0] = 22;
					}
				} catch (ArchiveException e) {
					status[0] = 2;
					HandleError(e);
				}
			}
			NotifyFileAction(GetHostKeyList(), GetAuthMessage(), path, false, status);
		}
		/// <summary>
		/// Builds a listing handle. Names are cleared before the before-notification, and a local
		/// root triggers a real directory read; otherwise the handle is marked dirty and the
		/// listing is left to the handlers.
		/// </summary>
		public void ListDirectory(string path, string[] handle, int[] status) {
			try {
				string requested = path;
				path = ResolvePath(requested);
				if (path == null) {
					DenyOutsideHome(requested, status);
					return;
				}
				// Cleared here so names left over from an earlier listing are not taken as this
				// one's.
				SetAllowedPaths(EmptyNames);
				NotifyPathAction(GetHostKeyList(), GetAuthMessage(), path, true, status);
				if (status[0] != 0) {
					return;
				}
				ArchiveFile directory = new ArchiveFile(path, true);
				if (GetEncryptionList()) {
					string localPath = GetRootedPath(path);
					directory.SetDirectory(localPath);
					status[0] = directory.Extract(0, listAll ? 0 : 1, null, protocolVersion);
				} else {
					directory.MarkDirty();
				}
				// Reset right before the after-notification so only names set during it replace
				// the listing.
				listingNamesSet = false;
				NotifyPathAction(GetHostKeyList(), GetAuthMessage(), path, false, status);
				if (status[0] == 0) {
					// Handler-supplied names become the listing entries, and the handle is marked
					// dirty.
					if (listingNamesSet) {
						directory.SetEntryNames(GetCompressionAlgorithms());
						directory.MarkDirty();
					}
					RegisterHandle(directory);
					SetAllowedPaths(EmptyNames);
					handle[0] = directory.GetName();
				}
			} catch (ArchiveException e) {
				status[0] = 4;
				SetErrorMessage(e.GetMessage());
				OnError(e.GetCode(), e.GetMessage());
			} catch (Exception e) {
				string message = "Could not get directory listing: " + ArchiveException.Describe(e);
				status[0] = 4;
				SetErrorMessage(message);
				OnError(-1, message);
			}
		}
		/// <summary>
		/// Advances a listing handle by one entry under SyncRoot. A missing handle, or one where
		/// IsAppendMode is false, gives 9; no further entry gives 1; otherwise the entry's
		/// attributes are filled through GetFileAttributes.
		/// </summary>
		public void GetHandleAttributes(string handle, string[] name, EntryHeader attributes, int[] status) {
			lock (SyncRoot) {
				ArchiveFile directory = FindHandle(handle);
				if (directory == null || !directory.IsAppendMode()) {
					status[0] = 9;
					return;
				}
				if (directory.MoveNextEntry(name, attributes, followSymlinks)) {
					string path = FileOps.CombinePath(directory.GetPath(), name[0], true);
					GetFileAttributes(path, false, 0, attributes, status);
					NormalizeAttributes(attributes);
				} else {
					status[0] = 1;
				}
			}
		}
		/// <summary>
		/// Opens a file through the before-notification, the local open when a local root is set,
		/// and the after-notification, then registers the handle. Any failure closes the file, and
		/// a local file created by this attempt is deleted.
		/// </summary>
		public void OpenFileHandle(string path, int access, int flags, EntryHeader attributes, string[] handle, int[] status) {
			ArchiveFile file = null;
			bool existed = true;
			try {
				string requested = path;
				path = ResolvePath(requested);
				if (path == null) {
					DenyOutsideHome(requested, status);
					return;
				}
				NotifyOpenProgress(GetHostKeyList(), GetAuthMessage(), path, access, flags, attributes, handle, true, status);
				if (status[0] != 0) {
					return;
				}
				file = new ArchiveFile(path, false);
				if (GetEncryptionList()) {
					string localPath = GetRootedPath(path);
					file.SetDirectory(localPath);
					// Remembers whether the local file existed before opening, so cleanup deletes
					// only a file this call created.
					existed = new FileHandle(localPath).Exists();
					status[0] = file.Extract(access, flags, attributes, protocolVersion);
					if (status[0] == 0) {
						// A handle id chosen by the before-notification is kept; otherwise a new
						// one is drawn here so the after-notification sees it.
						if (StringHelper.IsNullOrEmpty(handle[0])) {
							handle[0] = NextHandleId();
						}
						file.SetName(handle[0]);
					}
				} else {
					file.MarkDirty();
				}
				NotifyOpenProgress(GetHostKeyList(), GetAuthMessage(), path, access, flags, attributes, handle, false, status);
				if (status[0] == 0) {
					if (!StringHelper.IsNullOrEmpty(handle[0])) {
						RegisterHandleAs(file, handle[0]);
					} else {
						RegisterHandle(file);
						handle[0] = file.GetName();
					}
				}
			} catch (ArchiveException e) {
				status[0] = 4;
				SetErrorMessage(e.GetMessage());
				OnError(e.GetCode(), e.GetMessage());
			} catch (Exception e) {
				string message = "Could not open file: " + ArchiveException.Describe(e);
				SetErrorMessage(message);
				status[0] = 4;
				OnError(-1, message);
			} finally {
				// Cleanup runs for refusals, open errors and exceptions alike, and its own errors
				// are ignored.
				if (status[0] != 0 && file != null) {
					try {
						file.Close();
						FileHandle localFile = new FileHandle(file.GetDirectory());
						if (!existed && localFile.Exists()) {
							localFile.Delete();
						}
					} catch (Exception) {
					}
				}
			}
		}
		/// <summary>
		/// Closes the file, applies any attributes stored by SetFileStat, removes the handle and
		/// raises the close notification; an unknown handle gives status 9.
		/// </summary>
		public void CloseHandle(string handle, int[] status) {
			lock (SyncRoot) {
				ArchiveFile file = FindHandle(handle);
				if (file == null) {
					status[0] = 9;
					return;
				}
				file.Close();
				// Attributes stored while the file was open are applied only now, after the close.
				EntryHeader attributes = file.GetEntry();
				if (attributes != null) {
					ApplyAttributes(attributes, status, file.GetPath());
				}
				RemoveHandle(file);
				NotifyEntryChange(GetHostKeyList(), GetAuthMessage(), file.GetPath(), file.GetName(), status);
			}
		}
		/// <summary>
		/// Reads from the local file unless the handle is dirty, then lets the read notification
		/// replace the data; the return value is the number of bytes placed in buffer. Status 1
		/// marks end of file.
		/// </summary>
		public int ReadFromHandle(string handle, long offset, int length, byte[] buffer, int[] status) {
			lock (SyncRoot) {
				// Reset first so a replacement made during the notification can be detected by
				// reference.
				transferData = ByteConstants.DefaultKey;
				ArchiveFile file = FindHandle(handle);
				if (file == null || file.IsAppendMode()) {
					status[0] = 9;
					return 0;
				}
				int count = 0;
				if (!file.IsDirty()) {
					if (!file.CanRead()) {
						status[0] = 9;
						return 0;
					}
					try {
						count = file.ReadAt(buffer, offset);
						if (count == 0) {
							status[0] = 1;
						} else {
							// Keeps a copy trimmed to the bytes read, so the reference compare
							// below sees only changes made by the notification.
							transferData = count == buffer.Length ? buffer : StringHelper.SubArray(buffer, 0, count);
						}
					} catch (IOException e) {
						string message = "Can't read from file \"" + file.GetPath() + "\": " + ArchiveException.Describe(e);
						OnError(305, message);
						status[0] = 4;
						SetErrorMessage(message);
					}
				}
				// When transferData changed during the notification, its contents replace the
				// buffer and its length becomes the count.
				byte[] previous = transferData;
				NotifyRead(GetHostKeyList(), GetAuthMessage(), handle, offset, length, status);
				if (previous != transferData) {
					count = transferData.Length;
					IoUtil.CopyRange(transferData, 0, buffer, 0, count);
				}
				return count;
			}
		}
		/// <summary>
		/// Exposes the incoming data as transferData, writes it at offset unless the handle is
		/// dirty, and raises before and after write notifications; a refused before-notification
		/// skips the write.
		/// </summary>
		public void WriteToHandle(string handle, byte[] data, long offset, int[] status) {
			lock (SyncRoot) {
				// Set before any checks so notifications during this call can see the data being
				// written.
				transferData = data;
				ArchiveFile file = FindHandle(handle);
				if (file == null || file.IsAppendMode()) {
					status[0] = 9;
					return;
				}
				if (!file.IsDirty()) {
					if (!file.CanWrite()) {
						status[0] = 9;
						return;
					}
					NotifyWrite(GetHostKeyList(), GetAuthMessage(), handle, offset, true, status);
					if (status[0] != 0) {
						return;
					}
					try {
						file.WriteAt(data, offset);
					} catch (IOException e) {
						string message = "Can't write to file \"" + file.GetPath() + "\": " + ArchiveException.Describe(e);
						OnError(304, message);
						status[0] = 4;
						SetErrorMessage(message);
					}
				}
				NotifyWrite(GetHostKeyList(), GetAuthMessage(), handle, offset, false, status);
			}
		}
		/// <summary>
		/// Both paths are resolved before either is checked, and the source's denial is reported
		/// first; the local rename happens only between the two notifications.
		/// </summary>
		public void RenameFile(string source, string target, int flags, int[] status) {
			string requestedSource = source;
			string requestedTarget = target;
			source = ResolvePath(source);
			target = ResolvePath(target);
			if (source == null) {
				DenyOutsideHome(requestedSource, status);
			} else if (target == null) {
				DenyOutsideHome(requestedTarget, status);
			} else {
				NotifyRename(GetHostKeyList(), GetAuthMessage(), source, target, flags, true, status);
				if (status[0] != 0) {
					return;
				}
				if (GetEncryptionList()) {
					try {
						string localSource = GetRootedPath(source);
						string localTarget = GetRootedPath(target);
						FileHandle sourceFile = new FileHandle(localSource);
						if (!sourceFile.RenameTo(new FileHandle(localTarget))) {
							status[0] = 4;
							SetErrorMessage("Cannot rename file \"" + source + "\" to \"" + target + "\".");
						}
					} catch (ArchiveException e) {
						status[0] = 2;
						HandleError(e);
					}
				}
				NotifyRename(GetHostKeyList(), GetAuthMessage(), source, target, flags, false, status);
			}
		}
		/// <summary>
		/// Resolves, asks the before-notification, deletes the local file and reports the result to
		/// the after-notification.
		/// </summary>
		public void RemoveFile(string path, int[] status) {
			string requested = path;
			path = ResolvePath(requested);
			if (path == null) {
				DenyOutsideHome(requested, status);
				return;
			}
			NotifyDelete(GetHostKeyList(), GetAuthMessage(), path, true, status);
			if (status[0] != 0) {
				return;
			}
			if (GetEncryptionList()) {
				try {
					string localPath = GetRootedPath(path);
					FileHandle file = new FileHandle(localPath);
					if (!file.Delete()) {
						// When the first delete fails and closing open handles is enabled, a
						// handle on the same local path is closed and the delete retried; success
						// resets status to 0.
						if (closeOpenHandlesOnDelete && HasOpenHandleForPath(localPath) && file.Delete()) {
							status[0] = 0;
						} else {
							status[0] = 4;
						}
					}
				} catch (ArchiveException e) {
					status[0] = 4;
					SetErrorMessage(e.GetMessage());
					HandleError(e);
				}
			}
			NotifyDelete(GetHostKeyList(), GetAuthMessage(), path, false, status);
		}
		/// <summary>
		/// Reports status 3, permission denied, and raises an error naming the requested path.
		/// </summary>
		private void DenyOutsideHome(string path, int[] status) {
			string message = "Could not execute the requested operation: RestrictUserToHomeDir is set to True and \"" + path + "\" is not in the home directory.";
			status[0] = 3;
			OnError(-1, message);
		}
		/// <summary>
		/// Each Notify method forwards its arguments to a server callback and does nothing when
		/// server is null, leaving the status unchanged.
		/// </summary>
		protected internal void NotifyDirectoryOpen(string connectionId, string user, string path, int control, string[] resolved, int[] status) {
			if (server != null) {
				server.ForwardDirectoryHandle(connectionId, user, path, control, resolved, status);
			}
		}
		protected internal void NotifyDirectoryRead(string connectionId, string user, string path, int flags, EntryHeader attributes, int[] status) {
			if (server != null) {
				server.ApplyFileAttributes(connectionId, user, path, flags, attributes, status);
			}
		}
		protected internal void NotifyFileStatus(string connectionId, string user, string path, EntryHeader attributes, bool before, int[] status) {
			if (server != null) {
				server.ForwardEntryAttributes(connectionId, user, path, attributes, before, status);
			}
		}
		protected internal void NotifyFileOpen(string connectionId, string user, string path, EntryHeader attributes, bool before, int[] status) {
			if (server != null) {
				server.ForwardFileAttributes(connectionId, user, path, attributes, before, status);
			}
		}
		protected internal void NotifyFileAction(string connectionId, string user, string path, bool before, int[] status) {
			if (server != null) {
				server.ForwardStatusQuery(connectionId, user, path, before, status);
			}
		}
		protected internal void NotifyPathAction(string connectionId, string user, string path, bool before, int[] status) {
			if (server != null) {
				server.ForwardFileOperation(connectionId, user, path, before, status);
			}
		}
		protected internal void NotifyOpenProgress(string connectionId, string user, string path, int access, int flags, EntryHeader attributes, string[] handle, bool before, int[] status) {
			if (server != null) {
				server.ForwardStatAttributes(connectionId, user, path, access, flags, attributes, handle, before, status);
			}
		}
		protected internal void NotifyEntryChange(string connectionId, string user, string path, string handle, int[] status) {
			if (server != null) {
				server.ForwardLinkOperation(connectionId, user, path, handle, status);
			}
		}
		protected internal void NotifyRead(string connectionId, string user, string handle, long offset, int length, int[] status) {
			if (server != null) {
				server.ForwardWriteRequest(connectionId, user, handle, offset, length, status);
			}
		}
		protected internal void NotifyWrite(string connectionId, string user, string handle, long offset, bool before, int[] status) {
			if (server != null) {
				server.ForwardOffsetRequest(connectionId, user, handle, offset, before, status);
			}
		}
		protected internal void NotifyRename(string connectionId, string user, string source, string target, int flags, bool before, int[] status) {
			if (server != null) {
				server.ForwardWriteData(connectionId, user, source, target, flags, before, status);
			}
		}
		protected internal void NotifyDelete(string connectionId, string user, string path, bool before, int[] status) {
			if (server != null) {
				server.ForwardStatusResponse(connectionId, user, path, before, status);
			}
		}
	}
}
