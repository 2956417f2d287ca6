/*
 * Computes a keyed message tag of 4, 8, 12 or 16 bytes from streamed input. a must run first. It
 * derives each subkey from a 16-byte key through Kdf and stores them in a dCA, which keeps one
 * stream of hash state for every four tag bytes. B feeds data through NH hashing over 1024-byte
 * blocks. Once a message passes 1024 bytes, each closed block's NH output is folded in by
 * PolyHash; otherwise the single NH output goes straight to the inner-product stage. m finishes
 * the message into tag, XORs in a nonce-dependent pad and resets the hash state for the next
 * message, and U returns that same tag array.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace dds240O
{
    // -------------------------------------------------------------------------
    internal sealed class dCy
    {
        /// <summary>
        /// Encrypts counter blocks in Kdf to derive each subkey; it is built from the first 16
        /// bytes of the caller's key.
        /// </summary>
        private System.Security.Cryptography.ICryptoTransform kdfCipher;

        /// <summary>
        /// Keyed with the output of Kdf index 0; it encrypts nonceCache into padCache.
        /// </summary>
        private System.Security.Cryptography.ICryptoTransform padCipher;

        /// <summary>
        /// The last encrypted nonce block; ApplyPad XORs 4, 8, 12 or 16 of its bytes into the tag.
        /// </summary>
        private byte[] padCache;

        /// <summary>
        /// The nonce form last encrypted, with the slice-selecting low bits of byte 7 cleared, so
        /// nonces that differ only in those bits reuse padCache without another encryption.
        /// </summary>
        private byte[] nonceCache;

        /// <summary>
        /// Tag length in bytes: 4, 8, 12 or 16.
        /// </summary>
        private int tagBytes;

        private int streamCount; // number of inner hashes

        /// <summary>
        /// Holds the NH buffer, key and accumulators, plus the polynomial and inner-product keys
        /// for every stream.
        /// </summary>
        private dCA state;

        /// <summary>
        /// Filled by IpHashLong or IpHashShort and then XORed with the pad; U hands out this same
        /// array.
        /// </summary>
        private byte[] tag;

        /// <summary>
        /// 2^36 - 5 is the inner-product modulus. Keys are reduced below it, and ReduceInnerProduct
        /// folds with 2^36 mod (2^36 - 5) = 5.
        /// </summary>
        public static dCn fcq = new dCn(68719476731UL);

        public static dCn fcr = new dCn(18446744073709551557U); // 2^64 - 59
        /// <summary>
        /// Mask for the low 36 bits in ReduceInnerProduct.
        /// </summary>
        public static dCn fcs = new dCn(0xFFFFFFFFFUL); // 2^36 - 1
        /// <summary>
        /// Applied to each polynomial key, it keeps each 32-bit half below 2^25, which PolyStep
        /// needs so its partial sums cannot wrap.
        /// </summary>
        public static dCn c = new dCn(144115183814443007UL); // 0x01FFFFFF01FFFFFF


        // -------------------------------------------------------------
        public dCy()
        {

        }

        // -------------------------------------------------------------
        public byte[] U()
        {
            // Valid only after m; the next m rewrites this same array, so copy it to keep it.
            return tag;
        }

        // -------------------------------------------------------------
        public void a(byte[] key, int size)
        {
            // size is in bits. For 64, tagBytes becomes 8 and streamCount becomes 2, one stream
            // per four tag bytes.
            if (size != 32 && size != 64 && size != 96 && size != 128)
            {
                throw new System.Security.Cryptography.CryptographicException("Unsupported UMAC Size");
            }

            // The Umac Size in bytes
            tagBytes = size / 8;
            streamCount = tagBytes / 4;

            tag = new byte[tagBytes];


            byte[] aesKey = new byte[16];
            // A key shorter than 16 bytes makes Array.Copy throw; bytes past the 16th are ignored.
            System.Array.Copy(key, 0, aesKey, 0, 16);

            System.Security.Cryptography.SymmetricAlgorithm alg = ddq.s("AES");
            ddq.U(alg, System.Security.Cryptography.CipherMode.ECB);
            ddq.h(alg, 128);
            // This cipher must exist before the first Kdf call below.
            kdfCipher = alg.CreateEncryptor(aesKey, new byte[16]);

            nonceCache = new byte[16];
            padCache = new byte[16];

            // Kdf index 0 gives the 16-byte pad key. Indices 1 to 4 below give the NH, polynomial,
            // inner-product and final-mask keys, so each subkey comes from its own counter blocks.
            byte[] tmp = Kdf(0, 16);

            padCipher = alg.CreateEncryptor(tmp, new byte[16]);
            try
            {
                // Primes padCache for the all-zero nonceCache, so the comparison in ApplyPad
                // always has a cached pair to test against.
                padCipher.TransformBlock(nonceCache, // input Byte array
                0,             // offset
                nonceCache.Length,    // bytes to transform
                padCache,           // output byte array
                0);            // offset
            }
            catch (Exception e)
            {
                throw new System.Security.Cryptography.CryptographicException(e.Message);
            }

            // Initialize hash contexts
            state = new dCA(streamCount);

            // NH Stuff
            state.F.B = Kdf(1, 1024 + (streamCount - 1) * 16);
            // The NH key derived above is 1024 bytes plus 16 for each extra stream, because each
            // further stream reads the key 16 bytes later on. With four streams that is 1072
            // bytes, exactly what Nh128 reaches in the last 32-byte chunk of a block.
            dCA context = state;
            NhReset();

            // UH Stuff

            byte[] tempLongKeyBytes = Kdf(2, (streamCount * 8 + 4) * 8);

            // This is a really evil looking hack to make the table look like an array
            // of longs.
            for (int i = 0; i < streamCount; i++)
            {
                // Stream i's polynomial key comes from bytes 24i to 24i + 7. With one stream Kdf
                // returned 96 bytes, and only the first 8 are used.
                context.p[i] = new dCn(tempLongKeyBytes, (i * 24), 8);
                // Masking with c bounds the key halves for PolyStep; each accumulator then starts
                // at 1.
                context.p[i] = context.p[i].s(c);
                context.g[i] = new dCn(1);
            }

            // L2-HASH key stream table initialization
            byte[] tempLongKeyBytes2 = Kdf(3, streamCount * 64);
            for (int i = 0; i < streamCount; i++)
            {
                // Stream i reads four 8-byte keys starting at byte (8i + 4) * 8. For the last
                // stream this ends exactly at streamCount * 64, the length requested; with one
                // stream, for example, it reads bytes 32 to 63.
                context.K[i * 4].v(tempLongKeyBytes2, (8 * i + 4) * 8);
                context.K[i * 4 + 1].v(tempLongKeyBytes2, (8 * i + 4) * 8 + 8);
                context.K[i * 4 + 2].v(tempLongKeyBytes2, (8 * i + 4) * 8 + 16);
                context.K[i * 4 + 3].v(tempLongKeyBytes2, (8 * i + 4) * 8 + 24);
            }
            for (int i = 0; i < streamCount * 4; i++)
            {
                // Reduces every inner-product key modulo 2^36 - 5 before use.
                context.K[i] = context.K[i].Y(fcq);
            }

            // Final Hash key
            byte[] tmpbuf = Kdf(4, streamCount * 4);
            // Four mask bytes per stream, XORed into the reduced inner product before its low four
            // bytes go into the tag.
            context.v = tmpbuf;
        }

        // -------------------------------------------------------------
        public void B(byte[] data, int offset, int count)
        {
            // While the message total stays within 1024 bytes, data is only buffered and NH-hashed
            // and no block is closed, so a message of exactly 1024 bytes takes the short path in
            // Finish.
            if ((state.O + count) <= 1024)
            {
                NhUpdate(data, offset, count);
                state.O += count;
            }
            else
            {
                // Bytes already in the open block. O equal to 1024 means the first block is full
                // but still open; treating it as 1024 makes bytes_left zero, so that block is
                // finalized and polynomial-hashed before the new data. Example: after 1024 bytes,
                // a call with 10 bytes closes block one, then buffers the 10 bytes, leaving O at
                // 1034.
                int read = ((state.O) % 1024);
                if ((state.O) == 1024)
                {
                    read = 1024;
                }
                // When this call cannot complete the open block, only the buffering step below
                // runs.
                if ((read + count) >= 1024)
                {
                    // read is 0 when O is a multiple of 1024 past the first block; those blocks
                    // were already closed.
                    if (read != 0)
                    {
                        int bytes_left = 1024 - read;
                        NhUpdate(data, offset, bytes_left);
                        byte[] tmp = NhFinal();
                        (state.O) += bytes_left;
                        PolyHash(tmp);
                        count -= bytes_left;
                        offset += bytes_left;
                    }
                    // Whole blocks are NH-hashed directly from the caller's array, bypassing the
                    // 64-byte buffer.
                    while (count >= 1024)
                    {
                        byte[] tempLongKey = NhBlock(data, offset);
                        (state.O) += 1024;
                        count -= 1024;
                        offset += 1024;
                        // Sub HashBlock
                        this.PolyHash(tempLongKey);
                    }
                }
                // The remaining tail, under 1024 bytes, starts a new open block.
                if (count > 0)
                {
                    NhUpdate(data, offset, count);
                    (state.O) += count;
                }
            }
        }

        // -------------------------------------------------------------
        public void m(byte[] nonce)
        {
            // Only 8-byte nonces are accepted.
            if (8 != nonce.Length)
            {
                throw new System.Security.Cryptography.CryptographicException("Unsupported nonce Size");
            }

            // Finish writes the unpadded hash into tag and resets the state. The pad has to come
            // after it, since it XORs into that tag.
            this.Finish();
            ApplyPad(nonce); 
        }

        // -------------------------------------------------------------
        private void Finish()
        {
            // Begin Sub Stuff
            byte[] tempLongKey = null;
            // Past 1024 bytes, any partial last block is closed, and then the inner-product stage
            // runs on the polynomial accumulators. A total that is a multiple of 1024 has no open
            // block left.
            if ((state.O) > 1024)
            {
                if (((state.O) % 1024) != 0)
                {
                    tempLongKey = NhFinal();
                    this.PolyHash(tempLongKey);
                }
                IpHashLong();
            }
            else
            {
                // For up to 1024 bytes, including none, the single NH output goes directly to the
                // inner-product stage without PolyHash.
                tempLongKey = NhFinal();
                IpHashShort(tempLongKey);
            }
            // The nonce and pad caches are left alone, so the next message whose nonce matches the
            // cached form skips a pad encryption.
            ResetState();
        }

        // -------------------------------------------------------------
        void ResetState() {
            NhReset();
            (state.O) = 0;

            // Polynomial accumulators restart at 1, as in a; the tagBytes tests pick one
            // accumulator for each existing stream.
            state.g[0] = new dCn(1);
            if (tagBytes >= 8)
            {
                state.g[1] = new dCn(1);
            }

            if (tagBytes >= 12)
            {
                state.g[2] = new dCn(1);
            }

            if (16 == tagBytes)
            {
                state.g[3] = new dCn(1);
            }
        }

        // -------------------------------------------------------------
        void ApplyPad(byte[] nonce)
        {
            int extra = 0;

            // extra masks the nonce's low bits that choose a slice of the 16-byte pad. That is two
            // bits for 4-byte tags (four slices), one bit for 8-byte tags (two slices) and none
            // otherwise.
            if (4 == tagBytes)
            {
                extra = 3;
            }
            else if (8 == tagBytes)
            {
                extra = 1;
            }
            else if (tagBytes > 8)
            {
                extra = 0;
            }

            byte index = 0;
            if (0 != extra)
            {
                // Example: a 4-byte tag with nonce[7] = 0x06 gives index 2, so pad bytes 8 to 11
                // are used; an 8-byte tag with nonce[7] = 0x05 gives index 1, so bytes 8 to 15 are
                // used.
                index = (byte)((nonce[7] & extra));
            }

            byte[] newNonce = new byte[4];
            System.Array.Copy(nonce, 4, newNonce, 0, 4);
            // Clearing those bits maps nonces that differ only in them to the same encrypted
            // block.
            newNonce[3] &= (byte)(~(extra));

            // Re-encrypts only when the masked nonce differs from the cached one.
            if (!((newNonce[0] == nonceCache[4]) && (newNonce[1] == nonceCache[5]) && (newNonce[2] == nonceCache[6]) && (newNonce[3] == nonceCache[7]) && (nonce[0] == nonceCache[0]) && (nonce[1] == nonceCache[1]) && (nonce[2] == nonceCache[2]) && (nonce[3] == nonceCache[3])))
            {
                // Copy the new nonce into the cached
                System.Array.Copy(nonce, 0, nonceCache, 0, 4);
                System.Array.Copy(newNonce, 0, nonceCache, 4, 4);

                // Update the encryption of the IV using the last nonce
                try
                {
                    padCipher.TransformBlock(nonceCache,    // input Byte array
                    0,            // offset
                    nonceCache.Length,    // bytes to transform
                    padCache,        // output byte array
                    0);                // offset
                }
                catch (Exception ex)
                {
                    throw new System.Security.Cryptography.CryptographicException(ex.Message);
                }
            }

            // Tags of 12 and 16 bytes always take the pad from its start.
            if (tagBytes == 4)
            {
                tag[0] ^= padCache[index * 4 + 0];
                tag[1] ^= padCache[index * 4 + 1];
                tag[2] ^= padCache[index * 4 + 2];
                tag[3] ^= padCache[index * 4 + 3];
            }
            else if (tagBytes == 8)
            {
                tag[0] ^= padCache[index * 8 + 0];
                tag[1] ^= padCache[index * 8 + 1];
                tag[2] ^= padCache[index * 8 + 2];
                tag[3] ^= padCache[index * 8 + 3];
                tag[4] ^= padCache[index * 8 + 4];
                tag[5] ^= padCache[index * 8 + 5];
                tag[6] ^= padCache[index * 8 + 6];
                tag[7] ^= padCache[index * 8 + 7];
            }
            else if (tagBytes == 12 || tagBytes == 16)
            {
                tag[0] ^= padCache[0];
                tag[1] ^= padCache[1];
                tag[2] ^= padCache[2];
                tag[3] ^= padCache[3];
                tag[4] ^= padCache[4];
                tag[5] ^= padCache[5];
                tag[6] ^= padCache[6];
                tag[7] ^= padCache[7];
                tag[8] ^= padCache[8];
                tag[9] ^= padCache[9];
                tag[10] ^= padCache[10];
                tag[11] ^= padCache[11];
                if (tagBytes == 16)
                {
                    tag[12] ^= padCache[12];
                    tag[13] ^= padCache[13];
                    tag[14] ^= padCache[14];
                    tag[15] ^= padCache[15];
                }
            }
        }

        // -------------------------------------------------------------
        private void PolyHash(byte[] data)
        {
            // Compare value for the top 32 bits of each NH word.
            dCn temp = new dCn(0xffffffff);
            for (int i = 0; i < streamCount; i++)
            {
                // Stream i's 8-byte NH output sits at offset 8i.
                dCn longValue = new dCn(data, i * 8);

                // Words whose top half is all ones, so at least 0xFFFFFFFF00000000, take two
                // steps: one with the constant 2^64 - 60, then one with the word minus 59. All
                // other words go in unchanged in a single step.
                if ((longValue.P(32).m(temp)) == 0)
                {
                    state.g[i] = state.g[i] = PolyStep(state.g[i], state.p[i], fcr.h(1));
                    state.g[i] = PolyStep(state.g[i], state.p[i], longValue.h(59));
                }
                else
                {
                    state.g[i] = PolyStep(state.g[i], state.p[i], longValue);
                }
            }
        }

        // -------------------------------------------------------------
        private dCn PolyStep(dCn prevResult, dCn key, dCn data)
        {
            // Returns key * prevResult + data modulo 2^64 - 59, not always fully reduced, built
            // from 32-bit halves using 2^64 mod (2^64 - 59) = 59. Write the product as kh*yh*2^64
            // + (kh*yl + yh*kl)*2^32 + yl*kl. The top term and the cross sum's high half fold to
            // 59 times their sum, and the cross sum's low half is shifted up by 32.
            uint keyHigh = (uint)(key.B() >> 32);
            uint keyLow = (uint)key.B();

            uint yHigh = (uint)(prevResult.B() >> 32);
            uint yLow = (uint)prevResult.B();

            dCn prod = dCn.d(keyHigh, yLow).n(dCn.d(yHigh, keyLow));

            uint prodLow = (uint)prod.B();
            uint prodHigh = (uint)(prod.B() >> 32);

            dCn shiftedLow = new dCn((ulong)prodLow << 32);
            dCn myNum = dCn.d(keyHigh, yHigh).i(prodHigh).C(59).n(dCn.d(yLow, keyLow));
            myNum = myNum.n(shiftedLow);

            // An unsigned sum smaller than one addend wrapped by 2^64. That equals 59 modulo the
            // prime, so 59 is added back.
            if (myNum.m(shiftedLow) < 0)
            {
                myNum = myNum.i(59);
            }

            myNum = myNum.n(data);

            if (myNum.m(data) < 0)
            {
                myNum = myNum.i(59);
            }
            // The result can still be at or above 2^64 - 59; IpHashLong subtracts the modulus once
            // before using it.
            return myNum;
        }

        // -------------------------------------------------------------
        private void IpHashLong()
        {
            for (int i = 0; i < streamCount; i++)
            {
                // Brings the accumulator below 2^64 - 59.
                if (state.g[i].m(fcr) >= 0)
                {
                    state.g[i] = state.g[i].T(fcr);
                }

                // Stream i uses keys K[4i] to K[4i + 3] and mask bytes 4i to 4i + 3. Only the last
                // four big-endian bytes, the low 32 bits, go into the tag.
                dCn t = InnerProduct(state.K, i * 4, state.g[i]);
                byte[] bytes = ReduceInnerProduct(t).J(new dCn(state.v, 4 * i, 4)).F();
                System.Array.Copy(bytes, bytes.Length - 4, tag, 4 * i, 4);
            }
        }

        // -------------------------------------------------------------
        private void IpHashShort(byte[] longKey)
        {
            // Works like IpHashLong but takes each stream's 8-byte NH output at offset 8i
            // directly, one stream per tagBytes test.
            dCn longValue = new dCn();
            longValue.v(longKey, 0);

            dCn t = InnerProduct(state.K, 0, longValue);
            byte[] bytes = ReduceInnerProduct(t).J(new dCn(state.v, 0, 4)).F();
            System.Array.Copy(bytes, bytes.Length - 4, tag, 0, 4);

            if (tagBytes >= 8)
            {
                longValue.v(longKey, 8);
                t = InnerProduct(state.K, 4, longValue);
                bytes = ReduceInnerProduct(t).J(new dCn(state.v, 4, 4)).F();
                System.Array.Copy(bytes, bytes.Length - 4, tag, 4, 4);
            }
            if (tagBytes >= 12)
            {
                longValue.v(longKey, 16);
                t = InnerProduct(state.K, 8, longValue);
                bytes = ReduceInnerProduct(t).J(new dCn(state.v, 8, 4)).F();
                System.Array.Copy(bytes, bytes.Length - 4, tag, 8, 4);
            }
            if (tagBytes >= 16)
            {
                longValue.v(longKey, 24);
                t = InnerProduct(state.K, 12, longValue);
                bytes = ReduceInnerProduct(t).J(new dCn(state.v, 12, 4)).F();
                System.Array.Copy(bytes, bytes.Length - 4, tag, 12, 4);
            }
        }

        // -------------------------------------------------------------
        private dCn InnerProduct(dCn[] k, int n, dCn value)
        {
            // Splits value's big-endian form into four two-byte pieces, highest first, multiplies
            // each by its key and sums the products modulo 2^64.
            dCn retValue = new dCn(0);

            byte[] tmp = value.F();

            retValue = retValue.n(k[(n) + 0].d(new dCn(tmp, 0, 2)));
            retValue = retValue.n(k[(n) + 1].d(new dCn(tmp, 2, 2)));
            retValue = retValue.n(k[(n) + 2].d(new dCn(tmp, 4, 2)));
            retValue = retValue.n(k[(n) + 3].d(new dCn(tmp, 6, 2)));

            return retValue;
        }

        // -------------------------------------------------------------
        private dCn ReduceInnerProduct(dCn value)
        {
            // Folds using 2^36 mod (2^36 - 5) = 5, so t = (v >> 36) * 5 + (v & (2^36 - 1)).
            // Example: 2^36 + 3 gives 5 + 3 = 8. One conditional subtraction follows.
            dCn t = value.P(36).C(5).n(value.s(fcs));

            if (t.m(fcq) >= 0)
            {
                t = t.T(fcq);
            }

            // Keeps only the low 32 bits.
            dCn returnValue = t.s(new dCn(4294967295)); // value up to 32 bits

            return returnValue;
        }

        // -------------------------------------------------------------
        private byte[] NhBlock(byte[] data, int offset)
        {
            // Hashes one whole 1024-byte block for every stream in one pass and returns 8 bytes
            // per stream, big-endian.
            dCn[] key = new dCn[streamCount];

            int size = 8192;

            // Each stream's accumulator starts from the first 8 bytes of IWz.DP(8192) rather than
            // state.F.x, so the open-block accumulators are left untouched.
            byte[] key_data = IWz.DP(size);

            key[0] = new dCn(key_data, 0);
            if (tagBytes >= 8)
            {
                key[1] = new dCn(key_data, 0);
            }
            if (tagBytes >= 12)
            {
                key[2] = new dCn(key_data, 0);
            }
            if (tagBytes >= 16)
            {
                key[3] = new dCn(key_data, 0);
            }

            byte[] tempKey = new byte[streamCount * 8];
            switch (tagBytes)
            {
                case 4:
                    {
                        // state.F.H serves as the key offset; at this point NhReset or NhFinal has
                        // left it at the start of a block.
                        Nh32(state.F.B, state.F.H, data, offset, key, 1024);
                        break;
                    }
                case 8:
                    {
                        Nh64(state.F.B, state.F.H, data, offset, key, 1024);
                        break;
                    }
                case 12:
                    {
                        this.Nh96(state.F.B, state.F.H, data, offset, key, 1024);
                        break;
                    }
                case 16:
                    {
                        Nh128(state.F.B, state.F.H, data, offset, key, 1024);
                        break;
                    }
            }

            System.Array.Copy(key[0].F(), 0, tempKey, 0, 8);

            if (tagBytes >= 8)
            {
                System.Array.Copy(key[1].F(), 0, tempKey, 8, 8);
            }
            if (tagBytes >= 12)
            {
                System.Array.Copy(key[2].F(), 0, tempKey, 16, 8);
            }
            if (tagBytes >= 16)
            {
                System.Array.Copy(key[3].F(), 0, tempKey, 24, 8);
            }

            return tempKey;
        }

        // -------------------------------------------------------------
        private void NhUpdate(byte[] data, int offset, int count)
        {
            int bytes_processed;
            // Bytes pass through a 64-byte buffer so that NhHash gets whole 64-byte pieces.
            // state.F.H counts the bytes hashed, so the NH key offset moves with the position in
            // the block.
            int buf_index = (state.F.T);

            // Example: with 10 bytes buffered and 150 arriving, 54 fill the buffer and are hashed,
            // 64 more are hashed directly, and the last 32 are buffered.
            if ((buf_index + count) >= 64)
            {
                if (buf_index > 0) // Buffer was not empty, so fill it out ant process
                {
                    bytes_processed = 64 - buf_index;
                    System.Array.Copy(data, offset, state.F.q, buf_index, bytes_processed);

                    this.NhHash(state.F.q, 0, 64);

                    count -= bytes_processed;
                    offset += bytes_processed;
                    state.F.H += 64;
                }
                // With exactly 64 bytes left this is false, and those 64 bytes fill the buffer
                // completely, which its size allows.
                if (count > 64) // Just process the buffer from now since it is empty
                {
                    // The largest multiple of 64 not above count.
                    bytes_processed = count & (~(64 - 1));

                    this.NhHash(data, offset, bytes_processed);

                    count -= bytes_processed;
                    offset += bytes_processed;
                    state.F.H += bytes_processed;
                }
                buf_index = 0; // Buffer is empty, so reset index - just dump left over bytes.
            }

            System.Array.Copy(data, offset, state.F.q, buf_index, count);
            state.F.T = buf_index + count;
        }

        // -------------------------------------------------------------
        private byte[] NhFinal()
        {
            int i;
            int remainder;

            byte[] returnValue = new byte[streamCount * 8];

            if ((state.F.T) != 0)
            {
                // Pads the buffered bytes with zeros up to a multiple of 32, because the NH loops
                // work in 32-byte chunks; 40 bytes become 64.
                remainder = ((state.F.T) + 31) & (~(32 - 1));
                for (i = (state.F.T); i < remainder; i++)
                {
                    state.F.q[i] = 0;
                }
                this.NhHash(state.F.q, 0, remainder);
                // H grows by the unpadded count, so the length added below counts only real bytes.
                state.F.H += (state.F.T);
            }
            else if (state.F.H == 0)
            {
                // An empty message still hashes 32 zero bytes, so every accumulator gets a defined
                // NH value.
                for (remainder = 32, i = (state.F.T); i < remainder; i++)
                {
                    state.F.q[i] = 0;
                }
                this.NhHash(state.F.q, 0, remainder);
            }

            // Adds the block length in bits to each stream's sum: 1000 bytes add 8000.
            int nonceBits = (state.F.H) << 3;
            System.Array.Copy(state.F.x[0].i((uint)nonceBits).F(), 0, returnValue, 0, 8);
            if (tagBytes >= 8)
                System.Array.Copy(state.F.x[1].i((uint)nonceBits).F(), 0, returnValue, 8, 8);
            if (tagBytes >= 12)
                System.Array.Copy(state.F.x[2].i((uint)nonceBits).F(), 0, returnValue, 16, 8);
            if (tagBytes >= 16)
                System.Array.Copy(state.F.x[3].i((uint)nonceBits).F(), 0, returnValue, 24, 8);

            // Clears the buffer and accumulators for the next block.
            NhReset();

            return returnValue;
        }

        // -------------------------------------------------------------
        private void NhReset() {
            state.F.H = 0;
            state.F.T = 0;

            state.F.x[0].Y();
            if (tagBytes >= 8)
            {
                state.F.x[1].Y();
            }
            if (tagBytes >= 12)
            {
                state.F.x[2].Y();
            }
            if (tagBytes >= 16)
            {
                state.F.x[3].Y();
            }
        }

        // -------------------------------------------------------------
        private void NhHash(byte[] data, int offset, int count)
        {
            // count must be a positive multiple of 32, because the Nh loops stop only when the
            // remaining length reaches exactly zero.
            switch (tagBytes)
            {
                case 4:
                    {
                        Nh32(state.F.B, state.F.H, data, offset, state.F.x, count);
                        break;
                    }
                case 8:
                    {
                        Nh64(state.F.B, state.F.H, data, offset, state.F.x, count);
                        break;
                    }
                case 12:
                    {
                        this.Nh96(state.F.B, state.F.H, data, offset, state.F.x, count);
                        break;
                    }
                case 16:
                    {
                        Nh128(state.F.B, state.F.H, data, offset, state.F.x, count);
                        break;
                    }
            }
        }

        // -------------------------------------------------------------
        private void Nh32(byte[] key, int n, byte[] data, int offset, dCn[] len, int block_len)
        {
            // Each 32-byte chunk adds (k0+m0)(k4+m4) + (k1+m1)(k5+m5) + (k2+m2)(k6+m6) +
            // (k3+m3)(k7+m7). Message words are read little-endian and key words big-endian from
            // offset n. Each 32-bit addition wraps before the 64-bit product.
            dCn sums0 = len[0];

            do
            {
                uint m0 = LoadLittleEndian(data, offset);
                uint m1 = LoadLittleEndian(data, offset + 4);
                uint m2 = LoadLittleEndian(data, offset + 8);
                uint m3 = LoadLittleEndian(data, offset + 12);
                uint m4 = LoadLittleEndian(data, offset + 16);
                uint m5 = LoadLittleEndian(data, offset + 20);
                uint m6 = LoadLittleEndian(data, offset + 24);
                uint m7 = LoadLittleEndian(data, offset + 28);

                uint k0 = LoadBigEndian(key, n + 0);
                uint k1 = LoadBigEndian(key, n + 4);
                uint k2 = LoadBigEndian(key, n + 8);
                uint k3 = LoadBigEndian(key, n + 12);
                uint k4 = LoadBigEndian(key, n + 16);
                uint k5 = LoadBigEndian(key, n + 20);
                uint k6 = LoadBigEndian(key, n + 24);
                uint k7 = LoadBigEndian(key, n + 28);

                sums0 = sums0.n(dCn.d(k0 + m0, k4 + m4));
                sums0 = sums0.n(dCn.d(k1 + m1, k5 + m5));
                sums0 = sums0.n(dCn.d(k2 + m2, k6 + m6));
                sums0 = sums0.n(dCn.d(k3 + m3, k7 + m7));

                offset += 32; n += 32;
            } while ((block_len = block_len - 32) != 0);

            len[0] = sums0;
        }

        // -------------------------------------------------------------
        private void Nh64(byte[] key, int n, byte[] data, int offset, dCn[] len, int block_len)
        {
            dCn sums0 = len[0];
            dCn sums1 = len[1];

            // The second stream uses key words 16 bytes further on. Key words at offsets 0 to 15
            // are loaded once. Each chunk's k00 to k03 carry into k0 to k3, because the next
            // chunk's key starts 32 bytes later, at their offset.
            uint k0 = LoadBigEndian(key, n + 0);
            uint k1 = LoadBigEndian(key, n + 4);
            uint k2 = LoadBigEndian(key, n + 8);
            uint k3 = LoadBigEndian(key, n + 12);
            do
            {
                uint m0 = LoadLittleEndian(data, offset + 0);
                uint m1 = LoadLittleEndian(data, offset + 4);
                uint m2 = LoadLittleEndian(data, offset + 8);
                uint m3 = LoadLittleEndian(data, offset + 12);
                uint m4 = LoadLittleEndian(data, offset + 16);
                uint m5 = LoadLittleEndian(data, offset + 20);
                uint m6 = LoadLittleEndian(data, offset + 24);
                uint m7 = LoadLittleEndian(data, offset + 28);

                uint k4 = LoadBigEndian(key, n + 16);
                uint k5 = LoadBigEndian(key, n + 20);
                uint k6 = LoadBigEndian(key, n + 24);
                uint k7 = LoadBigEndian(key, n + 28);
                uint k00 = LoadBigEndian(key, n + 32);
                uint k01 = LoadBigEndian(key, n + 36);
                uint k02 = LoadBigEndian(key, n + 40);
                uint k03 = LoadBigEndian(key, n + 44);

                sums0 = sums0.n(dCn.d(k0 + m0, k4 + m4));
                sums1 = sums1.n(dCn.d(k4 + m0, k00 + m4));
                sums0 = sums0.n(dCn.d(k1 + m1, k5 + m5));
                sums1 = sums1.n(dCn.d(k5 + m1, k01 + m5));
                sums0 = sums0.n(dCn.d(k2 + m2, k6 + m6));
                sums1 = sums1.n(dCn.d(k6 + m2, k02 + m6));
                sums0 = sums0.n(dCn.d(k3 + m3, k7 + m7));
                sums1 = sums1.n(dCn.d(k7 + m3, k03 + m7));

                k0 = k00;
                k1 = k01;
                k2 = k02;
                k3 = k03;
                offset += 32;
                n += 32;
            } while ((block_len = block_len - 32) != 0);

            len[0] = sums0;
            len[1] = sums1;
        }

        // -------------------------------------------------------------
        private void Nh96(byte[] key, int n, byte[] data, int offset, dCn[] len, int block_len)
        {
            dCn sums0 = len[0];
            dCn sums1 = len[1];
            dCn sums2 = len[2];

            // The three streams sit 16 key bytes apart, so each chunk uses 64 key bytes, and the
            // upper 32 become the lower 32 for the next chunk.
            uint k0 = LoadBigEndian(key, n + 0);
            uint k1 = LoadBigEndian(key, n + 4);
            uint k2 = LoadBigEndian(key, n + 8);
            uint k3 = LoadBigEndian(key, n + 12);
            uint k4 = LoadBigEndian(key, n + 16);
            uint k5 = LoadBigEndian(key, n + 20);
            uint k6 = LoadBigEndian(key, n + 24);
            uint k7 = LoadBigEndian(key, n + 28);
            do
            {
                uint m0 = LoadLittleEndian(data, offset);
                uint m1 = LoadLittleEndian(data, offset + 4);
                uint m2 = LoadLittleEndian(data, offset + 8);
                uint m3 = LoadLittleEndian(data, offset + 12);
                uint m4 = LoadLittleEndian(data, offset + 16);
                uint m5 = LoadLittleEndian(data, offset + 20);
                uint m6 = LoadLittleEndian(data, offset + 24);
                uint m7 = LoadLittleEndian(data, offset + 28);

                uint k00 = LoadBigEndian(key, n + 32);
                uint k01 = LoadBigEndian(key, n + 36);
                uint k02 = LoadBigEndian(key, n + 40);
                uint k03 = LoadBigEndian(key, n + 44);
                uint k04 = LoadBigEndian(key, n + 48);
                uint k05 = LoadBigEndian(key, n + 52);
                uint k06 = LoadBigEndian(key, n + 56);
                uint k07 = LoadBigEndian(key, n + 60);


                sums0 = sums0.n(dCn.d(k0 + m0, k4 + m4));
                sums1 = sums1.n(dCn.d(k4 + m0, k00 + m4));
                sums2 = sums2.n(dCn.d(k00 + m0, k04 + m4));
                sums0 = sums0.n(dCn.d(k1 + m1, k5 + m5));
                sums1 = sums1.n(dCn.d(k5 + m1, k01 + m5));
                sums2 = sums2.n(dCn.d(k01 + m1, k05 + m5));
                sums0 = sums0.n(dCn.d(k2 + m2, k6 + m6));
                sums1 = sums1.n(dCn.d(k6 + m2, k02 + m6));
                sums2 = sums2.n(dCn.d(k02 + m2, k06 + m6));
                sums0 = sums0.n(dCn.d(k3 + m3, k7 + m7));
                sums1 = sums1.n(dCn.d(k7 + m3, k03 + m7));
                sums2 = sums2.n(dCn.d(k03 + m3, k07 + m7));

                k0 = k00;
                k1 = k01;
                k2 = k02;
                k3 = k03;
                k4 = k04;
                k5 = k05;
                k6 = k06;
                k7 = k07;

                offset += 32; n += 32;
            } while ((block_len = block_len - 32) != 0);

            len[0] = sums0;
            len[1] = sums1;
            len[2] = sums2;
        }

        // -------------------------------------------------------------
        private void Nh128(byte[] key, int n, byte[] data, int offset, dCn[] len, int block_len)
        {
            dCn sums0 = len[0];
            dCn sums1 = len[1];
            dCn sums2 = len[2];
            dCn sums3 = len[3];

            // Four streams at 16-byte key steps need 80 key bytes per chunk, and 48 of them carry
            // into the next chunk. In the last chunk of a 1024-byte block the window ends at byte
            // 1072, the full key length for four streams.
            uint k0 = LoadBigEndian(key, n + 0);
            uint k1 = LoadBigEndian(key, n + 4);
            uint k2 = LoadBigEndian(key, n + 8);
            uint k3 = LoadBigEndian(key, n + 12);
            uint k4 = LoadBigEndian(key, n + 16);
            uint k5 = LoadBigEndian(key, n + 20);
            uint k6 = LoadBigEndian(key, n + 24);
            uint k7 = LoadBigEndian(key, n + 28);
            do
            {
                uint m0 = LoadLittleEndian(data, offset + 0);
                uint m1 = LoadLittleEndian(data, offset + 4);
                uint m2 = LoadLittleEndian(data, offset + 8);
                uint m3 = LoadLittleEndian(data, offset + 12);
                uint m4 = LoadLittleEndian(data, offset + 16);
                uint m5 = LoadLittleEndian(data, offset + 20);
                uint m6 = LoadLittleEndian(data, offset + 24);
                uint m7 = LoadLittleEndian(data, offset + 28);

                uint k00 = LoadBigEndian(key, n + 32);
                uint k01 = LoadBigEndian(key, n + 36);
                uint k02 = LoadBigEndian(key, n + 40);
                uint k03 = LoadBigEndian(key, n + 44);
                uint k04 = LoadBigEndian(key, n + 48);
                uint k05 = LoadBigEndian(key, n + 52);
                uint k06 = LoadBigEndian(key, n + 56);
                uint k07 = LoadBigEndian(key, n + 60);
                uint k08 = LoadBigEndian(key, n + 64);
                uint k09 = LoadBigEndian(key, n + 68);
                uint k010 = LoadBigEndian(key, n + 72);
                uint k011 = LoadBigEndian(key, n + 76);


                sums0 = sums0.n(dCn.d(k0 + m0, k4 + m4));
                sums1 = sums1.n(dCn.d(k4 + m0, k00 + m4));
                sums2 = sums2.n(dCn.d(k00 + m0, k04 + m4));
                sums3 = sums3.n(dCn.d(k04 + m0, k08 + m4));
                sums0 = sums0.n(dCn.d(k1 + m1, k5 + m5));
                sums1 = sums1.n(dCn.d(k5 + m1, k01 + m5));
                sums2 = sums2.n(dCn.d(k01 + m1, k05 + m5));
                sums3 = sums3.n(dCn.d(k05 + m1, k09 + m5));
                sums0 = sums0.n(dCn.d(k2 + m2, k6 + m6));
                sums1 = sums1.n(dCn.d(k6 + m2, k02 + m6));
                sums2 = sums2.n(dCn.d(k02 + m2, k06 + m6));
                sums3 = sums3.n(dCn.d(k06 + m2, k010 + m6));
                sums0 = sums0.n(dCn.d(k3 + m3, k7 + m7));
                sums1 = sums1.n(dCn.d(k7 + m3, k03 + m7));
                sums2 = sums2.n(dCn.d(k03 + m3, k07 + m7));
                sums3 = sums3.n(dCn.d(k07 + m3, k011 + m7));

                k0 = k00;
                k1 = k01;
                k2 = k02;
                k3 = k03;
                k4 = k04;
                k5 = k05;
                k6 = k06;
                k7 = k07;
                k00 = k08;
                k01 = k09;
                k02 = k010;
                k03 = k011;

                offset += 32; n += 32;
            } while ((block_len = block_len - 32) != 0);

            len[0] = sums0;
            len[1] = sums1;
            len[2] = sums2;
            len[3] = sums3;
        }

        // -------------------------------------------------------------
        private static uint LoadBigEndian(byte[] data, int offset)
        {
            // Reads four bytes, most significant first.
            uint encodedValue = (((uint)data[offset + 0] << 24) & ((uint)(255) << 24))
                                        | (((uint)data[offset + 1] << 16) & ((uint)(255) << 16))
                                        | (((uint)data[offset + 2] << 8) & ((uint)(255) << 8))
                                        | ((uint)data[offset + 3] & ((uint)255));
            return encodedValue;
        }

        // -------------------------------------------------------------
        private static uint LoadLittleEndian(byte[] data, int offset)
        {
            // Reads four bytes, least significant first, which is how NH reads message words.
            uint encodedValue = (((uint)data[offset + 3] << 24) & ((uint)(255) << 24))
                                        | (((uint)data[offset + 2] << 16) & ((uint)(255) << 16))
                                        | (((uint)data[offset + 1] << 8) & ((uint)(255) << 8))
                                        | ((uint)data[offset + 0] & ((uint)255));
            return encodedValue;
        }

        // -------------------------------------------------------------
        private byte[] Kdf(int n, int count)
        {
            // Counter-mode derivation: the 16-byte input block has byte 7 set to the subkey index
            // n and byte 15 to a counter starting at 1. Each encrypted block is passed to hash.h,
            // and the final partial block passes only its first count bytes.
            IId hash = new IId();
            byte counter = 1;

            byte[] pktNum = new byte[16];
            byte[] out_buf = new byte[16];

            pktNum[7] = (byte)n;
            pktNum[15] = (byte)counter;
            // counter is a single byte; the largest request here, 1072 bytes, needs 67 blocks.
            while (count >= 16)
            {
                try
                {
                    kdfCipher.TransformBlock(pktNum,    // input Byte array
                    0,         // offset
                    16,        // bytes to transform
                    out_buf,        // output byte array
                    0);
                }
                catch (Exception err)
                {
                    throw new System.Security.Cryptography.CryptographicException(err.Message);
                }

                hash.h(out_buf, 0, 16);
                pktNum[15] = ++counter;
                count -= 16;
            }
            if (count > 0)
            {
                try
                {
                    kdfCipher.TransformBlock(pktNum,    // input Byte array
                    0,         // offset
                    16,        // bytes to transform
                    out_buf,        // output byte array
                    0);
                }
                catch (Exception err)
                {
                    throw new System.Security.Cryptography.CryptographicException(err.Message);
                }
                hash.h(out_buf, 0, count);
            }
            // Returns whatever hash.i yields from the bytes passed in.
            byte[] returnValue = hash.i();
            return returnValue;
        }

    } // class

}
