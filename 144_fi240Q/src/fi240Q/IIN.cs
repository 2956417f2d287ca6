/*
 * Holds the TLS session and the QUIC packet-protection secrets of one connection Y, from initial
 * secrets through handshake and early data to key updates. k must run first: it creates mTls, runs
 * it once and returns the handshake bytes that Mi gathered while the state was 1; later output
 * goes straight to Y.oK. Initial secrets come from u(connectionId), and early and handshake
 * secrets come from Oj and OQ once mTls has the values that OC and OI test. m and Oe bracket a key
 * update and must alternate. Most callback methods forward certificate, name and prompt data to Y.
 */
namespace fi240Q
{
    using System;
    using System.Collections;

    // QUIC Secrets
    internal sealed partial class IIN : IIs, ON, FF
    {
        /// <summary>
        /// Passed to ItK in k. It is true from the constructor, and Os leaves it unchanged.
        /// </summary>
        private bool mClientMode;

        private byte[] mStateData;

        private byte[] mExtraData;

        private string mServerName;

        private IhY mTransportParams;

        private ItK mTls;

        private KWx mHandshakeOut;

        private KWx mHandshakeIn;

        /// <summary>
        /// 0 before k, 1 while k runs mTls and 2 afterwards. Mi uses it to choose between buffering
        /// output and sending it through Y.oK; Os resets it to 0.
        /// </summary>
        private int mHandshakeState;

        private IIY mSecrets;

        /// <summary>
        /// Built by u with no factory, so these use 16-byte keys and AES header protection.
        /// </summary>
        private IIY mClientInitial;

        private IIY mServerInitial;

        private IIY mClientEarly;

        private IIY mServerEarly;

        /// <summary>
        /// OA replaces this and mServerHandshake with the next derived generation.
        /// </summary>
        private IIY mClientHandshake;

        private IIY mServerHandshake;

        /// <summary>
        /// Seeded from G, b and gog by the constructor and by Os.
        /// </summary>
        private byte[] mInitialSalt;

        private byte[] mRetryKey;

        private byte[] mRetryNonce;

        /// <summary>
        /// Id the initial secrets were last derived for; u does nothing when called again with an
        /// id that matches it.
        /// </summary>
        private byte[] mConnectionId;

        private bool mKeyUpdating;

        private int mKeyPhase;

        /// <summary>
        /// Key-update bookkeeping, set by m and reset by Oe. A deadline of 0 and a packet number of
        /// -1 mean no update is running.
        /// </summary>
        private long mKeyUpdateDeadline;

        private IIY mNextSecrets;

        private long mKeyUpdatePacketNumber;

        /// <summary>
        /// Read by the certificate callback c; Os keeps this and mTrustedCertificate.
        /// </summary>
        private bool mAcceptAnyCertificate;

        private CxB mTrustedCertificate;

        /// <summary>
        /// Last certificate seen by c. Os clears it but keeps the client certificate and the trust
        /// settings.
        /// </summary>
        private CxB mServerCertificate;

        private CxB mClientCertificate;

        /// <summary>
        /// QUIC packet protection
        /// </summary>
        public IIN(IhN connection)
        {
            this.mClientMode = true;
            this.mStateData = CtB.W;
            this.mExtraData = CtB.W;
            this.mServerName = "";
            this.mTransportParams = null;
            this.mTls = null;
            this.mHandshakeOut = new KWx();
            this.mHandshakeIn = new KWx();
            this.mHandshakeState = 0;
            this.mSecrets = null;
            this.mClientInitial = null;
            this.mServerInitial = null;
            this.mClientEarly = null;
            this.mServerEarly = null;
            this.mClientHandshake = null;
            this.mServerHandshake = null;
            this.mInitialSalt = IIN.G;
            this.mRetryKey = IIN.b;
            this.mRetryNonce = IIN.gog;
            this.mConnectionId = CtB.W;
            this.Y = null;
            this.mKeyUpdating = false;
            this.mKeyPhase = 0;
            this.mKeyUpdateDeadline = 0L;
            this.mNextSecrets = null;
            this.mKeyUpdatePacketNumber = -1L;
            this.mAcceptAnyCertificate = false;
            this.mTrustedCertificate = null;
            this.mServerCertificate = null;
            this.mClientCertificate = null;
            this.Y = connection;
        }

