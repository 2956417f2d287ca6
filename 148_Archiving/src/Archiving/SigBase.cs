/*
 * Reads, writes, signs and verifies OpenPGP signature packets in version 3 or version 4 layout,
 * and defines two small subpacket types that the signature packet can hold. SignaturePacket keeps
 * its header fields, two ordered subpacket lists and the signature value. DecodeBody fills these
 * from a body and EncodeBody writes them back; getters call EnsureDecoded first and setters call
 * MarkModified. Signing and verifying both build a digest that ends in a version-specific trailer.
 * ComputeDigest builds it from a key, a user ID or literal data, while FinishDigest completes a
 * digest the caller has already fed. Sign then stores the first two digest bytes and VerifyHash
 * compares them before the public-key check, so version, signature type and hash algorithm must be
 * settled before any digest is built.
 */
namespace Archiving {
    using System;
    using System.Text;
    using System.Security.Cryptography;

    /// <summary>
    /// Tag 2 packet whose version decides the layout. Version 3 carries the creation time and the
    /// issuer key ID as fixed fields, while version 4 carries them as subpackets that are found
    /// through FindSubpacket.
    /// </summary>
    internal sealed class SignaturePacket : Packet {
        /// <summary>
        /// Defaults are version 4, signature type 0, public-key algorithm 1 and hash algorithm 2.
        /// The constructor sets them again, and DecodeBody overwrites each of them from the body.
        /// </summary>
        private int version = 4;

        private int signatureType = 0;

        private int publicKeyAlgorithm = 1;

        private int hashAlgorithm = 2;

        /// <summary>
        /// Used directly only for version 3. For version 4, CreationTime() reads the creation-time
        /// subpacket and ignores this field.
        /// </summary>
        private long creationTime;

        /// <summary>
        /// Kept in insertion order. WriteSubpackets writes them in the same order, so the order is
        /// part of the bytes that get hashed for a version 4 signature.
        /// </summary>
        private ObjectList hashedSubpackets = new ObjectList();

        /// <summary>
        /// Byte count from the start of the body to the end of the hashed subpacket area.
        /// EncodeBody and DecodeBody both set it, and it is the range of body bytes hashed for
        /// version 4.
        /// </summary>
        private int hashedDataLength = 0;

        /// <summary>
        /// Lies outside the hashed range, so adding to or changing this list does not alter the
        /// digest of the signature.
        /// </summary>
        private ObjectList unhashedSubpackets = new ObjectList();

        /// <summary>
        /// Holds two bytes, the first two of the digest. Sign stores them and VerifyHash compares
        /// them with a fresh digest.
        /// </summary>
        private TextBuffer leftHash = new TextBuffer();

        /// <summary>
        /// Holds the signature value. For public-key algorithm ids 17, 19 and 22, Sign puts the
        /// first half here and the second half in signedData2; for any other id the whole value
        /// goes here.
        /// </summary>
        private TextBuffer signedData1 = new TextBuffer();

        private TextBuffer signedData2 = new TextBuffer();

        /// <summary>
        /// Issuer key ID that EncodeBody writes for version 3 and DecodeBody fills for version 3.
        /// Version 4 reads the issuer subpacket instead.
        /// </summary>
        private TextBuffer issuerKeyIdData = new TextBuffer();

        /// <summary>
        /// The creation time is captured at construction, not at signing. Both subpacket lists
        /// start empty, so a new packet carries no subpackets until InitializeSubpackets or a
        /// setter adds some.
        /// </summary>
        public SignaturePacket() {
            SetPacketTag(2);
            version = 4;
            signatureType = 0x0;
            publicKeyAlgorithm = 1;
            hashAlgorithm = 2;
            hashedDataLength = 0;
            creationTime = PgpHelpers.GetCurrentUnixTime();
        }

        /// <summary>
        /// Signature packet version.
        /// </summary>
        public int Version() {
            // EnsureDecoded runs before each getter, so a packet built from bytes parses its body
            // on first access rather than when it is created.
            EnsureDecoded();
            return version;
        }

        /// <summary>
        /// Signature packet version, 3 or 4. </summary>
        public void SetVersion(int value) {
            // Setting the current value returns without validating or marking, so repeating the
            // same version costs nothing.
            if (version != value) {
                CheckVersion(value);
                version = value;
                // Version 3 forces old-format framing. Switching back to 4 leaves the format flag
                // as it is, because nothing here sets it to true.
                if (version <= 0x3) {
                    SetNewFormat(false);
                }
                MarkModified();
            }
        }

        /// <summary>
        /// Signature Type.
        /// </summary>
        public int SignatureType() {
            EnsureDecoded();
            return signatureType;
        }

        /// <summary>
        /// Signature Type. </summary>
        public void SetSignatureType(int value) {
            if (signatureType != value) {
                signatureType = value;
                MarkModified();
            }
        }

        /// <summary>
        /// Public-key Algorithm Id.
        /// </summary>
        public int PublicKeyAlgorithm() {
            EnsureDecoded();
            return publicKeyAlgorithm;
        }

        /// <summary>
        /// Public-key Algorithm Id </summary>
        public void SetPublicKeyAlgorithm(int value) {
            if (publicKeyAlgorithm != value) {
                publicKeyAlgorithm = value;
                MarkModified();
            }
        }

        /// <summary>
        /// Hash Algorithm Id.
        /// </summary>
        public int HashAlgorithm() {
            EnsureDecoded();
            return hashAlgorithm;
        }

        /// <summary>
        /// Hash Algorithm Id </summary>
        public void SetHashAlgorithm(int value) {
            if (hashAlgorithm != value) {
                hashAlgorithm = value;
                MarkModified();
            }
        }

        /// <summary>
        /// Hashed subpackets.
        /// </summary>
        public ObjectList HashedSubpackets() {
            EnsureDecoded();
            return hashedSubpackets;
        }

        /// <summary>
        /// Unhashed subpackets.
        /// </summary>
        public ObjectList UnhashedSubpackets() {
            EnsureDecoded();
            return unhashedSubpackets;
        }

        /// <summary>
        /// OpenPgp First two octets of signed hash value.
        /// </summary>
        /// <returns>  Byte array that contain two bytes fro hashed value for left 16 bits. </returns>
        public byte[] LeftHash() {
            // Returns the stored bytes; with a left hash in place these are the two bytes that
            // VerifyHash compares against a computed digest.
            EnsureDecoded();
            return leftHash.GetBytes();
        }

        /// <summary>
        /// Length of the left hash value. </summary>
        public int LeftHashLength() {
            EnsureDecoded();
            return leftHash.GetLength();
        }

        /// <summary>
        /// Left hash value. </summary>
        public void SetLeftHash(byte[] value, int length) {
            // Sign passes the whole digest here with a length of 2. No EnsureDecoded runs first,
            // so on a packet that has not yet been parsed, a later decode can overwrite this
            // value.
            leftHash.SetBytes(value, length);
            MarkModified();
        }

