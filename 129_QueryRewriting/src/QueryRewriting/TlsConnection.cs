/*
 * Runs one end, client or server, of an SSL/TLS connection over records that the caller moves to
 * and from the network. Received bytes enter through WriteAppData, or through ProcessIncomingBytes
 * for bare handshake messages, and are split into records, decrypted and dispatched by content
 * type. Handshake messages are parsed by ProcessHandshakeMessage, which advances the integer
 * handshakeState and appends each message to the handshakeMessages transcript. Keys live in two
 * TlsSessionState objects: pendingState is filled during negotiation and becomes or is copied into
 * activeState once keys switch. Outgoing bytes go through SendHandshake or SendRecord, then
 * WriteRecord and EncryptAndSend, and reach the event handler in Transmit. Connect must run before
 * any data is fed in.
 */
using System.IO;

namespace QueryRewriting
{
    /// <summary>
    /// A single object holds the whole connection: configuration set through the setters, the
    /// negotiation state, the transcript and the key material for both directions. Almost every
    /// method reads or writes these shared fields, so methods are only correct in the
    /// handshakeState values the code checks them for.
    /// </summary>
    internal sealed class TlsConnection : TlsProtocol
    {
        /// <summary>
        /// Read by both EncryptTicket and DecryptTicket, so a ticket only opens with the same mode
        /// it was sealed with. The value is a cast from an integer and is passed to RsaCipher.R
        /// unchanged.
        /// </summary>
        private const System.Security.Cryptography.CipherMode TicketCipherMode = (System.Security.Cryptography.CipherMode)6;

        /// <summary>
        /// Chooses the side: CreateState writes a client random or a server random from it,
        /// SendFinished and ProcessFinished pick clientVerifyData or serverVerifyData by it, and
        /// ValidateCertificate chooses which handler judges the peer certificate.
        /// </summary>
        private bool isClient = true;
        /// <summary>
        /// Serializes WriteAppDataLocked, so two callers never interleave outgoing application
        /// records or the handshake wait that comes before them.
        /// </summary>
        private object writeLock = new object();
        /// <summary>
        /// Guards pendingInput while leftover bytes are joined with new input in WriteAppData and
        /// ProcessIncomingBytes; the lock is released before any record is processed.
        /// </summary>
        private object bufferLock = new object();
        /// <summary>
        /// Trailing bytes that did not yet form a complete record, or a complete handshake message
        /// on the ProcessIncomingBytes path. They are put in front of the next input, so a record
        /// split across two reads is parsed whole.
        /// </summary>
        private byte[] pendingInput = null;
        /// <summary>
        /// State whose ciphers protect records right now. It stays null until the first key switch
        /// (SendChangeCipherSpec, SwitchReadContext, DeriveHandshakeSecrets or a resumed
        /// ServerHello). Several methods dereference it without a null check, so they may only run
        /// after that switch.
        /// </summary>
        private TlsSessionState activeState = null;
        /// <summary>
        /// State being negotiated. CreateState makes a fresh one for each ClientHello, except the
        /// second ClientHello after a HelloRetryRequest, which keeps the first one so the retry
        /// flag and the chosen group survive.
        /// </summary>
        private TlsSessionState pendingState = null;
        /// <summary>
        /// Handshake progress. 0 means the client sent ClientHello; 1 means a TLS 1.2 ServerHello
        /// arrived; 2 means the server waits for ClientHello; 3 means a Certificate is expected
        /// after a CertificateRequest; 4 means a CertificateVerify or ClientKeyExchange is
        /// expected; 8 means Finished is expected; 10 means complete; 20 means closed; 30 means
        /// waiting for EncryptedExtensions; 31 means EncryptedExtensions were read on a full
        /// handshake.
        /// </summary>
        private int handshakeState = 0;
        /// <summary>
        /// True while a renegotiation runs over a completed connection. It lets application writes
        /// go on instead of waiting in WaitForHandshake. Connect and CompleteHandshake clear it.
        /// </summary>
        private bool renegotiating = false;
        /// <summary>
        /// Raw bytes of every handshake message so far, in send or receive order. SendHandshake and
        /// AddToTranscript feed it; Finished, CertificateVerify, the extended master secret and
        /// every TLS 1.3 secret hash it. CompleteHandshake sets it to null.
        /// </summary>
        private TlsBuffer handshakeMessages = null;
        /// <summary>
        /// Server only: when true, ContinueServerHandshake asks the client for a certificate
        /// (unless the suite's cR() is true), and ProcessCertificate throws if the client sends
        /// none.
        /// </summary>
        private bool requireClientCert = false;
        /// <summary>
        /// Local certificate. CreateState copies it into each new state as t, which signing uses;
        /// SendCertificate sends its chain. The handler raised from ProcessClientHello may replace
        /// it.
        /// </summary>
        private TlsCertificate certificate = null;
        /// <summary>
        /// Resumption record. On the client, SendChangeCipherSpec rebuilds it from the session id
        /// and master secret, and ProcessNewSessionTicket stores tickets into it. CanResume and
        /// CreateState read it to offer resumption.
        /// </summary>
        private TlsSession session = null;
        /// <summary>
        /// Gates resumption: CanResume and CreateState only reuse session when this is true.
        /// </summary>
        private bool resumeEnabled = true;
        /// <summary>
        /// When true, ProcessCertificate stops reading the peer's list after the first non-empty
        /// certificate, so validation sees a chain of one entry.
        /// </summary>
        private bool firstCertificateOnly = false;
        /// <summary>
        /// True when the current handshake reuses earlier keys. It comes from a cached TLS 1.2
        /// session, a TLS 1.2 session id the client recognises, an accepted TLS 1.3 PSK, or the
        /// pre_shared_key identity 0 in ServerHello. It decides which side sends ChangeCipherSpec
        /// first and whether certificates are exchanged.
        /// </summary>
        private bool sessionResumed = false;
        /// <summary>
        /// Server-side store that CacheSession fills and FindCachedSession reads by session id.
        /// When it is null, TLS 1.2 resumption on the server never happens.
        /// </summary>
        private TlsSessionCache sessionCache = null;
        /// <summary>
        /// Bit mask of enabled versions, tested in pairs of bits by the Is...Enabled methods (masks
        /// 48, 192, 768, 3072 and 12288). The default 65535 turns all of them on.
        /// ProcessClientHello treats a value of exactly 12288 as a setting that accepts TLS 1.3
        /// only.
        /// </summary>
        private int protocolFlags = 65535;
        /// <summary>
        /// Passed to session lookups and storage, to certificate validation (unless the high flag
        /// bit is set), and written into the server_name extension by BuildClientExtensions.
        /// </summary>
        private string hostName = null;
        /// <summary>
        /// Non-null only between BeginBuffering and FlushBuffer. While it is set, Transmit appends
        /// to it instead of calling the handler, so a whole flight of handshake messages leaves in
        /// one callback.
        /// </summary>
        private TlsBuffer outputBuffer = null;
        /// <summary>
        /// Cipher suite filter handed to TlsCipherSuite.d and TlsCipherSuite.m. SetServerNameFilter
        /// stores it upper-cased, with "*" used for empty input.
        /// </summary>
        private string cipherSuites = "*";
        /// <summary>
        /// Decrypted application bytes the event handler has not accepted yet. ProcessAppData
        /// appends to it, FlushAppData retries delivery, and ReadAppData lets the caller pull from
        /// it.
        /// </summary>
        private byte[] pendingAppData = null;
        /// <summary>
        /// Start of a handshake message that ran past the end of its record. ProcessRecord puts it
        /// in front of the next record's body and treats the joined bytes as a handshake record.
        /// </summary>
        private byte[] partialHandshake = null;
        /// <summary>
        /// Flags passed through to CertificateKeys.y. When bit 0x80000000 is set, the client sends
        /// an empty host name to validation.
        /// </summary>
        private int certValidationFlags = 0;
        /// <summary>
        /// When false, a HelloRequest or a ClientHello on a completed connection gets a warning
        /// alert 100 and is otherwise ignored. On client Connect it also sets whether
        /// renegotiation_info is sent.
        /// </summary>
        private bool renegotiationEnabled = true;
        /// <summary>
        /// Comma-separated hash-signature pairs. BuildClientExtensions turns them into the TLS 1.2
        /// signature_algorithms extension through ParseSignatureAlgorithms, and a TLS 1.2 client
        /// also passes them to certificate validation.
        /// </summary>
        private string tls12SignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
        /// <summary>
        /// Comma-separated protocol names; BuildClientExtensions sends them as the ALPN extension
        /// when the string is not blank.
        /// </summary>
        private string alpnProtocols = "";
        /// <summary>
        /// Protocol names read from the peer's ALPN extension; Connect resets it to empty.
        /// </summary>
        private string negotiatedAlpn = "";
        /// <summary>
        /// When false, ProcessServerDhKeyExchange rejects a prime shorter than 1024 bits. The flag
        /// is also passed to cipher suite selection on both sides.
        /// </summary>
        private bool allowWeakKeys = false;
        /// <summary>
        /// Size handed to TlsKeyExchange.k when the server creates its ephemeral Diffie-Hellman
        /// parameters in SendDhKeyExchange.
        /// </summary>
        private int dhKeySize = 2048;
        /// <summary>
        /// Curve names for TLS 1.2: the client lists them in supported_groups and the server
        /// intersects them with the client's list in ProcessClientHello.
        /// </summary>
        private string ecCurves = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
        /// <summary>
        /// Passed to both record ciphers of every state that CreateState builds.
        /// </summary>
        private bool recordCipherFlag = true;
        /// <summary>
        /// Gates DebugLog and DebugDumpBytes. When it is false, those calls return at once, so the
        /// dumps of secrets and keys cost nothing.
        /// </summary>
        private bool debugEnabled = false;
        /// <summary>
        /// Makes WriteRecord, SendRecord, EncryptAndSend and ProcessRecord hand each record to
        /// TracePacket.
        /// </summary>
        private bool traceEnabled = false;
        /// <summary>
        /// Store name passed to certificate.u when SendCertificate builds the chain to send.
        /// </summary>
        private string certificateChainStore = "";

        // the root certificates used to verify peer certificates.
        private string trustedRoots = "";
        /// <summary>
        /// When non-empty, WriteKeyLog appends one line per derived secret to this file. Every
        /// derivation step checks the length before it calls WriteKeyLog.
        /// </summary>
        private string keyLogFile = "";
        /// <summary>
        /// Description of the peer's signature; CompleteHandshake prints it for TLS 1.2 and
        /// earlier. Connect resets it.
        /// </summary>
        private string remoteSignatureScheme = "";
        /// <summary>
        /// Description of this side's signature, set by SendCertificate and the signing methods and
        /// printed by CompleteHandshake for TLS 1.2 and earlier.
        /// </summary>
        private string localSignatureScheme = "";
        /// <summary>
        /// Extra switches: grq enables extended_master_secret, L demands a resumed session, d()
        /// gives the revocation mode and grr goes to certificate validation.
        /// </summary>
        private TlsOptions options = new TlsOptions();
        /// <summary>
        /// True once TLS 1.3 is chosen, either from ServerHello or from NegotiateVersion on the
        /// server. It switches record framing, the key schedule and the meaning of several
        /// handshake messages.
        /// </summary>
        private bool isTls13 = false;
        /// <summary>
        /// Versions the client listed in supported_versions. ProcessServerHello rejects a TLS 1.3
        /// choice that is not among them.
        /// </summary>
        private EntryList offeredVersions = new EntryList();
        /// <summary>
        /// Suites sent in the last ClientHello. A TLS 1.3 ServerHello must choose one of them.
        /// </summary>
        private int[] offeredCipherSuites = new int[0];
        /// <summary>
        /// Names of TLS 1.3 signature schemes. They are sent in signature_algorithms and
        /// CertificateRequest, and GetUsableSignatureSchemes filters them against the local key.
        /// </summary>
        private string tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
        /// <summary>
        /// TLS 1.3 groups: the client offers them in supported_groups, and the server intersects
        /// them with the client's list.
        /// </summary>
        private string tls13SupportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
        /// <summary>
        /// Groups for which the client makes a key share in advance. BuildClientExtensions tests
        /// membership with string Contains, so any group name that occurs inside this string
        /// counts.
        /// </summary>
        private string tls13KeyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
        /// <summary>
        /// Key exchange objects the client generated for its key_share extension.
        /// ProcessServerHello picks the one whose group id matches the server's share.
        /// </summary>
        private EntryList keyShares = new EntryList();
        /// <summary>
        /// Group ids the client offered. While this list and keyShares are filled,
        /// BuildClientExtensions reuses them instead of creating new shares.
        /// </summary>
        private EntryList offeredGroupIds = new EntryList();
        /// <summary>
        /// Binder written into the client's pre_shared_key extension. PreparePskBinder first sets
        /// it to a zeroed array of hash length so the ClientHello has its final size, then replaces
        /// it with the computed binder.
        /// </summary>
        private byte[] pskBinder = FipsMode.q;
        /// <summary>
        /// Ticket age sent beside the ticket identity; PreparePskBinder takes it from session.H().
        /// </summary>
        private long pskTicketAge = 0;
        /// <summary>
        /// Server side: index of the PSK identity that FindPreSharedKey accepted, or -1. When it is
        /// 0 or more, SendServerHello echoes it in pre_shared_key.
        /// </summary>
        private int selectedPskIndex = -1;
        /// <summary>
        /// Secret a PSK is built from. The server takes it from the decrypted ticket; the client
        /// takes it from session.d(). DeriveHandshakeSecrets reads it when sessionResumed is true.
        /// </summary>
        private byte[] resumptionSecret = FipsMode.q;
        /// <summary>
        /// Nonce that goes with resumptionSecret. The server always uses the value FipsMode.q,
        /// matching the ticket it issues with a zero-length nonce.
        /// </summary>
        private byte[] resumptionNonce = FipsMode.q;
        /// <summary>
        /// Set when both sides sent extended_master_secret and options.grq allows it.
        /// ComputeTlsMasterSecret then seeds from the transcript hash instead of the two randoms.
        /// </summary>
        private bool extendedMasterSecret = false;
        /// <summary>
        /// Raw extension bytes that BuildClientExtensions appends unchanged after its own
        /// extensions.
        /// </summary>
        private byte[] extraExtensions = FipsMode.q;
        /// <summary>
        /// Option string passed unchanged to CertificateKeys.y.
        /// </summary>
        private string certValidationOptions = "";
        /// <summary>
        /// Negotiated values keyed by name. CompleteHandshake fills it, and VerifyServerCertificate
        /// adds the key exchange earlier so the diagnostics handler can read it.
        /// </summary>
        private System.Collections.Hashtable negotiatedParams = new System.Collections.Hashtable(6);
        /// <summary>
        /// Whether renegotiation_info is exchanged. A ClientHello carrying that extension or suite
        /// value 255 turns it on for the server; the client copies renegotiationEnabled at Connect.
        /// </summary>
        private bool secureRenegotiation = false;
        /// <summary>
        /// Client's last Finished verify data. A renegotiating ClientHello must echo it, and
        /// SendServerHello joins it with serverVerifyData.
        /// </summary>
        private byte[] clientVerifyData = FipsMode.q;
        private byte[] serverVerifyData = FipsMode.q;

        /// <summary>
        /// Set to the failure just before the alert sink hears of it in NotifyHandshakeComplete, so
        /// the sink can read it back from this object.
        /// </summary>
        protected internal PgpException lastError = null;
        private TlsEventHandler eventHandler = null;
        private TlsDiagnostics diagnostics = null;
        private TlsCertificateHandler certificateHandler = null;
        /// <summary>
        /// Passed to CertificateKeys.y as its strictness flag.
        /// </summary>
        private bool strictCertCheck = true;
        /// <summary>
        /// QUIC mode: SendRecord hands handshake bytes to Transmit without a record header,
        /// ProcessFinished switches read keys itself, and the transport parameters extension is
        /// sent.
        /// </summary>
        private bool isQuic = false;
        /// <summary>
        /// TLS 1.3 handshake traffic secrets, written by DeriveHandshakeSecrets and exposed through
        /// the getters, like the application secrets below.
        /// </summary>
        private byte[] clientHandshakeSecret = null;
        private byte[] serverHandshakeSecret = null;
        private byte[] clientAppSecret = null;
        private byte[] serverAppSecret = null;
        /// <summary>
        /// Bytes of the quic_transport_parameters extension. A QUIC client sends this value, and
        /// ProcessEncryptedExtensions overwrites it with the parameters received.
        /// </summary>
        private byte[] quicTransportParams = null;

        /// <summary>
        /// Static and shared by every connection. Each element is written as one byte of the point
        /// formats extension (11) by client and server; with one element that is never assigned in
        /// this class it holds 0.
        /// </summary>
        public static int[] ClientCipherIds = new int[1];
        /// <summary>
        /// Static, so every connection in the process seals and opens tickets with the same 32
        /// bytes. The first 16 are the AES key and the last 16 the HMAC key, as EncryptTicket and
        /// DecryptTicket split them.
        /// </summary>
        private static byte[] ticketKey = RsaCipher.Or(32);

        /// <summary>
        /// Sets only the side and the validation flags; every other setting keeps its field default
        /// until the matching setter runs, which must happen before Connect.
        /// </summary>
        public TlsConnection(bool client, int validationFlags)
            : base()
        {
            isClient = client;
            certValidationFlags = validationFlags;
        }

        public void SetStrictCertificateCheck(bool value)
        {
            strictCertCheck = value;
        }

        public bool IsClient()
        {
            bool result = isClient;
            return result;
        }

        public void SetCertificate(TlsCertificate value)
        {
            this.certificate = value;
        }

        public void SetRequireClientCertificate(bool value)
        {
            requireClientCert = value;
        }

        public object GetSession()
        {
            object result = session;
            return result;
        }

        /// <summary>
        /// Only a TlsSession is stored. Null or any other type leaves the current session in place,
        /// so this call cannot clear it.
        /// </summary>
        public void SetSession(object value)
        {
            if (value is TlsSession)
            {
                session = (TlsSession)value;
            }
        }

        public void SetSessionCache(TlsSessionCache value)
        {
            sessionCache = value;
        }

        public void SetProtocolFlags(int value)
        {
            protocolFlags = value;
        }

        public void SetRecordCipherFlag(bool value)
        {
            recordCipherFlag = value;
        }

        /// <summary>
        /// Any non-empty path makes each later secret derivation append to that file.
        /// </summary>
        public void SetKeyLogFile(string value)
        {
            keyLogFile = value;
        }

        public void SetEcCurves(string value)
        {
            ecCurves = value;
        }

        public void SetTls12SignatureAlgorithms(string value)
        {
            tls12SignatureAlgorithms = value;
        }

        public void SetTls13SignatureAlgorithms(string value)
        {
            tls13SignatureAlgorithms = value;
        }

        public void SetTls13SupportedGroups(string value)
        {
            tls13SupportedGroups = value;
        }

        public void SetTls13KeyShareGroups(string value)
        {
            tls13KeyShareGroups = value;
        }

        public void SetTraceEnabled(bool value)
        {
            traceEnabled = value;
        }

        public void SetCertificateChainStore(string value)
        {
            certificateChainStore = value;
        }

        /// <summary>
        /// Stores the value in trustedRoots, which ValidateCertificate passes to CertificateKeys.y
        /// as its trust argument.
        /// </summary>
        public void SetClientHostName(string value)
        {
            trustedRoots = value;
        }

        public void SetOptions(TlsOptions value)
        {
            this.options = value;
        }

        public void SetAlpnProtocols(string value)
        {
            alpnProtocols = value;
        }

        public string GetNegotiatedAlpn()
        {
            string result = negotiatedAlpn;
            return result;
        }

        public void SetAllowWeakKeys(bool value)
        {
            allowWeakKeys = value;
        }

        public void SetDhKeySize(int value)
        {
            dhKeySize = value;
        }

        public void SetCertValidationOptions(string value)
        {
            certValidationOptions = value;
        }

        public bool IsSsl3Enabled()
        {
            // Mask 48 covers bits 4 and 5. This test also decides whether StartClientHandshake
            // sends the old two-byte-header hello and whether 768 is listed in supported_versions.
            bool result = ((protocolFlags & 48) != 0);
            return result;
        }

        public bool IsTls11Enabled()
        {
            // Mask 192 covers bits 6 and 7. IsVersionEnabled and NegotiateVersion use this test
            // for version 0x0301.
            bool result = ((protocolFlags & 192) != 0);
            return result;
        }

        public bool IsTlsV11Enabled()
        {
            // Mask 768 covers bits 8 and 9. It governs version 0x0302 in IsVersionEnabled,
            // NegotiateVersion and GetMaxVersion.
            bool result = ((protocolFlags & 768) != 0);
            return result;
        }

        public bool IsTls12Enabled()
        {
            // Mask 3072 covers bits 10 and 11; it governs 0x0303. GetMaxVersion also returns
            // 0x0303 when only TLS 1.3 is on.
            bool result = ((protocolFlags & 3072) != 0);
            return result;
        }

        public bool IsTls13Enabled()
        {
            // Mask 12288 covers bits 12 and 13. With protocolFlags exactly 12288, only this test
            // is true and ProcessClientHello refuses anything but TLS 1.3.
            bool result = ((protocolFlags & 12288) != 0);
            return result;
        }

        public void SetHostName(string value)
        {
            hostName = value;
        }

        public string GetCipherSuites()
        {
            string result = cipherSuites;
            return result;
        }

        public void SetServerNameFilter(string value)
        {
            // Null and empty both turn into "*", so cipherSuites is never left blank.
            if (value == null || value.Length == 0)
                value = "*";

            // Upper-cased with the invariant culture, so the stored filter does not depend on the
            // machine's locale.
            cipherSuites = value.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        }

        public void SetRenegotiationAllowed(bool value)
        {
            // Stores into resumeEnabled, which decides whether CreateState and CanResume reuse the
            // stored session.
            resumeEnabled = value;
        }

        public bool IsFirstCertificateOnly()
        {
            bool result = this.firstCertificateOnly;
            return result;
        }

        public void SetRenegotiating(bool value)
        {
            // Stores into firstCertificateOnly, the flag ProcessCertificate reads through
            // IsFirstCertificateOnly.
            this.firstCertificateOnly = value;
        }

        public void SetLogEnabled(bool value)
        {
            // Stores into renegotiationEnabled, which IsRenegotiationEnabled returns.
            renegotiationEnabled = value;
        }

        public bool IsRenegotiationEnabled()
        {
            bool result = renegotiationEnabled;
            return result;
        }

        public void SetExtraExtensions(byte[] value)
        {
            extraExtensions = value;
        }

        public bool IsHandshaking()
        {
            // Every value except 10 (complete) and 20 (closed) counts as handshaking, including 0
            // before Connect runs. The wait loops in WriteAppDataLocked and SendAppData spin on
            // this result.
            bool result = handshakeState != 10 && handshakeState != 20;
            return result;
        }

        public object GetNullSession()
        {
            // Always returns null.
            object result = null;
            return result;
        }

        public System.Collections.Hashtable GetNegotiatedParams()
        {
            System.Collections.Hashtable result = negotiatedParams;
            return result;
        }

        public TlsCipherSuite GetCipherSuite()
        {
            // Reads the suite from activeState's y cipher, so it throws until activeState has been
            // set.
            TlsCipherSuite result = activeState.y.o;
            return result;
        }

        public byte[] GetClientHandshakeSecret()
        {
            byte[] result = clientHandshakeSecret;
            return result;
        }

        public byte[] GetServerTrafficSecret()
        {
            // Returns serverHandshakeSecret, the TLS 1.3 server handshake traffic secret written
            // by DeriveHandshakeSecrets.
            byte[] result = serverHandshakeSecret;
            return result;
        }

        public byte[] GetClientAppSecret()
        {
            byte[] result = clientAppSecret;
            return result;
        }

        public byte[] GetServerAppSecret()
        {
            byte[] result = serverAppSecret;
            return result;
        }

        public void SetQuicMode(bool value)
        {
            isQuic = value;
        }

        public byte[] GetTicketSecret()
        {
            // Returns quicTransportParams; SetTicketSecret writes the same field.
            byte[] result = quicTransportParams;
            return result;
        }

        public void SetTicketSecret(byte[] value)
        {
            quicTransportParams = value;
        }

        public void Connect(TlsEventHandler handler)
        {
            // Stored before the try block, so HandleError can report a failure of the first send
            // through the new handler.
            eventHandler = handler;

            try
            {
                // Both states are dropped, so a second Connect starts with no keys and the first
                // records go out in plaintext.
                activeState = pendingState = null;
                negotiatedAlpn = "";
                extendedMasterSecret = false;
                renegotiating = false;
                remoteSignatureScheme = localSignatureScheme = "";

                if (isClient)
                {
                    // The client offers renegotiation_info only when renegotiation is enabled; the
                    // server waits and turns it on only if the ClientHello asks.
                    secureRenegotiation = renegotiationEnabled;
                    StartClientHandshake();
                }
                else
                {
                    secureRenegotiation = false;
                    // State 2 is the only state in which ProcessClientHello and the
                    // two-byte-header fallback in ProcessRecord accept the first message.
                    handshakeState = 2;
                }
            }
            catch (System.Exception ex)
            {
                // The handler and diagnostics hear of the error, and a pending handshake is
                // released, before the caller gets the wrapped exception.
                HandleError(ex);
                throw new PgpException(ex);
            }
        }

        public void Close2()
        {
            // The first call sends close_notify and marks the connection closed; a send failure is
            // ignored so the state still moves to 20.
            if (handshakeState != 20)
            {
                try
                {
                    SendCloseNotify();
                }
                catch (System.Exception)
                {
                }
                handshakeState = 20;
            }
            else
            {
                // A second call on a closed connection detaches the handler, so later events reach
                // no one.
                eventHandler = null;
            }
        }

        public bool HasAppData()
        {
            bool result = !(pendingAppData == null);
            return result;
        }

        /// <summary>
        /// Copies from pendingAppData and keeps what remains. pendingAppData must be non-null;
        /// HasAppData tells the caller whether it is.
        /// </summary>
        public int ReadAppData(byte[] buffer, int offset, int count)
        {
            // Count is clamped twice: to the room left in buffer after offset, then to the stored
            // bytes. For example, with 10 stored bytes, 4 bytes of room and a count of 8, 4 bytes
            // are copied.
            count = System.Math.Min(buffer.Length - offset, count);
            count = System.Math.Min(pendingAppData.Length, count);

            ArrayHelper.d(pendingAppData, 0, buffer, offset, count);

            int read;
            if (count < pendingAppData.Length)
            {
                // A partial read keeps the tail; with 10 stored bytes and 4 read, the 6 bytes from
                // index 4 remain for the next call.
                pendingAppData = ByteUtil.y(pendingAppData, count, (pendingAppData.Length - count));
            }
            else
            {
                pendingAppData = null;
            }

            read = count;
            return read;
        }

        /// <summary>
        /// Takes bytes received from the network, not data to send. It joins them with pendingInput
        /// and runs ProcessRecords, which decrypts records and dispatches the messages in them.
        /// </summary>
        public void WriteAppData(byte[] data, int offset, int count)
        {
            // An empty read changes nothing, so it returns before the lock is taken.
            if (count == 0)
            {
                return;
            }

            System.Exception error = null;
            TlsBuffer buffer = null;

            object lockObject = default;
            bool lockTaken = false;

            try
            {
                // The lock covers only the joining of leftover and new bytes; records are
                // processed after it is released.
                System.Threading.Monitor.Enter(lockObject = bufferLock, ref lockTaken);
                int pending = (pendingInput != null) ? pendingInput.Length : 0;
                // Sized for the leftover plus the new bytes, so the joined buffer never has to
                // grow.
                buffer = new TlsBuffer(pending + count);

                if (pending > 0)
                {
                    // Leftover bytes go first, so a record split across reads is rebuilt in order.
                    buffer.L(pendingInput);
                }

                buffer.H(data, offset, count);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }

            try
            {
                // Errors are caught here and reported below, so HandleError always runs before the
                // caller sees the exception.
                ProcessRecords(buffer);
            }
            catch (System.Exception ex)
            {
                error = ex;
            }

            if (error != null)
            {
                HandleError(error);

                // An exception that is already a PgpException is rethrown as it is, keeping its
                // code; anything else is wrapped.
                if (error is PgpException)
                {
                    throw (PgpException)error;
                }
                else
                {
                    throw new PgpException(error);
                }
            }

            // Processing may have read a close_notify, which sets state 20. The handler is then
            // told through ZU(true).
            if (handshakeState == 20 && eventHandler != null)
            {
                eventHandler.ZU(true);
            }
        }

