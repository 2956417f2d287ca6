/*
 * Encrypts and decrypts the body of a symmetrically encrypted data packet in two formats. Version
 * 1 uses CFB with a random prefix whose last two bytes repeat the two before them, plus a 22-byte
 * trailer checked against IntegrityHash. Version 2 splits the data into AEAD chunks, keyed by a
 * message key and nonce derived from the session key and a 32-byte salt, and ends with a final tag
 * over the total length. Whole bodies go through EncryptTo or DecryptTo. Streamed bodies go
 * through ReadStream, FlushRemaining and FinishStream, which share the chunk buffer, the counters
 * and the buffer l with its fill count i. InitializeEncryption or InitializeDecryption must run
 * first, since they set the cipher, keys and block size.
 */
namespace QueryRewriting {
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

/**
 * Symmetric Key Encrypted Data Packet (Version 1 or 2) (Type Id 18).
 */
internal sealed class SymmetricEncryptedDataPacket : EncryptedDataPacket
{
    /// <summary>
    /// 1 selects the CFB format and 2 the chunked AEAD format; ReadBody and InitializeEncryption
    /// set it, and nearly every method branches on it.
    /// </summary>
    private int version;
    private int blockSize;
    /// <summary>
    /// Set by the last Initialize call; the shared streaming methods read it to choose between
    /// decrypting and encrypting.
    /// </summary>
    private bool decrypting = false;
    private AeadCipher2 cipher;
    /// <summary>
    /// Count of bytes waiting in pendingBuffer between passes of ReadStream; in version 1 a partial
    /// block stays there until more data arrives.
    /// </summary>
    private int pendingLength = 0;
    private global::TextBuffer encryptedData = new global::TextBuffer();
    private global::TextBuffer randomPrefix = new global::TextBuffer();
    /// <summary>
    /// In version 1 this holds output that ReadStream has not yet released, so the last 22 bytes
    /// can be kept back for VerifyIntegrityTrailer.
    /// </summary>
    private global::TextBuffer trailer = new global::TextBuffer();
    /// <summary>
    /// Room for two reads of 131072 bytes, the amount ReadStream asks for at a time.
    /// </summary>
    private byte[] pendingBuffer = new byte[262144];
    /// <summary>
    /// 32 bytes, filled by InitializeEncryption or read by ReadBody, that DeriveAeadKeys mixes into
    /// the key derivation.
    /// </summary>
    private global::TextBuffer salt = new global::TextBuffer();
    private byte cipherAlgorithm;
    private byte aeadAlgorithm;
    private byte chunkSizeOctet;
    /// <summary>
    /// Both messageKey and nonce are set by DeriveAeadKeys; the last 8 bytes of nonce act as the
    /// chunk counter that IncrementNonce advances.
    /// </summary>
    private byte[] messageKey;
    private byte[] nonce;
    /// <summary>
    /// Holds one chunk across calls so a partial chunk can wait for more input; chunkFill counts
    /// how much of it is in use.
    /// </summary>
    private byte[] chunkBuffer;
    private int chunkFill;
    /// <summary>
    /// Total plaintext bytes passed through the chunk cipher, which ComputeFinalTag binds into the
    /// final tag.
    /// </summary>
    private long processedLength;
    internal AeadCipher2 IntegrityHash;

    /// <summary>
    /// Defaults to version 1; chunkSizeOctet 6 gives chunks of 1 &lt;&lt; 12 = 4096 bytes if a
    /// version 2 path runs without explicit settings.
    /// </summary>
    public SymmetricEncryptedDataPacket() :
        base()
    {
        k(18);
        version = 1;
        decrypting = false;
        blockSize = 0;
        pendingLength = 0;
        chunkSizeOctet = 6;
        chunkFill = 0;
        processedLength = 0;
        cipherAlgorithm = 7;
        aeadAlgorithm = 2;
    }

    public int GetVersion()
    {
        k();
        return version;
    }

    public byte[] GetBodyData()
    {
        k();
        return encryptedData.M();
    }

    public int GetBodyLength()
    {
        k();
        return encryptedData.q();
    }

    public override sealed int GetFormatVersion()
    {
        return 1;
    }

