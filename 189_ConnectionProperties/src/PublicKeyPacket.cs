/*
 * Holds a public-key packet: version, creation time, expire days for versions 2 and 3, a one-byte
 * algorithm id, and the key values that id needs. Those values are modulus and exponent, group
 * values, or a curve id, EC point and KDF bytes. ReadBody and WriteBody move these fields to and
 * from the packet body in the same order for each id. GetPublicKeyMaterial and
 * SetPublicKeyMaterial convert them to and from RSAParameters, DSAParameters, ElGamalKey or
 * EcKeyPair. ComputeFingerprint hashes the key data and caches it in fingerprint, which WriteKeyId
 * and ToString build on. Only versions 2, 3 and 4 pass CheckVersion.
 */
using System;
using System.Security.Cryptography;

namespace ConnectionProperties
{
    /// <summary>
    /// Values for all algorithm ids sit side by side. ReadBody, the setters and
    /// SetPublicKeyMaterial never clear the values that belong to other ids.
    /// </summary>
    internal class PublicKeyPacket : OpenPgpPacket
    {
        int version;
        long creationTime;
        /// <summary>
        /// Only read or written for versions 2 and 3.
        /// </summary>
        int expireDays;
        protected internal byte algorithm;
        /// <summary>
        /// Starts at -1. SetCurveId, SetPublicKeyMaterial with an EcKeyPair, or ReadBody (from the
        /// curve bytes via CryptoUtil.Nk) set it.
        /// </summary>
        protected internal int curveId;

        /// <summary>
        /// Cache for ComputeFingerprint; reused while it is non-empty and w() is false.
        /// </summary>
        FileContent fingerprint = new FileContent();
        protected internal TextBuilder modulus = new TextBuilder();
        protected internal TextBuilder publicExponent = new TextBuilder();
        protected internal TextBuilder prime = new TextBuilder();
        protected internal TextBuilder subgroupOrder = new TextBuilder();
        protected internal TextBuilder generator = new TextBuilder();
        protected internal TextBuilder publicValue = new TextBuilder();
        protected internal TextBuilder ecPoint = new TextBuilder();
        /// <summary>
        /// Only ReadBody for id 18 or the copy methods fill this. It holds a length byte followed
        /// by the parameter bytes, 4 bytes in total.
        /// </summary>
        protected internal TextBuilder kdfParameters = new TextBuilder();

        public PublicKeyPacket()
        {
            this.V(6);
            this.version = 4;
            // New packets default to version 4, the creation time from CryptoUtil.z(), algorithm
            // 1, zero expire days and curve id -1.
            this.creationTime = CryptoUtil.z();
            this.algorithm = 1;
            this.expireDays = 0;
            this.curveId = -1;
        }

        public int GetVersion()
        {
            // Every getter in this class calls j() before reading its field.
            this.j();
            int result = this.version;
            return result;
        }

        public long GetCreationTime()
        {
            this.j();
            long result = creationTime;
            return result;
        }

        public int GetExpireDays()
        {
            this.j();
            int result = this.expireDays;
            return result;
        }

        public byte GetAlgorithm()
        {
            this.j();
            byte result = this.algorithm;
            return result;
        }

        public void SetAlgorithm(byte value)
        {
            // Calls m() only when the id changes. The value setters below, and SetCurveId, call
            // m() every time.
            bool same = algorithm == value;
            if (!same)
            {
                this.algorithm = value;
                this.m();
            }
        }

        public byte[] GetModulus()
        {
            this.j();
            byte[] result = this.modulus.m();
            return result;
        }

        public int GetModulusLength()
        {
            this.j();
            int result = this.modulus.H();
            return result;
        }

        public void SetModulus(byte[] value, int length)
        {
            this.modulus.N(value, length);
            this.m();
        }

        public byte[] GetPublicExponent()
        {
            this.j();
            byte[] result = this.publicExponent.m();
            return result;
        }

        public int GetPublicExponentLength()
        {
            this.j();
            int result = this.publicExponent.H();
            return result;
        }

        public void SetPublicExponent(byte[] value, int length)
        {
            this.publicExponent.N(value, length);
            this.m();
        }

        public byte[] GetPrime()
        {
            this.j();
            byte[] result = this.prime.m();
            return result;
        }

