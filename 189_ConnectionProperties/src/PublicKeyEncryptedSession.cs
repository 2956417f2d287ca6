/*
 * Holds the fields of a public-key encrypted session key packet and moves the session key between
 * its plain and encrypted forms. ReadBody and WriteBody parse and emit the version, key id,
 * algorithm id and one or two encrypted values, and the algorithm id picks the layout of those
 * values. Ids for which CryptoUtil.Nt is true use one value, 16 uses two, and 18 uses a point in
 * encryptedValue1 plus a length-prefixed wrapped key in encryptedValue2. DecryptSessionKey builds
 * a plaintext from symmetricAlgorithm and sessionKey and fills the encrypted values.
 * EncryptSessionKey reverses this: it recovers symmetricAlgorithm and, once the checksum matches,
 * sessionKey. On id 18 both paths go through KdfAesKeyWrap.
 */
using System;
using System.Security.Cryptography;

namespace ConnectionProperties
{
    /// <summary>
    /// symmetricAlgorithm and sessionKey are never written by WriteBody or read by ReadBody; they
    /// exist only in memory and change through their setters or EncryptSessionKey.
    /// </summary>
    internal sealed class PublicKeyEncryptedSession : OpenPgpPacket
    {
        int version;
        int publicKeyAlgorithm;
        byte symmetricAlgorithm;
        TextBuilder keyId = new TextBuilder();
        /// <summary>
        /// The meaning of both encrypted values depends on publicKeyAlgorithm. For 16 they are the
        /// two ElGamal outputs, and for the Nt ids only encryptedValue1 is used. For 18,
        /// encryptedValue1 holds the ephemeral point and encryptedValue2 a one-byte length followed
        /// by the wrapped key.
        /// </summary>
        TextBuilder encryptedValue1 = new TextBuilder();
        TextBuilder encryptedValue2 = new TextBuilder();
        FileContent sessionKey = new FileContent();

        /// <summary>
        /// Starts at version 3, the only version ReadBody accepts, with public-key algorithm 1 and
        /// symmetric algorithm 3 until they are set.
        /// </summary>
        public PublicKeyEncryptedSession()
        {
            this.V(1);
            this.version = 3;
            this.publicKeyAlgorithm = 1;
            this.symmetricAlgorithm = 3;
        }

        public int GetVersion()
        {
            // Every getter for a value carried in the packet body calls j() first.
            // GetSymmetricAlgorithm and the session-key getters, whose values are not in the body,
            // do not.
            this.j();
            int result = this.version;
            return result;
        }

        public byte[] GetKeyId()
        {
            this.j();
            byte[] result = this.keyId.m();
            return result;
        }

        public void SetKeyId(byte[] value, int length)
        {
            // The keyId.e comparison means repeating the same id does not call m().
            bool same = this.keyId.e(value, length);
            if (!same)
            {
                this.keyId.N(value, length);
                this.m();
            }
        }

        public int GetPublicKeyAlgorithm()
        {
            this.j();
            int result = this.publicKeyAlgorithm;
            return result;
        }

        public void SetPublicKeyAlgorithm(int value)
        {
            bool same = this.publicKeyAlgorithm == value;
            if (!same)
            {
                this.publicKeyAlgorithm = value;
                this.m();
            }
        }

        public byte[] GetEncryptedValue1()
        {
            this.j();
            byte[] result = this.encryptedValue1.m();
            return result;
        }

        public int GetEncryptedValue1Length()
        {
            this.j();
            int result = this.encryptedValue1.H();
            return result;
        }

        public void SetEncryptedValue1(byte[] value, int length)
        {
            // Unlike SetKeyId, both encrypted-value setters call m() even when the bytes are
            // unchanged.
            this.encryptedValue1.N(value, length);
            this.m();
        }

        public byte[] GetEncryptedValue2()
        {
            this.j();
            byte[] result = this.encryptedValue2.m();
            return result;
        }

        public int GetEncryptedValue2Length()
        {
            this.j();
            int result = this.encryptedValue2.H();
            return result;
        }

        public void SetEncryptedValue2(byte[] value, int length)
        {
            this.encryptedValue2.N(value, length);
            this.m();
        }

