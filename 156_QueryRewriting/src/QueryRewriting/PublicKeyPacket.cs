/*
 * Holds a public key packet's version, creation time, expiration days, algorithm ID and key
 * material. It converts this data between packet bytes, key-parameter objects and fingerprints.
 * Getters call Parse() first, so values are read lazily from the packet, and setters call
 * StartWriting() so that WriteBody regenerates the body. Which TextBuilder2 buffers are used
 * depends on Algorithm: modulus and exponent, prime/subgroup/generator/public value, or a curve
 * index with an EC point and KDF parameters. The fingerprint is cached, and the key ID is cut from
 * it or from the modulus.
 */
using System;
using System.Security.Cryptography;
using System.Text;
namespace QueryRewriting {
    internal class PublicKeyPacket : Packet {
        /// <summary>
        /// ComputeFingerprint reuses this last computed value while it is non-empty and IsWriting()
        /// is false.
        /// </summary>
        private ByteBuffer3 fingerprintCache = new ByteBuffer3();

        private long creationTime;

        /// <summary>
        /// This value is read and written only for versions 2 and 3.
        /// </summary>
        private int expirationDays;

        protected internal int Version;

        protected internal byte Algorithm;

        protected internal TextBuilder2 Modulus = new TextBuilder2();

        protected internal TextBuilder2 Exponent = new TextBuilder2();

        protected internal TextBuilder2 Prime = new TextBuilder2();

        protected internal TextBuilder2 SubgroupOrder = new TextBuilder2();

        protected internal TextBuilder2 Generator = new TextBuilder2();

        protected internal TextBuilder2 PublicValue = new TextBuilder2();

        /// <summary>
        /// Curve number for EC algorithms, or -1 when no curve is set. GetBitLength uses -1 to fall
        /// back to modulus or prime sizing.
        /// </summary>
        protected internal int CurveIndex;

        protected internal TextBuilder2 EcPoint = new TextBuilder2();

        protected internal TextBuilder2 KdfParameters = new TextBuilder2();

        public PublicKeyPacket() {
            SetTag(6);
            Version = 4;
            creationTime = PgpHelpers.GetNowUnixTime();
            Algorithm = 1;
            expirationDays = 0;
            CurveIndex = -1;
        }

        public int GetVersion() {
            Parse();
            int version = Version;
            return version;
        }

        /// <summary>
        /// Does nothing when the version is unchanged. Otherwise it validates the version, calls
        /// SetNewPacket(false) for versions 2 and 3, and marks the packet for rewriting.
        /// </summary>
        public void SetVersion(int version) {
            bool flag = Version == version;
            if (!flag) {
                ValidateVersion(version);
                Version = version;
                flag = Version > 3;
                if (!flag) {
                    SetNewPacket(false);
                }
                StartWriting();
            }
        }

        /// <summary>
        /// Returns the creation time.
        /// </summary>
        public long GetBytes() {
            Parse();
            long time = creationTime;
            return time;
        }

        public int GetLength() {
            Parse();
            int days = expirationDays;
            return days;
        }

        public void SetExpirationDays(int days) {
            bool flag = expirationDays == days;
            if (!flag) {
                expirationDays = days;
                StartWriting();
            }
        }

        /// <summary>
        /// Returns the algorithm ID.
        /// </summary>
        public byte IsReading() {
            Parse();
            byte algorithm = Algorithm;
            return algorithm;
        }

        public void SetAlgorithm(byte algorithm) {
            bool flag = Algorithm == algorithm;
            if (!flag) {
                Algorithm = algorithm;
                StartWriting();
            }
        }

        /// <summary>
        /// Counts whole bytes, so the result is a multiple of eight. Curve keys use the size from
        /// EcKey.F. Other keys use the modulus, or the prime when there is no modulus, minus its
        /// leading zero bytes: a 257-byte modulus with one leading zero gives 256 × 8 = 2048. With
        /// no curve, modulus or prime the result is 0.
        /// </summary>
        public int GetBitLength() {
            Parse();
            int bitLength;
            int index;
            bool flag = CurveIndex == -1;
            if (!flag) {
                bitLength = EcKey.F(CurveIndex) * 8;
            }
            else {
                flag = Modulus.S() > 0 || Prime.S() > 0;
                if (!flag) {
                    bitLength = 0;
                }
                else {
                    TextBuilder2 value = (Modulus.S() > 0 ? Modulus : Prime);
                    index = 0;
                    while (value.Y()[index] == 0) {
                        index++;
                    }
                    bitLength = (value.S() - index) * 8;
                }
            }
            return bitLength;
        }

