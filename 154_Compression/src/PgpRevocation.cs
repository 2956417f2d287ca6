/*
 * Holds one revocation signature and, optionally, the public key it covers, each copied by bytes
 * into packets the instance owns. ValidateRevocation checks the signature against a primary key
 * and records the result in a state field: 1 after SetPackets, 2 once verified, 4 for an empty
 * signature and 0 when the issuer ID does not match. The accessors read fields of the signature,
 * such as its type, issuer ID, revocation key fingerprint, reason code and reason, with hex text
 * cached in per-instance buffers.
 */
using System;

namespace Compression
{
    /// <summary>
    /// PgpRevocation 类封装 PGP 撤销签名及其所属的公钥。
    /// </summary>
    internal sealed class PgpRevocation : AmqpEndpoint, ICloneable
    {
        // 撤销签名的验证状态。
        private int state;

        // 公钥数据包。
        private PublicKeyPacket publicKey = new PublicKeyPacket();

        // 撤销签名数据包。
        private SignaturePacket signature = new SignaturePacket();

        // 存储撤销密钥指纹文本的临时数据。
        private TextBuffer fingerprintBuffer = new TextBuffer();

        // 存储签发者密钥ID文本的临时数据。
        private TextBuffer keyIdBuffer = new TextBuffer();

        /// <summary>
        /// PgpRevocation 类的构造函数。初始化验证状态以及签名和公钥数据包。
        /// </summary>
        public PgpRevocation()
        {
            state = 1;
            ((Packet)signature).Reset();
            ((Packet)publicKey).Reset();
        }

        /// <summary>
        /// 设置撤销信息的公钥和签名数据包。
        /// </summary>
        /// <param name="key">公钥（PublicKeyPacket 类实例），如果无则为 null。</param>
        /// <param name="packet">签名数据包（SignaturePacket 类实例）。</param>
        internal void SetPackets(PublicKeyPacket key, SignaturePacket packet)
        {
            // A null key leaves the key packet as it was; both bodies are appended, and the state
            // returns to 1 so the new content is validated again.
            bool noKey = key == null;
            if (!noKey)
            {
                publicKey.Append(key.GetBody(), key.GetLength());
            }
            signature.Append(packet.GetBody(), packet.GetLength());
            state = 1;
        }

        /// <summary>
        /// 检查撤销签名类型是否为 32（密钥撤销）。
        /// </summary>
        /// <returns>如果签名类型为 32，则返回 true，否则返回 false。</returns>
        public bool HasRevocationFlag()
        {
            bool result = (signature.GetSignatureType() == 32);
            return result;
        }

        /// <summary>
        /// 获取签名数据包。
        /// </summary>
        /// <returns>返回签名数据包（SignaturePacket 类）。</returns>
        public SignaturePacket GetSignaturePacket()
        {
            SignaturePacket result = signature;
            return result;
        }

        /// <summary>
        /// 获取撤销密钥指纹的文本形式。
        /// </summary>
        /// <returns>返回指纹文本（string 类型）。</returns>
        public string ExportArmored()
        {
            fingerprintBuffer.Clear();
            TextBuffer fingerprint = new TextBuffer();
            // The fingerprint bytes come from the signature itself, not from publicKey, and the
            // buffer is cleared first so each call returns only the current value.
            fingerprint.AppendBytes(signature.GetRevocationKeyFingerprint());
            PgpUtil.ToHex(fingerprint.GetBytes(), fingerprint.GetLength(), fingerprintBuffer);
            string result = fingerprintBuffer.ToText();
            return result;
        }

        /// <summary>
        /// 设置撤销信息的验证状态。
        /// </summary>
        /// <param name="value">验证状态（int 类型）。</param>
        public void SetState(int value)
        {
            state = value;
        }