    /**
     * Decryption algorithm and key.
     */
    public void InitializeDecryption(byte[] key, int reserved, int algorithm)
    {
        try {
            decrypting = true;

            // Version 2 has no prefix check. It derives the message key and nonce, then sizes
            // chunkBuffer for a full chunk plus its tag so each encrypted chunk fits whole.
            if (GetVersion() == 2) {
                DeriveAeadKeys(key, cipherAlgorithm, aeadAlgorithm);
                // For example, chunkSizeOctet 6 gives 1 << 12 = 4096 bytes of plaintext per chunk.
                int chunkSize = 1 << (chunkSizeOctet + 6);
                chunkBuffer = new byte[chunkSize + CryptoUtil.iO(aeadAlgorithm)];
                chunkFill = 0;
                processedLength = 0;
                blockSize = CryptoUtil.G(cipherAlgorithm) / 8;
            } else {
                // Version 1 uses the caller's algorithm with a zero IV one block long.
                blockSize = CryptoUtil.G(algorithm) / 8;
                cipher = CryptoUtil.N(algorithm, key, new byte[blockSize], true, CipherMode.CFB,
                    PaddingMode.None);

                global::TextBuffer temp = new global::TextBuffer();

                // The prefix is one block plus two repeated bytes, e.g. 18 bytes for a 16-byte
                // block; two blocks are decrypted so the whole prefix is covered.
                int prefixSize = blockSize + 2;

                //  Decrypt the first two blocks.
                int toDecrypt = blockSize * 2;

                byte[] firstBytes = new byte[toDecrypt];

                // When W() is true the two blocks are read from the input, looping until enough
                // bytes arrive or a read or j() stops it; otherwise they are copied from the
                // stored body.
                if (W()) {
                    int read = this.j(firstBytes, toDecrypt);

                    if (read < toDecrypt && j()) {
                        int read2 = read;
                        byte[] b2 = new byte[toDecrypt];

                        while (read2 < toDecrypt && j() && read > 0 &&
                            (read = this.j(b2, toDecrypt - read2)) > 0) {
                            CryptoUtil.t(b2, 0, firstBytes, read2, read);
                            read2 += read;
                        }

                        read = read2;
                    }

                    toDecrypt = CryptoUtil.ij(toDecrypt, read);
                } else {
                    toDecrypt = CryptoUtil.ij(toDecrypt, GetBodyLength());
                    CryptoUtil.t(GetBodyData(), 0, firstBytes, 0, toDecrypt);
                }

                // With fewer bytes than the prefix, the repeated-byte check below cannot be made.
                if (toDecrypt < prefixSize) {
                    throw new PgpException(130, "Not enough data.");
                }

                byte[] first = cipher.G(firstBytes, 0, toDecrypt, false);

                //  Load prefix into our buffer.
                temp.E(first);

                // The last two prefix bytes must equal the two before them, or the key is
                // rejected; with an 18-byte prefix, index 15 is compared with 17 and 14 with 16.
                if (temp.JN(prefixSize - 3) != temp.JN(prefixSize - 1) ||
                    temp.JN(prefixSize - 4) != temp.JN(prefixSize - 2)) {
                    throw new PgpException(130, "The key is invalid.");
                }

                // IntegrityHash is started here and fed the prefix, so the later trailer check
                // covers the prefix as well as the data.
                IntegrityHash = CryptoUtil.Y(2);

                CryptoUtil.i(IntegrityHash, temp.M(), prefixSize);

                randomPrefix.IE(temp);
                randomPrefix.Jx(prefixSize);

                if (W()) {
                    trailer.IE(randomPrefix);
                    randomPrefix.v();
                }
            }
        } catch (System.Exception ex) {
            // Every failure in this method, including a rejected key, is rethrown as PgpException
            // with code 130.
            throw new PgpException(ex, 130, CryptoUtil.iK(130));
        }
    }