        /// <summary>
        /// Not taken from the packet body. It only changes through SetSymmetricAlgorithm or through
        /// the first plaintext byte recovered by EncryptSessionKey.
        /// </summary>
        public byte GetSymmetricAlgorithm()
        {
            byte result = this.symmetricAlgorithm;
            return result;
        }

        public void SetSymmetricAlgorithm(byte value)
        {
            bool same = this.symmetricAlgorithm == value;
            if (!same)
            {
                this.symmetricAlgorithm = value;
                this.m();
            }
        }

        public byte[] GetSessionKey()
        {
            byte[] result = this.sessionKey.w();
            return result;
        }

        public int GetSessionKeyLength()
        {
            int result = this.sessionKey.D();
            return result;
        }

        public void SetSessionKey(byte[] value, int length)
        {
            // sessionKey.w(value, length) serves as an equality test here, so S and m() run only
            // for a different key.
            bool same = this.sessionKey.w(value, length);
            if (!same)
            {
                this.sessionKey.S(value, length);
                this.m();
            }
        }

        /// <summary>
        /// Recovers the session key from the encrypted values using the recipient key. The
        /// algorithm id picks the cipher, and key must be the matching type: ElGamalKey for 16,
        /// RSAParameters for Nt ids, EcKeyPair for 18. A mismatch throws 508, as does any other id.
        /// fingerprint and kdfParameters are used only on the 18 path.
        /// </summary>
        public void EncryptSessionKey(object key, TextBuilder fingerprint, TextBuilder kdfParameters)
        {
            TextBuilder x = new TextBuilder();
            IPublicKeyCipher elGamal;
            RsaCipher rsa;
            EcKeyPair ecKey, ephemeralKey;
            FileContent checksum, keyData;
            TextBuilder computed;
            bool flag = !(this.GetPublicKeyAlgorithm() == 16);
            if (!flag)
            {
                // ElGamal is refused with code 109 when either CryptoUtil.e() or EmptyBytes.dxl is
                // true, and this happens before the key type is checked.
                flag = !CryptoUtil.e() && !EmptyBytes.dxl;
                if (!flag)
                {
                    throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
                }
                flag = key is ElGamalKey;
                if (!flag)
                {
                    throw new EdiException(508, "Mismatch key and algorithm.");
                }
                elGamal = (IPublicKeyCipher)CipherFactory.z("ElGamal");
                elGamal.cK((ElGamalKey)key);
                // ElGamal takes both encrypted values as one two-element array, in the order
                // DecryptSessionKey stored them.
                x.i(elGamal.cs(new byte[][] { this.GetEncryptedValue1(), this.GetEncryptedValue2() }));
            }
            else
            {
                flag = !CryptoUtil.Nt(this.GetPublicKeyAlgorithm());
                if (!flag)
                {
                    flag = key is System.Security.Cryptography.RSAParameters;
                    if (!flag)
                    {
                        throw new EdiException(508, "Mismatch key and algorithm.");
                    }
                    rsa = new RsaCipher();
                    rsa.F((System.Security.Cryptography.RSAParameters)key);
                    x.i(rsa.V(this.GetEncryptedValue1()));
                }
                else
                {
                    flag = !(this.GetPublicKeyAlgorithm() == 18);
                    if (!flag)
                    {
                        flag = key is EcKeyPair;
                        if (!flag)
                        {
                            throw new EdiException(508, "Mismatch key and algorithm.");
                        }
                        ecKey = (EcKeyPair)key;
                        // The ephemeral key is rebuilt on the recipient's curve id from the point
                        // in encryptedValue1. Its N() test picks CryptoUtil.Ue or N(bytes),
                        // mirroring DecryptSessionKey's choice of UN or k(false) when it wrote the
                        // point.
                        ephemeralKey = new EcKeyPair();
                        ephemeralKey.Y = ecKey.Y;
                        flag = !ephemeralKey.N();
                        if (!flag)
                        {
                            ephemeralKey.eyg = CryptoUtil.Ue(this.GetEncryptedValue1());
                        }
                        else
                        {
                            ephemeralKey.N(this.GetEncryptedValue1());
                        }
                        // With encryptDir false, the second encrypted value is unwrapped into x
                        // using the recipient key and the KDF parameters. Its leading length
                        // byte is not part of the wrapped key.
                        byte[] wrappedKey = new byte[Math.Max(this.GetEncryptedValue2Length() - 1, 0)];
                        // When encryptedValue2 has one byte or none, wrappedKey is empty, the copy
                        // is skipped, and KdfAesKeyWrap receives zero bytes.
                        if (wrappedKey.Length > 0)
                        {
                            Array.Copy(this.GetEncryptedValue2(), 1, wrappedKey, 0, wrappedKey.Length);
                        }
                        KdfAesKeyWrap(x, false, wrappedKey, ecKey, ephemeralKey, fingerprint, kdfParameters);
                    }
                    else
                    {
                        throw new EdiException(508, "Unsupported asymmetric algorithm.");
                    }
                }
            }
            // The plaintext is one algorithm byte, the key, then a 2-byte checksum, so fewer than
            // 3 bytes is rejected. Example: a 19-byte x gives the algorithm from offset 0, a key
            // of 19 − 3 = 16 bytes from offset 1, and a checksum at offsets 17 and 18.
            flag = x.H() >= 3;
            if (!flag)
            {
                throw new EdiException(508, "Invalid session key data.");
            }
            // Assigned directly, so m() is not called, and before the checksum test. A failing
            // checksum therefore throws with symmetricAlgorithm already changed but sessionKey
            // untouched.
            this.symmetricAlgorithm = x.m()[0];
            checksum = new FileContent();
            keyData = new FileContent();
            computed = new TextBuilder();
            checksum.S(x.GP(x.H() - 2), 2);
            keyData.S(x.GP(1), x.H() - 3);
            // The checksum is recomputed over the key bytes with the same CryptoUtil.H call
            // DecryptSessionKey uses to append it. A mismatch with the stored two bytes throws
            // code 130.
            CryptoUtil.H(keyData.w(), keyData.D(), computed);
            flag = computed.e(checksum.w(), checksum.D());
            if (!flag)
            {
                throw new EdiException(130, "Invalid public key session key.");
            }
            this.sessionKey.j(keyData);
        }

