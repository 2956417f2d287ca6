/*
 * Computes a keyed hash over InputStream and writes its digest, possibly cut short, to
 * OutputStream; it also yEnc-encodes InputStream into OutputStream, either as one part or as parts
 * of options.TotalBytes bytes each. CopyStream wraps each encoded body in text lines built by
 * FormatEntry, FormatRange, FormatHeader and FormatValue. EncodeBlock escapes the bytes, breaks
 * the lines and feeds every byte it consumes to the Crc32 accumulators it is given. In multipart
 * output one accumulator runs across all parts while a new one is made for each part.
 * ValidateArguments throws a DecodeException when two strings do not match.
 */
namespace Codec
{
    using MelmeTro.core.j2cs;
    using MelmeTro.core;

    internal sealed partial class Base64EncodeStream : ConfigSettings
    {
        private void RunCommand()
        {
            try
            {
                object algorithm = null;
                // SourceText is split into parts: the first part picks the algorithm family, an
                // optional second part picks a variant, and the part after those gives an output
                // length.
                string[] parts = (string[])DataConverter.Ⴄ(this.options.SourceText, BlockTransformer.DecodeString(208576911, null, 26, 7), true);
                // Index of the optional length part; it moves to 2 only in the branch whose
                // variant is read from parts[1].
                int lengthIndex = 1;
                if (DataConverter.ႥႠ(MelmeTro.core.ConfigSetting.Ⴅ(2, 233231660, typeof(SignatureRequest)), parts[0]))
                {
                    // Each candidate algorithm is built from options.InputBytes.
                    algorithm = new ႼႣ(this.options.InputBytes);
                }
                else if (DataConverter.ႥႠ(NumberHelper.Ⴅ(3, 3, 1108396498), parts[0]))
                {
                    algorithm = new StreamWriterHelper(this.options.InputBytes);
                }
                else if (DataConverter.ႥႠ(ErrorFormatter.Ⴈ(6, 1143085751, null, 5), parts[0]))
                {
                    algorithm = new ႼႨ(this.options.InputBytes);
                }
                else if (DataConverter.ႥႠ(ErrorFormatter.Ⴈ(9, 1143085392, null, 3), parts[0]) && parts.Length >= 2)
                {
                    // This branch matches when at least two parts are present, so a length
                    // can follow the variant here.
                    lengthIndex = 2;
                    if (DataConverter.ႥႠ(StringResolver.Decode(0, typeof(ChunkReader2), 2007795382, null), parts[1]))
                    {
                        algorithm = new ConstantLookup(this.options.InputBytes);
                    }
                    else if (DataConverter.ႥႠ(NumberHelper.Ⴅ(6, 5, 1108397843), parts[1]))
                    {
                        algorithm = new ႼႤ(this.options.InputBytes);
                    }
                    else if (DataConverter.ႥႠ(ErrorFormatter.Ⴈ(2, 1143085407, null, 2), parts[1]))
                    {
                        algorithm = new ႼႰ(this.options.InputBytes);
                    }
                    else if (DataConverter.ႥႠ(NumberHelper.Ⴅ(11, 0, 1108394352), parts[1]))
                    {
                        algorithm = new CountHelper(this.options.InputBytes);
                    }
                }

                // This is true both when nothing matched and algorithm is still null, and when the
                // built object is not a keyed hash; the thrown message includes parts[0].
                if (!(algorithm is System.Security.Cryptography.KeyedHashAlgorithm))
                {
                    // This throw is inside the try, so the catch below wraps it again in a new
                    // DecodeException with code 19.
                    throw new DecodeException(19, CodecProcessor.ConcatText<string, string, string>(NodeWriter.DecryptString(typeof(ResettableStream), 4, 2032559501, 'Z'), parts[0], ErrorFormatter.Ⴈ(10, 1143084944, null, 2), 226, 220));
                }

                // The keyed hash reads InputStream to produce the full digest.
                byte[] digest = (byte[])ChunkReader2.ComputeHash<System.IO.Stream, System.Security.Cryptography.HashAlgorithm>(algorithm as System.Security.Cryptography.KeyedHashAlgorithm, (System.IO.Stream)InputStream, 866, 817);
                int len = digest.Length;
                if (parts.Length > lengthIndex)
                {
                    // The length part is divided by 8 and capped at the digest size: with a
                    // 32-byte digest, "128" gives 16 bytes and "512" stays at 32.
                    len = RegexPattern.MinOf(len, CertificateEncoder.ParseInt<string>(parts[lengthIndex], 259, 314) / 8, 821, 782);
                }

                OutputStream.Write(digest, 0, len);
            }
            catch (System.Exception ex)
            {
                throw new DecodeException(19, DecodeException.ႭႷ(ex));
            }
        }