    public void DecryptTo(byte[] key, int reserved, int algorithm, ByteBuffer2 buffer)
    {
        try {
            InitializeDecryption(key, reserved, algorithm);

            // The plaintext is the prefix followed by the body decrypted from offset size.
            // IntegrityHash covers all but the last 22 bytes, which are moved to trailer and cut
            // from buffer for VerifyIntegrityTrailer.
            if (version == 1) {
                //  OpenPGP CFB mode.
                int size = randomPrefix.q() + blockSize + 2;

                buffer.F(randomPrefix);
                buffer.t(cipher.G(GetBodyData(), size, GetBodyLength() - size, true));
                CryptoUtil.i(IntegrityHash, buffer.u(), buffer.D() - 22);
                trailer.k(buffer.Y(buffer.D() - 22), 22);
                buffer.tt(buffer.D() - 22);
            } else {
                //  Type 2 packet.
                buffer.i(DecryptChunks(GetBodyData(), 0, GetBodyLength(), true));
            }
        } catch (System.Exception ex) {
            throw new PgpException(ex, 130, CryptoUtil.iK(130));
        }
    }

    /**
     * Encryption algorithm and key.
     */
    public void InitializeEncryption(byte[] key, int reserved, int algorithm, int aead, int chunkOctet)
    {
        // A nonzero aead switches to version 2 and records the algorithm ids; with zero, version
        // keeps its current value.
        if (aead != 0) {
            version = 2;
            cipherAlgorithm = (byte)algorithm;
            aeadAlgorithm = (byte)aead;
            chunkSizeOctet = (byte)chunkOctet;
        }

        decrypting = false;
        blockSize = CryptoUtil.G(algorithm) / 8;

        // Order matters: the fields above and the salt must be set before DeriveAeadKeys, because
        // BuildHeader and the salt feed the derivation.
        if (version == 2) {
            salt.v();
            CryptoUtil.A(salt, 32);

            try {
                DeriveAeadKeys(key, algorithm, aead);
            } catch (System.Exception ex) {
                throw new PgpException(ex, 123, CryptoUtil.iK(123));
            }

            // Unlike decryption, the encrypting buffer has no room for a tag, since the tag is
            // added to the output rather than read from the input.
            chunkBuffer = new byte[1 << (chunkOctet + 6)];
            chunkFill = 0;
            processedLength = 0;
        } else {
            // Version 1 builds a prefix of blockSize + 2 bytes with CryptoUtil.A and repeats the
            // two bytes before the end in the last two places, which is the check
            // InitializeDecryption makes.
            global::TextBuffer temp = new global::TextBuffer();
            CryptoUtil.A(temp, blockSize + 2);
            // With an 18-byte prefix, index 17 takes the value of index 15 and index 16 takes that
            // of index 14.
            temp.L(temp.q() - 1, temp.JN(temp.q() - 3));
            temp.L(temp.q() - 2, temp.JN(temp.q() - 4));

            randomPrefix.IE(temp);

            cipher = CryptoUtil.N(algorithm, key, new byte[blockSize], false, CipherMode.CFB,
                PaddingMode.None);

            // A fresh IntegrityHash is started; EncryptTo or the streaming methods feed it the
            // prefix and the data.
            IntegrityHash = CryptoUtil.Y(2);
        }
    }

    /**
     * Encryption algorithm and key.
     */
    public void EncryptTo(byte[] key, int reserved, int algorithm, int aead, int chunkOctet, byte[] bytes,
        int length)
    {
        try {
            InitializeEncryption(key, reserved, algorithm, aead, chunkOctet);

            // Hashing order is prefix, data, then the two check bytes, so the digest covers the
            // check bytes. The buffer is laid out in the same order and passed with IntegrityHash
            // to CryptoUtil.G, and the whole is then encrypted in one final pass.
            if (version == 1) {
                CryptoUtil.i(IntegrityHash, randomPrefix.M(), randomPrefix.q());
                CryptoUtil.i(IntegrityHash, bytes, length);

                byte[] check = new byte[2];
                check[0] = (byte)0xD3;
                check[1] = (byte)0x14;
                CryptoUtil.N(IntegrityHash, check, 2);

                ByteBuffer2 buffer = new ByteBuffer2();

                buffer.u(randomPrefix.M(), randomPrefix.q());
                buffer.u(bytes, length);
                buffer.u(check, 2);

                CryptoUtil.G(IntegrityHash, buffer);

                encryptedData.E(cipher.t(buffer.u(), 0, buffer.D(), true));
            } else {
                // Version 2 treats the whole input as the final piece, so the output ends with the
                // final tag.
                encryptedData.E(EncryptChunks(bytes, 0, length, true));
            }
        } catch (System.Exception ex) {
            throw new PgpException(ex, 130, CryptoUtil.iK(130));
        }
    }

