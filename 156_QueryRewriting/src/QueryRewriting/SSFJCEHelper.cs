/*
 * Combines an elliptic-curve agreement and an ML-KEM agreement into one hybrid key exchange, and
 * wraps a TLS protocol handler with its settings and callbacks. HybridKeyExchange configures both
 * parts through SelectGroup, then joins their public keys and shared secrets in a group-dependent
 * order and splits a peer's share by fixed lengths. SslContext keeps handshake settings in fields,
 * which ResetDefaults, the setters and GetOption change, and copies them into a TlsProtocolHandler
 * that is created when StartPort first runs. Feed and Push need that handler to exist. The
 * IBlockProcessor and IStreamWriter2 members pass data and events on to an optional IRawWriter
 * given at construction.
 */
using System.Collections;

namespace QueryRewriting
{
    /// <summary>
    /// NamedGroupId, inherited from KeyAgreement, decides every byte layout here, so SelectGroup
    /// must run before the key and secret methods for it to hold one of the three constants below.
    /// </summary>
    internal sealed class HybridKeyExchange : KeyAgreement
    {
        private const int X25519MlKem768 = 4588;

        private const int SecP256r1MlKem768 = 4587;

        private const int SecP384r1MlKem1024 = 4589;

        public override void SetPublicKey(BigNumber d)
        {
        }

        public override void SetPeerKey(BigNumber d)
        {
        }

        public override void ComputeSharedSecret()
        {
        }

        public override byte[] GetPublicKey()
        {
            ByteBuffer2 buffer = new ByteBuffer2();
            // For X25519MlKem768 the ML-KEM public key goes into the buffer before the EC one; for
            // the other two groups the EC key comes first. GetSharedSecret and SetPeerKeyBytes
            // follow the same rule, so all three layouts stay matched.
            bool flag = NamedGroupId == X25519MlKem768;
            if (flag)
            {
                buffer.q(PqKeyPart.GetPublicKey());
                buffer.q(EcKeyPart.GetPublicKey());
            }
            else
            {
                buffer.q(EcKeyPart.GetPublicKey());
                buffer.q(PqKeyPart.GetPublicKey());
            }
            return buffer.b();
        }

        public override byte[] GetPublicKeyBytes()
        {
            return GetPublicKey();
        }

        public override void SetPeerKeyBytes(byte[] d)
        {
            // num is the expected EC share length and num2 the expected ML-KEM share length; for
            // the two 768 groups num2 depends on whether PqKeyPart already holds an encapsulation
            // key.
            int num = 0;
            int num2 = 0;
            bool flag = NamedGroupId == X25519MlKem768;
            if (flag)
            {
                num = 32;
                num2 = (PqKeyPart.HasEncapsulationKey() ? 1088 : 1184);
            }
            else
            {
                flag = (NamedGroupId == SecP256r1MlKem768);
                if (flag)
                {
                    num = 65;
                    num2 = (PqKeyPart.HasEncapsulationKey() ? 1088 : 1184);
                }
                else
                {
                    flag = (NamedGroupId == SecP384r1MlKem1024);
                    if (flag)
                    {
                        num = 97;
                        num2 = (PqKeyPart.HasEncapsulationKey() ? 1568 : 1568);
                    }
                }
            }
            // Example: X25519MlKem768 with no encapsulation key expects 32 + 1184 = 1216 bytes,
            // and any other length throws before either part receives anything. If NamedGroupId
            // matches none of the three constants, both lengths stay 0 and only an empty array
            // passes this check.
            bool flag2 = d.Length != num + num2;
            if (flag2)
            {
                throw new PgpException("Invalid share size.");
            }
            byte[] array = new byte[num];
            byte[] array2 = new byte[num2];
            // For X25519MlKem768, ArrayUtil.U pairs offset 0 with the ML-KEM array and offset num2
            // with the EC array; the other groups use the reverse pairing, matching the order
            // GetPublicKey writes.
            flag = (NamedGroupId == X25519MlKem768);
            if (flag)
            {
                ArrayUtil.U(d, 0, array2, 0, num2);
                ArrayUtil.U(d, num2, array, 0, num);
            }
            else
            {
                ArrayUtil.U(d, 0, array, 0, num);
                ArrayUtil.U(d, num, array2, 0, num2);
            }
            // In every group the EC part is given its share before the ML-KEM part.
            EcKeyPart.SetPeerKeyBytes(array);
            PqKeyPart.SetPeerKeyBytes(array2);
        }

