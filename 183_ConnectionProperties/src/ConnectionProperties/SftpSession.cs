/*
 * Serves the SFTP protocol over one SSH server connection: bytes arriving on the channel whose id
 * is kept in CurrentDirectory are split into length-prefixed packets, dispatched by type to a
 * handler, and answered with status, handle, name, attributes, data or extended replies. Each
 * handler reads its request fields and calls a worker method. The worker resolves the client path
 * against the root and home directories, gives the owning SftpHost a before callback that may
 * veto, touches the local filesystem only when a home directory is set, and calls the host again
 * afterwards. Results travel through one-element status, handle and name arrays, so both the
 * worker and the host can change them. Open files and directory listings are kept in a handle
 * table under SyncRoot, and packet dispatch and sending are each serialized through flags guarded
 * by that same lock.
 */
using System;
using System.Collections;

namespace ConnectionProperties
{
/// <summary>
/// Many accessors below read or write fields unrelated to their names. For example,
/// GetMacAlgorithms returns the authenticated user name, and GetSignatureAlgorithms reports whether
/// a home directory is set, which gates every filesystem step.
/// </summary>
internal sealed class SftpSession : SshServerConnection, ISftpHandler {
    /// <summary>
    /// Upper bound for the negotiated version, set through SetServiceIndex; HandleInit takes the
    /// smaller of this and the client's version.
    /// </summary>
    private int maxProtocolVersion;
    /// <summary>
    /// Version agreed in HandleInit. It decides which optional request fields are read (flags above
    /// 3, access from 5) and how names and attributes are written.
    /// </summary>
    private int protocolVersion;
    private SftpHost host = null;
    /// <summary>
    /// Holds the id of the channel that carries SFTP traffic: HandleChannelData compares it with
    /// channel.i(), GetCurrentEntry looks the channel up with it, and empty means no channel is
    /// bound.
    /// </summary>
    protected internal string CurrentDirectory = "";
    /// <summary>
    /// True while one thread is inside SendPacket's transmit step; guarded by SyncRoot so that
    /// replies never interleave on the channel.
    /// </summary>
    private bool sending = false;
    /// <summary>
    /// Incoming-packet parser state: the 4-byte length prefix is gathered here, then packetLength
    /// payload bytes go into packetBuffer. readState 0 means reading the prefix, and any other
    /// value means reading the payload.
    /// </summary>
    private byte[] lengthBytes = new byte[4];
    private int lengthBytesRead = 0;
    private int packetLength = 0;
    /// <summary>
    /// Starts at 4096 bytes and is replaced by a larger array when a packet needs it; it never
    /// shrinks.
    /// </summary>
    private byte[] packetBuffer = new byte[4096];
    private int packetBytesRead = 0;
    private int readState = 0;
    /// <summary>
    /// Set while a packet is being dispatched, so ProcessPacket handles one request at a time.
    /// </summary>
    private bool processing = false;
    private string languageTag = "";
    private string statusText = "";
    private string longName = "";
    /// <summary>
    /// Data of the current read or write; ReadFile compares the reference before and after the host
    /// callback to see whether it was replaced.
    /// </summary>
    private byte[] transferData = ConfigurableBase.EmptyBytes;
    /// <summary>
    /// Local base directory. When it is empty, GetSignatureAlgorithms is false and all disk access
    /// is skipped, leaving requests to the host callbacks.
    /// </summary>
    private string homeDirectory = "";
    /// <summary>
    /// Maps handle id strings to OpenHandle objects; shared by all handlers and touched under
    /// SyncRoot or through SystemUtil's synchronized accessors.
    /// </summary>
    private Hashtable handles = new Hashtable();
    /// <summary>
    /// Last issued numeric handle id; the first id handed out is "1".
    /// </summary>
    private int handleCounter = 0;
    private static string[] EmptyStrings = new string[0];
    private string[] extensions = EmptyStrings;
    /// <summary>
    /// Virtual root the client sees, set after authentication; relative client paths are joined to
    /// it.
    /// </summary>
    private string rootDirectory = "";
    private string userName = "";
    private string statusMessage = "";
    /// <summary>
    /// Reset by ListDirectory just before its after-callback, so a SetExtensions call made during
    /// that callback can be detected.
    /// </summary>
    private bool extensionsChanged = false;
    /// <summary>
    /// When true, paths outside the root are rejected by ResolveRelativePath or clamped by
    /// ResolveFullPath.
    /// </summary>
    private bool restrictToHome = false;
    private bool followSymlinks = true;
    private bool listingFlag = true;
    private bool allowRemoveOpenFiles = false;
    /// <summary>
    /// Largest number of entries HandleReadDir packs into one name reply.
    /// </summary>
    private int maxReadDirEntries = 200;
    /// <summary>
    /// The host field stays null when the owner is not an SftpHost. The Notify methods check for
    /// that, so requests then run without callbacks.
    /// </summary>
    internal SftpSession(object owner, System.Net.Sockets.Socket socket, string id) : base(owner, socket, id) {
		bool noHost = owner == null || !(owner is SftpHost);
		if (!noHost)
        {
			host = (SftpHost) owner;
		}
		K(100, 1);
	}
    
	public void SetServiceIndex(int version) {
		this.maxProtocolVersion = version;
	}
    
	/// <summary>
	/// Together with SetCompressionAlgorithms, this reads and assigns the bound SFTP channel id
	/// held in CurrentDirectory.
	/// </summary>
	public string GetServiceIndex() {
		string channelId = CurrentDirectory;
		return channelId;
	}
    
	public void SetCompressionAlgorithms(string channelId) {
		CurrentDirectory = channelId;
	}
    
	public void SetTargetHost(string text) {
		this.statusText = text;
	}
    
	/// <summary>
	/// Returns the same array passed to SetExtensions, not a copy; ListDirectory hands it to the
	/// directory handle when it changed.
	/// </summary>
	public string[] GetKeyExchangeAlgorithms() {
		string[] result = extensions;
		return result;
	}
    
	/// <summary>
	/// A null value is stored as the shared empty array, so readers never see null, and any call
	/// marks the extensions as changed.
	/// </summary>
	public void SetExtensions(string[] value) {
		extensionsChanged = true;
		extensions = value != null ? value : EmptyStrings;
	}
    
	/// <summary>
	/// Returns homeDirectory, which ResolveFullPath uses as the local base for every disk path.
	/// </summary>
	public string IsLogFileData() {
		string result = homeDirectory;
		return result;
	}
    
	/// <summary>
	/// Passes a non-empty path through FilePath's F(), then drops one trailing slash or backslash
	/// unless the result is a single character. For example, if F() yields "D:\share\" the stored
	/// value is "D:\share", while "/" stays "/". An empty path is stored unchanged and disables
	/// disk access. An IOException is rethrown wrapped in PgpException.
	/// </summary>
	public void SetHomeDirectory(string path) {
		FilePath file;
		bool empty = path.Length <= 0;
		if (!empty)
        {
			file = new FilePath(path);
			try
            {
				path = file.F();
				empty = !path.EndsWith("\\", StringComparison.Ordinal) && !path.EndsWith("/", StringComparison.Ordinal)
                    || !(path.Length > 1);  
				if (!empty) {
					path = StringUtil.wt(path, 0, path.Length - 1);  
				}
			} catch (System.IO.IOException ex) {
				throw new PgpException(ex);
            }
		}
		homeDirectory = path;
	}
    
	/// <summary>
	/// True exactly when a home directory is set; every filesystem branch in the workers is guarded
	/// by this.
	/// </summary>
	public bool GetSignatureAlgorithms() {
		bool result = homeDirectory.Length > 0;  
		return result;
	}
    
	/// <summary>
	/// restrictToHome is read here and written by SetReady.
	/// </summary>
	public bool GetPublicKeyAlgorithms() {
		bool result = restrictToHome;
		return result;
	}
    
	public void SetReady(bool value) {
		restrictToHome = value;
	}
    
	public bool GetFollowSymlinks() {
		bool result = this.followSymlinks;
		return result;
	}
    
	public void SetFollowSymlinks(bool value) {
		this.followSymlinks = value;
	}
    
	public string GetRootDirectory() {
		string result = rootDirectory;
		return result;
	}
    
