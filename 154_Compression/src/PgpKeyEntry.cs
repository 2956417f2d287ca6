/*
 * Holds one subkey packet together with the signatures that bind it: a single primary signature
 * filled by SetPrimaryPacket and an ordered list of further signatures added by AddSubkey.
 * ValidateSubkeys checks those signatures against a primary key and records the outcome in a state
 * field: 1 before checking, 2 once verified and 4 when the primary signature is empty. Later calls
 * return at once when the state is 2 or 4. Key ID and fingerprint text are hex-encoded into
 * per-instance buffers that are cleared on each call. CopyFrom and CopyTo rebuild the key and
 * signatures in fresh packet objects, choosing secret or public subkey packets by the source tag
 * and the caller's flags.
 */
using System;

namespace Compression
{
    /// <summary>
    /// PgpKeyEntry 类封装一个 PGP 子密钥及其相关的签名数据包。
    /// </summary>
    internal sealed class PgpKeyEntry : AmqpEndpoint, ICloneable
    {
        // 签名的验证状态。
        private int state;
        // 子密钥数据包。
        private PublicKeyPacket key;
        // 主签名数据包。
        private SignaturePacket primarySignature = new SignaturePacket();
        // 其余签名数据包的集合。
        private HeaderCollection subkeySignatures = new HeaderCollection();
        // 存储密钥ID文本的临时数据。
        private TextBuffer keyIdBuffer = new TextBuffer();
        // 存储指纹文本的临时数据。
        private TextBuffer fingerprintBuffer = new TextBuffer();

        /// <summary>
        /// PgpKeyEntry 类的构造函数。初始化验证状态和主签名数据包。
        /// </summary>
        public PgpKeyEntry()
        {
            // 设置验证状态为1。
            state = 1;
            // 初始化主签名数据包的内部状态。
            ((Packet)primarySignature).Reset();
            // 将密钥设置为null。
            this.key = null;
        }

        /// <summary>
        /// 设置子密钥数据包。
        /// 如果数据包标记为7，则使用 SecretSubkeyPacket 存储，否则使用 PublicSubkeyPacket。
        /// </summary>
        /// <param name="source">要复制的密钥数据包。</param>
        public void SetKey(PublicKeyPacket source)
        {
            // A source tag of 7 gets a SecretSubkeyPacket and any other tag gets a
            // PublicSubkeyPacket; either way a fresh packet is built and filled from source, so
            // the entry never holds the caller's packet object itself.
            bool isPublic = !(((Packet)source).GetTag() == 7);
            if (!isPublic)
            {
                this.key = new SecretSubkeyPacket();
            }
            else
            {
                this.key = new PublicSubkeyPacket();
            }
            this.key.CopyState(source);
        }

        /// <summary>
        /// 获取子密钥数据包。
        /// </summary>
        /// <returns>返回设置的密钥数据包。</returns>
        public PublicKeyPacket GetKey()
        {
            // Null until SetKey, CopyFrom, or a CopyTo from an entry that has a key has run on
            // this instance.
            PublicKeyPacket result = this.key;
            return result;
        }

        /// <summary>
        /// 将给定签名数据包的内容复制到主签名数据包中。
        /// </summary>
        /// <param name="packet">要复制的签名数据包。</param>
        public void SetPrimaryPacket(SignaturePacket packet)
        {
            // The source's body bytes are appended to the packet created at construction, so the
            // entry keeps its own bytes rather than a reference to packet.
            primarySignature.Append(packet.GetBody(), ((Packet)packet).GetLength());
        }

        /// <summary>
        /// 检查主签名数据包是否含有密钥标志。
        /// </summary>
        /// <returns>如果含有密钥标志，则返回true，否则返回false。</returns>
        public bool IsPrimaryUsable()
        {
            bool result = primarySignature.HasKeyFlags();
            return result;
        }

        /// <summary>
        /// 获取主签名数据包的密钥标志。
        /// </summary>
        /// <returns>返回密钥标志（int类型）。</returns>
        public int GetPrimaryValue()
        {
            int result = primarySignature.GetKeyFlags();
            return result;
        }

        /// <summary>
        /// 将签名数据包添加到集合中。
        /// </summary>
        /// <param name="packet">要添加的签名数据包。</param>
        public void AddSubkey(SignaturePacket packet)
        {
            subkeySignatures.Add(packet);
        }

        /// <summary>
        /// 将非空的主签名数据包以及集合中的所有签名数据包添加到给定集合中。
        /// </summary>
        /// <param name="packets">目标集合。</param>
        public void CollectPackets(HeaderCollection packets)
        {
            int index;
            Packet packet;
            // An empty primary signature is left out, so the output may start with a further
            // signature; otherwise the primary comes first and the list follows in insertion
            // order. The instances themselves are added, not copies, so changes made through
            // packets reach this entry.
            bool isEmpty = BlockFactory.IsEmpty(primarySignature);
            if (!isEmpty)
            {
                packets.Add(primarySignature);
            }
            for (index = 0; index < subkeySignatures.Count; index++)
            {
                packet = (Packet)subkeySignatures[index];
                packets.Add(packet);
            }
        }

