/*
 * Implements the shared SSH transport and connection layer on top of SecureTcpClient: version
 * exchange, KEXINIT algorithm negotiation, Diffie-Hellman group setup, exchange-hash and key
 * derivation, and per-direction packet framing with compression, MAC and encryption. Outgoing
 * packets go through EncryptAndSend, which lets one sender at a time in through the lock on
 * CryptoSettings.x and the isSending flag. Incoming bytes arrive in NotifyDataReceived, which
 * reassembles, decrypts and verifies packets and hands them to DispatchMessage; anything it
 * declines is queued for ReceivePacket and WaitForPacketMatch. KexState and isRekeying gate which
 * messages are accepted and whether channel data may flow, with state 4 meaning the new keys are
 * active. Channels live in the channels table under their decimal local id, and subclasses supply
 * the abstract hooks that store version strings, KEXINIT payloads and exchange values and activate
 * keys.
 */
using System;
using System.Globalization;

namespace QueryRewriting {
	internal abstract class SshSessionBase : SecureTcpClient {
		public abstract void SetExchangeValue(BigNumber value);
		public abstract void SetSharedSecret(BigNumber value);
		public abstract void SetExchangeValue(byte[] value);
		public abstract void SetSharedSecret(byte[] value);
		public abstract void SetLocalVersion(string value);
		public abstract void SetRemoteVersion(string value);
		public abstract string GetVersionString();
		public abstract void SendKexInit(byte[] value);
		public abstract void SetRemoteKexInit(byte[] value);
		public abstract void PrepareKeys();
		protected internal abstract void EnableCompression();
		protected internal abstract void ActivateKeys();
		protected internal abstract string NegotiateAlgorithm(string[] localList, string[] remoteList);
		protected internal abstract void OnChannelClosed(SshChannel channel);
		protected internal abstract void OnChannelData(SshChannel channel, BitBuffer packet);
		protected internal abstract void OnChannelOpenRequest(string channelId, string channelType, byte[] extraData, bool[] canOpen);
		protected internal abstract void OnChannelOpened(SshChannel channel);
		protected internal abstract void OnChannelRequest(SshChannel channel, string requestType, BitBuffer packet, bool[] handled);
		protected internal abstract void OnChannelRequestReply(SshChannel channel, string requestType, BitBuffer packet);
		protected internal abstract void WriteDebugLine(string value);
		/// <summary>
		/// Splits patterns on commas with StringHelper2.U and returns true at the first entry that
		/// CaseInsensitiveHelper.D accepts for value; an empty pattern list gives false.
		/// SetSshVersion and ExchangeVersions check version strings against versionPattern with it.
		/// </summary>
		public static bool MatchesAnyPattern(string value, string patterns) {
			string[] patternList = StringHelper2.U(patterns, ",", true);
			int index = 0;
			while (index < patternList.Length) {
				if (CaseInsensitiveHelper.D(value, patternList[index])) {
					return true;
				}

				index++;
			}

			return false;
		}
		/// <summary>
		/// Incoming packets that DispatchMessage declined, oldest first. ReceivePacket takes from
		/// the front, and ProcessQueuedPackets replays them once new keys are active.
		/// </summary>
		private ObjectList2 packetQueue = new ObjectList2();
		protected internal bool FailOnBadSshVersion = true;
		protected internal string SshVersion = null;
		protected internal string KeyExchangeAlgorithm = "";
		protected internal string ServerHostKeyAlgorithm = "";
		protected internal System.Collections.Hashtable channels = new System.Collections.Hashtable();
		protected internal int NextChannelId = 0;
		private int maxWindowSize = 2097152;
		private int maxPacketSize = 32768;
		/// <summary>
		/// Key-exchange progress. SendKexInit sets 0, reading the remote KEXINIT sets 1, NEWKEYS is
		/// accepted only at 3, and 4 means the new keys are in use (AreKeysActive).
		/// NotifyDisconnect returns it to 0.
		/// </summary>
		protected internal int KexState = 0;
		protected internal bool SendLocalKeysAfterRemoteKeys = false;
		protected internal bool KexGuessWrong = false;
		/// <summary>
		/// Byte count after which NotifyDataReceived starts a new key exchange. It is compared with
		/// bytesSinceKex, and a value of 0 turns the check off. A winadj channel request sets it to
		/// 0 when puttyCompatible is on.
		/// </summary>
		private long keyRenegotiationThreshold = 1073741824;
		/// <summary>
		/// Counts bytes in both directions while KexState is 4. EncryptAndSend adds each framed
		/// length and NotifyDataReceived adds each received packet length; NEWKEYS resets it to 0.
		/// </summary>
		private long bytesSinceKex = 0L;
		private bool logDebug = false;
		private bool puttyCompatible = true;
		private bool openSshCompatible = true;
		private string[] keyExchangeAlgorithms = AlgorithmCatalog.KexAlgorithmsAll;
		private string[] publicKeyAlgorithms = AlgorithmCatalog.PublicKeyAlgorithms;
		private string[] encryptionAlgorithms = AlgorithmCatalog.CipherAlgorithms;
		private string[] macAlgorithms = AlgorithmCatalog.MacAlgorithms;
		private string[] compressionAlgorithms = AlgorithmCatalog.CompressionAlgorithms;
		private Certificate localCertificate = null;
		protected internal BigNumber DhPrime = null;
		protected internal BigNumber DhGenerator = null;
		protected internal BigNumber DhLocalValue = null;
		protected internal BigNumber DhSharedSecret = null;
		protected internal BigNumber ClientExchangeKey = null;
		protected internal BigNumber ServerExchangeKey = null;
		protected internal BigNumber DhLastKey = null;
		protected internal int DhGroupSize = 2048;
		protected internal int DhMinimumGroupSize = 1024;
		protected internal int DhMaximumGroupSize = 8192;
		protected internal bool DhUseDefaultGroupSizes = false;
		protected internal CryptoEngine ExchangeHasher = null;
		protected internal byte[] ExchangeHash = null;
		protected internal byte[] SessionId = null;
		protected internal string LocalVersionString = "";
		protected internal string RemoteVersionString = "";
		protected internal byte[] LocalKexInit = null;
		protected internal byte[] RemoteKexInit = null;
		protected internal byte[] HostKeyAlgorithmsData = null;
		private bool isSending = false;
		private bool isWaitingForPacket = false;
		protected internal bool isFlushing = false;
		protected internal string ClientEncryption = null;
		protected internal byte[] EncryptionKeyClientToServer = null;
		protected internal byte[] InitialIvClientToServer = null;
		protected internal string ClientMacAlgorithm = null;
		protected internal byte[] MacKeyClientToServer = null;
		/// <summary>
		/// Per-direction nonce or counter state. For -ctr ciphers it is the running counter
		/// advanced by ProcessCipherBlock; for GCM the nonce that IncrementCounter advances after
		/// each packet; for chacha20-poly1305 a nonce built from the sequence number. For CBC and
		/// arcfour it is null, so ProcessCipherBlock calls the cipher directly.
		/// </summary>
		protected internal byte[] inboundIv = null;
		protected internal byte[] outboundIv = null;
		public string ClientCompression = null;
		protected internal string ServerEncryption = null;
		protected internal byte[] EncryptionKeyServerToClient = null;
		protected internal byte[] InitialIvServerToClient = null;
		protected internal string ServerMacAlgorithm = null;
		protected internal byte[] MacKeyServerToClient = null;
		protected internal EcKey EcHostKey = null;
		protected internal byte[] ExchangeValueA = CryptoSettings.a;
		protected internal byte[] ExchangeValueB = CryptoSettings.a;
		protected internal byte[] ExchangeValueC = CryptoSettings.a;
		protected internal byte[] ExchangeValueD = CryptoSettings.a;
		protected internal byte[] ExchangeValueE = CryptoSettings.a;
		protected internal byte[] GexMinimum = CryptoSettings.a;
		protected internal byte[] GexPreferred = CryptoSettings.a;
		protected internal byte[] GexMaximum = CryptoSettings.a;
		public string ServerCompression = null;
		private CryptoEngine outboundCipher = null;
		private CryptoEngine inboundCipher = null;
		private byte[] outboundHeaderKey = null;
		private byte[] inboundHeaderKey = null;
		private int outboundBlockSize = 0;
		private int inboundBlockSize = 0;
		/// <summary>
		/// Reassembly buffer for the packet being read. inRead counts bytes placed in it,
		/// inDecrypted counts bytes already decrypted in place, and inPacketLength is the full
		/// length including the 4-byte length field once known. It is replaced by a larger array
		/// when a packet needs more room.
		/// </summary>
		private byte[] inBuffer = new byte[65536];
		/// <summary>
		/// Reader state in NotifyDataReceived. 0 starts a packet, 4 reads the clear length of an
		/// encrypt-then-MAC packet, 1 reads the first block or the AEAD length header, 2 reads the
		/// body, and 3 waits for the trailing MAC.
		/// </summary>
		private int processState = 0;
		private int inPacketLength = 0;
		private int inRead = 0;
		private int inDecrypted = 0;
		private CryptoEngine outboundHmac = null;
		private CryptoEngine outboundUmac = null;
		private CryptoEngine inboundHmac = null;
		private CryptoEngine inboundUmac = null;
		private bool outboundEtm = false;
		private bool inboundEtm = false;
		private int outboundMacLength = 0;
		private int inboundMacLength = 0;
		/// <summary>
		/// Received MAC bytes gathered across calls; inMacIndex counts how many of inboundMacLength
		/// have arrived so far.
		/// </summary>
		private byte[] inMac = CryptoSettings.a;
		private int inMacIndex = 0;
		/// <summary>
		/// Packet sequence numbers fed into every MAC and into the chacha nonce. They are reset by
		/// ResetConnectionState and, when strict kex was negotiated, each time new keys are
		/// installed.
		/// </summary>
		private int outboundSequence = 0;
		private int inboundSequence = 0;
		private Deflater deflater = null;
		private byte[] deflateBuffer = CryptoSettings.a;
		private bool deflateHeaderWritten = false;
		private Inflater inflater = null;
		private byte[] inflateBuffer = CryptoSettings.a;
		private bool inflateHeaderRead = false;
		private bool expectRawSignature = false;
		private bool useBugCompatibleHmac = false;
		protected internal bool isRekeying = false;
		protected internal int kexCount = 0;
		protected internal bool ChannelOpenAllowed = false;
		private bool sendEofBeforeClose = true;
		private bool ignoreInvalidPackets = false;
		private int keepAliveInterval = 0;
		private int keepAliveCountMax = 5;
		protected internal long nextKeepAliveTime = 0L;
		protected internal int keepAliveCount = 0;
		private bool isSendingKeepAlive = false;
		private int maxChannelCount = 1024;
		private int defaultChannelIdleTimeout = 0;
		private int sharedSecretLength = 0;
		private bool logChannelDataBytes = true;
		private bool logSftpFileData = false;
		private int logLevel = 1;
		/// <summary>
		/// 0 leaves out the strict-kex marker. 1 advertises it and records whether the peer
		/// supports it. 2 also rejects chacha20-poly1305 and the listed etm MACs when the peer
		/// lacks it, and 3 rejects any such peer. These checks apply only on the first exchange;
		/// see ReadRemoteKexInit.
		/// </summary>
		private int useStrictKeyExchange = 1;
		private bool ptyRequested = false;
		/// <summary>
		/// pendingOutput keeps the unsent tail of a packet after a would-block write and is written
		/// before the next packet. pendingInput keeps bytes that arrived behind a type 52 packet
		/// under delayed zlib until EnableInboundCompression replays them.
		/// </summary>
		private ByteBuffer2 pendingOutput = new ByteBuffer2();
		private ByteBuffer2 pendingInput = new ByteBuffer2();
		private string versionPattern = "*SSH-1.99-*,*SSH-2.0-*";
		protected internal string remoteSignatureAlgorithms = "";
		protected internal string[] publicKeySignatureAlgorithms = AlgorithmCatalog.HostKeyAlgorithms;
		protected internal bool extInfoSupported = false;
		protected internal bool remoteStrictKex = false;
		protected internal bool ExtInfoEnabled = true;
		protected internal bool rsaSha2Enabled = true;
		protected internal bool MaskPublicKeys = true;
		private ObjectList2 extraCertificates = new ObjectList2();

		/// <summary>
		/// ResetFields runs before OnInitialize, so a subclass override sees the defaults and can
		/// change them.
		/// </summary>
		public SshSessionBase(object owner, System.Net.Sockets.Socket socket, object context) : base(owner, socket, context) {
			ResetFields();
			OnInitialize();
		}

		/// <summary>
		/// Restores configuration and protocol state to the field defaults and reapplies the
		/// transport settings: base.U(false), a 65536 line limit, reading off, no-delay on and a 60
		/// timeout. Reading stays off until BeginKeyExchange or EnableInboundCompression turns it
		/// on. Some fields keep their values across a Reset, among them extraCertificates,
		/// logSftpFileData, ptyRequested, versionPattern, useStrictKeyExchange and remoteStrictKex.
		/// </summary>
		private void ResetFields() {
			packetQueue = new ObjectList2();
			FailOnBadSshVersion = true;
			SshVersion = null;
			KeyExchangeAlgorithm = "";
			ServerHostKeyAlgorithm = "";
			channels = new System.Collections.Hashtable();
			NextChannelId = 0;
			maxWindowSize = 2097152;
			maxPacketSize = 32768;
			KexState = 0;
			SendLocalKeysAfterRemoteKeys = false;
			KexGuessWrong = false;
			keyRenegotiationThreshold = 1073741824;
			bytesSinceKex = 0L;
			logDebug = false;
			puttyCompatible = true;
			openSshCompatible = true;
			keyExchangeAlgorithms = AlgorithmCatalog.KexAlgorithmsAll;
			publicKeyAlgorithms = AlgorithmCatalog.PublicKeyAlgorithms;
			encryptionAlgorithms = AlgorithmCatalog.CipherAlgorithms;
			macAlgorithms = AlgorithmCatalog.MacAlgorithms;
			this.compressionAlgorithms = AlgorithmCatalog.CompressionAlgorithms;
			publicKeySignatureAlgorithms = AlgorithmCatalog.HostKeyAlgorithms;
			localCertificate = null;
			this.DhPrime = null;
			DhGenerator = null;
			DhLocalValue = null;
			DhSharedSecret = null;
			this.ClientExchangeKey = null;
			ServerExchangeKey = null;
			DhLastKey = null;
			DhGroupSize = 2048;
			DhMinimumGroupSize = 1024;
			DhMaximumGroupSize = 8192;
			DhUseDefaultGroupSizes = false;
			ExchangeHasher = null;
			ExchangeHash = null;
			SessionId = null;
			LocalVersionString = "";
			RemoteVersionString = "";
			LocalKexInit = null;
			RemoteKexInit = null;
			HostKeyAlgorithmsData = null;
			this.isSending = false;
			isWaitingForPacket = false;
			isFlushing = false;
			ClientEncryption = null;
			EncryptionKeyClientToServer = null;
			InitialIvClientToServer = null;
			ClientMacAlgorithm = null;
			MacKeyClientToServer = null;
			inboundIv = null;
			outboundIv = null;
			ClientCompression = null;
			ServerEncryption = null;
			this.EncryptionKeyServerToClient = null;
			InitialIvServerToClient = null;
			ExchangeValueA = CryptoSettings.a;
			ExchangeValueB = CryptoSettings.a;
			ExchangeValueC = CryptoSettings.a;
			ExchangeValueD = CryptoSettings.a;
			ExchangeValueE = CryptoSettings.a;
			GexMinimum = CryptoSettings.a;
			GexPreferred = CryptoSettings.a;
			GexMaximum = CryptoSettings.a;
			ServerMacAlgorithm = null;
			MacKeyServerToClient = null;
			ServerCompression = null;
			outboundCipher = null;
			outboundHeaderKey = null;
			outboundBlockSize = 0;
			inboundCipher = null;
			inboundHeaderKey = null;
			inboundBlockSize = 0;
			this.inBuffer = new byte[65536];
			this.processState = 0;
			inPacketLength = 0;
			inRead = 0;
			inDecrypted = 0;
			this.outboundHmac = null;
			inboundHmac = null;
			outboundEtm = false;
			inboundEtm = false;
			outboundMacLength = 0;
			inboundMacLength = 0;
			this.inMac = CryptoSettings.a;
			inMacIndex = 0;
			outboundSequence = 0;
			inboundSequence = 0;
			deflater = null;
			deflateBuffer = CryptoSettings.a;
			deflateHeaderWritten = false;
			inflater = null;
			inflateBuffer = CryptoSettings.a;
			inflateHeaderRead = false;
			expectRawSignature = false;
			useBugCompatibleHmac = false;
			isRekeying = false;
			kexCount = 0;
			sendEofBeforeClose = true;
			ignoreInvalidPackets = false;
			base.U(false);
			SetMaxLineLength(65536);
			SetReadingEnabled(false);
			SetTransportNoDelay(true);
			SetTimeout(60);
			nextKeepAliveTime = 0L;
			keepAliveInterval = 0;
			keepAliveCountMax = 5;
			keepAliveCount = 0;
			isSendingKeepAlive = false;
			maxChannelCount = 1024;
			defaultChannelIdleTimeout = 0;
			this.logLevel = 1;
			ChannelOpenAllowed = false;
		}

		/// <summary>
		/// Returns keepAliveInterval. CheckChannelTimeouts sends keep-alives only when it is above
		/// 0, and SendKeepAliveIfDue and DispatchMessage multiply it by 1000 to schedule the next
		/// one.
		/// </summary>
		public int GetLogSslPackets() {
			int result = keepAliveInterval;
			return result;
		}

		/// <summary>
		/// Returns keepAliveCountMax, the number of keep-alives SendKeepAliveIfDue may send with no
		/// incoming message in between before it reports error 1039 and closes; 0 means no limit.
		/// </summary>
		public int GetNegotiatedCipherInfo() {
			int result = keepAliveCountMax;
			return result;
		}

		public string GetConfigString() {
			string result = this.GetRemoteHost();
			return result;
		}

		public int GetConnectionTimeout() {
			int result = this.GetRemotePort();
			return result;
		}

		public override int GetLogLevel() {
			int result = this.logLevel;
			return result;
		}

		public bool GetTls12SignatureAlgorithms() {
			bool result = logSftpFileData;
			return result;
		}

		/// <summary>
		/// These return the comma-joined lists offered in KEXINIT; ApplyConfigSetting also returns
		/// them as the current values of the SSH*Algorithms settings.
		/// </summary>
		public string GetTransportBlocking() {
			string result = StringHelper2.Gt(",", this.GetCompressionAlgorithmList());
			return result;
		}

		public string GetAuthenticationInfo() {
			string result = StringHelper2.Gt(",", GetEncryptionAlgorithmList());
			return result;
		}

		public string GetKeyExchangeAlgorithms() {
			string result = StringHelper2.Gt(",", GetKeyExchangeAlgorithmList());
			return result;
		}

		public string GetMacAlgorithms() {
			string result = StringHelper2.Gt(",", this.GetMacAlgorithmList());
			return result;
		}

		public string GetPublicKeyAlgorithms() {
			string result = StringHelper2.Gt(",", this.GetPublicKeyAlgorithmList());
			return result;
		}

		public string GetPublicKeySignatureAlgorithms() {
			string result = StringHelper2.Gt(",", this.GetPublicKeySignatureAlgorithmList());
			return result;
		}

		public string[] GetCompressionAlgorithmList() {
			string[] result = this.compressionAlgorithms;
			return result;
		}

		/// <summary>
		/// The stored list is passed through its AlgorithmCatalog filter again on every call, so
		/// the result can be shorter than what was stored. The compression list is returned as
		/// stored.
		/// </summary>
		public string[] GetEncryptionAlgorithmList() {
			string[] result = AlgorithmCatalog.FilterCiphers(encryptionAlgorithms);
			return result;
		}

		public string[] GetKeyExchangeAlgorithmList() {
			string[] result = AlgorithmCatalog.FilterKeyExchange(keyExchangeAlgorithms);
			return result;
		}

		public string[] GetMacAlgorithmList() {
			string[] result = AlgorithmCatalog.FilterMacs(macAlgorithms);
			return result;
		}

		public string[] GetPublicKeyAlgorithmList() {
			string[] result = AlgorithmCatalog.FilterPublicKeys(publicKeyAlgorithms);
			return result;
		}

		public string[] GetPublicKeySignatureAlgorithmList() {
			string[] result = AlgorithmCatalog.FilterSignatureAlgorithms(publicKeySignatureAlgorithms);
			return result;
		}

		public Certificate GetLocalCertificate() {
			Certificate result = localCertificate;
			return result;
		}

		public string GetSshVersion() {
			string result = SshVersion;
			return result;
		}

		public System.Collections.Hashtable GetChannels() {
			System.Collections.Hashtable result = channels;
			return result;
		}

		public int GetMaxPacketSize() {
			int result = maxPacketSize;
			return result;
		}

		public int GetMaxWindowSize() {
			int result = maxWindowSize;
			return result;
		}

		public bool GetOpenSshCompatible() {
			bool result = openSshCompatible;
			return result;
		}

		public bool IsSending() {
			bool result = this.isSending;
			return result;
		}

		public int GetMaxChannelCount() {
			int result = maxChannelCount;
			return result;
		}

		public int GetDefaultChannelIdleTimeout() {
			int result = defaultChannelIdleTimeout;
			return result;
		}

		public bool GetPtyRequested() {
			bool result = ptyRequested;
			return result;
		}

		public bool GetRemoteStrictKex() {
			bool result = remoteStrictKex;
			return result;
		}

