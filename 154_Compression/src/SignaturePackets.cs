/*
 * Parses, builds, signs and checks OpenPGP version 3 and 4 signature packets, along with the
 * subpackets a version 4 signature carries. SignaturePacket reads a body through OnBodyParsed and
 * ReadSubpackets and writes it through WriteBody and WriteSubpackets. CreateSubpacket maps each
 * subpacket tag to one of the small classes that follow. SignaturePacket's accessors parse any
 * pending body data before reading a field, and its setters call base.BeginBuffering after a
 * change. Several members hide base methods with new, so a call made through a Packet-typed
 * reference reaches the base member instead. Signing needs the version set before the digest is
 * computed, because the hashed trailer differs between versions 3 and 4.
 */
using System.Security.Cryptography;

namespace Compression {
    /// <summary>
    /// Holds one signature's fields. For version 3 the creation time and issuer key id live in
    /// fields; for version 4 they live in subpackets, and the getters switch on GetVersion to pick
    /// the source.
    /// </summary>
    internal sealed class SignaturePacket : Packet {
        private int version;
        private int signatureType;
        private int publicKeyAlgorithm;
        private int hashAlgorithm;
        private long creationTime;
        /// <summary>
        /// Count of body bytes from the start of the body through the end of the hashed subpacket
        /// area. OnBodyParsed and WriteBody set it right after that area, and the digest methods
        /// hash this many leading body bytes.
        /// </summary>
        private int hashedLength;
        private HeaderCollection hashedSubpackets = new HeaderCollection();
        private HeaderCollection unhashedSubpackets = new HeaderCollection();
        /// <summary>
        /// First two bytes of the signed digest, stored in the body so VerifyHash can reject a
        /// mismatching digest before any public-key work.
        /// </summary>
        private TextBuffer leftHash = new TextBuffer();
        /// <summary>
        /// The signature value as one or two MPIs. For algorithms 17, 19 and 22 it is split into
        /// halves across signedData1 and signedData2; for other algorithms it stays whole in
        /// signedData1 and signedData2 is empty.
        /// </summary>
        private TextBuffer signedData1 = new TextBuffer();
        private TextBuffer signedData2 = new TextBuffer();
        /// <summary>
        /// Key id written inline in version 3 bodies. SetIssuerKeyId keeps it in step with
        /// subpacket 16, which version 4 uses.
        /// </summary>
        private TextBuffer issuerKeyId = new TextBuffer();

        public SignaturePacket() {
            // base.SetTag sets the packet tag. The unqualified SetTag in this class sets the
            // signature version instead. creationTime is only written and read for version 3.
            base.SetTag(2);
            version = 4;
            signatureType = 0;
            publicKeyAlgorithm = 1;
            hashAlgorithm = 2;
            hashedLength = 0;
            creationTime = PgpUtil.CurrentTime();
        }

        public int GetVersion() {
            ParseIfPending();
            return version;
        }

        /// <summary>
        /// Hides the base SetTag: the argument here is the signature version. An equal value does
        /// nothing. A value other than 3 or 4 throws PgpException 108 before any field changes.
        /// Version 3 or lower also turns off the new packet format.
        /// </summary>
        public new void SetTag(int value) {
            if (version != value) {
                ValidateVersion(value);
                version = value;
                if (version <= 3) {
                    SetNewFormat(false);
                }
                base.BeginBuffering();
            }
        }

        public int GetSignatureType() {
            ParseIfPending();
            return signatureType;
        }

        public void SetSignatureType(int value) {
            if (signatureType != value) {
                signatureType = value;
                base.BeginBuffering();
            }
        }

        public int GetPublicKeyAlgorithm() {
            ParseIfPending();
            return publicKeyAlgorithm;
        }

        public void SetPublicKeyAlgorithm(int value) {
            if (publicKeyAlgorithm != value) {
                publicKeyAlgorithm = value;
                base.BeginBuffering();
            }
        }

        /// <summary>
        /// Returns the hash algorithm id. VerifyHash, SignHash, ComputePacketHash and ToString all
        /// take the algorithm from here.
        /// </summary>
        public new int MarkFilled() {
            ParseIfPending();
            return hashAlgorithm;
        }

        public void SetHashAlgorithm(int value) {
            if (hashAlgorithm != value) {
                hashAlgorithm = value;
                base.BeginBuffering();
            }
        }

        public HeaderCollection GetHashedSubpackets() {
            ParseIfPending();
            return hashedSubpackets;
        }

        public HeaderCollection GetUnhashedSubpackets() {
            ParseIfPending();
            return unhashedSubpackets;
        }

        /// <summary>
        /// Returns the stored left-hash bytes and hides the base GetLength. Reset below returns
        /// their count, which VerifyHash requires to be exactly 2.
        /// </summary>
        public new byte[] GetLength() {
            ParseIfPending();
            return leftHash.ToArray();
        }

        public new int Reset() {
            ParseIfPending();
            return leftHash.GetLength();
        }

        /// <summary>
        /// Keeps the first length bytes of value as the left hash. SignHash passes 2, so only the
        /// digest's first two bytes are stored.
        /// </summary>
        public void SetLeftHashBits(byte[] value, int length) {
            leftHash.SetBytes(value, length);
            base.BeginBuffering();
        }

        /// <summary>
        /// Returns the first signature MPI, and GetTag below returns its length. Both hide base
        /// methods: inside this class an unqualified BeginBuffering or GetTag means these
        /// accessors, while base.BeginBuffering reaches the base member.
        /// </summary>
        public new byte[] BeginBuffering() {
            ParseIfPending();
            return signedData1.ToArray();
        }

        public new int GetTag() {
            ParseIfPending();
            return signedData1.GetLength();
        }

        /// <summary>
        /// Returns the second signature MPI. It is empty unless SignHash split the signature or a
        /// parsed body held a second MPI.
        /// </summary>
        public new byte[] IsNewFormat() {
            ParseIfPending();
            return signedData2.ToArray();
        }

        public int GetSignedData2Length() {
            ParseIfPending();
            return signedData2.GetLength();
        }

        /// <summary>
        /// Calls GetBody before reading hashedLength; only OnBodyParsed and WriteBody update that
        /// field. The digest methods hash exactly this many leading body bytes and append the count
        /// as a four-byte suffix.
        /// </summary>
        public int GetHashedSubpacketLength() {
            ParseIfPending();
            GetBody();
            return hashedLength;
        }