        public int GetPrimeLength()
        {
            this.j();
            int result = this.prime.H();
            return result;
        }

        public void SetPrime(byte[] value, int length)
        {
            this.prime.N(value, length);
            this.m();
        }

        public byte[] GetSubgroupOrder()
        {
            this.j();
            byte[] result = this.subgroupOrder.m();
            return result;
        }

        public int GetSubgroupOrderLength()
        {
            this.j();
            int result = this.subgroupOrder.H();
            return result;
        }

        public void SetSubgroupOrder(byte[] value, int length)
        {
            this.subgroupOrder.N(value, length);
            this.m();
        }

        public byte[] GetGenerator()
        {
            this.j();
            byte[] result = this.generator.m();
            return result;
        }

        public int GetGeneratorLength()
        {
            this.j();
            int result = this.generator.H();
            return result;
        }

        public void SetGenerator(byte[] value, int length)
        {
            this.generator.N(value, length);
            this.m();
        }

        public byte[] GetPublicValue()
        {
            this.j();
            byte[] result = this.publicValue.m();
            return result;
        }

        public int GetPublicValueLength()
        {
            this.j();
            int result = this.publicValue.H();
            return result;
        }

        public void SetPublicValue(byte[] value, int length)
        {
            this.publicValue.N(value, length);
            this.m();
        }

        public int GetCurveId()
        {
            this.j();
            int result = this.curveId;
            return result;
        }

        public void SetCurveId(int value)
        {
            this.curveId = value;
            this.m();
        }

        public byte[] GetEcPoint()
        {
            this.j();
            byte[] result = this.ecPoint.m();
            return result;
        }

        public int GetEcPointLength()
        {
            this.j();
            int result = this.ecPoint.H();
            return result;
        }

        public void SetEcPoint(byte[] value, int length)
        {
            this.ecPoint.N(value, length);
            this.m();
        }

        public byte[] GetKdfParameters()
        {
            this.j();
            byte[] result = this.kdfParameters.m();
            return result;
        }

        public int GetKdfParametersLength()
        {
            this.j();
            int result = this.kdfParameters.H();
            return result;
        }

        /// <summary>
        /// Gets the body length of this OpenPGP public-key packet.
        /// </summary>
        /// <returns>body length</returns>
        public virtual int GetKeyBodyLength()
        {
            // Virtual, so ComputeFingerprint and CopyFrom use whatever length a subclass reports.
            int result = this.e();
            return result;
        }

        /// <summary>
        /// Gets the public key object from this OpenPGP public-key packet.
        /// </summary>
        /// <returns>
        /// it may be <c>RSAParameters</c>, <c>DSAParameters</c>, <c>ElGamalKey</c> or <c>EcKeyPair</c>.
        /// </returns>
        public object GetPublicKeyMaterial()
        {
            // Unsupported versions throw 108 before any conversion.
            this.CheckVersion(this.GetVersion());
            ElGamalKey elGamalKey;
            EcKeyPair ecKey;
            TextBuilder message;
            object result;
            bool flag;

            switch (this.GetAlgorithm())
            {
                // Ids 1, 2 and 3 all give RSAParameters with only Modulus and Exponent set.
                case 1:
                case 2:
                case 3:
                    result = new System.Security.Cryptography.RSAParameters()
                    {
                        Modulus = this.GetModulus(),
                        Exponent = this.GetPublicExponent()
                    };
                    break;
                case 17:
                    result = new System.Security.Cryptography.DSAParameters()
                    {
                        Y = this.GetPublicValue(),
                        P = this.GetPrime(),
                        G = this.GetGenerator(),
                        Q = this.GetSubgroupOrder()
                    };
                    break;
                case 16:
                    // Only EmptyBytes.dxl is tested here; the session packet also checks
                    // CryptoUtil.e().
                    flag = !EmptyBytes.dxl;
                    if (!flag)
                    {
                        throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
                    }
                    elGamalKey = new ElGamalKey();
                    elGamalKey.V = this.GetPrime();
                    elGamalKey.e = this.GetGenerator();
                    elGamalKey.Q = this.GetPublicValue();
                    result = elGamalKey;
                    break;
                case 18:
                case 19:
                case 22:
                    ecKey = new EcKeyPair();
                    // The curve id is set before ee() is tested. ee() decides whether the point
                    // goes through CryptoUtil.Ue into eyg or is passed to N(point).
                    ecKey.Y = this.GetCurveId();
                    flag = !ecKey.ee();
                    if (!flag)
                    {
                        ecKey.eyg = CryptoUtil.Ue(this.GetEcPoint());
                    }
                    else
                    {
                        ecKey.N(this.GetEcPoint());
                    }
                    result = ecKey;
                    break;
                default:
                    message = new TextBuilder();
                    message.B("Unsupport public-key algorithms: ");
                    message.G(CryptoUtil.Nf(this.GetAlgorithm()));
                    // Unknown ids throw 109 with the algorithm name from CryptoUtil.Nf.
                    throw new EdiException(109, message.w());
            }
            return result;
        }

