/*
 * Four bundle classes tie signature packets to a user id, a subkey, a user attribute or a
 * revocable key. Each one holds a main packet, usually a main SignaturePacket, and most also hold
 * a list of extra SignaturePackets, which collection methods append in order to a caller's
 * ObjectList. Getters fall back to fixed defaults whenever ArmorWriter.q holds for the main
 * signature. Verify methods take the primary KeyPacket and throw EdiException 119 when a check
 * fails. They record the outcome in verificationState, where 2 or 4 makes later calls return at
 * once. Clone methods load fresh SignaturePacket objects for list entries.
 */
using Archiving;
using System;

#pragma warning disable 219

namespace Archiving {
    /// <summary>
    /// Holds a user id, its main signature, and three parallel lists: extra signatures, one trust
    /// byte per signature, and one string per signature. AppendSignature grows all three together,
    /// so index i means the same signature in each list.
    /// </summary>
    internal sealed class PrimaryKeyBundle : ClaimBase, System.ICloneable {
        /// <summary>
        /// Starts at 1. VerifyCertification sets 2 or 4, and CertifyUserIdentity sets 2 when it
        /// builds a new signature. MergeKeyPacket may set it to the caller's state.
        /// </summary>
        private int verificationState;
        private UserIdPacket userId = new UserIdPacket();
        private SignaturePacket signature = new SignaturePacket();
        private ObjectList signatures = new ObjectList();
        private TextBuffer trustBytes = new TextBuffer();
        private StringList userIds = new StringList();
        /// <summary>
        /// Scratch buffer reused by GetSignatureArmor. Each call clears it first, so only the
        /// returned string is meaningful.
        /// </summary>
        private TextBuffer keyIdBuffer = new TextBuffer();

        public PrimaryKeyBundle() {
            verificationState = 1;
            signature.n();
        }

        /// <summary>
        /// Loading a new user id resets verificationState to 1, so the next VerifyCertification
        /// checks it again.
        /// </summary>
        public void SetPrimaryKey(UserIdPacket packet) {
            userId.n(packet.A(), packet.b());
            verificationState = 1;
        }

        public UserIdPacket GetPrimaryKey() {
            return userId;
        }

        public string GetFingerprint() {
            return userId.GetTimeValue();
        }

        public uint GetKeyId() {
            // Returns the main signature's KeyExpirationTime, or 0 when ArmorWriter.q holds for
            // it.
            return (uint)(!ArmorWriter.q(signature) ? signature.KeyExpirationTime() : 0);
        }

        /// <summary>
        /// Copies the main signature's preferred symmetric algorithms into the buffer. When
        /// ArmorWriter.q holds, it writes the PgpHelpers session key header bytes instead.
        /// </summary>
        public void ExportKeyBody(TextBuffer buffer) {
            if (!ArmorWriter.q(signature)) {
                signature.CopyPreferredSymmetricAlgorithms(buffer);
            } else {
                buffer.dRC(PgpHelpers.GetSessionKeyHeader());
            }
        }

        public void ExportKeyHeader(TextBuffer buffer) {
            if (!ArmorWriter.q(signature)) {
                signature.CopyPreferredHashAlgorithms(buffer);
            } else {
                buffer.dRC(PgpHelpers.GetSaltHeader());
            }
        }

        /// <summary>
        /// When ArmorWriter.q holds, it appends 4 bytes of ByteConstants2.K in place of the
        /// signature's compression preferences.
        /// </summary>
        public void WriteKeyFlags(TextBuffer buffer) {
            if (!ArmorWriter.q(signature)) {
                signature.CopyPreferredCompressionAlgorithms(buffer);
            } else {
                buffer.w(ByteConstants2.K, 4);
            }
        }

        /// <summary>
        /// Returns the main signature's KeyFlags value, or 0 by default.
        /// </summary>
        public int GetKeyAlgorithm() {
            return !ArmorWriter.q(signature) ? signature.KeyFlags() : 0;
        }

        /// <summary>
        /// Returns the main signature's Features value, or 0 by default.
        /// </summary>
        public int GetKeyLength() {
            return !ArmorWriter.q(signature) ? signature.Features() : 0;
        }

        public bool IsKeyEnabled() {
            return !ArmorWriter.q(signature) && signature.HasKeyFlags();
        }

