/*
 * Runs a reversible in-place byte filter between a coder's input and output: either an x86 branch
 * operand converter or a delta coder, picked by method id. FilterCoder reads into a 128 KiB
 * buffer, asks the filter how many leading bytes it has finished, writes those, and moves the
 * unfinished tail to the buffer front for the next read. Both filters keep state between calls, so
 * ResetFilter must run before a new stream. When decoding, stored properties are handed to the
 * filter as it is created.
 */
using System.Security.Cryptography;


namespace DataProvider
{
    internal sealed class FilterCoder : CoderFactory
    {
        public FilterCoder(bool encoding, long methodId) : this(encoding, CoderInfo.B(methodId))
        {
        }

        public FilterCoder(bool encoding, CoderInfo info) : base(info)
        {
            // The 131072-byte buffer holds both newly read bytes and any tail the filter has not
            // finished yet.
            buffer = new byte[131072];
            this.encoding = encoding;
        }

        /// <summary>
        /// Runs at the start of each Run: clears the output counters and the filter's carried
        /// state.
        /// </summary>
        private void ResetFilter()
        {
            written = 0;
            limited = false;
            filter.ResetState();
        }

        /// <summary>
        /// Id 50528515 selects the x86 branch filter and id 3 the delta filter; for any other id,
        /// filter stays null. Stored properties go to the filter only when decoding; when encoding,
        /// GetProperties reads them back from the filter.
        /// </summary>
        private void CreateFilter()
        {
            long methodId = U().K;
            if (methodId == 50528515)
            {
                filter = new BcjX86Filter();
            }
            else if (methodId == 3L)
            {
                filter = new DeltaFilter();
            }
            if (!encoding && filter != null)
            {
                filter.SetProperties(properties);
            }
        }

        /// <summary>
        /// Code always passes 0 to Run, so output is not capped by a size.
        /// </summary>
        public override void Code()
        {
            CreateFilter();
            Run(0L);
        }

        /// <summary>
        /// When a limit is set, the write is cut to the bytes still allowed. Example: limit 100,
        /// written 90 and count 20 write 10 bytes.
        /// </summary>
        private void WriteOutput(IDataSink2 output, int count)
        {
            if (limited)
            {
                long remaining = limit - written;
                if (count > remaining)
                {
                    count = (int)remaining;
                }
            }
            WriteBytes(output, buffer, 0, count);
            written += count;
        }

        private void WriteBytes(IDataSink2 output, byte[] data, int offset, int count)
        {
            output.Write(data, offset, count);
        }

        /// <summary>
        /// Each pass tops up the buffer after the carried tail, lets the filter convert in place,
        /// writes the bytes it reports finished and moves the rest to the front. A filter result of
        /// 0 means nothing more can be converted, so the held bytes are written unchanged and the
        /// loop ends. The x86 filter returns 0 only when fewer than 5 bytes are held, and the delta
        /// filter only when none are. Example: 3 bytes left at the end are written as they are.
        /// </summary>
        private void Run(long outSize)
        {
            ResetFilter();

            int filtered = 0;
            limited = (outSize != 0);
            if (limited)
            {
                limit = outSize;
            }

            while (!limited || written < limit)
            {
                int count = 131072 - filtered;

                Coder input = Q.r(0);
                int read = input.Read(buffer, filtered, count);
                // A negative read counts as no new data, so the bytes already held are still
                // filtered and drained.
                if (read < 0)
                {
                    read = 0;
                }
                int end = filtered + read;

                filtered = filter.Filter(buffer, end, encoding);
                // If the filter reports more bytes than are held, the gap is zero-filled and the
                // buffer is filtered again at that length.
                if (filtered > end)
                {
                    for (; end < filtered; ++end)
                    {
                        buffer[end] = 0;
                    }
                    filtered = filter.Filter(buffer, end, encoding);
                }

                IDataSink2 output = c.A(0);
                if (filtered == 0)
                {
                    if (end > 0)
                    {
                        WriteOutput(output, end);
                    }
                    break;
                }

                WriteOutput(output, filtered);

                int moved = 0;
                // The unfinished tail moves to the buffer start. filtered then holds its length,
                // and the next read appends after it.
                for (; filtered < end; ++filtered)
                {
                    buffer[moved++] = buffer[filtered];
                }
                filtered = moved;
            }
        }

        /// <summary>
        /// While a filter exists, its own properties are returned; otherwise the ones last set.
        /// </summary>
        public override byte[] GetProperties()
        {
            if (filter != null)
            {
                return filter.GetProperties();
            }
            return properties;
        }

        public override void SetProperties(byte[] data)
        {
            properties = data;
        }