        /// <summary>
        /// First part of the signature data.
        /// </summary>
        public byte[] SignedData1() {
            EnsureDecoded();
            return signedData1.GetBytes();
        }

        /// <summary>
        /// OpenPgp Length of first segment, in bytes.
        /// </summary> 
        public int SignedData1Length() {
            EnsureDecoded();
            return signedData1.GetLength();
        }

        /// <summary>
        /// Second part of the signature data.
        /// </summary>
        public byte[] SignedData2() {
            EnsureDecoded();
            return this.signedData2.GetBytes();
        }

        /// <summary>
        /// Length of second segment, in bytes.
        /// </summary>
        public int SignedData2Length() {
            EnsureDecoded();
            return this.signedData2.GetLength();
        }

        /// <summary>
        /// OpenPgp Length of hashed subpacket data, in bytes.
        /// </summary>
        public int HashedDataLength() {
            // GetBody runs after EnsureDecoded. When GetBody encodes the body, EncodeBody
            // recomputes hashedDataLength, so the returned value matches the body bytes that the
            // digest methods hash.
            EnsureDecoded();
            GetBody();
            return hashedDataLength;
        }

        /// <summary>
        /// Used for signing.
        /// <para>Creates Subpackets including Subpcket 2 for creation time. Also, Subpacket 11, 21, 22, 30 and 23.
        /// Subpacket 21 and 22 are to give the ciphers and hashes this software can process.
        /// </para> </summary>
        /// <param name="type"> The signature type. </param>
        public void InitializeSubpackets(int type) {
            // Each call appends new subpackets without looking for existing ones, so a second call
            // leaves duplicates, and FindSubpacket then returns the first. The creation-time
            // subpacket is added for every type, while the preference subpackets are added only
            // for types 0x10 to 0x13 inclusive.
            CreationTimeSubpacket creationTimeSubpacket = (CreationTimeSubpacket) CreateSubpacket(2, false);
            // The time is read again here rather than copied from creationTime, so it reflects the
            // moment of this call.
            creationTimeSubpacket.SetTime(PgpHelpers.GetCurrentUnixTime());
            hashedSubpackets.Add(creationTimeSubpacket);
            if (type <= 0x13 && type >= 0x10) {
                PreferredSymmetricSubpacket symmetricSubpacket = (PreferredSymmetricSubpacket) CreateSubpacket(11, false);
                // In FIPS mode each byte of GetSessionKeyBuffer must also appear in
                // GetSessionKeyHeader. The first byte that does not throws error 125, and by then
                // only the creation-time subpacket has been added to the list.
                if (AuthenticatorBase.FipsMode) {
                    byte[] symmetricAlgorithms = PgpHelpers.GetSessionKeyBuffer();
                    for (int index = 0; index < symmetricAlgorithms.Length; index++) {
                        if (!PgpHelpers.ContainsByte(PgpHelpers.GetSessionKeyHeader(), symmetricAlgorithms[index])) {
                            throw new EdiException(125, PgpHelpers.GetSymmetricAlgorithmName(symmetricAlgorithms[index]) + " is not a FIPS compliant algorithm.");
                        }
                    }
                }
                symmetricSubpacket.SetData(PgpHelpers.GetSessionKeyBuffer(), PgpHelpers.GetSessionKeyLength());
                hashedSubpackets.Add(symmetricSubpacket);
                PreferredHashSubpacket hashSubpacket = (PreferredHashSubpacket) CreateSubpacket(21, false);
                // Same membership rule for hash ids, checked against GetSaltHeader with error 126.
                // By this point the creation-time and symmetric subpackets are already in the
                // list, so a throw here leaves them behind.
                if (AuthenticatorBase.FipsMode) {
                    byte[] hashAlgorithms = PgpHelpers.GetSaltBuffer();
                    for (int index = 0; index < hashAlgorithms.Length; index++) {
                        if (!PgpHelpers.ContainsByte(PgpHelpers.GetSaltHeader(), hashAlgorithms[index])) {
                            throw new EdiException(126, PgpHelpers.GetHashName(hashAlgorithms[index]) + " is not a FIPS compliant algorithm.");
                        }
                    }
                }
                hashSubpacket.SetData(PgpHelpers.GetSaltBuffer(), PgpHelpers.GetSaltLength());
                hashedSubpackets.Add(hashSubpacket);
                // The compression preferences get no FIPS check and are taken as they are from
                // GetCounterBuffer.
                PreferredCompressionSubpacket compressionSubpacket = (PreferredCompressionSubpacket) CreateSubpacket(22, false);
                compressionSubpacket.SetData(PgpHelpers.GetCounterBuffer(), PgpHelpers.GetCounterLength());
                hashedSubpackets.Add(compressionSubpacket);

                // The features subpacket carries a single flag byte with the value 1.
                FeaturesSubpacket featuresSubpacket = (FeaturesSubpacket) CreateSubpacket(30, false);
                byte[] flags = new byte[1];
                flags[0] = 1;
                featuresSubpacket.SetData(flags, 1);
                hashedSubpackets.Add(featuresSubpacket);
                // The key server preferences subpacket carries a single byte with the value 128.
                KeyServerPreferencesSubpacket keyServerSubpacket = (KeyServerPreferencesSubpacket) CreateSubpacket(23, false);
                flags[0] = 128;
                keyServerSubpacket.SetData(flags, 1);
                hashedSubpackets.Add(keyServerSubpacket);
            }
        }

        /// <summary>
        /// Check that the signature is valid for the provided digest.
        /// </summary>
        /// <param name="publicKey"> The public key of the signer. </param>
        /// <param name="decryptedData"> The digest of the signed data. </param>
        public bool VerifyDigest(KeyPacket publicKey, IntegerConverter decryptedData) {
            // The caller must already have fed the signed data into decryptedData. FinishDigest
            // adds only this packet's trailer, and a null digest throws error 508.
            ByteBuffer hash = new ByteBuffer();
            FinishDigest(decryptedData, hash);
            return VerifyHash(publicKey, hash.GetBuffer(), hash.GetLength());
        }

        /// <summary>
        /// Check signature is valid or not with the provided signature packt and public key. That the key ID in the key and in the signature packet must matches.
        /// </summary>
        /// <param name="publicKey"> The public key. </param>
        /// <param name="signaturePacket"> The signed packet. </param>
        public bool VerifyPacketData(KeyPacket publicKey, Packet signaturePacket) {
            // The same key is hashed ahead of signaturePacket and is also used to check the
            // signature.
            ByteBuffer hash = new ByteBuffer();
            ComputeDigest(publicKey, signaturePacket, hash);
            return VerifyHash(publicKey, hash.GetBuffer(), hash.GetLength());
        }

        /// <summary>
        /// Check signature is valid or not with the provided signed key and packet, using the given public key.
        /// </summary>
        /// <param name="publicKey"> The public key that verifies the signature. </param>
        /// <param name="spbs"> The key the signed data is bound to. </param>
        /// <param name="bytes"> Validate this packet with above signature. </param>
        public bool VerifyWithSigner(KeyPacket publicKey, KeyPacket spbs, Packet bytes) {
            // spbs is hashed as the key the signature is bound to, while publicKey performs the
            // check. This lets a signature made by one key over another key's binding be verified.
            ByteBuffer hash = new ByteBuffer();
            ComputeDigest(spbs, bytes, hash);
            return VerifyHash(publicKey, hash.GetBuffer(), hash.GetLength());
        }

