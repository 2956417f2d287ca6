/*
 * Reads and writes a tag 18 packet whose body is either a version 1 CFB-encrypted stream or a
 * version 2 chunked AEAD stream. The whole-buffer path pairs BeginDecryption or BeginEncryption
 * with Decrypt or Encrypt, then calls IsSubpacket to check the trailing 22 bytes of version 1
 * data. The streaming path runs the same Begin method first, then FillBuffer, FlushBuffer and
 * FinishChunk pass data through the shared cipher, IntegrityHash, prefix and trailer state.
 * Version 2 state (aeadKey, aeadIv, chunkBuffer, chunkFill, processedBytes) carries across those
 * calls, so chunk boundaries and the per-chunk nonce survive split input.
 */
namespace QueryRewriting {
    using System;
    using System.Security.Cryptography;

    internal sealed class SymmetricEncryptedIntegrityPacket : BufferedPacketStream
    {
        /// <summary>
        /// 1 or 2; it selects the body layout in WriteBody and ParseBody and the branch in every
        /// crypto method.
        /// </summary>
        private int version;

        /// <summary>
        /// Cipher block size in bytes, e.g. 128 bits / 8 = 16; it sets the version 1 prefix length
        /// and the alignment used when streaming.
        /// </summary>
        private int blockSize;

        /// <summary>
        /// Set by the Begin methods; the streaming methods read it to choose between decrypting and
        /// encrypting with the same cipher.
        /// </summary>
        private bool decrypting;

        private CryptoEngine cipher;

        /// <summary>
        /// Version 1 output held back so the last 22 bytes stay available for the integrity check
        /// in IsSubpacket.
        /// </summary>
        private TextBuilder2 trailer = new TextBuilder2();

        /// <summary>
        /// The packet body after the version byte, or after the 35-byte version 2 header; GetTag
        /// here returns its length.
        /// </summary>
        private TextBuilder2 encryptedData = new TextBuilder2();

        /// <summary>
        /// Number of valid bytes at the start of pendingData that have not yet gone through the
        /// cipher.
        /// </summary>
        private int pendingCount;

        private byte cipherAlgorithm;

        private byte aeadAlgorithm;

        /// <summary>
        /// Chunk size is 1 &lt;&lt; (octet + 6), so the default 6 gives 4096 bytes.
        /// </summary>
        private byte chunkSizeOctet;

        /// <summary>
        /// Version 1 quick-check prefix on encryption; on decryption it holds the plaintext read
        /// past the prefix. FlushBuffer emits it once and then clears it.
        /// </summary>
        private TextBuilder2 prefix = new TextBuilder2();

        /// <summary>
        /// Running hash over prefix and plaintext; for version 1 it is compared with the digest
        /// stored in the trailer.
        /// </summary>
        internal CryptoEngine IntegrityHash;

        /// <summary>
        /// 32 bytes written after the header in version 2 and fed to key derivation.
        /// </summary>
        private TextBuilder2 salt = new TextBuilder2();

        private byte[] aeadKey;

        /// <summary>
        /// Nonce base; its last 8 bytes are a chunk counter that starts at zero because new arrays
        /// are zero-filled.
        /// </summary>
        private byte[] aeadIv;

        /// <summary>
        /// One chunk's worth of data; when decrypting it also has room for that chunk's tag.
        /// </summary>
        private byte[] chunkBuffer;

        /// <summary>
        /// Bytes currently held in chunkBuffer; 0 means the next call must build a fresh AEAD
        /// cipher.
        /// </summary>
        private int chunkFill;

        /// <summary>
        /// Plaintext bytes sealed or opened so far; it goes into the final tag's associated data.
        /// </summary>
        private long processedBytes;

        /// <summary>
        /// Twice the 131072-byte read size, so one read fits on top of a carried-over unaligned
        /// tail.
        /// </summary>
        private byte[] pendingData = new byte[262144];

        public SymmetricEncryptedIntegrityPacket() : 
                base()
        {
            this.SetTag(18);
            this.version = 1;
            this.decrypting = false;
            this.blockSize = 0;
            this.pendingCount = 0;
            this.chunkSizeOctet = 6;
            this.chunkFill = 0;
            this.processedBytes = 0;
            this.cipherAlgorithm = 7;
            this.aeadAlgorithm = 2;
        }

        /// <summary>
        /// Calls Packet.Parse so that version reflects the parsed body before it is returned.
        /// </summary>
        public int GetVersion()
        {
            ((Packet)this).Parse();
            return this.version;
        }

        /// <summary>
        /// Parses first, then returns the stored body bytes; callers pair it with GetTag for the
        /// valid length.
        /// </summary>
        public byte[] Parse()
        {
            ((Packet)this).Parse();
            return this.encryptedData.Y();
        }

        /// <summary>
        /// Returns the stored body length, not the packet tag, so code that needs the tag calls
        /// base.GetTag().
        /// </summary>
        public int GetTag()
        {
            ((Packet)this).Parse();
            return this.encryptedData.S();
        }

