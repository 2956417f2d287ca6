/*
 * Runs an SFTP client session over an SSH channel: it connects, negotiates the protocol version,
 * and then performs one numbered action at a time through RunAction (download, upload, listing,
 * mkdir, rename, attributes, hashing, copies). Every direct request goes out through WritePacket,
 * which writes the length and the next request id. SendRequest then waits in ReceiveResponse for
 * the oldest packet that OnDataReceived has reassembled into incomingPackets, and checks its id,
 * type and status. The asynchronous transfer loops keep several requests in flight per file and
 * match each reply to the transfer with the lowest outstanding id, while the synchronous loops
 * wait for each reply. Shared state such as currentAction, interruptRequested, sendingPacket and
 * the incoming queue is guarded by locking erc, and when useSftpChannel is set many operations are
 * handed to a SessionChannel built by EnsureSftpChannel instead.
 */
using System;
using System.Collections;
using System.Text;

namespace QueryRewriting
{
	/// <summary>
	/// Class to perform SFTP protocol functions.
	/// 
	/// <p><b>Note:</b> This class is part of the internal implementation of the
	/// adapter. This class and its methods are not supported for direct use and
	/// may be modified or removed at any point.
	/// </p>
	/// </summary>
	sealed class SftpSession:SessionBase, ISessionHost
	{
		/// <summary>
		/// Set only by the connect action, to the smaller of requestedProtocolVersion and the
		/// server's reply. Many request builders branch on it: version 4 and above adds an
		/// attribute mask to stat requests and uses handle-based set-stat, and below 3 read-link is
		/// refused.
		/// </summary>
		public int NegotiatedVersion = 0; // the negotiated protocol version
		
		// configuration variables
		private int requestedProtocolVersion = 3; // the client specified protocol version
		private int transferMode = 0; // transfer mode: binary (0) or ascii (1)
		/// <summary>
		/// Lets only one thread write a packet at a time; WritePacket sets and clears it while
		/// holding the erc lock.
		/// </summary>
		private bool sendingPacket = false; // a packet is being written to the channel
		private bool awaitingResponse = false; // waiting for an incoming packet
		/// <summary>
		/// Set by DisconnectSession and cleared at the start of every RunAction. The transfer loops
		/// read it to wind down their transfers, and CheckInterrupt turns it into error 301.
		/// </summary>
		private bool interruptRequested = false; // request to cancel all async transfers
		/// <summary>
		/// Holds the code of the last status reply read by ReceiveResponse. SendRequest zeroes it
		/// first, so ReadLink, ResolvePath and RemoteFileExists can test the accepted code the
		/// server just sent.
		/// </summary>
		private int statusCode = 0; // the SFTP status code
		private int responseRequestId = 0; // the SFTP response packet req id
		/// <summary>
		/// 0 when idle. RunAction refuses to start while it is non-zero, and OpenTransfer and the
		/// transfer loops branch on it: 3 is download, 4 and 5 are upload.
		/// </summary>
		private int currentAction = 0; // the worker action
		private SshChannel channel = null; // communications channel
		private bool resolveRemotePath = true; // resolve initial remote path flag
		private string remotePath = ""; // initial remote path (for quirky sftp servers)
		private string remoteFile = ""; // RemoteFile
		private string remoteTarget = ""; // dir path for ls, mkdir, or rmdir actions
		private string localFile = ""; // LocalFile
		private bool ignoreFileMaskCasing = true; // ignore casing when matching file masks
		/// <summary>
		/// When set, single-file downloads write to this stream instead of creating localFile;
		/// ResetState closes and clears it.
		/// </summary>
		private IDataStream downloadStream = null;
		private IDataStream uploadStream = null;
		private long startByte = 0L; // start byte counter
		private long transferredDataLimit = 0L; // size limit counter
		private int maxFileData = 0; // max local file data buffer length
		/// <summary>
		/// Collects the length prefix of an incoming packet, because the prefix may arrive split
		/// over several calls to OnDataReceived.
		/// </summary>
		private byte[] headerBuffer = null; // stores the length header of incoming packets
		private int headerBytesRead = 0; // number of sftp packet length bytes read
		private int packetLength = 0; // packet length byte count
		/// <summary>
		/// Reassembly buffer for the body of one incoming packet; SetMaxFileData sizes it and
		/// EnsurePacketCapacity grows it.
		/// </summary>
		private byte[] packetBuffer = null; // the input packet buffer
		private int packetBytesRead = 0; // the used space of the packet buffer
		/// <summary>
		/// Filled in arrival order by OnDataReceived and always taken from index 0 by
		/// ReceiveResponse, so replies are consumed oldest first.
		/// </summary>
		private EntryList incomingPackets = new EntryList(); // array of decoded incoming packets waiting to be handled
		/// <summary>
		/// 0 while the length prefix is being collected and 1 while the packet body is being
		/// collected.
		/// </summary>
		private int readState = 0; // incoming packet read state
		/// <summary>
		/// Incremented by WritePacket for every packet except init, and read right after writing as
		/// the id the reply must carry.
		/// </summary>
		private int nextRequestId = 0; // the next request ID
		/// <summary>
		/// Filled by OpenDirectory. CloseDirectory puts FipsMode.q back, and CloseRemoteHandle
		/// sends no close for that value.
		/// </summary>
		private byte[] directoryHandle = FipsMode.q;
		private FileAttributes fileAttributes = null; // file attributes
		private string fileTimeFormat = ""; // file time format
		private EntryList directoryEntries = new EntryList(); // remote file properties (DirectoryEntryInfo)
		private bool overwrite = false; // overwrite flag
		private bool allowBackslash = false; // allow '\' in remote file paths
		private bool asyncTransfer = true; // async transfer flag
		private bool preserveFileTime = false; // preserve file time flag
		private int maxOutstandingPackets = 8; // max number of sftp packets in transit (read/write packets)
		private IClientEvents events = null; // event queue
		private byte[] serverEol = FipsMode.a; // ServerEOL
		private byte[] localEol = FipsMode.eqw; // LocalEOL
		private bool realTimeUpload = false; // enable realtime upload for LocalFile
		private bool interruptCheck = true; // check interrupt flag for sending/receiving data
		private int realTimeUploadAgeLimit = 1; // realtimeUploadAge
		/// <summary>
		/// Read in pairs, remote path first and local path second. The loops take two entries at a
		/// time, so a lone trailing entry stays in the queue.
		/// </summary>
		private EntryList transferQueue = new EntryList(); // remote transfer queue (string) [remotefile,localfile...]
		/// <summary>
		/// Upper bound on how many queued transfers the loops keep open at once.
		/// </summary>
		private int simultaneousTransferLimit = 5; // the max simultaneous transfer limit
		/// <summary>
		/// Sent with realpath requests only when it is 2 or 3.
		/// </summary>
		private int realPathControlFlag = 1; // realpath control flag
		private int channelTimeout = 2000;
		private string[] ignoreEntries = new string[0]; // entries to be excluded from the directory listing
		private string fileMaskDelimiter = ""; // the file mask delimiter
		private string excludeFileMask = ""; // an exclude file mask
		private string sftpServerExec = ""; // sftp server executable location
		private long freeSpace = 0L; // free space
		private long totalSpace = 0L; // total space
		
		// working members
		private SessionChannel sftpChannel = null; // the sftp session
		/// <summary>
		/// When true, RunAction reports the worker's exception through OnError but does not rethrow
		/// it.
		/// </summary>
		private bool forceDisconnect = false; // force disconnect flag
		private bool getSymLinkAttrs = false; // gets the attributes from the symbolic link rather than the target file
		private bool autoReconnect = true; // reconnect when an action starts while disconnected
		private bool normalizeRemotePath = true; // add trailing slash to directory path
		private bool useSftpChannel = false; // use an SFTP channel for file transfers
		/// <summary>
		/// Holds the PgpException thrown by the current action. RunAction rethrows it after
		/// restoring state, unless forceDisconnect is set.
		/// </summary>
		private PgpException workerException = null; // the exception thrown by the worker method
		/// <summary>
		/// Serializes EnsureSftpChannel: a second caller loops on wh under the lock until the first
		/// caller has finished building the channel.
		/// </summary>
		private bool creatingChannel = false; // channel creation flag
		private bool useFxpStat = true; // if true use stat requests, otherwise read the directory to get file properties
		private bool useServerFileTime = false; // passed on when formatting file times
		private bool ignoreMkdirPathErrors = false; // ignore mkdir pathname errors
		private string copyDestination = ""; // remote path for copy data/file
		private long copyLength = 0L; // length (write len for the dest file)
		private long copyWriteOffset = 0L; // write offset of dest remote file for copy-data action
		/// <summary>
		/// Holds the attributes of the directory entry only while ListDirectory is handling that
		/// entry. The Attr* properties therefore return real values only during the entry event
		/// that FilterDirectoryEntry raises, and otherwise return "" or "-1".
		/// </summary>
		private FileAttributes currentAttributes = null; // actual remote file attributes

		/// <summary>
		/// Uses owner as the event sink when it implements IClientEvents, then sets every field to
		/// its default through ResetState before calling x(false). ResetState has to run before any
		/// data arrives, because it allocates the header and packet buffers that OnDataReceived
		/// fills.
		/// </summary>
		public SftpSession(Object owner, Object config):base(owner, config)
		{
			if (owner is IClientEvents)
			{
				this.events = (IClientEvents) owner;
			}
			ResetState();
			x(false);
		}
		
		/// <summary>
		/// Puts the configuration fields back to their defaults, closes any download or upload
		/// stream (discarding IOException from the close), and rebuilds the buffers. The null
		/// assignments earlier in the method are always replaced before it returns: headerBuffer
		/// becomes a new 4-byte array, and SetMaxFileData(32768) allocates a 33024-byte
		/// packetBuffer. The working members such as sftpChannel and useSftpChannel, and also
		/// excludeFileMask, sftpServerExec and channelTimeout, keep their values.
		/// </summary>
		private void  ResetState()
		{
			NegotiatedVersion = 0;
			requestedProtocolVersion = 3; // client specified protocol version
			transferMode = 0; // binary
			sendingPacket = false;
			awaitingResponse = false;
			interruptRequested = false;
			statusCode = 0;
			responseRequestId = 0;
			currentAction = 0;
			channel = null;
			resolveRemotePath = true; // resolve initial remote path
			remotePath = "";
			remoteFile = "";
			remoteTarget = "";
			localFile = "";
			ignoreFileMaskCasing = true;
			startByte = 0L;
			transferredDataLimit = 0L;
			maxFileData = 0;
			freeSpace = 0L;
			totalSpace = 0L;
			headerBuffer = null;
			headerBytesRead = 0;
			packetLength = 0;
			packetBuffer = null; // packet buffer
			packetBytesRead = 0;
			incomingPackets = new EntryList();
			readState = 0;
			nextRequestId = 0;
			directoryHandle = FipsMode.q;
			fileAttributes = null;
			fileTimeFormat = "";
			directoryEntries = new EntryList();
			overwrite = false;
			allowBackslash = false; // don't allow remote file names with backslashes
			asyncTransfer = true; // async transfers
			preserveFileTime = false; // don't preserve file time
			maxOutstandingPackets = 8; // max packets in transit
			serverEol = FipsMode.a;
			localEol = FipsMode.eqw;
			realTimeUpload = false; // no realtime upload
			interruptCheck = true;
			realTimeUploadAgeLimit = 1;
			transferQueue = new EntryList();
			simultaneousTransferLimit = 5; // max number of transfers to run at once
			realPathControlFlag = 1; // default
			ignoreEntries = new string[]{};
			fileMaskDelimiter = "";
			// Streams from an earlier transfer are closed so a reset never keeps them open. Close
			// errors are discarded so the reset always completes.
			if (downloadStream != null)
			{
				try
				{
					downloadStream.oDX();
				}
				catch (System.IO.IOException)
				{
				}
				downloadStream = null;
			}
			if (uploadStream != null)
			{
				try
				{
					uploadStream.oDX();
				}
				catch (System.IO.IOException)
				{
				}
				uploadStream = null;
			}
			// Must be exactly 4 bytes: OnDataReceived copies up to 4 - headerBytesRead bytes into
			// it and parses the length once it holds 4.
			headerBuffer = new byte[4];
			H(true);
			((ConnectionBase)this).d(true);
			// Also allocates packetBuffer; with 32768 the buffer is 33024 bytes.
			SetMaxFileData(32768);
			((FipsMode)this).c("UTF-8");
		}

		/// <summary>
		/// Re-points the event sink when the owner changes, before the base class handles the new
		/// owner.
		/// </summary>
		public override void jT(Object owner)
		{
			if (owner is IClientEvents)
			{
				this.events = (IClientEvents) owner;
			}
			base.jT(owner);
		}

		/// <summary>
		/// Public entry to RunAction; the reconnect inside RunAction also goes through here.
		/// </summary>
		public void  StartAction(int action)
		{
			RunAction(action);
		}
		
		public void  SetRemoteTarget(string target)
		{
			remoteTarget = target;
		}
		
		public void  SetIgnoreFileMaskCasing(bool value)
		{
			ignoreFileMaskCasing = value;
		}

		public bool GetIgnoreFileMaskCasing()
		{
			return this.ignoreFileMaskCasing;
		}
		
		/// <summary>
		/// Clamps the chunk size to the range 4096 to 131072. packetBuffer is sized 256 bytes above
		/// that chunk, but never below 32768. For example, 200000 becomes 131072 with a 131328-byte
		/// buffer, and 1000 becomes 4096 with a 32768-byte buffer. The buffer is replaced rather
		/// than resized, so any partly read packet body in it is lost.
		/// </summary>
		public void  SetMaxFileData(int size)
		{
			maxFileData = System.Math.Max(4096, System.Math.Min(size, 131072));
			int bufferSize = System.Math.Max(maxFileData + 256, 32768);
			packetBuffer = new byte[bufferSize];
		}

		public int GetMaxFileData()
		{
			return maxFileData;
		}

		/// <summary>
		/// The end-of-line sequences are kept as bytes and converted with ByteUtil.qV and
		/// ByteUtil.xq. The transfer loops use the byte forms when transferMode is 1.
		/// </summary>
		private string GetLocalEol()
		{
			string eol = ByteUtil.qV(localEol);
			return eol;
		}

		private void SetLocalEol(string eol)
		{
			localEol = ByteUtil.xq(eol);
		}
	
		private string GetServerEol()
		{
			string eol = ByteUtil.qV(serverEol);
			return eol;
		}

		private void SetServerEol(string eol)
		{
			serverEol = ByteUtil.xq(eol);
		}

		/// <summary>
		/// Only 0 (binary) and 1 (ASCII) are accepted; any other value throws 202 and leaves the
		/// mode unchanged. EnsureSftpChannel copies the value only when it builds a channel, so a
		/// later change does not reach an existing channel.
		/// </summary>
		public void SetTransferMode(int mode)
		{
			if (mode != 0 && mode != 1)
			{
				throw new PgpException(202, "TransferMode must be either tmBinary or tmASCII.");
			}
			transferMode = mode;
		}

		public int GetTransferMode()
		{
			return transferMode;
		}
		
		/// <summary>
		/// Unlike the other setters, this one also pushes the flag into an existing sftpChannel,
		/// because EnsureSftpChannel copies it only at creation.
		/// </summary>
		public void  SetOverwrite(bool value)
		{
			this.overwrite = value;
			if (sftpChannel != null)
			{
				sftpChannel.y(value);
			}
		}
		
		public void  SetLocalFile(string path)
		{
			localFile = path;
		}

		/// <summary>
		/// With useSftpChannel the name goes to sftpChannel, which must already exist; otherwise it
		/// is stored here. Either way the cached fileAttributes are dropped because they described
		/// the previous file.
		/// </summary>
		public void SetRemoteFile(string path)
		{
			if (useSftpChannel)
			{
				sftpChannel.A(path);
			}
			else
			{
				remoteFile = path;
			}
			fileAttributes = null;
		}
		
		public long GetStartByte()
		{
			return startByte;
		}
		
		/// <summary>
		/// Used once: each single-file transfer path sets it back to 0 after opening, so it never
		/// carries over to a later transfer.
		/// </summary>
		public void  SetStartByte(long value)
		{
			startByte = value;
		}
		
		public long GetTransferredDataLimit()
		{
			return transferredDataLimit;
		}
		
		/// <summary>
		/// Copied to each RemoteTransfer as lph. The download loops cut the chunk that would cross
		/// it; 0 means no limit.
		/// </summary>
		public void  SetTransferredDataLimit(long value)
		{
			transferredDataLimit = value;
		}
		
		/// <summary>
		/// Without sftpChannel, the target is stored and action 11 is run inside one erc lock, so
		/// no other thread can change remoteTarget between the two steps. RunAction takes the same
		/// lock again, which C# lock reentrancy allows.
		/// </summary>
		public void ChangeDirectory(string path)
		{
			if (useSftpChannel)
			{
				sftpChannel.dr(path);
			}
			else
			{
				lock(erc)
				{
					SetRemoteTarget(path);
					RunAction(11);
				}
			}
		}
		
		public void  SetResolveRemotePath(bool value)
		{
			resolveRemotePath = value;
		}
		
		public bool GetResolveRemotePath()
		{
			return resolveRemotePath;
		}
		
		/// <summary>
		/// The base state is reset before this class's own state.
		/// </summary>
		public override void  Reset()
		{
			base.Reset();
			ResetState();
		}
		
		/// <summary>
		/// Action 0 never runs a worker: RunAction turns it into a DisconnectSession call.
		/// </summary>
		public override void  ProcessPending()
		{
			RunAction(0);
		}
		
