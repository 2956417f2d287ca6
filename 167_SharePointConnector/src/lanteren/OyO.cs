/*
 * Runs a TLS channel on Windows security-context calls, reached through SSLSockFilter, WinSSL and
 * CertLib: it gets credentials, drives the client or server handshake, encrypts outgoing data and
 * decrypts incoming records. Transport bytes arrive through uC into a shared staging buffer.
 * PopData then alternates HandshakeRead and DecryptRead until neither can make progress, and hands
 * the plaintext to the OeL sink through uS or leaves it for um. Outgoing data goes through QC,
 * which encrypts it in chunks sized by GetStreamSizes. tg must run after the setters and before
 * any traffic, because it allocates the staging buffer, sets up credentials and, as client, sends
 * the first handshake message.
 */
using System;

namespace lanteren {
	using nsoftware.Sys.Internal.Public;

	internal sealed class OyO : OnO, OeR {
		// Context request flags
		private const uint ISC_REQ_REPLAY_DETECT = 0x4;
		private const uint ISC_REQ_SEQUENCE_DETECT = 0x8;
		private const uint ISC_REQ_CONFIDENTIALITY = 0x10;
		private const uint ISC_REQ_ALLOCATE_MEMORY = 0x100;
		private const uint ISC_REQ_EXTENDED_ERROR = 0x4000;
		private const uint ISC_REQ_STREAM = 0x8000;
		private const uint ISC_RET_EXTENDED_ERROR = 0x4000;
		private const uint ASC_REQ_MUTUAL_AUTH = 0x2;
		/// <summary>
		/// The combined request flags are 0xC11C. They are used for every context call in this
		/// class, and HandshakeRead adds mutual authentication on the server side.
		/// </summary>
		private const uint SECURITY_FLAGS = ISC_REQ_SEQUENCE_DETECT | ISC_REQ_REPLAY_DETECT | ISC_REQ_CONFIDENTIALITY | ISC_REQ_ALLOCATE_MEMORY | ISC_REQ_EXTENDED_ERROR | ISC_REQ_STREAM;

		// Status codes
		private const int SEC_E_OK = 0;
		private const int SEC_I_CONTINUE_NEEDED = 0x00090312;
		private const int SEC_I_CONTEXT_EXPIRED = 0x00090317;
		private const int SEC_I_INCOMPLETE_CREDENTIALS = 0x00090320;
		private const int SEC_I_RENEGOTIATE = 0x00090321;
		/// <summary>
		/// unchecked is needed because 0x80090318 is larger than int.MaxValue; the cast gives the
		/// negative value, so the Status &lt; 0 error tests also match it.
		/// </summary>
		private const int SEC_E_INCOMPLETE_MESSAGE = unchecked((int)0x80090318);

		private const uint SECBUFFER_DATA = 1;
		private const uint SECBUFFER_APPLICATION_PROTOCOLS = 18;
		private const byte SSL3_RT_ALERT = 21;
		private const int SSL_AD_NO_RENEGOTIATION = 100;
		private const int SSL3_RT_MAX_PLAIN_LENGTH = 16384;
		private const int TLSEXT_TYPE_ALPN = 16;
		private const int HANDSHAKE_CLIENT_HELLO = 1;
		private const int HANDSHAKE_SERVER_HELLO = 2;
		private const uint AUTHTYPE_CLIENT = 1;
		private const uint AUTHTYPE_SERVER = 2;

		// Certificate chain status codes
		private const uint CERT_E_EXPIRED = 0x800B0101;
		private const uint CERT_E_VALIDITYPERIODNESTING = 0x800B0102;
		private const uint CERT_E_ROLE = 0x800B0103;
		private const uint CERT_E_PURPOSE = 0x800B0106;
		private const uint CERT_E_UNTRUSTEDROOT = 0x800B0109;
		private const uint CERT_E_CHAINING = 0x800B010A;
		private const uint CERT_E_REVOKED = 0x800B010C;
		private const uint CERT_E_UNTRUSTEDTESTROOT = 0x800B010D;
		private const uint CERT_E_REVOCATION_FAILURE = 0x800B010E;
		private const uint CERT_E_CN_NO_MATCH = 0x800B010F;
		private const uint CERT_E_WRONG_USAGE = 0x800B0110;
		private const uint TRUST_E_CERT_SIGNATURE = 0x80096004;
		private const uint TRUST_E_BASIC_CONSTRAINTS = 0x80096019;
		private const uint CRYPT_E_REVOKED = 0x80092010;
		private const uint CRYPT_E_REVOCATION_OFFLINE = 0x80092013;

		// Protocol bits
		private const int SP_PROT_PCT1_SERVER = 0x1;
		private const int SP_PROT_PCT1_CLIENT = 0x2;
		private const int SP_PROT_SSL2_SERVER = 0x4;
		private const int SP_PROT_SSL2_CLIENT = 0x8;
		private const int SP_PROT_SSL3_SERVER = 0x10;
		private const int SP_PROT_SSL3_CLIENT = 0x20;
		private const int SP_PROT_TLS1_SERVER = 0x40;
		private const int SP_PROT_TLS1_CLIENT = 0x80;
		private const int SP_PROT_TLS1_1_SERVER = 0x100;
		private const int SP_PROT_TLS1_1_CLIENT = 0x200;
		private const int SP_PROT_TLS1_2_SERVER = 0x400;
		private const int SP_PROT_TLS1_2_CLIENT = 0x800;
		/// <summary>
		/// Declared long because 0xC0000000 does not fit in a positive int; ProtocolToString masks
		/// an int against it, which widens the int to long.
		/// </summary>
		private const long SP_PROT_UNI = 0xC0000000L;

		// Algorithm ids
		private const int CALG_DES = 0x6601;
		private const int CALG_RC2 = 0x6602;
		private const int CALG_3DES = 0x6603;
		private const int CALG_SKIPJACK = 0x660A;
		private const int CALG_CYLINK_MEK = 0x660C;
		private const int CALG_AES_128 = 0x660E;
		private const int CALG_AES_192 = 0x660F;
		private const int CALG_AES_256 = 0x6610;
		private const int CALG_AES = 0x6611;
		private const int CALG_RC4 = 0x6801;
		private const int CALG_MD5 = 0x8003;
		private const int CALG_SHA = 0x8004;
		private const int CALG_SHA_256 = 0x800C;
		private const int CALG_SHA_384 = 0x800D;
		private const int CALG_SHA_512 = 0x800E;
		private const int CALG_RSA_SIGN = 0x2400;
		private const int CALG_RSA_KEYX = 0xA400;
		private const int CALG_DH_EPHEM = 0xAA02;
		private const int CALG_KEA_KEYX = 0xAA04;
		private const int CALG_ECDH_EPHEM = 0xAE06;