        public override int GetPacketLength()
        {
            int packetLength = 1;
            return packetLength;
        }


        /// <summary>
        /// Readies the decryption state. Version 2 derives the AEAD key and nonce base and sizes
        /// chunkBuffer. Version 1 decrypts the first two blocks, checks the repeated quick-check
        /// bytes, seeds IntegrityHash with the prefix, and keeps any plaintext read past the
        /// prefix. Any failure is wrapped as error 130.
        /// </summary>
        public void BeginDecryption(byte[] key, int keyLength, int algorithm) {
            int chunkSize;
            TextBuilder2 decrypted;
            int prefixLength;
            int readLength;
            byte[] head;
            int readCount;
            int total;
            byte[] more;
            byte[] plain;
            try {
                this.decrypting = true;
                if ((this.GetVersion() == 2)) {
                    // Octet 16 gives 1 << 22 = 4194304-byte chunks; larger octets are rejected
                    // before any buffer is allocated.
                    if ((this.chunkSizeOctet > 16)) {
                        throw new PgpException(108, "Unsupported AEAD chunk size.");
                    }
                    this.DeriveAeadKeys(key, this.cipherAlgorithm, this.aeadAlgorithm);
                    chunkSize = (1 << (this.chunkSizeOctet + 6));
                    this.chunkBuffer = new byte[(chunkSize + PgpHelpers.GetAeadTagSize(this.aeadAlgorithm))];
                    this.chunkFill = 0;
                    this.processedBytes = 0;
                    this.blockSize = (PgpHelpers.GetCipherBlockSize(this.cipherAlgorithm) / 8);
                    return;
                }
                // In version 1 the caller's algorithm id is used, because this body layout stores
                // none.
                this.blockSize = (PgpHelpers.GetCipherBlockSize(algorithm) / 8);
                // CFB with an all-zero IV; the random prefix stands in for the IV.
                this.cipher = PgpHelpers.CreateSymmetricCipher(algorithm, key, new byte[this.blockSize], true, CipherMode.CFB, PaddingMode.None);
                decrypted = new TextBuilder2();
                // With a 16-byte block, the prefix is 18 bytes and 32 bytes are read, so 14
                // plaintext bytes come out beyond the prefix.
                prefixLength = (this.blockSize + 2);
                readLength = (this.blockSize * 2);
                head = new byte[readLength];
                if (base.StartReading()) {
                    readCount = 0;
                    // A streamed source may return fewer bytes than asked, so the loop keeps
                    // reading until both blocks arrive or input runs out.
                    readCount = this.ReadInner(head, readLength);
                    if (((readCount < readLength) 
                                && base.Parse())) {
                        total = readCount;
                        more = new byte[readLength];
                        for (
                        ; ((total < readLength) 
                                    && (base.Parse() && (readCount > 0))); 
                        ) {
                            readCount = this.ReadInner(more, (readLength - total));
                            if ((readCount <= 0)) {
                                break;
                            }
                            PgpHelpers.CopyBytes(more, 0, head, total, readCount);
                            total = (total + readCount);
                        }
                        readCount = total;
                    }
                    readLength = PgpHelpers.Min(readLength, readCount);
                }
                else {
                    // Non-streamed: takes the first two blocks from the parsed body, or fewer if
                    // the body is shorter.
                    readLength = PgpHelpers.Min(readLength, this.GetTag());
                    PgpHelpers.CopyBytes(this.Parse(), 0, head, 0, readLength);
                }
                if ((readLength < prefixLength)) {
                    throw new PgpException(130, "Not enough data.");
                }
                plain = this.cipher.DecryptAead(head, 0, readLength, false);
                decrypted.S(plain);
                // The last two prefix bytes must repeat the two before them; with prefixLength 18
                // that means byte 15 = 17 and byte 14 = 16. A mismatch means the key is wrong.
                if (((decrypted.RB((prefixLength - 3)) != decrypted.RB((prefixLength - 1))) 
                            || (decrypted.RB((prefixLength - 4)) != decrypted.RB((prefixLength - 2))))) {
                    throw new PgpException(130, "The key is invalid.");
                }
                this.IntegrityHash = PgpHelpers.CreateHashAlgorithm(2);
                // Only the prefix is hashed here; the later plaintext is hashed by Decrypt or
                // FillBuffer.
                PgpHelpers.WriteAll(this.IntegrityHash, decrypted.Y(), prefixLength);
                // Copies all decrypted bytes, then RL drops the leading prefixLength bytes,
                // leaving only the plaintext that came after the prefix.
                this.prefix.ym(decrypted);
                this.prefix.RL(prefixLength);
                if (base.StartReading()) {
                    // When streaming, that leftover plaintext goes into trailer, so FillBuffer
                    // hashes and emits it ahead of later data.
                    this.trailer.ym(this.prefix);
                    this.prefix.c();
                }
            }
            catch (Exception ex) {
                throw new PgpException(ex, 130, PgpHelpers.GetErrorText(130));
            }
        }