	/// <summary>
	/// Joins the given path onto "/" with PathUtil.v; ReportAuthentication supplies the value
	/// chosen by the host.
	/// </summary>
	public void SetRootDirectory(string path) {
		rootDirectory = PathUtil.v("/", path, true);  
	}
    
	/// <summary>
	/// Increments the counter under SyncRoot and returns it as a string, so concurrent opens get
	/// distinct ids "1", "2" and so on. Monitor.Enter with the ref flag lets the finally block
	/// release the lock only if it was actually taken.
	/// </summary>
	private string NextHandleId() {
		bool locked = false;
		string id;
		object syncRoot = SyncRoot;
		try {
            System.Threading.Monitor.Enter(syncRoot, ref locked);
			id = "" + (handleCounter = handleCounter + 1);
		} finally {
			if (locked)
			{
				System.Threading.Monitor.Exit(syncRoot);
			}
		}
		return id;
	}
    
	/// <summary>
	/// Returns the authenticated user name; every host callback receives it as the user argument.
	/// </summary>
	public string GetMacAlgorithms() {
		string result = userName;
		return result;
	}
    
	public void SetUserName(string value) {
		userName = value;
	}
    
	/// <summary>
	/// longName holds a preformatted listing line for WriteName. StatEntry clears it before
	/// NotifyEntryAttributes, and SetMacAlgorithms is the only shown setter besides that reset.
	/// </summary>
	public string GetPendingPath() {
		string result = longName;
		return result;
	}
    
	public void SetMacAlgorithms(string value) {
		longName = value;
	}
    
	/// <summary>
	/// maxReadDirEntries is read here and written through SetStrictKexMode.
	/// </summary>
	public int GetKeepAliveInterval() {
		int result = maxReadDirEntries;
		return result;
	}
    
	public void SetStrictKexMode(int value) {
		maxReadDirEntries = value;
	}
    
	/// <summary>
	/// statusMessage is consumed by the next SendStatus, which falls back to a text derived from
	/// the code when it is empty.
	/// </summary>
	public string GetCompressionAlgorithms() {
		string result = this.statusMessage;
		return result;
	}
    
	public void SetStatusMessage(string value) {
		statusMessage = value;
	}
    
	public override bool IsAvailable() {
		bool result = host.Jr();
		return result;
	}
    
	/// <summary>
	/// Waits until no other send is in progress and IsTransportReady reports true, claims the
	/// sending flag, then transmits outside the lock. Before sending it calls y(0, g() - 4) on the
	/// packet, filling the field that CreatePacket reserved with tg(0). The finally block logs the
	/// packet, clears the flag and wakes all waiters even if the send throws.
	/// </summary>
	private void SendPacket(SshPacket packet) {
		lock (SyncRoot) {
			while (sending) {
				Jh();
			}

			// Always true here after the loop above; the readiness wait runs under the same lock.
			if (!sending) {
				while (!IsTransportReady()) {
					Jh();
				}
			}
            
			sending = true;
		}
        
		try {
			packet.y(0, packet.g() - 4);
			SendChannelDataWindowed(GetCurrentEntry(), packet.s(), 0, packet.g());
		} finally {
			LogPacket(packet, true);
			lock (SyncRoot) {
				sending = false;
				SystemUtil.PulseAll(SyncRoot);
			}
		}
	}
    
	/// <summary>
	/// Returns null when no SFTP channel id is bound; otherwise asks the host for the channel with
	/// that id.
	/// </summary>
	protected internal SshChannel GetCurrentEntry() {
		SshChannel channel;
		bool hasChannel = CurrentDirectory != null && CurrentDirectory.Length != 0;
		if (!hasChannel)
        {
			channel = null;
		} else {
			channel = host.cN(CurrentDirectory);
		}
		return channel;
	}
    
	/// <summary>
	/// Reads the type byte at absolute offset 0, independent of the read position, so it still
	/// works after handlers have consumed fields.
	/// </summary>
	protected internal byte ReadPacketType(SshPacket packet) {
		byte type = packet.D(0);
		return type;
	}
    
	/// <summary>
	/// Every outgoing packet starts with a tg(0) placeholder followed by the type byte; SendPacket
	/// fills the placeholder just before transmission.
	/// </summary>
	private SshPacket CreatePacket(byte type) {
		SshPacket packet = new SshPacket();
		packet.tg(0);
		packet.H(type);
		SshPacket result = packet;
		return result;
	}
    
	/// <summary>
	/// Walks the rest of the packet from D(), reading each 4-byte length to count the items without
	/// moving the read position, then reads that many UTF-8 strings. Example: remaining strings "a"
	/// and "bc" advance the position by 5 and then 6, giving a count of 2.
	/// </summary>
	private string[] ReadStringList(SshPacket packet) {
		int count = 0;
		int position = packet.D();
		
		while (position < packet.g()) {
			int length = packet.L(position);

			position += 4 + length;
			count++;
		}
		
		string[] items = new string[count];

		for(int index = 0; index < count; index ++) {
			items[index] = packet.tO("UTF-8");
		}
		
		string[] result = items;
		return result;
	}
    
	/// <summary>
	/// Builds a status reply with the request id, code, message and language tag. statusMessage is
	/// cleared after use, so a message set for one failure never reaches the next reply.
	/// </summary>
	private void SendStatus(int requestId, int code) {
        if ( statusMessage.Length == 0) {
            statusMessage = PathUtil.Q(code); 
        }

		SshPacket packet = CreatePacket((byte) 101);
		packet.tg(requestId);
		packet.tg(code);
		packet.T(statusMessage, "UTF-8");
		this.statusMessage = "";
		packet.tL(languageTag);
		SendPacket(packet);
	}
    
	/// <summary>
	/// Writes the file name, then a long listing line for protocol 3 and below, then the
	/// attributes. Without a supplied long name, the line is built from K() plus a link count of 1,
	/// Kn() and v() with "0" for empty, R(), the modification time and the name. With no
	/// attributes, the line is just the name.
	/// </summary>
	private void WriteName(SshPacket packet, FileAttributes attributes, string entryLongName, string name) {
		packet.T(name, "UTF-8");

		if (protocolVersion <= 3) {
			if (entryLongName.Length > 0) {
				packet.T(entryLongName, "UTF-8");
			} else {
                string format = "MMM d HH:mm", line = name;
				if (attributes != null) {
					line = attributes.K() + " 1";
					line = line + " " + (attributes.Kn().Length > 0 ? attributes.Kn() : "0");
					line = line + " " + (attributes.v().Length > 0 ? attributes.v() : "0");
					line = line + " " + attributes.R();
					// Kh() is converted through EpochTime.FromUnixMillis into ticks for DateTime.
					DateTime modified = new DateTime(EpochTime.FromUnixMillis(attributes.Kh()));
					DateTime now = DateTime.Now;
					long nowTicks = now.Ticks;
					// Ticks are 100 ns units, so dividing by 10000 gives the age in milliseconds,
					// and 15552000000 ms is 180 days. Example: with host.T() true, a file modified
					// 200 days ago or dated in the future is shown with "MMM dd yyyy", while one
					// modified 3 days ago keeps "MMM d HH:mm".
					long age = (nowTicks - modified.Ticks) / 10000;
					if (host != null && host.T() && (age < 0 || age > 15552000000))  {
						format = "MMM dd yyyy";
					}
                    string prefix = line;

                    string[] parts = new string[5];
                    parts[0] = prefix;
                    parts[1] = " ";
                    parts[2] = DateFormatter.O(new DateTime(EpochTime.FromUnixMillis(attributes.Kh())), format);
                    parts[3] = " ";
                    parts[4] = name;
					line = string.Concat( parts );
				}
				packet.T(line, "UTF-8");
			}
		}
		
		// Null attributes are written as a default FileAttributes, so every name entry still
		// carries an attributes block.
		attributes = attributes ?? new FileAttributes();  
		attributes.a(packet, protocolVersion);
	}
    
	/// <summary>
	/// Calls O(0x12BF) on the attributes. For protocol 3 and below, it then ORs one of three type
	/// bits into KQ() depending on whether O() returns 2, 1 or 3; other values leave the bits
	/// unchanged.
	/// </summary>
	private void AdjustPermissions(FileAttributes attributes) 
    {
		attributes.O(0x12BF);
		if (protocolVersion <= 3) {
			if (attributes.O() == 2) {
				attributes.OA(attributes.KQ() | 0x4000);
			}
			if (attributes.O() == 1) {
				attributes.OA(attributes.KQ() | 0x8000);
			}
			if (attributes.O() == 3) {
				attributes.OA(attributes.KQ() | 0xA000);
			}
		}
	}
    
