/*
 * Models a signature packet of version 3 or 4: its header fields, the hashed and unhashed
 * subpacket lists, a two-byte left hash and up to two signature value buffers. DecodeBody and
 * EncodeBody convert between body bytes and these fields; for version 4 they use ReadSubpackets,
 * WriteSubpackets and CreateSubpacket on the subpacket areas. Sign feeds caller data through
 * ComputeHash and stores the result through CreateSignature. VerifyWithDigest and VerifyWithPacket
 * rebuild the digest (HashSignedData also covers a key and a related packet) and check it in
 * VerifySignature. Version 4 lookups go through FindSubpacket, while version 3 keeps creation time
 * and issuer key ID in fields.
 */
using System.Security.Cryptography;

namespace ConnectionProperties
{
    internal sealed class SignaturePacket : Packet
    {
        #region Fields
        private int version;
        private int signatureType;
        private int publicKeyAlgorithm;
        private int hashAlgorithm;
        private long creationTime;
        /// <summary>
        /// Set from outputStream.E() right after the hashed area in EncodeBody, or from rM() in
        /// DecodeBody. ComputeHash and HashSignedData hash this many bytes from the start of
        /// base.a(), so it stays 0 until the body is encoded or parsed.
        /// </summary>
        private int hashedDataLength;
        /// <summary>
        /// Entries here sit inside the hashed range. FindSubpacket searches this list before
        /// unhashedSubpackets, which is where SetIssuerKeyId adds a new IssuerKeyId.
        /// </summary>
        private ObjectList hashedSubpackets = new ObjectList();
        private ObjectList unhashedSubpackets = new ObjectList();
        /// <summary>
        /// Set by CreateSignature to the first two digest bytes. VerifySignature compares them with
        /// the recomputed digest before doing the full check.
        /// </summary>
        private ByteBuffer2 leftHash = new ByteBuffer2();
        /// <summary>
        /// For algorithm codes 17, 19 and 22 the signature output is split between signedData1 and
        /// signedData2. Otherwise all of it goes to signedData1 and signedData2.g() is called.
        /// </summary>
        private ByteBuffer2 signedData1 = new ByteBuffer2();
        private ByteBuffer2 signedData2 = new ByteBuffer2();
        /// <summary>
        /// Used by the version 3 body layout; version 4 keeps the key ID in an IssuerKeyId
        /// subpacket. SetIssuerKeyId updates both.
        /// </summary>
        private ByteBuffer2 issuerKeyId = new ByteBuffer2();
        #endregion Fields

        #region Constructors
        public SignaturePacket()
        {
            // New packets default to version 4, signature type 0, public-key algorithm 1, hash
            // algorithm 2 and creationTime from CryptoHelper.M(). EncodeBody writes these values
            // unless a setter changes them.
            U(2);
            this.version = 4;
            this.signatureType = 0;
            this.publicKeyAlgorithm = 1;
            this.hashAlgorithm = 2;
            this.hashedDataLength = 0;
            this.creationTime = CryptoHelper.M();
        }
        #endregion Constructors

        #region Properties
        #region Version
        public int GetVersion()
        {
            this.y();

            int version = this.version;
            return version;
        }

        public void SetVersion(int value)
        {
            // Assigning the current version returns before validation, so neither an exception nor
            // g() happens. Any other value outside 3 and 4 throws PgpException 108 and leaves the
            // field unchanged. Moving to version 3 or lower also calls R(false).
            if (this.version == value) return;
            ValidateVersion(value);
            this.version = value;
            if (this.version <= 3) R(false);
            this.g();
        }
        #endregion Version

        #region SignatureType
        public int GetSignatureType()
        {
            this.y();

            int signatureType = this.signatureType;
            return signatureType;
        }

        public void SetSignatureType(int value)
        {
            // Like the algorithm setters, this accepts any int and calls g() only on a real
            // change. Signature types are checked later, by CheckSignatureType inside
            // HashSignedData.
            if (this.signatureType == value) return;
            this.signatureType = value;
            this.g();
        }
        #endregion SignatureType

        #region PublicKeyAlgorithm
        public int GetPublicKeyAlgorithm()
        {
            this.y();

            int publicKeyAlgorithm = this.publicKeyAlgorithm;
            return publicKeyAlgorithm;
        }

        public void SetPublicKeyAlgorithm(int value)
        {
            if (this.publicKeyAlgorithm == value) return;
            this.publicKeyAlgorithm = value;
            this.g();
        }
        #endregion PublicKeyAlgorithm

        #region HashAlgorithm
        public int GetHashAlgorithm()
        {
            this.y();

            int hashAlgorithm = this.hashAlgorithm;
            return hashAlgorithm;
        }

        public void SetHashAlgorithm(int value)
        {
            if (this.hashAlgorithm == value) return;
            this.hashAlgorithm = value;
            this.g();
        }
        #endregion HashAlgorithm

        #region HashedSubPacket
        public ObjectList GetHashedSubpackets()
        {
            this.y();

            ObjectList hashedSubPacket = this.hashedSubpackets;
            return hashedSubPacket;
        }
        #endregion HashedSubPacket