        /// <summary>
        /// Whole-buffer decryption. For version 1 it decrypts everything after the first two
        /// blocks, hashes all but the last 22 plaintext bytes, and moves those 22 into trailer for
        /// IsSubpacket. For version 2 it runs every chunk and checks the final tag.
        /// </summary>
        public void Decrypt(byte[] key, int keyLength, int algorithm, ByteBuffer3 output) {
            int dataStart;
            try {
                this.BeginDecryption(key, keyLength, algorithm);
                if ((this.version == 1)) {
                    // prefix now holds blockSize - 2 bytes, so dataStart is 2 * blockSize, e.g. 14
                    // + 16 + 2 = 32; decryption resumes where BeginDecryption stopped.
                    dataStart = ((this.prefix.S() + this.blockSize) 
                                + 2);
                    output.c(this.prefix);
                    output.F(this.cipher.DecryptAead(this.Parse(), dataStart, (this.GetTag() - dataStart), true));
                    PgpHelpers.WriteAll(this.IntegrityHash, output.c(), (output.J() - 22));
                    this.trailer.t(output.QU((output.J() - 22)), 22);
                    // Truncates output so the caller gets only the message plaintext without the
                    // 22-byte trailer.
                    output.QG((output.J() - 22));
                    return;
                }
                output.b(this.DecryptChunks(this.Parse(), 0, this.GetTag(), true));
            }
            catch (Exception ex) {
                throw new PgpException(ex, 130, PgpHelpers.GetErrorText(130));
            }
        }

        /// <summary>
        /// A nonzero aeadId switches to version 2 and records algorithm, AEAD id and chunk octet.
        /// Otherwise version 1 builds a random prefix with its quick-check bytes, a zero-IV CFB
        /// encryptor and a fresh IntegrityHash.
        /// </summary>
        public void BeginEncryption(byte[] key, int keyLength, int algorithm, int aeadId, int chunkSize) {
            TextBuilder2 prefixBytes;
            if ((aeadId != 0)) {
                this.version = 2;
                this.cipherAlgorithm = ((byte)(algorithm));
                this.aeadAlgorithm = ((byte)(aeadId));
                this.chunkSizeOctet = ((byte)(chunkSize));
            }
            this.decrypting = false;
            this.blockSize = (PgpHelpers.GetCipherBlockSize(algorithm) / 8);
            if ((this.version == 2)) {
                this.salt.c();
                // Fills a fresh salt of 32 bytes; it must be set before DeriveAeadKeys, which
                // reads it.
                PgpHelpers.AppendCurveOid(this.salt, 32);
                try {
                    this.DeriveAeadKeys(key, algorithm, aeadId);
                }
                catch (Exception ex) {
                    throw new PgpException(ex, 123, PgpHelpers.GetErrorText(123));
                }
                // No tag space is reserved here, unlike decryption: the buffer holds plaintext
                // only.
                this.chunkBuffer = new byte[(1 << (chunkSize + 6))];
                this.chunkFill = 0;
                this.processedBytes = 0;
            }
            else {
                prefixBytes = new TextBuilder2();
                PgpHelpers.AppendCurveOid(prefixBytes, (this.blockSize + 2));
                // Copies the bytes at length-3 and length-4 into the last two positions, giving
                // the repeat that BeginDecryption checks; e.g. 18 bytes: byte 17 = 15, byte 16 =
                // 14.
                prefixBytes.b((prefixBytes.S() - 1), prefixBytes.RB((prefixBytes.S() 
                                - 3)));
                prefixBytes.b((prefixBytes.S() - 2), prefixBytes.RB((prefixBytes.S() 
                                - 4)));
                this.prefix.ym(prefixBytes);
                this.cipher = PgpHelpers.CreateSymmetricCipher(algorithm, key, new byte[this.blockSize], false, CipherMode.CFB, PaddingMode.None);
                this.IntegrityHash = PgpHelpers.CreateHashAlgorithm(2);
            }
        }

        /// <summary>
        /// Whole-buffer encryption into encryptedData. Version 1 hashes prefix, data and the two
        /// header bytes, then encrypts prefix, data, header and digest in one final CFB pass.
        /// Version 2 seals the data as final chunks followed by the final tag.
        /// </summary>
        public void Encrypt(byte[] key, int keyLength, int algorithm, int aeadId, int chunkSize, byte[] data, int dataLength) {
            try {
                this.BeginEncryption(key, keyLength, algorithm, aeadId, chunkSize);
                byte[] mdcHeader;
                ByteBuffer3 body;
                if ((this.version == 1)) {
                    PgpHelpers.WriteAll(this.IntegrityHash, this.prefix.Y(), this.prefix.S());
                    PgpHelpers.WriteAll(this.IntegrityHash, data, dataLength);
                    mdcHeader = new byte[2]{211, 20};
                    // The two header bytes go into the hash before it is finished, so the digest
                    // also covers them.
                    PgpHelpers.FinishCipher(this.IntegrityHash, mdcHeader, 2);
                    body = new ByteBuffer3();
                    body.k(this.prefix.Y(), this.prefix.S());
                    body.k(data, dataLength);
                    body.k(mdcHeader, 2);
                    PgpHelpers.CopyOutputStream(this.IntegrityHash, body);
                    this.encryptedData.S(this.cipher.EncryptAead(body.c(), 0, body.J(), true));
                    return;
                }
                this.encryptedData.S(this.EncryptChunks(data, 0, dataLength, true));
            }
            catch (Exception ex) {
                throw new PgpException(ex, 130, PgpHelpers.GetErrorText(130));
            }
        }

