/*
 * Implements three packet types for symmetric encryption that share one scheme. Before the data
 * there is a prefix of blockSize + 2 bytes whose last two bytes repeat the two bytes before them,
 * and it is encrypted in CFB mode from a zero-filled IV. Decrypting checks those repeated bytes to
 * reject a wrong key, and encrypting builds them. SymmetricEncryptedPacket rebuilds its cipher
 * after the prefix. IntegrityProtectedPacket keeps one cipher and feeds integrityHash, so the last
 * 22 plain bytes can be checked by VerifyTrailer. Streaming runs ProcessStream, then FlushBody,
 * then FinishStream over jzt and base.S, and it needs a setup method first to set blockSize and
 * cipher.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting {
    /// <summary>
    /// Packet whose body is the encrypted prefix followed by encrypted data with no integrity
    /// trailer; the decrypting flag set by Decrypt or Encrypt picks cipher.e or cipher.K in every
    /// streaming step.
    /// </summary>
    internal sealed class SymmetricEncryptedPacket : EncryptedPacketBase {
        /// <summary>
        /// Block size in bytes, the value from CryptoHelper2.U divided by 8; ProcessStream and
        /// FlushBody divide by it to split input into whole blocks, so Decrypt or Encrypt must set
        /// it before streaming.
        /// </summary>
        private int blockSize;
        private bool decrypting;
        private BlockCipher cipher;
        private TextBuffer prefix = new TextBuffer();
        /// <summary>
        /// Bytes read from the stream but not yet transformed; a trailing partial block waits here
        /// until the last chunk.
        /// </summary>
        private TextBuffer pending = new TextBuffer();
        /// <summary>
        /// The whole encrypted body: filled by ParseBody, or by Encrypt with the encrypted prefix
        /// and by EncryptTransform with the data after it, and copied out by WriteBody.
        /// </summary>
        private TextBuffer encryptedData = new TextBuffer();

        public SymmetricEncryptedPacket() {
            ((PacketBase)this).L(9);
        }

        public override int GetFormatVersion() {
            int version = 0;
            return version;
        }

        /// <summary>
        /// Sets up decryption and checks the key. With blockSize 16 it builds a cipher with a
        /// 16-byte zero-filled IV, gathers up to 32 header bytes and needs at least 18. It then
        /// checks the repeated bytes and rebuilds the cipher from header bytes, so data after the
        /// header runs through a fresh cipher.
        /// </summary>
        public void Decrypt(byte[] key, int keyLength, int algorithm) {
            try {
                this.decrypting = true;
                this.blockSize = CryptoHelper2.U(algorithm) / 8;
                this.cipher = CryptoHelper2.L(algorithm, key, new byte[this.blockSize], true, CipherMode.CFB, PaddingMode.None);
                int prefixLength = this.blockSize + 2;
                int headerLength = this.blockSize * 2;
                byte[] header = new byte[headerLength];
                int read;
                TextBuffer decrypted;
                byte[] plain;
                // When i() is true the header comes from the stream through D; otherwise it is
                // copied from the stored body returned by ((PacketBase)this).L().
                Boolean flag = !this.i();
                if (!flag) {
                    read = 0;
                    read = this.D(header, headerLength);
                    // A short first read is topped up in the loop below while m() stays true; the
                    // loop stops once headerLength bytes are in, when a read returns nothing, or
                    // when m() turns false.
                    flag = (read >= headerLength) || !this.m();
                    if (!flag) {
                        int total = read;
                        byte[] chunk = new byte[headerLength];
                        while ((total < headerLength) && this.m() && (read > 0)) {
                            read = this.D(chunk, headerLength - total);
                            flag = read > 0;
                            if (!flag) {
                                break;
                            }

                            CryptoHelper2.i(chunk, 0, header, total, read);
                            total += read;
                        }

                        read = total;
                    }

                    // headerLength becomes CryptoHelper2.ri of the wanted and obtained counts, and
                    // the check below needs it to reach blockSize + 2.
                    headerLength = CryptoHelper2.ri(headerLength, read);
                }
                else {
                    headerLength = CryptoHelper2.ri(headerLength, ((PacketBase)this).m());
                    CryptoHelper2.i(((PacketBase)this).L(), 0, header, 0, headerLength);
                }

                flag = headerLength >= prefixLength;
                if (!flag) {
                    throw new InteropException(130, "Not enough data.");
                }

                decrypted = new TextBuffer();
                plain = this.cipher.e(header, 0, headerLength, false);
                decrypted.A(plain);
                // With prefixLength = blockSize + 2 this compares plain byte blockSize - 1 with
                // blockSize + 1 and blockSize - 2 with blockSize; for blockSize 16 that is bytes
                // 15 with 17 and 14 with 16, the pair Encrypt copies.
                flag = (decrypted.fU(prefixLength - 3) == decrypted.fU(prefixLength - 1)) && (decrypted.fU(prefixLength - 4) == decrypted.fU(prefixLength - 2));
                if (!flag) {
                    throw new InteropException(130, "The key is invalid.");
                }

                // The first cipher is discarded here; the new one takes its IV from
                // StringHelper2.c over the header at offset 2 for blockSize bytes, the same
                // derivation Encrypt uses on its encrypted prefix.
                this.cipher = CryptoHelper2.L(algorithm, key, StringHelper2.c(header, 2, this.blockSize), true, CipherMode.CFB, PaddingMode.None);
                this.prefix.v(header, headerLength);
                this.prefix.fy(prefixLength);
                // In stream mode the prefix contents are handed to pending through rD, so
                // ProcessStream starts with them before any newly read bytes.
                flag = !this.i();
                if (!flag) {
                    this.pending.rD(this.prefix);
                    this.prefix.i();
                }
            }
            catch (Exception ex) {
                // Every failure, including the two checks above, is rethrown as code 130 with the
                // inner exception kept.
                throw new InteropException(ex, 130, CryptoHelper2.rD(130));
            }
        }

        /// <summary>
        /// Non-streaming path: after Decrypt validates the key, the stored body from offset
        /// blockSize + 2 (18 for a 16-byte block) to its end goes through the rebuilt cipher in one
        /// final call and is added to output.
        /// </summary>
        public void DecryptInto(byte[] key, int keyLength, int algorithm, TextBuffer output) {
            try {
                this.Decrypt(key, keyLength, algorithm);
                output.A(this.cipher.e(((PacketBase)this).L(), this.blockSize + 2, ((PacketBase)this).m() - this.blockSize - 2, true));
            }
            catch (System.Exception ex) {
                throw new InteropException(ex, 130, CryptoHelper2.rD(130));
            }
        }

        /// <summary>
        /// Fills randomPrefix with blockSize + 2 bytes through CryptoHelper2.O, then copies the
        /// third-from-last byte into the last and the fourth-from-last into the second-to-last;
        /// with blockSize 8 the ten bytes get byte 7 copied to 9 and byte 6 to 8, which is what
        /// Decrypt checks.
        /// </summary>
        public void Encrypt(byte[] key, int keyLength, int algorithm) {
            try {
                this.decrypting = false;
                this.blockSize = CryptoHelper2.U(algorithm) / 8;
                TextBuffer randomPrefix = new TextBuffer();
                CryptoHelper2.O(randomPrefix, this.blockSize + 2);
                randomPrefix.P(randomPrefix.K() - 1, randomPrefix.fU(randomPrefix.K() - 3));
                randomPrefix.P(randomPrefix.K() - 2, randomPrefix.fU(randomPrefix.K() - 4));
                this.prefix.rD(randomPrefix);
                this.cipher = CryptoHelper2.L(algorithm, key, new byte[this.blockSize], false, CipherMode.CFB, PaddingMode.None);
                // The prefix is encrypted with a zero-filled IV and becomes the start of
                // encryptedData; the data cipher is then rebuilt with an IV taken from those
                // encrypted bytes at offset 2, mirroring Decrypt.
                this.encryptedData.A(this.cipher.K(this.prefix.m(), 0, this.prefix.K(), true));
                this.cipher = CryptoHelper2.L(algorithm, key, StringHelper2.c(this.encryptedData.m(), 2, this.blockSize), false, CipherMode.CFB, PaddingMode.None);
            }
            catch (System.Exception ex) {
                throw new InteropException(ex, 130, CryptoHelper2.rD(130));
            }
        }

        /// <summary>
        /// One-shot encryption: data[0..length) goes through the rebuilt cipher in one final call
        /// and the result is added to encryptedData after the encrypted prefix.
        /// </summary>
        public void EncryptTransform(byte[] key, int keyLength, int algorithm, byte[] data, int length) {
            try {
                this.Encrypt(key, keyLength, algorithm);
                this.encryptedData.m(this.cipher.K(data, 0, length, true));
            }
            catch (System.Exception ex) {
                throw new InteropException(ex, 130, CryptoHelper2.rD(130));
            }
        }

        /// <summary>
        /// Reads at most 131072 bytes per call into pending and transforms only whole blocks,
        /// except on the last chunk, when everything left, including a partial block, goes through
        /// one final call. Output lands in jzt from offset base.S, which this method first resets
        /// to 0.
        /// </summary>
        internal protected override void ProcessStream() {
            this.jzu = 0;
            base.S = 0;
            byte[] buffer = new byte[131072];
            Boolean lastChunk = !this.m();
            int read = 0;
            read = this.D(buffer, 131072);
            int blockBytes;
            TextBuffer transformed;
            // lastChunk starts as !m() and is also forced true when L() returns 0.
            Boolean flag = lastChunk || this.L() != 0;
            if (!flag) {
                lastChunk = true;
            }

            flag = read <= 0;
            if (!flag) {
                this.pending.Q(buffer, read);
            }

            flag = this.pending.K() <= 0;
            if (!flag) {
                try {
                    // Whole-block part of pending: with blockSize 16 and 40 pending bytes,
                    // blockBytes is 32 and 8 bytes wait for the next call.
                    blockBytes = (this.pending.K() / this.blockSize) * this.blockSize;
                    transformed = new TextBuffer();
                    // The final call runs only when lastChunk holds and blockBytes + base.S stays
                    // under 131072; otherwise the whole-block path runs even on the last chunk.
                    flag = !lastChunk || !((blockBytes + base.S) < 131072);
                    if (!flag) {
                        flag = !this.decrypting;
                        if (!flag) {
                            transformed.A(this.cipher.e(this.pending.m(), 0, this.pending.K(), true));
                        }
                        else {
                            transformed.A(this.cipher.K(this.pending.m(), 0, this.pending.K(), true));
                        }
                        // All of pending was consumed by the final call, so it is reset before the
                        // copy to jzt.
                        this.pending.i();
                        CryptoHelper2.i(transformed.m(), 0, this.jzt, base.S, transformed.K());
                        base.S += transformed.K();
                    }
                    else {
                        flag = !this.decrypting;
                        if (!flag) {
                            transformed.A(this.cipher.e(this.pending.m(), 0, blockBytes, false));
                        }
                        else {
                            transformed.A(this.cipher.K(this.pending.m(), 0, blockBytes, false));
                        }
                        // Only the consumed blockBytes are dropped from pending with fy; the
                        // partial tail stays for the next call.
                        this.pending.fy(blockBytes);
                        CryptoHelper2.i(transformed.m(), 0, this.jzt, base.S, transformed.K());
                        base.S += blockBytes;
                    }
                }
                catch (System.Exception ex) {
                    throw new InteropException(ex, 130, CryptoHelper2.rD(130));
                }
            }
        }

        /// <summary>
        /// Sends the whole blocks held in jzt through the cipher, gives them to X, and moves the
        /// leftover tail to the front of jzt; with base.S 50 and blockSize 16, 48 bytes go out and
        /// 2 remain.
        /// </summary>
        internal protected override void FlushBody() {
            int blockBytes;
            byte[] transformed;
            // A non-empty prefix is reset with i() at the first flush, before any block leaves.
            Boolean flag = this.prefix.K() <= 0;
            if (!flag) {
                this.prefix.i();
            }

            blockBytes = (base.S / this.blockSize) * this.blockSize;
            flag = blockBytes <= 0;
            if (!flag) {
                try {
                    flag = !this.decrypting;
                    if (!flag) {
                        transformed = this.cipher.e(this.jzt, 0, blockBytes, false);
                    }
                    else {
                        transformed = this.cipher.K(this.jzt, 0, blockBytes, false);
                    }

                }
                catch (System.Exception ex) {
                    // Flush and finish errors use code 123, while setup errors use 130.
                    throw new InteropException(ex, 123, CryptoHelper2.rD(123));
                }

                this.X(transformed, blockBytes);
            }

            // base.S is reduced first, so the copy inside jzt moves exactly the leftover count
            // from offset blockBytes to 0.
            base.S = base.S - blockBytes;
            CryptoHelper2.i(this.jzt, blockBytes, this.jzt, 0, base.S);
        }

        /// <summary>
        /// Sends whatever remains in jzt, possibly nothing, through one final cipher call and
        /// passes the result to X; run after the last FlushBody so only the partial tail is left.
        /// </summary>
        internal protected override void FinishStream() {
            TextBuffer result = new TextBuffer();
            try {
                TextBuffer remaining = new TextBuffer();
                Boolean flag = base.S <= 0;
                if (!flag) {
                    remaining.Q(this.jzt, base.S);
                }

                flag = !this.decrypting;
                if (!flag) {
                    result.A(this.cipher.e(remaining.m(), 0, remaining.K(), true));
                }
                else {
                    result.A(this.cipher.K(remaining.m(), 0, remaining.K(), true));
                }

            }
            catch (System.Exception ex) {
                throw new InteropException(ex, 123, CryptoHelper2.rD(123));
            }

            this.X(result.m(), result.K());
        }

        /// <summary>
        /// Fails with code 113 when K() is false and encryptedData is empty; otherwise writes
        /// encryptedData unchanged as the body.
        /// </summary>
        internal protected override void WriteBody(TextBuffer output) {
            Boolean flag = this.K() || (this.encryptedData.K() > 0);
            if (!flag) {
                throw new InteropException(113, CryptoHelper2.rD(113));
            }

            output.Q(this.encryptedData.m(), this.encryptedData.K());
        }

        /// <summary>
        /// Resets encryptedData and reads the rest of the body into it, passing -1 as the length to
        /// U.
        /// </summary>
        internal protected override void ParseBody() {
            this.encryptedData.i();
            this.U(this.encryptedData, -1);
        }

        /// <summary>
        /// Appends to jzo either a stream marker, with a length from L() when i() is true, or a
        /// dump of the stored body through CryptoHelper2.D.
        /// </summary>
        public override String ToString() {
            base.ToString();
            this.jzo.L("\r\n\tEncrypted Data: ");
            String result;
            Boolean flag = !this.i() && !this.K();
            if (!flag) {
                this.jzo.L("[Dynamic Data]");
                flag = !this.i();
                if (!flag) {
                    this.jzo.L(", len = ");
                    this.jzo.i(this.L());
                }

            }
            else {
                CryptoHelper2.D(((PacketBase)this).L(), ((PacketBase)this).m(), this.jzo);
            }

            result = this.jzo.L();
            return result;
        }
    }

    /// <summary>
    /// Same prefix and streaming scheme as SymmetricEncryptedPacket, but one cipher runs over the
    /// whole body, a version byte comes first, and integrityHash sees prefix, data and a 2-byte
    /// marker so the last 22 plain bytes can be checked by VerifyTrailer.
    /// </summary>
    internal sealed class IntegrityProtectedPacket : EncryptedPacketBase {
        private int version;
        private int blockSize;
        private bool decrypting;
        private BlockCipher cipher;
        private TextBuffer encryptedData = new TextBuffer();
        private TextBuffer prefix = new TextBuffer();
        /// <summary>
        /// Count of valid bytes at the start of inputBuffer; ProcessStream appends each read after
        /// them and moves any partial block back to the front.
        /// </summary>
        private int bufferedLength;
        /// <summary>
        /// Created by CryptoHelper2.w(2) in both DecryptPacket and SetupCipher, and fed in the same
        /// order on both sides so the digests can match.
        /// </summary>
        internal BlockCipher integrityHash;
        /// <summary>
        /// Collects transformed output in ProcessStream and holds back its last 22 bytes until
        /// VerifyTrailer checks them.
        /// </summary>
        private TextBuffer trailer = new TextBuffer();
        private byte[] inputBuffer = new byte[262144];

        public IntegrityProtectedPacket() {
            ((PacketBase)this).L(18);
            this.version = 1;
            this.decrypting = false;
            this.blockSize = 0;
            this.bufferedLength = 0;
        }

        public int GetPacketVersion() {
            this.U();
            int result = this.version;
            return result;
        }

        public byte[] GetOutput() {
            this.U();
            byte[] result = this.encryptedData.m();
            return result;
        }

        public int GetOutputLength() {
            this.U();
            int result = this.encryptedData.K();
            return result;
        }

        public override int GetFormatVersion() {
            int version = 1;
            return version;
        }

        /// <summary>
        /// Same header read and repeated-byte check as SymmetricEncryptedPacket.Decrypt, but the
        /// cipher is not rebuilt, so it continues from the header; the prefixLength plain bytes are
        /// hashed first, matching EncryptBlock.
        /// </summary>
        public void DecryptPacket(byte[] key, int keyLength, int algorithm) {
            try {
                this.decrypting = true;
                this.blockSize = CryptoHelper2.U(algorithm) / 8;
                this.cipher = CryptoHelper2.L(algorithm, key, new byte[this.blockSize], true, CipherMode.CFB, PaddingMode.None);
                TextBuffer decrypted = new TextBuffer();
                int prefixLength = this.blockSize + 2;
                int headerLength = this.blockSize * 2;
                byte[] header = new byte[headerLength];
                int read, total;
                byte[] chunk, plain;
                Boolean flag = !this.i();
                if (!flag) {
                    read = 0;
                    read = this.D(header, headerLength);
                    flag = (read >= headerLength) || !this.m();
                    if (!flag) {
                        total = read;
                        chunk = new byte[headerLength];
                        while ((total < headerLength) && this.m() && (read > 0)) {
                            read = this.D(chunk, headerLength - total);
                            flag = read > 0;
                            if (!flag) {
                                break;
                            }

                            CryptoHelper2.i(chunk, 0, header, total, read);
                            total += read;
                        }

                        read = total;
                    }

                    headerLength = CryptoHelper2.ri(headerLength, read);
                }
                else {
                    headerLength = CryptoHelper2.ri(headerLength, this.GetOutputLength());
                    CryptoHelper2.i(this.GetOutput(), 0, header, 0, headerLength);
                }

                flag = headerLength >= prefixLength;
                if (!flag) {
                    throw new InteropException(130, "Not enough data.");
                }

                plain = this.cipher.e(header, 0, headerLength, false);
                decrypted.A(plain);
                flag = (decrypted.fU(prefixLength - 3) == decrypted.fU(prefixLength - 1)) && (decrypted.fU(prefixLength - 4) == decrypted.fU(prefixLength - 2));
                if (!flag) {
                    throw new InteropException(130, "The key is invalid.");
                }

                this.integrityHash = CryptoHelper2.w(2);
                CryptoHelper2.L(this.integrityHash, decrypted.m(), prefixLength);
                // The decrypted header goes to prefix and is cut by prefixLength with fy; in
                // stream mode it is handed to trailer through rD so those bytes lead the output.
                this.prefix.rD(decrypted);
                this.prefix.fy(prefixLength);
                flag = !this.i();
                if (!flag) {
                    this.trailer.rD(this.prefix);
                    this.prefix.i();
                }
            }
            catch (Exception ex) {
                throw new InteropException(ex, 130, CryptoHelper2.rD(130));
            }
        }

        /// <summary>
        /// offset adds blockSize + 2 to what prefix holds: with blockSize 16 and 14 bytes in prefix
        /// it is 32, the full header length, so decryption resumes right after the header.
        /// </summary>
        public void DecryptInto(byte[] key, int keyLength, int algorithm, TextBuffer output) {
            try {
                this.DecryptPacket(key, keyLength, algorithm);
                int offset = this.prefix.K() + this.blockSize + 2;
                output.rD(this.prefix);
                output.m(this.cipher.e(this.GetOutput(), offset, this.GetOutputLength() - offset, true));
                // The hash covers output up to its last 22 bytes; that tail is copied to trailer
                // for VerifyTrailer and cut from output with fA.
                CryptoHelper2.L(this.integrityHash, output.m(), output.K() - 22);
                this.trailer.v(output.fO(output.K() - 22), 22);
                output.fA(output.K() - 22);
            }
            catch (System.Exception ex) {
                throw new InteropException(ex, 130, CryptoHelper2.rD(130));
            }
        }

        /// <summary>
        /// Encrypt-side setup: builds the prefix as SymmetricEncryptedPacket.Encrypt does, keeps
        /// the zero-IV cipher for the whole body and creates integrityHash; the prefix waits in
        /// prefix until FlushBody or EncryptBlock uses it.
        /// </summary>
        public void SetupCipher(byte[] key, int keyLength, int algorithm) {
            this.decrypting = false;
            this.blockSize = CryptoHelper2.U(algorithm) / 8;
            TextBuffer randomPrefix = new TextBuffer();
            CryptoHelper2.O(randomPrefix, this.blockSize + 2);
            randomPrefix.P(randomPrefix.K() - 1, randomPrefix.fU(randomPrefix.K() - 3));
            randomPrefix.P(randomPrefix.K() - 2, randomPrefix.fU(randomPrefix.K() - 4));
            this.prefix.rD(randomPrefix);
            this.cipher = CryptoHelper2.L(algorithm, key, new byte[this.blockSize], false, CipherMode.CFB, PaddingMode.None);
            this.integrityHash = CryptoHelper2.w(2);
        }

        /// <summary>
        /// One-shot encryption: hashes prefix, data and the 2-byte marker, then encrypts those
        /// three parts plus the digest appended by CryptoHelper2.e in one final call; with
        /// blockSize 16 and 100 data bytes that is 18 + 100 + 2 + 20 = 140 bytes.
        /// </summary>
        public void EncryptBlock(byte[] key, int keyLength, int algorithm, byte[] data, int length) {
            try {
                this.SetupCipher(key, keyLength, algorithm);
                CryptoHelper2.L(this.integrityHash, this.prefix.m(), this.prefix.K());
                CryptoHelper2.L(this.integrityHash, data, length);
                byte[] mdcHeader = new byte[2];
                mdcHeader[0] = 211;
                mdcHeader[1] = 20;
                // The marker enters the hash through CryptoHelper2.m, as in FinishStream and
                // VerifyTrailer, while data uses CryptoHelper2.L.
                CryptoHelper2.m(this.integrityHash, mdcHeader, 2);
                UploadStream plainText = new UploadStream();
                plainText.U(this.prefix.m(), this.prefix.K());
                plainText.U(data, length);
                plainText.U(mdcHeader, 2);
                CryptoHelper2.e(this.integrityHash, plainText);
                this.encryptedData.A(this.cipher.K(plainText.U(), 0, plainText.c(), true));
            }
            catch (Exception ex) {
                throw new InteropException(ex, 130, CryptoHelper2.rD(130));
            }
        }

        /// <summary>
        /// Needs exactly 22 trailer bytes starting with 211 and 20. The first 22 - 20 = 2 bytes are
        /// fed to integrityHash and fy(2) is applied to trailer, then a digest from CryptoHelper2.e
        /// is tested with digest.c. A wrong length, a wrong marker or a false test throws code 123.
        /// Run it only after all data has been hashed.
        /// </summary>
        public void VerifyTrailer() {
            Boolean modified = true;
            UploadStream digest;
            Boolean flag = !(this.trailer.K() == 22);
            if (!flag) {
                flag = (this.trailer.fU(0) != 211) || !(this.trailer.fU(1) == 20);
                if (!flag) {
                    try {
                        CryptoHelper2.m(this.integrityHash, this.trailer.m(), this.trailer.K() - 20);
                    }
                    catch (Exception ex) {
                        throw new InteropException(ex, 130, CryptoHelper2.rD(130));
                    }

                    this.trailer.fy(2);
                    digest = new UploadStream();
                    CryptoHelper2.e(this.integrityHash, digest);
                    modified = !digest.c(this.trailer.m(), this.trailer.K());
                }
            }

            flag = !modified;
            if (!flag) {
                throw new InteropException(123, "The decrypted data was modified.");
            }

            // trailer is reset only after the check passes.
            this.trailer.i();
        }

        /// <summary>
        /// Writes the version as one byte ahead of encryptedData; ParseBody reads it back the same
        /// way.
        /// </summary>
        internal protected override void WriteBody(TextBuffer output) {
            PacketBase.A(output, this.version, 1);
            Boolean flag = base.K() || (this.encryptedData.K() > 0);
            if (!flag) {
                throw new InteropException(113, CryptoHelper2.rD(113));
            }

            output.Q(this.encryptedData.m(), this.encryptedData.K());
        }

        /// <summary>
        /// Only version 1 is accepted; any other value throws code 108 naming it, before the body
        /// is read.
        /// </summary>
        internal protected override void ParseBody() {
            this.version = ((PacketBase)this).i(1);
            TextBuffer message;
            Boolean flag = !(this.version == 1);
            if (!flag) {
                this.encryptedData.i();
                this.U(this.encryptedData, -1);
            }
            else {
                message = new TextBuffer();
                message.U("Do not support version ");
                message.i(this.version);
                message.L(" symmetrically encrypted integrity protected data packet.");
                throw new InteropException(108, message.L());
            }
        }

        /// <summary>
        /// Unlike the other ProcessStream, this loops. It reads up to 131072 bytes, transforms
        /// whole blocks (or everything on the last chunk) into trailer, and keeps going while the
        /// chunk is not last, trailer holds at most 22 bytes and the read returned data.
        /// </summary>
        internal protected override void ProcessStream() {
            this.jzu = 0;
            base.S = 0;
            byte[] buffer = new byte[131072];
            Boolean lastChunk = !this.m();
            int read = 0;
            int blockBytes;
            Boolean flag;
            do {
                read = this.D(buffer, 131072);
                flag = lastChunk || this.L() != 0;
                if (!flag) {
                    lastChunk = true;
                }

                flag = read <= 0;
                if (!flag) {
                    // inputBuffer holds 262144 bytes, twice one read, so a leftover partial block
                    // plus a full read fit.
                    CryptoHelper2.i(buffer, 0, this.inputBuffer, this.bufferedLength, read);
                    this.bufferedLength += read;
                }

                flag = this.bufferedLength <= 0;
                if (!flag) {
                    try {
                        blockBytes = (this.bufferedLength / this.blockSize) * this.blockSize;
                        flag = !lastChunk || !((blockBytes + base.S) < 131072);
                        if (!flag) {
                            flag = !this.decrypting;
                            if (!flag) {
                                this.trailer.m(this.cipher.e(this.inputBuffer, 0, this.bufferedLength, true));
                            }
                            else {
                                this.trailer.m(this.cipher.K(this.inputBuffer, 0, this.bufferedLength, true));
                            }

                            this.bufferedLength = 0;
                        }
                        else {
                            flag = !this.decrypting;
                            if (!flag) {
                                this.trailer.m(this.cipher.e(this.inputBuffer, 0, blockBytes, false));
                            }
                            else {
                                this.trailer.m(this.cipher.K(this.inputBuffer, 0, blockBytes, false));
                            }

                            // A partial tail after the whole blocks moves to the front: with 40
                            // buffered and blockSize 16, 8 bytes move and bufferedLength becomes
                            // 8.
                            flag = blockBytes >= this.bufferedLength;
                            if (!flag) {
                                CryptoHelper2.i(this.inputBuffer, blockBytes, this.inputBuffer, 0, this.bufferedLength - blockBytes);
                                this.bufferedLength -= blockBytes;
                            }
                            else {
                                this.bufferedLength = 0;
                            }
                        }
                    }
                    catch (System.Exception ex) {
                        throw new InteropException(ex, 130, CryptoHelper2.rD(130));
                    }
                }

                // Looping until trailer exceeds 22 bytes ensures the step below has something to
                // release while the final 22 stay back.
                flag = !lastChunk && (this.trailer.K() <= 22) && read > 0;
            }
            while (flag);

            flag = this.trailer.K() <= 22;
            if (!flag) {
                // With 100 bytes in trailer, 78 are copied to jzt at base.S and hashed, and fy
                // keeps the last 22 for the next call or VerifyTrailer.
                CryptoHelper2.i(this.trailer.m(), 0, this.jzt, base.S, this.trailer.K() - 22);
                base.S += this.trailer.K() - 22;
                try {
                    CryptoHelper2.L(this.integrityHash, this.trailer.m(), this.trailer.K() - 22);
                }
                catch (CryptographicException ex) {
                    throw new InteropException((Exception)ex, 130, CryptoHelper2.rD(130));
                }

                this.trailer.fy(this.trailer.K() - 22);
            }
        }

        /// <summary>
        /// On the first flush the prefix is placed ahead of the jzt bytes in combined, so it is
        /// hashed and transformed together with the data. Whole blocks then go through
        /// integrityHash and the cipher to X, and the tail is copied back to the front of jzt. With
        /// prefix 18, base.S 30 and blockSize 16, available is 48 and nothing stays.
        /// </summary>
        internal protected override void FlushBody() {
            TextBuffer combined = new TextBuffer();
            byte[] source = this.jzt;
            int available = base.S;
            int blockBytes;
            byte[] transformed;
            Boolean flag = this.prefix.K() <= 0;
            if (!flag) {
                combined.Q(this.prefix.m(), this.prefix.K());
                this.prefix.i();
                combined.Q(this.jzt, base.S);
                source = combined.m();
                available = combined.K();
            }

            blockBytes = (available / this.blockSize) * this.blockSize;
            flag = blockBytes <= 0;
            if (!flag) {
                try {
                    // The hash sees the bytes in source before the cipher call transforms them.
                    CryptoHelper2.L(this.integrityHash, source, blockBytes);
                    flag = !this.decrypting;
                    if (!flag) {
                        transformed = this.cipher.e(source, 0, blockBytes, false);
                    }
                    else {
                        transformed = this.cipher.K(source, 0, blockBytes, false);
                    }
                }
                catch (Exception ex) {
                    throw new InteropException(ex, 123, CryptoHelper2.rD(123));
                }

                this.X(transformed, blockBytes);
            }

            base.S = available - blockBytes;
            CryptoHelper2.i(source, blockBytes, this.jzt, 0, base.S);
        }

        /// <summary>
        /// Hashes the leftover jzt bytes and the 2-byte marker, appends the digest, and sends
        /// leftover, marker and digest through one final cipher call to X, giving the same tail
        /// layout EncryptBlock produces.
        /// </summary>
        internal protected override void FinishStream() {
            TextBuffer result = new TextBuffer();
            try {
                UploadStream remaining = new UploadStream();
                byte[] mdcHeader;
                Boolean flag = base.S <= 0;
                if (!flag) {
                    remaining.U(this.jzt, base.S);
                    CryptoHelper2.L(this.integrityHash, this.jzt, base.S);
                }

                mdcHeader = new byte[2];
                mdcHeader[0] = 211;
                mdcHeader[1] = 20;
                CryptoHelper2.m(this.integrityHash, mdcHeader, 2);
                remaining.U(mdcHeader, 2);
                CryptoHelper2.e(this.integrityHash, remaining);
                flag = !this.decrypting;
                if (!flag) {
                    result.A(this.cipher.e(remaining.U(), 0, remaining.c(), true));
                }
                else {
                    result.A(this.cipher.K(remaining.U(), 0, remaining.c(), true));
                }
            }
            catch (System.Exception ex) {
                throw new InteropException(ex, 123, CryptoHelper2.rD(123));
            }

            this.X(result.m(), result.K());
        }

        public override String ToString() {
            base.ToString();
            this.jzo.L("\r\n\tVersion: ");
            this.jzo.i(this.GetPacketVersion());
            this.jzo.L("\r\n\tEncrypted Data: ");
            String result;
            Boolean flag = !this.i() && !base.K();
            if (!flag) {
                this.jzo.L("[Dynamic Data]");
                flag = !this.i();
                if (!flag) {
                    this.jzo.L(", len = ");
                    this.jzo.i(this.L());
                }
            }
            else {
                CryptoHelper2.D(this.GetOutput(), this.GetOutputLength(), this.jzo);
            }

            result = this.jzo.L();
            return result;
        }
    }

    /// <summary>
    /// Holds a version (only 4 accepted), a one-byte algorithm id, S2K parameters and an optional
    /// encrypted key; DecryptSessionKey turns a password into key bytes and, when an encrypted key
    /// is stored, decrypts it with them.
    /// </summary>
    internal sealed class SymmetricKeyEncryptedSessionKeyPacket : PacketBase {
        private int version;
        private byte symmetricAlgorithm;
        private S2kParameters s2k = new S2kParameters();
        private TextBuffer encryptedKey = new TextBuffer();

        public SymmetricKeyEncryptedSessionKeyPacket() {
            this.L(3);
            this.version = 4;
            // Defaults are version 4 and algorithm id 3.
            this.symmetricAlgorithm = 3;
        }

        public int GetSessionKeyVersion() {
            this.U();
            int result = this.version;
            return result;
        }

        public byte GetSymmetricAlgorithm() {
            this.U();
            byte result = this.symmetricAlgorithm;
            return result;
        }

        public void SetSymmetricAlgorithm(byte algorithm) {
            // A() runs only when the algorithm value actually changes.
            Boolean unchanged = this.symmetricAlgorithm == algorithm;
            if (!unchanged) {
                this.symmetricAlgorithm = algorithm;
                this.A();
            }
        }

        public S2kParameters GetS2kSpecifier() {
            this.U();
            S2kParameters result = this.s2k;
            return result;
        }

        public byte[] GetEncryptedKey() {
            this.U();
            byte[] result = this.encryptedKey.m();
            return result;
        }

        public int GetEncryptedKeyLength() {
            this.U();
            int result = this.encryptedKey.K();
            return result;
        }

        /// <summary>
        /// The s2k parameters write key bytes for the password into sessionKey, sized through
        /// CryptoHelper2.fL for the algorithm. If an encrypted key is stored, those bytes key a CFB
        /// cipher with a zero-filled IV and its final output goes to sessionKey.Q; with no
        /// encrypted key the derived bytes are left as they are.
        /// </summary>
        public void DecryptSessionKey(String password, UploadStream sessionKey) {
            try {
                this.GetS2kSpecifier().O(sessionKey, password, CryptoHelper2.fL(this.symmetricAlgorithm));
                BlockCipher cipher;
                Boolean flag = this.GetEncryptedKey() == null || !(this.GetEncryptedKeyLength() > 0);
                if (!flag) {
                    cipher = CryptoHelper2.L((int)this.symmetricAlgorithm, sessionKey.U(), new byte[CryptoHelper2.U((int)this.symmetricAlgorithm) / 8], true, CipherMode.CFB, PaddingMode.None);
                    sessionKey.Q(cipher.e(this.GetEncryptedKey(), 0, this.GetEncryptedKeyLength(), true));
                }

            }
            catch (Exception ex) {
                throw new InteropException(ex, 130, CryptoHelper2.rD(130));
            }
        }

        /// <summary>
        /// Field order (version, algorithm, S2K, encrypted key) must match the reads in ParseBody.
        /// </summary>
        internal protected override void WriteBody(TextBuffer output) {
            PacketBase.A(output, this.version, 1);
            PacketBase.A(output, this.symmetricAlgorithm & 255, 1);
            PacketBase.R(output, this.s2k);
            Boolean flag = this.encryptedKey.K() < 0;
            if (!flag) {
                output.Q(this.encryptedKey.m(), this.encryptedKey.K());
            }
        }

        /// <summary>
        /// All fields are read before the version is checked, so an unsupported version throws code
        /// 108 only after the whole body has been consumed.
        /// </summary>
        internal protected override void ParseBody() {
            this.version = this.i(1);
            this.symmetricAlgorithm = (byte)this.i(1);
            this.O(this.s2k);
            this.encryptedKey.i();
            this.U(this.encryptedKey, -1);
            TextBuffer message;
            Boolean flag = this.version == 4;
            if (!flag) {
                message = new TextBuffer();
                message.U("Do not support version ");
                message.i(this.version);
                message.L(" symmetric key encrypted session key packet.");
                throw new InteropException(108, message.L());
            }
        }

        /// <summary>
        /// Appends version, algorithm name from CryptoHelper2.mp, S2K text and a dump of the
        /// encrypted key to jzo and returns its text.
        /// </summary>
        public override String ToString() {
            base.ToString();
            this.jzo.L("\r\n\tVersion: ");
            this.jzo.i(this.GetSessionKeyVersion());
            this.jzo.L("\r\n\tSymmetric Algorithm: ");
            this.jzo.L(CryptoHelper2.mp(this.GetSymmetricAlgorithm()));
            this.jzo.L("\r\n\tS2K: ");
            this.jzo.L(this.s2k.ToString());
            this.jzo.L("\r\n\tEncrypted Session Key: ");
            CryptoHelper2.D(this.GetEncryptedKey(), this.GetEncryptedKeyLength(), this.jzo);
            String result = this.jzo.L();
            return result;
        }
    }
}