        #region UnhashedSubPacket
        public ObjectList GetUnhashedSubpackets()
        {
            this.y();

            ObjectList unhashedSubPacket = this.unhashedSubpackets;
            return unhashedSubPacket;
        }
        #endregion UnhashedSubPacket
        #endregion Properties

        #region Methods
        #region GetLeftHash
        public byte[] GetLeftHash()
        {
            this.y();

            byte[] leftHash = this.leftHash.O();
            return leftHash;
        }
        #endregion GetLeftHash

        #region GetLeftHashLength
        public int GetLeftHashLength()
        {
            this.y();

            int leftHashLength = this.leftHash.E();
            return leftHashLength;
        }
        #endregion GetLeftHashLength

        #region SetLeftHash
        public void SetLeftHash(byte[] leftHash, int leftHashLength)
        {
            // CreateSignature calls this with length 2 on the digest, and VerifySignature returns
            // false unless GetLeftHashLength() is 2.
            this.leftHash.g(leftHash, leftHashLength);
            this.g();
        }
        #endregion SetLeftHash

        #region GetSignedData1
        public byte[] GetSignedData1()
        {
            this.y();

            byte[] data1 = this.signedData1.O();
            return data1;
        }
        #endregion GetSignedData1

        #region GetSignedData1Length
        public int GetSignedData1Length()
        {
            this.y();

            int data1Length = this.signedData1.E();
            return data1Length;
        }
        #endregion GetSignedData1Length

        #region GetSignedData2
        public byte[] GetSignedData2()
        {
            this.y();

            byte[] data2 = this.signedData2.O();
            return data2;
        }
        #endregion GetSignedData2

        #region GetSignedData2Length
        public int GetSignedData2Length()
        {
            this.y();

            int data2Length = this.signedData2.E();
            return data2Length;
        }
        #endregion GetSignedData2Length

        #region GetHashedDataLength
        public int GetHashedDataLength()
        {
            this.y();

            base.a();
            int hashedDataLength = this.hashedDataLength;

            return hashedDataLength;
        }
        #endregion GetHashedDataLength

        #region AddCertificationSubpackets
        public void AddCertificationSubpackets(int subPacketCode)
        {
            // A creation-time subpacket is always added to the hashed list. Only codes 16 through
            // 19 also add the symmetric, hash and compression preferences, Features and
            // KeyServerPreferences; every other code stops after the first add.
            SignatureCreationTime created = (SignatureCreationTime)CreateSubpacket(2, false);
            created.K(CryptoHelper.M());
            this.hashedSubpackets.Add(created);

            bool qq;
            if (subPacketCode <= 19 && subPacketCode >= 16)
            {
                PreferredSymmetricAlgorithms symmetric = (PreferredSymmetricAlgorithms)CreateSubpacket(11, false);
                // When ConfigurableBase.UseFipsCompliant is set, every code in CryptoHelper.R()
                // must pass CryptoHelper.Z against CryptoHelper.F(). The first failure throws
                // PgpException 125 naming that algorithm, after the creation-time subpacket has
                // already been added.
                qq = ConfigurableBase.UseFipsCompliant;
                if (qq)
                {
                    byte[] prefer = CryptoHelper.R();
                    for (int i = 0; i < prefer.Length; i++)
                    {
                        qq = CryptoHelper.Z(CryptoHelper.F(), prefer[i]);
                        if (!qq) throw new PgpException(125, CryptoHelper.yR(prefer[i]) + " is not a FIPS compliant algorithm.");
                    }
                }
                symmetric.y(CryptoHelper.R(), CryptoHelper.y());
                this.hashedSubpackets.Add(symmetric);

                PreferredHashAlgorithms hash = (PreferredHashAlgorithms)CreateSubpacket(21, false);
                // Same check for hash codes: each entry of CryptoHelper.s() is tested against
                // CryptoHelper.v(), and a failure throws PgpException 126. By then the symmetric
                // preferences are already in the list.
                qq = ConfigurableBase.UseFipsCompliant;
                if (qq)
                {
                    byte[] prefer = CryptoHelper.s();
                    for (int i = 0; i < prefer.Length; i++)
                    {
                        qq = CryptoHelper.Z(CryptoHelper.v(), prefer[i]);
                        if (!qq) throw new PgpException(126, CryptoHelper.Rn(prefer[i]) + " is not a FIPS compliant algorithm.");
                    }
                }
                hash.y(CryptoHelper.s(), CryptoHelper.L());
                this.hashedSubpackets.Add(hash);

                // Compression preferences are not run through the FIPS check.
                PreferredCompressionAlgorithms compression = (PreferredCompressionAlgorithms)CreateSubpacket(22, false);
                compression.y(CryptoHelper.K(), CryptoHelper.x());
                this.hashedSubpackets.Add(compression);

                Features features = (Features)CreateSubpacket(30, false);
                // One array is reused: Features gets it holding 0x01, and then its single byte
                // becomes 0x80 for KeyServerPreferences.
                byte[] modifiedDetection = { 0x01 };
                features.y(modifiedDetection, 1);
                this.hashedSubpackets.Add(features);

                KeyServerPreferences keyServer = (KeyServerPreferences)CreateSubpacket(23, false);
                modifiedDetection[0] = 0x80;
                keyServer.y(modifiedDetection, 1);
                this.hashedSubpackets.Add(keyServer);
            }
        }
        #endregion AddCertificationSubpackets

