/*
 * Decodes string elements with offsets read through offsetBuffer.e, as VariableWidthVector does,
 * but passes dataBuffer.l and a shifted position to jF.w with jF.asi instead of slicing the
 * buffer. GetObject treats an element as null only when IsNull says so. CanReuseBytes returns
 * true, which tells callers that TryGetBytes exposes the element's position within dataBuffer.l.
 */
using System;
using fi240Q;

namespace fi240Q
{
    internal sealed class Utf8Vector : VariableWidthVector
    {
        public Utf8Vector(heB A_0) : base(A_0)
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
                // Offsets [0, 5, 5, 9] give element 1 length 0 and element 2 length 4; with
                // dataBuffer.Q() at 8, element 2 is decoded from position 13.
                int num = offsetBuffer.e(p);
                int end = offsetBuffer.e(p + 1);
                CheckOffsets(num, end, dataBuffer.p());
                int num2 = end - num;
                result = jF.w(dataBuffer.l, num + dataBuffer.Q(), num2, jF.asi);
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
            bool result;
            // A null element returns true with null bytes. Any exception, including a range error
            // from CheckOffsets, returns false with all outputs cleared, so callers can tell a
            // null element from a failure.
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
                    int num = offsetBuffer.e(p);
                    int end = offsetBuffer.e(p + 1);
                    CheckOffsets(num, end, dataBuffer.p());

                    // Returns dataBuffer.l while taking start from dataBuffer.Q() plus the data
                    // offset.
                    bytes = dataBuffer.l;
                    start = dataBuffer.Q() + num;
                    length = end - num;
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

        /// <summary>
        /// The int offsets are widened to long here; start 6 with end 4 throws, and so does end 12
        /// against a data length of 10.
        /// </summary>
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
