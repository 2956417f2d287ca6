/*
 * Runs the transport layer of an SSH-2 session on top of TransportBase: version exchange, KEXINIT
 * negotiation, Diffie-Hellman values, the exchange hash and key derivation, and the per-direction
 * cipher, MAC and zlib state. Outgoing packets go through writePacket, which compresses, pads,
 * authenticates and encrypts them before writing, while incoming bytes feed the processInput state
 * machine, which reassembles, decrypts, verifies and decompresses each packet and hands it to
 * handlePacket or leaves it in pendingPackets for receivePacket and receiveMatching.
 * keyExchangeState and the sending, waitingForPacket and renegotiating flags are shared under
 * SyncLock, and a thread that must wait loops on processIncoming. Channels live in channelTable
 * under decimal id strings and get window accounting, keepalive and idle handling here, while the
 * abstract members let a subclass supply algorithm choice, key material and channel events.
 */
using System;
using Compression;
using System.Diagnostics;
using System.Collections;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Net.Security;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;

#pragma warning disable 1574
#pragma warning disable 1587
namespace Compression {
    /// <summary>
    /// Abstract base: the abstract members are where a subclass supplies values and receives
    /// events, and the virtual hooks OnInitialize, onChannelEof, onChannelExtendedData and
    /// onChannelWindowChange do nothing unless overridden.
    /// </summary>
    internal abstract class SshSession2 : TransportBase {
        /// <summary>
        /// Receives the local public Diffie-Hellman value: computeDhParameters passes the second
        /// element of the generated pair, and setPublicValue passes the value recomputed from a
        /// supplied private value.
        /// </summary>
        public abstract void SetPublicValue(BigNumber value);
        public abstract void SetSharedValue(BigNumber value);
        public abstract void SetPublicValue(Byte[] value);
        public abstract void SetSharedValue(Byte[] value);
        /// <summary>
        /// sendVersionExchange calls this with remoteVersion, the same string it then logs and
        /// sends as the local version line.
        /// </summary>
        public abstract void SetLocalVersion(String version);
        /// <summary>
        /// Receives everything read during version exchange: the SSH- line plus any lines before
        /// it, each earlier line followed by CRLF.
        /// </summary>
        public abstract void ParseRemoteVersion(String version);
        public abstract String GetSessionId();
        /// <summary>
        /// beginAlgorithmNegotiation calls this with packet.B(5) of the KEXINIT it is about to
        /// send, before the packet is written.
        /// </summary>
        public abstract void SetEncryptionKey(Byte[] key);
        /// <summary>
        /// readRemoteAlgorithms calls this with packet.v() of the received KEXINIT before reading
        /// any field from it.
        /// </summary>
        public abstract void SetSessionId(Byte[] sessionId);
        /// <summary>
        /// computeExchangeHash and computeExchangeHashOnDemand call this before assembling the hash
        /// input; in computeExchangeHash, when AlgorithmNames.v(keyExchangeAlgorithm) is true, an
        /// exception from it is caught and moves the hash onto the sharedSecretLength path.
        /// </summary>
        public abstract void ReadAlgorithmList();
        /// <summary>
        /// Raised on NEWKEYS right after OnKeysExchanged, but only when keyRenegotiate (the
        /// SendLocalKeysAfterRemoteKeys property) is true.
        /// </summary>
        protected internal abstract void OnKeysReady();
        /// <summary>
        /// Raised on every NEWKEYS accepted in keyExchangeState 3, before delayed compression
        /// starts and before the state becomes 4.
        /// </summary>
        protected internal abstract void OnKeysExchanged();
        /// <summary>
        /// Must return the chosen name or null; negotiate turns null into PgpException 1003 listing
        /// the peer's names. findCommonAlgorithm is a ready-made version where local order wins.
        /// </summary>
        protected internal abstract String NegotiateAlgorithm(String[] localAlgorithms, String[] remoteAlgorithms);
        /// <summary>
        /// Raised on CHANNEL_CLOSE after the channel was closed locally and removed from
        /// channelTable.
        /// </summary>
        protected internal abstract void OnChannelClosed(IChannel channel);
        /// <summary>
        /// Raised for CHANNEL_DATA only when the channel has no other sink: a() is not positive,
        /// v() is not positive, s() is empty and kyu is false.
        /// </summary>
        protected internal abstract void OnChannelData(IChannel channel, ByteBuffer packet);
        /// <summary>
        /// accept is a one-element out array; acceptChannelOpen reads accept[0] afterward and sends
        /// OPEN_FAILURE when it is still false. channelId is the local id already picked for the
        /// channel.
        /// </summary>
        protected internal abstract void OnChannelOpening(String channelId, String channelType, Byte[] data, Boolean[] accept);
        /// <summary>
        /// Raised when an open completes from either side: after the peer confirms ours in
        /// sendChannelOpen, or when we accept the peer's in acceptChannelOpen, before the
        /// confirmation is sent.
        /// </summary>
        protected internal abstract void OnChannelOpened(IChannel channel);
        /// <summary>
        /// success is a one-element out array; success[0] chooses CHANNEL_SUCCESS (99) or
        /// CHANNEL_FAILURE (100) when the peer wants a reply, and decides whether
        /// OnChannelRequestReply follows.
        /// </summary>
        protected internal abstract void OnChannelRequest(IChannel channel, String requestType, ByteBuffer packet, Boolean[] success);
        protected internal abstract void OnChannelRequestReply(IChannel channel, String requestType, ByteBuffer packet);
        /// <summary>
        /// Receives every message passed to logInfoLevel whatever logLevel is, plus [Debug] lines
        /// while logDebug is set.
        /// </summary>
        protected internal abstract void OnDebugMessage(String message);

        /// <summary>
        /// FIFO of decoded packets that handlePacket declined; receivePacket takes from the front,
        /// and processQueuedPackets replays it after NEWKEYS.
        /// </summary>
        private HeaderCollection pendingPackets = new HeaderCollection();
        /// <summary>
        /// When false, an unrecognized remote version line is passed to reportChannelError and the
        /// exchange goes on instead of throwing 1002.
        /// </summary>
        protected internal bool failOnBadVersion = true;
        /// <summary>
        /// Checked against versionPattern by setRemoteVersion; sendVersionExchange sends this
        /// string as the local version line.
        /// </summary>
        protected internal string remoteVersion = null;
        /// <summary>
        /// The key exchange name chosen from both KEXINIT lists; computeDhParameters,
        /// computeExchangeHash, deriveKey and describePacket branch on it.
        /// </summary>
        protected internal string keyExchangeAlgorithm = "";
        protected internal string serverHostKeyAlgorithm = "";
        /// <summary>
        /// Open channels keyed by the decimal string of the local channel id, as allocateChannel
        /// and acceptChannelOpen insert them.
        /// </summary>
        protected internal Hashtable channelTable = new Hashtable();
        /// <summary>
        /// Where the next free-id search starts; it is left at the last id picked, whether the open
        /// was accepted or not.
        /// </summary>
        protected internal Int32 lastChannelId = 0;
        /// <summary>
        /// 0x100000 = 1048576. Given to locally opened channels, used as the refill target in
        /// sendWindowAdjust and as a floor in checkPacketLength.
        /// </summary>
        private Int32 maxWindowSize = 0x100000;
        /// <summary>
        /// 0x8000 = 32768. Caps each outgoing CHANNEL_DATA chunk through channel.Q and is given to
        /// locally opened channels.
        /// </summary>
        private Int32 maxPacketSize = 0x8000;
        /// <summary>
        /// Key exchange progress: 0 before or right after sending KEXINIT, 1 once the peer's
        /// KEXINIT is read, 4 once NEWKEYS is accepted; NEWKEYS is refused unless the state is 3.
        /// </summary>
        protected internal Int32 keyExchangeState = 0;
        /// <summary>
        /// Exposed as SendLocalKeysAfterRemoteKeys; when true, NEWKEYS also raises OnKeysReady.
        /// </summary>
        protected internal Boolean keyRenegotiate = false;
        /// <summary>
        /// Cleared on each KEXINIT read and set only when the peer says a guessed packet follows
        /// and our chosen key exchange or host key name differs from the peer's first entry.
        /// </summary>
        protected internal Boolean strictKexNegotiated = false;
        /// <summary>
        /// 0x40000000 = 1073741824 bytes counted while keys are in force; reaching it makes
        /// processInput start a rekey. Zero turns the automatic rekey off, which a winadj channel
        /// request does.
        /// </summary>
        private Int64 renegotiationThreshold = 0x40000000;
        /// <summary>
        /// Sum of outgoing totalLength and incoming inPacketLength values while keyExchangeState is
        /// 4; reset to 0 on NEWKEYS.
        /// </summary>
        private Int64 bytesSinceKeyExchange = 0;
        private Boolean logDebug = false;
        private Boolean puttyCompatible = true;
        private Boolean openSshCompatible = true;
        /// <summary>
        /// Local preference lists for KEXINIT. The setters reach them by what they store rather
        /// than by their names: setHostKeyAlgorithms fills keyExchangeAlgorithms,
        /// setCompressionAlgorithms fills hostKeyAlgorithms and setEncryptionAlgorithms fills
        /// compressionAlgorithms.
        /// </summary>
        private String[] keyExchangeAlgorithms = AlgorithmNames.allowedKeyExchange;
        private String[] hostKeyAlgorithms = AlgorithmNames.allowedEncryptions;
        private String[] encryptionAlgorithms = AlgorithmNames.allowedEncryptionNames;
        private String[] macAlgorithms = AlgorithmNames.allowedMacs;
        private String[] compressionAlgorithms = AlgorithmNames.allowedCompression;
        /// <summary>
        /// The key this side signs with in writeSignature; selectHostKey may swap it for a
        /// certificate from certificateChain.
        /// </summary>
        private Certificate hostKey = null;
        /// <summary>
        /// Diffie-Hellman state: computeDhParameters fills prime, generator and private value, and
        /// clientKexValue and serverKexValue are the two public values that go into the exchange
        /// hash.
        /// </summary>
        protected internal BigNumber dhPrime = null;
        protected internal BigNumber dhGenerator = null;
        protected internal BigNumber dhPrivateValue = null;
        protected internal BigNumber dhSharedSecret = null;
        protected internal BigNumber clientKexValue = null;
        protected internal BigNumber serverKexValue = null;
        protected internal BigNumber pendingKexValue = null;
        /// <summary>
        /// These three go into the exchange hash when AlgorithmNames.X(keyExchangeAlgorithm) is
        /// true; initialWindowSize also picks the group size in computeDhParameters.
        /// </summary>
        protected internal Int32 initialWindowSize = 2048;
        protected internal Int32 windowSizeDefault = 1024;
        /// <summary>
        /// 0x2000 = 8192; in FIPS mode beginSession lowers it to 0x1000 = 4096.
        /// </summary>
        protected internal Int32 channelWindowSize = 0x2000;
        /// <summary>
        /// When true, only initialWindowSize goes into the exchange hash, without windowSizeDefault
        /// and channelWindowSize.
        /// </summary>
        protected internal Boolean isWindowFixed = false;
        /// <summary>
        /// Hashes the exchange hash and the derived keys; beginSession makes a new one and
        /// computeDhParameters hands it the name SHA1, SHA256 or SHA512.
        /// </summary>
        protected internal CfbCipher exchangeHash = null;
        /// <summary>
        /// The latest exchange hash; sessionIdValue takes the first one and keeps it across rekeys
        /// until beginSession clears it.
        /// </summary>
        protected internal Byte[] exchangeHashValue = null;
        protected internal Byte[] sessionIdValue = null;
        protected internal String clientVersion = "";
        protected internal String serverVersion = "";
        /// <summary>
        /// Hash inputs that follow the two version strings, in this order: clientKexInit,
        /// serverKexInit, then hostKeySignatureData, which setCompressionKey sets.
        /// </summary>
        protected internal Byte[] clientKexInit = null;
        protected internal Byte[] serverKexInit = null;
        protected internal Byte[] hostKeySignatureData = null;
        private Boolean sending = false;
        private Boolean waitingForPacket = false;
        protected internal Boolean channelsAdjusting = false;
        /// <summary>
        /// Outgoing-direction names and keys passed to setEncryptionKeys; deriveKeys fills
        /// clientIvKey with the key for letter A, clientInitialIv with C and clientMacKey with E.
        /// </summary>
        protected internal String clientEncryptionAlgorithm = null;
        protected internal Byte[] clientInitialIv = null;
        protected internal Byte[] clientIvKey = null;
        protected internal String clientMacAlgorithm = null;
        protected internal Byte[] clientMacKey = null;
        /// <summary>
        /// Despite the client prefix, holds the incoming counter or nonce: initCipher sets it only
        /// for incoming ciphers, and decryptInput advances it.
        /// </summary>
        protected internal Byte[] clientCipherIv = null;
        /// <summary>
        /// The outgoing counter or nonce for CTR, GCM and chacha20-poly1305; null for the other
        /// ciphers, so encryptCtr calls the cipher directly.
        /// </summary>
        protected internal Byte[] clientCounter = null;

        /// <summary>
        /// Negotiated from the peer's client-to-server compression list against
        /// compressionAlgorithms.
        /// </summary>
        public String clientCompressionAlgorithm = null;
        protected internal String serverEncryptionAlgorithm = null;
        protected internal Byte[] serverInitialIv = null;
        /// <summary>
        /// Holds the key derived with letter B for serverEncryptionAlgorithm; deriveKeys also fills
        /// serverInitialIv with D and serverMacKey with F.
        /// </summary>
        protected internal Byte[] namesFromString = null;
        protected internal String serverMacAlgorithm = null;
        protected internal Byte[] serverMacKey = null;
        protected internal EcKeyParameters publicKeyAlgorithm = null;
        /// <summary>
        /// Hash inputs for the host-key branches of the exchange hash, hostKeyInfo first and then
        /// hostKeyBlob; both start empty.
        /// </summary>
        protected internal Byte[] hostKeyBlob = ByteDefaults.EmptyBytes;
        protected internal Byte[] hostKeyInfo = ByteDefaults.EmptyBytes;

        public String serverCompressionAlgorithm = null;

        /// <summary>
        /// Per-direction cipher state; outCipher and inCipher stay null until keys are set, and
        /// packets then go out and come in unencrypted.
        /// </summary>
        private CfbCipher outCipher = null;
        private CfbCipher inCipher = null;
        /// <summary>
        /// Second halves of 64-byte chacha20-poly1305 keys, used only on the four-byte length field
        /// in chachaPacketLength.
        /// </summary>
        private Byte[] outChachaKey = null;
        private Byte[] inChachaKey = null;
        /// <summary>
        /// Cipher block sizes in bytes; beginSession sets 8 for the unencrypted phase, and the key
        /// setters replace them with CfbCipher.Mf of the cipher code divided by 8.
        /// </summary>
        private Int32 outBlockSize = 0;
        private Int32 inBlockSize = 0;
        /// <summary>
        /// Reassembly buffer for the packet being read; processInput swaps in an exact-size array
        /// for ETM packets and a larger one when a packet outgrows it.
        /// </summary>
        private Byte[] inBuffer = new Byte[65536];
        /// <summary>
        /// processInput state: 0 starts a packet, 4 reads an ETM length in plain, 1 reads the first
        /// block or AEAD length, 2 reads the body, 3 reads and checks the MAC.
        /// </summary>
        private Int32 inState = 0;
        /// <summary>
        /// inPacketLength is the packet size on the wire without MAC; inRead counts bytes stored in
        /// inBuffer and inDecrypted counts how many of them are already plaintext.
        /// </summary>
        private Int32 inPacketLength = 0;
        private Int32 inRead = 0;
        private Int32 inDecrypted = 0;
        private CfbCipher outHmac = null;
        private CfbCipher outUmac = null;
        private CfbCipher inHmac = null;
        private CfbCipher inUmac = null;
        private Boolean outEtm = false;
        private Boolean inEtm = false;
        /// <summary>
        /// MAC lengths in bytes after truncation, for example 12 for a -96 name and 0 for none.
        /// </summary>
        private Int32 outMacLength = 0;
        private Int32 inMacLength = 0;
        /// <summary>
        /// Collects the received MAC; inMacIndex counts how many of its bytes have arrived so far.
        /// </summary>
        private Byte[] inMac = ByteDefaults.EmptyBytes;
        private Int32 inMacIndex = 0;
        /// <summary>
        /// Packet sequence numbers fed to the MACs and to chacha20-poly1305 nonces; each grows by
        /// one per packet and returns to 0 on new keys only when strict kex was negotiated.
        /// </summary>
        private Int32 outSequence = 0;
        private Int32 inSequence = 0;
        /// <summary>
        /// zlib output state; compressBuffer grows by 65536 whenever full, and
        /// compressHeaderWritten limits the two header bytes to the first packet after a compressor
        /// is made.
        /// </summary>
        private iEu compressor = null;
        private Byte[] compressBuffer = ByteDefaults.EmptyBytes;
        private Boolean compressHeaderWritten = false;
        /// <summary>
        /// zlib input state; decompressHeaderRead makes processInput check the two header bytes
        /// only in the first compressed payload.
        /// </summary>
        private DeflateDecoder decompressor = null;
        private Byte[] decompressBuffer = ByteDefaults.EmptyBytes;
        private Boolean decompressHeaderRead = false;
        /// <summary>
        /// When true, verifySignature treats the whole blob as the signature instead of reading an
        /// algorithm name out of it.
        /// </summary>
        private Boolean expectRawSignature = false;
        /// <summary>
        /// Passed to iPY.m when the MAC key lengths are worked out in deriveKeys.
        /// </summary>
        private Boolean useBugCompatibleHmac = false;
        /// <summary>
        /// Set by processInput when the byte threshold starts a rekey; while true, handlePacket
        /// handles only KEXINIT and writers waiting for keys keep waiting.
        /// </summary>
        protected internal Boolean renegotiating = false;
        /// <summary>
        /// Number of completed key exchanges; strict kex markers are only sent and looked for while
        /// it is 0, and IGNORE or DEBUG are only refused then.
        /// </summary>
        protected internal Int32 keyExchangeCount = 0;
        protected internal Boolean delayedCompression = false;
        /// <summary>
        /// When true, closeChannel calls Tb on the channel before Tc.
        /// </summary>
        private Boolean sendEofBeforeClose = true;
        /// <summary>
        /// When true, messages naming an unknown channel id make findChannel return null and are
        /// dropped instead of throwing 1023.
        /// </summary>
        private Boolean ignoreInvalidPackets = false;
        /// <summary>
        /// keepAliveInterval is multiplied by 1000 and added to ArrayCopier.m() for the next
        /// deadline, 0 turns keepalives off; keepAliveMissed counts keepalives sent since the last
        /// received packet.
        /// </summary>
        private Int32 keepAliveInterval = 0;
        private Int32 keepAliveCountMax = 5;
        protected internal Int64 nextKeepAliveTime = 0;
        protected internal Int32 keepAliveMissed = 0;
        private Boolean sendingKeepAlive = false;
        /// <summary>
        /// Upper bound for local channel ids; allocation wraps around modulo this value.
        /// </summary>
        private Int32 maxChannelCount = 1024;
        /// <summary>
        /// Applied through channel.f to channels the peer opens, in the CHANNEL_OPEN branch of
        /// handlePacket.
        /// </summary>
        private Int32 channelIdleTimeout = 0;
        /// <summary>
        /// Byte length of the shared value when computeExchangeHash had to compute it; the exchange
        /// hash and FIPS key derivation then use this length in place of the value.
        /// </summary>
        private Int32 sharedSecretLength = 0;
        /// <summary>
        /// Set by setResetFlag; when false, logged CHANNEL_DATA packets show only their header
        /// line.
        /// </summary>
        private Boolean logChannelData = true;
        private Boolean logSftpFileData = false;
        /// <summary>
        /// 1 logs info messages, 2 adds packet type lines and algorithm lists, 3 adds packet bytes.
        /// </summary>
        private Int32 logLevel = 1;
        /// <summary>
        /// 0 never advertises strict kex, 1 advertises it, 2 also refuses chacha20-poly1305 and
        /// four etm MACs when the peer lacks it, 3 refuses any peer that lacks it.
        /// </summary>
        private Int32 strictKexMode = 1;
        private Boolean logSshPackets = false;
        /// <summary>
        /// The two bytes written ahead of the first compressed output of each compressor.
        /// </summary>
        private static Byte[] zlibHeader = {0x78, 0x9c};
        /// <summary>
        /// pendingOutput keeps encrypted bytes a non-blocking write could not send; pendingInput
        /// keeps input that arrived before delayed compression was switched on.
        /// </summary>
        private ResultBuffer pendingOutput = new ResultBuffer();
        private ResultBuffer pendingInput = new ResultBuffer();
        /// <summary>
        /// Comma list given to IsAlgorithmListed for remote version lines; changed through the
        /// SSHVersionPattern property.
        /// </summary>
        private string versionPattern = "*SSH-1.99-*,*SSH-2.0-*";
        /// <summary>
        /// The server-sig-algs value from EXT_INFO; beginSession clears it.
        /// </summary>
        protected internal string serverSigAlgs = "";
        protected internal string[] publicKeyAlgorithms = AlgorithmNames.allowedPublicKeys;
        /// <summary>
        /// extInfoSupported records whether the peer listed ext-info-c, while extInfoEnabled
        /// decides whether ext-info-c is added to our own list.
        /// </summary>
        protected internal Boolean extInfoSupported = false;
        protected internal Boolean strictKexSupported = false;
        protected internal Boolean extInfoEnabled = true;
        protected internal Boolean allowRenegotiation = true;
        /// <summary>
        /// When true, describePacket masks the first field of packet types 31 and 33 before
        /// logging.
        /// </summary>
        protected internal Boolean maskPublicKeys = true;
        /// <summary>
        /// Extra certificates that selectHostKey may use instead of hostKey, tried in order after
        /// it.
        /// </summary>
        private HeaderCollection certificateChain = new HeaderCollection();

        /// <summary>
        /// Returns true at the first entry of ArrayUtilities.N(patterns, ",", true) for which
        /// FileMask.i(value, entry) holds and false when none does, so an empty list gives false.
        /// setRemoteVersion and sendVersionExchange call it with versionPattern.
        /// </summary>
        public static Boolean IsAlgorithmListed(String value, String patterns) {
            String[] patternList = ArrayUtilities.N(patterns, ",", true);
            Int32 index = 0;
            while (index < patternList.Length)
            {
                if (FileMask.i(value, patternList[index]))
                {
                    return true;
                }
                index++;
            }
            return false;
        }

        /// <summary>
        /// resetState runs before OnInitialize, so an overriding OnInitialize sees the defaults and
        /// its own changes are not overwritten afterward.
        /// </summary>
        public SshSession2(object owner, System.Net.Sockets.Socket socket, object settings) : base(owner, socket, settings)
        {
            this.resetState();
            this.OnInitialize();
        }

