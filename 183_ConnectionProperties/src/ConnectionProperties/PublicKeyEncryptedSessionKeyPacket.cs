/*
 * Holds one session-key packet: a key id, an asymmetric algorithm number, a symmetric algorithm
 * byte, two algorithm-specific fields and the plain session key. EncryptSessionKey builds a block
 * from the symmetric algorithm byte, the session key and a CryptoHelper.F value. It encrypts that
 * block with the recipient key into Field1 and Field2, and DecryptSessionKey reverses this and
 * checks the F value. EncodeContents and DecodeContents move the version, key id, algorithm and
 * fields to and from the packet body in the same order. For algorithm 18 both directions go
 * through the static WrapSessionKey, which derives key material with a CipherEngine call and runs
 * AesKeyWrap over a padded block.
 */
namespace ConnectionProperties {
    using System;
    using System.Security.Cryptography;

    internal sealed class PublicKeyEncryptedSessionKeyPacket : Packet {
        /// <summary>
        /// DecodeContents accepts only version 3, and EncodeContents writes this field as a single
        /// byte.
        /// </summary>
        private int version = 3;

        private int publicKeyAlgorithm = 1;

        /// <summary>
        /// DecryptSessionKey overwrites this from byte 0 of the decrypted block, and
        /// EncryptSessionKey places it at that same position.
        /// </summary>
        private byte symmetricAlgorithm = 3;

        private ByteBuffer2 keyId = new ByteBuffer2();

        /// <summary>
        /// RSA ciphertext, the first ElGamal part, or for algorithm 18 the encoded point of the key
        /// obtained from CipherEngine.bM.
        /// </summary>
        private ByteBuffer2 field1 = new ByteBuffer2();

        /// <summary>
        /// The second ElGamal part; empty in the RSA branch; for algorithm 18 a one-byte length
        /// followed by the wrapped key, stored and written raw.
        /// </summary>
        private ByteBuffer2 field2 = new ByteBuffer2();

        /// <summary>
        /// The plain session key, without the algorithm byte or the two check bytes.
        /// </summary>
        private BufferWriter sessionKey = new BufferWriter();

        public PublicKeyEncryptedSessionKeyPacket() {
            U(1);
        }

        public int GetVersion() {
            base.y();
            int ret = this.version;

            return ret;
        }

        public byte[] GetKeyId() {
            base.y();
            byte[] ret = this.keyId.O();

            return ret;
        }

        /// <summary>
        /// The content is replaced and base.g() called only when keyId.v reports a difference, so
        /// repeating the same id changes nothing.
        /// </summary>
        public void SetKeyId(byte[] buf, int len) {
            if (!keyId.v(buf, len)) {
                keyId.g(buf, len);
                base.g();
            }
        }

        public int GetPublicKeyAlgorithm() {
            base.y();
            int ret = this.publicKeyAlgorithm;

            return ret;
        }

        public void SetPublicKeyAlgorithm(int v) {
            if (this.publicKeyAlgorithm != v) {
                this.publicKeyAlgorithm = v;
                base.g();
            }
        }

        public byte[] GetField1() {
            base.y();
            byte[] ret = this.field1.O();

            return ret;
        }

        public int GetField1Length() {
            base.y();
            int ret = this.field1.E();

            return ret;
        }

        /// <summary>
        /// Unlike SetKeyId, this always replaces the content and calls base.g(), even for equal
        /// bytes.
        /// </summary>
        public void SetField1(byte[] buf, int len) {
            this.field1.g(buf, len);
            base.g();
        }

        public byte[] GetField2() {
            base.y();
            byte[] ret = this.field2.O();

            return ret;
        }

        public int GetField2Length() {
            base.y();
            int ret = this.field2.E();

            return ret;
        }

        public void SetField2(byte[] buf, int len) {
            this.field2.g(buf, len);
            base.g();
        }

        public byte GetSymmetricAlgorithm() {
            byte ret = symmetricAlgorithm;

            return ret;
        }

        public void SetSymmetricAlgorithm(byte v) {
            if (this.symmetricAlgorithm != v) {
                this.symmetricAlgorithm = v;
                base.g();
            }
        }

        public byte[] GetSessionKey() {
            byte[] ret = this.sessionKey.GetBytes();

            return ret;
        }