        /// <summary>
        /// Keeps the newest signature in the main slot. If the current main signature is newer than
        /// the incoming one, the incoming one is appended as an extra signature. Otherwise it
        /// overwrites the main slot, and its state becomes verificationState. For example, current
        /// creation time 200 and incoming 150 append; equal times such as 100 and 100 replace,
        /// because IsNewerThan uses a strict comparison.
        /// </summary>
        public void MergeKeyPacket(SignaturePacket packet, int state) {
            if (!ArmorWriter.q(signature) && IsNewerThan(packet)) {
                AppendSignature(packet, state);
            } else {
                verificationState = state;
                signature.n(packet.A(), packet.b());
            }
        }

        /// <summary>
        /// A fresh SignaturePacket is loaded from the caller's packet, so later changes to the
        /// caller's object are not stored here. The trust value keeps only its low byte, so 300 is
        /// stored as 44. An empty string keeps the userIds list the same length as the signature
        /// list.
        /// </summary>
        public void AppendSignature(SignaturePacket packet, int trust) {
            SignaturePacket copy = new SignaturePacket();
            copy.n(packet.A(), packet.b());
            signatures.Add(copy);
            trustBytes.dTm((byte)(trust & 255));
            userIds.dCR("");
        }

        public bool IsNewerThanBundle(PrimaryKeyBundle other) {
            return IsNewerThan(other.signature);
        }

        /// <summary>
        /// Returns false when ArmorWriter.q holds for this bundle's signature. Otherwise it returns
        /// true when q holds for the other packet, and otherwise compares creation times strictly.
        /// </summary>
        public bool IsNewerThan(SignaturePacket packet) {
            return ArmorWriter.q(signature) ? false : (ArmorWriter.q(packet) ? true : signature.CreationTime() > packet.CreationTime());
        }

        /// <summary>
        /// The main signature goes first, and only when ArmorWriter.q does not hold. The extra
        /// signatures follow in insertion order.
        /// </summary>
        public void CollectPackets(ObjectList packets) {
            if (!ArmorWriter.q(signature)) {
                packets.Add(signature);
            }
            int i = 0;
            for (; i < signatures.Count; i++) {
                packets.Add(signatures[i]);
            }
        }

        /// <summary>
        /// When ArmorWriter.q holds for the main signature, it first gets type 19, its subpackets,
        /// key flags 15 and the first salt-header byte as hash algorithm. State 2 is then set, so
        /// VerifyCertification skips this self-made signature. In both cases the expiration is set
        /// before signing, so the signature covers it.
        /// </summary>
        public void CertifyUserIdentity(ISigningKey key, string passphrase, uint expiration) {
            if (ArmorWriter.q(signature)) {
                signature.SetSignatureType(19);
                signature.InitializeSubpackets(19);
                signature.SetKeyFlags(15);
                signature.SetHashAlgorithm(PgpHelpers.GetSaltHeader()[0]);
                verificationState = 2;
            }
            signature.SetKeyExpirationTime(expiration);
            signature.SignUserId(key, passphrase, userId);
        }

        /// <summary>
        /// True whenever the main signature does not satisfy ArmorWriter.q. This is the same test
        /// that picks real values over defaults in the getters.
        /// </summary>
        public bool IsPublicOnly() {
            return !ArmorWriter.q(signature);
        }

        public long GetCreationTime() {
            // Falls back to the current time from PgpHelpers, so the result changes between calls
            // while the default applies.
            return !ArmorWriter.q(signature) ? signature.CreationTime() : PgpHelpers.GetCurrentUnixTime();
        }

        /// <summary>
        /// Returns the signature's PublicKeyAlgorithm, or 1 by default.
        /// </summary>
        public int GetVersion() {
            return !ArmorWriter.q(signature) ? signature.PublicKeyAlgorithm() : 1;
        }

        /// <summary>
        /// Returns the signature's HashAlgorithm, or 2 by default.
        /// </summary>
        public int GetKeyUsage() {
            return !ArmorWriter.q(signature) ? signature.HashAlgorithm() : 2;
        }

        public int GetSignatureCount() {
            return signatures.Count;
        }

        /// <summary>
        /// Indexes only the extra signatures, not the main one. An index outside 0 to Count-1
        /// throws EdiException 508.
        /// </summary>
        public SignaturePacket GetSignatureAt(int index) {
            if (index < 0 || index >= signatures.Count) {
                throw new EdiException(508, "Invalid index.");
            }
            return (SignaturePacket)signatures[index];
        }