        /// <summary>
        /// Calculate signature based on provided information. </summary>
        /// <param name="signingKey"> </param>
        /// <param name="password"> </param>
        /// <param name="dataOnly"> </param>
        /// <param name="data"> </param>
        public void SignCertification(ISigningKey signingKey, string password, bool dataOnly, IntegerConverter data) {
            // With dataOnly the version is forced to 3 whatever the key is; otherwise the key's
            // version is used, and SetVersion throws for anything but 3 or 4. The version must be
            // settled before FinishDigest, because the trailer layout depends on it.
            ByteBuffer hash = new ByteBuffer();
            if (dataOnly) {
                SetVersion(3);
            } else {
                SetVersion(signingKey.GetVersion());
            }
            FinishDigest(data, hash);
            
            this.Sign(signingKey, password, hash.GetBuffer(), hash.GetLength());
        }

        /// <summary>
        /// Calculate signature base on provided information. </summary>
        /// <param name="signingKey"> </param>
        /// <param name="password"> </param>
        /// <param name="packet"> </param>
        public void SignUserId(ISigningKey signingKey, string password, Packet packet) {
            ByteBuffer hash = new ByteBuffer();
            // The signer's own key is hashed ahead of packet. signingKey must therefore also be a
            // KeyPacket, or the cast on the next line throws InvalidCastException.
            SetVersion(signingKey.GetVersion());
            ComputeDigest((KeyPacket) signingKey, packet, hash);
            this.Sign(signingKey, password, hash.GetBuffer(), hash.GetLength());
        }

        public void SignAs(ISigningKey signingKey, KeyPacket publicKey, string password, Packet packet) {
            // The digest covers publicKey and packet while signingKey makes the signature, the
            // signing counterpart of VerifyWithSigner.
            ByteBuffer hash = new ByteBuffer();
            SetVersion(signingKey.GetVersion());
            // need to have signatureType before this method is called.
            ComputeDigest(publicKey, packet, hash);
            this.Sign(signingKey, password, hash.GetBuffer(), hash.GetLength());
        }

        /// <summary>
        /// Issuer key ID.
        /// </summary>
        public byte[] IssuerKeyId() {
            byte[] result;
            // Version() decodes first, then version 3 returns the stored field without any
            // subpacket lookup.
            if (Version() == 3) {
                result = issuerKeyIdData.GetBytes();
            } else {
                // Version 4 searches for issuer subpacket 16, hashed first and then unhashed. If
                // there is none, the result is an empty array rather than null.
                IssuerSubpacket issuer = (IssuerSubpacket) FindSubpacket(16);
                result = issuer == null ? NewLine2.EmptyBytes : issuer.KeyId();
            }
            return result;
        }

        /// <summary>
        /// Updates an existing issuer subpacket wherever FindSubpacket found it, or appends a new
        /// one to the unhashed list. The ID is also stored in issuerKeyIdData so that a version 3
        /// encoding carries it. Sign calls this after the signature is made; a new unhashed
        /// subpacket lies outside the hashed range, so the digest is unaffected.
        /// </summary>
        public void AddIssuerKeyId(byte[] value, int length) {
            IssuerSubpacket issuer = (IssuerSubpacket) FindSubpacket(16);
            if (issuer == null) {
                IssuerSubpacket created = (IssuerSubpacket) CreateSubpacket(16, false);
                created.SetKeyId(value, length);
                UnhashedSubpackets().Add(created);
            }
            else {
                issuer.SetKeyId(value, length);
            }
            
            issuerKeyIdData.SetBytes(value, length);
            MarkModified();
        }

        /// <summary>
        /// Issuer fingerprint.
        /// </summary>
        public void AddIssuerFingerprint(byte[] value, int length) {
            // Unlike the issuer key ID, a new fingerprint subpacket goes into the hashed list. Its
            // version is copied from this packet's version on every call, whether the subpacket is
            // created or updated.
            IssuerFingerprintSubpacket fingerprint = (IssuerFingerprintSubpacket) FindSubpacket(33);
            if (fingerprint == null) {
                IssuerFingerprintSubpacket created = (IssuerFingerprintSubpacket) CreateSubpacket(33, false);
                created.SetVersion(Version());
                created.SetFingerprint(value, length);
                HashedSubpackets().Add(created);
            }
            else {
                fingerprint.SetVersion(Version());
                fingerprint.SetFingerprint(value, length);
            }
            MarkModified();
        }

        public void AddEmbeddedSignature(byte[] value, int length) {
            // An existing subpacket 32 is cast to EmbeddedSignatureSubpacket, the class
            // CreateSubpacket builds for that tag.
            EmbeddedSignatureSubpacket embedded = (EmbeddedSignatureSubpacket) FindSubpacket(32);
            // A missing embedded signature is created in the unhashed list, which keeps it out of
            // the digest.
            if (embedded == null) {
                EmbeddedSignatureSubpacket created = (EmbeddedSignatureSubpacket) CreateSubpacket(32, false);
                created.SetData(value, length);
                UnhashedSubpackets().Add(created);
            }
            else {
                embedded.SetData(value, length);
            }
           
            MarkModified();
        }

        /// <summary>
        /// For version 4 the result is 0 when no creation-time subpacket exists, even though the
        /// constructor set the creationTime field.
        /// </summary>
        public long CreationTime() {
            long result;
            if (Version() == 3) {
                result = creationTime;
            } else {
                CreationTimeSubpacket creation = (CreationTimeSubpacket) FindSubpacket(2);
                result = creation == null ? 0L : creation.Time();
            }
            return result;
        }

        /// <summary>
        /// 0 stands for no expiration subpacket, and version 3 always yields 0.
        /// </summary>
        public System.UInt32 KeyExpirationTime() {
            System.UInt32 result;
            if (Version() == 3) {
                result = 0x00;
            } else {
                KeyExpirationSubpacket expiration = (KeyExpirationSubpacket) FindSubpacket(9);
                result = expiration == null ? 0x00 : expiration.ExpirationTime();
            }
            return result;
        }

        public void SetKeyExpirationTime(System.UInt32 value) {
            KeyExpirationSubpacket expiration = (KeyExpirationSubpacket) FindSubpacket(9);
            // A zero value with no existing subpacket creates nothing, and a nonzero value creates
            // one in the hashed list. An existing subpacket is updated even with 0, so it stays in
            // the list holding 0. MarkModified runs in all three cases.
            if (expiration == null && value != 0x00) {
                KeyExpirationSubpacket created = (KeyExpirationSubpacket) CreateSubpacket(9, false);
                created.SetTime(value);
                HashedSubpackets().Add(created);
            } else if (expiration != null) {
                expiration.SetTime(value);
            }
            MarkModified();
        }