    /**
     * Check integrity.
     */
    public void VerifyIntegrityTrailer()
    {
        // Version 2 data is checked by the chunk tags and the final tag in DecryptChunks, so there
        // is no trailer to verify.
        if (GetVersion() == 2) {
            return;
        }

        bool failed = true;

        // The trailer must be exactly 22 bytes: the two fixed check bytes followed by 20 bytes
        // that must match the digest.
        if (trailer.q() == 22 && trailer.JN(0) == (byte)0xD3 &&
            trailer.JN(1) == (byte)0x14) {
            try {
                // The first 22 - 20 = 2 bytes, the check bytes, are hashed, then dropped so only
                // the 20 compared bytes remain.
                CryptoUtil.N(IntegrityHash, trailer.M(), trailer.q() - 20);
            } catch (System.Exception ex) {
                throw new PgpException(ex, 130, CryptoUtil.iK(130));
            }

            trailer.Jx(2);

            ByteBuffer2 temp = new ByteBuffer2();

            CryptoUtil.G(IntegrityHash, temp);

            failed = !temp.i(trailer.M(), trailer.q());
        }

        // A missing trailer, a wrong length or a mismatch all end here with code 123.
        if (failed) {
            throw new PgpException(123, "The decrypted data was modified.");
        }

        trailer.v();
    }

    protected internal override void WriteBody(global::TextBuffer output)
    {
        // The version byte comes first. Version 2 then writes the three algorithm bytes and the
        // 32-byte salt before the data, which is the 35-byte header ReadBody reads back.
        PacketBase.v(output, version, 1);

        // When v() is false, an empty body is refused with code 113.
        if (!v() && encryptedData.q() <= 0) {
            throw new PgpException(113, CryptoUtil.iK(113));
        }

        if (version == 1) {
            output.F(encryptedData.M(), encryptedData.q());
        } else if (version == 2) {
            PacketBase.v(output, cipherAlgorithm, 1);
            PacketBase.v(output, aeadAlgorithm, 1);
            PacketBase.v(output, chunkSizeOctet, 1);

            output.F(salt.M(), salt.q());
            output.F(encryptedData.M(), encryptedData.q());
        }
    }

    protected internal override void ReadBody()
    {
        version = F(1);

        if (version == 1) {
            encryptedData.v();
            s(encryptedData, -1);
        } else if (version == 2) {
            // When W() is true, only the 35-byte header is read here (3 algorithm bytes and 32
            // salt bytes) and encryptedData is left empty; otherwise the fields and all remaining
            // bytes are read now.
            if (W()) {
                byte[] header = new byte[35];

                int read = this.j(header, header.Length);

                if (read < header.Length) {
                    throw new PgpException(130, "Not enough data.");
                }

                cipherAlgorithm = header[0];
                aeadAlgorithm = header[1];
                chunkSizeOctet = header[2];

                salt.E(ByteUtils.L(header, 3, 32));
                encryptedData.v();
            } else {
                cipherAlgorithm = (byte)F(1);
                aeadAlgorithm = (byte)F(1);
                chunkSizeOctet = (byte)F(1);

                salt.v();
                s(salt, 32);
                encryptedData.v();
                s(encryptedData, -1);
            }

            // 16 is the largest accepted octet, giving chunks of 1 << 22 bytes; larger values are
            // refused before any buffer is sized from them.
            if (chunkSizeOctet > 16) {
                string err = "Do not support chunk size octet " + chunkSizeOctet;
                throw new PgpException(108, err);
            }
        } else {
            // Any version other than 1 or 2 is refused with code 108.
            global::TextBuffer temp = new global::TextBuffer();
            temp.k("Do not support version ");
            temp.N(version);
            temp.B(" symmetrically encrypted integrity protected data packet.");

            throw new PgpException(108, temp.L());
        }
    }

