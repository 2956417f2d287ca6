/*
 * Holds the secret half of an OpenPGP key packet: it reads and writes the S2K usage octet, the
 * symmetric algorithm, the S2K specifier and the secretData blob, and converts between that blob
 * and separate secret fields for each algorithm. ExtractPrivateParameters returns the base class's
 * public key object with the secret fields filled in, decrypting secretData first when no secret
 * field is populated. SetPublicKeyMaterial goes the other way, splitting a key object into those
 * fields. EncryptSecretData and DecryptSecretData move data between the fields and secretData,
 * with separate routines for version 3 RSA packets. Once StartKeyParsing has installed a
 * SecretKeyParser, decryption imports from it instead of from secretData.
 */
using System;
using System.Security.Cryptography;

using ConnectionProperties;

namespace ConnectionProperties {
    /// <summary>
    /// Secret key packet built on PublicKeyPacket. The constructor passes 5 to V and
    /// SecretSubkeyPacket passes 7. CopyFieldsFrom copies the secret fields only from a source
    /// whose G() is 5 or 7.
    /// </summary>
    internal class SecretKeyPacket : PublicKeyPacket 
    {
        /// <summary>
        /// Parses the secret part after the public fields, and the usage octet decides what
        /// follows. A usage of 0 leaves symmetricAlgorithm at 0. A usage of 254 or 255 reads one
        /// algorithm octet and then the S2K specifier. Any other usage value is itself taken as the
        /// symmetric algorithm.
        /// </summary>
        protected internal override void ReadBody()
        {
            base.ReadBody();
            // bodyLength comes from base.t() after the public fields and before the usage octet is
            // read. GetKeyBodyLength returns this stored value.
            this.bodyLength = base.t();
            s2kUsage = ((OpenPgpPacket)this).Q(1);
            if (s2kUsage == 0)
            {
                symmetricAlgorithm = 0;
            }
            else if (s2kUsage == 254 || s2kUsage == 255)
            {
                symmetricAlgorithm = ((OpenPgpPacket)this).Q(1);
                X(s2k);
            }
            else
            {
                // Example: a usage octet of 3 gives symmetricAlgorithm 3 and no S2K specifier is
                // read. WriteBody later writes the 3 back alone in the usage position.
                symmetricAlgorithm = s2kUsage;
            }
            // Only secretData is refreshed here. secretD, inverseU, exponentX and eccSecretKey
            // keep their old contents until DecryptSecretData or a setter writes them.
            secretData.a();
            S(secretData, -1);
        }

        /// <summary>
        /// Mirrors ReadBody. Usage 0 writes only the usage octet, and 254 or 255 writes usage,
        /// algorithm and the S2K specifier. Any other usage writes symmetricAlgorithm in the usage
        /// position, so that form round-trips only while the two values are equal, as ReadBody and
        /// EncryptV3SecretData leave them.
        /// </summary>
        protected internal override void WriteBody(TextBuilder d)
        {
            base.WriteBody(d);
            // Writer-side counterpart of the value ReadBody stores; it is taken after the public
            // fields have been written.
            this.bodyLength = d.H();
            if (s2kUsage == 0)
            {
                OpenPgpPacket.N(d, s2kUsage, 1);
            }
            else if (s2kUsage == 254 || s2kUsage == 255)
            {
                OpenPgpPacket.N(d, s2kUsage, 1);
                OpenPgpPacket.N(d, symmetricAlgorithm, 1);
                OpenPgpPacket.C(d, s2k);
            }
            else
            {
                OpenPgpPacket.N(d, symmetricAlgorithm, 1);
            }
            // An empty secretData fails with error 113 unless a SecretKeyParser is attached, in
            // which case the check is skipped.
            if (secretData.H() <= 0 && !this.HasKeyParser())
            {
                throw new EdiException(113, CryptoUtil.NO(113));
            }
            d.H(secretData.m(), secretData.H());
        }

        /// <summary>
        /// S2K specifier. It is read and written only when s2kUsage is 254 or 255, and only in that
        /// case does it derive the cipher key.
        /// </summary>
        private KeyProtectionCipher s2k;

        /// <summary>
        /// Usage octet: 0, 254, 255 or a legacy symmetric algorithm id. It starts at 254 and is
        /// returned by GetExpireDays.
        /// </summary>
        private int s2kUsage;

        /// <summary>
        /// Symmetric algorithm id, or 0 when unprotected. GetPrime() with no arguments returns it,
        /// and it selects the cipher and the IV length.
        /// </summary>
        private int symmetricAlgorithm;

        /// <summary>
        /// Secret part exactly as it follows the S2K header in the packet body. ReadBody fills it,
        /// and both encrypt routines rebuild it.
        /// </summary>
        private TextBuilder secretData;

        /// <summary>
        /// RSA secret exponent d. SetModulus writes it and GetSecretD reads it.
        /// </summary>
        private TextBuilder secretD;

        /// <summary>
        /// RSA value u, which follows p and q in the serialized order. SetPublicExponent writes it,
        /// and GetSubgroupOrder() and GetInverseULength read it.
        /// </summary>
        private TextBuilder inverseU;

        /// <summary>
        /// Secret x for DSA (17) and ElGamal (16). SetPrime(byte[], int) writes it and GetExponentX
        /// reads it.
        /// </summary>
        private TextBuilder exponentX;

        /// <summary>
        /// Secret for the elliptic-curve ids 18, 19 and 22. SetSubgroupOrder(byte[], int) writes it
        /// and GetEccSecretKey reads it.
        /// </summary>
        private TextBuilder eccSecretKey;

