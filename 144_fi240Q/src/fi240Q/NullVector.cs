/*
 * Represents a vector whose elements are all null and which holds no data buffers: LoadBuffers
 * only records the counts, GetObject returns null without checking the index, and GetChildren
 * returns an empty list rather than null.
 */
using System;

namespace fi240Q
{
    internal sealed class NullVector : ArrowVector
    {
        public NullVector(heB A_0) : base(A_0)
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
            OGI<ArrowVector> result = new OGI<ArrowVector>();
            return result;
        }

        public override void LoadBuffers(heO A_0, OGI<hAs> A_1)
        {
            base.LoadBuffers(A_0, A_1);
        }

        public override object GetObject(int p)
        {
            object result = null;
            return result;
        }

        public override bool IsNull(int p)
        {
            bool result;
            // Any index below valueCount counts as null, negative indexes included; from
            // valueCount upward a plain Exception is thrown.
            if (p < valueCount)
            {
                result = true;
            }
            else
            {
                throw new Exception();
            }

            return result;
        }
    }
}
