/*
 * Base for variable-width vectors whose elements are byte ranges in a data buffer, bounded by
 * consecutive offsets. LoadBuffers takes exactly three buffers, validity, offsets and data,
 * matching the three entries of TypeLayout's variable-width layout. GetObject reads the offsets at
 * p and p + 1 with offsetBuffer.e, checks them against dataBuffer.p(), and returns dataBuffer.C
 * for that range. Close releases the validity buffer through the base class and then the data and
 * offset buffers.
 */
using System;


namespace fi240Q
{
    /// <summary>
    ///     Base class for variable width vectors.
    ///     A variable width vector contains an offsets array and a data
    ///     array.  It provides access to ranges of the data array.
    /// </summary>
    internal class VariableWidthVector : ArrowVector
    {
        protected internal hAs dataBuffer;

        protected internal hAs offsetBuffer;

        public VariableWidthVector(heB A_0) : base(A_0)
        {
        }

        public override void InitializeChildren(OGI<heB> A_0)
        {
            bool flag = A_0.fU() > 0;
            if (flag)
            {
                throw new ArgumentException("primitive type vector can not have children");
            }
        }

        public override OGI<ArrowVector> GetChildren()
        {
            OGI<ArrowVector> result = null;
            // Returns null rather than an empty list, as the fixed-width base does.
            return result;
        }

        public override void LoadBuffers(heO A_0, OGI<hAs> A_1)
        {
            base.LoadBuffers(A_0, A_1);
            bool flag = A_1.fU() != 3;
            if (flag)
            {
                throw new ArgumentException(
                    "Illegal buffer count, expected " + 3 + ", got: " + A_1.fU());
            }

            validityBuffer = A_1.US(0);
            offsetBuffer = A_1.US(1);
            dataBuffer = A_1.US(2);
        }

        public override object GetObject(int p)
        {
            // An offset buffer whose p() is 0 makes every element null before any offset is read.
            bool flag = IsNull(p) || offsetBuffer.p() == 0L;
            object result;
            if (flag)
            {
                result = null;
            }
            else
            {
                // With offsets [0, 3, 7], element 1 covers bytes 3 to 7, so the call is C(3, 4).
                int num = offsetBuffer.e(p);
                int end = offsetBuffer.e(p + 1);
                CheckOffsets(num, end, dataBuffer.p());
                int num2 = end - num;

                result = dataBuffer.C(num, num2);
            }

            return result;
        }

        public override void Close()
        {
            base.Close();
            ((BufferHolder)(dataBuffer)).n();
            ((BufferHolder)(offsetBuffer)).n();
        }

        private static void CheckOffsets(long start, long end, long limit)
        {
            // Rejects a negative start, an end before the start, or an end past the limit; the
            // range [2, 9) with a limit of 8 throws ArgumentOutOfRangeException.
            if (start < 0 || end < start || end > limit)
            {
                throw new ArgumentOutOfRangeException("p",
                    "Offset range [" + start + ", " + end + ") exceeds data length " + limit);
            }
        }
    }
}
