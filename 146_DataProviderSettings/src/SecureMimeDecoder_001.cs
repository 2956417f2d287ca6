/*
 * Decodes secured MIME data in stages. The stages are decryption, decompression either before or
 * after signature verification, verification, and finally transfer decoding and output. Each
 * Process method takes a chunk, first buffers and parses that stage's MIME headers, and checks the
 * headers to decide whether to start a decompressor or verifier. When a stage object is active it
 * gets the chunk instead of the next method. The shared state is the headers string, a set of
 * "headers parsed" flags, and the decompressAfterVerify switch, which places decompression before
 * or after verification. Before reading on, it helps to know that headers is reset to empty each
 * time a stage takes ownership of it.
 */
using System;
using System.IO;

namespace DataProviderSettings
{
    internal sealed partial class SecureMimeDecoder : CounterBase, IMimeStageSink
    {
        /// <summary>
        /// First stage. When a chunk arrives after decryption, it finishes reading the decrypted
        /// headers, then either starts decompression or passes the chunk on toward verification.
        /// </summary>
        public void ProcessEncryptedChunk(byte[] array, int n, int n2, bool flag)
        {
            if (this.decryptor != null)
            {
                this.LogData(".decrypt", array, n, n2);
            }
            if (this.isEncrypted && !this.decryptedHeadersParsed)
            {
                // ReadHeaders returns an empty array while it is still buffering, and it returns
                // the body bytes after the headers once they are complete. The offset and length
                // are reset to match whichever array it returns.
                array = this.ReadHeaders(array, n, n2, flag);
                n = 0;
                n2 = array.Length;
                // The headers are not complete yet, so nothing moves on. The bytes are kept in the
                // header buffer until a later chunk completes them.
                if (!this.decryptedHeadersParsed)
                {
                    return;
                }
                if (!TlsUtilities.IsNullOrEmpty(this.headers))
                {
                    SecureMimeDecoder.Log(this.logger, 2, "FoundDecryptedHeaders: \r\n-----\r\n" + this.headers + "\r\n-----");
                }
            }
            // Decompression before verification starts only if no stage object exists yet. It also
            // needs either empty headers with assumeCompressed set, or headers naming both
            // application/pkcs7-mime and compressed-data, matched without regard to case.
            if (this.decompressor == null && this.verifier == null && ((this.headers.Length == 0 && this.assumeCompressed) || (this.headers.ToLower().IndexOf("application/pkcs7-mime") != -1 && this.headers.ToLower().IndexOf("compressed-data") != -1)))
            {
                this.compressedHeaders = this.headers;
                this.isCompressed = true;
                this.decompressAfterVerify = false;
                this.decompressor = new DecompressionStage(this, this.headers, this.decompressAfterVerify);
                // The headers now belong to the decompressor, and are also saved in
                // compressedHeaders. Clearing them lets the next stage read and test its own
                // headers.
                this.headers = "";
                this.InitializeDigest();
                SecureMimeDecoder.Log(this.logger, 1, "Beginning decompression");
            }
            if (!this.decompressAfterVerify && this.decompressor != null)
            {
                this.decompressor.Write(array, n, n2);
            }
            else
            {
                this.ProcessCompressedChunk(array, n, n2, flag);
            }
        }

