/*
 * Holds one signature packet: version, signature type, algorithms, hashed and unhashed subpacket
 * lists, two left hash bytes and up to two signature values. Decode parses a body into these
 * fields and Encode writes them back in the same order, recording hashedDataLength as the prefix
 * of the body that signing and verification hash. Sign and VerifyHash finish a hash the caller has
 * fed, while Verify builds one from key, user or document packets; SignHash and VerifySignature
 * then sign or check it. The subpacket accessors search the hashed list before the unhashed one.
 */
using System;
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>An OpenPGP signature packet.</summary>
    internal sealed class SignaturePacket : PacketBase {
        /// <summary>
        /// A new signature gets packet tag 2 and these defaults. creationTime starts at the current
        /// time; only version 3 bodies write it, because version 4 keeps its time in a subpacket.
        /// </summary>
        public SignaturePacket() {
            
            // initialize the packet header
            this.SetPacketTag(2);        
            
            version = 4;
            signatureType = 0;
            publicKeyAlgorithm = 1;
            hashAlgorithm = 2;
            hashedDataLength = 0;            
            creationTime = PgpUtil.GetCurrentTime();
        }
        
        public int GetVersion() {
            base.EnsureDecoded();
            int ha = version;
            return ha;
        }
        
        /// <summary>
        /// Does nothing if the version is unchanged. Otherwise CheckVersion rejects any value but 3
        /// or 4 before the field changes, a version 3 packet is switched to the old packet format,
        /// and the packet is marked modified. Switching back to 4 does not turn the new format on
        /// again.
        /// </summary>
        public void SetVersion(int type) {
            bool b0 = version == type;
            if (!b0) {
                CheckVersion(type);
                version = type;
                b0 = version > 3;
                if (!b0) {
                    SetNewFormat(false);
                }
                MarkModified();
            }
        }
        
        public int GetSignatureType() {
            base.EnsureDecoded();
            int ha = signatureType;
            return ha;
        }
        
        /// <summary>
        /// The packet is marked modified only when the value actually changes; the two algorithm
        /// setters below follow the same rule.
        /// </summary>
        public void SetSignatureType(int type) {
            bool b0 = signatureType == type;
            if (!b0) {
                signatureType = type;
                MarkModified();
            }
        }
        
        public int GetPublicKeyAlgorithm() {
            base.EnsureDecoded();
            int ha = publicKeyAlgorithm;
            return ha;
        }
        
        public void SetPublicKeyAlgorithm(int algorithm)
        {
            bool isEqual = publicKeyAlgorithm == algorithm;
            if (!isEqual) {
                publicKeyAlgorithm = algorithm;
                MarkModified();
            }
        }
        
        public int GetHashAlgorithm() {
            base.EnsureDecoded();
            int ha = hashAlgorithm;
            return ha;
        }
        
        public void SetHashAlgorithm(int algorithm)
        {
            bool isEqual = hashAlgorithm == algorithm;
            if (!isEqual) {
                hashAlgorithm = algorithm;
                MarkModified();
            }
        }
        
        /// <summary>
        /// Returns the list itself, so adding to it changes what Encode writes and what the hash
        /// covers.
        /// </summary>
        public EntryList GetHashedSubpackets() {
            base.EnsureDecoded();
            EntryList ha = this.hashedSubpackets;
            return ha;
        }
        
        /// <summary>
        /// Also the list itself; these entries are written after hashedDataLength is recorded, so
        /// they fall outside the hashed bytes.
        /// </summary>
        public EntryList GetUnhashedSubpackets() {
            base.EnsureDecoded();
            EntryList ha = this.unhashedSubpackets;
            return ha;
        }
        
        public byte[] GetLeftHashBits() {
            base.EnsureDecoded();
            byte[] ha = leftHashBits.GetBytes();
            return ha;
        }
        
        public int GetLeftHashBitsLength() {
            base.EnsureDecoded();
            int ha = leftHashBits.GetLength();
            return ha;
        }
        
        /// <summary>
        /// SignHash passes the whole hash with a size of 2, so only its first two bytes are kept
        /// for the quick comparison in VerifySignature.
        /// </summary>
        public void SetLeftHashBits(byte[] data, int segmentSize)
        {
            leftHashBits.SetBytes(data, segmentSize);
            MarkModified();
        }
        
        public byte[] GetSignedData1() {
            base.EnsureDecoded();
            byte[] ha = signedData1.GetBytes();
            return ha;
        }
        
        public int GetSignedData1Length() {
            base.EnsureDecoded();
            int ha = signedData1.GetLength();
            return ha;
        }
        
        public byte[] GetSignedData2() {
            base.EnsureDecoded();
            byte[] ha = signedData2.GetBytes();
            return ha;
        }
        
        public int GetSignedData2Length() {
            base.EnsureDecoded();
            int ha = signedData2.GetLength();
            return ha;
        }
        
        /// <summary>
        /// hashedDataLength is assigned only while the body is encoded or decoded, so the body is
        /// fetched before the field is read.
        /// </summary>
        public int GetHashedDataLength() {
            base.EnsureDecoded();
            GetBody();
            int ha = hashedDataLength;
            return ha;
        }
        
        /// <summary>
        /// Always adds a creation time subpacket with the current time to the hashed list. Only for
        /// values 0x10 through 0x13 does it also add the symmetric, hash and compression
        /// preferences, Features and Key Server Preferences. In FIPS mode every preferred symmetric
        /// and hash algorithm must be in the matching FIPS list, or PgpException 125 or 126 is
        /// thrown after earlier subpackets have already been added; compression is not checked.
        /// </summary>
        public void AddDefaultSubpackets(int algorithm) {
            SignatureCreationTime hashedSubpacket;
            PreferredSymmetricAlgorithms temp1;
            PreferredHashAlgorithms temp2;
            PreferredCompressionAlgorithms temp4;
            Features temp6;
            KeyServerPreferences temp7;
            byte[] temp5;
            byte[] temp3;
            int j;
            hashedSubpacket = (SignatureCreationTime) CreateSubpacket(2, false);
            hashedSubpacket.SetTime(PgpUtil.GetCurrentTime());
            this.hashedSubpackets.Add((object) hashedSubpacket);
            bool eT;
            bool b3 = algorithm >= 0x10 && algorithm <= 0x13;
            if (b3) {
                temp1 = (PreferredSymmetricAlgorithms) CreateSubpacket(11, false);
                // eT is true when FIPS mode is off, so the loop below runs only in FIPS mode.
                eT = !FipsMode.Enabled;
                if (!eT) {
                    temp3 = PgpUtil.GetPreferredSymmetricAlgorithms();
                    for (j = 0; j < temp3.Length; j++) {
                        bool supported = PgpUtil.Contains(PgpUtil.GetFipsSymmetricAlgorithms(), temp3[j]);
                        if (!supported) {
                            throw new PgpException(125, PgpUtil.GetSymmetricAlgorithmName(temp3[j])
                                            + " is not a FIPS compliant algorithm.");
                        }
                    }
                }
                
                temp1.SetBytes(PgpUtil.GetPreferredSymmetricAlgorithms(), PgpUtil.GetPreferredSymmetricAlgorithmCount());
                this.hashedSubpackets.Add((object) temp1);
                temp2 = (PreferredHashAlgorithms) CreateSubpacket(21, false);
                eT = !FipsMode.Enabled;
                if (!eT) {
                    temp5 = PgpUtil.GetPreferredHashAlgorithms();
                    for (j = 0; j < temp5.Length; j++) {
                        bool supported = PgpUtil.Contains(PgpUtil.GetFipsHashAlgorithms(), temp5[j]);
                        if (!supported) {
                            throw new PgpException(126, PgpUtil.GetHashAlgorithmName(temp5[j])
                                            + " is not a FIPS compliant algorithm.");
                        }
                    }
                }
                
                temp2.SetBytes(PgpUtil.GetPreferredHashAlgorithms(), PgpUtil.GetPreferredHashAlgorithmCount());
                this.hashedSubpackets.Add((object) temp2);
                temp4 = (PreferredCompressionAlgorithms) CreateSubpacket(22, false);
                temp4.SetBytes(PgpUtil.GetPreferredCompressionAlgorithms(), PgpUtil.GetPreferredCompressionAlgorithmCount());
                this.hashedSubpackets.Add((object) temp4);
                temp6 = (Features) CreateSubpacket(30, false);
                temp3 = new byte[1];
                temp3[0] = 0x01;
                temp6.SetBytes(temp3, 0x01);
                this.hashedSubpackets.Add((object) temp6);
                temp7 = (KeyServerPreferences) CreateSubpacket(23, false);
                temp3[0] = 0x80;
                temp7.SetBytes(temp3, 0x01);
                this.hashedSubpackets.Add((object) temp7);
            }
        }
        
        /// <summary>
        /// The caller must already have fed the signed data into source. ComputeHash adds this
        /// packet's trailer, a null source throws PgpException 508, and a hash mismatch returns
        /// false rather than throwing.
        /// </summary>
        public bool VerifyHash(PublicKeyPacket keyPair, RsaCipher source) {
            SymmetricCipher hashText;
            bool ha;
            hashText = new SymmetricCipher();
            ComputeHash(source, hashText);
            ha = VerifySignature(keyPair, hashText.GetBytes(), hashText.GetLength());
            return ha;
        }
        
        /// <summary>
        /// Uses a fresh hasher for this packet's hash algorithm. An unsupported packet tag or
        /// signature type throws instead of returning false.
        /// </summary>
        public bool Verify(PublicKeyPacket keyPair, PacketBase sig) {
            SymmetricCipher hashText = new SymmetricCipher();
            ComputeKeyHash(keyPair, sig, hashText);

            bool b0 = VerifySignature(keyPair, hashText.GetBytes(), hashText
                    .GetLength());
            return b0;
        }
        
        /// <summary>
        /// hashStyle true forces version 3; otherwise the version follows the secret key packet.
        /// The version must be set before ComputeHash because it picks the trailer, and input must
        /// already hold the data to sign.
        /// </summary>
        public void Sign(SecretKeyPacket keyStore, string alias, bool hashStyle, RsaCipher input) {
            SymmetricCipher hashMaterial = new SymmetricCipher();
            bool useVersion3 = hashStyle;
            if (useVersion3) {
                SetVersion(3);
            } else {
                SetVersion(keyStore.GetPacketVersion());
            }
            ComputeHash(input, hashMaterial);
            
            SignHash(keyStore, alias, hashMaterial.GetBytes(), hashMaterial.GetLength());
        }
        
        /// <summary>
        /// Version 3 returns the stored field. Version 4 returns the IssuerKeyId subpacket from
        /// either list, or LineEnding.EmptyBytes if there is none.
        /// </summary>
        public byte[] GetIssuerKeyId() {
            IssuerKeyId temp1;
            byte[] result;
            bool b0 = (GetVersion() == 3);
            if (b0) {
                result = issuerKeyId.GetBytes();
            } else {
                temp1 = (IssuerKeyId) this.FindSubpacket(16);
                result = temp1 == null ? LineEnding.EmptyBytes : temp1.GetValue();
            }
            return result;
        }
        
        /// <summary>
        /// Updates an existing IssuerKeyId subpacket in whichever list holds it, or adds a new one
        /// to the unhashed list. It also stores the id in the field that version 3 bodies encode,
        /// so both versions report the same id.
        /// </summary>
        public void SetIssuerKeyId(byte[] value, int length)
        {
            IssuerKeyId item = (IssuerKeyId)this.FindSubpacket(16);
            if (item == null) {
                item = (IssuerKeyId)CreateSubpacket(16, false);
                item.SetValue(value, length);
                this.GetUnhashedSubpackets().Add((object) item);
            } else {
                item.SetValue(value, length);
            }
            issuerKeyId.SetBytes(value, length);
            MarkModified();
        }
        
        /// <summary>
        /// For version 4 with no creation time subpacket the result is 0; version 3 returns the
        /// field set by the constructor or by Decode.
        /// </summary>
        public long GetCreationTime() {
            SignatureCreationTime temp1;
            long result;
            bool b0 = (GetVersion() == 3);
            if (b0) {
                result = creationTime;
            } else {
                temp1 = (SignatureCreationTime)this.FindSubpacket(2);
                result = temp1 == null ? 0 : temp1.GetTime();
            }
            return result;
        }
        
        /// <summary>
        /// Version 3 always gives 0, and so does a version 4 signature without the subpacket.
        /// </summary>
        public uint GetKeyExpirationTime() {
            KeyExpirationTime temp1;
            uint result;
            bool b0 = (GetVersion() == 3);
            if (b0) {
                result = 0;
            } else {
                temp1 = (KeyExpirationTime)this.FindSubpacket(9);
                result = temp1 == null ? 0 : temp1.GetUInt32();
            }
            return result;
        }
        
        /// <summary>
        /// Lets callers tell a real KeyFlags subpacket apart from the default 15 that GetKeyFlags
        /// returns; always false for version 3.
        /// </summary>
        public bool HasKeyFlags() {
            bool hasKeyFlags;
            KeyFlags subpacket;
            bool b0 = (GetVersion() == 3);
            if (!b0) {
                subpacket = (KeyFlags)this.FindSubpacket(27);
                b0 = (subpacket != null);
            } else {
                b0 = false;
            }
            hasKeyFlags = b0;
            return hasKeyFlags;
        }
        
        /// <summary>
        /// Only the first subpacket byte counts, masked into 0 to 255. Version 3 or a missing
        /// subpacket gives 15, the low four bits set.
        /// </summary>
        public int GetKeyFlags() {
            KeyFlags subpacket;
            int keyFlags;
            bool b0 = (GetVersion() == 3);
            if (b0) {
                keyFlags = 15;
            } else {
                subpacket = (KeyFlags)this.FindSubpacket(27);
                b0 = (subpacket == null);
                if (!b0) {
                    keyFlags = subpacket.GetBytes()[0] & 0xFF;
                } else {
                    keyFlags = 15;
                }
            }
            return keyFlags;
        }
        
        /// <summary>
        /// Unlike the other accessors it ignores the version: the result is the first byte of the
        /// Features subpacket, or 0 if there is none.
        /// </summary>
        public int GetFeatures()
        {
            Features temp1 = (Features) this
                    .FindSubpacket(30);
            int result;
            bool b0 = (temp1 == null);
            if (b0) {
                result = 0;
            } else {
                result = temp1.GetBytes()[0] & 0xFF;
            }
            return result;
        }
        
        /// <summary>
        /// Empty for version 3 or when there is no RevocationKey subpacket; otherwise the
        /// fingerprint that subpacket decoded.
        /// </summary>
        public byte[] GetRevocationKeyFingerprint() {
            RevocationKey temp1;
            byte[] fingerprint;
            bool b0 = (GetVersion() == 3);
            if (b0) {
                fingerprint = LineEnding.EmptyBytes;
            } else {
                temp1 = (RevocationKey) this.FindSubpacket(12);
                fingerprint = temp1 == null ? LineEnding.EmptyBytes
                        : temp1.GetFingerprint();
            }
            return fingerprint;
        }
        
        /// <summary>
        /// Code 0 is returned both for version 3 and when no reason subpacket exists;
        /// GetRevocationReasonText returns empty text in the same cases.
        /// </summary>
        public int GetRevocationReasonCode() {
            RevocationReason temp1;
            int reasonCode;
            bool b0 = (GetVersion() == 3);
            if (b0) {
                reasonCode = 0;
            } else {
                temp1 = (RevocationReason) this
                        .FindSubpacket(29);
                reasonCode = temp1 == null ? 0 : temp1
                        .GetReasonCode();

            }
            return reasonCode;
        }
        
        public string GetRevocationReasonText() {
            RevocationReason temp1;
            string reason;
            bool b0 = (GetVersion() == 3);
            if (b0) {
                reason = "";
            } else {
                temp1 = (RevocationReason) this
                        .FindSubpacket(29);
                reason = temp1 == null ? "" : temp1.GetReasonText();
            }
            return reason;
        }
        
        /// <summary>
        /// Appends rather than replaces. A version 3 signature, or one without the subpacket, gets
        /// the FIPS symmetric list instead of a stored preference.
        /// </summary>
        public void CopyPreferredSymmetric(ByteBuffer output) {
            bool b0 = (GetVersion() == 3);
            if (b0) {
                output.AppendBytes(PgpUtil.GetFipsSymmetricAlgorithms());
                return;
            }
            
            PreferredSymmetricAlgorithms item = (PreferredSymmetricAlgorithms) this.FindSubpacket(11);
            b0 = (item == null);
            if (!b0) {
                output.Append(item.GetBytes(), item.GetByteCount());
            } else {
                output.AppendBytes(PgpUtil.GetFipsSymmetricAlgorithms());
            }
        }
        
        /// <summary>
        /// Same rule as CopyPreferredSymmetric, with the FIPS hash list as the fallback.
        /// </summary>
        public void CopyPreferredHash(ByteBuffer hash) {
            bool b0 = (GetVersion() == 3);
            if (b0) {
                hash.AppendBytes(PgpUtil.GetFipsHashAlgorithms());
                return;
            }
            PreferredHashAlgorithms item = (PreferredHashAlgorithms) this
                    .FindSubpacket(21);
            b0 = (item == null);
            if (!b0) {
                hash.Append(item.GetBytes(), item.GetByteCount());
            } else {
                hash.AppendBytes(PgpUtil.GetFipsHashAlgorithms());
            }
        }
        
        /// <summary>
        /// The fallback here is the first four bytes of
        /// PacketConstants.DefaultCompressionAlgorithms.
        /// </summary>
        public void CopyPreferredCompression(ByteBuffer compression) {
            bool b0 = (GetVersion() == 3);
            if (b0) {
                compression.Append(PacketConstants.DefaultCompressionAlgorithms, 4);
                return;
            }

            PreferredCompressionAlgorithms item = (PreferredCompressionAlgorithms) this
                    .FindSubpacket(22);
            b0 = (item == null);
            if (!b0) {
                compression.Append(item.GetBytes(), item.GetByteCount());
            } else {
                compression.Append(PacketConstants.DefaultCompressionAlgorithms, 4);
            }
        }
        
        /// <summary>
        /// Only versions 3 and 4 pass; any other value throws PgpException 108 naming it. Encode,
        /// Decode and every hashing, signing and verifying path call this first.
        /// </summary>
        private void CheckVersion(int value) {
            bool isEqual = (value == 3 || value == 4);
            ByteBuffer message;
            if (!isEqual) {
                message = new ByteBuffer();
                message.SetText("Do not support version ");
                message.AppendNumber(value);
                message.AppendText("  signature packet");
                throw new PgpException(108, message.GetText());
            }
        }
        
        /// <summary>
        /// Returns the first match and searches hashed before unhashed, so a hashed subpacket hides
        /// an unhashed one with the same tag; null means neither list has it. Callers cast the
        /// result to the class CreateSubpacket builds for that tag.
        /// </summary>
        private PacketBase FindSubpacket(int subpacketTag) {
            EntryList subpackets = this.GetHashedSubpackets();
            for (int index = 0; index < subpackets.Count; index++) {
                PacketBase subpacket1 = (PacketBase) subpackets[index];
                if (subpacket1.GetTag() == subpacketTag) {
                    return subpacket1;
                }
            }
            subpackets = this.GetUnhashedSubpackets();
            for (int index = 0; index < subpackets.Count; index++) {
                PacketBase subpacket1 = (PacketBase) subpackets[index];
                if (subpacket1.GetTag() == subpacketTag) {
                    return subpacket1;
                }
            }
            return null;
        }
        
        /// <summary>
        /// First a quick check: the stored left hash bits must be exactly two bytes and equal the
        /// first two bytes of expectedHash, or the result is false without touching the key. For
        /// example, a hash starting 0x3A 0x7C passes only if leftHashBits holds 0x3A 0x7C. Only
        /// then are the signature values checked with the key's public parameters and this packet's
        /// hash algorithm name.
        /// </summary>
        private bool VerifySignature(PublicKeyPacket keyPair, byte[] expectedHash,
                int hashLength) {
            bool result;
            CheckVersion(GetVersion());
            bool b2, b1;
            bool b0 = hashLength >= 2 && GetLeftHashBitsLength() == 2;
            if (!b0) {
                b1 = false;
            } else {
                b2 = expectedHash[0] == GetLeftHashBits()[0] && expectedHash[1] == GetLeftHashBits()[1];
                if (!b2) {
                    b1 = false;
                } else {
                    object publicKey = keyPair.CreatePublicKeyParameters();
                    bool retval = PgpUtil
                            .VerifySignature(publicKey, GetSignedData1(), GetSignedData1Length(), GetSignedData2(), GetSignedData2Length(), expectedHash, hashLength, PgpUtil.GetHashAlgorithmName(GetHashAlgorithm()));
                    b1 = retval;
                }
            }
            result = b1;
            return result;
        }

        /// <summary>
        /// Keeps the first two hash bytes as left hash bits, signs, then stores the result. For
        /// public-key algorithm 17, 19 or 22 the output is split into two values with the first
        /// half rounded down: 64 bytes give 32 and 32, 65 give 32 and 33. Other algorithms keep it
        /// all in signedData1 and clear signedData2. A CryptographicException becomes PgpException
        /// 120, and the secret key's id then becomes the issuer key id.
        /// </summary>
        private void SignHash(SecretKeyPacket keyStore, string alias, byte[] hash,
                int hashLength)
        {
            CheckVersion(GetVersion());
            SetLeftHashBits(hash, 2);
            try {
                object privateKey = keyStore.GetKeyParameters(alias);
                int keyType = GetPublicKeyAlgorithm();
                int keysize;
                ByteBuffer signedData = new ByteBuffer();
                PgpUtil.CreateSignature(privateKey, hash, hashLength, PgpUtil.GetHashAlgorithmName(GetHashAlgorithm()), signedData);
                bool b1, b0;
                b0 = keyType == 17 || keyType == 19 || keyType == 22;
                b1 = b0;
                if (!b1) {
                    signedData1.SetBytes(signedData.GetBytes(), signedData.GetLength());
                    signedData2.Clear();
                } else {
                    keysize = (int) (signedData.GetLength() / 0x02);
                    signedData1.SetBytes(signedData.GetBytes(), keysize);
                    signedData2.SetBytes(signedData.GetBytesFrom(keysize),
                            signedData.GetLength() - keysize);
                }
            } catch (System.Security.Cryptography.CryptographicException cex) {
                throw new PgpException(cex, 120, PgpUtil.GetErrorMessage(120));
            }
            ByteBuffer encodedSignatureData = new ByteBuffer();
            keyStore.WriteKeyId(encodedSignatureData);
            
            SetIssuerKeyId(encodedSignatureData.GetBytes(), encodedSignatureData.GetLength());
        }
        
        /// <summary>
        /// Finishes a hash the caller has already fed with signed data. Version 4 adds the body
        /// from offset 0 up to hashedDataLength, then the bytes 4 and 0xFF, then hashedDataLength
        /// as a four-byte value; for example, 30 gives 30 body bytes, 04 FF and a four-byte 30.
        /// Version 3 adds one signature type byte and the creation time instead. A
        /// CryptographicException is wrapped in PgpException.
        /// </summary>
        private void ComputeHash(RsaCipher source, SymmetricCipher hash) {
            byte[] preHash;
            ByteBuffer hashMaterial;
            
            bool b0 = (source == null);
            if (b0) {
                throw new PgpException(508, "hash is null.");
            }

            CheckVersion(GetVersion());

            preHash = new byte[2];
            try {
                hashMaterial = new ByteBuffer();
                bool b1;
                b0 = ((GetVersion() == 4));
                b1 = b0;
                if (b1) {
                    preHash[0] = 4;
                    preHash[1] = (byte)0xFF;

                    PgpUtil.UpdateHash(source, GetBody(), 0, GetHashedDataLength());
                    PgpUtil.UpdateHash(source, preHash, 2);
                    PacketBase.WriteInt(hashMaterial, GetHashedDataLength(), 4);
                } else {
                    b0 = (GetVersion() == 3);
                    if (b0) {
                        PacketBase.WriteInt(hashMaterial, GetSignatureType(), 1);
                        PacketBase.WriteTime(hashMaterial, GetCreationTime());
                    }
                }
                PgpUtil.FinishHash(source, hashMaterial.GetBytes(), hashMaterial.GetLength());
                PgpUtil.GetHashResult(source, hash);
            } catch (System.Security.Cryptography.CryptographicException cex) {
                throw new PgpException(cex);
            }
        }
        
        /// <summary>
        /// Builds the hash for signatures over keys, user data or documents. Unless input has tag
        /// 11, keyPair's body goes in first, behind a 0x99 byte and its two-byte body length. Each
        /// tag branch checks the signature type before hashing input, and the same version trailer
        /// as ComputeHash ends the hash. An unknown tag throws PgpException 112 and a disallowed
        /// type throws 111.
        /// </summary>
        private void ComputeKeyHash(PublicKeyPacket keyPair, PacketBase input,
                SymmetricCipher hash) {
            RsaCipher hasher;
            CheckVersion(GetVersion());
            PacketBase data = input;
            ByteBuffer hashMaterial = new ByteBuffer();
            try {
                // Only the first size entries are ever compared, so the unused slots left at 0
                // play no part.
                int[] expectedSignatureTypes = new int[5];
                byte[] preHash = new byte[2];
                hasher = PgpUtil.CreateHasher(GetHashAlgorithm());
                bool b0;
                b0 = (data.GetTag() == 11);
                if (!b0) {
                    preHash[0] = (byte)0x99;
                    PgpUtil.UpdateHash(hasher, preHash, 1);
                    
                    hashMaterial.Clear();
                    PacketBase.WriteInt(hashMaterial, keyPair.GetBodyLength(), 2);
                    PgpUtil.UpdateHash(hasher, hashMaterial.GetBytes(), hashMaterial.GetLength());
                    
                    PgpUtil.UpdateHash(hasher, ((PacketBase) keyPair).GetBody(), keyPair.GetBodyLength());
                }
                
                // Tag 13 data accepts types 0x10 to 0x13. Version 4 puts 0xB4 and a four-byte data
                // length in front of it, while version 3 hashes the data bytes alone.
                b0 = (data.GetTag() == 13);
                if (b0) {
                    expectedSignatureTypes[0] = 0x10;
                    expectedSignatureTypes[1] = 0x11;
                    expectedSignatureTypes[2] = 0x12;
                    expectedSignatureTypes[3] = 0x13;
                    preHash[0] = (byte)0xB4;
                    this.CheckSignatureType(expectedSignatureTypes, 0x04);
                    b0 = ((GetVersion() == 4));
                    if (b0) {
                        PgpUtil.UpdateHash(hasher, preHash, 1);

                        hashMaterial.Clear();
                        PacketBase.WriteInt(hashMaterial, data.GetLength(), 4);
                        PgpUtil.UpdateHash(hasher, hashMaterial.GetBytes(), hashMaterial.GetLength());
                    }
                    PgpUtil.UpdateHash(hasher, data.GetBody(), data.GetLength());
                } else {
                    // For types 0x18, 0x19 and 0x28 the data is cast to PublicKeyPacket and hashed
                    // after keyPair with the same 0x99 and length prefix. Types 0x20 and 0x1F
                    // leave only keyPair in the hash.
                    b0 = (data.GetTag() == 6 || data.GetTag() == 14 || data.GetTag() == 5 || data.GetTag() == 7);
                    if (b0) {
                        expectedSignatureTypes[0] = 0x18;
                        expectedSignatureTypes[1] = 0x19;
                        expectedSignatureTypes[2] = 0x28;
                        expectedSignatureTypes[3] = 0x20;
                        expectedSignatureTypes[4] = 0x1F;
                        this.CheckSignatureType(expectedSignatureTypes, 0x05);
                        bool b1;
                        b0 = GetSignatureType() == 0x18 || GetSignatureType() == 0x19 || GetSignatureType() == 40;
                        b1 = !b0;
                        if (!b1) {
                            PublicKeyPacket typedKey = (PublicKeyPacket) data;
                            preHash[0] = (byte)0x99;
                            PgpUtil.UpdateHash(hasher, preHash, 1);

                            hashMaterial.Clear();
                            PacketBase.WriteInt(hashMaterial, typedKey.GetBodyLength(), 2);
                            PgpUtil.UpdateHash(hasher, hashMaterial.GetBytes(), hashMaterial.GetLength());

                            PgpUtil.UpdateHash(hasher, ((PacketBase) typedKey).GetBody(), typedKey.GetBodyLength());
                        }
                    } else {
                        // Tag 11 data is cast to DocumentSignature and accepts only types 0 and 1;
                        // no key bytes come before it.
                        b0 = (data.GetTag() == 11);
                        if (b0) {
                            expectedSignatureTypes[0] = 0;
                            expectedSignatureTypes[1] = 0x01;
                            DocumentSignature key = (DocumentSignature) data;
                            this.CheckSignatureType(expectedSignatureTypes, 0x02);
                            PgpUtil.UpdateHash(hasher, key.GetData(), key.GetDataLength());
                            
                        } else {
                            throw new PgpException(112, "Unsupported signature type.");
                        }
                    }
                }

                // The same trailer as ComputeHash, so key signatures and document signatures end
                // their hashes the same way.
                bool b2;
                b0 = ((GetVersion() == 4));
                b2 = b0;
                if (b2) {
                    preHash[0] = 4;
                    preHash[1] = (byte)0xFF;

                    PgpUtil.UpdateHash(hasher, GetBody(), GetHashedDataLength());
                    PgpUtil.UpdateHash(hasher, preHash, 2);
                    hashMaterial.Clear();
                    PacketBase.WriteInt(hashMaterial, GetHashedDataLength(), 4);
                } else {
                    bool b3;
                    b0 = (GetVersion() == 3);
                    b3 = !b0;
                    if (!b3) {
                        hashMaterial.Clear();
                        PacketBase.WriteInt(hashMaterial, GetSignatureType(), 1);
                        PacketBase.WriteTime(hashMaterial, GetCreationTime());
                    }
                }

                PgpUtil.FinishHash(hasher, hashMaterial.GetBytes(), hashMaterial.GetLength());
                PgpUtil.GetHashResult(hasher, hash);
            } catch (System.Security.Cryptography.CryptographicException cex) {
                throw new PgpException(cex);
            }
        }
        
        /// <summary>
        /// Returns quietly when the signature type is among the first size entries of expected; a
        /// null array or no match throws PgpException 111.
        /// </summary>
        private void CheckSignatureType(int[] expected, int size) {
            bool b0 = (expected != null);
            if (b0) {
                for (int index = 0; index < size; index++) {
                    b0 = (GetSignatureType() == expected[index]);
                    if (b0) {
                        return;
                    }
                }
            }
            
            throw new PgpException(111, "Unexpected signature type.");
        }
        
        /// <summary>
        /// Writes fields in exactly the order Decode reads them, so any change here needs the same
        /// change there. Version 3 inserts a fixed byte 5 and, after the type, the creation time
        /// and issuer key id. Version 4 instead writes the two subpacket areas after the
        /// algorithms. Empty signature values are left out, and Decode reads a value only while
        /// data remains.
        /// </summary>
        protected internal override void Encode(ByteBuffer output) {
            CheckVersion(version);
            PacketBase.WriteInt(output, version, 1);
            bool b0;
            b0 = (version == 3);
            if (b0) {
                PacketBase.WriteInt(output, 5, 1);
            }
            PacketBase.WriteInt(output, signatureType, 1);
            bool b1;
            b0 = (version == 3);
            b1 = !b0;
            if (!b1) {
                PacketBase.WriteTime(output, creationTime);
                PacketBase.WriteBytes(output, issuerKeyId.GetBytes(), issuerKeyId.GetLength());
            }

            PacketBase.WriteInt(output, publicKeyAlgorithm, 1);
            PacketBase.WriteInt(output, hashAlgorithm, 1);

            bool b2;
            b0 = (version == 4);
            b2 = !b0;
            if (!b2) {
                WriteSubpackets(output, this.hashedSubpackets);
                // The length is counted from the start of output, so it equals the body offset
                // ComputeHash uses only when output is empty as Encode begins.
                hashedDataLength = output.GetLength();
                WriteSubpackets(output, this.unhashedSubpackets);
            }
            output.Append(leftHashBits.GetBytes(), leftHashBits.GetLength());
            bool b3;
            b0 = (signedData1.GetLength() > 0);
            b3 = !b0;
            if (!b3) {
                PacketBase.WriteMpi(output, signedData1.GetBytes(), signedData1.GetLength());
            }
            bool b4;
            b0 = (signedData2.GetLength() > 0);
            b4 = !b0;
            if (!b4) {
                PacketBase.WriteMpi(output, signedData2.GetBytes(), signedData2.GetLength());
            }
        }
        
        /// <summary>
        /// Mirror of Encode. A version 3 body must carry byte 5 right after the version, or
        /// PgpException 105 is thrown. hashedDataLength becomes the read position after the hashed
        /// area. The two left hash bytes are always read, and each signature value only while data
        /// remains, so a body ending after them decodes with both values empty.
        /// </summary>
        protected internal override void Decode() {
            version = ReadInt(1);
            CheckVersion(version);
            bool b0 =(version == 3);

            if (b0) {
                b0 = (ReadInt(1) == 5);
                if (!b0) {
                    throw new PgpException(105, "Unexpected data.");
                }
            }

            signatureType = ReadInt(1);

            bool b1;
            b0 = (version == 3);
            b1 = !b0;
            if (!b1) {
                creationTime = this.ReadTime();
                issuerKeyId.Clear();
                ReadKeyId(issuerKeyId);
            }

            publicKeyAlgorithm = ReadInt(1);
            hashAlgorithm = ReadInt(1);

            bool b2;
            b0 = (version == 4);
            b2 = !b0;
            if (!b2) {
                this.hashedSubpackets.Clear();
                ReadSubpackets(this.hashedSubpackets);
                hashedDataLength = this.GetPosition();
                this.unhashedSubpackets.Clear();
                ReadSubpackets(this.unhashedSubpackets);
            }

            leftHashBits.Clear();
            ReadBytes(leftHashBits, 2);
            signedData1.Clear();
            bool b3;
            b0 = (this.HasMoreData());
            b3 = !b0;
            if (!b3) {
                ReadMpi(signedData1);
            }
            signedData2.Clear();
            bool b4;
            b0 = (this.HasMoreData());
            b4 = !b0;
            if (!b4) {
                ReadMpi(signedData2);
            }
        }
        
        /// <summary>
        /// Reads a two-byte area size, adds nothing when it is 0, and parses entries until position
        /// reaches the end of the area. Each entry's length covers its tag byte and body: a first
        /// byte below 192 is the length itself, 192 to 223 starts a two-byte form, and 255 is
        /// followed by four bytes. A length under 1 or one running past the area throws
        /// PgpException 105.
        /// </summary>
        private void ReadSubpackets(EntryList args) {
            int subpacketSize;
            int read;
            int subpacketTag;
            PacketBase packet;
            EnsureAvailable(0x02);
            subpacketSize = ReadInt(2);
            bool b0;
            b0 = (subpacketSize) > 0;
            if (!b0) {
                return;
            }
            
            EnsureAvailable(subpacketSize);
            int limit = position + subpacketSize;
            while (position < limit) {
                read = GetBody()[position++] & 0xFF;

                if (read >= 192 && read <= 223) {
                    if (position >= limit) {
                        throw new PgpException(105, "Unexpected data.");
                    }
                     // Two-byte form: bytes 0xC5 0x10 give ((197 - 192) << 8) + 16 + 192 = 1488.
                     read = (((read - 192) << 8) + (GetBody()[position++] & 0xFF)) + 192;
                } else if (read == 255) {
                    if (limit - position < 0x04) {
                        throw new PgpException(105, "Unexpected data.");
                    }
                    read = PgpUtil.ReadInt(GetBody(), position, 0x04);
                    position += 0x04;
                }

                if (read < 1 || read > limit - position) {
                    throw new PgpException(105, "Unexpected data.");
                }

                // The high bit of the tag byte marks the subpacket critical and the low seven bits
                // pick the class; for example, 0x9B gives tag 27, critical.
                subpacketTag = GetBody()[position++];
                packet = CreateSubpacket((subpacketTag & 0x7F), ((subpacketTag & 0xFF) >> 0x07) == 1);
                // The length included the tag byte, so one is taken off before the body is sliced.
                read--;

                packet.SetBody(ByteUtil.Slice(GetBody(), position, read), read);

                position += read;
                args.Add((object) packet);
            }
        }
        
        /// <summary>
        /// Builds the whole area in a buffer so its total size can be written first as two bytes; a
        /// null list writes only a zero size. Every subpacket must report complete, or PgpException
        /// 106 is thrown. Each entry is its length (body plus one for the tag byte), the tag byte
        /// with 0x80 added when critical, then the body.
        /// </summary>
        private static void WriteSubpackets(ByteBuffer output, EntryList subpackets) {
            ByteBuffer buffer = new ByteBuffer();
            ByteBuffer subpacket = new ByteBuffer();
            for (int index = 0; subpackets != null && index < subpackets.Count; index++) {
                PacketBase s1 = (PacketBase) subpackets[index];
                bool b0 = s1.IsComplete();
                if (!b0) {
                    throw new PgpException(106, PgpUtil.GetErrorMessage(106));
                }
                
                subpacket.SetBytes(s1.GetBody(), s1.GetLength());

                int subpacketLength = subpacket.GetLength() + 0x01;
                bool b1;
                // The two-byte form reaches at most ((223 - 192) << 8) + 255 + 192 = 8383, so
                // anything longer uses 0xFF and four bytes. For example, 300 gives shift 108 and
                // the bytes 192 and 108, which ReadSubpackets turns back into 300.
                b0 = (subpacketLength) > 8383;
                b1 = !b0;
                if (!b1) {
                    buffer.AppendByte((byte)0xFF);
                    PgpUtil.WriteInt(buffer, subpacketLength, 0x04);
                } else {
                    bool b2;
                    b0 = (subpacketLength >= 192);
                    b2 = !b0;
                    if (!b2) {
                        int shift = subpacketLength - 192;
                        buffer.AppendByte((byte)((shift >> 8) + 192));
                        buffer.AppendByte((byte)(shift & 0xFF));
                    } else {
                        buffer.AppendByte((byte)(subpacketLength & 0xFF));
                    }
                }

                byte immutable = (byte) (s1.GetTag() & 0xFF);
                bool b3;
                b0 = (s1.IsCritical());
                b3 = !b0;
                if (!b3) {
                    immutable |= (byte) 0x80;
                }
                buffer.AppendByte(immutable);
                buffer.Append(subpacket.GetBytes(), subpacket.GetLength());
            }
            
            PacketBase.WriteInt(output, buffer.GetLength(), 2);
            output.Append(buffer.GetBytes(), buffer.GetLength());
        }
        
        /// <summary>
        /// Maps a tag to a new subpacket object, and each known class sets its own tag in its
        /// constructor. Tags with no class, such as 8 or 13, become a plain PacketBase that keeps
        /// the tag and the critical flag.
        /// </summary>
        private static PacketBase CreateSubpacket(int subpacketTag, bool critical) {
            PacketBase packet = null;
            PacketBase temp;
            int tag = subpacketTag;
            switch (tag) {
                case 2:
                    packet = new SignatureCreationTime();
                    break;
                case 3:
                    packet = new SignatureExpirationTime();
                    break;
                case 4:
                    packet = new Exportable();
                    break;
                case 5:
                    packet = new TrustSignature();
                    break;
                case 6:
                    packet = new RegularExpression();
                    break;
                case 7:
                    packet = new Revocable();
                    break;
                case 9:
                    packet = new KeyExpirationTime();
                    break;
                case 10:
                    packet = new Placeholder();
                    break;
                case 11:
                    packet = new PreferredSymmetricAlgorithms();
                    break;
                case 12:
                    packet = new RevocationKey();
                    break;
                case 16:
                    packet = new IssuerKeyId();
                    break;
                case 20:
                    packet = new NotationData();
                    break;
                case 21:
                    packet = new PreferredHashAlgorithms();
                    break;
                case 22:
                    packet = new PreferredCompressionAlgorithms();
                    break;
                case 23:
                    packet = new KeyServerPreferences();
                    break;
                case 24:
                    packet = new PreferredKeyServer();
                    break;
                case 25:
                    packet = new PrimaryUserId();
                    break;
                case 26:
                    packet = new PolicyUri();
                    break;
                case 27:
                    packet = new KeyFlags();
                    break;
                case 28:
                    packet = new SignersUserId();
                    break;
                case 29:
                    packet = new RevocationReason();
                    break;
                case 30:
                    packet = new Features();
                    break;
                case 31:
                    packet = new SignatureTarget();
                    break;
                case 32:
                    packet = new EmbeddedSignature();
                    break;
                case 33:
                    packet = new IssuerFingerprint();
                    break;
                default:
                    packet = new PacketBase();
                    packet.SetSubpacketType(subpacketTag, critical);
                    break;
            }
            
            temp = packet;
            return temp;
        }
        
        /// <summary>
        /// Version 4 lists both subpacket areas; version 3 shows the creation time and eight bytes
        /// of the issuer key id. Signature values are shown only when non-empty.
        /// </summary>
        public override string ToString() {
            base.ToString();
            
            info.AppendText("\r\n\tVersion: ");
            info.AppendNumber(GetVersion());
            info.AppendText("\r\n\tSignature Type: ");
            info.AppendNumber(GetSignatureType());
            info.AppendText(", ");
            info.AppendText(PgpUtil.GetSignatureTypeName(GetSignatureType()));
            info.AppendText("\r\n\tPublic-key Algorithm: ");
            info.AppendText(PgpUtil.GetPublicKeyAlgorithmName(GetPublicKeyAlgorithm()));
            info.AppendText("\r\n\tHash Algorithm: ");
            info.AppendText(PgpUtil.GetHashAlgorithmName(GetHashAlgorithm()));

            bool b0;
            b0 = (GetVersion() == 4);
            if (b0) {
                PacketBase.DescribeSubpackets("Hashed Subpacket", GetHashedSubpackets(), info);
                PacketBase.DescribeSubpackets("Unhashed Subpacket", GetUnhashedSubpackets(), info);
            } else {
                bool b1;
                b0 = (GetVersion() == 3);
                b1 = !b0;
                if (!b1) {
                    info.AppendText("\r\n\tCreation Time: ");
                    PgpUtil.AppendTime(GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", info);
                    info.AppendText("\r\n\tIssuer KeyId: ");
                    PgpUtil.AppendHex(GetIssuerKeyId(), 0x08, info);
                }
            }
            info.AppendText("\r\n\tLeft 16 bits Hash: ");
            PgpUtil.AppendHex(GetLeftHashBits(), GetLeftHashBitsLength(), info);
            bool b2;
            b0 = (GetSignedData1Length() > 0);
            b2 = !b0;
            if (!b2) {
                info.AppendText("\r\n\tSigned Data1: ");
                PgpUtil.AppendHex(GetSignedData1(), GetSignedData1Length(), info);
            }
            bool b3;
            b0 = (GetSignedData2Length() > 0);
            b3 = !b0;
            if (!b3) {
                info.AppendText("\r\n\tSigned Data2: ");
                PgpUtil.AppendHex(GetSignedData2(), GetSignedData2Length(), info);
            }

            return info.GetText();
        }
        private int version;
        
        private int signatureType;
        
        private int publicKeyAlgorithm;
        
        private int hashAlgorithm;
        
        /// <summary>
        /// Encoded and decoded only for version 3 bodies; version 4 keeps its time in a
        /// SignatureCreationTime subpacket.
        /// </summary>
        private long creationTime;
        
        /// <summary>
        /// Number of leading body bytes the hash covers, up to and including the hashed subpacket
        /// area; it stays 0 until Encode or Decode runs.
        /// </summary>
        private int hashedDataLength;
        
        private EntryList hashedSubpackets = new EntryList();
        
        private EntryList unhashedSubpackets = new EntryList();
        
        /// <summary>
        /// Decode reads two bytes and SignHash stores two; VerifySignature fails any other length.
        /// </summary>
        private ByteBuffer leftHashBits = new ByteBuffer();
        
        /// <summary>
        /// The whole signature value, or the first half for public-key algorithms 17, 19 and 22,
        /// with the second half in signedData2.
        /// </summary>
        private ByteBuffer signedData1 = new ByteBuffer();
        
        private ByteBuffer signedData2 = new ByteBuffer();
        
        /// <summary>
        /// Written and read only by version 3 bodies; SetIssuerKeyId keeps it in step with the
        /// IssuerKeyId subpacket.
        /// </summary>
        private ByteBuffer issuerKeyId = new ByteBuffer();
    }
}
