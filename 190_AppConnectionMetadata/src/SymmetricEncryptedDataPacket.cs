/*
 * Encrypts or decrypts a packet body in CFB mode with no integrity hash, either in one call or as
 * a stream. Decrypt or Encrypt must run first. Each sets the direction flag, the unit length n and
 * a cipher, and checks or builds an n+2 byte prefix whose last two bytes repeat the two before
 * them. Each then re-creates the cipher with an IV cut from the ciphertext at offset 2. The
 * streaming overrides Read, Flush and Finish then share that cipher and the base class _buffer and
 * _payloadRemaining, processing whole multiples of n except in the final step, while WriteTo and
 * Parse move the raw body held in _body_data.
 */
using System;

namespace App.ConnectionMetadata
{
    internal sealed class SymmetricEncryptedDataPacket : EncryptedPacketBase
    {
        /// <summary>
        /// Chunk size for each ReadPayload call in Read, and the limit the final branch of Read
        /// checks before it processes everything at once.
        /// </summary>
        private const int BUFFER_SIZE = 131072;

        /// <summary>
        /// Unit length n in bytes (algorithm bits divided by 8); used as the IV length and as the
        /// granularity every non-final cipher call is rounded down to.
        /// </summary>
        private int _num_bytes_for_evp;
        /// <summary>
        /// Picks DecryptBlock or EncryptBlock in Read, Flush and Finish; set by Decrypt or Encrypt.
        /// </summary>
        private bool _isDecrypting;
        /// <summary>
        /// Its running state carries across Read, Flush and Finish; it is replaced after the
        /// prefix, so later data runs against the IV taken from the ciphertext.
        /// </summary>
        private CfbBlockCipher _cipher;

        /// <summary>
        /// When decrypting, the ciphertext read past the prefix; when encrypting, the plain prefix.
        /// Flush discards whatever is still here.
        /// </summary>
        private ByteBuffer _pending_data = new ByteBuffer();
        /// <summary>
        /// Bytes read but not yet transformed; Read leaves any tail shorter than n here for the
        /// next call.
        /// </summary>
        private ByteBuffer _readed_data = new ByteBuffer();
        /// <summary>
        /// The whole body, either ciphertext built by Encrypt and EncryptBlock or the raw bytes
        /// read by Parse; WriteTo emits it.
        /// </summary>
        private ByteBuffer _body_data = new ByteBuffer();

        public SymmetricEncryptedDataPacket()
        {
            this.SetTag(9);
        }

        /// <summary>
        /// Returns 0; WriteTo and Parse handle no version byte for this packet.
        /// </summary>
        public override int GetVersion()
        {
            int ret = 0;
            return ret;
        }

