/*
 * Holds one ACK frame as a flat array of acknowledged packet-number ranges and converts it to and
 * from the wire form. Read turns the largest number, the first range and the gap/length pairs into
 * absolute [start, end] pairs stored newest first. Write turns those pairs back into the same
 * relative encoding, so the two are exact inverses. CountRangesThatFit estimates how many pairs
 * fit a size budget, ContainsPacket searches the pairs, and DecodeDelay and EncodeDelay scale the
 * delay by a power of two.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the Acknowledgement frame.
    /// </summary>
    internal sealed class AckFrame : Frame
    {
        /// <summary>
        /// Acknowledgment Delay.
        /// </summary>
        public int AckDelay;
        /// <summary>
        /// Ack ranges.
        /// </summary>
        public long[] AckRanges;

        /// <summary>
        /// Initializes the acknowledgment frame.
        /// </summary>
        public AckFrame()
        {
            this.frameType = 2;
        }

        /// <summary>
        /// Determines whether this frame is ack-eliciting.
        /// </summary>
        public override bool IsAckEliciting()
        {
            // Always false: an ACK alone does not make the packet carrying it need an
            // acknowledgement, so HasAckElicitingFrame skips it.
            bool b = false;
            return b;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            // Example: largest 100, delay 5, count 1 and first range 4, then gap 1 and range 2,
            // give AckRanges {96, 100, 91, 93}.
            long largest = buffer.ReadVarInt();
            this.AckDelay = (int)buffer.ReadVarInt();
            long count = buffer.ReadVarInt();
            // The count is checked before it sizes the array, so a negative or huge value from the
            // wire raises CertificateException instead of allocating; the upper bound is half of
            // buffer.M().
            if (count < 0 || count > buffer.M() / 2)
            {
                throw new CertificateException("Invalid ACK range count: " + count);
            }
            int tail = (int)count;
            int range = (int)buffer.ReadVarInt();
            // Two slots per range: the even index holds the lowest number and the odd index the
            // highest; pair 0 is the range that ends at the largest acknowledged number.
            AckRanges = new long[2 + tail * 2];
            long start = largest - range;
            AckRanges[0] = start;
            AckRanges[1] = largest;
            for (int i = 1; i <= tail; i++)
            {
                int gap = (int)buffer.ReadVarInt();
                int ackedRange = (int)buffer.ReadVarInt();
                // Each block lies below the previous one: its end is the previous start minus the
                // gap minus 2, e.g. 96 - 1 - 2 = 93.
                largest = start - gap - 2;
                start = largest - ackedRange;
                AckRanges[i * 2] = start;
                AckRanges[i * 2 + 1] = largest;
            }
            // In the ECN variant the three counts are read only to move past them and are not
            // stored.
            if (this.frameType == 3)
            {
                // ECT(0), ECT(1) and ECN-CE counts
                buffer.ReadVarInt();
                buffer.ReadVarInt();
                buffer.ReadVarInt();
            }
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            // Always emits type 2, so ECN counts are never written. Traced with {96, 100, 91, 93}:
            // largest 100, the delay, count 1, first range 4, then gap 96 - 93 - 2 = 1 and range
            // 2, which matches what Read consumed. AckRanges must hold at least one pair.
            buffer.k(2);
            buffer.WriteVarInt(AckRanges[1]);
            buffer.WriteVarInt(AckDelay);
            buffer.WriteVarInt((AckRanges.Length / 2) - 1);
            //encode the first ack range.
            buffer.WriteVarInt((int)(AckRanges[1] - AckRanges[0]));
            //encode the blocks.
            for (int i = 2; i < AckRanges.Length;)
            {
                long gap = AckRanges[i - 2] - AckRanges[i + 1] - 2;
                long ackRange = AckRanges[i + 1] - AckRanges[i];
                buffer.WriteVarInt(gap);
                buffer.WriteVarInt(ackRange);
                i += 2;
            }
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            string str = "";
            if (AckRanges.Length > 0)
            {
                for (int i = 0; i < AckRanges.Length; i += 2)
                {
                    str = str + "[" + AckRanges[i] + "," + AckRanges[i + 1] + "] ";
                }
            }
            str = "ACK: (AckDelay: " + this.AckDelay + ", AckRangeCount:" + AckRanges.Length / 2 + ", AckRanges:" + str + ")";
            return str;
        }

        /// <summary>
        /// If the max size of the acknowledgement given, this method can get the 
        /// maximum amount of ack ranges that can be added to this frame.
        /// After get the amount, the excessed ranges that can not fit to this frame 
        /// can be incorporated to the next one.
        /// </summary>
        /// <param name="ranges">The ack ranges as start and end pairs.</param>
        /// <param name="maxSize">The value whose encoded length is counted for the delay field.</param>
        /// <returns>The number of ranges that fit.</returns>
        public static int CountRangesThatFit(long[] ranges, long maxSize)
        {
            // Fixed part of the estimate: 1 byte for the type, the varint lengths of the largest
            // number, of maxSize and of the first range, plus a flat 8 bytes.
            int size = 1 + QuicBuffer.GetVarIntLength(ranges[1]) + QuicBuffer.GetVarIntLength(maxSize) + 8 + QuicBuffer.GetVarIntLength((int)(ranges[1] - ranges[0]));
            int count = 1;
            for (int i = 2; i < ranges.Length;)
            {
                long gap;
                long ackRange;
                gap = ranges[i - 2] - ranges[i + 1] - 2;
                ackRange = ranges[i + 1] - ranges[i];
                size += QuicBuffer.GetVarIntLength(gap);
                size += QuicBuffer.GetVarIntLength(ackRange);
                // The pair that pushes the estimate to 1200 or more is not counted. The result is
                // therefore the number of leading pairs, at least 1, that keep the estimate below
                // 1200, and the remaining ranges are left for a later frame.
                if (size >= 1200)
                {
                    break;
                }
                count += 1;
                i += 2;
            }
            return count;
        }

        /// <summary>
        /// This method get the largest ack range.
        /// </summary>
        public long LargestAcked()
        {
            // Index 1 is the end of the first pair, which Read fills with the largest acknowledged
            // number; AckRanges must be non-null and non-empty.
            long l = this.AckRanges[1];
            return l;
        }

        /// <summary>
        /// Multiplies by 1000, then divides by 2^exp with integer truncation: value 8 and exp 3
        /// give 8 * 1000 / 8 = 1000. exp must be below 31 so that 1 &lt;&lt; exp stays a positive
        /// int.
        /// </summary>
        public static long DecodeDelay(long value, int exp)
        {
            long l = value * 1000L / ((long)(1 << exp));
            return l;
        }

        /// <summary>
        /// Reverses the scaling of DecodeDelay: value 1000 and exp 3 give 1000 * 8 / 1000 = 8; any
        /// remainder of the division by 1000 is lost.
        /// </summary>
        public static long EncodeDelay(long value, int exp)
        {
            long l = value * (1 << exp) / 1000L;
            return l;
        }

        /// <summary>
        /// Relies on the pairs being in descending order, as Read builds them: once pn is above a
        /// pair's end, it cannot lie in any later, lower pair, so the scan stops. With {96, 100,
        /// 91, 93}, pn 95 misses the first pair, and then 95 &gt; 93 returns false.
        /// </summary>
        public bool ContainsPacket(long pn)
        {
            int i = 0;
            while (i < this.AckRanges.Length)
            {
                long start = this.AckRanges[i];
                long end = this.AckRanges[i + 1];
                if (pn >= start && pn <= end)
                {
                    return true;
                }
                if (pn > end)
                {
                    return false;
                }
                i += 2;
            }
            return false;
        }
    }
}