        #region Sign
        public bool VerifyWithDigest(PublicKeyPacket publicKey, CipherEngine input)
        {
            // ComputeHash feeds input this packet's trailer and writes the digest here; a null
            // input throws PgpException 508. input must already hold the signed data.
            BufferWriter inputtream = new BufferWriter();

            ComputeHash(input, inputtream);
            bool input2 = this.VerifySignature(publicKey, inputtream.GetBytes(), inputtream.Length());
            return input2;
        }

        public bool VerifyWithPacket(PublicKeyPacket publicKey, Packet sigSubPackets)
        {
            BufferWriter input = new BufferWriter();

            // HashSignedData builds its own hasher from GetHashAlgorithm(), so no caller hash
            // state is involved. The packet type of sigSubPackets must fit the signature type, or
            // it throws.
            this.HashSignedData(publicKey, sigSubPackets, input);

            bool hashCalc = this.VerifySignature(publicKey, input.GetBytes(), input.Length());
            return hashCalc;
        }

        public void Sign(SecretKeyPacket secretKey, string password, bool forceVersion3, CipherEngine input)
        {
            BufferWriter inputstream = new BufferWriter();

            // The version is fixed before hashing because ComputeHash picks the trailer by
            // version. Without forceVersion3, secretKey.U() is used, and SetVersion throws 108
            // unless it is 3 or 4.
            if (forceVersion3)
                this.SetVersion(3);
            else
                this.SetVersion(secretKey.U());

            ComputeHash(input, inputstream);
            CreateSignature(secretKey, password, inputstream.GetBytes(), inputstream.Length());
        }
        #endregion Sign

        #region Version 3
        #region GetIssuerKeyId
        public byte[] GetIssuerKeyId()
        {
            byte[] keyId;
            // Version 3 returns the issuerKeyId field. Otherwise the IssuerKeyId subpacket is
            // looked up in the hashed list and then the unhashed one, falling back to
            // ArrayDefaults.U when none exists.
            if (GetVersion() == 3)
            {
                keyId = this.issuerKeyId.O();
            }
            else
            {
                IssuerKeyId c = (IssuerKeyId)this.FindSubpacket(16);
                keyId = (c == null) ? ArrayDefaults.U : c.F();
            }
            return keyId;
        }
        #endregion GetIssuerKeyId

        #region SetIssuerKeyId
        public void SetIssuerKeyId(byte[] keyId, int keyIdLength)
        {
            // The key ID goes to both places so GetIssuerKeyId agrees for either version. An
            // IssuerKeyId found in either list is updated where it sits; a new one is created only
            // in the unhashed list.
            IssuerKeyId c = (IssuerKeyId)this.FindSubpacket(16);
            if (c == null)
            {
                c = (IssuerKeyId)CreateSubpacket(16, false);
                c.O(keyId, keyIdLength);

                this.GetUnhashedSubpackets().Add(c);
            }
            else
            {
                c.O(keyId, keyIdLength);
            }

            this.issuerKeyId.g(keyId, keyIdLength);
            this.g();
        }
        #endregion SetIssuerKeyId
        #endregion Version 3

        #region Version 4
        #region GetCreationTime
        public long GetCreationTime()
        {
            long t;
            // Version 3 uses the creationTime field. Otherwise the SignatureCreationTime subpacket
            // is used, and a missing one gives 0, so the constructor's creationTime is not
            // consulted for version 4.
            if (GetVersion() == 3)
            {
                t = creationTime;
            }
            else
            {
                SignatureCreationTime created = (SignatureCreationTime)this.FindSubpacket(2);
                t = (created == null) ? 0 : created.R();
            }
            return t;
        }
        #endregion GetCreationTime

        #region GetKeyExpirationTime
        public uint GetKeyExpirationTime()
        {
            uint x;
            // Version 3 and a missing KeyExpirationTime subpacket both return 0, the same as a
            // stored value of 0.
            if (GetVersion() == 3)
            {
                x = 0;
            }
            else
            {
                KeyExpirationTime q = (KeyExpirationTime)this.FindSubpacket(9);
                x = (q == null) ? 0 : q.y();
            }
            return x;
        }
        #endregion GetKeyExpirationTime

        #region HasKeyFlags
        public bool HasKeyFlags()
        {
            // Lets callers tell a stored KeyFlags value from the 0x0F default that GetKeyFlags
            // returns for version 3 or when the subpacket is missing.
            bool qq = GetVersion() != 3 && this.FindSubpacket(27) != null;
            return qq;
        }
        #endregion HasKeyFlags

        #region GetKeyFlags
        public int GetKeyFlags()
        {
            int t;
            if (GetVersion() == 3)
            {
                t = 0x0F;
            }
            else
            {
                KeyFlags n = (KeyFlags)this.FindSubpacket(27);
                bool qq = (n == null);
                if (qq) t = 0x0F;
                else t = n.s()[0] & 0x00FF;
            }
            return t;
        }
        #endregion GetKeyFlags

        #region GetFeatures
        public int GetFeatures()
        {
            // Unlike the other lookups this does not branch on version: FindSubpacket runs for
            // version 3 too, and a missing Features subpacket gives 0.
            Features n = (Features)this.FindSubpacket(30);
            int t = 0;
            if (n != null) t = (n.s()[0] & 0x00FF);
            return t;
        }
        #endregion GetFeatures

