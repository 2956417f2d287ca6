/*
 * Runs the SSH transport and connection layers over the FtpStateBase socket: version lines are
 * swapped, KEXINIT lists negotiated, the exchange hash and session keys derived, and SendPacket
 * then compresses, pads, MACs and encrypts each outgoing payload while ProcessReceivedData
 * reverses those steps as bytes arrive. Every decoded payload goes to HandleMessage, and what it
 * declines is queued in receivedPackets for WaitForPacket and WaitForReply. kexState is 1 after
 * the peer's KEXINIT, must be 3 when NEWKEYS arrives and becomes 4 once keys are active;
 * subclasses fill in the abstract exchange steps. Sending and waiting coordinate through the dxr
 * lock.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace ConnectionProperties
{
	internal abstract class SshSession : FtpStateBase
	{
		/// <summary>
		/// The BigNumber overload of SendKexValue is the one InitDhGroup and SetDhPrivateValue call
		/// with a newly made public value; the byte[] overloads are not called by the methods here.
		/// </summary>
		public abstract void SendKexValue(BigNumber value);

		public abstract void ReceiveKexValue(BigNumber value);

		public abstract void SendKexValue(byte[] value);

		public abstract void ReceiveKexValue(byte[] value);

		public abstract void OnLocalVersionSet(string version);

		public abstract void OnRemoteVersionReceived(string version);

		public abstract string GetDisplayName();

		/// <summary>
		/// SendKexInit passes its KEXINIT bytes from offset 5 onward and ProcessKexInit passes the
		/// peer's whole payload; ComputeExchangeHash later reads localKexPayload and
		/// remoteKexPayload, which ResetCipherState clears to null.
		/// </summary>
		public abstract void SetLocalKexPayload(byte[] payload);

		public abstract void SetRemoteKexPayload(byte[] payload);

		/// <summary>
		/// ComputeExchangeHash and ComputeExchangeHashFallback call this before hashing. For
		/// non-curve algorithms ComputeExchangeHash swallows an exception from it and switches to
		/// computing the secret itself from dhPrivateValue and dhPrime; for curve algorithms and in
		/// the fallback the exception propagates.
		/// </summary>
		public abstract void PrepareExchange();

		/// <summary>
		/// HandleMessage calls SendLocalKeys right after ActivateKeys when NEWKEYS arrives and
		/// sendLocalKeysAfterRemoteKeys is set; ActivateKeys is only reached while kexState is 3.
		/// </summary>
		protected internal abstract void SendLocalKeys();

		protected internal abstract void ActivateKeys();

		/// <summary>
		/// NegotiateAlgorithm turns a null result into error 1003 listing the peer's algorithms.
		/// FindFirstMatch is a static helper that keeps the first list's order.
		/// </summary>
		protected internal abstract string PickCommonAlgorithm(string[] localAlgorithms, string[] remoteAlgorithms);

		protected internal abstract void OnChannelClosed(DataChannel2 channel);

		/// <summary>
		/// Fallback for SSH_MSG_CHANNEL_DATA when the channel has no requested length, packet
		/// limit, delimiter or suspension.
		/// </summary>
		protected internal abstract void OnChannelRequest(DataChannel2 channel, ByteBuffer message);

		/// <summary>
		/// HandleChannelOpen passes a fresh one-element array, so an implementation that never sets
		/// accept[0] rejects the open with a CHANNEL_OPEN_FAILURE.
		/// </summary>
		protected internal abstract void ApproveChannelOpen(string channelId, string channelType, byte[] data, bool[] accept);

		protected internal abstract void OnChannelOpened(DataChannel2 channel);

		/// <summary>
		/// success[0] starts false. Setting it true makes HandleMessage answer with
		/// SSH_MSG_CHANNEL_SUCCESS instead of CHANNEL_FAILURE when a reply is wanted, and then call
		/// OnChannelRequestUnhandled with the same request.
		/// </summary>
		protected internal abstract void HandleChannelRequest(DataChannel2 channel, string requestType, ByteBuffer message, bool[] success);

		protected internal abstract void OnChannelRequestUnhandled(DataChannel2 channel, string requestType, ByteBuffer message);

		/// <summary>
		/// LogMessage and WriteDebug both end here; LogMessage calls it whatever the log level.
		/// </summary>
		protected internal abstract void WriteDebugLog(string text);

		/// <summary>
		/// Computes if the string is matched by any of the comma separated patterns.
		/// </summary>
		public static bool MatchesAnyPattern(string text, string patterns)
		{
			// The pattern list is split on commas and each entry is tried in order through
			// FileMaskMatcher.G; the first hit returns true and no hit returns false.
			// SetLocalVersion and ExchangeVersions pass versionPattern here.
			string[] patternList = StringUtil.m(patterns, ",", true);
			int index = 0;
			while (index < patternList.Length)
			{
				bool matched = FileMaskMatcher.G(text, patternList[index]);
				if (matched)
				{
					return true;
				}
				index++;
			}
			return false;
		}

		/// <summary>
		/// Payloads HandleMessage returned false for, in arrival order. WaitForPacket and
		/// ProcessQueuedPackets always take index 0, so held packets are consumed in the order they
		/// came in.
		/// </summary>
		private NodeList receivedPackets = new NodeList();
		/// <summary>
		/// Exposed as FailOnBadSSHVersion; when false, ExchangeVersions reports a non-matching
		/// remote version through Tc and carries on.
		/// </summary>
		protected internal bool failOnBadSshVersion = true;
		protected internal string localVersion = null;
		protected internal string keyExchangeAlgorithm = "";
		protected internal string serverHostKeyAlgorithm = "";
		/// <summary>
		/// Open channels keyed by the decimal string of the local channel id, e.g. "7".
		/// CreateChannel and HandleChannelOpen add entries, the CHANNEL_CLOSE handler removes them,
		/// and ResetCipherState clears the table.
		/// </summary>
		protected internal Hashtable channels = new Hashtable();
		/// <summary>
		/// The free-id search begins here: if the channel that last got this id has closed, the id
		/// is reused at once; otherwise the next free id above it, modulo GetMaxChannelCount, is
		/// taken and stored back.
		/// </summary>
		protected internal int lastChannelId = 0;
		/// <summary>
		/// 1048576 bytes by default. It sizes the windows of locally opened channels, is the target
		/// of SendWindowAdjust and, with 65536 as a floor, the largest packet CheckPacketLength
		/// accepts.
		/// </summary>
		private int maxWindowSize = 1048576;
		private int maxPacketSize = 32768;
		/// <summary>
		/// Key exchange progress: this class sets 0 in SendKexInit, 1 after the peer's KEXINIT,
		/// expects 3 on NEWKEYS and sets 4 when keys are active; the values in between come from
		/// subclasses. Only 4 lets SendPacket send outside a key exchange.
		/// </summary>
		protected internal int kexState = 0;
		protected internal bool sendLocalKeysAfterRemoteKeys = false;
		protected internal bool algorithmMismatch = false;
		/// <summary>
		/// 1073741824 bytes; bytesSinceKex adds outgoing packet totals in SendPacket and incoming
		/// packet lengths in ProcessReceivedData while kexState is 4. Zero or a negative value
		/// stops ProcessReceivedData from starting a rekey.
		/// </summary>
		private long keyRenegotiationThreshold = 1073741824L;
		private long bytesSinceKex = 0;
		private bool logDebug = false;
		private bool puttyCompatible = true;
		private bool openSshCompatible = true;
		private string[] keyExchangeAlgorithms = AlgorithmNames.kcm;
		private string[] publicKeyAlgorithms = AlgorithmNames.Y;
		private string[] encryptionAlgorithms = AlgorithmNames.kco;
		private string[] macAlgorithms = AlgorithmNames.kcq;
		private string[] compressionAlgorithms = AlgorithmNames.kcp;
		private CertificateEntry localKey = null;
		protected internal BigNumber dhPrime = null;
		protected internal BigNumber dhGenerator = null;
		protected internal BigNumber dhPrivateValue = null;
		protected internal BigNumber sharedSecret = null;
		protected internal BigNumber localPublicValue = null;
		protected internal BigNumber remotePublicValue = null;
		protected internal BigNumber dhWorkValue = null;
		protected internal int dhPreferredBits = 2048;
		protected internal int dhMinBits = 1024;
		protected internal int dhMaxBits = 8192;
		protected internal bool dhFixedGroup = false;
		protected internal RsaCipher exchangeHashAlgorithm = null;
		protected internal byte[] exchangeHash = null;
		protected internal byte[] sessionId = null;
		protected internal string hashLocalVersion = "";
		protected internal string hashRemoteVersion = "";
		protected internal byte[] localKexPayload = null;
		protected internal byte[] remoteKexPayload = null;
		protected internal byte[] serverHostKeyBlob = null;
		/// <summary>
		/// Set by the one SendPacket call that owns the output path, from before the pending-output
		/// flush until the packet is handed on; other senders and WaitUntilIdle loop on EP() while
		/// it is set.
		/// </summary>
		private bool sendingLocked = false;
		/// <summary>
		/// True while WaitForReply is looking for a reply; WaitUntilIdle waits for it to clear.
		/// </summary>
		private bool waitingForReply = false;
		protected internal bool inWaitLoop = false;
		protected internal string clientCipherName = null;
		protected internal byte[] encryptionKeyClientToServer = null;
		protected internal byte[] initialIvClientToServer = null;
		protected internal string clientMacName = null;
		protected internal byte[] integrityKeyClientToServer = null;
		protected internal byte[] inNonce = null;
		protected internal byte[] outNonce = null;
		public string clientCompressionName = null;
		protected internal string serverCipherName = null;
		protected internal byte[] encryptionKeyServerToClient = null;
		protected internal byte[] initialIvServerToClient = null;
		protected internal string serverMacName = null;
		protected internal byte[] integrityKeyServerToClient = null;
		protected internal EcKeyPair ecdhKeyPair = null;
		protected internal byte[] ecdhClientValue = EmptyBytes.f;
		protected internal byte[] ecdhServerValue = EmptyBytes.f;
		public string serverCompressionName = null;
		private RsaCipher outCipher = null;
		private RsaCipher inCipher = null;
		private byte[] outHeaderKey = null;
		private byte[] inHeaderKey = null;
		private int outBlockSize = 0;
		private int inBlockSize = 0;
		/// <summary>
		/// Receive buffer for the packet being assembled; ProcessReceivedData swaps in an array of
		/// exactly the packet length when a packet is larger, and always under encrypt-then-MAC.
		/// </summary>
		private byte[] inBuffer = new byte[65536];
		/// <summary>
		/// Receive state: 0 starts a packet, 4 reads the clear 4-byte length under
		/// encrypt-then-MAC, 1 reads the first block or the AEAD length, 2 reads the body, 3 means
		/// the body is complete and only MAC bytes remain.
		/// </summary>
		private int inState = 0;
		private int inPacketLength = 0;
		/// <summary>
		/// inRead counts bytes of the current packet copied into inBuffer; inDecrypted counts how
		/// many of them are already plaintext, so DecryptReceived always resumes at inDecrypted.
		/// </summary>
		private int inRead = 0;
		private int inDecrypted = 0;
		private RsaCipher outHmac = null;
		private RsaCipher outUmac = null;
		private RsaCipher inHmac = null;
		private RsaCipher inUmac = null;
		private bool outEncryptThenMac = false;
		private bool inEncryptThenMac = false;
		private int outMacLength = 0;
		private int inMacLength = 0;
		/// <summary>
		/// Received MAC bytes, filled across calls up to inMacLength with inMacIndex as the fill
		/// position.
		/// </summary>
		private byte[] inMac = EmptyBytes.f;
		private int inMacIndex = 0;
		/// <summary>
		/// Per-direction packet counters fed to the MACs and to the chacha20 nonces. Apart from
		/// ResetCipherState, they are reset to 0 only when new keys are set up after strict kex was
		/// negotiated.
		/// </summary>
		private int outSequence = 0;
		private int inSequence = 0;
		private Deflater2 deflater = null;
		private byte[] deflateBuffer = EmptyBytes.f;
		private bool deflateHeaderWritten = false;
		private Inflater inflater = null;
		private byte[] inflateBuffer = EmptyBytes.f;
		private bool inflateHeaderRead = false;
		private bool expectRawSignature = false;
		private bool useBugCompatibleHmac = false;
		protected internal bool rekeyRequested = false;
		protected internal int completedKexCount = 0;
		protected internal bool channelsAllowed = false;
		private bool sendEofBeforeClose = true;
		private bool ignoreInvalidPackets = false;
		private int keepAliveInterval = 0;
		private int keepAliveCountMax = 5;
		protected internal long nextKeepAliveTicks = 0;
		protected internal int keepAliveMissed = 0;
		private bool keepAliveInProgress = false;
		private int maxChannelCount = 1024;
		private int defaultChannelIdleTimeout = 0;
		/// <summary>
		/// Byte length of the shared secret when ComputeExchangeHash computes it itself; only this
		/// length, not the secret, then goes into the hash buffer and into DeriveKeyFips.
		/// </summary>
		private int sharedSecretLength = 0;
		private bool logChannelData = true;
		private bool logSftpFileData = false;
		private int logLevel = 1;
		/// <summary>
		/// UseStrictKeyExchange setting. 0 leaves the strict-kex marker out of the first KEXINIT
		/// and any other value adds it. When the peer lacks it, 2 refuses chacha20-poly1305 and the
		/// listed etm MACs, 3 refuses the peer outright, and 1 only logs.
		/// </summary>
		private int strictKexMode = 1;
		private bool allowUnsafe = false;
		/// <summary>
		/// pendingOutput holds bytes the socket would not take (error 135) and is sent before the
		/// next packet; pendingInput holds received bytes parked while delayed compression is being
		/// switched on.
		/// </summary>
		private ByteBuffer2 pendingOutput = new ByteBuffer2();
		private ByteBuffer2 pendingInput = new ByteBuffer2();
		/// <summary>
		/// Comma-separated list that both the local version and the remote version line must match;
		/// settable through SSHVersionPattern.
		/// </summary>
		private string versionPattern = "*SSH-1.99-*,*SSH-2.0-*";
		protected internal string remoteSignatureAlgorithms = "";
		protected internal string[] signatureAlgorithms = AlgorithmNames.R;
		protected internal bool remoteSupportsExtInfo = false;
		protected internal bool remoteSupportsStrictKex = false;
		protected internal bool sendExtInfo = true;
		protected internal bool preferServerSigAlgs = true;
		protected internal bool maskPublicKeys = true;
		private NodeList additionalHostKeys = new NodeList();

		/// <summary>
		/// InitializeFields runs before OnSessionStart so the hook sees default settings.
		/// </summary>
		public SshSession(object owner, Socket socket, object state) : base(owner, socket, state)
		{
			InitializeFields();
			OnSessionStart();
		}

		/// <summary>
		/// Puts negotiated and per-connection state back to defaults; ResetConnection calls it
		/// after the base reset. strictKexMode, versionPattern, allowUnsafe, logChannelData,
		/// logSftpFileData, maskPublicKeys, sendExtInfo, preferServerSigAlgs and additionalHostKeys
		/// keep their configured values.
		/// </summary>
		private void InitializeFields()
		{
			receivedPackets = new NodeList();
			failOnBadSshVersion = true;
			localVersion = null;
			keyExchangeAlgorithm = "";
			serverHostKeyAlgorithm = "";
			channels = new Hashtable();
			lastChannelId = 0;
			maxWindowSize = 1048576;
			maxPacketSize = 32768;
			kexState = 0;
			sendLocalKeysAfterRemoteKeys = false;
			algorithmMismatch = false;
			keyRenegotiationThreshold = 1073741824L;
			bytesSinceKex = 0;
			logDebug = false;
			puttyCompatible = true;
			openSshCompatible = true;
			keyExchangeAlgorithms = AlgorithmNames.kcm;
			publicKeyAlgorithms = AlgorithmNames.Y;
			encryptionAlgorithms = AlgorithmNames.kco;
			macAlgorithms = AlgorithmNames.kcq;
			compressionAlgorithms = AlgorithmNames.kcp;
			signatureAlgorithms = AlgorithmNames.R;
			localKey = null;
			dhPrime = null;
			dhGenerator = null;
			dhPrivateValue = null;
			sharedSecret = null;
			localPublicValue = null;
			remotePublicValue = null;
			dhWorkValue = null;
			dhPreferredBits = 2048;
			dhMinBits = 1024;
			dhMaxBits = 8192;
			dhFixedGroup = false;
			exchangeHashAlgorithm = null;
			exchangeHash = null;
			sessionId = null;
			hashLocalVersion = "";
			hashRemoteVersion = "";
			localKexPayload = null;
			remoteKexPayload = null;
			serverHostKeyBlob = null;
			sendingLocked = false;
			waitingForReply = false;
			inWaitLoop = false;
			clientCipherName = null;
			encryptionKeyClientToServer = null;
			initialIvClientToServer = null;
			clientMacName = null;
			integrityKeyClientToServer = null;
			inNonce = null;
			outNonce = null;
			clientCompressionName = null;
			serverCipherName = null;
			encryptionKeyServerToClient = null;
			initialIvServerToClient = null;
			ecdhClientValue = EmptyBytes.f;
			ecdhServerValue = EmptyBytes.f;
			serverMacName = null;
			integrityKeyServerToClient = null;
			serverCompressionName = null;
			outCipher = null;
			outHeaderKey = null;
			outBlockSize = 0;
			inCipher = null;
			inHeaderKey = null;
			inBlockSize = 0;
			inBuffer = new byte[65536];
			inState = 0;
			inPacketLength = 0;
			inRead = 0;
			inDecrypted = 0;
			outHmac = null;
			inHmac = null;
			outEncryptThenMac = false;
			inEncryptThenMac = false;
			outMacLength = 0;
			inMacLength = 0;
			inMac = EmptyBytes.f;
			inMacIndex = 0;
			outSequence = 0;
			inSequence = 0;
			deflater = null;
			deflateBuffer = EmptyBytes.f;
			deflateHeaderWritten = false;
			inflater = null;
			inflateBuffer = EmptyBytes.f;
			inflateHeaderRead = false;
			expectRawSignature = false;
			useBugCompatibleHmac = false;
			rekeyRequested = false;
			completedKexCount = 0;
			sendEofBeforeClose = true;
			ignoreInvalidPackets = false;
			r(false);
			Uj(65536);
			nW(false);
			aU(true);
			TR(60);
			nextKeepAliveTicks = 0;
			keepAliveInterval = 0;
			keepAliveCountMax = 5;
			keepAliveMissed = 0;
			keepAliveInProgress = false;
			maxChannelCount = 1024;
			defaultChannelIdleTimeout = 0;
			logLevel = 1;
			channelsAllowed = false;
		}

		/// <summary>
		/// If set to a value greater than 0, the server is pinged with the specified
		/// frequency in seconds. This keeps the SSH connection alive even if
		/// there is no activity for an extended period of time.
		/// </summary>
		public int GetKeepAliveInterval()
		{
			// Seconds, per the summary; CheckKeepAlive and HandleMessage add interval * 1000 to
			// ArrayUtil.a() to set nextKeepAliveTicks, and 0 keeps CheckChannelTimeouts from
			// calling CheckKeepAlive at all.
			int interval = keepAliveInterval;
			return interval;
		}

		/// <summary>
		/// The maximum number of keep alive pings that are sent, or 0 for no limit.
		/// </summary>
		public int GetKeepAliveCountMax()
		{
			// Zero or less removes the limit: CheckKeepAlive then keeps sending requests however
			// many go unanswered.
			int count = keepAliveCountMax;
			return count;
		}

		public string GetPeerName()
		{
			string name = cx();
			return name;
		}

		public int GetReadyByteCount()
		{
			int count = hP();
			return count;
		}

		public override int GetLogLevel()
		{
			int level = logLevel;
			return level;
		}

		public bool IsLogSftpFileDataEnabled()
		{
			bool enabled = logSftpFileData;
			return enabled;
		}

		/// <summary>
		/// Comma-separated list of possible compression algorithms.
		/// </summary>
		public string GetCompressionAlgorithmList()
		{
			// Joins the array from the matching getter with commas; the six list getters differ
			// only in which getter they use.
			string list = StringUtil.so(",", GetCompressionAlgorithms());
			return list;
		}

		/// <summary>
		/// Comma-separated list of encryption algorithms, in order of preference.
		/// </summary>
		public string GetEncryptionAlgorithmList()
		{
			string list = StringUtil.so(",", GetEncryptionAlgorithms());
			return list;
		}

		/// <summary>
		/// Comma-separated list of possible key exchange algorithms.
		/// </summary>
		public string GetKeyExchangeAlgorithmList()
		{
			string list = StringUtil.so(",", GetKeyExchangeAlgorithms());
			return list;
		}

		/// <summary>
		/// Comma-separated list of supported message authentication code algorithms.
		/// </summary>
		public string GetMacAlgorithmList()
		{
			string list = StringUtil.so(",", GetMacAlgorithms());
			return list;
		}

		/// <summary>
		/// Comma-separated list of acceptable public key algorithms.
		/// </summary>
		public string GetPublicKeyAlgorithmList()
		{
			string list = StringUtil.so(",", GetPublicKeyAlgorithms());
			return list;
		}

		/// <summary>
		/// Comma-separated list of public key signature algorithms.
		/// </summary>
		public string GetSignatureAlgorithmList()
		{
			string list = StringUtil.so(",", GetSignatureAlgorithms());
			return list;
		}

		/// <summary>
		/// Returns the stored field as it is; the other five array getters pass their field through
		/// an AlgorithmNames helper first.
		/// </summary>
		public string[] GetCompressionAlgorithms()
		{
			string[] algorithms = compressionAlgorithms;
			return algorithms;
		}

		public string[] GetEncryptionAlgorithms()
		{
			string[] algorithms = AlgorithmNames.Q(encryptionAlgorithms);
			return algorithms;
		}

		public string[] GetKeyExchangeAlgorithms()
		{
			string[] algorithms = AlgorithmNames.S(keyExchangeAlgorithms);
			return algorithms;
		}

		public string[] GetMacAlgorithms()
		{
			string[] algorithms = AlgorithmNames.B(macAlgorithms);
			return algorithms;
		}

		public string[] GetPublicKeyAlgorithms()
		{
			string[] algorithms = AlgorithmNames.a(publicKeyAlgorithms);
			return algorithms;
		}

		public string[] GetSignatureAlgorithms()
		{
			string[] algorithms = AlgorithmNames.H(signatureAlgorithms);
			return algorithms;
		}

		/// <summary>
		/// The current local key.
		/// </summary>
		public CertificateEntry GetLocalKey()
		{
			CertificateEntry key = localKey;
			return key;
		}

		/// <summary>
		/// The local SSH version string.
		/// </summary>
		public string GetLocalVersion()
		{
			string version = localVersion;
			return version;
		}

		/// <summary>
		/// The collection of SSH channels that are currently open.
		/// </summary>
		public Hashtable GetChannels()
		{
			Hashtable openChannels = channels;
			return openChannels;
		}

		/// <summary>
		/// The maximum SSH packet length we should send.
		/// </summary>
		public int GetMaxPacketSize()
		{
			int size = maxPacketSize;
			return size;
		}

		/// <summary>
		/// The maximum SSH window size we should send.
		/// </summary>
		public int GetMaxWindowSize()
		{
			int size = maxWindowSize;
			return size;
		}

		public bool IsOpenSshCompatible()
		{
			bool compatible = openSshCompatible;
			return compatible;
		}

		public bool IsSendingLocked()
		{
			bool locked = sendingLocked;
			return locked;
		}

		public int GetMaxChannelCount()
		{
			int count = maxChannelCount;
			return count;
		}

		public int GetDefaultChannelIdleTimeout()
		{
			int timeout = defaultChannelIdleTimeout;
			return timeout;
		}

		public bool IsUnsafeAllowed()
		{
			bool allowed = allowUnsafe;
			return allowed;
		}

		public bool IsStrictKexNegotiated()
		{
			bool negotiated = remoteSupportsStrictKex;
			return negotiated;
		}

		public void SetMaxPacketSize(int size)
		{
			maxPacketSize = size;
		}

		public void SetKeepAliveInterval(int interval)
		{
			keepAliveInterval = interval;
		}

		public void SetKeepAliveCountMax(int count)
		{
			keepAliveCountMax = count;
		}

		public void SetHostName(string host)
		{
			nf(host);
		}

		public void SetChannelBufferSize(int size)
		{
			Uo(size);
		}

		public override void SetLogLevel(int level)
		{
			logLevel = level;
		}

		public void SetLogChannelData(bool enabled)
		{
			logChannelData = enabled;
		}

		public void SetAllowUnsafe(bool allowed)
		{
			allowUnsafe = allowed;
		}

		public void SetStrictKexMode(int mode)
		{
			strictKexMode = mode;
		}

		public void SetCompressionAlgorithms(string list)
		{
			// Splits on commas and hands the array to the overload, which stores it through the
			// matching AlgorithmNames helper; all six string setters follow this pattern.
			this.SetCompressionAlgorithms(StringUtil.m(list, ",", true));
		}

		public void SetEncryptionAlgorithms(string list)
		{
			SetEncryptionAlgorithms(StringUtil.m(list, ",", true));
		}

		public void SetKeyExchangeAlgorithms(string list)
		{
			this.SetKeyExchangeAlgorithms(StringUtil.m(list, ",", true));
		}

		public void SetMacAlgorithms(string list)
		{
			SetMacAlgorithms(StringUtil.m(list, ",", true));
		}

		public void SetPublicKeyAlgorithms(string list)
		{
			this.SetPublicKeyAlgorithms(StringUtil.m(list, ",", true));
		}

		public void SetSignatureAlgorithms(string list)
		{
			SetSignatureAlgorithms(StringUtil.m(list, ",", true));
		}

		public void SetCompressionAlgorithms(string[] algorithms)
		{
			compressionAlgorithms = AlgorithmNames.p(algorithms);
		}

		public void SetEncryptionAlgorithms(string[] algorithms)
		{
			encryptionAlgorithms = AlgorithmNames.Q(algorithms);
		}

		public void SetKeyExchangeAlgorithms(string[] algorithms)
		{
			keyExchangeAlgorithms = AlgorithmNames.S(algorithms);
		}

		public void SetMacAlgorithms(string[] algorithms)
		{
			macAlgorithms = AlgorithmNames.B(algorithms);
		}

		public void SetPublicKeyAlgorithms(string[] algorithms)
		{
			publicKeyAlgorithms = AlgorithmNames.a(algorithms);
		}

		public void SetSignatureAlgorithms(string[] algorithms)
		{
			signatureAlgorithms = AlgorithmNames.H(algorithms);
		}

		public void SetPreferServerSigAlgs(bool prefer)
		{
			preferServerSigAlgs = prefer;
		}

		public void SetMaskPublicKeys(bool mask)
		{
			maskPublicKeys = mask;
		}

		/// <summary>
		/// Sets the local key; it must contain a private key.
		/// </summary>
		public void SetLocalKey(CertificateEntry key)
		{
			// null passes the check and clears the key; any other key must satisfy key.Qt(), the
			// same test GetLocalKeyType uses to decide whether a usable private key exists, or
			// error 223 is thrown.
			bool hasPrivateKey = key == null || key.Qt();
			if (!hasPrivateKey)
			{
				throw new EdiException(223, "SSHCert must have a private key.");
			}
			localKey = key;
		}

		public void SetAdditionalHostKeys(NodeList keys)
		{
			// SelectHostKeyBlob searches these after localKey, in list order, when choosing a host
			// key for a negotiated algorithm.
			additionalHostKeys = (NodeList) keys.Clone();
		}

		public void ClearAdditionalHostKeys()
		{
			additionalHostKeys.Clear();
		}

		/// <summary>
		/// Sets the local SSH version string.
		/// </summary>
		public void SetLocalVersion(string version)
		{
			// Checked against versionPattern, the same list used for the remote line, so a custom
			// SSHVersionPattern also limits what may be set here; on a mismatch localVersion keeps
			// its previous value.
			bool matched = MatchesAnyPattern(version, versionPattern);
			if (!matched)
			{
				string message = "Unrecognized remote SSH version string format: " + version;
				throw new EdiException(1002, message);
			}
			localVersion = version;
		}

		public bool IsRekeyRequested()
		{
			bool requested = rekeyRequested;
			return requested;
		}

		public override void ResetConnection()
		{
			// Base state is reset first, then every field InitializeFields covers.
			base.ResetConnection();
			InitializeFields();
		}

		internal override void OnTimerTick(int ticks)
		{
			// Each timer tick also runs the keep-alive and idle-channel checks.
			base.OnTimerTick(ticks);
			CheckChannelTimeouts();
		}

		protected internal void CheckChannelTimeouts()
		{
			// Nothing is checked until key exchange has finished (kexState 4) and cq() holds.
			if (!IsKexDone() || !cq())
			{
				return;
			}

			// An interval of 0 disables keep-alives entirely.
			if (GetKeepAliveInterval() > 0)
			{
				lock (dxr)
				{
					CheckKeepAlive();
				}
			}

			lock (dxr)
			{
				// A channel has expired when its timeout (stored through SetWindowSize, set from
				// DefaultChannelIdleTimeout when a peer opens it) is positive, its GetPosition
				// deadline is set and ArrayUtil.a() is past it. Matches are gathered first and
				// closed in a second loop, so FinishChannel never runs while the dictionary
				// enumerator is live.
				IEnumerator keys = CollectionUtil.H((IDictionary) channels);
				NodeList expired = new NodeList();
				long now = ArrayUtil.a();
				while (keys.MoveNext())
				{
					DataChannel2 channel = (DataChannel2) CollectionUtil.G((IDictionary) channels, keys.Current);
					if (channel != null && channel.GetWindowSize() > 0 && channel.GetPosition() > 0 && now > channel.GetPosition())
					{
						expired.Add(channel);
					}
				}

				int index = 0;
				while (index < expired.Count)
				{
					// A failure closing one channel goes to Tc and the loop still closes the rest.
					try
					{
						FinishChannel((DataChannel2) expired[index]);
					}
					catch (EdiException ex)
					{
						Tc(ex);
					}

					index++;
				}
			}
		}

		/// <summary>
		/// Sends a keep-alive request to the server. It does not block until a response is received.
		/// </summary>
		public void SendKeepAliveRequest(bool wantReply)
		{
			// Type 80 is SSH_MSG_GLOBAL_REQUEST. SendMessage waits until key exchange is finished,
			// so a keep-alive never goes out in the middle of one.
			ByteBuffer message = CreateMessage(80);
			message.Tr("keepalive@openssh.com");
			message.S(wantReply);
			SendMessage(message);
		}

		protected internal void CheckKeepAlive()
		{
			// Runs at most once per interval and never re-entrantly. Example with interval 60 and
			// count max 5: each due call moves the deadline 60000 ahead and raises
			// keepAliveMissed; calls one to five send a request, the sixth finds 6 > 5, logs error
			// 1039 and calls G(false, false). Any received packet resets keepAliveMissed to 0 in
			// HandleMessage.
			bool skip = keepAliveInProgress || ArrayUtil.a() <= nextKeepAliveTicks;
			if (!skip)
			{
				nextKeepAliveTicks = ArrayUtil.a() + GetKeepAliveInterval() * 1000;
				keepAliveInProgress = true;
				keepAliveMissed++;
				try
				{
					skip = GetKeepAliveCountMax() <= 0 || keepAliveMissed <= GetKeepAliveCountMax();
					if (!skip)
					{
						L(1039, "SSH keep alive limit reached.");
						G(false, false);
					}
					else
					{
						SendKeepAliveRequest(true);
					}
				}
				catch (Exception ex)
				{
					// Send failures are logged through L rather than thrown, so a timer tick never
					// fails because of a keep-alive.
					L(EdiException.D(ex), EdiException.G(ex));
				}
				finally
				{
					keepAliveInProgress = false;
				}
			}
		}

		/// <summary>
		/// Handles configuration settings by name. In each branch, when config.l() is true the
		/// current value comes back as text; otherwise a value is read with config.i(), G(), a(),
		/// F() or t() to match the field's type and stored, and "" is returned. Names no branch
		/// accepts go to base.ApplyConfiguration.
		/// </summary>
		protected internal override string ApplyConfiguration(ChannelRequest config)
		{
			if (config.u("X"))
			{
				if (config.l())
				{
					return GetDhPrivateHex();
				}
				// "X" exposes the Diffie-Hellman private value as hex; setting it also sends the
				// derived public value through SendKexValue, so dhGenerator and dhPrime must
				// already be set.
				SetDhPrivateHex(config.i());
			}
			else if (config.u("SendLocalKeysAfterRemoteKeys"))
			{
				if (config.l())
				{
					return "" + IsSendLocalKeysAfterRemoteKeys();
				}
				// Only the flag changes; it matters at the next NEWKEYS.
				SetSendLocalKeysAfterRemote(config.G());
			}
			else if (config.u("FailOnBadSSHVersion"))
			{
				if (config.l())
				{
					return "" + failOnBadSshVersion;
				}
				failOnBadSshVersion = config.G();
			}
			else if (config.u("SSHVersion"))
			{
				if (config.l())
				{
					return GetLocalVersion();
				}
				SetLocalVersion(config.i());
			}
			else if (config.u("KeyRenegotiationThreshold"))
			{
				if (config.l())
				{
					return "" + GetKeyRenegotiationThreshold();
				}
				// A threshold of 0 or less turns off rekeying triggered by received traffic.
				SetKeyRenegotiationThreshold(config.F());
			}
			else if (config.u("MaxWindowSize"))
			{
				if (config.l())
				{
					return "" + maxWindowSize;
				}
				maxWindowSize = config.a();
			}
			else if (config.u("MaxPacketSize"))
			{
				if (config.l())
				{
					return "" + maxPacketSize;
				}
				// MaxPacketSize caps channel data chunks through ComputeChunkSize and is the
				// packet size offered for locally opened channels.
				maxPacketSize = config.a();
			}
			else if (config.u("SSHKeyRenegotiate") && config.l())
			{
				// SSHKeyRenegotiate acts only when config.l() is true: it starts a key exchange,
				// blocks until kexState is 4 and returns "". With config.l() false the name
				// matches no branch and ends in base.ApplyConfiguration, as SSHHostIP,
				// ChannelDataEOLFound and NegotiatedStrictKex do.
				BeginKeyExchange();
			}
			else if (config.u("SSHEncryptionAlgorithms"))
			{
				if (config.l())
				{
					return GetEncryptionAlgorithmList();
				}
				SetEncryptionAlgorithms(config.i());
			}
			else if (config.u("SSHMacAlgorithms"))
			{
				if (config.l())
				{
					return GetMacAlgorithmList();
				}
				SetMacAlgorithms(config.i());
			}
			else if (config.u("SSHCompressionAlgorithms"))
			{
				if (config.l())
				{
					return GetCompressionAlgorithmList();
				}
				SetCompressionAlgorithms(config.i());
			}
			else if (config.u("SSHKeyExchangeAlgorithms"))
			{
				if (config.l())
				{
					return GetKeyExchangeAlgorithmList();
				}
				SetKeyExchangeAlgorithms(config.i());
			}
			else if (config.u("SSHPublicKeyAlgorithms"))
			{
				if (config.l())
				{
					return GetPublicKeyAlgorithmList();
				}
				SetPublicKeyAlgorithms(config.i());
			}
			else if (config.u("PuttyCompatible"))
			{
				if (config.l())
				{
					return "" + puttyCompatible;
				}
				puttyCompatible = config.G();
			}
			else if (config.u("OpenSSHCompatible"))
			{
				if (config.l())
				{
					return "" + openSshCompatible;
				}
				openSshCompatible = config.G();
			}
			else if (config.u("LogSSHPackets"))
			{
				if (config.l())
				{
					// LogSSHPackets reads true above level 1. Setting it true jumps to level 3,
					// which includes packet bytes; false lowers the level to at most 1, e.g. 3
					// becomes 1 while 0 stays 0.
					return "" + (logLevel > 1);
				}
				if (config.G())
				{
					logLevel = 3;
				}
				else
				{
					logLevel = logLevel < 1 ? logLevel : 1;
				}
			}
			else if (config.u("LogSSHPacketsBytes"))
			{
				if (config.l())
				{
					return "" + (logLevel > 2);
				}
				// LogSSHPacketsBytes reads true only at level 3; false caps the level at 2,
				// keeping packet names but dropping their bytes.
				if (config.G())
				{
					logLevel = 3;
				}
				else
				{
					logLevel = logLevel < 2 ? logLevel : 2;
				}
			}
			else if (config.u("LogSFTPPackets"))
			{
				if (config.l())
				{
					// LogSFTPPackets shares logLevel with LogSSHPackets, so changing one changes
					// what the other reports.
					return "" + (logLevel > 1);
				}
				if (config.G())
				{
					logLevel = 3;
				}
				else
				{
					logLevel = logLevel < 1 ? logLevel : 1;
				}
			}
			else if (config.u("LogSFTPFileData"))
			{
				if (config.l())
				{
					return "" + logSftpFileData;
				}
				logSftpFileData = config.G();
			}
			else if (config.u("LogDebug"))
			{
				if (config.l())
				{
					return "" + logDebug;
				}
				logDebug = config.G();
			}
			else if (config.u("ExpectRawSignature"))
			{
				if (config.l())
				{
					return "" + expectRawSignature;
				}
				expectRawSignature = config.G();
			}
			else if (config.u("UseBugCompatibleHMAC"))
			{
				if (config.l())
				{
					return "" + useBugCompatibleHmac;
				}
				useBugCompatibleHmac = config.G();
			}
			else if (config.u("SSHHostIP") && config.l())
			{
				// Read-only; a set with config.l() false falls through to base.ApplyConfiguration.
				return hy();
			}
			else if (config.u("SendEOFBeforeCloseChannel"))
			{
				if (config.l())
				{
					return "" + sendEofBeforeClose;
				}
				sendEofBeforeClose = config.G();
			}
			else if (config.u("IgnoreInvalidPackets"))
			{
				if (config.l())
				{
					return "" + ignoreInvalidPackets;
				}
				ignoreInvalidPackets = config.G();
			}
			else if (config.u("SSHKeepAliveInterval"))
			{
				if (config.l())
				{
					return "" + keepAliveInterval;
				}
				keepAliveInterval = config.a();
			}
			else if (config.u("SSHKeepAliveCountMax"))
			{
				if (config.l())
				{
					return "" + keepAliveCountMax;
				}
				keepAliveCountMax = config.a();
			}
			else if (config.u("MaxChannelCount"))
			{
				if (config.l())
				{
					return "" + maxChannelCount;
				}
				maxChannelCount = config.a();
			}
			else if (config.u("DefaultChannelIdleTimeout"))
			{
				if (config.l())
				{
					return "" + defaultChannelIdleTimeout;
				}
				defaultChannelIdleTimeout = config.a();
			}
			else if (config.u("LogLevel"))
			{
				if (config.l())
				{
					return "" + logLevel;
				}
				logLevel = config.a();
			}
			else if (config.u("AcceptData") && !StringUtil.Gp(config.D()))
			{
				// Channel settings need config.D() to name a channel; with no name they fall
				// through to the base class, and an unknown id makes GetChannel throw 1021.
				if (config.l())
				{
					return "" + GetChannel(config.D()).IsReadable();
				}
				GetChannel(config.D()).SetReadable(config.G());
			}
			else if (config.u("SSHVersionPattern"))
			{
				if (config.l())
				{
					return versionPattern;
				}
				// The new pattern applies to the next SetLocalVersion call and the next
				// ExchangeVersions check.
				versionPattern = config.t();
			}
			else if (config.u("MaxChannelDataLength") && !StringUtil.Gp(config.D()))
			{
				if (config.l())
				{
					return "" + GetChannel(config.D()).GetPacketLimit();
				}
				GetChannel(config.D()).SetPacketLimit(config.a());
			}
			else if (config.u("ChannelDataEOL") && !StringUtil.Gp(config.D()))
			{
				if (config.l())
				{
					return GetChannel(config.D()).GetDelimiter();
				}
				GetChannel(config.D()).SetDelimiter(config.i());
			}
			else if (config.u("ChannelDataEOLFound") && !StringUtil.Gp(config.D()) && config.l())
			{
				return "" + GetChannel(config.D()).IsDelimiterFound();
			}
			else if (config.u("UseStrictKeyExchange"))
			{
				if (config.l())
				{
					return "" + strictKexMode;
				}
				// Takes effect only in a first key exchange: SendKexInit and ProcessKexInit
				// consult strictKexMode only while completedKexCount is 0.
				strictKexMode = config.a();
			}
			else if (config.u("NegotiatedStrictKex") && config.l())
			{
				return "" + IsStrictKexNegotiated();
			}
			else if (config.u("MaskPublicKeys"))
			{
				if (config.l())
				{
					return maskPublicKeys ? "True" : "False";
				}
				maskPublicKeys = config.G();
			}
			else
			{
				return base.ApplyConfiguration(config);
			}

			return "";
		}

		public string BytesToString(byte[] data)
		{
			string text = ChannelRequestFormats.DecodeString(data);
			return text;
		}

		public byte[] StringToBytes(string text)
		{
			byte[] data = ChannelRequestFormats.EncodeString(text);
			return data;
		}

		public static ByteBuffer CreateMessage(byte type)
		{
			// Outgoing buffers carry the message type at offset 5: SendPacket copies the payload
			// from offset 5, SendKexInit stores message bytes from 5 as the KEXINIT payload, and
			// DescribePacket reads the type there for outgoing packets.
			ByteBuffer message = ChannelRequestFormats.CreateBytePacket(type);
			return message;
		}

		/// <summary>
		/// Hook called once from the constructor after the fields are set.
		/// </summary>
		protected internal virtual void OnSessionStart()
		{
		}

		protected internal void SendMessage(ByteBuffer message)
		{
			SendMessage(message, false);
		}

		protected internal void SendMessage(ByteBuffer message, bool duringKex)
		{
			// duringKex true lets key-exchange messages through while kexState is below 4;
			// everything else waits for the exchange to finish.
			SendPacket(message, duringKex, false);
		}

		protected internal virtual bool IsKexDone()
		{
			// Virtual so subclasses can change the test; SendPacket, CheckChannelTimeouts and
			// GetChannelFromMessage use it.
			bool done = kexState == 4;
			return done;
		}

		protected internal void SendPacket(ByteBuffer packet, bool duringKex, bool nonBlocking)
		{
			byte[] output;
			int length, total, padding;

			// Under dxr: loop on EP() until no other send holds sendingLocked and, unless
			// duringKex, until kexState is 4 with no rekey pending; nonBlocking callers get error
			// 1133 instead of waiting. Claiming sendingLocked before leaving the lock reserves the
			// output path for this packet.
			lock (dxr)
			{
				while (sendingLocked)
				{
					EP();
				}

				if (!duringKex)
				{
					while (!IsKexDone() || rekeyRequested)
					{
						if (nonBlocking)
						{
							throw new EdiException(1133, "would block, reason: key reExchange");
						}
						EP();
					}
				}

				sendingLocked = true;
			}

			try
			{
				// Bytes left over from an earlier would-block go out first so the stream stays in
				// order; if that fails the flag is released before rethrowing.
				FlushPendingOutput(nonBlocking);
			}
			catch (EdiException ex)
			{
				sendingLocked = false;
				throw ex;
			}

			LogPacket(packet, true);
			output = null;
			// length starts as packet.N(), which includes the 5 reserved header bytes because the
			// payload is copied from offset 5 up to it; with compression it becomes 5 + compressed
			// size.
			length = packet.N();
			total = 0;
			padding = 0;
			try
			{
				// If compression is on, compress the payload first.
				if (deflater != null)
				{
					int compressed = 0;
					// The stream header goes out only once per compression context, ahead of the
					// first compressed payload.
					if (!deflateHeaderWritten)
					{
						ArrayUtil.xL(zlibHeader, 0, deflateBuffer, 0, zlibHeader.Length);
						compressed += zlibHeader.Length;
						deflateHeaderWritten = true;
					}

					// The payload after the 5 reserved bytes is compressed in pieces of at most
					// 65530 bytes, e.g. 70000 bytes become 65530 then 4470. deflateBuffer grows by
					// 65536 whenever it is full, and each piece loops until the deflater reports
					// idle before WriteStored adds its part.
					byte[] raw = packet.r();
					int offset = 5;
					int chunk = 0;
					while (offset < length)
					{
						deflater.Reset();
						chunk = length - offset < 65530 ? length - offset : 65530;
						deflater.SetInput(raw, offset, chunk);
						do
						{
							if (deflateBuffer.Length == compressed)
							{
								byte[] grown = new byte[compressed + 65536];
								ArrayUtil.xL(deflateBuffer, 0, grown, 0, compressed);
								deflateBuffer = grown;
							}

							deflater.Finish();
							compressed += deflater.Encode(deflateBuffer, compressed, deflateBuffer.Length - compressed);
						}
						while (!((CoderBase) deflater).IsIdle());
						compressed += deflater.WriteStored(deflateBuffer, compressed, deflateBuffer.Length - compressed);
						offset += chunk;
					}

					length = 5 + compressed;
				}

				// AEAD framing: the 4 length bytes stay outside the encrypted body and a 16-byte
				// tag follows it. The length field holds total - 4 - 16, which is the
				// padding-length byte, payload and padding; padding = total - length - 16 is
				// whatever room StringUtil.sw leaves.
				if (IsOutAead())
				{
					total = 4 + StringUtil.sw(Math.Max(length + 4, 16), outBlockSize) + 16;
					padding = total - length - 16;
					output = new byte[total];
					StringUtil.w(total - 4 - 16, output, 0, 4);
					output[4] = (byte) padding;
					if (deflater != null)
					{
						ArrayUtil.xL(deflateBuffer, 0, output, 5, length - 5);
					}
					else
					{
						packet.t(5, length - 5, output, 5);
					}

					// RsaCipher.H is given the padding area, which starts right after the payload.
					RsaCipher.H(output, total - padding - 16, padding);
					try
					{
						// When outCipher.a() is 16 the length field is transformed separately by
						// CryptPacketLength with outHeaderKey; when it is 15 the body must be a
						// whole number of 16-byte blocks or the packet is refused with 1014.
						if (outCipher.a() == 16)
						{
							CryptPacketLength(output, 0, outNonce, output, 0, false);
						}

						if (outCipher.a() == 15 && ((total - 4 - 16) % 16) != 0)
						{
							throw new EdiException(1014, "Invalid packet.");
						}

						// The length bytes as they now stand go to outCipher.y with outNonce, then
						// bytes 4 to total-16 are processed by outCipher.e and copied back.
						// outNonce advances once per packet, which DecryptReceived mirrors on the
						// other side.
						byte[] header = new byte[4];
						ArrayUtil.xL(output, 0, header, 0, 4);
						outCipher.y(outNonce, 16, header, true);
						byte[] encrypted = outCipher.e(output, 4, total - 4 - 16, true);
						ArrayUtil.xL(encrypted, 0, output, 4, encrypted.Length);
						IncrementCounter(outNonce);
					}
					catch (Exception ex)
					{
						string message = "Packet encryption failed: " + EdiException.G(ex);
						throw new EdiException(1014, message);
					}
				}
				else
				{
					// Under encrypt-then-MAC the length field stays in clear, so only the part
					// after it is sized: sw(max(length - 4 + 4, 12), block) + 4. Otherwise the
					// whole packet is sized with sw(max(length + 4, 16), block). In both cases
					// padding is then total - length.
					if (outEncryptThenMac)
					{
						int blocks = StringUtil.sw(Math.Max(length - 4 + 4, 12), outBlockSize);
						total = blocks + 4;
					}
					else
					{
						total = StringUtil.sw(Math.Max(length + 4, 16), outBlockSize);
					}

					padding = total - length;
					output = new byte[total + outMacLength];
					StringUtil.w(total - 4, output, 0, 4);
					output[4] = (byte) padding;
					if (deflater != null)
					{
						ArrayUtil.xL(deflateBuffer, 0, output, 5, length - 5);
					}
					else
					{
						packet.t(5, length - 5, output, 5);
					}

					RsaCipher.H(output, total - padding, padding);
					// Encrypt-then-MAC: the body after the length is encrypted before the MAC so
					// the MAC covers ciphertext. In the other order the MAC covers plaintext and
					// the whole packet, length included, is encrypted after it.
					if (outCipher != null && outEncryptThenMac)
					{
						TransformBytes(outNonce, output, 4, total - 4, output, 4, false);
					}

					if (outHmac != null)
					{
						// HMAC input is the sequence number bytes from StringUtil.GG followed by
						// bytes 0 to total; the first outMacLength bytes of the result are
						// appended after the packet, which truncates -96 MACs to 12 bytes.
						outHmac.H();
						byte[] sequence = StringUtil.GG(outSequence);
						outHmac.D(sequence, false);
						outHmac.N(output, 0, total, true);
						ArrayUtil.xL(outHmac.GG(), 0, output, total, outMacLength);
					}
					else if (outUmac != null)
					{
						// UMAC takes the packet, then StringUtil.Gu(outSequence), before its tag
						// is appended.
						outUmac.B(output, 0, total);
						outUmac.ge(StringUtil.Gu(outSequence));
						ArrayUtil.xL(outUmac.GM(), 0, output, total, outMacLength);
					}

					if (outCipher != null && !outEncryptThenMac)
					{
						TransformBytes(outNonce, output, 0, total, output, 0, false);
					}
				}
			}
			catch (Exception ex)
			{
				// Any framing or encryption error calls G(false, false) and, in a finally, clears
				// sendingLocked under dxr and calls CollectionUtil.V(dxr), so the flag is released
				// even if G throws; the error is rethrown as 1014.
				string message = "Error encrypting packet: " + EdiException.G(ex);
				try
				{
					G(false, false);
				}
				finally
				{
					lock (dxr)
					{
						sendingLocked = false;
						CollectionUtil.V(dxr);
					}
				}

				throw new EdiException(ex, 1014, message);
			}

			lock (dxr)
			{
				EdiException pending = null;
				try
				{
					// nonBlocking goes through SendPacketRaw, which on error 135 queues the unsent
					// tail in pendingOutput.
					if (nonBlocking)
					{
						SendPacketRaw(output, total + outMacLength);
					}
					else
					{
						G(output, 0, total + outMacLength, 1);
					}
				}
				catch (Exception ex)
				{
					// Error 135 means the bytes were queued, so the packet still counts: the
					// sequence number advances and the flag clears before the 135 is rethrown. Any
					// other error calls G(false, false), releases the flag and becomes 1000.
					if (ex is EdiException && ((EdiException) ex).G() == 135)
					{
						pending = (EdiException) ex;
					}
					else
					{
						try
						{
							G(false, false);
						}
						finally
						{
							sendingLocked = false;
						}

						string message = "Error sending packet: " + EdiException.G(ex);
						throw new EdiException(ex, 1000, message);
					}
				}

				// outSequence must move in step with the receiver's counter, because both MACs and
				// chacha20 nonces are built from it. bytesSinceKex only counts once keys are
				// active.
				outSequence++;
				sendingLocked = false;
				if (kexState == 4)
				{
					bytesSinceKex += total;
				}

				if (pending != null)
				{
					throw pending;
				}

				CollectionUtil.V(dxr);
			}
		}

		internal override void WaitUntilIdle()
		{
			// Returns at once while cq() is false.
			if (!cq())
			{
				return;
			}

			lock (dxr)
			{
				// A call arriving while inWaitLoop is set skips the wait but still runs
				// base.WaitUntilIdle and clears the flag.
				if (!inWaitLoop)
				{
					inWaitLoop = true;
					while (sendingLocked || waitingForReply)
					{
						EP();
					}
				}

				base.WaitUntilIdle();
				inWaitLoop = false;
				CollectionUtil.V(dxr);
			}
		}

		protected internal ByteBuffer WaitForPacket()
		{
			lock (dxr)
			{
				// Loops on EP() until HandleMessage has queued something; if cq() turns false
				// meanwhile the wait ends with error 1001.
				while (receivedPackets.Count == 0)
				{
					EP();
					if (!cq())
					{
						string message = "Encountered error while waiting for packet: remote end disconnected.";
						throw new EdiException(1001, message);
					}
				}

				try
				{
					// The head is removed in the finally, so each queued packet is returned
					// exactly once.
					return (ByteBuffer) receivedPackets[0];
				}
				finally
				{
					receivedPackets.RemoveAt(0);
				}
			}
		}

		protected internal void SendDisconnect(int reason, string description)
		{
			LogInfo("Disconnecting: [" + reason + "] " + description);
			// SSH_MSG_DISCONNECT (1): reason code, description and an empty language tag. It goes
			// through SendMessage and so waits for any key exchange to finish.
			ByteBuffer message = CreateMessage(1);
			message.TH(reason);
			message.Tr(description);
			message.Tr("");
			SendMessage(message);
		}

		protected internal void DisconnectAndClose(int reason, string description)
		{
			SendDisconnect(reason, description);
			G(false, false);
		}

		/// <summary>
		/// Verifies a signature made with the given public key.
		/// </summary>
		protected internal bool VerifySignature(CertificateEntry key, string algorithm, byte[] signature, byte[] data)
		{
			// With expectRawSignature the blob is the signature itself. Otherwise it is read as a
			// name string and a byte string; a non-empty algorithm must equal that name or error
			// 1010 is raised.
			ByteBuffer reader = new ByteBuffer(signature);
			byte[] signatureBytes = null;
			if (expectRawSignature)
			{
				signatureBytes = signature;
			}
			else
			{
				// The standard signature format is type-tagged.
				string found = reader.QQ();
				if (algorithm.Length > 0 && !algorithm.Equals(found))
				{
					string message = "Cannot verify signature: found public key algorithm \"" + found + "\" while parsing signature blob; expected \"" + algorithm + "\".";
					throw new EdiException(1010, message);
				}

				signatureBytes = reader.QY();
			}

			// Only rsa-sha2-256 and rsa-sha2-512 change the hash; every other algorithm name
			// passes SHA1 to SignatureHelper.V.
			string hash = "SHA1";
			if (algorithm.Equals("rsa-sha2-256"))
			{
				hash = "SHA256";
			}
			else if (algorithm.Equals("rsa-sha2-512"))
			{
				hash = "SHA512";
			}

			// For Qg() 3 keys the signature holds two byte strings; each is converted by
			// EcKeyPair.i with pair.X() and the two results are joined before verification.
			if (key.Qg() == 3)
			{
				EcKeyPair pair = (EcKeyPair) CryptoFactory.w(key);
				ByteBuffer parts = new ByteBuffer(signatureBytes);
				ByteBuffer2 joined = new ByteBuffer2();
				joined.m(EcKeyPair.i(parts.QY(), pair.X()));
				joined.m(EcKeyPair.i(parts.QY(), pair.X()));
				signatureBytes = joined.X();
			}

			bool valid = SignatureHelper.V(key, signatureBytes, data, hash);
			return valid;
		}

		private static byte[] ToUnsignedBytes(BigNumber value)
		{
			// null stays null. A single leading zero byte is dropped, e.g. {0x00, 0xC3, 0x10}
			// becomes {0xC3, 0x10}; a second leading zero would be kept.
			if (value == null)
			{
				return null;
			}

			byte[] bytes = value.p();
			if (bytes[0] == 0)
			{
				bytes = StringUtil.V(bytes, 1, bytes.Length - 1);
			}

			return bytes;
		}

		public static object ExtractKeyParameters(CertificateEntry key, bool publicOnly)
		{
			// Qg() 1 yields RSAParameters, 3 and 4 yield CryptoFactory objects, and any other
			// value is treated as DSA. With publicOnly false a private key is required: a failing
			// or null YQ() returns null instead of throwing.
			if (key.Qg() == 1)
			{
				RsaPrivateKeyData privateKey = null;
				if (!publicOnly)
				{
					try
					{
						privateKey = (RsaPrivateKeyData) key.YQ();
					}
					catch (Exception)
					{
					}

					if (privateKey == null)
					{
						return null;
					}
				}

				RsaPublicKeyData publicKey = (RsaPublicKeyData) key.Ym();
				if (privateKey == null && publicKey == null)
				{
					return null;
				}

				// Public values fill Modulus and Exponent first; a private key then overwrites
				// Modulus and adds D, and only a CRT key supplies Exponent, P, Q, DP, DQ and
				// InverseQ. A non-CRT private key with no public part leaves Exponent null.
				RSAParameters parameters = default(RSAParameters);
				if (publicKey != null)
				{
					parameters.Modulus = ToUnsignedBytes(publicKey.Rf());
					parameters.Exponent = ToUnsignedBytes(publicKey.Rb());
				}

				if (privateKey != null)
				{
					parameters.Modulus = ToUnsignedBytes(privateKey.Rf());
					parameters.D = ToUnsignedBytes(privateKey.RW());
					if (privateKey is RsaCrtKeyData)
					{
						RsaCrtKeyData crtKey = (RsaCrtKeyData) privateKey;
						parameters.Exponent = ToUnsignedBytes(crtKey.Rv());
						parameters.P = ToUnsignedBytes(crtKey.RP());
						parameters.Q = ToUnsignedBytes(crtKey.Rd());
						parameters.DP = ToUnsignedBytes(crtKey.Rg());
						parameters.DQ = ToUnsignedBytes(crtKey.RU());
						parameters.InverseQ = ToUnsignedBytes(crtKey.RA());
					}
				}

				return parameters;
			}

			if (key.Qg() == 3)
			{
				EcPrivateKeyData privateKey = null;
				if (!publicOnly)
				{
					try
					{
						privateKey = (EcPrivateKeyData) key.YQ();
					}
					catch (Exception)
					{
					}

					if (privateKey == null)
					{
						return null;
					}
				}

				EcPublicKeyData publicKey = (EcPublicKeyData) key.Ym();
				if (privateKey == null && publicKey == null)
				{
					return null;
				}

				return CryptoFactory.k(privateKey, publicKey);
			}

			if (key.Qg() == 4)
			{
				EdPrivateKeyData privateKey = null;
				if (!publicOnly)
				{
					try
					{
						privateKey = (EdPrivateKeyData) key.YQ();
					}
					catch (Exception)
					{
					}

					if (privateKey == null)
					{
						return null;
					}
				}

				EdPublicKeyData publicKey = (EdPublicKeyData) key.Ym();
				if (privateKey == null && publicKey == null)
				{
					return null;
				}

				return CryptoFactory.X(privateKey, publicKey);
			}

			DsaPrivateKeyData dsaPrivateKey = null;
			if (!publicOnly)
			{
				try
				{
					dsaPrivateKey = (DsaPrivateKeyData) key.YQ();
				}
				catch (Exception)
				{
				}

				if (dsaPrivateKey == null)
				{
					return null;
				}
			}

			DsaPublicKeyData dsaPublicKey = (DsaPublicKeyData) key.Ym();
			if (dsaPrivateKey == null && dsaPublicKey == null)
			{
				return null;
			}

			DSAParameters dsaParameters = default(DSAParameters);
			DsaDomainParams domain = null;
			// Domain parameters come from the public key when there is one, else from the private
			// key.
			if (dsaPublicKey != null)
			{
				dsaParameters.Y = ToUnsignedBytes(dsaPublicKey.RR());
				domain = dsaPublicKey.Rc();
			}

			if (dsaPrivateKey != null)
			{
				dsaParameters.X = ToUnsignedBytes(dsaPrivateKey.Rh());
				if (dsaPublicKey == null)
				{
					domain = dsaPrivateKey.Rc();
				}
			}

			if (domain != null)
			{
				dsaParameters.P = ToUnsignedBytes(domain.RT());
				dsaParameters.G = ToUnsignedBytes(domain.RE());
				dsaParameters.Q = ToUnsignedBytes(domain.Rn());
			}

			return dsaParameters;
		}

		protected internal void AppendSignature(ByteBuffer packet, byte[] data, string algorithm)
		{
			try
			{
				byte[] signature = null;
				// The algorithm name picks the hash: rsa-sha2-256 and -512 names, plain or
				// -cert-v01, select SHA256 or SHA512 and are reduced to the plain name;
				// ssh-rsa-cert-v01 becomes ssh-rsa with SHA1; anything else keeps SHA1 and its
				// name.
				string hash = "SHA1";
				if (algorithm.Equals("ssh-rsa-cert-v01@openssh.com"))
				{
					algorithm = "ssh-rsa";
				}
				else if (algorithm.Equals("rsa-sha2-256-cert-v01@openssh.com") ||
					algorithm.Equals("rsa-sha2-256"))
				{
					hash = "SHA256";
					algorithm = "rsa-sha2-256";
				}
				else if (algorithm.Equals("rsa-sha2-512-cert-v01@openssh.com") ||
					algorithm.Equals("rsa-sha2-512"))
				{
					hash = "SHA512";
					algorithm = "rsa-sha2-512";
				}

				signature = SignatureHelper.G(localKey, data, hash);
				string keyType = "";
				// The key type name written with the signature: Qg() 1 keys use the algorithm, or
				// ssh-rsa when it is empty; Qg() 3 and 4 keys take a name from pair.Y values 0 to
				// 4 and stay empty for others; every other key uses the algorithm or ssh-dss.
				if (localKey.Qg() == 1)
				{
					keyType = StringUtil.Gp(algorithm) ? "ssh-rsa" : algorithm;
				}
				else if (localKey.Qg() == 3 || localKey.Qg() == 4)
				{
					EcKeyPair pair;
					if (localKey.Qg() == 3)
					{
						pair = (EcKeyPair) CryptoFactory.w(localKey);
					}
					else
					{
						pair = (EcKeyPair) CryptoFactory.k(localKey);
					}

					if (pair.Y == 0)
					{
						keyType = "ecdsa-sha2-nistp256";
					}
					else if (pair.Y == 1)
					{
						keyType = "ecdsa-sha2-nistp384";
					}
					else if (pair.Y == 2)
					{
						keyType = "ecdsa-sha2-nistp521";
					}
					else if (pair.Y == 3)
					{
						keyType = "ssh-ed25519";
					}
					else if (pair.Y == 4)
					{
						keyType = "ssh-ed448";
					}

					// When pair.eV() is false the raw signature is split into equal halves, e.g.
					// 64 bytes into two of 32, each encoded by CipherFactory.tY and written with
					// TX.
					if (!pair.eV())
					{
						ByteBuffer encoded = new ByteBuffer();
						int half = signature.Length / 2;
						encoded.TX(CipherFactory.tY(StringUtil.V(signature, 0, half)));
						encoded.TX(CipherFactory.tY(StringUtil.V(signature, half, half)));
						signature = encoded.F();
					}
				}
				else
				{
					keyType = StringUtil.Gp(algorithm) ? "ssh-dss" : algorithm;
				}

				// The leading count is name length + signature length + 8 for the two 4-byte
				// length prefixes of SSH strings; e.g. "ssh-rsa" (7) with a 256-byte signature
				// gives 271.
				packet.TH(keyType.Length + signature.Length + 8);
				packet.Tr(keyType);
				packet.TX(signature);
			}
			catch (Exception ex)
			{
				// Any failure, including a null localKey, becomes error 1013.
				string message = "Cannot sign data: " + EdiException.G(ex);
				throw new EdiException(1013, message);
			}
		}

		protected internal virtual void SendChannelData(DataChannel2 channel, byte[] data, int offset, int count)
		{
			// SSH_MSG_CHANNEL_DATA (94) addressed to the peer's channel id. The remote window is
			// reduced only after sending. A channel with an idle timeout (GetWindowSize > 0) gets
			// its deadline moved to ArrayUtil.a() + timeout * d.
			ByteBuffer message = CreateMessage(94);
			message.TH(channel.GetRemoteId());
			message.X(data, offset, count);
			SendMessage(message);
			channel.ConsumeRemoteWindow(count);
			if (channel.GetWindowSize() > 0)
			{
				channel.SetPosition(ArrayUtil.a() + channel.GetWindowSize() * d);
			}
		}

		protected internal virtual void SendChannelDataWithWindow(DataChannel2 channel, byte[] data, int offset, int count)
		{
			int sent = 0;
			int chunk = 0;
			while (sent < count)
			{
				// While the remote window is closed, keep processing incoming data
				// so that window adjustments, progress and idle timeouts are handled.
				while (channel.GetRemoteWindow() == 0)
				{
					EP();
					// Ends with 1001 once cq() is false or a close was sent, instead of waiting
					// for a window that will not come.
					if (!cq() || channel.IsCloseSent())
					{
						string message = "Cannot send channel data: remote end disconnected before adjusting window.";
						throw new EdiException(1001, message);
					}
				}

				lock (dxr)
				{
					// ComputeChunkSize bounds each piece by the data left and maxPacketSize; doing
					// the send and the window change under dxr keeps other dxr holders from seeing
					// one without the other.
					chunk = channel.ComputeChunkSize(count - sent, maxPacketSize);
					SendChannelData(channel, data, offset + sent, chunk);
					sent += chunk;
				}
			}
		}

		protected internal void SendAllChannelData(DataChannel2 channel, byte[] data)
		{
			// Sends the whole array, blocking while the remote window is closed.
			SendChannelDataWithWindow(channel, data, 0, data.Length);
		}

		protected internal void SendChannelDataBlocking(DataChannel2 channel, byte[] data, int offset, int count)
		{
			// Never waits: GetRemainingBytes is reset and then counts bytes accepted in this call.
			// Queue flag bits record why sending stopped: 1 remote window closed, 2 key exchange
			// running, 4 socket would block. HandleWindowAdjust clears bit 1 and
			// UpdateChannelFlags clears bits 2 and 4, calling OnChannelReady once none remain.
			channel.SetRemainingBytes(0);
			if (!channel.IsQueueEmpty())
			{
				throw new EdiException(135, "The channel is blocked. Please try to send later.");
			}

			while (channel.GetRemainingBytes() < count)
			{
				if (!IsKexDone())
				{
					channel.SetQueuedCount(channel.GetQueuedCount() | 2);
					throw new EdiException(135, "The channel key-reexchange is started. Please try to send later.");
				}

				if (channel.GetRemoteWindow() == 0)
				{
					channel.SetQueuedCount(channel.GetQueuedCount() | 1);
					throw new EdiException(135, "The channel's remote window is 0. Please try to send later.");
				}

				int chunk = channel.ComputeChunkSize(count - channel.GetRemainingBytes(), maxPacketSize);
				ByteBuffer message = CreateMessage(94);
				message.TH(channel.GetRemoteId());
				message.X(data, offset + channel.GetRemainingBytes(), chunk);
				try
				{
					SendPacket(message, false, true);
				}
				catch (EdiException ex)
				{
					// 135 means SendPacketRaw queued the bytes, so the chunk counts as sent before
					// the 135 is rethrown. 1133 (rekey would block) and 1130 (earlier queued bytes
					// would block) are rethrown as 135 with the matching bit set; any other error
					// passes through.
					if (ex.G() == 135)
					{
						channel.ConsumeRemoteWindow(chunk);
						channel.SetRemainingBytes(channel.GetRemainingBytes() + chunk);
						channel.SetQueuedCount(channel.GetQueuedCount() | 4);
					}
					else
					{
						if (ex.G() == 1133)
						{
							channel.SetQueuedCount(channel.GetQueuedCount() | 2);
							throw new EdiException(135, "Operation would block");
						}

						if (ex.G() == 1130)
						{
							channel.SetQueuedCount(channel.GetQueuedCount() | 4);
							throw new EdiException(135, "Operation would block.");
						}
					}

					throw ex;
				}

				channel.ConsumeRemoteWindow(chunk);
				channel.SetRemainingBytes(channel.GetRemainingBytes() + chunk);
			}
		}

		protected internal void SendPacketRaw(byte[] data, int length)
		{
			// On error 135 every channel gets queue bit 4 and the bytes from cM() up to length are
			// kept in pendingOutput for FlushPendingOutput, then the error is rethrown.
			try
			{
				MM(data, 0, length);
			}
			catch (EdiException ex)
			{
				if (ex.G() == 135)
				{
					IEnumerator keys = CollectionUtil.H((IDictionary) channels);
					while (keys.MoveNext())
					{
						DataChannel2 channel = (DataChannel2) CollectionUtil.G((IDictionary) channels, keys.Current);
						channel.SetQueuedCount(channel.GetQueuedCount() | 4);
					}

					pendingOutput.p(data, cM(), length - cM());
				}

				throw ex;
			}
		}

		protected internal ByteBuffer WaitForReply(byte[] types)
		{
			// Set before taking dxr so WaitUntilIdle already sees that a reply is awaited.
			waitingForReply = true;
			ByteBuffer message = null;
			lock (dxr)
			{
				try
				{
					while (waitingForReply)
					{
						// Each packet is compared with every expected type; an empty list accepts
						// the first packet. Non-matching packets go to HandleMessage, and one it
						// declines is not queued again, so it is dropped.
						message = WaitForPacket();
						if (message != null)
						{
							int index = 0;
							while (index < types.Length && waitingForReply)
							{
								waitingForReply = GetMessageType(message) != types[index];
								index++;
							}

							if (types.Length == 0)
							{
								waitingForReply = false;
							}

							if (waitingForReply)
							{
								HandleMessage(message);
							}
						}
					}
				}
				finally
				{
					// Cleared in the finally so an exception does not leave WaitUntilIdle waiting.
					waitingForReply = false;
					CollectionUtil.V(dxr);
				}
			}

			return message;
		}

		// Waits for a packet of the expected type.
		protected internal ByteBuffer WaitForMessageType(byte type)
		{
			byte[] types = new byte[1];
			types[0] = type;
			ByteBuffer reply = WaitForReply(types);
			return reply;
		}

		// Sends a packet and waits for a reply of the expected type.
		protected internal ByteBuffer SendAndWaitForType(ByteBuffer message, byte type)
		{
			byte[] types = new byte[1];
			types[0] = type;
			ByteBuffer reply = SendAndWaitForReply(message, types);
			return reply;
		}

		// Sends a packet and waits for a reply of one of the expected types.
		protected internal ByteBuffer SendAndWaitForReply(ByteBuffer message, byte[] types)
		{
			ByteBuffer reply;
			// dxr is held across send and wait; Monitor locks are re-entrant, so the nested lock
			// statements in SendPacket and WaitForReply succeed on the same thread.
			lock (dxr)
			{
				SendMessage(message);
				reply = WaitForReply(types);
			}

			return reply;
		}

		protected internal virtual void ResetCipherState()
		{
			// Back to an unencrypted transport with 8-byte blocks, sequence numbers 0, a fresh
			// exchange-hash object, no channels and no queued packets. With EmptyBytes.dxl set
			// dhMaxBits is capped at 4096. It ends by exchanging versions and running a full key
			// exchange, so it returns only once the first keys are active.
			channelsAllowed = false;
			if (EmptyBytes.dxl && dhMaxBits > 4096)
			{
				dhMaxBits = 4096;
			}

			outSequence = 0;
			inSequence = 0;
			outCipher = null;
			inCipher = null;
			outHeaderKey = null;
			inHeaderKey = null;
			outHmac = null;
			inHmac = null;
			inEncryptThenMac = false;
			outEncryptThenMac = false;
			outMacLength = 0;
			inMacLength = 0;
			inMacIndex = 0;
			deflateBuffer = EmptyBytes.f;
			inflateBuffer = EmptyBytes.f;
			inMac = EmptyBytes.f;
			deflater = null;
			inflater = null;
			deflateHeaderWritten = false;
			inflateHeaderRead = false;
			inState = 0;
			inPacketLength = 0;
			inRead = 0;
			inDecrypted = 0;
			outBlockSize = 8;
			inBlockSize = 8;
			dhPrime = null;
			dhGenerator = null;
			dhPrivateValue = null;
			localPublicValue = null;
			remotePublicValue = null;
			sharedSecret = null;
			exchangeHashAlgorithm = new RsaCipher();
			exchangeHash = null;
			sessionId = null;
			hashLocalVersion = "";
			hashRemoteVersion = "";
			localKexPayload = null;
			remoteKexPayload = null;
			serverHostKeyBlob = null;
			lastChannelId = 0;
			channels.Clear();
			receivedPackets.Clear();
			completedKexCount = 0;
			remoteSignatureAlgorithms = "";
			remoteSupportsExtInfo = false;
			Ef();
			ExchangeVersions();
			BeginKeyExchange();
		}

		/// <summary>
		/// Sends and reads the version strings.
		/// </summary>
		protected internal void ExchangeVersions()
		{
			// The subclass sees the local version before it is sent.
			OnLocalVersionSet(localVersion);
			LogInfo("Sending local version: \"" + localVersion + "\".");
			dt(localVersion);
			string line = null;
			string received = "";
			// Lines are read with dj(1024) until one starts with "SSH-" or 65536 characters have
			// piled up. Earlier lines stay in received joined by CRLF, e.g. "banner\r\nSSH-2.0-x".
			while (true)
			{
				line = dj(1024);
				received += line;
				bool isVersionLine =
					line.StartsWith("SSH-", StringComparison.Ordinal) ||
					received.Length >= 65536;
				if (!isVersionLine)
				{
					received += "\r\n";
					continue;
				}

				// The version line, or the last line read once the limit is hit, must match
				// versionPattern. Otherwise error 1002 is thrown when failOnBadSshVersion is set,
				// or reported through Tc and ignored.
				if (MatchesAnyPattern(line, versionPattern))
				{
					break;
				}

				string message = "Unrecognized remote SSH version string format: " + line;
				EdiException error = new EdiException(1002, message);
				if (failOnBadSshVersion)
				{
					throw error;
				}

				Tc(error);
				break;
			}

			LogInfo("Read remote version string: \"" + line + "\".");
			// OnRemoteVersionReceived gets every line read, not only the version line.
			OnRemoteVersionReceived(received);
			Qf(false);
			Um(EmptyBytes.f);
		}

		/// <summary>
		/// Generates and sends the KEX init message that starts the
		/// algorithm negotiation.
		/// </summary>
		protected internal void SendKexInit()
		{
			LogInfo("Preparing algorithm negotiation.");
			// ext-info-c is added when t() holds and sendExtInfo is set. Only the first exchange
			// (completedKexCount 0) carries the strict-kex marker, the -c form when t() holds and
			// the -s form otherwise; ProcessKexInit looks for the opposite form in the peer's
			// list.
			string kexList = GetKeyExchangeAlgorithmList() + (t() && sendExtInfo ? ",ext-info-c" : "");
			if (completedKexCount == 0 && strictKexMode != 0)
			{
				kexList += t() ? ",kex-strict-c-v00@openssh.com" : ",kex-strict-s-v00@openssh.com";
			}

			string hostKeyList = GetPublicKeyAlgorithmList();
			string cipherList = GetEncryptionAlgorithmList();
			string macList = GetMacAlgorithmList();
			ByteBuffer message = CreateMessage(20);
			// KEXINIT layout: the field written by TV(16), which ProcessKexInit skips with TC(16)
			// on the peer's copy, then kex, host key, cipher and MAC lists (the same list for both
			// directions), compression twice, two empty lists, a false flag and a final TX of
			// empty bytes.
			message.TV(16);
			message.Tr(kexList);
			message.Tr(hostKeyList);
			message.Tr(cipherList);
			message.Tr(cipherList);
			message.Tr(macList);
			message.Tr(macList);
			message.Tr(StringUtil.ms(compressionAlgorithms, ","));
			message.Tr(StringUtil.ms(compressionAlgorithms, ","));
			message.Tr("");
			message.Tr("");
			message.S(false);
			message.TX(EmptyBytes.f);
			// The bytes from offset 5 on go into the exchange hash. kexState returns to 0, and the
			// message is sent with duringKex true because SendPacket would otherwise wait for the
			// very exchange this starts.
			SetLocalKexPayload(message.X(5));
			kexState = 0;
			LogInfo("Sending local enabled algorithm list.");
			LogAlgorithms(true, StringUtil.m(kexList, ",", true), StringUtil.m(hostKeyList, ",", true), StringUtil.m(cipherList, ",", true), StringUtil.m(macList, ",", true), compressionAlgorithms);
			SendMessage(message, true);
		}

		public void SetHostKeyBlob(byte[] blob)
		{
			serverHostKeyBlob = blob;
		}

		/// <summary>
		/// Gets the local public value.
		/// </summary>
		public BigNumber GetLocalPublicValue()
		{
			BigNumber value = localPublicValue;
			return value;
		}

		/// <summary>
		/// Returns the public value of the remote side.
		/// </summary>
		public BigNumber GetRemotePublicValue()
		{
			BigNumber value = remotePublicValue;
			return value;
		}

		/// <summary>
		/// Hex encoded Diffie-Hellman private value.
		/// </summary>
		public void SetDhPrivateHex(string hex)
		{
			// Parses base 16; sending follows in SetDhPrivateValue.
			SetDhPrivateValue(new BigNumber(hex, 16));
		}

		public string GetDhPrivateHex()
		{
			// Empty string while no private value exists.
			string hex = dhPrivateValue != null ? dhPrivateValue.gF(16) : "";
			return hex;
		}

		/// <summary>
		/// Selects the Diffie-Hellman group and generates the key pair.
		/// </summary>
		public void InitDhGroup()
		{
			// The negotiated keyExchangeAlgorithm chooses a fixed prime of 1024, 2048, 2048, 4096
			// or 8192 bits with hash SHA1, SHA1, SHA256, SHA512 or SHA512, or, for the three
			// group-exchange names, a prime from AlgorithmNames.kcs; the generator is always 2. A
			// name matching no branch leaves dhPrime and dhGenerator as they were and bits at 0.
			int bits = 0;
			try
			{
				BigNumber[] keyPair;
				if (keyExchangeAlgorithm.Equals(AlgorithmNames.g))
				{
					dhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF", 16);
					dhGenerator = new BigNumber("2", 10);
					bits = 1024;
					exchangeHashAlgorithm.o("SHA1");
				}
				else if (keyExchangeAlgorithm.Equals(AlgorithmNames.kcf) ||
					keyExchangeAlgorithm.Equals(AlgorithmNames.E))
				{
					dhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", 16);
					dhGenerator = new BigNumber("2", 10);
					bits = 2048;
					exchangeHashAlgorithm.o("SHA1");
				}
				else if (keyExchangeAlgorithm.Equals(AlgorithmNames.kcg) ||
					keyExchangeAlgorithm.Equals(AlgorithmNames.l))
				{
					dhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", 16);
					dhGenerator = new BigNumber("2", 10);
					bits = 2048;
					exchangeHashAlgorithm.o("SHA256");
				}
				else if (keyExchangeAlgorithm.Equals(AlgorithmNames.kch) ||
					keyExchangeAlgorithm.Equals(AlgorithmNames.c))
				{
					dhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C934063199FFFFFFFFFFFFFFFF", 16);
					dhGenerator = new BigNumber("2", 10);
					bits = 4096;
					exchangeHashAlgorithm.o("SHA512");
				}
				else if (keyExchangeAlgorithm.Equals(AlgorithmNames.kci))
				{
					dhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C93402849236C3FAB4D27C7026C1D4DCB2602646DEC9751E763DBA37BDF8FF9406AD9E530EE5DB382F413001AEB06A53ED9027D831179727B0865A8918DA3EDBEBCF9B14ED44CE6CBACED4BB1BDB7F1447E6CC254B332051512BD7AF426FB8F401378CD2BF5983CA01C64B92ECF032EA15D1721D03F482D7CE6E74FEF6D55E702F46980C82B5A84031900B1C9E59E7C97FBEC7E8F323A97A7E36CC88BE0F1D45B7FF585AC54BD407B22B4154AACC8F6D7EBF48E1D814CC5ED20F8037E0A79715EEF29BE32806A1D58BB7C5DA76F550AA3D8A1FBFF0EB19CCB1A313D55CDA56C9EC2EF29632387FE8D76E3C0468043E8F663F4860EE12BF2D5B0B7474D6E694F91E6DBE115974A3926F12FEE5E438777CB6A932DF8CD8BEC4D073B931BA3BC832B68D9DD300741FA7BF8AFC47ED2576F6936BA424663AAB639C5AE4F5683423B4742BF1C978238F16CBE39D652DE3FDB8BEFC848AD922222E04A4037C0713EB57A81A23F0C73473FC646CEA306B4BCBC8862F8385DDFA9D4B7FA2C087E879683303ED5BDD3A062B3CF5B3A278A66D2A13F83F44F82DDF310EE074AB6A364597E899A0255DC164F31CC50846851DF9AB48195DED7EA1B1D510BD7EE74D73FAF36BC31ECFA268359046F4EB879F924009438B481C6CD7889A002ED5EE382BC9190DA6FC026E479558E4475677E9AA9E3050E2765694DFC81F56E880B96E7160C980DD98EDD3DFFFFFFFFFFFFFFFFF", 16);
					dhGenerator = new BigNumber("2", 10);
					bits = 8192;
					exchangeHashAlgorithm.o("SHA512");
				}
				else if (keyExchangeAlgorithm.Equals(AlgorithmNames.x) ||
					keyExchangeAlgorithm.Equals(AlgorithmNames.kcj) ||
					keyExchangeAlgorithm.Equals(AlgorithmNames.m))
				{
					// Picks the first kcr entry of at least dhPreferredBits; if none is big enough
					// the last index is used when dhPreferredBits is 1024 or more, else index 0.
					// With the default 2048 the first entry of 2048 or more wins. With
					// EmptyBytes.dxl set, the index then steps down while the size exceeds 4096.
					int groupIndex = -1;
					int index = 0;
					while (index < AlgorithmNames.kcr.Length)
					{
						if (AlgorithmNames.kcr[index] >= dhPreferredBits)
						{
							groupIndex = index;
							break;
						}

						index++;
					}

					if (groupIndex < 0)
					{
						if (dhPreferredBits >= 1024)
						{
							groupIndex = AlgorithmNames.kcr.Length - 1;
						}
						else
						{
							groupIndex = 0;
						}
					}

					while (EmptyBytes.dxl && AlgorithmNames.kcr[groupIndex] > 4096)
					{
						groupIndex--;
					}

					dhPrime = new BigNumber(AlgorithmNames.kcs[groupIndex], 16);
					dhGenerator = new BigNumber("2", 10);
					// Here bits comes from the chosen prime, whereas the fixed groups use
					// constants.
					bits = dhPrime.X();
					try
					{
						if (keyExchangeAlgorithm.Equals(AlgorithmNames.kcj))
						{
							exchangeHashAlgorithm.o("SHA256");
						}
						else
						{
							exchangeHashAlgorithm.o("SHA1");
						}
					}
					catch (CryptographicException ex)
					{
						string message = "Cannot set diffie-hellman group: " + EdiException.G(ex);
						throw new EdiException(1034, message);
					}
				}

				// RsaCipher.e returns a pair: element 0 becomes dhPrivateValue and element 1 is
				// sent through SendKexValue.
				keyPair = RsaCipher.e(dhGenerator, dhPrime, bits);
				dhPrivateValue = keyPair[0];
				SendKexValue(keyPair[1]);
			}
			catch (CryptographicException ex)
			{
				// A CryptographicException anywhere above becomes error 1006; the group-exchange
				// hash setup already maps its own failure to 1034.
				string message = "Cannot generate X: " + EdiException.G(ex);
				throw new EdiException(1006, message);
			}
		}

		/// <summary>
		/// Sets the private value and sends the matching public value.
		/// </summary>
		public void SetDhPrivateValue(BigNumber value)
		{
			// Needs dhGenerator and dhPrime from InitDhGroup or a subclass; the value for
			// SendKexValue comes from dhGenerator.D with the new private value and dhPrime.
			dhPrivateValue = value;
			SendKexValue(dhGenerator.D(dhPrivateValue, dhPrime));
		}

		// Processes the remote key exchange initialization.
		protected internal virtual void ProcessKexInit(ByteBuffer message)
		{
			LogInfo("Reading remote enabled algorithm list.");
			// The whole payload, type byte included, is kept for the exchange hash before TC(16)
			// skips the leading field and the eight name-lists are read.
			SetRemoteKexPayload(message.F());
			message.TC(16);
			string[] kexAlgorithms = StringUtil.su(message.QQ(), ",");
			string[] hostKeyAlgorithms = StringUtil.su(message.QQ(), ",");
			string[] clientCiphers = StringUtil.su(message.QQ(), ",");
			string[] serverCiphers = StringUtil.su(message.QQ(), ",");
			string[] clientMacs = StringUtil.su(message.QQ(), ",");
			string[] serverMacs = StringUtil.su(message.QQ(), ",");
			string[] clientCompressions = StringUtil.su(message.QQ(), ",");
			string[] serverCompressions = StringUtil.su(message.QQ(), ",");
			LogAlgorithms(false, kexAlgorithms, hostKeyAlgorithms, clientCiphers, clientMacs, clientCompressions);
			// ext-info-c is looked for in the peer's kex list whichever role t() gives this side.
			remoteSupportsExtInfo = StringUtil.st(kexAlgorithms, "ext-info-c");
			// Each NegotiateAlgorithm call lets PickCommonAlgorithm choose, and a failed match
			// aborts with 1003. AEAD ciphers carry their own integrity, so their MAC is fixed to
			// "none" without consulting the MAC lists.
			keyExchangeAlgorithm = NegotiateAlgorithm(GetKeyExchangeAlgorithms(), kexAlgorithms, "key exchange");
			serverHostKeyAlgorithm = NegotiateAlgorithm(GetPublicKeyAlgorithms(), hostKeyAlgorithms, "server host key");
			clientCipherName = NegotiateAlgorithm(GetEncryptionAlgorithms(), clientCiphers, "client encryption");
			serverCipherName = NegotiateAlgorithm(GetEncryptionAlgorithms(), serverCiphers, "server encryption");
			if (IsAeadCipher(clientCipherName))
			{
				clientMacName = "none";
			}
			else
			{
				clientMacName = NegotiateAlgorithm(GetMacAlgorithms(), clientMacs, "client MAC");
			}

			if (IsAeadCipher(serverCipherName))
			{
				serverMacName = "none";
			}
			else
			{
				serverMacName = NegotiateAlgorithm(GetMacAlgorithms(), serverMacs, "server MAC");
			}

			clientCompressionName = NegotiateAlgorithm(compressionAlgorithms, clientCompressions, "client compression");
			serverCompressionName = NegotiateAlgorithm(compressionAlgorithms, serverCompressions, "server compression");
			// Strict kex is only decided in the first exchange. With mode 2 and no peer support,
			// chacha20-poly1305 and the four listed etm MACs for this side's direction (server
			// names when t() holds) are refused with 1001; mode 3 refuses any such peer.
			if (completedKexCount == 0 && strictKexMode != 0)
			{
				remoteSupportsStrictKex = StringUtil.st(kexAlgorithms, t() ? "kex-strict-s-v00@openssh.com" : "kex-strict-c-v00@openssh.com");
				if (remoteSupportsStrictKex)
				{
					LogInfo("Remote host supports strict kex.");
				}
				else
				{
					LogInfo("Remote host does not support strict kex.");
					if (strictKexMode == 2)
					{
						string cipher = t() ? serverCipherName : clientCipherName;
						string mac = t() ? serverMacName : clientMacName;
						if (cipher.Equals("chacha20-poly1305@openssh.com"))
						{
							throw new EdiException(1001, "Remote host does not support strict kex and the selected encryption algorithm '" + cipher + "' is not allowed by the current UseStrictKeyExchange setting.");
						}

						if (mac.Equals("umac-64-etm@openssh.com") ||
							mac.Equals("umac-128-etm@openssh.com") ||
							mac.Equals("hmac-sha2-256-etm@openssh.com") ||
							mac.Equals("hmac-sha2-512-etm@openssh.com"))
						{
							throw new EdiException(1001, "Remote host does not support strict kex and the selected MAC algorithm '" + mac + "' is not allowed by the current UseStrictKeyExchange setting.");
						}
					}
					else if (strictKexMode == 3)
					{
						throw new EdiException(1001, "Remote host does not support strict kex.");
					}
				}
			}

			// The two language lists are read and ignored.
			message.QQ();
			message.QQ();
			algorithmMismatch = false;
			// If the peer says a guessed packet follows and its first kex or host-key entry is not
			// what was negotiated, algorithmMismatch is set.
			bool guessFollows = message.S();
			if (guessFollows)
			{
				bool guessedRight = StringUtil.Ai(keyExchangeAlgorithm, kexAlgorithms[0]) &&
					StringUtil.Ai(serverHostKeyAlgorithm, hostKeyAlgorithms[0]);
				if (!guessedRight)
				{
					algorithmMismatch = true;
				}
			}

			LogInfo("Algorithm negotiation complete.");
		}

		/// <summary>
		/// Indicates whether to send local keys after receiving remote keys.
		/// </summary>
		public void SetSendLocalKeysAfterRemote(bool enabled)
		{
			sendLocalKeysAfterRemoteKeys = enabled;
		}

		public bool IsSendLocalKeysAfterRemoteKeys()
		{
			bool enabled = sendLocalKeysAfterRemoteKeys;
			return enabled;
		}

		/// <summary>
		/// The number of bytes to transfer before rekeying.
		/// </summary>
		public void SetKeyRenegotiationThreshold(long threshold)
		{
			keyRenegotiationThreshold = threshold;
		}

		public long GetKeyRenegotiationThreshold()
		{
			long threshold = keyRenegotiationThreshold;
			return threshold;
		}

		/// <summary>
		/// Starts a key exchange and waits until it completes.
		/// </summary>
		protected internal void BeginKeyExchange()
		{
			// Needs cq(); otherwise error 1001 before anything is sent.
			if (!cq())
			{
				throw new EdiException(1001, "Action impossible while not connected.");
			}

			lock (dxr)
			{
				LogInfo("Beginning key exchange.");
				// Holding dxr, KEXINIT goes out and nW(true) is called, then EP() is looped until
				// kexState reaches 4; losing cq() meanwhile ends with 1001. Callers therefore
				// block for the whole exchange.
				SendKexInit();
				nW(true);
				while (kexState != 4)
				{
					if (!cq())
					{
						string message = "Other end disconnected during key negotiation.";
						throw new EdiException(1001, message);
					}

					EP();
				}
			}
		}

		// Discards all characters preceding the "SSH-" prefix (RFC 4253).
		private string StripVersionPrefix(string version)
		{
			// The search is case-insensitive because it runs on an upper-cased copy; with "SSH-"
			// at index 0 or absent the string comes back unchanged.
			int index = version.ToUpper(CultureInfo.InvariantCulture).IndexOf("SSH-", StringComparison.Ordinal);
			string stripped;
			if (index > 0)
			{
				stripped = StringUtil.AF(version, index);
			}
			else
			{
				stripped = version;
			}

			return stripped;
		}

		/// <summary>
		/// Computes the exchange hash.
		/// </summary>
		protected internal void ComputeExchangeHash()
		{
			// Curve algorithms require PrepareExchange to succeed. For the others a failure there
			// means the shared secret is computed here from dhPrivateValue and dhPrime, only its
			// byte length is kept, and ExchangeHashCalculator.K later hashes with the private
			// values.
			bool isCurve = AlgorithmNames.u(keyExchangeAlgorithm);
			bool prepared = true;
			BigNumber secret;
			ByteBuffer buffer;
			if (isCurve)
			{
				PrepareExchange();
			}
			else
			{
				try
				{
					PrepareExchange();
				}
				catch
				{
					prepared = false;
				}

				if (!prepared)
				{
					if (t())
					{
						secret = remotePublicValue.D(dhPrivateValue, dhPrime);
						sharedSecretLength = secret.p().Length;
						// A secret whose byte length mod 8 is 7 is not accepted: when t() holds
						// the exchange fails with 1200, otherwise InitDhGroup is rerun, sending a
						// new public value, until the length mod 8 is no longer 7.
						if (sharedSecretLength % 8 == 7)
						{
							throw new EdiException(1200, "key length mod 8 equals 7");
						}
					}
					else
					{
						secret = localPublicValue.D(dhPrivateValue, dhPrime);
						sharedSecretLength = secret.p().Length;
						while (sharedSecretLength % 8 == 7)
						{
							InitDhGroup();
							secret = localPublicValue.D(dhPrivateValue, dhPrime);
							sharedSecretLength = secret.p().Length;
						}
					}
				}
			}

			// Hash input order: local then remote version (text before "SSH-" removed), local then
			// remote KEXINIT payloads, host key blob, then the kex-specific values and last the
			// secret or its length.
			buffer = new ByteBuffer();
			buffer.Tr(StripVersionPrefix(hashLocalVersion));
			buffer.Tr(StripVersionPrefix(hashRemoteVersion));
			buffer.TX(localKexPayload);
			buffer.TX(remoteKexPayload);
			buffer.TX(serverHostKeyBlob);
			// Group exchange writes the requested sizes (min and max only when dhFixedGroup is
			// false), prime, generator, both public values and the secret. When the secret was not
			// prepared its length goes in instead, followed by one zero byte when the length mod 8
			// is 1, e.g. 257.
			if (AlgorithmNames.G(keyExchangeAlgorithm))
			{
				if (!dhFixedGroup)
				{
					buffer.TH(dhMinBits);
				}

				buffer.TH(dhPreferredBits);
				if (!dhFixedGroup)
				{
					buffer.TH(dhMaxBits);
				}

				buffer.TX(dhPrime.p());
				buffer.TX(dhGenerator.p());
				buffer.TX(localPublicValue.p());
				buffer.TX(remotePublicValue.p());
				if (prepared)
				{
					buffer.TX(sharedSecret.p());
				}
				else
				{
					buffer.TH(sharedSecretLength);
					if (sharedSecretLength % 8 == 1)
					{
						buffer.j(0);
					}
				}
			}
			else
			{
				// Curve exchanges write the server value before the client value, unlike the
				// local-then-remote order of the DH paths.
				if (isCurve)
				{
					buffer.TX(ecdhServerValue);
					buffer.TX(ecdhClientValue);
					buffer.TX(sharedSecret.p());
				}
				else
				{
					buffer.TX(localPublicValue.p());
					buffer.TX(remotePublicValue.p());
					if (prepared)
					{
						buffer.TX(sharedSecret.p());
					}
					else
					{
						buffer.TH(sharedSecretLength);
						if (sharedSecretLength % 8 == 1)
						{
							buffer.j(0);
						}
					}
				}
			}

			try
			{
				if (isCurve || prepared)
				{
					exchangeHash = exchangeHashAlgorithm.Q(buffer.F());
				}
				else if (t())
				{
					exchangeHash = ExchangeHashCalculator.K(remotePublicValue, localPublicValue, dhPrivateValue, dhPrime, dhGenerator, HashKind.t, GetHashName(exchangeHashAlgorithm), buffer.F(), null);
				}
				else
				{
					exchangeHash = ExchangeHashCalculator.K(localPublicValue, remotePublicValue, dhPrivateValue, dhPrime, dhGenerator, HashKind.t, GetHashName(exchangeHashAlgorithm), buffer.F(), null);
				}
			}
			catch (CryptographicException ex)
			{
				string message = "Failed to generate exchange hash: " + EdiException.G(ex);
				throw new EdiException(1011, message);
			}

			// Only the first exchange hash becomes the session id; later rekeys keep it.
			if (sessionId == null)
			{
				sessionId = exchangeHash;
			}
		}

		private string GetHashName(RsaCipher hashAlgorithm)
		{
			string name;
			// Maps the a() code of the hash object to the name passed to ExchangeHashCalculator.K:
			// 23 SHA1, 25 SHA256, 30 SHA384, 27 SHA512, anything else UNKNOWN.
			if (hashAlgorithm.a() == 23)
			{
				name = "SHA1";
			}
			else if (hashAlgorithm.a() == 25)
			{
				name = "SHA256";
			}
			else if (hashAlgorithm.a() == 30)
			{
				name = "SHA384";
			}
			else if (hashAlgorithm.a() == 27)
			{
				name = "SHA512";
			}
			else
			{
				name = "UNKNOWN";
			}

			return name;
		}

		protected internal void ComputeExchangeHashFallback()
		{
			// Used when GetExchangeHash or GetSessionId finds no hash yet. With EmptyBytes.dxl set
			// it defers to ComputeExchangeHash; otherwise PrepareExchange must succeed, since its
			// exceptions are not caught here.
			if (EmptyBytes.dxl)
			{
				ComputeExchangeHash();
				return;
			}

			PrepareExchange();
			ByteBuffer buffer = new ByteBuffer();
			buffer.Tr(StripVersionPrefix(hashLocalVersion));
			buffer.Tr(StripVersionPrefix(hashRemoteVersion));
			buffer.TX(localKexPayload);
			buffer.TX(remoteKexPayload);
			// When AlgorithmNames.C is true, the same test DescribePacket uses for KEXGSS names,
			// and no host key blob was received, an empty blob is written in its place.
			if (AlgorithmNames.C(keyExchangeAlgorithm) && serverHostKeyBlob == null)
			{
				buffer.TX(EmptyBytes.f);
			}
			else
			{
				buffer.TX(serverHostKeyBlob);
			}

			if (AlgorithmNames.G(keyExchangeAlgorithm))
			{
				if (!dhFixedGroup)
				{
					buffer.TH(dhMinBits);
				}

				buffer.TH(dhPreferredBits);
				if (!dhFixedGroup)
				{
					buffer.TH(dhMaxBits);
				}

				buffer.TX(dhPrime.p());
				buffer.TX(dhGenerator.p());
				buffer.TX(localPublicValue.p());
				buffer.TX(remotePublicValue.p());
				buffer.TX(sharedSecret.p());
			}
			else if (AlgorithmNames.u(keyExchangeAlgorithm) ||
				AlgorithmNames.y(keyExchangeAlgorithm))
			{
				// Algorithms for which AlgorithmNames.u or y is true write server then client
				// value here; ComputeExchangeHash tests u only.
				buffer.TX(ecdhServerValue);
				buffer.TX(ecdhClientValue);
				buffer.TX(sharedSecret.p());
			}
			else
			{
				buffer.TX(localPublicValue.p());
				buffer.TX(remotePublicValue.p());
				buffer.TX(sharedSecret.p());
			}

			try
			{
				exchangeHash = exchangeHashAlgorithm.Q(buffer.F());
			}
			catch (CryptographicException ex)
			{
				string message = "Failed to generate exchange hash: " + EdiException.G(ex);
				throw new EdiException(1011, message);
			}

			if (sessionId == null)
			{
				sessionId = exchangeHash;
			}
		}

		/// <summary>
		/// Returns the current exchange hash.
		/// </summary>
		public byte[] GetExchangeHash()
		{
			// Computed lazily through the fallback the first time it is needed.
			if (exchangeHash == null)
			{
				ComputeExchangeHashFallback();
			}

			byte[] hash = exchangeHash;
			return hash;
		}

		/// <summary>
		/// Returns the current session identifier.
		/// </summary>
		public byte[] GetSessionId()
		{
			if (sessionId == null)
			{
				ComputeExchangeHashFallback();
			}

			byte[] id = sessionId;
			return id;
		}

		/// <summary>
		/// Letters A to F give the client-to-server IV, server-to-client IV, the two encryption
		/// keys and the two integrity keys, with lengths from CipherParams for the negotiated
		/// names. AEAD directions get no integrity key, so that field keeps whatever value it had.
		/// </summary>
		protected internal void DeriveSessionKeys()
		{
			// RFC 4253 7.2 Encryption Keys
			initialIvClientToServer = DeriveKey('A', CipherParams.N(clientCipherName));
			encryptionKeyClientToServer = DeriveKey('C', CipherParams.Q(clientCipherName));
			if (!IsAeadCipher(clientCipherName))
			{
				integrityKeyClientToServer = DeriveKey('E', CipherParams.a(clientMacName, useBugCompatibleHmac));
			}

			initialIvServerToClient = DeriveKey('B', CipherParams.N(serverCipherName));
			encryptionKeyServerToClient = DeriveKey('D', CipherParams.Q(serverCipherName));
			if (!IsAeadCipher(serverCipherName))
			{
				integrityKeyServerToClient = DeriveKey('F', CipherParams.a(serverMacName, useBugCompatibleHmac));
			}
		}

		// Key derivation used in FIPS compliant mode.
		private byte[] DeriveKeyFips(char letter, int length)
		{
			// Used with EmptyBytes.dxl set for non-curve algorithms. When ComputeExchangeHash did
			// not keep the secret, only its length (plus a zero byte when the length mod 8 is 1)
			// is encoded, and ExchangeHashCalculator.K receives the private DH values to compute
			// each digest.
			bool hasSecret = sharedSecret != null;
			byte[] secretBytes = null;
			ByteBuffer secretBuffer = new ByteBuffer();
			try
			{
				byte[] key = new byte[length];
				byte[] hash = GetExchangeHash();
				ByteBuffer buffer = new ByteBuffer();
				if (hasSecret)
				{
					secretBytes = sharedSecret.p();
					buffer.TX(secretBytes);
				}
				else
				{
					secretBuffer.TH(sharedSecretLength);
					if (sharedSecretLength % 8 == 1)
					{
						secretBuffer.j(0);
					}
				}

				buffer.e(hash);
				buffer.z((byte) letter);
				buffer.e(sessionId);
				byte[] digest = null;
				if (hasSecret)
				{
					digest = exchangeHashAlgorithm.Q(buffer.F());
				}
				else if (t())
				{
					digest = ExchangeHashCalculator.K(remotePublicValue, localPublicValue, dhPrivateValue, dhPrime, dhGenerator, HashKind.t, GetHashName(exchangeHashAlgorithm), secretBuffer.F(), buffer.F());
				}
				else
				{
					digest = ExchangeHashCalculator.K(localPublicValue, remotePublicValue, dhPrivateValue, dhPrime, dhGenerator, HashKind.t, GetHashName(exchangeHashAlgorithm), secretBuffer.F(), buffer.F());
				}

				int filled = Math.Min(digest.Length, length);
				ArrayUtil.xL(digest, 0, key, 0, filled);
				// Extension rounds hash the secret, the exchange hash and all key bytes so far, as
				// DeriveKey does.
				while (filled < key.Length)
				{
					buffer = new ByteBuffer();
					if (hasSecret)
					{
						buffer.TX(secretBytes);
					}

					buffer.e(hash);
					buffer.e(key, 0, filled);
					if (hasSecret)
					{
						digest = exchangeHashAlgorithm.Q(buffer.F());
					}
					else if (t())
					{
						digest = ExchangeHashCalculator.K(remotePublicValue, localPublicValue, dhPrivateValue, dhPrime, dhGenerator, HashKind.t, GetHashName(exchangeHashAlgorithm), secretBuffer.F(), buffer.F());
					}
					else
					{
						digest = ExchangeHashCalculator.K(localPublicValue, remotePublicValue, dhPrivateValue, dhPrime, dhGenerator, HashKind.t, GetHashName(exchangeHashAlgorithm), secretBuffer.F(), buffer.F());
					}

					ArrayUtil.xL(digest, 0, key, filled, Math.Min(length - filled, digest.Length));
					filled += digest.Length;
				}

				return key;
			}
			catch (CryptographicException ex)
			{
				string message = "Failed to calculate key '" + letter + "': " + EdiException.G(ex);
				throw new EdiException(1012, message);
			}
		}

		public byte[] DeriveKey(char letter, int length)
		{
			// EmptyBytes.dxl sends non-curve algorithms to DeriveKeyFips.
			if (EmptyBytes.dxl && !AlgorithmNames.u(keyExchangeAlgorithm))
			{
				return DeriveKeyFips(letter, length);
			}

			try
			{
				byte[] key = new byte[length];
				byte[] hash = GetExchangeHash();
				// The first digest covers the secret, exchange hash, the letter and sessionId;
				// further digests cover the secret, exchange hash and the key so far until length
				// is reached. Example: a 32-byte key with 20-byte SHA1 digests takes 20 bytes,
				// then 12 of a second digest; filled reaches 40 and the loop stops.
				byte[] secretBytes = sharedSecret.p();
				ByteBuffer buffer = new ByteBuffer();
				buffer.TX(secretBytes);
				buffer.e(hash);
				buffer.z((byte) letter);
				buffer.e(sessionId);
				byte[] digest = exchangeHashAlgorithm.Q(buffer.F());
				int filled = Math.Min(digest.Length, length);
				ArrayUtil.xL(digest, 0, key, 0, filled);
				while (filled < key.Length)
				{
					buffer = new ByteBuffer();
					buffer.TX(secretBytes);
					buffer.e(hash);
					buffer.e(key, 0, filled);
					digest = exchangeHashAlgorithm.Q(buffer.F());
					ArrayUtil.xL(digest, 0, key, filled, Math.Min(length - filled, digest.Length));
					filled += digest.Length;
				}

				return key;
			}
			catch (CryptographicException ex)
			{
				string message = "Failed to calculate key '" + letter + "': " + EdiException.G(ex);
				throw new EdiException(1012, message);
			}
		}

		protected internal void SetupOutgoingCipher(string cipherName, byte[] iv, byte[] key, string macName, byte[] macKey, string compressionName)
		{
			try
			{
				// With strict kex the sequence number restarts at 0 for each new outgoing key.
				if (remoteSupportsStrictKex)
				{
					outSequence = 0;
				}

				outNonce = null;
				CreateCipher(cipherName, false, key, iv);
				// Block size in bytes is RsaCipher.gt of the cipher code divided by 8.
				outBlockSize = RsaCipher.gt(outCipher.a()) / 8;
				if (cipherName.Equals("arcfour128") ||
					cipherName.Equals("arcfour256"))
				{
					// Drop the first 1536 bytes of the key stream.
					try
					{
						// An exception while discarding the first 1536 bytes is ignored.
						outCipher.G(new byte[1536], 0, 1536, false);
					}
					catch (Exception)
					{
					}
				}

				if (macName.Equals("none"))
				{
					outHmac = null;
					outMacLength = 0;
				}
				else
				{
					// hmacName is built by StringUtil.V from the first two dash-separated parts.
					// When it is "hmacsha2" the third part picks the variant: hmac-sha2-512 gives
					// hmacsha512, while hmac-sha2-256 or no third part gives hmacsha256.
					string[] parts = StringUtil.su(macName, "-");
					string hmacName = StringUtil.V("", parts, 0, 2);
					if (hmacName.Equals("hmacsha2"))
					{
						if (parts.Length >= 3 && !parts[2].Equals("256"))
						{
							hmacName = "hmacsha" + parts[2];
						}
						else
						{
							hmacName = "hmacsha256";
						}
					}

					outEncryptThenMac = parts[parts.Length - 1].Equals("etm@openssh.com");
					outHmac = null;
					outUmac = null;
					if (hmacName.StartsWith("umac", StringComparison.Ordinal))
					{
						if (EmptyBytes.dxl)
						{
							throw new CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
						}

						// Lengths are in bits until the final division: umac64 names give 64 and
						// other umac names 128 (8 or 16 bytes), HMACs give 8 * Gu(), and any name
						// containing -96 is forced to 96, i.e. 12 bytes.
						outMacLength = hmacName.StartsWith("umac64", StringComparison.Ordinal) ? 64 : 128;
						outUmac = new RsaCipher();
						outUmac.Gt(macKey, outMacLength);
					}
					else
					{
						outHmac = new RsaCipher();
						outHmac.t(hmacName, macKey);
						outMacLength = 8 * outHmac.Gu();
					}

					if (macName.IndexOf("-96", StringComparison.Ordinal) > -1)
					{
						outMacLength = 96;
					}

					outMacLength /= 8;
				}

				if (compressionName.Equals("zlib"))
				{
					deflater = new Deflater2();
					deflateBuffer = new byte[65536];
				}
				else
				{
					deflater = null;
					deflateBuffer = null;
				}

				deflateHeaderWritten = false;
			}
			catch (CryptographicException ex)
			{
				string message = "Error calculating encryption keyset: " + EdiException.G(ex);
				throw new EdiException(1006, message);
			}
		}

		/// <summary>
		/// Creates the cipher for one direction from the algorithm name,
		/// key and initialization vector.
		/// </summary>
		protected internal void CreateCipher(string cipherName, bool incoming, byte[] key, byte[] iv)
		{
			if (incoming)
			{
				inCipher = new RsaCipher();
			}
			else
			{
				outCipher = new RsaCipher();
			}

			// GCM names map to "aes-gcm" with a copy of the IV as the per-packet nonce.
			// chacha20-poly1305 splits the key into a 32-byte main key and a second 32-byte
			// length-field key, with the nonce built from the sequence number. -ctr names run the
			// block cipher in ECB and keep an IV copy as counter for TransformBytes. Everything
			// else is CBC with no counter.
			if ((cipherName.EndsWith("-gcm@openssh.com", StringComparison.Ordinal) && cipherName.StartsWith("aes", StringComparison.Ordinal)) ||
				(cipherName.EndsWith("_GCM", StringComparison.Ordinal) && cipherName.StartsWith("AEAD_AES_", StringComparison.Ordinal)))
			{
				if (incoming)
				{
					inNonce = (byte[]) iv.Clone();
					inCipher.D("aes-gcm", key, iv, true, CipherMode.CBC, PaddingMode.None);
				}
				else
				{
					outNonce = (byte[]) iv.Clone();
					outCipher.D("aes-gcm", key, iv, false, CipherMode.CBC, PaddingMode.None);
				}
			}
			else if (cipherName.ToLower(CultureInfo.InvariantCulture).Equals("chacha20-poly1305@openssh.com"))
			{
				if (EmptyBytes.dxl)
				{
					throw new EdiException(702, "Could not create symmetric algorithm: " + cipherName + ". Not supported in FIPS mode.");
				}

				// key must hold at least 64 bytes here.
				byte[] mainKey = new byte[32];
				ArrayUtil.xL(key, 0, mainKey, 0, 32);
				if (incoming)
				{
					// The sequence number is masked to its low 32 bits before StringUtil.Gu builds
					// the nonce.
					inNonce = StringUtil.Gu(inSequence & 4294967295L);
					inCipher.D("chacha20-poly1305", mainKey, iv, true, CipherMode.CBC, PaddingMode.None);
					inHeaderKey = StringUtil.V(key, 32, 32);
				}
				else
				{
					outNonce = StringUtil.Gu(outSequence & 4294967295L);
					outCipher.D("chacha20-poly1305", mainKey, iv, false, CipherMode.CBC, PaddingMode.None);
					outHeaderKey = StringUtil.V(key, 32, 32);
				}
			}
			else if (cipherName.EndsWith("-ctr", StringComparison.Ordinal))
			{
				// The -ctr suffix is removed and any aes* name becomes "aes"; s() is tried first
				// and D() is the fallback if it throws, as in the CBC branch.
				cipherName = StringUtil.k(cipherName, 0, cipherName.Length - 4);
				if (cipherName.StartsWith("aes", StringComparison.Ordinal))
				{
					cipherName = "aes";
				}

				if (incoming)
				{
					inNonce = (byte[]) iv.Clone();
					try
					{
						inCipher.s(cipherName, key, EmptyBytes.f, false, CipherMode.ECB, PaddingMode.None, 1, "");
					}
					catch (Exception)
					{
						inCipher.D(cipherName, key, EmptyBytes.f, false, CipherMode.ECB, PaddingMode.None);
					}
				}
				else
				{
					outNonce = (byte[]) iv.Clone();
					try
					{
						outCipher.s(cipherName, key, EmptyBytes.f, false, CipherMode.ECB, PaddingMode.None, 1, "");
					}
					catch (Exception)
					{
						outCipher.D(cipherName, key, EmptyBytes.f, false, CipherMode.ECB, PaddingMode.None);
					}
				}
			}
			else
			{
				// A -cbc suffix is removed and aes* or arcfour* names become the family name;
				// arcfour names therefore also land in this branch.
				if (cipherName.EndsWith("-cbc", StringComparison.Ordinal))
				{
					cipherName = StringUtil.k(cipherName, 0, cipherName.Length - 4);
				}

				if (cipherName.StartsWith("aes", StringComparison.Ordinal))
				{
					cipherName = "aes";
				}

				if (cipherName.StartsWith("arcfour", StringComparison.Ordinal))
				{
					cipherName = "arcfour";
				}

				if (incoming)
				{
					inNonce = null;
					try
					{
						inCipher.s(cipherName, key, iv, true, CipherMode.CBC, PaddingMode.None, 1, "");
					}
					catch (Exception)
					{
						inCipher.D(cipherName, key, iv, true, CipherMode.CBC, PaddingMode.None);
					}
				}
				else
				{
					outNonce = null;
					try
					{
						outCipher.s(cipherName, key, iv, false, CipherMode.CBC, PaddingMode.None, 1, "");
					}
					catch (Exception)
					{
						outCipher.D(cipherName, key, iv, false, CipherMode.CBC, PaddingMode.None);
					}
				}
			}
		}

		protected internal void SetupIncomingCipher(string cipherName, byte[] iv, byte[] key, string macName, byte[] macKey, string compressionName)
		{
			try
			{
				// Mirror of SetupOutgoingCipher for received data; inMac is sized to the MAC
				// length here.
				if (remoteSupportsStrictKex)
				{
					inSequence = 0;
				}

				inNonce = null;
				CreateCipher(cipherName, true, key, iv);
				inBlockSize = RsaCipher.gt(inCipher.a()) / 8;
				if (cipherName.Equals("arcfour128") ||
					cipherName.Equals("arcfour256"))
				{
					try
					{
						inCipher.p(new byte[1536], 0, 1536, false);
					}
					catch (Exception)
					{
					}
				}

				if (macName.Equals("none"))
				{
					inHmac = null;
					inMacLength = 0;
				}
				else
				{
					string[] parts = StringUtil.su(macName, "-");
					string hmacName = StringUtil.V("", parts, 0, 2);
					if (hmacName.Equals("hmacsha2"))
					{
						if (parts.Length >= 3 && !parts[2].Equals("256"))
						{
							hmacName = "hmacsha" + parts[2];
						}
						else
						{
							hmacName = "hmacsha256";
						}
					}

					inEncryptThenMac = parts[parts.Length - 1].Equals("etm@openssh.com");
					inHmac = null;
					inUmac = null;
					if (hmacName.StartsWith("umac", StringComparison.Ordinal))
					{
						if (EmptyBytes.dxl)
						{
							throw new CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
						}

						inMacLength = hmacName.StartsWith("umac64", StringComparison.Ordinal) ? 64 : 128;
						inUmac = new RsaCipher();
						inUmac.Gt(macKey, inMacLength);
					}
					else
					{
						inHmac = new RsaCipher();
						inHmac.t(hmacName, macKey);
						inMacLength = 8 * inHmac.Gu();
					}

					if (macName.IndexOf("-96", StringComparison.Ordinal) > -1)
					{
						inMacLength = 96;
					}

					inMacLength /= 8;
				}

				inMac = new byte[inMacLength];
				if (compressionName.Equals("zlib"))
				{
					inflater = new Inflater();
					inflateBuffer = new byte[65536];
				}
				else
				{
					inflater = null;
					inflateBuffer = null;
				}

				inflateHeaderRead = false;
			}
			catch (CryptographicException ex)
			{
				string message = "Error calculating decryption keyset: " + EdiException.G(ex);
				throw new EdiException(1006, message);
			}
		}

		// Returns the number of bytes written to the output array.
		protected internal int TransformBytes(byte[] counter, byte[] input, int inputOffset, int count, byte[] output, int outputOffset, bool incoming)
		{
			byte[] transformed;
			if (counter != null)
			{
				// With a counter this is counter mode: enough counter blocks to cover count are
				// built, the counter advancing once per block, run through the direction's cipher
				// and XORed with the input. Example: 40 bytes with a 16-byte counter use 3 blocks
				// (48 bytes) and advance the counter by 3, so the last 8 keystream bytes go
				// unused; DecryptReceived passes whole blocks only.
				int blocks = (count + counter.Length - 1) / counter.Length;
				transformed = new byte[blocks * counter.Length];
				int index = 0;
				while (index < blocks)
				{
					ArrayUtil.xL(counter, 0, transformed, counter.Length * index, counter.Length);
					IncrementCounter(counter);
					index++;
				}

				if (incoming)
				{
					transformed = inCipher.p(transformed, 0, transformed.Length, false);
				}
				else
				{
					transformed = outCipher.G(transformed, 0, transformed.Length, false);
				}

				index = 0;
				while (index < count)
				{
					output[outputOffset + index] = (byte) (transformed[index] ^ input[inputOffset + index]);
					index++;
				}

				return count;
			}

			// Without a counter the cipher output is copied as it is and its length returned.
			if (incoming)
			{
				transformed = inCipher.p(input, inputOffset, count, false);
			}
			else
			{
				transformed = outCipher.G(input, inputOffset, count, false);
			}

			ArrayUtil.xL(transformed, 0, output, outputOffset, transformed.Length);
			return transformed.Length;
		}

		public static void IncrementCounter(byte[] counter)
		{
			// Big-endian increment with carry: {0x00, 0xFF} becomes {0x01, 0x00}, and an all-0xFF
			// counter wraps to zeros.
			int index = counter.Length - 1;
			while (index >= 0)
			{
				if ((counter[index] & 255) == 255)
				{
					counter[index] = 0;
				}
				else
				{
					counter[index] = (byte) (counter[index] + 1);
					break;
				}

				index--;
			}
		}

		/// <summary>
		/// Returns the key type of the local key, 0 if it has no private key.
		/// </summary>
		protected internal int GetLocalKeyType()
		{
			int keyType;
			// Otherwise the raw Qg() code; elsewhere 1 goes with RSA names, 3 with ECDSA names, 4
			// with Ed25519 and Ed448 names and other values with DSS.
			bool missing = localKey == null || !localKey.Qt();
			if (missing)
			{
				keyType = 0;
			}
			else
			{
				keyType = localKey.Qg();
			}

			return keyType;
		}

		protected internal byte[] EncodeHostKeyBlob(CertificateEntry key)
		{
			ByteBuffer blob = new ByteBuffer();
			// Public parts only. RSA writes name, exponent and modulus; pairs with eV() true write
			// their name and eyg; other EC pairs write "ecdsa-sha2-" + curve, the curve and
			// pair.k(false); the remaining case writes an empty name, then P, Q, G and Y.
			object parameters = ExtractKeyParameters(key, true);
			if (parameters is RSAParameters)
			{
				RSAParameters rsa = (RSAParameters) parameters;
				blob.Tr("ssh-rsa");
				blob.TX(new BigNumber(1, rsa.Exponent).p());
				blob.TX(new BigNumber(1, rsa.Modulus).p());
			}
			else if (parameters is EcKeyPair)
			{
				EcKeyPair pair = (EcKeyPair) parameters;
				if (pair.eV())
				{
					blob.Tr(pair.Y == 3 ? "ssh-ed25519" : "ssh-ed448");
					blob.TX(pair.eyg);
				}
				else
				{
					string curve = CurveNames.l(pair.Y);
					blob.Tr("ecdsa-sha2-" + curve);
					blob.Tr(curve);
					blob.TX(pair.k(false));
				}
			}
			else
			{
				DSAParameters dsa = (DSAParameters) parameters;
				blob.Tr("");
				blob.TX(new BigNumber(1, dsa.P).p());
				blob.TX(new BigNumber(1, dsa.Q).p());
				blob.TX(new BigNumber(1, dsa.G).p());
				blob.TX(new BigNumber(1, dsa.Y).p());
			}

			byte[] encoded = blob.F();
			return encoded;
		}

		/// <summary>
		/// Selects the local key matching the algorithm and returns its public blob.
		/// </summary>
		protected internal byte[] SelectHostKeyBlob(string algorithm)
		{
			int index = 0;
			CertificateEntry candidate = null;
			// Candidates are localKey, then additionalHostKeys in order; the first whose Qg() fits
			// the algorithm becomes localKey. x509v3 names need Yr() false. With no fit localKey
			// stays as it was.
			while (index < additionalHostKeys.Count + 1)
			{
				candidate = index == 0 ? localKey : (CertificateEntry) additionalHostKeys[index - 1];
				if (candidate.Qg() == 1)
				{
					if (algorithm.Equals("ssh-rsa") ||
						algorithm.Equals("rsa-sha2-256") ||
						algorithm.Equals("rsa-sha2-512"))
					{
						break;
					}

					if (!candidate.Yr() && algorithm.Equals("x509v3-sign-rsa"))
					{
						break;
					}
				}
				else if (candidate.Qg() == 3)
				{
					if (algorithm.Equals("ecdsa-sha2-nistp256") ||
						algorithm.Equals("ecdsa-sha2-nistp384") ||
						algorithm.Equals("ecdsa-sha2-nistp521"))
					{
						break;
					}
				}
				else if (candidate.Qg() == 4)
				{
					if (algorithm.Equals("ssh-ed25519") ||
						algorithm.Equals("ssh-ed448"))
					{
						break;
					}
				}
				else
				{
					if (algorithm.Equals("ssh-dss"))
					{
						break;
					}

					if (!candidate.Yr() && algorithm.Equals("x509v3-sign-dss"))
					{
						break;
					}
				}

				candidate = null;
				index++;
			}

			if (candidate != null)
			{
				localKey = candidate;
			}

			byte[] blob;
			// Plain RSA and DSS names and any Qg() 3 or 4 key get a blob from EncodeHostKeyBlob;
			// other names, such as the x509v3 ones, use the key's own QQ() encoding.
			if (StringUtil.Ai("ssh-rsa", algorithm) ||
				StringUtil.Ai("rsa-sha2-256", algorithm) ||
				StringUtil.Ai("rsa-sha2-512", algorithm) ||
				StringUtil.Ai("rsa-sha2-256-cert-v01@openssh.com", algorithm) ||
				StringUtil.Ai("rsa-sha2-512-cert-v01@openssh.com", algorithm) ||
				StringUtil.Ai("ssh-dss", algorithm) ||
				GetLocalKeyType() == 3 ||
				GetLocalKeyType() == 4)
			{
				blob = EncodeHostKeyBlob(localKey);
			}
			else
			{
				blob = GetLocalKey().QQ();
			}

			return blob;
		}

		protected internal DataChannel2 OpenChannel(string channelType)
		{
			// Passes no extra arguments, so it cannot open the tcpip channel types, which read
			// four of them.
			DataChannel2 channel = OpenChannelWithArgs(channelType, null);
			return channel;
		}

		protected internal DataChannel2 OpenChannelWithArgs(string channelType, object[] args)
		{
			// The channel is registered before the open is sent so the reply can be matched by id.
			DataChannel2 channel = CreateChannel(channelType);
			SendChannelOpen(channel, args);
			return channel;
		}

		public void SendChannelOpen(DataChannel2 channel, object[] args)
		{
			if (!cq())
			{
				throw new EdiException(1001, "Action impossible while not connected.");
			}

			string channelType = channel.GetChannelType();
			ByteBuffer message = CreateMessage(90);
			message.Tr(channelType);
			message.TH(channel.GetLocalChannelId());
			message.TH(channel.GetWindowSpace());
			message.TH(channel.GetMaxPacketSize());
			// Forwarding types append args[0] as string, args[1] as int, args[2] as string and
			// args[3] as int; wrong types throw InvalidCastException and null args a
			// NullReferenceException.
			if (StringUtil.Ai(channelType, "direct-tcpip") ||
				StringUtil.Ai(channelType, "forwarded-tcpip"))
			{
				message.Tr((string) args[0]);
				message.TH((int) args[1]);
				message.Tr((string) args[2]);
				message.TH((int) args[3]);
			}

			byte[] expected = new byte[2];
			expected[0] = 91;
			expected[1] = 92;
			// Waits for 91 (CHANNEL_OPEN_CONFIRMATION) or 92 (CHANNEL_OPEN_FAILURE). On 91 the
			// peer's id, window (TS(4)) and packet size are stored and both hooks run; on 92 the
			// channel is removed and 1020 thrown. A reply for an unknown id, with
			// ignoreInvalidPackets set, is ignored.
			ByteBuffer reply = SendAndWaitForReply(message, expected);
			int replyType = GetMessageType(reply);
			switch (replyType)
			{
			case 91:
				channel = GetChannelFromMessage(reply, false);
				if (channel == null)
				{
					break;
				}

				channel.SetRemoteParams(reply.k(), reply.TS(4), reply.k());
				LogInfo("Successfully opened \"" + channel.GetChannelType() + "\" channel [" + channel.GetChannelArgs() + "].");
				OnChannelOpened(channel);
				OnChannelReady(channel);
				break;
			case 92:
				channel = GetChannelFromMessage(reply, false);
				if (channel == null)
				{
					break;
				}

				channels.Remove(channel.GetChannelArgs());
				throw new EdiException(1020, "Could not open channel.");
			}
		}

		public virtual DataChannel2 CreateChannel(string channelType)
		{
			// Circular search from lastChannelId modulo GetMaxChannelCount; with 1024 and id 1023
			// in use, 0 is tried next. Coming back to the starting id means every id is taken, and
			// 1020 is thrown.
			int channelId = lastChannelId;
			while (CollectionUtil.G((IDictionary) channels, "" + channelId) != null)
			{
				channelId = (channelId + 1) % GetMaxChannelCount();
				if (channelId == lastChannelId)
				{
					throw new EdiException(1020, "No channels available.");
				}
			}

			lastChannelId = channelId;
			LogInfo("Attempting to open \"" + channelType + "\" channel [" + channelId + "].");
			DataChannel2 channel = CreateChannelInstance(this, channelType, "" + channelId);
			// Locally opened channels get maxWindowSize and maxPacketSize.
			channel.SetWindowParams(channelId, maxWindowSize, maxPacketSize);
			CollectionUtil.G((IDictionary) channels, "" + channelId, channel);
			return channel;
		}

		protected internal virtual void HandleChannelOpen(ByteBuffer message)
		{
			// Same id search as CreateChannel; lastChannelId is updated even when the open is
			// refused, and the CHANNEL_OPEN case in HandleMessage relies on it naming the new
			// channel.
			int channelId = lastChannelId;
			while (CollectionUtil.G((IDictionary) channels, "" + channelId) != null)
			{
				channelId = (channelId + 1) % GetMaxChannelCount();
				if (channelId == lastChannelId)
				{
					throw new EdiException(1020, "No channels available.");
				}
			}

			lastChannelId = channelId;
			string channelType = message.QQ();
			int senderId = message.k();
			long windowSize = message.k();
			int packetSize = message.k();
			// All bytes after the packet size are passed on for the approval decision.
			byte[] data = message.bL(message.Q(), message.N() - message.Q());
			bool[] accept = new bool[1];
			ApproveChannelOpen("" + channelId, channelType, data, accept);
			if (!accept[0])
			{
				// Refusal sends CHANNEL_OPEN_FAILURE with reason 2 and a fixed text; no channel is
				// stored.
				message = CreateMessage(92);
				message.TH(senderId);
				message.TH(2);
				message.Tr("Connection denied by software.");
				message.Tr("");
			}
			else
			{
				DataChannel2 channel = CreateChannelInstance(this, channelType, "" + channelId);
				// Accepted channels get a fixed 1048576-byte window and 16384-byte packets rather
				// than maxWindowSize and maxPacketSize, and take the peer's values before the
				// confirmation (91) is built.
				channel.SetWindowParams(lastChannelId, 1048576, 16384);
				channel.SetRemoteParams(senderId, windowSize, packetSize);
				CollectionUtil.G((IDictionary) channels, "" + channelId, channel);
				message = CreateMessage(91);
				message.TH(channel.GetRemoteId());
				message.TH(channel.GetLocalChannelId());
				message.TH(channel.GetWindowSpace());
				message.TH(channel.GetMaxPacketSize());
				OnChannelOpened(channel);
			}

			SendMessage(message);
		}

		protected internal virtual DataChannel2 CreateChannelInstance(SshSession session, string channelType, string channelId)
		{
			// A null id becomes "".
			DataChannel2 channel = new DataChannel2(session, channelType, channelId ?? "");
			return channel;
		}

		protected internal DataChannel2 GetChannel(string channelId)
		{
			// Throws 1021 instead of returning null.
			if (!channels.ContainsKey(channelId))
			{
				throw new EdiException(1021, "Invalid channel id.");
			}

			DataChannel2 channel = (DataChannel2) CollectionUtil.G((IDictionary) channels, channelId);
			return channel;
		}

		protected internal DataChannel2 GetChannelFromMessage(ByteBuffer message, bool consumeWindow)
		{
			// The first field after the type is the local channel id. Unknown ids yield null with
			// ignoreInvalidPackets, else error 1023.
			string channelId = "" + message.k();
			if (!channels.ContainsKey(channelId))
			{
				if (ignoreInvalidPackets)
				{
					return null;
				}

				string error = "Received channel message with an invalid channel id.";
				throw new EdiException(1023, error);
			}

			DataChannel2 channel = (DataChannel2) CollectionUtil.G((IDictionary) channels, channelId);
			if (consumeWindow)
			{
				// With consumeWindow the value of message.N() is taken from the local window. Once
				// the space is used up an adjust is sent at once, unless a rekey is pending, kex
				// is not done or the channel is not readable; NEWKEYS handling later tops up
				// windows left exhausted.
				int size = message.N();
				channel.ConsumeWindow(size);
				if (channel.GetWindowSpace() <= 0)
				{
					if (!rekeyRequested && IsKexDone() && channel.IsReadable())
					{
						SendWindowAdjust(channel);
					}
				}
			}

			return channel;
		}

		protected internal void SendWindowAdjust(DataChannel2 channel)
		{
			// Tops the window back up to maxWindowSize: space 0 gives an adjustment of 1048576,
			// space -100 gives 1048676.
			int adjustment = maxWindowSize - channel.GetWindowSpace();
			ByteBuffer message = CreateMessage(93);
			message.TH(channel.GetRemoteId());
			message.TH(adjustment);
			SendMessage(message);
			channel.ExpandWindow(adjustment);
		}

		public void FinishChannel(DataChannel2 channel)
		{
			// EOF first unless SendEOFBeforeCloseChannel was turned off.
			if (sendEofBeforeClose)
			{
				channel.SendEof();
			}

			channel.SendClose();
		}

		// Requests a service on the server.
		protected internal void RequestService(string service)
		{
			LogInfo("Requesting service: \"" + service + "\".");
			// SSH_MSG_SERVICE_REQUEST (5), waiting for SERVICE_ACCEPT (6); other packets meanwhile
			// go through HandleMessage.
			ByteBuffer message = CreateMessage(5);
			message.Tr(service);
			SendAndWaitForType(message, (byte) 6);
			LogInfo("Service request \"" + service + "\" accepted.");
		}

		/// <summary>
		/// Negotiates one algorithm from the local and remote lists.
		/// </summary>
		private string NegotiateAlgorithm(string[] localAlgorithms, string[] remoteAlgorithms, string description)
		{
			string selected = PickCommonAlgorithm(localAlgorithms, remoteAlgorithms);
			if (selected == null)
			{
				string message = "Could not negotiate " + description + " algorithm. Remote host supports the following algorithms: \"" + StringUtil.ms(remoteAlgorithms, ",") + "\".";
				throw new EdiException(1003, message);
			}

			LogInfo("Selected " + description + " algorithm: \"" + selected + "\".");
			return selected;
		}

		/// <summary>
		/// Searches both candidate lists and returns the first match.
		/// </summary>
		protected internal static string FindFirstMatch(string[] first, string[] second)
		{
			// The outer loop runs over first, so first's order decides and first's spelling is
			// returned; null when nothing matches or either list is empty.
			int outer = 0;
			while (outer < first.Length)
			{
				int inner = 0;
				while (inner < second.Length)
				{
					bool matched = StringUtil.Ai(first[outer], second[inner]);
					if (matched)
					{
						return first[outer];
					}

					inner++;
				}

				outer++;
			}

			return null;
		}

		public static int GetMessageType(ByteBuffer message)
		{
			// Reads offset 0, which for received payloads is the type byte.
			int type = message.m(0);
			return type;
		}

		protected internal virtual void HandleWindowAdjust(DataChannel2 channel, int amount)
		{
			// More window may release buffered data first. Bit 1 is cleared only if window remains
			// afterwards and EK() is 0; OnChannelReady then runs when no queue bits remain.
			channel.ExpandRemoteWindow(amount);
			FlushBufferedChannelData(channel);
			if (channel.GetRemoteWindow() > 0 && EK() == 0)
			{
				channel.SetQueuedCount(channel.GetQueuedCount() & ~1);
				if (channel.IsQueueEmpty())
				{
					OnChannelReady(channel);
				}
			}
		}

		private void FlushBufferedChannelData(DataChannel2 channel)
		{
			// Sends buffered bytes in chunks until ComputeChunkSize returns 0 or less, then
			// discards exactly what was sent; the rest stays buffered for the next adjust.
			int offset = 0;
			while (offset <= channel.GetBufferedCount())
			{
				int chunk = channel.ComputeChunkSize(channel.GetBufferedCount() - offset, maxPacketSize);
				if (chunk <= 0)
				{
					break;
				}

				SendChannelData(channel, channel.GetBufferedBytes(), offset, chunk);
				offset += chunk;
			}

			if (offset > 0)
			{
				channel.DiscardBuffered(offset);
			}
		}

		private void FlushPendingOutput(bool nonBlocking)
		{
			// Nothing to do when the buffer is empty.
			if (pendingOutput.V() <= 0)
			{
				return;
			}

			if (nonBlocking)
			{
				// Non-blocking: the buffer is taken and cleared before sending, because
				// SendPacketRaw re-queues any unsent tail itself on 135, which is then reported as
				// 1130. Blocking: fW sends it and the buffer is cleared afterwards.
				try
				{
					byte[] data = pendingOutput.X();
					pendingOutput.y();
					SendPacketRaw(data, data.Length);
				}
				catch (EdiException ex)
				{
					if (ex.G() == 135)
					{
						throw new EdiException(1130, "operation would block");
					}

					throw ex;
				}
			}
			else
			{
				fW(pendingOutput.X(), 1);
				pendingOutput.y();
			}
		}

		internal void UpdateChannelFlags(int flag)
		{
			try
			{
				// If queued bytes still cannot go, flags stay set and no channel is told it is
				// ready. Flag 1 clears bit 4 and flag 2 clears bit 2 on every channel; channels
				// with no bits left get OnChannelReady.
				FlushPendingOutput(true);
			}
			catch (EdiException ex)
			{
				if (ex.G() == 135)
				{
					return;
				}

				throw ex;
			}

			IEnumerator keys = CollectionUtil.H((IDictionary) channels);
			while (keys.MoveNext())
			{
				DataChannel2 channel = (DataChannel2) CollectionUtil.G((IDictionary) channels, keys.Current);
				if (flag == 1)
				{
					channel.SetQueuedCount(channel.GetQueuedCount() & ~4);
				}
				else if (flag == 2)
				{
					channel.SetQueuedCount(channel.GetQueuedCount() & ~2);
				}

				if (channel.IsQueueEmpty())
				{
					OnChannelReady(channel);
				}
			}
		}

		/// <summary>
		/// Handles a received packet; returns false when it is left for a waiting caller.
		/// </summary>
		protected internal virtual bool HandleMessage(ByteBuffer message)
		{
			DataChannel2 channel = null;
			// Any received packet counts as a keep-alive answer: the deadline moves one interval
			// ahead and the missed count resets.
			nextKeepAliveTicks = ArrayUtil.a() + GetKeepAliveInterval() * 1000;
			keepAliveMissed = 0;
			// While a rekey is pending only KEXINIT is processed; it clears the request and resets
			// kexState. Everything else returns false and waits in receivedPackets until NEWKEYS
			// replays it.
			if (rekeyRequested && GetMessageType(message) == 20) // SSH_MSG_KEXINIT
			{
				kexState = 0;
				rekeyRequested = false;
			}
			else if (rekeyRequested)
			{
				return false;
			}

			int type = GetMessageType(message);
			switch (type)
			{
			case 1:
			{
				// SSH_MSG_DISCONNECT: reason and description are logged, the language tag skipped,
				// then G(false, false) is called.
				int reason = message.k();
				string description = message.QQ();
				message.QQ();
				LogInfo("Disconnected: [" + reason + "] " + description);
				G(false, false);
				return true;
			}
			case 2:
			case 4:
			{
				// IGNORE and DEBUG are normally dropped. During the first exchange with strict kex
				// they are refused: when t() is false G(false, false) is called first, and either
				// way 1024 is thrown.
				if (remoteSupportsStrictKex && completedKexCount == 0 && kexState != 4)
				{
					if (!t())
					{
						LogImportant("Received unexpected message SSH_MSG_IGNORE during key exchange, disconnecting the connection.");
						G(false, false);
					}

					throw new EdiException(1024, "Received unexpected message SSH_MSG_IGNORE.");
				}

				return true;
			}
			case 7:
			{
				// RFC 8308 SSH_MSG_EXT_INFO
				if (kexState != 4)
				{
					throw new EdiException(13003, "Received unexpected message SSH_MSG_EXT_INFO.");
				}

				// EXT_INFO is refused before keys are active. Of the extensions only
				// server-sig-algs is kept, in remoteSignatureAlgorithms; the rest are read and
				// skipped.
				int count = message.k();
				int index = 0;
				while (index < count)
				{
					string name = message.QQ();
					string value = message.QQ();
					if (name.Equals("server-sig-algs"))
					{
						remoteSignatureAlgorithms = value;
						if (logLevel >= 2)
						{
							string[] algorithms = StringUtil.m(remoteSignatureAlgorithms, ",", true);
							LogMessage(2, "Reading remote enabled public key signature algorithms: \r\n        " + StringUtil.ms(algorithms, ",\r\n        "));
						}
					}

					index++;
				}

				return true;
			}
			case 20:
			{
				// A KEXINIT while keys are active is a peer-started rekey, answered with our own
				// KEXINIT before processing; in mid-exchange (state not 0) it is an error.
				if (kexState == 4)
				{
					LogInfo("Server requested renegotiation of SSH session keys. Beginning key exchange.");
					SendKexInit();
				}
				else if (kexState != 0)
				{
					throw new EdiException(13003, "Received unexpected message SSH_MSG_KEXINIT during kex exchange.");
				}

				ProcessKexInit(message);
				kexState = 1;
				return true;
			}
			case 21:
			{
				// NEWKEYS is only valid in state 3. Afterwards delayed compression may start, the
				// byte counter resets, bit 2 is cleared on channels, exhausted windows are topped
				// up and packets held during the exchange are replayed.
				if (kexState != 3)
				{
					throw new EdiException(13003, "Received unexpected message SSH_MSG_NEWKEYS.");
				}

				ActivateKeys();
				if (sendLocalKeysAfterRemoteKeys)
				{
					SendLocalKeys();
				}

				LogInfo("Key exchange complete.");
				if (channelsAllowed && serverCompressionName.Equals("zlib@openssh.com"))
				{
					EnableCompression();
				}

				completedKexCount++;
				kexState = 4;
				bytesSinceKex = 0;
				UpdateChannelFlags(2);
				ICollection values = channels.Values;
				IEnumerator items = CollectionUtil.i(values);
				while (items.MoveNext())
				{
					DataChannel2 openChannel = (DataChannel2) items.Current;
					if (openChannel.GetWindowSpace() <= 0)
					{
						SendWindowAdjust(openChannel);
					}
				}

				ProcessQueuedPackets();
				return true;
			}
			case 94:
			{
				// Channel data before keys are active is queued by returning false.
				if (kexState != 4)
				{
					return false;
				}

				channel = GetChannelFromMessage(message, true);
				if (channel != null)
				{
					// Data refreshes a set idle deadline, then goes to the first applicable
					// reader: fixed-length request, packet limit or delimiter, suspended channel,
					// else OnChannelRequest.
					if (channel.GetWindowSize() > 0)
					{
						channel.SetPosition(ArrayUtil.a() + channel.GetWindowSize() * d);
					}

					if (channel.GetRequestedLength() > 0)
					{
						channel.ReceiveFixed(message.QY());
					}
					else if (channel.GetPacketLimit() > 0 || channel.GetDelimiter().Length > 0)
					{
						channel.ReceiveDelimited(message.QY());
					}
					else if (channel.IsSuspended)
					{
						channel.HandleMessage(message);
					}
					else
					{
						OnChannelRequest(channel, message);
					}
				}

				return true;
			}
			case 93:
			{
				channel = GetChannelFromMessage(message, false);
				if (channel != null)
				{
					HandleWindowAdjust(channel, message.k());
				}

				return true;
			}
			case 98:
			{
				channel = GetChannelFromMessage(message, true);
				if (channel == null)
				{
					return true;
				}

				string requestType = message.QQ();
				bool wantReply = message.S();
				bool[] success = new bool[1];
				bool isKeepAlive = StringUtil.Ai(requestType, "keepalive@openssh.com");
				if (puttyCompatible && StringUtil.Ai(requestType, "winadj@putty.projects.tartarus.org"))
				{
					keyRenegotiationThreshold = 0;
				}
				else if (isKeepAlive)
				{
					success[0] = true;
				}
				else
				{
					HandleChannelRequest(channel, requestType, message, success);
				}

				if (wantReply)
				{
					ByteBuffer reply;
					if (success[0])
					{
						reply = CreateMessage(99);
					}
					else
					{
						reply = CreateMessage(100);
					}

					reply.TH(channel.GetRemoteId());
					channel.SendMessage(reply);
				}

				// OnChannelRequestUnhandled runs after the reply and only for successful requests
				// other than keepalive.
				if (success[0] && !isKeepAlive)
				{
					OnChannelRequestUnhandled(channel, requestType, message);
				}

				return true;
			}
			case 95:
			{
				channel = GetChannelFromMessage(message, true);
				if (channel != null)
				{
					OnExtendedData(channel, message);
				}

				return true;
			}
			case 96:
			{
				channel = GetChannelFromMessage(message, false);
				if (channel == null)
				{
					return true;
				}

				LogInfo("Reached end of data channel [" + channel.GetChannelArgs() + "].");
				OnChannelDataEnd(channel);
				return true;
			}
			case 97:
			{
				channel = GetChannelFromMessage(message, false);
				if (channel == null)
				{
					return true;
				}

				// CLOSE is answered through FinishChannel before the channel is removed by its
				// local id.
				FinishChannel(channel);
				channels.Remove("" + channel.GetLocalChannelId());
				LogInfo("SSH channel [" + channel.GetChannelArgs() + "] closed.");
				OnChannelClosed(channel);
				return true;
			}
			case 90:
			{
				// Peer opens stay queued until channelsAllowed is set.
				if (!channelsAllowed)
				{
					return false;
				}

				HandleChannelOpen(message);
				try
				{
					// HandleChannelOpen left lastChannelId on the id it used; if the open was
					// refused GetChannel throws 1021, Tc reports it and OnChannelReady is skipped.
					// Accepted channels get the default idle timeout when one is set.
					channel = GetChannel("" + lastChannelId);
					if (GetDefaultChannelIdleTimeout() > 0)
					{
						channel.SetWindowSize(GetDefaultChannelIdleTimeout());
						channel.SetPosition(ArrayUtil.a() + channel.GetWindowSize() * d);
					}
				}
				catch (EdiException ex)
				{
					Tc(ex);
				}

				if (channel != null)
				{
					OnChannelReady(channel);
				}

				return true;
			}
			case 80:
			{
				int position = message.Q();
				string requestName = message.QQ();
				bool wantReply = message.S();
				if (StringUtil.Ai(requestName, "keepalive@openssh.com"))
				{
					if (wantReply)
					{
						ByteBuffer reply = CreateMessage(82);
						SendMessage(reply);
					}

					return true;
				}

				message.u(position);
				return false;
			}
			default:
				return false;
			}
		}

		private void ProcessQueuedPackets()
		{
			lock (dxr)
			{
				// Replays held packets in order. The first one HandleMessage still declines ends
				// the replay and is removed anyway by the finally, so it is dropped; type 82
				// counts as handled.
				while (receivedPackets.Count > 0)
				{
					try
					{
						ByteBuffer message = (ByteBuffer) receivedPackets[0];
						bool handled = HandleMessage(message) ||
							GetMessageType(message) == 82;
						if (!handled)
						{
							return;
						}
					}
					finally
					{
						receivedPackets.RemoveAt(0);
					}
				}
			}
		}

		/// <summary>
		/// Initializes compression and decompression once delayed compression starts.
		/// </summary>
		protected internal void EnableCompression()
		{
			// Both directions start compressing together, whatever the client compression name.
			// Bytes parked in pendingInput after USERAUTH_SUCCESS are fed back through
			// ProcessReceivedData with the inflater in place, then nW(true) is called.
			inflater = new Inflater();
			inflateBuffer = new byte[65536];
			inflateHeaderRead = false;
			deflater = new Deflater2();
			deflateBuffer = new byte[65536];
			deflateHeaderWritten = false;
			if (pendingInput.V() > 0)
			{
				ProcessReceivedData(pendingInput.X(), false);
				pendingInput.y();
			}

			nW(true);
		}

		// Encrypts or decrypts the packet length field of a chacha20-poly1305 packet.
		private int CryptPacketLength(byte[] data, int offset, byte[] nonce, byte[] output, int outputOffset, bool incoming)
		{
			// A new chacha20 instance keyed with the direction's header key and the packet nonce
			// is built per call. With output given, the 4 transformed bytes are written there and
			// 0 returned; otherwise they are decoded with StringUtil.X and returned as the length.
			if (EmptyBytes.dxl)
			{
				throw new EdiException("Chacha is not supported in FIPS compliance mode.");
			}

			byte[] header = StringUtil.V(data, offset, 4);
			RsaCipher cipher = new RsaCipher();
			cipher.D("chacha20", incoming ? inHeaderKey : outHeaderKey, nonce, false, CipherMode.CBC, PaddingMode.None);
			header = cipher.G(header, 0, 4, true);
			if (output != null)
			{
				ArrayUtil.xL(header, 0, output, outputOffset, 4);
				return 0;
			}

			return StringUtil.X(header, 0, 4);
		}

		private void AppendInput(byte[] data, int offset, int count)
		{
			try
			{
				// A copy past the end of inBuffer is reported as 1015 rather than as an index
				// exception.
				ArrayUtil.xL(data, offset, inBuffer, inRead, count);
			}
			catch (Exception ex)
			{
				string message = "Packet processing failed: " + EdiException.G(ex);
				throw new EdiException(ex, 1015, message);
			}

			inRead += count;
		}

		// Decrypts the received bytes that are available.
		private void DecryptReceived()
		{
			// AEAD packets are decrypted in one step once all inPacketLength bytes, tag included,
			// are in. When inCipher.a() is 15 the body must be whole 16-byte blocks. The length
			// bytes go to inCipher.y with inNonce, the plaintext is written back from offset 4,
			// and inNonce advances once per packet.
			if (IsInAead())
			{
				if (inRead >= inPacketLength)
				{
					try
					{
						if (inCipher.a() == 15 && ((inPacketLength - 4 - 16) % 16) != 0)
						{
							throw new EdiException(1014, "Invalid packet.");
						}

						byte[] header = new byte[4];
						ArrayUtil.xL(inBuffer, 0, header, 0, header.Length);
						inCipher.y(inNonce, 16, header, true);
						byte[] plain = inCipher.H(inBuffer, 4, inRead - inDecrypted - 4, true);
						ArrayUtil.xL(plain, 0, inBuffer, inDecrypted + 4, plain.Length);
						IncrementCounter(inNonce);
						inDecrypted += plain.Length;
					}
					catch (Exception ex)
					{
						string message = "Packet decryption failed: " + EdiException.G(ex);
						throw new EdiException(1015, message);
					}
				}
			}
			else if (inCipher != null && !inCipher.S())
			{
				// Other ciphers decrypt only whole blocks beyond inDecrypted: with 45 bytes read,
				// 16 decrypted and 16-byte blocks, 29 are waiting, 16 are decrypted now and 13
				// wait for more input.
				int available = (inRead - inDecrypted) / inBlockSize * inBlockSize;
				if (available > 0)
				{
					try
					{
						inDecrypted += TransformBytes(inNonce, inBuffer, inDecrypted, available, inBuffer, inDecrypted, true);
					}
					catch (Exception ex)
					{
						string message = "Packet decryption failed: " + EdiException.G(ex);
						throw new EdiException(1015, message);
					}
				}
			}
		}

		/// <summary>
		/// Receives bytes from the SSH server and decrypts them into packets.
		/// </summary>
		public override void ProcessReceivedData(byte[] data, bool last)
		{
			try
			{
				// Debug dumps of the received bytes and receive state, written only with LogDebug.
				if (logDebug)
				{
					WriteDebug("Received " + data.Length + " bytes:\r\n" + ToHex(data));
					WriteDebug("Parameters:\r\n  SingleLineMode:  " + tQ() +
						"\r\n  ProcessState:    " + inState +
						"\r\n  InRead:          " + inRead +
						"\r\n  InDecrypted:     " + inDecrypted +
						"\r\n  InPacketLength:  " + inPacketLength +
						"\r\n  BlockSize:       " + inBlockSize +
						"\r\n  InMacLength:     " + inMacLength +
						"\r\n  InMacIndex:      " + inMacIndex +
						"\r\n");
				}

				// Nothing is parsed while tQ() is true.
				if (tQ())
				{
					return;
				}

				int remaining = data.Length;
				int position = 0;
				// One pass per packet piece: the loop may finish a packet begun in an earlier call
				// and start the next one in the same chunk, which is why all receive state lives
				// in fields.
				while (remaining > 0)
				{
					int count = 0;
					if (inState == 0)
					{
						// A new packet resets the counters. Under encrypt-then-MAC the HMAC starts
						// with the sequence number now, since ciphertext is fed to it as it
						// arrives.
						inPacketLength = inRead = inDecrypted = inMacIndex = 0;
						if (inEncryptThenMac)
						{
							if (inHmac != null)
							{
								inHmac.H();
								byte[] sequence = StringUtil.GG(inSequence);
								inHmac.D(sequence, false);
							}

							inState = 4;
						}
						else
						{
							inState = 1;
						}
					}

					if (inState == 4)
					{
						// Encrypt-then-MAC length: up to 4 clear bytes go to the MAC and the
						// buffer. inDecrypted advances with them so DecryptReceived later starts
						// at offset 4. inBuffer is then replaced by an array of exactly length +
						// 4.
						int headerCount = Math.Min(4 - inRead, remaining);
						if (inUmac != null)
						{
							inUmac.B(data, position, headerCount);
							ArrayUtil.xL(data, position, inBuffer, inRead, headerCount);
						}
						else if (inHmac != null)
						{
							inHmac.N(data, position, headerCount, false);
							ArrayUtil.xL(data, position, inBuffer, inRead, headerCount);
						}

						inRead += headerCount;
						inDecrypted += headerCount;
						remaining -= headerCount;
						position += headerCount;
						if (inRead < 4)
						{
							continue;
						}

						inPacketLength = StringUtil.AH(inBuffer, 0) + 4;
						CheckPacketLength(inPacketLength);
						if (logDebug)
						{
							WriteDebug("ETM Header Read(" + inRead + ") bytes, Packet Length: " + inPacketLength);
						}

						byte[] resized = new byte[inPacketLength];
						ArrayUtil.xL(inBuffer, 0, resized, 0, 4);
						inBuffer = resized;
						inState = 2;
					}
					else if (inState == 1)
					{
						// AEAD: 4 length bytes, transformed by CryptPacketLength when inCipher.a()
						// is 16; the total adds 4 for the field and 16 for the tag.
						if (IsInAead())
						{
							int headerCount = Math.Min(remaining, 4 - inRead);
							AppendInput(data, position, headerCount);
							position += headerCount;
							remaining -= headerCount;
							if (inRead < 4)
							{
								continue;
							}

							if (inCipher.a() == 16)
							{
								inPacketLength = 4 + CryptPacketLength(inBuffer, 0, inNonce, null, 0, true) + 16;
							}
							else
							{
								inPacketLength = 4 + StringUtil.X(inBuffer, 0, 4) + 16;
							}
						}
						else
						{
							// Otherwise a whole first block is gathered and decrypted so the
							// length field can be read; length + 4 is the packet size without MAC.
							int headerCount = Math.Min(remaining, inBlockSize - inRead);
							AppendInput(data, position, headerCount);
							position += headerCount;
							remaining -= headerCount;
							if (inRead < inBlockSize)
							{
								continue;
							}

							if (inCipher != null)
							{
								DecryptReceived();
							}

							inPacketLength = StringUtil.AH(inBuffer, 0) + 4;
						}

						// The length is checked before any buffer is sized from it.
						CheckPacketLength(inPacketLength);
						if (logDebug)
						{
							WriteDebug("Header Read(" + inRead + ") bytes, Decrypted(" + inDecrypted + ") bytes:\r\n" + ToHex(inBuffer, 0, inRead) + "\r\nPacket Length: " + inPacketLength);
						}

						if (inPacketLength > inBuffer.Length)
						{
							byte[] resized = new byte[inPacketLength];
							ArrayUtil.xL(inBuffer, 0, resized, 0, inRead);
							inBuffer = resized;
						}

						inState = 2;
					}

					if (inState == 2)
					{
						// Body bytes up to inPacketLength; under encrypt-then-MAC they reach the
						// MAC as ciphertext before decryption.
						count = Math.Min(remaining, inPacketLength - inRead);
						if (inEncryptThenMac)
						{
							if (inUmac != null)
							{
								inUmac.B(data, position, count);
							}
							else if (inHmac != null)
							{
								inHmac.N(data, position, count, false);
							}
						}

						AppendInput(data, position, count);
						if (inCipher != null)
						{
							DecryptReceived();
						}

						position += count;
						remaining -= count;
						if (logDebug)
						{
							WriteDebug("Body Read(" + inRead + ") bytes, Decrypted(" + inDecrypted + ") bytes:\r\n" + ToHex(inBuffer, 0, inRead));
						}

						if (inRead < inPacketLength)
						{
							continue;
						}

						inState = 3;
					}

					// MAC bytes may also span calls; the loop continues until all inMacLength of
					// them have arrived.
					if (inMacLength > 0)
					{
						count = Math.Min(remaining, inMacLength - inMacIndex);
						ArrayUtil.xL(data, position, inMac, inMacIndex, count);
						inMacIndex += count;
						position += count;
						remaining -= count;
					}

					if (inMacIndex < inMacLength)
					{
						continue;
					}

					// UMAC without encrypt-then-MAC covers the decrypted packet;
					// StringUtil.Gu(inSequence) is then added and the tag compared with
					// ByteBuffer2.C. HMAC without encrypt-then-MAC is computed now over sequence
					// and plaintext; only the first inMacLength bytes are compared, which suits
					// truncated -96 MACs.
					if (inUmac != null)
					{
						if (!inEncryptThenMac)
						{
							inUmac.B(inBuffer, 0, inPacketLength);
						}

						inUmac.ge(StringUtil.Gu(inSequence));
						byte[] expected = inUmac.GM();
						if (!ByteBuffer2.C(expected, inMac))
						{
							string error = "SSH packet verification failed: UMAC mismatch (sequence number " + inSequence + ").";
							throw new EdiException(1015, error);
						}
					}
					else if (inHmac != null)
					{
						if (!inEncryptThenMac)
						{
							inHmac.H();
							byte[] sequence = StringUtil.GG(inSequence);
							inHmac.D(sequence, false);
							inHmac.N(inBuffer, 0, inPacketLength, false);
						}

						inHmac.D(EmptyBytes.f, true);
						byte[] expected = inHmac.GG();
						int index = 0;
						while (index < inMacLength)
						{
							if (expected[index] != inMac[index])
							{
								string error = "SSH packet verification failed: HMAC mismatch (sequence number " + inSequence + ").";
								throw new EdiException(1015, error);
							}

							index++;
						}
					}

					// inSequence advances only after the MAC check passed.
					inSequence++;
					// Payload length is inPacketLength - 5 - padding, minus 16 more for an AEAD
					// tag. Example: a 32-byte packet with padding 6 and no AEAD gives 21 payload
					// bytes from offset 5.
					byte[] payload = StringUtil.V(inBuffer, 5, inPacketLength - 5 - (inBuffer[4] & 255) - (IsInAead() ? 16 : 0));
					int payloadOffset = 0;
					if (inflater != null)
					{
						// The first compressed payload must start with a zlib header: method 8 in
						// the low nibble, a window field of at most 7, no dictionary flag, and
						// method * 256 + flags divisible by 31; e.g. 120 and 1 give 30721 = 31 *
						// 991.
						if (!inflateHeaderRead)
						{
							string error = null;
							int method = payload[payloadOffset++] & 255;
							int flags = payload[payloadOffset++] & 255;
							if ((method & 15) != 8)
							{
								error = "Unsupported compression algorithm, or stream is not in zlib format.";
							}
							else if (method > 127)
							{
								error = "Unsupported LZ77 window size.";
							}
							else if ((flags & 32) == 32)
							{
								error = "Dictionaries are not supported.";
							}
							else if (((method << 8) + flags) % 31 != 0)
							{
								error = "FCHECK value is incorrect.";
							}

							if (error != null)
							{
								throw new EdiException(1016, error);
							}

							inflateHeaderRead = true;
						}

						// inflateBuffer grows by 65536 whenever full; the loop runs until
						// inflater.YIL() is no longer positive.
						inflater.t(payload, payloadOffset, payload.Length - payloadOffset);
						int inflated = 0;
						do
						{
							if (inflateBuffer.Length == inflated)
							{
								byte[] grown = new byte[inflated + 65536];
								ArrayUtil.xL(inflateBuffer, 0, grown, 0, inflated);
								inflateBuffer = grown;
							}

							inflated += inflater.F(inflateBuffer, inflated, inflateBuffer.Length - inflated);
						}
						while (inflater.YIL() > 0);
						payload = StringUtil.V(inflateBuffer, 0, inflated);
					}

					// The state resets before dispatch, so the next byte begins a new packet even
					// if HandleMessage throws.
					inState = 0;
					ByteBuffer message = new ByteBuffer(payload);
					message.t();
					LogPacket(message, false);
					if (!HandleMessage(message))
					{
						receivedPackets.Add(message);
					}

					CollectionUtil.V(dxr);
					if (receivedPackets.Count > 0 &&
						serverCompressionName.Equals("zlib@openssh.com") &&
						GetMessageType(message) == 52)
					{
						if (remaining > 0)
						{
							pendingInput.V(data, position, data.Length);
						}

						nW(false);
						return;
					}

					// Received bytes count toward the threshold too. Once it is exceeded, with no
					// rekey pending and no send in progress, rekeyRequested is set and KEXINIT
					// sent; HandleMessage then holds back everything but KEXINIT.
					if (kexState == 4)
					{
						bytesSinceKex += inPacketLength;
						if (bytesSinceKex >= keyRenegotiationThreshold &&
							keyRenegotiationThreshold > 0 &&
							!rekeyRequested &&
							!sendingLocked)
						{
							rekeyRequested = true;
							kexState = 4;
							LogInfo("Key renegotiation threshold exceeded. Beginning key renegotiation.");
							SendKexInit();
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are handed to Tn rather than thrown.
				Tn(ex is EdiException ? (EdiException) ex : new EdiException(ex));
			}
		}

		// Rejects packet lengths that are negative, too short or larger than any packet this session accepts.
		private void CheckPacketLength(int length)
		{
			// The limit is max(maxWindowSize, 65536), 1048576 by default; lengths below 5 or above
			// the limit fail with 1015.
			int limit = Math.Max(maxWindowSize, 65536);
			if (length < 5 || length > limit)
			{
				throw new EdiException(1015, "Invalid packet length: " + length + ".");
			}
		}

		private bool IsOutAead()
		{
			// AEAD is decided by outCipher.B(), not by the cipher name.
			bool aead = outCipher != null && outCipher.B();
			return aead;
		}

		private bool IsInAead()
		{
			bool aead = inCipher != null && inCipher.B();
			return aead;
		}

		private bool IsAeadCipher(string cipherName)
		{
			// Name test used before ciphers exist; only these three names count.
			bool aead = cipherName.Equals("aes128-gcm@openssh.com") ||
				cipherName.Equals("aes256-gcm@openssh.com") ||
				cipherName.Equals("chacha20-poly1305@openssh.com");
			return aead;
		}

		// Replaces a password or key data in a packet with * symbols for log output.
		private byte[] MaskSecrets(byte[] packet, int offset)
		{
			// Works on a copy, so the packet being sent is untouched. For a password
			// USERAUTH_REQUEST, user, service, method and the flag are skipped and each password
			// byte becomes '*' (42); other methods return the original array. Types 31 and 33 get
			// their first length-prefixed field starred.
			byte[] masked = new byte[packet.Length];
			ArrayUtil.xL(packet, 0, masked, 0, masked.Length);
			ByteBuffer reader = new ByteBuffer(masked);
			reader.TC(offset);
			byte type = reader.t();
			if (type == 50) // SSH_MSG_USERAUTH_REQUEST
			{
				reader.QQ();
				reader.QQ();
				if (reader.D() == 0)
				{
					return packet;
				}

				string method = reader.QQ();
				if (!method.Equals("password"))
				{
					return packet;
				}

				reader.S();
				int length = reader.k(); // password length
				int index = 0;
				while (index < length)
				{
					masked[reader.Q() + index] = 42;
					index++;
				}
			}
			else if (type == 31 || type == 33)
			{
				int length = reader.k();
				int index = 0;
				while (index < length)
				{
					masked[reader.Q() + index] = 42;
					index++;
				}
			}

			return masked;
		}

		private void LogPacket(ByteBuffer message, bool outgoing)
		{
			// Level 2 logs packet names; level 3 adds their bytes.
			if (logLevel > 1)
			{
				MJ(logLevel, DescribePacket(message, outgoing, logLevel == 3), "Info");
			}
		}

		private void LogAlgorithms(
			bool local,
			string[] kexAlgorithms,
			string[] hostKeyAlgorithms,
			string[] cipherAlgorithms,
			string[] macAlgorithmList,
			string[] compressionAlgorithmList)
		{
			// Below level 2 nothing is built. The local list also shows the signature algorithms.
			if (logLevel < 2)
			{
				return;
			}

			string text = local ? "Local Algorithms: " : "Remote Algorithms: ";
			text += "\r\n    Key exchange algorithms: \r\n        " +
				StringUtil.ms(kexAlgorithms, ",\r\n        ");
			text += "\r\n    Server host key algorithms: \r\n        " +
				StringUtil.ms(hostKeyAlgorithms, ",\r\n        ");
			text += "\r\n    Encryption algorithms: \r\n        " +
				StringUtil.ms(cipherAlgorithms, ",\r\n        ");
			text += "\r\n    MAC algorithms: \r\n        " +
				StringUtil.ms(macAlgorithmList, ",\r\n        ");
			text += "\r\n    Compression algorithms: \r\n        " +
				StringUtil.ms(compressionAlgorithmList, ",\r\n        ");
			if (local)
			{
				string[] signatures = StringUtil.su(GetSignatureAlgorithmList(), ",");
				text += "\r\n    Public key signature algorithms: \r\n        " +
					StringUtil.ms(signatures, ",\r\n        ");
			}

			LogMessage(2, text);
		}

		// Returns a human readable representation of a packet.
		private string DescribePacket(ByteBuffer message, bool outgoing, bool includeBytes)
		{
			TextBuilder builder = new TextBuilder();
			// Outgoing buffers keep the type at offset 5, received payloads at 0.
			int offset = outgoing ? 5 : 0;
			byte[] bytes = message.r();
			// Password masking depends on ET(); masking of types 31 and 33 depends on
			// maskPublicKeys.
			if (ET() && bytes[offset] == 50) // SSH_MSG_USERAUTH_REQUEST
			{
				bytes = MaskSecrets(bytes, offset);
			}

			if (maskPublicKeys && (bytes[offset] == 31 || bytes[offset] == 33))
			{
				bytes = MaskSecrets(bytes, offset);
			}

			string name = "Unknown";
			switch (bytes[offset])
			{
			case 1:
				name = "SSH_MSG_DISCONNECT";
				break;
			case 2:
				name = "SSH_MSG_IGNORE";
				break;
			case 3:
				name = "SSH_MSG_UNIMPLEMENTED";
				break;
			case 4:
				name = "SSH_MSG_DEBUG";
				break;
			case 5:
				name = "SSH_MSG_SERVICE_REQUEST";
				break;
			case 6:
				name = "SSH_MSG_SERVICE_ACCEPT";
				break;
			case 7:
				name = "SSH_MSG_EXT_INFO"; // RFC 8308
				break;
			case 20:
				name = "SSH_MSG_KEXINIT";
				break;
			case 21:
				name = "SSH_MSG_NEWKEYS";
				break;
			case 30:
				name = "SSH_MSG_KEXDH_INIT";
				break;
			case 31:
				name = "SSH_MSG_KEXDH_REPLY";
				break;
			case 32:
				name = "SSH_MSG_KEX_DH_GEX_INIT";
				break;
			case 33:
				name = "SSH_MSG_KEX_DH_GEX_REPLY";
				break;
			case 34:
				name = "SSH_MSG_KEX_DH_GEX_REQUEST";
				break;
			case 50:
				name = "SSH_MSG_USERAUTH_REQUEST";
				break;
			case 51:
				name = "SSH_MSG_USERAUTH_FAILURE";
				break;
			case 52:
				name = "SSH_MSG_USERAUTH_SUCCESS";
				break;
			case 53:
				name = "SSH_MSG_USERAUTH_BANNER";
				break;
			case 60:
				name = "SSH_MSG_USERAUTH_PK_OK (or SSH_MSG_USERAUTH_INFO_REQUEST)";
				break;
			case 61:
				name = "SSH_MSG_USERAUTH_INFO_RESPONSE";
				break;
			case 63:
				name = "SSH_MSG_USERAUTH_GSSAPI_EXCHANGE_COMPLETE";
				break;
			case 64:
				name = "SSH_MSG_USERAUTH_GSSAPI_ERROR";
				break;
			case 65:
				name = "SSH_MSG_USERAUTH_GSSAPI_ERRTOK";
				break;
			case 66:
				name = "SSH_MSG_USERAUTH_GSSAPI_MIC";
				break;
			case 80:
				name = "SSH_MSG_GLOBAL_REQUEST";
				break;
			case 81:
				name = "SSH_MSG_REQUEST_SUCCESS";
				break;
			case 82:
				name = "SSH_MSG_REQUEST_FAILURE";
				break;
			case 90:
				name = "SSH_MSG_CHANNEL_OPEN";
				break;
			case 91:
				name = "SSH_MSG_CHANNEL_OPEN_CONFIRMATION";
				break;
			case 92:
				name = "SSH_MSG_CHANNEL_OPEN_FAILURE";
				break;
			case 93:
				name = "SSH_MSG_CHANNEL_WINDOW_ADJUST";
				break;
			case 94:
				name = "SSH_MSG_CHANNEL_DATA";
				break;
			case 95:
				name = "SSH_MSG_CHANNEL_EXTENDED_DATA";
				break;
			case 96:
				name = "SSH_MSG_CHANNEL_EOF";
				break;
			case 97:
				name = "SSH_MSG_CHANNEL_CLOSE";
				break;
			case 98:
				name = "SSH_MSG_CHANNEL_REQUEST";
				break;
			case 99:
				name = "SSH_MSG_CHANNEL_SUCCESS";
				break;
			case 100:
				name = "SSH_MSG_CHANNEL_FAILURE";
				break;
			}

			// When AlgorithmNames.C accepts the kex algorithm, types 30 to 34, 40 and 41 take
			// KEXGSS names instead.
			if (keyExchangeAlgorithm.Length > 0 &&
				AlgorithmNames.C(keyExchangeAlgorithm))
			{
				switch (bytes[offset])
				{
				case 30:
					name = "SSH_MSG_KEXGSS_INIT";
					break;
				case 31:
					name = "SSH_MSG_KEXGSS_CONTINUE";
					break;
				case 32:
					name = "SSH_MSG_KEXGSS_COMPLETE";
					break;
				case 33:
					name = "SSH_MSG_KEXGSS_HOSTKEY";
					break;
				case 34:
					name = "SSH_MSG_KEXGSS_ERROR";
					break;
				case 40:
					name = "SSH_MSG_KEXGSS_GROUPREQ";
					break;
				case 41:
					name = "SSH_MSG_KEXGSS_GROUP";
					break;
				}
			}

			// Channel data bytes are left out when LogChannelData is off.
			if (bytes[offset] == 94 && !logChannelData)
			{
				includeBytes = false;
			}

			// Pads the number to three columns: 5 gets two spaces, 94 one, 100 none.
			string padding = bytes[offset] >= 100 ? "" : (bytes[offset] >= 10 ? " " : "  ");
			builder.k("[SSH] %s packet type (%d)%s%s.",
				new object[] { outgoing ? "Outgoing" : "Incoming", bytes[offset], padding, name });
			if (includeBytes)
			{
				builder.G("\r\n");
				builder.p(bytes, offset, bytes.Length - offset);
			}

			string description = builder.w();
			return description;
		}

		private void WriteDebug(string text)
		{
			if (logDebug)
			{
				// Adds a trailing CRLF when missing.
				if (!text.EndsWith("\r\n", StringComparison.Ordinal))
				{
					text += "\r\n";
				}

				WriteDebugLog("[Debug] " + text);
			}
		}

		private string ToHex(byte[] data)
		{
			string hex = ToHex(data, 0, data.Length);
			return hex;
		}

		private string ToHex(byte[] data, int offset, int count)
		{
			// 16 bytes per line, each followed by a space.
			TextBuilder2 builder = new TextBuilder2();
			int index = offset;
			int end = Math.Min(data.Length, offset + count);
			while (index < end)
			{
				int column = 0;
				while (column < 16 &&
					index < data.Length)
				{
					builder.YLb(StringUtil.r(data[index], 1, true));
					builder.YLb(" ");
					column++;
					index++;
				}

				builder.YLb("\r\n");
			}

			string hex = builder.i();
			return hex;
		}

		public void LogInfo(string text)
		{
			LogMessage(1, text);
		}

		public void LogMessage(int level, string text)
		{
			// LogAt filters by logLevel, but WriteDebugLog receives the text regardless.
			LogAt(level, text, "Info");
			WriteDebugLog(text);
		}

		public void LogImportant(string text)
		{
			// Same level-1 filter, without the WriteDebugLog copy.
			LogAt(1, text, "Info");
		}

		public void LogAt(int level, string text, string category)
		{
			if (level > logLevel)
			{
				return;
			}

			MJ(level, text, category);
		}

		// Determines if an algorithm name denotes an X.509 certificate signer.
		protected internal static bool IsCertificateAlgorithm(string algorithm)
		{
			bool isCertificate;
			// Only x509v3-sign-rsa and x509v3-sign-dss count; empty input gives false.
			if (StringUtil.Gp(algorithm))
			{
				isCertificate = false;
			}
			else
			{
				isCertificate = StringUtil.Ai(algorithm, "x509v3-sign-rsa") ||
					StringUtil.Ai(algorithm, "x509v3-sign-dss");
			}

			return isCertificate;
		}

		/// <summary>
		/// Resets SSH state parameters.
		/// </summary>
		public override void OnClosed(int code, string description)
		{
			base.OnClosed(code, description);
			// kexState 0 makes IsKexDone false, so SendPacket waits after a close until a new
			// exchange completes.
			keepAliveMissed = 0;
			kexState = 0;
		}

		public override void OnConnected(int code, string description)
		{
			base.OnConnected(code, description);
			keepAliveMissed = 0;
		}

		// If buffered data is waiting to be sent, try to send it first.
		public override void OnSocketClosing()
		{
			// Flag 1 flushes pendingOutput and, if that succeeds, clears queue bit 4 on every
			// channel.
			UpdateChannelFlags(1);
		}

		protected internal virtual void OnChannelDataEnd(DataChannel2 channel)
		{
		}

		protected internal virtual void OnExtendedData(DataChannel2 channel, ByteBuffer message)
		{
		}

		protected internal virtual void OnChannelReady(DataChannel2 channel)
		{
		}

		// zlib stream header.
		private static byte[] zlibHeader = new byte[]{120, 156};
	}
}
