/*
 * Reads, writes, encrypts and decrypts two OpenPGP packet bodies: integrity-protected
 * symmetrically encrypted data (Xii) and the password-based session key packet (Xie) that carries
 * the key for it. Xii has two formats, chosen by its version field. Version 1 uses CFB with a
 * random quick-check prefix and a trailing 22-byte MDC packet. Version 2 splits data into AEAD
 * chunks, each with its own nonce, and ends with a final tag. Either e(...) or d(...) must run
 * before the streaming hooks nEH, nEg and nEL, because those set the cipher, hash, keys and
 * buffers the hooks use. Xie derives a key from a password through its S2K and then seals or opens
 * the session key with CFB (version 4) or HKDF plus AEAD (version 6).
 */
namespace rys250J {
    /// <summary>
    /// Encrypted data packet that works one-shot (Y, or e with an output) or streaming (nEH for
    /// reading; nEg and nEL for writing). The version field picks the CFB+MDC path (1) or the
    /// chunked AEAD path (2) in every method.
    /// </summary>
    internal sealed class Xii : XBn {
        private int version; // PGP version number
        private int blockSize; // bytes needed by crypt engine for a complete block
        private bool isDecrypting; // if decrypting (true) or encrypting (false)
        private edS cipher; // crypt algorithm
        private int pendingLength; // bytes in the work buffer that are not processed yet
        private byte cipherAlgorithm; // cipher algorithm ID
        private byte aeadAlgorithm; // AEAD Algorithm
        private byte chunkSizeOctet; // chunk size octet

        // Symmetrically Encrypted Integrity Protected Data Packet (SEIPD) v2 variables
        private byte[] aeadKey; // message key
        private byte[] aeadIv; // IV for AEAD
        private byte[] chunkBuffer; // Buffer for storing chunk data
        private int chunkPosition; // Position in chunk that new data will be added to
        private long processedBytes; // Number of bytes processed

        internal edS kxf; // MDC hash

        /// <summary>
        /// Whole packet body as read by nEC or produced by Y; one-shot decryption and the
        /// quick-check read take their input from here.
        /// </summary>
        private hXc encryptedData = new hXc(); // encrypted data
        /// <summary>
        /// Holds decrypted bytes that followed the quick-check prefix when decrypting; when
        /// encrypting, holds the random prefix until the first nEg call, which puts it in front of
        /// the data.
        /// </summary>
        private hXc prefixData = new hXc(); // Blocking Buffer
        /// <summary>
        /// Held-back plaintext. Streaming passes along all but its last 22 bytes, so the final 22
        /// bytes (a possible MDC packet) stay here for the check in e().
        /// </summary>
        private hXc plainTail = new hXc(); // decrypted data kept back for the MDC check
        /// <summary>
        /// Collects bytes that nEH has read but not processed yet; its size is twice the
        /// 131072-byte read size.
        /// </summary>
        private byte[] workBuffer = new byte[262144]; // used for directly copied
        private hXc salt = new hXc(); // salt for AEAD

        public Xii() {
            l(18);
            version = 1;
            isDecrypting = false;
            blockSize = 0;
            pendingLength = 0;

            // With octet 6 the chunk size is 1 << (6 + 6) = 4096 bytes.
            chunkSizeOctet = 6; // chunk size of 2**12 bytes
            chunkPosition = 0;
            processedBytes = 0;

            cipherAlgorithm = 7; // AES128
            aeadAlgorithm = 2; // OCB
        }

        public int O() {
            l();
            int result = version;
            return result;
        }

        public byte[] c() {
            l();
            byte[] result = encryptedData.s();
            return result;
        }

        public int P() {
            l();
            int result = encryptedData.q();
            return result;
        }

        public override int nEm() {
            int result = 1;
            return result;
        }