        #region GetRevocationKeyFingerprint
        public byte[] GetRevocationKeyFingerprint()
        {
            byte[] fingerprint;
            // Version 3 or a missing RevocationKey subpacket yields ArrayDefaults.U rather than
            // null.
            if (GetVersion() == 3)
            {
                fingerprint = ArrayDefaults.U;
            }
            else
            {
                RevocationKey h = (RevocationKey)this.FindSubpacket(12);
                fingerprint = (h == null) ? ArrayDefaults.U : h.GetFingerprint();
            }
            return fingerprint;
        }
        #endregion GetRevocationKeyFingerprint

        #region GetRevocationCode
        public int GetRevocationCode()
        {
            int rc;
            // Version 3 or a missing RevocationReason gives 0; GetRevocationReason mirrors this
            // with an empty string.
            if (GetVersion() == 3)
            {
                rc = 0;
            }
            else
            {
                RevocationReason v = (RevocationReason)this.FindSubpacket(29);
                rc = (v == null) ? 0 : v.GetReasonCode();
            }
            return rc;
        }
        #endregion GetRevocationCode

        #region GetRevocationReason
        public string GetRevocationReason()
        {
            string rd;
            if (GetVersion() == 3)
            {
                rd = "";
            }
            else
            {
                RevocationReason v = (RevocationReason)this.FindSubpacket(29);
                rd = (v == null) ? "" : v.GetReasonText();
            }
            return rd;
        }
        #endregion GetRevocationReason

        #region CopyPreferredSymmetricAlgorithms
        public void CopyPreferredSymmetricAlgorithms(ByteBuffer2 inputtream)
        {
            PreferredSymmetricAlgorithms p;
            // The result is appended to inputtream, not returned. For version 4 with a
            // PreferredSymmetricAlgorithms subpacket, its L() bytes are appended; otherwise
            // D(CryptoHelper.F()) supplies the default. The hash and compression versions below
            // follow the same pattern.
            if (GetVersion() == 3)
            {
                inputtream.D(CryptoHelper.F());
                return;
            }

            p = (PreferredSymmetricAlgorithms)this.FindSubpacket(11);
            if (p == null)
            {
                inputtream.D(CryptoHelper.F());
            }
            else
            {
                inputtream.U(p.s(), p.L());
            }
        }
        #endregion CopyPreferredSymmetricAlgorithms

        #region CopyPreferredHashAlgorithms
        public void CopyPreferredHashAlgorithms(ByteBuffer2 inputtream)
        {
            PreferredHashAlgorithms p;
            if (GetVersion() == 3)
            {
                inputtream.D(CryptoHelper.v());
                return;
            }

            p = (PreferredHashAlgorithms)this.FindSubpacket(21);
            if (p == null)
            {
                inputtream.D(CryptoHelper.v());
            }
            else
            {
                inputtream.U(p.s(), p.L());
            }
        }
        #endregion CopyPreferredHashAlgorithms

        #region CopyPreferredCompressionAlgorithms
        public void CopyPreferredCompressionAlgorithms(ByteBuffer2 inputtream)
        {
            PreferredCompressionAlgorithms p;
            if (GetVersion() == 3)
            {
                // The compression default is the first four bytes of Padding.T, used both for
                // version 3 and when the subpacket is missing.
                inputtream.U(Padding.T, 4);
                return;
            }

            p = (PreferredCompressionAlgorithms)this.FindSubpacket(22);
            if (p == null)
            {
                inputtream.U(Padding.T, 4);
            }
            else
            {
                inputtream.U(p.s(), p.L());
            }
        }
        #endregion CopyPreferredCompressionAlgorithms
        #endregion Version 4
        #endregion Methods

        #region Private methods
        #region ValidateVersion
        private void ValidateVersion(int t)
        {
            // Only 3 and 4 pass; encoding, decoding, hashing, signing and verification all call
            // this first.
            if (t != 3 && t != 4)
            {
                throw new PgpException(108, "Do not support version " + t.ToString() + "  signature packet");
            }
        }
        #endregion ValidateVersion

        #region FindSubpacket
        private Packet FindSubpacket(int type)
        {
            // Returns the first subpacket whose P() equals type, or null if neither list has one.
            // The hashed list is searched completely before the unhashed one, so a hashed entry
            // wins over an unhashed entry of the same type.
            ObjectList list = this.GetHashedSubpackets();
            for (int i = 0; i < list.Count; i++)
            {
                Packet subPacket = (Packet)list[i];
                if (subPacket.P() == type) return subPacket;
            }

            list = this.GetUnhashedSubpackets();
            for (int i = 0; i < list.Count; i++)
            {
                Packet subPacket = (Packet)list[i];
                if (subPacket.P() == type) return subPacket;
            }

            return null;
        }
        #endregion FindSubpacket

