/*
 * Keeps one key ring in memory: a primary key packet with its revocations, direct-key signatures,
 * user IDs, user attributes and subkeys. The ring can be parsed, queried, signed, exported and
 * changed. ParseKeyBlock turns a decoded packet list into rings with a state machine, and
 * CollectPackets writes a ring back in the same group order; CreateKey builds a new ring from
 * generated key parameters. Signing, verifying and session-key methods first call EnsureNotRevoked
 * and then pick a key through FindUsableKey, which numbers the primary as index 0 and subkey i as
 * i + 1. For version-6 keys, flags, expiration and preferences come from the first direct-key
 * signature; other versions take them from the first user ID block. The primary and other user ID
 * texts are cached lazily by RefreshUserIdCache.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
namespace QueryRewriting {
    internal sealed class KeyRing2 : Asn1Base {
        /// <summary>
        /// Stays null for a ring that holds only revocation signatures, which ParseKeyBlock builds
        /// through its state 7; many methods dereference it without a check and so need a ring that
        /// has a primary.
        /// </summary>
        private PublicKeyPacket primaryKey;
        /// <summary>
        /// Set only by InitializeFrom; while true, ValidateAllComponents returns at once and checks
        /// nothing.
        /// </summary>
        private bool loadedFromFiles;
        /// <summary>
        /// SubkeyBlock entries in ring order; FindKeyIndex reports subkey i as index i + 1.
        /// </summary>
        private ObjectList2 subkeys = new ObjectList2();
        /// <summary>
        /// The first entry is read unchecked by every version-6 path (flags, expiration,
        /// preferences, FindUsableKey), so a version-6 ring needs at least one entry or the List
        /// indexer throws.
        /// </summary>
        private List<DirectKeyBinding> directKeySignatures = new List<DirectKeyBinding>();
        /// <summary>
        /// KeyBlock entries, one per user ID packet, each with its signatures; entry 0 supplies
        /// flags and expiration for keys that are not version 6.
        /// </summary>
        private ObjectList2 userIds = new ObjectList2();
        /// <summary>
        /// RevocableKey entries; FindRevocationIndex uses the first certified one, and
        /// CreateRevocationCertificate uses the last one.
        /// </summary>
        private ObjectList2 revocations = new ObjectList2();
        private ObjectList2 userAttributes = new ObjectList2();
        /// <summary>
        /// Cached name of the primary user ID; RefreshUserIdCache treats a non-empty value as up to
        /// date.
        /// </summary>
        private TextBuilder2 primaryUserIdText = new TextBuilder2();
        /// <summary>
        /// Cached comma-separated names of every user ID except the primary, rebuilt together with
        /// primaryUserIdText.
        /// </summary>
        private TextBuilder2 otherUserIdsText = new TextBuilder2();
        public KeyRing2() {
            primaryKey = null;
            loadedFromFiles = false;
        }

        /// <summary>
        /// A primary whose packet tag is 5 counts as a secret key; ParseKeyBlock gives tag 5 to a
        /// SecretKeyPacket for the same reason.
        /// </summary>
        public bool HasSecretKey() {
            return primaryKey != null && ((Packet)primaryKey).GetTag() == 5;
        }

        public bool IsEmpty() {
            return primaryKey == null;
        }

        /// <summary>
        /// GetBytes() supplies the creation value, as in GetCreationTime. The expiration is
        /// multiplied by 1000 to match its scale, so created 1,000,000 and expiration 60 give
        /// expiry after 1,060,000. An expiration of 0 means the key never expires.
        /// </summary>
        public bool IsExpired() {
            long created = primaryKey.GetBytes();
            long expiration = GetExpirationSeconds();
            if (expiration == 0L) {
                return false;
            }
            return PgpHelpers.GetNowUnixTime() > created + expiration * 1000L;
        }

        /// <summary>
        /// The index comes from FindKeyIndex: 0 is the primary and n &gt; 0 is subkey n - 1. An id
        /// that matches nothing (-1) is reported as not expired rather than as an error.
        /// </summary>
        public bool IsExpiredFor(string keyId) {
            int index = FindKeyIndex(keyId);
            if (index == 0) {
                return IsExpired();
            }
            if (index > 0) {
                SubkeyBlock subkey = (SubkeyBlock)subkeys[index - 1];
                return subkey.IsExpired();
            }
            return false;
        }

        /// <summary>
        /// True only for a ring without a primary that still has a certified revocation, that is, a
        /// bare revocation certificate as ParseKeyBlock builds it from a leading signature packet.
        /// </summary>
        public bool IsFullyRevoked() {
            return primaryKey == null && FindRevocationIndex() >= 0;
        }

        /// <summary>
        /// A ring without a primary counts as version 4, so the version-6 branches elsewhere never
        /// run for it.
        /// </summary>
        public int GetKeyType() {
            if (primaryKey == null) {
                return 4;
            }
            return primaryKey.GetVersion();
        }

        /// <summary>
        /// The text comes from PgpHelpers.GetCurveName applied to the primary's curve id, not from
        /// a hash of the key.
        /// </summary>
        public string GetFingerprint() {
            return PgpHelpers.GetCurveName(primaryKey.GetCurveId());
        }

        public long GetCreationTime() {
            return primaryKey.GetBytes();
        }

        public void WriteCreationTime(TextBuilder2 output) {
            PgpHelpers.AppendFormattedDate(primaryKey.GetBytes(), "dd-MMM-yyyy HH:mm:ss", output);
        }

        public void WriteExpirationTime(TextBuilder2 output) {
            PgpHelpers.AppendExpirationDate(GetExpirationSeconds(), primaryKey.GetBytes(), output);
        }

        public void WriteKeyId(TextBuilder2 output) {
            WriteKeyData(output, true);
        }

        /// <summary>
        /// A bare revocation ring has no primary packet, so the request is passed on to
        /// WriteKeyPacket, which reads the revocation entry instead. When encoded is true, the
        /// fingerprint bytes are first written into a scratch buffer and then appended through
        /// PgpHelpers.AppendEncodedBytes; otherwise the raw bytes go straight to output.
        /// </summary>
        public void WriteKeyData(TextBuilder2 output, bool encoded) {
            TextBuilder2 raw = new TextBuilder2();
            if (IsFullyRevoked()) {
                WriteKeyPacket(output, encoded);
            } else if (encoded) {
                primaryKey.WriteFingerprint(raw);
                PgpHelpers.AppendEncodedBytes(raw.GetBytes(), raw.Length(), output);
            } else {
                primaryKey.WriteFingerprint(output);
            }
        }

        /// <summary>
        /// Writes the key ID instead of the fingerprint. A bare revocation ring uses the certified
        /// revocation's fingerprint text or bytes, since it has no primary packet. Encoded output
        /// is built the same way as in WriteKeyData. FindKeyIndex and ReportLoadError use the
        /// encoded form.
        /// </summary>
        public void WriteKeyPacket(TextBuilder2 output, bool encoded) {
            TextBuilder2 raw = new TextBuilder2();
            if (IsFullyRevoked()) {
                RevocableKey revocation = (RevocableKey)revocations[FindRevocationIndex()];
                if (encoded) {
                    output.Append(revocation.GetFingerprintText());
                } else {
                    revocation.WriteFingerprint(output);
                }
            } else if (encoded) {
                primaryKey.WriteKeyId(raw);
                PgpHelpers.AppendEncodedBytes(raw.GetBytes(), raw.Length(), output);
            } else {
                primaryKey.WriteKeyId(output);
            }
        }

        /// <summary>
        /// Reads the cache without forcing it, so it shows user IDs added since the last forced
        /// refresh only if the primary text was still empty.
        /// </summary>
        public void WriteOtherUserIds(TextBuilder2 output) {
            RefreshUserIdCache(false);
            output.AppendRange(otherUserIdsText.GetString(), otherUserIdsText.Length());
        }

        /// <summary>
        /// Version 3 and older keys always report the name for id 255; newer keys use the algorithm
        /// value held on the primary packet.
        /// </summary>
        public string GetAlgorithmName() {
            if (primaryKey.GetVersion() > 3) {
                return PgpHelpers.GetPublicKeyName(primaryKey.IsReading());
            }
            return PgpHelpers.GetPublicKeyName(255);
        }

        public int GetKeyFlags() {
            return primaryKey.GetBitLength();
        }

        /// <summary>
        /// For algorithm values 19 and 22 the size comes from the curve's bit count. Any other
        /// algorithm takes the subgroup order length and multiplies it by 8, so a length of 256
        /// gives 2048.
        /// </summary>
        public int GetKeySize() {
            if (primaryKey.IsReading() == 19 || primaryKey.IsReading() == 22) {
                return PgpHelpers.GetEccCurveBits(primaryKey.GetCurveId());
            }
            return primaryKey.GetSubgroupOrderLength() * 8;
        }

        public int GetCapabilities() {
            return GetCombinedCapabilities(true);
        }

        /// <summary>
        /// ORs the flag sources together: the first direct-key signature (version 6 only), the
        /// first user ID block, and, when asked, every subkey. For example, direct flags 3 and one
        /// subkey with 12 give 15. With no sources the result is 0.
        /// </summary>
        public int GetCombinedCapabilities(bool includeSubkeys) {
            int flags = 0;
            if (GetKeyType() == 6) {
                SignaturePacket signature = directKeySignatures[0].GetKey();
                flags = signature.GetKeyFlags();
            }
            if (userIds.Count > 0) {
                KeyBlock block = (KeyBlock)userIds[0];
                flags |= block.GetKeyAlgorithm();
            }
            if (includeSubkeys) {
                for (int i = 0; i < subkeys.Count; i++) {
                    SubkeyBlock subkey = (SubkeyBlock)subkeys[i];
                    flags |= subkey.GetPrimaryKeyAlgorithm();
                }
            }
            return flags;
        }

        /// <summary>
        /// Works like GetCombinedCapabilities but reads feature flags and never looks at subkeys.
        /// </summary>
        public int GetPrimaryCapabilities() {
            int flags = 0;
            if (GetKeyType() == 6) {
                SignaturePacket signature = directKeySignatures[0].GetKey();
                flags = signature.GetFeatureFlags();
            }
            if (userIds.Count > 0) {
                KeyBlock block = (KeyBlock)userIds[0];
                flags |= block.GetKeyLength();
            }
            return flags;
        }

        public void WritePrimaryUserId(TextBuilder2 output) {
            RefreshUserIdCache(false);
            output.AppendRange(primaryUserIdText.GetString(), primaryUserIdText.Length());
        }

        /// <summary>
        /// This and the three writers that follow share one fallback order: a version-6 key's first
        /// direct-key signature is used if it carries the given subpacket, then the first user ID
        /// block, and then a default byte value from PgpHelpers when there are no user IDs.
        /// </summary>
        public void WriteKeyServerPreference(TextBuilder2 output) {
            if (GetKeyType() == 6) {
                SignaturePacket signature = directKeySignatures[0].GetKey();
                if (signature.HasSubpacket(11)) {
                    // Returns early so the user ID fallback cannot overwrite the value just
                    // copied.
                    signature.CopyLiteralPart(output);
                    return;
                }
            }
            if (userIds.Count > 0) {
                KeyBlock block = (KeyBlock)userIds[0];
                block.WritePublicKey(output);
            } else {
                output.AssignBytes(PgpHelpers.GetDefaultKeyBytes());
            }
        }

        public void WritePolicyUrl(TextBuilder2 output) {
            if (GetKeyType() == 6) {
                SignaturePacket signature = directKeySignatures[0].GetKey();
                if (signature.HasSubpacket(39)) {
                    signature.CopyIssuerFingerprintPart(output);
                    return;
                }
            }
            if (userIds.Count > 0) {
                KeyBlock block = (KeyBlock)userIds[0];
                block.WriteUserIdData(output);
            } else {
                output.AssignBytes(PgpHelpers.GetDefaultPublicBytes());
            }
        }

        public void WriteKeyServerUrl(TextBuilder2 output) {
            int keyType = GetKeyType();
            if (keyType == 6) {
                SignaturePacket signature = directKeySignatures[0].GetKey();
                if (signature.HasSubpacket(21)) {
                    signature.CopyPublicKeyPart(output);
                    return;
                }
            }
            if (userIds.Count > 0) {
                KeyBlock block = (KeyBlock)userIds[0];
                block.WriteSecretKey(output);
            } else {
                output.AssignBytes(PgpHelpers.GetTagBytes());
            }
        }

        public void WriteFeatureFlags(TextBuilder2 output) {
            if (GetKeyType() == 6) {
                SignaturePacket signature = directKeySignatures[0].GetKey();
                if (signature.HasSubpacket(22)) {
                    signature.CopySecondaryKeyPart(output);
                    return;
                }
            }
            if (userIds.Count > 0) {
                KeyBlock block = (KeyBlock)userIds[0];
                block.WriteTrust(output);
            } else {
                // Without user IDs, the first four entries of AlgorithmTables.SpecialIds are
                // written as the default.
                output.Append(AlgorithmTables.SpecialIds, 4);
            }
        }

        /// <summary>
        /// Lists the revoker key IDs carried by direct-key signatures and separates them with ", ".
        /// The separator test looks at output itself, so text already in output also gets a leading
        /// separator. Version-6 signatures keep the full encoded value; others are cut by
        /// TrimBuffer(text, 4). Signatures without a revocation key are skipped.
        /// </summary>
        public void WriteUserIds(TextBuilder2 output) {
            TextBuilder2 text = new TextBuilder2();
            for (int i = 0; i < directKeySignatures.Count; i++) {
                SignaturePacket signature = directKeySignatures[i].GetKey();
                byte[] revoker = signature.GetRevocationKey();
                if (revoker.Length <= 0) {
                    continue;
                }
                // The scratch buffer is reused across iterations, so it must be emptied before
                // each revoker is encoded.
                text.Clear();
                PgpHelpers.AppendEncodedBytes(revoker, revoker.Length, text);
                if (output.Length() > 0) {
                    output.Append(", ");
                }
                if (signature.GetVersion() == 6) {
                    output.Append(text.GetString());
                } else {
                    PgpHelpers.TrimBuffer(text, 4);
                    output.Append(text.GetString());
                }
            }
        }

        /// <summary>
        /// True when any revocation entry reports IsCertified(); EnsureNotRevoked, GetBindingFlags
        /// and CreateRevocationCertificate depend on this test.
        /// </summary>
        public bool HasActiveBinding() {
            return FindRevocationIndex() >= 0;
        }

        /// <summary>
        /// Returns 0 when there is no certified revocation; otherwise returns the certified
        /// revocation's GetKeyLength(), which EnsureNotRevoked compares with 1 and 3.
        /// </summary>
        public int GetBindingFlags() {
            if (!HasActiveBinding()) {
                return 0;
            }
            RevocableKey revocation = (RevocableKey)revocations[FindRevocationIndex()];
            return revocation.GetKeyLength();
        }

        /// <summary>
        /// Output is cleared first, so it stays empty when there is no certified revocation.
        /// </summary>
        public void WriteBindingDetails(TextBuilder2 output) {
            output.Clear();
            if (HasActiveBinding()) {
                RevocableKey revocation = (RevocableKey)revocations[FindRevocationIndex()];
                revocation.WriteKeyId(output);
            }
        }

        /// <summary>
        /// These getters return the live lists, so changes made through them change this ring
        /// directly; CopyBindingsFrom relies on this to replace another ring's revocations.
        /// </summary>
        public ObjectList2 GetSubkeys() {
            return subkeys;
        }

        public ObjectList2 GetUserIds() {
            return userIds;
        }

        public ObjectList2 GetKeyBindings() {
            return revocations;
        }

        public List<DirectKeyBinding> GetRevokers() {
            return directKeySignatures;
        }

        /// <summary>
        /// Fills an empty target: the primary is rebuilt as a PublicKeyPacket from this primary's
        /// bytes. Subkeys are put into new SubkeyBlock instances through CopyTo(copy, true), and
        /// the other entries go through Clone. Any exception while copying the lists is wrapped in
        /// a PgpException. The user ID caches are not copied, so the target rebuilds them on first
        /// use.
        /// </summary>
        public void CopyTo(KeyRing2 target) {
            target.primaryKey = new PublicKeyPacket();
            ((Packet)target.primaryKey).AppendBytes(((Packet)primaryKey).GetBytes(), primaryKey.GetBaseExpirationDays());
            try {
                for (int i = 0; i < subkeys.Count; i++) {
                    SubkeyBlock subkey = (SubkeyBlock)subkeys[i];
                    SubkeyBlock copy = new SubkeyBlock();
                    subkey.CopyTo(copy, true);
                    target.subkeys.Add(copy);
                }
                for (int i = 0; i < userIds.Count; i++) {
                    target.userIds.Add(((KeyBlock)userIds[i]).Clone());
                }
                for (int i = 0; i < revocations.Count; i++) {
                    target.revocations.Add(((RevocableKey)revocations[i]).Clone());
                }
                for (int i = 0; i < userAttributes.Count; i++) {
                    target.userAttributes.Add(((KeyOwnerInfo)userAttributes[i]).Clone());
                }
                for (int i = 0; i < directKeySignatures.Count; i++) {
                    target.directKeySignatures.Add((DirectKeyBinding)directKeySignatures[i].Clone());
                }
            }
            catch (Exception ex) {
                throw new PgpException(ex);
            }
        }

        public bool HasUserId(string userId) {
            return FindUserIdIndex(userId) > -1;
        }

        public bool HasSubkey(string keyId) {
            return FindKeyIndex(keyId) > -1;
        }

        /// <summary>
        /// Works only when the primary has tag 5; otherwise PgpException 508 is thrown before the
        /// cast.
        /// </summary>
        public void SetPassphrase(string passphrase) {
            if (!HasSecretKey()) {
                throw new PgpException(508, "No secret key.");
            }
            SecretKeyPacket secretKey = (SecretKeyPacket)primaryKey;
            secretKey.DecryptSecret(passphrase);
        }

        /// <summary>
        /// The primary is decrypted with the old passphrase and re-encrypted with the new one
        /// before any subkey is touched. A decryption failure therefore stops the method before
        /// subkeys change, but a later subkey failure leaves the primary already changed.
        /// </summary>
        public void ChangePassphrase(string oldPassphrase, string newPassphrase, bool includeSubkeys) {
            if (!HasSecretKey()) {
                throw new PgpException(508, "No secret key.");
            }
            SecretKeyPacket secretKey = (SecretKeyPacket)primaryKey;
            secretKey.DecryptSecret(oldPassphrase);
            secretKey.EncryptSecretData(newPassphrase);
            if (!includeSubkeys) {
                return;
            }
            for (int i = 0; i < subkeys.Count; i++) {
                SubkeyBlock subkey = (SubkeyBlock)subkeys[i];
                // Only subkeys whose IsLegacySignature() is true hold a SecretSubkeyPacket that
                // can be cast and re-encrypted; the others are skipped.
                if (!subkey.IsLegacySignature()) {
                    continue;
                }
                SecretSubkeyPacket secretSubkey = (SecretSubkeyPacket)subkey.GetSignature();
                secretSubkey.DecryptSecret(oldPassphrase);
                // When the subkey was unprotected (empty old passphrase) and its IsSubpacket()
                // value is 0, it first takes the primary's value through SetSymmetricAlgorithm, so
                // the new encryption uses the same setting as the primary.
                if (PgpHelpers.IsNullOrEmpty(oldPassphrase) && secretSubkey.IsSubpacket() == 0) {
                    secretSubkey.SetSymmetricAlgorithm(secretKey.IsSubpacket());
                }
                secretSubkey.EncryptSecretData(newPassphrase);
            }
        }

        /// <summary>
        /// Adds a new user ID signed by the signer's primary, copying this key's current
        /// capabilities and expiration into the signature. The cache refresh is forced so the new
        /// user ID takes part in primary selection at once.
        /// </summary>
        public void SignWith(KeyRing2 signer, string passphrase, byte hashAlgorithm, string userId) {
            if (signer == null || !signer.HasSecretKey()) {
                throw new PgpException(508, "No secret key.");
            }
            AddUserIdInternal(userId, (SecretKeyPacket)signer.primaryKey, passphrase, GetCapabilities(), hashAlgorithm, GetExpirationSeconds());
            RefreshUserIdCache(true);
        }

        /// <summary>
        /// Builds a new subkey from the algorithm that PgpHelpers resolves from the primary's
        /// algorithm, the requested name and the flags. A curve id is resolved only for the
        /// curve-based algorithm values listed; otherwise it stays -1. The primary is cast to
        /// SecretKeyPacket, so a public-only ring throws here. BindSubkey already appends the new
        /// subkey to this ring; a non-null target receives a separate CopyTo copy.
        /// </summary>
        public void AddSubkey(string passphrase, string algorithmName, string curveName, int keySize, int flags, uint expiration, byte hashAlgorithm, KeyRing2 target) {
            byte primaryAlgorithm = PgpHelpers.GetPublicKeyAlgorithmId(GetAlgorithmName());
            byte algorithm = PgpHelpers.ResolveSubkeyAlgorithm(primaryAlgorithm, algorithmName, flags);
            int curveId = -1;
            bool usesCurve = algorithm == 18 || algorithm == 19 || algorithm == 22 || algorithm == 25 ||
                             algorithm == 26 || algorithm == 27 || algorithm == 28;
            if (usesCurve) {
                curveId = PgpHelpers.ResolveCurveId(algorithm, primaryAlgorithm, GetFingerprint(), algorithmName, curveName, flags);
            }
            SecretKeyPacket secretKey = (SecretKeyPacket)primaryKey;
            SubkeyBlock subkey;
            try {
                subkey = CreateSubkey(passphrase, algorithm, curveId, keySize, expiration, secretKey);
            }
            catch (CryptographicException ex) {
                TextBuilder2 message = new TextBuilder2();
                message.Assign("Cannot create subkey. ");
                message.Append(PgpException.DescribeException(ex));
                throw new PgpException(124, message.GetString());
            }
            BindSubkey(subkey, (SecretKeyPacket)primaryKey, passphrase, flags, hashAlgorithm, expiration);
            if (target != null) {
                SubkeyBlock copy = new SubkeyBlock();
                subkey.CopyTo(copy, true);
                target.subkeys.Add(copy);
            }
        }

        /// <summary>
        /// Re-signs every part of this key with the signer's primary, in order: direct-key
        /// signatures (version 6 only), each user ID, then each subkey, all with the same
        /// passphrase and expiration. A revoked signer is refused by EnsureNotRevoked(0).
        /// </summary>
        public void ApplyCertifications(KeyRing2 signer, string passphrase, uint expiration) {
            if (signer == null || !signer.HasSecretKey()) {
                throw new PgpException(508, "No secret key.");
            }
            signer.EnsureNotRevoked(0L);
            SecretKeyPacket signingKey = (SecretKeyPacket)signer.primaryKey;
            if (signingKey == null) {
                throw new PgpException(128, PgpHelpers.GetErrorText(128));
            }
            if (GetKeyType() == 6) {
                for (int i = 0; i < directKeySignatures.Count; i++) {
                    directKeySignatures[i].SignDirectKey(signingKey, passphrase, expiration);
                }
            }
            for (int i = 0; i < userIds.Count; i++) {
                KeyBlock block = (KeyBlock)userIds[i];
                block.SignKey(signingKey, passphrase, expiration);
            }
            for (int i = 0; i < subkeys.Count; i++) {
                SubkeyBlock subkey = (SubkeyBlock)subkeys[i];
                subkey.SignPrimaryKey(signingKey, passphrase, expiration);
            }
        }

        /// <summary>
        /// Prepares a one-pass packet for the signing key that FindUsableKey selects. A version-6
        /// key gets its fingerprint and a salt; any other version gets version 3 and the
        /// 8-byte-style key ID. An empty salt buffer is filled with a freshly generated salt.
        /// Because that fills the caller's buffer, passing the same buffer to BuildSignaturePacket
        /// signs with a matching salt.
        /// </summary>
        public void ExportPublicKey(byte hashAlgorithm, OnePassSignaturePacket onePass, string keyId, int usage, ByteBuffer3 salt) {
            if (!HasSecretKey()) {
                throw new PgpException(508, "No secret key.");
            }
            EnsureNotRevoked(0L);
            SecretKeyPacket signingKey = (SecretKeyPacket)FindUsableKey(keyId, false, true, usage);
            if (signingKey == null) {
                throw new PgpException(128, PgpHelpers.GetErrorText(128));
            }
            onePass.SetPublicKeyAlgorithm(hashAlgorithm);
            onePass.SetHashAlgorithm(signingKey.IsReading());
            onePass.ReadUInt(0);
            TextBuilder2 keyData = new TextBuilder2();
            if (signingKey.GetVersion() == 6) {
                onePass.SetVersion(6);
                signingKey.WriteFingerprint(keyData);
                onePass.SetFingerprint(keyData.GetBytes(), keyData.Length());
                keyData.Clear();
                if (salt.Length() == 0) {
                    salt.SetBytes(OnePassSignaturePacket.GenerateSalt(hashAlgorithm));
                }
                onePass.SetSalt(salt.GetBytes(), salt.Length());
            } else {
                onePass.SetVersion(3);
                signingKey.WriteKeyId(keyData);
                onePass.SetKeyId(keyData.GetBytes(), keyData.Length());
            }
        }

        /// <summary>
        /// Selects the signing key the same way as ExportPublicKey, builds a signature of type 0
        /// that matches that key's version, and lets SignHashed produce the signature value with
        /// the engine. The salt is taken from the caller's buffer without being generated here.
        /// </summary>
        public void BuildSignaturePacket(CryptoEngine engine, byte hashAlgorithm, ByteBuffer3 salt, string passphrase, SignaturePacket signature,
              string keyId, int usage, bool detached) {
            if (!HasSecretKey()) {
                throw new PgpException(508, "No secret key.");
            }
            EnsureNotRevoked(0L);
            SecretKeyPacket signingKey = (SecretKeyPacket)FindUsableKey(keyId, false, true, usage);
            if (signingKey == null) {
                throw new PgpException(128, PgpHelpers.GetErrorText(128));
            }
            signature.SetVersion(signingKey.GetVersion());
            signature.SetSignatureType(0);
            signature.InitializeSubpackets(0);
            signature.ReadUInt(hashAlgorithm);
            signature.SetPublicKeyAlgorithm(signingKey.IsReading());
            signature.SetSalt(salt.GetBytes());
            signature.SignHashed(signingKey, passphrase, detached, engine);
        }

        /// <summary>
        /// The signature's creation time goes to EnsureNotRevoked, so for revocation flags 1 or 3 a
        /// signature made before the revocation can still be accepted. Usage 99 turns off both the
        /// expiry check and newest-key selection in FindUsableKey.
        /// </summary>
        public bool VerifySignature(SignaturePacket signature, string keyId, CryptoEngine engine) {
            EnsureNotRevoked(signature.GetCreationTime());
            PublicKeyPacket key = FindUsableKey(keyId, false, true, 99);
            if (key == null) {
                throw new PgpException(128, PgpHelpers.GetErrorText(128));
            }
            return signature.Verify(key, engine);
        }

        /// <summary>
        /// Fills a session packet for the encryption key that FindUsableKey picks: key ID,
        /// algorithm and version, plus the key's fingerprint when version is 6. For algorithm value
        /// 18 the key's KDF parameters and fingerprint are passed to EncryptSessionKey; for other
        /// algorithms those two buffers stay empty. Cryptographic failures become PgpException 123.
        /// </summary>
        public void EncryptSecretKey(PublicKeyEncryptedSessionPacket session, string keyId, int usage, int version) {
            EnsureNotRevoked(0L);
            PublicKeyPacket key = FindUsableKey(keyId, true, false, usage);
            if (key == null) {
                throw new PgpException(128, PgpHelpers.GetErrorText(128));
            }
            TextBuilder2 keyIdText = new TextBuilder2();
            key.WriteKeyId(keyIdText);
            session.SetKeyId(keyIdText.GetBytes(), keyIdText.Length());
            session.ReadBytes(key.IsReading());
            session.SetVersion(version);
            if (version == 6) {
                session.EnsureAvailable(key.GetVersion());
                byte[] fingerprint = key.ComputeFingerprint();
                session.SetKeyFingerprint(fingerprint, fingerprint.Length);
            }
            TextBuilder2 fingerprintText = new TextBuilder2();
            TextBuilder2 kdfParameters = new TextBuilder2();
            if (key.IsReading() == 18) {
                kdfParameters.AppendBytes(key.GetKdfParameters(), key.GetKdfParametersLength());
                key.WriteFingerprint(fingerprintText);
            }
            try {
                object parameters = key.GetPublicKeyParameters();
                session.EncryptSessionKey(parameters, fingerprintText, kdfParameters);
            }
            catch (CryptographicException ex) {
                throw new PgpException(ex, 123, "Cannot encrypt secret key.");
            }
        }

        public void DecryptSecretKey(PublicKeyEncryptedSessionPacket session, string passphrase) {
            if (!HasSecretKey()) {
                throw new PgpException(508, "No secret key.");
            }
            TextBuilder2 keyIdText = new TextBuilder2();
            // The session packet's first 8 bytes are encoded into key ID text, and FindKeyIndex
            // matches that text against this ring's primary and subkeys.
            PgpHelpers.AppendEncodedBytes(session.StartWriting(), 8, keyIdText);
            EnsureNotRevoked(0L);
            SecretKeyPacket key = (SecretKeyPacket)FindUsableKey(keyIdText.GetString(), true, false, 99);
            if (key == null) {
                throw new PgpException(128, PgpHelpers.GetErrorText(128));
            }
            TextBuilder2 fingerprintText = new TextBuilder2();
            TextBuilder2 kdfParameters = new TextBuilder2();
            // Algorithm value 18 needs the KDF parameters and fingerprint of the recipient key,
            // mirroring EncryptSecretKey so that both sides feed the same inputs.
            if (key.IsReading() == 18) {
                kdfParameters.AppendBytes(key.GetKdfParameters(), key.GetKdfParametersLength());
                key.WriteFingerprint(fingerprintText);
            }
            try {
                // Unlocking the secret parameters with a wrong passphrase or a failed session
                // decryption both come out as PgpException 130.
                object parameters = key.DecryptSecretParameters(passphrase);
                session.DecryptSessionKey(parameters, fingerprintText, kdfParameters);
            }
            catch (CryptographicException ex) {
                throw new PgpException(ex, 130, "Cannot decrypt secret key.");
            }
        }

        /// <summary>
        /// Certifies one user ID, or all of them when userId is "*", with the signer's selected
        /// key. Each user ID gets a new type-16 signature bound to this primary and the identity
        /// packet, and the signature is appended with state 2. An unmatched user ID throws before
        /// anything is signed.
        /// </summary>
        public void AddCertification(KeyRing2 signer, string passphrase, byte hashAlgorithm, string userId, string keyId,
                      int usage) {
            if (signer == null || !signer.HasSecretKey()) {
                throw new PgpException(508, "No secret key.");
            }
            signer.EnsureNotRevoked(0L);
            int first;
            int last;
            TextBuilder2 userIdText = new TextBuilder2();
            userIdText.Assign(userId);
            if (userIdText.TextEquals("*")) {
                first = 0;
                last = userIds.Count;
            } else {
                first = FindUserIdIndex(userId);
                if (first <= -1) {
                    throw new PgpException(508, "No user id.");
                }
                last = first + 1;
            }
            signer.EnsureNotRevoked(0L);
            SecretKeyPacket signingKey = (SecretKeyPacket)signer.FindUsableKey(keyId, false, true, usage);
            if (signingKey == null) {
                throw new PgpException(128, PgpHelpers.GetErrorText(128));
            }
            for (int i = first; i < last; i++) {
                KeyBlock block = (KeyBlock)userIds[i];
                SignaturePacket signature = new SignaturePacket();
                signature.SetVersion(signingKey.GetVersion());
                signature.SetSignatureType(16);
                signature.PopulateSubpackets(16, signingKey.GetLength() != 0);
                signature.ReadUInt(hashAlgorithm);
                signature.SetPublicKeyAlgorithm(signingKey.IsReading());
                signature.SignWithKey(signingKey, primaryKey, passphrase, (Packet)block.GetIdentity());
                block.AppendSubkey(signature, 2);
            }
        }

        /// <summary>
        /// Reports problems as false instead of throwing: a null signature, a signer revoked at the
        /// signature's creation time, an issuer key ID that differs from the signer's primary key
        /// ID, and any exception raised during verification.
        /// </summary>
        public bool IsSignatureValid(KeyRing2 signer, SignaturePacket signature, Packet data) {
            if (signature == null) {
                return false;
            }
            try {
                signer.EnsureNotRevoked(signature.GetCreationTime());
            }
            catch (Exception) {
                return false;
            }
            TextBuilder2 keyIdText = new TextBuilder2();
            signer.primaryKey.WriteKeyId(keyIdText);
            // Only as many issuer bytes as the signer's encoded key ID length are compared.
            if (!keyIdText.EqualsBytes(signature.GetIssuerKeyId(), keyIdText.Length())) {
                return false;
            }
            try {
                return signature.VerifyWithDataAndPacket(signer.primaryKey, primaryKey, data);
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Rings loaded through InitializeFrom skip every check. In FIPS mode the primary algorithm
        /// must appear in the byte list from PgpHelpers.GetSaltBytes(). After that, revocations are
        /// applied to the primary, followed by checks of direct-key signatures, user ID signatures
        /// and subkey bindings, all against this ring's primary.
        /// </summary>
        public void ValidateAllComponents() {
            if (loadedFromFiles) {
                return;
            }
            if (CryptoSettings.FipsMode && !PgpHelpers.ContainsByte(PgpHelpers.GetSaltBytes(), primaryKey.IsReading())) {
                throw new PgpException(109,
                                  "Unsupported public key algorithm: " +
                                  PgpHelpers.GetPublicKeyName(primaryKey.IsReading()) + " in FIPS compliant mode.");
            }
            for (int i = 0; i < revocations.Count; i++) {
                RevocableKey revocation = (RevocableKey)revocations[i];
                revocation.ApplyRevocation(primaryKey);
            }
            for (int i = 0; i < directKeySignatures.Count; i++) {
                directKeySignatures[i].VerifyDirectKey(primaryKey);
            }
            for (int i = 0; i < userIds.Count; i++) {
                KeyBlock block = (KeyBlock)userIds[i];
                block.VerifyUserIdSignature(primaryKey);
            }
            for (int i = 0; i < subkeys.Count; i++) {
                SubkeyBlock subkey = (SubkeyBlock)subkeys[i];
                subkey.VerifyBindings(primaryKey);
            }
        }

        /// <summary>
        /// Refuses a key that already has a certified revocation. The revoker's selected key signs
        /// a type-40 revocation when keyId resolves to a subkey (index 1 or more). Any other index,
        /// including -1 for an unknown id, gives a type-32 revocation of the primary. A subkey
        /// revocation is stored on that subkey; a primary revocation becomes a new RevocableKey
        /// with state 2 that holds the revoker's primary.
        /// </summary>
        public void AddRevocationKey(KeyRing2 revoker, string passphrase, string keyId, byte hashAlgorithm,
              int reasonCode, string reason, string signerKeyId, int usage) {
            if (FindRevocationIndex() >= 0) {
                throw new PgpException(139, "The key is revoked already.");
            }
            revoker.EnsureNotRevoked(0L);
            if (revoker == null || !revoker.HasSecretKey()) {
                throw new PgpException(508, "No secret key.");
            }
            // Unless keyId is in both the revoker and this key, the revoker must be a designated revoker.
            if (!revoker.HasSubkey(keyId) || !HasSubkey(keyId)) {
                TextBuilder2 revokerId = new TextBuilder2();
                revoker.WriteKeyId(revokerId);
                if (!HasRevoker(revokerId.GetString())) {
                    throw new PgpException(140, "The secret key is not revoker of target key.");
                }
            }
            SecretKeyPacket signingKey = (SecretKeyPacket)revoker.FindUsableKey(signerKeyId, false, true, usage);
            if (signingKey == null) {
                throw new PgpException(128, PgpHelpers.GetErrorText(128));
            }
            SignaturePacket signature = new SignaturePacket();
            int index = FindKeyIndex(keyId);
            bool forSubkey = index >= 1;
            signature.SetVersion(signingKey.GetVersion());
            signature.SetSignatureType(forSubkey ? 40 : 32);
            signature.InitializeSubpackets(forSubkey ? 40 : 32);
            signature.ReadUInt(hashAlgorithm);
            signature.SetPublicKeyAlgorithm(signingKey.IsReading());
            signature.SetRevocationCode(reasonCode);
            signature.SetRevocationReason(reason);
            Packet target;
            if (forSubkey) {
                SubkeyBlock subkey = (SubkeyBlock)subkeys[index - 1];
                target = subkey.GetSignature();
            } else {
                target = primaryKey;
            }
            signature.SignWithKey(signingKey, primaryKey, passphrase, target);
            if (forSubkey) {
                SubkeyBlock subkey = (SubkeyBlock)subkeys[index - 1];
                subkey.AddSubkey(signature);
            } else {
                RevocableKey revocation = new RevocableKey();
                revocation.Initialize(revoker.primaryKey, signature);
                revocation.SetStateCode(2);
                revocations.Add(revocation);
            }
        }

        /// <summary>
        /// Requires keyId to resolve. For the primary, a certified revocation must already exist;
        /// for a subkey, that subkey's HasEncryptionSubkey() must be true. Version-6 keys and
        /// subkeys always export the whole key block.
        /// </summary>
        public void CreateRevocationCertificate(string keyId, TextBuilder2 output) {
            int index = FindKeyIndex(keyId);
            bool forSubkey = index >= 1;
            SubkeyBlock subkey = null;
            if (forSubkey) {
                subkey = (SubkeyBlock)subkeys[index - 1];
            }
            bool revoked = index >= 0 && (forSubkey || HasActiveBinding()) && (!forSubkey || subkey.HasEncryptionSubkey());
            if (!revoked) {
                throw new PgpException(508, "Cannot generate revocation cert.");
            }
            bool exportWholeKey = true;
            // For other primaries, the whole block is exported unless the last revocation's
            // fingerprint text matches one of this ring's own keys; in that case only that
            // revocation's signature packet is written.
            if (!forSubkey && GetKeyType() != 6) {
                RevocableKey last = (RevocableKey)revocations[revocations.Count - 1];
                exportWholeKey = !HasSubkey(last.GetFingerprintText());
            }
            if (exportWholeKey) {
                ExportKeyBlock(this, output);
            } else {
                RevocableKey last = (RevocableKey)revocations[revocations.Count - 1];
                ObjectList2 packets = new ObjectList2();
                packets.Add(last.GetKey());
                PacketParser.WritePackets(packets, output);
            }
        }

        /// <summary>
        /// Records a designated revoker: revokerId is decoded into bytes and placed in a type-31
        /// signature made by the signer's selected key over this primary. The signature also
        /// carries the sensitive flag and has the primary user ID flag cleared. It is stored as a
        /// direct-key binding with state 2. A revoker that HasRevoker already finds is refused.
        /// </summary>
        public void AddRevoker(KeyRing2 signer, string passphrase, byte hashAlgorithm, string revokerId, bool sensitive, string keyId,
              int usage) {
            if (signer == null || !signer.HasSecretKey()) {
                throw new PgpException(508, "No secret key.");
            }
            if (!PgpHelpers.IsNullOrEmpty(revokerId)) {
                throw new PgpException(508, "Revoker is empty.");
            }
            if (HasRevoker(revokerId)) {
                throw new PgpException(508, "Revoker already exist.");
            }
            signer.EnsureNotRevoked(0L);
            SecretKeyPacket signingKey = (SecretKeyPacket)signer.FindUsableKey(keyId, false, true, usage);
            if (signingKey == null) {
                throw new PgpException(128, PgpHelpers.GetErrorText(128));
            }
            SignaturePacket signature = new SignaturePacket();
            TextBuilder2 revokerBytes = new TextBuilder2();
            PgpHelpers.AppendDecodedBytes(revokerId, revokerBytes);
            signature.SetVersion(signingKey.GetVersion());
            signature.SetSignatureType(31);
            signature.InitializeSubpackets(31);
            signature.ReadUInt(hashAlgorithm);
            signature.SetPublicKeyAlgorithm(signingKey.IsReading());
            signature.SetRevocationKey(revokerBytes.GetBytes(), revokerBytes.Length());
            signature.SetRevocableFlag(sensitive);
            signature.SetPrimaryUserId(false);
            signature.Sign(signingKey, passphrase, primaryKey);
            DirectKeyBinding binding = new DirectKeyBinding(signature);
            binding.SetState(2);
            directKeySignatures.Add(binding);
        }

        /// <summary>
        /// Encodes each direct-key signature's revocation key into text and matches when revokerId
        /// is a case-insensitive suffix, so a trailing short ID matches a full revoker fingerprint.
        /// </summary>
        public bool HasRevoker(string revokerId) {
            if (!PgpHelpers.IsNullOrEmpty(revokerId)) {
                return false;
            }
            TextBuilder2 text = new TextBuilder2();
            for (int i = 0; i < directKeySignatures.Count; i++) {
                SignaturePacket signature = directKeySignatures[i].GetKey();
                byte[] revoker = signature.GetRevocationKey();
                PgpHelpers.AppendEncodedBytes(revoker, revoker.Length, text);
                if (text.EndsWithIgnoreCase(revokerId)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Imports the first certified revocation from source. The new entry is built around
        /// source's signature packet. A secret-key ring uses a public copy of its primary for this,
        /// and any other ring uses the primary itself. ApplyRevocation then applies it to this
        /// ring's primary.
        /// </summary>
        public void AddRevocationBinding(KeyRing2 source) {
            int index = source.FindRevocationIndex();
            if (index < 0) {
                throw new PgpException(508, "Not revocation cert key.");
            }
            RevocableKey sourceRevocation = (RevocableKey)source.revocations[index];
            RevocableKey revocation = new RevocableKey();
            revocations.Add(revocation);
            if (HasSecretKey()) {
                PublicKeyPacket publicKey = new PublicKeyPacket();
                ((Packet)publicKey).AppendBytes(((Packet)primaryKey).GetBytes(), primaryKey.GetBaseExpirationDays());
                revocation.Initialize(publicKey, sourceRevocation.GetKey());
            } else {
                revocation.Initialize(primaryKey, sourceRevocation.GetKey());
            }
            revocation.ApplyRevocation(primaryKey);
        }

        /// <summary>
        /// Pushes this ring's revocations and direct-key signatures into other, replacing other's
        /// lists with the same entry objects so both rings share them. Subkeys are paired by
        /// position, so other's subkey list has to line up with this one.
        /// </summary>
        public void CopyBindingsFrom(KeyRing2 other) {
            ObjectList2 otherRevocations = other.GetKeyBindings();
            otherRevocations.Clear();
            for (int i = 0; i < revocations.Count; i++) {
                otherRevocations.Add((RevocableKey)revocations[i]);
            }
            ObjectList2 otherSubkeys = other.GetSubkeys();
            for (int i = 0; i < subkeys.Count; i++) {
                SubkeyBlock subkey = (SubkeyBlock)subkeys[i];
                subkey.CopySubkeysFrom((SubkeyBlock)otherSubkeys[i]);
            }
            other.directKeySignatures.Clear();
            for (int i = 0; i < directKeySignatures.Count; i++) {
                other.directKeySignatures.Add(directKeySignatures[i]);
            }
        }

        /// <summary>
        /// A bare revocation ring sends the setting to its certified revocation entry. Any other
        /// ring casts the primary to SecretKeyPacket, so a public-only ring throws here.
        /// </summary>
        public void SetPreference(string name, int value) {
            if (IsFullyRevoked()) {
                RevocableKey revocation = (RevocableKey)revocations[FindRevocationIndex()];
                revocation.SetRevocationTag(name, value);
            } else {
                SecretKeyPacket secretKey = (SecretKeyPacket)primaryKey;
                secretKey.ExportSecret(name, value);
            }
        }

        /// <summary>
        /// Follows the same routing as SetPreference, but reads from the primary without requiring
        /// a secret key.
        /// </summary>
        public void WriteSignaturePreference(string name, TextBuilder2 output) {
            if (IsFullyRevoked()) {
                RevocableKey revocation = (RevocableKey)revocations[FindRevocationIndex()];
                revocation.SetRevocationData(name, output);
            } else {
                primaryKey.ExportKeyFile(name, output);
            }
        }

        public void WritePreferences(TextBuilder2 output) {
            if (IsFullyRevoked()) {
                RevocableKey revocation = (RevocableKey)revocations[FindRevocationIndex()];
                revocation.WriteRevocation(output);
            } else {
                primaryKey.WritePublicKey(output);
            }
        }

        /// <summary>
        /// In FIPS mode the primary's IsSubpacket() value 3 is changed to 7 first, and each secret
        /// subkey is aligned to the primary's value before loading. This leaves every secret part
        /// on the same setting as the primary. Only subkeys whose IsLegacySignature() is true are
        /// touched.
        /// </summary>
        public void SetKeyServer(string value) {
            SecretKeyPacket secretKey = (SecretKeyPacket)primaryKey;
            if (CryptoSettings.FipsMode && secretKey.IsSubpacket() == 3) {
                secretKey.SetSymmetricAlgorithm(7);
            }
            secretKey.LoadKeyParameters(value);
            for (int i = 0; i < subkeys.Count; i++) {
                SubkeyBlock subkey = (SubkeyBlock)subkeys[i];
                if (!subkey.IsLegacySignature()) {
                    continue;
                }
                SecretSubkeyPacket secretSubkey = (SecretSubkeyPacket)subkey.GetSignature();
                if (CryptoSettings.FipsMode && secretSubkey.IsSubpacket() != secretKey.IsSubpacket()) {
                    secretSubkey.SetSymmetricAlgorithm(secretKey.IsSubpacket());
                }
                secretSubkey.LoadKeyParameters(value);
            }
        }

        /// <summary>
        /// Rebuilds this ring as a secret ring from a public source: the primary is copied into a
        /// new SecretKeyPacket and unlocked from keyFile. Each subkey is copied with a private key
        /// path resolved against directory. Direct-key signatures, user IDs, revocations and
        /// attributes are added as the same objects the source holds, not copies. The cached user
        /// ID texts are copied so no refresh is needed. Setting loadedFromFiles makes
        /// ValidateAllComponents skip this ring.
        /// </summary>
        public void InitializeFrom(KeyRing2 source, string keyFile, string directory) {
            loadedFromFiles = true;
            primaryKey = new SecretKeyPacket();
            SecretKeyPacket secretKey = (SecretKeyPacket)primaryKey;
            secretKey.CopyFrom(source.primaryKey);
            secretKey.UnlockKey(keyFile);
            subkeys.Clear();
            TextBuilder2 path = new TextBuilder2();
            for (int i = 0; i < source.subkeys.Count; i++) {
                SubkeyBlock sourceSubkey = (SubkeyBlock)source.subkeys[i];
                path.Clear();
                sourceSubkey.SetSignatureSubject(directory, path);
                if (!PgpHelpers.IsEmptyPath(path.GetString())) {
                    throw new PgpException(114, "Cannot find private key file for subkey");
                }
                SubkeyBlock subkey = new SubkeyBlock();
                subkey.CopyFrom(sourceSubkey, path.GetString());
                subkeys.Add(subkey);
            }
            directKeySignatures.Clear();
            for (int i = 0; i < source.directKeySignatures.Count; i++) {
                directKeySignatures.Add(source.directKeySignatures[i]);
            }
            userIds.Clear();
            for (int i = 0; i < source.userIds.Count; i++) {
                userIds.Add(source.userIds[i]);
            }
            revocations.Clear();
            for (int i = 0; i < source.revocations.Count; i++) {
                revocations.Add(source.revocations[i]);
            }
            userAttributes.Clear();
            for (int i = 0; i < source.userAttributes.Count; i++) {
                userAttributes.Add(source.userAttributes[i]);
            }
            primaryUserIdText.CopyFrom(source.primaryUserIdText);
            otherUserIdsText.CopyFrom(source.otherUserIdsText);
        }

        /// <summary>
        /// Version 6 reads the first direct-key signature; version 3 converts the day count that
        /// the primary's GetLength() returns with DaysToSeconds. If that gives 0 for version 4 or
        /// 6, the first user ID block's value is used. A result of 0 means no expiry, as IsExpired
        /// shows.
        /// </summary>
        private uint GetExpirationSeconds() {
            uint expiration = 0u;
            int version = primaryKey.GetVersion();
            if (version == 6) {
                SignaturePacket signature = directKeySignatures[0].GetKey();
                expiration = signature.GetKeyExpirationTime();
            } else if (version == 3) {
                expiration = PgpHelpers.DaysToSeconds(primaryKey.GetLength());
            }
            if (expiration == 0u && userIds.Count > 0 && (version == 6 || version == 4)) {
                KeyBlock block = (KeyBlock)userIds[0];
                expiration = block.GetPacketLength();
            }
            return expiration;
        }

        /// <summary>
        /// Returns the first revocation whose IsCertified() is true, or -1; uncertified entries are
        /// ignored by all revocation checks.
        /// </summary>
        private int FindRevocationIndex() {
            for (int i = 0; i < revocations.Count; i++) {
                RevocableKey revocation = (RevocableKey)revocations[i];
                if (revocation.IsCertified()) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The flags must include bit 2, or the new user ID cannot be signed. The user ID is
        /// wrapped in a new KeyBlock and self-signed with a type-19 signature that carries the
        /// flags, hash algorithm and expiration. The signature is stored with ReplaceKey state 2,
        /// and the block is appended last. The cache is not refreshed here; callers that need it
        /// call RefreshUserIdCache(true).
        /// </summary>
        private void AddUserIdInternal(string userId, SecretKeyPacket signingKey, string passphrase, int flags, byte hashAlgorithm, uint expiration) {
            if ((flags & 2) == 0) {
                throw new PgpException(508, "The key cannot be used to signature.");
            }
            EnsureNotRevoked(0L);
            UserIdPacket userIdPacket = new UserIdPacket();
            userIdPacket.SetUserId(userId);
            KeyBlock block = new KeyBlock();
            block.CopyIdentity(userIdPacket);
            SignaturePacket signature = new SignaturePacket();
            signature.SetVersion(signingKey.GetVersion());
            signature.SetSignatureType(19);
            signature.PopulateSubpackets(19, signingKey.GetLength() != 0);
            signature.EnsureAvailable(flags);
            signature.ReadUInt(hashAlgorithm);
            signature.SetKeyExpirationTime(expiration);
            signature.SetPublicKeyAlgorithm(signingKey.IsReading());
            signature.Sign(signingKey, passphrase, userIdPacket);
            block.ReplaceKey(signature, 2);
            userIds.Add(block);
        }

        /// <summary>
        /// Two modes. A concrete id (neither empty nor "*") resolves to one key, matched first as a
        /// user ID, which selects the primary, and then through FindKeyIndex. That key is returned
        /// only if its algorithm and flags allow the requested use; otherwise the result is null.
        /// An empty id or "*" searches all keys and throws if nothing fits.
        /// </summary>
        private PublicKeyPacket FindUsableKey(string keyId, bool forEncryption, bool forSigning, int usage) {
            TextBuilder2 text = new TextBuilder2();
            text.Assign(keyId);
            if (text.Length() > 0 && !text.TextEquals("*")) {
                int index = HasUserId(keyId) ? 0 : -1;
                if (index <= -1) {
                    index = FindKeyIndex(keyId);
                }
                if (index == 0) {
                    if (PgpHelpers.IsKeyUsageValid(primaryKey.IsReading(), -1, forEncryption, forSigning)) {
                        return primaryKey;
                    }
                } else if (index > 0) {
                    SubkeyBlock subkey = (SubkeyBlock)subkeys[index - 1];
                    // A subkey is skipped when HasEncryptionSubkey() is true. Its own flags are
                    // passed only when IsPrimaryKeyEncrypted() holds; otherwise -1 goes to
                    // IsKeyUsageValid.
                    if (!subkey.HasEncryptionSubkey() &&
                        PgpHelpers.IsKeyUsageValid(subkey.GetSignatureHashAlgorithm(), subkey.IsPrimaryKeyEncrypted() ? subkey.GetPrimaryKeyAlgorithm() : -1, forEncryption, forSigning)) {
                        return subkey.GetSignature();
                    }
                }
                return null;
            }

            text.Clear();
            // Usage 2 picks the newest suitable key; usage 1 or 2 turns on expiry checks; any
            // other value, such as 99, does neither. With expiry checks on, an expired primary
            // stops the whole search, so no subkey can be chosen.
            bool newest = usage == 2;
            bool checkExpiry = newest || usage == 1;
            bool primaryExpired = IsExpired();
            PublicKeyPacket candidate = null;
            if (checkExpiry && primaryExpired) {
                text.Assign(PgpHelpers.GetErrorText(128));
                text.Append(" The primary key is expired.");
                AppendExpiryDiagnostics(text);
                throw new PgpException(128, text.GetString());
            }
            // Primary flags come from the version-6 direct-key signature (-1 when it has no flags)
            // and otherwise from the first user ID block (-1 when it reports none). A remaining 0
            // is passed as -1.
            int primaryFlags = 0;
            if (primaryKey.GetVersion() == 6) {
                SignaturePacket signature = directKeySignatures[0].GetKey();
                primaryFlags = signature.HasKeyFlags() ? signature.GetKeyFlags() : -1;
            }
            if (primaryFlags == 0 && userIds.Count > 0) {
                KeyBlock block = (KeyBlock)userIds[0];
                primaryFlags = block.IsKeyEncrypted() ? block.GetKeyAlgorithm() : -1;
            }
            if (PgpHelpers.IsKeyUsageValid(primaryKey.IsReading(), primaryFlags == 0 ? -1 : primaryFlags, forEncryption, forSigning)) {
                if (newest) {
                    if (!primaryExpired) {
                        candidate = primaryKey;
                    }
                } else if (!(checkExpiry && primaryExpired)) {
                    // For signing, a suitable primary wins at once. For encryption it is only kept
                    // as a fallback, so the first suitable subkey in the loop below is returned in
                    // its place.
                    if (forSigning) {
                        return primaryKey;
                    }
                    candidate = primaryKey;
                }
                if (candidate == null) {
                    text.Assign("The primary key is suitable but expired.");
                    AppendExpiryDiagnostics(text);
                }
            }
            for (int i = 0; i < subkeys.Count; i++) {
                SubkeyBlock subkey = (SubkeyBlock)subkeys[i];
                if (subkey.HasEncryptionSubkey() ||
                    !PgpHelpers.IsKeyUsageValid(subkey.GetSignatureHashAlgorithm(), subkey.IsPrimaryKeyEncrypted() ? subkey.GetPrimaryKeyAlgorithm() : -1, forEncryption, forSigning)) {
                    continue;
                }
                // Expired subkeys add a note to the diagnostic text rather than failing at once,
                // so the final exception can name every rejected subkey.
                if (checkExpiry && subkey.IsExpired()) {
                    text.AppendFormat("The subkey %s is expired.", new object[] { subkey.GetSignatureText() });
                } else if (newest) {
                    PublicKeyPacket key = subkey.GetSignature();
                    // In newest mode the key with the larger GetBytes() creation value wins, and
                    // the primary competes too. For example, a primary with 100 and subkeys with
                    // 200 and 150 give the subkey with 200.
                    if (candidate == null || candidate.GetBytes() < key.GetBytes()) {
                        candidate = key;
                    }
                } else {
                    return subkey.GetSignature();
                }
            }
            if (candidate == null) {
                throw new PgpException(128, PgpHelpers.GetErrorText(128) + " " + text.GetString());
            }
            return candidate;
        }

        /// <summary>
        /// Does nothing when no revocation is certified. With a certified revocation, a time of 0
        /// or flags other than 1 and 3 always count as revoked. With flags 1 or 3 and a real time,
        /// the key counts as revoked unless the revocation's IsKeyNewerThan(time) is true. Either
        /// revoked case throws PgpException 139.
        /// </summary>
        private void EnsureNotRevoked(long time) {
            if (!HasActiveBinding()) {
                return;
            }
            int flags = GetBindingFlags();
            bool revoked;
            if (time == 0L || (flags != 1 && flags != 3)) {
                revoked = true;
            } else {
                RevocableKey revocation = (RevocableKey)revocations[FindRevocationIndex()];
                revoked = !revocation.IsKeyNewerThan(time);
            }
            if (revoked) {
                throw new PgpException(139, "The key is revoked.");
            }
        }

        /// <summary>
        /// Signs a type-24 binding from the primary over the subkey, carrying flags, hash algorithm
        /// and expiration. When flags include 2 or 32, the subkey must be a tag-7 secret subkey
        /// packet. That subkey first makes a type-25 back signature, whose bytes are embedded in
        /// the binding. The signed binding is set on the subkey, and the subkey is appended to this
        /// ring.
        /// </summary>
        private void BindSubkey(SubkeyBlock subkey, SecretKeyPacket signingKey, string passphrase, int flags,
                   byte hashAlgorithm, uint expiration) {
            int version = signingKey.GetVersion();
            SignaturePacket binding = new SignaturePacket();
            binding.SetVersion(version);
            binding.SetSignatureType(24);
            binding.InitializeSubpackets(24);
            binding.EnsureAvailable(flags);
            binding.ReadUInt(hashAlgorithm);
            binding.SetKeyExpirationTime(expiration);
            binding.SetPublicKeyAlgorithm(signingKey.IsReading());
            if ((flags & 2) != 0 || (flags & 32) != 0) {
                PublicKeyPacket subkeyPacket = subkey.GetSignature();
                // The back signature has to be made with the subkey's secret key, so a subkey
                // without a tag-7 packet cannot be used for these flags and PgpException 128 is
                // thrown.
                if (((Packet)subkeyPacket).GetTag() != 7) {
                    throw new PgpException(128, PgpHelpers.GetErrorText(128));
                }
                SecretKeyPacket secretSubkey = (SecretKeyPacket)subkeyPacket;
                SignaturePacket backSignature = new SignaturePacket();
                backSignature.SetVersion(secretSubkey.GetVersion());
                backSignature.SetSignatureType(25);
                backSignature.InitializeSubpackets(25);
                backSignature.SetPublicKeyAlgorithm(secretSubkey.IsReading());
                backSignature.ReadUInt(hashAlgorithm);
                backSignature.SignWithKey(secretSubkey, signingKey, passphrase, secretSubkey);
                binding.SetEmbeddedSignature(((Packet)backSignature).GetBytes(), ((Packet)backSignature).GetLength());
            }
            binding.Sign(signingKey, passphrase, subkey.GetSignature());
            subkey.SetPrimaryKey(binding);
            subkeys.Add(subkey);
        }

        /// <summary>
        /// Unless forced, a non-empty primary text is kept as is. With no user IDs both texts stay
        /// empty, so each unforced call tries again. One user ID becomes the primary with an empty
        /// list of others.
        /// </summary>
        private void RefreshUserIdCache(bool force) {
            if (!force && primaryUserIdText.Length() > 0) {
                return;
            }
            primaryUserIdText.Clear();
            otherUserIdsText.Clear();
            if (userIds.Count <= 0) {
                return;
            }
            if (userIds.Count == 1) {
                KeyBlock only = (KeyBlock)userIds[0];
                primaryUserIdText.Assign(only.GetIdentityName());
                return;
            }
            KeyBlock primary = null;
            // The newest of all user IDs is picked as primary; the others are listed.
            for (int i = 0; i < userIds.Count; i++) {
                KeyBlock block = (KeyBlock)userIds[i];
                // Ties keep the earlier block, because a later one replaces the current pick only
                // when IsNewerThan is true. For example, A, B (newest), C gives primary B and
                // others "A, C".
                if (primary == null || block.IsNewerThan(primary)) {
                    primary = block;
                }
            }
            if (primary == null) {
                return;
            }
            primaryUserIdText.Assign(primary.GetIdentityName());
            for (int i = 0; i < userIds.Count; i++) {
                KeyBlock block = (KeyBlock)userIds[i];
                // The comparison is by reference, so only the chosen block is skipped even when
                // two user IDs have equal names.
                if (ReferenceEquals(block, primary)) {
                    continue;
                }
                if (otherUserIdsText.Length() > 0) {
                    otherUserIdsText.Append(", ");
                }
                otherUserIdsText.Append(block.GetIdentityName());
            }
        }

        private int FindUserIdIndex(string userId) {
            if (!PgpHelpers.IsNullOrEmpty(userId)) {
                return -1;
            }
            TextBuilder2 bracketed = new TextBuilder2();
            bracketed.AppendChar('<');
            bracketed.Append(userId);
            bracketed.AppendChar('>');
            TextBuilder2 text = new TextBuilder2();
            text.Assign(userId);
            // A search text containing "@" after its first character also matches an identity that
            // contains it in angle brackets after position 0, such as "Name <x>" for x. Plain text
            // needs a case-insensitive match of the whole identity.
            bool isEmail = text.IndexOf("@") > 0;
            for (int i = 0; i < userIds.Count; i++) {
                KeyBlock block = (KeyBlock)userIds[i];
                text.Assign(block.GetIdentityName());
                if (text.EqualsIgnoreCase(userId)) {
                    return i;
                }
                if (isEmail && text.IndexOf(bracketed.GetString()) > 0) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns 0 for the primary, i + 1 for subkey i, or -1. Version-6 keys match only when
        /// keyId equals the encoded fingerprint or is a suffix of it. Other versions accept keyId
        /// anywhere inside the fingerprint or the short key ID, ignoring case.
        /// </summary>
        private int FindKeyIndex(string keyId) {
            if (!PgpHelpers.IsNullOrEmpty(keyId)) {
                return -1;
            }
            int version = GetKeyType();
            TextBuilder2 shortId = new TextBuilder2();
            TextBuilder2 fingerprint = new TextBuilder2();
            WriteKeyId(fingerprint);
            if (version == 6) {
                if (fingerprint.EndsWithIgnoreCase(keyId) || fingerprint.EqualsIgnoreCase(keyId)) {
                    return 0;
                }
            } else {
                // The short ID is written with encoding so that it uses the same text form as the
                // fingerprint and as keyId.
                WriteKeyPacket(shortId, true);
                if (fingerprint.ContainsIgnoreCase(keyId) || shortId.ContainsIgnoreCase(keyId)) {
                    return 0;
                }
            }
            for (int i = 0; i < subkeys.Count; i++) {
                SubkeyBlock subkey = (SubkeyBlock)subkeys[i];
                // Each subkey's fingerprint and short ID texts are copied into the reused buffers
                // before the same version-specific test runs.
                fingerprint.Assign(subkey.GetSignatureTextAlt());
                if (version == 6) {
                    if (fingerprint.EndsWithIgnoreCase(keyId) || fingerprint.EqualsIgnoreCase(keyId)) {
                        return i + 1;
                    }
                } else {
                    shortId.Assign(subkey.GetSignatureText());
                    if (fingerprint.ContainsIgnoreCase(keyId) || shortId.ContainsIgnoreCase(keyId)) {
                        return i + 1;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Called by ParseKeyBlock for signatures that follow a subkey packet. Types other than 24,
        /// 25, 40 and 32 are dropped silently. Types 24 and 25 become the binding of the most
        /// recently added subkey, and types 40 and 32 are added to it. A missing primary or an
        /// empty subkey list throws PgpException 119.
        /// </summary>
        private void AddSubkeySignature(SignaturePacket signature) {
            if (!(signature.GetSignatureType() == 24 || signature.GetSignatureType() == 25 ||
                  signature.GetSignatureType() == 40 || signature.GetSignatureType() == 32)) {
                return;
            }
            if (primaryKey == null) {
                throw new PgpException(119, "Missing Primary key packet.");
            }
            if (subkeys.Count <= 0) {
                throw new PgpException(119, "Missing User Id packet.");
            }
            SubkeyBlock subkey = (SubkeyBlock)subkeys[subkeys.Count - 1];
            if (signature.GetSignatureType() == 24 || signature.GetSignatureType() == 25) {
                subkey.SetPrimaryKey(signature);
            } else {
                subkey.AddSubkey(signature);
            }
        }

        /// <summary>
        /// Wraps the signature with the given state; parsed signatures use 0, and signatures made
        /// by CreateKey and AddRevoker use 2.
        /// </summary>
        private void AddDirectKeySignature(SignaturePacket signature, int state) {
            if (primaryKey == null) {
                throw new PgpException(119, "Missing Primary key packet.");
            }
            DirectKeyBinding binding = new DirectKeyBinding(signature);
            binding.SetState(state);
            directKeySignatures.Add(binding);
        }

        /// <summary>
        /// Only types 16 through 19 are kept, and they attach to the most recently parsed user ID.
        /// When the first 8 issuer bytes equal this primary's key ID the signature replaces the
        /// block's key signature; any other issuer's signature is appended.
        /// </summary>
        private void AddUserIdSignature(SignaturePacket signature) {
            if (signature.GetSignatureType() < 16 || signature.GetSignatureType() > 19) {
                return;
            }
            if (primaryKey == null) {
                throw new PgpException(119, "Missing Primary key packet.");
            }
            if (userIds.Count <= 0) {
                throw new PgpException(119, "Missing User Id packet.");
            }
            KeyBlock block = (KeyBlock)userIds[userIds.Count - 1];
            TextBuilder2 keyIdText = new TextBuilder2();
            primaryKey.WriteKeyId(keyIdText);
            if (keyIdText.EqualsBytes(signature.GetIssuerKeyId(), 8)) {
                block.ReplaceKey(signature, 0);
            } else {
                block.AppendSubkey(signature, 0);
            }
        }

        /// <summary>
        /// The "Expired at" value repeats IsExpired's sum, creation plus expiration times 1000, so
        /// the message shows the same values the expiry test used.
        /// </summary>
        private void AppendExpiryDiagnostics(TextBuilder2 output) {
            output.Append("\nFingerprint: ");
            WriteKeyId(output);
            long created = primaryKey.GetBytes();
            output.Append(", CreationTime: ");
            output.AppendNumber(created);
            long expiration = GetExpirationSeconds();
            output.Append(", KeyExpirationTime: ");
            output.AppendNumber(expiration);
            output.Append(", Now: ");
            output.AppendNumber(PgpHelpers.GetNowUnixTime());
            output.Append(", Expired at: ");
            output.AppendNumber(created + expiration * 1000L);
        }

        /// <summary>
        /// Reads packets and groups them into rings with a state machine: 0 starts a ring, 1 and 7
        /// read leading revocations, 2 reads direct-key signatures, 3 and 4 read user IDs, 5 reads
        /// user attributes, and 6 reads subkeys. A packet that ends a group is handled again in the
        /// next state through i--. Packets with tag 12 are ignored everywhere.
        /// </summary>
        public static void ParseKeyBlock(byte[] data, int length, ObjectList2 results, bool lenient, StringList3 errors) {
            if (data == null || length <= 0) {
                return;
            }
            ObjectList2 packets = new ObjectList2();
            PacketParser.ReadPackets(packets, data, length);
            if (packets.Count <= 0) {
                return;
            }
            int state = 0;
            KeyRing2 keyRing = null;
            TextBuilder2 error = new TextBuilder2();
            for (int i = 0; i < packets.Count; i++) {
                Packet packet = (Packet)packets[i];
                if (packet.GetTag() == 12) {
                    continue;
                }
                try {
                    switch (state) {
                        case 0:
                            // The previous ring is finished once the next one starts; the last
                            // ring is handled after the loop.
                            if (keyRing != null) {
                                results.Add(keyRing);
                            }
                            keyRing = new KeyRing2();
                            if (packet.GetTag() == 6 || packet.GetTag() == 5) {
                                keyRing.primaryKey = packet.GetTag() == 6 ? new PublicKeyPacket() : new SecretKeyPacket();
                                ((Packet)keyRing.primaryKey).AppendBytes(packet.GetBytes(), packet.GetLength());
                                state = 1;
                            } else if (packet.GetTag() == 2) {
                                // A ring that starts with a signature packet gets no primary.
                                // State 7 records its leading revocations and then moves to subkey
                                // parsing, so the result is a bare revocation ring.
                                state = 7;
                                i--;
                            } else {
                                error.Assign("Invalid key data. Unexpected packet type.");
                                if (lenient) {
                                    break;
                                }
                                throw new PgpException(117, error.GetString());
                            }
                            break;
                        case 1:
                        case 7:
                            if (packet.GetTag() == 2) {
                                SignaturePacket signature = (SignaturePacket)packet;
                                // A type-31 signature begins the direct-key group and is handled
                                // again in state 2. Any other signature here is a revocation of
                                // the primary.
                                if (signature.GetSignatureType() == 31) {
                                    state = 2;
                                    i--;
                                    break;
                                }
                                RevocableKey revocation = new RevocableKey();
                                revocation.Initialize(keyRing.primaryKey, signature);
                                keyRing.revocations.Add(revocation);
                                if (state == 7) {
                                    state = 6;
                                }
                            } else {
                                // Version-3 primaries skip state 2 and go straight to user IDs.
                                if (keyRing.primaryKey != null && keyRing.primaryKey.GetVersion() == 3) {
                                    state = 3;
                                } else {
                                    state = 2;
                                }
                                i--;
                            }
                            break;
                        case 2:
                            if (packet.GetTag() == 2) {
                                SignaturePacket signature = (SignaturePacket)packet;
                                if (signature.GetSignatureType() == 31) {
                                    keyRing.AddDirectKeySignature(signature, 0);
                                } else {
                                    throw new PgpException(117, "Invalid key data. Expect direct signature package.");
                                }
                            } else {
                                // Version-6 keys enter state 4, where user IDs are optional; older
                                // versions enter state 3, which requires at least one user ID.
                                if (keyRing.primaryKey != null && keyRing.primaryKey.GetVersion() == 6) {
                                    state = 4;
                                } else {
                                    state = 3;
                                }
                                i--;
                            }
                            break;
                        case 3:
                        case 4:
                            if (packet.GetTag() == 13) {
                                KeyBlock block = new KeyBlock();
                                block.CopyIdentity((UserIdPacket)packet);
                                keyRing.userIds.Add(block);
                                state = 4;
                            } else if (state != 3 && packet.GetTag() == 2) {
                                keyRing.AddUserIdSignature((SignaturePacket)packet);
                            } else {
                                if (state == 3) {
                                    error.Assign("Invalid key data. Expected User Id packet.");
                                    if (lenient) {
                                        break;
                                    }
                                    throw new PgpException(117, error.GetString());
                                }
                                state = 5;
                                i--;
                            }
                            break;
                        case 5:
                            if (packet.GetTag() == 17) {
                                KeyOwnerInfo owner = new KeyOwnerInfo();
                                owner.SetOwner((UserAttributePacket)packet);
                                keyRing.userAttributes.Add(owner);
                            } else if (packet.GetTag() == 2) {
                                // The latest user attribute must already exist; a signature seen
                                // in state 5 before any attribute fails with the list indexer
                                // rather than a PgpException.
                                KeyOwnerInfo owner = (KeyOwnerInfo)keyRing.userAttributes[keyRing.userAttributes.Count - 1];
                                owner.AddKey((SignaturePacket)packet);
                            } else if (packet.GetTag() == 13) {
                                state = 4;
                                i--;
                            } else {
                                state = 6;
                                i--;
                            }
                            break;
                        case 6:
                            if (packet.GetTag() == 14 || packet.GetTag() == 7) {
                                SubkeyBlock subkey = new SubkeyBlock();
                                subkey.SetSignature((PublicKeyPacket)packet);
                                keyRing.subkeys.Add(subkey);
                            } else if (packet.GetTag() == 2) {
                                keyRing.AddSubkeySignature((SignaturePacket)packet);
                            } else {
                                // Any packet that is not a subkey or a signature ends the current
                                // ring and starts the next one at state 0.
                                state = 0;
                                i--;
                            }
                            break;
                    }
                }
                catch (PgpException ex) {
                    if (!lenient) {
                        throw ex;
                    }
                    error.Append(ex.GetErrorMessage());
                }
                // In lenient mode, after an error the loop skips forward to the next tag 6 or 5
                // packet. It first steps past the current packet if it failed in state 0, and the
                // i-- makes the loop handle that primary next. The failed ring is reported and
                // dropped only when such a packet is found; at the end of the list, it is left for
                // the final completeness check.
                if (lenient && error.Length() > 0) {
                    i += (state == 0) ? 1 : 0;
                    while (i < packets.Count) {
                        packet = (Packet)packets[i];
                        if (packet.GetTag() == 6 || packet.GetTag() == 5) {
                            i--;
                            break;
                        }
                        i++;
                    }
                    if (i != packets.Count) {
                        ReportLoadError(keyRing, error.GetString(), errors);
                        keyRing = null;
                    }
                    state = 0;
                    error.Clear();
                }
            }
            // The final ring is kept when it has a primary newer than version 4, or when parsing
            // reached state 3 or later. A ring without a primary counts as version 4, so it needs
            // state 3. For example, a version-4 key that ends in state 1 is rejected.
            bool complete = keyRing != null &&
                            (keyRing.GetKeyType() > 4 || state >= 3) &&
                            (keyRing.GetKeyType() != 6 || state >= 1);
            if (complete) {
                results.Add(keyRing);
            } else if (lenient) {
                ReportLoadError(keyRing, "Invalid key data.", errors);
            } else {
                throw new PgpException(117, "Invalid key data.");
            }
        }

        /// <summary>
        /// Exports one ring with strict checks, so a missing primary or missing user IDs throws
        /// before anything is written.
        /// </summary>
        public static void ExportKeyBlock(KeyRing2 keyRing, TextBuilder2 output) {
            ObjectList2 packets = new ObjectList2();
            CollectPackets(keyRing, true, packets);
            PacketParser.WritePackets(packets, output);
        }

        /// <summary>
        /// All rings are collected into one packet list and written in a single pass; a null or
        /// empty list writes nothing.
        /// </summary>
        public static void ExportKeyRings(ObjectList2 keyRings, TextBuilder2 output) {
            if (keyRings == null || keyRings.Count <= 0) {
                return;
            }
            ObjectList2 packets = new ObjectList2();
            for (int i = 0; i < keyRings.Count; i++) {
                CollectPackets((KeyRing2)keyRings[i], true, packets);
            }
            PacketParser.WritePackets(packets, output);
        }

        /// <summary>
        /// Lists packets in the same order ParseKeyBlock reads them: primary, revocations,
        /// direct-key signatures, then each user ID, each user attribute and each subkey, each
        /// followed by its signatures. Strict mode requires a primary and, below version 6, at
        /// least one user ID. The user ID check runs after earlier packets were already added to
        /// the list.
        /// </summary>
        public static void CollectPackets(KeyRing2 keyRing, bool strict, ObjectList2 packets) {
            if (strict && keyRing.primaryKey == null) {
                throw new PgpException(118, "Invalid key structure. Key must has primary key packet.");
            }
            packets.Add(keyRing.primaryKey);
            for (int i = 0; i < keyRing.revocations.Count; i++) {
                RevocableKey revocation = (RevocableKey)keyRing.revocations[i];
                packets.Add(revocation.GetKey());
            }
            for (int i = 0; i < keyRing.directKeySignatures.Count; i++) {
                packets.Add(keyRing.directKeySignatures[i].GetKey());
            }
            if (strict && keyRing.userIds.Count <= 0 && keyRing.GetKeyType() < 6) {
                throw new PgpException(118, "Invalid key structure. Key must has one user id packet at least.");
            }
            for (int i = 0; i < keyRing.userIds.Count; i++) {
                KeyBlock block = (KeyBlock)keyRing.userIds[i];
                packets.Add(block.GetIdentity());
                block.CollectSubpackets(packets);
            }
            for (int i = 0; i < keyRing.userAttributes.Count; i++) {
                KeyOwnerInfo owner = (KeyOwnerInfo)keyRing.userAttributes[i];
                packets.Add(owner.GetOwner());
                owner.CollectKeys(packets);
            }
            for (int i = 0; i < keyRing.subkeys.Count; i++) {
                SubkeyBlock subkey = (SubkeyBlock)keyRing.subkeys[i];
                packets.Add(subkey.GetSignature());
                subkey.CollectSubkeys(packets);
            }
        }

        /// <summary>
        /// Generates a new secret primary and, if needed, a subkey. Version 6 with algorithm 1
        /// never uses a separate encryption subkey. A subkey is created when the algorithm is one
        /// of those listed and flags include 4 or 8. For example, flags 15 leave 3 on the primary
        /// and give 12 to the subkey. userId must not be null, because its Length is read.
        /// </summary>
        public static KeyRing2 CreateKey(int version, string userId, string passphrase, int flags, byte hashAlgorithm, byte symmetricAlgorithm,
                  byte algorithm, int curveId,
                  byte subkeyAlgorithm, int subkeyCurveId, int keySize, int subkeySize, uint expiration, bool separateEncryptionKey, int aeadAlgorithm,
                  Argon2Parameters argon2) {
            KeyRing2 keyRing = new KeyRing2();
            if (version == 6 && algorithm == 1) {
                separateEncryptionKey = false;
            }
            bool encryptsBySubkey = algorithm == 17 || algorithm == 19 || algorithm == 22 || algorithm == 27 ||
                                    algorithm == 28 || (algorithm == 1 && separateEncryptionKey);
            bool needsSubkey = encryptsBySubkey && ((flags & 4) != 0 || (flags & 8) != 0);
            SecretKeyPacket secretKey = new SecretKeyPacket();
            keyRing.primaryKey = secretKey;
            object keyParameters = PgpHelpers.LoadPublicKey(algorithm, keySize, curveId);
            secretKey.SetPublicKeyParameters(algorithm, keyParameters);
            secretKey.SetSymmetricAlgorithm(symmetricAlgorithm);
            secretKey.SetVersion(version);
            // Version-3 keys store their expiration on the key itself in days, because they have
            // no signature that carries it.
            if (version == 3) {
                secretKey.SetExpirationDays(PgpHelpers.SecondsToDays(expiration));
            }
            bool usesCurve = algorithm == 19 || algorithm == 22 || algorithm == 25 || algorithm == 26 ||
                             algorithm == 27 || algorithm == 28;
            if (usesCurve) {
                secretKey.SetCurveId(curveId);
            }
            // With Argon2 parameters, the key is marked with usage 253, the AEAD algorithm is set,
            // and the parameters go to the object that StartReading() returns, all before
            // EncryptSecretData applies the passphrase.
            if (argon2 != null) {
                secretKey.SetUsage(253);
                secretKey.SetAeadAlgorithm(aeadAlgorithm);
                secretKey.StartReading().SetArgon2Parameters(argon2.Iterations, argon2.Parallelism, argon2.MemoryExponent);
            }
            secretKey.EncryptSecretData(passphrase);
            // Version-6 keys put their flags and expiration on a self-made type-31 direct-key
            // signature, stored with state 2. This is the entry that directKeySignatures[0] reads
            // elsewhere.
            if (version == 6) {
                SignaturePacket directSignature = new SignaturePacket();
                directSignature.SetVersion(version);
                directSignature.SetSignatureType(31);
                directSignature.PopulateSubpackets(19, true);
                directSignature.EnsureAvailable(needsSubkey ? flags & ~12 : flags);
                directSignature.SetKeyExpirationTime(expiration);
                directSignature.ReadUInt(hashAlgorithm);
                directSignature.SetPublicKeyAlgorithm(secretKey.IsReading());
                directSignature.Sign(secretKey, passphrase, secretKey);
                keyRing.AddDirectKeySignature(directSignature, 2);
            }
            // A user ID is added whenever one is given and always for versions before 6, since
            // CollectPackets requires one for them; a version-6 key with an empty userId has no
            // user ID.
            bool addUserId = userId.Length > 0 || version < 6;
            if (needsSubkey) {
                if (addUserId) {
                    keyRing.AddUserIdInternal(userId, (SecretKeyPacket)keyRing.primaryKey, passphrase, flags & ~12, hashAlgorithm, expiration);
                }
                SubkeyBlock subkey = CreateSubkey(passphrase, subkeyAlgorithm, subkeyCurveId, subkeySize, expiration, secretKey);
                keyRing.BindSubkey(subkey, (SecretKeyPacket)keyRing.primaryKey, passphrase, flags & 12, hashAlgorithm, expiration);
            } else if (addUserId) {
                keyRing.AddUserIdInternal(userId, (SecretKeyPacket)keyRing.primaryKey, passphrase, flags, hashAlgorithm, expiration);
            }
            return keyRing;
        }

        /// <summary>
        /// In FIPS mode only RSA algorithms and the values 17, 18 and 19 may be used; anything else
        /// throws PgpException 109 before any key material is generated. The subkey's packet is
        /// created with the primary passed in and protected with the given passphrase.
        /// </summary>
        public static SubkeyBlock CreateSubkey(string passphrase, byte algorithm, int curveId, int keySize, uint expiration, SecretKeyPacket primaryKey) {
            if (CryptoSettings.FipsMode) {
                bool allowed = PgpHelpers.IsRsaKeyAlgorithm(algorithm) || algorithm == 17 ||
                               algorithm == 19 || algorithm == 18;
                if (!allowed) {
                    throw new PgpException(109,
                                  "Unsupported subkey algorithm: " +
                                  PgpHelpers.GetPublicKeyName(algorithm) + " in FIPS compliant mode.");
                }
            }
            SubkeyBlock subkey = new SubkeyBlock();
            object keyParameters = PgpHelpers.LoadPublicKey(algorithm, keySize, curveId);
            subkey.CreateSignature(curveId, keyParameters, algorithm, expiration, passphrase, primaryKey);
            return subkey;
        }

        /// <summary>
        /// Appends "Failed to load key." with the detail and, when it can be read, the ring's
        /// encoded key ID. Errors while reading the ID are swallowed so that reporting never
        /// interrupts lenient parsing.
        /// </summary>
        private static void ReportLoadError(KeyRing2 keyRing, string detail, StringList3 errors) {
            TextBuilder2 keyId = new TextBuilder2();
            TextBuilder2 message = new TextBuilder2();
            if (keyRing != null && !keyRing.IsEmpty()) {
                try {
                    keyRing.WriteKeyPacket(keyId, true);
                }
                catch (Exception) {
                }
            }
            message.Assign("Failed to load key. ");
            message.Append(detail);
            if (keyId.Length() > 0) {
                message.Append(" Key Id: ");
                message.AppendRange(keyId.GetString(), keyId.Length());
            }
            errors.AddEntry(message.GetString(), message.Length());
        }
    }
}
