/*
 * Decodes and encodes ACK frames and keeps the acknowledged packet numbers in AckRanges as
 * [smallest, largest] pairs. The pairs run from the highest range down, so slots 0 and 1 always
 * hold the range that ends at the largest acknowledged number. ReadFrom turns the wire form
 * (largest, delay, range count, first range, then gap/length pairs) into absolute bounds, and
 * WriteTo reverses the same arithmetic. ContainsPacket and LargestAcknowledged rely on that
 * descending order. CountFittingRanges and the two delay helpers are static and work only on
 * values the caller passes in.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class AckFrame : Frame
    {
        public int AckDelay = 0;
        public long[] AckRanges = null;

        public AckFrame() : base()
        {
            this.FrameType = 0x02;
        }

        /// <summary>
        /// Overrides the base default of true.
        /// </summary>
        public override bool IsAckEliciting()
        {
            bool rv = false;

            return rv;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            // value starts as the largest acknowledged packet number, and d is the length of the
            // first range below it.
            long value = buffer.ReadVarInt();

            this.AckDelay = (int)buffer.ReadVarInt();

            long count = buffer.ReadVarInt();
            int d = (int)buffer.ReadVarInt();

            // Every additional range takes at least two encoded bytes (gap and range length)
            if (count > buffer.D() / 2)
            {
                throw new EdiException(-1, "Failed to decode ACK range count.");
            }

            int c = (int)count;

            // Two slots for the first range plus two for each additional range, so a count of 2
            // gives 6 slots.
            this.AckRanges = new long[2 + c * 2];

            // For example, largest 100 with first range 5 gives the pair [95,100].
            long temp = value - d;

            this.AckRanges[0] = temp;
            this.AckRanges[1] = value;

            for (int i = 1; i <= c; i++)
            {
                int gap = (int)buffer.ReadVarInt();
                int ackRange = (int)buffer.ReadVarInt();

                // Each range is found from the smallest bound of the previous one. After [95,100],
                // gap 3 and range 4 give value 95 - 3 - 2 = 90 and temp 90 - 4 = 86, so the next
                // pair is [86,90].
                value = temp - gap - 2;
                temp = value - ackRange;

                this.AckRanges[i * 2] = temp;
                this.AckRanges[i * 2 + 1] = value;
            }

            // Type 0x03 is stamped by Frame.CreateFrame after construction. Its three counts are
            // read only to move past them and are not stored.
            if (this.FrameType == 0x03)
            {
                // ECT(0), ECT(1) and ECN-CE counts
                buffer.ReadVarInt();
                buffer.ReadVarInt();
                buffer.ReadVarInt();
            }
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(0x02);

            // Largest Ack
            buffer.WriteVarInt(this.AckRanges[1]);

            // ACK Delay
            buffer.WriteVarInt(this.AckDelay);

            // ACK Range Count
            buffer.WriteVarInt((this.AckRanges.Length / 2) - 1);

            // First ACK Range
            buffer.WriteVarInt((int)(this.AckRanges[1] - this.AckRanges[0]));

            // The gap is the inverse of ReadFrom: [95,100] followed by [86,90] gives 95 - 90 - 2 =
            // 3. This needs the descending order, because otherwise the gap goes negative and
            // WriteVarInt throws. The range count written above excludes the first pair.
            for (int i = 2; i < this.AckRanges.Length; i += 2)
            {
                // Gap
                long gap = this.AckRanges[i - 2] - this.AckRanges[i + 1] - 2;
                buffer.WriteVarInt(gap);

                // ACK Range
                long ackRange = this.AckRanges[i + 1] - this.AckRanges[i];
                buffer.WriteVarInt(ackRange);
            }
        }

        public override string ToString()
        {
            string ack = "";

            if (this.AckRanges.Length > 0)
            {
                for (int i = 0; i < this.AckRanges.Length; i += 2)
                {
                    ack = ack + "[" + this.AckRanges[i] + "," + this.AckRanges[i + 1] + "] ";
                }
            }

            // AckRangeCount here counts every pair including the first, one more than the count
            // written on the wire.
            string result = "ACK: (AckDelay: " + this.AckDelay + ", AckRangeCount:" + (this.AckRanges.Length / 2) + ", AckRanges:" + ack + ")";

            return result;
        }

        public static int CountFittingRanges(long[] latestAcks, long ackDelay)
        {
            // Sizes the frame with no extra ranges: 1 for the type, the varint sizes of the
            // largest number, the delay and the first range, plus a fixed 8. Each loop pass adds
            // the gap and length of one more range. The range that brings the total to 1200 or
            // more is not counted. The result counts pairs including the first, so 1 means only
            // the first range fits.
            int length = 1 + FrameBuffer.VarIntLength(latestAcks[1]) + FrameBuffer.VarIntLength(ackDelay) + 8 + FrameBuffer.VarIntLength((int)(latestAcks[1] - latestAcks[0]));

            int index = 1;

            for (int i = 2; i < latestAcks.Length; i += 2)
            {
                long gap = latestAcks[i - 2] - latestAcks[i + 1] - 2;
                long range = latestAcks[i + 1] - latestAcks[i];

                length += FrameBuffer.VarIntLength(gap);
                length += FrameBuffer.VarIntLength(range);

                if (length >= 1200)
                {
                    break;
                }

                index++;
            }

            return index;
        }

        public long LargestAcknowledged()
        {
            // Requires AckRanges to have been filled by ReadFrom or by the caller.
            long packetNumber = this.AckRanges[1];

            return packetNumber;
        }

        public static long DecodeAckDelay(long delay, int delayExponent)
        {
            // Computes delay * 1000 / 2^exponent with integer division. Delay 100 with exponent 3
            // gives 100000 / 8 = 12500, and EncodeAckDelay(12500, 3) returns 100. Remainders are
            // truncated in both directions.
            long t = delay * 1000 / (1 << delayExponent);
            return t;
        }

        public static long EncodeAckDelay(long time, int delayExponent)
        {
            long t = time * (1 << delayExponent) / 1000;
            return t;
        }

        public bool ContainsPacket(long packetNumber)
        {
            bool receivedPn = false;

            // Stops at the first range that either contains the number or lies wholly below it.
            // Because the ranges descend, a number above that range's largest value falls in a
            // gap. With [95,100],[86,90], 92 returns false at the second pair, 88 returns true,
            // and 50 returns false after the loop.
            for (int i = 0; i < this.AckRanges.Length; i += 2)
            {
                long smallest = this.AckRanges[i];
                long largest = this.AckRanges[i + 1];

                if (packetNumber >= smallest && packetNumber <= largest)
                {
                    receivedPn = true;
                    break;
                }
                else if (packetNumber > largest)
                {
                    receivedPn = false;
                    break;
                }
            }

            return receivedPn;
        }
    }
}
