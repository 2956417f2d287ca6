/*
 * Implements a TCP client that reaches its target directly, through an HTTP CONNECT tunnel using
 * Basic, Digest, NTLM or Negotiate credentials, or through a SOCKS4, SOCKS4a or SOCKS5 proxy, and
 * can then start TLS through either a platform security context or an internal TLS handler.
 * ConnectCore prepares the state and starts the transport. The transport reports back through
 * OnConnectResult and ProcessIncomingData, which run the proxy handshake in steps kept in
 * mFirewallStage. CompleteConnection then calls StartSslIfNeeded, which negotiates TLS or reports
 * the connection at once, depending on EffectiveReconnectMode. Connection state lives in mState (0
 * disconnected, 1 connecting, 2 connected, 3 closing), and most mutating calls lock base.x. Once
 * connected, incoming data completes a pending ReadUntil or goes to the data sink and to data
 * events; ApplyConfigSetting maps named keys onto fields and transport options.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;

namespace QueryRewriting
{
	internal class SecureTcpClient : ClientBase, IStreamWriter2
	{
		/// <summary>
		/// Indexed directly by the SOCKS5 reply code in HandleSocks5Reply. Slot 0 is blank because
		/// 0 means success and never reaches the lookup. Codes 9 and above fall outside the array,
		/// and the catch there reports them as Unassigned.
		/// </summary>
		private static string[] sSocks5Errors =
		{
			"",
			"General SOCKS server failure.",
			"Connection not allowed by ruleset.",
			"Network unreachable.",
			"Host unreachable.",
			"Connection refused.",
			"TTL expired.",
			"Command not supported.",
			"Address type not supported."
		};

		/// <summary>
		/// Indexed by the SOCKS4 reply code minus 90, so 91 maps to slot 1 and 93 to slot 3. Code
		/// 90 means granted and is handled before the lookup. Any code outside 91 to 93 makes the
		/// lookup throw, and it is reported as not known.
		/// </summary>
		private static string[] sSocks4Errors =
		{
			"",
			"Request rejected or failed.",
			"Request rejected because SOCKS server cannot connect to identd on the client.",
			"Request rejected because the client program and identd report different user-ids."
		};

		/// <summary>
		/// Static cache shared by every instance. It holds -1 until IsTls13Available first runs
		/// CheckWindowsTls13, and 1 or 0 for the rest of the process after that.
		/// </summary>
		private static int sTls13Available = -1;

		/// <summary>
		/// Requested single-line setting. It reaches the transport at once only while connected;
		/// otherwise RestoreLineSettings applies it once the connection and any proxy handshake
		/// complete.
		/// </summary>
		private bool mSingleLineMode;
		private string mTunnelHttpVersion = "HTTP/1.0";
		/// <summary>
		/// Connection state read by the Is... methods: 0 disconnected, 1 connecting, 2 connected, 3
		/// closing. The endpoint, proxy, proxy-data and listener setters accept changes only in 0
		/// or 3.
		/// </summary>
		private int mState = 0;
		/// <summary>
		/// Step within the current proxy handshake; its meaning depends on the proxy type. For
		/// example, SOCKS5 uses 1 for method selection, 2 for the credentials reply, 3 for the
		/// request reply and 4 for the remaining address bytes.
		/// </summary>
		private int mFirewallStage = 0;
		/// <summary>
		/// Set by ConnectCore to 1 when it waits for the state to change and to 2 when it returns
		/// at once. The proxy failure handlers reset mState to 0 only in mode 1.
		/// </summary>
		private int mConnectMode = 0;
		private bool mReadingEnabled = true;
		/// <summary>
		/// Stored by SetSendBuffer and handed to the transport at once when connected, or later by
		/// RestoreLineSettings after the handshake.
		/// </summary>
		private byte[] mLineTerminators = CryptoSettings.a;
		private int mMaxLineLength = 2048;
		private int mRemotePort = 0;
		private string mRemoteHost = "";
		protected internal int LocalPort = 0;
		protected internal string LocalHostName = "";
		protected internal bool HandshakeDone = false;
		/// <summary>
		/// Partial text of the address in a SOCKS5 reply. Null means the reply belongs to a CONNECT
		/// and only completes the connection; listener (BIND) mode fills it in BeginSocks5Address
		/// and HandleSocks5Address.
		/// </summary>
		private string mSocks5BoundAddress = "";
		protected internal TcpSocketClient Transport = null;
		protected internal string Domain = "";
		private NtlmAuthenticator mAuthenticator = null;
		private bool mNoLmResponseNtlmV1 = true;
		protected internal bool UseSystemSspi = false;
		protected internal bool ExtendedProtection = false;
		/// <summary>
		/// Used by SetReconnectEnabled as the mode value when reconnect is turned on.
		/// </summary>
		protected internal int ReconnectAttempts = 0;
		private string mKerberosSpn = "";
		protected internal ConnectionSettings3 Firewall = new ConnectionSettings3();
		/// <summary>
		/// Sent after the headers of the first HTTP CONNECT request of each scheme, but not with
		/// the follow-up authenticated requests. It can be replaced only while disconnected or
		/// closing.
		/// </summary>
		private byte[] mProxyAuthData = CryptoSettings.a;
		/// <summary>
		/// The transport's single-line flag and line terminators, saved by OnConnectResult before
		/// the proxy handshake changes them. The Digest and NTLM handlers put them back before
		/// CompleteConnection.
		/// </summary>
		private bool mStashedSingleLineMode = false;
		private byte[] mStashedLineTerminators = CryptoSettings.a;
		private DigestAuthenticator2 mDigest = new DigestAuthenticator2();
		private string mProxyExceptions = "";
		/// <summary>
		/// Collects incoming bytes for ReadUntil while a read is pending, and for the Digest and
		/// NTLM handshake parsers.
		/// </summary>
		private ByteBuffer2 mInputBuffer = new ByteBuffer2();
		/// <summary>
		/// Holds the Basic tunnel status line while it is assembled, and the NTLM or Negotiate
		/// challenge taken from Proxy-Authenticate.
		/// </summary>
		private ByteBuffer2 mHeaderBuffer = new ByteBuffer2();
		/// <summary>
		/// Body length and the bytes counted so far while the Digest or NTLM handlers skip a proxy
		/// response body. In chunked mode they hold the current chunk size and the progress through
		/// it.
		/// </summary>
		private int mContentLength = 0;
		private int mBytesRead = 0;
		private bool mChunked = false;
		/// <summary>
		/// Status line of the Basic tunnel response. OnConnectResult sets it to null, and null
		/// tells HandleBasicResponse that the status line is still being read.
		/// </summary>
		private byte[] mStatusLine = CryptoSettings.a;
		private bool mFirewallListener = false;
		private EventQueue mEventQueue = null;
		private bool mSyncStatusEvent = false;
		private CmsContent mDataSink = null;
		protected internal bool CloseStreamAfterTransfer = true;
		/// <summary>
		/// Checked by SetSingleLineMode: turning single-line mode on while this is true also
		/// disables reading.
		/// </summary>
		private bool mReadReady = true;
		/// <summary>
		/// While true, GetBytesAvailable reports mBytesSent, the count SendFile has written so far.
		/// SendAll and SendStream clear it.
		/// </summary>
		private bool mSendingFile = false;
		private bool mTunnelMode = false;
		private int mBytesSent = 0;
		private int mConnectionTimeout = 0;
		/// <summary>
		/// Passed to the platform context only; the internal handler does not receive it.
		/// </summary>
		internal int SslCipherStrength = 40;
		/// <summary>
		/// Two separate flag values. SslCertChainFlagsValue belongs to the SSLSecurityFlags key and
		/// reaches both APIs through GetSslCertChainFlags. CertChainFlags belongs to the
		/// CertChainFlags key and is passed only to the platform context.
		/// </summary>
		internal int SslCertChainFlagsValue = 0;
		internal int CertChainFlags = 0;
		/// <summary>
		/// True during NegotiateSsl; it keeps the wait loop in ConnectCore running after the state
		/// has changed.
		/// </summary>
		private bool mNegotiatingSsl = false;
		/// <summary>
		/// Session object taken from the transport after a handshake. It is disposed when a
		/// different session replaces it, and in Dispose2.
		/// </summary>
		private object mSessionHandle = null;
		public string SslEnabledCipherSuites = "*";
		/// <summary>
		/// Protocol bit mask. The code checks the 12288 bits against TLS 1.3 support, and
		/// ValidateSslProtocols reports the 48 bits as SSL 3.0 and the 12 bits as SSL 2.0.
		/// </summary>
		public int SslEnabledProtocols = 4032;
		public int SslMaxReceiveSize = 2048;
		private Certificate mServerCertificate = null;
		private SessionCache mClientCertCallback = null;
		private object mUserContext = null;
		private string mTls12SignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
		private string mTls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
		private string mAlpn = "";
		private string mNegotiatedCipherInfo = "";
		private string mCaCerts = "";
		private string mServerCaCerts = "";
		private bool mAllowWeakDhKeys = false;
		private bool mLogSslPackets = false;
		private bool mSslDebugEnabled = false;
		private byte[] mSslExtensions = CryptoSettings.a;
		private string mSslKeyLogFile = "";
		/// <summary>
		/// Options object used by both APIs. Several configuration keys (excluded CAs, CRL, OCSP,
		/// extended master secret, session reuse, early data) read and write its fields directly.
		/// </summary>
		private SessionStore mSslOptions = new SessionStore();
		private string mTls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
		private string mTls13SupportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192,x25519_mlkem_768,secp256r1_mlkem_768,secp384r1_mlkem_1024,mlkem_512,mlkem_768,mlkem_1024";
		private string mTls13KeyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
		public string SslProviderName = "*";
		private Certificate mSslCertificate = null;
		protected internal Certificate SslClientCertificate = null;
		protected internal Certificate SslServerCertificate = null;
		protected internal int SslProvider = 0;
		private bool mIgnoreUnsupportedTlsVersions = false;
		/// <summary>
		/// Progress of TLS setup. It is 0 after a reset; 1 and 2 are used by reconnect mode 2 in
		/// StartSslIfNeeded; 3 is set once OnSslHandshakeDone or FinishSsl has run, which ends the
		/// wait loop in NegotiateSsl.
		/// </summary>
		protected internal int SslNegotiationStage = 0;
		/// <summary>
		/// 3 means not set (see IsReconnectModeSet). Changes are refused while connecting or
		/// connected.
		/// </summary>
		private int mReconnectMode = 3;
		/// <summary>
		/// Copy of mReconnectMode taken at each connect, with 0 turned into 1. StartSslIfNeeded and
		/// ValidateSslProtocols read this copy, so a change to mReconnectMode takes effect from the
		/// next connect.
		/// </summary>
		protected internal int EffectiveReconnectMode = 3;
		private bool mSslClientMode = true;
		private bool mUseDefaultCredentials = false;
		private bool mReuseSslSession = false;
		/// <summary>
		/// Two copies of one setting, one per security API. GetEnableSslFlag and SetEnableSslFlag
		/// pick a copy by ((CryptoSettings)this).b(), and NegotiateSsl passes the copy for the API
		/// it uses.
		/// </summary>
		private bool mEnableSslExternal = false;
		private bool mEnableSslInternal = true;
		private bool mAcceptAnyServerCert = false;
		private bool mEnableRenegotiation = true;
		/// <summary>
		/// Receives log text through Open and certificate checks through WriteBlock; null skips
		/// those calls.
		/// </summary>
		private IStreamWriter2 mStreamWriter = null;
		private bool mAllowPlatformAes = true;
		private string mCertSubjectName = "";
		protected internal string ResponseText = "";
		/// <summary>
		/// When not null, ReadUntil's result is produced by StringHelper2.GA from the buffered
		/// bytes and this value. When null, the buffer's own J() conversion is used.
		/// </summary>
		private string mReadTerminator = null;
		/// <summary>
		/// Receives connection, data, error and status callbacks through the Notify methods; null
		/// silences them.
		/// </summary>
		private IFieldEmitter2 mEventTarget = null;
		protected internal bool RaiseProxyReadErrors = true;
		private bool mUseNtlmV2 = true;
		private bool mMaskSensitiveData = true;
		/// <summary>
		/// When true, received buffers are used only up to ReceiveChunkSize, which DispatchChunks
		/// updates for each event it raises.
		/// </summary>
		public bool ReduceMemoryAllocation = false;
		public int ReceiveChunkSize = 0;
		protected internal string KerberosKdc = "";
		/// <summary>
		/// Byte count at which a pending ReadUntil completes without waiting for canFlush; 0 turns
		/// this check off.
		/// </summary>
		private int mReadLength = 0;
		/// <summary>
		/// When above 0, received data is raised in pieces of exactly this size through
		/// DispatchChunks.
		/// </summary>
		private int mChunkLength = 0;
		private ByteBuffer2 mChunkBuffer = new ByteBuffer2();
		/// <summary>
		/// Guards DispatchChunks against re-entry when SetChunkLength is called from inside a data
		/// event that it raised.
		/// </summary>
		private bool mDispatching = false;
		private string mHttpErrorEncoding = "UTF-8";
		/// <summary>
		/// Semicolon-separated file list, passed to the internal TLS handler through SetCrlUrl.
		/// </summary>
		private string mCaCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
		private bool mVerifyCertificates = true;
		private bool mIsAsync = false;

		#region Constructors

		// Creates an instance without an existing socket.
		public SecureTcpClient(object eventTarget, object syncRoot) : this(eventTarget, (Socket)null, syncRoot) { }

		// Creates an instance with an existing socket.
		public SecureTcpClient(object eventTarget, Socket client, object syncRoot) : base(syncRoot)
		{
			// Event targets are assigned before the transport exists. AssignEventTarget stores
			// only the interfaces that the target implements.
			AssignEventTarget(eventTarget);

			mReconnectMode = 3;
			mEventQueue = new EventQueue(this);

			// The transport keeps a reference back to this client and the same sync object, and
			// receives the existing socket, which may be null.
			Transport = new TcpSocketClient(this, client, syncRoot);

			// When an existing socket is wrapped, the remote endpoint is read from it, so
			// GetRemoteHost and GetRemotePort work without a Connect.
			if (client != null)
			{
				mRemoteHost = DictionaryHelper.X(client);
				mRemotePort = DictionaryHelper.LY(client);
			}
			// Extended protection is on by default for Windows NT 6.1 and later: 6.0 gives false,
			// while 6.1 and 10.0 give true. ResetState turns it off again.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT &&
				(Environment.OSVersion.Version.Major > 6 || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor > 0)))
			{
				ExtendedProtection = true;
			}
		}
		#endregion Constructors

		#region Private

		// Resets the class to its initial state.
		public virtual void Reset()
		{
			ResetState();
		}

		/// <summary>
		/// Puts the listed fields back to the constructor's values and replaces the firewall
		/// settings, digest state and buffers with new objects. The transport, the event queue and
		/// the event targets are kept. Fields not listed here, such as mSslKeyLogFile,
		/// mSslExtensions, mSslOptions and mMaskSensitiveData, keep their values.
		/// </summary>
		protected internal virtual void ResetState()
		{
			mState = 0;
			mFirewallStage = 0;
			mConnectMode = 0;
			mReadingEnabled = true;
			mLineTerminators = CryptoSettings.a;
			mMaxLineLength = 2048;
			mSingleLineMode = false;
			mRemotePort = 0;
			mRemoteHost = "";
			LocalPort = 0;
			LocalHostName = "";
			HandshakeDone = false;
			mSocks5BoundAddress = "";
			// The SetTimeout override also switches the transport to blocking, since 60 is
			// positive.
			SetTimeout(60);
			Domain = "";
			mAuthenticator = null;
			mNoLmResponseNtlmV1 = true;
			UseSystemSspi = false;
			// Unlike the constructor, this leaves extended protection off on every platform.
			ExtendedProtection = false;
			ReconnectAttempts = 0;
			mKerberosSpn = "";
			Firewall = new ConnectionSettings3();
			mProxyAuthData = CryptoSettings.a;
			mStashedSingleLineMode = false;
			mStashedLineTerminators = CryptoSettings.a;
			mDigest = new DigestAuthenticator2();
			mProxyExceptions = "";
			mInputBuffer = new ByteBuffer2();
			mHeaderBuffer = new ByteBuffer2();
			mContentLength = 0;
			mBytesRead = 0;
			mChunked = false;
			mStatusLine = CryptoSettings.a;
			mFirewallListener = false;
			mSyncStatusEvent = false;
			mDataSink = null;
			CloseStreamAfterTransfer = true;
			mReadReady = true;
			mSendingFile = false;
			mTunnelMode = false;
			mBytesSent = 0;
			mConnectionTimeout = 0;
			ewh = 0;
			ewi = 0L;
			SslCipherStrength = 40;
			SslCertChainFlagsValue = 0;
			CertChainFlags = 0;
			mNegotiatingSsl = false;
			mSessionHandle = null;
			SslEnabledCipherSuites = "*";
			SslEnabledProtocols = 4032;
			SslMaxReceiveSize = 2048;
			mServerCertificate = null;
			mClientCertCallback = null;
			mUserContext = null;
			mTls12SignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
			mTls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
			mAlpn = "";
			mNegotiatedCipherInfo = "";
			mCaCerts = "";
			mServerCaCerts = "";
			mAllowWeakDhKeys = false;
			mLogSslPackets = false;
			mSslDebugEnabled = false;
			mTls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
			mTls13SupportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192,x25519_mlkem_768,secp256r1_mlkem_768,secp384r1_mlkem_1024,mlkem_512,mlkem_768,mlkem_1024";
			mTls13KeyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
			SslProviderName = "*";
			mSslCertificate = null;
			SslClientCertificate = null;
			SslServerCertificate = null;
			SslNegotiationStage = 0;
			mReconnectMode = 3;
			EffectiveReconnectMode = 3;
			mSslClientMode = true;
			mUseDefaultCredentials = false;
			mReuseSslSession = false;
			mEnableSslExternal = false;
			mEnableSslInternal = true;
			mAcceptAnyServerCert = false;
			mEnableRenegotiation = true;
			mAllowPlatformAes = true;
			mCertSubjectName = "";
			ResponseText = "";
			mReadTerminator = null;
			RaiseProxyReadErrors = true;
			mUseNtlmV2 = true;
			KerberosKdc = "";
			mReadLength = 0;
			mChunkLength = 0;
			mChunkBuffer = new ByteBuffer2();
			mHttpErrorEncoding = "UTF-8";
			mCaCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
			mIsAsync = false;
		}

		#endregion Private

		#region Public

		/// <summary>
		/// Forwards the target to the transport as well, after the base class has stored it.
		/// </summary>
		public override void djK(object target)
		{
			base.djK(target);
			if (Transport != null)
				Transport.djK(target);
		}

		/// <summary>
		/// Each interface is checked separately. A target may fill both slots, one, or neither, and
		/// a slot the target does not fill keeps its previous value.
		/// </summary>
		public virtual void AssignEventTarget(object target)
		{
			if (target is IFieldEmitter2)
				mEventTarget = (IFieldEmitter2)target;
			if (target is IStreamWriter2)
				mStreamWriter = (IStreamWriter2)target;
		}

		// Releases the event targets.
		public virtual void ClearEventTarget()
		{
			mEventTarget = null;
			mStreamWriter = null;
		}

		/// <summary>
		/// On an explicit dispose that has not already run (ewb false), the connection is closed
		/// silently and the event queue is dropped. The transport and any IDisposable session
		/// handle are disposed on every call.
		/// </summary>
		public override void Dispose2(bool disposing)
		{
			if (disposing && !ewb)
			{
				try
				{
					ConnectCore(false, false);
				}
				catch (Exception)
				{
				}
				mEventQueue = null;
			}

			if (Transport != null) ((IDisposable)Transport).Dispose();
			if (mSessionHandle is IDisposable) ((IDisposable)mSessionHandle).Dispose();

			base.Dispose2(disposing);
		}

		public void SetIsAsync(bool value)
		{
			mIsAsync = value;
		}

		public void SetReadReady(bool value)
		{
			mReadReady = value;
		}

		public bool GetReadReady()
		{
			return mReadReady;
		}

		public void SetNegotiatedCipherInfo(string value)
		{
			mNegotiatedCipherInfo = value;
		}

		public string GetNegotiatedCipherInfo()
		{
			return mNegotiatedCipherInfo;
		}

		public bool GetLogSslPackets()
		{
			return mLogSslPackets;
		}

		public void SetLogSslPackets(bool value)
		{
			mLogSslPackets = value;
		}

		/// <summary>
		/// mAuthenticator exists only after BuildNtlmResponse has run, so callers use this after a
		/// token has been built, as SendNtlmConnect does.
		/// </summary>
		public string GetAuthenticationInfo()
		{
			return mAuthenticator.GetDebugLog();
		}

		public int GetReceiveChunkSize()
		{
			return ReceiveChunkSize;
		}

		/// <summary>
		/// Gets or sets one named setting. Each branch matches the key with config.U. When
		/// config.k() is true, the branch returns the current value as text; otherwise it reads a
		/// value from config and stores it, and the method returns an empty string. Keys that match
		/// no branch go to the base class.
		/// </summary>
		protected internal override string ApplyConfigSetting(ConfigReader config)
		{
			string retVal = "";
			if (config.U("Domain"))
			{
				if (config.k())
					return Domain;
				Domain = config.m();
			}
			else if (config.U("ShareLocalPort"))
			{
				if (config.k())
					return ((TransportBase)Transport).l() + "";
				Transport.E(config.X());
			}
			else if (config.U("LocalHost"))
			{
				if (config.k())
					return GetLocalHost();
				SetLocalHost(config.J());
			}
			else if (config.U("LocalPort"))
			{
				if (config.k())
					return GetLocalPort() + "";
				SetLocalPort(config.l());
			}
			else if (config.U("FirewallData"))
			{
				if (config.k())
					return StringHelper2.Uz(GetProxyAuthData());
				SetProxyAuthBytes(StringHelper2.aG(config.m()));
			}
			else if (config.U("FirewallListener"))
			{
				if (config.k())
					return GetFirewallListener() + "";
				SetFirewallListener(config.X());
			}
			else if (config.U("SingleLineMode"))
			{
				if (config.k())
					return GetSingleLineMode() + "";
				SetSingleLineMode(config.X());
			}
			else if (config.U("TcpNoDelay"))
			{
				if (config.k())
					return GetTransportNoDelay() + "";
				SetTransportNoDelay(config.X());
			}
			else if (config.U("InBufferSize"))
			{
				if (config.k())
					return GetInBufferSize() + "";
				SetInBufferSize(config.l());
			}
			else if (config.U("OutBufferSize"))
			{
				if (config.k())
					return GetOutBufferSize() + "";
				SetOutBufferSize(config.l());
			}
			else if (config.U("MaxLineLength"))
			{
				if (config.k())
					return GetMaxLineLength() + "";
				SetMaxLineLength(config.l());
			}
			else if (config.U("UseHTTPPolicyFileMethod"))
			{
				if (config.k())
					return GetTransportFlag() + "";
				SetUseHttpPolicyFile(config.X());
			}
			else if (config.U("hf13FireConnectionStatusFromMainThread") || config.U("SynchronizeConnectionStatusEvent"))
			{
				if (config.k())
					return mSyncStatusEvent + "";
				mSyncStatusEvent = config.X();
			}
			else if (config.U("HF12FireFromMasterThread"))
			{
				if (config.k())
					return base.D() + "";
				p(config.X());
			}
			else if (config.U("UseIPv6"))
			{
				// A value of 2 or 3 is taken as an IP version number; anything else is read as a
				// boolean.
				if (config.k())
					return GetUseIPv6Flag() + "";
				if (config.J().Trim().Equals("2") || config.J().Trim().Equals("3"))
					SetIPVersion(config.l());
				else
					SetUseIPv6Flag(config.X());
			}
			else if (config.U("UseIPv6Int"))
			{
				if (config.k())
					return GetIPVersion() + "";
				SetIPVersion(config.l());
			}
			else if (config.U("MaxTransferRate"))
			{
				if (config.k())
					return GetMaxTransferRate() + "";
				SetMaxTransferRate(config.H());
			}
			else if (config.U("RaiseProxyReadErrors"))
			{
				if (config.k())
					return RaiseProxyReadErrors + "";
				RaiseProxyReadErrors = config.X();
			}
			else if (config.U("RecvBufferSize"))
			{
				var ch = Transport;
				if (config.k())
					return ch.GetReceiveBufferLength() + "";
				ch.SetReceiveBufferSize(config.l());
			}
			else if (config.U("IgnoreResetErrors"))
			{
				if (config.k())
					return Transport.q() + "";
				((TransportBase)Transport).Z(config.X());
			}
			else if (config.U("Blocking"))
			{
				if (config.k())
					return Transport.GetBlocking() + "";
				Transport.SetBlocking(config.X());
			}
			else if (config.U("ForceDisconnectOnSSLExpiredContext"))
			{
				if (config.k())
					return IsSslReady() + "";
				SetTransportOption(config.X());
			}
			else if (config.U("CertChainFlags"))
			{
				if (config.k())
					return CertChainFlags + "";
				CertChainFlags = config.l();
			}
			else if (config.U("GracefullyShutDownSSL"))
			{
				if (config.k())
					return Transport.AO() + "";
				Transport.Ur(config.X());
			}
			else if (config.U("SSLAlgorithmList"))
			{
				if (config.k())
					return GetSslEnabledCipherSuites();
				SetSslEnabledCipherSuites(config.m());
			}
			else if (config.U("SSLSecurityFlags"))
			{
				if (config.k())
					return GetSslCertChainFlags() + "";
				SetSslCertChainFlags(config.l());
			}
			else if (config.U("CurrentNTLMUser") && config.k())
			{
				return (mAuthenticator == null) ? "" : mAuthenticator.GetUserName();
			}
			else if (config.U("TLS12SignatureAlgorithms"))
			{
				if (config.k())
					return mTls12SignatureAlgorithms;
				mTls12SignatureAlgorithms = TlsProtocolHandler.ValidateTls12Algorithms(config.J());
			}
			else if (config.U("ALPNExtension"))
			{
				if (config.k())
					return mAlpn;
				mAlpn = config.J();
			}
			else if (config.U("SSLExtensions"))
			{
				if (config.k())
					return StringHelper2.Ux(mSslExtensions) ?? "";
				mSslExtensions = StringHelper2.Us(config.J());
			}
			else if (config.U("AllowWeakDHKeys"))
			{
				if (config.k())
					return mAllowWeakDhKeys + "";
				mAllowWeakDhKeys = config.X();
			}
			else if (config.U("SSLIncludeCertChain"))
			{
				if (config.k())
					return GetEnableSslFlag() + "";
				SetEnableSslFlag(config.X());
			}
			else if (config.U("SSLEnabledCipherSuites"))
			{
				if (config.k())
					return GetSslEnabledCipherSuites();
				SetSslEnabledCipherSuites(config.m());
			}
			else if (config.U("ReuseSSLSession"))
			{
				if (config.k())
					return GetReuseSslSession() + "";
				SetReuseSslSession(config.X());
			}
			else if (config.U("SSLProvider"))
			{
				if (config.k())
					return GetSslProviderDisplayName() ?? "";
				SetSslProviderByName(config.J());
			}
			else if (config.U("SSLCipherStrength"))
			{
				if (config.k())
					return GetSslCipherStrength() + "";
				SetSslCipherStrength(config.l());
			}
			else if (config.U("SSLEnabledProtocols"))
			{
				if (config.k())
					return GetSslEnabledProtocols() + "";
				SetSslEnabledProtocols(config.l());
			}
			else if (config.U("SSLClientMode"))
			{
				if (config.k())
					return GetSslClientMode() + "";
				SetSslClientMode(config.X());
			}
			else if (config.U("SSLKeyLogFile"))
			{
				if (config.k())
					return mSslKeyLogFile;
				mSslKeyLogFile = config.J();
			}
			else if (config.U("UseDefaultCredentials"))
			{
				if (config.k())
					return GetUseDefaultCredentials() + "";
				SetUseDefaultCredentials(config.X());
			}
			else if (config.U("AcceptAnyServerCert"))
			{
				if (config.k())
					return GetAcceptAnyServerCert() + "";
				SetAcceptAnyServerCert(config.X());
			}
			else if (config.U("SSLEnableRenegotiation"))
			{
				if (config.k())
					return GetEnableRenegotiation() + "";
				SetEnableRenegotiation(config.X());
			}
			else if (config.U("ExtendedProtection"))
			{
				if (config.k())
					return ExtendedProtection + "";
				ExtendedProtection = config.X();
			}
			else if (config.U("FirewallAutoDetect"))
			{
				if (Firewall == null)
					Firewall = new ConnectionSettings3();
				if (config.k())
					return Firewall.c() + "";
				Firewall.X(config.X());
			}
			else if (config.U("FirewallType"))
			{
				if (Firewall == null)
					Firewall = new ConnectionSettings3();
				if (config.k())
					return Firewall.G() + "";
				Firewall.J(config.l());
			}
			else if (config.U("FirewallHost"))
			{
				if (Firewall == null)
					Firewall = new ConnectionSettings3();
				if (config.k())
					return Firewall.b();
				Firewall.c(config.J());
			}
			else if (config.U("FirewallPort"))
			{
				if (Firewall == null)
					Firewall = new ConnectionSettings3();
				if (config.k())
					return Firewall.p() + "";
				Firewall.Y(config.l());
			}
			else if (config.U("FirewallUser"))
			{
				if (Firewall == null)
					Firewall = new ConnectionSettings3();
				if (config.k())
					return Firewall.m();
				Firewall.m(config.J());
			}
			else if (config.U("FirewallPassword"))
			{
				if (Firewall == null)
					Firewall = new ConnectionSettings3();
				if (config.k())
					return Firewall.X();
				Firewall.k(config.J());
			}
			else if (config.U("FirewallTunnelDigestAuthURI"))
			{
				if (Firewall == null)
					Firewall = new ConnectionSettings3();
				if (config.k())
					return Firewall.q();
				Firewall.H(config.m());
			}
			else if (config.U("FirewallAuthorization"))
			{
				if (Firewall == null)
					Firewall = new ConnectionSettings3();
				if (config.k())
					return Firewall.J();
				Firewall.S(config.J());
			}
			else if (config.U("FirewallTunnelAuthScheme"))
			{
				if (Firewall == null)
					Firewall = new ConnectionSettings3();
				// The query maps the firewall type back to the public scheme number: type 8 gives
				// 1, types 4 and 5 give themselves, and any other type gives 3.
				if (config.k())
				{
					if (Firewall.G() == 8)
						return 1 + "";
					else if (Firewall.G() == 4)
						return 4 + "";
					else if (Firewall.G() == 5)
						return 5 + "";
					return 3 + "";
				}
				// The set is the reverse mapping: 3 selects type 1 (Basic), 1 selects type 8
				// (Digest), 4 and 5 are kept, and any other number throws error 202. For example,
				// setting 1 stores type 8, and a later query returns 1.
				int val = config.l();
				if (val == 3)
					Firewall.J(1);
				else if (val == 1)
					Firewall.J(8);
				else if (val == 4)
					Firewall.J(4);
				else if (val == 5)
					Firewall.J(5);
				else
					throw new PgpException(202, "Invalid FirewallTunnelAuthScheme value(" + val + ")");
			}
			else if (config.U("FirewallHTTPVersion"))
			{
				if (config.k())
					return mTunnelHttpVersion;
				mTunnelHttpVersion = config.m();
			}
			else if (config.U("CloseStreamAfterTransfer"))
			{
				if (config.k())
					return CloseStreamAfterTransfer + "";
				CloseStreamAfterTransfer = config.X();
			}
			else if (config.U("UseSystemSSPI"))
			{
				if (config.k())
					return UseSystemSspi + "";
				UseSystemSspi = config.X();
			}
			else if (config.U("KerberosSPN"))
			{
				if (config.k())
					return mKerberosSpn;
				mKerberosSpn = config.J();
			}
			else if (config.U("TCPKeepAlive"))
			{
				if (config.k())
					return GetTcpKeepAlive() + "";
				SetTcpKeepAlive(config.X());
			}
			else if (config.U("KeepAliveTime"))
			{
				if (config.k())
					return GetKeepAliveTime() + "";
				SetKeepAliveTime(config.l());
			}
			else if (config.U("KeepAliveInterval"))
			{
				if (config.k())
					return GetKeepAliveInterval() + "";
				SetKeepAliveInterval(config.l());
			}
			else if (config.U("LingerTime"))
			{
				if (config.k())
					return GetLingerTime() + "";
				SetLingerTime(config.l());
			}
			else if (config.U("Linger"))
			{
				if (config.k())
					return GetLingerFlag() + "";
				SetTransportFlag(config.X());
			}
			else if (config.U("NoLMResponseNTLMv1"))
			{
				if (config.k())
					return mNoLmResponseNtlmV1 + "";
				mNoLmResponseNtlmV1 = config.X();
			}
			else if (config.U("UseNTLMV2"))
			{
				if (config.k())
					return GetUseNtlmV2() + "";
				SetUseNtlmV2(config.X());
			}
			else if (config.U("KerberosKDC"))
			{
				if (config.k())
					return KerberosKdc;
				KerberosKdc = config.J();
			}
			else if ((config.U("KerberosLog") || config.U("NegotiateLog")) && config.k())
			{
				if (mAuthenticator != null)
					return mAuthenticator.GetDebugLog();
			}
			else if (config.U("HTTPErrorEncoding"))
			{
				if (config.k())
					return mHttpErrorEncoding;
				mHttpErrorEncoding = config.J();
			}
			else if (config.U("ConnectionTimeout"))
			{
				if (config.k())
					return mConnectionTimeout + "";
				mConnectionTimeout = config.l();
			}
			else if (config.U("CACertFilePaths"))
			{
				if (config.k())
					return mCaCertFilePaths ?? "";
				mCaCertFilePaths = config.m();
			}
			else if (config.U("TLS13SignatureAlgorithms"))
			{
				if (config.k())
					return mTls13SignatureAlgorithms;
				mTls13SignatureAlgorithms = TlsProtocolHandler.ValidateTls13Algorithms(config.J());
			}
			else if (config.U("TLS13KeyShareGroups"))
			{
				if (config.k())
					return mTls13KeyShareGroups;
				mTls13KeyShareGroups = TlsProtocolHandler.ValidateSupportedGroups(config.J(), true);
			}
			else if (config.U("TLS13SupportedGroups"))
			{
				if (config.k())
					return mTls13SupportedGroups;
				mTls13SupportedGroups = TlsProtocolHandler.ValidateSupportedGroups(config.J(), true);
			}
			else if (config.U("TLS12SupportedGroups"))
			{
				if (config.k())
					return mTls12SupportedGroups;
				mTls12SupportedGroups = TlsProtocolHandler.ValidateSupportedGroups(config.J(), false);
			}
			else if (config.U("LogSSLPackets"))
			{
				if (config.k())
					return mLogSslPackets + "";
				mLogSslPackets = config.X();
			}
			else if (config.U("SSLDebugEnabled"))
			{
				if (config.k())
					return mSslDebugEnabled + "";
				mSslDebugEnabled = config.X();
			}
			else if (config.U("ProxyExceptionsList"))
			{
				if (config.k())
					return GetProxyExceptionsList();
				SetProxyExceptionsList(config.m());
			}
			else if (config.U("MaskSensitiveData") || config.U("MaskSensitive"))
			{
				if (config.k())
					return GetMaskSensitiveData() + "";
				SetMaskSensitiveData(config.X());
			}
			else if (config.U("AllowPlatformAES"))
			{
				if (config.k())
					return mAllowPlatformAes + "";
				mAllowPlatformAes = config.X();
			}
			else if (config.U("ReduceMemoryAllocation"))
			{
				if (config.k())
					return ReduceMemoryAllocation + "";
				ReduceMemoryAllocation = config.X();
			}
			else if (config.U("CACerts") || config.U("SSLCACerts"))
			{
				if (config.k())
					return mCaCerts;
				mCaCerts = config.m();
			}
			else if (config.U("SSLServerCACerts") || config.U("SSLClientCACerts"))
			{
				if (config.k())
					return mServerCaCerts;
				mServerCaCerts = config.m();
			}
			else if (config.U("SSLExcludedCACerts"))
			{
				if (config.k())
					return mSslOptions.D;
				mSslOptions.D = config.m();
			}
			else if (config.U("CheckCRL") || config.U("SSLCheckCRL"))
			{
				if (config.k())
					return mSslOptions.E + "";
				mSslOptions.E = config.l();
			}
			else if (config.U("CheckOCSP") || config.U("SSLCheckOCSP"))
			{
				if (config.k())
					return mSslOptions.T + "";
				mSslOptions.T = config.l();
			}
			else if (config.U("RemoteHostIP") && config.k())
			{
				return GetRemoteHostIp();
			}
			else if (config.k() && IsNegotiatedInfoKey(config))
			{
				Hashtable secStatus = GetSecurityStatus();
				if (secStatus == null)
					return "";
				if (config.U("SSLNegotiatedCipherEncAlg") && secStatus.ContainsKey("SSLNegotiatedCipher"))
					return (string)DictionaryHelper.Y(secStatus, "SSLNegotiatedCipher");
				if (!secStatus.ContainsKey(config.Y()))
					return "";
				return (string)DictionaryHelper.Y(secStatus, config.Y());
			}
			else if (config.U("IgnoreUnsupportedTLSVersions"))
			{
				if (config.k())
					return mIgnoreUnsupportedTlsVersions + "";
				mIgnoreUnsupportedTlsVersions = config.X();
			}
			else if (config.U("SSLUseExtendedMasterSecret"))
			{
				if (config.k())
					return mSslOptions.h + "";
				mSslOptions.h = config.X();
			}
			else if (config.U("SSLRequireReuseSSLSession"))
			{
				if (config.k())
					return mSslOptions.Y + "";
				mSslOptions.Y = config.X();
			}
			else if (config.U("MaxEarlyDataSize"))
			{
				if (config.k())
					return mSslOptions.q + "";
				mSslOptions.q = config.l();
			}
			else if (config.U("ConnectFromSecurePort"))
			{
				if (config.k())
					return Transport.A() + "";
				Transport.S(config.X());
			}
			else
			{
				return base.ApplyConfigSetting(config);
			}
			return retVal;
		}

		/// <summary>
		/// True for the seven read-only keys served from the negotiated security table.
		/// </summary>
		private bool IsNegotiatedInfoKey(ConfigReader config)
		{
			return config.U("SSLNegotiatedVersion")
				|| config.U("SSLNegotiatedCipher")
				|| config.U("SSLNegotiatedCipherEncAlg")
				|| config.U("SSLNegotiatedCipherSuite")
				|| config.U("SSLNegotiatedKeySize")
				|| config.U("SSLNegotiatedKeyExchange")
				|| config.U("SSLNegotiatedKeyExchangeSize");
		}

		/// <summary>
		/// Null when there is no transport; ApplyConfigSetting turns that into an empty answer.
		/// </summary>
		private Hashtable GetSecurityStatus()
		{
			Hashtable ret;
			if (Transport != null)
				ret = ((TransportBase)Transport).c();
			else
				ret = null;
			return ret;
		}

		internal void SetTransportReady(bool enable)
		{
			Transport.SetBlocking(enable);
		}

		internal bool GetTransportBlocking()
		{
			return Transport.GetBlocking();
		}

		internal bool IsSslReady()
		{
			return Transport.AS();
		}

		internal void SetTransportOption(bool value)
		{
			Transport.Uj(value);
		}

		/// <summary>
		/// Ignored when there is no transport.
		/// </summary>
		internal void SetTransportSizes(int pollTimeout, int retryDelay)
		{
			if (Transport != null)
			{
				Transport.writePollTimeout = pollTimeout;
				Transport.writeRetryDelay = retryDelay;
			}
		}

		public virtual void SetConnectTimeout(int value)
		{
			mConnectionTimeout = value;
		}

		public virtual int GetConnectTimeout()
		{
			return mConnectionTimeout;
		}

		public object GetUserContext()
		{
			return mUserContext;
		}

		public void SetUserContext(object value)
		{
			mUserContext = value;
		}

		public string GetTls12SignatureAlgorithms()
		{
			return mTls12SignatureAlgorithms;
		}

		public void SetTls12SignatureAlgorithms(string value)
		{
			mTls12SignatureAlgorithms = value;
		}

		public string GetTls12SupportedGroups()
		{
			return mTls12SupportedGroups;
		}

		public void SetTls12SupportedGroups(string value)
		{
			mTls12SupportedGroups = value;
		}

		public string GetTls13SignatureAlgorithms()
		{
			return mTls13SignatureAlgorithms;
		}

		public void SetTls13SignatureAlgorithms(string value)
		{
			mTls13SignatureAlgorithms = value;
		}

		public string GetTls13KeyShareGroups()
		{
			return mTls13KeyShareGroups;
		}

		public void SetTls13KeyShareGroups(string value)
		{
			mTls13KeyShareGroups = value;
		}

		public string GetTls13SupportedGroups()
		{
			return mTls13SupportedGroups;
		}

		public void SetTls13SupportedGroups(string value)
		{
			mTls13SupportedGroups = value;
		}

		public string GetServerCaCerts()
		{
			return mServerCaCerts;
		}

		public void SetServerCaCerts(string value)
		{
			mServerCaCerts = value;
		}

		public string GetCaCerts()
		{
			return mCaCerts;
		}

		public void SetCaCerts(string value)
		{
			mCaCerts = value;
		}

		public string GetAlpnExtension()
		{
			return mAlpn;
		}

		public void SetAlpnExtension(string value)
		{
			mAlpn = value;
		}

		public bool GetAllowWeakDhKeys()
		{
			return mAllowWeakDhKeys;
		}

		public void SetAllowWeakDhKeys(bool value)
		{
			mAllowWeakDhKeys = value;
		}

		public int GetSslMaxReceiveSize()
		{
			return SslMaxReceiveSize;
		}

		public void SetSslMaxReceiveSize(int value)
		{
			SslMaxReceiveSize = value;
		}

		public void SetUseNtlmV2(bool value)
		{
			mUseNtlmV2 = value;
		}

		public bool GetUseNtlmV2()
		{
			return mUseNtlmV2;
		}

		public void SetUseIPv6Flag(bool value)
		{
			Transport.SetUseIPv6(value);
		}

		public bool GetUseIPv6Flag()
		{
			return Transport.GetUseIPv6();
		}

		public int GetIPVersion()
		{
			return Transport.GetIPVersion();
		}

		public void SetIPVersion(int value)
		{
			Transport.SetIPVersion(value);
		}

		public string GetHttpErrorEncoding()
		{
			return mHttpErrorEncoding;
		}

		public void SetMaskSensitiveData(bool value)
		{
			mMaskSensitiveData = value;
		}

		public virtual bool GetMaskSensitiveData()
		{
			return mMaskSensitiveData;
		}

		public string GetSslKeyLogFile()
		{
			return mSslKeyLogFile;
		}

		public void SetSslKeyLogFile(string value)
		{
			mSslKeyLogFile = value;
		}

		public SessionStore GetSslOptions()
		{
			return mSslOptions;
		}

		public void SetSslOptions(SessionStore value)
		{
			mSslOptions = value;
		}

		#region Connection Handling

		/// <summary>
		/// After the base work, queued events are drained here only when base.E is null; otherwise
		/// WaitWithTimeout and WaitForPendingData drain them.
		/// </summary>
		internal override void ProcessPendingEvents()
		{
			base.ProcessPendingEvents();

			if (base.E == null)
				mEventQueue.b();
		}

		/// <summary>
		/// Waits through the base class, then closes a connection whose time has run out. The
		/// finally block services the transport and the event queue when DictionaryHelper.I()
		/// matches base.E, even if the wait threw.
		/// </summary>
		internal override void WaitWithTimeout(int timeout)
		{
			try
			{
				base.WaitWithTimeout(timeout);
				if (ewh > 0 && ewi > 0L && IsConnectedInternal())
				{
					// The remaining time is ewi + ewh * ewg minus ArrayUtil.t(). With ewi 1000,
					// ewh 5 and ewg 1000 that is 6000 minus the clock, so at 6500 it is -500 and
					// the connection is closed.
					long remaining = ewi + ewh * ewg - ArrayUtil.t();
					if (remaining <= 0L)
						ConnectCore(false, false);	// Reset the connection.
				}
			}
			finally
			{
				if ((object)DictionaryHelper.I() == (object)base.E)
				{
					lock (base.x)
					{
						((TransportBase)Transport).k();
					}
					mEventQueue.b();
					((CryptoSettings)this).D();
				}
			}
		}

		/// <summary>
		/// Loops while connected, or while Firewall.O() is true, with a budget of ay() * ewg
		/// counted down by 20 per pass; ay() 3 and ewg 1000 allow 150 passes. Each pass calls
		/// DictionaryHelper.c with the lock object and 20. When DictionaryHelper.I() matches
		/// base.E, it also services the transport and drains queued events.
		/// </summary>
		protected internal void WaitForPendingData()
		{
			int timeoutTicksLeft = ay() * ewg;

			while (timeoutTicksLeft > 0 && (IsConnected() || (Firewall != null && Firewall.O())))
			{
				lock (base.x)
				{
					DictionaryHelper.c(base.x, 20);
				}
				timeoutTicksLeft -= 20;
				if ((object)DictionaryHelper.I() == (object)base.E)
				{
					lock (base.x)
					{
						((TransportBase)Transport).k();
					}
					mEventQueue.b();
				}
			}
		}
		#endregion

		public bool GetCloseStreamAfterTransfer()
		{
			return CloseStreamAfterTransfer;
		}

		public void SetCloseStreamAfterTransfer(bool value)
		{
			CloseStreamAfterTransfer = value;
		}

		public bool GetSingleLineMode()
		{
			return mSingleLineMode;
		}

		/// <summary>
		/// Turning the mode on while mReadReady is true also disables reading. The transport gets
		/// the value only in state 2; otherwise RestoreLineSettings applies it when the connection
		/// completes.
		/// </summary>
		public void SetSingleLineMode(bool value)
		{
			lock (base.x)
			{
				mSingleLineMode = value;
				if (value && mReadReady)
					SetReadingEnabled(false);
				if (mState == 2)
					((TransportBase)Transport).A(value);
			}
		}

		public void SetFirewallListener(bool value)
		{
			lock (base.x)
			{
				// Listener mode decides between a SOCKS5 CONNECT and a BIND, so it can change only
				// while disconnected or closing.
				if (mState == 0 || mState == 3)
					mFirewallListener = value;
				else
					throw new PgpException(211, "Action impossible in control's present state.");
			}
		}

		public bool GetFirewallListener()
		{
			return mFirewallListener;
		}

		public void SetProxyExceptionsList(string value)
		{
			mProxyExceptions = value;
		}

		public string GetProxyExceptionsList()
		{
			return mProxyExceptions;
		}

		public virtual string GetKerberosSpn()
		{
			return mKerberosSpn;
		}

		public virtual void SetKerberosSpn(string value)
		{
			mKerberosSpn = value;
		}

		public bool GetEnableSslFlag()
		{
			return ((CryptoSettings)this).b() ? mEnableSslInternal : mEnableSslExternal;
		}

		public void SetEnableSslFlag(bool value)
		{
			if (((CryptoSettings)this).b())
				mEnableSslInternal = value;
			else
				mEnableSslExternal = value;
		}

		/// <summary>
		/// Copies both per-API copies, so the other client's setting carries over whichever API
		/// this client later uses.
		/// </summary>
		public void CopySslFlagsFrom(SecureTcpClient other)
		{
			mEnableSslExternal = other.mEnableSslExternal;
			mEnableSslInternal = other.mEnableSslInternal;
		}

		public bool GetReuseSslSession()
		{
			return mReuseSslSession;
		}

		public void SetReuseSslSession(bool value)
		{
			mReuseSslSession = value;
		}

		public virtual void SetReconnectMode(int value)
		{
			lock (base.x)
			{
				// Refused in states 1 and 2. OnReconnectModeChanged runs only when the value
				// actually changes.
				if (mState == 1 || mState == 2)
					throw new PgpException(212, "Action impossible while connected.");
				if (value != mReconnectMode)
				{
					mReconnectMode = value;
					OnReconnectModeChanged();
				}
			}
		}

		public virtual int GetReconnectMode()
		{
			return mReconnectMode;
		}

		public bool IsReconnectModeSet()
		{
			return mReconnectMode != 3;
		}

		public void SetReconnectEnabled(bool value)
		{
			// Enabling stores ReconnectAttempts as the mode, and disabling stores 3. Nothing
			// happens when the current set or unset status already matches. If ReconnectAttempts
			// is itself 3, enabling leaves the mode unset.
			if (IsReconnectModeSet() != value)
				SetReconnectMode(value ? ReconnectAttempts : 3);
		}

		internal virtual void UpdateEffectiveReconnectMode()
		{
			// 0 becomes 1; other values are copied, so 2 stays 2 and 3 stays 3.
			EffectiveReconnectMode = mReconnectMode == 0 ? 1 : mReconnectMode;
		}

		#region SSL

		public bool GetSslClientMode()
		{
			return mSslClientMode;
		}

		public void SetSslClientMode(bool value)
		{
			mSslClientMode = value;
		}

		public bool GetEnableRenegotiation()
		{
			return mEnableRenegotiation;
		}

		public void SetEnableRenegotiation(bool value)
		{
			mEnableRenegotiation = value;
		}

		public void SetAllowPlatformAes(bool value)
		{
			mAllowPlatformAes = value;
		}

		public bool GetAllowPlatformAes()
		{
			return mAllowPlatformAes;
		}

		public bool GetUseDefaultCredentials()
		{
			return mUseDefaultCredentials;
		}

		public void SetUseDefaultCredentials(bool value)
		{
			mUseDefaultCredentials = value;
		}

		public void StartSsl()
		{
			StartSslDefault();
		}

		/// <summary>
		/// Resets the transport through Ay and returns the SSL stage to 0, so the next handshake
		/// starts from the beginning.
		/// </summary>
		internal void ResetSslNegotiation()
		{
			Transport.Ay();
			SslNegotiationStage = 0;
		}

		internal void StartSslDefault()
		{
			// Uses ewf as the timeout when base.e is nonzero, otherwise a fixed 20.
			StartSslInternal(base.e != 0L ? ewf : 20);
		}

		internal void StartSslInternal(int timeout)
		{
			// StartSSL needs an open connection. A failed negotiation closes the connection,
			// ignoring errors from the close, and rethrows the negotiation error.
			lock (base.x)
			{
				if (!IsConnected())
					throw new PgpException(211, "StartSSL can only be invoked while the control is connected.");
				try
				{
					NegotiateSsl(timeout);
				}
				catch (PgpException)
				{
					try
					{
						ConnectCore(false, false);
					}
					catch (PgpException) { }
					throw;
				}
			}
		}

		public virtual void SetSslCertificate(Certificate value)
		{
			mSslCertificate = value;
		}

		public virtual Certificate GetSslCertificate()
		{
			return mSslCertificate;
		}

		public Certificate GetCurrentCertificate()
		{
			return mSslCertificate;
		}

		public virtual Certificate GetSslServerCertificate()
		{
			return SslServerCertificate;
		}

		public int GetSslProvider()
		{
			return SslProvider;
		}

		public void SetSslProvider(int value)
		{
			// Setting the current value returns before any check.
			if (value == SslProvider)
				return;
			// Provider 1 needs CryptoSettings.y, the static flag that SetSslProviderByName clears
			// for the name Internal.
			if (!CryptoSettings.y && value == 1)
				throw new PgpException(202, "The value set for SSLProvider is not compatible with the value set for UseInternalSecurityAPI");
			if (value < 0 || value > 2)
				throw new PgpException(202, "Invalid value for SSLProvider");
			SslProvider = value;
			// Bit 8 of ewc follows provider 2: it is set for 2 and cleared for 0 and 1 (and with
			// -9, which is ~8). Provider 1 also clears bit 1 (and with -2, which is ~1).
			if (value == 2)
				ewc |= 8;
			else
				ewc &= -9;
			if (value == 1)
				ewc &= -2;
		}

		public virtual void SetSslClientCertificate(Certificate value)
		{
			// Null clears the certificate without checks. Otherwise the certificate must hold a
			// private key and must not be a PKCS11 certificate. It must also have an X509
			// certificate, accepted when kW() is true or kM() is a nonzero handle.
			if (value != null)
			{
				if (!value.jB())
					throw new PgpException(223, "SSLCert must have a private key.");
				if (value.ku())
					throw new PgpException(702, "PKCS11 certificates are not yet supported for this operation.");
				if (!value.kW() && value.kM() == IntPtr.Zero)
					throw new PgpException(281, "SSLCert must have an X509 certificate.");
			}
			// Stored in SslServerCertificate, the field that NegotiateSsl passes to
			// session.WriteValue.
			SslServerCertificate = value;
		}

		public void SetSslProviderName(string value)
		{
			lock (base.x)
			{
				SslProviderName = StringHelper2.H(value);
			}
		}

		public string GetSslProviderName()
		{
			// The wildcard default reports a fixed platform provider name.
			if (SslProviderName.Equals("*"))
				return "Microsoft Unified Security Protocol Provider";
			return SslProviderName;
		}

		public void SetSslProviderByName(string value)
		{
			// Internal clears the static CryptoSettings.y, which affects every instance.
			// InternalThisInstance calls m(true) instead. Any other name sets CryptoSettings.y and
			// stores the name as the provider.
			lock (base.x)
			{
				if (StringHelper2.GM(value, "Internal"))
				{
					CryptoSettings.y = false;
					return;
				}
				if (StringHelper2.GM(value, "InternalThisInstance"))
				{
					m(true);
					return;
				}
				CryptoSettings.y = true;
				SetSslProviderName(value);
			}
		}

		public string GetSslProviderDisplayName()
		{
			return ((CryptoSettings)this).b() ? "Internal" : GetSslProviderName();
		}

		public void SetAcceptAnyServerCert(bool value)
		{
			mAcceptAnyServerCert = value;
		}

		public bool GetAcceptAnyServerCert()
		{
			return mAcceptAnyServerCert;
		}

		public virtual void OnSslStatusChanged(bool value)
		{
		}

		public virtual bool IsAuthenticated()
		{
			return false;
		}

		public virtual Certificate GetServerCertificate()
		{
			return mServerCertificate;
		}

		public void SetSslCipherStrength(int value)
		{
			SslCipherStrength = value;
		}

		public int GetSslCipherStrength()
		{
			return SslCipherStrength;
		}

		public string GetSslEnabledCipherSuites()
		{
			// With the internal API and CryptoSettings.evv set, the stored list is returned
			// through KeyDeriver.J rather than as stored.
			return ((CryptoSettings)this).b() && CryptoSettings.evv ? KeyDeriver.J(SslEnabledCipherSuites) : SslEnabledCipherSuites;
		}

		public void SetSslEnabledCipherSuites(string value)
		{
			SslEnabledCipherSuites = value;
		}

		public void SetSslEnabledProtocols(int value)
		{
			// Bit 2 of ewc records that both 12288 bits are requested while CheckWindowsTls13
			// reports TLS 1.3 as unavailable. ValidateSslProvider raises an error from that bit
			// for provider 1. Any other combination clears the bit.
			if ((value & 12288) == 12288 && !IsTls13Available())
				ewc |= 2;
			else
				ewc &= -3;
			SslEnabledProtocols = value;
		}

		public int GetSslEnabledProtocols()
		{
			return SslEnabledProtocols;
		}

		public void SetSslCertChainFlags(int value)
		{
			SslCertChainFlagsValue = value;
		}

		public int GetSslCertChainFlags()
		{
			return SslCertChainFlagsValue;
		}

		public static bool IsCfAvailable()
		{
			// Any exception from the CFLib call counts as not available.
			try
			{
				return nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static void GetMacProxy(string url, ref string host, ref int port)
		{
			// Exceptions are swallowed, leaving host and port as the caller set them; DetectProxy
			// reads that as no proxy found.
			try
			{
				nsoftware.Sys.Internal.Public.CFLib.GetMacProxy(url, ref host, ref port);
			}
			catch (Exception)
			{
			}
		}

		public static bool TryGetCipherSuiteId(string name, ref uint id)
		{
			return NativeCertApi.t(name, ref id);
		}

		public SessionCache GetClientCertCallback()
		{
			return mClientCertCallback;
		}

		public void SetClientCertCallback(SessionCache value)
		{
			mClientCertCallback = value;
		}
		#endregion SSL

		#region Firewall standard methods

		public virtual void AttachSocket(Socket socket)
		{
			// Allowed only when fully disconnected; unlike the endpoint setters, this also refuses
			// state 3.
			lock (base.x)
			{
				if (mState != 0)
					throw new PgpException(211, "Action impossible in control's present state.");
				Transport.U(socket);
			}
		}

		public virtual void Connect()
		{
			ConnectTo(GetRemoteHost(), GetRemotePort());
		}

		public virtual void ConnectTo(string host, int port)
		{
			// Both setters throw if a connection is in progress, before any connect starts.
			SetRemoteHost(host);
			SetRemotePort(port);
			SetConnectionState(true);
		}

		public virtual void Disconnect()
		{
			LogEvent(1, "Disconnecting TCP client", "Info");
			SetConnectionState(false);
		}

		public string ReadLine()
		{
			// Needs state 2. ResetNegotiation runs first, and queued events are processed
			// afterwards when ewj is set, even if the read throws.
			lock (base.x)
			{
				if (mState != 2)
					throw new PgpException(1117, "Action impossible while not connected.");
				ResetNegotiation();
				try
				{
					return ReadResponse();
				}
				finally
				{
					if (ewj)
						ProcessPendingEvents();
				}
			}
		}

		internal string ReadResponse()
		{
			return ReadUntilLength(0);
		}

		internal string ReadUntilLength(int length)
		{
			return ReadUntil(length, null);
		}

		internal string ReadUntil(int length, string terminator)
		{
			if (mState != 2)
				throw new PgpException(1117, "Action impossible while not connected.");
			mReadLength = length;
			mReadTerminator = terminator;
			ResponseText = null;
			mInputBuffer.l();
			mInputBuffer.W(Ascii.q());
			// ProcessIncomingData turns reading off again when it completes the read.
			SetReadingEnabled(true);
			while (ResponseText == null)
			{
				if (!IsConnected())
					throw base.Q == null ? new PgpException(32000, "Connection closed.") : base.Q;
				@as();
			}
			// Cleared after the read, so later data goes to the data sink and to events instead.
			mReadLength = 0;
			mReadTerminator = null;
			return ResponseText;
		}

		public virtual void SendBytes(byte[] data)
		{
			SendIfNotEmpty(data);
		}

		public virtual void SendData(byte[] data)
		{
			SendIfNotEmpty(data);
		}

		public virtual void SendRange(byte[] buffer, int index, int count)
		{
			SendAll(buffer, index, count);
		}

		public virtual void SendText(string s)
		{
			// The text is encoded by StringHelper2.Gf with an(); an empty result is not sent.
			SendIfNotEmpty(StringHelper2.Gf(s, an()));
		}

		public void SendLine(string s)
		{
			// Appends CRLF and encodes the line as ASCII.
			SendIfNotEmpty(Ascii.E(s + "\r\n"));
		}

		public virtual ConnectionSettings3 GetFirewall()
		{
			return Firewall;
		}

		public virtual void SetFirewall(ConnectionSettings3 value)
		{
			lock (base.x)
			{
				// Allowed only while disconnected or closing. A clone is stored when Clone
				// succeeds, otherwise the caller's own object, and R(false) is then called on
				// whichever object is stored. Null removes the proxy settings.
				if (mState == 0 || mState == 3)
				{
					if (value != null)
					{
						try
						{
							Firewall = (ConnectionSettings3)value.Clone();
						}
						catch (Exception)
						{
							Firewall = value;
						}
						Firewall.R(false);
					}
					else
					{
						Firewall = null;
					}
				}
				else
				{
					throw new PgpException(211, "Action impossible in control's present state.");
				}
			}
		}

		public byte[] GetProxyAuthData()
		{
			return mProxyAuthData;
		}

		public void SetProxyAuthData(byte[] value, int offset, int length)
		{
			lock (base.x)
			{
				if (mState == 0 || mState == 3)
				{
					// Null clears the data. Otherwise exactly length bytes starting at offset are
					// copied into a new array.
					if (value == null)
					{
						mProxyAuthData = CryptoSettings.a;
					}
					else
					{
						mProxyAuthData = new byte[length];
						ArrayUtil.U(value, offset, mProxyAuthData, 0, length);
					}
				}
				else
				{
					throw new PgpException(211, "Action impossible in control's present state.");
				}
			}
		}

		public void SetProxyAuthBytes(byte[] value)
		{
			// Null becomes a zero length, which SetProxyAuthData handles by clearing the data.
			SetProxyAuthData(value, 0, value == null ? 0 : value.Length);
		}

		public virtual void SetLocalHost(string value)
		{
			string msg;
			lock (base.x)
			{
				if (mState == 0 || mState == 3)
				{
					LocalHostName = value;
					Transport.SetLocalHost(StringHelper2.H(value));
				}
				else
				{
					msg = "Cannot change the LocalHost at this time. A connection is in progress.";
					throw new PgpException(107, msg);
				}
			}
		}

		public virtual string GetLocalHost()
		{
			lock (base.x)
			{
				// While connected, a non-empty LocalHostName, such as the address learned from a
				// SOCKS5 BIND reply, takes precedence over the transport's value.
				return (mState == 2 && LocalHostName.Length > 0) ? LocalHostName : Transport.GetLocalHost();
			}
		}

		public virtual void SetLocalPort(int value)
		{
			string msg;
			lock (base.x)
			{
				if (mState == 0 || mState == 3)
				{
					Transport.SetLocalPort(value);
				}
				else
				{
					msg = "Cannot change the LocalPort at this time. A connection is in progress.";
					throw new PgpException(106, msg);
				}
			}
		}

		public virtual int GetLocalPort()
		{
			lock (base.x)
			{
				// While connected, a nonzero LocalPort, such as the port from a SOCKS5 BIND reply,
				// takes precedence over the transport's value.
				return (mState == 2 && LocalPort != 0) ? LocalPort : Transport.GetLocalPort();
			}
		}

		public virtual void SetRemoteHost(string value)
		{
			string msg;
			lock (base.x)
			{
				if (mState == 0 || mState == 3)
				{
					mRemoteHost = StringHelper2.H(value);
				}
				else
				{
					msg = "Cannot change the RemoteHost at this time. A connection is in progress.";
					throw new PgpException(101, msg);
				}
			}
		}

		public virtual string GetRemoteHost()
		{
			return mRemoteHost;
		}

		public string GetRemoteHostIp()
		{
			// Returns the transport's remote host, which is the proxy's endpoint while a firewall
			// is active. Errors and a missing transport give an empty string.
			try
			{
				if (Transport != null)
					return Transport.GetRemoteHost();
			}
			catch (Exception) { }
			return "";
		}

		public void SetCertificateSubjectName(string value)
		{
			// Null is stored as empty, which NegotiateSsl treats as unset and replaces with the
			// remote host.
			if (value == null)
				value = "";
			mCertSubjectName = value;
		}

		public void SetRemotePort(int value)
		{
			string msg;
			lock (base.x)
			{
				if (mState == 0 || mState == 3)
				{
					mRemotePort = value;
				}
				else
				{
					msg = "Cannot change the RemotePort at this time. A connection is in progress.";
					throw new PgpException(100, msg);
				}
			}
		}

		public virtual int GetRemotePort()
		{
			return mRemotePort;
		}

		internal override void ResetNegotiation()
		{
			base.ResetNegotiation();
			SslNegotiationStage = 0;
		}

		public virtual void SetConnectionState(bool value)
		{
			lock (base.x)
			{
				// A timeout applies when ewf is positive, or when connecting with
				// mConnectionTimeout set; for example, ewf 0 and mConnectionTimeout 30 on a
				// connect give true. mustResetTimeout is true only when base.e is still 0, and
				// base.e is then set back to 0 afterwards.
				bool useTimeout = ewf > 0 || (value && mConnectionTimeout > 0);
				bool mustResetTimeout = useTimeout && base.e == 0L;

				if (value)
				{
					// A second connect while connecting or connected throws rather than restarting
					// the connection.
					if (mState == 1)
						throw new PgpException(1105, "Already connecting. If you want to reconnect, close the current connection first.");
					if (mState == 2)
						throw new PgpException(104, "Already connected. If you want to reconnect, close the current connection first.");

					if (mustResetTimeout)
						ResetNegotiation();
					else
						SslNegotiationStage = 0;
				}

				try
				{
					ConnectCore(value, useTimeout);
				}
				finally
				{
					if (mustResetTimeout)
					{
						base.e = 0L;
						if (ewj)
							ProcessPendingEvents();
					}
				}
			}
		}

		internal virtual void ConnectCore(bool enable, bool useTimeout)
		{
			// Connects when enable is true and disconnects otherwise. ewf and base.e are saved
			// because mConnectionTimeout temporarily replaces ewf for a timed connect. The finally
			// block restores ewf, and restores base.e only when base.t is true.
			int savedTimeout = ewf;
			long savedTimer = base.e;
			bool setTimeout = false;

			if (enable && useTimeout)
			{
				if (mConnectionTimeout > 0)
				{
					ewf = mConnectionTimeout;
					setTimeout = true;
				}
				if (ewf > 0)
					ResetNegotiation();
			}
			else if (!enable && useTimeout && ewf > 0)
			{
				// A timed disconnect with ewf set calls O() first.
				O();
			}

			try
			{
				if (enable)
				{
					// The effective mode is fixed here for this connection, and the protocol
					// checks run before anything is sent.
					UpdateEffectiveReconnectMode();
					ValidateSslProtocols();
					// Proxy auto-detection runs only when not connected, Firewall.c() is true and
					// Firewall.I() is false. When ProxyDetector.S reports true for the target, the
					// firewall type becomes 0, which IsFirewallActive treats as no proxy.
					// Otherwise DetectProxy looks for a proxy.
					if (!IsConnected() && Firewall != null && Firewall.c() && !Firewall.I())
					{
						if (!ProxyDetector.S(mRemoteHost, mRemotePort, null))
							DetectProxy();
						else
							Firewall.J(0);
					}
					// A target on the exceptions list passes false to Firewall.D; any other target
					// passes true.
					bool bypassProxy = ProxyDetector.U(GetProxyExceptionsList(), mRemoteHost, mRemotePort, null);
					if (Firewall != null)
						Firewall.D(!bypassProxy);

					// With a proxy, the transport dials the proxy's host and port; the real target
					// goes into the CONNECT or SOCKS request later.
					if (IsFirewallActive())
					{
						Transport.SetRemoteHost(Firewall.b());
						Transport.SetRemotePort(Firewall.p());
					}
					else
					{
						Transport.SetRemoteHost(mRemoteHost);
						Transport.SetRemotePort(mRemotePort);
					}
					mNegotiatedCipherInfo = "";
					// State 1, a fresh handshake stage and an empty input buffer are set before
					// the transport starts, since its callbacks read them.
					mState = 1;
					mFirewallStage = 0;
					mInputBuffer.l();
					djC(null);
					Transport.D(true);
				}
				else
				{
					// Disconnecting while already disconnected only resets the transport and
					// returns, skipping the wait.
					if (mState == 0)
					{
						Transport.k(false, false);
						return;
					}
					mState = 3;
				}

				// Mode 1 (timed) blocks below until the state leaves its starting value; mode 2
				// returns and lets the callbacks finish the work.
				mConnectMode = useTimeout ? 1 : 2;
				int initialStatus = mState;
				try
				{
					Transport.k(enable, useTimeout);
				}
				catch (PgpException)
				{
					// A failed start leaves the client disconnected, unless the state of a connect
					// attempt has meanwhile become closing.
					if (!enable || mState != 3)
						mState = 0;
					throw;
				}

				if (mConnectMode == 1)
				{
					// Loops while the state is unchanged or TLS negotiation is still running. On
					// an error, the client is marked disconnected and the transport closed.
					// OnDisconnected is raised only if the connection had been established, and
					// the error is rethrown.
					while (initialStatus == mState || mNegotiatingSsl)
					{
						try
						{
							@as();
						}
						catch (PgpException ex)
						{
							bool wasConnected = mState == 2;
							mState = 0;
							Transport.k(false, false);
							if (wasConnected)
								OnDisconnected(ex);
							throw;
						}
					}
				}
			}
			finally
			{
				if (setTimeout)
				{
					ewf = savedTimeout;
					if (base.t)
						base.e = savedTimer;
				}
			}
		}

		#region FIREWALL

		/// <summary>
		/// Fills Firewall from the system's proxy settings. When CryptoSettings.N() is false and
		/// CFLib is available, CFLib is asked first, with an https URL (type 1) and then a socks
		/// URL (type 3). Otherwise, or when neither URL gives a host, the ProxyDetector string is
		/// read.
		/// </summary>
		private void DetectProxy()
		{
			string tmphost;
			int tmpport;
			Tokenizer2 st;
			string socksHost, httpsHost;
			int socksPort, httpsPort;

			if (!CryptoSettings.N() && IsCfAvailable())
			{
				tmphost = "";
				tmpport = -1;
				GetMacProxy("https://" + mRemoteHost, ref tmphost, ref tmpport);
				if (tmphost.Length > 0 && tmpport > -1)
				{
					Firewall.c(tmphost);
					Firewall.Y(tmpport);
					Firewall.J(1);
					return;
				}
				GetMacProxy("socks://" + mRemoteHost + ":" + mRemotePort, ref tmphost, ref tmpport);
				if (tmphost.Length > 0 && tmpport > -1)
				{
					Firewall.c(tmphost);
					Firewall.Y(tmpport);
					Firewall.J(3);
					return;
				}
			}

			// The ProxyDetector string is a semicolon list of entries such as https=host:port or
			// socks=host:port. Entries for other schemes, or entries lacking = or :, are ignored.
			// An https entry wins over a socks entry: https=p1:8080;socks=p2:1080 gives host p1,
			// port 8080 and type 1.
			if (ProxyDetector.QU(RaiseProxyReadErrors))
			{
				st = new Tokenizer2(ProxyDetector.QF(RaiseProxyReadErrors), ";");
				socksHost = "";
				httpsHost = "";
				socksPort = -1;
				httpsPort = -1;
				while (st.k())
				{
					string tmpproxy = st.c();

					int equalsPos = tmpproxy.IndexOf("=", StringComparison.Ordinal);
					int colonPos = tmpproxy.IndexOf(":", StringComparison.Ordinal);

					if (equalsPos > -1 && colonPos > -1 && tmpproxy.StartsWith("socks=", StringComparison.Ordinal))
					{
						// The host is the text between = and the first colon, and the port is the
						// trimmed rest. A non-numeric port makes int.Parse throw out of this
						// method.
						socksHost = StringHelper2.Cg(tmpproxy, equalsPos + 1, colonPos);
						socksPort = int.Parse(StringHelper2.Gb(tmpproxy, colonPos + 1).Trim());
					}
					else if (equalsPos > -1 && colonPos > -1 && tmpproxy.StartsWith("https=", StringComparison.Ordinal))
					{
						httpsHost = StringHelper2.Cg(tmpproxy, equalsPos + 1, colonPos);
						httpsPort = int.Parse(StringHelper2.Gb(tmpproxy, colonPos + 1).Trim());
					}
				}

				// When neither entry is found, Firewall keeps its current settings.
				if (httpsHost.Length > 0 && httpsPort > -1)
				{
					Firewall.c(httpsHost);
					Firewall.Y(httpsPort);
					Firewall.J(1);
				}
				else if (socksHost.Length > 0 && socksPort > -1)
				{
					Firewall.c(socksHost);
					Firewall.Y(socksPort);
					Firewall.J(3);
				}
			}
		}
		#endregion FIREWALL

		public void SetTunnelMode(bool value)
		{
			mTunnelMode = value;
		}

		#region Connection Status

		public bool IsDisconnected()
		{
			return mState == 0;
		}

		public bool IsConnecting()
		{
			return mState == 1;
		}

		public virtual bool IsConnected()
		{
			return mState == 2;
		}

		private bool IsConnectedInternal()
		{
			return mState == 2;
		}

		public bool IsClosing()
		{
			return mState == 3;
		}
		#endregion Connection Status

		#region Buffering and Encoding Behaviors

		public virtual void DisableReading()
		{
			SetReadingEnabled(false);
		}

		public virtual void EnableReading()
		{
			SetReadingEnabled(true);
		}

		public virtual void SetReadingEnabled(bool value)
		{
			lock (base.x)
			{
				// The flag is stored in every state but reaches the transport only while
				// connected. StartSslIfNeeded applies the stored flag once the connection
				// completes.
				mReadingEnabled = value;

				if (mState == 2)
					Transport.D(value);
			}
		}

		public bool GetReadingEnabled()
		{
			return mReadingEnabled;
		}

		public void SetSendBuffer(byte[] value)
		{
			lock (base.x)
			{
				// Stored through StringHelper2.l and sent to the transport only while connected;
				// otherwise RestoreLineSettings applies it after the handshake.
				mLineTerminators = StringHelper2.l(value);
				if (mState == 2)
					Transport.k(mLineTerminators);
			}
		}

		public byte[] GetSendBuffer()
		{
			return mLineTerminators;
		}
		#endregion Buffering and Encoding Behaviors
		#endregion Firewall standard methods

		#region Control Setup

		public virtual void SendFile(string fileName)
		{
			try
			{
				// mBytesSent counts the bytes written for this file, and GetBytesAvailable reports
				// it while the send runs.
				mSendingFile = true;
				mBytesSent = 0;
				// The file stream is always closed afterwards, and an IOException while opening
				// the file becomes error 303.
				CopyFromStream((CmsContent)(Stream)new ReadStreamWrapper(new FileReader(fileName)), true);
			}
			catch (IOException e)
			{
				string msg = "Could not open file: " + PgpException.D(e);
				throw new PgpException(303, msg);
			}
		}

		public void SendStream(CmsContent value)
		{
			mSendingFile = false;
			// The stream is closed afterwards only if CloseStreamAfterTransfer is set.
			CopyFromStream(value, CloseStreamAfterTransfer);
		}

		public virtual void CopyFromStream(CmsContent io, bool closeStream)
		{
			try
			{
				try
				{
					// A non-blocking transport with ay() equal to 0 is refused with error 702.
					if (!Transport.GetBlocking() && ay() == 0)
						throw new PgpException(702, "This operation cannot be performed in a non-blocking manner.");

					// Same timeout handling as SendAll: ResetNegotiation runs before the writes,
					// and afterwards base.e is set back to 0 and queued events are processed when
					// ewj is set.
					bool mustResetTimeout = ewf > 0 && base.e == 0L;
					if (mustResetTimeout)
						ResetNegotiation();

					try
					{
						// Reads blocks of the send buffer size, or 65536 when that size is 0,
						// until the stream returns 0 bytes. Each block is written under the lock
						// in pieces of up to 65536 bytes.
						byte[] buf = new byte[GetOutBufferSize() == 0 ? 65536 : GetOutBufferSize()];
						int bytesread;
						while ((bytesread = io.uy(buf, 0, buf.Length)) > 0)
						{
							lock (base.x)
							{
								WriteBlockRange(buf, 0, bytesread, 1);
								if (mSendingFile)
									mBytesSent += bytesread;
							}
						}
					}
					finally
					{
						if (mustResetTimeout)
						{
							base.e = 0L;
							if (ewj)
								ProcessPendingEvents();
						}
					}
				}
				catch (IOException e)
				{
					// An IOException while reading becomes error 305.
					throw new PgpException(305, "Cannot read from stream: " + PgpException.D(e));
				}
			}
			finally
			{
				try
				{
					// When closeStream is set, the stream is closed even after an error; an
					// IOException from closing is ignored.
					if (closeStream && io != null)
						io.djr();
				}
				catch (IOException) { }
			}
		}

		public virtual void SetDataSink(CmsContent value)
		{
			mDataSink = value;
		}

		#endregion Control Setup

		protected internal virtual void DisconnectSilently()
		{
			try
			{
				// Closes without throwing PgpException; other exception types still propagate.
				ConnectCore(false, false);
			}
			catch (PgpException) { }
		}

		#region Internet Transfer

		public void SendRaw(byte[] bytes)
		{
			// Null or empty input is ignored. Otherwise the bytes go through SendUrgentData rather
			// than the normal write path.
			if (bytes != null && bytes.Length > 0)
				Transport.SendUrgentData(bytes);
		}

		public void SendIfNotEmpty(byte[] bytes)
		{
			if (bytes == null || bytes.Length == 0)
				return;
			SendAll(bytes, 0, bytes.Length);
		}

		public virtual void SendAll(byte[] buffer, int index, int count)
		{
			// Any plain send ends file-progress reporting in GetBytesAvailable.
			mSendingFile = false;

			// A null buffer or a zero count is a no-op even while disconnected; any other call
			// needs state 2.
			if (buffer == null || count == 0)
				return;

			lock (base.x)
			{
				if (mState == 2)
				{
					// When ewf is positive and base.e is 0, ResetNegotiation runs before the
					// write, and base.e is set back to 0 afterwards.
					bool mustResetTimeout = ewf > 0 && base.e == 0L;
					if (mustResetTimeout)
						ResetNegotiation();

					try
					{
						Transport.J(buffer, index, count);
					}
					finally
					{
						if (mustResetTimeout)
						{
							base.e = 0L;
							if (ewj)
								ProcessPendingEvents();
						}
					}
				}
				else
				{
					throw new PgpException(1117, "Action impossible while not connected.");
				}
			}
		}

		internal void WriteChunks(byte[] buffer, int index, int count, int sendLastLine, int maxChunkLength)
		{
			lock (base.x)
			{
				while (count > 0)
				{
					if (mState != 2)
						throw new PgpException(1117, "Action impossible while not connected.");
					// Splits the data into pieces of at most maxChunkLength and rechecks the state
					// before each piece. With a limit of 65536, 150000 bytes go out as 65536,
					// 65536 and 18928.
					int num = (count > maxChunkLength) ? maxChunkLength : count;
					Transport.H(buffer, index, num, sendLastLine);
					index += num;
					count -= num;
				}
			}
		}

		internal virtual void WriteBlock(byte[] buffer, int sendLastLine)
		{
			WriteChunks(buffer, 0, buffer.Length, sendLastLine, 65536);
		}

		internal void WriteBlockRange(byte[] buffer, int index, int count, int sendLastLine)
		{
			WriteChunks(buffer, index, count, sendLastLine, 65536);
		}

		public virtual int GetBytesAvailable()
		{
			lock (base.x)
			{
				// Returns 0 when disconnected, the file byte count during SendFile, 0 when ay() is
				// nonzero, and otherwise the transport's count.
				if (mState != 2)
					return 0;
				else if (mSendingFile)
					return mBytesSent;
				else if (ay() != 0)
					return 0;

				return Transport.S();
			}
		}

		public virtual bool IsHandshakeDone()
		{
			return HandshakeDone;
		}

		public void SetMaxLineLength(int value)
		{
			lock (base.x)
			{
				mMaxLineLength = value;
				// Also passed straight to the transport in any state; RestoreLineSettings
				// reapplies it after a proxy handshake.
				Transport.p(value);
			}
		}

		public int GetMaxLineLength()
		{
			return mMaxLineLength;
		}

		public void SetChunkLength(int value)
		{
			SetChunkLengthInternal(value);
			if (!mDispatching)
				DispatchChunks(CryptoSettings.a, 0, 0, false);
		}

		/// <summary>
		/// Storing a new length flushes anything already buffered through DispatchChunks, unless a
		/// dispatch is already running.
		/// </summary>
		public void SetChunkLengthInternal(int value)
		{
			lock (base.x)
			{
				mChunkLength = value;
				if (!mDispatching)
					DispatchChunks(CryptoSettings.a, 0, 0, false);
			}
		}

		public int GetChunkLength()
		{
			return mChunkLength;
		}

		public bool GetTransportFlag()
		{
			return Transport.J();
		}

		public void SetUseHttpPolicyFile(bool value)
		{
			lock (base.x)
			{
				((TransportBase)Transport).N(value);
			}
		}

		public void SetTransportFlag(bool value)
		{
			lock (base.x)
			{
				Transport.SetLinger(value);
			}
		}

		public bool GetLingerFlag()
		{
			return Transport.GetLinger();
		}

		public void SetLingerTime(int value)
		{
			lock (base.x)
			{
				Transport.SetLingerTime(value);
			}
		}

		public int GetLingerTime()
		{
			return Transport.GetLingerTime();
		}

		public void SetRawSocketFlag(bool value)
		{
			lock (base.x)
			{
				Transport.SetOutOfBandInline(value);
			}
		}

		public void SetTransportNoDelay(bool value)
		{
			lock (base.x)
			{
				Transport.SetDebug(value);
			}
		}

		public bool GetTransportNoDelay()
		{
			return Transport.GetDebug();
		}

		public virtual void SetTcpKeepAlive(bool value)
		{
			lock (base.x)
			{
				Transport.ApplyKeepAlive(value);
			}
		}

		public virtual bool GetTcpKeepAlive()
		{
			return Transport.GetKeepAlive();
		}

		public void SetKeepAliveTime(int value)
		{
			lock (base.x)
			{
				Transport.SetKeepAliveTime(value);
			}
		}

		public int GetKeepAliveTime()
		{
			return Transport.GetKeepAliveTime();
		}

		public virtual void SetKeepAliveInterval(int value)
		{
			lock (base.x)
			{
				Transport.SetKeepAliveInterval(value);
			}
		}

		public virtual int GetKeepAliveInterval()
		{
			return Transport.GetKeepAliveInterval();
		}

		public virtual void SetInBufferSize(int value)
		{
			lock (base.x)
			{
				Transport.TrySetReceiveBufferSize(value);
			}
		}

		public int GetInBufferSize()
		{
			return Transport.GetReceiveBufferSize();
		}

		public virtual void SetOutBufferSize(int value)
		{
			lock (base.x)
			{
				Transport.SetSendBufferSize(value);
			}
		}

		public int GetOutBufferSize()
		{
			return Transport.GetSendBufferSize();
		}

		internal void SetMaxTransferRate(long value)
		{
			lock (base.x)
			{
				Transport.c(value);
			}
		}

		internal long GetMaxTransferRate()
		{
			return ((TransportBase)Transport).O();
		}

		public override void SetTimeout(int value)
		{
			base.SetTimeout(value);
			// A positive timeout makes the transport blocking, and 0 makes it non-blocking.
			Transport.SetBlocking(value > 0);
		}
		#endregion Internet Transfer

		#region Firewall Support

		public bool IsFirewallActive()
		{
			// Type 0 means no proxy. nb() must also be true, so a configured proxy can still be
			// inactive for a given connection.
			return Firewall != null && Firewall.G() != 0 && Firewall.nb();
		}

		private string BuildUserAgentHeader()
		{
			string ret = Firewall.Z();
			string userAgent;
			// No header is added when StringHelper2.Ha(Firewall.Z()) is true; otherwise one
			// User-Agent line ending in CRLF is returned.
			if (!StringHelper2.Ha(ret))
				userAgent = "User-Agent: " + ret + "\r\n";
			else
				userAgent = "";
			return userAgent;
		}

		// Sends the CONNECT request for Basic authentication.
		private void SendBasicConnect()
		{
			string auth;
			string header;

			// HTTP/1.0 requests carry no Host header, and any other version adds one. With server,
			// port 443 and HTTP/1.1, the request starts CONNECT server:443 HTTP/1.1, followed by
			// Host: server:443.
			header = "CONNECT " + mRemoteHost + ":" + mRemotePort + " " + mTunnelHttpVersion + "\r\n";
			if (!StringHelper2.GM(mTunnelHttpVersion, "HTTP/1.0"))
				header += "Host: " + mRemoteHost + ":" + mRemotePort + "\r\n";

			// The value stored by the FirewallAuthorization key is sent as Basic credentials when
			// it is not empty.
			auth = Firewall.J();
			if (auth.Length > 0)
				header += "Proxy-Authorization: Basic " + auth + "\r\n";

			header += BuildUserAgentHeader();

			SendProxyBytes(StringHelper2.aG(header));

			if (mProxyAuthData.Length > 0)
				SendProxyBytes(mProxyAuthData);
			// mProxyAuthData, when present, goes between the headers and the final
			// CryptoSettings.evr bytes.
			SendProxyBytes(CryptoSettings.evr);
		}

		private void HandleBasicResponse(byte[] buffer, bool canFlush)
		{
			int size = buffer.Length;
			// Runs in two phases. While mStatusLine is null, bytes gather in mHeaderBuffer until
			// canFlush ends the status line. After that, a flushed empty line, or one starting
			// with CR, ends the headers and the status is judged.
			if (mStatusLine == null)
			{
				if (canFlush)
				{
					// Strip the trailing carriage return from the status line.
					mHeaderBuffer.Y(buffer, 0, buffer.Length);
					int len = mHeaderBuffer.O();
					if (mHeaderBuffer.vN(len - 1) == '\r')
					{
						len--;
						size--;
					}
					mStatusLine = mHeaderBuffer.R(0, len);
				}
				else
				{
					mHeaderBuffer.t(buffer);
				}
			}
			else if (canFlush && (buffer.Length == 0 || buffer[0] == '\r'))
			{
				try
				{
					// Index 9 is the first digit of the status code in "HTTP/1.x NNN". 2xx opens
					// the tunnel, and any other status fails. The catch also turns a status line
					// that is too short into a firewall error.
					if (mStatusLine[9] == '2')
					{
						CompleteConnection();
					}
					else
					{
						string msg = "Firewall error. " + StringHelper2.GA(mStatusLine, mHttpErrorEncoding) + ".";
						NotifyError(118, msg);
						throw new PgpException(118, msg);
					}
				}
				catch (Exception)
				{
					throw new PgpException(118, "Firewall error. " + StringHelper2.GA(mStatusLine, mHttpErrorEncoding) + ".");
				}
			}

			// Basic responses are reported to OnFirewallData here, minus any stripped CR, because
			// ProcessIncomingData skips that call for type 1.
			if (size == buffer.Length)
				OnFirewallData(buffer);
			else
				OnFirewallData(StringHelper2.W(buffer, 0, size));
		}

		private string GetNtlmSchemeName()
		{
			// Type 4 uses NTLM, while types 5 and 11 use Negotiate.
			return (Firewall.G() == 4) ? "NTLM" : "Negotiate";
		}

		// Gets the cached security context, if it exists.
		private object GetCachedSecurityContext()
		{
			// Null when the transport has no Al() object; otherwise its value is passed to the
			// authenticator.
			return Transport.Al() == null ? null : Transport.Al().ReadValue();
		}

		// Returns an empty string if no token could be produced.
		internal string BuildNtlmResponse(string scheme, string userName, string password, string hostName, string challenge)
		{
			// The authenticator is created once, from the UseSystemSspi, ExtendedProtection,
			// NTLMv2 and server certificate values current at that moment. Later changes to those
			// values do not reach it until ResetState clears it.
			if (mAuthenticator == null)
			{
				mAuthenticator = new NtlmAuthenticator(false, UseSystemSspi, ExtendedProtection);
				mAuthenticator.SetMicRequired(GetUseNtlmV2());
				mAuthenticator.SetChannelBindings(GetServerCertificate());
			}

			try
			{
				mAuthenticator.SetNtlmV2Enabled(mNoLmResponseNtlmV1);

				byte[] challengeBytes = StringHelper2.k(StringHelper2.al(challenge));

				byte[] tokenBytes = mAuthenticator.GetAuthenticationToken(scheme, userName, Domain, password, hostName, challengeBytes, GetCachedSecurityContext());

				// No token yields an empty string, which is then sent after the scheme name.
				if (tokenBytes == null)
					return "";

				// CRLF pairs are removed so the token fits on a single header line. Any failure is
				// rethrown as a PgpException with code 0.
				string token = StringHelper2.aU(StringHelper2.R(tokenBytes));
				return token.Replace("\r\n", "");
			}
			catch (Exception e)
			{
				throw new PgpException(0, PgpException.D(e));
			}
		}

		internal byte[] GetNtlmToken()
		{
			// Returns CryptoSettings.a before any authenticator exists.
			return mAuthenticator != null ? mAuthenticator.GetSessionKey() : CryptoSettings.a;
		}

		internal string BuildDigestResponse(string responseToken, int authMsgType, bool[] isServerValid)
		{
			// Without an authenticator, nothing is unwrapped and the result is empty.
			if (mAuthenticator == null)
				return "";

			try
			{
				byte[] msg = StringHelper2.k(StringHelper2.al(responseToken));
				byte[] result = mAuthenticator.UnwrapMessage(msg, authMsgType, isServerValid);
				return StringHelper2.aU(StringHelper2.R(result));
			}
			catch (Exception e)
			{
				throw new PgpException(0, PgpException.D(e));
			}
		}

		internal string BuildNtlmResponseBytes(byte[] responseToken, int authMsgType, bool tagIt)
		{
			if (mAuthenticator == null)
				return "";

			try
			{
				byte[] result = mAuthenticator.ComputeMessageSignature(responseToken, authMsgType, tagIt);
				string encodedBase64 = StringHelper2.aU(StringHelper2.R(result));
				return encodedBase64.Replace("\r\n", "");
			}
			catch (Exception e)
			{
				throw new PgpException(0, PgpException.D(e));
			}
		}

		/// <summary>
		/// Unwraps proof only to run the authenticator's check and discards its text. It then signs
		/// a buffer of 4 + n bytes: byte 0 is 1, bytes 1 to 3 stay 0, and the proxyAuth bytes
		/// follow. With proxyAuth ab, the signed input is 1,0,0,0,a,b.
		/// </summary>
		internal string BuildAuthHeader(string proof, string proxyAuth)
		{
			if (mAuthenticator == null)
				return "";

			bool[] isServerValid = new bool[1];
			BuildDigestResponse(proof, 0, isServerValid);

			byte[] littleResponse = StringHelper2.aG(proxyAuth);
			byte[] bigResponse = new byte[4 + littleResponse.Length];
			bigResponse[0] = 1;
			ArrayUtil.U(littleResponse, 0, bigResponse, 4, littleResponse.Length);

			return BuildNtlmResponseBytes(bigResponse, 0, true);
		}

		protected internal virtual void SendProxyBytes(byte[] data)
		{
			// Handshake bytes go through Transport.Uf rather than SendAll, which requires state 2.
			Transport.Uf(data);
		}

		// Sends the CONNECT request for NTLM authentication.
		private void SendNtlmConnect()
		{
			// The first request carries a token built with an empty challenge. The proxy's
			// challenge arrives in a Proxy-Authenticate header, handled by HandleNtlmResponse.
			string response = BuildNtlmResponse(GetNtlmSchemeName(), Firewall.m(), Firewall.X(), GetRemoteHost(), "");
			LogEvent(2, GetAuthenticationInfo(), "Info");

			string request = "CONNECT " + mRemoteHost + ":" + mRemotePort + " " + mTunnelHttpVersion + "\r\n"
				+ (StringHelper2.GM(mTunnelHttpVersion, "HTTP/1.0") ? "" :
						"Host: " + mRemoteHost + ":" + mRemotePort + "\r\n")
				+ "Proxy-Authorization: " + GetNtlmSchemeName() + " " + response
				+ "\r\nProxy-Connection: Keep-Alive\r\n"
				+ BuildUserAgentHeader() + "\r\n";
			SendProxyBytes(StringHelper2.aG(request));

			if (mProxyAuthData.Length > 0)
				SendProxyBytes(mProxyAuthData);

			// Stage 1 makes HandleNtlmResponse expect the status line next.
			mFirewallStage = 1;
		}

		// Sends the CONNECT request for Negotiate authentication.
		private void SendNegotiateConnect()
		{
			string host = mRemoteHost;
			// When DictionaryHelper.A(mRemoteHost) is true, the host is wrapped in brackets in
			// both the request line and the Host header.
			if (DictionaryHelper.A(mRemoteHost))
				host = "[" + host + "]";

			// The Negotiate token is the FirewallAuthorization value, sent as given; no
			// authenticator is involved.
			string request = "CONNECT " + host + ":" + mRemotePort + " " + mTunnelHttpVersion + "\r\n"
				+ (StringHelper2.GM(mTunnelHttpVersion, "HTTP/1.0") ? "" :
						"Host: " + host + ":" + mRemotePort + "\r\n")
				+ "Proxy-Authorization: Negotiate " + Firewall.J() + "\r\nProxy-Connection: Keep-Alive\r\n"
				+ BuildUserAgentHeader() + "\r\n";

			SendProxyBytes(StringHelper2.aG(request));

			if (mProxyAuthData.Length > 0)
				SendProxyBytes(mProxyAuthData);

			mFirewallStage = 1;
		}

		// Sends the initial CONNECT request for Digest authentication.
		private void SendDigestConnect()
		{
			// This request always includes Host, whatever the tunnel HTTP version, and carries no
			// credentials. Its response supplies the digest challenge.
			string request = "CONNECT " + mRemoteHost + ":" + mRemotePort + " " + mTunnelHttpVersion
				+ "\r\nHost: " + mRemoteHost + ":" + mRemotePort
				+ "\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\n"
				+ BuildUserAgentHeader() + "\r\n";

			SendProxyBytes(StringHelper2.aG(request));

			if (mProxyAuthData.Length > 0)
				SendProxyBytes(mProxyAuthData);

			mFirewallStage = 1;
		}

		// Sends the CONNECT request carrying the Digest credentials.
		private void SendDigestAuthorization()
		{
			// The URI is the FirewallTunnelDigestAuthURI value, or host:port when that value is
			// empty. mDigest gets the user and password first, then the method and URI, and D()
			// then yields the Proxy-Authorization value.
			string uri = StringHelper2.Ha(Firewall.q()) ? GetRemoteHost() + ":" + GetRemotePort() : Firewall.q();

			mDigest.W(Firewall.m(), Firewall.X());
			mDigest.D("CONNECT", uri, CryptoSettings.a);

			string auth = mDigest.D();

			string request = "CONNECT " + GetRemoteHost() + ":" + GetRemotePort() + " " + mTunnelHttpVersion + "\r\n"
				+ (StringHelper2.GM(mTunnelHttpVersion, "HTTP/1.0") ? "" :
						"Host: " + GetRemoteHost() + ":" + GetRemotePort() + "\r\n")
				+ "Content-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\nProxy-Authorization: " + auth + "\r\n"
				+ BuildUserAgentHeader() + "\r\n";

			SendProxyBytes(StringHelper2.aG(request));

			// Stage 5 waits for the final status. mProxyAuthData is not resent with this request.
			mFirewallStage = 5;
		}

		private void HandleDigestResponse(byte[] buffer, bool canFlush)
		{
			// Every call appends to mInputBuffer. When canFlush is false and Transport.t() is
			// true, the data only accumulates.
			mInputBuffer.t(buffer);

			if (!canFlush && ((TransportBase)Transport).t())
				return;

			string line = "";
			int space = 0, space2 = 0;
			string version = "", type = "";
			int statusCode;

			switch (mFirewallStage)
			{
				case 1:	// Initial response, expect 401 or 407
					// The status code is the text between the first two spaces. HTTP/1.1 407 Proxy
					// Authentication Required gives space 8, space2 12, version 407, and type
					// Proxy Authentication Required.
					line = mInputBuffer.X();

					space = line.IndexOf(" ", StringComparison.Ordinal);
					space2 = line.IndexOf(" ", space + 1, StringComparison.Ordinal);
					version = StringHelper2.Cg(line, space + 1, space2);
					type = StringHelper2.Gb(line, space2 + 1);

					statusCode = int.Parse(version.Trim());
					// Besides 401 and 407, any status starting with 2 is accepted, meaning the
					// proxy opened the tunnel without asking for credentials.
					if (statusCode != 401 && statusCode != 407 && version[0] != '2')
					{
						ConnectCore(false, false);
						NotifyError(118, line);
						throw new PgpException(118, "Firewall error while attempting digest authentication. Expected 401 or 407 but got: " + statusCode + " " + type);
					}
					mInputBuffer.l();
					// On 2xx, the saved line settings are restored and the connection completes at
					// once; otherwise stage 2 reads the headers.
					if (version[0] == '2')
					{
						mFirewallStage = 6;
						((TransportBase)Transport).A(mStashedSingleLineMode);
						Transport.k(mStashedLineTerminators);
						CompleteConnection();
					}
					else
					{
						mFirewallStage = 2;
					}
					break;
				case 2:	// Header lines
					line = mInputBuffer.X();
					// An empty line ends the headers. Chunked bodies go to stage 7 for the first
					// size line. Other bodies switch the transport out of line mode so stage 3 can
					// read the body, or send the credentials at once when Content-Length is 0.
					if (line.Length == 0)
					{
						if (mChunked)
						{
							mFirewallStage = 7;
							break;
						}
						mFirewallStage = 3;
						((TransportBase)Transport).A(false);
						Transport.k(CryptoSettings.a);
						if (mContentLength == 0)
						{
							mFirewallStage = 4;
							SendDigestAuthorization();
						}
					}

					string opName = HeaderParser.N(line);
					string value = HeaderParser.A(line);

					if (StringHelper2.GM(opName, "Content-Length"))
					{
						mContentLength = int.Parse(value.Trim());
						mBytesRead = 0;
						mChunked = false;
					}
					else if (StringHelper2.GM(opName, "Proxy-Authenticate"))
					{
						// Only a digest challenge is handed to mDigest; other schemes in
						// Proxy-Authenticate are ignored.
						if (value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim().StartsWith("digest", StringComparison.Ordinal))
							mDigest.W(value);
					}
					else if (StringHelper2.GM(opName, "Transfer-Encoding"))
					{
						if (value.Length > 0 && StringHelper2.GM(value, "Chunked"))
							mChunked = true;
					}
					break;
				case 7:	// Chunk length line
					try
					{
						// Chunk sizes are hexadecimal, so 1a gives 26. Size 0 is the last chunk
						// and leads to stage 4, which sends the credentials on the next incoming
						// data. A parse failure becomes error 118.
						mContentLength = int.Parse(mInputBuffer.X().Trim(), System.Globalization.NumberStyles.HexNumber);
						mBytesRead = 0;
						if (mContentLength == 0)
						{
							((TransportBase)Transport).A(false);
							Transport.k(CryptoSettings.a);
							mFirewallStage = 4;
						}
						else
						{
							mFirewallStage = 3;
						}
					}
					catch (Exception e)
					{
						throw new PgpException(118, "Failed to parse trunked length: " + PgpException.D(e));
					}
					break;
				case 3:	// Response body
					// Without chunking, stage 3 stays until mBytesRead reaches mContentLength and
					// then sends the credentials. With chunking, reaching the chunk size returns
					// to stage 7 for the next size line.
					mBytesRead += buffer.Length;
					if (!mChunked && mBytesRead < mContentLength)
						break;

					if (mChunked)
					{
						if (mBytesRead < mContentLength)
							mBytesRead += 2;
						else
							mFirewallStage = 7;
						break;
					}

					mFirewallStage = 4;
					SendDigestAuthorization();
					break;
				case 4:
					SendDigestAuthorization();
					break;
				case 5:	// Final response after authentication
					line = mInputBuffer.X();

					space = line.IndexOf(" ", StringComparison.Ordinal);
					space2 = line.IndexOf(" ", space + 1, StringComparison.Ordinal);
					version = StringHelper2.Cg(line, space + 1, space2);
					type = StringHelper2.Gb(line, space2 + 1);

					if (version[0] != '2')
					{
						// A non-2xx final status closes the connection and reports the text in
						// mHeaderBuffer before throwing.
						ConnectCore(false, false);
						NotifyError(118, mHeaderBuffer.X());
						throw new PgpException(118, "Firewall error after digest authentication. Expected a status code beginning with 2 but got: " + version + " " + type);
					}
					mInputBuffer.l();
					mFirewallStage = 6;
					((TransportBase)Transport).A(mStashedSingleLineMode);
					Transport.k(mStashedLineTerminators);
					CompleteConnection();
					break;
				default:
					break;
			}
			// The input buffer is cleared after each call, so each call handles one piece of the
			// response.
			mInputBuffer.l();
		}

		private void HandleNtlmResponse(byte[] buffer, bool canFlush)
		{
			// Same buffering rule as the Digest handler: data only accumulates while canFlush is
			// false and Transport.t() is true.
			mInputBuffer.t(buffer);

			if (!canFlush && ((TransportBase)Transport).t())
				return;

			string line = "";
			int space = 0, space2 = 0;
			string version = "", type = "";
			int statusCode;

			switch (mFirewallStage)
			{
				case 1:	// Initial response, expect 401 or 407
					line = mInputBuffer.X();

					space = line.IndexOf(" ", StringComparison.Ordinal);
					space2 = line.IndexOf(" ", space + 1, StringComparison.Ordinal);
					version = StringHelper2.Cg(line, space + 1, space2);
					type = StringHelper2.Gb(line, space2 + 1);

					statusCode = int.Parse(version.Trim());
					if (statusCode != 401 && statusCode != 407 && version[0] != '2')
					{
						ConnectCore(false, false);
						NotifyError(118, line);
						throw new PgpException(118, "Firewall error while attempting NTLM authentication. Expected 401 or 407 but got: " + statusCode + " " + type);
					}
					mInputBuffer.l();
					// A 2xx needs no credentials: stage 5 waits for the blank line after the
					// headers and then completes.
					mFirewallStage = version[0] == '2' ? 5 : 2;
					return;
				case 2:	// Header lines
					line = mInputBuffer.X();
					string headKey = HeaderParser.N(line);
					string headValue = HeaderParser.A(line);
					if (StringHelper2.GM(headKey, "Content-Length"))
					{
						mContentLength = int.Parse(headValue.Trim());
						mBytesRead = 0;
					}
					else if (StringHelper2.GM(headKey, "Proxy-Authenticate"))
					{
						// The challenge is the header value after the scheme name and a space, so
						// NTLM abc gives abc. A value no longer than the scheme name plus one
						// character is ignored.
						string scheme = GetNtlmSchemeName();
						if (headValue.Length > scheme.Length + 1)
							mHeaderBuffer.c(StringHelper2.Gb(headValue, scheme.Length + 1));
					}
					else if (StringHelper2.GM(headKey, "Transfer-Encoding"))
					{
						if (headValue.Length > 0 && StringHelper2.GM(headValue, "Chunked"))
							mChunked = true;
					}

					// A flushed empty buffer ends the headers. Chunked bodies go to stage 6 for a
					// size line; other bodies go to stage 3 with the transport out of line mode.
					if (canFlush && buffer.Length == 0)
					{
						mFirewallStage = mChunked ? 6 : 3;
						if (mFirewallStage == 3)
						{
							Transport.k(CryptoSettings.a);
							((TransportBase)Transport).A(false);
						}
					}
					mInputBuffer.l();
					// With no body to skip, the authenticated request goes out at once.
					if (mFirewallStage == 3 && mContentLength == 0)
						ContinueNtlmHandshake();
					return;
				case 3:	// Response body
					ContinueNtlmHandshake();
					return;
				case 6:	// Chunk length line
					// The chunk size is hexadecimal. An empty buffer here leaves the stage
					// unchanged.
					if (mInputBuffer.O() > 0)
					{
						mContentLength = int.Parse(mInputBuffer.X().Trim(), System.Globalization.NumberStyles.HexNumber);
						mBytesRead = 0;
						mFirewallStage = 3;
						Transport.k(CryptoSettings.a);
						((TransportBase)Transport).A(false);
					}
					mInputBuffer.l();
					return;
				case 4:	// Final response after authentication
					line = mInputBuffer.X();

					space = line.IndexOf(" ", StringComparison.Ordinal);
					space2 = line.IndexOf(" ", space + 1, StringComparison.Ordinal);
					version = StringHelper2.Cg(line, space + 1, space2);
					type = StringHelper2.Gb(line, space2 + 1);

					// A 2xx moves to stage 5, which waits for the blank line after the headers;
					// any other status closes the connection and throws error 118.
					if (version[0] != '2')
					{
						ConnectCore(false, false);
						NotifyError(118, mHeaderBuffer.X());
						throw new PgpException(118, "Firewall error after NTLM authentication. Expected a status code beginning with 2 but got: " + version + " " + type);
					}
					mInputBuffer.l();
					mFirewallStage = 5;
					return;
				// Stage 5 falls through to the check below, where a flushed empty line restores
				// the saved line settings and completes the connection.
				case 5:
					break;
				default:
					return;
			}
			mInputBuffer.l();
			if (canFlush && buffer.Length == 0)
			{
				((TransportBase)Transport).A(mStashedSingleLineMode);
				Transport.k(mStashedLineTerminators);
				CompleteConnection();
			}
		}

		// Consumes the challenge body and sends the authenticated CONNECT request.
		private void ContinueNtlmHandshake()
		{
			// Counts the body bytes consumed so far and returns until Content-Length is reached.
			mBytesRead += mInputBuffer.O();
			mInputBuffer.l();
			if (mBytesRead < mContentLength)
				return;

			// Line reading is switched back on, with CryptoSettings.evr as terminators, before the
			// next response arrives.
			Transport.k(CryptoSettings.evr);
			((TransportBase)Transport).A(true);

			// A finished non-empty chunk means another size line follows, so stage 6 runs again. A
			// zero size or a non-chunked end sends the authenticated request.
			if (mChunked && mContentLength > 0)
			{
				mFirewallStage = 6;
				return;
			}

			// The response token is built from the challenge kept in mHeaderBuffer.
			string response = BuildNtlmResponse(GetNtlmSchemeName(), Firewall.m(), Firewall.X(), GetRemoteHost(), mHeaderBuffer.X());

			string request = "CONNECT " + GetRemoteHost() + ":" + GetRemotePort() + " " + mTunnelHttpVersion + "\r\n"
				+ (StringHelper2.GM(mTunnelHttpVersion, "HTTP/1.0") ? "" :
						"Host: " + GetRemoteHost() + ":" + GetRemotePort() + "\r\n")
				+ "Proxy-Authorization: " + GetNtlmSchemeName() + " " + response
				+ "\r\nProxy-Connection: Keep-Alive\r\n"
				+ BuildUserAgentHeader() + "\r\n";

			SendProxyBytes(StringHelper2.aG(request));
			mChunked = false;
			// The counters reset, and stage 4 expects the final status line.
			mBytesRead = mContentLength = 0;
			mFirewallStage = 4;
		}

		private void SendSocks4Connect()
		{
			// SOCKS4 carries only IPv4. EncodeSocksAddress returns type 1 only for a dotted
			// numeric address; anything else is resolved through DictionaryHelper.D, mRemoteHost
			// is replaced by the result, and the encoding runs again. A failed resolution becomes
			// error 118.
			byte[] ipRepr = EncodeSocksAddress(mRemoteHost);
			if (ipRepr[0] != 1)
			{
				try
				{
					mRemoteHost = DictionaryHelper.D(mRemoteHost, GetUseIPv6Flag());
					ipRepr = EncodeSocksAddress(mRemoteHost);
				}
				catch (Exception)
				{
					throw new PgpException(118, "Firewall error. Only resolved ip addresses are accepted.");
				}
			}

			byte[] user = StringHelper2.aG(Firewall.m());
			// Layout: version 4, command 1, port high byte then low byte, 4 address bytes, the
			// user name and a terminating 0, for user length + 9 bytes in all. Port 1080 is
			// written as 4 then 56.
			byte[] packet = new byte[user.Length + 9];

			packet[0] = 4;	// VN
			packet[1] = 1;	// CD
			packet[2] = (byte)(mRemotePort >> 8);
			packet[3] = (byte)(mRemotePort & 0xFF);
			ArrayUtil.U(ipRepr, 1, packet, 4, 4);
			ArrayUtil.U(user, 0, packet, 8, user.Length);
			packet[packet.Length - 1] = 0;

			SendProxyBytes(packet);
		}

		private void HandleSocks4Reply(byte[] buffer, bool canFlush)
		{
			string error;
			// Reply byte 1 is the status: 90 grants the request, and other codes are looked up in
			// sSocks4Errors.
			if (buffer[1] == 90)
			{
				CompleteConnection();
			}
			else
			{
				try
				{
					error = buffer[1] + ": " + sSocks4Errors[buffer[1] - 90];
				}
				catch (Exception)
				{
					error = buffer[1] + ": <not known>";
				}
				throw new PgpException(118, "Firewall error. " + error + ".");
			}
		}

		private void SendSocks4aConnect()
		{
			byte[] user = StringHelper2.aG(Firewall.m());
			byte[] host = StringHelper2.aG(mRemoteHost);
			int len = host.Length;
			byte[] packet = new byte[8 + user.Length + 1 + len + 1];

			packet[0] = 4;	// VN
			packet[1] = 1;	// CD
			packet[2] = (byte)(mRemotePort >> 8);
			packet[3] = (byte)(mRemotePort & 0xFF);
			packet[4] = packet[5] = packet[6] = 0;
			packet[7] = 1;

			ArrayUtil.U(user, 0, packet, 8, user.Length);
			packet[8 + user.Length] = 0;

			ArrayUtil.U(host, 0, packet, 9 + user.Length, len);
			packet[packet.Length - 1] = 0;

			SendProxyBytes(packet);
		}

		private void SendSocks5Greeting()
		{
			// Offers two methods, none and username/password; stage 1 of HandleSocks5Reply reads
			// the proxy's choice.
			byte[] packet = new byte[4];

			packet[0] = 5;	// VER
			packet[1] = 2;	// NMETHODS
			packet[2] = 0;	// NO AUTHENTICATION REQUIRED
			packet[3] = 2;	// USERNAME/PASSWORD

			SendProxyBytes(packet);
		}

		private void SendSocks5Credentials()
		{
			byte[] user = StringHelper2.aG(Firewall.m());
			byte[] pass = StringHelper2.aG(Firewall.X());
			// Username/password subnegotiation: version 1, then the user and the password, each
			// prefixed by its length in one byte.
			byte[] packet = new byte[3 + user.Length + pass.Length];

			packet[0] = 1;
			packet[1] = (byte)user.Length;
			ArrayUtil.U(user, 0, packet, 2, user.Length);
			packet[2 + user.Length] = (byte)pass.Length;
			ArrayUtil.U(pass, 0, packet, 3 + user.Length, pass.Length);

			SendProxyBytes(packet);
		}

		private byte[] EncodeSocksAddress(string hostname)
		{
			Tokenizer2 parts = new Tokenizer2(hostname, ".");
			byte[] packet = new byte[5];
			packet[0] = 1;
			int j = 1;
			while (parts.k())
			{
				try
				{
					// A fifth part ends the loop as a name. A parse failure sets j to 6, so the
					// next part, if any, also ends the loop.
					if (j > 4)
					{
						j = 6;
						break;
					}
					packet[j++] = (byte)int.Parse(parts.c().Trim());
				}
				catch (FormatException)
				{
					j = 6;
				}
			}

			if (j == 1 || j == 6)
			{
				byte len = (byte)hostname.Length;
				packet = new byte[len + 2];
				packet[0] = 3;
				packet[1] = len;
				ArrayUtil.U(StringHelper2.aG(hostname), 0, packet, 2, len);
			}

			return packet;
		}

		private void SendSocks5Request()
		{
			// Null makes the reply handler complete the connection for a CONNECT. Transport.p(5)
			// is called before the request, and BeginSocks5Address later calls Transport.p with
			// the remaining reply count.
			mSocks5BoundAddress = null;
			Transport.p(5);

			// Listener mode clears both endpoints and sends a BIND. The two BIND replies then fill
			// in the local endpoint and the remote endpoint.
			if (mFirewallListener)
			{
				LocalHostName = "";
				LocalPort = 0;
				mRemoteHost = "";
				mRemotePort = 0;
				SendSocks5Bind();
			}
			else
			{
				SendSocks5Connect();
			}
		}

		private void SendSocks5Connect()
		{
			byte[] ipBuf = EncodeSocksAddress(mRemoteHost);
			int len = ipBuf.Length;
			byte[] packet = new byte[len + 5];

			packet[0] = 5;	// VER - protocol version
			packet[1] = 1;	// CMD - command code (CONNECT)
			packet[2] = 0;	// RSV - reserved

			ArrayUtil.U(ipBuf, 0, packet, 3, len);	// DST.ADDR

			packet[3 + len] = (byte)(mRemotePort >> 8);		// DST.PORT
			packet[4 + len] = (byte)(mRemotePort & 0xFF);	// DST.PORT

			SendProxyBytes(packet);
		}

		private void SendSocks5Bind()
		{
			// A BIND sends the address encoded from an empty string, and port 0.
			byte[] ipBuf = EncodeSocksAddress("");
			int len = ipBuf.Length;
			byte[] packet = new byte[len + 5];

			packet[0] = 5;	// VER - protocol version
			packet[1] = 2;	// CMD - command code (BIND)
			packet[2] = 0;	// RSV - reserved

			ArrayUtil.U(ipBuf, 0, packet, 3, len);	// DST.ADDR

			packet[3 + len] = 0;	// DST.PORT
			packet[4 + len] = 0;	// DST.PORT

			SendProxyBytes(packet);
		}

		private void BeginSocks5Address(byte addressType, byte firstByte)
		{
			int remaining;
			string addressData;

			// Reply byte 3 is the address type and byte 4 the first address byte. IPv4 keeps the
			// first octet and expects 5 more bytes (3 octets and the port). A domain name expects
			// its length plus 2. IPv6 keeps the first byte and expects 17 (15 bytes and the port).
			// Other types throw error 118.
			switch (addressType)
			{
				case 1:
					addressData = (firstByte & 0xFF) + ".";
					remaining = 5;
					break;
				case 3:
					addressData = "";
					remaining = (byte)(firstByte + 2);
					break;
				case 4:
					addressData = StringHelper2.Ul(firstByte) + ":";
					remaining = 17;
					break;
				default:
					throw new PgpException(118, "Firewall error. " + StringHelper2.Uv(mStatusLine) + ".");
			}
			// Only listener mode keeps the partial text. For a CONNECT, mSocks5BoundAddress stays
			// null, so HandleSocks5Address simply completes.
			if (mFirewallListener)
				mSocks5BoundAddress = addressData;
			mFirewallStage = 4;
			Transport.p(remaining);
		}

		private void HandleSocks5Address(byte[] buffer)
		{
			int dstPort;
			int numBytes;

			if (mSocks5BoundAddress == null)
			{
				CompleteConnection();
				return;
			}

			try
			{
				if (mSocks5BoundAddress.EndsWith(".", StringComparison.Ordinal))
				{
					numBytes = 3;
					mSocks5BoundAddress = mSocks5BoundAddress + (buffer[0] & 0xFF) + "." + (buffer[1] & 0xFF) + "." + (buffer[2] & 0xFF);
				}
				else if (mSocks5BoundAddress.Length == 0)
				{
					// The rest of the message is the address followed by the two port bytes.
					numBytes = buffer.Length - 2;
					mSocks5BoundAddress = StringHelper2.CQ(buffer, 0, numBytes);
				}
				else
				{
					for (numBytes = 0; numBytes < 15; numBytes++)
					{
						mSocks5BoundAddress += StringHelper2.Ul(buffer[numBytes]);
						if (numBytes < 14)
							mSocks5BoundAddress += ":";
					}
				}
				dstPort = ((buffer[numBytes] & 0xFF) << 8) | (buffer[numBytes + 1] & 0xFF);
			}
			catch (Exception)
			{
				throw new PgpException(118, "Firewall error. " + StringHelper2.Uv(mStatusLine) + ".");
			}

			// The first BIND reply arrives with an empty LocalHostName, cleared by
			// SendSocks5Request; it records the proxy's bound endpoint and returns to stage 3 for
			// the second reply. The second reply records the peer as the remote endpoint and
			// completes the connection.
			if (LocalHostName.Length == 0)
			{
				LocalHostName = mSocks5BoundAddress;
				LocalPort = dstPort;
				mFirewallStage = 3;
			}
			else
			{
				mRemoteHost = mSocks5BoundAddress;
				mRemotePort = dstPort;
				CompleteConnection();
			}
			mSocks5BoundAddress = null;
		}

		private void HandleSocks5Reply(byte[] buffer, bool canFlush)
		{
			string error;
			switch (mFirewallStage)
			{
				case 1:	// Method selection
					// Method 2 sends the credentials, and 0 goes straight to the request. 255
					// means no offered method was accepted, and also resets the stage.
					if (buffer[1] == 2)
					{
						mFirewallStage = 2;
						SendSocks5Credentials();
					}
					else if (buffer[1] == 0)
					{
						mFirewallStage = 3;
						SendSocks5Request();
					}
					else if (buffer[1] == 255)
					{
						mFirewallStage = 0;
						throw new PgpException(118, "Firewall error. Authentication method not accepted by server.");
					}
					else
					{
						throw new PgpException(118, "Firewall error. Authentication method not accepted by server.");
					}
					break;
				case 2:	// Authentication result
					// Status 0 accepts the credentials; anything else throws with the user name.
					if (buffer[1] == 0)
					{
						mFirewallStage = 3;
						SendSocks5Request();
					}
					else
					{
						throw new PgpException(118, "Firewall error. User " + Firewall.m() + " not accepted.");
					}
					break;
				case 3:	// Request reply
					// Status 0 succeeds and passes the address type and first address byte on;
					// other codes index sSocks5Errors.
					if (buffer[1] == 0)
					{
						BeginSocks5Address(buffer[3], buffer[4]);
					}
					else
					{
						try
						{
							error = buffer[1] + ": " + sSocks5Errors[buffer[1]];
						}
						catch (Exception)
						{
							error = buffer[1] + ": Unassigned";
						}
						throw new PgpException(118, "Firewall error." + error + ".");
					}
					break;
				case 4:	// Bound address
					HandleSocks5Address(buffer);
					break;
			}
		}

		private void RestoreLineSettings()
		{
			// Reapplies the user's line terminators, maximum line length and single-line mode
			// after the proxy handshake has changed them.
			Transport.k(mLineTerminators);
			Transport.p(mMaxLineLength);
			((TransportBase)Transport).A(mSingleLineMode);
		}

		protected internal virtual void OnUserContextChanged(object o)
		{
		}

		internal void OnConnectResult(PgpException e)
		{
			// With an error, the failure is reported and the connection status event carries it.
			if (e != null)
			{
				NotifyStatus("Remote host disconnected.", e);
				djC(e);
				OnConnectionStatus(e);
			}
			else
			{
				H();
				R();

				try
				{
					// Without an active proxy, the connection is complete at once. Otherwise the
					// transport's single-line flag and terminators are saved, and each proxy type
					// sets its own framing before sending its first request.
					if (!(Firewall != null && Firewall.G() != 0 && Firewall.nb()))
					{
						CompleteConnection();
					}
					else
					{
						mStashedSingleLineMode = ((TransportBase)Transport).t();
						mStashedLineTerminators = Transport.X();
						((TransportBase)Transport).A(false);

						switch (Firewall.G())
						{
							case 1:
								// Basic uses CryptoSettings.l as terminators and reads the status
								// line through HandleBasicResponse.
								Transport.k(CryptoSettings.l);
								mHeaderBuffer.l();
								mStatusLine = null;
								SendBasicConnect();
								break;
							case 8:
								((TransportBase)Transport).A(true);
								mHeaderBuffer.l();
								mStatusLine = null;
								mDigest.R();
								SendDigestConnect();
								break;
							case 4:
							case 5:
								((TransportBase)Transport).A(true);
								mHeaderBuffer.l();
								mStatusLine = null;
								SendNtlmConnect();
								break;
							case 2:	// SOCKS4
								Transport.k(CryptoSettings.a);
								// SOCKS4 and SOCKS4a clear the terminators and pass 8 to
								// Transport.p before sending the fixed-layout request.
								Transport.p(8);
								SendSocks4Connect();
								break;
							case 10:	// SOCKS4a
								Transport.k(CryptoSettings.a);
								Transport.p(8);
								SendSocks4aConnect();
								break;
							case 3:	// SOCKS5
								mFirewallStage = 1;
								Transport.k(CryptoSettings.a);
								Transport.p(2);
								SendSocks5Greeting();
								break;
							case 11:
								((TransportBase)Transport).A(true);
								mHeaderBuffer.l();
								mStatusLine = null;
								SendNegotiateConnect();
								break;
						}
					}
				}
				catch (PgpException ex)
				{
					// A failed first request records the error, resets to disconnected in connect
					// mode 1, and closes the transport, ignoring close errors.
					djC(ex);

					if (mConnectMode == 1)
						mState = 0;
					try
					{
						Transport.k(false, false);
					}
					catch (PgpException)
					{
					}
				}
			}
		}

		internal void ProcessIncomingData(byte[] buffer, bool canFlush)
		{
			// Nothing is processed once base.Q is set.
			if (base.Q != null)
				return;

			if (mState == 2)
			{
				// ResponseText is null only while ReadUntil waits. Otherwise, including its
				// initial empty value, data goes to the data sink.
				if (ResponseText == null)
				{
					// With ReduceMemoryAllocation, only ReceiveChunkSize bytes of the buffer are
					// used, the count that DispatchChunks stores there.
					mInputBuffer.W(buffer, 0, ReduceMemoryAllocation ? ReceiveChunkSize : buffer.Length);
					// The read completes on canFlush, or when a length was requested and that many
					// bytes are buffered. Reading is then turned off, and DictionaryHelper.Y is
					// called on the lock object.
					if (canFlush || (mReadLength > 0 && mInputBuffer.O() >= mReadLength))
					{
						SetReadingEnabled(false);
						if (mReadTerminator == null)
							ResponseText = mInputBuffer.J();
						else
							ResponseText = StringHelper2.GA(mInputBuffer.b(), mReadTerminator);
						mInputBuffer.l();
						DictionaryHelper.Y(base.x);
					}
				}
				else
				{
					try
					{
						// Sink errors do not stop delivery: they are passed to djC, and the events
						// below still fire.
						if (mDataSink != null)
							mDataSink.uu(buffer, 0, ReduceMemoryAllocation ? ReceiveChunkSize : buffer.Length);
					}
					catch (Exception ex)
					{
						djC(ex);
					}
				}

				// After buffering or writing to the sink, the data is also raised as events, in
				// fixed-size pieces when a chunk length is set.
				if (mChunkLength > 0)
					DispatchChunks(buffer, 0, ReduceMemoryAllocation ? ReceiveChunkSize : buffer.Length, canFlush);
				else
					NotifyDataReceived(buffer, canFlush);
			}
			else
			{
				try
				{
					// On a direct connection, data that arrives before the state reaches 2 is
					// held. The loop calls DictionaryHelper.c with 100 while the transport's
					// marker is unchanged and the client is not closing, and it reprocesses the
					// data once connected.
					if (!(Firewall != null && Firewall.G() != 0 && Firewall.nb()))
					{
						object marker = Transport.E();
						while (marker == Transport.E() && mState != 3)
						{
							DictionaryHelper.c(base.x, 100);
							if (mState == 2)
							{
								ProcessIncomingData(buffer, canFlush);
								break;
							}
						}
					}
					else
					{
						// Every proxy type except Basic reports raw handshake data here;
						// HandleBasicResponse reports its own.
						if (Firewall.G() != 1)
							OnFirewallData(buffer);

						switch (Firewall.G())
						{
							case 1:
								HandleBasicResponse(buffer, canFlush);
								break;
							case 8:
								HandleDigestResponse(buffer, canFlush);
								break;
							case 4:
							case 5:
							case 11:
								HandleNtlmResponse(buffer, canFlush);
								break;
							case 2:
							case 10:
								HandleSocks4Reply(buffer, canFlush);
								break;
							case 3:
								HandleSocks5Reply(buffer, canFlush);
								break;
						}
					}
				}
				catch (PgpException ex)
				{
					djC(ex);
					// Handshake errors are handled as in OnConnectResult: the error is recorded,
					// the state is reset in mode 1, and the transport is closed.
					if (mConnectMode == 1)
						mState = 0;
					try
					{
						Transport.k(false, false);
					}
					catch (PgpException)
					{
					}
				}
			}
		}

		protected internal virtual void OnFirewallData(byte[] buffer)
		{
		}

		internal void OnConnectFailed(PgpException e)
		{
			// Resets the SSL stage. A failed connect raises the connection status with base.Q or a
			// generic error, while a drop after connecting raises OnDisconnected.
			// Firewall.R(false) runs in both cases.
			if (e != null)
				djC(e);
			Z();
			SslNegotiationStage = 0;
			if (mState == 1)
				OnConnectionStatus(base.Q == null ? new PgpException(32000, "Could not establish connection.") : base.Q);
			else if (mState != 0)
				OnDisconnected(base.Q);
			if (Firewall != null)
				Firewall.R(false);
		}

		internal void OnSslFailed(PgpException e)
		{
			// Reported only when the connection was established.
			if (mState == 2)
				djv(e);
		}

		internal void CheckSslState()
		{
			// The handshake counts as done once connected, except in reconnect mode 1, where it
			// waits for SSL stage 3.
			bool done = mState == 2;
			if (mReconnectMode == 1)
				done = SslNegotiationStage == 3;
			if (done)
				MarkHandshakeDone();
		}

		internal void ClearHandshakeFlag()
		{
			HandshakeDone = false;
		}

		/// <summary>
		/// Builds a TLS session for the chosen API, configures it from the fields, and hands it to
		/// the transport. When timeout is positive, it waits until SSL stage 3 or a state change
		/// and throws the session's own error if the connection dropped. With timeout 0 it returns
		/// at once and callbacks finish the work. The return value is always true.
		/// </summary>
		private bool NegotiateSsl(int timeout)
		{
			lock (base.x)
			{
				ValidateSslProvider();
				bool useInternal = ((CryptoSettings)this).b();
				try
				{
					mNegotiatingSsl = true;
					IBinaryStream session = null;
					PlatformSslContext platform = null;
					TlsProtocolHandler handler = null;
					if (!useInternal)
					{
						// The platform API is refused with error 702 when CryptoSettings.N() is
						// false.
						if (!CryptoSettings.N())
							throw new PgpException(702, "Functionality not available on " + Argon2Constants.U() + ".");
						platform = new PlatformSslContext(mSslClientMode, mUseDefaultCredentials, GetSslCipherStrength(), GetSslProviderName(), GetSslCertChainFlags(), mReuseSslSession, CertChainFlags, mEnableSslExternal);
						platform.N(mAlpn);
						platform.I(mSslOptions);
						session = platform;

						// A cached user context of the other API's session type is dropped, so it
						// is not handed to this session.
						if (!(mUserContext == null || mUserContext is PlatformSessionData))
							mUserContext = null;
						Open("Using platform security API.");
					}
					else
					{
						// Several fields go to handler options with other names, for example
						// mAllowPlatformAes to SetSniEnabled, mLogSslPackets to SetAllowLegacy and
						// SslMaxReceiveSize to SetDhKeySize. Trace a field by these calls, not by
						// its name.
						handler = new TlsProtocolHandler(mSslClientMode, GetSslCertChainFlags());
						handler.SetSniEnabled(mAllowPlatformAes);
						handler.SetSignatureAlgorithms12(mTls12SignatureAlgorithms);
						handler.SetSupportedGroups12(mTls12SupportedGroups);
						handler.SetSignatureAlgorithms13(mTls13SignatureAlgorithms);
						handler.SetSupportedGroups13(mTls13SupportedGroups);
						handler.SetKeyShareGroups(mTls13KeyShareGroups);
						handler.SetApplicationProtocols(mAlpn);
						handler.SetAlpnBytes(mSslExtensions);
						handler.SetAllowWeakDh(mAllowWeakDhKeys);
						handler.SetDhKeySize(SslMaxReceiveSize);
						handler.SetCrlUrl(mCaCertFilePaths);
						handler.SetAllowLegacy(mLogSslPackets);
						handler.SetClientCertFile(mCaCerts);
						handler.SetTicketOptions(mSslOptions);
						handler.SetVerifyCertificates(mVerifyCertificates);
						handler.SetName(mServerCaCerts);
						handler.SetKeyLogFile(mSslKeyLogFile);
						session = handler;

						if (!(mUserContext == null || mUserContext is CachedSession))
							mUserContext = null;
						Open("Using internal security API.");
					}

					// Cipher suites are checked against the API in use before the session is
					// started.
					ValidateCipherSuites(useInternal, SslEnabledCipherSuites);
					session.SetValue(this);
					session.WriteValue(SslServerCertificate);
					session.WriteFlag(IsAuthenticated());
					session.WriteObject(mUserContext);
					session.WriteEntry(mClientCertCallback);
					session.WriteNumber(SslEnabledProtocols);
					// In client mode, the name sent to the session is mCertSubjectName, or the
					// remote host when that is empty. In server mode it is the local host.
					session.WriteKey(mSslClientMode ? (StringHelper2.Ha(mCertSubjectName) ? GetRemoteHost() : mCertSubjectName) : GetLocalHost());
					session.SetFlag(mReuseSslSession);
					session.SetOption(useInternal ? mEnableSslInternal : mEnableSslExternal);
					session.WriteName(SslEnabledCipherSuites);
					session.SetEnabled(mEnableRenegotiation);
					session.SetName(mServerCaCerts);
					Transport.SendPacket(session);

					if (timeout > 0)
					{
						// The deadline is timeout * 1000 added to ArrayUtil.t(), and each pass
						// waits for the time left.
						long deadline = ArrayUtil.t() + timeout * 1000;
						int initialStatus = mState;
						while (SslNegotiationStage != 3 && mState == initialStatus)
							WaitWithTimeout((int)(deadline - ArrayUtil.t()));

						// A return to state 0 means the peer dropped. The platform context's or
						// handler's recorded error is thrown when there is one; otherwise error
						// 32000 is thrown.
						if (mState == 0)
						{
							if (!useInternal)
							{
								if (platform.q() != null)
									throw platform.q();
							}
							else
							{
								if (handler.lastError != null)
									throw handler.lastError;
							}
							throw new PgpException(32000, "Remote host disconnected during SSL negotiation.");
						}

						// The negotiated cipher text is recorded only on the timed path.
						if (!useInternal)
							mNegotiatedCipherInfo = platform.S();
						else
							mNegotiatedCipherInfo = handler.GetNegotiatedProtocols();
					}

					return true;
				}
				finally
				{
					mNegotiatingSsl = false;
				}
			}
		}

		public void ValidateSslProvider()
		{
			string errMsg;
			// Provider 1 conflicts with CryptoSettings.y being false. Provider 1 with both 12288
			// protocol bits and the unavailable bit in ewc throws error 202, unless
			// IgnoreUnsupportedTLSVersions is set.
			if (!CryptoSettings.y && SslProvider == 1)
				throw new PgpException(202, "The value set for SSLProvider is not compatible with the value set for UseInternalSecurityAPI");
			if (SslProvider == 1 && (GetSslEnabledProtocols() & 12288) == 12288 && (ewc & 2) == 2)
			{
				errMsg = "TLS1.3 is not supported on the current version of Windows.";
				if (!mIgnoreUnsupportedTlsVersions)
					throw new PgpException(202, errMsg);
			}
		}

		private bool IsTls13Available()
		{
			// Computed once per process and then read from the static cache.
			if (sTls13Available < 0)
				sTls13Available = CheckWindowsTls13() ? 1 : 0;
			return sTls13Available > 0;
		}

		public bool CheckWindowsTls13()
		{
			// False when CryptoSettings.N() is false. Otherwise the major version must be 10 or
			// more, and version[2] must be at least 20348 when isServer is true, or at least 22000
			// when it is false. For example, 10.0.19045 with isServer false gives false.
			if (!CryptoSettings.N())
				return false;
			bool isServer = NativeCertApi.k();
			int[] version = NativeCertApi.c();
			return version[0] >= 10 && ((isServer && version[2] >= 20348) || (!isServer && version[2] >= 22000));
		}

		protected internal void ValidateSslProtocols()
		{
			ValidateSslProvider();
			// Only effective mode 1 with the internal API is checked. The 48 bits are refused as
			// SSL 3.0 and the 12 bits as SSL 2.0, with a combined message when both are set.
			if (EffectiveReconnectMode == 1 && ((CryptoSettings)this).b())
			{
				if ((SslEnabledProtocols & 48) != 0 && (SslEnabledProtocols & 12) != 0)
					throw new PgpException(278, "Unsupported SSL protocols enabled: SSL 3.0, SSL 2.0");
				if ((SslEnabledProtocols & 48) != 0)
					throw new PgpException(278, "Unsupported SSL protocol enabled: SSL 3.0");
				if ((SslEnabledProtocols & 12) != 0)
					throw new PgpException(278, "Unsupported SSL protocol enabled: SSL 2.0");
			}
		}

		public static void ValidateCipherSuites(bool useInternal, string cipherSuites)
		{
			// * (after trimming) allows everything. Otherwise the list is split on ; and each name
			// must be known to the API in use, or error 202 names the first bad one. The platform
			// check upper-cases each name first.
			if (StringHelper2.GM(cipherSuites.Trim(), "*"))
				return;

			string[] suites = StringHelper2.U(cipherSuites, ";", true);
			for (int index = 0; index < suites.Length; index++)
			{
				bool valid;
				if (useInternal)
				{
					valid = KeyDeriver.A(suites[index], CryptoSettings.evv) > 0;
				}
				else
				{
					if (!CryptoSettings.N())
						throw new PgpException(702, "Functionality not available on " + Argon2Constants.U() + ".");
					uint suiteId = 0u;
					valid = TryGetCipherSuiteId(suites[index].ToUpper(), ref suiteId);
				}
				if (!valid)
					throw new PgpException(202, "Invalid SSLEnabledCipherSuites Value: " + suites[index] + ".");
			}
		}

		private void CompleteConnection()
		{
			// Status events announce the firewall, when active, and then the remote host, before
			// TLS setup starts.
			H();
			if (IsFirewallActive())
				NotifyStatus("Firewall connection complete.", null);
			NotifyStatus("Remote host connection complete.", null);
			StartSslIfNeeded();
		}

		private void StartSslIfNeeded()
		{
			try
			{
				// Reading is switched off with Transport.D(false), the call SetReadingEnabled
				// makes for false, while TLS is set up.
				Transport.D(false);
				bool ready = true;
				// The timeout is ewf when base.e is nonzero, otherwise 20. A positive connect
				// timeout overrides both.
				int timeout = base.e != 0L ? ewf : 20;
				if (GetConnectTimeout() > 0)
					timeout = GetConnectTimeout();

				switch (EffectiveReconnectMode)
				{
					// Mode 1 negotiates TLS at once.
					case 1:
						ready = NegotiateSsl(timeout);
						break;
					case 2:
						// Mode 2 at stage 1 moves to stage 2, sets CryptoSettings.evr as
						// terminators, turns reading back on and returns without reporting the
						// connection. A later call at stage 2 negotiates. Any other mode or stage
						// needs no TLS here.
						if (SslNegotiationStage == 1)
						{
							SslNegotiationStage = 2;
							Transport.k(CryptoSettings.evr);
							Transport.D(true);
							return;
						}
						if (SslNegotiationStage == 2)
							ready = NegotiateSsl(timeout);
						break;
				}

				// Once ready, the user's line settings return, the connected status is raised,
				// reading follows mReadingEnabled again, and DictionaryHelper.Y is called on the
				// lock object.
				if (ready)
				{
					RestoreLineSettings();
					OnConnectionStatus(null);
					Transport.D(mReadingEnabled);
					DictionaryHelper.Y(base.x);
				}
			}
			catch (Exception ex)
			{
				djC(ex);
				OnConnectionStatus(q());
				try
				{
					Transport.k(false, false);
				}
				catch (PgpException)
				{
				}
			}
		}

		protected internal virtual void WaitForEventQueue()
		{
			// DictionaryHelper.Y is called on the lock object first. The loop then calls
			// DictionaryHelper.c in steps of 20 until mEventQueue.J() is true or base.Q is set.
			DictionaryHelper.Y(base.x);
			while (base.Q == null && !mEventQueue.J())
				DictionaryHelper.c(base.x, 20);
		}

		private void DispatchChunks(byte[] buffer, int index, int length, bool canFlush)
		{
			// Appends the new bytes and raises events of exactly mChunkLength bytes while that
			// many are buffered; a shorter remainder waits for more data. With a length of 4 and
			// 10 bytes buffered, two events of 4 are raised and 2 bytes stay. With length 0,
			// everything buffered goes out in one event with the caller's canFlush.
			mDispatching = true;
			try
			{
				if (buffer != null && length > 0)
					mChunkBuffer.Y(buffer, index, index + length);

				while (mChunkBuffer.O() >= mChunkLength && mChunkBuffer.O() > 0)
				{
					if (mChunkLength > 0)
					{
						byte[] current = mChunkBuffer.R(0, mChunkLength);
						mChunkBuffer = mChunkBuffer.N(0, mChunkLength);

						// ReceiveChunkSize records each event's size, which ProcessIncomingData
						// uses when ReduceMemoryAllocation is on.
						if (ReduceMemoryAllocation)
							ReceiveChunkSize = current.Length;

						NotifyDataReceived(current, false);
					}
					else
					{
						buffer = mChunkBuffer.b();
						mChunkBuffer.l();
						if (ReduceMemoryAllocation)
							ReceiveChunkSize = buffer.Length;
						NotifyDataReceived(buffer, canFlush);
					}
				}
			}
			finally
			{
				mDispatching = false;
			}
		}

		public override void Close()
		{
			// Closes without throwing PgpException, then calls aQ() under the same lock.
			lock (base.x)
			{
				try
				{
					ConnectCore(false, false);
				}
				catch (PgpException)
				{
				}
				aQ();
			}
		}

		internal void NotifyLog(string message)
		{
			Open(message);
		}

		public virtual void OnReconnectModeChanged()
		{
		}

		public virtual void Open(string message)
		{
			// Log text is queued and waited for when base.E is set and DictionaryHelper.I()
			// differs from it; otherwise it goes straight to mStreamWriter, if one is assigned.
			if (base.E != null && (object)DictionaryHelper.I() != (object)base.E)
			{
				mEventQueue.J(message);
				WaitForEventQueue();
			}
			else if (mStreamWriter != null)
			{
				mStreamWriter.Open(message);
			}
		}

		internal void NotifyCertificateValidation(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			WriteBlock(certificate, subject, issuer, status, accept);
		}

		public virtual void WriteBlock(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			// Same queueing rule as Open: from another context, the check is queued and waited
			// for.
			if (base.E != null && (object)DictionaryHelper.I() != (object)base.E)
			{
				mEventQueue.G(certificate, subject, issuer, status, accept);
				WaitForEventQueue();
				return;
			}

			// accept[0] carries the decision in and out. AcceptAnyServerCert forces true.
			// Otherwise a thumbprint from mSslCertificate, then one from SslClientCertificate,
			// accepts the received certificate when it equals TlsUtilities.AnyLabel or matches the
			// received thumbprint. Each check is skipped when accept[0] is already true or the
			// thumbprint is empty.
			Certificate expected = GetCurrentCertificate();
			Certificate received = new Certificate(certificate);
			byte[] thumbprint;
			if (mAcceptAnyServerCert)
			{
				accept[0] = true;
			}
			else if (expected != null)
			{
				thumbprint = expected.Lk();
				if (!accept[0] && thumbprint.Length > 0)
				{
					if (StringHelper2.GG(thumbprint, TlsUtilities.AnyLabel))
						accept[0] = true;
					else
						accept[0] = StringHelper2.GH(thumbprint, received.Lk());
				}
			}

			if (!accept[0] && SslClientCertificate != null)
			{
				thumbprint = SslClientCertificate.Lk();
				if (thumbprint.Length > 0)
				{
					if (StringHelper2.GG(thumbprint, TlsUtilities.AnyLabel))
						accept[0] = true;
					else
						accept[0] = StringHelper2.GH(thumbprint, received.Lk());
				}
			}

			// The received certificate is kept for GetServerCertificate. The stream writer, when
			// assigned, sees the accept flag last and may change it.
			mServerCertificate = received;
			if (mStreamWriter != null)
				mStreamWriter.WriteBlock(certificate, subject, issuer, status, accept);
		}

		public virtual void OnSslHandshakeDone(PgpException error)
		{
			// Same queueing rule as Open.
			if (base.E != null && (object)DictionaryHelper.I() != (object)base.E)
			{
				mEventQueue.t(error);
				WaitForEventQueue();
				return;
			}

			// On success, the transport's session object replaces mUserContext. When it is
			// non-null and differs from the previous context, the old mSessionHandle is disposed
			// if it is IDisposable, and then replaced.
			if (error == null)
			{
				NotifyStatus("SSL handshake complete.", base.Q);
				if (Transport.Al() != null)
				{
					object session = Transport.Al().ReadObject();
					if (session != null && !session.Equals(mUserContext))
					{
						if (mSessionHandle is IDisposable)
							((IDisposable)mSessionHandle).Dispose();
						mSessionHandle = session;
					}
					mUserContext = session;
				}
			}
			else
			{
				// On failure, the error is recorded and the connection closed, ignoring close
				// errors.
				djC(error);
				NotifyStatus("SSL connection broken.", base.Q);
				try
				{
					ConnectCore(false, false);
				}
				catch (PgpException)
				{
				}
			}
			// The status is raised when connected or on error. Stage 3 then ends the wait in
			// NegotiateSsl.
			if (mState == 2 || error != null)
				OnConnectionStatus(error);
			SslNegotiationStage = 3;
		}

		internal void NotifySslResult(PgpException error, object sender, object state)
		{
			// Reports the outcome as a status event; FinishSsl then completes the step and starts
			// receiving.
			if (error != null)
			{
				djC(error);
				NotifyStatus("SSL connection broken.", base.Q);
			}
			else
			{
				NotifyStatus("SSL handshake complete.", base.Q);
			}
			FinishSsl(error, sender, state, true);
		}

		internal void FinishSsl(PgpException error, object sender, object state, bool startReceive)
		{
			// When base.Q is not set, Transport.US(true) is called and receiving starts if
			// requested. When it is set, the connection is closed quietly.
			if (base.Q == null)
			{
				Transport.US(true);
				if (startReceive)
					Transport.StartReceive();
			}
			else
			{
				try
				{
					ConnectCore(false, false);
				}
				catch (PgpException)
				{
				}
			}
			if (mState == 2 || error != null)
				OnConnectionStatus(error);
			SslNegotiationStage = 3;
		}

		private void MarkHandshakeDone()
		{
			HandshakeDone = true;
			NotifyReadComplete();
		}

		public virtual void OnCertificateSelected(string subject, string issuer, string[] list)
		{
		}

		public void NotifyStatus(string message, PgpException error)
		{
			// The status is queued only when SynchronizeConnectionStatusEvent is set and the call
			// comes from another context. Otherwise it goes straight to NotifyResponse, with code
			// 0 and OK, or with the error's D() and I().
			if (mSyncStatusEvent && base.E != null && (object)DictionaryHelper.I() != (object)base.E)
			{
				mEventQueue.c(message, error);
				WaitForEventQueue();
			}
			else if (error == null)
			{
				NotifyResponse(message, 0, "OK", "");
			}
			else
			{
				NotifyResponse(message, error.D(), error.I(), "");
			}
		}

		public void OnConnectionStatus(PgpException error)
		{
			if (base.E != null && (object)DictionaryHelper.I() != (object)base.E)
			{
				mEventQueue.E(error);
				WaitForEventQueue();
				return;
			}

			// Success sets state 2 and an error sets state 0, and Firewall.R receives whether the
			// state is 2. A successful proxied connection also marks the handshake done.
			mState = error == null ? 2 : 0;
			if (Firewall != null)
				Firewall.R(mState == 2);
			if (error != null)
			{
				NotifyConnectionClosed(error.D(), error.I());
			}
			else
			{
				NotifyConnectionClosed(0, "OK");
				if (IsFirewallActive())
					MarkHandshakeDone();
			}
		}

		public virtual void OnDisconnected(PgpException error)
		{
			if (base.E != null && (object)DictionaryHelper.I() != (object)base.E)
			{
				mEventQueue.A(error);
				WaitForEventQueue();
				return;
			}

			// Resets the SSL stage and the state, clears Firewall.R and raises a status event. The
			// disconnect event then follows, with code 0 and OK when there is no error.
			SslNegotiationStage = 0;
			mState = 0;
			if (Firewall != null)
				Firewall.R(false);
			NotifyStatus("Remote host disconnected.", error);
			if (error != null)
				NotifyDisconnect(error.D(), error.I());
			else
				NotifyDisconnect(0, "OK");
		}

		/// <summary>
		/// This and the following Notify methods forward to mEventTarget and do nothing when no
		/// target is assigned.
		/// </summary>
		public virtual void NotifyConnectionClosed(int code, string description)
		{
			if (mEventTarget != null)
				mEventTarget.WriteKeyValue(code, description);
		}

		public virtual void NotifyResponse(string message, int code, string description, string extra)
		{
			if (mEventTarget != null)
				mEventTarget.WriteQualified(message, code, description);
		}

		public virtual void NotifyDataReceived(byte[] data, bool canFlush)
		{
			if (mEventTarget != null)
				mEventTarget.WriteBuffer(data, canFlush);
		}

		public virtual void OnRawData(int code, byte[] data)
		{
		}

		public override void NotifyError(int code, string description)
		{
			if (mEventTarget != null)
				mEventTarget.WriteEnd(code, description);
		}

		public virtual void NotifyReadComplete()
		{
			if (mEventTarget != null)
				mEventTarget.Complete();
		}

		public virtual void NotifyDisconnect(int code, string description)
		{
			if (mEventTarget != null)
				mEventTarget.WriteIndexed(code, description);
		}

		public virtual void LogEvent(int level, string message, string category)
		{
		}

		#endregion Firewall Support

		#endregion Public
	}
}