        /// <summary>
        /// 将签发者密钥ID写入指定的流。
        /// </summary>
        /// <param name="output">目标流（TextBuffer 类实例）。</param>
        public void WriteSignature(TextBuffer output)
        {
            // Exactly 8 bytes of the issuer ID are appended, the same width ValidateRevocation
            // compares.
            output.Append(signature.GetIssuerKeyId(), 8);
        }

        /// <summary>
        /// 获取签发者密钥ID的文本形式。
        /// </summary>
        /// <returns>返回密钥ID文本（string 类型）。</returns>
        public string ExportSignatureArmored()
        {
            keyIdBuffer.Clear();
            PgpUtil.ToHex(signature.GetIssuerKeyId(), 8, keyIdBuffer);
            string result = keyIdBuffer.ToText();
            return result;
        }

        /// <summary>
        /// 获取签名数据包的撤销原因代码。
        /// </summary>
        /// <returns>返回撤销原因代码（int 类型）。</returns>
        public int GetSignatureType()
        {
            // Returns the revocation reason code, not the signature type; HasRevocationFlag is the
            // member that reads the type.
            int result = signature.GetRevocationReasonCode();
            return result;
        }

        /// <summary>
        /// 将撤销原因写入指定的流。
        /// </summary>
        /// <param name="output">目标流（TextBuffer 类实例）。</param>
        public void WriteSignatureBody(TextBuffer output)
        {
            output.Write(signature.GetRevocationReason());
        }

        /// <summary>
        /// 将公钥保存到指定的密钥文件。
        /// </summary>
        /// <param name="path">密钥的保存文件路径（string 类型）。</param>
        /// <param name="output">目标流（TextBuffer 类实例，可为 null）。</param>
        public void WriteUserId(string path, TextBuffer output)
        {
            publicKey.SaveToKeyFile(path, output);
        }

        /// <summary>
        /// 检查签名数据包的创建时间是否晚于指定时间。
        /// </summary>
        /// <param name="time">比较用的时间（long 类型）。</param>
        /// <returns>如果创建时间晚于指定时间，则返回 true，否则返回 false。</returns>
        public bool IsOlderThan(long time)
        {
            // True only when the creation time is strictly later than time; an equal time gives
            // false.
            bool result = signature.GetCreationTime() > time;
            return result;
        }

        /// <summary>
        /// 使用主公钥验证撤销签名；已处理过时不再验证。
        /// </summary>
        /// <param name="primaryKey">主公钥数据包（PublicKeyPacket 类实例）。</param>
        public void ValidateRevocation(PublicKeyPacket primaryKey)
        {
            TextBuffer keyId;
            // Only states 2 and 4 end the check at once; after state 0 or 1 a later call with a
            // different primary key is evaluated again.
            bool skip = state == 2 || state == 4;
            if (!skip)
            {
                // An empty signature is marked 4 and never verified.
                skip = !BlockFactory.IsEmpty(signature);
                if (!skip)
                {
                    state = 4;
                }
                else
                {
                    keyId = new TextBuffer();
                    primaryKey.WriteKeyId(keyId);
                    // A matching issuer must verify over primaryKey and publicKey, or error 119 is
                    // thrown with the state left as it was; a non-matching issuer is not an error
                    // and only sets state 0.
                    skip = !keyId.Matches(signature.GetIssuerKeyId(), 8);
                    if (!skip)
                    {
                        skip = signature.VerifyPacket(primaryKey, (Packet)publicKey);
                        if (!skip)
                        {
                            throw new PgpException(119, "Revocation signature is not valid.");
                        }
                        state = 2;
                    }
                    else
                    {
                        state = 0;
                    }
                }
            }
        }

        /// <summary>
        /// 创建当前实例的副本。
        /// </summary>
        /// <returns>返回当前实例的克隆（object 类型）。</returns>
        public override object Clone()
        {
            PgpRevocation copy = new PgpRevocation();
            // SetPackets resets the state to 1, so SetState has to follow it to carry this
            // instance's state into the copy.
            copy.SetPackets(publicKey, signature);
            copy.SetState(state);
            object result = copy;
            return result;
        }
    }
}