		public void SetMaxPacketSize(int value) {
			maxPacketSize = value;
		}

		public void SetSshKeepAliveInterval(int value) {
			keepAliveInterval = value;
		}

		public void SetSshKeepAliveCountMax(int value) {
			keepAliveCountMax = value;
		}

		public void SetDebugString(string value) {
			SetRemoteHost(value);
		}

		public void WriteDebugText(int value) {
			SetRemotePort(value);
		}

		public override void SetLogLevel(int value) {
			this.logLevel = value;
		}

		public void SetTransportReady(bool value) {
			logChannelDataBytes = value;
		}

		public void SetTransportOption(bool value) {
			ptyRequested = value;
		}

		public void SetUseStrictKeyExchange(int value) {
			this.useStrictKeyExchange = value;
		}

		/// <summary>
		/// Each of these string setters splits on commas and forwards to one list setter: this one
		/// sets compression, then in order encryption, key exchange, MAC, public key and signature
		/// algorithms.
		/// </summary>
		public void SetTls12SignatureAlgorithms(string value) {
			SetCompressionAlgorithmList(StringHelper2.U(value, ",", true));
		}

		public void SetTls12SupportedGroups(string value) {
			SetEncryptionAlgorithmList(StringHelper2.U(value, ",", true));
		}

		public void SetTls13SignatureAlgorithms(string value) {
			SetKeyExchangeAlgorithmList(StringHelper2.U(value, ",", true));
		}

		public void SetTls13KeyShareGroups(string value) {
			SetMacAlgorithmList(StringHelper2.U(value, ",", true));
		}

		public void SetTls13SupportedGroups(string value) {
			SetPublicKeyAlgorithmList(StringHelper2.U(value, ",", true));
		}

		public void SetServerCaCerts(string value) {
			this.SetPublicKeySignatureAlgorithmList(StringHelper2.U(value, ",", true));
		}

		public void SetCompressionAlgorithmList(string[] list) {
			this.compressionAlgorithms = AlgorithmCatalog.FilterCompression(list);
		}

		public void SetEncryptionAlgorithmList(string[] list) {
			encryptionAlgorithms = AlgorithmCatalog.FilterCiphers(list);
		}

		public void SetKeyExchangeAlgorithmList(string[] list) {
			keyExchangeAlgorithms = AlgorithmCatalog.FilterKeyExchange(list);
		}

		public void SetMacAlgorithmList(string[] list) {
			macAlgorithms = AlgorithmCatalog.FilterMacs(list);
		}

		public void SetPublicKeyAlgorithmList(string[] list) {
			publicKeyAlgorithms = AlgorithmCatalog.FilterPublicKeys(list);
		}

		public void SetPublicKeySignatureAlgorithmList(string[] list) {
			publicKeySignatureAlgorithms = AlgorithmCatalog.FilterSignatureAlgorithms(list);
		}

		public void SetRsaSha2Enabled(bool value) {
			rsaSha2Enabled = value;
		}

		public void SetMaskSensitiveData(bool value) {
			MaskPublicKeys = value;
		}

		/// <summary>
		/// A null certificate is accepted and clears the local key. A non-null one must pass jB();
		/// otherwise error 223 is thrown and the previous certificate stays.
		/// </summary>
		public void SetLocalCertificate(Certificate certificate) {
			bool hasPrivateKey = certificate == null || certificate.jB();
			if (!hasPrivateKey) {
				throw new PgpException(223, "SSHCert must have a private key.");
			}

			localCertificate = certificate;
		}

		/// <summary>
		/// Stores certificates.Clone() instead of the caller's list. GetSignatureBlob tries these
		/// entries, in order, after localCertificate.
		/// </summary>
		public void SetExtraCertificates(ObjectList2 certificates) {
			extraCertificates = (ObjectList2)certificates.Clone();
		}

		public void ClearExtraCertificates() {
			extraCertificates.Clear();
		}

		/// <summary>
		/// The value must match versionPattern, because ExchangeVersions sends SshVersion as the
		/// local identification line. A mismatch throws 1002 and SshVersion keeps its old value.
		/// </summary>
		public void SetSshVersion(string value) {
			string errorMessage;
			bool matches = MatchesAnyPattern(value, versionPattern);
			if (!matches) {
				errorMessage = "Unrecognized remote SSH version string format: " + value;
				throw new PgpException(1002, errorMessage);
			}

			SshVersion = value;
		}

		public bool IsRekeying() {
			bool result = isRekeying;
			return result;
		}

		/// <summary>
		/// base.Reset runs first, then ResetFields applies this class's defaults on top.
		/// </summary>
		public override void Reset() {
			base.Reset();
			ResetFields();
		}

		/// <summary>
		/// Every timed wait also runs the keep-alive and idle-channel checks.
		/// </summary>
		internal override void WaitWithTimeout(int timeout) {
			base.WaitWithTimeout(timeout);
			this.CheckChannelTimeouts();
		}

		/// <summary>
		/// Does nothing until keys are active, while a send is in progress, or when not connected.
		/// Expired channels are first gathered into a list and closed afterwards, so the channels
		/// table is not changed while its enumerator runs. A PgpException from one close goes to
		/// djv, and the remaining channels are still closed.
		/// </summary>
		protected internal void CheckChannelTimeouts() {
			if (!AreKeysActive() || this.isSending || !IsConnected()) {
				return;
			}

			if (this.GetLogSslPackets() > 0) {
				lock (((CryptoSettings)this).x) {
					this.SendKeepAliveIfDue();
				}
			}

			lock (((CryptoSettings)this).x) {
				long now;
				SshChannel channel;
				int index;
				System.Collections.IEnumerator keyEnumerator = DictionaryHelper.O(channels);
				ObjectList2 expiredChannels = new ObjectList2();
				now = ArrayUtil.t();
				while (keyEnumerator.MoveNext()) {
					channel = (SshChannel)DictionaryHelper.Y(channels, keyEnumerator.Current);
					// A channel is picked when channel.p() and channel.R() are both positive and
					// the current ArrayUtil.t() value is past channel.R().
					if (channel != null && channel.p() > 0 && channel.R() > 0L && now > channel.R()) {
						expiredChannels.Add(channel);
					}
				}

				index = 0;
				while (index < expiredChannels.Count) {
					try {
						CloseChannel((SshChannel)expiredChannels[index]);
					} catch (PgpException ex) {
						this.djv(ex);
					}

					index++;
				}
			}
		}

		public void SetSingleLineMode(bool wantReply) {
			BitBuffer packet = CreatePacket(80);
			packet.CG("keepalive@openssh.com");
			packet.Z(wantReply);
			SendPacket(packet);
		}

		/// <summary>
		/// Returns while a keep-alive is already being sent or before nextKeepAliveTime, and
		/// otherwise schedules the next one keepAliveInterval × 1000 ahead. keepAliveCount rises on
		/// each attempt, and DispatchMessage clears it on any incoming message. With
		/// keepAliveCountMax 5 the sixth attempt in a row reports 1039 and closes through
		/// ConnectCore. Errors go to NotifyError instead of being thrown, and the finally block
		/// clears isSendingKeepAlive.
		/// </summary>
		protected internal void SendKeepAliveIfDue() {
			if (isSendingKeepAlive || !(ArrayUtil.t() > nextKeepAliveTime)) {
				return;
			}
			else {
				nextKeepAliveTime = ArrayUtil.t() + this.GetLogSslPackets() * 1000;
			}

			isSendingKeepAlive = true;
			keepAliveCount++;
			try {
				if (GetNegotiatedCipherInfo() > 0 && keepAliveCount > GetNegotiatedCipherInfo()) {
					NotifyError(1039, "SSH keep alive limit reached.");
					ConnectCore(false, false);
				}
				else {
					LogDebugMessage("Begin to send keepAlive packet", "KeepAlive");
					this.SetSingleLineMode(true);
				}
			}
			catch (System.Exception ex) {
				NotifyError(PgpException.I(ex), PgpException.D(ex));
			}
			finally {
				isSendingKeepAlive = false;
			}
		}

		/// <summary>
		/// Handles one named setting. In each branch the current value is returned as text when
		/// setting.k() is true; otherwise the field is set from the setting. Names with no match
		/// fall through to base.ApplyConfigSetting. SSHKeyRenegotiate, SSHHostIP,
		/// ChannelDataEOLFound, NegotiatedStrictKex and Interrupt act only when setting.k() is
		/// true; when it is false they continue down the chain and reach the base class.
		/// </summary>
		protected internal override string ApplyConfigSetting(ConfigReader setting) {
			string result = "";
			// Reads DhLocalValue as hex, or sets it from hex through SetRemoteDhValue, which also
			// recomputes the exchange value from DhGenerator and DhPrime.
			if (setting.U("X")) {
				if (setting.k()) {
					result = this.GetLocalDhValueHex();
				}
				else {
					SetRemoteDhValue(setting.J());
				}
			}
			else if (setting.U("SendLocalKeysAfterRemoteKeys")) {
				if (setting.k()) {
					result = string.Concat(GetSendLocalKeysAfterRemoteKeys());
				}
				else {
					SetSendLocalKeysAfterRemoteKeys(setting.X());
				}
			}
			else if (setting.U("FailOnBadSSHVersion")) {
				if (setting.k()) {
					result = string.Concat(FailOnBadSshVersion);
				}
				else {
					FailOnBadSshVersion = setting.X();
				}
			}
			else if (setting.U("SSHVersion")) {
				if (setting.k()) {
					result = this.GetSshVersion();
				}
				else {
					SetSshVersion(setting.J());
				}
			}
			else if (setting.U("KeyRenegotiationThreshold")) {
				if (setting.k()) {
					result = string.Concat(this.GetKeyRenegotiationThreshold());
				}
				else {
					SetKeyRenegotiationThreshold(setting.H());
				}
			}
			else if (setting.U("MaxWindowSize")) {
				if (setting.k()) {
					result = string.Concat(maxWindowSize);
				}
				else {
					maxWindowSize = setting.l();
				}
			}
			else if (setting.U("MaxPacketSize")) {
				if (setting.k()) {
					result = string.Concat(maxPacketSize);
				}
				else {
					maxPacketSize = setting.l();
				}
			}
			else if (setting.U("SSHKeyRenegotiate") && setting.k()) {
				// Runs a whole key exchange and blocks until KexState is 4.
				this.BeginKeyExchange();
			}
			else if (setting.U("SSHEncryptionAlgorithms")) {
				if (setting.k()) {
					result = GetAuthenticationInfo();
				}
				else {
					SetTls12SupportedGroups(setting.J());
				}
			}
			else if (setting.U("SSHMacAlgorithms")) {
				if (setting.k()) {
					result = this.GetMacAlgorithms();
				}
				else {
					this.SetTls13KeyShareGroups(setting.J());
				}
			}
			else if (setting.U("SSHCompressionAlgorithms")) {
				if (setting.k()) {
					result = GetTransportBlocking();
				}
				else {
					SetTls12SignatureAlgorithms(setting.J());
				}
			}
			else if (setting.U("SSHKeyExchangeAlgorithms")) {
				if (setting.k()) {
					result = this.GetKeyExchangeAlgorithms();
				}
				else {
					SetTls13SignatureAlgorithms(setting.J());
				}
			}
			else if (setting.U("SSHPublicKeyAlgorithms")) {
				if (setting.k()) {
					result = GetPublicKeyAlgorithms();
				}
				else {
					this.SetTls13SupportedGroups(setting.J());
				}
			}
			else if (setting.U("PuttyCompatible")) {
				if (setting.k()) {
					result = string.Concat(puttyCompatible);
				}
				else {
					puttyCompatible = setting.X();
				}
			}
			else if (setting.U("OpenSSHCompatible")) {
				if (setting.k()) {
					result = string.Concat(openSshCompatible);
				}
				else {
					openSshCompatible = setting.X();
				}
			}
			else if (setting.U("LogSSHPackets")) {
				// Turning packet logging on sets logLevel to 3. Turning it off caps logLevel at 1
				// but never raises it, so 0 stays 0 and 3 becomes 1.
				if (setting.k()) {
					result = string.Concat(this.logLevel > 1);
				}
				else {
					if (setting.X()) {
						this.logLevel = 3;
					}
					else {
						this.logLevel = (this.logLevel < 1 ? this.logLevel : 1);
					}
				}
			}
			else if (setting.U("LogSSHPacketsBytes")) {
				// Turning this off caps logLevel at 2 instead, so 3 becomes 2 while 1 stays 1.
				if (setting.k()) {
					result = string.Concat(this.logLevel > 2);
				}
				else {
					if (setting.X()) {
						this.logLevel = 3;
					}
					else {
						this.logLevel = (this.logLevel < 2 ? this.logLevel : 2);
					}
				}
			}
			else if (setting.U("LogSFTPPackets")) {
				if (setting.k()) {
					result = string.Concat(this.logLevel > 1);
				}
				else {
					if (setting.X()) {
						this.logLevel = 3;
					}
					else {
						this.logLevel = (this.logLevel < 1 ? this.logLevel : 1);
					}
				}
			}
			else if (setting.U("LogSFTPFileData")) {
				if (setting.k()) {
					result = string.Concat(logSftpFileData);
				}
				else {
					logSftpFileData = setting.X();
				}
			}
			else if (setting.U("LogDebug")) {
				if (setting.k()) {
					result = string.Concat(logDebug);
				}
				else {
					logDebug = setting.X();
				}
			}
			else if (setting.U("ExpectRawSignature")) {
				if (setting.k()) {
					result = string.Concat(expectRawSignature);
				}
				else {
					expectRawSignature = setting.X();
				}
			}
			else if (setting.U("UseBugCompatibleHMAC")) {
				if (setting.k()) {
					result = string.Concat(useBugCompatibleHmac);
				}
				else {
					useBugCompatibleHmac = setting.X();
				}
			}
			else if (setting.U("SSHHostIP") && setting.k()) {
				result = GetRemoteHostIp();
			}
			else if (setting.U("SendEOFBeforeCloseChannel")) {
				if (setting.k()) {
					result = string.Concat(sendEofBeforeClose);
				}
				else {
					sendEofBeforeClose = setting.X();
				}
			}
			else if (setting.U("IgnoreInvalidPackets")) {
				if (setting.k()) {
					result = string.Concat(ignoreInvalidPackets);
				}
				else {
					ignoreInvalidPackets = setting.X();
				}
			}
			else if (setting.U("SSHKeepAliveInterval")) {
				if (setting.k()) {
					result = string.Concat(keepAliveInterval);
				}
				else {
					keepAliveInterval = setting.l();
				}
			}
			else if (setting.U("SSHKeepAliveCountMax")) {
				if (setting.k()) {
					result = string.Concat(keepAliveCountMax);
				}
				else {
					keepAliveCountMax = setting.l();
				}
			}
			else if (setting.U("MaxChannelCount")) {
				if (setting.k()) {
					result = string.Concat(maxChannelCount);
				}
				else {
					maxChannelCount = setting.l();
				}
			}
			else if (setting.U("DefaultChannelIdleTimeout")) {
				if (setting.k()) {
					result = string.Concat(defaultChannelIdleTimeout);
				}
				else {
					defaultChannelIdleTimeout = setting.l();
				}
			}
			else if (setting.U("LogLevel")) {
				if (setting.k()) {
					result = string.Concat(this.logLevel);
				}
				else {
					this.logLevel = setting.l();
				}
			}
			else if (setting.U("AcceptData") && !StringHelper2.Ha(setting.c())) {
				if (setting.k()) {
					result = string.Concat(GetChannel(setting.c()).Bc());
				}
				else {
					GetChannel(setting.c()).yX(setting.X());
				}
			}
			else if (setting.U("SSHVersionPattern")) {
				if (setting.k()) {
					result = versionPattern;
				}
				else {
					// The new pattern is checked by the next SetSshVersion or ExchangeVersions
					// call, not against the current version.
					versionPattern = setting.m();
				}
			}
			else if (setting.U("MaxChannelDataLength") && !StringHelper2.Ha(setting.c())) {
				if (setting.k()) {
					result = string.Concat(GetChannel(setting.c()).W());
				}
				else {
					GetChannel(setting.c()).F(setting.l());
				}
			}
			else if (setting.U("ChannelDataEOL") && !StringHelper2.Ha(setting.c())) {
				if (setting.k()) {
					result = GetChannel(setting.c()).F();
				}
				else {
					GetChannel(setting.c()).N(setting.J());
				}
			}
			else if (setting.U("ChannelDataEOLFound") && !StringHelper2.Ha(setting.c()) && setting.k()) {
				result = string.Concat(GetChannel(setting.c()).U());
			}
			else if (setting.U("UseStrictKeyExchange")) {
				if (setting.k()) {
					result = string.Concat(this.useStrictKeyExchange);
				}
				else {
					this.useStrictKeyExchange = setting.l();
				}
			}
			else if (setting.U("NegotiatedStrictKex") && setting.k()) {
				result = string.Concat(GetRemoteStrictKex());
			}
			else if (setting.U("MaskPublicKeys")) {
				if (setting.k()) {
					result = (MaskPublicKeys ? "True" : "False");
				}
				else {
					MaskPublicKeys = setting.X();
				}
			}
			else if (setting.U("Interrupt") && setting.k()) {
				this.FlushOutput();
			}
			else {
				result = base.ApplyConfigSetting(setting);
			}

			return result;
		}

		public void SetChannelCounter(string channelId, int value) {
			GetChannel(channelId).q(value);
		}

		public void SendChannelData(string channelId, byte[] data) {
			GetChannel(channelId).yA(data);
		}

		public void SendChannelDataRange(string channelId, byte[] data, int offset, int length) {
			GetChannel(channelId).m(data, offset, length);
		}

		public void SendChannelText(string channelId, string text) {
			this.SendChannelData(channelId, StringHelper2.Gf(text, this.an()));
		}

		/// <summary>
		/// When ay() is positive the data goes through the blocking windowed send. Otherwise it
		/// goes to QueueChannelData, which throws error 135 and records a reason bit on the channel
		/// instead of waiting.
		/// </summary>
		public void SendChannelBuffered(string channelId, byte[] data) {
			SshChannel channel = GetChannel(channelId);
			if (ay() > 0) {
				SendChannelDataFully(channel, data);
			}
			else {
				QueueChannelData(channel, data);
			}
		}

		public void CloseChannelById(string channelId) {
			CloseChannel(GetChannel(channelId));
		}

		public byte[] EncryptBytes(byte[] data, string key) {
			byte[] result = CryptoUtil.c(data, key);
			return result;
		}

		public string ReadKeyedString(byte[] data, string key) {
			string result = CryptoUtil.R(data, key);
			return result;
		}

		public byte[] ComputeHmacBytes(byte[] data, string key, string algorithm) {
			byte[] result = CryptoUtil.J(data, key, algorithm);
			return result;
		}

		public string EncodeBytesToString(byte[] data) {
			string result = CryptoUtil.q(data);
			return result;
		}

		public byte[] DecodeStringToBytes(string value) {
			byte[] result = CryptoUtil.W(value);
			return result;
		}

		/// <summary>
		/// An empty channelId sends the message with no channel field. Otherwise the channel's BF()
		/// value is written before the caller's bytes.
		/// </summary>
		public void SendChannelPacket(string channelId, int messageType, byte[] data) {
			BitBuffer newPacket;
			newPacket = CreatePacket((byte)messageType);
			SshChannel channel;
			if (!channelId.Equals("")) {
				channel = GetChannel(channelId);
				newPacket.CI(channel.BF());
			}

			newPacket.b(data);
			SendPacket(newPacket);
		}

		/// <summary>
		/// Outgoing buffers keep the message type at offset 5, after room for the 4-byte length and
		/// the padding byte that EncryptAndSend fills in; DescribePacket reads them at that offset.
		/// </summary>
		public static BitBuffer CreatePacket(byte messageType) {
			BitBuffer result = CryptoUtil.E(messageType);
			return result;
		}

		protected internal virtual void OnInitialize() {
		}

		/// <summary>
		/// Does not wait for the key exchange. SendPacketCore with waitForKeys true blocks until
		/// keys are active and no rekey is running.
		/// </summary>
		protected internal void SendPacket(BitBuffer packet) {
			SendPacketCore(packet, false);
		}

		protected internal void SendPacketCore(BitBuffer packet, bool waitForKeys) {
			this.EncryptAndSend(packet, waitForKeys, false);
		}

		protected internal virtual bool AreKeysActive() {
			bool result = KexState == 4;
			return result;
		}

