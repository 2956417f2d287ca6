/*
 * Models an OpenPGP public-key encrypted session key packet. It carries a recipient key ID or
 * fingerprint, a public-key algorithm ID and one or two encrypted fields, and can encrypt or
 * decrypt the plaintext session key that the packet protects. ParseBody and WriteBody convert
 * between the wire body and the fields, with a layout that depends on the version (3 or 6) and the
 * algorithm ID. EncryptSessionKey reads sessionKey and the symmetric algorithm and fills both
 * encrypted fields. DecryptSessionKey does the reverse and stores the recovered key back in
 * sessionKey. Most getters call base.Parse first, and setters that change a value call
 * base.StartWriting afterwards.
 */
using System;

namespace QueryRewriting
{
    
    /// <summary>
    /// Packet type whose getters and setters share one pattern: base.Parse is called before a field
    /// is read, and base.StartWriting is called after a field changes.
    /// </summary>
    internal sealed class PublicKeyEncryptedSessionPacket : Packet
    {
        /// <summary>
        /// Packet version. ParseBody accepts only 3 or 6, and WriteBody and ToString branch on it.
        /// </summary>
        private int version;
        
        private int publicKeyAlgorithm;
        
        /// <summary>
        /// Version of the recipient key. It picks the fingerprint size in ParseBody (4 means 20
        /// bytes, anything else 32) and how keyId is derived from the fingerprint.
        /// </summary>
        private int keyVersion;
        
        /// <summary>
        /// Symmetric algorithm ID that goes with the session key. DecryptSessionKey overwrites it
        /// with the value recovered from the decrypted data or from field 2.
        /// </summary>
        private byte symmetricAlgorithm;
        
        /// <summary>
        /// Recipient key ID. For version 3 it is read as eight octets; for version 6 it is taken
        /// from the fingerprint.
        /// </summary>
        private TextBuilder2 keyId = new TextBuilder2();
        
        /// <summary>
        /// First encrypted value. For RSA and ElGamal it holds an MPI, for algorithm 18 the
        /// ephemeral point, and for 25/26 the raw ephemeral public key (32 or 56 bytes when
        /// parsed).
        /// </summary>
        private TextBuilder2 encryptedField1 = new TextBuilder2();
        
        /// <summary>
        /// Second encrypted value. ElGamal stores its second MPI here, and algorithm 18 stores a
        /// one-byte length followed by the wrapped key. For 25/26 it holds the wrapped key,
        /// preceded in version 3 by the symmetric algorithm byte. RSA leaves it empty.
        /// </summary>
        private TextBuilder2 encryptedField2 = new TextBuilder2();
        
        private ByteBuffer3 keyFingerprint = new ByteBuffer3();
        
        /// <summary>
        /// Plaintext session key. EncryptSessionKey reads it, and DecryptSessionKey fills it.
        /// </summary>
        private ByteBuffer3 sessionKey = new ByteBuffer3();
        