        /// <summary>
        /// Second stage. It reads the headers that follow decompression, then decides whether the
        /// content is signed and hands it to a verifier.
        /// </summary>
        public void ProcessCompressedChunk(byte[] array, int n, int n2, bool flag)
        {
            if (!this.decompressAfterVerify && this.decompressor != null)
            {
                this.LogData(".decompress", array, n, n2);
            }
            // Headers are read here only when decompression ran before verification. When it runs
            // after verification, ProcessMimeChunk reads those headers instead.
            if (this.isCompressed && !this.decompressAfterVerify && !this.decompressedHeadersParsed)
            {
                array = this.ReadHeaders(array, n, n2, flag);
                n = 0;
                n2 = array.Length;
                if (!this.decompressedHeadersParsed)
                {
                    return;
                }
                if (!TlsUtilities.IsNullOrEmpty(this.headers))
                {
                    SecureMimeDecoder.Log(this.logger, 1, "FoundDecompressedHeaders: \r\n-----\r\n" + this.headers + "\r\n-----");
                }
            }
            if (this.verifier == null)
            {
                // Verification starts if the content is already known to be signed, or if
                // verifySignatures is set and the headers mention multipart/signed or signed-data.
                if (this.isSigned || (this.verifySignatures && (this.headers.ToLower().IndexOf("multipart/signed") != -1 || this.headers.ToLower().IndexOf("signed-data") != -1)))
                {
                    SecureMimeDecoder.Log(this.logger, 1, "Beginning verification");
                    this.signedHeaders = this.headers;
                    this.isSigned = true;
                    // The verifier gets this decoder as its sink, and it must be configured before
                    // any data is written to it, so the settings are applied straight after it is
                    // built.
                    this.verifier = new SignatureVerifier(this.context, this, this.certificateStore, this.headers, this.verifyOptions);
                    this.verifier.SetCertificateChain(this.certificateChain);
                    this.verifier.SetCheckCertificates(this.checkCertificates);
                    this.verifier.SetSignerCertificate(this.signerCertificate);
                    this.verifier.SetLogger(this.logger);
                    this.verifier.SetDetachedSignature(this.detachedSignature);
                    this.verifier.SetStrictVerification(this.strictVerification);
                    this.headers = "";
                }
                else if (this.requireSignature)
                {
                    throw new TlsException(773, "A signature was expected and not provided.");
                }
            }
            if (this.verifier != null)
            {
                this.verifier.Write(array, n, n2);
                return;
            }
            this.ProcessSignedChunk(array, n, n2, flag);
        }

        /// <summary>
        /// Third stage. It reads the headers that come after verification and checks whether the
        /// verified content is itself compressed, which starts decompression after verification.
        /// </summary>
        public void ProcessSignedChunk(byte[] array, int n, int n2, bool flag)
        {
            if (this.verifier != null)
            {
                this.LogData(".verify", array, n, n2);
            }
            if (this.isSigned && !this.verifiedHeadersParsed)
            {
                array = this.ReadHeaders(array, n, n2, flag);
                n = 0;
                n2 = array.Length;
                if (!this.verifiedHeadersParsed)
                {
                    return;
                }
                if (!TlsUtilities.IsNullOrEmpty(this.headers))
                {
                    SecureMimeDecoder.Log(this.logger, 2, "FoundVerifiedHeaders: \r\n-----\r\n" + this.headers + "\r\n-----");
                }
            }
            // This path needs an active verifier and no decompressor so far, so it can trigger
            // only when nothing was decompressed before verification.
            if (this.decompressor == null && this.verifier != null && (this.headers.ToLower().IndexOf("application/pkcs7-mime") != -1 && this.headers.ToLower().IndexOf("compressed-data") != -1))
            {
                this.compressedHeaders = this.headers;
                this.isCompressed = true;
                // Setting decompressAfterVerify to true sends decompressed data through
                // ProcessMimeChunk's header path, not ProcessCompressedChunk's.
                this.decompressAfterVerify = true;
                this.decompressor = new DecompressionStage(this, this.headers, this.decompressAfterVerify);
                this.headers = "";
                this.InitializeDigest();
                SecureMimeDecoder.Log(this.logger, 1, "Beginning decompression");
            }
            if (this.decompressAfterVerify && this.decompressor != null)
            {
                this.decompressor.Write(array, n, n2);
                return;
            }
            this.ProcessMimeChunk(array, n, n2, flag);
        }