        /// <summary>
        /// Sets up decryption. Version 2 only derives the AEAD key and IV. Version 1 builds a CFB
        /// cipher, decrypts the first two blocks and checks that the last two prefix bytes repeat
        /// the two before them; a mismatch means a wrong key. Any failure is rethrown wrapped as
        /// error 130.
        /// </summary>
        public void e(byte[] key, int reserved, int algorithm) {
            try {
                isDecrypting = true;
                if (O() == 2) {
                    // SEIPD v2
                    deriveKeys(key, cipherAlgorithm, aeadAlgorithm);
                    int chunkSize = 1 << (chunkSizeOctet + 6);
                    // A ciphertext chunk carries its authentication tag, so the buffer holds one
                    // chunk plus one tag; decryptChunks treats a full buffer as one complete
                    // chunk.
                    chunkBuffer = new byte[chunkSize + Xih.Vc((int)aeadAlgorithm)];
                    chunkPosition = 0;
                    processedBytes = 0;
                    blockSize = Xih.c((int)cipherAlgorithm) / 8;
                } else {
                    // SEIPD v1
                    blockSize = Xih.c(algorithm) / 8;
                    cipher = Xih.r(algorithm, key, new byte[blockSize], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);

                    // check if key is right
                    hXc prefix = new hXc();
                    // The prefix is one block plus two check bytes. Two blocks are read so all of
                    // it can be decrypted; with 16-byte blocks that is 18 prefix bytes out of 32
                    // read.
                    int prefixLength = blockSize + 2;
                    int length = blockSize * 2;
                    byte[] buffer = new byte[length];

                    if (this.j()) {
                        // static data
                        int read = 0;
                        read = P(buffer, length);
                        // A fixed-length source can return fewer bytes than asked for. The loop
                        // keeps reading until two blocks are gathered, the source ends, or a read
                        // returns nothing.
                        if ((read < length) && k()) {
                            // not enough data read yet, need more bytes
                            int total = read;
                            byte[] more = new byte[length];
                            while ((total < length) && k() && read > 0) {
                                read = P(more, length - total);
                                if (read <= 0) {
                                    break;
                                }
                                Xih.j(more, 0, buffer, total, read);
                                total += read;
                            }

                            read = total;
                        }
                        length = Xih.sf(length, read);
                    } else {
                        // dynamic data
                        length = Xih.sf(length, P());
                        Xih.j(this.c(), 0, buffer, 0, length);
                    }

                    if (length < prefixLength) {
                        throw new htc(130, "Not enough data.");
                    }

                    byte[] decrypted = cipher.X(buffer, 0, length, false);
                    prefix.y(decrypted);

                    // With prefixLength 18 this compares byte 15 with byte 17 and byte 14 with
                    // byte 16, the same pattern d writes when it builds the prefix.
                    if (prefix.Gi(prefixLength - 3) != prefix.Gi(prefixLength - 1) || prefix.Gi(prefixLength - 4) != prefix.Gi(prefixLength - 2)) {
                        throw new htc(130, "The key is invalid.");
                    }

                    // start MDC
                    kxf = Xih.G(2);
                    // The MDC hash covers the whole decrypted prefix first, then the plaintext, in
                    // the same order the sender hashed them.
                    Xih.k(kxf, prefix.s(), prefixLength);

                    // keep the decrypted data that follows the prefix
                    prefixData.LO(prefix);
                    prefixData.GP(prefixLength);

                    // For fixed-length data the bytes after the prefix go to plainTail, so the
                    // streaming reader passes them on before new data and still holds back the
                    // trailing MDC bytes.
                    if (this.j()) {
                        plainTail.LO(prefixData);
                        prefixData.c();
                    }
                }
            } catch (System.Exception ex) {
                throw new htc(ex, 130, Xih.VG(130));
            }
        }

        /// <summary>
        /// One-shot decryption of the whole stored body into output. Version 1 decrypts and hashes,
        /// then moves the MDC packet into plainTail and cuts it from output; the caller must still
        /// call e() to check it. Version 2 decrypts all chunks and checks the final tag.
        /// </summary>
        public void e(byte[] key, int reserved, int algorithm, XYZ output) {
            try {
                this.e(key, reserved, algorithm);
                if (version == 1) {
                    // decrypt the data after the prefix (CFB)
                    int offset = prefixData.q() + blockSize + 2;
                    output.b(prefixData);
                    output.j(cipher.X(c(), offset, P() - offset, true));

                    // MDC calculation
                    Xih.k(kxf, output.j(), output.A() - 22);

                    // keep the trailing MDC packet for the check
                    plainTail.d(output.y(output.A() - 22), 22);

                    // remove the ModificationDetectionCode packet from the output
                    output.TI(output.A() - 22);
                } else {
                    output.A(decryptChunks(c(), 0, P(), true));
                }
            } catch (System.Exception ex) {
                throw new htc(ex, 130, Xih.VG(130));
            }
        }