        /// <summary>
        /// Returns the modulus bytes.
        /// </summary>
        public byte[] GetTag() {
            Parse();
            byte[] value = Modulus.Y();
            return value;
        }

        public int GetModulusLength() {
            Parse();
            int length = Modulus.S();
            return length;
        }

        public void AppendBytes(byte[] value, int length) {
            Modulus.t(value, length);
            StartWriting();
        }

        /// <summary>
        /// Returns the exponent bytes.
        /// </summary>
        public byte[] IsCritical() {
            Parse();
            byte[] value = Exponent.Y();
            return value;
        }

        public int GetExponentLength() {
            Parse();
            int length = Exponent.S();
            return length;
        }

        public void SetExponent(byte[] value, int length) {
            Exponent.t(value, length);
            StartWriting();
        }

        public byte[] GetPrime() {
            Parse();
            byte[] value = Prime.Y();
            return value;
        }

        public int GetPrimeLength() {
            Parse();
            int length = Prime.S();
            return length;
        }

        public void SetPrime(byte[] value, int length) {
            Prime.t(value, length);
            StartWriting();
        }

        public byte[] GetSubgroupOrder() {
            Parse();
            byte[] value = SubgroupOrder.Y();
            return value;
        }

        public int GetSubgroupOrderLength() {
            Parse();
            int length = SubgroupOrder.S();
            return length;
        }

        public void SetSubgroupOrder(byte[] value, int length) {
            SubgroupOrder.t(value, length);
            StartWriting();
        }

        /// <summary>
        /// Returns the generator bytes.
        /// </summary>
        public byte[] ResetState() {
            Parse();
            byte[] value = Generator.Y();
            return value;
        }

        public int GetGeneratorLength() {
            Parse();
            int length = Generator.S();
            return length;
        }

        public void SetGenerator(byte[] value, int length) {
            Generator.t(value, length);
            StartWriting();
        }

        public byte[] GetPublicValue() {
            Parse();
            byte[] value = PublicValue.Y();
            return value;
        }

        public int GetPublicValueLength() {
            Parse();
            int length = PublicValue.S();
            return length;
        }

        public void SetPublicValue(byte[] value, int length) {
            PublicValue.t(value, length);
            StartWriting();
        }

        public int GetCurveId() {
            Parse();
            int curveId = CurveIndex;
            return curveId;
        }

        public void SetCurveId(int curveId) {
            CurveIndex = curveId;
            StartWriting();
        }

        public byte[] GetEcPoint() {
            Parse();
            byte[] value = EcPoint.Y();
            return value;
        }

        public int GetEcPointLength() {
            Parse();
            int length = EcPoint.S();
            return length;
        }

        public void SetEcPoint(byte[] value, int length) {
            EcPoint.t(value, length);
            StartWriting();
        }

        public byte[] GetKdfParameters() {
            Parse();
            byte[] value = KdfParameters.Y();
            return value;
        }

        public int GetKdfParametersLength() {
            Parse();
            int length = KdfParameters.S();
            return length;
        }

        /// <summary>
        /// Returns base.GetLength(). ComputeFingerprint uses this value as the byte count of
        /// base.GetBytes() and as the length it hashes.
        /// </summary>
        public virtual int GetBaseExpirationDays() {
            int length = base.GetLength();
            return length;
        }

