/*
 * Holds a public key packet's body: a version, a creation time, expiry days for versions 2 and 3,
 * an algorithm number, and key material in buffers chosen by that algorithm. The material is an
 * RSA modulus and exponent; DSA p, q, g and y, with ElGamal reusing p, g and y; or a curve id, an
 * EC point and, for algorithm 18, four KDF bytes. WritePublicKeyParameters fills these from an
 * RSAParameters, DSAParameters, ElGamalKey or EcKey, and ReadPublicKeyParameters builds such an
 * object back. EncodeContents and DecodeContents move the same fields in the same order. The
 * fingerprint is hashed on demand and cached; the key id comes from the fingerprint for version 4
 * and from the modulus tail otherwise.
 */
namespace ConnectionProperties {
    using System;
    using System.Security.Cryptography;

    internal class PublicKeyPacket : Packet {
        private int version = 4;

        private long creationTime = CryptoHelper.M();

        /// <summary>
        /// Only read and written for versions 2 and 3.
        /// </summary>
        private int expireDays = 0;

        /// <summary>
        /// Selects which buffers hold the key: 1, 2 and 3 share the RSA layout, 17 uses all four
        /// DSA buffers, 16 uses DsaP, DsaG and DsaY, and 18, 19 and 22 use CurveId and EcPoint.
        /// </summary>
        protected internal byte Algorithm = 1;

        /// <summary>
        /// Cache filled by WriteFingerprint, recomputed when it is empty or when base.v() reports
        /// true.
        /// </summary>
        private BufferWriter fingerprint = new BufferWriter();

        protected internal ByteBuffer2 Modulus = new ByteBuffer2();

        protected internal ByteBuffer2 Exponent = new ByteBuffer2();

        /// <summary>
        /// DsaP, DsaG and DsaY also hold ElGamal's p, g and y; DsaQ is used only by algorithm 17.
        /// </summary>
        protected internal ByteBuffer2 DsaP = new ByteBuffer2();

        protected internal ByteBuffer2 DsaQ = new ByteBuffer2();

        protected internal ByteBuffer2 DsaG = new ByteBuffer2();

        protected internal ByteBuffer2 DsaY = new ByteBuffer2();

        /// <summary>
        /// The value -1 means no curve is set. For EC keys it is filled from the OID when decoding,
        /// or by SetCurveId when loading a key.
        /// </summary>
        protected internal int CurveId = -1;

        protected internal ByteBuffer2 EcPoint = new ByteBuffer2();

        /// <summary>
        /// For algorithm 18 this holds four bytes, a length byte of 3 followed by three bytes, as
        /// DecodeContents requires.
        /// </summary>
        protected internal ByteBuffer2 KdfParameters = new ByteBuffer2();

        public PublicKeyPacket() {
            U(6);
        }

        public int GetVersion() {
            base.y();
            int ret = this.version;
            return ret;
        }

        public long GetCreationTime() {
            base.y();
            long ret = this.creationTime;
            return ret;
        }

        public int GetExpireDays() {
            base.y();
            int ret = this.expireDays;
            return ret;
        }

        public byte GetAlgorithm() {
            base.y();
            byte ret = this.Algorithm;
            return ret;
        }

        public void SetAlgorithm(byte v) {
            if (this.Algorithm != v) {
                this.Algorithm = v;
                base.g();
            }
        }

        public byte[] GetModulus() {
            base.y();
            byte[] ret = this.Modulus.O();
            return ret;
        }

        public int GetModulusLength() {
            base.y();
            int ret = this.Modulus.E();
            return ret;
        }

        public void SetModulus(byte[] buf, int len) {
            Modulus.g(buf, len);
            base.g();
        }

        public byte[] GetExponent() {
            base.y();
            byte[] ret = this.Exponent.O();
            return ret;
        }

        public int GetExponentLength() {
            base.y();
            int ret = this.Exponent.E();
            return ret;
        }

        public void SetExponent(byte[] buf, int len) {
            this.Exponent.g(buf, len);
            base.g();
        }

        public byte[] GetDsaP() {
            base.y();
            byte[] ret = this.DsaP.O();
            return ret;
        }