        /// <summary>
        /// OpenPGP special. If Subpacket 27 exist
        /// </summary>
        public bool HasKeyFlags() {
            // Version 3 reports false here, although KeyFlags() returns 15 for it.
            return (Version() != 3 && FindSubpacket(27) != null);
        }

        public int KeyFlags() {
            int result;
            // Version 3, or a version 4 packet with no key-flags subpacket, yields 15. Otherwise
            // the result is the first data byte read as 0 to 255.
            if (Version() == 3) {
                result = 15;
            } else {
                KeyFlagsSubpacket keyFlags = (KeyFlagsSubpacket) FindSubpacket(27);
                if (keyFlags == null) {
                    result = 15;
                } else {
                    result = keyFlags.Data()[0x00] & 0xff;
                }
            }
            return result;
        }

        public int Features() {
            // Returns 0 when no features subpacket exists; otherwise the first data byte, read as
            // 0 to 255.
            FeaturesSubpacket features = (FeaturesSubpacket) FindSubpacket(30);
            int result;
            if (features == null) {
                result = 0x00;
            } else {
                result = features.Data()[0x00] & 0xff;
            }
            return result;
        }

        public void SetKeyFlags(int value) {
            byte[] flags = new byte[1];
            // Only the low 8 bits are kept; for example 0x1FF is stored as 0xFF.
            flags[0] = (byte)(value & 0xff);
            KeyFlagsSubpacket keyFlags = (KeyFlagsSubpacket) FindSubpacket(27);
            if (keyFlags == null) {
                KeyFlagsSubpacket created = (KeyFlagsSubpacket) CreateSubpacket(27, false);
                created.SetData(flags, 1);
                HashedSubpackets().Add(created);
            } else {
                keyFlags.SetData(flags, 1);
            }
            MarkModified();
        }
        
        /// <summary>
        /// Revocation key fingerprint.
        /// </summary>
        public byte[] RevocationKeyFingerprint() {
            byte[] result;
            // Version 3 and a missing revocation-key subpacket both give NewLine2.EmptyBytes
            // rather than null.
            if (Version() == 3) {
                result = NewLine2.EmptyBytes;
            } else {
                RevocationKeySubpacket revocationKey = (RevocationKeySubpacket) FindSubpacket(12);
                result = revocationKey == null ? NewLine2.EmptyBytes : revocationKey.Fingerprint();
            }
            return result;
        }

        /// <summary>
        /// Revocation key fingerprint.
        /// </summary>
        public void SetRevocationKeyFingerprint(byte[] value, int length) {
            RevocationKeySubpacket revocationKey = (RevocationKeySubpacket) FindSubpacket(12);
            // A missing revocation-key subpacket is created in the hashed list, with its class
            // left at the subpacket's default until SetRevocationKeySensitive is called.
            if (revocationKey == null) {
                RevocationKeySubpacket created = (RevocationKeySubpacket) CreateSubpacket(12, false);
                created.SetFingerprint(value, length);
                HashedSubpackets().Add(created);
            } else {
                revocationKey.SetFingerprint(value, length);
            }
            MarkModified();
        }

        public void SetRevocationKeySensitive(bool value) {
            // Creates the revocation-key subpacket when it is missing, with no fingerprint yet.
            // SetSensitive then replaces its whole class byte.
            RevocationKeySubpacket revocationKey = (RevocationKeySubpacket) FindSubpacket(12);
            if (revocationKey == null) {
                RevocationKeySubpacket created = (RevocationKeySubpacket) CreateSubpacket(12, false);
                created.SetSensitive(value);
                HashedSubpackets().Add(created);
            } else {
                revocationKey.SetSensitive(value);
            }
            MarkModified();
        }

        public void SetRevocable(bool value) {
            RevocableSubpacket revocable = (RevocableSubpacket) FindSubpacket(7);
            if (revocable == null) {
                // With no existing subpacket, only false creates one. True with no subpacket
                // leaves the list unchanged but still marks the packet modified.
                if (!value) {
                    RevocableSubpacket created = (RevocableSubpacket) CreateSubpacket(7, false);
                    created.SetRevocable(value);
                    HashedSubpackets().Add(created);
                }
            } else {
                revocable.SetRevocable(value);
            }
            MarkModified();
        }

        public int RevocationReasonCode() {
            RevocationReasonSubpacket reason;
            int result;
            // Version 3 and a missing reason subpacket both give 0.
            if (Version() == 3) {
                result = 0x00;
            } else {
                reason = (RevocationReasonSubpacket) FindSubpacket(29);
                result = (reason == null ? 0x00 : reason.Code());
            }
            return result;
        }

        /// <summary>
        /// OpenPGP DeclaredSignerReasonCode
        /// </summary>
        /// <param name="value"> </param>
        public void SetRevocationReasonCode(int value) {
            // The code and the reason share one subpacket. Whichever setter runs first creates it
            // in the hashed list, and the other setter then updates it.
            RevocationReasonSubpacket reason = (RevocationReasonSubpacket) FindSubpacket(29);
            if (reason == null) {
                reason = (RevocationReasonSubpacket) CreateSubpacket(29, false);
                reason.SetCode(value);
                HashedSubpackets().Add(reason);
            } else {
                reason.SetCode(value);
            }
            MarkModified();
        }

        public string RevocationReason() {
            RevocationReasonSubpacket reason;
            string result;
            // Version 3 and a missing reason subpacket both give an empty string.
            if (Version() == 3) {
                result = "";
            } else {
                reason = (RevocationReasonSubpacket) FindSubpacket(29);
                result = (reason == null ? "" : reason.Reason());
            }
            return result;
        }

        public void SetRevocationReason(string value) {
            RevocationReasonSubpacket reason = (RevocationReasonSubpacket) FindSubpacket(29);
            if (reason == null) {
                reason = (RevocationReasonSubpacket) CreateSubpacket(29, false);
                reason.SetReason(value);
                HashedSubpackets().Add(reason);
            } else {
                reason.SetReason(value);
            }
            MarkModified();
        }

        /// <summary>
        /// For version 3, which has no subpackets, only the defaults are appended.
        /// </summary>
        public void CopyPreferredSymmetricAlgorithms(TextBuffer output) {
            // Appends to output rather than replacing it. The default list is the same
            // GetSessionKeyHeader list that InitializeSubpackets checks FIPS membership against.
            if (Version() == 3) {
                output.AppendBytes(PgpHelpers.GetSessionKeyHeader());
                return;
            }
            PreferredSymmetricSubpacket preferred = (PreferredSymmetricSubpacket) FindSubpacket(11);
            if (preferred == null) {
                output.AppendBytes(PgpHelpers.GetSessionKeyHeader());
            } else {
                output.Append(preferred.Data(), preferred.DataLength());
            }
        }