        /// <summary>
        /// 获取密钥ID的文本形式。
        /// </summary>
        /// <returns>返回密钥ID文本（string类型）。</returns>
        public string ExportArmored()
        {
            // The cached buffer is cleared first so text from an earlier call is not kept; the raw
            // ID goes to a temporary buffer and only its hex form lands in keyIdBuffer. A key must
            // have been set, as key is dereferenced directly.
            keyIdBuffer.Clear();
            TextBuffer keyId = new TextBuffer();
            key.WriteKeyId(keyId);
            PgpUtil.ToHex(keyId.GetBytes(), keyId.GetLength(), keyIdBuffer);
            string result = keyIdBuffer.ToText();
            return result;
        }

        /// <summary>
        /// 将密钥保存到指定的密钥文件。
        /// </summary>
        /// <param name="path">密钥文件路径（string类型）。</param>
        /// <param name="output">输出流（TextBuffer类实例）。</param>
        public void WriteUserId(string path, TextBuffer output)
        {
            key.SaveToKeyFile(path, output);
        }

        /// <summary>
        /// 获取密钥指纹的文本形式。
        /// </summary>
        /// <returns>返回指纹文本（string类型）。</returns>
        public string ExportArmoredAlt()
        {
            // Same pattern as ExportArmored, but with the fingerprint computed by the key packet
            // and cached in fingerprintBuffer.
            fingerprintBuffer.Clear();
            TextBuffer fingerprint = new TextBuffer();
            key.ComputeFingerprint(fingerprint);
            PgpUtil.ToHex(fingerprint.GetBytes(), fingerprint.GetLength(), fingerprintBuffer);
            string result = fingerprintBuffer.ToText();
            return result;
        }

        /// <summary>
        /// 获取密钥数据包的 IsCritical 值。
        /// </summary>
        /// <returns>返回该值（int类型）。</returns>
        public int GetKeyAlgorithm()
        {
            int result = key.IsCritical();
            return result;
        }

        /// <summary>
        /// 获取密钥数据包的 GetLength 值。
        /// </summary>
        /// <returns>返回该值（long类型）。</returns>
        public long GetKeyLifetime()
        {
            // IsExpired uses this GetLength result as the base time to which it adds the
            // expiration.
            long result = key.GetLength();
            return result;
        }

        /// <summary>
        /// 获取主签名数据包中的密钥过期时间。
        /// </summary>
        /// <returns>返回密钥过期时间（uint类型）。</returns>
        public uint GetPrimaryExpiration()
        {
            uint result = primarySignature.GetKeyExpirationTime();
            return result;
        }

        /// <summary>
        /// 使用主公钥验证由其签发的各个签名数据包；已处理过时不再验证。
        /// </summary>
        /// <param name="primaryKey">主公钥数据包（PublicKeyPacket类实例）。</param>
        public void ValidateSubkeys(PublicKeyPacket primaryKey)
        {
            TextBuffer keyId;
            int index;
            SignaturePacket signature;
            // States 2 and 4 mean an earlier call already finished, so nothing is verified again,
            // even if primaryKey differs.
            bool skip = state == 2 || state == 4;
            if (!skip)
            {
                // An empty primary signature leaves nothing to verify; state 4 records that, and
                // the list of further signatures is not examined in that case.
                skip = !BlockFactory.IsEmpty(primarySignature);
                if (!skip)
                {
                    state = 4;
                }
                else
                {
                    // The primary key's ID is written once and compared with the first 8 bytes of
                    // each signature's issuer ID.
                    keyId = new TextBuffer();
                    primaryKey.WriteKeyId(keyId);
                    skip = !keyId.Matches(primarySignature.GetIssuerKeyId(), 8);
                    bool matched = !skip;
                    if (!skip)
                    {
                        // A primary signature whose issuer matches must verify over primaryKey and
                        // this subkey; a false result raises error 119 instead of returning.
                        skip = primarySignature.VerifyPacket(primaryKey, (Packet)key);
                        if (!skip)
                        {
                            throw new PgpException(119, "Subkey signature is not valid.");
                        }
                    }
                    for (index = 0; index < subkeySignatures.Count; index++)
                    {
                        signature = (SignaturePacket)subkeySignatures[index];
                        // Signatures naming another issuer are skipped without verification. Each
                        // matching one must verify, and the first failure throws before the state
                        // is set, so a later call checks again.
                        skip = !keyId.Matches(signature.GetIssuerKeyId(), 8);
                        if (!skip)
                        {
                            matched = true;
                            skip = signature.VerifyPacket(primaryKey, (Packet)key);
                            if (!skip)
                            {
                                throw new PgpException(119, "Subkey signature is not valid.");
                            }
                        }
                    }
                    // With no signature naming the primary key as issuer, the primary signature
                    // itself must verify, so state 2 proves that a signature was verified.
                    if (!matched && !primarySignature.VerifyPacket(primaryKey, (Packet)key))
                    {
                        throw new PgpException(119, "Subkey signature is not valid.");
                    }
                    state = 2;
                }
            }
        }