		/// <summary>
		/// With useSftpChannel, the base connection is opened, the old sftpChannel is dropped, a
		/// fresh one is built by EnsureSftpChannel, and sftpChannel.dr("") is called on it.
		/// Otherwise the connect action 1 runs, which opens the base connection itself.
		/// </summary>
		protected internal override void  OnOpen()
		{
			if (useSftpChannel)
			{
				base.OnOpen();
				wK();
				// Cleared so that EnsureSftpChannel builds a new channel instead of returning the
				// previous one.
				sftpChannel = null;
				EnsureSftpChannel();
				sftpChannel.dr("");
			}
			else
			{
				RunAction(1);
			}
		}
		
		/// <summary>
		/// Action 26 is exempt from RunAction's connection check, and it calls base.OnDisconnecting
		/// inside the worker, so logoff also gets the busy check and the state restore.
		/// </summary>
		public override void  OnDisconnecting()
		{
			Ea(1, "Starting SFTP logoff", "Info");
			RunAction(26);
		}
		
		/// <summary>
		/// Handles one named setting per call. In most branches, when property.x() is true the
		/// current value is returned as text; otherwise the new value is stored and the method
		/// returns "". Some names act in one direction only: ReadLink, SendSFTPPacket, CloseFile,
		/// SendFileData, CopyRemoteFile and CopyRemoteData act when x() is false, and
		/// NegotiatedProtocolVersion, CheckFileHash, FreeSpace, TotalSpace, GetSpaceInfo, OpenFile
		/// and the Attr* names act when it is true. The other direction falls through the remaining
		/// tests to base.SetSessionProperty.
		/// </summary>
		protected internal override string SetSessionProperty(ConfigSection property)
		{
			if (property.s("FileTimeFormat"))
			{
				if (property.x())
				{
					return this.fileTimeFormat;
				}
				this.fileTimeFormat = property.c();
			}
			else if (property.s("TransferMode"))
			{
				if (property.x())
				{
					return string.Concat((object) GetTransferMode());
				}
				SetTransferMode(property.H());
			}
			else if (property.s("DisableRealPath"))
			{
				if (property.x())
				{
					// The property is the inverse of resolveRemotePath, so both the read and the
					// write negate it.
					return string.Concat((object) !GetResolveRemotePath());
				}
				SetResolveRemotePath(!property.V());
			}
			else if (property.s("MaxFileData"))
			{
				if (property.x())
				{
					return string.Concat((object) GetMaxFileData());
				}
				// Goes through SetMaxFileData, so the value is clamped and packetBuffer is
				// reallocated.
				SetMaxFileData(property.H());
			}
			else if (property.s("ProtocolVersion"))
			{
				if (property.x())
				{
					return string.Concat((object) requestedProtocolVersion);
				}
				// Stored without a range check; the connect action sends it and keeps the smaller
				// of it and the server's version.
				requestedProtocolVersion = property.H();
			}
			else if (property.s("IgnoreFileMaskCasing"))
			{
				if (property.x())
				{
					return string.Concat((object) GetIgnoreFileMaskCasing());
				}
				SetIgnoreFileMaskCasing(property.V());
			}
			else if (property.s("StartByte"))
			{
				if (property.x())
				{
					return string.Concat((object) GetStartByte());
				}
				SetStartByte(property.A());
			}
			else if (property.s("TransferredDataLimit"))
			{
				if (property.x())
				{
					return string.Concat((object) GetTransferredDataLimit());
				}
				SetTransferredDataLimit(property.A());
			}
			else if (property.s("ResetRemotePath"))
			{
				if (property.x())
				{
					return remotePath;
				}
				SetRemotePath(property.c());
			}
			else if (property.s("LocalEOL"))
			{
				if (property.x())
				{
					return this.GetLocalEol() ?? "";
				}
				SetLocalEol(property.c());
			}
			else if (property.s("ServerEOL"))
			{
				if (property.x())
				{
					return GetServerEol() ?? "";
				}
				SetServerEol(property.c());
			}
			else if (property.s("RealTimeUpload"))
			{
				if (property.x())
				{
					return string.Concat((object) realTimeUpload);
				}
				realTimeUpload = property.V();
			}
			else if (property.s("CheckInterrupt"))
			{
				if (property.x())
				{
					return string.Concat((object) interruptCheck);
				}
				interruptCheck = property.V();
			}
			else if (property.s("RealTimeUploadAgeLimit"))
			{
				if (property.x())
				{
					return string.Concat((object)realTimeUploadAgeLimit);
				}
				realTimeUploadAgeLimit = property.H();
			}
			else if (property.s("IgnoreEntries"))
			{
				if (property.x())
				{
					return ByteUtil.Iz(ignoreEntries, ",");
				}
				// The stored entries are joined with commas when read back, and
				// FilterDirectoryEntry lower-cases each one before comparing.
				ignoreEntries = ByteUtil.x(property.c(), ",", true, false);
			}
			else if (property.s("SimultaneousTransferLimit"))
			{
				if (property.x())
				{
					return string.Concat((object) simultaneousTransferLimit);
				}
				simultaneousTransferLimit = property.H();
			}
			else if (property.s("NegotiatedProtocolVersion") && property.x())
			{
				// Read-only; a write to this name falls through the remaining tests.
				return string.Concat((object) NegotiatedVersion);
			}
			else if (property.s("RealPathControlFlag"))
			{
				if (property.x())
				{
					return string.Concat((object) realPathControlFlag);
				}
				realPathControlFlag = property.H();
			}
			else if (property.s("AllowBackslashInName"))
			{
				if (property.x())
				{
					return string.Concat((object) allowBackslash);
				}
				allowBackslash = property.V();
			}
			else if (property.s("ReadLink") && !property.x())
			{
				// Returns the link target from the server instead of the empty string.
				return ReadLink(property.c());
			}
			else if (property.s("SendSFTPPacket") && !property.x())
			{
				// Sends caller-built packet bytes through SendRawPacket and returns the reply as
				// text.
				return SendRawPacket(property.c());
			}
			else if (property.s("AsyncTransfer"))
			{
				if (property.x())
				{
					return string.Concat((object) asyncTransfer);
				}
				asyncTransfer = property.V();
			}
			else if (property.s("PreserveFileTime"))
			{
				if (property.x())
				{
					return string.Concat((object) preserveFileTime);
				}
				preserveFileTime = property.V();
			}
			else if (property.s("MaxOutstandingPackets"))
			{
				if (property.x())
				{
					return string.Concat((object) maxOutstandingPackets);
				}
				maxOutstandingPackets = property.H();
			}
			else if (property.s("FileMaskDelimiter"))
			{
				if (property.x())
				{
					return fileMaskDelimiter;
				}
				fileMaskDelimiter = property.t();
			}
			else if (property.s("ExcludeFileMask"))
			{
				if (property.x())
				{
					return excludeFileMask;
				}
				excludeFileMask = property.t();
			}
			else if (property.s("CheckFileHash") && property.x())
			{
				// A hash mismatch surfaces as the error 1109 that RunAction rethrows (unless
				// forceDisconnect is set), so "True" is returned only when the hashes matched.
				RunAction(15);
				return "True";
			}
			else if (property.s("FreeSpace") && property.x())
			{
				return string.Concat((object) freeSpace);
			}
			else if (property.s("TotalSpace") && property.x())
			{
				return string.Concat((object) totalSpace);
			}
			else if (property.s("GetSpaceInfo") && property.x())
			{
				// Fills freeSpace and totalSpace, which are read afterwards through FreeSpace and
				// TotalSpace. This branch itself returns the empty string.
				if (useSftpChannel)
				{
					sftpChannel.WH(false);
					freeSpace = sftpChannel.Il();
					totalSpace = sftpChannel.In();
				}
				else
				{
					RunAction(16);
				}
			}
			else if (property.s("GetSymLinkAttrs"))
			{
				if (property.x())
				{
					return string.Concat((object) getSymLinkAttrs);
				}
				// The cache is dropped only when the flag actually changes, because the cached
				// attributes were fetched under the old link setting.
				if (getSymLinkAttrs != property.V())
				{
					getSymLinkAttrs = property.V();
					fileAttributes = null;
				}
			}
			else if (property.s("NormalizeRemotePath"))
			{
				if (property.x())
				{
					return string.Concat((object) normalizeRemotePath);
				}
				normalizeRemotePath = property.V();
			}
			else if (property.s("AttrAccessTime") && property.x())
			{
				// Times go through FormatFileTime, so they follow FileTimeFormat and
				// UseServerFileTime.
				return currentAttributes == null ? "" : FormatFileTime(currentAttributes.T);
			}
			else if (property.s("AttrCreationTime") && property.x())
			{
				return currentAttributes == null ? "" : FormatFileTime(currentAttributes.ltt);
			}
			else if (property.s("AttrFileType") && property.x())
			{
				return currentAttributes == null ? "-1" : string.Concat((object) currentAttributes.S);
			}
			else if (property.s("AttrGroupId") && property.x())
			{
				return currentAttributes == null ? "" : currentAttributes.lts;
			}
			else if (property.s("AttrLinkCount") && property.x())
			{
				return currentAttributes == null ? "-1" : string.Concat((object) currentAttributes.ltz);
			}
			else if (property.s("AttrOwnerId") && property.x())
			{
				return currentAttributes == null ? "" : currentAttributes.ltr;
			}
			else if (property.s("AttrPermission") && property.x())
			{
				return currentAttributes == null ? "-1" : string.Concat((object) currentAttributes.i);
			}
			else if (property.s("SftpServerExec"))
			{
				if (property.x())
				{
					return sftpServerExec;
				}
				sftpServerExec = property.c();
			}
			else if (property.s("UseFxpStat"))
			{
				if (property.x())
				{
					return string.Concat((object) useFxpStat);
				}
				useFxpStat = property.V();
			}
			else if (property.s("UseServerFileTime"))
			{
				if (property.x())
				{
					return string.Concat((object) this.useServerFileTime);
				}
				this.useServerFileTime = property.V();
			}
			else if (property.s("OpenFile") && property.x())
			{
				// Requires sftpChannel to exist, because its n() and k() supply the directory and
				// the file name. The handle comes back as text from ByteUtil.qI.
				return ByteUtil.qI(OpenRemoteFile(sftpChannel.n(), sftpChannel.k(), true));
			}
			else if (property.s("CloseFile") && !property.x())
			{
				// The handle text goes back through ByteUtil.qc and is closed by CloseHandle,
				// which picks the channel path or the direct path.
				CloseHandle(ByteUtil.qc(property.t()));
			}
			else if (property.s("SendFileData") && !property.x())
			{
				byte[] buf = ByteUtil.qc(property.t());
				// Writes the bytes through sftpChannel at offset startByte, to the file named by
				// sftpChannel.n() and k().
				sftpChannel.y(sftpChannel.n(), sftpChannel.k(), startByte, buf.Length, buf);
			}
			else if (property.s("UseSFTPChannel") || property.s("EnableDirectUpload"))
			{
				// Both property names read and set the same flag.
				if (property.x())
				{
					return string.Concat((object) useSftpChannel);
				}
				useSftpChannel = property.V();
			}
			else if (property.s("IgnoreMkdirPathErrors"))
			{
				if (property.x())
				{
					return string.Concat((object) ignoreMkdirPathErrors);
				}
				ignoreMkdirPathErrors = property.V();
			}
			else if (property.s("CopyRemoteFile") && !property.x())
			{
				// The destination is joined to remotePath unless it starts with the
				// PacketFactory.c prefix; CopyRemoteFile does that joining.
				copyDestination = property.t();
				RunAction(27);
			}
			else if (property.s("CopyRemoteData") && !property.x())
			{
				// e.g. destfile=file;length=10;writeoffset=10
				copyLength = 0L;
				// Because both values are zeroed first, an omitted or unparsable length or
				// writeoffset sends 0.
				copyWriteOffset = 0L;
				// Each item is split at its first '='. Items without '=' or starting with '=' are
				// skipped, and names other than destfile, length and writeoffset are ignored. For
				// "destfile=b.bin;length=10;writeoffset=20" this sets copyDestination to b.bin,
				// copyLength to 10 and copyWriteOffset to 20. Without a destfile item, the
				// previous copyDestination stays.
				string[] props = ByteUtil.t(property.t(), ";", true);
				for (int i = 0; i < props.Length; i++)
				{
					int opPos = props[i].IndexOf("=", System.StringComparison.Ordinal);
					if (opPos > 0)
					{
						string name = ByteUtil.I(props[i], 0, opPos);
						string value = ByteUtil.IT(props[i], opPos + 1);
						if (ByteUtil.Iw(name, "destfile"))
						{
							copyDestination = value;
						}
						else if (ByteUtil.Iw(name, "length"))
						{
							try
							{
								// Any parse failure, overflow included, falls back to 0 instead of
								// aborting the copy.
								copyLength = System.Int64.Parse(value);
							}
							catch (System.Exception)
							{
								copyLength = 0L;
							}
						}
						else if (ByteUtil.Iw(name, "writeoffset"))
						{
							try
							{
								copyWriteOffset = System.Int64.Parse(value);
							}
							catch (System.Exception)
							{
								copyWriteOffset = 0L;
							}
						}
					}
				}
				// The copy-data request uses startByte as its source offset.
				RunAction(28);
			}
			else
			{
				// Names not handled here go to the base session.
				return base.SetSessionProperty(property);
			}
			return "";
		}