        private string FormatEntry(int part, int lineLength, long size, string name)
        {
            // The entry line is assembled piece by piece: the part number, the line length, the
            // total size and the name.
            object obj = new MelmeTro.core.j2cs.ByteBuffer(NumberHelper.Ⴅ(14, 4, 1108397852));
            // A single-part output passes 0 here, so the part field is written only in multipart
            // mode.
            if (part > 0)
            {
                ((MelmeTro.core.j2cs.ByteBuffer)(obj)).Append(TextResourceEntry.ConcatenateValues<object, object>(NumberHelper.Ⴅ(0, 2, 1108397860), (object)(part), 366, 367));
            }

            ((MelmeTro.core.j2cs.ByteBuffer)(obj)).Append(TextResourceEntry.ConcatenateValues<object, object>(NumberHelper.Ⴅ(15, 1, 1108397870), (object)(lineLength), 393, 392));
            ((MelmeTro.core.j2cs.ByteBuffer)(obj)).Append(TextResourceEntry.ConcatenateValues<object, object>(StringResolver.Decode(7, typeof(TertiaryCodec), 2007795275, null), (object)(size), 768, 769));
            // The name is appended only when this check on it returns a positive value.
            if (Block120.Ⴄ<string>(name, 539, 520) > 0)
            {
                ((MelmeTro.core.j2cs.ByteBuffer)(obj)).Append(BlockTransformer.DecodeString(208580252, null, 18, 4) + name);
            }

            return ((MelmeTro.core.j2cs.ByteBuffer)(obj)).ToString();
        }

        private string FormatValue(long size, Crc32 checksum)
        {
            string text = TextResourceEntry.ConcatenateValues<object, object>(ErrorFormatter.Ⴈ(9, 1143085378, null, 5), (object)(size), 778, 779);
            // The checksum is appended only when one was collected; CopyStream passes null when
            // Retries is 0.
            if (checksum != null)
            {
                text = CodecProcessor.ConcatText<string, string, string>(text, StringResolver.Decode(7, typeof(AccessRuleProvider.ObjectRuleSet), 2007795266, null), DataConverter.Ⴀ(checksum.GetLength(), 4, base.IsLocked), 903, 953);
            }

            return text;
        }

        /// <summary>
        /// Gives a 1-based, inclusive byte range: start 200 with count 50 gives 201 and 250.
        /// </summary>
        private string FormatRange(long start, long count)
        {
            object obj = null;
            object[] d = new object[]
            {
                BlockTransformer.DecodeString(208580227, null, 18, 0),
                start + 1L,
                ConstantLookup.Ⴍ(7, 824810717, 11),
                start + count,
            };
            obj = CompositeFrame.JoinToString(d, 981, 926);
            return (string)(obj);
        }

        /// <summary>
        /// partChecksum is dereferenced without a null check, so callers must always pass one;
        /// totalChecksum is optional.
        /// </summary>
        private string FormatHeader(long part, long size, Crc32 partChecksum, Crc32 totalChecksum)
        {
            object[] values = new object[6];
            values[0] = ErrorFormatter.Ⴈ(4, 1143085378, null, 5);
            values[1] = size;
            values[2] = NumberHelper.Ⴅ(2, 1, 1108397863);
            values[3] = part;
            values[4] = CollectionVisitor.DecodeString(1539194480, 1, 8, '"');
            values[5] = DataConverter.Ⴀ(partChecksum.GetLength(), 4, base.IsLocked);
            object obj = CompositeFrame.JoinToString(values, 809, 866);
            // CopyStream passes totalChecksum only for the final part, so only the last trailer
            // carries the running total.
            if (totalChecksum != null)
            {
                obj = CodecProcessor.ConcatText<string, string, string>(obj as string, StringResolver.Decode(7, typeof(BitReader), 2007795266, null), DataConverter.Ⴀ(totalChecksum.GetLength(), 4, base.IsLocked), 190, 128);
            }

            var s = (string)obj;
            return s;
        }