        #region Verifying
        private bool VerifySignature(PublicKeyPacket aKey, byte[] input, int uen)
        {
            this.ValidateVersion(GetVersion());

            // The cheap rejections come first: fewer than 2 digest bytes, a stored left hash that
            // is not 2 bytes, or a mismatch in either of the first two bytes returns false without
            // touching the key.
            if (uen < 2 || GetLeftHashLength() != 2) return false;
            if ((input[0] != GetLeftHash()[0]) || (input[1] != GetLeftHash()[1])) return false;

            object keyD = aKey.ReadPublicKeyParameters();
            bool qq = false;
            // Only after the left-hash match are the key parameters read. Both signature buffers,
            // with their lengths, go to CryptoHelper.U together with
            // CryptoHelper.Rn(GetHashAlgorithm()).
            qq = CryptoHelper.U(keyD, this.GetSignedData1(), GetSignedData1Length(), this.GetSignedData2(), this.GetSignedData2Length(), input, uen, CryptoHelper.Rn(GetHashAlgorithm()));

            return qq;
        }
        #endregion Verifying

        #region Creating
        private void CreateSignature(SecretKeyPacket secretKey, string password, byte[] sigData, int sigLen)
        {
            this.ValidateVersion(GetVersion());

            // The left hash is stored before signing, so it is set even if signing then fails.
            this.SetLeftHash(sigData, 2);
            try
            {
                object prikey = secretKey.GetKeyParameters(password);
                int algorithm = this.GetPublicKeyAlgorithm();
                ByteBuffer2 outputRes = new ByteBuffer2();
                CryptoHelper.U(prikey, sigData, sigLen, CryptoHelper.Rn(this.GetHashAlgorithm()), outputRes);
                switch (algorithm)
                {
                    case 17:
                    case 19:
                    case 22:
                        {
                            // Example: a 64-byte result gives 32 bytes to each buffer. With 65
                            // bytes, signedData1 gets 32 and signedData2 the remaining 33, taken
                            // from Dn(32).
                            int keyLength = outputRes.E() / 2;
                            this.signedData1.g(outputRes.O(), keyLength);
                            this.signedData2.g(outputRes.Dn(keyLength), outputRes.E() - keyLength);
                            break;
                        }
                    default:
                        {
                            this.signedData1.g(outputRes.O(), outputRes.E());
                            this.signedData2.g();
                            break;
                        }
                }
            }
            catch (CryptographicException ex)
            {
                // Only CryptographicException is wrapped, as PgpException 120; other exceptions
                // pass through unchanged.
                throw new PgpException(ex, 120, CryptoHelper.RA(120));
            }

            {
                // The issuer key ID is copied from secretKey only after a signature was produced,
                // because an exception above leaves this block unreached.
                ByteBuffer2 keyId = new ByteBuffer2();
                secretKey.K(keyId);
                this.SetIssuerKeyId(keyId.O(), keyId.E());
            }
        }
        #endregion Creating

        #region ComputeHash
        private void ComputeHash(CipherEngine input, BufferWriter output)
        {
            if (input == null)
            {
                throw new PgpException(508, "hash is null.");
            }

            this.ValidateVersion(GetVersion());

            byte[] tail = new byte[2];
            try
            {
                ByteBuffer2 trailer = new ByteBuffer2();
                // Version 4 feeds input the first GetHashedDataLength() bytes of base.a(), then
                // 0x04 0xFF, then the hashed length through the trailer. Version 3 puts only the
                // signature type and creation time in the trailer. CryptoHelper.R adds the trailer
                // and CryptoHelper.s writes the digest to output.
                if (GetVersion() == 4)
                {
                    tail[0] = 0x04;
                    tail[1] = (byte)0xFF;
                    CryptoHelper.U(input, base.a(), 0, GetHashedDataLength());
                    CryptoHelper.U(input, tail, 2);
                    Packet.c(trailer, GetHashedDataLength(), 4);
                }
                else if (GetVersion() == 3)
                {
                    Packet.c(trailer, this.GetSignatureType(), 1);
                    Packet.U(trailer, GetCreationTime());
                }
                CryptoHelper.R(input, trailer.O(), trailer.E());
                CryptoHelper.s(input, output);
            }
            catch (CryptographicException ex)
            {
                throw new PgpException(ex);
            }
        }
        #endregion ComputeHash