	/// <summary>
	/// Logs only when the log level is above 1; above 2 the formatter is asked for more detail.
	/// </summary>
	public void LogPacket(SshPacket packet, bool outgoing) {
		if (GetLogLevel() > 1) {
			NotifyRequestFailure(GetLogLevel(), LogMessageFormatter.Q(packet, outgoing, GetLogLevel() > 2, base.IsLogFileData()), "Info");
        }
	}
    
	/// <summary>
	/// Spins with Jh() until it can take the processing flag under SyncRoot, so only one request is
	/// handled at a time even if the parser and end-of-data paths overlap. The finally block
	/// releases the flag even when a handler throws.
	/// </summary>
	protected internal void ProcessPacket(SshPacket packet) {
		while (true) {
			lock (SyncRoot) {
				if (!processing) {
					processing = true;
					break;
				}
			}
			Jh();
		}

		// Cleared per request so text set through SetTargetHost during an earlier request is not
		// carried over.
		statusText = "";
		try {
			LogPacket(packet, false);

			switch (ReadPacketType(packet)) {
            case 1:
            {
                HandleInit(packet);
            } break;
            case 16:
            {
                HandleRealPath(packet);
            } break;
            case 11:
            {
                HandleOpenDir(packet);
            } break;
            case 12:
            {
                HandleReadDir(packet);
            } break;
            case 4:
            {
                HandleClose(packet);
            } break;
            // Types 7, 8 and 17 share HandleStat, which treats type 8 as a handle lookup and the
            // others as paths.
            case 7:
            case 8:
            case 17:
            {
                HandleStat(packet);
            } break;
            case 13:
            {
                HandleRemove(packet);
            } break;
            case 18:
            {
                HandleRename(packet);
            } break;
            case 15:
            {
                HandleRmdir(packet);
            } break;
            case 14:
            {
                HandleMkdir(packet);
            } break;
            // Types 9 and 10 share HandleSetStat, where 10 means the target is a handle.
            case 9:
            case 10:
            {
                HandleSetStat(packet);
            } break;
            case 3:
            {
                HandleOpen(packet);
            } break;
            case 5:
            {
                HandleRead(packet);
            } break;
            case 6:
            {
                HandleWrite(packet);
            } break;
            case 200:
            {
                HandleCustomCheck(packet);
            } break;
            // Unknown types are logged and answered with status 8; packet.H() reads the request id
            // that follows the type byte.
            default:
            {
                LogInfo("Received unsupported SFTP packet type: " + ReadPacketType(packet) + ".");
                SendStatus(packet.H(), 8);
            } break;
			}
		} finally {
			lock (SyncRoot) {
				processing = false;
			}
		}
	}
    
	/// <summary>
	/// A version of 0 or below is raised to 1 before being capped by maxProtocolVersion; for
	/// example, a client offering 6 against a maximum of 4 settles on 4. Above version 3, when a
	/// host exists, the reply also carries a newline extension whose value comes from host.a().
	/// </summary>
	protected internal void HandleInit(SshPacket packet) {
		int version = packet.H();
		if (version <= 0) {
			version = 1;
        }
		protocolVersion = Math.Min(version, maxProtocolVersion);
		LogInfo("Negotiated SFTP protocol draft version: " + protocolVersion);

		packet = CreatePacket((byte) 2);
		packet.tg(protocolVersion);
		if (host != null && protocolVersion > 3) {
			packet.tL("newline");
			packet.tL(host.a());
		}
		SendPacket(packet);
	}
    
	/// <summary>
	/// The control byte defaults to 1 and the compose paths to none when the request ends after the
	/// path. After resolving, StatEntry fills the attributes. Only control 3 turns a failed stat
	/// into status 2; otherwise the name is returned even for paths that do not exist.
	/// </summary>
	protected internal void HandleRealPath(SshPacket packet) {
		int requestId = packet.H();
		string path = packet.tO("UTF-8");
		int control = 1;
		string[] composePaths = EmptyStrings;

		if (packet.L() > 0) {
			control = packet.O();
		}
		if (packet.L() > 0) {
			composePaths = ReadStringList(packet);
		}

		// One-element arrays act as out parameters shared with the worker and the host callbacks.
		int[] statusHolder = new int[1];
		int[] status = statusHolder;
		string[] resolvedHolder = new string[1];
        resolvedHolder[0] = "";
		string[] resolved = resolvedHolder;
		FileAttributes attributes = new FileAttributes();
		
		ResolveRealPath(path, control, composePaths, resolved, status);
        
		if (status[0] == 0) {
			StatEntry(resolved[0], false, 0, attributes, status);
            
			if (control == 3 && status[0] != 0) {
				SendStatus(requestId, 2);
			} else {
				SshPacket reply = CreatePacket((byte) 104);
				reply.tg(requestId);
				reply.tg(1);
				// longName may have been set during StatEntry's host callback.
				WriteName(reply, attributes, longName, resolved[0]);
				SendPacket(reply);
			}
		} else {
			SendStatus(requestId, status[0]);
		}
	}
    
	/// <summary>
	/// Returns the handle id chosen by ListDirectory, or its status code on failure.
	/// </summary>
	protected internal void HandleOpenDir(SshPacket packet) {
		int requestId = packet.H();
		string path = packet.tO("UTF-8");

		string[] handleId;
		int[] status; 
		
		string[] handleHolder = new string[1];
        handleHolder[0] = "";
        handleId = handleHolder;

		int[] statusHolder = new int[1];
        status = statusHolder;

		ListDirectory(path, handleId, status);
        
		if (status[0] == 0) {
			SshPacket reply = CreatePacket((byte) 102);
			reply.tg(requestId);
			reply.tL(handleId[0]);
			SendPacket(reply);
		} else {
			SendStatus(requestId, status[0]);
		}
	}
    
	/// <summary>
	/// Always answers with a status reply, which is 0 unless the lookup, attribute step or callback
	/// changed it.
	/// </summary>
	protected internal void HandleClose(SshPacket packet) {
		int requestId = packet.H();
		string handleId = packet.w();
		int[] status;
		int[] statusHolder = new int[1];
        status = statusHolder;

		CloseFile(handleId, status);
		SendStatus(requestId, status[0]);
	}
    
	/// <summary>
	/// Pulls entries one at a time through ApplyHandleAttributes until maxReadDirEntries is reached
	/// or the status becomes 1 or 9. Entries gathered before that are sent as one name reply; if
	/// none were gathered, the final status is sent instead. Example: with 3 entries left, count is
	/// 3, and the next request gets status 1.
	/// </summary>
	protected internal void HandleReadDir(SshPacket packet) {
		int requestId = packet.H();
		string handleId = packet.w();

		int[] statusHolder = new int[1];
        int[] status = statusHolder;

		string[] nameHolder = new string[1];
        nameHolder[0] = "";
        string[] name = nameHolder;

        FileAttributes[] attributes = new FileAttributes[maxReadDirEntries];
        string[] names = new string[maxReadDirEntries];
        string[] longNames = new string[maxReadDirEntries]; 

		// If the loop never breaks, all maxReadDirEntries slots are filled and count stays at the
		// maximum.
		int count = maxReadDirEntries;
		int index = 0;
		
		while (index < maxReadDirEntries) {
			attributes[index] = new FileAttributes();

			ApplyHandleAttributes(handleId, name, attributes[index], status);
			names[index] = name[0];
			longNames[index] = longName;
			// Other non-zero statuses do not end the loop, and the entry is still sent.
			if (status[0] == 1 || status[0] == 9) {
				count = index;
				break;
			}
			index++;
		}
		
		if (count > 0) {
			SshPacket reply = CreatePacket((byte) 104);
			reply.tg(requestId);
			reply.tg(count);
			index = 0;

            while (index < count) {
			    WriteName(reply, attributes[index], longNames[index], names[index]);
                index++;
			}
            SendPacket(reply);
		} else {
			SendStatus(requestId, status[0]);
		}
	}
    
