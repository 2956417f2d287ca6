using System;

namespace DataProvider {
	/// <summary>
	/// Abstract class that contains base SSH service methods to be implemented by inheriting classes.
	/// </summary>
	internal abstract class SshTransportBase : ChannelInfo {
		/// <summary>
		/// Received packets for which ProcessMessage returned false, oldest first; ReceivePacket
		/// takes from the head, and ProcessQueuedPackets replays them after NEWKEYS.
		/// </summary>
		private ItemList packetQueue = new ItemList();

		//----This section contains connection establishment configurable variables.----//
		public abstract void SetLocalKexValue(BigNumber2 value);
		/// <summary>
		/// SetupDhGroup and SetDhPrivateValue hand each freshly computed local exchange value to
		/// SetLocalKexValue; nothing in this class calls the remote setters.
		/// </summary>
		public abstract void SetRemoteKexValue(BigNumber2 value);
		public abstract void SetLocalKexValue(byte[] value);
		public abstract void SetRemoteKexValue(byte[] value);
		/// <summary>
		/// ExchangeVersions passes SshVersion to SetLocalVersion before sending it, and passes the
		/// accumulated remote text, including any banner lines, to SetRemoteVersion.
		/// </summary>
		public abstract void SetLocalVersion(string version);
		public abstract void SetRemoteVersion(string version);

		/// <summary>
		/// When false, ExchangeVersions reports a remote version line that matches no pattern
		/// through cM and carries on instead of throwing 1002; SetSshVersion always throws
		/// regardless of this flag.
		/// </summary>
		protected internal bool FailOnBadVersion = true;
		/// <summary>
		/// Local identification line sent by ExchangeVersions; SetSshVersion stores only values
		/// that match versionPattern, and ResetState clears it to null.
		/// </summary>
		protected internal string SshVersion = null;
		/// <summary>
		/// Set by ReadRemoteAlgorithmList and branched on by SetupDhGroup, ComputeSessionHash,
		/// DeriveKey and DescribePacket. DescribePacket reads its Length, so it must start as an
		/// empty string rather than null.
		/// </summary>
		protected internal string KeyExchangeAlgorithm = "";
		protected internal string ServerHostKeyAlgorithm = "";

		//----This section contains read-only session variables.----//
		public abstract string GetVersionString();

		/// <summary>
		/// Channels are keyed by the decimal string of their local id, as written by CreateChannel
		/// and HandleChannelOpen and as looked up from packet ids in GetChannelFromPacket.
		/// </summary>
		protected internal System.Collections.Hashtable ChannelTable = new System.Collections.Hashtable();
		/// <summary>
		/// Starting point for the next free-id search; both channel creation paths move it to the
		/// id they take.
		/// </summary>
		protected internal int LastChannelId = 0;


		//----This section contains connection configurable variables.----//
		private int maxWindowSize = 1048576;
		/// <summary>
		/// maxWindowSize, declared above, is the window CreateChannel grants, the level
		/// SendWindowAdjust refills to, and a factor in the CheckPacketLength limit. maxPacketSize
		/// caps every outgoing channel data chunk and is advertised for channels that CreateChannel
		/// opens.
		/// </summary>
		private int maxPacketSize = 32768;
		/// <summary>
		/// IsKeysEstablished tests for the value 4. OnSessionClosed returns it to 0, and received
		/// bytes count toward rekeying only while it is 4.
		/// </summary>
		protected internal int ConnectionState = 0;
		/// <summary>
		/// When true, the NEWKEYS handler calls OnKeyExchangeComplete right after ApplyNewKeys; the
		/// SendLocalKeysAfterRemoteKeys option reads and writes it.
		/// </summary>
		protected internal bool sendLocalKeysFirst = false;
		/// <summary>
		/// Set by ReadRemoteAlgorithmList when the remote announced a following guessed packet but
		/// its first listed key exchange or host key algorithm differs from the negotiated one.
		/// </summary>
		protected internal bool kexGuessWrong = false;
		/// <summary>
		/// Received bytes, counted in state 4, after which OnDataReceived starts a local rekey. The
		/// default is 1073741824, and a value of 0 or less disables the trigger.
		/// </summary>
		private long keyRenegotiationThreshold = 1073741824L;

		/// <summary>
		/// Sum of sent and received packet lengths since the last NEWKEYS, which resets it to 0;
		/// only the receive path compares it with the threshold.
		/// </summary>
		private long bytesSinceKeyExchange = 0L;
		/// <summary>
		/// Enables LogDebug output and the per-call byte and state dumps in OnDataReceived; the
		/// LogDebug option sets it.
		/// </summary>
		private bool logDebug = false;

		/// <summary>
		/// SendAlgorithmList passes the local KEXINIT payload without its 5-byte frame header, and
		/// ReadRemoteAlgorithmList passes the remote KEXINIT before it parses the fields.
		/// </summary>
		public abstract void SetLocalKexInit(byte[] data);
		public abstract void SetRemoteKexInit(byte[] data);
		/// <summary>
		/// Called before the exchange hash is built. For a non elliptic curve exchange,
		/// ComputeSessionHash swallows an exception from this call and switches to the hashing path
		/// that does not use SharedSecret.
		/// </summary>
		public abstract void PrepareKeyExchange();
		/// <summary>
		/// Called from the NEWKEYS handler only when sendLocalKeysFirst is true, after
		/// ApplyNewKeys.
		/// </summary>
		protected internal abstract void OnKeyExchangeComplete();
		/// <summary>
		/// Called first when NEWKEYS arrives in state 3, before the exchange counter,
		/// ConnectionState and blocked channels are updated.
		/// </summary>
		protected internal abstract void ApplyNewKeys();
		/// <summary>
		/// Chooses one name from the local and remote lists; NegotiateOrThrow treats a null result
		/// as a failed negotiation. FindFirstMatch offers local-preference matching that
		/// implementations can use.
		/// </summary>
		protected internal abstract string NegotiateAlgorithm(string[] local, string[] remote);
		protected internal abstract void OnChannelClosed(SshChannel channel);
		/// <summary>
		/// Receives SSH_MSG_CHANNEL_DATA only when the channel has no pending bytes, no window
		/// limit, no end-of-line text and is not suspended.
		/// </summary>
		protected internal abstract void OnChannelDataReceived(SshChannel channel, PacketBuffer packet);
		/// <summary>
		/// Decides a remote SSH_MSG_CHANNEL_OPEN by setting accepted[0]. It receives the id that
		/// HandleChannelOpen has already reserved and the type-specific bytes that follow the fixed
		/// fields.
		/// </summary>
		protected internal abstract void OnChannelOpenRequest(string channelId, string channelType, byte[] data, bool[] accepted);
		protected internal abstract void OnChannelOpened(SshChannel channel);
		/// <summary>
		/// Sets handled[0] to make the reply SSH_MSG_CHANNEL_SUCCESS instead of
		/// SSH_MSG_CHANNEL_FAILURE when the remote wants one. It is skipped for keepalive requests
		/// and, with PuTTY compatibility on, for winadj requests.
		/// </summary>
		protected internal abstract void OnChannelRequest(SshChannel channel, string requestType, PacketBuffer packet, bool[] handled);
		/// <summary>
		/// Called after any reply, for channel requests whose handled flag ended true, other than
		/// keepalive requests.
		/// </summary>
		protected internal abstract void OnUnhandledChannelRequest(SshChannel channel, string requestType, PacketBuffer packet);
		/// <summary>
		/// Receives every LogMessage text whatever the log level, and LogDebug lines prefixed with
		/// [Debug].
		/// </summary>
		protected internal abstract void OnDebugOutput(string message);

		private bool puttyCompatible = true;
		/// <summary>
		/// Read and written here only through IsOpenSshCompatible and the OpenSSHCompatible option.
		/// </summary>
		private bool openSshCompatible = true;
		/// <summary>
		/// Local preference lists. The getters pass the key exchange, host key, cipher, MAC and
		/// signature lists through the AlgorithmRegistry filters again on every read, while
		/// compression is filtered only when it is set.
		/// </summary>
		private string[] keyExchangeAlgorithms = AlgorithmRegistry.AllKeyExchangeAlgorithms;
		private string[] hostKeyAlgorithms = AlgorithmRegistry.PublicKeyAlgorithms;
		private string[] encryptionAlgorithms = AlgorithmRegistry.CipherAlgorithms;
		private string[] macAlgorithms = AlgorithmRegistry.MacAlgorithms;
		private string[] compressionAlgorithms = AlgorithmRegistry.CompressionAlgorithms;
		/// <summary>
		/// Private key used for signing. SetServerKey accepts only null or keys whose XE() is true,
		/// and SelectHostKey may replace it with a matching entry from signatureKeys.
		/// </summary>
		private CertStoreSettings serverKey = null;

		/// <summary>
		/// Group parameters, local private value, shared secret and exchange values for the
		/// finite-field exchanges; SetupDhGroup fills the group and local pair, and
		/// ResetTransportState clears them.
		/// </summary>
		protected internal BigNumber2 DhPrime = null;
		protected internal BigNumber2 DhGenerator = null;
		protected internal BigNumber2 DhLocalValue = null;
		protected internal BigNumber2 SharedSecret = null;
		protected internal BigNumber2 ClientKexValue = null;
		protected internal BigNumber2 ServerKexValue = null;
		protected internal BigNumber2 PendingKexValue = null;
		/// <summary>
		/// Group exchange sizes. SetupDhGroup picks a group from the preferred size, and the
		/// exchange hash receives min, preferred and max, or only preferred when OmitDhSizes is
		/// set.
		/// </summary>
		protected internal int DhKeySizePreferred = 2048;
		protected internal int DhKeySizeMin = 1024;
		protected internal int DhKeySizeMax = 8192;
		protected internal bool OmitDhSizes = false;
		/// <summary>
		/// Hash engine for the exchange hash and key expansion. ResetTransportState creates it, and
		/// SetupDhGroup selects SHA1, SHA256 or SHA512 according to the algorithm.
		/// </summary>
		protected internal CryptoFacade kexHashEngine = null;
		/// <summary>
		/// Exchange hash of the latest key exchange; GetSessionHash computes it on demand while it
		/// is null.
		/// </summary>
		protected internal byte[] SessionHash = null;
		/// <summary>
		/// Taken from the first exchange hash only, so later key exchanges keep deriving keys with
		/// the original identifier until ResetTransportState clears it.
		/// </summary>
		protected internal byte[] SessionIdentifier = null;
		/// <summary>
		/// Version texts written into the exchange hash after StripVersionPreamble removes anything
		/// before SSH-.
		/// </summary>
		protected internal string ClientVersion = "";
		protected internal string ServerVersion = "";
		protected internal byte[] ClientKexInit = null;
		protected internal byte[] ServerKexInit = null;
		/// <summary>
		/// Optional bytes written after both KEXINIT blobs in the exchange hash. For a GSS
		/// exchange, EnsureExchangeHash writes ByteConstants.DefaultKey in its place when it is
		/// null.
		/// </summary>
		protected internal byte[] KexInitExtra = null;
		/// <summary>
		/// True while one SendPacketInternal call owns framing and writing; other senders loop on
		/// fy() under P until it clears, and CloseConnection waits for it.
		/// </summary>
		private bool sendInProgress = false;
		/// <summary>
		/// True while WaitForPacketMatching is looking for a reply; CloseConnection waits for it to
		/// clear before closing.
		/// </summary>
		private bool awaitingPacket = false;
		/// <summary>
		/// Marks a close in progress, so a nested CloseConnection call skips the wait loop.
		/// </summary>
		protected internal bool Closing = false;
		protected internal string ClientEncryptionAlgorithm = null;
		/// <summary>
		/// Per-direction key material that DeriveKeyMaterial derives from letters A to F and that
		/// is then passed to the cipher setup methods.
		/// </summary>
		protected internal byte[] ClientToServerKey = null;
		protected internal byte[] ClientToServerIv = null;
		protected internal string ClientMacAlgorithm = null;
		protected internal byte[] ClientToServerMacKey = null;
		/// <summary>
		/// Counter or nonce state for the decrypting side (decryptCipher), while inboundIv serves
		/// the encrypting side. InitCipherState sets both, and a null value makes
		/// ProcessCipherBlocks apply the cipher directly.
		/// </summary>
		protected internal byte[] outboundIv = null;
		protected internal byte[] inboundIv = null;
		public string ClientCompression = null;
		protected internal string ServerEncryptionAlgorithm = null;
		protected internal byte[] ServerToClientKey = null;
		protected internal byte[] ServerToClientIv = null;
		protected internal string ServerMacAlgorithm = null;
		protected internal byte[] ServerToClientMacKey = null;
		protected internal EccKeyBlob EcdsaKey = null;
		/// <summary>
		/// Elliptic curve public values written into the exchange hash for elliptic curve
		/// exchanges.
		/// </summary>
		protected internal byte[] ServerEcdhPublic = ByteConstants.DefaultKey;
		protected internal byte[] ClientEcdhPublic = ByteConstants.DefaultKey;
		public string ServerCompression = null;
		/// <summary>
		/// Active ciphers for each direction; null means that direction is not encrypted, which is
		/// the state before the first NEWKEYS.
		/// </summary>
		private CryptoFacade encryptCipher = null;
		private CryptoFacade decryptCipher = null;
		/// <summary>
		/// Bytes 32 to 63 of a chacha20-poly1305 key, used by CryptPacketLength to transform the
		/// length field for each direction.
		/// </summary>
		private byte[] encryptLengthKey = null;
		private byte[] decryptLengthKey = null;
		/// <summary>
		/// Block size used for send padding and for receive decryption steps; ResetTransportState
		/// sets 8, and the cipher setup methods derive the real value.
		/// </summary>
		private int encryptBlockSize = 0;
		private int decryptBlockSize = 0;
		/// <summary>
		/// Holds the packet being assembled. It starts at 65536 bytes, grows when a longer packet
		/// is announced, and is replaced by an exact-size array for encrypt-then-MAC packets.
		/// </summary>
		private byte[] inBuffer = new byte[65536];
		/// <summary>
		/// Receive state: 0 starts a packet, 4 reads a plain encrypt-then-MAC length, 1 reads the
		/// first block or length, 2 reads the body, and 3 means the body is complete and the MAC is
		/// pending.
		/// </summary>
		private int inState = 0;
		/// <summary>
		/// Bytes in the current packet, counting its own 4-byte length field (plus 16 for AEAD);
		/// inRead counts bytes copied in, and inDecrypted counts how many of them are decrypted.
		/// </summary>
		private int inPacketLength = 0;
		private int inRead = 0;
		private int inDecrypted = 0;
		/// <summary>
		/// HMAC engines (outMac, inMac) or UMAC engines (outUmac, inUmac); the cipher setup methods
		/// clear both of a direction's engines and then set at most one.
		/// </summary>
		private CryptoFacade outMac = null;
		private CryptoFacade outUmac = null;
		private CryptoFacade inMac = null;
		private CryptoFacade inUmac = null;
		private bool outEtm = false;
		private bool inEtm = false;
		/// <summary>
		/// MAC tag length in bytes, appended after each sent packet or expected after each received
		/// one; 0 when there is no MAC.
		/// </summary>
		private int outMacLength = 0;
		private int inMacLength = 0;
		/// <summary>
		/// Collects the received MAC. SetupOutboundCipher sizes it to inMacLength, and inMacIndex
		/// counts the bytes collected so far.
		/// </summary>
		private byte[] inMacBuffer = ByteConstants.DefaultKey;
		private int inMacIndex = 0;
		/// <summary>
		/// Per-direction packet counters fed into the MACs and the chacha nonces.
		/// ResetTransportState zeroes them, and cipher setup zeroes them again only when the remote
		/// supports strict kex.
		/// </summary>
		private int outSequence = 0;
		private int inSequence = 0;
		/// <summary>
		/// Outgoing deflate state. compressBuffer holds the compressed payload and grows in
		/// 65536-byte steps, and compressorStarted records that zlibHeader has been written.
		/// </summary>
		private ZlibDeflater compressor = null;
		private byte[] compressBuffer = ByteConstants.DefaultKey;
		private bool compressorStarted = false;
		/// <summary>
		/// Incoming inflate state. decompressBuffer collects the output, and decompressorStarted
		/// records that the stream header has been checked.
		/// </summary>
		private MessageInflater decompressor = null;
		private byte[] decompressBuffer = ByteConstants.DefaultKey;
		private bool decompressorStarted = false;
		/// <summary>
		/// When true, VerifySignature treats the whole blob as the signature instead of reading an
		/// algorithm name and a block from it.
		/// </summary>
		private bool expectRawSignature = false;
		/// <summary>
		/// Passed to CipherAlgorithms.GetMacSize when DeriveKeyMaterial sizes the MAC keys.
		/// </summary>
		private bool useBugCompatibleHmac = false;
		/// <summary>
		/// Set when this side starts a byte-count rekey. Until the remote KEXINIT arrives,
		/// ProcessMessage returns false for all other messages and unforced sends keep waiting.
		/// </summary>
		protected internal bool keyRenegotiating = false;
		/// <summary>
		/// Number of completed key exchanges; strict kex markers and checks apply only while it is
		/// 0.
		/// </summary>
		protected internal int keyExchangeCount = 0;
		/// <summary>
		/// Gates the handling of remote SSH_MSG_CHANNEL_OPEN and the start of delayed compression
		/// at NEWKEYS; ResetTransportState clears it.
		/// </summary>
		protected internal bool acceptChannelOpen = false;
		/// <summary>
		/// Chooses whether FlushChannelData calls SendClose before SendEof or calls only SendEof.
		/// </summary>
		private bool sendEofBeforeClose = true;
		/// <summary>
		/// When true, channel messages for unknown ids are dropped (GetChannelFromPacket returns
		/// null) instead of raising 1023.
		/// </summary>
		private bool ignoreInvalidPackets = false;
		/// <summary>
		/// Keepalive period in seconds (0 or less disables), unanswered-message limit (0 or less
		/// means unlimited), next due time in UTC milliseconds, current unanswered count, and a
		/// guard against reentry.
		/// </summary>
		private int keepAliveIntervalSeconds = 0;
		private int keepAliveCountLimit = 5;
		protected internal long nextKeepAliveTime = 0L;
		protected internal int keepAliveCount = 0;
		private bool keepAliveSending = false;
		/// <summary>
		/// Modulus for the channel id search, so channel ids run from 0 to maxChannelCount minus 1.
		/// </summary>
		private int maxChannelCount = 1024;
		/// <summary>
		/// Applied through SetPacketSize to remote channels that are accepted, and used to set
		/// their first deadline.
		/// </summary>
		private int defaultChannelIdleTimeout = 0;
		/// <summary>
		/// Byte length of the shared secret, used in the hash and key derivation encodings when
		/// SharedSecret itself is not available.
		/// </summary>
		private int sharedSecretLength = 0;
		/// <summary>
		/// When false, DescribePacket omits the bytes of SSH_MSG_CHANNEL_DATA packets even at level
		/// 3.
		/// </summary>
		private bool logChannelData = true;
		private bool logSftpFileData = false;
		/// <summary>
		/// Above 1, packets are logged, and at 3 their bytes are included; LogIfEnabled writes
		/// messages whose level is at or below this value.
		/// </summary>
		private int logLevel = 1;
		/// <summary>
		/// 0 sends no strict kex markers, 1 announces and records support, 2 also refuses some
		/// cipher and MAC choices when the remote lacks support, and 3 refuses such a remote
		/// outright.
		/// </summary>
		private int strictKexMode = 1;
		private bool pendingChannelAck = false;
		/// <summary>
		/// Unwritten remainder of a packet whose nonblocking write would have blocked;
		/// FlushPendingSend writes it before any new packet so the stream stays in order.
		/// </summary>
		private ByteBuffer pendingSendBuffer = new ByteBuffer();
		/// <summary>
		/// Received bytes held back after SSH_MSG_USERAUTH_SUCCESS under delayed compression;
		/// EnableCompression replays them.
		/// </summary>
		private ByteBuffer pendingReceiveBuffer = new ByteBuffer();
		/// <summary>
		/// Comma-separated wildcard patterns checked against both the local SshVersion and the
		/// remote version line; ResetState leaves it unchanged.
		/// </summary>
		private string versionPattern = "*SSH-1.99-*,*SSH-2.0-*";
		/// <summary>
		/// Value of the server-sig-algs extension read from SSH_MSG_EXT_INFO.
		/// </summary>
		protected internal string remoteSignatureAlgorithms = "";
		protected internal string[] publicKeySignatureAlgorithms = AlgorithmRegistry.SignatureAlgorithms;
		/// <summary>
		/// True when the remote key exchange list contains ext-info-c.
		/// </summary>
		protected internal bool RemoteSupportsExtInfo = false;
		/// <summary>
		/// Decided on the first exchange from the remote kex-strict marker. It resets sequence
		/// numbers at cipher setup and makes SSH_MSG_IGNORE or SSH_MSG_DEBUG fatal during the first
		/// exchange.
		/// </summary>
		protected internal bool RemoteSupportsStrictKex = false;
		protected internal bool SendExtInfoClient = true;
		protected internal bool ExtInfoEnabled = true;
		protected internal bool MaskPublicKeys = true;
		/// <summary>
		/// Extra keys that SelectHostKey tries after serverKey, in list order.
		/// </summary>
		private ItemList signatureKeys = new ItemList();

		/// <summary>
		/// Initializes a new instance of the DataProvider.SshTransportBase class.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="socket">The session socket to handle.</param>
		/// <param name="handler">The handler that reads and writes from the socket.</param>
		public SshTransportBase(object parent, System.Net.Sockets.Socket socket, object handler) : base(parent, socket, handler) {
			// Defaults are set first, then OnInitialized runs; as a virtual call from a base
			// constructor, it runs before any derived constructor body.
			ResetState();
			OnInitialized();
		}