        /// <summary>
        /// Returns RSAParameters for algorithms 1–3, DSAParameters for 17, ElGamalKeyParams for 16
        /// and EcKey for the curve algorithms. When CryptoSettings.evv is set, ElGamal, X25519,
        /// X448, Ed25519 and Ed448 are refused with error 109, and every unlisted algorithm is
        /// always refused.
        /// </summary>
        public object GetPublicKeyParameters() {
            ValidateVersion(GetVersion());
            object parameters;
            switch (IsReading()) {
                case 1: 
                case 2: 
                case 3: {
                    RSAParameters rsaParameters = new RSAParameters();
                    rsaParameters.Modulus = GetTag();
                    rsaParameters.Exponent = IsCritical();
                    parameters = rsaParameters;
                    break;
                }
                case 17: {
                    DSAParameters dsaParameters = new DSAParameters();
                    dsaParameters.Y = GetPublicValue();
                    dsaParameters.P = GetPrime();
                    dsaParameters.G = ResetState();
                    dsaParameters.Q = GetSubgroupOrder();
                    parameters = dsaParameters;
                    break;
                }
                case 16: {
                    bool flag = CryptoSettings.evv;
                    if (flag) {
                        throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                    }
                    ElGamalKeyParams elGamalParameters = new ElGamalKeyParams();
                    elGamalParameters.b = GetPrime();
                    elGamalParameters.v = ResetState();
                    elGamalParameters.W = GetPublicValue();
                    parameters = elGamalParameters;
                    break;
                }
                case 18: 
                case 19: 
                case 22: {
                    // The curve comes from the parsed OID. When ecKey.yU() holds, the point's
                    // prefix is stripped before it goes into Q; otherwise the point is passed to
                    // ecKey.I.
                    EcKey ecKey = new EcKey();
                    ecKey.fzs = GetCurveId();
                    bool flag = ecKey.yU();
                    if (flag) {
                        ecKey.Q = PgpHelpers.StripEdDsaPrefix(GetEcPoint());
                    }
                    else {
                        ecKey.I(GetEcPoint());
                    }
                    parameters = ecKey;
                    break;
                }
                case 25: {
                    bool flag = CryptoSettings.evv;
                    if (flag) {
                        throw new PgpException(109, "X25519 is not a FIPS compliant algorithm.");
                    }
                    // The curve numbers 5, 6, 3 and 4 used here match those ParseBody assigns for
                    // algorithms 25–28, and the stored point is used unchanged.
                    EcKey ecKey = new EcKey();
                    ecKey.fzs = 5;
                    ecKey.Q = GetEcPoint();
                    parameters = ecKey;
                    break;
                }
                case 26: {
                    bool flag = CryptoSettings.evv;
                    if (flag) {
                        throw new PgpException(109, "X448 is not a FIPS compliant algorithm.");
                    }
                    EcKey ecKey = new EcKey();
                    ecKey.fzs = 6;
                    ecKey.Q = GetEcPoint();
                    parameters = ecKey;
                    break;
                }
                case 27: {
                    bool flag = CryptoSettings.evv;
                    if (flag) {
                        throw new PgpException(109, "Ed25519 is not a FIPS compliant algorithm.");
                    }
                    EcKey ecKey = new EcKey();
                    ecKey.fzs = 3;
                    ecKey.Q = GetEcPoint();
                    parameters = ecKey;
                    break;
                }
                case 28: {
                    bool flag = CryptoSettings.evv;
                    if (flag) {
                        throw new PgpException(109, "Ed448 is not a FIPS compliant algorithm.");
                    }
                    EcKey ecKey = new EcKey();
                    ecKey.fzs = 4;
                    ecKey.Q = GetEcPoint();
                    parameters = ecKey;
                    break;
                }
                default: {
                    TextBuilder2 message = new TextBuilder2();
                    message.V("Unsupport public-key algorithms: ");
                    message.R(PgpHelpers.GetPublicKeyName(IsReading()));
                    throw new PgpException(109, message.b());
                }
            }
            return parameters;
        }