        /// <summary>
        /// Adds a fresh hashed creation-time subpacket for any type. For types 16 to 19 it also
        /// adds symmetric, hash and compression preferences, features and key-server preferences,
        /// all to the hashed area. When ByteDefaults.FipsEnabled is set, each preferred symmetric
        /// or hash id must appear in the matching default list, or PgpException 125 or 126 is
        /// thrown. Subpackets already added in this call stay in the list when that happens.
        /// </summary>
        public void AddDefaultSubpackets(int type) {
            SignatureCreationTimePacket creation = (SignatureCreationTimePacket)CreateSubpacket(2, false);
            creation.SetTime(PgpUtil.CurrentTime());
            hashedSubpackets.Add(creation);
            if (type >= 16 && type <= 19) {
                PreferredSymmetricAlgorithmsPacket symmetric = (PreferredSymmetricAlgorithmsPacket)CreateSubpacket(11, false);
                if (ByteDefaults.FipsEnabled) {
                    byte[] symmetricAlgorithms = PgpUtil.PreferredSymmetricAlgorithms();
                    for (int i = 0; i < symmetricAlgorithms.Length; i++) {
                        if (!PgpUtil.ContainsAlgorithm(PgpUtil.DefaultSymmetricAlgorithms(), symmetricAlgorithms[i])) {
                            throw new PgpException(125, PgpUtil.SymmetricAlgorithmName(symmetricAlgorithms[i]) + " is not a FIPS compliant algorithm.");
                        }
                    }
                }
                // SetValue is given PreferredSymmetricAlgorithmCount as the length, so that count
                // bounds what the subpacket stores.
                symmetric.SetValue(PgpUtil.PreferredSymmetricAlgorithms(), PgpUtil.PreferredSymmetricAlgorithmCount());
                hashedSubpackets.Add(symmetric);

                PreferredHashAlgorithmsPacket hashes = (PreferredHashAlgorithmsPacket)CreateSubpacket(21, false);
                if (ByteDefaults.FipsEnabled) {
                    byte[] hashAlgorithms = PgpUtil.PreferredHashAlgorithms();
                    for (int i = 0; i < hashAlgorithms.Length; i++) {
                        if (!PgpUtil.ContainsAlgorithm(PgpUtil.DefaultHashAlgorithms(), hashAlgorithms[i])) {
                            throw new PgpException(126, PgpUtil.HashAlgorithmName(hashAlgorithms[i]) + " is not a FIPS compliant algorithm.");
                        }
                    }
                }
                hashes.SetValue(PgpUtil.PreferredHashAlgorithms(), PgpUtil.PreferredHashAlgorithmCount());
                hashedSubpackets.Add(hashes);

                PreferredCompressionAlgorithmsPacket compression = (PreferredCompressionAlgorithmsPacket)CreateSubpacket(22, false);
                compression.SetValue(PgpUtil.PreferredCompressionAlgorithms(), PgpUtil.PreferredCompressionAlgorithmCount());
                hashedSubpackets.Add(compression);

                // Features and key-server preferences each carry a one-byte value: 1 for features,
                // then 128 for key-server preferences.
                FeaturesPacket features = (FeaturesPacket)CreateSubpacket(30, false);
                byte[] flags = new byte[1];
                flags[0] = 1;
                features.SetValue(flags, 1);
                hashedSubpackets.Add(features);

                KeyServerPreferencesPacket keyServer = (KeyServerPreferencesPacket)CreateSubpacket(23, false);
                flags[0] = 128;
                keyServer.SetValue(flags, 1);
                hashedSubpackets.Add(keyServer);
            }
        }

        /// <summary>
        /// Adds only this signature's trailer to the caller's hash, so the caller must already have
        /// fed the signed data into it. The finished digest is then checked against the key.
        /// </summary>
        public bool VerifyData(PublicKeyPacket key, CfbCipher hash) {
            ByteBuffer2 digest = new ByteBuffer2();
            ComputeDataHash(hash, digest);
            return VerifyHash(key, digest.GetBuffer(), digest.GetCount());
        }

        /// <summary>
        /// Builds a fresh hash from key and packet material chosen by the packet's tag, then checks
        /// it. Throws if the signature type does not fit that kind of packet.
        /// </summary>
        public bool VerifyPacket(PublicKeyPacket key, Packet packet) {
            ByteBuffer2 digest = new ByteBuffer2();
            ComputePacketHash(key, packet, digest);
            return VerifyHash(key, digest.GetBuffer(), digest.GetCount());
        }

        /// <summary>
        /// Signs rather than verifies. It sets the version to 3 when legacy, otherwise to the value
        /// the key's IsBuffering returns. It then finishes the caller's hash with the matching
        /// trailer and stores the signature, left hash and issuer key id. The version must be set
        /// first because ComputeDataHash hashes a different trailer for 3 and 4.
        /// </summary>
        public void VerifyCertification(SecretKeyPacket key, string passphrase, bool legacy, CfbCipher hash) {
            ByteBuffer2 digest = new ByteBuffer2();
            if (legacy) {
                SetTag(3);
            } else {
                SetTag(((PublicKeyPacket)key).IsBuffering());
            }
            ComputeDataHash(hash, digest);
            SignHash(key, passphrase, digest.GetBuffer(), digest.GetCount());
        }

        /// <summary>
        /// Version 3 reads the inline field. Other versions look for subpacket 16 in either area
        /// and return an empty array when there is none.
        /// </summary>
        public byte[] GetIssuerKeyId() {
            if (GetVersion() == 3) {
                return issuerKeyId.ToArray();
            }
            IssuerKeyIdPacket packet = (IssuerKeyIdPacket)FindSubpacket(16);
            return packet == null ? DefaultBytes.Empty : packet.GetBody();
        }

        /// <summary>
        /// Updates the first subpacket 16 found in either area, or adds a new one to the unhashed
        /// area. It also copies the id into the inline field, so a version 3 body writes the same
        /// id.
        /// </summary>
        public void SetIssuerKeyId(byte[] keyId, int length) {
            IssuerKeyIdPacket packet = (IssuerKeyIdPacket)FindSubpacket(16);
            if (packet == null) {
                IssuerKeyIdPacket created = (IssuerKeyIdPacket)CreateSubpacket(16, false);
                created.SetKeyId(keyId, length);
                GetUnhashedSubpackets().Add(created);
            } else {
                packet.SetKeyId(keyId, length);
            }
            issuerKeyId.SetBytes(keyId, length);
            base.BeginBuffering();
        }

        /// <summary>
        /// For version 4 this returns 0 when no creation-time subpacket exists; the creationTime
        /// field set in the constructor is not consulted then.
        /// </summary>
        public long GetCreationTime() {
            if (GetVersion() == 3) {
                return creationTime;
            }
            SignatureCreationTimePacket packet = (SignatureCreationTimePacket)FindSubpacket(2);
            return packet == null ? 0L : packet.GetTime();
        }

        /// <summary>
        /// Returns 0 for version 3 or when subpacket 9 is absent.
        /// </summary>
        public uint GetKeyExpirationTime() {
            if (GetVersion() == 3) {
                return 0u;
            }
            KeyExpirationTimePacket packet = (KeyExpirationTimePacket)FindSubpacket(9);
            return packet == null ? 0u : packet.GetUInt();
        }

