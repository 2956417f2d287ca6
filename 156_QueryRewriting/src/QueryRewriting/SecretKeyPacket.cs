/*
 * Models an OpenPGP secret-key packet (tag 5, or tag 7 in the subkey subclass) on top of the
 * public-key packet it extends. It adds the S2K usage byte, the cipher and AEAD algorithm IDs, the
 * S2K specifier and the protected secret bytes. ParseBody and WriteBody move these fields to and
 * from the packet body, the public accessors call Parse before reading a field, and setters call
 * base.StartWriting. DecryptSecret turns encryptedData into per-algorithm cleartext buffers, and
 * ProtectSecretData takes the reverse path. A key loaded through UnlockKey is handled by a
 * PrivateKeyEncoder instead, and ExportSecret writes either form to a file.
 */
using System;
using System.Security.Cryptography;
namespace QueryRewriting
{
    /// <summary>
    /// Several accessors hide base members of the same name, so this.GetVersion() returns the S2K
    /// usage while base.GetVersion() returns the packet version. Likewise this.GetTag() returns
    /// secretU while ((Packet)this).GetTag() returns the packet tag, and this.StartWriting()
    /// returns an int while base.StartWriting() is the call the setters make. Read each call's
    /// receiver carefully before changing one.
    /// </summary>
    internal class SecretKeyPacket : PublicKeyPacket
    {
        /// <summary>
        /// S2K usage byte: 0 means unprotected, 254 a SHA-1 check, 255 a 16-bit checksum and 253
        /// AEAD, matching the labels ToString prints; ParseBody reads any other value as the
        /// symmetric algorithm ID itself.
        /// </summary>
        private int s2kUsage;
        /// <summary>
        /// Cipher ID protecting the secret data; ParseBody sets it to 0 for usage 0 and copies the
        /// usage byte into it for legacy usage values.
        /// </summary>
        private int symmetricAlgorithm;
        /// <summary>
        /// AEAD algorithm ID, read and written only when s2kUsage is 253; it selects the nonce and
        /// tag sizes and is part of the info bytes in DeriveAeadKey.
        /// </summary>
        private int aeadAlgorithm;
        /// <summary>
        /// Offset at which the secret fields begin, recorded right after the public part by both
        /// WriteBody and ParseBody.
        /// </summary>
        private int publicLength;
        /// <summary>
        /// Set by UnlockKey or copied in CopyKeyFrom; while non-null, DecryptSecret,
        /// EncryptSecretData and ExportSecret go through it instead of encryptedData.
        /// </summary>
        private PrivateKeyEncoder encoder;
        /// <summary>
        /// Serialized and parsed only for usages 253, 254 and 255; the AEAD branch of
        /// ProtectSecretData resets its type and salt, while the 254 and 255 branches reuse it as
        /// stored.
        /// </summary>
        private S2kSpecifier s2k = new S2kSpecifier();
        /// <summary>
        /// Secret bytes exactly as they follow the S2K fields in the body: IV or nonce first, then
        /// ciphertext, or for usage 0 the serialized secret values with their checksum.
        /// </summary>
        private TextBuilder2 encryptedData = new TextBuilder2();
        /// <summary>
        /// RSA secret d, filled by DecryptSecret, DecryptVersion3Secret or SetPublicKeyParameters.
        /// </summary>
        private TextBuilder2 secretD = new TextBuilder2();
        /// <summary>
        /// RSA value u, kept after p and q; SetPublicKeyParameters fills it through ComputeInverse
        /// rather than from the input parameters.
        /// </summary>
        private TextBuilder2 secretU = new TextBuilder2();
        /// <summary>
        /// Secret x shared by DSA (17) and ElGamal (16).
        /// </summary>
        private TextBuilder2 secretX = new TextBuilder2();
        /// <summary>
        /// Secret scalar for algorithm IDs 18, 19, 22 and 25 to 28; for 25 to 28 it is stored and
        /// written without MPI framing.
        /// </summary>
        private TextBuilder2 ecSecret = new TextBuilder2();
        /// <summary>
        /// Holds the passphrase handed to EncryptSecretData, later passed to
        /// PrivateKeyEncoder.ProtectKey by ExportSecret.
        /// </summary>
        private TextBuilder2 passphraseBuffer = new TextBuilder2();
        /// <summary>
        /// Defaults give a tag-5 packet with usage 254, symmetric algorithm ID 3, no AEAD algorithm
        /// and no encoder.
        /// </summary>
        public SecretKeyPacket()
        {
            this.SetTag(5);
            s2kUsage = 254;
            symmetricAlgorithm = 3;
            this.aeadAlgorithm = 0;
            publicLength = 0;
            encoder = null;
        }
        /// <summary>
        /// Returns the S2K usage byte, not the packet version.
        /// </summary>
        public int GetVersion()
        {
            Parse();
            int value = s2kUsage;
            return value;
        }
        /// <summary>
        /// Calls base.StartWriting only when the usage actually changes, so setting the current
        /// value again does nothing.
        /// </summary>
        public void SetUsage(int usage)
        {
            bool same = s2kUsage == usage;
            if (!same)
            {
                s2kUsage = usage;
                base.StartWriting();
            }
        }
        /// <summary>
        /// Returns the symmetric algorithm ID after parsing; used throughout this class as the
        /// cipher argument.
        /// </summary>
        public int IsSubpacket()
        {
            Parse();
            int value = symmetricAlgorithm;
            return value;
        }
        /// <summary>
        /// Same change-only pattern as SetUsage, for the cipher ID.
        /// </summary>
        public void SetSymmetricAlgorithm(int algorithm)
        {
            bool same = symmetricAlgorithm == algorithm;
            if (!same)
            {
                symmetricAlgorithm = algorithm;
                base.StartWriting();
            }
        }
        /// <summary>
        /// Returns the AEAD algorithm ID after parsing.
        /// </summary>
        public int GetLength()
        {
            Parse();
            int value = this.aeadAlgorithm;
            return value;
        }
        public void SetAeadAlgorithm(int algorithm)
        {
            bool same = this.aeadAlgorithm == algorithm;
            if (!same)
            {
                this.aeadAlgorithm = algorithm;
                base.StartWriting();
            }
        }
        /// <summary>
        /// Returns the s2k field after parsing; ProtectSecretData derives usage 254 and 255 keys
        /// through it and DecryptSecret checks it for the GNU dummy form.
        /// </summary>
        public S2kSpecifier StartReading()
        {
            Parse();
            S2kSpecifier value = s2k;
            return value;
        }
        /// <summary>
        /// IsWriting and GetModulusLength expose the secretD buffer (RSA d) and are passed together
        /// to WriteMpiValue, WriteMpi and AppendEncodedBytes.
        /// </summary>
        public byte[] IsWriting()
        {
            Parse();
            byte[] value = this.secretD.Y();
            return value;
        }
        public int GetModulusLength()
        {
            Parse();
            int value = this.secretD.S();
            return value;
        }
        /// <summary>
        /// Unlike SetUsage, the setters for secret buffers call base.StartWriting on every call,
        /// even when the bytes are unchanged.
        /// </summary>
        public void SetSecretD(byte[] data, int length)
        {
            this.secretD.t(data, length);
            base.StartWriting();
        }
        /// <summary>
        /// Hides the base GetTag and returns secretU; code needing the packet tag casts to Packet
        /// first, as DeriveAeadKey and ProcessAead do.
        /// </summary>
        public byte[] GetTag()
        {
            Parse();
            byte[] value = secretU.Y();
            return value;
        }
        public int GetSecretULength()
        {
            Parse();
            int value = secretU.S();
            return value;
        }
        /// <summary>
        /// Stores into secretU, the RSA u buffer; SetPublicKeyParameters uses it for the computed
        /// u.
        /// </summary>
        public void SetEcPoint(byte[] data, int length)
        {
            secretU.t(data, length);
            base.StartWriting();
        }
        /// <summary>
        /// GetExponentLength and the int-returning StartWriting expose secretX, the DSA or ElGamal
        /// secret.
        /// </summary>
        public byte[] GetExponentLength()
        {
            Parse();
            byte[] value = secretX.Y();
            return value;
        }
        public int StartWriting()
        {
            Parse();
            int value = secretX.S();
            return value;
        }
        public void SetSecretX(byte[] data, int length)
        {
            secretX.t(data, length);
            base.StartWriting();
        }
        /// <summary>
        /// GetGeneratorLength and the parameterless GetPublicKeyParameters expose ecSecret;
        /// base.GetPublicKeyParameters is a different member that returns the public parameters
        /// object.
        /// </summary>
        public byte[] GetGeneratorLength()
        {
            Parse();
            byte[] value = ecSecret.Y();
            return value;
        }
        public int GetPublicKeyParameters()
        {
            Parse();
            int value = ecSecret.S();
            return value;
        }
        public void SetEcSecretKey(byte[] data, int length)
        {
            ecSecret.t(data, length);
            base.StartWriting();
        }
        /// <summary>
        /// Calls GetBytes before Parse and returns publicLength, which both WriteBody and ParseBody
        /// set to the offset of the secret fields.
        /// </summary>
        public override int GetBaseExpirationDays()
        {
            ((Packet)(this)).GetBytes();
            Parse();
            int value = publicLength;
            return value;
        }
        /// <summary>
        /// True when cleartext secrets are present. Because &amp;&amp; binds tighter than ||, RSA
        /// needs both d and u, while a non-empty x or EC scalar counts alone; RSA d without u
        /// yields false.
        /// </summary>
        public bool GetPublicValueLength()
        {
            bool value = GetModulusLength() > 0 && this.GetSecretULength() > 0 || this.StartWriting() > 0 || GetPublicKeyParameters() > 0;
            return value;
        }
        /// <summary>
        /// Returns the public parameters object with its secret members filled in for the packet's
        /// algorithm, decrypting first with passphrase when no cleartext is present. The boxed
        /// result is a struct or object of the type the algorithm implies.
        /// </summary>
        public object DecryptSecretParameters(string passphrase)
        {
            // Decrypts only when cleartext is missing, so once the key is unlocked the passphrase
            // argument is not used.
            bool flag = this.GetPublicValueLength();
            if (!flag)
            {
                this.DecryptSecret(passphrase);
            }
            // Starts from the public parameters and adds only the secret members; each cast
            // assumes the base stored the type matching the algorithm.
            object parameters = base.GetPublicKeyParameters();
            this.CheckVersion(base.GetVersion());
            // IsReading() supplies the public-key algorithm ID, the same value the default branch
            // names through GetPublicKeyName.
            switch (this.IsReading())
            {
                case 1:
                case 2:
                case 3:
                    {
                        RSAParameters rsa;
                        rsa = default(RSAParameters);
                        rsa = (RSAParameters)parameters;
                        // P and Q come from the base Prime and SubgroupOrder buffers, not from
                        // this class.
                        rsa.D = this.IsWriting();
                        rsa.P = this.GetPrime();
                        rsa.Q = this.GetSubgroupOrder();
                        object rsaResult = rsa;
                        return rsaResult;
                    }
                case 17:
                    {
                        DSAParameters dsa;
                        dsa = default(DSAParameters);
                        dsa = (DSAParameters)parameters;
                        dsa.X = this.GetExponentLength();
                        object dsaResult = dsa;
                        return dsaResult;
                    }
                case 16:
                    {
                        // When CryptoSettings.evv is set, ElGamal is refused with error 109 before
                        // any cast.
                        flag = !CryptoSettings.evv;
                        if (!flag)
                        {
                            throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                        }
                        ElGamalKeyParams elGamal;
                        elGamal = (ElGamalKeyParams)parameters;
                        elGamal.a = this.GetExponentLength();
                        object elGamalResult = elGamal;
                        return elGamalResult;
                    }
                case 18:
                    {
                        EcKey ecdh;
                        ecdh = (EcKey)parameters;
                        // When ecdh.m() is true the scalar goes into j after the StringHelper2.l
                        // and HM steps that SetPublicKeyParameters also applies; otherwise it goes
                        // into fzp.
                        flag = !ecdh.m();
                        if (!flag)
                        {
                            ecdh.j = StringHelper2.l(this.GetGeneratorLength());
                            StringHelper2.HM(ecdh.j);
                        }
                        else
                        {
                            ecdh.fzp = this.GetGeneratorLength();
                        }
                        object ecdhResult = ecdh;
                        return ecdhResult;
                    }
                case 19:
                    {
                        EcKey ecdsa;
                        ecdsa = (EcKey)parameters;
                        // ECDSA keys always receive the scalar in fzp.
                        ecdsa.fzp = this.GetGeneratorLength();
                        object ecdsaResult = ecdsa;
                        return ecdsaResult;
                    }
                case 22:
                case 25:
                case 26:
                case 27:
                case 28:
                    {
                        // IDs 22 and 25 to 28 receive the scalar in j with no transform.
                        EcKey edwards;
                        edwards = (EcKey)parameters;
                        edwards.j = this.GetGeneratorLength();
                        object edwardsResult = edwards;
                        return edwardsResult;
                    }
                default:
                    {
                        // Unknown algorithm IDs raise error 109 with the algorithm name in the
                        // message.
                        TextBuilder2 message;
                        message = new TextBuilder2();
                        message.V("Unsupport public-key algorithms: ");
                        message.R(PgpHelpers.GetPublicKeyName(this.IsReading()));
                        throw new PgpException(109, message.b());
                    }
            }
        }
        /// <summary>
        /// Stores the public values through the base, then copies the matching secret values into
        /// this packet's buffers. The algorithm argument selects the branch, but the error message
        /// names the algorithm from IsReading().
        /// </summary>
        public override void SetPublicKeyParameters(int algorithm, object parameters)
        {
            base.SetPublicKeyParameters(algorithm, parameters);
            // RSA is matched only as ID 1 here, whereas DecryptSecretParameters, ProtectSecretData
            // and DecryptSecret also accept 2 and 3.
            bool flag = !(algorithm == 1);
            if (!flag)
            {
                RSAParameters rsa;
                rsa = default(RSAParameters);
                rsa = (RSAParameters)parameters;
                TextBuilder2 inverse;
                inverse = new TextBuilder2();
                // A null D, P or Q throws NullReferenceException when its Length is read.
                this.SetSecretD(rsa.D, rsa.D.Length);
                this.SetPrime(rsa.P, rsa.P.Length);
                this.SetSubgroupOrder(rsa.Q, rsa.Q.Length);
                // u is not read from the parameters; ComputeInverse derives it from Prime and
                // SubgroupOrder, so SetPrime and SetSubgroupOrder must run first.
                this.ComputeInverse(Prime, this.SubgroupOrder, inverse);
                this.SetEcPoint(inverse.Y(), inverse.S());
            }
            else
            {
                flag = !(algorithm == 17);
                if (!flag)
                {
                    DSAParameters dsa;
                    dsa = default(DSAParameters);
                    dsa = (DSAParameters)parameters;
                    // DSA stores only X.
                    this.SetSecretX(dsa.X, dsa.X.Length);
                }
                else
                {
                    flag = !(algorithm == 16);
                    if (!flag)
                    {
                        // Same ElGamal refusal as in DecryptSecretParameters.
                        flag = !CryptoSettings.evv;
                        if (!flag)
                        {
                            throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                        }
                        ElGamalKeyParams elGamal;
                        elGamal = (ElGamalKeyParams)parameters;
                        this.SetSecretX(elGamal.a, elGamal.a.Length);
                    }
                    else
                    {
                        // IDs 22, 18 and 19 share this path: yR() true stores j as is; otherwise
                        // m() chooses between the transformed j and fzp, matching where
                        // DecryptSecretParameters puts them back.
                        flag = algorithm != 22 && algorithm != 18 && !(algorithm == 19);
                        if (!flag)
                        {
                            EcKey ecKey;
                            ecKey = (EcKey)parameters;
                            flag = !ecKey.yR();
                            if (!flag)
                            {
                                this.SetEcSecretKey(ecKey.j, ecKey.j.Length);
                            }
                            else
                            {
                                flag = !ecKey.m();
                                if (!flag)
                                {
                                    byte[] reversed;
                                    reversed = StringHelper2.l(ecKey.j);
                                    StringHelper2.HM(reversed);
                                    this.SetEcSecretKey(reversed, reversed.Length);
                                }
                                else
                                {
                                    this.SetEcSecretKey(ecKey.fzp, ecKey.fzp.Length);
                                }
                            }
                        }
                        else
                        {
                            // IDs 25 to 28 store j as is.
                            flag = algorithm != 25 && algorithm != 26 && algorithm != 27 && !(algorithm == 28);
                            if (!flag)
                            {
                                EcKey edwards;
                                edwards = (EcKey)parameters;
                                this.SetEcSecretKey(edwards.j, edwards.j.Length);
                            }
                            else
                            {
                                TextBuilder2 message;
                                message = new TextBuilder2();
                                message.V("Unsupport public-key algorithms: ");
                                message.R(PgpHelpers.GetPublicKeyName(this.IsReading()));
                                throw new PgpException(109, message.b());
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Protects cleartext secrets with passphrase. The packet version must be 3, 4 or 6, and
        /// cleartext must be present, otherwise error 508. The passphrase is also kept in
        /// passphraseBuffer for ExportSecret before the work passes to the encoder or to
        /// ProtectSecretData.
        /// </summary>
        public void EncryptSecretData(string passphrase)
        {
            this.CheckVersion(base.GetVersion());
            bool flag = this.GetPublicValueLength();
            if (!flag)
            {
                throw new PgpException(508, "Have not decrypted.");
            }
            this.passphraseBuffer.V(passphrase);
            flag = !this.HasEncoder();
            if (!flag)
            {
                this.ProtectWithEncoder(passphrase);
            }
            else
            {
                this.ProtectSecretData(passphrase);
            }
        }
        /// <summary>
        /// Rebuilds encryptedData from the cleartext buffers. Version 3 goes to
        /// EncryptVersion3Secret; other versions serialize the secrets, append a check value chosen
        /// by the usage byte and then encrypt according to the usage. Any failure inside the try
        /// block, an unsupported algorithm included, is rethrown as error 123.
        /// </summary>
        private void ProtectSecretData(string passphrase)
        {
            bool flag = !(base.GetVersion() == 3);
            if (!flag)
            {
                // Version 3 needs a non-empty passphrase unless the usage is already 0; otherwise
                // error 122.
                flag = !PgpHelpers.IsNullOrEmpty(passphrase) || this.GetVersion() == 0;
                if (!flag)
                {
                    throw new PgpException(122, PgpHelpers.GetErrorText(122));
                }
                this.EncryptVersion3Secret(passphrase);
            }
            else
            {
                // For later versions the passphrase decides protection: an empty one forces usage
                // 0 (stored unencrypted), a passphrase on an unprotected key switches usage to
                // 254, and any other existing usage is kept.
                flag = !PgpHelpers.IsNullOrEmpty(passphrase);
                if (!flag)
                {
                    this.SetUsage(0);
                }
                else
                {
                    flag = !(this.GetVersion() == 0);
                    if (!flag)
                    {
                        this.SetUsage(254);
                    }
                }
                TextBuilder2 data = new TextBuilder2();
                try
                {
                    switch (this.IsReading())
                    {
                        case 1:
                        case 2:
                        case 3:
                            {
                                // RSA writes d, then the two primes with the smaller first: if
                                // Prime is smaller, p, q and the stored u follow; otherwise q and
                                // p are swapped and u is recomputed from the swapped pair, so u
                                // matches the order written.
                                Packet.WriteMpiValue(data, this.IsWriting(), this.GetModulusLength());
                                flag = !this.IsPrimeLessThanSubgroupOrder();
                                if (!flag)
                                {
                                    Packet.WriteMpiValue(data, this.GetPrime(), this.GetPrimeLength());
                                    Packet.WriteMpiValue(data, this.GetSubgroupOrder(), this.GetSubgroupOrderLength());
                                    Packet.WriteMpiValue(data, this.GetTag(), this.GetSecretULength());
                                }
                                else
                                {
                                    TextBuilder2 inverse = new TextBuilder2();
                                    Packet.WriteMpiValue(data, this.GetSubgroupOrder(), this.GetSubgroupOrderLength());
                                    Packet.WriteMpiValue(data, this.GetPrime(), this.GetPrimeLength());
                                    this.ComputeInverse(this.SubgroupOrder, Prime, inverse);
                                    Packet.WriteMpiValue(data, inverse.Y(), inverse.S());
                                }
                                break;
                            }
                        case 16:
                        case 17:
                            {
                                // DSA and ElGamal write the single secret x as an MPI.
                                Packet.WriteMpiValue(data, this.GetExponentLength(), this.StartWriting());
                                break;
                            }
                        case 18:
                        case 19:
                        case 22:
                            {
                                // IDs 18, 19 and 22 write the scalar as an MPI, while IDs 25 to 28
                                // append the raw bytes without MPI framing, the form DecryptSecret
                                // reads back whole.
                                Packet.WriteMpiValue(data, this.GetGeneratorLength(), this.GetPublicKeyParameters());
                                break;
                            }
                        case 25:
                        case 26:
                        case 27:
                        case 28:
                            {
                                data.R(this.GetGeneratorLength(), this.GetPublicKeyParameters());
                                break;
                            }
                        default:
                            {
                                TextBuilder2 message;
                                message = new TextBuilder2();
                                message.V("Unsupport public-key algorithms: ");
                                message.R(PgpHelpers.GetPublicKeyName(this.IsReading()));
                                throw new PgpException(109, message.b());
                            }
                    }
                    // Check value by usage: 254 appends a SHA-1 digest (CreateHashAlgorithm(2)) of
                    // the serialized secrets, 253 appends nothing because the AEAD tag covers
                    // integrity, and every other usage, 0 and 255 included, appends the 16-bit
                    // checksum.
                    flag = !(this.GetVersion() == 254);
                    if (!flag)
                    {
                        CryptoEngine sha1;
                        sha1 = PgpHelpers.CreateHashAlgorithm(2);
                        PgpHelpers.FinishCipher(sha1, data.Y(), data.S());
                        PgpHelpers.CopyOutput(sha1, data);
                    }
                    else
                    {
                        flag = this.GetVersion() == 253;
                        if (!flag)
                        {
                            PgpHelpers.AppendChecksum16(data.Y(), data.S(), data);
                        }
                    }
                    // Usage 0 skips encryption, so the stored bytes are the serialized secrets
                    // plus checksum.
                    flag = this.GetVersion() == 0;
                    if (!flag)
                    {
                        flag = !(this.GetVersion() == 253);
                        if (!flag)
                        {
                            // AEAD: the S2K specifier is reset to type 4 with a fresh salt, the
                            // derived key is expanded by DeriveAeadKey, and a nonce sized for the
                            // AEAD algorithm is produced. The result is laid out as nonce followed
                            // by sealed output, the split DecryptSecret and ExportSecret rely on.
                            ByteBuffer3 derived;
                            derived = new ByteBuffer3();
                            this.s2k.SetType(4);
                            this.s2k.GenerateSalt();
                            int keyBits;
                            keyBits = PgpHelpers.GetCipherKeyBits(this.IsSubpacket());
                            this.s2k.DeriveKey(derived, passphrase, keyBits);
                            byte[] aeadKey;
                            aeadKey = this.DeriveAeadKey(derived.c(), keyBits);
                            ByteBuffer3 nonce;
                            nonce = new ByteBuffer3();
                            int nonceSize;
                            nonceSize = PgpHelpers.GetAeadNonceSize(this.aeadAlgorithm);
                            PgpHelpers.WriteCurveOid(nonce, nonceSize);
                            byte[] sealedData;
                            sealedData = this.ProcessAead(aeadKey, nonce.c(), data.Y(), false);
                            data.c();
                            data.R(nonce.c(), nonce.J());
                            data.R(sealedData, sealedData.Length);
                        }
                        else
                        {
                            ByteBuffer3 cipherKey;
                            cipherKey = new ByteBuffer3();
                            // Usages 254 and 255 derive the key through the stored S2K specifier
                            // with its existing salt; legacy cipher-ID usages use the MD5 digest
                            // (CreateHashAlgorithm(1)) of the passphrase bytes as the key.
                            flag = this.GetVersion() != 254 && !(this.GetVersion() == 255);
                            if (!flag)
                            {
                                this.StartReading().DeriveKey(cipherKey, passphrase, PgpHelpers.GetCipherKeyBits(this.IsSubpacket()));
                            }
                            else
                            {
                                ByteBuffer3 passphraseBytes;
                                passphraseBytes = new ByteBuffer3();
                                PgpHelpers.WriteStringBytes(passphraseBytes, passphrase);
                                CryptoEngine md5;
                                md5 = PgpHelpers.CreateHashAlgorithm(1);
                                PgpHelpers.FinishCipher(md5, passphraseBytes.c(), passphraseBytes.J());
                                PgpHelpers.CopyOutputStream(md5, cipherKey);
                            }
                            // The IV is one cipher block, the block size in bits over 8 (a 128-bit
                            // block gives 16 bytes), and is stored before the CFB ciphertext, with
                            // no padding.
                            ByteBuffer3 iv;
                            iv = new ByteBuffer3();
                            PgpHelpers.WriteCurveOid(iv, PgpHelpers.GetCipherBlockSize(this.IsSubpacket()) / 8);
                            CryptoEngine cipher;
                            cipher = PgpHelpers.CreateSymmetricCipher(this.IsSubpacket(), cipherKey.c(), iv.c(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                            TextBuilder2 encrypted;
                            encrypted = new TextBuilder2();
                            encrypted.S(cipher.EncryptAead(data.Y(), 0, data.S(), true));
                            data.c();
                            data.R(iv.c(), iv.J());
                            data.R(encrypted.Y(), encrypted.S());
                        }
                    }
                    // encryptedData is replaced only after the whole buffer is built, so an
                    // exception earlier leaves the old protected bytes in place.
                    this.encryptedData.t(data.Y(), data.S());
                    base.StartWriting();
                }
                catch (System.Exception ex)
                {
                    // Every failure here, including the unsupported-algorithm error from the
                    // switch, becomes error 123.
                    throw new PgpException(ex, 123, PgpHelpers.FormatErrorMessage(123, PgpException.D(ex)));
                }
            }
        }
        /// <summary>
        /// Reverses ProtectSecretData: it checks the inputs, decrypts encryptedData into plain,
        /// then parses plain into the per-algorithm cleartext buffers. A packet with an encoder is
        /// unlocked through ImportFromEncoder without re-protection.
        /// </summary>
        public void DecryptSecret(string passphrase)
        {
            this.CheckVersion(base.GetVersion());
            bool flag = !this.HasEncoder();
            if (!flag)
            {
                this.ImportFromEncoder(passphrase, false);
            }
            else
            {
                int usage = this.GetVersion();
                S2kSpecifier specifier = this.StartReading();
                // Usages 254 and 255 with a GNU dummy S2K carry no secret data, so the method
                // returns with nothing decrypted and the cleartext buffers untouched.
                flag = usage != 255 && usage != 254 || !specifier.IsGnuDummy();
                if (!flag)
                {
                    return;
                }
                // No encryptedData means nothing to decrypt: error 508.
                flag = this.encryptedData.S() > 0;
                if (!flag)
                {
                    throw new PgpException(508, "No secret key data.");
                }
                // A passphrase is required unless the usage is 0.
                flag = !PgpHelpers.IsNullOrEmpty(passphrase) || usage == 0;
                if (!flag)
                {
                    throw new PgpException(122, PgpHelpers.GetErrorText(122));
                }
                flag = !(base.GetVersion() == 3);
                if (!flag)
                {
                    this.DecryptVersion3Secret(passphrase);
                }
                else
                {
                    TextBuilder2 plain;
                    plain = new TextBuilder2();
                    try
                    {
                        // AEAD: encryptedData is split at nonceSize into nonce and sealed data,
                        // matching the layout ProtectSecretData writes; the key uses the
                        // symmetricAlgorithm field, the same value DeriveAeadKey puts in its info
                        // bytes.
                        flag = !(usage == 253);
                        if (!flag)
                        {
                            int keyBits;
                            keyBits = PgpHelpers.GetCipherKeyBits(this.symmetricAlgorithm);
                            ByteBuffer3 derived;
                            derived = new ByteBuffer3();
                            specifier.DeriveKey(derived, passphrase, keyBits);
                            byte[] aeadKey;
                            aeadKey = this.DeriveAeadKey(derived.c(), keyBits);
                            int nonceSize;
                            nonceSize = PgpHelpers.GetAeadNonceSize(this.aeadAlgorithm);
                            byte[] nonce;
                            nonce = StringHelper2.W(this.encryptedData.Y(), 0, nonceSize);
                            byte[] decrypted;
                            decrypted = this.ProcessAead(aeadKey, nonce, this.encryptedData.Rc(nonceSize), true);
                            plain.t(decrypted, decrypted.Length);
                        }
                        else
                        {
                            // All other usages, 0 included, are handed to
                            // PrivateKeyEncoder.DecryptPayload with the packet version, cipher,
                            // usage, S2K and passphrase.
                            PrivateKeyEncoder.DecryptPayload(base.GetVersion(), this.IsSubpacket(), usage, passphrase, specifier, this.encryptedData.Y(), this.encryptedData.S(), plain);
                        }
                        Packet reader;
                        reader = new Packet();
                        reader.AppendBytes(plain.Y(), plain.S());
                        // RSA reads d, p, q and u in the order ProtectSecretData writes them, so
                        // changing one side's order breaks the other.
                        switch (this.IsReading())
                        {
                            case 1:
                            case 2:
                            case 3:
                                {
                                    this.secretD.c();
                                    Prime.c();
                                    this.SubgroupOrder.c();
                                    this.secretU.c();
                                    reader.ReadMpi(this.secretD);
                                    reader.ReadMpi(Prime);
                                    reader.ReadMpi(this.SubgroupOrder);
                                    reader.ReadMpi(this.secretU);
                                    break;
                                }
                            case 16:
                            case 17:
                                {
                                    this.secretX.c();
                                    reader.ReadMpi(this.secretX);
                                    break;
                                }
                            case 18:
                            case 19:
                            case 22:
                                {
                                    this.ecSecret.c();
                                    reader.ReadMpi(this.ecSecret);
                                    break;
                                }
                            case 25:
                            case 26:
                            case 27:
                            case 28:
                                {
                                    // IDs 25 to 28 take the whole of plain as the scalar, since
                                    // ProtectSecretData writes them without framing.
                                    this.ecSecret.t(plain.Y(), plain.S());
                                    break;
                                }
                            default:
                                {
                                    TextBuilder2 message;
                                    message = new TextBuilder2();
                                    message.V("Unsupport public-key algorithms: ");
                                    message.R(PgpHelpers.GetPublicKeyName(this.IsReading()));
                                    throw new PgpException(109, message.b());
                                }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Every failure in this block, from a wrong passphrase to an unsupported
                        // algorithm, surfaces as error 122.
                        throw new PgpException(ex, 122, PgpHelpers.GetErrorText(122));
                    }
                }
            }
        }
        /// <summary>
        /// Switches the packet to the encoder-backed form: keyData is imported into a new
        /// PrivateKeyEncoder, then Packet.ResetState is called. Afterwards DecryptSecret,
        /// EncryptSecretData and ExportSecret all use the encoder.
        /// </summary>
        public void UnlockKey(string keyData)
        {
            this.encoder = new PrivateKeyEncoder();
            this.encoder.ImportPrivateKey(keyData);
            ((Packet)(this)).ResetState();
        }
        /// <summary>
        /// Acts only when an encoder is present: it unlocks it with passphrase, copies its key into
        /// the packet buffers, re-protects them with the same passphrase and marks the packet for
        /// rewriting.
        /// </summary>
        public void LoadKeyParameters(string passphrase)
        {
            bool flag = !this.HasEncoder();
            if (!flag)
            {
                this.ImportFromEncoder(passphrase, true);
                base.StartWriting();
            }
        }
        /// <summary>
        /// Writes the key through a PrivateKeyEncoder to fileName. A still-protected key is passed
        /// on in its protected form with no passphrase needed; a cleartext key is written from the
        /// existing encoder or rebuilt and protected with the stored passphrase.
        /// </summary>
        public void ExportSecret(string fileName, int protectionMode)
        {
            ByteBuffer3 output = new ByteBuffer3();
            // The protected case cuts IV, ciphertext and checksum out of encryptedData rather than
            // decrypting it.
            bool flag = this.GetPublicValueLength();
            if (!flag)
            {
                object publicParameters;
                publicParameters = base.GetPublicKeyParameters();
                TextBuilder2 iv;
                iv = new TextBuilder2();
                TextBuilder2 encrypted;
                encrypted = new TextBuilder2();
                TextBuilder2 checksum;
                checksum = new TextBuilder2();
                int version;
                version = base.GetVersion();
                int usage;
                usage = this.GetVersion();
                int symmetric;
                symmetric = this.IsSubpacket();
                int ivLength;
                flag = !(version == 3);
                // Version 3: the IV is the first cipher block of encryptedData; with usage 0 the
                // checksum is its last two bytes, and encrypted stays empty on this branch.
                if (!flag)
                {
                    ivLength = PgpHelpers.GetCipherBlockSize(symmetric) / 8;
                    iv.t(this.encryptedData.Y(), ivLength);
                    flag = !(usage == 0);
                    if (!flag)
                    {
                        checksum.t(this.encryptedData.Rc(this.encryptedData.S() - 2), 2);
                    }
                }
                else
                {
                    flag = !(version == 4);
                    if (!flag)
                    {
                        // Version 4 with usage 0 and at least two bytes takes the trailing
                        // checksum; otherwise the buffer is split at the nonce or IV length, e.g.
                        // with a 128-bit block cipher the first 16 bytes are the IV and the rest
                        // is encrypted.
                        flag = usage != 0 || this.encryptedData.S() < 2;
                        if (!flag)
                        {
                            checksum.t(this.encryptedData.Rc(this.encryptedData.S() - 2), 2);
                        }
                        else
                        {
                            flag = !(usage == 253);
                            if (!flag)
                            {
                                ivLength = PgpHelpers.GetAeadNonceSize(this.aeadAlgorithm);
                                iv.t(this.encryptedData.Y(), ivLength);
                                encrypted.S(this.encryptedData.Rc(ivLength));
                            }
                            else
                            {
                                ivLength = PgpHelpers.GetCipherBlockSize(symmetric) / 8;
                                iv.t(this.encryptedData.Y(), ivLength);
                                encrypted.S(this.encryptedData.Rc(ivLength));
                            }
                        }
                    }
                    else
                    {
                        // Every version other than 3 and 4 lands here, since CheckVersion is not
                        // called on this path.
                        throw new PgpException(112, "Convert v6 key is not supported yet.");
                    }
                }
                PrivateKeyEncoder keyEncoder;
                keyEncoder = new PrivateKeyEncoder();
                keyEncoder.SetCreationTime(this.GetBytes());
                keyEncoder.ExportOpenPgpNative(version, this.IsReading(), publicParameters, checksum.Y(), usage, symmetric, iv.Y(), this.s2k, encrypted.Y());
                keyEncoder.WriteKey(output);
            }
            else
            {
                // Cleartext keys: an existing encoder is written as is; otherwise a new one is
                // filled from DecryptSecretParameters, where the empty passphrase is never used
                // because cleartext is already present.
                flag = !this.HasEncoder();
                if (!flag)
                {
                    this.encoder.WriteKey(output);
                }
                else
                {
                    PrivateKeyEncoder keyEncoder;
                    keyEncoder = new PrivateKeyEncoder();
                    object keyParameters;
                    keyParameters = this.DecryptSecretParameters("");
                    flag = !(keyParameters is RSAParameters);
                    if (!flag)
                    {
                        RSAParameters rsa;
                        rsa = (RSAParameters)keyParameters;
                        // InverseQ comes from the stored u when Prime is smaller; otherwise P and
                        // Q are swapped and the value is recomputed from the swapped pair, the
                        // same ordering ProtectSecretData uses.
                        flag = !this.IsPrimeLessThanSubgroupOrder();
                        if (!flag)
                        {
                            rsa.InverseQ = this.GetTag();
                        }
                        else
                        {
                            rsa.P = ((RSAParameters)keyParameters).Q;
                            rsa.Q = ((RSAParameters)keyParameters).P;
                            TextBuilder2 inverse;
                            inverse = new TextBuilder2();
                            this.ComputeInverse(this.SubgroupOrder, Prime, inverse);
                            rsa.InverseQ = inverse.Y();
                        }
                        keyParameters = rsa;
                    }
                    keyEncoder.SetKeyMaterial(keyParameters);
                    keyEncoder.SetProtectionMode(protectionMode);
                    // Protection uses the passphrase collected by EncryptSecretData together with
                    // the caller's protectionMode.
                    keyEncoder.ProtectKey(this.passphraseBuffer.b());
                    keyEncoder.WriteKey(output);
                }
            }
            // Reached from every branch except the version-6 refusal, which throws before anything
            // is written.
            PgpHelpers.WriteFile(fileName, output.c(), output.J());
        }
        /// <summary>
        /// Decrypts the version 3 layout, in which each RSA value is CFB-encrypted separately
        /// between an IV block and a trailing two-byte checksum. Only algorithm ID 1 is accepted.
        /// The packet buffers are updated only after all steps succeed.
        /// </summary>
        private void DecryptVersion3Secret(string passphrase)
        {
            bool flag = this.IsReading() == 1;
            if (!flag)
            {
                throw new PgpException(109, "Version 3 key packet only support RSA public-key algorithm.");
            }
            try
            {
                TextBuilder2 iv = new TextBuilder2();
                TextBuilder2 body = new TextBuilder2();
                TextBuilder2 checksum = new TextBuilder2();
                // encryptedData splits into IV (block size over 8), body (the remainder minus 2)
                // and the 2-byte checksum; e.g. 200 bytes with a 64-bit cipher give 8, 190 and 2.
                iv.t(this.encryptedData.Y(), PgpHelpers.GetCipherBlockSize(this.IsSubpacket()) / 8);
                body.t(this.encryptedData.Rc(iv.S()), this.encryptedData.S() - iv.S() - 2);
                checksum.t(this.encryptedData.Rc(iv.S() + body.S()), 2);
                Packet reader = new Packet();
                reader.AppendBytes(body.Y(), body.S());
                TextBuilder2 dValue = new TextBuilder2();
                TextBuilder2 pValue = new TextBuilder2();
                TextBuilder2 qValue = new TextBuilder2();
                TextBuilder2 uValue = new TextBuilder2();
                TextBuilder2 buffer = new TextBuilder2();
                // The four values are read as stored, still encrypted, in the order d, p, q, u.
                reader.ReadMpiBits(dValue, false);
                reader.ReadMpiBits(pValue, false);
                reader.ReadMpiBits(qValue, false);
                reader.ReadMpiBits(uValue, false);
                // The key is the MD5 digest of the passphrase bytes.
                ByteBuffer3 cipherKey = new ByteBuffer3();
                ByteBuffer3 passphraseBytes = new ByteBuffer3();
                PgpHelpers.WriteStringBytes(passphraseBytes, passphrase);
                CryptoEngine md5 = PgpHelpers.CreateHashAlgorithm(1);
                PgpHelpers.FinishCipher(md5, passphraseBytes.c(), passphraseBytes.J());
                PgpHelpers.CopyOutputStream(md5, cipherKey);
                // Each value uses a fresh cipher whose IV is the last block of the previous
                // value's ciphertext; that block is taken from dValue before it is overwritten
                // with cleartext, so these steps must stay in this order.
                CryptoEngine cipher = PgpHelpers.CreateSymmetricCipher(this.IsSubpacket(), cipherKey.c(), iv.Y(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                buffer.c();
                buffer.S(cipher.DecryptAead(dValue.Y(), 0, dValue.S(), true));
                iv.t(dValue.Rc(dValue.S() - iv.S()), iv.S());
                dValue.ym(buffer);
                cipher = PgpHelpers.CreateSymmetricCipher(this.IsSubpacket(), cipherKey.c(), iv.Y(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                buffer.c();
                buffer.S(cipher.DecryptAead(pValue.Y(), 0, pValue.S(), true));
                iv.t(pValue.Rc(pValue.S() - iv.S()), iv.S());
                pValue.ym(buffer);
                cipher = PgpHelpers.CreateSymmetricCipher(this.IsSubpacket(), cipherKey.c(), iv.Y(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                buffer.c();
                buffer.S(cipher.DecryptAead(qValue.Y(), 0, qValue.S(), true));
                iv.t(qValue.Rc(qValue.S() - iv.S()), iv.S());
                qValue.ym(buffer);
                // u is last, so no IV is taken from its ciphertext.
                cipher = PgpHelpers.CreateSymmetricCipher(this.IsSubpacket(), cipherKey.c(), iv.Y(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                buffer.c();
                buffer.S(cipher.DecryptAead(uValue.Y(), 0, uValue.S(), true));
                uValue.ym(buffer);
                // The cleartext values are serialized again as MPIs so the checksum is computed
                // over the same form EncryptVersion3Secret sums.
                body.c();
                Packet.WriteMpiValue(body, dValue.Y(), dValue.S());
                Packet.WriteMpiValue(body, pValue.Y(), pValue.S());
                Packet.WriteMpiValue(body, qValue.Y(), qValue.S());
                Packet.WriteMpiValue(body, uValue.Y(), uValue.S());
                TextBuilder2 computed;
                computed = new TextBuilder2();
                PgpHelpers.AppendChecksum16(body.Y(), body.S(), computed);
                // The recomputed checksum is compared with the stored two bytes.
                flag = checksum.S(computed.Y(), computed.S());
                if (!flag)
                {
                    // On a mismatch the key is still accepted when dValue.S() is not a multiple of
                    // 8 and IsValidPrivateExponent passes; p, q and u are then cleared and only d
                    // is kept. Otherwise error 122.
                    flag = dValue.S() % 8 == 0 || !this.IsValidPrivateExponent(dValue.Y());
                    if (!flag)
                    {
                        pValue.c();
                        qValue.c();
                        uValue.c();
                    }
                    else
                    {
                        throw new PgpException(122, PgpHelpers.GetErrorText(122));
                    }
                }
                // The packet buffers are assigned only here, after every check, so a failure above
                // leaves Prime, SubgroupOrder, secretU and secretD as they were.
                this.Prime.ym(pValue);
                this.SubgroupOrder.ym(qValue);
                this.secretU.ym(uValue);
                this.secretD.ym(dValue);
            }
            catch (System.Exception ex)
            {
                // All failures, including the algorithm and checksum errors thrown inside the try,
                // are rethrown as error 122.
                throw new PgpException(ex, 122, PgpHelpers.GetErrorText(122));
            }
        }
        /// <summary>
        /// Delegates protection to the encoder when EncryptSecretData finds one.
        /// </summary>
        private void ProtectWithEncoder(string passphrase)
        {
            this.encoder.ProtectKey(passphrase);
        }
        /// <summary>
        /// Unlocks the encoder with passphrase and maps its key type (1 RSA, 2 DSA, 3 EC, 4
        /// ElGamal) onto SetPublicKeyParameters with the matching algorithm ID. EC keys keep the
        /// packet's current algorithm ID, and other key types import nothing. With protectAgain the
        /// imported cleartext is re-protected at once through ProtectSecretData.
        /// </summary>
        private void ImportFromEncoder(string passphrase, bool protectAgain)
        {
            this.encoder.UnprotectKey(passphrase);
            int keyType = this.encoder.GetKeyType();
            bool flag = !(keyType == 1);
            if (!flag)
            {
                RSAParameters rsa = default(System.Security.Cryptography.RSAParameters);
                this.encoder.ImportRsa(ref rsa);
                RandomSource.CA(ref rsa);
                this.SetPublicKeyParameters(1, rsa);
            }
            else
            {
                flag = !(keyType == 2);
                if (!flag)
                {
                    DSAParameters dsa = default(System.Security.Cryptography.DSAParameters);
                    this.encoder.ImportDsa(ref dsa);
                    RandomSource.Cl(ref dsa);
                    this.SetPublicKeyParameters(17, dsa);
                }
                else
                {
                    flag = !(keyType == 3);
                    if (!flag)
                    {
                        byte algorithm = this.IsReading();
                        EcKey ecKey = new EcKey();
                        this.encoder.ImportEcc(ref ecKey);
                        this.SetPublicKeyParameters(algorithm, ecKey);
                    }
                    else
                    {
                        flag = !(keyType == 4);
                        if (!flag)
                        {
                            // ElGamal is refused when CryptoSettings.evv is set, before anything
                            // is imported from the encoder.
                            flag = !CryptoSettings.evv;
                            if (!flag)
                            {
                                throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                            }
                            ElGamalKeyParams elGamal;
                            elGamal = new ElGamalKeyParams();
                            this.encoder.ImportElGamal(ref elGamal);
                            this.SetPublicKeyParameters(16, elGamal);
                        }
                    }
                }
            }
            flag = !protectAgain;
            if (!flag)
            {
                this.ProtectSecretData(passphrase);
            }
        }
        /// <summary>
        /// Tests d by an RSA round trip: a fixed sample is encrypted and decrypted with the
        /// packet's public exponent (IsCritical()) and modulus (base.GetTag()), and d passes when
        /// the result equals the sample. Only CryptographicException maps to false; other
        /// exceptions propagate.
        /// </summary>
        private bool IsValidPrivateExponent(byte[] exponent)
        {
            bool valid;
            try
            {
                CryptoEngine engine = new CryptoEngine();
                RSAParameters rsa;
                rsa = default(System.Security.Cryptography.RSAParameters);
                rsa.D = exponent;
                rsa.Exponent = this.IsCritical();
                rsa.Modulus = base.GetTag();
                engine.InitRsaParameters(rsa);
                TextBuilder2 sample = new TextBuilder2();
                sample.V("Hello Kitty");
                byte[] encrypted;
                encrypted = engine.RsaEncrypt(sample.Y());
                byte[] decrypted;
                decrypted = engine.RsaDecrypt(encrypted);
                bool same;
                same = sample.yq(decrypted);
                valid = same;
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                valid = false;
            }
            return valid;
        }
        /// <summary>
        /// Version 3 counterpart of DecryptVersion3Secret: it sets the usage byte to the cipher ID,
        /// derives the key as MD5 of the passphrase and encrypts d, p, q and u separately in CFB,
        /// each after the first using the last block of the previous ciphertext as its IV.
        /// </summary>
        private void EncryptVersion3Secret(string passphrase)
        {
            bool flag = this.IsReading() == 1;
            if (!flag)
            {
                throw new PgpException(109, "Version 3 key packet only support RSA public-key algorithm.");
            }
            // In version 3 the usage byte doubles as the cipher ID, which WriteBody and ParseBody
            // both treat as a legacy usage.
            this.SetUsage(this.IsSubpacket());
            try
            {
                ByteBuffer3 cipherKey = new ByteBuffer3();
                ByteBuffer3 passphraseBytes = new ByteBuffer3();
                PgpHelpers.WriteStringBytes(passphraseBytes, passphrase);
                CryptoEngine md5 = PgpHelpers.CreateHashAlgorithm(1);
                PgpHelpers.FinishCipher(md5, passphraseBytes.c(), passphraseBytes.J());
                PgpHelpers.CopyOutputStream(md5, cipherKey);
                TextBuilder2 iv = new TextBuilder2();
                TextBuilder2 chainIv = new TextBuilder2();
                // iv holds the initial block kept for the output, while chainIv carries the IV
                // from one value to the next.
                PgpHelpers.AppendCurveOid(iv, PgpHelpers.GetCipherBlockSize(this.IsSubpacket()) / 8);
                CryptoEngine cipher = PgpHelpers.CreateSymmetricCipher(this.IsSubpacket(), cipherKey.c(), iv.Y(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                TextBuilder2 encryptedD = new TextBuilder2();
                encryptedD.S(cipher.EncryptAead(this.IsWriting(), 0, this.GetModulusLength(), true));
                chainIv.t(encryptedD.Rc(encryptedD.S() - iv.S()), iv.S());
                TextBuilder2 encryptedP = new TextBuilder2();
                cipher = PgpHelpers.CreateSymmetricCipher(this.IsSubpacket(), cipherKey.c(), chainIv.Y(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                encryptedP.S(cipher.EncryptAead(this.GetPrime(), 0, this.GetPrimeLength(), true));
                chainIv.t(encryptedP.Rc(encryptedP.S() - iv.S()), iv.S());
                TextBuilder2 encryptedQ = new TextBuilder2();
                cipher = PgpHelpers.CreateSymmetricCipher(this.IsSubpacket(), cipherKey.c(), chainIv.Y(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                encryptedQ.S(cipher.EncryptAead(this.GetSubgroupOrder(), 0, this.GetSubgroupOrderLength(), true));
                chainIv.t(encryptedQ.Rc(encryptedQ.S() - iv.S()), iv.S());
                TextBuilder2 encryptedU = new TextBuilder2();
                cipher = PgpHelpers.CreateSymmetricCipher(this.IsSubpacket(), cipherKey.c(), chainIv.Y(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                encryptedU.S(cipher.EncryptAead(this.GetTag(), 0, this.GetSecretULength(), true));
                // Output layout: the IV, then for each of d, p, q and u the WriteMpi output for
                // the cleartext value followed by its ciphertext, then the checksum over the
                // cleartext MPIs.
                this.encryptedData.c();
                this.encryptedData.R(iv.Y(), iv.S());
                Packet.WriteMpi(this.encryptedData, this.IsWriting(), this.GetModulusLength());
                this.encryptedData.R(encryptedD.Y(), encryptedD.S());
                Packet.WriteMpi(this.encryptedData, this.GetPrime(), this.GetPrimeLength());
                this.encryptedData.R(encryptedP.Y(), encryptedP.S());
                Packet.WriteMpi(this.encryptedData, this.GetSubgroupOrder(), this.GetSubgroupOrderLength());
                this.encryptedData.R(encryptedQ.Y(), encryptedQ.S());
                Packet.WriteMpi(this.encryptedData, this.GetTag(), this.GetSecretULength());
                this.encryptedData.R(encryptedU.Y(), encryptedU.S());
                TextBuilder2 plain = new TextBuilder2();
                Packet.WriteMpiValue(plain, this.IsWriting(), this.GetModulusLength());
                Packet.WriteMpiValue(plain, this.GetPrime(), this.GetPrimeLength());
                Packet.WriteMpiValue(plain, this.GetSubgroupOrder(), this.GetSubgroupOrderLength());
                Packet.WriteMpiValue(plain, this.GetTag(), this.GetSecretULength());
                PgpHelpers.AppendChecksum16(plain.Y(), plain.S(), this.encryptedData);
                base.StartWriting();
            }
            catch (System.Exception ex)
            {
                // Any failure is rethrown as error 123.
                throw new PgpException(ex, 123, PgpHelpers.GetErrorText(123));
            }
        }
        /// <summary>
        /// Accepts packet versions 3, 4 and 6; any other raises error 108 naming the version.
        /// </summary>
        private void CheckVersion(int version)
        {
            bool supported = version == 3 || version == 4 || version == 6;
            if (!supported)
            {
                TextBuilder2 message = new TextBuilder2();
                message.V("Do not support version ");
                message.J(version);
                message.R(" secret key or secret-subkey packet");
                throw new PgpException(108, message.b());
            }
        }
        /// <summary>
        /// Compares Prime and SubgroupOrder as BigNumber values built from their bytes; true only
        /// when vX returns a negative result. ProtectSecretData and ExportSecret use it to choose
        /// the prime order.
        /// </summary>
        private bool IsPrimeLessThanSubgroupOrder()
        {
            BigNumber prime = new BigNumber(1, this.Prime.Y());
            BigNumber subgroupOrder = new BigNumber(1, this.SubgroupOrder.Y());
            bool less = prime.vX(subgroupOrder) < 0;
            return less;
        }
        /// <summary>
        /// Passes value and modulus to BigNumber.I and stores the encoded result through
        /// GetKeyPacketBytes; callers pass (Prime, SubgroupOrder) for the stored u and
        /// (SubgroupOrder, Prime) when the primes are swapped.
        /// </summary>
        private void ComputeInverse(TextBuilder2 value, TextBuilder2 modulus, TextBuilder2 result)
        {
            result.S(PgpHelpers.GetKeyPacketBytes(new BigNumber(1, value.Y()).I(new BigNumber(1, modulus.Y()))));
        }
        /// <summary>
        /// Builds four info bytes from the packet header byte, packet version, cipher ID and AEAD
        /// ID, then derives a key of keyBits rounded up to whole bytes, so the key is tied to those
        /// packet settings.
        /// </summary>
        private byte[] DeriveAeadKey(byte[] keyMaterial, int keyBits)
        {
            byte[] info = new byte[4];
            // The tag is read through the Packet cast because this class hides GetTag; OR 192
            // forms the new-format header byte, e.g. tag 5 gives 197 and tag 7 gives 199.
            info[0] = (byte)(((Packet)(this)).GetTag() | 192);
            info[1] = (byte)(base.GetVersion());
            info[2] = (byte)(this.IsSubpacket());
            info[3] = (byte)(this.aeadAlgorithm);
            // Length is keyBits rounded up to bytes: 256 bits give 32 bytes and 128 give 16.
            byte[] derived = PgpHelpers.DeriveKeyMaterial(3, info, CryptoSettings.a, keyMaterial, (keyBits + 7) / 8);
            return derived;
        }
        /// <summary>
        /// The associated data is the header byte followed by the public-key body from
        /// base.WriteBody, so the sealed secrets are bound to the public fields; changing them
        /// after protection makes AEAD decryption fail.
        /// </summary>
        private byte[] ProcessAead(byte[] key, byte[] nonce, byte[] data, bool decrypt)
        {
            TextBuilder2 header;
            header = new TextBuilder2();
            header.N((byte)(((Packet)(this)).GetTag() | 192));
            base.WriteBody(header);
            CryptoEngine cipher;
            cipher = PgpHelpers.CreateAeadCipher(this.symmetricAlgorithm, this.aeadAlgorithm, key, nonce, header.Y(), PgpHelpers.GetAeadTagSize(this.aeadAlgorithm), decrypt);
            byte[] result;
            bool encrypt = !decrypt;
            if (!encrypt)
            {
                result = cipher.DecryptBlockData(data, 0, data.Length, true);
            }
            else
            {
                result = cipher.EncryptBlockData(data, 0, data.Length, true);
            }
            return result;
        }
        /// <summary>
        /// Writes the public part, then the secret-key fields: usage byte, optional version 6 count
        /// byte, cipher ID, AEAD ID, optional S2K length byte, the S2K specifier and finally
        /// encryptedData. ParseBody reads the same fields in the same order, so the two must change
        /// together.
        /// </summary>
        protected internal override void WriteBody(TextBuilder2 output)
        {
            base.WriteBody(output);
            // Marks where the secret fields begin.
            this.publicLength = output.S();
            int countPosition;
            countPosition = 0;
            int s2kLengthPosition;
            // Usage 0 writes only the usage byte, with no cipher or S2K fields.
            bool flag = !(this.s2kUsage == 0);
            if (!flag)
            {
                Packet.WriteUInt(output, this.s2kUsage, 1);
            }
            else
            {
                flag = this.s2kUsage != 254 && this.s2kUsage != 255 && !(this.s2kUsage == 253);
                if (!flag)
                {
                    Packet.WriteUInt(output, this.s2kUsage, 1);
                    // Version 6 inserts a zero count byte after the usage, remembering the
                    // position just after it for the backfill at the end.
                    flag = !(base.GetVersion() == 6);
                    if (!flag)
                    {
                        Packet.WriteUInt(output, 0, 1);
                        countPosition = output.S();
                    }
                    Packet.WriteUInt(output, this.symmetricAlgorithm, 1);
                    flag = !(this.s2kUsage == 253);
                    if (!flag)
                    {
                        Packet.WriteUInt(output, this.aeadAlgorithm, 1);
                    }
                    s2kLengthPosition = 0;
                    // Version 6 adds a one-byte S2K length placeholder for usages 254 and 253,
                    // filled in once the specifier is written.
                    flag = !(base.GetVersion() == 6) || (this.s2kUsage != 254 && this.s2kUsage != 253);
                    if (!flag)
                    {
                        s2kLengthPosition = output.S();
                        Packet.WriteUInt(output, 0, 1);
                    }
                    Packet.WriteSerialized(output, this.s2k);
                    flag = s2kLengthPosition <= 0;
                    if (!flag)
                    {
                        // Backfills the S2K length: bytes written after the placeholder byte, so
                        // a 10-byte specifier gives 10.
                        Packet.WriteUIntAt(output, s2kLengthPosition, output.S() - s2kLengthPosition - 1, 1);
                    }
                }
                else
                {
                    // Legacy usages write only the cipher ID in the usage position; ParseBody
                    // copies the usage into symmetricAlgorithm, so the byte reads back the same.
                    Packet.WriteUInt(output, this.symmetricAlgorithm, 1);
                }
            }
            // A body needs protected bytes or an encoder; otherwise error 113.
            flag = this.encryptedData.S() > 0 || this.HasEncoder();
            if (!flag)
            {
                throw new PgpException(113, PgpHelpers.GetErrorText(113));
            }
            // dataPosition marks where encryptedData starts, for the version 6 count below.
            int dataPosition = output.S();
            output.R(this.encryptedData.Y(), this.encryptedData.S());
            flag = countPosition <= 0;
            if (!flag)
            {
                // The count byte sits one position before countPosition; it counts the S2K
                // parameter fields after it, up to the end of the IV (or AEAD nonce) that starts
                // the encrypted data.
                int ivLength = (this.s2kUsage == 253) ? PgpHelpers.GetAeadNonceSize(this.aeadAlgorithm) : PgpHelpers.GetCipherBlockSize(this.symmetricAlgorithm) / 8;
                Packet.WriteUIntAt(output, countPosition - 1, dataPosition - countPosition + ivLength, 1);
            }
        }
        /// <summary>
        /// Reads the fields WriteBody writes, in the same order, leaving the secrets still
        /// protected in encryptedData; only DecryptSecret or the setters fill the cleartext
        /// buffers.
        /// </summary>
        protected internal override void ParseBody()
        {
            base.ParseBody();
            // Records where the secret fields start in the body.
            this.publicLength = this.GetReadPosition();
            this.s2kUsage = this.ReadUInt(1);
            // Version 6 skips the count byte whenever the usage is non-zero.
            bool flag = !(this.Version == 6) || this.s2kUsage == 0;
            if (!flag)
            {
                this.ReadUInt(1);
            }
            flag = !(this.s2kUsage == 0);
            if (!flag)
            {
                this.symmetricAlgorithm = 0;
            }
            else
            {
                flag = this.s2kUsage != 254 && this.s2kUsage != 255 && !(this.s2kUsage == 253);
                if (!flag)
                {
                    this.symmetricAlgorithm = this.ReadUInt(1);
                    flag = !(this.s2kUsage == 253);
                    if (!flag)
                    {
                        this.aeadAlgorithm = this.ReadUInt(1);
                    }
                    flag = !(this.Version == 6) || (this.s2kUsage != 254 && this.s2kUsage != 253);
                    if (!flag)
                    {
                        // Version 6 skips the S2K length byte for usages 254 and 253, as WriteBody
                        // writes one only for those.
                        this.ReadUInt(1);
                    }
                    this.ReadFrom(this.s2k);
                }
                else
                {
                    // Any other usage value is the cipher ID itself.
                    this.symmetricAlgorithm = this.s2kUsage;
                }
            }
            this.encryptedData.c();
            // Everything after the S2K fields becomes encryptedData.
            this.ReadFixedBytes(this.encryptedData, -1);
        }
        private bool HasEncoder()
        {
            bool present = !(this.encoder == null);
            return present;
        }
        /// <summary>
        /// Adds S2K and secret details to descriptionBuffer after calling base.ToString(), whose
        /// return value is not used. When cleartext secrets are present their values are written
        /// out; otherwise only the encrypted length is shown.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            this.descriptionBuffer.R("\r\n\tS2K Usage: ");
            int usage = this.GetVersion();
            this.descriptionBuffer.J(usage);
            bool flag = !(usage == 0);
            if (!flag)
            {
                this.descriptionBuffer.R(" (Unencrypted)");
            }
            else
            {
                flag = !(usage == 254);
                if (!flag)
                {
                    this.descriptionBuffer.R(" (SHA1)");
                }
                else
                {
                    flag = !(usage == 255);
                    if (!flag)
                    {
                        this.descriptionBuffer.R(" (Checksum)");
                    }
                    else
                    {
                        flag = !(usage == 253);
                        if (!flag)
                        {
                            this.descriptionBuffer.R(" (AEAD)");
                        }
                    }
                }
            }
            this.descriptionBuffer.R("\r\n\tSecret-Key Encryption: ");
            flag = !(usage == 0);
            if (!flag)
            {
                this.descriptionBuffer.R("Unencrypted");
            }
            else
            {
                flag = usage != 254 && usage != 255 && !(usage == 253);
                if (!flag)
                {
                    this.descriptionBuffer.R("\r\n\t\tSymmetric Alg: ");
                    this.descriptionBuffer.R(PgpHelpers.GetSymmetricName(this.IsSubpacket()));
                    flag = !(usage == 253);
                    if (!flag)
                    {
                        this.descriptionBuffer.R("\r\n\t\tAEAD Alg: ");
                        this.descriptionBuffer.R(PgpHelpers.GetAeadName(this.aeadAlgorithm));
                    }
                    this.descriptionBuffer.R("\r\n\t\tS2K: ");
                    this.descriptionBuffer.R(this.s2k.ToString());
                }
                else
                {
                    this.descriptionBuffer.R("\r\n\t\tSymmetric Alg: ");
                    this.descriptionBuffer.R(PgpHelpers.GetSymmetricName(this.IsSubpacket()));
                }
            }
            // Unlike GetPublicValueLength, any non-empty d, x or EC scalar counts here, without
            // RSA u being needed.
            flag = this.GetModulusLength() <= 0 && this.StartWriting() <= 0 && !(this.GetPublicKeyParameters() > 0);
            if (!flag)
            {
                switch (this.IsReading())
                {
                    case 1:
                    case 2:
                    case 3:
                        this.descriptionBuffer.R("\r\n\td: ");
                        PgpHelpers.AppendEncodedBytes(this.IsWriting(), this.GetModulusLength(), this.descriptionBuffer);
                        this.descriptionBuffer.R("\r\n\tp: ");
                        PgpHelpers.AppendEncodedBytes(this.GetPrime(), this.GetPrimeLength(), this.descriptionBuffer);
                        this.descriptionBuffer.R("\r\n\tq: ");
                        PgpHelpers.AppendEncodedBytes(this.GetSubgroupOrder(), this.GetSubgroupOrderLength(), this.descriptionBuffer);
                        this.descriptionBuffer.R("\r\n\tu: ");
                        PgpHelpers.AppendEncodedBytes(this.GetTag(), this.GetSecretULength(), this.descriptionBuffer);
                        break;
                    case 16:
                    case 17:
                        this.descriptionBuffer.R("\r\n\tx: ");
                        PgpHelpers.AppendEncodedBytes(this.GetExponentLength(), this.StartWriting(), this.descriptionBuffer);
                        break;
                    case 18:
                    case 19:
                    case 22:
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                        this.descriptionBuffer.R("\r\n\tsk: ");
                        PgpHelpers.AppendEncodedBytes(this.GetGeneratorLength(), this.GetPublicKeyParameters(), this.descriptionBuffer);
                        break;
                    default:
                        this.descriptionBuffer.R("\r\n\tUnsupported public-key algorithm");
                        break;
                }
            }
            else
            {
                this.descriptionBuffer.R("\r\n\t[Encrypted Data] len: ");
                this.descriptionBuffer.J(this.encryptedData.S());
            }
            string text = this.descriptionBuffer.b();
            return text;
        }
        /// <summary>
        /// Copies the public part through the base, then the secret fields only when the source's
        /// packet tag is 5 or 7; that cast assumes such a source is a SecretKeyPacket. The encoder
        /// is copied into a new instance rather than shared, and set to null when the source has
        /// none.
        /// </summary>
        public override void CopyKeyFrom(PublicKeyPacket source)
        {
            base.CopyKeyFrom(source);
            bool flag = ((Packet)source).GetTag() != 7 && !(((Packet)source).GetTag() == 5);
            if (!flag)
            {
                SecretKeyPacket other;
                other = (SecretKeyPacket)source;
                this.s2kUsage = other.s2kUsage;
                this.symmetricAlgorithm = other.symmetricAlgorithm;
                this.aeadAlgorithm = other.aeadAlgorithm;
                this.s2k.CopyFrom(other.s2k);
                this.encryptedData.ym(other.encryptedData);
                this.secretD.ym(other.secretD);
                this.secretU.ym(other.secretU);
                this.secretX.ym(other.secretX);
                this.ecSecret.ym(other.ecSecret);
                this.publicLength = other.publicLength;
                flag = other.encoder == null;
                if (!flag)
                {
                    this.encoder = new PrivateKeyEncoder();
                    this.encoder.CopyFrom(other.encoder);
                }
                else
                {
                    this.encoder = null;
                }
            }
        }
    }
    /// <summary>
    /// Same behaviour under packet tag 7; because the tag feeds DeriveAeadKey and ProcessAead,
    /// AEAD-protected data from a tag-5 packet does not decrypt under tag 7.
    /// </summary>
    internal sealed class SecretSubkeyPacket : SecretKeyPacket
    {
        public SecretSubkeyPacket()
        {
            this.SetTag(7);
        }
    }
}