	/// <summary>
	/// Version 3 and below have no flags field, so all bits (65535) are requested; later versions
	/// read the flags from the packet.
	/// </summary>
	protected internal void HandleStat(SshPacket packet) {
		int requestId = packet.H();
		string path = packet.tO("UTF-8");
		int flags = 65535;
		if (protocolVersion > 3) {
			flags = packet.H();
		}

		bool byHandle = ReadPacketType(packet) == 8; 
		int[] status = new int[1]; 
		FileAttributes attributes = new FileAttributes();

		StatEntry(path, byHandle, flags, attributes, status);
		if (status[0] == 0) {
			SshPacket reply = CreatePacket((byte) 105);
			reply.tg(requestId);
			attributes.a(reply, protocolVersion);
			SendPacket(reply);
		} else {
			SendStatus(requestId, status[0]);
		}
	}
    
	/// <summary>
	/// The attributes follow the path or handle and are parsed with the negotiated version's
	/// layout.
	/// </summary>
	protected internal void HandleSetStat(SshPacket packet) {
		int requestId = packet.H();
		string path = packet.tO("UTF-8");
		bool byHandle = ReadPacketType(packet) == 10;
		FileAttributes attributes = new FileAttributes(packet, protocolVersion);
		int[] status = new int[1];

		SetEntryAttributes(path, byHandle, attributes, status);
		SendStatus(requestId, status[0]);
	}
    
	protected internal void HandleMkdir(SshPacket packet) {
		int requestId = packet.H();
		string path = packet.tO("UTF-8");
		FileAttributes attributes = new FileAttributes(packet, protocolVersion);
		int[] status = new int[1];

		CreateDirectory(path, attributes, status);
		SendStatus(requestId, status[0]);
	}
    
	/// <summary>
	/// Flags exist only above version 3 and default to 0.
	/// </summary>
	protected internal void HandleRename(SshPacket packet) {
		int requestId = packet.H();
		string oldPath = packet.tO("UTF-8");
		string newPath = packet.tO("UTF-8");
		int flags = 0;
		if (protocolVersion > 3) {
			flags = packet.H();
		}

		int[] status = new int[1];

		RenameEntry(oldPath, newPath, flags, status);
		SendStatus(requestId, status[0]);
	}
    
	protected internal void HandleRemove(SshPacket packet) {
		int requestId = packet.H();
		string path = packet.tO("UTF-8");
		int[] status = new int[1];

		RemoveFile(path, status);
		SendStatus(requestId, status[0]);
	}
    
	protected internal void HandleRmdir(SshPacket packet) {
		int requestId = packet.H();
		string path = packet.tO("UTF-8");
		int[] status = new int[1];

		RemoveDirectory(path, status);
		SendStatus(requestId, status[0]);
	}
    
	/// <summary>
	/// Version 5 and later send an access mask before the flags; earlier versions leave access at
	/// 0.
	/// </summary>
	protected internal void HandleOpen(SshPacket packet) {
		int requestId = packet.H();
		string path = packet.tO("UTF-8");
		int access = 0;
		if (protocolVersion >= 5) {
			access = packet.H();
		}

		int flags = packet.H();
		FileAttributes attributes = new FileAttributes(packet, protocolVersion);

		int[] status = new int[1];

		string[] handleId = new string[1];
        handleId[0] = "";

		OpenFile(path, access, flags, attributes, handleId, status);
		if (status[0] == 0) {
			SshPacket reply = CreatePacket((byte) 102);
			reply.tg(requestId);
			reply.tL(handleId[0]);
			SendPacket(reply);
		} else {
			SendStatus(requestId, status[0]);
		}
	}
    
	/// <summary>
	/// A negative length is answered with status 5 before any buffer is allocated.
	/// </summary>
	protected internal void HandleRead(SshPacket packet) {
		int requestId = packet.H();
		string handleId = packet.w();
		long offset = packet.c();
		int length = packet.H();

		if (length < 0) {
			SendStatus(requestId, 5);
			return;
		}
		// With a home directory set and a handle for which a() is false with a non-empty N() path,
		// the length is cut to the bytes left after offset. Example: a 100-byte file read at
		// offset 90 with length 32768 allocates 10 bytes, and an offset past the end gives 0. A
		// negative offset counts as 0 here.
		if (GetSignatureAlgorithms()) {
			OpenHandle target = FindHandle(handleId);
			if (target != null && !target.a() && !StringUtil.qR(target.N())) {
				FilePath file = new FilePath(target.N());
				if (file.L()) {
					long available = Math.Max(0L, file.T() - Math.Max(0L, offset));
					if (length > available) {
						length = (int) available;
					}
				}
			}
		}

		int[] status = new int[1];

		byte[] buffer = new byte[length];
		// read may be smaller than length; only the first read bytes are sent.
		int read = ReadFile(handleId, offset, length, buffer, status);
		if (status[0] == 0) {
			SshPacket reply = CreatePacket((byte) 103);
			reply.tg(requestId);
			reply.E(buffer, 0, read);
			SendPacket(reply);
		} else {
			SendStatus(requestId, status[0]);
		}
	}
    
	/// <summary>
	/// The data follows the handle and offset in the packet, and the reply is always a status.
	/// </summary>
	protected internal void HandleWrite(SshPacket packet) {
		int requestId = packet.H();
		string handleId = packet.w();
		long offset = packet.c();
		byte[] data = packet.R();
		int[] status = new int[1];

		WriteFile(handleId, data, offset, status);
		SendStatus(requestId, status[0]);
	}
    
	/// <summary>
	/// Serves four hash extensions. The handle variants take an open handle, and the others take a
	/// path resolved with ResolveFullPath. The md5 variants use md5 with a quick check, while the
	/// check-file variants pick an algorithm from the client's list and hash in blocks. Any other
	/// extension name gets status 8.
	/// </summary>
	protected internal void HandleCustomCheck(SshPacket packet) {
		int requestId = packet.H();
		string extension = packet.w();
		SshPacket reply = null;
		if (extension.Equals("check-file-handle") || extension.Equals("check-file-name") || extension.Equals("md5-hash-handle") || extension.Equals("md5-hash")) {
			string algorithm = "";
			string target = packet.w();
			string path = "";

			bool isMd5 = extension.Equals("md5-hash-handle") || extension.Equals("md5-hash");
			bool byHandle = extension.Equals("check-file-handle") || extension.Equals("md5-hash-handle");
			long fileSize = 0;
			OpenHandle handle = null;
			if (byHandle) {
				handle = FindHandle(target);
				// Handle problems map to 9 for an unknown id, 24 when a() is true, and 8 when the
				// handle has no local path.
				if (handle == null) {
					SendStatus(requestId, 9);
					return;
				}
				if (handle.a()) {
					SendStatus(requestId, 24);
					return;
				}
				path = handle.N();
				if (StringUtil.qR(path)) {
					SendStatus(requestId, 8);
					return;
				}
				fileSize = new FilePath(path).T();
			} else {
				path = ResolveFullPath(target);
				FilePath file = new FilePath(path);
				// Path checks give 24 when GN() is true and 10 when L() is false.
				if (file.GN()) {
					SendStatus(requestId, 24);
					return;
				}
				if (!file.L()) {
					SendStatus(requestId, 10);
					return;
				}
				fileSize = file.T();
			}
			if (isMd5) {
				algorithm = "md5";
			} else {
				// The first proposed name found anywhere in the supported list by IndexOf is
				// chosen, so the client's order decides.
				string[] proposed = StringUtil.Dm(packet.w(), ",");
				int index = 0;

				while (index < proposed.Length) {
					if ("sha256,sha224,sha384,sha512,sha1,md5".IndexOf(proposed[index], StringComparison.Ordinal) >= 0) {
						algorithm = proposed[index];
						break;
					}
					index++;
				}
			}
			if (algorithm.Length == 0) {
				statusMessage = "Unsupported hash algorithms proposed. Supported hash algorithms: sha256,sha224,sha384,sha512,sha1,md5";

				SendStatus(requestId, 4);
				return;
			}
			long offset = packet.c();
			long length = packet.c();
			// A length of 0 means up to the end of the file. Example: with size 5000 and offset
			// 1000, length 0 hashes 4000 bytes, while length 4500 exceeds the size and fails with
			// status 4.
			if (length == 0) {
				length = fileSize - offset;
			}
			if (offset + length > fileSize) {
				statusMessage = "Hash data more than file size.";

				SendStatus(requestId, 4);
				return;
			}
			ByteBuffer hashes = new ByteBuffer();
			if (isMd5) {
				string quickCheckHash = packet.w();
				// An empty file cannot pass the quick check and gets status 8.
				if (fileSize == 0) {
					SendStatus(requestId, 8);
					return;
				}
				// The client's quick-check hash must match the md5 of the first min(size, 2048)
				// bytes; on a mismatch the reply carries an empty hash rather than an error.
				// Exceptions while hashing are swallowed, so a failure also yields an empty or
				// partial result.
				int quickCheckLength = fileSize < 2048 ? (int) fileSize : 2048;
				try {
					hashes.Append(PathUtil.K(path, 0, quickCheckLength, algorithm));
				} catch (Exception) {
				}
				if (quickCheckHash.Equals(hashes.ToText())) {
					try {
						hashes.AssignAll(PathUtil.K(path, offset, length, algorithm));
					} catch (Exception) {
					}
				} else {
					hashes.Reset();
                }
				
				reply = CreatePacket((byte) 201);
				reply.tg(requestId);
				reply.tL("md5-hash");
				reply.tL(hashes.ToText());
			} else {
				int blockSize = packet.H();
				try {
					// blockCount is length divided by blockSize rounded up, and a block size of 0
					// hashes the whole range as one block. Example: length 10000 with blockSize
					// 4096 gives blocks of 4096, 4096 and 1808 bytes, with each hash appended in
					// order.
					int blockCount = blockSize == 0 ? 1 : (int) ((length + blockSize - 1) / blockSize);
					for (int block = 0; block < blockCount; block++) {
						if (block == blockCount - 1) {
							hashes.Append(PathUtil.K(path, offset + (long) block * blockSize, length - (long) block * blockSize, algorithm));
						} else {
							hashes.Append(PathUtil.K(path, offset + (long) block * blockSize, blockSize, algorithm));
                        }
					}
				} catch (Exception) {
				}
				reply = CreatePacket((byte) 201);
				reply.tg(requestId);
				reply.tL(algorithm);
				reply.O(hashes.ToArray());
			}
		} else {
			SendStatus(requestId, 8);
            return;
        }
		
		SendPacket(reply);
	}
    