		/// <summary>
		/// Set by the static constructor when the OS version is 5.1; DecryptRead then treats an
		/// empty data buffer in front of an alert record as the end of the session.
		/// </summary>
		public static bool P = false;
		/// <summary>
		/// True when the NT version is 6.3 or later; StartClientHandshake sends the ALPN buffer
		/// only when this is true.
		/// </summary>
		public static bool m = false;

		/// <summary>
		/// Both flags are computed once per process. If GetWin32NTVersion throws, m stays false and
		/// ALPN is never offered.
		/// </summary>
		static OyO() {
			Version osVersion = Environment.OSVersion.Version;
			P = osVersion.Major == 5 && osVersion.Minor == 1;
			try {
				// The major version sits in the high 16 bits and the minor in the low 16:
				// 0x00060003 gives major 6, minor 3, so m is true.
				int ntVersion = RtlLib.GetWin32NTVersion();
				int minor = ntVersion & 0xFFFF;
				int major = ntVersion >> 16;
				m = major > 6 || (major == 6 && minor >= 3);
			} catch (Exception) {
			}
		}

		private bool m_open = false;
		private bool m_openSend = false;
		private bool m_remoteClosed = false;
		private bool m_handshaking = false;
		private bool m_isClient = true;
		private bool m_renegotiate = false;
		private bool m_reuseCredentials = false;
		private bool m_verifyPeer = true;
		private bool m_credentialOption = false;
		private bool m_includeChain = false;
		private bool m_allowRenegotiation = true;

		private int m_credentialFlags = 0;
		private int m_Protocol = 0;
		private int m_verificationFlags = 0;
		/// <summary>
		/// While open, the count of decrypted bytes at the front of m_staging_buffer. Bytes from
		/// m_Extra up to m_DataLen are still encrypted or are handshake input not yet processed.
		/// </summary>
		private int m_Extra = 0;
		/// <summary>
		/// Total bytes currently held in m_staging_buffer, both plaintext and ciphertext.
		/// </summary>
		private int m_DataLen = 0;
		private int m_HeaderSize = 0;
		private int m_MaximumMessageSize = 0;
		private int m_TrailerSize = 0;
		private int m_chainPolicy = 0;

		private string m_host = "";
		private string m_sniHost = "";
		private string m_credentialName = "";
		private string m_alpnProtocols = "";
		private string m_alpnSelected = "";

		private byte[] m_staging_buffer = null;
		private byte[] m_send_buffer = null;

		/// <summary>
		/// Guards QC, the send path, while m_sync_lock guards uC, the receive path, so a sender and
		/// a receiver take different locks.
		/// </summary>
		private Object m_sync_lock2 = new Object();
		private Object m_sync_lock = new Object();

		private Oyn m_credentials = null;
		private SecHandle m_contextHandle = null;

		private OOu m_IPPort = null;

		private OeL m_client = null;

		// Logging
		private Ome m_log = null;

		/// <summary>
		/// Only stores options. Credentials, buffers and the security context are created later in
		/// tg.
		/// </summary>
		public OyO(bool clientSide, bool credentialOption, int credentialFlags, string credentialName, int verFlags, bool reuseCredentials, int chainPolicy, bool chainInfo)
			: base(new object()) {
			m_isClient = clientSide;
			m_credentialOption = credentialOption;
			m_credentialFlags = credentialFlags;
			m_credentialName = credentialName;
			m_verificationFlags = verFlags;
			m_reuseCredentials = reuseCredentials;
			m_chainPolicy = chainPolicy;
			m_includeChain = chainInfo;
		}

		/// <summary>
		/// Releases the security context handle if it was not released before. Any exception is
		/// swallowed, because a finalizer must not throw.
		/// </summary>
		~OyO() {
			try {
				InternalDispose();
			} catch {
				// nothing to do
			}
		}

		public void tA(string value) {
			m_host = value;
		}

		/// <summary>
		/// Host name passed as the target to InitalizeSecurityContext and, on the client side,
		/// checked against the server certificate in CheckCertificatesChain.
		/// </summary>
		public void tK(string value) {
			m_sniHost = value;
		}

		public void te(bool value) {
			m_verifyPeer = value;
		}

		public void tW(OOu pair) {
			m_IPPort = pair;
		}

		/// <summary>
		/// Exposes the credentials object so another instance can take it through tb and reuse it
		/// when reuse is turned on.
		/// </summary>
		public object tO() {
			object value = m_credentials;

			return value;
		}

		public void tb(object value) {
			m_credentials = (Oyn)value;
		}

		/// <summary>
		/// Protocol bitmask built from the SP_PROT_* bits; it is passed when credentials are
		/// acquired and logged by ProtocolToString.
		/// </summary>
		public void tx(int protocol) {
			m_Protocol = protocol;
		}

		/// <summary>
		/// The argument is ignored.
		/// </summary>
		public void tD(Oih value) {
		}

		public void ti(Ome value) {
			m_log = value;
		}

		public void tl(bool value) {
			m_reuseCredentials = value;
		}

		public void tt(bool value) {
			m_includeChain = value;
		}

		public void tH(bool value) {
			m_allowRenegotiation = value;
		}

		public object tv() {
			object value = m_contextHandle;
			return value;
		}

		/// <summary>
		/// Comma-separated ALPN protocol names that AlpnExtension turns into the client's protocol
		/// list.
		/// </summary>
		public void j(string value) {
			m_alpnProtocols = value;
		}

		/// <summary>
		/// Holds the ALPN names the server chose, as parsed from its handshake by
		/// ParseServerHandshake, comma-joined; it is empty before then.
		/// </summary>
		public string q() {
			string value = m_alpnSelected;
			return value;
		}