        public bool HasKeyFlags() {
            return GetVersion() != 3 && FindSubpacket(27) != null;
        }

        /// <summary>
        /// Returns 15 when the version is 3 or no key-flags subpacket exists. Otherwise only the
        /// first value byte counts, masked to the range 0 to 255.
        /// </summary>
        public int GetKeyFlags() {
            if (GetVersion() == 3) {
                return 15;
            }
            KeyFlagsPacket packet = (KeyFlagsPacket)FindSubpacket(27);
            if (packet == null) {
                return 15;
            }
            return packet.GetValue()[0] & 255;
        }

        /// <summary>
        /// Has no version 3 branch: it searches the subpacket lists whatever the version and
        /// returns 0 when subpacket 30 is missing.
        /// </summary>
        public int GetFeatures() {
            FeaturesPacket packet = (FeaturesPacket)FindSubpacket(30);
            if (packet == null) {
                return 0;
            }
            return packet.GetValue()[0] & 255;
        }

        public byte[] GetRevocationKeyFingerprint() {
            if (GetVersion() == 3) {
                return DefaultBytes.Empty;
            }
            RevocationKeyPacket packet = (RevocationKeyPacket)FindSubpacket(12);
            return packet == null ? DefaultBytes.Empty : packet.GetFingerprint();
        }

        public int GetRevocationReasonCode() {
            if (GetVersion() == 3) {
                return 0;
            }
            RevocationReasonPacket packet = (RevocationReasonPacket)FindSubpacket(29);
            return packet == null ? 0 : packet.GetCode();
        }

        /// <summary>
        /// RevocationReasonPacket.IsSubpacket returns the reason text. This method returns an empty
        /// string for version 3 or when subpacket 29 is absent.
        /// </summary>
        public string GetRevocationReason() {
            if (GetVersion() == 3) {
                return "";
            }
            RevocationReasonPacket packet = (RevocationReasonPacket)FindSubpacket(29);
            return packet == null ? "" : packet.IsSubpacket();
        }

        /// <summary>
        /// Appends a preference list to output. It uses the default list for version 3 or when
        /// subpacket 11 is missing, and otherwise the subpacket's stored bytes up to
        /// GetValueLength.
        /// </summary>
        public void CopyPreferredSymmetricAlgorithms(TextBuffer output) {
            if (GetVersion() == 3) {
                output.AppendBytes(PgpUtil.DefaultSymmetricAlgorithms());
                return;
            }
            PreferredSymmetricAlgorithmsPacket packet = (PreferredSymmetricAlgorithmsPacket)FindSubpacket(11);
            if (packet == null) {
                output.AppendBytes(PgpUtil.DefaultSymmetricAlgorithms());
            } else {
                output.AppendBytes(packet.GetValue(), packet.GetValueLength());
            }
        }

        public void CopyPreferredHashAlgorithms(TextBuffer output) {
            if (GetVersion() == 3) {
                output.AppendBytes(PgpUtil.DefaultHashAlgorithms());
                return;
            }
            PreferredHashAlgorithmsPacket packet = (PreferredHashAlgorithmsPacket)FindSubpacket(21);
            if (packet == null) {
                output.AppendBytes(PgpUtil.DefaultHashAlgorithms());
            } else {
                output.AppendBytes(packet.GetValue(), packet.GetValueLength());
            }
        }

        /// <summary>
        /// Hides the base CopyKeyId, which OnBodyParsed reaches through base.CopyKeyId to read the
        /// version 3 issuer id. This version appends compression preferences from subpacket 22.
        /// When the version is 3 or the subpacket is missing, it appends four bytes of
        /// KeyAlgorithmData.PublicKeyAlgorithms instead.
        /// </summary>
        public new void CopyKeyId(TextBuffer output) {
            if (GetVersion() == 3) {
                output.AppendBytes(KeyAlgorithmData.PublicKeyAlgorithms, 4);
                return;
            }
            PreferredCompressionAlgorithmsPacket packet = (PreferredCompressionAlgorithmsPacket)FindSubpacket(22);
            if (packet == null) {
                output.AppendBytes(KeyAlgorithmData.PublicKeyAlgorithms, 4);
            } else {
                output.AppendBytes(packet.GetValue(), packet.GetValueLength());
            }
        }

        /// <summary>
        /// Only versions 3 and 4 pass. Any other value throws PgpException 108 with the value in
        /// the message.
        /// </summary>
        private void ValidateVersion(int value) {
            if (value != 3 && value != 4) {
                TextBuffer message = new TextBuffer();
                message.SetString("Do not support version ");
                message.AppendNumber(value);
                message.Append("  signature packet");
                throw new PgpException(108, message.GetString());
            }
        }

        /// <summary>
        /// Searches the hashed area first, so a hashed subpacket wins over an unhashed one with the
        /// same tag; returns the first match or null. GetTag is called through a Packet reference
        /// here, so it is the subpacket's own tag, not this class's hidden GetTag.
        /// </summary>
        private Packet FindSubpacket(int tag) {
            HeaderCollection list = GetHashedSubpackets();
            for (int i = 0; i < list.Count; i++) {
                Packet subpacket = (Packet)list[i];
                if (subpacket.GetTag() == tag) {
                    return subpacket;
                }
            }
            list = GetUnhashedSubpackets();
            for (int i = 0; i < list.Count; i++) {
                Packet subpacket = (Packet)list[i];
                if (subpacket.GetTag() == tag) {
                    return subpacket;
                }
            }
            return null;
        }

        /// <summary>
        /// Rejects early and returns false without touching the key when the digest is shorter than
        /// two bytes, the stored left hash is not exactly two bytes, or either of the first two
        /// digest bytes differs. Only then are both MPIs, their lengths and the hash algorithm name
        /// passed to PgpUtil.VerifySignature. Here GetLength, Reset, BeginBuffering, GetTag and
        /// IsNewFormat are this class's accessors for the left hash and the signature MPIs.
        /// </summary>
        private bool VerifyHash(PublicKeyPacket key, byte[] hash, int length) {
            ValidateVersion(GetVersion());
            if (length < 2 || Reset() != 2) {
                return false;
            }
            if (hash[0] != GetLength()[0] || hash[1] != GetLength()[1]) {
                return false;
            }
            object parameters = key.CreatePublicKeyParameters();
            return PgpUtil.VerifySignature(parameters, BeginBuffering(), GetTag(), IsNewFormat(), GetSignedData2Length(), hash, length, PgpUtil.HashAlgorithmName(MarkFilled()));
        }