        /// <summary>
        /// Checks version 1 integrity after decryption: the trailer must be exactly 22 bytes, start
        /// with 211, 20, and end with a 20-byte digest equal to IntegrityHash once those two bytes
        /// are added. Anything else throws error 123. Version 2 returns at once because its tags
        /// were checked during decryption.
        /// </summary>
        public void IsSubpacket()
        {
            if ((this.GetVersion() == 2))
            {
                return;
            }

            bool modified = true;
            if ((this.trailer.S() == 22))
            {
                if (((this.trailer.RB(0) == 211) 
                            && (this.trailer.RB(1) == 20)))
                {
                    try
                    {
                        PgpHelpers.FinishCipher(this.IntegrityHash, this.trailer.Y(), (this.trailer.S() - 20));
                    }
                    catch (Exception ex)
                    {
                        throw new PgpException(ex, 130, PgpHelpers.GetErrorText(130));
                    }
                    // Drops the two header bytes so that only the stored 20-byte digest is
                    // compared.
                    this.trailer.RL(2);
                    ByteBuffer3 digest = new ByteBuffer3();

                    PgpHelpers.CopyOutputStream(this.IntegrityHash, digest);

                    modified = !(digest.D(this.trailer.Y(), this.trailer.S()));
                }
            }
            if (modified) {
                throw new PgpException(123, "The decrypted data was modified.");
            }

            // Clears the trailer after a successful check, so a repeat call without new data
            // throws.
            this.trailer.c();
        }

        protected internal override void WriteBody(TextBuilder2 output)
        {
            Packet.WriteUInt(output, this.version, 1);
            // An empty body may be written only when ResetState() returns true; otherwise error
            // 113 is thrown.
            if ((!this.ResetState() && (this.encryptedData.S() <= 0)))
            {
                throw new PgpException(113, PgpHelpers.GetErrorText(113));
            }
            if ((this.version == 1))
            {
                output.R(this.encryptedData.Y(), this.encryptedData.S());
            }
            else
            {
                if ((this.version == 2))
                {
                    Packet.WriteUInt(output, this.cipherAlgorithm, 1);
                    Packet.WriteUInt(output, this.aeadAlgorithm, 1);
                    Packet.WriteUInt(output, this.chunkSizeOctet, 1);
                    // The salt is written raw with no length; ParseBody expects exactly 32 bytes.
                    output.R(this.salt.Y(), this.salt.S());
                    output.R(this.encryptedData.Y(), this.encryptedData.S());
                }
            }
        }

        /// <summary>
        /// Reads the version byte and then the body. Version 1 takes the rest as ciphertext.
        /// Version 2 reads algorithm, AEAD id, chunk octet and the 32-byte salt, and also the
        /// ciphertext when not streaming. Any other version throws error 108.
        /// </summary>
        protected internal override void ParseBody()
        {
            this.version = this.ReadUInt(1);
            if ((this.version == 1))
            {
                this.encryptedData.c();
                this.ReadFixedBytes(this.encryptedData, -1);
            }
            else
            {
                if ((this.version == 2))
                {
                    if (base.StartReading())
                    {
                        // 3 one-byte fields plus 32 salt bytes. The ciphertext stays unread so
                        // that FillBuffer can stream it.
                        byte[] header = new byte[35];
                        int readCount = this.ReadInner(header, header.Length);
                        if ((readCount < header.Length))
                        {
                            throw new PgpException(130, "Not enough data.");
                        }
                        this.cipherAlgorithm = header[0];
                        this.aeadAlgorithm = header[1];
                        this.chunkSizeOctet = header[2];
                        this.salt.S(StringHelper2.W(header, 3, 32));
                        this.encryptedData.c();
                    }
                    else
                    {
                        this.cipherAlgorithm = ((byte)(this.ReadUInt(1)));
                        this.aeadAlgorithm = ((byte)(this.ReadUInt(1)));
                        this.chunkSizeOctet = ((byte)(this.ReadUInt(1)));
                        this.salt.c();
                        this.ReadFixedBytes(this.salt, 32);
                        this.encryptedData.c();
                        this.ReadFixedBytes(this.encryptedData, -1);
                    }
                }
                else
                {
                    TextBuilder2 message = new TextBuilder2();
                    message.V("Do not support version ");
                    message.J(this.version);
                    message.R(" symmetrically encrypted integrity protected data packet.");
                    throw new PgpException(108, message.b());
                }
            }
        }