		/// <summary>
		/// Resets all per-connection state and allocates a fresh 64 KB staging buffer, so any data
		/// buffered from an earlier session is lost. Everything in the try block is wrapped in OnP
		/// on failure.
		/// </summary>
		public void tg(OeL sink) {
			m_client = sink;

			m_staging_buffer = new byte[65536];
			m_DataLen = 0;
			m_remoteClosed = false;
			m_open = m_openSend = false;
			m_alpnSelected = "";

			m_handshaking = true;

			IntPtr clientCertContext;
			SecHandle credentialsHandle;

			try {
				clientCertContext = m_IPPort == null ? IntPtr.Zero : m_IPPort.kI();

				// The stored credentials are offered for reuse through f. If f returns false they
				// are disposed, and the block below acquires new ones.
				if (m_reuseCredentials && m_credentials != null) {
					bool credsSet = m_credentials.f(m_Protocol, m_isClient, m_verifyPeer, m_credentialOption, m_credentialFlags, m_host, m_credentialName, clientCertContext);
					if (!credsSet) {
						m_credentials.Dispose();
						m_credentials = null;
					}
				}

				if (!m_reuseCredentials || m_credentials == null) {
					try {
						credentialsHandle = null;
						if (m_credentials != null) {
							m_credentials.Dispose();
							m_credentials = null;
						}
						// Reached when reuse is off or the stored credentials were rejected. Old
						// credentials are disposed first so that only one handle is held at a
						// time.
						credentialsHandle = CertLib.AcquireCredentials(m_Protocol, m_isClient, m_verifyPeer, m_credentialOption, m_credentialFlags, m_host, m_credentialName, clientCertContext, null);
						m_credentials = new Oyn(credentialsHandle);
						m_credentials.o(m_Protocol, m_isClient, m_verifyPeer, m_credentialOption, m_credentialFlags, m_host, m_credentialName, clientCertContext);

						m_log.De(ProtocolToString(m_Protocol));
					} catch (NSSystemException e) {
						throw new OnP(e, 273, e.Message);
					}
				}

				// A server only waits here; its handshake starts when the first client bytes reach
				// PopData.
				if (m_isClient) {
					m_log.De("Starting secure channel handshake.");
					StartClientHandshake();
				}

				// m_DataLen is 0 at this point, so m_Extra starts at 0 as well.
				m_Extra = m_DataLen;
			} catch (Exception ex) {
				throw new OnP(ex);
			}
		}

		/// <summary>
		/// While open, only decrypted bytes count. Before the first handshake and after close, raw
		/// buffered bytes count. During a handshake the answer is always false.
		/// </summary>
		public bool tR() {
			if (m_open) {
				return m_Extra > 0;
			} else if (!m_handshaking) {
				return m_DataLen > 0;
			}
			return false;
		}

		/// <summary>
		/// Copies at most m_Extra bytes when open, otherwise up to m_DataLen, and shifts the rest
		/// down. With 100 bytes buffered, 40 of them decrypted, and 60 requested, 40 are copied and
		/// 60 bytes remain, with m_Extra set to 0.
		/// </summary>
		public int um(byte[] buffer, int destOfs, int len) {
			len = System.Math.Min(buffer.Length - destOfs, len);

			if (m_open) {
				len = System.Math.Min(m_Extra, len);
			} else {
				len = System.Math.Min(m_DataLen, len);
			}

			Array.Copy(m_staging_buffer, 0, buffer, destOfs, len);

			// Squeeze down the buffer
			Array.Copy(m_staging_buffer, len, m_staging_buffer, 0, m_DataLen - len);

			m_DataLen -= len;
			if (m_open)
				m_Extra -= len;

			// Once the peer has closed and the last byte has been taken, the closing message is
			// sent and the sink's DH is called with true.
			if (m_remoteClosed && m_DataLen == 0) {
				ClientShutdown();
				m_client.DH(true);
			}

			return len;
		}

		public void uC(byte[] data, int index, int length) {
			byte[] tmp;

			// sync lock to ensure thread-safety
			bool gotLock = false;
			object theLock = m_sync_lock;
			try {
				System.Threading.Monitor.Enter(theLock, ref gotLock);

				// Grows the buffer to exactly what is needed plus one byte. With 65000 of 65536
				// bytes used and 1000 arriving, the new buffer holds 66001 bytes.
				if (length > (m_staging_buffer.Length - m_DataLen)) {
					tmp = new byte[m_DataLen + length + 1];

					Array.Copy(m_staging_buffer, 0, tmp, 0, m_staging_buffer.Length);

					m_staging_buffer = tmp;
				}

				Array.Copy(data, index, m_staging_buffer, m_DataLen, length);

				// Runs while m_sync_lock is held, so all handshake and decryption work triggered
				// by this arrival is serialized with other calls to uC.
				PopData(length);
			} finally {
				if (gotLock) {
					System.Threading.Monitor.Exit(theLock);
				}
			}
		}

		// Handle new data now it is in the staging buffer.
		private void PopData(int newdata) {
			// A zero-length arrival means the transport closed. During a handshake the buffered
			// handshake bytes are dropped and the handshake ends with an error.
			if (newdata == 0) {
				if (m_handshaking) {
					string error = "Remote end disconnected during SSL handshake.";
					m_log.De(error);
					m_handshaking = false;
					// The uncompleted handshake bytes are dropped by cutting the length back to
					// the plaintext count.
					m_DataLen = m_Extra;
					HandshakeDone(new OnP(276, error));
				}
			} else {
				m_DataLen += newdata;

				if (m_handshaking) {
					m_log.De("Receiving " + newdata + " bytes of handshake data.");
				}

				// Read until we can make no more progress.
				bool keepReading = m_open || m_handshaking;
				while (keepReading) {
					// On the server a renegotiation request from DecryptRead turns the same loop
					// back to handshake processing for the bytes already buffered.
					if (m_renegotiate && !m_isClient) {
						m_handshaking = true;
						m_renegotiate = false;
					}

					if (m_handshaking) {
						keepReading = HandshakeRead();
					} else if (m_open) {
						keepReading = DecryptRead();
					} else {
						keepReading = false;
					}
				}
			}

			// A client must send a new hello itself, so it restarts the handshake only after the
			// loop. A server only re-enters handshaking and waits for input.
			if (m_renegotiate) {
				if (m_isClient) {
					StartClientHandshake();
				}
				m_handshaking = true;
				m_renegotiate = false;
			}

			// Outside a handshake the sink gets the ready bytes through uS, and the count uS
			// returns is removed from the front. When not open, raw bytes are passed through
			// unchanged.
			if (!m_handshaking) {
				int reportChunk;
				if (m_open) {
					reportChunk = m_Extra;
				} else {
					reportChunk = m_DataLen;
				}
				reportChunk = m_client.uS(m_staging_buffer, 0, reportChunk);
				if (m_open) {
					m_Extra -= reportChunk;
				}
				m_DataLen -= reportChunk;
				Array.Copy(m_staging_buffer, reportChunk, m_staging_buffer, 0, m_DataLen);
			}

			if (m_remoteClosed && m_DataLen == 0) {
				m_client.DH(true);
			}
		}