        /// <summary>
        /// The left hash is stored before signing, so it stays set even if signing then fails. A
        /// CryptographicException from key export or signing becomes PgpException 120. The issuer
        /// key id is set only after a signature has been stored.
        /// </summary>
        private void SignHash(SecretKeyPacket key, string passphrase, byte[] hash, int length) {
            ValidateVersion(GetVersion());
            SetLeftHashBits(hash, 2);
            try {
                object parameters = key.ExportKeyParameters(passphrase);
                int algorithm = GetPublicKeyAlgorithm();
                TextBuffer signature = new TextBuffer();
                PgpUtil.CreateSignature(parameters, hash, length, PgpUtil.HashAlgorithmName(MarkFilled()), signature);
                if (algorithm == 17 || algorithm == 19 || algorithm == 22) {
                    // Splits the signature into two MPIs; for an odd length the second half gets
                    // the extra byte. Example: a 64-byte signature becomes bytes 0 to 31 in
                    // signedData1 and bytes 32 to 63 in signedData2.
                    int half = signature.GetLength() / 2;
                    signedData1.SetBytes(signature.ToArray(), half);
                    signedData2.SetBytes(signature.GetBytesFrom(half), signature.GetLength() - half);
                } else {
                    signedData1.SetBytes(signature.ToArray(), signature.GetLength());
                    signedData2.Clear();
                }
            } catch (CryptographicException ex) {
                throw new PgpException(ex, 120, PgpUtil.GetErrorMessage(120));
            }
            TextBuffer keyId = new TextBuffer();
            key.WriteKeyId(keyId);
            SetIssuerKeyId(keyId.ToArray(), keyId.GetLength());
        }

        /// <summary>
        /// Finishes a hash that already holds the signed data and copies the digest into result. A
        /// null hash throws PgpException 508, and cryptographic failures are wrapped in
        /// PgpException.
        /// </summary>
        private void ComputeDataHash(CfbCipher hash, ByteBuffer2 result) {
            if (hash == null) {
                throw new PgpException(508, "hash is null.");
            }
            ValidateVersion(GetVersion());
            byte[] trailer = new byte[2];
            try {
                TextBuffer suffix = new TextBuffer();
                // Version 4 hashes the body prefix through the hashed subpackets, then octets 4
                // and 255, and finishes with the prefix length as four bytes. Example: version,
                // type and both algorithm octets (4 bytes) plus a 2-byte area count plus 18 bytes
                // of subpackets give 24, so the suffix is 0, 0, 0, 24.
                if (GetVersion() == 4) {
                    trailer[0] = 4;
                    trailer[1] = 255;
                    PgpUtil.UpdateHash(hash, GetBody(), 0, GetHashedSubpacketLength());
                    PgpUtil.UpdateHash(hash, trailer, 2);
                    Packet.WriteOctets(suffix, GetHashedSubpacketLength(), 4);
                } else if (GetVersion() == 3) {
                    // Version 3 finishes with the signature type octet followed by the creation
                    // timestamp.
                    Packet.WriteOctets(suffix, GetSignatureType(), 1);
                    Packet.WriteTimestamp(suffix, GetCreationTime());
                }
                PgpUtil.FinishHash(hash, suffix.ToArray(), suffix.GetLength());
                PgpUtil.GetHashResult(hash, result);
            } catch (CryptographicException ex) {
                throw new PgpException(ex);
            }
        }

        /// <summary>
        /// Creates its own hash for the signature's hash algorithm. It feeds key and packet
        /// material chosen by the packet's tag, then the same trailer ComputeDataHash uses.
        /// </summary>
        private void ComputePacketHash(PublicKeyPacket key, Packet packet, ByteBuffer2 result) {
            ValidateVersion(GetVersion());
            TextBuffer buffer = new TextBuffer();
            try {
                // CheckSignatureType compares only the first count entries, so the unused zero
                // slots never match. This matters because type 0 is itself allowed for tag 11.
                int[] allowedTypes = new int[5];
                byte[] header = new byte[2];
                CfbCipher hash = PgpUtil.CreateHash(MarkFilled());
                // packet is typed Packet, so GetTag here returns its packet tag, not this class's
                // hidden GetTag. Every tag except 11 starts with the key body behind octet 153 and
                // a two-byte length.
                if (packet.GetTag() != 11) {
                    header[0] = 153;
                    PgpUtil.UpdateHash(hash, header, 1);
                    buffer.Clear();
                    Packet.WriteOctets(buffer, key.GetKeyBodyLength(), 2);
                    PgpUtil.UpdateHash(hash, buffer.ToArray(), buffer.GetLength());
                    PgpUtil.UpdateHash(hash, key.GetBody(), key.GetKeyBodyLength());
                }
                // Tag 13 requires signature type 16 to 19. Version 4 hashes octet 180 and a
                // four-byte length before the packet body; version 3 hashes the body alone.
                if (packet.GetTag() == 13) {
                    allowedTypes[0] = 16;
                    allowedTypes[1] = 17;
                    allowedTypes[2] = 18;
                    allowedTypes[3] = 19;
                    header[0] = 180;
                    CheckSignatureType(allowedTypes, 4);
                    if (GetVersion() == 4) {
                        PgpUtil.UpdateHash(hash, header, 1);
                        buffer.Clear();
                        Packet.WriteOctets(buffer, packet.GetLength(), 4);
                        PgpUtil.UpdateHash(hash, buffer.ToArray(), buffer.GetLength());
                    }
                    PgpUtil.UpdateHash(hash, packet.GetBody(), packet.GetLength());
                } else if (packet.GetTag() == 6 || packet.GetTag() == 14 || packet.GetTag() == 5 || packet.GetTag() == 7) {
                    allowedTypes[0] = 24;
                    allowedTypes[1] = 25;
                    allowedTypes[2] = 40;
                    allowedTypes[3] = 32;
                    allowedTypes[4] = 31;
                    CheckSignatureType(allowedTypes, 5);
                    if (GetSignatureType() == 24 || GetSignatureType() == 25 || GetSignatureType() == 40) {
                        header[0] = 153;
                        PublicKeyPacket subkey = (PublicKeyPacket)packet;
                        PgpUtil.UpdateHash(hash, header, 1);
                        buffer.Clear();
                        Packet.WriteOctets(buffer, subkey.GetKeyBodyLength(), 2);
                        PgpUtil.UpdateHash(hash, buffer.ToArray(), buffer.GetLength());
                        PgpUtil.UpdateHash(hash, subkey.GetBody(), subkey.GetKeyBodyLength());
                    }
                } else if (packet.GetTag() == 11) {
                    allowedTypes[0] = 0;
                    allowedTypes[1] = 1;
                    LiteralDataPacket literal = (LiteralDataPacket)packet;
                    CheckSignatureType(allowedTypes, 2);
                    PgpUtil.UpdateHash(hash, literal.GetData(), literal.GetDataLength());
                } else {
                    throw new PgpException(112, "Unsupported signature type.");
                }
                // Same trailer as in ComputeDataHash. buffer is cleared and reused to hold the
                // suffix passed to FinishHash.
                if (GetVersion() == 4) {
                    header[0] = 4;
                    header[1] = 255;
                    PgpUtil.UpdateHash(hash, GetBody(), GetHashedSubpacketLength());
                    PgpUtil.UpdateHash(hash, header, 2);
                    buffer.Clear();
                    Packet.WriteOctets(buffer, GetHashedSubpacketLength(), 4);
                } else if (GetVersion() == 3) {
                    buffer.Clear();
                    Packet.WriteOctets(buffer, GetSignatureType(), 1);
                    Packet.WriteTimestamp(buffer, GetCreationTime());
                }
                PgpUtil.FinishHash(hash, buffer.ToArray(), buffer.GetLength());
                PgpUtil.GetHashResult(hash, result);
            } catch (CryptographicException ex) {
                throw new PgpException(ex);
            }
        }