        /// <summary>
        /// Checks the key against the prefix and prepares the cipher for the rest; the payload
        /// itself is decrypted later by DecryptInto or the streaming Read. Example with n = 16: 32
        /// ciphertext bytes are read, the first 18 are the prefix, and the other 14 ciphertext
        /// bytes are kept for later.
        /// </summary>
        public void Decrypt(byte[] npk, int kof, int ksymmetric_key_algorithm)
        {
            try
            {
                this._isDecrypting = true;
                this._num_bytes_for_evp = OpenPGPTools.NumBitsOfAlgorithm(ksymmetric_key_algorithm) / 8;
                // This first cipher uses an all-zero IV of n bytes and is used only to decrypt the
                // prefix.
                this._cipher = OpenPGPTools.CreateCipher(ksymmetric_key_algorithm,
                        npk, new byte[this._num_bytes_for_evp], true,
                        System.Security.Cryptography.CipherMode.CFB,
                        System.Security.Cryptography.PaddingMode.None);

                // rcount is the prefix length n+2, and two units are requested so the prefix is
                // covered.
                int rcount = this._num_bytes_for_evp + 2;
                int encbytes_count = this._num_bytes_for_evp * 2;

                byte[] encdata = new byte[encbytes_count];
                int nread;
                // Streamed input can arrive in pieces, so ReadPayload is called again until 2n
                // bytes are in, no fixed data is left, or a read returns 0 or less.
                if (this.GetIsDynamicData())
                {
                    nread = ReadPayload(encdata, encbytes_count);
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
                    // Shrinks the count to what was actually read, so a short stream is caught by
                    // the length check below.
                    encbytes_count = OpenPGPTools.MIN(encbytes_count, nread);
                }
                else
                {
                    // A parsed payload shorter than 2n is copied whole; the check below still
                    // needs at least n+2 bytes.
                    encbytes_count = OpenPGPTools.MIN(encbytes_count, this.GetLength());
                    OpenPGPTools.arraycopy(this.GetPayload(), 0, encdata, 0, encbytes_count);
                }

                if (encbytes_count < rcount)
                {
                    throw new PgpException(130, "Not enough data.");
                }

                ByteBuffer rdata = new ByteBuffer();
                // Decrypts every byte read, but only the first rcount plaintext bytes are
                // examined.
                byte[] pxout = this._cipher.DecryptBlock(encdata, 0,
                        encbytes_count, false);
                rdata.SetBytes(pxout);

                // Key check: plaintext bytes n-1 and n-2 must reappear at n+1 and n. With n = 16,
                // byte 15 is compared to 17 and byte 14 to 16, and a mismatch is reported as an
                // invalid key.
                if ((rdata.ReadAsByte(rcount - 3) != rdata.ReadAsByte(rcount - 1)) ||
                    (rdata.ReadAsByte(rcount - 4) != rdata.ReadAsByte(rcount - 2)))
                {
                    throw new PgpException(130, "The key is invalid.");
                }

                // Restarts the cipher with an IV cut from the ciphertext starting at offset 2, so
                // later data is decrypted against that IV rather than continuing the first pass.
                this._cipher = OpenPGPTools.CreateCipher(ksymmetric_key_algorithm,
                        npk, ByteArrayUtilities.RangeOfBytes(encdata, 2, this._num_bytes_for_evp), true,
                        System.Security.Cryptography.CipherMode.CFB,
                        System.Security.Cryptography.PaddingMode.None);

                // Keeps the ciphertext, not the plaintext, past the prefix, because the new cipher
                // must decrypt those bytes again.
                _pending_data.SetBytes(encdata, encbytes_count);

                _pending_data.RemoveFirstBytes(rcount);

                // In streaming mode these leftover ciphertext bytes are placed ahead of what Read
                // fetches next.
                if (this.GetIsDynamicData())
                {
                    _readed_data.SetBytes(_pending_data);
                    _pending_data.Reset();
                }
            }
            catch (Exception ex)
            {
                // Every failure above, including the two PgpExceptions thrown in this block, is
                // rewrapped with code 130 and kept as the inner exception.
                throw new PgpException(ex, 130, OpenPGPTools.GetStringOfError(130));
            }
        }

        /// <summary>
        /// One-shot decryption of a parsed body: after Decrypt, decrypts the payload from offset
        /// n+2 to its end with the final flag set and stores the plaintext in to_data.
        /// </summary>
        public void DecryptInto(byte[] npk, int kof, int ksymmetric_key_algorithm, ByteBuffer to_data)
        {
            try
            {
                this.Decrypt(npk, kof, ksymmetric_key_algorithm);
                to_data.SetBytes(
                    this._cipher.DecryptBlock(this.GetPayload(), this._num_bytes_for_evp + 2,
                        this.GetLength() - this._num_bytes_for_evp - 2, true));
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 130, OpenPGPTools.GetStringOfError(130));
            }
        }