        /// <summary>
        /// Sets the public-key material of this OpenPGP public-key packet.
        /// </summary>
        /// <param name="key">
        /// <c>RSAParameters</c>, <c>DSAParameters</c>, <c>ElGamalKey</c> or <c>EcKeyPair</c>.
        /// </param>
        public virtual void SetPublicKeyMaterial(object key)
        {
            byte[] trimmed;
            System.Security.Cryptography.RSAParameters rsaKey;
            System.Security.Cryptography.DSAParameters dsaKey;
            ElGamalKey elGamalKey;
            EcKeyPair ecKey;
            byte[] point;
            TextBuilder message;
            if (key is System.Security.Cryptography.RSAParameters)
            {
                // RSAParameters is a struct, so rsaKey is a copy. Trimming replaces its Modulus
                // with new arrays and leaves the caller's arrays as they were.
                rsaKey = (System.Security.Cryptography.RSAParameters)key;
                // Leading zero bytes are stripped one at a time; for example, {0, 0, 0xC5, ...}
                // loses two bytes. An empty or all-zero modulus ends with Modulus[0] read on an
                // empty array, which throws IndexOutOfRangeException.
                while (rsaKey.Modulus[0] == 0)
                {
                    trimmed = new byte[rsaKey.Modulus.Length - 1];
                    CollectionUtil.D(rsaKey.Modulus, 1, trimmed, 0, trimmed.Length);
                    rsaKey.Modulus = trimmed;
                }

                this.SetModulus(rsaKey.Modulus, rsaKey.Modulus.Length);
                this.SetPublicExponent(rsaKey.Exponent, rsaKey.Exponent.Length);
                // The id becomes 1 even if the packet held 2 or 3, and it is set only after the
                // values are stored.
                this.SetAlgorithm(1);
                return;
            }
            if (key is System.Security.Cryptography.DSAParameters)
            {
                dsaKey = (System.Security.Cryptography.DSAParameters)key;
                this.SetPublicValue(dsaKey.Y, dsaKey.Y.Length);
                this.SetPrime(dsaKey.P, dsaKey.P.Length);
                this.SetGenerator(dsaKey.G, dsaKey.G.Length);
                this.SetSubgroupOrder(dsaKey.Q, dsaKey.Q.Length);
                // Id 17 is set after the four values. Modulus or exponent bytes from an earlier
                // RSA key stay in their fields.
                this.SetAlgorithm(17);
                return;
            }
            if (key is ElGamalKey)
            {
                bool notFips = !EmptyBytes.dxl;
                if (!notFips)
                {
                    throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
                }

                elGamalKey = (ElGamalKey)key;
                this.SetPrime(elGamalKey.V, elGamalKey.V.Length);
                this.SetGenerator(elGamalKey.e, elGamalKey.e.Length);
                this.SetPublicValue(elGamalKey.Q, elGamalKey.Q.Length);
                this.SetAlgorithm(16);
                return;
            }
            if (key is EcKeyPair)
            {
                ecKey = (EcKeyPair)key;
                // The curve id is stored for every curve. For one curve kind the point goes through
                // CryptoUtil.UN; otherwise the point is written in the format given by k(false).
                bool flag = !ecKey.eV() && !ecKey.N();
                if (!flag)
                {
                    this.SetCurveId(ecKey.Y);
                    point = CryptoUtil.UN(ecKey.eyg);
                    this.SetEcPoint(point, point.Length);
                    // Within this branch, N() also picks the id: 18 when true, 22 otherwise. The
                    // other branch always uses 19.
                    this.SetAlgorithm(ecKey.N() ? (byte)18 : (byte)22);
                }
                else
                {
                    this.SetCurveId(ecKey.Y);
                    point = ecKey.k(false);
                    this.SetEcPoint(point, point.Length);
                    this.SetAlgorithm(19);
                }
                return;
            }
            // For any other object the message names the packet's current algorithm, not the type
            // of key.
            message = new TextBuilder();
            message.B("Unsupport public-key algorithms: ");
            message.G(CryptoUtil.Nf(this.GetAlgorithm()));
            throw new EdiException(109, message.w());
        }