        /// <summary>
        /// Encrypts the in-memory session key to key and stores the result in the encrypted values
        /// that EncryptSessionKey reads back. x gets the symmetricAlgorithm byte, the session key
        /// bytes, then the CryptoUtil.H output over those bytes, in the layout EncryptSessionKey
        /// splits. The key type rules and error codes match EncryptSessionKey.
        /// </summary>
        public void DecryptSessionKey(object key, TextBuilder fingerprint, TextBuilder kdfParameters)
        {
            TextBuilder x = new TextBuilder();
            x.y(this.GetSymmetricAlgorithm());
            x.H(this.sessionKey.w(), this.sessionKey.D());
            CryptoUtil.H(this.sessionKey.w(), this.sessionKey.D(), x);
            IPublicKeyCipher elGamal;
            byte[][] encrypted;
            RsaCipher rsa;
            TextBuilder rsaOutput;
            EcKeyPair ecKey, ephemeralKey;
            TextBuilder wrapped;
            byte[] point;
            bool flag = !(this.GetPublicKeyAlgorithm() == 16);
            if (!flag)
            {
                flag = !CryptoUtil.e() && !EmptyBytes.dxl;
                if (!flag)
                {
                    throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
                }
                flag = key is ElGamalKey;
                if (!flag)
                {
                    throw new EdiException(508, "Mismatch key and algorithm.");
                }
                elGamal = (IPublicKeyCipher)CipherFactory.z("ElGamal");
                elGamal.cK((ElGamalKey)key);
                // cI returns two arrays, which become encryptedValue1 and encryptedValue2 in that
                // order.
                encrypted = elGamal.cI(x.m());
                this.SetEncryptedValue1(encrypted[0], encrypted[0].Length);
                this.SetEncryptedValue2(encrypted[1], encrypted[1].Length);
            }
            else
            {
                flag = !CryptoUtil.Nt(this.GetPublicKeyAlgorithm());
                if (!flag)
                {
                    flag = key is System.Security.Cryptography.RSAParameters;
                    if (!flag)
                    {
                        throw new EdiException(508, "Mismatch key and algorithm.");
                    }
                    rsa = new RsaCipher();
                    rsa.F((System.Security.Cryptography.RSAParameters)key);
                    rsaOutput = new TextBuilder();
                    rsaOutput.i(rsa.e(x.m()));
                    this.SetEncryptedValue1(rsaOutput.m(), rsaOutput.H());
                    // encryptedValue2 is set to zero length, so no value from an earlier algorithm
                    // remains. WriteBody does not write it for these ids.
                    this.SetEncryptedValue2(BinaryDefaults.Y, 0);
                }
                else
                {
                    flag = !(this.GetPublicKeyAlgorithm() == 18);
                    if (!flag)
                    {
                        flag = key is EcKeyPair;
                        if (!flag)
                        {
                            throw new EdiException(508, "Mismatch key and algorithm.");
                        }
                        ecKey = (EcKeyPair)key;
                        wrapped = new TextBuilder();
                        // A fresh ephemeral key is made for the recipient's curve id.
                        // KdfAesKeyWrap gets it as its ecKey argument and the recipient key as
                        // ephKey, the reverse of EncryptSessionKey's argument order.
                        ephemeralKey = RsaCipher.ga(ecKey.Y);
                        KdfAesKeyWrap(wrapped, true, x.m(), ephemeralKey, ecKey, fingerprint, kdfParameters);
                        flag = !ephemeralKey.N();
                        if (!flag)
                        {
                            point = CryptoUtil.UN(ephemeralKey.eyg);
                        }
                        else
                        {
                            point = ephemeralKey.k(false);
                        }
                        // encryptedValue1 is set only after wrapping succeeds, to the ephemeral
                        // key's point in the form chosen by its N() test.
                        this.SetEncryptedValue1(point, point.Length);
                        // x is reused. It is cleared, then given a one-byte length of the wrapped
                        // key and the wrapped bytes, the form ReadBody rebuilds and
                        // EncryptSessionKey strips. Example: a 40-byte wrap gives a 41-byte
                        // encryptedValue2 starting with 40.
                        x.a();
                        OpenPgpPacket.N(x, wrapped.H(), 1);
                        x.H(wrapped.m(), wrapped.H());
                        this.SetEncryptedValue2(x.m(), x.H());
                    }
                    else
                    {
                        throw new EdiException(508, "Unsupported asymmetric algorithm.");
                    }
                }
            }
        }