		/// <summary>
		/// Returns true if the version string matches one of the comma delimited wildcard patterns.
		/// </summary>
		public static bool MatchesAnyPattern(string version, string patterns) {
			// Patterns are checked in order and the first match returns true; a version matching
			// none, or a list that splits into nothing, returns false.
			string[] patternList = StringHelper.yJ(patterns, ",", true);
			for (int i = 0; i < patternList.Length; i++) {
				if (WildcardMatcher2.Matches(version, patternList[i])) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Restores the declared defaults so that OnConnectionReset leaves these fields as a new
		/// instance would. Fields not assigned here, such as versionPattern, strictKexMode,
		/// signatureKeys, pendingSendBuffer, MaskPublicKeys and the UMAC engines, keep their values
		/// across a reset.
		/// </summary>
		private void ResetState() {
			this.packetQueue = new ItemList();
			this.FailOnBadVersion = true;
			this.SshVersion = null;
			this.KeyExchangeAlgorithm = "";
			this.ServerHostKeyAlgorithm = "";
			this.ChannelTable = new System.Collections.Hashtable();
			this.LastChannelId = 0;
			this.maxWindowSize = 1048576;
			this.maxPacketSize = 32768;
			this.ConnectionState = 0;
			this.sendLocalKeysFirst = false;
			this.kexGuessWrong = false;
			this.keyRenegotiationThreshold = 1073741824L;
			this.bytesSinceKeyExchange = 0L;
			this.logDebug = false;
			this.puttyCompatible = true;
			this.openSshCompatible = true;
			this.keyExchangeAlgorithms = AlgorithmRegistry.AllKeyExchangeAlgorithms;
			this.hostKeyAlgorithms = AlgorithmRegistry.PublicKeyAlgorithms;
			this.encryptionAlgorithms = AlgorithmRegistry.CipherAlgorithms;
			this.macAlgorithms = AlgorithmRegistry.MacAlgorithms;
			this.compressionAlgorithms = AlgorithmRegistry.CompressionAlgorithms;
			this.publicKeySignatureAlgorithms = AlgorithmRegistry.SignatureAlgorithms;
			this.serverKey = null;
			this.DhPrime = null;
			this.DhGenerator = null;
			this.DhLocalValue = null;
			this.SharedSecret = null;
			this.ClientKexValue = null;
			this.ServerKexValue = null;
			this.PendingKexValue = null;
			this.DhKeySizePreferred = 2048;
			this.DhKeySizeMin = 1024;
			this.DhKeySizeMax = 8192;
			this.OmitDhSizes = false;
			this.kexHashEngine = null;
			this.SessionHash = null;
			this.SessionIdentifier = null;
			this.ClientVersion = "";
			this.ServerVersion = "";
			this.ClientKexInit = null;
			this.ServerKexInit = null;
			this.KexInitExtra = null;
			this.sendInProgress = false;
			this.awaitingPacket = false;
			this.Closing = false;
			this.ClientEncryptionAlgorithm = null;
			this.ClientToServerKey = null;
			this.ClientToServerIv = null;
			this.ClientMacAlgorithm = null;
			this.ClientToServerMacKey = null;
			this.outboundIv = null;
			this.inboundIv = null;
			this.ClientCompression = null;
			this.ServerEncryptionAlgorithm = null;
			this.ServerToClientKey = null;
			this.ServerToClientIv = null;
			this.ServerEcdhPublic = ByteConstants.DefaultKey;
			this.ClientEcdhPublic = ByteConstants.DefaultKey;
			this.ServerMacAlgorithm = null;
			this.ServerToClientMacKey = null;
			this.ServerCompression = null;
			this.encryptCipher = null;
			this.encryptLengthKey = null;
			this.encryptBlockSize = 0;
			this.decryptCipher = null;
			this.decryptLengthKey = null;
			this.decryptBlockSize = 0;
			this.inBuffer = new byte[65536];
			this.inState = 0;
			this.inPacketLength = 0;
			this.inRead = 0;
			this.inDecrypted = 0;
			this.outMac = null;
			this.inMac = null;
			this.outEtm = false;
			this.inEtm = false;
			this.outMacLength = 0;
			this.inMacLength = 0;
			this.inMacBuffer = ByteConstants.DefaultKey;
			this.inMacIndex = 0;
			this.outSequence = 0;
			this.inSequence = 0;
			this.compressor = null;
			this.compressBuffer = ByteConstants.DefaultKey;
			this.compressorStarted = false;
			this.decompressor = null;
			this.decompressBuffer = ByteConstants.DefaultKey;
			this.decompressorStarted = false;
			this.expectRawSignature = false;
			this.useBugCompatibleHmac = false;
			this.keyRenegotiating = false;
			this.keyExchangeCount = 0;
			this.sendEofBeforeClose = true;
			this.ignoreInvalidPackets = false;
			this.F(false);
			this.vp(65536);
			this.fV(false);
			this.IM(true);
			this.cL(60);
			this.nextKeepAliveTime = 0L;
			this.keepAliveIntervalSeconds = 0;
			this.keepAliveCountLimit = 5;
			this.keepAliveCount = 0;
			this.keepAliveSending = false;
			this.maxChannelCount = 1024;
			this.defaultChannelIdleTimeout = 0;
			this.logLevel = 1;
			this.acceptChannelOpen = false;
		}

		public int KeepAliveInterval() {
			int interval = this.keepAliveIntervalSeconds;
			return interval;
		}

		public int KeepAliveCountMax() {
			int count = this.keepAliveCountLimit;
			return count;
		}

		public string GetRemoteIdentity() {
			string identity = this.Su();
			return identity;
		}

		public int GetSocketTimeout() {
			int timeout = this.Nz();
			return timeout;
		}

		public override int GetLogLevel() {
			int level = this.logLevel;
			return level;
		}

		public bool IsLogSftpFileData() {
			bool enabled = this.logSftpFileData;
			return enabled;
		}

		/// <summary>
		/// The list getters join the filtered arrays with commas through StringHelper.OH;
		/// ApplyConfigOption returns this form for bare keys.
		/// </summary>
		public string GetCompressionList() {
			string list = StringHelper.OH(",", this.GetCompressionAlgorithms());
			return list;
		}

		public string GetEncryptionList() {
			string list = StringHelper.OH(",", this.GetEncryptionAlgorithms());
			return list;
		}

		public string GetKeyExchangeList() {
			string list = StringHelper.OH(",", this.GetKeyExchangeAlgorithms());
			return list;
		}

		public string GetMacList() {
			string list = StringHelper.OH(",", this.GetMacAlgorithms());
			return list;
		}

		public string GetHostKeyList() {
			string list = StringHelper.OH(",", this.GetHostKeyAlgorithms());
			return list;
		}

		public string GetSignatureList() {
			string list = StringHelper.OH(",", this.GetSignatureAlgorithms());
			return list;
		}

		public string[] GetCompressionAlgorithms() {
			// Returns the stored array, which SetCompressionAlgorithms already filtered; the other
			// array getters filter on every call instead.
			string[] algorithms = this.compressionAlgorithms;
			return algorithms;
		}

		public string[] GetEncryptionAlgorithms() {
			// Because filtering happens on read, a stored name that
			// AlgorithmRegistry.FilterCiphers does not return never reaches negotiation.
			string[] algorithms = AlgorithmRegistry.FilterCiphers(this.encryptionAlgorithms);
			return algorithms;
		}

		public string[] GetKeyExchangeAlgorithms() {
			string[] algorithms = AlgorithmRegistry.FilterKeyExchange(this.keyExchangeAlgorithms);
			return algorithms;
		}

		public string[] GetMacAlgorithms() {
			string[] algorithms = AlgorithmRegistry.FilterMacs(this.macAlgorithms);
			return algorithms;
		}

		public string[] GetHostKeyAlgorithms() {
			string[] algorithms = AlgorithmRegistry.FilterPublicKeys(this.hostKeyAlgorithms);
			return algorithms;
		}

		public string[] GetSignatureAlgorithms() {
			string[] algorithms = AlgorithmRegistry.FilterSignatures(this.publicKeySignatureAlgorithms);
			return algorithms;
		}
		/// <summary>
		/// Returns the private key used with this connection.
		/// </summary>
		public CertStoreSettings GetServerKey() {
			CertStoreSettings key = this.serverKey;
			return key;
		}

		public string GetSshVersion() {
			string version = this.SshVersion;
			return version;
		}

		public System.Collections.Hashtable GetChannelTable() {
			System.Collections.Hashtable table = this.ChannelTable;
			return table;
		}

		public int GetMaxPacketSize() {
			int size = this.maxPacketSize;
			return size;
		}

		public int GetMaxWindowSize() {
			int size = this.maxWindowSize;
			return size;
		}

		public bool IsOpenSshCompatible() {
			bool compatible = this.openSshCompatible;
			return compatible;
		}

		public bool IsKeyExchangeRunning() {
			// Reports sendInProgress, the flag held while a SendPacketInternal call owns the send
			// path; it does not reflect ConnectionState.
			bool running = this.sendInProgress;
			return running;
		}

		public int GetMaxChannelCount() {
			int count = this.maxChannelCount;
			return count;
		}

		public int GetDefaultChannelIdleTimeout() {
			int timeout = this.defaultChannelIdleTimeout;
			return timeout;
		}

		public bool IsPendingChannelAck() {
			bool pending = this.pendingChannelAck;
			return pending;
		}

		public bool IsRemoteStrictKex() {
			bool strict = this.RemoteSupportsStrictKex;
			return strict;
		}

		/// <summary> Sets the maximum channel packet size.
		/// </summary>
		public void SetMaxPacketSize(int size) {
			// Affects later chunk sizes and channels created afterwards; channels that already
			// exist keep the packet size they advertised.
			this.maxPacketSize = size;
		}

		/// <summary> Sets the keep alive interval in seconds. Keep alive messages are sent on
		/// the SSH connection during periods of inactivity longer than this interval.
		/// Zero or a negative value disables keep alive messages.
		/// </summary>
		public void SetKeepAliveInterval(int seconds) {
			this.keepAliveIntervalSeconds = seconds;
		}

		/// <summary> Sets the number of keep alive messages that may be sent without
		/// receiving any message before the connection is closed.
		/// </summary>
		public void SetKeepAliveCountMax(int count) {
			this.keepAliveCountLimit = count;
		}

		/// <summary> Sets a new SSH version string to send out when connecting.
		/// </summary>
		public void SetClientIdentification(string identification) {
			this.fD(identification);
		}

		/// <summary> Sets the socket connection timeout in seconds before closing the connection.
		/// This must be a non-negative number
		/// </summary>
		public void SetConnectionTimeout(int seconds) {
			this.vf(seconds);
		}

		/// <summary>
		/// Sets the logging level.
		/// Levels above 1 log SSH packets that are sent and received.
		/// Level 3 also logs the packet byte values.
		/// </summary>
		public override void SetLogLevel(int level) {
			this.logLevel = level;
		}

		public void SetLogChannelData(bool enabled) {
			this.logChannelData = enabled;
		}

		public void SetPendingChannelAck(bool pending) {
			this.pendingChannelAck = pending;
		}

		public void SetUseStrictKeyExchange(int mode) {
			this.strictKexMode = mode;
		}


		/// <summary> Sets the list of compression algorithms that will be negotiated during SSH connection establishment.
		/// The string is a comma delimited list of algorithm names.
		/// </summary>
		public void SetCompressionList(string list) {
			// Splits on commas with StringHelper.yJ and stores the result of
			// AlgorithmRegistry.FilterCompression; the other Set*List methods follow the same
			// pattern with their own filters.
			this.SetCompressionAlgorithms(StringHelper.yJ(list, ",", true));
		}

		/// <summary> Sets the list of encryption algorithms that will be negotiated during SSH connection establishment.
		/// The string is a comma delimited list of algorithm names.
		/// </summary>
		public void SetEncryptionList(string list) {
			this.SetEncryptionAlgorithms(StringHelper.yJ(list, ",", true));
		}

		/// <summary> Sets the list of key exchange algorithms that will be negotiated during SSH connection establishment.
		/// The string is a comma delimited list of algorithm names.
		/// </summary>
		public void SetKeyExchangeList(string list) {
			this.SetKeyExchangeAlgorithms(StringHelper.yJ(list, ",", true));
		}

		/// <summary> Sets the list of MAC algorithms that will be negotiated during SSH connection establishment.
		/// The string is a comma delimited list of algorithm names.
		/// </summary>
		public void SetMacList(string list) {
			this.SetMacAlgorithms(StringHelper.yJ(list, ",", true));
		}

		/// <summary> Sets the list of host key algorithms that will be negotiated during SSH connection establishment.
		/// The string is a comma delimited list of algorithm names.
		/// </summary>
		public void SetHostKeyList(string list) {
			this.SetHostKeyAlgorithms(StringHelper.yJ(list, ",", true));
		}


		/// <summary>
		/// Sets the public key signature algorithms as a comma delimited list of algorithm names.
		/// </summary>
		public void SetSignatureList(string list) {
			this.SetSignatureAlgorithms(StringHelper.yJ(list, ",", true));
		}

		/// <summary> Sets the list of the compatible compression algorithms that will be negotiated during SSH connection establishment.
		/// </summary>
		public void SetCompressionAlgorithms(string[] algorithms) {
			this.compressionAlgorithms = AlgorithmRegistry.FilterCompression(algorithms);
		}

		/// <summary> Sets the list of the compatible encryption algorithms that will be negotiated during SSH connection establishment.
		/// </summary>
		public void SetEncryptionAlgorithms(string[] algorithms) {
			this.encryptionAlgorithms = AlgorithmRegistry.FilterCiphers(algorithms);
		}

		/// <summary> Sets the list of the compatible key exchange algorithms that will be negotiated during SSH connection establishment.
		/// </summary>
		public void SetKeyExchangeAlgorithms(string[] algorithms) {
			this.keyExchangeAlgorithms = AlgorithmRegistry.FilterKeyExchange(algorithms);
		}

		/// <summary> Sets the list of the compatible MAC algorithms that will be negotiated during SSH connection establishment.
		/// </summary>
		public void SetMacAlgorithms(string[] algorithms) {
			this.macAlgorithms = AlgorithmRegistry.FilterMacs(algorithms);
		}

		/// <summary> Sets the list of the compatible host key algorithms that will be negotiated during SSH connection establishment.
		/// </summary>
		public void SetHostKeyAlgorithms(string[] algorithms) {
			this.hostKeyAlgorithms = AlgorithmRegistry.FilterPublicKeys(algorithms);
		}


		/// <summary> Sets the public key signature algorithms that are announced to the remote host.
		/// </summary>
		public void SetSignatureAlgorithms(string[] algorithms) {
			this.publicKeySignatureAlgorithms = AlgorithmRegistry.FilterSignatures(algorithms);
		}

		public void SetExtInfoEnabled(bool enabled) {
			this.ExtInfoEnabled = enabled;
		}

		public void SetMaskPublicKeys(bool mask) {
			this.MaskPublicKeys = mask;
		}


		/// <summary> Set the private key to use with this connection.
		/// The key must contain a private key.
		/// </summary>
		public void SetServerKey(CertStoreSettings key) {
			// A null key clears the setting. A non-null key must pass XE(); otherwise
			// ArchiveException 223 is raised and the old key stays in place.
			bool valid = key == null || key.XE();
			if (!valid) {
				throw new ArchiveException(223, "SSHCert must have a private key.");
			}

			this.serverKey = key;
		}

		/// <summary> Sets a collection of the certificates to use with this connection.
		/// The private key set with <see cref="SetServerKey"/> is tried first.
		/// </summary>
		public void SetSignatureKeys(ItemList keys) {
			// Stores keys.Clone(); a null argument throws before anything is stored.
			this.signatureKeys = (ItemList)keys.Clone();
		}

		/// <summary>
		/// Clears the collection of certificates to use for authentication.
		/// </summary>
		public void ClearSignatureKeys() {
			// Leaves serverKey in place, so SelectHostKey still has it as candidate 0.
			this.signatureKeys.Clear();
		}

		/// <summary>
		/// Sets the local SSH version string.
		/// </summary>
		public void SetSshVersion(string version) {
			string message;
			// Checked against the current versionPattern, so a changed SSHVersionPattern must be
			// applied before a version that relies on it.
			bool valid = MatchesAnyPattern(version, this.versionPattern);
			if (!valid) {
				message = "Unrecognized remote SSH version string format: " + version;
				throw new ArchiveException(1002, message);
			}

			this.SshVersion = version;
		}

		/// <summary>
		/// Returns true while a key renegotiation is in progress.
		/// </summary>
		public bool IsKeyRenegotiating() {
			bool renegotiating = this.keyRenegotiating;
			return renegotiating;
		}

		public override void OnConnectionReset() {
			// The base reset runs first, then the local fields return to their defaults.
			base.OnConnectionReset();
			this.ResetState();
		}

		internal override void OnIdleTimer(int elapsed) {
			base.OnIdleTimer(elapsed);

			// Channel timeouts and keepalives are checked on the base idle timer tick.
			this.CheckChannelTimeouts();
		}

		/// <summary>
		/// Sends keep alive messages when due and closes channels whose idle timeout has expired.
		/// </summary>
		protected internal void CheckChannelTimeouts() {
			// Does nothing until keys are established (ConnectionState 4) or while Sb() is false.
			if (!this.IsKeysEstablished() || !this.Sb()) {
				return;
			}

			if (this.KeepAliveInterval() > 0) {
				lock (this.P) {
					this.SendKeepAliveIfDue();
				}
			}

			lock (this.P) {
				// Expired channels are collected first and closed afterwards, so FlushChannelData
				// never runs while the table is being enumerated.
				System.Collections.IEnumerator enumerator = SystemUtils.GetSafeKeyEnumerator(this.ChannelTable);
				ItemList expired = new ItemList();
				long now = IoUtil.UtcNowMillis();

				while (enumerator.MoveNext()) {
					SshChannel channel = (SshChannel)SystemUtils.SyncGet(this.ChannelTable, enumerator.Current);

					// A channel qualifies when GetPath() is positive and GetText() is positive and
					// already in the past; a channel whose GetPath() is 0 never times out here.
					if (channel != null && channel.GetPath() > 0 && channel.GetText() > 0L && now > channel.GetText()) {
						expired.Add(channel);
					}
				}

				for (int i = 0; i < expired.Count; i++) {
					try {
						this.FlushChannelData((SshChannel)expired[i]);
					}
					catch (ArchiveException e) {
						// An error on one channel goes to cM, and the loop continues with the
						// rest.
						this.cM(e);
					}
				}
			}
		}

		/// <summary>
		/// Sends an SSH_MSG_GLOBAL_REQUEST keep alive message, which helps keep connections with too strict of a firewall policy alive.
		/// </summary>
		public void SendKeepAlive(bool wantReply) {
			PacketBuffer packet;

			// Type 80 is SSH_MSG_GLOBAL_REQUEST, followed by the request name and the want-reply
			// flag. The send is unforced, so it waits out any key exchange in progress.
			packet = CreatePacket((byte)80);
			packet.WriteString("keepalive@openssh.com");
			packet.WriteBool(wantReply);
			this.SendPlainPacket(packet);

		}

		/// <summary> Sends a keep alive message when the keep alive interval has passed, and closes
		/// the connection when too many keep alive messages have been sent without any message received.
		/// </summary>
		protected internal void SendKeepAliveIfDue() {

			// Skips while another keepalive on this path is being sent or before
			// nextKeepAliveTime; ProcessMessage moves that time forward on every received message.
			bool skip = this.keepAliveSending || IoUtil.UtcNowMillis() <= this.nextKeepAliveTime;

			if (!skip) {
				// For example, an interval of 30 sets the next due time 30000 ms ahead.
				this.nextKeepAliveTime = IoUtil.UtcNowMillis() + this.KeepAliveInterval() * 1000;

				this.keepAliveSending = true;


				// The count rises before the check. With the default limit of 5, keepalives go out
				// at counts 1 to 5, and the sixth due tick without any received message hits the
				// limit; ProcessMessage resets the count to 0.
				this.keepAliveCount++;
				try {

					// A limit of 0 or less means there is no limit.
					bool withinLimit = KeepAliveCountMax() <= 0 || keepAliveCount <= KeepAliveCountMax();
					if (!withinLimit) {
						// If there is no response to a certain number of keep alive messages we assume the remote SSH server is not connected
						// and we move to reset the current connection.
						this.h(1039, "SSH keep alive limit reached.");
						this.yZ(false, false);

					}
					else {
						this.SendKeepAlive(true);
					}


				}
				catch (Exception e) {
					// Send failures are reported through h with the exception's code and text
					// instead of being thrown to the timer.
					this.h(ArchiveException.l(e), ArchiveException.A(e));
				}
				finally {
					// Cleared in finally so that a failure cannot leave keepalives stuck off.
					this.keepAliveSending = false;
				}
			}


			return;
		}

		/// <summary>
		/// Reads or applies a configuration option.
		/// </summary>
		protected internal override string ApplyConfigOption(ConfigEntry entry) {
			// Every option follows one shape: a bare key returns the current value as a string,
			// and any other entry writes the value and returns an empty string. Unknown keys go to
			// the base class.
			string result = "";

			// X reads or sets the local private value as hexadecimal, through GetLocalKexValueHex
			// and SetLocalKexValueHex.
			if (entry.KeyIs("X")) {
				if (entry.IsBareKey()) {
					result = this.GetLocalKexValueHex();

				}
				else {
					this.SetLocalKexValueHex(entry.GetValue());
				}
			}
			else if (entry.KeyIs("SendLocalKeysAfterRemoteKeys")) {
				if (entry.IsBareKey()) {
					// string.Concat of a bool gives the text True or False.
					result = string.Concat(this.IsSendLocalKeysFirst());

				}
				else {
					this.SetSendLocalKeysFirst(entry.GetBoolean());
				}
			}
			else if (entry.KeyIs("FailOnBadSSHVersion")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.FailOnBadVersion);

				}
				else {
					this.FailOnBadVersion = entry.GetBoolean();
				}
			}
			else if (entry.KeyIs("SSHVersion")) {
				if (entry.IsBareKey()) {
					result = this.GetSshVersion();

				}
				else {
					// Throws 1002 for a version that does not match versionPattern.
					this.SetSshVersion(entry.GetValue());
				}
			}
			else if (entry.KeyIs("KeyRenegotiationThreshold")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.GetKeyRenegotiationThreshold());

				}
				else {
					this.SetKeyRenegotiationThreshold(entry.GetLong());
				}
			}
			else if (entry.KeyIs("MaxWindowSize")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.maxWindowSize);

				}
				else {
					// Not validated here; channels created later and CheckPacketLength use the new
					// value.
					this.maxWindowSize = entry.GetInt();
				}
			}
			else if (entry.KeyIs("MaxPacketSize")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.maxPacketSize);

				}
				else {
					this.maxPacketSize = entry.GetInt();
				}
			}
			else if (entry.KeyIs("SSHKeyRenegotiate") && entry.IsBareKey()) {
				// A bare SSHKeyRenegotiate starts a key exchange at once and blocks until
				// ConnectionState is 4 again.
				this.StartKeyExchange();
			}
			else if (entry.KeyIs("SSHEncryptionAlgorithms")) {
				if (entry.IsBareKey()) {
					result = this.GetEncryptionList();

				}
				else {
					this.SetEncryptionList(entry.GetValue());
				}
			}
			else if (entry.KeyIs("SSHMacAlgorithms")) {
				if (entry.IsBareKey()) {
					result = this.GetMacList();

				}
				else {
					this.SetMacList(entry.GetValue());
				}
			}
			else if (entry.KeyIs("SSHCompressionAlgorithms")) {
				if (entry.IsBareKey()) {
					result = this.GetCompressionList();

				}
				else {
					this.SetCompressionList(entry.GetValue());
				}
			}
			else if (entry.KeyIs("SSHKeyExchangeAlgorithms")) {
				if (entry.IsBareKey()) {
					result = this.GetKeyExchangeList();

				}
				else {
					this.SetKeyExchangeList(entry.GetValue());
				}
			}
			else if (entry.KeyIs("SSHPublicKeyAlgorithms")) {
				if (entry.IsBareKey()) {
					result = this.GetHostKeyList();

				}
				else {
					this.SetHostKeyList(entry.GetValue());
				}
			}
			else if (entry.KeyIs("PuttyCompatible")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.puttyCompatible);

				}
				else {
					this.puttyCompatible = entry.GetBoolean();
				}
			}
			else if (entry.KeyIs("OpenSSHCompatible")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.openSshCompatible);

				}
				else {
					this.openSshCompatible = entry.GetBoolean();
				}
			}
			else if (entry.KeyIs("LogSSHPackets")) {
				if (entry.IsBareKey()) {
					// Reads true when logLevel exceeds 1. Setting true jumps to 3, which includes
					// bytes; setting false lowers the level to at most 1, so a level already below
					// 1 is kept.
					result = string.Concat(this.logLevel > 1);

				}
				else if (entry.GetBoolean() == true) {
					this.logLevel = 3;
				}
				else {
					this.logLevel = this.logLevel < 1 ? this.logLevel : 1;
				}
			}
			else if (entry.KeyIs("LogSSHPacketsBytes")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.logLevel > 2);

				}
				else if (entry.GetBoolean() == true) {
					this.logLevel = 3;
				}
				else {
					// For example, setting false at level 3 gives 2, so packets stay logged but
					// without their bytes.
					this.logLevel = this.logLevel < 2 ? this.logLevel : 2;
				}
			}
			else if (entry.KeyIs("LogSFTPPackets")) {
				// Changes logLevel exactly as LogSSHPackets does.
				if (entry.IsBareKey()) {
					result = string.Concat(this.logLevel > 1);
				}
				else if (entry.GetBoolean() == true) {
					this.logLevel = 3;

				}
				else {
					this.logLevel = this.logLevel < 1 ? this.logLevel : 1;
				}
			}
			else if (entry.KeyIs("LogSFTPFileData")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.logSftpFileData);

				}
				else {
					this.logSftpFileData = entry.GetBoolean();
				}
			}
			else if (entry.KeyIs("LogDebug")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.logDebug);

				}
				else {
					this.logDebug = entry.GetBoolean();
				}
			}
			else if (entry.KeyIs("ExpectRawSignature")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.expectRawSignature);
				}
				else {
					this.expectRawSignature = entry.GetBoolean();
				}
			}
			else if (entry.KeyIs("UseBugCompatibleHMAC")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.useBugCompatibleHmac);
				}
				else {
					this.useBugCompatibleHmac = entry.GetBoolean();
				}
			}
			else if (entry.KeyIs("SSHHostIP") && entry.IsBareKey()) {
				// Read-only; the value comes from NE().
				result = this.NE();

			}
			else if (entry.KeyIs("SendEOFBeforeCloseChannel")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.sendEofBeforeClose);
				}
				else {
					this.sendEofBeforeClose = entry.GetBoolean();
				}
			}
			else if (entry.KeyIs("IgnoreInvalidPackets")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.ignoreInvalidPackets);
				}
				else {
					this.ignoreInvalidPackets = entry.GetBoolean();
				}
			}
			else if (entry.KeyIs("SSHKeepAliveInterval")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.keepAliveIntervalSeconds);
				}
				else {
					this.keepAliveIntervalSeconds = entry.GetInt();
				}
			}
			else if (entry.KeyIs("SSHKeepAliveCountMax")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.keepAliveCountLimit);
				}
				else {
					this.keepAliveCountLimit = entry.GetInt();
				}
			}
			else if (entry.KeyIs("MaxChannelCount")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.maxChannelCount);
				}
				else {
					this.maxChannelCount = entry.GetInt();
				}
			}
			else if (entry.KeyIs("DefaultChannelIdleTimeout")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.defaultChannelIdleTimeout);
				}
				else {
					this.defaultChannelIdleTimeout = entry.GetInt();
				}
			}
			else if (entry.KeyIs("LogLevel")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.logLevel);
				}
				else {
					this.logLevel = entry.GetInt();
				}
			}
			else if (entry.KeyIs("AcceptData") && !StringHelper.yC(entry.GetIndexText())) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.GetChannel(entry.GetIndexText()).IsAccepting());

				}
				else {
					this.GetChannel(entry.GetIndexText()).SetAccepting(entry.GetBoolean());
				}
			}
			else if (entry.KeyIs("SSHVersionPattern")) {
				if (entry.IsBareKey()) {
					result = this.versionPattern;
				}
				else {
					// Uses GetRawValue where the other string options use GetValue.
					this.versionPattern = entry.GetRawValue();
				}
			}
			else if (entry.KeyIs("MaxChannelDataLength") && !StringHelper.yC(entry.GetIndexText())) {
				if (entry.IsBareKey()) {
					// Maps to the channel's GetWindow and SetWindow values; a positive value sends
					// incoming data through SendDelimited in ProcessMessage.
					result = string.Concat(this.GetChannel(entry.GetIndexText()).GetWindow());

				}
				else {
					this.GetChannel(entry.GetIndexText()).SetWindow(entry.GetInt());
				}
			}
			else if (entry.KeyIs("ChannelDataEOL") && !StringHelper.yC(entry.GetIndexText())) {
				if (entry.IsBareKey()) {
					// Maps to the channel's command text; non-empty text also routes incoming data
					// through SendDelimited.
					result = this.GetChannel(entry.GetIndexText()).GetCommand();

				}
				else {
					this.GetChannel(entry.GetIndexText()).SetCommand(entry.GetValue());
				}
			}
			else if (entry.KeyIs("ChannelDataEOLFound") && !StringHelper.yC(entry.GetIndexText()) && entry.IsBareKey()) {
				result = string.Concat(this.GetChannel(entry.GetIndexText()).HasDelimiter());

			}
			else if (entry.KeyIs("UseStrictKeyExchange")) {
				if (entry.IsBareKey()) {
					result = string.Concat(this.strictKexMode);
				}
				else {
					// Any integer is stored; in this class only 0, 2 and 3 behave differently from
					// 1.
					this.strictKexMode = entry.GetInt();
				}
			}
			else if (entry.KeyIs("NegotiatedStrictKex") && entry.IsBareKey()) {
				result = string.Concat(this.IsRemoteStrictKex());
			}
			else if (entry.KeyIs("MaskPublicKeys")) {
				if (entry.IsBareKey()) {
					result = this.MaskPublicKeys == true ? "True" : "False";
				}
				else {
					this.MaskPublicKeys = entry.GetBoolean();
				}
			}
			else {
				result = base.ApplyConfigOption(entry);
			}


			return result;
		}

		/// <summary>
		/// Converts a byte array into a string.
		/// </summary>
		public string BytesToString(byte[] data) {
			string text = ChannelMessageCodec.DecodeUtf8(data);
			return text;
		}

		/// <summary>
		/// Converts a string into a byte array.
		/// </summary>
		public byte[] StringToBytes(string text) {
			byte[] data = ChannelMessageCodec.EncodeUtf8(text);
			return data;
		}

		/// <summary>
		/// This method returns a new packet of the given message type.
		/// </summary>
		public static PacketBuffer CreatePacket(byte messageType) {
			// The buffer keeps 5 bytes of frame header ahead of the type byte. SendPacketInternal
			// copies the payload from offset 5, SendAlgorithmList slices from 5, and
			// DescribePacket reads outgoing types at 5.
			PacketBuffer packet = ChannelMessageCodec.CreateByteMessage(messageType);
			return packet;
		}

		/// <summary>
		/// This method is called at the end of the constructor.
		/// </summary>
		protected internal virtual void OnInitialized() {
		}

		/// <summary>
		/// This method puts an SSH packet on the outgoing SSH network interface.
		/// Data is formatted and padded before it is written out to the socket.
		/// </summary>
		protected internal void SendPlainPacket(PacketBuffer packet) {
			// Unforced: the send waits until keys are established and no renegotiation is pending.
			this.SendPacket(packet, false);
		}

		protected internal void SendPacket(PacketBuffer packet, bool force) {
			// With force true only the one-sender-at-a-time wait applies, which is how KEXINIT
			// goes out during a key exchange.
			this.SendPacketInternal(packet, force, false);
		}

		/// <summary>
		/// Returns true when the key exchange is complete.
		/// </summary>
		protected internal virtual bool IsKeysEstablished() {
			bool established = ConnectionState == 4;
			return established;
		}

		/// <summary>
		/// This method puts an SSH packet on the outgoing SSH network interface.
		/// Data is compressed, padded, encrypted and authenticated before it is written out to the socket.
		/// </summary>
		protected internal void SendPacketInternal(PacketBuffer packet, bool force, bool nonBlocking) {
			// Admission happens under P: wait for the current sender, then, unless forced, for
			// ConnectionState 4 with no pending renegotiation, and then claim the send path.
			lock (this.P) {
				while (this.sendInProgress) {
					this.fy();
				}

				if (!force) {
					while (!this.IsKeysEstablished() || this.keyRenegotiating) {
						if (nonBlocking) {
							// Nonblocking callers get 1133 instead of waiting;
							// SendChannelDataChunked turns it into 135 and flags the channel with
							// bit 2.
							throw new ArchiveException(1133, "would block, reason: key reExchange");
						}

						this.fy();
					}
				}

				this.sendInProgress = true;
			}


			try {
				// Bytes left over from an earlier blocked write must go out before this packet to
				// keep the stream in order; a failure releases the send path and rethrows.
				this.FlushPendingSend(nonBlocking);
			}
			catch (ArchiveException) {
				this.sendInProgress = false;
				throw;
			}

			// The packet is logged before compression and encryption, so logs show the plain
			// payload.
			this.LogPacket(packet, true);

			// The packet bytes to send.
			byte[] output = null;

			// The length of the payload including the header.
			int payloadLength = packet.GetLength();

			// The total size of the packet without the MAC.
			int packetLength = 0;

			int paddingLength = 0;

			try {
				// Compresses the payload from offset 5, type byte included, in chunks of at most
				// 65530 bytes. For example, a GetLength of 100000 gives chunks of 65530 and 34465
				// bytes.
				if (this.compressor != null) {
					int compressedLength = 0;

					if (!this.compressorStarted) {
						// zlibHeader is written once per compression context, before the first
						// packet's data.
						IoUtil.CopyRange(zlibHeader, 0, this.compressBuffer, 0, zlibHeader.Length);
						compressedLength += zlibHeader.Length;
						this.compressorStarted = true;
					}

					byte[] source = packet.GetBuffer();
					int offset = 5;
					while (offset < payloadLength) {
						this.compressor.bhf();
						int chunk = payloadLength - offset < 65530 ? payloadLength - offset : 65530;
						this.compressor.p(source, offset, chunk);
						do {
							// The output buffer grows by 65536 bytes whenever it is exactly full,
							// keeping the bytes already produced.
							if (this.compressBuffer.Length == compressedLength) {
								byte[] larger = new byte[compressedLength + 65536];
								IoUtil.CopyRange(this.compressBuffer, 0, larger, 0, compressedLength);
								this.compressBuffer = larger;
							}
							this.compressor.E();
							compressedLength += this.compressor.aZ(this.compressBuffer, compressedLength, this.compressBuffer.Length - compressedLength);
						} while (!this.compressor.g());

						compressedLength += this.compressor.o(this.compressBuffer, compressedLength, this.compressBuffer.Length - compressedLength);
						offset += chunk;
					}

					// From here payloadLength counts the 5 header bytes plus the compressed data,
					// matching its meaning for uncompressed packets.
					payloadLength = 5 + compressedLength;
				}

				if (this.IsOutboundAead()) {
					// Total size is the 4-byte length, a StringHelper.Om result over
					// max(payloadLength+4, 16) and the block size, and 16 more bytes; the length
					// field and the padding exclude those 16. For example, if Om gives 32 for a
					// payloadLength of 21, packetLength is 52, padding is 15 and the length field
					// is 32.
					packetLength = 4 + StringHelper.Om(Math.Max(payloadLength + 4, 16), this.encryptBlockSize) + 16;
					paddingLength = packetLength - payloadLength - 16;
					output = new byte[packetLength];

					// Set the PacketLength field.
					StringHelper.d((long)(packetLength - 4 - 16), output, 0, 4);

					// Set the PaddingLength field.
					output[4] = (byte)paddingLength;

					if (this.compressor != null) {
						// Set the Payload field.
						IoUtil.CopyRange(this.compressBuffer, 0, output, 5, payloadLength - 5);
					}
					else {
						// Set the Payload field.
						packet.CopyTo(5, payloadLength - 5, output, 5);
					}

					// Set the Padding field.
					CryptoFacade.FillRandomBytes(output, packetLength - paddingLength - 16, paddingLength);

					try {
						if (this.encryptCipher.GetAlgorithmId() == 16) {
							// For cipher id 16 the length field is also transformed by
							// CryptPacketLength, with inboundIv as the nonce.
							this.CryptPacketLength(output, 0, this.inboundIv, output, 0, false);
						}

						// Cipher id 15 requires the encrypted region to be a multiple of 16 bytes;
						// otherwise it raises 1014.
						if (this.encryptCipher.GetAlgorithmId() == 15 && (packetLength - 4 - 16) % 16 != 0) {
							throw new ArchiveException(1014, "Invalid packet.");
						}

						byte[] lengthBytes = new byte[4];
						IoUtil.CopyRange(output, 0, lengthBytes, 0, 4);

						// The length bytes are supplied together with the IV, the role that the
						// receive side calls additional authenticated data.
						this.encryptCipher.SetSymmetricIvChecked(this.inboundIv, 16, lengthBytes, true);

						byte[] encrypted = this.encryptCipher.FinalizeSymmetricEncrypt(output, 4, packetLength - 4 - 16, true);

						IoUtil.CopyRange(encrypted, 0, output, 4, encrypted.Length);

						// The IV counter advances once per packet, keeping sender and receiver
						// nonces in step.
						IncrementCounter(this.inboundIv);

					}
					catch (Exception e) {
						// Any failure is rethrown as 1014 and then caught by the outer handler,
						// which also calls yZ and releases the send path.
						string message = "Packet encryption failed: " + ArchiveException.A(e);
						throw new ArchiveException(1014, message);
					}
				}
				else {
					// Calculate the expected block size.
					if (this.outEtm) {
						// With encrypt-then-MAC the 4-byte length stays outside the padded region,
						// so padding is computed over payloadLength alone (at least 12) and 4 is
						// added back; otherwise the length field is included (at least 16).
						int blocks = StringHelper.Om(Math.Max(payloadLength - 4 + 4, 12), this.encryptBlockSize);
						packetLength = blocks + 4;
					} else {
						packetLength = StringHelper.Om(Math.Max(payloadLength + 4, 16), this.encryptBlockSize);
					}

					// For example, if Om gives 32 for a payloadLength of 21 without
					// encrypt-then-MAC, padding is 11 and the length field written below is 28.
					paddingLength = packetLength - payloadLength;
					// The MAC tag, if any, goes directly after the packet bytes.
					output = new byte[packetLength + this.outMacLength];

					// Set the PacketLength field.
					StringHelper.d((long)(packetLength - 4), output, 0, 4);

					// Set the PaddingLength field.
					output[4] = (byte)paddingLength;

					if (this.compressor != null) {
						// Set the Payload field.
						IoUtil.CopyRange(this.compressBuffer, 0, output, 5, payloadLength - 5);
					}
					else {
						// Set the Payload field.
						packet.CopyTo(5, payloadLength - 5, output, 5);
					}

					// Set the Padding field.
					CryptoFacade.FillRandomBytes(output, packetLength - paddingLength, paddingLength);

					if (this.encryptCipher != null && this.outEtm) {
						// Encrypt-then-MAC encrypts everything after the length first, so the MAC
						// below covers ciphertext.
						this.ProcessCipherBlocks(this.inboundIv, output, 4, packetLength - 4, output, 4, false);
					}

					if (this.outMac != null) {
						// HMAC input is the sequence number encoded by StringHelper.wA followed by
						// the whole packet; the tag is cut to outMacLength bytes.
						this.outMac.TryCompleteOperation();
						byte[] sequence = StringHelper.wA(this.outSequence);

						this.outMac.AppendKeyedHashData(sequence, false);

						this.outMac.AppendKeyedHashDataRange(output, 0, packetLength, true);

						IoUtil.CopyRange(this.outMac.GetKeyedHashResult(), 0, output, packetLength, this.outMacLength);
					}
					else if (this.outUmac != null) {
						// UMAC takes the packet first and then the sequence number encoded by
						// StringHelper.yr.
						this.outUmac.UpdateMacRange(output, 0, packetLength);

						this.outUmac.UpdateMacWithBytes(StringHelper.yr(this.outSequence));
						IoUtil.CopyRange(this.outUmac.GetMacTag(), 0, output, packetLength, this.outMacLength);
					}

					if (this.encryptCipher != null && !this.outEtm) {
						// Without encrypt-then-MAC the MAC covered plaintext, so encryption of the
						// whole packet, length field included, comes last.
						this.ProcessCipherBlocks(this.inboundIv, output, 0, packetLength, output, 0, false);
					}
				}
			} catch (Exception e) {
				// On a framing or crypto failure, yZ(false, false) is called and sendInProgress is
				// released with PulseAll so waiting senders do not hang; then 1014 is thrown.
				string message = "Error encrypting packet: " + ArchiveException.A(e);

				try {
					this.yZ(false, false);
				} finally {
					lock (this.P) {
						this.sendInProgress = false;
						SystemUtils.PulseAll(this.P);
					}
				}

				throw new ArchiveException(e, 1014, message);
			}

			lock (this.P) {
				ArchiveException pending = null;
				try {
					// Nonblocking writes go through SendRawPacket, which keeps any unsent
					// remainder; blocking writes go through q.
					if (nonBlocking) {
						this.SendRawPacket(output, packetLength + this.outMacLength);
					}
					else {
						this.q(output, 0, packetLength + this.outMacLength, 1);
					}
				}
				catch (Exception e) {
					// Code 135 means the remainder was buffered, so the packet counts as sent: the
					// sequence number and byte count still advance, and the 135 is rethrown
					// afterwards.
					if ((e is ArchiveException) && ((ArchiveException)e).U() == 135) {
						pending = (ArchiveException)e;
					}
					else {
						try {
							// Any other write error calls yZ, releases the send path and throws
							// 1000 with the cause attached.
							this.yZ(false, false);
						} finally {
							this.sendInProgress = false;
						}

						string message = "Error sending packet: " + ArchiveException.A(e);

						throw new ArchiveException(e, 1000, message);
					}
				}

				// Increment the outbound packet sequence number.
				this.outSequence++;
				this.sendInProgress = false;

				// Only traffic in state 4 counts toward bytesSinceKeyExchange.
				if (ConnectionState == 4) {
					bytesSinceKeyExchange += packetLength;
				}

				if (pending != null) {
					throw pending;
				}

				// Wakes senders waiting on sendInProgress and callers waiting on key state.
				SystemUtils.PulseAll(this.P);
			}

		}

		/// <summary>
		/// Closes the connection once no packet is being sent or awaited.
		/// </summary>
		internal override void CloseConnection() {
			// Does nothing when Sb() is false.
			if (!this.Sb()) {
				return;
			}

			lock (this.P) {
				// The first caller marks Closing and loops on fy() until no send or packet wait is
				// active; a nested call goes straight to the base close.
				if (!this.Closing) {
					this.Closing = true;

					while (this.sendInProgress || this.awaitingPacket) {
						this.fy();
					}
				}

				base.CloseConnection();
				// Closing is cleared and waiters are pulsed after the base close.
				this.Closing = false;
				SystemUtils.PulseAll(this.P);
			}
		}

		/// <summary>
		/// This method takes the next SSH packet from the incoming packet queue, waiting until one is available.
		/// </summary>
		protected internal PacketBuffer ReceivePacket() {
			lock (this.P) {
				// Loops on fy() while the queue is empty and throws 1001 as soon as Sb() is false
				// after a wake-up.
				while (this.packetQueue.Count == 0) {
					this.fy();

					if (!this.Sb()) {
						string message = "Encountered error while waiting for packet: remote end disconnected.";
						throw new ArchiveException(1001, message);
					}
				}

				try {
					// The head packet is returned and removed in finally, so it leaves the queue
					// exactly once.
					return (PacketBuffer)packetQueue[0];
				}
				finally {
					packetQueue.RemoveAt(0);
				}
			}
		}

		/// <summary>
		/// Sends the SSH disconnect message.
		/// </summary>
		protected internal void SendDisconnect(int reason, string description) {
			// The log line is written before sending, so it appears even if the send fails. Type 1
			// then carries the reason code, the description and an empty third string.
			this.LogInfo("Disconnecting: [" + reason + "] " + description);
			PacketBuffer packet = CreatePacket((byte)1);

			packet.WriteInt32(reason);
			packet.WriteString(description);
			packet.WriteString("");
			this.SendPlainPacket(packet);

			return;
		}

		/// <summary>
		/// This method sends out the SSH Disconnect Message and closes the connection.
		/// </summary>
		protected internal void DisconnectAndClose(int reason, string description) {
			// The disconnect message is sent unforced, so it waits out a key exchange, and yZ is
			// called afterwards.
			this.SendDisconnect(reason, description);
			this.yZ(false, false);
		}

		/// <summary>
		/// Verifies a signature blob over the given data with the given key.
		/// </summary>
		protected internal bool VerifySignature(CertStoreSettings key, string algorithm, byte[] signatureBlob, byte[] data) {
			// The blob normally holds an algorithm name and a signature block; a name that differs
			// from a non-empty algorithm argument raises 1010.
			PacketBuffer reader = new PacketBuffer(signatureBlob);
			byte[] signature = null;

			if (expectRawSignature) {
				signature = signatureBlob;
			}
			else {
				string found = reader.ReadString();
				if (algorithm.Length > 0 && !algorithm.Equals(found)) {
					string[] parts = new string[] { "Cannot verify signature: found public key algorithm \"", found, "\" while parsing signature blob; expected \"", algorithm, "\"." };
					string message = string.Concat(parts);
					throw new ArchiveException(1010, message);
				}

				signature = reader.ReadBlock();
			}

			// The hash is SHA1 unless the algorithm is rsa-sha2-256 or rsa-sha2-512.
			string hashName = "SHA1";
			if (algorithm.Equals("rsa-sha2-256")) {
				hashName = "SHA256";
			}
			else if (algorithm.Equals("rsa-sha2-512")) {
				hashName = "SHA512";
			}

			// Strip the SSH formatting of the ECDSA signature.
			if (key.XT() == 3) {
				// For keys whose XT() is 3, the signature block holds two length-prefixed values;
				// each is converted by EccKeyBlob.g with the key's p() value, and the results are
				// concatenated before verification.
				EccKeyBlob ecKey = (EccKeyBlob)CertificateChainValidator2.x(key);
				PacketBuffer parts = new PacketBuffer(signature);
				ByteBuffer combined = new ByteBuffer();
				combined.Append(EccKeyBlob.g(parts.ReadBlock(), ecKey.p()));
				combined.Append(EccKeyBlob.g(parts.ReadBlock(), ecKey.p()));
				signature = combined.ToArray();
			}

			bool verified = SignatureHelper.Verify(key, signature, data, hashName);
			return verified;
		}

		/// <summary>
		/// Returns the bytes of the number without a leading zero byte.
		/// </summary>
		private static byte[] StripLeadingZero(BigNumber2 value) {
			byte[] result;
			// Null in gives null out. Only the first byte is tested, once, so at most one leading
			// zero byte is removed.
			if (value == null) {
				result = null;
			}
			else {
				byte[] bytes = value.s();


				if (bytes[0] == 0) {
					bytes = StringHelper.yV(bytes, 1, bytes.Length - 1);
				}


				result = bytes;
			}

			return result;
		}

		/// <summary>
		/// Returns the key parameters of the certificate: RSA or DSA parameters, or an elliptic curve key.
		/// When publicOnly is false, null is returned if the private key cannot be read.
		/// </summary>
		public static object ExtractKeyParameters(CertStoreSettings key, bool publicOnly) {
			// Dispatches on XT(): 1 builds RSAParameters, 3 and 4 go to
			// CertificateChainValidator2, and anything else builds DSAParameters. In every branch,
			// when the private key is wanted and reading it throws or gives null, the method
			// returns null instead of falling back to the public key.
			if (key.XT() == 1) {
				IMarkerD privateKey = null;
				if (!publicOnly) {
					try {
						privateKey = (IMarkerD)key.WR();
					} catch (Exception) {
					}

					if (privateKey == null) {
						return null;
					}
				}

				// The public part is read even when a private key was obtained; if both are null,
				// the result is null.
				IMarkerG publicKey = (IMarkerG)key.WX();

				if (privateKey == null && publicKey == null) {
					return null;
				}

				System.Security.Cryptography.RSAParameters rsaParameters = new System.Security.Cryptography.RSAParameters();

				if (publicKey != null) {
					rsaParameters.Modulus = StripLeadingZero(publicKey.buQ());
					rsaParameters.Exponent = StripLeadingZero(publicKey.buh());
				}

				// Private values overwrite the modulus, and the public exponent and CRT values
				// come only from keys that implement IMarkerF.
				if (privateKey != null) {
					rsaParameters.Modulus = StripLeadingZero(privateKey.buQ());

					rsaParameters.D = StripLeadingZero(privateKey.buX());

					if (privateKey is IMarkerF) {
						IMarkerF fullKey = (IMarkerF)privateKey;

						rsaParameters.Exponent = StripLeadingZero(fullKey.bua());

						rsaParameters.P = StripLeadingZero(fullKey.buy());

						rsaParameters.Q = StripLeadingZero(fullKey.buG());

						rsaParameters.DP = StripLeadingZero(fullKey.but());

						rsaParameters.DQ = StripLeadingZero(fullKey.buJ());

						rsaParameters.InverseQ = StripLeadingZero(fullKey.buM());
					}
				}

				return rsaParameters;
			}

			if (key.XT() == 3) {
				IMarkerE privateKey = null;
				if (!publicOnly) {
					try {
						privateKey = (IMarkerE)key.WR();
					} catch (Exception) {
					}

					if (privateKey == null) {
						return null;
					}
				}

				IMarkerB publicKey = (IMarkerB)key.WX();

				if (privateKey == null && publicKey == null) {
					return null;
				}

				return CertificateChainValidator2.ry(privateKey, publicKey);
			}

			if (key.XT() == 4) {
				EcPublicKeyData privateKey = null;
				if (!publicOnly) {
					try {
						privateKey = (EcPublicKeyData)key.WR();
					} catch (Exception) {
					}

					if (privateKey == null) {
						return null;
					}
				}

				EcPrivateKeyData publicKey = (EcPrivateKeyData)key.WX();

				if (privateKey == null && publicKey == null) {
					return null;
				}

				return CertificateChainValidator2.rC(privateKey, publicKey);
			}

			// DSA: Y comes from the public key, X from the private key, and the domain values P, G
			// and Q from the public key when present, otherwise from the private key.
			IMarkerC dsaPrivateKey = null;
			if (!publicOnly) {
				try {
					dsaPrivateKey = (IMarkerC)key.WR();
				} catch (Exception) {
				}

				if (dsaPrivateKey == null) {
					return null;
				}
			}

			IMarkerA dsaPublicKey = (IMarkerA)key.WX();

			if (dsaPrivateKey == null && dsaPublicKey == null) {
				return null;
			}

			System.Security.Cryptography.DSAParameters dsaParameters = new System.Security.Cryptography.DSAParameters();

			IIndexSet domain = null;

			if (dsaPublicKey != null) {
				dsaParameters.Y = StripLeadingZero(dsaPublicKey.buP());
				domain = dsaPublicKey.buO();
			}

			if (dsaPrivateKey != null) {
				dsaParameters.X = StripLeadingZero(dsaPrivateKey.bui());

				if (dsaPublicKey == null) {
					domain = dsaPrivateKey.buO();
				}
			}

			if (domain != null) {
				dsaParameters.P = StripLeadingZero(domain.buk());
				dsaParameters.G = StripLeadingZero(domain.buN());
				dsaParameters.Q = StripLeadingZero(domain.buL());
			}

			return dsaParameters;
		}

		/// <summary>
		/// This method calculates the client's digital signature for the public authentication using the SSH 2.0 Protocol.
		/// </summary>
		protected internal void SignHostKeyData(PacketBuffer packet, byte[] data, string algorithm) {
			byte[] signature;
			string signatureName;

			try {
				string hashName = "SHA1";
				// Certificate names are reduced to plain signature names with a matching hash: the
				// RSA certificate name maps to ssh-rsa with SHA1, and the rsa-sha2 names choose
				// SHA256 or SHA512.
				if (algorithm.Equals("ssh-rsa-cert-v01@openssh.com")) {
					algorithm = "ssh-rsa";

				}
				else if (algorithm.Equals("rsa-sha2-256-cert-v01@openssh.com") || algorithm.Equals("rsa-sha2-256")) {
					hashName = "SHA256";
					algorithm = "rsa-sha2-256";

				}
				else if (algorithm.Equals("rsa-sha2-512-cert-v01@openssh.com") || algorithm.Equals("rsa-sha2-512")) {
					hashName = "SHA512";
					algorithm = "rsa-sha2-512";
				}

				// serverKey must be set, since it is used here and below without a null check; any
				// failure surfaces as 1013.
				signature = SignatureHelper.SignData(this.serverKey, data, hashName);
				signatureName = "";

				// For XT() 1 the possibly rewritten algorithm name is used, or ssh-rsa when
				// StringHelper.yC(algorithm) is true.
				if (this.serverKey.XT() == 1) {
					if (!StringHelper.yC(algorithm)) {
						signatureName = algorithm;
					}
					else {
						signatureName = "ssh-rsa";
					}
				}
				else if (this.serverKey.XT() == 3 || this.serverKey.XT() == 4) {
					EccKeyBlob ecKey;
					if (this.serverKey.XT() == 3) {
						ecKey = (EccKeyBlob)CertificateChainValidator2.x(this.serverKey);
					}
					else {
						ecKey = (EccKeyBlob)CertificateChainValidator2.g(this.serverKey);
					}

					// The curve index fkl from 0 to 4 selects the signature name; any other value
					// leaves it empty.
					if (ecKey.fkl == 0) {
						signatureName = "ecdsa-sha2-nistp256";
					}
					else if (ecKey.fkl == 1) {
						signatureName = "ecdsa-sha2-nistp384";
					}
					else if (ecKey.fkl == 2) {
						signatureName = "ecdsa-sha2-nistp521";
					}
					else if (ecKey.fkl == 3) {
						signatureName = "ssh-ed25519";
					}
					else if (ecKey.fkl == 4) {
						signatureName = "ssh-ed448";
					}

					// When DF() is false, the raw signature is split into equal halves, and each
					// half is passed through ArrayUtil.qb and written as a prefixed block; for
					// example, a 64-byte signature gives two 32-byte halves.
					if (!ecKey.DF()) {
						PacketBuffer wrapped = new PacketBuffer();
						int half = signature.Length / 2;
						wrapped.WriteBytesPrefixed(ArrayUtil.qb(StringHelper.yV(signature, 0, half)));
						wrapped.WriteBytesPrefixed(ArrayUtil.qb(StringHelper.yV(signature, half, half)));

						signature = wrapped.ToArray();
					}

				}
				else if (!StringHelper.yC(algorithm)) {
					signatureName = algorithm;
				}
				else {
					signatureName = "ssh-dss";
				}

				// The outer length is the name length plus the signature length plus 8; for
				// example, ssh-rsa with a 256-byte signature writes 271.
				packet.WriteInt32(signatureName.Length + signature.Length + 8);
				packet.WriteString(signatureName);
				packet.WriteBytesPrefixed(signature);

			}
			catch (Exception e) {
				string message = "Cannot sign data: " + ArchiveException.A(e);
				throw new ArchiveException(1013, message);
			}

			return;
		}

		/// <summary>
		/// Sends a single SSH_MSG_CHANNEL_DATA message on the channel and updates the channel's idle deadline.
		/// </summary>
		protected internal virtual void SendChannelDataWindow(SshChannel channel, byte[] data, int offset, int length) {

			// Type 94 is SSH_MSG_CHANNEL_DATA: the recipient channel, then the data as a
			// length-prefixed block. This method does not check remote capacity; callers size the
			// chunk with ClampLength first.
			PacketBuffer packet = CreatePacket((byte)94);

			packet.WriteInt32(channel.GetRemoteChannel());
			packet.WriteLengthPrefixed(data, offset, length);

			SendPlainPacket(packet);

			// Capacity is reduced only after the send returns.
			channel.ReduceRemoteCapacity(length);

			if (channel.GetPath() > 0) {
				// With an idle timeout (GetPath() above 0), the deadline moves to now plus
				// GetPath() times eks.
				channel.SetPosition(IoUtil.UtcNowMillis() + channel.GetPath() * eks);

			}

			return;
		}

		/// <summary>
		/// Sends a range of bytes on the channel, waiting for the remote window when it is full.
		/// </summary>
		protected internal virtual void SendChannelDataWithWindow(SshChannel channel, byte[] data, int offset, int length) {
			int sent = 0;

			while (sent < length) {
				// While the remote capacity is zero, loops on fy(); Sb() turning false or an EOF
				// already sent aborts with 1001.
				while (channel.GetRemoteCapacity() == 0L) {
					this.fy();

					if (!this.Sb() || channel.IsEofSent()) {
						string message = "Cannot send channel data: remote end disconnected before adjusting window.";
						throw new ArchiveException(1001, message);
					}
				}

				lock (this.P) {
					// Each chunk is limited by ClampLength and maxPacketSize, and holding P keeps
					// each send together with its capacity update.
					int chunk = channel.ClampLength(length - sent, this.maxPacketSize);
					SendChannelDataWindow(channel, data, offset + sent, chunk);
					sent += chunk;
				}
			}

		}

		/// <summary>
		/// Sends all the bytes in a byte array.
		/// </summary>
		protected internal void SendChannelData(SshChannel channel, byte[] data) {
			this.SendChannelDataWithWindow(channel, data, 0, data.Length);
		}

		/// <summary>
		/// Sends the bytes down the SSH channel without blocking. An exception with code 135 is thrown when not all data
		/// could be sent, and the calling method will have to make a call again to send the remainder of the data.
		/// </summary>
		/// <param name="channel">The channel object.</param>
		/// <param name="data">The bytes to send.</param>
		/// <param name="offset">The starting position of the array.</param>
		/// <param name="length">The length to read from the array.</param>
		protected internal void SendChannelDataChunked(SshChannel channel, byte[] data, int offset, int length) {
			// The channel's exit-code slot is reused as the count of bytes sent so far in this
			// call; it starts at 0, and after a 135 it tells the caller how far the send got.
			channel.SetExitCode(0);

			// A channel with any block flag set (IsStandardData false) is refused before anything
			// is sent.
			if (!channel.IsStandardData()) {
				throw new ArchiveException(135, "The channel is blocked. Please try to send later.");
			}

			while (channel.GetExitCode() < length) {
				if (!this.IsKeysEstablished()) {
					// Block flags in the extended type are 1 for an exhausted remote window, 2 for
					// a key exchange and 4 for a socket write that would block;
					// ResumeBlockedChannels and OnChannelWindowAdjust clear them.
					channel.SetExtendedType(channel.GetExtendedType() | 2);
					throw new ArchiveException(135, "The channel key-reexchange is started. Please try to send later.");
				}


				if (channel.GetRemoteCapacity() == 0L) {
					channel.SetExtendedType(channel.GetExtendedType() | 1);
					throw new ArchiveException(135, "The channel's remote window is 0. Please try to send later.");
				}


				int chunk = channel.ClampLength(length - channel.GetExitCode(), this.maxPacketSize);

				PacketBuffer packet = CreatePacket((byte)94);
				packet.WriteInt32(channel.GetRemoteChannel());
				packet.WriteLengthPrefixed(data, offset + channel.GetExitCode(), chunk);
				try {
					// Sent nonblocking so the caller gets 135 instead of a wait.
					this.SendPacketInternal(packet, false, true);

				}
				catch (ArchiveException e) {
					if (e.U() == 135) {
						// A 135 from the write means this chunk was buffered in pendingSendBuffer,
						// so it is counted as sent before the exception is rethrown.
						channel.ReduceRemoteCapacity(chunk);
						channel.SetExitCode(channel.GetExitCode() + chunk);
						channel.SetExtendedType(channel.GetExtendedType() | 4);
					}
					else if (e.U() == 1133) {
						// 1133 means keys were not ready at send time, so the channel is flagged
						// with bit 2.
						channel.SetExtendedType(channel.GetExtendedType() | 2);
						throw new ArchiveException(135, "Operation would block");
					}
					else if (e.U() == 1130) {
						// 1130 means older buffered bytes still could not be written; this chunk
						// was never framed, so it is not counted.
						channel.SetExtendedType(channel.GetExtendedType() | 4);
						throw new ArchiveException(135, "Operation would block.");
					}

					throw;
				}

				channel.ReduceRemoteCapacity(chunk);
				channel.SetExitCode(channel.GetExitCode() + chunk);
			}

			return;
		}

		/// <summary> Writes a fully formatted packet to the socket. When the write would block, the
		/// channels are flagged and the unsent remainder is kept for a later send.
		/// </summary>
		protected internal void SendRawPacket(byte[] data, int length) {
			try {
				// On 135 every channel gets bit 4, and the bytes from offset Se() up to length are
				// kept in pendingSendBuffer; the exception is rethrown in every case.
				this.VZ(data, 0, length);
			}
			catch (ArchiveException e) {
				if (e.U() == 135) {
					System.Collections.IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(this.ChannelTable);
					while (keys.MoveNext()) {
						SshChannel channel = (SshChannel)SystemUtils.SyncGet(this.ChannelTable, keys.Current);
						channel.SetExtendedType(channel.GetExtendedType() | 4);
					}

					this.pendingSendBuffer.Assign(data, this.Se(), length - this.Se());
				}


				throw;
			}

			return;
		}

		/// <summary>
		/// Waits for a packet of one of the given message types. Other packets are processed while waiting.
		/// </summary>
		protected internal PacketBuffer WaitForPacketMatching(byte[] messageTypes) {
			// awaitingPacket is set before taking P, so CloseConnection already sees the wait.
			awaitingPacket = true;
			PacketBuffer packet = null;

			lock (this.P) {
				try {
					while (awaitingPacket) {
						packet = ReceivePacket();

						if (packet != null) {
							// Check if the packet matches an expected packet type.
							for (int i = 0; i < messageTypes.Length && awaitingPacket; i++) {
								awaitingPacket = GetMessageType(packet) != messageTypes[i];
							}

							if (messageTypes.Length == 0) {
								awaitingPacket = false;
							}

							if (awaitingPacket) {
								// Non-matching packets are processed while waiting; the return
								// value of ProcessMessage is not used here.
								this.ProcessMessage(packet);
							}
						}
					}
				} finally {
					// finally clears the flag and wakes waiters even when ReceivePacket throws.
					awaitingPacket = false;

					SystemUtils.PulseAll(this.P);
				}
			}

			return packet;
		}

		/// <summary>
		/// This method waits for a certain type of SSH message.
		/// </summary>
		protected internal PacketBuffer WaitForPacketType(byte messageType) {
			PacketBuffer packet;
			byte[] expected = new byte[1];

			expected[0] = messageType;
			packet = WaitForPacketMatching(expected);

			return packet;
		}

		/// <summary>
		/// This method sends an SSH message and waits for a certain type of SSH response.
		/// </summary>
		protected internal PacketBuffer SendAndWaitType(PacketBuffer request, byte messageType) {
			PacketBuffer packet;
			byte[] expected = new byte[1];


			expected[0] = messageType;

			packet = this.SendAndWait(request, expected);
			return packet;

		}

		/// <summary>
		/// This method sends an SSH message and waits for one of the given types of SSH response.
		/// </summary>
		protected internal PacketBuffer SendAndWait(PacketBuffer request, byte[] messageTypes) {
			PacketBuffer packet;

			// The send and the wait run inside one lock on P.
			lock (this.P) {
				SendPlainPacket(request);

				packet = WaitForPacketMatching(messageTypes);
			}


			return packet;
		}

		/// <summary>
		/// Clears every per-connection crypto, sequence, compression and channel value, then runs
		/// the opening sequence: fQ, ExchangeVersions and a first StartKeyExchange, which blocks
		/// until state 4.
		/// </summary>
		protected internal virtual void ResetTransportState() {
			this.acceptChannelOpen = false;

			// When ByteConstants.ekf is set, the maximum group exchange size is capped at 4096.
			if (ByteConstants.ekf) {
				if (this.DhKeySizeMax > 4096) {
					this.DhKeySizeMax = 4096;
				}
			}

			this.outSequence = 0;
			this.inSequence = 0;

			this.encryptCipher = null;
			this.decryptCipher = null;

			this.encryptLengthKey = null;
			this.decryptLengthKey = null;

			this.outMac = null;
			this.inMac = null;

			this.inEtm = false;
			this.outEtm = false;

			this.outMacLength = 0;
			this.inMacLength = 0;

			this.inMacIndex = 0;

			this.compressBuffer = ByteConstants.DefaultKey;
			this.decompressBuffer = ByteConstants.DefaultKey;
			this.inMacBuffer = ByteConstants.DefaultKey;

			this.compressor = null;

			this.decompressor = null;

			this.compressorStarted = false;
			this.decompressorStarted = false;

			this.inState = 0;
			this.inPacketLength = 0;
			this.inRead = 0;
			this.inDecrypted = 0;

			// 8 is the block size used in padding calculations until a cipher is set.
			this.encryptBlockSize = 8;

			this.decryptBlockSize = 8;

			this.DhPrime = null;
			this.DhGenerator = null;
			this.DhLocalValue = null;

			this.ClientKexValue = null;

			this.ServerKexValue = null;

			this.SharedSecret = null;

			// A new hash engine for each connection; SetupDhGroup selects its algorithm.
			this.kexHashEngine = new CryptoFacade();

			this.SessionHash = null;

			this.SessionIdentifier = null;

			this.ClientVersion = "";

			this.ServerVersion = "";

			this.ClientKexInit = null;

			this.ServerKexInit = null;

			this.KexInitExtra = null;

			this.LastChannelId = 0;

			this.ChannelTable.Clear();
			this.packetQueue.Clear();

			this.keyExchangeCount = 0;

			this.remoteSignatureAlgorithms = "";

			this.RemoteSupportsExtInfo = false;

			// The version exchange must come before the first KEXINIT, since both version texts
			// feed the exchange hash.
			this.fQ();
			this.ExchangeVersions();
			this.StartKeyExchange();
		}

		protected internal void ExchangeVersions() {
			// The local version is recorded through SetLocalVersion before it is sent.
			this.SetLocalVersion(this.SshVersion);
			this.LogInfo("Sending local version: \"" + this.SshVersion + "\".");
			this.vR(this.SshVersion);

			string line = null;


			string received = "";
			// Lines not starting with SSH- are collected with CRLF appended until one does or
			// 65536 characters have built up; that line is then checked against versionPattern.
			for (; true;) {
				line = this.vE(1024);
				received += line;

				if (!line.StartsWith("SSH-", StringComparison.Ordinal) && received.Length < 65536) {
					received += "\r\n";
					continue;
				}

				if (MatchesAnyPattern(line, this.versionPattern)) {
					break;

				}
				else {
					string message = "Unrecognized remote SSH version string format: " + line;
					ArchiveException error = new ArchiveException(1002, message);
					// With FailOnBadVersion false, the mismatch is reported through cM and the
					// line is accepted.
					if (this.FailOnBadVersion) {
						throw error;
					}


					this.cM(error);

					break;
				}
			}


			this.LogInfo("Read remote version string: \"" + line + "\".");
			// The whole collected text, including any earlier banner lines, goes to
			// SetRemoteVersion.
			this.SetRemoteVersion(received);
			this.SH(false);
			this.vt(ByteConstants.DefaultKey);
		}

		protected internal void SendAlgorithmList() {
			this.LogInfo("Preparing algorithm negotiation.");
			// ext-info-c is appended only when base.p() and SendExtInfoClient are both true.
			string keyExchange = this.GetKeyExchangeList() + ((base.p() && this.SendExtInfoClient) ? ",ext-info-c" : "");

			// Strict kex markers go only into the first KEXINIT; base.p() true sends the -c
			// marker, otherwise the -s marker.
			if (keyExchangeCount == 0 && this.strictKexMode != 0) {
				keyExchange += base.p() ? ",kex-strict-c-v00@openssh.com" : ",kex-strict-s-v00@openssh.com";
			}

			string hostKeys = this.GetHostKeyList();
			string ciphers = this.GetEncryptionList();
			string macs = this.GetMacList();


			PacketBuffer packet = CreatePacket((byte)20);
			// cookie
			packet.WritePadding(16);
			packet.WriteString(keyExchange);
			packet.WriteString(hostKeys);
			// encryption
			packet.WriteString(ciphers);
			// The same cipher list is offered for both directions, and likewise the MAC and
			// compression lists.
			packet.WriteString(ciphers);
			// MAC
			packet.WriteString(macs);
			packet.WriteString(macs);
			// compression
			packet.WriteString(StringHelper.sm(this.compressionAlgorithms, ","));
			packet.WriteString(StringHelper.sm(this.compressionAlgorithms, ","));
			// languages
			packet.WriteString("");
			packet.WriteString("");
			// false is the field that ReadRemoteAlgorithmList reads back as firstKexFollows in
			// remote KEXINITs.
			packet.WriteBool(false);
			packet.WriteBytesPrefixed(ByteConstants.DefaultKey);
			// The payload without its 5-byte frame header goes to SetLocalKexInit, and
			// ConnectionState returns to 0 for the new exchange.
			this.SetLocalKexInit(packet.SliceFrom(5));
			this.ConnectionState = 0;

			this.LogInfo("Sending local enabled algorithm list.");

			this.LogAlgorithms(true, StringHelper.yJ(keyExchange, ",", true), StringHelper.yJ(hostKeys, ",", true), StringHelper.yJ(ciphers, ",", true), StringHelper.yJ(macs, ",", true), this.compressionAlgorithms);

			// Forced, since keys may not be established yet or a renegotiation may be pending.
			SendPacket(packet, true);
		}

		/// <summary>
		/// Sets the additional value included in the exchange hash.
		/// </summary>
		public void SetKexInitExtra(byte[] data) {
			this.KexInitExtra = data;

		}

		public BigNumber2 GetClientKexValue() {
			BigNumber2 value = this.ClientKexValue;
			return value;
		}

		public BigNumber2 GetServerKexValue() {
			BigNumber2 value = this.ServerKexValue;
			return value;
		}

		/// <summary> Sets the client private key x from a hexadecimal string.
		/// </summary>
		public void SetLocalKexValueHex(string hex) {
			// Parses base 16 and goes through SetDhPrivateValue, so the group must already be set.
			this.SetDhPrivateValue(new BigNumber2(hex, 16));
		}

		public string GetLocalKexValueHex() {
			// Empty when no private value exists yet.
			string hex = this.DhLocalValue != null ? this.DhLocalValue.lX(16) : "";
			return hex;
		}

		/// <summary>
		/// Selects the Diffie-Hellman group for the negotiated key exchange algorithm and generates the client key pair.
		/// </summary>
		public void SetupDhGroup() {
			int bits = 0;
			try {
				BigNumber2[] keyPair;

				// Fixed groups: the algorithm name chooses the prime, generator 2, nominal size in
				// bits and exchange hash; the GSS variants share the parameters of their plain
				// groups.
				if (this.KeyExchangeAlgorithm.Equals(AlgorithmRegistry.DhGroup1Sha1Kex)) {
					this.DhPrime = new BigNumber2("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF", 16);
					this.DhGenerator = new BigNumber2("2", 10);
					bits = 1024;

					this.kexHashEngine.InitHash("SHA1");
				}
				else if (this.KeyExchangeAlgorithm.Equals(AlgorithmRegistry.DhGroup14Sha1Kex) || this.KeyExchangeAlgorithm.Equals(AlgorithmRegistry.GssGroup14Sha1Kex)) {
					this.DhPrime = new BigNumber2("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", 16);
					this.DhGenerator = new BigNumber2("2", 10);
					bits = 2048;

					this.kexHashEngine.InitHash("SHA1");
				}
				else if (this.KeyExchangeAlgorithm.Equals(AlgorithmRegistry.DhGroup14Sha256Kex) || this.KeyExchangeAlgorithm.Equals(AlgorithmRegistry.GssGroup14Sha256Kex)) {
					this.DhPrime = new BigNumber2("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", 16);
					this.DhGenerator = new BigNumber2("2", 10);
					bits = 2048;

					this.kexHashEngine.InitHash("SHA256");
				}
				else if (this.KeyExchangeAlgorithm.Equals(AlgorithmRegistry.DhGroup16Sha512Kex) || this.KeyExchangeAlgorithm.Equals(AlgorithmRegistry.GssGroup16Sha512Kex)) {
					this.DhPrime = new BigNumber2("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C934063199FFFFFFFFFFFFFFFF", 16);
					this.DhGenerator = new BigNumber2("2", 10);
					bits = 4096;

					this.kexHashEngine.InitHash("SHA512");
				}
				else if (this.KeyExchangeAlgorithm.Equals(AlgorithmRegistry.DhGroup18Sha512Kex)) {
					this.DhPrime = new BigNumber2("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C93402849236C3FAB4D27C7026C1D4DCB2602646DEC9751E763DBA37BDF8FF9406AD9E530EE5DB382F413001AEB06A53ED9027D831179727B0865A8918DA3EDBEBCF9B14ED44CE6CBACED4BB1BDB7F1447E6CC254B332051512BD7AF426FB8F401378CD2BF5983CA01C64B92ECF032EA15D1721D03F482D7CE6E74FEF6D55E702F46980C82B5A84031900B1C9E59E7C97FBEC7E8F323A97A7E36CC88BE0F1D45B7FF585AC54BD407B22B4154AACC8F6D7EBF48E1D814CC5ED20F8037E0A79715EEF29BE32806A1D58BB7C5DA76F550AA3D8A1FBFF0EB19CCB1A313D55CDA56C9EC2EF29632387FE8D76E3C0468043E8F663F4860EE12BF2D5B0B7474D6E694F91E6DBE115974A3926F12FEE5E438777CB6A932DF8CD8BEC4D073B931BA3BC832B68D9DD300741FA7BF8AFC47ED2576F6936BA424663AAB639C5AE4F5683423B4742BF1C978238F16CBE39D652DE3FDB8BEFC848AD922222E04A4037C0713EB57A81A23F0C73473FC646CEA306B4BCBC8862F8385DDFA9D4B7FA2C087E879683303ED5BDD3A062B3CF5B3A278A66D2A13F83F44F82DDF310EE074AB6A364597E899A0255DC164F31CC50846851DF9AB48195DED7EA1B1D510BD7EE74D73FAF36BC31ECFA268359046F4EB879F924009438B481C6CD7889A002ED5EE382BC9190DA6FC026E479558E4475677E9AA9E3050E2765694DFC81F56E880B96E7160C980DD98EDD3DFFFFFFFFFFFFFFFFF", 16);
					this.DhGenerator = new BigNumber2("2", 10);
					bits = 8192;

					this.kexHashEngine.InitHash("SHA512");
				}
				else if (this.KeyExchangeAlgorithm.Equals(AlgorithmRegistry.DhGroupExchangeSha1Kex) || this.KeyExchangeAlgorithm.Equals(AlgorithmRegistry.DhGroupExchangeSha256Kex) || this.KeyExchangeAlgorithm.Equals(AlgorithmRegistry.GssGexSha1Kex)) {
					// Group exchange chooses from AlgorithmRegistry.DhGroupSizes: the first size
					// of at least DhKeySizePreferred; when none is large enough, index 0 for
					// preferences under 1024, otherwise the last entry. For example, a preference
					// of 3000 takes the first size of 3000 or more.
					int groupIndex = -1;
					for (int i = 0; i < AlgorithmRegistry.DhGroupSizes.Length; i++) {
						if (AlgorithmRegistry.DhGroupSizes[i] >= this.DhKeySizePreferred) {
							groupIndex = i;
							break;
						}
					}

					if (groupIndex < 0) {
						if (this.DhKeySizePreferred < 1024) {
							groupIndex = 0;
						}
						else {
							groupIndex = AlgorithmRegistry.DhGroupSizes.Length - 1;
						}
					}

					// With ByteConstants.ekf set, the index steps down until the size is at most
					// 4096.
					for (; ByteConstants.ekf && AlgorithmRegistry.DhGroupSizes[groupIndex] > 4096;) {
						groupIndex--;
					}

					this.DhPrime = new BigNumber2(AlgorithmRegistry.DhGroupPrimes[groupIndex], 16);
					this.DhGenerator = new BigNumber2("2", 10);
					// For group exchange, the bit size passed to key generation comes from the
					// chosen prime through o().
					bits = this.DhPrime.o();

					try {
						if (this.KeyExchangeAlgorithm.Equals(AlgorithmRegistry.DhGroupExchangeSha256Kex)) {
							this.kexHashEngine.InitHash("SHA256");
						}
						else {
							this.kexHashEngine.InitHash("SHA1");
						}
					} catch (System.Security.Cryptography.CryptographicException e) {
						string message = "Cannot set diffie-hellman group: " + ArchiveException.A(e);
						throw new ArchiveException(1034, message);
					}

				}

				// keyPair[0] becomes the private value, and keyPair[1] goes to SetLocalKexValue.
				keyPair = CryptoFacade.ComputeBigNumberPair(this.DhGenerator, this.DhPrime, bits);

				this.DhLocalValue = keyPair[0];
				this.SetLocalKexValue(keyPair[1]);

			}
			catch (System.Security.Cryptography.CryptographicException e) {
				// Cryptographic failures become 1006; the hash selection failure in the group
				// exchange branch is raised as 1034 and is not caught here.
				string message = "Cannot generate X: " + ArchiveException.A(e);
				throw new ArchiveException(1006, message);
			}

			return;
		}


		/// <summary> Sets the client private key x and recalculates the client exchange value.
		/// </summary>
		public void SetDhPrivateValue(BigNumber2 value) {
			// DhGenerator and DhPrime must already be set, as SetupDhGroup does; the local
			// exchange value is recomputed with DhGenerator.p and passed to SetLocalKexValue.
			this.DhLocalValue = value;

			this.SetLocalKexValue(this.DhGenerator.p(this.DhLocalValue, this.DhPrime));
		}

		/// <summary> Processes the algorithm names sent from the server.
		/// </summary>
		/// <param name="packet">The SSH_MSG_KEXINIT packet that contains the list of algorithms.</param>
		protected internal virtual void ReadRemoteAlgorithmList(PacketBuffer packet) {
			this.LogInfo("Reading remote enabled algorithm list.");

			// The remote KEXINIT is handed over before its fields are read.
			SetRemoteKexInit(packet.ToArray());

			// Skips the 16-byte cookie.
			packet.ReadBytes(16);

			string[] keyExchange = StringHelper.OF(packet.ReadString(), ",");
			string[] hostKeys = StringHelper.OF(packet.ReadString(), ",");
			string[] clientCiphers = StringHelper.OF(packet.ReadString(), ",");
			string[] serverCiphers = StringHelper.OF(packet.ReadString(), ",");
			string[] clientMacs = StringHelper.OF(packet.ReadString(), ",");
			string[] serverMacs = StringHelper.OF(packet.ReadString(), ",");
			string[] clientCompression = StringHelper.OF(packet.ReadString(), ",");
			string[] serverCompression = StringHelper.OF(packet.ReadString(), ",");

			this.LogAlgorithms(false, keyExchange, hostKeys, clientCiphers, clientMacs, clientCompression);

			// Only ext-info-c in the remote key exchange list marks extension support.
			this.RemoteSupportsExtInfo = StringHelper.Oc(keyExchange, "ext-info-c");

			// Priority is always with the client.
			this.KeyExchangeAlgorithm = this.NegotiateOrThrow(this.GetKeyExchangeAlgorithms(), keyExchange, "key exchange");
			// Each category goes through NegotiateOrThrow, which raises 1003 listing the remote
			// names when nothing matches. Encryption is negotiated before MAC because an AEAD
			// cipher forces the MAC to none.
			this.ServerHostKeyAlgorithm = this.NegotiateOrThrow(this.GetHostKeyAlgorithms(), hostKeys, "server host key");
			this.ClientEncryptionAlgorithm = this.NegotiateOrThrow(this.GetEncryptionAlgorithms(), clientCiphers, "client encryption");
			this.ServerEncryptionAlgorithm = this.NegotiateOrThrow(this.GetEncryptionAlgorithms(), serverCiphers, "server encryption");

			// For the three AEAD cipher names the MAC becomes none without negotiation, so that
			// direction's MAC list is never consulted.
			if (IsAeadCipher(this.ClientEncryptionAlgorithm)) {
				this.ClientMacAlgorithm = "none";
			}
			else {
				this.ClientMacAlgorithm = this.NegotiateOrThrow(this.GetMacAlgorithms(), clientMacs, "client MAC");
			}

			if (IsAeadCipher(this.ServerEncryptionAlgorithm)) {
				this.ServerMacAlgorithm = "none";
			}
			else {
				this.ServerMacAlgorithm = this.NegotiateOrThrow(this.GetMacAlgorithms(), serverMacs, "server MAC");
			}
			this.ClientCompression = this.NegotiateOrThrow(this.compressionAlgorithms, clientCompression, "client compression");
			this.ServerCompression = this.NegotiateOrThrow(this.compressionAlgorithms, serverCompression, "server compression");

			// Strict kex is decided only on the first exchange: the remote must list the opposite
			// marker, -s when base.p() is true and -c otherwise.
			if (this.keyExchangeCount == 0 && this.strictKexMode != 0) {
				this.RemoteSupportsStrictKex = StringHelper.Oc(keyExchange, base.p() ? "kex-strict-s-v00@openssh.com" : "kex-strict-c-v00@openssh.com");

				if (this.RemoteSupportsStrictKex) {
					this.LogInfo("Remote host supports strict kex.");
				}
				else {
					this.LogInfo("Remote host does not support strict kex.");
					// Mode 2 lets a remote without strict kex through only when this side's
					// selected cipher is not chacha20-poly1305 and its MAC is not one of the
					// listed etm names; base.p() decides whether the server or client direction is
					// checked.
					if (this.strictKexMode == 2) {
						string cipher = base.p() ? this.ServerEncryptionAlgorithm : this.ClientEncryptionAlgorithm;
						string mac = base.p() ? this.ServerMacAlgorithm : this.ClientMacAlgorithm;
						if (cipher.Equals("chacha20-poly1305@openssh.com")) {
							throw new ArchiveException(1001, "Remote host does not support strict kex and the selected encryption algorithm '" + cipher + "' is not allowed by the current UseStrictKeyExchange setting.");
						}

						if (mac.Equals("umac-64-etm@openssh.com") || mac.Equals("umac-128-etm@openssh.com") || mac.Equals("hmac-sha2-256-etm@openssh.com") || mac.Equals("hmac-sha2-512-etm@openssh.com")) {
							throw new ArchiveException(1001, "Remote host does not support strict kex and the selected MAC algorithm '" + mac + "' is not allowed by the current UseStrictKeyExchange setting.");
						}
					}
					else if (this.strictKexMode == 3) {
						// Mode 3 refuses any remote that lacks strict kex.
						throw new ArchiveException(1001, "Remote host does not support strict kex.");
					}
				}
			}

			// Skips the two language lists.
			packet.ReadString();
			packet.ReadString();
			// Reset before each read. A guessed packet is counted right only when the negotiated
			// key exchange and host key algorithms both equal the first entries of the remote
			// lists.
			this.kexGuessWrong = false;
			bool firstKexFollows = packet.ReadBool();
			if (firstKexFollows) {
				bool guessedRight = StringHelper.sj(this.KeyExchangeAlgorithm, keyExchange[0]) && StringHelper.sj(this.ServerHostKeyAlgorithm, hostKeys[0]);
				if (!guessedRight) {
					this.kexGuessWrong = true;
				}
			}

			this.LogInfo("Algorithm negotiation complete.");
		}

		/// <summary> Sets whether the local keys are sent after the remote keys have been received.
		/// </summary>
		public void SetSendLocalKeysFirst(bool value) {
			this.sendLocalKeysFirst = value;
		}

		/// <summary> Returns whether the local keys are sent after the remote keys have been received.
		/// </summary>
		public bool IsSendLocalKeysFirst() {
			bool value = this.sendLocalKeysFirst;
			return value;
		}

		/// <summary> Sets the number of received bytes before forcing an SSH 2.0 key renegotiation
		/// operation to periodically change the symmetric keys.
		/// </summary>
		public void SetKeyRenegotiationThreshold(long threshold) {
			// A value of 0 or less disables byte-count renegotiation, because OnDataReceived
			// requires a positive threshold.
			this.keyRenegotiationThreshold = threshold;
		}

		/// <summary> Gets the number of received bytes necessary to force a key renegotiation
		/// of the SSH 2.0 session.
		/// </summary>
		public long GetKeyRenegotiationThreshold() {
			long threshold = this.keyRenegotiationThreshold;
			return threshold;
		}

		/// <summary> Negotiate symmetric session keys with the server and wait until
		/// the key exchange is complete.
		/// </summary>
		protected internal void StartKeyExchange() {
			// Throws 1001 when Sb() is false.
			if (!this.Sb()) {
				string message = "Action impossible while not connected.";
				throw new ArchiveException(1001, message);
			}

			lock (this.P) {
				this.LogInfo("Beginning key exchange.");

				// Send our SSH_MSG_KEXINIT.
				this.SendAlgorithmList();
				// After this side's KEXINIT is sent, loops on fy() until ConnectionState reaches
				// 4, throwing 1001 if Sb() turns false meanwhile.
				this.fV(true);

				while (this.ConnectionState != 4) {
					if (!this.Sb()) {
						string message = "Other end disconnected during key negotiation.";

						throw new ArchiveException(1001, message);
					}
					this.fy();
				}
			}

		}

		/// <summary>Removes any text preceding "SSH-" from a version string.
		/// </summary>
		/// <param name="version">The version string.</param>
		private string StripVersionPreamble(string version) {

			// The search is made case-insensitive by upper-casing, and only a match after position
			// 0 changes the text. A line that already starts with SSH-, or has none, comes back
			// unchanged, while a banner line followed by SSH-2.0-x yields SSH-2.0-x.
			int index = version.ToUpper(System.Globalization.CultureInfo.InvariantCulture).IndexOf("SSH-", StringComparison.Ordinal);

			string result;

			if (index > 0) {
				result = StringHelper.ss(version, index);
			} else {
				result = version;
			}


			return result;
		}


		/// <summary>
		/// Computes the exchange hash from the version strings, the KEXINIT messages, the exchange values and the shared secret.
		/// </summary>
		protected internal void ComputeSessionHash() {

			bool ellipticCurve = AlgorithmRegistry.IsEllipticCurveKex(this.KeyExchangeAlgorithm);

			bool hasSecret = true;

			if (ellipticCurve) {
				// For elliptic curve exchanges PrepareKeyExchange must succeed, and its exceptions
				// propagate.
				this.PrepareKeyExchange();
			}
			else {

				try {
					this.PrepareKeyExchange();
				}
				catch {
					// For finite-field exchanges a failure means SharedSecret is not available, so
					// the hash is later produced by DiffieHellman.DeriveSecretCore from the raw
					// values instead.
					hasSecret = false;
				}

				if (!hasSecret) {

					if (base.p()) {
						// Only the byte length of the secret is recorded here. With base.p() true,
						// a length whose remainder mod 8 is 7 is refused with 1200; otherwise the
						// local pair is regenerated with SetupDhGroup until the remainder is not
						// 7.
						this.sharedSecretLength = this.ServerKexValue.p(this.DhLocalValue, this.DhPrime).s().Length;

						if (this.sharedSecretLength % 8 == 7) {
							throw new ArchiveException(1200, "key length mod 8 equals 7");
						}

					}
					else {
						this.sharedSecretLength = this.ClientKexValue.p(this.DhLocalValue, this.DhPrime).s().Length;
						for (; this.sharedSecretLength % 8 == 7; ) {
							this.SetupDhGroup();
							this.sharedSecretLength = this.ClientKexValue.p(this.DhLocalValue, this.DhPrime).s().Length;
						}
					}
				}
			}
			PacketBuffer buffer = new PacketBuffer();


			// Hash input order: both version texts without preamble, both KEXINITs, KexInitExtra,
			// then the values specific to the algorithm.
			buffer.WriteString(StripVersionPreamble(ClientVersion));
			buffer.WriteString(StripVersionPreamble(this.ServerVersion));

			buffer.WriteBytesPrefixed(ClientKexInit);

			buffer.WriteBytesPrefixed(ServerKexInit);

			buffer.WriteBytesPrefixed(KexInitExtra);

			if (AlgorithmRegistry.IsGroupExchange(this.KeyExchangeAlgorithm)) {

				if (!OmitDhSizes) {
					// OmitDhSizes drops the min and max sizes and keeps only the preferred size.
					buffer.WriteInt32(DhKeySizeMin);
				}
				buffer.WriteInt32(DhKeySizePreferred);
				if (!OmitDhSizes) {
					buffer.WriteInt32(DhKeySizeMax);
				}
				buffer.WriteBytesPrefixed(DhPrime.s());
				buffer.WriteBytesPrefixed(DhGenerator.s());

				buffer.WriteBytesPrefixed(ClientKexValue.s());
				buffer.WriteBytesPrefixed(ServerKexValue.s());

				if (hasSecret) {
					buffer.WriteBytesPrefixed(SharedSecret.s());
				}
				else {
					// Without the secret, its length is written as an integer, followed by one
					// zero byte when the length mod 8 is 1; for example, 257 writes 257 and a 0,
					// while 256 writes only 256.
					buffer.WriteInt32(sharedSecretLength);
					if (sharedSecretLength % 8 == 1) {
						buffer.WriteByteValue(0);
					}
				}
			}
			else if (ellipticCurve) {
				buffer.WriteBytesPrefixed(ClientEcdhPublic);

				buffer.WriteBytesPrefixed(ServerEcdhPublic);

				buffer.WriteBytesPrefixed(SharedSecret.s());

			}
			else {

				buffer.WriteBytesPrefixed(ClientKexValue.s());

				buffer.WriteBytesPrefixed(ServerKexValue.s());

				if (hasSecret) {
					buffer.WriteBytesPrefixed(SharedSecret.s());
				}
				else {
					buffer.WriteInt32(sharedSecretLength);
					if (sharedSecretLength % 8 == 1) {
						buffer.WriteByteValue(0);
					}
				}
			}


			try {
				if (ellipticCurve || hasSecret) {
					// With the secret, or for an elliptic curve exchange, the buffer is hashed
					// directly. Otherwise DeriveSecretCore gets ServerKexValue first when base.p()
					// is true, ClientKexValue first when it is not, together with the partial
					// buffer.
					this.SessionHash = this.kexHashEngine.ComputeHashFinal(buffer.ToArray());
				}
				else {
					if (base.p()) {
						this.SessionHash = DiffieHellman.DeriveSecretCore(this.ServerKexValue, this.ClientKexValue, this.DhLocalValue, this.DhPrime, this.DhGenerator, BCryptHashNative.fpq, this.GetHashName(this.kexHashEngine), buffer.ToArray(), null);

					}
					else {
						this.SessionHash = DiffieHellman.DeriveSecretCore(this.ClientKexValue, this.ServerKexValue, this.DhLocalValue, this.DhPrime, this.DhGenerator, BCryptHashNative.fpq, this.GetHashName(this.kexHashEngine), buffer.ToArray(), null);

					}
				}
			}
			catch (System.Security.Cryptography.CryptographicException e) {
				string message = "Failed to generate exchange hash: " + ArchiveException.A(e);
				throw new ArchiveException(1011, message);
			}

			// The first exchange hash becomes the session identifier and is kept across later
			// exchanges.
			if (this.SessionIdentifier == null) {
				this.SessionIdentifier = this.SessionHash;
			}


			return;
		}

		/// <summary>
		/// Returns the hash type used.
		/// </summary>
		private string GetHashName(CryptoFacade engine) {
			string name;

			// Maps the engine's algorithm id to the name passed to DeriveSecretCore; ids with no
			// mapping give UNKNOWN.
			if (engine.GetAlgorithmId() == 23) {
				name = "SHA1";

			}
			else if (engine.GetAlgorithmId() == 25) {
				name = "SHA256";

			}
			else if (engine.GetAlgorithmId() == 30) {
				name = "SHA384";

			}
			else if (engine.GetAlgorithmId() == 27) {
				name = "SHA512";

			}
			else {
				name = "UNKNOWN";
			}

			return name;
		}

		/// <summary>
		/// Computes the exchange hash.
		/// </summary>
		protected internal void EnsureExchangeHash() {

			// With ByteConstants.ekf set, the work goes to ComputeSessionHash. Otherwise the hash
			// is built here, and PrepareKeyExchange must leave SharedSecret set.
			if (ByteConstants.ekf) {

				this.ComputeSessionHash();

			}
			else {

				this.PrepareKeyExchange();


				// The version strings, the KEXINIT messages and then the exchange values.

				PacketBuffer buffer = new PacketBuffer();

				buffer.WriteString(StripVersionPreamble(ClientVersion));

				buffer.WriteString(StripVersionPreamble(ServerVersion));

				// Client KEXINIT.
				buffer.WriteBytesPrefixed(ClientKexInit);

				// Server KEXINIT.
				buffer.WriteBytesPrefixed(ServerKexInit);

				// For GSS exchanges a null KexInitExtra is replaced by ByteConstants.DefaultKey,
				// so the field is still written.
				if (AlgorithmRegistry.IsGssKex(this.KeyExchangeAlgorithm) && KexInitExtra == null) {
					buffer.WriteBytesPrefixed(ByteConstants.DefaultKey);
				}
				else {
					buffer.WriteBytesPrefixed(KexInitExtra);
				}

				if (AlgorithmRegistry.IsGroupExchange(this.KeyExchangeAlgorithm)) {
					// Group exchange includes the requested group sizes and the group.
					if (!OmitDhSizes) {
						buffer.WriteInt32(DhKeySizeMin);
					}
					buffer.WriteInt32(DhKeySizePreferred);
					if (!OmitDhSizes) {
						buffer.WriteInt32(DhKeySizeMax);
					}

					buffer.WriteBytesPrefixed(DhPrime.s());

					buffer.WriteBytesPrefixed(DhGenerator.s());

					buffer.WriteBytesPrefixed(ClientKexValue.s());

					buffer.WriteBytesPrefixed(ServerKexValue.s());

					buffer.WriteBytesPrefixed(SharedSecret.s());
				}
				else if (AlgorithmRegistry.IsEllipticCurveKex(this.KeyExchangeAlgorithm) || AlgorithmRegistry.IsGssEcKex(this.KeyExchangeAlgorithm)) {
					// GSS elliptic curve exchanges take the elliptic curve layout here, while
					// ComputeSessionHash tests only IsEllipticCurveKex.
					buffer.WriteBytesPrefixed(ClientEcdhPublic);

					buffer.WriteBytesPrefixed(ServerEcdhPublic);

					buffer.WriteBytesPrefixed(SharedSecret.s());
				}
				else {
					buffer.WriteBytesPrefixed(ClientKexValue.s());

					buffer.WriteBytesPrefixed(ServerKexValue.s());

					buffer.WriteBytesPrefixed(SharedSecret.s());
				}

				try {
					SessionHash = kexHashEngine.ComputeHashFinal(buffer.ToArray());
				}
				catch (System.Security.Cryptography.CryptographicException e) {
					string message = "Failed to generate exchange hash: " + ArchiveException.A(e);
					throw new ArchiveException(1011, message);
				}

				if (SessionIdentifier == null) {
					SessionIdentifier = SessionHash;
				}
			}
		}

		/// <summary>
		/// Generates the exchange hash if it hasn't been created yet.
		/// </summary>
		public byte[] GetSessionHash() {
			byte[] hash;

			// Computed on first use; the value stays until ResetTransportState clears it or a
			// later hash computation replaces it.
			if (SessionHash == null) {
				EnsureExchangeHash();
			}

			hash = SessionHash;
			return hash;
		}

		/// <summary>
		/// Generates the session identifier (exchange hash) if it hasn't been created yet.
		/// </summary>
		public byte[] GetSessionIdentifier() {
			byte[] identifier;

			// Takes the same on-demand path, since computing the hash also sets the identifier
			// when it is still null.
			if (this.SessionIdentifier == null) {
				EnsureExchangeHash();
			}

			identifier = SessionIdentifier;

			return identifier;
		}

		/// <summary>
		/// Create encryption, mac, and iv keys using the session identifier.
		/// </summary>
		protected internal void DeriveKeyMaterial() {

			// Letters A to F select the initial values, encryption keys and MAC keys for each
			// direction, with sizes from CipherAlgorithms for the negotiated names; AEAD
			// directions derive no MAC key.
			this.ClientToServerIv = DeriveKey('A', CipherAlgorithms.GetBlockSize(this.ClientEncryptionAlgorithm));

			this.ClientToServerKey = DeriveKey('C', CipherAlgorithms.GetKeySize(this.ClientEncryptionAlgorithm));

			if (!IsAeadCipher(this.ClientEncryptionAlgorithm)) {
				this.ClientToServerMacKey = DeriveKey('E', CipherAlgorithms.GetMacSize(this.ClientMacAlgorithm, useBugCompatibleHmac));
			}

			// The initial value, server to client.
			this.ServerToClientIv = DeriveKey('B', CipherAlgorithms.GetBlockSize(this.ServerEncryptionAlgorithm));

			// The data encryption key, server to client.
			this.ServerToClientKey = DeriveKey('D', CipherAlgorithms.GetKeySize(this.ServerEncryptionAlgorithm));

			if (!IsAeadCipher(this.ServerEncryptionAlgorithm)) {
				// The integrity key, server to client.
				this.ServerToClientMacKey = DeriveKey('F', CipherAlgorithms.GetMacSize(this.ServerMacAlgorithm, useBugCompatibleHmac));
			}

			return;
		}

		/// <summary>
		/// Derives a key in FIPS mode, computing the shared secret inside the key derivation when it is not available.
		/// </summary>
		private byte[] DeriveKeyWithSecret(char letter, int length) {
			// Same expansion as DeriveKey. When SharedSecret is null, the secret is left out of
			// the data, and DeriveSecretCore receives the length encoding together with the data.
			bool hasSecret = this.SharedSecret != null;

			byte[] secret = null;

			PacketBuffer secretInfo = new PacketBuffer();

			byte[] result;

			try {

				byte[] key = new byte[length];

				byte[] hash = GetSessionHash();

				PacketBuffer data = new PacketBuffer();

				if (hasSecret) {
					secret = this.SharedSecret.s();

					data.WriteBytesPrefixed(secret);
				}
				else {
					secretInfo.WriteInt32(this.sharedSecretLength);
					if (this.sharedSecretLength % 8 == 1) {
						secretInfo.WriteByteValue(0);
					}
				}

				data.Append(hash);

				data.WriteByte((byte)letter);

				data.Append(this.SessionIdentifier);

				byte[] digest = null;

				if (hasSecret) {
					digest = kexHashEngine.ComputeHashFinal(data.ToArray());
				}
				else {

					if (base.p()) {
						digest = DiffieHellman.DeriveSecretCore(this.ServerKexValue, this.ClientKexValue, this.DhLocalValue, this.DhPrime, this.DhGenerator, BCryptHashNative.fpq, this.GetHashName(this.kexHashEngine), secretInfo.ToArray(), data.ToArray());
					}
					else {

						digest = DiffieHellman.DeriveSecretCore(this.ClientKexValue, this.ServerKexValue, this.DhLocalValue, this.DhPrime, this.DhGenerator, BCryptHashNative.fpq, this.GetHashName(this.kexHashEngine), secretInfo.ToArray(), data.ToArray());
					}

				}

				int filled = Math.Min(digest.Length, length);

				IoUtil.CopyRange(digest, 0, key, 0, filled);


				// Extension rounds hash the secret (when available), the exchange hash and the key
				// so far, without the letter or the session identifier.
				for (; filled < key.Length;) {
					data = new PacketBuffer();

					if (hasSecret) {
						data.WriteBytesPrefixed(secret);
					}

					data.Append(hash);

					data.AppendRange(key, 0, filled);

					if (hasSecret) {
						digest = this.kexHashEngine.ComputeHashFinal(data.ToArray());
					}
					else {

						if (base.p()) {
							digest = DiffieHellman.DeriveSecretCore(this.ServerKexValue, this.ClientKexValue, this.DhLocalValue, this.DhPrime, this.DhGenerator, BCryptHashNative.fpq, this.GetHashName(this.kexHashEngine), secretInfo.ToArray(), data.ToArray());
						}
						else {

							digest = DiffieHellman.DeriveSecretCore(this.ClientKexValue, this.ServerKexValue, this.DhLocalValue, this.DhPrime, this.DhGenerator, BCryptHashNative.fpq, this.GetHashName(this.kexHashEngine), secretInfo.ToArray(), data.ToArray());
						}
					}

					IoUtil.CopyRange(digest, 0, key, filled, Math.Min(length - filled, digest.Length));
					// filled grows by a whole digest even when only part of it was copied, which
					// ends the loop.
					filled += digest.Length;
				}

				result = key;
			}
			catch (System.Security.Cryptography.CryptographicException e) {
				string message = "Failed to calculate key '" + letter + "': " + ArchiveException.A(e);
				throw new ArchiveException(1012, message);
			}


			return result;
		}

		/// <summary>
		/// Generates encryption, IV, and Mac keys using the session identifier.
		/// </summary>
		public byte[] DeriveKey(char letter, int length) {
			byte[] result;

			// With ByteConstants.ekf set and a non elliptic curve exchange, derivation goes
			// through DeriveKeyWithSecret.
			if (ByteConstants.ekf && !AlgorithmRegistry.IsEllipticCurveKex(this.KeyExchangeAlgorithm)) {
				result = this.DeriveKeyWithSecret(letter, length);


				return result;
			}

			try {
				byte[] key = new byte[length];

				byte[] hash = GetSessionHash();

				// SharedSecret must be set here. The first block hashes the secret as a prefixed
				// value, the exchange hash, the letter and the session identifier.
				byte[] secret = this.SharedSecret.s();

				PacketBuffer data = new PacketBuffer();

				data.WriteBytesPrefixed(secret);

				data.Append(hash);

				data.WriteByte((byte)letter);

				data.Append(this.SessionIdentifier);

				// Start generating the key.
				byte[] digest = this.kexHashEngine.ComputeHashFinal(data.ToArray());

				// Keep generating key material until the requested length is reached.
				int filled = Math.Min(digest.Length, length);

				IoUtil.CopyRange(digest, 0, key, 0, filled);
				// For example, with a 32-byte digest and a length of 40, the first digest fills
				// bytes 0 to 31; one more round over the secret, the hash and those 32 bytes
				// supplies bytes 32 to 39, and filled becomes 64.
				for (; filled < key.Length;) {

					data = new PacketBuffer();

					data.WriteBytesPrefixed(secret);

					data.Append(hash);

					data.AppendRange(key, 0, filled);

					digest = this.kexHashEngine.ComputeHashFinal(data.ToArray());

					IoUtil.CopyRange(digest, 0, key, filled, Math.Min(length - filled, digest.Length));
					filled += digest.Length;

				}
				result = key;

			}
			catch (System.Security.Cryptography.CryptographicException e) {
				string message = "Failed to calculate key '" + letter + "': " + ArchiveException.A(e);

				throw new ArchiveException(1012, message);
			}


			return result;
		}

		/// <summary>
		/// Initializes the encryption algorithm and the MAC algorithm used for outgoing packets.
		/// This method is called once per key exchange.
		/// </summary>
		protected internal void SetupInboundCipher(string cipherName, byte[] iv, byte[] key, string macName, byte[] macKey, string compression) {
			string[] macParts;
			string macAlgorithm;

			try {
				// Configures the sending side: encryptCipher, outMac or outUmac, outEtm and the
				// compressor. With strict kex the outgoing sequence number restarts at 0.
				if (this.RemoteSupportsStrictKex) {
					this.outSequence = 0;
				}

				// Cleared before InitCipherState sets it again for counter, GCM and chacha modes.
				this.inboundIv = null;
				InitCipherState(cipherName, false, key, iv);
				// The block size is the GetSymmetricKeySizeById result for the cipher's id divided
				// by 8; for example, 128 gives 16 bytes.
				encryptBlockSize = CryptoFacade.GetSymmetricKeySizeById(this.encryptCipher.GetAlgorithmId()) / 8;

				// arcfour128 and arcfour256 discard 1536 bytes of keystream by encrypting zeros;
				// any failure there is ignored.
				if (cipherName.Equals("arcfour128") || cipherName.Equals("arcfour256")) {
					try {
						this.encryptCipher.EncryptSymmetricBlocks(new byte[1536], 0, 1536, false);
					} catch (Exception) {
					}
				}


				if (macName.Equals("none")) {
					this.outMac = null;
					this.outMacLength = 0;
				}
				else {
					macParts = StringHelper.OF(macName, "-");
					// The MAC name is split on hyphens, and its first parts go to StringHelper.p.
					// A result of hmacsha2 becomes hmacsha plus the third part unless that part is
					// 256, so hmac-sha2-512 selects hmacsha512 and hmac-sha2-256 selects
					// hmacsha256.
					macAlgorithm = StringHelper.p("", macParts, 0, 2);
					if (macAlgorithm.Equals("hmacsha2")) {
						if (macParts.Length >= 3 && !macParts[2].Equals("256")) {
							macAlgorithm = "hmacsha" + macParts[2];
						}
						else {
							macAlgorithm = "hmacsha256";
						}
					}

					// The last hyphen-separated part decides encrypt-then-MAC.
					this.outEtm = macParts[macParts.Length - 1].Equals("etm@openssh.com");
					this.outMac = null;
					this.outUmac = null;
					if (macAlgorithm.StartsWith("umac", StringComparison.Ordinal)) {

						if (ByteConstants.ekf) {
							throw new System.Security.Cryptography.CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");

						}

						// UMAC lengths are in bits here (64 or 128) and are converted to bytes
						// below; UMAC is refused when ByteConstants.ekf is set.
						this.outMacLength = macAlgorithm.StartsWith("umac64", StringComparison.Ordinal) ? 64 : 128;

						this.outUmac = new CryptoFacade();
						this.outUmac.InitMac(macKey, this.outMacLength);
					}
					else {
						this.outMac = new CryptoFacade();
						this.outMac.InitKeyedHash(macAlgorithm, macKey);

						// The HMAC length in bits is the keyed hash size times 8, and a name
						// containing -96 overrides it with 96. For example, a reported size of 20
						// gives 20 bytes, while hmac-sha1-96 gives 12.
						this.outMacLength = 8 * this.outMac.GetKeyedHashSize();
					}

					if (macName.IndexOf("-96", StringComparison.Ordinal) > -1) {
						this.outMacLength = 96;
					}

					this.outMacLength /= 8;

				}

				if (compression.Equals("zlib")) {
					this.compressor = new ZlibDeflater();
					this.compressBuffer = new byte[65536];
				}
				else {
					this.compressor = null;
					this.compressBuffer = null;
				}

				this.compressorStarted = false;
			}
			catch (System.Security.Cryptography.CryptographicException e) {
				string message = "Error calculating encryption keyset: " + ArchiveException.A(e);
				throw new ArchiveException(1006, message);
			}

			return;

		}

		/// <summary>
		/// Initializes a specified block cipher and Key/IV.
		/// </summary>
		protected internal void InitCipherState(string cipherName, bool decrypting, byte[] key, byte[] iv) {

			// Creates a fresh cipher for one direction and sets that direction's IV or nonce
			// state: outboundIv when decrypting, inboundIv when encrypting.
			if (decrypting) {
				this.decryptCipher = new CryptoFacade();
			}
			else {
				this.encryptCipher = new CryptoFacade();
			}

			// GCM names keep a copy of the IV as the per-packet nonce counter.
			if ((cipherName.EndsWith("-gcm@openssh.com", StringComparison.Ordinal) && cipherName.StartsWith("aes", StringComparison.Ordinal)) || (cipherName.EndsWith("_GCM", StringComparison.Ordinal) && cipherName.StartsWith("AEAD_AES_", StringComparison.Ordinal))) {
				if (decrypting) {
					this.outboundIv = (byte[])iv.Clone();
					this.decryptCipher.InitSymmetric("aes-gcm", key, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
				}
				else {
					this.inboundIv = (byte[])iv.Clone();
					this.encryptCipher.InitSymmetric("aes-gcm", key, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
				}
			}
			else if (cipherName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("chacha20-poly1305@openssh.com")) {
				if (ByteConstants.ekf) {
					throw new ArchiveException(702, "Could not create symmetric algorithm: " + cipherName + ". Not supported in FIPS mode.");

				}

				// The chacha20-poly1305 key is split: bytes 0 to 31 key the payload cipher and
				// bytes 32 to 63 key the length cipher. The nonce starts from the current sequence
				// number as encoded by StringHelper.yr.
				byte[] cipherKey = new byte[32];

				IoUtil.CopyRange(key, 0, cipherKey, 0, 32);
				if (decrypting) {
					this.outboundIv = StringHelper.yr(this.inSequence & 4294967295L);
					this.decryptCipher.InitSymmetric("chacha20-poly1305", cipherKey, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
					this.decryptLengthKey = StringHelper.yV(key, 32, 32);
				}
				else {
					this.inboundIv = StringHelper.yr(this.outSequence & 4294967295L);
					this.encryptCipher.InitSymmetric("chacha20-poly1305", cipherKey, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
					this.encryptLengthKey = StringHelper.yV(key, 32, 32);
				}
			}
			else if (cipherName.EndsWith("-ctr", StringComparison.Ordinal)) {
				// Counter mode uses the block cipher in ECB mode on the counter.
				cipherName = StringHelper.yN(cipherName, 0, cipherName.Length - 4);
				// Counter mode strips -ctr and maps any aes variant to aes, so aes256-ctr becomes
				// aes. The cipher then transforms only counter blocks in ECB mode, and the copied
				// IV serves as the counter.
				if (cipherName.StartsWith("aes", StringComparison.Ordinal)) {
					cipherName = "aes";
				}

				if (decrypting) {
					this.outboundIv = (byte[])iv.Clone();
					try {
						// InitSymmetricWithMode is tried first, and InitSymmetric is used if it
						// throws.
						this.decryptCipher.InitSymmetricWithMode(cipherName, key, ByteConstants.DefaultKey, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None, 1, "");

					} catch (Exception) {

						this.decryptCipher.InitSymmetric(cipherName, key, ByteConstants.DefaultKey, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None);

					}
				}
				else {
					this.inboundIv = (byte[])iv.Clone();
					try {

						this.encryptCipher.InitSymmetricWithMode(cipherName, key, ByteConstants.DefaultKey, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None, 1, "");

					} catch (Exception) {

						this.encryptCipher.InitSymmetric(cipherName, key, ByteConstants.DefaultKey, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None);

					}

				}
			}
			else {
				// Other names lose a -cbc suffix, and aes or arcfour variants map to their family
				// name; with the IV field null, ProcessCipherBlocks applies this cipher directly.
				if (cipherName.EndsWith("-cbc", StringComparison.Ordinal)) {
					cipherName = StringHelper.yN(cipherName, 0, cipherName.Length - 4);
				}

				// Map the algorithm family names to the primitive names.
				if (cipherName.StartsWith("aes", StringComparison.Ordinal)) {
					cipherName = "aes";
				}

				if (cipherName.StartsWith("arcfour", StringComparison.Ordinal)) {
					cipherName = "arcfour";
				}

				if (decrypting) {
					this.outboundIv = null;
					try {

						this.decryptCipher.InitSymmetricWithMode(cipherName, key, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, 1, "");

					} catch (Exception) {

						this.decryptCipher.InitSymmetric(cipherName, key, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);

					}

				}
				else {
					this.inboundIv = null;
					try {

						this.encryptCipher.InitSymmetricWithMode(cipherName, key, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, 1, "");
					} catch (Exception) {

						this.encryptCipher.InitSymmetric(cipherName, key, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);

					}

				}

			}

		}

		/// <summary>
		/// Initializes the decryption algorithm and the MAC algorithm used for incoming packets.
		/// This method is called once per key exchange.
		/// </summary>
		protected internal void SetupOutboundCipher(string cipherName, byte[] iv, byte[] key, string macName, byte[] macKey, string compression) {
			string[] macParts;
			string macAlgorithm;

			try {
				// Mirror of SetupInboundCipher for the receiving side: decryptCipher, inMac or
				// inUmac, inEtm, inMacBuffer and the decompressor. With strict kex the incoming
				// sequence number restarts at 0.
				if (this.RemoteSupportsStrictKex) {
					this.inSequence = 0;
				}

				this.outboundIv = null;
				InitCipherState(cipherName, true, key, iv);

				decryptBlockSize = CryptoFacade.GetSymmetricKeySizeById(this.decryptCipher.GetAlgorithmId()) / 8;

				if (cipherName.Equals("arcfour128") || cipherName.Equals("arcfour256")) {
					try {
						this.decryptCipher.DecryptSymmetricBlocks(new byte[1536], 0, 1536, false);
					} catch (Exception) {
					}
				}


				if (macName.Equals("none")) {
					this.inMac = null;

					this.inMacLength = 0;

				}
				else {
					macParts = StringHelper.OF(macName, "-");
					macAlgorithm = StringHelper.p("", macParts, 0, 2);
					if (macAlgorithm.Equals("hmacsha2")) {
						if (macParts.Length >= 3 && !macParts[2].Equals("256")) {
							macAlgorithm = "hmacsha" + macParts[2];

						}
						else {
							macAlgorithm = "hmacsha256";

						}

					}


					inEtm = macParts[macParts.Length - 1].Equals("etm@openssh.com");

					this.inMac = null;
					this.inUmac = null;
					if (macAlgorithm.StartsWith("umac", StringComparison.Ordinal)) {

						if (ByteConstants.ekf) {
							throw new System.Security.Cryptography.CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");

						}

						this.inMacLength = macAlgorithm.StartsWith("umac64", StringComparison.Ordinal) ? 64 : 128;

						this.inUmac = new CryptoFacade();
						this.inUmac.InitMac(macKey, this.inMacLength);

					}
					else {
						this.inMac = new CryptoFacade();
						this.inMac.InitKeyedHash(macAlgorithm, macKey);

						this.inMacLength = 8 * this.inMac.GetKeyedHashSize();

					}


					if (macName.IndexOf("-96", StringComparison.Ordinal) > -1) {
						this.inMacLength = 96;

					}

					this.inMacLength /= 8;

				}

				// Sized to the MAC length so the receive path can copy the tag in and compare it
				// byte for byte.
				this.inMacBuffer = new byte[this.inMacLength];

				if (compression.Equals("zlib")) {
					this.decompressor = new MessageInflater();
					this.decompressBuffer = new byte[65536];

				}
				else {
					this.decompressor = null;
					this.decompressBuffer = null;

				}

				this.decompressorStarted = false;

			}
			catch (System.Security.Cryptography.CryptographicException e) {
				string message = "Error calculating decryption keyset: " + ArchiveException.A(e);
				throw new ArchiveException(1006, message);
			}

			return;
		}

		/// <summary> Encrypts or decrypts data. When a counter is given, the counter blocks are
		/// encrypted and XORed with the source data (counter mode); otherwise the cipher is applied directly.
		/// </summary>
		protected internal int ProcessCipherBlocks(byte[] counter, byte[] source, int sourceOffset, int length, byte[] destination, int destinationOffset, bool decrypt) {
			int processed;

			if (counter != null) {
				// Counter mode rounds the block count up: length 20 with a 16-byte counter gives 2
				// blocks and a 32-byte keystream. The counter advances once per block, including a
				// partial one, and only length bytes are XORed.
				int blocks = (length + counter.Length - 1) / counter.Length;

				byte[] keyStream = new byte[blocks * counter.Length];

				for (int i = 0; i < blocks; i++) {
					IoUtil.CopyRange(counter, 0, keyStream, counter.Length * i, counter.Length);
					IncrementCounter(counter);
				}

				if (decrypt) {
					keyStream = this.decryptCipher.DecryptSymmetricBlocks(keyStream, 0, keyStream.Length, false);
				}
				else {
					keyStream = this.encryptCipher.EncryptSymmetricBlocks(keyStream, 0, keyStream.Length, false);
				}

				for (int i = 0; i < length; i++) {
					destination[destinationOffset + i] = (byte)(keyStream[i] ^ source[sourceOffset + i]);
				}

				processed = length;
			}
			else {
				byte[] result;
				// Without a counter the cipher output is copied directly, and the count returned
				// is the output length.
				if (decrypt) {
					result = this.decryptCipher.DecryptSymmetricBlocks(source, sourceOffset, length, false);
				}
				else {
					result = this.encryptCipher.EncryptSymmetricBlocks(source, sourceOffset, length, false);
				}

				IoUtil.CopyRange(result, 0, destination, destinationOffset, result.Length);
				processed = result.Length;
			}

			return processed;
		}

		/// <summary>
		/// Increments the big-endian counter by one.
		/// </summary>
		public static void IncrementCounter(byte[] counter) {
			// Big-endian increment with carry: 00 FF becomes 01 00, and an array of all FF bytes
			// wraps to all zeros.
			for (int i = counter.Length - 1; i >= 0; i--) {

				if ((counter[i] & 0xff) == 255) {
					counter[i] = (byte)0;

				}
				else {
					counter[i] = (byte)(counter[i] + 1);

					break;
				}
			}

			return;
		}

		/// <summary>
		/// Returns the key type of the private key, or 0 when no private key is set.
		/// </summary>
		protected internal int GetServerKeyType() {
			int keyType;

			// Returns 0 when there is no key or XE() is false; otherwise returns XT().
			if (this.serverKey == null || !this.serverKey.XE()) {
				keyType = 0;
			}
			else {
				keyType = this.serverKey.XT();
			}

			return keyType;
		}

		/// <summary>
		/// Encodes the public key for the supplied certificate.
		/// </summary>
		/// <param name="key">the certificate for algorithm</param>
		/// <returns>byte array of the public key</returns>
		protected internal byte[] GetPublicKeyBlob(CertStoreSettings key) {
			byte[] blob;

			PacketBuffer buffer = new PacketBuffer();

			// Encodes from public parameters only. RSA writes ssh-rsa, the exponent and the
			// modulus. Elliptic keys with DF() true write the ed25519 name (fkl 3) or the ed448
			// name, then fkj; other elliptic keys write ecdsa-sha2- plus the curve name, the curve
			// name and T(false). Anything else is written as DSA with an empty name string, then
			// P, Q, G and Y.
			object parameters = ExtractKeyParameters(key, true);

			if (parameters is System.Security.Cryptography.RSAParameters) {
				System.Security.Cryptography.RSAParameters rsaParameters = (System.Security.Cryptography.RSAParameters)parameters;

				buffer.WriteString("ssh-rsa");

				buffer.WriteBytesPrefixed((new BigNumber2(1, rsaParameters.Exponent)).s());

				buffer.WriteBytesPrefixed((new BigNumber2(1, rsaParameters.Modulus)).s());

			}
			else if (parameters is EccKeyBlob) {
				if (((EccKeyBlob)parameters).DF()) {
					EccKeyBlob ecKey = (EccKeyBlob)parameters;

					if (ecKey.fkl == 3) {
						buffer.WriteString("ssh-ed25519");

					}
					else {
						buffer.WriteString("ssh-ed448");

					}

					buffer.WriteBytesPrefixed(ecKey.fkj);
				}
				else {
					EccKeyBlob ecKey = (EccKeyBlob)parameters;

					string curveName = CurveNames.n(ecKey.fkl);

					buffer.WriteString("ecdsa-sha2-" + curveName);

					buffer.WriteString(curveName);

					buffer.WriteBytesPrefixed(ecKey.T(false));
				}
			}
			else {
				System.Security.Cryptography.DSAParameters dsaParameters = (System.Security.Cryptography.DSAParameters)parameters;

				buffer.WriteString("");

				buffer.WriteBytesPrefixed((new BigNumber2(1, dsaParameters.P)).s());

				buffer.WriteBytesPrefixed((new BigNumber2(1, dsaParameters.Q)).s());

				buffer.WriteBytesPrefixed((new BigNumber2(1, dsaParameters.G)).s());

				buffer.WriteBytesPrefixed((new BigNumber2(1, dsaParameters.Y)).s());
			}

			blob = buffer.ToArray();
			return blob;
		}

		/// <summary>
		/// Selects the key matching the algorithm from the private key and the certificate collection, and returns its public key blob.
		/// </summary>
		protected internal byte[] SelectHostKey(string algorithm) {
			int index = 0;
			CertStoreSettings candidate = null;
			// Candidate 0 is serverKey, followed by each signatureKeys entry; the first key whose
			// XT() family accepts the algorithm wins and becomes serverKey. serverKey must be set,
			// because candidate 0 is used without a null check.
			for (; index < this.signatureKeys.Count + 1; index++) {
				candidate = index == 0 ? this.serverKey : (CertStoreSettings)signatureKeys[index - 1];

				if (candidate.XT() == 1) {
					if (algorithm.Equals("ssh-rsa") || algorithm.Equals("rsa-sha2-256") || algorithm.Equals("rsa-sha2-512")) {
						break;
					}

					// The x509v3 names match only keys whose WJ() is false.
					if (!candidate.WJ() && algorithm.Equals("x509v3-sign-rsa")) // Client certificate authentication for x509v3.
					{
						break;
					}

				}
				else if (candidate.XT() == 3) {
					if (algorithm.Equals("ecdsa-sha2-nistp256") || algorithm.Equals("ecdsa-sha2-nistp384") || algorithm.Equals("ecdsa-sha2-nistp521")) {
						break;
					}
				}
				else if (candidate.XT() == 4) {
					if (algorithm.Equals("ssh-ed25519") || algorithm.Equals("ssh-ed448")) {
						break;
					}
				}
				else {
					if (algorithm.Equals("ssh-dss")) {
						break;
					}
					else if (!candidate.WJ() && algorithm.Equals("x509v3-sign-dss")) // Client certificate authentication for x509v3.
					{
						break;
					}
				}

				// The candidate is cleared after each miss, so a search with no match keeps the
				// old serverKey.
				candidate = null;
			}

			if (candidate != null) {
				this.serverKey = candidate;
			}

			// Plain RSA, the rsa-sha2 names and their certificate forms, ssh-dss, and any key of
			// type 3 or 4 get a blob from GetPublicKeyBlob; other names, such as x509v3 or the
			// ssh-rsa certificate name, use the key's RW().
			if (StringHelper.sj("ssh-rsa", algorithm) || StringHelper.sj("rsa-sha2-256", algorithm) || StringHelper.sj("rsa-sha2-512", algorithm) || StringHelper.sj("rsa-sha2-256-cert-v01@openssh.com", algorithm) || StringHelper.sj("rsa-sha2-512-cert-v01@openssh.com", algorithm) || StringHelper.sj("ssh-dss", algorithm) || this.GetServerKeyType() == 3
				|| this.GetServerKeyType() == 4)
			{
				// Need to send the public key.
				byte[] blob = this.GetPublicKeyBlob(this.serverKey);

				return blob;
			}
			else {
				return this.GetServerKey().RW();
			}
		}

		/// <summary>
		/// Starts a new channel.
		/// </summary>
		protected internal SshChannel OpenChannel(string channelType) {

			// Passes null args, so a direct-tcpip or forwarded-tcpip type opened this way throws
			// in SendChannelOpenRequest.
			SshChannel channel = OpenChannelWithArgs(channelType, null);

			return channel;

		}

		/// <summary>
		/// Starts a new channel.
		/// </summary>
		protected internal SshChannel OpenChannelWithArgs(string channelType, object[] args) {

			// The channel is registered in ChannelTable before the request is sent, and a refusal
			// removes it again.
			SshChannel created = this.CreateChannel(channelType);
			this.SendChannelOpenRequest(created, args);

			SshChannel channel = created;

			return channel;

		}

		/// <summary>
		/// Sends the channel open request and waits for the confirmation or failure.
		/// </summary>
		public void SendChannelOpenRequest(SshChannel channel, object[] args) {

			bool connected = this.Sb();
			if (!connected) {
				string message = "Action impossible while not connected.";
				throw new ArchiveException(1001, message);
			}

			string channelType = channel.GetChannelType();

			// Type 90 carries the channel type, the local id, and the channel's GetRemoteWindow
			// and GetMaxPacket values.
			PacketBuffer request = CreatePacket((byte)90);
			request.WriteString(channelType);
			request.WriteInt32(channel.GetLocalChannel());
			request.WriteInt32(channel.GetRemoteWindow());
			request.WriteInt32(channel.GetMaxPacket());

			if (StringHelper.sj(channelType, "direct-tcpip") || StringHelper.sj(channelType, "forwarded-tcpip")) {
				// args must hold a string, an int, a string and an int, in that order.
				request.WriteString((string)args[0]);
				request.WriteInt32((int)args[1]);
				request.WriteString((string)args[2]);
				request.WriteInt32((int)args[3]);
			}

			// The reply must be SSH_MSG_CHANNEL_OPEN_CONFIRMATION (91) or
			// SSH_MSG_CHANNEL_OPEN_FAILURE (92).
			byte[] expected = new byte[2];
			expected[0] = 91;
			expected[1] = 92;

			PacketBuffer response = this.SendAndWait(request, expected);

			// Check the return code.
			int messageType = GetMessageType(response);
			switch (messageType) {
			case 91: {
				// Checks if the channel instance has been previously removed.
				channel = this.GetChannelFromPacket(response, false);
				// GetChannelFromPacket reads the recipient id; with ignoreInvalidPackets, a
				// channel that no longer exists ends the call quietly.
				if (channel == null) {
					break;
				}

				// Read the confirmation.
				channel.SetRemoteInfo(response.ReadInt32(), response.ReadUnsigned(4), response.ReadInt32());
				// With the remote id, window (read unsigned) and maximum packet stored, the open
				// is logged and OnChannelOpened and OnChannelDataAvailable are called.
				this.LogInfo("Successfully opened \"" + channel.GetChannelType() + "\" channel [" + channel.GetChannelData() + "].");
				this.OnChannelOpened(channel);
				this.OnChannelDataAvailable(channel);
				break;
			}

			case 92: {
				// Checks if the channel instance has been previously removed.
				channel = this.GetChannelFromPacket(response, false);
				if (channel == null) {
					break;
				}
				// On failure the local registration is removed and 1020 is thrown.
				this.ChannelTable.Remove(channel.GetChannelData());

				throw new ArchiveException(1020, "Could not open channel.");
			}

			default: {
					break;
				}
			}

			return;
		}

		/// <summary>
		/// Creates a channel with the next free channel id and registers it.
		/// </summary>
		public virtual SshChannel CreateChannel(string channelType) {
			// Searches from LastChannelId for a free id, wrapping modulo maxChannelCount; with
			// 1024 channels and ids 1023 and 0 taken, a search starting at 1023 yields 1.
			// Returning all the way to the start throws 1020.
			int id = this.LastChannelId;

			while (SystemUtils.SyncGet(this.ChannelTable, id.ToString()) != null) {
				id = (id + 1) % this.GetMaxChannelCount();

				// If the max channels is reached, the following exception is thrown.
				if (id == this.LastChannelId) {
					throw new ArchiveException(1020, "No channels available.");
				}
			}

			this.LastChannelId = id;

			this.LogInfo("Attempting to open \"" + channelType + "\" channel [" + id + "].");

			SshChannel channel = CreateChannelObject(this, channelType, id.ToString());

			// The local window and maximum packet come from maxWindowSize and maxPacketSize.
			channel.SetChannelInfo(id, this.maxWindowSize, this.maxPacketSize);

			SystemUtils.SyncSet(this.ChannelTable, id.ToString(), channel);

			return channel;
		}

		/// <summary>
		/// Handles a channel open request sent by the server.
		/// </summary>
		protected internal virtual void HandleChannelOpen(PacketBuffer packet) {
			// Reserves an id the same way as CreateChannel before reading the request, so
			// LastChannelId moves even when the request is refused.
			int id = this.LastChannelId;

			while (SystemUtils.SyncGet(this.ChannelTable, id.ToString()) != null) {
				id = (id + 1) % this.GetMaxChannelCount();

				// If the max channels is reached, the following exception is thrown.
				if (id == this.LastChannelId) {
					throw new ArchiveException(1020, "No channels available.");
				}
			}

			this.LastChannelId = id;

			string channelType = packet.ReadString(); // channel type
			int senderChannel = packet.ReadInt32(); // sender channel
			long windowSize = packet.ReadInt32(); // window size
			int maxPacket = packet.ReadInt32(); // max packet length
			// Everything after the fixed fields is passed on as type-specific data.
			byte[] extraData = packet.GetSegment(packet.GetPosition(), packet.GetLength() - packet.GetPosition()); // type specific data
			bool[] accepted = new bool[1];

			this.OnChannelOpenRequest(id.ToString(), channelType, extraData, accepted);

			PacketBuffer reply;
			if (!accepted[0]) {
				// A refusal uses reason code 2, a fixed description and an empty third string.
				reply = CreatePacket((byte)92);
				reply.WriteInt32(senderChannel);
				reply.WriteInt32(2);
				reply.WriteString("Connection denied by software.");
				reply.WriteString("");
			}
			else {
				SshChannel channel = CreateChannelObject(this, channelType, id.ToString());

				// Accepted remote channels get a fixed 1048576-byte window and a 16384-byte
				// maximum packet instead of the configured sizes.
				channel.SetChannelInfo(this.LastChannelId, 1048576, 16384);

				channel.SetRemoteInfo(senderChannel, windowSize, maxPacket);
				SystemUtils.SyncSet(this.ChannelTable, id.ToString(), channel);

				reply = CreatePacket((byte)91);
				reply.WriteInt32(channel.GetRemoteChannel());
				reply.WriteInt32(channel.GetLocalChannel());
				reply.WriteInt32(channel.GetRemoteWindow());
				reply.WriteInt32(channel.GetMaxPacket());

				this.OnChannelOpened(channel);
			}

			// The reply is sent after OnChannelOpened returns.
			this.SendPlainPacket(reply);

			return;
		}

		/// <summary>
		/// Creates an instance of the SshChannel class. Override this method to use your own channel classes.
		/// </summary>
		protected internal virtual SshChannel CreateChannelObject(SshTransportBase transport, string channelType, string channelId) {
			// A null id becomes an empty string.
			SshChannel channel = new SshChannel(transport, channelType, channelId ?? "");

			return channel;
		}

		/// <summary>
		/// Return the channel with the given channel id.
		/// </summary>
		protected internal SshChannel GetChannel(string channelId) {
			SshChannel channel;

			// Unknown ids raise 1021.
			if (!this.ChannelTable.ContainsKey(channelId)) {
				throw new ArchiveException(1021, "Invalid channel id.");
			}

			channel = (SshChannel)SystemUtils.SyncGet(this.ChannelTable, channelId);

			return channel;
		}

		/// <summary>
		/// Return the channel whose id is read from the packet.
		/// If the channel doesn't exist and invalid packets are ignored, null is returned.
		/// </summary>
		protected internal SshChannel GetChannelFromPacket(PacketBuffer packet, bool consumeWindow) {
			// Reads the recipient channel number, so the packet must be positioned on it.
			string channelId = Convert.ToString(packet.ReadInt32());

			if (!ChannelTable.ContainsKey(channelId)) {
				if (this.ignoreInvalidPackets) {
					return null;
				}
				else {
					string message = "Received channel message with an invalid channel id.";
					throw new ArchiveException(1023, message);
				}
			}
			else {

				SshChannel channel = (SshChannel)SystemUtils.SyncGet(this.ChannelTable, channelId);
				if (consumeWindow) {
					// With consumeWindow, the whole packet length, not only the data, is charged
					// to the channel's window. When the window falls to 0 or below, an adjust is
					// sent unless a renegotiation is pending, keys are not established or the
					// channel is not accepting; windows skipped during a key exchange are refilled
					// when NEWKEYS completes it.
					int length = packet.GetLength();
					channel.ReduceRemoteWindow(length);
					if (channel.GetRemoteWindow() <= 0) {
						if (!this.keyRenegotiating && IsKeysEstablished() && channel.IsAccepting()) {
							SendWindowAdjust(channel);
						}
					}
				}

				return channel;
			}
		}

		/// <summary>
		/// Updates the client's channel window size.
		/// </summary>
		protected internal void SendWindowAdjust(SshChannel channel) {
			// Tops the window back up to maxWindowSize; with the default size, a window of -200
			// sends an adjustment of 1048776.
			int adjustment = this.maxWindowSize - channel.GetRemoteWindow();

			PacketBuffer packet = CreatePacket((byte)93);
			packet.WriteInt32(channel.GetRemoteChannel());
			packet.WriteInt32(adjustment);
			this.SendPlainPacket(packet);

			channel.AddRemoteWindow(adjustment);

			return;
		}

		/// <summary>
		/// Used to close a channel.
		/// </summary>
		public void FlushChannelData(SshChannel channel) {

			// With sendEofBeforeClose true it calls SendClose and then SendEof; otherwise it calls
			// only SendEof.
			if (this.sendEofBeforeClose) {
				channel.SendClose();

			}
			channel.SendEof();

			return;
		}

		/// <summary>
		/// Requests a particular SSH service.
		/// </summary>
		protected internal void RequestService(string serviceName) {
			this.LogInfo("Requesting service: \"" + serviceName + "\".");

			// Type 5 is the request, and the method waits for type 6 (SSH_MSG_SERVICE_ACCEPT); any
			// other packet received meanwhile goes through ProcessMessage.
			PacketBuffer packet = CreatePacket((byte)5);
			packet.WriteString(serviceName);

			SendAndWaitType(packet, (byte)6);

			this.LogInfo("Service request \"" + serviceName + "\" accepted.");
		}

		/// <summary> Method that takes 2 lists of the same type of crypto and determines
		/// the negotiated algorithm, throwing an exception when there is none.
		/// </summary>
		private string NegotiateOrThrow(string[] local, string[] remote, string description) {

			string selected = this.NegotiateAlgorithm(local, remote);

			if (selected == null) {
				throw new ArchiveException(1003, "Could not negotiate " + description + " algorithm. Remote host supports the following algorithms: \""
					+ StringHelper.sm(remote, ",") + "\".");
			}

			// The chosen name is logged at level 1.
			this.LogInfo("Selected " + description + " algorithm: \"" + selected + "\".");

			string result = selected;
			return result;
		}

		/// <summary> Method that takes 2 lists of the same type of crypto and determines
		/// the first match in terms of the first list.
		/// </summary>
		protected internal static string FindFirstMatch(string[] preferred, string[] available) {

			// The outer loop over preferred gives its order priority: preferred b, a against
			// available a, b yields b. StringHelper.sj decides equality, and null means no match.
			for (int i = 0; i < preferred.Length; i++) {
				for (int j = 0; j < available.Length; j++) {
					if (StringHelper.sj(preferred[i], available[j])) {
						string match = preferred[i];

						return match;
					}
				}
			}

			return null; // Could not negotiate.
		}

		/// <summary>
		/// Gets the packet type constant from the SSH buffer.
		/// </summary>
		public static int GetMessageType(PacketBuffer packet) {

			// The type byte sits at index 0 of a received payload; outgoing buffers keep it at 5.
			int messageType = packet.GetByteAt(0);


			return messageType;
		}

		/// <summary> Handles an SSH_MSG_CHANNEL_WINDOW_ADJUST message: increases the remote window,
		/// sends buffered data and notifies that data can be written again.
		/// </summary>
		protected internal virtual void OnChannelWindowAdjust(SshChannel channel, int bytes) {
			// Adds the granted bytes and sends any data buffered in the channel. Bit 1 is cleared
			// when capacity remains and fw() is 0, and a channel left with no block flags is told
			// it can write.
			channel.AddRemoteCapacity(bytes);

			this.SendBufferedChannelData(channel);

			if (channel.GetRemoteCapacity() > 0L && this.fw() == 0) {
				channel.SetExtendedType(channel.GetExtendedType() & ~1);


				if (channel.IsStandardData()) {
					this.OnChannelDataAvailable(channel);
				}
			}
		}

		/// <summary> Writes fully formatted SSH_MSG_CHANNEL_DATA messages for the data buffered in the channel.
		/// </summary>
		private void SendBufferedChannelData(SshChannel channel) {
			// Sends the buffered bytes in ClampLength-sized chunks from the start of the buffer,
			// stops when ClampLength yields 0, and then discards the count sent.
			int sent = 0;
			for (; sent <= channel.GetBufferedCount();) {
				int chunk = channel.ClampLength(channel.GetBufferedCount() - sent, this.maxPacketSize);
				if (chunk > 0) {
					// Write the data out.
					SendChannelDataWindow(channel, channel.GetBufferedBytes(), sent, chunk);

					sent += chunk;

				}
				else {
					break;
				}

			}

			if (sent > 0) {
				channel.DiscardReceived(sent);
			}

		}

		/// <summary>
		/// Sends the data that could not be written earlier.
		/// </summary>
		private void FlushPendingSend(bool nonBlocking) {
			byte[] data;

			// Nothing to do while the buffer is empty.
			if (this.pendingSendBuffer.Length() <= 0) {
				return;
			}


			// Nonblocking: the buffer is emptied first and SendRawPacket puts back any unwritten
			// part, with 135 reported as 1130 so callers can tell old data from a new packet.
			// Blocking: the whole buffer goes to yt and is then emptied.
			if (nonBlocking) {
				try {
					data = this.pendingSendBuffer.ToArray();
					this.pendingSendBuffer.ResetCapacity();
					SendRawPacket(data, data.Length);

				} catch (ArchiveException e) {
					if (e.U() == 135) {
						throw new ArchiveException(1130, "operation would block");
					}

					throw;
				}
			}
			else {
				this.yt(this.pendingSendBuffer.ToArray(), 1);
				this.pendingSendBuffer.ResetCapacity();
			}

			return;
		}

		/// <summary>
		/// Sends the outstanding data and resumes the channels that were blocked for the given reason.
		/// </summary>
		internal void ResumeBlockedChannels(int reason) {

			try {
				// Pending bytes are flushed nonblocking first, and channels are resumed only when
				// that succeeds.
				FlushPendingSend(true);
			}
			catch (ArchiveException e) {
				// The old outstanding data has not been sent yet.
				if (e.U() == 135) {
					return;
				}
				throw;
			}

			System.Collections.IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(this.ChannelTable);
			while (keys.MoveNext()) {
				SshChannel channel = (SshChannel)SystemUtils.SyncGet(this.ChannelTable, keys.Current);

				// Reason 1 clears bit 4 and reason 2 clears bit 2; each channel then left with no
				// flags is told it can write.
				if (reason == 1) {
					channel.SetExtendedType(channel.GetExtendedType() & ~4);

				}
				else if (reason == 2) {
					channel.SetExtendedType(channel.GetExtendedType() & ~2);

				}

				if (channel.IsStandardData()) {
					OnChannelDataAvailable(channel);

				}
			}

		}

		/// <summary> Handles incoming messages from the remote host. Returns true if the
		/// message was handled, false if it should be queued for a waiting reader.
		/// </summary>
		protected internal virtual bool ProcessMessage(PacketBuffer packet) {
			SshChannel channel = null;
			// Any received message counts as activity: the keepalive deadline moves forward and
			// the unanswered count resets.
			this.nextKeepAliveTime = IoUtil.UtcNowMillis() + this.KeepAliveInterval() * 1000;
			this.keepAliveCount = 0;

			// During a local renegotiation only the remote KEXINIT is handled; it clears the flag
			// and sets state 0. Anything else returns false, so OnDataReceived queues it for
			// ProcessQueuedPackets after NEWKEYS.
			if (this.keyRenegotiating && GetMessageType(packet) == 20) {
				this.ConnectionState = 0;
				this.keyRenegotiating = false;
			}
			else if (this.keyRenegotiating) {
				// Ignore messages while waiting for the remote KEXINIT.
				return false;
			}

			int messageType = GetMessageType(packet);
			switch (messageType) {
			case 1: {
					// SSH_MSG_DISCONNECT
					int reason = packet.ReadInt32();
					string description = packet.ReadString();
					packet.ReadString();
					// The reason and description are logged, the language string is skipped, and
					// yZ is called.
					this.LogInfo("Disconnected: [" + reason + "] " + description);
					this.yZ(false, false);
					return true;
				}

			case 2:
			case 4: {
					// SSH_MSG_IGNORE and SSH_MSG_DEBUG
					if (this.RemoteSupportsStrictKex && this.keyExchangeCount == 0 && this.ConnectionState != 4) {
						// With strict kex, these messages are fatal during the first exchange:
						// when base.p() is false, yZ is called first, and in both cases 1024 is
						// thrown.
						if (!base.p()) {
							this.LogWarning("Received unexpected message SSH_MSG_IGNORE during key exchange, disconnecting the connection.");
							this.yZ(false, false);
						}
						string message = "Received unexpected message SSH_MSG_IGNORE.";
						throw new ArchiveException(1024, message);
					}

					return true;
				}

			case 7: {
					// SSH_MSG_EXT_INFO
					if (this.ConnectionState != 4) {
						// Extension info is accepted only in state 4; only server-sig-algs is
						// kept, and other extensions are read and skipped.
						string message = "Received unexpected message SSH_MSG_EXT_INFO.";
						throw new ArchiveException(13003, message);
					}

					int extensionCount = packet.ReadInt32();
					for (int i = 0; i < extensionCount; i++) {
						string extensionName = packet.ReadString();
						string extensionValue = packet.ReadString();
						if (extensionName.Equals("server-sig-algs")) {
							this.remoteSignatureAlgorithms = extensionValue;
							if (this.logLevel >= 2) {
								string[] algorithms = StringHelper.yJ(this.remoteSignatureAlgorithms, ",", true);
								this.LogMessage(2, "Reading remote enabled public key signature algorithms: \r\n        " + StringHelper.sm(algorithms, ",\r\n        "));
							}
						}
					}

					return true;
				}

			case 20: {
					// SSH_MSG_KEXINIT
					if (this.ConnectionState == 4) {
						// A KEXINIT in state 4 is a remote rekey, so this side's list is sent
						// before theirs is read; any state other than 0 or 4 is an error.
						this.LogInfo("Server requested renegotiation of SSH session keys. Beginning key exchange.");
						this.SendAlgorithmList();
					}
					else if (this.ConnectionState != 0) {
						string message = "Received unexpected message SSH_MSG_KEXINIT during kex exchange.";
						throw new ArchiveException(13003, message);
					}

					this.ReadRemoteAlgorithmList(packet);
					// State 1 marks the algorithms as negotiated.
					this.ConnectionState = 1;
					return true;
				}

			case 21: {
					// SSH_MSG_NEWKEYS
					if (this.ConnectionState != 3) {
						string message = "Received unexpected message SSH_MSG_NEWKEYS.";
						throw new ArchiveException(13003, message);
					}

					// NEWKEYS is accepted only in state 3, and the order matters: keys are
					// applied, delayed compression starts if asked for, state 4 is set, the rekey
					// byte count resets, key-exchange blocks clear, exhausted windows are refilled
					// and queued packets are replayed.
					this.ApplyNewKeys();
					if (this.sendLocalKeysFirst) {
						this.OnKeyExchangeComplete();
					}

					this.LogInfo("Key exchange complete.");

					if (this.acceptChannelOpen && this.ServerCompression.Equals("zlib@openssh.com")) {
						this.EnableCompression();
					}

					this.keyExchangeCount++;
					this.ConnectionState = 4;
					this.bytesSinceKeyExchange = 0L;
					this.ResumeBlockedChannels(2);

					System.Collections.IEnumerator channels = SystemUtils.EnumerateCollection(this.ChannelTable.Values);
					while (channels.MoveNext()) {
						SshChannel openChannel = (SshChannel)channels.Current;
						if (openChannel.GetRemoteWindow() <= 0) {
							this.SendWindowAdjust(openChannel);
						}
					}

					this.ProcessQueuedPackets();
					return true;
				}

			case 80: {
					// SSH_MSG_GLOBAL_REQUEST
					int position = packet.GetPosition();
					string requestName = packet.ReadString();
					bool wantReply = packet.ReadBool();
					if (StringHelper.sj(requestName, "keepalive@openssh.com")) {
						if (wantReply) {
							PacketBuffer reply = CreatePacket((byte)82);
							this.SendPlainPacket(reply);
						}

						return true;
					}

					// Restore the position so the packet can be read again by a waiting reader.
					packet.SetPosition(position);
					return false;
				}

			case 90: {
					// SSH_MSG_CHANNEL_OPEN
					if (!this.acceptChannelOpen) {
						// Without acceptChannelOpen, the open request is queued for a reader.
						return false;
					}

					this.HandleChannelOpen(packet);
					try {
						// HandleChannelOpen left LastChannelId on the reserved id; if the channel
						// was refused, GetChannel throws 1021, which goes to cM.
						channel = this.GetChannel(Convert.ToString(this.LastChannelId));
						if (this.GetDefaultChannelIdleTimeout() > 0) {
							// The default idle timeout is applied through SetPacketSize, and the
							// deadline is set to now plus GetPath() times eks.
							channel.SetPacketSize(this.GetDefaultChannelIdleTimeout());
							channel.SetPosition(IoUtil.UtcNowMillis() + channel.GetPath() * eks);
						}
					}
					catch (ArchiveException e) {
						this.cM(e);
					}

					if (channel != null) {
						this.OnChannelDataAvailable(channel);
					}

					return true;
				}

			case 93: {
					// SSH_MSG_CHANNEL_WINDOW_ADJUST
					channel = this.GetChannelFromPacket(packet, false);
					if (channel != null) {
						// The bytes to add follow the recipient id.
						this.OnChannelWindowAdjust(channel, packet.ReadInt32());
					}

					return true;
				}

			case 94: {
					// SSH_MSG_CHANNEL_DATA
					if (this.ConnectionState != 4) {
						// Channel data that arrives before keys are established is queued.
						return false;
					}

					// Incoming data consumes the window and may trigger an adjust.
					channel = this.GetChannelFromPacket(packet, true);
					if (channel != null) {
						if (channel.GetPath() > 0) {
							channel.SetPosition(IoUtil.UtcNowMillis() + channel.GetPath() * eks);
						}

						// Routing: data already pending in the channel is appended through
						// SendBuffered; a window limit or end-of-line text routes through
						// SendDelimited; a suspended channel takes the packet itself; otherwise
						// OnChannelDataReceived gets it.
						if (channel.GetPendingBytes() > 0) {
							channel.SendBuffered(packet.ReadBlock());
						}
						else if (channel.GetWindow() > 0 || channel.GetCommand().Length > 0) {
							channel.SendDelimited(packet.ReadBlock());
						}
						else if (channel.Suspended) {
							channel.OnPacketReceived(packet);
						}
						else {
							this.OnChannelDataReceived(channel, packet);
						}
					}

					return true;
				}

			case 95: {
					// SSH_MSG_CHANNEL_EXTENDED_DATA
					channel = this.GetChannelFromPacket(packet, true);
					if (channel != null) {
						// Extended data consumes the window as well.
						this.OnChannelExtendedData(channel, packet);
					}

					return true;
				}

			case 96: {
					// SSH_MSG_CHANNEL_EOF
					channel = this.GetChannelFromPacket(packet, false);
					if (channel != null) {
						this.LogInfo("Reached end of data channel [" + channel.GetChannelData() + "].");
						this.OnChannelEof(channel);
					}

					return true;
				}

			case 97: {
					// SSH_MSG_CHANNEL_CLOSE
					channel = this.GetChannelFromPacket(packet, false);
					if (channel != null) {
						// FlushChannelData runs first, then the channel is removed by its local id
						// and OnChannelClosed is called.
						this.FlushChannelData(channel);
						this.ChannelTable.Remove(Convert.ToString(channel.GetLocalChannel()));

						this.LogInfo("SSH channel [" + channel.GetChannelData() + "] closed.");

						// Cleans up the other resources associated with the channel.
						this.OnChannelClosed(channel);
					}

					return true;
				}

			case 98: {
					// SSH_MSG_CHANNEL_REQUEST
					channel = this.GetChannelFromPacket(packet, true);
					// Channel requests also consume the window; for an unknown channel under
					// ignoreInvalidPackets, the request is dropped.
					if (channel == null) {
						return true;
					}

					string requestType = packet.ReadString();
					bool wantReply = packet.ReadBool();
					bool[] handled = new bool[1];
					bool keepAlive = StringHelper.sj(requestType, "keepalive@openssh.com");

					if (this.puttyCompatible && StringHelper.sj(requestType, "winadj@putty.projects.tartarus.org")) {
						// PuTTY's winadj request disables byte-count renegotiation until
						// ResetState, and it gets a failure reply when one is wanted, since
						// handled stays false.
						this.keyRenegotiationThreshold = 0L;
					}
					else if (keepAlive) {
						handled[0] = true;
					}
					else {
						this.OnChannelRequest(channel, requestType, packet, handled);
					}

					if (wantReply) {
						PacketBuffer reply;
						if (handled[0]) {
							reply = CreatePacket((byte)99);
						}
						else {
							reply = CreatePacket((byte)100);
						}

						reply.WriteInt32(channel.GetRemoteChannel());
						// The reply goes out through the channel's own SendPacket.
						channel.SendPacket(reply);
					}

					if (handled[0] && !keepAlive) {
						this.OnUnhandledChannelRequest(channel, requestType, packet);
					}

					return true;
				}

			default:
				// Other types return false and are queued.
				return false;
			}
		}

		/// <summary>
		/// Processes the packets that were queued while the key exchange was running.
		/// </summary>
		private void ProcessQueuedPackets() {
			// Replays queued packets in order and stops at the first one that ProcessMessage does
			// not handle, unless its type is 82; the finally block removes that head packet too.
			lock (this.P) {
				while (packetQueue.Count > 0) {
					try {
						PacketBuffer packet = (PacketBuffer)packetQueue[0];
						if (!ProcessMessage(packet) && GetMessageType(packet) != 82) {
							return;
						}
					}
					finally {
						packetQueue.RemoveAt(0);
					}
				}
			}
		}

		protected internal void EnableCompression() {
			// Starts both directions of compression with fresh state, then feeds the bytes held in
			// pendingReceiveBuffer back through OnDataReceived so they are read with the
			// decompressor in place.
			this.decompressor = new MessageInflater();

			// Buffer for the decompressed data.
			this.decompressBuffer = new byte[65536];

			this.decompressorStarted = false;

			this.compressor = new ZlibDeflater();

			// Buffer for the compressed data.
			this.compressBuffer = new byte[65536];

			this.compressorStarted = false;

			if (this.pendingReceiveBuffer.Length() > 0) {

				OnDataReceived(pendingReceiveBuffer.ToArray(), false);

				pendingReceiveBuffer.ResetCapacity();
			}
			this.fV(true);
		}

		/// <summary>
		/// Encrypts the 4-byte packet length with the chacha20 length key. When an output buffer is given the
		/// result is copied into it and 0 is returned, otherwise the resulting length is returned.
		/// </summary>
		private int CryptPacketLength(byte[] data, int offset, byte[] nonce, byte[] output, int outputOffset, bool decrypting) {

			byte[] lengthBytes;
			CryptoFacade cipher;
			int result;

			// Refused when ByteConstants.ekf is set. A new chacha20 instance, keyed with the
			// length key for the direction and the given nonce, transforms the 4 length bytes, and
			// the same encrypt call serves decryption. With an output array the bytes are copied
			// and 0 is returned; otherwise the resulting integer is returned.
			if (ByteConstants.ekf) {
				throw new ArchiveException("Chacha is not supported in FIPS compliance mode.");
			}

			lengthBytes = StringHelper.yV(data, offset, 4);
			cipher = new CryptoFacade();

			cipher.InitSymmetric("chacha20", decrypting ? this.decryptLengthKey : this.encryptLengthKey, nonce, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);

			lengthBytes = cipher.EncryptSymmetricBlocks(lengthBytes, 0, 4, true);

			if (output != null) {
				IoUtil.CopyRange(lengthBytes, 0, output, outputOffset, 4);
				result = 0;
			}
			else {
				// Return the packet length as an integer.
				result = StringHelper.yG(lengthBytes, 0, 4);
			}

			return result;
		}

		/// <summary>
		/// Rejects a received packet length that is too small to hold a packet or larger than the receive window allows.
		/// </summary>
		private void CheckPacketLength(int length) {
			// The upper limit is the larger of maxWindowSize and 65536; with a maxWindowSize of
			// 32768, a length of 70000 fails, and any length under 5 fails.
			int limit = Math.Max(this.maxWindowSize, 65536);
			if (length < 5 || length > limit) {
				throw new ArchiveException(1015, "Invalid packet length: " + length + ".");
			}
		}

		/// <summary>
		/// Appends received data to the input buffer.
		/// </summary>
		private void AppendInput(byte[] data, int offset, int count) {

			try {
				// A copy past the end of inBuffer surfaces as 1015 with the original exception
				// attached, and inRead advances only after a successful copy.
				IoUtil.CopyRange(data, offset, this.inBuffer, this.inRead, count);
			}
			catch (Exception e) {
				string message = "Packet processing failed: " + ArchiveException.A(e);

				throw new ArchiveException(e, 1015, message);
			}

			inRead += count;

			return;
		}

		/// <summary> Decrypts the part of the input buffer that has been received but not yet decrypted.
		/// </summary>
		private void DecryptAvailable() {

			if (IsInboundAead()) {
				// AEAD packets are decrypted only once all inPacketLength bytes have arrived.
				if (inRead >= inPacketLength) {

					try {

						// Cipher id 15 needs the body length, inPacketLength minus 4 and minus 16,
						// to be a multiple of 16.
						if (decryptCipher.GetAlgorithmId() == 15 && (inPacketLength - 4 - 16) % 16 != 0) {
							throw new ArchiveException(1014, "Invalid packet.");
						}

						// The length is the additional authenticated data.
						byte[] lengthBytes = new byte[4];
						IoUtil.CopyRange(inBuffer, 0, lengthBytes, 0, lengthBytes.Length);

						this.decryptCipher.SetSymmetricIvChecked(this.outboundIv, 16, lengthBytes, true);


						// Decrypts from offset 4 over what has been read but not yet decrypted,
						// and writes the result back after the length field.
						byte[] plain = decryptCipher.FinalizeSymmetricDecrypt(inBuffer, 4, inRead - inDecrypted - 4, true);

						IoUtil.CopyRange(plain, 0, inBuffer, inDecrypted + 4, plain.Length);

						IncrementCounter(this.outboundIv);

						inDecrypted += plain.Length;

					}
					catch (Exception e) {
						string message = "Packet decryption failed: " + ArchiveException.A(e);
						throw new ArchiveException(1015, message);
					}
				}
			}
			else if (decryptCipher != null && !decryptCipher.IsUnset()) {
				// Find the highest whole block available.
				int available = (inRead - inDecrypted) / this.decryptBlockSize * this.decryptBlockSize;

				// Only whole blocks are decrypted: with inRead 45, inDecrypted 16 and a block size
				// of 16, 16 more bytes are decrypted and 13 wait for more data.
				if (available > 0) {
					try {
						inDecrypted += ProcessCipherBlocks(outboundIv, inBuffer, inDecrypted, available, inBuffer, inDecrypted, true);
					}
					catch (Exception e) {
						string message = "Packet decryption failed: " + ArchiveException.A(e);
						throw new ArchiveException(1015, message);
					}
				}
			}

			return;
		}

		/// <summary> Processes received bytes: reads, decrypts and verifies packets, decompresses them
		/// and hands complete packets to the message processing.
		/// </summary>
		public override void OnDataReceived(byte[] data, bool flag) {


			try {
				if (logDebug) {
					this.LogDebug("Received " + data.Length + " bytes:\r\n" + this.ToHex(data));
					this.LogDebug("Parameters:\r\n  SingleLineMode:  " + mr() + "\r\n  ProcessState:    " + inState + "\r\n  InRead:          " + inRead + "\r\n  InDecrypted:     " + inDecrypted + "\r\n  InPacketLength:  " + inPacketLength + "\r\n  BlockSize:       " + this.decryptBlockSize + "\r\n  InMacLength:     " + inMacLength + "\r\n  InMacIndex:      " + inMacIndex + "\r\n");
				}

				// Returns at once when mr() is true.
				if (mr()) {
					return;
				}

				int remaining = data.Length;
				int offset = 0;
				// Bytes are consumed across as many packets as this chunk holds, and the state
				// fields persist, so a packet can span several calls.
				while (remaining > 0) {
					int count = 0;

					if (inState == 0) {
						// Start of a new packet.
						inPacketLength = inRead = inDecrypted = inMacIndex = 0;

						// With encrypt-then-MAC the length is sent in the clear and is part of the MAC.
						if (this.inEtm) {
							// For encrypt-then-MAC, the HMAC is started with the sequence number
							// before any packet byte, since the length bytes that follow are part
							// of the MAC input.
							if (this.inMac != null) {
								this.inMac.TryCompleteOperation();

								byte[] sequence = StringHelper.wA(inSequence);

								inMac.AppendKeyedHashData(sequence, false);
							}

							inState = 4;
						}
						else {
							inState = 1;
						}
					}

					if (inState == 4) {
						// Read the plain packet length.
						count = Math.Min(4 - inRead, remaining);

						// The 4 plain length bytes go to the MAC and the buffer; inDecrypted
						// advances as well, because these bytes need no decryption.
						if (inUmac != null) {
							inUmac.UpdateMacRange(data, offset, count);

							IoUtil.CopyRange(data, offset, inBuffer, inRead, count);
						}
						else if (this.inMac != null) {
							this.inMac.AppendKeyedHashDataRange(data, offset, count, false);

							IoUtil.CopyRange(data, offset, inBuffer, inRead, count);
						}

						inRead += count;
						inDecrypted += count;
						remaining -= count;
						offset += count;

						if (inRead < 4) {
							continue;
						}

						// The length field plus 4 gives inPacketLength; a field of 60 means 64
						// bytes, length included, before the MAC.
						inPacketLength = StringHelper.su(inBuffer, 0) + 4;

						if (logDebug) {
							this.LogDebug("ETM Header Read(" + inRead + ") bytes, Packet Length: " + inPacketLength);
						}

						CheckPacketLength(inPacketLength);

						// inBuffer is replaced by an array of exactly inPacketLength bytes, with
						// the length bytes copied over.
						byte[] resized = new byte[inPacketLength];
						IoUtil.CopyRange(inBuffer, 0, resized, 0, 4);

						inBuffer = resized;

						inState = 2;
					}

					if (inState == 1) {
						// AEAD: read the 4 length bytes. Cipher id 16 decrypts them with
						// CryptPacketLength, other AEAD ciphers read them as they are, and 20 is
						// added for the length field and the trailing 16 bytes.
						if (IsInboundAead()) {
							count = Math.Min(remaining, 4 - inRead);

							AppendInput(data, offset, count);

							offset += count;
							remaining -= count;

							if (inRead < 4) {
								continue;
							}

							if (decryptCipher.GetAlgorithmId() == 16) {
								inPacketLength = 4 + CryptPacketLength(inBuffer, 0, outboundIv, null, 0, true) + 16;
							}
							else {
								inPacketLength = 4 + StringHelper.yG(inBuffer, 0, 4) + 16;
							}
						}
						else {
							// Keep reading into the buffer until a full block is available.
							count = Math.Min(remaining, this.decryptBlockSize - inRead);

							// Otherwise a whole block is read first so the length can be
							// decrypted, and the rest of that block is decrypted at the same time.
							AppendInput(data, offset, count);

							offset += count;
							remaining -= count;

							if (inRead < this.decryptBlockSize) {
								continue;
							}

							if (decryptCipher != null) {
								DecryptAvailable();
							}

							// As in the encrypt-then-MAC path, 4 is added so the length covers its
							// own field.
							inPacketLength = StringHelper.su(inBuffer, 0) + 4;
						}

						if (logDebug) {
							this.LogDebug("Header Read(" + inRead + ") bytes, Decrypted(" + inDecrypted + ") bytes:\r\n" + this.ToHexDump(inBuffer, 0, inRead) + "\r\nPacket Length: " + inPacketLength);

						}

						CheckPacketLength(inPacketLength);

						// Grow the buffer if the packet does not fit.
						if (inPacketLength > inBuffer.Length) {
							// The buffer grows when the announced packet exceeds it, keeping what
							// has been read.
							byte[] resized = new byte[inPacketLength];
							IoUtil.CopyRange(inBuffer, 0, resized, 0, inRead);
							inBuffer = resized;
						}

						inState = 2;
					}

					if (inState == 2) {
						// Read the packet body.
						count = Math.Min(remaining, inPacketLength - inRead);

						// With encrypt-then-MAC, the encrypted body is fed to the MAC as it
						// arrives, before decryption.
						if (inEtm) {
							if (inUmac != null) {
								inUmac.UpdateMacRange(data, offset, count);
							}
							else if (this.inMac != null) {
								inMac.AppendKeyedHashDataRange(data, offset, count, false);
							}
						}

						// Decryption runs on every arrival, so only whole blocks are processed
						// until the rest comes in.
						AppendInput(data, offset, count);

						if (this.decryptCipher != null) {
							DecryptAvailable();
						}

						offset += count;
						remaining -= count;
						if (logDebug) {
							this.LogDebug("Body Read(" + inRead + ") bytes, Decrypted(" + inDecrypted + ") bytes:\r\n" + this.ToHexDump(inBuffer, 0, inRead));

						}

						// Check if we have read the whole packet.
						if (inRead < inPacketLength) {
							continue;
						}

						inState = 3;
					}

					// Read the MAC.
					if (inMacLength > 0) {
						// MAC bytes follow the packet, and the loop continues until inMacLength
						// bytes are collected.
						count = Math.Min(remaining, inMacLength - inMacIndex);

						IoUtil.CopyRange(data, offset, inMacBuffer, inMacIndex, count);

						inMacIndex += count;
						offset += count;
						remaining -= count;
					}

					if (inMacIndex < inMacLength) {
						continue;
					}

					if (inUmac != null) {
						if (!this.inEtm) {
							// Without encrypt-then-MAC, the UMAC covers the decrypted packet; the
							// sequence number encoded by StringHelper.yr follows in both modes.
							inUmac.UpdateMacRange(inBuffer, 0, inPacketLength);
						}

						inUmac.UpdateMacWithBytes(StringHelper.yr(inSequence));
						byte[] tag = inUmac.GetMacTag();

						if (!ByteBuffer.ContentEquals(tag, inMacBuffer)) {
							string message = "SSH packet verification failed: UMAC mismatch (sequence number " + inSequence + ").";
							throw new ArchiveException(1015, message);
						}
					}
					else if (inMac != null) {
						if (!this.inEtm) {
							// Without encrypt-then-MAC, the HMAC starts here over the sequence
							// number and the decrypted packet; with it, the HMAC already holds the
							// sequence number, the length and the ciphertext.
							inMac.TryCompleteOperation();

							byte[] sequence = StringHelper.wA(inSequence);

							inMac.AppendKeyedHashData(sequence, false);

							inMac.AppendKeyedHashDataRange(inBuffer, 0, inPacketLength, false);
						}

						// An empty final append completes the HMAC, and only the first inMacLength
						// bytes are compared, so truncated tags such as the -96 names verify.
						inMac.AppendKeyedHashData(ByteConstants.DefaultKey, true);
						byte[] expected = this.inMac.GetKeyedHashResult();

						for (int i = 0; i < inMacLength; i++) {
							if (expected[i] != inMacBuffer[i]) {
								string message = "SSH packet verification failed: HMAC mismatch (sequence number " + inSequence + ").";
								throw new ArchiveException(1015, message);
							}
						}
					}

					// Update sequence number locally.
					inSequence++;

					// Remove the header and the padding.
					byte[] payload = StringHelper.yV(inBuffer, 5, inPacketLength - 5 - (inBuffer[4] & 0xff) - (IsInboundAead() ? 16 : 0));

					// The payload above runs from offset 5 to the end, minus the padding length
					// from byte 4 and, for AEAD, 16 more bytes; inPacketLength 32 with padding 6
					// gives 21 bytes.
					int payloadOffset = 0;

					if (decompressor != null) {
						if (!decompressorStarted) // first time using the decompressor.
						{
							// Validate the zlib stream header.
							string error = null;

							// The first decompressed packet starts with a 2-byte header that is
							// checked: low nibble 8, first byte at most 127, no dictionary flag,
							// and both bytes as a 16-bit number divisible by 31. For example, 88
							// and 9 pass: 88 & 15 is 8, and 88*256+9 is 22537, which is 31*727.
							int compressionMethod = payload[payloadOffset++] & 0xff;
							int headerFlags = payload[payloadOffset++] & 0xff;

							if ((compressionMethod & 0x0f) != 8) {
								error = "Unsupported compression algorithm, or stream is not in zlib format.";
							}
							else if (compressionMethod > 127) {
								error = "Unsupported LZ77 window size.";
							}
							else if ((headerFlags & 0x20) == 0x20) {
								error = "Dictionaries are not supported.";
							}
							else if (((compressionMethod << 8) + headerFlags) % 31 != 0) {
								error = "FCHECK value is incorrect.";
							}

							if (error != null) {
								throw new ArchiveException(1016, error);
							}


							decompressorStarted = true;
						}

						// Output is collected into decompressBuffer, which grows by 65536 bytes
						// when full, while decompressor.r() is positive; the payload then becomes
						// the bytes produced.
						decompressor.U(payload, payloadOffset, payload.Length - payloadOffset);

						int produced = 0;

						do {
							if (this.decompressBuffer.Length == produced) {
								byte[] larger = new byte[produced + 65536];
								IoUtil.CopyRange(this.decompressBuffer, 0, larger, 0, produced);
								this.decompressBuffer = larger;

							}

							produced += decompressor.r(this.decompressBuffer, produced, this.decompressBuffer.Length - produced);

						} while (decompressor.r() > 0);

						payload = StringHelper.yV(this.decompressBuffer, 0, produced);

					}

					// The next bytes start a new packet.
					inState = 0;

					PacketBuffer received = new PacketBuffer(payload);

					// The type byte is read off so handlers start at the first field;
					// ProcessMessage still reads the type through GetMessageType.
					received.ReadByte();

					// Log the packet if requested.
					LogPacket(received, false);

					// Queue the packet for a waiting reader if it was not handled.
					if (!ProcessMessage(received)) {
						// Unhandled packets are queued, and waiters are woken.
						this.packetQueue.Add(received);
					}

					SystemUtils.PulseAll(base.P);

					// Delayed compression starts after SSH_MSG_USERAUTH_SUCCESS; keep the remaining data until it is enabled.
					if (this.packetQueue.Count > 0 && ServerCompression.Equals("zlib@openssh.com") && GetMessageType(received) == 52) {
						// This branch requires the success packet to have been queued, not
						// handled; the held bytes are replayed by EnableCompression, which also
						// calls fV(true).
						if (remaining > 0) {
							this.pendingReceiveBuffer.AppendRange(data, offset, data.Length);
						}

						fV(false);

						return;
					}

					if (this.ConnectionState == 4) {
						// Received lengths count toward the threshold only in state 4. Crossing it
						// while no rekey or send is underway sets keyRenegotiating and sends this
						// side's KEXINIT; with the default 1073741824, the packet that brings the
						// total to that value starts it.
						this.bytesSinceKeyExchange += inPacketLength;

						if (this.bytesSinceKeyExchange >= keyRenegotiationThreshold && keyRenegotiationThreshold > 0 && !keyRenegotiating && !sendInProgress) {
							// Renegotiate the keys.
							keyRenegotiating = true;
							ConnectionState = 4;
							this.LogInfo("Key renegotiation threshold exceeded. Beginning key renegotiation.");
							this.SendAlgorithmList();
						}
					}
				}


				return;

			} catch (Exception e) {
				// Any failure goes to ct, wrapped as ArchiveException when needed, instead of
				// escaping to the caller.
				this.ct((e is ArchiveException) ? (ArchiveException)e : new ArchiveException(e));
			}



			return;
		}

		/// <summary>
		/// Returns true if the outgoing cipher authenticates the packets itself.
		/// </summary>
		private bool IsOutboundAead() {
			// True when a cipher is set and its IsNotAuthenticatedCipher() returns true; this
			// selects the AEAD framing when sending.
			bool aead = (this.encryptCipher != null) && this.encryptCipher.IsNotAuthenticatedCipher();

			return aead;
		}

		/// <summary>
		/// Returns true if the incoming cipher authenticates the packets itself.
		/// </summary>
		private bool IsInboundAead() {
			bool aead = (this.decryptCipher != null) && this.decryptCipher.IsNotAuthenticatedCipher();

			return aead;
		}

		/// <summary>
		/// See if the encryption is using AEAD Message Authentication.
		/// </summary>
		private bool IsAeadCipher(string cipherName) {
			// Name-based check used during negotiation and key derivation, before any cipher
			// object exists.
			bool aead = cipherName.Equals("aes128-gcm@openssh.com") || cipherName.Equals("aes256-gcm@openssh.com") || cipherName.Equals("chacha20-poly1305@openssh.com");

			return aead;
		}

		/// <summary>
		/// Masks the password and public keys.
		/// </summary>
		private byte[] MaskSensitiveData(byte[] data, int offset) {
			// Works on a copy and starts reading at offset, where the type byte sits.
			byte[] masked = new byte[data.Length];

			IoUtil.CopyRange(data, 0, masked, 0, masked.Length);

			PacketBuffer reader = new PacketBuffer(masked);
			reader.ReadBytes(offset);

			byte messageType = reader.ReadByte();
			int length;
			if (messageType == 50) // SSH_MSG_USERAUTH_REQUEST
			{
				// user name
				reader.ReadString();

				// service name
				reader.ReadString();

				// A request with nothing after the service name, or with a method other than
				// password, returns the original array unmasked.
				if (reader.RemainingCount() == 0) {
					return data;
				}

				// authentication method
				string method = reader.ReadString();
				if (!method.Equals("password")) {
					return data;
				}

				// whether the password is being changed
				reader.ReadBool();

				// The password's length prefix is read, and that many bytes after it become
				// asterisks; a 6-byte password turns into six of them.
				length = reader.ReadInt32();

				for (int i = 0; i < length; i++)
				{
					masked[reader.GetPosition() + i] = (byte)'*';
				}
			}
			else if (messageType == 31 || messageType == 33) {
				// For types 31 and 33, the first length-prefixed field, the host key, is
				// overwritten the same way.
				length = reader.ReadInt32();

				for (int i = 0; i < length; i++)
				{
					// host key
					masked[reader.GetPosition() + i] = (byte)'*';
				}
			}

			return masked;
		}

		/// <summary>
		/// Only log packet data if the tracing level is appropriate.
		/// </summary>
		private void LogPacket(PacketBuffer packet, bool outgoing) {
			// Logs only above level 1, and level 3 includes the bytes.
			if (this.logLevel > 1) {
				this.VQ(this.logLevel, DescribePacket(packet, outgoing, this.logLevel == 3), "Info");
			}
		}

		/// <summary>
		/// Logs the local or remote algorithm lists.
		/// </summary>
		private void LogAlgorithms(bool local, string[] keyExchange, string[] hostKeys, string[] ciphers, string[] macs, string[] compression) {
			// Local lists also get the signature list appended.
			if (this.logLevel >= 2) {
				string text = local ? "Local Algorithms: " : "Remote Algorithms: ";

				text += "\r\n    Key exchange algorithms: \r\n        " + StringHelper.sm(keyExchange, ",\r\n        ");
				text += "\r\n    Server host key algorithms: \r\n        " + StringHelper.sm(hostKeys, ",\r\n        ");
				text += "\r\n    Encryption algorithms: \r\n        " + StringHelper.sm(ciphers, ",\r\n        ");
				text += "\r\n    MAC algorithms: \r\n        " + StringHelper.sm(macs, ",\r\n        ");
				text += "\r\n    Compression algorithms: \r\n        " + StringHelper.sm(compression, ",\r\n        ");

				if (local) {
					string[] signatures = StringHelper.OF(GetSignatureList(), ",");
					text += "\r\n    Public key signature algorithms: \r\n        " + StringHelper.sm(signatures, ",\r\n        ");
				}

				this.LogMessage(2, text);
			}
		}

		/// <summary>
		/// Creates a log statement describing the packet.
		/// </summary>
		private string DescribePacket(PacketBuffer packet, bool outgoing, bool showBytes) {
			TextBuilder builder = new TextBuilder();
			// Outgoing buffers carry the type at offset 5, after the frame header; received
			// payloads carry it at 0.
			int offset = outgoing ? 5 : 0;

			byte[] bytes = packet.GetBuffer();

			// Mask the password of SSH_MSG_USERAUTH_REQUEST.
			if (this.fk() && bytes[offset] == 50)
			{
				// Passwords in SSH_MSG_USERAUTH_REQUEST are masked when fk() is true, and host
				// keys in types 31 and 33 when MaskPublicKeys is set.
				bytes = MaskSensitiveData(bytes, offset);
			}

			// Mask the public keys if requested.
			if (this.MaskPublicKeys && (bytes[offset] == 31 || bytes[offset] == 33)) {
				bytes = MaskSensitiveData(bytes, offset);
			}

			string name = "Unknown";
			switch (bytes[offset]) {
			case 1: name = "SSH_MSG_DISCONNECT"; break;
			case 2: name = "SSH_MSG_IGNORE"; break;
			case 3: name = "SSH_MSG_UNIMPLEMENTED"; break;
			case 4: name = "SSH_MSG_DEBUG"; break;
			case 5: name = "SSH_MSG_SERVICE_REQUEST"; break;
			case 6: name = "SSH_MSG_SERVICE_ACCEPT"; break;
			case 7: name = "SSH_MSG_EXT_INFO"; break;
			case 20: name = "SSH_MSG_KEXINIT"; break;
			case 21: name = "SSH_MSG_NEWKEYS"; break;
			case 30: name = "SSH_MSG_KEXDH_INIT"; break;
			case 31: name = "SSH_MSG_KEXDH_REPLY"; break;
			case 32: name = "SSH_MSG_KEX_DH_GEX_INIT"; break;
			case 33: name = "SSH_MSG_KEX_DH_GEX_REPLY"; break;
			case 34: name = "SSH_MSG_KEX_DH_GEX_REQUEST"; break;
			case 50: name = "SSH_MSG_USERAUTH_REQUEST"; break;
			case 51: name = "SSH_MSG_USERAUTH_FAILURE"; break;
			case 52: name = "SSH_MSG_USERAUTH_SUCCESS"; break;
			case 53: name = "SSH_MSG_USERAUTH_BANNER"; break;
			case 60: name = "SSH_MSG_USERAUTH_PK_OK (or SSH_MSG_USERAUTH_INFO_REQUEST)"; break;
			case 61: name = "SSH_MSG_USERAUTH_INFO_RESPONSE"; break;
			case 63: name = "SSH_MSG_USERAUTH_GSSAPI_EXCHANGE_COMPLETE"; break;
			case 64: name = "SSH_MSG_USERAUTH_GSSAPI_ERROR"; break;
			case 65: name = "SSH_MSG_USERAUTH_GSSAPI_ERRTOK"; break;
			case 66: name = "SSH_MSG_USERAUTH_GSSAPI_MIC"; break;
			case 80: name = "SSH_MSG_GLOBAL_REQUEST"; break;
			case 81: name = "SSH_MSG_REQUEST_SUCCESS"; break;
			case 82: name = "SSH_MSG_REQUEST_FAILURE"; break;
			case 90: name = "SSH_MSG_CHANNEL_OPEN"; break;
			case 91: name = "SSH_MSG_CHANNEL_OPEN_CONFIRMATION"; break;
			case 92: name = "SSH_MSG_CHANNEL_OPEN_FAILURE"; break;
			case 93: name = "SSH_MSG_CHANNEL_WINDOW_ADJUST"; break;
			case 94: name = "SSH_MSG_CHANNEL_DATA"; break;
			case 95: name = "SSH_MSG_CHANNEL_EXTENDED_DATA"; break;
			case 96: name = "SSH_MSG_CHANNEL_EOF"; break;
			case 97: name = "SSH_MSG_CHANNEL_CLOSE"; break;
			case 98: name = "SSH_MSG_CHANNEL_REQUEST"; break;
			case 99: name = "SSH_MSG_CHANNEL_SUCCESS"; break;
			case 100: name = "SSH_MSG_CHANNEL_FAILURE"; break;
			}

			// Use the GSSAPI key exchange names when a GSSAPI key exchange is negotiated.
			if (this.KeyExchangeAlgorithm.Length > 0 && AlgorithmRegistry.IsGssKex(this.KeyExchangeAlgorithm)) {
				// For GSS exchanges, types 30 to 34 and 40 to 41 take their GSS names.
				switch (bytes[offset]) {
				case 30: name = "SSH_MSG_KEXGSS_INIT"; break;
				case 31: name = "SSH_MSG_KEXGSS_CONTINUE"; break;
				case 32: name = "SSH_MSG_KEXGSS_COMPLETE"; break;
				case 33: name = "SSH_MSG_KEXGSS_HOSTKEY"; break;
				case 34: name = "SSH_MSG_KEXGSS_ERROR"; break;
				case 40: name = "SSH_MSG_KEXGSS_GROUPREQ"; break;
				case 41: name = "SSH_MSG_KEXGSS_GROUP"; break;
				}
			}

			// Don't show the bytes of channel data unless channel data logging is enabled.
			if (bytes[offset] == 94 && !this.logChannelData) {
				showBytes = false;
			}

			// Pads the type number to three characters: type 5 gets two spaces, 50 gets one, 100
			// gets none.
			string padding = bytes[offset] >= 100 ? "" : bytes[offset] >= 10 ? " " : "  ";

			builder.U(
				"[SSH] %s packet type (%d)%s%s.", new object[] { outgoing ? "Outgoing" : "Incoming", bytes[offset],
				padding, name });

			// Show the packet data if we need to.
			if (showBytes) {
				builder.q("\r\n");

				// Bytes are dumped from the type byte onward.
				builder.W(bytes, offset, bytes.Length - offset);
			}

			string description = builder.E();

			return description;
		}

		/// <summary> Logs debug information when debug logging is enabled.
		/// </summary>
		private void LogDebug(string message) {
			// Adds a trailing CRLF when it is missing and sends the line to OnDebugOutput,
			// bypassing the level-based log.
			if (logDebug) {
				if (!message.EndsWith("\r\n", StringComparison.Ordinal)) {
					message += "\r\n";
				}



				this.OnDebugOutput("[Debug] " + message);

			}

		}

		/// <summary>
		/// Convert a byte array into a string of hex characters.
		/// </summary>
		private string ToHex(byte[] data) {
			string hex = ToHexDump(data, 0, data.Length);

			return hex;
		}

		/// <summary>
		/// Convert a range of a byte array into lines of 16 hex values.
		/// </summary>
		private string ToHexDump(byte[] data, int offset, int length) {
			TextBuilder2 builder = new TextBuilder2();

			int index = offset;
			// The end is clamped to the array length, and 16 values go on each line; 20 bytes give
			// one line of 16 and one of 4.
			int end = Math.Min(data.Length, offset + length);
			while (index < end) {
				for (int column = 0; column < 16 && index < end; column++) {
					builder.byu(StringHelper.yk(data[index], 1, true));
					builder.byu(" ");

					index++;
				}

				builder.byu("\r\n");
			}

			string text = builder.d();

			return text;
		}

		/// <summary> Logs SSH informational data at level 1.
		/// </summary>
		public void LogInfo(string message) {
			this.LogMessage(1, message);

		}

		/// <summary>
		/// Logs SSH informational data at the given level and passes it to the debug output.
		/// </summary>
		public void LogMessage(int level, string message) {
			// Written to the log only when level is within logLevel, but always passed to
			// OnDebugOutput.
			this.LogIfEnabled(level, message, "Info");

			OnDebugOutput(message);

		}

		/// <summary> Logs an SSH warning at level 1.
		/// </summary>
		public void LogWarning(string message) {
			// Unlike LogMessage, the text is not passed to OnDebugOutput.
			this.LogIfEnabled(1, message, "Info");

		}

		/// <summary> Logs the message when the level is within the current logging level.
		/// </summary>
		public void LogIfEnabled(int level, string message, string category) {
			if (level <= this.logLevel) {
				this.VQ(level, message, category);

			}
		}

		protected internal static bool IsX509Algorithm(string algorithm) {
			bool isX509;

			// False when StringHelper.yC(algorithm) is true; otherwise true only for the two
			// x509v3 names.
			if (StringHelper.yC(algorithm)) {
				isX509 = false;
			}
			else {
				isX509 = StringHelper.sj(algorithm, "x509v3-sign-rsa") || StringHelper.sj(algorithm, "x509v3-sign-dss");
			}

			return isX509;
		}

		public override void OnSessionClosed(int code, string message) {
			base.OnSessionClosed(code, message);
			// Session end resets the keepalive count and returns ConnectionState to 0, so unforced
			// sends wait again until a new exchange reaches state 4.
			this.keepAliveCount = 0;
			this.ConnectionState = 0;
		}

		public override void OnSessionError(int code, string message) {
			base.OnSessionError(code, message);
			// Errors reset only the keepalive count.
			this.keepAliveCount = 0;
		}

		public override void OnSocketClosed() {
			// Flushes pending bytes and clears bit 4 on each channel through
			// ResumeBlockedChannels(1).
			this.ResumeBlockedChannels(1);
		}

		/// <summary>
		/// This method should be overriden to notify the app when the end of a channel's data is reached
		/// </summary>
		protected internal virtual void OnChannelEof(SshChannel channel) {

		}

		/// <summary>
		/// Called for SSH_MSG_CHANNEL_EXTENDED_DATA after the window has been charged; it does
		/// nothing by default.
		/// </summary>
		protected internal virtual void OnChannelExtendedData(SshChannel channel, PacketBuffer packet) {

		}

		/// <summary>
		/// This method should be overriden to notify the app when data can be written
		/// </summary>
		protected internal virtual void OnChannelDataAvailable(SshChannel channel) {

		}

		/// <summary>
		/// Written once at the start of the outgoing compressed stream, before the first packet's
		/// deflated data.
		/// </summary>
		private static byte[] zlibHeader = new byte[] { 120, 156 };
	}

	
}