        /// <summary>
        /// Gets the key id of this OpenPGP public-key packet.
        /// </summary>
        /// <param name="keyId">the caller-allocated buffer used to store the key id</param>
        public void WriteKeyId(TextBuilder keyId)
        {
            this.CheckVersion(this.GetVersion());
            TextBuilder digest = new TextBuilder();
            // For version 4, the id comes from the fingerprint: it is shortened with Gi(length −
            // 8) and 8 bytes go to keyId. Versions 2 and 3 instead take the 8 bytes at modulus
            // offset length − 8, so they need a modulus of at least 8 bytes.
            bool flag = !(this.GetVersion() == 4);
            if (!flag)
            {
                this.ComputeFingerprint(digest);
                digest.Gi(digest.H() - 8);
                keyId.H(digest.m(), 8);
            }
            else
            {
                this.j();
                keyId.H(this.modulus.GP(this.modulus.H() - 8), 8);
            }
        }

        /// <summary>
        /// Saves the public key of this packet under the given name.
        /// </summary>
        public void SaveKeyFile(string fileName, TextBuilder output)
        {
            // The material comes from GetPublicKeyMaterial, so an unsupported version or algorithm
            // throws before CryptoUtil.r runs.
            TextBuilder content = new TextBuilder();
            this.WriteKeyPacket(content);
            content.G(".key");
            CryptoUtil.r(fileName, content.w(), output);
        }

        public void WriteKeyPacket(TextBuilder output)
        {
            object material = this.GetPublicKeyMaterial();
            // PublicKeyWriter.k receives exactly the object GetPublicKeyMaterial returns, so the
            // version check and the ElGamal check apply here too.
            PublicKeyWriter.k(material, output);
        }

        public void ComputeFingerprint(TextBuilder output)
        {
            this.CheckVersion(this.GetVersion());
            TextBuilder data;
            RsaCipher hasher;
            // The cached bytes are used when present and w() is false. Otherwise the hash is
            // recomputed and stored in fingerprint.
            bool cached = this.fingerprint.D() > 0 && !this.w();
            if (!cached)
            {
                data = new TextBuilder();
                bool flag = !(this.GetVersion() == 4);
                if (!flag)
                {
                    // For version 4 the hash input starts with byte 153 and the body length in 2
                    // bytes, then the body bytes from l(). Example: a 269-byte body hashes 1 + 2 +
                    // 269 = 272 bytes.
                    data.y(153);
                    OpenPgpPacket.N(data, this.GetKeyBodyLength(), 2);
                }

                // CryptoUtil.p gets 2 for version 4 and 1 otherwise, matching the version test
                // that picks the hash input.
                hasher = CryptoUtil.p((this.GetVersion() == 4) ? 2 : 1);
                try
                {
                    flag = !(this.GetVersion() == 4);
                    if (!flag)
                    {
                        data.H(this.l(), this.GetKeyBodyLength());
                    }
                    else
                    {
                        // After CheckVersion, only 2 or 3 reach this test, so it always passes.
                        // The modulus and exponent bytes are then hashed without length prefixes.
                        flag = this.GetVersion() != 2 && !(this.GetVersion() == 3);
                        if (!flag)
                        {
                            data.H(this.GetModulus(), this.GetModulusLength());
                            data.H(this.GetPublicExponent(), this.GetPublicExponentLength());
                        }
                    }
                    CryptoUtil.m(hasher, data.m(), data.H());
                    CryptoUtil.H(hasher, this.fingerprint);
                }
                catch (System.Security.Cryptography.CryptographicException ex)
                {
                    // Only CryptographicException is wrapped; any other exception passes through
                    // unchanged.
                    throw new EdiException(ex);
                }
            }
            // The fingerprint is added to output whether it was cached or just computed.
            output.H(this.fingerprint.w(), this.fingerprint.D());
        }