        /// <summary>
        /// Throws PgpException 111 unless the signature type equals one of the first count entries.
        /// A null array always throws.
        /// </summary>
        private void CheckSignatureType(int[] allowedTypes, int count) {
            if (allowedTypes != null) {
                for (int i = 0; i < count; i++) {
                    if (GetSignatureType() == allowedTypes[i]) {
                        return;
                    }
                }
            }
            throw new PgpException(111, "Unexpected signature type.");
        }

        /// <summary>
        /// Field order depends on the version. Version 3 writes 5, the type, the timestamp and the
        /// key id around the algorithm octets. Version 4 writes both subpacket areas after the
        /// algorithms and records output's length right after the hashed area. Empty signature
        /// buffers are skipped, so an unsigned packet ends with the left hash.
        /// </summary>
        protected internal override void WriteBody(TextBuffer output) {
            ValidateVersion(version);
            Packet.WriteOctets(output, version, 1);
            if (version == 3) {
                Packet.WriteOctets(output, 5, 1);
            }
            Packet.WriteOctets(output, signatureType, 1);
            if (version == 3) {
                Packet.WriteTimestamp(output, creationTime);
                Packet.WriteKeyId(output, issuerKeyId.ToArray(), issuerKeyId.GetLength());
            }
            Packet.WriteOctets(output, publicKeyAlgorithm, 1);
            Packet.WriteOctets(output, hashAlgorithm, 1);
            if (version == 4) {
                WriteSubpackets(output, hashedSubpackets);
                hashedLength = output.GetLength();
                WriteSubpackets(output, unhashedSubpackets);
            }
            output.AppendBytes(leftHash.ToArray(), leftHash.GetLength());
            if (signedData1.GetLength() > 0) {
                Packet.WriteMpiBytes(output, signedData1.ToArray(), signedData1.GetLength());
            }
            if (signedData2.GetLength() > 0) {
                Packet.WriteMpiBytes(output, signedData2.ToArray(), signedData2.GetLength());
            }
        }

        /// <summary>
        /// Reads the fields in the order WriteBody writes them. A version 3 body must hold 5 in the
        /// octet after the version, or PgpException 105 is thrown. Lists and buffers are cleared
        /// before they are refilled, so parsing again replaces their contents. Each of the two MPIs
        /// is read only while data remains.
        /// </summary>
        protected internal override void OnBodyParsed() {
            version = ReadLengthOctets(1);
            ValidateVersion(version);
            if (version == 3 && ReadLengthOctets(1) != 5) {
                throw new PgpException(105, "Unexpected data.");
            }
            signatureType = ReadLengthOctets(1);
            if (version == 3) {
                creationTime = ReadTimestamp();
                issuerKeyId.Clear();
                // base.CopyKeyId here, not this class's CopyKeyId, which copies compression
                // preferences.
                base.CopyKeyId(issuerKeyId);
            }
            publicKeyAlgorithm = ReadLengthOctets(1);
            hashAlgorithm = ReadLengthOctets(1);
            if (version == 4) {
                hashedSubpackets.Clear();
                ReadSubpackets(hashedSubpackets);
                // The offset at this point is just past the hashed area, which matches the value
                // WriteBody records.
                hashedLength = GetOffset();
                unhashedSubpackets.Clear();
                ReadSubpackets(unhashedSubpackets);
            }
            leftHash.Clear();
            CopyBytes(leftHash, 2);
            signedData1.Clear();
            if (HasMoreData()) {
                ReadMpi(signedData1);
            }
            signedData2.Clear();
            if (HasMoreData()) {
                ReadMpi(signedData2);
            }
        }

        /// <summary>
        /// Reads a two-byte area length, then subpackets until that many bytes are used; a zero
        /// length leaves list untouched. Each subpacket length counts its type octet and must fit
        /// in the bytes left in the area, or PgpException 105 is thrown.
        /// </summary>
        private void ReadSubpackets(HeaderCollection list) {
            EnsureAvailable(2);
            int total = ReadLengthOctets(2);
            if (total <= 0) {
                return;
            }
            EnsureAvailable(total);
            int end = Offset + total;
            while (Offset < end) {
                int length = GetBody()[Offset++] & 255;
                // Two-octet form covers lengths 192 to 8383. Example: octets 193 and 10 give ((193
                // - 192) << 8) + 10 + 192 = 458.
                if (length >= 192 && length <= 223) {
                    if (end - Offset < 1) {
                        throw new PgpException(105, "Unexpected data.");
                    }
                    length = ((length - 192) << 8) + (GetBody()[Offset++] & 255) + 192;
                } else if (length == 255) {
                    if (end - Offset < 4) {
                        throw new PgpException(105, "Unexpected data.");
                    }
                    length = PgpUtil.ReadInt(GetBody(), Offset, 4);
                    Offset += 4;
                }
                if (length <= 0 || length > end - Offset) {
                    throw new PgpException(105, "Unexpected data.");
                }
                byte type = GetBody()[Offset++];
                // The low seven bits of the type octet select the subpacket class, and bit 7 is
                // passed on as the critical flag.
                Packet subpacket = CreateSubpacket(type & 127, PgpUtil.IsBitSet(type, 7));
                // The type octet was counted in the length, so the body is one byte shorter.
                length--;
                subpacket.Append(ArrayUtilities.Slice(GetBody(), Offset, length), length);
                Offset += length;
                list.Add(subpacket);
            }
        }