        /// <summary>
        /// Derives the AEAD key and nonce base from the session key, the 5-byte associated data and
        /// the salt. The material holds keySize + nonceSize - 8 bytes: the key first, then the
        /// nonce prefix. The last 8 nonce bytes stay zero as the chunk counter.
        /// </summary>
        private void DeriveAeadKeys(byte[] key, int algorithm, int aeadId) {
            int nonceSize = PgpHelpers.GetAeadNonceSize(aeadId);
            byte[] associatedData = this.BuildAssociatedData();
            int keySize = (PgpHelpers.GetCipherKeyBits(algorithm) / 8);
            int materialSize = ((keySize + nonceSize) 
                        - 8);
            byte[] material = PgpHelpers.DeriveKeyMaterial(3, associatedData, this.salt.Y(), key, materialSize);
            this.aeadKey = new byte[keySize];
            ArrayUtil.U(material, 0, this.aeadKey, 0, keySize);
            this.aeadIv = new byte[nonceSize];
            ArrayUtil.U(material, keySize, this.aeadIv, 0, (nonceSize - 8));
        }

        /// <summary>
        /// Seals data into chunks of chunkSize plaintext bytes, each with its own nonce. A partial
        /// chunk is kept in chunkBuffer between calls. When final is set, the last partial chunk is
        /// sealed and the final tag is appended.
        /// </summary>
        private byte[] EncryptChunks(byte[] data, int offset, int count, bool final) {
            ByteBuffer2 output = new ByteBuffer2();
            int chunkSize = (1 << (this.chunkSizeOctet + 6));
            int tagSize = PgpHelpers.GetAeadTagSize(this.aeadAlgorithm);
            int position = 0;
            for (; (position < count); ) {
                byte[] associatedData;
                int remaining;
                int space;
                int copyLength;
                byte[] encrypted;
                // A new cipher is built at each chunk start, because IncrementNonce changes aeadIv
                // after each chunk.
                if ((this.chunkFill == 0)) {
                    associatedData = this.BuildAssociatedData();
                    this.cipher = PgpHelpers.CreateAeadCipher(this.cipherAlgorithm, this.aeadAlgorithm, this.aeadKey, this.aeadIv, associatedData, tagSize, false);
                }
                remaining = (count - position);
                space = (chunkSize - this.chunkFill);
                if ((this.chunkFill < chunkSize)) {
                    copyLength = ((space <= remaining) 
                                ? space
                                : remaining);
                    ArrayUtil.U(data, (offset + position), this.chunkBuffer, this.chunkFill, copyLength);
                    this.chunkFill = (this.chunkFill + copyLength);
                    position = (position + copyLength);
                    remaining = (remaining - copyLength);
                }
                // With final set and fewer than chunkSize bytes left, the current chunk closes
                // early even if it is not full.
                bool lastChunk = (final && (remaining < chunkSize));
                if (((this.chunkFill == chunkSize) 
                            || lastChunk)) {
                    encrypted = this.cipher.EncryptBlockData(this.chunkBuffer, 0, this.chunkFill, true);
                    output.q(encrypted);
                    this.processedBytes = (this.processedBytes + this.chunkFill);
                    this.chunkFill = 0;
                    this.IncrementNonce();
                }
            }
            if (final) {
                if ((this.chunkFill > 0)) {
                    byte[] encrypted = this.cipher.EncryptBlockData(this.chunkBuffer, 0, this.chunkFill, true);
                    output.q(encrypted);
                    this.processedBytes = (this.processedBytes + this.chunkFill);
                    this.chunkFill = 0;
                    this.IncrementNonce();
                }
                byte[] finalTag = this.ComputeFinalTag();
                output.q(finalTag);
            }
            byte[] result = output.b();
            return result;
        }