    /**
     * Derives the message key and the nonce from the session key.
     */
    private void DeriveAeadKeys(byte[] key, int algorithm, int aead)
    {
        // saltSize, from CryptoUtil.ip(aead), is used as the nonce length. The derived vector is
        // keySize + saltSize - 8 bytes: the first keySize bytes become messageKey and the rest
        // fill all but the last 8 bytes of nonce, which stay zero as the chunk counter. For a
        // 32-byte key and a 16-byte nonce, 40 bytes are derived and 8 go to the nonce.
        int saltSize = CryptoUtil.ip(aead);

        // The header binds the keys to the version and algorithm fields, so those must already
        // hold their final values.
        byte[] prefix = BuildHeader();

        int keySize = CryptoUtil.ic(algorithm) / 8;

        int vectorSize = keySize + saltSize - 8;

        byte[] temp = CryptoUtil.i(3, prefix, salt.M(), key, vectorSize);

        messageKey = new byte[keySize];
        nonce = new byte[saltSize];

        BufferCopy.u(temp, 0, messageKey, 0, keySize);
        BufferCopy.u(temp, keySize, nonce, 0, saltSize - 8);
    }

    /// <summary>
    /// A chunk cipher is built only when chunkFill is 0. A partial chunk left by a non-final call
    /// therefore keeps its cipher and resumes on the next call.
    /// </summary>
    private byte[] EncryptChunks(byte[] input, int offset, int length, bool isFinal)
    {
        global::ByteBuffer anOctetArray = new global::ByteBuffer();
        int chunkSize = 1 << (chunkSizeOctet + 6);
        int tag = CryptoUtil.iO(aeadAlgorithm);

        int operated = 0;

        while (operated < length) {
            if (chunkFill == 0) {
                //  We are starting a new chunk
                byte[] prefix = BuildHeader();

                cipher = CryptoUtil.i(cipherAlgorithm, aeadAlgorithm, messageKey, nonce, prefix, tag, false);
            }

            //  Read input blocks
            int remainingInput = length - operated;
            int remainingBuffer = chunkSize - chunkFill;

            if (chunkFill < chunkSize) {
                //  If room in the buffer, move to the buffer
                int toMove = remainingBuffer <= remainingInput ?
                    remainingBuffer : remainingInput;

                BufferCopy.u(input, offset + operated, chunkBuffer, chunkFill, toMove);

                chunkFill += toMove;

                operated += toMove;
                remainingInput -= toMove;
            }

            //  Process a chunk if its full, or its the last chunk.
            if (chunkFill != chunkSize && (!isFinal || remainingInput >= chunkSize)) {
                continue;
            }

            // Encrypt the chunk and add it to our output
            byte[] output = cipher.r(chunkBuffer, 0, chunkFill, true);
            anOctetArray.P(output);

            processedLength += chunkFill;
            chunkFill = 0;

            //  Advance the nonce
            IncrementNonce();
        }

        //  Encrypt what is left in the buffer and append the final auth tag
        //  after all chunks have been processed.
        if (isFinal) {
            // Leftover data reaches this point when a non-final call left a partial chunk and the
            // final call brings no input.
            if (chunkFill > 0) {
                byte[] output = cipher.r(chunkBuffer, 0, chunkFill, true);
                anOctetArray.P(output);

                processedLength += chunkFill;
                chunkFill = 0;

                //  Advance the nonce
                IncrementNonce();
            }

            // A final call always appends the final tag, even when there was no data at all.
            byte[] finalTag = ComputeFinalTag();
            anOctetArray.P(finalTag);
        }

        return anOctetArray.u();
    }