        public int GetDsaPLength() {
            base.y();
            int ret = this.DsaP.E();
            return ret;
        }

        public void SetDsaP(byte[] buf, int len) {
            this.DsaP.g(buf, len);
            base.g();
        }

        public byte[] GetDsaQ() {
            base.y();
            byte[] ret = this.DsaQ.O();
            return ret;
        }

        public int GetDsaQLength() {
            base.y();
            int ret = this.DsaQ.E();
            return ret;
        }

        public void SetDsaQ(byte[] buf, int len) {
            this.DsaQ.g(buf, len);
            base.g();
        }

        public byte[] GetDsaG() {
            base.y();
            byte[] ret = this.DsaG.O();
            return ret;
        }

        public int GetDsaGLength() {
            base.y();
            int ret = this.DsaG.E();
            return ret;
        }

        public void SetDsaG(byte[] buf, int len) {
            this.DsaG.g(buf, len);
            base.g();
        }

        public byte[] GetDsaY() {
            base.y();
            byte[] ret = this.DsaY.O();
            return ret;
        }

        public int GetDsaYLength() {
            base.y();
            int ret = this.DsaY.E();
            return ret;
        }

        public void SetDsaY(byte[] buf, int len) {
            this.DsaY.g(buf, len);
            base.g();
        }

        public int GetCurveId() {
            base.y();
            int ret = this.CurveId;
            return ret;
        }

        public void SetCurveId(int v) {
            this.CurveId = v;
            base.g();
        }

        public byte[] GetEcPoint() {
            base.y();
            byte[] ret = this.EcPoint.O();
            return ret;
        }

        public int GetEcPointLength() {
            base.y();
            int ret = this.EcPoint.E();
            return ret;
        }

        public void SetEcPoint(byte[] buf, int len) {
            this.EcPoint.g(buf, len);
            base.g();
        }
        
        public byte[] GetKdfParameters() {
            base.y();
            byte[] ret = this.KdfParameters.O();
            return ret;
        }

        public int GetKdfParametersLength() {
            base.y();
            int ret = this.KdfParameters.E();
            return ret;
        }

        /// <summary>
        /// WriteFingerprint uses this value both as the 2-byte length in the hashed prefix and as
        /// the number of body bytes to hash.
        /// </summary>
        public virtual int GetBodyLength() {
            int ret = base.M();
            return ret;
        }

        /// <summary>
        /// Checks the version, then builds a key object from the buffers for the algorithm. RSA
        /// gets only Modulus and Exponent, and ElGamal reads its values from the DSA buffers.
        /// 25519-family EC keys take EcPoint through CryptoHelper.w, while other curves pass it to
        /// LoadPrivateKey. Unknown algorithms throw 109.
        /// </summary>
        public Object ReadPublicKeyParameters() {
            CheckVersion(GetVersion());

            switch (GetAlgorithm()) {
                case 1:
                case 2:
                case 3: {
                    System.Security.Cryptography.RSAParameters key = new System.Security.Cryptography.RSAParameters();
                    key.Modulus = GetModulus();
                    key.Exponent = GetExponent();

                    return key;
                }
                case 17: {
                    System.Security.Cryptography.DSAParameters key = new System.Security.Cryptography.DSAParameters();
                    key.Y = this.GetDsaY();
                    key.P = this.GetDsaP();
                    key.G = this.GetDsaG();
                    key.Q = this.GetDsaQ();

                    return key;
                }
                case 16: {
                    // ElGamal is refused in FIPS mode here as well as in WritePublicKeyParameters.
                    if (ConfigurableBase.UseFipsCompliant) {
                        throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                    }
                    ElGamalKey key = new ElGamalKey();
                    key.M = GetDsaP();
                    key.B = this.GetDsaG();
                    key.H = this.GetDsaY();

                    return key;
                }
                case 18:
                case 19:
                case 22: {
                    EcKey key = new EcKey();
                    key.CurveId = GetCurveId();

                    if (key.Is25519Family()) {
                        key.EncodedPublicKey = CryptoHelper.w(GetEcPoint()); // Public key
                    } else {
                        key.LoadPrivateKey(GetEcPoint());
                    }

                    return key;
                }
                default: {
                    ByteBuffer2 str = new ByteBuffer2();
                    str.O("Unsupport public-key algorithms: ");
                    str.j(CryptoHelper.RC(this.GetAlgorithm()));

                    throw new PgpException(109, str.a());
                }
            }
        }