        public void CopyPreferredHashAlgorithms(TextBuffer output) {
            // Appends to output. A missing subpacket, or version 3, falls back to the
            // GetSaltHeader list that the FIPS check in InitializeSubpackets uses.
            if (Version() == 3) {
                output.AppendBytes(PgpHelpers.GetSaltHeader());
                return;
            }
            PreferredHashSubpacket preferred = (PreferredHashSubpacket) FindSubpacket(21);
            if (preferred == null) {
                output.AppendBytes(PgpHelpers.GetSaltHeader());
            } else {
                output.Append(preferred.Data(), preferred.DataLength());
            }
        }

        /// <summary>
        /// The default compression list is exactly 4 bytes. As with the other two Copy methods,
        /// version 3 appends only the default.
        /// </summary>
        public void CopyPreferredCompressionAlgorithms(TextBuffer output) {
            if (Version() == 3) {
                output.Append(ByteConstants2.DefaultCompressionAlgorithms, 4);
                return;
            }
            PreferredCompressionSubpacket preferred = (PreferredCompressionSubpacket) FindSubpacket(22);
            if (preferred == null) {
                output.Append(ByteConstants2.DefaultCompressionAlgorithms, 4);
            } else {
                output.Append(preferred.Data(), preferred.DataLength());
            }
        }

        /// <summary>
        /// Only 3 and 4 pass; any other value throws error 108 with that value in the message.
        /// SetVersion, EncodeBody, DecodeBody and each digest or signing path call it.
        /// </summary>
        private void CheckVersion(int value) {
            TextBuffer message;
            if (value != 3 && value != 4) {
                message = new TextBuffer();
                message.SetString("Do not support version ");
                message.AppendNumber(value);
                message.AppendString("  signature packet");
                throw new EdiException(108, message.GetString());
            }
        }
        
        /// <summary>
        /// Searches the hashed subpackets before the unhashed ones, so a hashed subpacket with
        /// the same tag wins. Only the first match is returned.
        /// </summary>
        private Packet FindSubpacket(int type) {
            // HashedSubpackets() triggers EnsureDecoded, so a search also works on a packet that
            // has not been parsed yet.
            ObjectList subpackets = HashedSubpackets();
            for (int index = 0x00; index < subpackets.Count; index++) {
                Packet subpacket = (Packet) subpackets[index];
                if (subpacket.GetTag() == type) {
                    return subpacket;
                }
            }
            subpackets = UnhashedSubpackets();
            for (int index = 0x00; index < subpackets.Count; index++) {
                Packet subpacket = (Packet) subpackets[index];
                if (subpacket.GetTag() == type) {
                    return subpacket;
                }
            }
            return null;
        }

        /// <summary>
        /// </summary>
        /// <param name="publicKey">    It is the public key . </param>
        /// <param name="hash">   The data to be verified which is hash data for a signature. </param>
        /// <param name="length">   Length of sigdata </param>
        private bool VerifyHash(KeyPacket publicKey, byte[] hash, int length) {
            // The version is rechecked because the trailer and layout used to build the compared
            // digest depend on it.
            CheckVersion(Version());
            // Quick rejection: the digest needs at least 2 bytes, the stored left hash must be
            // exactly 2 bytes, and both bytes must match. Any mismatch returns false without
            // calling VerifySignature.
            if ((length >= 0x02) && (this.LeftHashLength() == 0x02) && (hash[0x00] == LeftHash()[0x00]) && (hash[0x01] == LeftHash()[0x01])) {
                object key;
                key = publicKey.GetKey();
                bool verified;
                verified = false;
                // Both signature parts are passed; for single-value algorithms signedData2 is
                // empty. The hash name comes from this packet's hash algorithm id, not from the
                // key.
                verified = PgpHelpers.VerifySignature(key, SignedData1(), SignedData1Length(), SignedData2(), SignedData2Length(), hash, length, PgpHelpers.GetHashName(HashAlgorithm()));
                return verified;
            } else {
                return false;
            }
        }

        private void Sign(ISigningKey signingKey, string password, byte[] hash, int length) {
            // The left hash is stored first, then the private key is unlocked with password and
            // the signature is created, then the issuer key ID is attached. A
            // CryptographicException becomes error 120, and by then the left hash has already been
            // replaced.
            CheckVersion(Version());
            /*
             * Left 2 Bytes
             */
            SetLeftHash(hash, 2);
            object privateKey;
            int algorithm;
            TextBuffer signature = new TextBuffer();
            try {
                privateKey = signingKey.GetPrivateKey(password);
                algorithm = PublicKeyAlgorithm(); 
                PgpHelpers.CreateSignature(privateKey, hash, length, PgpHelpers.GetHashName(HashAlgorithm()), signature);
                if (algorithm == 17 || algorithm == 19 || algorithm == 22) {
                    // The signature is split at its midpoint; for example a 64-byte result gives
                    // two 32-byte halves. With an odd length the extra byte goes to the second
                    // half.
                    int half = signature.GetLength() / 2;
                    signedData1.SetBytes(signature.GetBytes(), half);
                    signedData2.SetBytes(signature.GetBytesFrom(half), signature.GetLength() - half);
                } else {
                    signedData1.SetBytes(signature.GetBytes(), signature.GetLength());
                    // Cleared so that a second value from an earlier signing is not encoded with
                    // the new one.
                    signedData2.Clear();
                }
            } catch (System.Security.Cryptography.CryptographicException e) {
                throw new EdiException(e, 120, PgpHelpers.GetErrorText(120));
            }

            // The issuer key ID is written by the signing key itself and attached only once the
            // signature exists.
            TextBuffer keyId = new TextBuffer();
            signingKey.WriteKeyId(keyId);
            AddIssuerKeyId(keyId.GetBytes(), keyId.GetLength());
        }

        private void FinishDigest(IntegerConverter digest, ByteBuffer result) {
            byte[] trailer;
            // A null digest throws error 508 before the version is checked.
            if (digest == null) {
                throw new EdiException(508, "hash is null.");
            }
            CheckVersion(Version());
            trailer = new byte[2];
            try {
                TextBuffer buffer = new TextBuffer();
                // Version 4 trailer: body bytes from 0 up to HashedDataLength, then the bytes 04
                // FF, then that length as 4 bytes. With 16 hashed bytes the digest takes those 16
                // bytes, 04 FF, then 00 00 00 10.
                if (Version() == 0x04) {
                    trailer[0x00] = 0x04;
                    trailer[0x01] = 0xff;
                    PgpHelpers.ProcessCipherRange(digest, GetBody(), 0x00, HashedDataLength());
                    PgpHelpers.ProcessCipherBytes(digest, trailer, 2);
                    WriteInt(buffer, HashedDataLength(), 4);
                } else if (Version() == 0x03) {
                    /*
                     * Version 3
                     */
                    WriteInt(buffer, SignatureType(), 1);
                    // Version 3 adds only the signature type byte and the creation time, with no
                    // subpacket area.
                    WriteTime(buffer, CreationTime());
                }
                // The final buffer is fed in, and the completed digest is copied into result for
                // the caller to sign or compare.
                PgpHelpers.FinishCipher(digest, buffer.GetBytes(), buffer.GetLength());
                PgpHelpers.CopyCipherOutputStream(digest, result);
            } catch (System.Security.Cryptography.CryptographicException e) {
                // A CryptographicException is wrapped in an EdiException.
                throw new EdiException(e);
            }
        }