    /// <summary>
    /// InitializeDecryption sizes chunkBuffer as a chunk plus its tag, so a full buffer is exactly
    /// one encrypted chunk with its tag. The final tag is the last tagSize bytes of the whole
    /// input.
    /// </summary>
    private byte[] DecryptChunks(byte[] input, int offset, int length, bool isFinal)
    {
        global::ByteBuffer anOctetArray = new global::ByteBuffer();

        int operated = 0;
        int chunkSize = chunkBuffer.Length;
        int tagSize = CryptoUtil.iO(aeadAlgorithm);

        while (operated < length) {
            if (chunkFill == 0) {
                //  We are starting a new chunk
                byte[] prefix = BuildHeader();

                cipher = CryptoUtil.i(cipherAlgorithm, aeadAlgorithm, messageKey, nonce, prefix, tagSize, true);
            }

            //  Read input blocks
            int remainingInput = length - operated;

            if (chunkFill < chunkSize) {
                //  If room in the buffer, move to the buffer
                int remainingBuffer = chunkSize - chunkFill;

                int toMove = remainingBuffer <= remainingInput ?
                    remainingBuffer : remainingInput;

                BufferCopy.u(input, offset + operated, chunkBuffer, chunkFill, toMove);

                chunkFill += toMove;

                operated += toMove;
                remainingInput -= toMove;
            }

            //  The last chunk is reached when only the final tag is left.
            bool isLast = isFinal && chunkFill <= chunkSize && remainingInput < tagSize;

            //  Process a chunk if its full, or its the last chunk.
            if (chunkFill != chunkSize && !isLast) {
                continue;
            }

            //  Define input buffer for final auth tag
            byte[] finalTag = new byte[tagSize];

            //  For the last chunk, move the end bytes of the buffer and the
            //  rest of the input to the 'finalTag'
            if (isLast) {
                // The final tag is split: the bytes still in the input finish it, and the rest
                // come off the end of the buffer. With a 16-byte tag and 5 input bytes left, 11
                // bytes are taken from the buffer end.
                int tail = tagSize - remainingInput;

                chunkFill -= tail;
                BufferCopy.u(chunkBuffer, chunkFill, finalTag, 0, tail);
                BufferCopy.u(input, offset + operated, finalTag, tail, remainingInput);
            }

            //  Decrypt the chunk and add it to our output
            if (chunkFill > 0) {
                byte[] decrypted = cipher.C(chunkBuffer, 0, chunkFill, true);
                processedLength += decrypted.Length;

                anOctetArray.P(decrypted);

                chunkFill = 0;
                // The nonce is advanced per chunk exactly as EncryptChunks does, so both sides
                // reach the same nonce for the final tag.
                IncrementNonce();
            }

            // Check the final tag
            // Message tampered if integrity verification fails
            if (isLast) {
                // The expected tag is recomputed from processedLength; a mismatch throws code 130,
                // and a match stops the loop.
                byte[] expected = ComputeFinalTag();

                if (!ByteUtils.B(expected, finalTag)) {
                    throw new PgpException(130, "Invalid final AEAD authentication tag.");
                }

                break;
            }
        }

        return anOctetArray.u();
    }

    /**
     * Gets the final auth tag after the final chunk has been processed.
     * The associated data is the packet header followed by the total
     * processed length as an 8 octet big-endian integer.
     */
    private byte[] ComputeFinalTag()
    {
        // The 13 bytes of associated data are the 5-byte header followed by processedLength in
        // bytes 5 to 12. Sealing an empty input yields just the tag. The cipher field is replaced,
        // and this happens after the last chunk has advanced the nonce.
        int tagSize = CryptoUtil.iO(aeadAlgorithm);
        byte[] prefixData = BuildHeader();
        byte[] prefix = new byte[13];
        BufferCopy.u(prefixData, 0, prefix, 0, prefixData.Length);
        ByteUtils.E(processedLength, prefix, 5, 8);
        cipher = CryptoUtil.i(cipherAlgorithm, aeadAlgorithm, messageKey, nonce, prefix, tagSize, false);
        byte[] tag = cipher.r(EmptyArrays.edg, 0, 0, true);

        return tag;
    }

    /**
     * Increments the nonce value
     */
    private void IncrementNonce()
    {
        // Only the last 8 nonce bytes change: they are read as a long, incremented by 1 and
        // written back, leaving the part derived in DeriveAeadKeys untouched.
        int noffset = nonce.Length - 8;
        long tempLong = ByteUtils.LN(nonce, noffset, 8) + 1;
        ByteUtils.E(tempLong, nonce, noffset, 8);
    }

    /**
     * Gets the header used for key derivation and as associated data
     * of the AEAD chunks.
     */
    private byte[] BuildHeader()
    {
        // The first byte is G() with its top two bits set. The header serves as the derivation
        // input and as each chunk's associated data, so both sides must build it from the same
        // fields.
        byte[] header = new byte[5];
        header[0] = (byte)(G() | 0xc0);
        header[1] = (byte)version;
        header[2] = cipherAlgorithm;
        header[3] = aeadAlgorithm;
        header[4] = chunkSizeOctet;
        return header;
    }