        /// <summary>
        /// Checked against trustBytes.j() rather than the signature count. AppendSignature keeps
        /// the two counts equal.
        /// </summary>
        public int GetTrustByte(int index) {
            if (index < 0 || index >= trustBytes.j()) {
                throw new EdiException(508, "Invalid index.");
            }
            return trustBytes.P()[index];
        }

        public void SetTrustByte(int index, int value) {
            if (index < 0 || index >= trustBytes.j()) {
                throw new EdiException(508, "Invalid index.");
            }
            // Only the low byte of the value is stored, so 256 becomes 0.
            trustBytes.y(index, (byte)(value & 255));
        }

        /// <summary>
        /// Encodes the first 8 bytes of the chosen extra signature's IssuerKeyId into the reused
        /// keyIdBuffer. An invalid index throws before the buffer is filled.
        /// </summary>
        public string GetSignatureArmor(int index) {
            keyIdBuffer.D();
            SignaturePacket packet = GetSignatureAt(index);
            PgpHelpers.AppendEncodedBytes(packet.IssuerKeyId(), 8, keyIdBuffer);
            return keyIdBuffer.y();
        }

        public string GetUserIdAt(int index) {
            if (index < 0 || index >= userIds.r()) {
                throw new EdiException(508, "Invalid index.");
            }
            return userIds.dCh(index);
        }

        public void SetUserIdAt(int index, string value) {
            if (index < 0 || index >= userIds.r()) {
                throw new EdiException(508, "Invalid index.");
            }
            userIds.e(index, value);
        }

        public long GetSignatureCreationTime(int index) {
            SignaturePacket packet = GetSignatureAt(index);
            return packet.CreationTime();
        }

        public int GetSignatureType(int index) {
            SignaturePacket packet = GetSignatureAt(index);
            return packet.SignatureType();
        }

        public int GetSignatureVersion(int index) {
            SignaturePacket packet = GetSignatureAt(index);
            // Returns the signature's PublicKeyAlgorithm value.
            return packet.PublicKeyAlgorithm();
        }

        public int GetSignatureAlgorithm(int index) {
            SignaturePacket packet = GetSignatureAt(index);
            // Returns the signature's HashAlgorithm value.
            return packet.HashAlgorithm();
        }

        /// <summary>
        /// Does nothing once the state is 2 or 4. When ArmorWriter.q holds, state 4 is recorded
        /// without any check. Otherwise the main signature must verify over the primary key and
        /// user id, or EdiException 119 is thrown and the state stays unchanged, so a later call
        /// tries again. Extra signatures are not checked here.
        /// </summary>
        public void VerifyCertification(KeyPacket primaryKey) {
            if (verificationState != 2 && verificationState != 4) {
                if (ArmorWriter.q(signature)) {
                    verificationState = 4;
                } else {
                    if (!signature.VerifyPacketData(primaryKey, userId)) {
                        throw new EdiException(119, "UserId signature is not valid.");
                    }
                    verificationState = 2;
                }
            }
        }

        /// <summary>
        /// SetPrimaryKey and MergeKeyPacket place the user id, main signature and state on the
        /// fresh copy. The extra signatures become new packets, while the trust bytes, user id
        /// strings and scratch buffer are copied over.
        /// </summary>
        public override object Clone() {
            PrimaryKeyBundle copy = new PrimaryKeyBundle();
            copy.SetPrimaryKey(userId);
            copy.MergeKeyPacket(signature, verificationState);
            int i = 0;
            for (; i < signatures.Count; i++) {
                SignaturePacket packet = new SignaturePacket();
                SignaturePacket source = (SignaturePacket)signatures[i];
                packet.n(source.A(), source.b());
                copy.signatures.Add(packet);
            }
            copy.trustBytes.H(trustBytes.P(), trustBytes.j());
            i = 0;
            for (; i < userIds.r(); i++) {
                copy.userIds.j(userIds.dCh(i), userIds.dCS(i));
            }
            copy.keyIdBuffer.H(keyIdBuffer.P(), keyIdBuffer.j());
            object result = copy;
            return result;
        }
    }

    /// <summary>
    /// Holds a subkey packet, its main binding signature and further signatures. The key packet
    /// stays null until InitializeSecretKey, SetPacket, InitializeFrom or CopyTo supplies one, and
    /// most members dereference it without checking.
    /// </summary>
    internal sealed class SubkeyBundle : ClaimBase, System.ICloneable {
        private KeyPacket keyPacket;
        private int verificationState;
        private SignaturePacket bindingSignature = new SignaturePacket();
        private ObjectList signatures = new ObjectList();
        private TextBuffer armorBuffer = new TextBuffer();
        private TextBuffer bodyBuffer = new TextBuffer();