        /// <summary>
        /// 检查是否存在签名类型为40（子密钥撤销）的签名数据包。
        /// </summary>
        /// <returns>如果存在，则返回true，否则返回false。</returns>
        public bool HasRevokedSubkey()
        {
            SignaturePacket signature;
            bool revoked;
            // Only the further signatures are scanned; the primary signature is never checked
            // here, and the first type-40 match ends the loop.
            for (int i = 0; i < subkeySignatures.Count; i++)
            {
                signature = (SignaturePacket)subkeySignatures[i];
                if (signature.GetSignatureType() == 40)
                {
                    revoked = true;
                    return revoked;
                }
            }
            revoked = false;
            return revoked;
        }

        /// <summary>
        /// 检查密钥是否已过期。
        /// </summary>
        /// <returns>如果密钥已过期，则返回true，否则返回false。</returns>
        public bool IsExpired()
        {
            // The expiration is treated as seconds and scaled by 1000 against the millisecond
            // clock. For example, base 1,000,000 and expiration 3600 give a threshold of
            // 4,600,000, and the key counts as expired once the clock passes it. An expiration of
            // 0 always gives false.
            long created = GetKeyLifetime();
            long expiration = GetPrimaryExpiration();
            bool expired = expiration > 0 && PgpUtil.GetCurrentTimeMillis() > created + expiration * 1000;
            return expired;
        }

        /// <summary>
        /// 从另一个PgpKeyEntry实例复制状态，包括密钥和签名数据包，并为密钥设置密码短语。
        /// </summary>
        /// <param name="source">要复制的PgpKeyEntry实例。</param>
        /// <param name="passphrase">密码短语（string类型）。</param>
        public void CopyFrom(PgpKeyEntry source, string passphrase)
        {
            // The state is copied too, so an entry copied after validation is not checked again.
            state = source.state;
            SecretSubkeyPacket secretKey;
            int index;
            SignaturePacket copy, original;
            // Any source key becomes a SecretSubkeyPacket regardless of its tag and gets the
            // passphrase; with no source key, this entry's key is left as it was.
            bool noKey = source.key == null;
            if (!noKey)
            {
                this.key = new SecretSubkeyPacket();
                secretKey = (SecretSubkeyPacket)key;
                secretKey.CopyFrom(source.key);
                secretKey.SetPassphrase(passphrase);
            }
            // Signatures are appended after any this entry already holds, each as a new packet
            // filled from the original's bytes, so the two entries share no signature objects.
            SetPrimaryPacket(source.primarySignature);
            for (index = 0; index < source.subkeySignatures.Count; index++)
            {
                copy = new SignaturePacket();
                original = (SignaturePacket)source.subkeySignatures[index];
                copy.Append(original.GetBody(), original.GetLength());
                subkeySignatures.Add(copy);
            }
        }

        /// <summary>
        /// 创建当前PgpKeyEntry实例的副本。
        /// </summary>
        /// <returns>返回当前实例的克隆（object类型）。</returns>
        public override object Clone()
        {
            // Passing false keeps a tag-7 key as a SecretSubkeyPacket in the clone, instead of
            // turning it into a public one.
            PgpKeyEntry copy = new PgpKeyEntry();
            CopyTo(copy, false);
            object result = copy;
            return result;
        }

        /// <summary>
        /// 复制当前PgpKeyEntry实例的内容到另一个实例，包括密钥和签名数据包。
        /// </summary>
        /// <param name="target">目标PgpKeyEntry实例。</param>
        /// <param name="asPublic">为true时，标记为7的密钥以PublicSubkeyPacket形式复制（bool类型）。</param>
        public void CopyTo(PgpKeyEntry target, bool asPublic)
        {
            // The target's state is overwritten first, so validation results carry over with the
            // data.
            target.state = this.state;
            int tag, index;
            SignaturePacket copy, original;
            bool skip = this.key == null;
            if (!skip)
            {
                // Three cases apply. Tag 7 with asPublic gives a PublicSubkeyPacket filled by
                // CopyFrom, tag 7 without it gives a SecretSubkeyPacket filled by CopyState, and
                // any other tag gives a PublicSubkeyPacket. With no key here, the target keeps its
                // existing key.
                tag = ((Packet)key).GetTag();
                skip = !(tag == 7);
                if (!skip)
                {
                    skip = !asPublic;
                    if (!skip)
                    {
                        target.key = new PublicSubkeyPacket();
                        target.key.CopyFrom(key);
                    }
                    else
                    {
                        target.key = new SecretSubkeyPacket();
                        target.key.CopyState((SecretSubkeyPacket)key);
                    }
                }
                else
                {
                    target.key = new PublicSubkeyPacket();
                    target.key.CopyState(key);
                }
            }
            // Signatures are copied into new packets and appended to the target's own, so the
            // target and this entry share no signature objects.
            target.SetPrimaryPacket(primarySignature);
            for (index = 0; index < subkeySignatures.Count; index++)
            {
                copy = new SignaturePacket();
                original = (SignaturePacket)subkeySignatures[index];
                copy.Append(original.GetBody(), original.GetLength());
                target.subkeySignatures.Add(copy);
            }
        }
    }
}
