/*
 * Holds TLS configuration for a connection, lazily creates an ItK engine from it, forwards
 * outgoing and incoming bytes to that engine, and relays the engine's callbacks to an optional IGA
 * listener. Settings come from the typed setters, from B's defaults and from the named settings in
 * NP. None of them reach the engine until F runs ApplySettings, which copies them all across, so F
 * must precede v and B, which throw while the engine is absent. The engine calls back through lJ,
 * Mi, MWc, MqM, c and the others, which update the connected flag and pass data, events and
 * certificate checks on to the listener.
 */
using System;
using System.Collections;


namespace fi240Q
{
    sealed internal class ItC : CtO, IIs, ON  
    {
        /// <summary>
        /// The listener is kept only if it implements IGA. Any other object, or null, leaves the
        /// field null, so every relay method below does nothing. B then loads the default
        /// configuration.
        /// </summary>
        public ItC(object listener, object owner) : base(owner)
        {
            if (listener is IGA)
                this.listener = (IGA)listener;
            B();
        }
        
        /// <summary>
        /// The flag is read by the engine only when F first creates it, and it also picks which
        /// listener callback c uses. Changing it after the first F therefore affects c but not the
        /// existing engine.
        /// </summary>
        public void C(bool value)
        {  
            useStandardValidation = value;
        }
        
        public void L(bool value)
        {  
            secondaryFlag = value;
        }
        
        public void A(String value)
        {  
            protocolSpec = value;
        }
        
        public void Q(String value)
        {  
            signatureAlgorithms = value;
        }
        
        public void D(String value)
        {  
            ellipticCurves = value;
        }
        
        public void k(String value)
        {  
            keyShareGroups = value;
        }
        
        public void T(String value)
        {  
            tls13SignatureAlgorithms = value;
        }
        
        public void j(String value)
        {  
            supportedGroups = value;
        }
        
        public void o(int value)
        {  
            bufferSize = value;
        }
        
        public void h(CxB value)
        {  
            localCertificate = value;
        }
        
        /// <summary>
        /// The trusted certificate is never sent to the engine; it is used only by c for a byte
        /// comparison with the presented certificate.
        /// </summary>
        public void m(CxB value)
        {  
            trustedCertificate = value;
        }
        
        /// <summary>
        /// Restores the defaults of the values set by the setters above and clears both
        /// certificates and the connected flag. Fields handled by NP, such as allowPlatformAes and
        /// hostName, are not reset. An engine that already exists keeps its old settings until F
        /// runs again.
        /// </summary>
        public void B()
        {  
            useStandardValidation = true;
            secondaryFlag   = false;
            protocolSpec = "*";
            signatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
            ellipticCurves = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
            keyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
            tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
            supportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
            bufferSize    = 65535;
            connected = false;
            localCertificate = null;
            trustedCertificate = null;
        }
        
        /// <summary>
        /// Pushes the current settings into the engine, creating it on first use, and only then
        /// hands this object to it through Mql. Calling F again reuses the same engine and re-sends
        /// every setting.
        /// </summary>
        public void F()
        {
            ApplySettings();
            portFilter.Mql(this);
        }
        
        public void v(byte[] buffer, int offset, int length, int flags)
        {
            // Throws unless F has created the engine; the bytes and flags then go straight to qN.
            this.EnsureInitialized();
            portFilter.qN(buffer, offset, length, flags);
        }
        
        public void B(byte[] buffer, int offset, int length)
        {
            this.EnsureInitialized();
            portFilter.lE(buffer, offset, length);
        }
        