		/// <summary>
		/// Frames, protects and writes one packet. The first lock section waits for any other
		/// sender and, when waitForKeys is set, for active keys and no rekey; with nonBlocking that
		/// wait becomes error 1133. While holding isSending, the method writes pendingOutput first
		/// so bytes stay in order. It then compresses, pads, MACs and encrypts outside the lock,
		/// and writes and counts the packet under the lock. Encryption errors close the connection
		/// and become 1014; write errors other than 135 close it and become 1000.
		/// </summary>
		protected internal void EncryptAndSend(BitBuffer packet, bool waitForKeys, bool nonBlocking) {
			lock (((CryptoSettings)this).x) {
				while (this.isSending) {
					@as();
				}

				if (waitForKeys) {
					while (!AreKeysActive() || isRekeying) {
						if (nonBlocking) {
							throw new PgpException(1133, "would block, reason: key reExchange");
						}

						@as();
						if (!IsConnected()) {
							throw new PgpException(1001, "Encountered error while waiting for keyexchange done: remote end disconnected.");
						}
					}
				}

				this.isSending = true;
			}

			try {
				FlushPendingOutput(nonBlocking);
			}
			catch (PgpException) {
				// isSending must be released here, or every later sender would loop forever at the
				// top of this method.
				this.isSending = false;
				throw;
			}

			LogPacket(packet, true);
			byte[] buf = null;
			int payloadLength = packet.U();
			int totalLength = 0;
			int paddingLength = 0;
			try {
				// The compressed stream begins with the ZlibHeader bytes, written once per
				// deflater. Payload bytes from offset 5 go to the deflater in pieces of at most
				// 65530; a payloadLength of 100005 feeds 65530 and then 34470 bytes. deflateBuffer
				// grows by 65536 bytes each time it fills.
				if (deflater != null) {
					int compressedLength = 0;
					if (!deflateHeaderWritten) {
						ArrayUtil.U(ZlibHeader, 0, deflateBuffer, 0, ZlibHeader.Length);
						compressedLength += ZlibHeader.Length;
						deflateHeaderWritten = true;
					}

					byte[] packetData = packet.p();
					int position = 5;
					int chunkLength = 0;
					while (position < payloadLength) {
						deflater.dgg();
						chunkLength = (payloadLength - position < 65530 ? payloadLength - position : 65530);
						deflater.E(packetData, position, chunkLength);
						do {
							if (deflateBuffer.Length == compressedLength) {
								byte[] grownBuffer = new byte[(compressedLength + 65536)];
								ArrayUtil.U(deflateBuffer, 0, grownBuffer, 0, (compressedLength));
								deflateBuffer = grownBuffer;
							}

							deflater.Y();
							compressedLength += deflater.Ku(deflateBuffer, compressedLength, deflateBuffer.Length - compressedLength);
						} while (!deflater.b());

						compressedLength += deflater.t(deflateBuffer, compressedLength, deflateBuffer.Length - compressedLength);
						position += chunkLength;
					}

					// From here payloadLength is the 5 header bytes plus the compressed size, and
					// the payload is taken from deflateBuffer instead of the packet.
					payloadLength = (5 + compressedLength);
				}

				// AEAD framing keeps the 4-byte length outside the encrypted part and adds a
				// 16-byte tag, so the length field holds totalLength − 20. Random padding fills
				// the gap between the payload and the tag. With cipher id 16 the length is
				// encrypted on its own by CryptPacketLength; cipher id 15 needs the encrypted part
				// to be a multiple of 16. The nonce advances once per packet.
				if (IsOutboundAead()) {
					totalLength = 4 + StringHelper2.Gx(System.Math.Max(payloadLength + 4, 16), outboundBlockSize) + 16;
					paddingLength = totalLength - payloadLength - 16;
					buf = new byte[totalLength];
					StringHelper2.q(totalLength - 4 - 16, buf, 0, 4);
					buf[4] = (byte)paddingLength;
					if (deflater != null) {
						ArrayUtil.U(deflateBuffer, 0, buf, 5, payloadLength - 5);
					}
					else {
						packet.A(5, payloadLength - 5, buf, 5);
					}

					CryptoEngine.FillRandom(buf, totalLength - paddingLength - 16, paddingLength);
					try {
						if (outboundCipher.GetAlgorithmId() == 16) {
							CryptPacketLength(buf, 0, outboundIv, buf, 0, false);
						}

						if (outboundCipher.GetAlgorithmId() == 15 && (totalLength - 4 - 16) % 16 != 0) {
							throw new PgpException(1014, "Invalid packet.");
						}

						byte[] header = new byte[4];
						ArrayUtil.U(buf, 0, header, 0, header.Length);
						outboundCipher.SetNonceChecked(outboundIv, 16, header, true);
						byte[] encrypted = outboundCipher.EncryptBlockData(buf, 4, totalLength - 4 - 16, true);
						ArrayUtil.U(encrypted, 0, buf, 4, (encrypted).Length);
						IncrementCounter(outboundIv);
					}
					catch (System.Exception ex) {
						string message = "Packet encryption failed: " + PgpException.D(ex);
						throw new PgpException(1014, message);
					}
				}
				else {
					// With encrypt-then-MAC only the bytes after the 4-byte length are encrypted,
					// and the MAC covers the encrypted packet. Otherwise the MAC covers the
					// plaintext, and the whole packet, length included, is encrypted afterwards.
					// Either way the MAC bytes are placed after totalLength and are not encrypted.
					if (outboundEtm) {
						int paddedLength = StringHelper2.Gx(System.Math.Max(payloadLength - 4 + 4, 12), outboundBlockSize);
						totalLength = paddedLength + 4;
					}
					else {
						totalLength = StringHelper2.Gx(System.Math.Max(payloadLength + 4, 16), outboundBlockSize);
					}

					paddingLength = totalLength - payloadLength;
					buf = new byte[totalLength + outboundMacLength];
					StringHelper2.q(totalLength - 4, buf, 0, 4);
					buf[4] = (byte)paddingLength;
					if (deflater != null) {
						ArrayUtil.U(deflateBuffer, 0, buf, 5, payloadLength - 5);
					}
					else {
						packet.A(5, payloadLength - 5, buf, 5);
					}

					CryptoEngine.FillRandom(buf, totalLength - paddingLength, paddingLength);
					if (outboundCipher != null && outboundEtm) {
						ProcessCipherBlock(outboundIv, buf, 4, totalLength - 4, buf, 4, false);
					}

					if (this.outboundHmac != null) {
						this.outboundHmac.FlushProvider();
						// HMAC input starts with the sequence-number bytes from HQ. UMAC takes the
						// packet first and the sequence bytes from HU afterwards, the same order
						// the inbound check in NotifyDataReceived uses.
						byte[] sequenceBytes = StringHelper2.HQ(outboundSequence);
						this.outboundHmac.HmacData(sequenceBytes, false);
						this.outboundHmac.HmacChunk(buf, 0, totalLength, true);
						ArrayUtil.U(this.outboundHmac.GetMac(), 0, buf, totalLength, outboundMacLength);
					}
					else if (outboundUmac != null) {
						outboundUmac.UmacData(buf, 0, totalLength);
						outboundUmac.UmacChunk(StringHelper2.HU(outboundSequence));
						ArrayUtil.U(outboundUmac.GetAesKeyBlock(), 0, buf, totalLength, outboundMacLength);
					}

					if (outboundCipher != null && !outboundEtm) {
						ProcessCipherBlock(outboundIv, buf, 0, totalLength, buf, 0, false);
					}
				}
			}
			catch (System.Exception ex) {
				// A framing failure closes the connection before isSending is released under the
				// lock; then the original error is rethrown as 1014.
				string message = "Error encrypting packet: " + PgpException.D(ex);
				try {
					ConnectCore(false, false);
				}
				finally {
					lock (((CryptoSettings)this).x) {
						this.isSending = false;
						DictionaryHelper.Y(((CryptoSettings)this).x);
					}
				}

				throw new PgpException(ex, 1014, message);
			}

			lock (((CryptoSettings)this).x) {
				PgpException wouldBlock = null;
				try {
					// Non-blocking sends use SendPacketBytes, which keeps the unsent tail in
					// pendingOutput on error 135. That error is held and rethrown only after the
					// sequence number and byte count are updated, because FlushPendingOutput will
					// still send the kept bytes.
					if (nonBlocking) {
						SendPacketBytes(buf, totalLength + outboundMacLength);
					}
					else {
						WriteBlockRange(buf, 0, totalLength + outboundMacLength, 1);
					}
				}
				catch (System.Exception ex) {
					if (ex is PgpException && ((PgpException)ex).D() == 135) {
						wouldBlock = (PgpException)ex;
					}
					else {
						try {
							ConnectCore(false, false);
						}
						finally {
							this.isSending = false;
						}

						string message = "Error sending packet: " + PgpException.D(ex);
						throw new PgpException(ex, 1000, message);
					}
				}

				outboundSequence++;
				this.isSending = false;
				// Only traffic under active keys counts toward keyRenegotiationThreshold.
				if (KexState == 4) {
					bytesSinceKex += totalLength;
				}

				if (wouldBlock != null) {
					throw wouldBlock;
				}

				DictionaryHelper.Y(((CryptoSettings)this).x);
			}
		}

		/// <summary>
		/// The first flusher waits for any send in progress and for WaitForPacketMatch to finish
		/// before flushing the base transport. A second flusher arriving while isFlushing is set
		/// skips that wait.
		/// </summary>
		internal override void FlushOutput() {
			if (!IsConnected()) {
				return;
			}

			lock (((CryptoSettings)this).x) {
				if (!isFlushing) {
					isFlushing = true;
					while (this.isSending || isWaitingForPacket) {
						@as();
					}
				}

				base.FlushOutput();
				isFlushing = false;
				DictionaryHelper.Y(((CryptoSettings)this).x);
			}
		}

		protected internal BitBuffer ReceivePacket() {
			string message;
			lock (((CryptoSettings)this).x) {
				while (packetQueue.Count == 0) {
					@as();
					if (!IsConnected()) {
						message = "Encountered error while waiting for packet: remote end disconnected.";
						throw new PgpException(1001, message);
					}
				}

				try {
					return (BitBuffer)packetQueue[0];
				}
				finally {
					packetQueue.RemoveAt(0);
				}
			}
		}

		/// <summary>
		/// Writes the reason code, the description and an empty language tag, then sends without
		/// waiting for keys.
		/// </summary>
		protected internal void SendDisconnect(int reasonCode, string description) {
			LogInfo("Disconnecting: [" + reasonCode + "] " + description);
			BitBuffer packet = CreatePacket(1);
			packet.CI(reasonCode);
			packet.CG(description);
			packet.CG("");
			SendPacket(packet);
		}

		protected internal void Disconnect(int reasonCode, string description) {
			this.SendDisconnect(reasonCode, description);
			ConnectCore(false, false);
		}

		/// <summary>
		/// Unless expectRawSignature is set, the blob is read as a type string followed by
		/// signature bytes, and the type must equal algorithmName when algorithmName is non-empty.
		/// The hash is SHA1 by default, SHA256 or SHA512 for rsa-sha2-256 or rsa-sha2-512. For keys
		/// whose jE() is 3 the curve index fzs picks SHA256, SHA384 or SHA512. For those keys the
		/// two integers in the signature are re-encoded with EcKey.A and joined before
		/// verification.
		/// </summary>
		protected internal bool VerifySignature(Certificate key, string algorithmName, byte[] signatureBlob, byte[] signedData) {
			BitBuffer stream = new BitBuffer(signatureBlob);
			byte[] data = null;
			if (expectRawSignature) {
				data = signatureBlob;
			}
			else {
				string type = stream.Kc();
				if (!(algorithmName.Length <= 0 || algorithmName.Equals(type))) {
					string[] messageParts = new string[5];
					messageParts[0] = "Cannot verify signature: found public key algorithm \"";
					messageParts[1] = type;
					messageParts[2] = "\" while parsing signature blob; expected \"";
					messageParts[3] = algorithmName;
					messageParts[4] = "\".";
					string message = string.Concat(messageParts);
					throw new PgpException(1010, message);
				}

				data = stream.KN();
			}

			string algorithm = "SHA1";
			if (algorithmName.Equals("rsa-sha2-256")) {
				algorithm = "SHA256";
			}
			else if (algorithmName.Equals("rsa-sha2-512")) {
				algorithm = "SHA512";
			}

			if (key.jE() == 3) {
				EcKey ecKey = (EcKey)KeyFormatter.ExportEcParameters(key);
				if (ecKey.fzs == 0) {
					algorithm = "SHA256";
				}
				else if (ecKey.fzs == 1) {
					algorithm = "SHA384";
				}
				else if (ecKey.fzs == 2) {
					algorithm = "SHA512";
				}

				BitBuffer stream2 = new BitBuffer(data);
				ByteBuffer2 ms = new ByteBuffer2();
				ms.q(EcKey.A(stream2.KN(), ecKey.X()));
				ms.q(EcKey.A(stream2.KN(), ecKey.X()));
				data = ms.b();
			}

			bool result = CertificateSigner.VerifyData(key, data, signedData, algorithm);
			return result;
		}

		/// <summary>
		/// Returns null for null. Otherwise drops a single leading zero byte from value.l(), so
		/// bytes 00 80 01 become 80 01; a second leading zero would stay.
		/// </summary>
		private static byte[] StripLeadingZero(BigNumber value) {
			byte[] result, data;
			if (value == null) {
				result = null;
			}
			else {
				data = value.l();
				if (data[0] == 0) {
					data = StringHelper2.W(data, 1, data.Length - 1);
				}

				result = data;
			}

			return result;
		}

		/// <summary>
		/// Converts a key into platform parameters chosen by key.jE(): 1 gives RSAParameters, 3 EC
		/// parameters, 4 EdDSA parameters, anything else DSAParameters. With publicOnly false, a
		/// private key that is missing or whose kf() throws makes the result null. RSA public parts
		/// are filled first and private parts overwrite Modulus; CRT values are added only when the
		/// private key implements IDocumentSource.
		/// </summary>
		public static object GetPrivateKeyParameters(Certificate key, bool publicOnly) {
			if (key.jE() == 1) {
				IStatusSource privateKey = null;
				if (!publicOnly) {
					try {
						privateKey = (IStatusSource)(object)key.kf();
					}
					catch (System.Exception) {
					}

					if (privateKey == null) {
						return null;
					}
				}

				ITrailerSource publicKey = (ITrailerSource)(object)key.kg();
				if (privateKey == null && publicKey == null) {
					return null;
				}

				System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters();
				if (publicKey != null) {
					parameters.Modulus = StripLeadingZero(publicKey.GetHeader());
					parameters.Exponent = StripLeadingZero(publicKey.GetTrailer());
				}

				if (privateKey != null) {
					parameters.Modulus = StripLeadingZero(privateKey.GetHeader());
					parameters.D = StripLeadingZero(privateKey.GetState());
					if ((object)privateKey is IDocumentSource) {
						IDocumentSource privateKeyCrt = (IDocumentSource)(object)privateKey;
						parameters.Exponent = StripLeadingZero(privateKeyCrt.GetTitle());
						parameters.P = StripLeadingZero(privateKeyCrt.GetFooter());
						parameters.Q = StripLeadingZero(privateKeyCrt.GetBody());
						parameters.DP = StripLeadingZero(privateKeyCrt.GetNotes());
						parameters.DQ = StripLeadingZero(privateKeyCrt.GetRows());
						parameters.InverseQ = StripLeadingZero(privateKeyCrt.GetColumns());
					}
				}

				return parameters;
			}
			else if (key.jE() == 3) {
				IReferenceSource privateKey = null;
				if (!publicOnly) {
					try {
						privateKey = (IReferenceSource)(object)key.kf();
					}
					catch (System.Exception) {
					}

					if (privateKey == null) {
						return null;
					}
				}

				IBlockSource publicKey = (IBlockSource)(object)key.kg();
				if (privateKey == null && publicKey == null) {
					return null;
				}

				return KeyFormatter.CombineEcParameters(privateKey, publicKey);
			}
			else if (key.jE() == 4) {
				EdKeyBase privateKey = null;
				if (!publicOnly) {
					try {
						privateKey = (EdKeyBase)(object)key.kf();
					}
					catch (System.Exception) {
					}

					if (privateKey == null) {
						return null;
					}
				}

				EdPublicKey publicKey = (EdPublicKey)(object)key.kg();
				if (privateKey == null && publicKey == null) {
					return null;
				}

				return KeyFormatter.CombineEdDsaParameters(privateKey, publicKey);
			}
			else {
				IReportSource privateKey = null;
				if (!publicOnly) {
					try {
						privateKey = (IReportSource)(object)key.kf();
					}
					catch (System.Exception) {
					}

					if (privateKey == null) {
						return null;
					}
				}

				IEntrySource publicKey = (IEntrySource)(object)key.kg();
				if (privateKey == null && publicKey == null) {
					return null;
				}

				System.Security.Cryptography.DSAParameters parameters = new System.Security.Cryptography.DSAParameters();
				// DSA domain parameters come from the public key, or from the private key when
				// there is no public key.
				IPartSource pubParams = null;
				if (publicKey != null) {
					parameters.Y = StripLeadingZero(publicKey.GetEntries());
					pubParams = publicKey.GetDetails();
				}

				if (privateKey != null) {
					parameters.X = StripLeadingZero(privateKey.GetSummary());
					if (publicKey == null) {
						pubParams = privateKey.GetDetails();
					}
				}

				if (pubParams != null) {
					parameters.P = StripLeadingZero(pubParams.GetFirst());
					parameters.G = StripLeadingZero(pubParams.GetAlternate());
					parameters.Q = StripLeadingZero(pubParams.GetSecond());
				}

				return parameters;
			}
		}

		/// <summary>
		/// Maps the negotiated name to the name written on the wire and picks the hash:
		/// rsa-sha2-256 forms use SHA256, rsa-sha2-512 forms SHA512, and everything else SHA1
		/// unless the key type overrides it. For jE() 3 or 4 the curve index fzs chooses the
		/// key-type name and, for the nistp curves, the hash. Any failure becomes error 1013.
		/// </summary>
		protected internal void AppendSignature(BitBuffer packet, byte[] data, string algorithmName) {
			try {
				byte[] signature;
				string hashAlgorithm = "SHA1";
				if (algorithmName.Equals("ssh-rsa-cert-v01@openssh.com")) {
					algorithmName = "ssh-rsa";
				}
				else if (algorithmName.Equals("rsa-sha2-256-cert-v01@openssh.com") || algorithmName.Equals("rsa-sha2-256")) {
					hashAlgorithm = "SHA256";
					algorithmName = "rsa-sha2-256";
				}
				else if (algorithmName.Equals("rsa-sha2-512-cert-v01@openssh.com") || algorithmName.Equals("rsa-sha2-512")) {
					hashAlgorithm = "SHA512";
					algorithmName = "rsa-sha2-512";
				}

				string keyType = "";
				if (localCertificate.jE() == 1) {
					if (!StringHelper2.Ha(algorithmName)) {
						keyType = algorithmName;
					}
					else {
						keyType = "ssh-rsa";
					}
				}
				else if (localCertificate.jE() == 3 || localCertificate.jE() == 4) {
					EcKey key;
					if (localCertificate.jE() == 3) {
						key = (EcKey)KeyFormatter.ExportEcParameters(localCertificate);
					}
					else {
						key = (EcKey)KeyFormatter.ExportEdDsaParameters(localCertificate);
					}

					if (key.fzs == 0) {
						keyType = "ecdsa-sha2-nistp256";
						hashAlgorithm = "SHA256";
					}
					else if (key.fzs == 1) {
						keyType = "ecdsa-sha2-nistp384";
						hashAlgorithm = "SHA384";
					}
					else if (key.fzs == 2) {
						keyType = "ecdsa-sha2-nistp521";
						hashAlgorithm = "SHA512";
					}
					else if (key.fzs == 3) {
						keyType = "ssh-ed25519";
					}
					else if (key.fzs == 4) {
						keyType = "ssh-ed448";
					}
				}
				else {
					if (!StringHelper2.Ha(algorithmName)) {
						keyType = algorithmName;
					}
					else {
						keyType = "ssh-dss";
					}
				}

				signature = CertificateSigner.SignData(localCertificate, data, hashAlgorithm);
				// For jE() 3 the signature is split into two equal halves, each written as its own
				// field; a 64-byte signature gives two 32-byte halves.
				if (localCertificate.jE() == 3) {
					BitBuffer sshSignature = new BitBuffer();
					int halfLength = signature.Length / 2;
					sshSignature.CV(RandomSource.Cb(StringHelper2.W(signature, 0, halfLength)));
					sshSignature.CV(RandomSource.Cb(StringHelper2.W(signature, halfLength, halfLength)));
					signature = sshSignature.J();
				}

				// The outer length covers the key type, the signature and a 4-byte length field
				// for each, hence the extra 8.
				packet.CI(keyType.Length + signature.Length + 8);
				packet.CG(keyType);
				packet.CV(signature);
			}
			catch (System.Exception ex) {
				string message = "Cannot sign data: " + PgpException.D(ex);
				throw new PgpException(1013, message);
			}
		}

		/// <summary>
		/// Sends one data message, calls channel.yb(length), and when channel.p() is positive
		/// passes ArrayUtil.t() + p() × ewg to channel.c.
		/// </summary>
		protected internal virtual void SendChannelChunkPacket(SshChannel channel, byte[] buffer, int start, int length) {
			BitBuffer newPacket;
			newPacket = CreatePacket(94);
			newPacket.CI(channel.BF());
			newPacket.A(buffer, start, length);
			SendPacket(newPacket);
			channel.yb(length);
			if (channel.p() > 0) {
				channel.c(ArrayUtil.t() + channel.p() * ewg);
			}
		}

		protected internal virtual void SendChannelDataWindowed(SshChannel channel, byte[] data, int offset, int length) {
			int sent = 0;
			int chunkLength = 0;
			while (sent < length) {
				while (channel.BU() == 0L) {
					@as();
					if (!IsConnected() || channel.BE()) {
						string message = "Cannot send channel data: remote end disconnected before adjusting window.";
						throw new PgpException(1001, message);
					}
				}

				lock (((CryptoSettings)this).x) {
					chunkLength = channel.G(length - sent, maxPacketSize);
					this.SendChannelChunkPacket(channel, data, offset + sent, chunkLength);
					sent += chunkLength;
				}
			}
		}

		protected internal void SendChannelDataFully(SshChannel channel, byte[] buffer) {
			this.SendChannelDataWindowed(channel, buffer, 0, buffer.Length);
		}