        /// <summary>
        /// Opens chunks of chunkSize + tagSize ciphertext bytes. With final set, the last tagSize
        /// bytes of all input are the final tag, not chunk data. Part of that tag may already sit
        /// at the end of chunkBuffer, so the tag is rebuilt from there and from the rest of data.
        /// Once the last chunk is opened, the tag is checked against ComputeFinalTag.
        /// </summary>
        private byte[] DecryptChunks(byte[] data, int offset, int count, bool final) {
            ByteBuffer2 output = new ByteBuffer2();
            int total = count;
            int bufferSize = this.chunkBuffer.Length;
            int tagSize = PgpHelpers.GetAeadTagSize(this.aeadAlgorithm);
            int position = 0;
            for (; (position < total); ) {
                byte[] associatedData;
                int remaining;
                int space;
                int copyLength;
                bool lastChunk;
                byte[] expectedTag;
                if ((this.chunkFill == 0)) {
                    associatedData = this.BuildAssociatedData();
                    this.cipher = PgpHelpers.CreateAeadCipher(this.cipherAlgorithm, this.aeadAlgorithm, this.aeadKey, this.aeadIv, associatedData, tagSize, true);
                }
                remaining = (total - position);
                if ((this.chunkFill < bufferSize)) {
                    space = (bufferSize - this.chunkFill);
                    copyLength = ((space <= remaining) 
                                ? space
                                : remaining);
                    ArrayUtil.U(data, (offset + position), this.chunkBuffer, this.chunkFill, copyLength);
                    this.chunkFill = (this.chunkFill + copyLength);
                    position = (position + copyLength);
                    remaining = (remaining - copyLength);
                }
                // Fewer than tagSize uncopied bytes means the tail of chunkBuffer holds the start
                // of the final tag.
                lastChunk = ((final && (this.chunkFill <= bufferSize)) 
                            && (remaining < tagSize));
                if (((this.chunkFill == bufferSize) 
                            || lastChunk)) {
                    expectedTag = new byte[tagSize];
                    if (lastChunk) {
                        // E.g. tagSize 16 with 0 bytes left: all 16 tag bytes come from the buffer
                        // end and chunkFill shrinks by 16.
                        int missing = (tagSize - remaining);
                        this.chunkFill = (this.chunkFill - missing);
                        ArrayUtil.U(this.chunkBuffer, this.chunkFill, expectedTag, 0, missing);
                        ArrayUtil.U(data, (offset + position), expectedTag, missing, remaining);
                    }
                    // A zero chunkFill means the chunk was only the final tag, so nothing is
                    // decrypted.
                    if ((this.chunkFill > 0)) {
                        byte[] decrypted = this.cipher.DecryptBlockData(this.chunkBuffer, 0, this.chunkFill, true);
                        this.processedBytes = (this.processedBytes + decrypted.Length);
                        output.q(decrypted);
                        this.chunkFill = 0;
                        this.IncrementNonce();
                    }
                    if (lastChunk) {
                        byte[] finalTag = this.ComputeFinalTag();
                        if (!(StringHelper2.GG(finalTag, expectedTag)))
                        {
                            throw new PgpException(130, "Invalid final AEAD authentication tag.");
                        }
                        break;
                    }
                }
            }
            byte[] result = output.b();
            return result;
        }

        /// <summary>
        /// Builds 13 bytes of associated data, the 5 header bytes plus the 8-byte processedBytes
        /// total. It seals empty input with the current nonce, so the result is just the tag. It
        /// must run after the last IncrementNonce so that both sides use the same nonce.
        /// </summary>
        private byte[] ComputeFinalTag() {
            int tagSize = PgpHelpers.GetAeadTagSize(this.aeadAlgorithm);
            byte[] header = this.BuildAssociatedData();
            byte[] associatedData = new byte[13];
            ArrayUtil.U(header, 0, associatedData, 0, header.Length);
            StringHelper2.q(this.processedBytes, associatedData, 5, 8);
            this.cipher = PgpHelpers.CreateAeadCipher(this.cipherAlgorithm, this.aeadAlgorithm, this.aeadKey, this.aeadIv, associatedData, tagSize, false);
            // The input length is 0, so only the tag is produced.
            byte[] tag = this.cipher.EncryptBlockData(CryptoSettings.a, 0, 0, true);
            return tag;
        }

        /// <summary>
        /// Adds 1 to the 8-byte counter at the end of aeadIv; it runs once per sealed or opened
        /// chunk.
        /// </summary>
        private void IncrementNonce() {
            int counterOffset = (this.aeadIv.Length - 8);
            long counter = (StringHelper2.Cx(this.aeadIv, counterOffset, 8) + 1);
            StringHelper2.q(counter, this.aeadIv, counterOffset, 8);
        }

        private byte[] BuildAssociatedData() {
            // 5 bytes: packet tag | 192 (18 | 192 = 210), version, cipher, AEAD id, chunk octet.
            // Both key derivation and every chunk use it.
            byte[] associatedData = new byte[5]{((byte)((base.GetTag() | 192))), ((byte)(this.version)), this.cipherAlgorithm, this.aeadAlgorithm, this.chunkSizeOctet};
            return associatedData;
        }