        /// <summary>
        /// Puts session fields back to their defaults; resetOnDisconnect calls it too. Settings
        /// such as versionPattern, strictKexMode, maskPublicKeys, extInfoEnabled and
        /// certificateChain are not touched, so they keep their values across a disconnect.
        /// </summary>
        private void resetState()
        {
            this.pendingPackets = new HeaderCollection();

            this.failOnBadVersion = true;
            this.remoteVersion = null;
            this.keyExchangeAlgorithm = "";
            this.serverHostKeyAlgorithm = "";

            this.channelTable = new Hashtable();
            this.lastChannelId = 0;
            this.maxWindowSize = 0x100000;
            this.maxPacketSize = 0x8000;

            this.keyExchangeState = 0;
            this.keyRenegotiate = false;

            this.strictKexNegotiated = false;
            this.renegotiationThreshold = 0x40000000;
            this.bytesSinceKeyExchange = 0;

            this.logDebug = false;

            this.puttyCompatible = true;

            this.openSshCompatible = true;

            this.keyExchangeAlgorithms = AlgorithmNames.allowedKeyExchange;
            this.hostKeyAlgorithms = AlgorithmNames.allowedEncryptions;
            this.encryptionAlgorithms = AlgorithmNames.allowedEncryptionNames;
            this.macAlgorithms = AlgorithmNames.allowedMacs;
            this.compressionAlgorithms = AlgorithmNames.allowedCompression;
            this.publicKeyAlgorithms = AlgorithmNames.allowedPublicKeys;
            this.hostKey = null;

            this.dhPrime = null;
            this.dhGenerator = null;
            this.dhPrivateValue = null;
            this.dhSharedSecret = null;
            this.clientKexValue = null;
            this.serverKexValue = null;
            this.pendingKexValue = null;
            this.initialWindowSize = 2048;
            this.windowSizeDefault = 1024;
            this.channelWindowSize = 0x2000;

            this.isWindowFixed = false;
            this.exchangeHash = null;
            this.exchangeHashValue = null;
            this.sessionIdValue = null;
            this.clientVersion = "";
            this.serverVersion = "";
            this.clientKexInit = null;
            this.serverKexInit = null;
            this.hostKeySignatureData = null;

            this.sending = false;
            this.waitingForPacket = false;

            this.channelsAdjusting = false;

            this.clientEncryptionAlgorithm = null;
            this.clientInitialIv = null;
            this.clientIvKey = null;
            this.clientMacAlgorithm = null;
            this.clientMacKey = null;
            this.clientCipherIv = null;
            this.clientCounter = null;

            this.clientCompressionAlgorithm = null;

            this.serverEncryptionAlgorithm = null;
            this.serverInitialIv = null;
            this.namesFromString = null;

            this.hostKeyBlob = ByteDefaults.EmptyBytes;
            this.hostKeyInfo = ByteDefaults.EmptyBytes;

            this.serverMacAlgorithm = null;

            this.serverMacKey = null;

            this.serverCompressionAlgorithm = null;

            this.outCipher = null;
            this.outChachaKey = null;
            this.outBlockSize = 0;
            this.inCipher = null;
            this.inChachaKey = null;
            this.inBlockSize = 0;
            this.inBuffer = new byte[65536];
            this.inState = 0;
            this.inPacketLength = 0;
            this.inRead = 0;
            this.inDecrypted = 0;
            this.outHmac = null;
            this.inHmac = null;
            this.outEtm = false;
            this.inEtm = false;
            this.outMacLength = 0;
            this.inMacLength = 0;
            this.inMac = ByteDefaults.EmptyBytes;
            this.inMacIndex = 0;
            this.outSequence = 0;
            this.inSequence = 0;
            this.compressor = null;
            this.compressBuffer = ByteDefaults.EmptyBytes;
            this.compressHeaderWritten = false;
            this.decompressor = null;
            this.decompressBuffer = ByteDefaults.EmptyBytes;
            this.decompressHeaderRead = false;

            this.expectRawSignature = false;
            this.useBugCompatibleHmac = false;

            this.renegotiating = false;

            this.keyExchangeCount = 0;

            this.sendEofBeforeClose = true;

            this.ignoreInvalidPackets = false;
            // Base-class setup for a new connection: an input buffer of 0x10000 = 65536 bytes,
            // enableRead(false) until beginKeyExchange calls enableRead(true), and a timeout of
            // 60.
            base.P(false);
            this.setInputBufferSize(0x10000);
            this.enableRead(false);
            this.setReadOnlyFlag(true);
            this.setTimeout(60);

            this.nextKeepAliveTime = 0;

            this.keepAliveInterval = 0;
            this.keepAliveCountMax = 5;
            this.keepAliveMissed = 0;
            this.sendingKeepAlive = false;
            this.maxChannelCount = 1024;
            this.channelIdleTimeout = 0;

            this.logLevel = 1;

            this.delayedCompression = false;
        }

        public Int32 getKeepAliveInterval()
        {
            return this.keepAliveInterval;
        }

        public Int32 getKeepAliveCountMax()
        {
            return this.keepAliveCountMax;
        }

        /// <summary>
        /// Comes from the base class's getLocalVersionString, not from a field here.
        /// </summary>
        public String getLocalVersion()
        {
            return this.getLocalVersionString();
        }

        public Int32 getTimeoutValue()
        {
            return this.getTimeout();
        }

        public override Int32 getLogLevel()
        {
            return this.logLevel;
        }

        public Boolean isLogSftpFileData()
        {
            return this.logSftpFileData;
        }

        /// <summary>
        /// Despite its name, joins compressionAlgorithms (through getEncryptionArray) with commas;
        /// the SSHCompressionAlgorithms property returns it.
        /// </summary>
        public String getServerSigAlgs()
        {
            return ArrayUtilities.VT(",", this.getEncryptionArray());
        }

        public String getEncryptionAlgorithmString()
        {
            return ArrayUtilities.VT(",", this.getEncryptionNames());
        }

        public String getKeyExchangeAlgorithmString()
        {
            return ArrayUtilities.VT(",", this.getKeyExchangeNames());
        }

        public String getMacAlgorithmString()
        {
            return ArrayUtilities.VT(",", this.getMacNames());
        }

        public String getHostKeyAlgorithmString()
        {
            return ArrayUtilities.VT(",", this.getHostKeyNames());
        }

        public String getPublicKeyAlgorithmString()
        {
            return ArrayUtilities.VT(",", this.getPublicKeyNames());
        }

        /// <summary>
        /// Returns compressionAlgorithms, the list setEncryptionAlgorithms fills.
        /// </summary>
        public String[] getEncryptionArray()
        {
            return this.compressionAlgorithms;
        }

        public String[] getEncryptionNames()
        {
            return AlgorithmNames.k(this.encryptionAlgorithms);
        }

        /// <summary>
        /// Passes keyExchangeAlgorithms through AlgorithmNames.o; readRemoteAlgorithms negotiates
        /// the key exchange against this result.
        /// </summary>
        public String[] getKeyExchangeNames()
        {
            return AlgorithmNames.o(this.keyExchangeAlgorithms);
        }

        public String[] getMacNames()
        {
            return AlgorithmNames.j(this.macAlgorithms);
        }

        /// <summary>
        /// Passes hostKeyAlgorithms through AlgorithmNames.w; beginAlgorithmNegotiation and
        /// readRemoteAlgorithms use it for the host key field.
        /// </summary>
        public String[] getHostKeyNames()
        {
            return AlgorithmNames.w(this.hostKeyAlgorithms);
        }

        public String[] getPublicKeyNames()
        {
            return AlgorithmNames.XS(this.publicKeyAlgorithms);
        }

        public Certificate getHostKey()
        {
            return this.hostKey;
        }

        public String getRemoteVersionString()
        {
            return this.remoteVersion;
        }

        /// <summary>
        /// Returns the live table itself, so changes through it affect channel lookup here.
        /// </summary>
        public Hashtable getChannelMap()
        {
            return this.channelTable;
        }

        public Int32 getMaxPacketSize()
        {
            return this.maxPacketSize;
        }

        public Int32 getMaxWindowSize()
        {
            return this.maxWindowSize;
        }

        public Boolean isOpenSshCompatible()
        {
            return this.openSshCompatible;
        }

        /// <summary>
        /// Returns the sending flag, which writePacket holds true while a packet is built and
        /// written.
        /// </summary>
        public Boolean getRenegotiationFlag()
        {
            return this.sending;
        }

        public Int32 getMaxChannelCount()
        {
            return this.maxChannelCount;
        }

        public Int32 getChannelIdleTimeout()
        {
            return this.channelIdleTimeout;
        }

        public Boolean isLogSshPackets()
        {
            return this.logSshPackets;
        }

        /// <summary>
        /// Returns strictKexSupported, which readRemoteAlgorithms sets from the peer's first
        /// KEXINIT.
        /// </summary>
        public Boolean isNegotiatedStrictKex()
        {
            return this.strictKexSupported;
        }

        /// <summary>
        /// Takes effect for later chunks and later-opened channels; checkPacketLength reads it for
        /// every incoming packet.
        /// </summary>
        public void setMaxPacketSize(Int32 size)
        {
            this.maxPacketSize = size;
        }

        /// <summary>
        /// In the units handleKeepAlive multiplies by 1000; 0 turns keepalives off.
        /// </summary>
        public void setKeepAliveInterval(Int32 interval)
        {
            this.keepAliveInterval = interval;
        }

        /// <summary>
        /// 0 removes the limit in handleKeepAlive.
        /// </summary>
        public void setKeepAliveCountMax(Int32 count)
        {
            this.keepAliveCountMax = count;
        }

        public void setRemoteName(String name)
        {
            this.HC(name);
        }

        public void setWindowSize(Int32 size)
        {
            this.gB(size);
        }

        public override void setLogLevel(Int32 level)
        {
            this.logLevel = level;
        }

        /// <summary>
        /// Sets logChannelData: false drops CHANNEL_DATA bytes from packet logs.
        /// </summary>
        public void setResetFlag(Boolean value)
        {
            this.logChannelData = value;
        }

        public void setLogSshPackets(Boolean value)
        {
            this.logSshPackets = value;
        }

        /// <summary>
        /// 0 to 3, read by beginAlgorithmNegotiation and readRemoteAlgorithms during the first
        /// exchange.
        /// </summary>
        public void setStrictKexMode(Int32 mode)
        {
            this.strictKexMode = mode;
        }

        /// <summary>
        /// Routes to setEncryptionAlgorithms and so into compressionAlgorithms; the
        /// SSHCompressionAlgorithms property setter comes through here.
        /// </summary>
        public void setEncryptionFromString(String value)
        {
            this.setEncryptionAlgorithms(ArrayUtilities.N(value, ",", true));
        }

        /// <summary>
        /// Reached from the SSHEncryptionAlgorithms property; the list ends up in
        /// encryptionAlgorithms.
        /// </summary>
        public void setEncryptionNamesFromString(String value)
        {
            this.setEncryptionNamesList(ArrayUtilities.N(value, ",", true));
        }

        /// <summary>
        /// Reached from the SSHKeyExchangeAlgorithms property; through setHostKeyAlgorithms the
        /// list lands in keyExchangeAlgorithms, which getKeyExchangeAlgorithmString reads back.
        /// </summary>
        public void setHostKeyFromString(String value)
        {
            this.setHostKeyAlgorithms(ArrayUtilities.N(value, ",", true));
        }

        public void setMacFromString(String value)
        {
            this.setMacAlgorithms(ArrayUtilities.N(value, ",", true));
        }

        /// <summary>
        /// Reached from the SSHPublicKeyAlgorithms property; through setCompressionAlgorithms the
        /// list lands in hostKeyAlgorithms, which getHostKeyAlgorithmString, that property's
        /// getter, reads back.
        /// </summary>
        public void setCompressionFromString(String value)
        {
            this.setCompressionAlgorithms(ArrayUtilities.N(value, ",", true));
        }

        public void setPublicKeyFromString(String value)
        {
            this.setPublicKeyAlgorithms(ArrayUtilities.N(value, ",", true));
        }

        /// <summary>
        /// Stores into compressionAlgorithms after AlgorithmNames.N; KEXINIT sends that list in
        /// both compression fields and negotiation uses it as is.
        /// </summary>
        public void setEncryptionAlgorithms(String[] algorithms)
        {
            this.compressionAlgorithms = AlgorithmNames.N(algorithms);
        }

        public void setEncryptionNamesList(String[] algorithms)
        {
            this.encryptionAlgorithms = AlgorithmNames.k(algorithms);
        }

        /// <summary>
        /// Stores into keyExchangeAlgorithms, the list offered in the key exchange field.
        /// </summary>
        public void setHostKeyAlgorithms(String[] algorithms)
        {
            this.keyExchangeAlgorithms = AlgorithmNames.o(algorithms);
        }

        public void setMacAlgorithms(String[] algorithms)
        {
            this.macAlgorithms = AlgorithmNames.j(algorithms);
        }

        /// <summary>
        /// Stores into hostKeyAlgorithms, the list offered in the host key field.
        /// </summary>
        public void setCompressionAlgorithms(String[] algorithms)
        {
            this.hostKeyAlgorithms = AlgorithmNames.w(algorithms);
        }

        public void setPublicKeyAlgorithms(String[] algorithms)
        {
            this.publicKeyAlgorithms = AlgorithmNames.XS(algorithms);
        }

        /// <summary>
        /// Writes allowRenegotiation; setUseNewKeys below writes maskPublicKeys.
        /// </summary>
        public void setUseSignatureAlgs(Boolean value)
        {
            this.allowRenegotiation = value;
        }

        public void setUseNewKeys(Boolean value)
        {
            this.maskPublicKeys = value;
        }

        /// <summary>
        /// A null certificate is accepted and clears the host key; a non-null one must make wB()
        /// true, otherwise PgpException 223 is thrown and hostKey stays as it was.
        /// </summary>
        public void setHostKey(Certificate certificate)
        {
            Boolean hasPrivateKey = certificate == null || certificate.wB();
            if (!hasPrivateKey)
            {
                throw new PgpException(223, "SSHCert must have a private key.");
            }
            this.hostKey = certificate;
        }

        /// <summary>
        /// Stores chain.Clone() rather than chain; a null chain throws NullReferenceException.
        /// </summary>
        public void setCertificateChain(HeaderCollection chain)
        {
            this.certificateChain = (HeaderCollection)chain.Clone();
        }

        public void clearCertificateChain()
        {
            this.certificateChain.Clear();
        }

        /// <summary>
        /// A version that matches no versionPattern entry throws 1002 and leaves remoteVersion
        /// unchanged.
        /// </summary>
        public void setRemoteVersion(String version)
        {
            Boolean recognized = SshSession2.IsAlgorithmListed(version, this.versionPattern);
            if (!recognized)
            {
                String message = "Unrecognized remote SSH version string format: " + version;
                throw new PgpException(1002, message);
            }
            this.remoteVersion = version;
        }

        public Boolean isRenegotiatingFlag()
        {
            return this.renegotiating;
        }

        /// <summary>
        /// Base cleanup runs first, then resetState restores the session defaults.
        /// </summary>
        public override void resetOnDisconnect()
        {
            base.resetOnDisconnect();
            this.resetState();
        }

        /// <summary>
        /// After the base handling, runs the keepalive and idle-channel checks.
        /// </summary>
        internal override void onConnected(Int32 state)
        {
            base.onConnected(state);
            this.checkKeepAliveAndRekey();
        }

        /// <summary>
        /// Does nothing unless keys are in force and tS() holds; the keepalive and the idle sweep
        /// each take SyncLock on their own.
        /// </summary>
        protected internal void checkKeepAliveAndRekey()
        {
            if (this.isKeysExchanged() && this.tS())
            {
                if (this.getKeepAliveInterval() > 0)
                {
                    lock (this.SyncLock)
                    {
                        this.handleKeepAlive();
                    }
                }
                // Idle channels are collected first and closed in a second loop; a channel
                // qualifies when X() and T() are both positive and ArrayCopier.m() is past T(),
                // the value that sendChannelData and incoming data move forward.
                lock (this.SyncLock)
                {
                    System.Collections.IEnumerator keys = EdiHashLookup.f(this.channelTable);
                    HeaderCollection idleChannels = new HeaderCollection();
                    Int64 now = ArrayCopier.m();
                    while (keys.MoveNext())
                    {
                        IChannel channel = (IChannel)EdiHashLookup.a(this.channelTable, keys.Current);
                        if (channel != null && channel.X() > 0 && channel.T() > 0 && now > channel.T())
                        {
                            idleChannels.Add(channel);
                        }
                    }
                    for (Int32 index = 0; index < idleChannels.Count; index++)
                    {
                        // A failure on one channel goes to reportChannelError and the loop moves
                        // on to the next.
                        try
                        {
                            this.closeChannel((IChannel)idleChannels[index]);
                        }
                        catch (PgpException ex)
                        {
                            this.reportChannelError(ex);
                        }
                    }
                }
            }
        }

        public void sendKeepAlive(Boolean wantReply)
        {
            ByteBuffer packet = SshSession2.createPacket(80);
            packet.tl("keepalive@openssh.com");
            packet.Q(wantReply);
            this.sendPacket(packet);
        }

        /// <summary>
        /// Runs only when no keepalive is in progress and the deadline has passed; sendingKeepAlive
        /// stops a nested call while this one is sending.
        /// </summary>
        protected internal void handleKeepAlive()
        {
            if (!this.sendingKeepAlive && ArrayCopier.m() > this.nextKeepAliveTime)
            {
                // The next deadline is set before sending, interval times 1000 ahead: with an
                // interval of 30 it becomes ArrayCopier.m() + 30000.
                this.nextKeepAliveTime = ArrayCopier.m() + this.getKeepAliveInterval() * 1000;
                this.sendingKeepAlive = true;
                // keepAliveMissed resets only when handlePacket sees a packet. With
                // keepAliveCountMax 5, five keepalives go out unanswered and the sixth attempt
                // calls U(1039, ...) and c(false, false) instead; a maximum of 0 never stops.
                this.keepAliveMissed++;
                try
                {
                    if (this.getKeepAliveCountMax() > 0 && this.keepAliveMissed > this.getKeepAliveCountMax())
                    {
                        this.U(1039, "SSH keep alive limit reached.");
                        this.c(false, false);
                    }
                    else
                    {
                        this.sendKeepAlive(true);
                    }
                }
                catch (System.Exception ex)
                {
                    // A failing send is passed to U with the exception's code and message rather
                    // than thrown, and sendingKeepAlive is cleared either way.
                    this.U(PgpException.P(ex), PgpException.o(ex));
                }
                this.sendingKeepAlive = false;
            }
        }

        /// <summary>
        /// Handles named properties: reader.a(name) picks the branch, and when reader.X() is true
        /// the branch returns the current value as text; otherwise it applies a value from the
        /// reader and the method returns an empty string. Names not matched go to the base class.
        /// </summary>
        protected internal override String getServerPropertyValue(ConfigReader reader)
        {
            // Property X: reading gives dhPrivateValue in hex, writing goes through
            // setPrivateKeyBytes, which needs dhGenerator and dhPrime already set.
            if (reader.a("X"))
            {
                if (reader.X())
                {
                    return this.getSharedSecretString();
                }
                this.setPrivateKeyBytes(reader.m());
            }
            else if (reader.a("SendLocalKeysAfterRemoteKeys"))
            {
                if (reader.X())
                {
                    return "" + this.isSendLocalKeys();
                }
                this.setSendLocalKeys(reader.a());
            }
            else if (reader.a("FailOnBadSSHVersion"))
            {
                if (reader.X())
                {
                    return "" + this.failOnBadVersion;
                }
                this.failOnBadVersion = reader.a();
            }
            else if (reader.a("SSHVersion"))
            {
                if (reader.X())
                {
                    return this.getRemoteVersionString();
                }
                this.setRemoteVersion(reader.m());
            }
            else if (reader.a("KeyRenegotiationThreshold"))
            {
                if (reader.X())
                {
                    return "" + this.getRenegotiationThreshold();
                }
                this.setRenegotiationThreshold(reader.f());
            }
            else if (reader.a("MaxWindowSize"))
            {
                if (reader.X())
                {
                    return "" + this.maxWindowSize;
                }
                this.maxWindowSize = reader.e();
            }
            else if (reader.a("MaxPacketSize"))
            {
                if (reader.X())
                {
                    return "" + this.maxPacketSize;
                }
                this.maxPacketSize = reader.e();
            }
            else if (reader.a("SSHKeyRenegotiate") && reader.X())
            {
                // SSHKeyRenegotiate is taken only when reader.X() holds, and then runs a full key
                // exchange and returns an empty string; otherwise the name falls through the chain
                // to the base class.
                this.beginKeyExchange();
            }
            else if (reader.a("SSHEncryptionAlgorithms"))
            {
                if (reader.X())
                {
                    return this.getEncryptionAlgorithmString();
                }
                this.setEncryptionNamesFromString(reader.m());
            }
            else if (reader.a("SSHMacAlgorithms"))
            {
                if (reader.X())
                {
                    return this.getMacAlgorithmString();
                }
                this.setMacFromString(reader.m());
            }
            else if (reader.a("SSHCompressionAlgorithms"))
            {
                // Getter and setter meet on the same field: getServerSigAlgs reads
                // compressionAlgorithms and setEncryptionFromString writes it.
                if (reader.X())
                {
                    return this.getServerSigAlgs();
                }
                this.setEncryptionFromString(reader.m());
            }
            else if (reader.a("SSHKeyExchangeAlgorithms"))
            {
                // Round trip through keyExchangeAlgorithms: setHostKeyFromString writes it and
                // getKeyExchangeAlgorithmString reads it.
                if (reader.X())
                {
                    return this.getKeyExchangeAlgorithmString();
                }
                this.setHostKeyFromString(reader.m());
            }
            else if (reader.a("SSHPublicKeyAlgorithms"))
            {
                // Round trip through hostKeyAlgorithms: setCompressionFromString writes it and
                // getHostKeyAlgorithmString reads it.
                if (reader.X())
                {
                    return this.getHostKeyAlgorithmString();
                }
                this.setCompressionFromString(reader.m());
            }
            else if (reader.a("PuttyCompatible"))
            {
                if (reader.X())
                {
                    return "" + this.puttyCompatible;
                }
                this.puttyCompatible = reader.a();
            }
            else if (reader.a("OpenSSHCompatible"))
            {
                if (reader.X())
                {
                    return "" + this.openSshCompatible;
                }
                this.openSshCompatible = reader.a();
            }
            else if (reader.a("LogSSHPackets"))
            {
                // Reading reports logLevel above 1; setting true raises logLevel to 3, setting
                // false caps it at 1 without raising a lower value.
                if (reader.X())
                {
                    return "" + (this.logLevel > 1);
                }
                if (reader.a())
                {
                    this.logLevel = 3;
                }
                else
                {
                    this.logLevel = (this.logLevel < 1 ? this.logLevel : 1);
                }
            }
            else if (reader.a("LogSSHPacketsBytes"))
            {
                // Setting false caps logLevel at 2, so level 3 drops to 2 and keeps type lines
                // without bytes.
                if (reader.X())
                {
                    return "" + (this.logLevel > 2);
                }
                if (reader.a())
                {
                    this.logLevel = 3;
                }
                else
                {
                    this.logLevel = (this.logLevel < 2 ? this.logLevel : 2);
                }
            }
            else if (reader.a("LogSFTPPackets"))
            {
                // Shares logLevel with LogSSHPackets and behaves the same way.
                if (reader.X())
                {
                    return "" + (this.logLevel > 1);
                }
                if (reader.a())
                {
                    this.logLevel = 3;
                }
                else
                {
                    this.logLevel = (this.logLevel < 1 ? this.logLevel : 1);
                }
            }
            else if (reader.a("LogSFTPFileData"))
            {
                if (reader.X())
                {
                    return "" + this.logSftpFileData;
                }
                this.logSftpFileData = reader.a();
            }
            else if (reader.a("LogDebug"))
            {
                if (reader.X())
                {
                    return "" + this.logDebug;
                }
                this.logDebug = reader.a();
            }
            else if (reader.a("ExpectRawSignature"))
            {
                if (reader.X())
                {
                    return "" + this.expectRawSignature;
                }
                this.expectRawSignature = reader.a();
            }
            else if (reader.a("UseBugCompatibleHMAC"))
            {
                if (reader.X())
                {
                    return "" + this.useBugCompatibleHmac;
                }
                this.useBugCompatibleHmac = reader.a();
            }
            else if (reader.a("SSHHostIP") && reader.X())
            {
                // SSHHostIP is read-only here; a write matches no later name and reaches the base
                // class.
                return this.Sc();
            }
            else if (reader.a("SendEOFBeforeCloseChannel"))
            {
                if (reader.X())
                {
                    return "" + this.sendEofBeforeClose;
                }
                this.sendEofBeforeClose = reader.a();
            }
            else if (reader.a("IgnoreInvalidPackets"))
            {
                if (reader.X())
                {
                    return "" + this.ignoreInvalidPackets;
                }
                this.ignoreInvalidPackets = reader.a();
            }
            else if (reader.a("SSHKeepAliveInterval"))
            {
                if (reader.X())
                {
                    return "" + this.keepAliveInterval;
                }
                this.keepAliveInterval = reader.e();
            }
            else
            {
                if (reader.a("SSHKeepAliveCountMax"))
                {
                    if (reader.X())
                    {
                        return "" + this.keepAliveCountMax;
                    }
                    this.keepAliveCountMax = reader.e();
                }
                else if (reader.a("MaxChannelCount"))
                {
                    if (reader.X())
                    {
                        return "" + this.maxChannelCount;
                    }
                    this.maxChannelCount = reader.e();
                }
                else if (reader.a("DefaultChannelIdleTimeout"))
                {
                    if (reader.X())
                    {
                        return "" + this.channelIdleTimeout;
                    }
                    this.channelIdleTimeout = reader.e();
                }
                else if (reader.a("LogLevel"))
                {
                    if (reader.X())
                    {
                        return "" + this.logLevel;
                    }
                    this.logLevel = reader.e();
                }
                else if (reader.a("AcceptData") && !ArrayUtilities.iV(reader.T()))
                {
                    // Per-channel properties need reader.T() for which ArrayUtilities.iV is false;
                    // getChannelById throws 1021 when no channel has that id.
                    if (reader.X())
                    {
                        return "" + this.getChannelById(reader.T()).TO();
                    }
                    this.getChannelById(reader.T()).z(reader.a());
                }
                else if (reader.a("SSHVersionPattern"))
                {
                    if (reader.X())
                    {
                        return this.versionPattern;
                    }
                    // Stored without checking; the new pattern applies to later version checks
                    // only.
                    this.versionPattern = reader.o();
                }
                else if (reader.a("MaxChannelDataLength") && !ArrayUtilities.iV(reader.T()))
                {
                    if (reader.X())
                    {
                        return "" + this.getChannelById(reader.T()).v();
                    }
                    this.getChannelById(reader.T()).y(reader.e());
                }
                else if (reader.a("ChannelDataEOL") && !ArrayUtilities.iV(reader.T()))
                {
                    if (reader.X())
                    {
                        return this.getChannelById(reader.T()).s();
                    }
                    this.getChannelById(reader.T()).T(reader.m());
                }
                else if (reader.a("ChannelDataEOLFound") && !ArrayUtilities.iV(reader.T()) && reader.X())
                {
                    // Read-only; a write reaches the base class.
                    return "" + this.getChannelById(reader.T()).c();
                }
                else if (reader.a("UseStrictKeyExchange"))
                {
                    if (reader.X())
                    {
                        return "" + this.strictKexMode;
                    }
                    this.strictKexMode = reader.e();
                }
                else if (reader.a("NegotiatedStrictKex") && reader.X())
                {
                    return "" + this.isNegotiatedStrictKex();
                }
                else if (reader.a("MaskPublicKeys"))
                {
                    if (reader.X())
                    {
                        // Returns the literal strings True or False.
                        return this.maskPublicKeys ? "True" : "False";
                    }
                    this.maskPublicKeys = reader.a();
                }
                else
                {
                    return base.getServerPropertyValue(reader);
                }
            }
            return "";
        }