		protected internal void QueueChannelData(SshChannel channel, byte[] buffer) {
			this.SendChannelChunk(channel, buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Non-blocking send. Progress is kept through channel.yq and BW(), set to 0 on entry and
		/// advanced by each chunk. Each stop records a reason bit through channel.yR(BY() | n) and
		/// throws 135: 2 when keys are not active, 1 when BU() is 0, and 4 when the socket would
		/// block. FlushChannels clears bits 4 and 2 and ReceiveWindowAdjust clears bit 1, each then
		/// calling OnChannelReady when Bm() is true.
		/// </summary>
		protected internal void SendChannelChunk(SshChannel channel, byte[] buffer, int offset, int length) {
			channel.yq(0);
			if (!channel.Bm()) {
				throw new PgpException(135, "The channel is blocked. Please try to send later.");
			}

			int chunkLength;
			BitBuffer dataPacket;
			while (channel.BW() < length) {
				if (!AreKeysActive()) {
					channel.yR(channel.BY() | 2);
					throw new PgpException(135, "The channel key-reexchange is started. Please try to send later.");
				}

				if (channel.BU() == 0L) {
					channel.yR(channel.BY() | 1);
					throw new PgpException(135, "The channel's remote window is 0. Please try to send later.");
				}

				chunkLength = channel.G(length - channel.BW(), maxPacketSize);
				dataPacket = CreatePacket(94);
				dataPacket.CI(channel.BF());
				dataPacket.A(buffer, offset + channel.BW(), chunkLength);
				try {
					EncryptAndSend(dataPacket, false, true);
				}
				catch (PgpException ex) {
					// On 135 the chunk's bytes were kept in pendingOutput by SendPacketBytes, so
					// the chunk counts as sent before the error is rethrown. 1133 comes from
					// waiting for keys and 1130 from FlushPendingOutput; both are rethrown as 135
					// with their matching bit.
					if (ex.D() == 135) {
						channel.yb(chunkLength);
						channel.yq(channel.BW() + chunkLength);
						channel.yR(channel.BY() | 4);
					}
					else if (ex.D() == 1133) {
						channel.yR(channel.BY() | 2);
						throw new PgpException(135, "Operation would block");
					}
					else if (ex.D() == 1130) {
						channel.yR(channel.BY() | 4);
						throw new PgpException(135, "Operation would block.");
					}

					throw;
				}

				channel.yb(chunkLength);
				channel.yq(channel.BW() + chunkLength);
			}
		}

		/// <summary>
		/// On 135 every channel gets bit 4, and the bytes past GetBytesAvailable() are appended to
		/// pendingOutput: for a 100-byte packet with 60 accepted, the last 40 are kept. The error
		/// is still rethrown.
		/// </summary>
		protected internal void SendPacketBytes(byte[] buffer, int length) {
			try {
				SendAll(buffer, 0, length);
			}
			catch (PgpException ex) {
				if (ex.D() == 135) {
					System.Collections.IEnumerator keyEnumerator = DictionaryHelper.O(channels);
					while (keyEnumerator.MoveNext()) {
						SshChannel channel = (SshChannel)DictionaryHelper.Y(channels, keyEnumerator.Current);
						channel.yR(channel.BY() | 4);
					}

					pendingOutput.b(buffer, GetBytesAvailable(), length - GetBytesAvailable());
				}

				throw;
			}
		}

		/// <summary>
		/// Takes queued packets until one has a type listed in packetTypes; an empty array accepts
		/// the first packet. Packets that do not match go to DispatchMessage, whose return value is
		/// not used here. isWaitingForPacket serves as the loop flag and is cleared in finally.
		/// </summary>
		protected internal BitBuffer WaitForPacketMatch(byte[] packetTypes) {
			isWaitingForPacket = true;
			BitBuffer packet = null;
			lock (((CryptoSettings)this).x) {
				try {
					while (isWaitingForPacket) {
						packet = ReceivePacket();
						if (packet != null) {
							int index = 0;
							while (index < packetTypes.Length && isWaitingForPacket) {
								isWaitingForPacket = !(GetPacketType(packet) == packetTypes[index]);
								index++;
							}

							if (packetTypes.Length == 0) {
								isWaitingForPacket = false;
							}

							if (isWaitingForPacket) {
								DispatchMessage(packet);
							}
						}
					}
				}
				finally {
					isWaitingForPacket = false;
					DictionaryHelper.Y(((CryptoSettings)this).x);
				}
			}

			return packet;
		}

		protected internal BitBuffer WaitForPacketType(byte packetType) {
			BitBuffer result;
			byte[] packetTypes = new byte[1];
			packetTypes[0] = packetType;
			result = WaitForPacketMatch(packetTypes);
			return result;
		}

		protected internal BitBuffer SendAndWaitType(BitBuffer request, byte packetType) {
			BitBuffer result;
			byte[] packetTypes = new byte[1];
			packetTypes[0] = packetType;
			result = SendAndWaitMatch(request, packetTypes);
			return result;
		}

		/// <summary>
		/// Sends and waits while holding the lock on CryptoSettings.x.
		/// </summary>
		protected internal BitBuffer SendAndWaitMatch(BitBuffer request, byte[] packetTypes) {
			lock (((CryptoSettings)this).x) {
				SendPacket(request);
				return WaitForPacketMatch(packetTypes);
			}
		}

		/// <summary>
		/// Starts a connection from scratch. It clears ciphers, MACs, compression, reader state and
		/// DH values, sets 8-byte block sizes for the unencrypted start, creates a fresh
		/// ExchangeHasher, and drops SessionId, all channels and queued packets. It then runs
		/// ResetNegotiation, the version exchange and the first key exchange, in that order. When
		/// CryptoSettings.evv is set, DhMaximumGroupSize is capped at 4096.
		/// </summary>
		protected internal virtual void ResetConnectionState() {
			ChannelOpenAllowed = false;
			if (CryptoSettings.evv) {
				if (DhMaximumGroupSize > 4096) {
					DhMaximumGroupSize = 4096;
				}
			}

			outboundSequence = 0;
			inboundSequence = 0;
			outboundCipher = null;
			inboundCipher = null;
			outboundHeaderKey = null;
			inboundHeaderKey = null;
			this.outboundHmac = null;
			inboundHmac = null;
			inboundEtm = false;
			outboundEtm = false;
			outboundMacLength = 0;
			inboundMacLength = 0;
			inMacIndex = 0;
			deflateBuffer = CryptoSettings.a;
			inflateBuffer = CryptoSettings.a;
			this.inMac = CryptoSettings.a;
			deflater = null;
			inflater = null;
			deflateHeaderWritten = false;
			inflateHeaderRead = false;
			this.processState = 0;
			inPacketLength = 0;
			inRead = 0;
			inDecrypted = 0;
			outboundBlockSize = 8;
			inboundBlockSize = 8;
			this.DhPrime = null;
			DhGenerator = null;
			DhLocalValue = null;
			this.ClientExchangeKey = null;
			ServerExchangeKey = null;
			DhSharedSecret = null;
			ExchangeHasher = new CryptoEngine();
			ExchangeHash = null;
			SessionId = null;
			LocalVersionString = "";
			RemoteVersionString = "";
			LocalKexInit = null;
			RemoteKexInit = null;
			HostKeyAlgorithmsData = null;
			NextChannelId = 0;
			channels.Clear();
			packetQueue.Clear();
			kexCount = 0;
			remoteSignatureAlgorithms = "";
			this.extInfoSupported = false;
			ResetNegotiation();
			ExchangeVersions();
			this.BeginKeyExchange();
		}

		/// <summary>
		/// Sends SshVersion, then reads with ReadUntilLength(1024) until a line starts with SSH-.
		/// Earlier lines are kept with CRLF appended, and reading also stops once 65536 characters
		/// have collected. All the collected text goes to SetRemoteVersion, and StripVersionPrefix
		/// trims it before hashing. A version line that does not match versionPattern throws 1002,
		/// or with FailOnBadSshVersion off is passed to djv and accepted.
		/// </summary>
		protected internal void ExchangeVersions() {
			SetLocalVersion(SshVersion);
			LogInfo("Sending local version: \"" + SshVersion + "\".");
			SendLine(SshVersion);
			string line = null;
			string received = "";
			while (true) {
				line = this.ReadUntilLength(1024);
				received += line;
				if (!(line.StartsWith("SSH-", System.StringComparison.Ordinal) || !(received.Length < 65536))) {
					received += "\r\n";
					continue;
				}

				if (!MatchesAnyPattern(line, versionPattern)) {
					string message;
					message = "Unrecognized remote SSH version string format: " + line;
					PgpException ex = new PgpException(1002, message);
					if (FailOnBadSshVersion) {
						throw ex;
					}
					else {
						this.djv(ex);
					}
				}

				break;
			}

			LogInfo("Read remote version string: \"" + line + "\".");
			SetRemoteVersion(received);
			base.SetSingleLineMode(false);
			LogInfo("");
		}

		/// <summary>
		/// Builds KEXINIT: type 20, the Cl(16) field, the kex list, the host key list, and the
		/// encryption, MAC and compression lists each written twice (one per direction), so both
		/// directions offer the same list. Two empty lists, a false guess flag and the
		/// CryptoSettings.a field follow. The payload from offset 5 goes to SendKexInit(byte[])
		/// before sending, because it becomes part of the exchange hash. KexState is reset to 0.
		/// </summary>
		protected internal void SendKexInit() {
			LogInfo("Preparing algorithm negotiation.");
			string kexAlgorithmList = this.GetKexAlgorithmString() + ((this.GetReadReady() && ExtInfoEnabled) ? ",ext-info-c" : "");
			// True only on the first exchange (kexCount 0) when useStrictKeyExchange is non-zero.
			// When GetReadReady() is true this side advertises the -c markers, otherwise the -s
			// marker.
			if (!(kexCount != 0 || this.useStrictKeyExchange == 0)) {
				kexAlgorithmList += ((this.GetReadReady()) ? ",kex-strict-c-v00@openssh.com" : ",kex-strict-s-v00@openssh.com");
			}

			string publicKeyAlgorithmList = GetPublicKeyAlgorithms();
			string encryptionAlgorithmList = GetAuthenticationInfo();
			string macAlgorithmList = GetMacAlgorithms();
			BitBuffer kexInit = CreatePacket(20);
			kexInit.Cl(16);
			kexInit.CG(kexAlgorithmList);
			kexInit.CG(publicKeyAlgorithmList);
			kexInit.CG(encryptionAlgorithmList);
			kexInit.CG(encryptionAlgorithmList);
			kexInit.CG(macAlgorithmList);
			kexInit.CG(macAlgorithmList);
			kexInit.CG(StringHelper2.GS(this.compressionAlgorithms, ","));
			kexInit.CG(StringHelper2.GS(this.compressionAlgorithms, ","));
			kexInit.CG("");
			kexInit.CG("");
			kexInit.Z(false);
			kexInit.CV(CryptoSettings.a);
			SendKexInit(kexInit.V(5));
			KexState = 0;
			LogInfo("Sending local enabled algorithm list.");
			this.LogAlgorithms(true, StringHelper2.U(kexAlgorithmList, ",", true), StringHelper2.U(publicKeyAlgorithmList, ",", true), StringHelper2.U(encryptionAlgorithmList, ",", true), StringHelper2.U(macAlgorithmList, ",", true),
				this.compressionAlgorithms);
			SendPacketCore(kexInit, true);
		}

		public void SetKexExtraData(byte[] data) {
			HostKeyAlgorithmsData = data;
		}

		public BigNumber GetClientExchangeKey() {
			BigNumber result = this.ClientExchangeKey;
			return result;
		}

		public BigNumber GetServerExchangeKey() {
			BigNumber result = ServerExchangeKey;
			return result;
		}

		/// <summary>
		/// Parses hexValue as base 16 and hands it to SetDhSharedValue, which stores it as
		/// DhLocalValue.
		/// </summary>
		public void SetRemoteDhValue(string hexValue) {
			SetDhSharedValue(new BigNumber(hexValue, 16));
		}

		public string GetLocalDhValueHex() {
			string result = (DhLocalValue != null ? DhLocalValue.vJ(16) : "");
			return result;
		}

		/// <summary>
		/// For a fixed group this picks the prime, generator 2 and exchange hash from the
		/// negotiated name. For group exchange it picks the first size in
		/// AlgorithmCatalog.DhGroupSizes that is at least DhGroupSize. CryptoEngine.ModularExp then
		/// returns the local value and the public value, and the public value goes to
		/// SetExchangeValue. ExchangeHasher must already exist; ResetConnectionState creates it.
		/// </summary>
		public void InitializeDhGroup() {
			int groupSize = 0;
			try {
				BigNumber[] keyPair;
				if (this.KeyExchangeAlgorithm.Equals(AlgorithmCatalog.DhGroup1Sha1)) {
					this.DhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF", 16);
					this.DhGenerator = new BigNumber("2", 10);
					groupSize = 1024;
					this.ExchangeHasher.InitHash("SHA1");
				}
				else if (this.KeyExchangeAlgorithm.Equals(AlgorithmCatalog.DhGroup14Sha1) || this.KeyExchangeAlgorithm.Equals(AlgorithmCatalog.KexGssGroup14Sha1)) {
					this.DhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF",
						16);
					this.DhGenerator = new BigNumber("2", 10);
					groupSize = 2048;
					this.ExchangeHasher.InitHash("SHA1");
				}
				else if (this.KeyExchangeAlgorithm.Equals(AlgorithmCatalog.DhGroup14Sha256) || this.KeyExchangeAlgorithm.Equals(AlgorithmCatalog.KexGssGroup14Sha256)) {
					this.DhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF",
						16);
					this.DhGenerator = new BigNumber("2", 10);
					groupSize = 2048;
					this.ExchangeHasher.InitHash("SHA256");
				}
				else if (this.KeyExchangeAlgorithm.Equals(AlgorithmCatalog.DhGroup16Sha512) || this.KeyExchangeAlgorithm.Equals(AlgorithmCatalog.KexGssGroup16Sha512)) {
					this.DhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C934063199FFFFFFFFFFFFFFFF",
						16);
					this.DhGenerator = new BigNumber("2", 10);
					groupSize = 4096;
					this.ExchangeHasher.InitHash("SHA512");
				}
				else if (this.KeyExchangeAlgorithm.Equals(AlgorithmCatalog.DhGroup18Sha512)) {
					this.DhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C93402849236C3FAB4D27C7026C1D4DCB2602646DEC9751E763DBA37BDF8FF9406AD9E530EE5DB382F413001AEB06A53ED9027D831179727B0865A8918DA3EDBEBCF9B14ED44CE6CBACED4BB1BDB7F1447E6CC254B332051512BD7AF426FB8F401378CD2BF5983CA01C64B92ECF032EA15D1721D03F482D7CE6E74FEF6D55E702F46980C82B5A84031900B1C9E59E7C97FBEC7E8F323A97A7E36CC88BE0F1D45B7FF585AC54BD407B22B4154AACC8F6D7EBF48E1D814CC5ED20F8037E0A79715EEF29BE32806A1D58BB7C5DA76F550AA3D8A1FBFF0EB19CCB1A313D55CDA56C9EC2EF29632387FE8D76E3C0468043E8F663F4860EE12BF2D5B0B7474D6E694F91E6DBE115974A3926F12FEE5E438777CB6A932DF8CD8BEC4D073B931BA3BC832B68D9DD300741FA7BF8AFC47ED2576F6936BA424663AAB639C5AE4F5683423B4742BF1C978238F16CBE39D652DE3FDB8BEFC848AD922222E04A4037C0713EB57A81A23F0C73473FC646CEA306B4BCBC8862F8385DDFA9D4B7FA2C087E879683303ED5BDD3A062B3CF5B3A278A66D2A13F83F44F82DDF310EE074AB6A364597E899A0255DC164F31CC50846851DF9AB48195DED7EA1B1D510BD7EE74D73FAF36BC31ECFA268359046F4EB879F924009438B481C6CD7889A002ED5EE382BC9190DA6FC026E479558E4475677E9AA9E3050E2765694DFC81F56E880B96E7160C980DD98EDD3DFFFFFFFFFFFFFFFFF",
						16);
					this.DhGenerator = new BigNumber("2", 10);
					groupSize = 8192;
					this.ExchangeHasher.InitHash("SHA512");
				}
				else if (this.KeyExchangeAlgorithm.Equals(AlgorithmCatalog.DhGexSha1) || this.KeyExchangeAlgorithm.Equals(AlgorithmCatalog.DhGexSha256) || this.KeyExchangeAlgorithm.Equals(AlgorithmCatalog.KexGssGexSha1)) {
					// For sizes 1024, 2048 and 4096 with DhGroupSize 3000, index 2 is chosen. If
					// no size is large enough, a DhGroupSize under 1024 takes the first entry and
					// any other the last.
					int groupIndex = -1;
					int index = 0;
					while (index < AlgorithmCatalog.DhGroupSizes.Length) {
						if (AlgorithmCatalog.DhGroupSizes[index] >= DhGroupSize) {
							groupIndex = index;
							break;
						}

						index++;
					}

					if (groupIndex < 0) {
						if (DhGroupSize < 1024) {
							groupIndex = 0;
						}
						else {
							groupIndex = AlgorithmCatalog.DhGroupSizes.Length - 1;
						}
					}

					// When CryptoSettings.evv is set, steps down to the largest listed size not
					// above 4096.
					while (CryptoSettings.evv && AlgorithmCatalog.DhGroupSizes[groupIndex] > 4096) {
						groupIndex--;
					}

					this.DhPrime = new BigNumber(AlgorithmCatalog.DhGroupPrimes[groupIndex], 16);
					this.DhGenerator = new BigNumber("2", 10);
					groupSize = this.DhPrime.X();
					try {
						if (KeyExchangeAlgorithm.Equals(AlgorithmCatalog.DhGexSha256)) {
							this.ExchangeHasher.InitHash("SHA256");
						}
						else {
							this.ExchangeHasher.InitHash("SHA1");
						}
					}
					catch (System.Security.Cryptography.CryptographicException ex) {
						string message = "Cannot set diffie-hellman group: " + PgpException.D(ex);
						throw new PgpException(1034, message);
					}
				}