        /// <summary>
        /// New packets start with tag 1, version 3, key version 4, public-key algorithm 1 and
        /// symmetric algorithm 3. These values are later replaced by ParseBody or by the setters.
        /// </summary>
        public PublicKeyEncryptedSessionPacket()
        {
            SetTag(1);
            this.version = 3;
            this.keyVersion = 4;
            this.publicKeyAlgorithm = 1;
            this.symmetricAlgorithm = 3;
        }
        public int GetVersion()
        {
            base.Parse();
            int num = this.version;
            return num;
        }
        public void SetVersion(int value)
        {
            bool flag = this.version == value;
            if (!flag)
            {
                this.version = value;
                base.StartWriting();
            }
        }
        /// <summary>
        /// Returns keyVersion directly, without calling base.Parse first.
        /// </summary>
        public int GetBytes()
        {
            int num = this.keyVersion;
            return num;
        }
        /// <summary>
        /// Sets keyVersion and calls base.StartWriting, but only when the value differs from the
        /// current one.
        /// </summary>
        public void EnsureAvailable(int value)
        {
            bool flag = this.keyVersion == value;
            if (!flag)
            {
                this.keyVersion = value;
                base.StartWriting();
            }
        }
        /// <summary>
        /// Returns the bytes of keyId after calling base.Parse.
        /// </summary>
        public byte[] StartWriting()
        {
            base.Parse();
            byte[] array = this.keyId.Y();
            return array;
        }
        /// <summary>
        /// The result of keyId.S on the incoming bytes decides whether the value is replaced. When
        /// that check succeeds, neither the field nor the write state is touched.
        /// </summary>
        public void SetKeyId(byte[] value, int length)
        {
            bool flag = this.keyId.S(value, length);
            if (!flag)
            {
                this.keyId.t(value, length);
                base.StartWriting();
            }
        }
        /// <summary>
        /// Returns the keyFingerprint bytes after calling base.Parse.
        /// </summary>
        public byte[] Parse()
        {
            base.Parse();
            byte[] result = this.keyFingerprint.c();
            return result;
        }
        /// <summary>
        /// Same guard pattern as SetKeyId: the fingerprint is stored and base.StartWriting is
        /// called only when keyFingerprint.D's check fails.
        /// </summary>
        public void SetKeyFingerprint(byte[] value, int length)
        {
            bool flag = this.keyFingerprint.D(value, length);
            if (!flag)
            {
                this.keyFingerprint.l(value, length);
                base.StartWriting();
            }
        }
        public int GetPublicKeyAlgorithm()
        {
            base.Parse();
            int num = this.publicKeyAlgorithm;
            return num;
        }
        /// <summary>
        /// Sets publicKeyAlgorithm and calls base.StartWriting when the new value differs.
        /// WriteBody and both crypto methods branch on this ID.
        /// </summary>
        public void ReadBytes(int value)
        {
            bool flag = this.publicKeyAlgorithm == value;
            if (!flag)
            {
                this.publicKeyAlgorithm = value;
                base.StartWriting();
            }
        }
        public byte[] GetEncryptedField1()
        {
            base.Parse();
            byte[] array = this.encryptedField1.Y();
            return array;
        }
        /// <summary>
        /// Returns encryptedField1.S() after calling base.Parse. ToString passes this value
        /// together with the field 1 bytes to AppendEncodedBytes.
        /// </summary>
        public int IsNewPacket()
        {
            base.Parse();
            int num = this.encryptedField1.S();
            return num;
        }
        /// <summary>
        /// Unlike the guarded setters, this one stores the bytes and calls base.StartWriting
        /// unconditionally. EncryptSessionKey relies on it for every algorithm.
        /// </summary>
        public void SetEncryptedField1(byte[] value, int length)
        {
            this.encryptedField1.t(value, length);
            base.StartWriting();
        }
        public byte[] GetEncryptedField2()
        {
            base.Parse();
            byte[] array = this.encryptedField2.Y();
            return array;
        }
        public int GetEncryptedField2Length()
        {
            base.Parse();
            int num = this.encryptedField2.S();
            return num;
        }
        public void SetEncryptedField2(byte[] value, int length)
        {
            this.encryptedField2.t(value, length);
            base.StartWriting();
        }
        /// <summary>
        /// Returns symmetricAlgorithm without calling base.Parse. EncryptSessionKey reads it to
        /// prefix the session data and, for version 3, field 2.
        /// </summary>
        public byte IsReading()
        {
            byte result = this.symmetricAlgorithm;
            return result;
        }
        public void SetSymmetricAlgorithm(byte value)
        {
            bool flag = this.symmetricAlgorithm == value;
            if (!flag)
            {
                this.symmetricAlgorithm = value;
                base.StartWriting();
            }
        }
        /// <summary>
        /// Returns the sessionKey bytes without calling base.Parse.
        /// </summary>
        public byte[] GetLength()
        {
            byte[] result = this.sessionKey.c();
            return result;
        }
        /// <summary>
        /// Returns sessionKey.J() without calling base.Parse.
        /// </summary>
        public int IsWriting()
        {
            int result = this.sessionKey.J();
            return result;
        }
        public void SetSessionKey(byte[] value, int length)
        {
            bool flag = this.sessionKey.D(value, length);
            if (!flag)
            {
                this.sessionKey.l(value, length);
                base.StartWriting();
            }
        }
        /// <summary>
        /// Recovers the session key with a private key of the type matching publicKeyAlgorithm, and
        /// throws 508 on a type mismatch or an unknown algorithm. RSA, ElGamal and algorithm 18
        /// produce session data that is then checked below. Algorithms 25/26 store their result
        /// straight into sessionKey and return early, so the checksum step is skipped. The caller
        /// supplies the fingerprint and KDF parameters that algorithm 18 needs.
        /// </summary>
        public void DecryptSessionKey(object key, TextBuilder2 fingerprint, TextBuilder2 kdfParameters)
        {
            TextBuilder2 sessionData = new TextBuilder2();
            int algorithm = GetPublicKeyAlgorithm();
            bool flag = algorithm == 16;
            if (flag)
            {
                // ElGamal is refused whenever FIPS mode is reported or CryptoSettings.evv is set,
                // and the check runs before any key is used.
                flag = !PgpHelpers.IsFipsMode() && !CryptoSettings.evv;
                if (!flag)
                {
                    throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                }
                flag = !(key is ElGamalKeyParams);
                if (flag)
                {
                    throw new PgpException(508, "Mismatch key and algorithm.");
                }
                AsymmetricAlgorithm elGamal = (AsymmetricAlgorithm)RandomSource.U("ElGamal");
                elGamal.dPQ((ElGamalKeyParams)key);
                // The ElGamal decryptor receives both MPIs, field 1 first and then field 2,
                // mirroring what the encryptor in EncryptSessionKey produced.
                sessionData.S(elGamal.dPy(new byte[][]
                {
                    GetEncryptedField1(),
                    GetEncryptedField2()
                }));
            }
            else
            {
                flag = PgpHelpers.IsRsaKeyAlgorithm(algorithm);
                if (flag)
                {
                    flag = !(key is System.Security.Cryptography.RSAParameters);
                    if (flag)
                    {
                        throw new PgpException(508, "Mismatch key and algorithm.");
                    }
                    CryptoEngine engine = new CryptoEngine();
                    engine.InitRsaParameters((System.Security.Cryptography.RSAParameters)key);
                    // RSA needs only field 1. EncryptSessionKey leaves field 2 empty for RSA.
                    sessionData.S(engine.RsaDecrypt(GetEncryptedField1()));
                }
                else
                {
                    flag = algorithm == 18;
                    if (flag)
                    {
                        flag = !(key is EcKey);
                        if (flag)
                        {
                            throw new PgpException(508, "Mismatch key and algorithm.");
                        }
                        EcKey privateKey = (EcKey)key;
                        EcKey ephemeralKey = new EcKey();
                        // The ephemeral key copies the curve selector fzs from the private key, so
                        // the peer point is parsed on the same curve.
                        ephemeralKey.fzs = privateKey.fzs;
                        // The two decodings of field 1 mirror EncryptSessionKey, which adds the
                        // EdDSA prefix when ephemeralKey.m() is false and uses
                        // ephemeralKey.D(false) otherwise.
                        flag = !ephemeralKey.m();
                        if (flag)
                        {
                            ephemeralKey.Q = PgpHelpers.StripEdDsaPrefix(GetEncryptedField1());
                        }
                        else
                        {
                            ephemeralKey.I(GetEncryptedField1());
                        }
                        // The leading length byte of the second field is not part of the wrapped key.
                        byte[] wrappedKey = new byte[Math.Max(GetEncryptedField2Length() - 1, 0)];
                        // If field 2 held only the length byte (or nothing), wrappedKey is empty
                        // and nothing is copied, so the unwrap step receives zero bytes.
                        if (wrappedKey.Length > 0)
                        {
                            Array.Copy(GetEncryptedField2(), 1, wrappedKey, 0, wrappedKey.Length);
                        }
                        // Unwraps with the local private key against the ephemeral point. The
                        // padded session data it returns is then checked below like the RSA and
                        // ElGamal results.
                        PublicKeyEncryptedSessionPacket.WrapOrUnwrapSessionKey(sessionData, false, wrappedKey, privateKey, ephemeralKey, fingerprint, kdfParameters);
                    }
                    else
                    {
                        flag = algorithm == 25 || algorithm == 26;
                        if (!flag)
                        {
                            throw new PgpException(508, "Unsupported asymmetric algorithm.");
                        }
                        flag = !(key is EcKey);
                        if (flag)
                        {
                            throw new PgpException(508, "Mismatch key and algorithm.");
                        }
                        // Version 3 keeps the symmetric algorithm as the first byte of field 2, so
                        // it is read there and the wrapped key starts at offset 1. Version 6
                        // treats all of field 2 as the wrapped key.
                        flag = this.version == 3;
                        byte[] wrappedKey;
                        if (flag)
                        {
                            this.symmetricAlgorithm = (byte)this.encryptedField2.RB(0);
                            wrappedKey = this.encryptedField2.Rc(1);
                        }
                        else
                        {
                            wrappedKey = this.encryptedField2.Y();
                        }
                        EcKey privateKey = (EcKey)key;
                        EcKey ephemeralKey = new EcKey();
                        ephemeralKey.fzs = privateKey.fzs;
                        // The ephemeral public key for 25/26 is field 1 as stored, with no prefix
                        // handling, unlike algorithm 18.
                        ephemeralKey.Q = this.encryptedField1.Y();
                        // Here the private key is passed as the local key and the ephemeral key as
                        // the remote key. With encrypt set to false, EcdhKeyWrap puts the
                        // ephemeral public key first in the key material, matching the encrypt
                        // side.
                        byte[] array = PublicKeyEncryptedSessionPacket.EcdhKeyWrap(privateKey, ephemeralKey, wrappedKey, false);
                        this.sessionKey.l(array, array.Length);
                        return;
                    }
                }
            }
            // The session data needs at least one algorithm byte plus a two-byte checksum.
            // Anything shorter is rejected before any indexing.
            flag = sessionData.S() < 3;
            if (flag)
            {
                throw new PgpException(508, "Invalid session key data.");
            }
            ByteBuffer3 checksum = new ByteBuffer3();
            ByteBuffer3 keyBytes = new ByteBuffer3();
            TextBuilder2 computedChecksum = new TextBuilder2();
            // The layout undone here is the one EncryptSessionKey builds: an algorithm byte, the
            // key bytes, then a 16-bit checksum. For example, 19 bytes yield algorithm byte 0, key
            // bytes 1..16 and checksum bytes 17..18.
            checksum.l(sessionData.Rc(sessionData.S() - 2), 2);
            this.symmetricAlgorithm = sessionData.Y()[0];
            keyBytes.l(sessionData.Rc(1), sessionData.S() - 3);
            // The checksum is recomputed over the extracted key bytes with the same helper the
            // encrypt side uses, then compared with the two trailing bytes.
            PgpHelpers.AppendChecksum16(keyBytes.c(), keyBytes.J(), computedChecksum);
            flag = !computedChecksum.S(checksum.c(), checksum.J());
            if (flag)
            {
                throw new PgpException(130, "Invalid public key session key.");
            }
            // sessionKey is replaced only after the checksum matches. symmetricAlgorithm, however,
            // has already been overwritten, even if the checksum then fails.
            this.sessionKey.t(keyBytes);
        }
        /// <summary>
        /// Encrypts sessionKey to the recipient's public key and fills both encrypted fields.
        /// Callers set sessionKey, the symmetric algorithm and publicKeyAlgorithm first. For
        /// algorithms 16, 18 and RSA the plaintext is the algorithm byte, the key and a 16-bit
        /// checksum, whereas 25/26 wrap sessionKey alone.
        /// </summary>
        public void EncryptSessionKey(object key, TextBuilder2 fingerprint, TextBuilder2 kdfParameters)
        {
            TextBuilder2 sessionData = new TextBuilder2();
            sessionData.N(IsReading());
            sessionData.R(sessionKey.c(), sessionKey.J());
            PgpHelpers.AppendChecksum16(sessionKey.c(), sessionKey.J(), sessionData);
            int algorithm = GetPublicKeyAlgorithm();
            bool flag = algorithm == 16;
            if (flag)
            {
                flag = !PgpHelpers.IsFipsMode() && !CryptoSettings.evv;
                if (!flag)
                {
                    throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                }
                flag = !(key is ElGamalKeyParams);
                if (flag)
                {
                    throw new PgpException(508, "Mismatch key and algorithm.");
                }
                AsymmetricAlgorithm elGamal = (AsymmetricAlgorithm)RandomSource.U("ElGamal");
                elGamal.dPQ((ElGamalKeyParams)key);
                // The ElGamal encryptor returns two values, stored in fields 1 and 2. This is the
                // pair that ParseBody and WriteBody handle as two MPIs.
                byte[][] array = elGamal.dPu(sessionData.Y());
                SetEncryptedField1(array[0], array[0].Length);
                SetEncryptedField2(array[1], array[1].Length);
            }
            else
            {
                flag = PgpHelpers.IsRsaKeyAlgorithm(algorithm);
                if (flag)
                {
                    flag = !(key is System.Security.Cryptography.RSAParameters);
                    if (flag)
                    {
                        throw new PgpException(508, "Mismatch key and algorithm.");
                    }
                    CryptoEngine engine = new CryptoEngine();
                    engine.InitRsaParameters((System.Security.Cryptography.RSAParameters)key);
                    TextBuilder2 encrypted = new TextBuilder2();
                    encrypted.S(engine.RsaEncrypt(sessionData.Y()));
                    SetEncryptedField1(encrypted.Y(), encrypted.S());
                    // RSA produces a single value, so field 2 is set with length 0.
                    SetEncryptedField2(Argon2Constants.E, 0);
                }
                else
                {
                    flag = algorithm == 18;
                    if (flag)
                    {
                        flag = !(key is EcKey);
                        if (flag)
                        {
                            throw new PgpException(508, "Mismatch key and algorithm.");
                        }
                        EcKey recipientKey = (EcKey)key;
                        TextBuilder2 wrapped = new TextBuilder2();
                        // A fresh ephemeral key is created on the recipient's curve (fzs) for each
                        // call, so every encryption uses a new ephemeral key.
                        EcKey ephemeralKey = CryptoEngine.CreateEdCurve(recipientKey.fzs);
                        // Wraps the checksummed session data with the ephemeral private key
                        // against the recipient's public key, using the caller's fingerprint and
                        // KDF parameters.
                        PublicKeyEncryptedSessionPacket.WrapOrUnwrapSessionKey(wrapped, true, sessionData.Y(), ephemeralKey, recipientKey, fingerprint, kdfParameters);
                        // The choice of ephemeral point encoding here must stay in step with the
                        // decoding branch in DecryptSessionKey.
                        flag = !ephemeralKey.m();
                        byte[] ephemeralPublic;
                        if (flag)
                        {
                            ephemeralPublic = PgpHelpers.AddEdDsaPrefix(ephemeralKey.Q);
                        }
                        else
                        {
                            ephemeralPublic = ephemeralKey.D(false);
                        }
                        SetEncryptedField1(ephemeralPublic, ephemeralPublic.Length);
                        // sessionData is reused to build field 2 as a one-byte wrapped length
                        // followed by the wrapped bytes. This is the form that DecryptSessionKey
                        // skips past at offset 1 and that ParseBody rebuilds.
                        sessionData.c();
                        Packet.WriteUInt(sessionData, wrapped.S(), 1);
                        sessionData.R(wrapped.Y(), wrapped.S());
                        SetEncryptedField2(sessionData.Y(), sessionData.S());
                    }
                    else
                    {
                        flag = (algorithm != 25 && algorithm != 26);
                        if (!flag)
                        {
                            flag = !(key is EcKey);
                            if (flag)
                            {
                                throw new PgpException(508, "Mismatch key and algorithm.");
                            }
                            int symmetric = IsReading();
                            // Version 3 of algorithms 25/26 accepts only symmetric IDs 7, 8 or 9,
                            // and the exception text names these as AES-128/192/256. Version 6
                            // applies no such check.
                            flag = (this.version == 3 && symmetric != 7 && symmetric != 8 && symmetric != 9);
                            if (flag)
                            {
                                throw new PgpException(123, "The symmetric algorithm used MUST be AES-128, AES-192 or AES-256.");
                            }
                            EcKey recipientKey = (EcKey)key;
                            EcKey ephemeralKey = CryptoEngine.CreateEdCurve(recipientKey.fzs);
                            // Unlike the other algorithms, the raw sessionKey bytes are wrapped
                            // here, with no algorithm byte or checksum, and EcdhKeyWrap's AES key
                            // wrap handles integrity.
                            byte[] wrappedKey = PublicKeyEncryptedSessionPacket.EcdhKeyWrap(ephemeralKey, recipientKey, this.sessionKey.c(), true);
                            // Field 1 carries the ephemeral public key unprefixed, which is what
                            // DecryptSessionKey reads back for 25/26.
                            SetEncryptedField1(ephemeralKey.Q, ephemeralKey.Q.Length);
                            sessionData.c();
                            // Only version 3 puts the symmetric algorithm byte in front of the
                            // wrapped key. Version 6 keeps field 2 as the wrapped key alone.
                            flag = (this.version == 3);
                            if (flag)
                            {
                                Packet.WriteUInt(sessionData, (int)this.IsReading(), 1);
                            }
                            sessionData.R(wrappedKey, wrappedKey.Length);
                            SetEncryptedField2(sessionData.Y(), sessionData.S());
                        }
                        else
                        {
                            throw new PgpException(508, "Unsupported asymmetric algorithm.");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Serializes the body as the version byte, the recipient identifier, the algorithm byte
        /// and the algorithm-specific fields. The identifier is a count, the key version and the
        /// fingerprint for version 6, and eight octets of key ID otherwise. Throws 113 when field 1
        /// is empty and 109 for an algorithm outside RSA, 16, 18, 25 and 26.
        /// </summary>
        protected internal override void WriteBody(TextBuilder2 output)
        {
            Packet.WriteUInt(output, version, 1);
            bool flag = version == 6;
            TextBuilder2 message;
            if (flag)
            {
                // The count byte covers the key version byte plus the fingerprint, e.g. 21 for a
                // 20-byte fingerprint. ParseBody only tests this count for being non-zero.
                Packet.WriteUInt(output, keyFingerprint.J() + 1, 1);
                Packet.WriteUInt(output, keyVersion, 1);
                output.R(keyFingerprint.c(), keyFingerprint.J());
            }
            else
            {
                Packet.WriteFixedEight(output, keyId.Y(), keyId.S());
            }
            Packet.WriteUInt(output, publicKeyAlgorithm, 1);
            flag = encryptedField1.S() <= 0;
            if (flag)
            {
                throw new PgpException(113, PgpHelpers.GetErrorText(113));
            }
            flag = PgpHelpers.IsRsaKeyAlgorithm(publicKeyAlgorithm);
            if (flag)
            {
                Packet.WriteMpiValue(output, encryptedField1.Y(), encryptedField1.S());
            }
            else
            {
                flag = publicKeyAlgorithm == 16;
                if (flag)
                {
                    Packet.WriteMpiValue(output, encryptedField1.Y(), encryptedField1.S());
                    Packet.WriteMpiValue(output, encryptedField2.Y(), encryptedField2.S());
                }
                else
                {
                    flag = publicKeyAlgorithm == 18;
                    if (flag)
                    {
                        Packet.WriteMpiValue(output, encryptedField1.Y(), encryptedField1.S());
                        // Field 2 for algorithm 18 already starts with its own length byte (added
                        // by ParseBody or EncryptSessionKey), so it is written raw.
                        output.R(encryptedField2.Y(), encryptedField2.S());
                    }
                    else
                    {
                        flag = (publicKeyAlgorithm != 25 && publicKeyAlgorithm != 26);
                        if (flag)
                        {
                            message = new TextBuilder2();
                            message.V("Unsupport public-key algorithms: ");
                            message.R(PgpHelpers.GetPublicKeyName(publicKeyAlgorithm));
                            throw new PgpException(109, message.b());
                        }
                        output.R(encryptedField1.Y(), encryptedField1.S());
                        // For 25/26 the length of field 2 is written here, because ParseBody
                        // stores field 2 without it. This is the opposite of the algorithm 18
                        // handling.
                        Packet.WriteUInt(output, encryptedField2.S(), 1);
                        output.R(encryptedField2.Y(), encryptedField2.S());
                    }
                }
            }
        }
        /// <summary>
        /// Reads the body in the same order WriteBody writes it. Versions other than 3 and 6 throw
        /// 108. An algorithm ID outside RSA, 16, 18, 25 and 26 leaves both fields empty without
        /// throwing.
        /// </summary>
        protected internal override void ParseBody()
        {
            this.version = base.ReadUInt(1);
            bool flag = this.version != 3 && this.version != 6;
            if (flag)
            {
                throw new PgpException(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");
            }
            flag = (this.version == 6);
            if (flag)
            {
                // A zero count means the recipient is not identified. keyId then stays empty and
                // keyVersion keeps its previous value.
                int count = base.ReadUInt(1);
                flag = (count > 0);
                if (flag)
                {
                    this.keyVersion = base.ReadUInt(1);
                    this.keyFingerprint.Y();
                    // The fingerprint size follows the key version: 4 gives 20 bytes, and anything
                    // else 32.
                    int fingerprintLength = (this.keyVersion == 4) ? 20 : 32;
                    base.WriteBytesTo(this.keyFingerprint, fingerprintLength);
                }
                flag = (count > 0 && this.keyVersion == 6);
                if (flag)
                {
                    // For a version 6 key the key ID is the first eight fingerprint bytes.
                    this.keyId.t(keyFingerprint.c(), 8);
                }
                else if (count > 0)
                {
                    // For other key versions the key ID is the trailing eight bytes. With a
                    // 20-byte version 4 fingerprint that is offset 12.
                    this.keyId.t(this.keyFingerprint.QU(this.keyFingerprint.J() - 8), 8);
                }
                else
                {
                    this.keyId.c();
                }
            }
            else
            {
                this.keyId.c();
                WriteEightOctets(this.keyId);
                // Version 3 packets carry no key version, so 4 is assumed. That value also
                // determines which ToString branch and key ID logic apply later.
                this.keyVersion = 4;
            }
            this.publicKeyAlgorithm = base.ReadUInt(1);
            // Both fields are reset before reading, so data from an earlier parse cannot leak into
            // algorithms that use only one field.
            this.encryptedField1.c();
            this.encryptedField2.c();
            flag = PgpHelpers.IsRsaKeyAlgorithm(this.publicKeyAlgorithm);
            if (flag)
            {
                ReadMpi(this.encryptedField1);
            }
            else
            {
                flag = (this.publicKeyAlgorithm == 16);
                if (flag)
                {
                    ReadMpi(this.encryptedField1);
                    ReadMpi(this.encryptedField2);
                }
                else
                {
                    flag = (this.publicKeyAlgorithm == 18);
                    if (flag)
                    {
                        ReadMpi(this.encryptedField1);
                        // ECDH stores the ephemeral point as an MPI, followed by a wrapped key
                        // with a 1-byte length prefix, which is kept in front as WriteBody
                        // writes the field raw.
                        int wrappedLength = base.ReadUInt(1);
                        TextBuilder2 wrapped = new TextBuilder2();
                        base.ReadFixedBytes(wrapped, wrappedLength);
                        // The length byte is written back into field 2 ahead of the wrapped bytes.
                        // Of 1 + n bytes, DecryptSessionKey later skips the first.
                        Packet.WriteUInt(this.encryptedField2, wrappedLength, 1);
                        this.encryptedField2.R(wrapped.Y(), wrapped.S());
                    }
                    else
                    {
                        flag = (this.publicKeyAlgorithm == 25);
                        if (flag)
                        {
                            // Algorithm 25 has a fixed 32-byte ephemeral key in field 1, then a
                            // length byte and that many bytes in field 2. The length byte itself
                            // is not kept in field 2.
                            base.ReadFixedBytes(this.encryptedField1, 32);
                            int length = base.ReadUInt(1);
                            base.ReadFixedBytes(encryptedField2, length);
                        }
                        else
                        {
                            flag = (this.publicKeyAlgorithm == 26);
                            if (flag)
                            {
                                // Algorithm 26 has the same layout as 25, but its ephemeral key is
                                // 56 bytes.
                                base.ReadFixedBytes(this.encryptedField1, 56);
                                int length = base.ReadUInt(1);
                                base.ReadFixedBytes(encryptedField2, length);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a readable dump by appending to descriptionBuffer after base.ToString. Version 3
        /// shows the key ID and symmetric algorithm, and other versions show the key version and
        /// fingerprint. Field 2 appears only for algorithms 16, 18, 25 and 26.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            this.descriptionBuffer.R("\r\n\tVersion: ");
            this.descriptionBuffer.J(GetVersion());
            bool flag = GetVersion() == 3;
            if (flag)
            {
                this.descriptionBuffer.R("\r\n\tKeyId: ");
                PgpHelpers.AppendEncodedBytes(StartWriting(), 8, this.descriptionBuffer);
            }
            else
            {
                this.descriptionBuffer.R("\r\n\tKeyVersion: ");
                this.descriptionBuffer.J(this.keyVersion);
                this.descriptionBuffer.R("\r\n\tKeyFingerprint: ");
                PgpHelpers.AppendEncodedBytes(keyFingerprint.c(), keyFingerprint.J(), this.descriptionBuffer);
            }
            this.descriptionBuffer.R("\r\n\tPublic-key algorithm: ");
            this.descriptionBuffer.R(PgpHelpers.GetPublicKeyName(GetPublicKeyAlgorithm()));
            flag = this.version == 3;
            if (flag)
            {
                this.descriptionBuffer.R("\r\n\tSymmetric algorithm: ");
                this.descriptionBuffer.R(PgpHelpers.GetSymmetricName(IsReading()));
            }
            flag = PgpHelpers.IsRsaKeyAlgorithm(GetPublicKeyAlgorithm());
            if (flag)
            {
                this.descriptionBuffer.R("\r\n\tField1: ");
                PgpHelpers.AppendEncodedBytes(GetEncryptedField1(), IsNewPacket(), this.descriptionBuffer);
            }
            else
            {
                flag = (GetPublicKeyAlgorithm() == 16 || GetPublicKeyAlgorithm() == 18 || GetPublicKeyAlgorithm() == 25 || GetPublicKeyAlgorithm() == 26);
                if (flag)
                {
                    this.descriptionBuffer.R("\r\n\tField1: ");
                    PgpHelpers.AppendEncodedBytes(GetEncryptedField1(), IsNewPacket(), this.descriptionBuffer);
                    this.descriptionBuffer.R("\r\n\tField2: ");
                    PgpHelpers.AppendEncodedBytes(GetEncryptedField2(), GetEncryptedField2Length(), this.descriptionBuffer);
                }
                else
                {
                    this.descriptionBuffer.R("\r\nUnsupported public-key algorithm");
                }
            }
            string result = this.descriptionBuffer.b();
            return result;
        }
        /// <summary>
        /// Runs the algorithm 18 key wrap in either direction: a KEK is derived from the ECDH
        /// agreement and the KDF parameters, then AES key wrap is applied. In wrap mode, data is
        /// padded to a multiple of 8 first. In unwrap mode, that padding is checked and removed.
        /// Failures throw 123 when wrapping and 130 when unwrapping, except the padding check,
        /// which throws 508.
        /// </summary>
        public static void WrapOrUnwrapSessionKey(TextBuilder2 output, bool wrap, byte[] data, EcKey localKey, EcKey remoteKey, TextBuilder2 fingerprint, TextBuilder2 kdfParameters)
        {
            TextBuilder2 buffer = new TextBuilder2();
            int length = data.Length;
            int errorCode = wrap ? 123 : 130;
            // kdfParameters is read at position 2 for the hash ID and position 3 for the symmetric
            // ID. Only hash IDs 8, 9 or 10 and symmetric IDs 7, 8 or 9 are accepted.
            int hashAlgorithm = kdfParameters.RB(2);
            int symmetricAlgorithm = kdfParameters.RB(3);
            bool flag = (symmetricAlgorithm != 7 && symmetricAlgorithm != 8 && symmetricAlgorithm != 9);
            if (flag)
            {
                throw new PgpException(errorCode, "Unsupported KDF symmetric algorithm.");
            }
            flag = (hashAlgorithm != 8 && hashAlgorithm != 9 && hashAlgorithm != 10);
            if (flag)
            {
                throw new PgpException(errorCode, "Unsupported KDF Hash algorithm.");
            }
            // The KDF parameter block starts with the remote key's length-prefixed curve OID.
            // Algorithm ID 18, the caller's KDF parameters, the fixed 20-character sender string
            // and the fingerprint are then passed along with it to DeriveWithHash.
            byte[] curveOid = PgpHelpers.GetCurveOid(remoteKey.fzs);
            Packet.WriteLengthPrefixed(buffer, curveOid);
            byte[] algorithmId = new byte[]
            {
                18
            };
            byte[] senderBytes = StringHelper2.aY("Anonymous Sender    ");
            string hashName = PgpHelpers.GetHashName(hashAlgorithm);
            TextBuilder2 kek = new TextBuilder2();
            CryptoEngine engine = new CryptoEngine();
            // The local key is the private side of the agreement: the ephemeral key when wrapping
            // and the recipient's key when unwrapping.
            engine.InitEdDsa(localKey);
            kek.S(engine.DeriveWithHash(remoteKey, hashName, buffer.Y(), algorithmId, kdfParameters.Y(), senderBytes, fingerprint.Y()));
            // The derived KEK is adjusted with RJ to the cipher's key size in bytes. For example,
            // 256 key bits give 32 bytes.
            kek.RJ(PgpHelpers.GetCipherKeyBits(symmetricAlgorithm) / 8);
            bool flag2 = wrap;
            if (flag2)
            {
                int i;
                // Padding always adds 1 to 8 bytes, each holding the pad count. For example, 35
                // bytes get 5 bytes of value 5 (40 total), and 40 bytes get a full block of 8 (48
                // total).
                int padding = 8 - length % 8;
                buffer.t(data, length);
                for (i = 0; i < padding; i++)
                {
                    buffer.t((char)padding);
                }
                data = buffer.Y();
                length = buffer.S();
            }
            AesKeyWrapper keyWrapper = new AesKeyWrapper();
            TextBuilder2 result = new TextBuilder2();
            try
            {
                flag2 = wrap;
                if (flag2)
                {
                    result.S(keyWrapper.S(kek.Y(), data, 0, length));
                }
                else
                {
                    result.S(keyWrapper.I(kek.Y(), data, 0, length));
                }
            }
            catch (Exception)
            {
                buffer.c();
                buffer.m("Failed to %s AES cipher", new object[]
                {
                    wrap ? "wrap" : "unwrap"
                });
                throw new PgpException(errorCode, buffer.b());
            }
            int resultLength = result.S();
            bool flag3 = !wrap;
            if (flag3)
            {
                // The unwrapped result must be longer than 8 bytes. Its last byte, taken as the
                // pad count, must be at most 16 and no larger than the result, otherwise 508 is
                // thrown.
                flag3 = (resultLength <= 8 || result.RB(resultLength - 1) > 16 || result.RB(resultLength - 1) > resultLength);
                if (flag3)
                {
                    throw new PgpException(508, "Invalid padded session key.");
                }
                // Removes as many trailing bytes as the last byte says. For example, a 40-byte
                // result ending in 5 leaves 35 bytes.
                resultLength -= result.RB(resultLength - 1);
            }
            output.t(result.Y(), resultLength);
        }
        /// <summary>
        /// Performs the algorithm 25/26 key wrap. A raw key agreement gives a shared secret, and
        /// key material is built as ephemeral public key, recipient public key, then shared secret.
        /// DeriveKeyMaterial turns that into an AES key-wrap key. Encrypt wraps data and decrypt
        /// unwraps it; failures throw 123 or 130 with the inner exception's text.
        /// </summary>
        internal static byte[] EcdhKeyWrap(EcKey localKey, EcKey remoteKey, byte[] data, bool encrypt)
        {
            CryptoEngine engine = new CryptoEngine();
            engine.InitEdDsa(localKey);
            byte[] sharedSecret = engine.KeyAgreementRaw(remoteKey, 99, CryptoSettings.a, CryptoSettings.a, CryptoSettings.a);
            byte[] info;
            int curve;
            int keyLength;
            // remoteKey.m() chooses between the "OpenPGP X25519" info string with curve 3 and a
            // 16-byte key, and the "OpenPGP X448" info string with curve 5 and a 32-byte key.
            bool flag = remoteKey.m();
            if (flag)
            {
                info = StringHelper2.aY("OpenPGP X25519");
                curve = 3;
                keyLength = 16;
            }
            else
            {
                info = StringHelper2.aY("OpenPGP X448");
                curve = 5;
                keyLength = 32;
            }
            ByteBuffer3 keyMaterial = new ByteBuffer3();
            flag = encrypt;
            // The order is swapped by direction so both sides build identical input. The encrypt
            // side's local key is the ephemeral key, and the decrypt side's remote key is the
            // ephemeral key, so the ephemeral public key always comes first.
            if (flag)
            {
                keyMaterial.F(localKey.Q);
                keyMaterial.F(remoteKey.Q);
            }
            else
            {
                keyMaterial.F(remoteKey.Q);
                keyMaterial.F(localKey.Q);
            }
            keyMaterial.F(sharedSecret);
            AesKeyWrapper keyWrapper = new AesKeyWrapper();
            byte[] result;
            try
            {
                byte[] key = PgpHelpers.DeriveKeyMaterial(curve, info, CryptoSettings.a, keyMaterial.c(), keyLength);
                flag = encrypt;
                if (flag)
                {
                    result = keyWrapper.S(key, data, 0, data.Length);
                }
                else
                {
                    result = keyWrapper.I(key, data, 0, data.Length);
                }
            }
            catch (Exception ex)
            {
                flag = encrypt;
                if (flag)
                {
                    throw new PgpException(123, "Failed to encrypt session key. " + PgpException.D(ex));
                }
                throw new PgpException(130, "Failed to decrypt session key. " + PgpException.D(ex));
            }
            return result;
        }
    }
}