		/// <summary>
		/// Sends application data. It throws a SocketException while a handshake is in progress,
		/// encrypts when the channel is open for sending, and otherwise passes the bytes to the
		/// sink unchanged with the caller's mode.
		/// </summary>
		public void QC(byte[] data, int offset, int size, int mode) {
			object theLock = m_sync_lock2;
			// sync lock to ensure thread-safety
			bool gotLock = false;
			try {
				System.Threading.Monitor.Enter(theLock, ref gotLock);

				base.s();

				if (m_handshaking) {
					throw new System.Net.Sockets.SocketException(10035);
				}

				if (m_openSend) {
					int bytesLength;

					// Splits input into records no larger than m_MaximumMessageSize. For example,
					// 40000 bytes with a 16384 limit become records of 16384, 16384 and 7232
					// bytes.
					while (size > 0) {
						bytesLength = System.Math.Min(size, m_MaximumMessageSize);
						// The plaintext is placed after m_HeaderSize bytes so that Encrypt can
						// fill in the header and trailer around it within m_send_buffer.
						Array.Copy(data, offset, m_send_buffer, m_HeaderSize, bytesLength);

						int bufsize = 0;

						try {
							bufsize = SSLSockFilter.Encrypt(m_send_buffer, m_HeaderSize, m_TrailerSize, bytesLength, m_contextHandle);
						} catch (NSSystemException e) {
							throw new OnP(e, 283, e.Message);
						}

						// The sink receives the encrypted length and, as the last argument, the
						// plaintext length that this record carries.
						m_client.R(m_send_buffer, 0, bufsize, 1, bytesLength);

						// Mode 2 also hands the sink a copy of the plaintext of each record; mode
						// 3 calls Dt with null.
						if (mode == 2) {
							byte[] tail = new byte[bytesLength];

							Array.Copy(data, offset, tail, 0, bytesLength);

							m_client.Dt(tail);
						} else if (mode == 3) {
							m_client.Dt(null);
						}

						size -= bytesLength;
						offset += bytesLength;
					}
				} else {
					m_client.R(data, offset, size, mode, size);
				}
			} finally {
				if (gotLock) {
					System.Threading.Monitor.Exit(theLock);
				}
			}
		}

		private void StartClientHandshake() {
			SecBuffer OutBuff = new SecBuffer();

			uint InFlags;
			uint OutFlags = 0;
			ulong tsExpiry = 0;

			InFlags = SECURITY_FLAGS;

			int Status = 0;

			// ALPN is offered only when the list is non-empty and m is true. On older systems the
			// hello is sent without it and a warning goes to the log.
			byte[] alpn = AlpnExtension();
			if (alpn != null && !m) {
				alpn = null;
				if (m_log != null) {
					m_log.De("WARNING: The ALPN extension is not supported on this system. The ALPN extension is only supported on Windows 8.1/Windows Server 2012 or later.");
				}
			}

			if (alpn == null) {
				Status = SSLSockFilter.InitalizeSecurityContext(m_credentials.G(), m_sniHost, InFlags, ref OutFlags, ref tsExpiry, ref m_contextHandle, null, 0, ref OutBuff);
			} else {
				Status = SSLSockFilter.InitalizeSecurityContext(m_credentials.G(), m_sniHost, InFlags, ref OutFlags, ref tsExpiry, ref m_contextHandle, alpn, SECBUFFER_APPLICATION_PROTOCOLS, ref OutBuff);
			}

			// The first call has no input buffer, so it yields only the client hello. The output
			// buffer is allocated by the security package and must be freed after sending, even if
			// sending throws.
			if (Status == SEC_I_CONTINUE_NEEDED && OutBuff.cbBuffer != 0) {
				if (SSLSockFilter.GetPVBuffer(OutBuff) != IntPtr.Zero) {
					try {
						if (m_log != null) {
							m_log.De(ClientHelloToString(SSLSockFilter.GetBuffer(OutBuff)));
							m_log.De("Sending " + OutBuff.cbBuffer + " bytes of handshake data.");
						}
						SendBytes(OutBuff);
						m_handshaking = true;
					} finally {
						SSLSockFilter.FreeContextBuffer(OutBuff);
					}
				}
			}
		}

		/// <summary>
		/// Feeds the buffered handshake bytes to the context. It returns true when more buffered
		/// bytes remain to process, or when the server asked for a client certificate.
		/// </summary>
		private bool HandshakeRead() {
			SecBuffer[] inSecBuffers = new SecBuffer[2];
			SecBuffer OutBuff = new SecBuffer();

			uint InFlags;
			uint OutFlags = 0;
			ulong tsExpiry = 0;

			int Status = 0;

			InFlags = SECURITY_FLAGS;

			bool isServer = !m_isClient;
			string peer = isServer ? "client" : "server";

			if (isServer && m_verifyPeer) {
				InFlags |= ASC_REQ_MUTUAL_AUTH;
			}

			Status = SSLSockFilter.GetSecurityContext(m_staging_buffer, inSecBuffers, InFlags, m_credentials.G(), isServer, m_DataLen, m_Extra, ref OutBuff, ref m_contextHandle, ref OutFlags, ref tsExpiry);

			// Output is sent on success and on continue. On failure it is still sent when the
			// extended-error flag came back, so the peer receives the error the package produced.
			if (Status == SEC_E_OK || Status == SEC_I_CONTINUE_NEEDED || (Status < 0 && (OutFlags & ISC_RET_EXTENDED_ERROR) != 0)) {
				if (isServer) {
					if (HandshakeType(m_staging_buffer) == HANDSHAKE_CLIENT_HELLO) {
						m_log.De(ClientHelloToString(m_staging_buffer));
						m_log.De(ServerVersionToString(SSLSockFilter.GetBuffer(OutBuff)));
						m_log.De(ServerResponseToString(SSLSockFilter.GetBuffer(OutBuff)));
					}
				} else {
					if (HandshakeType(m_staging_buffer) == HANDSHAKE_SERVER_HELLO) {
						int recordLength = 0;
						if (ParseServerHandshake(m_staging_buffer, ref recordLength)) {
							m_log.De(ServerVersionToString(m_staging_buffer));
							m_log.De(ServerResponseToString(m_staging_buffer));
							if (recordLength >= SSL3_RT_MAX_PLAIN_LENGTH) {
								m_log.De("Error in response record: The server returned a record larger than the maximum supported size (16K).");
							}
						}
					}
				}

				if (OutBuff.cbBuffer != 0 && SSLSockFilter.GetPVBuffer(OutBuff) != IntPtr.Zero) {
					try {
						m_log.De("Sending " + OutBuff.cbBuffer + " bytes of handshake data.");
						SendBytes(OutBuff);
					} finally {
						SSLSockFilter.FreeContextBuffer(OutBuff);
					}
				}
			}

			// An incomplete record leaves the buffer untouched; processing resumes when uC
			// delivers more bytes.
			if (Status == SEC_E_INCOMPLETE_MESSAGE) {
				return false;
			}

			// A failed handshake reports the error, shuts down, drops the buffered handshake bytes
			// and stops processing.
			if (Status < 0) {
				string error = String.Format("Error during handshake: {0}", NSSystem.FormatMessage(Status));
				m_handshaking = false;
				HandshakeDone(new OnP(276, error));
				// DoDispose sends the closing message through tp; resetting m_DataLen then drops
				// the failed handshake input.
				DoDispose();
				m_DataLen = m_Extra;
				return false;
			}

			// Consumed handshake bytes are dropped, and SaveExtra keeps any bytes the package did
			// not use, such as application records that arrived with the last handshake message.
			m_DataLen = m_Extra;
			SSLSockFilter.SaveExtra(m_staging_buffer, inSecBuffers, ref m_DataLen);

			if (Status == SEC_E_OK) {
				// A client always checks the server certificate; a server checks the client
				// certificate only when m_verifyPeer is set.
				if (!isServer || m_verifyPeer) {
					IntPtr remoteCert = IntPtr.Zero;
					string statusText = null, subjectName = null, issuerName = null, certificateChain = null;

					try {
						int certStatus = SSLSockFilter.QueryContextAttributes(m_contextHandle, ref remoteCert);

						if (certStatus != 0) {
							string error = "Can't find " + peer + " certificate. Error " + certStatus.ToString("X8");
							m_log.De(error);
							ReportError(new OnP(280, error));
						} else {
							// The server side passes an empty host, so no name is matched against
							// a client certificate; the client matches the server certificate
							// against m_sniHost.
							certStatus = CheckCertificatesChain(remoteCert, isServer ? "" : m_sniHost, isServer ? AUTHTYPE_CLIENT : AUTHTYPE_SERVER, ref statusText, ref subjectName, ref issuerName, ref certificateChain);
							if (certStatus != 0) {
								string error = "Error verifying " + peer + " certificate: " + certStatus.ToString("X8");
								m_log.De(error);
								ReportError(new OnP(280, error));
							}
						}

						// accept[0] is read back after m_log.H returns, so the value left there
						// decides whether the connection goes on, whatever the chain check found.
						bool[] accept = new bool[1];
						accept[0] = certStatus == 0;
						m_log.H(Ong.Hk(certificateChain), subjectName, issuerName, statusText, accept);
						if (!accept[0]) {
							m_log.De(peer + " certificate verification failed. Aborting connection...");
							SystemException pass = new SystemException(peer + " certificate verification failed. Connection aborted.");
							HandshakeDone(pass);
							return false;
						}
					} finally {
						if (remoteCert != IntPtr.Zero) {
							WinSSL.CertFreeCertificateContext(remoteCert);
						}
					}
				}

				// The channel opens only after the certificate check. GetStreamSizes must run
				// before QC can encrypt, because it allocates m_send_buffer.
				m_handshaking = false;
				m_open = m_openSend = true;

				m_log.De(ConnectionParametersToString());

				GetStreamSizes();

				HandshakeDone(null);
			}

			if (Status == SEC_I_INCOMPLETE_CREDENTIALS) {
				m_log.De("Client certificate requested from server.");
				return true;
			}

			// True when bytes beyond the plaintext remain, so PopData keeps looping into
			// DecryptRead or another handshake step.
			return m_DataLen > m_Extra;
		}