		/// <summary>
		/// Builds a one-line trace of an SFTP packet: direction, the numeric type padded so names
		/// line up, the type name, the request id (except for init and version), the size, and
		/// field summaries for a few types. Outgoing packets still begin with their length prefix,
		/// so reading starts at offset 4; incoming packets were stored without it. When dumpData is
		/// set the packet bytes follow on a new line, but write and data packets are dumped only
		/// when dumpWriteData is also set.
		/// </summary>
		public static string DescribePacket(TlsBuffer packet, bool outgoing, bool dumpData, bool dumpWriteData)
		{
			TextBuilder text = new TextBuilder();
			
			text.oaf("[SFTP] ");
			text.oaf(outgoing?"Outgoing":"Incoming");
			text.oaf(" packet type ");
			// Example: an outgoing read request has its type byte at index 4, while an incoming
			// data reply has it at index 0.
			int offset = outgoing?4:0;
			string typeName = "------";
			int packetType = packet.H(offset) & 0xFF;
			
			text.oaf(string.Concat((object) "(", (object) packetType, (object) ")"));
			// Pads so the colon lines up: type 5 prints "(5)  : ", 17 prints "(17) : ", and 101
			// prints "(101): ".
			text.oaf(packetType >= 100?": ":packetType >= 10?" : ":"  : ");
			
			switch (packetType)
			{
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
			
			text.oaf(typeName);
			
			TlsBuffer reader = new TlsBuffer(packet.F());
			reader.Sm(offset);
			
			// Init (1) and version (2) packets carry no request id, so the id is printed only for
			// other types.
			if (!(packet.H(offset) == 1 || packet.H(offset) == 2))
			{
				text.oaf(string.Concat((object) ", RequestId: ", (object) packet.A(offset + 1)));
			}
			// The size excludes the outgoing length prefix, so both directions report the same
			// count for the same packet.
			text.oaf(string.Concat((object) ", Size: ", (object) (packet.d() - offset)));
			
			long length = 0L;
			long fileOffset = 0L;
			byte[] handle = FipsMode.q;
			
			// Read (5) and write (6) show offset, length and handle; open (3), stat (17) and lstat
			// (7) show the path as UTF-8; handle replies (102) show the handle; data (103) shows
			// its length; close (4) and all other types add nothing.
			switch (packet.H(offset))
			{
				case 5: 
					reader.G();
					reader.y();
					handle = reader.LL();
					fileOffset = reader.z();
					// The mask keeps the 32-bit length unsigned, so a value with the top bit set
					// prints as a large positive number instead of a negative one.
					length = reader.y() & 0xFFFFFFFFL;
					text.oaf(" (Offset=" + fileOffset + " Len=" + length + " Handle=" + ByteUtil.qI(handle) + ")");
					break;
				
				case 6: 
					reader.G();
					reader.y();
					handle = reader.LL();
					fileOffset = reader.z();
					length = reader.y() & 0xFFFFFFFFL;
					text.oaf(" (Offset=" + fileOffset + " Len=" + length + " Handle=" + ByteUtil.qI(handle) + ")");
					// Write payloads can be large, so they are dumped only when dumpWriteData asks
					// for it.
					if (!dumpWriteData)
					{
						dumpData = false;
					}
					break;
				
				case 17: 
					reader.G();
					reader.y();
					text.oaf(" (Path=" + reader.id("UTF-8") + ")");
					break;
				
				case 7: 
					reader.G();
					reader.y();
					text.oaf(" (Path=" + reader.id("UTF-8") + ")");
					break;
				
				case 103: 
					reader.G();
					reader.y();
					text.oaf(string.Concat((object) " (Len=", (object) reader.y(), (object) ")"));
					if (!dumpWriteData)
					{
						dumpData = false;
					}
					break;
				
				case 102: 
					reader.G();
					reader.y();
					handle = reader.LL();
					text.oaf(" (Handle=" + ByteUtil.qI(handle) + ")");
					break;
				
				case 3: 
					reader.G();
					reader.y();
					text.oaf(" (Path=" + reader.id("UTF-8") + ")");
					break;
				
				case 4: 
					break;
			}
			
			if (dumpData)
			{
				ByteBuffer dump = new ByteBuffer();
				// The dump starts on a new line after the summary.
				dump.k("\x000d\x000a");
				dump.De(packet.n(offset, packet.d() - offset));
				text.oaf(dump.s());
			}
			
			string description = text.O();
			return description;
		}

		/// <summary>
		/// Logs only when wM() returns more than 1. Above 2 the packet bytes are dumped too, with
		/// ((SftpProtocolBase) this).n() passed as dumpWriteData.
		/// </summary>
		public void LogPacket(TlsBuffer packet, bool outgoing)
		{
			if (wM() > 1)
			{
				Ea(wM(), SftpSession.DescribePacket(packet, outgoing, (wM() > 2), ((SftpProtocolBase) this).n()), "Info");
			}
		}
		
		private void  SetRemotePath(string path)
		{
			remotePath = path;
		}
		
		/// <summary>
		/// True during a download (3), an upload under action 4 and a directory listing (8).
		/// DisconnectSession uses it to choose between disconnecting at once and leaving the
		/// running loop to unwind.
		/// </summary>
		private bool IsTransferring()
		{
			lock(erc)
			{
				return currentAction == 3 || currentAction == 4 || currentAction == 8;
			}
		}

		/// <summary>
		/// Does nothing when Cv() is false. Only the first call per action goes further, because it
		/// sets interruptRequested and later calls return when that flag is already set. With no
		/// transfer or listing running, the base disconnect happens immediately. Otherwise the flag
		/// is left for the running loop to notice.
		/// </summary>
		internal override void  DisconnectSession()
		{
			if (!Cv())
			{
				return ;
			}
			// Sampled before interruptRequested is set, so the decision is based on the action
			// that was running when the call arrived.
			bool idle = !IsTransferring();
			lock(erc)
			{
				if (interruptRequested)
				{
					return ;
				}
				interruptRequested = true;
				DictionaryUtil.r(erc);
			}
			
			if (idle)
			{
				base.DisconnectSession();
				A(false, false);
			}
			else if ((object) DictionaryUtil.O() != (object) ((ConnectionBase) this).n())
			{
				// Reached only when DictionaryUtil.O() is not the same object as n(). The caller
				// loops on wh until currentAction moves away from the value it saw, which happens
				// when the running action's finally block restores it.
				int action = currentAction;
				while (currentAction == action)
				{
					wh();
				}
			}
		}
		
		/// <summary>
		/// Builds sftpChannel once, under the erc lock. Concurrent callers loop on wh while
		/// creatingChannel is set and then return the channel the first caller built. The new
		/// channel is registered in base.R under its id and receives copies of overwrite,
		/// transferMode, allowBackslash, maxFileData, localEol, the requested version,
		/// channelTimeout and sftpServerExec. Later changes to those fields, except overwrite, do
		/// not reach it.
		/// </summary>
		private void  EnsureSftpChannel()
		{
			lock(erc)
			{
				while (creatingChannel)
				{
					wh();
				}
				
				if (sftpChannel != null)
				{
					return ;
				}
				creatingChannel = true;
				try
				{
					if (sftpChannel != null)
					{
						return ;
					}
					
					int channelId = lic;
					// Searches for an unregistered id starting at lic and wrapping modulo Sz();
					// coming back to lic means every id is taken. Example: with lic 3, Sz() 4 and
					// ids 3 and 0 registered, the search tries 3, then 0, then settles on 1, and
					// lic becomes 1.
					while (DictionaryUtil.F((System.Collections.IDictionary) base.R, (Object) string.Concat((object) channelId)) != null)
					{
						channelId = (channelId + 1) % Sz();
						if (channelId == lic)
						{
							throw new PgpException(1020, "No channels available.");
						}
					}
					
					lic = channelId;
					
					wz(string.Concat((object) "Attempting to open \"session\" channel [", (object) channelId, (object) "]."));
					
					sftpChannel = new SessionChannel((SftpProtocolBase) this, "session", string.Concat((object) channelId));
					sftpChannel.y(channelId, SL(), Sx());
					DictionaryUtil.A((System.Collections.IDictionary) base.R, (Object) string.Concat((object) channelId), (Object) sftpChannel);
					sftpChannel.y(overwrite);
					sftpChannel.Q(transferMode);
					sftpChannel.d(allowBackslash);
					sftpChannel.p(maxFileData);
					sftpChannel.H(localEol);
					sftpChannel.W(requestedProtocolVersion);
					sftpChannel.df(channelTimeout);
					sftpChannel.t(sftpServerExec);
					sftpChannel.QA(this);
				}
				finally
				{
					// Cleared in finally; otherwise, after a failed creation, later callers would
					// keep looping on the flag.
					creatingChannel = false;
				}
			}
		}
		
		/// <summary>
		/// Runs one numbered action as the only active worker. Under the erc lock it turns action 0
		/// into DisconnectSession and throws 143 while another action is running. For every action
		/// except 1, 2, 11 and 26, when Cv() is false it reconnects through action 1, or throws
		/// 32000 if autoReconnect is off. A PgpException from the action is reported through
		/// OnError, stored in workerException, and rethrown after cleanup.
		/// </summary>
		private void  RunAction(int action)
		{
			int previousAction;
			
			TlsBuffer request, response;
			string path;
			int serverVersion;
			
			lock(erc)
			{
				previousAction = currentAction;
				if (action == 0)
				{
					DisconnectSession();
					return ;
				}
				if (currentAction != 0)
				{
					throw new PgpException(143, "Busy performing current action.");
				}
				switch (action)
				{
					case 1: 
					case 2: 
					case 11: 
					case 26: 
						break;
					default: 
						if (!Cv())
						{
							if (autoReconnect)
							{
								// The nested connect passes the busy check because currentAction
								// is still 0 here; it is set to the new action only after this
								// switch.
								StartAction(1);
							}
							else
							{
								throw new PgpException(32000, "Connection disconnected.");
							}
						}
						break;
				}
				currentAction = action;
				// Cleared for each action, so an interrupt aimed at an earlier action does not
				// stop this one.
				interruptRequested = false; // reset the interrupt flag
			}
			wK();
			workerException = null;
			
			try
			{
				switch (action)
				{
					
					// Connect
					case 1: 
						base.OnOpen();
						wK();
						sftpChannel = null;
						// This channel carries every direct request: WritePacket writes to it and
						// ReceiveResponse checks it.
						channel = wk("session");
						try
						{
							// A configured server executable is started with an exec request;
							// otherwise the sftp subsystem is requested. If that request throws, a
							// shell request on the same channel is tried instead.
							if (!(ByteUtil.xb(sftpServerExec)))
							{
								H(channel, "exec", sftpServerExec);
							}
							else
							{
								H(channel, "subsystem", "sftp");
							}
						}
						catch (PgpException)
						{
							wz("Request for sftp subsystem failed; attempting fallback.");
							H(channel, "shell", (string) null);
						}
						
						// Init packet (type 1). WritePacket writes no request id into it, and its
						// version reply (2) is the one type ReceiveResponse accepts without an id
						// check.
						request = PacketFactory.k(1);
						
						request.Sc(requestedProtocolVersion);
						response = SendRequest(request, 2, 0, "FXP initialization");
						serverVersion = response.y();
						// Example: requesting 3 from a server that answers 6 gives 3, and
						// requesting 6 from a server that answers 3 also gives 3.
						NegotiatedVersion = System.Math.Min(requestedProtocolVersion, serverVersion);
						
						// Above version 3 the version reply may carry name and data string pairs
						// after the version. They are scanned until one named "newline" is found,
						// and its data replaces serverEol for ASCII conversion.
						if (NegotiatedVersion > 3)
						{
							while (response.L() < response.d())
							{
								string extensionName = response.Ld();
								string extensionData = response.Ld();
								if (extensionName.Equals("newline"))
								{
									serverEol = ByteUtil.xq(extensionData);
									break;
								}
							}
						}
						
						wz(string.Concat((object) "Negotiated SFTP protocol draft version: ", (object) NegotiatedVersion));
						
						// The starting path is normalized and then canonicalized on the server. On
						// failure the error code is kept, but the message is rewritten to name the
						// path that could not be resolved.
						if (resolveRemotePath)
						{
							try
							{
								remotePath = ResolvePath(NormalizePath(remotePath));
							}
							catch (PgpException ex)
							{
								string message = string.Concat(new string[]{"Could not resolve initial remote path \"", remotePath, "\": ", ex.d()});
								throw new PgpException(ex.y(), message);
							}
						}
						break;
					
					// Disconnect
					case 26: 
						base.OnDisconnecting();
						break;
					
					case 2: 
						break;
					
					// Download
					case 3: 
						// Download and both upload actions choose here: asyncTransfer selects the
						// pipelined loops, and otherwise one request at a time is used.
						if (asyncTransfer)
						{
							DownloadAsync();
						}
						else
						{
							DownloadSync();
						}
						break;
					
					// Upload
					case 4: 
					case 5: 
						if (asyncTransfer)
						{
							UploadAsync();
						}
						else
						{
							UploadSync();
						}
						break;
					
					// Open and close a remote file
					case 14: 
					{
						string filePath = "";
						// A target that starts with the prefix from
						// PacketFactory.c(allowBackslash, FipsMode.Y) is used as given; any other
						// target is joined to remotePath with PacketFactory.L. Delete, rename,
						// attribute lookups and copies follow the same rule.
						if (remoteTarget.StartsWith(PacketFactory.c(allowBackslash, FipsMode.Y), System.StringComparison.Ordinal))
						{
							filePath = remoteTarget;
						}
						else
						{
							filePath = PacketFactory.L(allowBackslash, remotePath, remoteTarget);
						}
						
						// Opens the file through OpenTransfer and closes the handle in finally, so
						// this action only checks that the file can be opened.
						RemoteTransfer opened = null;
						try
						{
							opened = OpenTransfer(filePath, 0L);
						}
						finally
						{
							if (opened != null)
							{
								CloseHandle(opened.d());
							}
						}
						break;
					}
					
					// File delete
					case 6: 
					{
						string deletePath = "";
						if (remoteTarget.StartsWith(PacketFactory.c(allowBackslash, FipsMode.Y), System.StringComparison.Ordinal))
						{
							deletePath = remoteTarget;
						}
						else
						{
							deletePath = PacketFactory.L(allowBackslash, remotePath, remoteTarget);
						}
						
						// Remove request (13 in DescribePacket's table); only a status reply with
						// code 0 counts as success.
						request = PacketFactory.k(13);
						request.y(deletePath, wU());
						SendRequest(request, 101, 0, "File delete");
						break;
					}
					
					// Rename
					case 7: 
					{
						string newPath = remoteTarget;
						if (!remoteTarget.StartsWith(PacketFactory.c(allowBackslash, FipsMode.Y), System.StringComparison.Ordinal))
						{
							newPath = PacketFactory.L(allowBackslash, remotePath, newPath);
						}
						
						// Version 1 servers are refused before any packet is sent. Otherwise a
						// rename (18) goes out with the old path built from remotePath and
						// remoteFile and the new path from remoteTarget.
						if (NegotiatedVersion == 1)
						{
							string message = new StringBuilder("Server does not support renaming (version ").Append(NegotiatedVersion).Append(").").ToString();
							throw new PgpException(1104, message);
						}
						
						path = PacketFactory.L(allowBackslash, remotePath, remoteFile);
						request = PacketFactory.k(18);
						request.y(path, wU());
						request.y(newPath, wU());
						SendRequest(request, 101, 0, "File rename");
						break;
					}
					
					// List directory
					case 8: 
						ListDirectory();
						break;
					
					// Mkdir
					case 9: 
					{
						// Creates remoteTarget one component at a time, starting from "/" when the
						// target begins with PathConstants.lvh and from remotePath otherwise. With
						// ignoreMkdirPathErrors, every parent is attempted and its errors
						// swallowed, and only a failure on the last component is reported. Without
						// it, each component is checked with RemoteFileExists and created only
						// when missing, so an existing directory is not an error.
						string dirPath = null;
						if (remoteTarget.StartsWith(PathConstants.lvh, System.StringComparison.Ordinal))
						{
							dirPath = "/";
						}
						else
						{
							dirPath = remotePath;
						}
						
						string[] parts = ByteUtil.Ig(remoteTarget, PathConstants.lvh);
						if (ignoreMkdirPathErrors)
						{
							for (int part = 0; part < parts.Length - 1; part++)
							{
								dirPath = PacketFactory.L(allowBackslash, dirPath, parts[part]);
								request = PacketFactory.k(14);
								request.y(dirPath, wU());
								request.Sc(0);
								if (NegotiatedVersion >= 4)
								{
									request.z(2);
								}
								try
								{
									SendRequest(request, 101, 0, "Make directory");
								}
								catch (PgpException)
								{
								}
							}
							
							dirPath = PacketFactory.L(allowBackslash, dirPath, parts[parts.Length - 1]);
							request = PacketFactory.k(14);
							request.y(dirPath, wU());
							request.Sc(0);
							if (NegotiatedVersion >= 4)
							{
								request.z(2);
							}
							SendRequest(request, 101, 0, "Make directory");
						}
						else
						{
							for (int part = 0; part < parts.Length; part++)
							{
								dirPath = PacketFactory.L(allowBackslash, dirPath, parts[part]);
								if (!RemoteFileExists(dirPath))
								{
									request = PacketFactory.k(14);
									request.y(dirPath, wU());
									request.Sc(0);
									if (NegotiatedVersion >= 4)
									{
										request.z(2);
									}
									SendRequest(request, 101, 0, "Make directory");
								}
							}
						}
						break;
					}
					
					// Rmdir
					case 10: 
					{
						// Unlike delete and rename, this absolute-path test uses PathConstants.lvh
						// rather than the PacketFactory.c prefix.
						string removePath = "";
						if (remoteTarget.StartsWith(PathConstants.lvh, System.StringComparison.Ordinal))
						{
							removePath = remoteTarget;
						}
						else
						{
							removePath = PacketFactory.L(allowBackslash, remotePath, remoteTarget);
						}
						
						request = PacketFactory.k(15);
						request.y(removePath, wU());
						SendRequest(request, 101, 0, "Remove directory");
						break;
					}
					
					// Change directory
					case 11: 
						// An empty target means ".", which keeps the current remotePath; any other
						// target is joined to remotePath when one is set, and used as given when
						// it is not. When Cv() is true and resolveRemotePath is set, the server
						// canonicalizes the result. directoryEntries is cleared because it listed
						// the old directory.
						path = remoteTarget;
						if (path == null || path.Length == 0)
						{
							path = ".";
						}
						
						if (!(remotePath == null || remotePath.Length <= 0))
						{
							path = path.Equals(".") ? remotePath : PacketFactory.L(allowBackslash, remotePath, path);
						}
						
						if (Cv() && resolveRemotePath)
						{
							path = ResolvePath(NormalizePath(path));
						}
						remotePath = path;
						directoryEntries.Clear();
						break;
					
					// Set attributes
					case 12: 
					{
						// Requires fileAttributes to be set first, otherwise error 1100. From
						// version 4 the file is opened and a handle-based set-stat (10) is sent;
						// below that a path-based set-stat (9) is used. The handle is closed in
						// finally only while Cv() is true. The attributes are then read back so
						// fileAttributes matches the server.
						if (this.fileAttributes == null)
						{
							string message = "FileAttributes must be set to a valid value before attempting to update remote file properties.";
							throw new PgpException(1100, message);
						}
						
						RemoteTransfer opened = null;
						try
						{
							if (sftpChannel != null)
							{
								sftpChannel.y(remotePath, remoteFile);
							}
							if (NegotiatedVersion >= 4)
							{
								opened = OpenTransfer(remoteFile, startByte);
							}
							
							if (opened != null)
							{
								request = PacketFactory.k(10);
								request.Sx(opened.d());
							}
							else
							{
								path = PacketFactory.L(allowBackslash, remotePath, remoteFile);
								request = PacketFactory.k(9);
								request.y(path, wU());
							}
							
							this.fileAttributes.d(request, NegotiatedVersion);
							SendRequest(request, 101, 0, "Set file properties");
						}
						finally
						{
							if (NegotiatedVersion >= 4 && Cv() && opened != null)
							{
								CloseHandle(opened.d());
							}
						}
						
						// retrieve the updated properties
						fileAttributes = GetFileAttributes(remoteFile, getSymLinkAttrs);
						break;
					}
					
					// Get attributes
					case 13: 
						// Follows symbolic links or reads the link itself, according to
						// getSymLinkAttrs.
						fileAttributes = GetFileAttributes(remoteFile, getSymLinkAttrs);
						break;
					
					// CheckFileHash
					case 15: 
						CheckFileHash();
						break;
					
					// Statvfs
					case 16: 
						QuerySpaceInfo();
						break;
					
					// CopyRemoteFile
					case 27: 
						CopyRemoteFile();
						break;
					
					// CopyRemoteData
					case 28: 
						CopyRemoteData();
						break;
					
				}
			}
			catch (PgpException ex)
			{
				OnError(ex.y(), ex.d());
				workerException = ex;
			}
			finally
			{
				// remoteTarget is cleared except after a connect. currentAction is restored to the
				// value saved at entry, which the busy check guarantees is 0. Only then is the
				// stored error rethrown, and a rethrow leaves the method before sftpChannel.oNP()
				// below is reached.
				wX();
				lock(erc)
				{
					if (currentAction != 1)
					{
						remoteTarget = "";
					}
					
					currentAction = previousAction;
					
					if (!(workerException == null || forceDisconnect))
					{
						throw workerException;
					}
					((FipsMode) this).L();
				}
				
				if (sftpChannel != null)
				{
					sftpChannel.oNP();
				}
			}
		}

		/// <summary>
		/// The path is joined to remotePath unless it starts with the PacketFactory.c prefix. With
		/// useFxpStat, one lstat (7) or stat (17) request is sent, depending on useLinkAttributes.
		/// Otherwise remotePath is opened as a directory and read page by page until an entry named
		/// exactly remoteFile (not the path argument) appears. When a status reply ends the listing
		/// first, the method returns null. The directory handle is closed in every case.
		/// </summary>
		private FileAttributes GetFileAttributes(string path, bool useLinkAttributes)
		{
			if (!(path.StartsWith(PacketFactory.c(allowBackslash, FipsMode.Y), System.StringComparison.Ordinal)))
			{
				path = PacketFactory.L(allowBackslash, remotePath, path);
			}
			if (useFxpStat)
			{
				TlsBuffer request = PacketFactory.k(useLinkAttributes ? (byte) 7 : (byte) 17);
				request.y(path, wU());
				
				if (NegotiatedVersion >= 4)
				{
					request.Sc(65535); // the extended attributes mask
				}
				
				TlsBuffer response = SendRequest(request, 105, 0, "Get file properties");
				return new FileAttributes(response, NegotiatedVersion);
			}
			else
			{
				// use readdir to get the props of the file
				OpenDirectory(remotePath);
				bool done = false;
				try
				{
					do
					{
						CheckInterrupt();
						
						TlsBuffer request = PacketFactory.k(12);
						request.Sx(directoryHandle);
						// Accepting status 1 lets the status that ends the listing arrive as a
						// normal reply, which stops the loop; any other error status throws.
						TlsBuffer response = SendRequest(request, 104, 1, "Read remote directory");
						if (SftpProtocolBase.ws(response) == 104)
						{
							int count = response.y();
							for (int index = 0; index < count; index++)
							{
								string name = response.id(wU());
								// Versions 3 and below send a long name after each file name,
								// which is read and dropped here.
								if (NegotiatedVersion <= 3)
								{
									response.id(wU());
								}
								FileAttributes attributes = new FileAttributes(response, NegotiatedVersion);
								if (name.Equals(remoteFile))
								{
									return attributes;
								}
							}
						}
						else if (SftpProtocolBase.ws(response) == 101)
						{
							done = true;
						}
					}
					while (!done);
				}
				finally
				{
					CloseDirectory();
				}
				return null;
			}
		}

		/// <summary>
		/// Compares the remote file with localFile using the server's check-file-handle extension.
		/// The request lists acceptable algorithms (md5 is left out when FipsMode.eqy is true),
		/// followed by three zero fields. The reply names the algorithm the server used and carries
		/// its hash. That hash is compared byte by byte with a local hash computed with the same
		/// algorithm over the whole local file. Any mismatch throws 1109. Once the remote handle is
		/// opened, it is closed in finally.
		/// </summary>
		private void  CheckFileHash()
		{
			RemoteTransfer transfer = null;
			
			try
			{
				transfer = OpenTransfer(remoteFile, startByte);
				
				TlsBuffer request = PacketFactory.k(200);
				request.Sy("check-file-handle");
				request.Sx(transfer.d());
				request.Sy(FipsMode.eqy?"sha256,sha224,sha384,sha512,sha1":"sha256,sha224,sha384,sha512,sha1,md5");
				request.SF(0L);
				request.SF(0L);
				request.Sc(0);
				
				TlsBuffer response = SendRequest(request, 201, 0, "Check file hash");
				string algorithm = response.Ld();
				byte[] remoteHash = response.Sm(response.u());
				
				SignatureAlgorithmBuilder localHash = new SignatureAlgorithmBuilder();
				try
				{
					// Exceptions while hashing the local file are caught here, and the comparison
					// below then decides the outcome.
					long size = new LocalFileTimes(localFile).A();
					localHash.y(PacketFactory.W(localFile, 0L, size, algorithm));
				}
				catch (System.Exception)
				{
				}
				
				if (localHash.A() == remoteHash.Length)
				{
					bool same = true;
					for (int index = 0; index < remoteHash.Length; index++)
					{
						if (localHash.SA(index) != remoteHash[index])
						{
							same = false;
							break;
						}
					}
					
					if (same)
					{
						return ;
					}
				}
				throw new PgpException(1109, "Hashes do not match. The remote file is different from the localfile.");
			}
			finally
			{
				if (transfer != null)
				{
					CloseHandle(transfer.d());
				}
			}
		}

		private void  QuerySpaceInfo()
		{
			TlsBuffer request = PacketFactory.k(200);
			request.Sy("statvfs@openssh.com");
			request.Sy(remotePath);
			TlsBuffer response = new TlsBuffer();
			try
			{
				response = SendRequest(request, 201, 0, "Statvfs");
				
				long blockSize, totalBlocks, freeBlocks;
				
				blockSize = response.z();   //blksize
				response.z();               //frsize
				totalBlocks = response.z(); //blocks - total
				freeBlocks = response.z();  //bfree  - free
				response.z();               //bavail
				response.z();               //files
				response.z();               //ffree
				response.z();               //favail
				response.z();               //fsid
				response.z();               //flag
				response.z();               //namemax
				
				// Example: a block size of 4096 with 1000 total and 250 free blocks gives
				// totalSpace 4096000 and freeSpace 1024000.
				freeSpace = freeBlocks*blockSize;
				totalSpace = totalBlocks*blockSize;
				
				return ;
			}
			catch (System.Exception ex)
			{
				freeSpace = totalSpace = 0L;
				OnError(ex.GetHashCode(), PgpException.m(ex));
			}
			request = PacketFactory.k(200);
			request.Sy("space-available");
			request.Sy(remotePath);
			response = new TlsBuffer();
			try
			{
				response = SendRequest(request, 201, 0, "Query avaliable space");
			}
			catch (System.Exception ex)
			{
				freeSpace = totalSpace = 0L;
				OnError(ex.GetHashCode(), PgpException.m(ex));
				return ;
			}
			
			try
			{
				long bytesOnDevice, unusedBytesOnDevice, bytesAvailable, unusedBytesAvailable;
				
				bytesOnDevice = response.z();
				unusedBytesOnDevice = response.z();
				bytesAvailable = response.z();
				unusedBytesAvailable = response.z();
				response.y();
				// Example: 0 unused bytes on the device and 5000 unused bytes available gives
				// freeSpace 5000, because only a positive device value is preferred.
				freeSpace = (unusedBytesOnDevice > 0)?unusedBytesOnDevice:unusedBytesAvailable;
				totalSpace = (bytesOnDevice > 0)?bytesOnDevice:bytesAvailable;
			}
			catch (System.Exception)
			{
				freeSpace = totalSpace = 0L;
			}
		}
		
		/// <summary>
		/// Asks the server to copy remoteFile to copyDestination with the copy-file extension,
		/// passing the overwrite flag. A relative path on either side is joined to remotePath, and
		/// only a status reply with code 0 counts as success.
		/// </summary>
		public void  CopyRemoteFile()
		{
			string source = remoteFile;
			if (!(source.StartsWith(PacketFactory.c(allowBackslash, FipsMode.Y), System.StringComparison.Ordinal)))
			{
				source = PacketFactory.L(allowBackslash, remotePath, remoteFile);
			}
			string destination = copyDestination;
			if (!(destination.StartsWith(PacketFactory.c(allowBackslash, FipsMode.Y), System.StringComparison.Ordinal)))
			{
				destination = PacketFactory.L(allowBackslash, remotePath, copyDestination);
			}
			TlsBuffer request = PacketFactory.k(200);
			request.Sy("copy-file");
			request.Sy(source);
			request.Sy(destination);
			request.m(overwrite);
			SendRequest(request, 101, 0, "Copy remote file");
		}
		
		/// <summary>
		/// Opens the source and destination through OpenTransfer, then sends the copy-data
		/// extension with the source handle, startByte as read offset, copyLength, the destination
		/// handle and copyWriteOffset. currentAction is switched to 3 and then 4 around the two
		/// opens, because OpenTransfer fetches attributes only for 3 and passes currentAction to
		/// PacketFactory.h. It goes back to 28 in finally each time. Both handles are closed with
		/// CloseRemoteHandle even when the copy fails.
		/// </summary>
		public void  CopyRemoteData()
		{
			RemoteTransfer source = null, destination = null;
			
			try
			{
				string sourcePath = remoteFile;
				if (!(sourcePath.StartsWith(PacketFactory.c(allowBackslash, FipsMode.Y), System.StringComparison.Ordinal)))
				{
					sourcePath = PacketFactory.L(allowBackslash, remotePath, remoteFile);
				}
				try
				{
					currentAction = 3;
					source = OpenTransfer(sourcePath, 0L);
				}
				finally
				{
					currentAction = 28;
				}
				string destinationPath = copyDestination;
				if (!(destinationPath.StartsWith(PacketFactory.c(allowBackslash, FipsMode.Y), System.StringComparison.Ordinal)))
				{
					destinationPath = PacketFactory.L(allowBackslash, remotePath, copyDestination);
				}
				try
				{
					currentAction = 4;
					destination = OpenTransfer(destinationPath, copyWriteOffset);
				}
				finally
				{
					currentAction = 28;
				}
				
				TlsBuffer request = PacketFactory.k(200);
				request.Sy("copy-data");
				request.Sx(source.d());
				request.SF(startByte);
				request.SF(copyLength);
				request.Sx(destination.d());
				request.SF(copyWriteOffset);
				SendRequest(request, 101, 0, "Copy remote data");
			}
			finally
			{
				if (source != null)
				{
					CloseRemoteHandle(source.d());
				}
				if (destination != null)
				{
					CloseRemoteHandle(destination.d());
				}
			}
		}
		
		/// <summary>
		/// statusCode is zeroed and awaitingResponse set before sending. The id ReceiveResponse
		/// must see is nextRequestId as read right after WritePacket has written it into the
		/// packet. acceptedStatus names one non-zero status that is returned instead of thrown, and
		/// -1 turns the status and type checks off. awaitingResponse is cleared in finally even
		/// when the reply is rejected.
		/// </summary>
		private TlsBuffer SendRequest(TlsBuffer request, byte expectedType, int acceptedStatus, string description)
		{
			try
			{
				lock(erc)
				{
					awaitingResponse = true;
					statusCode = 0;
				}
				
				WritePacket(request);
				return ReceiveResponse(expectedType, acceptedStatus, nextRequestId, description);
			}
			finally
			{
				lock(erc)
				{
					awaitingResponse = false;
					DictionaryUtil.r(erc);
				}
			}
		}

		/// <summary>
		/// The payload converted by Ls is placed after the leading Sc(0), which fills the first
		/// four bytes that WritePacket overwrites with the length. The payload must therefore start
		/// with the type byte and leave room for the id that WritePacket writes at offset 5 (unless
		/// the type is 1). Expected type 0 with accepted status -1 means the reply is checked only
		/// for its request id, then converted back with Lb.
		/// </summary>
		private string SendRawPacket(string data)
		{
			byte[] payload = Ls(data);
			TlsBuffer request = new TlsBuffer();
			request.Sc(0);
			request.L(payload);
			TlsBuffer response = this.SendRequest(request, 0, -1, "");
			
			string result = Lb(response.F());
			return result;
		}

		/// <summary>
		/// Adds the lkt flag to the base check; WritePacket loops on wh while this returns false.
		/// </summary>
		protected internal override bool CanSendPackets()
		{
			bool canSend = base.CanSendPackets() && !lkt;
			return canSend;
		}

		/// <summary>
		/// Under the erc lock it loops on wh until sendingPacket is clear and CanSendPackets is
		/// true, then claims sendingPacket. Outside the lock it writes the length and, except for
		/// init, the new request id, then hands the bytes to channel.p. The packet is logged and
		/// sendingPacket released in finally, even when the write throws.
		/// </summary>
		private void  WritePacket(TlsBuffer packet)
		{
			lock(erc)
			{
				while (sendingPacket)
				{
					wh();
				}
				
				while (!CanSendPackets())
				{
					wh();
				}
				
				sendingPacket = true;
			}
			
			try
			{
				// The length excludes the 4-byte prefix; a 13-byte buffer gets 9.
				packet.A(0, (long) (packet.d() - 4));
				if (packet.H(4) != 1)
				{
					// The id is written into the packet at offset 5 and kept in nextRequestId,
					// which SendRequest and the async loops read right after this call to know
					// which reply to expect.
					packet.A(5, (long) (nextRequestId = nextRequestId + 1));
				}
				channel.p(packet.x(), 0, packet.d());
			}
			finally
			{
				LogPacket(packet, true);
				lock(erc)
				{
					sendingPacket = false;
					DictionaryUtil.r(erc);
				}
			}
		}
		
		/// <summary>
		/// Takes the oldest packet from incomingPackets, looping on wh under the lock while the
		/// queue is empty and throwing 1001 if Cv() turns false meanwhile. For every type except
		/// version (2), the request id must equal requestId, else 1105. Unless acceptedStatus is
		/// -1, a status packet (101) with a code other than 0 or acceptedStatus throws 1103, and
		/// any other unexpected type throws 1105. The packet is removed before these checks, so a
		/// rejected reply is not seen again.
		/// </summary>
		protected internal TlsBuffer ReceiveResponse(int expectedType, int acceptedStatus, int requestId, string description)
		{
			lock(erc)
			{
				awaitingResponse = true;
				try
				{
					while (incomingPackets.Count == 0)
					{
						wh();
						if (!Cv())
						{
							string message = "Encountered error while waiting for packet: server disconnected.";
							throw new PgpException(1001, message);
						}
					}
				}
				finally
				{
					awaitingResponse = false;
					DictionaryUtil.r(erc);
				}
			}
			
			TlsBuffer packet = (TlsBuffer) incomingPackets[0];
			incomingPackets.RemoveAt(0);
			int packetType = SftpProtocolBase.ws(packet);
			try
			{
				if (packetType != 2)
				{
					responseRequestId = packet.y();
					if (responseRequestId != requestId)
					{
						string message = description + " failed: received invalid response from server (expected response id " + requestId + "; received " + responseRequestId + ").";
						throw new PgpException(1105, message);
					}
				}
				
				if (acceptedStatus != -1)
				{
					if (packetType == 101)
					{
						statusCode = packet.y();
						
						if (statusCode != 0 && statusCode != acceptedStatus)
						{
							string errorText = null;
							
							if (NegotiatedVersion > 2) // is ver 3 + with error message?
							{
								errorText = packet.id(wU());
							}
							else
							{
								errorText = PacketFactory.e(statusCode);
							}
							
							// Example: description "File delete", status 3 and server text
							// "Permission denied" give "File delete failed [3]: Permission
							// denied.". Below version 3 the text comes from
							// PacketFactory.e(statusCode).
							string message = description + " failed [" + statusCode + "]";
							if (errorText != null && errorText.Length > 0)
							{
								message = message + ": " + errorText;
							}
							
							if (!message.EndsWith(".", System.StringComparison.Ordinal))
							{
								message += ".";
							}
							
							throw new PgpException(1103, message);
						}
					}
					else if (packetType != expectedType)
					{
						string message = description + " failed: received invalid response from server (expected response type " + expectedType + "; received " + packetType + ").";
						throw new PgpException(1105, message);
					}
				}
				
				// The packet is logged in finally whether it was accepted or rejected.
				while (channel.fI() <= 0L)
				{
					wh();
				}
			}
			finally
			{
				LogPacket(packet, false);
			}
			
			return packet;
		}
		
		/// <summary>
		/// Returns without sending when Cv() is false or when the handle is the FipsMode.q value
		/// that CloseDirectory and ResetState store once no directory handle is held. Otherwise it
		/// sends a close (4), and a rejected close throws.
		/// </summary>
		private void  CloseRemoteHandle(byte[] handle)
		{
			if (!(Cv()))
			{
				return ;
			}
			
			if (!(SignatureAlgorithmBuilder.b(handle, FipsMode.q)))
			{
				// free the remote file handle on the server
				TlsBuffer request = PacketFactory.k(4);
				request.Sx(handle);
				SendRequest(request, 101, 0, "Close file handle");
			}
		}
		
		/// <summary>
		/// Each transfer whose L() is false gets SV(), and any transfer holding a non-empty handle
		/// has it closed while Cv() is true. A close error propagates and stops the loop, so the
		/// remaining transfers are not handled.
		/// </summary>
		private void  CloseTransfers(EntryList transfers)
		{
			for (int index = 0; index < transfers.Count; index++)
			{
				RemoteTransfer transfer = (RemoteTransfer) transfers[index];
				if (!transfer.L())
				{
					transfer.SV();
				}
				
				if (!(transfer.d() == null || transfer.d().Length <= 0 || !Cv()))
				{
					CloseHandle(transfer.d());
				}
			}
		}
		
		/// <summary>
		/// With useSftpChannel the channel opens the directory. Otherwise an open-directory request
		/// (11) is sent, and its handle is kept in directoryHandle for the read-directory requests
		/// of ListDirectory and GetFileAttributes.
		/// </summary>
		public void  OpenDirectory(string path)
		{
			if (useSftpChannel)
			{
				sftpChannel.WQ(path);
			}
			else
			{
				TlsBuffer request = PacketFactory.k(11);
				request.y(path, wU());
				TlsBuffer response = SendRequest(request, 102, 0, "Open remote directory");
				directoryHandle = response.LL();
			}
		}

		public void CloseDirectory()
		{
			if (useSftpChannel)
			{
				sftpChannel.Ip();
			}
			else
			{
				CloseRemoteHandle(directoryHandle);
				directoryHandle = FipsMode.q;
			}
		}

		/// <summary>
		/// Lists remotePath, or throws 1106 if it is unset, until a status reply ends the listing
		/// or a page has an entry count of 0. Each entry becomes a DirectoryEntryInfo, is filtered
		/// by the masks in remoteFile and excludeFileMask, and is passed to FilterDirectoryEntry.
		/// CheckInterrupt runs before every read, so an interrupt throws 301 between pages. The
		/// directory is closed in finally, and the closing remote event is raised only when the
		/// listing completes.
		/// </summary>
		private void  ListDirectory()
		{
			directoryEntries.Clear();
			
			if (remotePath == null || remotePath.Length == 0)
			{
				string message = "You must set RemotePath before attempting to list the directory.";
				throw new PgpException(1106, message);
			}
			
			OpenDirectory(remotePath);
			bool done = false;
			try
			{
				OnTransferEvent(1, "", remotePath);
				do
				{
					CheckInterrupt();
					
					TlsBuffer request = PacketFactory.k(12);
					request.Sx(directoryHandle);
					TlsBuffer response = SendRequest(request, 104, 1, "Read remote directory");
					
					if (SftpProtocolBase.ws(response) == 104)
					{
						int count = response.y();
						// A zero count is logged and ends the loop after this page, as if the
						// status that ends the listing had arrived.
						if (count == 0)
						{
							Ea(1, "Empty directory listing packet. Aborting read remote directory.", "Info");
							done = true;
						}
						
						for (int index = 0; index < count; index++)
						{
							string fileName = response.id(wU());
							string longName = fileName;
							if (NegotiatedVersion <= 3)
							{
								longName = response.id(wU());
							}
							
							FileAttributes attributes = new FileAttributes(response, NegotiatedVersion);
							currentAttributes = attributes;
							
							DirectoryEntryInfo entry = new DirectoryEntryInfo(longName, fileName, attributes.ltp, attributes.ltq, attributes.o, FormatFileTime(attributes.E));
							
							// Entries pass unfiltered when ByteUtil.xb holds for both remoteFile
							// and excludeFileMask. With a fileMaskDelimiter, both strings are
							// broken into several masks, and a name is kept when it matches any
							// include mask and no exclude mask. Without a delimiter each string is
							// one mask. When ByteUtil.xb holds for remoteFile alone, every name
							// starts included and only the exclusions apply. ignoreFileMaskCasing
							// is passed to NameMatcher.I for every test.
							bool include = ByteUtil.xb(remoteFile) && ByteUtil.xb(excludeFileMask);
							if (!include)
							{
								if (!(ByteUtil.xb(fileMaskDelimiter)))
								{
									if (!(ByteUtil.xb(remoteFile)))
									{
										string[] masks = ByteUtil.t(remoteFile, fileMaskDelimiter, true);
										
										int maskIndex = 0;
										while (maskIndex < masks.Length && !include)
										{
											include = NameMatcher.I(fileName, masks[maskIndex], ignoreFileMaskCasing);
											maskIndex++;
										}
									}
									else
									{
										include = true;
									}
									
									if (!(ByteUtil.xb(excludeFileMask)))
									{
										string[] masks = ByteUtil.t(excludeFileMask, fileMaskDelimiter, true);
										bool excluded = false;
										
										int maskIndex = 0;
										while (maskIndex < masks.Length && !excluded)
										{
											excluded = NameMatcher.I(fileName, masks[maskIndex], ignoreFileMaskCasing);
											maskIndex++;
										}
										
										if (excluded)
										{
											include = false;
										}
									}
								}
								else
								{
									if (!(ByteUtil.xb(remoteFile)))
									{
										include = NameMatcher.I(fileName, remoteFile, ignoreFileMaskCasing);
									}
									else
									{
										include = true;
									}
									
									if (!(ByteUtil.xb(excludeFileMask)))
									{
										bool excluded = NameMatcher.I(fileName, excludeFileMask, ignoreFileMaskCasing);
										if (excluded)
										{
											include = false;
										}
									}
								}
							}
							
							if (include)
							{
								FilterDirectoryEntry(entry);
							}
							
							// clear the reference to avoid a mem leak
							currentAttributes = null;
						}
					}
					else if (SftpProtocolBase.ws(response) == 101)
					{
						done = true;
					}
				}
				while (!done);
			}
			finally
			{
				CloseDirectory();
			}
			
			OnRemoteEvent(1, "", remotePath);
		}
		
		/// <summary>
		/// Returns a remote file handle, either from sftpChannel or from a direct open request. The
		/// direct request is built by PacketFactory.h with action number 4 for writing and 3 for
		/// reading, the same numbers OpenTransfer passes as currentAction. Unlike OpenTransfer, it
		/// fetches no attributes and always uses offset 0.
		/// </summary>
		public byte[] OpenRemoteFile(string directory, string fileName, bool forWriting)
		{
			if (useSftpChannel)
			{
				return sftpChannel.Q(directory, fileName, forWriting);
			}
			else
			{
				TlsBuffer request = PacketFactory.h(directory, fileName, forWriting?4:3, 0L, this.NegotiatedVersion, transferMode, this.overwrite, allowBackslash, FipsMode.Y, wU());
				TlsBuffer response = SendRequest(request, 102, 0, "Open remote file");
				return response.LL();
			}
		}
		
		/// <summary>
		/// Opens path for the running action and wraps the handle in a RemoteTransfer; an empty
		/// path throws 1107. Attributes are fetched first for a download (3), and for action 5 only
		/// when RemoteFileExists finds the file. For action 5 with attributes, the transfer
		/// position comes from attributes.o instead of offset. The data limit is copied to lph, and
		/// any attribute values o, E, T and ltt are copied onto the transfer.
		/// </summary>
		private RemoteTransfer OpenTransfer(string path, long offset)
		{
			if (path.Length == 0)
			{
				string message = "You must set RemoteFile before attempting a download or upload.";
				throw new PgpException(1107, message);
			}
			
			FileAttributes attributes = null;
			if (currentAction == 3 || (currentAction == 5 && RemoteFileExists(path)))
			{
				attributes = GetFileAttributes(path, false);
			}
			
			TlsBuffer request = PacketFactory.h(remotePath, path, currentAction, offset, this.NegotiatedVersion, transferMode, this.overwrite, allowBackslash, FipsMode.Y, wU());
			TlsBuffer response = SendRequest(request, 102, 0, "Open remote file");
			RemoteTransfer transfer = new RemoteTransfer(path, response.LL());
			if (currentAction == 5 && attributes != null)
			{
				transfer.H(attributes.o);
			}
			else
			{
				transfer.H(offset);
			}
			transfer.lph = transferredDataLimit;
			
			if (attributes != null)
			{
				transfer.V(attributes.o);
				transfer.F(attributes.E);
				transfer.c(attributes.T);
				transfer.n(attributes.ltt);
			}
			
			return transfer;
		}
		
		/// <summary>
		/// Sends the close through sftpChannel when useSftpChannel is set, otherwise as a direct
		/// close request.
		/// </summary>
		public void  CloseHandle(byte[] handle)
		{
			if (useSftpChannel)
			{
				sftpChannel.Wp(handle);
			}
			else
			{
				CloseRemoteHandle(handle);
			}
		}

		/// <summary>
		/// Moves remote/local pairs from transferQueue into transfers until fewer than two entries
		/// remain or simultaneousTransferLimit transfers are open. Downloads open the remote file,
		/// then call transfer.d(local, overwrite). Uploads open the local stream first and close it
		/// if that step or the remote open throws. A failure for one pair is reported with its
		/// paths and the next pair is tried, but a false Cv() throws 32000. Example:
		/// [r1,l1,r2,l2,r3] with limit 5 starts two transfers and leaves r3 queued.
		/// </summary>
		private void  StartQueuedTransfers(EntryList transfers)
		{
			lock(erc)
			{
				while (transferQueue.Count >= 2 && transfers.Count < simultaneousTransferLimit)
				{
					if (!Cv())
					{
						string message = "Connection closed unexpectedly.";
						throw new PgpException(32000, message);
					}
					
					string remote = (string) transferQueue[0];
					string local = (string) transferQueue[1];
					transferQueue.RemoveAt(0);
					transferQueue.RemoveAt(0);
					try
					{
						RemoteTransfer transfer = null;
						if (currentAction == 3)
						{
							transfer = OpenTransfer(remote, 0L);
							transfer.d(local, overwrite);
							OnTransferEvent(1, transfer.SH(), transfer.Sd());
						}
						else
						{
							long[] sizes = new long[1];
							IDataStream stream = null;
							try
							{
								stream = RemoteTransfer.d(local, sizes, 0L);
								transfer = OpenTransfer(remote, 0L);
								transfer.H(local, stream, true);
								transfer.V(sizes[0]);
								OnTransferEvent(0, transfer.SH(), transfer.Sd());
							}
							catch (PgpException ex)
							{
								if (stream != null)
								{
									try
									{
										stream.oDX();
									}
									catch (System.IO.IOException)
									{
									}
								}
								throw ex;
							}
						}
						if (transfer != null)
						{
							transfers.Add(transfer);
						}
					}
					catch (PgpException ex)
					{
						ReportError(ex.y(), ex.d(), local, remote);
					}
				}
			}
		}
		
		/// <summary>
		/// Requires version 3 or later, otherwise 1103. Status 5 is accepted rather than thrown and
		/// then turned into error 1106 naming the path; on a name reply the first name is returned.
		/// </summary>
		private string ReadLink(string path)
		{
			if (NegotiatedVersion < 3)
			{
				throw new PgpException(1103, new StringBuilder("Not supported for SFTP version ").Append(NegotiatedVersion).ToString());
			}
			
			TlsBuffer request = PacketFactory.k(19);
			request.y(path, wU());
			TlsBuffer response = SendRequest(request, 104, 5, "Read link.");
			if (statusCode == 5)
			{
				string message = new StringBuilder("Cannot resolve symbol link \"").Append(path).Append("\": link target does not exist.").ToString();
				throw new PgpException(1106, message);
			}
			
			response.y();
			path = response.id(wU());
			
			string target = path;
			return target;
		}
		
		/// <summary>
		/// Pipelined download loop. Each transfer advances through stage numbers the loop writes
		/// with h.V(n) and tests with h.A(). 0 sends a stat and moves to 2; 2 takes the attributes
		/// and moves to 3; 3 sends the open and moves to 4; 4 takes the handle and moves to 5; 5
		/// issues reads and handles data; 6 sends the close and moves to 7; 7 takes the close reply
		/// and moves to 10. 10 finishes the transfer, and 1 marks one whose L() is true.
		/// </summary>
		private void  DownloadAsync()
		{
			EntryList transfers = new EntryList();
			bool throwOnError = false;
			RemoteTransfer transfer;
			TlsBuffer request;
			
			lock(erc)
			{
				// An empty queue means a single download of remoteFile to localFile or
				// downloadStream, starting at startByte. startByte is then reset so it does not
				// apply to a later transfer, and only this mode throws its first error.
				if (transferQueue.Count <= 0)
				{
					throwOnError = true;
					transfer = new RemoteTransfer(remoteFile, null);
					transfer.lph = transferredDataLimit;
					transfer.H(startByte);
					transfer.A(startByte);
					transfer.m(localFile);
					transfer.b(remoteFile);
					transfer.h.A(maxOutstandingPackets);
					
					// Without useFxpStat the stat stage is skipped and the transfer starts at
					// stage 3, so no attributes are fetched for its size or times.
					if (useFxpStat)
					{
						transfer.h.V(0);
					}
					else
					{
						transfer.h.V(3);
					}
					
					try
					{
						if (downloadStream != null)
						{
							transfer.H(downloadStream, ((TlsAlertSink) this).j);
						}
						else
						{
							transfer.d(localFile, overwrite);
						}
					}
					catch (PgpException ex)
					{
						// SV() is attempted, its own error is ignored, and the original error is
						// rethrown.
						try
						{
							transfer.SV();
						}
						catch (PgpException)
						{
						}
						throw ex;
					}
					transfers.Add(transfer);
					OnTransferEvent(1, transfer.SH(), transfer.Sd());
					startByte = 0L;
				}
			}
			
			if (!(Cv()))
			{
				string message = "Connection closed unexpectedly.";
				throw new PgpException(32000, message);
			}
			
			lock(erc)
			{
				try
				{
					// Runs until the queue and the active list are both empty. With an interrupt
					// and no active transfers, the loop stops even while queue entries remain.
					while (transferQueue.Count > 0 || transfers.Count > 0)
					{
						if (transferQueue.Count > 0)
						{
							if (interruptRequested && transfers.Count == 0)
							{
								break;
							}
							
							// New queued downloads start only when no interrupt is pending, at
							// least two queue entries remain, and the active count is under
							// simultaneousTransferLimit.
							while (!interruptRequested && transferQueue.Count >= 2 && transfers.Count < simultaneousTransferLimit)
							{
								if (!(Cv()))
								{
									string message = "Connection closed unexpectedly.";
									throw new PgpException(32000, message);
								}
								
								string remote = (string) transferQueue[0];
								string local = (string) transferQueue[1];
								transferQueue.RemoveAt(0);
								transferQueue.RemoveAt(0);
								
								try
								{
									transfer = new RemoteTransfer(remote, null);
									transfer.m(local);
									transfer.b(remote);
									transfer.h.A(maxOutstandingPackets);
									if (useFxpStat)
									{
										transfer.h.V(0);
									}
									else
									{
										transfer.h.V(3);
									}
									
									transfer.d(local, overwrite);
									OnTransferEvent(1, transfer.SH(), transfer.Sd());
									if (transfer != null)
									{
										transfers.Add(transfer);
									}
								}
								catch (PgpException ex)
								{
									ReportError(ex.y(), ex.d(), local, remote);
								}
							}
						}
						
						for (int index = 0; index < transfers.Count; index++)
						{
							if (!(Cv()))
							{
								string message = "Connection closed unexpectedly.";
								throw new PgpException(32000, message);
							}
							
							transfer = (RemoteTransfer) transfers[index];
							// A transfer whose L() is true is marked stage 1 so the cleanup pass
							// below removes it.
							if (transfer.L())
							{
								transfer.h.V(1);
								continue;
							}
							
							// On interrupt, transfers at stage 4 or 5 move to 6 so their handle
							// gets closed. Transfers at stage 3 or below move straight to 10,
							// because no open request has gone out for them yet. Both moves happen
							// only while h.H() is false.
							if (interruptRequested && !transfer.h.H())
							{
								if (3 < transfer.h.A() && transfer.h.A() < 6)
								{
									transfer.h.V(6);
								}
								else if (transfer.h.A() <= 3)
								{
									transfer.h.V(10);
								}
							}
							
							// Stage 0: stats the remote path, joining it to remotePath when
							// relative and adding the attribute mask from version 4. The request
							// id is recorded for matching the reply.
							if (transfer.h.A() == 0 && !transfer.h.H())
							{
								if (transfer.Sd().Length == 0)
								{
									string message = "You must set RemoteFile before attempting a download or upload.";
									throw new PgpException(1107, message);
								}
								string path = transfer.Sd();
								if (!(path.StartsWith(PacketFactory.c(allowBackslash, FipsMode.Y), System.StringComparison.Ordinal)))
								{
									path = PacketFactory.L(allowBackslash, remotePath, transfer.Sd());
								}
								request = PacketFactory.k(17);
								request.y(path, wU());
								if (NegotiatedVersion >= 4)
								{
									request.Sc(65535);
								}
								WritePacket(request);
								transfer.h.d(nextRequestId);
								transfer.h.V(2);
							}
							else if (transfer.h.A() == 3 && !transfer.h.H())
							{
								// Stage 3: the open request is built from remotePath, the current
								// action and startByte, and its id is recorded.
								request = PacketFactory.h(remotePath, transfer.Sd(), currentAction, startByte, NegotiatedVersion, transferMode, overwrite, allowBackslash, FipsMode.Y, wU());
								WritePacket(request);
								transfer.h.d(nextRequestId);
								transfer.h.V(4);
							}
							else if (transfer.h.A() == 5 && !transfer.h.H())
							{
								// Stage 5: A() advances when a read is requested and H() when data
								// arrives, so pending is the number of bytes requested but not yet
								// received. A read normally asks for maxFileData bytes, but when
								// that would push pending past channel.fc() it asks only for the
								// remainder. Example: fc() 40000, pending 20000 and maxFileData
								// 32768 give a 20000-byte read, and A() advances by 20000.
								long pending = transfer.A() - transfer.H();
								long readOffset = transfer.A();
								// Example: once readOffset is 131072 for a V() of 100000, no read
								// is sent while h.V() is non-zero. With V() known and readOffset
								// still within it, reads are held back only when pending reaches
								// channel.fc().
								bool skipRead = ((transfer.V() != 0L && readOffset <= transfer.V()) || transfer.h.V() != 0)
									&& (readOffset > transfer.V() || pending >= channel.fc());
								if (!skipRead)
								{
									request = PacketFactory.k(5);
									request.Sx(transfer.d());
									request.SF(readOffset);
									if (channel.fc() < pending + maxFileData && pending < channel.fc())
									{
										request.Sn(channel.fc() - pending);
										transfer.A(readOffset + channel.fc() - pending);
									}
									else
									{
										request.Sc(maxFileData);
										transfer.A(readOffset + maxFileData);
									}
									WritePacket(request);
									transfer.h.d(nextRequestId);
								}
							}
							else if (transfer.h.A() == 6 && !transfer.h.H())
							{
								// Stage 6: sends the close and waits for its reply in stage 7.
								request = PacketFactory.k(4);
								request.Sx(transfer.d());
								WritePacket(request);
								transfer.h.d(nextRequestId);
								transfer.h.V(7);
							}
							
							// wh is called once per transfer per pass, before the reply queue is
							// examined.
							wh();
							
							PgpException failure = null;
							try
							{
								if (incomingPackets.Count > 0)
								{
									// The reply is matched to the transfer with outstanding
									// requests (h.V() above 0) and the lowest recorded id h.d().
									// transfer is reassigned to that one, so the handling and
									// completion checks below apply to it rather than to the
									// transfer at index. If the oldest queued packet's request id,
									// read at offset 1 as DescribePacket does, is higher, the pass
									// moves on without reading it.
									int lowestId = nextRequestId;
									for (int candidateIndex = 0; candidateIndex < transfers.Count; candidateIndex++)
									{
										RemoteTransfer candidate = (RemoteTransfer) transfers[candidateIndex];
										if ((candidate.h.V() > 0) && (candidate.h.d() < lowestId))
										{
											transfer = candidate;
											lowestId = candidate.h.d();
										}
									}
									if (((TlsBuffer) incomingPackets[0]).A(1) > lowestId)
									{
										continue;
									}
									
									TlsBuffer received;
									if (transfer.h.A() == 2)
									{
										// Stage 2: the attributes are kept in h.B so that stage 4
										// can copy them onto the transfer.
										received = ReceiveResponse(105, 0, lowestId, "Get file properties");
										transfer.h.B = new FileAttributes(received, NegotiatedVersion);
										
										transfer.h.H(lowestId);
										transfer.h.V(3);
									}
									else if (transfer.h.A() == 4)
									{
										// Stage 4: the handle from the reply is stored, the saved
										// attributes are applied, and reading begins in stage 5.
										received = ReceiveResponse(102, 0, lowestId, "Open remote file");
										transfer.d(received.LL());
										if (transfer.h.B != null)
										{
											transfer.V(transfer.h.B.o);
											transfer.F(transfer.h.B.E);
											transfer.c(transfer.h.B.T);
											transfer.n(transfer.h.B.ltt);
										}
										
										transfer.h.H(lowestId);
										transfer.h.V(5);
									}
									else if (transfer.h.A() == 5)
									{
										received = null;
										try
										{
											// Stage 5: accepting status 1 lets that status arrive
											// as a reply. A status 23 error after A() has passed
											// V() is replaced by a new packet of type 101, which
											// the status branch below then closes on; any other
											// error propagates.
											received = ReceiveResponse(103, 1, lowestId, "Read remote file");
										}
										catch (PgpException readError)
										{
											if (statusCode == 23 && transfer.A() > transfer.V())
											{
												received = new TlsBuffer();
												received.Sd(101);
											}
											else
											{
												throw readError;
											}
										}
										transfer.h.H(lowestId);
										if (SftpProtocolBase.ws(received) == 103)
										{
											bool limitReached = false;
											byte[] data = received.LL();
											
											// Example: with lph 1000, z() 900 and a 300-byte
											// chunk, only the first 100 bytes are kept, and
											// limitReached closes the transfer through the cancel
											// flag.
											if (transfer.lph > 0L && data.Length + transfer.z() > transfer.lph)
											{
												data = ByteUtil.y(data, 0, (int)(transfer.lph - transfer.z()));
												limitReached = true;
											}
											
											transfer.H(transfer.H() + data.Length);
											if (transfer.H() == transfer.V())
											{
												transfer.A(transfer.V());
											}
											
											transfer.L((long) data.Length);
											IDataStream output = transfer.y();
											if (output != null)
											{
												// In ASCII mode, when PacketFactory.O(localEol,
												// serverEol) is true, the data goes through
												// PacketFactory.p with the server and local
												// sequences; otherwise the bytes are written
												// unchanged.
												if (transferMode == 1 && PacketFactory.O(localEol, serverEol))
												{
													PacketFactory.p(output, data, serverEol, localEol);
												}
												else
												{
													output.hT(data);
												}
											}
											
											// Example: H() 50000 of V() 200000 reports 25; a V()
											// of 0 reports -1.
											int percent = (transfer.V() != 0L)?(int) ((double) transfer.H() / (double) transfer.V() * 100):-1;
											// The cancel flag starts true when the data limit was
											// hit, and the progress handler may also set it;
											// either way the transfer moves to the close stage.
											bool[] cancel = new bool[]{limitReached};
											
											OnTransferProgress(1, transfer.SH(), transfer.Sd(), transfer.H(), percent, data, cancel);
											if (cancel[0])
											{
												transfer.h.V(6);
											}
										}
										else if (SftpProtocolBase.ws(received) == 101)
										{
											// Status 1, or status 23 after A() has passed V(),
											// moves the transfer to the close stage; a status 0
											// leaves it reading.
											if (statusCode == 1 || (statusCode == 23 && transfer.A() > transfer.V()))
											{
												transfer.h.V(6);
											}
										}
									}
									else if (transfer.h.A() == 7)
									{
										received = null;
										try
										{
											// Stage 7: a failed close is reported but treated as a
											// status reply, so the transfer can still reach stage
											// 10 once h.V() is 0.
											received = ReceiveResponse(103, 1, lowestId, "Close file handle");
										}
										catch (PgpException closeError)
										{
											OnError(closeError.y(), PgpException.m(closeError));
											received = new TlsBuffer();
											received.Sd(101);
										}
										
										transfer.h.H(lowestId);
										if (SftpProtocolBase.ws(received) == 101 && transfer.h.V() == 0)
										{
											transfer.h.V(10);
										}
									}
								}
							}
							catch (PgpException ex)
							{
								failure = ex;
							}
							catch (System.IO.IOException ex)
							{
								// Local write failures become error 304, so they are reported like
								// other per-transfer failures.
								string message = "Cannot write LocalFile: " + PgpException.m(ex);
								failure = new PgpException(304, message);
							}
							
							bool finished = false;
							// Stage 10 or a failure ends the transfer with SV(). For 1103, the
							// code ReceiveResponse uses for rejected statuses, LocalFileTimes.Q is
							// also run on the local path.
							if (transfer.h.A() == 10 || failure != null)
							{
								transfer.SV();
								if (failure != null && failure.y() == 1103)
								{
									LocalFileTimes partialFile = new LocalFileTimes(transfer.SH());
									partialFile.Q();
								}
								finished = true;
							}
							
							if (failure != null)
							{
								// Single-file mode rethrows the failure, leaving CloseTransfers in
								// finally to close what remains; queued mode reports it with the
								// file paths and carries on.
								if (throwOnError)
								{
									throw failure;
								}
								ReportError(failure.y(), failure.d(), transfer.SH(), transfer.Sd());
							}
							else if (finished)
							{
								OnRemoteEvent(1, transfer.SH(), transfer.Sd());
								// Local file times are set only after a successful finish, and
								// only when preserveFileTime is on.
								if (preserveFileTime)
								{
									SetLocalFileTimes(transfer.SH(), transfer.F(), transfer.c(), transfer.n());
								}
							}
						}
						
						// Removes transfers whose L() is true or that reached stage 10 or 1. The
						// index advances only past kept entries, so no entry is skipped.
						int position = 0;
						while (position < transfers.Count)
						{
							transfer = (RemoteTransfer) transfers[position];
							if (!(transfer.L() || transfer.h.A() == 10 || transfer.h.A() == 1))
							{
								position++;
							}
							else
							{
								transfers.RemoveAt(position);
							}
						}
					}
				}
				finally
				{
					// After the handles are closed, CheckInterrupt turns a pending interrupt into
					// error 301.
					CloseTransfers(transfers);
					CheckInterrupt();
				}
			}
		}

		/// <summary>
		/// Download loop with one outstanding read at a time. A single download opens remoteFile at
		/// startByte directly. With a queue, StartQueuedTransfers opens transfers up to
		/// simultaneousTransferLimit and refills them after every pass. Each pass reads one chunk
		/// per active transfer through SendRequest, writes it to the local target and raises
		/// progress. Status 1, a hit data limit, or a cancel from the progress handler completes
		/// the transfer.
		/// </summary>
		private void  DownloadSync()
		{
			EntryList transfers = new EntryList();
			bool throwOnError = false, noQueue = false;
			
			RemoteTransfer transfer = null;
			
			lock(erc)
			{
				if (transferQueue.Count > 0)
				{
					StartQueuedTransfers(transfers);
				}
				else
				{
					noQueue = true;
					throwOnError = true;
					// The remote file is opened before the local target is prepared.
					transfer = OpenTransfer(remoteFile, startByte);
					transfer.lph = transferredDataLimit;
					try
					{
						if (downloadStream != null)
						{
							transfer.H(downloadStream, ((TlsAlertSink) this).j);
						}
						else
						{
							transfer.d(localFile, overwrite);
						}
					}
					catch (PgpException ex)
					{
						// If the local target cannot be prepared, the remote handle opened above
						// is closed too, cleanup errors are ignored, and the original error is
						// rethrown.
						try
						{
							transfer.SV();
							CloseHandle(transfer.d());
						}
						catch (PgpException)
						{
						}
						throw ex;
					}
					
					transfers.Add(transfer);
					OnTransferEvent(1, transfer.SH(), transfer.Sd());
					startByte = 0L;
				}
			}
			
			if (!(Cv()))
			{
				string message = "Connection closed unexpectedly.";
				throw new PgpException(32000, message);
			}
			
			lock(erc)
			{
				try
				{
					while (true)
					{
						bool removed = false;
						for (int index = 0; index < transfers.Count; index++)
						{
							if (!(Cv()))
							{
								string message = "Connection closed unexpectedly.";
								throw new PgpException(32000, message);
							}
							CheckInterrupt();
							((FipsMode) this).L();
							
							transfer = (RemoteTransfer) transfers[index];
							if (transfer.L())
							{
								removed = true;
								continue;
							}
							
							PgpException failure = null;
							bool complete = false;
							
							try
							{
								TlsBuffer request = PacketFactory.k(5);
								request.Sx(transfer.d());
								// Reads are sequential: the offset is the running count H(), which
								// grows by each received chunk. Example: with maxFileData 32768
								// and channel.fc() 20000, the read asks for 20000 bytes.
								request.SF(transfer.H());
								if (channel.fc() < maxFileData)
								{
									request.Sc(channel.fc());
								}
								else
								{
									request.Sc(maxFileData);
								}
								
								TlsBuffer response = SendRequest(request, 103, 1, "Read remote file");
								
								if (SftpProtocolBase.ws(response) == 103)
								{
									bool limitReached = false;
									byte[] data = response.LL();
									bool withinLimit;
									if (transfer.lph > 0L)
									{
										withinLimit = data.Length + transfer.z() <= transfer.lph;
									}
									else
									{
										withinLimit = true;
									}
									if (!(withinLimit))
									{
										data = ByteUtil.y(data, 0, (int)(transfer.lph - transfer.z()));
										limitReached = true;
									}
									transfer.H(transfer.H() + data.Length);
									transfer.L((long) data.Length);
									
									IDataStream output = transfer.y();
									if (output != null)
									{
										if (transferMode == 1 && PacketFactory.O(localEol, serverEol))
										{
											PacketFactory.p(output, data, serverEol, localEol);
										}
										else
										{
											output.hT(data);
										}
									}
									
									int percent;
									if (transfer.V() == 0L)
									{
										percent = -1;
									}
									else
									{
										percent = (int) ((double) transfer.H() / (double) transfer.V() * 100);
									}
									
									bool[] cancel = new bool[]{limitReached};
									
									OnTransferProgress(1, transfer.SH(), transfer.Sd(), transfer.H(), percent, data, cancel);
									complete = cancel[0];
								}
								else if (SftpProtocolBase.ws(response) == 101)
								{
									// Only status 1 completes the transfer; a status reply with
									// code 0 leaves it reading.
									complete = statusCode == 1;
								}
							}
							catch (PgpException ex)
							{
								failure = ex;
							}
							catch (System.IO.IOException ex)
							{
								string message = "Cannot write LocalFile: " + PgpException.m(ex);
								failure = new PgpException(304, message);
							}
							
							if (complete || failure != null)
							{
								removed = true;
								transfer.SV();
								
								// Error 201 skips closing the remote handle; any other failure or
								// a completion closes it. A close error becomes the failure only
								// when there was none before, and is otherwise reported
								// separately.
								if (!(failure != null && failure.y() == 201))
								{
									try
									{
										CloseHandle(transfer.d());
									}
									catch (PgpException ex)
									{
										if (failure == null)
										{
											failure = ex;
										}
										else
										{
											ReportError(ex.y(), "Failed to close remote file: " + ex.d(), transfer.SH(), transfer.Sd());
										}
									}
								}
							}
							
							if (failure != null)
							{
								if (throwOnError)
								{
									throw failure;
								}
								
								ReportError(failure.y(), failure.d(), transfer.SH(), transfer.Sd());
							}
							else if (complete)
							{
								OnRemoteEvent(1, transfer.SH(), transfer.Sd());
								if (preserveFileTime)
								{
									SetLocalFileTimes(transfer.SH(), transfer.F(), transfer.c(), transfer.n());
								}
							}
						}
						
						int position = 0;
						// The removal pass runs only when some transfer ended during this pass.
						while (removed && position < transfers.Count)
						{
							transfer = (RemoteTransfer) transfers[position];
							if (transfer.L())
							{
								transfers.RemoveAt(position);
							}
							else
							{
								position++;
							}
						}
						
						// Queued mode calls jP(0) and refills the active list; single-file mode
						// never reads the queue.
						if (!noQueue)
						{
							jP(0);
							StartQueuedTransfers(transfers);
						}
						
						if (transfers.Count <= 0)
						{
							break;
						}
						// Errors are thrown only while one transfer is active in single-file mode.
						// Once the flag is false it never becomes true again.
						throwOnError = throwOnError && transfers.Count <= 1;
					}
				}
				finally
				{
					CloseTransfers(transfers);
				}
			}
		}
		
		/// <summary>
		/// Pipelined upload loop with the same stage numbers as DownloadAsync, plus 8 (send a
		/// set-times request) and 9 (take its reply, then close). Action 4 starts at the open stage
		/// 3. Action 5 starts at stage 0, so the remote attributes are fetched and writing
		/// continues from attributes.o. Stage 5 reads the next block from the local stream and
		/// sends it as a write without waiting. Replies are matched by lowest outstanding id, as in
		/// the download loop.
		/// </summary>
		private void  UploadAsync()
		{
			EntryList transfers = new EntryList();
			bool throwOnError = false, noQueue = false;
			
			long[] sizes;
			IDataStream stream;
			RemoteTransfer transfer;
			TlsBuffer request;
			
			lock(erc)
			{
				wK();
				if (transferQueue.Count <= 0)
				{
					// Single-file mode reads from uploadStream when it is set, otherwise it opens
					// localFile at startByte.
					throwOnError = true;
					noQueue = true;
					
					sizes = new long[1];
					stream = null;
					try
					{
						if (uploadStream == null)
						{
							stream = RemoteTransfer.d(localFile, sizes, startByte);
						}
					}
					catch (PgpException ex)
					{
						if (stream != null)
						{
							try
							{
								stream.oDX();
							}
							catch (System.IO.IOException)
							{
							}
						}
						throw ex;
					}
					
					transfer = new RemoteTransfer(remoteFile, null);
					transfer.lph = transferredDataLimit;
					transfer.H(startByte);
					transfer.m(localFile);
					transfer.b(remoteFile);
					transfer.h.A(maxOutstandingPackets);
					if (currentAction == 4)
					{
						transfer.h.V(3);
					}
					else if (currentAction == 5)
					{
						transfer.h.V(0);
					}
					
					try
					{
						if (uploadStream != null)
						{
							// uploadStream.ho(startByte) is called when startByte is positive; an
							// IOException from it is reported as 305 and the upload continues.
							try
							{
								if (startByte > 0L)
								{
									uploadStream.ho(startByte);
								}
							}
							catch (System.IO.IOException)
							{
								OnError(305, string.Concat((object) "Failed to skip '", (object) startByte, (object) "' bytes for upload stream."));
							}
							
							transfer.H("", uploadStream, ((TlsAlertSink) this).j);
							try
							{
								transfer.V(uploadStream.oDU() + ((currentAction == 4) ? startByte : 0L));
							}
							catch (System.Exception)
							{
							}
						}
						else
						{
							transfer.H(localFile, stream, true);
							// Example: a 1000-byte local file with startByte 200 gives V() 1000
							// for action 4, which also passes 200 to transfer.x, and 800 for
							// action 5.
							transfer.V(sizes[0] - ((currentAction == 4) ? 0L : startByte));
						}
						
						if (currentAction == 4)
						{
							transfer.x(startByte);
						}
					}
					catch (PgpException ex)
					{
						try
						{
							transfer.SV();
							CloseHandle(transfer.d());
						}
						catch (PgpException)
						{
						}
						throw ex;
					}
					
					transfers.Add(transfer);
					OnTransferEvent(0, transfer.SH(), transfer.Sd());
				}
			}
			
			if (!(Cv()))
			{
				string message = "Connection closed unexpectedly.";
				throw new PgpException(32000, message);
			}
			
			byte[] readBuffer = new byte[maxFileData];
			byte[] sentData = null;
			PgpException failure = null;
			
			lock(erc)
			{
				try
				{
					while (transferQueue.Count > 0 || transfers.Count > 0)
					{
						if (transferQueue.Count > 0)
						{
							if (interruptRequested && transfers.Count == 0)
							{
								break;
							}
							
							while (!interruptRequested && transferQueue.Count >= 2 && transfers.Count < simultaneousTransferLimit)
							{
								if (!(Cv()))
								{
									string message = "Connection closed unexpectedly.";
									throw new PgpException(32000, message);
								}
								
								string remote = (string) transferQueue[0];
								string local = (string) transferQueue[1];
								transferQueue.RemoveAt(0);
								transferQueue.RemoveAt(0);
								
								try
								{
									transfer = new RemoteTransfer(remote, null);
									transfer.m(local);
									transfer.b(remote);
									transfer.h.A(maxOutstandingPackets);
									if (currentAction == 4)
									{
										transfer.h.V(3);
									}
									else if (currentAction == 5)
									{
										transfer.h.V(0);
									}
									
									sizes = new long[1];
									stream = null;
									try
									{
										// Queued uploads always open the local file at offset 0;
										// startByte applies only to single-file mode.
										stream = RemoteTransfer.d(local, sizes, 0L);
										transfer.H(local, stream, true);
										transfer.V(sizes[0]);
										OnTransferEvent(0, transfer.SH(), transfer.Sd());
									}
									catch (PgpException ex)
									{
										if (stream != null)
										{
											try
											{
												stream.oDX();
											}
											catch (System.IO.IOException)
											{
											}
										}
										throw ex;
									}
									
									if (transfer != null)
									{
										transfers.Add(transfer);
									}
								}
								catch (PgpException ex)
								{
									ReportError(ex.y(), ex.d(), local, remote);
								}
							}
						}
						
						for (int index = 0; index < transfers.Count; index++)
						{
							if (!(Cv()))
							{
								string message = "Connection closed unexpectedly.";
								throw new PgpException(32000, message);
							}
							
							transfer = (RemoteTransfer) transfers[index];
							if (transfer.L())
							{
								transfer.h.V(1);
								continue;
							}
							
							if (interruptRequested && !transfer.h.H())
							{
								if (3 < transfer.h.A() && transfer.h.A() < 6)
								{
									transfer.h.V(6);
								}
								else if (transfer.h.A() <= 3)
								{
									transfer.h.V(10);
								}
							}
							
							if (transfer.h.A() == 0 && !transfer.h.H())
							{
								// Only action 5 stats the remote file first. Action 4 jumps to
								// stage 3, and the continue skips reply handling for this pass.
								if (currentAction == 5)
								{
									if (transfer.Sd().Length == 0)
									{
										string message = "You must set RemoteFile before attempting a download or upload.";
										throw new PgpException(1107, message);
									}
									string path = transfer.Sd();
									if (!(path.StartsWith(PacketFactory.c(allowBackslash, FipsMode.Y), System.StringComparison.Ordinal)))
									{
										path = PacketFactory.L(allowBackslash, remotePath, transfer.Sd());
									}
									request = PacketFactory.k(17);
									request.y(path, wU());
									if (NegotiatedVersion >= 4)
									{
										request.Sc(65535);
									}
									WritePacket(request);
									transfer.h.d(nextRequestId);
									transfer.h.V(2);
								}
								else
								{
									transfer.h.V(3);
									continue;
								}
							}
							else if (transfer.h.A() == 3 && !transfer.h.H())
							{
								if (transfer.Sd().Length == 0)
								{
									string message = "You must set RemoteFile before attempting a download or upload.";
									throw new PgpException(1107, message);
								}
								// Stage 3: the open request uses startByte, which single-file mode
								// zeroes only after the open reply arrives.
								request = PacketFactory.h(remotePath, transfer.Sd(), currentAction, startByte, NegotiatedVersion, transferMode, overwrite, allowBackslash, FipsMode.Y, wU());
								WritePacket(request);
								transfer.h.d(nextRequestId);
								transfer.h.V(4);
							}
							else if (transfer.h.A() == 5 && !transfer.h.H())
							{
								// A real-time upload gets a ByteCounter built from
								// realTimeUploadAgeLimit the first time it reaches this stage;
								// below, it decides whether an empty read means wait or finish.
								if (realTimeUpload && transfer.b() == null)
								{
									transfer.y(new ByteCounter().H(realTimeUploadAgeLimit));
								}

								try
								{
									// A read of 0 or fewer bytes means the local data is used up
									// for now. A real-time upload keeps waiting while
									// transfer.b().L(ByteCounter.r()) is positive. Otherwise, once
									// h.V() is 0, the transfer moves to 8 to set the file times,
									// or to 6 to close when preserveFileTime is off or an
									// interrupt is pending.
									int count = transfer.x().qT(readBuffer, 0, readBuffer.Length);
									if (count <= 0)
									{
										if (realTimeUpload && transfer.b().L(ByteCounter.r()) > 0)
										{
											continue;
										}
										if (transfer.h.V() == 0)
										{
											transfer.h.V(preserveFileTime && !interruptRequested ? 8 : 6);
										}
									}
									else
									{
										request = PacketFactory.k(6);
										request.Sx(transfer.d());
										request.SF(transfer.H());
										// In ASCII mode the block is converted before sending,
										// and, except for real-time uploads, V() grows by the
										// change in size. Example: 100 bytes that convert to 110
										// raise V() by 10.
										if (transferMode == 1 && PacketFactory.O(localEol, serverEol))
										{
											int originalCount = count;
											sentData = PacketFactory.H(readBuffer, localEol, serverEol, count);
											count = sentData.Length;
											request.V(sentData, 0, count);
											if (!realTimeUpload)
											{
												transfer.V(transfer.V() + (count - originalCount));
											}
										}
										else
										{
											request.V(readBuffer, 0, count);
											// sentData holds a copy of the last block sent, and it
											// is what the progress event receives when a write
											// reply arrives.
											sentData = new byte[count];
											ArrayHelper.d(readBuffer, 0, sentData, 0, count);
										}
										
										WritePacket(request);
										transfer.h.d(nextRequestId);
										// The write offset H() advances by the bytes actually sent
										// after conversion, so the next write follows on directly
										// in the remote file.
										transfer.H(transfer.H() + count);
										transfer.x((long) count);
									}
								}
								catch (PgpException ex)
								{
									failure = ex;
								}
								catch (System.IO.IOException ex)
								{
									string message = "Cannot read LocalFile: " + PgpException.m(ex);
									failure = new PgpException(305, message);
								}
							}
							else if (transfer.h.A() == 6 && !transfer.h.H())
							{
								request = PacketFactory.k(4);
								request.Sx(transfer.d());
								WritePacket(request);
								transfer.h.d(nextRequestId);
								transfer.h.V(7);
							}
							else if (transfer.h.A() == 8 && !transfer.h.H())
							{
								// Stage 8: BuildSetTimesPacket builds the set-times request from
								// the local file, and its reply is handled in stage 9.
								request = BuildSetTimesPacket(transfer);
								WritePacket(request);
								transfer.h.d(nextRequestId);
								transfer.h.V(9);
							}
							
							wh();
							
							try
							{
								if (incomingPackets.Count > 0)
								{
									int lowestId = nextRequestId;
									for (int candidateIndex = 0; candidateIndex < transfers.Count; candidateIndex++)
									{
										RemoteTransfer candidate = (RemoteTransfer) transfers[candidateIndex];
										if ((candidate.h.V() > 0) && (candidate.h.d() < lowestId))
										{
											transfer = candidate;
											lowestId = candidate.h.d();
										}
									}
									
									if (((TlsBuffer) incomingPackets[0]).A(1) > lowestId)
									{
										continue;
									}
									
									TlsBuffer received;
									if (transfer.h.A() == 2)
									{
										try
										{
											received = ReceiveResponse(105, 0, lowestId, "Get file properties");
											transfer.h.B = new FileAttributes(received, NegotiatedVersion);
										}
										catch (PgpException)
										{
										}
										
										transfer.h.H(lowestId);
										transfer.h.V(3);
									}
									else if (transfer.h.A() == 4)
									{
										received = null;
										// Stage 4 reply: in single-file mode an open error
										// propagates. For a queued file, the error closes that
										// file's local stream, marks it stage 10, reports it, and
										// moves on.
										if (noQueue)
										{
											received = ReceiveResponse(102, 0, lowestId, "Open remote file");
										}
										else
										{
											try
											{
												received = ReceiveResponse(102, 0, lowestId, "Open remote file");
											}
											catch (PgpException openError)
											{
												if (transfer.x() != null)
												{
													try
													{
														transfer.x().oDX();
													}
													catch (System.IO.IOException)
													{
													}
												}
												transfer.h.H(lowestId);
												transfer.h.V(10);
												ReportError(openError.y(), openError.d(), transfer.SH(), transfer.Sd());
												continue;
											}
										}
										if (failure == null)
										{
											transfer.d(received.LL());
											// Action 5 continues writing from the remote
											// attributes.o fetched in stage 2 instead of from
											// startByte.
											if (currentAction == 5 && transfer.h.B != null)
											{
												transfer.H(transfer.h.B.o);
											}

											transfer.h.V(5);
										}
										// startByte is used up once the open reply has been
										// handled.
										startByte = 0L;
										transfer.h.H(lowestId);
									}
									else if (transfer.h.A() == 5)
									{
										// Stage 5 reply: a rejected write (1103) with more writes
										// outstanding calls h.A(h.V()) and the pass continues; any
										// other error ends the transfer.
										try
										{
											ReceiveResponse(101, 0, lowestId, "Write remote file");
										}
										catch (PgpException writeError)
										{
											if (writeError.y() == 1103)
											{
												transfer.h.H(lowestId);
												if (transfer.h.V() > 0)
												{
													transfer.h.A(transfer.h.V());
													continue;
												}
											}
											throw writeError;
										}
										
										transfer.h.H(lowestId);
										
										int percent;
										// Example: m() 50000 of V() 200000 gives 25; real-time
										// uploads and a V() of 0 give -1.
										if (transfer.V() != 0L && !realTimeUpload)
										{
											percent = (int) ((double) transfer.m() / (double) transfer.V() * 100);
										}
										else
										{
											percent = -1; // -1 indicates total file size is unknown
										}
										
										bool[] cancel = new bool[1];
										
										OnTransferProgress(0, transfer.SH(), transfer.Sd(), transfer.m(), percent, sentData, cancel);
										// A cancel from the progress handler finishes the file
										// like the end of input: set the times if enabled, then
										// close.
										if (cancel[0])
										{
											transfer.h.V(preserveFileTime && !interruptRequested ? 8 : 6);
										}
										
										// allows realtime upload transfer stats to reconnect and continue
										if (realTimeUpload)
										{
											// Each acknowledged write installs a fresh ByteCounter
											// for real-time uploads.
											transfer.y(new ByteCounter().H(realTimeUploadAgeLimit));
										}
									}
									else if (transfer.h.A() == 7)
									{
										received = ReceiveResponse(103, 1, lowestId, "Close file handle");
										transfer.h.H(lowestId);

										if (SftpProtocolBase.ws(received) == 101 && transfer.h.V() == 0)
										{
											transfer.h.V(10);
										}
									}
									else if (transfer.h.A() == 9)
									{
										try
										{
											ReceiveResponse(101, 0, lowestId, "Set file properties");
										}
										catch (PgpException ex)
										{
											// failing to set the file times does not fail the upload
											OnError(1100, "Failed to set remote file times. (" + PgpException.m(ex) + ")");
										}
										transfer.h.H(lowestId);
										if (transfer.h.V() == 0)
										{
											// the remote file is closed once its times are set
											transfer.h.V(6);
										}
									}
								}
							}
							catch (PgpException ex)
							{
								failure = ex;
							}
							
							bool finished = false;
							// failure is shared across iterations. It is cleared after being
							// reported so the next transfer starts clean, but in single-file mode
							// it is thrown instead.
							if (transfer.h.A() == 10 || failure != null)
							{
								transfer.SV();
								finished = true;
							}
							
							if (failure != null)
							{
								if (throwOnError)
								{
									throw failure;
								}
								ReportError(failure.y(), failure.d(), transfer.SH(), transfer.Sd());
								failure = null;
							}
							else if (finished)
							{
								OnRemoteEvent(0, transfer.SH(), transfer.Sd());
							}
						}
						
						int position = 0;
						while (position < transfers.Count)
						{
							transfer = (RemoteTransfer) transfers[position];
							if (!(transfer.L() || transfer.h.A() == 10 || transfer.h.A() == 1))
							{
								position++;
							}
							else
							{
								transfers.RemoveAt(position);
							}
						}
					}
				}
				finally
				{
					CloseTransfers(transfers);
					CheckInterrupt();
				}
			}
		}
		
		/// <summary>
		/// Upload loop without the stage machine. In single-file mode pendingWrites exists and
		/// writes are pipelined: each write's id is recorded, and replies are drained whenever
		/// packets are waiting. In queued mode pendingWrites stays null, each write waits for its
		/// status through SendRequest, and StartQueuedTransfers refills the active list after every
		/// pass.
		/// </summary>
		private void  UploadSync()
		{
			EntryList transfers = new EntryList();
			bool throwOnError = false;
			
			EntryList pendingWrites = null;
			RemoteTransfer transfer;
			
			lock(erc)
			{ // prepare the first file
				wK();
				if (transferQueue.Count > 0)
				{
					StartQueuedTransfers(transfers);
				}
				else
				{
					pendingWrites = new EntryList();
					
					throwOnError = true;
					
					long[] sizes = new long[1];
					IDataStream stream = null;
					try
					{
						if (uploadStream == null)
						{
							stream = RemoteTransfer.d(localFile, sizes, startByte);
						}
					}
					catch (PgpException ex)
					{
						if (stream != null)
						{
							try
							{
								stream.oDX();
							}
							catch (System.IO.IOException)
							{
							}
						}
						throw ex;
					}
					
					transfer = null;
					try
					{
						// The remote file is opened before the stream is attached. If the open
						// fails, the local stream is closed, and so is uploadStream when
						// ((TlsAlertSink) this).j is true.
						transfer = OpenTransfer(remoteFile, startByte);
					}
					catch (PgpException ex)
					{
						if (stream != null)
						{
							try
							{
								stream.oDX();
							}
							catch (System.IO.IOException)
							{
							}
						}
						if (uploadStream != null && ((TlsAlertSink) this).j)
						{
							try
							{
								uploadStream.oDX();
							}
							catch (System.IO.IOException)
							{
							}
						}
						throw ex;
					}
					
					try
					{
						if (uploadStream != null)
						{
							try
							{
								if (startByte > 0L)
								{
									uploadStream.ho(startByte);
								}
							}
							catch (System.IO.IOException)
							{
								OnError(305, string.Concat((object) "Failed to skip '", (object) startByte, (object) "' bytes for upload stream."));
							}
							transfer.H("", uploadStream, ((TlsAlertSink) this).j);
							try
							{
								transfer.V(uploadStream.oDU() + ((currentAction == 4) ? startByte : 0L));
							}
							catch (System.IO.IOException)
							{
							}
						}
						else
						{
							transfer.H(localFile, stream, true);
							transfer.V(sizes[0] - ((currentAction == 4) ? 0L : startByte));
						}
						
						if (currentAction == 4)
						{
							transfer.x(startByte);
						}
					}
					catch (PgpException ex)
					{
						try
						{
							transfer.SV();
							CloseHandle(transfer.d());
						}
						catch (PgpException)
						{
						}
						throw ex;
					}
					
					transfers.Add(transfer);
					OnTransferEvent(0, transfer.SH(), transfer.Sd());
					startByte = 0L;
				}
			}
			
			if (!(Cv()))
			{
				string message = "Connection closed unexpectedly.";
				throw new PgpException(32000, message);
			}
			
			lock(erc)
			{
				try
				{
					byte[] readBuffer = new byte[maxFileData];
					while (true)
					{
						bool removed = false;
						for (int index = 0; index < transfers.Count; index++)
						{
							if (!(Cv()))
							{
								string message = "Connection closed unexpectedly.";
								throw new PgpException(32000, message);
							}
							CheckInterrupt();
							((FipsMode) this).L();
							
							transfer = (RemoteTransfer) transfers[index];
							if (transfer.L())
							{
								removed = true;
								continue;
							}
							
							if (realTimeUpload && transfer.b() == null)
							{
								transfer.y(new ByteCounter().H(realTimeUploadAgeLimit));
							}

							PgpException failure = null;
							bool complete = false;
							byte[] sentData = null;
							
							try
							{
								int count = transfer.x().qT(readBuffer, 0, readBuffer.Length);
								if (count <= 0)
								{
									if (realTimeUpload && transfer.b().L(ByteCounter.r()) > 0)
									{
										continue;
									}
									complete = true;
								}
								
								if (!(complete))
								{
									TlsBuffer request = PacketFactory.k(6);
									request.Sx(transfer.d());
									request.SF(transfer.H());
									if (transferMode == 1 && PacketFactory.O(localEol, serverEol))
									{
										int originalCount = count;
										sentData = PacketFactory.H(readBuffer, localEol, serverEol, count);
										count = sentData.Length;
										request.V(sentData, 0, count);
										if (!realTimeUpload)
										{
											transfer.V(transfer.V() + (count - originalCount));
										}
									}
									else
									{
										request.V(readBuffer, 0, count);
										sentData = new byte[count];
										ArrayHelper.d(readBuffer, 0, sentData, 0, count);
									}
									
									// Zeroed before each write so the status seen afterwards
									// belongs to this round of replies.
									statusCode = 0;
									if (pendingWrites != null)
									{
										WritePacket(request);
										pendingWrites.Add(nextRequestId);
										if (pendingWrites.d() > 200)
										{
											jP(0);
										}
										// Replies are drained in order, each one expected to carry
										// the oldest recorded id. Only the first write error is
										// kept, and the id is dropped from pendingWrites whether
										// or not its reply was accepted.
										while (incomingPackets.Count > 0)
										{
											try
											{
												ReceiveResponse(101, 0, (int) pendingWrites[0], "Write remote file");
											}
											catch (PgpException writeError)
											{
												if (failure == null)
													failure = writeError;
											}
											finally
											{
												pendingWrites.RemoveAt(0);
											}
										}
									}
									else
									{
										SendRequest(request, 101, 0, "Write remote file");
									}
									// The offset and counters advance by the bytes actually sent,
									// so the next write starts where this one ended.
									transfer.H(transfer.H() + count);
									transfer.x((long) count);
									
									int percent;
									if (transfer.V() != 0L && !realTimeUpload)
									{
										percent = (int) ((double) transfer.m() / (double) transfer.V() * 100);
									}
									else
									{
										percent = -1; // -1 indicates total file size is unknown
									}
									
									bool[] cancel = new bool[]{false};
									OnTransferProgress(0, transfer.SH(), transfer.Sd(), transfer.m(), percent, sentData, cancel);
									
									complete = cancel[0];
									// allows realtime upload transfer stats to reconnect and continue
									if (realTimeUpload)
									{
										transfer.y(new ByteCounter().H(realTimeUploadAgeLimit));
									}
								}
							}
							catch (PgpException ex)
							{
								failure = ex;
							}
							catch (System.IO.IOException ex)
							{
								string message = "Cannot read LocalFile: " + PgpException.m(ex);
								failure = new PgpException(305, message);
							}
							
							TlsBuffer setTimesPacket = null;
							// On completion or failure, the set-times packet is built before SV().
							// Then the remaining write replies are collected, the times are set
							// only if no write failed, and the handle is closed. A close failure
							// replaces any earlier failure.
							if (complete || failure != null)
							{
								removed = true;
								if (failure == null && complete && preserveFileTime)
								{
									setTimesPacket = BuildSetTimesPacket(transfer);
								}
								transfer.SV();
								try
								{
									while (pendingWrites != null && pendingWrites.Count > 0)
									{
										try
										{
											ReceiveResponse(101, 0, (int) pendingWrites[0], "Write remote file");
										}
										catch (PgpException writeError)
										{
											if (failure == null)
												failure = writeError;
										}
										finally
										{
											pendingWrites.RemoveAt(0);
										}
									}
									// Once pendingWrites is null, the loop behaves as in queued
									// mode, so StartQueuedTransfers runs at the end of this pass.
									pendingWrites = null; // reset
									
									if (setTimesPacket != null && failure == null)
									{
										try
										{
											SendRequest(setTimesPacket, 101, 0, "Set file properties");
										}
										catch (System.Exception ex)
										{
											OnError(1100, "Failed to set remote file times. (" + PgpException.m(ex) + ")");
										}
									}
									CloseHandle(transfer.d());
								}
								catch (PgpException ex)
								{
									failure = ex;
								}
							}
							
							if (failure != null)
							{
								if (throwOnError)
								{
									throw failure;
								}
								ReportError(failure.y(), failure.d(), transfer.SH(), transfer.Sd());
							}
							else if (complete)
							{
								OnRemoteEvent(0, transfer.SH(), transfer.Sd());
							}
						}
						
						int position = 0;
						while (removed && position < transfers.Count)
						{
							transfer = (RemoteTransfer) transfers[position];
							if (transfer.L())
							{
								transfers.RemoveAt(position);
							}
							else
							{
								position++;
							}
						}
						
						if (pendingWrites == null)
						{
							jP(0);
							StartQueuedTransfers(transfers);
						}
						
						if (transfers.Count <= 0)
						{
							break;
						}
						// As in DownloadSync, errors are thrown only in single-file mode with one
						// active transfer.
						throwOnError = throwOnError && !(transfers.Count > 1);
					}
				}
				finally
				{
					CloseTransfers(transfers);
				}
			}
		}
		
		/// <summary>
		/// Builds the request that copies the local file's times to the remote file: a handle-based
		/// set-stat (10) from version 4, or a path-based set-stat (9) with the path joined to
		/// remotePath below that. The attributes get 56 through attributes.d and three times from
		/// LocalFileTimes for the local path, and are then written for the negotiated version. Any
		/// exception is reported as 1100, and the packet built so far is returned, or null if none
		/// was created.
		/// </summary>
		private TlsBuffer BuildSetTimesPacket(RemoteTransfer transfer)
		{
			TlsBuffer packet = null;
			try
			{
				if (NegotiatedVersion >= 4)
				{
					packet = PacketFactory.k(10);
					packet.Sx(transfer.d());
				}
				else
				{
					string path = PacketFactory.L(allowBackslash, remotePath, transfer.Sd());
					packet = PacketFactory.k(9);
					packet.y(path, wU());
				}
				FileAttributes attributes = new FileAttributes();
				LocalFileTimes localTimes = new LocalFileTimes(transfer.SH());
				attributes.d(56);
				attributes.SH(localTimes.x());
				attributes.H(localTimes.H());
				attributes.F(localTimes.L());
				attributes.d(packet, NegotiatedVersion);
			}
			catch (System.Exception ex)
			{
				OnError(1100, "Failed to set remote file times. (" + PgpException.m(ex) + ")");
			}
			return packet;
		}
		
		/// <summary>
		/// Does nothing when interruptCheck is false, so the listing and the synchronous loops then
		/// run on through an interrupt. Otherwise it calls DictionaryUtil.O(erc, 0) under the lock
		/// and throws 301 when an interrupt was requested.
		/// </summary>
		private void  CheckInterrupt()
		{
			if (interruptCheck)
			{
				lock(erc)
				{
					DictionaryUtil.O(erc, 0);
					if (interruptRequested)
					{
						throw new PgpException(301, "Interrupted.");
					}
				}
			}
		}

		/// <summary>
		/// Adds a trailing "/" unless normalizeRemotePath is off, ByteUtil.xb holds for the path,
		/// or the path already ends in "/", "." or "..". Example: "/home/u" becomes "/home/u/",
		/// while "/home/u/.." is returned unchanged.
		/// </summary>
		private string NormalizePath(string path)
		{
			string normalized = (ByteUtil.xb(path) || !normalizeRemotePath || path.EndsWith("/", System.StringComparison.Ordinal) || path.EndsWith(".", System.StringComparison.Ordinal) || path.EndsWith("..", System.StringComparison.Ordinal) ? path : path + "/");
			return normalized;
		}

		/// <summary>
		/// Sends a realpath request (16), adding realPathControlFlag as an extra byte only when it
		/// is 2 or 3. Status 2 is accepted and turned into error 1106 saying the path does not
		/// exist. On a name reply the first name is returned, with PathConstants.lvh appended if it
		/// is missing.
		/// </summary>
		private string ResolvePath(string path)
		{
			TlsBuffer request = PacketFactory.k(16);
			request.y(path, wU());
			if (realPathControlFlag == 2 || realPathControlFlag == 3)
			{
				request.Sd((byte) realPathControlFlag);
			}
			TlsBuffer response = SendRequest(request, 104, 2, "Canonicalize path");
			if (statusCode == 2)
			{
				string message = "Cannot resolve path \"" + path + "\": path does not exist.";
				throw new PgpException(1106, message);
			}
			
			response.y();
			path = response.id(wU());
			
			if (!(path.EndsWith(PathConstants.lvh, System.StringComparison.Ordinal)))
			{
				path = path + PathConstants.lvh;
			}
			
			return path;
		}

		/// <summary>
		/// Returns false without asking when Cv() is false; otherwise it stats the path, joined to
		/// remotePath when relative. Only status 2 is accepted, so a status reply that reaches the
		/// test below has code 0 or 2, and any other error throws out of ReceiveResponse. An
		/// attributes reply means the file exists.
		/// </summary>
		public bool RemoteFileExists(string path)
		{
			if (!(Cv()))
			{
				return false;
			}
			
			if (!(path.StartsWith(PacketFactory.c(allowBackslash, FipsMode.Y), System.StringComparison.Ordinal)))
			{
				path = PacketFactory.L(allowBackslash, remotePath, path);
			}
			
			TlsBuffer request = PacketFactory.k(17);
			request.y(path, wU());
			if (NegotiatedVersion >= 4)
			{
				request.Sc(0);
			}
			TlsBuffer response = SendRequest(request, 105, 2, "Get file properties");
			if (SftpProtocolBase.ws(response) == 101)
			{
				return !(statusCode == 2); // If the status code is NOT 'No such file' then
				// the file must exist
			}
			return SftpProtocolBase.ws(response) == 105;
		}

		/// <summary>
		/// Formats directory entry times and the AttrAccessTime and AttrCreationTime properties.
		/// </summary>
		public string FormatFileTime(long time)
		{
			string text = PacketFactory.y(time, fileTimeFormat, "MM/dd/yyyy HH:mm:ss", useServerFileTime);
			return text;
		}

		/// <summary>
		/// Each time is applied only when it is positive, so a 0 from the server leaves that local
		/// time unchanged. Each failure is reported separately as 1100, and the remaining times are
		/// still attempted.
		/// </summary>
		private void  SetLocalFileTimes(string path, long modifiedTime, long accessedTime, long creationTime)
		{
			LocalFileTimes file = new LocalFileTimes(path);
			
			if (modifiedTime > 0L)
			{
				try
				{
					file.n(modifiedTime);
				}
				catch (System.Exception)
				{
					OnError(1100, "Failed to set last modified time. (file: " + path + ")");
				}
			}
			
			if (accessedTime > 0L)
			{
				try
				{
					file.p(accessedTime);
				}
				catch (System.Exception)
				{
					OnError(1100, "Failed to set last accessed time. (file: " + path + ")");
				}
			}
			
			if (creationTime > 0L)
			{
				try
				{
					file.I(creationTime);
				}
				catch (System.Exception)
				{
					OnError(1100, "Failed to set creation time. (file: " + path + ")");
				}
			}
		}

		public override void  OnTrace(int level, string message)
		{
			if (this.events != null)
			{
				this.events.XR(level, message);
			}
		}

		/// <summary>
		/// Reassembles packets from channel data of any size. A 4-byte length prefix is collected
		/// into headerBuffer, then that many body bytes into packetBuffer. A complete body is
		/// wrapped without the prefix, handed with incomingPackets to PacketFactory.p, and reading
		/// returns to the prefix state. Partial prefixes and bodies carry over between calls.
		/// Example: data with a prefix for length 5, five body bytes and three more bytes completes
		/// one packet and leaves 3 bytes of the next prefix in headerBuffer.
		/// </summary>
		protected internal override void  OnDataReceived(SshChannel source, TlsBuffer data)
		{
			int remaining = data.y();
			int count = 0;
			while (remaining > 0)
			{
				if (readState == 0)
				{
					// expecting a full header
					count = System.Math.Min(remaining, 4 - headerBytesRead);
					data.A(headerBuffer, headerBytesRead, count);
					headerBytesRead += count;
					remaining -= count;
					if (headerBytesRead < 4) // any bytes left?
					{
						continue;
					}
					packetLength = ByteUtil.Ip(headerBuffer, 0);
					// A negative length is rejected with 1105 before any buffer is grown.
					if (packetLength < 0)
					{
						throw new PgpException(1105, "Received invalid packet length from server: " + packetLength + ".");
					}
					packetBytesRead = 0;
					readState = 1;
					continue;
				}
				// header must be finished, look for whole packet
				count = System.Math.Min(remaining, packetLength - packetBytesRead);
				// Grows packetBuffer when a body is longer than the buffer SetMaxFileData
				// allocated.
				EnsurePacketCapacity(packetBytesRead + count);
				data.A(packetBuffer, packetBytesRead, count);
				packetBytesRead += count;
				remaining -= count;
				if (packetBytesRead == packetLength)
				{
					// whole packet read; add packet to read queue
					TlsBuffer packet = new TlsBuffer(packetBuffer, 0, packetLength);
					packet.G();
					PacketFactory.p(packet, incomingPackets);
					headerBytesRead = 0;
					readState = 0;
					DictionaryUtil.r(erc);
				}
			}
		}

		/// <summary>
		/// Grows to at least required, doubling when that is larger, but never past packetLength;
		/// Array.Resize keeps the bytes already read. Example: a 33024-byte buffer with
		/// packetLength 100000 and required 34000 grows to 66048 bytes.
		/// </summary>
		private void  EnsurePacketCapacity(int required)
		{
			if (required > packetBuffer.Length)
			{
				int size = (int) System.Math.Min((long) packetLength, System.Math.Max((long) required, (long) packetBuffer.Length * 2));
				System.Array.Resize(ref packetBuffer, size);
			}
		}

		/// <summary>
		/// Forwards source, code and message; detail is not passed on.
		/// </summary>
		public override void OnAuthPrompt(string source, int code, string message, string detail)
		{
			if (this.events != null)
			{
				this.events.YY(source, code, message);
			}
		}

		protected internal override void OnChannelClosed(SshChannel closedChannel)
		{
			base.OnChannelClosed(closedChannel);
			if (!(base.Y))
			{
				A(false, false);
			}
		}
		
		/// <summary>
		/// Drops an entry whose entry.H() equals one of the ignoreEntries in lower case; the
		/// comparison is exact. Otherwise the entry is stored in directoryEntries and the entry
		/// event is raised, while ListDirectory still holds currentAttributes for it.
		/// </summary>
		public void  FilterDirectoryEntry(DirectoryEntryInfo entry)
		{
			for (int index = 0; index < ignoreEntries.Length; index++)
			{
				if (entry.H().Equals(ignoreEntries[index].ToLower(System.Globalization.CultureInfo.InvariantCulture)))
				{
					return ;
				}
			}
			
			directoryEntries.Add(entry);
			if (this.events != null)
			{
				this.events.og(entry.d(), entry.H(), entry.V(), entry.c(), entry.n(), entry.A());
			}
		}
		
		public override void OnWarning(int code, string message)
		{
			if (this.events != null)
			{
				this.events.XN(code, message);
			}
		}
		
		public void  OnRemoteEvent(int direction, string localPath, string remotePathName)
		{
			if (this.events != null)
			{
				this.events.YB(direction, localPath, remotePathName);
			}
		}
		
		/// <summary>
		/// Errors without file context are reported with empty local and remote paths.
		/// </summary>
		public override void  OnError(int code, string message)
		{
			ReportError(code, message, "", "");
		}
		
		public void  ReportError(int code, string message, string localPath, string remotePathName)
		{
			if (this.events != null)
			{
				this.events.qK(code, message, localPath, remotePathName);
			}
		}
		
		public void  OnTransferEvent(int direction, string localPath, string remotePathName)
		{
			if (this.events != null)
			{
				this.events.Yl(direction, localPath, remotePathName);
			}
		}
		
		/// <summary>
		/// The transfer loops read cancel[0] after this returns, so the handler can stop a transfer
		/// by setting it.
		/// </summary>
		public void  OnTransferProgress(int direction, string localPath, string remotePathName, long bytesTransferred, int percentDone, byte[] data, bool[] cancel)
		{
			if (this.events != null)
			{
				this.events.C(direction, localPath, remotePathName, bytesTransferred, percentDone, data, cancel);
			}
		}
		
		public string GetDefaultText()
		{
			string text = "";
			
			return text;
		}

		/// <summary>
		/// These ISessionHost members forward to the same event methods that direct transfers use.
		/// </summary>
		public void  OnStatusDetail(string source, int code, string message, string localPath, string remotePathName)
		{
			ReportError(code, message, localPath, remotePathName);
		}
		
		public void  OnTransferData(string source, int direction, string localPath, string remotePathName, string extra, long bytesTransferred, int percentDone, byte[] data, bool[] cancel)
		{
			OnTransferProgress(direction, localPath, remotePathName, bytesTransferred, percentDone, data, cancel);
		}
		
		public void  OnEntryEvent(string source, int direction, string localPath, string remotePathName, string extra, string[] values)
		{
			OnTransferEvent(direction, localPath, remotePathName);
		}
		
		public void  OnRemoteStatus(string source, int direction, string localPath, string remotePathName, string extra)
		{
			OnRemoteEvent(direction, localPath, remotePathName);
		}
		
		public void  OnDirectoryEntry(string source, DirectoryEntryInfo entry)
		{
			FilterDirectoryEntry(entry);
		}
		
		/// <summary>
		/// These host notifications have no effect in this session.
		/// </summary>
		public void  OnAuthBanner(string source, int code, string message, string detail, string extra, string value)
		{
			
		}
		
		public void  OnHostKeyChanged(string source, int code, string message, string detail, string extra, string value)
		{
			
		}
		
		public void  OnFileSkipped(string source, int code, string message, string detail, string extra, string value)
		{
			
		}
		
		public void  OnChannelEof(string source, int code, string message, string detail, string extra)
		{
			
		}
		
		public void  OnChannelClose(string source, int code, string message, string detail, string extra)
		{
			
		}
		
		public void  OnRequestFailed(string source, int code, string message, string detail)
		{
			
		}
		
		public void  OnRequestSucceeded(string source, int code, string message, string detail)
		{
			
		}
		
		public void  OnKeepAlive(string source, int code, string message, string detail, string extra)
		{
			
		}
		
		public void  OnUnknownMessage(string source, int code, string message, string detail, string extra, string value)
		{
			
		}
		
		public void  OnHostKeyPrompt(string source, int code, string message, string detail, string extra)
		{
			
		}
	}
}