        public int GetSessionKeyLength() {
            int ret = this.sessionKey.Length();

            return ret;
        }

        /// <summary>
        /// The first len bytes of buf go to AppendFirstBytes, and base.g() is called, only when the
        /// stored key does not already start with those bytes.
        /// </summary>
        public void SetSessionKey(byte[] buf, int len) {
            if (!sessionKey.StartsWithBytes(buf, len)) {
                this.sessionKey.AppendFirstBytes(buf, len);
                base.g();
            }
        }

        /// <summary>
        /// Decrypts Field1 (and Field2) with key into information, laid out as one symmetric
        /// algorithm byte, the key bytes, then two check bytes. key must match the packet's
        /// algorithm (ElGamalKey, RSAParameters or EcKey), or error 508 is thrown. random and
        /// fingerprint are used only in the algorithm-18 branch.
        /// </summary>
        public void DecryptSessionKey(object key, ByteBuffer2 random, ByteBuffer2 fingerprint) {
            ByteBuffer2 information = new ByteBuffer2();
            if (GetPublicKeyAlgorithm() == 16) {
                // ElGamal is refused when CryptoHelper.w() is true or FIPS mode is set, before the
                // key type is even checked.
                if (CryptoHelper.w() || ConfigurableBase.UseFipsCompliant) {
                    throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                }

                if (!(key is ElGamalKey)) {
                    throw new PgpException(508, "Mismatch key and algorithm.");
                }

                ElGamalCipher alg = (ElGamalCipher)BlobHelper.K("ElGamal");
                alg.Bt((ElGamalKey)key);
                information.E(alg.Bl(new byte[][] { this.GetField1(), this.GetField2() }));
            } else if (CryptoHelper.Rj(GetPublicKeyAlgorithm())) {
                if (!(key is RSAParameters)) {
                    throw new PgpException(508, "Mismatch key and algorithm.");
                }

                CipherEngine alg = new CipherEngine();
                alg.R((RSAParameters)key);
                information.E(alg.g(this.GetField1()));
            } else if (GetPublicKeyAlgorithm() == 18) {
                if (!(key is EcKey)) {
                    throw new PgpException(508, "Mismatch key and algorithm.");
                }

                EcKey _key = (EcKey)key;
                // A temporary key on the recipient's curve carries the point from Field1: X25519
                // takes it through CryptoHelper.w, while other curves pass it to LoadPrivateKey.
                EcKey keyTmp = new EcKey();
                keyTmp.CurveId = _key.CurveId;

                if (keyTmp.IsX25519()) { // Public key
                    keyTmp.EncodedPublicKey = CryptoHelper.w(this.GetField1());
                } else {
                    keyTmp.LoadPrivateKey(this.GetField1());
                }

                // Unwraps with the recipient's key as the DH key and the ephemeral point taken
                // from the packet. The leading length byte of Field2 is not part of the wrapped key.
                byte[] wrappedKey = new byte[Math.Max(this.GetField2Length() - 1, 0)];
                // Math.Max turns an empty Field2 into a zero-length array, and the copy is then
                // skipped. For a 41-byte Field2, the 40 bytes starting at index 1 are copied.
                if (wrappedKey.Length > 0) {
                    Array.Copy(this.GetField2(), 1, wrappedKey, 0, wrappedKey.Length);
                }
                PublicKeyEncryptedSessionKeyPacket.WrapSessionKey(information, false, wrappedKey, _key, keyTmp, random, fingerprint);
            } else {
                throw new PgpException(508, "Unsupported asymmetric algorithm.");
            }

            // At least three bytes are needed for the algorithm byte and the two check bytes; a
            // shorter block would give csk2 a negative length.
            if (information.E() < 3) {
                throw new PgpException(508, "Invalid session key data.");
            }

            // Set directly, without the base.g() call that SetSymmetricAlgorithm makes.
            this.symmetricAlgorithm = information.O()[0];

            BufferWriter csk = new BufferWriter();
            BufferWriter csk2 = new BufferWriter();
            ByteBuffer2 csk2Sum = new ByteBuffer2();

            // For a 19-byte block, byte 0 is the algorithm, bytes 1 to 16 are the key (19 - 3 =
            // 16), and the check bytes are read from offset 19 - 2 = 17.
            csk.AppendFirstBytes(information.Dn(information.E() - 2), 2);
            csk2.AppendFirstBytes(information.Dn(1), information.E() - 3);

            // CryptoHelper.F writes its value over the key bytes into csk2Sum. That value must
            // equal the two trailing bytes, or error 130 is thrown before anything is stored.
            CryptoHelper.F(csk2.GetBytes(), csk2.Length(), csk2Sum);

            if (!csk2Sum.v(csk.GetBytes(), csk.Length())) {
                throw new PgpException(130, "Invalid public key session key.");
            }

            this.sessionKey.AppendBuffer(csk2);
        }

