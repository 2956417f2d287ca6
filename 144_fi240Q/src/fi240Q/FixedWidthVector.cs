/*
 * Base for vectors stored as a validity buffer plus one value buffer. LoadBuffers takes exactly
 * two buffers, slot 0 as validity and slot 1 as values. GetObject tests IsNull first and calls the
 * subclass's ReadValue only for non-null slots. Close releases the validity buffer through the
 * base class and then the value buffer.
 */
using System;

namespace fi240Q
{
    internal abstract class FixedWidthVector : ArrowVector
    {
        public hAs valueBuffer;

        public FixedWidthVector(heB A_0) : base(A_0)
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
            // Returns null rather than an empty list, so callers must check for null before
            // iterating.
            OGI<ArrowVector> result = null;
            return result;
        }

        public override void LoadBuffers(heO A_0, OGI<hAs> A_1)
        {
            // The counts from the node are stored before the buffer count is checked, so they stay
            // set even when the check throws.
            base.LoadBuffers(A_0, A_1);
            bool flag = A_1.fU() != 2;
            if (flag)
            {
                throw new ArgumentException(
                    "Illegal buffer count, expected " + 2 + ", got: " + A_1.fU());
            }

            validityBuffer = A_1.US(0);
            valueBuffer = A_1.US(1);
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
                result = ReadValue(p);
            }

            return result;
        }

        public abstract object ReadValue(int p0);

        /// <summary>
        /// Clean up resources held by this vector.  Child vectors will be closed by their parents.
        /// </summary>
        public override void Close()
        {
            base.Close();
            ((BufferHolder)(valueBuffer)).n();
        }
    }
}