        /// <summary>
        /// Sets the algorithm from key's runtime type: RSAParameters gives 1, DSAParameters 17,
        /// ElGamalKey 16, and EcKey 18 for X25519, 22 for other Edwards keys and 19 otherwise. An
        /// unknown type throws 109 naming the packet's current algorithm, not the key.
        /// </summary>
        public virtual void WritePublicKeyParameters(Object key) {
            if (key is RSAParameters) {
                RSAParameters _key = (RSAParameters)key;

                // Leading zero bytes of the modulus are dropped one at a time, so {0, 0, 0xC1,
                // ...} is stored as {0xC1, ...}. _key is an unboxed copy, so the caller's
                // RSAParameters keeps its own array.
                while (_key.Modulus[0] == 0) {
                    byte[] buf = new byte[_key.Modulus.Length - 1];
                    Array.Copy(_key.Modulus, 1, buf, 0, buf.Length);
                    _key.Modulus = buf;
                }

                SetModulus(_key.Modulus, _key.Modulus.Length);
                SetExponent(_key.Exponent, _key.Exponent.Length);
                this.SetAlgorithm(1);
            } else if (key is DSAParameters) {
                DSAParameters _key = (DSAParameters)key;

                this.SetDsaY(_key.Y, _key.Y.Length);
                this.SetDsaP(_key.P, _key.P.Length);
                this.SetDsaG(_key.G, _key.G.Length);
                this.SetDsaQ(_key.Q, _key.Q.Length);

                this.SetAlgorithm(17);
            } else if (key is ElGamalKey) {
                if (ConfigurableBase.UseFipsCompliant) {
                    throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                }
                
                ElGamalKey _key = (ElGamalKey)key;

                this.SetDsaP(_key.M, _key.M.Length);
                this.SetDsaG(_key.B, _key.B.Length);
                this.SetDsaY(_key.H, _key.H.Length);

                this.SetAlgorithm(16);
            } else if (key is EcKey) {
                EcKey _key = (EcKey)key;

                // The curve id is set for Edwards and X25519 keys as for the other curves.
                if (_key.IsEdwards() || _key.IsX25519()) {
                    this.SetCurveId(_key.CurveId);
                    // Edwards and X25519 points are stored from EncodedPublicKey through
                    // CryptoHelper.j, while the other curves use EncodePoint(false).
                    byte[] buf = CryptoHelper.j(_key.EncodedPublicKey);
                    SetEcPoint(buf, buf.Length);

                    this.SetAlgorithm(_key.IsX25519() ? (byte)18 : (byte)22);
                } else {
                    this.SetCurveId(_key.CurveId);
                    byte[] buf = _key.EncodePoint(false);
                    SetEcPoint(buf, buf.Length);

                    this.SetAlgorithm(19);
                }
            } else {
                ByteBuffer2 str = new ByteBuffer2();
                str.O("Unsupport public-key algorithms: ");
                str.j(CryptoHelper.RC(this.GetAlgorithm()));

                throw new PgpException(109, str.a());
            }
        }

        /// <summary>
        /// Writes 8 bytes. For version 4, information.Dk receives the fingerprint length minus 8
        /// (12 for a 20-byte fingerprint) before 8 bytes are written. Versions 2 and 3 use the last
        /// 8 modulus bytes, which are bytes 120 to 127 of a 128-byte modulus.
        /// </summary>
        public void WriteKeyId(ByteBuffer2 os) {
            CheckVersion(GetVersion());

            ByteBuffer2 information = new ByteBuffer2();

            if (GetVersion() == 4) {
                WriteFingerprint(information);
                information.Dk(information.E() - 8);
                os.U(information.O(), 8);
            } else {
                base.y();
                os.U(Modulus.Dn(Modulus.E() - 8), 8);
            }
        }

