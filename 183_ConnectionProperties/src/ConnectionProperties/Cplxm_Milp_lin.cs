/*
 * Encrypts and decrypts packet bodies with the given password bytes in CFB mode without padding,
 * using three packet classes: a plain encrypted data packet, an integrity-protected data packet
 * whose plaintext ends in a 22-byte trailer, and a session key packet that turns a passphrase into
 * key bytes. Both data packets start their plaintext with blockSize + 2 bytes whose last two
 * repeat the two before them, and decryption checks this repeat to reject a wrong key.
 * InitEncryption or InitDecryption must run first because they set blockSize, the cipher engine
 * and the prefix state. After that, either a one-shot Encrypt/Decrypt call or the streaming
 * overrides ProcessBlocks, FinishPartialBlock and FinalizeOutput carry the data, and failures are
 * rethrown as PgpException with a numeric code.
 */
using System;

namespace ConnectionProperties {
    /// <summary>
    /// Data packet without an integrity trailer. After checking the prefix, both sides rebuild the
    /// engine with an IV taken from the ciphertext at offset 2, so encryption and decryption
    /// continue from the same state.
    /// </summary>
    internal sealed class EncryptedDataPacket : StreamedPacket {
        /// <summary>
        /// Bytes per cipher block: the value from CryptoHelper.K divided by 8. It is zero until an
        /// Init method runs, and ProcessBlocks and FinishPartialBlock divide by it.
        /// </summary>
        private int blockSize;
        /// <summary>
        /// Set by the Init method called last; every streaming step uses it to choose between
        /// cipher.s and cipher.x.
        /// </summary>
        private bool decrypting;
        private CipherEngine cipher;
        /// <summary>
        /// On the encrypt side this holds the plaintext check prefix; on the decrypt side it holds
        /// the ciphertext read in InitDecryption.
        /// </summary>
        private ByteBuffer2 prefix = new ByteBuffer2();
        /// <summary>
        /// Bytes carried from one ProcessBlocks call to the next, so that only whole blocks are
        /// processed before the input ends.
        /// </summary>
        private ByteBuffer2 pending = new ByteBuffer2();
        /// <summary>
        /// The packet body: WriteBody writes it, ReadBody fills it, and Encrypt/InitEncryption
        /// build it.
        /// </summary>
        private ByteBuffer2 encryptedData = new ByteBuffer2();

        /// <summary>Creates a new instance of <code>EncryptedDataPacket</code>. 
        /// </summary>
        public EncryptedDataPacket() {
            U(9);
        }

        /// <summary>
        /// Zero because this packet's WriteBody writes no version byte, unlike
        /// IntegrityProtectedDataPacket.
        /// </summary>
        public override int GetDefaultVersion() {
            int version = 0;
            return version;
        }

