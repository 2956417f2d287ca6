/*
 * Opens a TCP client connection through a transport object, either directly or through a proxy,
 * and can add SSL once the path is open. The proxy can be an HTTP CONNECT proxy using Basic,
 * Digest, NTLM or Negotiate authentication, or a SOCKS 4, 4a or 5 server. Callers configure it
 * through typed setters or the string-keyed ReadSetting, then call ConnectCore, which hands the
 * work to StartConnection and, in blocking mode, waits until connectionState leaves the state it
 * had at the start. The transport calls back into OnTransportConnected, OnDataReceived and
 * OnConnectCompleted; these drive a per-proxy handshake whose step is kept in firewallState.
 * CompleteConnection then starts SSL if the effective proxy type asks for it, and
 * FinishConnectAttempt sets the final state. connectionState and most settings change while
 * holding the eventSync monitor, and callbacks arriving on a thread other than the base class's
 * event thread are posted to eventDispatcher and pumped instead of run directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace SapConnector
{
	internal class ProxyClientSocket : IMessagePump, IFieldCursor, IFileReader
	{
		/// <summary>
		/// Connection states. StartConnection sets connecting, and also disconnecting when called
		/// with false. Only FinishConnectAttempt with no error sets connected. FinishDisconnect, a
		/// failed attempt or an error in blocking mode return to idle. Setters that change
		/// endpoints or proxy settings are allowed only in idle or disconnecting.
		/// </summary>
		private const int CS_IDLE = 0;
		private const int CS_CONNECTING = 1;
		private const int CS_CONNECTED = 2;
		private const int CS_DISCONNECTING = 3;

		/// <summary>
		/// Proxy kinds read from firewallSettings.GetFirewallType(). OnTransportConnected picks the
		/// first handshake request from these values, and OnDataReceived routes each reply to the
		/// matching Process method. The system auto-detect path sets SOCKS5.
		/// </summary>
		private const int FIREWALL_NONE = 0;
		private const int FIREWALL_TUNNEL = 1;
		private const int FIREWALL_SOCKS4 = 2;
		private const int FIREWALL_SOCKS5 = 3;
		private const int FIREWALL_NTLM = 4;
		private const int FIREWALL_NEGOTIATE = 5;
		private const int FIREWALL_SOCKS4A = 6;
		private const int FIREWALL_DIGEST = 8;

		/// <summary>
		/// Message tables filled by the static constructor. socksErrors is indexed by the SOCKS5
		/// reply code, and socks4Errors by the SOCKS4 reply code minus 90.
		/// </summary>
		private static string[] socksErrors;
		private static string[] socks4Errors;
		/// <summary>
		/// Mirror of the transport mode switched with SetReadOnly. It is pushed to the transport
		/// only while connected, and RestoreTransportSettings reapplies it once a connection
		/// completes.
		/// </summary>
		private bool singleLineMode;
		/// <summary>
		/// Bytes of "*". A pinned certificate whose thumbprint equals these bytes accepts any
		/// server certificate in ReadFlags.
		/// </summary>
		private static byte[] wildcardBytes;

		private int connectionState = CS_IDLE;
		/// <summary>
		/// Step of the current proxy handshake. Its meaning differs per proxy kind (see the Process
		/// methods), and it starts at 0 on every connect.
		/// </summary>
		private int firewallState = 0;
		/// <summary>
		/// 1 when StartConnection runs blocking, 2 otherwise. In blocking mode, handshake failures
		/// put connectionState straight back to idle so the waiting loop ends.
		/// </summary>
		private int connectMode = 0;
		/// <summary>
		/// Whether reading is wanted. It is applied to the transport through SetDirty while
		/// connected and again at the end of CompleteConnection, since reading is paused during
		/// connection setup.
		/// </summary>
		private bool readEnabled = true;
		/// <summary>
		/// Transport byte setting kept here because proxy handshakes replace it with LF or an empty
		/// array. RestoreTransportSettings puts it back.
		/// </summary>
		private byte[] outgoingBytes = EmptyBuffers.Empty;
		/// <summary>
		/// Default 2048, passed to transport.SetCount. The SOCKS steps also use SetCount for fixed
		/// reply sizes, so this value has to be put back after the handshake.
		/// </summary>
		private int maxLineLength = 2048;
		private int remotePort = 0;
		private string remoteHost = "";
		protected internal int LocalPort = 0;
		protected internal string LocalHost = "";
		/// <summary>
		/// Partial address from a SOCKS5 reply, kept only for BIND. It ends in "." for IPv4, is
		/// empty for a domain name, and ends in ":" for IPv6. It is null when no bound address is
		/// being read.
		/// </summary>
		private string socksBoundAddress = "";
		protected IValueStore transport = null;
		protected internal string Domain = "";
		private NtlmAuthenticator ntlmAuthenticator = null;
		private bool noLmResponseNtlmV1 = true;
		protected internal bool UseSystemSspi = false;
		protected internal bool ExtendedProtection = false;
		private string kerberosSpn = "";
		protected internal ProxyConfig firewallSettings = new ProxyConfig();
		/// <summary>
		/// Extra bytes sent after the CONNECT header lines of the HTTP proxy requests. It can be
		/// replaced only while idle or disconnecting.
		/// </summary>
		private byte[] connectPayload = EmptyBuffers.Empty;
		/// <summary>
		/// Transport single-line mode and byte setting captured before a proxy handshake. Only the
		/// Digest path restores them from here, in its final step.
		/// </summary>
		private bool savedSingleLineMode = false;
		private byte[] savedOutgoingBytes = EmptyBuffers.Empty;
		private DigestAuthenticator digestAuthenticator = new DigestAuthenticator();
		private ByteBuffer responseBuffer = new ByteBuffer();
		private ByteBuffer proxyBuffer = new ByteBuffer();
		/// <summary>
		/// Body tracking for a proxy challenge response: the declared length, the bytes counted so
		/// far (including stripped line ends for NTLM), and whether the body arrives chunked.
		/// </summary>
		private int contentLength = 0;
		private int receivedLength = 0;
		private bool isChunked = false;
		/// <summary>
		/// Null while the tunnel reply's status line is still being gathered. Afterwards it holds
		/// that line without its trailing CR; SOCKS5 error messages print this field too.
		/// </summary>
		private byte[] proxyStatusLine = EmptyBuffers.Empty;
		/// <summary>
		/// When true, the SOCKS5 step sends BIND instead of CONNECT, and the bound address from the
		/// reply fills LocalHost and LocalPort.
		/// </summary>
		private bool firewallListener = false;
		private EventDispatcher eventDispatcher = null;
		private bool fireStatusFromMainThread = false;
		/// <summary>
		/// When non-null, receives incoming data while connected and no SendCommand response is
		/// pending. A write failure becomes the last error.
		/// </summary>
		private ReadableSource dataStream = null;
		protected internal bool CloseStreamAfterTransfer = true;
		/// <summary>
		/// Stays true in this class, so turning single-line mode on also turns reading off until
		/// SetReadEnabled(true) is called.
		/// </summary>
		private bool disableReadInSingleLineMode = true;
		/// <summary>
		/// sentByteCount grows by each block in CopyFromStream only while countSentBytes is set.
		/// SendBuffer clears the flag.
		/// </summary>
		private bool countSentBytes = false;
		private bool pendingClose = false;
		private int sentByteCount = 0;
		/// <summary>
		/// When positive and a connect is blocking, StartConnection uses this value in place of
		/// timeout for that connect only. It is in the same units as timeout.
		/// </summary>
		private int connectionTimeout = 0;
		private Certificate lastCertificate = null;
		internal string SslAlgorithmList = "*";
		internal int SslEnabledProtocols = 4032;
		internal int SslCipherStrength = 40;
		internal int SslSecurityFlags = 0;
		internal int CertChainFlags = 0;
		private object sslSessionInfo = null;
		private object previousSslSession = null;
		private CertificateSelector certificateSelector = null;
		private bool sslNegotiating = false;

		/// <summary>
		/// Default value accepted by ValidateSignatureAlgorithms. Only the fallback
		/// SslRecordProtocol, used on platforms without native SSL, receives it.
		/// </summary>
		private string tls12SignatureAlgorithms = @"sha1-rsa,sha1-dsa,sha224-rsa,sha224-dsa,sha256-rsa,sha256-dsa,sha384-rsa,sha384-dsa,sha512-rsa,sha512-dsa";
		private bool allowWeakDhKeys = false;
		internal int DhKeySize = 1024;
		public string SslProvider = "*";
		private Certificate localCertificate = null;
		protected internal Certificate ServerCertificate = null;
		protected internal Certificate ClientCertificate = null;
		protected internal int SslHandshakeState = 0;
		/// <summary>
		/// Selects the SSL step in CompleteConnection through EffectiveProxyType: 3 means no SSL, 1
		/// means SSL right after connecting, and 2 means SSL after one more line exchange. 0 is
		/// treated as 1, and the constructor sets 0 when the target implements IFileReader.
		/// </summary>
		private int proxyType = 3;
		protected internal int EffectiveProxyType = 3;
		private bool sslClientMode = true;
		private bool useDefaultCredentials = false;
		private bool reuseSslSession = false;
		private bool sslIncludeCertChain = false;
		private bool acceptAnyServerCert = false;
		private bool renegotiationEnabled = true;
		private IFileReader eventSink = null;
		/// <summary>
		/// Null while SendCommand waits; OnDataReceived fills it when a response completes.
		/// </summary>
		protected internal string ResponseText = "";
		private string responseEncoding = null;
		/// <summary>
		/// Event receivers. eventTarget gets the Notify calls, and eventSink gets the text and
		/// certificate callbacks.
		/// </summary>
		private IPageWriter eventTarget = null;
		protected internal bool IsEventSinkAware = false;
		protected bool RaiseProxyReadErrors = true;
		private bool useNtlmV2 = false;
		/// <summary>
		/// When positive, a SendCommand response is complete after this many bytes, even without a
		/// line end.
		/// </summary>
		private int expectedResponseLength = 0;
		/// <summary>
		/// When positive, OnDataReceived hands data to DeliverRecords, which cuts it into records
		/// of this size using recordBuffer.
		/// </summary>
		private int recordLength = 0;
		private ByteBuffer recordBuffer = new ByteBuffer();
		/// <summary>
		/// Encoding used to decode the tunnel status line in firewall error messages.
		/// </summary>
		private string httpErrorEncoding = "UTF-8";

		#region Constructors

		/// <summary>
		/// SetEventTarget must run first because it sets IsEventSinkAware, which switches proxyType
		/// to 0. The socket may be null and goes to a new SocketTransport; when present, its remote
		/// address and port seed remoteHost and remotePort. ExtendedProtection is turned on for
		/// Windows NT versions above 6.0, so 6.1 qualifies and 6.0 does not.
		/// </summary>
		public ProxyClientSocket(object target, Socket socket, object syncObject) : base(syncObject)
		{
			SetEventTarget(target);
			if (IsEventSinkAware)
			{
				proxyType = 0;
			}
			eventDispatcher = new EventDispatcher(this);
			transport = new SocketTransport(this, socket, syncObject);
			if (socket != null)
			{
				remoteHost = BufferCopier.GetRemoteAddress(socket);
				remotePort = BufferCopier.GetRemotePort(socket);
			}
			if ((Environment.OSVersion.Platform == PlatformID.Win32NT) && ((Environment.OSVersion.Version.Major > 6) || ((Environment.OSVersion.Version.Major == 6) && (Environment.OSVersion.Version.Minor > 0))))
			{
				ExtendedProtection = true;
			}
		}

		/// <summary>
		/// A target that implements neither interface leaves the previous eventTarget and eventSink
		/// in place. IsEventSinkAware still follows the new target.
		/// </summary>
		public virtual void SetEventTarget(object target)
		{
			if (target is IPageWriter)
			{
				eventTarget = (IPageWriter) target;
			}
			if (target is IFileReader)
			{
				eventSink = (IFileReader) target;
			}
			IsEventSinkAware = target is IFileReader;
		}

		public virtual void ClearEventTarget()
		{
			eventTarget = null;
			eventSink = null;
		}

		#endregion
		#region Common

		/// <summary>
		/// When disposing for the first time, a disconnect is attempted and any failure is ignored.
		/// This way the transport and the stored previous SSL session are always disposed before
		/// the base runs.
		/// </summary>
		public override void Dispose2(bool disposing)
		{
			if (disposing && !base.IsDisposed)
			{
				try
				{
					StartConnection(false, false);
				}
				catch (Exception)
				{}
			}
			if (transport != null && transport is IDisposable)
			{
				((IDisposable) transport).Dispose();
			}
			if (previousSslSession is IDisposable)
			{
				((IDisposable) previousSslSession).Dispose();
			}
			base.Dispose2(disposing);
		}

		/// <summary>
		/// Each key has a read form that returns the value as text and a write form that stores the
		/// value and falls through to return an empty string. Keys not matched here go to the base
		/// class. Several keys pair a getter and setter whose names differ from the key, so keep
		/// each key's pair together when changing them.
		/// </summary>
		protected internal override string ReadSetting(ColumnContext setting)
		{
			if (setting.Matches("Domain"))
			{
				if (setting.IsGet())
				{
					return Domain;
				}
				Domain = setting.GetString();
			}
			else if (setting.Matches("LocalHost"))
			{
				if (setting.IsGet())
				{
					return GetLocalHost();
				}
				SetLocalHost(setting.GetText());
			}
			else if (setting.Matches("LocalPort"))
			{
				if (setting.IsGet())
				{
					return "" + GetLocalPort();
				}
				SetLocalPort(setting.GetInt());
			}
			else if (setting.Matches("FirewallData"))
			{
				if (setting.IsGet())
				{
					// The payload is exchanged as text through CertificateEncoder in both
					// directions.
					return CertificateEncoder.ToText(GetConnectPayload());
				}
				SetConnectPayload(CertificateEncoder.GetBytes(setting.GetString()));
			}
			else if (setting.Matches("FirewallListener"))
			{
				if (setting.IsGet())
				{
					return "" + IsNonBlocking();
				}
				SetNonBlocking(setting.GetBool());
			}
			else if (setting.Matches("SingleLineMode"))
			{
				if (setting.IsGet())
				{
					return "" + GetSingleLineMode();
				}
				SetSingleLineMode(setting.GetBool());
			}
			else if (setting.Matches("TcpNoDelay"))
			{
				if (setting.IsGet())
				{
					return "" + GetTcpNoDelay();
				}
				SetTcpNoDelay(setting.GetBool());
			}
			else if (setting.Matches("InBufferSize"))
			{
				if (setting.IsGet())
				{
					return "" + GetInBufferSize();
				}
				SetInBufferSize(setting.GetInt());
			}
			else if (setting.Matches("OutBufferSize"))
			{
				if (setting.IsGet())
				{
					return "" + GetOutBufferSize();
				}
				SetOutBufferSize(setting.GetInt());
			}
			else if (setting.Matches("MaxLineLength"))
			{
				if (setting.IsGet())
				{
					return "" + GetMaxLineLength();
				}
				SetMaxLineLength(setting.GetInt());
			}
			else if (setting.Matches("UseHTTPPolicyFileMethod"))
			{
				if (setting.IsGet())
				{
					return "" + IsTransportFlagSet();
				}
				SetUseHttpPolicyFileMethod(setting.GetBool());
			}
			else if (setting.Matches("hf13FireConnectionStatusFromMainThread"))
			{
				if (setting.IsGet())
				{
					return "" + fireStatusFromMainThread;
				}
				fireStatusFromMainThread = setting.GetBool();
			}
			else if (setting.Matches("HF12FireFromMasterThread"))
			{
				if (setting.IsGet())
				{
					return "" + GetFireFromMasterThread();
				}
				SetFireFromMasterThread(setting.GetBool());
			}
			else if (setting.Matches("UseIPv6"))
			{
				if (setting.IsGet())
				{
					return "" + IsIPv6Enabled();
				}
				SetIPv6Enabled(setting.GetBool());
			}
			else if (setting.Matches("MaxTransferRate"))
			{
				if (setting.IsGet())
				{
					return "" + GetMaxTransferRate();
				}
				SetMaxTransferRate(setting.GetLong());
			}
			else if (setting.Matches("RecvBufferSize"))
			{
				// Only a SocketTransport has a receive buffer. For any other transport, both forms
				// return an empty string and nothing changes.
				if (transport is SocketTransport)
				{
					SocketTransport socketTransport = (SocketTransport) transport;
					if (setting.IsGet())
					{
						return "" + socketTransport.GetReceiveBufferSize();
					}
					socketTransport.SetReceiveBufferSize(setting.GetInt());
				}
			}
			else if (setting.Matches("RaiseProxyReadErrors"))
			{
				if (setting.IsGet())
				{
					return "" + RaiseProxyReadErrors;
				}
				RaiseProxyReadErrors = setting.GetBool();
			}
			else if (setting.Matches("IgnoreResetErrors"))
			{
				if (setting.IsGet())
				{
					return "" + transport.IsLongSet();
				}
				transport.SetLongFlag(setting.GetBool());
			}
			else if (setting.Matches("MustUseThreadPool"))
			{
				if (setting.IsGet())
				{
					return "" + transport.IsFlagged();
				}
				transport.SetFlagged(setting.GetBool());
			}
			else if (setting.Matches("Blocking"))
			{
				// Read through GetAltIntFlag but written through SetFlagValue, the same setter
				// that OnTimeoutChanged drives when the timeout changes.
				if (setting.IsGet())
				{
					return "" + transport.GetAltIntFlag();
				}
				transport.SetFlagValue(setting.GetBool());
			}
			else if (setting.Matches("ForceDisconnectOnSSLExpiredContext"))
			{
				if (setting.IsGet())
				{
					return "" + IsTransportConnected();
				}
				SetTransportMode(setting.GetBool());
			}
			else if (setting.Matches("CertChainFlags"))
			{
				if (setting.IsGet())
				{
					return "" + CertChainFlags;
				}
				CertChainFlags = setting.GetInt();
			}
			else if (setting.Matches("GracefullyShutDownSSL"))
			{
				if (setting.IsGet())
				{
					return "" + transport.IsIndexed();
				}
				transport.SetUnique(setting.GetBool());
			}
			else if (setting.Matches("SSLAlgorithmList"))
			{
				if (setting.IsGet())
				{
					return GetSslAlgorithmList();
				}
				SetSslAlgorithmList(setting.GetString());
			}
			else if (setting.Matches("TLS12SignatureAlgorithms"))
			{
				if (setting.IsGet())
				{
					return tls12SignatureAlgorithms;
				}
				tls12SignatureAlgorithms = ValidateSignatureAlgorithms(setting.GetString());
			}
			else if (setting.Matches("AllowWeakDHKeys"))
			{
				if (setting.IsGet())
				{
					return "" + allowWeakDhKeys;
				}
				allowWeakDhKeys = setting.GetBool();
			}
			else if (setting.Matches("SSLSecurityFlags"))
			{
				if (setting.IsGet())
				{
					return "" + GetLimit();
				}
				SetLimit(setting.GetInt());
			}
			else if (setting.Matches("SSLIncludeCertChain"))
			{
				if (setting.IsGet())
				{
					return "" + GetSslIncludeCertChain();
				}
				SetSslIncludeCertChain(setting.GetBool());
			}
			else if (setting.Matches("SSLEnabledCipherSuites"))
			{
				if (setting.IsGet())
				{
					return GetSslAlgorithmList();
				}
				SetSslAlgorithmList(setting.GetString());
			}
			else if (setting.Matches("ReuseSSLSession"))
			{
				if (setting.IsGet())
				{
					return "" + GetReuseSslSession();
				}
				SetReuseSslSession(setting.GetBool());
			}
			else if (setting.Matches("SSLProvider"))
			{
				if (setting.IsGet())
				{
					return GetSelectText() ?? "";
				}
				SetSelectText(setting.GetText());
			}
			else if (setting.Matches("SSLCipherStrength"))
			{
				if (setting.IsGet())
				{
					return "" + GetPageSize();
				}
				SetPageSize(setting.GetInt());
			}
			else if (setting.Matches("SSLEnabledProtocols"))
			{
				if (setting.IsGet())
				{
					return "" + GetOffset();
				}
				SetOffset(setting.GetInt());
			}
			else if (setting.Matches("SSLClientMode"))
			{
				// Reports sslClientMode through IsOpen.
				if (setting.IsGet())
				{
					return "" + IsOpen();
				}
				SetSslClientMode(setting.GetBool());
			}
			else if (setting.Matches("UseDefaultCredentials"))
			{
				// Reports useDefaultCredentials through IsEof.
				if (setting.IsGet())
				{
					return "" + IsEof();
				}
				SetUseDefaultCredentials(setting.GetBool());
			}
			else if (setting.Matches("AcceptAnyServerCert"))
			{
				if (setting.IsGet())
				{
					return "" + GetAcceptAnyServerCert();
				}
				SetAcceptAnyServerCert(setting.GetBool());
			}
			else if (setting.Matches("SSLEnableRenegotiation"))
			{
				if (setting.IsGet())
				{
					return "" + IsRenegotiationEnabled();
				}
				SetRenegotiationEnabled(setting.GetBool());
			}
			else if (setting.Matches("ExtendedProtection"))
			{
				if (setting.IsGet())
				{
					return "" + ExtendedProtection;
				}
				ExtendedProtection = setting.GetBool();
			}
			else if (setting.Matches("FirewallAutoDetect"))
			{
				// SetFirewallSettings(null) can leave firewallSettings null, so each Firewall key
				// recreates a default ProxyConfig before use.
				if (firewallSettings == null)
				{
					firewallSettings = new ProxyConfig();
				}
				if (setting.IsGet())
				{
					return "" + firewallSettings.GetAutoDetect();
				}
				firewallSettings.SetAutoDetect(setting.GetBool());
			}
			else if (setting.Matches("FirewallType"))
			{
				if (firewallSettings == null)
				{
					firewallSettings = new ProxyConfig();
				}
				if (setting.IsGet())
				{
					return "" + firewallSettings.GetFirewallType();
				}
				firewallSettings.SetFirewallType(setting.GetInt());
			}
			else if (setting.Matches("FirewallHost"))
			{
				if (firewallSettings == null)
				{
					firewallSettings = new ProxyConfig();
				}
				if (setting.IsGet())
				{
					return firewallSettings.GetHost();
				}
				firewallSettings.SetHost(setting.GetText());
			}
			else if (setting.Matches("FirewallPort"))
			{
				if (firewallSettings == null)
				{
					firewallSettings = new ProxyConfig();
				}
				if (setting.IsGet())
				{
					return "" + firewallSettings.GetPort();
				}
				firewallSettings.SetPort(setting.GetInt());
			}
			else if (setting.Matches("FirewallUser"))
			{
				if (firewallSettings == null)
				{
					firewallSettings = new ProxyConfig();
				}
				if (setting.IsGet())
				{
					return firewallSettings.GetUser();
				}
				firewallSettings.SetUser(setting.GetText());
			}
			else if (setting.Matches("FirewallPassword"))
			{
				if (firewallSettings == null)
				{
					firewallSettings = new ProxyConfig();
				}
				if (setting.IsGet())
				{
					return firewallSettings.GetPassword();
				}
				firewallSettings.SetPassword(setting.GetText());
			}
			else if (setting.Matches("FirewallAuthorization"))
			{
				if (firewallSettings == null)
				{
					firewallSettings = new ProxyConfig();
				}
				if (setting.IsGet())
				{
					return firewallSettings.GetAuthorization();
				}
				firewallSettings.SetAuthorization(setting.GetText());
			}
			else if (setting.Matches("CloseStreamAfterTransfer"))
			{
				if (setting.IsGet())
				{
					return "" + CloseStreamAfterTransfer;
				}
				CloseStreamAfterTransfer = setting.GetBool();
			}
			else if (setting.Matches("UseSystemSSPI"))
			{
				if (setting.IsGet())
				{
					return "" + UseSystemSspi;
				}
				UseSystemSspi = setting.GetBool();
			}
			else if (setting.Matches("KerberosSPN"))
			{
				if (setting.IsGet())
				{
					return kerberosSpn;
				}
				kerberosSpn = setting.GetText();
			}
			else if (setting.Matches("TCPKeepAlive"))
			{
				if (setting.IsGet())
				{
					return "" + GetTcpKeepAlive();
				}
				SetTcpKeepAlive(setting.GetBool());
			}
			else if (setting.Matches("KeepAliveTime"))
			{
				if (setting.IsGet())
				{
					return "" + GetKeepAliveTime();
				}
				SetKeepAliveTime(setting.GetInt());
			}
			else if (setting.Matches("KeepAliveInterval"))
			{
				if (setting.IsGet())
				{
					return "" + GetKeepAliveInterval();
				}
				SetKeepAliveInterval(setting.GetInt());
			}
			else if (setting.Matches("LingerTime"))
			{
				if (setting.IsGet())
				{
					return "" + GetLingerTime();
				}
				SetLingerTime(setting.GetInt());
			}
			else if (setting.Matches("Linger"))
			{
				if (setting.IsGet())
				{
					return "" + GetLinger();
				}
				SetLinger(setting.GetBool());
			}
			else if (setting.Matches("NoLMResponseNTLMv1"))
			{
				if (setting.IsGet())
				{
					return "" + noLmResponseNtlmV1;
				}
				noLmResponseNtlmV1 = setting.GetBool();
			}
			else if (setting.Matches("UseNTLMV2"))
			{
				if (setting.IsGet())
				{
					return "" + IsUseNtlmV2();
				}
				SetUseNtlmV2(setting.GetBool());
			}
			else if (setting.Matches("HTTPErrorEncoding"))
			{
				if (setting.IsGet())
				{
					return httpErrorEncoding;
				}
				httpErrorEncoding = setting.GetText();
			}
			else if (setting.Matches("ConnectionTimeout"))
			{
				if (setting.IsGet())
				{
					return "" + connectionTimeout;
				}
				connectionTimeout = setting.GetInt();
			}
			else if (setting.Matches("Recordlength"))
			{
				if (setting.IsGet())
				{
					return "" + recordLength;
				}
				recordLength = setting.GetInt();
			}
			else
			{
				return base.ReadSetting(setting);
			}
			// Reached after every write form and after an unmatched RecvBufferSize, so writes
			// report an empty string.
			return "";
		}

		#endregion
		#region Attributes

		internal bool IsTransportConnected()
		{
			bool z = transport.IsUnique();
			return z;
		}
		internal void SetTransportMode(bool z)
		{
			transport.SetKeyed(z);
		}
		public void SetUseNtlmV2(bool z)
		{
			useNtlmV2 = z;
		}
		public bool IsUseNtlmV2()
		{
			bool z = useNtlmV2;
			return z;
		}
		public void SetIPv6Enabled(bool z)
		{
			transport.SetHidden(z);
		}
		public bool IsIPv6Enabled()
		{
			bool z = transport.GetFlagValue();
			return z;
		}
		public string GetHttpErrorEncoding()
		{
			string z = httpErrorEncoding;
			return z;
		}
		/// <summary>
		/// Stops the base timer. When no event thread exists, queued events are flushed here on the
		/// calling thread instead.
		/// </summary>
		internal void ReleaseAndNotify()
		{
			base.StopTimer();
			if (base.EventThread == null)
			{
				eventDispatcher.Flush();
			}
		}
		/// <summary>
		/// Runs the base wait first. Then, only on the event thread and even if the base throws, it
		/// clears the transport index under eventSync, flushes queued events and signals
		/// completion. StartSsl calls it repeatedly to pump events while waiting for the handshake.
		/// </summary>
		internal override void OnAfterDisconnect(int milliseconds)
		{
			try
			{
				base.OnAfterDisconnect(milliseconds);
			}
			finally
			{
				if ((object) BufferCopier.CurrentThread() == (object) base.EventThread)
				{
					bool lockTaken = false;
					object syncObject = null;
					try
					{
						Monitor.Enter(syncObject = eventSync, ref lockTaken);
						transport.ClearIndex();
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(syncObject);
						}
					}
					eventDispatcher.Flush();
					base.SignalCompletion();
				}
			}
		}
		public bool GetCloseStreamAfterTransfer()
		{
			bool z = CloseStreamAfterTransfer;
			return z;
		}
		public bool GetSingleLineMode()
		{
			bool z = singleLineMode;
			return z;
		}
		/// <summary>
		/// Turning the mode on also disables reading. The transport is updated only while
		/// connected; before that, RestoreTransportSettings applies the field when the connection
		/// completes.
		/// </summary>
		public void SetSingleLineMode(bool z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				singleLineMode = z;
				if (z && disableReadInSingleLineMode)
				{
					SetReadEnabled(false);
				}
				if (connectionState == CS_CONNECTED)
				{
					transport.SetReadOnly(z);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		/// <summary>
		/// Stores firewallListener, which the SOCKS5 step uses to choose BIND. Allowed only while
		/// idle or disconnecting.
		/// </summary>
		public void SetNonBlocking(bool z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				if ((connectionState == CS_IDLE) || (connectionState == CS_DISCONNECTING))
				{
					firewallListener = z;
				}
				else
				{
					throw new RfcException2(211, "Action impossible in control's present state.");
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		public bool IsNonBlocking()
		{
			bool z = firewallListener;
			return z;
		}
		public string GetKerberosSpn()
		{
			string z = kerberosSpn;
			return z;
		}
		public bool GetSslIncludeCertChain()
		{
			bool z = sslIncludeCertChain;
			return z;
		}
		public void SetSslIncludeCertChain(bool z)
		{
			sslIncludeCertChain = z;
		}
		public bool GetReuseSslSession()
		{
			bool z = reuseSslSession;
			return z;
		}
		public void SetReuseSslSession(bool z)
		{
			reuseSslSession = z;
		}
		/// <summary>
		/// Changing proxyType is refused while a connection is being made or is open, because
		/// CompleteConnection relies on EffectiveProxyType derived from it.
		/// </summary>
		public void SetProxyType(int z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				if ((connectionState == CS_CONNECTING) || (connectionState == CS_CONNECTED))
				{
					throw new RfcException2(212, "Action impossible while connected.");
				}
				proxyType = z;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		public int GetProxyType()
		{
			int z = proxyType;
			return z;
		}
		/// <summary>
		/// Called at the start of each connect. 0 becomes 1 and any other value is kept, so 2 stays
		/// 2 and 3 stays 3.
		/// </summary>
		internal virtual void UpdateEffectiveProxyType()
		{
			EffectiveProxyType = proxyType == 0 ? 1 : proxyType;
		}
		public bool IsOpen()
		{
			bool z = sslClientMode;
			return z;
		}
		public void SetSslClientMode(bool z)
		{
			sslClientMode = z;
		}
		public bool IsRenegotiationEnabled()
		{
			bool z = renegotiationEnabled;
			return z;
		}
		public void SetRenegotiationEnabled(bool z)
		{
			renegotiationEnabled = z;
		}
		public bool IsEof()
		{
			bool z = useDefaultCredentials;
			return z;
		}
		public void SetUseDefaultCredentials(bool z)
		{
			useDefaultCredentials = z;
		}
		/// <summary>
		/// True when native SSL is not available; StartSsl then uses SslRecordProtocol instead of
		/// SecureChannelStream.
		/// </summary>
		public bool IsLegacyPlatform()
		{
			bool z = !EmptyBuffers.NativeSslAvailable;
			return z;
		}
		public Certificate GetLocalCertificate()
		{
			Certificate z = localCertificate;
			return z;
		}
		public Certificate GetSession()
		{
			Certificate z = ClientCertificate;
			return z;
		}
		/// <summary>
		/// Null clears the client certificate. A non-null certificate must have a private key, and
		/// when native SSL is available it must also have a non-zero handle. Otherwise 223 or 281
		/// is thrown and the old value stays.
		/// </summary>
		public void SetSession(Certificate z)
		{
			if (z != null)
			{
				if (!z.HasPrivateKey())
				{
					throw new RfcException2(223, "SSLCert must have a private key.");
				}
				if (EmptyBuffers.NativeSslAvailable && z.GetHandle() == IntPtr.Zero)
				{
					throw new RfcException2(281, "SSLCert must have an X509 certificate.");
				}
			}
			ClientCertificate = z;
		}
		public void SetSelectText(string z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				SslProvider = CertificateEncoder.Normalize(z);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		/// <summary>
		/// The default "*" is reported as a fixed provider name. StartSsl passes this text to
		/// SecureChannelStream.
		/// </summary>
		public string GetSelectText()
		{
			string z;
			if (SslProvider.Equals("*"))
			{
				z = "Microsoft Unified Security Protocol Provider";
			}
			else
			{
				z = SslProvider;
			}
			return z;
		}
		public void SetAcceptAnyServerCert(bool z)
		{
			acceptAnyServerCert = z;
		}
		public bool GetAcceptAnyServerCert()
		{
			bool z = acceptAnyServerCert;
			return z;
		}
		/// <summary>
		/// Empty here. IsAutoCommit returns false, and StartSsl passes its result to SetVerifyPeer,
		/// so a subclass overriding both changes peer verification.
		/// </summary>
		public virtual void SetAutoCommit(bool z)
		{
		}
		public virtual bool IsAutoCommit()
		{
			bool z = false;
			return z;
		}
		/// <summary>
		/// Server certificate last seen in ReadFlags. ComputeProxyAuthorization hands it to the
		/// NTLM authenticator when creating it.
		/// </summary>
		public Certificate GetLastCertificate()
		{
			Certificate z = lastCertificate;
			return z;
		}
		/// <summary>
		/// SetPageSize/GetPageSize, SetOffset/GetOffset and SetLimit/GetLimit hold
		/// SslCipherStrength, SslEnabledProtocols and SslSecurityFlags; StartSsl reads them through
		/// these.
		/// </summary>
		public void SetPageSize(int z)
		{
			SslCipherStrength = z;
		}
		public int GetPageSize()
		{
			int z = SslCipherStrength;
			return z;
		}
		public string GetSslAlgorithmList()
		{
			string z = SslAlgorithmList;
			return z;
		}
		public void SetSslAlgorithmList(string z)
		{
			SslAlgorithmList = z;
		}
		public void SetOffset(int z)
		{
			SslEnabledProtocols = z;
		}
		public int GetOffset()
		{
			int z = SslEnabledProtocols;
			return z;
		}
		public void SetLimit(int z)
		{
			SslSecurityFlags = z;
		}
		public int GetLimit()
		{
			int z = SslSecurityFlags;
			return z;
		}
		#endregion
		#region Methods

		/// <summary>
		/// Swaps the socket used by the transport; only allowed while idle.
		/// </summary>
		public virtual void AttachSocket(Socket socket)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				if (connectionState != CS_IDLE)
				{
					throw new RfcException2(211, "Action impossible in control's present state.");
				}
				transport.SetObjectValue(socket);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}

		public void Connect()
		{
			ConnectCore(false);
		}

		/// <summary>
		/// Requires an open connection. It clears ResponseText, enables reading and pumps events
		/// until OnDataReceived fills ResponseText. A complete line ends the response, as does
		/// reaching expectedLength bytes when that is positive; the text is decoded with encoding,
		/// or with the buffer's default when encoding is null. If the connection drops, the last
		/// error is thrown, or 32000 when there is none. OnDataReceived leaves reading disabled
		/// afterwards.
		/// </summary>
		internal string SendCommand(int expectedLength, string encoding)
		{
			if (connectionState != CS_CONNECTED)
			{
				throw new RfcException2(1117, "Action impossible while not connected.");
			}
			expectedResponseLength = expectedLength;
			responseEncoding = encoding;
			ResponseText = null;
			responseBuffer.Reset();
			responseBuffer.SetEncoding(TextCodec.GetDefaultEncoding());
			SetReadEnabled(true);
			while (ResponseText == null)
			{
				if (!IsConnected())
				{
					throw lastError == null ? new RfcException2(32000, "Connection closed.") : lastError;
				}
				base.WaitForEvents();
			}
			expectedResponseLength = 0;
			responseEncoding = null;
			return ResponseText;
		}

		public virtual ProxyConfig GetFirewallSettings()
		{
			ProxyConfig z = firewallSettings;
			return z;
		}

		/// <summary>
		/// Allowed only while idle or disconnecting. The settings are cloned so later changes by
		/// the caller do not affect an attempt, but if Clone throws, the caller's object is used as
		/// is; either way it is marked not connected. Null turns proxying off.
		/// </summary>
		public virtual void SetFirewallSettings(ProxyConfig settings)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				if ((connectionState == CS_IDLE) || (connectionState == CS_DISCONNECTING))
				{
					if (settings != null)
					{
						try
						{
							firewallSettings = (ProxyConfig) settings.Clone();
						}
						catch (Exception)
						{
							firewallSettings = settings;
						}
						firewallSettings.SetConnected(false);
					}
					else
					{
						firewallSettings = null;
					}
				}
				else
				{
					throw new RfcException2(211, "Action impossible in control's present state.");
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}

		public byte[] GetConnectPayload()
		{
			byte[] z = connectPayload;
			return z;
		}

		/// <summary>
		/// Copies length bytes starting at offset into a new array; null data stores an empty
		/// payload. Only allowed while idle or disconnecting.
		/// </summary>
		public void SetConnectPayloadSegment(byte[] data, int offset, int length)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				if ((connectionState == CS_IDLE) || (connectionState == CS_DISCONNECTING))
				{
					if (data == null)
					{
						connectPayload = EmptyBuffers.Empty;
					}
					else
					{
						connectPayload = new byte[length];
						ArrayHelper.Copy(data, offset, connectPayload, 0, length);
					}
				}
				else
				{
					throw new RfcException2(211, "Action impossible in control's present state.");
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}

		public void SetConnectPayload(byte[] data)
		{
			SetConnectPayloadSegment(data, 0, data == null ? 0 : data.Length);
		}

		/// <summary>
		/// Stores the text as given in LocalHost and its normalized form in the transport.
		/// GetLocalHost returns the transport's copy except while connected with a non-empty
		/// LocalHost.
		/// </summary>
		public virtual void SetLocalHost(string z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				if ((connectionState == CS_IDLE) || (connectionState == CS_DISCONNECTING))
				{
					LocalHost = z;
					transport.SetStringValue(CertificateEncoder.Normalize(z));
				}
				else
				{
					throw new RfcException2(107, "Cannot change the LocalHost at this time. A connection is in progress.");
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}

		/// <summary>
		/// While connected with a non-empty LocalHost (for example one filled from a SOCKS5 BIND
		/// reply), that value is returned; otherwise the transport's value is.
		/// </summary>
		public virtual string GetLocalHost()
		{
			bool lockTaken = false;
			string z;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				z = ((connectionState == CS_CONNECTED) && (LocalHost.Length > 0)) ? LocalHost : transport.GetStringValue();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
			return z;
		}

		public virtual void SetLocalPort(int z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				if ((connectionState == CS_IDLE) || (connectionState == CS_DISCONNECTING))
				{
					transport.SetIntValue(z);
				}
				else
				{
					throw new RfcException2(106, "Cannot change the LocalPort at this time. A connection is in progress.");
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}

		/// <summary>
		/// Same rule as GetLocalHost: LocalPort wins only while connected and non-zero.
		/// </summary>
		public virtual int GetLocalPort()
		{
			bool lockTaken = false;
			int z;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				z = ((connectionState == CS_CONNECTED) && (LocalPort != 0)) ? LocalPort : transport.GetIntValue();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
			return z;
		}

		/// <summary>
		/// Normalized before storing. The SOCKS4 step may later replace it with a resolved address,
		/// and a SOCKS5 BIND with the peer's address.
		/// </summary>
		public void SetRemoteHost(string z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				if ((connectionState == CS_IDLE) || (connectionState == CS_DISCONNECTING))
				{
					remoteHost = CertificateEncoder.Normalize(z);
				}
				else
				{
					throw new RfcException2(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}

		public string GetRemoteHost()
		{
			string z = remoteHost;
			return z;
		}

		public void SetRemotePort(int z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				if ((connectionState == CS_IDLE) || (connectionState == CS_DISCONNECTING))
				{
					remotePort = z;
				}
				else
				{
					throw new RfcException2(100, "Cannot change the RemotePort at this time. A connection is in progress.");
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}

		public int GetRemotePort()
		{
			int z = remotePort;
			return z;
		}

		/// <summary>
		/// Starts the base timer and clears SslHandshakeState for a new operation.
		/// </summary>
		internal void ResetSslState()
		{
			base.StartTimer();
			SslHandshakeState = 0;
		}

		/// <summary>
		/// Connects when connect is true and disconnects otherwise; both go through StartConnection
		/// under eventSync. The call blocks when timeout is positive or, for a connect, when
		/// connectionTimeout is; for example, timeout 0 and connectionTimeout 30 make a connect
		/// blocking but a disconnect not. The timer starts only if none is running (timerStart is
		/// 0), and only the call that started it resets it in the finally block, so nested calls
		/// leave an outer timer alone.
		/// </summary>
		public void ConnectCore(bool connect)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				bool blocking = timeout > 0 || (connect && connectionTimeout > 0);
				bool startTimer = blocking && base.timerStart == 0L;
				if (connect)
				{
					// A second connect is refused with 1105 while connecting and with 104 while
					// connected.
					if (connectionState == CS_CONNECTING)
					{
						throw new RfcException2(1105, "Already connecting. If you want to reconnect, close the current connection first.");
					}
					if (connectionState == CS_CONNECTED)
					{
						throw new RfcException2(104, "Already connected. If you want to reconnect, close the current connection first.");
					}
					if (startTimer)
					{
						ResetSslState();
					}
					else
					{
						SslHandshakeState = 0;
					}
				}
				try
				{
					StartConnection(connect, blocking);
				}
				finally
				{
					if (startTimer)
					{
						base.timerStart = 0L;
						if (base.timerActive)
						{
							ReleaseAndNotify();
						}
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}

		/// <summary>
		/// For a blocking connect with connectionTimeout set, timeout is swapped for it and
		/// restored in the finally block. A connect resolves the proxy settings, points the
		/// transport at the proxy or the remote endpoint, enters connecting and clears the last
		/// error; a disconnect from idle only resets the transport flags. The transport is then
		/// started, and when blocking, the loop waits until connectionState differs from the state
		/// set here and no SSL negotiation is running.
		/// </summary>
		internal void StartConnection(bool connect, bool blocking)
		{
			int savedTimeout = timeout;
			bool timeoutReplaced = false;
			if (connect && blocking && connectionTimeout > 0)
			{
				timeout = connectionTimeout;
				timeoutReplaced = true;
				ResetSslState();
			}
			try
			{
				if (connect)
				{
					UpdateEffectiveProxyType();
					// System proxy detection applies only to a fresh connect with auto-detect on,
					// and only when ProxySettings does not exclude the remote endpoint.
					if (!IsConnected() && firewallSettings != null && firewallSettings.GetAutoDetect() && !ProxySettings.IsBypassed(remoteHost, remotePort, null))
					{
						ApplySystemSocksProxy();
					}
					// With a proxy, the transport dials the proxy's host and port; remoteHost and
					// remotePort are then sent inside the handshake.
					if (firewallSettings != null && firewallSettings.GetFirewallType() != FIREWALL_NONE)
					{
						transport.SetAltStringValue(firewallSettings.GetHost());
						transport.SetAltIntValue(firewallSettings.GetPort());
					}
					else
					{
						transport.SetAltStringValue(remoteHost);
						transport.SetAltIntValue(remotePort);
					}
					connectionState = CS_CONNECTING;
					firewallState = 0;
					responseBuffer.Reset();
					SetLastError(null);
					transport.SetDirty(true);
				}
				else
				{
					if (connectionState == CS_IDLE)
					{
						transport.SetFlags(false, false);
						return;
					}
					connectionState = CS_DISCONNECTING;
				}
				connectMode = blocking ? 1 : 2;
				// Captured after the state change, so the wait ends once a callback moves the
				// state to connected, idle or any other value.
				int startState = connectionState;
				try
				{
					transport.SetFlags(connect, blocking);
				}
				catch (RfcException2)
				{
					// A transport refusal puts the state back to idle so a later connect is
					// allowed.
					connectionState = CS_IDLE;
					throw;
				}
				if (connectMode == 1)
				{
					while (startState == connectionState || sslNegotiating)
					{
						try
						{
							base.WaitForEvents();
						}
						catch (RfcException2)
						{
							// A failed wait also resets the state and stops the transport before
							// rethrowing.
							connectionState = CS_IDLE;
							transport.SetFlags(false, false);
							throw;
						}
					}
				}
			}
			finally
			{
				if (timeoutReplaced)
				{
					timeout = savedTimeout;
				}
			}
		}

		/// <summary>
		/// Null or blank input stores an empty string. Otherwise every comma-separated entry must
		/// be hash-signature using known names, compared case-insensitively, or 202 is thrown. The
		/// trimmed input is returned with its case unchanged. For example, "SHA256-RSA, sha1-ecdsa"
		/// is stored as written, while "sha256" alone fails because it has no dash.
		/// </summary>
		private string ValidateSignatureAlgorithms(string value)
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
			string[] entries = CertificateEncoder.Split(value, ",", true, false);
			for (int i = 0; i < entries.Length; i++)
			{
				string[] parts = CertificateEncoder.Split(entries[i], "-", true, false);
				if (parts.Length == 2)
				{
					string hash = parts[0].Trim().ToLower();
					string signature = parts[1].Trim().ToLower();
					if (!((hash.Equals("none") || hash.Equals("md5") || hash.Equals("sha1") || hash.Equals("sha224") || hash.Equals("sha256") || hash.Equals("sha384") || hash.Equals("sha512") || hash.Equals("all")) && (signature.Equals("anonymous") || signature.Equals("rsa") || signature.Equals("dsa") || signature.Equals("ecdsa") || signature.Equals("all"))))
					{
						throw new RfcException2(202, "Invalid TLS12SignatureAlgorithms value '" + entries[i] + "'.");
					}
				}
				else
				{
					throw new RfcException2(202, "Invalid TLS12SignatureAlgorithms value '" + entries[i] + "'.");
				}
			}
			return value;
		}

		/// <summary>
		/// Reads the system proxy list, split on ";", and uses entries starting with "socks="; the
		/// last such entry wins. The host is the text between '=' and the first ':', and the port
		/// is the rest, so "http=p:80;socks=gw:1080" gives host gw and port 1080, and the type
		/// becomes SOCKS5. Nothing changes when no socks entry is found.
		/// </summary>
		private void ApplySystemSocksProxy()
		{
			if (!ProxySettings.HasSystemProxy(RaiseProxyReadErrors))
			{
				return;
			}
			PathTokenizer tokenizer = new PathTokenizer(ProxySettings.GetSystemProxy(RaiseProxyReadErrors), ";");
			string proxHost = "";
			int proxPort = -1;
			while (tokenizer.HasMoreTokens())
			{
				string prop = tokenizer.NextToken();
				int index1 = prop.IndexOf("=");
				int index2 = prop.IndexOf(":");
				if (index1 > -1 && index2 > -1 && prop.StartsWith("socks="))
				{
					proxHost = CertificateEncoder.SubstringRange(prop, index1 + 1, index2);
					proxPort = int.Parse(CertificateEncoder.SubstringFrom(prop, index2 + 1));
				}
			}
			if (proxHost.Length > 0 && proxPort > -1)
			{
				firewallSettings.SetHost(proxHost);
				firewallSettings.SetPort(proxPort);
				firewallSettings.SetFirewallType(FIREWALL_SOCKS5);
			}
		}

		public void SetPendingClose(bool z)
		{
			pendingClose = z;
		}
		public bool IsConnected()
		{
			bool z = connectionState == CS_CONNECTED;
			return z;
		}
		/// <summary>
		/// The transport is updated only while connected; CompleteConnection applies readEnabled
		/// itself once the connection is made.
		/// </summary>
		public void SetReadEnabled(bool z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				readEnabled = z;
				if (connectionState == CS_CONNECTED)
				{
					transport.SetDirty(z);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		public bool IsReadEnabled()
		{
			bool z = readEnabled;
			return z;
		}
		/// <summary>
		/// Stores a copy made by CertificateEncoder.CopyOrEmpty and pushes it to the transport
		/// while connected. RestoreTransportSettings pushes it again after connecting.
		/// </summary>
		public void SetOutgoingBytes(byte[] z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				outgoingBytes = CertificateEncoder.CopyOrEmpty(z);
				if (connectionState == CS_CONNECTED)
				{
					transport.SetBytes(outgoingBytes);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		public byte[] GetOutgoingBytes()
		{
			byte[] z = outgoingBytes;
			return z;
		}

		/// <summary>
		/// Needs either a blocking transport or a timeout, else 702 is thrown. The source is read
		/// in blocks of OutBufferSize bytes (65536 when that is 0), and each block is sent under
		/// eventSync through ForwardReceived with flag 1. IOExceptions become 305. The source is
		/// closed when asked, even after a failure, and errors from closing are ignored.
		/// </summary>
		public virtual void CopyFromStream(ReadableSource source, bool closeSource)
		{
			try
			{
				try
				{
					if (!transport.GetAltIntFlag() && base.GetTimeout() == 0)
					{
						throw new RfcException2(702, "This operation cannot be performed in a non-blocking manner.");
					}
					bool startTimer = timeout > 0 && base.timerStart == 0L;
					if (startTimer)
					{
						ResetSslState();
					}
					try
					{
						byte[] buffer = new byte[GetOutBufferSize() == 0 ? 65536 : GetOutBufferSize()];
						int count;
						while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
						{
							bool lockTaken = false;
							object syncObject = null;
							try
							{
								Monitor.Enter(syncObject = eventSync, ref lockTaken);
								ForwardReceived(buffer, 0, count, 1);
								if (countSentBytes)
								{
									sentByteCount += count;
								}
							}
							finally
							{
								if (lockTaken)
								{
									Monitor.Exit(syncObject);
								}
							}
						}
					}
					finally
					{
						if (startTimer)
						{
							base.timerStart = 0L;
							if (base.timerActive)
							{
								ReleaseAndNotify();
							}
						}
					}
				}
				catch (IOException ex)
				{
					throw new RfcException2(305, "Cannot read from stream: " + RfcException2.GetMessageText(ex));
				}
			}
			finally
			{
				try
				{
					if (closeSource && source != null)
					{
						source.Close();
					}
				}
				catch (IOException)
				{}
			}
		}

		/// <summary>
		/// Disconnect that swallows RfcException2.
		/// </summary>
		protected internal virtual void TryDisconnect()
		{
			try
			{
				StartConnection(false, false);
			}
			catch (RfcException2)
			{}
		}

		/// <summary>
		/// A null buffer or a zero length returns without checking the connection, but still clears
		/// countSentBytes. Otherwise the data goes to transport.SetRange while connected, else 1117
		/// is thrown; the timer handling matches ConnectCore.
		/// </summary>
		public virtual void SendBuffer(byte[] data, int offset, int length)
		{
			countSentBytes = false;
			if (data != null && length != 0)
			{
				bool lockTaken = false;
				object syncObject = null;
				try
				{
					Monitor.Enter(syncObject = eventSync, ref lockTaken);
					if (connectionState == CS_CONNECTED)
					{
						bool startTimer = timeout > 0 && base.timerStart == 0L;
						if (startTimer)
						{
							ResetSslState();
						}
						try
						{
							transport.SetRange(data, offset, length);
						}
						finally
						{
							if (startTimer)
							{
								base.timerStart = 0L;
								if (base.timerActive)
								{
									ReleaseAndNotify();
								}
							}
						}
					}
					else
					{
						throw new RfcException2(1117, "Action impossible while not connected.");
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncObject);
					}
				}
			}
		}

		/// <summary>
		/// Sends length bytes in pieces of at most chunkSize, checking before each piece that the
		/// connection is still open. A drop in the middle therefore throws 1117 after the earlier
		/// pieces were sent. For 150000 bytes and chunkSize 65536, the pieces are 65536, 65536 and
		/// 18928.
		/// </summary>
		internal void SendChunked(byte[] data, int offset, int length, int flags, int chunkSize)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				while (length > 0)
				{
					if (connectionState != CS_CONNECTED)
					{
						throw new RfcException2(1117, "Action impossible while not connected.");
					}
					int count = length > chunkSize ? chunkSize : length;
					transport.SetRangeOffset(data, offset, count, flags);
					offset += count;
					length -= count;
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}

		internal void SendAll(byte[] data, int flags)
		{
			SendChunked(data, 0, data.Length, flags, 65536);
		}

		internal void ForwardReceived(byte[] data, int offset, int length, int flags)
		{
			SendChunked(data, offset, length, flags, 65536);
		}

		/// <summary>
		/// Also kept in maxLineLength because the SOCKS steps overwrite the transport value and
		/// RestoreTransportSettings needs it back.
		/// </summary>
		public void SetMaxLineLength(int z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				maxLineLength = z;
				transport.SetCount(z);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		public int GetMaxLineLength()
		{
			int z = maxLineLength;
			return z;
		}
		/// <summary>
		/// Backs the UseHTTPPolicyFileMethod key.
		/// </summary>
		public bool IsTransportFlagSet()
		{
			bool z = transport.IsCounted();
			return z;
		}
		public void SetUseHttpPolicyFileMethod(bool z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				transport.SetCounted(z);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		/// <summary>
		/// The linger, TCP and buffer setters pass the value straight to the transport under
		/// eventSync; the matching getters read the transport without the lock.
		/// </summary>
		public void SetLinger(bool z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				transport.SetEnabled(z);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		public bool GetLinger()
		{
			bool z = transport.IsHiddenFlag();
			return z;
		}
		public void SetLingerTime(int z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				transport.SetOrdinal(z);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		public int GetLingerTime()
		{
			int z = transport.GetEnabledCount();
			return z;
		}
		public void SetTcpNoDelay(bool z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				transport.SetRequired(z);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		public bool GetTcpNoDelay()
		{
			bool z = transport.IsVisible();
			return z;
		}
		public void SetTcpKeepAlive(bool z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				transport.SetEditable(z);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		public bool GetTcpKeepAlive()
		{
			bool z = transport.IsRequired();
			return z;
		}
		public void SetKeepAliveTime(int z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				transport.SetWidth(z);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		public int GetKeepAliveTime()
		{
			int z = transport.GetEditableCount();
			return z;
		}
		public void SetKeepAliveInterval(int z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				transport.SetPrecision(z);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		public int GetKeepAliveInterval()
		{
			int z = transport.GetWidth();
			return z;
		}
		public virtual void SetInBufferSize(int z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				transport.SetScale(z);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		public int GetInBufferSize()
		{
			int z = transport.GetPrecision();
			return z;
		}
		public virtual void SetOutBufferSize(int z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				transport.SetLength(z);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		public int GetOutBufferSize()
		{
			int z = transport.GetScale();
			return z;
		}
		internal void SetMaxTransferRate(long z)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				transport.SetLongValue(z);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}
		internal long GetMaxTransferRate()
		{
			long z = transport.GetLongValue();
			return z;
		}
		/// <summary>
		/// A positive timeout sets the transport flag that the Blocking key writes; zero or a
		/// negative value clears it.
		/// </summary>
		public override void OnTimeoutChanged(int z)
		{
			base.OnTimeoutChanged(z);
			transport.SetFlagValue((z > 0));
		}
		#endregion
		#region firewall

		/// <summary>
		/// Returns a User-Agent header line ending in CRLF, or an empty string when no agent is
		/// configured.
		/// </summary>
		private string UserAgentHeader()
		{
			string userAgent = firewallSettings.GetUserAgent();
			string header;
			if (!CertificateEncoder.IsNullOrEmpty(userAgent))
			{
				header = "User-Agent: " + userAgent + "\r\n";
			}
			else
			{
				header = "";
			}
			return header;
		}

		/// <summary>
		/// Sends the CONNECT request line, an optional Basic Proxy-Authorization built from the
		/// stored authorization text, the user agent and any payload, then the CRLF that ends the
		/// header block. The payload therefore sits inside the header block.
		/// </summary>
		private void SendTunnelConnect()
		{
			string connectStr = "CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\n";
			string authorization = firewallSettings.GetAuthorization();
			if (authorization.Length > 0)
			{
				connectStr = connectStr + "Proxy-Authorization: Basic " + authorization + "\r\n";
			}
			connectStr += UserAgentHeader();
			transport.SetState(CertificateEncoder.GetBytes(connectStr.ToString()));
			if (connectPayload.Length > 0)
			{
				transport.SetState(connectPayload);
			}
			transport.SetState(EmptyBuffers.Crlf);
		}

		/// <summary>
		/// Lines arrive split on LF, and partial pieces build up in proxyBuffer until the first
		/// complete line, the status line. Later header lines are ignored until an empty line, or
		/// one starting with CR, ends the reply. Then the character at index 9, the first status
		/// digit in "HTTP/1.0 200 ...", decides: '2' completes the proxy step. Anything else, a
		/// status line shorter than ten bytes, or a failure in OnProxyConnected throws 118 with the
		/// decoded status line.
		/// </summary>
		private void ProcessTunnelResponse(byte[] data, bool lineComplete)
		{
			if (proxyStatusLine == null)
			{
				if (lineComplete)
				{
					proxyBuffer.AppendRange(data, 0, data.Length);
					int length = proxyBuffer.GetLength();
					// Drops the CR left before the LF so the stored status line ends at its text.
					if (proxyBuffer.GetByte(length - 1) == 13)
					{
						length--;
					}
					proxyStatusLine = proxyBuffer.Slice(0, length);
				}
				else
				{
					proxyBuffer.AppendOrAssign(data);
				}
			}
			else if (lineComplete && (data.Length == 0 || data[0] == 13))
			{
				try
				{
					if (proxyStatusLine[9] == '2')
					{
						OnProxyConnected();
					}
					else
					{
						throw new RfcException2(118, "Firewall error. " + CertificateEncoder.DecodeString(proxyStatusLine, httpErrorEncoding) + ".");
					}
				}
				catch (Exception)
				{
					throw new RfcException2(118, "Firewall error. " + CertificateEncoder.DecodeString(proxyStatusLine, httpErrorEncoding) + ".");
				}
			}
		}

		private string GetProxyAuthScheme()
		{
			string z = firewallSettings.GetFirewallType() == FIREWALL_NTLM ? "NTLM" : "Negotiate";
			return z;
		}

		private object GetChannelBinding()
		{
			object z = transport.GetHandler() == null ? null : transport.GetHandler().GetSecurityHandle();
			return z;
		}

		/// <summary>
		/// The NTLM or Negotiate authenticator is built once per instance, using the NTLMv2 choice
		/// and last certificate current at that time. It is then reused, so the same object answers
		/// both the first round (empty challenge) and the round after the proxy's challenge. The
		/// Base64 challenge is decoded, and the resulting message is Base64 encoded with line
		/// breaks removed. A null message yields an empty string, and any failure becomes an
		/// RfcException2 with code 0.
		/// </summary>
		internal string ComputeProxyAuthorization(string scheme, string user, string password, string host, string challenge)
		{
			if (ntlmAuthenticator == null)
			{
				ntlmAuthenticator = new NtlmAuthenticator(false, UseSystemSspi, ExtendedProtection);
				ntlmAuthenticator.SetNtlmV2Enabled(IsUseNtlmV2());
				ntlmAuthenticator.SetChannelCertificate(GetLastCertificate());
			}
			string response;
			try
			{
				ntlmAuthenticator.SetSendNtResponse(noLmResponseNtlmV1);
				byte[] challengeBytes = CertificateEncoder.ToByteArray(CertificateEncoder.Base64Decode(challenge));
				byte[] message = ntlmAuthenticator.Authenticate(scheme, user, Domain, password, host, challengeBytes, GetChannelBinding());
				if (message == null)
				{
					return "";
				}
				response = CertificateEncoder.BytesToString(CertificateEncoder.Base64Encode(message));
				response = response.Replace("\r\n", "");
			}
			catch (Exception ex)
			{
				throw new RfcException2(0, RfcException2.GetMessageText(ex));
			}
			return response;
		}

		/// <summary>
		/// First NTLM or Negotiate round. An empty challenge produces the initial token, sent on a
		/// CONNECT whose headers end with the blank line before any payload. firewallState 1 makes
		/// ProcessNtlmResponse expect the 401 or 407 status line.
		/// </summary>
		private void SendNtlmConnect()
		{
			string auth = ComputeProxyAuthorization(GetProxyAuthScheme(), firewallSettings.GetUser(), firewallSettings.GetPassword(), GetRemoteHost(), "");
			string AuthStr = "CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\nProxy-Authorization: " + GetProxyAuthScheme() + " " + auth + "\r\nProxy-Connection: Keep-Alive\r\n" + UserAgentHeader() + "\r\n";
			transport.SetState(CertificateEncoder.GetBytes(AuthStr.ToString()));
			if (connectPayload.Length > 0)
			{
				transport.SetState(connectPayload);
			}
			firewallState = 1;
		}

		/// <summary>
		/// Unauthenticated CONNECT that opens the Digest exchange; the proxy's 401 or 407 reply
		/// carries the challenge. firewallState 1 makes ProcessDigestResponse expect the status
		/// line.
		/// </summary>
		private void SendPlainConnect()
		{
			string connectStr;
			connectStr = "CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\nHost: " + remoteHost + ":" + remotePort + "\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\n" + UserAgentHeader() + "\r\n";
			transport.SetState(CertificateEncoder.GetBytes(connectStr.ToString()));
			if (connectPayload.Length > 0)
			{
				transport.SetState(connectPayload);
			}
			firewallState = 1;
		}

		/// <summary>
		/// Works through states. State 1 reads the status line, which must be 401 or 407. State 2
		/// reads headers, keeping Content-Length and the Proxy-Authenticate challenge. State 3
		/// counts body bytes with single-line mode and terminator turned off. State 4 sends the
		/// answer. State 5 reads the final status, which must start with '2', and restores the
		/// saved transport settings. While the transport is still in line mode (IsHidden), partial
		/// lines keep accumulating in responseBuffer.
		/// </summary>
		private void ProcessDigestResponse(byte[] data, bool lineComplete)
		{
			responseBuffer.AppendOrAssign(data);
			if (!lineComplete && transport.IsHidden())
			{
				return;
			}
			string line;
			int index1;
			int index2;
			string responseCode;
			string statusText;
			switch (firewallState)
			{
				case 1:
					line = responseBuffer.GetEncodedString();
					index1 = line.IndexOf(" ");
					index2 = line.IndexOf(" ", index1 + 1);
					responseCode = CertificateEncoder.SubstringRange(line, index1 + 1, index2);
					statusText = CertificateEncoder.SubstringFrom(line, index2 + 1);
					int conStatus = int.Parse(responseCode);
					// Any status other than an authentication request closes the connection,
					// reports the line and throws 118.
					if (!(conStatus == 401 || conStatus == 407))
					{
						StartConnection(false, false);
						NotifyError(118, line);
						throw new RfcException2(118, "Firewall error: " + conStatus + " " + statusText);
					}
					responseBuffer.Reset();
					firewallState = 2;
					break;
				case 2:
					line = responseBuffer.GetEncodedString();
					// The empty line ends the headers. Single-line mode and the terminator are
					// turned off so the body is counted in raw bytes, and with Content-Length 0
					// the answer goes out at once.
					if (line.Length == 0)
					{
						firewallState = 3;
						transport.SetReadOnly(false);
						transport.SetBytes(EmptyBuffers.Empty);
						if (contentLength == 0)
						{
							firewallState = 4;
							SendDigestAuthorization();
						}
					}
					string paramName = HeaderUtils.GetName(line);
					string paramValue = HeaderUtils.GetValue(line);
					if (CertificateEncoder.EqualsIgnoreCase(paramName, "Content-Length"))
					{
						contentLength = int.Parse(paramValue);
						receivedLength = 0;
					}
					else if (CertificateEncoder.EqualsIgnoreCase(paramName, "Proxy-Authenticate"))
					{
						digestAuthenticator.ParseChallenge(paramValue);
					}
					break;
				case 3:
					// For example, Content-Length 120 arriving as chunks of 100 and 20 sends the
					// answer on the second chunk.
					receivedLength += data.Length;
					// Once the whole challenge body has been consumed, the authorized request is
					// sent. With Content-Length 0, this happens as soon as the headers end.
					if (receivedLength >= contentLength)
					{
						firewallState = 4;
						SendDigestAuthorization();
					}
					break;
				case 4:
					SendDigestAuthorization();
					break;
				case 5:
					line = responseBuffer.GetEncodedString();
					index1 = line.IndexOf(" ");
					index2 = line.IndexOf(" ", index1 + 1);
					responseCode = CertificateEncoder.SubstringRange(line, index1 + 1, index2);
					statusText = CertificateEncoder.SubstringFrom(line, index2 + 1);
					// Only a 2xx reply to the authorized CONNECT is accepted.
					if (responseCode[0] != '2')
					{
						StartConnection(false, false);
						NotifyError(118, proxyBuffer.GetEncodedString());
						throw new RfcException2(118, "Firewall error: " + responseCode + " " + statusText);
					}
					responseBuffer.Reset();
					firewallState = 6;
					transport.SetReadOnly(savedSingleLineMode);
					transport.SetBytes(savedOutgoingBytes);
					OnProxyConnected();
					break;
			}
			responseBuffer.Reset();
		}

		/// <summary>
		/// Computes the Digest answer from the stored challenge, the proxy user and password and
		/// the configured auth target, for method CONNECT with an empty body, and sends it. State 5
		/// then waits for the final status.
		/// </summary>
		private void SendDigestAuthorization()
		{
			digestAuthenticator.SetCredentials(firewallSettings.GetUser(), firewallSettings.GetPassword());
			digestAuthenticator.ComputeResponse("CONNECT", firewallSettings.GetAuthTarget(), EmptyBuffers.Empty);
			string authorization = digestAuthenticator.GetAuthorization();
			string AuthStr = "CONNECT " + GetRemoteHost() + ":" + GetRemotePort() + " HTTP/1.0\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\nProxy-Authorization: " + authorization + "\r\n" + UserAgentHeader() + "\r\n";
			transport.SetState(CertificateEncoder.GetBytes(AuthStr));
			firewallState = 5;
		}

		/// <summary>
		/// Works through states. State 1 reads the status line, which must be 401 or 407. State 2
		/// reads headers, noting Content-Length, the challenge after the scheme name and chunked
		/// encoding; the empty line moves to state 3, or 6 when chunked. State 6 reads a hex chunk
		/// size. State 3 counts body lines through ProcessNtlmBody, which sends the second CONNECT
		/// and moves to state 4. State 4 checks that the status starts with '2'. State 5 skips the
		/// remaining headers until the empty line, then completes the proxy step.
		/// </summary>
		private void ProcessNtlmResponse(byte[] data, bool lineComplete)
		{
			responseBuffer.AppendOrAssign(data);
			if (!lineComplete)
			{
				return;
			}
			string line;
			int index1;
			int index2;
			string responseCode;
			string statusText;
			switch (firewallState)
			{
				case 1:
					line = responseBuffer.GetEncodedString();
					index1 = line.IndexOf(" ");
					index2 = line.IndexOf(" ", index1 + 1);
					responseCode = CertificateEncoder.SubstringRange(line, index1 + 1, index2);
					statusText = CertificateEncoder.SubstringFrom(line, index2 + 1);
					int conStatus = int.Parse(responseCode);
					if (!(conStatus == 401 || conStatus == 407))
					{
						StartConnection(false, false);
						NotifyError(118, line);
						throw new RfcException2(118, "Firewall error: " + conStatus + " " + statusText);
					}
					responseBuffer.Reset();
					firewallState = 2;
					break;
				case 2:
					line = responseBuffer.GetEncodedString();
					string paramName = HeaderUtils.GetName(line);
					string paramValue = HeaderUtils.GetValue(line);
					if (CertificateEncoder.EqualsIgnoreCase(paramName, "Content-Length"))
					{
						contentLength = int.Parse(paramValue);
						receivedLength = 0;
					}
					else if (CertificateEncoder.EqualsIgnoreCase(paramName, "Proxy-Authenticate"))
					{
						string scheme = GetProxyAuthScheme();
						// Cuts off the scheme and the following space: with scheme NTLM, "NTLM
						// abc" leaves "abc". A header no longer than the scheme plus one character
						// is ignored.
						if (paramValue.Length > scheme.Length + 1)
						{
							proxyBuffer.AssignText(CertificateEncoder.SubstringFrom(paramValue, scheme.Length + 1));
						}
					}
					else if (CertificateEncoder.EqualsIgnoreCase(paramName, "Transfer-Encoding"))
					{
						if (paramValue.Length > 0 && CertificateEncoder.EqualsIgnoreCase(paramValue, "Chunked"))
						{
							isChunked = true;
						}
					}
					if (lineComplete && data.Length == 0)
					{
						firewallState = isChunked ? 6 : 3;
					}
					responseBuffer.Reset();
					// With no body announced and no chunking, the challenge is answered right
					// away.
					if (firewallState == 3 && contentLength == 0)
					{
						ProcessNtlmBody(data);
					}
					break;
				case 3:
					ProcessNtlmBody(data);
					break;
				case 6:
					if (responseBuffer.GetLength() > 0)
					{
						// The chunk size line is hexadecimal, so "1a" means a 26-byte chunk.
						contentLength = int.Parse(responseBuffer.GetEncodedString(), NumberStyles.HexNumber);
						receivedLength = 0;
						firewallState = 3;
					}
					responseBuffer.Reset();
					break;
				case 4:
					line = responseBuffer.GetEncodedString();
					index1 = line.IndexOf(" ");
					index2 = line.IndexOf(" ", index1 + 1);
					responseCode = CertificateEncoder.SubstringRange(line, index1 + 1, index2);
					statusText = CertificateEncoder.SubstringFrom(line, index2 + 1);
					if (responseCode[0] != '2')
					{
						StartConnection(false, false);
						NotifyError(118, proxyBuffer.GetEncodedString());
						throw new RfcException2(118, "Firewall error: " + responseCode + " " + statusText);
					}
					responseBuffer.Reset();
					firewallState = 5;
					break;
				case 5:
					responseBuffer.Reset();
					// The empty line after the final headers means the tunnel is open.
					if (lineComplete && data.Length == 0)
					{
						OnProxyConnected();
					}
					break;
			}
		}

		/// <summary>
		/// Counts each line's length plus 2 for its stripped CRLF until contentLength is reached.
		/// With Content-Length 10 and lines "abc", "de" and "", the totals are 5, 9 and 11, so the
		/// answer goes out on the third line. In a chunked body, a non-empty chunk returns to state
		/// 6 for the next size line, and only the final zero-size chunk leads on. The answer uses
		/// the challenge in proxyBuffer; then the counters reset and state 4 waits for the final
		/// status.
		/// </summary>
		private void ProcessNtlmBody(byte[] data)
		{
			receivedLength += data.Length + 2;
			responseBuffer.Reset();
			if (receivedLength < contentLength)
			{
				return;
			}
			if (isChunked && contentLength > 0)
			{
				firewallState = 6;
				return;
			}
			string auth = ComputeProxyAuthorization(GetProxyAuthScheme(), firewallSettings.GetUser(), firewallSettings.GetPassword(), GetRemoteHost(), proxyBuffer.GetEncodedString());
			string AuthStr = "CONNECT " + GetRemoteHost() + ":" + GetRemotePort() + " HTTP/1.0\r\nProxy-Authorization: " + GetProxyAuthScheme() + " " + auth + "\r\nProxy-Connection: Keep-Alive\r\n" + UserAgentHeader() + "\r\n";
			transport.SetState(CertificateEncoder.GetBytes(AuthStr));
			isChunked = false;
			receivedLength = contentLength = 0;
			firewallState = 4;
		}

		#endregion
		#region socks

		/// <summary>
		/// SOCKS4 CONNECT: version 4, command 1, the port in big-endian order, four IPv4 bytes, the
		/// user id and a closing zero, so the array is the user length plus 9. Port 8080 gives
		/// bytes 31 and 144. A host that is not a dotted number is resolved first and remoteHost is
		/// replaced by the result; a resolution failure throws 118.
		/// </summary>
		private void SendSocks4Connect()
		{
			byte[] address = EncodeSocksAddress(remoteHost);
			if (address[0] != 1)
			{
				try
				{
					remoteHost = BufferCopier.ResolveAddress(remoteHost, IsIPv6Enabled());
					address = EncodeSocksAddress(remoteHost);
				}
				catch (Exception)
				{
					throw new RfcException2(118, "Firewall error. Only resolved ip addresses are accepted.");
				}
			}
			byte[] user = CertificateEncoder.GetBytes(firewallSettings.GetUser());
			byte[] request = new byte[user.Length + 9];
			request[0] = 4;
			request[1] = 1;
			request[2] = (byte) (remotePort >> 8);
			request[3] = (byte) (remotePort & 255);
			ArrayHelper.Copy(address, 1, request, 4, 4);
			ArrayHelper.Copy(user, 0, request, 8, user.Length);
			request[request.Length - 1] = 0;
			transport.SetState(request);
		}

		/// <summary>
		/// The reply code is in the second byte, and 90 means granted. Codes 91 to 93 map to
		/// socks4Errors entries 1 to 3; any other code falls outside the table and is reported as
		/// not known.
		/// </summary>
		private void ProcessSocks4Response(byte[] data, bool lineComplete)
		{
			if (data[1] == 90)
			{
				OnProxyConnected();
			}
			else
			{
				string message;
				try
				{
					message = data[1] + ": " + socks4Errors[data[1] - 90];
				}
				catch (Exception)
				{
					message = data[1] + ": <not known>";
				}
				throw new RfcException2(118, "Firewall error. " + message + ".");
			}
		}

		/// <summary>
		/// Tries plain SOCKS4 first. When that fails with 118 because the host could not be
		/// resolved, it sends the SOCKS4a form: IP bytes 0, 0, 0, 1, the user id, a zero, the host
		/// name and a zero. The name bytes come from EncodeSocksAddress's domain form after its
		/// two-byte prefix, so with no user and host "srv" the request is 8 + 0 + 1 + 3 + 1 = 13
		/// bytes. Other errors are rethrown.
		/// </summary>
		private void SendSocks4aConnect()
		{
			try
			{
				SendSocks4Connect();
			}
			catch (RfcException2 ex)
			{
				if (ex.GetCode() == 118)
				{
					byte[] user = CertificateEncoder.GetBytes(firewallSettings.GetUser());
					byte[] host = EncodeSocksAddress(remoteHost);
					int hostLength = host.Length;
					byte[] request = new byte[8 + user.Length + 1 + (hostLength - 2) + 1];
					request[0] = 4;
					request[1] = 1;
					request[2] = (byte) (remotePort >> 8);
					request[3] = (byte) (remotePort & 255);
					request[4] = request[5] = request[6] = 0;
					request[7] = 1;
					ArrayHelper.Copy(user, 0, request, 8, user.Length);
					request[8 + user.Length] = 0;
					ArrayHelper.Copy(host, 2, request, 9 + user.Length, hostLength - 2);
					request[request.Length - 1] = 0;
					transport.SetState(request);
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Offers two methods, 0 (none) and 2 (user name and password). State 1 of
		/// ProcessSocks5Response reads the server's two-byte choice.
		/// </summary>
		private void SendSocks5Greeting()
		{
			byte[] greeting = new byte[4];
			greeting[0] = 5;
			greeting[1] = 2;
			greeting[2] = 0;
			greeting[3] = 2;
			transport.SetState(greeting);
		}

		/// <summary>
		/// User name and password subnegotiation: version 1, user length, user, password length,
		/// password, with each length in one byte.
		/// </summary>
		private void SendSocks5Credentials()
		{
			byte[] user = CertificateEncoder.GetBytes(firewallSettings.GetUser());
			byte[] password = CertificateEncoder.GetBytes(firewallSettings.GetPassword());
			byte[] request = new byte[3 + user.Length + password.Length];
			request[0] = 1;
			request[1] = (byte) user.Length;
			ArrayHelper.Copy(user, 0, request, 2, user.Length);
			request[2 + user.Length] = (byte) password.Length;
			ArrayHelper.Copy(password, 0, request, 3 + user.Length, password.Length);
			transport.SetState(request);
		}

		private byte[] EncodeSocksAddress(string host)
		{
			PathTokenizer tokenizer = new PathTokenizer(host, ".");
			byte[] address = new byte[5];
			address[0] = 1;
			int index = 1;
			while (tokenizer.HasMoreTokens())
			{
				try
				{
					if (index > 4)
					{
						index = 6;
						break;
					}
					address[index++] = (byte) int.Parse(tokenizer.NextToken());
				}
				catch (FormatException)
				{
					index = 6;
				}
			}
			if (index == 1 || index == 6)
			{
				byte length = (byte) host.Length;
				address = new byte[length + 2];
				address[0] = 3;
				address[1] = length;
				ArrayHelper.Copy(CertificateEncoder.GetBytes(host), 0, address, 2, length);
			}
			return address;
		}

		/// <summary>
		/// Clears socksBoundAddress so a CONNECT reply completes directly, and sets the transport
		/// to read the 5-byte reply header. For BIND, the local and remote endpoints are cleared so
		/// the two BIND replies can fill them.
		/// </summary>
		private void SendSocks5Request()
		{
			socksBoundAddress = null;
			transport.SetCount(5);
			if (firewallListener)
			{
				LocalHost = "";
				LocalPort = 0;
				remoteHost = "";
				remotePort = 0;
				SendSocks5Bind();
			}
			else
			{
				SendSocks5Connect();
			}
		}

		/// <summary>
		/// Request: version 5, command 1 (CONNECT), reserved 0, the encoded address, then the port
		/// in big-endian order. Its length is the address length plus 5.
		/// </summary>
		private void SendSocks5Connect()
		{
			byte[] address = EncodeSocksAddress(remoteHost);
			int hostLen = address.Length;
			byte[] request = new byte[hostLen + 5];
			request[0] = 5;
			request[1] = 1;
			request[2] = 0;
			ArrayHelper.Copy(address, 0, request, 3, hostLen);
			request[3 + hostLen] = (byte) (remotePort >> 8);
			request[4 + hostLen] = (byte) (remotePort & 255);
			transport.SetState(request);
		}

		/// <summary>
		/// BIND request with command 2, an empty domain address and port 0.
		/// </summary>
		private void SendSocks5Bind()
		{
			byte[] address = EncodeSocksAddress("");
			int hostLen = address.Length;
			byte[] request = new byte[hostLen + 5];
			request[0] = 5;
			request[1] = 2;
			request[2] = 0;
			ArrayHelper.Copy(address, 0, request, 3, hostLen);
			request[3 + hostLen] = 0;
			request[4 + hostLen] = 0;
			transport.SetState(request);
		}

		/// <summary>
		/// Reads the address type and first address byte from the 5-byte reply header and tells the
		/// transport how many bytes remain. IPv4 needs 3 address bytes plus the 2-byte port, so 5.
		/// A domain needs the name length plus 2, so a 9-byte name gives 11. IPv6 needs 15 plus 2,
		/// so 17. Unknown types throw 118. The first byte is kept as a partial address only for
		/// BIND.
		/// </summary>
		private void ParseSocks5AddressType(byte addressType, byte firstByte)
		{
			int remaining;
			string address;
			switch (addressType)
			{
				case 1:
					address = (firstByte & 255) + ".";
					remaining = 5;
					break;
				case 3:
					address = "";
					remaining = (byte) (firstByte + 2);
					break;
				case 4:
					address = CertificateEncoder.ToHex((int) firstByte) + ":";
					remaining = 17;
					break;
				default:
					throw new RfcException2(118, "Firewall error. " + CertificateEncoder.FormatBytes(proxyStatusLine) + ".");
			}
			if (firewallListener)
			{
				socksBoundAddress = address;
			}
			firewallState = 4;
			transport.SetCount(remaining);
		}

		private void ParseSocks5BoundAddress(byte[] data)
		{
			if (socksBoundAddress == null)
			{
				OnProxyConnected();
				return;
			}
			int port;
			int offset;
			try
			{
				if (socksBoundAddress.EndsWith("."))
				{
					offset = 3;
					socksBoundAddress = socksBoundAddress + (data[0] & 255) + "." + (data[1] & 255) + "." + (data[2] & 255);
				}
				else if (socksBoundAddress.Length == 0)
				{
					offset = data.Length - 2;
					socksBoundAddress = CertificateEncoder.GetString(data, 0, offset);
				}
				else
				{
					for (offset = 0; offset < 15; offset++)
					{
						socksBoundAddress += CertificateEncoder.ToHex((int) data[offset]);
						if (offset < 14)
						{
							socksBoundAddress += ":";
						}
					}
				}
				port = ((data[offset] & 255) << 8) | (data[offset + 1] & 255);
			}
			catch (Exception)
			{
				throw new RfcException2(118, "Firewall error. " + CertificateEncoder.FormatBytes(proxyStatusLine) + ".");
			}
			if (LocalHost.Length == 0)
			{
				LocalHost = socksBoundAddress;
				LocalPort = port;
				firewallState = 3;
			}
			else
			{
				remoteHost = socksBoundAddress;
				remotePort = port;
				OnProxyConnected();
			}
			socksBoundAddress = null;
		}

		/// <summary>
		/// State 1 handles the method choice: 2 sends credentials, 0 goes straight to the request,
		/// and anything else, including 255, throws 118. State 2 checks the credential result,
		/// state 3 the request's reply header, and state 4 reads the rest of the bound address.
		/// </summary>
		private void ProcessSocks5Response(byte[] data, bool lineComplete)
		{
			switch (firewallState)
			{
				case 1:
					if (data[1] == 2)
					{
						firewallState = 2;
						SendSocks5Credentials();
					}
					else if (data[1] == 0)
					{
						firewallState = 3;
						SendSocks5Request();
					}
					else
					{
						if (data[1] == 255)
						{
							firewallState = 0;
							throw new RfcException2(118, "Firewall error. Authentication method not accepted by server.");
						}
						throw new RfcException2(118, "Firewall error. Authentication method not accepted by server.");
					}
					break;
				case 2:
					if (data[1] == 0)
					{
						firewallState = 3;
						SendSocks5Request();
					}
					else
					{
						throw new RfcException2(118, "Firewall error. User " + firewallSettings.GetUser() + " not accepted.");
					}
					break;
				case 3:
					if (data[1] == 0)
					{
						ParseSocks5AddressType(data[3], data[4]);
					}
					else
					{
						string message;
						try
						{
							// Reply codes 1 to 8 have text; higher codes fall outside the table
							// and read as Unassigned.
							message = data[1] + ": " + socksErrors[(int) data[1]];
						}
						catch (Exception)
						{
							message = data[1] + ": Unassigned";
						}
						throw new RfcException2(118, "Firewall error." + message + ".");
					}
					break;
				case 4:
					ParseSocks5BoundAddress(data);
					break;
			}
		}

		/// <summary>
		/// Puts back the line terminator, line length and single-line mode that the handshakes
		/// changed. CompleteConnection calls it before reporting success.
		/// </summary>
		private void RestoreTransportSettings()
		{
			transport.SetBytes(outgoingBytes);
			transport.SetCount(maxLineLength);
			transport.SetReadOnly(singleLineMode);
		}

		#endregion
		#region completion

		/// <summary>
		/// Called when the transport's connect finishes, and an error ends the attempt. Without a
		/// proxy, the connection completes at once. With one, the transport's mode and bytes are
		/// saved, single-line mode is turned off, and the first request for that proxy kind is
		/// sent. The transport is set up to frame the reply: LF lines for the tunnel, line mode for
		/// Digest and NTLM, and fixed sizes of 8 or 2 bytes for SOCKS. Failures are stored, end the
		/// attempt in blocking mode and stop the transport.
		/// </summary>
		internal void OnTransportConnected(RfcException2 error)
		{
			if (error != null)
			{
				ReportStatus("Remote host disconnected.", error);
				SetLastError(error);
				FinishConnectAttempt(error);
				return;
			}
			OnTransportOpened();
			try
			{
				if (firewallSettings == null || firewallSettings.GetFirewallType() == FIREWALL_NONE)
				{
					OnProxyConnected();
				}
				else
				{
					savedSingleLineMode = transport.IsHidden();
					savedOutgoingBytes = transport.GetBytes();
					transport.SetReadOnly(false);
					switch (firewallSettings.GetFirewallType())
					{
						case FIREWALL_TUNNEL:
							transport.SetBytes(EmptyBuffers.Lf);
							proxyBuffer.Reset();
							proxyStatusLine = null;
							SendTunnelConnect();
							break;
						case FIREWALL_DIGEST:
							transport.SetReadOnly(true);
							proxyBuffer.Reset();
							proxyStatusLine = null;
							digestAuthenticator.Reset();
							SendPlainConnect();
							break;
						case FIREWALL_NTLM:
						case FIREWALL_NEGOTIATE:
							transport.SetReadOnly(true);
							proxyBuffer.Reset();
							proxyStatusLine = null;
							SendNtlmConnect();
							break;
						case FIREWALL_SOCKS4:
							transport.SetBytes(EmptyBuffers.Empty);
							transport.SetCount(8);
							SendSocks4Connect();
							break;
						case FIREWALL_SOCKS4A:
							transport.SetBytes(EmptyBuffers.Empty);
							transport.SetCount(8);
							SendSocks4aConnect();
							break;
						case FIREWALL_SOCKS5:
							firewallState = 1;
							transport.SetBytes(EmptyBuffers.Empty);
							transport.SetCount(2);
							SendSocks5Greeting();
							break;
					}
				}
			}
			catch (RfcException2 ex)
			{
				SetLastError(ex);
				if (connectMode == 1)
				{
					connectionState = CS_IDLE;
				}
				try
				{
					transport.SetFlags(false, false);
				}
				catch (RfcException2)
				{}
			}
		}

		/// <summary>
		/// Ignored once an error is stored. While connected, data completes a pending SendCommand
		/// response or goes to dataStream, then reaches the event target whole or as fixed-size
		/// records. Before that point, with a proxy the data feeds the handshake. Without one, it
		/// waits in 100 ms steps for the connection to complete and then handles the data again,
		/// giving up if the transport's object changes or a disconnect starts.
		/// </summary>
		internal void OnDataReceived(byte[] data, bool lineComplete)
		{
			if (lastError != null)
			{
				return;
			}
			if (connectionState == CS_CONNECTED)
			{
				if (ResponseText == null)
				{
					responseBuffer.AppendOrAssign(data);
					if (lineComplete || (expectedResponseLength > 0 && responseBuffer.GetLength() >= expectedResponseLength))
					{
						if (responseEncoding == null)
						{
							ResponseText = responseBuffer.GetString();
						}
						else
						{
							ResponseText = CertificateEncoder.DecodeString(responseBuffer.ToArray(), responseEncoding);
						}
						responseBuffer.Reset();
						SetReadEnabled(false);
					}
				}
				else
				{
					try
					{
						if (dataStream != null)
						{
							dataStream.Write(data);
						}
					}
					catch (Exception ex)
					{
						SetLastError(ex);
					}
				}
				if (recordLength > 0)
				{
					DeliverRecords(data, lineComplete);
				}
				else
				{
					NotifyData(data, lineComplete);
				}
			}
			else
			{
				try
				{
					if (firewallSettings == null || firewallSettings.GetFirewallType() == FIREWALL_NONE)
					{
						object marker = transport.GetObjectValue();
						while (marker == transport.GetObjectValue() && connectionState != CS_DISCONNECTING)
						{
							BufferCopier.Wait(eventSync, 100);
							if (connectionState == CS_CONNECTED)
							{
								OnDataReceived(data, lineComplete);
								break;
							}
						}
					}
					else
					{
						switch (firewallSettings.GetFirewallType())
						{
							case FIREWALL_TUNNEL:
								ProcessTunnelResponse(data, lineComplete);
								break;
							case FIREWALL_DIGEST:
								ProcessDigestResponse(data, lineComplete);
								break;
							case FIREWALL_NTLM:
							case FIREWALL_NEGOTIATE:
								ProcessNtlmResponse(data, lineComplete);
								break;
							case FIREWALL_SOCKS4:
							case FIREWALL_SOCKS4A:
								ProcessSocks4Response(data, lineComplete);
								break;
							case FIREWALL_SOCKS5:
								ProcessSocks5Response(data, lineComplete);
								break;
						}
					}
				}
				catch (RfcException2 ex)
				{
					SetLastError(ex);
					if (connectMode == 1)
					{
						connectionState = CS_IDLE;
					}
					try
					{
						transport.SetFlags(false, false);
					}
					catch (RfcException2)
					{}
				}
			}
		}

		/// <summary>
		/// Called when the transport closes. An attempt that is still connecting fails with the
		/// last error, or 32000 when there is none. An open or closing connection runs
		/// FinishDisconnect, and the proxy settings are marked not connected.
		/// </summary>
		internal void OnConnectCompleted(RfcException2 error)
		{
			if (error != null)
			{
				SetLastError(error);
			}
			OnTransportClosed();
			SslHandshakeState = 0;
			if (connectionState == CS_CONNECTING)
			{
				FinishConnectAttempt(lastError == null ? new RfcException2(32000, "Could not establish connection.") : lastError);
			}
			else if (connectionState != CS_IDLE)
			{
				FinishDisconnect(lastError);
			}
			if (firewallSettings != null)
			{
				firewallSettings.SetConnected(false);
			}
		}

		/// <summary>
		/// Only an open connection runs HandleDisconnect; in other states the call does nothing.
		/// </summary>
		internal void OnDisconnected(RfcException2 error)
		{
			if (connectionState == CS_CONNECTED)
			{
				HandleDisconnect(error);
			}
		}

		/// <summary>
		/// Normally ready means connected, but with proxyType 1 it means the SSL handshake has
		/// reached state 3.
		/// </summary>
		internal void CheckSslReadyState()
		{
			bool ready = connectionState == CS_CONNECTED;
			if (proxyType == 1)
			{
				ready = SslHandshakeState == 3;
			}
			if (ready)
			{
				NotifyConnected();
			}
		}

		/// <summary>
		/// Builds the native SecureChannelStream or, without native SSL, SslRecordProtocol,
		/// configures it from the SSL settings and installs it as the transport handler.
		/// sslNegotiating stays true meanwhile, so StartConnection's wait continues. With a
		/// positive timeout it pumps events, giving each wait the milliseconds left, until the
		/// handshake reaches state 3 or connectionState changes. If the state ends in idle, the
		/// stream's last exception is rethrown, or 32000 when there is none.
		/// </summary>
		private bool StartSsl(int timeoutSeconds)
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				try
				{
					sslNegotiating = true;
					ISecureStream stream = null;
					SecureChannelStream channel = null;
					SslRecordProtocol protocol = null;
					if (!IsLegacyPlatform())
					{
						channel = new SecureChannelStream(sslClientMode, useDefaultCredentials, GetPageSize(), GetSelectText(), GetLimit(), reuseSslSession, CertChainFlags, sslIncludeCertChain);
						stream = channel;
					}
					else
					{
						protocol = new SslRecordProtocol(sslClientMode, GetLimit());
						protocol.SetHashAlgorithms(tls12SignatureAlgorithms);
						protocol.SetAllowWeakKeys(allowWeakDhKeys);
						protocol.SetDhKeySize(DhKeySize);
						stream = protocol;
					}
					stream.SetLogger(this);
					stream.SetCertificateSource(ClientCertificate);
					stream.SetVerifyPeer(IsAutoCommit());
					stream.SetContext(sslSessionInfo);
					stream.SetCertificateSelector(certificateSelector);
					stream.SetCredentialFlags(SslEnabledProtocols);
					// A client checks the name of the remote host; in server mode the local host
					// name is used.
					stream.SetTargetName(sslClientMode ? GetRemoteHost() : GetLocalHost());
					stream.SetReuseSession(reuseSslSession);
					stream.SetCheckChain(sslIncludeCertChain);
					stream.SetTargetHost(SslAlgorithmList);
					stream.SetAllowRenegotiation(renegotiationEnabled);
					transport.SetHandler(stream);
					if (timeoutSeconds > 0)
					{
						long deadline = ArrayHelper.CurrentTimeMillis() + timeoutSeconds * 1000;
						int startState = connectionState;
						while (SslHandshakeState != 3 && connectionState == startState)
						{
							OnAfterDisconnect((int) (deadline - ArrayHelper.CurrentTimeMillis()));
						}
						if (connectionState == CS_IDLE)
						{
							if (!IsLegacyPlatform())
							{
								if (channel.GetLastException() != null)
								{
									throw channel.GetLastException();
								}
							}
							else
							{
								if (protocol.lastException != null)
								{
									throw protocol.lastException;
								}
							}
							throw new RfcException2(32000, "Remote host disconnected during SSL negotiation.");
						}
					}
					return true;
				}
				finally
				{
					sslNegotiating = false;
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}

		/// <summary>
		/// Reports firewall completion when a proxy was used, then reports the remote connection,
		/// and continues with CompleteConnection.
		/// </summary>
		private void OnProxyConnected()
		{
			if (firewallSettings != null && firewallSettings.GetFirewallType() != FIREWALL_NONE)
			{
				ReportStatus("Firewall connection complete.", null);
			}
			ReportStatus("Remote host connection complete.", null);
			CompleteConnection();
		}

		/// <summary>
		/// Pauses reading, then applies EffectiveProxyType: 3 needs nothing and 1 starts SSL at
		/// once. For 2 in handshake state 1, it moves to state 2, sets a CRLF terminator, resumes
		/// reading and returns without completing; in state 2, it starts SSL. StartSsl gets timeout
		/// when a timer runs, else 20. On success, settings are restored, the attempt finishes,
		/// reading resumes according to readEnabled and waiters are woken. Any exception ends the
		/// attempt and stops the transport.
		/// </summary>
		private void CompleteConnection()
		{
			try
			{
				transport.SetDirty(false);
				bool connected = true;
				switch (EffectiveProxyType)
				{
					case 3:
						break;
					case 1:
						connected = StartSsl(base.timerStart != 0L ? timeout : 20);
						break;
					case 2:
						switch (SslHandshakeState)
						{
							case 1:
								SslHandshakeState = 2;
								transport.SetBytes(EmptyBuffers.Crlf);
								transport.SetDirty(true);
								return;
							case 2:
								connected = StartSsl(base.timerStart != 0L ? timeout : 20);
								break;
						}
						break;
				}
				if (connected)
				{
					RestoreTransportSettings();
					FinishConnectAttempt(null);
					transport.SetDirty(readEnabled);
					BufferCopier.PulseAll(eventSync);
				}
			}
			catch (Exception ex)
			{
				SetLastError(ex);
				FinishConnectAttempt(base.GetLastException());
				try
				{
					transport.SetFlags(false, false);
				}
				catch (RfcException2)
				{}
			}
		}

		/// <summary>
		/// Wakes waiters on eventSync, then waits in 20 ms steps until the dispatcher has run all
		/// posted events or an error is stored.
		/// </summary>
		internal void PumpEvents()
		{
			BufferCopier.PulseAll(eventSync);
			while (lastError == null && !eventDispatcher.IsIdle())
			{
				BufferCopier.Wait(eventSync, 20);
			}
		}

		/// <summary>
		/// Appends data and emits every complete record with lineComplete false; leftover bytes
		/// wait for the next call. With recordLength 4 and 10 bytes, two 4-byte records are sent
		/// and 2 bytes are kept. If recordLength becomes zero or less during delivery, the leftover
		/// is sent at once with the caller's lineComplete.
		/// </summary>
		private void DeliverRecords(byte[] data, bool lineComplete)
		{
			recordBuffer.Append(data);
			while (recordBuffer.GetLength() >= recordLength)
			{
				byte[] record = recordBuffer.Slice(0, recordLength);
				recordBuffer = recordBuffer.RemoveRange(0, recordLength);
				NotifyData(record, false);
				if (recordLength <= 0)
				{
					data = recordBuffer.ToArray();
					recordBuffer.Reset();
					NotifyData(data, lineComplete);
					return;
				}
			}
		}

		/// <summary>
		/// Disconnects while ignoring errors, then shuts the base down; both happen under
		/// eventSync.
		/// </summary>
		public override void Abort()
		{
			bool lockTaken = false;
			object syncObject = null;
			try
			{
				Monitor.Enter(syncObject = eventSync, ref lockTaken);
				try
				{
					StartConnection(false, false);
				}
				catch (RfcException2)
				{}
				base.Shutdown();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncObject);
				}
			}
		}

		internal void ForwardEventText(string text)
		{
			ReadText(text);
		}

		/// <summary>
		/// A call on a thread other than the event thread is posted to the dispatcher and pumped,
		/// so the sink runs on the event thread; otherwise the sink is called directly. ReadFlags,
		/// OnSslHandshakeComplete, FinishConnectAttempt and FinishDisconnect use the same rule.
		/// </summary>
		public virtual void ReadText(string text)
		{
			if (base.EventThread != null && (object) BufferCopier.CurrentThread() != (object) base.EventThread)
			{
				eventDispatcher.PostText(text);
				PumpEvents();
			}
			else if (eventSink != null)
			{
				eventSink.ReadText(text);
			}
		}

		internal void ForwardCertificateValidation(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			ReadFlags(certEncoded, certSubject, certIssuer, status, accept);
		}

		/// <summary>
		/// accept[0] is both input and output, and acceptAnyServerCert accepts at once. Otherwise,
		/// while the certificate is not yet accepted, a pinned certificate from GetLocalCertificate
		/// is checked, then ServerCertificate, each only if it has a thumbprint. A thumbprint equal
		/// to "*" accepts anything; otherwise the received certificate's thumbprint must match. The
		/// received certificate is stored as lastCertificate, and the sink may still change the
		/// decision.
		/// </summary>
		public virtual void ReadFlags(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (base.EventThread != null && (object) BufferCopier.CurrentThread() != (object) base.EventThread)
			{
				eventDispatcher.PostCertificate(certEncoded, certSubject, certIssuer, status, accept);
				PumpEvents();
				return;
			}
			Certificate expected = GetLocalCertificate();
			Certificate received = new Certificate(certEncoded);
			byte[] thumbprint;
			if (acceptAnyServerCert)
			{
				accept[0] = true;
			}
			else if (expected != null)
			{
				thumbprint = expected.GetThumbprint();
				if (!accept[0] && thumbprint.Length > 0)
				{
					if (CertificateEncoder.BytesEqual(thumbprint, wildcardBytes))
					{
						accept[0] = true;
					}
					else
					{
						accept[0] = CertificateEncoder.ThumbprintMatches(thumbprint, received.GetThumbprint());
					}
				}
			}
			if (!accept[0] && ServerCertificate != null)
			{
				thumbprint = ServerCertificate.GetThumbprint();
				if (thumbprint.Length > 0)
				{
					if (CertificateEncoder.BytesEqual(thumbprint, wildcardBytes))
					{
						accept[0] = true;
					}
					else
					{
						accept[0] = CertificateEncoder.ThumbprintMatches(thumbprint, received.GetThumbprint());
					}
				}
			}
			lastCertificate = received;
			if (eventSink != null)
			{
				eventSink.ReadFlags(certEncoded, certSubject, certIssuer, status, accept);
			}
		}

		/// <summary>
		/// On success, the new SSL context is kept; when it differs from the stored one, it also
		/// replaces previousSslSession, disposing the old one. On failure, the error is stored and
		/// the connection closed. The attempt finishes when connected or failed, and
		/// SslHandshakeState 3 is set last, which ends StartSsl's wait loop.
		/// </summary>
		internal void OnSslHandshakeComplete(RfcException2 error)
		{
			if (base.EventThread != null && (object) BufferCopier.CurrentThread() != (object) base.EventThread)
			{
				eventDispatcher.PostSslComplete(error);
				PumpEvents();
				return;
			}
			if (error == null)
			{
				ReportStatus("SSL handshake complete.", lastError);
				if (transport.GetHandler() != null)
				{
					object context = transport.GetHandler().GetContext();
					if (context != null && !context.Equals(sslSessionInfo))
					{
						if (previousSslSession is IDisposable)
						{
							((IDisposable) previousSslSession).Dispose();
						}
						previousSslSession = context;
					}
					sslSessionInfo = context;
				}
			}
			else
			{
				SetLastError(error);
				ReportStatus("SSL connection broken.", lastError);
				try
				{
					StartConnection(false, false);
				}
				catch (RfcException2)
				{}
			}
			if (connectionState == CS_CONNECTED || error != null)
			{
				FinishConnectAttempt(error);
			}
			SslHandshakeState = 3;
		}

		internal void OnSslAuthenticationResult(RfcException2 error, object context, object state)
		{
			if (error != null)
			{
				SetLastError(error);
				ReportStatus("SSL connection broken.", lastError);
			}
			else
			{
				ReportStatus("SSL handshake complete.", lastError);
			}
			FinishSession(error, context, state, true);
		}

		/// <summary>
		/// Without a stored error, the transport gets SetPrimary(true) and ClearFlags; with one,
		/// the connection is closed and errors are ignored. It then finishes the attempt as
		/// OnSslHandshakeComplete does and marks the handshake done.
		/// </summary>
		internal void FinishSession(RfcException2 error, object context, object state, bool notify)
		{
			if (lastError == null)
			{
				transport.SetPrimary(true);
				transport.ClearFlags();
			}
			else
			{
				try
				{
					StartConnection(false, false);
				}
				catch (RfcException2)
				{}
			}
			if (connectionState == CS_CONNECTED || error != null)
			{
				FinishConnectAttempt(error);
			}
			SslHandshakeState = 3;
		}

		/// <summary>
		/// Marshalled to the event thread only when fireStatusFromMainThread is set; otherwise
		/// reported at once, as code 0 and OK when there is no error.
		/// </summary>
		public void ReportStatus(string message, RfcException2 error)
		{
			if (fireStatusFromMainThread && base.EventThread != null && (object) BufferCopier.CurrentThread() != (object) base.EventThread)
			{
				eventDispatcher.PostStatus(message, error);
				PumpEvents();
			}
			else if (error == null)
			{
				NotifyStatus(message, 0, "OK", "");
			}
			else
			{
				NotifyStatus(message, error.GetCode(), error.GetDescription(), "");
			}
		}

		/// <summary>
		/// Sets connected or idle, which ends StartConnection's blocking wait, updates the proxy
		/// settings and reports the result. When a proxy was used, success also fires
		/// NotifyConnected.
		/// </summary>
		public void FinishConnectAttempt(RfcException2 error)
		{
			if (base.EventThread != null && (object) BufferCopier.CurrentThread() != (object) base.EventThread)
			{
				eventDispatcher.PostConnected(error);
				PumpEvents();
				return;
			}
			connectionState = error == null ? CS_CONNECTED : CS_IDLE;
			if (firewallSettings != null)
			{
				firewallSettings.SetConnected(connectionState == CS_CONNECTED);
			}
			if (error != null)
			{
				NotifyCompletion(error.GetCode(), error.GetDescription());
			}
			else
			{
				NotifyCompletion(0, "OK");
				if (firewallSettings != null && firewallSettings.GetFirewallType() != FIREWALL_NONE)
				{
					NotifyConnected();
				}
			}
		}

		/// <summary>
		/// Resets the handshake state and sets the connection to idle, marks the proxy
		/// disconnected, reports the status, and notifies the target with the error code, or 0 and
		/// OK.
		/// </summary>
		public void FinishDisconnect(RfcException2 error)
		{
			if (base.EventThread != null && (object) BufferCopier.CurrentThread() != (object) base.EventThread)
			{
				eventDispatcher.PostDisconnected(error);
				PumpEvents();
				return;
			}
			SslHandshakeState = 0;
			connectionState = CS_IDLE;
			if (firewallSettings != null)
			{
				firewallSettings.SetConnected(false);
			}
			ReportStatus("Remote host disconnected.", error);
			if (error != null)
			{
				NotifyFailure(error.GetCode(), error.GetDescription());
			}
			else
			{
				NotifyFailure(0, "OK");
			}
		}

		/// <summary>
		/// The Notify methods forward to the IPageWriter target and do nothing without one.
		/// </summary>
		public virtual void NotifyCompletion(int code, string description)
		{
			if (eventTarget != null)
			{
				eventTarget.WritePageLine(code, description);
			}
		}

		public virtual void NotifyStatus(string message, int code, string description, string detail)
		{
			if (eventTarget != null)
			{
				eventTarget.WritePageIndexed(message, code, description);
			}
		}

		public virtual void NotifyData(byte[] data, bool lineComplete)
		{
			if (eventTarget != null)
			{
				eventTarget.WritePageBytes(data, lineComplete);
			}
		}

		public virtual void OnReceiveRaw(int code, byte[] data)
		{
		}

		public override void NotifyError(int code, string description)
		{
			if (eventTarget != null)
			{
				eventTarget.WritePageSize(code, description);
			}
		}

		public virtual void NotifyConnected()
		{
			if (eventTarget != null)
			{
				eventTarget.FlushPage();
			}
		}

		public virtual void NotifyFailure(int code, string description)
		{
			if (eventTarget != null)
			{
				eventTarget.WritePageCode(code, description);
			}
		}
		#endregion

		/// <summary>
		/// Fills the SOCKS message tables. Entry 0 of each is empty because that index stands for
		/// success.
		/// </summary>
		static ProxyClientSocket()
		{
			string[] k = new string[9];
			k[0] = "";
			k[1] = "General SOCKS server failure.";
			k[2] = "Connection not allowed by ruleset.";
			k[3] = "Network unreachable.";
			k[4] = "Host unreachable.";
			k[5] = "Connection refused.";
			k[6] = "TTL expired.";
			k[7] = "Command not supported.";
			k[8] = "Address type not supported.";
			socksErrors = k;
			k = new string[4];
			k[0] = "";
			k[1] = "Request rejected or failed.";
			k[2] = "Request rejected because SOCKS server cannot connect to identd on the client.";
			k[3] = "Request rejected because the client program and identd report different user-ids.";
			socks4Errors = k;
			wildcardBytes = CertificateEncoder.GetBytes("*");
		}
	}
}