        public override byte[] GetSharedSecret()
        {
            ByteBuffer2 buffer = new ByteBuffer2();
            // The two secrets are joined in the same group-dependent order as the public keys,
            // ML-KEM first only for X25519MlKem768.
            bool flag = NamedGroupId == X25519MlKem768;
            if (flag)
            {
                buffer.q(PqKeyPart.GetSharedSecret());
                buffer.q(EcKeyPart.GetSharedSecret());
            }
            else
            {
                buffer.q(EcKeyPart.GetSharedSecret());
                buffer.q(PqKeyPart.GetSharedSecret());
            }
            return buffer.b();
        }

        public override byte[] GetSharedSecretBytes()
        {
            return GetSharedSecret();
        }

        /// <summary>
        /// Maps encgid to a curve id for EcKeyPart and a parameter size for PqKeyPart, then records
        /// encgid in NamedGroupId. An unknown id throws before either part or NamedGroupId is
        /// changed.
        /// </summary>
        public void SelectGroup(int encgid)
        {
            bool flag = encgid == X25519MlKem768;
            if (flag)
            {
                EcKeyPart.SetCurveId(5);
                PqKeyPart.SetGroupId(768);
            }
            else
            {
                flag = (encgid == SecP256r1MlKem768);
                if (flag)
                {
                    EcKeyPart.SetCurveId(0);
                    PqKeyPart.SetGroupId(768);
                }
                else
                {
                    flag = (encgid == SecP384r1MlKem1024);
                    if (flag)
                    {
                        EcKeyPart.SetCurveId(1);
                        PqKeyPart.SetGroupId(1024);
                    }
                    else
                    {
                        throw new PgpException("Unknown hybrid group id.");
                    }
                }
            }
            NamedGroupId = encgid;
        }

        /// <summary>
        /// Calls the EC part's GetGroupId and then generates ML-KEM encapsulation keys; run it
        /// after SelectGroup so both parts use the selected parameters.
        /// </summary>
        public void GetGroupId()
        {
            EcKeyPart.GetGroupId();
            PqKeyPart.GenerateEncapsulationKeys();
        }

        /// <summary>
        /// Unlike GetGroupId, this touches only the EC part and generates no ML-KEM encapsulation
        /// keys.
        /// </summary>
        public void GetGeneratorBytes()
        {
            EcKeyPart.GetGroupId();
        }

        /// <summary>
        /// Both parts are created with the object and never replaced, so each SelectGroup call
        /// reconfigures the same two instances.
        /// </summary>
        internal EccAgreement EcKeyPart = new EccAgreement();

        internal MlKemAgreement PqKeyPart = new MlKemAgreement();
    }

    /// <summary>
    /// Holds TLS settings and copies them into a TlsProtocolHandler; each callback below that
    /// writes to rawWriter skips the write when rawWriter is null.
    /// </summary>
    internal sealed class SslContext : ClientBase, IBlockProcessor, IStreamWriter2
    {
        /// <summary>
        /// Stays null until ApplySettings runs; ClosePort resets it but keeps the instance, so a
        /// later StartPort reuses it.
        /// </summary>
        private TlsProtocolHandler protocolHandler;

        private bool enabled;

        private bool strict;

        private string hostFilter;

        private string sigAlgorithms;

        private string ecCurves;

        private string keyShareGroups;

        private string sigSchemes;

        private string kemGroups;

        private int recordLimit;

        private Certificate clientCert;

        private Certificate serverCert;

        private bool running;

        /// <summary>
        /// Set only when the constructor's agentContext implements IRawWriter; otherwise it stays
        /// null for the object's lifetime.
        /// </summary>
        private IRawWriter rawWriter = null;

        /// <summary>
        /// This field and the ones below it are changed only through GetOption, and ResetDefaults
        /// leaves them as they are.
        /// </summary>
        private bool allowPlatformAes = true;

        private bool allowWeakDhKeys = false;

        private bool reuseSslSession = false;

        private bool includeCertChain = false;

        private bool logSslPackets = false;

        private bool debugEnabled = false;