        /// <summary>
        /// Sends application data, one caller at a time under writeLock. On a closed connection the
        /// bytes go straight to eventHandler.og without record framing; otherwise it waits for the
        /// handshake and then splits the data into records.
        /// </summary>
        public void WriteAppDataLocked(byte[] data, int offset, int count, int mode)
        {
            object lockObject = default;
            bool lockTaken = false;

            try
            {
                System.Threading.Monitor.Enter(lockObject = writeLock, ref lockTaken);

                // State 20 short-circuits: no record is built and no cipher is used.
                if (handshakeState == 20 && eventHandler != null)
                {
                    eventHandler.og(data, offset, count, mode, count);
                    return;
                }

                // The loop only ends when handshakeState leaves the handshaking values or
                // renegotiation starts, so the handler's oPP must let incoming bytes be processed
                // or this call never returns.
                while (IsHandshaking() && !renegotiating)
                {
                    WaitForHandshake();
                }

                try
                {
                    SendAppData(data, offset, count, mode);
                }
                catch (System.Exception ex)
                {
                    HandleError(ex);
                    // Existing PgpExceptions keep their code; other failures are wrapped after
                    // HandleError reports them.
                    if (ex is PgpException)
                    {
                        throw;
                    }
                    else
                    {
                        throw new PgpException(ex);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// One object may implement both interfaces and then fills both fields.
        /// </summary>
        public void SetDiagnosticsAndCertHandler(object value)
        {
            if (value is TlsDiagnostics)
            {
                diagnostics = (TlsDiagnostics)value;
            }

            if (value is TlsCertificateHandler)
            {
                certificateHandler = (TlsCertificateHandler)value;
            }
        }

        /// <summary>
        /// Creates the hash used for ServerKeyExchange signatures. DigestFactory.A is chosen when
        /// either state reports d() true and both c() and p() false; d() is the test
        /// GenerateMasterSecret uses to choose the TLS derivation, c() the one that selects
        /// ComputeSsl3Hash and p() the one that adds a signature-algorithm field. Any other case
        /// uses DigestFactory.c.
        /// </summary>
        private System.Security.Cryptography.HashAlgorithm CreateHash(string name)
        {
            // activeState is tried first because during a renegotiation it holds the version
            // already in force.
            bool useTls = activeState != null && activeState.d() && !activeState.c() && !activeState.p();
            if (!useTls)
            {
                useTls = pendingState != null && pendingState.d() && !pendingState.c() && !pendingState.p();
            }

            System.Security.Cryptography.HashAlgorithm hash;
            if (useTls)
            {
                hash = DigestFactory.A(name);
            }
            else
            {
                hash = DigestFactory.c(name);
            }

            return hash;
        }

        /// <summary>
        /// Used for failures that do not stop the connection, such as a missing chain or a
        /// validation warning. Both listeners get the code and message, and nothing is thrown.
        /// </summary>
        private void ReportError(int code, string message)
        {
            if (eventHandler != null)
            {
                eventHandler.Zi(new PgpException(code, message));
            }

            if (diagnostics != null)
            {
                // Diagnostics receive the call only when the object is also a FipsMode; other
                // diagnostics objects are skipped.
                FipsMode reporter = diagnostics as FipsMode;
                if (reporter != null)
                {
                    reporter.N(code, message);
                }
            }
        }

        /// <summary>
        /// Central error path: the exception is wrapped as a PgpException if needed, then given to
        /// the handler and to diagnostics. While the handshake is not complete, waiters are
        /// released through NotifyHandshakeComplete with the error.
        /// </summary>
        private void HandleError(System.Exception ex)
        {
            PgpException error;
            if (ex is PgpException)
            {
                error = (PgpException)ex;
            }
            else
            {
                error = new PgpException(ex);
            }

            if (eventHandler != null)
            {
                eventHandler.Zi(error);
            }

            if (diagnostics != null)
            {
                FipsMode reporter = diagnostics as FipsMode;
                if (reporter != null)
                {
                    reporter.N(error.y(), ex.Message);
                }
            }

            // After completion (state 10) there is no pending handshake to release, so only the
            // error notifications happen.
            if (handshakeState != 10)
            {
                NotifyHandshakeComplete(error);
            }
        }

        private void Log(string message)
        {
            if (diagnostics != null)
            {
                diagnostics.R(message);
            }
        }

        /// <summary>
        /// Decides whether the client accepts the server's chain. Without diagnostics the
        /// validation status alone decides; with diagnostics, the handler gets the PEM chain,
        /// details and message and may flip accept[0] either way.
        /// </summary>
        private bool VerifyServerCertificate(byte[] pem, TlsCertificate cert, uint status, string message)
        {
            if (diagnostics != null)
            {
                // Stored before the handler is called, so the handler can read the key exchange
                // name from negotiatedParams. In TLS 1.3 it reads activeState, which
                // DeriveHandshakeSecrets has already set.
                string keyExchange = isTls13 ? TlsUtil.x(activeState.hja.k()) : pendingState.y.o.fc();
                DictionaryUtil.A(negotiatedParams, "SSLNegotiatedKeyExchange", keyExchange);

                bool[] accept = new bool[1];
                // The default answer is acceptance only when the status equals TlsUtil.hij, the
                // value every check in this class treats as success.
                accept[0] = status == TlsUtil.hij;

                if (status != TlsUtil.hij)
                {
                    // A failed status is put in front of the message in brackets, formatted by
                    // ByteUtil.xK, so the handler sees the numeric reason.
                    message = "[" + ByteUtil.xK((int)status) + "] " + message;
                }

                diagnostics.D(pem, cert.ooj(), cert.ooC(), message, accept);
                bool accepted = accept[0];

                return accepted;
            }

            return status == TlsUtil.hij;
        }

        /// <summary>
        /// Signals the end of the handshake, with error set to null on success. The alert sink gets
        /// the error, with lastError set first; the handler's oPo fires in both cases.
        /// </summary>
        private void NotifyHandshakeComplete(PgpException error)
        {
            if (diagnostics != null)
            {
                if (diagnostics is TlsAlertSink)
                {
                    TlsAlertSink sink = (TlsAlertSink)diagnostics;
                    lastError = error;
                    sink.jh(error);
                }
            }

            if (eventHandler != null)
            {
                eventHandler.oPo();
            }
        }

        /// <summary>
        /// The three arrays are in and out: the handler may overwrite their first elements, and
        /// ProcessClientHello then builds a new certificate from them.
        /// </summary>
        private void RaiseConnectionRequest(string suites, string schemes, int[] certTypes, string[] certStores, string[] certSubjects,
            string[] certValues)
        {
            if (certificateHandler != null)
            {
                certificateHandler.D("", suites, schemes, certTypes, certStores, certSubjects, certValues);
            }
        }

        /// <summary>
        /// Server-side counterpart of VerifyServerCertificate: the certificate handler, if any,
        /// gets the client chain and may override the default result.
        /// </summary>
        private bool VerifyClientCertificate(byte[] pem, TlsCertificate cert, uint status, string message)
        {
            if (certificateHandler != null)
            {
                bool[] accept = new bool[1];
                accept[0] = status == TlsUtil.hij;

                if (status != TlsUtil.hij)
                {
                    message = "[" + ByteUtil.xK((int)status) + "] " + message;
                }

                certificateHandler.o("", pem, cert.ooj(), cert.ooC(), message, accept);
                bool accepted = accept[0];

                return accepted;
            }

            return status == TlsUtil.hij;
        }

        /// <summary>
        /// Called repeatedly by the write paths while the handshake runs; whatever blocking or
        /// pumping happens is up to the handler's oPP.
        /// </summary>
        private void WaitForHandshake()
        {
            if (eventHandler != null)
            {
                eventHandler.oPP();
            }
        }

        private void BeginBuffering()
        {
            // 16384 is only the starting capacity; Transmit appends a whole flight of records to
            // this buffer.
            outputBuffer = new TlsBuffer(16384);
        }

        private void FlushBuffer()
        {
            // The field is cleared before Transmit, so Transmit sends the buffered bytes instead
            // of appending them to themselves.
            TlsBuffer buffer = outputBuffer;
            outputBuffer = null;

            Transmit(buffer);
        }

        /// <summary>
        /// Splits data into records of at most 16384 bytes, so 40000 bytes go out as 16384, 16384
        /// and 7232. Mode 2 passes a copy of each chunk to eventHandler.Zv and mode 3 calls
        /// Zv(null); other modes add no callback.
        /// </summary>
        private void SendAppData(byte[] data, int offset, int count, int mode)
        {
            int remaining = count;

            while (remaining > 0)
            {
                int chunk = System.Math.Min(16384, remaining);

                // Checked again before every chunk, so a renegotiation started between chunks
                // delays the rest.
                while (IsHandshaking() && !renegotiating)
                {
                    WaitForHandshake();
                }

                // Content type 23 is application data, framed with activeState's version; this
                // fails while activeState is still null.
                WriteRecord((byte)23, activeState.hit, data, offset, chunk);

                if (mode == 2 && eventHandler != null)
                {
                    byte[] sent = ByteUtil.y(data, offset, chunk);
                    eventHandler.Zv(sent);
                }
                else if (mode == 3 && eventHandler != null)
                {
                    eventHandler.Zv(null);
                }

                offset += chunk;
                remaining -= chunk;
            }
        }

        /// <summary>
        /// In QUIC mode the message leaves bare, with no record header and no record encryption;
        /// otherwise it is framed and possibly encrypted by WriteRecord.
        /// </summary>
        private void SendRecord(byte contentType, short version, TlsBuffer data)
        {
            if (isQuic)
            {
                Transmit(data);

                if (traceEnabled)
                {
                    TracePacket(data, null, true);
                }
            }
            else
            {
                // x() and d() are the buffer's array and its used length, so only the written
                // bytes are framed.
                WriteRecord(contentType, version, data.x(), 0, data.d());
            }
        }

        /// <summary>
        /// Builds a record of type, version and 2-byte length followed by the data. It encrypts
        /// when activeState.Q() reports write protection on, and sends plaintext otherwise.
        /// </summary>
        private void WriteRecord(byte contentType, short version, byte[] data, int offset, int count)
        {
            if (isTls13)
            {
                // A TLS 1.3 record header always carries 771 (0x0303), whatever version was
                // negotiated.
                version = 771;
            }

            TlsBuffer record = NewRecord(contentType, version);
            record.SH(count);
            record.H(data, offset, count);

            if (activeState != null && activeState.Q())
            {
                // The record is rewound so EncryptAndSend can read its header back from the start.
                record.k();
                EncryptAndSend(record);
            }
            else
            {
                Transmit(record);

                if (traceEnabled)
                {
                    TracePacket(record, null, true);
                }
            }
        }

        /// <summary>
        /// Fills in the 3-byte length, adds the message to the transcript and sends it. The
        /// transcript is updated before sending, so our own messages sit in the same order as on
        /// the wire.
        /// </summary>
        private void SendHandshake(TlsBuffer message)
        {
            SetHandshakeLength(message);

            // Only the written part, x(), goes into the transcript; the handshake length was fixed
            // on the line before, so the transcript holds final bytes.
            handshakeMessages.L(message.x());

            this.SendRecord((byte)22, pendingState.hit, message);
        }

        private void SetHandshakeLength(TlsBuffer message)
        {
            // Subtracts the 4-byte header (type plus 3-byte length). For a 40-byte message, 36 is
            // written at offset 1, over the placeholder from NewHandshake.
            int length = message.d() - 4;
            message.c(1, length);
        }

        /// <summary>
        /// Sends a fatal alert (level 2) with the given description and throws. Code after a Fail
        /// call only runs if the alert send itself throws something else.
        /// </summary>
        private void Fail(int alert, string message)
        {
            SendAlert(2, alert);
            throw new PgpException(message);
        }

        /// <summary>
        /// Encrypts a plaintext record that WriteRecord has rewound. Its header is read back, the
        /// payload is protected with activeState's write cipher hjb, and the result is sent. AEAD
        /// suites and MAC-plus-cipher suites take separate branches below.
        /// </summary>
        private void EncryptAndSend(TlsBuffer record)
        {
            byte contentType = record.G();
            byte innerType = contentType;
            short version = record.V();

            if (isTls13)
            {
                // TLS 1.3 hides the real type: the outer header always says application data, and
                // innerType travels inside the encrypted text.
                contentType = 23;
            }

            // The second short read is the length; the version was read just before it.
            int length = record.V();

            TlsBuffer plain = new TlsBuffer();
            int blockSize = activeState.hjb.o.G();
            byte[] payload = record.Sm(length);
            if (isTls13)
            {
                DebugDumpBytes("AEAD plainText", payload);

                //padding
                int paddingLength = 0;
                // TLS 1.3 inner plaintext is the payload plus one byte holding the real content
                // type. paddingLength is 0, so no zero padding follows.
                byte[] padded = new byte[payload.Length + 1 + paddingLength];

                ArrayHelper.d(payload, 0, padded, 0, payload.Length);

                padded[payload.Length] = innerType;

                for (int i = 0; i < paddingLength; i++)
                {
                    padded[payload.Length + i + 1] = 0;
                }

                payload = padded;
                DebugDumpBytes("AEAD plainTextWithPadding", padded);
            }

            TlsBuffer output = NewRecord(contentType, version);
            if (activeState.hjb.o.fA())
            {
                // AEAD
                TlsBuffer nonce = new TlsBuffer();
                TlsBuffer additionalData = new TlsBuffer();
                // hjb.A() supplies the write sequence number; the nonce and the additional data
                // must both use it.
                long sequence = activeState.hjb.A();

                if (isTls13)
                {
                    byte[] iv = activeState.hjb.c();

                    // TLS 1.3 nonce: the per-direction IV with the sequence XORed into its last 8
                    // bytes.
                    nonce.L(BuildNonce(iv, sequence));

                    additionalData.Sd(contentType);
                    additionalData.SV(version);
                    // TLS 1.3 additional data is the outer header with the ciphertext length,
                    // which is the padded payload plus the tag size fp(). For a 100-byte padded
                    // payload and a 16-byte tag it is 116.
                    additionalData.SH(payload.Length + activeState.hjb.o.fp());
                }
                else
                {
                    // TLS 1.2 AEAD nonce: the fixed IV from hjb.c() followed by the 8-byte
                    // sequence number, which is also sent in the clear below.
                    nonce.L(activeState.hjb.c());
                    nonce.SF(sequence);

                    // TLS 1.2 additional data is sequence, type, version and plaintext length; the
                    // length is the one read from the record header.
                    additionalData.SF(sequence);
                    additionalData.Sd(contentType);
                    additionalData.SV(version);

                    additionalData.SH(length);
                }

                // The nonce and additional data are set before the encryption call; a null tag
                // means the encrypt direction.
                activeState.hjb.o.d(nonce.F(), additionalData.F(), null);
                if (this.debugEnabled)
                {
                    DebugDumpBytes("AEAD encrypt Nonce", nonce.F());
                    DebugDumpBytes("AEAD encrypt additional_data", additionalData.F());
                    DebugDumpBytes("AEAD encrypt Key", activeState.hjb.o.fd());
                }

                byte[] encrypted = activeState.hjb.o.F(payload);
                DebugDumpBytes("AEAD encrypted data+tag", encrypted);

                if (isTls13)
                {
                    output.SH(encrypted.Length);
                    output.L(encrypted);
                }
                else
                {
                    // The TLS 1.2 fragment is the 8-byte explicit nonce plus ciphertext and tag,
                    // so the length field counts those 8 bytes too.
                    output.SH(8 + encrypted.Length);
                    output.SF(sequence);
                    output.L(encrypted);
                }

                Transmit(output);
            }
            else
            {
                // For block ciphers (fQ() false), a random explicit IV of one block goes in front
                // when activeState.n() is true.
                if (!activeState.hjb.o.fQ() && activeState.n())
                {
                    byte[] explicitIv = DigestFactory.V(blockSize);
                    plain.L(explicitIv);
                }

                plain.L(payload);

                long sequence = activeState.hjb.A();
                // The MAC covers the payload only, never the explicit IV; AppendMac uses the write
                // cipher and the same sequence number.
                AppendMac(payload, plain, sequence, contentType);

                if (!activeState.hjb.o.fQ())
                {
                    int plainLength = plain.d();
                    // Block padding makes data, pad bytes and the pad-length byte fill whole
                    // blocks. With block size 16 and 37 bytes, padding is 16 - (38 % 16) = 10,
                    // giving 37 + 10 + 1 = 48.
                    int padding = blockSize - ((plainLength + 1) % blockSize);

                    // When plainLength + 1 is already a multiple of the block size, padding 16 is
                    // reduced to 0, and only the single length byte of value 0 is added.
                    if (padding == blockSize)
                    {
                        padding = 0;
                    }

                    for (int i = 0; i < padding; i++)
                    {
                        // Every pad byte and the trailing length byte carry the same padding
                        // value, the layout DecryptRecord checks.
                        plain.z(padding);
                    }

                    plain.z(padding);
                }

                byte[] plainBytes = plain.F();
                DebugDumpBytes("Plain", plainBytes);

                byte[] encrypted = activeState.hjb.o.F(plainBytes);
                DebugDumpBytes("Encrypted", encrypted);

                output.SH(encrypted.Length);
                output.L(encrypted);

                Transmit(output);
            }

            // The trace gets the plaintext record and the sent ciphertext, so both forms appear in
            // the log.
            if (traceEnabled)
            {
                TracePacket(record, output, true);
            }
        }

        /// <summary>
        /// Hands finished bytes to the handler's og (mode 1), or appends them to outputBuffer while
        /// a flight is buffered. Without a handler and without a buffer the bytes are dropped.
        /// </summary>
        private void Transmit(TlsBuffer data)
        {
            byte[] bytes = data.x();
            int count = data.d();

            if (outputBuffer == null)
            {
                if (eventHandler != null)
                {
                    eventHandler.og(bytes, 0, count, 1, count);
                }
            }
            else
            {
                outputBuffer.H(bytes, 0, count);
            }
        }

        /// <summary>
        /// Writes only type and version; each caller appends the 2-byte length itself.
        /// </summary>
        private TlsBuffer NewRecord(byte contentType, short version)
        {
            TlsBuffer record = new TlsBuffer();
            record.Sd(contentType);
            record.SV(version);

            TlsBuffer result = record;
            return result;
        }

        /// <summary>
        /// Type byte plus a 3-byte zero placeholder for the length, which SetHandshakeLength fills
        /// once the body is complete.
        /// </summary>
        private TlsBuffer NewHandshake(byte messageType)
        {
            TlsBuffer message = new TlsBuffer();
            message.Sd(messageType);
            message.SA(0);

            TlsBuffer result = message;
            return result;
        }

        /// <summary>
        /// Reads a length-prefixed list of integers into values and returns the bytes consumed,
        /// prefix included. With a 2-byte prefix of 6 and 2-byte values, three values are read and
        /// 8 is returned. Callers compare the result with the extension size, so a total that is
        /// not a multiple of intSize gives a mismatch.
        /// </summary>
        private static int ReadIntList(TlsBuffer data, int sizeBytes, int intSize, EntryList values)
        {
            int read = 0;
            int total = 0;

            switch (sizeBytes)
            {
                case 1:
                    total = data.G();
                    break;
                case 2:
                    total = data.V();
                    break;
                case 3:
                    total = data.I();
                    break;
                case 4:
                    total = data.y();
                    break;
                default:
                    throw new PgpException("Invalid sizeBytes=" + sizeBytes);
            }

            int value, result;
            // The loop runs while read is below total, so the last read may pass the declared
            // total when the sizes do not divide evenly.
            while (read < total)
            {
                switch (intSize)
                {
                    case 1:
                        value = data.G();
                        values.Add(value);
                        read += intSize;
                        break;
                    case 2:
                        value = data.V();
                        values.Add(value);
                        read += intSize;
                        break;
                    case 3:
                        value = data.I();
                        values.Add(value);
                        read += intSize;
                        break;
                    case 4:
                        value = data.y();
                        values.Add(value);
                        read += intSize;
                        break;
                    default:
                        read += intSize;
                        throw new PgpException("Invalid intSize=" + intSize);
                }
            }

            result = read + sizeBytes;
            return result;
        }

        /// <summary>
        /// Reads a length-prefixed list of items, each an optional type of typeSize bytes (0 means
        /// none), a length of itemLenSize bytes and the data. Types and data go into the two lists
        /// at the same index. The result includes the outer prefix: one extension of type, 2-byte
        /// length and 4 data bytes under a 2-byte prefix gives 2 + 2 + 2 + 4 = 10.
        /// </summary>
        private static int ReadItemList(TlsBuffer data, int sizeBytes, int typeSize, int itemLenSize, EntryList types, EntryList items)
        {
            int read = 0;
            int total = 0;
            int type, itemLength;
            byte[] item;
            int result;

            switch (sizeBytes)
            {
                case 1:
                    total = data.G();
                    break;
                case 2:
                    total = data.V();
                    break;
                case 3:
                    total = data.I();
                    break;
                case 4:
                    total = data.y();
                    break;
                default:
                    throw new PgpException("Invalid sizeBytes=" + sizeBytes);
            }

            // The prefix is counted up front, so the loop limit is total + sizeBytes and the
            // return value covers the whole list.
            read += sizeBytes;

            while (read < (total + sizeBytes))
            {
                type = 0;
                switch (typeSize)
                {
                    case 0:
                        break;
                    case 1:
                        type = data.G();
                        types.Add(type);
                        break;
                    case 2:
                        type = data.V();
                        types.Add(type);
                        break;
                    case 3:
                        type = data.I();
                        types.Add(type);
                        break;
                    case 4:
                        type = data.y();
                        types.Add(type);
                        break;
                    default:
                        throw new PgpException("Invalid typeSize=" + typeSize);
                }

                read += typeSize;

                itemLength = 0;
                switch (itemLenSize)
                {
                    case 1:
                        itemLength = data.G();
                        break;
                    case 2:
                        itemLength = data.V();
                        break;
                    case 3:
                        itemLength = data.I();
                        break;
                    case 4:
                        itemLength = data.y();
                        break;
                    default:
                        throw new PgpException("Invalid itemLenSize=" + itemLenSize);
                }

                read += itemLenSize;

                item = data.Sm(itemLength);
                read += itemLength;
                items.Add(item);
            }

            result = read;
            return result;
        }

        /// <summary>
        /// Client side of TLS 1.3 EncryptedExtensions. server_name is skipped, supported_groups is
        /// only checked for size, ALPN and QUIC parameters are stored, and any other type triggers
        /// Fail with alert 47. Returns the bytes consumed including the 2-byte list length, which
        /// the caller compares with the message body length.
        /// </summary>
        private int ProcessEncryptedExtensions(TlsBuffer message)
        {
            int total = message.V();

            int read = 0;
            while (read < total)
            {
                int type = message.V() & 65535;
                int size = message.V();
                // read advances by the 4-byte extension header plus its size before the body is
                // parsed, so the loop limit stays right even when a case consumes bytes
                // differently.
                read += 4 + size;

                switch (type)
                {
                    case 0:
                        // server_name extension:
                        message.F(size);
                        break;
                    case 1:
                        // max_fragment_length extension:
                        message.F(size);
                        Fail(47, "Unsupported extension: EXT_MAX_FRAGMENT_LENGTH");
                        break;
                    case 10:
                        // supported_groups:
                        EntryList groups = new EntryList();
                        int groupsLength = ReadIntList(message, 2, 2, groups);

                        // ReadIntList's count includes its own 2-byte prefix, so it must equal the
                        // extension size exactly.
                        if (groupsLength != size)
                        {
                            Fail(50, "Invalid EXT_SUPPORTED_GROUPS size.");
                        }
                        break;
                    case 14:
                        // use_srtp
                        message.F(size);
                        Fail(47, "Unsupported extension: EXT_USE_SRTP");
                        break;
                    case 15:
                        // heartbeat
                        message.F(size);
                        Fail(47, "Unsupported extension: EXT_HEARTBEAT");
                        break;
                    case 16:
                        // application_layer_protocol_negotiation
                        message.V();
                        int alpnRead = 2;
                        negotiatedAlpn = "";
                        while (alpnRead < size)
                        {
                            int nameLength = message.G() & 255;

                            // Several names are joined with commas; a zero-length name adds
                            // nothing but still costs its 1-byte length.
                            if (nameLength > 0 && negotiatedAlpn.Length > 0)
                            {
                                negotiatedAlpn += ",";
                            }

                            if (nameLength > 0)
                            {
                                negotiatedAlpn += ByteUtil.qs(message.Sm(nameLength));
                            }

                            alpnRead += nameLength + 1;
                        }
                        break;
                    case 19:
                        // Client Certificate Type indication
                        message.F(size);
                        Fail(47, "Unsupported extension: EXT_CLIENT_CERTIFICATE_TYPE");
                        break;
                    case 42:
                        // early_data
                        message.F(size);
                        Fail(47, "Unsupported extension: EXT_EARLY_DATA");
                        break;
                    case 57:
                        // quic_transport_parameters
                        quicTransportParams = message.Sm(size);
                        break;
                    default:
                        message.F(size);
                        Fail(47, "Unsupported extension: " + type);
                        break;
                }
            }

            // A resumed handshake goes straight to Finished (state 8); a full one waits for
            // Certificate or CertificateRequest (state 31).
            handshakeState = sessionResumed ? 8 : 31;
            int result = read + 2;
            return result;
        }

        /// <summary>
        /// Parses a NewSessionTicket and stores it in session for a later handshake. Returns the
        /// bytes consumed, which the caller compares with the body length. session must already
        /// exist; in TLS 1.3, CompleteHandshake creates an empty one first.
        /// </summary>
        private int ProcessNewSessionTicket(TlsBuffer message, bool tls13)
        {
            int start = message.L();

            if (tls13)
            {
                // TLS 1.3 layout: 4-byte lifetime, 4-byte age add, 1-byte-length nonce,
                // 2-byte-length ticket, then extensions, which are parsed only for length.
                long lifetime = message.Sz(4);
                long ageAdd = message.Sz(4);
                byte[] nonce = message.Sm(message.G());
                byte[] ticket = message.Sm(message.V());

                EntryList extensionTypes = new EntryList();
                EntryList extensionData = new EntryList();
                ReadItemList(message, 2, 2, 2, extensionTypes, extensionData);

                // The ticket is saved with activeState's session id, resumption master secret hjc
                // and suite id, which is what PreparePskBinder reads back from session later.
                session.h(activeState.hiv, activeState.hjc, ticket, lifetime, ageAdd, nonce, hostName,
                    activeState.y.o.cd());
            }
            else
            {
                // TLS 1.2 layout: 4-byte lifetime and a 2-byte-length ticket.
                long lifetime = message.Sz(4);
                byte[] ticket = message.Sm(message.V());

                // Without a session id from the server, a fresh 32-byte id is made so the ticket
                // can still be stored under an id.
                byte[] sessionId = null == pendingState.hiv || pendingState.hiv.Length == 0 ?
                    NewSessionId() : pendingState.hiv;
                session.y(sessionId, pendingState.hiw, ticket, lifetime, hostName);
            }

            int result = message.L() - start;
            return result;
        }

        /// <summary>
        /// Server side of TLS 1.3: sends one ticket sealed by EncryptTicket around the resumption
        /// master secret. It goes out after CompleteHandshake has dropped the transcript, so it
        /// uses SetHandshakeLength and SendRecord directly instead of SendHandshake.
        /// </summary>
        private void SendNewSessionTicket(bool send)
        {
            if (send)
            {
                TlsBuffer message = NewHandshake(4);
                // The plaintext inside the ticket holds the suite, the secret hjc and the issue
                // time from ByteUtil.oaY(); FindPreSharedKey later checks the time against the
                // same 604800 limit written as lifetime below.
                byte[] ticket = EncryptTicket(activeState.y.o.cd(), activeState.hjc, ByteUtil.oaY());

                message.Sc(604800);
                message.L(RsaCipher.Or(4));
                // The ticket nonce has length 0. FindPreSharedKey builds the binder with an empty
                // nonce, which only matches because of this.
                message.z(0);
                message.SH(ticket.Length);
                message.L(ticket);
                // The ticket is sent with an empty extension list.
                message.SH(0);

                SetHandshakeLength(message);

                this.SendRecord((byte)22, pendingState.hit, message);
                Log("NewSessionTicket message sent");
            }
        }

        /// <summary>
        /// Handles one complete record as cut out by NextRecord. After close the bytes go straight
        /// to the application; otherwise the record is decrypted if read protection is on, rejoined
        /// with any earlier handshake fragment, and dispatched by content type.
        /// </summary>
        private void ProcessRecord(TlsBuffer record)
        {
            TlsBuffer current = record;
            TlsBuffer encrypted = new TlsBuffer();

            if (handshakeState == 20)
            {
                // In state 20 no header is parsed: the whole record, header included, is passed to
                // DeliverAppData.
                DeliverAppData(current.x(), 0, current.d());
            }
            else
            {
                byte contentType = current.H(0);

                // A() reports that read protection is on. In TLS 1.3 only outer type 23 is
                // decrypted, so plaintext records such as a ChangeCipherSpec pass through as they
                // are.
                if (activeState != null && activeState.A())
                {
                    if (!isTls13 || contentType == 23)
                    {
                        if (traceEnabled)
                        {
                            // The ciphertext is kept only for tracing, so TracePacket can show
                            // both forms.
                            encrypted.L(record.F());
                        }

                        current = DecryptRecord(current);
                    }
                }

                // This version is used only when the record comes from a rejoined fragment;
                // otherwise the header's own version replaces it below.
                int version = (activeState != null) ? activeState.hit : (pendingState != null) ? pendingState.hit : GetMaxVersion();
                int length = 0;

                if (partialHandshake != null)
                {
                    // The fragment is joined with this record's body after its 5-byte header. The
                    // joined bytes are handled as one handshake record of that length, so a
                    // message split across records is processed once.
                    byte[] joined = TlsUtil.d(partialHandshake, current.y(5));
                    current = new TlsBuffer(joined);

                    contentType = 22;
                    length = joined.Length;
                    partialHandshake = null;
                }
                else
                {
                    contentType = current.G();
                    // The header is read here, leaving current positioned at the start of the body
                    // for the handlers below.
                    version = current.V();
                    length = current.V();
                }

                if (traceEnabled)
                {
                    TracePacket(current, (encrypted.d() > 0) ? encrypted : null, false);
                }

                switch (contentType)
                {
                    case 22:
                        // handshake
                        ProcessHandshakeRecord(current, length);
                        break;
                    case 21:
                        // alert
                        ProcessAlert(current);
                        break;
                    case 20:
                        // change_cipher_spec
                        if (!isClient && pendingState.hiw == null)
                        {
                            UnexpectedMessage("ChangeCipherSpec");
                        }

                        SwitchReadContext();
                        break;
                    case 23:
                        // application data
                        ProcessAppData(current, length);
                        break;
                    default:
                        // An unknown first byte while the server still waits for ClientHello
                        // (state 2) is taken as an SSL 2.0 record; in any other state it is an
                        // error.
                        if (handshakeState == 2)
                        {
                            ProcessSsl2Record(record);
                        }
                        else
                        {
                            throw new PgpException(278, "SSL data packet with unknown Content Type");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Always throws. A message of type 1 first records its version in a new pendingState and
        /// sends fatal alert 40.
        /// </summary>
        private void ProcessSsl2Record(TlsBuffer record)
        {
            record.k();

            // The header's top bit is masked off with 32767, leaving a 15-bit length.
            int length = record.V() & 32767;
            byte messageType = record.G();

            switch (messageType)
            {
                case 1:
                    // client-hello
                    pendingState = CreateState();
                    pendingState.hit = record.V();

                    SendAlert(2, 40);
                    throw new PgpException(278, "SSL 3.0 and SSL 2.0 are not supported");
                default:
                    break;
            }

            throw new PgpException(278, "SSL 2.0 not supported");
        }

        /// <summary>
        /// Appends one received message to the transcript. Type 0 is never recorded, so
        /// HelloRequest, which ProcessHandshakeMessage also sends through here, stays out of the
        /// hashes.
        /// </summary>
        private void AddToTranscript(byte messageType, TlsBuffer message, int offset, int count)
        {
            if (messageType != 0)
            {
                handshakeMessages.H(message.x(), offset, count);
            }
        }

        /// <summary>
        /// Makes a per-record nonce: a copy of the IV with the 8-byte big-endian sequence XORed
        /// into its last 8 bytes. With sequence 1 only the final IV byte changes (XOR 1); with
        /// sequence 256 the second-to-last changes.
        /// </summary>
        internal byte[] BuildNonce(byte[] iv, long sequence)
        {
            // The IV is copied with ByteUtil.W before the XOR, and the loop only changes that
            // copy.
            byte[] nonce = ByteUtil.W(iv);

            for (int i = 0; i < 8; i++)
            {
                nonce[nonce.Length - i - 1] ^= (byte)((sequence >> (i * 8)) & 0xFF);
            }

            byte[] result = nonce;
            return result;
        }

        /// <summary>
        /// Decrypts and checks one protected record and returns a new plaintext record (type,
        /// version, length, data) rewound to its start. Any failure sends a fatal alert and throws
        /// code 286.
        /// </summary>
        private TlsBuffer DecryptRecord(TlsBuffer record)
        {
            TlsBuffer output = new TlsBuffer();
            byte contentType = record.G();
            short version = record.V();

            int length = record.V();
            if (activeState.y.o.fA())
            {
                // AEAD
                TlsBuffer nonce = new TlsBuffer();
                TlsBuffer additionalData = new TlsBuffer();
                byte[] cipherText = FipsMode.q;
                byte[] tag = FipsMode.q;
                if (isTls13)
                {
                    // A TLS 1.3 record needs at least one byte more than the tag size fp(); a
                    // record of exactly the tag size has no room for the content type.
                    if (length <= activeState.y.o.fp())
                    {
                        SendAlert(2, 50);
                        throw new PgpException(286, "AEAD encrypted packet is too short.");
                    }

                    byte[] iv = activeState.y.c();
                    long sequence = activeState.y.A();

                    nonce.L(BuildNonce(iv, sequence));

                    // Everything left after the header except the final fp() bytes is ciphertext;
                    // the final bytes are the tag.
                    cipherText = record.Sm(record.u() - activeState.y.o.fp());
                    tag = record.Sm(activeState.y.o.fp());

                    additionalData.Sd(contentType);
                    additionalData.SV(version);
                    // Additional data is the received header unchanged, including the
                    // ciphertext-plus-tag length.
                    additionalData.SH(length);
                }
                else
                {
                    // TLS 1.2 AEAD needs at least the 8-byte explicit nonce and a tag.
                    if (length < (8 + activeState.y.o.fp()))
                    {
                        SendAlert(2, 50);
                        throw new PgpException(286, "AEAD encrypted packet is too short.");
                    }

                    long sequence = activeState.y.A();
                    byte[] explicitNonce = record.Sm(8);
                    // Plaintext length is the record length minus the explicit nonce and the tag.
                    // For 40 bytes with a 16-byte tag it is 16, and that value goes into the
                    // additional data.
                    int plainLength = length - 8 - activeState.y.o.fp();

                    // TLS 1.2 nonce is the fixed part from fn() followed by the 8 explicit bytes
                    // sent with the record.
                    nonce.L(activeState.y.o.fn());
                    nonce.L(explicitNonce);

                    additionalData.SF(sequence);
                    additionalData.Sd(contentType);
                    additionalData.SV(version);
                    additionalData.SH(plainLength);

                    cipherText = record.Sm(plainLength);
                    tag = record.Sm(activeState.y.o.fp());
                }

                try
                {
                    // Passing the received tag selects decryption; the cipher must reject a wrong
                    // tag for the failure path below to run.
                    activeState.y.o.d(nonce.F(), additionalData.F(), tag);

                    if (this.debugEnabled)
                    {
                        DebugDumpBytes("AEAD decrypt Nonce", nonce.F());
                        DebugDumpBytes("AEAD decrypt additional_data", additionalData.F());
                        DebugDumpBytes("AEAD decrypt tag", tag);
                        DebugDumpBytes("AEAD encrypt Key", activeState.y.o.fd());
                        DebugDumpBytes("AEAD encrypted data", cipherText);
                    }

                    byte[] plain = activeState.y.o.y(cipherText);
                    DebugDumpBytes("PlainText from Decrypted", plain);

                    if (isTls13)
                    {
                        //extract TLSInnerPlaintext
                        int zeros = 0;

                        // TLS 1.3 inner plaintext ends with optional zero padding; counting zeros
                        // from the end finds the last non-zero byte, which is the real content
                        // type.
                        for (int i = plain.Length - 1; i >= 0; i--)
                        {
                            if (plain[i] != 0)
                            {
                                break;
                            }

                            zeros++;
                        }

                        // If every byte is zero, the index becomes -1 and throws; the catch below
                        // turns that into alert 20 like any other decryption failure.
                        byte realContentType = plain[plain.Length - zeros - 1];
                        if (this.debugEnabled)
                        {
                            DebugLog("Data realContentType:" + realContentType);
                        }

                        // The content type byte and the padding are cut off; what remains is the
                        // message body.
                        plain = ByteUtil.y(plain, 0, plain.Length - zeros - 1);
                        output.Sd(realContentType);
                    }
                    else
                    {
                        output.Sd(contentType);
                    }

                    output.SV(version);

                    DebugDumpBytes("AEAD decrypted plaintext", plain);
                    output.SH(plain.Length);
                    output.L(plain);
                }
                catch (System.Exception ex)
                {
                    if (this.debugEnabled)
                    {
                        DebugLog("AEAD decrypt failed. (" + PgpException.m(ex) + ")");
                    }
                    // Every failure inside the block, including a bad tag or bad inner framing,
                    // gets the same alert 20 and message.
                    SendAlert(2, 20);
                    throw new PgpException(286, "AEAD decrypt failed.");
                }
            }
            else
            {
                output.Sd(contentType);
                output.SV(version);

                byte[] cipherText = record.Sm(length);
                DebugDumpBytes("Encrypted data", cipherText);

                byte[] plain = activeState.y.o.y(cipherText);
                DebugDumpBytes("Decrypted data", plain);

                int plainLength = plain.Length;
                int padding = 0;
                int start = 0;

                // Block ciphers only (fQ() false): the last byte is the pad length and must be
                // smaller than the whole plaintext.
                if (!activeState.y.o.fQ())
                {
                    padding = plain[plainLength - 1] & 255;

                    if (padding >= plainLength)
                    {
                        SendAlert(2, 20);
                        throw new PgpException(286, "Invalid padding found in encrypted packet");
                    }

                    // When the version carries an explicit IV (n()), the first block is skipped
                    // before the data starts.
                    if (activeState.n())
                    {
                        start += activeState.y.o.G();
                    }
                }

                int macLength = activeState.y.o.A();
                // Data ends before the MAC and, for block ciphers, before the padding and its
                // length byte. For 48 bytes, a 20-byte MAC and pad length 10, end = 48 - 20 - 11 =
                // 17; with a 16-byte explicit IV the data is 1 byte.
                int end = plainLength - macLength - (activeState.y.o.fQ() ? 0 : padding + 1);
                long sequence = activeState.y.A();

                // The MAC is computed over the data only, with the read sequence number and the
                // outer content type.
                byte[] mac = ComputeMac(activeState.y, plain, start, end - start,
                    sequence, contentType);

                if (!activeState.y.o.fQ())
                {
                    // Pad bytes are compared against the pad length only when d() is true; without
                    // it the pad contents are not checked.
                    if (activeState.d())
                    {
                        for (int i = plainLength - 2; i > plainLength - 1 - padding; i--)
                        {
                            if (plain[i] != (byte)padding)
                            {
                                SendAlert(2, 20);
                                throw new PgpException(286, "Invalid padding found in encrypted packet");
                            }
                        }
                    }
                }

                // The received MAC at end..end+macLength is compared byte by byte with the
                // computed one; any difference sends alert 20.
                for (int i = 0; i < macLength; i++)
                {
                    if (plain[end + i] != mac[i])
                    {
                        SendAlert(2, 20);
                        throw new PgpException(286, "Invalid MAC found in encrypted packet");
                    }
                }

                output.SH(end - start);
                output.H(plain, start, end - start);
            }

            // Rewound so ProcessRecord can read the new header from the start.
            output.k();

            TlsBuffer result = output;
            return result;
        }

        /// <summary>
        /// Keeps the unread tail of data for the next input, or clears pendingInput when everything
        /// was used.
        /// </summary>
        private void SavePendingInput(TlsBuffer data, int offset)
        {
            int remaining = data.d() - offset;

            if (remaining == 0)
            {
                pendingInput = null;
            }
            else
            {
                pendingInput = data.y(offset);
            }
        }

        /// <summary>
        /// Returns a view of the next whole record at offset, or null after saving the rest into
        /// pendingInput. Incomplete input is therefore never lost, only deferred.
        /// </summary>
        private TlsBuffer NextRecord(TlsBuffer data, int offset)
        {
            int remaining = data.d() - offset;

            // Fewer than 5 bytes cannot hold even a record header.
            if (remaining < 5)
            {
                SavePendingInput(data, offset);
                return null;
            }

            byte contentType = data.H(offset);
            // TlsUtil.d decides whether the first byte is a known content type. A client rejects
            // anything else; a server treats it as the two-byte-header format.
            if (!TlsUtil.d(contentType))
            {
                if (isClient)
                {
                    throw new PgpException(276, "Unrecognized SSL packet data received.");
                }

                // The two-byte header length is read with its top bit masked; the record is 2 +
                // length bytes long.
                int length = data.V(0) & 32767;

                if (remaining < (length + 2))
                {
                    SavePendingInput(data, offset);
                    return null;
                }

                return new TlsBuffer(data.x(), offset, 2 + length);
            }
            else
            {
                // Standard header: the length sits at offset + 3. A header with length 64 needs 69
                // bytes before a record is returned.
                int length = data.V(offset + 3);

                if (remaining < (length + 5))
                {
                    SavePendingInput(data, offset);
                    return null;
                }

                int recordLength = (5 + length);
                return new TlsBuffer(data.x(), offset, recordLength);
            }
        }

        /// <summary>
        /// Runs every complete record in data in order. It stops at the first incomplete or empty
        /// one; NextRecord has already saved the rest by then.
        /// </summary>
        private void ProcessRecords(TlsBuffer data)
        {
            int offset = 0;
            bool more = true;

            while (more)
            {
                TlsBuffer record = NextRecord(data, offset);
                if (record != null && record.d() != 0)
                {
                    offset += record.d();
                    ProcessRecord(record);
                }
                else
                {
                    more = false;
                }
            }
        }

        /// <summary>
        /// Passes decrypted application data to the handler while keeping order when the handler
        /// takes only part of it. Without a handler the data is not kept.
        /// </summary>
        private void ProcessAppData(TlsBuffer record, int length)
        {
            if (eventHandler != null)
            {
                int delivered = 0;
                int offset = record.L();
                byte[] bytes = record.x();

                // Older undelivered bytes are offered first. If the handler still does not take
                // them all, the new bytes are queued behind them and nothing of the new record is
                // offered.
                if (pendingAppData != null)
                {
                    delivered = DeliverAppData(pendingAppData, 0, pendingAppData.Length);

                    if (delivered < pendingAppData.Length)
                    {
                        TlsBuffer combined = new TlsBuffer(pendingAppData.Length - delivered + length);
                        combined.H(pendingAppData, delivered, pendingAppData.Length - delivered);

                        combined.H(bytes, offset, length);
                        pendingAppData = combined.x();
                        return;
                    }
                }

                delivered = DeliverAppData(bytes, offset, length);
                // Whatever the handler refused is kept in pendingAppData for FlushAppData or
                // ReadAppData.
                if (delivered < length)
                {
                    pendingAppData = ByteUtil.y(bytes, (offset + delivered), (length - delivered));
                }
                else
                {
                    pendingAppData = null;
                }
            }
        }

        /// <summary>
        /// Returns how many bytes the handler accepted through qX; without a handler all bytes
        /// count as delivered and are discarded.
        /// </summary>
        private int DeliverAppData(byte[] data, int offset, int count)
        {
            int delivered;

            if (eventHandler != null)
            {
                delivered = eventHandler.qX(data, offset, count);
            }
            else
            {
                delivered = count;
            }

            return delivered;
        }

        /// <summary>
        /// Gives held-back application data one more chance before the connection closes.
        /// </summary>
        private void FlushAppData()
        {
            if (eventHandler != null && pendingAppData != null)
            {
                int delivered = DeliverAppData(pendingAppData, 0, pendingAppData.Length);
                if (delivered < pendingAppData.Length)
                {
                    pendingAppData = ByteUtil.y(pendingAppData, delivered, (pendingAppData.Length - delivered));
                }
                else
                {
                    pendingAppData = null;
                }
            }
        }

        private void AddAlertToTranscript(TlsBuffer alert)
        {
            // Content type 21 is passed as the message type, so the alert is recorded; type 0
            // would be skipped.
            AddToTranscript((byte)21, alert, 0, alert.d());
        }

        private void SendCloseNotify()
        {
            SendAlert(1, 0); // close_notify(0)
        }

        /// <summary>
        /// Handles an alert record. close_notify flushes held data, answers with close_notify
        /// unless already closed, and moves to state 20. Other fatal alerts are reported through
        /// HandleError without throwing; warnings are only logged.
        /// </summary>
        private void ProcessAlert(TlsBuffer record)
        {
            byte level = record.G();
            byte description = record.G();
            string descriptionText = TlsUtil.H(description, isTls13);

            // In TLS 1.3, alert description 1 is also added to the transcript.
            if (isTls13 && description == 1)
            {
                AddAlertToTranscript(record);
            }

            if (description == 0)
            {
                FlushAppData();

                Log("Received ALERT_CLOSE_NOTIFY, closing SSL connection");

                if (handshakeState != 20)
                {
                    // The reply is best effort; a failure to send close_notify back does not stop
                    // the state change to 20.
                    try
                    {
                        SendCloseNotify();
                    }
                    catch (PgpException)
                    {
                    }
                }

                handshakeState = 20;
            }
            else if (level == 2)
            {
                // Level 2 is fatal. HandleError notifies and releases the handshake, and the
                // connection keeps its current state.
                HandleError(new PgpException(286, "Received fatal alert: " + descriptionText));
            }
            else
            {
                Log("Warning Alert: " + descriptionText);
            }
        }

        /// <summary>
        /// Puts the pending read cipher in force after ChangeCipherSpec. On a first handshake the
        /// whole pending state becomes active; otherwise only the read cipher is moved over, and
        /// activeState.Q(pendingState) and H() bring the rest up to date.
        /// </summary>
        private void SwitchReadContext()
        {
            if (activeState == null)
            {
                activeState = pendingState;
            }

            // the read cipher context is taken from the pending state because
            // the write cipher context is different from the read one.
            activeState.y = pendingState.y;
            activeState.y.H();
            Log("ChangeCipherSpec message received. Switching read context");

            activeState.Q(pendingState);
            activeState.H();
        }

        /// <summary>
        /// Splits one handshake record into messages. With a 100-byte record holding messages of 40
        /// and 60 bytes, the first is copied out and processed and the second, now the exact
        /// remainder, is processed in place. A message longer than what remains is stored in
        /// partialHandshake.
        /// </summary>
        private void ProcessHandshakeRecord(TlsBuffer record, int length)
        {
            while (length > 0)
            {
                int start = record.L();

                // Peeks at the 3-byte length after the type byte at the current position; the body
                // length plus the 4-byte header is the message size.
                int bodyLength = record.c(1 + start);
                int messageLength = bodyLength + 4;

                if (messageLength == length)
                {
                    ProcessHandshakeMessage(record);
                    partialHandshake = null;
                    length -= messageLength;
                    break;
                }
                else if (messageLength < length)
                {
                    // A copy is cut out so the message handler cannot read past its own message
                    // into the next one.
                    TlsBuffer message = new TlsBuffer(record.Sm(messageLength));
                    ProcessHandshakeMessage(message);

                    partialHandshake = null;
                    length -= messageLength;
                }
                else
                {
                    // The unfinished tail, from the message start onward, waits for the next
                    // record.
                    partialHandshake = record.y(start);
                    length = 0;
                }
            }
        }

        /// <summary>
        /// Takes bare handshake bytes with no record framing, the path used in QUIC mode. It joins
        /// them with leftover bytes, processes every complete message and stores the incomplete
        /// tail back under the lock.
        /// </summary>
        public void ProcessIncomingBytes(byte[] data)
        {
            object lockObject = default;
            TlsBuffer buffer = null;

            bool lockTaken = false;

            try
            {
                System.Threading.Monitor.Enter(lockObject = bufferLock, ref lockTaken);
                int pending = (pendingInput != null) ? pendingInput.Length : 0;
                buffer = new TlsBuffer(pending + data.Length);

                if (pending > 0)
                {
                    buffer.L(pendingInput);
                }

                buffer.L(data);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }

            // Rewinds the joined buffer so parsing starts at its first byte.
            buffer.k();

            // A message needs its 4-byte header plus body. Because the test requires more than 4
            // bytes, a lone message with an empty body stays buffered until more input arrives.
            while (buffer.u() > 4)
            {
                // Reads the 3-byte length at position + 1 without consuming it, so a message that
                // is too short leaves the buffer unchanged.
                int messageLength = ByteUtil.x(buffer.n(buffer.L() + 1, 3), 0, 3);

                if (buffer.u() >= (messageLength + 4))
                {
                    TlsBuffer message = new TlsBuffer(buffer.Sm(messageLength + 4));
                    ProcessHandshakeMessage(message);
                }
                else
                {
                    break;
                }
            }

            bool secondLockTaken = false;

            try
            {
                System.Threading.Monitor.Enter(lockObject = bufferLock, ref secondLockTaken);

                // Everything unread is saved as the new leftover; the lock is taken a second time
                // because processing ran outside it.
                pendingInput = buffer.Sm(buffer.u());
            }
            finally
            {
                if (secondLockTaken)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Dispatches one handshake message by type and keeps the transcript in step. Most messages
        /// are recorded before processing. CertificateVerify and Finished are recorded after,
        /// because verifying them hashes the transcript up to but not including themselves.
        /// </summary>
        public void ProcessHandshakeMessage(TlsBuffer message)
        {
            int start = message.L();
            byte messageType = message.G();

            int bodyLength = message.I();
            int messageLength = bodyLength + 4;

            switch (messageType)
            {
                case 4:
                    // new_session_ticket
                    if (this.debugEnabled)
                    {
                        DebugDumpBytes("NEW_SESSION_TICKET", message.n(start, messageLength));
                    }

                    // In TLS 1.3 a ticket arrives after the handshake, when the transcript is
                    // already gone, so only earlier versions record it.
                    if (!isTls13)
                    {
                        AddToTranscript(messageType, message, start, messageLength);
                    }

                    // The parser's byte count must equal the declared body length, or the message
                    // is rejected with alert 50.
                    int ticketLength = ProcessNewSessionTicket(message, isTls13);

                    if (ticketLength != bodyLength)
                    {
                        Fail(50, "Invalid NEW_SESSION_TICKET length.");
                    }
                    break;
                case 8:
                    // encrypted_extensions
                    if (this.debugEnabled)
                    {
                        DebugDumpBytes("EncryptedExtensions", message.n(start, messageLength));
                    }

                    AddToTranscript(messageType, message, start, messageLength);
                    int extensionsLength = ProcessEncryptedExtensions(message);

                    if (extensionsLength != bodyLength)
                    {
                        Fail(50, "Invalid Encrypted Extensions length.");
                    }
                    break;
                case 1:
                    // A ClientHello normally starts a new transcript. The second ClientHello after
                    // a HelloRetryRequest keeps the old one, which already holds the message_hash
                    // and the retry.
                    if (!(isTls13 && pendingState != null && pendingState.hji))
                    {
                        handshakeMessages = new TlsBuffer(); // only update digest if wasn't already sent
                    }

                    AddToTranscript(messageType, message, start, messageLength);

                    if (this.debugEnabled)
                    {
                        DebugDumpBytes("ClientHello", message.n(start, messageLength));
                    }

                    ProcessClientHello(message, bodyLength);
                    break;
                case 2:
                    if (this.debugEnabled)
                    {
                        DebugDumpBytes("ServerHello", message.n(start, messageLength));
                    }

                    AddToTranscript(messageType, message, start, messageLength);
                    this.ProcessServerHello(message, bodyLength);
                    break;
                case 11:
                    if (this.debugEnabled)
                    {
                        DebugDumpBytes("CERTIFICATE", message.n(start, messageLength));
                    }

                    AddToTranscript(messageType, message, start, messageLength);
                    ProcessCertificate(message, bodyLength);
                    break;
                case 12:
                    AddToTranscript(messageType, message, start, messageLength);
                    ProcessServerKeyExchange(message, bodyLength);
                    break;
                case 13:
                    AddToTranscript(messageType, message, start, messageLength);

                    if (isTls13)
                    {
                        ProcessTls13CertificateRequest(message, bodyLength);
                    }
                    else
                    {
                        ProcessCertificateRequest(message, bodyLength);
                    }
                    break;
                case 15:
                    if (this.debugEnabled)
                    {
                        DebugDumpBytes("CERTIFICATE_VERIFY", message.n(start, messageLength));
                    }

                    // Verified before it is recorded, so the signature covers the transcript
                    // without this message.
                    ProcessCertificateVerify(message, bodyLength);
                    AddToTranscript(messageType, message, start, messageLength);
                    break;
                case 14:
                    AddToTranscript(messageType, message, start, messageLength);
                    ProcessServerHelloDone(bodyLength);
                    break;
                case 16:
                    AddToTranscript(messageType, message, start, messageLength);
                    ProcessClientKeyExchange(message, bodyLength);
                    // Server side: once the pre-master secret has become a master secret, the
                    // record keys for both directions are derived.
                    DeriveKeys(pendingState);
                    break;
                case 20:
                    // finished
                    if (this.debugEnabled)
                    {
                        DebugDumpBytes("FINISHED", message.n(start, messageLength));
                    }

                    // Verified against the transcript before this Finished is added.
                    ProcessFinished(message, bodyLength);
                    AddToTranscript(messageType, message, start, messageLength);

                    if (isTls13)
                    {
                        // his is true on the client (CreateState copies isClient). After the
                        // server's Finished the client derives application secrets, answers any
                        // certificate request, and sends its own Finished while handshake keys are
                        // still active.
                        if (pendingState.his)
                        {
                            DeriveAppTrafficSecrets(false);
                            if (pendingState.S)
                            {
                                SendCertificate();
                                SendCertificateVerify();
                            }

                            SendFinished(pendingState);
                        }

                        // Both sides switch to application keys here; the client does so only
                        // after its own Finished has left under the handshake keys.
                        ActivateAppTrafficKeys(pendingState);
                    }
                    else
                    {
                        // In TLS 1.2 the second sender answers: the client after a resumed
                        // handshake, where the server finished first, and the server after a full
                        // handshake, where the client finished first.
                        if ((isClient && sessionResumed) || (!isClient && !sessionResumed))
                        {
                            SendChangeCipherSpec();
                            SendFinished(pendingState);
                        }
                    }

                    CompleteHandshake();

                    // A TLS 1.3 server issues one ticket after the handshake completes.
                    if (isTls13 && !pendingState.his)
                    {
                        SendNewSessionTicket(true);
                    }
                    break;
                case 0:
                    // Type 0 is HelloRequest; AddToTranscript ignores this type, so the message is
                    // never recorded.
                    ProcessHelloRequest(message, bodyLength);
                    break;
                case 6:
                    // hello_retry_request
                    if (this.debugEnabled)
                    {
                        DebugDumpBytes("Tls_1_3_HELLO_RETRY_REQUEST", message.n(start, messageLength));
                    }

                    // Message type 6 is recorded here. HelloRetryRequests that arrive as
                    // ServerHello are recognised in ProcessServerHello instead.
                    AddToTranscript(messageType, message, start, messageLength);
                    ProcessHelloRetryRequest(message, bodyLength);
                    break;
                default:
                    Log("Unexpected Handshake message: " + messageType);
                    break;
            }
        }

        /// <summary>
        /// Derives the TLS 1.3 application traffic secrets, the exporter secret, and both
        /// directions' application keys and IVs. The transcript hash runs through the server's
        /// Finished on both sides. The results are stored on activeState and read later by
        /// ActivateAppTrafficKeys.
        /// </summary>
        private void DeriveAppTrafficSecrets(bool server)
        {
            byte[] messages = GetHandshakeMessages();
            DebugDumpBytes("data for h4, hsMessages", messages);

            // activeState.p hashes the transcript with the suite's hash; this hash feeds all three
            // secrets below.
            byte[] transcriptHash = activeState.p(messages);
            DebugDumpBytes("h4", transcriptHash);

            // The flag picks which direction's suite object supplies the hash and lengths; both
            // sides then derive the same secrets.
            TlsCipherSuite suite = activeState.c(server);
            clientAppSecret = TlsCipherSuite.H(suite.cf(), activeState.hiw, TlsUtil.m, transcriptHash, TlsUtil.Si);
            if (keyLogFile.Length > 0)
            {
                WriteKeyLog("CLIENT_TRAFFIC_SECRET_0", activeState.i, clientAppSecret);
            }

            DebugDumpBytes("context.Tls13_ClientTrafficSecret", clientAppSecret);

            serverAppSecret = TlsCipherSuite.H(suite.cf(), activeState.hiw, TlsUtil.w, transcriptHash, TlsUtil.Si);
            if (keyLogFile.Length > 0)
            {
                WriteKeyLog("SERVER_TRAFFIC_SECRET_0", activeState.i, serverAppSecret);
            }

            DebugDumpBytes("context.Tls13_ServerTrafficSecret", serverAppSecret);

            activeState.V = TlsCipherSuite.H(suite.cf(), activeState.hiw, TlsUtil.R, transcriptHash, TlsUtil.Si);
            if (keyLogFile.Length > 0)
            {
                WriteKeyLog("EXPORTER_SECRET", activeState.i, activeState.V);
            }

            DebugDumpBytes("context.Tls13_ExportSecret", activeState.V);

            // Key length is the suite's H() and IV length its G(). The same label strings and the
            // same context value, FipsMode.q, are used for the handshake keys in
            // DeriveHandshakeSecrets.
            activeState.E = TlsCipherSuite.d(suite.cf(), clientAppSecret, ByteUtil.xx("key"), FipsMode.q,
                suite.H(), TlsUtil.Si);
            DebugDumpBytes("context.Tls13_ClientTrafficKey", activeState.E);
            activeState.hjd = TlsCipherSuite.d(suite.cf(), clientAppSecret, ByteUtil.xx("iv"), FipsMode.q,
                suite.G(), TlsUtil.Si);
            DebugDumpBytes("context.Tls13_ClientTrafficIV", activeState.hjd);

            activeState.hje = TlsCipherSuite.d(suite.cf(), serverAppSecret, ByteUtil.xx("key"), FipsMode.q,
                suite.H(), TlsUtil.Si);
            DebugDumpBytes("context.Tls13_ServerTrafficKey", activeState.hje);
            activeState.K = TlsCipherSuite.d(suite.cf(), serverAppSecret, ByteUtil.xx("iv"), FipsMode.q,
                suite.G(), TlsUtil.Si);
            DebugDumpBytes("context.Tls13_ServerTrafficIV", activeState.K);
        }

        /// <summary>
        /// Client side: a HelloRequest is only acted on in state 10, so one arriving during a
        /// handshake is logged and dropped.
        /// </summary>
        private void ProcessHelloRequest(TlsBuffer message, int length)
        {
            Log("HelloRequest message received; server wants to renegotiate connection");

            if (handshakeState != 10)
            {
                return;
            }

            if (!IsRenegotiationEnabled())
            {
                Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
                // Level 1 makes it a warning, so the server may go on with the current keys.
                SendAlert(1, 100); // alert.warning(ALERT_NO_RENEGOTIATION)
                return;
            }

            SendClientHello();
        }

        /// <summary>
        /// Handles a HelloRetryRequest of message type 6. It marks the retry, reads the group the
        /// server wants from key_share and sends a new ClientHello with a share for that group
        /// only. A second retry fails with alert 10.
        /// </summary>
        private void ProcessHelloRetryRequest(TlsBuffer message, int length)
        {
            if (pendingState.hji)
            {
                Fail(10, "HELLO_RETRY_REQUEST can only be sent once.");
            }

            pendingState.hji = true;

            int selectedVersion = message.V();

            int read = 2;

            EntryList extensionTypes = new EntryList();
            EntryList extensionData = new EntryList();
            // Everything after the 2-byte version must be one extension list; the running count
            // must match the body length exactly.
            read += ReadItemList(message, 2, 2, 2, extensionTypes, extensionData);

            if (read != length)
            {
                Fail(50, "Invalid length of HELLO_RETRY_REQUEST");
            }

            int groupId = 0;
            int index = 0;
            while (index < extensionTypes.Count)
            {
                int type = (int)extensionTypes[index];
                if (type == 51) // key_share is 51
                {
                    byte[] data = (byte[])extensionData[index];
                    // The group id is the first two bytes of key_share, big-endian: bytes 00 1D
                    // give 29.
                    groupId = data[0] & 0xFF;
                    groupId = (groupId << 8);
                    groupId |= (data[1] & 0xFF);
                    break;
                }

                index++;
            }

            if (groupId == 0)
            {
                Fail(50, "Cannot find group id in HELLO_RETRY_REQUEST");
            }

            bool found = false;
            // The requested group is checked against the fixed full list of groups, not against
            // the configured tls13SupportedGroups.
            string[] groupNames = ByteUtil.x("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
            index = 0;
            while (index < groupNames.Length)
            {
                string groupName = groupNames[index];
                int candidate = TlsUtil.y(groupName);

                if (candidate == groupId)
                {
                    found = true;
                    break;
                }

                index++;
            }

            if (!found)
            {
                Fail(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + groupId);
            }

            // hjj makes BuildClientExtensions create only this group's share on the retry.
            pendingState.hjj = groupId;
            SendClientHello();
        }

        /// <summary>
        /// Server side of ClientHello. It checks the state, picks the version, parses the hello and
        /// its extensions, lets the handler swap the certificate, chooses a signature scheme, a
        /// suite and a key share (or sends a HelloRetryRequest), and hands off to
        /// ContinueServerHandshake. Any disagreement ends with a fatal alert and an exception.
        /// </summary>
        private void ProcessClientHello(TlsBuffer message, int length)
        {
            Log("ClientHello message received");

            // On a completed connection with renegotiation off, the ClientHello is refused with a
            // warning and the keys in force stay.
            if (handshakeState == 10 && !IsRenegotiationEnabled())
            {
                Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
                SendAlert(1, 100); // alert.warning(ALERT_NO_RENEGOTIATION)
                return;
            }

            // Only a waiting server (2) or a completed one (10) accepts a ClientHello.
            if (handshakeState != 10 && handshakeState != 2)
            {
                UnexpectedMessage("ClientHello");
            }

            Log(FormatEnabledVersions());

            // The second ClientHello after a retry keeps pendingState, which holds the retry flag
            // and chosen group.
            if (!(isTls13 && pendingState != null && pendingState.hji))
            {
                pendingState = CreateState();
            }

            ClientHelloMessage clientHello = new ClientHelloMessage();
            int[] position = { message.L() };
            // ClientHelloMessage parses the hello from the raw array separately; message itself
            // has not moved, so the version short is skipped by hand on the next line.
            clientHello.d(message.x(), position);
            message.V();
            // The client's legacy version is kept in hiu; ProcessClientRsaKeyExchange checks the
            // first two pre-master bytes against it.
            pendingState.hiu = (short)clientHello.hmm;

            short version = NegotiateVersion(clientHello);
            isTls13 = TlsSessionState.n(version);
            pendingState.hit = version;

            // The 32-byte client random comes first after the version; the key derivations and
            // signatures read it from pendingState.i.
            pendingState.i = message.Sm(32);
            byte[] sessionId = message.Sm(message.G());
            // A known session id means TLS 1.2 resumption; for TLS 1.3 the id is only echoed.
            TlsSession cachedSession = FindCachedSession(sessionId);
            if (cachedSession != null)
            {
                Log("Resuming previous SSL session.");
            }

            // The suite list length is in bytes, at 2 bytes per suite; 8 bytes means 4 suites.
            int suiteCount = message.V() / 2;
            int[] clientSuites = new int[suiteCount];
            for (int i = 0; i < suiteCount; i++)
            {
                clientSuites[i] = message.V() & 65535;
            }

            Log(FormatCipherSuites(clientSuites));

            byte[] compressionMethods = message.Sm(message.G());
            int compression = -1;
            for (int i = 0; i < compressionMethods.Length; i++)
            {
                if (compressionMethods[i] == 0)
                {
                    compression = compressionMethods[i];
                    break;
                }
            }

            // The client must offer compression method 0; otherwise the handshake fails with alert
            // 40.
            if (compression != 0)
            {
                SendAlert(2, 40);
                throw new PgpException(278, "Could not agree on a compression method");
            }

            EntryList extensionTypes = new EntryList();
            EntryList extensionData = new EntryList();
            int remaining = message.u();
            if (remaining > 0)
            {
                // Extensions, if present, must fill the rest of the message exactly.
                int read = ReadItemList(message, 2, 2, 2, extensionTypes, extensionData);

                if (read != remaining)
                {
                    Fail(50, "Invalid Extensions.");
                }
            }

            EntryList keyShareGroups = new EntryList();
            EntryList keyShareData = new EntryList();
            EntryList tls13Groups = new EntryList();
            EntryList tls12Groups = new EntryList();
            EntryList signatureSchemes = new EntryList();

            // Cleared for every ClientHello, so a PSK from an earlier hello is never echoed.
            selectedPskIndex = -1;

            for (int index = 0; index < extensionTypes.Count; index++)
            {
                int type = (int)extensionTypes[index] & 65535;
                byte[] data = (byte[])extensionData[index];

                switch (type)
                {
                    case 10:
                        // supported_groups:
                        EntryList groups = new EntryList();
                        int groupsLength = ReadIntList(new TlsBuffer(data), 2, 2, groups);

                        if (groupsLength != data.Length)
                        {
                            Fail(50, "Invalid EXT_SUPPORTED_GROUPS");
                        }

                        // Each group the client offers is matched separately against the TLS 1.3
                        // and TLS 1.2 lists. The client's order is kept, and the earliest common
                        // group is preferred later.
                        string[] tls13Names = ByteUtil.x(tls13SupportedGroups, ",", true, false);
                        string[] tls12Names = ByteUtil.x(ecCurves, ",", true, false);

                        for (int g = 0; g < groups.Count; g++)
                        {
                            int group = (int)groups[g];

                            for (int n = 0; n < tls13Names.Length; n++)
                            {
                                // With FipsMode.eqy set, TLS 1.3 names absent from the fixed list
                                // are skipped, so those groups are never chosen.
                                if (FipsMode.eqy && !"ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192".Contains(tls13Names[n]))
                                {
                                    continue;
                                }

                                if (TlsUtil.y(tls13Names[n]) == group)
                                {
                                    tls13Groups.Add(group);
                                    break;
                                }
                            }

                            for (int n = 0; n < tls12Names.Length; n++)
                            {
                                if (TlsUtil.y(tls12Names[n]) == group)
                                {
                                    tls12Groups.Add(group);
                                    break;
                                }
                            }
                        }
                        break;
                    case 51:
                        // key_share
                        TlsBuffer keyShareBuffer = new TlsBuffer(data);
                        // Parsed as a list of group id and 2-byte-length key entries; the count
                        // must equal the extension size.
                        int keyShareLength = ReadItemList(keyShareBuffer, 2, 2, 2, keyShareGroups, keyShareData);
                        if (keyShareLength != data.Length)
                        {
                            Fail(50, "Invalid EXT_KEY_SHARE");
                        }
                        break;
                    case 45:
                        // psk_key_exchange_modes
                        TlsBuffer modesBuffer = new TlsBuffer(data);
                        // The modes are read only to check the framing; their values are not kept.
                        int modeCount = modesBuffer.G();
                        while (modeCount > 0)
                        {
                            modesBuffer.G();
                            modeCount--;
                        }

                        if (modesBuffer.u() != 0)
                        {
                            Fail(50, "Invalid EXT_PSK_KEY_EXCHANGE_MODES");
                        }
                        break;
                    case 0:
                        // server_name extension:
                        break;
                    case 16:
                        // application_layer_protocol_negotiation:
                        break;
                    case 13:
                        // signature_algorithms
                        int schemesLength = ReadIntList(new TlsBuffer(data), 2, 2, signatureSchemes);

                        if (schemesLength != data.Length)
                        {
                            Fail(50, "Invalid EXT_SIG_ALG");
                        }
                        break;
                    case 65281:
                        // renegotiation_info
                        TlsBuffer renegotiationBuffer = new TlsBuffer(data);
                        int verifyLength = renegotiationBuffer.G();

                        if (verifyLength == 0)
                        {
                            // If this is the initial negotiation, the value is the empty string:
                            clientVerifyData = serverVerifyData = FipsMode.q;
                        }
                        else
                        {
                            // A renegotiating client must echo the earlier client verify data, 12
                            // bytes for TLS or 36 for the SSL3 hash (16 from MD5 plus 20 from
                            // SHA-1, see ComputeSsl3Hash).
                            if (verifyLength != 12 && verifyLength != 36)
                            {
                                SendAlert(2, 47);
                                throw new PgpException(286, "Invalid EXT_RENEGOTIATION_INFO");
                            }

                            if (!ByteUtil.Ia(renegotiationBuffer.Sm(verifyLength), clientVerifyData))
                            {
                                SendAlert(2, 47);
                                throw new PgpException(286, "Invalid EXT_RENEGOTIATION_INFO");
                            }

                            // A matching echo on a completed connection starts a renegotiation,
                            // which lets application writes continue.
                            if (handshakeState == 10)
                            {
                                renegotiating = true;
                                Log("Rehandshake start");
                            }
                        }

                        secureRenegotiation = true;
                        break;
                    case 41:
                        // pre_shared_key
                        byte[] partialHello = message.n(5, length + 4);
                        int[] pskIndex = { -1 };
                        resumptionSecret = FindPreSharedKey(data, partialHello, pskIndex);
                        resumptionNonce = FipsMode.q;
                        selectedPskIndex = pskIndex[0];
                        sessionResumed = selectedPskIndex >= 0;
                        break;
                    case 23:
                        // extended_master_secret
                        if (this.options.grq)
                        {
                            extendedMasterSecret = true;
                        }
                        break;
                }
            }

            string clientSuiteNames = "";
            string clientSchemeNames = "";

            for (int i = 0; i < clientSuites.Length; i++)
            {
                // Suite value 255 in the list is treated like an empty renegotiation_info
                // extension.
                if (clientSuites[i] == 255)
                {
                    secureRenegotiation = true;
                    serverVerifyData = clientVerifyData = FipsMode.q;
                }

                string suiteName = TlsCipherSuite.d(clientSuites[i]);
                // Suites TlsCipherSuite.d cannot name are left out of the list shown to the
                // handler.
                if (suiteName.StartsWith("Unknown", System.StringComparison.Ordinal))
                {
                    continue;
                }

                if (clientSuiteNames.Length > 0)
                {
                    clientSuiteNames += ",";
                }

                clientSuiteNames += suiteName;
            }

            for (int i = 0; i < signatureSchemes.Count; i++)
            {
                string schemeName = TlsUtil.n((int)signatureSchemes[i]);

                // TlsUtil.n returns the plain number for an unknown scheme, and such schemes are
                // skipped.
                if (schemeName.Equals("" + (int)signatureSchemes[i]))
                {
                    continue;
                }

                if (clientSchemeNames.Length > 0)
                {
                    clientSchemeNames += ",";
                }

                clientSchemeNames += schemeName;
            }

            // The current certificate's fields are offered to the handler as defaults; it may
            // overwrite any of them.
            string certStore = ByteUtil.qV(this.certificate.ooD());

            int[] certTypes = { this.certificate.ooP() };
            string[] certStores = {
                certStore
            };

            string[] certSubjects = {
                this.certificate.ooo()
            };

            string[] certValues = {
                this.certificate.ooj()
            };
            RaiseConnectionRequest(clientSuiteNames, clientSchemeNames, certTypes, certStores, certSubjects, certValues);

            // A new certificate is built only when the handler returned all three strings and at
            // least one field differs.
            if (certStores[0] != null && certSubjects[0] != null && certValues[0] != null)
            {
                if (certTypes[0] != this.certificate.ooP() || !certStores[0].Equals(certStore) ||
                    !certSubjects[0].Equals(this.certificate.ooo()) || !certValues[0].Equals(this.certificate.ooj()))
                {
                    this.certificate = new TlsCertificate(certTypes[0],
                        certStores[0], certSubjects[0], certValues[0]);
                    pendingState.t = this.certificate;

                    Log("The certificate is changed in the event SSLConnectionRequest.");
                }
            }

            int selectedScheme = 0;
            if (signatureSchemes.Count > 0)
            {
                // The first client scheme, in client order, that the local key can produce wins;
                // it is stored as both the peer and the local scheme.
                EntryList usableSchemes = GetUsableSignatureSchemes(this.certificate, tls13SignatureAlgorithms);

                for (int s = 0; s < signatureSchemes.Count; s++)
                {
                    int scheme = (int)signatureSchemes[s];

                    int u = 0;
                    while (u < usableSchemes.Count)
                    {
                        if (scheme == (int)usableSchemes[u])
                        {
                            pendingState.hjf = scheme;
                            selectedScheme = scheme;

                            break;
                        }
                        u++;
                    }

                    if (selectedScheme != 0)
                    {
                        pendingState.hjh = selectedScheme;
                        break;
                    }
                }

                if (this.debugEnabled)
                {
                    DebugLog("Selected Tls13_PeerSignatureScheme:" + TlsUtil.n(pendingState.hjf));
                    DebugLog("Selected Tls13_OurSignatureScheme:" + TlsUtil.n(pendingState.hjh));
                }
            }

            if (protocolFlags == 12288 && !isTls13)
            {
                SendAlert(2, 40);
                throw new PgpException(278, "Could not agree on tls version. Only tls 1.3 is accepted.");
            }

            // TLS 1.3 requires a scheme the certificate can sign with; no match fails with alert
            // 40.
            if (isTls13 && selectedScheme == 0)
            {
                Fail(40, "Cannot find a matching signature scheme.");
            }

            // TLS 1.3 selection uses the TLS 1.3 group intersection, earlier versions the TLS 1.2
            // curve intersection.
            TlsCipherSuite suite = TlsCipherSuite.m(clientSuites, this.certificate,
                isTls13 ? tls13Groups : tls12Groups, cipherSuites, requireClientCert, allowWeakKeys, isTls13, (int)version);

            if (suite == null)
            {
                SendAlert(2, 40);
                throw new PgpException(278, "Could not agree on a cipher suite");
            }

            // if a protocol < tls1.3 is negotiated with a tls1.3 cipher suite, use tls 1.2 instead.
            if (isTls13 && suite.co() != 772)
            {
                isTls13 = false;
                version = (short)(suite.co() & 65535);
                pendingState.hit = version;
            }

            Log(FormatSelectedVersion(version));
            Log("Selected Cipher Suite: " + suite);

            // add the downgrade protection sentinel
            if (IsTls13Enabled() && !TlsSessionState.n(version) && !isTls13)
            {
                byte[] sentinel = null;
                if (version == 771)
                {
                    sentinel = TlsUtil.Sg;
                }
                else if (version == 770)
                {
                    sentinel = TlsUtil.ST;
                }

                if (sentinel != null)
                {
                    ArrayHelper.d(sentinel, 0, pendingState.g, (pendingState.g.Length - sentinel.Length),
                        sentinel.Length);
                }
            }

            if (isTls13)
            {
                byte[] peerKeyShare = null;
                int selectedGroup = 0;

                if (tls13Groups.Count == 0)
                {
                    SendAlert(2, 40);
                    throw new PgpException(278, "Could not agree on a group");
                }

                // The client's shares are tried in the client's order; the first whose group is in
                // the intersection is used.
                for (int k = 0; k < keyShareData.Count; k++)
                {
                    int shareGroup = (int)keyShareGroups[k];

                    for (int c = 0; c < tls13Groups.Count; c++)
                    {
                        if ((int)tls13Groups[c] == shareGroup)
                        {
                            // we found a match
                            peerKeyShare = (byte[])keyShareData[k];
                            selectedGroup = shareGroup;
                            break;
                        }
                    }

                    if (peerKeyShare != null)
                    {
                        break;
                    }
                }

                Log("Selected Group: " + TlsUtil.x(selectedGroup));

                if (peerKeyShare == null)
                {
                    // hello retry request
                    if (tls13Groups.Count > 0 && !pendingState.hji)
                    {
                        pendingState.hiv = sessionId;
                        pendingState.y.V(suite);
                        pendingState.y.A(compression);
                        pendingState.H();

                        // The transcript so far, the first ClientHello, is replaced by a synthetic
                        // message: type 254, a 3-byte length whose first two bytes are zero, then
                        // the hash. The HelloRetryRequest is appended after it.
                        byte[] helloHash = pendingState.p(handshakeMessages.x());
                        handshakeMessages.oDw();
                        handshakeMessages.z(254);
                        handshakeMessages.L(new byte[2]);
                        handshakeMessages.z(helloHash.Length);
                        handshakeMessages.L(helloHash);

                        SendHelloRetryRequest(pendingState, suite.cd(), (int)tls13Groups[0]);
                        return;
                    }

                    // A missing share after the retry has been used ends the handshake with alert
                    // 50.
                    Fail(50, "Invalid key share for DHE group.");
                }

                TlsKeyExchange keyExchange;
                // Groups 23, 24, 25, 29 and 30 use the elliptic-curve class; every other group
                // takes the finite-field class.
                if (IsSupportedNamedGroup(selectedGroup))
                {
                    keyExchange = TlsKeyExchange.p();
                    TlsEcdhKeyExchange ecdh = (TlsEcdhKeyExchange)keyExchange;

                    ecdh.r(selectedGroup, true);
                    ecdh.k();
                }
                else
                {
                    keyExchange = TlsKeyExchange.O();
                    keyExchange.k(false, selectedGroup, true);
                }

                pendingState.hja = keyExchange;
                DebugDumpBytes("selectedKeyShare", peerKeyShare);
                // The client's public share is given to the key exchange; DeriveHandshakeSecrets
                // takes the shared secret from it.
                pendingState.hja.Zg(peerKeyShare);
            }
            else
            {
                // ECDH negotiation
                if (suite.cI())
                {
                    int curve;
                    // For suites where cY() is true, the curve comes from the certificate's EC
                    // key; otherwise the first common TLS 1.2 curve is used.
                    if (suite.cY())
                    {
                        curve = TlsEcdhKeyExchange.x(((EcSecretKey)CertificateKeys.x(this.certificate)).frf);
                    }
                    else
                    {
                        if (tls12Groups.Count == 0)
                        {
                            SendAlert(2, 40);
                            throw new PgpException(278, "Could not agree on a group");
                        }

                        curve = (int)tls12Groups[0];
                    }

                    Log("Selected Group: " + TlsUtil.x(curve));

                    TlsKeyExchange keyExchange = TlsKeyExchange.p();
                    ((TlsEcdhKeyExchange)keyExchange).r(curve, false);
                    pendingState.hja = keyExchange;
                }
            }

            // A full TLS 1.2 handshake gets a fresh 32-byte session id; a resumed one, or TLS 1.3,
            // echoes the client's.
            if (!isTls13 && cachedSession == null)
            {
                sessionId = NewSessionId();
            }

            pendingState.hiv = sessionId;
            // Both directions get the same suite and compression; H() then refreshes the state
            // from them.
            pendingState.y.V(suite);
            pendingState.y.A(compression);
            pendingState.hjb.V(suite);
            pendingState.hjb.A(compression);
            pendingState.H();

            ContinueServerHandshake(cachedSession);
        }

        /// <summary>
        /// Returns the configured TLS 1.3 scheme codes, in configured order, that the key type of
        /// cert can produce. Key type 1 keeps 0x0804 to 0x0806, type 3 keeps the one ECDSA code for
        /// its curve index, and type 4 keeps 0x0807 or 0x0808. A null certificate or any other type
        /// gives an empty list.
        /// </summary>
        private static EntryList GetUsableSignatureSchemes(TlsCertificate cert, string algorithms)
        {
            string[] names = ByteUtil.x(algorithms, ",", true, false);

            int[] schemes = new int[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                schemes[i] = TlsUtil.c(names[i]);
            }

            EntryList usable = new EntryList();

            int keyType = 0;
            if (cert != null)
            {
                keyType = cert.oPS();
            }

            if (keyType == 1)
            {
                for (int i = 0; i < schemes.Length; i++)
                {
                    int scheme = schemes[i];

                    if (scheme == 0x0804 || scheme == 0x0805 || scheme == 0x0806)
                    {
                        usable.Add(scheme);
                    }
                }
            }
            else if (keyType == 3)
            {
                // Curve index 0, 1 or 2 each allows exactly one code: 0x0403, 0x0503 or 0x0603.
                int curve = ((EcSecretKey)CertificateKeys.x(cert)).frf;

                for (int i = 0; i < schemes.Length; i++)
                {
                    int scheme = schemes[i];

                    if (curve == 0 && scheme == 0x0403)
                    {
                        usable.Add(scheme);
                    }
                    else if (curve == 1 && scheme == 0x0503)
                    {
                        usable.Add(scheme);
                    }
                    else if (curve == 2 && scheme == 0x0603)
                    {
                        usable.Add(scheme);
                    }
                }
            }
            else if (keyType == 4)
            {
                int curve = ((EcSecretKey)CertificateKeys.L(cert)).frf;

                for (int i = 0; i < schemes.Length; i++)
                {
                    int scheme = schemes[i];

                    if (curve == 3 && scheme == 0x0807)
                    {
                        usable.Add(scheme);
                    }
                    else if (curve == 4 && scheme == 0x0808)
                    {
                        usable.Add(scheme);
                    }
                }
            }

            return usable;
        }

        /// <summary>
        /// Builds the HelloRetryRequest as a ServerHello (type 2) whose random is TlsUtil.SH. A
        /// client recognises it by that random. Its extensions hold only the wanted group id and
        /// the chosen version.
        /// </summary>
        private void SendHelloRetryRequest(TlsSessionState state, int suiteId, int groupId)
        {
            TlsBuffer message = null;

            message = NewHandshake(2); // message_type HELLO_RETRY_REQUEST
            message.SH(771);
            message.L(TlsUtil.SH);

            // session-id
            message.z(state.hiv.Length);
            message.L(state.hiv);

            // tls1.2 cipher suite format
            message.SH(suiteId);

            // compression method
            message.z(state.y.d());

            TlsBuffer extensions = new TlsBuffer();

            extensions.SH(51); //EXT_KEY_SHARE
            extensions.SH(2);
            // Only the group id is sent, without a key; the client answers with a share for it.
            extensions.SH(groupId);

            extensions.SH(43);//EXT_SUPPORTED_VERSIONS
            extensions.SH(2);
            extensions.SV(state.hit);

            message.SH(extensions.d());
            message.L(extensions.F());

            SendHandshake(message);
            Log("HelloRetryRequest message sent");

            // Marked on the state so a second ClientHello cannot trigger another retry.
            state.hji = true;
        }

        /// <summary>
        /// Always sends an empty extension list: a 2-byte zero length behind the header.
        /// </summary>
        private void SendEncryptedExtensions(TlsSessionState state)
        {
            TlsBuffer message = NewHandshake(8); // EXT_TYPE_ENCRYPTED_EXTENSIONS

            TlsBuffer extensions = new TlsBuffer();
            message.SH(extensions.d());
            message.L(extensions.F());

            SendHandshake(message);
            Log("Encrypted Extensions message sent");
        }

        /// <summary>
        /// Sends the server's flight after ServerHello. TLS 1.3 sends EncryptedExtensions, an
        /// optional CertificateRequest, Certificate, CertificateVerify and Finished under handshake
        /// keys. TLS 1.2 either resumes with ChangeCipherSpec and Finished, or sends Certificate,
        /// ServerKeyExchange, an optional CertificateRequest and ServerHelloDone in one buffered
        /// write.
        /// </summary>
        private void ContinueServerHandshake(TlsSession cachedSession)
        {
            SendServerHello(pendingState);

            if (isTls13)
            {
                // Handshake keys must exist before EncryptedExtensions, the first message sent
                // encrypted.
                DeriveHandshakeSecrets();

                SendEncryptedExtensions(pendingState);

                // A resumed TLS 1.3 handshake skips certificates; the PSK authenticates both
                // sides.
                if (!sessionResumed)
                {
                    if (requireClientCert && !pendingState.y.o.cR())
                    {
                        SendTls13CertificateRequest();
                    }

                    SendCertificate();
                    SendCertificateVerify();
                }

                SendFinished(pendingState);
                DeriveAppTrafficSecrets(true);

                // Expects the client's Certificate (3) if one was requested, otherwise its
                // Finished (8).
                handshakeState = requireClientCert && !pendingState.y.o.cR() ? 3 : 8;
            }
            else
            {
                handshakeState = 8;
                if (activeState == null)
                {
                    activeState = CreateState();
                }

                if (cachedSession != null)
                {
                    // Resumption reuses the cached master secret, derives keys at once and
                    // finishes first.
                    pendingState.hiw = cachedSession.d();
                    sessionResumed = true;

                    DeriveKeys(pendingState);
                    SendChangeCipherSpec();

                    SendFinished(pendingState);
                }
                else
                {
                    // The whole flight goes out in one Transmit; the finally block sends what was
                    // built even if a step throws.
                    BeginBuffering();

                    try
                    {
                        if (certificate != null && !pendingState.y.o.cR())
                        {
                            SendCertificate();
                        }

                        SendServerKeyExchange();

                        if (requireClientCert && !pendingState.y.o.cR())
                        {
                            SendCertificateRequest();
                        }

                        SendServerHelloDone();
                    }
                    finally
                    {
                        FlushBuffer();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the TLS 1.3 key schedule up to the handshake keys. The chain is: the early secret
        /// from the PSK, or from zeros of hash length; a derived secret; the handshake secret mixed
        /// with the ECDHE or DHE shared secret; the client and server handshake traffic secrets
        /// over the transcript hash; keys, IVs, finished keys and the master secret. It runs after
        /// ServerHello is in the transcript on both sides.
        /// </summary>
        private void DeriveHandshakeSecrets()
        {
            pendingState.T = null;

            // The shared secret must be computed first; oPR() then returns it.
            pendingState.hja.oPY();

            byte[] sharedSecret = pendingState.hja.oPR();
            DebugDumpBytes("dhSecret", sharedSecret);
            pendingState.H();

            TlsCipherSuite suite = pendingState.y.o;
            byte[] zeros = new byte[suite.A()];
            byte[] earlySecret;

            // On resumption the PSK is derived from resumptionSecret with the "resumption" label
            // and resumptionNonce; otherwise a zero array of the hash length stands for it.
            if (sessionResumed)
            {
                pendingState.T = TlsCipherSuite.d(suite.cf(), resumptionSecret, ByteUtil.xx("resumption"),
                    resumptionNonce, suite.A(), TlsUtil.Si);
            }
            else if (pendingState.T == null)
            {
                pendingState.T = zeros;
            }

            DebugDumpBytes("PSK", pendingState.T);

            earlySecret = TlsCipherSuite.H(suite.cf(), zeros, pendingState.T);
            if (keyLogFile.Length > 0)
            {
                WriteKeyLog("CLIENT_EARLY_TRAFFIC_SECRET", pendingState.i, earlySecret);
            }

            DebugDumpBytes("Tls13_EarlySecret", earlySecret);

            // The hash of empty input serves as the context for the derived-secret steps.
            byte[] emptyHash = DigestFactory.c(suite.fz()).ComputeHash(FipsMode.q);
            DebugDumpBytes("h0", emptyHash);

            byte[] derivedSecret = earlySecret;
            derivedSecret = TlsCipherSuite.H(suite.cf(), earlySecret, TlsUtil.P, emptyHash, TlsUtil.Si);
            DebugDumpBytes("preHandshakeSecret", derivedSecret);

            byte[] handshakeSecret = TlsCipherSuite.H(suite.cf(), derivedSecret, sharedSecret);
            DebugDumpBytes("Tls13_HandshakeSecret", handshakeSecret);

            if (this.debugEnabled)
            {
                DebugDumpBytes("h2 bytes:", handshakeMessages.F());
            }

            // Transcript hash through ClientHello and ServerHello; both handshake traffic secrets
            // depend on it.
            byte[] transcriptHash = pendingState.p(handshakeMessages.F());
            DebugDumpBytes("h2", transcriptHash);

            clientHandshakeSecret = TlsCipherSuite.H(suite.cf(), handshakeSecret, TlsUtil.hir, transcriptHash, TlsUtil.Si);
            if (keyLogFile.Length > 0)
            {
                WriteKeyLog("CLIENT_HANDSHAKE_TRAFFIC_SECRET", pendingState.i, clientHandshakeSecret);
            }

            DebugDumpBytes("Tls13_ClientHandshakeTrafficSecret", clientHandshakeSecret);

            serverHandshakeSecret = TlsCipherSuite.H(suite.cf(), handshakeSecret, TlsUtil.b, transcriptHash, TlsUtil.Si);
            if (keyLogFile.Length > 0)
            {
                WriteKeyLog("SERVER_HANDSHAKE_TRAFFIC_SECRET", pendingState.i, serverHandshakeSecret);
            }

            DebugDumpBytes("Tls13_ServerHandshakeTrafficSecret", serverHandshakeSecret);

            byte[] clientKey = TlsCipherSuite.d(suite.cf(), clientHandshakeSecret, ByteUtil.xx("key"),
                FipsMode.q, suite.H(), TlsUtil.Si);
            DebugDumpBytes("Tls13_ClientHandshakeKey", clientKey);

            byte[] clientIv = TlsCipherSuite.d(suite.cf(), clientHandshakeSecret, ByteUtil.xx("iv"),
                FipsMode.q, suite.G(), TlsUtil.Si);
            DebugDumpBytes("Tls13_ClientHandshakeIV", clientIv);

            byte[] serverKey = TlsCipherSuite.d(suite.cf(), serverHandshakeSecret, ByteUtil.xx("key"),
                FipsMode.q, suite.H(), TlsUtil.Si);
            DebugDumpBytes("Tls13_ServerHandshakeKey", serverKey);

            byte[] serverIv = TlsCipherSuite.d(suite.cf(), serverHandshakeSecret, ByteUtil.xx("iv"),
                FipsMode.q, suite.G(), TlsUtil.Si);
            DebugDumpBytes("Tls13_ServerHandshakeIV", serverIv);

            // The master secret comes from the handshake secret through one more derived-secret
            // step mixed with zeros. DeriveAppTrafficSecrets and CompleteHandshake build on it.
            byte[] preMasterSecret = TlsCipherSuite.H(suite.cf(), handshakeSecret, TlsUtil.P, emptyHash, TlsUtil.Si);
            pendingState.hiw = TlsCipherSuite.H(suite.cf(), preMasterSecret, zeros);
            DebugDumpBytes("MasterSecret", pendingState.hiw);

            // Client and server handshake keys and IVs are installed, followed by finished keys
            // and per-direction IVs.
            pendingState.c(clientKey, clientIv);
            pendingState.d(serverKey, serverIv);

            byte[] clientFinishedKey = TlsCipherSuite.d(suite.cf(), clientHandshakeSecret, TlsUtil.hip,
                FipsMode.q, suite.A(), TlsUtil.Si);
            DebugDumpBytes("client_finished_key", clientFinishedKey);
            byte[] serverFinishedKey = TlsCipherSuite.d(suite.cf(), serverHandshakeSecret, TlsUtil.hip,
                FipsMode.q, suite.A(), TlsUtil.Si);

            DebugDumpBytes("server_finished_key", serverFinishedKey);
            pendingState.n(clientFinishedKey, serverFinishedKey);

            pendingState.p(clientIv, serverIv);

            // Both record ciphers are refreshed, so the next record in each direction uses
            // handshake keys.
            pendingState.y.H();
            pendingState.hjb.H();

            // On a first handshake the pending state becomes active at once, which turns on
            // encryption for the following messages.
            if (activeState == null)
            {
                activeState = pendingState;
                return;
            }

            activeState.Q(pendingState);
        }

        /// <summary>
        /// Client side of ServerHello, which may also be a HelloRetryRequest. It checks the
        /// version, reads the random, and for TLS 1.3 checks the version and suite against what was
        /// offered, reads key_share, pre_shared_key and cookie, and derives handshake secrets. For
        /// earlier versions it checks the downgrade marker, reads session id, suite and extensions,
        /// and may resume.
        /// </summary>
        private void ProcessServerHello(TlsBuffer message, int length)
        {
            bool helloRetry = false;

            Log("ServerHello message received");

            // Only valid right after our ClientHello (state 0).
            if (handshakeState != 0)
            {
                UnexpectedMessage("ServerHello");
            }

            short version = message.V();
            if (!IsVersionEnabled(version))
            {
                throw new PgpException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
            }

            length -= 2;
            pendingState.g = message.Sm(32);
            DebugDumpBytes("ServerRandom", pendingState.g);

            // A random equal to TlsUtil.SH marks this ServerHello as a HelloRetryRequest; a second
            // one fails with alert 10.
            if (ByteUtil.Ia(pendingState.g, TlsUtil.SH))
            {
                if (pendingState.hji)
                {
                    Fail(10, "HELLO_RETRY_REQUEST can only be sent once.");
                }

                helloRetry = true;
                pendingState.hji = true;
            }

            length -= 32;

            pendingState.hit = version;
            byte[] sessionId = null;

            // A legacy 771 may hide TLS 1.3; supported_versions is looked up ahead without moving
            // the read position.
            if (version == 771)
            {
                int[] supportedVersion = { version };
                if (FindSupportedVersion(message, supportedVersion))
                {
                    version = (short)(supportedVersion[0] & 65535);
                    pendingState.hit = version;
                }
            }

            isTls13 = TlsSessionState.n(version);
            if (isTls13)
            {
                bool offered = false;

                // The server may only pick a version the client listed; otherwise the handshake
                // fails with alert 70.
                for (int i = 0; i < offeredVersions.Count; i++)
                {
                    if (version == (int)offeredVersions[i])
                    {
                        offered = true;
                        break;
                    }
                }

                if (!offered)
                {
                    Fail(70, "Invalid version.");
                }

                Log(FormatSelectedVersion(version));

                pendingState.hiv = message.Sm(message.G());
                length -= pendingState.hiv.Length + 1;

                short suiteId = message.V();
                length -= 2;

                // the selected cipher suite must be one offered by the client
                bool suiteOffered = false;

                int index = 0;
                // The suite must be one of offeredCipherSuites, or the handshake fails with alert
                // 47.
                while (index < offeredCipherSuites.Length)
                {
                    if (suiteId == offeredCipherSuites[index])
                    {
                        suiteOffered = true;
                        break;
                    }

                    index++;
                }

                if (!suiteOffered)
                {
                    Fail(47, "Cipher suite invalid.");
                }

                Log("Selected cipher suite: " + TlsCipherSuite.d((int)suiteId));
                pendingState.y.H((int)suiteId);
                pendingState.hjb.H((int)suiteId);

                byte compressionMethod = message.G();
                length -= 1;
                pendingState.y.A((int)compressionMethod);
                pendingState.hjb.A((int)compressionMethod);

                // Cleared here and set again only if the server accepts PSK identity 0.
                sessionResumed = false;

                if (length > 0)
                {
                    int extensionsLength = message.V();
                    short groupId = 0;
                    short keyLength = 0;
                    byte[] groupKey = null;

                    while (extensionsLength > 0)
                    {
                        int type = message.V();
                        int size = message.V();

                        switch (type)
                        {
                            case 51:
                                if (helloRetry)
                                {
                                    // EXT_KEY_SHARE message in HELLO_RETRY_REQUEST
                                    bool matched = false;
                                    // In a retry, key_share carries only the group the server
                                    // wants; it must be in the fixed full group list and is stored
                                    // in hjj.
                                    int requestedGroup = message.V();
                                    string[] groupNames = ByteUtil.x("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
                                    for (int g = 0; g < groupNames.Length; g++)
                                    {
                                        if (requestedGroup == TlsUtil.y(groupNames[g]))
                                        {
                                            matched = true;
                                            break;
                                        }
                                    }

                                    if (!matched)
                                    {
                                        Fail(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + requestedGroup);
                                    }

                                    pendingState.hjj = requestedGroup;
                                }
                                else
                                {
                                    // Only one server share is allowed, so an already chosen key
                                    // exchange means a duplicate.
                                    if (pendingState.hja != null)
                                    {
                                        Fail(47, "The server sent more than one server_share entry.");
                                    }

                                    groupId = message.V();
                                    Log("Selected Group: " + TlsUtil.x(groupId));

                                    keyLength = message.V();

                                    groupKey = message.Sm(keyLength);
                                    DebugDumpBytes("group_key", groupKey);

                                    // The server's group must match one of the shares this client
                                    // sent; that share object completes the exchange.
                                    for (int g = 0; g < keyShares.Count; g++)
                                    {
                                        TlsKeyExchange share = (TlsKeyExchange)keyShares[g];
                                        if (share.k() == groupId)
                                        {
                                            pendingState.hja = share;
                                            break;
                                        }
                                    }

                                    if (pendingState.hja == null)
                                    {
                                        Fail(47, "No matching group found.");
                                    }
                                }
                                break;
                            case 41:
                                // pre_shared_key extension
                                int selectedIdentity = message.V();
                                // The client offers a single identity, so index 0 is the only
                                // acceptable answer.
                                if (selectedIdentity == 0)
                                {
                                    sessionResumed = true;
                                }
                                else
                                {
                                    Fail(47, "Invalid EXT_PRE_SHARED_KEY.");
                                }
                                break;
                            case 44:
                                // cookie extension
                                pendingState.q = message.Sm(message.V());
                                break;
                            default:
                                message.Sm(size);
                                break;
                        }

                        // Every branch consumes exactly size bytes, so subtracting 4 + size keeps
                        // the loop aligned with the next extension.
                        extensionsLength -= 4 + size;
                    }

                    if (!helloRetry)
                    {
                        DebugDumpBytes("group_key", groupKey);
                        // Feeding the server share completes the shared secret, and
                        // DeriveHandshakeSecrets then switches to handshake keys.
                        pendingState.hja.Zg(groupKey);

                        DeriveHandshakeSecrets();
                    }
                }

                if (helloRetry)
                {
                    // The retried ClientHello is sent without a session id, and H() refreshes the
                    // state for the second hello.
                    pendingState.hiv = null;
                    pendingState.H(); // a second ClientHello follows, the digest must be updated

                    // insert the message_hash instead of the first ClientHello
                    byte[] messages = handshakeMessages.x();
                    // Everything before the HelloRetryRequest's own bytes counts as the first
                    // ClientHello. It is hashed and replaced by the synthetic message_hash, with
                    // the retry bytes kept after it.
                    int helloLength = messages.Length - (message.d() - 4 - 1);
                    byte[] helloHash = pendingState.p(handshakeMessages.n(0, helloLength));

                    handshakeMessages.oDw();
                    handshakeMessages.z(254);
                    handshakeMessages.L(new byte[2]);
                    handshakeMessages.z(helloHash.Length);
                    handshakeMessages.L(helloHash);
                    handshakeMessages.H(messages, helloLength, messages.Length - helloLength);

                    SendClientHello();
                }
                else
                {
                    // State 30 waits for EncryptedExtensions, which ProcessEncryptedExtensions
                    // turns into 8 or 31.
                    handshakeState = 30; // wait encrypted_extensions
                }
            }
            else
            {
                // A TLS 1.3-capable client rejects an older version if the server random ends with
                // the downgrade marker that ProcessClientHello writes.
                if (IsTls13Enabled())
                {
                    byte[] sentinel = null;
                    string attackMessage = "";

                    if (version == 771)
                    {
                        sentinel = TlsUtil.Sg;
                        attackMessage = "tls 1.2 downgrade attack detected.";
                    }
                    else
                    {
                        sentinel = TlsUtil.ST;
                        attackMessage = "tls 1.1 downgrade attack detected.";
                    }

                    if (sentinel != null)
                    {
                        int sentinelStart = pendingState.g.Length - sentinel.Length;
                        int i = sentinel.Length - 1;
                        // Compared from the last byte backwards; i ends below zero only when every
                        // marker byte matched.
                        while (i >= 0)
                        {
                            if (sentinel[i] != pendingState.g[sentinelStart + i])
                            {
                                break;
                            }

                            i--;
                        }

                        if (i < 0)
                        {
                            Fail(47, attackMessage);
                        }
                    }
                }

                sessionId = message.Sm(message.G());
                length -= sessionId.Length + 1;

                int suite = message.V() & 65535;
                byte compressionMethod = message.G();
                length -= 3;

                pendingState.hiv = sessionId;
                pendingState.y.H(suite);
                pendingState.y.A((int)compressionMethod);
                pendingState.hjb.H(suite);
                pendingState.hjb.A((int)compressionMethod);
                pendingState.H();

                // Bytes left after compression mean an extension block follows.
                if (length > 0)
                {
                    int extensionsLength = message.V();
                    ProcessServerExtensions(message, extensionsLength);
                }

                Log(FormatSelectedVersion(pendingState.hit));
                Log("Selected " + pendingState.y.o + " cipher suite");

                // State 1 waits for Certificate, ServerKeyExchange, CertificateRequest or
                // ServerHelloDone.
                handshakeState = 1;
                sessionResumed = false;

                if (session != null && sessionId.Length > 0)
                {
                    // When the stored session recognises the echoed id, the old master secret is
                    // reused: keys are derived now and state 8 waits for the server's Finished.
                    if (session.I(sessionId))
                    {
                        handshakeState = 8;
                        DeriveKeys(pendingState);

                        if (keyLogFile.Length > 0 && pendingState.hit != 772)
                        {
                            WriteKeyLog("CLIENT_RANDOM", pendingState.i, pendingState.hiw);
                        }

                        if (activeState == null)
                        {
                            activeState = pendingState;
                        }
                        else
                        {
                            activeState.Q(pendingState);
                        }

                        sessionResumed = true;
                        Log("Resuming previous SSL session.");
                    }
                }
            }
        }

        /// <summary>
        /// Reads TLS 1.2 ServerHello extensions: ALPN stores the chosen name,
        /// extended_master_secret is honoured when options.grq allows it, and others are skipped by
        /// size.
        /// </summary>
        private void ProcessServerExtensions(TlsBuffer message, int length)
        {
            while (length > 0)
            {
                int type = message.V();
                int size = message.V();

                switch (type)
                {
                    case 16:
                        // alpn extension
                        int alpnLength = message.V();

                        while (alpnLength > 0)
                        {
                            int nameLength = message.G();

                            if (negotiatedAlpn.Length > 0)
                            {
                                negotiatedAlpn += ",";
                            }

                            // The name the server selected is stored in negotiatedAlpn.
                            negotiatedAlpn = ByteUtil.qs(message.Sm(nameLength));

                            alpnLength -= nameLength + 1;
                        }
                        break;
                    case 23:
                        // extended_master_secret
                        if (this.options.grq)
                        {
                            extendedMasterSecret = true;
                        }
                        break;
                    default:
                        message.Sm(size);
                        break;
                }

                length -= 4 + size;
            }
        }

        /// <summary>
        /// Looks ahead in a ServerHello for supported_versions and returns its value through
        /// version[0]. The finally block restores the read position, so the caller goes on parsing
        /// from the session id; a parse error returns false.
        /// </summary>
        private bool FindSupportedVersion(TlsBuffer message, int[] version)
        {
            int start = message.L();

            try
            {
                message.Sm(message.G()); // session id
                message.V(); // cipher suites
                message.G(); // compression method

                if (message.u() > 2)
                {
                    int extensionsLength = message.V();
                    int end = extensionsLength + message.L();

                    while (message.L() < end)
                    {
                        int type = message.V();
                        int size = message.V();

                        if (type == 43)
                        {
                            version[0] = message.V();
                            return true;
                        }

                        message.Sm(size);
                    }
                }

                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
                message.n(start);
            }
        }

        /// <summary>
        /// Reads the peer's certificate list, keeps the first entry as the peer certificate hix,
        /// and validates the chain, which may abort with alert 46. For suites whose z() is 13 or 14
        /// the key exchange is built from the certificate's EC key.
        /// </summary>
        private void ProcessCertificate(TlsBuffer message, int length)
        {
            Log("Certificate message received");

            if (isTls13)
            {
                // TLS 1.3 accepts it after EncryptedExtensions (31) or after a CertificateRequest
                // (3).
                if (handshakeState != 3 && handshakeState != 31)
                {
                    UnexpectedMessage("Certificate");
                }
            }
            else
            {
                // TLS 1.2: the client expects it in state 1 and the server in state 3, after
                // sending CertificateRequest.
                if ((isClient && handshakeState != 1) || (!isClient && handshakeState != 3))
                {
                    UnexpectedMessage("Certificate");
                }
            }

            int read = 0;

            if (isTls13)
            {
                //ignore context
                int contextLength = message.G();
                read++;
                message.Sm(contextLength);
                read += contextLength;
            }

            EntryList certificates = new EntryList();
            int listLength = message.I();
            read += 3;

            int listRead = 0;
            while (listRead < listLength)
            {
                int certLength = message.I();
                listRead += 3;

                // Empty entries add only their 3-byte length and are not kept.
                if (certLength > 0)
                {
                    byte[] certBytes = message.Sm(certLength);
                    certificates.Add(certBytes);

                    listRead += certLength;

                    // In TLS 1.3 each certificate carries its own extension block, which must
                    // parse to exactly its declared length.
                    if (isTls13)
                    {
                        int extensionsLength = message.V();
                        listRead += 2;

                        if (extensionsLength > 0)
                        {
                            EntryList extensionTypes = new EntryList();
                            EntryList extensionData = new EntryList();
                            int extensionsRead = ReadItemList(message, 2, 2, 2, extensionTypes, extensionData);
                            listRead += extensionsRead;

                            if (extensionsLength != extensionsRead)
                            {
                                Fail(50, "Invalid contentLen");
                            }
                        }
                    }

                    if (IsFirstCertificateOnly())
                    {
                        break;
                    }
                }
            }

            if (certificates.Count > 0)
            {
                pendingState.hix = new TlsCertificate((byte[])certificates[0]);
            }

            // A server that requires a client certificate fails when none was sent.
            if (pendingState.hix == null && !isClient && requireClientCert)
            {
                throw new PgpException(276, "Client did not send any certificates and SSLAuthenticateClients is true");
            }

            ValidateCertificate(pendingState.hix, certificates);

            if (pendingState.y.o.z() == 13 || pendingState.y.o.z() == 14)
            {
                TlsKeyExchange keyExchange = TlsKeyExchange.p();
                TlsEcdhKeyExchange ecdh = (TlsEcdhKeyExchange)keyExchange;
                EcSecretKey peerKey = (EcSecretKey)CertificateKeys.x(pendingState.hix);
                ecdh.W(peerKey);
                pendingState.hja = keyExchange;
            }

            // The server, and a TLS 1.3 client, expect CertificateVerify next (4); a TLS 1.2
            // client stays in state 1 for ServerKeyExchange.
            if (!isClient || isTls13)
            {
                handshakeState = 4;
            }

            remoteSignatureScheme = pendingState.hix.oPR();
        }

        /// <summary>
        /// Checks the peer's signature over the transcript up to this message, which
        /// ProcessHandshakeMessage records only afterwards. Failure throws code 276; success moves
        /// to state 8 for Finished.
        /// </summary>
        private void ProcessCertificateVerify(TlsBuffer message, int length)
        {
            Log("CertificateVerify message received");

            if (handshakeState != 4)
            {
                UnexpectedMessage("CertificateVerify");
            }

            // Digitally-signed struct:
            //    SignatureAndHashAlgorithm algorithm;
            //    opaque                    signature<0..2 ^ 16 - 1>;
            string hashName = "";
            // Versions that send a scheme field (p() or I()) put it first: TLS 1.3 keeps the code,
            // earlier versions map its high byte to a hash name.
            if (pendingState.p() || pendingState.I())
            {
                int scheme = message.V();

                if (pendingState.I())
                {
                    pendingState.hjf = scheme;
                }
                else
                {
                    hashName = HashNameFromCode(scheme);
                }

                if (this.debugEnabled)
                {
                    DebugLog("CertificateVerify SignatureScheme:" + TlsUtil.n(scheme));
                }
            }

            byte[] signature = message.Sm(message.V());
            DebugDumpBytes("signature", signature);

            byte[] messages = GetHandshakeMessages();
            DebugDumpBytes("data for h2 : hsMessages", messages);

            bool isRsa = pendingState.hix.oPS() == 1;

            if (hashName.Length == 0)
            {
                // Without a scheme field, the hash comes from the key: the MD5 and SHA-1 pair for
                // RSA, SHA-1 otherwise. An RSA key with hiy 1 or 2 gets SHA256 or SHA384.
                hashName = isRsa ? "MD5SHA1" : "SHA1";

                if (isRsa && pendingState.hiy == 1)
                {
                    hashName = "SHA256";
                }

                if (isRsa && pendingState.hiy == 2)
                {
                    hashName = "SHA384";
                }
            }

            byte[] toVerify = null;
            if (pendingState.c())
            {
                toVerify = ComputeSsl3Hash(null, pendingState.hiw, messages);
            }
            else
            {
                if (pendingState.I())
                {
                    hashName = TlsUtil.F(pendingState.hjf);
                    // TLS 1.3 builds the signed content through pendingState.I with false for the
                    // peer side.
                    toVerify = pendingState.I(messages, false);
                }
                else
                {
                    toVerify = DigestFactory.A(hashName).ComputeHash(messages);
                }

                DebugDumpBytes("toVerify", toVerify);
            }

            bool verified = pendingState.d(toVerify, signature, hashName);

            if (!verified)
            {
                Log("Could not validate client certificate verify message");
                throw new PgpException(276, "Could not verify certificate verify signature");
            }

            remoteSignatureScheme = FormatSignatureScheme(pendingState.hix, hashName, false);

            handshakeState = 8;
        }

        /// <summary>
        /// Chooses the parser for ServerKeyExchange from the suite's key exchange code z(). Codes
        /// 13 and 14 take the key from the certificate and may not send this message.
        /// </summary>
        private void ProcessServerKeyExchange(TlsBuffer message, int length)
        {
            Log("ServerKeyExchange message received");

            if (handshakeState != 1)
            {
                UnexpectedMessage("ServerKeyExchange");
            }

            switch (pendingState.y.o.z())
            {
                case 1:
                case 2:
                    ProcessServerRsaKeyExchange(message, length);
                    return;
                case 11:
                case 12:
                case 15:
                    ProcessServerEcdhKeyExchange(message, length);
                    return;
                case 13:
                case 14:
                    UnexpectedMessage("ServerKeyExchange");
                    return;
                default:
                    ProcessServerDhKeyExchange(message, length);
                    return;
            }
        }

        /// <summary>
        /// Client side of a TLS 1.3 CertificateRequest. It keeps the request context, chooses the
        /// first scheme the server lists that the local key supports, and sets S so a certificate
        /// and CertificateVerify are sent before our Finished.
        /// </summary>
        private void ProcessTls13CertificateRequest(TlsBuffer message, int length)
        {
            Log("CertificateRequest message received");

            if (handshakeState != 31)
            {
                UnexpectedMessage("CertificateRequest");
            }

            byte contextLength = message.G();
            length -= 1;
            pendingState.hjg = message.Sm(contextLength);
            length -= contextLength;
            TlsBuffer extensions = new TlsBuffer();

            int extensionsLength = message.V();
            length -= 2;
            // The extension block is copied into its own buffer and parsed there; length tracks
            // the bytes left in the message.
            extensions.d(message.Sm(extensionsLength));

            if (length < extensionsLength)
            {
                Fail(40, "Failed to parse the extensions of CertificateRequest.");
            }
            else
            {
                bool certSchemeSelected = false;

                while (length > 0)
                {
                    int type = extensions.V();
                    length -= 2;

                    int size = extensions.V();
                    length = length - 2 - size;

                    if (size > extensions.u())
                    {
                        Fail(40, "Invalid extension: bad length.");
                        return;
                    }

                    switch (type)
                    {
                        case 13:
                        case 50:
                            // signature_algorithms or signature_algorithms_cert

                            EntryList peerSchemes = new EntryList();
                            ReadIntList(extensions, 2, 2, peerSchemes);

                            EntryList usableSchemes = GetUsableSignatureSchemes(this.certificate, tls13SignatureAlgorithms);
                            if (usableSchemes.Count == 0)
                            {
                                Fail(40, "Invalid signature schemes: " + tls13SignatureAlgorithms);
                            }

                            int selected = 0;
                            for (int p = 0; p < peerSchemes.Count; p++)
                            {
                                int scheme = (int)peerSchemes[p];

                                for (int u = 0; u < usableSchemes.Count; u++)
                                {
                                    if (scheme == (int)usableSchemes[u])
                                    {
                                        selected = scheme;
                                        break;
                                    }
                                }

                                if (selected > 0)
                                {
                                    break;
                                }
                            }

                            if (selected == 0)
                            {
                                Fail(109, "No matching signature scheme.");
                            }

                            // A scheme from signature_algorithms_cert (50) always wins; one from
                            // signature_algorithms (13) is used only if none came from 50,
                            // whichever order they arrive in.
                            if (type == 50)
                            {
                                if (this.debugEnabled)
                                {
                                    DebugLog("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG_CERT):" + TlsUtil.n(selected));
                                }

                                certSchemeSelected = true;
                                pendingState.hjh = selected;
                            }
                            else if (!certSchemeSelected)
                            {
                                if (this.debugEnabled)
                                {
                                    DebugLog("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG):" + TlsUtil.n(selected));
                                }

                                pendingState.hjh = selected;
                            }
                            break;
                        default:
                            extensions.F(size);
                            Log("Unknown extention \"" + type + "\" in the CertificateRequest, ignore it.");
                            break;
                    }
                }

                handshakeState = 3;

                pendingState.S = true;
            }
        }

        /// <summary>
        /// TLS 1.2 CertificateRequest: certificate types and CA names are read past but not used.
        /// Only S is set, so ProcessServerHelloDone sends our certificate and CertificateVerify.
        /// </summary>
        private void ProcessCertificateRequest(TlsBuffer message, int length)
        {
            Log("CertificateRequest message received");

            if (handshakeState != 1)
            {
                UnexpectedMessage("CertificateRequest");
            }

            int typeCount = message.G() & 65535;
            int[] certificateTypes = new int[typeCount];

            int index = 0;
            while (index < typeCount)
            {
                certificateTypes[index] = message.G();
                index++;
            }

            int authoritiesLength = message.V();
            message.Sm(authoritiesLength);

            pendingState.S = true;
        }

        /// <summary>
        /// Reads a named-curve ECDHE ServerKeyExchange, checks its signature unless the suite's
        /// cR() is true, and stores the key exchange. Only curve type 3 is accepted.
        /// </summary>
        private void ProcessServerEcdhKeyExchange(TlsBuffer message, int length)
        {
            TlsKeyExchange keyExchange = TlsKeyExchange.p();
            int start = message.L();

            byte curveType = message.G();
            if (curveType == 3)
            {
                // named curve
                int curve = message.V() & 65535;
                Log("Selected Group: " + TlsUtil.x(curve));

                byte[] publicKey = message.Sm(message.G() & 255);

                TlsEcdhKeyExchange ecdh = (TlsEcdhKeyExchange)keyExchange;
                ecdh.r(curve, false);
                ecdh.Zg(publicKey);
            }
            else
            {
                throw new PgpException("Unsupported curve type: " + curveType);
            }

            int end = message.L();
            int paramsLength = end - start;
            // The signed parameters span from the curve type through the public key, cut out
            // before the signature fields are read.
            byte[] serverParams = message.n(start, paramsLength);

            if (!pendingState.y.o.cR())
            {
                bool pss = false;
                string hashName = pendingState.y.o.cn() ? "MD5SHA1" : "SHA1";
                if (pendingState.p())
                {
                    // Two bytes: hash and signature. Hash codes 1 to 6 map to MD5 through SHA512;
                    // otherwise the pair is read as a whole scheme, so 08 04 gives SHA256 with
                    // PSS.
                    int hash = message.G();
                    int scheme = (hash << 8) | message.G();

                    if (hash == 1)
                    {
                        hashName = "MD5";
                    }
                    else if (hash == 2)
                    {
                        hashName = "SHA1";
                    }
                    else if (hash == 3)
                    {
                        hashName = "SHA224";
                    }
                    else if (hash == 4)
                    {
                        hashName = "SHA256";
                    }
                    else if (hash == 5)
                    {
                        hashName = "SHA384";
                    }
                    else if (hash == 6)
                    {
                        hashName = "SHA512";
                    }
                    else if (scheme == 0x0804 || scheme == 0x0809)
                    {
                        hashName = "SHA256";
                        pss = true;
                    }
                    else if (scheme == 0x0805 || scheme == 0x080A)
                    {
                        hashName = "SHA384";
                        pss = true;
                    }
                    else if (scheme == 0x0806 || scheme == 0x080B)
                    {
                        hashName = "SHA512";
                        pss = true;
                    }
                    else
                    {
                        Log("onServerECDHKeyExchange: Unknown hash algorithm value 0x" + ByteUtil.xK(scheme));
                    }
                }

                VerifyKeyExchangeSignature(serverParams, message, hashName, pss);
                remoteSignatureScheme = FormatSignatureScheme(pendingState.hix, hashName, pss);
            }

            pendingState.hja = keyExchange;
        }

        /// <summary>
        /// Reads a finite-field ServerKeyExchange (prime, generator, server public value), refuses
        /// primes under 1024 bits unless weak keys are allowed, and checks the signature the same
        /// way as the ECDH case.
        /// </summary>
        private void ProcessServerDhKeyExchange(TlsBuffer message, int length)
        {
            TlsKeyExchange keyExchange = TlsKeyExchange.c();
            int start = message.L();

            keyExchange.d(message.Sm(message.V()));
            keyExchange.c(message.Sm(message.V()));
            keyExchange.Zg(message.Sm(message.V()));

            // The length of keyExchange.L() in bytes times 8 is taken as the bit size; 127 bytes
            // gives 1016 bits and is refused with alert 47.
            if (!allowWeakKeys && keyExchange.L().Length * 8 < 1024)
            {
                SendAlert(2, 47);
                throw new PgpException(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
            }

            int end = message.L();

            int paramsLength = end - start;
            byte[] serverParams = message.n(start, paramsLength);

            if (!pendingState.y.o.cR())
            {
                bool pss = false;
                string hashName = pendingState.y.o.cn() ? "MD5SHA1" : "SHA1";
                if (pendingState.p())
                {
                    int scheme = message.V();

                    if (pendingState.y.o.cn())
                    {
                        hashName = "SHA256";
                        if (pendingState.hiy == 2)
                        {
                            hashName = "SHA384";
                        }
                    }

                    // The whole 2-byte code decides the hash here: 0x0201 SHA1, 0x0401 SHA256,
                    // 0x0601 SHA512, and the 08xx codes select PSS.
                    if (scheme == 0x201)
                    {
                        hashName = "SHA1";
                    }
                    else if (scheme == 0x401)
                    {
                        hashName = "SHA256";
                    }
                    else if (scheme == 0x601)
                    {
                        hashName = "SHA512";
                    }
                    else if (scheme == 0x0804 || scheme == 0x0809)
                    {
                        hashName = "SHA256";
                        pss = true;
                    }
                    else if (scheme == 0x0805 || scheme == 0x080A)
                    {
                        hashName = "SHA384";
                        pss = true;
                    }
                    else if (scheme == 0x0806 || scheme == 0x080B)
                    {
                        hashName = "SHA512";
                        pss = true;
                    }
                    else
                    {
                        Log("onServerDHKeyExchange: Unknown hash algorithm value 0x" + ByteUtil.xK(scheme));
                    }
                }

                VerifyKeyExchangeSignature(serverParams, message, hashName, pss);
                remoteSignatureScheme = FormatSignatureScheme(pendingState.hix, hashName, pss);
            }

            pendingState.hja = keyExchange;
        }

        /// <summary>
        /// Reads an ephemeral RSA ServerKeyExchange (modulus and exponent), always checks the
        /// signature, then stores the key for encrypting the pre-master secret.
        /// </summary>
        private void ProcessServerRsaKeyExchange(TlsBuffer message, int length)
        {
            System.Security.Cryptography.RSAParameters rsaParameters = default;
            int start = message.L();

            rsaParameters.Modulus = message.Sm(message.V());
            rsaParameters.Exponent = message.Sm(message.V());

            int end = message.L();
            byte[] serverParams = message.n(start, end - start);

            bool pss = false;
            string hashName;
            if (pendingState.y.o.cn())
                hashName = "MD5SHA1";
            else
                hashName = "SHA1";

            if (pendingState.p())
            {
                int scheme = message.V();

                if (pendingState.y.o.cn())
                {
                    hashName = "SHA256";
                    if (pendingState.hiy == 2)
                    {
                        hashName = "SHA384";
                    }
                }

                if (scheme == 0x201)
                {
                    hashName = "SHA1";
                }
                else if (scheme == 0x401)
                {
                    hashName = "SHA256";
                }
                else if (scheme == 0x601)
                {
                    hashName = "SHA512";
                }
                else if (scheme == 0x0804 || scheme == 0x0809)
                {
                    hashName = "SHA256";
                    pss = true;
                }
                else if (scheme == 0x0805 || scheme == 0x080A)
                {
                    hashName = "SHA384";
                    pss = true;
                }
                else if (scheme == 0x0806 || scheme == 0x080B)
                {
                    hashName = "SHA512";
                    pss = true;
                }
                else
                {
                    Log("onServerRSAKeyExchange: Unknown hash algorithm value 0x" + ByteUtil.xK(scheme));
                }
            }

            VerifyKeyExchangeSignature(serverParams, message, hashName, pss);

            pendingState.d(rsaParameters);

            remoteSignatureScheme = FormatSignatureScheme(pendingState.hix, hashName, pss);
        }

        /// <summary>
        /// Sends the client's whole flight in one buffered write: Certificate if asked,
        /// ClientKeyExchange, CertificateVerify if asked, ChangeCipherSpec and Finished. State 8
        /// then waits for the server's Finished.
        /// </summary>
        private void ProcessServerHelloDone(int length)
        {
            Log("ServerHelloDone message received");

            handshakeState = 8;

            BeginBuffering();

            try
            {
                if (pendingState.S)
                {
                    SendCertificate();
                }

                SendClientKeyExchange();

                if (pendingState.S)
                {
                    SendCertificateVerify();
                }

                SendChangeCipherSpec();
                // The state passed here already has its keys: SendClientKeyExchange derived them,
                // and SendChangeCipherSpec switched the write side to them.
                SendFinished(pendingState);
            }
            finally
            {
                FlushBuffer();
            }
        }

        private void ProcessFinished(TlsBuffer message, int length)
        {
            // QUIC has no ChangeCipherSpec record, so the read side switches here, just before
            // Finished is checked.
            if (isQuic)
            {
                SwitchReadContext();
            }

            if (handshakeState != 8)
            {
                UnexpectedMessage("Finished");
            }

            byte[] theirVerify = message.Sm(length);
            DebugDumpBytes("theirVerify", theirVerify);

            // I(false) gives the label of the peer's side, so this value is what the peer should
            // have sent.
            byte[] label = activeState.I(false); // label of the peer's side
            DebugDumpBytes("label", label);

            byte[] ourVerify = ComputeVerifyData(activeState, label, false);
            DebugDumpBytes("ourVerify", ourVerify);

            // The peer's verify data must equal the value computed over the transcript before this
            // Finished; a mismatch fails with alert 40.
            if (!ByteUtil.Ia(ourVerify, theirVerify))
            {
                SendAlert(2, 40);
                throw new PgpException(286, "Could not verify the Finished message received");
            }

            // The received value is kept for renegotiation_info on a later handshake.
            if (IsClient())
            {
                serverVerifyData = theirVerify;
            }
            else
            {
                clientVerifyData = theirVerify;
            }

            Log("Finished message received and verified successfully");
        }

        /// <summary>
        /// Dispatches ClientKeyExchange by suite. State 4 is allowed because a client certificate
        /// leaves the state at 4 and its CertificateVerify comes after this message.
        /// </summary>
        private void ProcessClientKeyExchange(TlsBuffer message, int length)
        {
            if (handshakeState != 8 && handshakeState != 4)
            {
                UnexpectedMessage("ClientKeyExchange");
            }

            switch (pendingState.y.o.z())
            {
                case 1:
                case 2:
                    ProcessClientRsaKeyExchange(message, length);
                    return;
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    ProcessClientEcdhKeyExchange(message);
                    break;
                default:
                    ProcessClientDhKeyExchange(message, length);
                    break;
            }
        }

        /// <summary>
        /// Decrypts the RSA-encrypted pre-master secret. On any failure, or when the first two
        /// bytes differ from the client's hello version, a random 48-byte secret is used instead.
        /// The mismatch then shows up only as a Finished failure, like any other wrong secret.
        /// </summary>
        private void ProcessClientRsaKeyExchange(TlsBuffer message, int length)
        {
            Log("ClientKeyExchange message with rsa encrypted pre-master-secret received");

            int encryptedLength = length;
            // When d() is true, a 2-byte length comes before the encrypted block; otherwise the
            // whole body is the block.
            if (pendingState.d())
            {
                encryptedLength = message.V();
            }

            byte[] encrypted = message.Sm(encryptedLength);
            byte[] preMasterSecret = null;
            try
            {
                preMasterSecret = pendingState.A(encrypted);
            }
            catch (System.Exception)
            {
            }

            short major = (byte)(pendingState.hiu >> 8);
            short minor = (byte)(pendingState.hiu & 0xFF);

            if (preMasterSecret == null || preMasterSecret[0] != major || preMasterSecret[1] != minor)
            {
                preMasterSecret = DigestFactory.V(48);
                Log("Failed to decrypt Client RSA pre-master-secret, generating new random one");
            }

            GenerateMasterSecret(preMasterSecret);
            // The pre-master secret is zeroed once the master secret exists.
            Clear(preMasterSecret);
        }

        private void ProcessClientDhKeyExchange(TlsBuffer message, int length)
        {
            Log("ClientKeyExchange with client's diffie-hellman public key received");

            byte[] publicKey = message.Sm(message.V());
            byte[] sharedSecret;

            // An empty client value would mean a fixed key in its certificate, which is rejected
            // either way.
            if (publicKey.Length > 0)
            {
                pendingState.hja.Zg(publicKey);
            }
            else if (pendingState.hix == null)
            {
                throw new PgpException(276, "Client has no certificate and didn't provide DH keys");
            }
            else
            {
                // We have no client public key
                throw new PgpException(278, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
            }

            sharedSecret = pendingState.hja.oPq();

            GenerateMasterSecret(TlsSessionState.H(sharedSecret));
            Clear(sharedSecret);
        }

        private void ProcessClientEcdhKeyExchange(TlsBuffer message)
        {
            Log("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received");

            // The EC point has a 1-byte length, so a key longer than 255 bytes cannot be read.
            int keyLength = message.G() & 255;

            byte[] publicKey = message.Sm(keyLength);
            if (publicKey.Length > 0)
            {
                pendingState.hja.Zg(publicKey);
            }
            else if (pendingState.hix == null)
            {
                throw new PgpException(276, "Client has no certificate and didn't provide ECDH keys");
            }
            else
            {
                // We have no client public key
                throw new PgpException(278, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
            }

            // For z() codes 14 and 13, the server's private key comes from its certificate instead
            // of an ephemeral key.
            if (pendingState.y.o.z() == 14 || pendingState.y.o.z() == 13)
            {
                EcSecretKey privateKey = (EcSecretKey)CertificateKeys.x(this.certificate);
                ((TlsEcdhKeyExchange)pendingState.hja).k(privateKey);
            }

            byte[] sharedSecret = pendingState.hja.oPq();
            GenerateMasterSecret(sharedSecret);
            Clear(sharedSecret);
        }

        /// <summary>
        /// Finishes a handshake. It logs and records the negotiated parameters, derives the TLS 1.3
        /// resumption master secret, drops the transcript, moves to state 10 and releases waiters,
        /// unless this was a renegotiation or a resumption was required and did not happen.
        /// </summary>
        private void CompleteHandshake()
        {
            // Print the negotiated SSL parameters
            string summary = "Negotiated SSL parameters:";

            summary += " Protocol: ";
            string protocol = "";

            short version = activeState.hit;
            switch (version)
            {
                case 0x0300:
                    protocol = "SSL3";
                    break;
                case 0x0301:
                    protocol = "TLS1";
                    break;
                case 0x0302:
                    protocol = "TLS1.1";
                    break;
                case 0x0303:
                    protocol = "TLS1.2";
                    break;
                case 0x0304:
                    protocol = "TLS1.3";
                    break;
                default:
                    protocol = "";
                    break;
            }

            summary += protocol;

            TlsCipherSuite suite = activeState.y.o;
            // H() is the key length in bytes, so 16 prints as strength 128.
            summary += " Cipher: " + suite.I() + " Cipher strength: " + suite.H() * 8;
            if (!suite.fA())
            {
                summary += " Hash: " + suite.fz();
                summary += " Hash Strength: " + ByteUtil.IC(suite.A(), 4);
            }

            string keyExchange = "";
            if (isTls13)
            {
                keyExchange = TlsUtil.x(activeState.hja.k());
            }
            else
            {
                keyExchange = suite.fc();
            }

            summary += " Key exchange: " + keyExchange + " Key exchange strength: " + activeState.x();

            if (isTls13)
            {
                summary += " Local Signature scheme: " + (activeState.hjh == 0 ? "None" : TlsUtil.n(activeState.hjh));
                summary += " Remote Signature scheme: " + (activeState.hjf == 0 ? "None" : TlsUtil.n(activeState.hjf));
            }
            else
            {
                summary += " Local Signature scheme: " + (localSignatureScheme.Length == 0 ? "None" : localSignatureScheme);
                summary += " Remote Signature scheme: " + (remoteSignatureScheme.Length == 0 ? "None" : remoteSignatureScheme);
            }

            DictionaryUtil.A(negotiatedParams, "SSLNegotiatedVersion", protocol);
            DictionaryUtil.A(negotiatedParams, "SSLNegotiatedCipher", suite.I());
            DictionaryUtil.A(negotiatedParams, "SSLNegotiatedCipherSuite", suite.cc());
            DictionaryUtil.A(negotiatedParams, "SSLNegotiatedKeySize", "" + (suite.H() * 8));
            DictionaryUtil.A(negotiatedParams, "SSLNegotiatedKeyExchange", keyExchange);
            DictionaryUtil.A(negotiatedParams, "SSLNegotiatedKeyExchangeSize", "" + activeState.x());

            if (isTls13)
            {
                try
                {
                    byte[] transcriptHash;
                    // The transcript still includes the client's Finished here, so the resumption
                    // master secret hjc covers the whole handshake, as both sides need.
                    transcriptHash = activeState.p(handshakeMessages.F());
                    activeState.hjc = TlsCipherSuite.H(activeState.y.o.cf(), activeState.hiw,
                        TlsUtil.SS, transcriptHash, TlsUtil.Si);
                }
                catch (System.Exception ex)
                {
                    throw new PgpException(ex);
                }

                // A client without a session gets an empty one here, so a later NewSessionTicket
                // has somewhere to go.
                if (session == null)
                {
                    session = new TlsSession(FipsMode.q, FipsMode.q);
                }
            }

            Log(summary);
            // Dropping the transcript means later handshake messages must not touch
            // handshakeMessages until a new hello creates it.
            handshakeMessages = null;
            handshakeState = 10;
            // The retry flag is cleared so a later renegotiation may retry again.
            activeState.hji = false;

            // When options.L demands resumption, a full handshake reports error 293 instead of
            // success.
            if (options.L)
            {
                if (!sessionResumed)
                {
                    NotifyHandshakeComplete(new PgpException(293, "TLS session is not resumed"));
                    return;
                }
            }

            // A renegotiation finishes quietly: no completion notice, since the connection never
            // stopped being usable.
            if (renegotiating)
            {
                renegotiating = false;

                Log("Rehandshake done");
                return;
            }

            NotifyHandshakeComplete(null);
        }

        /// <summary>
        /// Sends fatal alert 10 and throws code 276 with the message name; state checks call it as
        /// their last step.
        /// </summary>
        private void UnexpectedMessage(string messageName)
        {
            SendAlert(2, 10);

            Log("Unexpected " + messageName + " message received from peer. Aborting.");

            throw new PgpException(276, messageName);
        }

        private void StartClientHandshake()
        {
            // The two-byte-header hello is used only when mask 48 is on and TLS 1.3 is off.
            if (IsSsl3Enabled() && !IsTls13Enabled())
            {
                SendSsl2ClientHello();
            }
            else
            {
                SendClientHello();
            }
        }

        /// <summary>
        /// Sends a ClientHello in the two-byte-header format. The list of 3-byte suite codes, the
        /// session id and a 16-byte challenge follow three 2-byte lengths. The challenge is the
        /// last 16 bytes of the client random, whose first 16 bytes are zeroed, so later
        /// derivations see the challenge padded with zeros in front.
        /// </summary>
        private void SendSsl2ClientHello()
        {
            handshakeState = 0;
            partialHandshake = null;

            handshakeMessages = new TlsBuffer();
            pendingState = CreateState();

            TlsBuffer message = new TlsBuffer();
            // A 2-byte placeholder for the record header, filled at the end once the length is
            // known.
            message.SH(0);
            message.Sd(1);

            pendingState.hiu = GetMaxVersion();
            message.SV(pendingState.hiu);
            Log(FormatEnabledVersions());

            int[] suites = TlsCipherSuite.d(cipherSuites, (int)pendingState.hiu, allowWeakKeys, protocolFlags, FipsMode.eqy);

            byte[] sessionId = pendingState.hiv;
            if (sessionId == null)
            {
                sessionId = FipsMode.q;
            }

            message.SH(suites.Length * 3);
            message.SH(sessionId.Length);
            message.SH(16);

            for (int i = 0; i < suites.Length; i++)
            {
                message.SA(suites[i]);
            }

            Log(FormatCipherSuites(suites));

            message.L(sessionId);

            for (int i = 0; i < 16; i++)
            {
                pendingState.i[i] = 0;
            }

            message.H(pendingState.i, 16, 16);

            int recordLength = message.d() - 2;
            // The body length gets the top bit set to mark the two-byte header: a 40-byte body
            // gives 0x8028.
            recordLength = (recordLength & 32767) | 32768;
            message.V(0, recordLength);
            // The transcript starts after the 2-byte header.
            handshakeMessages.H(message.x(), 2, message.d() - 2);

            Transmit(message);
            Log("ClientHello (SSL2) message sent");
        }

        /// <summary>
        /// Builds and sends a ClientHello. A retry after HelloRetryRequest keeps the transcript and
        /// pending state; otherwise both start afresh. The list of offered suites is recomputed, a
        /// PSK binder is prepared when a TLS 1.3 ticket can be used, and state 0 waits for
        /// ServerHello.
        /// </summary>
        private void SendClientHello()
        {
            handshakeState = 0;
            partialHandshake = null;

            // Reuse happens only for a TLS 1.3 retry: a transcript exists and the pending state is
            // absent or marked as retried.
            if (!(handshakeMessages != null && IsTls13Enabled() && (pendingState == null || pendingState.hji)))
            {
                handshakeMessages = new TlsBuffer();
                pendingState = CreateState();
            }

            // GetMaxVersion is capped at 771, so TLS 1.3 is announced only in supported_versions.
            pendingState.hiu = GetMaxVersion();
            if (!isTls13 && !pendingState.hji)
            {
                pendingState.hit = pendingState.hiu;
            }

            // With TLS 1.3 enabled the suites are chosen for 772, so TLS 1.3 suites are included.
            offeredCipherSuites = TlsCipherSuite.d(cipherSuites, IsTls13Enabled() ? 772 : pendingState.hiu,
                allowWeakKeys, protocolFlags, FipsMode.eqy);

            Log(FormatEnabledVersions());
            Log(FormatCipherSuites(offeredCipherSuites));

            // Cleared so BuildClientExtensions makes new shares. PreparePskBinder builds the hello
            // once, and the real build below then reuses the same shares, so the binder covers the
            // key shares actually sent.
            offeredGroupIds.Clear();
            keyShares.Clear();
            if (IsTls13Enabled() && CanResume() && session.Q().Length > 0 && session.W())
            {
                PreparePskBinder();
            }

            TlsBuffer message = BuildClientHello();
            if (this.debugEnabled)
            {
                DebugDumpBytes("ClientHello", message.F());
            }

            SendHandshake(message);
            Log("ClientHello message sent");
        }

        /// <summary>
        /// ClientHello body: legacy version, random, session id, 2-byte suite codes, a compression
        /// list holding only method 0, then the extension block from BuildClientExtensions.
        /// </summary>
        private TlsBuffer BuildClientHello()
        {
            TlsBuffer message = NewHandshake(1);
            message.SV(pendingState.hiu);
            message.L(pendingState.i);

            // session-id
            if (pendingState.hiv != null)
            {
                message.z(pendingState.hiv.Length);
                message.L(pendingState.hiv);
            }
            else
            {
                message.z(0);
            }

            // tls1.2 cipher suite format
            message.SH(offeredCipherSuites.Length * 2);
            for (int i = 0; i < offeredCipherSuites.Length; i++)
            {
                message.SH(offeredCipherSuites[i]);
            }

            // start the compression method
            message.z(1);
            message.z(0);
            // end the compression method

            TlsBuffer extensions = BuildClientExtensions();

            // The extension length is always written, even when it is 0.
            message.SH(extensions.d());
            if (extensions.d() > 0)
            {
                message.L(extensions.F());
            }

            TlsBuffer result = message;
            return result;
        }

        /// <summary>
        /// Writes an extension as type, total length (data plus prefix), an inner length of 1 or 2
        /// bytes, and the data. Three versions (6 bytes) with a 1-byte prefix give type 43, total
        /// length 7, inner length 6.
        /// </summary>
        private void WriteExtension(TlsBuffer output, int type, byte[] data, int lengthSize)
        {
            output.SH(type);

            // extension data length
            output.SH(data.Length + lengthSize);

            if (lengthSize == 1)
            {
                output.z(data.Length);
            }
            else
            {
                output.SH(data.Length);
            }

            output.L(data);
        }

        /// <summary>
        /// Builds the ClientHello extensions. TLS 1.3 adds supported_versions, supported_groups,
        /// key_share, cookie and psk modes. Then come server_name; either TLS 1.3
        /// signature_algorithms or the TLS 1.2 EC groups, point formats and signature algorithms;
        /// ALPN, extended_master_secret, renegotiation_info, QUIC parameters and extra bytes; and
        /// last a pre_shared_key or session_ticket extension.
        /// </summary>
        private TlsBuffer BuildClientExtensions()
        {
            TlsBuffer extensions = new TlsBuffer();
            if (IsTls13Enabled())
            {
                // supported_versions extension
                TlsBuffer versions = new TlsBuffer();
                offeredVersions.Clear();

                // 772 goes first so the server sees the highest version first; lower versions
                // follow only when their bits are set.
                versions.SH(772);
                offeredVersions.Add(772);

                if (IsTls12Enabled())
                {
                    // support tls1.2
                    versions.SH(771);
                    offeredVersions.Add(771);
                }

                if (IsTlsV11Enabled())
                {
                    // support tls1.1
                    versions.SH(770);
                    offeredVersions.Add(770);
                }

                if (IsTls11Enabled())
                {
                    // support tls1.0
                    versions.SH(769);
                    offeredVersions.Add(769);
                }

                if (IsSsl3Enabled())
                {
                    // support ssl 3.0
                    versions.SH(768);
                    offeredVersions.Add(768);
                }

                WriteExtension(extensions, 43, versions.F(), 1);

                // generate key_share extension
                if (keyShares.Count == 0 || offeredGroupIds.Count == 0)
                {
                    string[] groupNames = ByteUtil.x(tls13SupportedGroups, ",", true, false);
                    for (int i = 0; i < groupNames.Length; i++)
                    {
                        string groupName = groupNames[i];
                        if (FipsMode.eqy && !"ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192".Contains(groupName))
                        {
                            continue;
                        }

                        int groupId = TlsUtil.y(groupName);
                        offeredGroupIds.Add(groupId);

                        // Membership is tested with string Contains on tls13KeyShareGroups, so a
                        // name that occurs inside that string counts as listed.
                        bool sendShare = tls13KeyShareGroups.Contains(groupName);

                        // On a retry only the group the server named gets a share, and the loop
                        // stops after creating it.
                        if (pendingState.hji)
                        {
                            sendShare = groupId == pendingState.hjj;
                        }

                        if (sendShare)
                        {
                            TlsKeyExchange share;
                            if (IsSupportedNamedGroup(groupId))
                            {
                                share = TlsKeyExchange.p();
                                TlsEcdhKeyExchange ecdh = (TlsEcdhKeyExchange)share;

                                ecdh.r(groupId, true);
                                ecdh.k();
                            }
                            else
                            {
                                // finite field dhe group
                                share = TlsKeyExchange.c();
                                share.k(false, groupId, true);
                            }

                            keyShares.Add(share);

                            if (pendingState.hji)
                            {
                                break;
                            }
                        }
                    }
                }

                TlsBuffer groupList = new TlsBuffer();
                TlsBuffer shareList = new TlsBuffer();

                for (int i = 0; i < offeredGroupIds.Count; i++)
                {
                    groupList.SH((int)offeredGroupIds[i]);
                }

                for (int i = 0; i < keyShares.Count; i++)
                {
                    TlsKeyExchange share = (TlsKeyExchange)keyShares[i];
                    // Each share entry is group id, 2-byte key length and public key.
                    shareList.SH(share.k());

                    byte[] publicKey = share.oPa();
                    shareList.SH(publicKey.Length);
                    shareList.L(publicKey);

                    DebugDumpBytes("send keyshare pbk", publicKey);
                }

                WriteExtension(extensions, 10, groupList.F(), 2);
                WriteExtension(extensions, 51, shareList.F(), 2);

                // The server's cookie, if any, is echoed only on a retry.
                if (IsTls13Enabled() && pendingState.hji && pendingState.q != null)
                {
                    WriteExtension(extensions, 44, pendingState.q, 2);
                }

                // only support PSK_DHE_KE:
                groupList = new TlsBuffer();
                groupList.z(1);
                WriteExtension(extensions, 45, groupList.F(), 1);
            }

            // The name is written only when IsIpAddress returns true, which it does for a
            // non-empty hostName that does not parse as an IP address.
            if (IsIpAddress(hostName))
            {
                byte[] hostBytes = ByteUtil.xO(hostName);

                extensions.SH(0);
                // Extension length is the name plus 5 (list length 2, name type 1, name length 2),
                // and the list length is the name plus 3.
                extensions.SH(hostBytes.Length + 1 + 2 + 2);
                extensions.SH(hostBytes.Length + 1 + 2);

                extensions.z(0);
                extensions.SH(hostBytes.Length);
                extensions.L(hostBytes);
            }

            // add the signature_algorithms info.
            if (IsTls13Enabled())
            {
                //signature_algorithms extension
                TlsBuffer schemes = new TlsBuffer();
                string[] schemeNames = ByteUtil.x(tls13SignatureAlgorithms, ",", true, false);
                for (int i = 0; i < schemeNames.Length; i++)
                {
                    schemes.SH(TlsUtil.c(schemeNames[i]));
                }

                WriteExtension(extensions, 13, schemes.F(), 2);
            }
            else
            {
                // EC groups and point formats are sent only when the offered suites include EC
                // ones (TlsCipherSuite.SV).
                bool hasEcSuites = TlsCipherSuite.SV(offeredCipherSuites);

                if (hasEcSuites)
                {
                    //supported_groups extension
                    TlsBuffer curves = new TlsBuffer();
                    string[] curveNames = ByteUtil.x(ecCurves, ",", true, false);
                    for (int i = 0; i < curveNames.Length; i++)
                    {
                        int curveId = TlsUtil.y(curveNames[i]);
                        curves.SH(curveId);
                    }

                    WriteExtension(extensions, 10, curves.F(), 2);

                    // The groups buffer is cleared and reused for the point formats from
                    // ClientCipherIds.
                    curves.oDw();
                    for (int i = 0; i < ClientCipherIds.Length; i++)
                    {
                        curves.z(ClientCipherIds[i]);
                    }

                    WriteExtension(extensions, 11, curves.F(), 1);
                }

                // use signature_algorithms instead of signature_algorithms_cert
                if (IsTls12Enabled() && !ByteUtil.xb(tls12SignatureAlgorithms))
                {
                    // Unknown pairs are dropped by ParseSignatureAlgorithms; if none remain, no
                    // extension is sent.
                    byte[] algorithms = ParseSignatureAlgorithms(tls12SignatureAlgorithms);

                    if (algorithms.Length > 0)
                    {
                        extensions.SH(13);
                        extensions.SH(algorithms.Length + 2);
                        extensions.SH(algorithms.Length);
                        extensions.L(algorithms);
                    }
                }
            }

            // alpn extension
            if (!ByteUtil.xb(alpnProtocols))
            {
                string[] protocols = ByteUtil.Ig(alpnProtocols, ",");
                if (protocols.Length > 0)
                {
                    TlsBuffer protocolList = new TlsBuffer();

                    for (int i = 0; i < protocols.Length; i++)
                    {
                        // Names longer than 255 characters cannot fit a 1-byte length and are
                        // skipped; the rest keep their order.
                        if (protocols[i].Length > 255)
                        {
                            continue;
                        }

                        protocolList.Sd((byte)(protocols[i].Length & 0xFF));
                        protocolList.L(ByteUtil.xx(protocols[i]));
                    }

                    byte[] protocolBytes = protocolList.F();

                    extensions.SH(16);
                    extensions.SH(protocolBytes.Length + 2);
                    extensions.SH(protocolBytes.Length);
                    extensions.L(protocolBytes);
                }
            }

            if (options.grq)
            {
                // extended_master_secret, type 0x0017, with zero length.
                extensions.L(new byte[] { 0x00, 0x17, 0x00, 0x00 });
            }

            if (secureRenegotiation && !IsTls13Enabled())
            {
                // Empty on a first handshake; on a renegotiation it carries the earlier client
                // verify data.
                WriteExtension(extensions, 0xff01, clientVerifyData, 1);
            }

            if (isQuic && quicTransportParams != null)
            {
                extensions.SH(57); // EXT_TYPE_QUIC_TRANSPORT_PARAMETERS
                extensions.SH(quicTransportParams.Length);
                extensions.L(quicTransportParams);
            }

            if (extraExtensions != null && extraExtensions.Length > 0)
            {
                extensions.L(extraExtensions);
            }

            // The ticket extension comes last. ComputePskBinder cuts a fixed 3 + hash-length bytes
            // off the end of the hello, which is only right when the binder is the final field.
            if (CanResume() && session.Q().Length > 0)
            {
                if (session.W())
                {
                    byte[] ticket = session.Q();
                    TlsBuffer psk = new TlsBuffer();

                    // The identity list length is 2 + ticket + 4: the ticket's own length field,
                    // the ticket and the 4-byte age.
                    psk.SH(2 + ticket.Length + 4);
                    psk.SH(ticket.Length);
                    psk.L(ticket);
                    psk.Sn(pskTicketAge);

                    // The binder list length is 1 + binder: one length byte and the binder.
                    psk.SH(1 + pskBinder.Length);
                    psk.z(pskBinder.Length);
                    psk.L(pskBinder);

                    // pre_shared_key extension
                    extensions.SH(41);
                    extensions.SH(psk.d());
                    extensions.L(psk.F());
                }
                else
                {
                    // For a TLS 1.2 ticket, session_ticket (35) carries it as is.
                    extensions.SH(35);
                    extensions.SH(session.Q().Length);
                    extensions.L(session.Q());
                }
            }
            else
            {
                // Empty session_ticket extension
                extensions.L(new byte[] { 0x00, 0x23, 0x00, 0x00 });
            }

            TlsBuffer result = extensions;
            return result;
        }

        /// <summary>
        /// Builds ServerHello. TLS 1.3 carries legacy version 771, key_share, supported_versions
        /// and the accepted PSK index. Earlier versions carry point formats for EC suites,
        /// renegotiation_info and extended_master_secret. An empty extension block is left out
        /// entirely.
        /// </summary>
        private void SendServerHello(TlsSessionState state)
        {
            bool tls13 = TlsSessionState.n(state.hit);
            TlsBuffer message = NewHandshake(2);
            if (tls13)
            {
                message.SH(771);
            }
            else
            {
                message.SV(state.hit);
            }

            // state.g holds the server random, possibly ending with the downgrade marker written
            // in ProcessClientHello.
            message.L(state.g);

            // session-id
            message.z(state.hiv.Length);
            message.L(state.hiv);

            // prepare cipher suite
            int suiteId = state.y.o.cd();

            // tls1.2 cipher suite format
            message.SH(suiteId);

            // add the extension part:
            TlsBuffer extensions = new TlsBuffer();

            if (isTls13)
            {
                message.z(state.y.d());

                // The supported_version should be in the SERVER_HELLO message too
                extensions.SH(51); //EXT_KEY_SHARE
                TlsBuffer data = new TlsBuffer();

                data.SH(state.hja.k());
                byte[] publicKey = state.hja.oPa();

                data.SH(publicKey.Length);
                data.L(publicKey);

                extensions.SH(data.d()); //EXT_TYPE_KEY_SHARE len
                extensions.L(data.F()); //EXT_TYPE_KEY_SHARE data

                data.oDw();
                // data is reused for supported_versions, holding only the chosen version.
                data.SV(state.hit);

                extensions.SH(43);//EXT_SUPPORTED_VERSIONS
                extensions.SH(data.d());
                extensions.L(data.F());

                if (selectedPskIndex >= 0)
                {
                    extensions.SH(41); //pre_shared_key
                    extensions.SH(2);
                    extensions.SH(selectedPskIndex);
                }
            }
            else
            {
                message.z(state.y.d());

                if (TlsCipherSuite.SH(suiteId))
                {
                    // EXT_SUPPORTED_POINT_FORMATS (EC req.)
                    TlsBuffer data = new TlsBuffer();

                    for (int i = 0; i < ClientCipherIds.Length; i++)
                    {
                        data.z(ClientCipherIds[i]);
                    }

                    WriteExtension(extensions, 11, data.F(), 1);
                }

                if (secureRenegotiation)
                {
                    // An initial handshake answers with empty data; a renegotiation answers with
                    // client verify data followed by server verify data.
                    if (clientVerifyData.Length == 0)
                    {
                        WriteExtension(extensions, 0xff01, FipsMode.q, 1);
                    }
                    else
                    {
                        WriteExtension(extensions, 0xff01, ByteUtil.MI(clientVerifyData, serverVerifyData), 1);
                    }
                }

                if (extendedMasterSecret)
                {
                    extensions.L(new byte[] { 0x00, 0x17, 0x00, 0x00 });
                }
            }

            int extensionsLength = extensions.d();
            if (extensionsLength > 0)
            {
                message.SH(extensionsLength);
                message.L(extensions.F());
            }

            SendHandshake(message);

            if (this.debugEnabled)
            {
                DebugDumpBytes("ServerHello", message.F());
            }

            Log("ServerHello message sent");
        }

        private void SendServerHelloDone()
        {
            TlsBuffer message = NewHandshake(14);

            SendHandshake(message);
            Log("ServerHelloDone message sent");
        }

        /// <summary>
        /// TLS 1.2 CertificateRequest: types rsa_sign and dss_sign, signature algorithms where p()
        /// is true, and CA names from CaList. The message is kept within 16384 bytes. State 3 then
        /// waits for the client's Certificate.
        /// </summary>
        private void SendCertificateRequest()
        {
            TlsBuffer message = NewHandshake(13);

            message.z(2);
            message.z(1); // rsa_sign
            message.z(2); // dss_sign

            if (pendingState.p())
            {
                byte[] algorithms = ParseSignatureAlgorithms("sha256-rsa,sha1-dsa");

                message.SH(algorithms.Length);
                message.L(algorithms);
            }

            CaList caList = new CaList();
            EntryList authorities = caList.c();

            // The position of a 2-byte placeholder is saved and patched with the real CA list
            // length once it is known.
            int lengthPosition = message.L();
            message.SH(0);

            int authoritiesLength = 0;
            int index = 0;
            while (index < authorities.Count)
            {
                byte[] authority = (byte[])authorities[index];

                // A CA name that would push the message past 16384 bytes stops the list; earlier
                // names stay.
                if (message.L() + authority.Length + 2 > 16384)
                {
                    Log("CA certificates list exceeds 16K. The list will be truncated.");
                    break;
                }

                message.SH(authority.Length);
                message.L(authority);

                authoritiesLength += authority.Length + 2;
                index++;
            }

            message.V(lengthPosition, authoritiesLength);

            SendHandshake(message);
            handshakeState = 3;

            Log("CertificateRequest message sent");
        }

        /// <summary>
        /// TLS 1.3 CertificateRequest: the request context and one signature_algorithms extension
        /// with the configured schemes. The expected next state is set by the caller.
        /// </summary>
        private void SendTls13CertificateRequest()
        {
            TlsBuffer message = NewHandshake(13);

            int contextLength = (pendingState.hjg != null) ? pendingState.hjg.Length : 0;
            message.z(contextLength);

            if (contextLength > 0)
            {
                message.L(pendingState.hjg);
            }

            TlsBuffer extensions = new TlsBuffer();
            extensions.SH(13);//signature_algorithms extension
            string[] schemeNames = ByteUtil.x(tls13SignatureAlgorithms, ",", true, false);
            // Extension length is 2 bytes per scheme plus the 2-byte list length; three schemes
            // give 8 and an inner length of 6.
            extensions.SH(schemeNames.Length * 2 + 2);
            extensions.SH(schemeNames.Length * 2);

            for (int i = 0; i < schemeNames.Length; i++)
            {
                extensions.SH(TlsUtil.c(schemeNames[i]));
            }

            message.SH(extensions.d());
            message.L(extensions.F());

            SendHandshake(message);
            Log("CertificateRequest message sent");
        }

        /// <summary>
        /// Sends ChangeCipherSpec (one byte, value 1), records the session and switches the write
        /// side to the pending keys. Every record sent after this is encrypted.
        /// </summary>
        private void SendChangeCipherSpec()
        {
            TlsBuffer message = new TlsBuffer();
            message.z(1);

            SendRecord((byte)20, pendingState.hit, message);

            if (isClient)
            {
                // The client replaces its session with the current id and master secret, so the
                // next handshake can resume it.
                session = new TlsSession(pendingState.hiv, pendingState.hiw);
                session.c(hostName);
            }
            else
            {
                CacheSession(new TlsSession(pendingState.hiv, pendingState.hiw));
            }

            // The server, or a client with no active state, makes the whole pending state active;
            // otherwise only the write cipher is moved over.
            if (!isClient || activeState == null)
            {
                activeState = pendingState;
            }

            activeState.hjb = pendingState.hjb;
            activeState.hjb.H();
            Log("ChangeCipherSpec message sent. Switching write context");
        }

        /// <summary>
        /// Sends Finished over the transcript so far and keeps the verify data for
        /// renegotiation_info.
        /// </summary>
        private void SendFinished(TlsSessionState state)
        {
            // I(true) gives this side's label, the one the peer checks in ProcessFinished.
            byte[] label = state.I(true);

            TlsBuffer message = NewHandshake(20);
            if (IsClient())
            {
                clientVerifyData = ComputeVerifyData(state, label, true);
                message.L(clientVerifyData);
            }
            else
            {
                serverVerifyData = ComputeVerifyData(state, label, true);
                message.L(serverVerifyData);
            }

            SendHandshake(message);
            Log("Finished message sent");
        }

        /// <summary>
        /// Switches both directions to the TLS 1.3 application keys. The suite is reselected to
        /// reset the ciphers, then the client key and IV (E, hjd) and server key and IV (hje, K)
        /// are installed. DeriveAppTrafficSecrets stored these on activeState; on a first handshake
        /// activeState and pendingState are the same object.
        /// </summary>
        private void ActivateAppTrafficKeys(TlsSessionState state)
        {
            state.y.H(state.y.o.cd());
            state.hjb.H(state.hjb.o.cd());

            // derive the key.
            state.c(state.E, state.hjd);
            state.d(state.hje, state.K);

            // verifier data.
            state.p(state.hjd, state.K);

            // hmac and encryption key.
            state.y.H();
            state.hjb.H();
        }

        /// <summary>
        /// Alerts go through SendRecord, so they are encrypted once write protection is on.
        /// pendingState's version is preferred while it exists.
        /// </summary>
        private void SendAlert(int level, int description)
        {
            TlsBuffer alert = new TlsBuffer(2);
            alert.z(level);
            alert.z(description);

            short version = (pendingState != null) ? pendingState.hit : activeState.hit;
            SendRecord((byte)21, version, alert);
        }

        private byte[] GetHandshakeMessages()
        {
            byte[] messages = handshakeMessages.F();
            return messages;
        }

        /// <summary>
        /// Sends our certificate chain, or an empty list when there is no certificate. If the chain
        /// cannot be built, the failure is reported and the single certificate is sent. In TLS 1.3
        /// the request context comes first and each entry gets an empty extension block.
        /// </summary>
        private void SendCertificate()
        {
            TlsBuffer message = NewHandshake(11);

            if (isTls13)
            {
                if (pendingState.hjg == null)
                {
                    message.z(0);
                }
                else
                {
                    message.z(pendingState.hjg.Length); // length is just 1 byte
                    message.L(pendingState.hjg);
                }
            }

            if (certificate == null)
            {
                // An empty list is a 3-byte zero length; the peer then decides whether that is
                // allowed.
                message.SA(0);

                if (pendingState.his && pendingState.S)
                {
                    Log("Client certificate is not specified.");
                }
            }
            else
            {
                TlsBuffer certificateList = new TlsBuffer();

                TlsCertificate[] chain = null;
                try
                {
                    // certificate.u builds the chain from certificateChainStore; a PgpException is
                    // reported through ReportError and does not end the handshake.
                    chain = certificate.u(certificateChainStore);
                }
                catch (PgpException)
                {
                    ReportError(279, "Could not get certificate chain for our certificate");

                    TlsCertificate[] single = { certificate };
                    chain = single;
                }

                // add all certificates of the chain but the root
                for (int i = 0; chain != null && i < chain.Length; i++)
                {
                    if (i == chain.Length - 1 && i > 0)
                    {
                        // And not the root...
                        break;
                    }

                    byte[] encoded = chain[i].ooa();
                    if (encoded != null && encoded.Length > 0)
                    {
                        certificateList.SA(encoded.Length);
                        certificateList.L(encoded);

                        if (isTls13)
                        {
                            // empty certificate extensions
                            int extensionsLength = 0;
                            certificateList.SH(extensionsLength);
                        }
                    }
                }

                // The list length is written in 3 bytes, then the list itself.
                message.SA(certificateList.d());
                message.H(certificateList.x(), 0, certificateList.d());

                localSignatureScheme = certificate.oPR();
            }

            SendHandshake(message);
            if (certificate != null)
            {
                Log("Certificate sent to peer");
            }
        }

        /// <summary>
        /// Chooses the ServerKeyExchange by the suite's key exchange code. Code 2 sends one only
        /// when L() asks for an ephemeral RSA key, codes 5 to 10 send Diffie-Hellman, 11, 12 and 15
        /// send ECDH, and all others send nothing.
        /// </summary>
        private void SendServerKeyExchange()
        {
            // Get the key exchange algorithm used.
            int algorithm = pendingState.y.o.z();
            switch (algorithm)
            {
                case 2: // RSA
                    if (pendingState.L())
                    {
                        SendRsaKeyExchange();
                    }
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    SendDhKeyExchange();
                    break;
                case 11:
                case 12:
                case 15:
                    SendEcdhKeyExchange();
                    return;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sends a fresh RSA key (modulus and exponent) signed over the two randoms and the
        /// parameters. The key is kept so the client's encrypted pre-master secret can be decrypted
        /// with it.
        /// </summary>
        private void SendRsaKeyExchange()
        {
            // Generate and send a server key exchange message with an
            // ephemeral RSA key pair.

            System.Security.Cryptography.RSAParameters rsaParameters = TlsSessionState.G();
            byte[] modulus = TlsSessionState.H(rsaParameters.Modulus);
            byte[] exponent = TlsSessionState.H(rsaParameters.Exponent);

            pendingState.d(rsaParameters);

            TlsBuffer parameters = new TlsBuffer(modulus.Length + exponent.Length + 4);
            parameters.SH(modulus.Length);
            parameters.L(modulus);
            parameters.SH(exponent.Length);
            parameters.L(exponent);
            byte[] parameterBytes = parameters.F();

            TlsBuffer message = NewHandshake(12); // server_key_exchange
            message.L(parameterBytes);

            bool isRsa = pendingState.y.o.cn();
            string hashName = isRsa ? "MD5SHA1" : "SHA1";

            // Where p() is true, a hash-signature pair is written before the signature: sha1, or
            // sha256 or sha384 for RSA when hiy is 1 or 2.
            if (pendingState.p())
            {
                // For TLS 1.2, this structure specifies the algorithm used
                // to generate signature:
                string algorithm = "sha1";

                if (isRsa)
                {
                    if (pendingState.hiy == 1)
                    {
                        algorithm = "sha256";
                        hashName = "SHA256";
                    }
                    if (pendingState.hiy == 2)
                    {
                        algorithm = "sha384";
                        hashName = "SHA384";
                    }
                }

                message.L(ParseSignatureAlgorithms(algorithm + (isRsa ? "-rsa" : "-dsa")));
            }

            byte[] signature = SignKeyExchange(parameterBytes, hashName);

            message.SH(signature.Length);
            message.L(signature);

            SendHandshake(message);
            Log("ServerKeyExchange message with ephemeral RSA keys sent");

            localSignatureScheme = FormatSignatureScheme(pendingState.t, hashName, false);
        }

        /// <summary>
        /// Sends fresh Diffie-Hellman parameters (prime, generator, public value), signed unless
        /// the suite's cR() is true. The key exchange is kept for the client's reply.
        /// </summary>
        private void SendDhKeyExchange()
        {
            // Generate and send a server key exchange message with ephemeral
            // Diffie-Hellman keys.
            TlsKeyExchange keyExchange = TlsKeyExchange.O();

            keyExchange.k(pendingState.y.o.cp(), dhKeySize, false);
            byte[] prime = TlsSessionState.H(keyExchange.L());
            byte[] generator = keyExchange.W();
            byte[] publicKey = TlsSessionState.H(keyExchange.oPN());

            TlsBuffer parameters = new TlsBuffer(prime.Length + generator.Length + publicKey.Length + 6);
            parameters.SH(prime.Length);
            parameters.L(prime);
            parameters.SH(generator.Length);
            parameters.L(generator);
            parameters.SH(publicKey.Length);
            parameters.L(publicKey);
            byte[] parameterBytes = parameters.F();

            TlsBuffer message = NewHandshake(12); // server_key_exchange
            message.L(parameterBytes);

            if (!pendingState.y.o.cR())
            {
                bool isRsa = pendingState.y.o.cn();
                string hashName = isRsa ? "MD5SHA1" : "SHA1";

                if (pendingState.p())
                {
                    string algorithm = "sha1";

                    if (isRsa)
                    {
                        if (pendingState.hiy == 1)
                        {
                            algorithm = "sha256";
                            hashName = "SHA256";
                        }
                        if (pendingState.hiy == 2)
                        {
                            algorithm = "sha384";
                            hashName = "SHA384";
                        }
                    }

                    message.L(ParseSignatureAlgorithms(algorithm + (isRsa ? "-rsa" : "-dsa")));
                }

                byte[] signature = SignKeyExchange(parameterBytes, hashName);
                message.SH(signature.Length);
                message.L(signature);

                localSignatureScheme = FormatSignatureScheme(pendingState.t, hashName, false);
            }

            pendingState.hja = keyExchange;
            SendHandshake(message);
            Log("ServerKeyExchange message with Diffie-Hellman keys sent");
        }

        /// <summary>
        /// Sends the ECDH parameters for the curve chosen in ProcessClientHello: curve type 3,
        /// 2-byte curve id, 1-byte point length and the point, signed unless the suite's cR() is
        /// true.
        /// </summary>
        private void SendEcdhKeyExchange()
        {
            TlsEcdhKeyExchange ecdh = (TlsEcdhKeyExchange)pendingState.hja;

            ecdh.k();
            byte[] publicKey = ecdh.oPN();

            TlsBuffer parameters = new TlsBuffer();
            parameters.z(3); // named curve
            parameters.SH(ecdh.W()); // named curve id
            parameters.z(publicKey.Length); // ECCpublic length
            parameters.L(publicKey); // ECCpublic
            byte[] parameterBytes = parameters.F();

            TlsBuffer message = NewHandshake(12); // server_key_exchange
            message.L(parameterBytes);

            if (!pendingState.y.o.cR())
            {
                string hashName = "MD5SHA1";
                if (pendingState.p())
                {
                    int hashId;
                    string algorithm;

                    // hiy 1 or 2 selects hash code 4 (sha256) or 5 (sha384); anything else falls
                    // back to code 2 (sha1).
                    if (pendingState.hiy == 1)
                    {
                        hashId = 4;
                        algorithm = "sha256";
                    }
                    else if (pendingState.hiy == 2)
                    {
                        hashId = 5;
                        algorithm = "sha384";
                    }
                    else
                    {
                        hashId = 2;
                        algorithm = "sha1";
                    }
                    hashName = algorithm;

                    int signatureId;
                    // Signature code 3 for suites with key exchange code 11, otherwise 1.
                    if (pendingState.y.o.z() == 11)
                    {
                        signatureId = 3;
                    }
                    else
                    {
                        signatureId = 1;
                    }

                    message.z(hashId); // hash
                    message.z(signatureId); // signing id
                }

                byte[] signature = SignKeyExchange(parameterBytes, hashName);

                message.SH(signature.Length);
                message.L(signature);
                localSignatureScheme = FormatSignatureScheme(pendingState.t, hashName, false);
            }

            SendHandshake(message);
            Log("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent");
        }

        /// <summary>
        /// Sends the ClientKeyExchange for the suite's key exchange, then derives both directions'
        /// record keys from the new master secret.
        /// </summary>
        private void SendClientKeyExchange()
        {
            switch (pendingState.hjb.o.z())
            {
                case 1:
                case 2:
                    SendClientRsaKeyExchange();
                    break;
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    SendClientEcdhKeyExchange();
                    break;
                default:
                    SendClientDhKeyExchange();
                    break;
            }

            DeriveKeys(pendingState);
        }

        private void SendClientRsaKeyExchange()
        {
            byte[] preMasterSecret = DigestFactory.V(48);

            // The first two bytes carry the client's hello version, which the server checks after
            // decrypting.
            preMasterSecret[0] = (byte)(pendingState.hiu >> 8);
            preMasterSecret[1] = (byte)(pendingState.hiu & 0xff);

            TlsBuffer message = NewHandshake(16); // client_key_exchange
            // pendingState.Q encrypts the secret into the message.
            pendingState.Q(preMasterSecret, message);
            SendHandshake(message);

            Log("ClientKeyExchange message with encrypted pre-master-secret sent");

            GenerateMasterSecret(preMasterSecret);
            Clear(preMasterSecret);
        }

        private void SendClientEcdhKeyExchange()
        {
            pendingState.hja.x();
            byte[] publicKey = pendingState.hja.oPN();

            int keyLength = publicKey.Length;
            TlsBuffer message = NewHandshake(16); // client_key_exchange
            message.z(keyLength);
            message.L(publicKey);
            SendHandshake(message);

            Log("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent");

            byte[] sharedSecret = pendingState.hja.oPq();
            GenerateMasterSecret(sharedSecret);
            Clear(sharedSecret);
        }

        private void SendClientDhKeyExchange()
        {
            pendingState.hja.x();
            byte[] publicKey = pendingState.hja.oPa();

            TlsBuffer message = NewHandshake(16); // client_key_exchange
            // An odd-length public value drops its first byte before sending; a 257-byte value
            // goes out as 256 bytes.
            if ((publicKey.Length & 1) != 0)
            {
                message.SH(publicKey.Length - 1);
                message.H(publicKey, 1, publicKey.Length - 1);
            }
            else
            {
                message.SH(publicKey.Length);
                message.L(publicKey);
            }
            SendHandshake(message);

            Log("ClientKeyExchange message with Diffie-Hellman public key sent");

            byte[] sharedSecret = pendingState.hja.oPq();
            GenerateMasterSecret(TlsSessionState.H(sharedSecret));
            Clear(sharedSecret);
        }

        /// <summary>
        /// Signs the transcript so far to prove ownership of our certificate; without a certificate
        /// nothing is sent. The hash comes from the version: SSL3 hash, TLS 1.3 content from I(),
        /// transcript hash for RSA keys, plain SHA-1 otherwise.
        /// </summary>
        private void SendCertificateVerify()
        {
            if (certificate == null)
            {
                return;
            }

            TlsBuffer message = NewHandshake(15);
            byte[] messages = GetHandshakeMessages();

            DebugDumpBytes("Calc certificate verify, hsMessages:", messages);
            byte[] toSign = null;

            if (pendingState.c())
            {
                toSign = ComputeSsl3Hash(null, pendingState.hiw, messages);
            }
            else if (pendingState.I())
            {
                toSign = pendingState.I(messages, true);
            }
            else
            {
                if (pendingState.t.oPS() == 1)
                {
                    toSign = pendingState.p(messages);
                }
                else
                {
                    toSign = DigestFactory.A("SHA1").ComputeHash(messages);
                }
            }

            DebugDumpBytes("Calc certificate verify, toVerify:", toSign);
            byte[] signature = pendingState.x(toSign);
            DebugDumpBytes("Calc certificate verify, signature:", signature);

            // Where p() is true the hash-signature pair goes first, and the local scheme is noted
            // for the summary.
            if (pendingState.p())
            {
                bool isRsa = pendingState.t.oPS() == 1;

                string algorithm = "sha1";
                if (isRsa && pendingState.hiy == 1)
                {
                    algorithm = "sha256";
                }
                if (isRsa && pendingState.hiy == 2)
                {
                    algorithm = "sha384";
                }

                message.L(ParseSignatureAlgorithms(algorithm + (isRsa ? "-rsa" : "-dsa")));
                localSignatureScheme = FormatSignatureScheme(pendingState.t, algorithm, false);
            }
            else if (pendingState.I())
            {
                // TLS 1.3 writes the scheme code chosen in ProcessClientHello or
                // ProcessTls13CertificateRequest.
                message.SH(pendingState.hjh);
            }

            message.SH(signature.Length);
            message.L(signature);

            SendHandshake(message);
        }

        /// <summary>
        /// Computes Finished verify data from the transcript. SSL3 uses ComputeSsl3Hash, TLS 1.3 a
        /// keyed hash by the direction's suite, and earlier TLS the PRF over master secret, label
        /// and transcript hash.
        /// </summary>
        private byte[] ComputeVerifyData(TlsSessionState state, byte[] label, bool sending)
        {
            byte[] masterSecret = state.hiw;
            byte[] messages = GetHandshakeMessages();
            DebugDumpBytes("masterSecret", masterSecret);
            DebugDumpBytes("data for hsMessages", messages);

            byte[] verifyData;
            TlsCipherSuite suite;

            if (state.c())
            {
                verifyData = ComputeSsl3Hash(label, masterSecret, messages);
            }
            else if (state.I())
            {
                byte[] hash = state.p(messages);
                DebugDumpBytes("hash", hash);
                // The sending flag picks our own direction's finished key or the peer's.
                suite = state.c(sending);
                DebugDumpBytes("cipher hmac base key", suite.fI());

                verifyData = suite.n(hash);
            }
            else
            {
                byte[] hash = state.p(messages);
                // The write cipher's suite is used, falling back to the read cipher's. The PRF
                // call goes through activeState, so activeState must be set.
                suite = state.hjb.o;

                if (suite == null)
                {
                    suite = state.y.o;
                }

                verifyData = activeState.c(masterSecret, label, hash, suite.cS());
            }

            return verifyData;
        }

        /// <summary>
        /// SSL3-style hash: inner = hash(transcript, label, master secret, then TlsCipherSuite.w or
        /// O); outer = hash(master secret, hhp or e, inner). MD5 and SHA-1 results are joined into
        /// 16 + 20 = 36 bytes.
        /// </summary>
        private byte[] ComputeSsl3Hash(byte[] label, byte[] masterSecret, byte[] messages)
        {
            System.Security.Cryptography.HashAlgorithm md5 = DigestFactory.A("MD5");
            System.Security.Cryptography.HashAlgorithm sha1 = DigestFactory.A("SHA1");

            TlsBuffer data = new TlsBuffer();
            data.L(messages);

            if (label != null)
            {
                data.L(label);
            }

            data.L(masterSecret);
            byte[] md5Hash = HashThree(md5, masterSecret, TlsCipherSuite.hhp,
                HashTwo(md5, data.F(), TlsCipherSuite.w));
            byte[] sha1Hash = HashThree(sha1, masterSecret, TlsCipherSuite.e,
                HashTwo(sha1, data.F(), TlsCipherSuite.O));

            byte[] result = TlsUtil.d(md5Hash, sha1Hash);
            return result;
        }

        /// <summary>
        /// Turns a pre-master secret into the 48-byte master secret with the derivation d()
        /// selects, then logs it to the key file if one is set.
        /// </summary>
        private void GenerateMasterSecret(byte[] preMasterSecret)
        {
            DebugDumpBytes("pre-master-secret", preMasterSecret);
            pendingState.hiw = pendingState.d() ? ComputeTlsMasterSecret(preMasterSecret) : ComputeSsl3MasterSecret(preMasterSecret);

            if (keyLogFile.Length > 0)
            {
                WriteKeyLog("CLIENT_RANDOM", pendingState.i, pendingState.hiw);
            }

            DebugDumpBytes("master-secret", pendingState.hiw);
            Log("Master Secret Key generated");
        }

        /// <summary>
        /// TLS master secret: the seed is label TlsUtil.i plus the transcript hash when extended
        /// master secret is on, and TlsUtil.S plus client random plus server random otherwise. 48
        /// bytes are derived from it.
        /// </summary>
        private byte[] ComputeTlsMasterSecret(byte[] preMasterSecret)
        {
            byte[] sessionHash, messages, seed, label, clientRandom, serverRandom, masterSecret;
            if (extendedMasterSecret)
            {
                sessionHash = FipsMode.q;

                Log("Use extended master secret");
                messages = GetHandshakeMessages();
                sessionHash = pendingState.p(messages);

                seed = TlsUtil.d(TlsUtil.i, sessionHash, FipsMode.q);
                DebugDumpBytes("calc Session hash, hsMessages", messages);
            }
            else
            {
                label = TlsUtil.S;

                clientRandom = pendingState.i;
                DebugDumpBytes("client-random", clientRandom);

                serverRandom = pendingState.g;
                DebugDumpBytes("server-random", serverRandom);

                seed = TlsUtil.d(label, clientRandom, serverRandom);
            }

            DebugDumpBytes("seed", seed);

            masterSecret = pendingState.c(preMasterSecret, seed, 48);
            return masterSecret;
        }

        /// <summary>
        /// SSL3 master secret: seeded with client random then server random, 48 bytes.
        /// </summary>
        private byte[] ComputeSsl3MasterSecret(byte[] preMasterSecret)
        {
            byte[] clientRandom = pendingState.i;
            DebugDumpBytes("client-random", clientRandom);

            byte[] serverRandom = pendingState.g;
            DebugDumpBytes("server-random", serverRandom);

            byte[] seed = TlsUtil.d(clientRandom, serverRandom);
            byte[] masterSecret = pendingState.c(preMasterSecret, seed, 48);
            return masterSecret;
        }

        private byte[] HashTwo(System.Security.Cryptography.HashAlgorithm hash,
            byte[] first, byte[] second)
        {
            // Initialize resets the object, so ComputeSsl3Hash can use the same MD5 or SHA-1
            // instance for both the inner and the outer hash.
            hash.Initialize();
            hash.TransformBlock(first, 0, first.Length, first, 0);
            hash.TransformFinalBlock(second, 0, second.Length);

            byte[] result = DigestFactory.k(hash);
            return result;
        }

        private byte[] HashThree(System.Security.Cryptography.HashAlgorithm hash,
            byte[] first, byte[] second, byte[] third)
        {
            hash.Initialize();
            hash.TransformBlock(first, 0, first.Length, first, 0);
            hash.TransformBlock(second, 0, second.Length, second, 0);
            hash.TransformFinalBlock(third, 0, third.Length);

            byte[] result = DigestFactory.k(hash);
            return result;
        }

        /// <summary>
        /// Creates a new negotiation state. It copies the certificate, and on renegotiation the
        /// active session id, peer certificate and master secret. It resumes the stored session for
        /// the same host when allowed, and writes this side's 32-byte random.
        /// </summary>
        private TlsSessionState CreateState()
        {
            TlsSessionState state = new TlsSessionState();
            state.y.d(recordCipherFlag);
            state.hjb.d(recordCipherFlag);

            state.his = isClient;
            state.hit = 0x0301;
            state.t = certificate;

            if (activeState != null)
            {
                // For renegotiate
                state.hiv = activeState.hiv;
                state.hix = activeState.hix;
                state.hiw = activeState.hiw;
            }

            if (session != null && session.r())
            {
                if (resumeEnabled && session.d(hostName))
                {
                    // Resume the previous session
                    state.hiv = session.y();
                    state.hiw = session.d();

                    Log("Resuming previous SSL session.");
                }
            }

            TlsBuffer random = new TlsBuffer();

            // The random starts with 4 bytes from ArrayHelper.d() divided by 1000, followed by 28
            // more bytes from SL(28).
            random.Sn((ArrayHelper.d() / 1000L));
            random.SL(28);

            if (isClient)
            {
                state.i = random.F();
            }
            else
            {
                state.g = random.F();
            }

            TlsSessionState result = state;
            return result;
        }

        /// <summary>
        /// Derives TLS 1.2 and earlier record keys from the master secret with seed server random
        /// plus client random, the reverse of the master-secret seed. AEAD suites need 2 × (key +
        /// 4) bytes, 40 for 16-byte keys. Other suites take MAC keys, cipher keys and IVs from a
        /// 256-byte block.
        /// </summary>
        private void DeriveKeys(TlsSessionState state)
        {
            byte[] masterSecret = state.hiw;
            TlsCipherSuite suite = state.y.o;

            // SSL3 uses the empty label FipsMode.q; TLS uses TlsUtil.hig.
            byte[] label = state.c() ? FipsMode.q : TlsUtil.hig;

            byte[] seed = TlsUtil.d(state.g, state.i);

            if (suite.fA())
            {
                //AEAD
                byte[] keyBlock = state.c(masterSecret, label, seed, 2 * (suite.H() + 4));
                DebugDumpBytes("Key Block", keyBlock);

                TlsBuffer keys = new TlsBuffer(keyBlock);

                byte[] clientKey = keys.Sm(suite.H());
                byte[] serverKey = keys.Sm(suite.H());

                // AEAD implicit IVs are 4 bytes each, after both keys.
                byte[] clientIv = keys.Sm(4);
                byte[] serverIv = keys.Sm(4);

                state.c(clientKey, FipsMode.q);
                state.d(serverKey, FipsMode.q);
                state.p(clientIv, serverIv);
            }
            else
            {
                byte[] keyBlock = state.c(masterSecret, label, seed, 256);
                DebugDumpBytes("Key Block", keyBlock);

                TlsBuffer keys = new TlsBuffer(keyBlock);

                byte[] clientMacKey = keys.Sm(suite.A());
                DebugDumpBytes("Client MAC Key", clientMacKey);
                byte[] serverMacKey = keys.Sm(suite.A());
                DebugDumpBytes("Server MAC Key", serverMacKey);

                byte[] clientKey = keys.Sm(suite.H());
                byte[] serverKey = keys.Sm(suite.H());

                // For suites where cp() is true, the cipher keys are derived again with
                // client-first seeding and separate labels, and the IVs come from a separate block
                // without a secret.
                if (suite.cp())
                {
                    seed = TlsUtil.d(state.i, state.g);
                    clientKey = state.c(clientKey, TlsUtil.hih, seed, suite.L());
                    serverKey = state.c(serverKey, TlsUtil.E, seed, suite.L());

                    keys = new TlsBuffer(state.c(FipsMode.q, TlsUtil.o, seed,
                        2 * suite.G()));
                }

                byte[] clientIv = keys.Sm(suite.G());
                byte[] serverIv = keys.Sm(suite.G());

                DebugDumpBytes("Client Encryption Key", clientKey);
                DebugDumpBytes("Server Encryption Key", serverKey);
                DebugDumpBytes("Client IV", clientIv);
                DebugDumpBytes("server IV", serverIv);

                state.n(clientMacKey, serverMacKey);
                state.c(clientKey, clientIv);
                state.d(serverKey, serverIv);
            }
        }

        /// <summary>
        /// True when the server's version is enabled. With TLS 1.3 on, any TLS 1.3 value or 0x0303
        /// is accepted even if the TLS 1.2 bits are off.
        /// </summary>
        private bool IsVersionEnabled(short version)
        {
            if (version == 0x300 && IsSsl3Enabled())
            {
                return true;
            }

            if (version == 0x301 && IsTls11Enabled())
            {
                return true;
            }

            if (version == 0x302 && IsTlsV11Enabled())
            {
                return true;
            }

            if (version == 0x303 && IsTls12Enabled())
            {
                return true;
            }

            // Tls 1.3 compatible
            if (IsTls13Enabled())
            {
                return TlsSessionState.n(version) || version == 0x303;
            }

            return false;
        }

        /// <summary>
        /// Validates the peer's chain and lets the handler make the final call. Warnings are
        /// reported, status 280 aborts at once, other failures are reported and offered to the
        /// handler, and a rejection sends alert 46 and throws.
        /// </summary>
        private bool ValidateCertificate(TlsCertificate cert, EntryList certificates)
        {
            string[] warnings = new string[1];
            string[] errors = new string[1];

            EntryList pemCertificates = new EntryList();
            string pemChain = "";
            for (int i = 0; i < certificates.Count; i++)
            {
                if (pemChain.Length > 0)
                {
                    pemChain += "\r\n";
                }

                // Each DER certificate is wrapped as PEM; the chain string joins them with CRLF
                // for the handler.
                pemCertificates.Add(ByteUtil.qs(ByteUtil.IR((byte[])certificates[i], "CERTIFICATE")));
                pemChain += (string)pemCertificates[i];
            }

            int revocationMode = options.d();
            uint status = CertificateKeys.y(cert, pemCertificates, trustedRoots, options.grr, certValidationOptions, certValidationFlags,
                isClient && ((certValidationFlags & 0x80000000) == 0) ? hostName : "",
                isClient && pendingState.p() ? tls12SignatureAlgorithms : "", warnings, errors, revocationMode, strictCertCheck, "");

            if (revocationMode != 0 && status == TlsUtil.hij)
            {
                Log("OCSP/CRL check OK.");
            }

            if (!ByteUtil.xb(warnings[0]))
            {
                ReportError(280, warnings[0]);
            }

            if (status == 280)
            {
                Log(errors[0]);
                throw new PgpException(280, errors[0]);
            }

            string side = isClient ? "Server" : "Client";

            if (status != TlsUtil.hij)
            {
                string message = "Error verifying " + side + " certificate: " + ByteUtil.H((long)status, 4, true) + " " + errors[0];

                Log(message);
                ReportError(280, message);
            }

            bool accepted = false;
            if (isClient)
            {
                accepted = VerifyServerCertificate(ByteUtil.xx(pemChain), cert, status, errors[0]);
            }
            else
            {
                accepted = VerifyClientCertificate(ByteUtil.xx(pemChain), cert, status, errors[0]);
            }

            if (!accepted)
            {
                SendAlert(2, 46);
                Log(side + " certificate validation failed. Aborting connection...");
                throw new PgpException(280, side + " certificate validation failed. Connection aborted.");
            }

            bool result = accepted;
            return result;
        }

        /// <summary>
        /// Appends the MAC of data computed with the write cipher.
        /// </summary>
        private void AppendMac(byte[] data, TlsBuffer output, long sequence, byte contentType)
        {
            byte[] mac = ComputeMac(activeState.hjb, data, 0, data.Length, sequence, contentType);
            output.L(mac);
        }

        private byte[] ComputeMac(TlsRecordCipher cipher, byte[] data, int offset, int count, long sequence, byte contentType)
        {
            byte[] mac;
            // activeState.d() chooses an HMAC over the TLS header fields; otherwise the SSL3
            // pad-based MAC is used.
            if (activeState.d())
            {
                mac = ComputeHmac(cipher, data, offset, count, sequence, contentType);
            }
            else
            {
                mac = ComputeSsl3Mac(cipher, data, offset, count, sequence, contentType);
            }

            return mac;
        }

        private byte[] ComputeHmac(TlsRecordCipher cipher, byte[] data, int offset, int count, long sequence, byte contentType)
        {
            // The HMAC input is 13 + count bytes: 8 of sequence, 1 of type, 2 of version, 2 of
            // length, then the data.
            TlsBuffer input = new TlsBuffer(13 + count);
            input.SF(sequence);
            input.Sd(contentType);
            input.SV(activeState.hit);
            input.SH(count);
            input.H(data, offset, count);

            byte[] mac = cipher.o.n(input.F());
            return mac;
        }

        /// <summary>
        /// SSL3 MAC: inner hash of MAC key, pad fL(), sequence, type, 2-byte length and data; outer
        /// hash of MAC key, pad fG() and the inner hash. The version is not included.
        /// </summary>
        private byte[] ComputeSsl3Mac(TlsRecordCipher cipher, byte[] data, int offset, int count, long sequence, byte contentType)
        {
            TlsCipherSuite suite = cipher.o;
            byte[] macKey = suite.fI();
            byte[] innerPad = suite.fL();

            TlsBuffer input = new TlsBuffer(macKey.Length + 8 + 1 + 2 + count + innerPad.Length);
            input.L(macKey);
            input.L(innerPad);
            input.SF(sequence);
            input.Sd(contentType);
            input.SH(count);
            input.H(data, offset, count);

            string hashName = suite.fz();
            byte[] innerHash = Hash(hashName, input.F());
            byte[] outerInput = TlsUtil.d(macKey, suite.fG(), innerHash);
            byte[] mac = Hash(hashName, outerInput);
            return mac;
        }

        private static byte[] Hash(string hashName, byte[] data)
        {
            System.Security.Cryptography.HashAlgorithm hash = DigestFactory.A(hashName);
            byte[] result = hash.ComputeHash(data);
            return result;
        }

        /// <summary>
        /// The signed value is hash(client random, server random, params); a failed check sends
        /// alert 40 at level 1 and throws code 276.
        /// </summary>
        private void VerifyKeyExchangeSignature(byte[] serverParams, TlsBuffer message, string hashName, bool pss)
        {
            byte[] signed = TlsUtil.d(pendingState.i, pendingState.g, serverParams);
            System.Security.Cryptography.HashAlgorithm hash = CreateHash(hashName);
            signed = hash.ComputeHash(signed);

            byte[] signature = message.Sm(message.V());
            bool verified = pendingState.d(signed, signature, hashName, pss);

            if (!verified)
            {
                SendAlert(1, 40);
                throw new PgpException(276, "Failed to verify key exchange signature");
            }
        }

        private byte[] SignKeyExchange(byte[] parameters, string hashName)
        {
            byte[] signed = TlsUtil.d(pendingState.i, pendingState.g, parameters);
            signed = CreateHash(hashName).ComputeHash(signed);

            byte[] signature = pendingState.x(signed);
            return signature;
        }

        /// <summary>
        /// Joins cert.oPE(), an underscore and the upper-cased hash name, with "_PSS" appended for
        /// PSS; without a certificate it returns an empty string.
        /// </summary>
        private string FormatSignatureScheme(TlsCertificate cert, string hashName, bool pss)
        {
            string result;
            if (cert == null)
            {
                result = "";
            }
            else
            {
                result = cert.oPE() + "_" + hashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture) + (pss ? "_PSS" : "");
            }

            return result;
        }

        private byte[] NewSessionId()
        {
            byte[] sessionId = DigestFactory.V(32);
            return sessionId;
        }

        /// <summary>
        /// Overwrites a secret with zeros in place once the master secret has been made from it.
        /// </summary>
        private void Clear(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = 0;
            }
        }

        private void CacheSession(TlsSession value)
        {
            if (sessionCache != null)
            {
                sessionCache.y(value);
            }
        }

        private TlsSession FindCachedSession(byte[] sessionId)
        {
            TlsSession result;
            if (sessionCache != null)
            {
                result = sessionCache.d(sessionId);
            }
            else
            {
                result = null;
            }

            return result;
        }

        private short GetMaxVersion()
        {
            short version;
            // The legacy version is capped at 771, so TLS 1.3 adds no higher value. It throws when
            // none of the TLS 1.2, TLS 1.3, 0x0302 or 0x0301 bits are on, even if the mask-48 bits
            // are.
            if (IsTls12Enabled() || IsTls13Enabled())
            {
                version = 771;
            }
            else if (IsTlsV11Enabled())
            {
                version = 770;
            }
            else if (IsTls11Enabled())
            {
                version = 769;
            }
            else
            {
                throw new PgpException(278, "No supported protocol versions enabled");
            }

            return version;
        }

        private string VersionName(short version)
        {
            string name;
            switch (version)
            {
                case 768:
                    name = "SSL3.0";
                    break;
                case 769:
                    name = "TLS1.0";
                    break;
                case 770:
                    name = "TLS1.1";
                    break;
                case 771:
                    name = "TLS1.2";
                    break;
                case 772:
                    name = "TLS1.3";
                    break;
                default:
                    name = "Unknown SSL/TLS version";
                    break;
            }

            return name;
        }

        /// <summary>
        /// Returns the first version in the list from ClientHelloMessage.d() that is enabled here,
        /// so the client's order decides. A legacy version below 768 is refused, and no match sends
        /// alert 40 and throws with the client's list named.
        /// </summary>
        private short NegotiateVersion(ClientHelloMessage clientHello)
        {
            if (clientHello.hmm < 768)
            {
                throw new PgpException(278, "SSL 2.0 not supported");
            }

            int[] versions = clientHello.d();
            string requested = "";

            for (int i = 0; i < versions.Length; i++)
            {
                int version = versions[i];
                bool supported = (version == 772 && IsTls13Enabled()) ||
                    (version == 771 && IsTls12Enabled()) ||
                    (version == 770 && IsTlsV11Enabled()) ||
                    (version == 769 && IsTls11Enabled()) ||
                    (version == 768 && IsSsl3Enabled());

                if (supported)
                {
                    return (short)version;
                }

                if (requested.Length > 0)
                {
                    requested += ",";
                }

                requested += VersionName((short)version);
            }

            SendAlert(2, 40);
            throw new PgpException(276, "Negotiate SSL version failed: client wants " + requested);
        }

        private bool CanResume()
        {
            // Resumption needs resumeEnabled, a session, and session.r() reporting it usable.
            bool result = resumeEnabled && session != null && session.r();
            return result;
        }

        /// <summary>
        /// Prepares the TLS 1.3 PSK binder. A temporary TLS 1.3 state with the ticket's suite gives
        /// the hash length, a zeroed binder of that length keeps the hello at its final size, and
        /// the binder is computed over the hello. The secret and nonce are kept for
        /// DeriveHandshakeSecrets.
        /// </summary>
        private void PreparePskBinder()
        {
            try
            {
                TlsSessionState state = new TlsSessionState();
                state.hit = 772;
                state.y.H(session.e());
                state.H();

                TlsCipherSuite suite = state.y.o;
                pskBinder = new byte[suite.A()];
                pskTicketAge = session.H();

                TlsBuffer hello = BuildClientHello();
                // The handshake length is filled in first, because the binder covers the header
                // too.
                SetHandshakeLength(hello);

                pskBinder = ComputePskBinder(hello.F(), suite, session.d(), session.p());
                resumptionNonce = session.p();
                resumptionSecret = session.d();
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex);
            }
        }

        /// <summary>
        /// Computes a binder over the ClientHello without its binder list. The PSK comes from the
        /// secret and nonce, then the early secret, the binder key and the finished key; the result
        /// is an HMAC with that key over the hash of the truncated hello.
        /// </summary>
        private byte[] ComputePskBinder(byte[] clientHello, TlsCipherSuite suite, byte[] secret, byte[] nonce)
        {
            DebugDumpBytes("CalcPSKBinder ClientHello", clientHello);
            DebugDumpBytes("CalcPSKBinder Cipher", ByteUtil.xx(suite.I()));
            DebugDumpBytes("CalcPSKBinder ResumptionSecret", secret);
            DebugDumpBytes("CalcPSKBinder Nonce", nonce);

            // 3 + hash length bytes are cut off the end: the 2-byte binder list length, the 1-byte
            // binder length and one binder. That is only exact when a single binder ends the
            // hello.
            TlsBuffer partialHello = new TlsBuffer(clientHello, 0, clientHello.Length - (3 + suite.A()));
            byte[] psk = TlsCipherSuite.d(suite.cf(), secret, TlsUtil.z, nonce, suite.A(), TlsUtil.Si);
            byte[] earlySecret = TlsCipherSuite.H(suite.cf(), new byte[suite.A()], psk);
            byte[] binderKey = TlsCipherSuite.H(suite.cf(), earlySecret, TlsUtil.Sd, Hash(suite.fz(), FipsMode.q), TlsUtil.Si);
            byte[] helloHash = Hash(suite.fz(), partialHello.F());
            byte[] finishedKey = TlsCipherSuite.d(suite.cf(), binderKey, TlsUtil.hip, FipsMode.q, suite.A(), TlsUtil.Si);

            RsaCipher hmac = new RsaCipher();
            hmac.p(TlsCipherSuite.c(suite.cf()), finishedKey);
            hmac.b(helloHash, true);
            byte[] binder = hmac.IH();
            return binder;
        }

        /// <summary>
        /// Server side: looks for an identity that is one of our tickets, still fresh, with a
        /// binder that checks out. Tickets that fail to decrypt are skipped, the first match is
        /// returned with its index, and the result is an empty secret and index -1 when none
        /// matches.
        /// </summary>
        private byte[] FindPreSharedKey(byte[] extension, byte[] partialHello, int[] selectedIndex)
        {
            try
            {
                EntryList identities = new EntryList();
                EntryList ticketAges = new EntryList();
                EntryList binders = new EntryList();
                TlsBuffer data = new TlsBuffer(extension);

                int remaining = data.V();
                while (remaining > 0)
                {
                    int identityLength = data.V();
                    identities.Add(data.Sm(identityLength));
                    ticketAges.Add(data.y());
                    remaining -= 2 + identityLength + 4;
                }

                remaining = data.V();
                while (remaining > 0)
                {
                    int binderLength = data.G();
                    binders.Add(data.Sm(binderLength));
                    remaining -= 1 + binderLength;
                }

                // Identities and binders must pair up one to one.
                if (identities.Count != binders.Count)
                {
                    throw new PgpException(276, "Invalid Pre-Shared Key extension");
                }

                for (int i = 0; i < identities.Count; i++)
                {
                    int[] suiteId = new int[1];
                    long[] issued = new long[1];
                    byte[] secret = FipsMode.q;

                    try
                    {
                        secret = DecryptTicket((byte[])identities[i], suiteId, issued);
                    }
                    catch (System.Exception)
                    {
                        continue;
                    }

                    // A ticket is accepted for 604800 time units after issue, the same value sent
                    // as lifetime.
                    if (ByteUtil.oaY() - issued[0] <= 604800L)
                    {
                        TlsSessionState state = new TlsSessionState();
                        state.hit = 772;
                        state.y.H(suiteId[0]);
                        state.H();

                        TlsCipherSuite suite = state.y.o;
                        // An empty nonce is used, matching the zero-length nonce in every ticket
                        // this server issues.
                        byte[] binder = ComputePskBinder(partialHello, suite, secret, new byte[0]);

                        if (ByteUtil.Ia(binder, (byte[])binders[i]))
                        {
                            selectedIndex[0] = i;
                            return secret;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex);
            }

            selectedIndex[0] = -1;
            return FipsMode.q;
        }

        /// <summary>
        /// Seals a TLS 1.3 ticket. The plaintext (version 772, suite, secret, issue time) is
        /// encrypted with the first 16 key bytes and a new 16-byte IV. The ticket is the 16-byte
        /// name, IV, 2-byte length and ciphertext, followed by an HMAC-SHA256 of all of that under
        /// the last 16 key bytes.
        /// </summary>
        private byte[] EncryptTicket(int suiteId, byte[] secret, long issued)
        {
            byte[] aesKey = ByteUtil.y(ticketKey, 0, 16);
            byte[] macKey = ByteUtil.y(ticketKey, 16, 16);
            byte[] iv = RsaCipher.Or(16);

            TlsBuffer plain = new TlsBuffer();
            plain.SH(772);
            plain.SH(suiteId);
            plain.SH(secret.Length);
            plain.L(secret);
            plain.Sn(issued);

            RsaCipher aes = new RsaCipher();
            aes.R("AES", aesKey, iv, false, TicketCipherMode,
                System.Security.Cryptography.PaddingMode.None, 0, "");

            byte[] encrypted = aes.t(plain.F(), 0, plain.d(), true);

            TlsBuffer ticket = new TlsBuffer();
            // The 16-character name takes the 16 bytes DecryptTicket skips at the front.
            ticket.L(ByteUtil.xx("TLS13 Ticket Key"));
            ticket.L(iv);
            ticket.SH(encrypted.Length);
            ticket.L(encrypted);

            RsaCipher hmac = new RsaCipher();
            hmac.p("HMACSHA256", macKey);
            hmac.b(ticket.F(), true);
            ticket.L(hmac.IH());

            byte[] result = ticket.F();
            return result;
        }

        /// <summary>
        /// Opens a ticket from EncryptTicket. The HMAC over the first 34 + ciphertext bytes (name
        /// 16, IV 16, length 2) is checked before decrypting, and the suite id and issue time are
        /// returned through the arrays. A bad MAC throws, and FindPreSharedKey skips the ticket.
        /// </summary>
        private byte[] DecryptTicket(byte[] ticket, int[] suiteId, long[] issued)
        {
            byte[] aesKey = ByteUtil.y(ticketKey, 0, 16);
            byte[] macKey = ByteUtil.y(ticketKey, 16, 16);

            TlsBuffer data = new TlsBuffer(ticket, 0, ticket.Length);
            byte[] keyName = data.Sm(16);
            byte[] iv = data.Sm(16);
            byte[] encrypted = data.Sm(data.V());
            byte[] mac = data.Sm(32);
            byte[] signed = ByteUtil.y(ticket, 0, 34 + encrypted.Length);

            RsaCipher hmac = new RsaCipher();
            hmac.p("HMACSHA256", macKey);
            hmac.b(signed, true);

            if (!ByteUtil.Ia(hmac.IH(), mac))
            {
                throw new PgpException("Invalid ticket mac");
            }

            RsaCipher aes = new RsaCipher();
            aes.R("AES", aesKey, iv, false,
                TicketCipherMode,
                System.Security.Cryptography.PaddingMode.None, 0, "");

            byte[] plain = aes.t(encrypted, 0, encrypted.Length, true);

            data = new TlsBuffer(plain);
            int version = data.V();
            suiteId[0] = data.V();

            byte[] secret = data.Sm(data.V());
            issued[0] = data.y();

            byte[] result = secret;
            return result;
        }

        /// <summary>
        /// Appends "LABEL hex(client random) hex(secret)" and a newline to the key log, the line
        /// format of the well-known SSLKEYLOGFILE. The file is created if missing, opened in append
        /// mode with read/write sharing, and closed after every line.
        /// </summary>
        private void WriteKeyLog(string label, byte[] clientRandom, byte[] secret)
        {
            if (!System.IO.File.Exists(keyLogFile))
            {
                System.IO.File.Create(keyLogFile).Close();
            }

            System.IO.FileStream stream = System.IO.File.Open(keyLogFile, System.IO.FileMode.Append,
                System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
            // label.Length bytes of the encoded label are written; the hex strings are twice their
            // source length.
            stream.Write(ByteUtil.xx(label), 0, label.Length);
            stream.WriteByte(0x20); // " "
            stream.Write(ByteUtil.qF(clientRandom), 0, 2 * clientRandom.Length);
            stream.WriteByte(0x20); // " "
            stream.Write(ByteUtil.qF(secret), 0, 2 * secret.Length);
            stream.WriteByte(0x0A); // "\n"
            stream.Close();
        }

        /// <summary>
        /// Returns true only for a non-empty value that IPAddress.Parse rejects; a valid address or
        /// an empty value gives false. BuildClientExtensions adds server_name only when this
        /// returns true.
        /// </summary>
        internal static bool IsIpAddress(string value)
        {
            if (value == null || value.Length == 0)
            {
                return false;
            }

            try
            {
                System.Net.IPAddress.Parse(value);
                return false;
            }
            catch
            {
            }

            return true;
        }

        /// <summary>
        /// Turns "hash-signature" pairs into 2-byte codes, so "sha256-rsa" becomes {4, 1}. Entries
        /// without exactly two parts, or with an unknown name on either side, are dropped without
        /// error.
        /// </summary>
        internal static byte[] ParseSignatureAlgorithms(string value)
        {
            string[] entries = ByteUtil.x(value, ",", true, true);
            SignatureAlgorithmBuilder builder = new SignatureAlgorithmBuilder();

            for (int i = 0; i < entries.Length; i++)
            {
                string[] parts = ByteUtil.x(entries[i], "-", true, true);

                if (parts.Length != 2)
                {
                    continue;
                }

                int hash = -1;
                int signature = -1;

                string hashName = parts[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                string signatureName = parts[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);

                if (hashName.Equals("none"))
                {
                    hash = 0;
                }
                else if (hashName.Equals("md5"))
                {
                    hash = 1;
                }
                else if (hashName.Equals("sha1"))
                {
                    hash = 2;
                }
                else if (hashName.Equals("sha224"))
                {
                    hash = 3;
                }
                else if (hashName.Equals("sha256"))
                {
                    hash = 4;
                }
                else if (hashName.Equals("sha384"))
                {
                    hash = 5;
                }
                else if (hashName.Equals("sha512"))
                {
                    hash = 6;
                }
                else if (hashName.Equals("all"))
                {
                    hash = 255;
                }

                if (signatureName.Equals("anonymous"))
                {
                    signature = 0;
                }
                else if (signatureName.Equals("rsa"))
                {
                    signature = 1;
                }
                else if (signatureName.Equals("dsa"))
                {
                    signature = 2;
                }
                else if (signatureName.Equals("ecdsa"))
                {
                    signature = 3;
                }
                else if (signatureName.Equals("all"))
                {
                    signature = 255;
                }

                if (!(hash < 0 || signature < 0))
                {
                    byte[] hash_signature = { (byte)hash, (byte)signature };
                    builder.y(hash_signature);
                }
            }

            byte[] result = builder.V();
            return result;
        }

        /// <summary>
        /// Maps the high byte of a 2-byte scheme code to a hash name: 0x0401 gives "SHA256". Codes
        /// 0 and 255, and anything outside 1 to 6 such as 0x0804, give an empty string.
        /// </summary>
        internal static string HashNameFromCode(int code)
        {
            int hash = (code & 65280) >> 8;
            string name;

            if (hash == 0)
            {
                name = "";
            }
            else if (hash == 1)
            {
                name = "MD5";
            }
            else if (hash == 2)
            {
                name = "SHA1";
            }
            else if (hash == 3)
            {
                name = "SHA224";
            }
            else if (hash == 4)
            {
                name = "SHA256";
            }
            else if (hash == 5)
            {
                name = "SHA384";
            }
            else if (hash == 6)
            {
                name = "SHA512";
            }
            else if (hash == 255)
            {
                name = "";
            }
            else
            {
                name = "";
            }

            return name;
        }

        internal static string FormatCipherSuites(int[] suites)
        {
            TextBuilder text = new TextBuilder();
            text.oaf("Cipher Suites:\r\n    ");

            for (int i = 0; i < suites.Length; i++)
            {
                if (i > 0)
                {
                    text.oaf(";\r\n    ");
                }

                text.oaf(TlsCipherSuite.d(suites[i]));
            }

            string result = text.O();
            return result;
        }

        internal static string FormatSelectedVersion(int version)
        {
            TextBuilder text = new TextBuilder();
            text.oaf("Selected TLS Version: ");

            string result;

            switch (version)
            {
                case 0x0303:
                    text.oaf("TLS1.2");
                    break;
                case 0x0302:
                    text.oaf("TLS1.1");
                    break;
                case 0x0301:
                    text.oaf("TLS1.0");
                    break;
                case 0x0300:
                    text.oaf("SSL3.0");
                    break;
                default:
                    if (TlsSessionState.n((short)(version & 0xFFFF)))
                    {
                        text.oaf("TLS1.3");
                    }
                    else
                    {
                        text.oaf("Unknown (" + version + ")");
                    }
                    break;
            }

            result = text.O();
            return result;
        }

        internal string FormatEnabledVersions()
        {
            TextBuilder text = new TextBuilder();

            text.oaf("Enabling TLS versions: ");

            if (IsTls13Enabled())
            {
                text.oaf("TLS1.3 ");
            }

            if (IsTls12Enabled())
            {
                text.oaf("TLS1.2 ");
            }

            if (IsTlsV11Enabled())
            {
                text.oaf("TLS1.1 ");
            }

            if (IsTls11Enabled())
            {
                text.oaf("TLS1.0 ");
            }

            if (IsSsl3Enabled())
            {
                text.oaf("SSL3.0");
            }

            string result = text.O();
            return result;
        }

        internal void DebugLog(string message)
        {
            if (!this.debugEnabled)
            {
                return;
            }

            Log("==" + message);
        }

        /// <summary>
        /// Logs bytes as 16-byte rows of hex plus a printable-ASCII column, with other bytes shown
        /// as dots. A short last row is padded with three spaces per missing byte so its text
        /// column lines up.
        /// </summary>
        internal void DebugDumpBytes(string label, byte[] data)
        {
            if (!this.debugEnabled)
            {
                return;
            }

            string dump = "==" + label + "==(" + data.Length + " bytes)\r\n";

            const string hexDigits = "0123456789ABCDEF";
            string text = "";

            for (int i = 0; i < data.Length; i++)
            {
                dump = dump + hexDigits[(data[i] & 0xFF) >> 4] +
                    hexDigits[data[i] & 0x0F] + " ";
                if (data[i] < 0x20 || data[i] > 0x7E)
                {
                    text = text + ".";
                }
                else
                {
                    text = text + (char)data[i];
                }

                if (((i + 1) % 16) == 0)
                {
                    dump = dump + "    " + text + "\r\n";
                    text = "";
                }
            }

            if (text.Length > 0)
            {
                for (int i = 0; i < (16 - text.Length); i++)
                {
                    dump = dump + "   ";
                }

                dump = dump + "    " + text;
            }

            Log(dump);
        }

        /// <summary>
        /// Logs one record with a description built from its content type, and for handshake
        /// records from byte 5, the first byte after the 5-byte header. The size shown is the
        /// ciphertext size when there is one, and the ciphertext dump comes before the plaintext.
        /// </summary>
        internal void TracePacket(TlsBuffer record, TlsBuffer encrypted, bool outgoing)
        {
            if (!traceEnabled)
            {
                return;
            }

            byte[] recordBytes = record.F();
            byte[] encryptedBytes = (encrypted != null) ? encrypted.F() : FipsMode.q;

            ByteBuffer output = new ByteBuffer();
            ByteBuffer description = new ByteBuffer();
            int contentType = recordBytes[0];

            if (contentType == 22)
            {
                // Handshake Protocol
                int messageType = recordBytes[5];
                switch (messageType)
                {
                    case 1:
                        description.p("Handshake Protocol: Client Hello");
                        break;
                    case 2:
                        description.p("Handshake Protocol: Server Hello");
                        break;
                    case 11:
                        description.p("Handshake Protocol: Certificate");
                        break;
                    case 12:
                        description.p("Handshake Protocol: Server Key Exchange");
                        break;
                    case 13:
                        description.p("Handshake Protocol: Certificate Request");
                        break;
                    case 15:
                        description.p("Handshake Protocol: Certificate Verify");
                        break;
                    case 14:
                        description.p("Handshake Protocol: Server Hello Done");
                        break;
                    case 16:
                        description.p("Handshake Protocol: Client Key Exchange");
                        break;
                    case 20:
                        description.p("Handshake Protocol: Finished");
                        break;
                    case 0:
                        description.p("Handshake Protocol: Hello Request");
                        break;
                    case 6:
                        description.p("Handshake Protocol: Hello Retry Request");
                        break;
                    case 4:
                        description.p("Handshake Protocol: New Session Ticket");
                        break;
                    case 8:
                        description.p("Handshake Protocol: Encrypted Extensions");
                        break;
                    default:
                        description.n("Handshake Protocol: Unknown (%d)", new object[] { messageType });
                        break;
                }
            }
            else if (contentType == 20)
            {
                // Change Cipher Spec Protocol
                description.p("ChangeCipherSpecProtocol: ChangeCipherSpec");
            }
            else if (contentType == 21)
            {
                // Alert Protocol
                description.p("Alert");
            }
            else if (contentType == 23)
            {
                // Application Data Protocol
                description.p("Application Data Protocol: Application Data");
            }
            else
            {
                description.n("Unknown SSL Content Type (%d)", new object[] { contentType });
            }

            output.n("[TLS] %s %s (%d bytes)\r\n", new object[] { (outgoing ? "Outgoing" : "Incoming"),
                description.s(), (encryptedBytes.Length > 0) ? encryptedBytes.Length : recordBytes.Length });

            if (encrypted != null)
            {
                output.De(encryptedBytes);
                output.V("\r\n-----Decrypted (%d bytes)-----\r\n", new object[] { recordBytes.Length });
            }

            output.De(recordBytes);
            Log(output.s());
        }

        /// <summary>
        /// The group ids that the elliptic-curve key exchange class takes; every other id goes to
        /// the finite-field class in ProcessClientHello and BuildClientExtensions.
        /// </summary>
        public static bool IsSupportedNamedGroup(int group)
        {
            bool result = (group == 23 || group == 24 || group == 25 ||
                   group == 29 || group == 30);
            return result;
        }

        /// <summary>
        /// Checks a TLS 1.2 signature algorithm string before it is stored. Null or blank returns
        /// an empty string, each entry must be hash-signature with known names on both sides, and
        /// the trimmed input comes back unchanged.
        /// </summary>
        public static string ValidateTls12SignatureAlgorithms(string value)
        {
            if (value == null)
            {
                return "";
            }

            value = value.Trim();
            if (value.Length == 0)
            {
                return "";
            }

            string[] entries = ByteUtil.x(value, ",", true, false);

            for (int i = 0; i < entries.Length; i++)
            {
                string[] parts = ByteUtil.x(entries[i], "-", true, false);

                if (parts.Length != 2)
                {
                    throw new PgpException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[i] + "'.");
                }

                string hashName = parts[0].Trim().ToLower(
                    System.Globalization.CultureInfo.InvariantCulture);
                string signatureName = parts[1].Trim().ToLower(
                    System.Globalization.CultureInfo.InvariantCulture);

                // Because && binds tighter than ||, this throws when the hash name is unknown or
                // when the signature name is unknown.
                if (!hashName.Equals("none") && !hashName.Equals("md5") &&
                    !hashName.Equals("sha1") && !hashName.Equals("sha224") &&
                    !hashName.Equals("sha256") && !hashName.Equals("sha384") &&
                    !hashName.Equals("sha512") && !hashName.Equals("all") ||
                    !signatureName.Equals("anonymous") && !signatureName.Equals("rsa") &&
                    !signatureName.Equals("dsa") && !signatureName.Equals("ecdsa") &&
                    !signatureName.Equals("all"))
                {
                    throw new PgpException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[i] + "'.");
                }
            }

            return value;
        }

        public static string ValidateTls13SignatureAlgorithms(string value)
        {
            if (value == null)
            {
                return "";
            }

            value = value.Trim();
            if (value.Length == 0)
            {
                return "";
            }

            string[] entries = ByteUtil.x(value, ",", true, false);

            for (int i = 0; i < entries.Length; i++)
            {
                // Each entry must occur as a substring of the fixed scheme list; the check uses
                // string Contains.
                if (!"rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448".Contains(entries[i]))
                {
                    throw new PgpException(202, "Invalid TLS13SignatureAlgorithms value '" + entries[i] + "'.");
                }
            }

            return value;
        }

        /// <summary>
        /// Checks group names against the TLS 1.3 list or the three TLS 1.2 curves, using substring
        /// tests, and returns the trimmed input or an empty string for null or blank.
        /// </summary>
        public static string ValidateSupportedGroups(string value, bool tls13)
        {
            if (value == null)
            {
                return "";
            }

            value = value.Trim();
            if (value.Length == 0)
            {
                return "";
            }

            string[] entries = ByteUtil.x(value, ",", true, false);

            string allowed;
            if (tls13)
            {
                allowed = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
            }
            else
            {
                allowed = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
            }

            for (int i = 0; i < entries.Length; i++)
            {
                if (!allowed.Contains(entries[i]))
                {
                    throw new PgpException(202, "Invalid TLSSupportedGroups value '" + entries[i] + "'.");
                }
            }

            return value;
        }
    }
}