        /// <summary>
        /// Get data secrets.
        /// </summary>
        public IIY B()
        {
            IIY result = this.mSecrets;
            return result;
        }

        /// <summary>
        /// Get data secrets.
        /// </summary>
        public IIY F()
        {
            IIY result = this.mSecrets;
            return result;
        }

        /// <summary>
        /// Get client initial data secrets.
        /// </summary>
        public IIY h()
        {
            IIY result = this.mClientInitial;
            return result;
        }

        /// <summary>
        /// Get server initial data secrets.
        /// </summary>
        public IIY C()
        {
            IIY result = this.mServerInitial;
            return result;
        }

        /// <summary>
        /// Get client early data secrets.
        /// </summary>
        public IIY I()
        {
            IIY result = this.mClientEarly;
            return result;
        }

        /// <summary>
        /// Get server early data secrets.
        /// </summary>
        public IIY j()
        {
            IIY result = this.mServerEarly;
            return result;
        }

        /// <summary>
        /// Get client handshake data secrets.
        /// </summary>
        public IIY Q()
        {
            IIY result = this.mClientHandshake;
            return result;
        }

        /// <summary>
        /// Get server handshake data secrets.
        /// </summary>
        public IIY A()
        {
            IIY result = this.mServerHandshake;
            return result;
        }

        /// <summary>
        /// Set server name.
        /// </summary>
        public void L(string serverName)
        {
            this.mServerName = serverName;
        }

        /// <summary>
        /// Get key phase.
        /// </summary>
        public int e()
        {
            int result = this.mKeyPhase;
            return result;
        }

        /// <summary>
        /// Check if it is updating.
        /// </summary>
        public bool s()
        {
            bool result = this.mKeyUpdating;
            return result;
        }

        /// <summary>
        /// Get max len for key.
        /// </summary>
        public long L()
        {
            long result = this.mKeyUpdatePacketNumber;
            return result;
        }

        /// <summary>
        /// Get next secrets.
        /// </summary>
        public IIY x()
        {
            IIY result = this.mNextSecrets;
            return result;
        }

        /// <summary>
        /// Get deadline
        /// </summary>
        public long OB()
        {
            long result = this.mKeyUpdateDeadline;
            return result;
        }

        /// <summary>
        /// Get negotiated application protocol.
        /// </summary>
        public Hashtable OF()
        {
            // Needs mTls, which k creates and Os clears.
            Hashtable result = this.mTls.MWt();
            return result;
        }