	/// <summary>
	/// With no SFTP channel id bound, the base class creates the channel. Otherwise an
	/// SftpFileChannel is configured with D(4096), the maximum protocol version and a value derived
	/// from host.a().
	/// </summary>
	protected internal override SshChannel CreateChannelObject(SshSession session, string channelType, string channelName) {
		if (StringUtil.qR(CurrentDirectory)) {
			return base.CreateChannelObject(session, channelType, channelName);
		}
		SftpFileChannel channel = new SftpFileChannel(session, channelType, channelName);
		channel.D(4096);
		channel.F(maxProtocolVersion);
		channel.v(StringUtil.nF(host.a()));
		return channel;
	}
    
	/// <summary>
	/// Unbinds the SFTP channel id when StringUtil.DP matches it with the closing channel's i(), so
	/// later data is not routed to a closed channel.
	/// </summary>
	protected internal override void OnChannelClosed(SshChannel channel) {
		if (StringUtil.DP(CurrentDirectory, channel.i())) {
			CurrentDirectory = "";
        }
		base.OnChannelClosed(channel);
	}
    
	/// <summary>
	/// Only data on the bound channel enters the SFTP parser; data for other channels goes to the
	/// base connection.
	/// </summary>
	protected internal override void HandleChannelData(SshChannel channel, SshPacket packet) {
		if (CurrentDirectory.Equals(channel.i())) {
			SendRawData(packet.R());
			return;
		}
		base.HandleChannelData(channel, packet);
	}
    
	/// <summary>
	/// Copies at most what remains in source after sourceIndex and returns the number copied, which
	/// callers add to their read position.
	/// </summary>
	private int CopyAvailable(byte[] source, int sourceIndex, byte[] destination, int destinationIndex, int count) {
		count = Math.Min(source.Length - sourceIndex, count);
		IoUtil.CopyArray(source, sourceIndex, destination, destinationIndex, count);
		return count;
	}
    
	protected internal void SendRawData(byte[] data) {
		ProcessIncomingBytes(data);
	}
    
	/// <summary>
	/// Runs at end of channel data. If more than 21 bytes of an unfinished packet are buffered and
	/// its type byte is 6, which ProcessPacket routes to HandleWrite, a packet is built over only
	/// the received bytes. Its request id, handle and offset are read past, y and s are applied,
	/// and it is dispatched as a write.
	/// </summary>
	protected internal void GetKeepAliveCountMax() {
        if ( packetBytesRead > 21) {
		    SshPacket packet = new SshPacket(packetBuffer, 0, packetBytesRead);

		    byte type = packet.O();
		    
            if (type == 6) {
			    packet.H();
                packet.w();
                packet.c();
                
                packet.y(packet.D(), packetBytesRead - packet.D() - 4);
                packet.s(1);
                
                ProcessPacket(packet);

            }
        }
	}

	/// <summary>
	/// Splits a stream chunk into packets with a two-state machine whose state survives across
	/// calls, so a prefix or payload split over several chunks is reassembled. Example: starting
	/// fresh, a 10-byte chunk whose first 4 bytes encode 5 fills the prefix and copies 5 payload
	/// bytes. It then dispatches that packet and keeps the last byte as the start of the next
	/// prefix.
	/// </summary>
	protected internal void ProcessIncomingBytes(byte[] data) {
		int remaining = data.Length;
		int position = 0;
		int count = 0;

		while (remaining > 0) {
			switch (readState) {
            case 0:
            {
                count = Math.Min(remaining, 4 - lengthBytesRead);
                position += CopyAvailable(data, position, lengthBytes, lengthBytesRead, count);
                lengthBytesRead += count;
                remaining -= count;

			    if (lengthBytesRead >= 4) {
				    // packetBuffer is reallocated only when the packet is larger than it; smaller
				    // packets reuse the existing array.
				    packetLength = StringUtil.Dk(lengthBytes, 0);
				    if (packetLength > packetBuffer.Length) {
					    packetBuffer = new byte[packetLength];
					}
				    
                    packetBytesRead = 0;
				    readState = 1;
			    }
            } break;
            default:
            {
                count = Math.Min(remaining, packetLength - packetBytesRead);
                position += CopyAvailable(data, position, packetBuffer, packetBytesRead, count);
                packetBytesRead += count;
                remaining -= count;
                
                if (packetBytesRead == packetLength) {
				    // The packet wraps packetBuffer itself. O() consumes the leading byte, the
				    // same call GetKeepAliveCountMax uses to read the type, so handlers start at
				    // the request id.
				    SshPacket packet = new SshPacket(packetBuffer, 0, packetLength);
				    packet.O();

				    // State is reset before dispatch, so the next bytes of this chunk start a new
				    // length prefix.
				    lengthBytesRead = 0;
				    readState = 0;

				    ProcessPacket(packet);
                }

            } break;
			}
		}
	}
    
	/// <summary>
	/// Assigns the next numeric id and stores the handle under it while holding SyncRoot.
	/// </summary>
	private void RegisterHandle(OpenHandle handle) {
		lock (SyncRoot) {
			handle.j(NextHandleId());
			SystemUtil.SyncSet(handles, handle.R(), handle);
		}
	}
    
	/// <summary>
	/// Used when OpenFile already has an id, possibly one the host put into handleId.
	/// </summary>
	private void RegisterHandle(OpenHandle handle, string id) {
		lock (SyncRoot) {
			handle.j(id);
			SystemUtil.SyncSet(handles, handle.R(), handle); 
		}
	}
    
	/// <summary>
	/// Returns null for unknown ids; callers turn that into status 9.
	/// </summary>
	protected internal OpenHandle FindHandle(string id) {
		OpenHandle handle = (OpenHandle) SystemUtil.SyncGet(handles, id);
		return handle;
	}
    
	/// <summary>
	/// Looks for a handle whose N() equals the local path. On a match it calls y() on that handle
	/// and reports true, or false if y() throws. RemoveFile uses it before retrying a delete.
	/// </summary>
	public bool HasOpenHandleFor(string path) {
		IEnumerator keys = SystemUtil.GetDictionaryEnumerator(handles);
		while (keys.MoveNext()) {
			object key = keys.Current;
			OpenHandle handle = (OpenHandle) SystemUtil.SyncGet(handles, key);
			if (handle.N().Equals(path)) {
				try {
					handle.y();
					return true;
				} catch (Exception) {
					return false;
				}
            }
        }
		return false;
	}
    