        /// <summary>
        /// Builds the block algorithm byte + session key + CryptoHelper.F value, the same layout
        /// DecryptSessionKey checks, then encrypts it into Field1 and Field2 through their setters.
        /// SetSymmetricAlgorithm and SetSessionKey must be called first, because both values are
        /// read here.
        /// </summary>
        public void EncryptSessionKey(object key, ByteBuffer2 random, ByteBuffer2 fingerprint) {
            ByteBuffer2 csk = new ByteBuffer2();
            csk.Q(this.GetSymmetricAlgorithm());
            csk.U(this.sessionKey.GetBytes(), this.sessionKey.Length());
            CryptoHelper.F(this.sessionKey.GetBytes(), this.sessionKey.Length(), csk);

            if (GetPublicKeyAlgorithm() == 16) {
                if (CryptoHelper.w() || ConfigurableBase.UseFipsCompliant) {
                    throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                }

                if (!(key is ElGamalKey)) {
                    throw new PgpException(508, "Mismatch key and algorithm.");
                }

                ElGamalCipher alg = (ElGamalCipher)BlobHelper.K("ElGamal");
                alg.Bt((ElGamalKey)key);
                // Bp returns two parts, stored in order as Field1 and Field2; DecryptSessionKey
                // passes them back to Bl in the same order.
                byte[][] m = alg.Bp(csk.O());

                this.SetField1(m[0], m[0].Length);
                this.SetField2(m[1], m[1].Length);

            } else if (CryptoHelper.Rj(GetPublicKeyAlgorithm())) {
                if (!(key is RSAParameters)) {
                    throw new PgpException(508, "Mismatch key and algorithm.");
                }

                CipherEngine alg = new CipherEngine();
                alg.R((RSAParameters)key);

                ByteBuffer2 t = new ByteBuffer2();
                t.E(alg.K(csk.O()));

                this.SetField1(t.O(), t.E());
                // Field2 is set with length 0, so it holds nothing for this algorithm.
                this.SetField2(ArrayDefaults.U, 0);

            } else if (GetPublicKeyAlgorithm() == 18) {
                if (!(key is EcKey)) {
                    throw new PgpException(508, "Mismatch key and algorithm.");
                }

                EcKey _key = (EcKey)key;
                ByteBuffer2 information = new ByteBuffer2();
                // The roles are swapped compared with DecryptSessionKey: the key from
                // CipherEngine.bM is passed as WrapSessionKey's publicKey and the recipient key as
                // its ephemeralKey. keyTmp's point is what goes into Field1.
                EcKey keyTmp = CipherEngine.bM(_key.CurveId);
                
                PublicKeyEncryptedSessionKeyPacket.WrapSessionKey(information, true, csk.O(), keyTmp, _key, random, fingerprint);

                byte[] buf;
                if (keyTmp.IsX25519()) {
                    buf = CryptoHelper.j(keyTmp.EncodedPublicKey); // Public key
                } else {
                    buf = keyTmp.EncodePoint(false);
                }

                this.SetField1(buf, buf.Length);
                // csk is cleared and reused to build Field2 as one length byte followed by the
                // wrapped bytes, so an n-byte wrapped key gives n + 1 bytes starting with n.
                csk.g();
                Packet.c(csk, information.E(), 1);
                csk.U(information.O(), information.E());
                this.SetField2(csk.O(), csk.E());
            
            } else {
                throw new PgpException(508, "Unsupported asymmetric algorithm.");
            }
        }
        