				keyPair = CryptoEngine.ModularExp(this.DhGenerator, this.DhPrime, groupSize);
				DhLocalValue = keyPair[0];
				this.SetExchangeValue(keyPair[1]);
			}
			catch (System.Security.Cryptography.CryptographicException ex) {
				string message = "Cannot generate X: " + PgpException.D(ex);
				throw new PgpException(1006, message);
			}
		}

		/// <summary>
		/// DhGenerator must already be set by InitializeDhGroup, since the exchange value is
		/// computed from it with the new value and DhPrime.
		/// </summary>
		public void SetDhSharedValue(BigNumber value) {
			DhLocalValue = value;
			this.SetExchangeValue(DhGenerator.H(DhLocalValue, this.DhPrime));
		}

		/// <summary>
		/// Stores the raw payload through SetRemoteKexInit for hashing, reads the eight name-lists
		/// that follow the 16-byte field, and chooses one algorithm per slot with SelectAlgorithm,
		/// which throws 1003 when nothing matches. An AEAD cipher makes that direction's MAC none.
		/// extInfoSupported records whether the peer listed ext-info-c. Only the client-to-server
		/// lists are logged.
		/// </summary>
		protected internal virtual void ReadRemoteKexInit(BitBuffer packet) {
			LogInfo("Reading remote enabled algorithm list.");
			SetRemoteKexInit(packet.J());
			packet.CO(16);
			string[] kexList = StringHelper2.GD(packet.Kc(), ",");
			string[] hostKeyList = StringHelper2.GD(packet.Kc(), ",");
			string[] encryptionClientList = StringHelper2.GD(packet.Kc(), ",");
			string[] encryptionServerList = StringHelper2.GD(packet.Kc(), ",");
			string[] macClientList = StringHelper2.GD(packet.Kc(), ",");
			string[] macServerList = StringHelper2.GD(packet.Kc(), ",");
			string[] compressionClientList = StringHelper2.GD(packet.Kc(), ",");
			string[] compressionServerList = StringHelper2.GD(packet.Kc(), ",");
			this.LogAlgorithms(false, kexList, hostKeyList, encryptionClientList, macClientList, compressionClientList);
			extInfoSupported = StringHelper2.Gc(kexList, "ext-info-c");
			this.KeyExchangeAlgorithm = this.SelectAlgorithm(StringHelper2.GD(this.GetKexAlgorithmString(), ","), kexList, "key exchange");
			ServerHostKeyAlgorithm = this.SelectAlgorithm(this.GetPublicKeyAlgorithmList(), hostKeyList, "server host key");
			this.ClientEncryption = this.SelectAlgorithm(this.GetEncryptionAlgorithmList(), encryptionClientList, "client encryption");
			this.ServerEncryption = this.SelectAlgorithm(this.GetEncryptionAlgorithmList(), encryptionServerList, "server encryption");
			if (this.IsAeadCipher(this.ClientEncryption)) {
				this.ClientMacAlgorithm = "none";
			}
			else {
				this.ClientMacAlgorithm = this.SelectAlgorithm(this.GetMacAlgorithmList(), macClientList, "client MAC");
			}

			if (this.IsAeadCipher(this.ServerEncryption)) {
				this.ServerMacAlgorithm = "none";
			}
			else {
				this.ServerMacAlgorithm = this.SelectAlgorithm(this.GetMacAlgorithmList(), macServerList, "server MAC");
			}

			this.ClientCompression = this.SelectAlgorithm(this.compressionAlgorithms, compressionClientList, "client compression");
			ServerCompression = this.SelectAlgorithm(this.compressionAlgorithms, compressionServerList, "server compression");
			// On the first exchange, remoteStrictKex records whether the peer listed the
			// opposite-side marker. If it did not, setting 2 rejects chacha20-poly1305 and the
			// listed etm MACs for the direction GetReadReady() selects, and setting 3 rejects the
			// peer; both throw 1001.
			if (!(kexCount != 0 || this.useStrictKeyExchange == 0)) {
				this.remoteStrictKex = StringHelper2.Gc(kexList, (this.GetReadReady()) ? "kex-strict-s-v00@openssh.com" : "kex-strict-c-v00@openssh.com");
				if (remoteStrictKex) {
					LogInfo("Remote host supports strict kex.");
				}
				else {
					LogInfo("Remote host does not support strict kex.");
					if (this.useStrictKeyExchange == 2) {
						string encryptionAlgorithm, macAlgorithm;
						encryptionAlgorithm = (this.GetReadReady() ? ServerEncryption : ClientEncryption);
						macAlgorithm = (this.GetReadReady() ? ServerMacAlgorithm : ClientMacAlgorithm);
						if (encryptionAlgorithm.Equals("chacha20-poly1305@openssh.com")) {
							string message;
							message = "Remote host does not support strict kex and the selected encryption algorithm '" + encryptionAlgorithm + "' is not allowed by the current UseStrictKeyExchange setting.";
							throw new PgpException(1001, message);
						}

						if (macAlgorithm.Equals("umac-64-etm@openssh.com") || macAlgorithm.Equals("umac-128-etm@openssh.com") || macAlgorithm.Equals("hmac-sha2-256-etm@openssh.com") ||
							macAlgorithm.Equals("hmac-sha2-512-etm@openssh.com") || macAlgorithm.Equals("hmac-sha2-256-96-etm@openssh.com") ||
							macAlgorithm.Equals("hmac-sha2-512-96-etm@openssh.com")) {
							string message;
							message = "Remote host does not support strict kex and the selected MAC algorithm '" + macAlgorithm + "' is not allowed by the current UseStrictKeyExchange setting.";
							throw new PgpException(1001, message);
						}
					}
					else if (this.useStrictKeyExchange == 3) {
						string message;
						message = "Remote host does not support strict kex.";
						throw new PgpException(1001, message);
					}
				}
			}

			// The two language lists are read and not used. If the peer announces a guessed kex
			// packet, KexGuessWrong is set when its first kex or host-key entry differs from the
			// negotiated one.
			packet.Kc();
			packet.Kc();
			this.KexGuessWrong = false;
			bool firstKexPacketFollows = packet.I();
			if (firstKexPacketFollows) {
				if (!(StringHelper2.GM(KeyExchangeAlgorithm, kexList[0]) && StringHelper2.GM(ServerHostKeyAlgorithm, hostKeyList[0]))) {
					this.KexGuessWrong = true;
				}
			}

			LogInfo("Algorithm negotiation complete.");
		}

		public void SetSendLocalKeysAfterRemoteKeys(bool value) {
			SendLocalKeysAfterRemoteKeys = value;
		}

		public bool GetSendLocalKeysAfterRemoteKeys() {
			bool result = SendLocalKeysAfterRemoteKeys;
			return result;
		}

		public void SetKeyRenegotiationThreshold(long value) {
			keyRenegotiationThreshold = value;
		}

		public long GetKeyRenegotiationThreshold() {
			long result = keyRenegotiationThreshold;
			return result;
		}

		protected internal void BeginKeyExchange() {
			if (!IsConnected()) {
				throw new PgpException(1001, "Action impossible while not connected.");
			}

			lock (((CryptoSettings)this).x) {
				LogInfo("Beginning key exchange.");
				this.SendKexInit();
				SetReadingEnabled(true);
				while (KexState != 4) {
					if (!IsConnected()) {
						string message = "Other end disconnected during key negotiation.";
						throw new PgpException(1001, message);
					}

					@as();
				}
			}
		}

		/// <summary>
		/// Upper-cases only for the search. When SSH- is found past position 0 the result comes
		/// from StringHelper2.Gb at that index, which handles the banner lines ExchangeVersions
		/// collected ahead of the version. A string that starts with SSH- or lacks it is returned
		/// unchanged.
		/// </summary>
		private string StripVersionPrefix(string value) {
			int index = value.ToUpper(CultureInfo.InvariantCulture).IndexOf("SSH-", System.StringComparison.Ordinal);
			string result;
			if (index > 0) {
				result = StringHelper2.Gb(value, index);
			}
			else {
				result = value;
			}

			return result;
		}

		/// <summary>
		/// Used instead of GetMaxTransferRate when CryptoSettings.evv is set. ECDH and Curve25519
		/// exchanges need PrepareKeys to succeed. For other methods a PrepareKeys failure switches
		/// to a length-only path: only sharedSecretLength goes into hashData, and
		/// ModularMathProvider.i computes the hash from the DH values. On that path the
		/// GetReadReady() side throws 1200 when the length mod 8 is 7, while the other side
		/// regenerates its values; a 255-byte secret (255 mod 8 = 7) triggers another
		/// InitializeDhGroup.
		/// </summary>
		protected internal void BuildExchangeHash() {
			bool isEcdh = AlgorithmCatalog.IsEcdhOrCurve25519(KeyExchangeAlgorithm);
			bool keysPrepared = true;
			if (isEcdh) {
				this.PrepareKeys();
			}
			else {
				try {
					PrepareKeys();
				}
				catch {
					keysPrepared = false;
				}

				if (!keysPrepared) {
					if (GetReadReady()) {
						BigNumber secret = ServerExchangeKey.H(DhLocalValue, DhPrime);
						sharedSecretLength = secret.l().Length;
						if ((sharedSecretLength % 8) == 7) {
							throw new PgpException(1200, "key length mod 8 equals 7");
						}
					}
					else {
						BigNumber secret = ClientExchangeKey.H(DhLocalValue, DhPrime);
						sharedSecretLength = secret.l().Length;
						while ((sharedSecretLength % 8) == 7) {
							this.InitializeDhGroup();
							secret = ClientExchangeKey.H(DhLocalValue, DhPrime);
							sharedSecretLength = secret.l().Length;
						}
					}
				}
			}

			BitBuffer hashData = new BitBuffer();
			hashData.CG(StripVersionPrefix(LocalVersionString));
			hashData.CG(StripVersionPrefix(RemoteVersionString));
			hashData.CV(LocalKexInit);
			hashData.CV(RemoteKexInit);
			hashData.CV(HostKeyAlgorithmsData);
			// Group exchange hashes the minimum, preferred and maximum sizes, leaving minimum and
			// maximum out when DhUseDefaultGroupSizes is set, then p and g, then ClientExchangeKey
			// and ServerExchangeKey. ECDH hashes ExchangeValueB before ExchangeValueA.
			if (AlgorithmCatalog.IsGexKeyExchange(KeyExchangeAlgorithm)) {
				if (!DhUseDefaultGroupSizes) {
					hashData.CI(DhMinimumGroupSize);
				}

				hashData.CI(DhGroupSize);
				if (!DhUseDefaultGroupSizes) {
					hashData.CI(DhMaximumGroupSize);
				}

				hashData.CV(DhPrime.l());
				hashData.CV(DhGenerator.l());
				hashData.CV(ClientExchangeKey.l());
				hashData.CV(ServerExchangeKey.l());
				if (keysPrepared) {
					hashData.CV(DhSharedSecret.l());
				}
				else {
					hashData.CI(sharedSecretLength);
					// On the length-only path a length with remainder 1 mod 8, such as 257, gets
					// an extra hashData.CX(0) after it.
					if ((sharedSecretLength % 8) == 1) {
						hashData.CX(0);
					}
				}
			}
			else {
				if (isEcdh) {
					hashData.CV(ExchangeValueB);
					hashData.CV(ExchangeValueA);
					hashData.CV(DhSharedSecret.l());
				}
				else {
					hashData.CV(ClientExchangeKey.l());
					hashData.CV(ServerExchangeKey.l());
					if (keysPrepared) {
						hashData.CV(DhSharedSecret.l());
					}
					else {
						hashData.CI(sharedSecretLength);
						if ((sharedSecretLength % 8) == 1) {
							hashData.CX(0);
						}
					}
				}
			}

			try {
				if (isEcdh || keysPrepared) {
					ExchangeHash = ExchangeHasher.ComputeHashOf(hashData.J());
				}
				else if (GetReadReady()) {
					ExchangeHash = ModularMathProvider.i(ServerExchangeKey, ClientExchangeKey, DhLocalValue, DhPrime, DhGenerator, HashType.gfv, GetHashName(ExchangeHasher), hashData.J(), null);
				}
				else {
					ExchangeHash = ModularMathProvider.i(ClientExchangeKey, ServerExchangeKey, DhLocalValue, DhPrime, DhGenerator, HashType.gfv, GetHashName(ExchangeHasher), hashData.J(), null);
				}
			}
			catch (System.Security.Cryptography.CryptographicException ex) {
				string message = "Failed to generate exchange hash: " + PgpException.D(ex);
				throw new PgpException(1011, message);
			}

			// The first exchange hash becomes SessionId and later exchanges leave it alone, so
			// rekeys derive keys with the original session id.
			if (this.SessionId == null) {
				SessionId = ExchangeHash;
			}
		}

		/// <summary>
		/// Maps ExchangeHasher algorithm ids 23, 25, 30 and 27 to the names ModularMathProvider.i
		/// expects; any other id gives UNKNOWN.
		/// </summary>
		private string GetHashName(CryptoEngine hasher) {
			string result;
			if (hasher.GetAlgorithmId() == 23) {
				result = "SHA1";
			}
			else if (hasher.GetAlgorithmId() == 25) {
				result = "SHA256";
			}
			else if (hasher.GetAlgorithmId() == 30) {
				result = "SHA384";
			}
			else if (hasher.GetAlgorithmId() == 27) {
				result = "SHA512";
			}
			else {
				result = "UNKNOWN";
			}

			return result;
		}

		/// <summary>
		/// The usual exchange-hash path. It runs PrepareKeys, then hashes both version strings,
		/// both KEXINIT payloads, the host key data and the method-specific values. GSS exchanges
		/// with no host key data hash CryptoSettings.a in that slot, and ML-KEM768 hashes
		/// GexMinimum, GexPreferred and GexMaximum in place of DH values.
		/// </summary>
		protected internal void GetMaxTransferRate() {
			if (CryptoSettings.evv) {
				this.BuildExchangeHash();
				return;
			}

			PrepareKeys();
			BitBuffer hashData = new BitBuffer();
			hashData.CG(StripVersionPrefix(LocalVersionString));
			hashData.CG(StripVersionPrefix(RemoteVersionString));
			hashData.CV(LocalKexInit);
			hashData.CV(RemoteKexInit);
			if (AlgorithmCatalog.IsGssKeyExchange(KeyExchangeAlgorithm) && HostKeyAlgorithmsData == null) {
				hashData.CV(CryptoSettings.a);
			}
			else {
				hashData.CV(HostKeyAlgorithmsData);
			}

			if (AlgorithmCatalog.IsGexKeyExchange(KeyExchangeAlgorithm)) {
				if (!DhUseDefaultGroupSizes) {
					hashData.CI(DhMinimumGroupSize);
				}

				hashData.CI(DhGroupSize);
				if (!DhUseDefaultGroupSizes) {
					hashData.CI(DhMaximumGroupSize);
				}

				hashData.CV(DhPrime.l());
				hashData.CV(DhGenerator.l());
				hashData.CV(ClientExchangeKey.l());
				hashData.CV(ServerExchangeKey.l());
				hashData.CV(DhSharedSecret.l());
			}
			else {
				if (AlgorithmCatalog.IsEcdhOrCurve25519(KeyExchangeAlgorithm) || AlgorithmCatalog.IsGssNistOrCurve25519(KeyExchangeAlgorithm)) {
					hashData.CV(ExchangeValueB);
					hashData.CV(ExchangeValueA);
					hashData.CV(DhSharedSecret.l());
				}
				else if (AlgorithmCatalog.IsMlKem768KeyExchange(KeyExchangeAlgorithm)) {
					hashData.CV(GexMinimum);
					hashData.CV(GexPreferred);
					hashData.CV(GexMaximum);
				}
				else {
					hashData.CV(ClientExchangeKey.l());
					hashData.CV(ServerExchangeKey.l());
					hashData.CV(DhSharedSecret.l());
				}
			}

			try {
				ExchangeHash = ExchangeHasher.ComputeHashOf(hashData.J());
			}
			catch (System.Security.Cryptography.CryptographicException ex) {
				string message = "Failed to generate exchange hash: " + PgpException.D(ex);
				throw new PgpException(1011, message);
			}

			if (this.SessionId == null) {
				SessionId = ExchangeHash;
			}
		}

		/// <summary>
		/// Computes the hash on first use when no exchange step has stored one yet.
		/// </summary>
		public byte[] GetExchangeHash() {
			byte[] result;
			if (ExchangeHash == null) {
				GetMaxTransferRate();
			}

			result = ExchangeHash;
			return result;
		}

		public byte[] GetSessionId() {
			byte[] result;
			if (SessionId == null) {
				GetMaxTransferRate();
			}

			result = SessionId;
			return result;
		}

		/// <summary>
		/// Letters A and B give the IVs, C and D the encryption keys, and E and F the MAC keys for
		/// the two directions, each sized by KeySizeRules from the negotiated name. For an AEAD
		/// cipher the MAC key is not derived, and the earlier MacKey field value stays.
		/// </summary>
		protected internal void DeriveKeys() {
			InitialIvClientToServer = DeriveKey('A', KeySizeRules.c(ClientEncryption));
			EncryptionKeyClientToServer = DeriveKey('C', KeySizeRules.A(ClientEncryption));
			if (!this.IsAeadCipher(ClientEncryption)) {
				MacKeyClientToServer = DeriveKey('E', KeySizeRules.F(ClientMacAlgorithm, useBugCompatibleHmac));
			}

			InitialIvServerToClient = DeriveKey('B', KeySizeRules.c(ServerEncryption));
			this.EncryptionKeyServerToClient = DeriveKey('D', KeySizeRules.A(ServerEncryption));
			if (!this.IsAeadCipher(ServerEncryption)) {
				MacKeyServerToClient = DeriveKey('F', KeySizeRules.F(ServerMacAlgorithm, useBugCompatibleHmac));
			}
		}

		/// <summary>
		/// Key derivation for the length-only secret path. When DhSharedSecret is null, secretInfo
		/// holds only its length, and ModularMathProvider.i combines that with the DH values to
		/// produce each block; the argument order follows GetReadReady(). When DhSharedSecret
		/// exists it hashes like DeriveKey.
		/// </summary>
		private byte[] DeriveKeyFips(char letter, int length) {
			bool hasSharedSecret = (DhSharedSecret != null);
			byte[] sharedSecret = null;
			BitBuffer secretInfo = new BitBuffer();
			string errorMessage;
			byte[] key, exchangeHash, hash, result;
			BitBuffer hashInput;
			try {
				key = new byte[length];
				exchangeHash = this.GetExchangeHash();
				hashInput = new BitBuffer();
				if (hasSharedSecret) {
					sharedSecret = DhSharedSecret.l();
					hashInput.CV(sharedSecret);
				}
				else {
					secretInfo.CI(sharedSecretLength);
					if ((sharedSecretLength % 8) == 1) {
						secretInfo.CX(0);
					}
				}

				hashInput.b(exchangeHash);
				hashInput.Ct((byte)letter);
				hashInput.b(SessionId);
				hash = null;
				if (hasSharedSecret) {
					hash = ExchangeHasher.ComputeHashOf(hashInput.J());
				}
				else if (GetReadReady()) {
					hash = ModularMathProvider.i(ServerExchangeKey, ClientExchangeKey, DhLocalValue, DhPrime, DhGenerator, HashType.gfv, GetHashName(ExchangeHasher), secretInfo.J(), hashInput.J());
				}
				else {
					hash = ModularMathProvider.i(ClientExchangeKey, ServerExchangeKey, DhLocalValue, DhPrime, DhGenerator, HashType.gfv, GetHashName(ExchangeHasher), secretInfo.J(), hashInput.J());
				}

				int keySize = System.Math.Min(hash.Length, length);
				ArrayUtil.U(hash, 0, key, 0, keySize);
				while (keySize < key.Length) {
					hashInput = new BitBuffer();
					if (hasSharedSecret) {
						hashInput.CV(sharedSecret);
					}

					hashInput.b(exchangeHash);
					hashInput.X(key, 0, keySize);
					if (hasSharedSecret) {
						hash = ExchangeHasher.ComputeHashOf(hashInput.J());
					}
					else if (GetReadReady()) {
						hash = ModularMathProvider.i(ServerExchangeKey, ClientExchangeKey, DhLocalValue, DhPrime, DhGenerator, HashType.gfv, GetHashName(ExchangeHasher), secretInfo.J(), hashInput.J());
					}
					else {
						hash = ModularMathProvider.i(ClientExchangeKey, ServerExchangeKey, DhLocalValue, DhPrime, DhGenerator, HashType.gfv, GetHashName(ExchangeHasher), secretInfo.J(), hashInput.J());
					}

					ArrayUtil.U(hash, 0, key, keySize, Math.Min(length - keySize, hash.Length));
					keySize += hash.Length;
				}

				result = key;
			}
			catch (System.Security.Cryptography.CryptographicException ex) {
				errorMessage = "Failed to calculate key '" + letter + "': " + PgpException.D(ex);
				throw new PgpException(1012, errorMessage);
			}

			return result;
		}

		/// <summary>
		/// Builds each key from hash(K, H, letter, session id) and, while more bytes are needed,
		/// appends hash(K, H, key so far). K is GexMaximum for ML-KEM768 and DhSharedSecret
		/// otherwise. With SHA1 (20 bytes) and a 32-byte key, the first hash fills 20; the second,
		/// over those 20 bytes, supplies 12; keySize becomes 40 and the loop ends.
		/// </summary>
		public byte[] DeriveKey(char letter, int length) {
			if (CryptoSettings.evv && !AlgorithmCatalog.IsEcdhOrCurve25519(KeyExchangeAlgorithm)) {
				return DeriveKeyFips(letter, length);
			}

			byte[] exchangeHash, sharedSecret, hash, result;
			BitBuffer hashInput;
			try {
				byte[] key = new byte[length];
				exchangeHash = this.GetExchangeHash();
				sharedSecret = (AlgorithmCatalog.IsMlKem768KeyExchange(KeyExchangeAlgorithm) ? GexMaximum : DhSharedSecret.l());
				hashInput = new BitBuffer();
				hashInput.CV(sharedSecret);
				hashInput.b(exchangeHash);
				hashInput.Ct((byte)letter);
				hashInput.b(SessionId);
				hash = ExchangeHasher.ComputeHashOf(hashInput.J());
				int keySize = System.Math.Min(hash.Length, length);
				ArrayUtil.U(hash, 0, key, 0, keySize);
				while (keySize < key.Length) {
					hashInput = new BitBuffer();
					hashInput.CV(sharedSecret);
					hashInput.b(exchangeHash);
					hashInput.X(key, 0, keySize);
					hash = ExchangeHasher.ComputeHashOf(hashInput.J());
					ArrayUtil.U(hash, 0, key, keySize, System.Math.Min(length - keySize, hash.Length));
					keySize += hash.Length;
				}

				result = key;
			}
			catch (System.Security.Cryptography.CryptographicException ex) {
				string errorMessage;
				errorMessage = "Failed to calculate key '" + letter + "': " + PgpException.D(ex);
				throw new PgpException(1012, errorMessage);
			}

			return result;
		}

		/// <summary>
		/// Installs a new outbound cipher, MAC and compressor. With strict kex the sequence number
		/// restarts at 0. The block size is the cipher's bit size divided by 8. MAC sizes are
		/// worked out in bits and divided by 8: HMAC uses MacSize() × 8, UMAC 64 or 128, and any
		/// name containing -96 forces 96 bits, which gives 12 bytes. CryptographicException becomes
		/// 1006.
		/// </summary>
		protected internal void SetupOutboundKeys(string cipherOut, byte[] iv, byte[] key, string macOut, byte[] macKey, string compressionOut) {
			try {
				if (remoteStrictKex) {
					outboundSequence = 0;
				}

				outboundIv = null;
				CreateCipher(cipherOut, false, key, iv);
				outboundBlockSize = CryptoEngine.BlockSizeOfId(outboundCipher.GetAlgorithmId()) / 8;
				// For arcfour128 and arcfour256, 1536 bytes of a throwaway buffer are run through
				// the new cipher first, and any error there is ignored.
				if (cipherOut.Equals("arcfour128") || cipherOut.Equals("arcfour256")) {
					try {
						outboundCipher.EncryptAead(new byte[1536], 0, 1536, false);
					}
					catch (System.Exception) {
					}
				}

				if (macOut.Equals("none")) {
					this.outboundHmac = null;
					outboundMacLength = 0;
				}
				else {
					// When StringHelper2.p yields hmacsha2, the third part picks the size:
					// hmac-sha2-512 gives hmacsha512, while 256 or no third part gives hmacsha256.
					string[] macParts = StringHelper2.GD(macOut, "-");
					string macName = StringHelper2.p("", macParts, 0, 2);
					if (macName.Equals("hmacsha2")) {
						if (macParts.Length >= 3 && !macParts[2].Equals("256")) {
							macName = "hmacsha" + macParts[2];
						}
						else {
							macName = "hmacsha256";
						}
					}

					outboundEtm = macParts[macParts.Length - 1].Equals("etm@openssh.com");
					this.outboundHmac = null;
					outboundUmac = null;
					if (macName.StartsWith("umac", System.StringComparison.Ordinal)) {
						if (CryptoSettings.evv) {
							throw new System.Security.Cryptography.CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
						}

						outboundMacLength = (macName.StartsWith("umac64", System.StringComparison.Ordinal) ? 64 : 128);
						outboundUmac = new CryptoEngine();
						outboundUmac.InitUmac(macKey, outboundMacLength);
					}
					else {
						this.outboundHmac = new CryptoEngine();
						this.outboundHmac.InitHmac(macName, macKey);
						outboundMacLength = 8 * this.outboundHmac.MacSize();
					}

					int truncatedOffset = macOut.IndexOf("-96", System.StringComparison.Ordinal);
					if (truncatedOffset > -1) {
						outboundMacLength = 96;
					}

					outboundMacLength /= 8;
				}

				if (compressionOut.Equals("zlib")) {
					deflater = new Deflater();
					deflateBuffer = new byte[65536];
				}
				else {
					deflater = null;
					deflateBuffer = null;
				}

				deflateHeaderWritten = false;
			}
			catch (System.Security.Cryptography.CryptographicException ex) {
				string message = "Error calculating encryption keyset: " + PgpException.D(ex);
				throw new PgpException(1006, message);
			}
		}

		/// <summary>
		/// Creates the cipher for one direction and sets that direction's IV state. GCM names keep
		/// a copy of iv as the nonce. chacha20-poly1305 takes 32 key bytes from offset 0 for the
		/// cipher and 32 from offset 32 for the header key, and builds its nonce from the sequence
		/// number. -ctr names run the block cipher in ECB mode and keep iv as the counter. The rest
		/// run with iv and a null IV state. Any aes name becomes aes.
		/// </summary>
		protected internal void CreateCipher(string cipherName, bool inbound, byte[] key, byte[] iv) {
			byte[] chachaKey;
			if (inbound) {
				this.inboundCipher = new CryptoEngine();
			}
			else {
				this.outboundCipher = new CryptoEngine();
			}

			if ((cipherName.EndsWith("-gcm@openssh.com", System.StringComparison.Ordinal) && cipherName.StartsWith("aes", System.StringComparison.Ordinal)) ||
				(cipherName.EndsWith("_GCM", System.StringComparison.Ordinal) && cipherName.StartsWith("AEAD_AES_", System.StringComparison.Ordinal))) {
				if (inbound) {
					this.inboundIv = (byte[])iv.Clone();
					this.inboundCipher.InitSymmetric("aes-gcm", key, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
				}
				else {
					this.outboundIv = (byte[])iv.Clone();
					this.outboundCipher.InitSymmetric("aes-gcm", key, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
				}
			}
			else if (cipherName.ToLower(CultureInfo.InvariantCulture).Equals("chacha20-poly1305@openssh.com")) {
				if (CryptoSettings.evv) {
					throw new PgpException(702, "Could not create symmetric algorithm: " + cipherName + ". Not supported in FIPS mode.");
				}

				chachaKey = new byte[32];
				ArrayUtil.U(key, 0, chachaKey, 0, 32);
				if (inbound) {
					// The nonce comes from the sequence number masked to 32 bits; with strict kex
					// the SetupInboundKeys and SetupOutboundKeys methods reset the sequence to 0
					// before this runs.
					this.inboundIv = StringHelper2.HU(inboundSequence & 4294967295L);
					this.inboundCipher.InitSymmetric("chacha20-poly1305", chachaKey, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
					this.inboundHeaderKey = StringHelper2.W(key, 32, 32);
				}
				else {
					this.outboundIv = StringHelper2.HU(outboundSequence & 4294967295L);
					this.outboundCipher.InitSymmetric("chacha20-poly1305", chachaKey, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
					this.outboundHeaderKey = StringHelper2.W(key, 32, 32);
				}
			}
			else if (cipherName.EndsWith("-ctr", System.StringComparison.Ordinal)) {
				cipherName = StringHelper2.Cg(cipherName, 0, cipherName.Length - 4);
				if (cipherName.StartsWith("aes", System.StringComparison.Ordinal)) {
					cipherName = "aes";
				}

				if (inbound) {
					this.inboundIv = (byte[])iv.Clone();
					this.inboundCipher.InitSymmetric(cipherName, key, CryptoSettings.a, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None);
				}
				else {
					this.outboundIv = (byte[])iv.Clone();
					this.outboundCipher.InitSymmetric(cipherName, key, CryptoSettings.a, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None);
				}
			}
			else {
				if (cipherName.EndsWith("-cbc", System.StringComparison.Ordinal)) {
					cipherName = StringHelper2.Cg(cipherName, 0, cipherName.Length - 4);
				}

				if (cipherName.StartsWith("aes", System.StringComparison.Ordinal)) {
					cipherName = "aes";
				}

				if (cipherName.StartsWith("arcfour", System.StringComparison.Ordinal)) {
					cipherName = "arcfour";
				}

				if (inbound) {
					this.inboundIv = null;
					this.inboundCipher.InitSymmetric(cipherName, key, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
				}
				else {
					this.outboundIv = null;
					this.outboundCipher.InitSymmetric(cipherName, key, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
				}
			}
		}

		/// <summary>
		/// Mirror of SetupOutboundKeys for the receive side. It also sizes inMac to the MAC length
		/// in bytes, which the reader uses to know how many trailing bytes to collect.
		/// </summary>
		protected internal void SetupInboundKeys(string cipherIn, byte[] iv, byte[] key, string macIn, byte[] macKey, string compressionIn) {
			try {
				if (remoteStrictKex) {
					inboundSequence = 0;
				}

				inboundIv = null;
				CreateCipher(cipherIn, true, key, iv);
				inboundBlockSize = CryptoEngine.BlockSizeOfId(inboundCipher.GetAlgorithmId()) / 8;
				if (cipherIn.Equals("arcfour128") || cipherIn.Equals("arcfour256")) {
					try {
						inboundCipher.DecryptAead(new byte[1536], 0, 1536, false);
					}
					catch (System.Exception) {
					}
				}

				if (macIn.Equals("none")) {
					this.inboundHmac = null;
					this.inboundMacLength = 0;
				}
				else {
					string[] macParts = StringHelper2.GD(macIn, "-");
					string macName = StringHelper2.p("", macParts, 0, 2);
					if (macName.Equals("hmacsha2")) {
						if (macParts.Length >= 3 && !macParts[2].Equals("256")) {
							macName = "hmacsha" + macParts[2];
						}
						else {
							macName = "hmacsha256";
						}
					}

					inboundEtm = macParts[macParts.Length - 1].Equals("etm@openssh.com");
					this.inboundHmac = null;
					this.inboundUmac = null;
					if (macName.StartsWith("umac", System.StringComparison.Ordinal)) {
						if (CryptoSettings.evv) {
							throw new System.Security.Cryptography.CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
						}

						inboundMacLength = (macName.StartsWith("umac64", System.StringComparison.Ordinal) ? 64 : 128);
						inboundUmac = new CryptoEngine();
						inboundUmac.InitUmac(macKey, inboundMacLength);
					}
					else {
						this.inboundHmac = new CryptoEngine();
						this.inboundHmac.InitHmac(macName, macKey);
						inboundMacLength = 8 * this.inboundHmac.MacSize();
					}

					int truncatedOffset = macIn.IndexOf("-96", System.StringComparison.Ordinal);
					if (truncatedOffset > -1) {
						inboundMacLength = 96;
					}

					inboundMacLength /= 8;
				}

				this.inMac = new byte[inboundMacLength];
				if (compressionIn.Equals("zlib")) {
					inflater = new Inflater();
					inflateBuffer = new byte[65536];
				}
				else {
					inflater = null;
					inflateBuffer = null;
				}

				inflateHeaderRead = false;
			}
			catch (System.Security.Cryptography.CryptographicException ex) {
				string message = "Error calculating decryption keyset: " + PgpException.D(ex);
				throw new PgpException(1006, message);
			}
		}

		/// <summary>
		/// With a counter this does CTR by hand: it lays one counter copy per block into keyStream,
		/// advancing the counter each time, runs keyStream through the cipher, and XORs it into
		/// output. A 16-byte counter and length 40 give (40 + 15) / 16 = 3 blocks and 48 keystream
		/// bytes, of which 40 are used, and the counter ends 3 higher. Without a counter the cipher
		/// processes the data directly, and its output length is returned.
		/// </summary>
		protected internal int ProcessCipherBlock(byte[] counter, byte[] input, int inputOffset, int length, byte[] output, int outputOffset, bool inbound) {
			int blockCount;
			int result;
			if (counter != null) {
				blockCount = (length + counter.Length - 1) / counter.Length;
				byte[] keyStream = new byte[blockCount * counter.Length];
				for (int index = 0; index < blockCount; index++) {
					ArrayUtil.U(counter, 0, keyStream, counter.Length * index, counter.Length);
					IncrementCounter(counter);
				}

				if (inbound) {
					keyStream = inboundCipher.DecryptAead(keyStream, 0, keyStream.Length, false);
				}
				else {
					keyStream = outboundCipher.EncryptAead(keyStream, 0, keyStream.Length, false);
				}

				for (int index = 0; index < length; index++) {
					output[outputOffset + index] = (byte)(keyStream[index] ^ input[inputOffset + index]);
				}

				result = length;
			}
			else {
				byte[] processed;
				if (inbound) {
					processed = inboundCipher.DecryptAead(input, inputOffset, length, false);
				}
				else {
					processed = outboundCipher.EncryptAead(input, inputOffset, length, false);
				}

				ArrayUtil.U(processed, 0, output, outputOffset, processed.Length);
				result = processed.Length;
			}

			return result;
		}

		/// <summary>
		/// Big-endian increment with carry: 00 FF becomes 01 00, and FF FF wraps to 00 00.
		/// </summary>
		public static void IncrementCounter(byte[] counter) {
			int index = counter.Length - 1;
			for (; index >= 0; index--) {
				if ((counter[index] & 255) == 255) {
					counter[index] = 0;
				}
				else {
					counter[index] = (byte)(counter[index] + 1);
					break;
				}
			}
		}

		/// <summary>
		/// Returns 0 when there is no local certificate or it fails jB(); otherwise returns its
		/// jE() value. GetSignatureBlob uses 3 and 4 to choose the raw key blob.
		/// </summary>
		protected internal int ValidateSslProvider() {
			int result;
			if (localCertificate == null || !localCertificate.jB()) {
				result = 0;
			}
			else {
				result = localCertificate.jE();
			}

			return result;
		}

		/// <summary>
		/// Builds a public key blob from the public parameters only. RSA writes ssh-rsa, exponent
		/// and modulus; Ed keys write ssh-ed25519 or ssh-ed448 and the key bytes; ECDSA writes
		/// ecdsa-sha2- plus the curve name, the curve name again, and the point. Anything else
		/// writes the DSA p, q, g and y after a type string.
		/// </summary>
		protected internal byte[] EncodePublicKeyBlob(Certificate key) {
			BitBuffer stream = new BitBuffer();
			object parameters = GetPrivateKeyParameters(key, true);
			byte[] result;
			if (parameters is System.Security.Cryptography.RSAParameters) {
				System.Security.Cryptography.RSAParameters rsaParams = (System.Security.Cryptography.RSAParameters)parameters;
				stream.CG("ssh-rsa");
				stream.CV(new BigNumber(1, rsaParams.Exponent).l());
				stream.CV(new BigNumber(1, rsaParams.Modulus).l());
			}
			else if (parameters is EcKey) {
				if (((EcKey)parameters).yR()) {
					EcKey edParams = (EcKey)parameters;
					stream.CG((edParams.fzs == 3 ? "ssh-ed25519" : "ssh-ed448"));
					stream.CV(edParams.Q);
				}
				else {
					EcKey ecdsaParams = (EcKey)parameters;
					string curveName = CurveIdResolver.N(ecdsaParams.fzs);
					stream.CG("ecdsa-sha2-" + curveName);
					stream.CG(curveName);
					stream.CV(ecdsaParams.D(false));
				}
			}
			else {
				System.Security.Cryptography.DSAParameters dsaParams = (System.Security.Cryptography.DSAParameters)parameters;
				stream.CG("");
				stream.CV(new BigNumber(1, dsaParams.P).l());
				stream.CV(new BigNumber(1, dsaParams.Q).l());
				stream.CV(new BigNumber(1, dsaParams.G).l());
				stream.CV(new BigNumber(1, dsaParams.Y).l());
			}

			result = stream.J();
			return result;
		}

		/// <summary>
		/// Searches localCertificate and then extraCertificates, in order, for the first key whose
		/// jE() value fits algorithmName, and makes that key localCertificate so AppendSignature
		/// signs with it. If none fits, localCertificate is unchanged. The RSA, DSA and ssh-dss
		/// names and keys of type 3 or 4 return a raw key blob; other names, such as
		/// x509v3-sign-rsa, return the certificate's LW() bytes.
		/// </summary>
		protected internal byte[] GetSignatureBlob(string algorithmName) {
			int index = 0;
			Certificate key = null;
			while (index < this.extraCertificates.Count + 1) {
				key = (index == 0 ? localCertificate : (Certificate)extraCertificates[index - 1]);
				if (key.jE() == 1) {
					if ((algorithmName.Equals("ssh-rsa") || algorithmName.Equals("rsa-sha2-256") || algorithmName.Equals("rsa-sha2-512")) ||
						(!key.kt() && algorithmName.Equals("x509v3-sign-rsa"))) {
						break;
					}
				}
				else if (key.jE() == 3) {
					if (algorithmName.Equals("ecdsa-sha2-nistp256") || algorithmName.Equals("ecdsa-sha2-nistp384") || algorithmName.Equals("ecdsa-sha2-nistp521")) {
						break;
					}
				}
				else if (key.jE() == 4) {
					if (algorithmName.Equals("ssh-ed25519") || algorithmName.Equals("ssh-ed448")) {
						break;
					}
				}
				else if (algorithmName.Equals("ssh-dss") || (!key.kt() && algorithmName.Equals("x509v3-sign-dss"))) {
					break;
				}

				key = null;
				index++;
			}

			if (key != null) {
				localCertificate = key;
			}

			byte[] result;
			if (StringHelper2.GM("ssh-rsa", algorithmName) || StringHelper2.GM("rsa-sha2-256", algorithmName) || StringHelper2.GM("rsa-sha2-512", algorithmName) ||
				StringHelper2.GM("rsa-sha2-256-cert-v01@openssh.com", algorithmName) || StringHelper2.GM("rsa-sha2-512-cert-v01@openssh.com", algorithmName) || StringHelper2.GM("ssh-dss", algorithmName) ||
				ValidateSslProvider() == 3 || ValidateSslProvider() == 4) {
				result = EncodePublicKeyBlob(localCertificate);
			}
			else {
				result = GetLocalCertificate().LW();
			}

			return result;
		}

		public SshChannel OpenDirectChannel(string host, int port, string originatorHost, int originatorPort) {
			SshChannel result;
			SshChannel channel;
			channel = CreateDirectTcpChannel();
			SendChannelOpen(channel, host, port, originatorHost, originatorPort);
			result = channel;
			return result;
		}

		public void SendChannelOpen(SshChannel channel, string host, int port, string originatorHost, int originatorPort) {
			object[] parameters = new object[4];
			parameters[0] = host;
			parameters[1] = port;
			parameters[2] = originatorHost;
			parameters[3] = originatorPort;
			SendChannelOpenRequest(channel, parameters);
		}

		protected internal SshChannel SetSslEnabledCipherSuites(string channelType) {
			SshChannel result;
			result = OpenChannel(channelType, null);
			return result;
		}

		protected internal SshChannel OpenChannel(string channelType, object[] extraParameters) {
			SshChannel result;
			SshChannel channel;
			channel = CreateChannel(channelType);
			SendChannelOpenRequest(channel, extraParameters);
			result = channel;
			return result;
		}

		/// <summary>
		/// Sends CHANNEL_OPEN with the type and the channel's Z(), BR() and Bp() values.
		/// direct-tcpip and forwarded-tcpip add two host and port pairs, and direct-streamlocal
		/// adds two strings and an int. It then waits for type 91 or 92. On 91 the peer's id,
		/// window and packet size go to channel.k, then OnChannelOpened and OnChannelReady run. On
		/// 92 the channel is removed from the table and 1020 is thrown.
		/// </summary>
		public void SendChannelOpenRequest(SshChannel channel, object[] otherParameters) {
			if (!IsConnected()) {
				throw new PgpException(1001, "Action impossible while not connected.");
			}

			string channelType;
			string message;
			BitBuffer request, response;
			channelType = (channel.Y());
			request = CreatePacket(90);
			request.CG(channelType);
			request.CI(channel.Z());
			request.CI(channel.BR());
			request.CI(channel.Bp());
			if (StringHelper2.GM(channelType, "direct-tcpip") || StringHelper2.GM(channelType, "forwarded-tcpip")) {
				request.CG((string)otherParameters[0]);
				request.CI((int)otherParameters[1]);
				request.CG((string)otherParameters[2]);
				request.CI((int)otherParameters[3]);
			}

			if (StringHelper2.GM(channelType, "direct-streamlocal@openssh.com")) {
				request.CG((string)otherParameters[0]);
				request.CG((string)otherParameters[1]);
				request.CI((int)otherParameters[2]);
			}

			response = SendAndWaitMatch(request, new byte[2] { 91, 92 });
			switch (GetPacketType(response)) {
				case 91:
					channel = GetChannelFromPacket(response, false);
					if (channel == null) {
						break;
					}
					channel.k(response.V(), response.CZ(4), response.V());
					LogInfo("Successfully opened \"" + channel.Y() + "\" channel [" + channel.E() + "].");
					OnChannelOpened(channel);
					OnChannelReady(channel);
					break;
				case 92:
					channel = GetChannelFromPacket(response, false);
					if (channel == null) {
						break;
					}
					channels.Remove(channel.E());
					message = "Could not open channel.";
					throw new PgpException(1020, message);
			}
		}

		public SshChannel CreateDirectTcpChannel() {
			SshChannel result;
			result = CreateChannel("direct-tcpip");
			return result;
		}

		/// <summary>
		/// Looks for a free id starting at NextChannelId, wrapping modulo GetMaxChannelCount().
		/// With 1024 slots and NextChannelId 1023 taken, 0 is tried next; coming back to the start
		/// means every id is in use, and 1020 is thrown. The channel is stored under its decimal
		/// string, and NextChannelId keeps the id just used.
		/// </summary>
		public virtual SshChannel CreateChannel(string channelType) {
			SshChannel result;
			int channelId = NextChannelId;
			while (!(DictionaryHelper.Y(channels, string.Concat(channelId)) == null)) {
				channelId = (channelId + 1) % GetMaxChannelCount();
				if (channelId == NextChannelId) {
					string message;
					message = "No channels available.";
					throw new PgpException(1020, message);
				}
			}

			NextChannelId = channelId;
			LogInfo("Attempting to open \"" + channelType + "\" channel [" + channelId + "].");
			SshChannel channel = CreateChannelObject(this, channelType, string.Concat(channelId));
			channel.c(channelId, GetMaxWindowSize(), GetMaxPacketSize());
			DictionaryHelper.D(channels, string.Concat(channelId), channel);
			result = channel;
			return result;
		}

		/// <summary>
		/// Peer-started open. It reserves an id the same way as CreateChannel, reads the type and
		/// the peer's id, window and packet size, and passes the rest as extraData to
		/// OnChannelOpenRequest, which decides through canOpen[0]. An accepted channel is stored
		/// and confirmed with type 91 carrying both ids and the local sizes. A refused one gets
		/// type 92 with reason 2, a message and an empty language tag. DispatchMessage then looks
		/// the channel up by NextChannelId.
		/// </summary>
		protected internal virtual void HandleOpenChannelRequest(BitBuffer packet) {
			int channelId = NextChannelId;
			while (!(DictionaryHelper.Y(channels, string.Concat(channelId)) == null)) {
				channelId = (channelId + 1) % GetMaxChannelCount();
				if (channelId == NextChannelId) {
					string message;
					message = "No channels available.";
					throw new PgpException(1020, message);
				}
			}

			NextChannelId = channelId;

			BitBuffer response;
			string channelType = packet.Kc();
			int peerId = packet.V();
			long peerWindowSize = packet.V();
			int peerMaxPacketSize = packet.V();
			byte[] extraData = packet.D(packet.c(), packet.U() - packet.c());
			bool[] canOpen = new bool[1];
			OnChannelOpenRequest(string.Concat(channelId), channelType, extraData, canOpen);
			if (canOpen[0]) {
				SshChannel peerChannel = CreateChannelObject(this, channelType, string.Concat(channelId));
				peerChannel.c(NextChannelId, GetMaxWindowSize(), GetMaxPacketSize());
				peerChannel.k(peerId, peerWindowSize, peerMaxPacketSize);
				DictionaryHelper.D(channels, string.Concat(channelId), peerChannel);
				response = CreatePacket(91);
				response.CI(peerChannel.BF());
				response.CI(peerChannel.Z());
				response.CI(peerChannel.BR());
				response.CI(peerChannel.Bp());
				OnChannelOpened(peerChannel);
			}
			else {
				response = CreatePacket(92);
				response.CI(peerId);
				response.CI(2);
				response.CG("Connection denied by software.");
				response.CG("");
			}

			SendPacket(response);
		}

		protected internal virtual SshChannel CreateChannelObject(SshSessionBase session, string channelType, string key) {
			SshChannel result;
			SshChannel channel;
			channel = new SshChannel(session, channelType, key ?? "");
			result = channel;
			return result;
		}

		protected internal SshChannel GetChannel(string key) {
			SshChannel result;
			if (!channels.ContainsKey(key)) {
				string message;
				message = "Invalid channel id.";
				throw new PgpException(1021, message);
			}

			result = (SshChannel)DictionaryHelper.Y(channels, key);
			return result;
		}

		/// <summary>
		/// Reads the recipient channel number. An unknown number throws 1023, or returns null with
		/// ignoreInvalidPackets so callers drop the message. With consumesWindow, yc is charged
		/// packet.U() minus 9, and minus 4 more for type 95. When BR() has fallen to half of the
		/// max window or less, keys are active, no rekey is running and Bc() is true, a window
		/// adjust is sent.
		/// </summary>
		protected internal SshChannel GetChannelFromPacket(BitBuffer packet, bool consumesWindow) {
			SshChannel result;
			string message;
			int dataLength;
			int channelNumber = packet.V();
			string key = string.Concat(channelNumber);
			if (!channels.ContainsKey(key)) {
				if (!ignoreInvalidPackets) {
					message = "Received channel message with an invalid channel id.";
					throw new PgpException(1023, message);
				}
				else {
					result = null;
				}
			}
			else {
				SshChannel channel = (SshChannel)DictionaryHelper.Y(channels, key);
				if (consumesWindow) {
					dataLength = packet.U() - 5 - 4;
					if (packet.t(0) == 95) {
						dataLength -= 4;
					}

					channel.yc(dataLength);
					if (channel.BR() <= GetMaxWindowSize() / 2 && !isRekeying && AreKeysActive() && channel.Bc()) {
						SendWindowAdjust(channel);
					}
				}

				result = channel;
			}

			return result;
		}

		/// <summary>
		/// Tops the window back up to maxWindowSize: with maxWindowSize 2097152 and BR() 1000000 it
		/// sends 1097152 and passes the same amount to yF.
		/// </summary>
		protected internal void SendWindowAdjust(SshChannel channel) {
			int adjustment = maxWindowSize - channel.BR();
			BitBuffer packet = CreatePacket(93);
			packet.CI(channel.BF());
			packet.CI(adjustment);
			SendPacket(packet);
			channel.yF(adjustment);
		}

		/// <summary>
		/// With sendEofBeforeClose set, Rd() runs before BZ().
		/// </summary>
		public void CloseChannel(SshChannel channel) {
			if (sendEofBeforeClose) {
				channel.Rd();
			}

			channel.BZ();
		}

		/// <summary>
		/// Blocks until the reply of type 6 arrives; other packets received meanwhile go through
		/// DispatchMessage.
		/// </summary>
		protected internal void RequestService(string serviceName) {
			LogInfo("Requesting service: \"" + serviceName + "\".");
			BitBuffer request = CreatePacket(5);
			request.CG(serviceName);
			SendAndWaitType(request, 6);
			LogInfo("Service request \"" + serviceName + "\" accepted.");
		}

		/// <summary>
		/// Wraps the abstract NegotiateAlgorithm. A null result throws 1003 with the peer's list in
		/// the message; a match is logged.
		/// </summary>
		private string SelectAlgorithm(string[] localList, string[] remoteList, string description) {
			string selected = NegotiateAlgorithm(localList, remoteList);
			if (selected == null) {
				string[] messageParts = new string[5];
				messageParts[0] = "Could not negotiate ";
				messageParts[1] = description;
				messageParts[2] = " algorithm. Remote host supports the following algorithms: \"";
				messageParts[3] = StringHelper2.GS(remoteList, ",");
				messageParts[4] = "\".";
				string message = string.Concat(messageParts);
				throw new PgpException(1003, message);
			}

			string[] logParts = new string[5];
			logParts[0] = "Selected ";
			logParts[1] = description;
			logParts[2] = " algorithm: \"";
			logParts[3] = selected;
			logParts[4] = "\".";
			LogInfo(string.Concat(logParts));
			return selected;
		}

		/// <summary>
		/// Local order wins: the first local entry found anywhere in the remote list is returned.
		/// Local a,b against remote b,a gives a; no overlap gives null.
		/// </summary>
		protected internal static string FindCommonAlgorithm(string[] localList, string[] remoteList) {
			for (int i = 0; i < localList.Length; i++) {
				for (int j = 0; j < remoteList.Length; j++) {
					if (StringHelper2.GM(localList[i], remoteList[j])) {
						return localList[i];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Byte 0 is the message type for received packets, whose buffers start at the type.
		/// </summary>
		public static int GetPacketType(BitBuffer packet) {
			int result;
			result = packet.t(0);
			return result;
		}

		/// <summary>
		/// Adds the adjustment, sends any data held in the channel, and, if the window is still
		/// positive and ay() is 0, clears bit 1 (mask −2) and calls OnChannelReady when Bm() is
		/// true.
		/// </summary>
		protected internal virtual void ReceiveWindowAdjust(SshChannel channel, long adjustment) {
			channel.yN(adjustment);
			FlushChannelBuffer(channel);
			if (channel.BU() <= 0L || ay() != 0) {
				return;
			}

			channel.yR(channel.BY() & -2);
			if (channel.Bm()) {
				OnChannelReady(channel);
			}
		}

		/// <summary>
		/// Sends the channel's held bytes from channel.m() in chunks sized by channel.G, stops at
		/// the first non-positive chunk, and passes the total sent to channel.R.
		/// </summary>
		private void FlushChannelBuffer(SshChannel channel) {
			int start = 0;
			while (start <= channel.c()) {
				int chunkLength = channel.G(channel.c() - start, maxPacketSize);
				if (chunkLength <= 0) {
					break;
				}

				this.SendChannelChunkPacket(channel, channel.m(), start, chunkLength);
				start += chunkLength;
			}

			if (start > 0) {
				channel.R(start);
			}
		}

		/// <summary>
		/// Bytes left over from an earlier would-block write go out before anything new.
		/// Non-blocking mode clears the buffer first and resends through SendPacketBytes, which
		/// puts back any unsent tail; a 135 there is rethrown as 1130, so callers can tell it apart
		/// from a would-block on the new packet. Blocking mode writes everything and then clears.
		/// </summary>
		private void FlushPendingOutput(bool nonBlocking) {
			if (pendingOutput.O() <= 0) {
				return;
			}

			if (nonBlocking) {
				try {
					byte[] data = pendingOutput.b();
					pendingOutput.l();
					SendPacketBytes(data, data.Length);
				}
				catch (PgpException ex) {
					if (ex.D() == 135) {
						throw new PgpException(1130, "operation would block");
					}

					throw;
				}
			}
			else {
				WriteBlock(pendingOutput.b(), 1);
				pendingOutput.l();
			}
		}

		/// <summary>
		/// Called with 1 from NotifyReadComplete and with 2 after NEWKEYS. If the pending bytes
		/// would still block, it returns quietly. Otherwise it clears bit 4 (mask −5) or bit 2
		/// (mask −3) on every channel and calls OnChannelReady where Bm() is true.
		/// </summary>
		internal void FlushChannels(int flag) {
			try {
				FlushPendingOutput(true);
			}
			catch (PgpException ex) {
				if (ex.D() == 135) {
					return;
				}

				throw;
			}

			System.Collections.IEnumerator keyEnumerator = DictionaryHelper.O(channels);
			while (keyEnumerator.MoveNext()) {
				SshChannel channel = (SshChannel)DictionaryHelper.Y(channels, keyEnumerator.Current);
				if (flag == 1) {
					channel.yR(channel.BY() & -5);
				}
				else if (flag == 2) {
					channel.yR(channel.BY() & -3);
				}

				if (channel.Bm()) {
					OnChannelReady(channel);
				}
			}
		}

		/// <summary>
		/// Handles transport and connection messages and returns false for those left to a waiting
		/// caller; NotifyDataReceived queues them. Every incoming message pushes nextKeepAliveTime
		/// back and resets keepAliveCount. During a locally started rekey only KEXINIT is handled:
		/// it returns KexState to 0 and clears isRekeying before being read. All other messages
		/// return false and wait in the queue until ProcessQueuedPackets runs after NEWKEYS.
		/// </summary>
		protected internal virtual bool DispatchMessage(BitBuffer packet) {
			SshChannel channel = null;
			string message;
			nextKeepAliveTime = ArrayUtil.t() + this.GetLogSslPackets() * 1000;
			keepAliveCount = 0;
			if (isRekeying && GetPacketType(packet) == 20) {
				KexState = 0;
				isRekeying = false;
			}
			else if (isRekeying) {
				return false;
			}

			switch (GetPacketType(packet)) {
				case 1: {
					int reasonCode = packet.V();
					string description = packet.Kc();
					packet.Kc();
					LogInfo("Disconnected: [" + reasonCode + "] " + description);
					ConnectCore(false, false);
					return true;
				}
				// IGNORE and DEBUG are dropped, except during the first exchange with strict kex,
				// where they throw 1024; the side for which GetReadReady() is false closes the
				// connection first.
				case 2:
				case 4:
					if (remoteStrictKex && kexCount == 0 && KexState != 4) {
						if (!GetReadReady()) {
							LogSystemMessage("Received unexpected message SSH_MSG_IGNORE during key exchange, disconnecting the connection.");
							ConnectCore(false, false);
						}

						message = "Received unexpected message SSH_MSG_IGNORE.";
						throw new PgpException(1024, message);
					}
					return true;
				// EXT_INFO is accepted only with keys active. Only server-sig-algs is kept, in
				// remoteSignatureAlgorithms; it is logged at level 2 and above.
				case 7: {
					if (KexState != 4) {
						message = "Received unexpected message SSH_MSG_EXT_INFO.";
						throw new PgpException(13003, message);
					}

					int extensionCount = packet.V();
					for (int index = 0; index < extensionCount; index++) {
						string extensionName = packet.Kc();
						string extensionValue = packet.Kc();
						if (extensionName.Equals("server-sig-algs")) {
							remoteSignatureAlgorithms = extensionValue;
							if (this.logLevel >= 2) {
								string[] signatureAlgorithms = StringHelper2.U(remoteSignatureAlgorithms, ",", true);
								LogMessage(2, "Reading remote enabled public key signature algorithms: \r\n        " + StringHelper2.GS(signatureAlgorithms, ",\r\n        "));
							}
						}
					}
					return true;
				}
				// A KEXINIT while keys are active is a peer-started rekey, answered with this
				// side's KEXINIT before the peer's is read. Any state other than 0 or 4 throws
				// 13003.
				case 20:
					if (KexState == 4) {
						LogInfo("Server requested renegotiation of SSH session keys. Beginning key exchange.");
						SendKexInit();
					}
					else if (KexState != 0) {
						message = "Received unexpected message SSH_MSG_KEXINIT during kex exchange.";
						throw new PgpException(13003, message);
					}

					ReadRemoteKexInit(packet);
					KexState = 1;
					return true;
				// Valid only at KexState 3. After ActivateKeys, and EnableCompression when
				// SendLocalKeysAfterRemoteKeys is set, delayed zlib starts if ChannelOpenAllowed
				// is set. kexCount rises, the byte count resets, channels held back by kex are
				// released by FlushChannels(2), windows at half or below are topped up, and queued
				// packets are replayed.
				case 21: {
					if (KexState != 3) {
						message = "Received unexpected message SSH_MSG_NEWKEYS.";
						throw new PgpException(13003, message);
					}

					ActivateKeys();
					if (SendLocalKeysAfterRemoteKeys) {
						EnableCompression();
					}

					LogInfo("Key exchange complete.");
					if (ChannelOpenAllowed && ServerCompression.Equals("zlib@openssh.com")) {
						EnableInboundCompression();
					}

					kexCount++;
					KexState = 4;
					bytesSinceKex = 0L;
					FlushChannels(2);
					System.Collections.IEnumerator channelEnumerator = DictionaryHelper.q(channels.Values);
					while (channelEnumerator.MoveNext()) {
						SshChannel openChannel = (SshChannel)channelEnumerator.Current;
						if (openChannel.BR() <= GetMaxWindowSize() / 2) {
							SendWindowAdjust(openChannel);
						}
					}

					this.ProcessQueuedPackets();
					return true;
				}
				// Channel data is declined until keys are active, so it waits in the queue. The
				// channel's p()-based value is renewed. The payload then goes to X when J() is
				// positive, to A when W() is positive or F() is non-empty, to dTe when the flag a
				// is set, and otherwise to OnChannelData.
				case 94:
					if (KexState != 4) {
						return false;
					}

					channel = GetChannelFromPacket(packet, true);
					if (channel == null) {
						return true;
					}

					if (channel.p() > 0) {
						channel.c(ArrayUtil.t() + channel.p() * ewg);
					}

					if (channel.J() > 0) {
						channel.X(packet.KN());
					}
					else if (channel.W() > 0 || channel.F().Length > 0) {
						channel.A(packet.KN());
					}
					else if (channel.a) {
						channel.dTe(packet);
					}
					else {
						OnChannelData(channel, packet);
					}
					return true;
				case 93:
					channel = GetChannelFromPacket(packet, false);
					if (channel != null) {
						ReceiveWindowAdjust(channel, packet.CZ(4));
					}
					return true;
				case 95:
					channel = GetChannelFromPacket(packet, true);
					if (channel != null) {
						OnChannelExtendedData(channel, packet);
					}
					return true;
				case 96:
					channel = GetChannelFromPacket(packet, false);
					if (channel == null) {
						return true;
					}

					LogInfo("Reached end of data channel [" + channel.E() + "].");
					OnChannelEof(channel);
					return true;
				case 97:
					channel = GetChannelFromPacket(packet, false);
					if (channel == null) {
						return true;
					}

					CloseChannel(channel);
					channels.Remove(string.Concat(channel.Z()));
					LogInfo("SSH channel [" + channel.E() + "] closed.");
					OnChannelClosed(channel);
					return true;
				case 98: {
					channel = GetChannelFromPacket(packet, false);
					if (channel == null) {
						return true;
					}

					string requestType = packet.Kc();
					bool wantReply = packet.I();
					bool[] handled = new bool[1];
					bool isKeepAlive = StringHelper2.GM(requestType, "keepalive@openssh.com");
					if (puttyCompatible && StringHelper2.GM(requestType, "winadj@putty.projects.tartarus.org")) {
						keyRenegotiationThreshold = 0L;
					}
					else if (isKeepAlive) {
						handled[0] = true;
					}
					else {
						OnChannelRequest(channel, requestType, packet, handled);
					}

					if (wantReply) {
						BitBuffer reply = null;
						if (handled[0]) {
							reply = CreatePacket(99);
						}
						else {
							reply = CreatePacket(100);
						}

						reply.CI(channel.BF());
						channel.MF(reply);
					}

					if (handled[0] && !isKeepAlive) {
						OnChannelRequestReply(channel, requestType, packet);
					}
					return true;
				}
				case 80: {
					int position = packet.c();
					string globalRequestType = packet.Kc();
					bool wantReply = packet.I();
					if (StringHelper2.GM(globalRequestType, "keepalive@openssh.com")) {
						if (wantReply) {
							BitBuffer reply = CreatePacket(82);
							SendPacket(reply);
						}
						return true;
					}

					packet.D(position);
					return false;
				}
				// Peer opens are declined, and so stay queued, until ChannelOpenAllowed is set.
				// After HandleOpenChannelRequest, the channel at NextChannelId gets the default
				// idle timeout. If that lookup throws, the error goes to djv and OnChannelReady is
				// skipped.
				case 90:
					if (!ChannelOpenAllowed) {
						return false;
					}

					HandleOpenChannelRequest(packet);
					try {
						channel = GetChannel(string.Concat(NextChannelId));
						if (GetDefaultChannelIdleTimeout() > 0) {
							channel.b(GetDefaultChannelIdleTimeout());
							channel.c(ArrayUtil.t() + channel.p() * ewg);
						}
					}
					catch (PgpException ex) {
						this.djv(ex);
					}

					if (channel != null) {
						OnChannelReady(channel);
					}
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Replays queued packets after new keys and removes each one in finally. It stops at the
		/// first packet DispatchMessage declines, which is removed as well, except that type 82
		/// packets do not stop it.
		/// </summary>
		private void ProcessQueuedPackets() {
			lock (((CryptoSettings)this).x) {
				while (packetQueue.Count > 0) {
					try {
						BitBuffer queued = (BitBuffer)packetQueue[0];
						if (DispatchMessage(queued) || GetPacketType(queued) == 82) {
							continue;
						}

						return;
					}
					finally {
						packetQueue.RemoveAt(0);
					}
				}
			}
		}

		/// <summary>
		/// Starts zlib in both directions with fresh state. Bytes held in pendingInput go back
		/// through NotifyDataReceived, and reading is turned on again; NotifyDataReceived turned it
		/// off when it stopped after a type 52 packet.
		/// </summary>
		protected internal void EnableInboundCompression() {
			inflater = new Inflater();
			inflateBuffer = new byte[65536];
			inflateHeaderRead = false;
			deflater = new Deflater();
			deflateBuffer = new byte[65536];
			deflateHeaderWritten = false;
			if (pendingInput.O() > 0) {
				NotifyDataReceived(pendingInput.b(), false);
				pendingInput.l();
			}

			SetReadingEnabled(true);
		}

		/// <summary>
		/// Runs the 4-byte length through chacha20 with the direction's header key and the given
		/// nonce. With an output array the bytes are written there and 0 is returned. With null
		/// output the decoded length is returned, which is how the reader learns the packet size.
		/// </summary>
		private int CryptPacketLength(byte[] data, int offset, byte[] nonce, byte[] output, int outputOffset, bool inbound) {
			if (CryptoSettings.evv) {
				throw new PgpException("Chacha is not supported in FIPS compliance mode.");
			}

			byte[] lengthBytes = StringHelper2.W(data, offset, 4);
			CryptoEngine headerCipher = new CryptoEngine();
			headerCipher.InitSymmetric("chacha20", inbound ? inboundHeaderKey : outboundHeaderKey, nonce, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
			lengthBytes = headerCipher.EncryptAead(lengthBytes, 0, 4, true);
			int result;
			if (!(output == null)) {
				ArrayUtil.U(lengthBytes, 0, output, outputOffset, 4);
				result = 0;
			}
			else {
				result = StringHelper2.E(lengthBytes, 0, 4);
			}

			return result;
		}

		/// <summary>
		/// Data that does not fit in inBuffer is reported as error 1015.
		/// </summary>
		private void AppendInput(byte[] data, int offset, int length) {
			try {
				ArrayUtil.U(data, offset, inBuffer, inRead, length);
			}
			catch (System.Exception ex) {
				string message = "Packet processing failed: " + PgpException.D(ex);
				throw new PgpException(ex, 1015, message);
			}

			inRead += length;
		}

		/// <summary>
		/// For AEAD ciphers it waits until the whole packet and tag are present, then decrypts and
		/// checks everything after the 4-byte length in one call and advances the nonce. For other
		/// ciphers it decrypts only complete blocks not yet decrypted: 37 new bytes with 16-byte
		/// blocks decrypt 32 and leave 5 for the next call.
		/// </summary>
		private void DecryptInput() {
			if (IsInboundAead()) {
				if (inRead >= inPacketLength) {
					try {
						if (inboundCipher.GetAlgorithmId() == 15 && (inPacketLength - 4 - 16) % 16 != 0) {
							throw new PgpException(1014, "Invalid packet.");
						}

						byte[] header = new byte[4];
						ArrayUtil.U(inBuffer, 0, header, 0, header.Length);
						inboundCipher.SetNonceChecked(inboundIv, 16, header, true);
						byte[] decrypted = inboundCipher.DecryptBlockData(inBuffer, 4, inRead - inDecrypted - 4, true);
						ArrayUtil.U(decrypted, 0, inBuffer, inDecrypted + 4, (decrypted).Length);
						IncrementCounter(inboundIv);
						inDecrypted += decrypted.Length;
					}
					catch (System.Exception ex) {
						string message = "Packet decryption failed: " + PgpException.D(ex);
						throw new PgpException(1015, message);
					}
				}
			}
			else if (inboundCipher != null && !inboundCipher.IsUninitialized()) {
				int length = (inRead - inDecrypted) / inboundBlockSize * inboundBlockSize;
				if (length > 0) {
					try {
						inDecrypted += ProcessCipherBlock(inboundIv, inBuffer, inDecrypted, length, inBuffer, inDecrypted, true);
					}
					catch (System.Exception ex) {
						string message = "Packet decryption failed: " + PgpException.D(ex);
						throw new PgpException(1015, message);
					}
				}
			}
		}

		/// <summary>
		/// Receive path for each chunk of socket data, which may end mid-packet; the reader state
		/// carries over to the next call. Nothing is parsed in single-line mode, which the version
		/// exchange uses. Each finished packet is verified, stripped of padding, inflated if needed
		/// and dispatched, or queued when declined. Exceptions go to djC.
		/// </summary>
		public override void NotifyDataReceived(byte[] buffer, bool isCrossThread) {
			try {
				int remaining, offset, count, index, position;
				byte[] grownBuffer, packet, computedMac;
				int cmf, flg;
				if (logDebug) {
					LogDebug("Received " + buffer.Length + " bytes:\r\n" + HexDump(buffer));
					LogDebug("Parameters:\r\n  SingleLineMode:  " + GetSingleLineMode() + "\r\n  ProcessState:    " + this.processState +
						"\r\n  InRead:          " + inRead + "\r\n  InDecrypted:     " + inDecrypted + "\r\n  InPacketLength:  " + inPacketLength + "\r\n  BlockSize:       " + inboundBlockSize +
						"\r\n  InMacLength:     " + inboundMacLength + "\r\n  InMacIndex:      " + inMacIndex + "\r\n");
				}

				if (GetSingleLineMode()) {
					return;
				}

				remaining = buffer.Length;
				offset = 0;
				while (remaining > 0) {
					count = 0;
					if (this.processState == 0) {
						// A new packet resets the counters. With encrypt-then-MAC the HMAC is
						// restarted and fed the sequence number before any packet bytes.
						inPacketLength = inRead = inDecrypted = inMacIndex = 0;
						if (inboundEtm) {
							if (!(inboundHmac == null)) {
								inboundHmac.FlushProvider();
								byte[] sequenceBytes = StringHelper2.HQ(inboundSequence);
								inboundHmac.HmacData(sequenceBytes, false);
							}

							this.processState = 4;
						}
						else {
							this.processState = 1;
						}
					}

					// Encrypt-then-MAC keeps the 4 length bytes in the clear and feeds them to the
					// MAC as they arrive. Once all 4 are in, inBuffer is replaced by an array of
					// exactly the packet size.
					if (this.processState == 4) {
						count = System.Math.Min(4 - inRead, remaining);
						if (!(inboundUmac == null)) {
							inboundUmac.UmacData(buffer, offset, count);
							ArrayUtil.U(buffer, offset, inBuffer, inRead, count);
						}
						else if (!(inboundHmac == null)) {
							inboundHmac.HmacChunk(buffer, offset, count, false);
							ArrayUtil.U(buffer, offset, inBuffer, inRead, count);
						}

						inRead += count;
						inDecrypted += count;
						remaining -= count;
						offset += count;
						if (inRead < 4) {
							continue;
						}

						inPacketLength = StringHelper2.GK(inBuffer, 0) + 4;
						CheckInboundPacketLength(inPacketLength);
						if (logDebug) {
							LogDebug("ETM Header Read(" + inRead + ") bytes, Packet Length: " + inPacketLength);
						}

						byte[] packetBuffer = new byte[inPacketLength];
						ArrayUtil.U(inBuffer, 0, packetBuffer, 0, 4);
						inBuffer = packetBuffer;
						this.processState = 2;
					}
					else if (this.processState == 1) {
						// For AEAD only the 4 length bytes are read. Packet size is 4 + length +
						// 16, so a length of 28 gives 48.
						if (IsInboundAead()) {
							int headerCount = System.Math.Min(remaining, 4 - inRead);
							AppendInput(buffer, offset, headerCount);
							offset += headerCount;
							remaining -= headerCount;
							if (inRead < 4) {
								continue;
							}

							if (inboundCipher.GetAlgorithmId() == 16) {
								inPacketLength = 4 + CryptPacketLength(inBuffer, 0, inboundIv, null, 0, true) + 16;
							}
							else {
								inPacketLength = 4 + StringHelper2.E(inBuffer, 0, 4) + 16;
							}
						}
						else {
							// Otherwise one cipher block is read and decrypted, and its first 4
							// bytes give the length; 4 is added for the length field itself.
							count = System.Math.Min(remaining, inboundBlockSize - inRead);
							AppendInput(buffer, offset, count);
							offset += count;
							remaining -= count;
							if (inRead < inboundBlockSize) {
								continue;
							}

							if (!(inboundCipher == null)) {
								DecryptInput();
							}

							inPacketLength = StringHelper2.GK(inBuffer, 0) + 4;
						}

						CheckInboundPacketLength(inPacketLength);
						if (logDebug) {
							LogDebug("Header Read(" + inRead + ") bytes, Decrypted(" + inDecrypted + ") bytes:\r\n" + HexDumpRange(inBuffer, 0, inRead) + "\r\nPacket Length: " + inPacketLength);
						}

						if (inPacketLength > inBuffer.Length) {
							byte[] packetBuffer = new byte[inPacketLength];
							ArrayUtil.U(inBuffer, 0, packetBuffer, 0, inRead);
							inBuffer = packetBuffer;
						}

						this.processState = 2;
					}

					// Body bytes are appended, fed to the MAC first when encrypt-then-MAC is on,
					// and decrypted as far as DecryptInput allows.
					if (this.processState == 2) {
						count = System.Math.Min(remaining, inPacketLength - inRead);
						if (inboundEtm) {
							if (!(inboundUmac == null)) {
								inboundUmac.UmacData(buffer, offset, count);
							}
							else if (!(inboundHmac == null)) {
								inboundHmac.HmacChunk(buffer, offset, count, false);
							}
						}

						AppendInput(buffer, offset, count);
						if (!(inboundCipher == null)) {
							DecryptInput();
						}

						offset += count;
						remaining -= count;
						if (logDebug) {
							LogDebug("Body Read(" + inRead + ") bytes, Decrypted(" + inDecrypted + ") bytes:\r\n" + HexDumpRange(inBuffer, 0, inRead));
						}

						if (inRead < inPacketLength) {
							continue;
						}

						this.processState = 3;
					}

					// MAC bytes can span several calls; inMacIndex carries the progress over.
					if (inboundMacLength > 0) {
						count = System.Math.Min(remaining, inboundMacLength - inMacIndex);
						ArrayUtil.U(buffer, offset, inMac, inMacIndex, count);
						inMacIndex += count;
						offset += count;
						remaining -= count;
					}

					if (inMacIndex < inboundMacLength) {
						continue;
					}
					else if (!(inboundUmac == null)) {
						if (!inboundEtm) {
							inboundUmac.UmacData(inBuffer, 0, inPacketLength);
						}

						inboundUmac.UmacChunk(StringHelper2.HU(inboundSequence));
						computedMac = inboundUmac.GetAesKeyBlock();
						if (!ByteBuffer2.Y(computedMac, inMac)) {
							string message = "SSH packet verification failed: UMAC mismatch (sequence number " + inboundSequence + ").";
							throw new PgpException(1015, message);
						}
					}
					else if (!(inboundHmac == null)) {
						// Without encrypt-then-MAC, the HMAC is built here over the sequence
						// number and the decrypted packet. Only the first inboundMacLength bytes
						// of the digest are compared, which lets -96 MACs pass.
						if (!inboundEtm) {
							inboundHmac.FlushProvider();
							byte[] sequenceBytes = StringHelper2.HQ(inboundSequence);
							inboundHmac.HmacData(sequenceBytes, false);
							inboundHmac.HmacChunk(inBuffer, 0, inPacketLength, false);
						}

						inboundHmac.HmacData(CryptoSettings.a, true);
						byte[] hash = inboundHmac.GetMac();
						for (index = 0; index < inboundMacLength; index++) {
							if (!(hash[index] == inMac[(index)])) {
								string message;
								message = "SSH packet verification failed: HMAC mismatch (sequence number " + inboundSequence + ").";
								throw new PgpException(1015, message);
							}
						}
					}

					// The payload starts at offset 5 and excludes the padding and, for AEAD, the
					// 16-byte tag. inPacketLength 32 with padding byte 10, without AEAD, gives 32
					// − 5 − 10 = 17 bytes.
					inboundSequence++;
					packet = StringHelper2.W(inBuffer, 5, inPacketLength - 5 - (inBuffer[4] & 255) - (IsInboundAead() ? 16 : 0));
					position = 0;
					if (!(inflater == null)) {
						// The first inflated packet must start with a valid two-byte header. The
						// low 4 bits of the first byte must be 8, that byte at most 127, the
						// dictionary bit clear, and the pair divisible by 31 as a 16-bit number.
						// Bytes 8 and 29 pass, since 8 × 256 + 29 = 2077 = 31 × 67.
						if (!inflateHeaderRead) {
							string message = null;
							cmf = packet[position++] & 255;
							flg = packet[position++] & 255;
							if ((cmf & 15) != 8) {
								message = "Unsupported compression algorithm, or stream is not in zlib format.";
							}
							else if (cmf > 127) {
								message = "Unsupported LZ77 window size.";
							}
							else if ((flg & 32) == 32) {
								message = "Dictionaries are not supported.";
							}
							else if (((cmf << 8) + flg) % 31 != 0) {
								message = "FCHECK value is incorrect.";
							}

							if (!(message == null)) {
								throw new PgpException(1016, message);
							}

							inflateHeaderRead = true;
						}

						// Output is collected in inflateBuffer, which grows by 65536 bytes when
						// full, until inflater.I() reports no more.
						inflater.D(packet, position, packet.Length - position);
						index = 0;
						do {
							if (inflateBuffer.Length == index) {
								grownBuffer = new byte[(index + 65536)];
								ArrayUtil.U(inflateBuffer, 0, grownBuffer, 0, (index));
								inflateBuffer = grownBuffer;
							}

							index += inflater.I(inflateBuffer, index, inflateBuffer.Length - index);
						} while (inflater.I() > 0);
						packet = StringHelper2.W(inflateBuffer, 0, index);
					}

					this.processState = 0;
					BitBuffer received = new BitBuffer(packet);
					received.O();
					LogPacket(received, false);
					if (!DispatchMessage(received)) {
						packetQueue.Add(received);
					}

					DictionaryHelper.Y(((CryptoSettings)this).x);
					// Under delayed zlib, a queued type 52 packet ends this call. Bytes still
					// unread are kept in pendingInput and reading stops, so
					// EnableInboundCompression can replay them after the inflater exists.
					if (packetQueue.Count > 0 && this.ServerCompression.Equals("zlib@openssh.com") && GetPacketType(received) == 52) {
						if (remaining > 0) {
							pendingInput.Y(buffer, offset, buffer.Length);
						}

						SetReadingEnabled(false);
						return;
					}

					// Once the byte count passes a non-zero threshold with no rekey or send in
					// progress, this side starts a rekey. isRekeying makes DispatchMessage hold
					// back other messages until the peer's KEXINIT arrives.
					if (KexState == 4) {
						bytesSinceKex += inPacketLength;
						if (bytesSinceKex >= keyRenegotiationThreshold && keyRenegotiationThreshold > 0L && !isRekeying && !isSending) {
							isRekeying = true;
							KexState = 4;
							LogInfo("Key renegotiation threshold exceeded. Beginning key renegotiation.");
							this.SendKexInit();
						}
					}
				}
			}
			catch (System.Exception ex) {
				djC(ex is PgpException ? (PgpException)ex : new PgpException(ex));
			}
		}

		/// <summary>
		/// With the defaults 2097152 and 32768 the limit is 2097152 + 65536 = 2162688. Lengths
		/// under 5, or shorter than the bytes already read, are rejected too.
		/// </summary>
		private void CheckInboundPacketLength(int length) {
			long limit = (long)System.Math.Max(maxWindowSize, maxPacketSize) + 65536L;
			if (length < 5 || length < inRead || length > limit) {
				throw new PgpException(1015, "Invalid SSH packet length: " + length + ".");
			}
		}

		/// <summary>
		/// Treated as AEAD when the cipher reports IsNotAuthenticatedMode(); this picks the framing
		/// branches in EncryptAndSend, NotifyDataReceived and DecryptInput.
		/// </summary>
		private bool IsOutboundAead() {
			bool result = outboundCipher != null && outboundCipher.IsNotAuthenticatedMode();
			return result;
		}

		private bool IsInboundAead() {
			bool result = inboundCipher != null && inboundCipher.IsNotAuthenticatedMode();
			return result;
		}

		/// <summary>
		/// By name, for ReadRemoteKexInit and DeriveKeys, which skip MAC negotiation and MAC keys
		/// for these ciphers.
		/// </summary>
		private bool IsAeadCipher(string cipher) {
			bool result = cipher.Equals("aes128-gcm@openssh.com") || cipher.Equals("aes256-gcm@openssh.com") || cipher.Equals("AEAD_AES_128_GCM") ||
				cipher.Equals("AEAD_AES_256_GCM") || cipher.Equals("chacha20-poly1305@openssh.com");
			return result;
		}

		/// <summary>
		/// Returns a copy with secrets overwritten by asterisks (byte 42) for logging. For a type
		/// 50 password request, the password and, on a change request, the new password are masked.
		/// For types 31 and 33 the first length-prefixed field is masked. A type 50 request that is
		/// not a password request, or whose stream.F() is 0, returns the original array.
		/// </summary>
		private byte[] MaskSensitivePacket(byte[] packetData, int offset) {
			byte[] data = new byte[packetData.Length];
			ArrayUtil.U(packetData, 0, data, 0, data.Length);
			BitBuffer stream = new BitBuffer(data);
			stream.CO(offset);
			byte messageType = stream.O();
			if (messageType == 50) {
				stream.Kc();
				stream.Kc();
				if (stream.F() == 0) {
					return packetData;
				}

				string method = stream.Kc();
				if (!method.Equals("password")) {
					return packetData;
				}

				bool changeRequest = stream.I();
				int passwordLength = stream.V();
				for (int index = 0; index < passwordLength; index++) {
					data[stream.c() + index] = 42;
				}

				if (changeRequest) {
					stream.CO(passwordLength);
					int newPasswordLength = stream.V();
					for (int index = 0; index < newPasswordLength; index++) {
						data[stream.c() + index] = 42;
					}
				}
			}
			else if ((messageType == 31) || (messageType == 33) || messageType == 33) {
				int keyLength = stream.V();
				for (int index = 0; index < keyLength; index++) {
					data[stream.c() + index] = 42;
				}
			}

			return data;
		}

		/// <summary>
		/// Logs only above level 1 and includes the bytes only at level 3.
		/// </summary>
		private void LogPacket(BitBuffer packet, bool outgoing) {
			if (this.logLevel > 1) {
				LogEvent(this.logLevel, this.DescribePacket(packet, outgoing, this.logLevel == 3), "Info");
			}
		}

		/// <summary>
		/// Logs at level 2 and above; the local list also includes the public key signature
		/// algorithms.
		/// </summary>
		private void LogAlgorithms(bool local, string[] kex, string[] hostKey, string[] encryption, string[] mac, string[] compression) {
			if (this.logLevel < 2) {
				return;
			}

			string algorithmList = (local ? "Local Algorithms: " : "Remote Algorithms: ");
			algorithmList += "\r\n    Key exchange algorithms: \r\n        " + StringHelper2.GS(kex, ",\r\n        ");
			algorithmList += "\r\n    Server host key algorithms: \r\n        " + StringHelper2.GS(hostKey, ",\r\n        ");
			algorithmList += "\r\n    Encryption algorithms: \r\n        " + StringHelper2.GS(encryption, ",\r\n        ");
			algorithmList += "\r\n    MAC algorithms: \r\n        " + StringHelper2.GS(mac, ",\r\n        ");
			algorithmList += "\r\n    Compression algorithms: \r\n        " + StringHelper2.GS(compression, ",\r\n        ");
			if (local) {
				string[] signatureAlgorithms = StringHelper2.GD(GetPublicKeySignatureAlgorithms(), ",");
				algorithmList += "\r\n    Public key signature algorithms: \r\n        " + StringHelper2.GS(signatureAlgorithms, ",\r\n        ");
			}

			LogMessage(2, algorithmList);
		}

		/// <summary>
		/// Outgoing buffers have the type at offset 5, received ones at 0. Password requests are
		/// masked when GetMaskSensitiveData() is true, and types 31 and 33 when MaskPublicKeys is
		/// set. Types 30 to 41 are renamed for GSS key exchange. Data-message bytes are left out
		/// when logChannelDataBytes is off.
		/// </summary>
		private string DescribePacket(BitBuffer packet, bool outgoing, bool includeBytes) {
			TextBuilder2 comment = new TextBuilder2();
			int offset = outgoing ? 5 : 0;
			byte[] data = packet.p();
			if (this.GetMaskSensitiveData() && data[offset] == 50) {
				data = MaskSensitivePacket(data, offset);
			}

			if (MaskPublicKeys && (data[offset] == 31 || data[offset] == 33 || data[offset] == 33)) {
				data = MaskSensitivePacket(data, offset);
			}

			string name = "Unknown";
			switch (data[offset]) {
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
					name = "SSH_MSG_EXT_INFO";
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

			if (KeyExchangeAlgorithm.Length > 0 && AlgorithmCatalog.IsGssKeyExchange(KeyExchangeAlgorithm)) {
				switch (data[offset]) {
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

			if (data[offset] == 94 && !logChannelDataBytes) {
				includeBytes = false;
			}

			// Pads the type number so names line up: type 5 gets two spaces, 50 one and 100 none.
			string namePadding = data[offset] >= 100 ? "" : data[offset] >= 10 ? " " : "  ";
			comment.m("[SSH] %s packet type (%d)%s%s.", new object[] { outgoing ? "Outgoing" : "Incoming", data[offset], namePadding, name });
			if (includeBytes) {
				comment.R("\r\n");
				comment.O(data, offset, data.Length - offset);
			}

			string result = comment.b();
			return result;
		}

		/// <summary>
		/// Writes only when logDebug is on and makes sure the text ends with CRLF.
		/// </summary>
		private void LogDebug(string text) {
			if (!logDebug) {
				return;
			}

			if (!text.EndsWith("\r\n", System.StringComparison.Ordinal)) {
				text += "\r\n";
			}

			WriteDebugLine("[Debug] " + text);
		}

		private string HexDump(byte[] buffer) {
			string result = HexDumpRange(buffer, 0, buffer.Length);
			return result;
		}

		/// <summary>
		/// Writes 16 bytes per line, each as StringHelper2.CC output followed by a space.
		/// </summary>
		private string HexDumpRange(byte[] buffer, int start, int length) {
			HeaderWriter output = new HeaderWriter();
			int offset = start;
			int end = System.Math.Min(buffer.Length, start + length);
			while (offset < end) {
				int lineByteCounter;
				lineByteCounter = 0;
				while (lineByteCounter < 16 && offset < buffer.Length) {
					output.dCL(StringHelper2.CC(buffer[offset], 1, true));
					output.dCL(" ");
					lineByteCounter++;
					offset++;
				}

				output.dCL("\r\n");
			}

			string result = output.W();
			return result;
		}

		/// <summary>
		/// Replaces the configured Gss* names with the matching KexGss* names before they go into
		/// KEXINIT or the local list used for negotiation.
		/// </summary>
		private string GetKexAlgorithmString() {
			string[] methodList = this.GetKeyExchangeAlgorithmList();
			for (int i = 0; i < methodList.Length; i++) {
				if (methodList[i].Equals(AlgorithmCatalog.GssGroup14Sha256)) {
					methodList[i] = AlgorithmCatalog.KexGssGroup14Sha256;
				}
				else if (methodList[i].Equals(AlgorithmCatalog.GssGroup16Sha512)) {
					methodList[i] = AlgorithmCatalog.KexGssGroup16Sha512;
				}
				else if (methodList[i].Equals(AlgorithmCatalog.GssNistp256Sha256)) {
					methodList[i] = AlgorithmCatalog.KexGssNistp256Sha256;
				}
				else if (methodList[i].Equals(AlgorithmCatalog.GssCurve25519Sha256)) {
					methodList[i] = AlgorithmCatalog.KexGssCurve25519Sha256;
				}
				else if (methodList[i].Equals(AlgorithmCatalog.GssGroup14Sha1)) {
					methodList[i] = AlgorithmCatalog.KexGssGroup14Sha1;
				}
				else if (methodList[i].Equals(AlgorithmCatalog.GssGexSha1)) {
					methodList[i] = AlgorithmCatalog.KexGssGexSha1;
				}
			}

			string result = StringHelper2.GS(methodList, ",");
			return result;
		}

		public void LogInfo(string text) {
			LogMessage(1, text);
		}

		/// <summary>
		/// Logs subject to logLevel but always passes the text to WriteDebugLine.
		/// </summary>
		public void LogMessage(int level, string text) {
			LogAtLevel(level, text, "Info");
			WriteDebugLine(text);
		}

		public void LogSystemMessage(string text) {
			LogAtLevel(1, text, "Info");
		}

		public void LogDebugMessage(string text, string category) {
			LogAtLevel(2, text, category);
		}

		/// <summary>
		/// Drops messages whose level is above the current logLevel.
		/// </summary>
		public void LogAtLevel(int level, string text, string category) {
			if (level > this.logLevel) {
				return;
			}
			else {
				LogEvent(level, text, category);
			}
		}

		protected internal static bool IsX509Algorithm(string algorithmName) {
			bool result;
			if (StringHelper2.Ha(algorithmName)) {
				result = false;
			}
			else {
				result = StringHelper2.GM(algorithmName, "x509v3-sign-rsa") || StringHelper2.GM(algorithmName, "x509v3-sign-dss");
			}

			return result;
		}

		/// <summary>
		/// Returning KexState to 0 makes AreKeysActive false, so senders waiting for keys and
		/// channel timeout checks stop until a new exchange completes.
		/// </summary>
		public override void NotifyDisconnect(int code, string description) {
			base.NotifyDisconnect(code, description);
			keepAliveCount = 0;
			KexState = 0;
		}

		public override void NotifyConnectionClosed(int code, string description) {
			base.NotifyConnectionClosed(code, description);
			keepAliveCount = 0;
		}

		/// <summary>
		/// Clears every channel's bit 4 once the transport has finished a pending write, then calls
		/// OnChannelReady for channels that can send again.
		/// </summary>
		public override void NotifyReadComplete() {
			FlushChannels(1);
		}

		protected internal virtual void OnChannelEof(SshChannel channel) {
		}

		protected internal virtual void OnChannelExtendedData(SshChannel channel, BitBuffer packet) {
		}

		protected internal virtual void OnChannelReady(SshChannel channel) {
		}

		/// <summary>
		/// Written once at the start of each outbound compressed stream, before the first deflated
		/// bytes.
		/// </summary>
		private static byte[] ZlibHeader = new byte[] {120, (byte)156};
	}
}