        private void CheckVersion(int packetVersion)
        {
            TextBuilder message;
            // Any other version throws code 108 with the number in the message.
            bool supported = packetVersion == 2 || packetVersion == 3 || packetVersion == 4;
            if (!supported)
            {
                message = new TextBuilder();
                message.B("Do not support version ");
                message.l(packetVersion);
                message.G(" public key or public-subkey packet");
                throw new EdiException(108, message.w());
            }
        }

        /// <summary>
        /// Creates Body of this OpenPGP public-key packet.
        /// </summary>
        /// <param name="body">the caller-allocated buffer used to store Body of this packet</param>
        protected internal override void WriteBody(TextBuilder body)
        {
            // Writes the fields in the order ReadBody reads them. That order is version byte,
            // creation time via u, a 2-byte expireDays for versions 2 and 3 only, the algorithm
            // byte, then the values for that id.
            this.CheckVersion(this.version);
            OpenPgpPacket.N(body, this.version, 1);
            OpenPgpPacket.u(body, creationTime);

            byte[] curveOid, defaultKdf;
            TextBuilder message;
            bool flag = this.version != 2 && !(this.version == 3);
            if (!flag)
            {
                OpenPgpPacket.N(body, this.expireDays, 2);
            }
            OpenPgpPacket.N(body, this.algorithm, 1);
            switch (this.algorithm)
            {
                case 1:
                case 2:
                case 3:
                    OpenPgpPacket.F(body, this.modulus.m(), this.modulus.H());
                    OpenPgpPacket.F(body, this.publicExponent.m(), this.publicExponent.H());
                    break;
                // DSA writes prime, subgroup order, generator, public value; ElGamal writes the
                // same without the subgroup order. ReadBody reads the same sequences, so both
                // sides must change together.
                case 17:
                    OpenPgpPacket.F(body, this.prime.m(), this.prime.H());
                    OpenPgpPacket.F(body, this.subgroupOrder.m(), this.subgroupOrder.H());
                    OpenPgpPacket.F(body, this.generator.m(), this.generator.H());
                    OpenPgpPacket.F(body, this.publicValue.m(), this.publicValue.H());
                    break;
                case 16:
                    OpenPgpPacket.F(body, this.prime.m(), this.prime.H());
                    OpenPgpPacket.F(body, this.generator.m(), this.generator.H());
                    OpenPgpPacket.F(body, this.publicValue.m(), this.publicValue.H());
                    break;
                case 18:
                case 19:
                case 22:
                    // The curve bytes are regenerated from curveId rather than stored.
                    curveOid = CryptoUtil.Ng(this.GetCurveId());
                    OpenPgpPacket.G(body, curveOid);
                    OpenPgpPacket.F(body, this.ecPoint.m(), this.ecPoint.H());
                    // Only id 18 carries KDF bytes. Stored parameters are written when exactly 4
                    // bytes long; otherwise the fixed 4 bytes below are used. They start with 3,
                    // like a parsed length byte, and carry 8 and 9 at indexes 2 and 3, values
                    // KdfAesKeyWrap accepts.
                    flag = !(this.algorithm == 18);
                    if (!flag)
                    {
                        flag = !(this.kdfParameters.H() == 4);
                        if (!flag)
                        {
                            body.H(this.kdfParameters.m(), 4);
                        }
                        else
                        {
                            defaultKdf = new byte[4];
                            defaultKdf[0] = 3;
                            defaultKdf[1] = 1;
                            defaultKdf[2] = 8;
                            defaultKdf[3] = 9;
                            body.H(defaultKdf, 4);
                        }
                    }
                    break;
                default:
                    // Unknown ids throw here with 109, though ReadBody accepts them without error.
                    message = new TextBuilder();
                    message.G("Unsupport public-key algorithms: ");
                    message.G(CryptoUtil.Nf(this.algorithm));
                    throw new EdiException(109, message.w());
            }
        }