        /// <summary>Initializes the Symmetrically Encrypted Data Packet for decoding.
        /// </summary>
        /// <param name="password">This is a one dimentional array of bytes used as the password to decrypt with</param>
        /// <param name="offset">This is the position in the password array</param>
        /// <param name="algorithm">The symmetric key encrypted algorithm</param>
        public void InitDecryption(byte[] password, int offset, int algorithm) {
            try {
                decrypting = true;
                // Example: if CryptoHelper.K gives 128, blockSize is 16, prefixLength is 18 and
                // readLength is 32.
                blockSize = (CryptoHelper.K(algorithm)) / 8;
                // symmetric key algorithm
                cipher = CryptoHelper.U(algorithm, password, new byte[blockSize], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                // The length of the random prefix including its check bytes
                int prefixLength = blockSize + 2;
                // double the size of the block cipher for reading the encrypted data
                // in 2 parts from the input stream: 1) transition data of length
                // blockSize + 2, 2) at least the rest of the data file.
                int readLength = blockSize * 2;
                byte[] buffer = new byte[readLength];
                // When Q() holds, the first readLength bytes are read in one or more calls;
                // otherwise they are copied from ((Packet)this).a() for at most M() bytes.
                if (Q()) {
                    int count = 0;
                    count = y(buffer, readLength);
                    // A short first read is topped up, and each later read asks only for the bytes
                    // still missing. For example, 32 wanted and 20 read asks for 12 more. The loop
                    // stops when the buffer is full, when R() turns false or when a read returns
                    // nothing.
                    if (count < readLength && R()) {
                        int total = count;
                        byte[] chunk = new byte[readLength];
                        while (total < readLength && R() && count > 0) {
                            count = y(chunk, readLength - total);
                            if (count <= 0) {
                                break;
                            }
                            CryptoHelper.y(chunk, 0, buffer, total, count);
                            total += count;
                        }
                        count = total;
                    }
                    readLength = CryptoHelper.T(readLength, count);
                } else {
                    readLength = CryptoHelper.T(readLength, M());
                    CryptoHelper.y(((Packet)this).a(), 0, buffer, 0, readLength);
                }
                // The check below indexes up to prefixLength - 1, so with blockSize 16 at least 18
                // of the up to 32 bytes must be present.
                if (readLength < prefixLength) throw new PgpException(130, "Not enough data.");
                ByteBuffer2 decrypted = new ByteBuffer2();
                byte[] plain = cipher.s(buffer, 0, readLength, false);
                decrypted.E(plain);
                // The two bytes after the first blockSize must repeat the last two of that block.
                // With prefixLength 18, byte 17 must equal byte 15 and byte 16 must equal byte 14.
                // A mismatch means this password and algorithm do not decrypt the data, and it is
                // reported as an invalid key.
                if (decrypted.DT(prefixLength - 3) != decrypted.DT(prefixLength - 1) || decrypted.DT(prefixLength - 4) != decrypted.DT(prefixLength - 2)) throw new PgpException(130, "The key is invalid.");
                // The engine is rebuilt with an IV taken from the ciphertext at offset 2,
                // blockSize bytes long, just as InitEncryption does after encrypting its prefix.
                // Data decryption then continues from ciphertext offset blockSize + 2.
                cipher = CryptoHelper.U(algorithm, password, StringUtil.w(buffer, 2, blockSize), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                // prefix takes the raw ciphertext buffer, not the decrypted copy, so the bytes
                // after prefixLength can be decrypted again by the rebuilt engine. With blockSize
                // 16 that leaves 32 - 18 = 14 bytes.
                prefix.g(buffer, readLength);
                prefix.Dk(prefixLength);
                // In streamed mode these leftover ciphertext bytes move to pending, so
                // ProcessBlocks handles them before newly read data. prefix is emptied so it is
                // not used again.
                if (Q()) {
                    pending.DW(prefix);
                    prefix.g();
                }
            } catch (Exception ex) {
                throw new PgpException(ex, 130, CryptoHelper.RA(130));
            }
        }

        /// <summary>Decrypts the Symmetrically Encrypted Data Packet setting data in the target ByteBuffer2 object 
        /// </summary>
        /// <param name="password">This is a one dimentional array of bytes used as the password to decrypt with</param>
        /// <param name="offset">This is the position in the password array</param>
        /// <param name="algorithm">The symmetric key encrypted algorithm</param>
        /// <param name="target">This is the target ByteBuffer2 object</param>
        public void Decrypt(byte[] password, int offset, int algorithm, ByteBuffer2 target) {
            try {
                InitDecryption(password, offset, algorithm);
                // Decrypts the stored body from offset blockSize + 2 to its end, so the prefix and
                // check bytes never reach target.
                target.E(cipher.s(((Packet)this).a(), blockSize + 2, M() - blockSize - 2, true));
            } catch (Exception ex) {
                throw new PgpException(ex, 130, CryptoHelper.RA(130));
            }
        }

        /// <summary>Initializes the Symmetrically Encrypted Data Packet for encoding.
        /// </summary>
        /// <param name="password">This is a one dimentional array of bytes used as the password to encrypt with</param>
        /// <param name="offset">This is the position in the password array</param>
        /// <param name="algorithm">The symmetric key encrypted algorithm</param>
        public void InitEncryption(byte[] password, int offset, int algorithm) {
            try {
                decrypting = false;
                blockSize = CryptoHelper.K(algorithm) / 8;
                ByteBuffer2 randomPrefix = new ByteBuffer2();
                CryptoHelper.v(randomPrefix, blockSize + 2);
                // These two calls pair index E()-1 with E()-3 and index E()-2 with E()-4, the same
                // pairs InitDecryption compares. For 18 bytes that is 17 with 15 and 16 with 14.
                randomPrefix.a(randomPrefix.E() - 1, randomPrefix.DT(randomPrefix.E() - 3));
                randomPrefix.a(randomPrefix.E() - 2, randomPrefix.DT(randomPrefix.E() - 4));
                prefix.DW(randomPrefix);
                cipher = CryptoHelper.U(algorithm, password, new byte[blockSize], false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                // The prefix is encrypted with a fresh zero-filled IV array, and the result starts
                // encryptedData.
                encryptedData.E(cipher.x(prefix.O(), 0, prefix.E(), true));
                // Rebuilding the engine from the prefix ciphertext at offset 2 mirrors
                // InitDecryption, so data encrypted from here on matches how the decrypt side
                // continues.
                cipher = CryptoHelper.U(algorithm, password, StringUtil.w(encryptedData.O(), 2, blockSize), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
            } catch (Exception ex) {
                throw new PgpException(ex, 130, CryptoHelper.RA(130));
            }
        }

        /// <summary>Encrypts the data in the byte array as a Symmetrically Encrypted Data Packet
        /// </summary>
        /// <param name="password">This is a one dimentional array of bytes used as the password to encrypt with</param>
        /// <param name="offset">This is the position in the password array</param>
        /// <param name="algorithm">The symmetric key encrypted algorithm</param>
        /// <param name="data">This is a one dimentional array of bytes used as the data to encrypt</param>
        /// <param name="length">This is the number of bytes in the data to encrypt</param>
        public void Encrypt(byte[] password, int offset, int algorithm, byte[] data, int length) {
            try {
                InitEncryption(password, offset, algorithm);
                // The data is encrypted with the rebuilt engine and stored in encryptedData after
                // the prefix ciphertext, which is where Decrypt starts reading at offset blockSize
                // + 2.
                encryptedData.D(cipher.x(data, 0, length, true));
            } catch (Exception ex) {
                throw new PgpException(ex, 130, CryptoHelper.RA(130));
            }
        }

        protected internal override void ProcessBlocks() {
            // kiy counts the bytes this call places into the byte array U, starting from zero on
            // each call.
            I = 0;
            kiy = 0;

            // read first input block
            byte[] block = new byte[131072];
            bool finished = !R();
            int count = 0;
            count = y(block, 131072);

            // The input counts as finished when R() is false or a() is 0. Only then may a trailing
            // partial block be processed.
            if (!finished && a() == 0) {
                finished = true;
            }

            if (count > 0) {
                pending.U(block, count);
            }

            if (pending.E() > 0) {
                try {
                    // Rounds down to whole blocks. For example, 40 pending bytes with blockSize 16
                    // gives 32.
                    int fullBlocks = pending.E() / blockSize * blockSize;
                    ByteBuffer2 output = new ByteBuffer2();

                    // When the input is finished and the result stays under 131072 bytes, all
                    // pending bytes, including a partial block, are processed with true as the
                    // last argument and pending is emptied. Otherwise only whole blocks go through
                    // with false, and the rest waits in pending. With 40 bytes mid-stream, 32 are
                    // processed and 8 remain.
                    if (finished && fullBlocks + kiy < 131072) {
                        if (decrypting) {
                            output.E(cipher.s(pending.O(), 0, pending.E(), true));
                        } else {
                            output.E(cipher.x(pending.O(), 0, pending.E(), true));
                        }

                        pending.g();
                        CryptoHelper.y(output.O(), 0, U, kiy, output.E());
                        kiy += output.E();
                    } else {
                        // write encrypted data for which we do have our complete block of blockSize
                        if (decrypting) {
                            output.E(cipher.s(pending.O(), 0, fullBlocks, false));
                        } else {
                            output.E(cipher.x(pending.O(), 0, fullBlocks, false));
                        }
                        pending.Dk(fullBlocks);
                        CryptoHelper.y(output.O(), 0, U, kiy, output.E());
                        kiy += fullBlocks;
                    }
                } catch (Exception ex) {
                    throw new PgpException(ex, 130, CryptoHelper.RA(130));
                }
            }
        }

        protected internal override void FinishPartialBlock() {
            if (prefix.E() > 0) {
                prefix.g();
            }

            // Only the part of kiy that fills whole blocks goes through the engine and on to P.
            // For example, kiy 50 with blockSize 16 gives 48, and the other 2 bytes stay.
            int length = kiy / blockSize * blockSize;

            if (length > 0) {
                byte[] buff;
                try {
                    if (decrypting) {
                        buff = cipher.s(U, 0, length, false);
                    } else {
                        buff = cipher.x(U, 0, length, false);
                    }
                } catch (Exception ex) {
                    throw new PgpException(ex, 123, CryptoHelper.RA(123));
                }

                P(buff, length);
            }
            // kiy drops to the remainder below one block (50 - 48 = 2), and those bytes move to
            // the front of U for the next ProcessBlocks or FinalizeOutput.
            kiy -= length;
            CryptoHelper.y(U, length, U, 0, kiy);
        }

        protected internal override void FinalizeOutput() {
            ByteBuffer2 output = new ByteBuffer2();

            try {
                // When kiy is 0 the buffer stays empty, but the engine call below still runs with
                // true as the last argument and zero bytes.
                ByteBuffer2 remaining = new ByteBuffer2();
                if (kiy > 0) {
                    remaining.U(U, kiy);
                }

                if (decrypting) {
                    output.E(cipher.s(remaining.O(), 0, remaining.E(), true));
                } else {
                    output.E(cipher.x(remaining.O(), 0, remaining.E(), true));
                }
            } catch (Exception ex) {
                throw new PgpException(ex, 123, CryptoHelper.RA(123));
            }

            P(output.O(), output.E());
        }

        protected internal override void WriteBody(ByteBuffer2 output) {
            // An empty body is rejected with code 113 unless x() holds; ToString also shows the
            // x() case as dynamic data rather than as body bytes.
            if (!x() && encryptedData.E() <= 0) {
                throw new PgpException(113, CryptoHelper.RA(113));
            }

            output.U(encryptedData.O(), encryptedData.E());
        }

        protected internal override void ReadBody() {
            // The whole remaining body is ciphertext, because this packet has no version byte to
            // read first.
            encryptedData.g();
            N(encryptedData, -1);
        }

        public override string ToString() {
            base.ToString();
            l.j("\r\n\tEncrypted Data: ");
            // For streamed or dynamic data, only a marker is printed, plus the length a() when Q()
            // holds; otherwise the stored body bytes are printed.
            if (Q() || x()) {
                l.j("[Dynamic Data]");
                if (Q()) {
                    l.j(", len = ");
                    l.a(a());
                }
            } else {
                CryptoHelper.M(((Packet)this).a(), M(), l);
            }
            string result = l.a();
            return result;
        }
    }

    /// <summary>
    /// Data packet whose plaintext is: prefix, data, the two bytes 211 and 20, then the bytes
    /// CryptoHelper.s adds from integrityCipher. integrityCipher has taken everything before them
    /// in the same order. On decryption the last 22 plaintext bytes are held back in processed, and
    /// VerifyTrailer checks them against integrityCipher.
    /// </summary>
    internal sealed class IntegrityProtectedDataPacket : StreamedPacket {
        private int version;
        private ByteBuffer2 encryptedData = new ByteBuffer2();
        private ByteBuffer2 prefix = new ByteBuffer2();
        private int blockSize;
        /// <summary>
        /// Bytes produced by the engine but not yet passed on. During decryption its last 22 bytes
        /// stay behind for VerifyTrailer.
        /// </summary>
        private ByteBuffer2 processed = new ByteBuffer2();
        /// <summary>
        /// 262144 bytes holds a carry-over shorter than one block plus a full 131072-byte read.
        /// </summary>
        private byte[] inputBuffer = new byte[262144];
        private bool decrypting;
        private CipherEngine cipher;
        /// <summary>
        /// Number of valid bytes at the front of inputBuffer that are still waiting for a whole
        /// block.
        /// </summary>
        private int inputLength;
        /// <summary>
        /// Must receive every plaintext byte in stream order (prefix, data, marker) so that the
        /// trailer check matches on both sides.
        /// </summary>
        internal CipherEngine integrityCipher;

        public IntegrityProtectedDataPacket() {
            U(18);
            version = 1;
            decrypting = false;
            blockSize = 0;
            inputLength = 0;
        }

        public int GetVersion() {
            ((Packet)this).y();
            int result = version;
            return result;
        }

        public byte[] GetBody() {
            ((Packet)this).y();
            byte[] result = encryptedData.O();
            return result;
        }

        public int GetBodyLength() {
            ((Packet)this).y();
            int result = encryptedData.E();
            return result;
        }

        public override int GetDefaultVersion() {
            int result = 1;
            return result;
        }

        /// <summary> Initializes the Symmetric-Key Encrypted Integrity Protected Data Packet for decoding.
        /// </summary>
        /// <param name="password">This is a one dimensional array of bytes used as the password to decrypt with.</param>
        /// <param name="offset">This is the position in the password array.</param>
        /// <param name="algorithm">The symmetric key encrypted algorithm.</param>
        public void InitDecryption(byte[] password, int offset, int algorithm) {
            try {
                decrypting = true;
                blockSize = (CryptoHelper.K(algorithm)) / 8;
                cipher = CryptoHelper.U(algorithm, password, new byte[blockSize], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                ByteBuffer2 decrypted = new ByteBuffer2();
                int prefixLength = blockSize + 2;
                int readLength = blockSize * 2;
                byte[] buffer = new byte[readLength];
                if (Q()) {
                    int count = 0;
                    count = y(buffer, readLength);

                    if (count < readLength && R()) {
                        int total = count;
                        byte[] chunk = new byte[readLength];
                        while (total < readLength && R() && count > 0) {
                            count = y(chunk, readLength - total);
                            if (count <= 0) {
                                break;
                            }
                            CryptoHelper.y(chunk, 0, buffer, total, count);
                            total += count;
                        }
                        count = total;
                    }
                    readLength = CryptoHelper.T(readLength, count);
                } else {
                    readLength = CryptoHelper.T(readLength, GetBodyLength());
                    CryptoHelper.y(GetBody(), 0, buffer, 0, readLength);
                }

                // Same length rule as EncryptedDataPacket: with blockSize 16, at least 18 bytes
                // are needed for the check that follows.
                if (readLength < prefixLength) throw new PgpException(130, "Not enough data.");

                byte[] plain = cipher.s(buffer, 0, readLength, false);
                decrypted.E(plain);
                // Same repeated-byte check as EncryptedDataPacket, but the engine is not rebuilt
                // afterwards. The cipher object that decrypted the first readLength bytes goes on
                // to the rest.
                if (decrypted.DT(prefixLength - 3) != decrypted.DT(prefixLength - 1) || decrypted.DT(prefixLength - 4) != decrypted.DT(prefixLength - 2)) throw new PgpException(130, "The key is invalid.");

                // integrityCipher is created here and given the first prefixLength decrypted
                // bytes, so the prefix and check bytes count toward the trailer comparison.
                integrityCipher = CryptoHelper.L(2);
                CryptoHelper.U(integrityCipher, decrypted.O(), prefixLength);
                // Unlike EncryptedDataPacket, prefix keeps the decrypted copy. With blockSize 16
                // that is the 14 plaintext bytes after the 18-byte prefix.
                prefix.DW(decrypted);
                prefix.Dk(prefixLength);
                // In streamed mode these plaintext bytes start processed, so ProcessBlocks passes
                // them on before any newly decrypted data.
                if (Q()) {
                    processed.DW(prefix);
                    prefix.g();
                }
            } catch (Exception ex) {
                throw new PgpException(ex, 130, CryptoHelper.RA(130));
            }
        }

        public void DecryptInto(byte[] password, int offset, int algorithm, ByteBuffer2 target) {
            try {
                InitDecryption(password, offset, algorithm);
                // The ciphertext offset where InitDecryption stopped. With blockSize 16 and all 32
                // bytes read, start is 14 + 16 + 2 = 32.
                int start = prefix.E() + blockSize + 2;
                target.DW(prefix);
                target.D(cipher.s(GetBody(), start, GetBodyLength() - start, true));
                // All but the last 22 bytes go to integrityCipher. Those 22 bytes, the marker plus
                // 20 bytes to compare, move to processed and are cut from target, so VerifyTrailer
                // must run afterwards. From 100 decrypted bytes, 78 are returned.
                CryptoHelper.U(integrityCipher, target.O(), target.E() - 22);
                processed.g(target.Dn(target.E() - 22), 22);
                target.DQ(target.E() - 22);
            } catch (Exception ex) {
                throw new PgpException(ex, 130, CryptoHelper.RA(130));
            }
        }

        /// <summary>Initializes the Symmetric-Key Encrypted Integrity Protected Data Packet for encoding.
        /// </summary>
        /// <param name="password">This is a one dimensional array of bytes used as the password to encrypt with.</param>
        /// <param name="offset">This is the position in the password array.</param>
        /// <param name="algorithm">The symmetric key encrypted algorithm.</param>
        public void InitEncryption(byte[] password, int offset, int algorithm) {
            // Unlike EncryptedDataPacket, the prefix is neither encrypted nor used to rebuild the
            // engine here. It stays plaintext until Encrypt or FinishPartialBlock feeds it through
            // integrityCipher and the engine.
            decrypting = false;
            blockSize = (CryptoHelper.K(algorithm)) / 8;
            ByteBuffer2 randomPrefix = new ByteBuffer2();
            CryptoHelper.v(randomPrefix, blockSize + 2);
            randomPrefix.a(randomPrefix.E() - 1, randomPrefix.DT(randomPrefix.E() - 3));
            randomPrefix.a(randomPrefix.E() - 2, randomPrefix.DT(randomPrefix.E() - 4));
            prefix.DW(randomPrefix);
            cipher = CryptoHelper.U(algorithm, password, new byte[blockSize], false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
            integrityCipher = CryptoHelper.L(2);
        }

        /// <summary>Initializes the Symmetric-Key Encrypted Integrity Protected Data Packet for encoding, using data from the byte array.
        /// </summary>
        /// <param name="password">This is a one dimensional array of bytes used as the password to encrypt with.</param>
        /// <param name="offset">This is the position in the password array.</param>
        /// <param name="algorithm">The symmetric key encrypted algorithm.</param>
        /// <param name="data">This is a one dimensional array of bytes used as the data to encrypt.</param>
        /// <param name="length">This is the number of bytes in the data to encrypt.</param>
        public void Encrypt(byte[] password, int offset, int algorithm, byte[] data, int length) {
            try {
                InitEncryption(password, offset, algorithm);
                // integrityCipher takes the prefix, then the data, then the two marker bytes,
                // which is the order they appear in the plaintext and the order the decrypt side
                // feeds them.
                CryptoHelper.U(integrityCipher, prefix.O(), prefix.E());
                CryptoHelper.U(integrityCipher, data, length);
                byte[] trailer = new byte[2];
                trailer[0] = 211;
                trailer[1] = 20;

                CryptoHelper.R(integrityCipher, trailer, 2);
                BufferWriter plain = new BufferWriter();
                plain.AppendBytesPrefix(prefix.O(), prefix.E());
                plain.AppendBytesPrefix(data, length);
                plain.AppendBytesPrefix(trailer, 2);
                // plain is handed to CryptoHelper.s after the marker, and the whole of plain,
                // trailer included, is then encrypted in a single call with true as the last
                // argument.
                CryptoHelper.s(integrityCipher, plain);
                encryptedData.E(cipher.x(plain.GetBytes(), 0, plain.Length(), true));
            } catch (Exception ex) {
                throw new PgpException(ex, 130, CryptoHelper.RA(130));
            }
        }

        public void VerifyTrailer() {

            bool modified = true;
            // The trailer must be exactly 22 bytes starting with 211 and 20. A shorter or longer
            // tail, or a different marker, leaves modified true and throws code 123.
            if (processed.E() == 22 && processed.DT(0) == 211 && processed.DT(1) == 20) {
                try {
                    // Only 22 - 20 = 2 bytes, the marker, go to integrityCipher, matching Encrypt
                    // and FinalizeOutput, which feed the marker before CryptoHelper.s runs.
                    CryptoHelper.R(integrityCipher, processed.O(), processed.E() - 20);
                } catch (Exception ex) {
                    throw new PgpException(ex, 130, CryptoHelper.RA(130));
                }
                // After the marker is dropped, the remaining 20 bytes must match the start of what
                // CryptoHelper.s writes from integrityCipher.
                processed.Dk(2);
                BufferWriter hash = new BufferWriter();
                CryptoHelper.s(integrityCipher, hash);
                modified = !hash.StartsWithBytes(processed.O(), processed.E());
            }

            if (modified) {
                throw new PgpException(123, "The decrypted data was modified.");
            }

            // processed is cleared only after a successful check; a failed check throws and leaves
            // it unchanged.
            processed.g();
        }

        protected internal override void WriteBody(ByteBuffer2 output) {
            // The one version byte comes first, which is what ReadBody reads before the
            // ciphertext.
            Packet.c(output, version, 1);

            if (!x() && encryptedData.E() <= 0) {
                throw new PgpException(113, CryptoHelper.RA(113));
            }

            output.U(encryptedData.O(), encryptedData.E());
        }

        protected internal override void ReadBody() {

            // Only version 1 is accepted. Any other version is reported with code 108 before the
            // body is read.
            version = y(1);
            if (version == 1) {
                encryptedData.g();
                N(encryptedData, -1);
            } else {
                ByteBuffer2 message = new ByteBuffer2();
                message.O("Do not support version ");
                message.a(version);
                message.j(" symmetrically encrypted integrity protected data packet.");
                throw new PgpException(108, message.a());
            }
        }

        protected internal override void ProcessBlocks() {

            I = 0;
            kiy = 0;

            byte[] block = new byte[131072];
            bool finished = !R();
            int count = 0;
            // Reading goes on while the input is not finished, reads return data, and processed
            // holds at most 22 bytes. This gathers enough output to hold back 22 bytes and still
            // pass some on.
            do {
                count = y(block, 131072);
                if (!finished && a() == 0) finished = true;

                if (count > 0) {
                    // The new bytes go after the carry-over; inputBuffer has room because the
                    // carry-over is always shorter than one block.
                    CryptoHelper.y(block, 0, inputBuffer, inputLength, count);
                    inputLength += count;
                }

                if (inputLength > 0) {
                    try {
                        int fullBlocks = inputLength / blockSize * blockSize;

                        // Same rule as EncryptedDataPacket: when the input is finished and fits,
                        // the partial block is processed with true; otherwise only whole blocks
                        // are processed.
                        if (finished && fullBlocks + kiy < 131072) {
                            if (decrypting) {
                                processed.D(cipher.s(inputBuffer, 0, inputLength, true));
                            } else {
                                processed.D(cipher.x(inputBuffer, 0, inputLength, true));
                            }
                            inputLength = 0;
                        } else {
                            // write encrypted data for which we do have our complete block of blockSize
                            if (decrypting) {
                                processed.D(cipher.s(inputBuffer, 0, fullBlocks, false));
                            } else {
                                processed.D(cipher.x(inputBuffer, 0, fullBlocks, false));
                            }

                            // Bytes below one block move to the front. For example, 40 bytes with
                            // blockSize 16 leaves 8 bytes at index 0 and inputLength 8.
                            if (fullBlocks < inputLength) {
                                // move remaining bytes down
                                CryptoHelper.y(inputBuffer, fullBlocks, inputBuffer, 0, inputLength - fullBlocks);
                                inputLength -= fullBlocks;
                            } else {
                                inputLength = 0;
                            }
                        }
                    } catch (Exception ex) {
                        throw new PgpException(ex, 130, CryptoHelper.RA(130));
                    }
                }
            } while (!finished && processed.E() <= 22 && count > 0);

            // Everything except the last 22 bytes is copied to U at kiy and fed to
            // integrityCipher. The last 22 stay in processed because at the end of the stream they
            // are the trailer, not data. From 100 bytes, 78 go out.
            if (processed.E() > 22) {
                CryptoHelper.y(processed.O(), 0, base.U, kiy, processed.E() - 22);
                kiy += processed.E() - 22;
                try {
                    CryptoHelper.U(integrityCipher, processed.O(), processed.E() - 22);
                } catch (System.Security.Cryptography.CryptographicException ex) {
                    throw new PgpException(ex, 130, CryptoHelper.RA(130));
                }
                processed.Dk(processed.E() - 22);
            }
        }

        protected internal override void FinishPartialBlock() {

            ByteBuffer2 combined = new ByteBuffer2();
            byte[] data = base.U;
            int length = kiy;

            // On the first call a plaintext prefix (encrypt side) is placed before the data, then
            // cleared so later calls skip it. On the streamed decrypt side InitDecryption already
            // emptied it.
            if (prefix.E() > 0) {
                combined.U(prefix.O(), prefix.E());
                prefix.g();
                combined.U(base.U, kiy);
                data = combined.O();
                length = combined.E();
            }

            // For example, an 18-byte prefix plus kiy 50 gives length 68 and fullBlocks 64 with
            // blockSize 16, leaving 4 bytes.
            int fullBlocks = length / blockSize * blockSize;

            if (fullBlocks > 0) {
                byte[] buff;
                try {
                    // integrityCipher sees the whole blocks before the engine runs, keeping its
                    // input in plaintext order for the encrypt side.
                    CryptoHelper.U(integrityCipher, data, fullBlocks);
                    if (decrypting) {
                        buff = cipher.s(data, 0, fullBlocks, false);
                    } else {
                        buff = cipher.x(data, 0, fullBlocks, false);
                    }
                } catch (Exception ex) {
                    throw new PgpException(ex, 123, CryptoHelper.RA(123));
                }

                P(buff, fullBlocks);
            }
            // The remainder (68 - 64 = 4 in the example) moves to the front of U and kiy shrinks
            // to match, ready for FinalizeOutput.
            kiy = length - fullBlocks;
            CryptoHelper.y(data, fullBlocks, base.U, 0, kiy);
        }

        protected internal override void FinalizeOutput() {

            ByteBuffer2 output = new ByteBuffer2();
            try {
                // Builds the same tail that Encrypt builds: the remaining bytes, the marker 211
                // and 20, then the CryptoHelper.s output. integrityCipher takes the data and the
                // marker, in that order.
                BufferWriter plain = new BufferWriter();
                if (kiy > 0) {
                    plain.AppendBytesPrefix(base.U, kiy);
                    CryptoHelper.U(integrityCipher, base.U, kiy);
                }

                byte[] trailer = new byte[2];
                trailer[0] = 211;
                trailer[1] = 20;
                CryptoHelper.R(integrityCipher, trailer, 2);
                plain.AppendBytesPrefix(trailer, 2);
                CryptoHelper.s(integrityCipher, plain);

                if (decrypting) {
                    output.E(cipher.s(plain.GetBytes(), 0, plain.Length(), true));
                } else {
                    output.E(cipher.x(plain.GetBytes(), 0, plain.Length(), true));
                }
            } catch (Exception ex) {
                throw new PgpException(ex, 123, CryptoHelper.RA(123));
            }

            P(output.O(), output.E());
        }

        public override string ToString() {
            base.ToString();
            l.j("\r\n\tVersion: ");
            l.a(GetVersion());
            l.j("\r\n\tEncrypted Data: ");
            if (Q() || x()) {
                l.j("[Dynamic Data]");
                if (Q()) {
                    l.j(", len = ");
                    l.a(a());
                }
            } else {
                CryptoHelper.M(GetBody(), GetBodyLength(), l);
            }
            string result = l.a();
            return result;
        }
    }

    /// <summary>
    /// Packet holding a version, a symmetric algorithm byte, an S2K specifier and an optional
    /// encrypted key; DecryptSessionKey turns a passphrase into key bytes.
    /// </summary>
    internal sealed class SymmetricKeyEncryptedSessionKeyPacket : Packet {
        private int version;
        private S2kSpecifier stringToKey = new S2kSpecifier();
        private ByteBuffer2 encryptedKey = new ByteBuffer2();
        /// <summary>
        /// Set to 3 by the constructor and written as a single byte by WriteBody.
        /// </summary>
        private byte algorithm;

        public SymmetricKeyEncryptedSessionKeyPacket() {
            U(3);
            version = 4;
            algorithm = 3;
        }

        public int GetVersion() {
            y();
            int result = version;
            return result;
        }

        public byte GetAlgorithm() {
            y();
            byte result = algorithm;
            return result;
        }

        /// <summary>
        /// g() is called only when the value actually changes, so setting the same algorithm again
        /// does nothing.
        /// </summary>
        public void SetAlgorithm(byte value) {
            if (algorithm != value) {
                algorithm = value;
                g();
            }
        }

        public S2kSpecifier GetStringToKey() {
            y();
            S2kSpecifier result = stringToKey;
            return result;
        }

        public byte[] GetEncryptedKey() {
            y();
            byte[] result = encryptedKey.O();
            return result;
        }

        public int GetEncryptedKeyLength() {
            y();
            int result = encryptedKey.E();
            return result;
        }

        public void DecryptSessionKey(string passphrase, BufferWriter key) {
            try {
                // key first receives the S2K result for this algorithm. If an encrypted key is
                // stored, it is decrypted with those bytes, using a zero-filled IV array and CFB,
                // and the result replaces key. Otherwise key keeps the S2K result.
                GetStringToKey().w(key, passphrase, CryptoHelper.Rq(algorithm));
                if (GetEncryptedKey() != null && GetEncryptedKeyLength() > 0) {
                    CipherEngine keyCipher = CryptoHelper.U((int)algorithm, key.GetBytes(), new byte[CryptoHelper.K((int)algorithm) / 8], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);

                    key.SetBytes(keyCipher.s(GetEncryptedKey(), 0, GetEncryptedKeyLength(), true));
                }
            } catch (Exception ex) {
                throw new PgpException(ex, 130, CryptoHelper.RA(130));
            }
        }

        protected internal override void WriteBody(ByteBuffer2 output) {

            // Body layout: version byte, algorithm byte, S2K specifier, then the encrypted key
            // bytes, which is the order ReadBody reads them in.
            Packet.c(output, version, 1);
            Packet.c(output, algorithm & 255, 1);

            Packet.s(output, stringToKey);
            if (encryptedKey.E() >= 0) {
                output.U(encryptedKey.O(), encryptedKey.E());
            }
        }

        protected internal override void ReadBody() {

            // All fields are read before the version is checked, so an unsupported version fails
            // with code 108 only after the whole body has been consumed. Only version 4 is
            // accepted.
            version = y(1);
            algorithm = (byte)y(1);

            v(stringToKey);
            encryptedKey.g();
            N(encryptedKey, -1);

            if (this.version != 4) {
                ByteBuffer2 message = new ByteBuffer2();
                message.O("Do not support version ");
                message.a(this.version);
                message.j(" symmetric key encrypted session key packet.");
                throw new PgpException(108, message.a());
            }
        }

        public override string ToString() {
            base.ToString();
            // The text is built in l after base.ToString() runs; the return value of
            // base.ToString() itself is not used.
            l.j("\r\n\tVersion: ");
            l.a(GetVersion());
            l.j("\r\n\tSymmetric Algorithm: ");
            l.j(CryptoHelper.yR(GetAlgorithm()));
            l.j("\r\n\tS2K: ");
            l.j(stringToKey.ToString());
            l.j("\r\n\tEncrypted Session Key: ");
            CryptoHelper.M(GetEncryptedKey(), GetEncryptedKeyLength(), l);
            string result = l.a();
            return result;
        }
    }
}