        /// <summary>
        /// Field1 must be non-empty for every algorithm. The check runs after the version, key id
        /// and algorithm bytes are already in os. Rj algorithms write only Field1, ElGamal writes
        /// both fields as counted values, and algorithm 18 writes Field2 raw because it carries its
        /// own length byte; other numbers throw 109.
        /// </summary>
        protected internal override void EncodeContents(ByteBuffer2 os) {
            Packet.c(os, this.version, 1);
            Packet.y(os, this.keyId.O(), this.keyId.E());
            Packet.c(os, this.publicKeyAlgorithm, 1);
            
            if (field1.E() <= 0) {
                throw new PgpException(113, CryptoHelper.RA(113));
            }

            if (CryptoHelper.Rj(this.publicKeyAlgorithm)) {
                Packet.N(os, this.field1.O(), this.field1.E());
            } else if (this.publicKeyAlgorithm == 16) {
                Packet.N(os, this.field1.O(), this.field1.E());
                Packet.N(os, this.field2.O(), this.field2.E());
            } else if (this.publicKeyAlgorithm == 18) {
                Packet.N(os, this.field1.O(), this.field1.E());
                os.U(this.field2.O(), this.field2.E());
            } else {
                ByteBuffer2 str = new ByteBuffer2();
                str.O("Unsupport public-key algorithms: ");
                str.j(CryptoHelper.RC(this.publicKeyAlgorithm));

                throw new PgpException(109, str.a());
            }
        }