        #region Signing
        private void HashSignedData(PublicKeyPacket sKey, Packet sigSubPackets, BufferWriter inputtream)
        {
            this.ValidateVersion(GetVersion());

            Packet subPackets = sigSubPackets;
            ByteBuffer2 subPacketStream = new ByteBuffer2();
            try
            {
                // sigTypes has room for five entries. Only the count passed to CheckSignatureType
                // is compared, so unused zero slots never match a signature type of 0.
                int[] sigTypes = new int[5];
                // Reused as the one-byte prefix 0x99 or 0xB4, and at the end as the two-byte 0x04
                // 0xFF marker; only the first byte is hashed in the prefix cases.
                byte[] symmPrefix = new byte[2];
                CipherEngine hasher = CryptoHelper.L(GetHashAlgorithm());
                // Every packet type except 11 first hashes sKey as 0x99, its body length in two
                // bytes and then its body.
                if (subPackets.P() != 11)
                {
                    symmPrefix[0] = (byte)0x99;
                    CryptoHelper.U(hasher, symmPrefix, 1);
                    subPacketStream.g();
                    Packet.c(subPacketStream, sKey.GetBodyLength(), 2);
                    CryptoHelper.U(hasher, subPacketStream.O(), subPacketStream.E());
                    CryptoHelper.U(hasher, sKey.a(), sKey.GetBodyLength());
                }

                // Type 13 requires signature type 0x10-0x13. Its body is hashed, preceded by 0xB4
                // and a four-byte length only for version 4.
                if (subPackets.P() == 13)
                {
                    sigTypes[0] = 0x10;
                    sigTypes[1] = 0x11;
                    sigTypes[2] = 0x12;
                    sigTypes[3] = 0x13;

                    symmPrefix[0] = (byte)0xB4;
                    CheckSignatureType(sigTypes, 4);
                    if (GetVersion() == 4)
                    {
                        CryptoHelper.U(hasher, symmPrefix, 1);
                        subPacketStream.g();
                        Packet.c(subPacketStream, subPackets.M(), 4);

                        CryptoHelper.U(hasher, subPacketStream.O(), subPacketStream.E());
                    }

                    CryptoHelper.U(hasher, subPackets.a(), subPackets.M());
                }
                else if (subPackets.P() == 6 || subPackets.P() == 14 || subPackets.P() == 5 || subPackets.P() == 7)
                {
                    sigTypes[0] = 0x18;
                    sigTypes[1] = 0x19;
                    sigTypes[2] = 0x28;
                    sigTypes[3] = 0x20;
                    sigTypes[4] = 0x1F;
                    CheckSignatureType(sigTypes, 5);
                    // Types 6, 14, 5 and 7 accept signature types 0x18, 0x19, 0x28, 0x20 and 0x1F.
                    // Only the first three also hash sigSubPackets itself in the same 0x99 layout
                    // as sKey.
                    if (this.GetSignatureType() == 0x18 || this.GetSignatureType() == 0x19 || this.GetSignatureType() == 0x28)
                    {
                        symmPrefix[0] = (byte)0x99;
                        // The cast assumes sigSubPackets is a PublicKeyPacket in this branch; any
                        // other class throws InvalidCastException.
                        PublicKeyPacket k = (PublicKeyPacket)subPackets;
                        CryptoHelper.U(hasher, symmPrefix, 1);
                        subPacketStream.g();
                        Packet.c(subPacketStream, k.GetBodyLength(), 2);

                        CryptoHelper.U(hasher, subPacketStream.O(), subPacketStream.E());
                        CryptoHelper.U(hasher, k.a(), k.GetBodyLength());
                    }
                }
                else if (subPackets.P() == 11)
                {
                    // Type 11 needs signature type 0x00 or 0x01 and hashes the raw value instead
                    // of a key.
                    sigTypes[0] = 0x00;
                    sigTypes[1] = 0x01;
                    RawValuePacket v = (RawValuePacket)subPackets;
                    CheckSignatureType(sigTypes, 2);
                    CryptoHelper.U(hasher, v.s(), v.T());
                }
                else
                {
                    throw new PgpException(112, "Unsupported signature type.");
                }

                // Same trailer as in ComputeHash, so both verification paths end with identical
                // bytes for a given packet.
                if (GetVersion() == 4)
                {
                    symmPrefix[0] = 4;
                    symmPrefix[1] = (byte)0xFF;
                    CryptoHelper.U(hasher, base.a(), GetHashedDataLength());
                    CryptoHelper.U(hasher, symmPrefix, 2);
                    subPacketStream.g();
                    Packet.c(subPacketStream, GetHashedDataLength(), 4);
                }
                else if (GetVersion() == 3)
                {
                    subPacketStream.g();
                    Packet.c(subPacketStream, GetSignatureType(), 1);
                    Packet.U(subPacketStream, GetCreationTime());
                }

                CryptoHelper.R(hasher, subPacketStream.O(), subPacketStream.E());
                CryptoHelper.s(hasher, inputtream);
            }
            catch (CryptographicException ex)
            {
                throw new PgpException(ex);
            }
        }
        #endregion Signing

        #region CheckSignatureType
        private void CheckSignatureType(int[] sigType, int sigTypelen)
        {
            // Returns on the first of the leading sigTypelen entries that equals
            // GetSignatureType(); a null array or no match throws PgpException 111. Example: with
            // {0x10, 0x11, 0x12, 0x13, 0} and length 4, type 0x12 passes and type 0 throws.
            if (sigType != null)
            {
                for (int i = 0; i < sigTypelen; i++)
                {
                    if (this.GetSignatureType() == sigType[i])
                    {
                        return;
                    }
                }
            }
            throw new PgpException(111, "Unexpected signature type.");
        }
        #endregion CheckSignatureType