        /// <summary>
        /// The encoded public key, with ".key" appended, is passed as text from temp.a() to
        /// CryptoHelper.v together with name and password.
        /// </summary>
        public void ExportKey(String name, ByteBuffer2 password) {
            ByteBuffer2 temp = new ByteBuffer2();
            EncodePublicKey(temp);
            temp.j(".key");
            CryptoHelper.v(name, temp.a(), password);
        }

        /// <summary>
        /// ReadPublicKeyParameters throws for unsupported versions or algorithms before
        /// PublicKeyWriter.P writes anything.
        /// </summary>
        public void EncodePublicKey(ByteBuffer2 os) {
            Object QsdJsp = ReadPublicKeyParameters();

            PublicKeyWriter.P(QsdJsp, os);
        }

        /// <summary>
        /// Writes the cached fingerprint unless it is empty or base.v() is true. Version 4 hashes
        /// the byte 153, a 2-byte body length and the body from this.a() using CryptoHelper.L(2).
        /// Versions 2 and 3 hash the modulus and then the exponent using CryptoHelper.L(1). A
        /// CryptographicException is rethrown as a PgpException.
        /// </summary>
        public void WriteFingerprint(ByteBuffer2 os) {
            CheckVersion(GetVersion());

            if ((fingerprint.Length() <= 0) || (base.v())) {
                ByteBuffer2 information = new ByteBuffer2();

                if (GetVersion() == 4) {
                    information.Q((byte)153);
                    Packet.c(information, GetBodyLength(), 2);
                }

                CipherEngine digestUtil = CryptoHelper.L(GetVersion() == 4 ? 2 : 1);

                try {
                    if (GetVersion() == 4) {
                        information.U(this.a(), GetBodyLength());
                    } else {
                        if ((GetVersion() == 2) || (GetVersion() == 3)) {
                            information.U(GetModulus(), GetModulusLength());
                            information.U(GetExponent(), GetExponentLength());
                        }
                    }

                    CryptoHelper.R(digestUtil, information.O(), information.E());
                    CryptoHelper.s(digestUtil, fingerprint);
                } catch (CryptographicException e) {
                    throw new PgpException(e);
                }
            }

            os.U(fingerprint.GetBytes(), fingerprint.Length());
        }

        /// <summary>
        /// ReadPublicKeyParameters, WriteKeyId, WriteFingerprint and both codecs call this first;
        /// any version other than 2, 3 or 4 throws 108.
        /// </summary>
        private void CheckVersion(int version) {
            if (version != 2 && version != 3 && version != 4) {
                ByteBuffer2 str = new ByteBuffer2();
                str.O("Do not support version ");
                str.a(version);
                str.j(" public key or public-subkey packet");

                throw new PgpException(108, str.a());
            }
        }

        /// <summary>
        /// Writes the body in the field order of the algorithm. Expiry days are written for
        /// versions 2 and 3, as decoding reads them.
        /// </summary>
        protected internal override void EncodeContents(ByteBuffer2 os) {
            // The version is checked before any byte is written, so an unsupported version leaves
            // os untouched.
            CheckVersion(this.version);

            Packet.c(os, this.version, 1);
            Packet.U(os, this.creationTime);

            if ((this.version == 2) || (this.version == 3)) {
                Packet.c(os, this.expireDays, 2);
            }

            Packet.c(os, this.Algorithm, 1);

            switch (Algorithm) {
                case 1:
                case 2:
                case 3: {
                    Packet.N(os, Modulus.O(), Modulus.E());
                    Packet.N(os, Exponent.O(), Exponent.E());
                    break;
                }
                case 17: {
                    Packet.N(os, DsaP.O(), DsaP.E());
                    Packet.N(os, DsaQ.O(), DsaQ.E());
                    Packet.N(os, DsaG.O(), DsaG.E());
                    Packet.N(os, DsaY.O(), DsaY.E());
                    break;
                }
                case 16: {
                    Packet.N(os, DsaP.O(), DsaP.E());
                    Packet.N(os, DsaG.O(), DsaG.E());
                    Packet.N(os, DsaY.O(), DsaY.E());
                    break;
                }
                case 18:
                case 19:
                case 22: {
                    // CryptoHelper.RK turns the curve id into bytes, written with Packet.Q before
                    // the point; DecodeContents reads them in this order and maps them back with
                    // CryptoHelper.Rv.
                    byte[] oi = CryptoHelper.RK(this.GetCurveId());
                    Packet.Q(os, oi);

                    Packet.N(os, EcPoint.O(), EcPoint.E());

                    if (Algorithm == 18) {
                        // Only a KdfParameters of exactly 4 bytes is written as it stands.
                        // Otherwise {3, 1, 8, 9} is written, whose first byte 3 counts the three
                        // bytes after it, as DecodeContents expects.
                        if (KdfParameters.E() == 4) {
                            os.U(KdfParameters.O(), 4);
                        } else {
                            byte[] value = new byte[4] { 3, 1, 8, 9 };
                            os.U(value, 4);
                        }
                    }

                    break;
                }
                default: {
                    ByteBuffer2 str = new ByteBuffer2();
                    str.j("Unsupport public-key algorithms: ");
                    str.j(CryptoHelper.RC(Algorithm));

                    throw new PgpException(109, str.a());
                }
            }
        }