        /// <summary>
        /// Casts parameters to the type that matches algorithm, so a mismatched object throws
        /// InvalidCastException. Only algorithm 1 takes the RSA path; 2 and 3 reach the
        /// unsupported-algorithm error.
        /// </summary>
        public virtual void SetPublicKeyParameters(int algorithm, object parameters) {
            SetAlgorithm((byte)algorithm);
            bool flag = algorithm != 1;
            if (!flag) {
                RSAParameters rsaParameters = (RSAParameters)parameters;
                // Leading zero bytes are dropped one at a time: a modulus {0x00, 0x00, 0xC5, …} is
                // stored as {0xC5, …}.
                flag = rsaParameters.Modulus[0] != 0;
                while (!flag) {
                    byte[] trimmed = new byte[rsaParameters.Modulus.Length - 1];
                    DictionaryHelper.D(rsaParameters.Modulus, 1, trimmed, 0, trimmed.Length);
                    rsaParameters.Modulus = trimmed;
                    flag = rsaParameters.Modulus[0] != 0;
                }
                AppendBytes(rsaParameters.Modulus, rsaParameters.Modulus.Length);
                SetExponent(rsaParameters.Exponent, rsaParameters.Exponent.Length);
            }
            else {
                flag = algorithm != 17;
                if (!flag) {
                    DSAParameters dsaParameters = (DSAParameters)parameters;
                    SetPublicValue(dsaParameters.Y, dsaParameters.Y.Length);
                    SetPrime(dsaParameters.P, dsaParameters.P.Length);
                    SetGenerator(dsaParameters.G, dsaParameters.G.Length);
                    SetSubgroupOrder(dsaParameters.Q, dsaParameters.Q.Length);
                }
                else {
                    flag = algorithm != 16;
                    if (!flag) {
                        flag = CryptoSettings.evv;
                        if (flag) {
                            throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                        }
                        ElGamalKeyParams elGamalParameters = (ElGamalKeyParams)parameters;
                        SetPrime(elGamalParameters.b, elGamalParameters.b.Length);
                        SetGenerator(elGamalParameters.v, elGamalParameters.v.Length);
                        SetPublicValue(elGamalParameters.W, elGamalParameters.W.Length);
                    }
                    else {
                        flag = algorithm == 22 || algorithm == 18 || algorithm == 19;
                        if (!flag) {
                            flag = algorithm == 25 || algorithm == 26 || algorithm == 27 || algorithm == 28;
                            if (!flag) {
                                TextBuilder2 message = new TextBuilder2();
                                message.V("Unsupport public-key algorithms: ");
                                message.R(PgpHelpers.GetPublicKeyName(IsReading()));
                                throw new PgpException(109, message.b());
                            }
                            // Algorithms 25–28 store the curve number and the point exactly as the
                            // EcKey holds them.
                            EcKey curveKey = (EcKey)parameters;
                            SetCurveId(curveKey.fzs);
                            SetEcPoint(curveKey.Q, curveKey.Q.Length);
                        }
                        else {
                            EcKey ecKey = (EcKey)parameters;
                            flag = ecKey.yR() || ecKey.m();
                            if (!flag) {
                                SetCurveId(ecKey.fzs);
                                // Weierstrass curves store the point from D(false); EdDSA-style
                                // curves, chosen by yR or m, set the curve too and keep the
                                // prefixed point.
                                byte[] point = ecKey.D(false);
                                SetEcPoint(point, point.Length);
                            }
                            else {
                                SetCurveId(ecKey.fzs);
                                byte[] prefixedPoint = PgpHelpers.AddEdDsaPrefix(ecKey.Q);
                                SetEcPoint(prefixedPoint, prefixedPoint.Length);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Version 6 takes the first eight fingerprint bytes. Version 4 trims the fingerprint with
        /// RL(length − 8) before copying eight bytes. Versions 2 and 3 copy eight bytes from the
        /// modulus at Rc(length − 8). Any other version throws error 108 before anything is
        /// written.
        /// </summary>
        public void WriteKeyId(TextBuilder2 output) {
            ValidateVersion(GetVersion());
            TextBuilder2 fingerprint = new TextBuilder2();
            bool flag = GetVersion() == 6;
            if (!flag) {
                bool flag2 = GetVersion() == 4;
                if (!flag2) {
                    Parse();
                    output.R(Modulus.Rc(Modulus.S() - 8), 8);
                    return;
                }
                WriteFingerprint(fingerprint);
                fingerprint.RL(fingerprint.S() - 8);
                output.R(fingerprint.Y(), 8);
            }
            else {
                WriteFingerprint(fingerprint);
                output.R(fingerprint.Y(), 8);
            }
        }

        /// <summary>
        /// The file name is the encoded public key plus ".key", joined to directory into path.
        /// </summary>
        public void ExportKeyFile(string directory, TextBuilder2 path) {
            TextBuilder2 fileName = new TextBuilder2();
            WritePublicKey(fileName);
            fileName.R(".key");
            PgpHelpers.JoinPath(directory, fileName.b(), path);
        }

        /// <summary>
        /// Goes through GetPublicKeyParameters, so the same algorithm and FIPS checks apply here.
        /// </summary>
        public void WritePublicKey(TextBuilder2 output) {
            object parameters = GetPublicKeyParameters();
            PublicKeyEncoder.t(parameters, output);
        }

        public void WriteFingerprint(TextBuilder2 output) {
            output.U(ComputeFingerprint());
        }

        /// <summary>
        /// Versions 4 and 6 hash a leading byte, the body length (two bytes for version 4, four for
        /// version 6) and the body from base.GetBytes(). Versions 2 and 3 hash only the modulus
        /// bytes followed by the exponent bytes. Each version passes its own hash ID (8, 2 or 1).
        /// The result is kept in fingerprintCache, and CryptographicException is rethrown as
        /// PgpException.
        /// </summary>
        public byte[] ComputeFingerprint() {
            ValidateVersion(GetVersion());
            bool flag = fingerprintCache.J() <= 0 || IsWriting();
            if (flag) {
                TextBuilder2 data = new TextBuilder2();
                int hashAlgorithm;
                bool flag2 = GetVersion() == 6;
                if (!flag2) {
                    bool flag3 = GetVersion() == 4;
                    if (!flag3) {
                        hashAlgorithm = 1;
                    }
                    else {
                        data.N((byte)153);
                        Packet.WriteUInt(data, GetBaseExpirationDays(), 2);
                        hashAlgorithm = 2;
                    }
                }
                else {
                    data.N((byte)155);
                    Packet.WriteUInt(data, GetBaseExpirationDays(), 4);
                    hashAlgorithm = 8;
                }
                CryptoEngine hash = PgpHelpers.CreateHashAlgorithm(hashAlgorithm);
                try {
                    flag2 = GetVersion() == 4 || GetVersion() == 6;
                    if (flag2) {
                        data.R(base.GetBytes(), GetBaseExpirationDays());
                    }
                    else {
                        flag2 = GetVersion() == 2 || GetVersion() == 3;
                        if (flag2) {
                            data.R(GetTag(), GetModulusLength());
                            data.R(IsCritical(), GetExponentLength());
                        }
                    }
                    PgpHelpers.FinishCipher(hash, data.Y(), data.S());
                    PgpHelpers.CopyOutputStream(hash, fingerprintCache);
                } catch (CryptographicException ex) {
                    throw new PgpException(ex);
                }
            }
            byte[] fingerprint = fingerprintCache.c();
            return fingerprint;
        }

        /// <summary>
        /// Any version other than 2, 3, 4 or 6, including 5, throws error 108.
        /// </summary>
        private void ValidateVersion(int version) {
            bool flag = version == 2 || version == 3 || version == 4 || version == 6;
            if (!flag) {
                TextBuilder2 message = new TextBuilder2();
                message.V("Do not support version ");
                message.J(version);
                message.R(" public key or public-subkey packet");
                throw new PgpException(108, message.b());
            }
        }

        /// <summary>
        /// Builds the key material in a separate buffer so that version 6 can prefix it with a
        /// four-byte length. ParseBody reads that length back to skip algorithms it does not know.
        /// </summary>
        protected internal override void WriteBody(TextBuilder2 output) {
            ValidateVersion(Version);
            Packet.WriteUInt(output, Version, 1);
            Packet.WriteTimestamp(output, creationTime);
            bool flag = Version == 2 || Version == 3;
            if (flag) {
                Packet.WriteUInt(output, expirationDays, 2);
            }
            Packet.WriteUInt(output, (int)Algorithm, 1);
            TextBuilder2 body = new TextBuilder2();
            // The field order must match ParseBody. Algorithm 17 writes p, q, g, y and algorithm
            // 16 writes p, g, y. Algorithms 18, 19 and 22 write the length-prefixed curve OID and
            // then the point as an MPI, while 25–28 write the bare point.
            switch (Algorithm) {
                case 1: 
                case 2: 
                case 3: {
                    Packet.WriteMpiValue(body, Modulus.Y(), Modulus.S());
                    Packet.WriteMpiValue(body, Exponent.Y(), Exponent.S());
                    break;
                }
                case 17: {
                    Packet.WriteMpiValue(body, Prime.Y(), Prime.S());
                    Packet.WriteMpiValue(body, SubgroupOrder.Y(), SubgroupOrder.S());
                    Packet.WriteMpiValue(body, Generator.Y(), Generator.S());
                    Packet.WriteMpiValue(body, PublicValue.Y(), PublicValue.S());
                    break;
                }
                case 16: {
                    Packet.WriteMpiValue(body, Prime.Y(), Prime.S());
                    Packet.WriteMpiValue(body, Generator.Y(), Generator.S());
                    Packet.WriteMpiValue(body, PublicValue.Y(), PublicValue.S());
                    break;
                }
                case 18: 
                case 19: 
                case 22: {
                    byte[] curveOid = PgpHelpers.GetCurveOid(GetCurveId());
                    Packet.WriteLengthPrefixed(body, curveOid);
                    Packet.WriteMpiValue(body, EcPoint.Y(), EcPoint.S());
                    flag = Algorithm == 18;
                    if (flag) {
                        // Algorithm 18 always writes exactly four KDF bytes. If the stored value
                        // is not four bytes, a fixed default is written instead and also saved in
                        // KdfParameters, so later writes reuse it.
                        flag = KdfParameters.S() == 4;
                        if (!flag) {
                            byte[] defaultKdf = new byte[4];
                            defaultKdf[0] = 3;
                            defaultKdf[1] = 1;
                            defaultKdf[2] = 8;
                            defaultKdf[3] = 9;
                            KdfParameters.S(defaultKdf);
                            body.R(defaultKdf, 4);
                        }
                        else {
                            body.R(KdfParameters.Y(), 4);
                        }
                    }
                    break;
                }
                case 25: 
                case 26: 
                case 27: 
                case 28: {
                    body.R(EcPoint.Y(), EcPoint.S());
                    break;
                }
                default: {
                    TextBuilder2 message = new TextBuilder2();
                    message.R("Unsupport public-key algorithms: ");
                    message.R(PgpHelpers.GetPublicKeyName(Algorithm));
                    throw new PgpException(109, message.b());
                }
            }
            flag = Version == 6;
            if (flag) {
                Packet.WriteUInt(output, body.S(), 4);
            }
            output.R(body.Y(), body.S());
        }

        /// <summary>
        /// Reads fields in the same order WriteBody writes them. The expiration is read only for
        /// versions 2 and 3, and the four-byte material length only for version 6.
        /// </summary>
        protected internal override void ParseBody() {
            Version = ReadUInt(1);
            ValidateVersion(Version);
            creationTime = ReadTimestamp();
            bool flag = Version == 2 || Version == 3;
            if (flag) {
                expirationDays = ReadUInt(2);
            }
            Algorithm = (byte)ReadUInt(1);
            int bodyLength = 0;
            flag = Version == 6;
            if (flag) {
                bodyLength = ReadUInt(4);
            }
            switch (Algorithm) {
                case 1: 
                case 2: 
                case 3: {
                    Modulus.c();
                    Exponent.c();
                    ReadMpi(Modulus);
                    ReadMpi(Exponent);
                    break;
                }
                case 17: {
                    Prime.c();
                    SubgroupOrder.c();
                    Generator.c();
                    PublicValue.c();
                    ReadMpi(Prime);
                    ReadMpi(SubgroupOrder);
                    ReadMpi(Generator);
                    ReadMpi(PublicValue);
                    break;
                }
                case 16: {
                    Prime.c();
                    Generator.c();
                    PublicValue.c();
                    ReadMpi(Prime);
                    ReadMpi(Generator);
                    ReadMpi(PublicValue);
                    break;
                }
                case 18: 
                case 19: 
                case 22: {
                    TextBuilder2 curveOid = new TextBuilder2();
                    EcPoint.c();
                    ReadLengthPrefixed(curveOid);
                    ReadMpi(EcPoint);
                    CurveIndex = PgpHelpers.GetCurveIdFromOid(curveOid.Y());
                    flag = Algorithm == 18;
                    if (flag) {
                        // The length byte is kept as the first stored byte, so a length of 3
                        // followed by three bytes makes the required four. WriteBody's default
                        // also starts with 3 and is written with no separate length, and any other
                        // total throws error 145.
                        int kdfLength = ReadUInt(1);
                        KdfParameters.c();
                        KdfParameters.t((char)kdfLength);
                        ReadFixedBytes(KdfParameters, kdfLength);
                        flag = KdfParameters.S() == 4;
                        if (!flag) {
                            throw new PgpException(145, "Invalid KDF parameters.");
                        }
                    }
                    break;
                }
                // Algorithms 25–28 carry fixed-size raw points of 32, 56, 32 and 57 bytes, and
                // their curve number is set directly rather than taken from an OID.
                case 25: {
                    EcPoint.c();
                    ReadFixedBytes(EcPoint, 32);
                    CurveIndex = 5;
                    break;
                }
                case 26: {
                    EcPoint.c();
                    ReadFixedBytes(EcPoint, 56);
                    CurveIndex = 6;
                    break;
                }
                case 27: {
                    EcPoint.c();
                    ReadFixedBytes(EcPoint, 32);
                    CurveIndex = 3;
                    break;
                }
                case 28: {
                    EcPoint.c();
                    ReadFixedBytes(EcPoint, 57);
                    CurveIndex = 4;
                    break;
                }
                // For an unknown algorithm only version 6 can skip the material, using its length
                // field; other versions leave those bytes unread.
                default: {
                    flag = Version == 6;
                    if (flag) {
                        TextBuilder2 skipped = new TextBuilder2();
                        ReadFixedBytes(skipped, bodyLength);
                    }
                    break;
                }
            }
        }

        public override string ToString() {
            // When base.IsReading() holds, only a fixed string is returned. Otherwise, building
            // the key ID and fingerprint throws for unsupported versions.
            bool flag = base.IsReading();
            string description;
            if (!flag) {
                base.ToString();
                descriptionBuffer.R("\r\n\tKeyId: ");
                TextBuilder2 value = new TextBuilder2();
                WriteKeyId(value);
                PgpHelpers.AppendEncodedBytes(value.Y(), value.S(), descriptionBuffer);
                descriptionBuffer.R("\r\n\tFingerPrint: ");
                value.c();
                WriteFingerprint(value);
                PgpHelpers.AppendEncodedBytes(value.Y(), value.S(), descriptionBuffer);
                descriptionBuffer.R("\r\n\tVersion: ");
                descriptionBuffer.J(GetVersion());
                descriptionBuffer.R("\r\n\tCreated Time: ");
                PgpHelpers.AppendFormattedDate(GetBytes(), "dd-MMM-yyyy HH:mm:ss", descriptionBuffer);
                flag = GetVersion() == 2 || GetVersion() == 3;
                if (flag) {
                    descriptionBuffer.R("\r\n\tExpire Days: ");
                    descriptionBuffer.J(GetLength());
                }
                descriptionBuffer.R("\r\n\tAlgorithm: ");
                descriptionBuffer.R(PgpHelpers.GetPublicKeyName(IsReading()));
                switch (IsReading()) {
                    case 1: 
                    case 2: 
                    case 3: {
                        descriptionBuffer.R("\r\n\tn: ");
                        PgpHelpers.AppendEncodedBytes(GetTag(), GetModulusLength(), descriptionBuffer);
                        descriptionBuffer.R("\r\n\te: ");
                        PgpHelpers.AppendEncodedBytes(IsCritical(), GetExponentLength(), descriptionBuffer);
                        break;
                    }
                    case 17: {
                        descriptionBuffer.R("\r\n\tp: ");
                        PgpHelpers.AppendEncodedBytes(GetPrime(), GetPrimeLength(), descriptionBuffer);
                        descriptionBuffer.R("\r\n\tq: ");
                        PgpHelpers.AppendEncodedBytes(GetSubgroupOrder(), GetSubgroupOrderLength(), descriptionBuffer);
                        descriptionBuffer.R("\r\n\tg: ");
                        PgpHelpers.AppendEncodedBytes(ResetState(), GetGeneratorLength(), descriptionBuffer);
                        descriptionBuffer.R("\r\n\ty: ");
                        PgpHelpers.AppendEncodedBytes(GetPublicValue(), GetPublicValueLength(), descriptionBuffer);
                        break;
                    }
                    case 16: {
                        descriptionBuffer.R("\r\n\tp: ");
                        PgpHelpers.AppendEncodedBytes(GetPrime(), GetPrimeLength(), descriptionBuffer);
                        descriptionBuffer.R("\r\n\tg: ");
                        PgpHelpers.AppendEncodedBytes(ResetState(), GetGeneratorLength(), descriptionBuffer);
                        descriptionBuffer.R("\r\n\ty: ");
                        PgpHelpers.AppendEncodedBytes(GetPublicValue(), GetPublicValueLength(), descriptionBuffer);
                        break;
                    }
                    case 18: 
                    case 19: 
                    case 22: 
                    case 25: 
                    case 26: 
                    case 27: 
                    case 28: {
                        descriptionBuffer.R("\r\n\tCurve name: ");
                        descriptionBuffer.R(PgpHelpers.GetCurveName(GetCurveId()));
                        descriptionBuffer.R("\r\n\tEC key: ");
                        PgpHelpers.AppendEncodedBytes(GetEcPoint(), GetEcPointLength(), descriptionBuffer);
                        break;
                    }
                    default: {
                        descriptionBuffer.R("\r\n\tUnsupported public-key algorithm");
                        break;
                    }
                }
                description = descriptionBuffer.b();
            }
            else {
                description = "Dirty public key packet.";
            }
            return description;
        }

        /// <summary>
        /// Copies all state from source, including the cached fingerprint. For sources with tag 5
        /// or 7, CopyStateFrom receives source.GetBaseExpirationDays(); for any other tag it
        /// receives -1.
        /// </summary>
        public void CopyFrom(PublicKeyPacket source) {
            bool flag = ((Packet)source).GetTag() == 7 || ((Packet)source).GetTag() == 5;
            if (!flag) {
                CopyStateFrom(source, -1);
            }
            else {
                CopyStateFrom(source, source.GetBaseExpirationDays());
            }
            Version = source.Version;
            creationTime = source.creationTime;
            expirationDays = source.expirationDays;
            Algorithm = source.Algorithm;
            fingerprintCache.t(source.fingerprintCache);
            Modulus.ym(source.Modulus);
            Exponent.ym(source.Exponent);
            Prime.ym(source.Prime);
            SubgroupOrder.ym(source.SubgroupOrder);
            Generator.ym(source.Generator);
            PublicValue.ym(source.PublicValue);
            CurveIndex = source.CurveIndex;
            EcPoint.ym(source.EcPoint);
            KdfParameters.ym(source.KdfParameters);
        }

        public virtual void CopyKeyFrom(PublicKeyPacket source) {
            // The cast selects the CopyFrom(Packet) overload instead of CopyFrom(PublicKeyPacket),
            // so the tag-based choice above is not made here. The key fields are copied directly
            // afterwards.
            CopyFrom((Packet)source);
            Version = source.Version;
            creationTime = source.creationTime;
            expirationDays = source.expirationDays;
            Algorithm = source.Algorithm;
            fingerprintCache.t(source.fingerprintCache);
            Modulus.ym(source.Modulus);
            Exponent.ym(source.Exponent);
            Prime.ym(source.Prime);
            SubgroupOrder.ym(source.SubgroupOrder);
            Generator.ym(source.Generator);
            PublicValue.ym(source.PublicValue);
            CurveIndex = source.CurveIndex;
            EcPoint.ym(source.EcPoint);
            KdfParameters.ym(source.KdfParameters);
        }
    }
}