        private bool enableRenegotiation = true;

        /// <summary>
        /// 0x800 is 2048.
        /// </summary>
        private int preferredDHParamKeyBits = 0x800;

        private int securityFlags = 0;

        private string alpnExtension = "";

        /// <summary>
        /// A single semicolon-separated string that ApplySettings passes to the handler unchanged.
        /// </summary>
        private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";

        private string serverCaCerts = "";

        /// <summary>
        /// One store per context, handed to the handler on every ApplySettings call, so it lives on
        /// across ClosePort.
        /// </summary>
        private SessionStore sessionStore = new SessionStore();

        private string caCerts = "";

        private string hostName = "";

        public SslContext(object agentContext, object in_KQj)
            : base(in_KQj)
        {
            if (agentContext is IRawWriter)
            {
                rawWriter = (IRawWriter)agentContext;
            }
            // Fills the handshake settings; the fields with initializers above are already set by
            // this point.
            ResetDefaults();
        }

        public bool IsEnabled()
        {
            return enabled;
        }

        public void SetEnabled(bool value)
        {
            enabled = value;
        }

        public bool IsStrict()
        {
            return strict;
        }

        public void SetStrict(bool value)
        {
            strict = value;
        }

        public string GetHostFilter()
        {
            return hostFilter;
        }

        public void SetHostFilter(string value)
        {
            hostFilter = value;
        }

        public string GetSigAlgorithms()
        {
            return sigAlgorithms;
        }

        public void SetSigAlgorithms(string value)
        {
            sigAlgorithms = value;
        }

        public string GetEcCurves()
        {
            return ecCurves;
        }

        public void SetEcCurves(string value)
        {
            ecCurves = value;
        }

        public string GetKeyShareGroups()
        {
            return keyShareGroups;
        }

        public void SetKeyShareGroups(string value)
        {
            keyShareGroups = value;
        }

        public string GetSigSchemes()
        {
            return sigSchemes;
        }

        public void SetSigSchemes(string value)
        {
            sigSchemes = value;
        }

        public string GetKemGroups()
        {
            return kemGroups;
        }

        public void SetKemGroups(string value)
        {
            kemGroups = value;
        }

        public int GetRecordLimit()
        {
            return recordLimit;
        }

        public void SetRecordLimit(int value)
        {
            recordLimit = value;
        }

        public Certificate GetClientCert()
        {
            return clientCert;
        }

        public void SetClientCert(Certificate value)
        {
            clientCert = value;
        }

        public Certificate GetServerCert()
        {
            return serverCert;
        }

        public void SetServerCert(Certificate value)
        {
            serverCert = value;
        }

        public bool IsRunning()
        {
            return running;
        }

        /// <summary>
        /// Restores only the handshake settings, the running flag and both certificates. A handler
        /// that already exists sees the new values only after the next StartPort re-applies them.
        /// </summary>
        public void ResetDefaults()
        {
            enabled = true;
            strict = false;
            hostFilter = "*";
            // These comma-separated lists are handed to the handler as they are, with no parsing
            // here.
            sigAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
            ecCurves = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
            keyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
            sigSchemes = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
            kemGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192,x25519_mlkem_768,secp256r1_mlkem_768,secp384r1_mlkem_1024,mlkem_512,mlkem_768,mlkem_1024";
            recordLimit = 65535;
            running = false;
            clientCert = null;
            serverCert = null;
        }

        public void StartPort()
        {
            // Settings are pushed before WriteItem so the handler starts with the current values;
            // calling StartPort again re-applies every setting to the same handler.
            ApplySettings();
            protocolHandler.WriteItem(this);
        }

        public void ClosePort()
        {
            // Does nothing before the first StartPort, because the handler is created only in
            // ApplySettings.
            if (protocolHandler != null)
            {
                protocolHandler.Reset();
            }
        }

        public void Feed(byte[] sbuf, int ofs, int sndlen, int offsetBytes)
        {
            // Throws PgpException when StartPort has not yet created the handler, so data is never
            // passed to a null handler.
            EnsureInitialized();
            protocolHandler.WriteAt(sbuf, ofs, sndlen, offsetBytes);
        }

        public void Push(byte[] sbuf, int ofs, int sndlen)
        {
            EnsureInitialized();
            protocolHandler.Write(sbuf, ofs, sndlen);
        }