        private void ComputeDigest(KeyPacket key, Packet packet, ByteBuffer result) {
            CheckVersion(Version());
            Packet target = packet;
            TextBuffer buffer = new TextBuffer();
            /*
             * Main key public key, then the signed packet
             */
            try {
                int[] allowedTypes = new int[5];
                byte[] prefix = new byte[2];
                // A fresh digest is created for HashAlgorithm(), so the hash algorithm must be set
                // before this runs.
                IntegerConverter digest = PgpHelpers.CreateSymmetricCipher(HashAlgorithm());
                KeyPacket subKey;
                LiteralDataPacket literalData;
                // Every target except tag 11 starts with the key: the byte 0x99, the key's public
                // length as 2 bytes, then that many body bytes. For example, a public length of
                // 269 adds 99 01 0D followed by 269 bytes.
                if (target.GetTag() != 11) {
                    prefix[0x00] = 0x99;
                    PgpHelpers.ProcessCipherBytes(digest, prefix, 1);
                    buffer.Clear();
                    WriteInt(buffer, key.GetPublicLength(), 2);
                    PgpHelpers.ProcessCipherBytes(digest, buffer.GetBytes(), buffer.GetLength());
                    PgpHelpers.ProcessCipherBytes(digest, key.GetBody(), key.GetPublicLength());
                }

                // Tag 13 accepts only signature types 16 to 19.
                if (target.GetTag() == 13) {
                    /*
                     * User ID certification
                     */
                    allowedTypes[0x00] = 16;
                    allowedTypes[0x01] = 17;
                    allowedTypes[0x02] = 18;
                    allowedTypes[0x03] = 19;
                    prefix[0x00] = 0xb4;
                    CheckSignatureType(allowedTypes, 4);
                    // Version 4 puts the byte 0xB4 and a 4-byte body length ahead of the body,
                    // while version 3 hashes the body alone.
                    if (Version() == 4) {
                        PgpHelpers.ProcessCipherBytes(digest, prefix, 1);
                        buffer.Clear();
                        WriteInt(buffer, target.GetBodyLength(), 4);
                        PgpHelpers.ProcessCipherBytes(digest, buffer.GetBytes(), buffer.GetLength());
                    }
                    PgpHelpers.ProcessCipherBytes(digest, target.GetBody(), target.GetBodyLength());
                } else if (target.GetTag() == 6 || target.GetTag() == 14 || target.GetTag() == 5 || target.GetTag() == 7) {
                    /*
                     * Signature
                     */
                    allowedTypes[0x00] = 24;
                    allowedTypes[0x01] = 25;
                    allowedTypes[0x02] = 40;
                    allowedTypes[0x03] = 32;
                    allowedTypes[0x04] = 31;
                    CheckSignatureType(allowedTypes, 5);
                    // These tags accept types 24, 25, 40, 32 and 31. Only 24, 25 and 40 hash the
                    // target as a second key in the same 0x99 form, which needs the target to be a
                    // KeyPacket; types 32 and 31 hash only the first key.
                    if (SignatureType() == 24 || SignatureType() == 25 || SignatureType() == 40) {
                        prefix[0x00] = 0x99;
                        subKey = (KeyPacket) target;
                        PgpHelpers.ProcessCipherBytes(digest, prefix, 1);
                        buffer.Clear();
                        WriteInt(buffer, subKey.GetPublicLength(), 2);
                        PgpHelpers.ProcessCipherBytes(digest, buffer.GetBytes(), buffer.GetLength());
                        PgpHelpers.ProcessCipherBytes(digest, subKey.GetBody(), subKey.GetPublicLength());
                    }
                } else if (target.GetTag() == 11) {
                    allowedTypes[0x00] = 0;
                    allowedTypes[0x01] = 1;
                    // Literal data accepts types 0 and 1 and hashes only its data, with no key in
                    // front.
                    literalData = (LiteralDataPacket) target;
                    CheckSignatureType(allowedTypes, 2);
                    PgpHelpers.ProcessCipherBytes(digest, literalData.GetData(), literalData.GetDataLength());
                } else {
                    // Any other tag throws error 112 before a digest is produced.
                    throw new EdiException(112, "Unsupported signature type.");
                }

                // Same trailer as in FinishDigest: hashed body range, then 04 FF, then the range
                // length for version 4; type and creation time for version 3.
                if (Version() == 4) {
                    prefix[0x00] = 4;
                    prefix[0x01] = 255;
                    PgpHelpers.ProcessCipherBytes(digest, GetBody(), HashedDataLength());
                    PgpHelpers.ProcessCipherBytes(digest, prefix, 2);
                    buffer.Clear();
                    WriteInt(buffer, HashedDataLength(), 4);
                } else if (Version() == 3) {
                    /*
                     * Version 3
                     */
                    buffer.Clear();
                    WriteInt(buffer, SignatureType(), 1);
                    WriteTime(buffer, CreationTime());
                }

                PgpHelpers.FinishCipher(digest, buffer.GetBytes(), buffer.GetLength());
                PgpHelpers.CopyCipherOutputStream(digest, result);
            } catch (System.Security.Cryptography.CryptographicException e) {
                throw new EdiException(e);
            }
        }

        private void CheckSignatureType(int[] allowedTypes, int count) {
            // A null list always throws error 111. count limits how many entries are compared;
            // with count 4 against a 5-slot array, the unused trailing 0 cannot match type 0.
            if (allowedTypes != null) {
                for (int index = 0; index < count; index++) {
                    if (SignatureType() == allowedTypes[index]) {
                        return;
                    }
                }
            }
            throw new EdiException(111, "Unexpected signature type.");
        }

        protected internal override void EncodeBody(TextBuffer buffer) {
            // Layout: version; for version 3 a byte 5; the signature type; for version 3 the
            // creation time and issuer key ID; both algorithm ids; for version 4 both subpacket
            // areas; then the left hash and the signature values.
            CheckVersion(version);
            WriteInt(buffer, version, 1);
            if (version == 3) {
                WriteInt(buffer, 5, 1);
            }
            WriteInt(buffer, signatureType, 1);
            if (version == 3) {
                WriteTime(buffer, creationTime);
                WriteBytes(buffer, issuerKeyIdData.GetBytes(), issuerKeyIdData.GetLength());
            }
            WriteInt(buffer, publicKeyAlgorithm, 1);
            WriteInt(buffer, hashAlgorithm, 1);
            if (version == 4) {
                WriteSubpackets(buffer, hashedSubpackets);
                // Measured right after the hashed area, so it counts version, type, both algorithm
                // ids, the 2-byte area length and the area itself; this assumes buffer starts
                // empty. For example, 10 bytes of hashed subpackets give 1+1+1+1+2+10 = 16.
                hashedDataLength = buffer.GetLength();
                WriteSubpackets(buffer, unhashedSubpackets);
            }

            // Left 2 bytes of the signed hash
            buffer.Append(leftHash.GetBytes(), leftHash.GetLength());
            // Empty signature parts are skipped, so an unsigned packet ends after the left hash.
            if (signedData1.GetLength() > 0) {
                WriteMpi(buffer, signedData1.GetBytes(), signedData1.GetLength());
            }
            if (this.signedData2.GetLength() > 0) {
                WriteMpi(buffer, this.signedData2.GetBytes(), this.signedData2.GetLength());
            }
        }