	/// <summary>
	/// Does not take SyncRoot itself; CloseFile calls it while holding the lock.
	/// </summary>
	private void UnregisterHandle(OpenHandle handle) {
		handles.Remove(handle.R());
	}
    
	/// <summary>
	/// Calls y() on every handle under SyncRoot. The first exception ends the loop, and the table
	/// is cleared either way.
	/// </summary>
	private void CloseAllHandles() {
        lock (SyncRoot)
        {
		    IEnumerator keys = SystemUtil.GetDictionaryEnumerator(handles);
        
		    try {
			    while (keys.MoveNext())
                {
				    string key = (string) keys.Current;
				    OpenHandle handle = (OpenHandle) SystemUtil.SyncGet(handles, key);
				    handle.y();
			    }
		    } catch (Exception) {
		    }
		
            handles.Clear();
        }
        
	}
    
	/// <summary>
	/// Joins paths that PathUtil.v does not accept on their own onto the root. It then returns null
	/// when the restriction is on and PathUtil.c flags the path against the root, and otherwise
	/// PathUtil.w's form of the path. Every worker treats null as outside the home area and calls
	/// RejectOutsideHome.
	/// </summary>
	protected internal string ResolveRelativePath(string path) {
		string result;
		if (!PathUtil.v(path)) {
			path = PathUtil.v(GetRootDirectory(), path, true);
        }
		if (restrictToHome && PathUtil.c(path, GetRootDirectory())) {
			result = null;
        } else {
			result = PathUtil.w(path);
		}
		return result;
	}
    
	/// <summary>
	/// Joins paths the same way as ResolveRelativePath, but a flagged path is replaced by the root
	/// instead of rejected. The result is combined with the home directory through PathUtil.x to
	/// form the local path for disk access.
	/// </summary>
	protected internal string ResolveFullPath(string path) {
		string result;
		if (!PathUtil.v(path)) {
			path = PathUtil.v(GetRootDirectory(), path, true);
        }

		if (restrictToHome && PathUtil.c(path, GetRootDirectory()))
        {
			path = GetRootDirectory();
        }
		result = PathUtil.x(IsLogFileData(), path);
        
        return result;
	}
    
	/// <summary>
	/// Errors go to the host's pI with the connection id and the exception's w() and N(); without a
	/// host they are dropped.
	/// </summary>
	public override void ReportError(PgpException error) {
		if (host != null) {
			var connectionId = GetConnectionId();
			var code = error.w();
			var message = error.N(); 
			host.pI(connectionId, code, message);
		}
	}
    
	/// <summary>
	/// Dispatches any buffered partial write before the base class handles end of data.
	/// </summary>
	protected internal override void OnChannelEndOfData(SshChannel channel) {
		GetKeepAliveCountMax();
		base.OnChannelEndOfData(channel);
	}
    
	/// <summary>
	/// All open handles are closed before the base class reacts to the socket error.
	/// </summary>
	public override void OnSocketError(int code, string description) {
		this.CloseAllHandles();
		base.OnSocketError(code, description);
	}
    
	/// <summary>
	/// The host fills accept, partial, methods and root. When accept[0] is true, the root directory
	/// and user name are stored for this session. Without a host, accept keeps the caller's value
	/// and the root is built from an empty string.
	/// </summary>
	protected internal override void ReportAuthentication(string user, string method, string password, string keyAlgorithm, bool[] accept, bool[] partial, string[] methods, string key) {
        string[] root = new string[1] ; 
        root[0] = ""; 

        if (host != null) {
			host.B(GetConnectionId(), user, method, password, keyAlgorithm, accept, partial, methods, root, key);
		}
		if (accept[0]) {
			SetRootDirectory(root[0]);
			SetUserName(user);
		}
	}
    
	/// <summary>
	/// The client path is first combined with the compose paths through PathUtil.F, and a rejection
	/// reports the composed path. Otherwise resolved[0] holds the virtual path, which the host may
	/// still change along with the status.
	/// </summary>
	public void ResolveRealPath(string path, int control, string[] composePaths, string[] resolved, int[] status) {
		string composed = PathUtil.F(path, composePaths);
		path = ResolveRelativePath(composed);
		if (path == null) {
			RejectOutsideHome(composed, status);
		} else {
			resolved[0] = path;
			NotifyListing(GetConnectionId(), GetMacAlgorithms(), path, control, resolved, status);
		}
	}
    
	/// <summary>
	/// By handle, the path argument is a handle id and the handle's U() path is used, with status 9
	/// when unknown. With a home directory set, PathUtil.D reads attributes from disk, and a false
	/// result or PgpException gives status 2. The host callback then runs even after a failure and
	/// may overwrite attributes or status, and AdjustPermissions finishes the set.
	/// </summary>
	public void StatEntry(string path, bool byHandle, int flags, FileAttributes attributes, int[] status) {
		string resolved = null;
		if (byHandle) {
			OpenHandle handle = FindHandle(path);
			if (handle == null) {
				status[0] = 9;
				return;
			}
			resolved = handle.U();
		} else {
			resolved = ResolveRelativePath(path);
			if (resolved == null) {
				RejectOutsideHome(path, status);
				return;
			}
		}
		if (GetSignatureAlgorithms()) {
			try {
				string localPath = ResolveFullPath(resolved);
				if (!PathUtil.D(localPath, attributes, protocolVersion, followSymlinks)) {
					status[0] = 2;
                }
			} catch (PgpException ex) {
				status[0] = 2;
				ReportError(ex);
			}
		}
		longName = "";
		NotifyEntryAttributes(GetConnectionId(), GetMacAlgorithms(), resolved, flags, attributes, status);
		AdjustPermissions(attributes);
	}
    
	/// <summary>
	/// For a handle whose v() is false, the attributes are handed to handle.g and the method
	/// returns; CloseFile later applies whatever handle.K() returns. Otherwise the host is called
	/// before and after, and the change is made only when the before callback left status 0.
	/// </summary>
	public void SetEntryAttributes(string path, bool byHandle, FileAttributes attributes, int[] status) {
		string resolved = null;
		if (byHandle) {
			OpenHandle handle = FindHandle(path);
			if (handle == null) {
				status[0] = 9;
				return;
			}
			if (!handle.v()) {
				handle.g(attributes);
				return;
			}
			resolved = handle.U();
		} else {
			resolved = ResolveRelativePath(path);
			if (resolved == null) {
				RejectOutsideHome(path, status);
				return;
			}
		}
		NotifyFileAccess(GetConnectionId(), GetMacAlgorithms(), resolved, attributes, true, status);
		if (status[0] == 0) {
			ApplyAttributes(attributes, status, resolved);
			NotifyFileAccess(GetConnectionId(), GetMacAlgorithms(), resolved, attributes, false, status);
		}
	}
    
	/// <summary>
	/// Does nothing without a home directory. A PgpException gives status 2 and is reported; any
	/// other exception gives status 4 and is reported as PgpException 2003 with its message.
	/// </summary>
	private void ApplyAttributes(FileAttributes attributes, int[] status, string path) {
		if (GetSignatureAlgorithms()) {
			try {
				string localPath = ResolveFullPath(path);
				PathUtil.j(localPath, attributes);
			} catch (PgpException ex) {
				status[0] = 2;
				ReportError(ex);
			} catch (Exception ex) {
				status[0] = 4;
				string message = ex.Message;
				ReportError(new PgpException(2003, message));
			}
		}
	}
    