        /// <summary>
        /// Non-null only after StartKeyParsing or after copying from a packet that has one. While
        /// set, DecryptSecretData imports from it and WriteBody accepts an empty secretData.
        /// </summary>
        private SecretKeyParser keyParser;

        private int bodyLength;

        /// <summary>
        /// New packets start with usage 254 and symmetric algorithm 3, all secret buffers empty and
        /// no parser.
        /// </summary>
        public SecretKeyPacket()
        {
            this.V(5);
            this.s2kUsage = 254;
            this.symmetricAlgorithm = 3;
            this.bodyLength = 0;
            this.keyParser = null;
            this.s2k = new KeyProtectionCipher();
            this.secretData = new TextBuilder();
            this.secretD = new TextBuilder();
            this.inverseU = new TextBuilder();
            this.exponentX = new TextBuilder();
            this.eccSecretKey = new TextBuilder();
        }

        /// <summary>
        /// Returns the S2K usage octet. ToString and both the encrypt and decrypt paths branch on
        /// this value.
        /// </summary>
        public int GetExpireDays()
        {
            ((OpenPgpPacket)this).j();
            int result = this.s2kUsage;
            return result;
        }

        /// <summary>
        /// Returns early when the value is unchanged, so m() runs only on an actual change.
        /// </summary>
        public void SetS2kUsage(int d)
        {
            if (this.s2kUsage == d)
            {
                return;
            }
            this.s2kUsage = d;
            ((OpenPgpPacket)this).m();
        }

        /// <summary>
        /// Returns the symmetric algorithm id. This is distinct from base.GetPrime(), which this
        /// class uses as the RSA prime p.
        /// </summary>
        public int GetPrime()
        {
            ((OpenPgpPacket)this).j();
            int result = this.symmetricAlgorithm;
            return result;
        }

        public KeyProtectionCipher GetS2k()
        {
            ((OpenPgpPacket)this).j();
            KeyProtectionCipher result = this.s2k;
            return result;
        }

        /// <summary>
        /// Returns the RSA secret exponent d held in secretD.
        /// </summary>
        public byte[] GetSecretD()
        {
            ((OpenPgpPacket)this).j();
            byte[] result = this.secretD.m();
            return result;
        }

        public int GetSecretDLength()
        {
            ((OpenPgpPacket)this).j();
            int result = this.secretD.H();
            return result;
        }

        /// <summary>
        /// Stores f bytes of d as the RSA secret exponent. SetPublicKeyMaterial passes
        /// RSAParameters.D here.
        /// </summary>
        public void SetModulus(byte[] d, int f)
        {
            this.secretD.N(d, f);
            ((OpenPgpPacket)this).m();
        }

        /// <summary>
        /// Returns inverseU (RSA u). base.GetSubgroupOrder() is the separate call this class uses
        /// for q.
        /// </summary>
        public byte[] GetSubgroupOrder()
        {
            ((OpenPgpPacket)this).j();
            byte[] result = this.inverseU.m();
            return result;
        }

        public int GetInverseULength()
        {
            ((OpenPgpPacket)this).j();
            int result = this.inverseU.H();
            return result;
        }

        /// <summary>
        /// Stores RSA u. SetPublicKeyMaterial passes in the value that ComputeInverse derives from
        /// p and q.
        /// </summary>
        public void SetPublicExponent(byte[] d, int f)
        {
            this.inverseU.N(d, f);
            ((OpenPgpPacket)this).m();
        }

        public byte[] GetExponentX()
        {
            ((OpenPgpPacket)this).j();
            byte[] result = this.exponentX.m();
            return result;
        }

        public int GetExponentXLength()
        {
            ((OpenPgpPacket)this).j();
            int result = this.exponentX.H();
            return result;
        }

        /// <summary>
        /// Stores the DSA or ElGamal secret x in exponentX. base.SetPrime is the separate setter
        /// for RSA p.
        /// </summary>
        public void SetPrime(byte[] d, int f)
        {
            this.exponentX.N(d, f);
            ((OpenPgpPacket)this).m();
        }

        public byte[] GetEccSecretKey()
        {
            ((OpenPgpPacket)this).j();
            byte[] result = this.eccSecretKey.m();
            return result;
        }

        public int GetEccSecretKeyLength()
        {
            ((OpenPgpPacket)this).j();
            int result = this.eccSecretKey.H();
            return result;
        }

        /// <summary>
        /// Stores the elliptic-curve secret in eccSecretKey. base.SetSubgroupOrder is the separate
        /// setter for RSA q.
        /// </summary>
        public void SetSubgroupOrder(byte[] d, int f)
        {
            this.eccSecretKey.N(d, f);
            ((OpenPgpPacket)this).m();
        }

        /// <summary>
        /// Calls l() and j() before returning the value that ReadBody or WriteBody stored last.
        /// </summary>
        public override int GetKeyBodyLength()
        {
            this.l();
            ((OpenPgpPacket)this).j();
            int result = this.bodyLength;
            return result;
        }

        /// <summary>
        /// True when secret values are already present in the fields: both d and u non-empty, or x
        /// non-empty, or the EC secret non-empty. Example: d set, u empty, and no x or EC secret
        /// gives false, so ExtractPrivateParameters will attempt decryption.
        /// </summary>
        public bool GetPublicExponentLength()
        {
            bool result;
            if (this.GetSecretDLength() <= 0 || this.GetInverseULength() <= 0)
            {
                if (this.GetExponentXLength() <= 0)
                {
                    result = (this.GetEccSecretKeyLength() > 0);
                    return result;
                }
            }
            result = true;
            return result;
        }