        private byte[] buffer;
        private bool limited;
        private long limit, written;
        private byte[] properties = new byte[0];
        private FilterBase filter = null;
        private bool encoding = false;
    }

    /// <summary>
    /// Converts the 32-bit little-endian operand after an E8 or E9 byte between a relative
    /// displacement and an absolute position. Encoding adds the position and decoding subtracts it.
    /// </summary>
    internal sealed class BcjX86Filter : FilterBase
    {
        /// <summary>
        /// Bits recording which of the last three bytes were E8/E9 candidates left unconverted,
        /// carried into the next Filter call.
        /// </summary>
        internal int prevMask;

        public void ResetState()
        {
            prevMask = 0;
            position = 0;
        }

        /// <summary>
        /// position is the stream offset of data[0]. It advances by the processed count, which
        /// matches FilterCoder moving the unprocessed tail to its buffer front.
        /// </summary>
        public int Filter(byte[] data, int size, bool encoding)
        {
            int processed = Process(data, size, position, prevMask, encoding);
            position += processed;
            return processed;
        }

        public byte[] GetProperties()
        {
            byte[] data = new byte[0];
            return data;
        }

        public void SetProperties(byte[] data)
        {
        }

        /// <summary>
        /// True for 0x00 and 0xFF, the only top operand bytes that mark an operand as convertible.
        /// </summary>
        private static bool IsTestByte(int value)
        {
            value &= 0xFF;
            return (value == 0 || value == 0xFF);
        }

        /// <summary>
        /// Returns how many leading bytes are final. The last four bytes are never finished here,
        /// because a candidate needs four operand bytes after it, and fewer than five bytes return
        /// 0.
        /// </summary>
        private int Process(byte[] data, int size, int ip, int state, bool encoding)
        {
            byte[] maskToAllowed = {1, 1, 1, 0, 1, 0, 0, 0};
            byte[] maskToBitNumber = {0, 1, 2, 2, 3, 3, 3, 3};
            int bufferPos = 0;
            int prevPos, mask = (state & 7);

            if (size < 5)
            {
                return 0;
            }

            // ip becomes position + 5, so operands are measured from the end of a 5-byte
            // instruction.
            ip += 5;
            for (prevPos = -1; ; )
            {
                byte testByte;
                int pos = bufferPos;
                int limit = size - 4;
                // Finds the next byte equal to 0xE8 or 0xE9 (low bit ignored) below size - 4.
                for (; pos < limit && ((data[pos] & 0xFE) != 0xE8); ++pos)
                {
                }
                bufferPos = pos;
                if (pos >= limit)
                {
                    break;
                }
                // prevPos becomes the distance from the previous candidate. A gap over 3 clears
                // the mask; otherwise the mask is shifted by the gap. A candidate whose mask state
                // is not allowed, or whose checked byte is 0x00 or 0xFF, is skipped and recorded
                // in the mask.
                prevPos = bufferPos - prevPos;

                if (prevPos > 3)
                {
                    mask = 0;
                }
                else
                {
                    mask = ((mask << (prevPos - 1)) & 7);
                    if (mask != 0)
                    {
                        testByte = data[pos + 4 - maskToBitNumber[mask]];
                        if (maskToAllowed[mask] == 0 || IsTestByte(testByte))
                        {
                            prevPos = bufferPos;
                            mask = ((mask << 1) & 7) | 1;
                            ++bufferPos;
                            continue;
                        }
                    }
                }

                prevPos = bufferPos;
                // Only an operand whose top byte is 0x00 or 0xFF is converted. Example: encoding
                // at position 0 with E8 10 00 00 00 at offset 0 gives dest = 5 + 0 + 16 = 21,
                // stored as E8 15 00 00 00; decoding computes 21 - 5 = 16 back.
                if (IsTestByte(data[pos + 4]))
                {
                    long source = ((long)data[pos + 4] << 24 | (long)data[pos + 3] << 16 | (long)data[pos + 2] << 8 | data[pos + 1]);
                    int value = (int)source;

                    int dest;
                    uint flipMask;
                    for (; ; )
                    {
                        if (encoding)
                        {
                            dest = ip + bufferPos + value;
                        }
                        else
                        {
                            dest = value - (ip + bufferPos);
                        }

                        // With mask bits set, the result is checked at a byte chosen by the mask.
                        // When that byte is 0x00 or 0xFF, the value is XORed with a low-bit mask
                        // and converted again.
                        if (mask == 0)
                        {
                            break;
                        }
                        int index = maskToBitNumber[mask] << 3;
                        byte check = (byte)(dest >> (24 - index));
                        if (!IsTestByte(check))
                        {
                            break;
                        }
                        flipMask = unchecked((uint)(1 << (32 - index)) - 1);
                        value = (int)(dest ^ flipMask);
                    }

                    // The top byte is rebuilt from bit 24 of dest, 0xFF when set and 0x00 when
                    // clear, so the stored operand stays sign-extended.
                    flipMask = unchecked((uint)(~((((uint)dest >> 24) & 1) - 1)));
                    data[pos + 4] = (byte)(flipMask & 0xFF);
                    data[pos + 3] = (byte)((dest >> 16) & 0xFF);
                    data[pos + 2] = (byte)((dest >> 8) & 0xFF);
                    data[pos + 1] = (byte)(dest & 0xFF);

                    bufferPos += 5;
                }
                else
                {
                    mask = ((mask << 1) & 7) | 1;
                    ++bufferPos;
                }
            }
            // Saves the mask shifted by the distance from the last candidate to the end, or 0 when
            // that distance is over 3, so the next call continues the same state.
            prevPos = bufferPos - prevPos;
            prevMask = prevPos > 3 ? 0 : ((mask << (prevPos - 1)) & 7);

            return bufferPos;
        }

