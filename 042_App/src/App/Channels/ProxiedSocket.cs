/*
 * Runs one TCP connection as a state machine that can go through an HTTP CONNECT proxy (plain,
 * challenge-response or NTLM/Negotiate) or a SOCKS 4, 4a or 5 proxy, can then start SSL, and hands
 * received data to an attached event handler. Connect and ConnectCore set state 1 and start the
 * transport. OnProxyStateChanged sends the first proxy request, and ProcessReceivedData routes
 * each reply to that proxy type's parser until OnProxyConnected runs UpgradeConnection and
 * OnConnected sets state 2. Most setters and all send paths lock the shared abn object, and many
 * are refused unless state is 0 (idle) or 3 (closing). When abu is set and qh.D() differs from it,
 * the event methods queue through the dispatcher and wait in WaitUntilIdle.
 */
using System;
using System.IO;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Net.Security;
using System.Threading;
using System.Security.Cryptography;
namespace App.Channels {
	/// <summary>
	/// Holds all per-connection state. ChannelBase supplies the members used here without
	/// declaration: abn, locked by setters and send paths; o, compared with zero to decide
	/// blocking; abr and d, used in the timeout-reset pattern; abu, the thread field checked by the
	/// event methods; and U, the stored error checked before data is processed.
	/// </summary>
	internal class ProxiedSocket : ChannelBase, fP, TraceSink {
		// SOCKS 5 errors and descriptions
		private static string[] socks5Errors = {"", "General SOCKS server failure.", "Connection not allowed by ruleset.", "Network unreachable.", "Host unreachable.", "Connection refused.", "TTL expired.", "Command not supported.", "Address type not supported."};

		// SOCKS 4 errors and descriptions
		private static string[] socks4Errors = {"", "Request rejected or failed.", "Request rejected because SOCKS server cannot connect to identd on the client.", "Request rejected because the client program and identd report different user-ids."};

		/// <summary>
		/// Pushed to transport.BB by ApplySocketOptions and, while connected, by SetFlushOnWrite.
		/// OnProxyStateChanged and the proxy parsers override the transport's value during proxy
		/// negotiation.
		/// </summary>
		private bool singleLineMode = false;
		/// <summary>
		/// SendSecureDataCore compares a configured certificate's G() bytes with this value through
		/// PemEncoder.Q. A match accepts any server certificate.
		/// </summary>
		private static byte[] wildcardThumbprint = PemEncoder.IF("*");


		// states for this state machine	
		private int state = 0;
		/// <summary>
		/// Step of the current proxy handshake. Each Process*Reply method switches on it, and
		/// ConnectCore resets it to 0. SOCKS5 uses 1 for the greeting, 2 for credentials, 3 for the
		/// command reply and 4 for the address tail. The HTTP flows use 1 to 6 as traced in their
		/// methods.
		/// </summary>
		private int proxyStep = 0;

		/// <summary>
		/// 1 when ConnectCore runs blocking and loops until the state changes, 2 otherwise. After a
		/// proxy error, only the blocking mode drops state straight to 0.
		/// </summary>
		private int connectSyncMode = 0;

		/// <summary>
		/// Desired receive flag. It reaches transport.nZ immediately only while connected;
		/// otherwise UpgradeConnection applies it once the connection completes.
		/// </summary>
		private bool receiveEnabled = true;
		/// <summary>
		/// Pushed to transport.BH by ApplySocketOptions and SetSendHeader. Proxy negotiation
		/// temporarily replaces the transport's value.
		/// </summary>
		private byte[] sendHeader = ErrorReporter.H;
		private int maxLineLength = 2048;

		private int remotePort = 0;

		private string remoteHost = "";

		/// <summary>
		/// localHost and localPort are filled from a SOCKS5 BIND reply in ReadSocks5Address.
		/// GetLocalHost and GetLocalPort prefer them over the transport's values only while
		/// connected and non-empty.
		/// </summary>
		internal protected int localPort = 0;
		internal protected string localHost = "";
		/// <summary>
		/// Collects the address from a SOCKS5 reply, and only in listener mode. null means no bound
		/// address is expected, which ReadSocks5Address takes as the signal to finish. An empty
		/// string marks a domain name, a trailing dot an IPv4 address and a trailing colon an IPv6
		/// one.
		/// </summary>
		private string socksBoundAddress = "";
		protected Rh transport;
		internal protected string domain = "";
		/// <summary>
		/// Created on the first GenerateNtlmToken call and reused for every later token on this
		/// instance.
		/// </summary>
		private ql ntlmAuthenticator = null;

		private bool noLmResponse = true;
		internal protected bool useSystemSspi = false;
		internal protected bool extendedProtection = false;
		private string kerberosSpn = "";
		/// <summary>
		/// SetFirewallSettings may set this to null. Null or type 0 means a direct connection, and
		/// ApplySetting recreates the object for any Firewall* key. Type values dispatched on: 1
		/// HTTP CONNECT, 2 SOCKS4, 3 SOCKS5, 4 NTLM, 5 Negotiate, 6 SOCKS4a, 8 the httpAuth flow.
		/// </summary>
		internal protected Rx firewallSettings = new Rx();
		/// <summary>
		/// Extra bytes written right after the first CONNECT request in the type 1, 4, 5 and 8
		/// flows. They can be replaced only while idle or closing.
		/// </summary>
		private byte[] proxyAuthBytes = ErrorReporter.H;
		/// <summary>
		/// Transport line-mode flag captured by OnProxyStateChanged before proxy negotiation.
		/// Together with savedSendHeader, it is restored explicitly only by ProcessDigestReply at
		/// its step 5.
		/// </summary>
		private bool savedSingleLineMode = false;

		private byte[] savedSendHeader = ErrorReporter.H;
		private RB httpAuth = new RB();
		private ByteBuffer lineBuffer = new ByteBuffer();
		private ByteBuffer proxyBuffer = new ByteBuffer();
		/// <summary>
		/// Body accounting for HTTP proxy replies. contentLength comes from a Content-Length header
		/// or a chunk-size line, contentRead counts what has been consumed, and chunked is set by a
		/// Transfer-Encoding header in the NTLM flow.
		/// </summary>
		private int contentLength = 0;
		private int contentRead = 0;
		private bool chunked = false;
		/// <summary>
		/// null while the first line of the CONNECT reply is still arriving. ProcessHttpTunnelReply
		/// then sets it to that line without its trailing CR.
		/// </summary>
		private byte[] statusLine = ErrorReporter.H;
		/// <summary>
		/// When true, SendSocks5Command sends BIND instead of CONNECT. It is set through
		/// SetCloseAfterTransfer and the FirewallListener setting.
		/// </summary>
		private bool firewallListener = false;
		private RZ dispatcher = null;
		/// <summary>
		/// Only ReportStatus checks this flag. When false, status is raised on the calling thread
		/// even if abu is set.
		/// </summary>
		private bool fireStatusFromMainThread = false;
		private DataStream dataStream = null;
		internal protected bool closeStreamAfterTransfer = true;
		/// <summary>
		/// Never reassigned in this class, so enabling single-line mode always disables receiving
		/// as well.
		/// </summary>
		private bool pauseOnSingleLine = true;
		/// <summary>
		/// Every SendData call resets this to false. While it is true, ReadStream adds each block's
		/// size to bytesSent.
		/// </summary>
		private bool countSentBytes = false;
		private bool proxyPassthrough = false;
		private int bytesSent = 0;
		/// <summary>
		/// When above zero, a connect runs blocking, and this value replaces o for the duration of
		/// ConnectCore.
		/// </summary>
		private int connectionTimeout = 0;
		private CertBlob lastCertificate = null;
		internal String sslAlgorithmList = "*";
		/// <summary>
		/// Passed to SetCredentialUsage in StartSsl. The SSLEnabledProtocols setting reads and
		/// writes it.
		/// </summary>
		internal int sslProtocolFlags = 4032;
		internal int sslCipherStrength = 40;
		internal int sslSecurityFlags = 0;
		internal int certChainFlags = 0;
		/// <summary>
		/// credentials is handed to each new secure channel and replaced by the channel's
		/// credentials after a successful handshake. ownedCredentials holds the last replacement
		/// that differed, and it is disposed when replaced again or in Dispose2.
		/// </summary>
		private Object credentials = null;
		private Object ownedCredentials = null;
		private NotificationArgs notificationArgs=null;
		/// <summary>
		/// True while StartSsl runs. It keeps ConnectCore's blocking loop pumping even after state
		/// has moved on.
		/// </summary>
		private bool negotiating  = false;
		private string tls12SignatureAlgorithms="sha1-rsa,sha1-dsa,sha224-rsa,sha224-dsa,sha256-rsa,sha256-dsa,sha384-rsa,sha384-dsa,sha512-rsa,sha512-dsa";
		private bool allowWeakDhKeys = false;
		internal int sslReadBufferSize = 1024;
		public string sslProvider = "*";
		private CertBlob sslCertificate = null;		
		internal protected CertBlob remoteCertificate = null;
		internal protected CertBlob localCertificate = null;
		/// <summary>
		/// 0 after a reset. 1 and 2 are read by UpgradeConnection in mode 2. 3 is set once a
		/// handshake completes or its session closes, and StartSsl waits for 3.
		/// </summary>
		internal protected int sslState = 0;
		/// <summary>
		/// Requested mode, which cannot change while connecting or connected. ResolveMode copies it
		/// to effectiveMode at each connect and turns 0 into 1. UpgradeConnection treats 3 as
		/// plain, 1 as immediate SSL and 2 as SSL decided by sslState.
		/// </summary>
		private int connectionMode = 3;

		internal protected int effectiveMode = 3;
		private bool sslClientMode = true;
		private bool useDefaultCredentials = false;
		private bool reuseSslSession = false;
		private bool sslIncludeCertChain = false;
		private bool acceptAnyServerCert = false;
		private bool sslEnableRenegotiation = true;
		private TraceSink traceSink = null;
		/// <summary>
		/// null while WaitForReply is waiting. ProcessReceivedData fills it from lineBuffer, and
		/// WaitForReply's loop ends when it becomes non-null.
		/// </summary>
		internal protected string lastResponse = "";
		private String responseEncoding = null;
		private Rq eventHandler = null;
		/// <summary>
		/// True when the attached handler is a TraceSink. The constructor then starts with
		/// connectionMode 0, which ResolveMode turns into 1.
		/// </summary>
		internal protected bool isSubHandler = false;
		protected bool raiseProxyReadErrors = true;
		private bool ntlmV2 = false;
		/// <summary>
		/// Byte count that completes a WaitForReply response without a line end. 0 means only a
		/// complete line does.
		/// </summary>
		private int responseLength = 0;
		/// <summary>
		/// When above zero, DeliverRecords cuts received data into records of exactly this many
		/// bytes.
		/// </summary>
		private int recordLength = 0;
		private ByteBuffer recordBuffer = new ByteBuffer();
		private string httpErrorEncoding = "UTF-8";

		// constructor :  creates the control.
		public ProxiedSocket(object handler, Socket socket, object owner): base(owner) {
			// Must run first, because the next line reads the isSubHandler value it sets.
			AttachHandler(handler);
			if(isSubHandler) connectionMode = 0;						
			dispatcher = new RZ(this);
			transport = new Rv(this, socket, owner);			
			// With an already accepted socket, the remote host and port are read from it through
			// qh.
			if (socket!= null) { 
				remoteHost = qh.I(socket); 
				remotePort = qh.l(socket); 
			}
			// Turns on extended protection by default for Windows NT with a major version above 6,
			// or major 6 with a minor above 0. For example, 6.0 leaves it false, while 6.1 and
			// 10.0 set it.
			if(System.Environment.OSVersion.Platform == PlatformID.Win32NT && (System.Environment.OSVersion.Version.Major > 6 || (System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor>0))) this.extendedProtection = true;
		}

		public virtual void AttachHandler(object handler) {
			if(handler is Rq) eventHandler=(Rq)handler;
			if(handler is TraceSink) traceSink=(TraceSink)handler;
			// Depends only on the TraceSink test. A handler that is only an Rq gets events through
			// eventHandler but leaves isSubHandler false.
			isSubHandler = (handler is TraceSink);
		}