        public SubkeyBundle() {
            verificationState = 1;
            bindingSignature.n();
            keyPacket = null;
        }

        /// <summary>
        /// Builds a SecretKeyPacket from the given parts. The time is cast from uint to int before
        /// it is stored with n.
        /// </summary>
        public void InitializeSecretKey(int algorithm, object keyData, byte flags, int size, uint time, string value) {
            keyPacket = new SecretKeyPacket();
            SecretKeyPacket secretKey = (SecretKeyPacket)keyPacket;
            secretKey.X(algorithm);
            secretKey.dQC(keyData);
            secretKey.H(flags);
            secretKey.O(size);
            ((KeyPacket)secretKey).n((int)time);
            secretKey.c(value);
        }

        /// <summary>
        /// A packet whose M() is 7 is copied into a new SecretKeyPacket, and any other into a
        /// PublicKeyPacket. diT takes the data from the caller's packet, and the caller's object
        /// itself is not stored.
        /// </summary>
        public void SetPacket(KeyPacket packet) {
            if (packet.M() == 7) {
                keyPacket = new SecretKeyPacket();
            } else {
                keyPacket = new PublicKeyPacket();
            }
            keyPacket.diT(packet);
        }

        public KeyPacket GetPacket() {
            return keyPacket;
        }

        public void SetBindingSignature(SignaturePacket packet) {
            bindingSignature.n(packet.A(), packet.b());
        }

        public bool HasBindingFlag() {
            return bindingSignature.HasKeyFlags();
        }

        public int GetBindingAlgorithm() {
            return bindingSignature.KeyFlags();
        }

        public bool IsSecretKey() {
            return keyPacket.M() == 7;
        }

        /// <summary>
        /// Stores the caller's packet object itself, unlike SetBindingSignature, which loads the
        /// data into the existing field.
        /// </summary>
        public void AddBindingSignature(SignaturePacket packet) {
            signatures.Add(packet);
        }

        /// <summary>
        /// Output order is the binding signature, when ArmorWriter.q does not hold for it, then the
        /// extra signatures in insertion order.
        /// </summary>
        public void CollectSignatures(ObjectList packets) {
            if (!ArmorWriter.q(bindingSignature)) {
                packets.Add(bindingSignature);
            }
            int i = 0;
            for (; i < signatures.Count; i++) {
                packets.Add(signatures[i]);
            }
        }

        /// <summary>
        /// Signs over the subkey packet from GetPacket. The expiration is set first so that the
        /// signature includes it.
        /// </summary>
        public void CertifySubkey(ISigningKey key, string passphrase, uint expiration) {
            bindingSignature.SetKeyExpirationTime(expiration);
            bindingSignature.SignUserId(key, passphrase, GetPacket());
        }

        /// <summary>
        /// Serialises the key packet with U into a temporary buffer, then encodes all of its bytes
        /// into armorBuffer. GetSubkeyBodyArmor does the same with t.
        /// </summary>
        public string GetSubkeyArmor() {
            armorBuffer.D();
            TextBuffer buffer = new TextBuffer();
            keyPacket.U(buffer);
            PgpHelpers.AppendEncodedBytes(buffer.P(), buffer.j(), armorBuffer);
            return armorBuffer.y();
        }

        public void WritePacket(TextBuffer buffer) {
            keyPacket.t(buffer);
        }

        public void WriteProtected(string passphrase, TextBuffer buffer) {
            keyPacket.xu(passphrase, buffer);
        }

        /// <summary>
        /// Only tag 7 packets accept a passphrase. Any other tag throws EdiException 128, using the
        /// PgpHelpers text for that code.
        /// </summary>
        public void SetPassphrase(string passphrase) {
            if (keyPacket.M() != 7) {
                throw new EdiException(128, PgpHelpers.GetErrorText(128));
            }
            SecretKeyPacket secretKey = (SecretKeyPacket)keyPacket;
            secretKey.H(passphrase);
        }

        public void WriteSecretMaterial(TextBuffer buffer) {
            keyPacket.K(buffer);
        }