        /// <summary>
        /// Each string is tested in order with option.U. When option.k() is true the current value
        /// is returned as text; otherwise a new value is stored and the method falls through to
        /// return an empty string. Booleans become "True" or "False" through string concatenation,
        /// so an unchanged allowWeakDhKeys gives "False".
        /// </summary>
        protected internal override string GetOption(ConfigReader option)
        {
            if (option.U("AllowPlatformAES")) {
                if (option.k())
                    return "" + allowPlatformAes;
                allowPlatformAes = option.X();
            } else if (option.U("AllowWeakDHKeys")) {
                if (option.k())
                    return "" + allowWeakDhKeys;
                allowWeakDhKeys = option.X();
            } else if (option.U("ReuseSSLSession")) {
                if (option.k())
                    return "" + reuseSslSession;
                reuseSslSession = option.X();
            } else if (option.U("SSLIncludeCertChain")) {
                    if (option.k())
                        return "" + includeCertChain;
                    includeCertChain = option.X();
            } else if (option.U("LogSSLPackets")) {
                    if (option.k())
                        return "" + logSslPackets;
                    logSslPackets = option.X();
            } else if (option.U("DebugEnabled")) {
                    if (option.k())
                        return "" + debugEnabled;
                    debugEnabled = option.X();
            } else if (option.U("EnableRenegotiation")) {
                    if (option.k())
                        return "" + enableRenegotiation;
                    enableRenegotiation = option.X();
            } else if (option.U("PreferredDHGroupBits")) {
                    if (option.k())
                        return "" + preferredDHParamKeyBits;
                    preferredDHParamKeyBits = option.l();
            } else if (option.U("SSLSecurityFlags")) {
                    if (option.k())
                        return "" + securityFlags;
                    securityFlags = option.l();
            } else if (option.U("ALPNExtension")) {
                    if (option.k())
                        return alpnExtension;
                    alpnExtension = option.J();
            } else if (option.U("RecvALPNExtension") && option.k()) {
                    return protocolHandler == null ? "" : protocolHandler.GetNegotiatedProtocols();
            } else if (option.U("CACertFilePaths")) {
                    if (option.k())
                        return caCertFilePaths;
                    caCertFilePaths = option.J();
            } else if (option.U("SSLServerCACerts")) {
                    if (option.k())
                        return serverCaCerts;
                    serverCaCerts = option.J();
            } else if (option.U("SSLCACerts")) {
                    if (option.k())
                        return caCerts;
                    caCerts = option.J();
            } else if (option.U("HostName")) {
                    if (option.k())
                        return hostName;
                    hostName = option.J();
            } else if (option.U("CheckTrustedAuthType") && option.k()) {
                    if (protocolHandler != null)
                    {
                        Hashtable table = protocolHandler.GetTable();
                        if (table.ContainsKey("SSLNegotiatedKeyExchange"))
                            return (string) DictionaryHelper.Y(table, "SSLNegotiatedKeyExchange");
                    }
                    return "";
            } else {
                    // Strings not tested above are handled by ClientBase.
                    return base.GetOption(option);
            }
            return "";
        }

        private void EnsureInitialized()
        {
            if (protocolHandler == null)
            {
                throw new PgpException("SSLPortFilter is not Initialized. Please call StartSSL first.");
            }
        }

