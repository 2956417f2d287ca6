/*
 * Runs one SFTP conversation over an SSH session channel, either as a client issuing file
 * operations or, when the transport implements ISftpSession, as a server answering them. Incoming
 * channel data is reassembled into whole SFTP messages by OnPacketReceived and queued in packets;
 * in server mode each message goes straight to a Handle method that calls sftpSession and replies.
 * In client mode every public operation becomes a StreamSession in requests, and OnClosed
 * repeatedly routes replies to the request whose pending id matches, then steps each request's
 * Mode state machine, sending the next packet through SendRequest. Synchronous callers pump that
 * loop in WaitForRequest until Mode reaches 99. Queues and flags are shared with the session
 * through syncLock, and Attach or InitializeSftp must run before any request so the protocol
 * version is negotiated.
 */
using System;
using System.Collections;


namespace DataProvider {
internal sealed class SftpChannel: SessionChannel {

        #region Private Data Members

        /// <summary>
        /// Set only by HandleInit in server mode; the Handle methods use it to decide which
        /// optional fields incoming requests carry and how attributes are written back, while
        /// client requests use protocolVersion.
        /// </summary>
        private int                negotiatedVersion   = 0;      // SFTP version negotiated when answering a remote client
        /// <summary>
        /// False only when the transport implements ISftpSession; it decides whether SendRequest
        /// stamps request ids, whether complete messages are dispatched at once, and which logger
        /// sees each packet.
        /// </summary>
        private bool               isClient            = true;
        private bool               overwriteExisting   = false;  // overwrite local file for downloads
        /// <summary>
        /// Passed as the first argument to the FileOps path helpers and copied into each request as
        /// Busy, so it shapes how relative paths are joined and what the root check compares
        /// against; GetCommand returns it.
        /// </summary>
        private bool               accepting           = false;
        /// <summary>
        /// Capped at maxProtocolVersion by InitializeSftp; version 4 and above adds attribute flag
        /// words, handle-based time setting and extension parsing on the client side.
        /// </summary>
        private int                protocolVersion     = 0;      // negotiated SFTP version
        private int                maxProtocolVersion  = 3;      // maximum SFTP version to negotiate
        private int                transferMode        = 0;
        /// <summary>
        /// Copied into requests as Attempts; ProcessWrite and ProcessRead read this field directly
        /// instead of the request copy.
        /// </summary>
        private int                bufferSize          = 0;      // read and write chunk size
        /// <summary>
        /// Both byte sequences are copied into requests as Key and Salt and handed to FileOps for
        /// transfer mode 1; InitializeSftp replaces secondaryBytes with the server's "newline"
        /// extension value.
        /// </summary>
        private byte[]             primaryBytes        = ByteConstants.ekc;
        private byte[]             secondaryBytes      = ByteConstants.p;
        /// <summary>
        /// Ensures only one thread steps the request queue in OnClosed; it is checked and set under
        /// syncLock.
        /// </summary>
        private bool               processing          = false;
        /// <summary>
        /// Incremented before use by SendRequest, so the first client request id is 1; INIT and
        /// server replies consume no id.
        /// </summary>
        private int                lastRequestId       = 0;
        /// <summary>
        /// The newest request sits at index 0 because AddRequest inserts at the front, so the
        /// highest index is the oldest request.
        /// </summary>
        private ItemList           requests            = new ItemList();
        /// <summary>
        /// Complete SFTP messages waiting to be routed or dispatched, oldest first; each is
        /// positioned just past its type byte.
        /// </summary>
        private ItemList           packets             = new ItemList();
        /// <summary>
        /// Taken from the session's or transport's P member so this channel and its owner serialize
        /// on one monitor; it stays null until Attach or the transport constructor sets it.
        /// </summary>
        private object             syncLock            = null;

        /// <summary>
        /// Milliseconds a cached handle stays valid after its last use; GetCachedHandle pushes the
        /// expiry forward on every hit.
        /// </summary>
        private int                handleLifetime      = 5000;
        /// <summary>
        /// Earliest time, on the IoUtil.UtcNowMillis clock, of the next periodic sweep of
        /// handleCache.
        /// </summary>
        private long               nextCacheSweep      = 0;
        /// <summary>
        /// Maps a path followed by the boolean's text to a ByteChunk whose Data is the remote
        /// handle and whose Offset is its expiry; a write handle for "/d/f" is stored under
        /// "/d/fFalse" and a read handle under "/d/fTrue".
        /// </summary>
        private Hashtable          handleCache         = new Hashtable();

        private int                receiveState        = 0;   // 0: read message length; 1: read message
        private byte[]             lengthBytes         = null;// network ordered bytes holding the length of the next SFTP message
        private int                lengthPosition      = 0;   // next free position in lengthBytes, ranged between [0, 4)
        private int                messageLength       = 0;   // the length of the SFTP message to be read
        private byte[]             messageBuffer       = null;// received SFTP message
        private int                messagePosition     = 0;   // next free position in messageBuffer
        /// <summary>
        /// Set while one thread drains packets in ProcessIncomingRequests, so a second receiving
        /// thread only queues its message and leaves it to the running loop.
        /// </summary>
        private bool               dispatching         = false;

        /// <summary>
        /// Language tag written after every status message SendStatus produces.
        /// </summary>
        private string             statusLanguage      = "";
        private ISftpSession       sftpSession         = null;
        private ISessionHandler    handler             = null;
        private bool               bufferedWrites      = false;
        private bool               preserveAttributes  = false;
        private bool               useLinkStat         = false;
        private bool               autoResolvePath     = true;
        private bool               caseInsensitiveMatch = true;
        /// <summary>
        /// Copied into requests as Depth; only values 2 and 3 add a control byte to REALPATH
        /// requests, so the default 1 sends the plain form.
        /// </summary>
        private int                canonicalizeMode    = 1;
        private int                readAheadCount      = 1;
        /// <summary>
        /// Copied into requests as BlockSize, the number of read or write packets uploads and
        /// downloads keep outstanding.
        /// </summary>
        private int                queueDepth          = 8;
        /// <summary>
        /// Copied into requests as Deadline, the resume offset; downloads and uploads reset this
        /// field to 0 once they start, so an offset applies to one transfer only.
        /// </summary>
        private long               startByte           = 0;
        /// <summary>
        /// Copied into requests as Timestamp; a positive value caps the bytes a download delivers,
        /// while 0 leaves it unlimited.
        /// </summary>
        private long               transferLimit       = 0;
        /// <summary>
        /// Filled by ProcessSpaceQuery, and set back to 0 together with totalSpace when a space
        /// query fails.
        /// </summary>
        private long               availableSpace      = 0;
        private long               totalSpace          = 0;


        private string             workingDirectory    = "";
        private string             remoteTarget        = "";
        private string             localPath           = "";
        private string             fileFilter          = "";
        private string             timeZone            = "";
        private string             execCommand         = "";
        /// <summary>
        /// Returned by GetFileAttributes without a server round trip when set; SetRemoteTarget and
        /// ClearCachedFileInfo drop it so that the next call queries the server.
        /// </summary>
        private EntryHeader        cachedFileInfo      = null;

        /// <summary>
        /// Copied into requests as Output and Input; when set, downloads write to and uploads read
        /// from these streams instead of the local file named by localPath.
        /// </summary>
        private StreamWrapper      outputStream        = null;
        private StreamWrapper      inputStream         = null;
        private EntryHeader        currentEntry        = null;
        /// <summary>
        /// Handle from the last OpenDirectory call; only one is kept, so a second OpenDirectory
        /// overwrites it and ReleaseOpenDirHandle closes only the latest.
        /// </summary>
        private byte[]             openDirHandle       = null;
        private int                cacheTimeout        = 2000;
        /// <summary>
        /// Hold values only while the progress callback in ProcessWrite runs, so the handler can
        /// read the write's start offset and directory during that call.
        /// </summary>
        private long               progressOffset      = 0;
        private string             progressPath        = "";
        #endregion Private Data Members


        /// <summary>
        /// Initializes the SFTP channel with the given channel type.
        /// </summary>
        internal SftpChannel(string channelType): base(channelType) {
            requests.Clear();
            packets.Clear();
            handleCache.Clear();
            Suspended = true;

            // lengthBytes must exist before OnPacketReceived reads a length prefix; its four bytes
            // are refilled for every message.
            lengthBytes = new byte[4];
            // Also allocates messageBuffer, so receiving can start without a separate
            // SetBufferSize call.
            SetBufferSize(32768);
            isClient = true;
            workingDirectory = ".";
        }

        /// <summary>
        /// Initializes the SFTP channel on the given transport.
        /// </summary>
        internal SftpChannel(SshTransportBase transport, string channelType, string channelName): base(transport, channelType, channelName) {
            requests.Clear();
            packets.Clear();
            handleCache.Clear();
            Suspended = true;

            lengthBytes = new byte[4];
            // The transport's P member becomes the shared monitor; the cast requires the transport
            // to be a ByteConstants and throws otherwise.
            syncLock = ((ByteConstants) transport).P;
            // A transport implementing ISftpSession makes this channel the server side: messages
            // are dispatched to the Handle methods and answered through sftpSession.
            isClient = !(transport is ISftpSession);
            // handler receives the progress and completion callbacks of the request processors;
            // Attach later replaces it with the session.
            if(transport is ISessionHandler) {
                handler = (ISessionHandler) transport;
            }
            if(transport is ISftpSession) {
                sftpSession = (ISftpSession) transport;
            }
        }

        /// <summary>
        /// Sets a flag indicating if existing local files are to be overwritten during downloads.
        /// </summary>
        public void SetOverwriteExisting(bool value) {
            overwriteExisting = value;
        }

        public void SetAccepting(bool value) {
            accepting = value;
        }

        /// <summary>
        /// The maximum SFTP version to offer during protocol initialization.
        /// </summary>
        public void SetMaxProtocolVersion(int value) {
            this.maxProtocolVersion = value;
        }

        public void SetTransferMode(int value) {
            transferMode = value;
        }

        /// <summary>
        /// Sets the chunk size for reading and writing data, limited to the range from 4096 to 131072 bytes.
        /// </summary>
        /// <param name="size">Byte count of the chunk size.</param>
        public void SetBufferSize(int size) {
			// For example 1000 becomes 4096, 200000 becomes 131072, and 65536 stays as it is.
			bufferSize = System.Math.Max(4096, System.Math.Min(size, 131072));
            // Leaves 256 bytes beyond one chunk for message headers and never goes below 32768, so
            // a 65536 chunk gives a 65792-byte buffer. The array is new, so a partly received body
            // held in the old buffer is not carried over.
            int capacity = System.Math.Max(bufferSize + 256, 32768);
            messageBuffer = new byte[capacity];
        }

        public void SetPrimaryBytes(byte[] value) {
            primaryBytes = value;
        }

        public void SetPrimaryFromString(string value) {
            primaryBytes = StringHelper.rZ(value);
        }

        public void SetSecondaryBytes(byte[] value) {
            secondaryBytes = value;
        }

        public void SetSecondaryFromString(string value) {
            secondaryBytes = StringHelper.rZ(value);
        }

        /// <summary>
        /// Sets the remote path used for operations in this client.
        /// </summary>
        public void SetWorkingDirectory(string path) {
            workingDirectory = path;
        }

        /// <summary>
        /// Changing the target also drops cachedFileInfo, so the next GetFileAttributes asks the
        /// server about the new path.
        /// </summary>
        public void SetRemoteTarget(string value) {
            remoteTarget = value;
            cachedFileInfo = null;
        }

        public void SetExecCommand(string value) {
            execCommand = value;
        }

        public void SetBufferedWrites(bool value) {
            bufferedWrites = value;
        }

        public void SetPreserveAttributes(bool value) {
            preserveAttributes = value;
        }

        public void SetUseLinkStat(bool value) {
            useLinkStat = value;
        }

        /// <summary>
        /// Sets the value indicating if the SFTP channel should resolve the initial remote path.
        /// </summary>
        public void SetAutoResolvePath(bool value) {
            autoResolvePath = value;
        }

        public void SetCaseInsensitiveMatch(bool value) {
            caseInsensitiveMatch = value;
        }

        public void SetFileFilter(string value) {
            fileFilter = value;
        }

        public void SetTimeZone(string value) {
            timeZone = value;
        }

        public void SetQueueDepth(int value) {
            queueDepth = value;
        }

        public void SetTransferLimit(long value) {
            transferLimit = value;
        }

        public void SetReadAheadCount(int value) {
            readAheadCount = value;
        }

        public void SetCacheTimeout(int value) {
            cacheTimeout = value;
        }


        public bool GetCommand() {
            bool result = accepting;
            return result;
        }

        public string GetWorkingDirectory() {
            string result = workingDirectory;
            return result;
        }

        public string GetIsDirectory() {
            string result = remoteTarget;
            return result;
        }

        public bool GetPendingBytes() {
            bool result = bufferedWrites;
            return result;
        }

        public bool ShouldPreserveAttributes() {
            bool result = preserveAttributes;
            return result;
        }

        public bool IsUsingLinkStat() {
            bool result = useLinkStat;
            return result;
        }

        public bool IsAutoResolvePath() {
            bool result = autoResolvePath;
            return result;
        }

        public bool HasBufferedData() {
            bool result = caseInsensitiveMatch;
            return result;
        }

        public string GetPrimaryString() {
            string result = StringHelper.rf(primaryBytes);
            return result;
        }

        public string GetSecondaryString() {
            string result = StringHelper.rf(secondaryBytes);
            return result;
        }

        public string HasDelimiter() {
            string result = fileFilter;
            return result;
        }

        public string GetTimeZone() {
            string result = timeZone;
            return result;
        }

        public string GetExecCommand() {
            string result = execCommand;
            return result;
        }

        public int GetTransferMode() {
            int result = transferMode;
            return result;
        }

        public int GetQueueDepth() {
            int result = queueDepth;
            return result;
        }

        public long GetTransferLimit() {
            long result = transferLimit;
            return result;
        }

        public long GetAvailableSpace() {
            long result = availableSpace;
            return result;
        }

        public long GetTotalSpace() {
            long result = totalSpace;
            return result;
        }

        public int GetReadAheadCount() {
            int result = readAheadCount;
            return result;
        }

        public int GetBufferSize() {
            int result = bufferSize;
            return result;
        }

        /// <summary>
        /// Gets the maximum SFTP protocol version to negotiate.
        /// </summary>
        public int GetMaxProtocolVersion() {
            int result = this.maxProtocolVersion;
            return result;
        }

        /// <summary>
        /// Gets the negotiated SFTP protocol version.
        /// </summary>
        public int GetProtocolVersion() {
            int result = protocolVersion;
            return result;
        }

        public EntryHeader GetCurrentEntry() {
            EntryHeader result = currentEntry;
            return result;
        }

        /// <summary>
        /// Resets the state used to reassemble received SFTP messages.
        /// </summary>
        public void ResetReceiveState() {
            // Returns the reassembler to waiting for a 4-byte length; a partly received message is
            // discarded.
            receiveState = 0;
            lengthBytes = new byte[4];
            lengthPosition = 0;
            messageLength = 0;
            messageBuffer = null;
            // Reallocates messageBuffer and also sets the chunk size back to 32768, replacing any
            // value set earlier through SetBufferSize.
            SetBufferSize(32768);
        }

        public void ClearCachedFileInfo() {
            cachedFileInfo = null;
        }