        public string GetSubkeyBodyArmor() {
            bodyBuffer.D();
            TextBuffer buffer = new TextBuffer();
            keyPacket.t(buffer);
            PgpHelpers.AppendEncodedBytes(buffer.P(), buffer.j(), bodyBuffer);
            return bodyBuffer.y();
        }

        public string GetPacketName() {
            return PgpHelpers.GetCurveName(keyPacket.dTa());
        }

        public int GetPacketType() {
            return keyPacket.dTk();
        }

        public int GetPacketFormat() {
            return keyPacket.dTR();
        }

        public long GetPacketExpiry() {
            return keyPacket.dTg();
        }

        public uint GetKeyLifetime() {
            return bindingSignature.KeyExpirationTime();
        }

        /// <summary>
        /// The primary key's U output is compared with each signature's 8-byte IssuerKeyId. Every
        /// matching signature must verify over the primary key and subkey packet, and any failure
        /// throws EdiException 119. State 2 is set only after all checks pass, and a thrown check
        /// leaves the state as it was.
        /// </summary>
        public void VerifySubkeyBinding(KeyPacket primaryKey) {
            if (verificationState != 2 && verificationState != 4) {
                if (ArmorWriter.q(bindingSignature)) {
                    verificationState = 4;
                } else {
                    TextBuffer keyId = new TextBuffer();
                    primaryKey.U(keyId);
                    // Only signatures whose 8-byte issuer id matches the primary key are checked.
                    // When none matches, the binding signature itself must verify.
                    bool matched = keyId.D(bindingSignature.IssuerKeyId(), 8);
                    if (matched) {
                        if (!bindingSignature.VerifyPacketData(primaryKey, keyPacket)) {
                            throw new EdiException(119, "Subkey signature is not valid.");
                        }
                    }
                    int i = 0;
                    for (; i < signatures.Count; i++) {
                        SignaturePacket packet = (SignaturePacket)signatures[i];

                        if (keyId.D(packet.IssuerKeyId(), 8)) {
                            matched = true;
                            if (!packet.VerifyPacketData(primaryKey, keyPacket)) {
                                throw new EdiException(119, "Subkey signature is not valid.");
                            }
                        }
                    }
                    if (!matched && !bindingSignature.VerifyPacketData(primaryKey, keyPacket)) {
                        throw new EdiException(119, "Subkey signature is not valid.");
                    }
                    verificationState = 2;
                }
            }
        }