        /// <summary>
        /// Final stage. It reads any headers that follow a late decompression, updates the digest
        /// for unsigned content, undoes base64 or quoted-printable transfer encoding, and writes
        /// the bytes to the output writer.
        /// </summary>
        public void ProcessMimeChunk(byte[] array, int n, int n2, bool flag)
        {
            if (this.decompressAfterVerify && this.decompressor != null)
            {
                this.LogData(".decompress", array, n, n2);
            }
            if (this.decompressAfterVerify && !this.decompressedHeadersParsed)
            {
                array = this.ReadHeaders(array, n, n2, flag);
                n = 0;
                n2 = array.Length;
                if (!this.decompressedHeadersParsed)
                {
                    return;
                }
            }
            // The digest is updated only for unsigned content with a chosen algorithm. The headers
            // and a blank line are hashed once, before the first body bytes.
            if (!this.isSigned && this.digestAlgorithm != 0)
            {
                if (!this.digestHeadersWritten)
                {
                    this.UpdateDigest(TlsUtilities.GetBytes(this.headers + "\r\n\r\n"));
                    this.digestHeadersWritten = true;
                }
                // The chunk is copied to its exact range, so the digest covers only bytes n
                // through n+n2.
                array = TlsUtilities.CopyRange(array, n, n2);
                n = 0;
                n2 = array.Length;
                this.UpdateDigest(array, n, n2);
            }
            // The transfer encoding is checked once, on the first chunk that gets this far. The
            // flag is then cleared, so a decoder chosen here applies to all later chunks. While
            // resetOutput is pending, no decoder is set up.
            if (this.checkBase64)
            {
                if (this.headers.ToLower().Contains("content-transfer-encoding: base64") && !this.resetOutput)
                {
                    this.base64Decoder = new Base64StreamDecoder();
                    SecureMimeDecoder.Log(this.logger, 2, "The encapsulated message is Base64 encoded");
                }
                this.checkBase64 = false;
            }
            // Base64 decoding runs before the quoted-printable check, so a chunk is never decoded
            // both ways in one pass unless both decoders exist.
            if (this.base64Decoder != null)
            {
                array = this.base64Decoder.Decode(array, n, n2);
                n = 0;
                n2 = array.Length;
            }
            if (this.checkQuotedPrintable)
            {
                if (this.headers.ToLower().Contains("content-transfer-encoding: quoted-printable") && !this.resetOutput)
                {
                    this.quotedPrintableDecoder = new QuotedPrintableDecoder();
                    SecureMimeDecoder.Log(this.logger, 2, "The encapsulated message is quoted-printable encoded");
                }
                this.checkQuotedPrintable = false;
            }
            if (this.quotedPrintableDecoder != null)
            {
                array = this.quotedPrintableDecoder.Decode(array, n, n2);
                n = 0;
                n2 = array.Length;
            }
            // The output writer is rebuilt once, on the first chunk, from the final headers. It
            // wraps the previous output, and gets a ".dat" dump stream only when a logger is
            // present.
            if (this.resetOutput)
            {
                this.resetOutput = false;
                OutputStreamBase dumpFile = (this.logger != null) ? new DumpFileStream(null, this.logger, ".dat") : null;
                this.output = new MimeOutputWriter(this.envelopeHeaders, this.headers, this.includeHeaders, dumpFile, this.output, this.context, this.outputPath, this.overwrite);
            }
            try
            {
                this.output.Write(array, n, n2);
            }
            catch (IOException ex)
            {
                // Write failures are reported as error 304, with a description of the IOException.
                throw new TlsException(304, "Error writing data (" + TlsException.Describe(ex, true) + ").");
            }
        }

        /// <summary>
        /// Sets the header text directly, so the next stage test sees it as if it had been parsed
        /// from the data.
        /// </summary>
        public void SetContentType(string text)
        {
            this.headers = text;
        }