        protected internal override void DecodeBody() {
            version = ReadInt(1);
            CheckVersion(version);
            if (version == 3) {
                // Version 3 requires the byte 5 that EncodeBody writes; anything else throws error
                // 105.
                if (ReadInt(1) != 5) {
                    throw new EdiException(105, "Unexpected data.");
                }
            }
            signatureType = ReadInt(1);
            if (version == 3) {
                creationTime = ReadTime();
                issuerKeyIdData.Clear();
                ReadKeyId(issuerKeyIdData);
            }
            publicKeyAlgorithm = ReadInt(1);
            hashAlgorithm = ReadInt(1);
            if (version == 4) {
                // version 4
                hashedSubpackets.Clear();
                ReadSubpackets(hashedSubpackets);
                // The position after the hashed area, counted from the body start, equals what
                // EncodeBody computes, so a decoded packet hashes the same range it was read from.
                hashedDataLength = GetPosition();
                unhashedSubpackets.Clear();
                ReadSubpackets(unhashedSubpackets);
            }

            leftHash.Clear();
            /*
             * 2 bytes
             */
            ReadBytes(leftHash, 2);
            signedData1.Clear();
            // Each signature value is read only if bytes remain; a body that ends after the left
            // hash leaves both parts empty.
            if (HasMoreData()) {
                ReadMpi(signedData1);
            }
            this.signedData2.Clear();
            if (HasMoreData()) { 
                ReadMpi(this.signedData2);
            }
        }

        private void ReadSubpackets(ObjectList subpackets) {
            // Reads a 2-byte area length, then subpackets until that many bytes are used. Each
            // subpacket is a length, a type byte, and a body one byte shorter than the length.
            EnsureAvailable(2);
            int length = ReadInt(2);
            if (length > 0) {
                EnsureAvailable(length);
                int end = position + length;
                while (position < end) {
                    int size = GetBody()[position++] & 0xff;
                    // A first byte of 192 to 223 starts a two-byte length: ((first - 192) << 8) +
                    // second + 192. For example, the bytes 192 and 108 give 300.
                    if (size >= 192 && size <= 223) {
                        if (position >= end) {
                            throw new EdiException(105, "Unexpected data.");
                        }
                        size = ((size - 192) << 8) + (GetBody()[position++] & 0xff) + 192;
                    } else if (size == 255) {
                        if (end - position < 4) {
                            throw new EdiException(105, "Unexpected data.");
                        }
                        size = PgpHelpers.ReadPacketLength(GetBody(), position, 4);
                        position += 4;
                    }
                    // The length includes the type byte, so it must be at least 1 and fit in what
                    // remains of the area; otherwise error 105 is thrown.
                    if (size <= 0 || size > end - position) {
                        throw new EdiException(105, "Unexpected data.");
                    }
                    byte type = GetBody()[position++];
                    // The low 7 bits pick the subpacket class, and bit 7 is the critical flag.
                    Packet subpacket = CreateSubpacket(type & 127, PgpHelpers.IsBitSet(type, 7));
                    // The type byte is subtracted, and the remaining bytes are copied out as the
                    // subpacket body.
                    size--;
                    subpacket.SetBody(ByteConverter.SubArray(GetBody(), position, size), size);
                    position += size;
                    subpackets.Add(subpacket);
                }
            }
        }

        /// <summary>
        /// Writes the hashed or unhashed subpackets, keeping their order.
        /// </summary>
        private static void WriteSubpackets(TextBuffer buffer, ObjectList subpackets) {
            // Every subpacket must pass IsValid or error 106 is thrown. All are encoded into a
            // separate buffer first, so their total length can be written ahead of them as 2
            // bytes.
            TextBuffer encoded = new TextBuffer();
            TextBuffer body = new TextBuffer();
            for (int index = 0x00; subpackets != null && index < subpackets.Count; index++) {
                Packet subpacket = (Packet) subpackets[index];
                if (!subpacket.IsValid())
                    throw new EdiException(106, PgpHelpers.GetErrorText(106));
                body.SetBytes(subpacket.GetBody(), subpacket.GetBodyLength());
                // size includes the type byte, matching what ReadSubpackets expects.
                int size = body.GetLength() + 1;
                long longSize = (long)size;
                // Above 0x20BF (8383), the largest two-byte value, the code writes 0xFF and 4
                // bytes. From 192 up it writes two bytes: a size of 300 becomes 108, written as
                // 192 and 108, which ReadSubpackets turns back into 300. Below 192 it writes one
                // byte.
                if (size > 0x20bf) {
                    encoded.AppendByte(0xff);
                    PgpHelpers.AppendLongBytes(encoded, longSize, 4);
                } else if (size >= 0xc0) {
                    size = size - 0xc0;
                    encoded.AppendByte((byte)((size >> 8) + 0xc0));
                    encoded.AppendByte((byte)(size & 0xff));
                } else {
                    encoded.AppendByte((byte)(size & 0xff));
                }
                byte type = (byte)(subpacket.GetTag() & 0xff);
                // Critical sets the top bit of the type byte, the bit that ReadSubpackets tests
                // with IsBitSet(type, 7).
                if (subpacket.IsCritical())
                    type |= 0x80;
                encoded.AppendByte(type);
                encoded.Append(body.GetBytes(), body.GetLength());
            }
            WriteInt(buffer, encoded.GetLength(), 2);
            buffer.Append(encoded.GetBytes(), encoded.GetLength());
        }