        public bool HasEmbeddedSignature() {
            int i = 0;
            for (; i < signatures.Count; i++) {
                SignaturePacket packet = (SignaturePacket)signatures[i];

                if (packet.SignatureType() == 40) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the binding lifetime, multiplied by 1000, to the key packet's dTg value and
        /// compares the sum with the current time. A lifetime of 0 means the key never expires. For
        /// example, dTg 5,000,000 and lifetime 60 give 5,060,000, so a current time of 5,060,001
        /// counts as expired.
        /// </summary>
        public bool IsExpired() {
            long created = GetPacketExpiry();
            long lifetime = GetKeyLifetime();
            return lifetime > 0 && PgpHelpers.GetCurrentUnixTime() > created + lifetime * 1000L;
        }

        /// <summary>
        /// Clears the target's list, then adds this bundle's signature objects to it without
        /// creating new packets, so both bundles refer to the same objects.
        /// </summary>
        public void CopySignaturesTo(SubkeyBundle target) {
            ObjectList targetSignatures = target.signatures;
            ObjectList sourceSignatures = signatures;
            targetSignatures.Clear();
            int i = 0;
            for (; i < sourceSignatures.Count; i++) {
                targetSignatures.Add(sourceSignatures[i]);
            }
        }

        /// <summary>
        /// Always builds a SecretKeyPacket from the source key with w and then applies the
        /// passphrase with G. When the source key is null, this bundle's key is left unchanged. The
        /// copied signatures are appended to any this bundle already holds.
        /// </summary>
        public void InitializeFrom(SubkeyBundle source,
            string passphrase) {
            verificationState = source.verificationState;
            if (source.keyPacket != null) {
                keyPacket = new SecretKeyPacket();
                SecretKeyPacket secretKey = (SecretKeyPacket)keyPacket;
                secretKey.w(source.keyPacket);
                secretKey.G(passphrase);
            }
            SetBindingSignature(source.bindingSignature);
            int i = 0;
            for (; i < source.signatures.Count; i++) {
                SignaturePacket copy = new SignaturePacket();
                SignaturePacket packet = (SignaturePacket)source.signatures[i];

                copy.n(packet.A(), packet.b());
                signatures.Add(copy);
            }
        }

        public override object Clone() {
            SubkeyBundle copy = new SubkeyBundle();
            CopyTo(copy, false);
            object result = copy;
            return result;
        }

        /// <summary>
        /// With publicOnly set, a tag 7 key is reduced to a PublicKeyPacket via w. Without it, the
        /// secret packet is copied whole. A null source key leaves the target's key untouched. The
        /// binding signature and extra signatures are loaded into new packets, so the two bundles
        /// share no signature objects.
        /// </summary>
        public void CopyTo(SubkeyBundle target, bool publicOnly) {
            target.verificationState = verificationState;
            if (keyPacket != null) {
                int tag = keyPacket.M();
                if (tag == 7) {
                    if (publicOnly) {
                        target.keyPacket = new PublicKeyPacket();
                        target.keyPacket.w(keyPacket);
                    } else {
                        target.keyPacket = new SecretKeyPacket();
                        target.keyPacket.diT((SecretKeyPacket)keyPacket);
                    }
                } else {
                    target.keyPacket = new PublicKeyPacket();
                    target.keyPacket.diT(keyPacket);
                }
            }
            target.SetBindingSignature(bindingSignature);
            int i = 0;
            for (; i < signatures.Count; i++) {
                SignaturePacket copy = new SignaturePacket();
                SignaturePacket packet = (SignaturePacket)signatures[i];

                copy.n(packet.A(), packet.b());
                target.signatures.Add(copy);
            }
        }
    }

    /// <summary>
    /// Pairs one attribute packet with the signatures made over it. Unlike the other bundles, it
    /// has no main signature and no verification.
    /// </summary>
    internal sealed class UserAttributeBundle : ClaimBase, System.ICloneable {
        private AttributePacket attribute = new AttributePacket();
        private ObjectList signatures = new ObjectList();

        public UserAttributeBundle() {
            attribute.n();
        }

        internal void SetAttributePacket(AttributePacket packet) {
            attribute.n(packet.A(), packet.b());
        }

        public AttributePacket GetAttributePacket() {
            return attribute;
        }

        /// <summary>
        /// Stores the caller's object itself, while Clone creates new packets.
        /// </summary>
        public void AddSignature(SignaturePacket packet) {
            signatures.Add(packet);
        }

        public void CollectSignatures(ObjectList packets) {
            int i = 0;
            for (; i < signatures.Count; i++) {
                Packet packet = (Packet)signatures[i];

                packets.Add(packet);
            }
        }

        public override object Clone() {
            UserAttributeBundle copy = new UserAttributeBundle();
            copy.SetAttributePacket(attribute);
            int i = 0;
            for (; i < signatures.Count; i++) {
                SignaturePacket packet = new SignaturePacket();
                SignaturePacket source = (SignaturePacket)signatures[i];

                packet.n(source.A(), source.b());
                copy.signatures.Add(packet);
            }
            object result = copy;
            return result;
        }
    }

    /// <summary>
    /// Pairs a key packet with one signature. verificationState here can also be 0, meaning the
    /// signature's issuer did not match the primary key.
    /// </summary>
    internal sealed class RevocableKeyBundle : ClaimBase, System.ICloneable {
        private int verificationState;
        private KeyPacket keyPacket = new KeyPacket();
        private SignaturePacket signature = new SignaturePacket();
        private TextBuffer revocationKeyBuffer = new TextBuffer();
        private TextBuffer issuerBuffer = new TextBuffer();

        public RevocableKeyBundle() {
            verificationState = 1;
            signature.n();
            keyPacket.n();
        }

        /// <summary>
        /// A null key leaves the current key packet as it is, but the signature is always replaced.
        /// The state is reset to 1, which forces a new VerifyRevocation.
        /// </summary>
        internal void SetPackets(KeyPacket key, SignaturePacket packet) {
            if (key != null) {
                keyPacket.n(key.A(), key.b());
            }
            signature.n(packet.A(), packet.b());
            verificationState = 1;
        }

        public bool IsRevocation() {
            // Compares the signature type with 32.
            bool result = signature.SignatureType() == 32;
            return result;
        }

        public SignaturePacket GetSignaturePacket() {
            SignaturePacket result = signature;
            return result;
        }

        public KeyPacket GetKeyPacket() {
            KeyPacket result = keyPacket;
            return result;
        }

        public long GetCreationTime() {
            long result = !ArmorWriter.q(signature) ? signature.CreationTime() : PgpHelpers.GetCurrentUnixTime();
            return result;
        }

        public int GetVersion() {
            int result = !ArmorWriter.q(signature) ? signature.PublicKeyAlgorithm() : 1;
            return result;
        }

        public int GetAlgorithm() {
            int result = !ArmorWriter.q(signature) ? signature.HashAlgorithm() : 2;
            return result;
        }

        public int GetTagType() {
            // Returns the signature type, or 31 when ArmorWriter.q holds for the signature.
            int result = !ArmorWriter.q(signature) ? signature.SignatureType() : 31;
            return result;
        }

        /// <summary>
        /// Writes RevocationKeyFingerprint into a temporary buffer with dRp, then encodes all of
        /// that buffer into revocationKeyBuffer. The buffer is cleared on every call.
        /// </summary>
        public string GetSignatureText() {
            revocationKeyBuffer.D();
            TextBuffer buffer = new TextBuffer();
            buffer.dRp(signature.RevocationKeyFingerprint());
            PgpHelpers.AppendEncodedBytes(buffer.P(), buffer.j(), revocationKeyBuffer);
            string result = revocationKeyBuffer.y();
            return result;
        }

        public int GetRevocationState() {
            int result = verificationState;
            return result;
        }

        public void SetRevocationState(int state) {
            verificationState = state;
        }

        /// <summary>
        /// Writes the first 8 bytes of the signature's IssuerKeyId, the same bytes VerifyRevocation
        /// compares with the primary key.
        /// </summary>
        public void WriteFingerprint(TextBuffer buffer) {
            buffer.w(signature.IssuerKeyId(), 8);
        }

        public string GetFingerprintText() {
            issuerBuffer.D();
            PgpHelpers.AppendEncodedBytes(signature.IssuerKeyId(), 8, issuerBuffer);
            string result = issuerBuffer.y();
            return result;
        }

        public int GetSignatureLength() {
            // Returns the signature's RevocationReasonCode.
            int result = signature.RevocationReasonCode();
            return result;
        }

        public void WriteSignatureData(TextBuffer buffer) {
            buffer.dRu(signature.RevocationReason());
        }

        public void WriteProtectedData(string passphrase, TextBuffer buffer) {
            keyPacket.xu(passphrase, buffer);
        }

        public void WriteKeyMaterial(TextBuffer buffer) {
            keyPacket.K(buffer);
        }

        /// <summary>
        /// The key is cast to ISigningKey only when its tag is 5 or 7. For any other tag the
        /// passphrase is ignored without error.
        /// </summary>
        public void SetPassphrase(string passphrase) {
            if (keyPacket.M() == 5 || keyPacket.M() == 7) {
                ISigningKey key = (ISigningKey)keyPacket;
                key.H(passphrase);
            }
        }

        public bool IsExpiredAt(long time) {
            // True when the signature was created after the given time. For example, creation 500
            // and time 400 give true, while equal values give false.
            bool result = signature.CreationTime() > time;
            return result;
        }

        /// <summary>
        /// When the issuer id does not match the primary key, state 0 is recorded without a check.
        /// Because 0 is neither 2 nor 4, the next call checks again. A match requires a valid
        /// signature over the primary key and this key packet, otherwise EdiException 119 is
        /// thrown.
        /// </summary>
        public void VerifyRevocation(KeyPacket primaryKey) {
            if (this.verificationState != 2 && verificationState != 4) {
                if (ArmorWriter.q(signature)) {
                    verificationState = 4;
                } else {
                    TextBuffer keyId = new TextBuffer();
                    primaryKey.U(keyId);
                    if (keyId.D(signature.IssuerKeyId(), 8)) {
                        if (!signature.VerifyPacketData(primaryKey, keyPacket)) {
                            throw new EdiException(119, "Revocation signature is not valid.");
                        }
                        verificationState = 2;
                    } else {
                        verificationState = 0;
                    }
                }
            }
        }

        /// <summary>
        /// SetPackets resets the copy's state to 1, so the state is restored afterwards with
        /// SetRevocationState.
        /// </summary>
        public override object Clone() {
            RevocableKeyBundle copy = new RevocableKeyBundle();
            copy.SetPackets(keyPacket, signature);
            copy.SetRevocationState(verificationState);
            object result = copy;
            return result;
        }
    }
}