        /// <summary>
        /// Decrypts with passphrase d only when GetPublicExponentLength is false. It then copies
        /// this algorithm's secret values into the object from GetPublicKeyMaterial. Unknown
        /// algorithm ids throw error 109.
        /// </summary>
        public object ExtractPrivateParameters(string d)
        {
            if (!this.GetPublicExponentLength())
            {
                this.DecryptSecretData(d);
            }
            object obj = this.GetPublicKeyMaterial();
            // Any version other than 3 or 4 is rejected with error 108 before the object is
            // filled.
            this.CheckVersion(this.GetVersion());
            object result;
            switch (this.GetAlgorithm())
            {
                case 1:
                case 2:
                case 3:
                {
                    RSAParameters rsaparameters = (RSAParameters)obj;
                    rsaparameters.D = this.GetSecretD();
                    // P and Q come from the base class's GetPrime() and GetSubgroupOrder(), not
                    // from this class's overloads with the same names.
                    rsaparameters.P = base.GetPrime();
                    rsaparameters.Q = base.GetSubgroupOrder();
                    result = rsaparameters;
                    return result;
                }
                case 17:
                {
                    DSAParameters dsaparameters = (DSAParameters)obj;
                    dsaparameters.X = this.GetExponentX();
                    result = dsaparameters;
                    return result;
                }
                case 16:
                {
                    // When EmptyBytes.dxl is set, ElGamal is refused with error 109.
                    // SetPublicKeyMaterial and ImportParsedKey apply the same check.
                    if (EmptyBytes.dxl)
                    {
                        throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
                    }
                    ElGamalKey elGamalKey = (ElGamalKey)obj;
                    elGamalKey.H = this.GetExponentX();
                    result = elGamalKey;
                    return result;
                }
                case 18:
                {
                    EcKeyPair ecKey = (EcKeyPair)obj;
                    // For id 18, when ecKey.N() holds, the stored secret goes through StringUtil.p
                    // and StringUtil.GY before landing in eyh. These are the same two calls
                    // SetPublicKeyMaterial makes for this case; otherwise the secret goes into eye
                    // unchanged.
                    if (ecKey.N())
                    {
                        ecKey.eyh = StringUtil.p(this.GetEccSecretKey());
                        StringUtil.GY(ecKey.eyh);
                    }
                    else
                    {
                        ecKey.eye = this.GetEccSecretKey();
                    }
                    result = ecKey;
                    return result;
                }
                case 19:
                {
                    EcKeyPair ecKey = (EcKeyPair)obj;
                    // Id 19 always fills eye, and id 22 always fills eyh, with no transformation.
                    ecKey.eye = this.GetEccSecretKey();
                    result = ecKey;
                    return result;
                }
                case 22:
                {
                    EcKeyPair ecKey = (EcKeyPair)obj;
                    ecKey.eyh = this.GetEccSecretKey();
                    result = ecKey;
                    return result;
                }
                default:
                {
                    // The message reports the packet's algorithm id.
                    TextBuilder message = new TextBuilder();
                    message.B("Unsupport public-key algorithms: ");
                    message.G(CryptoUtil.Nf(this.GetAlgorithm()));
                    throw new EdiException(109, message.w());
                }
            }
        }

        /// <summary>
        /// Lets the base class store the public part first, then routes the secret values by
        /// runtime type and sets the algorithm id. RSAParameters becomes 1, DSAParameters 17,
        /// ElGamalKey 16, and EcKeyPair 22, 18 or 19 depending on eV() and N(). Any other type
        /// throws error 109.
        /// </summary>
        public override void SetPublicKeyMaterial(object d)
        {
            base.SetPublicKeyMaterial(d);
            if (d is RSAParameters)
            {
                RSAParameters rsaparameters = (RSAParameters)d;
                TextBuilder inverse = new TextBuilder();
                // D, P and Q must all be non-null, because their Length is read.
                this.SetModulus(rsaparameters.D, rsaparameters.D.Length);
                base.SetPrime(rsaparameters.P, rsaparameters.P.Length);
                base.SetSubgroupOrder(rsaparameters.Q, rsaparameters.Q.Length);
                // u is derived rather than taken from the parameters. ComputeInverse receives the
                // base's prime and subgroupOrder buffers, which were just filled from P and Q.
                this.ComputeInverse(this.prime, this.subgroupOrder, inverse);
                this.SetPublicExponent(inverse.m(), inverse.H());
                this.SetAlgorithm(1);
                return;
            }
            if (d is DSAParameters)
            {
                DSAParameters dsaparameters = (DSAParameters)d;
                this.SetPrime(dsaparameters.X, dsaparameters.X.Length);
                this.SetAlgorithm(17);
                return;
            }
            if (d is ElGamalKey)
            {
                if (EmptyBytes.dxl)
                {
                    throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
                }
                ElGamalKey elGamalKey = (ElGamalKey)d;
                this.SetPrime(elGamalKey.H, elGamalKey.H.Length);
                this.SetAlgorithm(16);
                return;
            }
            else
            {
                if (d is EcKeyPair)
                {
                    EcKeyPair ecKey = (EcKeyPair)d;
                    // eV() is tested before N(), so a key for which both hold is stored as id 22
                    // without the StringUtil calls.
                    if (ecKey.eV())
                    {
                        this.SetSubgroupOrder(ecKey.eyh, ecKey.eyh.Length);
                        this.SetAlgorithm(22);
                        return;
                    }
                    if (ecKey.N())
                    {
                        byte[] array = StringUtil.p(ecKey.eyh);
                        StringUtil.GY(array);
                        this.SetSubgroupOrder(array, array.Length);
                        this.SetAlgorithm(18);
                        return;
                    }
                    // When neither flag holds, eye becomes the secret and the id is 19.
                    this.SetSubgroupOrder(ecKey.eye, ecKey.eye.Length);
                    this.SetAlgorithm(19);
                    return;
                }
                else
                {
                    // The message shows the algorithm id currently set, not the type of d.
                    TextBuilder message = new TextBuilder();
                    message.B("Unsupport public-key algorithms: ");
                    message.G(CryptoUtil.Nf(this.GetAlgorithm()));
                    throw new EdiException(109, message.w());
                }
            }
        }