        /// <summary>
        /// Writes version and algorithm as one byte each with the key id between them, then the
        /// encrypted values in the layout for that id. An empty encryptedValue1 throws 113 before
        /// any encrypted value is written. The Nt test comes first, as in ReadBody, and unknown ids
        /// throw 109.
        /// </summary>
        protected internal override void WriteBody(TextBuilder body)
        {
            OpenPgpPacket.N(body, this.version, 1);
            OpenPgpPacket.r(body, this.keyId.m(), this.keyId.H());
            OpenPgpPacket.N(body, this.publicKeyAlgorithm, 1);
            TextBuilder message;
            bool flag = this.encryptedValue1.H() > 0;
            if (!flag)
            {
                throw new EdiException(113, CryptoUtil.NO(113));
            }
            flag = !CryptoUtil.Nt(this.publicKeyAlgorithm);
            if (!flag)
            {
                OpenPgpPacket.F(body, this.encryptedValue1.m(), this.encryptedValue1.H());
            }
            else
            {
                flag = !(this.publicKeyAlgorithm == 16);
                if (!flag)
                {
                    OpenPgpPacket.F(body, this.encryptedValue1.m(), this.encryptedValue1.H());
                    OpenPgpPacket.F(body, this.encryptedValue2.m(), this.encryptedValue2.H());
                }
                else
                {
                    flag = !(this.publicKeyAlgorithm == 18);
                    if (!flag)
                    {
                        OpenPgpPacket.F(body, this.encryptedValue1.m(), this.encryptedValue1.H());
                        // encryptedValue2 already begins with its own length byte, so it is
                        // appended raw rather than through F.
                        body.H(this.encryptedValue2.m(), this.encryptedValue2.H());
                    }
                    else
                    {
                        message = new TextBuilder();
                        message.B("Unsupport public-key algorithms: ");
                        message.G(CryptoUtil.Nf(this.publicKeyAlgorithm));
                        throw new EdiException(109, message.w());
                    }
                }
            }
        }