        /// <summary>
        /// Maps digestAlgorithm codes to digest names: 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5
        /// sha-384, 6 sha-512. For code 2, nothing is created while FIPS mode is on. Any failure
        /// while creating a digest is raised as error 220.
        /// </summary>
        private void InitializeDigest()
        {
            try
            {
                if (this.digestAlgorithm == 2 && !ITlsErrorHandler.FipsMode)
                {
                    this.digest = new MessageDigest("md5");
                }
                if (this.digestAlgorithm == 1)
                {
                    this.digest = new MessageDigest("sha1");
                }
                if (this.digestAlgorithm == 4)
                {
                    this.digest = new MessageDigest("sha-256");
                }
                if (this.digestAlgorithm == 5)
                {
                    this.digest = new MessageDigest("sha-384");
                }
                if (this.digestAlgorithm == 6)
                {
                    this.digest = new MessageDigest("sha-512");
                }
                if (this.digestAlgorithm == 3)
                {
                    this.digest = new MessageDigest("sha-224");
                }
                // Initialize runs only when one of the codes above produced a digest.
                if (this.digest != null)
                {
                    this.digest.Initialize();
                }
            }
            catch (Exception ex)
            {
                throw new TlsException(220, "Unknown crypto error: " + TlsException.Describe(ex));
            }
        }

        private void UpdateDigest(byte[] array)
        {
            if (this.digest != null)
            {
                this.digest.Update(array);
            }
        }

        private void UpdateDigest(byte[] array, int n, int n2)
        {
            if (this.digest != null)
            {
                this.digest.Update(array, n, n2);
            }
        }

        /// <summary>
        /// Pure 7-bit input is decoded as Latin-1. Input with high bytes is taken as UTF-8 only if
        /// decoding and re-encoding gives back the same bytes, and otherwise it falls back to
        /// Latin-1.
        /// </summary>
        private string DecodeHeaders(byte[] array)
        {
            bool flag = true;
            int num = 0;
            while (num < array.Length)
            {
                if ((array[num] & 128) != 0)
                {
                    flag = false;
                    break;
                }
                num++;
            }
            if (!flag)
            {
                string utf8 = TlsUtilities.DecodeUtf8(array);
                byte[] bytes = TlsUtilities.EncodeUtf8(utf8);
                if (TlsUtilities.BytesEqual(array, bytes))
                {
                    return utf8;
                }
            }
            return TlsUtilities.DecodeLatin1(array);
        }

        /// <summary>
        /// Collects chunks until the header terminator appears. If the bytes before it look like
        /// header text, they become headers and the bytes after the terminator are returned.
        /// Otherwise the whole buffer is returned as body. In both cases the buffer is released and
        /// the current stage is marked as parsed.
        /// </summary>
        private byte[] ReadHeaders(byte[] array, int n, int n2, bool flag)
        {
            if (this.headerBuffer == null)
            {
                this.headerBuffer = new SignatureAlgorithmList();
            }
            this.headerBuffer.Append(array, n, n2);
            int num = this.headerBuffer.IndexOf(ITlsErrorHandler.HeaderTerminator);
            byte[] result = new byte[0];
            // A terminator at index 0 means there are no header lines, so that case is handled by
            // the fallback test below, not as found headers.
            if (num > 0)
            {
                if (SecureMimeDecoder.IsPrintableText(this.headerBuffer.GetRange(0, num), true))
                {
                    this.headers = this.DecodeHeaders(this.headerBuffer.GetRange(0, num));
                    // The body starts 4 bytes past the start of the terminator. For example, a
                    // terminator at index 100 gives body bytes from index 104.
                    result = this.headerBuffer.GetFrom(num + 4);
                }
                else
                {
                    result = this.headerBuffer.ToArray();
                }
                this.headerBuffer = null;
                this.MarkHeadersParsed();
            }
            else if (flag || (this.headerBuffer.GetLength() > 4096 && !SecureMimeDecoder.IsPrintableText(this.headerBuffer.ToArray(), false)))
            {
                result = this.headerBuffer.ToArray();
                this.headerBuffer = null;
                this.MarkHeadersParsed();
            }
            return result;
        }

