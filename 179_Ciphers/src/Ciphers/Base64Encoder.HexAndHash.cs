/*
 * Streams bytes between hex text and raw bytes, and hashes the input. ConvertHexStream copies
 * input through but turns an '=' followed by two hex digits into one byte, skips '=' followed by
 * CR LF, and with the eof flag set writes malformed sequences through instead of throwing. The
 * encode paths share EncodeHexInto, whose letter case comes from the ignoreCase field set by
 * SetUppercase. The decode paths share DecodeHexInto. Each streaming loop calls UpdateProgress
 * once per read.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using MelmeTro.core.j2cs;

namespace Ciphers {
    internal sealed partial class Base64Encoder : QueryConfigurator {
        /// <summary>
        /// Reads one byte at a time. Bytes other than '=' pass through unchanged, and an '=' at end
        /// of input is dropped. With eof false, a malformed escape throws a code-1
        /// TextCodecException.
        /// </summary>
        internal void ConvertHexStream(bool eof) {
            byte[] pair = new byte[2];
            int c;
            while ((c = InputStream.Read()) != -1) {
                UpdateProgress();
                if (c != '=') {
                    OutputStream.Write(c);
                    continue;
                }
                int h = InputStream.Read();
                if (h == -1) {
                    return;
                }
                UpdateProgress();
                // A doubled '=' must be followed by CR LF and one more byte, which then serves as
                // the first hex digit. Any failure here is caught below.
                if (h == '=') {
                    int count = InputStream.Read(pair);
                    UpdateProgress();
                    try {
                        if (count != 2) {
                            throw new TextCodecException(1, CertificateSlot.ResolveString(5L, 0, 417224017));
                        }
                        if (pair[0] != 13 || pair[1] != 10) {
                            throw new TextCodecException(1, CertificateSlot.ResolveString(6L, 6, 417224023));
                        }
                        int next = InputStream.Read();
                        if (next == -1) {
                            throw new TextCodecException(1, CertificateSlot.ResolveString(4L, 3, 417224018));
                        }
                        h = next;
                        UpdateProgress();
                    } catch (TextCodecException ex) {
                        // In eof mode, code-1 failures emit the '=', the second byte and whatever
                        // part of the pair was read. Math.Max keeps a -1 count from reaching
                        // Write.
                        if (!eof || ex.GetCode() != 1) {
                            throw;
                        }
                        OutputStream.Write(c);
                        OutputStream.Write(h);
                        OutputStream.Write(pair, 0, Math.Max(count, 0));
                        continue;
                    }
                }
                pair[0] = (byte)h;
                if ((h = InputStream.Read()) == -1) {
                    throw new TextCodecException(1, CertificateSlot.ResolveString(1L, 1, 417224016));
                }
                pair[1] = (byte)h;
                UpdateProgress();
                // '=' followed by CR LF is dropped entirely and produces no output byte.
                if (pair[0] == 13 && pair[1] == 10) {
                    continue;
                }
                if (IsHexDigit(pair[0]) && IsHexDigit(pair[1])) {
                    // ASCII to nibble: 'a'..'f' minus 87, 'A'..'F' minus 55, digits minus 48. For
                    // example, "3D" gives 3<<4 | (68-55) = 0x3D.
                    int s = (byte)(pair[0] - (pair[0] > 96 ? 87 : pair[0] > 64 ? 55 : 48) << 4 & 240);
                    s |= (byte)(pair[1] - (pair[1] > 96 ? 87 : pair[1] > 64 ? 55 : 48) & 15);
                    OutputStream.Write(s);
                } else {
                    if (!eof) {
                        throw new TextCodecException(1, CertificateSlot.ResolveString(2L, 5, 417224020));
                    }
                    // Non-hex pair in eof mode: the bytes of a resolved string are written,
                    // followed by the two raw characters.
                    OutputStream.Write(ByteConverter.EncodeAuto(StringResolver.DecodeString(null, 8, null, 985241089)));
                    OutputStream.Write(pair);
                }
            }
        }

        private static bool IsHexDigit(int value) {
            return (value >= '0' && value <= '9')
                || (value >= 'A' && value <= 'F')
                || (value >= 'a' && value <= 'f');
        }

        /// <summary>
        /// The digest covers InputStream.BaseStream rather than the wrapper. With isEnabled it is
        /// written as hex text in the case chosen by ignoreCase, otherwise as raw bytes. Any
        /// failure is rewrapped as TextCodecException.
        /// </summary>
        internal void WriteHash(string algorithm) {
            try {
                IDisposable hash = HashPipeline.CreateHash<string>(algorithm, 337, 302);
                byte[] digest = (byte[])BlockCipher.ComputeStreamHash<Stream, HashAlgorithm>((HashAlgorithm)hash, InputStream.BaseStream, 353, 259);
                if (isEnabled) {
                    OutputStream.Write(EncodeBytes(digest, this.ignoreCase));
                } else {
                    OutputStream.Write(digest);
                }
            } catch (Exception ex) {
                throw new TextCodecException(ex);
            }
        }

        public void SetUppercase(bool value) {
            this.ignoreCase = value;
        }

        private void CopyHexEncoded() {
            try {
                // The output buffer is twice the input because each byte becomes two hex
                // characters: 4096 bytes in, 8192 out.
                byte[] buffer = new byte[4096];
                byte[] encoded = new byte[buffer.Length * 2];
                int count;
                while ((count = InputStream.Read(buffer, 0, buffer.Length)) > 0) {
                    UpdateProgress();
                    count = EncodeHexInto(buffer, 0, encoded, 0, count, this.ignoreCase);
                    OutputStream.Write(encoded, 0, count);
                }
            } catch (Exception ex) {
                throw new TextCodecException(ex);
            }
        }

        public static byte[] EncodeBytes(byte[] data, bool upperCase) {
            return EncodeSegment(data, 0, data.Length, upperCase);
        }

        /// <summary>
        /// Length is clamped to the end of data. For example, a length of 10, offset 8 and
        /// requested length 5 yields length 2 and a 4-byte result.
        /// </summary>
        public static byte[] EncodeSegment(byte[] data, int offset, int length, bool upperCase) {
            if (offset + length > data.Length) {
                length = data.Length - offset;
            }
            byte[] result = new byte[length * 2];
            EncodeHexInto(data, offset, result, 0, length, upperCase);
            return result;
        }

        /// <summary>
        /// Length is clamped to both the source and the destination space. The return value is the
        /// number of bytes written, which is twice the clamped length. For example, 0xAF indexes
        /// the digit table at 10 and then 15.
        /// </summary>
        public static int EncodeHexInto(byte[] source, int sourceOffset, byte[] destination, int destinationOffset, int length, bool upperCase) {
            if (sourceOffset + length > source.Length) {
                length = source.Length - sourceOffset;
            }
            if (destinationOffset + length * 2 > destination.Length) {
                length = (destination.Length - destinationOffset) / 2;
            }
            char[] digits = upperCase ? HexDigitsUpper : HexDigitsLower;
            int end = sourceOffset + length;
            for (; sourceOffset < end; sourceOffset++) {
                byte value = source[sourceOffset];
                destination[destinationOffset++] = (byte)digits[value >> 4 & 15];
                destination[destinationOffset++] = (byte)digits[value & 15];
            }
            return length * 2;
        }

        private void RunTransform() {
            // Passing this lets TransformStream report progress through UpdateProgress.
            TransformStream(InputStream, OutputStream, this);
        }

        /// <summary>
        /// Decodes a slice of hex text. The null encoder skips progress updates. The buffer is
        /// closed even on failure, and IOException from Close is ignored.
        /// </summary>
        public static byte[] TransformBytes(byte[] data, int offset, int length) {
            StreamBuffer output = new StreamBuffer();
            MemoryByteStream input = new MemoryByteStream(data, offset, length);
            byte[] result;
            try {
                TransformStream(input, output, null);
                result = (byte[])output.ToByteArray();
            } finally {
                try {
                    output.Close();
                } catch (IOException) {
                }
            }
            return result;
        }

        public static void TransformStream(CoreStream input, CoreStream output, Base64Encoder encoder) {
            try {
                int count;
                byte[] buffer = new byte[4096];
                byte[] decoded = new byte[buffer.Length / 2];
                // Every chunk must hold an even count of characters, since pairs are decoded per
                // chunk. Any exception, including this one, is wrapped in a new
                // TextCodecException.
                while ((count = input.Read(buffer)) > 0) {
                    if (count % 2 != 0) {
                        throw new TextCodecException(1, StringTable2.DecodeString(1617504264, typeof(Sha384Provider), 1));
                    }
                    if (encoder != null) {
                        encoder.UpdateProgress();
                    }
                    int written = DecodeHexInto(buffer, 0, decoded, 0, count);
                    output.Write(decoded, 0, written);
                }
            } catch (Exception ex) {
                throw new TextCodecException(ex);
            }
        }

        /// <summary>
        /// Characters are not validated. The first character of each pair gives the high nibble and
        /// the second the low one, so "4f" becomes 0x40 | 15 = 0x4F. The return value is length/2.
        /// </summary>
        private static int DecodeHexInto(byte[] source, int sourceOffset, byte[] destination, int destinationOffset, int length) {
            int count = 0;
            for (int index = 0; index < length; index += 2) {
                int digit = source[sourceOffset + index];
                destination[destinationOffset + count] = (byte)(digit - (digit > 96 ? 87 : digit > 64 ? 55 : 48) << 4 & 240);
                digit = source[sourceOffset + index + 1];
                destination[destinationOffset + count] |= (byte)(digit - (digit > 96 ? 87 : digit > 64 ? 55 : 48) & 15);
                count++;
            }
            return count;
        }
    }
}