	/// <summary>
	/// A non-zero status from the before callback stops the operation. On disk, a false Gj() gives
	/// status 4 with a message, and any exception gives status 2. The after callback always runs
	/// once the before callback has passed.
	/// </summary>
	public void CreateDirectory(string path, FileAttributes attributes, int[] status) {
		string requested = path;
		path = ResolveRelativePath(requested);
		if (path == null) {
			RejectOutsideHome(requested, status);
		} else {
			NotifyFileChange(GetConnectionId(), GetMacAlgorithms(), path, attributes, true, status);
			if (status[0] != 0) {
				return;
            }
			if (GetSignatureAlgorithms()) {
				try {
					string localPath = ResolveFullPath(path);
					FilePath directory = new FilePath(localPath);
					if (!directory.Gj()) {
						status[0] = 4;
						SetTargetHost("Cannot create directory \"" + path + "\".");
					}
					// Runs even when creation failed; its callbacks see the status already set.
					SetEntryAttributes(path, false, attributes, status);
				} catch (Exception ex) {
					string message = "Could not create directory \"" + path + "\": " + PgpException.c(ex);
					status[0] = 2;
					NotifyStatus(2002, message);
				}
			}
			NotifyFileChange(GetConnectionId(), GetMacAlgorithms(), path, attributes, false, status);
		}
	}
    
	/// <summary>
	/// A false a() on the directory gives status 22; a PgpException gives 2 and is reported.
	/// </summary>
	public void RemoveDirectory(string path, int[] status) {
		string requested = path;
		path = ResolveRelativePath(requested);
		if (path == null) {
			RejectOutsideHome(requested, status);
		} else {
			NotifyDirectoryChange(GetConnectionId(), GetMacAlgorithms(), path, true, status);
			if (status[0] != 0) {
				return;
            }
			if (GetSignatureAlgorithms()) {
				try {
					string localPath = ResolveFullPath(path);
					FilePath directory = new FilePath(localPath);
					if (!directory.a()) {
						status[0] = 22;
					}
				} catch (PgpException ex) {
					status[0] = 2;
					ReportError(ex);
				}
			}
			NotifyDirectoryChange(GetConnectionId(), GetMacAlgorithms(), path, false, status);
		}
	}
    
	/// <summary>
	/// Clears stale extensions, lets the host veto, then opens a directory handle: on disk through
	/// handle.j with the local path, otherwise through handle.L(). If SetExtensions was called
	/// during the after callback, those entries go to the handle through E and L() runs again. Only
	/// a zero status registers the handle and returns its id.
	/// </summary>
	public void ListDirectory(string path, string[] handleId, int[] status) {
		try {
            string requested = path;
			path = ResolveRelativePath(requested);
			if (path == null) {
				RejectOutsideHome(requested, status);
				return;
			}
			SetExtensions(EmptyStrings);
			NotifyPathAccess(GetConnectionId(), GetMacAlgorithms(), path, true, status);
			if (status[0] != 0) {
				return;
            }
			OpenHandle handle = new OpenHandle(path, true);
			if (GetSignatureAlgorithms()) {
				string localPath = ResolveFullPath(path);
				handle.s(localPath);				
                // listingFlag is never changed in this class, so the second argument is always 0.
                status[0] = handle.j(0, listingFlag ? 0 : 1, null, protocolVersion);
			} else {
				handle.L();
			}
			extensionsChanged = false;
			NotifyPathAccess(GetConnectionId(), GetMacAlgorithms(), path, false, status);
			if (status[0] == 0) {
				if (extensionsChanged) {
					handle.E(this.GetKeyExchangeAlgorithms());
					handle.L();
				}
				RegisterHandle(handle);
				SetExtensions(EmptyStrings);
				handleId[0] = handle.R();
			}
		} catch (PgpException ex) {
			status[0] = 4;
			SetTargetHost(ex.N());
			NotifyStatus(ex.w(), ex.N());
		} catch (Exception ex) {
			string message = "Could not get directory listing: " + PgpException.c(ex);
			status[0] = 4;
			SetTargetHost(message);
			NotifyStatus(-1, message);
		}
	}
    
	/// <summary>
	/// Under SyncRoot, fetches the next entry of a listing handle; a missing handle or a false a()
	/// gives status 9, which ReadFile and WriteFile reverse by rejecting a() true. When M() yields
	/// an entry, its name is joined to the handle's U() path and stat'ed like a path request, host
	/// callback included. When M() returns false, status 1 ends the listing.
	/// </summary>
	public void ApplyHandleAttributes(string handleId, string[] name, FileAttributes attributes, int[] status) {
        lock (SyncRoot) {
            OpenHandle handle = FindHandle(handleId);
            if (handle == null || !handle.a()) {
                status[0] = 9;
                return;
            }

            if (handle.M(name, attributes, followSymlinks)) {
                string entryPath = PathUtil.v(handle.U(), name[0], true);
                StatEntry(entryPath, false, 0, attributes, status);
                AdjustPermissions(attributes);
            } else {
                status[0] = 1;
            }
        }
	}
    
	/// <summary>
	/// Resolves the path, lets the host veto, and opens the handle on disk through handle.j after
	/// recording whether the local file existed. A handle id the host placed in handleId is kept;
	/// otherwise a new numeric id is issued. After the after callback, a zero status registers the
	/// handle.
	/// </summary>
	public void OpenFile(string path, int access, int flags, FileAttributes attributes, string[] handleId, int[] status) {
		OpenHandle handle = null;
		bool existed = true;
		
		try {
			string requested = path;
			path = ResolveRelativePath(requested);
			if (path == null) {
				RejectOutsideHome(requested, status);
				return;
			}
			NotifyFileOpen(GetConnectionId(), GetMacAlgorithms(), path, access, flags, attributes, handleId, true, status);
			if (status[0] != 0) {
				return;
            }
			handle = new OpenHandle(path, false);
			if (GetSignatureAlgorithms()) {
				string localPath = ResolveFullPath(path);
				handle.s(localPath);
				existed = new FilePath(localPath).L();
				status[0] = handle.j(access, flags, attributes, protocolVersion);
				if (status[0] == 0) {
					if (StringUtil.qR(handleId[0])) {
						handleId[0] = NextHandleId();
                    }
					handle.j(handleId[0]);
				}
			} else {
				handle.L();
			}
			NotifyFileOpen(GetConnectionId(), GetMacAlgorithms(), path, access, flags, attributes, handleId, false, status);
			if (status[0] == 0) {
				if (!StringUtil.qR(handleId[0])) {
					RegisterHandle(handle, handleId[0]);
				} else {
					RegisterHandle(handle);
					handleId[0] = handle.R();
				}
			}
		} catch (PgpException ex) {
			status[0] = 4;
			SetTargetHost(ex.N());
			NotifyStatus(ex.w(), ex.N());
		} catch (Exception ex) {
			string message = "Could not open file: " + PgpException.c(ex);
			SetTargetHost(message);
			status[0] = 4;
			NotifyStatus(-1, message);
		} finally {
			// On any failure after the handle was created, the handle is closed with y(). A file
			// that did not exist before the open but exists now is deleted, so a failed open
			// leaves no new file. existed starts true, so nothing is deleted when disk access is
			// off.
			if (status[0] != 0 && handle != null) {
				try {
					handle.y();
					FilePath file = new FilePath(handle.N());
					if (!existed && file.L()) {
						file.a();
                    }
				} catch (Exception) {
				}
			}
		}
	}
    
	/// <summary>
	/// Under SyncRoot, closes the handle with y(), applies any attributes stored on it, drops it
	/// from the table, then reports through NotifyRename with its path and id. Unknown ids give
	/// status 9.
	/// </summary>
	public void CloseFile(string handleId, int[] status) {
		OpenHandle handle;
		FileAttributes attributes;
		
        lock (SyncRoot) {
            handle = FindHandle(handleId);
            if (handle == null) {
                status[0] = 9;
                return;
            }
            handle.y();
            attributes = handle.K();
            if (attributes != null) {
                ApplyAttributes(attributes, status, handle.U());
            }
            
            UnregisterHandle(handle);
            NotifyRename(GetConnectionId(), GetMacAlgorithms(), handle.U(), handle.R(), status); 
        }
	}
    