        /// <summary>
        /// Fills buffer with processed data for the reader. Version 1 carries unaligned bytes
        /// forward, processes whole blocks, and collects output in trailer; only bytes before the
        /// last 22 are emitted and hashed. Version 2 passes everything pending through the chunk
        /// code and stops after the first non-empty output.
        /// </summary>
        protected internal override void FillBuffer() {
            this.readOffset = 0;
            this.bufferCount = 0;
            byte[] readBuffer = new byte[131072];
            bool lastData = !(base.Parse());
            int readCount = 0;
            int aligned;
            byte[] chunk;
            byte[] grown;
            do
            {
                readCount = this.ReadInner(readBuffer, 131072);
                // The input is also treated as finished when IsCritical() returns 0 on a source
                // that was not already marked as final.
                if ((!lastData 
                            && (this.IsCritical() == 0)))
                {
                    lastData = true;
                }
                if ((readCount > 0))
                {
                    PgpHelpers.CopyBytes(readBuffer, 0, this.pendingData, this.pendingCount, readCount);
                    this.pendingCount = (this.pendingCount + readCount);
                }
                if ((this.pendingCount > 0))
                {
                    try
                    {
                        if ((this.version == 1))
                        {
                            // Rounds down to whole blocks; e.g. 100 pending bytes with 16-byte
                            // blocks gives 96, and 4 are carried forward.
                            aligned = (this.pendingCount / this.blockSize);
                            aligned = (aligned * this.blockSize);

                            // On the last read, if the result fits, all pending bytes are
                            // processed with the final flag, including a partial last block.
                            if ((lastData && ((aligned + this.bufferCount) 
                                            < 131072)))
                            {
                                if (this.decrypting)
                                {
                                    this.trailer.U(this.cipher.DecryptAead(this.pendingData, 0, this.pendingCount, true));
                                }
                                else
                                {
                                    this.trailer.U(this.cipher.EncryptAead(this.pendingData, 0, this.pendingCount, true));
                                }
                                this.pendingCount = 0;
                            }
                            else
                            {
                                if (this.decrypting)
                                {
                                    this.trailer.U(this.cipher.DecryptAead(this.pendingData, 0, aligned, false));
                                }
                                else
                                {
                                    this.trailer.U(this.cipher.EncryptAead(this.pendingData, 0, aligned, false));
                                }
                                if ((aligned < this.pendingCount))
                                {
                                    PgpHelpers.CopyBytes(this.pendingData, aligned, this.pendingData, 0, (this.pendingCount - aligned));
                                    this.pendingCount = (this.pendingCount - aligned);
                                }
                                else
                                {
                                    this.pendingCount = 0;
                                }
                            }
                        }
                        else
                        {
                            if (this.decrypting)
                            {
                                chunk = this.DecryptChunks(this.pendingData, 0, this.pendingCount, lastData);
                            }
                            else
                            {
                                chunk = this.EncryptChunks(this.pendingData, 0, this.pendingCount, lastData);
                            }
                            // The chunk code keeps its own partial-chunk state in chunkBuffer, so
                            // pendingData can be emptied.
                            this.pendingCount = 0;
                            if (((chunk != null) 
                                        && (chunk.Length > 0)))
                            {
                                // buffer grows to fit, because one call can yield several chunks.
                                if (((chunk.Length + this.bufferCount) 
                                            > this.buffer.Length))
                                {
                                    grown = new byte[(chunk.Length + this.bufferCount)];
                                    ArrayUtil.U(this.buffer, 0, grown, 0, this.bufferCount);
                                    this.buffer = grown;
                                }
                                ArrayUtil.U(chunk, 0, this.buffer, this.bufferCount, chunk.Length);
                                this.bufferCount = (this.bufferCount + chunk.Length);
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new PgpException(ex, 130, PgpHelpers.GetErrorText(130));
                    }
                }
            }
            // Keeps reading until more than 22 trailer bytes are held, input ends, or a read
            // returns nothing.
            while (((!lastData 
                            && (this.trailer.S() <= 22)) 
                            && (readCount > 0)));
            if ((this.trailer.S() > 22))
            {
                // Everything except the last 22 bytes goes out and into the hash; those 22 may be
                // the trailer that IsSubpacket checks.
                PgpHelpers.CopyBytes(this.trailer.Y(), 0, this.buffer, this.bufferCount, (this.trailer.S() - 22));
                this.bufferCount = (this.bufferCount + (this.trailer.S() - 22));
                try
                {
                    PgpHelpers.WriteAll(this.IntegrityHash, this.trailer.Y(), (this.trailer.S() - 22));
                }
                catch (CryptographicException ex)
                {
                    throw new PgpException(ex, 130, PgpHelpers.GetErrorText(130));
                }
                this.trailer.RL((this.trailer.S() - 22));
            }
        }

        /// <summary>
        /// Sends buffered data through the cipher to WriteChunked without finishing the stream.
        /// Version 2 passes the whole buffer through the chunk code. Version 1 puts prefix in front
        /// once, hashes and processes whole blocks, and moves the unaligned remainder back to the
        /// start of buffer.
        /// </summary>
        protected internal override void FlushBuffer()
        {
            TextBuilder2 combined = new TextBuilder2();
            if ((this.version == 2))
            {
                try
                {
                    if ((this.bufferCount > 0))
                    {
                        byte[] processed;
                        if (this.decrypting)
                        {
                            processed = this.DecryptChunks(this.buffer, 0, this.bufferCount, false);
                        }
                        else
                        {
                            processed = this.EncryptChunks(this.buffer, 0, this.bufferCount, false);
                        }
                        this.WriteChunked(processed, processed.Length);
                        this.bufferCount = 0;
                    }
                }
                catch (Exception ex)
                {
                    System.Exception inner = ex;
                    throw new PgpException(inner, 123, PgpHelpers.GetErrorText(123));
                }
            }
            else
            {
                byte[] source = this.buffer;
                int sourceLength = this.bufferCount;
                if ((this.prefix.S() > 0))
                {
                    combined.R(this.prefix.Y(), this.prefix.S());
                    this.prefix.c();
                    combined.R(this.buffer, this.bufferCount);
                    source = combined.Y();
                    sourceLength = combined.S();
                }
                // E.g. an 18-byte prefix plus 100 buffered bytes is 118; with 16-byte blocks, 112
                // are processed and 6 are kept.
                int aligned = (sourceLength / this.blockSize);
                aligned = (aligned * this.blockSize);
                if ((aligned > 0))
                {
                    byte[] processed;
                    try
                    {
                        // The hash takes source before the cipher runs; when encrypting, that is
                        // the plaintext.
                        PgpHelpers.WriteAll(this.IntegrityHash, source, aligned);
                        if (this.decrypting)
                        {
                            processed = this.cipher.DecryptAead(source, 0, aligned, false);
                        }
                        else
                        {
                            processed = this.cipher.EncryptAead(source, 0, aligned, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Exception inner = ex;
                        throw new PgpException(inner, 123, PgpHelpers.GetErrorText(123));
                    }
                    this.WriteChunked(processed, aligned);
                }
                this.bufferCount = (sourceLength - aligned);
                PgpHelpers.CopyBytes(source, aligned, this.buffer, 0, this.bufferCount);
            }
        }

        /// <summary>
        /// Ends the stream. Version 2 seals or opens what is left with final set, which also adds
        /// or checks the final tag. Version 1 hashes the remaining buffer, appends the two header
        /// bytes and the finished digest, and runs the cipher with the final flag.
        /// </summary>
        protected internal override void FinishChunk() 
		{
            TextBuilder2 result = new TextBuilder2();

			try
			{
				if ((this.version == 2))
				{
					byte[] processed;
					if (this.decrypting)
					{
						processed = this.DecryptChunks(this.buffer, 0, this.bufferCount, true);
					}
					else
					{
						processed = this.EncryptChunks(this.buffer, 0, this.bufferCount, true);
					}
					this.WriteChunked(processed, processed.Length);
					this.bufferCount = 0;

					return;
				}

				ByteBuffer3 body = new ByteBuffer3();

				if ((this.bufferCount > 0))
				{
					body.k(this.buffer, this.bufferCount);

					PgpHelpers.WriteAll(this.IntegrityHash, this.buffer, this.bufferCount);
				}

				byte[] mdcHeader = new byte[2]{211, 20};
				PgpHelpers.FinishCipher(this.IntegrityHash, mdcHeader, 2);
				body.k(mdcHeader, 2);

				PgpHelpers.CopyOutputStream(this.IntegrityHash, body);

				if (this.decrypting)
				{
					result.S(this.cipher.DecryptAead(body.c(), 0, body.J(), true));
				}
				else
				{
					result.S(this.cipher.EncryptAead(body.c(), 0, body.J(), true));
				}
			}
			catch (Exception ex)
			{
				Exception inner = ex;
				throw new PgpException(inner, 123, PgpHelpers.GetErrorText(123));
			}

			this.WriteChunked(result.Y(), result.S());
		}

        
        /// <summary>
        /// Adds version and body details to descriptionBuffer. Streamed or reset bodies print
        /// "[Dynamic Data]" instead of bytes. Version 2 also lists algorithms, chunk octet and
        /// salt.
        /// </summary>
        public override string ToString() {
            base.ToString();
            this.descriptionBuffer.R("\r\n\tVersion: ");
            this.descriptionBuffer.J(this.GetVersion());
            this.descriptionBuffer.R("\r\n\tEncrypted Data: ");
            if ((base.StartReading() || this.ResetState())) {
                this.descriptionBuffer.R("[Dynamic Data]");
                if (base.StartReading()) {
                    this.descriptionBuffer.R(", len = ");
                    this.descriptionBuffer.O(this.IsCritical());
                }
            } else {
                PgpHelpers.AppendEncodedBytes(this.Parse(), this.GetTag(), this.descriptionBuffer);
                if ((this.version == 2)) {
                    this.descriptionBuffer.R("\r\n\tCipher Algorithm: ");
                    this.descriptionBuffer.R(PgpHelpers.GetSymmetricName(this.cipherAlgorithm));
                    this.descriptionBuffer.R("\r\n\tAEAD Algorithm: ");
                    this.descriptionBuffer.R(PgpHelpers.GetAeadName(this.aeadAlgorithm));
                    this.descriptionBuffer.R("\r\n\tChunk Size: ");
                    this.descriptionBuffer.J(this.chunkSizeOctet);
                    this.descriptionBuffer.R("\r\n\tSalt: ");
                    PgpHelpers.AppendEncodedBytes(this.salt.Y(), this.salt.S(), this.descriptionBuffer);
                }
            }

            string description = this.descriptionBuffer.b();
            return description;
        }
    }
}
