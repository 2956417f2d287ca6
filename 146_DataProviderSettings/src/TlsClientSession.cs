/*
 * Runs the client or server side of an SSL 3.0 to TLS 1.3 connection over an IChunkWriter
 * transport. Raw bytes from the peer enter through WriteApplicationData. ProcessRecords cuts them
 * into records, ProcessRecord decrypts and dispatches each one, and the handshake handlers parse
 * peer messages and answer through SendHandshakeMessage, SendRecord and WriteRaw. Outgoing
 * application data enters through WriteRecordSynchronized, which waits until the handshake is over
 * and then encrypts it in 16384-byte records. handshakeState holds the parameters being
 * negotiated, currentState holds the ones that protect records, and the handshakeMessages
 * transcript feeds Finished, CertificateVerify and TLS 1.3 key derivation. StartHandshake must run
 * first: it installs chunkWriter and, on the client, sends the first hello.
 */
using System;
using System.Security.Cryptography;
using System.Net.Security;
using System.Net.Sockets;

using System.Data.Common;


namespace DataProviderSettings
{
	/// <summary>
	/// One instance serves one connection in one role. Settings made through the setters take
	/// effect from the next hello that is built or parsed, because CreateConnectionState,
	/// BuildClientHelloExtensions and ProcessClientHello read the fields each time they run.
	/// </summary>
	internal sealed class TlsClientSession : IBinaryStream
	{
		/// <summary>
		/// Chooses the role. It decides whether StartHandshake sends a hello or waits for one,
		/// whether ExtractRecord may accept SSL2-format data, which random field
		/// CreateConnectionState fills, and which certificate callback ValidateCertificate uses.
		/// </summary>
		private bool isClient = true;

		/// <summary>
		/// Held by WriteRecordSynchronized for a whole write, so concurrent writers cannot
		/// interleave records or chunks.
		/// </summary>
		private object writeLock = new object();

		/// <summary>
		/// Guards only the merge of pendingData with newly received bytes in WriteApplicationData;
		/// ProcessRecords runs outside this lock.
		/// </summary>
		private object readLock = new object();

		/// <summary>
		/// Bytes of an incomplete record that SavePending keeps when a read ends mid-record; they
		/// are placed in front of the next bytes passed to WriteApplicationData.
		/// </summary>
		private byte[] pendingData = null;

		/// <summary>
		/// State whose ciphers protect records right now. It stays null until the first
		/// ChangeCipherSpec or TLS 1.3 key installation, which makes SendRecordData write plaintext
		/// and ProcessRecord skip decryption.
		/// </summary>
		private TlsConnectionState currentState = null;

		/// <summary>
		/// State being negotiated. Hello processing creates it through CreateConnectionState, and
		/// ChangeCipherSpec or TLS 1.3 key derivation copies it into currentState.
		/// </summary>
		private TlsConnectionState handshakeState = null;

		/// <summary>
		/// Handshake progress. 0 means the client waits for ServerHello, 1 means the client is in a
		/// TLS 1.2-or-older handshake after ServerHello, 2 means the server waits for ClientHello,
		/// 3 means a client certificate is expected, 4 means a peer certificate was received, 8
		/// means Finished is expected, 30 and 31 are TLS 1.3 client steps after ServerHello and
		/// EncryptedExtensions, 10 means established and 20 means closed. Only 10 and 20 count as
		/// not handshaking.
		/// </summary>
		private int stage = 0;

		/// <summary>
		/// Running transcript of handshake message bytes, each with its 4-byte header. It is
		/// created by the hello code, replaced by a message-hash entry after a HelloRetryRequest,
		/// and set to null by CompleteHandshake. AppendToTranscript needs it to be non-null.
		/// </summary>
		private TlsRecordBuffer handshakeMessages = null;

		private bool requestClientCertificate = false;

		private TlsCertificate localCertificate = null;

		/// <summary>
		/// On the client, filled by SendChangeCipherSpec and offered again by CreateConnectionState
		/// for resumption; the caller can also export or import it through GetSessionState and
		/// SetSessionState.
		/// </summary>
		private SessionState sessionState = null;

		private bool allowResumption = true;

		private bool renegotiationFlag = false;

		private bool resumedSession = false;

		/// <summary>
		/// Server-side cache used by StoreSession and FindSession. When it is null, sessions are
		/// neither stored nor resumed on the server.
		/// </summary>
		private ISessionCache sessionCache = null;

		/// <summary>
		/// Bit mask of enabled versions, two bits per version, tested by the IsXxxEnabled methods.
		/// The default 65535 sets every group.
		/// </summary>
		private int enabledProtocols = 65535;

		private string serverName = null;

		/// <summary>
		/// While not null, WriteRaw appends records here instead of writing them, so a whole flight
		/// reaches the transport in the single write done by FlushBuffer.
		/// </summary>
		private TlsRecordBuffer outputBuffer = null;

		/// <summary>
		/// Upper-cased filter handed to KeyDerivation when choosing or offering cipher suites. "*"
		/// is the value used when nothing is set.
		/// </summary>
		private string cipherSuiteFilter = "*";

		/// <summary>
		/// Decrypted application bytes that the receiver did not yet accept. They are delivered
		/// before any newer data and can be drained through ReadPendingInput.
		/// </summary>
		private byte[] pendingInput = null;

		/// <summary>
		/// Start of a handshake message that was split across records, kept by
		/// ProcessHandshakeRecord. ProcessRecord places it in front of the body of the next record.
		/// </summary>
		private byte[] partialHandshake = null;

		private int validationFlags = 0;

		private bool renegotiationInfoSupport = true;

		/// <summary>
		/// Comma-separated hash-signature pairs. ParseSignatureAlgorithms turns them into the TLS
		/// 1.2 signature_algorithms extension, and ValidateCertificate receives them when the
		/// client negotiated that format.
		/// </summary>
		private string tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";

		private string alpnProtocols = "";

		/// <summary>
		/// Comma-joined ALPN names taken from the peer's ALPN extension. StartHandshake resets it
		/// to an empty string.
		/// </summary>
		private string selectedProtocol = "";

		private bool allowWeakKeys = false;

		/// <summary>
		/// Prime size passed to KeyExchange when the server generates DHE parameters in
		/// SendDheServerKeyExchange.
		/// </summary>
		private int dhKeySize = 1024;

		/// <summary>
		/// Group names offered or accepted for elliptic-curve suites in TLS 1.2 and older.
		/// TlsConstants.W maps each name to its group code.
		/// </summary>
		private string ecCurves = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";

		private bool cipherPreference = true;

		private bool debugLogging = false;

		private bool packetLogging = false;

		private bool checkCrl = false;

		private string certificateStore = "";

		private string crlLocation = "";

		private bool isTls13 = false;

		/// <summary>
		/// Versions written into the client's supported_versions extension. ProcessServerHello
		/// rejects a TLS 1.3 answer that names a version outside this list.
		/// </summary>
		private ObjectList offeredVersions = new ObjectList();

		/// <summary>
		/// Cipher suites sent in the last ClientHello. A TLS 1.3 ServerHello must pick one of them.
		/// </summary>
		private int[] offeredCipherSuites = new int[0];

		/// <summary>
		/// TLS 1.3 signature scheme names. Both sides advertise them, and
		/// GetSupportedSignatureSchemes filters them against the local certificate's key.
		/// </summary>
		private string tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";

		/// <summary>
		/// Groups listed in the TLS 1.3 supported_groups extension. On the server they also limit
		/// which of the client's groups are accepted.
		/// </summary>
		private string tls13SupportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";

		/// <summary>
		/// Groups for which the client sends a key share up front. Every other supported group can
		/// only be reached through a HelloRetryRequest.
		/// </summary>
		private string tls13KeyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";

		/// <summary>
		/// Key-exchange objects whose public keys went into the client's key_share extension.
		/// ProcessServerHello picks the one whose group the server answered with.
		/// </summary>
		private ObjectList keyShareExchanges = new ObjectList();

		private ObjectList offeredGroups = new ObjectList();

		/// <summary>
		/// Raw bytes appended unchanged at the end of the ClientHello extension block. They must
		/// already be correctly framed extensions.
		/// </summary>
		private byte[] extraExtensions = ITlsErrorHandler.p;

		private string trustStore = "";

		/// <summary>
		/// Verify data of the last Finished this side sent. The client places it in its
		/// renegotiation_info extension.
		/// </summary>
		private byte[] lastFinished = ITlsErrorHandler.p;

		/// <summary>
		/// Error passed to the ISslNotifier on the latest completion notice; it stays null after a
		/// successful handshake.
		/// </summary>
		protected internal TlsException lastError = null;

		private IChunkWriter chunkWriter = null;

		private ITlsCallback callback = null;

		private ITlsCertificateCallback certificateCallback = null;

		/// <summary>
		/// When true, SendRecord writes handshake bytes without a record header, ProcessFinished
		/// switches the read cipher itself, and the 65445 extension data is echoed back in the
		/// ClientHello.
		/// </summary>
		private bool rawHandshakeMode = false;

		/// <summary>
		/// TLS 1.3 handshake traffic secrets, derived in DeriveTls13HandshakeSecrets from the
		/// transcript hash through ServerHello.
		/// </summary>
		private byte[] clientHandshakeTrafficSecret = null;

		private byte[] serverHandshakeTrafficSecret = null;

		/// <summary>
		/// TLS 1.3 application traffic secrets, derived in DeriveTls13ApplicationSecrets.
		/// ActivateTls13ApplicationKeys installs the keys made from them.
		/// </summary>
		private byte[] clientTrafficSecret = null;

		private byte[] serverTrafficSecret = null;

		/// <summary>
		/// Body of extension 65445 received in EncryptedExtensions, kept as received.
		/// </summary>
		private byte[] customExtensionData = null;

		/// <summary>
		/// validationFlags is passed unchanged to CertificateValidator. Its top bit 0x80000000 also
		/// stops the client from sending serverName for host name checking.
		/// </summary>
		public TlsClientSession(bool isClient, int validationFlags)
		{
			this.isClient = isClient;
			this.validationFlags = validationFlags;
		}

		public void SetLocalCertificate(TlsCertificate certificate)
		{
			localCertificate = certificate;
		}

		public void SetRequestClientCertificate(bool value)
		{
			requestClientCertificate = value;
		}

		public object GetSessionState()
		{
			return sessionState;
		}

		/// <summary>
		/// Any value that is not a SessionState, null included, is ignored, so this setter cannot
		/// clear a stored session.
		/// </summary>
		public void SetSessionState(object value)
		{
			if (value is SessionState)
			{
				sessionState = (SessionState)value;
			}
		}

		public void SetSessionCache(ISessionCache cache)
		{
			sessionCache = cache;
		}

		public void SetEnabledProtocols(int protocols)
		{
			enabledProtocols = protocols;
		}

