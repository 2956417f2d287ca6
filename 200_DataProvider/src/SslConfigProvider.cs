/*
 * Holds TLS settings for one connection and forwards TLS engine events to a TlsConnection. The
 * constructor keeps the connection only when the first argument is a TlsConnection; otherwise
 * every relay method does nothing. ReadSetting works as both getter and setter for named keys: a
 * bare key returns the current value, while a key with a value stores it and returns an empty
 * string. The ITlsCallbacks and IChunkSink entry points route into Receive, Send, ReportError,
 * BeginHandshake and EndHandshake, which pass the call on to the connection.
 */
using System.Collections;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Net.NetworkInformation;
namespace DataProvider
{
	sealed class SslConfigProvider : ComponentBase, ITlsCallbacks, IChunkSink {
		private TlsProtocolHandler protocolHandler;
		private int maxFragmentSize;
		private bool handshakeActive;
		private bool strictMode;
		/// <summary>
		/// These initial values are not restored by ResetDefaults, so a value changed through
		/// ReadSetting survives a reset.
		/// </summary>
		private bool enableRenegotiation = true;
		private bool debugEnabled = false;
		private bool includeCertChain = false;
		private bool callbackEnabled = true;
		private bool allowPlatformAes = true;
		private bool reuseSslSession = false;
		private bool allowWeakDhKeys = false;
		private bool logSslPackets = false;
		private int preferredDhGroupBits = 2048;
		private int sslSecurityFlags = 0;
		private TlsConnection connection = null;
		private string allowedHosts;
		private string signatureAlgorithms;
		private string namedGroups;
		private string keyExchangeGroups;
		private string signatureSchemes;
		private string supportedGroups;
		private CertStoreSettings certStore;
		private CertStoreSettings trustedCert;
		private string alpnExtension = "";
		private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
		private string serverCaCerts = "";
		private AuthOptions authOptions = new AuthOptions();
		private string caCerts = "";
		private string hostName = "";
		/// <summary>
		/// Any object that is not a TlsConnection, including null, leaves connection null, which
		/// turns every forwarding method into a no-op. ResetDefaults runs last, so any settings
		/// applied to the base through z cannot leave the algorithm lists unset.
		/// </summary>
		public SslConfigProvider(object c, object z) : base(z) {
			bool aa = !(c is TlsConnection);
			if (!aa) {
				connection = (TlsConnection)c;
			}
			ResetDefaults();
		}
		public void SetAllowedHosts(string c)
		{
			allowedHosts = c;
		}
		public void SetSignatureAlgorithms(string c)
		{
			signatureAlgorithms = c;
		}
		public void SetNamedGroups(string c)
		{
			this.namedGroups = c;
		}
		public void SetKeyExchangeGroups(string c)
		{
			this.keyExchangeGroups = c;
		}
		public void SetSupportedGroups(string c)
		{
			supportedGroups = c;
		}
		public void SetSignatureSchemes(string c)
		{
			signatureSchemes = c;
		}
		public void SetCallbackEnabled(bool c)
		{
			callbackEnabled = c;
		}
		public void SetStrictMode(bool c)
		{
			strictMode = c;
		}
		public void SetMaxFragmentSize(int c)
		{
			maxFragmentSize = c;
		}
		/// <summary>
		/// Restores only the callback, strict-mode, host, algorithm and group lists, fragment size,
		/// handshake flag and both certificate stores; the fields handled by ReadSetting keep their
		/// values.
		/// </summary>
		public void ResetDefaults()
		{
			callbackEnabled = true;
			strictMode = false;
			allowedHosts = "*";
			signatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
			this.namedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
			this.keyExchangeGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
			signatureSchemes = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
			supportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
			maxFragmentSize = 65535;
			handshakeActive = false;
			certStore = null;
			trustedCert = null;
		}
		/// <summary>
		/// For example, a bare AllowWeakDHKeys key returns "False" by default, and a key carrying
		/// true sets the field and returns "". Keys not matched here go to the base class.
		/// </summary>
		protected internal override string ReadSetting(ConfigEntry c) {
			System.Collections.Hashtable z;
			if (c.KeyIs("AllowPlatformAES")) {
				if (c.IsBareKey()) {
					return allowPlatformAes.ToString();
				}
				allowPlatformAes = c.GetBoolean();
			}
			else if (c.KeyIs("AllowWeakDHKeys")) {
				if (c.IsBareKey()) {
					return allowWeakDhKeys.ToString();
				}
				allowWeakDhKeys = c.GetBoolean();
			}
			else if (c.KeyIs("ReuseSSLSession")) {
				if (c.IsBareKey()) {
					return reuseSslSession.ToString();
				}
				reuseSslSession = c.GetBoolean();
			}
			else if (c.KeyIs("SSLIncludeCertChain")) {
				if (c.IsBareKey()) {
					return includeCertChain.ToString();
				}
				includeCertChain = c.GetBoolean();
			}
			else if (c.KeyIs("LogSSLPackets")) {
				if (c.IsBareKey()) {
					return logSslPackets.ToString();
				}
				logSslPackets = c.GetBoolean();
			}
			else if (c.KeyIs("DebugEnabled")) {
				if (c.IsBareKey()) {
					return debugEnabled.ToString();
				}
				debugEnabled = c.GetBoolean();
			}
			else if (c.KeyIs("EnableRenegotiation")) {
				if (c.IsBareKey()) {
					return enableRenegotiation.ToString();
				}
				enableRenegotiation = c.GetBoolean();
			}
			else if (c.KeyIs("PreferredDHGroupBits")) {
				if (c.IsBareKey()) {
					return preferredDhGroupBits.ToString();
				}
				preferredDhGroupBits = c.GetInt();
			}
			else if (c.KeyIs("SSLSecurityFlags")) {
				if (c.IsBareKey()) {
					return sslSecurityFlags.ToString();
				}
				sslSecurityFlags = c.GetInt();
			}
			else if (c.KeyIs("ALPNExtension")) {
				if (c.IsBareKey()) {
					return alpnExtension;
				}
				alpnExtension = c.GetValue();
			}
			else if (c.KeyIs("RecvALPNExtension") && c.IsBareKey())
			{
				if (null != protocolHandler) {
					return protocolHandler.GetAlpnSelected();
				}
			}
			else if (c.KeyIs("CACertFilePaths")) {
				if (c.IsBareKey()) {
					return caCertFilePaths;
				}
				caCertFilePaths = c.GetValue();
			}
			else if (c.KeyIs("SSLServerCACerts")) {
				if (c.IsBareKey()) {
					return serverCaCerts;
				}
				serverCaCerts = c.GetValue();
			}
			else if (c.KeyIs("SSLCACerts")) {
				if (c.IsBareKey()) {
					return caCerts;
				}
				caCerts = c.GetValue();
			}
			else if (c.KeyIs("HostName")) {
				if (c.IsBareKey()) {
					return hostName;
				}
				hostName = c.GetValue();
			}
			else if (c.KeyIs("CheckTrustedAuthType") && c.IsBareKey())
			{
				if (null != protocolHandler)
				{
					z = protocolHandler.GetNegotiatedProperties();
					if (z.ContainsKey("SSLNegotiatedKeyExchange")) {
						return (string)SystemUtils.SyncGet(z, "SSLNegotiatedKeyExchange");
					}
				}
			}
			else {
				return base.ReadSetting(c);
			}
			// Reached after any setter branch and after a read-only branch that found nothing, so
			// callers get "" in both cases.
			return "";
		}
		public override void ReportError(int c, string z) {
			if (null != connection)
			{
				connection.Je(c, z);
			}
		}
		public void Receive(byte[] c, int z, int aa) {
			if (null != connection)
			{
				connection.hR(c, z, aa);
			}
		}
		public void Send(byte[] c, int z, int aa) {
			if (null != connection)
			{
				connection.hV(c, z, aa);
			}
		}
		public void BeginHandshake()
		{
			// The flag is set before the connection is told, so it already reads true while the
			// connection handles the event.
			handshakeActive = true;
			if (null != connection)
			{
				connection.bDa();
			}
		}
		public void EndHandshake()
		{
			handshakeActive = false;
			if (null != connection)
			{
				connection.bDy();
			}
		}
		public void OnEnvelope(byte[] c, string z, string aa, string ab, bool[] ac) {
			if (null != connection)
			{
				byte[] ae;
				// The check runs only while ac[0] is still false and the bytes from
				// trustedCert.C() are non-empty. If StringHelper.Oj holds for those bytes and c,
				// ac[0] is set to true before the connection sees the array.
				if (null != trustedCert && !ac[0])
				{
					ae = trustedCert.C();
					if (0 < ae.Length && StringHelper.Oj(ae, c))
					{
						ac[0] = true;
					}
				}
				// callbackEnabled decides which of the connection's two handlers receives the same
				// arguments.
				if (callbackEnabled)
				{
					connection.u(c, z, aa, ab, ac);
				}
				else
				{
					connection.eN(c, z, aa, ab, ac);
				}
			}
		}
		public void OnMessage(string c) {
			if (null != connection)
			{
				connection.Q(c);
			}
		}
		/// <summary>
		/// Always reports the full count aa as consumed, whatever the connection did with it.
		/// </summary>
		public int ProcessInput(byte[] c, int z, int aa)
		{
			this.Receive(c, z, aa);
			return aa;
		}
		/// <summary>
		/// Only the buffer, offset and length are forwarded. ab and ac are ignored.
		/// </summary>
		public void ProcessRecord(byte[] c, int z, int aa, int ab, int ac)
		{
			this.Send(c, z, aa);
		}
		public void OnDataReceived(byte[] c) { }
		/// <summary>
		/// Passes the exception's U() and A() values to ReportError as its code and text.
		/// </summary>
		public void OnErrorInfo(ArchiveException c)
		{
			this.ReportError(c.U(), c.A());
		}
		public void OnBeginHandshake()
		{
			this.BeginHandshake();
		}
		/// <summary>
		/// The boolean argument is ignored, so every end of handshake clears the flag the same way.
		/// </summary>
		public void OnEndHandshake(bool c)
		{
			this.EndHandshake();
		}
		public void OnFinish()
		{
			this.fy();
		}
	}
}
