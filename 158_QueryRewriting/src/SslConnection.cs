namespace QueryRewriting
{
	// 
	//  Implements the secure port filter of SSL/TLS. 
	//  
	internal sealed class SslConnection:TlsSessionBase, ITlsSettings, IDriveConfigurable
	{
		// 
		//  Whether to work on client side. 
		//  
		private bool clientMode = true;
		
		/// <summary>
		/// Passed to the port as is on every ConfigurePort call; this class does nothing else with
		/// it.
		/// </summary>
		private bool enabled = false;
		
		private string allowedHosts = "*";
		
		// 
		//  List of supported signature algorithms. 
		//  
		private string signatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
		
		// 
		//  List of supported keyagree algorithms. 
		//  
		private string supportedCurves = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
		
		// 
		//  List of key share groups. 
		//  
		private string keyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
		
		// 
		//  List of signature algorithms. 
		//  
		private string signatureSchemes = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
		
		// 
		//  List of supported keyagree algorithms. 
		//  
		private string supportedKeyGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192,x25519_mlkem_768,secp256r1_mlkem_768,secp384r1_mlkem_1024,mlkem_512,mlkem_768,mlkem_1024";
		
		/// <summary>
		/// Reset to 65535 by ResetDefaults and reapplied to the port each time StartSsl runs.
		/// </summary>
		private int maxRecordSize = 65535;
		
		// 
		//  Whether the SSL handshake has been completed. 
		//  
		private bool handshakeActive = false;
		
		/// <summary>
		/// A null value is passed to the port unchanged and is also the default after
		/// ResetDefaults.
		/// </summary>
		private CertificateFingerprint localCertificate = null;
		
		// 
		//  Certificate the peer is expected to present. 
		//  
		private CertificateFingerprint expectedPeerCertificate = null;
		
		// 
		//  The underlying SSL port. 
		//  
		private SslPortFilter portFilter;
		
		// 
		//  Receiver of the SSL events. 
		//  
		private ISslEventHandler eventHandler = null;
		
		// 
		//  Whether to allow the platform AES implementation. 
		//  
		private bool allowPlatformAes = true;
		
		// 
		//  Weak DH keys are allowed in client. 
		//  
		private bool allowWeakDhKeys = false;
		
		// 
		//  Whether reuse SSL session. 
		//  
		private bool reuseSslSession = false;
		
		// 
		//  SSL include cert chain send to server. 
		//  
		private bool includeCertChain = false;
		
		// 
		//  Whether to log the SSL packets. 
		//  
		private bool logSslPackets = false;
		
		// 
		//  Whether print debug information. 
		//  
		private bool debugEnabled = false;
		
		// 
		//  Whether to enable SSL renegotiation. 
		//  
		private bool enableRenegotiation = true;
		
		// 
		//  Specify the preferred bits for DH group. 
		//  
		private int preferredDhGroupBits = 2048;
		
		// 
		//  The SSL security flags. 
		//  
		private int securityFlags = 0;
		
		// 
		//  List of alpn protocol. 
		//  
		private string alpnExtension = "";
		
		// 
		//  The CA certificates file Locations of client. 
		//  
		private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
		
		// 
		//  Server CA certificates. 
		//  
		private string serverCaCerts = "";
		
		// 
		//  CA certificates. 
		//  
		private TrustStore trustStore = new TrustStore();
		
		// 
		//  Trusted CA certificates. 
		//  
		private string caCerts = "";
		
		// 
		//  Hostname of server to verify. 
		//  
		private string hostName = "";
		// 
		//  Constructor 
		//  
		public SslConnection (object handler, object transport):base (transport)
		{
			// A handler of any other type is ignored, and every event below then becomes a no-op.
			bool notHandler = !(handler is ISslEventHandler);
            if (!notHandler)
            {
                eventHandler = (ISslEventHandler) handler;
            }
            // This reapplies the same values as the field initializers. The settings read by
            // ReadSetting are not part of ResetDefaults, so they keep their values.
            ResetDefaults ();
		}
		
		// 
		//  Whether to work on client side. 
		//  
		public bool GetClientMode ()
		{
			bool result = clientMode;
			return result;
		}
		
		// 
		//  Whether to work on client side. 
		//  
		public void SetClientMode (bool value)
		{
			clientMode = value;
		}
		
		public bool GetEnabled ()
		{
			bool result = enabled;
			return result;
		}
		
		public void SetEnabled (bool value)
		{
			enabled = value;
		}
		
		public string GetAllowedHosts ()
		{
			string result = allowedHosts;
			return result;
		}
		
		public void SetAllowedHosts (string value)
		{
			allowedHosts = value;
		}
		
		// 
		//  List of supported signature algorithms. 
		//  
		public string GetSignatureAlgorithms ()
		{
			string result = signatureAlgorithms;
			return result;
		}
		
		// 
		//  List of supported signature algorithms. 
		//  
		public void SetSignatureAlgorithms (string value)
		{
			signatureAlgorithms = value;
		}
		
		// 
		//  List of supported keyagree algorithms. 
		//  
		public string GetSupportedCurves ()
		{
			string result = supportedCurves;
			return result;
		}
		
		// 
		//  List of supported keyagree algorithms. 
		//  
		public void SetSupportedCurves (string value)
		{
			supportedCurves = value;
		}
		
		// 
		//  List of key share groups. 
		//  
		public string GetKeyShareGroups ()
		{
			string result = keyShareGroups;
			return result;
		}
		
		// 
		//  List of key share groups. 
		//  
		public void SetKeyShareGroups (string value)
		{
			keyShareGroups = value;
		}
		
		// 
		//  List of supported signature algorithms. 
		//  
		public string GetSignatureSchemes ()
		{
			string result = signatureSchemes;
			return result;
		}
		
		// 
		//  List of supported signature algorithms. 
		//  
		public void SetSignatureSchemes (string value)
		{
			signatureSchemes = value;
		}
		
		// 
		//  List of supported keyagree algorithms. 
		//  
		public void SetSupportedKeyGroups (string value)
		{
			supportedKeyGroups = value;
		}
		
		// 
		//  List of supported keyagree algorithms. 
		//  
		public string GetSupportedKeyGroups ()
		{
			string result = supportedKeyGroups;
			return result;
		}
		
		public int GetMaxRecordSize ()
		{
			int result = this.maxRecordSize;
			return result;
		}
		
		public void SetMaxRecordSize (int value)
		{
			this.maxRecordSize = value;
		}
		
		public CertificateFingerprint GetLocalCertificate ()
		{
			CertificateFingerprint result = localCertificate;
			return result;
		}
		
		public void SetLocalCertificate (CertificateFingerprint value)
		{
			localCertificate = value;
		}
		
		// 
		//  Certificate the peer is expected to present. 
		//  
		public CertificateFingerprint GetExpectedPeerCertificate ()
		{
			CertificateFingerprint result = expectedPeerCertificate;
			return result;
		}
		
		// 
		//  Certificate the peer is expected to present. 
		//  
		public void SetExpectedPeerCertificate (CertificateFingerprint value)
		{
			expectedPeerCertificate = value;
		}
		
		// 
		//  Check whether the SSL handshake has been completed. 
		//  
		public bool IsHandshakeActive ()
		{
			bool result = handshakeActive;
			return result;
		}
		
		// 
		//  Restores the default settings. 
		//  
		public void ResetDefaults ()
		{
			// Only the properties with getters and setters are reset. AllowPlatformAES, CA paths,
			// host name and the other named settings keep their current values.
			clientMode = true;
			enabled = false;
			allowedHosts = "*";
			signatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
			supportedCurves = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
			keyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
			signatureSchemes = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
			supportedKeyGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192,x25519_mlkem_768,secp256r1_mlkem_768,secp384r1_mlkem_1024,mlkem_512,mlkem_768,mlkem_1024";
			this.maxRecordSize = 65535;
			// Clearing this flag does not close an existing port filter.
			handshakeActive = false;
			localCertificate = null;
			expectedPeerCertificate = null;
		}
		
		// 
		//  Start SSL handshake. 
		//  
		public void StartSsl ()
		{
			// Settings changed after this call do not reach the port until StartSsl or
			// ConfigurePort runs again.
			ConfigurePort ();
			this.portFilter.VpU (this);
		}
		
		// 
		//  Shutdown SSL connection. 
		//  
		public void StopSsl ()
		{
			// Calling this before StartSsl does nothing.
			bool noPort = this.portFilter == null;
            if (!noPort)
            {
                this.portFilter.VOV ();
            }
		}
		
		// 
		//  Send data. 
		//  
		public void SendData (byte[] buffer, int offset, int length, int flags)
		{
			// Throws when StartSsl has not run yet.
			EnsurePort ();
			this.portFilter.OI (buffer, offset, length, flags);
		}
		
		public void SendBytes (byte[] buffer, int offset, int length)
		{
			EnsurePort ();
			this.portFilter.pa (buffer, offset, length);
		}
		
		// 
		//  Gets or sets an SSL setting by name. 
		//  
		protected internal override string ReadSetting (ConfigReader2 setting)
		{
			// Each name either returns the current value, when setting.q() holds, or assigns a new
			// one and falls through to return an empty string.
			if (setting.k ("AllowPlatformAES"))
			{
				if (setting.q ())
				{
					return allowPlatformAes.ToString ();
				}
				allowPlatformAes = setting.W ();
			}
			else if (setting.k ("AllowWeakDHKeys"))
			{
				if (setting.q ())
				{
					return allowWeakDhKeys.ToString ();
				}
				allowWeakDhKeys = setting.W ();
			}
			else if (setting.k ("ReuseSSLSession"))
			{
				if (setting.q ())
				{
					return reuseSslSession.ToString ();
				}
				reuseSslSession = setting.W ();
			}
			else if (setting.k ("SSLIncludeCertChain"))
			{
				if (setting.q ())
				{
					return includeCertChain.ToString ();
				}
				includeCertChain = setting.W ();
			}
			else if (setting.k ("LogSSLPackets"))
			{
				if (setting.q ())
				{
					return logSslPackets.ToString ();
				}
				logSslPackets = setting.W ();
			}
			else if (setting.k ("DebugEnabled"))
			{
				if (setting.q ())
				{
					return debugEnabled.ToString ();
				}
				debugEnabled = setting.W ();
			}
			else if (setting.k ("EnableRenegotiation"))
			{
				if (setting.q ())
				{
					return enableRenegotiation.ToString ();
				}
				enableRenegotiation = setting.W ();
			}
			else if (setting.k ("PreferredDHGroupBits"))
			{
				if (setting.q ())
				{
					return preferredDhGroupBits.ToString ();
				}
				// Integer settings are parsed by setting.E(). New values reach the port only at
				// the next StartSsl.
				preferredDhGroupBits = setting.E ();
			}
			else if (setting.k ("SSLSecurityFlags"))
			{
				if (setting.q ())
				{
					return securityFlags.ToString ();
				}
				securityFlags = setting.E ();
			}
			else if (setting.k ("ALPNExtension"))
			{
				if (setting.q ())
				{
					return alpnExtension;
				}
				alpnExtension = setting.k ();
			}
			else if (setting.k ("RecvALPNExtension") && setting.q ())
			{
				// Before StartSsl there is no port, so the result is empty.
				if (this.portFilter != null)
				{
					return this.portFilter.B ();
				}
				return "";
			}
			else if (setting.k ("CACertFilePaths"))
			{
				if (setting.q ())
				{
					return caCertFilePaths;
				}
				caCertFilePaths = setting.k ();
			}
			else if (setting.k ("SSLServerCACerts"))
			{
				if (setting.q ())
				{
					return serverCaCerts;
				}
				serverCaCerts = setting.k ();
			}
			else if (setting.k ("SSLCACerts"))
			{
				if (setting.q ())
				{
					return caCerts;
				}
				caCerts = setting.k ();
			}
			else if (setting.k ("HostName"))
			{
				if (setting.q ())
				{
					return hostName;
				}
				hostName = setting.k ();
			}
			else if (setting.k ("CheckTrustedAuthType") && setting.q ())
			{
				if (this.portFilter != null)
				{
					System.Collections.Hashtable info = this.portFilter.VOT ();
					if (info.ContainsKey ("SSLNegotiatedKeyExchange"))
					{
						return (string) DictionaryHelper.D (info, "SSLNegotiatedKeyExchange");
					}
				}
				return "";
			}
			else
			{
				// Names not matched here are handled by the base class, which returns its own
				// result.
				return base.ReadSetting (setting);
			}
			return "";
		}
		
		// 
		//  Throw exception if the SSL port was not initialized. 
		//  
		private void EnsurePort ()
		{
			bool initialized = !(this.portFilter == null);
            if (!initialized)
            {
                throw new As4Exception ("SSLPortFilter is not Initialized. Please call StartSSL first.");
            }
		}
		
		// 
		//  Creates the SSL port if needed and applies the settings to it. 
		//  
		private void ConfigurePort ()
		{
			// The port is created once, with the client mode and security flags current at that
			// moment. Changing either later has no effect on an existing port.
			if (this.portFilter == null)
			{
				this.portFilter = new SslPortFilter (clientMode, securityFlags);
				this.portFilter.Vpb (this);
			}
			// All other settings are pushed again on every call, so calling StartSsl again
			// reapplies any changes.
			this.portFilter.Vpg (enabled);
			this.portFilter.Vpp (allowedHosts);
			this.portFilter.VpX (signatureAlgorithms);
			this.portFilter.Vpc (supportedCurves);
			this.portFilter.VnT (keyShareGroups);
			this.portFilter.VpH (signatureSchemes);
			this.portFilter.VpZ (supportedKeyGroups);
			this.portFilter.VpQ (this.maxRecordSize);
			this.portFilter.Vpy (localCertificate);
			this.portFilter.Vpm (allowPlatformAes);
			this.portFilter.VnU (this.allowWeakDhKeys);
			this.portFilter.VpR (this.reuseSslSession);
			this.portFilter.Vpw (this.includeCertChain);
			this.portFilter.VnV (this.logSslPackets);
			this.portFilter.VpS (this.debugEnabled);
			this.portFilter.VpJ (enableRenegotiation);
			this.portFilter.Vnp (preferredDhGroupBits);
			this.portFilter.VnO (alpnExtension);
			this.portFilter.Vnn (caCertFilePaths);
			this.portFilter.VpI (serverCaCerts);
			// The trust store is passed by reference, not rebuilt on each call.
			this.portFilter.Vnd (trustStore);
			this.portFilter.VnK (caCerts);
			this.portFilter.Vpn (hostName);
		}
		
		// 
		//  Error handle. 
		//  
		public override void OnError (int code, string message)
		{
			bool noHandler = eventHandler == null;
            if (!noHandler)
            {
                eventHandler.wS (code, message);
            }
		}
		
		// 
		//  Passes received data to the event handler. 
		//  
		public void OnDataReceived (byte[] buffer, int offset, int length)
		{
			bool noHandler = eventHandler == null;
            if (!noHandler)
            {
                eventHandler.nX (buffer, offset, length);
            }
		}
		
		// 
		//  Passes the data that needs to be sent to the event handler. 
		//  
		public void OnDataSent (byte[] buffer, int offset, int length)
		{
			bool noHandler = eventHandler == null;
            if (!noHandler)
            {
                eventHandler.nH (buffer, offset, length);
            }
		}
		
		// 
		//  When SSL is handshake finished 
		//  
		public void NotifyHandshakeStart ()
		{
			// The flag is set before the handler runs, so the handler already sees the handshake
			// as active.
			handshakeActive = true;
			bool noHandler = eventHandler == null;
            if (!noHandler)
            {
                eventHandler.VOR ();
            }
		}
		
		// 
		//  SSL connection closed event. 
		//  
		public void NotifyHandshakeEnd ()
		{
			handshakeActive = false;
			bool noHandler = eventHandler == null;
            if (!noHandler)
            {
                eventHandler.VOw ();
            }
		}
		
		// 
		//  Accepts the peer certificate when it matches the expected one, then passes it to the event handler. 
		//  
		public void ValidateCertificate (byte[] certificate, string type, string subject, string details, bool[] accept)
		{
			byte[] expected;
			bool skip = eventHandler == null;
            if (!skip)
            {
                // The match check runs only when an expected certificate is set and the
                // certificate is not yet accepted.
                skip = expectedPeerCertificate == null || accept[0];
                if (!skip)
                {
                    expected = expectedPeerCertificate.fr ();
                    // An empty expected fingerprint never auto-accepts.
                    skip = expected.Length <= 0;
                    if (!skip)
                    {
                        skip = !StringHelper.i (expected, certificate);
                        if (!skip)
                        {
                            // The handler is still called after an auto-accept and can read or
                            // change accept[0].
                            accept[0] = true;
                        }
                    }
                }
                // In client mode the handler's T method gets the certificate; in server mode its
                // dy method does.
                skip = !clientMode;
                if (!skip)
                {
                    eventHandler.T (certificate, type, subject, details, accept);
                }
                else
                {
                    eventHandler.dy (certificate, type, subject, details, accept);
                }
            }
		}
		
		public void OnMessage (string message)
		{
			bool noHandler = eventHandler == null;
            if (!noHandler)
            {
                eventHandler.n (message);
            }
		}

        public int ReceiveData(byte[] buffer, int offset, int length)
        {
            this.OnDataReceived(buffer, offset, length);
            // The whole length is always reported as consumed, whether or not a handler exists.
            int result = length;
            return result;
        }

        public void ForwardEncrypted(byte[] buffer, int offset, int length, int first, int second)
        {
            // The last two arguments are ignored.
            this.OnDataSent(buffer, offset, length);
        }

        public void OnStatus(byte[] status)
        {
        }

        public void OnException(As4Exception exception)
        {
            // The exception is turned into a code and message for OnError, and nothing is thrown.
            this.OnError(exception.N(), exception.t());
        }

        public void OnConnected()
        {
            this.NotifyHandshakeStart();
        }

        public void OnDisconnected(bool value)
        {
            this.NotifyHandshakeEnd();
        }

        public void OnClosed()
        {
            this.HO();
        }
	}
}