		public void SetCipherPreference(bool value)
		{
			cipherPreference = value;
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

		public void SetPacketLogging(bool value)
		{
			packetLogging = value;
		}

		public void SetCertificateStore(string value)
		{
			certificateStore = value;
		}

		public void SetCrlLocation(string value)
		{
			crlLocation = value;
		}

		public void SetCheckCrl(bool value)
		{
			checkCrl = value;
		}

		public void SetAlpnProtocols(string value)
		{
			alpnProtocols = value;
		}

		public string GetSelectedProtocol()
		{
			return selectedProtocol;
		}

		public void SetAllowWeakKeys(bool value)
		{
			allowWeakKeys = value;
		}

		public void SetDhKeySize(int value)
		{
			dhKeySize = value;
		}

		public void SetTrustStore(string value)
		{
			trustStore = value;
		}

		/// <summary>
		/// Each version owns a two-bit group of enabledProtocols: 0x30 here, 0xC0, 0x300, 0xC00 and
		/// 0x3000 below. Either bit of a group enables that version.
		/// </summary>
		public bool IsSsl3Enabled()
		{
			return (enabledProtocols & 48) != 0;
		}

		public bool IsTls10Enabled()
		{
			return (enabledProtocols & 192) != 0;
		}

		public bool IsTls11Enabled()
		{
			return (enabledProtocols & 768) != 0;
		}

		public bool IsTls12Enabled()
		{
			return (enabledProtocols & 3072) != 0;
		}

		public bool IsTls13Enabled()
		{
			return (enabledProtocols & 12288) != 0;
		}

		public void SetServerName(string value)
		{
			serverName = value;
		}

		public string GetCipherSuiteFilter()
		{
			return cipherSuiteFilter;
		}

		/// <summary>
		/// A null or empty filter becomes "*". The stored value is upper-cased, so "aes" and "AES"
		/// give the same filter.
		/// </summary>
		public void SetCipherSuiteFilter(string value)
		{
			if (value == null || value.Length == 0)
			{
				value = "*";
			}
			cipherSuiteFilter = value.ToUpper();
		}

		public void SetAllowResumption(bool value)
		{
			allowResumption = value;
		}

		public bool GetRenegotiationFlag()
		{
			return renegotiationFlag;
		}

		public void SetRenegotiationFlag(bool value)
		{
			renegotiationFlag = value;
		}

		public void SetRenegotiationInfoSupport(bool value)
		{
			renegotiationInfoSupport = value;
		}

		public bool GetRenegotiationInfoSupport()
		{
			return renegotiationInfoSupport;
		}

		public void SetExtraExtensions(byte[] value)
		{
			extraExtensions = value;
		}

		/// <summary>
		/// Also true before StartHandshake has run, because stage starts at 0. Writers therefore
		/// wait in WaitForData until the handshake completes or the session closes.
		/// </summary>
		public bool IsHandshaking()
		{
			return stage != 10 && stage != 20;
		}

		public object GetNullState()
		{
			return null;
		}

		/// <summary>
		/// Resets both states and the ALPN result. The client then sends its hello at once, while
		/// the server only moves to stage 2 and waits for the peer's ClientHello. Any failure is
		/// reported through HandleError before being rethrown wrapped in a TlsException.
		/// </summary>
		public void StartHandshake(IChunkWriter writer)
		{
			chunkWriter = writer;
			try
			{
				currentState = handshakeState = null;
				selectedProtocol = "";
				if (isClient)
				{
					SendInitialHello();
				}
				else
				{
					stage = 2;
				}
			}
			catch (Exception ex)
			{
				HandleError(ex);
				throw new TlsException(ex);
			}
		}

		/// <summary>
		/// The first call sends a warning-level close_notify, ignores any failure while sending it,
		/// and marks the session closed. A call on an already closed session only drops
		/// chunkWriter, which stops later notices and writes.
		/// </summary>
		public void Close()
		{
			if (stage != 20)
			{
				try
				{
					SendAlert(1, 0);
				}
				catch (Exception)
				{
				}
				stage = 20;
			}
			else
			{
				chunkWriter = null;
			}
		}

		public bool HasPendingInput()
		{
			return pendingInput != null;
		}

		/// <summary>
		/// Requires pendingInput to be non-null, which callers check with HasPendingInput. The
		/// count is capped by both the room left in buffer and the bytes available. Example: 10
		/// pending bytes and count 4 return 4 and leave the last 6 bytes pending.
		/// </summary>
		public int ReadPendingInput(byte[] buffer, int offset, int count)
		{
			count = Math.Min(buffer.Length - offset, count);
			count = Math.Min(pendingInput.Length, count);
			ArrayUtilities.J(pendingInput, 0, buffer, offset, count);
			if (count < pendingInput.Length)
			{
				pendingInput = TlsUtilities.W(pendingInput, count, pendingInput.Length - count);
			}
			else
			{
				pendingInput = null;
			}
			return count;
		}

		/// <summary>
		/// Entry point for bytes received from the peer. They are appended to any leftover partial
		/// record and parsed as records. An empty write returns before anything is touched, so
		/// pendingData stays as it was.
		/// </summary>
		public void WriteApplicationData(byte[] data, int offset, int count)
		{
			if (count == 0)
			{
				return;
			}
			Exception error = null;
			TlsRecordBuffer buffer;
			lock (readLock)
			{
				// The merged buffer has pendingData first and then the new bytes, because a record
				// cut at the end of the previous call must be completed by the start of this one.
				int pendingLength = pendingData != null ? pendingData.Length : 0;
				buffer = new TlsRecordBuffer(pendingLength + count);
				if (pendingLength > 0)
				{
					buffer.k(pendingData);
				}
				buffer.y(data, offset, count);
			}
			// The exception is caught first and handled below, so HandleError also runs for errors
			// that are not TlsException before the wrapped error is thrown.
			try
			{
				ProcessRecords(buffer);
			}
			catch (Exception ex)
			{
				error = ex;
			}
			if (error != null)
			{
				HandleError(error);
				if (error is TlsException)
				{
					throw (TlsException)error;
				}
				throw new TlsException(error);
			}
			// Reached without error after a close_notify or a local Close set stage 20; the writer
			// is then signalled through KY(true).
			if (stage == 20 && chunkWriter != null)
			{
				chunkWriter.KY(true);
			}
		}

		/// <summary>
		/// Serializes writers with writeLock. Once the session is closed, the bytes go to
		/// chunkWriter.VU directly without record protection. Otherwise the call blocks until the
		/// handshake ends and then sends the data as application records; mode controls the extra
		/// KC notice per chunk in WriteApplicationRecords.
		/// </summary>
		public void WriteRecordSynchronized(byte[] data, int offset, int count, int mode)
		{
			lock (writeLock)
			{
				if (stage == 20 && chunkWriter != null)
				{
					chunkWriter.VU(data, offset, count, mode, count);
					return;
				}
				while (IsHandshaking())
				{
					WaitForData();
				}
				try
				{
					WriteApplicationRecords(data, offset, count, mode);
				}
				catch (Exception ex)
				{
					HandleError(ex);
					if (ex is TlsException)
					{
						throw;
					}
					throw new TlsException(ex);
				}
			}
		}

		/// <summary>
		/// One object may implement both callback interfaces and is then stored in both fields. An
		/// object implementing neither leaves the earlier callbacks in place.
		/// </summary>
		public void SetCallbacks(object callbacks)
		{
			if (callbacks is ITlsCallback)
			{
				callback = (ITlsCallback)callbacks;
			}
			if (callbacks is ITlsCertificateCallback)
			{
				certificateCallback = (ITlsCertificateCallback)callbacks;
			}
		}

		/// <summary>
		/// The condition is tested on currentState first and then on handshakeState, so either
		/// state meeting it makes CryptoHelper.ii supply the hash. Otherwise CryptoHelper.iF
		/// supplies it. VerifyKeyExchangeSignature and SignKeyExchange get their hash from here.
		/// </summary>
		private HashAlgorithm CreateHashAlgorithm(string name)
		{
			bool useAlternate = currentState != null && currentState.q() && !currentState.L() && !currentState.i();
			if (!useAlternate)
			{
				useAlternate = handshakeState != null && handshakeState.q() && !handshakeState.L() && !handshakeState.i();
			}
			if (useAlternate)
			{
				return CryptoHelper.ii(name);
			}
			return CryptoHelper.iF(name);
		}

		/// <summary>
		/// Non-fatal: the warning goes to the writer and to an ITlsErrorHandler callback, and the
		/// handshake continues.
		/// </summary>
		private void ReportWarning(int code, string message)
		{
			if (chunkWriter != null)
			{
				chunkWriter.KI(new TlsException(code, message));
			}
			if (callback != null)
			{
				ITlsErrorHandler handler = callback as ITlsErrorHandler;
				if (handler != null)
				{
					handler.NN(code, message);
				}
			}
		}

		/// <summary>
		/// Turns any exception into a TlsException for the listeners. Unless the session is
		/// established (stage 10), it also sends a completion notice carrying the error, so anyone
		/// waiting on the handshake learns that it failed.
		/// </summary>
		private void HandleError(Exception error)
		{
			TlsException tlsError = error as TlsException;
			if (tlsError == null)
			{
				tlsError = new TlsException(error);
			}
			if (chunkWriter != null)
			{
				chunkWriter.KI(tlsError);
			}
			if (callback != null)
			{
				ITlsErrorHandler handler = callback as ITlsErrorHandler;
				if (handler != null)
				{
					handler.NN(tlsError.L(), error.Message);
				}
			}
			if (stage != 10)
			{
				NotifyHandshakeComplete(tlsError);
			}
		}

		private void Log(string message)
		{
			if (callback != null)
			{
				callback.x(message);
			}
		}

		/// <summary>
		/// Without a callback, the certificate is accepted only when the validator status equals
		/// TlsConstants.L. With a callback, the one-element accept array starts at that verdict and
		/// the callback may change it. For a failed status, the message is prefixed with the status
		/// text in brackets.
		/// </summary>
		private bool ConfirmServerCertificate(byte[] chain, TlsCertificate certificate, uint status, string message)
		{
			if (callback == null)
			{
				return status == TlsConstants.L;
			}
			bool[] accept = new bool[] { status == TlsConstants.L };
			if (status != TlsConstants.L)
			{
				message = "[" + TlsUtilities.Kf((int)status) + "] " + message;
			}
			callback.V(chain, certificate.vt(), certificate.vc(), message, accept);
			return accept[0];
		}

		/// <summary>
		/// lastError is written only when an ISslNotifier is present. chunkWriter.eK is called in
		/// every case, success (error null) or failure.
		/// </summary>
		private void NotifyHandshakeComplete(TlsException error)
		{
			if (callback != null)
			{
				ISslNotifier notifier = callback as ISslNotifier;
				if (notifier != null)
				{
					lastError = error;
					notifier.aB(error);
				}
			}
			if (chunkWriter != null)
			{
				chunkWriter.eK();
			}
		}

		/// <summary>
		/// The array arguments are in/out slots. ProcessClientHello compares them after this call
		/// to see whether the callback chose another certificate.
		/// </summary>
		private void RaiseConnectionRequest(string cipherSuites, string signatureSchemes, int[] certificateStoreTypes, string[] certificateStores, string[] certificatePasswords, string[] certificateSubjects)
		{
			if (certificateCallback != null)
			{
				certificateCallback.j("", cipherSuites, signatureSchemes, certificateStoreTypes, certificateStores, certificatePasswords, certificateSubjects);
			}
		}

		/// <summary>
		/// Server-side twin of ConfirmServerCertificate, routed through certificateCallback, with
		/// the same default of accepting only status TlsConstants.L.
		/// </summary>
		private bool ConfirmClientCertificate(byte[] chain, TlsCertificate certificate, uint status, string message)
		{
			if (certificateCallback == null)
			{
				return status == TlsConstants.L;
			}
			bool[] accept = new bool[] { status == TlsConstants.L };
			if (status != TlsConstants.L)
			{
				message = "[" + TlsUtilities.Kf((int)status) + "] " + message;
			}
			certificateCallback.C("", chain, certificate.vt(), certificate.vc(), message, accept);
			return accept[0];
		}

		/// <summary>
		/// Blocking is left to chunkWriter.ee. With no writer this returns at once.
		/// </summary>
		private void WaitForData()
		{
			if (chunkWriter != null)
			{
				chunkWriter.ee();
			}
		}

		/// <summary>
		/// 16384 is only the starting size; WriteRaw appends every record of the flight until
		/// FlushBuffer.
		/// </summary>
		private void BeginBuffering()
		{
			outputBuffer = new TlsRecordBuffer(16384);
		}

		/// <summary>
		/// outputBuffer is cleared before WriteRaw runs, so the buffered bytes go to the transport
		/// instead of back into the buffer.
		/// </summary>
		private void FlushBuffer()
		{
			TlsRecordBuffer buffered = outputBuffer;
			outputBuffer = null;
			WriteRaw(buffered);
		}

		/// <summary>
		/// Splits the data into records of at most 16384 plaintext bytes. Example: 40000 bytes go
		/// out as 16384, 16384 and 7232. The handshake state is checked again before each chunk
		/// because a renegotiation can start between chunks. Mode 2 hands each chunk's bytes to
		/// chunkWriter.KC, and mode 3 calls KC with null.
		/// </summary>
		private void WriteApplicationRecords(byte[] data, int offset, int count, int mode)
		{
			int remaining = count;
			while (remaining > 0)
			{
				int chunk = Math.Min(16384, remaining);
				while (IsHandshaking())
				{
					WaitForData();
				}
				SendRecordData(23, currentState.edo, data, offset, chunk);
				if (mode == 2 && chunkWriter != null)
				{
					chunkWriter.KC(TlsUtilities.W(data, offset, chunk));
				}
				else if (mode == 3 && chunkWriter != null)
				{
					chunkWriter.KC(null);
				}
				offset += chunk;
				remaining -= chunk;
			}
		}

		/// <summary>
		/// In raw handshake mode the message bytes are written without a record header or
		/// encryption; otherwise SendRecordData frames and possibly encrypts them.
		/// </summary>
		private void SendRecord(byte contentType, short version, TlsRecordBuffer message)
		{
			if (rawHandshakeMode)
			{
				WriteRaw(message);
				if (packetLogging)
				{
					LogPacket(message, null, true);
				}
			}
			else
			{
				SendRecordData(contentType, version, message.p(), 0, message.W());
			}
		}

		/// <summary>
		/// Frames one record (type, version, length, body). Once currentState enables protection
		/// the record goes to EncryptAndSend, which reads the header fields back out of it;
		/// otherwise it is written in plaintext. TLS 1.3 always puts 771 in the record header
		/// whatever version is passed in.
		/// </summary>
		private void SendRecordData(byte contentType, short version, byte[] data, int offset, int length)
		{
			if (isTls13)
			{
				version = 771;
			}
			TlsRecordBuffer record = CreateRecordHeader(contentType, version);
			record.uu(length);
			record.y(data, offset, length);
			if (currentState != null && currentState.A())
			{
				record.v();
				EncryptAndSend(record);
			}
			else
			{
				WriteRaw(record);
				if (packetLogging)
				{
					LogPacket(record, null, true);
				}
			}
		}

		/// <summary>
		/// The length must be patched before the message bytes are added to the transcript, and
		/// they must be added before sending. Finished and CertificateVerify hash the transcript,
		/// so it has to hold every sent message with its final header in order.
		/// </summary>
		private void SendHandshakeMessage(TlsRecordBuffer message)
		{
			SetHandshakeLength(message);
			handshakeMessages.k(message.p());
			SendRecord(22, handshakeState.edo, message);
		}

		/// <summary>
		/// A handshake header is 1 type byte plus a 3-byte length, so the body length is the total
		/// minus 4. Example: a 42-byte message gets 38 written at offset 1.
		/// </summary>
		private void SetHandshakeLength(TlsRecordBuffer message)
		{
			int length = message.W() - 4;
			message.S(1, length);
		}

		/// <summary>
		/// Sends a fatal alert and then always throws, so code after a Fail call in the same branch
		/// never runs.
		/// </summary>
		private void Fail(int alert, string message)
		{
			SendAlert(2, alert);
			throw new TlsException(message);
		}

		/// <summary>
		/// Re-reads type, version and length from the framed plaintext record and writes the
		/// protected record in its place. AEAD suites seal the payload with a nonce and additional
		/// data; other suites add an optional explicit IV, a MAC and CBC padding before encrypting.
		/// Sequence numbers come from currentState.y.h(), the same call DecryptRecord mirrors on
		/// currentState.p.
		/// </summary>
		private void EncryptAndSend(TlsRecordBuffer record)
		{
			byte contentType = record.L();
			byte innerType = contentType;
			short version = record.b();
			// TLS 1.3 hides the real content type: every protected record travels as type 23 and
			// the real type goes inside the plaintext.
			if (isTls13)
			{
				contentType = 23;
			}
			int length = record.b();
			TlsRecordBuffer plain = new TlsRecordBuffer();
			int blockSize = currentState.y.q.X();
			byte[] payload = record.up(length);
			// TLS 1.3 inner plaintext is the payload followed by its real content type byte, with
			// no zero padding added. Example: a 100-byte handshake payload becomes 101 bytes
			// ending in 22.
			if (isTls13)
			{
				LogBytes("AEAD plainText", payload);
				byte[] padded = new byte[payload.Length + 1];
				ArrayUtilities.J(payload, 0, padded, 0, payload.Length);
				padded[payload.Length] = innerType;
				payload = padded;
				LogBytes("AEAD plainTextWithPadding", padded);
			}
			TlsRecordBuffer output = CreateRecordHeader(contentType, version);
			byte[] encrypted;
			if (currentState.y.q.LH())
			{
				TlsRecordBuffer nonce = new TlsRecordBuffer();
				TlsRecordBuffer additionalData = new TlsRecordBuffer();
				long sequence = currentState.y.h();
				// TLS 1.3 nonce: the per-direction IV with the sequence number mixed into its tail
				// by ComputeNonce. The additional data is the outer record header, whose length
				// counts the ciphertext plus the LN() bytes that DecryptRecord strips as the tag.
				// Example: 101 bytes plus 16 gives 117.
				if (isTls13)
				{
					byte[] iv = currentState.y.c();
					nonce.k(ComputeNonce(iv, sequence));
					additionalData.uI(contentType);
					additionalData.uY(version);
					additionalData.uu(payload.Length + currentState.y.q.LN());
				}
				else
				{
					nonce.k(currentState.y.c());
					nonce.uB(sequence);
					additionalData.uB(sequence);
					additionalData.uI(contentType);
					additionalData.uY(version);
					additionalData.uu(length);
				}
				currentState.y.q.h(nonce.u(), additionalData.u(), null);
				if (debugLogging)
				{
					LogBytes("AEAD encrypt Nonce", nonce.u());
					LogBytes("AEAD encrypt additional_data", additionalData.u());
					LogBytes("AEAD encrypt Key", currentState.y.q.M());
				}
				encrypted = currentState.y.q.q(payload);
				LogBytes("AEAD encrypted data+tag", encrypted);
				if (isTls13)
				{
					output.uu(encrypted.Length);
					output.k(encrypted);
				}
				else
				{
					// In TLS 1.2 the sequence is also sent in clear as the 8-byte explicit nonce
					// in front of the ciphertext, so the record length counts 8 extra bytes.
					output.uu(8 + encrypted.Length);
					output.uB(sequence);
					output.k(encrypted);
				}
				WriteRaw(output);
			}
			else
			{
				// A random explicit IV of one block is placed first only for block ciphers when
				// currentState.S() holds. The MAC below covers the payload alone, not this IV.
				if (!currentState.y.q.Ly() && currentState.S())
				{
					byte[] explicitIv = CryptoHelper.iU(blockSize);
					plain.k(explicitIv);
				}
				plain.k(payload);
				long sequence = currentState.y.h();
				AppendMac(payload, plain, sequence, contentType);
				if (!currentState.y.q.Ly())
				{
					int plainLength = plain.W();
					// Pads so that plaintext plus the final length byte fill whole blocks.
					// Example: block size 16 and 37 bytes give (37+1)%16 = 6, so 10 padding bytes
					// of value 10 plus the length byte make 48. If plaintext plus one is already a
					// multiple of the block size, the result would equal blockSize and is reset to
					// 0, leaving just the length byte.
					int paddingLength = blockSize - (plainLength + 1) % blockSize;
					if (paddingLength == blockSize)
					{
						paddingLength = 0;
					}
					for (int i = 0; i < paddingLength; i++)
					{
						plain.S(paddingLength);
					}
					plain.S(paddingLength);
				}
				byte[] plainBytes = plain.u();
				LogBytes("Plain", plainBytes);
				encrypted = currentState.y.q.q(plainBytes);
				LogBytes("Encrypted", encrypted);
				output.uu(encrypted.Length);
				output.k(encrypted);
				WriteRaw(output);
			}
			if (packetLogging)
			{
				LogPacket(record, output, true);
			}
		}

		/// <summary>
		/// Writes through chunkWriter.VU with mode 1 unless a flight is being buffered. When both
		/// outputBuffer and chunkWriter are null, the bytes go nowhere.
		/// </summary>
		private void WriteRaw(TlsRecordBuffer record)
		{
			byte[] data = record.p();
			int length = record.W();
			if (outputBuffer == null)
			{
				if (chunkWriter != null)
				{
					chunkWriter.VU(data, 0, length, 1, length);
				}
			}
			else
			{
				outputBuffer.y(data, 0, length);
			}
		}

		private TlsRecordBuffer CreateRecordHeader(byte contentType, short version)
		{
			TlsRecordBuffer header = new TlsRecordBuffer();
			header.uI(contentType);
			header.uY(version);
			return header;
		}

		/// <summary>
		/// The 3-byte length is written as 0 here and filled in by SetHandshakeLength when the
		/// message is sent.
		/// </summary>
		private TlsRecordBuffer CreateHandshakeHeader(byte messageType)
		{
			TlsRecordBuffer header = new TlsRecordBuffer();
			header.uI(messageType);
			header.uo(0);
			return header;
		}

		/// <summary>
		/// Reads a list with a sizeBytes-long byte-count prefix, taking itemSize-byte integers
		/// until that count is used, and returns the bytes used including the prefix. Callers
		/// compare the result with the extension length. Example: prefix 2, items 2, count 6 yield
		/// three values and return 8.
		/// </summary>
		private static int ReadIntList(TlsRecordBuffer buffer, int sizeBytes, int itemSize, ObjectList items)
		{
			int read = 0;
			int total;
			switch (sizeBytes)
			{
				case 1:
					total = buffer.L();
					break;
				case 2:
					total = buffer.b();
					break;
				case 3:
					total = buffer.A();
					break;
				case 4:
					total = buffer.S();
					break;
				default:
					throw new TlsException("Invalid sizeBytes=" + sizeBytes);
			}
			while (read < total)
			{
				int value;
				switch (itemSize)
				{
					case 1:
						value = buffer.L();
						break;
					case 2:
						value = buffer.b();
						break;
					case 3:
						value = buffer.A();
						break;
					case 4:
						value = buffer.S();
						break;
					default:
						throw new TlsException("Invalid intSize=" + itemSize);
				}
				items.Add(value);
				read += itemSize;
			}
			return read + sizeBytes;
		}

		/// <summary>
		/// Reads a list of (type, length, bytes) entries behind a sizeBytes-long prefix and returns
		/// the bytes used including the prefix. A typeSize of 0 reads no type and adds nothing to
		/// types. Example: sizes 2,2,2 and a count of 10 hold one entry with 6 data bytes, so 12 is
		/// returned.
		/// </summary>
		private static int ReadTypedItems(TlsRecordBuffer buffer, int sizeBytes, int typeSize, int itemLengthSize, ObjectList types, ObjectList items)
		{
			int read = 0;
			int total;
			switch (sizeBytes)
			{
				case 1:
					total = buffer.L();
					break;
				case 2:
					total = buffer.b();
					break;
				case 3:
					total = buffer.A();
					break;
				case 4:
					total = buffer.S();
					break;
				default:
					throw new TlsException("Invalid sizeBytes=" + sizeBytes);
			}
			read += sizeBytes;
			while (read < total + sizeBytes)
			{
				int type;
				switch (typeSize)
				{
					case 0:
						break;
					case 1:
						type = buffer.L();
						types.Add(type);
						break;
					case 2:
						type = buffer.b();
						types.Add(type);
						break;
					case 3:
						type = buffer.A();
						types.Add(type);
						break;
					case 4:
						type = buffer.S();
						types.Add(type);
						break;
					default:
						throw new TlsException("Invalid typeSize=" + typeSize);
				}
				read += typeSize;
				int itemLength;
				switch (itemLengthSize)
				{
					case 1:
						itemLength = buffer.L();
						break;
					case 2:
						itemLength = buffer.b();
						break;
					case 3:
						itemLength = buffer.A();
						break;
					case 4:
						itemLength = buffer.S();
						break;
					default:
						throw new TlsException("Invalid itemLenSize=" + itemLengthSize);
				}
				read += itemLengthSize;
				byte[] item = buffer.up(itemLength);
				read += itemLength;
				items.Add(item);
			}
			return read;
		}

		/// <summary>
		/// Parses the TLS 1.3 EncryptedExtensions list. The ALPN result is kept, extension 65445 is
		/// stored, server_name and supported_groups are accepted and dropped, and any other type
		/// ends the handshake with alert 47. The return value counts the 2-byte list prefix so the
		/// caller can compare it with the message length. Finishing moves the client to stage 31,
		/// where a CertificateRequest or Certificate may follow.
		/// </summary>
		private int ReadEncryptedExtensions(TlsRecordBuffer record)
		{
			int totalLength = record.b();
			int read = 0;
			while (read < totalLength)
			{
				int type = record.b() & 65535;
				int length = record.b();
				read += 4 + length;
				switch (type)
				{
					case 0:
						record.M(length);
						break;
					case 1:
						record.M(length);
						Fail(47, "Unsupported extension: EXT_MAX_FRAGMENT_LENGTH");
						break;
					case 10:
						ObjectList groups = new ObjectList();
						if (ReadIntList(record, 2, 2, groups) != length)
						{
							Fail(50, "Invalid EXT_SUPPORTED_GROUPS size.");
						}
						break;
					case 14:
						record.M(length);
						Fail(47, "Unsupported extension: EXT_USE_SRTP");
						break;
					case 15:
						record.M(length);
						Fail(47, "Unsupported extension: EXT_HEARTBEAT");
						break;
					case 16:
						// ALPN body: a 2-byte list length, then names each led by a 1-byte length.
						// position starts at 2 to account for the list length already read.
						// Several names are joined with commas.
						record.b();
						int position = 2;
						selectedProtocol = "";
						while (position < length)
						{
							int protocolLength = record.L() & 255;
							if (protocolLength > 0 && selectedProtocol.Length > 0)
							{
								selectedProtocol += ",";
							}
							if (protocolLength > 0)
							{
								selectedProtocol += TlsUtilities.KJ(record.up(protocolLength));
							}
							position += protocolLength + 1;
						}
						break;
					case 19:
						record.M(length);
						Fail(47, "Unsupported extension: EXT_CLIENT_CERTIFICATE_TYPE");
						break;
					case 42:
						record.M(length);
						Fail(47, "Unsupported extension: EXT_EARLY_DATA");
						break;
					case 65445:
						customExtensionData = record.up(length);
						break;
					default:
						record.M(length);
						Fail(47, "Unsupported extension: " + type);
						break;
				}
			}
			stage = 31;
			return read + 2;
		}

		/// <summary>
		/// Reads lifetime, age add, nonce, ticket and extensions only to check the length. Nothing
		/// is stored, so tickets are never used for resumption. The total is compared with the
		/// message length by the caller.
		/// </summary>
		private int ReadNewSessionTicket(TlsRecordBuffer record)
		{
			int read = 0;
			record.S();
			read += 4;
			record.S();
			read += 4;
			int nonceLength = record.L();
			read++;
			record.up(nonceLength);
			read += nonceLength;
			int ticketLength = record.b();
			read += 2;
			byte[] ticket = record.up(ticketLength);
			read += ticket.Length;
			read += ReadTypedItems(record, 2, 2, 2, new ObjectList(), new ObjectList());
			return read;
		}

		/// <summary>
		/// Handles one complete record. After close the bytes are passed on untouched. Otherwise
		/// the record is decrypted when the current state calls for it, a stored fragment is joined
		/// on, and the record is dispatched by content type. The version read here is only a
		/// fallback; decryption and dispatch use the header bytes.
		/// </summary>
		private void ProcessRecord(TlsRecordBuffer data)
		{
			TlsRecordBuffer record = data;
			TlsRecordBuffer encrypted = new TlsRecordBuffer();
			if (stage == 20)
			{
				WriteToReceiver(record.p(), 0, record.W());
				return;
			}
			byte contentType = record.q(0);
			// In TLS 1.3 only type-23 records are protected, so plaintext records such as a
			// ChangeCipherSpec are not passed to DecryptRecord.
			if (currentState != null && currentState.v())
			{
				if (!isTls13 || contentType == 23)
				{
					if (packetLogging)
					{
						encrypted.k(data.u());
					}
					record = DecryptRecord(record);
				}
			}
			int version = currentState != null ? currentState.edo : handshakeState != null ? handshakeState.edo : GetHighestVersion();
			int length;
			// Joins the stored fragment with this record's body, skipping the 5-byte header, and
			// always handles the result as handshake content.
			if (partialHandshake != null)
			{
				byte[] combined = TlsConstants.h(partialHandshake, record.X(5));
				record = new TlsRecordBuffer(combined);
				contentType = 22;
				length = combined.Length;
				partialHandshake = null;
			}
			else
			{
				contentType = record.L();
				version = record.b();
				length = record.b();
			}
			if (packetLogging)
			{
				LogPacket(record, encrypted.W() > 0 ? encrypted : null, false);
			}
			switch (contentType)
			{
				case 22:
					ProcessHandshakeRecord(record, length);
					break;
				case 21:
					ProcessAlert(record);
					break;
				case 20:
					ProcessChangeCipherSpec();
					break;
				case 23:
					DeliverApplicationData(record, length);
					break;
				// Unknown content types are allowed only while the server waits for its first
				// ClientHello, where they are taken as an SSL2-format hello; at any other stage
				// they are a fatal error.
				default:
					if (stage == 2)
					{
						ProcessSsl2Record(data);
					}
					else
					{
						throw new TlsException(278, "SSL data packet with unknown Content Type");
					}
					break;
			}
		}

		/// <summary>
		/// The SSL2 header length has its top bit set, so it is masked with 0x7FFF. Only message
		/// type 1, a ClientHello, is accepted, and a new transcript starts with the message bytes
		/// after the 2-byte header.
		/// </summary>
		private void ProcessSsl2Record(TlsRecordBuffer record)
		{
			record.v();
			int length = record.b() & 32767;
			byte messageType = record.L();
			if (messageType != 1)
			{
				throw new TlsException(278, "SSL 2.0 not supported");
			}
			handshakeMessages = new TlsRecordBuffer();
			AppendToTranscript(messageType, record, 2, length);
			ProcessSsl2ClientHello(record);
		}

		/// <summary>
		/// Type 0 (HelloRequest) is never added, so renegotiation prompts stay out of the hashed
		/// transcript.
		/// </summary>
		private void AppendToTranscript(byte messageType, TlsRecordBuffer buffer, int offset, int length)
		{
			if (messageType != 0)
			{
				handshakeMessages.y(buffer.p(), offset, length);
			}
		}

		/// <summary>
		/// Starts from the IV and XORs the 64-bit sequence number, big-endian, into its last eight
		/// bytes. Example: sequence 0x0102 XORs 0x02 into the last byte and 0x01 into the one
		/// before it.
		/// </summary>
		internal byte[] ComputeNonce(byte[] iv, long sequence)
		{
			byte[] nonce = TlsUtilities.v(iv);
			for (int i = 0; i < 8; i++)
			{
				nonce[nonce.Length - i - 1] ^= (byte)(sequence >> i * 8 & 255L);
			}
			return nonce;
		}

		/// <summary>
		/// Rebuilds a plaintext record (type, version, length, data) from a protected one, sends
		/// the right fatal alert and throws when anything fails. The result is positioned for
		/// ProcessRecord to read its header again.
		/// </summary>
		private TlsRecordBuffer DecryptRecord(TlsRecordBuffer record)
		{
			TlsRecordBuffer result = new TlsRecordBuffer();
			byte contentType = record.L();
			short version = record.b();
			int length = record.b();
			if (currentState.p.q.LH())
			{
				TlsRecordBuffer nonce = new TlsRecordBuffer();
				TlsRecordBuffer additionalData = new TlsRecordBuffer();
				byte[] cipherText;
				byte[] tag;
				long sequence;
				if (isTls13)
				{
					// The record must be longer than the tag, because at least the inner content
					// type byte has to remain.
					if (length <= currentState.p.q.LN())
					{
						SendAlert(2, 50);
						throw new TlsException(286, "AEAD encrypted packet is too short.");
					}
					byte[] iv = currentState.p.c();
					sequence = currentState.p.h();
					nonce.k(ComputeNonce(iv, sequence));
					// The ciphertext is everything left before the trailing tag. The additional
					// data repeats the outer header as received, with the full record length.
					cipherText = record.up(record.R() - currentState.p.q.LN());
					tag = record.up(currentState.p.q.LN());
					additionalData.uI(contentType);
					additionalData.uY(version);
					additionalData.uu(length);
				}
				else
				{
					// TLS 1.2 AEAD records carry an 8-byte explicit nonce and a tag, so shorter
					// records cannot be valid.
					if (length < 8 + currentState.p.q.LN())
					{
						SendAlert(2, 50);
						throw new TlsException(286, "AEAD encrypted packet is too short.");
					}
					sequence = currentState.p.h();
					byte[] explicitNonce = record.up(8);
					int dataLength = length - 8 - currentState.p.q.LN();
					nonce.k(currentState.p.q.c());
					nonce.k(explicitNonce);
					additionalData.uB(sequence);
					additionalData.uI(contentType);
					additionalData.uY(version);
					additionalData.uu(dataLength);
					cipherText = record.up(dataLength);
					tag = record.up(currentState.p.q.LN());
				}
				// Any exception in this block, whether a bad tag or a malformed inner plaintext,
				// ends in the same bad_record_mac alert (20) and the same message, so the cause is
				// not revealed to the peer.
				try
				{
					currentState.p.q.h(nonce.u(), additionalData.u(), tag);
					if (debugLogging)
					{
						LogBytes("AEAD decrypt Nonce", nonce.u());
						LogBytes("AEAD decrypt additional_data", additionalData.u());
						LogBytes("AEAD decrypt tag", tag);
						LogBytes("AEAD encrypt Key", currentState.p.q.M());
						LogBytes("AEAD encrypted data", cipherText);
					}
					byte[] plainText = currentState.p.q.u(cipherText);
					LogBytes("PlainText from Decrypted", plainText);
					if (isTls13)
					{
						// Strips trailing zero padding; the last non-zero byte is the real content
						// type. Example: plaintext ending 0x16 0x00 0x00 gives zeroCount 2 and
						// type 22. An all-zero plaintext indexes -1, throws, and is reported as a
						// failed decrypt.
						int zeroCount = 0;
						for (int i = plainText.Length - 1; i >= 0; i--)
						{
							if (plainText[i] != 0)
							{
								break;
							}
							zeroCount++;
						}
						byte realContentType = plainText[plainText.Length - zeroCount - 1];
						if (debugLogging)
						{
							LogDebug("Data realContentType:" + realContentType);
						}
						plainText = TlsUtilities.W(plainText, 0, plainText.Length - zeroCount - 1);
						result.uI(realContentType);
					}
					else
					{
						result.uI(contentType);
					}
					result.uY(version);
					LogBytes("AEAD decrypted plaintext", plainText);
					result.uu(plainText.Length);
					result.k(plainText);
				}
				catch (Exception ex)
				{
					if (debugLogging)
					{
						LogDebug("AEAD decrypt failed. (" + TlsException.L(ex) + ")");
					}
					SendAlert(2, 20);
					throw new TlsException(286, "AEAD decrypt failed.");
				}
			}
			else
			{
				result.uI(contentType);
				result.uY(version);
				byte[] cipherText = record.up(length);
				LogBytes("Encrypted data", cipherText);
				byte[] plainText = currentState.p.q.u(cipherText);
				LogBytes("Decrypted data", plainText);
				int plainLength = plainText.Length;
				int padding = 0;
				int start = 0;
				// For block ciphers the last plaintext byte is the padding count. A value that
				// would consume the whole plaintext is rejected before any offsets are worked out
				// from it.
				if (!currentState.p.q.Ly())
				{
					padding = plainText[plainLength - 1] & 255;
					if (padding >= plainLength)
					{
						SendAlert(2, 20);
						throw new TlsException(286, "Invalid padding found in encrypted packet");
					}
					if (currentState.S())
					{
						start += currentState.p.q.X();
					}
				}
				int macLength = currentState.p.q.J();
				// Example: 64 plaintext bytes, a 20-byte MAC, padding byte 11 and a 16-byte
				// explicit IV give dataEnd 64-20-12 = 32 and start 16, so 16 data bytes remain.
				int dataEnd = plainLength - macLength - (currentState.p.q.Ly() ? 0 : padding + 1);
				long sequence = currentState.p.h();
				// The MAC is computed before the padding is checked, so both failures pass through
				// the same computation first.
				byte[] mac = ComputeMac(currentState.p, plainText, start, dataEnd - start, sequence, contentType);
				// Padding byte values are checked only when currentState.q() holds; otherwise only
				// the count byte is used.
				if (!currentState.p.q.Ly() && currentState.q())
				{
					for (int i = plainLength - 2; i > plainLength - 1 - padding; i--)
					{
						if (plainText[i] != (byte)padding)
						{
							SendAlert(2, 20);
							throw new TlsException(286, "Invalid padding found in encrypted packet");
						}
					}
				}
				for (int i = 0; i < macLength; i++)
				{
					if (plainText[dataEnd + i] != mac[i])
					{
						SendAlert(2, 20);
						throw new TlsException(286, "Invalid MAC found in encrypted packet");
					}
				}
				result.uu(dataEnd - start);
				result.y(plainText, start, dataEnd - start);
			}
			// Positioned back for ProcessRecord, which reads the header of the rebuilt record
			// again.
			result.v();
			return result;
		}

		/// <summary>
		/// Keeps the unread tail from offset on, or clears pendingData when nothing is left. Every
		/// exit of ProcessRecords therefore leaves pendingData correct for the next call.
		/// </summary>
		private void SavePending(TlsRecordBuffer buffer, int offset)
		{
			int remaining = buffer.W() - offset;
			if (remaining == 0)
			{
				pendingData = null;
			}
			else
			{
				pendingData = buffer.X(offset);
			}
		}

		/// <summary>
		/// Returns the next complete record starting at offset, or null after saving the tail when
		/// fewer bytes are present. A TLS record needs its 5-byte header plus the length at
		/// offset+3; example: a length of 256 needs 261 bytes. A non-TLS type is an error for the
		/// client, while the server takes it as SSL2 framing with a 15-bit length plus 2 header
		/// bytes.
		/// </summary>
		private TlsRecordBuffer ExtractRecord(TlsRecordBuffer buffer, int offset)
		{
			int remaining = buffer.W() - offset;
			if (remaining < 5)
			{
				SavePending(buffer, offset);
				return null;
			}
			byte contentType = buffer.q(offset);
			if (TlsConstants.u(contentType))
			{
				int length = buffer.c(offset + 3);
				if (remaining < length + 5)
				{
					SavePending(buffer, offset);
					return null;
				}
				return new TlsRecordBuffer(buffer.p(), offset, length + 5);
			}
			if (isClient)
			{
				throw new TlsException(276, "Unrecognized SSL packet data received.");
			}
			int ssl2Length = buffer.c(0) & 32767;
			if (remaining < ssl2Length + 2)
			{
				SavePending(buffer, offset);
				return null;
			}
			return new TlsRecordBuffer(buffer.p(), offset, ssl2Length + 2);
		}

		/// <summary>
		/// Handles records one after another until the buffer runs out. A fully used buffer ends
		/// through ExtractRecord's short-tail path, which sets pendingData to null, and a partial
		/// tail is kept for the next call.
		/// </summary>
		private void ProcessRecords(TlsRecordBuffer buffer)
		{
			int offset = 0;
			while (true)
			{
				TlsRecordBuffer record = ExtractRecord(buffer, offset);
				if (record == null || record.W() == 0)
				{
					break;
				}
				offset += record.W();
				ProcessRecord(record);
			}
		}

		/// <summary>
		/// The receiver may accept only part of the data. Older leftovers are always offered first,
		/// and if they still do not fit, the new record is queued behind them undelivered. Example:
		/// 10 leftover bytes of which 4 are taken, plus a 50-byte record, leave 56 bytes pending.
		/// </summary>
		private void DeliverApplicationData(TlsRecordBuffer record, int length)
		{
			if (chunkWriter == null)
			{
				return;
			}
			int start = record.y();
			byte[] data = record.p();
			if (pendingInput != null)
			{
				int written = WriteToReceiver(pendingInput, 0, pendingInput.Length);
				if (written < pendingInput.Length)
				{
					TlsRecordBuffer combined = new TlsRecordBuffer(pendingInput.Length - written + length);
					combined.y(pendingInput, written, pendingInput.Length - written);
					combined.y(data, start, length);
					pendingInput = combined.p();
					return;
				}
			}
			int accepted = WriteToReceiver(data, start, length);
			if (accepted < length)
			{
				pendingInput = TlsUtilities.W(data, start + accepted, length - accepted);
			}
			else
			{
				pendingInput = null;
			}
		}

		/// <summary>
		/// With no writer every byte counts as accepted, so nothing is kept.
		/// </summary>
		private int WriteToReceiver(byte[] data, int offset, int count)
		{
			if (chunkWriter != null)
			{
				return chunkWriter.YB(data, offset, count);
			}
			return count;
		}

		/// <summary>
		/// Runs before a close_notify is answered, so data already decrypted is offered to the
		/// receiver before the session is marked closed.
		/// </summary>
		private void FlushPendingInput()
		{
			if (chunkWriter != null && pendingInput != null)
			{
				int written = WriteToReceiver(pendingInput, 0, pendingInput.Length);
				if (written < pendingInput.Length)
				{
					pendingInput = TlsUtilities.W(pendingInput, written, pendingInput.Length - written);
				}
				else
				{
					pendingInput = null;
				}
			}
		}

		private void AppendAlertToTranscript(TlsRecordBuffer record)
		{
			AppendToTranscript(21, record, 0, record.W());
		}

		/// <summary>
		/// close_notify (0) flushes pending data, replies with close_notify unless already closed,
		/// and sets stage 20. Any other fatal alert is only reported through HandleError without
		/// throwing here, and warnings are logged. In TLS 1.3 an alert with description 1 is also
		/// added to the transcript.
		/// </summary>
		private void ProcessAlert(TlsRecordBuffer record)
		{
			byte level = record.L();
			byte description = record.L();
			string name = TlsConstants.E(description, isTls13);
			if (isTls13 && description == 1)
			{
				AppendAlertToTranscript(record);
			}
			if (description == 0)
			{
				FlushPendingInput();
				Log("Received ALERT_CLOSE_NOTIFY, closing SSL connection");
				if (stage != 20)
				{
					try
					{
						SendAlert(1, 0);
					}
					catch (TlsException)
					{
					}
				}
				stage = 20;
			}
			else if (level == 2)
			{
				HandleError(new TlsException(286, "Received fatal alert: " + name));
			}
			else
			{
				Log("Warning Alert: " + name);
			}
		}

		/// <summary>
		/// On the first handshake no current state exists yet, so the handshake state itself
		/// becomes current. The read cipher of the new parameters is then installed and restarted
		/// with d(), while the write side keeps its old cipher until SendChangeCipherSpec.
		/// </summary>
		private void ProcessChangeCipherSpec()
		{
			if (currentState == null)
			{
				currentState = handshakeState;
			}
			currentState.p = handshakeState.p;
			currentState.p.d();
			Log("ChangeCipherSpec message received. Switching read context");
			currentState.n(handshakeState);
			currentState.X();
		}

		/// <summary>
		/// A record may carry several handshake messages or only the start of one. The 3-byte
		/// length after the type decides the case. Example: a 100-byte body whose first message
		/// says 40 processes 44 bytes and loops with 56. A message longer than the rest is saved
		/// whole in partialHandshake and finished by the next record.
		/// </summary>
		private void ProcessHandshakeRecord(TlsRecordBuffer record, int length)
		{
			while (length > 0)
			{
				int start = record.y();
				int messageLength = record.G(start + 1);
				int total = messageLength + 4;
				if (total == length)
				{
					ProcessHandshakeMessage(record);
					partialHandshake = null;
					length -= total;
				}
				else if (total < length)
				{
					TlsRecordBuffer message = new TlsRecordBuffer(record.up(total));
					ProcessHandshakeMessage(message);
					partialHandshake = null;
					length -= total;
				}
				else
				{
					partialHandshake = record.X(start);
					length = 0;
				}
			}
		}

		/// <summary>
		/// Dispatches one handshake message by type and keeps the transcript in step. Most messages
		/// are added before processing so that the following steps see them. CertificateVerify and
		/// Finished are added after verification, because their checks hash the transcript without
		/// themselves. NewSessionTicket and HelloRequest are never added.
		/// </summary>
		public void ProcessHandshakeMessage(TlsRecordBuffer record)
		{
			int start = record.y();
			byte messageType = record.L();
			int length = record.A();
			int total = length + 4;
			switch (messageType)
			{
				case 4:
					if (debugLogging)
					{
						LogBytes("NEW_SESSION_TICKET", record.R(start, total));
					}
					if (ReadNewSessionTicket(record) != length)
					{
						Fail(50, "Invalid NEW_SESSION_TICKET length.");
					}
					break;
				case 8:
					if (debugLogging)
					{
						LogBytes("EncryptedExtensions", record.R(start, total));
					}
					AppendToTranscript(messageType, record, start, total);
					if (ReadEncryptedExtensions(record) != length)
					{
						Fail(50, "Invalid Encrypted Extensions length.");
					}
					break;
				case 1:
					// A fresh transcript starts with each ClientHello, except for the second TLS
					// 1.3 ClientHello after a HelloRetryRequest, which must follow the
					// message-hash entry.
					if (!isTls13 || handshakeState == null || !handshakeState.a)
					{
						handshakeMessages = new TlsRecordBuffer();
					}
					AppendToTranscript(messageType, record, start, total);
					if (debugLogging)
					{
						LogBytes("ClientHello", record.R(start, total));
					}
					ProcessClientHello(record, length);
					break;
				case 2:
					if (debugLogging)
					{
						LogBytes("ServerHello", record.R(start, total));
					}
					AppendToTranscript(messageType, record, start, total);
					ProcessServerHello(record, length);
					break;
				case 11:
					if (debugLogging)
					{
						LogBytes("CERTIFICATE", record.R(start, total));
					}
					AppendToTranscript(messageType, record, start, total);
					ProcessCertificate(record, length);
					break;
				case 12:
					AppendToTranscript(messageType, record, start, total);
					ProcessServerKeyExchange(record, length);
					break;
				case 13:
					AppendToTranscript(messageType, record, start, total);
					if (isTls13)
					{
						ProcessTls13CertificateRequest(record, length);
					}
					else
					{
						ProcessCertificateRequest(record, length);
					}
					break;
				case 15:
					if (debugLogging)
					{
						LogBytes("CERTIFICATE_VERIFY", record.R(start, total));
					}
					ProcessCertificateVerify(record, length);
					AppendToTranscript(messageType, record, start, total);
					break;
				case 14:
					AppendToTranscript(messageType, record, start, total);
					ProcessServerHelloDone(length);
					break;
				case 16:
					AppendToTranscript(messageType, record, start, total);
					// The server has the master secret once the client's key exchange is read, so
					// the record keys are derived at once, ahead of the peer's ChangeCipherSpec.
					ProcessClientKeyExchange(record, length);
					DeriveKeys(handshakeState);
					break;
				case 20:
					if (debugLogging)
					{
						LogBytes("FINISHED", record.R(start, total));
					}
					ProcessFinished(record, length);
					AppendToTranscript(messageType, record, start, total);
					// In TLS 1.3 handshakeState.U (set from isClient by CreateConnectionState)
					// marks the client. The client derives application secrets from the transcript
					// that now includes the server Finished, sends its certificate and
					// CertificateVerify if one was requested, then sends its own Finished. Both
					// sides then switch to application keys.
					if (isTls13)
					{
						if (handshakeState.U)
						{
							DeriveTls13ApplicationSecrets(false);
							if (handshakeState.e)
							{
								SendCertificate();
								SendCertificateVerify();
							}
							SendFinished(handshakeState);
						}
						ActivateTls13ApplicationKeys(handshakeState);
					}
					else if (isClient == resumedSession)
					{
						SendChangeCipherSpec();
						SendFinished(handshakeState);
					}
					CompleteHandshake();
					break;
				case 0:
					ProcessHelloRequest(record, length);
					break;
				case 6:
					if (debugLogging)
					{
						LogBytes("Tls_1_3_HELLO_RETRY_REQUEST", record.R(start, total));
					}
					AppendToTranscript(messageType, record, start, total);
					ProcessHelloRetryRequest(record, length);
					break;
				default:
					Log("Unexpected Handshake message: " + messageType);
					break;
			}
		}

		/// <summary>
		/// Hashes the transcript through the server Finished and expands the current state's secret
		/// Y into client and server application traffic secrets, the exporter secret, and the
		/// matching keys and IVs. The keys are only stored; ActivateTls13ApplicationKeys installs
		/// them later.
		/// </summary>
		private void DeriveTls13ApplicationSecrets(bool sending)
		{
			byte[] messages = GetHandshakeMessages();
			LogBytes("data for h4, hsMessages", messages);
			byte[] messagesHash = currentState.J(messages);
			LogBytes("h4", messagesHash);
			KeyDerivation suite = currentState.L(sending);
			clientTrafficSecret = KeyDerivation.O(suite.Lo(), currentState.Y, TlsConstants.H, messagesHash, TlsConstants.edn);
			LogBytes("context.Tls13_ClientTrafficSecret", clientTrafficSecret);
			serverTrafficSecret = KeyDerivation.O(suite.Lo(), currentState.Y, TlsConstants.O, messagesHash, TlsConstants.edn);
			LogBytes("context.Tls13_ServerTrafficSecret", serverTrafficSecret);
			currentState.edw = KeyDerivation.O(suite.Lo(), currentState.Y, TlsConstants.T, messagesHash, TlsConstants.edn);
			LogBytes("context.Tls13_ExportSecret", currentState.edw);
			currentState.edx = KeyDerivation.a(suite.Lo(), clientTrafficSecret, TlsUtilities.Ki("key"), ITlsErrorHandler.p, suite.G(), TlsConstants.edn);
			LogBytes("context.Tls13_ClientTrafficKey", currentState.edx);
			currentState.C = KeyDerivation.a(suite.Lo(), clientTrafficSecret, TlsUtilities.Ki("iv"), ITlsErrorHandler.p, suite.X(), TlsConstants.edn);
			LogBytes("context.Tls13_ClientTrafficIV", currentState.C);
			currentState.edy = KeyDerivation.a(suite.Lo(), serverTrafficSecret, TlsUtilities.Ki("key"), ITlsErrorHandler.p, suite.G(), TlsConstants.edn);
			LogBytes("context.Tls13_ServerTrafficKey", currentState.edy);
			currentState.edz = KeyDerivation.a(suite.Lo(), serverTrafficSecret, TlsUtilities.Ki("iv"), ITlsErrorHandler.p, suite.X(), TlsConstants.edn);
			LogBytes("context.Tls13_ServerTrafficIV", currentState.edz);
		}

		/// <summary>
		/// Acted on only once established (stage 10). During a handshake the request is ignored.
		/// With renegotiation support off, a warning no_renegotiation alert (100) is sent;
		/// otherwise a new ClientHello starts the renegotiation.
		/// </summary>
		private void ProcessHelloRequest(TlsRecordBuffer record, int length)
		{
			Log("HelloRequest message received; server wants to renegotiate connection");
			if (stage == 10)
			{
				if (!GetRenegotiationInfoSupport())
				{
					Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
					SendAlert(1, 100);
				}
				else
				{
					SendClientHello();
				}
			}
		}

		/// <summary>
		/// Accepted once per handshake. After the 2-byte field that is read and dropped, the body
		/// must be an extension list whose key_share entry holds the chosen group in its first two
		/// bytes. Example: bytes 0x00 0x1D give 29. The group must be in the built-in full list,
		/// not the configured one, and the new ClientHello then carries a key share for that group
		/// only.
		/// </summary>
		private void ProcessHelloRetryRequest(TlsRecordBuffer record, int length)
		{
			if (handshakeState.a)
			{
				Fail(10, "HELLO_RETRY_REQUEST can only be sent once.");
			}
			handshakeState.a = true;
			record.b();
			int read = 2;
			ObjectList types = new ObjectList();
			ObjectList values = new ObjectList();
			read += ReadTypedItems(record, 2, 2, 2, types, values);
			if (read != length)
			{
				Fail(50, "Invalid length of HELLO_RETRY_REQUEST");
			}
			int groupId = 0;
			for (int i = 0; i < types.M(); i++)
			{
				if ((int)types.X(i) == 51)
				{
					byte[] value = (byte[])values.X(i);
					groupId = value[0] & 255;
					groupId <<= 8;
					groupId |= value[1] & 255;
					break;
				}
			}
			if (groupId == 0)
			{
				Fail(50, "Cannot find group id in HELLO_RETRY_REQUEST");
			}
			bool found = false;
			string[] groups = TlsUtilities.y("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
			for (int i = 0; i < groups.Length; i++)
			{
				if (TlsConstants.W(groups[i]) == groupId)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				Fail(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + groupId);
			}
			handshakeState.eeb = groupId;
			SendClientHello();
		}

		/// <summary>
		/// Server handling of a ClientHello. It negotiates version, compression, extensions,
		/// signature scheme, cipher suite and key-share group, may let the certificate callback
		/// swap the certificate, and then either sends a HelloRetryRequest or continues the
		/// handshake through ContinueServerHandshake. On renegotiation it refuses with a warning
		/// alert when renegotiation support is off.
		/// </summary>
		private void ProcessClientHello(TlsRecordBuffer record, int length)
		{
			Log("ClientHello message received");
			if (stage == 10 && !GetRenegotiationInfoSupport())
			{
				Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
				SendAlert(1, 100);
				return;
			}
			if (stage != 10 && stage != 2)
			{
				UnexpectedMessage("ClientHello");
			}
			Log(FormatEnabledVersions());
			// The state from the first ClientHello is kept across a HelloRetryRequest, so its
			// random and transcript stay in use.
			if (!isTls13 || handshakeState == null || !handshakeState.a)
			{
				handshakeState = CreateConnectionState();
			}
			// edp keeps the version the client offered, which ReadRsaClientKeyExchange later
			// matches against the pre-master secret. edo keeps the version NegotiateVersion
			// settled on, at most 771; supported_versions may raise it.
			short version = record.b();
			handshakeState.edp = version;
			version = NegotiateVersion(version);
			handshakeState.edo = version;
			handshakeState.edr = record.up(32);
			byte[] sessionId = record.up(record.L());
			SessionState resumed = FindSession(sessionId);
			if (resumed != null)
			{
				Log("Resuming previous SSL session.");
			}
			int suiteCount = record.b() / 2;
			int[] cipherSuites = new int[suiteCount];
			for (int i = 0; i < suiteCount; i++)
			{
				cipherSuites[i] = record.b() & 65535;
			}
			Log(FormatCipherSuites(cipherSuites));
			// Only the null compression method (0) is accepted. If the client lists methods but
			// not 0, the handshake fails with alert 40.
			byte[] compressionMethods = record.up(record.L());
			int compression = -1;
			for (int i = 0; i < compressionMethods.Length; i++)
			{
				if (compressionMethods[i] == 0)
				{
					compression = compressionMethods[i];
					break;
				}
			}
			if (compression != 0)
			{
				SendAlert(2, 40);
				throw new TlsException(278, "Could not agree on a compression method");
			}
			ObjectList extensionTypes = new ObjectList();
			ObjectList extensionData = new ObjectList();
			// Extensions exist only if bytes remain, and their parsed size must equal all
			// remaining bytes exactly.
			int extensionsLength = record.R();
			if (extensionsLength > 0)
			{
				int parsed = ReadTypedItems(record, 2, 2, 2, extensionTypes, extensionData);
				if (parsed != extensionsLength)
				{
					Fail(50, "Invalid Extensions.");
				}
			}
			ObjectList keyShareGroups = new ObjectList();
			ObjectList keyShareValues = new ObjectList();
			ObjectList tls13Groups = new ObjectList();
			ObjectList ecGroups = new ObjectList();
			ObjectList signatureSchemes = new ObjectList();
			for (int i = 0; i < extensionTypes.M(); i++)
			{
				int type = (int)extensionTypes.X(i);
				byte[] data = (byte[])extensionData.X(i);
				switch (type)
				{
					// The client's groups are split into those allowed for TLS 1.3 and those
					// allowed for older EC suites, keeping the client's order; unknown groups are
					// dropped.
					case 10:
						ObjectList groups = new ObjectList();
						if (ReadIntList(new TlsRecordBuffer(data), 2, 2, groups) != data.Length)
						{
							Fail(50, "Invalid EXT_SUPPORTED_GROUPS");
						}
						string[] tls13Names = TlsUtilities.y(tls13SupportedGroups, ",", true, false);
						string[] ecNames = TlsUtilities.y(ecCurves, ",", true, false);
						for (int j = 0; j < groups.M(); j++)
						{
							int group = (int)groups.X(j);
							for (int n = 0; n < tls13Names.Length; n++)
							{
								if (TlsConstants.W(tls13Names[n]) == group)
								{
									tls13Groups.Add(group);
									break;
								}
							}
							for (int n = 0; n < ecNames.Length; n++)
							{
								if (TlsConstants.W(ecNames[n]) == group)
								{
									ecGroups.Add(group);
									break;
								}
							}
						}
						break;
					case 13:
						if (ReadIntList(new TlsRecordBuffer(data), 2, 2, signatureSchemes) != data.Length)
						{
							Fail(50, "Invalid EXT_SIG_ALG");
						}
						break;
					// The first listed version that survives is used. A TLS 1.3 entry is kept only
					// while TLS 1.3 is enabled, and other entries go through NegotiateVersion,
					// whose exceptions are swallowed so the next entry is tried. This also sets
					// isTls13 for the rest of the handshake.
					case 43:
						ObjectList versions = new ObjectList();
						ReadIntList(new TlsRecordBuffer(data), 1, 2, versions);
						for (int j = 0; j < versions.M(); j++)
						{
							version = (short)((int)versions.X(j) & 65535);
							try
							{
								if (!TlsConnectionState.M(version) || !IsTls13Enabled())
								{
									version = NegotiateVersion(version);
								}
								isTls13 = TlsConnectionState.M(version);
								handshakeState.edo = version;
								break;
							}
							catch (Exception)
							{
							}
						}
						break;
					case 51:
						if (ReadTypedItems(new TlsRecordBuffer(data), 2, 2, 2, keyShareGroups, keyShareValues) != data.Length)
						{
							Fail(50, "Invalid EXT_KEY_SHARE");
						}
						break;
					case 45:
						// Only the syntax is checked: the mode count must match the bytes present.
						// The modes themselves are not stored.
						TlsRecordBuffer modes = new TlsRecordBuffer(data);
						int modeCount = modes.L();
						while (modeCount > 0)
						{
							modes.L();
							modeCount--;
						}
						if (modes.R() != 0)
						{
							Fail(50, "Invalid EXT_PSK_KEY_EXCHANGE_MODES");
						}
						break;
				}
			}
			// Builds the comma lists for the connection-request callback, leaving out suites
			// KeyDerivation does not name and schemes TlsConstants.M cannot name.
			string offeredSuites = "";
			string offeredSchemes = "";
			for (int i = 0; i < cipherSuites.Length; i++)
			{
				string name = KeyDerivation.c(cipherSuites[i]);
				if (!name.StartsWith("Unknown"))
				{
					if (offeredSuites.Length > 0)
					{
						offeredSuites += ",";
					}
					offeredSuites += name;
				}
			}
			for (int i = 0; i < signatureSchemes.M(); i++)
			{
				string name = TlsConstants.M((int)signatureSchemes.X(i));
				if (!name.Equals(((int)signatureSchemes.X(i)).ToString()))
				{
					if (offeredSchemes.Length > 0)
					{
						offeredSchemes += ",";
					}
					offeredSchemes += name;
				}
			}
			// The server needs localCertificate here; the callback receives its current values and
			// may replace them.
			string store = TlsUtilities.KK(localCertificate.u());
			int[] certificateStoreTypes = new int[] { localCertificate.f() };
			string[] certificateStores = new string[] { store };
			string[] certificatePasswords = new string[] { localCertificate.L() };
			string[] certificateSubjects = new string[] { localCertificate.vt() };
			RaiseConnectionRequest(offeredSuites, offeredSchemes, certificateStoreTypes, certificateStores, certificatePasswords, certificateSubjects);
			// The certificate counts as changed only when every slot is non-null and at least one
			// differs. The new certificate is then used for both suite selection and signing.
			bool unchanged = certificateStores[0] == null || certificatePasswords[0] == null || certificateSubjects[0] == null || certificateStoreTypes[0] == localCertificate.f() && certificateStores[0].Equals(store) && certificatePasswords[0].Equals(localCertificate.L()) && certificateSubjects[0].Equals(localCertificate.vt());
			if (!unchanged)
			{
				localCertificate = new TlsCertificate(certificateStoreTypes[0], certificateStores[0], certificatePasswords[0], certificateSubjects[0]);
				handshakeState.edt = localCertificate;
				Log("The certificate is changed in the event SSLConnectionRequest.");
			}
			// Picks the first scheme in the client's order that the local certificate supports; it
			// is recorded both as the peer scheme (I) and as the local scheme (eea).
			int selectedScheme = 0;
			if (signatureSchemes.M() != 0)
			{
				ObjectList supported = GetSupportedSignatureSchemes(localCertificate, tls13SignatureAlgorithms);
				for (int i = 0; i < signatureSchemes.M(); i++)
				{
					int scheme = (int)signatureSchemes.X(i);
					for (int j = 0; j < supported.M(); j++)
					{
						if (scheme == (int)supported.X(j))
						{
							handshakeState.I = scheme;
							selectedScheme = scheme;
							break;
						}
					}
					if (selectedScheme != 0)
					{
						handshakeState.eea = selectedScheme;
						break;
					}
				}
				if (debugLogging)
				{
					LogDebug("Selected Tls13_PeerSignatureScheme:" + TlsConstants.M(handshakeState.I));
					LogDebug("Selected Tls13_OurSignatureScheme:" + TlsConstants.M(handshakeState.eea));
				}
			}
			// When only the TLS 1.3 bits are enabled, a client that did not negotiate TLS 1.3 is
			// refused with alert 40.
			if (enabledProtocols == 12288 && !isTls13)
			{
				SendAlert(2, 40);
				throw new TlsException(278, "Could not agree on tls version. Only tls 1.3 is accepted.");
			}
			if (isTls13 && selectedScheme == 0)
			{
				Fail(40, "Cannot find a matching signature scheme.");
			}
			// The suite choice depends on the certificate's key, the matching groups for the
			// negotiated version, the filter and the weak-key policy; null means no common suite.
			KeyDerivation suite = KeyDerivation.w(cipherSuites, localCertificate, isTls13 ? tls13Groups : ecGroups, cipherSuiteFilter, requestClientCertificate, allowWeakKeys, isTls13, GetHighestVersion());
			if (suite == null)
			{
				SendAlert(2, 40);
				throw new TlsException(278, "Could not agree on a cipher suite");
			}
			Log(FormatSelectedVersion(version));
			Log("Selected Cipher Suite: " + suite);
			// With TLS 1.3 enabled but an older version chosen, a fixed sentinel is written over
			// the tail of the server random (eds). Clients check it in the non-TLS 1.3 branch of
			// ProcessServerHello.
			if (IsTls13Enabled() && !TlsConnectionState.M(version) && !isTls13)
			{
				byte[] sentinel = null;
				if (version == 771)
				{
					sentinel = TlsConstants.z;
				}
				else if (version == 770)
				{
					sentinel = TlsConstants.jn;
				}
				if (sentinel != null)
				{
					ArrayUtilities.J(sentinel, 0, handshakeState.eds, handshakeState.eds.Length - sentinel.Length, sentinel.Length);
				}
			}
			if (isTls13)
			{
				byte[] keyShare = null;
				int selectedGroup = 0;
				// Takes the first client key share, in the client's order, whose group is among
				// the accepted TLS 1.3 groups.
				for (int i = 0; i < keyShareValues.M(); i++)
				{
					int group = (int)keyShareGroups.X(i);
					for (int j = 0; j < tls13Groups.M(); j++)
					{
						if ((int)tls13Groups.X(j) == group)
						{
							keyShare = (byte[])keyShareValues.X(i);
							selectedGroup = group;
							break;
						}
					}
					if (keyShare != null)
					{
						break;
					}
				}
				Log("Selected Group: " + TlsConstants.k(selectedGroup));
				if (keyShare == null)
				{
					// With no usable share but a common group and no retry yet, the server answers
					// with a HelloRetryRequest. The transcript so far is replaced by a
					// message-hash entry: type 254, two zero bytes, a one-byte length and the
					// hash. Example: SHA-256 gives FE 00 00 20 followed by 32 bytes.
					if (tls13Groups.M() > 0 && !handshakeState.a)
					{
						handshakeState.edq = sessionId;
						handshakeState.p.Ke(suite);
						handshakeState.p.KQ(compression);
						handshakeState.X();
						byte[] transcriptHash = handshakeState.J(handshakeMessages.p());
						handshakeMessages.G();
						handshakeMessages.S(254);
						handshakeMessages.k(new byte[2]);
						handshakeMessages.S(transcriptHash.Length);
						handshakeMessages.k(transcriptHash);
						SendHelloRetryRequest(handshakeState, suite.Lv(), (int)tls13Groups.X(0));
						return;
					}
					Fail(50, "Invalid key share for DHE group.");
				}
				KeyExchange exchange;
				// Groups accepted by IsNamedGroupTls13 use an elliptic-curve exchange; the others
				// use the finite-field one. In both cases the client's share is loaded as the peer
				// key.
				if (IsNamedGroupTls13(selectedGroup))
				{
					exchange = KeyExchange.q();
					IKeyExchangeGroup keyGroup = (IKeyExchangeGroup)exchange;
					keyGroup.v(selectedGroup, true);
					keyGroup.p();
				}
				else
				{
					exchange = KeyExchange.O();
					exchange.q(false, selectedGroup, true);
				}
				handshakeState.m = exchange;
				LogBytes("selectedKeyShare", keyShare);
				handshakeState.m.az(keyShare);
			}
			else if (suite.Lf())
			{
				int curve;
				// For Lr() suites the curve comes from the certificate's own key; otherwise the
				// first common EC group in the client's order is used.
				if (suite.Lr())
				{
					curve = IKeyExchangeGroup.y(((EcCurveParameters)CertificateValidator.G(localCertificate)).V);
				}
				else
				{
					curve = (int)ecGroups.X(0);
				}
				Log("Selected Group: " + TlsConstants.k(curve));
				KeyExchange exchange = KeyExchange.q();
				((IKeyExchangeGroup)exchange).v(curve, false);
				handshakeState.m = exchange;
			}
			// TLS 1.2 and older get a fresh 32-byte session id unless resuming; TLS 1.3 echoes the
			// client's id as received.
			if (!isTls13 && resumed == null)
			{
				sessionId = GenerateSessionId();
			}
			handshakeState.edq = sessionId;
			handshakeState.p.Ke(suite);
			handshakeState.p.KQ(compression);
			handshakeState.y.Ke(suite);
			handshakeState.y.KQ(compression);
			handshakeState.X();
			ContinueServerHandshake(resumed);
		}

		/// <summary>
		/// Maps the configured scheme names to codes and keeps those the certificate's key can
		/// produce. Key type 1 admits the RSA codes 0x0401, 0x0501, 0x0601 and 0x0804 to 0x0806.
		/// Type 3 and type 4 keys admit the single code that matches their curve index. A null
		/// certificate or any other key type gives an empty list. Configured order is kept.
		/// </summary>
		private static ObjectList GetSupportedSignatureSchemes(TlsCertificate certificate, string algorithms)
		{
			string[] names = TlsUtilities.y(algorithms, ",", true, false);
			int[] schemes = new int[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				schemes[i] = TlsConstants.p(names[i]);
			}
			ObjectList result = new ObjectList();
			int keyType = 0;
			if (certificate != null)
			{
				keyType = certificate.vL();
			}
			if (keyType == 1)
			{
				for (int i = 0; i < schemes.Length; i++)
				{
					int scheme = schemes[i];
					switch (scheme)
					{
						case 1025:
						case 1281:
						case 1537:
						case 2052:
						case 2053:
						case 2054:
							result.Add(scheme);
							break;
					}
				}
			}
			else if (keyType == 3)
			{
				int curve = ((EcCurveParameters)CertificateValidator.G(certificate)).V;
				for (int i = 0; i < schemes.Length; i++)
				{
					int scheme = schemes[i];
					if (curve == 0 && scheme == 1027)
					{
						result.Add(scheme);
					}
					else if (curve == 1 && scheme == 1283)
					{
						result.Add(scheme);
					}
					else if (curve == 2 && scheme == 1539)
					{
						result.Add(scheme);
					}
				}
			}
			else if (keyType == 4)
			{
				int curve = ((EcCurveParameters)CertificateValidator.A(certificate)).V;
				for (int i = 0; i < schemes.Length; i++)
				{
					int scheme = schemes[i];
					if (curve == 3 && scheme == 2055)
					{
						result.Add(scheme);
					}
					else if (curve == 4 && scheme == 2056)
					{
						result.Add(scheme);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Written as a ServerHello (type 2) carrying the fixed TlsConstants.jj random. Its
		/// extensions are a key_share naming only the wanted group and supported_versions. The a
		/// flag marks the state so that a second retry is refused.
		/// </summary>
		private void SendHelloRetryRequest(TlsConnectionState context, int cipherSuite, int group)
		{
			TlsRecordBuffer message = CreateHandshakeHeader(2);
			message.uu(771);
			message.k(TlsConstants.jj);
			message.S(context.edq.Length);
			message.k(context.edq);
			message.uu(cipherSuite);
			message.S(context.p.O());
			TlsRecordBuffer extensions = new TlsRecordBuffer();
			extensions.uu(51);
			extensions.uu(2);
			extensions.uu(group);
			extensions.uu(43);
			extensions.uu(2);
			extensions.uY(context.edo);
			message.uu(extensions.W());
			message.k(extensions.u());
			SendHandshakeMessage(message);
			Log("HelloRetryRequest message sent");
			context.a = true;
		}

		/// <summary>
		/// Accepts SSL2-format hellos only when they offer at least 768. Cipher specs are 3 bytes
		/// each. The client challenge becomes the 32-byte client random: shorter challenges are
		/// left-padded with zeros and longer ones keep their last 32 bytes. Example: a 16-byte
		/// challenge becomes 16 zero bytes followed by it. The offered session id is read and
		/// replaced by a new one.
		/// </summary>
		private void ProcessSsl2ClientHello(TlsRecordBuffer record)
		{
			Log("ClientHello (SSL2) message received");
			short version = record.b();
			if (version < 768)
			{
				throw new TlsException(278, "SSL2 not supported");
			}
			handshakeState = CreateConnectionState();
			handshakeState.edp = version;
			version = NegotiateVersion(version);
			handshakeState.edo = version;
			int suiteCount = record.b() / 3;
			int sessionIdLength = record.b();
			int challengeLength = record.b();
			int[] cipherSuites = new int[suiteCount];
			for (int i = 0; i < suiteCount; i++)
			{
				cipherSuites[i] = record.A();
			}
			Log(FormatCipherSuites(cipherSuites));
			KeyDerivation suite = KeyDerivation.w(cipherSuites, localCertificate, null, cipherSuiteFilter, requestClientCertificate, allowWeakKeys, false, GetHighestVersion());
			if (suite == null)
			{
				SendAlert(2, 40);
				throw new TlsException(278, "Could not agree on a cipher suite");
			}
			Log(FormatSelectedVersion(version));
			Log("Selected Cipher Suite: " + suite);
			record.up(sessionIdLength);
			byte[] sessionId = GenerateSessionId();
			byte[] challenge = record.up(challengeLength);
			if (challengeLength < 16)
			{
				throw new TlsException(278, "SSL2 ClientHello challenge too short");
			}
			if (challengeLength < 32)
			{
				byte[] padded = new byte[32];
				ArrayUtilities.J(challenge, 0, padded, padded.Length - challengeLength, challengeLength);
				challenge = padded;
			}
			else if (challengeLength > 32)
			{
				byte[] truncated = new byte[32];
				ArrayUtilities.J(challenge, challenge.Length - truncated.Length, truncated, 0, truncated.Length);
				challenge = truncated;
			}
			handshakeState.edq = sessionId;
			handshakeState.edr = challenge;
			handshakeState.p.Ke(suite);
			handshakeState.y.Ke(suite);
			handshakeState.p.KQ(0);
			handshakeState.y.KQ(0);
			handshakeState.X();
			ContinueServerHandshake(null);
		}

		/// <summary>
		/// Always sends an empty extension list: a 2-byte zero length.
		/// </summary>
		private void SendEncryptedExtensions(TlsConnectionState context)
		{
			TlsRecordBuffer message = CreateHandshakeHeader(8);
			TlsRecordBuffer extensions = new TlsRecordBuffer();
			message.uu(extensions.W());
			message.k(extensions.u());
			SendHandshakeMessage(message);
			Log("Encrypted Extensions message sent");
		}

		/// <summary>
		/// TLS 1.3 sends the whole server flight after ServerHello: handshake keys,
		/// EncryptedExtensions, an optional CertificateRequest, Certificate, CertificateVerify and
		/// Finished, then application secrets. The stage waits for a client certificate only when
		/// one was requested and the suite is not Ls(). For TLS 1.2 and older, a resumed session
		/// sends ChangeCipherSpec and Finished at once. Otherwise Certificate, ServerKeyExchange,
		/// an optional CertificateRequest and ServerHelloDone are buffered and flushed together,
		/// even when one of them throws.
		/// </summary>
		private void ContinueServerHandshake(SessionState session)
		{
			SendServerHello(handshakeState);
			if (isTls13)
			{
				DeriveTls13HandshakeSecrets();
				SendEncryptedExtensions(handshakeState);
				if (requestClientCertificate && !handshakeState.p.q.Ls())
				{
					SendTls13CertificateRequest();
				}
				SendCertificate();
				SendCertificateVerify();
				SendFinished(handshakeState);
				DeriveTls13ApplicationSecrets(true);
				stage = requestClientCertificate && !handshakeState.p.q.Ls() ? 3 : 8;
			}
			else
			{
				stage = 8;
				if (currentState == null)
				{
					currentState = CreateConnectionState();
				}
				if (session != null)
				{
					handshakeState.Y = session.L();
					resumedSession = true;
					DeriveKeys(handshakeState);
					SendChangeCipherSpec();
					SendFinished(handshakeState);
				}
				else
				{
					BeginBuffering();
					try
					{
						if (localCertificate != null && !handshakeState.p.q.Ls())
						{
							SendCertificate();
						}
						SendServerKeyExchange();
						if (requestClientCertificate && !handshakeState.p.q.Ls())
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
		/// Runs the TLS 1.3 key schedule up to the handshake keys. The PSK slot is always set to a
		/// hash-length zero array, so the early secret carries no pre-shared key. The key-exchange
		/// secret then gives the handshake secret, the transcript hash through ServerHello gives
		/// both traffic secrets, their keys, IVs and finished keys, and the derived secret gives
		/// the value stored in Y for the application phase. Both ciphers are restarted, and the
		/// state becomes current or is merged into the current one.
		/// </summary>
		private void DeriveTls13HandshakeSecrets()
		{
			handshakeState.edv = null;
			handshakeState.m.ea();
			byte[] sharedSecret = handshakeState.m.eP();
			LogBytes("dhSecret", sharedSecret);
			handshakeState.X();
			KeyDerivation suite = handshakeState.p.q;
			byte[] zeros = new byte[suite.J()];
			if (handshakeState.edv == null)
			{
				handshakeState.edv = zeros;
			}
			LogBytes("PSK", handshakeState.edv);
			byte[] earlySecret = KeyDerivation.f(suite.Lo(), handshakeState.edv, zeros);
			LogBytes("Tls13_EarlySecret", earlySecret);
			byte[] emptyHash = CryptoHelper.iF(suite.Lt()).ComputeHash(ITlsErrorHandler.p);
			LogBytes("h0", emptyHash);
			byte[] preHandshakeSecret = KeyDerivation.O(suite.Lo(), earlySecret, TlsConstants.edm, emptyHash, TlsConstants.edn);
			LogBytes("preHandshakeSecret", preHandshakeSecret);
			byte[] handshakeSecret = KeyDerivation.f(suite.Lo(), preHandshakeSecret, sharedSecret);
			LogBytes("Tls13_HandshakeSecret", handshakeSecret);
			if (debugLogging)
			{
				LogBytes("h2 bytes:", handshakeMessages.u());
			}
			// The transcript must end with ServerHello here. The server calls this after
			// SendServerHello, and the client after adding the received ServerHello.
			byte[] messagesHash = handshakeState.J(handshakeMessages.u());
			LogBytes("h2", messagesHash);
			clientHandshakeTrafficSecret = KeyDerivation.O(suite.Lo(), handshakeSecret, TlsConstants.Q, messagesHash, TlsConstants.edn);
			LogBytes("Tls13_ClientHandshakeTrafficSecret", clientHandshakeTrafficSecret);
			serverHandshakeTrafficSecret = KeyDerivation.O(suite.Lo(), handshakeSecret, TlsConstants.edl, messagesHash, TlsConstants.edn);
			LogBytes("Tls13_ServerHandshakeTrafficSecret", serverHandshakeTrafficSecret);
			byte[] clientKey = KeyDerivation.a(suite.Lo(), clientHandshakeTrafficSecret, TlsUtilities.Ki("key"), ITlsErrorHandler.p, suite.G(), TlsConstants.edn);
			LogBytes("Tls13_ClientHandshakeKey", clientKey);
			byte[] clientIv = KeyDerivation.a(suite.Lo(), clientHandshakeTrafficSecret, TlsUtilities.Ki("iv"), ITlsErrorHandler.p, suite.X(), TlsConstants.edn);
			LogBytes("Tls13_ClientHandshakeIV", clientIv);
			byte[] serverKey = KeyDerivation.a(suite.Lo(), serverHandshakeTrafficSecret, TlsUtilities.Ki("key"), ITlsErrorHandler.p, suite.G(), TlsConstants.edn);
			LogBytes("Tls13_ServerHandshakeKey", serverKey);
			byte[] serverIv = KeyDerivation.a(suite.Lo(), serverHandshakeTrafficSecret, TlsUtilities.Ki("iv"), ITlsErrorHandler.p, suite.X(), TlsConstants.edn);
			LogBytes("Tls13_ServerHandshakeIV", serverIv);
			byte[] derivedSecret = KeyDerivation.O(suite.Lo(), handshakeSecret, TlsConstants.edm, emptyHash, TlsConstants.edn);
			handshakeState.Y = KeyDerivation.f(suite.Lo(), derivedSecret, zeros);
			LogBytes("MasterSecret", handshakeState.Y);
			handshakeState.i(clientKey, clientIv);
			handshakeState.S(serverKey, serverIv);
			byte[] clientFinishedKey = KeyDerivation.a(suite.Lo(), clientHandshakeTrafficSecret, TlsConstants.B, ITlsErrorHandler.p, suite.J(), TlsConstants.edn);
			LogBytes("client_finished_key", clientFinishedKey);
			byte[] serverFinishedKey = KeyDerivation.a(suite.Lo(), serverHandshakeTrafficSecret, TlsConstants.B, ITlsErrorHandler.p, suite.J(), TlsConstants.edn);
			LogBytes("server_finished_key", serverFinishedKey);
			handshakeState.b(clientFinishedKey, serverFinishedKey);
			handshakeState.f(clientIv, serverIv);
			handshakeState.p.d();
			handshakeState.y.d();
			if (currentState == null)
			{
				currentState = handshakeState;
			}
			else
			{
				currentState.n(handshakeState);
			}
		}

		/// <summary>
		/// Client handling of a ServerHello, which may also be a TLS 1.3 HelloRetryRequest marked
		/// by the fixed random. TLS 1.3 checks the version and suite against what was offered,
		/// loads the server's key share or takes the retry group, and either derives handshake keys
		/// (stage 30) or sends a new ClientHello. Older versions check the downgrade sentinel,
		/// record the suite, read ALPN, and resume when the session id matches the stored session.
		/// </summary>
		private void ProcessServerHello(TlsRecordBuffer record, int length)
		{
			bool isRetry = false;
			Log("ServerHello message received");
			if (stage != 0)
			{
				UnexpectedMessage("ServerHello");
			}
			short version = record.b();
			if (!IsVersionSupported(version))
			{
				throw new TlsException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
			}
			length -= 2;
			handshakeState.eds = record.up(32);
			LogBytes("ServerRandom", handshakeState.eds);
			if (TlsUtilities.Z(handshakeState.eds, TlsConstants.jj))
			{
				if (handshakeState.a)
				{
					Fail(10, "HELLO_RETRY_REQUEST can only be sent once.");
				}
				isRetry = true;
				handshakeState.a = true;
			}
			length -= 32;
			handshakeState.edo = version;
			// A legacy version of 771 may hide TLS 1.3, so the real version is read from
			// supported_versions without moving the read position.
			if (version == 771)
			{
				int[] supportedVersion = new int[] { version };
				if (TryReadSupportedVersion(record, supportedVersion))
				{
					version = (short)(supportedVersion[0] & 65535);
					handshakeState.edo = version;
				}
			}
			isTls13 = TlsConnectionState.M(version);
			if (isTls13)
			{
				bool versionOffered = false;
				// The server must pick a version this client offered, otherwise alert 70.
				for (int i = 0; i < offeredVersions.M(); i++)
				{
					if (version == (int)offeredVersions.X(i))
					{
						versionOffered = true;
						break;
					}
				}
				if (!versionOffered)
				{
					Fail(70, "Invalid version.");
				}
				handshakeState.edq = record.up(record.L());
				length -= handshakeState.edq.Length + 1;
				short cipherSuite = record.b();
				length -= 2;
				bool suiteOffered = false;
				for (int i = 0; i < offeredCipherSuites.Length; i++)
				{
					if (cipherSuite == offeredCipherSuites[i])
					{
						suiteOffered = true;
						break;
					}
				}
				if (!suiteOffered)
				{
					Fail(47, "Cipher suite invalid.");
				}
				handshakeState.p.KK(cipherSuite);
				handshakeState.y.KK(cipherSuite);
				byte compression = record.L();
				length--;
				handshakeState.p.KQ(compression);
				handshakeState.y.KQ(compression);
				if (length > 0)
				{
					int extensionsLength = record.b();
					byte[] keyShare = null;
					while (extensionsLength > 0)
					{
						int type = record.b();
						int extensionLength = record.b();
						switch (type)
						{
							case 51:
								if (isRetry)
								{
									bool known = false;
									int groupId = record.b();
									string[] groups = TlsUtilities.y("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
									for (int i = 0; i < groups.Length; i++)
									{
										if (groupId == TlsConstants.W(groups[i]))
										{
											known = true;
											break;
										}
									}
									if (!known)
									{
										Fail(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + groupId);
									}
									handshakeState.eeb = groupId;
								}
								else
								{
									// Only one server key share is allowed, and its group must
									// match one of the exchanges this client created for its
									// ClientHello.
									if (handshakeState.m != null)
									{
										Fail(47, "The server sent more than one server_share entry.");
									}
									short group = record.b();
									Log("Selected Group: " + TlsConstants.k(group));
									short keyLength = record.b();
									keyShare = record.up(keyLength);
									LogBytes("group_key", keyShare);
									for (int i = 0; i < keyShareExchanges.M(); i++)
									{
										KeyExchange exchange = (KeyExchange)keyShareExchanges.X(i);
										if (exchange.n() == group)
										{
											handshakeState.m = exchange;
											break;
										}
									}
									if (handshakeState.m == null)
									{
										Fail(47, "No matching group found.");
									}
								}
								break;
							case 41:
								record.b();
								Fail(47, "Unsupported EXT_PRE_SHARED_KEY.");
								break;
							case 44:
								// A cookie from a HelloRetryRequest is kept and echoed in the next
								// ClientHello.
								handshakeState.V = record.up(record.b());
								break;
							default:
								record.up(extensionLength);
								break;
						}
						extensionsLength -= 4 + extensionLength;
					}
					// The handshake keys can be derived only after a real ServerHello with a key
					// share; a retry has no share.
					if (!isRetry)
					{
						LogBytes("group_key", keyShare);
						handshakeState.m.az(keyShare);
						DeriveTls13HandshakeSecrets();
					}
				}
				// After a retry the transcript is rebuilt as the message-hash of the first
				// ClientHello followed by the retry message itself, which is what the second
				// ClientHello is appended to.
				if (isRetry)
				{
					handshakeState.edq = null;
					handshakeState.X();
					byte[] messages = handshakeMessages.p();
					int firstHelloLength = messages.Length - (record.W() - 4 - 1);
					byte[] transcriptHash = handshakeState.J(handshakeMessages.R(0, firstHelloLength));
					handshakeMessages.G();
					handshakeMessages.S(254);
					handshakeMessages.k(new byte[2]);
					handshakeMessages.S(transcriptHash.Length);
					handshakeMessages.k(transcriptHash);
					handshakeMessages.y(messages, firstHelloLength, messages.Length - firstHelloLength);
					SendClientHello();
				}
				else
				{
					stage = 30;
				}
			}
			else
			{
				// When TLS 1.3 is enabled but an older version was chosen, the end of the server
				// random must not equal the sentinel for that version; a match is fatal alert 47.
				// Example: version 771 compares against TlsConstants.z and anything older against
				// TlsConstants.jn.
				if (IsTls13Enabled())
				{
					byte[] sentinel;
					string message;
					if (version == 771)
					{
						sentinel = TlsConstants.z;
						message = "tls 1.2 downgrade attack detected.";
					}
					else
					{
						sentinel = TlsConstants.jn;
						message = "tls 1.1 downgrade attack detected.";
					}
					if (sentinel != null)
					{
						int start = handshakeState.eds.Length - sentinel.Length;
						int index = sentinel.Length - 1;
						while (index >= 0 && sentinel[index] == handshakeState.eds[start + index])
						{
							index--;
						}
						if (index < 0)
						{
							Fail(47, message);
						}
					}
				}
				byte[] sessionId = record.up(record.L());
				length -= sessionId.Length + 1;
				int cipherSuite = record.b() & 65535;
				byte compression = record.L();
				length -= 3;
				handshakeState.edq = sessionId;
				handshakeState.p.KK(cipherSuite);
				handshakeState.p.KQ(compression);
				handshakeState.y.KK(cipherSuite);
				handshakeState.y.KQ(compression);
				handshakeState.X();
				if (length > 0)
				{
					int extensionsLength = record.b();
					ReadServerHelloExtensions(record, extensionsLength);
				}
				Log(FormatSelectedVersion(handshakeState.edo));
				Log("Selected " + handshakeState.p.q + " cipher suite");
				stage = 1;
				resumedSession = false;
				// Resumption is decided by sessionState.b on the echoed id. On success the keys
				// come from the master secret CreateConnectionState copied into Y, and the client
				// waits at stage 8 for the server's ChangeCipherSpec and Finished.
				if (sessionState != null && sessionId.Length > 0)
				{
					if (sessionState.b(sessionId))
					{
						stage = 8;
						DeriveKeys(handshakeState);
						if (currentState == null)
						{
							currentState = handshakeState;
						}
						else
						{
							currentState.n(handshakeState);
						}
						resumedSession = true;
						Log("Resuming previous SSL session.");
					}
				}
			}
		}

		/// <summary>
		/// Reads only the ALPN extension and skips every other one by its length. length counts the
		/// 4-byte header of each extension.
		/// </summary>
		private void ReadServerHelloExtensions(TlsRecordBuffer record, int length)
		{
			while (length > 0)
			{
				int type = record.b();
				int extensionLength = record.b();
				if (type == 16)
				{
					int remaining = record.b();
					while (remaining > 0)
					{
						int protocolLength = record.L();
						if (selectedProtocol.Length > 0)
						{
							selectedProtocol += ",";
						}
						selectedProtocol = TlsUtilities.KJ(record.up(protocolLength));
						remaining -= protocolLength + 1;
					}
				}
				else
				{
					record.up(extensionLength);
				}
				length -= 4 + extensionLength;
			}
		}

		/// <summary>
		/// Looks ahead past session id, suite and compression for supported_versions and writes its
		/// value into versions[0]. The finally block restores the read position, so the caller
		/// reads these fields again afterwards. A parse error returns false instead of throwing.
		/// </summary>
		private bool TryReadSupportedVersion(TlsRecordBuffer record, int[] versions)
		{
			int position = record.y();
			try
			{
				record.up(record.L());
				record.b();
				record.L();
				if (record.R() > 2)
				{
					int extensionsLength = record.b();
					int end = extensionsLength + record.y();
					while (record.y() < end)
					{
						int type = record.b();
						int extensionLength = record.b();
						if (type == 43)
						{
							versions[0] = record.b();
							return true;
						}
						record.up(extensionLength);
					}
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				record.p(position);
			}
		}

		/// <summary>
		/// Accepted at stage 3 or 31 in TLS 1.3, otherwise only on the client at stage 1 or the
		/// server at stage 3. TLS 1.3 adds a request context before the list and an extension block
		/// after each certificate. The first certificate is the peer's own. When the renegotiation
		/// flag is set, reading stops after the first certificate.
		/// </summary>
		private void ProcessCertificate(TlsRecordBuffer record, int length)
		{
			Log("Certificate message received");
			if (isTls13)
			{
				if (stage != 3 && stage != 31)
				{
					UnexpectedMessage("Certificate");
				}
			}
			else if (isClient ? stage != 1 : stage != 3)
			{
				UnexpectedMessage("Certificate");
			}
			if (isTls13)
			{
				int contextLength = record.L();
				record.up(contextLength);
			}
			ObjectList certificates = new ObjectList();
			int totalLength = record.A();
			int read = 0;
			while (read < totalLength)
			{
				int certificateLength = record.A();
				read += 3;
				// A zero-length entry adds only its 3-byte header to the count and is skipped.
				if (certificateLength > 0)
				{
					byte[] certificate = record.up(certificateLength);
					certificates.Add(certificate);
					read += certificateLength;
					if (isTls13)
					{
						int extensionsLength = record.b();
						read += 2;
						if (extensionsLength > 0)
						{
							int parsed = ReadTypedItems(record, 2, 2, 2, new ObjectList(), new ObjectList());
							read += parsed;
							if (extensionsLength != parsed)
							{
								Fail(50, "Invalid contentLen");
							}
						}
					}
					if (GetRenegotiationFlag())
					{
						break;
					}
				}
			}
			if (certificates.M() > 0)
			{
				handshakeState.r = new TlsCertificate((byte[])certificates.X(0));
			}
			// A server that requires client certificates fails when the list was empty.
			if (handshakeState.r == null && !isClient && requestClientCertificate)
			{
				throw new TlsException(276, "Client did not send any certificates and SSLAuthenticateClients is true");
			}
			ValidateCertificate(handshakeState.r, certificates);
			// For key-exchange kinds 13 and 14 the peer's elliptic-curve parameters come from this
			// certificate, not from a ServerKeyExchange.
			if (handshakeState.p.q.f() == 13 || handshakeState.p.q.f() == 14)
			{
				KeyExchange exchange = KeyExchange.q();
				IKeyExchangeGroup keyGroup = (IKeyExchangeGroup)exchange;
				EcCurveParameters curve = (EcCurveParameters)CertificateValidator.G(handshakeState.r);
				keyGroup.d(curve);
				handshakeState.m = exchange;
			}
			if (!isClient || isTls13)
			{
				stage = 4;
			}
		}

		/// <summary>
		/// Verifies the peer's signature over the transcript, which does not yet include this
		/// message. The signature scheme field is present only when handshakeState.i() or u()
		/// holds; under u() the scheme decides the hash. Otherwise the hash defaults by key type:
		/// MD5SHA1 for RSA keys unless o gives SHA256 (1) or SHA384 (2), and SHA1 for other keys.
		/// Success moves to stage 8.
		/// </summary>
		private void ProcessCertificateVerify(TlsRecordBuffer record, int length)
		{
			Log("CertificateVerify message received");
			if (stage != 4)
			{
				UnexpectedMessage("CertificateVerify");
			}
			string hashName = "";
			if (handshakeState.i() || handshakeState.u())
			{
				int scheme = record.b();
				if (handshakeState.u())
				{
					handshakeState.I = scheme;
				}
				else
				{
					hashName = SignatureHashName(scheme);
				}
				if (debugLogging)
				{
					LogDebug("CertificateVerify SignatureScheme:" + TlsConstants.M(scheme));
				}
			}
			byte[] signature = record.up(record.b());
			LogBytes("signature", signature);
			byte[] messages = GetHandshakeMessages();
			LogBytes("data for h2 : hsMessages", messages);
			bool isRsa = handshakeState.r.vL() == 1;
			if (hashName.Length == 0)
			{
				hashName = isRsa ? "MD5SHA1" : "SHA1";
				if (isRsa && handshakeState.o == 1)
				{
					hashName = "SHA256";
				}
				if (isRsa && handshakeState.o == 2)
				{
					hashName = "SHA384";
				}
			}
			byte[] toVerify;
			if (handshakeState.L())
			{
				toVerify = ComputeSsl3Hash(null, handshakeState.Y, messages);
			}
			else
			{
				if (handshakeState.u())
				{
					hashName = TlsConstants.X(handshakeState.I);
					toVerify = handshakeState.W(messages, false);
				}
				else
				{
					toVerify = CryptoHelper.ii(hashName).ComputeHash(messages);
				}
				LogBytes("toVerify", toVerify);
			}
			if (!handshakeState.J(toVerify, signature, hashName))
			{
				Log("Could not validate client certificate verify message");
				throw new TlsException(276, "Could not verify certificate verify signature");
			}
			stage = 8;
		}

		/// <summary>
		/// Chooses the parser from the suite's key-exchange kind. Kinds 13 and 14 take their key
		/// from the certificate, so a ServerKeyExchange for them is an unexpected message.
		/// </summary>
		private void ProcessServerKeyExchange(TlsRecordBuffer record, int length)
		{
			Log("ServerKeyExchange message received");
			if (stage != 1)
			{
				UnexpectedMessage("ServerKeyExchange");
			}
			switch (handshakeState.p.q.f())
			{
				case 1:
				case 2:
					ReadRsaServerKeyExchange(record, length);
					break;
				case 11:
				case 12:
				case 15:
					ReadEcdheServerKeyExchange(record, length);
					break;
				case 13:
				case 14:
					UnexpectedMessage("ServerKeyExchange");
					break;
				default:
					ReadDheServerKeyExchange(record, length);
					break;
			}
		}

		/// <summary>
		/// Allowed only right after EncryptedExtensions (stage 31). The request context is stored
		/// in t so that SendCertificate can echo it. The local scheme is the first server-offered
		/// scheme the local certificate supports; none gives alert 109. Afterwards the client waits
		/// for the server certificate and will answer with its own.
		/// </summary>
		private void ProcessTls13CertificateRequest(TlsRecordBuffer record, int length)
		{
			Log("CertificateRequest message received");
			if (stage != 31)
			{
				UnexpectedMessage("CertificateRequest");
			}
			byte contextLength = record.L();
			length--;
			handshakeState.t = record.up(contextLength);
			length -= contextLength;
			TlsRecordBuffer extensions = new TlsRecordBuffer();
			while (length > 0)
			{
				int extensionsLength = record.b();
				extensions.u(record.up(extensionsLength));
				length = length - 2 - extensionsLength;
				if (length < 0)
				{
					Fail(40, "Failed to parse the extensions of CertificateRequest.");
					return;
				}
				int type = extensions.b();
				if (type == 13)
				{
					if (extensions.b() != extensions.R())
					{
						Fail(40, "Invalid signature schemes: bad length.");
						return;
					}
					ObjectList offered = new ObjectList();
					ReadIntList(extensions, 2, 2, offered);
					ObjectList supported = GetSupportedSignatureSchemes(localCertificate, tls13SignatureAlgorithms);
					if (supported.M() == 0)
					{
						Fail(40, "Invalid signature schemes: " + tls13SignatureAlgorithms);
					}
					int selected = 0;
					for (int i = 0; i < offered.M(); i++)
					{
						int scheme = (int)offered.X(i);
						for (int j = 0; j < supported.M(); j++)
						{
							if (scheme == (int)supported.X(j))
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
					if (debugLogging)
					{
						LogDebug("Selected Tls13_OurSignatureScheme:" + TlsConstants.M(selected));
					}
					handshakeState.eea = selected;
				}
				else
				{
					Log("Unknown extention \"" + type + "\" in the CertificateRequest, ignore it.");
				}
			}
			stage = 3;
			handshakeState.e = true;
		}

		/// <summary>
		/// The certificate types and the authority list are read and dropped; the request only sets
		/// e, which makes the client send Certificate and CertificateVerify after ServerHelloDone.
		/// </summary>
		private void ProcessCertificateRequest(TlsRecordBuffer record, int length)
		{
			Log("CertificateRequest message received");
			if (stage != 1)
			{
				UnexpectedMessage("CertificateRequest");
			}
			int typeCount = record.L() & 65535;
			for (int i = 0; i < typeCount; i++)
			{
				record.L();
			}
			int authoritiesLength = record.b();
			record.up(authoritiesLength);
			handshakeState.e = true;
		}

		/// <summary>
		/// Accepts only curve type 3, where a group code and a public point follow. The signed part
		/// runs from the curve type through the point. Anonymous (Ls) suites have no signature. In
		/// TLS 1.2 a hash byte and a signature byte come first, and an unknown hash byte keeps the
		/// default hash.
		/// </summary>
		private void ReadEcdheServerKeyExchange(TlsRecordBuffer record, int length)
		{
			KeyExchange exchange = KeyExchange.q();
			int start = record.y();
			byte curveType = record.L();
			if (curveType != 3)
			{
				throw new TlsException("Unsupported curve type: " + curveType);
			}
			int group = record.b() & 65535;
			Log("Selected Group: " + TlsConstants.k(group));
			byte[] publicKey = record.up(record.L() & 255);
			IKeyExchangeGroup keyGroup = (IKeyExchangeGroup)exchange;
			keyGroup.v(group, false);
			keyGroup.az(publicKey);
			int end = record.y();
			byte[] parameters = record.R(start, end - start);
			if (!handshakeState.p.q.Ls())
			{
				string hashName = handshakeState.p.q.LG() ? "MD5SHA1" : "SHA1";
				if (handshakeState.i())
				{
					int hash = record.L();
					record.L();
					switch (hash)
					{
						case 1:
							hashName = "MD5";
							break;
						case 2:
							hashName = "SHA1";
							break;
						case 3:
							hashName = "SHA224";
							break;
						case 4:
							hashName = "SHA256";
							break;
						case 5:
							hashName = "SHA384";
							break;
						case 6:
							hashName = "SHA512";
							break;
					}
				}
				VerifyKeyExchangeSignature(parameters, record, hashName);
			}
			handshakeState.m = exchange;
		}

		/// <summary>
		/// Reads the prime, generator and server public value. A prime shorter than 1024 bits fails
		/// with alert 47 unless weak keys are allowed; example: 96 bytes is 768 bits. Scheme 0x0201
		/// selects SHA1, 0x0401 SHA256 and 0x0601 SHA512; any other keeps the default chosen from
		/// LG() and o.
		/// </summary>
		private void ReadDheServerKeyExchange(TlsRecordBuffer record, int length)
		{
			KeyExchange exchange = KeyExchange.v();
			int start = record.y();
			exchange.v(record.up(record.b()));
			exchange.O(record.up(record.b()));
			exchange.az(record.up(record.b()));
			if (!allowWeakKeys && exchange.T().Length * 8 < 1024)
			{
				SendAlert(2, 47);
				throw new TlsException(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
			}
			int end = record.y();
			byte[] parameters = record.R(start, end - start);
			if (!handshakeState.p.q.Ls())
			{
				string hashName = handshakeState.p.q.LG() ? "MD5SHA1" : "SHA1";
				if (handshakeState.i())
				{
					int scheme = record.b();
					if (handshakeState.p.q.LG())
					{
						hashName = "SHA256";
						if (handshakeState.o == 2)
						{
							hashName = "SHA384";
						}
					}
					if (scheme == 513)
					{
						hashName = "SHA1";
					}
					if (scheme == 1025)
					{
						hashName = "SHA256";
					}
					if (scheme == 1537)
					{
						hashName = "SHA512";
					}
				}
				VerifyKeyExchangeSignature(parameters, record, hashName);
			}
			handshakeState.m = exchange;
		}

		/// <summary>
		/// Ephemeral RSA parameters are always signed, so unlike the DHE and ECDHE readers there is
		/// no anonymous branch, and handshakeState.q receives them only after the signature is
		/// verified.
		/// </summary>
		private void ReadRsaServerKeyExchange(TlsRecordBuffer record, int length)
		{
			RSAParameters parameters = default(RSAParameters);
			int start = record.y();
			parameters.Modulus = record.up(record.b());
			parameters.Exponent = record.up(record.b());
			int end = record.y();
			byte[] signedData = record.R(start, end - start);
			string hashName = handshakeState.p.q.LG() ? "MD5SHA1" : "SHA1";
			if (handshakeState.i())
			{
				int scheme = record.b();
				if (handshakeState.p.q.LG())
				{
					hashName = "SHA256";
					if (handshakeState.o == 2)
					{
						hashName = "SHA384";
					}
				}
				if (scheme == 513)
				{
					hashName = "SHA1";
				}
				if (scheme == 1025)
				{
					hashName = "SHA256";
				}
				if (scheme == 1537)
				{
					hashName = "SHA512";
				}
			}
			VerifyKeyExchangeSignature(signedData, record, hashName);
			handshakeState.q(parameters);
		}

		/// <summary>
		/// Sends the whole client flight as one buffered write: Certificate if requested,
		/// ClientKeyExchange, CertificateVerify if requested, ChangeCipherSpec and Finished. The
		/// stage moves to 8 first, so the server's ChangeCipherSpec and Finished are expected next.
		/// FlushBuffer runs even if a step throws.
		/// </summary>
		private void ProcessServerHelloDone(int length)
		{
			Log("ServerHelloDone message received");
			stage = 8;
			BeginBuffering();
			try
			{
				if (handshakeState.e)
				{
					SendCertificate();
				}
				SendClientKeyExchange();
				if (handshakeState.e)
				{
					SendCertificateVerify();
				}
				SendChangeCipherSpec();
				SendFinished(handshakeState);
			}
			finally
			{
				FlushBuffer();
			}
		}

		/// <summary>
		/// Compares the peer's verify data with the value computed from the transcript without this
		/// message and the peer-side label from W(false). A mismatch is fatal alert 40. In raw
		/// handshake mode the read cipher switches here, because no ChangeCipherSpec record
		/// arrives.
		/// </summary>
		private void ProcessFinished(TlsRecordBuffer record, int length)
		{
			if (rawHandshakeMode)
			{
				ProcessChangeCipherSpec();
			}
			if (stage != 8)
			{
				UnexpectedMessage("Finished");
			}
			byte[] theirVerify = record.up(length);
			LogBytes("theirVerify", theirVerify);
			byte[] label = currentState.W(false);
			LogBytes("label", label);
			byte[] ourVerify = ComputeVerifyData(currentState, label, false);
			LogBytes("ourVerify", ourVerify);
			if (!TlsUtilities.Z(ourVerify, theirVerify))
			{
				SendAlert(2, 40);
				throw new TlsException(286, "Could not verify the Finished message received");
			}
			Log("Finished message received and verified successfully");
		}

		/// <summary>
		/// Stage 8 is a server with no client certificate; stage 4 follows a received client
		/// certificate.
		/// </summary>
		private void ProcessClientKeyExchange(TlsRecordBuffer record, int length)
		{
			if (stage != 8 && stage != 4)
			{
				UnexpectedMessage("ClientKeyExchange");
			}
			switch (handshakeState.p.q.f())
			{
				case 1:
				case 2:
					ReadRsaClientKeyExchange(record, length);
					break;
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
					ReadEcdhClientKeyExchange(record);
					break;
				default:
					ReadDhClientKeyExchange(record, length);
					break;
			}
		}

		/// <summary>
		/// In TLS (q()) the encrypted secret has a 2-byte length; in SSL3 it fills the message. If
		/// the decrypted secret does not start with the version the client offered, a random
		/// 48-byte secret is used instead and no error is raised. Any mismatch then shows up as a
		/// failed Finished check.
		/// </summary>
		private void ReadRsaClientKeyExchange(TlsRecordBuffer record, int length)
		{
			Log("ClientKeyExchange message with rsa encrypted pre-master-secret received");
			int encryptedLength = length;
			if (handshakeState.q())
			{
				encryptedLength = record.b();
			}
			byte[] encrypted = record.up(encryptedLength);
			byte[] preMasterSecret = handshakeState.G(encrypted);
			short major = (byte)(handshakeState.edp >> 8);
			short minor = (byte)(handshakeState.edp & 255);
			if (!(preMasterSecret[0] == major && preMasterSecret[1] == minor))
			{
				preMasterSecret = CryptoHelper.iU(48);
				Log("Failed to decrypt Client RSA pre-master-secret, generating new random one");
			}
			GenerateMasterSecret(preMasterSecret);
			ClearBytes(preMasterSecret);
		}

		/// <summary>
		/// An empty public value means the client wanted fixed DH from its certificate, which is
		/// refused with one error when no certificate was seen and another when one was.
		/// </summary>
		private void ReadDhClientKeyExchange(TlsRecordBuffer record, int length)
		{
			Log("ClientKeyExchange with client's diffie-hellman public key received");
			byte[] publicKey = record.up(record.b());
			if (publicKey.Length != 0)
			{
				handshakeState.m.az(publicKey);
			}
			else
			{
				if (handshakeState.r == null)
				{
					throw new TlsException(276, "Client has no certificate and didn't provide DH keys");
				}
				throw new TlsException(278, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
			}
			byte[] sharedSecret = handshakeState.m.et();
			GenerateMasterSecret(TlsConnectionState.i(sharedSecret));
			ClearBytes(sharedSecret);
		}

		/// <summary>
		/// Kinds 13 and 14 combine the client's point with the parameters of the local
		/// certificate's key before the shared secret is computed.
		/// </summary>
		private void ReadEcdhClientKeyExchange(TlsRecordBuffer record)
		{
			Log("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received");
			int keyLength = record.L() & 255;
			byte[] publicKey = record.up(keyLength);
			if (publicKey.Length != 0)
			{
				handshakeState.m.az(publicKey);
			}
			else
			{
				if (handshakeState.r == null)
				{
					throw new TlsException(276, "Client has no certificate and didn't provide ECDH keys");
				}
				throw new TlsException(278, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
			}
			if (handshakeState.p.q.f() == 14 || handshakeState.p.q.f() == 13)
			{
				EcCurveParameters curve = (EcCurveParameters)CertificateValidator.G(localCertificate);
				((IKeyExchangeGroup)handshakeState.m).h(curve);
			}
			byte[] sharedSecret = handshakeState.m.et();
			GenerateMasterSecret(sharedSecret);
			ClearBytes(sharedSecret);
		}

		/// <summary>
		/// Logs the negotiated parameters, drops the transcript, marks the session established,
		/// clears the retry flag so a later renegotiation may retry again, and sends the success
		/// notice.
		/// </summary>
		private void CompleteHandshake()
		{
			string summary = "Negotiated SSL parameters:";
			summary += " Protocol: ";
			switch (currentState.edo)
			{
				case 768:
					summary += "SSL3";
					break;
				case 769:
					summary += "TLS1";
					break;
				case 770:
					summary += "TLS1.1";
					break;
				case 771:
					summary += "TLS1.2";
					break;
				case 772:
					summary += "TLS1.3";
					break;
			}
			KeyDerivation suite = currentState.p.q;
			summary += " Cipher: " + suite.E() + " Cipher strength: " + (suite.G() * 8);
			if (!suite.LH())
			{
				summary = summary + " Hash: " + suite.Lt();
				summary = summary + " Hash Strength: " + TlsUtilities.IJ(suite.J(), 4);
			}
			if (isTls13)
			{
				summary = summary + " Key exchange: " + TlsConstants.k(currentState.m.X);
			}
			else
			{
				summary = summary + " Key exchange: " + suite.W();
			}
			summary = summary + " Key exchange strength: " + currentState.h();
			if (isTls13)
			{
				summary = summary + " Local Signature scheme: " + (currentState.eea == 0 ? "None" : TlsConstants.M(currentState.eea));
				summary = summary + " Remote Signature scheme: " + (currentState.I == 0 ? "None" : TlsConstants.M(currentState.I));
			}
			Log(summary);
			handshakeMessages = null;
			stage = 10;
			currentState.a = false;
			NotifyHandshakeComplete(null);
		}

		private void UnexpectedMessage(string messageName)
		{
			SendAlert(2, 10);
			Log("Unexpected " + messageName + " message received from peer. Aborting.");
			throw new TlsException(276, messageName);
		}

		/// <summary>
		/// The SSL2-format hello is used only when SSL3 is enabled and TLS 1.3 is not; otherwise a
		/// normal ClientHello is sent.
		/// </summary>
		private void SendInitialHello()
		{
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
		/// Builds an SSL2-framed ClientHello: a 2-byte length with its top bit set, type 1,
		/// version, list sizes, 3-byte cipher specs, session id and a 16-byte challenge. The
		/// challenge is the last 16 bytes of the client random, whose first 16 bytes are zeroed, so
		/// the server's zero-padding in ProcessSsl2ClientHello rebuilds the same 32 bytes. The
		/// transcript receives the message without its 2-byte header, as the server records it.
		/// </summary>
		private void SendSsl2ClientHello()
		{
			stage = 0;
			partialHandshake = null;
			handshakeMessages = new TlsRecordBuffer();
			handshakeState = CreateConnectionState();
			TlsRecordBuffer hello = new TlsRecordBuffer();
			hello.uu(0);
			hello.uI(1);
			handshakeState.edp = GetHighestVersion();
			hello.uY(handshakeState.edp);
			Log(FormatEnabledVersions());
			int[] cipherSuites = KeyDerivation.d(cipherSuiteFilter, (int)handshakeState.edp, allowWeakKeys, enabledProtocols);
			byte[] sessionId = handshakeState.edq;
			if (sessionId == null)
			{
				sessionId = ITlsErrorHandler.p;
			}
			hello.uu(cipherSuites.Length * 3);
			hello.uu(sessionId.Length);
			hello.uu(16);
			for (int i = 0; i < cipherSuites.Length; i++)
			{
				hello.uo(cipherSuites[i]);
			}
			Log(FormatCipherSuites(cipherSuites));
			hello.k(sessionId);
			for (int i = 0; i < 16; i++)
			{
				handshakeState.edr[i] = 0;
			}
			hello.y(handshakeState.edr, 16, 16);
			int recordLength = hello.W() - 2;
			// Example: 47 body bytes give 0x802F in the header.
			recordLength = recordLength & 32767 | 32768;
			hello.h(0, recordLength);
			handshakeMessages.y(hello.p(), 2, hello.W() - 2);
			WriteRaw(hello);
			Log("ClientHello (SSL2) message sent");
		}

		private void SendClientHello()
		{
			stage = 0;
			partialHandshake = null;
			// A fresh transcript and state are made unless this is the second ClientHello of a TLS
			// 1.3 retry, which must extend the transcript and reuse the random.
			if (!(handshakeMessages != null && IsTls13Enabled() && (handshakeState == null || handshakeState.a)))
			{
				handshakeMessages = new TlsRecordBuffer();
				handshakeState = CreateConnectionState();
			}
			// The legacy version field never goes above 771. TLS 1.3 is offered only through
			// supported_versions, and the suite list is built for 772 when TLS 1.3 is enabled.
			handshakeState.edp = GetHighestVersion();
			if (!isTls13 && !handshakeState.a)
			{
				handshakeState.edo = handshakeState.edp;
			}
			int offeredVersion = IsTls13Enabled() ? 772 : handshakeState.edp;
			offeredCipherSuites = KeyDerivation.d(cipherSuiteFilter, offeredVersion, allowWeakKeys, enabledProtocols);
			Log(FormatEnabledVersions());
			Log(FormatCipherSuites(offeredCipherSuites));
			TlsRecordBuffer hello = BuildClientHello();
			if (debugLogging)
			{
				LogBytes("ClientHello", hello.u());
			}
			SendHandshakeMessage(hello);
			Log("ClientHello message sent");
		}

		/// <summary>
		/// The session id is empty unless CreateConnectionState loaded one to resume. The
		/// compression list always holds the single value 0.
		/// </summary>
		private TlsRecordBuffer BuildClientHello()
		{
			TlsRecordBuffer hello = CreateHandshakeHeader(1);
			hello.uY(handshakeState.edp);
			hello.k(handshakeState.edr);
			if (handshakeState.edq != null)
			{
				hello.S(handshakeState.edq.Length);
				hello.k(handshakeState.edq);
			}
			else
			{
				hello.S(0);
			}
			hello.uu(offeredCipherSuites.Length * 2);
			for (int i = 0; i < offeredCipherSuites.Length; i++)
			{
				hello.uu(offeredCipherSuites[i]);
			}
			hello.S(1);
			hello.S(0);
			TlsRecordBuffer extensions = BuildClientHelloExtensions();
			hello.uu(extensions.W());
			if (extensions.W() > 0)
			{
				hello.k(extensions.u());
			}
			return hello;
		}

		/// <summary>
		/// The extension length counts the inner length prefix too. Example: 6 data bytes with
		/// lengthSize 2 give an extension length of 8 and an inner length of 6. Any lengthSize
		/// other than 1 writes a 2-byte prefix.
		/// </summary>
		private void WriteExtension(TlsRecordBuffer buffer, int type, byte[] data, int lengthSize)
		{
			buffer.uu(type);
			buffer.uu(data.Length + lengthSize);
			if (lengthSize == 1)
			{
				buffer.S(data.Length);
			}
			else
			{
				buffer.uu(data.Length);
			}
			buffer.k(data);
		}

		/// <summary>
		/// Assembles the ClientHello extensions in a fixed order. With TLS 1.3 enabled these are
		/// supported_versions, supported_groups, key_share, a cookie on retry and PSK modes. Next
		/// come server_name and signature schemes or EC and TLS 1.2 signature lists, then ALPN,
		/// renegotiation_info, the 65445 echo and extraExtensions.
		/// </summary>
		private TlsRecordBuffer BuildClientHelloExtensions()
		{
			TlsRecordBuffer extensions = new TlsRecordBuffer();
			if (IsTls13Enabled())
			{
				// Versions are listed highest first and also remembered in offeredVersions, so a
				// TLS 1.3 ServerHello can be checked against them.
				TlsRecordBuffer versions = new TlsRecordBuffer();
				offeredVersions.Clear();
				versions.uu(772);
				offeredVersions.Add(772);
				if (IsTls12Enabled())
				{
					versions.uu(771);
					offeredVersions.Add(771);
				}
				if (IsTls11Enabled())
				{
					versions.uu(770);
					offeredVersions.Add(770);
				}
				if (IsTls10Enabled())
				{
					versions.uu(769);
					offeredVersions.Add(769);
				}
				if (IsSsl3Enabled())
				{
					versions.uu(768);
					offeredVersions.Add(768);
				}
				WriteExtension(extensions, 43, versions.u(), 1);
				TlsRecordBuffer groups = new TlsRecordBuffer();
				TlsRecordBuffer keyShares = new TlsRecordBuffer();
				string[] groupNames = TlsUtilities.y(tls13SupportedGroups, ",", true, false);
				keyShareExchanges.Clear();
				offeredGroups.Clear();
				for (int i = 0; i < groupNames.Length; i++)
				{
					string name = groupNames[i];
					int group = TlsConstants.W(name);
					offeredGroups.Add(group);
					groups.uu(group);
					// Outside a retry, a share is sent for each group whose name appears in
					// tls13KeyShareGroups. After a retry only the server's chosen group gets a
					// share, and the loop stops after creating it.
					bool sendKeyShare = tls13KeyShareGroups.Contains(name);
					if (handshakeState.a)
					{
						sendKeyShare = group == handshakeState.eeb;
					}
					if (sendKeyShare)
					{
						KeyExchange exchange;
						if (IsNamedGroupTls13(group))
						{
							exchange = KeyExchange.q();
							IKeyExchangeGroup keyGroup = (IKeyExchangeGroup)exchange;
							keyGroup.v(group, true);
							keyGroup.p();
						}
						else
						{
							exchange = KeyExchange.v();
							exchange.q(false, group, true);
						}
						keyShareExchanges.Add(exchange);
						keyShares.uu(group);
						byte[] publicKey = exchange.eD();
						keyShares.uu(publicKey.Length);
						keyShares.k(publicKey);
						LogBytes("send keyshare pbk", publicKey);
						if (handshakeState.a)
						{
							break;
						}
					}
				}
				WriteExtension(extensions, 10, groups.u(), 2);
				WriteExtension(extensions, 51, keyShares.u(), 2);
				if (IsTls13Enabled() && handshakeState.a && handshakeState.V != null)
				{
					WriteExtension(extensions, 44, handshakeState.V, 2);
				}
				TlsRecordBuffer modes = new TlsRecordBuffer();
				// A single PSK key-exchange mode, value 1.
				modes.S(1);
				WriteExtension(extensions, 45, modes.u(), 1);
			}
			// The server_name extension is added only when IsIpAddress returns true for
			// serverName. Layout: list length = name + 3, entry type 0, 2-byte name length, then
			// the name. Example: an 11-byte name gives lengths 16 and 14.
			if (IsIpAddress(serverName))
			{
				byte[] hostName = TlsUtilities.Kv(serverName);
				extensions.uu(0);
				extensions.uu(hostName.Length + 1 + 2 + 2);
				extensions.uu(hostName.Length + 1 + 2);
				extensions.S(0);
				extensions.uu(hostName.Length);
				extensions.k(hostName);
			}
			if (IsTls13Enabled())
			{
				TlsRecordBuffer schemes = new TlsRecordBuffer();
				string[] schemeNames = TlsUtilities.y(tls13SignatureAlgorithms, ",", true, false);
				for (int i = 0; i < schemeNames.Length; i++)
				{
					schemes.uu(TlsConstants.p(schemeNames[i]));
				}
				WriteExtension(extensions, 13, schemes.u(), 2);
			}
			else
			{
				// EC curves and the point-format list are sent only when the offered suites
				// include some KeyDerivation.n accepts. The same buffer is reused for the point
				// formats.
				if (KeyDerivation.n(offeredCipherSuites))
				{
					TlsRecordBuffer curves = new TlsRecordBuffer();
					string[] curveNames = TlsUtilities.y(ecCurves, ",", true, false);
					for (int i = 0; i < curveNames.Length; i++)
					{
						int group = TlsConstants.W(curveNames[i]);
						curves.uu(group);
					}
					WriteExtension(extensions, 10, curves.u(), 2);
					curves.G();
					for (int i = 0; i < EcPointFormats.Length; i++)
					{
						curves.S(EcPointFormats[i]);
					}
					WriteExtension(extensions, 11, curves.u(), 1);
				}
				if (IsTls12Enabled() && !TlsUtilities.Ko(tls12SignatureAlgorithms))
				{
					byte[] algorithms = ParseSignatureAlgorithms(tls12SignatureAlgorithms);
					if (algorithms.Length > 0)
					{
						extensions.uu(13);
						extensions.uu(algorithms.Length + 2);
						extensions.uu(algorithms.Length);
						extensions.k(algorithms);
					}
				}
			}
			if (!TlsUtilities.Ko(alpnProtocols))
			{
				string[] protocols = TlsUtilities.Iv(alpnProtocols, ",");
				if (protocols.Length > 0)
				{
					TlsRecordBuffer protocolList = new TlsRecordBuffer();
					for (int i = 0; i < protocols.Length; i++)
					{
						// Names longer than 255 bytes do not fit the one-byte length and are left
						// out of the ALPN list.
						if (protocols[i].Length <= 255)
						{
							protocolList.uI((byte)(protocols[i].Length & 255));
							protocolList.k(TlsUtilities.Ki(protocols[i]));
						}
					}
					byte[] protocolData = protocolList.u();
					extensions.uu(16);
					extensions.uu(protocolData.Length + 2);
					extensions.uu(protocolData.Length);
					extensions.k(protocolData);
				}
			}
			// renegotiation_info carries the verify data of this side's last Finished and is left
			// out whenever TLS 1.3 is enabled.
			if (renegotiationInfoSupport && !IsTls13Enabled())
			{
				WriteExtension(extensions, 65281, lastFinished, 1);
			}
			if (rawHandshakeMode && customExtensionData != null)
			{
				extensions.uu(65445);
				extensions.uu(customExtensionData.Length);
				extensions.k(customExtensionData);
			}
			if (extraExtensions != null && extraExtensions.Length > 0)
			{
				extensions.k(extraExtensions);
			}
			return extensions;
		}

		/// <summary>
		/// TLS 1.3 writes 771 as the legacy version and adds key_share (group and public key) and
		/// supported_versions. Older versions add only the point-format extension for suites
		/// KeyDerivation.y accepts. The extension block length is written only when there are
		/// extensions.
		/// </summary>
		private void SendServerHello(TlsConnectionState context)
		{
			bool tls13Version = TlsConnectionState.M(context.edo);
			TlsRecordBuffer message = CreateHandshakeHeader(2);
			if (tls13Version)
			{
				message.uu(771);
			}
			else
			{
				message.uY(context.edo);
			}
			message.k(context.eds);
			message.S(context.edq.Length);
			message.k(context.edq);
			int cipherSuite = context.p.q.Lv();
			message.uu(cipherSuite);
			TlsRecordBuffer extensions = new TlsRecordBuffer();
			if (isTls13)
			{
				message.S(context.p.O());
				extensions.uu(51);
				TlsRecordBuffer keyShare = new TlsRecordBuffer();
				keyShare.uu(context.m.n());
				byte[] publicKey = context.m.eD();
				keyShare.uu(publicKey.Length);
				keyShare.k(publicKey);
				extensions.uu(keyShare.W());
				extensions.k(keyShare.u());
				keyShare.G();
				keyShare.uY(context.edo);
				extensions.uu(43);
				extensions.uu(keyShare.W());
				extensions.k(keyShare.u());
			}
			else
			{
				message.S(context.p.O());
				if (KeyDerivation.y(cipherSuite))
				{
					TlsRecordBuffer formats = new TlsRecordBuffer();
					for (int i = 0; i < EcPointFormats.Length; i++)
					{
						formats.S(EcPointFormats[i]);
					}
					WriteExtension(extensions, 11, formats.u(), 1);
				}
			}
			int extensionsLength = extensions.W();
			if (extensionsLength > 0)
			{
				message.uu(extensionsLength);
				message.k(extensions.u());
			}
			SendHandshakeMessage(message);
			if (debugLogging)
			{
				LogBytes("ServerHello", message.u());
			}
			Log("ServerHello message sent");
		}

		private void SendServerHelloDone()
		{
			TlsRecordBuffer message = CreateHandshakeHeader(14);
			SendHandshakeMessage(message);
			Log("ServerHelloDone message sent");
		}

		/// <summary>
		/// Offers certificate types 1 and 2, adds a fixed signature list when i() holds, and fills
		/// the CA list from CertificateAuthorityList. CAs that would push the message past 16384
		/// bytes are left out, and the list length is written back at lengthPosition. The stage
		/// moves to 3 to wait for the client's Certificate.
		/// </summary>
		private void SendCertificateRequest()
		{
			TlsRecordBuffer message = CreateHandshakeHeader(13);
			message.S(2);
			message.S(1);
			message.S(2);
			if (handshakeState.i())
			{
				byte[] algorithms = ParseSignatureAlgorithms("sha256-rsa,sha1-dsa");
				message.uu(algorithms.Length);
				message.k(algorithms);
			}
			CertificateAuthorityList authorityList = new CertificateAuthorityList();
			ObjectList authorities = authorityList.O();
			int lengthPosition = message.y();
			message.uu(0);
			int listLength = 0;
			for (int i = 0; i < authorities.M(); i++)
			{
				byte[] authority = (byte[])authorities.X(i);
				if (message.y() + authority.Length + 2 > 16384)
				{
					Log("CA certificates list exceeds 16K. The list will be truncated.");
					break;
				}
				message.uu(authority.Length);
				message.k(authority);
				listLength += authority.Length + 2;
			}
			message.h(lengthPosition, listLength);
			SendHandshakeMessage(message);
			stage = 3;
			Log("CertificateRequest message sent");
		}

		/// <summary>
		/// Echoes any stored request context and sends one signature_algorithms extension. Example:
		/// 11 scheme names give an extension length of 24 and a list length of 22.
		/// </summary>
		private void SendTls13CertificateRequest()
		{
			TlsRecordBuffer message = CreateHandshakeHeader(13);
			int contextLength = handshakeState.t != null ? handshakeState.t.Length : 0;
			message.S(contextLength);
			if (contextLength > 0)
			{
				message.k(handshakeState.t);
			}
			TlsRecordBuffer extensions = new TlsRecordBuffer();
			extensions.uu(13);
			string[] schemeNames = TlsUtilities.y(tls13SignatureAlgorithms, ",", true, false);
			extensions.uu(schemeNames.Length * 2 + 2);
			extensions.uu(schemeNames.Length * 2);
			for (int i = 0; i < schemeNames.Length; i++)
			{
				extensions.uu(TlsConstants.p(schemeNames[i]));
			}
			message.uu(extensions.W());
			message.k(extensions.u());
			SendHandshakeMessage(message);
			Log("CertificateRequest message sent");
		}

		/// <summary>
		/// Sends the one-byte ChangeCipherSpec and then saves the session: the client keeps it with
		/// the server name, and the server stores it in the cache. The server always makes the
		/// handshake state current; a client keeps an existing current state. The write cipher is
		/// then switched and restarted, so records sent after this use the new keys.
		/// </summary>
		private void SendChangeCipherSpec()
		{
			TlsRecordBuffer message = new TlsRecordBuffer();
			message.S(1);
			SendRecord(20, handshakeState.edo, message);
			if (isClient)
			{
				sessionState = handshakeState.E();
				sessionState.A(serverName);
			}
			else
			{
				StoreSession(handshakeState.E());
			}
			if (!(isClient && currentState != null))
			{
				currentState = handshakeState;
			}
			currentState.y = handshakeState.y;
			currentState.y.d();
			Log("ChangeCipherSpec message sent. Switching write context");
		}

		/// <summary>
		/// The verify data is kept in lastFinished so that a later renegotiation_info extension can
		/// carry it.
		/// </summary>
		private void SendFinished(TlsConnectionState context)
		{
			byte[] label = context.W(true);
			TlsRecordBuffer message = CreateHandshakeHeader(20);
			lastFinished = ComputeVerifyData(context, label, true);
			message.k(lastFinished);
			SendHandshakeMessage(message);
			Log("Finished message sent");
		}

		/// <summary>
		/// Installs the application keys and IVs from DeriveTls13ApplicationSecrets in both
		/// directions and restarts both ciphers. It must run after the Finished messages, which
		/// still use handshake keys.
		/// </summary>
		private void ActivateTls13ApplicationKeys(TlsConnectionState context)
		{
			context.p.KK(context.p.q.Lv());
			context.y.KK(context.y.q.Lv());
			context.i(context.edx, context.C);
			context.S(context.edy, context.edz);
			context.f(context.C, context.edz);
			context.p.d();
			context.y.d();
		}

		/// <summary>
		/// Uses the version of the state being negotiated, or the current one; at least one of them
		/// must exist.
		/// </summary>
		private void SendAlert(int level, int description)
		{
			TlsRecordBuffer alert = new TlsRecordBuffer(2);
			alert.S(level);
			alert.S(description);
			short version = handshakeState != null ? handshakeState.edo : currentState.edo;
			SendRecord(21, version, alert);
		}

		private byte[] GetHandshakeMessages()
		{
			return handshakeMessages.u();
		}

		/// <summary>
		/// TLS 1.3 puts the request context in front of the list. With no local certificate an
		/// empty list is sent. Otherwise the chain comes from certificateStore, or falls back to
		/// the single certificate with a warning. When the chain has more than one certificate its
		/// last entry is not sent. TLS 1.3 adds an empty extension block after each certificate.
		/// </summary>
		private void SendCertificate()
		{
			TlsRecordBuffer message = CreateHandshakeHeader(11);
			if (isTls13)
			{
				message.S(handshakeState.t == null ? 0 : handshakeState.t.Length);
				if (handshakeState.t != null)
				{
					message.k(handshakeState.t);
				}
			}
			if (localCertificate == null)
			{
				message.uo(0);
				if (handshakeState.U && handshakeState.e)
				{
					Log("Client certificate is not specified.");
				}
			}
			else
			{
				TlsRecordBuffer chain = new TlsRecordBuffer();
				TlsCertificate[] certificates = null;
				try
				{
					certificates = localCertificate.d(certificateStore);
				}
				catch (TlsException)
				{
					ReportWarning(279, "Could not get certificate chain for our certificate");
					certificates = new TlsCertificate[] { localCertificate };
				}
				for (int i = 0; certificates != null && i < certificates.Length; i++)
				{
					if (i == certificates.Length - 1 && i > 0)
					{
						break;
					}
					byte[] encoded = certificates[i].b();
					if (encoded != null && encoded.Length > 0)
					{
						chain.uo(encoded.Length);
						chain.k(encoded);
						if (isTls13)
						{
							chain.uu(0);
						}
					}
				}
				message.uo(chain.W());
				message.y(chain.p(), 0, chain.W());
			}
			SendHandshakeMessage(message);
			Log("Certificate sent to peer");
		}

		/// <summary>
		/// Kind 2 sends ephemeral RSA parameters only when handshakeState.n() holds; kinds 5 to 10
		/// send DHE and kinds 11, 12 and 15 send ECDHE. Every other kind sends nothing.
		/// </summary>
		private void SendServerKeyExchange()
		{
			switch (handshakeState.p.q.f())
			{
				case 2:
					if (handshakeState.n())
					{
						SendRsaServerKeyExchange();
					}
					break;
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
					SendDheServerKeyExchange();
					break;
				case 11:
				case 12:
				case 15:
					SendEcdheServerKeyExchange();
					break;
			}
		}

		/// <summary>
		/// Ephemeral RSA parameters come from TlsConnectionState.f and are kept in the state as
		/// well as sent with a signature.
		/// </summary>
		private void SendRsaServerKeyExchange()
		{
			RSAParameters parameters = TlsConnectionState.f();
			byte[] modulus = TlsConnectionState.i(parameters.Modulus);
			byte[] exponent = TlsConnectionState.i(parameters.Exponent);
			handshakeState.q(parameters);
			TlsRecordBuffer keyData = new TlsRecordBuffer(modulus.Length + exponent.Length + 4);
			keyData.uu(modulus.Length);
			keyData.k(modulus);
			keyData.uu(exponent.Length);
			keyData.k(exponent);
			byte[] keyBytes = keyData.u();
			TlsRecordBuffer message = CreateHandshakeHeader(12);
			message.k(keyBytes);
			bool isRsa = handshakeState.p.q.LG();
			string hashName = isRsa ? "MD5SHA1" : "SHA1";
			if (handshakeState.i())
			{
				string algorithm = "sha1";
				if (isRsa && handshakeState.o == 1)
				{
					algorithm = "sha256";
					hashName = "SHA256";
				}
				if (isRsa && handshakeState.o == 2)
				{
					algorithm = "sha384";
					hashName = "SHA384";
				}
				message.k(ParseSignatureAlgorithms(algorithm + (isRsa ? "-rsa" : "-dsa")));
			}
			byte[] signature = SignKeyExchange(keyBytes, hashName);
			message.uu(signature.Length);
			message.k(signature);
			SendHandshakeMessage(message);
			Log("ServerKeyExchange message with ephemeral RSA keys sent");
		}

		/// <summary>
		/// Generates DH parameters of dhKeySize and sends prime, generator and public value.
		/// Anonymous (Ls) suites send no signature. The exchange object is kept so that
		/// ReadDhClientKeyExchange can finish the agreement.
		/// </summary>
		private void SendDheServerKeyExchange()
		{
			KeyExchange exchange = KeyExchange.O();
			exchange.q(handshakeState.p.q.LX(), dhKeySize, false);
			byte[] prime = TlsConnectionState.i(exchange.T());
			byte[] generator = exchange.k();
			byte[] publicKey = TlsConnectionState.i(exchange.ew());
			TlsRecordBuffer keyData = new TlsRecordBuffer(prime.Length + generator.Length + publicKey.Length + 6);
			keyData.uu(prime.Length);
			keyData.k(prime);
			keyData.uu(generator.Length);
			keyData.k(generator);
			keyData.uu(publicKey.Length);
			keyData.k(publicKey);
			byte[] keyBytes = keyData.u();
			TlsRecordBuffer message = CreateHandshakeHeader(12);
			message.k(keyBytes);
			if (!handshakeState.p.q.Ls())
			{
				bool isRsa = handshakeState.p.q.LG();
				string hashName = isRsa ? "MD5SHA1" : "SHA1";
				if (handshakeState.i())
				{
					string algorithm = "sha1";
					if (isRsa && handshakeState.o == 1)
					{
						algorithm = "sha256";
						hashName = "SHA256";
					}
					if (isRsa && handshakeState.o == 2)
					{
						algorithm = "sha384";
						hashName = "SHA384";
					}
					message.k(ParseSignatureAlgorithms(algorithm + (isRsa ? "-rsa" : "-dsa")));
				}
				byte[] signature = SignKeyExchange(keyBytes, hashName);
				message.uu(signature.Length);
				message.k(signature);
			}
			handshakeState.m = exchange;
			SendHandshakeMessage(message);
			Log("ServerKeyExchange message with Diffie-Hellman keys sent");
		}

		/// <summary>
		/// Uses the key-exchange object picked in ProcessClientHello and sends named-curve type 3,
		/// the group code and the public point. In TLS 1.2 the hash byte (2, 4 or 5 from o) and the
		/// signature byte (3 for kind 11, otherwise 1) come before the signature.
		/// </summary>
		private void SendEcdheServerKeyExchange()
		{
			IKeyExchangeGroup keyGroup = (IKeyExchangeGroup)handshakeState.m;
			keyGroup.p();
			byte[] publicKey = keyGroup.ew();
			TlsRecordBuffer keyData = new TlsRecordBuffer();
			keyData.S(3);
			keyData.uu(keyGroup.y());
			keyData.S(publicKey.Length);
			keyData.k(publicKey);
			byte[] keyBytes = keyData.u();
			TlsRecordBuffer message = CreateHandshakeHeader(12);
			message.k(keyBytes);
			if (!handshakeState.p.q.Ls())
			{
				string hashName = "MD5SHA1";
				if (handshakeState.i())
				{
					int hashId;
					if (handshakeState.o == 1)
					{
						hashId = 4;
						hashName = "sha256";
					}
					else if (handshakeState.o == 2)
					{
						hashId = 5;
						hashName = "sha384";
					}
					else
					{
						hashId = 2;
						hashName = "sha1";
					}
					int signatureId;
					if (handshakeState.p.q.f() == 11)
					{
						signatureId = 3;
					}
					else
					{
						signatureId = 1;
					}
					message.S(hashId);
					message.S(signatureId);
				}
				byte[] signature = SignKeyExchange(keyBytes, hashName);
				message.uu(signature.Length);
				message.k(signature);
			}
			SendHandshakeMessage(message);
			Log("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent");
		}

		/// <summary>
		/// Every branch computes the master secret, so the record keys can be derived right after
		/// the message is sent.
		/// </summary>
		private void SendClientKeyExchange()
		{
			switch (handshakeState.y.q.f())
			{
				case 1:
				case 2:
					SendRsaClientKeyExchange();
					break;
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
					SendEcdhClientKeyExchange();
					break;
				default:
					SendDhClientKeyExchange();
					break;
			}
			DeriveKeys(handshakeState);
		}

		/// <summary>
		/// The first two bytes of the 48-byte random secret are the version offered in the hello,
		/// which the server checks after decrypting. The plain secret is wiped once it has been
		/// used and encrypted.
		/// </summary>
		private void SendRsaClientKeyExchange()
		{
			byte[] preMasterSecret = CryptoHelper.iU(48);
			preMasterSecret[0] = (byte)(handshakeState.edp >> 8);
			preMasterSecret[1] = (byte)(handshakeState.edp & 255);
			GenerateMasterSecret(preMasterSecret);
			TlsRecordBuffer message = CreateHandshakeHeader(16);
			handshakeState.n(preMasterSecret, message);
			SendHandshakeMessage(message);
			Log("ClientKeyExchange message with encrypted pre-master-secret sent");
			ClearBytes(preMasterSecret);
		}

		private void SendEcdhClientKeyExchange()
		{
			handshakeState.m.y();
			byte[] publicKey = handshakeState.m.ew();
			int keyLength = publicKey.Length;
			TlsRecordBuffer message = CreateHandshakeHeader(16);
			message.S(keyLength);
			message.k(publicKey);
			SendHandshakeMessage(message);
			Log("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent");
			byte[] sharedSecret = handshakeState.m.et();
			GenerateMasterSecret(sharedSecret);
			ClearBytes(sharedSecret);
		}

		private void SendDhClientKeyExchange()
		{
			handshakeState.m.y();
			byte[] publicKey = handshakeState.m.eD();
			TlsRecordBuffer message = CreateHandshakeHeader(16);
			// An odd-length public value has its first byte dropped. Example: 257 bytes go out as
			// 256.
			if ((publicKey.Length & 1) != 0)
			{
				message.uu(publicKey.Length - 1);
				message.y(publicKey, 1, publicKey.Length - 1);
			}
			else
			{
				message.uu(publicKey.Length);
				message.k(publicKey);
			}
			SendHandshakeMessage(message);
			Log("ClientKeyExchange message with Diffie-Hellman public key sent");
			byte[] sharedSecret = handshakeState.m.et();
			GenerateMasterSecret(TlsConnectionState.i(sharedSecret));
			ClearBytes(sharedSecret);
		}

		/// <summary>
		/// Signs the transcript so far, which does not yet include this message. Nothing is sent
		/// when there is no local certificate. The digest is an SSL3 hash, a TLS 1.3 signature
		/// input from W(messages, true), the state's transcript hash for RSA keys, or SHA1 for
		/// others. TLS 1.2 puts a hash-signature pair first and TLS 1.3 puts the chosen scheme
		/// first.
		/// </summary>
		private void SendCertificateVerify()
		{
			if (localCertificate == null)
			{
				return;
			}
			TlsRecordBuffer message = CreateHandshakeHeader(15);
			byte[] messages = GetHandshakeMessages();
			LogBytes("Calc certificate verify, hsMessages:", messages);
			byte[] toSign;
			if (handshakeState.L())
			{
				toSign = ComputeSsl3Hash(null, handshakeState.Y, messages);
			}
			else if (handshakeState.u())
			{
				toSign = handshakeState.W(messages, true);
			}
			else
			{
				toSign = handshakeState.edt.vL() == 1 ? handshakeState.J(messages) : CryptoHelper.ii("SHA1").ComputeHash(messages);
			}
			LogBytes("Calc certificate verify, toVerify:", toSign);
			byte[] signature = handshakeState.X(toSign);
			LogBytes("Calc certificate verify, signature:", signature);
			if (handshakeState.i())
			{
				bool isRsa = handshakeState.edt.vL() == 1;
				string algorithm = "sha1";
				if (isRsa && handshakeState.o == 1)
				{
					algorithm = "sha256";
				}
				if (isRsa && handshakeState.o == 2)
				{
					algorithm = "sha384";
				}
				message.k(ParseSignatureAlgorithms(algorithm + (isRsa ? "-rsa" : "-dsa")));
			}
			else if (handshakeState.u())
			{
				message.uu(handshakeState.eea);
			}
			message.uu(signature.Length);
			message.k(signature);
			SendHandshakeMessage(message);
		}

		/// <summary>
		/// SSL3 uses ComputeSsl3Hash with the label. TLS 1.3 computes an HMAC of the transcript
		/// hash under the finished key of the chosen side. TLS 1.0 to 1.2 compute the PRF of master
		/// secret, label and transcript hash, to the length LW() gives. The write-side suite is
		/// preferred and the read side is the fallback before the write cipher is set.
		/// </summary>
		private byte[] ComputeVerifyData(TlsConnectionState context, byte[] label, bool sending)
		{
			byte[] masterSecret = context.Y;
			byte[] messages = GetHandshakeMessages();
			LogBytes("masterSecret", masterSecret);
			LogBytes("data for hsMessages", messages);
			if (context.L())
			{
				return ComputeSsl3Hash(label, masterSecret, messages);
			}
			if (context.u())
			{
				byte[] hash = context.J(messages);
				LogBytes("hash", hash);
				KeyDerivation finishedKey = context.L(sending);
				LogBytes("cipher hmac base key", finishedKey.LL());
				return finishedKey.W(hash);
			}
			byte[] messagesHash = context.J(messages);
			KeyDerivation suite = context.y.q;
			if (suite == null)
			{
				suite = context.p.q;
			}
			return currentState.G(masterSecret, label, messagesHash, suite.LW());
		}

		/// <summary>
		/// Computes the two-stage SSL3 hash twice with different constants: an inner hash over
		/// transcript, optional label and master secret, then an outer hash over master secret, a
		/// constant and the inner result. The MD5 and SHA1 results are joined, 16 + 20 = 36 bytes.
		/// </summary>
		private byte[] ComputeSsl3Hash(byte[] label, byte[] masterSecret, byte[] messages)
		{
			HashAlgorithm md5 = HashAlgorithm.Create("MD5");
			HashAlgorithm sha1 = HashAlgorithm.Create("SHA1");
			TlsRecordBuffer inner = new TlsRecordBuffer();
			inner.k(messages);
			if (label != null)
			{
				inner.k(label);
			}
			inner.k(masterSecret);
			byte[] md5Hash = ComputeOuterHash(md5, masterSecret, KeyDerivation.e, ComputeInnerHash(md5, inner.u(), KeyDerivation.eca));
			byte[] sha1Hash = ComputeOuterHash(sha1, masterSecret, KeyDerivation.ecc, ComputeInnerHash(sha1, inner.u(), KeyDerivation.ecb));
			return TlsConstants.h(md5Hash, sha1Hash);
		}

		/// <summary>
		/// Always produces 48 bytes, either from the TLS label and randoms or from the SSL3 randoms
		/// seed, and stores them in handshakeState.Y.
		/// </summary>
		private void GenerateMasterSecret(byte[] preMasterSecret)
		{
			LogBytes("pre-master-secret", preMasterSecret);
			handshakeState.Y = handshakeState.q() ? DeriveTlsMasterSecret(preMasterSecret) : DeriveSsl3MasterSecret(preMasterSecret);
			LogBytes("master-secret", handshakeState.Y);
			Log("Master Secret Key generated");
		}

		private byte[] DeriveTlsMasterSecret(byte[] preMasterSecret)
		{
			byte[] label = TlsConstants.j;
			byte[] clientRandom = handshakeState.edr;
			LogBytes("client-random", clientRandom);
			byte[] serverRandom = handshakeState.eds;
			LogBytes("server-random", serverRandom);
			byte[] seed = TlsConstants.n(label, clientRandom, serverRandom);
			return handshakeState.L(preMasterSecret, seed, 48);
		}

		private byte[] DeriveSsl3MasterSecret(byte[] preMasterSecret)
		{
			byte[] clientRandom = handshakeState.edr;
			LogBytes("client-random", clientRandom);
			byte[] serverRandom = handshakeState.eds;
			LogBytes("server-random", serverRandom);
			byte[] seed = TlsConstants.h(clientRandom, serverRandom);
			return handshakeState.L(preMasterSecret, seed, 48);
		}

		/// <summary>
		/// Hashes the two arrays as if joined, without building the joined array.
		/// </summary>
		private byte[] ComputeInnerHash(HashAlgorithm hash, byte[] first, byte[] second)
		{
			hash.Initialize();
			hash.TransformBlock(first, 0, first.Length, first, 0);
			hash.TransformFinalBlock(second, 0, second.Length);
			return CryptoHelper.L(hash);
		}

		private byte[] ComputeOuterHash(HashAlgorithm hash, byte[] first, byte[] second, byte[] third)
		{
			hash.Initialize();
			hash.TransformBlock(first, 0, first.Length, first, 0);
			hash.TransformBlock(second, 0, second.Length, second, 0);
			hash.TransformFinalBlock(third, 0, third.Length);
			return CryptoHelper.L(hash);
		}

		/// <summary>
		/// New states start at version 769 with the local certificate and the client or server
		/// random (a value from ArrayUtilities.c() divided by 1000 followed by 28 more bytes).
		/// During renegotiation they inherit session id, peer certificate and secret from the
		/// current state. A stored session is reused only when resumption is allowed and it matches
		/// serverName.
		/// </summary>
		private TlsConnectionState CreateConnectionState()
		{
			TlsConnectionState context = new TlsConnectionState();
			context.p.Ka(cipherPreference);
			context.y.Ka(cipherPreference);
			context.U = isClient;
			context.edo = 769;
			context.edt = localCertificate;
			if (currentState != null)
			{
				context.edq = currentState.edq;
				context.r = currentState.r;
				context.Y = currentState.Y;
			}
			if (sessionState != null && sessionState.X())
			{
				if (allowResumption && sessionState.q(serverName))
				{
					context.edq = sessionState.J();
					context.Y = sessionState.L();
					Log("Resuming previous SSL session.");
				}
			}
			TlsRecordBuffer random = new TlsRecordBuffer();
			random.uj(ArrayUtilities.c() / 1000L);
			random.uG(28);
			if (isClient)
			{
				context.edr = random.u();
			}
			else
			{
				context.eds = random.u();
			}
			return context;
		}

		/// <summary>
		/// Expands the master secret with the server random first, unlike the master-secret seed.
		/// AEAD suites take 2*(key+4) bytes; example: 16-byte keys give 40 bytes split 16, 16, 4,
		/// 4. Other suites take a 256-byte block split into MAC keys, keys and IVs. LX() suites
		/// derive final keys and IVs again from the client-first randoms. SSL3 uses no label.
		/// </summary>
		private void DeriveKeys(TlsConnectionState context)
		{
			byte[] masterSecret = context.Y;
			KeyDerivation suite = context.p.q;
			byte[] label = context.L() ? ITlsErrorHandler.p : TlsConstants.edg;
			byte[] seed = TlsConstants.h(context.eds, context.edr);
			if (suite.LH())
			{
				byte[] keyBlock = context.G(masterSecret, label, seed, 2 * (suite.G() + 4));
				LogBytes("Key Block", keyBlock);
				TlsRecordBuffer reader = new TlsRecordBuffer(keyBlock);
				byte[] clientKey = reader.up(suite.G());
				byte[] serverKey = reader.up(suite.G());
				byte[] clientIv = reader.up(4);
				byte[] serverIv = reader.up(4);
				context.i(clientKey, ITlsErrorHandler.p);
				context.S(serverKey, ITlsErrorHandler.p);
				context.f(clientIv, serverIv);
			}
			else
			{
				byte[] keyBlock = context.G(masterSecret, label, seed, 256);
				LogBytes("Key Block", keyBlock);
				TlsRecordBuffer reader = new TlsRecordBuffer(keyBlock);
				byte[] clientMacKey = reader.up(suite.J());
				LogBytes("Client MAC Key", clientMacKey);
				byte[] serverMacKey = reader.up(suite.J());
				LogBytes("Server MAC Key", serverMacKey);
				byte[] clientKey = reader.up(suite.G());
				byte[] serverKey = reader.up(suite.G());
				if (suite.LX())
				{
					seed = TlsConstants.h(context.edr, context.eds);
					clientKey = context.G(clientKey, TlsConstants.K, seed, suite.i());
					serverKey = context.G(serverKey, TlsConstants.a, seed, suite.i());
					reader = new TlsRecordBuffer(context.G(ITlsErrorHandler.p, TlsConstants.l, seed, 2 * suite.X()));
				}
				byte[] clientIv = reader.up(suite.X());
				byte[] serverIv = reader.up(suite.X());
				LogBytes("Client Encryption Key", clientKey);
				LogBytes("Server Encryption Key", serverKey);
				LogBytes("Client IV", clientIv);
				LogBytes("server IV", serverIv);
				context.b(clientMacKey, serverMacKey);
				context.i(clientKey, clientIv);
				context.S(serverKey, serverIv);
			}
		}

		/// <summary>
		/// With TLS 1.3 enabled, 771 is accepted even if the TLS 1.2 bits are off, because a TLS
		/// 1.3 server answers with that legacy version.
		/// </summary>
		private bool IsVersionSupported(short version)
		{
			if (version == 768 && IsSsl3Enabled())
			{
				return true;
			}
			if (version == 769 && IsTls10Enabled())
			{
				return true;
			}
			if (version == 770 && IsTls11Enabled())
			{
				return true;
			}
			if (version == 771 && IsTls12Enabled())
			{
				return true;
			}
			if (IsTls13Enabled())
			{
				return TlsConnectionState.M(version) || version == 771;
			}
			return false;
		}

		/// <summary>
		/// Builds a PEM chain joined with CRLF and asks CertificateValidator for a status. Host
		/// name checking is requested only on the client while bit 0x80000000 of validationFlags is
		/// clear. Status 280 is always fatal; any other failure is logged, reported as a warning
		/// and left to the confirm callback, whose refusal sends alert 46.
		/// </summary>
		private bool ValidateCertificate(TlsCertificate certificate, ObjectList certificates)
		{
			string[] warning = new string[1];
			string[] details = new string[1];
			ObjectList encodedCertificates = new ObjectList();
			string pemChain = "";
			for (int i = 0; i < certificates.M(); i++)
			{
				if (pemChain.Length > 0)
				{
					pemChain += "\r\n";
				}
				encodedCertificates.Add(TlsUtilities.KJ(TlsUtilities.E((byte[])certificates.X(i), "CERTIFICATE")));
				pemChain += (string)encodedCertificates.X(i);
			}
			uint status = CertificateValidator.B(certificate, encodedCertificates, crlLocation, trustStore, validationFlags, isClient && (validationFlags & 2147483648L) == 0L ? serverName : "", isClient && handshakeState.i() ? tls12SignatureAlgorithms : "", warning, details, checkCrl);
			if (checkCrl && status == TlsConstants.L)
			{
				Log("CRL check OK.");
			}
			if (!TlsUtilities.Ko(warning[0]))
			{
				ReportWarning(280, warning[0]);
			}
			if (status == 280u)
			{
				Log(details[0]);
				throw new TlsException(280, details[0]);
			}
			string peer = isClient ? "Server" : "Client";
			if (status != TlsConstants.L)
			{
				string message = "Error verifying " + peer + " certificate: " + TlsUtilities.y((long)status, 4, true) + " " + details[0];
				Log(message);
				ReportWarning(280, message);
			}
			bool accepted;
			if (isClient)
			{
				accepted = ConfirmServerCertificate(TlsUtilities.Ki(pemChain), certificate, status, details[0]);
			}
			else
			{
				accepted = ConfirmClientCertificate(TlsUtilities.Ki(pemChain), certificate, status, details[0]);
			}
			if (!accepted)
			{
				SendAlert(2, 46);
				Log(peer + " certificate validation failed. Aborting connection...");
				throw new TlsException(280, peer + " certificate validation failed. Connection aborted.");
			}
			return accepted;
		}

		/// <summary>
		/// Appends the MAC of the payload for the outgoing direction (currentState.y).
		/// </summary>
		private void AppendMac(byte[] data, TlsRecordBuffer output, long sequence, byte contentType)
		{
			byte[] mac = ComputeMac(currentState.y, data, 0, data.Length, sequence, contentType);
			output.k(mac);
		}

		private byte[] ComputeMac(RecordCipher cipher, byte[] data, int offset, int length, long sequence, byte contentType)
		{
			if (currentState.q())
			{
				return ComputeTlsMac(cipher, data, offset, length, sequence, contentType);
			}
			return ComputeSsl3Mac(cipher, data, offset, length, sequence, contentType);
		}

		/// <summary>
		/// MAC input is sequence (8) + type (1) + version (2) + length (2) + data, so 100 data
		/// bytes give 113 bytes.
		/// </summary>
		private byte[] ComputeTlsMac(RecordCipher cipher, byte[] data, int offset, int length, long sequence, byte contentType)
		{
			TlsRecordBuffer macInput = new TlsRecordBuffer(13 + length);
			macInput.uB(sequence);
			macInput.uI(contentType);
			macInput.uY(currentState.edo);
			macInput.uu(length);
			macInput.y(data, offset, length);
			return cipher.q.W(macInput.u());
		}

		/// <summary>
		/// SSL3 MAC: hash(key, pad, sequence, type, length, data), then hash(key, second pad, inner
		/// hash). Unlike TLS, no version is included.
		/// </summary>
		private byte[] ComputeSsl3Mac(RecordCipher cipher, byte[] data, int offset, int length, long sequence, byte contentType)
		{
			KeyDerivation suite = cipher.q;
			byte[] macKey = suite.LL();
			byte[] innerPad = suite.LD();
			TlsRecordBuffer macInput = new TlsRecordBuffer(macKey.Length + 8 + 1 + 2 + length + innerPad.Length);
			macInput.k(macKey);
			macInput.k(innerPad);
			macInput.uB(sequence);
			macInput.uI(contentType);
			macInput.uu(length);
			macInput.y(data, offset, length);
			string hashName = suite.Lt();
			byte[] innerHash = ComputeHash(hashName, macInput.u());
			byte[] outerInput = TlsConstants.n(macKey, suite.LP(), innerHash);
			return ComputeHash(hashName, outerInput);
		}

		private static byte[] ComputeHash(string hashName, byte[] data)
		{
			return HashAlgorithm.Create(hashName).ComputeHash(data);
		}

		/// <summary>
		/// The signed bytes are client random, server random and the parameters, hashed with the
		/// chosen algorithm. A failed check sends a warning-level alert 40 and then throws.
		/// </summary>
		private void VerifyKeyExchangeSignature(byte[] parameters, TlsRecordBuffer record, string hashName)
		{
			byte[] signedData = TlsConstants.n(handshakeState.edr, handshakeState.eds, parameters);
			HashAlgorithm hash = CreateHashAlgorithm(hashName);
			signedData = hash.ComputeHash(signedData);
			byte[] signature = record.up(record.b());
			if (!handshakeState.J(signedData, signature, hashName))
			{
				SendAlert(1, 40);
				throw new TlsException(276, "Failed to verify key exchange signature");
			}
		}

		/// <summary>
		/// Mirror of VerifyKeyExchangeSignature for the server side: the same
		/// randoms-and-parameters digest is signed with the local key.
		/// </summary>
		private byte[] SignKeyExchange(byte[] parameters, string hashName)
		{
			byte[] signedData = TlsConstants.n(handshakeState.edr, handshakeState.eds, parameters);
			signedData = CreateHashAlgorithm(hashName).ComputeHash(signedData);
			return handshakeState.X(signedData);
		}

		/// <summary>
		/// 32 random bytes, the full size a session id allows.
		/// </summary>
		private byte[] GenerateSessionId()
		{
			return CryptoHelper.iU(32);
		}

		/// <summary>
		/// Zeroes secrets in place after use; callers must not read the array afterwards.
		/// </summary>
		private void ClearBytes(byte[] data)
		{
			for (int i = 0; i < data.Length; i++)
			{
				data[i] = 0;
			}
		}

		private void StoreSession(SessionState session)
		{
			if (sessionCache != null)
			{
				sessionCache.u(session);
			}
		}

		private SessionState FindSession(byte[] sessionId)
		{
			if (sessionCache != null)
			{
				return sessionCache.R(sessionId);
			}
			return null;
		}

		/// <summary>
		/// Never returns above 771; TLS 1.3 is offered only through supported_versions. Throws when
		/// no version bit is set.
		/// </summary>
		private short GetHighestVersion()
		{
			if (IsTls12Enabled() || IsTls13Enabled())
			{
				return 771;
			}
			if (IsTls11Enabled())
			{
				return 770;
			}
			if (IsTls10Enabled())
			{
				return 769;
			}
			if (IsSsl3Enabled())
			{
				return 768;
			}
			throw new TlsException(278, "No supported protocol versions enabled");
		}

		private short GetLowestVersion()
		{
			if (IsSsl3Enabled())
			{
				return 768;
			}
			if (IsTls10Enabled())
			{
				return 769;
			}
			if (IsTls11Enabled())
			{
				return 770;
			}
			if (IsTls12Enabled() || IsTls13Enabled())
			{
				return 771;
			}
			throw new TlsException(278, "No supported protocol versions enabled");
		}

		private string GetVersionName(short version)
		{
			switch (version)
			{
				case 768:
					return "SSL3.0";
				case 769:
					return "TLS1.0";
				case 770:
					return "TLS1.1";
				case 771:
					return "TLS1.2";
				case 772:
					return "TLS1.3";
				default:
					return "Unknown SSL/TLS version";
			}
		}

		/// <summary>
		/// Lowers the client's version to the highest enabled one and refuses anything below the
		/// lowest enabled one. Example: client 771 with only TLS 1.0 enabled goes 771 to 770 to 769
		/// and returns 769. Versions under 768 throw without an alert; the other refusals send
		/// alert 40 first.
		/// </summary>
		private short NegotiateVersion(short version)
		{
			if (version < 768)
			{
				throw new TlsException(278, "SSL 2.0 not supported");
			}
			if (version > 771)
			{
				version = 771;
			}
			if (!(version <= 770 || IsTls12Enabled() || IsTls13Enabled()))
			{
				version = 770;
			}
			if (!(version <= 769 || IsTls11Enabled() || IsTls12Enabled() || IsTls13Enabled()))
			{
				version = 769;
			}
			if (!(version <= 768 || IsTls10Enabled() || IsTls11Enabled() || IsTls12Enabled() || IsTls13Enabled()))
			{
				version = 768;
			}
			if (version == 768 && !IsSsl3Enabled())
			{
				SendAlert(2, 40);
				throw new TlsException(276, "Client wants SSL3 protocol and it's disabled, or both SSL3 and TLS1 are disabled");
			}
			if (version < GetLowestVersion())
			{
				SendAlert(2, 40);
				throw new TlsException(276, "Client wants " + GetVersionName(version) + " protocol, but the lowest enabled protocol is " + GetVersionName(GetLowestVersion()));
			}
			return version;
		}

		internal static bool IsIpAddress(string host)
		{
			if (host == null || host.Length == 0)
			{
				return false;
			}
			try
			{
				System.Net.IPAddress.Parse(host);
				return false;
			}
			catch
			{
				return true;
			}
		}

		/// <summary>
		/// Turns "hash-signature" entries into two-byte pairs and skips entries with an unknown
		/// name on either side. Example: "sha256-rsa" gives {4, 1} and "all" maps to 255.
		/// </summary>
		internal static byte[] ParseSignatureAlgorithms(string algorithms)
		{
			string[] entries = TlsUtilities.y(algorithms, ",", true, true);
			SignatureAlgorithmList list = new SignatureAlgorithmList();
			for (int i = 0; i < entries.Length; i++)
			{
				string[] parts = TlsUtilities.y(entries[i], "-", true, true);
				if (parts.Length != 2)
				{
					continue;
				}
				int hashId = -1;
				int signatureId = -1;
				string hash = parts[0].Trim().ToLower();
				string signature = parts[1].Trim().ToLower();
				switch (hash)
				{
					case "none":
						hashId = 0;
						break;
					case "md5":
						hashId = 1;
						break;
					case "sha1":
						hashId = 2;
						break;
					case "sha224":
						hashId = 3;
						break;
					case "sha256":
						hashId = 4;
						break;
					case "sha384":
						hashId = 5;
						break;
					case "sha512":
						hashId = 6;
						break;
					case "all":
						hashId = 255;
						break;
				}
				switch (signature)
				{
					case "anonymous":
						signatureId = 0;
						break;
					case "rsa":
						signatureId = 1;
						break;
					case "dsa":
						signatureId = 2;
						break;
					case "ecdsa":
						signatureId = 3;
						break;
					case "all":
						signatureId = 255;
						break;
				}
				if (hashId >= 0 && signatureId >= 0)
				{
					list.A(new byte[] { (byte)hashId, (byte)signatureId });
				}
			}
			return list.R();
		}

		/// <summary>
		/// The hash comes from the high byte of a scheme code. Example: 0x0401 gives 4 and so
		/// "SHA256", while 0x0804 gives 8 and so an empty string.
		/// </summary>
		internal static string SignatureHashName(int scheme)
		{
			int hash = (scheme & 65280) >> 8;
			switch (hash)
			{
				case 1:
					return "MD5";
				case 2:
					return "SHA1";
				case 3:
					return "SHA224";
				case 4:
					return "SHA256";
				case 5:
					return "SHA384";
				case 6:
					return "SHA512";
				default:
					return "";
			}
		}

		internal static string FormatCipherSuites(int[] cipherSuites)
		{
			TextBuilder builder = new TextBuilder();
			builder.Qe("Cipher Suites:\r\n    ");
			for (int i = 0; i < cipherSuites.Length; i++)
			{
				if (i > 0)
				{
					builder.Qe(";\r\n    ");
				}
				builder.Qe(KeyDerivation.c(cipherSuites[i]));
			}
			return builder.FQ();
		}

		/// <summary>
		/// TLS 1.3 codes are recognised by TlsConnectionState.M rather than matched against one
		/// fixed value.
		/// </summary>
		internal static string FormatSelectedVersion(int version)
		{
			TextBuilder builder = new TextBuilder();
			builder.Qe("Selected TLS Version: ");
			switch (version)
			{
				case 771:
					builder.Qe("TLS1.2");
					break;
				case 770:
					builder.Qe("TLS1.1");
					break;
				case 769:
					builder.Qe("TLS1.0");
					break;
				case 768:
					builder.Qe("SSL3.0");
					break;
				default:
					if (TlsConnectionState.M((short)(version & 65535)))
					{
						builder.Qe("TLS1.3");
					}
					else
					{
						builder.Qe("Unknown (" + version + ")");
					}
					break;
			}
			return builder.FQ();
		}

		internal string FormatEnabledVersions()
		{
			TextBuilder builder = new TextBuilder();
			builder.Qe("Enabling TLS versions: ");
			if (IsTls13Enabled())
			{
				builder.Qe("TLS1.3 ");
			}
			if (IsTls12Enabled())
			{
				builder.Qe("TLS1.2 ");
			}
			if (IsTls11Enabled())
			{
				builder.Qe("TLS1.1 ");
			}
			if (IsTls10Enabled())
			{
				builder.Qe("TLS1.0 ");
			}
			if (IsSsl3Enabled())
			{
				builder.Qe("SSL3.0");
			}
			return builder.FQ();
		}

		internal void LogDebug(string message)
		{
			if (debugLogging)
			{
				Log("==" + message);
			}
		}

		/// <summary>
		/// Writes a hex dump with 16 bytes per line and a printable-ASCII column. Bytes outside
		/// 32..126 show as '.'. A short last line is padded with three spaces per missing byte so
		/// the text column lines up; example: 20 bytes give one full line and a 4-byte line padded
		/// by 36 spaces.
		/// </summary>
		internal void LogBytes(string title, byte[] data)
		{
			if (!debugLogging)
			{
				return;
			}
			string text = "==" + title + "==(" + data.Length + " bytes)\r\n";
			string hexDigits = "0123456789ABCDEF";
			string printable = "";
			for (int i = 0; i < data.Length; i++)
			{
				text = text + hexDigits[(data[i] & 255) >> 4] + hexDigits[data[i] & 15] + " ";
				if (data[i] >= 32 && data[i] <= 126)
				{
					printable += (char)data[i];
				}
				else
				{
					printable += '.';
				}
				if ((i + 1) % 16 == 0)
				{
					text = text + "    " + printable + "\r\n";
					printable = "";
				}
			}
			if (printable.Length > 0)
			{
				for (int i = 0; i < 16 - printable.Length; i++)
				{
					text += "   ";
				}
				text = text + "    " + printable;
			}
			Log(text);
		}

		/// <summary>
		/// Content type is byte 0 and the handshake type is byte 5, right after the 5-byte record
		/// header. The size shown is the protected length when one is given, and both dumps are
		/// written.
		/// </summary>
		internal void LogPacket(TlsRecordBuffer record, TlsRecordBuffer encrypted, bool outgoing)
		{
			if (!packetLogging)
			{
				return;
			}
			byte[] plainBytes = record.u();
			byte[] encryptedBytes = encrypted != null ? encrypted.u() : ITlsErrorHandler.p;
			LogBuilder output = new LogBuilder();
			LogBuilder description = new LogBuilder();
			int contentType = plainBytes[0];
			if (contentType == 22)
			{
				int messageType = plainBytes[5];
				switch (messageType)
				{
					case 1:
						description.u("Handshake Protocol: Client Hello");
						break;
					case 2:
						description.u("Handshake Protocol: Server Hello");
						break;
					case 11:
						description.u("Handshake Protocol: Certificate");
						break;
					case 12:
						description.u("Handshake Protocol: Server Key Exchange");
						break;
					case 13:
						description.u("Handshake Protocol: Certificate Request");
						break;
					case 15:
						description.u("Handshake Protocol: Certificate Verify");
						break;
					case 14:
						description.u("Handshake Protocol: Server Hello Done");
						break;
					case 16:
						description.u("Handshake Protocol: Client Key Exchange");
						break;
					case 20:
						description.u("Handshake Protocol: Finished");
						break;
					case 0:
						description.u("Handshake Protocol: Hello Request");
						break;
					case 6:
						description.u("Handshake Protocol: Hello Retry Request");
						break;
					case 4:
						description.u("Handshake Protocol: New Session Ticket");
						break;
					case 8:
						description.u("Handshake Protocol: Encrypted Extensions");
						break;
					default:
						description.A("Handshake Protocol: Unknown (%d)", new object[] { messageType });
						break;
				}
			}
			else if (contentType == 20)
			{
				description.u("ChangeCipherSpecProtocol: ChangeCipherSpec");
			}
			else if (contentType == 21)
			{
				description.u("Alert");
			}
			else if (contentType == 23)
			{
				description.u("Application Data Protocol: Application Data");
			}
			else
			{
				description.A("Unknown SSL Content Type (%d)", new object[] { contentType });
			}
			output.A("[TLS] %s %s (%d bytes)\r\n", new object[] { outgoing ? "Outgoing" : "Incoming", description.L(), encryptedBytes.Length > 0 ? encryptedBytes.Length : plainBytes.Length });
			if (encrypted != null)
			{
				output.oL(encryptedBytes);
				output.W("\r\n-----Decrypted (%d bytes)-----\r\n", new object[] { plainBytes.Length });
			}
			output.oL(plainBytes);
			Log(output.L());
		}

		/// <summary>
		/// Codes handled by the elliptic-curve exchange (23, 24, 25, 29, 30); every other group
		/// goes to the finite-field exchange in ProcessClientHello and BuildClientHelloExtensions.
		/// </summary>
		public static bool IsNamedGroupTls13(int group)
		{
			return group == 23 || group == 24 || group == 25 || group == 29 || group == 30;
		}

		/// <summary>
		/// Null or blank input returns an empty string. Otherwise each entry must be exactly one
		/// hash name and one signature name joined by '-', or TlsException 202 is thrown. The
		/// trimmed input is returned unchanged.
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
			string[] entries = TlsUtilities.y(value, ",", true, false);
			for (int i = 0; i < entries.Length; i++)
			{
				string[] parts = TlsUtilities.y(entries[i], "-", true, false);
				if (parts.Length != 2)
				{
					throw new TlsException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[i] + "'.");
				}
				string hash = parts[0].Trim().ToLower();
				string signature = parts[1].Trim().ToLower();
				bool invalid = !hash.Equals("none") && !hash.Equals("md5") && !hash.Equals("sha1") && !hash.Equals("sha224") && !hash.Equals("sha256") && !hash.Equals("sha384") && !hash.Equals("sha512") && !hash.Equals("all") || !signature.Equals("anonymous") && !signature.Equals("rsa") && !signature.Equals("dsa") && !signature.Equals("ecdsa") && !signature.Equals("all");
				if (invalid)
				{
					throw new TlsException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[i] + "'.");
				}
			}
			return value;
		}

		/// <summary>
		/// Each comma-separated entry is checked against the built-in TLS 1.3 scheme list, and the
		/// first failure throws 202.
		/// </summary>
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
			string[] entries = TlsUtilities.y(value, ",", true, false);
			for (int i = 0; i < entries.Length; i++)
			{
				if (!"rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448".Contains(entries[i]))
				{
					throw new TlsException(202, "Invalid TLS13SignatureAlgorithms value '" + entries[i] + "'.");
				}
			}
			return value;
		}

		/// <summary>
		/// The TLS 1.3 check allows finite-field and curve groups, while the older check allows
		/// only the three elliptic curves.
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
			string[] entries = TlsUtilities.y(value, ",", true, false);
			string allowed = tls13 ? "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192" : "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
			for (int i = 0; i < entries.Length; i++)
			{
				if (!allowed.Contains(entries[i]))
				{
					throw new TlsException(202, "Invalid TLSSupportedGroups value '" + entries[i] + "'.");
				}
			}
			return value;
		}

		/// <summary>
		/// One point-format value of 0, sent in both ClientHello and ServerHello.
		/// </summary>
		public static int[] EcPointFormats = new int[1];
	}

}