        /// <summary>
        /// Sets up encryption. A nonzero aead switches to version 2 and records the algorithm and
        /// chunk octet. With aead 0 the current version stays, so a fresh object uses version 1.
        /// </summary>
        public void d(byte[] key, int reserved, int algorithm, int aead, int chunkOctet) {
            if (aead != 0) {
                version = 2;
                cipherAlgorithm = (byte)algorithm;
                aeadAlgorithm = (byte)aead;
                chunkSizeOctet = (byte)chunkOctet;
            }

            isDecrypting = false;
            blockSize = Xih.c(algorithm) / 8;

            if (version == 2) {
                // SEIPD v2
                salt.c();
                // A new 32-byte random salt goes in before deriveKeys, because HKDF reads it; naK
                // later writes the same salt into the packet.
                Xih.e(salt, 32);

                try {
                    deriveKeys(key, algorithm, aead);
                } catch (System.Exception ex) {
                    throw new htc(ex, 123, Xih.VG(123));
                }

                // When encrypting, the buffer holds only plaintext; the tag is added by the cipher
                // when a chunk is sealed.
                chunkBuffer = new byte[1 << (chunkOctet + 6)];
                chunkPosition = 0;
                processedBytes = 0;
            } else {
                // random prefix whose last two bytes repeat the two before them
                hXc prefix = new hXc();
                Xih.e(prefix, blockSize + 2);
                // With 16-byte blocks: 18 random bytes, then byte 17 is set to byte 15 and byte 16
                // to byte 14. That gives the repeat the decrypting side checks.
                prefix.q(prefix.q() - 1, prefix.Gi(prefix.q() - 3));
                prefix.q(prefix.q() - 2, prefix.Gi(prefix.q() - 4));
                prefixData.LO(prefix);
                cipher = Xih.r(algorithm, key, new byte[blockSize], false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                kxf = Xih.G(2);
            }
        }

        /// <summary>
        /// One-shot encryption into encryptedData. Version 1 hashes prefix, data and the MDC
        /// header, adds the digest to the plaintext and runs CFB over it all at once. Version 2
        /// seals every chunk and the final tag in one call.
        /// </summary>
        public void Y(byte[] key, int reserved, int algorithm, int aead, int chunkOctet, byte[] data, int length) {
            try {
                d(key, reserved, algorithm, aead, chunkOctet);
                if (version == 1) {
                    Xih.k(kxf, prefixData.s(), prefixData.q());
                    Xih.k(kxf, data, length);

                    // ModificationDetectionCode Packet Tag and Length (tag=19,len=length of(sha1))
                    byte[] mdcHeader = new byte[2]{
                        (byte)0xd3,
                        20
                    };
                    Xih.c(kxf, mdcHeader, 2);
                    XYZ plain = new XYZ();
                    plain.r(prefixData.s(), prefixData.q());
                    plain.r(data, length);
                    plain.r(mdcHeader, 2);
                    Xih.j(kxf, plain);

                    // CFB
                    encryptedData.y(cipher.h(plain.j(), 0, plain.A(), true));
                } else {
                    encryptedData.y(encryptChunks(data, 0, length, true));
                }
            } catch (System.Exception ex) {
                throw new htc(ex, 130, Xih.VG(130));
            }
        }

        /// <summary>
        /// Final integrity check after decryption. Version 2 does nothing here because
        /// decryptChunks has already checked each chunk tag and the final tag.
        /// </summary>
        public void e() {
            if (O() == 2) {
                // SEIPD v2
            } else {
                // SEIPD v1
                bool modified = true;

                // A valid trailer is exactly 22 bytes: tag byte 0xd3, length byte 20 and a 20-byte
                // digest. Any other size or header leaves modified true, so the call throws.
                if (plainTail.q() == (3 + 19)) {
                    if (plainTail.Gi(0) == 0xd3 && plainTail.Gi(1) == 20) {
                        try {
                            // q() - 20 is 2, so only the two header bytes are added to the hash,
                            // after all the plaintext before them.
                            Xih.c(kxf, plainTail.s(), plainTail.q() - 20);
                        } catch (System.Exception ex) {
                            throw new htc(ex, 130, Xih.VG(130));
                        }

                        // ModificationDetectionCode Packet Tag and Length
                        // remove '0xd3','0x14'
                        plainTail.GP(2);

                        XYZ digest = new XYZ();
                        Xih.j(kxf, digest);
                        // After the header is removed, plainTail holds just the received digest,
                        // and it must match the computed one byte for byte.
                        modified = !digest.P(plainTail.s(), plainTail.q());
                    }
                }

                if (modified) {
                    throw new htc(123, "The decrypted data was modified.");
                }

                // plainTail is cleared only after a check passes; a failure throws first and
                // leaves it as it was.
                plainTail.c();
            }
        }

        /// <summary>
        /// Writes the body: a version byte, then for version 2 the cipher, AEAD and chunk bytes,
        /// the 32-byte salt, then the ciphertext. It throws 113 when there is no ciphertext and s()
        /// is false.
        /// </summary>
        protected internal override void naK(hXc output) {
            XBk.k(output, version, 1);

            if (!(s() || encryptedData.q() > 0)) {
                throw new htc(113, Xih.VG(113));
            }

            if (version == 1) {
                output.k(encryptedData.s(), encryptedData.q());
            } else if (version == 2) {
                XBk.k(output, (int)cipherAlgorithm, 1);
                XBk.k(output, (int)aeadAlgorithm, 1);
                XBk.k(output, (int)chunkSizeOctet, 1);
                output.k(salt.s(), salt.q());
                output.k(encryptedData.s(), encryptedData.q());
            }
        }

        /// <summary>
        /// Parses the body. Version 1 takes all remaining bytes as ciphertext. Version 2 first
        /// reads the three algorithm bytes and the salt. Any other version throws 108.
        /// </summary>
        protected internal override void nEC() {
            version = s(1);

            if (version == 1) {
                encryptedData.c();
                y(encryptedData, -1);
            } else if (version == 2) {
                if (this.j()) {
                    // Fixed Length
                    byte[] header = new byte[35];
                    int read = P(header, header.Length);

                    if (read < header.Length) {
                        throw new htc(130, "Not enough data.");
                    }

                    cipherAlgorithm = header[0];
                    aeadAlgorithm = header[1];
                    chunkSizeOctet = header[2];
                    salt.y(XYn.q(header, 3, 32));
                    encryptedData.c();
                } else {
                    cipherAlgorithm = (byte)s(1);
                    aeadAlgorithm = (byte)s(1);
                    chunkSizeOctet = (byte)s(1);
                    salt.c();
                    y(salt, 32);
                    encryptedData.c();
                    y(encryptedData, -1);
                }
            } else {
                hXc message = new hXc();
                message.c("Do not support version ");
                message.i(version);
                message.G(" symmetrically encrypted integrity protected data packet.");
                throw new htc(108, message.V());
            }
        }

        /// <summary>
        /// Uses HKDF to turn the session key into the AEAD key and base IV. The salt is the packet
        /// salt and the info is the 5-byte packet header, so both sides must have the same header
        /// fields and salt first.
        /// </summary>
        private void deriveKeys(byte[] key, int cipherId, int aeadId) {
            int nonceLength = Xih.Vb(aeadId); // Nonce length
            byte[] info = buildAdditionalData();
            int keyLength = Xih.VE(cipherId) / 8; // Encryption Key length
            // The last 8 IV bytes are a counter and are not derived. Example: a 16-byte key and a
            // 15-byte nonce need 16 + 15 - 8 = 23 bytes, split as 16 key bytes and 7 IV bytes.
            int expandedLength = keyLength + nonceLength - 8; // HKDF expanded length
            byte[] expanded = Xih.h((short)3, info, salt.s(), key, expandedLength);

            aeadKey = new byte[keyLength]; // Encryption key
            XWP.h(expanded, 0, aeadKey, 0, keyLength);

            aeadIv = new byte[nonceLength]; // IV
            // The 8 counter bytes stay zero from the new array; incrementNonce then raises them
            // once per chunk.
            XWP.h(expanded, keyLength, aeadIv, 0, nonceLength - 8);
        }

        /// <summary>
        /// Gathers plaintext into chunkBuffer across calls and seals each full chunk with a new
        /// AEAD cipher built from the current nonce and header. processedBytes counts sealed
        /// plaintext for the final tag. When isFinal is set, any partial chunk is sealed and the
        /// final tag is added.
        /// </summary>
        private byte[] encryptChunks(byte[] data, int offset, int length, bool isFinal) {
            // v2
            XYc output = new XYc();
            int chunkSize = 1 << (chunkSizeOctet + 6); // chunk size in bytes
            int tagLength = Xih.Vc((int)aeadAlgorithm); // Tag Length

            int done = 0;
            while (done < length) {
                if (chunkPosition == 0) {
                    byte[] adata = buildAdditionalData();
                    cipher = Xih.S(cipherAlgorithm, aeadAlgorithm, aeadKey, aeadIv, adata, tagLength, false);
                }

                int remaining = length - done;
                int free = chunkSize - chunkPosition;
                if (chunkPosition < chunkSize) {
                    int count = free <= remaining ? free : remaining;
                    XWP.h(data, offset + done, chunkBuffer, chunkPosition, count);
                    chunkPosition += count;
                    done += count;
                    remaining -= count;
                }

                // On the final call a short remainder triggers an early flush. Example with
                // 4096-byte chunks and 5000 bytes: the first pass seals 4096 bytes (904 left), and
                // the second copies and seals the 904 bytes.
                bool isLastChunk = isFinal && remaining < chunkSize; //Last Chunk
                if (chunkPosition == chunkSize || isLastChunk) {
                    byte[] encrypted = cipher.d(chunkBuffer, 0, chunkPosition, true);
                    output.W(encrypted);
                    processedBytes += chunkPosition;
                    chunkPosition = 0;
                    incrementNonce();
                }
            }

            if (isFinal) {
                if (chunkPosition > 0) {
                    byte[] encrypted = cipher.d(chunkBuffer, 0, chunkPosition, true);
                    output.W(encrypted);
                    processedBytes += chunkPosition;
                    chunkPosition = 0;
                    incrementNonce();
                }
                byte[] tag = computeFinalTag();
                output.W(tag);
            }

            byte[] result = output.s();
            return result;
        }

        /// <summary>
        /// Reverse of encryptChunks: the buffer fills with chunk plus tag and is opened when full.
        /// On the final call the last tagLength bytes of the stream are taken as the final tag, not
        /// as chunk data, and they are checked against computeFinalTag.
        /// </summary>
        private byte[] decryptChunks(byte[] data, int offset, int length, bool isFinal) {
            // v2
            XYc output = new XYc();
            int total = length;
            int chunkCapacity = chunkBuffer.Length;
            int tagLength = Xih.Vc((int)aeadAlgorithm);

            int done = 0;
            while (done < total) {
                if (chunkPosition == 0) {
                    byte[] adata = buildAdditionalData();
                    cipher = Xih.S(cipherAlgorithm, aeadAlgorithm, aeadKey, aeadIv, adata, tagLength, true);
                }

                int remaining = total - done;
                if (chunkPosition < chunkCapacity) {
                    int free = chunkCapacity - chunkPosition;
                    int count = free <= remaining ? free : remaining;
                    XWP.h(data, offset + done, chunkBuffer, chunkPosition, count);
                    chunkPosition += count;
                    done += count;
                    remaining -= count;
                }

                // Fires once fewer than one tag's bytes remain unread, so part of the final tag
                // may already be in chunkBuffer.
                bool isLastChunk = isFinal && chunkPosition <= chunkCapacity && remaining < tagLength; //Last Chunk
                if (chunkPosition == chunkCapacity || isLastChunk) {
                    byte[] finalTag = new byte[tagLength];
                    if (isLastChunk) {
                        // Splits the final tag between the buffer and the unread input. Example:
                        // 16-byte tag, full buffer and 5 bytes left; the last 11 buffer bytes plus
                        // those 5 bytes form the tag.
                        int tagBytesInChunk = tagLength - remaining;
                        chunkPosition -= tagBytesInChunk;
                        XWP.h(chunkBuffer, chunkPosition, finalTag, 0, tagBytesInChunk);
                        XWP.h(data, offset + done, finalTag, tagBytesInChunk, remaining);
                    }

                    // If only the final tag was buffered, no empty chunk is opened and the nonce
                    // is not advanced.
                    if (chunkPosition > 0) {
                        byte[] plain = cipher.V(chunkBuffer, 0, chunkPosition, true);
                        processedBytes += plain.Length;
                        output.W(plain); // plaintext
                        chunkPosition = 0;
                        incrementNonce();
                    }

                    if (isLastChunk) {
                        byte[] expectedTag = computeFinalTag();
                        if (!XYn.z(expectedTag, finalTag)) {
                            throw new htc(130, "Invalid final AEAD authentication tag.");
                        }
                        // The final tag closes the stream, so any bytes after it are ignored.
                        break;
                    }
                }
            }

            byte[] result = output.s();
            return result;
        }

        /// <summary>
        /// Makes the closing tag by sealing an empty plaintext. The nonce is the one after the last
        /// chunk, and the associated data is the 5-byte header plus processedBytes in an 8-byte
        /// field (13 bytes), so any cut or added plaintext changes it.
        /// </summary>
        private byte[] computeFinalTag() {
            int tagLength = Xih.Vc((int)aeadAlgorithm);
            byte[] header = buildAdditionalData();
            byte[] adata = new byte[13];
            XWP.h(header, 0, adata, 0, header.Length); // put version/type/algo/chunk
            XYn.O(processedBytes, adata, 5, 8); // put counter to last 8 bytes
            cipher = Xih.S(cipherAlgorithm, aeadAlgorithm, aeadKey, aeadIv, adata, tagLength, false);
            byte[] tag = cipher.d(eBg.elh, 0, 0, true); // use an empty plaintext
            return tag;
        }

        /// <summary>
        /// Treats the last 8 IV bytes as one integer and adds one, giving each chunk and the final
        /// tag a different nonce.
        /// </summary>
        private void incrementNonce() {
            int start = aeadIv.Length - 8; // counter start
            long counter = XYn.wq(aeadIv, start, 8) + 1; // convert to integer
            XYn.O(counter, aeadIv, start, 8); // put to counter location
        }

        /// <summary>
        /// The packet header (tag byte with 0xc0 set, version, algorithms, chunk octet) used as
        /// HKDF info and as AEAD associated data. Sender and receiver must produce the same bytes.
        /// </summary>
        private byte[] buildAdditionalData() {
            byte[] header = new byte[5];
            header[0] = (byte)(N() | 0xc0);
            header[1] = (byte)version;
            header[2] = cipherAlgorithm;
            header[3] = aeadAlgorithm;
            header[4] = chunkSizeOctet;
            byte[] result = header;
            return result;
        }

        /// <summary>
        /// Streaming read hook. It reads up to 131072 bytes at a time into workBuffer. Version 1
        /// runs CFB on whole blocks into plainTail, and the rest at the end. Version 2 writes chunk
        /// output straight into kug and returns after the first non-empty result.
        /// </summary>
        protected internal override void nEH() {
            K = 0;
            kuh = 0;

            byte[] buffer = new byte[131072];
            int read = 0;
            bool isEnd = !k();

            do {
                read = P(buffer, 131072);
                if (!isEnd && h() == 0) {
                    isEnd = true;
                }

                if (read > 0) {
                    Xih.j(buffer, 0, workBuffer, pendingLength, read);
                    pendingLength += read;
                }

                if (pendingLength > 0) {
                    try {
                        if (version == 1) {
                            // CFB
                            int aligned = (pendingLength / blockSize) * blockSize;
                            // The unaligned remainder is handled in the final call only when the
                            // stream has ended and the output stays under 131072.
                            if (isEnd && (aligned + kuh < 131072)) {
                                if (isDecrypting) {
                                    plainTail.V(cipher.X(workBuffer, 0, pendingLength, true));
                                } else {
                                    plainTail.V(cipher.h(workBuffer, 0, pendingLength, true));
                                }
                                pendingLength = 0;
                            } else {
                                if (isDecrypting) {
                                    plainTail.V(cipher.X(workBuffer, 0, aligned, false));
                                } else {
                                    plainTail.V(cipher.h(workBuffer, 0, aligned, false));
                                }

                                if (aligned < pendingLength) {
                                    // remove the processed bytes
                                    Xih.j(workBuffer, aligned, workBuffer, 0, pendingLength - aligned);
                                    pendingLength -= aligned;
                                } else {
                                    pendingLength = 0;
                                }
                            }
                        } else {
                            byte[] processed;
                            if (isDecrypting) {
                                processed = decryptChunks(workBuffer, 0, pendingLength, isEnd);
                            } else {
                                processed = encryptChunks(workBuffer, 0, pendingLength, isEnd);
                            }
                            pendingLength = 0;

                            if ((processed != null) && processed.Length > 0) {
                                // kug is grown when the AEAD output plus what it already holds
                                // would not fit.
                                if ((processed.Length + kuh) > kug.Length) {
                                    byte[] larger = new byte[processed.Length + kuh];
                                    XWP.h(kug, 0, larger, 0, kuh);
                                    kug = larger;
                                }
                                XWP.h(processed, 0, kug, kuh, processed.Length);
                                kuh += processed.Length;
                                break;
                            }
                        }
                    } catch (System.Exception ex) {
                        throw new htc(ex, 130, Xih.VG(130));
                    }
                }
                // keep reading until more than the MDC packet length is held back
            }
            while (!isEnd && plainTail.q() <= (3 + 19) && read > 0);

            // Everything except the last 22 bytes goes to kug and is hashed; those 22 bytes stay
            // in plainTail, since they may be the MDC packet e() checks.
            if (plainTail.q() > (3 + 19)) {
                // hand over all but the last bytes, which may be the MDC packet
                Xih.j(plainTail.s(), 0, kug, kuh, plainTail.q() - (3 + 19));
                kuh += plainTail.q() - (3 + 19);

                // do MDC
                try {
                    Xih.k(kxf, plainTail.s(), plainTail.q() - (3 + 19));
                } catch (System.Security.Cryptography.CryptographicException ex) {
                    throw new htc((System.Exception)ex, 130, Xih.VG(130));
                }
                plainTail.GP(plainTail.q() - (3 + 19));
            }
        }

        /// <summary>
        /// Streaming write hook for the kuh bytes buffered in kug. Version 2 processes them as
        /// non-final chunks. Version 1 puts the prefix in front once, hashes and CFB-processes
        /// whole blocks, and moves leftover bytes to the front of kug for the next call.
        /// </summary>
        protected internal override void nEg() {
            hXc combined = new hXc();
            if (version == 2) {
                try {
                    if (kuh > 0) {
                        byte[] processed;
                        if (isDecrypting) {
                            processed = decryptChunks(kug, 0, kuh, false);
                        } else {
                            processed = encryptChunks(kug, 0, kuh, false);
                        }
                        b(processed, processed.Length);
                        kuh = 0;
                    }
                } catch (System.Exception ex) {
                    throw new htc(ex, 123, Xih.VG(123));
                }
            } else {
                byte[] data = kug;
                int length = kuh;

                if (prefixData.q() > 0) {
                    // prepend blocking data
                    combined.k(prefixData.s(), prefixData.q());
                    prefixData.c();
                    combined.k(kug, kuh);
                    data = combined.s();
                    length = combined.q();
                }

                // Example: 18 prefix bytes plus 100 data bytes is 118; with 16-byte blocks, 112
                // are processed and 6 carried over.
                int aligned = (length / blockSize) * blockSize;

                if (aligned > 0) {
                    byte[] processed;
                    try {
                        Xih.k(kxf, data, aligned);

                        if (isDecrypting) {
                            processed = cipher.X(data, 0, aligned, false);
                        } else {
                            processed = cipher.h(data, 0, aligned, false);
                        }
                    } catch (System.Exception ex) {
                        throw new htc(ex, 123, Xih.VG(123));
                    }
                    b(processed, aligned);
                }

                // left tail data
                kuh = length - aligned;
                Xih.j(data, aligned, kug, 0, kuh);
            }
        }

        /// <summary>
        /// Streaming finish. Version 2 processes the rest as the final call, adding the closing
        /// tag. Version 1 hashes the leftover bytes and the MDC header, adds the digest, and runs
        /// one last CFB pass so the MDC packet ends the ciphertext.
        /// </summary>
        protected internal override void nEL() {
            hXc result = new hXc();
            try {
                if (version == 2) {
                    byte[] processed;
                    if (isDecrypting) {
                        processed = decryptChunks(kug, 0, kuh, true);
                    } else {
                        processed = encryptChunks(kug, 0, kuh, true);
                    }
                    b(processed, processed.Length);

                    kuh = 0;
                    return;
                }

                // 1, append left-tail data, if any
                XYZ plain = new XYZ();
                if (kuh > 0) {
                    plain.r(kug, kuh);
                    Xih.k(kxf, kug, kuh);
                }

                // 2, ModificationDetectionCode Packet Tag(tag) and Length
                byte[] mdcHeader = new byte[2]{
                    (byte)0xd3,
                    20
                };
                Xih.c(kxf, mdcHeader, 2);
                plain.r(mdcHeader, 2);

                // 3, SHA1
                Xih.j(kxf, plain);

                // 4, CFB
                if (isDecrypting) {
                    result.y(cipher.X(plain.j(), 0, plain.A(), true));
                } else {
                    result.y(cipher.h(plain.j(), 0, plain.A(), true));
                }
            } catch (System.Exception ex) {
                throw new htc(ex, 123, Xih.VG(123));
            }

            b(result.s(), result.q());
        }

        /// <summary>
        /// Adds version and, for fixed or stored data, the ciphertext bytes to the base
        /// description. The version 2 algorithm, chunk and salt lines appear only when the data is
        /// not dynamic.
        /// </summary>
        public override string ToString() {
            base.ToString();
            U.G("\r\n\tVersion: ");
            U.i(O());
            U.G("\r\n\tEncrypted Data: ");

            if (j() || s()) {
                U.G("[Dynamic Data]");
                if (j()) {
                    U.G(", len = ");
                    U.i(h());
                }
            } else {
                Xih.HH(c(), P(), U);
                if (this.version == 2) {
                    U.G("\r\n\tCipher Algorithm: ");
                    U.G(Xih.rG(this.cipherAlgorithm));
                    U.G("\r\n\tAEAD Algorithm: ");
                    U.G(Xih.rc(this.aeadAlgorithm));
                    U.G("\r\n\tChunk Size: ");
                    U.i(this.chunkSizeOctet);
                    U.G("\r\n\tSalt: ");
                    Xih.HH(this.salt.s(), this.salt.q(), U);
                }
            }

            string text = U.V();
            return text;
        }
    }