		public virtual void DetachHandler() {
			// isSubHandler keeps its last value.
			eventHandler=null;
			traceSink=null;
		}
		// ------------------------------------------- //
		// CONTROL : Public & internal methods         //
		// ------------------------------------------- //
		public override void Dispose2(bool disposing) {
			// Disconnects first unless abm is set. Any failure is swallowed so the transport and
			// owned credentials are still disposed.
			if (disposing && !abm) {
				try {
					ConnectCore(false, false);
				} catch (Exception) {
				}
			}
			if (transport != null && transport is IDisposable) {
				((IDisposable)transport).Dispose();
			}
			if (ownedCredentials is IDisposable) {
				((IDisposable)ownedCredentials).Dispose();
			}
			base.Dispose2(disposing);
		}

		/// <summary>
		/// Each key is read when setting.u() is true, returning the current value as a string;
		/// otherwise it is written and an empty string is returned. Unmatched keys go to the base
		/// class. For example, reading MaxLineLength with the default returns "2048".
		/// </summary>
		protected internal override string ApplySetting(qN setting) {
			if (setting.G("Domain")) {
				if (setting.u()) return domain;
				domain = setting.a();
			} else if (setting.G("LocalHost")) {
				if (setting.u()) return GetLocalHost();
				SetLocalHost(setting.t());
			} else if (setting.G("LocalPort")) {
				if (setting.u()) return "" + GetLocalPort();
				SetLocalPort(setting.k());
			} else if (setting.G("FirewallData")) {
				if (setting.u()) return PemEncoder.IL(GetProxyAuthBytes());
				SetProxyAuthBytes(PemEncoder.IF(setting.a()));
			} else if (setting.G("FirewallListener")) {
				// FirewallListener reads and writes firewallListener through the
				// CloseAfterTransfer accessors, not closeStreamAfterTransfer.
				if (setting.u()) return "" + GetCloseAfterTransfer();
				SetCloseAfterTransfer(setting.D());
			} else if (setting.G("SingleLineMode")) {
				if (setting.u()) return "" + GetFlushOnWrite();
				SetFlushOnWrite(setting.D());
			} else if (setting.G("TcpNoDelay")) {
				if (setting.u()) return "" + GetTcpNoDelay();
				SetTcpNoDelay(setting.D());
			} else if (setting.G("InBufferSize")) {
				if (setting.u()) return "" + GetInBufferSize();
				SetInBufferSize(setting.k());
			} else if (setting.G("OutBufferSize")) {
				if (setting.u()) return "" + GetOutBufferSize();
				SetOutBufferSize(setting.k());
			} else if (setting.G("MaxLineLength")) {
				if (setting.u()) return "" + GetMaxLineLength();
				SetMaxLineLength(setting.k());
			} else if (setting.G("UseHTTPPolicyFileMethod")) {
				if (setting.u()) return "" + GetUseHttpPolicyFileMethod();
				SetUseHttpPolicyFileMethod(setting.D());
			} else if (setting.G("hf13FireConnectionStatusFromMainThread")) {
				if (setting.u()) return "" + fireStatusFromMainThread;
				fireStatusFromMainThread=setting.D();
			} else if (setting.G("HF12FireFromMasterThread")) {
				if (setting.u()) return "" + base.f();
				base.V(setting.D());
			} else if (setting.G("UseIPv6")) {
						if (setting.u()) return "" + GetUseIPv6();
						SetUseIPv6(setting.D());
			} else if (setting.G("MaxTransferRate")) {
				if (setting.u()) return "" + GetMaxTransferRate();
				SetMaxTransferRate(setting.j());
			} else if (setting.G("RecvBufferSize")) {
					// RecvBufferSize applies only when transport is an Rv. Otherwise both the read
					// and the write fall through to the empty return.
					if (transport is Rv) {
						Rv socketTransport = (Rv)transport;
						if (setting.u()) return "" + socketTransport.y();
						socketTransport.E(setting.k());
					}
			} else if (setting.G("RaiseProxyReadErrors")) {
				if (setting.u()) return "" + raiseProxyReadErrors;
				raiseProxyReadErrors=setting.D();
			} else if (setting.G("IgnoreResetErrors")) {
				if (setting.u()) return "" + transport.Bi();
				transport.Bi(setting.D());
			} else if (setting.G("MustUseThreadPool")) {				
				if (setting.u()) return "" + transport.BA();				
				transport.BA(setting.D());
			}	else if (setting.G("Blocking")) {				
				if (setting.u()) return "" + transport.HJ();				
				transport.Bw(setting.D());
			} else	if (setting.G("ForceDisconnectOnSSLExpiredContext")) {
				// This key maps to the transport's BL and Br members through GetBlocked and
				// SetBlocked.
				if (setting.u())
					return ""+GetBlocked();
				SetBlocked(setting.D());
			} else if (setting.G("CertChainFlags")) {
				if (setting.u()) return "" + certChainFlags;
				certChainFlags = setting.k();
			} else if (setting.G("GracefullyShutDownSSL")) {
				if (setting.u()) return "" + transport.Bs();
				transport.BU(setting.D());
			} else if (setting.G("SSLAlgorithmList")) {
				if (setting.u()) return GetSslAlgorithmList();
				SetSslAlgorithmList(setting.a());
			}else if (setting.G("TLS12SignatureAlgorithms")) {
				if (setting.u()) return tls12SignatureAlgorithms;
				// The list is validated before it is stored, so an invalid value throws error 202
				// and keeps the previous list.
				tls12SignatureAlgorithms=ValidateSignatureAlgorithms(setting.a());
			}else if (setting.G("AllowWeakDHKeys")) {
				if (setting.u()) return "" + allowWeakDhKeys;
				allowWeakDhKeys=setting.D();
			}else if (setting.G("SSLSecurityFlags")) {
				if (setting.u()) return "" + GetSslSecurityFlags();
				SetSslSecurityFlags(setting.k());
			}else if (setting.G("SSLIncludeCertChain")) {
				if (setting.u()) return "" + GetSslIncludeCertChain();
				SetSslIncludeCertChain(setting.D());
			}else if (setting.G("SSLEnabledCipherSuites")) {
				// A second name for sslAlgorithmList. StartSsl passes that list to
				// SetCertificateSubject.
				if (setting.u()) return GetSslAlgorithmList();
				SetSslAlgorithmList(setting.a());
			} else if (setting.G("ReuseSSLSession")) {
				if (setting.u()) return "" + GetReuseSslSession();
				SetReuseSslSession(setting.D());
			} else if (setting.G("SSLProvider")) {
				if (setting.u()) return GetSslProvider() ?? "";
				SetSslProvider(setting.t());
			} else if (setting.G("SSLCipherStrength")) {
				if (setting.u()) return "" + GetSslCipherStrength();
				SetSslCipherStrength(setting.k());
			} else if (setting.G("SSLEnabledProtocols")) {
				if (setting.u()) return "" + GetSslEnabledProtocols();
				SetSslEnabledProtocols(setting.k());
			} else if (setting.G("SSLClientMode")) {
				// SSLClientMode maps to sslClientMode through the UseRemoteHost accessors.
				// StartSsl uses it for the channel role and to pick the target name.
				if (setting.u()) return "" + GetUseRemoteHost();
				SetUseRemoteHost(setting.D());
			} else if (setting.G("UseDefaultCredentials")) {
				if (setting.u()) return ""+GetUseDefaultCredentials();
				SetUseDefaultCredentials(setting.D());
			} else if (setting.G("AcceptAnyServerCert")) {
				if (setting.u()) return ""+GetAcceptAnyServerCert();
				SetAcceptAnyServerCert(setting.D());
			} else if (setting.G("SSLEnableRenegotiation")) {
				if (setting.u()) return ""+GetSslEnableRenegotiation();
				SetSslEnableRenegotiation(setting.D());
			} else if (setting.G("ExtendedProtection")) {
				if (setting.u()) return ""+extendedProtection;
				extendedProtection = setting.D();
			}else if (setting.G("FirewallAutoDetect")) {
				// Every Firewall* key recreates the settings object if SetFirewallSettings(null)
				// cleared it.
				if (firewallSettings == null) firewallSettings = new Rx();
				if (setting.u()) return "" + firewallSettings.x();
				firewallSettings.V(setting.D());
			} else if (setting.G("FirewallType")) {
				if (firewallSettings == null) firewallSettings = new Rx();
				if (setting.u()) return "" + firewallSettings.y();
				firewallSettings.l(setting.k());
			} else if (setting.G("FirewallHost")) {
				if (firewallSettings == null) firewallSettings = new Rx();
				if (setting.u()) return firewallSettings.t();
				firewallSettings.h(setting.t());
			} else if (setting.G("FirewallPort")) {
				if (firewallSettings == null) firewallSettings = new Rx();
				if (setting.u()) return "" + firewallSettings.f();
				firewallSettings.t(setting.k());
			} else if (setting.G("FirewallUser")) {
				if (firewallSettings == null) firewallSettings = new Rx();
				if (setting.u()) return firewallSettings.a();
				firewallSettings.D(setting.t());
			} else if (setting.G("FirewallPassword")) {
				if (firewallSettings == null) firewallSettings = new Rx();
				if (setting.u()) return firewallSettings.u();
				firewallSettings.R(setting.t());
			} else if (setting.G("FirewallAuthorization")) {
				if (firewallSettings == null) firewallSettings = new Rx();
				if (setting.u()) return firewallSettings.k();
				firewallSettings.p(setting.t());
			} else if (setting.G("CloseStreamAfterTransfer")) {
				if (setting.u()) return "" + closeStreamAfterTransfer;
				closeStreamAfterTransfer = setting.D();
			} else if (setting.G("UseSystemSSPI")) {
				if (setting.u()) return "" + this.useSystemSspi;
				this.useSystemSspi = setting.D();
			} else if (setting.G("KerberosSPN")) {
				if (setting.u()) return kerberosSpn;
				kerberosSpn = setting.t();
			} else if (setting.G("TCPKeepAlive")) {
				if (setting.u()) return "" + GetTcpKeepAlive();
				SetTcpKeepAlive(setting.D());
			} else if (setting.G("KeepAliveTime")) {
				if (setting.u()) return "" + GetKeepAliveTime();
				SetKeepAliveTime(setting.k());
			} else if (setting.G("KeepAliveInterval")) {
				if (setting.u()) return "" + GetKeepAliveInterval();
				SetKeepAliveInterval(setting.k());
			} else if (setting.G("LingerTime")) {
				if (setting.u()) return "" + GetLingerTime();
				SetLingerTime(setting.k());
			} else if (setting.G("Linger")) {
				if (setting.u()) return "" + GetLinger();
				SetLinger(setting.D());
			} else if (setting.G("NoLMResponseNTLMv1")) {
				if (setting.u()) return "" + noLmResponse;
				noLmResponse = setting.D();
			} else if (setting.G("UseNTLMV2")) {
				if (setting.u()) return "" + GetNtlmV2();
				SetNtlmV2(setting.D());
			}
			else if (setting.G("HTTPErrorEncoding")) {
				if (setting.u()) return httpErrorEncoding;
				httpErrorEncoding = setting.t();
			} else if (setting.G("ConnectionTimeout")) {
				if (setting.u()) return "" + connectionTimeout;
				connectionTimeout = setting.k();
			} else if (setting.G("Recordlength")) {
				if (setting.u()) return "" + recordLength;
				recordLength = setting.k();
			} else {
				return base.ApplySetting(setting);
			}
			return "";
		}

		internal bool GetBlocked() {
			bool blocked = transport.BL();
			return blocked;
		}

		internal void SetBlocked(bool value) {
			transport.Br(value);
		}

		public void SetNtlmV2(bool value) {
			ntlmV2 = value;
		}

		public bool GetNtlmV2() {
			bool value = ntlmV2;
			return value;
		}

		public void SetUseIPv6(bool value) {
			transport.BK(value);
		}

		public bool GetUseIPv6() {
			bool value = transport.Hn();
			return value;
		}

		public string GetHttpErrorEncoding() {
			string encoding=httpErrorEncoding;
			return encoding;
		}