	/// <summary>
	/// Under SyncRoot; unknown ids and handles for which a() is true give status 9. When g() is
	/// false, the file is read through w at offset: M() false gives 9, zero bytes gives status 1,
	/// and the bytes read become transferData, trimmed by StringUtil.w when short. If transferData
	/// is a different array after NotifyRead, it is copied into buffer and its length becomes the
	/// result.
	/// </summary>
	public int ReadFile(string handleId, long offset, int length, byte[] buffer, int[] status) {
		int result;
		
        lock (SyncRoot) {
            transferData = ConfigurableBase.EmptyBytes;
            OpenHandle handle = FindHandle(handleId);
            if (handle == null || handle.a()) {
                status[0] = 9;
                return 0;
            }
            int read = 0;
            if (!handle.g()) {
                if (!handle.M()) {
                    status[0] = 9;
                    return 0;
                }
                try {
                    read = handle.w(buffer, offset);
                    if (read == 0) {
                        status[0] = 1;
                    } else {
                        if (read == buffer.Length) {
                            transferData = buffer;
                        } else {
                            transferData = StringUtil.w(buffer, 0, read);
                        }
                    }
                } catch (System.IO.IOException ex) {
                    string message = "Can't read from file \"" + handle.U() + "\": " + PgpException.c(ex);
                    NotifyStatus(305, message);
                    status[0] = 4;
                    SetTargetHost(message);
                }
            }
            var previous = transferData;
            NotifyRead(GetConnectionId(), GetMacAlgorithms(), handleId, offset, length, status);
            if (previous != transferData) {
                read = transferData.Length;
                IoUtil.CopyArray(transferData, 0, buffer, 0, read);
            }
            result = read; 
        }
		return result;
	}
    
	/// <summary>
	/// Under SyncRoot; unknown ids and handles for which a() is true give 9. When g() is false, Q()
	/// must be true and the before callback must leave 0 before c writes the data. The after
	/// callback runs whenever the handle checks passed, including after a failed write or when g()
	/// is true.
	/// </summary>
	public void WriteFile(string handleId, byte[] data, long offset, int[] status) {
		lock (SyncRoot) {
            transferData = data;
            OpenHandle handle = FindHandle(handleId);

            if (handle == null || handle.a()) {
                status[0] = 9;
                return;
            }

            if (!handle.g()) {
                if (!handle.Q()) {
                    status[0] = 9;
                    return;
                }
                NotifyWrite(GetConnectionId(), GetMacAlgorithms(), handleId, offset, true, status);
                if (status[0] != 0) {
                    return;
                }
                try {
                    handle.c(data, offset);
                } catch (System.IO.IOException ex) {
                    string message = "Can't write to file \"" + handle.U() + "\": " + PgpException.c(ex);
                    NotifyStatus(304, message);
                    status[0] = 4;
                    SetTargetHost(message);
                }
            }
            
            NotifyWrite(GetConnectionId(), GetMacAlgorithms(), handleId, offset, false, status);
		} 
	}
    
	/// <summary>
	/// Both paths are resolved before either is checked, and the old path is reported first if both
	/// are outside the area. On disk, a false E() gives status 4 and a PgpException gives 2.
	/// </summary>
	public void RenameEntry(string oldPath, string newPath, int flags, int[] status) {
		string requestedOld = oldPath;
		string requestedNew = newPath;
		oldPath = ResolveRelativePath(oldPath);
		newPath = ResolveRelativePath(newPath);
		if (oldPath == null) {
			RejectOutsideHome(requestedOld, status);
		} else {
			if (newPath == null) {
				RejectOutsideHome(requestedNew, status);
			} else {
				NotifyFileTransfer(GetConnectionId(), GetMacAlgorithms(), oldPath, newPath, flags, true, status);
				if (status[0] != 0) {
					return;
				}
				if (GetSignatureAlgorithms()) {
					try {
						string localOld = ResolveFullPath(oldPath);
						string localNew = ResolveFullPath(newPath);
						FilePath file = new FilePath(localOld);
						if (!file.E(new FilePath(localNew))) {
							status[0] = 4;
							SetTargetHost("Cannot rename file \"" + oldPath + "\" to \"" + newPath + "\".");
						}
					} catch (PgpException ex) {
						status[0] = 2;
						ReportError(ex);
					}
				}
				NotifyFileTransfer(GetConnectionId(), GetMacAlgorithms(), oldPath, newPath, flags, false, status);
			}
		}
	}
    
	/// <summary>
	/// On disk, a failed a() is retried only when allowRemoveOpenFiles is true and HasOpenHandleFor
	/// found and closed a handle on the path. That field is never set true here, so a failed delete
	/// gives status 4.
	/// </summary>
	public void RemoveFile(string path, int[] status) {
		string requested = path;
		path = ResolveRelativePath(requested);
		if (path == null) {
			RejectOutsideHome(requested, status);
		} else {
			NotifyFileRemoval(GetConnectionId(), GetMacAlgorithms(), path, true, status);
			if (status[0] != 0) {
				return;
            }
			if (GetSignatureAlgorithms()) {
				try {
					string localPath = ResolveFullPath(path);
					FilePath file = new FilePath(localPath);
					if (!file.a()) {
						if (allowRemoveOpenFiles && HasOpenHandleFor(localPath) && file.a()) {
							status[0] = 0;
						} else {
							status[0] = 4;
                        }
					}
				} catch (PgpException ex) {
					status[0] = 4;
					SetTargetHost(ex.N());
					ReportError(ex);
				}
			}
			NotifyFileRemoval(GetConnectionId(), GetMacAlgorithms(), path, false, status);
		}
	}
    
	/// <summary>
	/// Sets status 3 and reports the message with the client's original path.
	/// </summary>
	private void RejectOutsideHome(string path, int[] status) {
		string message = "Could not execute the requested operation: RestrictUserToHomeDir is set to True and \"" + path + "\" is not in the home directory.";
		status[0] = 3;
		NotifyStatus(-1, message);
	}
    
	/// <summary>
	/// Each Notify method forwards to the matching host callback only when a host exists; otherwise
	/// status, names and attributes stay as the worker set them.
	/// </summary>
	protected internal void NotifyListing(string connectionId, string user, string path, int control, string[] resolved, int[] status) {
		if (host != null) {
			host.U(connectionId, user, path, control, resolved, status);
		}
	}
    
	protected internal void NotifyEntryAttributes(string connectionId, string user, string path, int flags, FileAttributes attributes, int[] status) {
		if (host != null) {
			host.D(connectionId, user, path, flags, attributes, status);
		}
	}
    
	protected internal void NotifyFileAccess(string connectionId, string user, string path, FileAttributes attributes, bool before, int[] status) {
		if (host != null) {
			host.a(connectionId, user, path, attributes, before, status);
		}
	}
    
	protected internal void NotifyFileChange(string connectionId, string user, string path, FileAttributes attributes, bool before, int[] status) {
		if (host != null) {
			host.s(connectionId, user, path, attributes, before, status);
		}
	}
    
	protected internal void NotifyDirectoryChange(string connectionId, string user, string path, bool before, int[] status) {
		if (host != null) {
			host.K(connectionId, user, path, before, status);
		}
	}
    
	protected internal void NotifyPathAccess(string connectionId, string user, string path, bool before, int[] status) {
		if (host != null) {
			host.w(connectionId, user, path, before, status);
		}
	}
    
	protected internal void NotifyFileOpen(string connectionId, string user, string path, int access, int flags, FileAttributes attributes, string[] handleId, bool before, int[] status) {
		if (host != null) {
			host.M(connectionId, user, path, access, flags, attributes, handleId, before, status);
		}
	}
    
	/// <summary>
	/// Called by CloseFile after a handle is closed, with the handle's path and id.
	/// </summary>
	protected internal void NotifyRename(string connectionId, string user, string path, string handleId, int[] status) {
		if (host != null) {
			host.c(connectionId, user, path, handleId, status);
		}
	}
    
	/// <summary>
	/// Called by ReadFile after the disk read, with the requested offset and length.
	/// </summary>
	protected internal void NotifyRead(string connectionId, string user, string handleId, long offset, int length, int[] status) {
		if (host != null) {
			host.H(connectionId, user, handleId, offset, length, status);
		}
	}
    
	protected internal void NotifyWrite(string connectionId, string user, string handleId, long offset, bool before, int[] status) {
		if (host != null) {
			host.T(connectionId, user, handleId, offset, before, status);
		}
	}
    
	protected internal void NotifyFileTransfer(string connectionId, string user, string oldPath, string newPath, int flags, bool before, int[] status) {
		if (host != null) {
			host.y(connectionId, user, oldPath, newPath, flags, before, status);
		}
	}
    
	/// <summary>
	/// Uses the host's s overload without attributes; NotifyFileChange calls the one with
	/// attributes.
	/// </summary>
	protected internal void NotifyFileRemoval(string connectionId, string user, string path, bool before, int[] status) {
		if (host != null) {
			host.s(connectionId, user, path, before, status);
		}
	}
}
}