        public String bytesToString(Byte[] data)
        {
            return ChannelRequestCodec.DecodeText(data);
        }

        public Byte[] stringToBytes(String text)
        {
            return ChannelRequestCodec.EncodeText(text);
        }

        /// <summary>
        /// Every outgoing packet starts here; the type numbers passed in match the names listed in
        /// describePacket.
        /// </summary>
        public static ByteBuffer createPacket(Byte packetType)
        {
            return ChannelRequestCodec.CreateByteMessage(packetType);
        }

        /// <summary>
        /// Empty hook called once from the constructor, after resetState.
        /// </summary>
        protected internal virtual void OnInitialize()
        {
        }

        /// <summary>
        /// Sends without waiting for keys and without the non-blocking path.
        /// </summary>
        protected internal void sendPacket(ByteBuffer packet)
        {
            this.sendPacketWait(packet, false);
        }

        /// <summary>
        /// waitForKeys true makes writePacket wait until keys are in force and no rekey is under
        /// way.
        /// </summary>
        protected internal void sendPacketWait(ByteBuffer packet, Boolean waitForKeys)
        {
            this.writePacket(packet, waitForKeys, false);
        }

        /// <summary>
        /// Virtual; 4 is the state NEWKEYS handling sets.
        /// </summary>
        protected internal virtual Boolean isKeysExchanged()
        {
            return this.keyExchangeState == 4;
        }

