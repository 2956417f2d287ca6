/*
 * Runs the transport side of an SSH connection over the BaseClient socket: version exchange,
 * algorithm negotiation, Diffie-Hellman or curve key exchange, key derivation, packet framing with
 * padding, MAC, encryption and zlib compression, and channels with window flow control. Outgoing
 * packets pass through SendPacketCore, which lets one sender at a time through by means of the
 * sending flag under SyncRoot. Incoming bytes go through the ProcessIncomingData state machine,
 * which hands each finished packet to ProcessMessage and queues the ones it declines in
 * incomingPackets for DequeuePacket and WaitForMatchingPacket. SessionState gates both paths:
 * ProcessMessage sets it to 1 when a KEXINIT is read and to 4 after NEWKEYS, and ordinary sends
 * wait until it is 4 and no forced re-key is pending. Abstract members let a subclass supply
 * version storage, the key agreement step, the algorithm choice and the channel callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace ConnectionProperties
{
  /// <summary>
  /// Most mutable state here is read and written under SyncRoot. The loops that call
  /// WaitUntilDeadline are paired with SystemUtil.PulseAll(SyncRoot) calls, which are made after a
  /// send, after a packet is queued and after a key exchange finishes.
  /// </summary>
  internal abstract class SshSession : BaseClient
  {
    /// <summary>
    /// InitializeFields runs before the OnSessionInit hook. A subclass override of the hook
    /// therefore starts from the defaults, including the base-class settings that InitializeFields
    /// applies, and can change them.
    /// </summary>
    public SshSession(object owner, System.Net.Sockets.Socket socket, object context) : base(owner, socket, context)
    {
      InitializeFields();
      OnSessionInit();
    }

    /// <summary>
    /// Tests value against each entry of the comma-separated patterns list in turn with
    /// WildcardMatcher.Matches and stops at the first hit. SetVersionString and ExchangeVersions
    /// call it with versionPattern. If the split yields no entries, the loop never runs and the
    /// result is false.
    /// </summary>
    public static bool MatchesAny(string value, string patterns)
    {
      string[] patternList = StringUtil.g(patterns, ",", true);
      for (int i = 0; i < patternList.Length; i++)
      {
        if (WildcardMatcher.Matches(value, patternList[i]))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Packets that ProcessMessage returned false for, in arrival order. ProcessIncomingData
    /// appends to it; DequeuePacket and ProcessQueuedPackets take from the front under SyncRoot.
    /// </summary>
    private ObjectList incomingPackets = new ObjectList();
    /// <summary>
    /// When false, a peer version line that fails versionPattern in ExchangeVersions is passed to
    /// ReportError and the handshake continues, instead of throwing error 1002.
    /// </summary>
    protected internal bool FailOnBadVersion = true;
    /// <summary>
    /// The local version line. SetVersionString only stores strings that match versionPattern, and
    /// ExchangeVersions sends it.
    /// </summary>
    protected internal string VersionString = null;
    /// <summary>
    /// The name chosen by ReadRemoteAlgorithms. SelectDhGroup picks the group and hash from it, and
    /// the exchange-hash builders choose their field layout by it.
    /// </summary>
    protected internal string NegotiatedKex = "";
    protected internal string ServerHostKeyAlgorithm = "";
    /// <summary>
    /// Open channels keyed by the local channel index written as a decimal string, e.g. "3".
    /// AllocateChannel and HandleChannelOpen insert entries; CHANNEL_CLOSE and an open failure
    /// remove them.
    /// </summary>
    protected internal Hashtable Channels = new Hashtable();
    /// <summary>
    /// Where the circular free-slot search in AllocateChannel and HandleChannelOpen starts. After a
    /// search it holds the index just taken, and ProcessMessage relies on that to find the channel
    /// HandleChannelOpen created.
    /// </summary>
    protected internal int ChannelIndex = 0;
    /// <summary>
    /// Local window advertised for channels this side opens, and the level SendWindowAdjust refills
    /// to. It is also one of the inputs to the upper bound in CheckPacketLengthField.
    /// </summary>
    private int maxWindowSize = 1048576;
    /// <summary>
    /// Upper bound passed to channel.g when channel data is split into packets, and the maximum
    /// packet size AllocateChannel advertises.
    /// </summary>
    private int maxPacketSize = 32768;
    // Key Exchange management fields.
    protected internal int SessionState = 0;
    /// <summary>
    /// When true, ProcessMessage calls OnRekeyComplete after each NEWKEYS.
    /// </summary>
    protected internal bool ReExchangeOnDemand = false;
    /// <summary>
    /// Set by ReadRemoteAlgorithms when the peer announced that a first key exchange packet follows
    /// and its first kex or host key entry differs from what was negotiated.
    /// </summary>
    protected internal bool KexGuessWrong = false;
    /// <summary>
    /// Byte count, measured while SessionState is 4, at which ProcessIncomingData starts a re-key
    /// itself. The default 1073741824 is 1 GiB. A value of 0 or less never triggers, because the
    /// check requires rekeyThreshold &gt; 0.
    /// </summary>
    private long rekeyThreshold = 1073741824L;
    /// <summary>
    /// Counts bytes sent and received since the last NEWKEYS, only while SessionState is 4.
    /// ProcessMessage zeroes it when NEWKEYS arrives.
    /// </summary>
    private long bytesSinceRekey = 0L;
    private bool logDebug = false;
    private bool puttyCompatible = true;
    private bool openSshCompatible = true;
    /// <summary>
    /// Local preference lists, each stored as the matching KexAlgorithms helper returns it in the
    /// setter. The getters pass them through the same helpers again before they are used.
    /// </summary>
    private string[] keyExchangeAlgorithms = KexAlgorithms.lmh;
    private string[] publicKeyAlgorithms = KexAlgorithms.lmq;
    private string[] encryptionAlgorithms = KexAlgorithms.lmo;
    private string[] macAlgorithms = KexAlgorithms.y;
    private string[] compressionAlgorithms = KexAlgorithms.H;
    /// <summary>
    /// Identity used by SignData and GetSignatureKeyType. GetCertificateBlob may replace it with a
    /// matching entry from identities.
    /// </summary>
    private Certificate sshCertificate = null;
    /// <summary>
    /// Diffie-Hellman group and exchange values. SelectDhGroup fills PrimeModulus, Generator and
    /// PrivateExchangeValue; the public values are read when the exchange hash is built.
    /// </summary>
    protected internal BigNumber PrimeModulus = null;
    protected internal BigNumber Generator = null;
    protected internal BigNumber PrivateExchangeValue = null;
    /// <summary>
    /// Hashed as the shared secret in DeriveKey, DeriveKeyWithAgreement and both exchange-hash
    /// builders, and read after PrepareKeyExchange has run. DeriveKeyWithAgreement treats null as
    /// the secret not being available.
    /// </summary>
    protected internal BigNumber HostKeyNumber = null;
    protected internal BigNumber ClientExchangeValue = null;
    protected internal BigNumber ServerExchangeValue = null;
    protected internal BigNumber SharedSecretValue = null;
    /// <summary>
    /// Group sizes written into the exchange hash for group-exchange methods. PreferredDhBits also
    /// selects the group in SelectDhGroup. ResetSessionState lowers MaxDhBits to 4096 in FIPS mode.
    /// </summary>
    protected internal int PreferredDhBits = 2048;
    protected internal int MinDhBits = 1024;
    protected internal int MaxDhBits = 8192;
    /// <summary>
    /// When true, the exchange hash leaves out MinDhBits and MaxDhBits and includes only
    /// PreferredDhBits.
    /// </summary>
    protected internal bool UseFixedDhGroup = false;
    /// <summary>
    /// ResetSessionState creates a fresh hash engine here. SelectDhGroup sets its algorithm, and it
    /// then computes the exchange hash and the derived keys.
    /// </summary>
    protected internal CipherEngine HashEngine = null;
    /// <summary>
    /// ExchangeHash is recomputed on every key exchange. SessionId is taken from the first one and
    /// stays until ResetSessionState clears it, so keys derived in later re-keys still mix in the
    /// first session id.
    /// </summary>
    protected internal byte[] ExchangeHash = null;
    protected internal byte[] SessionId = null;
    protected internal string ClientVersion = "";
    protected internal string ServerVersion = "";
    /// <summary>
    /// Raw KEXINIT bodies hashed into the exchange hash; ResetSessionState clears them.
    /// </summary>
    protected internal byte[] ClientKexInit = null;
    protected internal byte[] ServerKexInit = null;
    /// <summary>
    /// Blob hashed between the KEXINIT bodies and the exchange values; it is set through
    /// SetSessionIdentifier.
    /// </summary>
    protected internal byte[] SessionIdentifier = null;
    /// <summary>
    /// True while one thread owns the outgoing path in SendPacketCore; it is set and cleared under
    /// SyncRoot. IsKeyExchangeStarted returns it, and a re-key triggered by received bytes is not
    /// started while it is set.
    /// </summary>
    private bool sending = false;
    /// <summary>
    /// True while WaitForMatchingPacket is looping; WaitForKeyExchange waits for it to clear.
    /// </summary>
    private bool waitingForPacket = false;
    protected internal bool KeyExchangeWaiting = false;
    protected internal string ClientCipherName = null;
    protected internal byte[] ClientEncryptionKey = null;
    protected internal byte[] IvClientToServer = null;
    protected internal string ClientMacName = null;
    protected internal byte[] MacKeyClientToServer = null;
    /// <summary>
    /// Counter or IV buffers for each direction, advanced after each packet or block. CreateCipher
    /// fills ReceiveCipherIv for the outgoing cipher and SendCipherIv for the incoming one. Either
    /// stays null for CBC and stream ciphers, and ApplyCipherBlock then passes the data straight
    /// through the cipher.
    /// </summary>
    protected internal byte[] SendCipherIv = null;
    protected internal byte[] ReceiveCipherIv = null;
    public string ClientCompression = null;
    protected internal string ServerCipherName = null;
    protected internal byte[] EncryptionKeyServerToClient = null;
    protected internal byte[] IvServerToClient = null;
    protected internal string ServerMacName = null;
    protected internal byte[] MacKeyServerToClient = null;
    protected internal EcKey HostPublicKey = null;
    /// <summary>
    /// Values hashed for curve key exchanges, written into the hash input in the order
    /// SecretSuffix, then SecretPrefix.
    /// </summary>
    protected internal byte[] SecretPrefix = ConfigurableBase.EmptyBytes;
    protected internal byte[] SecretSuffix = ConfigurableBase.EmptyBytes;
    public string ServerCompression = null;
    private CipherEngine outCipher = null;
    private CipherEngine inCipher = null;
    /// <summary>
    /// Bytes 32 to 63 of a chacha20-poly1305 key. CryptPacketLength keys a separate chacha20 cipher
    /// with them to process the 4-byte length field.
    /// </summary>
    private byte[] outPolyKey = null;
    private byte[] inPolyKey = null;
    /// <summary>
    /// Cipher block sizes in bytes. ResetSessionState sets them to 8, so before any cipher exists
    /// padding rounds to 8 and ProcessIncomingData reads an 8-byte first block.
    /// </summary>
    private int outBlockSize = 0;
    private int inBlockSize = 0;
    /// <summary>
    /// Holds the packet being assembled. ProcessIncomingData grows it, or replaces it with a buffer
    /// of exactly inPacketLength bytes.
    /// </summary>
    private byte[] inBuffer = new byte[65536];
    /// <summary>
    /// Receive state: 0 starts a packet, 4 reads a clear length field under encrypt-then-MAC, 1
    /// reads the first block or the length field, 2 reads the body, and 3 marks a complete body
    /// waiting for its MAC.
    /// </summary>
    private int inState = 0;
    /// <summary>
    /// inPacketLength includes the length field itself, plus the 16-byte tag for AEAD ciphers.
    /// inRead counts the bytes buffered so far, and inDecrypted how many of those are already
    /// plain.
    /// </summary>
    private int inPacketLength = 0;
    private int inRead = 0;
    private int inDecrypted = 0;
    private CipherEngine outMac = null;
    private CipherEngine outUmac = null;
    private CipherEngine inMac = null;
    private CipherEngine inUmac = null;
    private bool outEncryptThenMac = false;
    private bool inEncryptThenMac = false;
    private int outMacLength = 0;
    private int inMacLength = 0;
    /// <summary>
    /// Collects the received MAC, which may arrive split across calls; inMacIndex counts the bytes
    /// already in it.
    /// </summary>
    private byte[] inMacBuffer = ConfigurableBase.EmptyBytes;
    private int inMacIndex = 0;
    /// <summary>
    /// Packet sequence numbers fed to the MACs and nonces. Each is incremented once per packet and
    /// reset to 0 when new keys are set up after strict kex was negotiated.
    /// </summary>
    private int outSequence = 0;
    private int inSequence = 0;
    /// <summary>
    /// Compression state. compressBuffer grows in 64 KiB steps and is reused across packets. The
    /// header flags make ZlibHeader go out once per compression stream and the peer's header be
    /// checked once.
    /// </summary>
    private ZlibCompressor compressor = null;
    private byte[] compressBuffer = ConfigurableBase.EmptyBytes;
    private bool compressHeaderWritten = false;
    private DeflateDecoder decompressor = null;
    private byte[] decompressBuffer = ConfigurableBase.EmptyBytes;
    private bool decompressHeaderRead = false;
    /// <summary>
    /// When true, VerifySignature treats the blob as the bare signature, instead of reading an
    /// algorithm name and a signature from it.
    /// </summary>
    private bool expectRawSignature = false;
    /// <summary>
    /// Passed to CipherInfo.g when DeriveKeys sizes the MAC keys.
    /// </summary>
    private bool useBugCompatibleHmac = false;
    /// <summary>
    /// Set when ProcessIncomingData starts a re-key after the byte threshold. While it is set,
    /// ordinary sends wait, ProcessMessage declines everything except KEXINIT, and
    /// GetChannelForMessage sends no window adjusts.
    /// </summary>
    protected internal bool ForceRekey = false;
    /// <summary>
    /// Number of completed key exchanges. The strict-kex markers are only offered and checked while
    /// it is 0.
    /// </summary>
    protected internal int KexCount = 0;
    /// <summary>
    /// Gates the handling of incoming CHANNEL_OPEN and the compression reset after NEWKEYS;
    /// ResetSessionState clears it.
    /// </summary>
    protected internal bool ChannelOpenAllowed = false;
    private bool sendEofBeforeClose = true;
    private bool ignoreInvalidPackets = false;
    /// <summary>
    /// Keep-alive interval in seconds, where 0 disables keep-alives, and the number of unanswered
    /// keep-alives tolerated, where 0 or less disables the limit. Any received packet resets
    /// NextKeepAliveTime and KeepAliveCount.
    /// </summary>
    private int keepAliveInterval = 0;
    private int keepAliveCountMax = 5;
    protected internal long NextKeepAliveTime = 0L;
    protected internal int KeepAliveCount = 0;
    /// <summary>
    /// Guard that stops SendKeepAliveIfDue from starting a second keep-alive while one is being
    /// sent.
    /// </summary>
    private bool sendingKeepAlive = false;
    /// <summary>
    /// Modulus for the circular channel-index search, and so the number of channel slots.
    /// </summary>
    private int maxChannelCount = 1024;
    private int defaultChannelIdleTimeout = 0;
    private int sharedSecretLength = 0;
    private bool logChannelData = true;
    private bool logFileData = false;
    /// <summary>
    /// At 1, info lines are logged; above 1, each packet's type is logged too; at 3, its bytes are
    /// logged as well.
    /// </summary>
    private int logLevel = 1;
    /// <summary>
    /// 0 disables strict kex; any other value offers the marker on the first exchange. With 2, a
    /// peer without strict kex is refused if chacha20-poly1305 or one of the four listed -etm MACs
    /// was negotiated. With 3, any such peer is refused.
    /// </summary>
    private int strictKexMode = 1;
    private bool blockingOverridden = false;
    /// <summary>
    /// Unsent tail of a write that would have blocked. SendRawPacket saves it, and
    /// FlushPendingOutput sends it before anything else.
    /// </summary>
    private ByteBuffer pendingOutput = new ByteBuffer();
    /// <summary>
    /// Bytes that arrived after the packet that enables delayed compression;
    /// ResetCompressionStreams feeds them back through ProcessIncomingData.
    /// </summary>
    private ByteBuffer pendingInput = new ByteBuffer();
    /// <summary>
    /// Comma-separated patterns a version line must match; it can be set through SSHVersionPattern.
    /// </summary>
    private string versionPattern = "*SSH-1.99-*,*SSH-2.0-*";
    protected internal string ServerSigAlgorithms = "";
    /// <summary>
    /// Signature algorithms reported by GetSignatureAlgorithms, stored as KexAlgorithms.Z returns
    /// them.
    /// </summary>
    protected internal string[] SignatureList = KexAlgorithms.f;
    /// <summary>
    /// ExtInfoSupported is set from the peer's kex list, and StrictKexNegotiated is decided on the
    /// first exchange. SendExtInfo controls whether ext-info-c is added to the local list.
    /// </summary>
    protected internal bool ExtInfoSupported = false;
    protected internal bool StrictKexNegotiated = false;
    protected internal bool SendExtInfo = true;
    protected internal bool ExtensionsEnabled = true;
    /// <summary>
    /// When true, DescribePacket hides the host key in type 31 and 33 packets before logging them.
    /// </summary>
    protected internal bool MaskPublicKeys = true;
    /// <summary>
    /// Extra identities that GetCertificateBlob searches after sshCertificate.
    /// </summary>
    private ObjectList identities = new ObjectList();
    /// <summary>
    /// Written once at the start of each outgoing compression stream, before the first compressed
    /// payload.
    /// </summary>
    private static byte[] ZlibHeader = new byte[] {120, 156};

    /// <summary>
    /// Restores the same defaults as the field initialisers, so ResetOnDisconnect leaves a fresh
    /// session. Fields that are not listed here keep their values. Among them are identities,
    /// strictKexMode, versionPattern, logChannelData, logFileData, StrictKexNegotiated,
    /// ServerSigAlgorithms and the pending input and output buffers.
    /// </summary>
    private void InitializeFields()
    {
      incomingPackets = new ObjectList();
      FailOnBadVersion = true;
      VersionString = null;
      NegotiatedKex = "";
      ServerHostKeyAlgorithm = "";
      Channels = new Hashtable();
      ChannelIndex = 0;
      maxWindowSize = 1048576;
      maxPacketSize = 32768;
      SessionState = 0;
      ReExchangeOnDemand = false;
      KexGuessWrong = false;
      rekeyThreshold = 1073741824L;
      bytesSinceRekey = 0L;
      logDebug = false;
      puttyCompatible = true;
      openSshCompatible = true;
      keyExchangeAlgorithms = KexAlgorithms.lmh;
      publicKeyAlgorithms = KexAlgorithms.lmq;
      encryptionAlgorithms = KexAlgorithms.lmo;
      macAlgorithms = KexAlgorithms.y;
      compressionAlgorithms = KexAlgorithms.H;
      SignatureList = KexAlgorithms.f;
      sshCertificate = null;
      PrimeModulus = null;
      Generator = null;
      PrivateExchangeValue = null;
      HostKeyNumber = null;
      ClientExchangeValue = null;
      ServerExchangeValue = null;
      SharedSecretValue = null;
      PreferredDhBits = 2048;
      MinDhBits = 1024;
      MaxDhBits = 8192;
      UseFixedDhGroup = false;
      HashEngine = null;
      ExchangeHash = null;
      SessionId = null;
      ClientVersion = "";
      ServerVersion = "";
      ClientKexInit = null;
      ServerKexInit = null;
      SessionIdentifier = null;
      sending = false;
      waitingForPacket = false;
      KeyExchangeWaiting = false;
      ClientCipherName = null;
      ClientEncryptionKey = null;
      IvClientToServer = null;
      ClientMacName = null;
      MacKeyClientToServer = null;
      SendCipherIv = null;
      ReceiveCipherIv = null;
      ClientCompression = null;
      ServerCipherName = null;
      EncryptionKeyServerToClient = null;
      IvServerToClient = null;
      SecretPrefix = ConfigurableBase.EmptyBytes;
      SecretSuffix = ConfigurableBase.EmptyBytes;
      ServerMacName = null;
      MacKeyServerToClient = null;
      ServerCompression = null;
      outCipher = null;
      outPolyKey = null;
      outBlockSize = 0;
      inCipher = null;
      inPolyKey = null;
      inBlockSize = 0;
      inBuffer = new byte[65536];
      inState = 0;
      inPacketLength = 0;
      inRead = 0;
      inDecrypted = 0;
      outMac = null;
      inMac = null;
      outEncryptThenMac = false;
      inEncryptThenMac = false;
      outMacLength = 0;
      inMacLength = 0;
      inMacBuffer = ConfigurableBase.EmptyBytes;
      inMacIndex = 0;
      outSequence = 0;
      inSequence = 0;
      compressor = null;
      compressBuffer = ConfigurableBase.EmptyBytes;
      compressHeaderWritten = false;
      decompressor = null;
      decompressBuffer = ConfigurableBase.EmptyBytes;
      decompressHeaderRead = false;
      expectRawSignature = false;
      useBugCompatibleHmac = false;
      ForceRekey = false;
      KexCount = 0;
      sendEofBeforeClose = true;
      ignoreInvalidPackets = false;
      // Base-class settings are restored here too, including a timeout value of 60.
      SetSynchronizeEvents(false);
      wK(65536);
      eh(false);
      wh(true);
      SetTimeout(60);
      NextKeepAliveTime = 0L;
      keepAliveInterval = 0;
      keepAliveCountMax = 5;
      KeepAliveCount = 0;
      sendingKeepAlive = false;
      maxChannelCount = 1024;
      defaultChannelIdleTimeout = 0;
      logLevel = 1;
      ChannelOpenAllowed = false;
    }

    // Public API methods.

    public int GetKeepAliveInterval()
    {
      int interval = keepAliveInterval;
      return interval;
    }

    // keep alive limit
    public int GetKeepAliveCountMax()
    {
      int countMax = keepAliveCountMax;
      return countMax;
    }

    public string GetBanner()
    {
      string banner = Bm();
      return banner;
    }

    public int GetConnectTimeout()
    {
      int timeout = DT();
      return timeout;
    }

    public override int GetLogLevel()
    {
      int level = logLevel;
      return level;
    }

    public bool IsLogFileData()
    {
      bool enabled = logFileData;
      return enabled;
    }

    public string GetCompressionAlgorithms()
    {
      // Joins GetCompressionList with StringUtil.DD and a comma; the other string getters do the
      // same with their own lists.
      string list = StringUtil.DD(",", GetCompressionList());
      return list;
    }

    public string GetEncryptionAlgorithms()
    {
      string list = StringUtil.DD(",", GetEncryptionList());
      return list;
    }

    public string GetKeyExchangeAlgorithms()
    {
      string list = StringUtil.DD(",", GetKeyExchangeList());
      return list;
    }

    public string GetMacAlgorithms()
    {
      string list = StringUtil.DD(",", GetMacList());
      return list;
    }

    public string GetPublicKeyAlgorithms()
    {
      string list = StringUtil.DD(",", GetPublicKeyList());
      return list;
    }

    public string GetSignatureAlgorithms()
    {
      string list = StringUtil.DD(",", GetSignatureList());
      return list;
    }

    /// <summary>
    /// Unlike the other list getters, returns the stored array itself without passing it through a
    /// KexAlgorithms helper.
    /// </summary>
    public string[] GetCompressionList()
    {
      string[] list = compressionAlgorithms;
      return list;
    }

    public string[] GetEncryptionList()
    {
      string[] list = KexAlgorithms.E(encryptionAlgorithms);
      return list;
    }

    public string[] GetKeyExchangeList()
    {
      string[] list = KexAlgorithms.i(keyExchangeAlgorithms);
      return list;
    }

    public string[] GetMacList()
    {
      string[] list = KexAlgorithms.v(macAlgorithms);
      return list;
    }

    public string[] GetPublicKeyList()
    {
      string[] list = KexAlgorithms.a(publicKeyAlgorithms);
      return list;
    }

    public string[] GetSignatureList()
    {
      string[] list = KexAlgorithms.Z(SignatureList);
      return list;
    }

    public Certificate GetCertificate()
    {
      Certificate certificate = sshCertificate;
      return certificate;
    }

    public string GetVersionString()
    {
      string version = VersionString;
      return version;
    }

    public Hashtable GetChannels()
    {
      Hashtable channels = Channels;
      return channels;
    }

    public int GetMaxPacketSize()
    {
      int size = maxPacketSize;
      return size;
    }

    public int GetMaxWindowSize()
    {
      int size = maxWindowSize;
      return size;
    }

    public bool GetOpenSshCompatible()
    {
      bool compatible = openSshCompatible;
      return compatible;
    }

    /// <summary>
    /// Reports the sending flag. That flag is true for the duration of any packet send, not only
    /// during key exchange.
    /// </summary>
    public bool IsKeyExchangeStarted()
    {
      bool started = sending;
      return started;
    }

    // The number of channels that are allowed to be open at one time.
    public int GetMaxChannelCount()
    {
      int count = maxChannelCount;
      return count;
    }

    // Returns the default idle timeout for channels, or 0 if disabled.
    public int GetDefaultChannelIdleTimeout()
    {
      int timeout = defaultChannelIdleTimeout;
      return timeout;
    }

    public bool GetBlockingOverridden()
    {
      bool overridden = blockingOverridden;
      return overridden;
    }

    public bool IsStrictKexNegotiated()
    {
      bool negotiated = StrictKexNegotiated;
      return negotiated;
    }

    // Set maximum packet size allowed for send.
    public void SetMaxPacketSize(int size)
    {
      // Takes effect at once for how channel sends are split, and for channels that
      // AllocateChannel creates later. It also raises the length limit in CheckPacketLengthField
      // when it is larger than the other bounds.
      maxPacketSize = size;
    }

    public void SetKeepAliveInterval(int interval)
    {
      // In seconds: SendKeepAliveIfDue multiplies it by 1000, and 0 stops CheckChannelTimeouts
      // from sending keep-alives.
      keepAliveInterval = interval;
    }

    public void SetKeepAliveCountMax(int countMax)
    {
      keepAliveCountMax = countMax;
    }

    public void SetServerIdentity(string identity)
    {
      eI(identity);
    }

    public void SetConnectTimeout(int timeout)
    {
      wX(timeout);
    }

    public override void SetLogLevel(int level)
    {
      logLevel = level;
    }

    public void SetLogChannelData(bool enabled)
    {
      logChannelData = enabled;
    }

    public void SetBlockingOverridden(bool overridden)
    {
      blockingOverridden = overridden;
    }

    public void SetStrictKexMode(int mode)
    {
      strictKexMode = mode;
    }

    /// <summary>
    /// Splits the comma-separated list and stores it through SetCompressionList; the other string
    /// setters below work the same way.
    /// </summary>
    public void SetCompressionAlgorithms(string list)
    {
      SetCompressionList(StringUtil.g(list, ",", true));
    }

    public void SetEncryptionAlgorithms(string list)
    {
      SetEncryptionList(StringUtil.g(list, ",", true));
    }

    public void SetKeyExchangeAlgorithms(string list)
    {
      SetKeyExchangeList(StringUtil.g(list, ",", true));
    }

    public void SetMacAlgorithms(string list)
    {
      SetMacList(StringUtil.g(list, ",", true));
    }

    public void SetPublicKeyAlgorithms(string list)
    {
      SetPublicKeyList(StringUtil.g(list, ",", true));
    }

    public void SetSignatureAlgorithms(string list)
    {
      SetSignatureList(StringUtil.g(list, ",", true));
    }

    public void SetCompressionList(string[] list)
    {
      compressionAlgorithms = KexAlgorithms.s(list);
    }

    public void SetEncryptionList(string[] list)
    {
      encryptionAlgorithms = KexAlgorithms.E(list);
    }

    public void SetKeyExchangeList(string[] list)
    {
      keyExchangeAlgorithms = KexAlgorithms.i(list);
    }

    public void SetMacList(string[] list)
    {
      macAlgorithms = KexAlgorithms.v(list);
    }

    public void SetPublicKeyList(string[] list)
    {
      publicKeyAlgorithms = KexAlgorithms.a(list);
    }

    public void SetSignatureList(string[] list)
    {
      SignatureList = KexAlgorithms.Z(list);
    }

    public void SetExtensionsEnabled(bool enabled)
    {
      ExtensionsEnabled = enabled;
    }

    public void SetMaskPublicKeys(bool mask)
    {
      MaskPublicKeys = mask;
    }

    // The SSH certificate to use as the user's identity.
    public void SetCertificate(Certificate certificate)
    {
      // Null clears the identity. A non-null certificate is accepted only when its KO() check
      // passes. Otherwise error 223 is thrown and the previous identity stays.
      bool valid = certificate == null || certificate.KO();
      if (!valid)
      {
        throw new PgpException(223, "SSHCert must have a private key.");
      }

      sshCertificate = certificate;
    }

    // Identities (additional certificates) to try when performing public key authentication.
    public void SetCertificateChain(ObjectList chain)
    {
      // Stores a Clone of chain; a null chain throws before anything is stored.
      identities = (ObjectList)chain.Clone();
    }

    public void ClearCertificateChain()
    {
      identities.Clear();
    }

    // The SSH version banner to report to the remote host.
    public void SetVersionString(string version)
    {
      // The string is checked against versionPattern when it is set, so a different pattern has to
      // be set through SSHVersionPattern first. On a mismatch, error 1002 is thrown and
      // VersionString is left unchanged.
      string message;
      bool matches = MatchesAny(version, versionPattern);
      if (!matches)
      {
        message = "Unrecognized remote SSH version string format: " + version;
        throw new PgpException(1002, message);
      }

      VersionString = version;
    }

    public bool IsRekeyForced()
    {
      bool forced = ForceRekey;
      return forced;
    }

    // Resets the connection so that it can be re-used for a connection.
    public override void ResetOnDisconnect()
    {
      // The base state is reset first, then the local defaults.
      base.Ju();

      InitializeFields();
    }

    internal override void OnIdle(int milliseconds)
    {
      // Each idle tick waits and then runs the keep-alive and channel idle-timeout checks.
      base.WaitMilliseconds(milliseconds);

      CheckChannelTimeouts();
    }

    /// <summary>
    /// Does nothing until the transport is ready and BY() is true. The keep-alive and the timeout
    /// work each take SyncRoot separately. Expired channels are collected first and disposed only
    /// after the enumeration over Channels has finished.
    /// </summary>
    protected internal void CheckChannelTimeouts()
    {
      // Don't start checking the time-out until we are mostly done connecting.
      if (!IsTransportReady() || !BY())
        return;

      // keep-alive-timer turned on?
      if (GetKeepAliveInterval() > 0)
      {
        lock (SyncRoot)
        {
          // Handle keep-alives.
          SendKeepAliveIfDue();
        }
      }

      lock (SyncRoot)
      {
        // First, let's collect channels with timed out activities.
        IEnumerator keys = SystemUtil.GetDictionaryEnumerator(Channels);
        ObjectList expired = new ObjectList();
        long now = IoUtil.GetUnixMillis();
        while (keys.MoveNext())
        {
          SshChannel channel = (SshChannel)SystemUtil.SyncGet(Channels, keys.Current);
          // A channel is due when channel.R() is positive, channel.a() is positive and the current
          // time in Unix milliseconds is past channel.a().
          if (channel != null && channel.R() > 0 && channel.a() > 0L && now > channel.a())
          {
            expired.Add(channel);
          }
        }

        // Now, actually trigger timeout events.
        for (int i = 0; i < expired.Count; i++)
        {
          try
          {
            // A failure on one channel is reported, and the loop goes on with the rest.
            DisposeChannel((SshChannel)expired[i]);
          }
          catch (PgpException ex)
          {
            ReportError(ex);
          }
        }
      }
    }

    public void SendKeepAliveRequest(bool wantReply)
    {
      SshPacket packet = CreatePacket(80);
      packet.tL("keepalive@openssh.com");
      packet.E(wantReply);
      SendPacket(packet);
    }

    protected internal void SendKeepAliveIfDue()
    {
      // Skips when a keep-alive is already being sent or the due time has not passed.
      bool skip = sendingKeepAlive || !(IoUtil.GetUnixMillis() > NextKeepAliveTime);
      if (!skip)
      {
        // The next due time is set before sending, so a slow or failing send does not cause a
        // retry on the very next idle tick.
        NextKeepAliveTime = IoUtil.GetUnixMillis() + GetKeepAliveInterval() * 1000;
        sendingKeepAlive = true;
        KeepAliveCount++;

        try
        {
          // KeepAliveCount counts due ticks since the last received packet, which ProcessMessage
          // zeroes. With the default maximum of 5, ticks 1 to 5 send a request, and the sixth (6 >
          // 5) raises status 1039 and calls N(false, false) instead. A maximum of 0 or less always
          // sends.
          skip = GetKeepAliveCountMax() <= 0 || !(KeepAliveCount > GetKeepAliveCountMax());
          if (!skip)
          {
            NotifyStatus(1039, "SSH keep alive limit reached.");
            N(false, false);
          }
          else
          {
            SendKeepAliveRequest(true);
          }
        }
        catch (Exception ex)
        {
          // Failures become a status notification instead of an exception, so the idle loop keeps
          // running.
          NotifyStatus(PgpException.g(ex), PgpException.c(ex));
        }
        finally
        {
          sendingKeepAlive = false;
        }
      }
    }

    /// <summary>
    /// Handles one named setting. A name-only entry reads the value and returns it as text; an
    /// entry with a value writes it and returns an empty string. A branch whose condition also
    /// tests IsNameOnly or the index text falls through to later branches when that extra test
    /// fails, and finally to base.ApplyConfig; e.g. SSHHostIP given with a value reaches the base
    /// class.
    /// </summary>
    protected internal override string ConfigureOption(SettingEntry entry)
    {
      if (entry.MatchesKey("X"))
      {
        if (entry.IsNameOnly())
          return GetExchangeValueHex();

        // Despite the key name, this sets the local private exchange value from hex and recomputes
        // the public value, so the DH group must already be selected.
        SetPeerExchangeHex(entry.GetValue());
      }
      else if (entry.MatchesKey("SendLocalKeysAfterRemoteKeys"))
      {
        if (entry.IsNameOnly())
          return GetReExchangeOnDemand() + "";

        SetReExchangeOnDemand(entry.GetBool());
      }
      else if (entry.MatchesKey("FailOnBadSSHVersion"))
      {
        if (entry.IsNameOnly())
          return FailOnBadVersion + "";

        FailOnBadVersion = entry.GetBool();
      }
      else if (entry.MatchesKey("SSHVersion"))
      {
        if (entry.IsNameOnly())
          return GetVersionString();

        SetVersionString(entry.GetValue());
      }
      else if (entry.MatchesKey("KeyRenegotiationThreshold"))
      {
        if (entry.IsNameOnly())
          return GetRekeyByteThreshold() + "";

        SetRekeyByteThreshold(entry.GetLong());
      }
      else if (entry.MatchesKey("MaxWindowSize"))
      {
        if (entry.IsNameOnly())
          return maxWindowSize + "";

        maxWindowSize = entry.GetInteger();
      }
      else if (entry.MatchesKey("MaxPacketSize"))
      {
        if (entry.IsNameOnly())
          return maxPacketSize + "";

        maxPacketSize = entry.GetInteger();
      }
      else if (entry.MatchesKey("SSHKeyRenegotiate") && entry.IsNameOnly())
      {
        // Reading SSHKeyRenegotiate starts a full key exchange and blocks until it completes; the
        // return value is the empty string.
        PerformKeyExchange();
      }
      else if (entry.MatchesKey("SSHEncryptionAlgorithms"))
      {
        if (entry.IsNameOnly())
          return GetEncryptionAlgorithms();

        SetEncryptionAlgorithms(entry.GetValue());
      }
      else if (entry.MatchesKey("SSHMacAlgorithms"))
      {
        if (entry.IsNameOnly())
          return GetMacAlgorithms();

        SetMacAlgorithms(entry.GetValue());
      }
      else if (entry.MatchesKey("SSHCompressionAlgorithms"))
      {
        if (entry.IsNameOnly())
          return GetCompressionAlgorithms();

        SetCompressionAlgorithms(entry.GetValue());
      }
      else if (entry.MatchesKey("SSHKeyExchangeAlgorithms"))
      {
        if (entry.IsNameOnly())
          return GetKeyExchangeAlgorithms();

        SetKeyExchangeAlgorithms(entry.GetValue());
      }
      else if (entry.MatchesKey("SSHPublicKeyAlgorithms"))
      {
        if (entry.IsNameOnly())
          return GetPublicKeyAlgorithms();

        SetPublicKeyAlgorithms(entry.GetValue());
      }
      else if (entry.MatchesKey("PuttyCompatible"))
      {
        if (entry.IsNameOnly())
          return puttyCompatible + "";

        puttyCompatible = entry.GetBool();
      }
      else if (entry.MatchesKey("OpenSSHCompatible"))
      {
        if (entry.IsNameOnly())
          return openSshCompatible + "";

        openSshCompatible = entry.GetBool();
      }
      else if (entry.MatchesKey("LogSSHPackets"))
      {
        if (entry.IsNameOnly())
          return (logLevel > 1) + "";

        // True raises logLevel to 3; false caps it at 1 without raising a lower value. E.g. from
        // 3, false gives 1; from 0, false keeps 0.
        if (entry.GetBool())
          logLevel = 3;
        else
          logLevel = logLevel < 1 ? logLevel : 1;
      }
      else if (entry.MatchesKey("LogSSHPacketsBytes"))
      {
        if (entry.IsNameOnly())
          return (logLevel > 2) + "";

        // True raises the level to 3; false caps it at 2, e.g. 3 becomes 2 while 1 stays 1.
        if (entry.GetBool())
          logLevel = 3;
        else
          logLevel = logLevel < 2 ? logLevel : 2;
      }
      else if (entry.MatchesKey("LogSFTPPackets"))
      {
        if (entry.IsNameOnly())
          return (logLevel > 1) + "";

        if (entry.GetBool())
          logLevel = 3;
        else
          logLevel = logLevel < 1 ? logLevel : 1;
      }
      else if (entry.MatchesKey("LogSFTPFileData"))
      {
        if (entry.IsNameOnly())
          return logFileData + "";

        logFileData = entry.GetBool();
      }
      else if (entry.MatchesKey("LogDebug"))
      {
        if (entry.IsNameOnly())
          return logDebug + "";

        logDebug = entry.GetBool();
      }
      else if (entry.MatchesKey("ExpectRawSignature"))
      {
        if (entry.IsNameOnly())
          return expectRawSignature + "";

        expectRawSignature = entry.GetBool();
      }
      else if (entry.MatchesKey("UseBugCompatibleHMAC"))
      {
        if (entry.IsNameOnly())
          return useBugCompatibleHmac + "";

        useBugCompatibleHmac = entry.GetBool();
      }
      else if (entry.MatchesKey("SSHHostIP") && entry.IsNameOnly())
      {
        return DH();
      }
      else if (entry.MatchesKey("SendEOFBeforeCloseChannel"))
      {
        if (entry.IsNameOnly())
          return sendEofBeforeClose + "";

        sendEofBeforeClose = entry.GetBool();
      }
      else if (entry.MatchesKey("IgnoreInvalidPackets"))
      {
        if (entry.IsNameOnly())
          return ignoreInvalidPackets + "";

        ignoreInvalidPackets = entry.GetBool();
      }
      // SSH-specific.
      else if (entry.MatchesKey("SSHKeepAliveInterval"))
      {
        if (entry.IsNameOnly())
          return keepAliveInterval + "";

        keepAliveInterval = entry.GetInteger();
      }
      else if (entry.MatchesKey("SSHKeepAliveCountMax"))
      {
        if (entry.IsNameOnly())
          return keepAliveCountMax + "";

        keepAliveCountMax = entry.GetInteger();
      }
      else if (entry.MatchesKey("MaxChannelCount"))
      {
        if (entry.IsNameOnly())
          return maxChannelCount + "";

        maxChannelCount = entry.GetInteger();
      }
      else if (entry.MatchesKey("DefaultChannelIdleTimeout"))
      {
        if (entry.IsNameOnly())
          return defaultChannelIdleTimeout + "";

        defaultChannelIdleTimeout = entry.GetInteger();
      }
      else if (entry.MatchesKey("LogLevel"))
      {
        if (entry.IsNameOnly())
          return logLevel + "";

        logLevel = entry.GetInteger();
      }
      else if (entry.MatchesKey("AcceptData") && !StringUtil.qR(entry.GetIndexText()))
      {
        // Indexed channel settings need index text for which StringUtil.qR returns false.
        // GetChannel throws error 1021 when no channel has that id.
        if (entry.IsNameOnly())
          return GetChannel(entry.GetIndexText()).Rx() + "";

        GetChannel(entry.GetIndexText()).M(entry.GetBool());
      }
      else if (entry.MatchesKey("SSHVersionPattern"))
      {
        if (entry.IsNameOnly())
          return versionPattern;

        // Read with GetValueAsString, while the other string settings use GetValue.
        versionPattern = entry.GetValueAsString();
      }
      else if (entry.MatchesKey("MaxChannelDataLength") && !StringUtil.qR(entry.GetIndexText()))
      {
        if (entry.IsNameOnly())
          return GetChannel(entry.GetIndexText()).Q() + "";

        GetChannel(entry.GetIndexText()).y(entry.GetInteger());
      }
      else if (entry.MatchesKey("ChannelDataEOL") && !StringUtil.qR(entry.GetIndexText()))
      {
        if (entry.IsNameOnly())
          return GetChannel(entry.GetIndexText()).x();

        GetChannel(entry.GetIndexText()).F(entry.GetValue());
      }
      else if (entry.MatchesKey("ChannelDataEOLFound") && !StringUtil.qR(entry.GetIndexText()) && entry.IsNameOnly())
      {
        return GetChannel(entry.GetIndexText()).s() + "";
      }
      // Negotiation options.
      else if (entry.MatchesKey("UseStrictKeyExchange"))
      {
        if (entry.IsNameOnly())
          return strictKexMode + "";

        strictKexMode = entry.GetInteger();
      }
      else if (entry.MatchesKey("NegotiatedStrictKex") && entry.IsNameOnly())
      {
        return IsStrictKexNegotiated() + "";
      }
      else if (entry.MatchesKey("MaskPublicKeys"))
      {
        if (entry.IsNameOnly())
          return MaskPublicKeys ? "True" : "False";

        MaskPublicKeys = entry.GetBool();
      }
      else
      {
        // Unsupported.
        return base.ApplyConfig(entry);
      }

      // Reached only after a value was written or a name-only action ran.
      return "";
    }

    // Utility functions.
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

    /// <summary>
    /// Static factory; every packet built in this class starts here with its message number.
    /// </summary>
    public static SshPacket CreatePacket(byte type)
    {
      SshPacket packet = ChannelRequestFormats.CreateByteMessage(type);
      return packet;
    }

    /// <summary>
    /// Called once from the constructor, after InitializeFields; it is empty here.
    /// </summary>
    protected internal virtual void OnSessionInit()
    {
    }

    protected internal void SendPacket(SshPacket packet)
    {
      // Ordinary sends wait until the transport is ready and no forced re-key is pending.
      SendPacketWithFlag(packet, false);
    }

    protected internal void SendPacketWithFlag(SshPacket packet, bool duringKex)
    {
      // duringKex true skips that wait. SendKexInit uses it so KEXINIT can go out while
      // SessionState is not 4.
      SendPacketCore(packet, duringKex, false);
    }

    protected internal virtual bool IsTransportReady()
    {
      // ProcessMessage sets state 4 when NEWKEYS arrives. The send and channel code treat any
      // other state as not ready.
      bool ready = SessionState == 4;
      return ready;
    }

    /// <summary>
    /// Builds the wire form of one packet and writes it. The order is: claim the sending flag,
    /// flush bytes left from an earlier would-block write, log, compress the payload, add length,
    /// padding, MAC and encryption for the active mode, write, then increment outSequence and
    /// release the flag. nonBlocking turns the key-exchange wait into error 1133, and it sends
    /// through SendRawPacket so unsent bytes are kept in pendingOutput.
    /// </summary>
    protected internal void SendPacketCore(SshPacket packet, bool duringKex, bool nonBlocking)
    {
      byte[] buffer = null;
      int length;
      int totalLength = 0;
      int paddingLength = 0;

      lock (SyncRoot)
      {
        // If another packet is being sent, wait for it to end.
        while (sending)
          WaitUntilDeadline();

        // Outside a key exchange, wait for an ongoing regular key exchange to finish.
        if (!duringKex)
        {
          // A non-blocking caller gets error 1133 instead of waiting; SendChannelBuffer turns that
          // into 135 and marks the channel.
          while (!IsTransportReady() || ForceRekey)
          {
            if (nonBlocking)
              throw new PgpException(1133, "would block, reason: key reExchange");
            WaitUntilDeadline();
          }
        }

        // Okay, indicate that we're preparing to transmit.
        sending = true;
      }

      try
      {
        // Bytes kept from an earlier would-block write must leave before this packet, or the peer
        // would receive the packets out of order.
        FlushPendingOutput(nonBlocking);
      }
      catch (PgpException)
      {
        // The flag is released so later senders do not wait on a send that never started.
        sending = false;
        throw;
      }

      // Finish packet, log it, etc.

      LogPacket(packet, true);

      // The packet keeps its first five bytes free for the length and padding-length fields; the
      // payload runs from offset 5 to length.
      length = packet.g();

      try
      {
        // The payload is fed to the compressor in chunks of at most 65530 bytes, and the output
        // goes into compressBuffer, which grows by 65536 bytes whenever it is full. A 100000-byte
        // payload goes in as 65530 and then 34470 bytes. Afterwards length becomes 5 plus the
        // compressed size, so the framing below works on the compressed data.
        if (compressor != null)
        {
          // Compression.

          int compressedLength = 0;
          // The stream header goes only into the first compressed packet after the compressor was
          // created, because the compressed stream continues across packets.
          if (!compressHeaderWritten)
          {
            IoUtil.CopyArray(ZlibHeader, 0, compressBuffer, 0, ZlibHeader.Length);
            compressedLength += ZlibHeader.Length;
            compressHeaderWritten = true;
          }

          byte[] payload = packet.s();
          int offset = 5;
          int chunk;
          while (offset < length)
          {
            compressor.YGB();
            chunk = length - offset < 65530 ? length - offset : 65530;
            compressor.y(payload, offset, chunk);
            do
            {
              if (compressBuffer.Length == compressedLength)
              {
                byte[] grown = new byte[compressedLength + 65536];
                IoUtil.CopyArray(compressBuffer, 0, grown, 0, compressedLength);
                compressBuffer = grown;
              }

              compressor.j();
              compressedLength += compressor.AS(compressBuffer, compressedLength, compressBuffer.Length - compressedLength);
            } while (!compressor.y());

            compressedLength += compressor.R(compressBuffer, compressedLength, compressBuffer.Length - compressedLength);
            offset += chunk;
          }

          length = 5 + compressedLength;
        }

        // AEAD layout: 4-byte length, padding-length byte, payload, padding, then a 16-byte tag at
        // the end of the buffer. The length written excludes both the length field and the tag.
        // All the space left between the payload and the tag counts as padding.
        if (IsOutgoingAead())
        {
          // AEAD encryption.

          totalLength = 4 + StringUtil.Dj(System.Math.Max(length + 4, 16), outBlockSize) + 16;
          paddingLength = totalLength - length - 16;
          buffer = new byte[totalLength];

          StringUtil.F(totalLength - 4 - 16, buffer, 0, 4);
          buffer[4] = (byte)paddingLength;

          if (compressor != null)
            IoUtil.CopyArray(compressBuffer, 0, buffer, 5, length - 5);
          else
            packet.a(5, length - 5, buffer, 5);

          // CipherEngine.E is given the padding region: paddingLength bytes ending just before the
          // tag.
          CipherEngine.E(buffer, totalLength - paddingLength - 16, paddingLength);

          try
          {
            // When outCipher.L() is 16, CryptPacketLength processes the length field in place,
            // using outPolyKey and the current ReceiveCipherIv.
            if (outCipher.L() == 16)
              CryptPacketLength(buffer, 0, ReceiveCipherIv, buffer, 0, false);

            // When outCipher.L() is 15, the bytes between the length field and the tag must be a
            // multiple of 16; otherwise error 1014.
            if (outCipher.L() == 15 && (totalLength - 4 - 16) % 16 != 0)
              throw new PgpException(1014, "Invalid packet.");

            // The four length bytes, as they will be sent, are handed to outCipher.y together with
            // ReceiveCipherIv before the body is processed.
            byte[] lengthBytes = new byte[4];
            IoUtil.CopyArray(buffer, 0, lengthBytes, 0, 4);
            outCipher.y(ReceiveCipherIv, 16, lengthBytes, true);

            // Processes the bytes between the length field and the tag and writes the result back
            // from offset 4.
            byte[] encrypted = outCipher.L(buffer, 4, totalLength - 4 - 16, true);
            IoUtil.CopyArray(encrypted, 0, buffer, 4, encrypted.Length);

            // The counter is incremented big-endian after each AEAD packet, so every packet uses a
            // new value.
            IncrementCounter(ReceiveCipherIv);
          }
          catch (Exception ex)
          {
            string message = "Packet encryption failed: " + PgpException.c(ex);
            throw new PgpException(1014, message);
          }
        }
        else
        {
          // Append random padding and make the length a multiple of the block size.

          if (outEncryptThenMac)
          {
            // Encrypt-then-MAC leaves the length field in clear. Only the bytes after it are sized
            // against the block size, and totalLength then adds the 4 back.
            int encryptedLength = StringUtil.Dj(System.Math.Max(length - 4 + 4, 12), outBlockSize);
            totalLength = encryptedLength + 4;
          }
          else
            totalLength = StringUtil.Dj(System.Math.Max(length + 4, 16), outBlockSize);

          // Padding fills the gap between the end of the payload and totalLength; its size is
          // stored in the single byte at offset 4.
          paddingLength = totalLength - length;
          // Room for the MAC is allocated after the packet; a mode without a MAC has outMacLength
          // 0.
          buffer = new byte[totalLength + outMacLength];

          StringUtil.F(totalLength - 4, buffer, 0, 4);
          buffer[4] = (byte)paddingLength;

          if (compressor != null)
            IoUtil.CopyArray(compressBuffer, 0, buffer, 5, length - 5);
          else
            packet.a(5, length - 5, buffer, 5);

          CipherEngine.E(buffer, totalLength - paddingLength, paddingLength);

          // With encrypt-then-MAC, the bytes after the length field are encrypted first, so the
          // MAC below covers the clear length plus the ciphertext.
          if (outCipher != null && outEncryptThenMac)
            // Encrypting packet without the length field.
            ApplyCipherBlock(ReceiveCipherIv, buffer, 4, totalLength - 4, buffer, 4, false);

          if (outMac != null)
          {
            // Generate MAC.
            outMac.g();
            // The MAC input starts with the packet sequence number, followed by the whole packet
            // from offset 0.
            byte[] sequence = StringUtil.qw(outSequence);
            outMac.j(sequence, false);
            outMac.R(buffer, 0, totalLength, true);
            // Only the first outMacLength bytes are sent, e.g. 12 bytes for a -96 MAC.
            IoUtil.CopyArray(outMac.TT(), 0, buffer, totalLength, outMacLength);
          }
          else if (outUmac != null)
          {
            // UMAC takes the packet first, then a value built from the sequence number.
            outUmac.L(buffer, 0, totalLength);
            outUmac.bR(StringUtil.qT(outSequence));
            IoUtil.CopyArray(outUmac.Tn(), 0, buffer, totalLength, outMacLength);
          }

          // In the other mode the MAC is computed over the plaintext, and then the packet itself
          // is encrypted, without the MAC bytes.
          if (outCipher != null && !outEncryptThenMac)
            // Encrypting the whole packet.
            ApplyCipherBlock(ReceiveCipherIv, buffer, 0, totalLength, buffer, 0, false);
        }
      }
      catch (Exception ex)
      {
        // Any failure here calls N(false, false), releases the sending flag and wakes waiters in
        // the finally block, then surfaces as error 1014.
        string message = "Error encrypting packet: " + PgpException.c(ex);

        try
        {
          N(false, false);
        }
        finally
        {
          lock (SyncRoot)
          {
            sending = false;

            SystemUtil.PulseAll(SyncRoot);
          }
        }

        throw new PgpException(ex, 1014, message);
      }

      // Send packet, unlock.

      lock (SyncRoot)
      {
        // Would-block errors are rethrown after the state has been updated.

        PgpException pending = null;

        try
        {
          // Non-blocking writes go through SendRawPacket, which keeps the unwritten tail in
          // pendingOutput on a would-block error.
          if (nonBlocking)
            SendRawPacket(buffer, totalLength + outMacLength);
          else
            P(buffer, 0, totalLength + outMacLength, 1);
        }
        catch (Exception ex)
        {
          // Error 135 from SendRawPacket means the tail is queued, so the packet counts as sent:
          // the state update below still runs, and the error is rethrown afterwards. Other errors
          // call N(false, false) and become error 1000.
          if (ex is PgpException && ((PgpException)ex).w() == 135)
          {
            pending = (PgpException)ex;
          }
          else
          {
            try
            {
              N(false, false);
            }
            finally
            {
              sending = false;
            }

            string message = "Error sending packet: " + PgpException.c(ex);

            throw new PgpException(ex, 1000, message);
          }
        }

        // outSequence advances even for a would-block send, matching the packet already queued in
        // pendingOutput; the MAC and nonce of the next packet depend on it.
        outSequence++;

        sending = false;
        // Only traffic sent while the transport is ready counts towards re-keying.
        if (SessionState == 4)
          bytesSinceRekey += totalLength;

        if (pending != null)
          throw pending;

        SystemUtil.PulseAll(SyncRoot);
      }
    }

    /// <summary>
    /// Returns at once when BY() is false. The first caller sets KeyExchangeWaiting and waits until
    /// no send and no packet wait is active; a caller that finds the flag already set skips that
    /// wait. In both cases base.InterruptInternal is then called, the flag is cleared and the other
    /// waiters are woken.
    /// </summary>
    internal override void WaitForKeyExchange()
    {
      if (!BY()) return;

      lock (SyncRoot)
      {
        if (!KeyExchangeWaiting)
        {
          KeyExchangeWaiting = true;

          while (sending || waitingForPacket)
            WaitUntilDeadline();
        }

        base.InterruptInternal();
        KeyExchangeWaiting = false;
        SystemUtil.PulseAll(SyncRoot);
      }
    }

    /// <summary>
    /// Blocks until a packet is queued, throwing error 1001 if BY() turns false after a wait. The
    /// head packet is returned, and the finally block takes it off the queue.
    /// </summary>
    protected internal SshPacket DequeuePacket()
    {
      lock (SyncRoot)
      {
        while (incomingPackets.Count == 0)
        {
          WaitUntilDeadline();

          if (!BY())
          {
            string message = "Encountered error while waiting for packet: remote end disconnected.";
            throw new PgpException(1001, message);
          }
        }

        try
        {
          return (SshPacket)incomingPackets[0];
        }
        finally
        {
          incomingPackets.RemoveAt(0);
        }
      }
    }

    protected internal void SendDisconnect(int reason, string description)
    {
      SshPacket packet;
      // Type 1 carries the reason code, the description and an empty trailing string. It is sent
      // through SendPacket, so it waits for the transport to be ready.
      LogInfo("Disconnecting: [" + reason + "] " + description);

      packet = CreatePacket(1);
      packet.tg(reason);
      packet.tL(description);
      packet.tL("");
      SendPacket(packet);
    }

    protected internal void DisconnectAndClose(int reason, string description)
    {
      // Sends the disconnect message first, then calls N(false, false).
      SendDisconnect(reason, description);

      N(false, false);
    }

    /// <summary>
    /// Checks a peer signature over data with certificate. Unless expectRawSignature is set, the
    /// blob holds an algorithm name and the signature, and a non-empty algorithm must equal that
    /// name or error 1010 is thrown. SHA1 is the default hash; rsa-sha2-256 and rsa-sha2-512 select
    /// SHA256 and SHA512. For key type 3, the two values in the signature are each padded with
    /// EcKey.PadToLength to the key byte length and then concatenated, e.g. 32 + 32 = 64 bytes for
    /// a 32-byte key.
    /// </summary>
    protected internal bool VerifySignature(Certificate certificate, string algorithm, byte[] signatureBlob, byte[] data)
    {
      SshPacket reader = new SshPacket(signatureBlob);
      byte[] signature = null;
      string foundAlgorithm, message, hashName;
      EcKey key;
      SshPacket signatureReader;
      ByteBuffer rawSignature;
      bool verified;

      // Strip the signature envelope unless raw signatures are expected.

      if (expectRawSignature)
      {
        signature = signatureBlob;
      }
      else
      {
        foundAlgorithm = reader.w();
        if (algorithm.Length > 0 && !algorithm.Equals(foundAlgorithm))
        {
          message = string.Concat("Cannot verify signature: found public key algorithm \"", foundAlgorithm, "\" while parsing signature blob; expected \"", algorithm, "\".");
          throw new PgpException(1010, message);
        }

        signature = reader.R();
      }

      hashName = "SHA1";

      if (algorithm.Equals("rsa-sha2-256"))
        hashName = "SHA256";
      else if (algorithm.Equals("rsa-sha2-512"))
        hashName = "SHA512";

      if (certificate.Kw() == 3)
      {
        // Need to reencode signature for ECDSA keys.
        key = (EcKey)CertificateChainValidator2.ExtractEcKey(certificate);

        signatureReader = new SshPacket(signature);

        rawSignature = new ByteBuffer();
        rawSignature.Append(EcKey.PadToLength(signatureReader.R(), key.GetKeyByteLength()));
        rawSignature.Append(EcKey.PadToLength(signatureReader.R(), key.GetKeyByteLength()));

        signature = rawSignature.ToArray();
      }

      verified = SignatureEngine.w(certificate, signature, data, hashName);
      return verified;
    }

    /// <summary>
    /// Drops one leading zero byte, if present, from the BigNumber's T() bytes, e.g. 00 C3 1A
    /// becomes C3 1A; null gives null. It fills the .NET RSA and DSA parameter structures, whose
    /// byte arrays hold unsigned values.
    /// </summary>
    private static byte[] ToUnsignedBytes(BigNumber number)
    {
      byte[] bytes, result;

      if (number == null)
      {
        result = null;
      }
      else
      {
        bytes = number.T();

        if (bytes[0] == 0)
          bytes = StringUtil.w(bytes, 1, bytes.Length - 1);

        result = bytes;
      }

      return result;
    }

    /// <summary>
    /// Turns the key in certificate into RSAParameters, DSAParameters, or an object built by
    /// CertificateChainValidator2, choosing by certificate.Kw(). Types 1, 3 and 4 have their own
    /// branches; any other value is handled as DSA. With publicOnly false a private key is
    /// required: an exception while fetching it counts as no key, and null is returned. Null is
    /// also returned when neither key part exists.
    /// </summary>
    public static object ExtractKeyParameters(Certificate certificate, bool publicOnly)
    {
      // Extract key.

      if (certificate.Kw() == 1)
      {
        // RSAPublicKey

        RsaKey privateKey = null;
        if (!publicOnly)
        {
          try
          {
            privateKey = (RsaKey)certificate.hU();
          }
          catch (Exception)
          {
          }

          if (privateKey == null)
            return null;
        }

        RsaPublicKey publicKey = (RsaPublicKey)certificate.hM();

        if (privateKey == null && publicKey == null)
          return null;

        RSAParameters parameters = default(RSAParameters);
        if (publicKey != null)
        {
          parameters.Modulus = ToUnsignedBytes(publicKey.zG());
          parameters.Exponent = ToUnsignedBytes(publicKey.zt());
        }

        // When a private key is present, its modulus replaces the public one. For a full
        // RsaPrivateKey, the exponent and the CRT fields are filled as well.
        if (privateKey != null)
        {
          parameters.Modulus = ToUnsignedBytes(privateKey.zG());
          parameters.D = ToUnsignedBytes(privateKey.zI());

          if (privateKey is RsaPrivateKey)
          {
            RsaPrivateKey fullKey = (RsaPrivateKey)privateKey;
            parameters.Exponent = ToUnsignedBytes(fullKey.zA());
            parameters.P = ToUnsignedBytes(fullKey.zh());
            parameters.Q = ToUnsignedBytes(fullKey.zu());
            parameters.DP = ToUnsignedBytes(fullKey.zd());
            parameters.DQ = ToUnsignedBytes(fullKey.zq());
            parameters.InverseQ = ToUnsignedBytes(fullKey.zk());
          }
        }

        return parameters;
      }

      if (certificate.Kw() == 3)
      {
        // ECPrivateKey/X509

        EcPublicKeyInfo privateInfo = null;
        if (!publicOnly)
        {
          try
          {
            privateInfo = (EcPublicKeyInfo)certificate.hU();
          }
          catch (Exception)
          {
          }

          if (privateInfo == null)
            return null;
        }

        EcPrivateKeyInfo publicInfo = (EcPrivateKeyInfo)certificate.hM();

        if (privateInfo == null && publicInfo == null)
          return null;

        return CertificateChainValidator2.BuildEcParameters(privateInfo, publicInfo);
      }

      if (certificate.Kw() == 4)
      {
        // EdPrivateKey/X509

        Ed25519PrivateKey privateKey = null;
        if (!publicOnly)
        {
          try
          {
            privateKey = (Ed25519PrivateKey)certificate.hU();
          }
          catch (Exception)
          {
          }

          if (privateKey == null)
            return null;
        }

        Ed25519PublicKey publicKey = (Ed25519PublicKey)certificate.hM();

        if (privateKey == null && publicKey == null)
          return null;

        return CertificateChainValidator2.BuildEdParameters(privateKey, publicKey);
      }

      // DSAPublicKey

      DsaPrivateKey dsaPrivateKey = null;

      if (!publicOnly)
      {
        try
        {
          dsaPrivateKey = (DsaPrivateKey)certificate.hU();
        }
        catch (Exception)
        {
        }

        if (dsaPrivateKey == null)
          return null;
      }

      DsaPublicKey dsaPublicKey = (DsaPublicKey)certificate.hM();

      if (dsaPrivateKey == null && dsaPublicKey == null)
        return null;

      DSAParameters dsaParameters = default(DSAParameters);
      DsaParameterSet parameterSet = null;

      if (dsaPublicKey != null)
      {
        dsaParameters.Y = ToUnsignedBytes(dsaPublicKey.ze());
        parameterSet = dsaPublicKey.zo();
      }

      if (dsaPrivateKey != null)
      {
        dsaParameters.X = ToUnsignedBytes(dsaPrivateKey.zX());
        // The domain parameters come from the public key when it exists, and otherwise from the
        // private key.
        if (dsaPublicKey == null)
          parameterSet = dsaPrivateKey.zo();
      }

      if (parameterSet != null)
      {
        dsaParameters.P = ToUnsignedBytes(parameterSet.zr());
        dsaParameters.G = ToUnsignedBytes(parameterSet.zS());
        dsaParameters.Q = ToUnsignedBytes(parameterSet.zC());
      }

      return dsaParameters;
    }

    /// <summary>
    /// Writes a signature of data, made with sshCertificate, into packet. Certificate and rsa-sha2
    /// names are mapped to a plain name and a hash: the rsa-sha2-256 variants use SHA256, the
    /// rsa-sha2-512 variants SHA512, everything else SHA1. The name written comes from the
    /// algorithm for RSA and DSA, and from the curve id for EC and Edwards keys. Any failure
    /// becomes error 1013.
    /// </summary>
    protected internal void SignData(SshPacket packet, byte[] data, string algorithm)
    {
      byte[] signature;
      string hashName, signingType;
      EcKey key;
      SshPacket encoded;
      int half;
      string message;

      try
      {
        // Create blob.

        signature = null;
        hashName = "SHA1";

        if (algorithm.Equals("ssh-rsa-cert-v01@openssh.com"))
          algorithm = "ssh-rsa";
        else if (algorithm.Equals("rsa-sha2-256-cert-v01@openssh.com") || algorithm.Equals("rsa-sha2-256"))
        {
          hashName = "SHA256";
          algorithm = "rsa-sha2-256";
        }
        else if (algorithm.Equals("rsa-sha2-512-cert-v01@openssh.com") || algorithm.Equals("rsa-sha2-512"))
        {
          hashName = "SHA512";
          algorithm = "rsa-sha2-512";
        }

        signature = SignatureEngine.U(sshCertificate, data, hashName);

        // Calculate signing type.

        signingType = "";

        if (sshCertificate.Kw() == 1)
        {
          if (!StringUtil.qR(algorithm))
            signingType = algorithm;
          else
            signingType = "ssh-rsa";
        }
        else if (sshCertificate.Kw() == 3 || sshCertificate.Kw() == 4)
        {
          // Decompose identity to find out what type of algorithm it uses.
          if (sshCertificate.Kw() == 3)
            key = (EcKey)CertificateChainValidator2.ExtractEcKey(sshCertificate);
          else
            key = (EcKey)CertificateChainValidator2.ExtractEdKey(sshCertificate);

          // CurveId values 0 to 4 give the names below; any other id leaves the name empty.
          if (key.CurveId == 0)
            signingType = "ecdsa-sha2-nistp256";
          else if (key.CurveId == 1)
            signingType = "ecdsa-sha2-nistp384";
          else if (key.CurveId == 2)
            signingType = "ecdsa-sha2-nistp521";
          else if (key.CurveId == 3)
            signingType = "ssh-ed25519";
          else if (key.CurveId == 4)
            signingType = "ssh-ed448";

          // Encode the ECDSA signature from the raw signature.
          if (!key.IsEdwards())
          {
            // A non-Edwards signature is split into two equal halves, each encoded with
            // BlobHelper.IK; e.g. a 64-byte signature gives two 32-byte values.
            encoded = new SshPacket();
            half = signature.Length / 2;

            encoded.tM(BlobHelper.IK(StringUtil.w(signature, 0, half)));
            encoded.tM(BlobHelper.IK(StringUtil.w(signature, half, half)));
            signature = encoded.M();
          }
        }
        else
        {
          if (!StringUtil.qR(algorithm))
            signingType = algorithm;
          else
            signingType = "ssh-dss";
        }

        // Construct packet.

        packet.tg(signingType.Length + signature.Length + 8);
        // The length written just before this is the name length plus the signature length plus 8,
        // e.g. 12 + 256 + 8 = 276 for rsa-sha2-256 with a 256-byte signature.
        packet.tL(signingType);
        packet.tM(signature);
      }
      catch (Exception ex)
      {
        message = "Cannot sign data: " + PgpException.c(ex);
        throw new PgpException(1013, message);
      }
    }

    /// <summary>
    /// Sends one CHANNEL_DATA packet (type 94) without checking the window; callers decide count.
    /// Afterwards channel.x(count) is called, and when channel.R() is positive, channel.U is given
    /// the current time plus channel.R() times TickScale.
    /// </summary>
    protected internal virtual void SendChannelData(SshChannel channel, byte[] data, int offset, int count)
    {
      SshPacket packet = CreatePacket(94);
      packet.tg(channel.D());
      packet.E(data, offset, count);

      SendPacket(packet);

      channel.x(count);
      if (channel.R() > 0)
      {
        channel.U(IoUtil.GetUnixMillis() + channel.R() * TickScale);
      }
    }

    /// <summary>
    /// Blocking send that splits data into chunks sized by channel.g(remaining, maxPacketSize),
    /// waiting while channel.Ra() is 0. The wait throws error 1001 when BY() turns false or
    /// channel.Ry() is true. Each chunk is sent under SyncRoot.
    /// </summary>
    protected internal virtual void SendChannelDataWindowed(SshChannel channel, byte[] data, int offset, int count)
    {
      int sent = 0;
      int chunk = 0;

      while (sent < count)
      {
        while (channel.Ra() == 0L)
        {
          WaitUntilDeadline();

          if (!BY() || channel.Ry())
          {
            string message = "Cannot send channel data: remote end disconnected before adjusting window.";
            throw new PgpException(1001, message);
          }
        }

        lock (SyncRoot)
        {
          chunk = channel.g(count - sent, maxPacketSize);
          SendChannelData(channel, data, offset + sent, chunk);
          sent += chunk;
        }
      }
    }

    protected internal void SendChannelBytes(SshChannel channel, byte[] data)
    {
      SendChannelDataWindowed(channel, data, 0, data.Length);
    }

    /// <summary>
    /// Non-blocking send of count bytes, with channel.H() tracking progress from 0 on entry.
    /// Instead of waiting, it ORs a value into channel.Ro() through channel.T and throws error 135:
    /// 2 while a key exchange runs, 1 when channel.Ra() is 0, 4 when the socket would block.
    /// ClearChannelFlags and OnChannelWindowAdjust clear these values later.
    /// </summary>
    protected internal void SendChannelBuffer(SshChannel channel, byte[] data, int offset, int count)
    {
      channel.O(0);

      if (!channel.Rs())
        throw new PgpException(135, "The channel is blocked. Please try to send later.");

      while (channel.H() < count)
      {
        if (!IsTransportReady())
        {
          channel.T(channel.Ro() | 2);
          throw new PgpException(135, "The channel key-reexchange is started. Please try to send later.");
        }

        if (channel.Ra() == 0L)
        {
          channel.T(channel.Ro() | 1);
          throw new PgpException(135, "The channel's remote window is 0. Please try to send later.");
        }

        int chunk = channel.g(count - channel.H(), maxPacketSize);
        SshPacket packet = CreatePacket(94);
        packet.tg(channel.D());
        packet.E(data, offset + channel.H(), chunk);

        try
        {
          SendPacketCore(packet, false, true);
        }
        catch (PgpException ex)
        {
          // Error 135 from SendPacketCore means the packet was queued in pendingOutput, so the
          // chunk is recorded as sent before the error is rethrown.
          if (ex.w() == 135)
          {
            channel.x(chunk);
            channel.O(channel.H() + chunk);
            channel.T(channel.Ro() | 4);
          }
          else if (ex.w() == 1133)
          {
            // 1133 comes from the key-exchange wait in SendPacketCore and 1130 from a
            // pendingOutput flush that is still blocked; the caller receives both as 135.
            channel.T(channel.Ro() | 2);
            throw new PgpException(135, "Operation would block");
          }
          else if (ex.w() == 1130)
          {
            // network would block -- set channel as blocked and reschedule later
            channel.T(channel.Ro() | 4);
            throw new PgpException(135, "Operation would block.");
          }
          throw;
        }
        channel.x(chunk);
        channel.O(channel.H() + chunk);
      }
    }

    /// <summary>
    /// Writes data through lq. On would-block error 135, every channel gets the 4 flag, and the
    /// bytes from offset Bf() onwards are kept in pendingOutput for the next flush. The error is
    /// rethrown in all cases.
    /// </summary>
    protected internal void SendRawPacket(byte[] data, int length)
    {
      try
      {
        lq(data, 0, length);
      }
      catch (PgpException ex)
      {
        if (ex.w() == 135)
        {
          IEnumerator keys = SystemUtil.GetDictionaryEnumerator(Channels);
          while (keys.MoveNext())
          {
            SshChannel channel = (SshChannel)SystemUtil.SyncGet(Channels, keys.Current);
            channel.T(channel.Ro() | 4);
          }

          pendingOutput.Assign(data, Bf(), length - Bf());
        }
        throw;
      }
    }

    // Keeps processing received packets until one of the given types arrives, and returns it.
    protected internal SshPacket WaitForMatchingPacket(byte[] types)
    {
      // Dequeues packets until one has a type listed in types; an empty types array accepts the
      // next packet. A packet that does not match is passed to ProcessMessage and is not put back
      // in the queue, whatever ProcessMessage returns. waitingForPacket is the loop flag; on exit
      // it is always cleared and waiters are woken.
      waitingForPacket = true;
      SshPacket packet = null;

      lock (SyncRoot)
      {
        try
        {
          while (waitingForPacket)
          {
            packet = DequeuePacket();
            if (packet != null)
            {
              // Stops at the first matching type, which leaves waitingForPacket false.
              for (int i = 0; i < types.Length && waitingForPacket; i++)
              {
                waitingForPacket = !(GetPacketType(packet) == types[i]);
              }

              if (types.Length == 0)
              {
                waitingForPacket = false;
              }

              if (waitingForPacket)
              {
                ProcessMessage(packet);
              }
            }
          }
        }
        finally
        {
          waitingForPacket = false;
          SystemUtil.PulseAll(SyncRoot);
        }
      }

      return packet;
    }

    protected internal SshPacket WaitForPacketType(byte type)
    {
      SshPacket packet;
      byte[] types = new byte[] {type};
      packet = WaitForMatchingPacket(types);
      return packet;
    }

    protected internal SshPacket SendAndWaitForType(SshPacket request, byte type)
    {
      SshPacket reply;
      byte[] types = new byte[] {type};
      reply = SendAndWaitForAnyType(request, types);
      return reply;
    }

    protected internal SshPacket SendAndWaitForAnyType(SshPacket request, byte[] types)
    {
      SshPacket reply;

      // The send and the wait happen while SyncRoot is held once.
      lock (SyncRoot)
      {
        SendPacket(request);
        reply = WaitForMatchingPacket(types);
      }

      return reply;
    }

    /// <summary>
    /// Starts a connection from scratch. It clears the transport, crypto, channel and queue state,
    /// then exchanges version lines and runs the first key exchange, returning only when
    /// SessionState reaches 4. Channels and queued packets from an earlier connection are
    /// discarded.
    /// </summary>
    protected internal virtual void ResetSessionState()
    {
      ChannelOpenAllowed = false;

      // In FIPS mode the largest group size is capped at 4096 before negotiation.
      if (ConfigurableBase.UseFipsCompliant && MaxDhBits > 4096)
      {
        MaxDhBits = 4096;
      }

      // SSH-specific state.
      outSequence = 0;
      inSequence = 0;
      outCipher = null;
      inCipher = null;
      outPolyKey = null;
      inPolyKey = null;
      outMac = null;
      inMac = null;
      inEncryptThenMac = false;
      outEncryptThenMac = false;
      outMacLength = 0;
      inMacLength = 0;
      inMacIndex = 0;
      compressBuffer = ConfigurableBase.EmptyBytes;
      decompressBuffer = ConfigurableBase.EmptyBytes;
      inMacBuffer = ConfigurableBase.EmptyBytes;
      compressor = null;
      decompressor = null;
      compressHeaderWritten = false;
      decompressHeaderRead = false;
      inState = 0;
      inPacketLength = 0;
      inRead = 0;
      inDecrypted = 0;
      // Block size 8 applies before any cipher is set: padding rounds to it, and the first receive
      // read takes 8 bytes.
      outBlockSize = 8;
      inBlockSize = 8;
      PrimeModulus = null;
      Generator = null;
      PrivateExchangeValue = null;
      ClientExchangeValue = null;
      ServerExchangeValue = null;
      HostKeyNumber = null;
      // Fresh hash engine; SelectDhGroup sets its algorithm for the negotiated method.
      HashEngine = new CipherEngine();
      ExchangeHash = null;
      SessionId = null;
      ClientVersion = "";
      ServerVersion = "";
      ClientKexInit = null;
      ServerKexInit = null;
      SessionIdentifier = null;
      ChannelIndex = 0;
      Channels.Clear();
      incomingPackets.Clear();
      KexCount = 0;
      ServerSigAlgorithms = "";
      ExtInfoSupported = false;
      // ResetState runs first, then the version exchange, then PerformKeyExchange, which needs the
      // version strings already stored.
      ResetState();
      ExchangeVersions();
      PerformKeyExchange();
    }

    /// <summary>
    /// Sends the local version line, then reads lines from the peer with YE(1024) until one starts
    /// with SSH- or the gathered text reaches 65536 characters. Earlier lines are kept, joined with
    /// CRLF, and the whole text goes to StoreRemoteVersion; StripVersionPrefix later cuts it back
    /// to the version line for hashing. E.g. a line Hello followed by SSH-2.0-X gives Hello, CRLF,
    /// SSH-2.0-X.
    /// </summary>
    protected internal void ExchangeVersions()
    {
      SendVersionString(VersionString);

      // Logging.
      LogInfo("Sending local version: \"" + VersionString + "\".");

      // Send the local version string.
      YF(VersionString);

      string line = null;
      string received = "";

      while (true)
      {
        // Receive the host's version string.
        line = YE(1024);
        received = received + line;

        // Stops at the first SSH- line or at the size limit. When the limit is hit, the last line
        // read is what gets checked against versionPattern.
        if (line.StartsWith("SSH-", StringComparison.Ordinal) || received.Length >= 65536)
        {
          // Validate the host's version.
          if (!MatchesAny(line, versionPattern))
          {
            string message = "Unrecognized remote SSH version string format: " + line;
            PgpException error = new PgpException(1002, message);
            // With FailOnBadVersion false, the mismatch is only reported and the handshake
            // continues.
            if (FailOnBadVersion)
              throw error;
            else
              ReportError(error);
          }

          break;
        }

        // Lines before the version string are separated with \r\n.
        received += "\r\n";
      }

      LogInfo("Read remote version string: \"" + line + "\".");

      StoreRemoteVersion(received);

      qK(false);

      wr(ConfigurableBase.EmptyBytes);
    }

    /// <summary>
    /// Builds and sends the local KEXINIT (type 20) and stores its body for the exchange hash.
    /// ext-info-c is appended when both U() and SendExtInfo are true. On the first exchange, with
    /// strictKexMode other than 0, the -c strict marker is appended if U() is true and the -s
    /// marker otherwise. The same cipher, MAC and compression lists are offered for both
    /// directions.
    /// </summary>
    protected internal void SendKexInit()
    {
      LogInfo("Preparing algorithm negotiation.");

      string kexList = GetKeyExchangeAlgorithms() + (U() && SendExtInfo ? ",ext-info-c" : "");
      if (KexCount == 0 && strictKexMode != 0)
      {
        kexList += U() ? ",kex-strict-c-v00@openssh.com" : ",kex-strict-s-v00@openssh.com";
      }

      string hostKeyList = GetPublicKeyAlgorithms();
      string cipherList = GetEncryptionAlgorithms();
      string macList = GetMacAlgorithms();

      SshPacket packet = CreatePacket(20);
      packet.ts(16);
      packet.tL(kexList);
      packet.tL(hostKeyList);
      packet.tL(cipherList);
      packet.tL(cipherList);
      packet.tL(macList);
      packet.tL(macList);
      packet.tL(StringUtil.Dg(compressionAlgorithms, ","));
      packet.tL(StringUtil.Dg(compressionAlgorithms, ","));
      // Two empty strings, then a false flag and an empty trailing field end the message.
      packet.tL("");
      packet.tL("");
      packet.E(false);
      packet.tM(ConfigurableBase.EmptyBytes);

      // The body from offset 5, after the reserved header bytes, is what the exchange hash
      // includes.
      StoreLocalKexInit(packet.x(5));

      // State 0 means our KEXINIT has been sent and the peer's is awaited. Sending with duringKex
      // true lets it pass the readiness wait.
      SessionState = 0;

      LogInfo("Sending local enabled algorithm list.");

      LogAlgorithms(true, StringUtil.g(kexList, ",", true), StringUtil.g(hostKeyList, ",", true), StringUtil.g(cipherList, ",", true), StringUtil.g(macList, ",", true), compressionAlgorithms);

      SendPacketWithFlag(packet, true);
    }

    public void SetSessionIdentifier(byte[] identifier)
    {
      SessionIdentifier = identifier;
    }

    public BigNumber GetServerPublicValue()
    {
      BigNumber value = ClientExchangeValue;
      return value;
    }

    public BigNumber GetClientPublicValue()
    {
      BigNumber value = ServerExchangeValue;
      return value;
    }

    public void SetPeerExchangeHex(string hex)
    {
      // Parses hex, sets the local private exchange value and recomputes the public value.
      // Generator and PrimeModulus must already be set, e.g. by SelectDhGroup; otherwise a
      // NullReferenceException follows.
      SetPeerExchangeNumber(new BigNumber(hex, 16));
    }

    public string GetExchangeValueHex()
    {
      // Empty string when no private value exists yet.
      string hex = PrivateExchangeValue != null ? PrivateExchangeValue.Gy(16) : "";
      return hex;
    }

    /// <summary>
    /// Chooses the Diffie-Hellman group and hash for NegotiatedKex, then generates a key pair with
    /// CipherEngine.D(Generator, PrimeModulus, bits). Element 0 is stored as the private value and
    /// element 1 is passed to SetLocalPublicValue. Fixed-group methods use built-in moduli and a
    /// fixed bits value; group-exchange methods pick from KexAlgorithms.lmt and lmz. Crypto
    /// failures become error 1006, or 1034 when the hash cannot be set.
    /// </summary>
    public void SelectDhGroup()
    {
      int bits = 0;
      int groupIndex, i;
      string message;

      try
      {
        if (NegotiatedKex.Equals(KexAlgorithms.A))
        {
          PrimeModulus = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF", 16);
          Generator = new BigNumber("2", 10);
          // bits is passed to CipherEngine.D below; here it is 128 * 8 = 1024.
          bits = 128 * 8;
          HashEngine.b("SHA1");
        }
        else if (NegotiatedKex.Equals(KexAlgorithms.llt) || NegotiatedKex.Equals(KexAlgorithms.S))
        {
          PrimeModulus = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", 16);
          Generator = new BigNumber("2", 10);
          bits = 256 * 8;
          HashEngine.b("SHA1");
        }
        else if (NegotiatedKex.Equals(KexAlgorithms.u) || NegotiatedKex.Equals(KexAlgorithms.m))
        {
          PrimeModulus = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", 16);
          Generator = new BigNumber("2", 10);
          bits = 256 * 8;
          HashEngine.b("SHA256");
        }
        else if (NegotiatedKex.Equals(KexAlgorithms.w) || NegotiatedKex.Equals(KexAlgorithms.G))
        {
          PrimeModulus = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C934063199FFFFFFFFFFFFFFFF", 16);
          Generator = new BigNumber("2", 10);
          bits = 512 * 8;
          HashEngine.b("SHA512");
        }
        else if (NegotiatedKex.Equals(KexAlgorithms.llz))
        {
          PrimeModulus = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C93402849236C3FAB4D27C7026C1D4DCB2602646DEC9751E763DBA37BDF8FF9406AD9E530EE5DB382F413001AEB06A53ED9027D831179727B0865A8918DA3EDBEBCF9B14ED44CE6CBACED4BB1BDB7F1447E6CC254B332051512BD7AF426FB8F401378CD2BF5983CA01C64B92ECF032EA15D1721D03F482D7CE6E74FEF6D55E702F46980C82B5A84031900B1C9E59E7C97FBEC7E8F323A97A7E36CC88BE0F1D45B7FF585AC54BD407B22B4154AACC8F6D7EBF48E1D814CC5ED20F8037E0A79715EEF29BE32806A1D58BB7C5DA76F550AA3D8A1FBFF0EB19CCB1A313D55CDA56C9EC2EF29632387FE8D76E3C0468043E8F663F4860EE12BF2D5B0B7474D6E694F91E6DBE115974A3926F12FEE5E438777CB6A932DF8CD8BEC4D073B931BA3BC832B68D9DD300741FA7BF8AFC47ED2576F6936BA424663AAB639C5AE4F5683423B4742BF1C978238F16CBE39D652DE3FDB8BEFC848AD922222E04A4037C0713EB57A81A23F0C73473FC646CEA306B4BCBC8862F8385DDFA9D4B7FA2C087E879683303ED5BDD3A062B3CF5B3A278A66D2A13F83F44F82DDF310EE074AB6A364597E899A0255DC164F31CC50846851DF9AB48195DED7EA1B1D510BD7EE74D73FAF36BC31ECFA268359046F4EB879F924009438B481C6CD7889A002ED5EE382BC9190DA6FC026E479558E4475677E9AA9E3050E2765694DFC81F56E880B96E7160C980DD98EDD3DFFFFFFFFFFFFFFFFF", 16);
          Generator = new BigNumber("2", 10);
          bits = 2048 * 8;
          HashEngine.b("SHA512");
        }
        else if (NegotiatedKex.Equals(KexAlgorithms.B) || NegotiatedKex.Equals(KexAlgorithms.lmb) || NegotiatedKex.Equals(KexAlgorithms.lme))
        {
          // Takes the first lmt entry that is at least PreferredDhBits. E.g. for entries 1024,
          // 2048 and 4096 and a PreferredDhBits of 3000, index 2 is chosen.
          groupIndex = -1;

          for (i = 0; i < KexAlgorithms.lmt.Length; i++)
          {
            if (KexAlgorithms.lmt[i] >= PreferredDhBits)
            {
              groupIndex = i;
              break;
            }
          }

          // When no entry is large enough, a PreferredDhBits below 1024 takes index 0 and anything
          // else takes the last index.
          if (groupIndex < 0)
          {
            if (PreferredDhBits < 1024)
            {
              groupIndex = 0;
            }
            else
            {
              groupIndex = KexAlgorithms.lmt.Length - 1;
            }
          }

          // In FIPS mode, steps down until the chosen entry is at most 4096.
          while (ConfigurableBase.UseFipsCompliant && KexAlgorithms.lmt[groupIndex] > 4096)
          {
            groupIndex--;
          }

          PrimeModulus = new BigNumber(KexAlgorithms.lmz[groupIndex], 16);
          Generator = new BigNumber("2", 10);
          // In this branch, bits comes from the modulus itself via PrimeModulus.c().
          bits = PrimeModulus.c();

          try
          {
            if (NegotiatedKex.Equals(KexAlgorithms.lmb))
            {
              HashEngine.b("SHA256");
            }
            else
            {
              HashEngine.b("SHA1");
            }
          }
          catch (System.Security.Cryptography.CryptographicException ex)
          {
            message = "Cannot set diffie-hellman group: " + PgpException.c(ex);

            throw new PgpException(1034, message);
          }
        }

        BigNumber[] keyPair = CipherEngine.D(Generator, PrimeModulus, bits);
        PrivateExchangeValue = keyPair[0];
        SetLocalPublicValue(keyPair[1]);
      }
      catch (System.Security.Cryptography.CryptographicException ex)
      {
        message = "Cannot generate X: " + PgpException.c(ex);
        throw new PgpException(1006, message);
      }
    }

    /// <summary>
    /// Sets the internally generated exchange value to be used in the KEXDH message. Use this method when a custom Diffie-Hellman exchange value should be negotiated.
    /// </summary>
    public void SetPeerExchangeNumber(BigNumber value)
    {
      // Replaces the private exchange value and passes Generator.g(PrivateExchangeValue,
      // PrimeModulus) to SetLocalPublicValue.
      PrivateExchangeValue = value;
      SetLocalPublicValue(Generator.g(PrivateExchangeValue, PrimeModulus));
    }

    /// <summary>
    /// Parses the peer's KEXINIT. It stores the raw bytes for the exchange hash, skips 16 bytes,
    /// reads the eight name-lists and negotiates each algorithm with Negotiate, local preference
    /// first. AEAD ciphers get the MAC name none without negotiation. On the first exchange it
    /// decides strict kex and may refuse the peer. Finally, it reads the first-kex-follows flag to
    /// set KexGuessWrong.
    /// </summary>
    protected internal virtual void ReadRemoteAlgorithms(SshPacket packet)
    {
      LogInfo("Reading remote enabled algorithm list.");

      StoreRemoteKexInit(packet.M());

      packet.tx(16);

      string[] kexList = StringUtil.Dm(packet.w(), ",");
      string[] hostKeyList = StringUtil.Dm(packet.w(), ",");
      string[] clientCipherList = StringUtil.Dm(packet.w(), ",");
      string[] serverCipherList = StringUtil.Dm(packet.w(), ",");
      string[] clientMacList = StringUtil.Dm(packet.w(), ",");
      string[] serverMacList = StringUtil.Dm(packet.w(), ",");
      string[] clientCompressionList = StringUtil.Dm(packet.w(), ",");
      string[] serverCompressionList = StringUtil.Dm(packet.w(), ",");

      // Only the client-to-server cipher, MAC and compression lists are logged.
      LogAlgorithms(false, kexList, hostKeyList, clientCipherList, clientMacList, clientCompressionList);

      // Records whether the peer's kex list contains ext-info-c.
      ExtInfoSupported = StringUtil.Da(kexList, "ext-info-c");

      NegotiatedKex = Negotiate(GetKeyExchangeList(), kexList, "key exchange");
      ServerHostKeyAlgorithm = Negotiate(GetPublicKeyList(), hostKeyList, "server host key");
      ClientCipherName = Negotiate(GetEncryptionList(), clientCipherList, "client encryption");
      ServerCipherName = Negotiate(GetEncryptionList(), serverCipherList, "server encryption");

      if (IsAeadCipher(ClientCipherName))
      {
        // AEAD algorithms need no separate MAC.
        ClientMacName = "none";
      }
      else
      {
        ClientMacName = Negotiate(GetMacList(), clientMacList, "client MAC");
      }

      if (IsAeadCipher(ServerCipherName))
      {
        // AEAD algorithms need no separate MAC.
        ServerMacName = "none";
      }
      else
      {
        ServerMacName = Negotiate(GetMacList(), serverMacList, "server MAC");
      }

      ClientCompression = Negotiate(GetCompressionList(), clientCompressionList, "client compression");
      ServerCompression = Negotiate(GetCompressionList(), serverCompressionList, "server compression");

      // Strict kex is decided only on the first exchange. The peer must list the marker of the
      // other role: -s when U() is true, -c otherwise.
      if (KexCount == 0 && strictKexMode != 0)
      {
        StrictKexNegotiated = StringUtil.Da(kexList, U() ? "kex-strict-s-v00@openssh.com" : "kex-strict-c-v00@openssh.com");

        if (StrictKexNegotiated)
        {
          LogInfo("Remote host supports strict kex.");
        }
        else
        {
          LogInfo("Remote host does not support strict kex.");
          // Mode 2 refuses a peer without strict kex only for chacha20-poly1305 or one of the four
          // listed -etm MACs, checked for the direction U() selects. Mode 3 refuses any such peer.
          if (strictKexMode == 2)
          {
            string cipherName = U() ? ServerCipherName : ClientCipherName;
            string macName = U() ? ServerMacName : ClientMacName;

            if ("chacha20-poly1305@openssh.com".Equals(cipherName))
            {
              throw new PgpException(1001, "Remote host does not support strict kex and the selected encryption algorithm '" + cipherName + "' is not allowed by the current UseStrictKeyExchange setting.");
            }
            else if ("umac-64-etm@openssh.com".Equals(macName) || "umac-128-etm@openssh.com".Equals(macName) || "hmac-sha2-256-etm@openssh.com".Equals(macName) || "hmac-sha2-512-etm@openssh.com".Equals(macName))
            {
              throw new PgpException(1001, "Remote host does not support strict kex and the selected MAC algorithm '" + macName + "' is not allowed by the current UseStrictKeyExchange setting.");
            }
          }
          else if (strictKexMode == 3)
          {
            throw new PgpException(1001, "Remote host does not support strict kex.");
          }
        }
      }

      // Skips the two language lists that come before the flag.
      packet.w();
      packet.w();

      KexGuessWrong = false;
      bool firstKexFollows = packet.N();
      if (firstKexFollows)
      {
        // The peer's guess is wrong when its first kex entry or its first host key entry differs
        // from the negotiated one.
        if (!StringUtil.DP(NegotiatedKex, kexList[0]) || !StringUtil.DP(ServerHostKeyAlgorithm, hostKeyList[0]))
          KexGuessWrong = true;
      }

      LogInfo("Algorithm negotiation complete.");
    }

    public void SetReExchangeOnDemand(bool enabled)
    {
      ReExchangeOnDemand = enabled;
    }

    public bool GetReExchangeOnDemand()
    {
      bool enabled = ReExchangeOnDemand;
      return enabled;
    }

    public void SetRekeyByteThreshold(long threshold)
    {
      rekeyThreshold = threshold;
    }

    public long GetRekeyByteThreshold()
    {
      long threshold = rekeyThreshold;
      return threshold;
    }

    /// <summary>
    /// Throws error 1001 unless BY() is true. Sends KEXINIT, calls eh(true), then waits under
    /// SyncRoot until SessionState reaches 4, throwing error 1001 if BY() turns false during the
    /// wait.
    /// </summary>
    protected internal void PerformKeyExchange()
    {
      if (!BY())
      {
        throw new PgpException(1001, "Action impossible while not connected.");
      }

      lock (SyncRoot)
      {
        LogInfo("Beginning key exchange.");
        SendKexInit();

        eh(true);

        while (SessionState != 4)
        {
          if (!BY())
          {
            string message = "Other end disconnected during key negotiation.";
            throw new PgpException(1001, message);
          }
          WaitUntilDeadline();
        }
      }
    }

    private string StripVersionPrefix(string version)
    {
      // Looks for SSH- ignoring case. An index of 0 or -1 leaves the string as it is, so only text
      // that comes before the version line is cut away, through StringUtil.DB.
      int index = version.ToUpper(System.Globalization.CultureInfo.InvariantCulture).IndexOf("SSH-", StringComparison.Ordinal);
      string result;
      if (index > 0)
      {
        result = StringUtil.DB(version, index);
      }
      else
      {
        result = version;
      }
      return result;
    }

    /// <summary>
    /// Computes the exchange hash in FIPS mode. For curve methods, PrepareKeyExchange must succeed.
    /// For the other methods a failure is swallowed and prepared becomes false: the code then works
    /// out the secret only to learn its byte length, and the hash is computed by ExchangeHasher.e
    /// from the exchange values and the partial input. The first hash ever computed becomes
    /// SessionId.
    /// </summary>
    protected internal void ComputeExchangeHash()
    {
      bool isCurve = KexAlgorithms.M(NegotiatedKex);
      bool prepared = true;
      BigNumber secret;
      SshPacket hashInput;
      string message;

      if (isCurve)
      {
        PrepareKeyExchange();
      }
      else
      {
        // Generate K.

        try
        {
          PrepareKeyExchange();
        }
        catch
        {
          prepared = false;
        }

        if (!prepared)
        {
          // Look for a K value of acceptable length.

          if (U())
          {
            secret = ServerExchangeValue.g(PrivateExchangeValue, PrimeModulus);
            sharedSecretLength = secret.T().Length;
            // A secret whose byte length mod 8 is 7 is not used. With U() true, the exchange fails
            // with error 1200; otherwise SelectDhGroup draws new key pairs until the length is
            // acceptable.
            if (sharedSecretLength % 8 == 7)
              throw new PgpException(1200, "key length mod 8 equals 7");
          }
          else
          {
            secret = ClientExchangeValue.g(PrivateExchangeValue, PrimeModulus);
            sharedSecretLength = secret.T().Length;

            while (sharedSecretLength % 8 == 7)
            {
              SelectDhGroup();

              secret = ClientExchangeValue.g(PrivateExchangeValue, PrimeModulus);
              sharedSecretLength = secret.T().Length;
            }
          }
        }
      }

      // Generate exchange hash H = Hash(V_c || V_s || I_c || I_s || K_s || Q_c || Q_s || K).

      hashInput = new SshPacket();
      // Hash input order: both version lines with any text before SSH- removed, both KEXINIT
      // bodies, SessionIdentifier, then the values specific to the method.
      hashInput.tL(StripVersionPrefix(ClientVersion));
      hashInput.tL(StripVersionPrefix(ServerVersion));
      hashInput.tM(ClientKexInit);
      hashInput.tM(ServerKexInit);
      hashInput.tM(SessionIdentifier);

      // Group-exchange methods add the requested sizes (only PreferredDhBits for a fixed group),
      // then p, g and the two public values.
      if (KexAlgorithms.c(NegotiatedKex))
      {
        // Group sizes.

        if (!UseFixedDhGroup)
          hashInput.tg(MinDhBits);

        hashInput.tg(PreferredDhBits);

        if (!UseFixedDhGroup)
          hashInput.tg(MaxDhBits);

        // Values.

        hashInput.tM(PrimeModulus.T());
        hashInput.tM(Generator.T());
        hashInput.tM(ClientExchangeValue.T());
        hashInput.tM(ServerExchangeValue.T());

        if (prepared)
          hashInput.tM(HostKeyNumber.T());
        else
        {
          // Without the secret, its byte length is written instead, and hashInput.j(0) is called
          // when that length mod 8 is 1, e.g. for 257 bytes. The input then goes to
          // ExchangeHasher.e.
          hashInput.tg(sharedSecretLength);
          if (sharedSecretLength % 8 == 1)
            hashInput.j(0);
        }
      }
      else if (isCurve)
      {
        // SSH_CURVE25519_SHA256.
        hashInput.tM(SecretSuffix);
        hashInput.tM(SecretPrefix);
        hashInput.tM(HostKeyNumber.T());
      }
      else
      {
        hashInput.tM(ClientExchangeValue.T());
        hashInput.tM(ServerExchangeValue.T());

        if (prepared)
          hashInput.tM(HostKeyNumber.T());
        else
        {
          hashInput.tg(sharedSecretLength);
          if (sharedSecretLength % 8 == 1)
            hashInput.j(0);
        }
      }

      try
      {
        if (isCurve || prepared)
          ExchangeHash = HashEngine.L(hashInput.M());
        else
        {
          // The order of the two public values passed to ExchangeHasher.e depends on U().
          if (U())
            ExchangeHash = ExchangeHasher.e(ServerExchangeValue, ClientExchangeValue, PrivateExchangeValue, PrimeModulus, Generator, DhConstants.C, GetHashName(HashEngine), hashInput.M(), null);
          else
            ExchangeHash = ExchangeHasher.e(ClientExchangeValue, ServerExchangeValue, PrivateExchangeValue, PrimeModulus, Generator, DhConstants.C, GetHashName(HashEngine), hashInput.M(), null);
        }
      }
      catch (System.Security.Cryptography.CryptographicException ex)
      {
        message = "Failed to generate exchange hash: " + PgpException.c(ex);
        throw new PgpException(1011, message);
      }

      // The first exchange hash is the session id.
      if (SessionId == null)
      {
        SessionId = ExchangeHash;
      }
    }

    /// <summary>
    /// Maps the engine's L() code to a hash name for ExchangeHasher.e: 23, 25, 30 and 27 give SHA1,
    /// SHA256, SHA384 and SHA512, and any other code gives UNKNOWN.
    /// </summary>
    private string GetHashName(CipherEngine engine)
    {
      string name;
      if (engine.L() == 23)
      {
        name = "SHA1";
      }
      else if (engine.L() == 25)
      {
        name = "SHA256";
      }
      else if (engine.L() == 30)
      {
        name = "SHA384";
      }
      else if (engine.L() == 27)
      {
        name = "SHA512";
      }
      else
      {
        name = "UNKNOWN";
      }

      return name;
    }

    /// <summary>
    /// Computes the exchange hash; GetExchangeHash and GetSessionId call it when their value is
    /// still null. FIPS mode hands over to ComputeExchangeHash. Otherwise PrepareKeyExchange must
    /// succeed, and the secret bytes are hashed directly.
    /// </summary>
    protected internal void EnsureExchangeHash()
    {
      SshPacket hashInput;
      string message;

      if (ConfigurableBase.UseFipsCompliant)
      {
        ComputeExchangeHash();
      }
      else
      {
        // Generate K.

        PrepareKeyExchange();

        // Generate exchange hash H = Hash(V_c || V_s || I_c || I_s || K_s || Q_c || Q_s || K).

        hashInput = new SshPacket();
        hashInput.tL(StripVersionPrefix(ClientVersion));
        hashInput.tL(StripVersionPrefix(ServerVersion));
        hashInput.tM(ClientKexInit);
        hashInput.tM(ServerKexInit);

        // For methods where KexAlgorithms.O is true, a null SessionIdentifier is hashed as empty
        // bytes.
        if (KexAlgorithms.O(NegotiatedKex) && SessionIdentifier == null)
          hashInput.tM(ConfigurableBase.EmptyBytes);
        else
          hashInput.tM(SessionIdentifier);

        if (KexAlgorithms.c(NegotiatedKex))
        {
          // Group sizes.

          if (!UseFixedDhGroup)
            hashInput.tg(MinDhBits);

          hashInput.tg(PreferredDhBits);

          if (!UseFixedDhGroup)
            hashInput.tg(MaxDhBits);

          // Values.

          hashInput.tM(PrimeModulus.T());
          hashInput.tM(Generator.T());
          hashInput.tM(ClientExchangeValue.T());
          hashInput.tM(ServerExchangeValue.T());
          hashInput.tM(HostKeyNumber.T());
        }
        else if (KexAlgorithms.M(NegotiatedKex) || KexAlgorithms.Q(NegotiatedKex))
        {
          // SSH_CURVE25519_SHA256.
          hashInput.tM(SecretSuffix);
          hashInput.tM(SecretPrefix);
          hashInput.tM(HostKeyNumber.T());
        }
        else
        {
          hashInput.tM(ClientExchangeValue.T());
          hashInput.tM(ServerExchangeValue.T());
          hashInput.tM(HostKeyNumber.T());
        }

        try
        {
          ExchangeHash = HashEngine.L(hashInput.M());
        }
        catch (System.Security.Cryptography.CryptographicException ex)
        {
          message = "Failed to generate exchange hash: " + PgpException.c(ex);
          throw new PgpException(1011, message);
        }

        // The first exchange hash is the session id.
        if (SessionId == null)
        {
          SessionId = ExchangeHash;
        }
      }
    }

    public byte[] GetExchangeHash()
    {
      byte[] hash;
      // Computed on first use when no key exchange has filled it yet.
      if (ExchangeHash == null)
      {
        EnsureExchangeHash();
      }

      hash = ExchangeHash;
      return hash;
    }

    public byte[] GetSessionId()
    {
      byte[] id;
      if (SessionId == null)
      {
        EnsureExchangeHash();
      }

      id = SessionId;
      return id;
    }

    /// <summary>
    /// Derives six values with the letters A to F: the IVs (A, B), the encryption keys (C, D) and
    /// the MAC keys (E, F), client-to-server first in each pair. Lengths come from CipherInfo for
    /// the negotiated names. For an AEAD cipher no MAC key is derived, and that field keeps its
    /// earlier value.
    /// </summary>
    protected internal void DeriveKeys()
    {
      IvClientToServer = DeriveKey('A', CipherInfo.g(ClientCipherName));
      ClientEncryptionKey = DeriveKey('C', CipherInfo.D(ClientCipherName));

      if (!IsAeadCipher(ClientCipherName))
        MacKeyClientToServer = DeriveKey('E', CipherInfo.g(ClientMacName, useBugCompatibleHmac));

      IvServerToClient = DeriveKey('B', CipherInfo.g(ServerCipherName));
      EncryptionKeyServerToClient = DeriveKey('D', CipherInfo.D(ServerCipherName));

      if (!IsAeadCipher(ServerCipherName))
        MacKeyServerToClient = DeriveKey('F', CipherInfo.g(ServerMacName, useBugCompatibleHmac));
    }

    /// <summary>
    /// FIPS variant of DeriveKey for methods that are not curve-based. With HostKeyNumber set, it
    /// hashes K, H, the letter and SessionId, as DeriveKey does. Without it, the secret is left out
    /// of hashInput, and ExchangeHasher.e receives secretPrefix, which holds the secret's byte
    /// length, along with the rest of the input.
    /// </summary>
    private byte[] DeriveKeyWithAgreement(char letter, int length)
    {
      bool hasSecret = (HostKeyNumber != null);
      byte[] secretBytes = null;
      SshPacket secretPrefix = new SshPacket();
      byte[] key, exchangeHash;
      SshPacket hashInput;
      byte[] digest;
      int filled;
      string message;
      byte[] result;

      try
      {
        key = new byte[length];

        exchangeHash = GetExchangeHash();

        hashInput = new SshPacket();
        if (hasSecret)
        {
          secretBytes = HostKeyNumber.T();
          hashInput.tM(secretBytes);
        }
        else
        {
          secretPrefix.tg(sharedSecretLength);
          if (sharedSecretLength % 8 == 1)
            secretPrefix.j(0);
        }
        hashInput.O(exchangeHash);
        hashInput.H((byte)letter);
        hashInput.O(SessionId);

        digest = null;
        if (hasSecret)
        {
          digest = HashEngine.L(hashInput.M());
        }
        else
        {
          if (U())
            digest = ExchangeHasher.e(ServerExchangeValue, ClientExchangeValue, PrivateExchangeValue, PrimeModulus, Generator, DhConstants.C, GetHashName(HashEngine), secretPrefix.M(), hashInput.M());
          else
            digest = ExchangeHasher.e(ClientExchangeValue, ServerExchangeValue, PrivateExchangeValue, PrimeModulus, Generator, DhConstants.C, GetHashName(HashEngine), secretPrefix.M(), hashInput.M());
        }

        filled = System.Math.Min(digest.Length, length);
        IoUtil.CopyArray(digest, 0, key, 0, filled);

        // Each extension round hashes K (when known), H and all key bytes so far. The copy is
        // capped at the remaining length, so filled may pass length on the last round, which ends
        // the loop.
        while (filled < key.Length)
        {
          hashInput = new SshPacket();
          if (hasSecret)
          {
            hashInput.tM(secretBytes);
          }
          hashInput.O(exchangeHash);
          hashInput.g(key, 0, filled);
          if (hasSecret)
          {
            digest = HashEngine.L(hashInput.M());
          }
          else
          {
            if (U())
              digest = ExchangeHasher.e(ServerExchangeValue, ClientExchangeValue, PrivateExchangeValue, PrimeModulus, Generator, DhConstants.C, GetHashName(HashEngine), secretPrefix.M(), hashInput.M());
            else
              digest = ExchangeHasher.e(ClientExchangeValue, ServerExchangeValue, PrivateExchangeValue, PrimeModulus, Generator, DhConstants.C, GetHashName(HashEngine), secretPrefix.M(), hashInput.M());
          }

          IoUtil.CopyArray(digest, 0, key, filled, System.Math.Min(length - filled, digest.Length));
          filled += digest.Length;
        }

        result = key;
      }
      catch (System.Security.Cryptography.CryptographicException ex)
      {
        object[] parts = new object[]
        {
          "Failed to calculate key '", letter, "': ", PgpException.c(ex)
        };

        message = string.Concat(parts);
        throw new PgpException(1012, message);
      }

      return result;
    }

    /// <summary>
    /// Derives length bytes for the given letter as HASH(K || H || letter || session_id), then
    /// extends the result with HASH(K || H || key so far) until it is long enough. E.g. a 32-byte
    /// digest and a length of 40: the first round gives bytes 0-31, the second copies 8 bytes,
    /// filled becomes 64 and the loop stops. In FIPS mode, non-curve methods use
    /// DeriveKeyWithAgreement. HostKeyNumber must be set, and crypto failures become error 1012.
    /// </summary>
    public byte[] DeriveKey(char letter, int length)
    {
      byte[] key, exchangeHash, secretBytes;
      SshPacket hashInput;
      byte[] digest;
      int filled;
      string message;
      byte[] result;

      if (ConfigurableBase.UseFipsCompliant && !KexAlgorithms.M(NegotiatedKex))
      {
        result = DeriveKeyWithAgreement(letter, length);
      }
      else
      {
        try
        {
          key = new byte[length];

          exchangeHash = GetExchangeHash();

          secretBytes = HostKeyNumber.T();

          hashInput = new SshPacket();
          hashInput.tM(secretBytes);
          hashInput.O(exchangeHash);
          hashInput.H((byte)letter);
          hashInput.O(SessionId);

          digest = HashEngine.L(hashInput.M());
          filled = System.Math.Min(digest.Length, length);
          IoUtil.CopyArray(digest, 0, key, 0, filled);

          while (filled < key.Length)
          {
            hashInput = new SshPacket();
            hashInput.tM(secretBytes);
            hashInput.O(exchangeHash);
            hashInput.g(key, 0, filled);

            digest = HashEngine.L(hashInput.M());

            IoUtil.CopyArray(digest, 0, key, filled, System.Math.Min(length - filled, digest.Length));
            filled += digest.Length;
          }

          result = key;
        }
        catch (System.Security.Cryptography.CryptographicException ex)
        {
          object[] parts = new object[]
          {
            "Failed to calculate key '", letter, "': ", PgpException.c(ex)
          };

          message = string.Concat(parts);
          throw new PgpException(1012, message);
        }
      }

      return result;
    }

    /// <summary>
    /// Activates the outgoing cipher, MAC and compression for the negotiated names. With strict
    /// kex, the outgoing sequence restarts at 0. Crypto failures become error 1006.
    /// </summary>
    protected internal void InitializeEncryption(string cipherName, byte[] iv, byte[] key, string macName, byte[] macKey, string compression)
    {
      string[] macParts;
      string macType;
      int truncatedIndex;
      string message;

      try
      {
        // Setup encryption stuff.

        if (StrictKexNegotiated)
        {
          outSequence = 0;
        }

        // Cleared first so that CreateCipher leaves it null for modes that use no counter.
        ReceiveCipherIv = null;

        CreateCipher(cipherName, false, key, iv);

        // Block size in bytes, derived from the cipher's bit size.
        outBlockSize = (CipherEngine.bt(outCipher.L())) / 8;

        // For arcfour128 and arcfour256, the first 1536 keystream bytes are used up by processing
        // zeros; failures in that step are ignored.
        if (cipherName.Equals("arcfour128") || cipherName.Equals("arcfour256"))
        {
          try
          {
            outCipher.x(new byte[1536], 0, 1536, false);
          }
          catch (Exception)
          {
          }
        }

        if (macName.Equals("none"))
        {
          outMac = null;
          outMacLength = 0;
        }
        else
        {
          // The MAC name is split on dashes, and the first two pieces give the MAC type. When they
          // give hmacsha2, the third piece picks the size: 512 gives hmacsha512, while 256 or a
          // missing third piece gives hmacsha256.
          macParts = StringUtil.Dm(macName, "-");
          macType = StringUtil.K("", macParts, 0, 2);

          if (macType.Equals("hmacsha2"))
          {
            if (macParts.Length >= 3 && !macParts[2].Equals("256"))
              macType = "hmacsha" + macParts[2];
            else
              macType = "hmacsha256";
          }

          outEncryptThenMac = macParts[macParts.Length - 1].Equals("etm@openssh.com");
          outMac = null;
          outUmac = null;

          if (macType.StartsWith("umac", StringComparison.Ordinal))
          {
            if (ConfigurableBase.UseFipsCompliant)
            {
              throw new CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
            }

            // The length is kept in bits until the division below: 64 or 128 for UMAC, 8 times
            // outMac.Th() for HMAC, and 96 for any name containing -96, which gives 96 / 8 = 12
            // bytes.
            outMacLength = macType.StartsWith("umac64", StringComparison.Ordinal) ? 64 : 128;
            outUmac = new CipherEngine();
            outUmac.dO(macKey, outMacLength);
          }
          else
          {
            outMac = new CipherEngine();
            outMac.F(macType, macKey);
            outMacLength = 8 * outMac.Th();
          }

          // Truncated MACs are transmitted using only 12 bytes (96 bits).

          truncatedIndex = macName.IndexOf("-96", StringComparison.Ordinal);
          if (truncatedIndex > -1)
          {
            outMacLength = 96;
          }

          outMacLength /= 8;
        }

        if (compression.Equals("zlib"))
        {
          compressor = new ZlibCompressor();
          compressBuffer = new byte[65536];
        }
        else
        {
          compressor = null;
          compressBuffer = null;
        }

        compressHeaderWritten = false;
      }
      catch (System.Security.Cryptography.CryptographicException ex)
      {
        message = "Error calculating encryption keyset: " + PgpException.c(ex);
        throw new PgpException(1006, message);
      }
    }

    /// <summary>
    /// Creates the cipher for one direction; decrypt selects inCipher. AES-GCM names keep a copy of
    /// the IV. chacha20-poly1305 uses key bytes 0-31 for the cipher and 32-63 as the length key,
    /// with a value built from the sequence number. -ctr names run the block cipher in ECB mode
    /// with a copy of the IV as the counter. Other names, with -cbc removed, use CBC with the IV
    /// and no counter. The outgoing value goes to ReceiveCipherIv, the incoming one to
    /// SendCipherIv.
    /// </summary>
    protected internal void CreateCipher(string algorithm, bool decrypt, byte[] key, byte[] iv)
    {
      byte[] cipherKey;

      if (decrypt)
      {
        inCipher = new CipherEngine();
      }
      else
      {
        outCipher = new CipherEngine();
      }

      if ((algorithm.EndsWith("-gcm@openssh.com", StringComparison.Ordinal) && algorithm.StartsWith("aes", StringComparison.Ordinal)) || (algorithm.EndsWith("_GCM", StringComparison.Ordinal) && algorithm.StartsWith("AEAD_AES_", StringComparison.Ordinal)))
      {
        if (decrypt)
        {
          SendCipherIv = (byte[])iv.Clone();
          inCipher.L("aes-gcm", key, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
        }
        else
        {
          ReceiveCipherIv = (byte[])iv.Clone();
          outCipher.L("aes-gcm", key, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
        }
      }
      else if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("chacha20-poly1305@openssh.com"))
      {
        if (ConfigurableBase.UseFipsCompliant)
        {
          throw new PgpException(702, "Could not create symmetric algorithm: " + algorithm + ". Not supported in FIPS mode.");
        }

        // The chacha20-poly1305 key must be at least 64 bytes long.
        cipherKey = new byte[32];
        IoUtil.CopyArray(key, 0, cipherKey, 0, 32);

        if (decrypt)
        {
          // Built from the low 32 bits of the sequence number.
          SendCipherIv = StringUtil.qT(inSequence & 0xffffffffL);
          inCipher.L("chacha20-poly1305", cipherKey, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
          inPolyKey = StringUtil.w(key, 32, 32);
        }
        else
        {
          ReceiveCipherIv = StringUtil.qT(outSequence & 0xffffffffL);
          outCipher.L("chacha20-poly1305", cipherKey, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
          outPolyKey = StringUtil.w(key, 32, 32);
        }
      }
      else if (algorithm.EndsWith("-ctr", StringComparison.Ordinal))
      {
        // Removes -ctr and maps any name starting with aes to aes.
        algorithm = StringUtil.wt(algorithm, 0, algorithm.Length - 4);
        if (algorithm.StartsWith("aes", StringComparison.Ordinal))
        {
          algorithm = "aes";
        }

        if (decrypt)
        {
          SendCipherIv = (byte[])iv.Clone();

          try
          {
            // Creation is tried with W first and falls back to L on any exception.
            inCipher.W(algorithm, key, ConfigurableBase.EmptyBytes, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None, 1, "");
          }
          catch (Exception)
          {
            inCipher.L(algorithm, key, ConfigurableBase.EmptyBytes, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None);
          }
        }
        else
        {
          ReceiveCipherIv = (byte[])iv.Clone();

          try
          {
            outCipher.W(algorithm, key, ConfigurableBase.EmptyBytes, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None, 1, "");
          }
          catch (Exception)
          {
            outCipher.L(algorithm, key, ConfigurableBase.EmptyBytes, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None);
          }
        }
      }
      else
      {
        if (algorithm.EndsWith("-cbc", StringComparison.Ordinal))
        {
          algorithm = StringUtil.wt(algorithm, 0, algorithm.Length - 4);
        }

        if (algorithm.StartsWith("aes", StringComparison.Ordinal))
        {
          algorithm = "aes";
        }

        if (algorithm.StartsWith("arcfour", StringComparison.Ordinal))
        {
          algorithm = "arcfour";
        }

        if (decrypt)
        {
          SendCipherIv = null;

          try
          {
            inCipher.W(algorithm, key, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, 1, "");
          }
          catch (Exception)
          {
            inCipher.L(algorithm, key, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
          }
        }
        else
        {
          ReceiveCipherIv = null;

          try
          {
            outCipher.W(algorithm, key, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, 1, "");
          }
          catch (Exception)
          {
            outCipher.L(algorithm, key, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
          }
        }
      }
    }

    /// <summary>
    /// Mirror of InitializeEncryption for the incoming direction. It also sizes inMacBuffer to the
    /// MAC length and prepares a DeflateDecoder for zlib.
    /// </summary>
    protected internal void InitializeDecryption(string cipherName, byte[] iv, byte[] key, string macName, byte[] macKey, string compression)
    {
      string[] macParts;
      string macType;
      int truncatedIndex;
      string message;

      try
      {
        if (StrictKexNegotiated)
        {
          inSequence = 0;
        }

        SendCipherIv = null;

        CreateCipher(cipherName, true, key, iv);

        inBlockSize = (CipherEngine.bt(inCipher.L())) / 8;

        if (cipherName.Equals("arcfour128") || cipherName.Equals("arcfour256"))
        {
          try
          {
            inCipher.s(new byte[1536], 0, 1536, false);
          }
          catch (Exception)
          {
          }
        }

        // Decryption MAC.
        if (macName.Equals("none"))
        {
          inMac = null;
          inMacLength = 0;
        }
        else
        {
          macParts = StringUtil.Dm(macName, "-");
          macType = StringUtil.K("", macParts, 0, 2);

          if (macType.Equals("hmacsha2"))
          {
            if (macParts.Length >= 3 && !macParts[2].Equals("256"))
              macType = "hmacsha" + macParts[2];
            else
              macType = "hmacsha256";
          }

          inEncryptThenMac = macParts[macParts.Length - 1].Equals("etm@openssh.com");
          inMac = null;
          inUmac = null;

          if (macType.StartsWith("umac", StringComparison.Ordinal))
          {
            if (ConfigurableBase.UseFipsCompliant)
            {
              throw new CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
            }

            inMacLength = macType.StartsWith("umac64", StringComparison.Ordinal) ? 64 : 128;
            inUmac = new CipherEngine();
            inUmac.dO(macKey, inMacLength);
          }
          else
          {
            inMac = new CipherEngine();
            inMac.F(macType, macKey);
            inMacLength = 8 * inMac.Th();
          }

          // Truncated MACs are transmitted using only 12 bytes (96 bits).

          truncatedIndex = macName.IndexOf("-96", StringComparison.Ordinal);
          if (truncatedIndex > -1)
          {
            inMacLength = 96;
          }

          inMacLength /= 8;
        }

        inMacBuffer = new byte[inMacLength];

        if (compression.Equals("zlib"))
        {
          decompressor = new DeflateDecoder();
          decompressBuffer = new byte[65536];
        }
        else
        {
          decompressor = null;
          decompressBuffer = null;
        }

        decompressHeaderRead = false;
      }
      catch (System.Security.Cryptography.CryptographicException ex)
      {
        message = "Error calculating decryption keyset: " + PgpException.c(ex);
        throw new PgpException(1006, message);
      }
    }

    /// <summary>
    /// With a counter, builds ceil(count / counter length) counter blocks, advancing the counter
    /// once per block, runs them through the cipher and XORs the result with input. E.g. count 40
    /// with a 16-byte counter: 3 blocks, 48 keystream bytes, counter advanced by 3, 8 bytes unused.
    /// DecryptIncoming therefore passes whole blocks only. Without a counter, the input goes
    /// straight through the cipher. Output may overlap input; the return value is the number of
    /// bytes produced.
    /// </summary>
    protected internal int ApplyCipherBlock(byte[] counter, byte[] input, int inputOffset, int count, byte[] output, int outputOffset, bool decrypt)
    {
      int blocks;
      byte[] keyStream;
      int i, processed;

      if (counter != null)
      {
        blocks = (count + counter.Length - 1) / counter.Length;

        keyStream = new byte[blocks * counter.Length];

        for (i = 0; i < blocks; i++)
        {
          IoUtil.CopyArray(counter, 0, keyStream, counter.Length * i, counter.Length);
          IncrementCounter(counter);
        }

        if (decrypt)
        {
          keyStream = inCipher.s(keyStream, 0, keyStream.Length, false);
        }
        else
        {
          keyStream = outCipher.x(keyStream, 0, keyStream.Length, false);
        }

        for (i = 0; i < count; i++)
        {
          output[outputOffset + i] = (byte)(keyStream[i] ^ input[inputOffset + i]);
        }

        processed = count;
      }
      else
      {
        if (decrypt)
        {
          keyStream = inCipher.s(input, inputOffset, count, false);
        }
        else
        {
          keyStream = outCipher.x(input, inputOffset, count, false);
        }
        IoUtil.CopyArray(keyStream, 0, output, outputOffset, keyStream.Length);
        processed = keyStream.Length;
      }

      return processed;
    }

    /// <summary>
    /// Big-endian increment with carry: 00 FF FF becomes 01 00 00, and a counter of all FF wraps to
    /// all zeros.
    /// </summary>
    public static void IncrementCounter(byte[] counter)
    {
      int index = counter.Length - 1;

      while (index >= 0)
      {
        if ((counter[index] & 0xff) == 0xff)
        {
          counter[index] = 0;
        }
        else
        {
          counter[index] = (byte)(counter[index] + 1);
          break;
        }

        index--;
      }
    }

    // Returns the algorithm identifier of the identity, or zero if no identity with a private key is set.
    protected internal int GetSignatureKeyType()
    {
      // Zero when there is no identity or its KO() check fails; otherwise its Kw() type.
      int keyType;
      if (sshCertificate == null || !sshCertificate.KO())
      {
        keyType = 0;
      }
      else
      {
        keyType = sshCertificate.Kw();
      }

      return keyType;
    }

    /// <summary>
    /// Builds the public key blob from ExtractKeyParameters with publicOnly true. RSA writes the
    /// name, exponent and modulus. Edwards keys write the name chosen by CurveId 3 and the encoded
    /// key. ECDSA writes ecdsa-sha2- plus the curve name, the curve name again and the encoded
    /// point. The remaining case writes a string followed by P, Q, G and Y.
    /// </summary>
    protected internal byte[] GetPublicKeyBlob(Certificate certificate)
    {
      SshPacket blob = new SshPacket();
      object parameters = ExtractKeyParameters(certificate, true);
      RSAParameters rsaParameters;
      EcKey key;
      string curveName;
      DSAParameters dsaParameters;
      byte[] result;

      if (parameters is RSAParameters)
      {
        rsaParameters = (RSAParameters)parameters;
        blob.tL("ssh-rsa");
        blob.tM(new BigNumber(1, rsaParameters.Exponent).T());
        blob.tM(new BigNumber(1, rsaParameters.Modulus).T());
      }
      else if (parameters is EcKey)
      {
        if (((EcKey)parameters).IsEdwards())
        {
          key = (EcKey)parameters;
          blob.tL((key.CurveId == 3 ? "ssh-ed25519" : "ssh-ed448"));
          blob.tM(key.EncodedPublicKey);
        }
        else
        {
          key = (EcKey)parameters;
          curveName = CurveIds.R(key.CurveId);
          blob.tL("ecdsa-sha2-" + curveName);
          blob.tL(curveName);
          blob.tM(key.EncodePoint(false));
        }
      }
      else
      {
        // Must be DSA.
        dsaParameters = (DSAParameters)parameters;
        blob.tL("");
        blob.tM(new BigNumber(1, dsaParameters.P).T());
        blob.tM(new BigNumber(1, dsaParameters.Q).T());
        blob.tM(new BigNumber(1, dsaParameters.G).T());
        blob.tM(new BigNumber(1, dsaParameters.Y).T());
      }

      result = blob.M();
      return result;
    }

    /// <summary>
    /// Picks the identity for algorithm: sshCertificate first, then identities in order, stopping
    /// at the first whose Kw() type fits the name; x509v3 names fit only when hO() is false. A
    /// match replaces sshCertificate, so SignData later signs with it; with no match,
    /// sshCertificate stays. Plain key names and EC or Edwards identities return GetPublicKeyBlob,
    /// anything else the certificate's KT() bytes.
    /// </summary>
    protected internal byte[] GetCertificateBlob(string algorithm)
    {
      int index = 0;
      Certificate candidate = null;

      while (index < 1 + (identities == null ? 0 : identities.Count))
      {
        candidate = index == 0 ? sshCertificate : (Certificate)identities[index - 1];

        if (candidate.Kw() == 1)
        {
          // RSA

          if (algorithm.Equals("ssh-rsa") || algorithm.Equals("rsa-sha2-256") || algorithm.Equals("rsa-sha2-512"))
            break;
          if (!candidate.hO() && algorithm.Equals("x509v3-sign-rsa"))
            break;
        }
        else if (candidate.Kw() == 3)
        {
          // ECDSA

          if (algorithm.Equals("ecdsa-sha2-nistp256") || algorithm.Equals("ecdsa-sha2-nistp384") || algorithm.Equals("ecdsa-sha2-nistp521"))
            break;
        }
        else if (candidate.Kw() == 4)
        {
          // Ed25519/Ed448.

          if (algorithm.Equals("ssh-ed25519") || algorithm.Equals("ssh-ed448"))
            break;
        }
        else
        {
          // DSA.

          if (algorithm.Equals("ssh-dss"))
            break;
          if (!candidate.hO() && algorithm.Equals("x509v3-sign-dss"))
            break;
        }

        candidate = null;
        index++;
      }

      if (candidate != null)
      {
        sshCertificate = candidate;
      }

      byte[] blob;

      if (StringUtil.DP("ssh-rsa", algorithm) || StringUtil.DP("rsa-sha2-256", algorithm) || StringUtil.DP("rsa-sha2-512", algorithm) || StringUtil.DP("rsa-sha2-256-cert-v01@openssh.com", algorithm) || StringUtil.DP("rsa-sha2-512-cert-v01@openssh.com", algorithm) || StringUtil.DP("ssh-dss", algorithm) || GetSignatureKeyType() == 3 || GetSignatureKeyType() == 4)
      {
        blob = GetPublicKeyBlob(sshCertificate);
      }
      else
      {
        blob = GetCertificate().KT();
      }

      return blob;
    }

    protected internal SshChannel OpenChannel(string channelType)
    {
      SshChannel channel = OpenChannelWithArgs(channelType, null);
      return channel;
    }

    protected internal SshChannel OpenChannelWithArgs(string channelType, object[] arguments)
    {
      SshChannel channel = AllocateChannel(channelType);
      SendChannelOpen(channel, arguments);
      SshChannel result = channel;
      return result;
    }

    /// <summary>
    /// Sends CHANNEL_OPEN (type 90) with the channel type and the channel's local values, then
    /// waits for type 91 or 92. direct-tcpip and forwarded-tcpip also write four arguments, cast in
    /// the order string, int, string, int; other types ignore arguments. Throws error 1001 unless
    /// BY() is true.
    /// </summary>
    public void SendChannelOpen(SshChannel channel, object[] arguments)
    {
      string channelType;
      SshPacket request, reply;

      if (!BY())
      {
        throw new PgpException(1001, "Action impossible while not connected.");
      }

      channelType = channel.c();

      request = CreatePacket(90);
      request.tL(channelType);
      request.tg(channel.j());
      request.tg(channel.U());
      request.tg(channel.M());
      if (StringUtil.DP(channelType, "direct-tcpip") || StringUtil.DP(channelType, "forwarded-tcpip"))
      {
        request.tL((string)arguments[0]);
        request.tg((int)arguments[1]);
        request.tL((string)arguments[2]);
        request.tg((int)arguments[3]);
      }

      reply = SendAndWaitForAnyType(request, new byte[] {91, 92});

      switch (GetPacketType(reply))
      {
        case 91:
          // The channel is looked up again by the id in the reply. With ignoreInvalidPackets set
          // and an unknown id, the method returns without an error.
          channel = GetChannelForMessage(reply, false);
          if (channel == null)
          {
            break;
          }

          // Records the peer's values read from the confirmation, then runs OnChannelOpened and
          // OnChannelReady.
          channel.D(reply.H(), reply.tN(4), reply.H());
          LogInfo("Successfully opened \"" + channel.c() + "\" channel [" + channel.i() + "].");

          OnChannelOpened(channel);
          OnChannelReady(channel);

          break;

        case 92:
          channel = GetChannelForMessage(reply, false);
          if (channel == null)
          {
            break;
          }

          // On failure, the channel is removed and error 1020 is thrown.
          Channels.Remove(channel.i());

          throw new PgpException(1020, "Could not open channel.");
      }
    }

    /// <summary>
    /// Finds a free slot by probing from ChannelIndex, wrapping at GetMaxChannelCount, and throws
    /// error 1020 after a full circle. E.g. with a maximum of 4, ChannelIndex 2 and slots 2 and 3
    /// in use, it probes 2, then 3, then 0, which is free. The new channel gets maxWindowSize and
    /// maxPacketSize and is stored under its index string.
    /// </summary>
    public virtual SshChannel AllocateChannel(string channelType)
    {
      int index = ChannelIndex;

      while (SystemUtil.SyncGet(Channels, index + "") != null)
      {
        index = (index + 1) % GetMaxChannelCount();

        if (index == ChannelIndex)
        {
          throw new PgpException(1020, "No channels available.");
        }
      }

      ChannelIndex = index;

      LogInfo("Attempting to open \"" + channelType + "\" channel [" + index + "].");

      SshChannel channel = CreateChannelObject(this, channelType, index + "");
      channel.U(index, maxWindowSize, maxPacketSize);
      SystemUtil.SyncSet(Channels, index + "", channel);

      SshChannel result = channel;
      return result;
    }

    /// <summary>
    /// Handles a CHANNEL_OPEN from the peer. It takes a free slot the same way AllocateChannel
    /// does, reads the type, sender id, window and packet size, passes the remaining bytes to
    /// ApproveChannelOpen, then answers with type 91 or 92. ChannelIndex moves to the slot even
    /// when the open is refused.
    /// </summary>
    protected internal virtual void HandleChannelOpen(SshPacket packet)
    {
      int index = ChannelIndex;

      while (SystemUtil.SyncGet(Channels, index + "") != null)
      {
        index = (index + 1) % GetMaxChannelCount();

        if (index == ChannelIndex)
        {
          throw new PgpException(1020, "No channels available.");
        }
      }

      ChannelIndex = index;

      string channelType = packet.w();
      int senderChannel = packet.H();
      long initialWindow = packet.H();
      int maximumPacket = packet.H();

      byte[] extraData = packet.j(packet.D(), packet.g() - packet.D());

      bool[] accepted = new bool[1];
      ApproveChannelOpen(index + "", channelType, extraData, accepted);
      if (!accepted[0])
      {
        // A refusal uses reason code 2 and a fixed message.
        packet = CreatePacket(92);

        packet.tg(senderChannel);
        packet.tg((int)2);
        packet.tL("Connection denied by software.");
        packet.tL("");
      }
      else
      {
        SshChannel channel = CreateChannelObject(this, channelType, index + "");
        // Accepted channels advertise a fixed local window of 1048576 and packet size of 16384,
        // not maxWindowSize and maxPacketSize.
        channel.U(ChannelIndex, 1048576, 16384);
        channel.D(senderChannel, initialWindow, maximumPacket);
        SystemUtil.SyncSet(Channels, index + "", channel);

        packet = CreatePacket(91);

        packet.tg(channel.D());
        packet.tg(channel.j());
        packet.tg(channel.U());
        packet.tg(channel.M());

        // OnChannelOpened runs before the confirmation is sent.
        OnChannelOpened(channel);
      }
      SendPacket(packet);
    }

    protected internal virtual SshChannel CreateChannelObject(SshSession session, string channelType, string channelId)
    {
      SshChannel channel = new SshChannel(session, channelType, channelId ?? "");
      return channel;
    }

    protected internal SshChannel GetChannel(string channelId)
    {
      SshChannel channel;

      if (!(Channels.ContainsKey(channelId)))
      {
        throw new PgpException(1021, "Invalid channel id.");
      }

      channel = (SshChannel)SystemUtil.SyncGet(Channels, channelId);

      return channel;
    }

    protected internal SshChannel GetChannelForMessage(SshPacket packet, bool consumesWindow)
    {
      // Takes packet.H() as the channel id and looks it up. An unknown id returns null when
      // ignoreInvalidPackets is set and throws error 1023 otherwise. With consumesWindow,
      // channel.K is given packet.g(), and once channel.U() is 0 or less a window adjust is sent,
      // unless a forced re-key is pending, the transport is not ready or the channel's AcceptData
      // value is false. ProcessMessage sends any adjust skipped this way after NEWKEYS.
      string channelId = (packet.H() + "");
      SshChannel channel;
      int size;

      if (!Channels.ContainsKey(channelId))
      {
        if (ignoreInvalidPackets)
        {
          return null;
        }
        string message = "Received channel message with an invalid channel id.";
        throw new PgpException(1023, message);
      }

      channel = (SshChannel)SystemUtil.SyncGet(Channels, channelId);

      if (consumesWindow)
      {
        size = packet.g();

        channel.K(size);

        if (channel.U() <= 0)
        {
          if (!ForceRekey && IsTransportReady() && channel.Rx())
            SendWindowAdjust(channel);
        }
      }

      return channel;
    }

    protected internal void SendWindowAdjust(SshChannel channel)
    {
      // Refills the window up to maxWindowSize: e.g. with channel.U() at 0 and the default
      // setting, the increment is 1048576.
      int increment = maxWindowSize - channel.U();
      SshPacket packet = CreatePacket(93);

      packet.tg(channel.D());
      packet.tg(increment);

      SendPacket(packet);

      channel.w(increment);
    }

    public void DisposeChannel(SshChannel channel)
    {
      // With sendEofBeforeClose set, channel.RE() runs before channel.RL().
      if (sendEofBeforeClose)
      {
        channel.RE();
      }

      channel.RL();
    }

    protected internal void RequestService(string service)
    {
      LogInfo("Requesting service: \"" + service + "\".");

      SshPacket packet = CreatePacket(5);
      packet.tL(service);

      // Waits for SERVICE_ACCEPT (type 6); other packets arriving in the meantime go to
      // ProcessMessage.
      SendAndWaitForType(packet, 6);

      LogInfo("Service request \"" + service + "\" accepted.");
    }

    private string Negotiate(string[] localList, string[] remoteList, string description)
    {
      // ChooseAlgorithm returns null when there is no common entry; the error then lists the
      // peer's algorithms.
      string selected = ChooseAlgorithm(localList, remoteList);
      string message, result;

      if (selected == null)
      {
        message = "Could not negotiate " + description + " algorithm. Remote host supports the following algorithms: \"" + StringUtil.Dg(remoteList, ",") + "\".";
        throw new PgpException(1003, message);
      }

      LogInfo("Selected " + description + " algorithm: \"" + selected + "\".");

      result = selected;

      return result;
    }

    /// <summary>
    /// Returns the first candidate, in candidate order, that StringUtil.DP matches against any
    /// pattern, or null if none does.
    /// </summary>
    protected internal static string FirstMatchingPattern(string[] candidates, string[] patterns)
    {
      int i = 0;

      while (i < candidates.Length)
      {
        int j = 0;

        while (j < patterns.Length)
        {
          if (StringUtil.DP(candidates[i], patterns[j]))
            return candidates[i];

          j++;
        }

        i++;
      }

      return null;
    }

    public static int GetPacketType(SshPacket packet)
    {
      // packet.D(0) is the value that every switch in this class treats as the message number.
      int type = packet.D(0);
      return type;
    }

    /// <summary>
    /// Adds the increment with channel.j and sends data buffered in the channel. Then, when
    /// channel.Ra() is positive and GetTimeout() is 0, it clears the 1 flag and calls
    /// OnChannelReady if channel.Rs() holds.
    /// </summary>
    protected internal virtual void OnChannelWindowAdjust(SshChannel channel, int increment)
    {
      channel.j(increment);

      FlushChannelBuffer(channel);

      if (channel.Ra() > 0L && GetTimeout() == 0)
      {
        channel.T(channel.Ro() & ~1);

        if (channel.Rs())
        {
          OnChannelReady(channel);
        }
      }
    }

    private void FlushChannelBuffer(SshChannel channel)
    {
      int sent = 0;
      int chunk;

      // Sends chunks from channel.K() for as long as channel.g gives a positive size; channel.v
      // then receives the total sent.
      while (sent <= channel.E() && (chunk = channel.g(channel.E() - sent, maxPacketSize)) > 0)
      {
        SendChannelData(channel, channel.K(), sent, chunk);
        sent += chunk;
      }

      if (sent > 0)
      {
        channel.v(sent);
      }
    }

    /// <summary>
    /// Sends the bytes kept from a write that would have blocked. Non-blocking: the buffer is
    /// emptied first and SendRawPacket puts back any part it could not send; a repeated would-block
    /// becomes error 1130. Blocking: Ar sends everything, and the buffer is reset only after it
    /// returns.
    /// </summary>
    private void FlushPendingOutput(bool nonBlocking)
    {
      if (pendingOutput.GetLength() > 0)
      {
        if (nonBlocking)
        {
          byte[] pending;

          try
          {
            pending = pendingOutput.ToArray();
            pendingOutput.Reset();

            SendRawPacket(pending, pending.Length);
          }
          catch (PgpException ex)
          {
            if (ex.w() == 135)
            {
              throw new PgpException(1130, "operation would block");
            }
            throw;
          }
        }
        else
        {
          Ar(pendingOutput.ToArray(), 1);
          pendingOutput.Reset();
        }
      }
    }

    /// <summary>
    /// Flushes pending output first, and leaves all flags unchanged if the flush still blocks.
    /// Otherwise, reason 1 clears the 4 flag (socket would block) and reason 2 clears the 2 flag
    /// (key exchange) on every channel, and each channel for which Rs() holds gets OnChannelReady.
    /// </summary>
    internal void ClearChannelFlags(int reason)
    {
      IEnumerator keys;
      SshChannel channel;

      try
      {
        FlushPendingOutput(true);
      }
      catch (PgpException ex)
      {
        if (ex.w() == 135)
        {
          return;
        }
        throw;
      }

      keys = SystemUtil.GetDictionaryEnumerator(Channels);

      while (keys.MoveNext())
      {
        channel = (SshChannel)SystemUtil.SyncGet(Channels, keys.Current);

        if (reason == 1)
        {
          channel.T(channel.Ro() & ~4);
        }
        else if (reason == 2)
        {
          channel.T(channel.Ro() & ~2);
        }

        if (channel.Rs())
        {
          OnChannelReady(channel);
        }
      }
    }

    /// <summary>
    /// Process current packet.
    /// </summary>
    /// <returns>
    /// Whether the packet was handled; when false it is handed over to the waiter
    /// for packets.
    /// </returns>
    protected internal virtual bool ProcessMessage(SshPacket packet)
    {
      SshChannel channel = null;
      // Any received packet pushes the next keep-alive back and resets the count of unanswered
      // keep-alives.
      NextKeepAliveTime = IoUtil.GetUnixMillis() + GetKeepAliveInterval() * 1000;
      KeepAliveCount = 0;

      // During a re-key started by the byte threshold, only KEXINIT is handled. It clears
      // ForceRekey and sets state 0, so case 20 reads the peer's lists without sending a second
      // KEXINIT. Every other packet is declined and queued, and ProcessQueuedPackets runs it after
      // NEWKEYS.
      if (ForceRekey && GetPacketType(packet) == 20)
      {
        SessionState = 0;
        ForceRekey = false;
      }
      else if (ForceRekey)
      {
        return false;
      }

      switch (GetPacketType(packet))
      {
        case 20:
          // A KEXINIT in state 4 is a re-key started by the peer, so the local KEXINIT goes out
          // first. In any state other than 0 and 4 it is protocol error 13003.
          if (SessionState == 4)
          {
            LogInfo("Server requested renegotiation of SSH session keys. Beginning key exchange.");
            SendKexInit();
          }
          else if (SessionState != 0)
          {
            throw new PgpException(13003, "Received unexpected message SSH_MSG_KEXINIT during kex exchange.");
          }

          ReadRemoteAlgorithms(packet);
          SessionState = 1;
          break;

        case 21:
          {
            // NEWKEYS is valid only in state 3.
            if (SessionState != 3)
            {
              throw new PgpException(13003, "Received unexpected message SSH_MSG_NEWKEYS.");
            }

            OnNewKeysReceived();
            if (ReExchangeOnDemand)
            {
              OnRekeyComplete();
            }

            LogInfo("Key exchange complete.");

            if (ChannelOpenAllowed && ServerCompression.Equals("zlib@openssh.com"))
            {
              ResetCompressionStreams();
            }

            KexCount++;
            // Back to state 4: the byte count is zeroed, the 2 flag is cleared, windows left empty
            // while the re-key blocked adjusts are refilled, and then the queued packets are
            // processed.
            SessionState = 4;
            bytesSinceRekey = 0L;
            ClearChannelFlags(2);

            IEnumerator openChannels = SystemUtil.GetCollectionEnumerator(Channels.Values);
            while (openChannels.MoveNext())
            {
              SshChannel open = (SshChannel)openChannels.Current;
              if (open.U() <= 0)
              {
                SendWindowAdjust(open);
              }
            }

            ProcessQueuedPackets();
            break;
          }

        case 1:
          {
            // Reads the reason and description, skips the trailing string, then calls N(false,
            // false).
            int reasonCode = packet.H();
            string description = packet.w();
            packet.w();
            LogInfo("Disconnected: [" + reasonCode + "] " + description);
            N(false, false);
            break;
          }

        case 2:
        case 4:
          // During the first strict key exchange, IGNORE (2) and DEBUG (4) are fatal. With U()
          // false, the connection is also dropped via N(false, false); error 1024 is thrown either
          // way.
          if (StrictKexNegotiated && KexCount == 0 && SessionState != 4)
          {
            if (!U())
            {
              LogNotice("Received unexpected message SSH_MSG_IGNORE during key exchange, disconnecting the connection.");
              N(false, false);
            }

            throw new PgpException(1024, "Received unexpected message SSH_MSG_IGNORE.");
          }

          break;

        case 7:
          {
            // EXT_INFO is accepted only in state 4, and of its name/value pairs only
            // server-sig-algs is kept.
            if (SessionState != 4)
            {
              throw new PgpException(13003, "Received unexpected message SSH_MSG_EXT_INFO.");
            }
            int extensionCount = packet.H();
            int i = 0;
            while (i < extensionCount)
            {
              string extensionName = packet.w();
              string extensionValue = packet.w();
              if (extensionName.Equals("server-sig-algs"))
              {
                ServerSigAlgorithms = extensionValue;
                if (logLevel >= 2)
                {
                  string[] algorithms = StringUtil.g(ServerSigAlgorithms, ",", true);

                  LogMessage(2, "Reading remote enabled public key signature algorithms: \r\n" + "        " + StringUtil.Dg(algorithms, ",\r\n        "));
                }
              }

              i++;
            }
            break;
          }

        case 94:
          // Channel data that arrives before state 4 is declined and queued.
          if (SessionState != 4)
          {
            return false;
          }

          channel = GetChannelForMessage(packet, true);
          if (channel != null)
          {
            if (channel.R() > 0)
            {
              channel.U(IoUtil.GetUnixMillis() + channel.R() * TickScale);
            }

            // Routing order: a positive channel.y() goes to channel.s; a positive
            // MaxChannelDataLength (Q) or a non-empty ChannelDataEOL (x) goes to channel.L;
            // channel.lcf goes to YGq; everything else goes to HandleChannelData.
            if (channel.y() > 0)
            {
              channel.s(packet.R());
            }
            else if (channel.Q() > 0 || (channel.x().Length > 0))
            {
              channel.L(packet.R());
            }
            else if (channel.lcf)
            {
              channel.YGq(packet);
            }
            else
            {
              HandleChannelData(channel, packet);
            }
          }

          break;

        case 93:
          channel = GetChannelForMessage(packet, false);
          if (channel != null)
          {
            OnChannelWindowAdjust(channel, packet.H());
          }

          break;

        case 98:
          {
            channel = GetChannelForMessage(packet, true);
            if (channel == null)
            {
              break;
            }

            string requestType = packet.w();
            bool wantReply = packet.N();

            bool[] success = new bool[] {false};

            bool isKeepAlive = StringUtil.DP(requestType, "keepalive@openssh.com");

            if (puttyCompatible && StringUtil.DP(requestType, "winadj@putty.projects.tartarus.org"))
            {
              rekeyThreshold = 0;
            }
            else if (isKeepAlive)
            {
              success[0] = true;
            }
            else
            {
              HandleChannelRequest(channel, requestType, packet, success);
            }
            // The reply, type 99 on success and 100 otherwise, is sent through channel.RR before
            // HandleWantReply runs.
            if (wantReply)
            {
              SshPacket reply = null;
              if (success[0])
              {
                reply = CreatePacket(99);
              }
              else
              {
                reply = CreatePacket(100);
              }
              reply.tg(channel.D());
              channel.RR(reply);
            }

            if (success[0] && !isKeepAlive)
            {
              HandleWantReply(channel, requestType, packet);
            }
            break;
          }

        // Type 95 consumes window and is passed to OnChannelRequest.
        case 95:
          channel = GetChannelForMessage(packet, true);
          if (channel != null)
          {
            OnChannelRequest(channel, packet);
          }
          break;

        case 96:
          channel = GetChannelForMessage(packet, false);
          if (channel == null)
          {
            break;
          }

          LogInfo("Reached end of data channel [" + channel.i() + "].");

          OnChannelEndOfData(channel);

          break;

        case 97:
          channel = GetChannelForMessage(packet, false);
          if (channel == null)
          {
            break;
          }

          // The channel is disposed, removed under the key channel.j(), logged and reported
          // through OnChannelClosed.
          DisposeChannel(channel);
          Channels.Remove(channel.j() + "");

          LogInfo("SSH channel [" + channel.i() + "] closed.");

          OnChannelClosed(channel);

          break;

        case 90:
          // Incoming opens are declined, and therefore queued, until ChannelOpenAllowed is set.
          if (!ChannelOpenAllowed)
          {
            return false;
          }

          HandleChannelOpen(packet);

          try
          {
            // ChannelIndex now names the slot HandleChannelOpen used. A refused open stored no
            // channel there, so GetChannel throws 1021, which is only reported, and OnChannelReady
            // is skipped. For accepted channels, a DefaultChannelIdleTimeout above 0 is applied.
            channel = GetChannel(ChannelIndex + "");

            if (GetDefaultChannelIdleTimeout() > 0)
            {
              channel.R(GetDefaultChannelIdleTimeout());
              channel.U(IoUtil.GetUnixMillis() + channel.R() * TickScale);
            }
          }
          catch (PgpException ex)
          {
            ReportError(ex);
          }

          if (channel != null)
          {
            OnChannelReady(channel);
          }

          break;

        case 80:
          {
            int start = packet.D();
            string requestName = packet.w();
            bool replyWanted = packet.N();
            if (StringUtil.DP(requestName, "keepalive@openssh.com"))
            {
              if (replyWanted)
              {
                SshPacket reply = CreatePacket(82);
                SendPacket(reply);
              }
            }
            else
            {
              packet.s(start);
              return false;
            }

            break;
          }

        default:
          return false;
      }

      return true;
    }

    /// <summary>
    /// Runs queued packets through ProcessMessage in order, removing each one. It stops at the
    /// first packet ProcessMessage declines, unless that packet is type 82.
    /// </summary>
    private void ProcessQueuedPackets()
    {
      SshPacket packet;

      lock (SyncRoot)
      {
        while (incomingPackets.Count > 0)
        {
          try
          {
            packet = (SshPacket)incomingPackets[0];

            if (!(ProcessMessage(packet) || GetPacketType(packet) == 82))
              return;
          }
          finally
          {
            incomingPackets.RemoveAt(0);
          }
        }
      }
    }

    /// <summary>
    /// Starts new compression streams in both directions, replays the input saved in pendingInput
    /// through ProcessIncomingData, then calls eh(true).
    /// </summary>
    protected internal void ResetCompressionStreams()
    {
      decompressor = new DeflateDecoder();
      decompressBuffer = new byte[65536];
      decompressHeaderRead = false;

      compressor = new ZlibCompressor();
      compressBuffer = new byte[65536];
      compressHeaderWritten = false;

      if (pendingInput.GetLength() > 0)
      {
        ProcessIncomingData(pendingInput.ToArray(), false);
        pendingInput.Reset();
      }

      eh(true);
    }

    /// <summary>
    /// Processes the 4-byte length field at offset with a new chacha20 cipher keyed by the poly key
    /// of the chosen direction and the given nonce. When output is given, the result is written
    /// there and 0 is returned; otherwise it is read back as an int via StringUtil.L, which is how
    /// the receive path gets the length.
    /// </summary>
    private int CryptPacketLength(byte[] data, int offset, byte[] nonce, byte[] output, int outputOffset, bool incoming)
    {
      if (ConfigurableBase.UseFipsCompliant)
      {
        throw new PgpException("Chacha is not supported in FIPS compliance mode.");
      }

      byte[] lengthBytes;
      CipherEngine cipher;
      int length;

      lengthBytes = StringUtil.w(data, offset, 4);

      cipher = new CipherEngine();
      cipher.L("chacha20", incoming ? inPolyKey : outPolyKey, nonce, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
      lengthBytes = cipher.x(lengthBytes, 0, 4, true);

      if (output != null)
      {
        IoUtil.CopyArray(lengthBytes, 0, output, outputOffset, 4);
        length = 0;
      }
      else
      {
        length = StringUtil.L(lengthBytes, 0, 4);
      }

      return length;
    }

    /// <summary>
    /// Appends to inBuffer at inRead; a copy that does not fit surfaces as error 1015.
    /// </summary>
    private void AppendIncoming(byte[] data, int offset, int count)
    {
      try
      {
        IoUtil.CopyArray(data, offset, inBuffer, inRead, count);
      }
      catch (Exception ex)
      {
        string message = "Packet processing failed: " + PgpException.c(ex);
        throw new PgpException(ex, 1015, message);
      }

      inRead += count;
    }

    private void DecryptIncoming()
    {
      byte[] lengthBytes, decrypted;
      string message;
      int count;

      // AEAD input is processed only once the whole packet, tag included, is buffered. When
      // inCipher.L() is 15 the body must be a multiple of 16, and any failure here is reported as
      // error 1015. The length bytes go to inCipher.y with the nonce first, and the nonce is
      // incremented afterwards.
      if (IsIncomingAead())
      {
        // AEAD: decrypt once the whole packet has arrived.
        if (inRead >= inPacketLength)
        {
          try
          {
            if (inCipher.L() == 15 && (inPacketLength - 4 - 16) % 16 != 0)
              throw new PgpException(1014, "Invalid packet.");

            lengthBytes = new byte[4];
            IoUtil.CopyArray(inBuffer, 0, lengthBytes, 0, lengthBytes.Length);
            inCipher.y(SendCipherIv, 16, lengthBytes, true);

            decrypted = inCipher.E(inBuffer, 4, inRead - inDecrypted - 4, true);
            IoUtil.CopyArray(decrypted, 0, inBuffer, inDecrypted + 4, decrypted.Length);

            IncrementCounter(SendCipherIv);
            inDecrypted += decrypted.Length;
          }
          catch (Exception ex)
          {
            message = "Packet decryption failed: " + PgpException.c(ex);
            throw new PgpException(1015, message);
          }
        }
      }
      else
      {
        // Decrypt whole blocks as they arrive.
        if (inCipher != null && !inCipher.U())
        {
          // round to block boundaries
          count = (inRead - inDecrypted) / inBlockSize * inBlockSize;

          // Non-AEAD input is decrypted in whole blocks, and only when inCipher.U() is false. E.g.
          // block size 16, inRead 37 and inDecrypted 16 give (37 - 16) / 16 * 16 = 16 bytes,
          // leaving 5 for the next call.
          if (count > 0)
          {
            try
            {
              inDecrypted += ApplyCipherBlock(SendCipherIv, inBuffer, inDecrypted, count, inBuffer, inDecrypted, true);
            }
            catch (Exception ex)
            {
              message = "Packet decryption failed: " + PgpException.c(ex);
              throw new PgpException(1015, message);
            }
          }
        }
      }
    }

    /// <summary>
    /// Feeds raw socket bytes into the receive state machine. A call may hold part of a packet or
    /// several packets, and the state carries over between calls. Each finished packet is
    /// MAC-checked, decompressed, and either handled by ProcessMessage or queued. Errors are passed
    /// to SetError instead of being thrown, and nothing is processed while GQ() is true.
    /// </summary>
    public override void ProcessIncomingData(byte[] data, bool flag)
    {
      try
      {
        int remaining, offset, count;
        string message;

        if (logDebug)
        {
          LogDebug("Received " + data.Length + " bytes:\r\n" + FormatHex(data));
          LogDebug("Parameters:\r\n  SingleLineMode:  " + GQ() + "\r\n  ProcessState:    " + inState + "\r\n  InRead:          " + inRead + "\r\n  InDecrypted:     " + inDecrypted + "\r\n  InPacketLength:  " + inPacketLength + "\r\n  BlockSize:       " + inBlockSize + "\r\n  InMacLength:     " + inMacLength + "\r\n  InMacIndex:      " + inMacIndex + "\r\n");
        }

        if (GQ())
        {
          return;
        }

        remaining = data.Length;
        offset = 0;

        while (remaining > 0)
        {
          if (inState == 0)
          {
            // A new packet: the counters are zeroed. Under encrypt-then-MAC the MAC starts with
            // the sequence number, and the clear length field is read in state 4.
            inPacketLength = inRead = inDecrypted = inMacIndex = 0;

            if (inEncryptThenMac)
            {
              if (inMac != null)
              {
                inMac.g();
                inMac.j(StringUtil.qw(inSequence), false);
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
            // Encrypt-then-MAC: the length field is sent in clear text.
            count = System.Math.Min(4 - inRead, remaining);
            if (inUmac != null)
            {
              inUmac.L(data, offset, count);
              IoUtil.CopyArray(data, offset, inBuffer, inRead, count);
            }
            else if (inMac != null)
            {
              inMac.R(data, offset, count, false);
              IoUtil.CopyArray(data, offset, inBuffer, inRead, count);
            }

            // These bytes need no decryption, so inDecrypted advances with inRead.
            inRead += count;
            inDecrypted += count;
            remaining -= count;
            offset += count;

            if (inRead < 4)
            {
              continue;
            }

            // inPacketLength includes the 4 length bytes, and the packet gets a new buffer of
            // exactly that size.
            inPacketLength = CheckPacketLengthField(StringUtil.Dk(inBuffer, 0)) + 4;

            if (logDebug)
            {
              LogDebug("ETM Header Read(" + inRead + ") bytes, Packet Length: " + inPacketLength);
            }

            byte[] packetBuffer = new byte[inPacketLength];
            IoUtil.CopyArray(inBuffer, 0, packetBuffer, 0, 4);
            inBuffer = packetBuffer;

            inState = 2;
          }

          if (inState == 1)
          {
            if (IsIncomingAead())
            {
              // The length field is read as a whole; the body is decrypted once complete.

              count = System.Math.Min(remaining, 4 - inRead);
              AppendIncoming(data, offset, count);

              offset += count;
              remaining -= count;

              if (inRead < 4)
              {
                continue;
              }

              // When inCipher.L() is 16 the length is decrypted with CryptPacketLength; otherwise
              // it is read as it stands. Then 4 and the 16-byte tag are added.
              if (inCipher.L() == 16)
                inPacketLength = 4 + CheckPacketLengthField(CryptPacketLength(inBuffer, 0, SendCipherIv, null, 0, true)) + 16;
              else
                inPacketLength = 4 + CheckPacketLengthField(StringUtil.L(inBuffer, 0, 4)) + 16;
            }
            else
            {
              // Packet length is encrypted, must be decrypted with the first block.

              count = System.Math.Min(remaining, inBlockSize - inRead);
              // The first block holds the encrypted length, so a whole block is read before the
              // length is known. E.g. a block of 16 and a length field of 28 give inPacketLength
              // 32.
              AppendIncoming(data, offset, count);

              offset += count;
              remaining -= count;

              if (inRead < inBlockSize)
              {
                continue;
              }

              if (inCipher != null)
              {
                DecryptIncoming();
              }

              inPacketLength = CheckPacketLengthField(StringUtil.Dk(inBuffer, 0)) + 4;
            }

            if (logDebug)
            {
              LogDebug("Header Read(" + inRead + ") bytes, Decrypted(" + inDecrypted + ") bytes:\r\n" + FormatHex(inBuffer, 0, inRead) + "\r\nPacket Length: " + inPacketLength);
            }

            // Grows the buffer while keeping the bytes read so far.
            if (inPacketLength > inBuffer.Length)
            {
              byte[] grown = new byte[inPacketLength];
              IoUtil.CopyArray(inBuffer, 0, grown, 0, inRead);
              inBuffer = grown;
            }

            inState = 2;
          }

          if (inState == 2)
          {
            count = System.Math.Min(remaining, inPacketLength - inRead);

            // Encrypt-then-MAC feeds the received ciphertext to the MAC before DecryptIncoming
            // runs.
            if (inEncryptThenMac)
            {
              if (inUmac != null)
              {
                inUmac.L(data, offset, count);
              }
              else if (inMac != null)
              {
                inMac.R(data, offset, count, false);
              }
            }

            AppendIncoming(data, offset, count);

            if (inCipher != null)
            {
              DecryptIncoming();
            }

            offset += count;
            remaining -= count;

            if (logDebug)
            {
              LogDebug("Body Read(" + inRead + ") bytes, Decrypted(" + inDecrypted + ") bytes:\r\n" + FormatHex(inBuffer, 0, inRead));
            }

            if (inRead < inPacketLength)
            {
              continue;
            }

            inState = 3;
          }

          // The MAC follows the packet and may span several calls; an inMacLength of 0 goes
          // straight on to dispatch.
          if (inMacLength > 0)
          {
            // read the transmitted MAC.

            count = System.Math.Min(remaining, inMacLength - inMacIndex);
            IoUtil.CopyArray(data, offset, inMacBuffer, inMacIndex, count);
            inMacIndex += count;
            offset += count;
            remaining -= count;
          }

          if (inMacIndex < inMacLength)
          {
            continue;
          }

          // UMAC covers the plain packet, unless encrypt-then-MAC has already fed it, and takes a
          // value built from the sequence number; a mismatch is error 1015.
          if (inUmac != null)
          {
            if (!inEncryptThenMac)
            {
              inUmac.L(inBuffer, 0, inPacketLength);
            }

            inUmac.bR(StringUtil.qT(inSequence));

            byte[] umac = inUmac.Tn();

            if (!ByteBuffer.ContentEquals(umac, inMacBuffer))
            {
              message = "SSH packet verification failed: UMAC mismatch (sequence number " + inSequence + ").";
              throw new PgpException(1015, message);
            }
          }
          else if (inMac != null)
          {
            // Without encrypt-then-MAC, the HMAC covers the sequence number plus the plain packet.
            // Only the first inMacLength bytes are compared, e.g. 12 for a -96 MAC.
            if (!inEncryptThenMac)
            {
              inMac.g();
              inMac.j(StringUtil.qw(inSequence), false);
              inMac.R(inBuffer, 0, inPacketLength, false);
            }

            inMac.j(ConfigurableBase.EmptyBytes, true);
            byte[] mac = inMac.TT();
            for (int i = 0; i < inMacLength; i++)
            {
              if (mac[i] != inMacBuffer[i])
              {
                message = "SSH packet verification failed: HMAC mismatch (sequence number " + inSequence + ").";
                throw new PgpException(1015, message);
              }
            }
          }
          // Incremented once per packet after verification, whether or not a MAC is in use.
          inSequence++;

          // The payload runs from offset 5 up to the padding and, for AEAD, the 16-byte tag. E.g.
          // inPacketLength 32 with padding byte 6 and no AEAD gives 32 - 5 - 6 = 21 bytes.
          byte[] payload = StringUtil.w(inBuffer, 5, inPacketLength - 5 - (inBuffer[4] & 0xff) - (IsIncomingAead() ? 16 : 0));

          int payloadOffset = 0;

          if (decompressor != null)
          {
            // The peer's stream header is checked once per stream: method 8, window field at most
            // 7, no dictionary flag, and cmf * 256 + flags divisible by 31. A failed check is
            // error 1016.
            if (!decompressHeaderRead)
            {
              message = null;

              int cmf = payload[payloadOffset++] & 0xff;
              int flags = payload[payloadOffset++] & 0xff;
              if (((cmf & 0x0F) != 8))
              {
                message = "Unsupported compression algorithm, or stream is not in zlib format.";
              }
              else if ((cmf >> 4) > 7)
              {
                message = "Unsupported LZ77 window size.";
              }
              else if ((flags & 0x20) == 0x20)
              {
                message = "Dictionaries are not supported.";
              }
              else if (((cmf << 8) + flags) % 31 != 0)
              {
                message = "FCHECK value is incorrect.";
              }

              if (message != null)
              {
                throw new PgpException(1016, message);
              }

              decompressHeaderRead = true;
            }

            // Inflates into decompressBuffer, growing it by 65536 bytes whenever it is full, until
            // decompressor.D() is 0.
            decompressor.a(payload, payloadOffset, payload.Length - payloadOffset);

            int produced = 0;
            do
            {
              if (decompressBuffer.Length == produced)
              {
                byte[] grown = new byte[produced + 65536];
                IoUtil.CopyArray(decompressBuffer, 0, grown, 0, produced);
                decompressBuffer = grown;
              }

              produced += decompressor.M(decompressBuffer, produced, decompressBuffer.Length - produced);
            } while (decompressor.D() > 0);

            payload = StringUtil.w(decompressBuffer, 0, produced);
          }

          // The state goes back to 0 before dispatch, so the next bytes start a new packet.
          inState = 0;

          SshPacket packet = new SshPacket(payload);
          packet.O();

          LogPacket(packet, false);

          if (!ProcessMessage(packet))
          {
            incomingPackets.Add(packet);
          }
          // Wakes threads that wait on SyncRoot for a queued packet.
          SystemUtil.PulseAll(SyncRoot);

          if (incomingPackets.Count > 0 && ServerCompression.Equals("zlib@openssh.com") && GetPacketType(packet) == 52)
          {
            if (remaining > 0)
            {
              // Keep the remaining data until compression is switched on.
              pendingInput.AppendRange(data, offset, data.Length);
            }
            eh(false);
            return;
          }

          if (SessionState == 4)
          {
            bytesSinceRekey += inPacketLength;

            // Starts a re-key once the bytes counted since the last NEWKEYS reach rekeyThreshold,
            // unless a re-key is already forced or a send is in progress.
            if (bytesSinceRekey >= rekeyThreshold && rekeyThreshold > 0L && !ForceRekey && !sending)
            {
              ForceRekey = true;
              SessionState = 4;

              LogInfo("Key renegotiation threshold exceeded. Beginning key renegotiation.");
              SendKexInit();
            }
          }
        }
      }
      catch (Exception ex)
      {
        SetError(ex is PgpException ? (PgpException)ex : new PgpException(ex));
      }
    }

    private int CheckPacketLengthField(int length)
    {
      // Accepted lengths run from 5 to max(maxWindowSize, maxPacketSize, 1048576) + 65536, which
      // with the defaults is 1048576 + 65536 = 1114112. Any other length is error 1015.
      long limit = System.Math.Max(System.Math.Max(maxWindowSize, maxPacketSize), 1048576) + 65536L;
      if (length < 5 || length > limit)
      {
        throw new PgpException(1015, "Invalid SSH packet length: " + length + ".");
      }

      return length;
    }

    private bool IsOutgoingAead()
    {
      // AEAD is decided by the cipher object's P() flag, not by the cipher name.
      bool aead = (outCipher != null && outCipher.P());
      return aead;
    }

    private bool IsIncomingAead()
    {
      bool aead = (inCipher != null && inCipher.P());
      return aead;
    }

    private bool IsAeadCipher(string cipherName)
    {
      // Name test used during negotiation and key derivation, before any cipher objects exist.
      bool aead = cipherName.Equals("aes128-gcm@openssh.com") || cipherName.Equals("aes256-gcm@openssh.com") || cipherName.Equals("chacha20-poly1305@openssh.com");
      return aead;
    }

    /// <summary>
    /// Returns a copy of data for logging, with secret bytes overwritten by the value 42. For type
    /// 50 with the password method, the password bytes are replaced. For other methods, or when
    /// reader.L() is 0 after the two leading strings, the original array is returned. For types 31
    /// and 33, the first field after the type is replaced.
    /// </summary>
    private byte[] MaskSensitiveData(byte[] data, int offset)
    {
      byte[] masked = new byte[data.Length];
      IoUtil.CopyArray(data, 0, masked, 0, masked.Length);
      SshPacket reader = new SshPacket(masked);
      reader.tx(offset);

      byte type = reader.O();

      if (type == 50)
      {
        // Found possible USERAUTH_REQUEST, look for "password".
        reader.w();
        reader.w();

        if (reader.L() == 0)
        {
          return data;
        }

        string method = reader.w();
        if (!method.Equals("password"))
        {
          return data;
        }

        // Skips the flag between the method name and the password.
        reader.N();

        int passwordLength = reader.H();
        for (int i = 0; i < passwordLength; i++)
        {
          // Found password, filter.
          masked[reader.D() + i] = 42;
        }
      }
      else if (type == 31 || type == 33)
      {
        // Host key in the key exchange reply, filter.
        int keyLength = reader.H();
        for (int i = 0; i < keyLength; i++)
        {
          masked[reader.D() + i] = 42;
        }
      }

      return masked;
    }

    private void LogPacket(SshPacket packet, bool outgoing)
    {
      if (logLevel > 1)
      {
        lG(logLevel, DescribePacket(packet, outgoing, (logLevel == 3)), "Info");
      }
    }

    private void LogAlgorithms(bool local, string[] kexList, string[] hostKeyList, string[] cipherList, string[] macList, string[] compressionList)
    {
      string text;
      string[] signatureList;

      if (logLevel >= 2)
      {
        text = local ? "Local Algorithms: " : "Remote Algorithms: ";

        text = text + ("\r\n    Key exchange algorithms: \r\n        " + StringUtil.Dg(kexList, ",\r\n        "));
        text = text + ("\r\n    Server host key algorithms: \r\n        " + StringUtil.Dg(hostKeyList, ",\r\n        "));
        text = text + ("\r\n    Encryption algorithms: \r\n        " + StringUtil.Dg(cipherList, ",\r\n        "));
        text = text + ("\r\n    MAC algorithms: \r\n        " + StringUtil.Dg(macList, ",\r\n        "));
        text = text + ("\r\n    Compression algorithms: \r\n        " + StringUtil.Dg(compressionList, ",\r\n        "));

        if (local)
        {
          signatureList = StringUtil.Dm(GetSignatureAlgorithms(), ",");
          text = text + ("\r\n    Public key signature algorithms: \r\n        " + StringUtil.Dg(signatureList, ",\r\n        "));
        }
        LogMessage(2, text);
      }
    }

    private string DescribePacket(SshPacket packet, bool outgoing, bool includeBytes)
    {
      ByteBuffer2 builder = new ByteBuffer2();

      // Outgoing packets still have the 5 reserved header bytes, so their message number sits at
      // index 5; incoming payloads start at 0.
      int index = outgoing ? 5 : 0;

      byte[] data = packet.s();

      if (Jr() && data[index] == 50)
        data = MaskSensitiveData(data, index);

      if (MaskPublicKeys && (data[index] == 31 || data[index] == 33))
        data = MaskSensitiveData(data, index);

      string name = "Unknown";

      switch (data[index])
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

      // For methods where KexAlgorithms.O is true, numbers 30 to 34, 40 and 41 are given KEXGSS
      // names instead.
      if ((NegotiatedKex.Length > 0 && KexAlgorithms.O(NegotiatedKex)))
      {
        switch (data[index])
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

      // The bytes of channel data packets are left out when logChannelData is false.
      if (data[index] == 94 && !logChannelData)
      {
        includeBytes = false;
      }

      // Pads after the number so the names line up: two spaces below 10, one space below 100, none
      // from 100 on.
      string spacing = data[index] >= 100 ? "" : data[index] >= 10 ? " " : "  ";

      builder.N("[SSH] %s packet type (%d)%s%s.", new object[] { outgoing ? "Outgoing" : "Incoming", data[index], spacing, name });

      if (includeBytes)
      {
        builder.j("\r\n");
        builder.D(data, index, data.Length - index);
      }

      string description = builder.a();

      return description;
    }

    private void LogDebug(string message)
    {
      if (logDebug)
      {
        // Adds CRLF when it is missing, so each debug entry ends its line.
        if (!message.EndsWith("\r\n", StringComparison.Ordinal))
        {
          message += "\r\n";
        }

        WriteLog("[Debug] " + message);
      }
    }

    private string FormatHex(byte[] data)
    {
      string text = FormatHex(data, 0, data.Length);
      return text;
    }

    /// <summary>
    /// Writes 16 bytes per line, each formatted by StringUtil.x and followed by a space.
    /// </summary>
    private string FormatHex(byte[] data, int offset, int count)
    {
      TextBuilder builder = new TextBuilder();

      int index = offset;
      int end = System.Math.Min(data.Length, offset + count);

      while (index < end)
      {
        int column = 0;
        while (column < 16 && index < data.Length)
        {
          builder.YIA(StringUtil.x(data[index], 1, true));
          builder.YIA(" ");
          column++;
          index++;
        }

        builder.YIA("\r\n");
      }

      string text = builder.g();
      return text;
    }

    public void LogInfo(string message)
    {
      LogMessage(1, message);
    }

    /// <summary>
    /// Filtered by level before it reaches lG, but always passed to WriteLog; LogInfo goes through
    /// here.
    /// </summary>
    public void LogMessage(int level, string message)
    {
      LogAtLevel(level, message, "Info");

      WriteLog(message);
    }

    /// <summary>
    /// Unlike LogInfo, only the level-filtered output is used, and WriteLog is not called.
    /// </summary>
    public void LogNotice(string message)
    {
      LogAtLevel(1, message, "Info");
    }

    /// <summary>
    /// Drops messages whose level is above logLevel.
    /// </summary>
    public void LogAtLevel(int level, string message, string category)
    {
      if (level > logLevel)
      {
        return;
      }

      lG(level, message, category);
    }

    /// <summary>
    /// True only for x509v3-sign-rsa and x509v3-sign-dss; an algorithm for which StringUtil.qR is
    /// true gives false.
    /// </summary>
    protected internal static bool IsX509Algorithm(string algorithm)
    {
      bool isX509;
      if (StringUtil.qR(algorithm))
      {
        isX509 = false;
      }
      else
      {
        isX509 = StringUtil.DP(algorithm, "x509v3-sign-rsa") || StringUtil.DP(algorithm, "x509v3-sign-dss");
      }
      return isX509;
    }

    public override void OnSocketError(int code, string description)
    {
      base.AX(code, description);
      // A socket error resets the keep-alive count and sets state 0, so IsTransportReady fails and
      // ordinary sends wait.
      KeepAliveCount = 0;
      SessionState = 0;
    }

    public override void OnSocketClosed(int code, string description)
    {
      base.AC(code, description);
      // Only the keep-alive count is reset here; SessionState is left unchanged.
      KeepAliveCount = 0;
    }

    public override void OnWriteReady()
    {
      // Retries pending output and clears the 4 flag on channels via ClearChannelFlags(1).
      ClearChannelFlags(1);
    }

    protected internal virtual void OnChannelEndOfData(SshChannel channel)
    {
      return;
    }

    protected internal virtual void OnChannelRequest(SshChannel channel, SshPacket packet)
    {
      return;
    }

    protected internal virtual void OnChannelReady(SshChannel channel)
    {
      return;
    }

    /// <summary>
    /// Receives the local public exchange value from SelectDhGroup and SetPeerExchangeNumber.
    /// </summary>
    public abstract void SetLocalPublicValue(BigNumber p0);
    public abstract void SetLocalSecretValue(BigNumber p0);
    public abstract void SetLocalPublicValue(byte[] p0);
    public abstract void SetLocalSecretValue(byte[] p0);
    /// <summary>
    /// In ExchangeVersions, SendVersionString gets the local version line first, and
    /// StoreRemoteVersion later gets all the text read up to and including the peer's version line.
    /// </summary>
    public abstract void SendVersionString(string p0);
    public abstract void StoreRemoteVersion(string p0);
    public abstract string GetHostVersion();
    /// <summary>
    /// Receive the local KEXINIT body from SendKexInit and the peer's from ReadRemoteAlgorithms.
    /// </summary>
    public abstract void StoreLocalKexInit(byte[] p0);
    public abstract void StoreRemoteKexInit(byte[] p0);
    /// <summary>
    /// Called before the exchange hash is built; the hash and key code then read HostKeyNumber.
    /// ComputeExchangeHash tolerates a failure here for non-curve methods.
    /// </summary>
    public abstract void PrepareKeyExchange();
    protected internal abstract void OnRekeyComplete();
    protected internal abstract void OnNewKeysReceived();
    /// <summary>
    /// Returns the chosen name or null, which Negotiate turns into error 1003.
    /// </summary>
    protected internal abstract string ChooseAlgorithm(string[] p0, string[] p1);
    protected internal abstract void OnChannelClosed(SshChannel p0);
    protected internal abstract void HandleChannelData(SshChannel p0, SshPacket p1);
    /// <summary>
    /// Setting p3[0] to true accepts an incoming channel open.
    /// </summary>
    protected internal abstract void ApproveChannelOpen(string p0, string p1, byte[] p2, bool[] p3);
    protected internal abstract void OnChannelOpened(SshChannel p0);
    /// <summary>
    /// Setting p3[0] to true reports success, and HandleWantReply runs only in that case.
    /// </summary>
    protected internal abstract void HandleChannelRequest(SshChannel p0, string p1, SshPacket p2, bool[] p3);
    protected internal abstract void HandleWantReply(SshChannel p0, string p1, SshPacket p2);
    /// <summary>
    /// Receives every LogMessage line and every debug line.
    /// </summary>
    protected internal abstract void WriteLog(string p0);
  }
}