        /// <summary>
        /// Parses Body of a packet and initializes this OpenPGP public-key packet object.
        /// </summary>
        protected internal override void ReadBody()
        {
            this.version = this.Q(1);
            // The version is read and checked first because it decides whether a 2-byte expireDays
            // follows the creation time.
            this.CheckVersion(this.version);
            this.creationTime = this.ee();

            TextBuilder curveOid;
            int kdfLength;
            bool flag = this.version != 2 && !(this.version == 3);
            if (!flag)
            {
                this.expireDays = this.Q(2);
            }

            this.algorithm = (byte)this.Q(1);
            switch (this.algorithm)
            {
                case 1:
                case 2:
                case 3:
                    // Only the fields of the parsed id are emptied before reading; values for
                    // other ids stay from earlier use.
                    this.modulus.a();
                    this.publicExponent.a();
                    this.H(this.modulus);
                    this.H(this.publicExponent);
                    break;
                case 17:
                    this.prime.a();
                    this.subgroupOrder.a();
                    this.generator.a();
                    this.publicValue.a();
                    this.H(this.prime);
                    this.H(this.subgroupOrder);
                    this.H(this.generator);
                    this.H(this.publicValue);
                    break;
                case 16:
                    this.prime.a();
                    this.generator.a();
                    this.publicValue.a();
                    this.H(this.prime);
                    this.H(this.generator);
                    this.H(this.publicValue);
                    break;
                case 18:
                case 19:
                case 22:
                    curveOid = new TextBuilder();
                    this.ecPoint.a();
                    this.G(curveOid);
                    this.H(this.ecPoint);
                    // Only the id from CryptoUtil.Nk is kept. The curve bytes themselves live in a
                    // local buffer and are dropped.
                    this.curveId = CryptoUtil.Nk(curveOid.m());
                    flag = !(this.algorithm == 18);
                    if (flag)
                    {
                        break;
                    }
                    // The length byte is stored first, then that many bytes are read after it, so
                    // the total must be 4. Example: a length of 3 gives [3, a, b, c] and passes; a
                    // length of 4 gives 5 bytes and throws 145.
                    kdfLength = this.Q(1);
                    this.kdfParameters.a();
                    this.kdfParameters.w((char)kdfLength);
                    this.S(this.kdfParameters, kdfLength);
                    flag = this.kdfParameters.H() == 4;
                    if (flag)
                    {
                        break;
                    }
                    throw new EdiException(145, "Invalid KDF parameters.");
                default:
                    // Unknown ids read nothing past the algorithm byte and raise no error.
                    break;
            }
        }