    /// <summary>
    /// Password-based session key packet. Version 4 stores a CFB-encrypted algorithm byte and key.
    /// Version 6 stores an AEAD nonce, the sealed key and its tag.
    /// </summary>
    internal sealed class Xie : XBk {
        private int version; // version number
        private byte symmetricAlgorithm; // Symmetric algorithm ID
        private byte aeadAlgorithm; // AEAD algorithm ID
        private Xit s2k = new Xit(); // S2K
        private hXc encryptedSessionKey = new hXc(); // encrypted session key
        private hXc aeadTag = new hXc(); // AEAD AUTH TAG
        private hXc aeadNonce = new hXc(); // AEAD Nonce

        public Xie() {
            l(3);
            version = 4;
            symmetricAlgorithm = 3;
            aeadAlgorithm = 0;
        }

        public int c() {
            l();
            int result = version;
            return result;
        }

        /// <summary>
        /// The setters call F() only when the value really changes.
        /// </summary>
        public void nax(int value) {
            if (version != value) {
                version = value;
                F();
            }
        }

        public byte q() {
            l();
            byte result = symmetricAlgorithm;
            return result;
        }

        public void naQ(byte value) {
            if (symmetricAlgorithm != value) {
                symmetricAlgorithm = value;
                F();
            }
        }

