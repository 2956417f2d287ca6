/*
 * Decodes a MIME body and delivers inflated content to a host. DecodeChunk unwraps PEM framing and
 * base64 when they are present, then passes the bytes, together with any unparsed leftover, to a
 * content decoder that holds a reference to this sink. WriteChunk collects bytes in a 64 KB buffer
 * and inflates them when it fills. Finish flushes the remaining input, ends with a host call
 * flagged as last, and only then checks the decoder's state.
 */
using DataProvider;
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider
{
    internal sealed class MimeDecodingSink: OutputSink
    {
        private ISecureMimeHost host = null;
        private ContentInfoDecoder decoder = null;
        private byte[] remainder = new byte[0];
        private int pendingLength = 0;
        /// <summary>
        /// Bytes waiting to be inflated; they are flushed when adding a chunk would reach the
        /// buffer's 65536-byte size.
        /// </summary>
        private byte[] pending = new byte[65536];
        private Inflater inflater = new Inflater();
        private Base64Decoder base64 = null;
        private PemBlockReader pemReader = new PemBlockReader();
        private bool useAlternateOutput = false;

        internal MimeDecodingSink(ISecureMimeHost host, String headers, bool useAlternateOutput)
        {
            this.host = host;
            this.useAlternateOutput = useAlternateOutput;
            decoder = new ContentInfoDecoder(this);
            // The headers are lowercased so the base64 check ignores case, but only this exact
            // spacing is recognized.
            headers = headers.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (headers.Contains("content-transfer-encoding: base64"))
            {
                base64 = new Base64Decoder();
            }
        }

        public int DecodeChunk(byte[] data, int offset, int count)
        {
            try
            {
                // When the PEM reader takes the input, its output replaces that input; an empty
                // output means nothing is ready yet, and 0 is returned.
                if (pemReader.Feed(data, offset, count))
                {
                    data = pemReader.GetOutput();
                    offset = pemReader.GetOffset();
                    count = pemReader.GetLength();
                    if (count == 0)
                    {
                        return 0;
                    }
                    // A completed PEM block holds base64 text, so a decoder is added if the
                    // headers did not already ask for one.
                    if (base64 == null && pemReader.IsComplete())
                    {
                        base64 = new Base64Decoder();
                    }
                }
                if (base64 != null)
                {
                    data = base64.Decode(data, offset, count);
                    offset = 0;
                    count = data.Length;
                }
                // Bytes the content decoder left unconsumed last time go in front of the new ones,
                // e.g. 7 left plus 100 new gives a 107-byte array.
                byte[] combined = new byte[remainder.Length + count];
                IoUtil.CopyRange(remainder, 0, combined, 0, remainder.Length);
                IoUtil.CopyRange(data, offset, combined, remainder.Length, count);
                int consumed = decoder.Gu(combined, 0);
                remainder = new byte[combined.Length - consumed];
                IoUtil.CopyRange(combined, consumed, remainder, 0, combined.Length - consumed);
                // The returned count is the number of bytes consumed from the combined array,
                // which can include the earlier leftover.
                int result = consumed;
                return result;
            }
            catch (System.Exception ex)
            {
                // Error 447 keeps its code as missing data; any other failure is reported as
                // 10501.
                if (ex is CryptoException && ((CryptoException) ex).U() == 447)
                {
                    throw new SmimeVerifyException(ex, 447, "Missing data.");
                }
                throw new SmimeVerifyException(ex, 10501, "Decompression failed.");
            }
        }

        public void WriteChunk(byte[] data, int offset, int count)
        {
            // Example: 60000 bytes pending plus 6000 new gives 66000, which is at least 65536, so
            // both are joined, inflated at once, and the buffer is emptied.
            if (pendingLength + count >= pending.Length)
            {
                byte[] combined = new byte[pendingLength + count];
                IoUtil.CopyRange(pending, 0, combined, 0, pendingLength);
                IoUtil.CopyRange(data, offset, combined, pendingLength, count);
                Inflate(combined, 0, combined.Length, false);
                pendingLength = 0;
            }
            else
            {
                IoUtil.CopyRange(data, offset, pending, pendingLength, count);
                pendingLength += count;
            }
        }

        private void Inflate(byte[] data, int offset, int count, bool last)
        {
            inflater.E(data, offset, count);
            int inflated = 0;
            byte[] output = new byte[65536];
            byte[] held = null;
            int heldLength = 0;
            // One output block is held back each round, so the last one produced can carry the
            // last flag when this is the final call.
            while ((inflated = inflater.F(output, 0, output.Length)) > 0)
            {
                if (held != null)
                {
                    Emit(held, heldLength, false);
                }
                held = output;
                heldLength = inflated;
                output = new byte[65536];
            }
            if (held != null || last)
            {
                // With last set and no output, the empty array is sent with length 0, so the host
                // still gets its final call.
                Emit(held ?? output, heldLength, last);
            }
        }

        private void Emit(byte[] output, int length, bool last)
        {
            // The constructor flag picks which of two host methods receives the data.
            if (useAlternateOutput)
            {
                host.wM(output, 0, length, last);
            }
            else
            {
                host.wt(output, 0, length, last);
            }
        }

        public void Finish()
        {
            // PEM bytes still held by the reader are decoded first, since they may hold the end of
            // the content.
            byte[] rest = pemReader.TakeOutput();
            if (rest != null)
            {
                DecodeChunk(rest, 0, rest.Length);
            }
            if (pendingLength > 0)
            {
                Inflate(pending, 0, pendingLength, true);
            }
            else
            {
                // With nothing pending, an empty final chunk still signals the end to the host.
                Emit(new byte[0], 0, true);
            }
            // This check comes after the final host call, so the host has already received all
            // output when 447 is raised.
            if (!decoder.fsk)
            {
                throw new SmimeVerifyException(447, "No more data.");
            }
            inflater.d();
        }
    }
}