        /// <summary>
        /// Encodes each subpacket as length, type octet and body into a scratch buffer, then writes
        /// the buffer's total as two bytes before the data. A null list gives an empty area with
        /// count 0. Any entry whose IsSubpacket is false throws PgpException 106.
        /// </summary>
        private static void WriteSubpackets(TextBuffer output, HeaderCollection list) {
            TextBuffer data = new TextBuffer();
            TextBuffer body = new TextBuffer();
            for (int i = 0; list != null && i < list.Count; i++) {
                Packet subpacket = (Packet)list[i];
                if (!subpacket.IsSubpacket()) {
                    throw new PgpException(106, PgpUtil.GetErrorMessage(106));
                }
                body.SetBytes(subpacket.GetBody(), subpacket.GetLength());
                // The length includes the type octet. Example: a 457-byte body gives 458,
                // remainder 266, written as 193 and 10, which ReadSubpackets decodes back to 458.
                // 8383 is the largest two-octet value, written as 223 and 255.
                int length = body.GetLength() + 1;
                if (length > 8383) {
                    data.AppendByte(255);
                    PgpUtil.WriteNumber(data, (long)length, 4);
                } else if (length >= 192) {
                    int remainder = length - 192;
                    data.AppendByte((byte)((remainder >> 8) + 192));
                    data.AppendByte((byte)(remainder & 255));
                } else {
                    data.AppendByte((byte)(length & 255));
                }
                byte type = (byte)(subpacket.GetTag() & 255);
                // IsCritical is called through a Packet reference, so this is the base method, not
                // the one TrustSignaturePacket hides.
                if (subpacket.IsCritical()) {
                    type |= 128;
                }
                data.AppendByte(type);
                data.AppendBytes(body.ToArray(), body.GetLength());
            }
            Packet.WriteOctets(output, data.GetLength(), 2);
            output.AppendBytes(data.ToArray(), data.GetLength());
        }

        /// <summary>
        /// Maps a subpacket tag to its class. A tag with no class here, such as 8, becomes a plain
        /// Packet whose tag and critical flag are set through SetHeader.
        /// </summary>
        private static Packet CreateSubpacket(int tag, bool critical) {
            switch (tag) {
            case 2:
                return new SignatureCreationTimePacket();
            case 3:
                return new SignatureExpirationTimePacket();
            case 4:
                return new ExportableCertificationPacket();
            case 5:
                return new TrustSignaturePacket();
            case 6:
                return new RegularExpressionPacket();
            case 7:
                return new RevocablePacket();
            case 9:
                return new KeyExpirationTimePacket();
            case 10:
                return new PlaceholderPacket();
            case 11:
                return new PreferredSymmetricAlgorithmsPacket();
            case 12:
                return new RevocationKeyPacket();
            case 16:
                return new IssuerKeyIdPacket();
            case 20:
                return new NotationDataPacket();
            case 21:
                return new PreferredHashAlgorithmsPacket();
            case 22:
                return new PreferredCompressionAlgorithmsPacket();
            case 23:
                return new KeyServerPreferencesPacket();
            case 24:
                return new PreferredKeyServerPacket();
            case 25:
                return new PrimaryUserIdPacket();
            case 26:
                return new PolicyUriPacket();
            case 27:
                return new KeyFlagsPacket();
            case 28:
                return new SignersUserIdPacket();
            case 29:
                return new RevocationReasonPacket();
            case 30:
                return new FeaturesPacket();
            case 31:
                return new SignatureTargetPacket();
            case 32:
                return new EmbeddedSignaturePacket();
            case 33:
                return new IssuerFingerprintPacket();
            default:
                Packet packet = new Packet();
                packet.SetHeader(tag, critical);
                return packet;
            }
        }

        /// <summary>
        /// Appends a multi-line dump to the Output buffer that base.ToString fills first. Version 4
        /// lists both subpacket areas; version 3 shows the creation time and the issuer id as 8 hex
        /// bytes. Each signature MPI is shown only when it is non-empty.
        /// </summary>
        public override string ToString() {
            base.ToString();
            Output.Append("\r\n\tVersion: ");
            Output.AppendNumber(GetVersion());
            Output.Append("\r\n\tSignature Type: ");
            Output.AppendNumber(GetSignatureType());
            Output.Append(", ");
            Output.Append(PgpUtil.SignatureTypeName(GetSignatureType()));
            Output.Append("\r\n\tPublic-key Algorithm: ");
            Output.Append(PgpUtil.PublicKeyAlgorithmName(GetPublicKeyAlgorithm()));
            Output.Append("\r\n\tHash Algorithm: ");
            Output.Append(PgpUtil.HashAlgorithmName(MarkFilled()));
            if (GetVersion() == 4) {
                Packet.WriteNamedPackets("Hashed Subpacket", GetHashedSubpackets(), Output);
                Packet.WriteNamedPackets("Unhashed Subpacket", GetUnhashedSubpackets(), Output);
            } else if (GetVersion() == 3) {
                Output.Append("\r\n\tCreation Time: ");
                PgpUtil.AppendDate(GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", Output);
                Output.Append("\r\n\tIssuer KeyId: ");
                PgpUtil.AppendHex(GetIssuerKeyId(), 8, Output);
            }
            Output.Append("\r\n\tLeft 16 bits Hash: ");
            PgpUtil.AppendHex(GetLength(), Reset(), Output);
            if (GetTag() > 0) {
                Output.Append("\r\n\tSigned Data1: ");
                PgpUtil.AppendHex(BeginBuffering(), GetTag(), Output);
            }
            if (GetSignedData2Length() > 0) {
                Output.Append("\r\n\tSigned Data2: ");
                PgpUtil.AppendHex(IsNewFormat(), GetSignedData2Length(), Output);
            }
            return Output.GetString();
        }
    }

    /// <summary>
    /// Trust-signature subpacket whose body is two octets, level then amount. ClearState and
    /// IsCritical hide base members and return level and amount; a Packet-typed reference still
    /// reaches the base IsCritical.
    /// </summary>
    internal sealed class TrustSignaturePacket : Packet {
        private int level;
        private int amount;

        public TrustSignaturePacket() {
            SetHeader(5, false);
            level = 0;
            amount = 0;
        }

        public new int ClearState() {
            ParseIfPending();
            return level;
        }

        public new int IsCritical() {
            ParseIfPending();
            return amount;
        }

        protected internal override void WriteBody(TextBuffer output) {
            Packet.WriteOctets(output, level, 1);
            Packet.WriteOctets(output, amount, 1);
        }

        protected internal override void OnBodyParsed() {
            level = ReadLengthOctets(1);
            amount = ReadLengthOctets(1);
        }

        public override string ToString() {
            base.ToString();
            Output.Append("\r\n\t\t\tLevel: ");
            Output.AppendNumber(ClearState());
            Output.Append("\r\n\t\t\tAmount: ");
            Output.AppendNumber(IsCritical());
            return Output.GetString();
        }
    }

    /// <summary>
    /// Revocation-key subpacket: a class octet, an algorithm octet, then a fingerprint read as a
    /// fixed 20 bytes. MarkFilled returns the class.
    /// </summary>
    internal sealed class RevocationKeyPacket : Packet {
        private int signatureClass;
        private int publicKeyAlgorithm;
        private TextBuffer fingerprint = new TextBuffer();

        public RevocationKeyPacket() {
            SetHeader(12, false);
            signatureClass = 0;
            publicKeyAlgorithm = 0;
        }