        private void EncodeBlock(long count, Crc32 partChecksum, Crc32 totalChecksum)
        {
            // An escape writes two bytes, and the flush check runs after each input byte, so i can
            // reach at most ChunkIndex - 1 + 2, which is the size of this buffer.
            var buf = new byte[this.options.ChunkIndex + 1];
            var i = 0;
            int h;

            while (count > 0)
            {
                h = InputStream.Read();
                this.ReportProgress();
                // The input ended before count bytes were read; CopyStream's catch wraps this
                // exception in a DecodeException.
                if (h == -1)
                {
                    throw new System.Exception();
                }

                // Checksums are updated with the raw input byte, before the +42 shift.
                if (partChecksum != null)
                {
                    partChecksum.UpdateByte(h);
                }

                if (totalChecksum != null)
                {
                    totalChecksum.UpdateByte(h);
                }

                // The byte is shifted by 42 modulo 256: 0xD6 becomes 0x00 and 0xE0 becomes 0x0A.
                byte f = (byte)(h + 42);
                // NUL, LF, CR and '=' cannot appear as they are; each is written as '=' followed
                // by the value plus 64, for example 0x00 becomes 0x3D 0x40 and 0x3D becomes 0x3D
                // 0x7D.
                if (f == 0x0 || f == 0xa || f == 0xd || f == 0x3D)
                {
                    buf[i++] = 0x3D;
                    buf[i++] = (byte)(f + 64);
                }
                else
                {
                    buf[i++] = f;
                }

                // Lines are flushed once they reach ChunkIndex bytes, so a line can be ChunkIndex
                // or ChunkIndex + 1 bytes long when it ends with an escape.
                if (i >= this.options.ChunkIndex)
                {
                    OutputStream.Write(buf, 0, i);
                    OutputStream.Write(SettingsStore.crLfBytes);
                    i = 0x0;
                }

                count--;
            }

            // Writes the last partial line; when count is 0 nothing is written.
            if (i > 0)
            {
                OutputStream.Write(buf, 0, i);
                OutputStream.Write(SettingsStore.crLfBytes);
            }
        }

        internal void CopyStream()
        {
            try
            {
                // The total size comes from Available(), and EncodeBlock throws if fewer bytes
                // than this can be read.
                var totalBytes = InputStream.Available();
                // The running checksum is collected only when Retries is nonzero; otherwise null
                // is passed and no total checksum is written.
                Crc32 profile = base.Retries != 0 ? new Crc32() : null;
                // Single-part mode is used when the data fits in one part or when TotalBytes is
                // zero or negative, which turns splitting off.
                if (totalBytes <= this.options.TotalBytes || this.options.TotalBytes <= 0)
                {
                    OutputStream.Write(Base64Converter.ႠႤ(StreamWriter.JoinStrings<string, string>(FormatEntry(0, this.options.ChunkIndex, totalBytes, this.options.Label), BlockTransformer.DecodeString(208576575, null, 3, 8), 526, 620)));
                    this.EncodeBlock(totalBytes, null, profile);
                    string a = FormatValue(totalBytes, profile);
                    OutputStream.Write(Base64Converter.ႠႤ(a));
                }
                else
                {
                    // i counts the bytes encoded so far and j is the 1-based part number.
                    long i = 0;
                    int j = 1;
                    while (i < totalBytes)
                    {
                        Crc32 partProfile = new Crc32();
                        OutputStream.Write(Base64Converter.ႠႤ(StreamWriter.JoinStrings<string, string>(FormatEntry(j, this.options.ChunkIndex, totalBytes, this.options.Label), BlockTransformer.DecodeString(208576575, null, 17, 8), 571, 601)));
                        // Every part except the last is TotalBytes long: 250 bytes with TotalBytes
                        // 100 give parts of 100, 100 and 50.
                        long currentReadAmount = i + this.options.TotalBytes > totalBytes ? totalBytes - i : this.options.TotalBytes;
                        OutputStream.Write(Base64Converter.ႠႤ(StreamWriter.JoinStrings<string, string>(FormatRange(i, currentReadAmount), BlockTransformer.DecodeString(208576566, null, 23, 1), 829, 863)));
                        this.EncodeBlock(currentReadAmount, partProfile, profile);
                        // The total checksum is passed only when this part reaches the end of the
                        // input.
                        string trailer = StreamWriter.JoinStrings<string, string>(this.FormatHeader(j, currentReadAmount, partProfile, i + currentReadAmount == totalBytes ? profile : null), BlockTransformer.DecodeString(208576564, null, 16, 3), 695, 725);
                        OutputStream.Write(Base64Converter.ႠႤ(trailer));
                        i += currentReadAmount;
                        j++;
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DecodeException(e);
            }
        }

        private void ValidateArguments(string expected, string actual)
        {
            // A mismatch throws code 1 with the actual value placed in the message.
            if (!StringEquality.Ⴓ<string, string>(expected, actual, 344, 348))
            {
                throw new DecodeException(1, CodecProcessor.ConcatText<string, string, string>(MelmeTro.core.ConfigSetting.Ⴅ(3, 233233606, typeof(ႠႭႤ)), actual, AssemblyLoader.DecodeSecondary('\u0005', 695925625, 7, 11), 596, 618));
            }
        }
    }
}
