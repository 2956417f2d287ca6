/*
 * Decodes string elements from 64-bit offsets into the data buffer's backing array using jF.w with
 * jF.asi, or hands back that array position itself through TryGetBytes. GetObject treats an
 * element as null only when IsNull says so. CanReuseBytes returns true, which tells callers that
 * TryGetBytes gives positions within dataBuffer.l.
 */
using System;
using fi240Q;

namespace fi240Q
{
    internal sealed class LargeUtf8Vector : LargeVariableWidthVector
    {
        public LargeUtf8Vector(heB A_0) : base(A_0)
        {
        }

        public override object GetObject(int p)
        {
            bool flag = IsNull(p);
            object result;
            if (flag)
            {
                result = null;
            }
            else
            {
                long start = offsetBuffer.n(p);
                long end = offsetBuffer.n(p + 1);
                CheckOffsets(start, end, dataBuffer.p());
                int length = (int)(end - start);
                // The position passed on is dataBuffer.Q() plus the start offset, because
                // dataBuffer.l is indexed directly; with Q() at 16 and offsets [2, 9], jF.w gets
                // position 18 and length 7.
                result = jF.w(dataBuffer.l, (int)(start + dataBuffer.Q()), length, jF.asi);
            }

            return result;
        }

        public override bool CanReuseBytes()
        {
            bool result = true;
            return result;
        }

        public override bool TryGetBytes(int p, out byte[] bytes, out int start, out int length,
            out System.Text.Encoding encoding)
        {
            // A null element returns true with null bytes. Any exception, including a range error
            // from CheckOffsets, is caught and returns false with all outputs cleared, so callers
            // can tell a null element from a failure.
            bool result;
            try
            {
                bool flag = IsNull(p);
                if (flag)
                {
                    bytes = null;
                    start = 0;
                    length = 0;
                    encoding = null;
                    result = true;
                }
                else
                {
                    // These reads use 64-bit offsets, as GetObject does.
                    // The start and length are narrowed to int.
                    long num = offsetBuffer.n(p);
                    long end = offsetBuffer.n(p + 1);
                    CheckOffsets(num, end, dataBuffer.p());

                    bytes = dataBuffer.l;
                    start = (int)(dataBuffer.Q() + num);
                    length = (int)(end - num);
                    encoding = jF.asi;
                    result = true;
                }
            }
            catch (Exception)
            {
                bytes = null;
                start = 0;
                length = 0;
                encoding = null;
                result = false;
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