        public new int MarkFilled() {
            ParseIfPending();
            return signatureClass;
        }

        public int GetPublicKeyAlgorithm() {
            ParseIfPending();
            return publicKeyAlgorithm;
        }

        public byte[] GetFingerprint() {
            ParseIfPending();
            return fingerprint.ToArray();
        }

        public int GetFingerprintLength() {
            ParseIfPending();
            return fingerprint.GetLength();
        }

        protected internal override void WriteBody(TextBuffer output) {
            Packet.WriteOctets(output, signatureClass, 1);
            Packet.WriteOctets(output, publicKeyAlgorithm, 1);
            output.AppendBytes(fingerprint.ToArray(), fingerprint.GetLength());
        }

        protected internal override void OnBodyParsed() {
            signatureClass = ReadLengthOctets(1);
            publicKeyAlgorithm = ReadLengthOctets(1);
            fingerprint.Clear();
            CopyBytes(fingerprint, 20);
        }

        public override string ToString() {
            base.ToString();
            Output.Append("\r\n\t\t\tClass: ");
            Output.AppendNumber(MarkFilled());
            Output.Append("\r\n\t\t\tPublic-key Algorithm: ");
            Output.Append(PgpUtil.PublicKeyAlgorithmName(GetPublicKeyAlgorithm()));
            Output.Append("\r\n\t\t\tFingerprint: ");
            PgpUtil.AppendHex(GetFingerprint(), GetFingerprintLength(), Output);
            return Output.GetString();
        }
    }

    /// <summary>
    /// Notation subpacket: four-byte flags, a two-byte name length and a two-byte value length,
    /// then the name bytes and the value bytes. MarkFilled returns the flags.
    /// </summary>
    internal sealed class NotationDataPacket : Packet {
        private int flags;
        private TextBuffer name = new TextBuffer();
        private TextBuffer value = new TextBuffer();

        public NotationDataPacket() {
            SetHeader(20, false);
            flags = 0;
        }

        public new int MarkFilled() {
            ParseIfPending();
            return flags;
        }

        public string GetName() {
            ParseIfPending();
            return name.GetString();
        }

        public string GetValue() {
            ParseIfPending();
            return value.GetString();
        }

        protected internal override void WriteBody(TextBuffer output) {
            // Both strings are encoded first so their byte counts can be written ahead of them.
            TextBuffer nameBytes = new TextBuffer();
            TextBuffer valueBytes = new TextBuffer();
            Packet.WriteString(nameBytes, name.GetString());
            Packet.WriteString(valueBytes, value.GetString());
            Packet.WriteOctets(output, flags, 4);
            Packet.WriteOctets(output, nameBytes.GetLength(), 2);
            Packet.WriteOctets(output, valueBytes.GetLength(), 2);
            output.AppendBytes(nameBytes.ToArray(), nameBytes.GetLength());
            output.AppendBytes(valueBytes.ToArray(), valueBytes.GetLength());
        }

        protected internal override void OnBodyParsed() {
            flags = ReadLengthOctets(4);
            int nameLength = ReadLengthOctets(2);
            int valueLength = ReadLengthOctets(2);
            name.Clear();
            // Raw copies use the lengths just read, so the name ends where the value begins.
            CopyRawBytes(name, nameLength);
            value.Clear();
            CopyRawBytes(value, valueLength);
        }

        public override string ToString() {
            base.ToString();
            Output.Append("\r\n\t\t\tFlags: ");
            Output.AppendNumber(MarkFilled());
            Output.Append("\r\n\t\t\tName: ");
            Output.Append(GetName());
            Output.Append("\r\n\t\t\tValue: ");
            Output.Append(GetValue());
            return Output.GetString();
        }
    }

    /// <summary>
    /// Revocation-reason subpacket: one code octet, then the reason text written with no length
    /// prefix. IsSubpacket hides the base member and returns that text; GetRevocationReason relies
    /// on it.
    /// </summary>
    internal sealed class RevocationReasonPacket : Packet {
        private int code;
        private TextBuffer reason = new TextBuffer();

        public RevocationReasonPacket() {
            SetHeader(29, false);
            code = 0;
        }

        public int GetCode() {
            ParseIfPending();
            return code;
        }

        public new string IsSubpacket() {
            ParseIfPending();
            return reason.GetString();
        }

        protected internal override void WriteBody(TextBuffer output) {
            Packet.WriteOctets(output, code, 1);
            Packet.WriteString(output, reason.GetString());
        }

        protected internal override void OnBodyParsed() {
            code = ReadLengthOctets(1);
            reason.Clear();
            CopyRawBytes(reason, -1);
        }

        public override string ToString() {
            base.ToString();
            Output.Append("\r\n\t\t\tCode: ");
            Output.AppendNumber(GetCode());
            Output.Append("\r\n\t\t\tReason: ");
            Output.Append(IsSubpacket());
            return Output.GetString();
        }
    }

    /// <summary>
    /// Signature-target subpacket: a public-key algorithm octet, a hash algorithm octet, then the
    /// hash bytes. MarkFilled returns the public-key algorithm.
    /// </summary>
    internal sealed class SignatureTargetPacket : Packet {
        private int publicKeyAlgorithm;
        private int hashAlgorithm;
        private TextBuffer hash = new TextBuffer();

        public SignatureTargetPacket() {
            SetHeader(31, false);
            publicKeyAlgorithm = 0;
            hashAlgorithm = 0;
        }

        public new int MarkFilled() {
            ParseIfPending();
            return publicKeyAlgorithm;
        }

        public int GetHashAlgorithm() {
            ParseIfPending();
            return hashAlgorithm;
        }

        public byte[] GetHash() {
            ParseIfPending();
            return hash.ToArray();
        }

        public int GetHashLength() {
            ParseIfPending();
            return hash.GetLength();
        }

        protected internal override void WriteBody(TextBuffer output) {
            Packet.WriteOctets(output, publicKeyAlgorithm, 1);
            Packet.WriteOctets(output, hashAlgorithm, 1);
            output.AppendBytes(hash.ToArray(), hash.GetLength());
        }

        protected internal override void OnBodyParsed() {
            publicKeyAlgorithm = ReadLengthOctets(1);
            hashAlgorithm = ReadLengthOctets(1);
            hash.Clear();
            CopyBytes(hash, -1);
        }

        public override string ToString() {
            base.ToString();
            Output.Append("\r\n\t\t\tPublic-key Algorithm: ");
            Output.Append(PgpUtil.PublicKeyAlgorithmName(MarkFilled()));
            Output.Append("\r\n\t\t\tHash Algorithm: ");
            Output.Append(PgpUtil.HashAlgorithmName(GetHashAlgorithm()));
            Output.Append("\r\n\t\t\tHash: ");
            PgpUtil.AppendHex(GetHash(), GetHashLength(), Output);
            return Output.GetString();
        }
    }

