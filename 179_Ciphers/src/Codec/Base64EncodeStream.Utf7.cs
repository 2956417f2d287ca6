/*
 * Converts between text and a UTF-7 style form, in which runs of characters that cannot appear
 * directly are written as base64 of their 16-bit code units, opened by a shift character and
 * closed by '-'. Decode and Encode each work either on a given string and return the result, or,
 * when the argument is null, read InputStream and write to OutputStream, leaving the returned
 * result empty. Both choose the shift character and alphabet from options.HasError: '+' and '/'
 * normally, '&' and ',' when it is set. Encode gathers pending code units and flushes them through
 * EncodeChunk, which wraps EncodeStream, while Decode collects each base64 run and passes it to
 * DecodeStream.
 */
namespace Codec
{
    internal sealed partial class Base64EncodeStream : ConfigSettings
    {

        internal string Decode(string b)
        {
            // shift[0] opens a base64 run and shift[1] closes it; when HasError is set, the opener
            // becomes '&'.
            byte[] shift = new byte[2];
            shift[0] = 43;
            shift[1] = 45;
            if (this.options.HasError)
            {
                shift[0] = 38;
            }
            MelmeTro.core.j2cs.ByteBuffer result = new MelmeTro.core.j2cs.ByteBuffer();
            // encoded holds the base64 characters of the current run, and decoded is one buffer
            // reused for every run, truncated before each decode.
            ByteAccumulator encoded = new ByteAccumulator();
            bool inBase64 = false;
            ResettableStream decoded = new ResettableStream();
            MelmeTro.core.j2cs.CoreStream source = InputStream;
            bool toStream = true;
            if (b != null)
            {
                toStream = false;
                source = new MemoryByteStream(DataConverter.ႷႰ(b));
            }
            while (true)
            {
                if (toStream)
                {
                    this.ReportProgress();
                }
                // At end of input inside a run, the loop does not stop yet: -1 masks to 127, which
                // is not base64, so the run-ending branch still flushes the last run.
                int value = source.Read();
                if (value < 0 && !inBase64)
                {
                    break;
                }
                // Only the low 7 bits of each input byte are kept.
                byte current = (byte)(value & 127);
                if (!inBase64 && current == shift[0])
                {
                    inBase64 = true;
                    encoded.Reset();
                    continue;
                }
                // A run ends at '-', or at any byte outside the base64 alphabet or the end of input.
                if (inBase64 && (current == shift[1] || !IsBase64Char(current)))
                {
                    inBase64 = false;
                    // An empty run ended by '-' stands for the shift character itself, so "+-"
                    // decodes to "+".
                    if (encoded.GetLength() == 0 && current == shift[1])
                    {
                        if (toStream)
                        {
                            OutputStream.Write((int)shift[0]);
                        }
                        else
                        {
                            result.Append((char)(shift[0] & 255));
                        }
                        continue;
                    }
                    // The run is padded with '=' to a multiple of four for DecodeStream; for
                    // example, "AGE" becomes "AGE=", which decodes to the bytes 00 61 and so to
                    // 'a'.
                    while (encoded.GetLength() % 4 != 0)
                    {
                        encoded.AppendInt(61);
                    }
                    MelmeTro.core.j2cs.CoreStream encodedStream = new MemoryByteStream(encoded.ToArray());
                    decoded.Truncate();
                    DecodeStream(encodedStream, decoded, false);
                    byte[] bytes = decoded.ToByteArray();
                    MelmeTro.core.j2cs.ByteBuffer chars = new MelmeTro.core.j2cs.ByteBuffer();
                    // The decoded bytes are paired big-endian, two per step, into 16-bit
                    // characters.
                    for (int index = 0; index < bytes.Length; index += 2)
                    {
                        chars.Append((char)((bytes[index] & 255) << 8 | bytes[index + 1] & 255));
                    }
                    if (toStream)
                    {
                        OutputStream.Write(DataConverter.ႷႰ(chars.ToString()));
                    }
                    else
                    {
                        result.Append(chars.ToString());
                    }
                    // Once the final run is flushed at end of input, decoding stops.
                    if (value < 0)
                    {
                        break;
                    }
                    // The '-' is dropped; any other byte that ended the run is copied as plain.
                    if (current == shift[1])
                    {
                        continue;
                    }
                }
                if (inBase64)
                {
                    // In the HasError alphabet ',' stands where '/' does, so it is mapped back
                    // before it is stored for decoding.
                    if (this.options.HasError && current == 44)
                    {
                        current = 47;
                    }
                    encoded.AppendInt(current);
                }
                else if (toStream)
                {
                    OutputStream.Write((int)current);
                }
                else
                {
                    result.Append((char)(current & 255));
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// This check decides where a run ends; ',' counts only when HasError is set, and '=' is
        /// never accepted.
        /// </summary>
        private bool IsBase64Char(byte c)
        {
            return (c >= 65 && c <= 90) || (c >= 97 && c <= 122) || (c >= 48 && c <= 57)
                || c == 43 || c == 47 || (c == 44 && this.options.HasError);
        }

        internal string Encode(string b)
        {
            ByteAccumulator input = new ByteAccumulator();
            ByteAccumulator result = new ByteAccumulator();
            string source;
            bool toStream;
            if (b != null)
            {
                source = b;
                toStream = false;
            }
            else
            {
                // In stream mode all input is read first, in 1000-byte blocks, and the whole is
                // handed to Base64Converter.ႠႰ; a null from it ends with an empty result.
                byte[] buffer = new byte[1000];
                int read;
                while ((read = InputStream.Read(buffer)) != -1)
                {
                    this.ReportProgress();
                    input.PushRange(buffer, 0, read);
                }
                source = Base64Converter.ႠႰ(input.ToArray());
                toStream = true;
                if (source == null)
                {
                    return result.ToText();
                }
            }
            byte[] shift = new byte[2];
            shift[0] = 43;
            shift[1] = 45;
            if (this.options.HasError)
            {
                shift[0] = 38;
            }
            byte[] pair = new byte[2];
            // pending gathers the two bytes of each code unit that needs encoding, until a direct
            // character or the end forces a flush.
            ByteAccumulator pending = new ByteAccumulator();
            for (int index = 0; index < source.Length; index++)
            {
                // Each character is split into a high and a low byte, and any nonzero high byte
                // sends it to pending.
                pair[0] = (byte)(source[index] >> 8);
                pair[1] = (byte)source[index];
                if (pair[0] != 0)
                {
                    pending.AppendBytes(pair);
                    continue;
                }
                // A literal shift character is written as shift then '-', after pending is flushed
                // so that order is kept; for example, "+" becomes "+-".
                if (pair[1] == shift[0])
                {
                    if (toStream)
                    {
                        OutputStream.Write(this.EncodeChunk(pending, shift));
                        OutputStream.Write(shift);
                    }
                    else
                    {
                        result.AppendBytes(this.EncodeChunk(pending, shift));
                        result.AppendBytes(shift);
                    }
                    continue;
                }
                bool encode;
                // With HasError set, everything outside printable ASCII 32 to 126 is encoded;
                // otherwise only a fixed set plus space, tab, CR and LF goes directly, so '!' or
                // '~' are encoded.
                if (this.options.HasError)
                {
                    encode = pair[1] < 32 || pair[1] > 126;
                }
                else
                {
                    // The direct set is the apostrophe, parentheses, ',' through ':', '?', and the
                    // ASCII letters.
                    bool direct = (pair[1] >= 39 && pair[1] <= 41)
                        || (pair[1] >= 44 && pair[1] <= 58)
                        || pair[1] == 63
                        || (pair[1] >= 65 && pair[1] <= 90)
                        || (pair[1] >= 97 && pair[1] <= 122);
                    encode = !direct && pair[1] != 32 && pair[1] != 9 && pair[1] != 13 && pair[1] != 10;
                }
                if (encode)
                {
                    pending.AppendBytes(pair);
                    continue;
                }
                // Flushing pending before a direct character keeps the original order; for
                // example, in "éa" the bytes 00 E9 are written as a shifted run before 'a'.
                if (toStream)
                {
                    OutputStream.Write(this.EncodeChunk(pending, shift));
                    OutputStream.Write((int)pair[1]);
                }
                else
                {
                    result.AppendBytes(this.EncodeChunk(pending, shift));
                    result.AppendInt(pair[1] & 255);
                }
            }
            // A run still pending when the input ends is written here.
            if (toStream)
            {
                OutputStream.Write(this.EncodeChunk(pending, shift));
            }
            else
            {
                result.AppendBytes(this.EncodeChunk(pending, shift));
            }
            return result.ToText();
        }

        /// <summary>
        /// Returns no bytes for a null or empty accumulator; otherwise it returns the accumulated
        /// bytes as base64 between shift and '-', then empties the accumulator.
        /// </summary>
        private byte[] EncodeChunk(ByteAccumulator b, byte[] c)
        {
            if (b == null || b.GetLength() <= 0)
            {
                return SettingsStore.emptyBytes;
            }
            MelmeTro.core.j2cs.CoreStream input = new MemoryByteStream(b.ToArray());
            ResettableStream output = new ResettableStream();
            output.Write((int)c[0]);
            this.EncodeStream(input, output, false, false, false);
            output.Write((int)c[1]);
            byte[] encoded = output.ToByteArray();
            // Only the base64 text can contain '/', since the shift byte and the closing '-' never
            // do, so this swap changes just the alphabet.
            if (this.options.HasError)
            {
                for (int index = 0; index < encoded.Length; index++)
                {
                    if (encoded[index] == 47)
                    {
                        encoded[index] = 44;
                    }
                }
            }
            // Callers never clear pending themselves, so this reset keeps one run's bytes out of
            // the next.
            b.Reset();
            return encoded;
        }
    }
}