        /// <summary>
        /// Get used QUIC parameters.
        /// </summary>
        public IhY Oh()
        {
            byte[] array = this.mTls.pt();
            IhY result;
            // Returns null until mTls yields parameter bytes; otherwise it parses them into a new
            // IhY through F.
            bool flag = array == null;
            if (!flag)
            {
                IhY iHY = new IhY();
                iHY.F(array);
                result = iHY;
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Set the packet number of the secrets for an encryption level.
        /// </summary>
        public void B(int level, bool local, long packetNumber)
        {
            IIY secrets = null;
            bool flag;
            // Level 0 selects initial, 1 early and 2 handshake secrets. With Y.C() true, local
            // means the client set and remote the server set, and the reverse otherwise. For
            // example, level 2, local, with Y.C() false picks A(). Level must be 0, 1 or 2, and
            // the chosen secrets must already exist.
            switch (level)
            {
                case 0:
                    flag = local;
                    if (flag)
                    {
                        secrets = this.Y.C() ? this.h() : this.C();
                    }
                    else
                    {
                        secrets = this.Y.C() ? this.C() : this.h();
                    }

                    break;
                case 1:
                    flag = local;
                    if (flag)
                    {
                        secrets = this.Y.C() ? this.I() : this.j();
                    }
                    else
                    {
                        secrets = this.Y.C() ? this.j() : this.I();
                    }

                    break;
                case 2:
                    flag = local;
                    if (flag)
                    {
                        secrets = this.Y.C() ? this.Q() : this.A();
                    }
                    else
                    {
                        secrets = this.Y.C() ? this.A() : this.Q();
                    }

                    break;
            }

            secrets.K = packetNumber;
        }

        public bool OC()
        {
            bool result;
            // True once mTls offers both values that Oj reads to build early secrets.
            result = (this.mTls.h() != null && this.mTls.e() != null);
            return result;
        }

        public bool OI()
        {
            bool result;
            // True once mTls offers both values that OQ reads to build handshake secrets.
            result = (this.mTls.pr() != null && this.mTls.pp() != null);
            return result;
        }

        /// <summary>
        /// Generate initial data secrets.
        /// </summary>
        public void u(byte[] connectionId)
        {
            // A repeated id leaves every secret untouched. A new id rebuilds the initial secrets
            // and clears the early and handshake ones.
            bool flag = KWx.g(connectionId, this.mConnectionId);
            if (!flag)
            {
                try
                {
                    // IKZ.s with suite type 3 and the salt gives the shared initial secret. Each
                    // side's 32-byte secret comes from it through the label "client in" or "server
                    // in".
                    byte[] secret = IKZ.s(3, this.mInitialSalt, connectionId);
                    byte[] secret2 = IIY.F(3, secret, "client in", 32);
                    byte[] secret3 = IIY.F(3, secret, "server in", 32);
                    this.mClientInitial = IIY.B(secret2, null);
                    this.mServerInitial = IIY.B(secret3, null);
                    // The id is stored only after both initial sets are built. If an exception is
                    // discarded before that, the next call with the same id tries again.
                    this.mConnectionId = connectionId;
                    this.mClientEarly = null;
                    this.mServerEarly = null;
                    this.mClientHandshake = null;
                    this.mServerHandshake = null;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Generate early data secret.
        /// </summary>
        public void Oj()
        {
            // Runs once: early secrets that already exist are kept. Both sides use the cipher
            // factory from mTls.o().
            bool flag = !(this.mClientEarly == null);
            if (!flag)
            {
                this.mClientEarly = IIY.B(this.mTls.h(), this.mTls.o());
                this.mServerEarly = IIY.B(this.mTls.e(), this.mTls.o());
            }
        }

        /// <summary>
        /// Generate handshake data secret.
        /// </summary>
        public void OQ()
        {
            // Runs once, like Oj: existing handshake secrets are kept.
            bool flag = !(this.mClientHandshake == null);
            if (!flag)
            {
                this.mClientHandshake = IIY.B(this.mTls.pr(), this.mTls.o());
                this.mServerHandshake = IIY.B(this.mTls.pp(), this.mTls.o());
            }
        }

        /// <summary>
        /// Set secrets to use written by TLS.
        /// </summary>
        public void s(byte[] transportParams)
        {
            try
            {
                // Any failure is rethrown wrapped in IUF.
                this.mTls.eV(transportParams);
            }
            catch (Exception cause)
            {
                throw new IUF(cause);
            }
        }

        /// <summary>
        /// Build TLS ClientHello
        /// </summary>
        public byte[] k(IhY quicParams)
        {
            try
            {
                // State 1 makes Mi buffer output in mHandshakeOut while Mql runs below.
                this.mHandshakeState = 1;
                this.mTls = new ItK(this.mClientMode, 0);
                this.mTls.MqU(this.Y.BE());
                this.mTls.MqO(this);
                this.mTls.el(true);
                this.mTls.Mqt(12288);
                this.mTls.MqP("TLS_AES_128_GCM_SHA256;TLS_AES_256_GCM_SHA384;TLS_CHACHA20_POLY1305_SHA256");
                this.mTls.B("ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1");
                this.mTls.F(this.mServerName);
                this.mTls.ee(quicParams.L());
                this.mTls.Mql(this);
                // Takes the bytes gathered during Mql and empties the buffer. State 2 then sends
                // later handshake output straight to Y.oK.
                byte[] result = this.mHandshakeOut.F();
                this.mHandshakeOut.T();
                this.mHandshakeState = 2;
                return result;
            }
            catch (Exception)
            {
                // Any exception during setup yields null instead of propagating.
                return null;
            }
        }

        /// <summary>
        /// Generate Token
        /// </summary>
        public byte[] u(byte[] clientIp, byte[] uniqueBytes)
        {
            try
            {
                CxL sha = new CxL();
                // Hashing the ip length first fixes the split between the inputs: ip {1,2} with
                // unique {3} hashes differently from ip {1} with unique {2,3}.
                sha.e(clientIp.Length);
                sha.I(clientIp);
                sha.I(uniqueBytes);
                // Uses the AES-128-GCM factory keyed with mRetryKey; A receives mRetryNonce
                // together with the digest.
                IKZ factory = IIY.B();
                bool flag = factory.x() is CeL;
                if (flag)
                {
                    ((CeL)factory.x()).C(false);
                }

                factory.x(this.mRetryKey, CtB.W);
                factory.A(this.mRetryNonce, sha.u(), null);
                return factory.I(CtB.W);
            }
            catch (Exception)
            {
                // Failure returns CtB.W instead of throwing.
                return CtB.W;
            }
        }

        /// <summary>
        /// Update data secrets.
        /// </summary>
        public void OA()
        {
            // Both handshake sets advance to the next generation through IIY.F. mNextSecrets keeps
            // the server set that was current before this call.
            this.mClientHandshake = IIY.F(this.mClientHandshake);
            this.mNextSecrets = this.mServerHandshake;
            this.mServerHandshake = IIY.F(this.mServerHandshake);
        }

        /// <summary>
        /// Record start of updating.
        /// </summary>
        public void m(long packetNum, int keyPhaseBit)
        {
            // Only one update may run at a time; a second call before Oe throws IUF.
            bool flag = this.mKeyUpdating;
            if (!flag)
            {
                this.mKeyUpdating = true;
                this.mKeyUpdateDeadline = KUK.L() + this.Y.vR().C(0L);
                this.mKeyUpdatePacketNumber = packetNum;
                this.mKeyPhase = keyPhaseBit;
                IhN iHN = this.Y;
                object[] array = new object[5];
                array[0] = "KeyUpdate Start: PktNum(";
                array[1] = packetNum;
                array[2] = "), KeyPhase(";
                array[3] = keyPhaseBit;
                array[4] = ")";
                iHN.n(string.Concat(array));
                return;
            }

            throw new IUF("startKeyUpdating: IsKeyUpdating is true");
        }

        /// <summary>
        /// Record end of updating.
        /// </summary>
        public void Oe()
        {
            // Clears what m set; calling it while no update is running throws IUF.
            bool flag = this.mKeyUpdating;
            if (flag)
            {
                this.mKeyUpdating = false;
                this.mKeyUpdateDeadline = 0L;
                this.mKeyUpdatePacketNumber = -1L;
                this.mNextSecrets = null;
                this.Y.n("KeyUpdate End");
                return;
            }

            throw new IUF("endKeyUpdating: IsKeyUpdating is false");
        }

        /// <summary>
        /// Clear Secrets
        /// </summary>
        public void Os()
        {
            // Returns to the constructor state but keeps mClientMode, mServerName, Y, the trust
            // settings and the client certificate. k must run again before any method that uses
            // mTls.
            this.mStateData = CtB.W;
            this.mExtraData = CtB.W;
            this.mTransportParams = null;
            this.mTls = null;
            this.mHandshakeOut.T();
            this.mHandshakeIn.T();
            this.mHandshakeState = 0;
            this.mSecrets = null;
            this.mClientInitial = null;
            this.mServerInitial = null;
            this.mClientEarly = null;
            this.mServerEarly = null;
            this.mClientHandshake = null;
            this.mServerHandshake = null;
            this.mInitialSalt = IIN.G;
            this.mRetryKey = IIN.b;
            this.mRetryNonce = IIN.gog;
            this.mConnectionId = CtB.W;
            this.mKeyUpdating = false;
            this.mKeyPhase = 0;
            this.mKeyUpdateDeadline = 0L;
            this.mNextSecrets = null;
            this.mKeyUpdatePacketNumber = -1L;
            this.mServerCertificate = null;
        }

        public int lJ(byte[] handshakeData, int offset, int length)
        {
            // Returns 0 for any input.
            int result = 0;
            return result;
        }

        public void Mi(byte[] data, int offset, int length, int sslEncryptionLevel, int handshakeType)
        {
            // While the state is 0 or 1, bytes accumulate for k to return; once k has finished
            // they go to the connection.
            bool flag = this.mHandshakeState == 2;
            if (flag)
            {
                this.Y.oK(data);
                return;
            }

            this.mHandshakeOut.g(data);
        }

        public void MJZ(byte[] data)
        {
        }

        public void Mqc(IUF ex)
        {
        }

        public void MWc()
        {
            this.Y.vS();
        }

        public void MqM(bool notify)
        {
        }

        public void MWM()
        {
        }

        public void l(string serverName)
        {
            this.Y.MJH(serverName);
        }

        public void c(byte[] der, string algorithm, string format, string subjectdn, bool[] ok)
        {
            // ok is a one-element in/out flag, and mAcceptAnyCertificate sets it to true.
            // Otherwise, if a trusted certificate with non-empty tA() is set and ok[0] is still
            // false, the check accepts when KWe.FJ matches ItB.gry. Failing that, ok[0] takes the
            // result of KWe.Fx on the two tA() values.
            CxB certificate = new CxB(der);
            bool flag = this.mAcceptAnyCertificate;
            if (flag)
            {
                ok[0] = true;
            }
            else
            {
                flag = this.mTrustedCertificate == null;
                if (!flag)
                {
                    byte[] tA = this.mTrustedCertificate.tA();
                    flag = ok[0] || !(tA.Length > 0);
                    if (!flag)
                    {
                        flag = KWe.FJ(tA, ItB.gry);
                        if (flag)
                        {
                            ok[0] = true;
                        }
                        else
                        {
                            ok[0] = KWe.Fx(tA, certificate.tA());
                        }
                    }
                }
            }

            // The certificate is stored whatever the outcome, and Y.Ma gets the same array after
            // this decision.
            this.mServerCertificate = certificate;
            this.Y.Ma(der, algorithm, format, subjectdn, ok);
        }

        public void M(string name, byte[] data, string algorithm, string format, string subject, bool[] ok)
        {
            // M, X and the longer c overload pass their arguments unchanged to Y.
            this.Y.L(name, data, algorithm, format, subject, ok);
        }

        public void X(string name, string value)
        {
            this.Y.RR(name, value);
        }

        public void c(string name, string text, string value, int[] codes, string[] names, string[] values, string[] results)
        {
            this.Y.Q(name, text, value, codes, names, values, results);
        }

        public static byte[] goe = new byte[16];

        public static byte[] R = new byte[12];

        public static byte[] N = new byte[16];

        public static byte[] P = new byte[12];

        public static byte[] gof = new byte[20];

        private static byte[] LegacySalt = new byte[20];

        /// <summary>
        /// b (16 bytes), gog (12) and G (20) seed the retry key, retry nonce and initial salt in
        /// the constructor and in Os.
        /// </summary>
        public static byte[] b = new byte[16];

        public static byte[] gog = new byte[12];

        public static byte[] G = new byte[20];
    }
}