    /// <summary>
    /// Issuer-fingerprint subpacket: one version octet followed by the fingerprint bytes. It
    /// derives from BlockBase, and its getters read the fields directly, without ParseIfPending.
    /// </summary>
    internal sealed class IssuerFingerprintPacket : BlockBase {
        private int version;
        private TextBuffer fingerprint = new TextBuffer();

        public IssuerFingerprintPacket() {
            Initialize(33, 4, false);
            version = 4;
            Format = 3;
        }

        public byte[] GetFingerprint() {
            return fingerprint.ToArray();
        }

        public int GetFingerprintLength() {
            return fingerprint.GetLength();
        }

        protected internal override void EncodeBody(TextBuffer output) {
            // The version is written as a single character masked to its low byte, then the
            // fingerprint follows.
            output.AppendChar((char)(version & 255));
            output.AppendBytes(fingerprint.ToArray(), fingerprint.GetLength());
        }

        protected internal override void DecodeBody() {
            version = ReadLengthOctets(1);
            fingerprint.Clear();
            CopyBytes(fingerprint, -1);
        }

        public override string ToString() {
            base.ToString();
            Output.Append("\r\n\t\t\tVersion: ");
            Output.AppendNumber(version);
            Output.Append("\r\n\t\t\tIssuer Fingerprint: ");
            PgpUtil.AppendHex(GetFingerprint(), GetFingerprintLength(), Output);
            return Output.GetString();
        }
    }

    /// <summary>
    /// ToString appends a comma and the symmetric algorithm name for each of the first
    /// GetValueLength stored bytes.
    /// </summary>
    internal sealed class PreferredSymmetricAlgorithmsPacket : BlockBase {
        public PreferredSymmetricAlgorithmsPacket() {
            Initialize(11, 4, false);
            Format = 3;
        }

        public override string ToString() {
            base.ToString();
            byte[] algorithms = GetValue();
            for (int i = 0; i < GetValueLength(); i++) {
                Output.Append(", ");
                Output.Append(PgpUtil.SymmetricAlgorithmName(algorithms[i]));
            }
            return Output.GetString();
        }
    }

    /// <summary>
    /// Same as the symmetric list, but each byte is named through HashAlgorithmName.
    /// </summary>
    internal sealed class PreferredHashAlgorithmsPacket : BlockBase {
        public PreferredHashAlgorithmsPacket() {
            Initialize(21, 4, false);
            Format = 3;
        }

        public override string ToString() {
            base.ToString();
            byte[] algorithms = GetValue();
            for (int i = 0; i < GetValueLength(); i++) {
                Output.Append(", ");
                Output.Append(PgpUtil.HashAlgorithmName(algorithms[i]));
            }
            return Output.GetString();
        }
    }

    /// <summary>
    /// Same as the symmetric list, but each byte is named through CompressionAlgorithmName.
    /// </summary>
    internal sealed class PreferredCompressionAlgorithmsPacket : BlockBase {
        public PreferredCompressionAlgorithmsPacket() {
            Initialize(22, 4, false);
            Format = 3;
        }

        public override string ToString() {
            base.ToString();
            byte[] algorithms = GetValue();
            for (int i = 0; i < GetValueLength(); i++) {
                Output.Append(", ");
                Output.Append(PgpUtil.CompressionAlgorithmName(algorithms[i]));
            }
            return Output.GetString();
        }
    }

    /// <summary>
    /// AddDefaultSubpackets sets this through SetTime, and GetCreationTime reads it with GetTime
    /// for version 4.
    /// </summary>
    internal sealed class SignatureCreationTimePacket : BlockBase {
        public SignatureCreationTimePacket() {
            Initialize(2, 2, false);
            Format = 3;
        }
    }

    internal sealed class SignatureExpirationTimePacket : BlockBase {
        public SignatureExpirationTimePacket() {
            Initialize(3, 6, false);
            Format = 3;
        }
    }

    internal sealed class ExportableCertificationPacket : BlockBase {
        public ExportableCertificationPacket() {
            Initialize(4, 5, false);
            Format = 3;
        }
    }

    internal sealed class RegularExpressionPacket : BlockBase {
        public RegularExpressionPacket() {
            Initialize(6, 1, false);
            Format = 3;
        }
    }

    internal sealed class RevocablePacket : BlockBase {
        public RevocablePacket() {
            Initialize(7, 5, false);
            Format = 3;
        }
    }

    /// <summary>
    /// GetKeyExpirationTime reads the value with GetUInt.
    /// </summary>
    internal sealed class KeyExpirationTimePacket : BlockBase {
        public KeyExpirationTimePacket() {
            Initialize(9, 6, false);
            Format = 3;
        }
    }

    internal sealed class PlaceholderPacket : BlockBase {
        public PlaceholderPacket() {
            Initialize(10, 4, false);
            Format = 3;
        }
    }

    internal sealed class EmbeddedSignaturePacket : BlockBase {
        public EmbeddedSignaturePacket() {
            Initialize(32, 4, false);
            Format = 3;
        }
    }

    /// <summary>
    /// Holds the key id passed to SetKeyId; GetIssuerKeyId returns its body.
    /// </summary>
    internal sealed class IssuerKeyIdPacket : BlockBase {
        public IssuerKeyIdPacket() {
            Initialize(16, 3, false);
            Format = 3;
        }
    }

    /// <summary>
    /// AddDefaultSubpackets stores the one-byte value 128 here.
    /// </summary>
    internal sealed class KeyServerPreferencesPacket : BlockBase {
        public KeyServerPreferencesPacket() {
            Initialize(23, 4, false);
            Format = 3;
        }
    }

    internal sealed class PreferredKeyServerPacket : BlockBase {
        public PreferredKeyServerPacket() {
            Initialize(24, 1, false);
            Format = 3;
        }
    }

    internal sealed class PrimaryUserIdPacket : BlockBase {
        public PrimaryUserIdPacket() {
            Initialize(25, 5, false);
            Format = 3;
        }
    }

    internal sealed class PolicyUriPacket : BlockBase {
        public PolicyUriPacket() {
            Initialize(26, 1, false);
            Format = 3;
        }
    }

    /// <summary>
    /// GetKeyFlags reads only the first value byte.
    /// </summary>
    internal sealed class KeyFlagsPacket : BlockBase {
        public KeyFlagsPacket() {
            Initialize(27, 4, false);
            Format = 3;
        }
    }

    internal sealed class SignersUserIdPacket : BlockBase {
        public SignersUserIdPacket() {
            Initialize(28, 1, false);
            Format = 3;
        }
    }

    /// <summary>
    /// AddDefaultSubpackets stores the one-byte value 1 here, and GetFeatures reads the first byte.
    /// </summary>
    internal sealed class FeaturesPacket : BlockBase {
        public FeaturesPacket() {
            Initialize(30, 4, false);
            Format = 3;
        }
    }
}
