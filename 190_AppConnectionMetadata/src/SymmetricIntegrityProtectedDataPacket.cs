/*
 * Encrypts or decrypts a versioned packet body in CFB mode and protects the plaintext with a
 * running hash, which travels at the end as a 22-byte tail: the bytes 211 and 20 followed by 20
 * hash bytes. InitDecryption or InitEncryption must run first. They set the direction, the unit
 * length n, the cipher and a fresh digest, and they handle an n+2 byte random prefix whose last
 * two bytes repeat the two before them. The cipher is not re-created after the prefix. Read, Flush
 * and Finish stream over the base _buffer, while DecryptInto and EncryptWithDigest work in one
 * call, and VerifyIntegrity compares the tail against the hash once all data is through.
 */
using System;

namespace App.ConnectionMetadata
{
    internal sealed class SymmetricIntegrityProtectedDataPacket : EncryptedPacketBase
    {
        /// <summary>
        /// Chunk size for ReadPayload in Read, and the limit checked before a final all-at-once
        /// step.
        /// </summary>
        private const int BUFFER_SIZE = 131072;

        private int _version;
        private int _num_bytes_for_evp;
        private bool _isDecrypting;
        private CfbBlockCipher _cipher;
        /// <summary>
        /// Number of bytes in _work_buffer that have not yet gone through the cipher.
        /// </summary>
        private int _work_length;
        /// <summary>
        /// Running hash over the prefix and the data. The Init methods create it, and
        /// EncryptWithDigest, Finish or VerifyIntegrity finish it.
        /// </summary>
        internal CfbBlockCipher digest;

        /// <summary>
        /// The version-1 body after the version byte: ciphertext read by Parse or produced by
        /// EncryptWithDigest.
        /// </summary>
        private ByteBuffer _packet_data = new ByteBuffer();
        /// <summary>
        /// When decrypting, the plaintext that followed the prefix in the first read; when
        /// encrypting, the plain prefix, which Flush puts ahead of the first data.
        /// </summary>
        private ByteBuffer _prefix_data = new ByteBuffer();
        /// <summary>
        /// Cipher output held back so the last 22 bytes stay out of _buffer and out of the hash;
        /// VerifyIntegrity reads the final 22 from here.
        /// </summary>
        private ByteBuffer _plain_data = new ByteBuffer();
        /// <summary>
        /// Twice BUFFER_SIZE, so a leftover of fewer than n bytes plus a full chunk fits.
        /// </summary>
        private byte[] _work_buffer = new byte[262144];

        public SymmetricIntegrityProtectedDataPacket()
        {
            this.SetTag(18);
            this._version = 1;
            this._isDecrypting = false;
            this._num_bytes_for_evp = 0;
            this._work_length = 0;
        }

        public int Version()
        {
            EnsureParsed();
            int ret = this._version;
            return ret;
        }

        /// <summary>
        /// Data and Length return the parsed body; the non-dynamic path of InitDecryption reads the
        /// ciphertext through them.
        /// </summary>
        public byte[] Data()
        {
            EnsureParsed();
            byte[] ret = this._packet_data.GetBytes();
            return ret;
        }

        public int Length()
        {
            EnsureParsed();
            int ret = this._packet_data.GetLength();
            return ret;
        }

        /// <summary>
        /// Always 1, whatever _version holds after parsing.
        /// </summary>
        public override int GetVersion()
        {
            int ret = 1;
            return ret;
        }

