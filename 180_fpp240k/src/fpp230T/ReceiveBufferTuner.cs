/*
 * Adapts a byte limit to the measured time per byte, unless a fixed size was configured. The owner
 * feeds received byte counts through L and packet lengths through Q. It calls F for a new limit
 * and then w to restart the clock for the next measuring window. F keeps the last two
 * ticks-per-byte readings and its own last step. It moves the limit against the trend, clamped
 * between the average packet size and ten thousand times that average.
 */
using System;
namespace fpp230T
{
    internal sealed class ReceiveBufferTuner
    {
        private long startTicks;

        private double delta;

        private int fixedSize;

        /// <summary>
        /// Starts at 1, and F resets it to 1, so the division by this count in F never divides by
        /// zero.
        /// </summary>
        private long bytesRead = 0x01L;

        private double[] timings = new double[0x02];

        private long packetBytesTotal = 0x00L;

        private int packetCount = 0x01;

        private long averagePacketSize = 0x00L;

        /// <summary>
        /// Megabytes become bytes: 2 gives 2 × 1024 × 1024 = 2097152. A positive result turns L, w
        /// and Q into no-ops and makes F return this value.
        /// </summary>
        public ReceiveBufferTuner(int megabytes)
        {
            this.fixedSize = megabytes * 0x0400 * 0x0400;
            return;
        }

        public void L(long count)
        {
            if (this.fixedSize > 0x00)
            {
                return;
            }
            this.bytesRead += count;
            return;
        }

        public void w()
        {
            if (this.fixedSize > 0x00)
            {
                return;
            }
            this.startTicks = DateTime.Now.Ticks;
            return;
        }

        public long F(long size, long poolSize)
        {
            double elapsed;
            double change;
            double ratio;
            double scale;
            double correction;
            double step;
            long newSize;
            long upperLimit;
            long lowerLimit;
            if (this.fixedSize > 0x00)
            {
                return this.fixedSize;
            }
            DateTime now = DateTime.Now;
            elapsed = now.Ticks - this.startTicks;
            // Difference of the two readings as they stood before the shift below; it feeds ratio,
            // and change is then recomputed from the new pair.
            change = this.timings[0x01] - this.timings[0x00];
            this.timings[0x00] = this.timings[0x01];
            this.timings[0x01] = elapsed / this.bytesRead;
            this.bytesRead = 0x01L;
            // On the first call, or after a zero step, the limit grows by a fixed 73142 without
            // clamping: 51200 becomes 124342.
            if (this.delta > -1e-07 && this.delta < 1e-07)
            {
                this.delta = 73142.00;
                size += (long)this.delta;
                return size;
            }
            ratio = change / this.delta;
            change = this.timings[0x01] - this.timings[0x00];
            if (change < -1e-07 || change > 1e-07)
            {
                scale = this.delta / change;
                if (scale < 0.00)
                {
                    scale = -scale;
                }
            }
            else
            {
                scale = 0.001 * this.delta;
            }
            correction = 0.0001 * this.delta;
            step = (-scale * ratio) + correction;
            newSize = size + (long)step;
            // With no average yet, both bounds are 51200, which pins the result: any newSize is
            // clamped to 51200.
            upperLimit = this.averagePacketSize * 0x2710L;
            if (upperLimit == 0x00)
            {
                upperLimit = 51200L;
            }
            lowerLimit = this.averagePacketSize;
            if (lowerLimit == 0x00)
            {
                lowerLimit = 51200L;
            }
            if (newSize > upperLimit)
            {
                newSize = upperLimit;
                // Step is rewritten to the move actually applied, so the next call's ratio divides
                // by the real change.
                step = newSize - size;
            }
            else
            {
                if (newSize < lowerLimit)
                {
                    newSize = lowerLimit;
                    step = newSize - size;
                }
            }
            size = newSize;
            this.delta = step;
            return size;
        }

        public void Q(int length, bool reset)
        {
            if (this.fixedSize > 0x00)
            {
                return;
            }
            if (reset)
            {
                this.packetBytesTotal = 0x00L;
                this.packetCount = 0x01;
                return;
            }
            // The count starts at 1, so the first 100-byte packet after a reset gives 100 / 2 =
            // 50. A reset leaves averagePacketSize unchanged until the next packet.
            this.packetBytesTotal += length;
            this.packetCount++;
            this.averagePacketSize = this.packetBytesTotal / this.packetCount;
        }
    }
}