		/// <summary>
		/// Returns the certificate's DER bytes passed through Ong.k, Ong.KO with the label
		/// "CERTIFICATE" and Ong.Hf. It throws when no DER bytes come back.
		/// </summary>
		private string CertToStr(IntPtr cert) {
			byte[] bRemoteCert = CertLib.GetDEREncoded(cert);
			if (bRemoteCert == null || bRemoteCert.Length == 0) {
				throw new Exception();
			}
			byte[] bRemoteX509 = Ong.KO(Ong.k(bRemoteCert), "CERTIFICATE");

			return Ong.Hf(bRemoteX509);
		}

		/// <summary>
		/// Decrypts the records between m_Extra and m_DataLen. LocateData then moves the plaintext
		/// boundary, and the return value tells PopData whether another record may be waiting.
		/// </summary>
		private bool DecryptRead() {
			SecBuffer[] buffs = new SecBuffer[4];
			int secStatus = SSLSockFilter.DecryptData(buffs, m_contextHandle, m_staging_buffer, m_Extra, m_DataLen);

			if (secStatus == SEC_E_INCOMPLETE_MESSAGE) {
				return false;
			}

			// When P is set, a successful decrypt with an empty data buffer and an alert record at
			// m_Extra is treated as the end of the session.
			if (P && secStatus == SEC_E_OK) {
				for (int i = 1; i < buffs.Length; i++) {
					if (buffs[i].BufferType == SECBUFFER_DATA && buffs[i].cbBuffer == 0) {
						if (m_staging_buffer[m_Extra] == SSL3_RT_ALERT) {
							secStatus = SEC_I_CONTEXT_EXPIRED;
						}
						break;
					}
				}
			}

			// The peer's close turns off reading at once and sends a closing message if sending is
			// still open; um or PopData reports the close once the buffer drains.
			if (secStatus == SEC_I_CONTEXT_EXPIRED) {
				m_remoteClosed = true;
				m_open = false;
				m_log.De("Remote end signaled end of session.");
				if (m_openSend) {
					ClientShutdown();
				}
			} else if (secStatus == SEC_I_RENEGOTIATE) {
				if (m_allowRenegotiation) {
					m_renegotiate = true;
				} else {
					m_log.De("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
					SendAlertMessage(false, SSL_AD_NO_RENEGOTIATION);
				}
			} else if (secStatus != SEC_E_OK) {
				if (!m_allowRenegotiation)
					DoDispose();

				string error = "Error decrypting data: " + NSSystem.FormatMessage(secStatus);
				throw new OnP(284, error);
			}

			// Runs for every status that did not throw, including close and renegotiate, so the
			// buffer offsets stay consistent.
			SSLSockFilter.LocateData(m_staging_buffer, buffs, ref m_Extra, ref m_DataLen);

			return m_open && m_DataLen > m_Extra;
		}

		/// <summary>
		/// Returns 0 when the chain policy accepts the certificate, otherwise the policy error
		/// code. statusText, subjectName, issuerName and certificateChain are filled for the log. A
		/// chain that cannot be built or checked leaves as an exception through ThrowError.
		/// </summary>
		private int CheckCertificatesChain(IntPtr remoteCert, string host, uint authType, ref string statusText, ref string subjectName, ref string issuerName, ref string certificateChain) {
			IntPtr policyContext = IntPtr.Zero;
			certificateChain = "";
			int chainResult = 0;

			subjectName = CertLib.GetSubject(remoteCert);
			issuerName = CertLib.GetIssuer(remoteCert);

			try {
				try {
					policyContext = CertMgrLib.GetChainContext(remoteCert, m_chainPolicy);
				} catch (NSSystemException eChainError) {
					chainResult = 274;
					ThrowError(new OnP(eChainError));
					return chainResult;
				}

				CERT_CHAIN_POLICY_STATUS chainStatus = new CERT_CHAIN_POLICY_STATUS();
				bool success = SSLSockFilter.VerifyCertificateChainPolicy(host, policyContext, authType, m_verificationFlags, ref chainStatus);
				if (!success) {
					chainResult = 275;
					ThrowError(new OnP(275, "Cannot verify certificate chain: " + NSSystem.FormatLastError()));
					return chainResult;
				}

				chainResult = (int)chainStatus.dwError;

				// For example, 0x800B010F gives "host [800B010F] The certificate's CN name does
				// not match the passed value."; success replaces the whole text with "OK".
				statusText = host + " [" + chainStatus.dwError.ToString("X8") + "] ";

				switch (chainStatus.dwError) {
					case CERT_E_EXPIRED:
						statusText += "A required certificate is not within its validity period.";
						break;
					case CERT_E_VALIDITYPERIODNESTING:
						statusText += "The validity periods of the certification chain do not nest correctly.";
						break;
					case CERT_E_ROLE:
						statusText += "A certificate that can only be used as an end-entity is being used as a CA or visa versa.";
						break;
					case CERT_E_PURPOSE:
						statusText += "A certificate is being used for a non permitted purpose.";
						break;
					case CERT_E_UNTRUSTEDROOT:
						statusText += "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
						break;
					case CERT_E_CHAINING:
						statusText += "A chain of certificates was not correctly created.";
						break;
					case CERT_E_REVOKED:
						statusText += "A certificate in the chain has been explicitly revoked by its issuer.";
						break;
					case CERT_E_UNTRUSTEDTESTROOT:
						statusText += "The root certificate is a testing certificate and policy settings disallow test certificates.";
						break;
					case CERT_E_REVOCATION_FAILURE:
						statusText += "The revocation process could not continue. The certificates could not be checked.";
						break;
					case CERT_E_CN_NO_MATCH:
						statusText += "The certificate's CN name does not match the passed value.";
						break;
					case CERT_E_WRONG_USAGE:
						statusText += "The certificate is not valid for the requested usage.";
						break;
					case 0:
						statusText = "OK";
						break;
					case TRUST_E_CERT_SIGNATURE:
						statusText += "The signature of the certificate cannot be verified.";
						break;
					case TRUST_E_BASIC_CONSTRAINTS:
						statusText += "The certificate's basic constraints are invalid or missing.";
						break;
					case CRYPT_E_REVOKED:
						statusText += "The certificate or signature has been revoked.";
						break;
					case CRYPT_E_REVOCATION_OFFLINE:
						statusText += "Since the revocation server was offline, the called function was not able to complete the revocation check.";
						break;
					default:
						statusText += "(unknown status code)";
						break;
				}

				// With m_includeChain, every certificate of every simple chain is encoded and
				// joined with CRLF; otherwise only the peer's own certificate is given.
				if (m_includeChain && policyContext != IntPtr.Zero) {
					IntPtr list = CertMgrLib.GetChain(policyContext);
					int listCount = CertMgrLib.GetChainCount(policyContext);
					for (int listCounter = 0; listCounter < listCount; listCounter++) {
						IntPtr elem = CertMgrLib.GetChainElem(list);
						int elemCount = CertMgrLib.GetChainElemCount(list);
						for (int counter = 0; counter < elemCount && CertMgrLib.GetCertContext(elem) != IntPtr.Zero; counter++) {
							IntPtr thisCert = CertMgrLib.GetCertContext(elem);
							if (certificateChain.Length > 0)
								certificateChain += "\r\n";
							certificateChain += CertToStr(thisCert);
							elem = CertMgrLib.GetNextChainElem(elem);
						}
						list = CertMgrLib.GetNextChain(list);
					}
				} else
					certificateChain = CertToStr(remoteCert);
			} finally {
				// Clean up resources
				if (policyContext != IntPtr.Zero)
					WinSSL.CertFreeCertificateChain(policyContext);
			}

			return chainResult;
		}

		/// <summary>
		/// The sizes set the maximum plaintext per record and the header and trailer room for QC.
		/// With header 5, maximum 16384 and trailer 36, the send buffer is 16425 bytes.
		/// </summary>
		private void GetStreamSizes() {
			SecPkgContext_StreamSizes stSizes = new SecPkgContext_StreamSizes();
			int err = SSLSockFilter.QueryContextAttributes(m_contextHandle, ref stSizes);
			if (err != 0) {
				ThrowError(new SystemException("Could not retrieve needed SSL parameters from the system: 0x" + err.ToString("x")));
			} else {
				m_HeaderSize = stSizes.cbHeader;
				m_MaximumMessageSize = stSizes.cbMaximumMessage;
				m_TrailerSize = stSizes.cbTrailer;

				try {
					m_send_buffer = new byte[m_HeaderSize + m_MaximumMessageSize + m_TrailerSize];
				} catch (SystemException e) {
					ThrowError(e);
				}
			}
		}

		/// <summary>
		/// Reports a certificate problem without ending the handshake. Non-OnP exceptions are
		/// wrapped first, then the error goes to the sink and, when the log object is an Onn, to
		/// its CO method.
		/// </summary>
		private void ReportError(Exception e) {
			OnP error;
			if (e is OnP) {
				error = (OnP)e;
			} else {
				error = new OnP(e);
			}

			if (m_client != null) {
				m_client.Di(error);
			}

			if (m_log != null) {
				Onn logger = m_log as Onn;
				if (logger != null) {
					logger.CO(error.d(), e.Message);
				}
			}
		}

		/// <summary>
		/// Copies the unmanaged output into a managed array and sends it as mode 1; it does nothing
		/// when no sink is set.
		/// </summary>
		private void SendBytes(SecBuffer buffer) {
			byte[] bytes = SSLSockFilter.GetBuffer(buffer);
			if (m_client != null) {
				m_client.R(bytes, 0, bytes.Length, 1, bytes.Length);
			}
		}

		private void InternalDispose() {
			if (m_contextHandle != null) {
				WinSSL.DeleteSecurityContext(m_contextHandle);
				m_contextHandle = null;
			}
		}

		/// <summary>
		/// Applies a shutdown control token and then runs the context once more to produce the
		/// closing message. m_openSend is cleared even if that step fails, but not if the control
		/// token is rejected.
		/// </summary>
		private void ClientShutdown() {
			if (m_openSend) {
				SecBuffer outSecBuffer = new SecBuffer();

				uint OutFlags = 0;
				uint InFlags;
				ulong tsExpiry = 0;

				int status = 0;

				if (SSLSockFilter.ApplyControlToken(ref outSecBuffer, ref m_contextHandle) < 0) {
					return;
				}

				InFlags = SECURITY_FLAGS;
				status = SSLSockFilter.InitalizeSecurityContext(m_credentials.G(), m_sniHost, InFlags, ref OutFlags, ref tsExpiry, ref m_contextHandle, null, 0, ref outSecBuffer);

				if (status >= 0) {
					if (SSLSockFilter.GetPVBuffer(outSecBuffer) != IntPtr.Zero && outSecBuffer.cbBuffer != 0) {
						try {
							SendBytes(outSecBuffer);
						} finally {
							SSLSockFilter.FreeContextBuffer(outSecBuffer);
						}
					}
				}
				m_openSend = false;
			}
		}

		/// <summary>
		/// Public close that never throws; exceptions from the shutdown are passed to L.
		/// </summary>
		public void tp() {
			try {
				ClientShutdown();
			} catch (Exception e) {
				((Onn)this).L(e);
			}
		}

		/// <summary>
		/// Closes the sending side, then calls JU when the log object is an Omi.
		/// </summary>
		private void DoDispose() {
			tp();
			Omi t;
			if (m_log != null && (t = m_log as Omi) != null) {
				t.JU();
			}
		}

		private void SendAlertMessage(bool isError, int description) {
			SecBuffer outSecBuffer = new SecBuffer();
			uint flags = SECURITY_FLAGS;
			int status;

			// The last flags say whether this side is the server, whether the alert is an error,
			// and which alert description to send.
			status = SSLSockFilter.BuildAlertMessage(ref outSecBuffer, m_credentials.G(), m_contextHandle, flags, !m_isClient, isError, (uint)description);
			if (status < 0)
				throw new OnP(String.Format("Error during build alert message: {0}", NSSystem.FormatMessage(status)));

			if (SSLSockFilter.GetPVBuffer(outSecBuffer) != IntPtr.Zero && outSecBuffer.cbBuffer != 0) {
				try {
					SendBytes(outSecBuffer);
				} finally {
					SSLSockFilter.FreeContextBuffer(outSecBuffer);
				}
			}
		}

		/// <summary>
		/// Builds a one-line summary of the negotiated protocol, cipher, hash and key exchange;
		/// codes with no name are printed in hex.
		/// </summary>
		private string ConnectionParametersToString() {
			SecPkgContext_ConnectionInfo pConnectionInfo = new SecPkgContext_ConnectionInfo();
			int secStatus = SSLSockFilter.QueryContextAttributes(m_contextHandle, ref pConnectionInfo);

			if (secStatus != 0)
				return "Connection info not available.";

			string result = "Negotiated SSL parameters:";
			uint hashBitCount = 0;

			result += " Protocol: ";
			switch (pConnectionInfo.dwProtocol) {
				case SP_PROT_PCT1_SERVER:
				case SP_PROT_PCT1_CLIENT:
					result += "PCT1";
					break;
				case SP_PROT_SSL2_SERVER:
				case SP_PROT_SSL2_CLIENT:
					result += "SSL2";
					break;
				case SP_PROT_SSL3_SERVER:
				case SP_PROT_SSL3_CLIENT:
					result += "SSL3";
					break;
				case SP_PROT_TLS1_SERVER:
				case SP_PROT_TLS1_CLIENT:
					result += "TLS1";
					break;
				case SP_PROT_TLS1_1_SERVER:
				case SP_PROT_TLS1_1_CLIENT:
					result += "TLS1.1";
					break;
				case SP_PROT_TLS1_2_SERVER:
				case SP_PROT_TLS1_2_CLIENT:
					result += "TLS1.2";
					break;
				default:
					result += pConnectionInfo.dwProtocol.ToString("X8");
					break;
			}
			result += " Cipher: ";
			switch (pConnectionInfo.aiCipher) {
				case CALG_RC4:
					result += "RC4";
					break;
				case CALG_3DES:
					result += "Triple DES";
					break;
				case CALG_RC2:
					result += "RC2";
					break;
				case CALG_DES:
				case CALG_CYLINK_MEK:
					result += "DES";
					break;
				case CALG_SKIPJACK:
					result += "Skipjack";
					break;
				case CALG_AES_128:
				case CALG_AES_192:
				case CALG_AES_256:
				case CALG_AES:
					result += "AES";
					break;
				default:
					result += pConnectionInfo.aiCipher.ToString("X4");
					break;
			}
			result += " Cipher strength: " + pConnectionInfo.dwCipherStrength;

			result += " Hash: ";
			switch (pConnectionInfo.aiHash) {
				case CALG_MD5:
					result += "MD5";
					hashBitCount = 128;
					break;
				case CALG_SHA:
					result += "SHA";
					hashBitCount = 160;
					break;
				case CALG_SHA_256:
					result += "SHA256";
					hashBitCount = 256;
					break;
				case CALG_SHA_384:
					result += "SHA384";
					hashBitCount = 384;
					break;
				case CALG_SHA_512:
					result += "SHA512";
					hashBitCount = 512;
					break;
				default:
					result += pConnectionInfo.aiHash.ToString("X4");
					break;
			}
			// A reported hash strength of 0 is replaced by the known digest size, so SHA256 with
			// strength 0 prints 256.
			result += " Hash strength: " + (pConnectionInfo.dwHashStrength == 0 ? hashBitCount : pConnectionInfo.dwHashStrength);

			result += " Key exchange: ";
			switch (pConnectionInfo.aiExch) {
				case CALG_RSA_SIGN:
				case CALG_RSA_KEYX:
					result += "RSA";
					break;
				case CALG_KEA_KEYX:
					result += "KEA";
					break;
				case CALG_DH_EPHEM:
					result += "DH Ephemeral";
					break;
				case CALG_ECDH_EPHEM:
					result += "ECDH Ephemeral RSA";
					break;
				default:
					result += pConnectionInfo.aiExch.ToString("X4");
					break;
			}
			result += " Key exchange strength: " + pConnectionInfo.dwExchStrength;

			return result;
		}

		/// <summary>
		/// Always throws; callers rely on this to leave the method on failure.
		/// </summary>
		private void ThrowError(Exception e) {
			throw e;
		}

		/// <summary>
		/// Called once per handshake outcome: null means success. An error is wrapped in OnP and
		/// passed to L. The Omi log and the sink's DZ are notified either way.
		/// </summary>
		private void HandshakeDone(Exception e) {
			OnP lastErr = null;

			if (e != null) {
				if (e is OnP) {
					lastErr = (OnP)e;
				} else {
					lastErr = new OnP(e);
				}
				((Onn)this).L(lastErr);
			}

			Omi t;
			if (m_log != null && (t = m_log as Omi) != null) {
				t.Rj(lastErr);
			}

			if (m_client != null) {
				m_client.DZ();
			}
		}

		/// <summary>
		/// Builds the buffer given to InitalizeSecurityContext. Names longer than 255 are skipped;
		/// each other name adds a length byte plus the name. For "h2,http/1.1" the list is 12
		/// bytes, and the values 18, 2 and 12 are written before it.
		/// </summary>
		private byte[] AlpnExtension() {
			// Returns null, meaning no ALPN, when Ong.HN is true for the list or the split yields
			// no names.
			if (Ong.HN(m_alpnProtocols))
				return null;

			OLJ aBuf = new OLJ();
			string[] protocols = Ong.KD(m_alpnProtocols, ",");
			if (protocols.Length == 0) {
				return null;
			}
			OLJ protos = new OLJ();
			int i;
			for (i = 0; i < protocols.Length; ++i) {
				if (protocols[i].Length > 255) {
					continue;
				}

				protos.G((byte)(protocols[i].Length & 0xff));
				protos.L(Ong.Hk(protocols[i]));
			}
			byte[] alpn = protos.r();
			aBuf.I(alpn.Length + 4 + 2);
			aBuf.I(2);
			aBuf.c(alpn.Length);
			aBuf.L(alpn);
			byte[] ret = aBuf.r();

			return ret;
		}

		/// <summary>
		/// Walks a ServerHello record in the staging buffer and appends each ALPN name the server
		/// chose to m_alpnSelected. dataLength returns the record length. It returns false when the
		/// record is shorter than dataLength + 5 or when any read throws.
		/// </summary>
		private bool ParseServerHandshake(byte[] data, ref int dataLength) {
			int serverExtensionsLength, extensionLength, extensionType, mngProtoNameLength;
			OLv dataBuffer;

			try {
				dataBuffer = new OLv();
				dataBuffer.E(data);

				dataBuffer.d();
				dataBuffer.z();
				dataLength = dataBuffer.z();

				if (dataLength + 5 > data.Length)
					return false;
				if (dataLength >= SSL3_RT_MAX_PLAIN_LENGTH)
					m_log.De("Error in response record: The server returned a record larger than the maximum supported size (16K).");
				dataBuffer.d();
				dataBuffer.aL();
				dataBuffer.z();
				dataBuffer.ET(32);
				// Skips the fixed 32-byte block, then a variable block whose length is read first.
				dataBuffer.ET(dataBuffer.d());

				dataBuffer.z();
				dataBuffer.d();

				serverExtensionsLength = dataBuffer.z();

				while (serverExtensionsLength > 0) {
					extensionType = dataBuffer.z();
					extensionLength = dataBuffer.z();

					if (extensionType == TLSEXT_TYPE_ALPN) {
						mngProtoNameLength = dataBuffer.z();
						// Each name takes its length plus one length byte. A 3-byte list holding
						// "h2" ends after one pass, since 3 - (2 + 1) = 0.
						while (mngProtoNameLength > 0) {
							int protocolNameLength = dataBuffer.d();
							if (m_alpnSelected.Length > 0)
								m_alpnSelected += ",";
							m_alpnSelected += Ong.Hf(dataBuffer.ET(protocolNameLength));
							mngProtoNameLength -= protocolNameLength + 1;
						}
					} else {
						dataBuffer.ET(extensionLength);
					}

					// Each extension takes 4 bytes of type and length plus its body. An ALPN body
					// is consumed by the loop above instead of being skipped.
					serverExtensionsLength -= 4 + extensionLength;
				}
			} catch {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the fourth value read from the start of the buffer, which HandshakeRead compares
		/// with the client and server hello codes; -1 when reading throws.
		/// </summary>
		private int HandshakeType(byte[] data) {
			try {
				OLv buff = new OLv();
				buff.E(data);

				buff.d();
				buff.z();
				buff.z();
				return buff.d();
			} catch {
				return -1;
			}
		}

		private string ClientHelloToString(byte[] data) {
			nvs buff = new nvs();

			try {
				OLv a = new OLv();
				a.E(data);

				a.d();
				a.z();
				a.z();
				a.d();

				a.aL();
				a.z();
				a.ET(32);

				a.ET(a.d());

				// The length field is in bytes and each suite code takes two, so a value of 6
				// lists three suites.
				int cipher_count = a.z() / 2;

				buff.xS("Cipher Suites:\r\n    ");
				for (int i = 0; i < cipher_count; ++i) {
					int cipher_suite_code = a.z() & 0xffff;
					if (i > 0)
						buff.xS(";\r\n    ");
					buff.xS(OeQ.X(cipher_suite_code));
				}
			} catch {
				buff.s(0);
			}

			return buff.ToString();
		}

		private string ServerResponseToString(byte[] data) {
			nvs buff = new nvs();

			try {
				OLv a = new OLv();
				a.E(data);

				a.d();
				a.z();
				a.z();
				a.d();

				a.aL();
				a.z();
				a.ET(32);

				a.ET(a.d());

				int cipher_suite_code = a.z() & 0xffff;
				buff.xS("Selected Cipher Suite: ");
				buff.xS(OeQ.X(cipher_suite_code));
			} catch {
				buff.s(0);
			}

			return buff.ToString();
		}

		private string ServerVersionToString(byte[] data) {
			nvs buff = new nvs();

			try {
				OLv a = new OLv();
				a.E(data);

				a.d();

				int ssl_version = a.z();
				buff.xS("Selected TLS Version: ");
				switch (ssl_version) {
					case 0x0303:
						buff.xS("TLS1.2");
						break;
					case 0x0302:
						buff.xS("TLS1.1");
						break;
					case 0x0301:
						buff.xS("TLS1.0");
						break;
					case 0x0300:
						buff.xS("SSL3.0");
						break;
					default:
						// Unknown codes are printed in decimal, so 0x0304 shows as "Unknown
						// (772)".
						buff.xS("Unknown (" + ssl_version + ")");
						break;
				}
			} catch {
				buff.s(0);
			}

			return buff.ToString();
		}

		/// <summary>
		/// Lists enabled versions from highest to lowest, each with a trailing space. For example,
		/// 0xA00 (TLS1.2 and TLS1.1 client bits) gives "Enabling TLS versions: TLS1.2 TLS1.1 ".
		/// </summary>
		private string ProtocolToString(int versionsBitMask) {
			string result = "Enabling TLS versions: ";

			if ((versionsBitMask & (SP_PROT_TLS1_2_SERVER | SP_PROT_TLS1_2_CLIENT)) != 0) {
				result += "TLS1.2 ";
			}
			if ((versionsBitMask & (SP_PROT_TLS1_1_SERVER | SP_PROT_TLS1_1_CLIENT)) != 0) {
				result += "TLS1.1 ";
			}
			if ((versionsBitMask & (SP_PROT_TLS1_SERVER | SP_PROT_TLS1_CLIENT)) != 0) {
				result += "TLS1.0 ";
			}
			if ((versionsBitMask & (SP_PROT_SSL3_SERVER | SP_PROT_SSL3_CLIENT)) != 0) {
				result += "SSL3.0 ";
			}
			if ((versionsBitMask & (SP_PROT_SSL2_SERVER | SP_PROT_SSL2_CLIENT)) != 0) {
				result += "SSL2.0 ";
			}
			if ((versionsBitMask & SP_PROT_UNI) != 0) {
				result += "UNI ";
			}
			if ((versionsBitMask & (SP_PROT_PCT1_SERVER | SP_PROT_PCT1_CLIENT)) != 0) {
				result += "PCT1";
			}
			return result;
		}
	}
}