        /// <summary>
        /// Gets or sets a named setting. When setting.u() is false, the value from r, o or D (bool,
        /// int or string) is stored and an empty string is returned. When it is true, the current
        /// value is returned as text; for example, after storing true for AllowWeakDHKeys a read
        /// gives "True" from bool.ToString. Names not matched here go to base.NP.
        /// </summary>
        protected internal override String NP(KWA setting)
        {
            if (setting.y("AllowPlatformAES"))
            {
                if (!setting.u())
                    allowPlatformAes = setting.r();
                else
                    return allowPlatformAes.ToString();
            }
            else if (setting.y("AllowWeakDHKeys"))
            {
                if (!setting.u())
                    allowWeakDhKeys = setting.r();
                else
                    return allowWeakDhKeys.ToString();
            }
            else if (setting.y("ReuseSSLSession"))
            {
                if (!setting.u())
                    reuseSslSession = setting.r();
                else
                    return reuseSslSession.ToString();
            }
            else if (setting.y("SSLIncludeCertChain"))
            {
                if (!setting.u())
                    includeCertChain = setting.r();
                else
                    return includeCertChain.ToString();
            }
            else if (setting.y("LogSSLPackets"))
            {
                if (!setting.u())
                    logSslPackets = setting.r();
                else
                    return logSslPackets.ToString();
            }
            else if (setting.y("DebugEnabled"))
            {
                if (!setting.u())
                    debugEnabled = setting.r();
                else
                    return debugEnabled.ToString();
            }
            else if (setting.y("EnableRenegotiation"))
            {
                if (!setting.u())
                    enableRenegotiation = setting.r();
                else
                    return enableRenegotiation.ToString();
            }
            else if (setting.y("PreferredDHGroupBits"))
            {
                if (!setting.u())
                    preferredDhGroupBits = setting.o();
                else
                    return preferredDhGroupBits.ToString();
            }
            else if (setting.y("SSLSecurityFlags"))
            {
                // securityFlags reaches the engine only through the ItK constructor, so setting it
                // after the first F leaves the existing engine unchanged.
                if (!setting.u())
                    securityFlags = setting.o();
                else
                    return securityFlags.ToString();
            }
            else if (setting.y("ALPNExtension"))
            {
                if (!setting.u())
                    alpnExtension = setting.D();
                else
                    return alpnExtension;
            }
            else if (setting.y("RecvALPNExtension") && setting.u())
            {
                // This name is read-only. A set request fails the u() test above, matches none of
                // the later names and so falls through to base.NP. Before F has created the engine
                // the answer is an empty string.
                if (portFilter != null)
                    return portFilter.p();
                else
                    return "";
            }
            else if (setting.y("CACertFilePaths"))
            {
                if (!setting.u())
                    caCertFilePaths = setting.D();
                else
                    return caCertFilePaths;
            }
            else if (setting.y("SSLServerCACerts"))
            {
                if (!setting.u())
                    serverCaCerts = setting.D();
                else
                    return serverCaCerts;
            }
            else if (setting.y("SSLCACerts"))
            {
                if (!setting.u())
                    caCerts = setting.D();
                else
                    return caCerts;
            }
            else if (setting.y("HostName"))
            {
                if (!setting.u())
                    hostName = setting.D();
                else
                    return hostName;
            }
            else if (setting.y("CheckTrustedAuthType") && setting.u())
            {
                // This name is also read-only. The answer is the SSLNegotiatedKeyExchange entry of
                // the engine's MWt table, or an empty string when there is no engine or the table
                // lacks that key.
                if (portFilter != null)
                {
                    Hashtable info = portFilter.MWt();
                    if (info.ContainsKey("SSLNegotiatedKeyExchange"))
                        return (String)KWN.C(info, "SSLNegotiatedKeyExchange");
                }
                return "";
            }
            else
            {
                return base.NP(setting);
            }
            
            // Reached only after one of the branches above stored a value.
            return ""; 
        }
        
        ////////////////////////////////////
        // Private Methods
        //////////////////////
        void EnsureInitialized()
        {
            // Guards v and B so they never dereference a missing engine.
            if (portFilter == null)
            {
                throw new IUF("SSLPortFilter is not Initialized. Please call StartSSL first.");
            }
        }
        
        private void ApplySettings()
        {
            if (portFilter == null)
            {
                // The engine is built once. useStandardValidation and securityFlags enter only
                // here, and MqO hands the engine this object before any setting is applied.
                portFilter = new ItK(useStandardValidation, securityFlags);
                portFilter.MqO(this);	
            }
            // Every later setting is re-sent on each call, so changes made through the setters or
            // NP after the first F take effect on the next F.
            portFilter.Mqf(secondaryFlag);
            portFilter.MqP(protocolSpec);
            portFilter.x(signatureAlgorithms);
            portFilter.s(ellipticCurves);
            portFilter.h(keyShareGroups);
            portFilter.n(tls13SignatureAlgorithms);
            portFilter.B(supportedGroups);
            portFilter.Mqt(bufferSize);
            portFilter.MqX(localCertificate);
            portFilter.u(allowPlatformAes);
            portFilter.w(allowWeakDhKeys);
            portFilter.MqV(reuseSslSession);
            portFilter.MqS(includeCertChain);
            portFilter.m(logSslPackets);
            portFilter.j(debugEnabled);
            portFilter.MqG(enableRenegotiation);
            portFilter.T(preferredDhGroupBits);
            portFilter.F(alpnExtension);
            portFilter.o(caCertFilePaths);
            portFilter.MqR(serverCaCerts);
            portFilter.C(certStore);
            portFilter.Q(caCerts);
            portFilter.MqU(hostName);
        }
        