    protected internal override void ReadStream()
    {
        // Each pass starts with i at 0, so l only holds this pass's output.
        e = 0;
        i = 0;

        byte[] temp = new byte[131072];

        // lastPart starts true when j() is false and becomes true once o() returns 0; it decides
        // when the ciphers are told to finish.
        bool lastPart = !j();
        bool more = false;
        int read;

        do {
            read = this.j(temp, 131072);

            if (!lastPart && o() == 0) {
                lastPart = true;
            }

            if (read > 0) {
                CryptoUtil.t(temp, 0, pendingBuffer, pendingLength, read);
                pendingLength += read;
            }

            if (pendingLength > 0) {
                try {
                    if (version == 1) {
                        // Version 1 works on whole blocks. With 16-byte blocks and 100 pending
                        // bytes, 96 are processed and the other 4 are moved to the front of
                        // pendingBuffer.
                        int processSize = (pendingLength / blockSize) * blockSize;

                        // On the last part, and when the output stays under one read, everything
                        // pending is processed with the final flag, including a partial block.
                        if (lastPart && processSize + i < 131072) {
                            if (decrypting) {
                                trailer.A(cipher.G(pendingBuffer, 0, pendingLength, true));
                            } else {
                                trailer.A(cipher.t(pendingBuffer, 0, pendingLength, true));
                            }

                            pendingLength = 0;
                        } else {
                            if (decrypting) {
                                trailer.A(cipher.G(pendingBuffer, 0, processSize, false));
                            } else {
                                trailer.A(cipher.t(pendingBuffer, 0, processSize, false));
                            }

                            if (processSize < pendingLength) {
                                CryptoUtil.t(pendingBuffer, processSize, pendingBuffer, 0,
                                    pendingLength - processSize);
                                pendingLength -= processSize;
                            } else {
                                pendingLength = 0;
                            }
                        }
                    } else {
                        // Version 2 hands every pending byte to the chunk code, which keeps any
                        // partial chunk in chunkBuffer, so pendingBuffer can be emptied.
                        byte[] temps;

                        if (decrypting) {
                            temps = DecryptChunks(pendingBuffer, 0, pendingLength, lastPart);
                        } else {
                            temps = EncryptChunks(pendingBuffer, 0, pendingLength, lastPart);
                        }

                        pendingLength = 0;

                        if (temps != null && temps.Length > 0) {
                            // l is grown to exactly fit whenever the new output would overflow it,
                            // and the i bytes already there are copied across.
                            if (temps.Length + i > l.Length) {
                                byte[] tempd = new byte[(temps.Length + i)];
                                BufferCopy.u(l, 0, tempd, 0, i);
                                l = tempd;
                            }

                            BufferCopy.u(temps, 0, l, i, temps.Length);
                            i += temps.Length;

                            // Once output is produced, this pass returns it without reading more.
                            break;
                        }
                    }
                } catch (System.Exception ex) {
                    throw new PgpException(ex, 130, CryptoUtil.iK(130));
                }
            }

            // Reading continues while parts remain, at most 22 output bytes are held and the last
            // read returned data.
            more = !lastPart && trailer.q() <= 22 && read > 0;
        } while (more == true);

        //  ensure that the last 22 bytes remain in the buffer
        if (trailer.q() > 22) {
            CryptoUtil.t(trailer.M(), 0, l, i, trailer.q() - 22);
            i += trailer.q() - 22;

            try {
                CryptoUtil.i(IntegrityHash, trailer.M(), trailer.q() - 22);
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new PgpException(ex, 130, CryptoUtil.iK(130));
            }

            trailer.Jx(trailer.q() - 22);
        }
    }