        #region OnFormatting
        protected internal override void EncodeBody(ByteBuffer2 outputStream)
        {
            this.ValidateVersion(version);

            // Field order is version, type and algorithms. Version 3 inserts creation time and
            // issuer key ID between type and algorithms; version 4 appends the two subpacket areas
            // after the algorithms. DecodeBody reads exactly this order.
            Packet.c(outputStream, version, 1);
            if (version == 3) Packet.c(outputStream, 5, 1);  //HashLength

            Packet.c(outputStream, signatureType, 1);  //SignType

            if (version == 3)
            {
                Packet.U(outputStream, creationTime);
                Packet.y(outputStream, issuerKeyId.O(), issuerKeyId.E());
            }

            Packet.c(outputStream, publicKeyAlgorithm, 1);  //PubAlgorithm
            Packet.c(outputStream, hashAlgorithm, 1);  //HashAlgorithm

            if (version == 4)
            {
                WriteSubpackets(outputStream, hashedSubpackets);
                // outputStream.E() counts everything written so far, so hashedDataLength covers
                // version through the hashed area only if outputStream was empty when EncodeBody
                // began. Example: 4 header bytes plus a 2-byte area length and 10 subpacket bytes
                // gives 16.
                hashedDataLength = outputStream.E();  //HashLen
                WriteSubpackets(outputStream, unhashedSubpackets);
            }  //SubPacket

            outputStream.U(leftHash.O(), leftHash.E());     //Hash

            // Each signature buffer is written only when non-empty; DecodeBody reads each one only
            // when rP() is true.
            if (signedData1.E() > 0) Packet.N(outputStream, signedData1.O(), signedData1.E());
            if (signedData2.E() > 0) Packet.N(outputStream, signedData2.O(), signedData2.E());
        }
        #endregion OnFormatting

        #region OnParsing
        protected internal override void DecodeBody()
        {
            version = y(1);
            this.ValidateVersion(version);

            if (version == 3)
            {
                int length = y(1);
                // A version 3 body must carry 5 in its second field, or PgpException 105 is
                // thrown.
                if (length != 5)
                {
                    throw new PgpException(105, "Unexpected data.");
                }
            }

            signatureType = y(1);
            if (version == 3)
            {
                creationTime = this.rO();
                issuerKeyId.g();
                L(issuerKeyId);
            }

            publicKeyAlgorithm = y(1);
            hashAlgorithm = y(1);

            if (version == 4)
            {
                // Both lists are cleared before filling, so a repeated decode does not keep
                // subpackets from an earlier parse.
                hashedSubpackets.Clear();
                ReadSubpackets(hashedSubpackets);
                // Read right after the hashed area, the same point at which EncodeBody records it.
                hashedDataLength = rM();
                unhashedSubpackets.Clear();
                ReadSubpackets(unhashedSubpackets);
            }

            leftHash.g();
            N(leftHash, 2);     //Hash

            signedData1.g();
            if (rP()) s(signedData1);

            signedData2.g();
            if (rP()) s(signedData2);
        }
        #endregion OnParsing

        #region ReadSubPacket
        private void ReadSubpackets(ObjectList subPackets)
        {
            // The area starts with a two-byte length, and parsing continues until X reaches the
            // area's end. A length of 0 adds no subpackets.
            K(2);
            int length = y(2);
            if (length > 0)
            {
                K(length);
                int endPos = X + length;
                while (X < endPos)
                {
                    int subPacketLen = base.a()[X++] & 0xFF;
                    // A first byte below 192, or from 224 to 254, is used as the length directly.
                    // 192-223 takes one more byte, and 255 takes four more.
                    if (subPacketLen >= 192 && subPacketLen <= 223)
                    {
                        if (X >= endPos)
                        {
                            throw new PgpException(105, "Unexpected data.");
                        }
                        // Example: bytes 192, 8 decode to ((192-192)<<8) + 8 + 192 = 200; the
                        // largest two-byte form, 223, 255, gives 8383.
                        subPacketLen = (((subPacketLen - 192) << 8) + ((base.a()[X++] & 0xFF))) + 192;
                    }
                    else if (subPacketLen == 255)
                    {
                        if (endPos - X < 4)
                        {
                            throw new PgpException(105, "Unexpected data.");
                        }
                        subPacketLen = CryptoHelper.w(base.a(), X, 4);
                        X += 4;
                    }
                    // A length of 0 leaves no room for the type byte, and a length past the area
                    // end would overrun it. Both throw 105, so X never passes endPos.
                    if (subPacketLen < 1 || subPacketLen > endPos - X)
                    {
                        throw new PgpException(105, "Unexpected data.");
                    }
                    byte subPacketType = base.a()[X++];

                    // The low seven bits of the type byte select the class, and bit 7 is passed on
                    // as critical.
                    Packet subPacket = CreateSubpacket(subPacketType & 0x7F, CryptoHelper.O(subPacketType, 7));
                    // The type byte has been consumed, so the body handed to the subpacket is one
                    // byte shorter than the encoded length.
                    --subPacketLen;
                    subPacket.y(StringUtil.w(base.a(), X, subPacketLen), subPacketLen);

                    X += subPacketLen;
                    subPackets.Add(subPacket);
                }
            }
        }
        #endregion ReadSubPacket