        /// <summary>
        /// Known tags return a new instance of their own class, and critical goes unused for them.
        /// Tags 0, 1, 8, 13 to 15, 17 to 19 and above 33 fall to the default branch, a plain Packet
        /// initialized with the tag and the critical flag.
        /// </summary>
        private static Packet CreateSubpacket(int type, bool critical) {
            switch (type) {
                case 2:
                    {
                        return new CreationTimeSubpacket();
                    }
                case 3:
                    {
                        return new SignatureExpirationSubpacket();
                    }
                case 4:
                    {
                        return new ExportableSubpacket();
                    }
                case 5:
                    {
                        return new TrustSignatureSubpacket();
                    }
                case 6:
                    {
                        return new RegularExpressionSubpacket();
                    }
                case 7:
                    {
                        return new RevocableSubpacket();
                    }
                case 9:
                    {
                        return new KeyExpirationSubpacket();
                    }
                case 10:
                    {
                        return new PlaceholderSubpacket();
                    }
                case 11:
                    {
                        return new PreferredSymmetricSubpacket();
                    }
                case 12:
                    {
                        return new RevocationKeySubpacket();
                    }
                case 16:
                    {
                        return new IssuerSubpacket();
                    }
                case 20:
                    {
                        return new NotationDataSubpacket();
                    }
                case 21:
                    {
                        return new PreferredHashSubpacket();
                    }
                case 22:
                    {
                        return new PreferredCompressionSubpacket();
                    }
                case 23:
                    {
                        return new KeyServerPreferencesSubpacket();
                    }
                case 24:
                    {
                        return new PreferredKeyServerSubpacket();
                    }
                case 25:
                    {
                        return new PrimaryUserIdSubpacket();
                    }
                case 26:
                    {
                        return new PolicyUriSubpacket();
                    }
                case 27:
                    {
                        return new KeyFlagsSubpacket();
                    }
                case 28:
                    {
                        return new SignersUserIdSubpacket();
                    }
                case 29:
                    {
                        return new RevocationReasonSubpacket();
                    }
                case 30:
                    {
                        return new FeaturesSubpacket();
                    }
                case 31:
                    {
                        return new SignatureTargetSubpacket();
                    }
                case 32:
                    {
                        return new EmbeddedSignatureSubpacket();
                    }
                case 33:
                    {
                        return new IssuerFingerprintSubpacket();
                    }
                default:
                    {
                        Packet subpacket;
                        subpacket = new Packet();
                        subpacket.Initialize(type, critical);
                        return subpacket;
                    }
            }
        }

        public override string ToString() {
            // base.ToString() is called for its effect on the inherited output buffer, which this
            // method then extends.
            base.ToString();
            output.AppendString("\r\n\tVersion: ");
            output.AppendNumber(Version());
            output.AppendString("\r\n\tSignature Type: ");
            output.AppendNumber(SignatureType());
            output.AppendString(", ");
            output.AppendString(PgpHelpers.GetSignatureTypeName(SignatureType()));
            output.AppendString("\r\n\tPublic-key Algorithm: ");
            output.AppendString(PgpHelpers.GetPublicKeyAlgorithmName(PublicKeyAlgorithm()));
            output.AppendString("\r\n\tHash Algorithm: ");
            output.AppendString(PgpHelpers.GetHashName(HashAlgorithm()));
            // Version 4 lists both subpacket areas; version 3 prints the fixed creation time and 8
            // bytes of issuer key ID instead.
            if (Version() == 0x04) {
                AppendSubpackets("Hashed Subpacket", HashedSubpackets(), output);
                AppendSubpackets("Unhashed Subpacket", UnhashedSubpackets(), output);
            } else if (Version() == 0x03) {
                output.AppendString("\r\n\tCreation Time: ");
                PgpHelpers.AppendFormattedDate(CreationTime(), "dd-MMM-yyyy HH:mm:ss", output);
                output.AppendString("\r\n\tIssuer KeyId: ");
                PgpHelpers.AppendEncodedBytes(IssuerKeyId(), 0x08, output);
            }
            output.AppendString("\r\n\tLeft 16 bits Hash: ");
            PgpHelpers.AppendEncodedBytes(LeftHash(), LeftHashLength(), output);
            // Signature parts are printed only when present, matching how EncodeBody omits empty
            // ones.
            if (SignedData1Length() > 0) {
                output.AppendString("\r\n\tSigned Data1: ");
                PgpHelpers.AppendEncodedBytes(SignedData1(), SignedData1Length(), output);
            }
            if (SignedData2Length() > 0) {
                output.AppendString("\r\n\tSigned Data2: ");
                PgpHelpers.AppendEncodedBytes(SignedData2(), SignedData2Length(), output);
            }
            return output.GetString();
        }
    }

    /// <summary>
    /// Tag 20 subpacket holding a 4-byte flags field, a name and a value. In this class its content
    /// is set only through DecodeBody.
    /// </summary>
    internal sealed class NotationDataSubpacket : Packet {
        private int flags;
        private TextBuffer name = new TextBuffer();
        private TextBuffer value = new TextBuffer();

        public NotationDataSubpacket() {
            Initialize(20, false);
            flags = 0x00;
        }

        public int Flags() {
            EnsureDecoded();
            return flags;
        }

        public string Name() {
            EnsureDecoded();
            return name.GetString();
        }

        public string Value() {
            EnsureDecoded();
            return value.GetString();
        }

        /// <summary>
        /// Layout: flags as 4 bytes, then the name length and the value length as 2 bytes each,
        /// then the name bytes and the value bytes. Both lengths come from the bytes WriteString
        /// produced, not from the string lengths.
        /// </summary>
        protected internal override void EncodeBody(TextBuffer buffer) {
            TextBuffer nameBytes = new TextBuffer();
            TextBuffer valueBytes = new TextBuffer();
            
            Packet.WriteString(nameBytes, name.GetString());
            Packet.WriteString(valueBytes, this.value.GetString());
            WriteInt(buffer, flags, 4);
            WriteInt(buffer, nameBytes.GetLength(), 2);
            WriteInt(buffer, valueBytes.GetLength(), 2);
            buffer.Append(nameBytes.GetBytes(), nameBytes.GetLength());
            buffer.Append(valueBytes.GetBytes(), valueBytes.GetLength());
        }

        protected internal override void DecodeBody() {
            // Both lengths are read before either string, in the same order EncodeBody writes
            // them.
            flags = ReadInt(4);
            int nameLength = ReadInt(2);
            int valueLength = ReadInt(2);
            name.Clear();
            ReadString(this.name, nameLength);
            this.value.Clear();
            ReadString(this.value, valueLength);
        }

        public override string ToString() {
            base.ToString();
            output.AppendString("\r\n\t\t\tFlags: ");
            output.AppendNumber(Flags());
            output.AppendString("\r\n\t\t\tName: ");
            output.AppendString(Name());
            output.AppendString("\r\n\t\t\tValue: ");
            output.AppendString(Value());
            return output.GetString();
        }
    }

    /// <summary>
    /// Tag 5 subpacket made of two one-byte fields, level first, then amount.
    /// </summary>
    internal sealed class TrustSignatureSubpacket : Packet {
        private int level;

        private int amount;

        public TrustSignatureSubpacket() {
            Initialize(5, false);
            level = 0x00;
            this.amount = 0x00;
        }

        public int Level() {
            EnsureDecoded();
            return level;
        }

        public int Amount() {
            EnsureDecoded();
            return this.amount;
        }

        protected internal override void EncodeBody(TextBuffer buffer) {
            WriteInt(buffer, level, 1);
            WriteInt(buffer, this.amount, 1);
        }

        /// <summary>
        /// Reads exactly two bytes in the order EncodeBody writes them: level, then amount.
        /// </summary>
        protected internal override void DecodeBody() {
            level = ReadInt(1);
            this.amount = ReadInt(1);
        }

        public override string ToString() {
            base.ToString();
            output.AppendString("\r\n\t\t\tLevel: ");
            output.AppendNumber(Level());
            output.AppendString("\r\n\t\t\tAmount: ");
            output.AppendNumber(Amount());
            return output.GetString();
        }
    }
}