        public Xit X() {
            l();
            Xit result = s2k;
            return result;
        }

        public byte[] W() {
            l();
            byte[] result = encryptedSessionKey.s();
            return result;
        }

        public int d() {
            l();
            int result = encryptedSessionKey.q();
            return result;
        }

        public int y() {
            l();
            int result = aeadAlgorithm;
            return result;
        }

        /// <summary>
        /// Choosing any nonzero AEAD algorithm also moves the packet to version 6; clearing it does
        /// not go back to version 4.
        /// </summary>
        public void nat(byte value) {
            if (aeadAlgorithm != value) {
                aeadAlgorithm = value;
                if (aeadAlgorithm != 0) {
                    version = 6;
                }
                F();
            }
        }

        /// <summary>
        /// First the S2K turns the password into key. If an encrypted session key is present it is
        /// decrypted into key; otherwise, for version 6 with AEAD, key is sealed and stored with a
        /// fresh nonce. Any failure is rethrown as error 130.
        /// </summary>
        public void e(string password, XYZ key) {
            try {
                Xit keySpecifier = X();
                keySpecifier.h(key, password, Xih.VE(symmetricAlgorithm));

                if ((W() != null) && (d() > 0)) {
                    if (version == 4) {
                        // v4 decrypt, Hardcoded CFB mode
                        edS cipher = Xih.r(symmetricAlgorithm, key.j(), new byte[Xih.c((int)symmetricAlgorithm) / 8], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                        byte[] decrypted = cipher.X(W(), 0, d(), true);

                        symmetricAlgorithm = decrypted[0];
                        key.A(XYn.q(decrypted, 1, decrypted.Length - 1));
                    } else if (version == 6) {
                        //v6 decrypt, Hardcoded HKDF mode
                        byte[] info = buildAdditionalData();
                        // The key-encryption key comes from HKDF with an empty salt and the 4-byte
                        // header as info; the same header is also the AEAD associated data.
                        byte[] keyEncryptionKey = Xih.h((short)3, info, eBg.elh, key.j(), Xih.VE(symmetricAlgorithm) / 8);
                        edS cipher = Xih.S(symmetricAlgorithm, aeadAlgorithm, keyEncryptionKey, aeadNonce.s(), info, Xih.Vc((int)aeadAlgorithm), true);

                        key.s();
                        XYZ sealedKey = new XYZ();
                        sealedKey.r(W(), d());
                        // The AEAD cipher expects ciphertext followed by its tag, so the stored
                        // key and tag are joined before opening.
                        sealedKey.r(aeadTag.s(), aeadTag.q());

                        key.A(cipher.V(sealedKey.j(), 0, sealedKey.A(), true));
                    } else {
                        throw new htc(108, "Unsupport version of Session key Packet.");
                    }
                } else if ((aeadAlgorithm != 0) && (version == 6)) {
                    int tagLength = Xih.Vc((int)aeadAlgorithm);
                    int nonceLength = Xih.Vb(aeadAlgorithm);
                    Xih.e(aeadNonce, nonceLength);

                    byte[] info = buildAdditionalData();
                    byte[] keyEncryptionKey = Xih.h((short)3, info, eBg.elh, key.j(), Xih.VE(symmetricAlgorithm) / 8);
                    edS cipher = Xih.S(symmetricAlgorithm, aeadAlgorithm, keyEncryptionKey, aeadNonce.s(), info, tagLength, false);
                    byte[] encrypted = cipher.d(key.j(), 0, key.A(), true);

                    // The sealed output ends with the tag; it is split into the key part and a
                    // separate tag, matching how the packet stores them.
                    encryptedSessionKey.y(XYn.q(encrypted, 0, encrypted.Length - tagLength));
                    aeadTag.y(XYn.q(encrypted, encrypted.Length - tagLength, tagLength));
                    F();
                }
            } catch (System.Exception ex) {
                throw new htc(ex, 130, Xih.VG(130));
            }
        }

        /// <summary>
        /// Version 4 writes version, algorithm, S2K and encrypted key. Other versions also write a
        /// count byte for the fields before the encrypted key, then AEAD ID, S2K length, S2K,
        /// nonce, encrypted key and tag.
        /// </summary>
        protected internal override void naK(hXc output) {
            if (version == 4) {
                XBk.k(output, version, 1);
                XBk.k(output, (int)symmetricAlgorithm & 0xff, 1);
                XBk.M(output, s2k);

                if (encryptedSessionKey.q() >= 0) {
                    output.k(encryptedSessionKey.s(), encryptedSessionKey.q());
                }
            } else {
                XBk.k(output, version, 1);
                hXc s2kData = new hXc();
                XBk.M(s2kData, s2k);
                int s2kLength = s2kData.q();
                // Counts the algorithm, AEAD and S2K-length bytes plus S2K and nonce. Example: a
                // 10-byte S2K and a 16-byte nonce give 29.
                int fieldsLength = 3 + s2kLength + aeadNonce.q(); // length of the following fields

                XBk.k(output, fieldsLength, 1);
                XBk.k(output, (int)symmetricAlgorithm, 1);
                XBk.k(output, (int)aeadAlgorithm, 1);
                XBk.k(output, s2kLength, 1);
                output.k(s2kData.s(), s2kData.q());
                output.k(aeadNonce.s(), aeadNonce.q());

                // encrypted session key
                output.k(encryptedSessionKey.s(), encryptedSessionKey.q());

                // AEAD Auth Tag
                output.k(aeadTag.s(), aeadTag.q());
            }
        }

        /// <summary>
        /// Parses the body. Version 5 and 6 derive the nonce length from the count byte and split
        /// the trailing bytes into encrypted key and tag. Unknown versions throw 108.
        /// </summary>
        protected internal override void nEC() {
            version = s(1);

            if (version == 4) {
                symmetricAlgorithm = (byte)s(1); // Symmetric cipher algorithm used to encrypt the following encrypted session key, ID
                i(s2k);
                encryptedSessionKey.c();
                y(encryptedSessionKey, -1); // Encrypted session key, remaining bytes
            } else if (version == 5 || version == 6) {
                int fieldsLength = s(1);
                symmetricAlgorithm = (byte)s(1);
                aeadAlgorithm = (byte)s(1);
                // Only AEAD IDs 2 and 3 are accepted; anything else is rejected before further
                // parsing.
                if (aeadAlgorithm != 2 && aeadAlgorithm != 3) {
                    string message = "Do not support AEAD Algorithm ID " + aeadAlgorithm;
                    throw new htc(108, message);
                }
                int s2kLength = s(1);
                i(s2k);
                // Example: count 29 with a 10-byte S2K leaves 29 - 3 - 10 = 16 nonce bytes; a
                // negative result means the counts do not fit together.
                int nonceLength = fieldsLength - 3 - s2kLength;
                if (nonceLength < 0) {
                    throw new htc(130, "Invalid AEAD nonce length.");
                }
                aeadNonce.c();
                y(aeadNonce, nonceLength);
                if (aeadNonce.q() != nonceLength) {
                    throw new htc(130, "Not enough data.");
                }
                hXc rest = new hXc();
                y(rest, -1);
                // The tag is the last tagLength bytes and the key is everything before it; fewer
                // bytes than one tag throws.
                int keyLength = rest.q() - Xih.Vc((int)aeadAlgorithm);
                if (keyLength < 0) {
                    throw new htc(130, "Not enough data.");
                }
                encryptedSessionKey.d(rest.s(), keyLength);
                aeadTag.y(rest.GV(keyLength));
            } else {
                hXc message = new hXc();
                message.c("Do not support version ");
                message.i(version);
                message.G(" symmetric key encrypted session key packet.");
                throw new htc(108, message.V());
            }
        }

        /// <summary>
        /// The 4-byte header (tag byte with 0xc0 set, version, algorithm, AEAD) used both as HKDF
        /// info and as AEAD associated data in e.
        /// </summary>
        private byte[] buildAdditionalData() {
            byte[] header = new byte[4];
            header[0] = (byte)(N() | 0xc0);
            header[1] = (byte)version;
            header[2] = symmetricAlgorithm;
            header[3] = aeadAlgorithm;
            byte[] result = header;
            return result;
        }

        public override string ToString() {
            base.ToString();
            int packetVersion = c();
            U.G("\r\n\tVersion: ");
            U.i(packetVersion);
            U.G("\r\n\tSymmetric Algorithm: ");
            U.G(Xih.rG(q()));
            U.G("\r\n\tS2K: ");
            U.G(s2k.ToString());
            U.G("\r\n\tEncrypted Session Key: ");
            Xih.HH(W(), d(), U);
            // AEAD algorithm, nonce and tag are shown only for versions above 4.
            if (packetVersion > 4) {
                U.G("\r\n\tAEAD algorithm: ");
                U.G(Xih.rc(y()));
                U.G("\r\n\tAEAD Nonce: ");
                Xih.HH(aeadNonce.s(), aeadNonce.q(), U);
                U.G("\r\n\tAEAD Tag: ");
                Xih.HH(aeadTag.s(), aeadTag.q(), U);
            }

            string text = U.V();
            return text;
        }
    }
}
