/*
 * Tunes a byte limit by measuring time per byte between calls. If a positive size in megabytes was
 * given, every method is a no-op and that fixed size is returned instead. The caller records bytes
 * read with M(long), starts a timing window with M() and asks for a new limit with M(size,
 * poolSize). D keeps the average packet size that bounds the result.
 */
using System;
namespace fpp220m
{
    internal sealed class ReceiveBufferTuner
    {
        private static bool debug = false;
        private double delta;
        private int probeCount;
        private long startTicks;
        private int fixedSize;
        /// <summary>
        /// Starts at 1 and is reset to 1, so the rate division never divides by zero.
        /// </summary>
        private long bytesRead = 1;
        private double[] rates = new double[2];
        private long totalPacketSize = 0;
        private int packetCount = 1;
        //average size of the packet
        private long averagePacketSize = 0;

        public ReceiveBufferTuner(int megabytes)
        {
            // Zero or less turns on adaptive tuning; for example, 2 fixes the size at 2097152
            // bytes.
            fixedSize = megabytes * 1024 * 1024;
        }
        public void M(long count)
        {
            if (fixedSize > 0)
            {
                return;
            }
            bytesRead += count;
        }
        public void M()
        {
            if (fixedSize > 0)
            {
                return;
            }
            startTicks = DateTime.Now.Ticks;
        }
        public long M(long size, long poolSize)
        {
            if (fixedSize > 0)
            {
                if (debug)
                {
                    Console.Out.WriteLine(string.Format("Buffers pool %d", poolSize));
                }
                long result = fixedSize;
                return result;
            }
            DateTime now = DateTime.Now;
            double elapsed = now.Ticks - startTicks;
            double rateChange = rates[1] - rates[0];
            rates[0] = rates[1];
            // The rate is elapsed ticks per byte since the last M(). The previous rate is shifted
            // down first, so the two entries hold the last two windows.
            rates[1] = elapsed / bytesRead;
            bytesRead = 1L;

            // When the previous step was near zero, as on the first call, a fixed step of 73142 is
            // added and returned without clamping.
            if (delta > -1E-07 && delta < 1E-07)
            {
                delta = 73142;
                size += (long)delta;
                if (debug)
                {
                    Console.Out.WriteLine(string.Format("(*probe %d) Delta: %f, New size: %d", probeCount++, delta, size));
                }
                return size;
            }
            // ratio uses the rate change from before this call's shift; the next line recomputes
            // rateChange from the new pair of rates.
            double ratio = rateChange / delta;
            rateChange = rates[1] - rates[0];
            // gain is the absolute value of delta / rateChange, or 0.001 * delta when rateChange
            // is near zero.
            double gain = (rateChange >= -1E-07 && rateChange <= 1E-07) ? (0.001 * delta) : ((delta / rateChange >= 0.0) ? (delta / rateChange) : (-delta / rateChange));
            double drift = 0.0001 * delta;
            // The step is -gain * ratio plus a small drift of 0.0001 * delta, which keeps the sign
            // of the previous step.
            double step = -gain * ratio + drift;
            long newSize = size + (long)step;
            // The result is bounded between 1 and 10000 times the average packet size, and both
            // bounds fall back to 51200 while no average exists. For example, an average of 300
            // allows sizes from 300 to 3000000.
            long upperLimit = this.averagePacketSize * 10000L;
            if (upperLimit == 0L)
            {
                upperLimit = 51200L;
            }
            long lowerLimit = this.averagePacketSize;
            if (lowerLimit == 0L)
            {
                lowerLimit = 51200L;
            }
            bool restricted = false;
            if (debug)
            {
                Console.Out.WriteLine(string.Format("Calc Delta: %f; Upper limit: %d", step, upperLimit));
            }
            if (newSize > upperLimit)
            {
                newSize = upperLimit;
                // When the size is clamped, delta stores the change actually applied, so the next
                // step builds on it.
                step = newSize - size;
                restricted = true;
            }
            else if (newSize < lowerLimit)
            {
                newSize = lowerLimit;
                step = newSize - size;
                restricted = true;
            }
            size = newSize;
            delta = step;
            if (debug)
            {
                Console.Out.WriteLine(string.Format("(probe %d, %s) Delta: %f; Buffers pool %d; New size: %d;", probeCount++, restricted ? "restricted" : "", delta, poolSize, size));
            }
            return size;
        }
        public void D(int size, bool reset)
        {
            if (fixedSize > 0)
            {
                return;
            }
            if (reset)
            {
                // packetCount restarts at 1, so the average divides by one more than the number of
                // sizes added. For example, sizes 100 and 200 give 300 / 3 = 100.
                totalPacketSize = 0L;
                packetCount = 1;
                return;
            }
            totalPacketSize += size;
            packetCount++;
            averagePacketSize = totalPacketSize / packetCount;
        }
    }
}