        public void EnqueuePacket(PacketBuffer packet) {
            // Monitor.Enter with the ref flag lets the finally block release the lock only if it
            // was actually taken; the same pattern guards every queue change in this class.
            bool locked = false;
            object lockObject = null;
            try {
                System.Threading.Monitor.Enter(lockObject = syncLock, ref locked);
                packets.Add(packet);
            } finally {
                if(locked) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Removes the cached handle of the given path and queues a request to close it.
        /// </summary>
        public void RemoveCachedResponse(string path) {
	        if( handleCache.Count == 0 ) {
		        return;
	        }

	        // Tries the read handle first and falls back to the write handle; only one of the two
	        // is closed per call, so a path with both cached needs two calls.
	        bool forRead = true;
	        byte[] handle = GetCachedHandle( path, forRead );
	        if( handle == null ) {
		        forRead = false;
		        handle = GetCachedHandle( path, forRead );
	        }
            if( handle == null ) {
		        return;
            }
	        // Removes with the same key form CacheHandle uses, the path followed by "True" or
	        // "False", before the close is sent, so the handle is no longer found while its close
	        // is in flight.
	        handleCache.Remove(path + forRead);
            object lockObject = null;
	        bool locked = false;
            try {
                System.Threading.Monitor.Enter(lockObject = syncLock, ref locked);
		        // QueueCloseHandle sends the close at once and leaves a status 19 request that
		        // OnClosed finishes when the reply arrives.
		        QueueCloseHandle(handle);
            } finally {
                if(locked) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Removes the cached handle of a path relative to a remote working directory.
        /// </summary>
        /// <param name="directory">Pathname of the remote working directory.</param>
        /// <param name="path">File pathname, either absolute or relative to the working directory.</param>
        public void InvalidateCachedPath(string directory, string path) {
	        string fullPath = path;
	        // A path that already starts with the root form FileOps.NormalizeRootSeparator returns
	        // is used unchanged; any other path is joined onto directory first, the same way the
	        // processors build request paths.
	        if(!fullPath.StartsWith(FileOps.NormalizeRootSeparator(accepting, "\\"), StringComparison.Ordinal)) {
		        fullPath = FileOps.ToVirtualPath(accepting, directory, path);
            }
	        RemoveCachedResponse(fullPath);
        }

        private void RemovePacket() {
            bool locked = false;
            object lockObject = null;
            try {
                System.Threading.Monitor.Enter(lockObject = syncLock, ref locked);
                packets.RemoveAt(0);
            } finally {
                if(locked) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        private PacketBuffer PeekPacket() {
            PacketBuffer result = (PacketBuffer) packets[0];
            return result;
        }

        private int GetPacketCount() {
            int result = packets.Count;
            return result;
        }

        private void CacheHandle(string path, bool forRead, byte[] handle) {
            // ByteChunk.Offset holds the expiry time; at a clock of 1,000,000 ms the entry expires
            // at 1,005,000 unless it is used again.
            ByteChunk entry = new ByteChunk(handle);
            entry.Offset = IoUtil.UtcNowMillis() + handleLifetime;
            SystemUtils.SyncSet(handleCache, path + forRead, entry);
        }

        private byte[] GetCachedHandle(string path, bool forRead) {
            ByteChunk entry = (ByteChunk) SystemUtils.SyncGet(handleCache, path + forRead);
            if (entry == null) {
                return null;
            } else {
                // A hit renews the expiry, so a handle used every few seconds never expires.
                entry.Offset = IoUtil.UtcNowMillis() + handleLifetime;
                return entry.Data;
            }
        }

        private ItemList CollectExpiredHandles() {
			// Sweeps only when cacheTimeout has elapsed since the last sweep or the cache holds at
			// least 500 entries; otherwise returns null, which CloseExpiredHandles treats as
			// nothing to close.
			if( IoUtil.UtcNowMillis() < nextCacheSweep && handleCache.Count < 500) {
				return null;
			}
			// Each pass widens the margin by 500 ms, evicting entries that would expire that much
			// later, until at most 500 remain. With 600 entries all expiring in 700 ms, the passes
			// at margin 0 and 500 evict nothing and the pass at 1000 evicts them all. The first
			// pass always runs.
			long margin = 0;
			ItemList expired = new ItemList();
			do {
				IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(handleCache);
				while(keys.MoveNext()) {
					string key = (string) keys.Current;
					ByteChunk entry = (ByteChunk) SystemUtils.SyncGet(handleCache, key);
					if( IoUtil.UtcNowMillis() + margin > entry.Offset) {
						handleCache.Remove(key);
						expired.Add(entry.Data);
					}
				}
				margin += 500;
			} while(handleCache.Count > 500);
			// The next periodic sweep is due cacheTimeout ms later, 2000 by default.
			nextCacheSweep = IoUtil.UtcNowMillis() + cacheTimeout;
			return expired;
        }

        private void AddRequest(StreamSession request) {
            bool locked = false;
            object lockObject = null;
            try {
                System.Threading.Monitor.Enter(lockObject = syncLock, ref locked);
                // Inserting at 0 keeps the newest request first, so OnClosed's reverse walk visits
                // requests in creation order.
                requests.Insert(0, request);
            } finally {
                if(locked) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        private StreamSession GetRequestAt(int index) {
            StreamSession result = (StreamSession) requests[index];
            return result;
        }

        private void RemoveRequest(StreamSession request) {
            bool locked = false;
            object lockObject = null;
            try {
                System.Threading.Monitor.Enter(lockObject = syncLock, ref locked);
		        requests.RemoveItem(request);
            } finally {
                if(locked) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        private int GetRequestCount() {
            int result = requests.Count;
            return result;
        }

        private void CloseExpiredHandles() {
            // Runs at the end of every OnClosed pass, while the caller already holds syncLock, so
            // expired handles are closed in the same pump that found them.
            ItemList expired = CollectExpiredHandles();
            int index = 0;
            while(expired != null && index < expired.Count) {
                QueueCloseHandle((byte[]) expired[index]);
                index++;
            }
        }

        private void QueueCloseHandle(byte[] handle) {
            StreamSession request = new StreamSession();
            // Status 19 has no case in OnClosed's step switch; the request is created already at
            // Mode 2 with its pending id so the routing loop can hand the reply to
            // ProcessCloseResponse.
            request.Status = 19;
            PacketBuffer packet = FileOps.CreateCommand((byte) 4);
            packet.WriteBytesPrefixed(handle);
            int id = SendRequest(packet); // send SSH_FXP_CLOSE
            request.PushPending(id);
            request.Mode = 2;
            AddRequest(request); // add request to request queue
        }

        protected internal override void OnPacketReceived(PacketBuffer packet) { // receive raw SFTP data
    		// The channel data begins with its byte count. SFTP messages may be split across
    		// channel packets or packed several into one, so the loop consumes the remaining bytes
    		// through two states until all are used.
    		int remaining = packet.ReadInt32();
            int count;
            while(remaining > 0) {
				if(receiveState == 0) {
					// read SFTP packet length
					count = System.Math.Min(remaining, 4 - lengthPosition);
					// A length prefix can arrive split as well; lengthPosition remembers how many
					// of its 4 bytes are in, for example 3 in one packet and 1 in the next.
					packet.ReadInto(lengthBytes, lengthPosition, count);
					lengthPosition += count;
					remaining -= count;
					if(lengthPosition < 4) {
						continue;
					}
					// set SFTP packet length
					messageLength = StringHelper.su(lengthBytes, 0);
					// A negative length is rejected with error 1105 before any buffer is sized
					// from it.
					if(messageLength < 0) {
						throw new ArchiveException(1105, "Received invalid SFTP message length: " + messageLength + ".");
					}
					// Body reading restarts at the front of messageBuffer for every message.
					this.messagePosition = 0;
					receiveState = 1;
					continue; // next, read message body
				}

				// read SFTP packet
    			count = System.Math.Min(remaining, messageLength - this.messagePosition);
				// count never exceeds what the current message still needs, so the bytes of the
				// next message stay in the packet for the following iteration.
				if(this.messagePosition + count > messageBuffer.Length) {
					// grow message buffer as the message body arrives
					int capacity = (int) System.Math.Min((long) messageLength, System.Math.Max((long) this.messagePosition + count, (long) messageBuffer.Length * 2));
					// Grows to at least what is needed, normally by doubling, but never past the
					// message length, and keeps the bytes already received. Example: buffer 32768,
					// message 100000, 32000 bytes held and 2000 arriving gives min(100000,
					// max(34000, 65536)) = 65536.
					byte[] grown = new byte[capacity];
					Array.Copy(messageBuffer, 0, grown, 0, this.messagePosition);
					messageBuffer = grown;
				}
				packet.ReadInto( messageBuffer , this.messagePosition , count);
				this.messagePosition += count;
				remaining -= count;
				if(this.messagePosition != messageLength) {
					continue; // message not received completely, continue this loop
				}
				// queue the complete SFTP message
				PacketBuffer message = new PacketBuffer(messageBuffer, 0, messageLength);
				// Consuming the type byte here means every consumer starts reading at the request
				// id, or at the version for INIT, while GetPacketType and GetInt32At still find
				// the type at absolute offset 0 and the id at offset 1.
				message.ReadByte();
				EnqueuePacket(message);
				// Server mode answers each message as soon as it is complete; client mode leaves
				// it queued until OnClosed routes it to its request.
				if(!isClient) {
	            	ProcessIncomingRequests();
				}
				// read the length of the next message
				lengthPosition = 0;
				receiveState = 0;
            }
        }

		private void ProcessIncomingRequests() {
			object lockObject = null;
			bool locked = false;
			try {
				System.Threading.Monitor.Enter(lockObject = syncLock, ref locked);
				// The check and the set happen under syncLock, so exactly one thread becomes the
				// dispatcher; a thread that finds dispatching set returns, and its message is
				// drained by the active loop.
				if(this.dispatching) {
					// somebody else is already handling this queue
					return;
				}
				this.dispatching = true;
			} finally {
				if(locked) {
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			try {
				// Runs until the queue is empty, which includes messages other threads queued
				// while this one was busy.
				while(GetPacketCount() > 0) {
					PacketBuffer packet = PeekPacket();
					RemovePacket();
					if(sftpSession != null) {
						// Each incoming message is passed to sftpSession.Nk with false before
						// dispatch; SendRequest passes outgoing ones with true.
						sftpSession.Nk(packet , false);
					}
					// Selects by the type byte at offset 0; REALPATH, READDIR and EXTENDED go to
					// handlers with empty bodies, so those requests get no reply.
					switch(GetPacketType(packet)) {
					case 1: HandleInit(packet); break;                  //# SSH_FXP_INIT #
					case 16: IgnoreRealPath(packet); break;             //# SSH_FXP_REALPATH #
					case 11: HandleOpenDirectory(packet); break;        //# SSH_FXP_OPENDIR #
					case 12: IgnoreReadDirectory(packet); break;        //# SSH_FXP_READDIR #
					case 4: HandleClose(packet); break;                 //# SSH_FXP_CLOSE #
					case 7: case 8: case 17: HandleStat(packet); break; //# SSH_FXP_LSTAT, SSH_FXP_FSTAT, SSH_FXP_STAT #
					case 13: HandleRemove(packet); break;               //# SSH_FXP_REMOVE #
					case 18: HandleRename(packet); break;               //# SSH_FXP_RENAME #
					case 15: HandleRemoveDirectory(packet); break;      //# SSH_FXP_RMDIR #
					case 14: HandleMakeDirectory(packet); break;        //# SSH_FXP_MKDIR #
					case 9: case 10: HandleSetStat(packet); break;      //# SSH_FXP_SETSTAT, SSH_FXP_FSETSTAT #
					case 3: HandleOpen(packet); break;                  //# SSH_FXP_OPEN #
					case 5: HandleRead(packet); break;                  //# SSH_FXP_READ #
					case 6: HandleWrite(packet); break;                 //# SSH_FXP_WRITE #
					case 200: IgnoreExtended(packet); break;            //# SSH_FXP_EXTENDED #
					default:
						GetSession().LogInfo("Received unsupported SFTP packet type: " + GetPacketType(packet) + ".");
						// The position is just past the type byte, so ReadInt32 yields the request
						// id to echo in the SSH_FX_OP_UNSUPPORTED status.
						SendStatus(packet.ReadInt32(), 8 /*SSH_FX_OP_UNSUPPORTED*/);
						break;
					}
				}
			} finally {
				// Clearing dispatching in finally under the lock means an exception from a handler
				// still lets the next received message start a new dispatch loop.
				bool unlocked = false;
				try {
					System.Threading.Monitor.Enter(lockObject = syncLock, ref unlocked);
					dispatching = false;
				} finally {
					if(unlocked) {
						System.Threading.Monitor.Exit(lockObject);
					}
				}
			}
		}

		public override void OnClosed() {
            // This is the client's main pump: it routes queued replies to their requests and then
            // advances every request's state machine by one pass. WaitForRequest and
            // ExecuteRequest call it in a loop until their request reaches Mode 99.
            if(GetSession()==null) {
                return;
            }
            lock(syncLock) {
                // If another thread is already pumping, this call waits briefly on syncLock, where
                // SendRequest's PulseAll can wake it, then returns so the caller's loop tries
                // again.
                if(processing) {
                    SystemUtils.WaitMonitor(syncLock, 20);
                    return;
                }
                processing = true;
            }
			bool completed = true;
            try {
				while(GetPacketCount() > 0) {
					PacketBuffer packet = PeekPacket();
					RemovePacket();
                    // Received messages keep their type at offset 0, so the request id is the int
                    // at offset 1.
                    int id = packet.GetInt32At(1);
                    // Each reply goes to the first request listing its id as pending; a reply that
                    // matches no request is dropped.
                    for(int index = 0; index < GetRequestCount(); index++) {
						StreamSession request = GetRequestAt(index);
						if(request.ContainsPending(id)) { // is pending request
							request.DispatchItem(packet);
							// Close requests for expired cached handles have no step in the switch
							// below, so they are finished as soon as their reply is routed.
							if(request.Status == 19) { // close of an expired handle
								ProcessCloseResponse(request);
							}
							break;
						}
                    }
                }
                lock(syncLock) {
					// Walks from the oldest request at the highest index to the newest; going
					// backwards also keeps the indices of unvisited requests valid when a
					// processor removes its own request.
					for(int index = GetRequestCount() - 1; index >= 0; index--) {
						StreamSession request = GetRequestAt(index);
						// A channel-level error recorded in lastError is copied into every
						// request, so processors that check Options on entry fail and report it.
						if(lastError != null) {
							request.Options = lastError;
						}
						switch(request.Status) {
							case 18: // write
								// ProcessWrite and ProcessRead return false while waiting for a
								// reply, which makes this pass wait below before returning.
								if(!ProcessWrite(request)) {
                                    completed = false;
								}
								break;
							case 17: // read
								if(!ProcessRead(request)) {
                                    completed = false;
								}
								break;

							case 4: // upload
							case 5: // upload with resume
								ProcessUpload(request);
								break;

							case 3: // download
								ProcessDownload(request);
								break;

							case 14: // open and close remote file
								ProcessRealPath(request);
								break;

							case 6: // remove file
								ProcessDelete(request);
								break;
							case 8: // directory listing
								ProcessListDirectory(request);
								break;
							case 9: // make directory
								ProcessCreateDirectory(request);
								break;
							case 10: // rmdir
								ProcessRemoveDirectory(request);
								break;

							case 7: // rename file
								ProcessRename(request);
								break;

							case 12: // set file properties
								ProcessSetAttributes(request);
								break;
							case 20: // file exists
								ProcessExists(request);
								break;
							case 13: // get file properties
								ProcessGetAttributes(request);
								break;
							case 21: // read link
								ProcessReadLink(request);
								break;

							case 22: // canonicalize remote path
								ProcessCanonicalize(request);
								break;

							case 16: // query remote file system space
								ProcessSpaceQuery(request);
								break;

							case 23: // open remote directory
								ProcessOpenDirectory(request);
								break;

							case 24: // open remote file
								ProcessOpenFile(request);
								break;

							case 25: // close remote handle
								ProcessCloseHandle(request);
								break;
						}
					}
					// The error is cleared after it has been handed out, so it does not fail
					// requests created later.
					lastError = null;
                    CloseExpiredHandles(); // close expired cached handles
				}
            } finally {
				// processing is cleared in finally, so an exception thrown by a processor does not
				// block later pumps.
				processing = false;
            }
			// When a read or write is still waiting, the caller is slowed by a short wait that
			// SendRequest's PulseAll can end early, followed by OnIdle, which has no body.
			if(!completed) {
				lock(syncLock) {
					SystemUtils.WaitMonitor(syncLock, 20);
				}
                OnIdle();
			}
        }

		protected internal void OnIdle() {
		}

		public void ExecuteRequest(string path, string name, long offset, int length, byte[] data) {
            // Blocks until the queued write reaches Mode 99. Unlike WaitForRequest it keeps the
            // request's tag and does not look at Options afterwards; failures reach the caller as
            // exceptions thrown out of OnClosed, for example after six failed opens in
            // ProcessWrite.
            StreamSession request = CreateOpenRequest(path, name, offset, length, data);
            try {
                while(request.Mode != 99) {
                    // Channel closure and a false Sb() end the wait with an error; otherwise each
                    // iteration gives the pump one more pass.
                    if(this.IsEofSent()) {
                        throw new ArchiveException("Channel is closed.");
                    }
                    if(GetSession().Sb()==false) {
                        throw new ArchiveException("Connection disconnected.");
                    }
                    OnClosed();
                }
            } catch(ArchiveException ex) {
                // The request is removed before rethrowing so later pumps do not step it again.
                RemoveRequest(request);
                throw ex;
            }
        }

        /// <summary>
        /// Adds a write request to the request queue.
        /// </summary>
        /// <param name="path">Remote directory.</param>
        /// <param name="name">Remote file name.</param>
        /// <param name="offset">Offset in the remote file at which writing starts.</param>
        /// <param name="length">Number of bytes to write.</param>
        /// <param name="data">Bytes to write.</param>
        public StreamSession CreateOpenRequest(string path, string name, long offset, int length, byte[] data) {
            StreamSession request = new StreamSession();
            // Status 18 requests are stepped by ProcessWrite. ReadCounter and WriteCounter both
            // start at the remote offset; WriteCounter advances as chunks are sent, while
            // ErrorCounter tracks the position inside data.
            request.Status = 18;
            request.Name = path;
            request.Label = name;
            request.ReadCounter = request.WriteCounter = offset;
            request.Threshold = length;
            request.Header = data;
            // A write handle cached for the same directory and name is reused, letting
            // ProcessWrite skip the open; the lookup also renews its expiry.
            request.Buffer = GetCachedHandle(path + name, false);
            request.Mode = 0;
            AddRequest(request);
            StreamSession result = request;
            return result;
        }

		/// <summary>
		/// Changes the current working directory.
		/// </summary>
		/// <param name="path">Path of working directory.</param>
		public void ChangeDirectory(string path) {
			if(path == null || path.Length == 0) {
				path = ".";
			}
			// The new path is combined with the current working directory through
			// FileOps.ToVirtualPath unless StringHelper.yC(workingDirectory) is true.
			if(!StringHelper.yC(workingDirectory)) {
				path = FileOps.ToVirtualPath(accepting, workingDirectory, path);
			}
			// With a session whose Sb() is true and autoResolvePath set, the server's REALPATH
			// answer replaces the joined path; EnsureTrailingSlash first turns "/home/u/docs" into
			// "/home/u/docs/". Canonicalize throws for a missing directory, and the working
			// directory then stays unchanged.
			if(GetSession() != null && GetSession().Sb() && autoResolvePath) {
				path = Canonicalize(EnsureTrailingSlash(path));
			}
			SetWorkingDirectory(path);
		}

        public void CancelOperation(string tag) {
	        object lockObject = null;
            bool locked = false;
            try {
                System.Threading.Monitor.Enter(lockObject = syncLock, ref locked);

		        // Marks the oldest queued request carrying the tag, and only that one. Processors
		        // that throw a preset Options on entry then fail with error 1040 on their next
		        // step and report it like any other error. A tag matching no request is ignored;
		        // tag must not be null because Equals is called on it.
		        for(int index = GetRequestCount() - 1; index >= 0; index--) {
			        StreamSession request = GetRequestAt(index);
                    if(tag.Equals(request.Tag)) {
				        request.Options = new ArchiveException(1040, "Operation has been canceled.");
				        break;
			        }
		        }
            } finally {
                if(locked) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Adds a request that opens and closes the remote file.
        /// </summary>
        /// <param name="async">"true" to return without waiting for the operation.</param>
        /// <returns>Request tag if "async" is "true", an empty string otherwise.</returns>
        public string ReadRealPath(bool async) {
	        // Status 14 is stepped by ProcessRealPath. Synchronous calls block in WaitForRequest
	        // and rethrow its error; asynchronous calls return the tag that the handler callbacks
	        // carry.
	        StreamSession request = CreateRequest(14);
	        if(async) {
                 return request.Tag;
            } else {
                WaitForRequest(request);
                 return "";
            }
        }

        private void ProcessRealPath(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
	        try {
		        // An error set before this step, by CancelOperation or from lastError in OnClosed,
		        // aborts the request through the shared catch block.
		        if(request.Options != null) {
					throw request.Options;
                }
		        // Each case sends a packet and falls through with goto to wait for its reply; when
		        // no reply has arrived the case breaks, and the unchanged Mode makes the next pump
		        // resume at the same point. Mode 11 marks completion and 99 means the request has
		        // been removed.
		        switch(request.Mode) {
		        case 0: // build SSH_FXP_OPEN request
			        string path = request.Label;
			        // Label is the file name; a name that does not already start with the root
			        // form from FileOps.NormalizeRootSeparator is joined onto the directory held
			        // in Name.
			        if(!request.Label.StartsWith(FileOps.NormalizeRootSeparator(request.Busy, "\\"), System.StringComparison.Ordinal)) {
				        path = FileOps.ToVirtualPath(request.Busy, request.Name, request.Label);
                    }
			        packet = FileOps.CreateEntry(request.Name, path, request.Status, 0, protocolVersion, request.Sequence, request.Eof, request.Busy, "\\", GetSession().fD());
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 2;
			        goto case 2;
		        case 2: // read SSH_FXP_HANDLE response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        // CheckResponse throws unless the reply is an SSH_FXP_HANDLE with the expected
			        // id; a STATUS error becomes error 1103 carrying the server's text.
			        CheckResponse(response, 102, 0, id, "Open remote file");
			        request.Buffer = response.ReadBlock();
			        request.PopPending();
			        request.DequeueItem();
			        // The handle is closed straight away; the request only checks that the file
			        // can be opened and closed.
			        request.Mode = 7;
                    goto case 7;
		        case 7: // build SSH_FXP_CLOSE request
			        packet = FileOps.CreateCommand((byte) 4);
			        packet.WriteBytesPrefixed(request.Buffer);
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 8;
			        goto case 8;
		        case 8: // read response
					if(request.ItemCount() == 0) { // no response received
						GetSession().fy();
						break;
					}
					id = request.PeekPending();
					response = request.PeekItem();
					CheckResponse(response, 101, 0, id, "Close file handle");
					request.PopPending();
					request.DequeueItem();
					request.Mode = 11;
					break;
				}
			} catch(Exception ex) {
				if(ex is ArchiveException) {
					request.Options = (ArchiveException) ex;
				} else {
					request.Options = new ArchiveException(ex);
				}
				handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
				request.Mode = 11;
			}
			// The result callback is sent only when StringHelper.yC(Tag) is false; WaitForRequest
			// sets the tag to an empty string, so synchronous callers get the outcome as the
			// thrown Options instead.
			if(request.Mode == 11) {
				if(!StringHelper.yC(request.Tag)) {
                    int code = request.Options == null ? 0 : request.Options.U();
                    string message = request.Options == null ? "" : request.Options.A();
                    handler.DD(request.Tag, code, message, request.Label, request.Name);
				}
				request.Mode = 99;
				RemoveRequest(request);
			}
		}

        public string DeleteFile(bool async) {
            StreamSession request = CreateRequest(6);
            if(async) {
                 return request.Tag;
            } else {
                WaitForRequest(request);
                 return "";
            }
        }

        private void ProcessDelete(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
	        try {
		        if(request.Options != null) {
                    throw request.Options;
                }
		        switch(request.Mode) {
		        case 0: // build SSH_FXP_REMOVE request
			        string path = request.Label;
			        if(!request.Label.StartsWith(FileOps.NormalizeRootSeparator(request.Busy, "\\"), System.StringComparison.Ordinal)) {
				        path = FileOps.ToVirtualPath(request.Busy, request.Name, request.Label);
                    }
			        packet = FileOps.CreateCommand((byte) 13);
			        // The reply is a plain STATUS: code 0 finishes the request, any other code
			        // raises error 1103 with the server's message.
			        packet.WriteEncoded(path, GetSession().fD());
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 2;
			        goto case 2;
		        case 2: // read SSH_FXP_STATUS response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 101, 0, id, "File delete");
			        request.PopPending();
			        request.DequeueItem();
			        request.Mode = 11;
			        break;
		        }
	        } catch(Exception ex) {
		        if(ex is ArchiveException) {
			        request.Options = (ArchiveException) ex;
		        } else {
			        request.Options = new ArchiveException(ex);
		        }
		        handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
		        request.Mode = 11;
	        }
	        if(request.Mode == 11) {
                int code = request.Options == null ? 0 : request.Options.U();
                string message = request.Options == null ? "" : request.Options.A();
		        if(!StringHelper.yC(request.Tag)) {
                    handler.DR(request.Tag, code, message, request.Label, request.Name);
		        }
		        request.Mode = 99;
		        RemoveRequest(request);
	        }
        }

        public string RenameFile(string newName, bool async) {
            StreamSession request = CreateRequest(7);
            request.Suffix = newName;
            if(async) {
                 return request.Tag;
            } else {
                WaitForRequest(request);
                 return "";
            }
        }

        private void ProcessRename(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
	        try {
		        if(request.Options != null) {
                    throw request.Options;
                }
		        switch(request.Mode) {
		        case 0: // build SSH_FXP_RENAME request
			        // Only the new name gets the root check; the old name in Label is always
			        // joined onto the directory in Name through ToVirtualPath, whatever its form.
			        string target = request.Suffix;
			        if(!request.Suffix.StartsWith(FileOps.NormalizeRootSeparator(request.Busy, "\\"), System.StringComparison.Ordinal)) {
				        target = FileOps.ToVirtualPath(request.Busy, request.Name, request.Suffix);
                    }
			        string source = FileOps.ToVirtualPath(request.Busy, request.Name, request.Label);
			        packet = FileOps.CreateCommand((byte) 18);
			        packet.WriteEncoded(source, GetSession().fD());
			        packet.WriteEncoded(target, GetSession().fD());
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 2;
			        goto case 2;
		        case 2: // read SSH_FXP_STATUS response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 101, 0, id, "File rename");
			        request.PopPending();
			        request.DequeueItem();
			        request.Mode = 11;
			        break;
		        }
	        } catch(Exception ex) {
		        if(ex is ArchiveException) {
			        request.Options = (ArchiveException) ex;
		        } else {
			        request.Options = new ArchiveException(ex);
		        }
		        handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
		        request.Mode = 11;
	        }
	        if(request.Mode == 11) {
                int code = request.Options == null ? 0 : request.Options.U();
                string message = request.Options == null ? "" : request.Options.A();
		        if(!StringHelper.yC(request.Tag)) {
                    // The rename callback receives both the old name from Label and the new one
                    // from Suffix.
                    handler.bf(request.Tag, code, message, request.Label, request.Name, request.Suffix);
		        }
		        request.Mode = 99;
		        RemoveRequest(request);
	        }
        }

        public bool CheckFileExists(bool async) {
            StreamSession request = CreateRequest(20);
            // Asynchronous calls return false at once, because the answer is only stored on the
            // request when it completes.
            if(async) {
                return false;
            } else {
                WaitForRequest(request);
                // IsDisposed carries the existence answer that ProcessExists stores.
                return request.IsDisposed;
            }
        }

        private void ProcessExists(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
	        try {
		        switch(request.Mode) {
		        case 0: // build SSH_FXP_STAT request
			        string path = request.Label;
			        if(!path.StartsWith(FileOps.NormalizeRootSeparator(request.Busy, "\\"), System.StringComparison.Ordinal)) {
				        path = FileOps.ToVirtualPath(request.Busy, request.Name, path);
                    }
			        packet = FileOps.CreateCommand((byte) 17);
			        packet.WriteEncoded(path, GetSession().fD());
			        // From version 4 the STAT request carries an attribute-flags word; 0 asks for
			        // no attribute fields, as only the reply type and status are used.
			        if(protocolVersion >= 4) {
                        packet.WriteInt32(0);
                    }
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 2;
			        goto case 2;
		        case 2: // read SSH_FXP_ATTRS or SSH_FXP_STATUS response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        // Status 2, SSH_FX_NO_SUCH_FILE, is let through so a missing file is an answer
			        // rather than an error; any other failing status still throws.
			        CheckResponse(response, 105, 2, id, "Get file properties");
			        // A STATUS reply gives false only for code 2, read at offset 5 after the type
			        // and id; an ATTRS reply gives true. So status 2 yields false and an attribute
			        // block yields true.
			        if(GetPacketType(response) == 101) {
				        request.IsDisposed = !(response.GetInt32At(5) == 2);
			        } else {
				        request.IsDisposed = GetPacketType(response) == 105;
			        }
			        request.PopPending();
			        request.DequeueItem();
			        request.Mode = 11;
			        break;
		        }
	        } catch(Exception ex) {
		        if(ex is ArchiveException) {
			        request.Options = (ArchiveException) ex;
		        } else {
			        request.Options = new ArchiveException(ex);
		        }
		        handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
		        request.Mode = 11;
	        }
	        if(request.Mode == 11) {
		        request.Mode = 99;
		        RemoveRequest(request);
	        }
        }

        public EntryHeader GetFileAttributes(bool async) {
            // A cached value skips the request entirely, so no server call is made.
            if(cachedFileInfo != null) {
                return cachedFileInfo;
            }
            StreamSession request = CreateRequest(13);
            if(async) {
                return null;
            } else {
                WaitForRequest(request);
                // WaitForRequest throws on failure, so reaching this point means Reporter holds
                // the attributes parsed by ProcessGetAttributes.
                return request.Reporter;
            }
        }

        private void ProcessGetAttributes(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
	        try {
		        switch(request.Mode) {
		        case 0: // build SSH_FXP_LSTAT or SSH_FXP_STAT request
			        string path = request.Label;
			        if(!path.StartsWith(FileOps.NormalizeRootSeparator(request.Busy, "\\"), System.StringComparison.Ordinal)) {
				        path = FileOps.ToVirtualPath(request.Busy, request.Name, path);
                    }
			        // LSTAT (7) is sent when useLinkStat was set at request creation, so a
			        // symbolic link reports its own attributes; STAT (17) otherwise.
			        packet = FileOps.CreateCommand(request.Paused ? (byte) 7 : (byte) 17);
			        packet.WriteEncoded(path, GetSession().fD());
			        if(protocolVersion >= 4) {
                        // 0xFFFF requests all attribute fields from version 4 servers.
                        packet.WriteInt32(0xFFFF);
                    }
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 2;
			        goto case 2;
		        case 2: // read SSH_FXP_ATTRS response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 105, 0, id, "Get file properties");
			        // EntryHeader parses the attribute block using the negotiated version, because
			        // the layout differs between versions.
			        request.Reporter = new EntryHeader(response, protocolVersion);
			        request.PopPending();
			        request.DequeueItem();
			        request.Mode = 11;
			        break;
		        }
	        } catch(Exception ex) {
		        if(ex is ArchiveException) {
			        request.Options = (ArchiveException) ex;
		        } else {
			        request.Options = new ArchiveException(ex);
		        }
		        handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
		        request.Mode = 11;
	        }
	        if(request.Mode == 11) {
		        request.Mode = 99;
		        RemoveRequest(request);
	        }
        }

        public string SetFileAttributes(EntryHeader attributes, bool async) {
            StreamSession request = CreateRequest(12);
            // The attributes to send travel in Reporter; ProcessSetAttributes writes them into the
            // packet.
            request.Reporter = attributes;
            if(async) {
                 return request.Tag;
            } else {
                WaitForRequest(request);
                 return "";
            }
        }

        private void ProcessSetAttributes(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
	        try {
		        if(request.Options != null) {
                    throw request.Options;
                }
		        switch(request.Mode) {
		        case 0:
			        // From version 4 the file is opened and the attributes are applied to its
			        // handle with FSETSTAT, then the handle is closed; older versions use SETSTAT
			        // by path and need no open or close.
			        if(protocolVersion >= 4) {
				        request.Mode = 3;
				        goto case 3;
			        }
			        request.Mode = 9;
			        goto case 9;
		        case 3: // build SSH_FXP_OPEN request
			        // This open uses the channel's current workingDirectory, remoteTarget,
			        // startByte, transferMode, overwriteExisting and accepting rather than the
			        // values copied into the request, so changing those fields before the request
			        // runs changes which file is opened.
			        packet = FileOps.CreateEntry(workingDirectory, remoteTarget, 14, startByte, protocolVersion, transferMode, overwriteExisting, accepting, "\\", GetSession().fD());
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 4;
			        goto case 4;
		        case 4: // read SSH_FXP_HANDLE response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 102, 0, id, "Open remote file");
			        request.Buffer = response.ReadBlock();
			        request.PopPending();
			        request.DequeueItem();
			        request.Mode = 9;
			        goto case 9;
		        case 9: // build SSH_FXP_FSETSTAT or SSH_FXP_SETSTAT request
			        packet = null;
			        // Buffer is set only by the open in case 4, so it alone decides between
			        // FSETSTAT on the handle and SETSTAT by path.
			        if(request.Buffer != null) {
				        packet = FileOps.CreateCommand((byte) 10);
				        packet.WriteBytesPrefixed(request.Buffer);
			        } else {
				        string path = FileOps.ToVirtualPath(accepting, workingDirectory, remoteTarget);
				        packet = FileOps.CreateCommand((byte) 9);
				        packet.WriteEncoded(path, GetCharset());
			        }
			        request.Reporter.WriteTo(packet, protocolVersion);
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 10;
			        goto case 10;
		        case 10: // read response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 101, 0, id, "Set file properties");
			        request.PopPending();
			        request.DequeueItem();
			        // A handle opened for this request is closed next; the SETSTAT path finishes
			        // here.
			        if(request.Buffer != null) {
				        request.Mode = 7;
				        goto case 7;
			        }
			        request.Mode = 11;
			        break;
		        case 7: // build SSH_FXP_CLOSE request
			        packet = FileOps.CreateCommand((byte) 4);
			        packet.WriteBytesPrefixed(request.Buffer);
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 8;
			        goto case 8;
		        case 8: // read response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 101, 0, id, "Close file handle");
			        request.PopPending();
			        request.DequeueItem();
			        request.Mode = 11;
			        break;
		        }
	        } catch(Exception ex) {
		        if(ex is ArchiveException) {
			        request.Options = (ArchiveException) ex;
		        } else {
			        request.Options = new ArchiveException(ex);
		        }
		        handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
		        request.Mode = 11;
	        }
	        if(request.Mode == 11) {
                int code = request.Options == null ? 0 : request.Options.U();
                string message = request.Options == null ? "" : request.Options.A();
		        if(!StringHelper.yC(request.Tag)) {
                    handler.Dw(request.Tag, code, message, request.Label, request.Name);
		        }
		        request.Mode = 99;
		        RemoveRequest(request);
	        }
        }

        public string CreateDirectory(string path, bool async) {
            StreamSession request = CreateRequest(9);
            // Comment carries the path to create; ProcessCreateDirectory creates each missing
            // component in turn.
            request.Comment = path;
            if(async) {
                 return request.Tag;
            } else {
                WaitForRequest(request);
                 return "";
            }
        }

        private void ProcessCreateDirectory(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
	        try {
		        if(request.Options != null) {
                    throw request.Options;
                }
		        switch(request.Mode) {
		        case 0: // split the path into the directories to create
			        string root;
			        // An absolute path is built up from "/", a relative one from the working
			        // directory held in Name.
			        if(request.Comment.StartsWith(AlgorithmRegistry.PathSeparatorText, System.StringComparison.Ordinal)) {
				        root = "/";
			        } else {
				        root = request.Name;
			        }
			        // The components are queued in Entries and Comment becomes the path built so
			        // far. For "a/b" under "/home/u/", the processor checks and if needed creates
			        // the joined path for a, then the one for a/b.
			        string[] segments = StringHelper.OF(request.Comment, AlgorithmRegistry.PathSeparatorText);
			        request.Comment = root;
			        for(int index = 0; index < segments.Length; index++) {
				        request.Entries.Add(segments[index]);
			        }
			        request.Mode = 1;
			        goto case 1;
		        case 1: // build SSH_FXP_STAT request for the next directory
			        // Running out of components finishes the request, including when every
			        // component already existed.
			        if(request.Entries.Count == 0) {
				        request.Mode = 11;
				        break;
			        }
			        // The next component is appended to the path built so far and removed from the
			        // queue; a result still lacking the root form is joined onto Name.
			        request.Comment = FileOps.ToVirtualPath(request.Busy, request.Comment, (string) request.Entries[0]);
			        request.Entries.RemoveAt(0);
			        if(!request.Comment.StartsWith(FileOps.NormalizeRootSeparator(request.Busy, "\\"), System.StringComparison.Ordinal)) {
				        request.Comment = FileOps.ToVirtualPath(request.Busy, request.Name, request.Comment);
			        }
			        packet = FileOps.CreateCommand((byte) 17);
			        packet.WriteEncoded(request.Comment, GetSession().fD());
			        // Version 4 and above adds a flags word of 0 so no attributes come back.
			        if(protocolVersion >= 4) {
				        packet.WriteInt32(0);
			        }
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 2;
			        goto case 2;
		        case 2: // read SSH_FXP_ATTRS or SSH_FXP_STATUS response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        // Status 2 (no such file) is allowed; any other error status throws, so for
			        // example a permission failure stops the whole chain.
			        CheckResponse(response, 105, 2, id, "Get file properties");
			        request.PopPending();
			        request.DequeueItem();
			        // A STATUS with a code other than 2, such as 0, and an ATTRS reply both mean
			        // the component is present and the next one is checked; only code 2 falls
			        // through to MKDIR.
			        if(GetPacketType(response) == 101) {
				        if(response.GetInt32At(5) != 2) {
					        request.Mode = 1;
					        goto case 1;
				        }
			        } else if(GetPacketType(response) == 105) { // directory exists
				        request.Mode = 1;
				        goto case 1;
			        }
			        request.Mode = 5;
			        goto case 5;
		        case 5: // build SSH_FXP_MKDIR request
			        packet = FileOps.CreateCommand((byte) 14);
			        packet.WriteEncoded(request.Comment, GetSession().fD());
			        // An attribute block with flags 0 sets no attributes; the extra type byte 2 is
			        // added when maxProtocolVersion, the configured maximum rather than the
			        // negotiated version, is 4 or higher.
			        packet.WriteInt32(0);
			        if(this.maxProtocolVersion >= 4) {
				        packet.WriteByteValue(2);
			        }
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 6;
			        goto case 6;
		        case 6: // read response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 101, 0, id, "Make directory");
			        request.PopPending();
			        request.DequeueItem();
			        // After creating a component the next one is checked; a failing MKDIR throws
			        // error 1103 and stops the chain, leaving earlier components in place.
			        request.Mode = 1;
			        goto case 1;
		        }
	        } catch(Exception ex) {
		        if(ex is ArchiveException) {
			        request.Options = (ArchiveException) ex;
		        } else {
			        request.Options = new ArchiveException(ex);
		        }
		        handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
		        request.Mode = 11;
	        }
	        if(request.Mode == 11) {
                int code = request.Options == null ? 0 : request.Options.U();
                string message = request.Options == null ? "" : request.Options.A();
		        if(!StringHelper.yC(request.Tag)) {
                    handler.wc(request.Tag, code, message, request.Name);
		        }
		        request.Mode = 99;
		        RemoveRequest(request);
	        }
        }

        public string RemoveDirectory(string path, bool async) {
            StreamSession request = CreateRequest(10);
            request.Comment = path;
            if(async) {
                 return request.Tag;
            } else {
                WaitForRequest(request);
                 return "";
            }
        }

        private void ProcessRemoveDirectory(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
	        try {
		        if(request.Options != null) {
                    throw request.Options;
                }
		        switch(request.Mode) {
		        case 0: // build SSH_FXP_RMDIR request
			        string path;
			        // Here an absolute path is recognized by AlgorithmRegistry.PathSeparatorText
			        // rather than the NormalizeRootSeparator form used for files; anything else is
			        // joined onto Name.
			        if(request.Comment.StartsWith(AlgorithmRegistry.PathSeparatorText, System.StringComparison.Ordinal)) {
				        path = request.Comment;
			        } else {
				        path = FileOps.ToVirtualPath(request.Busy, request.Name, request.Comment);
			        }
			        packet = FileOps.CreateCommand((byte) 15);
			        packet.WriteEncoded(path, GetSession().fD());
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 2;
			        goto case 2;
		        case 2: // read SSH_FXP_STATUS response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 101, 0, id, "Remove directory");
			        request.PopPending();
			        request.DequeueItem();
			        request.Mode = 11;
			        break;
		        }
	        } catch(Exception ex) {
		        if(ex is ArchiveException) {
			        request.Options = (ArchiveException) ex;
		        } else {
			        request.Options = new ArchiveException(ex);
		        }
		        handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
		        request.Mode = 11;
	        }
	        if(request.Mode == 11) {
                int code = request.Options == null ? 0 : request.Options.U();
                string message = request.Options == null ? "" : request.Options.A();
		        if(!StringHelper.yC(request.Tag)) {
                    handler.DV(request.Tag, code, message, request.Comment, request.Name);
		        }
		        request.Mode = 99;
		        RemoveRequest(request);
	        }
        }

        public string ReadDirectoryListing(bool async) {
            // Status 8 lists the directory in Name; the remote target copied into Label acts as
            // the name mask.
            StreamSession request = CreateRequest(8);
            if(async) {
                 return request.Tag;
            } else {
                WaitForRequest(request);
                 return "";
            }
        }

        private void ProcessListDirectory(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
	        try {
		        if(request.Options != null) {
                    throw request.Options;
                }
		        switch(request.Mode) {
		        case 0:
			        // Mode 0 only forwards to the open step.
			        request.Mode = 3;
			        goto case 3;
		        case 3: // build SSH_FXP_OPENDIR request
			        packet = FileOps.CreateCommand((byte) 11);
			        // The directory in Name is opened as sent, without joining or root checks.
			        packet.WriteEncoded(request.Name, GetSession().fD());
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 4;
			        goto case 4;
		        case 4: // read SSH_FXP_HANDLE response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 102, 0, id, "Open remote directory");
			        request.Buffer = response.ReadBlock();
			        request.PopPending();
			        request.DequeueItem();
			        // handler.bO is called once the handle is open, before any entry is read.
			        handler.bO(request.Tag, 1, "", request.Label, request.Name, new string[]{""});
			        request.Mode = 1;
			        goto case 1;
		        case 1: // build SSH_FXP_READDIR request
			        // READDIR is repeated on the same handle, each reply carrying a batch of
			        // entries, until the server answers with status 1.
			        packet = FileOps.CreateCommand((byte) 12);
			        packet.WriteBytesPrefixed(request.Buffer);
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 2;
			        goto case 2;
		        case 2: // read SSH_FXP_NAME response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        // Status 1, SSH_FX_EOF, is allowed so the end of the listing is not an error.
			        CheckResponse(response, 104, 1, id, "Read remote directory");
			        request.PopPending();
			        request.DequeueItem();
			        if(GetPacketType(response) == 104) {
				        int count = response.ReadInt32();
				        for(int index = 0; index < count; index++) {
					        string fileName = response.ReadEncodedString(GetSession().fD());
					        string longName = fileName;
					        // Only versions up to 3 send a separate long name; for later versions
					        // the short name is used for both.
					        if(protocolVersion <= 3) {
						        longName = response.ReadEncodedString(GetSession().fD());
					        }
					        EntryHeader attributes = new EntryHeader(response, protocolVersion);
					        // currentEntry exposes the raw attributes through GetCurrentEntry
					        // while handler.NG runs and is cleared after each entry.
					        currentEntry = attributes;
					        // The write time is formatted with the pattern "MM/dd/yyyy HH:mm:ss"
					        // and the timeZone value that was copied into Path.
					        FileEntry entry = new FileEntry(longName, fileName, attributes.IsDirectory, attributes.IsSymlink, attributes.Size, FileOps.FormatTimestamp(attributes.WriteTime, request.Path, "MM/dd/yyyy HH:mm:ss"));
					        // An empty Label matches every entry. When StringHelper.yC(Source) is
					        // false, Label and the fileFilter in Source go to StringHelper.yJ and
					        // an entry matches if any returned mask does; otherwise Label is the
					        // single mask. CanWrite, copied from caseInsensitiveMatch, is passed
					        // to the matcher.
					        bool matches = request.Label == null || request.Label.Length == 0;
					        if(!matches) {
						        if(!StringHelper.yC(request.Source)) {
							        string[] masks = StringHelper.yJ(request.Label, request.Source, true);
							        for(int maskIndex = 0; maskIndex < masks.Length && !matches; maskIndex++) {
								        matches = WildcardMatcher2.MatchesIgnoreCase(fileName, masks[maskIndex], request.CanWrite);
							        }
						        } else {
							        matches = WildcardMatcher2.MatchesIgnoreCase(fileName, request.Label, request.CanWrite);
						        }
					        }
					        if(matches) {
						        handler.NG(request.Tag, entry);
					        }
					        currentEntry = null;
				        }
			        } else if(GetPacketType(response) == 101) { // end of listing
				        // The end of the listing closes the directory handle before finishing.
				        request.Mode = 7;
				        goto case 7;
			        }
			        // Any other reply, normally a NAME batch, leads to another READDIR.
			        request.Mode = 1;
			        goto case 1;
		        case 7: // build SSH_FXP_CLOSE request
			        packet = FileOps.CreateCommand((byte) 4);
			        packet.WriteBytesPrefixed(request.Buffer);
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 8;
			        goto case 8;
		        case 8: // read response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 101, 0, id, "Close file handle");
			        request.PopPending();
			        request.DequeueItem();
			        request.Mode = 11;
			        break;
		        }
	        } catch(Exception ex) {
		        if(ex is ArchiveException) {
			        request.Options = (ArchiveException) ex;
		        } else {
			        request.Options = new ArchiveException(ex);
		        }
		        handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
		        request.Mode = 11;
	        }
	        if(request.Mode == 11) {
                int code = request.Options == null ? 0 : request.Options.U();
                string message = request.Options == null ? "" : request.Options.A();
		        // handler.De is called on every completion, success or failure, before the
		        // tag-gated wP callback.
		        handler.De(request.Tag, 1, "", request.Label, request.Name);
		        if(!StringHelper.yC(request.Tag)) {
                    handler.wP(request.Tag, code, message, request.Name);
		        }
		        request.Mode = 99;
		        RemoveRequest(request);
	        }
        }

		/// <summary>
		/// Reads the target of a remote symbolic link.
		/// </summary>
		/// <param name="path">Remote path of the link.</param>
		/// <param name="async">"true" to return without waiting for the operation.</param>
		/// <returns>The link target, or an empty string if "async" is "true".</returns>
		public string ResolveLinkTarget(string path, bool async) {
			StreamSession request = CreateRequest(21);
			// Name is overwritten with the link path, so the working directory is not joined to
			// it.
			request.Name = path;
			if(async) {
				return "";
			} else {
				WaitForRequest(request);
				// Comment holds the target that ProcessReadLink stored.
				return request.Comment;
			}
        }

		private void ProcessReadLink(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
			try {
				switch(request.Mode) {
				case 0: // build SSH_FXP_READLINK request
					// READLINK needs version 3 or later; with an older server error 1103 is raised
					// without sending anything.
					if(protocolVersion < 3) {
						throw new ArchiveException(1103, "Not supported for SFTP version " + protocolVersion);
					}
					packet = FileOps.CreateCommand((byte) 19);
					packet.WriteEncoded(request.Name, GetCharset());
					id = SendRequest(packet);
					request.PushPending(id);
					request.Mode = 2;
					goto case 2;
				case 2: // read SSH_FXP_NAME response
					if(request.ItemCount() == 0) { // no response received
						GetSession().fy();
						break;
                    }
					id = request.PeekPending();
					response = request.PeekItem();
					// Status 5 passes CheckResponse and is turned into error 1106 just below.
					CheckResponse(response, 104, 5, id, "Read link.");
					if(response.GetInt32At(5) == 5) {
						string message = "Cannot resolve symbol link \"" + request.Name + "\": link target does not exist.";
						throw new ArchiveException(1106, message);
					}
					// Skips the name count and takes the first name as the link target.
					response.ReadInt32();
					request.Comment = response.ReadEncodedString(GetCharset());
					request.PopPending();
					request.DequeueItem();
					request.Mode = 11;
					break;
				}
			} catch(Exception ex) {
				if(ex is ArchiveException) {
					request.Options = (ArchiveException) ex;
				} else {
					request.Options = new ArchiveException(ex);
				}
				handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
				request.Mode = 11;
			}
			if(request.Mode == 11) {
				request.Mode = 99;
				RemoveRequest(request);
			}
		}

        /// <summary>
        /// Opens a remote directory and keeps its handle.
        /// </summary>
        /// <param name="path">Remote directory path.</param>
        public void OpenDirectory(string path) {
            // The handle lands in openDirHandle rather than on the request, and stays open until
            // ReleaseOpenDirHandle.
            StreamSession request = CreateRequest(23);
            request.Name = path;
            WaitForRequest(request);
        }

        private void ProcessOpenDirectory(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
	        try {
		        switch(request.Mode) {
		        case 0: // build SSH_FXP_OPENDIR request
			        packet = FileOps.CreateCommand((byte) 11);
			        packet.WriteEncoded(request.Name, GetCharset());
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 2;
			        goto case 2;
		        case 2: // read SSH_FXP_HANDLE response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 102, 0, id, "Open remote directory");
			        openDirHandle = response.ReadBlock();
			        request.PopPending();
			        request.DequeueItem();
                    request.Mode = 11;
			        break;
		        }
	        } catch(Exception ex) {
		        if(ex is ArchiveException) {
			        request.Options = (ArchiveException) ex;
		        } else {
			        request.Options = new ArchiveException(ex);
		        }
		        handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
		        request.Mode = 11;
	        }
	        if(request.Mode == 11) {
		        request.Mode = 99;
		        RemoveRequest(request);
	        }
        }

        /// <summary>
        /// Opens a remote file and returns its handle.
        /// </summary>
        /// <param name="path">Remote directory.</param>
        /// <param name="name">Remote file name.</param>
        /// <param name="create">Open mode flag passed with the open request.</param>
        /// <returns>The remote file handle.</returns>
		public byte[] ReadFileBytes(string path, string name, bool create) {
			StreamSession request = CreateRequest(24);
			request.Name = path;
			request.Label = name;
			// Verbose carries the create flag; ProcessOpenFile passes open argument 4 when it is
			// true and 3 otherwise.
			request.Verbose = create;
			WaitForRequest(request);
			// The returned handle stays open; the caller closes it with CloseFileHandle.
			byte[] result = request.Payload;
			return result;
		}

		private void ProcessOpenFile(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
	        try {
		        switch(request.Mode) {
		        case 0: // build SSH_FXP_OPEN request
			        packet = FileOps.CreateEntry(request.Name, request.Label, request.Verbose ? 4 : 3, 0, protocolVersion, request.Sequence, request.Eof, request.Busy, "\\", GetSession().fD());
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 2;
			        goto case 2;
		        case 2: // read SSH_FXP_HANDLE response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 102, 0, id, "Open remote file");
			        request.Payload = response.ReadBlock();
			        request.PopPending();
			        request.DequeueItem();
			        request.Mode = 11;
			        break;
		        }
	        } catch(Exception ex) {
		        if(ex is ArchiveException) {
			        request.Options = (ArchiveException) ex;
		        } else {
			        request.Options = new ArchiveException(ex);
		        }
		        handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
		        request.Mode = 11;
	        }
	        if(request.Mode == 11) {
		        request.Mode = 99;
		        RemoveRequest(request);
	        }
        }

		/// <summary>
		/// Closes the handle of the directory opened by OpenDirectory.
		/// </summary>
		public void ReleaseOpenDirHandle() {
			StreamSession request = CreateRequest(25);
			request.Payload = openDirHandle;
			WaitForRequest(request);
			// Cleared only after a successful close; when WaitForRequest throws, the handle stays
			// recorded.
			openDirHandle = null;
		}

		/// <summary>
		/// Closes the given remote handle.
		/// </summary>
		/// <param name="handle">Remote file or directory handle.</param>
		public void CloseFileHandle(byte[] handle) {
			StreamSession request = CreateRequest(25);
			request.Payload = handle;
			WaitForRequest(request);
		}

		private void ProcessCloseHandle(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
			try {
				switch(request.Mode) {
				case 0: // build SSH_FXP_CLOSE request
					packet = FileOps.CreateCommand((byte) 4);
					packet.WriteBytesPrefixed(request.Payload);
					id = SendRequest(packet);
					request.PushPending(id);
					request.Mode = 2;
					goto case 2;
				case 2: // read response
					if(request.ItemCount() == 0) { // no response received
						GetSession().fy();
						break;
					}
					id = request.PeekPending();
					response = request.PeekItem();
					CheckResponse(response, 101, 0, id, "Close Handle");
					request.PopPending();
					request.DequeueItem();
					request.Mode = 11;
					break;
				}
			} catch(Exception ex) {
				if(ex is ArchiveException) {
					request.Options = (ArchiveException) ex;
				} else {
					request.Options = new ArchiveException(ex);
				}
				handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
				request.Mode = 11;
			}
			if(request.Mode == 11) {
				request.Mode = 99;
				RemoveRequest(request);
			}
		}

        /// <summary>
        /// Queries the available and total space of the remote file system of the working directory.
        /// </summary>
        /// <param name="async">"true" to return without waiting for the operation.</param>
        /// <returns>Request tag if "async" is "true", an empty string otherwise.</returns>
        public string CanonicalizeWorkingDirectory(bool async) {
	        StreamSession request = CreateRequest(16);
	        // Status 16 runs ProcessSpaceQuery against the working directory; the results are read
	        // afterwards through GetAvailableSpace and GetTotalSpace.
	        request.Name = workingDirectory;
	        if(async) {
                 return request.Tag;
            } else {
                WaitForRequest(request);
                 return "";
            }
        }

        private void ProcessSpaceQuery(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
	        try {
		        switch(request.Mode) {
                case 0: // build SSH_FXP_EXTENDED request for "statvfs@openssh.com"
                    packet = FileOps.CreateCommand((byte) 200);
			        // The extended request carries the extension name first, then the path encoded
			        // with GetCharset().
			        packet.WriteString("statvfs@openssh.com");
			        packet.WriteEncoded(request.Name, GetCharset());
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 2;
			        goto case 2;
		        case 2: // read SSH_FXP_EXTENDED_REPLY response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        try {
				        // The reply must be an extended reply (201) with the expected id; a STATUS
				        // error or a wrong type lands in the catch below, which leads to the
				        // fallback query.
				        CheckResponse(response, 201, 0, id, "Statvfs");
				        long blockSize = 0;
				        long blocks = 0;
				        long freeBlocks = 0;
				        blockSize = response.ReadInt64(); // f_bsize: filesystem block size
				        response.ReadInt64(); // f_frsize: fragment size
				        blocks = response.ReadInt64(); // f_blocks: size of fs in f_frsize units
				        freeBlocks = response.ReadInt64(); // f_bfree: # free blocks
				        response.ReadInt64(); // f_bavail: # free blocks for non-root
				        response.ReadInt64(); // f_files: # inodes
				        response.ReadInt64(); // f_ffree: # free inodes
				        response.ReadInt64(); // f_favail: # free inodes for non-root
				        response.ReadInt64(); // f_fsid
				        response.ReadInt64(); // f_flag
				        response.ReadInt64(); // f_namemax: maximum filename length
				        // Both values are block counts times f_bsize; f_bsize 4096, f_blocks 1000
				        // and f_bfree 250 give 4,096,000 total and 1,024,000 available bytes.
				        availableSpace = freeBlocks * blockSize;
                        totalSpace = blocks * blockSize;
				        request.Mode = 11;
				        break;
			        } catch(ArchiveException ex) {
				        availableSpace = totalSpace = 0;
				        handler.h(ex.GetHashCode(), ex.A());
				        request.Options = ex;
			        }
			        request.PopPending();
			        request.DequeueItem();
			        // A failed first query clears the error and retries with the second extension;
			        // if that one fails too, Options is set again and the check after the switch
			        // rethrows it.
			        if(request.Options != null) { // try querying the available space instead
				        request.Options = null;
				        request.Mode = 3;
				        goto case 3;
			        }
                    request.Mode = 11;
		            break;
		        case 3: // build SSH_FXP_EXTENDED request for "space-available"
			        packet = FileOps.CreateCommand((byte) 200);
			        packet.WriteString("space-available");
			        packet.WriteEncoded(request.Name, GetCharset());
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 4;
			        goto case 4;
		        case 4: // read SSH_FXP_EXTENDED_REPLY response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        try {
				        CheckResponse(response, 201, 0, id, "Query avaliable space");
				        long bytesOnDevice = 0;
				        long bytesFree = 0;
				        long bytesAvailableToUser = 0;
				        long bytesPerAllocationUnit = 0;
				        bytesOnDevice = response.ReadInt64(); // bytes-on-device: total space on the file system
				        bytesFree = response.ReadInt64(); // bytes-free: total free bytes on the file system
				        bytesAvailableToUser = response.ReadInt64(); // bytes-available-to-user: total free bytes available to non root
				        bytesPerAllocationUnit = response.ReadInt64(); // bytes-per-allocation-unit: size of allocation block unit in bytes
				        response.ReadInt32();
				        // bytes-free is used for available space unless it is 0, in which case
				        // bytes-per-allocation-unit is taken; total space likewise falls back from
				        // bytes-on-device to bytes-available-to-user.
				        availableSpace = bytesFree > 0 ? bytesFree : bytesPerAllocationUnit;
				        totalSpace = bytesOnDevice > 0 ? bytesOnDevice : bytesAvailableToUser;
			        } catch(ArchiveException ex) {
				        availableSpace = totalSpace = 0;
				        request.Options = ex;
			        }
			        request.PopPending();
			        request.DequeueItem();
			        request.Mode = 11;
			        break;
		        }
		        // Turns an error saved by the fallback step into the normal failure path, so
		        // handler.Db is called and WaitForRequest throws it.
		        if(request.Mode == 11 && request.Options != null) {
                    throw request.Options;
                }
	        } catch(Exception ex) {
		        if(ex is ArchiveException) {
			        request.Options = (ArchiveException) ex;
		        } else {
			        request.Options = new ArchiveException(ex);
		        }
		        handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
		        request.Mode = 11;
	        }
	        if(request.Mode == 11) {
		        request.Mode = 99;
		        RemoveRequest(request);
	        }
        }

        /// <summary>
        /// Adds a download request to the request queue.
        /// </summary>
        /// <param name="async">"true" to return without waiting for the operation.</param>
        /// <returns>Request tag if "async" is "true", an empty string otherwise.</returns>
        public string ReadOpenHandle(bool async) {
            // Status 3 is stepped by ProcessDownload, which copies the remote target from the
            // working directory into localPath or outputStream.
            StreamSession request = CreateRequest(3);
            if(async) {
                 return request.Tag;
            } else {
                WaitForRequest(request);
                 return "";
            }
        }

        /// <summary>
        /// Adds an upload request to the request queue.
        /// </summary>
        /// <param name="fresh">"true" to upload from the start, "false" to resume.</param>
        /// <param name="async">"true" to return without waiting for the operation.</param>
        /// <returns>Request tag if "async" is "true", an empty string otherwise.</returns>
        public string OpenRemoteFile(bool fresh, bool async) {
            // true selects status 4, which writes from the start offset, and false selects 5,
            // which first stats the remote file and continues after its current end.
            StreamSession request = CreateRequest(fresh ? 4 : 5);
            if(async) {
                 return request.Tag;
            } else {
                WaitForRequest(request);
                 return "";
            }
        }

        private void ProcessDownload(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
            bool[] truncated;
	        try {
		        if(request.Options != null) {
                    throw request.Options;
                }
		        switch(request.Mode) {
		        case 0: // open local destination
			        try {
				        // Remote reads start at the resume offset copied from startByte.
				        request.WriteCounter = request.Deadline;
				        if(request.Output != null) { // writing to a stream
					        // When writing to a caller stream, AutoFlush comes from handler.fL();
					        // otherwise the local file named in Prefix is opened.
					        request.AutoFlush = handler.fL();
				        } else {
					        if(request.Prefix.Length > 0) {
						        FileHandle local = new FileHandle(request.Prefix);
						        // local.H() drives both checks: with overwrite off and no resume
						        // offset a true result gives error 1108, and with a resume offset
						        // a false result gives error 1107.
						        if(!request.Eof && local.H() && request.Deadline == 0) {
							        string message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
							        throw new ArchiveException(1108, message);
						        }
						        if(request.Deadline > 0 && !local.H()) {
							        string message = "Cannot download file: LocalFile does not exist and StartByte > 0";
							        throw new ArchiveException(1107, message);
						        }
						        try { // open the local destination file
							        // The second argument is true unless overwrite is on and no
							        // resume offset is set: overwrite off gives true, overwrite on
							        // with offset 0 gives false, overwrite on with offset 500
							        // gives true.
							        request.Output = new FileWriteStream(request.Prefix, request.Eof ? request.Deadline > 0 : true);
						        } catch(System.IO.IOException error) {
							        string message = "Cannot create file: " + ArchiveException.A(error);
							        throw new ArchiveException(306, message);
						        }
					        }
				        }
			        } catch(ArchiveException error) {
				        // Streams opened so far are closed before the error propagates; a failure
				        // while closing is ignored so the original error is the one reported.
				        try { // cleanup
					        request.CloseStreams();
				        } catch(ArchiveException) {
				        }
				        throw error;
			        }
			        handler.bO(request.Tag, 1, request.Prefix, request.Label, request.Name, new string[]{""});
			        // Clears the channel's start offset so the next request starts at 0 unless it
			        // is set again.
			        startByte = 0;
			        request.Mode = 1;
			        goto case 1;
		        case 1: // build SSH_FXP_LSTAT or SSH_FXP_STAT request
			        string path = request.Label;
			        if(!path.StartsWith(FileOps.NormalizeRootSeparator(request.Busy, "\\"), System.StringComparison.Ordinal)) {
				        path = FileOps.ToVirtualPath(request.Busy, request.Name, path);
                    }
			        // LSTAT is chosen when useLinkStat was set and STAT otherwise; the reply
			        // supplies the size that bounds the reads.
			        packet = FileOps.CreateCommand(!request.Paused ? (byte) 17 : (byte) 7);
			        packet.WriteEncoded(path, GetSession().fD());
			        if(protocolVersion >= 4) {
                        packet.WriteInt32(0xFFFF);
                    }
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 2;
			        goto case 2;
		        case 2: // read SSH_FXP_ATTRS response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 105, 0, id, "Get file properties");
			        request.Reporter = new EntryHeader(response, protocolVersion);
					// SeekCounter is the expected total; 0 changes how reads are issued and makes
					// progress report -1.
					request.SeekCounter = request.Reporter.Size; // file size
			        request.PopPending();
			        request.DequeueItem();
			        request.Mode = 3;
			        goto case 3;
		        case 3: // build SSH_FXP_OPEN request
			        // Opens for reading with argument 3 at the resume offset.
			        packet = FileOps.CreateEntry(request.Name, request.Label, 3, request.Deadline, protocolVersion, request.Sequence, request.Eof, request.Busy, "\\", GetSession().fD());
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 4;
			        goto case 4;
		        case 4: // read SSH_FXP_HANDLE response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 102, 0, id, "Open remote file");
			        request.Buffer = response.ReadBlock();
			        request.PopPending();
			        request.DequeueItem();
			        request.Mode = 5;
			        goto case 5;
		        case 5: // build SSH_FXP_READ requests
					// Keeps up to BlockSize reads in flight, each at most Attempts bytes, until
					// WriteCounter reaches the file size. With size 100000, chunk 32768, depth 8
					// and start 0, reads go out at 0, 32768, 65536 and 98304, the last for 1696
					// bytes. With a size of 0 a single read is sent per pass.
					while((request.PendingCount() < request.BlockSize && request.WriteCounter < request.SeekCounter) || request.SeekCounter == 0) {
						int length = (int) (request.Attempts >= request.SeekCounter - request.WriteCounter ? request.SeekCounter - request.WriteCounter : request.Attempts); // read chunk size bytes
						packet = FileOps.CreateFromBytes(request.Buffer, request.WriteCounter, length);
						id = SendRequest(packet);
						request.WriteCounter += length;
						request.PushPending(id);
						if(request.SeekCounter == 0) {
                            break;
                        }
					}
					request.Mode = 6;
                    goto case 6;
		        case 6: // read SSH_FXP_DATA responses
					if(request.ItemCount() == 0) { // no response received
						GetSession().fy();
						break;
					}
					id = request.PeekPending();
					response = request.PeekItem();
					// Replies must come back in request order: CheckResponse compares the oldest
					// pending id with the oldest received reply and fails with 1105 on a mismatch.
					// Status 1 (EOF) is allowed.
					CheckResponse(response, 103, 1, id, "Read remote file");
					request.PopPending();
					request.DequeueItem();
					truncated = null;
					if(response.GetByteAt(0) == 103) { // SSH_FXP_DATA
						bool limitReached = false;
						int count = response.ReadInt32();
						byte[] data = response.ReadBytes(count);
						// A positive transfer limit trims the chunk that crosses it: with limit
						// 50000, 32768 bytes already delivered and a 32768-byte chunk, only 17232
						// bytes are kept and the transfer then ends.
						if(request.Timestamp > 0 && data.Length + request.Window > request.Timestamp) {
							data = StringHelper.yV(data, 0, (int) (request.Timestamp - request.Window));
							limitReached = true;
						}
						// Window counts the bytes delivered so far and drives both the limit and
						// the progress percentage.
						request.Window += data.Length;
						StreamWrapper output = request.Output;
						if(output != null) { // write to local file
							try {
                                // Transfer mode 1 with FileOps.HasNonMatchingBytes(Key, Salt) true
                                // writes through FileOps.ReplaceBytes; in every other case the
                                // bytes are written unchanged.
                                if (request.Sequence == 1 && FileOps.HasNonMatchingBytes(request.Key, request.Salt)) {
                                    FileOps.ReplaceBytes(output, data, request.Salt, request.Key);
                                }
                                else
                                {
                                    output.Write(data);
                                }
							} catch(System.IO.IOException error) {
								throw new ArchiveException(304, "Cannot write LocalFile: " + ArchiveException.A(error));
							}
						}
						// Percent is Window over the file size, so 32768 of 100000 gives 32; a
						// size of 0 reports -1.
						int percent = request.SeekCounter == 0 ? -1 : (int) ((double) request.Window / (double) request.SeekCounter * 100);
						// The one-element array is handed to handler.a by reference; a true value
						// after the call ends the transfer once the pending reads are answered.
						truncated = new bool[]{limitReached};
                        handler.a(request.Tag, 1, request.Prefix, request.Label, request.Name, request.Window, percent, data, truncated);
					} else if(GetPacketType(response) == 101) { // SSH_FXP_STATUS
						// An EOF status goes straight to the close step.
						if(response.GetInt32At(5) == 1) { // SSH_FX_EOF
							request.Mode = 7;
							goto case 7;
                        }
					}
					// Once the batch is fully answered, the transfer ends if the limit or callback
					// flag is set or every byte has been requested; otherwise the next batch is
					// sent.
					if(request.PendingCount() == 0) { // all pending reads answered
						if(truncated[0] || request.WriteCounter == request.SeekCounter) {
							request.Mode = 7;
							goto case 7;
						}
						request.Mode = 5; // repeat build and decode of read requests
						goto case 5;
					}
                    break;
		        case 7: // build SSH_FXP_CLOSE request
			        packet = FileOps.CreateCommand((byte) 4);
			        packet.WriteBytesPrefixed(request.Buffer);
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 8;
			        goto case 8;
		        case 8: // read response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 101, 0, id, "Close file handle");
			        request.PopPending();
			        request.DequeueItem();
			        request.Mode = 11;
                    break;
		        }
	        } catch(Exception ex) {
		        if(ex is ArchiveException) {
			        request.Options = (ArchiveException) ex;
		        } else {
			        request.Options = new ArchiveException(ex);
		        }
		        handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
		        request.Mode = 11;
	        }
	        if(request.Mode == 11) {
		        request.CloseStreams(); // close local file
		        // Error 1103 is what CheckResponse raises for a failing server status; only that
		        // code leads to the j call on the local file handle.
		        if(request.Options != null && request.Options.U() == 1103) { // cleanup
			        FileHandle target = new FileHandle(request.Prefix);
			        target.j();
		        }
		        handler.De(request.Tag, 1, request.Prefix, request.Label, request.Name);
		        // With preserveAttributes copied into HasError, the remote write, access and
		        // change times are applied to the local file after it is closed.
		        if(request.HasError && request.Reporter != null) { // preserve file times
					SetLocalFileTimes(request.Prefix, request.Reporter.WriteTime, request.Reporter.AccessTime, request.Reporter.ChangeTime);
                }
				if(!StringHelper.yC(request.Tag)) {
                    int code = request.Options == null ? 0 : request.Options.U();
                    string message = request.Options == null ? "" : request.Options.A();
                    handler.bi(request.Tag, code, message, request.Prefix, request.Label, request.Name);
				}
		        request.Mode = 99;
		        RemoveRequest(request);
	        }
        }

		private void ProcessUpload(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
            long[] sizes;
            StreamWrapper source;
	        try {
		        if(request.Options != null) {
                    throw request.Options;
                }
		        switch(request.Mode) {
                case 0: // open local source
			        sizes = new long[1];
			        source = null;
			        // Without a caller stream, TransferState.OpenForUpload opens the local file in
			        // Prefix and fills sizes[0], used below as the file size.
			        if(request.Input == null) { // reading from file
				        source = TransferState.OpenForUpload(request.Prefix, sizes, request.Deadline);
                    }
			        request.WriteCounter = request.Deadline;
			        // The first pass only prepares the source and picks the next mode: 3 opens the
			        // remote file directly for a fresh upload, 1 stats it first for a resume. It
			        // ends with break, so the remote work starts on the next pump.
			        if(request.Status == 4) { // upload from the start
				        request.Mode = 3;
			        } else if(request.Status == 5) { // resume
			            request.Mode = 1;
			        }
			        try {
				        if(request.Input != null) { // reading from a stream
					        try {
						        // A caller stream is advanced past the resume offset; when
						        // skipping fails, handler.h is called with code 305 and the upload
						        // carries on.
						        if(request.Deadline > 0) {
							        request.Input.SeekRelative(request.Deadline);
						        }
					        } catch(System.IO.IOException) {
						        handler.h(305, "Failed to skip '" + request.Deadline + "' bytes for upload stream.");
					        }
					        request.AutoFlush = handler.fL();
					        try {
						        // The expected total is what remains in the stream, plus the
						        // offset for a fresh upload because ErrorCounter also starts
						        // there; if the stream cannot report its length, the exception is
						        // swallowed and SeekCounter keeps its previous value.
						        request.SeekCounter = request.Input.RemainingLength() + (request.Status == 4 ? request.Deadline : 0);
					        } catch(Exception) {
					        }
				        } else {
					        request.Input = source;
					        request.AutoFlush = true;
					        // For a file the total is its size on a fresh upload, or its size
					        // minus the offset on resume; a 10000-byte file resumed at 4000 gives
					        // 6000.
					        request.SeekCounter = sizes[0] - (request.Status == 4 ? 0 : request.Deadline);
				        }
				        if(request.Status == 4) {
					        // Progress for a fresh upload counts from the start offset, so
					        // ErrorCounter begins at Deadline and meets SeekCounter, the file
					        // size, at the end.
					        request.ErrorCounter = request.Deadline;
				        }
			        } catch(ArchiveException error) {
				        try {
					        request.CloseStreams();
				        } catch(ArchiveException) {
				        }
				        throw error;
			        }
			        // handler.bO is called with 0 here where downloads pass 1.
			        handler.bO(request.Tag, 0, request.Prefix, request.Label, request.Name, new string[]{""});
			        break;
		        case 1: // build SSH_FXP_STAT request
			        string path = request.Label;
			        if(!path.StartsWith(FileOps.NormalizeRootSeparator(request.Busy, "\\"), System.StringComparison.Ordinal)) {
				        path = FileOps.ToVirtualPath(request.Busy, request.Name, request.Label);
                    }
			        packet = FileOps.CreateCommand((byte) 17);
			        packet.WriteEncoded(path, GetSession().fD());
			        if(protocolVersion >= 4) {
                        packet.WriteInt32(0xFFFF);
                    }
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 2;
			        goto case 2;
		        case 2: // read SSH_FXP_ATTRS response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
					try {
						// A failed STAT is tolerated: Reporter stays null and the upload continues
						// from the offset it already has.
						CheckResponse(response, 105, 0, id, "Get file properties");
						request.Reporter = new EntryHeader(response, protocolVersion);
					} catch(ArchiveException) { // non fatal
                    }
			        request.PopPending();
			        request.DequeueItem();
			        request.Mode = 3;
			        goto case 3;
		        case 3: // build SSH_FXP_OPEN request
			        // The request status, 4 or 5, is the open argument, together with the resume
			        // offset.
			        packet = FileOps.CreateEntry(request.Name, request.Label, request.Status, request.Deadline, protocolVersion, request.Sequence, request.Eof, request.Busy, "\\", GetSession().fD());
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 4;
			        goto case 4;
		        case 4: // read SSH_FXP_HANDLE response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 102, 0, id, "Open remote file");
			        request.Buffer = response.ReadBlock();
			        // On resume the write offset jumps to the remote file's current size, so new
			        // bytes go after what the server already holds.
			        if(request.Status == 5 && request.Reporter != null) { // resume at the end of the remote file
						request.WriteCounter = request.Reporter.Size;
			        }
			        startByte = 0;
			        request.PopPending();
			        request.DequeueItem();
			        request.Mode = 5;
			        goto case 5;
		        case 5: // build SSH_FXP_WRITE requests
					// Fills the pipeline up to BlockSize writes, reading one chunk of Attempts
					// bytes per packet into a new Header array.
					while(request.PendingCount() < request.BlockSize) {
						// In buffered-write mode, IsClosed copied from bufferedWrites, an idle
						// deadline of Index seconds, from readAheadCount, starts on first use.
						if(request.IsClosed && request.Settings == null) {
							request.Settings = new FlexibleDate().AddSeconds(request.Index);
						}
						request.Header = new byte[request.Attempts];
						try { // read the next chunk from the local source
							int count = request.Input.ReadInto(request.Header, 0, request.Header.Length);
							if(count <= 0) {
								// An empty read before the idle deadline loops and reads again, so
								// a growing source keeps being polled; after the deadline the
								// source counts as finished.
								if(request.IsClosed && request.Settings.CompareDates(FlexibleDate.Create()) > 0) { // keep polling for more data
									continue;
                                }
								// With nothing pending the upload is complete: the times are set
								// first when preserveAttributes was copied, then the file is
								// closed; with writes still pending, the replies are awaited.
								if(request.PendingCount() == 0) { // done
									if(request.HasError) { // set the remote file times before the close
										request.Mode = 9;
										goto case 9;
									}
									request.Mode = 7;
									goto case 7;
								}
								request.Mode = 6;
								goto case 6;
							}
							// WriteCounter is the remote offset and ErrorCounter the progress
							// count; both advance by the bytes actually read, which can be less
							// than a full chunk.
							packet = FileOps.CreateEncoded(request.Buffer, request.WriteCounter, request.Header, 0, count, request.Sequence, request.Key, request.Salt);
							id = SendRequest(packet);
							request.PushPending(id);
							request.WriteCounter += count;
							request.ErrorCounter += count;
						} catch(System.IO.IOException error) {
							throw new ArchiveException(305, "Cannot read LocalFile: " + ArchiveException.A(error));
						}
					}
					request.Mode = 6;
					goto case 6;
				case 6: // read SSH_FXP_STATUS responses
					if(request.ItemCount() == 0) { // no response received
						GetSession().fy();
						break;
					}
					id = request.PeekPending();
					response = request.PeekItem();
					CheckResponse(response, 101, 0, id, "Write remote file");
					request.PopPending();
					request.DequeueItem();
					// Percent is ErrorCounter over SeekCounter, so 65536 of 262144 gives 25; a
					// total of 0 or buffered-write mode reports -1.
					int percent = request.SeekCounter != 0 && !request.IsClosed ? (int) ((double) request.ErrorCounter / (double) request.SeekCounter * 100) : -1; // unknown size gives -1
					bool[] cancel = new bool[1];
					// The callback may set cancel[0]; the Header passed is the chunk most recently
					// read from the source.
					handler.a(request.Tag, 0, request.Prefix, request.Label, request.Name, request.ErrorCounter, percent, request.Header, cancel);
					// In buffered-write mode each acknowledgement pushes the idle deadline forward
					// by Index seconds.
					if(request.IsClosed) {
						request.Settings = new FlexibleDate().AddSeconds(request.Index);
					}
					if(request.PendingCount() == 0) { // all pending writes answered
						// Writing continues unless the callback cancelled or, outside
						// buffered-write mode, every expected byte was sent; buffered-write mode
						// stops only when the source stays idle past the deadline.
						if(!cancel[0] && (request.ErrorCounter != request.SeekCounter || request.IsClosed)) {
							request.Mode = 5;
							goto case 5;
						}
						if(request.HasError) { // set the remote file times before the close
							request.Mode = 9;
							goto case 9;
						}
						request.Mode = 7;
						goto case 7;
					}
                    break;
		        case 7: // build SSH_FXP_CLOSE request
			        packet = FileOps.CreateCommand((byte) 4);
			        packet.WriteBytesPrefixed(request.Buffer);
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 8;
			        goto case 8;
		        case 8: // read response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        CheckResponse(response, 101, 0, id, "Close file handle");
			        request.PopPending();
			        request.DequeueItem();
			        if(GetPacketType(response) == 101) {
				        request.Mode = 11;
			        }
			        break;
		        case 9: // build request to set the remote file times
			        // BuildSetTimesRequest reads the local file's times; version 4 and above
			        // target the open handle, older versions the path.
			        packet = BuildSetTimesRequest(request);
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 10;
			        goto case 10;
		        case 10: // read response
					if(request.ItemCount() == 0) { // no response received
						GetSession().fy();
						break;
					}
					id = request.PeekPending();
					response = request.PeekItem();
					try {
						CheckResponse(response, 101, 0, id, "Set file properties");
					} catch(ArchiveException ex) { // failing to set the file times does not fail the upload
						handler.h(1100, "Failed to set remote file times. (" + ArchiveException.A(ex) + ")");
					}
					request.PopPending();
					request.DequeueItem();
					request.Mode = 7; // close the remote file once its times are set
					goto case 7;
		        }
	        } catch(Exception ex) {
		        if(ex is ArchiveException) {
					request.Options = (ArchiveException) ex;
		        } else {
			        request.Options = new ArchiveException(ex);
		        }
		        handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
		        request.Mode = 11;
	        }
	        if(request.Mode == 11) {
				request.CloseStreams(); // close local source
				handler.De(request.Tag, 0, request.Prefix, request.Label, request.Name);
				if(!StringHelper.yC(request.Tag)) {
				    int code = request.Options == null ? 0 : request.Options.U();
				    string message = request.Options == null ? "" : request.Options.A();
					// Resume and fresh uploads report completion through different callbacks, bc
					// and bP.
					if(request.Status == 5) { // resume
						handler.bc(request.Tag, code, message, request.Prefix, request.Label, request.Name);
					}
					if(request.Status == 4) { // upload from the start
						handler.bP(request.Tag, code, message, request.Prefix, request.Label, request.Name);
					}
				}
		        request.Mode = 99;
		        RemoveRequest(request);
	        }
        }

        protected internal byte GetPacketType(PacketBuffer packet) {
	        // Received messages begin with the type byte because OnPacketReceived strips the
	        // length prefix.
	        byte result = packet.GetByteAt(0);
	        return result;
        }

        private void SendStatus(int id, int code) {
	        string message = FileOps.GetErrorMessage(code);
	        // Outgoing packets reserve the 4-byte length at offset 0 and the type at offset 4, so
	        // the request id goes at offset 5.
	        PacketBuffer reply = FileOps.CreateCommand((byte) 101);
	        reply.SetInt32At(5, id);
	        reply.WriteInt32(code);
	        // The text comes from FileOps.GetErrorMessage for the code and is always encoded as
	        // UTF-8.
	        reply.WriteEncoded(message, "UTF-8");
            reply.WriteString(statusLanguage);
	        SendRequest(reply);
        }

        private void HandleInit(PacketBuffer packet) {
	        int version = packet.ReadInt32();
	        // A non-positive client version is treated as 1; the reply offers the lower of the
	        // client's version and our maximum, so client 6 against maximum 3 gives 3.
	        if(version <= 0) {
		        version = 1;
            }
	        this.negotiatedVersion = System.Math.Min(version, this.maxProtocolVersion);
	        GetSession().LogInfo("Negotiated SFTP protocol draft version: " + this.negotiatedVersion);
    		packet = FileOps.CreateCommand((byte) 2);
    		packet.WriteInt32(this.negotiatedVersion);
            // Versions above 3 also announce a "newline" extension whose value comes from
            // secondaryBytes.
            if(this.negotiatedVersion > 3) {
				packet.WriteString("newline");
				packet.WriteString(StringHelper.rG(secondaryBytes));
			}
			// SendRequest assigns no id in server mode, which fits VERSION since it carries none.
			SendRequest(packet);
        }

        private void IgnoreRealPath(PacketBuffer packet) {
        }

        private void HandleOpenDirectory(PacketBuffer packet) {
            int id = packet.ReadInt32();
            // Paths are always decoded as UTF-8 on the server side, whatever charset the session
            // uses.
            string path = packet.ReadEncodedString("UTF-8");
            string[] handle = new string[]{""};
            int[] status = new int[]{0};
            // sftpSession.ay receives one-element arrays for the handle string and status code;
            // without sftpSession the status stays 0 and an empty handle is sent back.
            if(sftpSession != null) {
                sftpSession.ay(path, handle, status);
            }
            // Status 0 sends an SSH_FXP_HANDLE; any other code becomes an SSH_FXP_STATUS carrying
            // that code.
            if(status[0] == 0) {
	            PacketBuffer reply = FileOps.CreateCommand((byte) 102);
	            reply.SetInt32At(5, id);
	            reply.WriteString(handle[0]);
	            SendRequest(reply);
            } else {
				SendStatus(id, status[0]);
			}
        }

        private void IgnoreReadDirectory(PacketBuffer packet) {
        }

        private void HandleClose(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string handle = packet.ReadString();
			int[] status = new int[]{0};
			if(sftpSession != null) {
				sftpSession.NJ(handle, status);
			}
			// Close always answers with a STATUS, including code 0 on success.
			SendStatus(id, status[0]);
        }

        private void HandleStat(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string path = packet.ReadEncodedString("UTF-8");
			// Before version 4 no flags word is sent, so all attribute fields, 0xFFFF, are
			// assumed.
			int flags = 0xFFFF;
			if(this.negotiatedVersion > 3) {
				flags = packet.ReadInt32();
            }
			// FSTAT (8) carries a handle where STAT and LSTAT carry a path; the same string slot
			// is passed on with isHandle set.
			bool isHandle = GetPacketType(packet) == 8;
			int[] status = new int[]{0};
			EntryHeader attributes = new EntryHeader();
			if(sftpSession != null) {
				sftpSession.Dh(path, isHandle, flags, attributes, status);
			}
			if(status[0] == 0) {
				PacketBuffer reply = FileOps.CreateCommand((byte) 105);
				reply.SetInt32At(5, id);
				// Attributes are serialized in the negotiated version's layout.
				attributes.WriteTo(reply, this.negotiatedVersion);
				SendRequest(reply);
			} else {
				SendStatus(id, status[0]);
			}
        }

        private void HandleRemove(PacketBuffer packet) {
	        int id = packet.ReadInt32();
	        string path = packet.ReadEncodedString("UTF-8");
	        int[] status = new int[]{0};
	        if(sftpSession != null) {
				sftpSession.NM(path, status);
			}
	        SendStatus(id, status[0]);
        }

        private void HandleRename(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string oldPath = packet.ReadEncodedString("UTF-8");
			string newPath = packet.ReadEncodedString("UTF-8");
			int flags = 0;
			// Rename flags exist only from version 4; for earlier clients 0 is passed.
			if(this.negotiatedVersion > 3) {
                flags = packet.ReadInt32();
			}
			int[] status = new int[]{0};
			if(sftpSession != null) {
				sftpSession.Qu(oldPath, newPath, flags, status);
			}
			SendStatus(id, status[0]);
        }

        private void HandleRemoveDirectory(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string path = packet.ReadEncodedString("UTF-8");
			int[] status = new int[]{0};
			if(sftpSession != null) {
				sftpSession.Nt(path, status);
			}
			SendStatus(id, status[0]);
        }

        private void HandleMakeDirectory(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string path = packet.ReadEncodedString("UTF-8");
			// The attribute block follows the path and is parsed for the negotiated version.
			EntryHeader attributes = new EntryHeader(packet, this.negotiatedVersion);
			int[] status = new int[]{0};
			if(sftpSession != null) {
				sftpSession.aa(path, attributes, status);
			}
			SendStatus(id, status[0]);
        }

        private void HandleSetStat(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string path = packet.ReadEncodedString("UTF-8");
			// SETSTAT (9) names a path and FSETSTAT (10) a handle; both arrive in the same string
			// slot decoded as UTF-8.
			bool isHandle = GetPacketType(packet) == 10;
			EntryHeader attributes = new EntryHeader(packet, this.negotiatedVersion);
			int[] status = new int[]{0};
			if(sftpSession != null) {
				sftpSession.wf(path, isHandle, attributes, status);
			}
			SendStatus(id, status[0]);
        }

        private void HandleOpen(PacketBuffer packet) {
	        int id = packet.ReadInt32();
	        string path = packet.ReadEncodedString("UTF-8");
	        int access = 0;
	        // A desired-access word precedes the open flags only from version 5; earlier versions
	        // pass access 0.
	        if(this.negotiatedVersion >= 5) {
	            access = packet.ReadInt32();
            }
	        int flags = packet.ReadInt32();
	        EntryHeader attributes = new EntryHeader(packet, this.negotiatedVersion);
	        int[] status = new int[]{0};
	        string[] handle = new string[]{""};
	        if(sftpSession != null) {
				sftpSession.bS(path, access, flags, attributes, handle, status);
			}
			if(status[0] == 0) {
				PacketBuffer reply = FileOps.CreateCommand((byte) 102);
				reply.SetInt32At(5, id);
				reply.WriteString(handle[0]);
				SendRequest(reply);
			} else {
				SendStatus(id, status[0]);
			}
        }

        private void HandleRead(PacketBuffer packet) {
    		int id = packet.ReadInt32();
    		string handle = packet.ReadString();
    		long offset = packet.ReadInt64();
    		int length = packet.ReadInt32();
    		// The requested length is clamped to 0..131072 before the buffer is allocated, so
    		// 1,000,000 becomes 131072 and -5 becomes 0.
    		length = System.Math.Max(0, System.Math.Min(length, 131072));
    		int[] status = new int[]{0};
    		byte[] data = new byte[length];
    		int count;
    		// Without sftpSession the status stays 0 and an empty DATA reply is sent.
    		if(sftpSession == null) {
                count = 0;
    		} else {
    		    // sftpSession.DX returns the number of bytes placed in data; only that many are
    		    // sent.
    		    count = sftpSession.DX(handle, offset, length, data, status);
    		}
    		if(status[0] == 0) {
                PacketBuffer reply = FileOps.CreateCommand((byte) 103);
    			reply.SetInt32At(5, id);
    			reply.WriteLengthPrefixed(data, 0, count);
    			SendRequest(reply);
    		} else {
				SendStatus(id, status[0]);
			}
		}

        private void HandleWrite(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string handle = packet.ReadString();
			long offset = packet.ReadInt64();
			// The data arrives as a length-prefixed block after the offset.
			byte[] data = packet.ReadBlock();
			int[] status = new int[]{0};
			if(sftpSession != null) {
				sftpSession.wZ(handle, data, offset, status);
			}
			SendStatus(id, status[0]);
        }

        private void IgnoreExtended(PacketBuffer packet) {
        }

		private bool ProcessWrite(StreamSession request) {
			// Returns false only while waiting for a reply. There is no catch block here, so
			// CheckResponse errors and the retry limit propagate out of OnClosed to the caller,
			// which for ExecuteRequest removes the request and rethrows.
			bool answered = true;
			PacketBuffer packet;
			int id;
			bool opened;
			PacketBuffer response;
			switch(request.Mode) {
			case 0:
				// A handle cached by an earlier write to the same path, found in
				// CreateOpenRequest, skips the open.
				if(request.Buffer == null) {
					request.Mode = 1;
                    goto case 1;
				} else {
					request.Mode = 3;
                    goto case 3;
				}

            case 1: // build SSH_FXP_OPEN request
			    // This step ends with break rather than falling through, so the open reply is read
			    // on a later pump.
			    packet = FileOps.BuildEntry(request.Name, request.Label, request.Status, request.WriteCounter, protocolVersion, transferMode, 2, accepting, "\\", GetSession().fD());
			    id = SendRequest(packet);
			    request.PushPending(id);
			    request.Mode = 2;
                break;

			case 2: // read response
				if(request.ItemCount() == 0) { // no response received
					answered = false;
					break;
				}
				id = request.PeekPending();
				opened = true;
				response = request.PeekItem();
				try {
					CheckResponse(response, 102, 0, id, "Open remote file");
				} catch(ArchiveException ex) {
					// A failed open counts a retry, closes any cached handle for the path and
					// returns to Mode 1; the sixth consecutive failure rethrows the server error.
					opened = false; // failed
					request.Level++; // retries
					InvalidateCachedPath(request.Name, request.Label);
					if(request.Level > 5) {
						throw ex;
                    }
				}
				if(opened) {
					request.Level = 0; // reset retries
					request.Buffer = response.ReadBlock();
				}
				request.PopPending();
				request.DequeueItem();
				if(opened) {
					request.Mode = 3;
				} else {
					request.Mode = 1;
				}
				if(opened) { // cache the file handle
					// The new handle is cached as a write handle under Name plus Label, the key
					// CreateOpenRequest looks up next time.
					CacheHandle(request.Name + request.Label, false, request.Buffer);
				}
				break;

			case 3: // build SSH_FXP_WRITE requests
				// At most 5 writes are in flight here regardless of queueDepth, each at most
				// bufferSize bytes. 70000 bytes with a 32768 chunk go out as 32768, 32768 and 4464
				// bytes at the start offset, start+32768 and start+65536.
				while(request.PendingCount() < 5 && request.ErrorCounter < request.Threshold) {
					try {
						int length = request.Threshold - (int) request.ErrorCounter > bufferSize ? bufferSize : request.Threshold - (int) request.ErrorCounter;
						// ErrorCounter is the read position in Header while WriteCounter is the
						// matching remote offset.
						packet = FileOps.CreateEncoded(request.Buffer, request.WriteCounter, request.Header, (int) request.ErrorCounter, length, transferMode, primaryBytes, secondaryBytes);
						id = SendRequest(packet);
						request.WriteCounter += length;
						request.ErrorCounter += length;
						request.PushPending(id);
					} catch(System.IO.IOException) {
					}
				}
				request.Mode = 4;
                break;

            case 4: // read response
				if(request.ItemCount() == 0) { // no response received
					answered = false;
					break;
				}
				id = request.PeekPending();
				// Keeps waiting while the oldest queued reply carries an id greater than the
				// oldest pending id.
				if(!(id >= request.PeekItem().GetInt32At(1))) {
					answered = false;
					break;
				}
				response = request.PeekItem();
				CheckResponse(response, 101, 0, id, "Write remote file");
				request.PopPending();
				request.DequeueItem();
				int percent = -1;
                bool[] cancel = new bool[]{false};
				try {
				    // progressOffset and progressPath hold the write's start offset and directory
				    // only while handler.a runs; finally resets them even if the callback throws.
				    progressOffset = request.ReadCounter;
				    progressPath = request.Name;
				    handler.a(request.Tag, 0, request.Prefix, request.Label, request.Name, request.ErrorCounter, percent, request.Header, cancel);
				} finally {
				    progressOffset = 0;
				    progressPath = "";
				}
				// After the last reply, either data remains and the next batch is built, or the
				// request is removed with Mode 99, which ends ExecuteRequest's loop.
				if(request.PendingCount() == 0) { // done
					if(request.ErrorCounter != request.Threshold) { // repeat request
						request.Mode = 3;
					} else {
						request.Mode = 99;
						RemoveRequest(request);
					}
				}
				break;
			}
			return answered;
		}

        private bool ProcessRead(StreamSession request) {
			bool answered = true;
			PacketBuffer packet;
			int id;
			bool opened;
			PacketBuffer response;
			int length;
			switch(request.Mode) {
			case 0:
				if(request.Buffer == null) {
					request.Mode = 1;
                    goto case 1;
				} else {
					request.Mode = 3;
                    goto case 3;
				}

            case 1: // build SSH_FXP_OPEN request
				// The open uses the channel's overwriteExisting and accepting values directly.
				packet = FileOps.CreateEntry(request.Name, request.Label, request.Status, request.WriteCounter, protocolVersion, transferMode, overwriteExisting, accepting, "\\", GetSession().fD());
				id = SendRequest(packet);
				request.PushPending(id);
				request.Mode = 2;
                break;

			case 2: // read response
				if(request.ItemCount() == 0) { // no response received
					answered = false;
					break;
				}
				id = request.PeekPending();
				opened = true;
				response = request.PeekItem();
				try {
					CheckResponse(response, 102, 0, id, "Open remote file");
				} catch(ArchiveException ex) {
					opened = false; // failed
					InvalidateCachedPath(request.Name, request.Label);
					request.Level++; // retries
					if(request.Level > 5) {
						throw ex;
                    }
				}
				if(opened) {
					request.Level = 0; // reset retries
					request.Buffer = response.ReadBlock();
				}
				request.PopPending();
				request.DequeueItem();
				if(opened) {
					request.Mode = 3;
				} else {
					request.Mode = 1;
				}
				if(opened) { // cache the file handle
					// Cached as a read handle with the "True" suffix, so reads and writes of one
					// path keep separate handles.
					CacheHandle(request.Name + request.Label, true, request.Buffer);
				}
				break;

			case 3: // build SSH_FXP_READ requests
				// ReadCounter is the start offset and Threshold the byte count, so WriteCounter
				// minus ReadCounter is how much has been requested. Start 1000, 40000 bytes and
				// chunk 32768 send a read at 1000 for 32768 and one at 33768 for 7232.
				while(request.PendingCount() < 5 && request.WriteCounter - request.ReadCounter < request.Threshold) {
					length = (int) (bufferSize < request.Threshold + request.ReadCounter - request.WriteCounter ? bufferSize : request.Threshold + request.ReadCounter - request.WriteCounter);
					packet = FileOps.CreateFromBytes(request.Buffer, request.WriteCounter, length);
					id = SendRequest(packet);
					request.WriteCounter += length;
					request.PushPending(id);
				}
				request.Mode = 4;
                break;

            case 4: // read response
				if(request.ItemCount() == 0) { // no response received
					answered = false;
					break;
				}
				id = request.PeekPending();
				if(!(id >= request.PeekItem().GetInt32At(1))) {
					answered = false;
					break;
				}
				response = request.PeekItem();
				CheckResponse(response, 103, 1, id, "Read remote file");
				if(response.GetByteAt(0) == 103) { // SSH_FXP_DATA
					length = response.ReadInt32();
					// Data is copied into Header at Window, the count of bytes received, so chunks
					// land back to back in arrival order.
					response.ReadInto(request.Header, request.Window, length);
					request.Window += length;
				}
				request.DequeueItem();
				request.PopPending();
				if(request.PendingCount() == 0) { // done
					// Another batch is built only when neither the received count nor the
					// requested count has reached Threshold; otherwise the request is finished and
					// removed.
					if(request.Window != request.Threshold && request.WriteCounter - request.ReadCounter != request.Threshold) { // repeat request
						request.Mode = 3;
					} else {
						request.Mode = 99;
						RemoveRequest(request);
					}
				}
				break;
			}
			return answered;
		}

		private string EnsureTrailingSlash(string path) {
			// "/home/u" becomes "/home/u/"; a path already ending in "/" and a value for which
			// StringHelper.yC is true are returned unchanged.
			string result = StringHelper.yC(path) || path.EndsWith("/", StringComparison.Ordinal) ? path : path + "/";
			return result;
		}

        /// <summary>
        /// Canonicalizes the given remote path.
        /// </summary>
        /// <param name="path">Remote path.</param>
        /// <returns>The canonical remote path.</returns>
        private string Canonicalize(string path) {
            // Runs a status 22 request synchronously; ProcessCanonicalize replaces Name with the
            // server's answer, so it holds the canonical path on return. Errors such as 1106 for a
            // missing path are thrown by WaitForRequest.
            StreamSession request = CreateRequest(22);
            request.Name = path;
            WaitForRequest(request);
            string result = request.Name;
            return result;
        }

		private void ProcessCanonicalize(StreamSession request) {
            PacketBuffer packet;
            PacketBuffer response;
            int id;
	        try {
		        switch(request.Mode) {
		        case 0: // build SSH_FXP_REALPATH request
			        packet = FileOps.CreateCommand((byte) 16);
			        packet.WriteEncoded(request.Name, GetSession().fD());
			        // canonicalizeMode values 2 and 3 append a control byte after the path; other
			        // values, including the default 1, send the plain request.
			        if(request.Depth == 0x2 || request.Depth == 0x3) {
				        packet.WriteByte((byte) request.Depth);
                    }
			        id = SendRequest(packet);
			        request.PushPending(id);
			        request.Mode = 2;
			        goto case 2;
		        case 2: // read SSH_FXP_NAME response
			        if(request.ItemCount() == 0) { // no response received
				        GetSession().fy();
				        break;
                    }
			        id = request.PeekPending();
			        response = request.PeekItem();
			        // Status 2 (no such file) passes CheckResponse so it can be reported below
			        // with the path in the message.
			        CheckResponse(response, 104, 2, id, "Canonicalize path");
			        request.PopPending();
			        request.DequeueItem();
			        if(response.GetInt32At(5) == 2) {
				        string message = "Cannot resolve path \"" + request.Name + "\": path does not exist.";
				        throw new ArchiveException(1106, message);
			        }
			        // Skips the name count and takes the first name.
			        response.ReadInt32();
			        request.Name = response.ReadEncodedString(GetSession().fD());
			        // The answer always ends with the separator, so file names can be appended
			        // directly.
			        if(!request.Name.EndsWith(AlgorithmRegistry.PathSeparatorText, System.StringComparison.Ordinal)) {
				        request.Name += AlgorithmRegistry.PathSeparatorText;
                    }
			        request.Mode = 11;
                    break;
	            }
	        } catch(Exception ex) {
		        if(ex is ArchiveException) {
			        request.Options = (ArchiveException) ex;
		        } else {
			        request.Options = new ArchiveException(ex);
		        }
		        handler.Db(request.Tag, request.Options.U(), request.Options.A(), request.Prefix, request.Label);
		        request.Mode = 11;
	        }
	        if(request.Mode == 11) {
		        request.Mode = 99;
		        RemoveRequest(request);
	        }
        }

        /// <summary>
        /// Reads the response to a close request queued for an expired cached handle.
        /// </summary>
        private void ProcessCloseResponse(StreamSession request) {
	        // Only a close still at Mode 2 with a reply routed to it is finished; otherwise it
	        // waits for a later pump. A failing close throws from CheckResponse out of OnClosed's
	        // routing loop.
	        if(request.Mode != 2) {
		        return;
            }
	        if(request.ItemCount() == 0) {
                return;
	        }
	        PacketBuffer response = request.PeekItem();
            CheckResponse(response, 101, 0, request.PeekPending(), "Close file handle");
            request.PopPending();
            request.DequeueItem();
            // The request is removed directly without reaching Mode 99, as nothing in this class
            // waits on it.
            RemoveRequest(request);
        }

		private PacketBuffer BuildSetTimesRequest(StreamSession request) {
			PacketBuffer packet = null;
			try {
				if(protocolVersion >= 4) {
					// Version 4 and above set the times on the still-open handle with FSETSTAT,
					// which is why uploads do this before the close; older versions name the path,
					// joined from the channel's workingDirectory and the request's Label.
					packet = FileOps.CreateCommand((byte) 10);
					packet.WriteBytesPrefixed(request.Buffer);
				} else {
					String fp = FileOps.ToVirtualPath(accepting, workingDirectory, request.Label);
					packet = FileOps.CreateCommand((byte) 9);
					packet.WriteEncoded(fp, GetSession().fD());
				}
				EntryHeader attributes = new EntryHeader();
				FileHandle local = new FileHandle(request.Prefix);
				// The flags value 56 is written with write, access and change times taken from the
				// local file's W, Y and v members.
				attributes.SetFlags(56);
				attributes.SetWriteTime(local.W());
				attributes.SetAccessTime(local.Y());
				attributes.SetChangeTime(local.v());
				attributes.WriteTo(packet, protocolVersion);
			} catch(Exception ex) {
				// Failures are only reported through handler.h with code 1100, and the packet
				// built so far is returned.
				handler.h(1100, "Failed to set remote file times. (" + ArchiveException.A(ex) + ")");
			}
			PacketBuffer result = packet;
			return result;
		}

		private void SetLocalFileTimes(string path, long writeTime, long accessTime, long creationTime) {
			FileHandle local = new FileHandle(path);
			// Each time is applied only when positive, so a time of 0 leaves the local value
			// alone; a failing setter is logged with code 1100 and does not stop the others.
			bool apply = writeTime > 0;
			if(apply) {
				try {
	    			local.W(writeTime);
    			} catch(Exception) {
    				handler.h(1100, "Failed to set last modified time. (file: " + path + ")");
    			}
			}
			apply = accessTime > 0;
			if(apply) {
				try {
	    			local.B(accessTime);
	    		} catch(Exception) {
	    			handler.h(1100, "Failed to set last accessed time. (file: " + path + ")");
	    		}
			}
			apply = creationTime > 0;
			if(apply) {
				try {
	    			local.r(creationTime);
	    		} catch(Exception) {
	    			handler.h(1100, "Failed to set creation time. (file: " + path + ")");
	    		}
			}
		}

        private int SendRequest(PacketBuffer packet) {
	        object lockObject = null;
	        bool locked = false;
            try {
                System.Threading.Monitor.Enter(lockObject = syncLock, ref locked);
		        // Sending waits, holding syncLock, until GetSession().IsKeysEstablished() is true,
		        // calling fy on each turn.
		        while(GetSession().IsKeysEstablished()==false) {
					if(GetSession() != null) {
						GetSession().fy();
                    }
                }
            } finally {
                if(locked) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
            int id = 0;
	        try {
		        // The first 4 bytes get the message length excluding themselves, so a 13-byte
		        // packet is prefixed with 9.
		        packet.SetInt32At(0, packet.GetLength() - 4);
		        // Client packets other than INIT, type 1 at offset 4, get the next id at offset 5;
		        // INIT carries the version there instead. Server replies keep the id the caller
		        // already placed.
		        if(isClient && packet.GetByteAt(4) != 1) {
			        id = ++lastRequestId;
			        packet.SetInt32At(5, id);
		        }
		        // The whole packet, length prefix included, goes to EnqueueRange.
		        EnqueueRange(packet.GetBuffer() , 0, packet.GetLength());
                int result = id;
                return result;
	        } finally {
		        // Logging sits in finally, so a packet is logged even if enqueueing throws.
		        if(isClient) {
			        if(GetSession() is SshSession) {
				        ((SshSession) GetSession()).ReportChannelInfo(packet, true);
			        } else {
				        ((SftpTransferSession) GetSession()).LogPacket(packet, true);
			        }
		        } else {
                    if(sftpSession != null) {
				        sftpSession.Nk(packet , true);
			        }
		        }
		        // PulseAll wakes threads waiting in OnClosed so they can pump again after each
		        // send.
		        bool pulsed = false;
		        try {
                    System.Threading.Monitor.Enter(lockObject = syncLock, ref pulsed);
			        SystemUtils.PulseAll(syncLock);
                } finally {
                    if(pulsed) {
                        System.Threading.Monitor.Exit(lockObject);
                    }
                }
	        }
        }

        private void CheckResponse(PacketBuffer response, int expectedType, int allowedStatus, int expectedId, string operation) {
	        // Rewinds so the type is read from the start even if the message was read before;
	        // afterwards the reader sits past the id, and past the status code for a STATUS, ready
	        // for the caller to read the payload.
	        response.Rewind();
	        int type = response.ReadByte();
            try {
		        // Type 2 (VERSION) is the only reply without a request id.
		        if(type != 0x2) { // other response types carry a request id
			        int id = response.ReadInt32();
			        if(id != expectedId) { // id match
				        string message = operation + " failed: received invalid response from server (expected response id " + expectedId + "; received " + id + ").";
				        throw new ArchiveException(1105, message);
                    }
		        }
		        if(allowedStatus != -1) { // status match
			        if(type == 101) { // SSH_FXP_STATUS
                        int status = response.ReadInt32();
				        // Success (0) and the one allowed status pass; allowedStatus 1 lets EOF
				        // through for reads. Anything else throws 1103 with text from the server
				        // for versions above 2 or from the local table, so status 3 with server
				        // text "denied" gives "File delete failed [3]: denied.".
				        if(status != 0 && status != allowedStatus) { // is not OK or the allowed status
					        string detail = null;
					        if(protocolVersion > 0x2) {
						        detail = response.ReadEncodedString(GetSession().fD()); // status message
					        } else {
						        detail = FileOps.GetErrorMessage(status);
					        }
                            string message = operation + " failed [" + status + "]";
					        if(detail != null && detail.Length > 0) {
						        message += ": " + detail;
					        }
					        if(!message.EndsWith(".", StringComparison.Ordinal)) {
						        message += ".";
                            }
					        throw new ArchiveException(1103, message);
				        }
			        } else if(type != expectedType) {
						string message = operation + " failed: received invalid response from server (expected response type " + expectedType + "; received " + type + ").";
						throw new ArchiveException(1105, message);
			        }
                }
		        // After a valid reply, waits while GetRemoteCapacity() is 0 or less, calling the
		        // session's fy on each turn.
		        while(GetRemoteCapacity() <= 0) {
			        if(GetSession() != null) {
				        GetSession().fy();
                    }
				}
			} finally {
				if(isClient) {
					if(GetSession() is SshSession) {
						((SshSession) GetSession()).ReportChannelInfo(response, false);
					} else {
						((SftpTransferSession) GetSession()).LogPacket(response, false);
					}
				} else {
				    if(sftpSession != null) {
						sftpSession.Nk(response, false);
					}
				}
            }
    	}

        public override void Attach(SshSession session) {
            base.Attach(session);
            // The session becomes both the callback handler and, through its P member, the shared
            // lock, replacing whatever the constructor set.
            handler = session;
            syncLock = ((ByteConstants) session).P;
            ((ByteConstants) session).n("UTF-8");
            // Queues and cached handles are reset so nothing from an earlier attachment is routed
            // or closed on this one.
            requests.Clear();
            packets.Clear();
            handleCache.Clear();
            InitializeSftp(session);
            // With autoResolvePath the configured working directory is replaced by the server's
            // canonical form; a failure keeps the original error code but names the path in the
            // message.
            if(autoResolvePath) {
                try {
                    workingDirectory = Canonicalize(EnsureTrailingSlash(workingDirectory));
                } catch(ArchiveException ex) {
                    string message = "Could not resolve initial remote path \"" + workingDirectory + "\": " + ex.A();
                    throw new ArchiveException(ex.U(), message);
                }
            }
        }

        public StreamSession CreateRequest(int status) { // creates a request and adds it to the queue
      		StreamSession request = new StreamSession();
    		request.Status = status;
    		// The request takes a copy of the channel settings now; setter calls made afterwards
    		// do not affect it.
    		FillRequestDefaults(request);
    		AddRequest(request);
    		StreamSession result = request;
    		return result;
   		}

        /// <summary>
        /// Processes the queue until the given request is complete.
        ///
        /// If the operation fails, its error is thrown.
        /// </summary>
	    public void WaitForRequest(StreamSession request) {
            // Tag is set to an empty string, so the processors' tag-gated callbacks see no tag and
            // the outcome reaches the caller as an exception or in the request's fields.
            request.Tag = "";
            try {
		        while(request.Mode != 99) {
			        if(this.IsEofSent()) {
				        throw new ArchiveException("Channel is closed.");
                    }
                    if(GetSession().Sb()==false) {
                        throw new ArchiveException("Connection disconnected.");
                    }
                    OnClosed();
		        }
	        } catch(ArchiveException ex) {
		        RemoveRequest(request);
		        throw ex;
	        }
	        // An error recorded by the processor is rethrown here after the request has finished;
	        // channel and connection errors are thrown from the loop above.
	        if(request.Options != null) {
		        RemoveRequest(request);
		        throw request.Options;
	        }
        }

        /// <summary>
        /// Copies the channel settings into a new request.
        /// </summary>
        /// <param name="request">The request to configure.</param>
        public void FillRequestDefaults(StreamSession request) {
            // Settings are copied under the request's own field names, which the processors read:
            // IsClosed is bufferedWrites, CanWrite caseInsensitiveMatch, Eof overwriteExisting,
            // HasError preserveAttributes, Busy accepting, Paused useLinkStat, Attempts
            // bufferSize, BlockSize queueDepth, Index readAheadCount, Sequence transferMode,
            // Timestamp transferLimit, Source fileFilter, Path timeZone, Prefix localPath,
            // Deadline startByte and Depth canonicalizeMode.
            request.IsClosed = bufferedWrites;
            request.CanWrite = caseInsensitiveMatch;
            request.Eof = overwriteExisting;
            request.HasError = preserveAttributes;
            request.Busy = accepting;
            request.Paused = useLinkStat;
    		request.Retries = this.maxProtocolVersion;
    		request.Attempts = bufferSize;
    		request.BlockSize = queueDepth;
    		request.Index = readAheadCount;
    		request.Sequence = transferMode;
    		request.Timestamp = transferLimit;
    		request.Source = fileFilter;
            request.Path = timeZone;
    		request.Prefix = this.localPath;
    		request.Deadline = startByte;
    		request.Depth = canonicalizeMode;
    		// Name and Label become the remote directory and target name, Output and Input the
    		// caller streams, and Key and Salt the two byte sequences.
    		request.Name = workingDirectory;
    		request.Label = remoteTarget;
    		request.Output = outputStream;
    		request.Input = inputStream;
    		request.Key = primaryBytes;
    		request.Salt = secondaryBytes;
    		// Mode 0 is the entry point of every processor; handler.bht() supplies the tag that
    		// asynchronous callers get back.
    		request.Mode = 0;
    		request.Tag = handler.bht();
        }

		/// <summary>
		/// Opens the channel, starts the SFTP subsystem and negotiates the protocol version.
		/// </summary>
		protected internal void InitializeSftp(SshClient client) {
			// The channel is opened first; the service request below is made on it.
			client.SendChannelOpenRequest(this, null);

			try {
				// A configured command replaces the sftp subsystem; if starting either fails with
				// an ArchiveException, a shell service is requested as the fallback.
				if(!StringHelper.yC(execCommand)) {
					client.StartChannelService(this, "exec", execCommand);
				} else {
					client.StartChannelService(this, "subsystem", "sftp");
                }
            } catch(ArchiveException) {
	            client.LogInfo("Request for sftp subsystem failed; attempting fallback.");
	            client.StartChannelService(this, "shell", (string) null);
            }

            PacketBuffer packet = FileOps.CreateCommand((byte) 1); // build SSH_FXP_INIT request
            packet.WriteInt32(this.maxProtocolVersion);
            // INIT carries our maximum version and, being type 1, gets no request id, so id stays
            // 0.
            int id = SendRequest(packet);
            // Busy-waits through client.fy until the first message arrives, which must be the
            // VERSION reply.
            while(GetPacketCount() == 0) {
                client.fy();
            }
            PacketBuffer response = PeekPacket();
            RemovePacket();
            CheckResponse(response, 2, 0, id, "FXP initialization");
            protocolVersion = response.ReadInt32();
			// The working version is the lower of both sides, so a server offering 6 against our
			// maximum 3 gives 3.
			protocolVersion = System.Math.Min(this.maxProtocolVersion, protocolVersion);

			// From version 4 the reply carries name and value pairs; a "newline" pair replaces
			// secondaryBytes and ends the scan.
			if(protocolVersion > 0x3) { // parse version 4+ extension pairs
				while(response.GetPosition() < response.GetLength()) {
					string name = response.ReadString();
					string value = response.ReadString();
					if(name.Equals("newline")) {
						secondaryBytes = StringHelper.rZ(value);
						break;
					}
				}
			}
			client.LogInfo("Negotiated SFTP protocol draft version: " + protocolVersion);
			// The channel is marked attached only after negotiation succeeds; any exception above
			// leaves it unattached.
			base.attached = true;
        }
    }
}