        /// <summary>
        /// Relays an error code and message to the listener's YO. Mqc routes engine IUF errors
        /// here.
        /// </summary>
        public override void P(int code, String message)
        {
            if (listener != null)
                listener.YO(code, message);
        }

        public void F(byte[] buffer, int offset, int length)
        {
            if (listener != null)
                listener.Pl(buffer, offset, length);
        }

        public void h(byte[] buffer, int offset, int length)
        {
            if (listener != null)
                listener.PP(buffer, offset, length);
        }

        public void I()
        {
            connected = true;
            if (listener != null)
                listener.MWa();
        }

        public void j()
        {
            connected = false;
            if (listener != null)
                listener.MWi();
        }

        /// <summary>
        /// accept is a one-element array that carries the result both in and out. If a trusted
        /// certificate was set with m and accept[0] is still false, a byte match through KWe.Fx
        /// pre-sets accept[0] to true. The listener then sees that result and may change it, via c
        /// under standard validation or Jf otherwise. With no listener nothing runs here, not even
        /// the comparison.
        /// </summary>
        public void c(byte[] certificate, String subject, String issuer, String status, bool[] accept)
        {
            if (listener != null)
            {
                if (trustedCertificate != null && !accept[0])
                {
                    byte[] trusted = trustedCertificate.tA();
                    // An empty trusted certificate never triggers the comparison.
                    if (trusted.Length > 0)
            		{
                        if (KWe.Fx(trusted, certificate))
            			{
            				accept[0] = true;
            			}
                    }
                }
                if (useStandardValidation)
                {
                    listener.c(certificate, subject, issuer, status, accept);
                }
                else
                {
                    listener.Jf(certificate, subject, issuer, status, accept);	
                }
            }
        }

        public void l(String message)
        {
            if (listener != null)
                listener.l(message);
        }
        
        /// <summary>
        /// Reports the whole range as consumed: the data goes to the listener and length comes back
        /// unchanged, so 512 bytes in returns 512.
        /// </summary>
        public int lJ(byte[] buffer, int offset, int length)
        {
            this.F(buffer, offset, length);
            int result = length;
            return result;
        }
                        
        /// <summary>
        /// Only the byte range reaches the listener; flags and reserved are not passed on.
        /// </summary>
        public void Mi(byte[] buffer, int offset, int length, int flags, int reserved)
        {
            this.h(buffer, offset, length);
        }
        
        public void MJZ(byte[] data)
        {  
        }

        /// <summary>
        /// Splits the engine error into the code from e() and the message from j() for P.
        /// </summary>
        public void Mqc(IUF error)
        {  
            this.P(error.e(), error.j());
        }

        public void MWc()
        {  
            this.I();
        }

        /// <summary>
        /// value is ignored; any call marks the connection closed through j.
        /// </summary>
        public void MqM(bool value)
        {  
            this.j();
        }

        public void MWM()
        {  
            this.Ni();
        }
        
        /// <summary>
        /// Null unless the constructor received an IGA; every relay method checks it first.
        /// </summary>
        IGA listener = null;
        /// <summary>
        /// These fields are managed by NP. B does not reset them, and they reach the engine on each
        /// F.
        /// </summary>
        bool allowPlatformAes = true; 
        bool allowWeakDhKeys = (false);
        bool reuseSslSession = (false);
        bool includeCertChain = (false);
        bool logSslPackets = (false);
        bool debugEnabled = (false);
        bool enableRenegotiation = (true);
        int preferredDhGroupBits = 2048; 
        int securityFlags = 0;

        String alpnExtension = "";
        /// <summary>
        /// Default semicolon-separated list of CA bundle paths, replaceable through the
        /// CACertFilePaths setting.
        /// </summary>
        String caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
        String serverCaCerts = "";
        /// <summary>
        /// Created with this object and passed to the engine on every F; NP does not expose it.
        /// </summary>
        IFF certStore = new IFF();
        String caCerts = "";
        String hostName  = ""; 
        
        /// <summary>
        /// Null until the first F. v, B and the two read-only settings depend on whether it exists.
        /// </summary>
        private ItK portFilter;
        private bool useStandardValidation;
        private bool secondaryFlag;
        private String protocolSpec;
        private String signatureAlgorithms;
        private String ellipticCurves;
        private String keyShareGroups;
        private String tls13SignatureAlgorithms;
        private String supportedGroups;
        private int bufferSize;
        private CxB localCertificate;
        private CxB trustedCertificate;
        private bool connected;

    }
}