        /// <summary>
        /// Checks the key on the prefix, starts the digest over the n+2 prefix bytes, and keeps the
        /// plaintext that follows them. Example with n = 16: 32 bytes are decrypted, 18 are the
        /// prefix and are hashed, and 14 plaintext bytes are kept.
        /// </summary>
        public void InitDecryption(byte[] npk, int kof, int ksymmetric_key_algorithm)
        {
            try
            {
                this._isDecrypting = true;
                this._num_bytes_for_evp = OpenPGPTools.NumBitsOfAlgorithm(ksymmetric_key_algorithm) / 8;
                this._cipher = OpenPGPTools.CreateCipher(ksymmetric_key_algorithm,
                        npk, new byte[this._num_bytes_for_evp], true,
                        System.Security.Cryptography.CipherMode.CFB,
                        System.Security.Cryptography.PaddingMode.None);

                ByteBuffer rdata = new ByteBuffer();
                int rcount = this._num_bytes_for_evp + 2;
                // Two units are read so the n+2 byte prefix is covered.
                int encbytes_count = this._num_bytes_for_evp * 2;

                byte[] encdata = new byte[encbytes_count];
                // Streamed input may come in pieces, so reading continues until 2n bytes are in or
                // the source runs out.
                if (this.GetIsDynamicData())
                {
                    int nread = ReadPayload(encdata, encbytes_count);
                    if (nread < encbytes_count && this.GetHasFixedDataLeft())
                    {
                        int total = nread;
                        byte[] more = new byte[encbytes_count];
                        while (total < encbytes_count && this.GetHasFixedDataLeft() && nread > 0)
                        {
                            nread = ReadPayload(more, encbytes_count - total);
                            if (nread <= 0)
                            {
                                break;
                            }
                            OpenPGPTools.arraycopy(more, 0, encdata, total, nread);
                            total += nread;
                        }
                        nread = total;
                    }
                    encbytes_count = OpenPGPTools.MIN(encbytes_count, nread);
                }
                else
                {
                    encbytes_count = OpenPGPTools.MIN(encbytes_count, this.Length());
                    OpenPGPTools.arraycopy(this.Data(), 0, encdata, 0, encbytes_count);
                }

                // At least n+2 bytes are needed for the check below.
                if (encbytes_count < rcount)
                {
                    throw new PgpException(130, "Not enough data.");
                }

                byte[] pxout = this._cipher.DecryptBlock(encdata, 0, encbytes_count, false);
                rdata.SetBytes(pxout);

                // With n = 16, plaintext byte 15 must equal byte 17 and byte 14 must equal byte
                // 16; InitEncryption builds the prefix that way.
                if ((rdata.ReadAsByte(rcount - 3) != rdata.ReadAsByte(rcount - 1)) ||
                    (rdata.ReadAsByte(rcount - 4) != rdata.ReadAsByte(rcount - 2)))
                {
                    throw new PgpException(130, "The key is invalid.");
                }

                // A fresh digest whose first input is the n+2 prefix bytes.
                this.digest = OpenPGPTools.CreateHash(2);
                OpenPGPTools.HashUpdate(this.digest, rdata.GetBytes(), rcount);

                // Keeps the already decrypted plaintext past the prefix; the cipher state has
                // moved beyond these bytes, so they must not be decrypted again.
                _prefix_data.SetBytes(rdata);
                _prefix_data.RemoveFirstBytes(rcount);

                // In streaming mode these bytes go into _plain_data, so Read releases and hashes
                // them ahead of later data.
                if (this.GetIsDynamicData())
                {
                    _plain_data.SetBytes(_prefix_data);
                    _prefix_data.Reset();
                }
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 130, OpenPGPTools.GetStringOfError(130));
            }
        }