        /// <summary>
        /// Mirrors EncodeContents. An algorithm number outside the handled cases is accepted with
        /// no key material read, whereas EncodeContents throws 109 for it.
        /// </summary>
        protected internal override void DecodeContents() {
            this.version = y(1);
            CheckVersion(this.version);

            this.creationTime = this.rO();

            if ((this.version == 2) || (this.version == 3)) {
                this.expireDays = y(2);
            }

            this.Algorithm = (byte)y(1);
            switch (Algorithm) {
                case 1:
                case 2:
                case 3: {
                    Modulus.g();
                    Exponent.g();
                    s(Modulus);
                    s(Exponent);
                    break;
                }
                case 17: {
                    DsaP.g();
                    DsaQ.g();
                    DsaG.g();
                    DsaY.g();

                    s(DsaP);
                    s(DsaQ);
                    s(DsaG);
                    s(DsaY);
                    break;
                }
                case 16: {
                    DsaP.g();
                    DsaG.g();
                    DsaY.g();

                    s(DsaP);
                    s(DsaG);
                    s(DsaY);
                    break;
                }
                case 18:
                case 19:
                case 22: {
                    ByteBuffer2 temp = new ByteBuffer2();
                    this.EcPoint.g();

                    // F reads the curve bytes into temp before s reads the point, and Rv then
                    // turns those bytes into CurveId.
                    F(temp);
                    s(this.EcPoint);
                    this.CurveId = CryptoHelper.Rv(temp.O());

                    if (this.Algorithm == 18) {
                        // The length byte is kept as the first KDF byte, and ds more bytes are
                        // read after it. Only ds = 3 reaches the required total of 4; any other
                        // length throws 145 after the read.
                        int ds = y(1);

                        this.KdfParameters.g();
                        this.KdfParameters.T((char)ds);
                        N(KdfParameters, ds);

                        if (KdfParameters.E() != 4) {
                            throw new PgpException(145, "Invalid KDF parameters.");
                        }
                    }
                    break;
                }
                default: {
                    break;
                }
            }
        }

