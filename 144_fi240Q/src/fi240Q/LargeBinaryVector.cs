/*
 * Returns binary elements as byte slices, reading each element's start and end with 64-bit offset
 * reads (offsetBuffer.n) and taking that range through dataBuffer.C. An element is null when
 * IsNull says so or when offsetBuffer.p() is 0.
 */
using System;
using fi240Q;

namespace fi240Q
{
    internal sealed class LargeBinaryVector : LargeVariableWidthVector
    {
        public LargeBinaryVector(heB A_0) : base(A_0)
        {
        }

        public override object GetObject(int p)
        {
            bool flag = IsNull(p) || offsetBuffer.p() == 0L;
            object result;
            if (flag)
            {
                result = null;
            }
            else
            {
                // Offsets [0, 3, 7] give element 1 the range 3 to 7, so the result is 4 bytes;
                // start and size are narrowed to int for dataBuffer.C.
                long start = offsetBuffer.n(p);
                long end = offsetBuffer.n(p + 1);
                CheckOffsets(start, end, dataBuffer.p());
                int size = (int)(end - start);
                result = dataBuffer.C((int)(start), size);
            }

            return result;
        }

        private static void CheckOffsets(long start, long end, long limit)
        {
            if (start < 0 || end < start || end > limit)
            {
                throw new ArgumentOutOfRangeException("p",
                    "Offset range [" + start + ", " + end + ") exceeds data length " + limit);
            }
        }
    }
}