    protected internal override void FlushRemaining()
    {
        //  INTEGRITY PROTECTED Version II Flush
        global::TextBuffer output = new global::TextBuffer();

        // In version 2 the buffered bytes go through the chunk code as non-final, so no final tag
        // is made here; FinishStream does that.
        if (version == 2) {
            try {
                if (i > 0) {
                    byte[] temps;

                    if (decrypting) {
                        temps = DecryptChunks(l, 0, i, false);
                    } else {
                        temps = EncryptChunks(l, 0, i, false);
                    }

                    x(temps, temps.Length);
                    i = 0;
                }
            } catch (System.Exception ex) {
                throw new PgpException(ex, 123, CryptoUtil.iK(123));
            }

            return;
        }

        // Version I Flush
        byte[] bytes = l;
        int length = i;

        // The prefix is placed in front of the data once and then cleared, so only the first flush
        // carries it.
        if (randomPrefix.q() > 0) {
            output.F(randomPrefix.M(), randomPrefix.q());
            randomPrefix.v();
            output.F(l, i);
            bytes = output.M();
            length = output.q();
        }

        // Only whole blocks are hashed and processed. With 37 bytes and 16-byte blocks, 32 are
        // handled and 5 are moved to the start of l for the next flush or FinishStream.
        int blocks = (length / blockSize) * blockSize;

        if (blocks > 0) {
            byte[] step;

            try {
                CryptoUtil.i(IntegrityHash, bytes, blocks);

                if (decrypting) {
                    step = cipher.G(bytes, 0, blocks, false);
                } else {
                    step = cipher.t(bytes, 0, blocks, false);
                }
            } catch (System.Exception ex) {
                throw new PgpException(ex, 123, CryptoUtil.iK(123));
            }

            x(step, blocks);
        }

        i = length - blocks;

        CryptoUtil.t(bytes, blocks, l, 0, i);
    }

    protected internal override void FinishStream()
    {
        global::TextBuffer output = new global::TextBuffer();

        try {
            // In version 2 the rest goes through as final, which appends the final tag on
            // encryption and checks it on decryption.
            if (version == 2) {
                byte[] step;

                if (decrypting) {
                    step = DecryptChunks(l, 0, i, true);
                } else {
                    step = EncryptChunks(l, 0, i, true);
                }

                x(step, step.Length);
                i = 0;

                return;
            } else {
                // Version 1 hashes the remaining bytes and then the two check bytes, appends the
                // check bytes, and passes buffer with IntegrityHash to CryptoUtil.G as EncryptTo
                // does. It then processes the result with the final flag.
                ByteBuffer2 buffer = new ByteBuffer2();

                if (i > 0) {
                    buffer.u(l, i);
                    CryptoUtil.i(IntegrityHash, l, i);
                }

                byte[] check = new byte[2];
                check[0] = (byte)0xD3;
                check[1] = (byte)0x14;
                CryptoUtil.N(IntegrityHash, check, 2);

                buffer.u(check, 2);

                CryptoUtil.G(IntegrityHash, buffer);

                if (decrypting) {
                    output.E(cipher.G(buffer.u(), 0, buffer.D(), true));
                } else {
                    output.E(cipher.t(buffer.u(), 0, buffer.D(), true));
                }
            }
        } catch (System.Exception ex) {
            throw new PgpException(ex, 123, CryptoUtil.iK(123));
        }

        x(output.M(), output.q());
    }

    public override sealed string ToString()
    {
        // Set stringbuffer
        base.ToString();
        // The algorithm details and salt are shown only for a stored version 2 body; dynamic data
        // shows a placeholder and, when W() is true, the length from o().
        M.B("\r\n\tVersion: ");
        M.N(GetVersion());

        M.B("\r\n\tEncrypted Data: ");

        if (W() || v()) {
            M.B("[Dynamic Data]");

            if (W()) {
                M.B(", len = ");
                M.x(o());
            }
        } else {
            CryptoUtil.iS(GetBodyData(), GetBodyLength(), M);

            if (version == 2) {
                M.B("\r\n\tCipher Algorithm: ");
                M.B(CryptoUtil.NK(cipherAlgorithm));
                M.B("\r\n\tAEAD Algorithm: ");
                M.B(CryptoUtil.NO(aeadAlgorithm));
                M.B("\r\n\tChunk Size: ");
                M.N(chunkSizeOctet);
                M.B("\r\n\tSalt: ");
                CryptoUtil.iS(salt.M(), salt.q(), M);
            }
        }

        return M.L();
    }
}}