        protected internal override void ReadBody()
        {
            // Any version other than 3 throws 108. keyId is emptied before i() fills it, so an
            // earlier parse does not leave bytes behind.
            this.version = this.Q(1);
            bool flag = this.version == 3;
            if (!flag)
            {
                throw new EdiException(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");
            }
            this.keyId.a();
            this.i(this.keyId);
            this.publicKeyAlgorithm = this.Q(1);
            this.encryptedValue1.a();
            this.encryptedValue2.a();
            flag = !CryptoUtil.Nt(this.publicKeyAlgorithm);
            if (!flag)
            {
                this.H(this.encryptedValue1);
            }
            else
            {
                flag = !(this.publicKeyAlgorithm == 16);
                if (!flag)
                {
                    this.H(this.encryptedValue1);
                    this.H(this.encryptedValue2);
                }
                else
                {
                    flag = !(this.publicKeyAlgorithm == 18);
                    if (!flag)
                    {
                        this.H(this.encryptedValue1);
                        // For id 18 the second value is read as a counted octet string and keeps
                        // its length byte in front, as WriteBody writes it raw. Unknown
                        // algorithm ids leave both values empty instead of failing.
                        int wrappedLength = this.Q(1);
                        TextBuilder wrapped = new TextBuilder();
                        // A length byte of 0 reads nothing and leaves encryptedValue2 as the
                        // single length byte.
                        this.S(wrapped, wrappedLength);
                        OpenPgpPacket.N(this.encryptedValue2, wrappedLength, 1);
                        this.encryptedValue2.H(wrapped.m(), wrapped.H());
                    }
                }
            }
        }

        /// <summary>
        /// Appends to the jfb text started by the base ToString: version, key id, both algorithm
        /// names and the encrypted values. Nt ids print only Field1, 16 and 18 print both fields,
        /// and any other id prints an unsupported note. The symmetric algorithm shown is the
        /// in-memory field, which ReadBody leaves as it was.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            this.jfb.G("\r\n\tVersion: ");
            this.jfb.l(this.GetVersion());
            this.jfb.G("\r\n\tKeyId: ");
            // The key id is printed with a fixed length of 8, whatever keyId holds.
            CryptoUtil.S(this.GetKeyId(), 8, this.jfb);
            this.jfb.G("\r\n\tPublic-key algorithm: ");
            this.jfb.G(CryptoUtil.Nf(this.GetPublicKeyAlgorithm()));
            this.jfb.G("\r\n\tSymmetric algorithm: ");
            this.jfb.G(CryptoUtil.NZ(this.GetSymmetricAlgorithm()));
            string result;
            bool flag = !CryptoUtil.Nt(this.GetPublicKeyAlgorithm());
            if (!flag)
            {
                this.jfb.G("\r\n\tField1: ");
                CryptoUtil.S(this.GetEncryptedValue1(), this.GetEncryptedValue1Length(), this.jfb);
            }
            else
            {
                flag = this.GetPublicKeyAlgorithm() != 16 && !(this.GetPublicKeyAlgorithm() == 18);
                if (!flag)
                {
                    this.jfb.G("\r\n\tField1: ");
                    CryptoUtil.S(this.GetEncryptedValue1(), this.GetEncryptedValue1Length(), this.jfb);
                    this.jfb.G("\r\n\tField2: ");
                    CryptoUtil.S(this.GetEncryptedValue2(), this.GetEncryptedValue2Length(), this.jfb);
                }
                else
                {
                    this.jfb.G("\r\nUnsupported public-key algorithm");
                }
            }
            result = this.jfb.w();
            return result;
        }

