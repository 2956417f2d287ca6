/*
 * Base for variable-width vectors with 64-bit offsets. LoadBuffers takes exactly three buffers in
 * the order validity, offsets, data, which is the order of the three entries in TypeLayout's
 * variable-width layout. Subclasses read the offsets themselves with offsetBuffer.n. Child fields
 * are rejected, and GetChildren returns null.
 */
using System;

namespace fi240Q
{
    internal abstract class LargeVariableWidthVector : ArrowVector
    {
        protected internal hAs dataBuffer;

        protected internal hAs offsetBuffer;

        public LargeVariableWidthVector(heB field) : base(field)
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
            return result;
        }

        public override void LoadBuffers(heO A_0, OGI<hAs> A_1)
        {
            // Counts are stored before the check, so they remain set even when it throws.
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
    }
}