        /// <summary>
        /// One-shot decryption of a parsed body into to_data. The 22-byte tail is removed from the
        /// output and moved to _plain_data for VerifyIntegrity.
        /// </summary>
        public void DecryptInto(byte[] npk, int kof, int ksymmetric_key_algorithm, ByteBuffer to_data)
        {
            try
            {
                this.InitDecryption(npk, kof, ksymmetric_key_algorithm);
                // Skips the bytes InitDecryption already decrypted: with n = 16 and a full read,
                // 14 + 16 + 2 = 32.
                int offset = this._prefix_data.GetLength() + this._num_bytes_for_evp + 2;
                to_data.SetBytes(this._prefix_data);
                to_data.AddBytes(this._cipher.DecryptBlock(this.Data(), offset, this.Length() - offset, true));
                // Hashes all plaintext except the last 22 bytes, which form the tail.
                OpenPGPTools.HashUpdate(this.digest, to_data.GetBytes(), to_data.GetLength() - 22);
                // Keeps the 22-byte tail in _plain_data, then trims it from to_data.
                this._plain_data.SetBytes(to_data.GetBytesFrom(to_data.GetLength() - 22), 22);
                to_data.SetLength(to_data.GetLength() - 22);
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 130, OpenPGPTools.GetStringOfError(130));
            }
        }

        /// <summary>
        /// Prepares encryption without producing output: the plain prefix waits in _prefix_data for
        /// Flush or EncryptWithDigest, and the cipher starts with a zero IV. Exceptions here are
        /// not rewrapped unless a caller does it.
        /// </summary>
        public void InitEncryption(byte[] npk, int kof, int ksymmetric_key_algorithm)
        {
            this._isDecrypting = false;
            this._num_bytes_for_evp = OpenPGPTools.NumBitsOfAlgorithm(ksymmetric_key_algorithm) / 8;

            ByteBuffer prefix = new ByteBuffer();
            // n+2 random bytes; the next two lines copy byte n-1 to n+1 and byte n-2 to n (with n
            // = 16, byte 15 to 17 and 14 to 16), so the decrypting side's check passes.
            OpenPGPTools.AddRandomBytes(prefix, this._num_bytes_for_evp + 2);

            prefix.WriteByteAs(prefix.GetLength() - 1, prefix.ReadAsByte(prefix.GetLength() - 3));
            prefix.WriteByteAs(prefix.GetLength() - 2, prefix.ReadAsByte(prefix.GetLength() - 4));

            _prefix_data.SetBytes(prefix);

            this._cipher = OpenPGPTools.CreateCipher(ksymmetric_key_algorithm,
                    npk, new byte[this._num_bytes_for_evp], false,
                    System.Security.Cryptography.CipherMode.CFB,
                    System.Security.Cryptography.PaddingMode.None);

            this.digest = OpenPGPTools.CreateHash(2);
        }

        /// <summary>
        /// Encrypts prefix, data, the marker bytes 211 and 20 and the finished hash as one block
        /// with the final flag into _packet_data. The hash covers the prefix, the data and the two
        /// markers; with n = 16 and 100 data bytes, the plaintext is 18 + 100 + 2 bytes plus the
        /// hash bytes.
        /// </summary>
        public void EncryptWithDigest(byte[] npk, int kof, int ksymmetric_key_algorithm, byte[] data, int length)
        {
            try
            {
                this.InitEncryption(npk, kof, ksymmetric_key_algorithm);

                OpenPGPTools.HashUpdate(this.digest, this._prefix_data.GetBytes(), this._prefix_data.GetLength());
                OpenPGPTools.HashUpdate(this.digest, data, length);

                byte[] trailer = new byte[2];
                trailer[0] = 211;
                trailer[1] = 20;
                // The markers enter the hash before it is finished, matching VerifyIntegrity,
                // which hashes the first two bytes of the tail.
                OpenPGPTools.HashFinal(this.digest, trailer, 2);

                // Used here only to collect the plaintext layout before encryption.
                HashState plain = new HashState();
                plain.Append(this._prefix_data.GetBytes(), this._prefix_data.GetLength());
                plain.Append(data, length);
                plain.Append(trailer, 2);
                OpenPGPTools.AppendHash(this.digest, plain);

                this._packet_data.SetBytes(this._cipher.EncryptBlock(plain.GetBytes(), 0, plain.GetLength(), true));
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 130, OpenPGPTools.GetStringOfError(130));
            }
        }

        /// <summary>
        /// Call after DecryptInto, or after streaming has drained, with the 22-byte tail in
        /// _plain_data. Anything else, including a tail of another length or other first bytes,
        /// counts as modified and throws 123; on success the tail is cleared.
        /// </summary>
        public void VerifyIntegrity()
        {
            bool modified = true;

            if (this._plain_data.GetLength() == 22 &&
                this._plain_data.ReadAsByte(0) == 211 && this._plain_data.ReadAsByte(1) == 20)
            {
                try
                {
                    // Finishes the hash over the 2 marker bytes (22 - 20), as the encrypting side
                    // did.
                    OpenPGPTools.HashFinal(this.digest, this._plain_data.GetBytes(), this._plain_data.GetLength() - 20);
                }
                catch (Exception ex)
                {
                    throw new PgpException(ex, 130, OpenPGPTools.GetStringOfError(130));
                }

                // Leaves the 20 stored hash bytes to compare with the computed hash.
                this._plain_data.RemoveFirstBytes(2);
                HashState computed = new HashState();
                OpenPGPTools.AppendHash(this.digest, computed);
                modified = !computed.Matches(this._plain_data.GetBytes(), this._plain_data.GetLength());
            }

            if (modified)
            {
                throw new PgpException(123, "The decrypted data was modified.");
            }

            this._plain_data.Reset();
        }

        /// <summary>
        /// The one-byte version goes before the body; an empty body is accepted only when streamed.
        /// </summary>
        protected internal override void WriteTo(ByteBuffer dbuf)
        {
            MpiWriter.WriteNumber(dbuf, this._version, 1);

            if (!this.IsStreamed() && this._packet_data.GetLength() <= 0)
            {
                throw new PgpException(113, OpenPGPTools.GetStringOfError(113));
            }

            dbuf.AddBytes(this._packet_data.GetBytes(), this._packet_data.GetLength());
        }

        /// <summary>
        /// Only version 1 is accepted; any other version throws 108 before the body is read.
        /// </summary>
        protected internal override void Parse()
        {
            this._version = this.ReadNumber(1);

            if (this._version == 1)
            {
                this._packet_data.Reset();
                this.ReadBody(this._packet_data, -1);
            }
            else
            {
                ByteBuffer message = new ByteBuffer();
                message.SetString("Do not support version ");
                message.AppendNumber(this._version);
                message.AppendString(" symmetrically encrypted integrity protected data packet.");
                throw new PgpException(108, message.GetString());
            }
        }

        /// <summary>
        /// Reads chunks and transforms whole units until the input is final, a read returns
        /// nothing, or more than 22 output bytes are waiting. All output except the last 22 bytes
        /// is then copied into _buffer and hashed. The 22 are held back so that, when decrypting,
        /// the final tail stays out of both. Example: 100 bytes in _plain_data put 78 into _buffer
        /// and keep 22.
        /// </summary>
        protected internal override void Read()
        {
            this._buffer_length = 0;
            this._payloadRemaining = 0;

            byte[] cap_bytes = new byte[BUFFER_SIZE];
            bool add_final = !this.GetHasFixedDataLeft();
            int count_read = 0;

            // The loop ends after the final pass, after an empty read, or once more than 22 bytes
            // are held, so at least one byte can be released.
            do
            {
                count_read = ReadPayload(cap_bytes, BUFFER_SIZE);

                if (!add_final && this.GetRemainingLength() == 0)
                {
                    add_final = true;
                }

                if (count_read > 0)
                {
                    OpenPGPTools.arraycopy(cap_bytes, 0, this._work_buffer, this._work_length, count_read);
                    this._work_length += count_read;
                }

                if (this._work_length > 0)
                {
                    try
                    {
                        // Whole units only: with n = 16 and 40 bytes held, nbu = 32 and 8 bytes
                        // carry over.
                        int nbu = this._work_length / this._num_bytes_for_evp * this._num_bytes_for_evp;

                        // Final step: all held bytes, a partial unit included, go through with the
                        // final flag.
                        if (add_final && nbu + this._payloadRemaining < BUFFER_SIZE)
                        {
                            if (this._isDecrypting)
                            {
                                this._plain_data.AddBytes(this._cipher.DecryptBlock(this._work_buffer, 0, this._work_length, true));
                            }
                            else
                            {
                                this._plain_data.AddBytes(this._cipher.EncryptBlock(this._work_buffer, 0, this._work_length, true));
                            }

                            this._work_length = 0;
                        }
                        else
                        {
                            if (this._isDecrypting)
                            {
                                this._plain_data.AddBytes(this._cipher.DecryptBlock(this._work_buffer, 0, nbu, false));
                            }
                            else
                            {
                                this._plain_data.AddBytes(this._cipher.EncryptBlock(this._work_buffer, 0, nbu, false));
                            }

                            // Moves the partial unit to the front of _work_buffer for the next
                            // pass.
                            if (nbu < this._work_length)
                            {
                                OpenPGPTools.arraycopy(this._work_buffer, nbu, this._work_buffer, 0, this._work_length - nbu);
                                this._work_length -= nbu;
                            }
                            else
                            {
                                this._work_length = 0;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new PgpException(ex, 130, OpenPGPTools.GetStringOfError(130));
                    }
                }
            }
            while (!add_final && this._plain_data.GetLength() <= 22 && count_read > 0);

            if (this._plain_data.GetLength() > 22)
            {
                OpenPGPTools.arraycopy(this._plain_data.GetBytes(), 0, this._buffer, this._payloadRemaining, this._plain_data.GetLength() - 22);
                this._payloadRemaining += this._plain_data.GetLength() - 22;

                try
                {
                    OpenPGPTools.HashUpdate(this.digest, this._plain_data.GetBytes(), this._plain_data.GetLength() - 22);
                }
                catch (System.Security.Cryptography.CryptographicException ex)
                {
                    throw new PgpException(ex, 130, OpenPGPTools.GetStringOfError(130));
                }

                this._plain_data.RemoveFirstBytes(this._plain_data.GetLength() - 22);
            }
        }

        /// <summary>
        /// While _prefix_data still holds bytes (the prefix left by InitEncryption), they are
        /// placed ahead of the buffered data so they are hashed and encrypted first. The whole-unit
        /// part is then hashed, transformed and written, and the rest returns to the start of
        /// _buffer. Example: 18 prefix bytes plus 50 buffered with n = 16 give count 68, nza 64
        /// written, 4 carried.
        /// </summary>
        protected internal override void Flush()
        {
            ByteBuffer joined = new ByteBuffer();
            byte[] source = this._buffer;
            int count = this._payloadRemaining;

            if (this._prefix_data.GetLength() > 0)
            {
                joined.AddBytes(this._prefix_data.GetBytes(), this._prefix_data.GetLength());
                this._prefix_data.Reset();
                joined.AddBytes(this._buffer, this._payloadRemaining);
                source = joined.GetBytes();
                count = joined.GetLength();
            }

            int nza = count / this._num_bytes_for_evp * this._num_bytes_for_evp;

            if (nza > 0)
            {
                byte[] pxout;
                try
                {
                    // The hash takes the bytes before the cipher transforms them.
                    OpenPGPTools.HashUpdate(this.digest, source, nza);

                    if (this._isDecrypting)
                    {
                        pxout = this._cipher.DecryptBlock(source, 0, nza, false);
                    }
                    else
                    {
                        pxout = this._cipher.EncryptBlock(source, 0, nza, false);
                    }
                }
                catch (Exception ex)
                {
                    throw new PgpException(ex, 123, OpenPGPTools.GetStringOfError(123));
                }

                this.WriteData(pxout, nza);
            }

            // count - nza is always fewer than n bytes.
            this._payloadRemaining = count - nza;
            OpenPGPTools.arraycopy(source, nza, this._buffer, 0, this._payloadRemaining);
        }

        /// <summary>
        /// Hashes any leftover bytes, then finishes the hash with the markers 211 and 20. Markers
        /// and hash are appended to the leftovers before one final cipher call, so the stream ends
        /// with the 22-byte tail.
        /// </summary>
        protected internal override void Finish()
        {
            ByteBuffer result = new ByteBuffer();
            try
            {
                HashState rest = new HashState();

                if (this._payloadRemaining > 0)
                {
                    rest.Append(this._buffer, this._payloadRemaining);
                    OpenPGPTools.HashUpdate(this.digest, this._buffer, this._payloadRemaining);
                }

                byte[] trailer = new byte[2];
                trailer[0] = 211;
                trailer[1] = 20;
                OpenPGPTools.HashFinal(this.digest, trailer, 2);
                rest.Append(trailer, 2);
                OpenPGPTools.AppendHash(this.digest, rest);

                if (this._isDecrypting)
                {
                    result.SetBytes(this._cipher.DecryptBlock(rest.GetBytes(), 0, rest.GetLength(), true));
                }
                else
                {
                    result.SetBytes(this._cipher.EncryptBlock(rest.GetBytes(), 0, rest.GetLength(), true));
                }
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 123, OpenPGPTools.GetStringOfError(123));
            }

            this.WriteData(result.GetBytes(), result.GetLength());
        }

        /// <summary>
        /// Version() may trigger parsing; dynamic or streamed bodies are shown as a placeholder
        /// instead of hex.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            dump.AppendString("\r\n\tVersion: ");
            dump.AppendNumber(this.Version());
            dump.AppendString("\r\n\tEncrypted Data: ");

            if (this.GetIsDynamicData() || this.IsStreamed())
            {
                dump.AppendString("[Dynamic Data]");
                if (this.GetIsDynamicData())
                {
                    dump.AppendString(", len = ");
                    dump.AppendNumber(this.GetRemainingLength());
                }
            }
            else
            {
                OpenPGPTools.AppendHex(this.Data(), this.Length(), dump);
            }

            string ret = dump.GetString();
            return ret;
        }
    }
}