        /// <summary>
        /// Calls WriteKeyId and WriteFingerprint, so it may compute and cache the fingerprint;
        /// information is cleared between the two uses. The return value of base.ToString() is
        /// dropped and l.a() is returned.
        /// </summary>
        public override String ToString() {
            base.ToString();

            l.j("\r\n\tKeyId: ");
            ByteBuffer2 information = new ByteBuffer2();
            WriteKeyId(information);
            CryptoHelper.M(information.O(), information.E(), l);

            l.j("\r\n\tFingerPrint: ");
            information.g();
            WriteFingerprint(information);
            CryptoHelper.M(information.O(), information.E(), l);

            l.j("\r\n\tVersion: ");
            l.a(GetVersion());

            l.j("\r\n\tCreated Time: ");
            CryptoHelper.j(GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", l);

            if ((GetVersion() == 2) || (GetVersion() == 3)) {
                l.j("\r\n\tExpire Days: ");
                l.a(GetExpireDays());
            }

            l.j("\r\n\tAlgorithm: ");
            l.j(CryptoHelper.RC(this.GetAlgorithm()));

            switch (this.GetAlgorithm()) {
                case 1:
                case 2:
                case 3: {
                    l.j("\r\n\tn: ");
                    CryptoHelper.M(GetModulus(), GetModulusLength(), l);

                    l.j("\r\n\te: ");
                    CryptoHelper.M(GetExponent(), GetExponentLength(), l);
                    break;
                }
                case 17: {
                    l.j("\r\n\tp: ");
                    CryptoHelper.M(GetDsaP(), GetDsaPLength(), l);

                    l.j("\r\n\tq: ");
                    CryptoHelper.M(GetDsaQ(), GetDsaQLength(), l);

                    l.j("\r\n\tg: ");
                    CryptoHelper.M(GetDsaG(), GetDsaGLength(), l);

                    l.j("\r\n\ty: ");
                    CryptoHelper.M(GetDsaY(), GetDsaYLength(), l);

                    break;
                }
                case 16: {
                    l.j("\r\n\tp: ");
                    CryptoHelper.M(GetDsaP(), GetDsaPLength(), l);

                    l.j("\r\n\tg: ");
                    CryptoHelper.M(GetDsaG(), GetDsaGLength(), l);

                    l.j("\r\n\ty: ");
                    CryptoHelper.M(GetDsaY(), GetDsaYLength(), l);
                    break;
                }
                case 18:
                case 19:
                case 22: {
                    l.j("\r\n\tCurve name: ");
                    l.j(CryptoHelper.RG(this.GetCurveId()));

                    l.j("\r\n\tEC point: ");
                    CryptoHelper.M(GetEcPoint(), GetEcPointLength(), l);

                    break;
                }
                default: {
                    l.j("\r\n\tUnsupported public-key algorithm");
                    break;
                }
            }

            return l.a();
        }

        /// <summary>
        /// The base part is copied with i(ph, ...), passing ph's body length when ph.P() is 7 or 5
        /// and -1 otherwise. Every field is then copied, the fingerprint through AppendBuffer and
        /// the other buffers through DW.
        /// </summary>
        public void CopyFrom(PublicKeyPacket ph) {
            if (ph.P() == 7 || ph.P() == 5) {
                i(ph, ph.GetBodyLength());
            } else {
                i(ph, -1);
            }

            this.version = ph.version;
            this.creationTime = ph.creationTime;
            this.expireDays = ph.expireDays;
            this.Algorithm = ph.Algorithm;
            fingerprint.AppendBuffer(ph.fingerprint);
            this.Modulus.DW(ph.Modulus);
            this.Exponent.DW(ph.Exponent);
            this.DsaP.DW(ph.DsaP);
            this.DsaQ.DW(ph.DsaQ);
            this.DsaG.DW(ph.DsaG);
            this.DsaY.DW(ph.DsaY);
            this.CurveId = ph.CurveId;
            this.EcPoint.DW(ph.EcPoint);
            this.KdfParameters.DW(ph.KdfParameters);
        }

        /// <summary>
        /// Copies the same fields as CopyFrom, but copies the base part with w(ph) instead of i.
        /// </summary>
        public virtual void CopyFields(PublicKeyPacket ph) {
            w((Packet)ph);
            
            this.version = ph.version;
            this.creationTime = ph.creationTime;
            this.expireDays = ph.expireDays;
            this.Algorithm = ph.Algorithm;
            fingerprint.AppendBuffer(ph.fingerprint);
            this.Modulus.DW(ph.Modulus);
            this.Exponent.DW(ph.Exponent);
            this.DsaP.DW(ph.DsaP);
            this.DsaQ.DW(ph.DsaQ);
            this.DsaG.DW(ph.DsaG);
            this.DsaY.DW(ph.DsaY);
            this.CurveId = ph.CurveId;
            this.EcPoint.DW(ph.EcPoint);
            this.KdfParameters.DW(ph.KdfParameters);
        }
    };

    /// <summary>
    /// Differs from PublicKeyPacket only by passing 14 to U in its constructor; encoding, decoding
    /// and fingerprint logic are all inherited.
    /// </summary>
    internal sealed class PublicSubkeyPacket : PublicKeyPacket {
        public PublicSubkeyPacket() {
            U(14);
        }
    }
}