        #region WriteSubPacket
        private static void WriteSubpackets(ByteBuffer2 outputStream, ObjectList subPackets)
        {
            ByteBuffer2 allSubPackets = new ByteBuffer2();
            ByteBuffer2 subPacket = new ByteBuffer2();
            // Each subpacket is written with the length scheme ReadSubpackets accepts, counting
            // the tag byte in its length, and the whole area gets a two-byte total in front. A
            // null list produces an empty area of length 0.
            for (int i = 0; subPackets != null && i < subPackets.Count; i++)
            {
                Packet p = (Packet)subPackets[i];
                int length;
                byte tag;

                // A subpacket whose O() is false throws PgpException 106 before anything of it is
                // written.
                if (!p.O()) throw new PgpException(106, CryptoHelper.RA(106));
                subPacket.g(p.a(), p.M());
                length = subPacket.E() + 1;
                // Example: a 199-byte body gives length 200, written as 192, 8. A body of 8383
                // bytes gives 8384 and uses 255 followed by four bytes.
                if (length > 8383)
                {
                    allSubPackets.Q((byte)255);
                    CryptoHelper.x(allSubPackets, length, 4);
                }
                else if (length >= 192)
                {
                    length = length - 192;
                    allSubPackets.Q((byte)((length >> 8) + 192));
                    allSubPackets.Q((byte)(length & 0xFF));
                }
                else
                {
                    allSubPackets.Q((byte)(length & 0xFF));
                }
                tag = (byte)(p.P() & 0xFF);
                // When p.K() is true the tag gets bit 0x80, which ReadSubpackets strips with &
                // 0x7F and passes on separately.
                if (p.K())
                {
                    tag |= 0x80;
                }
                allSubPackets.Q(tag);
                allSubPackets.U(subPacket.O(), subPacket.E());
            }

            Packet.c(outputStream, allSubPackets.E(), 2);
            outputStream.U(allSubPackets.O(), allSubPackets.E());
        }
        #endregion WriteSubPacket

        #region CreateSubpacket
        private static Packet CreateSubpacket(int n, bool critical)
        {
            Packet t = null;
            // Codes with no class listed here, such as 1, 8 or anything above 33, get a plain
            // Packet set up with P(n, critical). The critical argument reaches only that default
            // branch; the listed classes take their settings from their own constructors.
            switch (n)
            {
                case 2: t = new SignatureCreationTime(); break;
                case 3: t = new SignatureExpirationTime(); break;
                case 4: t = new Exportable(); break;
                case 5: t = new TrustSignature(); break;
                case 6: t = new RegularExpression(); break;
                case 7: t = new Revocable(); break;
                case 9: t = new KeyExpirationTime(); break;
                case 10: t = new Placeholder(); break;
                case 11: t = new PreferredSymmetricAlgorithms(); break;
                case 12: t = new RevocationKey(); break;
                case 16: t = new IssuerKeyId(); break;
                case 20: t = new NotationData(); break;
                case 21: t = new PreferredHashAlgorithms(); break;
                case 22: t = new PreferredCompressionAlgorithms(); break;
                case 23: t = new KeyServerPreferences(); break;
                case 24: t = new PreferredKeyServer(); break;
                case 25: t = new PrimaryUserId(); break;
                case 26: t = new PolicyUri(); break;
                case 27: t = new KeyFlags(); break;
                case 28: t = new SignerUserId(); break;
                case 29: t = new RevocationReason(); break;
                case 30: t = new Features(); break;
                case 31: t = new SignatureTarget(); break;
                case 32: t = new EmbeddedSignature(); break;
                case 33: t = new IssuerFingerprint(); break;

                default: t = new Packet(); t.P(n, critical); break;
            }
            return t;
        }
        #endregion CreateSubpacket

        #region ToString
        public override string ToString()
        {
            base.ToString();

            this.l.j("\r\n\tVersion: ");
            this.l.a(GetVersion());

            this.l.j("\r\n\tSignature Type: ");
            this.l.a(this.GetSignatureType());
            this.l.j(", ");
            this.l.j(CryptoHelper.Rd(this.GetSignatureType()));

            this.l.j("\r\n\tPublic-key Algorithm: ");
            this.l.j(CryptoHelper.RC(this.GetPublicKeyAlgorithm()));

            this.l.j("\r\n\tHash Algorithm: ");
            this.l.j(CryptoHelper.Rn(this.GetHashAlgorithm()));

            // Version 4 lists both subpacket areas through Packet.j; version 3 shows the creation
            // time and eight bytes of issuer key ID instead.
            bool qq = GetVersion() == 4;
            if (qq)
            {
                Packet.j("Hashed Subpacket", this.GetHashedSubpackets(), this.l);
                Packet.j("Unhashed Subpacket", GetUnhashedSubpackets(), this.l);
            }
            else
            {
                qq = GetVersion() == 3;
                if (qq)
                {
                    this.l.j("\r\n\tCreation Time: ");
                    CryptoHelper.j(GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", this.l);

                    this.l.j("\r\n\tIssuer KeyId: ");
                    CryptoHelper.M(GetIssuerKeyId(), 8, this.l);
                }
            }

            this.l.j("\r\n\tLeft 16 bits Hash: ");
            CryptoHelper.M(GetLeftHash(), GetLeftHashLength(), this.l);

            // The signature buffers are shown only when non-empty, which is the same condition
            // EncodeBody uses to write them.
            qq = this.GetSignedData1Length() > 0;
            if (qq)
            {
                this.l.j("\r\n\tSigned Data1: ");
                CryptoHelper.M(GetSignedData1(), this.GetSignedData1Length(), this.l);
            }
            qq = this.GetSignedData2Length() > 0;
            if (qq)
            {
                this.l.j("\r\n\tSigned Data2: ");
                CryptoHelper.M(GetSignedData2(), this.GetSignedData2Length(), this.l);
            }

            string p = this.l.a();
            return p;
        }
        #endregion ToString
        #endregion Private methods
    }
}