        /// <summary>
        /// Builds the encrypted prefix into _body_data and leaves a cipher ready for the data that
        /// follows; EncryptBlock or the streaming overrides supply the rest.
        /// </summary>
        public void Encrypt(byte[] npk, int kof, int ksymmetric_key_algorithm)
        {
            try
            {
                this._isDecrypting = false;
                this._num_bytes_for_evp = OpenPGPTools.NumBitsOfAlgorithm(ksymmetric_key_algorithm) / 8;

                ByteBuffer prefix = new ByteBuffer();
                // n+2 random bytes; with n = 16 that is 18 bytes at indexes 0 to 17.
                OpenPGPTools.AddRandomBytes(prefix, this._num_bytes_for_evp + 2);

                // These two writes copy byte 15 to 17 and byte 14 to 16 (for n = 16), so the check
                // in Decrypt passes.
                prefix.WriteByteAs(prefix.GetLength() - 1, prefix.ReadAsByte(prefix.GetLength() - 3));
                prefix.WriteByteAs(prefix.GetLength() - 2, prefix.ReadAsByte(prefix.GetLength() - 4));

                _pending_data.SetBytes(prefix);

                this._cipher = OpenPGPTools.CreateCipher(ksymmetric_key_algorithm,
                        npk, new byte[this._num_bytes_for_evp], false,
                        System.Security.Cryptography.CipherMode.CFB,
                        System.Security.Cryptography.PaddingMode.None);

                // The prefix is encrypted with a zero IV and the final flag, and this ciphertext
                // starts the body.
                this._body_data.SetBytes(
                    this._cipher.EncryptBlock(this._pending_data.GetBytes(),
                            0, this._pending_data.GetLength(), true));

                // Same IV choice as in Decrypt, ciphertext from offset 2 of the body, so both
                // sides restart the cipher at the same point.
                this._cipher = OpenPGPTools.CreateCipher(ksymmetric_key_algorithm,
                        npk, ByteArrayUtilities.RangeOfBytes(_body_data.GetBytes(), 2, this._num_bytes_for_evp), false,
                        System.Security.Cryptography.CipherMode.CFB,
                        System.Security.Cryptography.PaddingMode.None);
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 130, OpenPGPTools.GetStringOfError(130));
            }
        }

        /// <summary>
        /// Calls Encrypt, which replaces any earlier _body_data, then appends data[0..length)
        /// encrypted with the final flag.
        /// </summary>
        public void EncryptBlock(byte[] npk, int kof, int ksymmetric_key_algorithm, byte[] data, int length)
        {
            try
            {
                this.Encrypt(npk, kof, ksymmetric_key_algorithm);

                this._body_data.AddBytes(this._cipher.EncryptBlock(data, 0, length, true));
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 130, OpenPGPTools.GetStringOfError(130));
            }
        }

        /// <summary>
        /// Resets the base counters, pulls up to BUFFER_SIZE payload bytes into _readed_data, and
        /// transforms as much as allowed into _buffer from index 0.
        /// </summary>
        protected internal override void Read()
        {
            this._buffer_length = 0;
            this._payloadRemaining = 0;

            byte[] cap_bytes = new byte[BUFFER_SIZE];
            // The step counts as final if no fixed data was left before the read, or if nothing
            // remains after it.
            bool add_final = !this.GetHasFixedDataLeft();
            int count_read = ReadPayload(cap_bytes, BUFFER_SIZE);

            if (!add_final && this.GetRemainingLength() == 0)
            {
                add_final = true;
            }

            if (count_read > 0)
            {
                this._readed_data.AddBytes(cap_bytes, count_read);
            }

            if (this._readed_data.GetLength() > 0)
            {
                try
                {
                    // Whole units only: with n = 16 and 40 buffered bytes, nbu = 32 and 8 bytes
                    // wait for the next call.
                    int nbu = (this._readed_data.GetLength() / this._num_bytes_for_evp) * this._num_bytes_for_evp;
                    ByteBuffer pxout = new ByteBuffer();

                    // Final step: all buffered bytes, a partial unit included, are processed with
                    // the final flag, provided they fit under BUFFER_SIZE.
                    if (add_final && nbu + this._payloadRemaining < BUFFER_SIZE)
                    {
                        if (this._isDecrypting)
                        {
                            pxout.SetBytes(this._cipher.DecryptBlock(this._readed_data.GetBytes(), 0, this._readed_data.GetLength(), true));
                        }
                        else
                        {
                            pxout.SetBytes(this._cipher.EncryptBlock(this._readed_data.GetBytes(), 0, this._readed_data.GetLength(), true));
                        }

                        this._readed_data.Reset();

                        OpenPGPTools.arraycopy(pxout.GetBytes(), 0, this._buffer, this._payloadRemaining, pxout.GetLength());
                        this._payloadRemaining += pxout.GetLength();
                    }
                    else
                    {
                        // Not final, or too large: only nbu bytes are processed, and the remainder
                        // stays in _readed_data.
                        if (this._isDecrypting)
                        {
                            pxout.SetBytes(this._cipher.DecryptBlock(this._readed_data.GetBytes(), 0, nbu, false));
                        }
                        else
                        {
                            pxout.SetBytes(this._cipher.EncryptBlock(this._readed_data.GetBytes(), 0, nbu, false));
                        }

                        this._readed_data.RemoveFirstBytes(nbu);

                        OpenPGPTools.arraycopy(pxout.GetBytes(), 0, this._buffer, this._payloadRemaining, pxout.GetLength());
                        this._payloadRemaining += nbu;
                    }
                }
                catch (Exception ex)
                {
                    throw new PgpException(ex, 130, OpenPGPTools.GetStringOfError(130));
                }
            }
        }

        /// <summary>
        /// Processes the largest whole-unit part of _buffer, writes it, and moves the remainder to
        /// the front. Example: _payloadRemaining = 50 and n = 16 give nza = 48, so 48 bytes are
        /// written and 2 bytes move to index 0.
        /// </summary>
        protected internal override void Flush()
        {
            // Drops the prefix or leftover ciphertext kept by Encrypt or Decrypt.
            if (this._pending_data.GetLength() > 0)
            {
                this._pending_data.Reset();
            }

            int nza = this._payloadRemaining / this._num_bytes_for_evp * this._num_bytes_for_evp;

            if (nza > 0)
            {
                byte[] pxout;
                try
                {
                    if (this._isDecrypting)
                    {
                        pxout = this._cipher.DecryptBlock(this._buffer, 0, nza, false);
                    }
                    else
                    {
                        pxout = this._cipher.EncryptBlock(this._buffer, 0, nza, false);
                    }
                }
                catch (Exception ex)
                {
                    throw new PgpException(ex, 123, OpenPGPTools.GetStringOfError(123));
                }

                this.WriteData(pxout, nza);
            }

            this._payloadRemaining -= nza;
            OpenPGPTools.arraycopy(this._buffer, nza, this._buffer, 0, this._payloadRemaining);
        }

        /// <summary>
        /// Sends what Flush left (fewer than n bytes if Flush ran last) through the cipher with the
        /// final flag and writes it; with nothing left, an empty input is still passed to the
        /// cipher.
        /// </summary>
        protected internal override void Finish()
        {
            ByteBuffer result = new ByteBuffer();
            try
            {
                ByteBuffer rest = new ByteBuffer();
                if (this._payloadRemaining > 0)
                {
                    rest.AddBytes(this._buffer, this._payloadRemaining);
                }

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
        /// An empty body is accepted only for streamed packets; otherwise error 113 is thrown.
        /// </summary>
        protected internal override void WriteTo(ByteBuffer dbuf)
        {
            if (!this.IsStreamed() && this._body_data.GetLength() <= 0)
            {
                throw new PgpException(113, OpenPGPTools.GetStringOfError(113));
            }

            dbuf.AddBytes(this._body_data.GetBytes(), this._body_data.GetLength());
        }

        /// <summary>
        /// Clears any earlier body before ReadBody fills it, with -1 as its length argument.
        /// </summary>
        protected internal override void Parse()
        {
            this._body_data.Reset();
            this.ReadBody(this._body_data, -1);
        }

        /// <summary>
        /// base.ToString() is called for what it adds to dump, and its return value is ignored.
        /// Dynamic or streamed packets show a placeholder instead of a hex dump, and only dynamic
        /// ones add the remaining length.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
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
                OpenPGPTools.AppendHex(this.GetPayload(), this.GetLength(), dump);
            }

            string ret = dump.GetString();
            return ret;
        }
    }
}