        /// <summary>
        /// Derives a key-encryption key from the elliptic-curve keys and the KDF
        /// parameters, then wraps or unwraps the given data with AES.
        /// </summary>
        public static void KdfAesKeyWrap(
            TextBuilder encData,
            bool encryptDir,
            byte[] symmAlg,
            EcKeyPair ecKey,
            EcKeyPair ephKey,
            TextBuilder fp,
            TextBuilder sessionKey)
        {
            // kdfParam first carries the curve bytes into the KDF call. Only when wrapping is it
            // reused to build the padded input.
            TextBuilder kdfParam = new TextBuilder();

            // symmAlg is the data to wrap or unwrap and symmAlgCode its length. sessionKey
            // receives the bytes the callers pass as kdfParameters.
            int symmAlgCode = symmAlg.Length;
            // Failures report 123 when wrapping and 130 when unwrapping, except the final padding
            // check, which uses 508.
            int errCode = encryptDir ? 123 : 130;
            // Bytes 2 and 3 of the KDF parameters pick the hash and the AES key length. Example:
            // the default bytes PublicKeyPacket writes have 8 at index 2 and 9 at index 3, both
            // accepted. The symmetric id is checked first, so bytes that are bad in both report
            // the symmetric error.
            int kdfHashAlg = sessionKey.GK(2);
            int kdfSymmAlg = sessionKey.GK(3);

            bool isSupport = kdfSymmAlg == 7 || kdfSymmAlg == 8 || kdfSymmAlg == 9;
            if (!isSupport)
            {
                throw new EdiException(errCode, "Unsupported KDF symmetric algorithm.");
            }
            isSupport = kdfHashAlg == 8 || kdfHashAlg == 9 || kdfHashAlg == 10;
            if (!isSupport)
            {
                throw new EdiException(errCode, "Unsupported KDF Hash algorithm.");
            }

            byte[] curveOid = CryptoUtil.Ng(ephKey.Y);
            OpenPgpPacket.G(kdfParam, curveOid);
            byte[] roundCounter = new byte[] { 18 };
            byte[] oringalSender = StringUtil.kR("Anonymous Sender    ");

            string kdfHashAlgName = CryptoUtil.Nb(kdfHashAlg);
            TextBuilder kek = new TextBuilder();

            RsaCipher kdfSha = new RsaCipher();
            kdfSha.z(ecKey);

            // kdfSha, set up with ecKey, derives kek from ephKey, the hash name, the curve bytes,
            // the round counter byte, the KDF parameters, the sender string and the fingerprint
            // fp. These inputs are the same for wrap and unwrap.
            kek.i(kdfSha.o(ephKey, kdfHashAlgName, kdfParam.m(),
                roundCounter, sessionKey.m(), oringalSender, fp.m()));

            // kek is shortened with Gx to CryptoUtil.Nc(kdfSymmAlg) / 8 before the AES call.
            kek.Gx(CryptoUtil.Nc(kdfSymmAlg) / 8);

            if (encryptDir)
            {
                // Padding always adds 1 to 8 bytes, each holding the pad count. Example: 35 bytes
                // gives 35 % 8 = 3 and padLen 5, so 40 bytes ending in five 5s. A 32-byte input
                // gets padLen 8 and also becomes 40 bytes.
                int padLen = 8 - symmAlgCode % 8;
                kdfParam.N(symmAlg, symmAlgCode);
                for (int i = 0; i < padLen; i++)
                {
                    kdfParam.w((char)padLen);
                }
                symmAlg = kdfParam.m();
                symmAlgCode = kdfParam.H();
            }

            AesCipher wraper = new AesCipher();
            TextBuilder cipherKey = new TextBuilder();
            // Any exception from the AES call is replaced by an EdiException with errCode and a
            // message naming wrap or unwrap. The original exception is dropped.
            try
            {
                if (encryptDir)
                {
                    cipherKey.i(wraper.r(kek.m(), symmAlg, 0, symmAlgCode));
                }
                else
                {
                    cipherKey.i(wraper.j(kek.m(), symmAlg, 0, symmAlgCode));
                }
            }
            catch (System.Exception)
            {
                kdfParam.a();
                kdfParam.k("Failed to %s AES cipher", new object[] { encryptDir ? "wrap" : "unwrap" });
                throw new EdiException(errCode, kdfParam.w());
            }

            int cipherKeyLength = cipherKey.H();
            if (!encryptDir)
            {
                // After unwrapping, the last byte is the pad count. The data must be longer than 8
                // bytes, and the count may be at most 16 and at most the length; that many bytes
                // are then removed. Example: 40 bytes ending in 5 keep 35.
                isSupport = cipherKeyLength > 8 
                    && cipherKey.GK(cipherKeyLength - 1) <= 16
                    && !(cipherKey.GK(cipherKeyLength - 1) > cipherKeyLength);
                if (!isSupport)
                {
                    throw new EdiException(508, "Invalid padded session key.");
                }
                cipherKeyLength -= cipherKey.GK(cipherKeyLength - 1);
            }
            // When wrapping, cipherKeyLength is the whole output; when unwrapping it excludes the
            // padding.
            encData.N(cipherKey.m(), cipherKeyLength);
        }
    }
}