        internal int position = 0;
    }

    /// <summary>
    /// When encoding, replaces each byte by its difference from the byte distance positions
    /// earlier; when decoding, adds that byte back. history keeps the last distance bytes across
    /// calls, so the result does not depend on where chunks are split.
    /// </summary>
    internal sealed class DeltaFilter : FilterBase
    {
        public void ResetState()
        {
            ClearHistory();
        }

        private void ClearHistory()
        {
            for (int index = 0; index < 256; ++index)
            {
                history[index] = 0;
            }
        }

        public int Filter(byte[] data, int size, bool encoding)
        {
            if (encoding)
            {
                Encode(history, distance, data, size);
            }
            else
            {
                Decode(history, distance, data, size);
            }
            return size;
        }

        public byte[] GetProperties()
        {
            // Stored as distance - 1 in one byte, so distances 1 to 256 fit. SetProperties adds
            // the 1 back and leaves distance unchanged for null or empty data.
            byte[] data = new byte[1] { (byte)(distance - 1) };
            return data;
        }

        public void SetProperties(byte[] data)
        {
            if (data != null && data.Length > 0)
            {
                distance = 1 + (data[0] & 0xFF);
            }
        }

        /// <summary>
        /// buffer is a ring of distance slots whose slot number restarts at 0 every distance bytes.
        /// Example with distance 1 and zeroed history: 5, 7, 7 encode to 5, 2, 0 and decode back to
        /// 5, 7, 7.
        /// </summary>
        private static void Encode(byte[] state, int delta, byte[] data, int size)
        {
            byte[] buffer = new byte[256];
            CopyBytes(buffer, 0, state, 0, delta);
            int index = 0;
            int pos = 0;
            while (pos < size)
            {
                index = 0;
                while (index < delta && pos < size)
                {
                    byte value = data[pos];
                    data[pos] = (byte)(value - buffer[index]);
                    buffer[index] = value;
                    ++pos;
                    ++index;
                }
            }

            // index is the slot the next byte would use. The ring is rotated so that slot lands at
            // history[0], because the next call starts at slot 0. Example: distance 4 and 6 bytes
            // leave index 2, so history becomes slots 2, 3, 0, 1.
            if (index == delta)
            {
                index = 0;
            }
            CopyBytes(state, 0, buffer, index, delta - index);
            CopyBytes(state, delta - index, buffer, 0, index);
        }

        private static void CopyBytes(byte[] target, int targetOffset, byte[] source, int sourceOffset, int count)
        {
            for (int index = 0; index < count; ++index)
            {
                target[targetOffset + index] = source[sourceOffset + index];
            }
        }

        /// <summary>
        /// Mirrors Encode: adds the stored byte, keeps the decoded sum as the new history value,
        /// then rotates the ring the same way.
        /// </summary>
        private static void Decode(byte[] state, int delta, byte[] data, int size)
        {
            byte[] buffer = new byte[256];
            int index = 0;
            CopyBytes(buffer, 0, state, 0, delta);
            int pos = 0;
            while (pos < size)
            {
                index = 0;
                while (index < delta && pos < size)
                {
                    buffer[index] = data[pos] = (byte)((buffer[index] + data[pos]) & 0xFF);
                    ++pos;
                    ++index;
                }
            }

            if (index == delta)
            {
                index = 0;
            }
            CopyBytes(state, 0, buffer, index, delta - index);
            CopyBytes(state, delta - index, buffer, 0, index);
        }

        internal int distance = 1;
        internal byte[] history = new byte[256];
    }
}