        /// <summary> 
        /// Returns a string representation of the fields in this 
        /// OpenPGP Public-Key Packet.
        /// </summary>
        /// <returns>a string representing this packet's information</returns>
        public override string ToString()
        {
            // WriteKeyId and ComputeFingerprint both call CheckVersion, so an unsupported version
            // throws from ToString. tmpFp is cleared with a() between the key id and the
            // fingerprint.
            base.ToString();
            this.jfb.G("\r\n\tKeyId: ");
            TextBuilder tmpFp = new TextBuilder();
            this.WriteKeyId(tmpFp);
            CryptoUtil.S(tmpFp.m(), tmpFp.H(), this.jfb);
            this.jfb.G("\r\n\tFingerPrint: ");
            tmpFp.a();
            this.ComputeFingerprint(tmpFp);
            CryptoUtil.S(tmpFp.m(), tmpFp.H(), this.jfb);
            this.jfb.G("\r\n\tVersion: ");
            this.jfb.l(this.GetVersion());
            this.jfb.G("\r\n\tCreated Time: ");
            CryptoUtil.C(this.GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", this.jfb);
            // Expire days are printed only for versions 2 and 3, matching where ReadBody reads
            // them.
            bool flag = this.GetVersion() != 2 && !(this.GetVersion() == 3);
            if (!flag)
            {
                this.jfb.G("\r\n\tExpire Days: ");
                this.jfb.l(this.GetExpireDays());
            }
            this.jfb.G("\r\n\tAlgorithm: ");
            this.jfb.G(CryptoUtil.Nf(this.GetAlgorithm()));

            switch (this.GetAlgorithm())
            {
                case 1:
                case 2:
                case 3:
                    this.jfb.G("\r\n\tn: ");
                    CryptoUtil.S(this.GetModulus(), this.GetModulusLength(), this.jfb);
                    this.jfb.G("\r\n\te: ");
                    CryptoUtil.S(this.GetPublicExponent(), this.GetPublicExponentLength(), this.jfb);
                    break;
                case 17:
                    this.jfb.G("\r\n\tp: ");
                    CryptoUtil.S(this.GetPrime(), this.GetPrimeLength(), this.jfb);
                    this.jfb.G("\r\n\tq: ");
                    CryptoUtil.S(this.GetSubgroupOrder(), this.GetSubgroupOrderLength(), this.jfb);
                    this.jfb.G("\r\n\tg: ");
                    CryptoUtil.S(this.GetGenerator(), this.GetGeneratorLength(), this.jfb);
                    this.jfb.G("\r\n\ty: ");
                    CryptoUtil.S(this.GetPublicValue(), this.GetPublicValueLength(), this.jfb);
                    break;
                case 16:
                    this.jfb.G("\r\n\tp: ");
                    CryptoUtil.S(this.GetPrime(), this.GetPrimeLength(), this.jfb);
                    this.jfb.G("\r\n\tg: ");
                    CryptoUtil.S(this.GetGenerator(), this.GetGeneratorLength(), this.jfb);
                    this.jfb.G("\r\n\ty: ");
                    CryptoUtil.S(this.GetPublicValue(), this.GetPublicValueLength(), this.jfb);
                    break;
                case 18:
                case 19:
                case 22:
                    this.jfb.G("\r\n\tCurve name: ");
                    this.jfb.G(CryptoUtil.Nw(this.GetCurveId()));
                    this.jfb.G("\r\n\tEC point: ");
                    CryptoUtil.S(this.GetEcPoint(), this.GetEcPointLength(), this.jfb);
                    break;

                default:
                    this.jfb.G("\r\n\tUnsupported public-key algorithm");
                    break;
            }
            String s = this.jfb.w();
            return s;
        }

        public void CopyFrom(PublicKeyPacket other)
        {
            // For packets whose G() is 7 or 5, e(...) gets other's key body length; for every
            // other packet it gets -1. The cached fingerprint is copied too. The copy therefore
            // returns those bytes from ComputeFingerprint while they are non-empty and w() is
            // false.
            bool flag = other.G() != 7 && !(other.G() == 5);
            if (!flag)
            {
                this.e((OpenPgpPacket)other, other.GetKeyBodyLength());
            }
            else
            {
                this.e((OpenPgpPacket)other, -1);
            }
            this.version = other.version;
            this.creationTime = other.creationTime;
            this.expireDays = other.expireDays;
            this.algorithm = other.algorithm;
            this.fingerprint.j(other.fingerprint);
            this.modulus.Gr(other.modulus);
            this.publicExponent.Gr(other.publicExponent);
            this.prime.Gr(other.prime);
            this.subgroupOrder.Gr(other.subgroupOrder);
            this.generator.Gr(other.generator);
            this.publicValue.Gr(other.publicValue);
            this.curveId = other.curveId;
            this.ecPoint.Gr(other.ecPoint);
            this.kdfParameters.Gr(other.kdfParameters);
        }

        /// <summary> 
        /// Copies the fields of the specified public-key packet into this packet.
        /// </summary>
        /// <param name="other">the packet to copy from</param>
        public virtual void CopyFieldsFrom(PublicKeyPacket other)
        {
            // Differs from CopyFrom only in calling t(other) instead of e(...); the field copies
            // are the same.
            this.t((OpenPgpPacket)other);

            this.version = other.version;
            this.creationTime = other.creationTime;
            this.expireDays = other.expireDays;
            this.algorithm = other.algorithm;
            this.fingerprint.j(other.fingerprint);
            this.modulus.Gr(other.modulus);
            this.publicExponent.Gr(other.publicExponent);
            this.prime.Gr(other.prime);
            this.subgroupOrder.Gr(other.subgroupOrder);
            this.generator.Gr(other.generator);
            this.publicValue.Gr(other.publicValue);
            this.curveId = other.curveId;
            this.ecPoint.Gr(other.ecPoint);
            this.kdfParameters.Gr(other.kdfParameters);
        }
    }
}