        /// <summary>
        /// Rebuilds secretData from the secret fields under passphrase d. Version 3 packets go to
        /// EncryptV3SecretData. Otherwise the usage octet is adjusted first, and the secret values
        /// are then serialized with OpenPgpPacket.F.
        /// </summary>
        private void EncryptSecretData(string d)
        {
            if (this.GetVersion() == 3)
            {
                // For version 3, a passphrase for which CryptoUtil.NJ holds is refused with error
                // 122 unless the usage is already 0.
                if (CryptoUtil.NJ(d) && this.GetExpireDays() != 0)
                {
                    throw new EdiException(122, CryptoUtil.NO(122));
                }
                this.EncryptV3SecretData(d);
                return;
            }
            else
            {
                // Example: with NJ(d) true, any usage becomes 0 and the encryption block below is
                // skipped. Usage 0 with a passphrase for which NJ is false becomes 254, and usage
                // 255 stays 255.
                if (CryptoUtil.NJ(d))
                {
                    this.SetS2kUsage(0);
                }
                else if (this.GetExpireDays() == 0)
                {
                    this.SetS2kUsage(254);
                }
                TextBuilder plain = new TextBuilder();
                try
                {
                    switch (this.GetAlgorithm())
                    {
                        case 1:
                        case 2:
                        case 3:
                        {
                            OpenPgpPacket.F(plain, this.GetSecretD(), this.GetSecretDLength());
                            // The RSA order is d, p, q, u when p < q. Otherwise q is written
                            // before p and u is recomputed from (q, p), so the first prime written
                            // is the smaller one.
                            if (this.IsPrimeLessThanSubgroupOrder())
                            {
                                OpenPgpPacket.F(plain, base.GetPrime(), this.GetPrimeLength());
                                OpenPgpPacket.F(plain, base.GetSubgroupOrder(), this.GetSubgroupOrderLength());
                                OpenPgpPacket.F(plain, this.GetSubgroupOrder(), this.GetInverseULength());
                            }
                            else
                            {
                                TextBuilder inverse = new TextBuilder();
                                OpenPgpPacket.F(plain, base.GetSubgroupOrder(), this.GetSubgroupOrderLength());
                                OpenPgpPacket.F(plain, base.GetPrime(), this.GetPrimeLength());
                                this.ComputeInverse(this.subgroupOrder, this.prime, inverse);
                                OpenPgpPacket.F(plain, inverse.m(), inverse.H());
                            }
                            break;
                        }
                        case 16:
                        case 17:
                            OpenPgpPacket.F(plain, this.GetExponentX(), this.GetExponentXLength());
                            break;
                        case 18:
                        case 19:
                        case 22:
                            OpenPgpPacket.F(plain, this.GetEccSecretKey(), this.GetEccSecretKeyLength());
                            break;
                        default:
                        {
                            TextBuilder message = new TextBuilder();
                            message.B("Unsupport public-key algorithms: ");
                            message.G(CryptoUtil.Nf(this.GetAlgorithm()));
                            throw new EdiException(109, message.w());
                        }
                    }
                    // Usage 254 takes the path through the CryptoUtil.p(2) object. Every other
                    // usage, including 0, takes the CryptoUtil.H path.
                    if (this.GetExpireDays() == 254)
                    {
                        RsaCipher hash = CryptoUtil.p(2);
                        CryptoUtil.m(hash, plain.m(), plain.H());
                        CryptoUtil.G(hash, plain);
                    }
                    else
                    {
                        CryptoUtil.H(plain.m(), plain.H(), plain);
                    }
                    if (this.GetExpireDays() != 0)
                    {
                        FileContent key = new FileContent();
                        // Usages 254 and 255 derive the key from the S2K specifier, the passphrase
                        // and CryptoUtil.Nc of the algorithm id. Legacy usages derive it from the
                        // passphrase bytes through the CryptoUtil.p(1) object, with no specifier.
                        if (this.GetExpireDays() == 254 || this.GetExpireDays() == 255)
                        {
                            this.GetS2k().k(key, d, CryptoUtil.Nc(this.GetPrime()));
                        }
                        else
                        {
                            TextBuilder passphrase = new TextBuilder();
                            CryptoUtil.D(passphrase, d);
                            RsaCipher hash = CryptoUtil.p(1);
                            CryptoUtil.m(hash, passphrase.m(), passphrase.H());
                            CryptoUtil.H(hash, key);
                        }
                        TextBuilder iv = new TextBuilder();
                        // IV length is CryptoUtil.t(algorithm) / 8, so a value of 128 gives a
                        // 16-byte IV.
                        CryptoUtil.X(iv, CryptoUtil.t(this.GetPrime()) / 8);
                        // CFB with no padding. This call passes false, while the
                        // DecryptV3SecretData path passes true.
                        RsaCipher cipher = CryptoUtil.G(this.GetPrime(), key.w(), iv.m(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                        TextBuilder encrypted = new TextBuilder();
                        encrypted.i(cipher.G(plain.m(), 0, plain.H(), true));
                        // The protected result is the IV followed by the encrypted form of
                        // everything serialized above. With usage 0 this block is skipped and
                        // plain is stored as it is.
                        plain.a();
                        plain.H(iv.m(), iv.H());
                        plain.H(encrypted.m(), encrypted.H());
                    }
                    this.secretData.N(plain.m(), plain.H());
                    ((OpenPgpPacket)this).m();
                }
                catch (Exception e)
                {
                    // Any failure is rethrown as error 123, including the error 109 raised inside
                    // the try for an unknown algorithm.
                    throw new EdiException(e, 123, CryptoUtil.N(123, EdiException.G(e)));
                }
                return;
            }
        }

        /// <summary>
        /// Fills the secret fields from secretData using passphrase d, with checks in a fixed
        /// order. The version is checked first, and an attached parser then takes over completely.
        /// A usage of 254 or 255 whose specifier satisfies protection.p() returns without
        /// decrypting. Empty data, or a passphrase for which NJ holds on a protected packet, is
        /// rejected.
        /// </summary>
        public void DecryptSecretData(string d)
        {
            this.CheckVersion(this.GetVersion());
            if (this.HasKeyParser())
            {
                // Imports with f false, so secretData is not re-encrypted afterwards.
                this.ImportParsedKey(d, false);
                return;
            }
            int usage = this.GetExpireDays();
            KeyProtectionCipher protection = this.GetS2k();
            // Returns leaving the fields unchanged. ExtractPrivateParameters then copies whatever
            // the fields already hold.
            if ((usage == 255 || usage == 254) && protection.p())
            {
                return;
            }
            if (this.secretData.H() <= 0)
            {
                throw new EdiException(508, "No secret key data.");
            }
            // A missing passphrase reports the same error 122 as a failed decryption.
            if (CryptoUtil.NJ(d) && usage != 0)
            {
                throw new EdiException(122, CryptoUtil.NO(122));
            }
            if (this.GetVersion() == 3)
            {
                this.DecryptV3SecretData(d);
                return;
            }
            TextBuilder plain = new TextBuilder();
            try
            {
                // Versions other than 3 hand the whole blob, with the algorithm and usage, to
                // SecretKeyParser.DecryptPrivateBlob. A temporary OpenPgpPacket then reads the
                // result in the order EncryptSecretData writes it.
                SecretKeyParser.DecryptPrivateBlob(this.GetPrime(), usage, d, protection, this.secretData.m(), this.secretData.H(), plain);
                OpenPgpPacket packet = new OpenPgpPacket();
                packet.r(plain.m(), plain.H());
                switch (this.GetAlgorithm())
                {
                    case 1:
                    case 2:
                    case 3:
                        // RSA reads fill d, then the base's prime and subgroupOrder, then u. Each
                        // buffer is passed to a() before it is read into.
                        this.secretD.a();
                        this.prime.a();
                        this.subgroupOrder.a();
                        this.inverseU.a();
                        packet.H(this.secretD);
                        packet.H(this.prime);
                        packet.H(this.subgroupOrder);
                        packet.H(this.inverseU);
                        break;
                    case 16:
                    case 17:
                        this.exponentX.a();
                        packet.H(this.exponentX);
                        break;
                    case 18:
                    case 19:
                    case 22:
                        this.eccSecretKey.a();
                        packet.H(this.eccSecretKey);
                        break;
                    default:
                    {
                        TextBuilder message = new TextBuilder();
                        message.B("Unsupport public-key algorithms: ");
                        message.G(CryptoUtil.Nf(this.GetAlgorithm()));
                        throw new EdiException(109, message.w());
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure, including a wrong passphrase or error 109 for an unknown id,
                // surfaces as error 122.
                throw new EdiException(e, 122, CryptoUtil.NO(122));
            }
        }

        /// <summary>
        /// Attaches a new SecretKeyParser loaded from d. From then on DecryptSecretData imports
        /// from it, and WriteBody no longer requires secretData.
        /// </summary>
        public void StartKeyParsing(string d)
        {
            this.keyParser = new SecretKeyParser();
            this.keyParser.LoadKeyFile(d);
            ((OpenPgpPacket)this).a();
        }

        /// <summary>
        /// Version 3 RSA only. secretData is split into an IV of t(algorithm)/8 bytes, a body, and
        /// a final 2-byte checksum. For example, 100 bytes with an 8-byte IV leaves a 90-byte body.
        /// The four values are then decrypted one by one, each with its own cipher.
        /// </summary>
        private void DecryptV3SecretData(string d)
        {
            if (this.GetAlgorithm() != 1)
            {
                throw new EdiException(109, "Version 3 key packet only support RSA public-key algorithm.");
            }
            try
            {
                TextBuilder iv = new TextBuilder();
                TextBuilder body = new TextBuilder();
                TextBuilder checksum = new TextBuilder();
                iv.N(this.secretData.m(), CryptoUtil.t(this.GetPrime()) / 8);
                body.N(this.secretData.GP(iv.H()), this.secretData.H() - iv.H() - 2);
                checksum.N(this.secretData.GP(iv.H() + body.H()), 2);
                OpenPgpPacket packet = new OpenPgpPacket();
                packet.r(body.m(), body.H());
                TextBuilder dValue = new TextBuilder();
                TextBuilder pValue = new TextBuilder();
                TextBuilder qValue = new TextBuilder();
                TextBuilder uValue = new TextBuilder();
                TextBuilder decrypted = new TextBuilder();
                // Values are read from the body in the order d, p, q, u, matching
                // EncryptV3SecretData.
                packet.F(dValue, false);
                packet.F(pValue, false);
                packet.F(qValue, false);
                packet.F(uValue, false);
                FileContent key = new FileContent();
                TextBuilder passphrase = new TextBuilder();
                CryptoUtil.D(passphrase, d);
                RsaCipher hash = CryptoUtil.p(1);
                CryptoUtil.m(hash, passphrase.m(), passphrase.H());
                CryptoUtil.H(hash, key);
                RsaCipher cipherD = CryptoUtil.G(this.GetPrime(), key.w(), iv.m(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                decrypted.a();
                decrypted.i(cipherD.p(dValue.m(), 0, dValue.H(), true));
                // The next IV is cut from dValue while it still holds what was read from the body,
                // before Gr is called with the decrypted bytes. Reordering these steps would
                // change the chain.
                iv.N(dValue.GP(dValue.H() - iv.H()), iv.H());
                dValue.Gr(decrypted);
                RsaCipher cipherP = CryptoUtil.G(this.GetPrime(), key.w(), iv.m(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                decrypted.a();
                decrypted.i(cipherP.p(pValue.m(), 0, pValue.H(), true));
                iv.N(pValue.GP(pValue.H() - iv.H()), iv.H());
                pValue.Gr(decrypted);
                RsaCipher cipherQ = CryptoUtil.G(this.GetPrime(), key.w(), iv.m(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                decrypted.a();
                decrypted.i(cipherQ.p(qValue.m(), 0, qValue.H(), true));
                iv.N(qValue.GP(qValue.H() - iv.H()), iv.H());
                qValue.Gr(decrypted);
                RsaCipher cipherU = CryptoUtil.G(this.GetPrime(), key.w(), iv.m(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                decrypted.a();
                decrypted.i(cipherU.p(uValue.m(), 0, uValue.H(), true));
                uValue.Gr(decrypted);
                body.a();
                OpenPgpPacket.F(body, dValue.m(), dValue.H());
                OpenPgpPacket.F(body, pValue.m(), pValue.H());
                OpenPgpPacket.F(body, qValue.m(), qValue.H());
                OpenPgpPacket.F(body, uValue.m(), uValue.H());
                TextBuilder computed = new TextBuilder();
                CryptoUtil.H(body.m(), body.H(), computed);
                // On a checksum mismatch the result is still kept if d's length is not a multiple
                // of 8 and CheckRsaSecretExponent accepts d. In that case p, q and u are emptied.
                // Example: a 127-byte d can pass, while a 128-byte d goes straight to error 122.
                if (!checksum.e(computed.m(), computed.H()))
                {
                    if (dValue.H() % 8 != 0 && this.CheckRsaSecretExponent(dValue.m()))
                    {
                        pValue.a();
                        qValue.a();
                        uValue.a();
                    }
                    else
                    {
                        throw new EdiException(122, CryptoUtil.NO(122));
                    }
                }
                // The fields change only after the checksum handling completes, so a failed
                // attempt leaves their previous contents.
                this.prime.Gr(pValue);
                this.subgroupOrder.Gr(qValue);
                this.inverseU.Gr(uValue);
                this.secretD.Gr(dValue);
            }
            catch (Exception e)
            {
                throw new EdiException(e, 122, CryptoUtil.NO(122));
            }
        }

        /// <summary>
        /// Unlocks the parser with passphrase d and stores its key through SetPublicKeyMaterial
        /// according to GetKeyType. Type 1 is RSA, 2 DSA, 3 EcKeyPair and 4 ElGamal, and any other
        /// type stores nothing. With f true the imported secrets are then encrypted back into
        /// secretData.
        /// </summary>
        private void ImportParsedKey(string d, bool f)
        {
            this.keyParser.UnlockProtectedKey(d);
            int keyType = this.keyParser.GetKeyType();
            if (keyType == 1)
            {
                RSAParameters rsaParameters = default(RSAParameters);
                this.keyParser.CopyRsaParams(ref rsaParameters);
                CipherFactory.ts(ref rsaParameters);
                this.SetPublicKeyMaterial(rsaParameters);
            }
            else if (keyType == 2)
            {
                DSAParameters dsaParameters = default(DSAParameters);
                this.keyParser.CopyDsaParams(ref dsaParameters);
                CipherFactory.td(ref dsaParameters);
                this.SetPublicKeyMaterial(dsaParameters);
            }
            else if (keyType == 3)
            {
                // SetPublicKeyMaterial chooses 18, 19 or 22 from the EcKeyPair flags. A prior id
                // of 18 or 19 is restored afterwards, while any other prior id leaves the chosen
                // one in place.
                byte algorithm = this.GetAlgorithm();
                EcKeyPair ecKey = new EcKeyPair();
                this.keyParser.CopyEccKey(ref ecKey);
                this.SetPublicKeyMaterial(ecKey);
                if (algorithm == 18 || algorithm == 19)
                {
                    this.SetAlgorithm(algorithm);
                }
            }
            else if (keyType == 4)
            {
                if (EmptyBytes.dxl)
                {
                    throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
                }
                ElGamalKey elGamalKey = new ElGamalKey();
                this.keyParser.CopyElGamalKey(ref elGamalKey);
                this.SetPublicKeyMaterial(elGamalKey);
            }
            if (f)
            {
                this.EncryptSecretData(d);
            }
        }

        /// <summary>
        /// Checks a candidate d by building an RSA key from it plus the public exponent and
        /// modulus. A fixed sample is passed through rsa.e and rsa.V and compared with the original
        /// via GS. A CryptographicException yields false.
        /// </summary>
        private bool CheckRsaSecretExponent(byte[] d)
        {
            try
            {
                RsaCipher rsa = new RsaCipher();
                RSAParameters rsaparameters = default(RSAParameters);
                rsaparameters.D = d;
                rsaparameters.Exponent = this.GetPublicExponent();
                rsaparameters.Modulus = this.GetModulus();
                rsa.F(rsaparameters);
                TextBuilder sample = new TextBuilder();
                sample.B("Hello Kitty");
                byte[] encrypted = rsa.e(sample.m());
                byte[] decrypted = rsa.V(encrypted);
                return sample.GS(decrypted);
            }
            catch (CryptographicException)
            {
            }
            return false;
        }

        /// <summary>
        /// Version 3 RSA only, with values taken in the order d, p, q, u and without the p/q
        /// reordering of the version 4 path. Each value gets its own CFB cipher. The first cipher
        /// uses the new IV, and each later one uses the last IV-length bytes of the previous
        /// ciphertext.
        /// </summary>
        private void EncryptV3SecretData(string d)
        {
            if (this.GetAlgorithm() != 1)
            {
                throw new EdiException(109, "Version 3 key packet only support RSA public-key algorithm.");
            }
            // The usage is set to the algorithm id, the form WriteBody writes alone. This happens
            // outside the try, so it stays changed even if encryption then fails.
            this.SetS2kUsage(this.GetPrime());
            try
            {
                FileContent key = new FileContent();
                TextBuilder passphrase = new TextBuilder();
                CryptoUtil.D(passphrase, d);
                RsaCipher hash = CryptoUtil.p(1);
                CryptoUtil.m(hash, passphrase.m(), passphrase.H());
                CryptoUtil.H(hash, key);
                TextBuilder iv = new TextBuilder();
                TextBuilder nextIv = new TextBuilder();
                CryptoUtil.X(iv, CryptoUtil.t(this.GetPrime()) / 8);
                RsaCipher cipherD = CryptoUtil.G(this.GetPrime(), key.w(), iv.m(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                TextBuilder encryptedD = new TextBuilder();
                encryptedD.i(cipherD.G(this.GetSecretD(), 0, this.GetSecretDLength(), true));
                // nextIv comes from the ciphertext just produced, and iv keeps the first IV for
                // the blob's prefix.
                nextIv.N(encryptedD.GP(encryptedD.H() - iv.H()), iv.H());
                RsaCipher cipherP = CryptoUtil.G(this.GetPrime(), key.w(), nextIv.m(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                TextBuilder encryptedP = new TextBuilder();
                encryptedP.i(cipherP.G(base.GetPrime(), 0, this.GetPrimeLength(), true));
                nextIv.N(encryptedP.GP(encryptedP.H() - iv.H()), iv.H());
                RsaCipher cipherQ = CryptoUtil.G(this.GetPrime(), key.w(), nextIv.m(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                TextBuilder encryptedQ = new TextBuilder();
                encryptedQ.i(cipherQ.G(base.GetSubgroupOrder(), 0, this.GetSubgroupOrderLength(), true));
                nextIv.N(encryptedQ.GP(encryptedQ.H() - iv.H()), iv.H());
                RsaCipher cipherU = CryptoUtil.G(this.GetPrime(), key.w(), nextIv.m(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                TextBuilder encryptedU = new TextBuilder();
                encryptedU.i(cipherU.G(this.GetSubgroupOrder(), 0, this.GetInverseULength(), true));
                // secretData becomes the IV, then for each value the OpenPgpPacket.t output
                // followed by its ciphertext.
                this.secretData.a();
                this.secretData.H(iv.m(), iv.H());
                OpenPgpPacket.t(this.secretData, this.GetSecretD(), this.GetSecretDLength());
                this.secretData.H(encryptedD.m(), encryptedD.H());
                OpenPgpPacket.t(this.secretData, base.GetPrime(), this.GetPrimeLength());
                this.secretData.H(encryptedP.m(), encryptedP.H());
                OpenPgpPacket.t(this.secretData, base.GetSubgroupOrder(), this.GetSubgroupOrderLength());
                this.secretData.H(encryptedQ.m(), encryptedQ.H());
                OpenPgpPacket.t(this.secretData, this.GetSubgroupOrder(), this.GetInverseULength());
                this.secretData.H(encryptedU.m(), encryptedU.H());
                TextBuilder plain = new TextBuilder();
                // This serialization of the plain values feeds only the CryptoUtil.H value
                // appended last. DecryptV3SecretData compares its final 2 bytes against that
                // value.
                OpenPgpPacket.F(plain, this.GetSecretD(), this.GetSecretDLength());
                OpenPgpPacket.F(plain, base.GetPrime(), this.GetPrimeLength());
                OpenPgpPacket.F(plain, base.GetSubgroupOrder(), this.GetSubgroupOrderLength());
                OpenPgpPacket.F(plain, this.GetSubgroupOrder(), this.GetInverseULength());
                CryptoUtil.H(plain.m(), plain.H(), this.secretData);
                ((OpenPgpPacket)this).m();
            }
            catch (Exception e)
            {
                // Failures surface as error 123.
                throw new EdiException(e, 123, CryptoUtil.NO(123));
            }
        }

        /// <summary>
        /// Only versions 3 and 4 pass; anything else throws error 108 with the version in the
        /// message.
        /// </summary>
        private void CheckVersion(int d)
        {
            if (d != 3 && d != 4)
            {
                TextBuilder message = new TextBuilder();
                message.B("Do not support version ");
                message.l(d);
                message.G(" secret key or secret-subkey packet");
                throw new EdiException(108, message.w());
            }
        }

        /// <summary>
        /// Builds BigNumbers from the base's prime and subgroupOrder buffers and returns true when
        /// gi gives a negative result.
        /// </summary>
        private bool IsPrimeLessThanSubgroupOrder()
        {
            BigNumber p = new BigNumber(1, this.prime.m());
            BigNumber q = new BigNumber(1, this.subgroupOrder.m());
            return p.gi(q) < 0;
        }

        /// <summary>
        /// Writes into n the CryptoUtil.w bytes of d combined with f through BigNumber.D. It is
        /// called as (p, q) when storing an RSA key and as (q, p) when q is written first.
        /// </summary>
        private void ComputeInverse(TextBuilder d, TextBuilder f, TextBuilder n)
        {
            BigNumber value = new BigNumber(1, d.m());
            value = value.D(new BigNumber(1, f.m()));
            n.i(CryptoUtil.w(value));
        }

        private bool HasKeyParser()
        {
            return this.keyParser != null;
        }

        /// <summary>
        /// Appends usage, algorithm and secret values to jfb and returns its text. Secret values
        /// are printed only when d or x is non-empty, otherwise only the secretData length. A key
        /// holding only eccSecretKey therefore shows the encrypted-data line.
        /// </summary>
        public override string ToString()
        {
            // The returned string is discarded, and this method reads jfb at the end.
            base.ToString();
            this.jfb.G("\r\n\tS2K Usage: ");
            this.jfb.l(this.GetExpireDays());
            this.jfb.G("\r\n\tSecret-Key Encryption: ");
            if (this.GetExpireDays() == 0)
            {
                this.jfb.G("Unencrypted");
            }
            else if (this.GetExpireDays() == 254 || this.GetExpireDays() == 255)
            {
                this.jfb.G("\r\n\t\tSymmetric Alg: ");
                this.jfb.G(CryptoUtil.NZ(this.GetPrime()));
                this.jfb.G("\r\n\t\tS2K: ");
                this.jfb.G(this.s2k.ToString());
            }
            else
            {
                this.jfb.G("\r\n\t\tSymmetric Alg: ");
                this.jfb.G(CryptoUtil.NZ(this.GetPrime()));
            }
            if (this.GetSecretDLength() > 0 || this.GetExponentXLength() > 0)
            {
                switch (this.GetAlgorithm())
                {
                    case 1:
                    case 2:
                    case 3:
                        this.jfb.G("\r\n\td: ");
                        CryptoUtil.S(this.GetSecretD(), this.GetSecretDLength(), this.jfb);
                        this.jfb.G("\r\n\tp: ");
                        CryptoUtil.S(base.GetPrime(), this.GetPrimeLength(), this.jfb);
                        this.jfb.G("\r\n\tq: ");
                        CryptoUtil.S(base.GetSubgroupOrder(), this.GetSubgroupOrderLength(), this.jfb);
                        this.jfb.G("\r\n\tu: ");
                        CryptoUtil.S(this.GetSubgroupOrder(), this.GetInverseULength(), this.jfb);
                        break;
                    case 16:
                    case 17:
                        this.jfb.G("\r\n\tx: ");
                        CryptoUtil.S(this.GetExponentX(), this.GetExponentXLength(), this.jfb);
                        break;
                    case 18:
                    case 19:
                    case 22:
                        this.jfb.G("\r\n\tsk: ");
                        CryptoUtil.S(this.GetEccSecretKey(), this.GetEccSecretKeyLength(), this.jfb);
                        break;
                    default:
                        this.jfb.G("\r\n\tUnsupported public-key algorithm");
                        break;
                }
            }
            else
            {
                this.jfb.G("\r\n\t[Encrypted Data] len: ");
                this.jfb.l(this.secretData.H());
            }
            return this.jfb.w();
        }

        /// <summary>
        /// After the base copy, secret fields are copied only when d's G() is 7 or 5. A parser is
        /// recreated through CopyFrom rather than shared, and a source without one clears this
        /// packet's parser.
        /// </summary>
        public override void CopyFieldsFrom(PublicKeyPacket d)
        {
            base.CopyFieldsFrom(d);
            if (((OpenPgpPacket)d).G() == 7 || ((OpenPgpPacket)d).G() == 5)
            {
                SecretKeyPacket other = (SecretKeyPacket)d;
                this.s2kUsage = other.s2kUsage;
                this.symmetricAlgorithm = other.symmetricAlgorithm;
                this.s2k.o(other.s2k);
                this.secretData.Gr(other.secretData);
                this.secretD.Gr(other.secretD);
                this.inverseU.Gr(other.inverseU);
                this.exponentX.Gr(other.exponentX);
                this.eccSecretKey.Gr(other.eccSecretKey);
                this.bodyLength = other.bodyLength;
                if (other.keyParser != null)
                {
                    this.keyParser = new SecretKeyParser();
                    this.keyParser.CopyFrom(other.keyParser);
                    return;
                }
                this.keyParser = null;
            }
        }
    }
}