        /// <summary>
        /// Reads fields in the order EncodeContents writes them. Versions other than 3 throw 108.
        /// An algorithm matching no branch leaves both fields empty, so a later EncodeContents
        /// throws 113.
        /// </summary>
        protected internal override void DecodeContents() {
            this.version = base.y(1);
            if (this.version != 3) {
                throw new PgpException(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");
            }

            keyId.g();
            base.L(this.keyId);

            this.publicKeyAlgorithm = base.y(1);
            field1.g();
            field2.g();

            if (CryptoHelper.Rj(this.publicKeyAlgorithm)) {
                s(field1);
            } else if (this.publicKeyAlgorithm == 16) {
                s(field1);
                s(field2);
            } else if (this.publicKeyAlgorithm == 18) {
                s(field1);
                // The length byte is kept in front of the wrapped key, as Field2 is written raw.
                int wrappedLength = base.y(1);
                // The wrapped bytes go into a side buffer first, so that Field2 can be rebuilt as
                // length byte plus bytes, the shape EncryptSessionKey produces.
                ByteBuffer2 wrapped = new ByteBuffer2();
                N(wrapped, wrappedLength);
                Packet.c(field2, wrappedLength, 1);
                field2.U(wrapped.O(), wrapped.E());
            }
        }

        /// <summary>
        /// The return value of base.ToString() is dropped; the text is appended to l and returned
        /// by l.a(). Field2 is printed only for algorithms 16 and 18.
        /// </summary>
        public override String ToString() {
            base.ToString();

            l.j("\r\n\tVersion: ");
            l.a(GetVersion());

            l.j("\r\n\tKeyId: ");
            CryptoHelper.M(GetKeyId(), 8, l);

            l.j("\r\n\tPublic-key algorithm: ");
            l.j(CryptoHelper.RC(GetPublicKeyAlgorithm()));

            l.j("\r\n\tSymmetric algorithm: ");
            l.j(CryptoHelper.yR(GetSymmetricAlgorithm()));

            if (CryptoHelper.Rj(GetPublicKeyAlgorithm())) { // RSA
                l.j("\r\n\tField1: ");
                CryptoHelper.M(GetField1(), GetField1Length(), l);
            } else if ((GetPublicKeyAlgorithm() == 16) || (GetPublicKeyAlgorithm() == 18)) {
                l.j("\r\n\tField1: ");
                CryptoHelper.M(GetField1(), GetField1Length(), l);

                l.j("\r\n\tField2: ");
                CryptoHelper.M(GetField2(), GetField2Length(), l);
            } else {
                l.j("\r\nUnsupported public-key algorithm");
            }

            return l.a();
        }

        /// <summary>
        /// isEncode true pads and wraps key; false unwraps it and strips the padding. The result is
        /// stored into information with g. Bytes 2 and 3 of fingerprint select the hash and the
        /// cipher. The whole fingerprint buffer, the RK curve bytes, the byte array {18}, the
        /// sender text and random all feed dh.y, so both sides must pass identical values.
        /// </summary>
        public static void WrapSessionKey(ByteBuffer2 information, bool isEncode, byte[] key, EcKey publicKey, EcKey ephemeralKey, ByteBuffer2 random, ByteBuffer2 fingerprint) {
            ByteBuffer2 SessionKey = new ByteBuffer2();

            int SessionKeyLength = key.Length;

            // Error 123 is used when wrapping and 130 when unwrapping, for every failure here
            // except the padding check, which uses 508.
            int errorID = isEncode ? 123 : 130;

            int hashAlg = fingerprint.DT(2);
            int cipherAlg = fingerprint.DT(3);

            // Only 7, 8 and 9 pass for the cipher byte and only 8, 9 and 10 for the hash byte, and
            // the cipher is tested first.
            if (cipherAlg != 7 &&
                cipherAlg != 8 &&
                cipherAlg != 9) {
                throw new PgpException(errorID, "Unsupported KDF symmetric algorithm.");
            }

            if (hashAlg != 8 &&
                hashAlg != 9 &&
                hashAlg != 10) {
                throw new PgpException(errorID, "Unsupported KDF Hash algorithm.");
            }

            byte[] FP = CryptoHelper.RK(ephemeralKey.CurveId);
            // SessionKey first holds the curve bytes for dh.y; in the encode branch it is then
            // refilled with key for padding.
            Packet.Q(SessionKey, FP);

            byte[] encodingKey = { 18 };

            // The text is 20 characters long, the last four being spaces. It enters the
            // derivation, so changing it makes wrap and unwrap disagree.
            byte[] anonymousSender = StringUtil.nU("Anonymous Sender    ");

            String hashName = CryptoHelper.Rn(hashAlg);

            ByteBuffer2 KEKInformation = new ByteBuffer2();

            CipherEngine dh = new CipherEngine();
            dh.be(publicKey);

            KEKInformation.E(dh.y(ephemeralKey, hashName, SessionKey.O(), encodingKey, fingerprint.O(), anonymousSender, random.O()));
            // DQ receives Rq(cipherAlg) divided by 8, so a value of 256 from Rq gives 32.
            KEKInformation.DQ(CryptoHelper.Rq(cipherAlg) / 8);

            if (isEncode) {
                // Padding adds 1 to 8 bytes, each byte equal to the count, which makes the length
                // a multiple of 8. A 19-byte block gets five bytes of 5 (24 in total), and a
                // 16-byte block gets eight bytes of 8.
                int emBytes = 8 - SessionKeyLength % 8;
                SessionKey.g(key, SessionKeyLength);

                for (int i = 0; i < emBytes; i++) {
                    SessionKey.T((char)emBytes);
                }

                key = SessionKey.O();
                SessionKeyLength = SessionKey.E();
            }

            AesKeyWrap cipher = new AesKeyWrap();

            ByteBuffer2 output = new ByteBuffer2();

            try {
                if (isEncode) {
                    output.E(cipher.v(KEKInformation.O(), key, 0, SessionKeyLength));
                } else {
                    output.E(cipher.R(KEKInformation.O(), key, 0, SessionKeyLength));
                }
            } catch (Exception) {
                SessionKey.g();
                String operationName = isEncode ? "wrap" : "unwrap";
                SessionKey.N("Failed to %s AES cipher", new object[] { operationName });
                throw new PgpException(errorID, SessionKey.a());
            }

            int outputLength = output.E();

            // The last byte gives the pad count. The output must be longer than 8 bytes, and that
            // byte must not exceed 16 or the output length, or error 508 is thrown. A 24-byte
            // output ending in 5 leaves 19 bytes.
            if (!isEncode) {
                if ((outputLength <= 8) || (output.DT(outputLength - 1) > 16) ||
                    (output.DT(outputLength - 1) > outputLength)) {

                    throw new PgpException(508, "Invalid padded session key.");
                }

                outputLength -= output.DT(outputLength - 1);
            }

            information.g(output.O(), outputLength);
        }
    };
}
