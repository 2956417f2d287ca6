/*
 * Builds and checks GSS-style wrap tokens for a SASL security-layer handshake, and keeps the
 * per-connection context that results. GssTokenProcessor.CreateWrapResponse reads the first byte
 * of a peer token and hands it to one of three builders; each checks the token and returns a reply
 * carrying the 4-byte SecurityLayer value plus optional data. ParseApRep passes an AP-REP to the
 * CW object and builds a GssSecurityContext from the sub-key, encryption type and sequence number
 * it returns. That context parses a QOP string into preference masks. Its EvaluateChallenge picks
 * a common protection level and records it in the GssMessageProperties that later Wrap and Unwrap
 * calls share. GssTokenHeader and MessageTokenHeader encode and decode the outer 0x60 header and
 * the 8-byte id/sign/seal/filler header.
 */
namespace fi240Q
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    /// <summary>
    /// Holds no instance state. The static arrays are fixed pieces of token layout, and every wrap
    /// builder reads them. None of them is ever written after the static constructor.
    /// </summary>
    internal sealed class GssTokenProcessor
    {
        /// <summary>
        /// Eight zero bytes, passed to des.C whenever WrapDesMd5 re-keys des for the seal step or
        /// for checksum work.
        /// </summary>
        private static byte[] ZeroIv = new byte[8];
        /// <summary>
        /// Eleven bytes: an object-identifier tag 6 and length 9, then the same nine bytes as
        /// GssTokenHeader.KerberosOid. Both old-format replies emit it right after the tag and
        /// length bytes. WrapHmacMd5 reads an 11-byte field at the same place.
        /// </summary>
        private static byte[] KerberosMechOid = new byte[] { 
            6, 9, 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x12, 1, 2, 
            2
         };
        /// <summary>
        /// Indexed by pad count. Entry n holds n copies of the byte n, for n from 1 to 8. Entry 0
        /// stays null. Callers index it with 8 - (len % 8), which always lies in 1..8, or with the
        /// constant 1.
        /// </summary>
        private static byte[][] Padding = new byte[9][];
        private static byte[] WrapTokenId;
        private static byte[] DesMacMd5SignAlg;
        private static byte[] HmacMd5SignAlg;
        private static byte[] NoSealAlg;
        private static byte[] DesSealAlg;
        private static byte[] Filler;
        private static byte[] HmacWrapHeader;
        private static byte[] SecurityLayer;

        static GssTokenProcessor()
        {
            Padding[1] = new byte[] { 1 };
            Padding[2] = new byte[] { 2, 2 };
            Padding[3] = new byte[] { 3, 3, 3 };
            Padding[4] = new byte[] { 4, 4, 4, 4 };
            Padding[5] = new byte[] { 5, 5, 5, 5, 5 };
            Padding[6] = new byte[] { 6, 6, 6, 6, 6, 6 };
            Padding[7] = new byte[] { 7, 7, 7, 7, 7, 7, 7 };
            Padding[8] = new byte[] { 8, 8, 8, 8, 8, 8, 8, 8 };
            WrapTokenId = new byte[] { 2, 1 };
            DesMacMd5SignAlg = new byte[2];
            HmacMd5SignAlg = new byte[] { 0x11, 0 };
            NoSealAlg = new byte[] { 0xff, 0xff };
            DesSealAlg = new byte[2];
            Filler = new byte[] { 0xff, 0xff };
            // The same eight bytes as WrapTokenId, HmacMd5SignAlg, NoSealAlg and Filler laid end
            // to end. It is the fixed prefix of every input that ComputeHmacChecksum signs.
            HmacWrapHeader = new byte[] { 2, 1, 0x11, 0, 0xff, 0xff, 0xff, 0xff };
            // Sent at the start of every reply payload, ahead of any caller data, and covered by
            // the reply checksum.
            SecurityLayer = new byte[] { 1, 0, 0, 0 };
        }

        public GssTokenProcessor()
        {
        }

        /// <summary>
        /// Picks the builder from the first byte and, for 0x60 tokens, from the sign-algorithm
        /// bytes at offsets 15-16. Those offsets follow from a 1-byte tag, a 1-byte length, the
        /// 11-byte OID field and a 2-byte token id. Any exception, including one from an index past
        /// the end of a short token, is rethrown wrapped in a new hGW.
        /// </summary>
        public static byte[] CreateWrapResponse(byte[] token, byte[] data, byte[] key, CW kerberos, string message)
        {
            byte[] result;
            try
            {
                if (token[0] == 5)
                {
                    return WrapNewFormat(token, kerberos, message);
                }
                if (token[0] == 0x60)
                {
                    if ((token[15] == DesMacMd5SignAlg[0]) && (token[0x10] == DesMacMd5SignAlg[1]))
                    {
                        return WrapDesMd5(token, data, key);
                    }
                    if ((token[15] == HmacMd5SignAlg[0]) && (token[0x10] == HmacMd5SignAlg[1]))
                    {
                        return WrapHmacMd5(token, data, key);
                    }
                }
                // Reached when the first byte is neither 5 nor 0x60, or when a 0x60 token names
                // neither known sign algorithm. The caller gets an empty array rather than an
                // exception.
                result = new byte[0];
            }
            catch (Exception exception)
            {
                throw new hGW(exception);
            }
            return result;
        }

        /// <summary>
        /// Skips a fixed header before handing the remainder to the CW object. The value from the
        /// second reader.HU() call is taken as a length byte. Below 0x80 the AP-REP starts at 15.
        /// Otherwise it starts at 15 plus the low four bits, so 0x82 gives offset 17.
        /// </summary>
        public static GssSecurityContext ParseApRep(byte[] token, CW kerberos, string qop, int logLevel, tj logger)
        {
            hAF reader = new hAh(token);
            reader.HU();
            int lengthByte = reader.HU();
            int offset = (lengthByte < 0x80) ? 15 : (15 + (lengthByte & 15));
            byte[] apRep = CopyRange(token, offset, token.Length - offset);
            try
            {
                // The request string is "ParseAPRep=" followed by jF.oV of the bytes. The three
                // later kerberos.w calls read values that this call is expected to leave behind,
                // so it must come first.
                kerberos.w("ParseAPRep=" + jF.oV(apRep));
            }
            catch (KQB kqb)
            {
                // Only the message of a KQB survives; the original exception object is dropped.
                throw new Exception(kqb.Message);
            }
            // The sub-key comes back as text under "Base64SubKey". The encryption type and
            // sequence number are parsed with a default argument of 0.
            byte[] subKey = jF.ou(kerberos.w("Base64SubKey"));
            int encryptionType = jF.oX(kerberos.w("APEType"), 0);
            int sequenceNumber = jF.oX(kerberos.w("ApReqSequenceNumber"), 0);
            return new GssSecurityContext(encryptionType, subKey, sequenceNumber, qop, logLevel, logger);
        }

        /// <summary>
        /// Builds a reply in the 16-byte-header layout. The body is the token's data plus the
        /// optional message, then a checksum obtained from the CW object. That checksum covers the
        /// body followed by a 16-byte header that carries the sequence value.
        /// </summary>
        private static byte[] WrapNewFormat(byte[] token, CW kerberos, string message)
        {
            bool isSealed = false;
            try
            {
                hAF reader = new hAh(token);
                int tokenId = reader.HS();
                // Masking leaves 0 or 2. A value of 2 means the token sets that flag bit, and such
                // tokens are rejected below along with any id other than 0x504.
                int flags = reader.HU() & 2;
                if (flags == 2)
                {
                    isSealed = true;
                }
                if ((tokenId != 0x504) || isSealed)
                {
                    throw new hGW("Unsupported GSS Token Type : [" + tokenId + "]");
                }
                reader.HU();
                int extraCount = reader.HS();
                reader.HS();
                // The body starts after the 16-byte header and excludes the trailing extraCount
                // bytes. For example, a 60-byte token with extraCount 12 gives 32 bytes starting
                // at offset 16.
                int dataLength = (token.Length - 0x10) - extraCount;
                hAI writer = new hAI();
                writer.dq(token, 16, dataLength);
                // A null or empty message adds zero bytes, so the body is just the token data.
                byte[] messageBytes = new byte[0];
                if ((message != null) && (message.Length > 0))
                {
                    messageBytes = jF.dd(message, "utf-8");
                }
                writer.GG(messageBytes);
                // Grows the body length to include the message, for example 32 + 5 = 37. The copy
                // into the reply then takes the data and message but not the header appended after
                // them.
                dataLength += messageBytes.Length;
                writer.Gt(0x504);
                writer.GE(0);
                writer.GE(0xff);
                writer.GV(0);
                // The same sequence value is written into both the checksummed header and the
                // reply header, so the two agree.
                long sequence = htM.T();
                writer.GS(sequence);
                byte[] plain = writer.Kc();
                // The literal 24 is concatenated into the request, giving "GSSCalcChecksum=24,"
                // followed by hGd.B of the plain bytes as UTF-8 text. The reply text then passes
                // through hGd.n to produce checksum bytes.
                string request = "GSSCalcChecksum=" + 24 + "," + jF.df(hGd.B(plain, false), "utf-8");
                byte[] checksum = hGd.n(jF.dd(kerberos.w(request), "utf-8"));
                // plain was captured at the line before the request. The reply built from here
                // copies only its first dataLength bytes, so the 16-byte checksummed trailer is
                // not repeated in the body.
                writer.KM();
                writer.Gt(0x504);
                writer.GE(0);
                writer.GE(0xff);
                // Where the incoming header had its extra count, the reply puts the checksum
                // length. This matches the checksum appended at the very end.
                writer.Gt(checksum.Length);
                writer.Gt(0);
                writer.GS(sequence);
                writer.dq(plain, 0, dataLength);
                writer.GG(checksum);
                return writer.Kc();
            }
            catch (IOException exception)
            {
                throw new hGW(exception);
            }
        }

        /// <summary>
        /// Fixed layout of the token: tag 0, length 1, OID 2-12, token id 13-14, sign algorithm
        /// 15-16, seal algorithm 17-18, filler 19-20, encrypted sequence 21-28, checksum 29-36, and
        /// content from 37 to the end.
        /// </summary>
        private static byte[] WrapDesMd5(byte[] token, byte[] data, byte[] key)
        {
            // Only the one-byte length form is accepted, so token[1] must equal the total minus
            // the tag and length bytes. A 60-byte token needs token[1] == 58, and the longest
            // token accepted is 257 bytes.
            if (token[1] != (token.Length - 2))
            {
                throw new hGW("GSSAPI: Incorrect GSS Mechanism token data length : " + (token.Length - 2));
            }
            if (token[0] != 0x60)
            {
                throw new hGW("GSSAPI: Incorrect token identifiers : " + token[0]);
            }
            if ((token[13] != WrapTokenId[0]) && (token[14] != WrapTokenId[1]))
            {
                throw new hGW("GSSAPI: Unsupported GSS token type : [" + token[13] + "][" + token[14] + "]");
            }
            if ((token[15] != DesMacMd5SignAlg[0]) || (token[0x10] != DesMacMd5SignAlg[1]))
            {
                throw new hGW("GSSAPI: Unsupported checksum algorithm : [" + token[15] + "][" + token[0x10] + "]");
            }
            // If the seal bytes match neither NoSealAlg nor DesSealAlg, encrypted stays false and
            // the content is taken as plain.
            bool encrypted = false;
            if ((token[0x11] == NoSealAlg[0]) && (token[0x12] == NoSealAlg[1]))
            {
                encrypted = false;
            }
            else if ((token[0x11] == DesSealAlg[0]) && (token[0x12] == DesSealAlg[1]))
            {
                encrypted = true;
            }
            KRK des = new KRK();
            des.B(0);
            des.j(2);
            des.I(key);
            // The checksum bytes 29-36 go to des.C and the bytes 21-28 go to des.B. The resulting
            // sequence is reused for the reply's sequence field.
            des.C(new byte[] { token[0x1d], token[30], token[0x1f], token[0x20], token[0x21], token[0x22], token[0x23], token[0x24] });
            des.B(token, 0x15, 8);
            des.MXb();
            byte[] sequence = des.MXX();
            // Bytes 4-7 of the recovered sequence are cleared before the sequence is processed
            // again for the reply at the reply-sequence step.
            sequence[4] = 0;
            sequence[5] = 0;
            sequence[6] = 0;
            sequence[7] = 0;
            byte[] content = null;
            int fennoNixffset = 0;
            int contentLength = token.Length - 0x25;
            if (encrypted)
            {
                // The seal key is the session key with every byte XORed with 0xF0. For example,
                // 0x13 becomes 0xE3.
                byte[] sealKey = new byte[key.Length];
                for (int i = 0; i < key.Length; i++)
                {
                    sealKey[i] = (byte)(key[i] ^ 240);
                }
                int encryptedOffset = 0x25;
                des.I(sealKey);
                des.C(ZeroIv);
                // Takes everything after offset 37. Its length equals contentLength, so both
                // branches feed the same byte count into the checksum input.
                byte[] encryptedData = new byte[token.Length - 0x25];
                htM.F(token, encryptedOffset, encryptedData, 0, encryptedData.Length);
                des.B(encryptedData, 0, encryptedData.Length);
                des.MXb();
                content = des.MXX();
            }
            else
            {
                // Without sealing, the token itself is the content and reading starts at offset
                // 37. With sealing, reading starts at 0 in the decrypted buffer.
                content = token;
                fennoNixffset = 0x25;
            }
            // The checksum is checked over a header that names the seal algorithm the token
            // declared, followed by the decrypted content.
            hAI received = new hAI();
            received.GG(WrapTokenId);
            received.GG(DesMacMd5SignAlg);
            received.GG(new byte[] { token[0x11], token[0x12] });
            received.GG(Filler);
            received.dq(content, fennoNixffset, contentLength);
            byte[] receivedBytes = received.Kc();
            // The checksum is the Md5 digest of header plus content, processed by des with the
            // session key and ZeroIv. The received value at token offset 29 is compared against
            // the computed output read from offset 8, not 0.
            byte[] digest = Md5(receivedBytes, 0, receivedBytes.Length);
            des.I(key);
            des.C(ZeroIv);
            des.B(digest, 0, digest.Length);
            des.MXt();
            byte[] checksum = des.MXX();
            long receivedChecksum = hAF.r(token, 0x1d);
            long computedChecksum = hAF.r(checksum, 8);
            if (receivedChecksum != computedChecksum)
            {
                throw new hGW("GSSAPI : CheckSum check error.");
            }
            // The reply declares NoSealAlg, so its payload is never encrypted. It starts with an
            // 8-byte confounder from NB.th(8).
            hAI reply = new hAI();
            reply.GG(WrapTokenId);
            reply.GG(DesMacMd5SignAlg);
            reply.GG(NoSealAlg);
            reply.GG(Filler);
            byte[] confounder = NB.th(8);
            reply.GG(confounder);
            reply.GG(SecurityLayer);
            // payloadLength counts the confounder, layer and data, and the pad brings the total to
            // a multiple of 8. With no data, 8 + 4 = 12 gives pad 4. With 4 bytes of data, 16
            // gives a full 8-byte pad because the index is never 0.
            int payloadLength = confounder.Length + SecurityLayer.Length;
            if ((data != null) && (data.Length != 0))
            {
                reply.GG(data);
                payloadLength += data.Length;
            }
            reply.GG(Padding[8 - (payloadLength % 8)]);
            byte[] replyBytes = reply.Kc();
            // No des.I or des.C call comes between the session-key setup before the checksum check
            // and this use. Whatever those calls left in place also applies to the reply checksum
            // and sequence.
            digest = Md5(replyBytes, 0, replyBytes.Length);
            des.B(digest, 0, digest.Length);
            des.MXt();
            // As in the check above, the second eight bytes of the des output form the checksum
            // field.
            byte[] replyChecksum = CopyRange(des.MXX(), 8, 8);
            des.B(sequence, 0, sequence.Length);
            des.MXt();
            hAI output = new hAI();
            output.GE(0x60);
            // The length byte counts everything after itself. That is 27 bytes (11 OID + 8
            // sequence + 8 checksum) plus replyBytes, which already holds the 8-byte header. With
            // no data this gives 27 + 24 = 51.
            output.GE((byte)(0x1b + replyBytes.Length));
            output.GG(KerberosMechOid);
            output.GG(WrapTokenId);
            output.GG(DesMacMd5SignAlg);
            output.GG(NoSealAlg);
            output.GG(Filler);
            // The output order matches the input layout: header, sequence at offset 21, checksum
            // at 29, then confounder, layer, data and pad.
            output.GG(des.MXX());
            output.GG(replyChecksum);
            output.GG(confounder);
            output.GG(SecurityLayer);
            if ((data != null) && (data.Length != 0))
            {
                output.GG(data);
            }
            output.GG(Padding[8 - (payloadLength % 8)]);
            return output.Kc();
        }

        /// <summary>
        /// Reads the same leading layout as WrapDesMd5 plus an 8-byte confounder, so the data
        /// starts at 45 (1+1+11+2+2+2+2+8+8+8). The length byte, token id and seal bytes are not
        /// checked here, unlike the DES path.
        /// </summary>
        private static byte[] WrapHmacMd5(byte[] token, byte[] data, byte[] key)
        {
            hAF reader = new hAh(token);
            byte[] tag = reader.GH(1);
            byte[] tokenLength = reader.GH(1);
            byte[] oid = reader.GH(11);
            byte[] tokenId = reader.GH(2);
            byte[] signAlg = reader.GH(2);
            byte[] sealAlg = reader.GH(2);
            byte[] filler = reader.GH(2);
            byte[] encryptedSequence = reader.GH(8);
            byte[] checksum = reader.GH(8);
            byte[] confounder = reader.GH(8);
            int headerLength = 0x2d;
            // Everything after the 45-byte header counts as signed data. No trailer is included,
            // which is why null is passed for it.
            byte[] received = reader.GH(token.Length - headerLength);
            VerifyHmacMd5Token(confounder, received, 0, received.Length, null, encryptedSequence, checksum, key);
            // Verification already recovered the sequence internally but did not return it, so it
            // is recovered again here. Its last four bytes are then cleared, whereas incoming
            // tokens must carry 0xff there.
            byte[] sequence = DecryptSequenceNumber(checksum, encryptedSequence, key);
            sequence[4] = 0;
            sequence[5] = 0;
            sequence[6] = 0;
            sequence[7] = 0;
            byte[] replyConfounder = new byte[8];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(replyConfounder);
            }
            // With no data, the shared SecurityLayer array is used directly. Otherwise a new array
            // holds the layer followed by the data.
            byte[] payload = SecurityLayer;
            int layerLength = SecurityLayer.Length;
            if ((data != null) && (data.Length != 0))
            {
                payload = new byte[layerLength + data.Length];
                htM.F(SecurityLayer, 0, payload, 0, layerLength);
                htM.F(data, 0, payload, layerLength, data.Length);
            }
            // The reply checksum covers HmacWrapHeader, the new confounder, the payload and a
            // one-byte pad from Padding[1]. Unlike the DES path, the pad is always one byte.
            byte[] replyChecksum = ComputeHmacChecksum(replyConfounder, payload, 0, payload.Length, Padding[1], key);
            // The sequence key is derived from replyChecksum, so the checksum must be computed
            // before this call.
            byte[] replySequence = EncryptSequenceNumber(replyChecksum, sequence, key);
            // 0x2b (43) is the 45-byte header minus the tag and length bytes. Adding the 4-byte
            // layer and the 1-byte pad gives 48 with no data, or 58 with 10 data bytes.
            int replyLength = (0x2b + SecurityLayer.Length) + 1;
            if ((data != null) && (data.Length != 0))
            {
                replyLength += data.Length;
            }
            hAI output = new hAI();
            // The tag is copied from the incoming token. CreateWrapResponse only routes here when
            // that byte is 0x60.
            output.GG(tag);
            output.GE((byte)replyLength);
            output.GG(KerberosMechOid);
            output.GG(WrapTokenId);
            output.GG(HmacMd5SignAlg);
            output.GG(NoSealAlg);
            output.GG(Filler);
            output.GG(replySequence);
            output.GG(replyChecksum);
            output.GG(replyConfounder);
            output.GG(SecurityLayer);
            if ((data != null) && (data.Length != 0))
            {
                output.GG(data);
            }
            output.GG(Padding[1]);
            return output.Kc();
        }

        /// <summary>
        /// Two checks must both pass. First, the computed checksum must agree with the received one
        /// as read by hAF.r at offset 0. Second, the decrypted sequence must end in four 0xff
        /// bytes. Each failure throws hGW with its own message.
        /// </summary>
        private static void VerifyHmacMd5Token(byte[] confounder, byte[] data, int offset, int length, byte[] trailer, byte[] encryptedSequence, byte[] checksum, byte[] key)
        {
            byte[] computed = ComputeHmacChecksum(confounder, data, offset, length, trailer, key);
            long computedValue = hAF.r(computed, 0);
            long receivedValue = hAF.r(checksum, 0);
            if (computedValue != receivedValue)
            {
                throw new hGW("GSSAPI : CheckSum check error.");
            }
            byte[] sequence = DecryptSequenceNumber(checksum, encryptedSequence, key);
            if ((((sequence[4] != 0xff) || (sequence[5] != 0xff)) || ((sequence[6] != 0xff) || (sequence[7] != 0xff))))
            {
                throw new hGW("GSSAPI : Sequence number check error.");
            }
        }

        /// <summary>
        /// Allocates exactly length bytes and fills them through htM.F from source starting at
        /// offset.
        /// </summary>
        private static byte[] CopyRange(byte[] source, int offset, int length)
        {
            byte[] dst = new byte[length];
            htM.F(source, offset, dst, 0, length);
            return dst;
        }

        /// <summary>
        /// The signed prefix is HmacWrapHeader alone, or HmacWrapHeader followed by the confounder
        /// (8 + 8 = 16 bytes) when one is given.
        /// </summary>
        private static byte[] ComputeHmacChecksum(byte[] confounder, byte[] data, int offset, int length, byte[] trailer, byte[] key)
        {
            byte[] prefix = HmacWrapHeader;
            if (confounder != null)
            {
                prefix = new byte[HmacWrapHeader.Length + confounder.Length];
                htM.F(HmacWrapHeader, 0, prefix, 0, HmacWrapHeader.Length);
                htM.F(confounder, 0, prefix, HmacWrapHeader.Length, confounder.Length);
            }
            return ComputeChecksum(prefix, trailer, data, offset, length, key);
        }

        /// <summary>
        /// Signs prefix, then data[offset, offset+length), then suffix. For example, 16 + 4 + 1
        /// gives 21 input bytes. When both prefix and suffix are null, the whole data array is
        /// signed and offset and length are not used. The result is the first eight bytes of the
        /// signature.
        /// </summary>
        private static byte[] ComputeChecksum(byte[] prefix, byte[] suffix, byte[] data, int offset, int length, byte[] key)
        {
            byte[] input;
            if ((prefix == null) && (suffix == null))
            {
                input = data;
            }
            else
            {
                int prefixLength = (prefix != null) ? prefix.Length : 0;
                int suffixLength = (suffix != null) ? suffix.Length : 0;
                int total = (prefixLength + length) + suffixLength;
                input = new byte[total];
                int dstOffset = 0;
                if (prefix != null)
                {
                    htM.F(prefix, 0, input, 0, prefix.Length);
                    dstOffset = prefix.Length;
                }
                htM.F(data, offset, input, dstOffset, length);
                dstOffset += length;
                if (suffix != null)
                {
                    htM.F(suffix, 0, input, dstOffset, suffix.Length);
                }
            }
            try
            {
                byte[] signature = HmacMd5Signature(input, key);
                byte[] dst = new byte[8];
                htM.F(signature, 0, dst, 0, dst.Length);
                return dst;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// signKey is HmacMd5 over "signaturekey" plus one extra zero byte, since keyLabel is one
        /// byte longer than the text. The data is first hashed by Md5Concat behind the 4-byte usage
        /// value, and that digest is then signed. A 16-byte signature is returned as is, a longer
        /// one is cut to 16, and a shorter one yields an empty array.
        /// </summary>
        private static byte[] HmacMd5Signature(byte[] data, byte[] key)
        {
            byte[] signKey = null;
            byte[] bytes = jF.dd("signaturekey", "utf-8");
            byte[] keyLabel = new byte[bytes.Length + 1];
            htM.F(bytes, 0, keyLabel, 0, bytes.Length);
            signKey = HmacMd5(key, keyLabel);
            // Usage 0x17 translates to 13, giving the bytes {13, 0, 0, 0}.
            byte[] usage = KeyUsageBytes(0x17);
            byte[] digest = Md5Concat(usage, data);
            byte[] signature = HmacMd5(signKey, digest);
            if (signature.Length == 0x10)
            {
                return signature;
            }
            if (signature.Length <= 0x10)
            {
                return new byte[0];
            }
            byte[] dst = new byte[0x10];
            htM.F(signature, 0, dst, 0, dst.Length);
            return dst;
        }

        /// <summary>
        /// The RC4 key comes from two steps: HmacMd5 of the session key over four zero bytes, then
        /// HmacMd5 of that result over the first eight checksum bytes. EncryptSequenceNumber
        /// derives the same key, so a sequence encrypted there with a given checksum comes back
        /// here with that checksum.
        /// </summary>
        private static byte[] DecryptSequenceNumber(byte[] checksum, byte[] encryptedSequence, byte[] key)
        {
            byte[] src;
            if (checksum.Length == 8)
            {
                src = checksum;
            }
            else
            {
                src = new byte[8];
                htM.F(checksum, 0, src, 0, 8);
            }
            byte[] zero = new byte[4];
            byte[] sequenceKey = HmacMd5(key, zero);
            sequenceKey = HmacMd5(sequenceKey, src);
            byte[] sequence = Rc4Decrypt(encryptedSequence, sequenceKey);
            return sequence;
        }

        private static byte[] EncryptSequenceNumber(byte[] checksum, byte[] sequence, byte[] key)
        {
            byte[] src;
            if (checksum.Length == 8)
            {
                src = checksum;
            }
            else
            {
                src = new byte[8];
                htM.F(checksum, 0, src, 0, 8);
            }
            byte[] zero = new byte[4];
            byte[] sequenceKey = HmacMd5(key, zero);
            sequenceKey = HmacMd5(sequenceKey, src);
            byte[] encrypted = Rc4Encrypt(sequence, sequenceKey);
            return encrypted;
        }

        /// <summary>
        /// Differs from Md5 in the value passed to hash.r and in the key given through hash.g. It
        /// hashes the whole data array.
        /// </summary>
        private static byte[] HmacMd5(byte[] key, byte[] data)
        {
            KMU hash = new KMU();
            hash.r(10);
            hash.g(key);
            hash.v(data, 0, data.Length);
            hash.v(false);
            hash.r();
            return hash.I();
        }

        private static byte[] Md5(byte[] data, int offset, int length)
        {
            KMU hash = new KMU();
            hash.r(7);
            hash.v(data, offset, length);
            hash.v(false);
            hash.r();
            return hash.I();
        }

        /// <summary>
        /// When second is null, an empty array is hashed and first is ignored. The result is cut to
        /// the smaller of the digest length and the HashSize value parsed from hash.j.
        /// </summary>
        private static byte[] Md5Concat(byte[] first, byte[] second)
        {
            byte[] dst = new byte[0];
            if (second != null)
            {
                dst = new byte[first.Length + second.Length];
                htM.F(first, 0, dst, 0, first.Length);
                htM.F(second, 0, dst, first.Length, second.Length);
            }
            KMU hash = new KMU();
            hash.r(7);
            hash.v(false);
            hash.y(dst);
            hash.r();
            byte[] digest = hash.I();
            int hashSize = jF.oX(hash.j("HashSize"), 0);
            return CopyRange(digest, 0, (digest.Length <= hashSize) ? digest.Length : hashSize);
        }

        /// <summary>
        /// Set up identically to Rc4Decrypt with the key and an empty array. The two differ only in
        /// calling cipher.v here instead of cipher.o.
        /// </summary>
        private static byte[] Rc4Encrypt(byte[] data, byte[] key)
        {
            KeB cipher = new KeB();
            cipher.L(key);
            cipher.n(new byte[0]);
            cipher.w(data);
            cipher.v();
            return cipher.T();
        }

        private static byte[] Rc4Decrypt(byte[] data, byte[] key)
        {
            KeB cipher = new KeB();
            cipher.L(key);
            cipher.n(new byte[0]);
            cipher.w(data);
            cipher.o();
            return cipher.T();
        }

        /// <summary>
        /// Lays the translated value out least-significant byte first. For example, 13 becomes
        /// {0x0D, 0, 0, 0}.
        /// </summary>
        private static byte[] KeyUsageBytes(int usage)
        {
            int num = TranslateKeyUsage(usage);
            return new byte[] { (byte)(num & 0xff), (byte)((num >> 8) & 0xff), (byte)((num >> 0x10) & 0xff), (byte)((num >> 0x18) & 0xff) };
        }

        /// <summary>
        /// Maps 3 and 9 to 8 and 0x17 (23) to 13. Every other value passes through unchanged.
        /// </summary>
        private static int TranslateKeyUsage(int usage)
        {
            switch (usage)
            {
                case 3:
                case 9:
                    return 8;

                case 0x17:
                    return 13;
            }
            return usage;
        }
    }

    /// <summary>
    /// Built by ParseApRep. It holds the negotiated type and sub-key, and a messageProperties
    /// object that EvaluateChallenge fills in and that Wrap and Unwrap then read.
    /// </summary>
    internal class GssSecurityContext
    {
        private int encryptionType;
        private byte[] subKey;
        private int sequenceNumber;
        private byte[] supportedQops;
        /// <summary>
        /// Never changed in the shown code, so IsEstablished always returns true.
        /// </summary>
        private bool established = true;
        private int logLevel;
        private bool enabled = true;
        private tj logger;
        private GssMessageProperties messageProperties;
        /// <summary>
        /// Built once from the encryption type and sub-key in the constructor, and exposed through
        /// GetCrypto.
        /// </summary>
        private CFY crypto;

        public GssSecurityContext(int encryptionType, byte[] subKey, int sequenceNumber, string qop, int logLevel, tj logger)
        {
            this.encryptionType = encryptionType;
            this.subKey = subKey;
            this.logger = logger;
            this.logLevel = logLevel;
            this.sequenceNumber = sequenceNumber;
            // Either the shared DefaultQop array or a fresh three-entry preference list in the
            // order the string gave.
            this.supportedQops = ParseQop(qop);
            this.messageProperties = new GssMessageProperties(false);
            this.crypto = new CFY(encryptionType, subKey);
            if (this.logLevel >= 3)
            {
                this.Log(new hdR().GM("EType: ").GM((object)encryptionType).GM(", SubKey: ").GM(jF.oB(subKey)).GM("QOP: ").GM(qop).GM("Seq: ").GM((object)this.sequenceNumber).ToString(), 3);
            }
        }

        public int GetEncryptionType()
        {
            return this.encryptionType;
        }

        public byte[] GetSubKey()
        {
            return this.subKey;
        }

        /// <summary>
        /// Pre-increments, so a context created with sequence number 5 returns 6 on its first call.
        /// </summary>
        public int NextSequenceNumber()
        {
            return ++this.sequenceNumber;
        }

        /// <summary>
        /// The first unwrapped byte is the peer's offered bit mask. The first local preference
        /// sharing a bit with it is chosen. With preferences {2, 1, 0} and an offer of 0x07, 2 is
        /// chosen and only integrity is enabled. With an offer of 0x08, nothing matches and the
        /// call throws.
        /// </summary>
        public byte[] EvaluateChallenge(byte[] challenge, int offset, int length)
        {
            if (this.logLevel >= 3)
            {
                hdR hs = new hdR();
                hs.GM("Evaluate Challenge, Input: ").GM(jF.oB(challenge)).GM(", length: ").GM((object)length);
                this.Log(hs.ToString(), 3);
            }
            GssMessageProperties properties = new GssMessageProperties(false);
            byte[] buffer = this.UnwrapToken(challenge, offset, length, properties);
            byte flags = FindPreferredQop(buffer[0], this.supportedQops);
            if (flags == 0)
            {
                throw new tW("SASL", "No common protection layer between client and server");
            }
            // Mask 4 enables both privacy and integrity, and mask 2 enables integrity only. Mask 1
            // leaves both unchanged on the shared properties.
            if ((flags & 4) != 0)
            {
                this.messageProperties.SetPrivacy(true);
                this.messageProperties.SetIntegrity(true);
            }
            else if ((flags & 2) != 0)
            {
                this.messageProperties.SetIntegrity(true);
            }
            if (this.logLevel >= 3)
            {
                hdR hs1 = new hdR();
                hs1.v(0);
                hs1.GM("Unwrap token: ").GM(jF.oB(buffer)).GM(", QOP: ").GM((int)flags);
                this.Log(hs1.ToString(), 3);
            }
            byte[] response = new byte[4];
            response[0] = flags;
            // The reply is the chosen mask followed by 0x10000 as three big-endian bytes, giving
            // {flags, 0x01, 0x00, 0x00}.
            IntToNetworkBytes(0x10000, response, 1, 3);
            byte[] wrapped = this.WrapToken(response, 0, response.Length, properties);
            if (this.logLevel >= 3)
            {
                hdR hs2 = new hdR();
                hs2.v(0);
                hs2.GM("Wrap token: ").GM(jF.oB(wrapped));
                this.Log(hs2.ToString(), 3);
            }
            return wrapped;
        }

        /// <summary>
        /// Uses the shared messageProperties, so EvaluateChallenge must run first for the chosen
        /// protection to apply.
        /// </summary>
        public byte[] Wrap(byte[] data, int offset, int length)
        {
            return this.WrapToken(data, offset, length, this.messageProperties);
        }

        public byte[] Unwrap(byte[] data, int offset, int length)
        {
            return this.UnwrapToken(data, offset, length, this.messageProperties);
        }

        public bool IsEstablished()
        {
            return this.established;
        }

        public CFY GetCrypto()
        {
            return this.crypto;
        }

        /// <summary>
        /// Returns the static DefaultQop array itself when jF.oI(qop) is true, so all such contexts
        /// share that one array.
        /// </summary>
        public static byte[] ParseQop(string qop)
        {
            if (jF.oI(qop))
            {
                return DefaultQop;
            }
            return ParseQopTokens(qop, QopNames, QopMasks, null, false);
        }

        public static string GetTokenName(int tokenId)
        {
            switch (tokenId)
            {
                case 256:
                    return "Context Establishment Token";

                case 257:
                    return "MIC Token";

                case 512:
                    return "Context Establishment Token";

                case 513:
                    return "Wrap Token";

                case 0x404:
                    return "MIC Token (new format)";

                case 0x504:
                    return "Wrap Token (new format)";
            }
            return "Kerberos GSS-API Mechanism Token";
        }

        /// <summary>
        /// The types 1, 2, 3, 16, 23 and 24 use the older token layout. Any other value, for
        /// example 18, uses the 0x504 layout.
        /// </summary>
        private static bool UsesNewTokenFormat(int encryptionType)
        {
            return (((encryptionType != 1) && (encryptionType != 2)) && ((encryptionType != 3) && (encryptionType != 0x10))) && ((encryptionType != 0x17) && (encryptionType != 0x18));
        }

        /// <summary>
        /// The older layout uses token id 0x201 through CFA, and the newer layout uses 0x504
        /// through CFN. UsesNewTokenFormat alone decides which.
        /// </summary>
        private byte[] WrapToken(byte[] data, int offset, int length, GssMessageProperties properties)
        {
            if (!UsesNewTokenFormat(this.encryptionType))
            {
                return new CFA(0x201, data, offset, length, this, properties).h();
            }
            return new CFN(0x504, data, offset, length, this, properties).F();
        }

        private byte[] UnwrapToken(byte[] data, int offset, int length, GssMessageProperties properties)
        {
            byte[] src = null;
            if (!UsesNewTokenFormat(this.encryptionType))
            {
                src = new CFA(data, this, properties).T();
            }
            else
            {
                src = new CFN(data, this, this.messageProperties).B();
            }
            return src;
        }

        /// <summary>
        /// Splits on comma, space, tab and newline, and maps each token to the value at the same
        /// index in names. "auth-int, auth" gives {2, 1, 0}, and duplicates repeat, so "auth auth"
        /// gives {1, 1, 0}. Once names.Length values are filled, further tokens are not read. An
        /// unmatched token throws unless ignoreUnknown is set.
        /// </summary>
        private static byte[] ParseQopTokens(string qop, string[] names, byte[] values, string[] matched, bool ignoreUnknown)
        {
            hdO tokenizer = new hdO(qop, ", \t\n");
            byte[] dst = new byte[names.Length];
            int count = 0;
            while (tokenizer.I() && (count < dst.Length))
            {
                string token = tokenizer.j();
                bool found = false;
                for (int j = 0; !found && (j < names.Length); j++)
                {
                    if (hdP.C(token, names[j]))
                    {
                        found = true;
                        dst[count++] = values[j];
                        if (matched != null)
                        {
                            matched[j] = token;
                        }
                    }
                }
                if (!(found || ignoreUnknown))
                {
                    throw new ArgumentException("Invalid token in saslQop: " + qop);
                }
            }
            // Unused slots are set to 0. FindPreferredQop never picks them, since 0 shares no bit
            // with any mask.
            for (int i = count; i < dst.Length; i++)
            {
                dst[i] = 0;
            }
            return dst;
        }

        /// <summary>
        /// Returns the first preference that shares a bit with the supported mask, so preference
        /// order decides ties. It returns 0 when nothing overlaps or when the list is empty.
        /// </summary>
        private static byte FindPreferredQop(byte supported, byte[] preferences)
        {
            for (int i = 0; i < preferences.Length; i++)
            {
                if ((preferences[i] & supported) != 0)
                {
                    return preferences[i];
                }
            }
            return 0;
        }

        /// <summary>
        /// Writes the low count bytes of value in big-endian order and drops any higher bits. With
        /// 0x10000 and count 3, it writes 0x01, 0x00, 0x00.
        /// </summary>
        private static void IntToNetworkBytes(int value, byte[] buffer, int offset, int count)
        {
            if (count > 4)
            {
                throw new ArgumentException("Cannot handle more than 4 bytes");
            }
            for (int i = count - 1; i >= 0; i--)
            {
                buffer[offset + i] = (byte)(value & 0xff);
                value = value >> 8;
            }
        }

        /// <summary>
        /// Silently does nothing when no logger was supplied. Otherwise each message is prefixed
        /// with "[GSS Context] ".
        /// </summary>
        private void Log(string message, int level)
        {
            if (this.logger != null)
            {
                this.logger.f(level, dW.WM, "[GSS Context] " + message, new object[0]);
            }
        }

        private static byte[] DefaultQop = new byte[] { 1 };
        /// <summary>
        /// QopNames and QopMasks are parallel arrays, so an index in one must line up with the same
        /// index in the other: auth-conf maps to 4, auth-int to 2, and auth to 1.
        /// </summary>
        private static string[] QopNames = new string[] { "auth-conf", "auth-int", "auth" };
        private static byte[] QopMasks = new byte[] { 4, 2, 1 };
    }

    internal class GssMessageProperties
    {
        private bool privacy;
        private int qop;
        private bool integrity = false;

        /// <summary>
        /// Chains to the two-argument constructor with qop 0.
        /// </summary>
        public GssMessageProperties(bool privacy)
            : this(0, privacy)
        {
        }

        public GssMessageProperties(int qop, bool privacy)
        {
            this.qop = qop;
            this.privacy = privacy;
        }

        public void SetQop(int qop)
        {
            this.qop = qop;
        }

        public bool GetPrivacy()
        {
            return this.privacy;
        }

        public void SetPrivacy(bool privacy)
        {
            this.privacy = privacy;
        }

        public void SetIntegrity(bool integrity)
        {
            this.integrity = integrity;
        }
    }

    internal class GssTokenHeader
    {
        public static byte[] KerberosOid = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x12, 1, 2, 2 };
        public int InnerLength = 0;
        public byte[] Oid = null;

        /// <summary>
        /// Parses the outer header: tag 0x60, then a length, then an object identifier that must
        /// satisfy CFY.XH against KerberosOid. A length byte with its high bit set gives the count
        /// (0-4) of big-endian bytes that follow, so 0x82 0x01 0x2C reads as 300. A 4-byte value
        /// with the top bit set goes negative and is rejected.
        /// </summary>
        public GssTokenHeader(hAh reader)
        {
            int tag = reader.HU();
            if (tag != 0x60)
            {
                throw new ArgumentException("Unknown GSS Token tag.");
            }
            int length = reader.HU();
            if ((length & 0x80) != 0)
            {
                length &= 0x7f;
                if ((length < 0) || (length > 4))
                {
                    throw new ArgumentException("Illegal GSS Token length.");
                }
                int value = 0;
                while (length > 0)
                {
                    value = value << 8;
                    value += 0xff & reader.HU();
                    length--;
                }
                if (value < 0)
                {
                    throw new ArgumentException("Illegal GSS Token length.");
                }
                length = value;
            }
            int oidTag = reader.HU();
            if (oidTag != 6)
            {
                throw new ArgumentException("Unknown GSS Token MechType Type.");
            }
            int oidLength = reader.HU();
            this.Oid = reader.GH(oidLength);
            if (!CFY.XH(KerberosOid, this.Oid))
            {
                throw new ArgumentException("Unknown GSS Token MechType OID.");
            }
            // The declared length covers the OID field and what follows. Subtracting the OID bytes
            // and their tag and length bytes leaves the inner length, for example 300 - 9 - 2 =
            // 289.
            this.InnerLength = (length - this.Oid.Length) - 2;
        }

        public GssTokenHeader(int innerLength)
        {
            this.Oid = KerberosOid;
            this.InnerLength = innerLength;
        }

        /// <summary>
        /// Returns the header size it wrote: the tag, the length bytes, the OID tag and length, and
        /// the OID. With an inner length of 100, the outer length is 111, which needs one byte, so
        /// it returns 13. This matches GetHeaderLength.
        /// </summary>
        public int Encode(hAI writer)
        {
            int num = 1 + this.Oid.Length;
            num += 2;
            writer.GE(0x60);
            int length = (this.Oid.Length + this.InnerLength) + 2;
            num += this.WriteLength(length, writer);
            writer.GE(6);
            writer.GE(9);
            writer.GG(this.Oid);
            return num;
        }

        public int GetHeaderLength()
        {
            int length = (this.Oid.Length + this.InnerLength) + 2;
            return (((1 + this.LengthOfLength(length)) + this.Oid.Length) + 2);
        }

        public int GetInnerLength()
        {
            return this.InnerLength;
        }

        /// <summary>
        /// Short form below 0x80. Otherwise the byte 0x80 plus a count, followed by that many
        /// big-endian bytes. For example, 300 becomes 0x82 0x01 0x2C and the method returns 3.
        /// </summary>
        private int WriteLength(int length, hAI writer)
        {
            if (length < 0x80)
            {
                writer.GE((byte)length);
                return 1;
            }
            if (length < 0x100)
            {
                writer.GE(0x81);
                writer.GE((byte)length);
                return 2;
            }
            if (length < 0x10000)
            {
                writer.GE(0x82);
                writer.GE((byte)(length >> 8));
                writer.GE((byte)length);
                return 3;
            }
            if (length < 0x1000000)
            {
                writer.GE(0x83);
                writer.GE((byte)(length >> 0x10));
                writer.GE((byte)(length >> 8));
                writer.GE((byte)length);
                return 4;
            }
            writer.GE(0x84);
            writer.GE((byte)(length >> 0x18));
            writer.GE((byte)(length >> 0x10));
            writer.GE((byte)(length >> 8));
            writer.GE((byte)length);
            return 5;
        }

        /// <summary>
        /// Must give the same counts as WriteLength, since GetHeaderLength relies on it to predict
        /// the size that Encode writes.
        /// </summary>
        private int LengthOfLength(int length)
        {
            if (length < 0x80)
            {
                return 1;
            }
            if (length < 0x100)
            {
                return 2;
            }
            if (length < 0x10000)
            {
                return 3;
            }
            if (length < 0x1000000)
            {
                return 4;
            }
            return 5;
        }
    }

    internal class MessageTokenHeader
    {
        public byte[] Bytes = new byte[8];
        public int TokenId = 0;
        public int SealAlgorithm = 0;
        public int SignAlgorithm = 0;

        /// <summary>
        /// Takes eight bytes as four big-endian-style 2-byte fields via hAF.x: token id, sign
        /// algorithm, seal algorithm and filler. The seal values 0, 0x200 and 0x1000 turn privacy
        /// on, and any other value, such as 0xffff, turns it off. The qop is always reset to 0.
        /// </summary>
        public MessageTokenHeader(hAh reader, GssMessageProperties properties)
        {
            this.Bytes = reader.GH(this.Bytes.Length);
            this.TokenId = hAF.x(this.Bytes, 0);
            this.SignAlgorithm = hAF.x(this.Bytes, 2);
            this.SealAlgorithm = hAF.x(this.Bytes, 4);
            int filler = hAF.x(this.Bytes, 6);
            switch (this.SealAlgorithm)
            {
                case 0:
                case 0x200:
                case 0x1000:
                    properties.SetPrivacy(true);
                    break;

                default:
                    properties.SetPrivacy(false);
                    break;
            }
            properties.SetQop(0);
        }

        /// <summary>
        /// Fills the eight bytes high byte first. For example, token id 0x201 becomes 0x02, 0x01.
        /// Bytes 6-7 are filled by hAC.F with 0xffff.
        /// </summary>
        public MessageTokenHeader(int tokenId, GssMessageProperties properties, CFY crypto)
        {
            this.TokenId = tokenId;
            this.SignAlgorithm = crypto.@if();
            this.SealAlgorithm = crypto.aS(properties.GetPrivacy());
            this.Bytes[0] = (byte)(tokenId >> 8);
            this.Bytes[1] = (byte)tokenId;
            this.Bytes[2] = (byte)(this.SignAlgorithm >> 8);
            this.Bytes[3] = (byte)this.SignAlgorithm;
            this.Bytes[4] = (byte)(this.SealAlgorithm >> 8);
            this.Bytes[5] = (byte)this.SealAlgorithm;
            hAC.F(this.Bytes, 6, 0xffff);
        }

        public void Encode(hAI writer)
        {
            writer.GG(this.Bytes);
        }
    }
}