        private void ApplySettings()
        {
            if (protocolHandler == null)
            {
                // enabled and securityFlags reach the handler only through this constructor, so
                // changing them after the first StartPort does not alter the existing handler.
                protocolHandler = new TlsProtocolHandler(enabled, securityFlags);
                protocolHandler.SetValue(this);
            }
            // Every setting below is copied on each call, including when the handler already
            // existed, so later changes through setters or GetOption take effect on the next
            // StartPort.
            protocolHandler.WriteFlag(strict);
            protocolHandler.WriteName(hostFilter);
            protocolHandler.SetSignatureAlgorithms12(sigAlgorithms);
            protocolHandler.SetSupportedGroups12(ecCurves);
            protocolHandler.SetKeyShareGroups(keyShareGroups);
            protocolHandler.SetSignatureAlgorithms13(sigSchemes);
            protocolHandler.SetSupportedGroups13(kemGroups);
            protocolHandler.WriteNumber(recordLimit);
            protocolHandler.WriteValue(clientCert);
            protocolHandler.SetSniEnabled(allowPlatformAes);
            protocolHandler.SetAllowWeakDh(allowWeakDhKeys);
            protocolHandler.SetFlag(reuseSslSession);
            protocolHandler.SetOption(includeCertChain);
            protocolHandler.SetAllowLegacy(logSslPackets);
            protocolHandler.SetDebugLogging(debugEnabled);
            protocolHandler.SetEnabled(enableRenegotiation);
            protocolHandler.SetDhKeySize(preferredDHParamKeyBits);
            protocolHandler.SetApplicationProtocols(alpnExtension);
            protocolHandler.SetCrlUrl(caCertFilePaths);
            protocolHandler.SetName(serverCaCerts);
            protocolHandler.SetTicketOptions(sessionStore);
            protocolHandler.SetClientCertFile(caCerts);
            protocolHandler.WriteKey(hostName);
        }

        public override void OnAlert(int errorNo, string errMsg)
        {
            if (rawWriter != null)
            {
                rawWriter.WriteRawCode(errorNo, errMsg);
            }
        }

        public void Forward(byte[] out_1, int priv, int len)
        {
            if (rawWriter != null)
            {
                rawWriter.WriteRawRange(out_1, priv, len);
            }
        }

        public void ForwardOutgoing(byte[] out_1, int priv, int len)
        {
            if (rawWriter != null)
            {
                rawWriter.WriteRawSegment(out_1, priv, len);
            }
        }

        public void StartSession()
        {
            // running changes even when there is no rawWriter, so IsRunning follows the session
            // hooks whether or not a writer is attached.
            running = true;
            if (rawWriter != null)
            {
                rawWriter.BeginRaw();
            }
        }

        public void StopSession()
        {
            running = false;
            if (rawWriter != null)
            {
                rawWriter.EndRaw();
            }
        }

        public void WriteBlock(byte[] data, string keyAlgorithm, string hashType, string clientVersion, bool[] ret)
        {
            if (rawWriter != null)
            {
                // Runs only while ret[0] is still false and serverCert is set; ret[0] becomes true
                // when serverCert.Lk() gives a non-empty array and StringHelper2.GH returns true
                // for it and data. Without rawWriter none of this runs and ret is left untouched.
                if ((serverCert != null) && !ret[0])
                {
                    byte[] c = serverCert.Lk();
                    if (c.Length > 0)
                    {
                        if (StringHelper2.GH(c, data))
                        {
                            ret[0] = true;
                        }
                    }
                }
                // enabled chooses between the writer's WriteBlock and WriteRawRecord, and the same
                // ret array, possibly updated above, is passed along.
                if (enabled)
                {
                    rawWriter.WriteBlock(data, keyAlgorithm, hashType, clientVersion, ret);
                }
                else
                {
                    rawWriter.WriteRawRecord(data, keyAlgorithm, hashType, clientVersion, ret);
                }
            }

        }
        public void Open(string pMe)
        {
            if (rawWriter != null)
            {
                rawWriter.Open(pMe);
            }
        }

        public int ProcessBlock(byte[] out_1, int priv, int len)
        {
            // Reports all len bytes as handled whether or not a writer is attached.
            Forward(out_1, priv, len);
            return len;
        }

        public void ProcessBlockRange(byte[] out_1, int priv, int len, int pktSize, int offsetBytes)
        {
            // pktSize and offsetBytes are not used; only the data range is forwarded.
            ForwardOutgoing(out_1, priv, len);
        }

        public void ProcessBytes(byte[] fp)
        {
        }

        public void ProcessSegment(PgpException ec)
        {
            // ec.D() and ec.I() fill OnAlert's number and message arguments, so the alert reaches
            // rawWriter.WriteRawCode when a writer is attached.
            OnAlert(ec.D(), ec.I());
        }

        public void ResetProcessor()
        {
            // Session start arrives through this processor hook, which sets running and notifies
            // the writer.
            StartSession();
        }

        public void SetProcessorFlag(bool hasBCert)
        {
            // hasBCert is not used; the call only ends the session.
            StopSession();
        }

        public void FinishProcessor()
        {
            @as();
        }
    }
}