        /// <summary>
        /// Marks the first stage still waiting for headers, in pipeline order: decrypted, then
        /// decompressed before verification, then verified. Any other case sets the decompressed
        /// flag, which covers decompression after verification.
        /// </summary>
        private void MarkHeadersParsed()
        {
            if (this.isEncrypted && !this.decryptedHeadersParsed)
            {
                this.decryptedHeadersParsed = true;
                return;
            }
            if (this.isCompressed && !this.decompressAfterVerify && !this.decompressedHeadersParsed)
            {
                this.decompressedHeadersParsed = true;
                return;
            }
            if (this.isSigned && !this.verifiedHeadersParsed)
            {
                this.verifiedHeadersParsed = true;
                return;
            }
            this.decompressedHeadersParsed = true;
        }

        /// <summary>
        /// Decides whether bytes look like a MIME header block. When flag is false, only the part
        /// before the header separator is checked, and it fails if there is no separator. The text
        /// must decode cleanly, parse with no error into at least one field, and use only printable
        /// characters, CR, LF or tab in every field name.
        /// </summary>
        public static bool IsPrintableText(byte[] array, bool flag)
        {
            if (!flag)
            {
                int num = SignatureAlgorithmList.IndexOf(array, ITlsErrorHandler.HeaderSeparator);
                if (num < 0)
                {
                    return false;
                }
                array = TlsUtilities.CopyRange(array, 0, num);
            }
            bool flag2 = true;
            string text = "";
            int num2 = 0;
            while (num2 < array.Length)
            {
                if ((array[num2] & 128) != 0)
                {
                    flag2 = false;
                    break;
                }
                num2++;
            }
            // Unlike DecodeHeaders, a failed UTF-8 round trip here means the bytes are not header
            // text.
            if (!flag2)
            {
                string decoded = TlsUtilities.DecodeUtf8(array);
                byte[] bytes = TlsUtilities.EncodeUtf8(decoded);
                if (TlsUtilities.BytesEqual(array, bytes))
                {
                    text = decoded;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                text = TlsUtilities.DecodeLatin1(array);
            }
            ObjectList fields = new ObjectList();
            string[] errors = new string[1];
            HeaderParser.Parse(fields, text, errors);
            if (errors[0] != null || fields.GetCount() == 0)
            {
                return false;
            }
            num2 = 0;
            while (num2 < fields.GetCount())
            {
                string name = ((NamedValue)fields.GetItem(num2)).GetName();
                for (int i = 0; i < name.Length; i++)
                {
                    char c = name[i];
                    // Allowed characters are space through '~', anything above U+00FF, CR, LF and
                    // tab. This excludes control characters and the range U+007F to U+00FF.
                    if (!((c >= ' ' && (c <= '~' || c > 'ÿ')) || c == '\r' || c == '\n' || c == '\t'))
                    {
                        return false;
                    }
                }
                num2++;
            }
            return true;
        }

        /// <summary>
        /// A message is emitted only if a logger exists, is enabled, and has a log level of at
        /// least n. Level 1 messages therefore appear at a lower setting than level 2 ones.
        /// </summary>
        private static void Log(IMimeLogger logger, int n, string s)
        {
            if (logger == null || logger.GetLogLevel() < n || !logger.IsEnabled())
            {
                return;
            }
            logger.Log(n, s, "INFO");
        }

        private void LogData(string text, byte[] array, int n, int n2)
        {
            if (this.logger == null || !this.logger.IsEnabled())
            {
                return;
            }
            this.logger.LogData(text, array, n, n2);
        }

        /// <summary>
        /// The scan stops at whichever comes first, index 5000 or n2. It accepts bytes 43 through
        /// 122 plus space, CR, LF and tab, and any other byte makes it return false.
        /// </summary>
        public static bool IsAsciiText(byte[] array, int n, int n2)
        {
            int num = 5000;
            if (n2 < 5000)
            {
                num = n2;
            }
            for (int i = n; i < num; i++)
            {
                if ((array[i] < 43 && array[i] != 32 && array[i] != 13 && array[i] != 10 && array[i] != 9) || array[i] > 122)
                {
                    return false;
                }
            }
            return true;
        }

        static SecureMimeDecoder()
        {
            SecureMimeDecoder.HeaderColon = new byte[] { 58 };
        }
    }
}