		internal void StartSession() {
			// dispatcher.h() is called here only when there is no abu thread. Otherwise OnTick
			// calls it on that thread.
			j();
			if (abu == null) dispatcher.h();
		}

		internal override void OnTick(int timeout) {

			try {
				// The finally block makes the abu-thread work run even when the base tick throws.
				base.OnTick(timeout);
			} finally {
				// Only on the abu thread: calls transport.Bm under the lock, then services the
				// dispatcher and calls R().
				if (qh.D() == abu) {
					bool lockTaken = false;
					object lockObject=null;
					try {
						Monitor.Enter(lockObject = this.abn, ref lockTaken);
						transport.Bm();
					} finally {
						if (lockTaken) {
							Monitor.Exit(lockObject);
						}
					}
					dispatcher.h();
					R();
				}
			}
		}

		public bool GetCloseStreamAfterTransfer()	{
			bool value= closeStreamAfterTransfer;
			return value;
		}

		public bool GetFlushOnWrite()	{
			bool value = singleLineMode;
			return value;
		}

		public void SetFlushOnWrite(bool value) {
			bool lockTaken=false;
			object lockObject=null;
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				singleLineMode = value;
				// Enabling single-line mode also stops receiving. The transport flag changes here
				// only while connected; ApplySocketOptions applies it at connect time.
				if (value && pauseOnSingleLine) this.SetReceiveEnabled(false);
				if (state == 2) transport.BB(value);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
		}

		public void SetCloseAfterTransfer(bool value) {
			bool lockTaken=false;
			object lockObject=null;
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				// Allowed only while idle (0) or closing (3), because the flag chooses which
				// SOCKS5 command is sent during connect.
				if (state != 0 && state != 3)
					throw new SecureChannelException(211, "Action impossible in control's present state.");
				firewallListener = value;
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
		}

		public bool GetCloseAfterTransfer() {
			bool value=firewallListener;
			return value;
		}

		public string GetKerberosSpn() {
			string spn=kerberosSpn;
			return spn;
		}

		public bool GetSslIncludeCertChain() {
			bool value = sslIncludeCertChain;
			return value;
		}

		public void SetSslIncludeCertChain(bool value) {
			sslIncludeCertChain=value;
		}
			
		public bool GetReuseSslSession() {
			bool value = reuseSslSession;
			return value;
		}

		public void SetReuseSslSession(bool value) {
			reuseSslSession=value;
		}
			
		public void SetConnectionMode(int mode) {
			bool lockTaken=false;
			object lockObject=null;									
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				// Refused while connecting (1) or connected (2). Closing (3) is allowed.
				if (state == 1 || state == 2)
					throw new SecureChannelException(212, "Action impossible while connected.");
				connectionMode = mode;									
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}						
		}

		public int GetConnectionMode() {
			int mode=connectionMode;
			return mode;
		}

		/// <summary>
		/// ConnectCore calls this at the start of every connect. 0 becomes 1 and other values are
		/// kept; e.g. the TraceSink-handler default of 0 runs as 1.
		/// </summary>
		internal virtual void ResolveMode() {effectiveMode = connectionMode == 0?1:connectionMode;}
		
		public bool GetUseRemoteHost() {
			bool value=sslClientMode;
			return value;
		}

		public void SetUseRemoteHost(bool value) {
			sslClientMode=value;
		}
		
		public bool GetSslEnableRenegotiation() {
			bool value=sslEnableRenegotiation;
			return value;
		}

		public void SetSslEnableRenegotiation(bool value) {
			sslEnableRenegotiation=value;
		}

		public bool GetUseDefaultCredentials() {
			bool value = useDefaultCredentials;
			return value;
		}
		
		public void SetUseDefaultCredentials(bool value) {
			useDefaultCredentials = value;
		}
			
		public bool IsSslAvailable() {
			// Returns the negation of ErrorReporter.i. StartSsl builds a TlsChannel when this is
			// false and a Dv when it is true.
			bool available=!ErrorReporter.i;
			return available;
		}

		public CertBlob GetSslCertificate() {
			CertBlob certificate=sslCertificate;
			return certificate;
		}

		public CertBlob GetLocalCertificate() {
			CertBlob certificate=localCertificate;
			return certificate;
		}

		// sets the ssl certificate
		public void SetLocalCertificate(CertBlob certificate) {
			// null clears the certificate. Otherwise it must report a private key through tx(),
			// and when ErrorReporter.i is set it also needs a non-zero tb() handle.
			if (certificate != null) {
				if (!certificate.tx()) throw new SecureChannelException(223, "SSLCert must have a private key.");
				if (ErrorReporter.i && certificate.tb() == IntPtr.Zero) throw new SecureChannelException(281, "SSLCert must have an X509 certificate.");
			}
			localCertificate = certificate;
		}