        /// <summary>
        /// Builds one SSH binary packet from a buffer whose first five bytes are left free for the
        /// length and padding-length fields, then compresses, pads, authenticates, encrypts and
        /// writes it. Only one packet is in flight: sending is claimed under SyncLock and cleared
        /// on every exit. With nonBlocking, waits for keys throw 1133 and socket stalls come out as
        /// 135, with the unsent tail queued in pendingOutput.
        /// </summary>
        protected internal void writePacket(ByteBuffer packet, Boolean waitForKeys, Boolean nonBlocking)
        {
            lock (this.SyncLock)
            {
                // Another thread is building or writing a packet; processIncoming keeps the input
                // side moving while this one waits.
                while (this.sending)
                {
                    this.processIncoming();
                }
                if (waitForKeys)
                {
                    // Throws 1133 instead of waiting when nonBlocking; sendChannelDataNonBlocking
                    // turns that into 135 with flag 2.
                    while (!this.isKeysExchanged() || this.renegotiating)
                    {
                        if (nonBlocking)
                        {
                            throw new PgpException(1133, "would block, reason: key reExchange");
                        }
                        this.processIncoming();
                    }
                }
                // Claimed under the lock but released only after encryption and writing, which run
                // outside it except for the final write block.
                this.sending = true;
            }
            try
            {
                // Leftover bytes of an earlier packet must reach the socket before this one, since
                // the peer reads one continuous stream; if flushing fails, sending is released and
                // the error passes on.
                this.flushPendingOutput(nonBlocking);
            }
            catch (PgpException flushEx)
            {
                this.sending = false;
                throw flushEx;
            }
            // Logged before compression and encryption, so the log shows the packet as built.
            this.logPacket(packet, true);
            Byte[] output = null;
            // Length as packet.m() reports it, counting the five reserved bytes; compression
            // replaces it with 5 plus the compressed size.
            Int32 payloadLength = packet.m();
            Int32 totalLength = 0;
            Int32 paddingLength = 0;
            try
            {
                // With a compressor, the data after the five reserved bytes is replaced by its
                // compressed form in compressBuffer.
                if (this.compressor != null)
                {
                    Int32 compressedLength = 0;
                    // The two header bytes go out once per compressor, ahead of the first packet's
                    // data.
                    if (!this.compressHeaderWritten)
                    {
                        ArrayCopier.m(zlibHeader, 0, this.compressBuffer, 0, zlibHeader.Length);
                        compressedLength += zlibHeader.Length;
                        this.compressHeaderWritten = true;
                    }
                    Byte[] data = packet.P();
                    // Compresses in chunks of at most 65530 bytes starting at offset 5: for
                    // packet.m() = 70005 the chunks are 65530 and 4470 bytes.
                    Int32 offset = 5;
                    Int32 chunk = 0;
                    while (offset < payloadLength)
                    {
                        this.compressor.beginEncryption();
                        chunk = ((payloadLength - offset) < 65530 ? (payloadLength - offset) : 65530);
                        this.compressor.i(data, offset, chunk);
                        do
                        {
                            // compressBuffer grows by 65536 only when exactly full, so bM always
                            // gets free space; the loop repeats until compressor.h() holds.
                            if (this.compressBuffer.Length == compressedLength)
                            {
                                Byte[] grown = new Byte[compressedLength + 65536];
                                ArrayCopier.m(this.compressBuffer, 0, grown, 0, compressedLength);
                                this.compressBuffer = grown;
                            }
                            this.compressor.P();
                            compressedLength += this.compressor.bM(this.compressBuffer, compressedLength, (this.compressBuffer.Length - compressedLength));
                        }
                        while (!this.compressor.h());
                        compressedLength += this.compressor.B(this.compressBuffer, compressedLength, (this.compressBuffer.Length - compressedLength));
                        offset += chunk;
                    }
                    // The compressed size replaces the original length; the copies below take
                    // payloadLength - 5 bytes from compressBuffer.
                    payloadLength = 5 + compressedLength;
                }
                if (this.isOutputAead())
                {
                    // AEAD layout: four-byte length, padded body, 16-byte tag. ArrayUtilities.Vi
                    // sizes the padded body from payloadLength + 4 (at least 16) and outBlockSize,
                    // and the length field gets totalLength - 4 - 16, leaving out the length bytes
                    // and the tag.
                    totalLength = 4 + ArrayUtilities.Vi(System.Math.Max(payloadLength + 4, 16), this.outBlockSize) + 16;
                    // Padding sits between the payload and the tag.
                    paddingLength = totalLength - payloadLength - 16;

                    output = new Byte[totalLength];
                    ArrayUtilities.v(totalLength - 4 - 16, output, 0, 4);
                    output[4] = (Byte)paddingLength;
                    // Payload comes from compressBuffer when compressing, otherwise from the
                    // packet itself, in both cases placed from offset 5.
                    if (this.compressor != null)
                    {
                        ArrayCopier.m(this.compressBuffer, 0, output, 5, payloadLength - 5);
                    }
                    else
                    {
                        packet.m(5, payloadLength - 5, output, 5);
                    }
                    // CfbCipher.m is applied to the padding span right after the payload.
                    CfbCipher.m(output, totalLength - paddingLength - 16, paddingLength);
                    try
                    {
                        // When outCipher.a() is 16 the length bytes first go through
                        // chachaPacketLength with clientCounter as nonce; when it is 15 the span
                        // between length and tag must be a multiple of 16 or the packet is refused
                        // with 1014.
                        if (this.outCipher.a() == 16)
                        {
                            this.chachaPacketLength(output, 0, this.clientCounter, output, 0, false);
                        }
                        else if (this.outCipher.a() == 15 && ((totalLength - 4 - 16) % 16) != 0)
                        {
                            throw new PgpException(1014, "Invalid packet.");
                        }
                        // A copy of the four length bytes, already transformed when a() is 16, is
                        // passed with clientCounter to outCipher.r before u runs over the body
                        // from offset 4 and the result is copied back in place.
                        Byte[] header = new Byte[4];
                        ArrayCopier.m(output, 0, header, 0, 4);
                        this.outCipher.r(this.clientCounter, 16, header, true);
                        Byte[] encrypted = this.outCipher.u(output, 4, totalLength - 4 - 16, true);
                        ArrayCopier.m(encrypted, 0, output, 4, encrypted.Length);
                        // The AEAD counter advances once per packet, not per block.
                        SshSession2.incrementCounter(this.clientCounter);
                    }
                    catch (System.Exception aeadEx)
                    {
                        String message = "Packet encryption failed: " + PgpException.o(aeadEx);
                        throw new PgpException(1014, message);
                    }
                }
                else
                {
                    // ETM leaves the length field out of the padded span: padding is sized on
                    // payloadLength - 4 + 4 (at least 12), and four bytes are added back for the
                    // length.
                    if (this.outEtm)
                    {
                        Int32 paddedLength = ArrayUtilities.Vi(System.Math.Max(payloadLength - 4 + 4, 12), this.outBlockSize);
                        totalLength = paddedLength + 4;
                    }
                    else
                    {
                        // Non-ETM sizes padding over the whole packet including the length field,
                        // at least 16 bytes.
                        totalLength = ArrayUtilities.Vi(System.Math.Max(payloadLength + 4, 16), this.outBlockSize);
                    }
                    // Padding is whatever the sizing adds beyond the payload and its five header
                    // bytes; the count goes into byte 4.
                    paddingLength = totalLength - payloadLength;

                    // The MAC is appended after totalLength, so the array is outMacLength bytes
                    // longer; the length field carries totalLength - 4.
                    output = new Byte[totalLength + this.outMacLength];
                    ArrayUtilities.v(totalLength - 4, output, 0, 4);
                    output[4] = (Byte)paddingLength;
                    if (this.compressor != null)
                    {
                        ArrayCopier.m(this.compressBuffer, 0, output, 5, payloadLength - 5);
                    }
                    else
                    {
                        packet.m(5, payloadLength - 5, output, 5);
                    }
                    CfbCipher.m(output, totalLength - paddingLength, paddingLength);
                    // ETM encrypts before the MAC so the MAC covers ciphertext; bytes 0 to 3 stay
                    // plain.
                    if (this.outCipher != null && this.outEtm)
                    {
                        this.encryptCtr(this.clientCounter, output, 4, totalLength - 4, output, 4, false);
                    }
                    // HMAC input is the sequence number from ArrayUtilities.iE followed by the
                    // whole packet; the result is cut to outMacLength bytes after totalLength.
                    if (this.outHmac != null)
                    {
                        this.outHmac.N();
                        Byte[] sequence = ArrayUtilities.iE(this.outSequence);
                        this.outHmac.l(sequence, false);
                        this.outHmac.i(output, 0, totalLength, true);
                        ArrayCopier.m(this.outHmac.ij(), 0, output, totalLength, this.outMacLength);
                    }
                    else if (this.outUmac != null)
                    {
                        // UMAC takes the packet first and the sequence number, through
                        // ArrayUtilities.iK, in Cs; its output is cut to outMacLength.
                        this.outUmac.c(output, 0, totalLength);
                        this.outUmac.Cs(ArrayUtilities.iK(this.outSequence));
                        ArrayCopier.m(this.outUmac.iy(), 0, output, totalLength, this.outMacLength);
                    }
                    // Non-ETM encrypts after the MAC, so the MAC covers plaintext and the length
                    // field is encrypted too, while the MAC bytes stay plain.
                    if (this.outCipher != null && !this.outEtm)
                    {
                        this.encryptCtr(this.clientCounter, output, 0, totalLength, output, 0, false);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure while building ends the connection through c(false, false); the
                // finally clears sending and calls EdiHashLookup.k on SyncLock even if closing
                // fails, and the error is thrown as 1014.
                String message = "Error encrypting packet: " + PgpException.o(ex);
                try
                {
                    this.c(false, false);
                }
                finally
                {
                    lock (this.SyncLock)
                    {
                        this.sending = false;
                        EdiHashLookup.k(this.SyncLock);
                    }
                }
                throw new PgpException(ex, 1014, message);
            }
            // Writing and the updates of the sequence number and byte count happen under one lock.
            lock (this.SyncLock)
            {
                PgpException blocked = null;
                try
                {
                    // nonBlocking goes through writeRawNonBlocking, which queues an unsent tail
                    // and throws 135; otherwise Q writes the whole array.
                    if (nonBlocking)
                    {
                        this.writeRawNonBlocking(output, totalLength + this.outMacLength);
                    }
                    else
                    {
                        this.Q(output, 0, totalLength + this.outMacLength, 1);
                    }
                }
                catch (System.Exception sendEx)
                {
                    // A 135 is kept and rethrown after the bookkeeping, because its unsent bytes
                    // already sit in pendingOutput and the packet counts as sent; any other
                    // failure ends the connection and is thrown as 1000.
                    if (sendEx is PgpException && ((PgpException)sendEx).y() == 135)
                    {
                        blocked = (PgpException)sendEx;
                    }
                    else
                    {
                        try
                        {
                            this.c(false, false);
                        }
                        finally
                        {
                            this.sending = false;
                        }
                        String message = "Error sending packet: " + PgpException.o(sendEx);
                        throw new PgpException(sendEx, 1000, message);
                    }
                }
                // The sequence number grows once per packet sent or queued; the rekey count adds
                // totalLength, without the MAC, only while keys are in force.
                this.outSequence++;
                this.sending = false;
                if (this.keyExchangeState == 4)
                {
                    this.bytesSinceKeyExchange += totalLength;
                }
                if (blocked != null)
                {
                    throw blocked;
                }
                // EdiHashLookup.k on SyncLock ends a successful send, as it does on the failure
                // path above.
                EdiHashLookup.k(this.SyncLock);
            }
        }

        /// <summary>
        /// Under SyncLock, drains input until no packet is being written and no receiveMatching is
        /// waiting, then lets the base class run; channelsAdjusting stops a nested call from
        /// draining again.
        /// </summary>
        internal override void onReadyCheck()
        {
            if (this.tS())
            {
                lock (this.SyncLock)
                {
                    if (!this.channelsAdjusting)
                    {
                        this.channelsAdjusting = true;
                        while (this.sending || this.waitingForPacket)
                        {
                            this.processIncoming();
                        }
                    }
                    base.onReadyCheck();
                    this.channelsAdjusting = false;
                    EdiHashLookup.k(this.SyncLock);
                }
            }
        }

        /// <summary>
        /// Returns the oldest queued packet, running processIncoming until one is queued; throws
        /// 1001 once tS() is false with nothing queued. The finally removes the head after it was
        /// read, so each packet is returned once.
        /// </summary>
        protected internal ByteBuffer receivePacket()
        {
            lock (this.SyncLock)
            {
                while (this.pendingPackets.Count == 0)
                {
                    this.processIncoming();
                    if (!this.tS())
                    {
                        throw new PgpException(1001, "Encountered error while waiting for packet: remote end disconnected.");
                    }
                }
                try
                {
                    return (ByteBuffer)this.pendingPackets[0];
                }
                finally
                {
                    this.pendingPackets.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Logs, then sends DISCONNECT (type 1) carrying the reason code, the description and an
        /// empty string.
        /// </summary>
        protected internal void sendDisconnect(Int32 reasonCode, String description)
        {
            this.logInfo("Disconnecting: [" + reasonCode + "] " + description);
            ByteBuffer packet = SshSession2.createPacket(1);
            packet.th(reasonCode);
            packet.tl(description);
            packet.tl("");
            this.sendPacket(packet);
        }

        /// <summary>
        /// The message goes out before c(false, false), so it is written before the close.
        /// </summary>
        protected internal void disconnect(Int32 reasonCode, String description)
        {
            this.sendDisconnect(reasonCode, description);
            this.c(false, false);
        }

        /// <summary>
        /// Checks a signature over data with certificate's key and returns the result of YLb.o.
        /// algorithm picks the hash: rsa-sha2-256 gives SHA256, rsa-sha2-512 gives SHA512, and
        /// every other name SHA1.
        /// </summary>
        protected internal Boolean verifySignature(Certificate certificate, String algorithm, Byte[] signatureBlob, Byte[] data)
        {
            ByteBuffer blob = new ByteBuffer(signatureBlob);
            Byte[] signature = null;
            // With expectRawSignature the whole blob is the signature; otherwise the blob opens
            // with a name that must equal algorithm when algorithm is non-empty, else 1010, and
            // the signature follows it.
            if (this.expectRawSignature)
            {
                signature = signatureBlob;
            }
            else
            {
                String foundAlgorithm = blob.te();
                if (algorithm.Length > 0 && !algorithm.Equals(foundAlgorithm))
                {
                    String message = "Cannot verify signature: found public key algorithm \"" + foundAlgorithm + "\" while parsing signature blob; expected \"" + algorithm + "\".";
                    throw new PgpException(1010, message);
                }
                signature = blob.tG();
            }
            String hashName = "SHA1";
            if (algorithm.Equals("rsa-sha2-256"))
            {
                hashName = "SHA256";
            }
            else if (algorithm.Equals("rsa-sha2-512"))
            {
                hashName = "SHA512";
            }
            // For wT() = 3 the signature holds two values read with tG; each goes through
            // EcKeyParameters.s with keyParameters.s(), and the two results are joined into one
            // array before verification.
            if (certificate.wT() == 3)
            {
                EcKeyParameters keyParameters = (EcKeyParameters)CertificateChainValidator.r(certificate);
                ByteBuffer signatureParts = new ByteBuffer(signature);
                ResultBuffer combined = new ResultBuffer();
                combined.B(EcKeyParameters.s(signatureParts.tG(), keyParameters.s()));
                combined.B(EcKeyParameters.s(signatureParts.tG(), keyParameters.s()));
                signature = combined.G();
            }
            Boolean valid = YLb.o(certificate, signature, data, hashName);
            return valid;
        }

        /// <summary>
        /// Drops a single leading zero byte from BigNumber.e() and keeps the rest; null stays null.
        /// { 0x00, 0x80, 0x01 } becomes { 0x80, 0x01 }, and { 0x00, 0x00, 0x01 } only loses its
        /// first byte.
        /// </summary>
        private static Byte[] toUnsignedBytes(BigNumber number)
        {
            if (number == null)
            {
                return null;
            }
            Byte[] bytes = number.e();
            if (bytes[0] == 0)
            {
                bytes = ArrayUtilities.Q(bytes, 1, bytes.Length - 1);
            }
            return bytes;
        }

        /// <summary>
        /// Builds .NET key parameters for the certificate's key by wT(): 1 gives RSAParameters, 3
        /// and 4 whatever CertificateChainValidator.Q and .i return, and any other value
        /// DSAParameters. With publicOnly false a private key is required, and if Dq() throws or
        /// yields null the result is null; null also comes back when neither key exists.
        /// </summary>
        public static Object getKeyParameters(Certificate certificate, Boolean publicOnly)
        {
            if (certificate.wT() == 1)
            {
                Ywm privateKey = null;
                if (!publicOnly)
                {
                    // Any exception from Dq() is swallowed; the null check below turns it into a
                    // null result.
                    try
                    {
                        privateKey = (Ywm)certificate.Dq();
                    }
                    catch (System.Exception)
                    {
                    }
                    if (privateKey == null)
                    {
                        return null;
                    }
                }
                Ywf publicKey = (Ywf)certificate.Da();
                if (privateKey == null && publicKey == null)
                {
                    return null;
                }
                System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters();
                // Public values go in first; private values then overwrite Modulus, and Exponent
                // comes from the private key only when it is a YwD, which also supplies the CRT
                // parts.
                if (publicKey != null)
                {
                    parameters.Modulus = SshSession2.toUnsignedBytes(publicKey.ZO());
                    parameters.Exponent = SshSession2.toUnsignedBytes(publicKey.Zq());
                }
                if (privateKey != null)
                {
                    parameters.Modulus = SshSession2.toUnsignedBytes(privateKey.ZO());
                    parameters.D = SshSession2.toUnsignedBytes(privateKey.ZK());
                    if (privateKey is YwD)
                    {
                        YwD crtKey = (YwD)privateKey;
                        parameters.Exponent = SshSession2.toUnsignedBytes(crtKey.ZV());
                        parameters.P = SshSession2.toUnsignedBytes(crtKey.ZI());
                        parameters.Q = SshSession2.toUnsignedBytes(crtKey.ZF());
                        parameters.DP = SshSession2.toUnsignedBytes(crtKey.ZC());
                        parameters.DQ = SshSession2.toUnsignedBytes(crtKey.ZR());
                        parameters.InverseQ = SshSession2.toUnsignedBytes(crtKey.ZU());
                    }
                }
                return parameters;
            }
            // Types 3 and 4 follow the same private and public rule and hand both keys to
            // CertificateChainValidator.
            if (certificate.wT() == 3)
            {
                YTu ecPrivateKey = null;
                if (!publicOnly)
                {
                    try
                    {
                        ecPrivateKey = (YTu)certificate.Dq();
                    }
                    catch (System.Exception)
                    {
                    }
                    if (ecPrivateKey == null)
                    {
                        return null;
                    }
                }
                YTO ecPublicKey = (YTO)certificate.Da();
                if (ecPrivateKey == null && ecPublicKey == null)
                {
                    return null;
                }
                return CertificateChainValidator.Q(ecPrivateKey, ecPublicKey);
            }
            if (certificate.wT() == 4)
            {
                YDX edPrivateKey = null;
                if (!publicOnly)
                {
                    try
                    {
                        edPrivateKey = (YDX)certificate.Dq();
                    }
                    catch (System.Exception)
                    {
                    }
                    if (edPrivateKey == null)
                    {
                        return null;
                    }
                }
                YmZ edPublicKey = (YmZ)certificate.Da();
                if (edPrivateKey == null && edPublicKey == null)
                {
                    return null;
                }
                return CertificateChainValidator.i(edPrivateKey, edPublicKey);
            }
            else
            {
                YTH dsaPrivateKey = null;
                if (!publicOnly)
                {
                    try
                    {
                        dsaPrivateKey = (YTH)certificate.Dq();
                    }
                    catch (System.Exception)
                    {
                    }
                    if (dsaPrivateKey == null)
                    {
                        return null;
                    }
                }
                YTP dsaPublicKey = (YTP)certificate.Da();
                if (dsaPrivateKey == null && dsaPublicKey == null)
                {
                    return null;
                }
                System.Security.Cryptography.DSAParameters parameters = new System.Security.Cryptography.DSAParameters();
                YwZ domain = null;
                // Domain values come from the public key when there is one, else from the private
                // key; without either they stay unset.
                if (dsaPublicKey != null)
                {
                    parameters.Y = SshSession2.toUnsignedBytes(dsaPublicKey.ZY());
                    domain = dsaPublicKey.Zn();
                }
                if (dsaPrivateKey != null)
                {
                    parameters.X = SshSession2.toUnsignedBytes(dsaPrivateKey.ZJ());
                    if (dsaPublicKey == null)
                    {
                        domain = dsaPrivateKey.Zn();
                    }
                }
                if (domain != null)
                {
                    parameters.P = SshSession2.toUnsignedBytes(domain.Zp());
                    parameters.G = SshSession2.toUnsignedBytes(domain.ZW());
                    parameters.Q = SshSession2.toUnsignedBytes(domain.Zb());
                }
                return parameters;
            }
        }

        protected internal void writeSignature(ByteBuffer packet, Byte[] data, String algorithm)
        {
            try
            {
                Byte[] signature = null;

                String hashName = "SHA1";
                if (algorithm.Equals("ssh-rsa-cert-v01@openssh.com"))
                {
                    algorithm = "ssh-rsa";
                }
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
                signature = YLb.Q(this.hostKey, data, hashName);

                // The written name follows the key type: for wT() = 1 the given algorithm, or
                // ssh-rsa when ArrayUtilities.iV(algorithm) holds; for 3 and 4 the name from
                // keyParameters.fmc; otherwise the given algorithm or ssh-dss.
                String signatureName = "";
                if (this.hostKey.wT() == 1)
                {
                    if (!ArrayUtilities.iV(algorithm))
                    {
                        signatureName = algorithm;
                    }
                    else
                    {
                        signatureName = "ssh-rsa";
                    }
                }
                else if (this.hostKey.wT() == 3 || this.hostKey.wT() == 4)
                {
                    EcKeyParameters keyParameters;
                    if (this.hostKey.wT() == 3)
                    {
                        keyParameters = (EcKeyParameters)CertificateChainValidator.r(this.hostKey);
                    }
                    else
                    {
                        keyParameters = (EcKeyParameters)CertificateChainValidator.c(this.hostKey);
                    }
                    // fmc values 0 to 4 map to the five names below; any other value leaves
                    // signatureName empty.
                    switch ((Int32)keyParameters.fmc)
                    {
                        case 0:
                            {
                                signatureName = "ecdsa-sha2-nistp256";
                                break;
                            }
                        case 1:
                            {
                                signatureName = "ecdsa-sha2-nistp384";
                                break;
                            }
                        case 2:
                            {
                                signatureName = "ecdsa-sha2-nistp521";
                                break;
                            }
                        case 3:
                            {
                                signatureName = "ssh-ed25519";
                                break;
                            }
                        case 4:
                            {
                                signatureName = "ssh-ed448";
                                break;
                            }
                    }
                    // When keyParameters.vd() is false the signature is split into two equal
                    // halves, 64 bytes into 0 to 31 and 32 to 63, and each half goes through
                    // CipherFactory.PH into a new buffer that replaces the signature.
                    if (!keyParameters.vd())
                    {
                        ByteBuffer encoded = new ByteBuffer();
                        Int32 half = signature.Length / 2;
                        encoded.tB(CipherFactory.PH(ArrayUtilities.Q(signature, 0, half)));
                        encoded.tB(CipherFactory.PH(ArrayUtilities.Q(signature, half, half)));
                        signature = encoded.v();
                    }
                }
                else
                {
                    if (!ArrayUtilities.iV(algorithm))
                    {
                        signatureName = algorithm;
                    }
                    else
                    {
                        signatureName = "ssh-dss";
                    }
                }
                // The leading value is the name length plus the signature length plus 8, written
                // before the name and the signature.
                packet.th((signatureName.Length + signature.Length) + 8);
                packet.tl(signatureName);
                packet.tB(signature);
            }
            catch (System.Exception ex)
            {
                String message = "Cannot sign data: " + PgpException.o(ex);
                throw new PgpException(1013, message);
            }
        }

        /// <summary>
        /// Sends one CHANNEL_DATA (type 94) without a window check of its own, then calls
        /// channel.G(length); when X() is positive the value checked by checkKeepAliveAndRekey is
        /// set through channel.i to ArrayCopier.m() + X() times v.
        /// </summary>
        protected internal virtual void sendChannelData(IChannel channel, Byte[] data, Int32 offset, Int32 length)
        {
            ByteBuffer packet = SshSession2.createPacket(94);
            packet.th(channel.getChannelNumber());
            packet.G(data, offset, length);
            this.sendPacket(packet);
            channel.G(length);
            if (channel.X() > 0)
            {
                channel.i(ArrayCopier.m() + (channel.X() * ((ChannelLifecycle)this).v));
            }
        }

        /// <summary>
        /// Sends length bytes in chunks, waiting on processIncoming while channel.Tv() is 0; fails
        /// with 1001 if tS() turns false or channel.Tp() holds during the wait. Each chunk, sized
        /// by channel.Q(remaining, maxPacketSize), is sent under SyncLock, so other packets can go
        /// out between chunks.
        /// </summary>
        protected internal virtual void sendChannelDataBlocking(IChannel channel, Byte[] data, Int32 offset, Int32 length)
        {
            Int32 sent = 0;
            Int32 chunk = 0;
            while (sent < length)
            {
                while (channel.Tv() == 0)
                {
                    this.processIncoming();
                    if (!this.tS() || channel.Tp())
                    {
                        throw new PgpException(1001, "Cannot send channel data: remote end disconnected before adjusting window.");
                    }
                }
                lock (this.SyncLock)
                {
                    chunk = channel.Q(length - sent, this.maxPacketSize);
                    this.sendChannelData(channel, data, offset + sent, chunk);
                    sent += chunk;
                }
            }
        }

        /// <summary>
        /// Sends the whole array through the blocking path.
        /// </summary>
        protected internal void sendChannelBytes(IChannel channel, Byte[] data)
        {
            this.sendChannelDataBlocking(channel, data, 0, data.Length);
        }

        /// <summary>
        /// Sends without blocking, keeping progress in channel.TT() so a caller can retry after a
        /// 135. Bits in Tq() record why it stopped: 1 for a zero remote window, 2 for key exchange,
        /// 4 for a stalled socket; onWindowAdjust and onKeyExchangeComplete clear them.
        /// </summary>
        protected internal void sendChannelDataNonBlocking(IChannel channel, Byte[] data, Int32 offset, Int32 length)
        {
            int chunk;
            // Progress restarts at 0 on every call, and a channel whose TH() is false is refused
            // at once with 135.
            channel.Jf(0);
            if (!channel.TH())
            {
                throw new PgpException(135, "The channel is blocked. Please try to send later.");
            }
            while (channel.TT() < length)
            {
                if (!this.isKeysExchanged())
                {
                    channel.Jy(channel.Tq() | 2);
                    throw new PgpException(135, "The channel key-reexchange is started. Please try to send later.");
                }
                if (channel.Tv() == 0)
                {
                    channel.Jy(channel.Tq() | 1);
                    throw new PgpException(135, "The channel's remote window is 0. Please try to send later.");
                }

                // Each chunk starts at offset plus the bytes already counted in TT().
                chunk = channel.Q(length - channel.TT(), this.maxPacketSize);
                ByteBuffer packet = SshSession2.createPacket(94);
                packet.th(channel.getChannelNumber());
                packet.G(data, offset + channel.TT(), chunk);
                try
                {
                    this.writePacket(packet, false, true);
                }
                catch (PgpException ex)
                {
                    // 135 from the socket means the encrypted packet was queued in pendingOutput,
                    // so the chunk counts as sent and flag 4 is set before rethrowing.
                    if (ex.y() == 135)
                    {
                        channel.G(chunk);
                        channel.Jf(channel.TT() + chunk);
                        channel.Jy(channel.Tq() | 4);
                    }
                    else if (ex.y() == 1133)
                    {
                        // 1133 means writePacket would have waited for keys, and 1130 that older
                        // queued bytes could not be flushed; both become 135, with flag 2 or 4,
                        // and nothing is counted.
                        channel.Jy(channel.Tq() | 2);
                        throw new PgpException(135, "Operation would block");
                    }
                    else if (ex.y() == 1130)
                    {
                        channel.Jy(channel.Tq() | 4);
                        throw new PgpException(135, "Operation would block.");
                    }
                    throw ex;
                }
                // On success the chunk is counted against the window and the progress.
                channel.G(chunk);
                channel.Jf(channel.TT() + chunk);
            }
        }

        /// <summary>
        /// Writes raw bytes through writePacketRaw. On 135 every open channel gets flag 4 and
        /// pendingOutput.m takes data from getInputLength() for length - getInputLength() bytes, so
        /// flushPendingOutput can send them later; the exception is always rethrown.
        /// </summary>
        protected internal void writeRawNonBlocking(Byte[] data, Int32 length)
        {
            try
            {
                this.writePacketRaw(data, 0, length);
            }
            catch (PgpException ex)
            {
                if (ex.y() == 135)
                {
                    System.Collections.IEnumerator keys = EdiHashLookup.f(this.channelTable);
                    while (keys.MoveNext())
                    {
                        IChannel channel = (IChannel)EdiHashLookup.a(this.channelTable, keys.Current);
                        channel.Jy(channel.Tq() | 4);
                    }
                    this.pendingOutput.m(data, this.getInputLength(), (length - this.getInputLength()));
                }
                throw ex;
            }
        }

        /// <summary>
        /// Waits for a packet whose type is in expectedTypes and returns it; an empty list takes
        /// the next packet of any type. Other packets are handed to handlePacket meanwhile, and
        /// waitingForPacket tells onReadyCheck a wait is under way.
        /// </summary>
        protected internal ByteBuffer receiveMatching(Byte[] expectedTypes)
        {
            lock (this.SyncLock)
            {
                this.waitingForPacket = true;
                ByteBuffer packet = null;
                try
                {
                    while (this.waitingForPacket)
                    {
                        packet = this.receivePacket();
                        if (packet != null)
                        {
                            Int32 index = 0;
                            while (index < expectedTypes.Length && this.waitingForPacket)
                            {
                                // waitingForPacket turns false at the first matching type, which
                                // also ends the scan.
                                this.waitingForPacket = SshSession2.getPacketType(packet) != expectedTypes[index];
                                index++;
                            }
                            if (expectedTypes.Length == 0)
                            {
                                this.waitingForPacket = false;
                            }
                            if (this.waitingForPacket)
                            {
                                // The return value of handlePacket is not used here.
                                this.handlePacket(packet);
                            }
                        }
                    }
                    return packet;
                }
                finally
                {
                    // Cleared in finally, so an exception from receivePacket does not leave
                    // onReadyCheck waiting on this flag.
                    this.waitingForPacket = false;
                    EdiHashLookup.k(this.SyncLock);
                }
            }
        }

        protected internal ByteBuffer receiveByte(Byte packetType)
        {
            Byte[] expectedTypes = new Byte[1];
            expectedTypes[0] = packetType;
            return this.receiveMatching(expectedTypes);
        }

        protected internal ByteBuffer sendAndReceiveByte(ByteBuffer packet, Byte expectedType)
        {
            ByteBuffer request = packet;
            Byte[] expectedTypes = new Byte[1];
            expectedTypes[0] = expectedType;
            return this.sendAndReceive(request, expectedTypes);
        }

        /// <summary>
        /// SyncLock is held across the send and the wait, so another thread's receive cannot take
        /// the reply in between; the lock is re-entrant, so the nested locks in sendPacket and
        /// receiveMatching do not block.
        /// </summary>
        protected internal ByteBuffer sendAndReceive(ByteBuffer packet, Byte[] expectedTypes)
        {
            lock (this.SyncLock)
            {
                this.sendPacket(packet);
                return this.receiveMatching(expectedTypes);
            }
        }

        /// <summary>
        /// Starts a connection's SSH layer from scratch: no ciphers, MACs or compression, sequence
        /// numbers 0, block size 8, a new exchange hash object, no channels and an empty queue;
        /// then version exchange and the first key exchange, in that order.
        /// </summary>
        protected internal virtual void beginSession()
        {
            this.delayedCompression = false;
            // FIPS mode caps channelWindowSize at 0x1000 = 4096.
            if (ByteDefaults.IsFipsMode)
            {
                if (this.channelWindowSize > 0x1000)
                {
                    this.channelWindowSize = 0x1000;
                }
            }
            this.outSequence = 0;
            this.inSequence = 0;
            this.outCipher = null;
            this.inCipher = null;
            this.outChachaKey = null;
            this.inChachaKey = null;
            this.outHmac = null;
            this.inHmac = null;
            this.inEtm = false;
            this.outEtm = false;
            this.outMacLength = 0;
            this.inMacLength = 0;
            this.inMacIndex = 0;
            this.compressBuffer = ByteDefaults.EmptyBytes;
            this.decompressBuffer = ByteDefaults.EmptyBytes;
            this.inMac = ByteDefaults.EmptyBytes;
            this.compressor = null;
            this.decompressor = null;
            this.compressHeaderWritten = false;
            this.decompressHeaderRead = false;
            this.inState = 0;
            this.inPacketLength = 0;
            this.inRead = 0;
            this.inDecrypted = 0;
            this.outBlockSize = 8;
            this.inBlockSize = 8;
            this.dhPrime = null;
            this.dhGenerator = null;
            this.dhPrivateValue = null;
            this.clientKexValue = null;
            this.serverKexValue = null;
            this.dhSharedSecret = null;
            this.exchangeHash = new CfbCipher();
            this.exchangeHashValue = null;
            this.sessionIdValue = null;
            this.clientVersion = "";
            this.serverVersion = "";
            this.clientKexInit = null;
            this.serverKexInit = null;
            this.hostKeySignatureData = null;
            this.lastChannelId = 0;
            // channelTable and pendingPackets are cleared in place rather than replaced.
            this.channelTable.Clear();
            this.pendingPackets.Clear();
            this.keyExchangeCount = 0;
            this.serverSigAlgs = "";

            this.extInfoSupported = false;

            this.resetCompressor();

            // The version exchange finishes before the first KEXINIT is sent.
            this.sendVersionExchange();
            this.beginKeyExchange();
        }

        /// <summary>
        /// Sends remoteVersion as the local version line, then reads lines with a limit of 0x400
        /// each until one starts with SSH- or 0x10000 = 65536 characters have been gathered.
        /// </summary>
        protected internal void sendVersionExchange()
        {
            this.SetLocalVersion(this.remoteVersion);
            this.logInfo("Sending local version: \"" + this.remoteVersion + "\".");
            this.sendVersion(this.remoteVersion);
            String line = null;
            String received = "";
            while (true)
            {
                line = this.readVersionLine(0x400);
                received = received + line;
                // Earlier lines get CRLF appended in received and the loop continues; the stopping
                // line is checked against versionPattern.
                if (line.StartsWith("SSH-", StringComparison.Ordinal) ||
                    received.Length >= 0x10000)
                {
                    if (!SshSession2.IsAlgorithmListed(line, this.versionPattern))
                    {
                        String message = "Unrecognized remote SSH version string format: " + line;
                        PgpException error = new PgpException(1002, message);
                        // With failOnBadVersion false the mismatch is only reported and the
                        // exchange continues.
                        if (this.failOnBadVersion)
                        {
                            throw error;
                        }
                        this.reportChannelError(error);
                    }
                    break;
                }
                else
                {
                    received += "\r\n";
                }
            }
            this.logInfo("Read remote version string: \"" + line + "\".");
            // ParseRemoteVersion gets every line read, not only the version line.
            this.ParseRemoteVersion(received);
            this.sendNewKeys(false);
            this.sendKeysAck(ByteDefaults.EmptyBytes);
        }

        /// <summary>
        /// Builds and sends this side's KEXINIT (type 20). The key exchange list gains ext-info-c
        /// when o() holds and extInfoEnabled is true, and a kex-strict marker on the first exchange
        /// when strictKexMode is not 0, whose c or s form follows o().
        /// </summary>
        protected internal void beginAlgorithmNegotiation()
        {
            this.logInfo("Preparing algorithm negotiation.");
            String keyExchangeList = this.getKeyExchangeAlgorithmString() + (this.o() && extInfoEnabled ? ",ext-info-c" : "");
            if (this.keyExchangeCount == 0 && this.strictKexMode != 0)
            {
                keyExchangeList += this.o() ? ",kex-strict-c-v00@openssh.com" : ",kex-strict-s-v00@openssh.com";
            }
            String hostKeyList = this.getHostKeyAlgorithmString();
            String encryptionList = this.getEncryptionAlgorithmString();
            String macList = this.getMacAlgorithmString();
            // Field order: packet.tr(16), key exchange, host key, the encryption and MAC lists
            // twice each for the two directions, compression twice, two empty strings, false, then
            // an empty byte array.
            ByteBuffer packet = SshSession2.createPacket(20);
            packet.tr(16);
            packet.tl(keyExchangeList);
            packet.tl(hostKeyList);
            packet.tl(encryptionList);
            packet.tl(encryptionList);
            packet.tl(macList);
            packet.tl(macList);
            packet.tl(ArrayUtilities.dm(this.compressionAlgorithms, ","));
            packet.tl(ArrayUtilities.dm(this.compressionAlgorithms, ","));
            packet.tl("");
            packet.tl("");
            packet.Q(false);
            packet.tB(ByteDefaults.EmptyBytes);

            // The subclass receives packet.B(5) before sending, and keyExchangeState goes back to
            // 0.
            this.SetEncryptionKey(packet.B(5));

            this.keyExchangeState = 0;

            this.logInfo("Sending local enabled algorithm list.");
            this.logAlgorithms(true, ArrayUtilities.N(keyExchangeList, ",", true), ArrayUtilities.N(hostKeyList, ",", true), ArrayUtilities.N(encryptionList, ",", true), ArrayUtilities.N(macList, ",", true), this.compressionAlgorithms);

            this.sendPacketWait(packet, true);
        }

        /// <summary>
        /// Stores data as hostKeySignatureData, the exchange hash input that follows the two
        /// KEXINITs.
        /// </summary>
        public void setCompressionKey(Byte[] data)
        {
            this.hostKeySignatureData = data;
        }

        public BigNumber getClientKexValue()
        {
            return this.clientKexValue;
        }

        public BigNumber getServerKexValue()
        {
            return this.serverKexValue;
        }

        /// <summary>
        /// Parses the hex string into a BigNumber and installs it as the private value.
        /// </summary>
        public void setPrivateKeyBytes(String hex)
        {
            this.setPublicValue(new BigNumber(hex, 16));
        }

        /// <summary>
        /// dhPrivateValue.tr(16), or an empty string before a value exists.
        /// </summary>
        public String getSharedSecretString()
        {
            return this.dhPrivateValue != null ? this.dhPrivateValue.tr(16) : "";
        }

        /// <summary>
        /// Fills dhPrime, dhGenerator and a fresh key pair for keyExchangeAlgorithm and gives
        /// exchangeHash its hash name. Fixed groups use a hex prime, generator 2 and a bit size of
        /// 1024, 2048, 4096 or 8192; the group-exchange names pick a prime from AlgorithmNames.b by
        /// initialWindowSize. Crypto errors become 1006.
        /// </summary>
        public void computeDhParameters()
        {
            int bits = 0;
            try
            {
                // Each fixed branch pairs one hex prime with the bit size and hash name written
                // beside it.
                if (this.keyExchangeAlgorithm.Equals(AlgorithmNames.dhGroupName))
                {
                    this.dhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF", 16);
                    this.dhGenerator = new BigNumber("2", 10);
                    bits = 1024;
                    this.exchangeHash.l("SHA1");
                }
                else if (this.keyExchangeAlgorithm.Equals(AlgorithmNames.d) || this.keyExchangeAlgorithm.Equals(AlgorithmNames.keyExchangeGroupSha1))
                {
                    this.dhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", 16);
                    this.dhGenerator = new BigNumber("2", 10);
                    bits = 2048;
                    this.exchangeHash.l("SHA1");
                }
                else if (this.keyExchangeAlgorithm.Equals(AlgorithmNames.ldo) || this.keyExchangeAlgorithm.Equals(AlgorithmNames.ldp))
                {
                    this.dhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", 16);
                    this.dhGenerator = new BigNumber("2", 10);
                    bits = 2048;
                    this.exchangeHash.l("SHA256");
                }
                else if (this.keyExchangeAlgorithm.Equals(AlgorithmNames.K) || this.keyExchangeAlgorithm.Equals(AlgorithmNames.ldq))
                {
                    this.dhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C934063199FFFFFFFFFFFFFFFF", 16);
                    this.dhGenerator = new BigNumber("2", 10);
                    bits = 4096;
                    this.exchangeHash.l("SHA512");
                }
                else if (this.keyExchangeAlgorithm.Equals(AlgorithmNames.W))
                {
                    this.dhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C93402849236C3FAB4D27C7026C1D4DCB2602646DEC9751E763DBA37BDF8FF9406AD9E530EE5DB382F413001AEB06A53ED9027D831179727B0865A8918DA3EDBEBCF9B14ED44CE6CBACED4BB1BDB7F1447E6CC254B332051512BD7AF426FB8F401378CD2BF5983CA01C64B92ECF032EA15D1721D03F482D7CE6E74FEF6D55E702F46980C82B5A84031900B1C9E59E7C97FBEC7E8F323A97A7E36CC88BE0F1D45B7FF585AC54BD407B22B4154AACC8F6D7EBF48E1D814CC5ED20F8037E0A79715EEF29BE32806A1D58BB7C5DA76F550AA3D8A1FBFF0EB19CCB1A313D55CDA56C9EC2EF29632387FE8D76E3C0468043E8F663F4860EE12BF2D5B0B7474D6E694F91E6DBE115974A3926F12FEE5E438777CB6A932DF8CD8BEC4D073B931BA3BC832B68D9DD300741FA7BF8AFC47ED2576F6936BA424663AAB639C5AE4F5683423B4742BF1C978238F16CBE39D652DE3FDB8BEFC848AD922222E04A4037C0713EB57A81A23F0C73473FC646CEA306B4BCBC8862F8385DDFA9D4B7FA2C087E879683303ED5BDD3A062B3CF5B3A278A66D2A13F83F44F82DDF310EE074AB6A364597E899A0255DC164F31CC50846851DF9AB48195DED7EA1B1D510BD7EE74D73FAF36BC31ECFA268359046F4EB879F924009438B481C6CD7889A002ED5EE382BC9190DA6FC026E479558E4475677E9AA9E3050E2765694DFC81F56E880B96E7160C980DD98EDD3DFFFFFFFFFFFFFFFFF", 16);
                    this.dhGenerator = new BigNumber("2", 10);
                    bits = 8192;
                    this.exchangeHash.l("SHA512");
                }
                else if (this.keyExchangeAlgorithm.Equals(AlgorithmNames.U) || this.keyExchangeAlgorithm.Equals(AlgorithmNames.a) || this.keyExchangeAlgorithm.Equals(AlgorithmNames.q))
                {
                    // Picks the first dhGroupSizes entry of at least initialWindowSize, so the
                    // default 2048 takes the first entry of 2048 or more. With none large enough,
                    // index 0 is used when initialWindowSize is below 1024 and the last entry
                    // otherwise.
                    Int32 groupIndex = -1;
                    Int32 index = 0;
                    while (index < AlgorithmNames.dhGroupSizes.Length)
                    {
                        if (AlgorithmNames.dhGroupSizes[index] >= this.initialWindowSize)
                        {
                            groupIndex = index;
                            break;
                        }
                        index++;
                    }
                    if (groupIndex < 0)
                    {
                        if (this.initialWindowSize < 1024)
                        {
                            groupIndex = 0;
                        }
                        else
                        {
                            groupIndex = AlgorithmNames.dhGroupSizes.Length - 1;
                        }
                    }
                    // In FIPS mode the pick steps back one entry at a time while its size exceeds
                    // 4096.
                    while (ByteDefaults.IsFipsMode && AlgorithmNames.dhGroupSizes[groupIndex] > 4096)
                    {
                        groupIndex--;
                    }
                    this.dhPrime = new BigNumber(AlgorithmNames.b[groupIndex], 16);
                    this.dhGenerator = new BigNumber("2", 10);
                    // The bit size comes from dhPrime.a() here; AlgorithmNames.a hashes with
                    // SHA256 and the other two names with SHA1.
                    bits = this.dhPrime.a();
                    try
                    {
                        if (this.keyExchangeAlgorithm.Equals(AlgorithmNames.a))
                        {
                            this.exchangeHash.l("SHA256");
                        }
                        else
                        {
                            this.exchangeHash.l("SHA1");
                        }
                    }
                    catch (CryptographicException ex)
                    {
                        // A hash failure here becomes 1034; being a PgpException, it passes the
                        // outer catch untouched.
                        String message = "Cannot set diffie-hellman group: " + PgpException.o(ex);
                        throw new PgpException(1034, message);
                    }
                }
                // CfbCipher.u returns the pair: element 0 becomes dhPrivateValue and element 1
                // goes to SetPublicValue.
                BigNumber[] keyPair = CfbCipher.u(this.dhGenerator, this.dhPrime, bits);

                this.dhPrivateValue = keyPair[0];
                this.SetPublicValue(keyPair[1]);
            }
            catch (CryptographicException ex)
            {
                String message = "Cannot generate X: " + PgpException.o(ex);
                throw new PgpException(1006, message);
            }
        }

        /// <summary>
        /// Replaces the private value and passes dhGenerator.r(privateValue, dhPrime) to
        /// SetPublicValue; dhGenerator and dhPrime must already be set, or NullReferenceException
        /// follows.
        /// </summary>
        public void setPublicValue(BigNumber privateValue)
        {
            this.dhPrivateValue = privateValue;
            this.SetPublicValue(this.dhGenerator.r(this.dhPrivateValue, this.dhPrime));
        }

        /// <summary>
        /// Reads the peer's KEXINIT, negotiates every algorithm against the local lists and applies
        /// the strict kex policy. After packet.tk(16) come eight name lists: key exchange, host
        /// key, then encryption, MAC and compression, each for client-to-server and
        /// server-to-client.
        /// </summary>
        protected internal virtual void readRemoteAlgorithms(ByteBuffer packet)
        {
            this.logInfo("Reading remote enabled algorithm list.");

            // SetSessionId sees the packet before any field is read.
            this.SetSessionId(packet.v());

            packet.tk(16);
            String[] remoteKeyExchange = ArrayUtilities.VX(packet.te(), ",");
            String[] remoteHostKeys = ArrayUtilities.VX(packet.te(), ",");
            String[] remoteClientEncryption = ArrayUtilities.VX(packet.te(), ",");
            String[] remoteServerEncryption = ArrayUtilities.VX(packet.te(), ",");
            String[] remoteClientMacs = ArrayUtilities.VX(packet.te(), ",");
            String[] remoteServerMacs = ArrayUtilities.VX(packet.te(), ",");
            String[] remoteClientCompression = ArrayUtilities.VX(packet.te(), ",");
            String[] remoteServerCompression = ArrayUtilities.VX(packet.te(), ",");
            // Only the client-to-server lists are logged.
            this.logAlgorithms(false, remoteKeyExchange, remoteHostKeys, remoteClientEncryption, remoteClientMacs, remoteClientCompression);

            // The peer listing ext-info-c is remembered in extInfoSupported.
            this.extInfoSupported = ArrayUtilities.Vm(remoteKeyExchange, "ext-info-c");

            this.keyExchangeAlgorithm = this.negotiate(this.getKeyExchangeNames(), remoteKeyExchange, "key exchange");
            this.serverHostKeyAlgorithm = this.negotiate(this.getHostKeyNames(), remoteHostKeys, "server host key");
            this.clientEncryptionAlgorithm = this.negotiate(this.getEncryptionNames(), remoteClientEncryption, "client encryption");
            this.serverEncryptionAlgorithm = this.negotiate(this.getEncryptionNames(), remoteServerEncryption, "server encryption");
            // An AEAD cipher name sets that direction's MAC to none and skips MAC negotiation for
            // it.
            if (this.isAeadCipher(this.clientEncryptionAlgorithm))
            {
                this.clientMacAlgorithm = "none";
            }
            else
            {
                this.clientMacAlgorithm = this.negotiate(this.getMacNames(), remoteClientMacs, "client MAC");
            }
            if (this.isAeadCipher(this.serverEncryptionAlgorithm))
            {
                this.serverMacAlgorithm = "none";
            }
            else
            {
                this.serverMacAlgorithm = this.negotiate(this.getMacNames(), remoteServerMacs, "server MAC");
            }
            // Compression is negotiated against compressionAlgorithms directly, with no
            // AlgorithmNames mapping.
            this.clientCompressionAlgorithm = this.negotiate(this.compressionAlgorithms, remoteClientCompression, "client compression");
            this.serverCompressionAlgorithm = this.negotiate(this.compressionAlgorithms, remoteServerCompression, "server compression");

            // Strict kex is decided only in the first exchange; the marker looked for uses the
            // other letter than ours, s when o() holds and c otherwise.
            if (this.keyExchangeCount == 0 && this.strictKexMode != 0)
            {
                this.strictKexSupported = ArrayUtilities.Vm(remoteKeyExchange, (this.o() ? "kex-strict-s-v00@openssh.com" : "kex-strict-c-v00@openssh.com"));

                if (this.strictKexSupported)
                {
                    this.logInfo("Remote host supports strict kex.");
                }
                else
                {
                    this.logInfo("Remote host does not support strict kex.");
                    // Mode 2 refuses with 1001 when the peer lacks strict kex and the chosen
                    // cipher is chacha20-poly1305 or the MAC one of the four etm names listed;
                    // mode 3 refuses any such peer.
                    if (this.strictKexMode == 2)
                    {
                        String cipher = this.o() ? this.serverEncryptionAlgorithm : this.clientEncryptionAlgorithm;
                        String mac = this.o() ? this.serverMacAlgorithm : this.clientMacAlgorithm;

                        if (cipher.Equals("chacha20-poly1305@openssh.com"))
                        {
                            throw new PgpException(1001, "Remote host does not support strict kex and the selected encryption algorithm '" + cipher + "' is not allowed by the current UseStrictKeyExchange setting.");
                        }
                        else if (mac.Equals("umac-64-etm@openssh.com") ||
                                 mac.Equals("umac-128-etm@openssh.com") ||
                                 mac.Equals("hmac-sha2-256-etm@openssh.com") ||
                                 mac.Equals("hmac-sha2-512-etm@openssh.com"))
                        {
                            throw new PgpException(1001, "Remote host does not support strict kex and the selected MAC algorithm '" + mac + "' is not allowed by the current UseStrictKeyExchange setting.");
                        }
                    }
                    else if (this.strictKexMode == 3)
                    {
                        throw new PgpException(1001, "Remote host does not support strict kex.");
                    }
                }
            }

            // Two more name lists are read and ignored, then the flag that says whether a guessed
            // packet follows.
            packet.te();
            packet.te();
            this.strictKexNegotiated = false;
            Boolean firstPacketFollows = packet.r();
            if (firstPacketFollows)
            {
                // strictKexNegotiated is set only when that flag is true and our key exchange or
                // host key choice differs from the peer's first entry, as ArrayUtilities.VQ
                // compares them.
                if (!ArrayUtilities.VQ(this.keyExchangeAlgorithm, remoteKeyExchange[0]) || !ArrayUtilities.VQ(this.serverHostKeyAlgorithm, remoteHostKeys[0]))
                {
                    this.strictKexNegotiated = true;
                }
            }

            this.logInfo("Algorithm negotiation complete.");
        }

        public void setSendLocalKeys(Boolean value)
        {
            this.keyRenegotiate = value;
        }

        public Boolean isSendLocalKeys()
        {
            return this.keyRenegotiate;
        }

        public void setRenegotiationThreshold(Int64 threshold)
        {
            this.renegotiationThreshold = threshold;
        }

        public Int64 getRenegotiationThreshold()
        {
            return this.renegotiationThreshold;
        }

        /// <summary>
        /// Sends KEXINIT, turns reading on and runs processIncoming under SyncLock until
        /// keyExchangeState reaches 4; losing the connection before or during this throws 1001.
        /// </summary>
        protected internal void beginKeyExchange()
        {
            if (!this.tS())
            {
                throw new PgpException(1001, "Action impossible while not connected.");
            }
            lock (this.SyncLock)
            {
                this.logInfo("Beginning key exchange.");
                this.beginAlgorithmNegotiation();
                this.enableRead(true);
                while (this.keyExchangeState != 4)
                {
                    if (!this.tS())
                    {
                        throw new PgpException(1001, "Other end disconnected during key negotiation.");
                    }
                    this.processIncoming();
                }
            }
        }

        /// <summary>
        /// Finds SSH- ignoring case; when it occurs after position 0, as in banner-prefixed text,
        /// ArrayUtilities.Vk(version, index) is returned, with index 8 when six characters and CRLF
        /// come first. At position 0 or when missing, version is returned as is.
        /// </summary>
        private String stripVersionPrefix(String version)
        {
            Int32 index = version.ToUpper(System.Globalization.CultureInfo.InvariantCulture).IndexOf("SSH-", StringComparison.Ordinal);
            if (index > 0)
            {
                return ArrayUtilities.Vk(version, index);
            }
            return version;
        }

        /// <summary>
        /// Builds the exchange hash input and stores the hash in exchangeHashValue, copying it to
        /// sessionIdValue the first time. The input is the two version strings without anything
        /// before SSH-, the two KEXINITs and hostKeySignatureData, then values that depend on the
        /// key exchange.
        /// </summary>
        protected internal void computeExchangeHash()
        {
            // isEcdh is AlgorithmNames.v(keyExchangeAlgorithm). Outside it ReadAlgorithmList must
            // succeed; inside it a failure clears hasSharedSecret and the secret is computed here
            // from the peer's value.
            Boolean isEcdh = AlgorithmNames.v(this.keyExchangeAlgorithm);
            Boolean hasSharedSecret = true;
            BigNumber secret;
            if (!isEcdh)
            {
                this.ReadAlgorithmList();
            }
            else
            {
                try
                {
                    this.ReadAlgorithmList();
                }
                catch
                {
                    hasSharedSecret = false;
                }
                if (!hasSharedSecret)
                {
                    // o() chooses the side: one branch uses serverKexValue and refuses with 1200 a
                    // result whose byte length leaves 7 mod 8; the other uses clientKexValue and
                    // regenerates its pair until the length does not, so 255 bytes forces a retry
                    // and 256 does not.
                    if (this.o())
                    {
                        secret = this.serverKexValue.r(this.dhPrivateValue, this.dhPrime);
                        this.sharedSecretLength = secret.e().Length;
                        if (((this.sharedSecretLength % 8) == 7))
                        {
                            throw new PgpException(1200, "key length mod 8 equals 7");
                        }
                    }
                    else
                    {
                        secret = this.clientKexValue.r(this.dhPrivateValue, this.dhPrime);
                        this.sharedSecretLength = secret.e().Length;
                        while (((this.sharedSecretLength % 8) == 7))
                        {
                            this.computeDhParameters();
                            secret = this.clientKexValue.r(this.dhPrivateValue, this.dhPrime);
                            this.sharedSecretLength = secret.e().Length;
                        }
                    }
                }
            }
            ByteBuffer hashInput = new ByteBuffer();
            hashInput.tl(this.stripVersionPrefix(this.clientVersion));
            hashInput.tl(this.stripVersionPrefix(this.serverVersion));
            hashInput.tB(this.clientKexInit);
            hashInput.tB(this.serverKexInit);
            hashInput.tB(this.hostKeySignatureData);
            // When AlgorithmNames.X holds, the window values (see isWindowFixed), prime, generator
            // and both public values come before the secret.
            if (AlgorithmNames.X(this.keyExchangeAlgorithm))
            {
                if (!this.isWindowFixed)
                {
                    hashInput.th(this.windowSizeDefault);
                }
                hashInput.th(this.initialWindowSize);
                if (!this.isWindowFixed)
                {
                    hashInput.th(this.channelWindowSize);
                }
                hashInput.tB(this.dhPrime.e());
                hashInput.tB(this.dhGenerator.e());
                hashInput.tB(this.clientKexValue.e());
                hashInput.tB(this.serverKexValue.e());
                if (hasSharedSecret)
                {
                    hashInput.tB(this.dhSharedSecret.e());
                }
                else
                {
                    // Without the secret, its length goes in instead, plus hashInput.i(0) when the
                    // length leaves 1 mod 8.
                    hashInput.th(this.sharedSecretLength);
                    if (((this.sharedSecretLength % 8) == 1))
                    {
                        hashInput.i(0);
                    }
                }
            }
            else
            {
                // isEcdh puts in hostKeyInfo, hostKeyBlob and dhSharedSecret, whatever
                // hasSharedSecret says.
                if (isEcdh)
                {
                    hashInput.tB(this.hostKeyInfo);
                    hashInput.tB(this.hostKeyBlob);
                    hashInput.tB(this.dhSharedSecret.e());
                }
                else
                {
                    hashInput.tB(this.clientKexValue.e());
                    hashInput.tB(this.serverKexValue.e());
                    if (hasSharedSecret)
                    {
                        hashInput.tB(this.dhSharedSecret.e());
                    }
                    else
                    {
                        hashInput.th(this.sharedSecretLength);
                        if (((this.sharedSecretLength % 8) == 1))
                        {
                            hashInput.i(0);
                        }
                    }
                }
            }
            try
            {
                // exchangeHash.w hashes the input unless the secret is missing outside isEcdh;
                // then YTV.d combines the public values, private value, prime and generator with
                // the name from getHashName, and o() decides which public value comes first.
                if ((isEcdh || hasSharedSecret))
                {
                    this.exchangeHashValue = this.exchangeHash.w(hashInput.v());
                }
                else
                {
                    if (this.o())
                    {
                        this.exchangeHashValue = YTV.d(this.serverKexValue, this.clientKexValue, this.dhPrivateValue, this.dhPrime, this.dhGenerator, Ywu.frj, this.getHashName(this.exchangeHash), hashInput.v(), null);
                    }
                    else
                    {
                        this.exchangeHashValue = YTV.d(this.clientKexValue, this.serverKexValue, this.dhPrivateValue, this.dhPrime, this.dhGenerator, Ywu.frj, this.getHashName(this.exchangeHash), hashInput.v(), null);
                    }
                }
            }
            catch (CryptographicException ex)
            {
                String message = "Failed to generate exchange hash: " + PgpException.o(ex);
                throw new PgpException(1011, message);
            }
            // Only the first exchange hash becomes the session id; rekeys leave it as it is.
            if (this.sessionIdValue == null)
            {
                this.sessionIdValue = this.exchangeHashValue;
            }
        }

        /// <summary>
        /// Maps exchangeHash.a() codes 23, 25, 30 and 27 to hash names for YTV.d; any other code
        /// gives UNKNOWN.
        /// </summary>
        private String getHashName(CfbCipher hash)
        {
            if (hash.a() == 23)
            {
                return "SHA1";
            }
            else if (hash.a() == 25)
            {
                return "SHA256";
            }
            else if (hash.a() == 30)
            {
                return "SHA384";
            }
            else if (hash.a() == 27)
            {
                return "SHA512";
            }
            return "UNKNOWN";
        }

        /// <summary>
        /// Lazy path for getExchangeHash and getSessionId: in FIPS mode it defers to
        /// computeExchangeHash, otherwise it builds the same kind of input but always uses
        /// dhSharedSecret directly.
        /// </summary>
        protected internal void computeExchangeHashOnDemand()
        {
            if (ByteDefaults.IsFipsMode)
            {
                this.computeExchangeHash();
                return;
            }
            this.ReadAlgorithmList();
            ByteBuffer hashInput = new ByteBuffer();
            hashInput.tl(this.stripVersionPrefix(this.clientVersion));
            hashInput.tl(this.stripVersionPrefix(this.serverVersion));
            hashInput.tB(this.clientKexInit);
            hashInput.tB(this.serverKexInit);
            // When AlgorithmNames.h holds and no host key data was set, an empty array is used in
            // its place.
            if (AlgorithmNames.h(this.keyExchangeAlgorithm) && this.hostKeySignatureData == null)
            {
                hashInput.tB(ByteDefaults.EmptyBytes);
            }
            else
            {
                hashInput.tB(this.hostKeySignatureData);
            }
            if (AlgorithmNames.X(this.keyExchangeAlgorithm))
            {
                if (!this.isWindowFixed)
                {
                    hashInput.th(this.windowSizeDefault);
                }
                hashInput.th(this.initialWindowSize);
                if (!this.isWindowFixed)
                {
                    hashInput.th(this.channelWindowSize);
                }
                hashInput.tB(this.dhPrime.e());
                hashInput.tB(this.dhGenerator.e());
                hashInput.tB(this.clientKexValue.e());
                hashInput.tB(this.serverKexValue.e());
                hashInput.tB(this.dhSharedSecret.e());
            }
            else if ((AlgorithmNames.v(this.keyExchangeAlgorithm) || AlgorithmNames.c(this.keyExchangeAlgorithm)))
            {
                // The host-key and secret layout is used when AlgorithmNames.v or AlgorithmNames.c
                // holds.
                hashInput.tB(this.hostKeyInfo);
                hashInput.tB(this.hostKeyBlob);
                hashInput.tB(this.dhSharedSecret.e());
            }
            else
            {

                hashInput.tB(this.clientKexValue.e());
                hashInput.tB(this.serverKexValue.e());
                hashInput.tB(this.dhSharedSecret.e());
            }
            try
            {
                this.exchangeHashValue = this.exchangeHash.w(hashInput.v());
            }
            catch (CryptographicException ex)
            {
                String message = "Failed to generate exchange hash: " + PgpException.o(ex);
                throw new PgpException(1011, message);
            }
            if (this.sessionIdValue == null)
            {
                this.sessionIdValue = this.exchangeHashValue;
            }
        }

        /// <summary>
        /// Computed on first request when no hash exists yet.
        /// </summary>
        public Byte[] getExchangeHash()
        {
            if (this.exchangeHashValue == null)
            {
                this.computeExchangeHashOnDemand();
            }
            return this.exchangeHashValue;
        }

        /// <summary>
        /// Same lazy rule; once set, the id changes only when beginSession clears it.
        /// </summary>
        public Byte[] getSessionId()
        {
            if (this.sessionIdValue == null)
            {
                this.computeExchangeHashOnDemand();
            }
            return this.sessionIdValue;
        }

        /// <summary>
        /// Derives each direction's key, IV and MAC key with letters A to F, with lengths from
        /// iPY.m and iPY.e for the negotiated names. AEAD ciphers skip the MAC key, so clientMacKey
        /// or serverMacKey keeps its earlier value.
        /// </summary>
        protected internal void deriveKeys()
        {
            this.clientIvKey = this.deriveKey('A', iPY.m(this.clientEncryptionAlgorithm));
            this.clientInitialIv = this.deriveKey('C', iPY.e(this.clientEncryptionAlgorithm));
            if (!this.isAeadCipher(this.clientEncryptionAlgorithm))
            {
                this.clientMacKey = this.deriveKey('E', iPY.m(this.clientMacAlgorithm, this.useBugCompatibleHmac));
            }

            this.namesFromString = this.deriveKey('B', iPY.m(this.serverEncryptionAlgorithm));
            this.serverInitialIv = this.deriveKey('D', iPY.e(this.serverEncryptionAlgorithm));
            if (!this.isAeadCipher(this.serverEncryptionAlgorithm))
            {
                this.serverMacKey = this.deriveKey('F', iPY.m(this.serverMacAlgorithm, this.useBugCompatibleHmac));
            }
        }

        /// <summary>
        /// FIPS form of deriveKey: with dhSharedSecret present it hashes the same inputs with
        /// exchangeHash; without it each block goes through YTV.d, with the secret's length in
        /// secretLength and the rest of the input passed separately.
        /// </summary>
        private Byte[] deriveKeyFips(Char letter, Int32 length)
        {
            Boolean hasSharedSecret = this.dhSharedSecret != null;
            Byte[] secretBytes = null;
            ByteBuffer secretLength = new ByteBuffer();
            try
            {
                Byte[] key = new Byte[length];
                Byte[] hash = this.getExchangeHash();
                ByteBuffer hashInput = new ByteBuffer();
                if (hasSharedSecret)
                {
                    secretBytes = this.dhSharedSecret.e();
                    hashInput.tB(secretBytes);
                }
                else
                {
                    secretLength.th(this.sharedSecretLength);
                    if (((this.sharedSecretLength % 8) == 1))
                    {
                        secretLength.i(0);
                    }
                }
                hashInput.c(hash);
                hashInput.z((Byte)letter);
                hashInput.c(this.sessionIdValue);
                Byte[] digest = null;
                if (hasSharedSecret)
                {
                    digest = this.exchangeHash.w(hashInput.v());
                }
                else if (this.o())
                {
                    digest = YTV.d(this.serverKexValue, this.clientKexValue, this.dhPrivateValue, this.dhPrime, this.dhGenerator, Ywu.frj, this.getHashName(this.exchangeHash), secretLength.v(), hashInput.v());
                }
                else
                {
                    digest = YTV.d(this.clientKexValue, this.serverKexValue, this.dhPrivateValue, this.dhPrime, this.dhGenerator, Ywu.frj, this.getHashName(this.exchangeHash), secretLength.v(), hashInput.v());
                }
                // The first block is cut to length; each later block hashes the secret when
                // present, the exchange hash and all key bytes derived so far.
                Int32 filled = System.Math.Min(digest.Length, length);
                ArrayCopier.m(digest, 0, key, 0, filled);
                while (filled < key.Length)
                {
                    hashInput = new ByteBuffer();
                    if (hasSharedSecret)
                    {
                        hashInput.tB(secretBytes);
                    }
                    hashInput.c(hash);
                    hashInput.e(key, 0, filled);
                    if (hasSharedSecret)
                    {
                        digest = this.exchangeHash.w(hashInput.v());
                    }
                    else if (this.o())
                    {
                        digest = YTV.d(this.serverKexValue, this.clientKexValue, this.dhPrivateValue, this.dhPrime, this.dhGenerator, Ywu.frj, this.getHashName(this.exchangeHash), secretLength.v(), hashInput.v());
                    }
                    else
                    {
                        digest = YTV.d(this.clientKexValue, this.serverKexValue, this.dhPrivateValue, this.dhPrime, this.dhGenerator, Ywu.frj, this.getHashName(this.exchangeHash), secretLength.v(), hashInput.v());
                    }
                    ArrayCopier.m(digest, 0, key, filled, System.Math.Min(length - filled, digest.Length));
                    filled += digest.Length;
                }
                return key;
            }
            catch (CryptographicException ex)
            {
                String message = "Failed to calculate key '" + letter + "': " + PgpException.o(ex);
                throw new PgpException(1012, message);
            }
        }

        /// <summary>
        /// Derives length bytes for one letter: the first block hashes the shared secret, the
        /// exchange hash, the letter and the session id; each later block hashes the secret, the
        /// exchange hash and everything derived so far. With SHA256 and length 64, one extra round
        /// fills bytes 32 to 63.
        /// </summary>
        public Byte[] deriveKey(Char letter, Int32 length)
        {
            // FIPS mode uses deriveKeyFips unless AlgorithmNames.v holds.
            if (ByteDefaults.IsFipsMode && !AlgorithmNames.v(this.keyExchangeAlgorithm))
            {
                return this.deriveKeyFips(letter, length);
            }
            try
            {
                Byte[] key = new Byte[length];
                Byte[] hash = this.getExchangeHash();
                Byte[] secretBytes = this.dhSharedSecret.e();
                ByteBuffer hashInput = new ByteBuffer();
                hashInput.tB(secretBytes);
                hashInput.c(hash);
                hashInput.z((Byte)letter);
                hashInput.c(this.sessionIdValue);
                Byte[] digest = this.exchangeHash.w(hashInput.v());
                Int32 filled = System.Math.Min(digest.Length, length);
                ArrayCopier.m(digest, 0, key, 0, filled);
                while (filled < key.Length)
                {
                    hashInput = new ByteBuffer();
                    hashInput.tB(secretBytes);
                    hashInput.c(hash);
                    hashInput.e(key, 0, filled);
                    digest = this.exchangeHash.w(hashInput.v());
                    ArrayCopier.m(digest, 0, key, filled, System.Math.Min(length - filled, digest.Length));
                    // filled can pass length on the last round, but the copy above was already cut
                    // to the space left.
                    filled += digest.Length;
                }
                return key;
            }
            catch (CryptographicException ex)
            {
                String message = "Failed to calculate key '" + letter + "': " + PgpException.o(ex);
                throw new PgpException(1012, message);
            }
        }

        /// <summary>
        /// Installs outgoing keys: cipher through initCipher, block size, MAC and compression.
        /// Strict kex sets outSequence back to 0 first. Crypto errors become 1006.
        /// </summary>
        protected internal void setEncryptionKeys(String cipher, Byte[] iv, Byte[] key, String mac, Byte[] macKey, String compression)
        {

            try
            {
                if (this.strictKexSupported)
                {
                    this.outSequence = 0;
                }

                // clientCounter is cleared so that only cipher families that use a counter set it
                // again in initCipher.
                this.clientCounter = null;
                this.initCipher(cipher, false, key, iv);
                // Block size in bytes: CfbCipher.Mf gives bits for the cipher code, divided by 8.
                this.outBlockSize = (CfbCipher.Mf(this.outCipher.a()) / 8);

                // For arcfour128 and arcfour256 the first 1536 bytes of output are produced and
                // thrown away; failures there are ignored.
                if (cipher.Equals("arcfour128") || cipher.Equals("arcfour256"))
                {
                    try
                    {
                        this.outCipher.B(new Byte[1536], 0, 1536, false);
                    }
                    catch (System.Exception)
                    { }
                }
                if (mac.Equals("none"))
                {
                    this.outHmac = null;
                    this.outMacLength = 0;
                }
                else
                {
                    String[] macParts = ArrayUtilities.VX(mac, "-");
                    String macName = ArrayUtilities.N("", macParts, 0, 2);
                    if (macName.Equals("hmacsha2"))
                    {
                        if (macParts.Length >= 3 && !macParts[2].Equals("256"))
                        {
                            macName = "hmacsha256";
                        }
                        else
                        {
                            macName = "hmacsha" + macParts[2];
                        }
                    }
                    this.outEtm = macParts[macParts.Length - 1].Equals("etm@openssh.com");
                    this.outHmac = null;
                    this.outUmac = null;
                    if (macName.StartsWith("umac", StringComparison.Ordinal))
                    {
                        if (ByteDefaults.IsFipsMode)
                        {
                            throw new CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
                        }
                        this.outMacLength = macName.StartsWith("umac64", StringComparison.Ordinal) ? 64 : 128;
                        this.outUmac = new CfbCipher();
                        this.outUmac.XN(macKey, this.outMacLength);
                    }
                    else
                    {
                        this.outHmac = new CfbCipher();
                        this.outHmac.i(macName, macKey);
                        this.outMacLength = 8 * this.outHmac.ir();
                    }
                    Int32 truncatedIndex = mac.IndexOf("-96", StringComparison.Ordinal);
                    if (truncatedIndex > -1)
                    {
                        this.outMacLength = 96;
                    }
                    this.outMacLength /= 8;
                }
                if (compression.Equals("zlib"))
                {
                    this.compressor = new iEu();
                    this.compressBuffer = new Byte[0x10000];
                }
                else
                {
                    this.compressor = null;
                    this.compressBuffer = null;
                }
                this.compressHeaderWritten = false;
            }
            catch (CryptographicException ex)
            {
                String message = "Error calculating encryption keyset: " + PgpException.o(ex);
                throw new PgpException(1006, message);
            }
        }

        /// <summary>
        /// Creates the direction's CfbCipher and sets it up by name family, storing the counter or
        /// nonce in clientCounter for outgoing and clientCipherIv for incoming. A family without a
        /// counter leaves null there, so encryptCtr uses the cipher directly.
        /// </summary>
        protected internal void initCipher(String cipher, Boolean incoming, Byte[] key, Byte[] iv)
        {
            Byte[] chachaKey = null;
            if (incoming)
            {
                this.inCipher = new CfbCipher();
            }
            else
            {
                this.outCipher = new CfbCipher();
            }
            if (((cipher.EndsWith("-gcm@openssh.com", StringComparison.Ordinal) && cipher.StartsWith("aes", StringComparison.Ordinal))
                || (cipher.EndsWith("_GCM", StringComparison.Ordinal) && cipher.StartsWith("AEAD_AES_", StringComparison.Ordinal))))
            {
                if (incoming)
                {
                    this.clientCipherIv = (Byte[])iv.Clone();
                    this.inCipher.Q("aes-gcm", key, iv, true, System.Security.Cryptography.CipherMode.CBC, PaddingMode.None);
                }
                else
                {
                    this.clientCounter = (Byte[])iv.Clone();
                    this.outCipher.Q("aes-gcm", key, iv, false, System.Security.Cryptography.CipherMode.CBC, PaddingMode.None);
                }
            }
            else if (cipher.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("chacha20-poly1305@openssh.com"))
            {
                // chacha20-poly1305 is refused in FIPS mode with 702. key must hold 64 bytes: the
                // first 32 set up the main cipher, the last 32 are kept for the length field, and
                // the nonce starts from the current sequence number.
                if (ByteDefaults.IsFipsMode)
                {
                    throw new PgpException(702, "Could not create symmetric algorithm: " + cipher + ". Not supported in FIPS mode.");
                }

                chachaKey = new Byte[32];
                ArrayCopier.m(key, 0, chachaKey, 0, 32);
                if (incoming)
                {
                    this.clientCipherIv = ArrayUtilities.iK(this.inSequence & 0xffffffff);
                    this.inCipher.Q("chacha20-poly1305", chachaKey, iv, true, System.Security.Cryptography.CipherMode.CBC, PaddingMode.None);
                    this.inChachaKey = ArrayUtilities.Q(key, 32, 32);
                }
                else
                {
                    this.clientCounter = ArrayUtilities.iK(this.outSequence & 0xffffffff);
                    this.outCipher.Q("chacha20-poly1305", chachaKey, iv, false, System.Security.Cryptography.CipherMode.CBC, PaddingMode.None);
                    this.outChachaKey = ArrayUtilities.Q(key, 32, 32);
                }
            }
            else if ((cipher.EndsWith("-ctr", StringComparison.Ordinal)))
            {
                // CTR: the suffix is dropped and aes names collapse to aes; the cipher is made in
                // ECB with no IV and iv becomes the counter. d(...) is tried first and Q(...) only
                // if it throws; the return skips the fallback.
                cipher = ArrayUtilities.k(cipher, 0, cipher.Length - 4);
                if (cipher.StartsWith("aes", StringComparison.Ordinal))
                {
                    cipher = "aes";
                }
                if (incoming)
                {
                    this.clientCipherIv = (Byte[])iv.Clone();

                    try
                    {
                        this.inCipher.d(cipher, key, ByteDefaults.EmptyBytes, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None, 1, "");
                        return;
                    }
                    catch (System.Exception)
                    {
                    }
                    this.inCipher.Q(cipher, key, ByteDefaults.EmptyBytes, false, System.Security.Cryptography.CipherMode.ECB, PaddingMode.None);
                }
                else
                {
                    this.clientCounter = (Byte[])iv.Clone();
                    try
                    {
                        this.outCipher.d(cipher, key, ByteDefaults.EmptyBytes, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None, 1, "");
                        return;
                    }
                    catch (System.Exception)
                    {
                    }
                    this.outCipher.Q(cipher, key, ByteDefaults.EmptyBytes, false, System.Security.Cryptography.CipherMode.ECB, PaddingMode.None);
                }
            }
            else
            {
                // All other names, CBC and arcfour: -cbc is dropped, aes and arcfour names
                // collapse to their base, iv goes to the cipher and the counter stays null.
                if ((cipher.EndsWith("-cbc", StringComparison.Ordinal)))
                {
                    cipher = ArrayUtilities.k(cipher, 0, cipher.Length - 4);
                }
                if (cipher.StartsWith("aes", StringComparison.Ordinal))
                {
                    cipher = "aes";
                }
                if (cipher.StartsWith("arcfour", StringComparison.Ordinal))
                {
                    cipher = "arcfour";
                }
                if (incoming)
                {
                    this.clientCipherIv = null;

                    try
                    {
                        this.inCipher.d(cipher, key, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, 1, "");
                        return;
                    }
                    catch (System.Exception)
                    {
                    }
                    this.inCipher.Q(cipher, key, iv, true, System.Security.Cryptography.CipherMode.CBC, PaddingMode.None);
                }
                else
                {
                    this.clientCounter = null;
                    try
                    {
                        this.outCipher.d(cipher, key, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, 1, "");
                        return;
                    }
                    catch (System.Exception)
                    {
                    }
                    this.outCipher.Q(cipher, key, iv, false, System.Security.Cryptography.CipherMode.CBC, PaddingMode.None);
                }
            }
        }

        /// <summary>
        /// Installs incoming keys, mirroring setEncryptionKeys: strict kex sets inSequence back to
        /// 0, initCipher fills inCipher and clientCipherIv, and the MAC and zlib state are built
        /// the same way.
        /// </summary>
        protected internal void setDecryptionKeys(String cipher, Byte[] iv, Byte[] key, String mac, Byte[] macKey, String compression)
        {

            try
            {
                if (this.strictKexSupported)
                {
                    this.inSequence = 0;
                }

                this.clientCipherIv = null;
                this.initCipher(cipher, true, key, iv);
                this.inBlockSize = (CfbCipher.Mf(this.inCipher.a()) / 8);

                if (cipher.Equals("arcfour128") || cipher.Equals("arcfour256"))
                {
                    try
                    {
                        this.inCipher.h(new Byte[1536], 0, 1536, false);
                    }
                    catch (System.Exception)
                    { }
                }

                if (mac.Equals("none"))
                {
                    this.inHmac = null;
                    this.inMacLength = 0;
                }
                else
                {
                    String[] macParts = ArrayUtilities.VX(mac, "-");
                    String macName = ArrayUtilities.N("", macParts, 0, 2);
                    if (macName.Equals("hmacsha2"))
                    {
                        if (macParts.Length >= 3 && !macParts[2].Equals("256"))
                        {
                            macName = "hmacsha256";
                        }
                        else
                        {
                            macName = "hmacsha" + macParts[2];
                        }
                    }
                    this.inEtm = macParts[macParts.Length - 1].Equals("etm@openssh.com");
                    this.inHmac = null;
                    this.inUmac = null;
                    if (macName.StartsWith("umac", StringComparison.Ordinal))
                    {
                        if (ByteDefaults.IsFipsMode)
                        {
                            throw new CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
                        }
                        this.inMacLength = macName.StartsWith("umac64", StringComparison.Ordinal) ? 64 : 128;
                        this.inUmac = new CfbCipher();
                        this.inUmac.XN(macKey, this.inMacLength);
                    }
                    else
                    {
                        this.inHmac = new CfbCipher();
                        this.inHmac.i(macName, macKey);
                        this.inMacLength = 8 * this.inHmac.ir();
                    }
                    Int32 truncatedIndex = mac.IndexOf("-96", StringComparison.Ordinal);
                    if (truncatedIndex > -1)
                    {
                        this.inMacLength = 96;
                    }
                    this.inMacLength /= 8;
                }
                // inMac is sized to the byte length just computed, empty when the MAC is none.
                this.inMac = new Byte[inMacLength];
                if (compression.Equals("zlib"))
                {
                    this.decompressor = new DeflateDecoder();
                    this.decompressBuffer = new Byte[0x10000];
                }
                else
                {
                    this.decompressor = null;
                    this.decompressBuffer = null;
                }
                this.decompressHeaderRead = false;
            }
            catch (CryptographicException ex)
            {
                String message = "Error calculating decryption keyset: " + PgpException.o(ex);
                throw new PgpException(1006, message);
            }
        }

        /// <summary>
        /// With a counter, works as CTR: one counter block per block of input, advancing the
        /// counter after each, run through outCipher.B or inCipher.h and XORed with input. For 40
        /// bytes and a 16-byte counter, 3 blocks are made, the counter grows by 3 and 8 keystream
        /// bytes go unused. Without a counter the cipher runs on the input and the output length is
        /// returned.
        /// </summary>
        protected internal Int32 encryptCtr(Byte[] counter, Byte[] input, Int32 inputOffset, Int32 length, Byte[] output, Int32 outputOffset, Boolean incoming)
        {
            if (counter != null)
            {
                Int32 blocks = (length + counter.Length - 1) / counter.Length;
                Byte[] keyStream = new Byte[blocks * counter.Length];
                for (Int32 index = 0; index < blocks; index++)
                {
                    ArrayCopier.m(counter, 0, keyStream, counter.Length * index, counter.Length);
                    SshSession2.incrementCounter(counter);
                }
                if (incoming)
                {
                    keyStream = this.inCipher.h(keyStream, 0, keyStream.Length, false);
                }
                else
                {
                    keyStream = this.outCipher.B(keyStream, 0, keyStream.Length, false);
                }
                for (Int32 index = 0; index < length; index++)
                {
                    output[outputOffset + index] = (Byte)(keyStream[index] ^ input[inputOffset + index]);
                }
                return length;
            }
            else
            {
                Byte[] result;
                if (incoming)
                {
                    result = this.inCipher.h(input, inputOffset, length, false);
                }
                else
                {
                    result = this.outCipher.B(input, inputOffset, length, false);
                }
                ArrayCopier.m(result, 0, output, outputOffset, result.Length);
                return result.Length;
            }
        }

        /// <summary>
        /// Big-endian increment with carry: { 0x00, 0xFF, 0xFF } becomes { 0x01, 0x00, 0x00 }, and
        /// an all-0xFF counter wraps to all zero.
        /// </summary>
        public static void incrementCounter(Byte[] counter)
        {
            for (Int32 index = counter.Length - 1; index >= 0; index--)
            {
                if ((counter[index] & 0xFF) == 0xFF)
                {
                    counter[index] = 0;
                }
                else
                {
                    counter[index] = (Byte)(counter[index] + 1);
                    break;
                }
            }
        }

        /// <summary>
        /// 0 when no host key is set or wB() is false; otherwise the key type code from wT().
        /// </summary>
        protected internal Int32 getHostKeyType()
        {
            if (this.hostKey == null || !this.hostKey.wB())
            {
                return 0;
            }
            return this.hostKey.wT();
        }

        /// <summary>
        /// Encodes the certificate's public key from getKeyParameters with publicOnly true: RSA
        /// gives ssh-rsa, exponent and modulus; Edwards keys their name and fma; ECDSA the
        /// ecdsa-sha2 name, the curve name and ec.e(false); anything else a name field followed by
        /// P, Q, G and Y.
        /// </summary>
        protected internal Byte[] encodePublicKey(Certificate certificate)
        {
            ByteBuffer blob = new ByteBuffer();
            Object parameters = SshSession2.getKeyParameters(certificate, true);
            if (parameters is System.Security.Cryptography.RSAParameters)
            {
                System.Security.Cryptography.RSAParameters rsa = (System.Security.Cryptography.RSAParameters)parameters;
                blob.tl("ssh-rsa");
                blob.tB(new BigNumber(1, rsa.Exponent).e());
                blob.tB(new BigNumber(1, rsa.Modulus).e());
            }
            else if (parameters is EcKeyParameters)
            {
                if (((EcKeyParameters)parameters).vd())
                {
                    EcKeyParameters ec = (EcKeyParameters)parameters;
                    blob.tl((ec.fmc == 3) ? "ssh-ed25519" : "ssh-ed448");
                    blob.tB(ec.fma);
                }
                else
                {
                    EcKeyParameters ec = (EcKeyParameters)parameters;
                    String curveName = YmA.f(ec.fmc);
                    blob.tl("ecdsa-sha2-" + curveName);
                    blob.tl(curveName);
                    blob.tB(ec.e(false));
                }
            }
            else
            {
                System.Security.Cryptography.DSAParameters dsa = (System.Security.Cryptography.DSAParameters)parameters;
                blob.tl("");
                blob.tB(new BigNumber(1, dsa.P).e());
                blob.tB(new BigNumber(1, dsa.Q).e());
                blob.tB(new BigNumber(1, dsa.G).e());
                blob.tB(new BigNumber(1, dsa.Y).e());
            }
            return blob.v();
        }

        /// <summary>
        /// Chooses a certificate for algorithm and returns its public key blob. Candidates are
        /// hostKey first, then certificateChain in order; the first whose wT() fits algorithm
        /// replaces hostKey, and when none fits hostKey stays as it was.
        /// </summary>
        protected internal Byte[] selectHostKey(String algorithm)
        {
            Int32 index = 0;
            Certificate candidate = null;
            while (index < (this.certificateChain.Count + 1))
            {
                candidate = index == 0 ? this.hostKey : (Certificate)this.certificateChain[index - 1];
                if (candidate.wT() == 1)
                {
                    if (algorithm.Equals("ssh-rsa") || algorithm.Equals("rsa-sha2-256") || algorithm.Equals("rsa-sha2-512"))
                    {
                        break;
                    }
                    // x509v3 names also need Dh() to be false on the candidate.
                    if (!candidate.Dh() && algorithm.Equals("x509v3-sign-rsa"))
                    {
                        break;
                    }
                }
                else if (candidate.wT() == 3)
                {
                    if (algorithm.Equals("ecdsa-sha2-nistp256") || algorithm.Equals("ecdsa-sha2-nistp384") || algorithm.Equals("ecdsa-sha2-nistp521"))
                    {
                        break;
                    }
                }
                else if (candidate.wT() == 4)
                {
                    if (algorithm.Equals("ssh-ed25519") || algorithm.Equals("ssh-ed448"))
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
                    if (!candidate.Dh() && algorithm.Equals("x509v3-sign-dss"))
                    {
                        break;
                    }
                }
                candidate = null;
                index++;
            }
            if (candidate != null)
            {
                this.hostKey = candidate;
            }
            // Plain RSA and DSA names, the two rsa-sha2 certificate names and key types 3 and 4
            // get an encoding from encodePublicKey; everything else uses hostKey.wD() as stored.
            if (ArrayUtilities.VQ("ssh-rsa", algorithm) || ArrayUtilities.VQ("rsa-sha2-256", algorithm) || ArrayUtilities.VQ("rsa-sha2-512", algorithm) ||
                ArrayUtilities.VQ("rsa-sha2-256-cert-v01@openssh.com", algorithm) || ArrayUtilities.VQ("rsa-sha2-512-cert-v01@openssh.com", algorithm) ||
                ArrayUtilities.VQ("ssh-dss", algorithm) ||
                this.getHostKeyType() == 3 || this.getHostKeyType() == 4)
            {
                return this.encodePublicKey(this.hostKey);
            }
            else
            {
                return this.getHostKey().wD();
            }
        }

        protected internal IChannel openChannel(String channelType)
        {
            return this.openChannelWithArgs(channelType, null);
        }

        /// <summary>
        /// allocateChannel registers the channel in channelTable before the open is sent; a refused
        /// open removes it again.
        /// </summary>
        protected internal IChannel openChannelWithArgs(String channelType, Object[] channelArgs)
        {
            IChannel channel = this.allocateChannel(channelType);
            this.sendChannelOpen(channel, channelArgs);
            return channel;
        }

        /// <summary>
        /// Sends CHANNEL_OPEN (type 90) and waits for CONFIRMATION (91) or FAILURE (92).
        /// direct-tcpip and forwarded-tcpip need channelArgs holding string, int, string, int in
        /// that order; other types ignore it.
        /// </summary>
        public void sendChannelOpen(IChannel channel, Object[] channelArgs)
        {
            if (!this.tS())
            {
                throw new PgpException(1001, "Action impossible while not connected.");
            }
            String channelType = channel.l();
            ByteBuffer request = SshSession2.createPacket(90);
            request.tl(channelType);
            request.th(channel.i());
            request.th(channel.z());
            request.th(channel.TU());
            if (ArrayUtilities.VQ(channelType, "direct-tcpip") || ArrayUtilities.VQ(channelType, "forwarded-tcpip"))
            {
                request.tl((String)channelArgs[0]);
                request.th((Int32)channelArgs[1]);
                request.tl((String)channelArgs[2]);
                request.th((Int32)channelArgs[3]);
            }
            ByteBuffer reply = this.sendAndReceive(request, new Byte[]{91, 92});
            Int32 replyType = SshSession2.getPacketType(reply);
            switch (replyType)
            {
                case 91:
                    {
                        // findChannel takes the recipient id from the reply; with
                        // ignoreInvalidPackets an unknown id makes this return quietly.
                        channel = this.findChannel(reply, false);
                        if (channel == null)
                        {
                            break;
                        }
                        // The three values after the id go to channel.v; then OnChannelOpened and
                        // onChannelWindowChange run.
                        channel.v(reply.z(), reply.tQ(4), reply.z());
                        this.logInfo("Successfully opened \"" + channel.l() + "\" channel [" + channel.j() + "].");

                        this.OnChannelOpened(channel);

                        this.onChannelWindowChange(channel);
                        break;
                    }
                case 92:
                    {
                        channel = this.findChannel(reply, false);
                        if (channel == null)
                        {
                            break;
                        }
                        // A refused channel is removed from channelTable and the call throws 1020.
                        this.channelTable.Remove(channel.j());
                        throw new PgpException(1020, "Could not open channel.");
                    }
            }
        }

        /// <summary>
        /// Finds a free local id by probing upward from lastChannelId, wrapping modulo
        /// getMaxChannelCount; one full cycle without a gap throws 1020. With a maximum of 1024,
        /// last id 1022 and both 1022 and 1023 taken, 0 is tried next.
        /// </summary>
        public virtual IChannel allocateChannel(String channelType)
        {
            Int32 channelId = lastChannelId;
            while (EdiHashLookup.a(this.channelTable, string.Concat(channelId)) != null)
            {
                channelId = ((channelId + 1) % this.getMaxChannelCount());
                if (channelId == lastChannelId)
                {
                    throw new PgpException(1020, "No channels available.");
                }
            }

            this.lastChannelId = channelId;
            this.logInfo("Attempting to open \"" + channelType + "\" channel [" + channelId + "].");
            IChannel channel = this.newChannel(this, channelType, string.Concat(channelId));
            // New channels get maxWindowSize and maxPacketSize as their local limits and are
            // stored under the decimal id string.
            channel.a(channelId, this.maxWindowSize, this.maxPacketSize);
            EdiHashLookup.P(this.channelTable, string.Concat(channelId), channel);
            return channel;
        }

        /// <summary>
        /// Handles a peer's CHANNEL_OPEN: picks a local id as allocateChannel does, reads type,
        /// sender channel, window and packet size, and lets OnChannelOpening decide. A reply always
        /// goes out at the end: FAILURE (92) with reason 2, or CONFIRMATION (91) after the channel
        /// is stored.
        /// </summary>
        protected internal virtual void acceptChannelOpen(ByteBuffer packet)
        {
            Int32 channelId = lastChannelId;
            while (EdiHashLookup.a(this.channelTable, string.Concat(channelId)) != null)
            {
                channelId = ((channelId + 1) % this.getMaxChannelCount());
                if (channelId == lastChannelId)
                {
                    throw new PgpException(1020, "No channels available.");
                }
            }

            // lastChannelId advances even when the open is then refused.
            this.lastChannelId = channelId;
            String channelType = packet.te();
            Int32 remoteChannel = packet.z();
            Int64 remoteWindow = packet.z();
            Int32 remotePacketSize = packet.z();
            Byte[] extraData = packet.P(packet.e(), packet.m() - packet.e());
            Boolean[] accept = new Boolean[1];
            this.OnChannelOpening(string.Concat(channelId), channelType, extraData, accept);
            if (!accept[0])
            {
                packet = SshSession2.createPacket(92);
                packet.th(remoteChannel);
                packet.th(2);
                packet.tl("Connection denied by software.");
                packet.tl("");
            }
            else
            {
                IChannel channel = this.newChannel(this, channelType, string.Concat(channelId));
                // Accepted channels use fixed local limits of 0x100000 = 1048576 window and 0x4000
                // = 16384 packet size, not maxWindowSize and maxPacketSize.
                channel.a(this.lastChannelId, 0x100000, 0x4000);
                channel.v(remoteChannel, remoteWindow, remotePacketSize);
                EdiHashLookup.P(this.channelTable, string.Concat(channelId), channel);

                packet = SshSession2.createPacket(91);
                packet.th(channel.getChannelNumber());
                packet.th(channel.i());
                packet.th(channel.z());
                packet.th(channel.TU());
                // The subclass learns of the channel before the confirmation is sent.
                this.OnChannelOpened(channel);
            }
            this.sendPacket(packet);
        }

        /// <summary>
        /// Factory for channel objects that subclasses can override; a null id becomes an empty
        /// string.
        /// </summary>
        protected internal virtual IChannel newChannel(SshSession2 session, String channelType, String channelId)
        {
            return new IChannel(session, channelType, channelId ?? "");
        }

        /// <summary>
        /// Throws 1021 when the id is not a key of channelTable.
        /// </summary>
        protected internal IChannel getChannelById(String channelId)
        {
            if (!this.channelTable.ContainsKey(channelId))
            {
                throw new PgpException(1021, "Invalid channel id.");
            }
            return (IChannel)EdiHashLookup.a(this.channelTable, channelId);
        }

        /// <summary>
        /// Reads the recipient id from packet and looks it up; an unknown id returns null with
        /// ignoreInvalidPackets and throws 1023 otherwise. With consumesWindow the packet length is
        /// passed to channel.m.
        /// </summary>
        protected internal IChannel findChannel(ByteBuffer packet, Boolean consumesWindow)
        {
            String channelId = string.Concat(packet.z());
            if (!this.channelTable.ContainsKey(channelId))
            {
                if (this.ignoreInvalidPackets)
                {
                    return null;
                }
                String message = "Received channel message with an invalid channel id.";
                throw new PgpException(1023, message);
            }
            IChannel channel = (IChannel)EdiHashLookup.a(this.channelTable, channelId);

            if (consumesWindow)
            {
                Int32 packetLength = packet.m();
                channel.m(packetLength);
                // When channel.z() drops to 0 or below, a window adjust goes out at once unless a
                // rekey is under way, keys are not in force or channel.TO(), the AcceptData value,
                // is false; NEWKEYS handling later adjusts channels still at 0 or below.
                if (channel.z() <= 0)
                {
                    if (!this.renegotiating && this.isKeysExchanged() && channel.TO())
                    {
                        this.sendWindowAdjust(channel);
                    }
                }
            }
            return channel;
        }

        /// <summary>
        /// Sends WINDOW_ADJUST (93) for maxWindowSize - channel.z(): with the default 1048576 and
        /// z() at -200 that is 1048776. channel.B gets the same increment after the packet is sent.
        /// </summary>
        protected internal void sendWindowAdjust(IChannel channel)
        {
            Int32 increment = (this.maxWindowSize - channel.z());
            ByteBuffer packet = SshSession2.createPacket(93);
            packet.th(channel.getChannelNumber());
            packet.th(increment);
            this.sendPacket(packet);
            channel.B(increment);
        }

        /// <summary>
        /// Tb() is called only when sendEofBeforeClose is true, then Tc().
        /// </summary>
        public void closeChannel(IChannel channel)
        {
            if (this.sendEofBeforeClose)
            {
                channel.Tb();
            }
            channel.Tc();
        }

        /// <summary>
        /// Sends SERVICE_REQUEST (5) and waits for SERVICE_ACCEPT (6); other packets arriving
        /// meanwhile go through handlePacket.
        /// </summary>
        protected internal void requestService(String serviceName)
        {
            this.logInfo("Requesting service: \"" + serviceName + "\".");
            ByteBuffer packet = SshSession2.createPacket(0x5);
            packet.tl(serviceName);
            this.sendAndReceiveByte(packet, (Byte)0x6);
            this.logInfo("Service request \"" + serviceName + "\" accepted.");
        }

        /// <summary>
        /// Wraps NegotiateAlgorithm: null becomes 1003 naming purpose and listing the peer's names,
        /// and a result is logged.
        /// </summary>
        private String negotiate(String[] localAlgorithms, String[] remoteAlgorithms, String purpose)
        {
            String selected = this.NegotiateAlgorithm(localAlgorithms, remoteAlgorithms);
            if (selected == null)
            {
                String message = "Could not negotiate " + purpose + " algorithm. Remote host supports the following algorithms: \"" + ArrayUtilities.dm(remoteAlgorithms, ",") + "\".";
                throw new PgpException(1003, message);
            }
            this.logInfo("Selected " + purpose + " algorithm: \"" + selected + "\".");
            return selected;
        }

        /// <summary>
        /// Returns the first local entry that ArrayUtilities.VQ matches in the remote list, so
        /// local order wins: local [a, b] and remote [b, a] give a. Returns null when nothing is
        /// shared.
        /// </summary>
        protected internal static String findCommonAlgorithm(String[] localAlgorithms, String[] remoteAlgorithms)
        {
            for (Int32 localIndex = 0; localIndex < localAlgorithms.Length; localIndex++)
            {
                for (Int32 remoteIndex = 0; remoteIndex < remoteAlgorithms.Length; remoteIndex++)
                {
                    if (ArrayUtilities.VQ(localAlgorithms[localIndex], remoteAlgorithms[remoteIndex]))
                    {
                        return localAlgorithms[localIndex];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads packet.e(0); received packets start with the type, while outgoing buffers carry it
        /// at offset 5, as describePacket shows.
        /// </summary>
        public static Int32 getPacketType(ByteBuffer packet)
        {
            return packet.e(0);
        }

        /// <summary>
        /// Passes the peer's increment to channel.l, sends any data held in the channel, and when
        /// Tv() &gt; 0 and getWindowFlag() is 0 clears flag bit 1 and calls onChannelWindowChange
        /// if TH() holds.
        /// </summary>
        protected internal virtual void onWindowAdjust(IChannel channel, Int32 increment)
        {
            channel.l(increment);
            this.flushChannelBuffer(channel);
            if (channel.Tv() > 0 && this.getWindowFlag() == 0)
            {
                channel.Jy(channel.Tq() & -2);
                if (channel.TH())
                {
                    this.onChannelWindowChange(channel);
                }
            }
        }

        private void flushChannelBuffer(IChannel channel)
        {
            Int32 sent = 0;
            while (sent <= channel.e())
            {
                Int32 chunk = channel.Q(channel.e() - sent, this.maxPacketSize);
                if (chunk <= 0)
                {
                    break;
                }
                this.sendChannelData(channel, channel.m(), sent, chunk);
                sent += chunk;
            }
            if (sent > 0)
            {
                channel.r(sent);
            }
        }

        private void flushPendingOutput(Boolean nonBlocking)
        {
            if (this.pendingOutput.h() > 0)
            {
                if (nonBlocking)
                {
                    try
                    {
                        Byte[] data = this.pendingOutput.G();
                        this.pendingOutput.m();
                        this.writeRawNonBlocking(data, data.Length);
                    }
                    catch (PgpException ex)
                    {
                        if (ex.y() == 135)
                        {
                            throw new PgpException(1130, "operation would block");
                        }
                        throw ex;
                    }
                }
                else
                {
                    this.bd(this.pendingOutput.G(), 1);
                    this.pendingOutput.m();
                }
            }
        }

        internal void onKeyExchangeComplete(Int32 reason)
        {
            try
            {
                this.flushPendingOutput(true);
            }
            catch (PgpException ex)
            {
                if (ex.y() == 135)
                {
                    return;
                }
                throw ex;
            }
            System.Collections.IEnumerator keys = EdiHashLookup.f(this.channelTable);
            while (keys.MoveNext())
            {
                IChannel channel = (IChannel)EdiHashLookup.a(this.channelTable, keys.Current);
                if (reason == 1)
                {
                    channel.Jy(channel.Tq() & -5);
                }
                else if (reason == 2)
                {
                    channel.Jy(channel.Tq() & -3);
                }
                if (channel.TH())
                {
                    this.onChannelWindowChange(channel);
                }
            }
        }

        protected internal virtual Boolean handlePacket(ByteBuffer packet)
        {
            IChannel channel = null;
            this.nextKeepAliveTime = ArrayCopier.m() + this.getKeepAliveInterval() * 1000;
            this.keepAliveMissed = 0;
            if (renegotiating && SshSession2.getPacketType(packet) == 0x14)
            {
                this.keyExchangeState = 0;
                this.renegotiating = false;
            }
            else if (this.renegotiating)
            {
                return false;
            }
            switch (SshSession2.getPacketType(packet))
            {
                case 1:
                    {
                        Int32 reasonCode = packet.z();
                        String description = packet.te();
                        packet.te();
                        this.logInfo("Disconnected: [" + reasonCode + "] " + description);
                        this.c(false, false);
                        break;
                    }
                case 2:
                case 4:
                    {
                        if (this.strictKexSupported && this.keyExchangeCount == 0 && this.keyExchangeState != 4)
                        {
                            if (!this.o())
                            {
                                this.logInfoMessage("Received unexpected message SSH_MSG_IGNORE during key exchange, disconnecting the connection.");
                                this.c(false, false);
                            }
                            throw new PgpException(1024, "Received unexpected message SSH_MSG_IGNORE.");
                        }
                        break;
                    }
                case 7:
                    {
                        if (this.keyExchangeState != 4)
                        {
                            throw new PgpException(13003, "Received unexpected message SSH_MSG_EXT_INFO.");
                        }

                        Int32 extensionCount = packet.z();
                        for (Int32 index = 0; index < extensionCount; index++)
                        {
                            String extensionName = packet.te();
                            String extensionValue = packet.te();

                            if (extensionName.Equals("server-sig-algs"))
                            {
                                this.serverSigAlgs = extensionValue;
                                if (this.logLevel >= 2)
                                {
                                    String[] algorithms = ArrayUtilities.N(this.serverSigAlgs, ",", true);
                                    this.logInfoLevel(2, "Reading remote enabled public key signature algorithms: \r\n        " + ArrayUtilities.dm(algorithms, ",\r\n        "));
                                }
                            }
                        }
                        break;
                    }
                case 0x14:
                    {
                        if (this.keyExchangeState == 4)
                        {
                            this.logInfo("Server requested renegotiation of SSH session keys. Beginning key exchange.");
                            this.beginAlgorithmNegotiation();
                        }
                        else if (this.keyExchangeState != 0)
                        {
                            throw new PgpException(13003, "Received unexpected message SSH_MSG_KEXINIT during kex exchange.");
                        }
                        this.readRemoteAlgorithms(packet);
                        this.keyExchangeState = 1;
                        break;
                    }
                case 0x15:
                    {
                        if (this.keyExchangeState != 3)
                        {
                            throw new PgpException(13003, "Received unexpected message SSH_MSG_NEWKEYS.");
                        }
                        this.OnKeysExchanged();
                        if (this.keyRenegotiate)
                        {
                            this.OnKeysReady();
                        }
                        this.logInfo("Key exchange complete.");
                        if (this.delayedCompression && this.serverCompressionAlgorithm.Equals("zlib@openssh.com"))
                        {
                            this.enableCompression();
                        }
                        this.keyExchangeCount++;
                        this.keyExchangeState = 4;
                        this.bytesSinceKeyExchange = 0;
                        this.onKeyExchangeComplete(2);
                        System.Collections.ICollection channels = this.channelTable.Values;
                        System.Collections.IEnumerator enumerator = EdiHashLookup.Q(channels);
                        while (enumerator.MoveNext())
                        {
                            IChannel openChannelEntry = (IChannel)enumerator.Current;
                            if (openChannelEntry.z() <= 0)
                            {
                                this.sendWindowAdjust(openChannelEntry);
                            }
                        }
                        this.processQueuedPackets();
                        break;
                    }
                case 94:
                    {
                        if (this.keyExchangeState != 4)
                        {
                            return false;
                        }
                        channel = this.findChannel(packet, true);
                        if (channel != null)
                        {
                            if (channel.X() > 0)
                            {
                                channel.i(ArrayCopier.m() + (channel.X() * ((ChannelLifecycle)this).v));
                            }
                            if (channel.a() > 0)
                            {
                                channel.a(packet.tG());
                            }
                            else if (channel.v() > 0 || channel.s().Length > 0)
                            {
                                channel.Q(packet.tG());
                            }
                            else if (channel.kyu)
                            {
                                channel.qRW(packet);
                            }
                            else
                            {
                                this.OnChannelData(channel, packet);
                            }
                        }
                        break;
                    }
                case 93:
                    {
                        channel = this.findChannel(packet, false);
                        if (channel != null)
                        {
                            this.onWindowAdjust(channel, packet.z());
                        }
                        break;
                    }
                case 98:
                    {
                        channel = this.findChannel(packet, true);
                        if (channel == null)
                        {
                            break;
                        }
                        String requestType = packet.te();
                        Boolean wantReply = packet.r();
                        Boolean[] success = new Boolean[1];
                        Boolean isKeepAlive = ArrayUtilities.VQ(requestType, "keepalive@openssh.com");
                        if (this.puttyCompatible && (ArrayUtilities.VQ(requestType, "winadj@putty.projects.tartarus.org")))
                        {
                            this.renegotiationThreshold = 0;
                        }
                        else if (isKeepAlive)
                        {
                            success[0] = true;
                        }
                        else
                        {
                            this.OnChannelRequest(channel, requestType, packet, success);
                        }
                        if (wantReply)
                        {
                            ByteBuffer reply = null;
                            if (success[0])
                            {
                                reply = SshSession2.createPacket(99);
                            }
                            else
                            {
                                reply = SshSession2.createPacket(100);
                            }
                            reply.th(channel.getChannelNumber());
                            channel.JQ(reply);
                        }
                        if (success[0] && !isKeepAlive)
                        {
                            this.OnChannelRequestReply(channel, requestType, packet);
                        }
                        break;
                    }
                case 95:
                    {
                        channel = this.findChannel(packet, true);
                        if (channel != null)
                        {
                            this.onChannelExtendedData(channel, packet);
                        }
                        break;
                    }
                case 96:
                    {
                        channel = this.findChannel(packet, false);
                        if (channel == null)
                        {
                            break;
                        }
                        this.logInfo("Reached end of data channel [" + channel.j() + "].");
                        this.onChannelEof(channel);
                        break;
                    }
                case 97:
                    {
                        channel = this.findChannel(packet, false);
                        if (channel == null)
                        {
                            break;
                        }
                        this.closeChannel(channel);
                        this.channelTable.Remove(string.Concat(channel.i()));
                        this.logInfo("SSH channel [" + channel.j() + "] closed.");
                        this.OnChannelClosed(channel);
                        break;
                    }
                case 90:
                    {
                        if (!this.delayedCompression)
                        {
                            return false;
                        }
                        this.acceptChannelOpen(packet);
                        try
                        {
                            channel = this.getChannelById(string.Concat(this.lastChannelId));
                            if (this.getChannelIdleTimeout() > 0)
                            {
                                channel.f(this.getChannelIdleTimeout());
                                channel.i(ArrayCopier.m() + (channel.X() * ((ChannelLifecycle)this).v));
                            }
                        }
                        catch (PgpException ex)
                        {
                            this.reportChannelError(ex);
                        }
                        if (channel != null)
                        {
                            this.onChannelWindowChange(channel);
                        }
                        break;
                    }
                case 80:
                    {
                        Int32 position = packet.e();
                        String requestName = packet.te();
                        Boolean wantReply = packet.r();
                        if (ArrayUtilities.VQ(requestName, "keepalive@openssh.com"))
                        {
                            if (wantReply)
                            {
                                ByteBuffer reply = SshSession2.createPacket(82);
                                this.sendPacket(reply);
                            }
                            break;
                        }
                        packet.P(position);
                        return false;
                    }
                default:
                    {
                        return false;
                    }
            }
            return true;
        }

        private void processQueuedPackets()
        {
            lock (this.SyncLock)
            {
                while (this.pendingPackets.Count > 0)
                {
                    try
                    {
                        ByteBuffer packet = (ByteBuffer)this.pendingPackets[0];
                        if (!this.handlePacket(packet) && SshSession2.getPacketType(packet) != 82)
                        {
                            break;
                        }
                    }
                    finally
                    {
                        this.pendingPackets.RemoveAt(0);
                    }
                }
            }
        }

        protected internal void enableCompression()
        {
            this.decompressor = new DeflateDecoder();
            this.decompressBuffer = new Byte[0x10000];
            this.decompressHeaderRead = false;

            this.compressor = new iEu();
            this.compressBuffer = new Byte[0x10000];
            this.compressHeaderWritten = false;

            if (this.pendingInput.h() > 0)
            {
                this.processInput(this.pendingInput.G(), false);
                this.pendingInput.m();
            }

            this.enableRead(true);
        }

        private Int32 chachaPacketLength(Byte[] data, Int32 offset, Byte[] nonce, Byte[] output, Int32 outputOffset, Boolean incoming)
        {
            if (ByteDefaults.IsFipsMode)
            {
                throw new PgpException("Chacha is not supported in FIPS compliance mode.");
            }

            Byte[] header = ArrayUtilities.Q(data, offset, 4);

            CfbCipher headerCipher = new CfbCipher();
            headerCipher.Q("chacha20", (incoming ? inChachaKey : outChachaKey), nonce, false, System.Security.Cryptography.CipherMode.CBC, PaddingMode.None);

            header = headerCipher.B(header, 0, 4, true);

            if (output != null)
            {
                ArrayCopier.m(header, 0, output, outputOffset, 4);
                return 0;
            }
            else
            {
                return ArrayUtilities.r(header, 0, 4);
            }
        }

        private void appendInput(Byte[] data, Int32 offset, Int32 count)
        {
            try
            {
                ArrayCopier.m(data, offset, this.inBuffer, this.inRead, count);
            }
            catch (System.Exception ex)
            {
                String message = "Packet processing failed: " + PgpException.o(ex);
                throw new PgpException(ex, 1015, message);
            }
            this.inRead += count;
        }

        private void decryptInput()
        {
            if (this.isInputAead())
            {
                if ((this.inRead >= this.inPacketLength))
                {
                    try
                    {
                        if ((this.inCipher.a() == 15) && ((this.inPacketLength - 4 - 16) % 16) != 0)
                        {
                            throw new PgpException(1014, "Invalid packet.");
                        }
                        Byte[] header = new Byte[4];
                        ArrayCopier.m(this.inBuffer, 0, header, 0, header.Length);
                        this.inCipher.r(this.clientCipherIv, 16, header, true);
                        Byte[] decrypted = this.inCipher.v(this.inBuffer, 4, this.inRead - this.inDecrypted - 4, true);
                        ArrayCopier.m(decrypted, 0, this.inBuffer, this.inDecrypted + 4, decrypted.Length);
                        SshSession2.incrementCounter(this.clientCipherIv);
                        this.inDecrypted += decrypted.Length;
                    }
                    catch (System.Exception ex)
                    {
                        String message = "Packet decryption failed: " + PgpException.o(ex);
                        throw new PgpException(1015, message);
                    }
                }
            }
            else if (this.inCipher != null && !this.inCipher.m())
            {
                Int32 length = (this.inRead - this.inDecrypted) / this.inBlockSize * this.inBlockSize;
                if (length > 0)
                {
                    try
                    {
                        this.inDecrypted += this.encryptCtr(this.clientCipherIv, this.inBuffer, this.inDecrypted, length, this.inBuffer, this.inDecrypted, true);
                    }
                    catch (System.Exception ex)
                    {
                        String message = "Packet decryption failed: " + PgpException.o(ex);
                        throw new PgpException(1015, message);
                    }
                }
            }
        }

        public override void processInput(Byte[] data, Boolean isFinal)
        {
            try
            {
                if (this.logDebug)
                {
                    this.logDebugMessage("Received " + data.Length + " bytes:\r\n" + this.toHex(data));
                    this.logDebugMessage("Parameters:\r\n  SingleLineMode:  " + this.it() +      "\r\n  ProcessState:    " + this.inState  +       "\r\n  InRead:          " + this.inRead  +      "\r\n  InDecrypted:     " + this.inDecrypted  +     "\r\n  InPacketLength:  " + this.inPacketLength + "\r\n  BlockSize:       " + this.inBlockSize +      "\r\n  InMacLength:     " + this.inMacLength +      "\r\n  InMacIndex:      " + this.inMacIndex    + "\r\n");
                }

                if (this.it())
                {
                    return;
                }

                Int32 remaining = data.Length;
                Int32 offset = 0;
                while (remaining > 0)
                {
                    Int32 count = 0;
                    if (this.inState == 0)
                    {
                        this.inPacketLength = (this.inRead = (this.inDecrypted = (this.inMacIndex = 0)));
                        if (this.inEtm)
                        {
                            if (this.inHmac != null)
                            {
                                this.inHmac.N();
                                this.inHmac.l(ArrayUtilities.iE(this.inSequence), false);
                            }
                            this.inState = 4;
                        }
                        else
                        {
                            this.inState = 1;
                        }
                    }
                    if (this.inState == 4)
                    {
                        Int32 headerCount = System.Math.Min(4 - this.inRead, remaining);
                        if (this.inUmac != null)
                        {
                            this.inUmac.c(data, offset, headerCount);
                            ArrayCopier.m(data, offset, this.inBuffer, this.inRead, headerCount);
                        }
                        else if (this.inHmac != null)
                        {
                            this.inHmac.i(data, offset, headerCount, false);
                            ArrayCopier.m(data, offset, this.inBuffer, this.inRead, headerCount);
                        }
                        this.inRead += headerCount;
                        this.inDecrypted += headerCount;
                        remaining -= headerCount;
                        offset += headerCount;
                        if ((this.inRead < 4))
                        {
                            continue;
                        }
                        Int32 etmLength = ArrayUtilities.dT(this.inBuffer, 0);
                        this.checkPacketLength(etmLength);
                        this.inPacketLength = etmLength + 4;
                        if (this.logDebug)
                        {
                            this.logDebugMessage("ETM Header Read(" + this.inRead + ") bytes, Packet Length: " + this.inPacketLength);
                        }
                        Byte[] resized = new Byte[this.inPacketLength];
                        ArrayCopier.m(this.inBuffer, 0, resized, 0, 4);
                        this.inBuffer = resized;

                        this.inState = 2;
                    }
                    if (this.inState == 1)
                    {
                        if (this.isInputAead())
                        {
                            count = System.Math.Min(remaining, 4 - this.inRead);
                            this.appendInput(data, offset, count);
                            offset += count;
                            remaining -= count;
                            if (this.inRead < 4)
                            {
                                continue;
                            }
                            Int32 aeadLength;
                            if (this.inCipher.a() == 16)
                            {
                                aeadLength = this.chachaPacketLength(this.inBuffer, 0, this.clientCipherIv, null, 0, true);
                            }
                            else
                            {
                                aeadLength = ArrayUtilities.r(this.inBuffer, 0, 4);
                            }
                            this.checkPacketLength(aeadLength);
                            this.inPacketLength = 4 + aeadLength + 16;
                        }
                        else
                        {
                            count = System.Math.Min(remaining, this.inBlockSize - this.inRead);
                            this.appendInput(data, offset, count);
                            offset += count;
                            remaining -= count;
                            if (this.inRead < this.inBlockSize)
                            {
                                continue;
                            }

                            if (this.inCipher != null)
                            {
                                this.decryptInput();
                            }
                            Int32 plainLength = ArrayUtilities.dT(this.inBuffer, 0);
                            this.checkPacketLength(plainLength);
                            this.inPacketLength = plainLength + 4;
                        }
                        if (this.logDebug)
                        {
                            this.logDebugMessage("Header Read(" + this.inRead + ") bytes, Decrypted(" + this.inDecrypted + ") bytes:\r\n" + this.toHex(this.inBuffer, 0, this.inRead) + "\r\nPacket Length: " + this.inPacketLength);
                        }
                        if ((this.inPacketLength > this.inBuffer.Length))
                        {
                            Byte[] grown = new Byte[this.inPacketLength];
                            ArrayCopier.m(this.inBuffer, 0, grown, 0, this.inRead);
                            this.inBuffer = grown;
                        }
                        this.inState = 2;
                    }
                    if (this.inState == 2)
                    {
                        count = System.Math.Min(remaining, this.inPacketLength - this.inRead);
                        if (this.inEtm)
                        {
                            if (this.inUmac != null)
                            {
                                this.inUmac.c(data, offset, count);
                            }
                            else if (this.inHmac != null)
                            {
                                this.inHmac.i(data, offset, count, false);
                            }
                        }
                        this.appendInput(data, offset, count);
                        if (this.inCipher != null)
                        {
                            this.decryptInput();
                        }
                        offset += count;
                        remaining -= count;
                        if (this.logDebug)
                        {
                            this.logDebugMessage("Body Read(" + this.inRead + ") bytes, Decrypted(" + this.inDecrypted + ") bytes:\r\n" + this.toHex(this.inBuffer, 0, this.inRead));
                        }
                        if ((this.inRead < this.inPacketLength))
                        {
                            continue;
                        }
                        this.inState = 3;
                    }
                    if (this.inState == 3)
                    {
                        if ((this.inMacLength > 0))
                        {
                            count = System.Math.Min(remaining, this.inMacLength - this.inMacIndex);
                            ArrayCopier.m(data, offset, this.inMac, this.inMacIndex, count);
                            this.inMacIndex += count;
                            offset += count;
                            remaining -= count;
                        }
                        if ((this.inMacIndex < this.inMacLength))
                        {
                            continue;
                        }
                        if (this.inUmac != null)
                        {
                            if (!this.inEtm)
                            {
                                this.inUmac.c(this.inBuffer, 0, this.inPacketLength);
                            }
                            this.inUmac.Cs(ArrayUtilities.iK(this.inSequence));
                            Byte[] expectedMac = this.inUmac.iy();
                            if (!ResultBuffer.k(expectedMac, this.inMac))
                            {
                                String message = "SSH packet verification failed: UMAC mismatch (sequence number " + inSequence + ").";
                                throw new PgpException(1015, message);
                            }
                        }
                        else if (this.inHmac != null)
                        {
                            if (!this.inEtm)
                            {
                                this.inHmac.N();
                                this.inHmac.l(ArrayUtilities.iE(this.inSequence), false);
                                this.inHmac.i(this.inBuffer, 0, this.inPacketLength, false);
                            }
                            this.inHmac.l(ByteDefaults.EmptyBytes, true);
                            Byte[] expectedMac = this.inHmac.ij();
                            for (Int32 index = 0; index < this.inMacLength; index++)
                            {
                                if (expectedMac[index] != this.inMac[index])
                                {
                                    String message = "SSH packet verification failed: HMAC mismatch (sequence number " + this.inSequence + ").";
                                    throw new PgpException(1015, message);
                                }
                            }
                        }
                        this.inSequence++;
                        Byte[] payload = ArrayUtilities.Q(this.inBuffer, 5, (this.inPacketLength - 5 - (this.inBuffer[4] & 0xFF) - (this.isInputAead() ? 16 : 0)));
                        Int32 payloadOffset = 0;
                        if (this.decompressor != null)
                        {
                            if (!this.decompressHeaderRead)
                            {
                                String error = null;
                                Int32 compressionMethod = payload[payloadOffset++] & 0xFF;
                                Int32 flags = (Int32)(payload[payloadOffset++] & 0xFF);
                                if ((compressionMethod & 15) != 8)
                                {
                                    error = "Unsupported compression algorithm, or stream is not in zlib format.";
                                }
                                else if ((compressionMethod > 127))
                                {
                                    error = "Unsupported LZ77 window size.";
                                }
                                else if (((flags & 32) == 32))
                                {
                                    error = "Dictionaries are not supported.";
                                }
                                else if ((((compressionMethod << 8) + flags) % 31) != 0)
                                {
                                    error = "FCHECK value is incorrect.";
                                }
                                if (error != null)
                                {
                                    throw new PgpException(1016, error);
                                }
                                this.decompressHeaderRead = true;
                            }
                            this.decompressor.m(payload, payloadOffset, (payload.Length - payloadOffset));
                            Int32 decompressedLength = 0;
                            do
                            {
                                if (this.decompressBuffer.Length == decompressedLength)
                                {
                                    Byte[] grown = new Byte[decompressedLength + 65536];
                                    ArrayCopier.m(this.decompressBuffer, 0, grown, 0, decompressedLength);
                                    this.decompressBuffer = grown;
                                }
                                decompressedLength += this.decompressor.e(this.decompressBuffer, decompressedLength, (this.decompressBuffer.Length - decompressedLength));
                            } while (this.decompressor.o() > 0);
                            payload = ArrayUtilities.Q(this.decompressBuffer, 0, decompressedLength);
                        }
                        this.inState = 0;
                        ByteBuffer received = new ByteBuffer(payload);
                        received.c();
                        this.logPacket(received, false);
                        if (!this.handlePacket(received))
                        {
                            this.pendingPackets.Add(received);
                        }
                        EdiHashLookup.k(this.SyncLock);
                        if (this.pendingPackets.Count > 0 && this.serverCompressionAlgorithm.Equals("zlib@openssh.com") && SshSession2.getPacketType(received) == 0x34)
                        {
                            if (remaining > 0)
                            {
                                this.pendingInput.G(data, offset, data.Length);
                            }
                            this.enableRead(false);
                            return;
                        }
                        if (this.keyExchangeState == 4)
                        {
                            this.bytesSinceKeyExchange += this.inPacketLength;
                            if (this.bytesSinceKeyExchange >= this.renegotiationThreshold && this.renegotiationThreshold > 0 && !this.renegotiating && !this.sending)
                            {
                                this.renegotiating = true;
                                this.keyExchangeState = 4;
                                this.logInfo("Key renegotiation threshold exceeded. Beginning key renegotiation.");
                                this.beginAlgorithmNegotiation();
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                this.reportError(ex is PgpException ? (PgpException)ex : new PgpException(ex));
            }
        }

        private void checkPacketLength(Int32 length)
        {
            // Channel data never exceeds the granted window or packet size; the rest covers the packet headers and padding.
            Int32 limit = System.Math.Max(0x100000, System.Math.Max(this.maxWindowSize, this.maxPacketSize)) + 0x200;
            if (length < 1 || length > limit)
            {
                throw new PgpException(1015, "Invalid packet length: " + length + ".");
            }
        }

        private Boolean isOutputAead()
        {
            return this.outCipher != null && this.outCipher.D();
        }

        private Boolean isInputAead()
        {
            return this.inCipher != null && this.inCipher.D();
        }

        private Boolean isAeadCipher(String cipher)
        {
            return cipher.Equals("aes128-gcm@openssh.com") || cipher.Equals("aes256-gcm@openssh.com") || cipher.Equals("chacha20-poly1305@openssh.com");
        }

        private Byte[] maskSecrets(Byte[] data, Int32 offset)
        {
            Byte[] masked = new Byte[data.Length];
            ArrayCopier.m(data, 0, masked, 0, masked.Length);
            ByteBuffer reader = new ByteBuffer(masked);
            reader.tk(offset);
            Byte packetType = reader.c();
            if (packetType == 50)
            {
                reader.te();
                reader.te();
                if (reader.h() == 0)
                {
                    return data;
                }
                String method = reader.te();
                if (!method.Equals("password"))
                {
                    return data;
                }
                reader.r();
                Int32 length = reader.z();
                for (Int32 index = 0; index < length; index++)
                {
                    masked[reader.e() + index] = 42;
                }
            }
            else if ((packetType == 31 || packetType == 33 || packetType == 33))
            {
                Int32 length = reader.z();
                for (Int32 index = 0; index < length; index++)
                {
                    masked[reader.e() + index] = 42;
                }
            }
            return masked;
        }

        private void logPacket(ByteBuffer packet, Boolean outgoing)
        {
            if (this.logLevel > 1)
            {
                this.logToSink(this.logLevel, this.describePacket(packet, outgoing, (this.logLevel == 3)), "Info");
            }
        }

        private void logAlgorithms(Boolean local, String[] keyExchange, String[] hostKeys, String[] encryption, String[] macs, String[] compression)
        {
            if (this.logLevel >= 2)
            {
                String text = local ? "Local Algorithms: " : "Remote Algorithms: ";
                text += "\r\n    Key exchange algorithms: \r\n        " + ArrayUtilities.dm(keyExchange, ",\r\n        ");
                text += "\r\n    Server host key algorithms: \r\n        " + ArrayUtilities.dm(hostKeys, ",\r\n        ");
                text += "\r\n    Encryption algorithms: \r\n        " + ArrayUtilities.dm(encryption, ",\r\n        ");
                text += "\r\n    MAC algorithms: \r\n        " + ArrayUtilities.dm(macs, ",\r\n        ");
                text += "\r\n    Compression algorithms: \r\n        " + ArrayUtilities.dm(compression, ",\r\n        ");
                if (local)
                {
                    String[] signatureAlgorithms = ArrayUtilities.VX(this.getPublicKeyAlgorithmString(), ",");
                    text += "\r\n    Public key signature algorithms: \r\n        " + ArrayUtilities.dm(signatureAlgorithms, ",\r\n        ");
                }
                this.logInfoLevel(2, text);
            }
        }

        private String describePacket(ByteBuffer packet, Boolean outgoing, Boolean includeBytes)
        {
            TextBuffer text = new TextBuffer();
            Int32 typeOffset = outgoing ? 5 : 0;
            Byte[] data = packet.P();
            if (this.tp() && data[typeOffset] == 50)
            {
                data = this.maskSecrets(data, typeOffset);
            }
            if (this.maskPublicKeys && (data[typeOffset] == 31 || data[typeOffset] == 33 || data[typeOffset] == 33))
            {
                data = this.maskSecrets(data, typeOffset);
            }
            String typeName = "Unknown";
            switch (data[typeOffset])
            {
                case 1:
                    {
                        typeName = "SSH_MSG_DISCONNECT";
                        break;
                    }
                case 2:
                    {
                        typeName = "SSH_MSG_IGNORE";
                        break;
                    }
                case 3:
                    {
                        typeName = "SSH_MSG_UNIMPLEMENTED";
                        break;
                    }
                case 4:
                    {
                        typeName = "SSH_MSG_DEBUG";
                        break;
                    }
                case 5:
                    {
                        typeName = "SSH_MSG_SERVICE_REQUEST";
                        break;
                    }
                case 6:
                    {
                        typeName = "SSH_MSG_SERVICE_ACCEPT";
                        break;
                    }
                case 7:
                    {
                        typeName = "SSH_MSG_EXT_INFO";
                        break;
                    }
                case 20:
                    {
                        typeName = "SSH_MSG_KEXINIT";
                        break;
                    }
                case 21:
                    {
                        typeName = "SSH_MSG_NEWKEYS";
                        break;
                    }
                case 30:
                    {
                        typeName = "SSH_MSG_KEXDH_INIT";
                        break;
                    }
                case 31:
                    {
                        typeName = "SSH_MSG_KEXDH_REPLY";
                        break;
                    }
                case 32:
                    {
                        typeName = "SSH_MSG_KEX_DH_GEX_INIT";
                        break;
                    }
                case 33:
                    {
                        typeName = "SSH_MSG_KEX_DH_GEX_REPLY";
                        break;
                    }
                case 34:
                    {
                        typeName = "SSH_MSG_KEX_DH_GEX_REQUEST";
                        break;
                    }
                case 50:
                    {
                        typeName = "SSH_MSG_USERAUTH_REQUEST";
                        break;
                    }
                case 51:
                    {
                        typeName = "SSH_MSG_USERAUTH_FAILURE";
                        break;
                    }
                case 52:
                    {
                        typeName = "SSH_MSG_USERAUTH_SUCCESS";
                        break;
                    }
                case 53:
                    {
                        typeName = "SSH_MSG_USERAUTH_BANNER";
                        break;
                    }
                case 60:
                    {
                        typeName = "SSH_MSG_USERAUTH_PK_OK (or SSH_MSG_USERAUTH_INFO_REQUEST)";
                        break;
                    }
                case 61:
                    {
                        typeName = "SSH_MSG_USERAUTH_INFO_RESPONSE";
                        break;
                    }
                case 63:
                    {
                        typeName = "SSH_MSG_USERAUTH_GSSAPI_EXCHANGE_COMPLETE";
                        break;
                    }
                case 64:
                    {
                        typeName = "SSH_MSG_USERAUTH_GSSAPI_ERROR";
                        break;
                    }
                case 65:
                    {
                        typeName = "SSH_MSG_USERAUTH_GSSAPI_ERRTOK";
                        break;
                    }
                case 66:
                    {
                        typeName = "SSH_MSG_USERAUTH_GSSAPI_MIC";
                        break;
                    }
                case 80:
                    {
                        typeName = "SSH_MSG_GLOBAL_REQUEST";
                        break;
                    }
                case 81:
                    {
                        typeName = "SSH_MSG_REQUEST_SUCCESS";
                        break;
                    }
                case 82:
                    {
                        typeName = "SSH_MSG_REQUEST_FAILURE";
                        break;
                    }
                case 90:
                    {
                        typeName = "SSH_MSG_CHANNEL_OPEN";
                        break;
                    }
                case 91:
                    {
                        typeName = "SSH_MSG_CHANNEL_OPEN_CONFIRMATION";
                        break;
                    }
                case 92:
                    {
                        typeName = "SSH_MSG_CHANNEL_OPEN_FAILURE";
                        break;
                    }
                case 93:
                    {
                        typeName = "SSH_MSG_CHANNEL_WINDOW_ADJUST";
                        break;
                    }
                case 94:
                    {
                        typeName = "SSH_MSG_CHANNEL_DATA";
                        break;
                    }
                case 95:
                    {
                        typeName = "SSH_MSG_CHANNEL_EXTENDED_DATA";
                        break;
                    }
                case 96:
                    {
                        typeName = "SSH_MSG_CHANNEL_EOF";
                        break;
                    }
                case 97:
                    {
                        typeName = "SSH_MSG_CHANNEL_CLOSE";
                        break;
                    }
                case 98:
                    {
                        typeName = "SSH_MSG_CHANNEL_REQUEST";
                        break;
                    }
                case 99:
                    {
                        typeName = "SSH_MSG_CHANNEL_SUCCESS";
                        break;
                    }
                case 100:
                    {
                        typeName = "SSH_MSG_CHANNEL_FAILURE";
                        break;
                    }
            }
            if (this.keyExchangeAlgorithm.Length > 0 && AlgorithmNames.h(this.keyExchangeAlgorithm))
            {
                switch (data[typeOffset])
                {
                    case 30:
                        {
                            typeName = "SSH_MSG_KEXGSS_INIT";
                            break;
                        }
                    case 31:
                        {
                            typeName = "SSH_MSG_KEXGSS_CONTINUE";
                            break;
                        }
                    case 32:
                        {
                            typeName = "SSH_MSG_KEXGSS_COMPLETE";
                            break;
                        }
                    case 33:
                        {
                            typeName = "SSH_MSG_KEXGSS_HOSTKEY";
                            break;
                        }
                    case 34:
                        {
                            typeName = "SSH_MSG_KEXGSS_ERROR";
                            break;
                        }
                    case 40:
                        {
                            typeName = "SSH_MSG_KEXGSS_GROUPREQ";
                            break;
                        }
                    case 41:
                        {
                            typeName = "SSH_MSG_KEXGSS_GROUP";
                            break;
                        }
                }
            }
            if ((((data[typeOffset] == 94))) && !this.logChannelData)
            {
                includeBytes = false;
            }
            String spacing = (data[typeOffset] < 100 ? (data[typeOffset] < 10 ? "  " : " ") : "");
            text.G("[SSH] %s packet type (%d)%s%s.", new System.Object[]{(outgoing ? "Outgoing" : "Incoming"), data[typeOffset], spacing, typeName});
            if (includeBytes)
            {
                text.w("\r\n");
                text.G(data, typeOffset, data.Length - typeOffset);
            }
            return text.e();
        }

        private void logDebugMessage(String message)
        {
            if (this.logDebug)
            {
                if (!message.EndsWith("\r\n", StringComparison.Ordinal))
                {
                    message += "\r\n";
                }
                this.OnDebugMessage("[Debug] " + message);
            }
        }

        private String toHex(Byte[] data)
        {
            return this.toHex(data, 0, data.Length);
        }

        private String toHex(Byte[] data, Int32 offset, Int32 length)
        {
            ModeListBuilder builder = new ModeListBuilder();
            for (Int32 index = offset, end = System.Math.Min(data.Length, offset + length); index < end; )
            {
                for (Int32 column = 0; column < 16 && index < end; column++)
                {
                    builder.appendText(ArrayUtilities.v((Int64)data[index], 1, true));
                    builder.appendText(" ");
                    index++;
                }
                builder.appendText("\r\n");
            }
            return builder.j();
        }

        public void logInfo(String message)
        {
            this.logInfoLevel(1, message);
        }

        public void logInfoLevel(Int32 level, String message)
        {
            this.logAtLevel(level, message, "Info");
            this.OnDebugMessage(message);
        }

        public void logInfoMessage(String message)
        {
            this.logAtLevel(1, message, "Info");
        }

        public void logAtLevel(Int32 level, String message, String category)
        {
            if ((level > this.logLevel))
            {
                return;
            }
            this.logToSink(level, message, category);
        }

        protected internal static Boolean isSignatureAlgorithm(String algorithm)
        {
            if ((ArrayUtilities.iV(algorithm)))
            {
                return false;
            }
            return (ArrayUtilities.VQ(algorithm, "x509v3-sign-rsa") || ArrayUtilities.VQ(algorithm, "x509v3-sign-dss"));
        }

        public override void bt(Int32 code, String description)
        {
            base.bt(code, description);
            this.keepAliveMissed = 0;
            this.keyExchangeState = 0;
        }

        public override void writeEncrypted(Int32 code, String description)
        {
            base.writeEncrypted(code, description);
            this.keepAliveMissed = 0;
        }

        public override void Lq()
        {
            this.onKeyExchangeComplete(1);
        }

        protected internal virtual void onChannelEof(IChannel channel)
        {
        }

        protected internal virtual void onChannelExtendedData(IChannel channel, ByteBuffer packet)
        {
        }

        protected internal virtual void onChannelWindowChange(IChannel channel)
        {
        }
    }
}