		public void SetSslProvider(string provider) {
			bool lockTaken=false;
			object lockObject=null;									
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				sslProvider = PemEncoder.I(provider);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}		
		}
		
		public string GetSslProvider() {
			string provider;
			// The default "*" is reported as the platform's provider name. Any other value is
			// returned as stored.
			if (this.sslProvider.Equals("*")) {
				provider = "Microsoft Unified Security Protocol Provider";
			} else {
				provider=this.sslProvider;
			}
			return provider;
		}

		public void SetAcceptAnyServerCert(bool value) {
			this.acceptAnyServerCert = value;
		}

		public bool GetAcceptAnyServerCert() {
			bool value=this.acceptAnyServerCert;
			return value;
		}

		public virtual void OnSslChanged(bool enabled) {}
		
		// returns false
		public virtual bool IsSslRequired() {
			bool required = false;
			return required;
		}

		public CertBlob GetLastCertificate() {
			CertBlob certificate=lastCertificate;
			return certificate;
		}

		// sets the cipher strength type
		public void SetSslCipherStrength(int strength) {
			this.sslCipherStrength=strength;
		}
		
		// returns the cipher strength type
		public int GetSslCipherStrength() {
			int strength=this.sslCipherStrength;
			return strength;
		}
		
		// returns the SSL Cipher Algorithms which will be attempted to use
		public string GetSslAlgorithmList() {
			string list=this.sslAlgorithmList;
			return list;
		}
		
		// sets the cipher type
		public void SetSslAlgorithmList(string list) {
			this.sslAlgorithmList=list;
		}
		
		// sets the protocol type
		public void SetSslEnabledProtocols(int protocols) {
			this.sslProtocolFlags=protocols;
		}
		
		// returns the protocol type
		public int GetSslEnabledProtocols() {
			int protocols=this.sslProtocolFlags;
			return protocols;
		}
		
		// sets the ssl options
		public void SetSslSecurityFlags(int flags) {
			this.sslSecurityFlags=flags;
		}
		
		public int GetSslSecurityFlags() {
			int flags=this.sslSecurityFlags;
			return flags;
		}

		public virtual void AcceptSocket(Socket socket) {
			bool lockTaken=false;
			object lockObject=null;									
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				// Allowed only while idle (state 0), unlike most setters, which also accept 3.
				if (state != 0)
					throw new SecureChannelException(211, "Action impossible in control's present state.");
				transport.nK(socket);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
		}

		public void Disconnect() {
			this.Connect(false);
		}

		internal string WaitForReply(int length, String encoding) {

			// Pumps mn() on the calling thread until ProcessReceivedData stores a line, or
			// responseLength bytes, in lastResponse. Receiving is enabled for the wait, and
			// ProcessReceivedData turns it off again once the reply is taken.
			if (state != 2) throw new SecureChannelException(1117, "Action impossible while not connected.");

			responseLength = length;
			responseEncoding = encoding;

			lastResponse = null;
			lineBuffer.u();
			// lineBuffer is cleared, then seeded with base.J.j() before receiving resumes.
			lineBuffer.D(base.J.j());
			this.SetReceiveEnabled(true);

			while (lastResponse == null) {
				// If the connection drops, the loop throws the stored error U, or error 32000 when
				// there is none.
				if (!this.IsConnected()) throw this.U == null ? new SecureChannelException(32000, "Connection closed.") : this.U;
				mn();
			}
			
			// restore settings
			responseLength = 0;
			// Clearing the length and encoding returns ProcessReceivedData to whole-line capture
			// with default decoding.
			responseEncoding = null;
			string response=lastResponse;
			return response;
		}

		public virtual Rx GetFirewallSettings() {
			Rx settings=firewallSettings;
			return settings;
		}

		public virtual void SetFirewallSettings(Rx settings) {
			bool lockTaken=false;
			object lockObject=null;									
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				if (state != 0 && state != 3)
					throw new SecureChannelException(211, "Action impossible in control's present state.");
				if (settings != null) {
					// try to clone it
					try {
						// Stores a clone when Clone succeeds, otherwise the caller's own instance.
						// Either way the stored object is marked not connected before use.
						firewallSettings = (Rx)settings.Clone();
					} catch (Exception) {
						// that didn't work ..
						firewallSettings = settings;
					}

					// set as not connected until we try to connect
					firewallSettings.j(false);
				} else {
					firewallSettings = null;
				}
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
		}

		public byte[] GetProxyAuthBytes() {
			byte[] data=proxyAuthBytes;
			return data;
		}

		public void SetProxyAuthData(byte[] data, int offset, int count) {
			bool lockTaken=false;
			object lockObject=null;
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				if (state != 0 && state != 3)
					throw new SecureChannelException(211, "Action impossible in control's present state.");
				// null resets the data to ErrorReporter.H and ignores count. Otherwise count bytes
				// starting at offset are copied into a new array.
				if (data == null) {
					proxyAuthBytes = ErrorReporter.H;
				} else {
					proxyAuthBytes = new byte[count];
					Dm.y(data, offset, proxyAuthBytes, 0, count);
				}
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}			
		}

		public void SetProxyAuthBytes(byte[] data) {
			this.SetProxyAuthData(data, 0, data == null?0:data.Length);
		}
		
		public virtual void SetLocalHost(string host) {
			bool lockTaken=false;
			object lockObject=null;
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				if (state != 0 && state != 3) {
					string message="Cannot change the LocalHost at this time. A connection is in progress.";
					throw new SecureChannelException(107, message);
				}
				localHost = host;
				transport.BY(PemEncoder.I(host));
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
		}

		public virtual string GetLocalHost() {
			bool lockTaken=false;
			string host;
			object lockObject=null;
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				// While connected, a non-empty localHost (for example a SOCKS5 bound address)
				// takes precedence over the transport's value.
				host = state == 2 && localHost.Length > 0 ? localHost : transport.BQ();
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
			return host;
		}

		public virtual void SetLocalPort(int port) {
			bool lockTaken=false;
			object lockObject=null;
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				if (state != 0 && state != 3) {
					string message="Cannot change the LocalPort at this time. A connection is in progress.";
					throw new SecureChannelException(106, message);
				}
				transport.Bo(port);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
		}

		public virtual int GetLocalPort() {
			bool lockTaken=false;
			int port;
			object lockObject=null;
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				// Same rule as GetLocalHost: a non-zero localPort wins only in state 2.
				port = state == 2 && localPort != 0 ? localPort : transport.BP();
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
			return port;
		}
		
		public void SetRemoteHost(string host) {
			bool lockTaken=false;
			object lockObject=null;
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				if (state != 0 && state != 3) {
					string message="Cannot change the RemoteHost at this time. A connection is in progress.";
					throw new SecureChannelException(101, message);
				}
				remoteHost = PemEncoder.I(host);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
		}

		public string GetRemoteHost() {
			string host=remoteHost;
			return host;
		}

		public void SetRemotePort(int port) {
			bool lockTaken=false;
			object lockObject=null;
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				if (state != 0 && state != 3) {
					string message="Cannot change the RemotePort at this time. A connection is in progress.";
					throw new SecureChannelException(100, message);
				}
				remotePort = port;
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
		}

		public int GetRemotePort() {
			int port=remotePort;
			return port;
		}

		internal void ResetState() {
			base.t();
			// Besides the base reset t(), sslState drops to 0, so UpgradeConnection decides SSL
			// again from the start.
			this.sslState=0;
		}
		
		// ------------------------------------------- //
		// CONTROL : Connect & Disconnect methods      //
		// ------------------------------------------- //
		public void Connect(bool connect) {
			bool blocking, resetTimeout;
			bool lockTaken=false;
			object lockObject=null;
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				// The call blocks when o is set, or when connecting with connectionTimeout set.
				// For example, o 0 with connectionTimeout 10 blocks a connect but not a
				// disconnect.
				blocking = o > 0 || (connect && this.connectionTimeout > 0);
				// Only when blocking and abr is 0: base state is reset before the call, and
				// afterwards abr is cleared and StartSession runs if d is set.
				resetTimeout = blocking && abr == 0L;

				if (connect) {
					// States 1 and 2 refuse a new connect. A disconnect (connect false) skips
					// these checks.
					if (state == 1) throw new SecureChannelException(1105, "Already connecting. If you want to reconnect, close the current connection first.");
					if (state == 2) throw new SecureChannelException(104, "Already connected. If you want to reconnect, close the current connection first.");
				
					if (resetTimeout) {
						ResetState();
					} else {
						this.sslState=0;
					}
				}
			
				try {
					ConnectCore(connect, blocking);
				} finally {
					if (resetTimeout) {
						abr = 0L;
						if (d) {
							this.StartSession();
						}
					}
				}
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
		}

		internal void ConnectCore(bool connect, bool blocking) {
			int savedTimeout = o;
			bool restoreTimeout=false;
			int startState;
			// connectionTimeout temporarily replaces o for a blocking connect. For example, o 0
			// with connectionTimeout 15 runs with o 15, and the finally block restores 0 even when
			// the connect throws.
			if (connect && blocking && this.connectionTimeout > 0) {
				o = connectionTimeout;
				restoreTimeout = true;
				this.ResetState();
			}
			try {
				if (connect) {
					ResolveMode();

					// Proxy auto-detection runs only when not connected, the settings exist with
					// x() true, and qB.C rejects the target. DetectSystemProxy may then switch the
					// settings to SOCKS5.
					if(!this.IsConnected() && firewallSettings != null && firewallSettings.x() && !qB.C(remoteHost, remotePort, null)) {
						this.DetectSystemProxy();
					}

					// Without a proxy the transport targets the remote host. With one it targets
					// the proxy, and the proxy request itself names the remote host later.
					if(firewallSettings == null || firewallSettings.y() == 0) {
						transport.BQ(remoteHost);
						transport.BP(remotePort);
					} else {
						transport.BQ(firewallSettings.t());
						transport.BP(firewallSettings.f());
					}

					// set the state
					state = 1;
					proxyStep = 0;
					lineBuffer.u();
					f((Exception)null);

					transport.nZ(true);
				} else {
					// Disconnecting while already idle only asks the transport to close, then
					// returns without touching state.
					if (state == 0) {
						transport.U(false, false);
						return;
					}
					state = 3;
				}


				connectSyncMode = (blocking ? 1 : 2);

				// connect to a remote host
				startState = state;
				try {
					// A SecureChannelException from starting the transport resets state to 0
					// before rethrowing, so a later Connect is not refused as already connecting.
					transport.U(connect, blocking);
				} catch (SecureChannelException ex) {
					state = 0;
					throw ex;
				}

				// loop until we're done
				if (connectSyncMode == 1) {
					// Blocking callers pump mn() until state leaves its starting value (1 or 3)
					// and no SSL negotiation is running. A failure while pumping forces state 0
					// and closes the transport.
					while (startState == state || negotiating) {
						try {
							mn();
						} catch (SecureChannelException ex) {
							state = 0;
							transport.U(false, false);
							throw ex;
						}
					}
				}
			} finally {
				if (restoreTimeout) {
					o = savedTimeout;
				}
			}
		}

		private String ValidateSignatureAlgorithms(string algorithms) {
			// Each comma-separated entry must be hash-signature, compared case-insensitively. The
			// hash must be none, md5, sha1, sha224, sha256, sha384, sha512 or all; the signature
			// must be anonymous, rsa, dsa, ecdsa or all. For example, "SHA256-RSA, sha1-ecdsa"
			// passes and is returned trimmed but otherwise as given, while "sha256" has one part
			// and throws 202. null or blank text gives an empty string.
			if(algorithms == null) return "";
			algorithms = algorithms.Trim();
			if(algorithms.Length == 0) return "";
			string[] entries = PemEncoder.D(algorithms, ",", true, false);
			for(int index = 0; index < entries.Length; index++) {
				string[] parts = PemEncoder.D(entries[index], "-", true, false);
				if(parts.Length == 2) {
					string hash = parts[0].Trim().ToLower();
					string signature = parts[1].Trim().ToLower();
					if(((hash.Equals("none") || hash.Equals("md5") || hash.Equals("sha1") || hash.Equals("sha224") || hash.Equals("sha256") || hash.Equals("sha384") || hash.Equals("sha512")||hash.Equals("all"))
							&& (signature.Equals("anonymous") || signature.Equals("rsa") || signature.Equals("dsa") || signature.Equals("ecdsa")||signature.Equals("all")))) {
						continue;
					}
				}
				throw new SecureChannelException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[index] + "'.");
			}
			return algorithms;
		}
		
		// checks the proxy server list
		private void DetectSystemProxy() {
			// The value from qB.R is split on ';', and each socks=host:port entry overwrites host
			// and port, so the last one wins. For example, "http=h1:80;socks=h2:1080" gives h2 and
			// 1080 and sets type 3 (SOCKS5). Without such an entry the settings stay unchanged.
			if(!qB.V(raiseProxyReadErrors)) return;
			DS entries = new DS(qB.R(raiseProxyReadErrors), ";");

			string host = "";
			int port = -1;

			while(entries.a()) {
				string entry = entries.x();

				int equalsIndex = entry.IndexOf("=");
				int colonIndex = entry.IndexOf(":");

				if(equalsIndex > -1 && colonIndex > -1 && entry.StartsWith("socks=") ) {
					host = PemEncoder.a(entry, equalsIndex + 1, colonIndex);
					port = int.Parse(PemEncoder.DU(entry, colonIndex + 1));
				}
			}

			if(host.Length > 0 && port > -1) {
				firewallSettings.h(host);
				firewallSettings.t(port);
				firewallSettings.l(3);
			}
		}

		public void SetProxyPassthrough(bool value) {
			proxyPassthrough = value;
		}

		public bool IsConnected() {
			bool connected=(state == 2);
			return connected;
		}

		public void SetReceiveEnabled(bool value) {
			bool lockTaken=false;
			object lockObject=null;
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				// Outside state 2 only the field changes. UpgradeConnection applies it once
				// connected.
				receiveEnabled = value;
				if (state == 2) {
					transport.nZ(value);
				}
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
		}

		public bool GetReceiveEnabled() {
			bool value=receiveEnabled;
			return value;
		}

		public void SetSendHeader(byte[] header) {
			bool lockTaken=false;
			object lockObject=null;
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				// Outside state 2 the header takes effect at connect, through ApplySocketOptions.
				sendHeader = PemEncoder.R(header);
				if (state == 2) {
					transport.BH(sendHeader);
				}
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
		}

		public byte[] GetSendHeader() {
			byte[] header=sendHeader;
			return header;
		}

		// ------------------------------------------- //
		// CONTROL : Send & Receive methods            //
		// ------------------------------------------- //
		public virtual	void ReadStream(DataStream stream, bool closeStream) {
			object lockObject=null;
			bool resetTimeout;
			byte[] buffer;
			int count;
			bool lockTaken;
			
			try {
				// Refused unless the transport reports blocking through HJ() or base.S() is
				// non-zero.
				if (!transport.HJ() && base.S() == 0) throw new SecureChannelException(702, "This operation cannot be performed in a non-blocking manner.");
				resetTimeout = o > 0 && abr == 0L;
		
				if (resetTimeout) ResetState();					

				try {
					// Each block is as large as the out-buffer size, or 65536 when that is 0. The
					// lock is taken per block, not for the whole copy, and each block goes out
					// with flags 1.
					buffer = new byte[GetOutBufferSize() == 0 ? 65536 : GetOutBufferSize()];
					count = -1;
					while ((count = stream.H(buffer, 0, buffer.Length)) > 0) {
						lockTaken=false;
						try {
							Monitor.Enter(lockObject = this.abn, ref lockTaken);
							this.SendBlock(buffer, 0, count, 1);
							if (countSentBytes) bytesSent += count;
						} finally {
							if (lockTaken) {
								Monitor.Exit(lockObject);
							}
						}
					}
				} finally {
					// set the data timeout if necessary
					if (resetTimeout) {
						abr = 0L;
						if (d) {
							this.StartSession();
						}
					}
				}
			} catch (IOException ex) {
				// An IOException from the stream becomes error 305. The finally block still closes
				// the stream when closeStream is set, and ignores close failures.
				throw new SecureChannelException(305, "Cannot read from stream: " + SecureChannelException.O(ex));
			} finally {
				try {
					if (closeStream && stream != null) {
						stream.nY();
					}
				} catch (IOException) {
				}
			}
		}

		protected internal virtual void Abort() {
			try {
				// Disconnects without blocking. SecureChannelException is swallowed; other
				// exceptions propagate.
				ConnectCore(false, false);
			} catch (SecureChannelException) {}
		}

		public virtual void SendData(byte[] data, int offset, int count) {
			// Cleared even on the early return for null data or a count of 0.
			this.countSentBytes = false;
			if (data == null || count == 0) return;
			bool resetTimeout,lockTaken;
			object lockObject=null;
			lockTaken = false;
			try {
				Monitor.Enter(lockObject = this.abn, ref lockTaken);
				// Data is accepted only in state 2; any other state throws 1117. The timeout-reset
				// pattern is the same as in Connect.
				if (state == 2) {
					resetTimeout = o > 0 && abr == 0L;
					if (resetTimeout) {
						ResetState();					
					}
					try {
						transport.T(data, offset, count);					
					} finally {
						// set the data timeout if necessary
						if (resetTimeout) {
							abr = 0L;
							if (d) {
								this.StartSession();
							}
						}
					}
				} else {
					throw new SecureChannelException(1117, "Action impossible while not connected.");
				}
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
		}		

		// writes data straight to the control.. with a maximum write length
		internal void SendChunked(byte[] buffer, int offset, int count, int flags, int maxChunk) {
			object lockObject=null;
			int chunk;
			bool lockTaken=false;
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				// Splits the write into pieces of at most maxChunk bytes and checks the state
				// before each one. For example, 150000 bytes with maxChunk 65536 go out as 65536,
				// 65536 and 18928. A disconnect midway throws 1117 after the earlier pieces were
				// already handed to the transport.
				while (count > 0) {
					if (state != 2) {
						throw new SecureChannelException(1117, "Action impossible while not connected.");
					}
					chunk = count > maxChunk ? maxChunk : count;
					transport.F(buffer, offset, chunk, flags);
					offset += chunk;
					count -= chunk;
				}
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
			return;
		}

		// same as above, with fixed max write length ...
		internal void SendBuffer(byte[] buffer, int flags) {
			this.SendChunked(buffer, 0, buffer.Length, flags, 65536);
		}

		// same as above, with fixed max write length ...
		internal void SendBlock(byte[] buffer, int offset, int count, int flags) {
			this.SendChunked(buffer, offset, count, flags, 65536);
		}
		
		public void SetMaxLineLength(int length) {
			bool lockTaken=false;
			object lockObject=null;
			try {
				Monitor.Enter(lockObject = abn, ref lockTaken);
				// Pushed to the transport immediately in any state. SOCKS negotiation later
				// overrides the transport value with fixed sizes, and ApplySocketOptions restores
				// this one.
				maxLineLength = length;
				transport.Bd(length);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
		}

		public int GetMaxLineLength() {
			int length=maxLineLength;
			return length;
		}

		public bool GetUseHttpPolicyFileMethod() {
			bool value = transport.Bn();
			return value;
		}

		public void SetUseHttpPolicyFileMethod(bool value) {
			bool lockTaken=false;
			object lockObject=null;
			try {	
				Monitor.Enter(lockObject = abn, ref lockTaken);
				transport.Bn(value);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}		
		}

		public void SetLinger(bool value) {
			bool lockTaken=false;
			object lockObject=null;
			try {	
				Monitor.Enter(lockObject = abn, ref lockTaken);
				transport.BZ(value);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}		
		}

		public bool GetLinger() {
			bool value=transport.HB();
			return value;
		}

		public void SetLingerTime(int time) {
			bool lockTaken=false;
			object lockObject=null;
			try {	
				Monitor.Enter(lockObject = abn, ref lockTaken);
				transport.HJ(time);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}		
		}

		public int GetLingerTime() {
			int time=transport.HH();
			return time;
		}

		public void SetTcpNoDelay(bool value) {
			bool lockTaken=false;
			object lockObject=null;
			try {	
				Monitor.Enter(lockObject = abn, ref lockTaken);
				transport.HB(value);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}		
		}

		public bool GetTcpNoDelay() {
			bool value=transport.HF();
			return value;
		}

		public void SetTcpKeepAlive(bool value) {
			bool lockTaken=false;
			object lockObject=null;
			try {	
				Monitor.Enter(lockObject = abn, ref lockTaken);
				transport.HH(value);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}		
		}

		public bool GetTcpKeepAlive() {
			bool value=transport.Hv();
			return value;
		}

		public void SetKeepAliveTime(int time) {
			bool lockTaken=false;
			object lockObject=null;
			try {	
				Monitor.Enter(lockObject = abn, ref lockTaken);
				transport.Hd(time);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}		
		}

		public int GetKeepAliveTime() {
			int time=transport.HT();
			return time;
		}

		public void SetKeepAliveInterval(int interval) {
			bool lockTaken=false;
			object lockObject=null;
			try {	
				Monitor.Enter(lockObject = abn, ref lockTaken);
				transport.HF(interval);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}		
		}

		public int GetKeepAliveInterval() {
			int interval=transport.HA();
			return interval;
		}

		public virtual void SetInBufferSize(int size) {
			bool lockTaken=false;
			object lockObject=null;
			try {	
				Monitor.Enter(lockObject = abn, ref lockTaken);
				transport.Hv(size);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}		
		}

		public int GetInBufferSize() {
			int size=transport.HC();
			return size;
		}

		public virtual void SetOutBufferSize(int size) {
			bool lockTaken=false;
			object lockObject=null;
			try {	
				Monitor.Enter(lockObject = abn, ref lockTaken);
				transport.HT(size);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}		
		}

		public int GetOutBufferSize() {
			int size=transport.Hi();
			return size;
		}

		internal void SetMaxTransferRate(long rate) {
			bool lockTaken=false;
			object lockObject=null;
			try {	
				Monitor.Enter(lockObject = abn, ref lockTaken);
				transport.BC(rate);
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}		
		}

		internal long GetMaxTransferRate() {
			long rate=transport.BC();
			return rate;
		}
		
		public override	void SetBlockingMode(int timeout) {
			base.SetBlockingMode(timeout);
			// Keeps the transport's blocking flag in line with the timeout: any positive timeout
			// makes it blocking.
			transport.Bw(timeout > 0);
		}

		// building the request
		private string BuildUserAgentHeader()
		{
			// Returns a full header line ending in CRLF, or an empty string when PemEncoder.Iv is
			// true for the configured agent. Callers append it just before the request's closing
			// blank line.
			string userAgent=firewallSettings.W();
			string header;
			if(!PemEncoder.Iv(userAgent)) {
				header = "User-Agent: " + userAgent + "\r\n";
			}
			else {
				header = "";
			}
			return header;
		}
		private void SendHttpConnect() {
			// The request line names the final host and port; for example, host h and port 443
			// give "CONNECT h:443 HTTP/1.0" and CRLF.
			string request="CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\n";
			string authorization = firewallSettings.k();
			// A non-empty FirewallAuthorization value is sent as a Basic credential exactly as
			// stored.
			if(authorization.Length > 0)
				request = request + "Proxy-Authorization: Basic " + authorization + "\r\n";

			request += BuildUserAgentHeader();
			transport.Bm(PemEncoder.IF(request.ToString()));
			if (proxyAuthBytes.Length > 0) transport.Bm(proxyAuthBytes);
			// ErrorReporter.C goes out last, after any proxyAuthBytes.
			transport.Bm(ErrorReporter.C);
		}
		
		private void ProcessHttpTunnelReply(byte[] data, bool lineComplete)	{

			// The first calls collect the status line. Partial pieces accumulate in proxyBuffer
			// until a complete line arrives, and a trailing CR (13) is dropped.
			if(statusLine == null) {
				if(lineComplete) {
					proxyBuffer.U(data, 0, data.Length);
					int length = proxyBuffer.k();
					
					if(proxyBuffer.z(length-1) == 13) length--;
					statusLine = proxyBuffer.V(0, length);
				}
				else {
					proxyBuffer.a(data);
				}				
			}
			else if(lineComplete && (data.Length == 0 || data[0] == 13)) {
				// Headers are ignored; the blank line that ends them (empty or starting with CR)
				// triggers the verdict. In "HTTP/1.0 200 Connection established", index 9 is '2',
				// so the tunnel is up, while "HTTP/1.0 407 ..." fails. Any exception here becomes
				// error 118 quoting the status line decoded with httpErrorEncoding, including a
				// status line shorter than 10 bytes or an exception from OnProxyConnected.
				try {
					if(statusLine[9] == '2')
						OnProxyConnected();
					else
						throw new SecureChannelException(118, "Firewall error. " + PemEncoder.DI(statusLine, httpErrorEncoding) + ".");	
				}						
				catch(Exception)
					{ throw new SecureChannelException(118, "Firewall error. " + PemEncoder.DI(statusLine, httpErrorEncoding) + "."); }
			}
		}

		private string GetAuthScheme() {
			// Type 4 uses NTLM; every other type reaching this method (type 5) uses Negotiate.
			string scheme= (firewallSettings.y() == 4 ? "NTLM" : "Negotiate");
			return scheme;
		}

		private object GetChannelSecurityHandle() {
			// Gives the authenticator the secure channel's handle when the transport has a
			// channel, otherwise null.
			object handle= (transport.BU() == null ? null : transport.BU().GetSecurityHandle());
			return handle;
		}

		internal string GenerateNtlmToken(string scheme, string user, string password, string host, string challenge) {
			byte[] challengeBytes;
			byte[] token;
			string encoded;
			// The authenticator's NTLMv2 flag and certificate are set only here, at creation.
			// Later changes to ntlmV2 or lastCertificate do not reach an existing authenticator.
			if (this.ntlmAuthenticator == null) {
				this.ntlmAuthenticator = new ql(false, this.useSystemSspi, this.extendedProtection);
				this.ntlmAuthenticator.N(this.GetNtlmV2());
				this.ntlmAuthenticator.R(this.GetLastCertificate());
			}
			try {
				ntlmAuthenticator.t(noLmResponse);
				// SendNtlmConnect passes an empty challenge for the first request;
				// ProcessNtlmReply passes the proxy's challenge for the second.
				challengeBytes = PemEncoder.k(PemEncoder.IR(challenge));
				token = ntlmAuthenticator.A(scheme, user, domain, password, host, challengeBytes, GetChannelSecurityHandle());
				// A null token becomes an empty string, which still goes into the
				// Proxy-Authorization header after the scheme.
				if (token == null) {
					return "";
				}
				encoded = PemEncoder.Iq(PemEncoder.D(token));
				// Line breaks are removed so the token fits a single header line. Any failure in
				// this block is rethrown as code 0 with the original message.
				return encoded.Replace("\r\n", "");
			}
			catch(Exception ex)
				{ throw new SecureChannelException(0, SecureChannelException.O(ex)); }
		}

		private void SendNtlmConnect() {
			// First leg: a CONNECT carrying a token built without a challenge, with
			// Proxy-Connection: Keep-Alive, so the proxy's 401 or 407 challenge arrives on the
			// same connection. proxyStep 1 then waits for that status line.
			string token=this.GenerateNtlmToken(GetAuthScheme(), firewallSettings.a(), firewallSettings.u(), this.GetRemoteHost(), "");
			string request="CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\nProxy-Authorization: " + GetAuthScheme() + " " + token + "\r\nProxy-Connection: Keep-Alive\r\n" + BuildUserAgentHeader() + "\r\n";
			transport.Bm(PemEncoder.IF(request.ToString()));
			if (proxyAuthBytes.Length > 0) transport.Bm(proxyAuthBytes);			
			
			proxyStep = 1;
		}

		private void SendDigestConnect() {
			// First leg of the type 8 flow: an unauthenticated CONNECT with Content-Length 0,
			// expected to draw a 401 or 407 with a Proxy-Authenticate header.
			string request="CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\nHost: " + remoteHost + ":" + remotePort + "\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\n" + BuildUserAgentHeader() + "\r\n";
			transport.Bm(PemEncoder.IF(request.ToString()));
			if (proxyAuthBytes.Length > 0) transport.Bm(proxyAuthBytes);			
			
			proxyStep = 1;
		}

		private void ProcessDigestReply(byte[] data, bool lineComplete) {
			
			lineBuffer.a(data);

			// Lines are handled when complete, or on any data once transport.BB is false. That
			// second case is how step 3 sees raw body bytes after the headers.
			if(lineComplete || !transport.BB()) {
				string line="";
				int firstSpace=0, secondSpace = 0;
				string code="", reason="";

				// done connecting when we have consumed all the headers...
				switch(proxyStep) {
				// send greeting, then start reading reply
				case 1:
					// Step 1: the status code sits between the first two spaces, so "HTTP/1.0 407
					// Proxy Authentication Required" gives 407. Only 401 or 407 continue; anything
					// else disconnects, raises OnError and throws 118.
					line = lineBuffer.h();
					firstSpace = line.IndexOf(" ");
					secondSpace = line.IndexOf(" ", firstSpace + 1);
					code = PemEncoder.a(line, firstSpace + 1, secondSpace);
					reason = PemEncoder.DU(line, secondSpace + 1);
					int status=int.Parse(code);
					if(status != 407 && status != 401) {
						ConnectCore(false, false);						
						OnError(118, line);
						string message = "Firewall error: " + status + " " + reason;
						throw new SecureChannelException(118, message);
					}
					lineBuffer.u();
					proxyStep = 2;
					break;

				// readers until end of header
				case 2:
					line = lineBuffer.h();
					// Step 2: a blank line ends the headers and switches the transport out of line
					// mode with an ErrorReporter.H header. With no announced body it jumps
					// straight to step 4.
					if(line.Length == 0) {
						proxyStep = 3;
						transport.BB(false);
						transport.BH(ErrorReporter.H);
						if(contentLength == 0) {
							proxyStep = 4;
							goto case 4;
						}
					}
					string headerName = UP.a(line);
					string headerValue = UP.y(line);
					// Content-Length sets the body size to skip, and Proxy-Authenticate is fed to
					// httpAuth for step 4.
					if(PemEncoder.DD(headerName, "Content-Length")) {
						contentLength = int.Parse(headerValue);
						contentRead = 0;
					}
					else if(PemEncoder.DD(headerName, "Proxy-Authenticate")) {
						this.httpAuth.V(headerValue);
					}
					break;
				
				// read content
				case 3:
					// Step 3 counts body bytes. For example, Content-Length 120 arriving as 80 and
					// then 40 moves to step 4 on the second piece.
					contentRead += data.Length;
					if(contentRead >= contentLength) {
						proxyStep = 4;
						goto case 4;
					}
					break;

				// give a refusal for this attempt
				case 4:
					// Step 4 builds the authorization in httpAuth from the firewall user and
					// password and the CONNECT method, then sends the second CONNECT. Step 5 reads
					// its status.
					this.httpAuth.D(firewallSettings.a(), firewallSettings.u());
					this.httpAuth.X("CONNECT", firewallSettings.h(), ErrorReporter.H);
					string authorization = this.httpAuth.u();
					string request = "CONNECT " + this.GetRemoteHost() + ":" + this.GetRemotePort() + " HTTP/1.0\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\nProxy-Authorization: " + authorization + "\r\n" + BuildUserAgentHeader() + "\r\n";
					transport.Bm(PemEncoder.IF(request));
					proxyStep = 5;
					break;

				// read result
				case 5:
					line = lineBuffer.h();
					firstSpace = line.IndexOf(" ");
					secondSpace = line.IndexOf(" ", firstSpace + 1);
					code = PemEncoder.a(line, firstSpace + 1, secondSpace);
					reason = PemEncoder.DU(line, secondSpace + 1);
					// Step 5: a 2xx status restores the saved line mode and header and ends the
					// proxy phase. Any other code disconnects and throws 118.
					if(code[0] != '2') {
						ConnectCore(false, false);
						OnError(118, proxyBuffer.h());
						string message = "Firewall error: " + code + " " + reason;
						throw new SecureChannelException(118, message);
					}
					lineBuffer.u();
					proxyStep = 6;
					transport.BB(savedSingleLineMode);
					transport.BH(savedSendHeader);
					OnProxyConnected();
					break;
				}
				lineBuffer.u();
			}
		}

		private void ProcessNtlmReply(byte[] data, bool lineComplete) {
			lineBuffer.a(data);

			// Works only on complete lines. Step numbers differ from ProcessDigestReply: 3 reads
			// the body, 6 reads a chunk size, 4 checks the second status, and 5 waits for the end
			// of the final headers.
			if(lineComplete) {
				string line="";
				int firstSpace=0, secondSpace = 0;
				string code="", reason="";

				// done connecting when we have consumed all the headers...
				switch(proxyStep) {
				// send greeting, then start reading reply
				case 1:
					// Step 1 accepts only 401 or 407, exactly as in ProcessDigestReply.
					line = lineBuffer.h();
					firstSpace = line.IndexOf(" ");
					secondSpace = line.IndexOf(" ", firstSpace + 1);
					code = PemEncoder.a(line, firstSpace + 1, secondSpace);
					reason = PemEncoder.DU(line, secondSpace + 1);
					int status=int.Parse(code);
					if(status != 407 && status != 401) {
						ConnectCore(false, false);						
						OnError(118, line);
						string message = "Firewall error: " + status + " " + reason;
						throw new SecureChannelException(118, message);
					}
					lineBuffer.u();
					proxyStep = 2;
					break;

					// readers until end of header
				case 2:
					line = lineBuffer.h();
					string headerName = UP.a(line);
					string headerValue = UP.y(line);
					if(PemEncoder.DD(headerName, "Content-Length")) {
						contentLength = int.Parse(headerValue);
						contentRead = 0;
					}
					else if(PemEncoder.DD(headerName, "Proxy-Authenticate")) {
						// The challenge is the header value after the scheme name and one space,
						// that is, everything after "NTLM " or "Negotiate ". It is kept in
						// proxyBuffer for step 3.
						string scheme = this.GetAuthScheme();
						if(headerValue.Length > scheme.Length + 1) {
							proxyBuffer.t(PemEncoder.DU(headerValue, scheme.Length + 1));
						}
					}
					else if(PemEncoder.DD(headerName, "Transfer-Encoding")) {
						if(headerValue.Length > 0 && PemEncoder.DD(headerValue, "Chunked")) {
							chunked = true;
						}
					}
					// An empty line ends the headers. Chunked bodies go to step 6 for a size line,
					// others to step 3; with no body, step 3 runs at once and sends the answer.
					if(data.Length == 0) proxyStep = chunked ? 6 : 3;
					lineBuffer.u();
					if(proxyStep == 3 && contentLength == 0) goto case 3;
					break;
			
					// read content
				case 3:
					// Each body line counts its length plus 2 for its CRLF, so a 48-byte line adds
					// 50.
					contentRead += data.Length + 2;
					lineBuffer.u();
					if(contentRead >= contentLength) {
						// In chunked mode a finished non-empty chunk returns to step 6. The
						// zero-size last chunk, or a plain body, continues to build the answer.
						if(chunked && contentLength > 0) {
							proxyStep = 6;
							break;
						}
					
						// Second leg: a token answering the stored challenge goes out in a new
						// CONNECT, the counters reset, and step 4 waits for the status.
						string token = this.GenerateNtlmToken(GetAuthScheme(), firewallSettings.a(), firewallSettings.u(), this.GetRemoteHost(), proxyBuffer.h());
						string request="CONNECT " + this.GetRemoteHost() + ":" + this.GetRemotePort() + " HTTP/1.0\r\nProxy-Authorization: " + GetAuthScheme() + " " + 
									token + "\r\nProxy-Connection: Keep-Alive\r\n" + BuildUserAgentHeader() + "\r\n";                                     
						transport.Bm(PemEncoder.IF(request));
						chunked = false;
						contentRead = contentLength = 0;
						proxyStep = 4;
					}
					break;

					// read chunked data
				case 6:
					if(lineBuffer.k() > 0) {
						// Chunk sizes are hexadecimal, so "1a" means 26 bytes. An empty line, such
						// as the CRLF after a chunk's data, is skipped.
						contentLength = int.Parse(lineBuffer.h(), System.Globalization.NumberStyles.HexNumber);
						contentRead = 0;
						proxyStep = 3;
					}
					lineBuffer.u();
					break;
			
					// give a refusal for this attempt
				case 4:
					line = lineBuffer.h();
					firstSpace = line.IndexOf(" ");
					secondSpace = line.IndexOf(" ", firstSpace + 1);
					code = PemEncoder.a(line, firstSpace + 1, secondSpace);
					reason = PemEncoder.DU(line, secondSpace + 1);
					// Step 4: a non-2xx status disconnects, reports proxyBuffer through OnError
					// and throws 118. A 2xx status moves to step 5.
					if(code[0] != '2') {
						ConnectCore(false, false);						
						OnError(118, proxyBuffer.h());
						string message = "Firewall error: " + code + " " + reason;
						throw new SecureChannelException(118, message);
					}
					lineBuffer.u();
					proxyStep = 5;
					break;

				// read result
				case 5:
					lineBuffer.u();
					// Step 5 skips the remaining headers and ends the proxy phase at the blank
					// line after them.
					if(data.Length == 0) OnProxyConnected();
					break;
				}
			}
		}

		private void SendSocks4Request() {
			byte[] address = EncodeAddress(remoteHost);
			// SOCKS4 carries only an IPv4 address, so a host that does not encode as dotted IPv4
			// is first passed through qh.Q and remoteHost is overwritten with the result. A
			// failure becomes error 118, which SendSocks4aRequest depends on.
			if(address[0] != 1) {
				try {
					remoteHost = qh.Q(remoteHost, GetUseIPv6()); // resolves ipv4 only because we can't send ipv6 addresses.
					address = EncodeAddress(remoteHost);
				}
				catch(Exception) { throw new SecureChannelException(118, "Firewall error. Only resolved ip addresses are accepted."); }
			}

			byte[] user = PemEncoder.IF(firewallSettings.a());

			// Layout: version 4, command 1, port high byte then low byte, the four address bytes,
			// the user id and a closing 0. A 3-byte user id gives 12 bytes, and port 1080 is sent
			// as 4 and 56.
			byte[] request=new byte[user.Length + 9];
			request[0]=4;
			request[1]=1;
			request[2]=(byte) (remotePort >> 8);
			request[3]=(byte) (remotePort);
			Dm.y(address, 1, request, 4, 4);
			Dm.y(user, 0, request, 8, user.Length);
			request[request.Length-1]=0;
			transport.Bm(request);
		}

		private void ProcessSocks4Reply(byte[] data, bool lineComplete) {
			// The reply's second byte is the status, and 90 grants the request. 91 to 93 map to
			// socks4Errors by subtracting 90 (92 gives index 2); other values fall into the catch
			// and read "<not known>". Every rejection throws 118.
			if(data[1] == 90) { // request granted
				OnProxyConnected();
			} 
			else {
				string message;
				try {
					message = data[1] + ": " + socks4Errors[data[1] - 90];
				}
				catch(Exception) {
					message = data[1] + ": <not known>";
				}
				throw new SecureChannelException(118, "Firewall error. " + message + ".");
			}
		}

		private void SendSocks4aRequest() {
			try {
				// Plain SOCKS4 is tried first. Only error 118 (the host could not be turned into
				// an address) switches to the 4a form; other errors propagate.
				SendSocks4Request();
			} catch(SecureChannelException ex) {
				if(ex.x() == 118) {
					// can't resolve hostname ... use id 4 code
					byte[] user=PemEncoder.IF(firewallSettings.a());
					byte[] address=EncodeAddress(remoteHost);
					int addressLength=address.Length;
					byte[] request=new byte[8 + user.Length + 1 + (addressLength - 2) + 1];
					request[0]=4;
					request[1]=1;
					request[2]=(byte) (remotePort >> 8);
					request[3]=(byte) (remotePort);
					request[4]=request[5]=request[6]=0;
					request[7]=1;
					Dm.y(user, 0, request, 8, user.Length);
					request[8 + user.Length]=0;
					Dm.y(address, 2, request, 9 + user.Length, addressLength - 2);
					request[request.Length-1] = 0;
					transport.Bm(request);
				} else throw ex;
			}
		}

		private void SendSocks5Greeting() {
			// Offers two methods, 0 (none) and 2 (user name and password). OnProxyStateChanged set
			// the transport to 2 bytes, the size of the method reply.
			byte[] greeting=new byte[4];
			greeting[0]=5;
			greeting[1]=2;
			greeting[2]=0;
			greeting[3]=2;
			transport.Bm(greeting);		
		}

		private void SendSocks5Credentials() {
			byte[] user = PemEncoder.IF(firewallSettings.a());
			byte[] password = PemEncoder.IF(firewallSettings.u());
			// Sub-negotiation version 1, then the length-prefixed user and password. A 3-byte user
			// and a 5-byte password give 3 + 3 + 5 = 11 bytes.
			byte[] request=new byte[3 + user.Length + password.Length];
			request[0]=1;
			request[1]=(byte) user.Length;
			Dm.y(user, 0, request, 2, user.Length);
			request[2 + user.Length]=(byte) password.Length;
			Dm.y(password, 0, request, 3 + user.Length, password.Length);
			transport.Bm(request);		
		}
		
		private byte[] EncodeAddress(string host) {
			// Dotted text with four numeric parts gives type 1 plus four bytes. Otherwise it gives
			// the domain form: type 3, a length byte and the text. A non-numeric or fifth part
			// sets index 6, and no parts at all leave it at 1; both select the domain form. For
			// example, "a.b" fails on "a" and gives 3, 3, 'a', '.', 'b'.
			DS parts=new DS(host, ".");
			byte[] address=new byte[5];
			address[0]=1;
			int index=1;
			while (parts.a()) {
				try {
					if (index > 4) {
						index = 6;
						break;
					}
					address[index++] = (byte) int.Parse(parts.x());
				} catch (FormatException) {
					index=6;
				}
			}
			
			// if the remote host wasn't an ip address ..
			if (index == 1 || index == 6) {
				byte length = (byte) host.Length;
				address = new byte[length + 2];
				address[0] = 3;
				address[1] = length;
				Dm.y(PemEncoder.IF(host), 0, address, 2, length);
			}
			byte[] encoded=address;
			return encoded;
		}

		private void SendSocks5Command() {
			// null means a CONNECT finishes on its first reply. In listener mode the endpoints are
			// cleared so ReadSocks5Address fills localHost from the first reply and the remote end
			// from the second. 5 covers the reply bytes up to and including the first address
			// byte.
			socksBoundAddress = null;
			transport.Bd(5);
			if (firewallListener) {
				localHost="";
				localPort=0;
				remoteHost="";
				remotePort=0;
				SendSocks5Bind();
			}
			else SendSocks5Connect();
		}

		private void SendSocks5Connect() {
			// Version 5, command 1, reserved 0, the encoded address and the port high byte first.
			// An IPv4 target gives 3 + 5 + 2 = 10 bytes.
			byte[] address = EncodeAddress(remoteHost);
			int length = address.Length;
			byte[] request=new byte[length + 5];
			request[0]=5;
			request[1]=1;
			request[2]=0;
			Dm.y(address, 0, request, 3, length);
			request[3 + length]=(byte) (remotePort >> 8);
			request[4 + length]=(byte) (remotePort);
			transport.Bm(request);
		}

		private void SendSocks5Bind() {
			// Command 2 with an empty domain-form address (3, 0) and port 0, seven bytes in all.
			byte[] address = EncodeAddress("");
			int length = address.Length;
			byte[] request=new byte[length + 5];
			request[0]=5;
			request[1]=2;
			request[2]=0;
			Dm.y(address, 0, request, 3, length);
			request[3 + length]=0;
			request[4 + length]=0;
			transport.Bm(request);
		}
		
		private void ReadSocks5AddressHeader(byte addressType, byte firstByte) {
			int remaining;
			string prefix;
			// The first five reply bytes end with the address type and the address's first byte.
			// What remains is: IPv4, 3 bytes plus a 2-byte port = 5; domain, its length (that
			// first byte) plus 2, so 20 gives 22; IPv6, 15 plus 2 = 17. The prefix starts
			// socksBoundAddress only in listener mode, and step 4 reads the remaining bytes.
			switch(addressType) {
			// ipv4
			case 1:
				prefix = (firstByte & 255) + ".";
				remaining = 5;
				break;
			// fqdn
			case 3:
				prefix = "";
				remaining = (byte)(firstByte + 2);
				break;
			// ipv6
			case 4:
				prefix = PemEncoder.x(firstByte) + ":";
				remaining = 17;
				break;
			default:
				throw new SecureChannelException(118, "Firewall error. " + PemEncoder.O(statusLine) + ".");
			}
			
			if(firewallListener) {
				socksBoundAddress = prefix;				
			}

			proxyStep = 4;
			transport.Bd(remaining);
			return;
		}
		
		private void ReadSocks5Address(byte[] data) {
			int port, index;
			// null means a CONNECT, whose bound address is not needed.
			if(socksBoundAddress == null) {
				OnProxyConnected();
				return;
			}

			try {
				// if a previous ipv4 address try again
				if(socksBoundAddress.EndsWith(".")) {
					index = 3;
					socksBoundAddress = socksBoundAddress + (data[0] & 255) + "." + (data[1] & 255) + "." + (data[2] & 255);
				}
				else if(socksBoundAddress.Length == 0) {
					// An empty value marks a domain name: every byte except the last two is the
					// name.
					index = data.Length - 2;
					// hostname
					socksBoundAddress = PemEncoder.R(data, 0, index);
				}
				else {
					// Otherwise IPv6: the next 15 bytes are appended through PemEncoder.x,
					// separated by colons.
					for (index = 0; index < 15; index++) {
						socksBoundAddress += PemEncoder.x(data[index]);
						if(index < 14) socksBoundAddress += ":";
					}
				}
			
				// The port is high byte first, so bytes 0x1F and 0x90 give 8080.
				port = ((data[index] & 255) << 8) | (data[index + 1] & 255);
			} catch (Exception) {
				throw new SecureChannelException(118, "Firewall error. " + PemEncoder.O(statusLine) + ".");
			}
			
			// The first BIND reply fills the cleared localHost with where the proxy listens and
			// returns to step 3. The second reply names the peer that connected and ends the proxy
			// phase.
			if(localHost.Length == 0) {
				localHost = socksBoundAddress;
				localPort = port;
				proxyStep = 3;
			}
			else {
				remoteHost = socksBoundAddress;
				remotePort = port;
				OnProxyConnected();
			}
			socksBoundAddress=null;
		}

		private void ProcessSocks5Reply(byte[] data, bool lineComplete) {
			switch(proxyStep) {
				// greeting
			case 1:
				// Step 1: the server's chosen method. 2 sends credentials, 0 goes straight to the
				// command, and 0xFF or any other value is refused with 118.
				if(data[1] == 2) {
					proxyStep = 2;
					SendSocks5Credentials();
				}
				// no authorization
				else if(data[1] == 0) {
					proxyStep = 3;
					SendSocks5Command();
				}
				// rejected
				else if(data[1] == 0xFF) {
					proxyStep = 0;
					throw new SecureChannelException(118, "Firewall error. Authentication method not accepted by server.");
				}
				// not supported
				else
					throw new SecureChannelException(118, "Firewall error. Authentication method not accepted by server.");
				break;
			// read response
			case 2:
				// Step 2: status 0 means the credentials were accepted.
				if(data[1] == 0) {
					proxyStep = 3;
					SendSocks5Command();
				} else {
					throw new SecureChannelException(118, "Firewall error. User " + firewallSettings.a() + " not accepted.");
				}
				break;

			case 3:
				// Step 3: status 0 passes on the address type (byte 3) and first address byte
				// (byte 4). Other codes are looked up in socks5Errors, and codes 9 and above read
				// "Unassigned".
				if(data[1] == 0) {
					ReadSocks5AddressHeader(data[3], data[4]);
				} else {
					string message;
					try {
						message = data[1] + ": " + socks5Errors[data[1]];
					}
					catch(Exception) {
						message = data[1] + ": Unassigned";
					}
					throw new SecureChannelException(118, "Firewall error." + message + ".");
				}
				break;
			case 4:
				ReadSocks5Address(data);
				break;
			}
		}

		// called just before the connection is actually connected.
		// sets necessary socket options ..
		private void ApplySocketOptions() {				
			// Restores the header, line length and line mode that proxy negotiation changed on the
			// transport.
			transport.BH(sendHeader);
			transport.Bd(maxLineLength);
			transport.BB(singleLineMode);
		}

		internal void OnProxyStateChanged(SecureChannelException error) {
			// An error reports a disconnect and fails the connect. Success either finishes
			// directly without a proxy, or sends the first request for the configured proxy type.
			if (error != null) {

				ReportStatus("Remote host disconnected.", error);				
				f((Exception)error);
				this.OnConnected(error);

			} else {
		
				mL();
		
				try {
					if (firewallSettings == null || firewallSettings.y() == 0) {

						OnProxyConnected();

					} else {

						// The transport's line mode and header are saved before each proxy type
						// installs its own reading setup.
						savedSingleLineMode = transport.BB();
						savedSendHeader = transport.BH();
						transport.BB(false);
						switch(firewallSettings.y()) {
						case 1:
							// Type 1 reads with header ErrorReporter.abg. Types 8, 4 and 5 read in
							// line mode. SOCKS types use fixed sizes: 8 bytes for SOCKS4 and 4a
							// replies, 2 for the SOCKS5 method reply.
							transport.BH(ErrorReporter.abg);
							proxyBuffer.u();
							statusLine = null;
							SendHttpConnect();
							break;
						case 8:
							transport.BB(true);
							proxyBuffer.u();
							statusLine = null;
							httpAuth.p();
							SendDigestConnect();
							break;
						case 4:
						case 5:
							transport.BB(true);
							proxyBuffer.u();
							statusLine = null;
							SendNtlmConnect();
							break;
						case 2:
							transport.BH(ErrorReporter.H);
							transport.Bd(8);
							SendSocks4Request();
							break;
						case 6:
							transport.BH(ErrorReporter.H);
							transport.Bd(8);
							SendSocks4aRequest();
							break;
						case 3:
							proxyStep = 1;
							transport.BH(ErrorReporter.H);
							transport.Bd(2);
							SendSocks5Greeting();
							break;
						}
					}

				} catch (SecureChannelException ex) {

					// A failure while sending stores the error, drops state to 0 only for blocking
					// connects, and closes the transport.
					f((Exception)ex);
					if (connectSyncMode == 1) state = 0;
					try {
						transport.U(false, false);
					} catch (SecureChannelException) {
					}

				}
			}
		}		
		
		internal void ProcessReceivedData(byte[] data, bool lineComplete) {

			// Incoming data is dropped once an error is stored in U.
			if (U != null) return;

			if (state == 2) {
				// While WaitForReply is pending, data collects until a complete line or
				// responseLength bytes have arrived; with responseLength 4, a 4-byte piece
				// completes it without a line end. The text is decoded with responseEncoding when
				// one is given, and receiving is then paused.
				if(lastResponse == null) {
					lineBuffer.a(data);
					if(lineComplete || (responseLength > 0 && lineBuffer.k() >= responseLength)) {
						if(responseEncoding == null) {
							lastResponse = lineBuffer.S();
						} else {
							lastResponse = PemEncoder.DI(lineBuffer.l(), responseEncoding);
						}
						lineBuffer.u();
						this.SetReceiveEnabled(false);
					}
				} else {
					try {
						// Otherwise data is written to dataStream when one is set. A write failure
						// is stored through f and does not stop delivery.
						if (dataStream != null) {
							dataStream.ne(data);
						}
					} catch (Exception ex) {
						f(ex);
					}
				}
				// Every piece is also handed to the handler, whole or as fixed-size records.
				if(recordLength > 0) {this.DeliverRecords(data,lineComplete);} else {this.SendRaw(data,lineComplete);}

			} else {

				try {
					// Without a proxy, data that arrives before the connect completes waits on the
					// lock in steps of 100. The wait ends when the state becomes 2 (the data is
					// then processed as connected data), becomes 3, or transport.nZ() returns a
					// different object.
					if (firewallSettings == null || firewallSettings.y() == 0) {
						object receiveState = transport.nZ();
						while (receiveState == transport.nZ() && state != 3) {
							qh.o(abn, 100);
							if (state == 2) {
								ProcessReceivedData(data, lineComplete);
								break;
							}
						}
					} else {
						switch(firewallSettings.y()) {
						case 1:
							this.ProcessHttpTunnelReply(data, lineComplete);
							break;
						case 8:
							this.ProcessDigestReply(data, lineComplete);
							break;
						case 4:
						case 5:
							this.ProcessNtlmReply(data, lineComplete);
							break;
						case 2:
						case 6:
							this.ProcessSocks4Reply(data, lineComplete);
							break;
						case 3:
							this.ProcessSocks5Reply(data, lineComplete);
							break;
						}
					}

				
				} catch (SecureChannelException ex) {
					// A parse failure is handled like a send failure in OnProxyStateChanged.
					f((Exception)ex);
					if (connectSyncMode == 1) state = 0;
					try {
						transport.U(false, false);
					} catch (SecureChannelException) {}

				}
			}
		}
		
		internal void OnConnectCompleted(SecureChannelException error) {
			// State 1 means the attempt never completed and is reported as a failed connect, using
			// U or error 32000. States 2 and 3 report a disconnect, and state 0 reports nothing.
			// sslState and the proxy's connected flag are reset in every case.
			if (error != null) f((Exception)error);
			this.mf();
			sslState = 0;
			if (state == 1) {
				this.OnConnected(this.U == null ? new SecureChannelException(32000, "Could not establish connection.") : this.U);
			} else if (state != 0) {
				this.OnDisconnected(this.U);
			}
			if (firewallSettings != null) firewallSettings.j(false);
			
		}
		
		internal void OnTransferError(SecureChannelException error) {
			// Transfer errors are passed on only while connected.
			if (state == 2) {
				p(error);
			}
		}

		internal void TryCompleteConnection() {
			bool ready=(state == 2);
			// In connectionMode 1, readiness waits for sslState 3 instead of state 2.
			if (connectionMode==1) ready = (sslState == 3);
			if (ready) {
				NotifyReady();
			} 
		}
		
		private bool StartSsl(int timeout) {
			lock (abn) {
				try {
					negotiating = true;
					ISecureChannel channel = null;
					// When IsSslAvailable is false, a TlsChannel is built with strength, provider
					// and chain settings. When it is true, a Dv is built with the TLS 1.2
					// signature list, the weak DH flag and the read buffer size.
					if (!IsSslAvailable()) {
						channel = new TlsChannel(sslClientMode, useDefaultCredentials, this.GetSslCipherStrength(), this.GetSslProvider(), this.GetSslSecurityFlags(), reuseSslSession, this.certChainFlags, sslIncludeCertChain);
					} else {
						channel = new Dv(sslClientMode, this.GetSslSecurityFlags());
						((Dv)channel).G(this.tls12SignatureAlgorithms);
						((Dv)channel).a(this.allowWeakDhKeys);
						((Dv)channel).y(this.sslReadBufferSize);
					}
					channel.SetTraceSink(this);
					channel.SetTransportSocket(localCertificate);
					channel.SetVerifyCertificate(IsSslRequired());
					channel.SetCredentials(this.credentials);
					channel.SetNotificationArgs(notificationArgs);
					channel.SetCredentialUsage(sslProtocolFlags);
					// The target name is the remote host in client mode and the local host
					// otherwise.
					channel.SetTargetName(sslClientMode ? this.GetRemoteHost() : this.GetLocalHost());
					channel.SetReuseCredentials(reuseSslSession);
					channel.SetIncludeChain(sslIncludeCertChain);
					channel.SetCertificateSubject(sslAlgorithmList);
					channel.SetAllowRenegotiation(sslEnableRenegotiation);
					// transport.BL takes the configured channel. With no timeout the method
					// returns true at once, and the handshake finishes through the callbacks.
					transport.BL(channel);
					if (timeout > 0) {
						// Ticks until sslState reaches 3 or state changes. The deadline is timeout
						// * 1000 past Dm.O() (20 gives 20000), and each OnTick gets the remaining
						// amount.
						long deadline = Dm.O() + timeout * 1000;
						int startState = state;
						while (sslState != 3 && state == startState) OnTick((int) (deadline - Dm.O()));
						// If the connection dropped, the channel's own stored error is thrown in
						// preference to the generic 32000.
						if (state == 0) {
							if (!IsSslAvailable()) {
								TlsChannel tlsChannel = (TlsChannel) channel;
								if (tlsChannel.N() != null) throw tlsChannel.N();
							} else {
								Dv fallbackChannel = (Dv) channel;
								if (fallbackChannel.C != null) throw fallbackChannel.C;
							}
							throw new SecureChannelException(32000, "Remote host disconnected during SSL negotiation.");
						}
					}
				} finally {
					// Cleared even on failure so ConnectCore's blocking loop can end.
					negotiating = false;
				}
				return true;
			}
		}

		private void OnProxyConnected() {
			// The proxy stage is reported only when a proxy type is set; the remote host is always
			// reported; then the SSL stage starts.
			if (firewallSettings != null && firewallSettings.y() != 0) ReportStatus("Firewall connection complete.", (SecureChannelException)null);
			ReportStatus("Remote host connection complete.", (SecureChannelException)null);
			UpgradeConnection();			
		}
		
		// upgrade interface if necessary
		private void UpgradeConnection() {
		     
			try {		    
				// Receiving is paused while the mode is decided.
				transport.nZ(false);
				bool completed = true;
				switch(this.effectiveMode) {
				case 3:
					break;
				case 1:
					// Mode 1 starts SSL immediately, with timeout o when abr is non-zero and 20
					// otherwise.
					completed = this.StartSsl(abr != 0L ? o : 20);				
					break;
				case 2:
					switch(sslState) {
					case 2:
						completed = this.StartSsl(abr != 0L ? o : 20);
						break;
					// In mode 2 with sslState 1, sslState becomes 2, header ErrorReporter.C is set
					// and receiving resumes, without OnConnected. With sslState 2, SSL starts;
					// with sslState 0, the connection completes as plain.
					case 1:
						sslState = 2;
						transport.BH(ErrorReporter.C);
						transport.nZ(true);
						return;
					}
					break;
				}

				// Completion reapplies the socket options, raises OnConnected (which sets state
				// 2), restores receiving and calls qh.S on the lock.
				if (completed) {
					ApplySocketOptions();
					this.OnConnected(null);
					transport.nZ(receiveEnabled);
					qh.S(abn);
				}		
			} catch (Exception ex) {
				f(ex);
				// Any failure is reported through OnConnected with N(), and the transport is
				// closed.
				this.OnConnected(this.N());
				try {
					transport.U(false, false);
				} catch (SecureChannelException) {}
			} 
		}

		internal void WaitUntilIdle() {
			// Calls qh.S on the lock, then polls in steps of 20 until the dispatcher's R() is true
			// or an error is stored.
			qh.S(abn);
			while (this.U == null && !dispatcher.R()) qh.o(abn, 20);
		}

		// receiving result
		private void DeliverRecords(byte[] data, bool lineComplete) {
			// Buffers data and emits records of exactly recordLength bytes; any remainder waits
			// for more data. With recordLength 4 and 10 buffered bytes, two records go out and 2
			// bytes stay. Records are sent with lineComplete false.
			recordBuffer.b(data);
			while (recordBuffer.k() >= recordLength) {
				byte[] record = recordBuffer.V(0, recordLength);
				recordBuffer = recordBuffer.h(0, recordLength);
				this.SendRaw(record, false);
				if (!(recordLength > 0)) {
					data = recordBuffer.l();
					recordBuffer.u();
					this.SendRaw(data, lineComplete);
					break;
				}
			}
		}		

		public override void Stop() {
			bool lockTaken=false;
			object lockObject=null;
			try {		
				Monitor.Enter(lockObject = abn, ref lockTaken);
				try {
					// Disconnects without blocking, ignoring SecureChannelException, then calls
					// mA() while still holding the lock.
					ConnectCore(false, false);
				} catch (SecureChannelException) {}
				mA();
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
		}

		// wrapper for OnSSLError();
		internal void SendMessage(string message) {
			SendString(message);
		}
		
		public virtual void SendString(string message) {
			// Off the abu thread, the message is queued to the dispatcher and the caller waits. On
			// that thread, or when abu is null, it goes to traceSink if one is attached.
			if (!(abu == null || qh.D() == abu)) {
				dispatcher.E(message);
				this.WaitUntilIdle();
			}	else if(traceSink != null) {
				traceSink.SendString(message);	
			}
		}

		// wrapper for OnSSLCertReceived
		internal void SendSecureData(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
			this.SendSecureDataCore(certificate, subject, issuer, status, accept);
		}
		
		public virtual void SendSecureDataCore(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
			// accept is a one-element array used as an in/out flag. acceptAnyServerCert accepts
			// outright. Otherwise sslCertificate, then remoteCertificate, are checked while the
			// flag is still false: bytes equal to wildcardThumbprint accept any certificate, and
			// other non-empty bytes must match the received certificate's G() bytes. The received
			// certificate becomes lastCertificate, and traceSink gets the array last.
			if (!(abu == null || qh.D() == abu)) {
				dispatcher.E(certificate, subject, issuer, status, accept);
				this.WaitUntilIdle();
			} else {
				CertBlob expected=this.GetSslCertificate();
				CertBlob received=new CertBlob(certificate);
				if (this.acceptAnyServerCert) { accept[0] = true; }
				else if (expected != null) {
					byte[] expectedBytes=expected.G();
					if (!accept[0] && expectedBytes.Length > 0) {
						if (PemEncoder.Q(expectedBytes, wildcardThumbprint)) {
							accept[0] = true;
						} else {
							accept[0] = PemEncoder.p(expectedBytes, received.G());
						}
					}
				}
				if(!accept[0] && remoteCertificate != null) {
					byte[] expectedBytes=remoteCertificate.G();
					if (expectedBytes.Length > 0) {
						if (PemEncoder.Q(expectedBytes, wildcardThumbprint)) {
							accept[0] = true;
						} else {
							accept[0] = PemEncoder.p(expectedBytes, received.G());
						}
					}
				}
				lastCertificate=received;
				if(traceSink != null) {
					traceSink.SendSecureDataCore(certificate, subject, issuer, status, accept);
				}
			}
		}
		
		internal void OnSslHandshakeComplete(SecureChannelException error) {
			if (!(abu == null || qh.D() == abu)) {
				dispatcher.j(error);
				this.WaitUntilIdle();
			} else {
				if (error == null) {
					ReportStatus("SSL handshake complete.", this.U);
					if (transport.BU() != null) {
						// On success the channel's credentials replace credentials. If they
						// differ, the previously owned object is disposed and the new one becomes
						// owned, so Dispose2 frees it.
						Object channelCredentials=transport.BU().GetCredentials();
						if (channelCredentials != null && !channelCredentials.Equals(credentials)) {
							if (ownedCredentials is IDisposable) ((IDisposable) ownedCredentials).Dispose();
							ownedCredentials=channelCredentials;
						}
						this.credentials=channelCredentials;
					}
				} else {
					// On failure the error is stored and the connection is closed without
					// blocking.
					f((Exception) error);
					ReportStatus("SSL connection broken.", (SecureChannelException)U);
					try {
						ConnectCore(false, false);
					} catch (SecureChannelException) {}
				}
				// OnConnected runs only when connected or on failure. sslState 3 ends StartSsl's
				// wait.
				if (state == 2 || error != null) this.OnConnected(error);
				sslState = 3;
			}
		}

		internal void OnSslHandshakeResult(SecureChannelException error, object context, object state2) {
			if (error != null) {
				f((Exception)error);
				ReportStatus("SSL connection broken.", this.U);
			} else {
				ReportStatus("SSL handshake complete.", this.U);
			}
			this.CloseSslSession(error, context, state2, true);
		}

		internal void CloseSslSession(SecureChannelException error, object context, object state2, bool notify) {
			// Without a stored error, calls transport.Bs(true) and then Be(); with one, it
			// disconnects. Either way sslState becomes 3, which ends StartSsl's wait.
			if (this.U == null) {
				transport.Bs(true);
				transport.Be();
			} else {
				try {
					ConnectCore(false, false);			
				} catch (SecureChannelException) {
				}
			}
			if (state == 2 || error != null) this.OnConnected(error);
			sslState = 3;
		}
		
		// ------------------------------------------- //
		// CONTROL : Upward event methods              //
		// ------------------------------------------- //

		public void ReportStatus(string message, SecureChannelException error) {
			// Status is routed to the abu thread only when fireStatusFromMainThread is set. A null
			// error reports code 0 and "OK".
			if(fireStatusFromMainThread && !(abu == null || qh.D() == abu)) {
				dispatcher.I(message, error);
				this.WaitUntilIdle();
			} else if (error == null) {
				NotifyStatus(message, 0, "OK", "");
			} else {
				NotifyStatus(message, error.x(), error.t(), "");
			}
		}
		
		public void OnConnected(SecureChannelException error) {			
			if (!(abu == null || qh.D() == abu)) {
				dispatcher.p(error);
				this.WaitUntilIdle();
			} else {
				// The only place state becomes 2 (success), or 0 on failure. The proxy settings'
				// connected flag follows it, and a successful connect through a proxy also raises
				// NotifyReady.
				state = error == null?2:0;	
				if (firewallSettings != null) firewallSettings.j(state == 2);	
				if (error != null) {
					NotifyConnected(error.x(), error.t());
				} else {
					NotifyConnected(0, "OK");
					if (firewallSettings != null && firewallSettings.y() != 0) this.NotifyReady();
				}
			}
		}

		public void OnDisconnected(SecureChannelException error) {			
			if (!(abu == null || qh.D() == abu)) {
				dispatcher.D(error);
				this.WaitUntilIdle();
			} else {
				// SSL and connection state are reset before the handler hears of the disconnect.
				sslState = 0;
				state = 0;
				if (firewallSettings != null) firewallSettings.j(false);
				ReportStatus("Remote host disconnected.", error);								
				if (error != null) {
					NotifyDisconnected(error.x(), error.t());
				} else {
					NotifyDisconnected(0, "OK");
				}
			}
		}

		// the rest of the event methods are only fired when they are attached ...
		public virtual void NotifyConnected(int code, string description) {
			// Each Notify method forwards only when an Rq handler was attached; otherwise the
			// event is dropped.
			if(eventHandler != null) {
				eventHandler.x(code, description);
			}
		}		

		public virtual void NotifyStatus(string message, int code, string description, string detail) {
			if(eventHandler != null) {
				eventHandler.I(message, code, description);
			}
		}

		public virtual void SendRaw(byte[] data, bool lineComplete) {
			if(eventHandler != null) {
				eventHandler.t(data, lineComplete);
			}
		}

		public virtual void NotifyPacket(int direction, byte[] data) {}
		
		public override void OnError(int code, string description) {
			if(eventHandler != null) {
				eventHandler.F(code, description);
			}
		}

		public virtual void NotifyReady() {
			if(eventHandler != null) {
				eventHandler.U();
			}
		}

		public virtual void NotifyDisconnected(int code, string description) {
			if(eventHandler != null) {
				eventHandler.G(code, description);
			}
		}
	}
}
