/*
 * Base for list-like vectors whose elements are ranges in one child vector. InitializeChildren
 * builds that child from the single child field and must run before GetObject, GetChildren or
 * Close. LoadBuffers then takes the validity and offset buffers. GetObject reads offsets with
 * offsetBuffer.e at p and p + 1 and gathers the child's objects in between into an OGI<object>.
 */
using System;

namespace fi240Q
{
    /// <summary>
    ///     Base class for ListVector and MapVector.
    ///     A repeated vector defines offset and size within a child vector for every element.
    /// </summary>
    internal class RepeatedVector : ArrowVector
    {
        protected internal hAs offsetBuffer;

        protected internal ArrowVector childVector;

        public RepeatedVector(heB A_0) : base(A_0)
        {
        }

        public override void InitializeChildren(OGI<heB> A_0)
        {
            // Zero children or several children both throw, and the message prints the list
            // itself.
            bool flag = A_0.fU() != 1;
            if (flag)
            {
                throw new ArgumentException(
                    "RepeatedVector have only one child. Found: " + A_0);
            }

            heB heB = A_0.US(0);

            childVector = het.T(heB).T();
        }

        public override OGI<ArrowVector> GetChildren()
        {
            OGI<ArrowVector> oGI = new OGI<ArrowVector>();
            oGI.Add(childVector);

            OGI<ArrowVector> result = oGI;
            return result;
        }

        public override void LoadBuffers(heO A_0, OGI<hAs> A_1)
        {
            base.LoadBuffers(A_0, A_1);
            bool flag = A_1.fU() != 2;
            if (flag)
            {
                throw new ArgumentException(
                    "Illegal buffer count, expected " + 2 + ", got: " + A_1.fU());
            }

            validityBuffer = A_1.US(0);
            offsetBuffer = A_1.US(1);
        }

        public override object GetObject(int p)
        {
            // An offset buffer whose p() is 0 makes every element null without reading any
            // offsets.
            bool flag = IsNull(p) || offsetBuffer.p() == 0L;

            object result;
            if (flag)
            {
                result = null;
            }
            else
            {
                // Offsets [0, 2, 2, 5] give element 1 an empty list and element 2 the child
                // entries 2, 3 and 4. CheckOffsets rejects a negative start, an end before the
                // start, or an end past the child's value count.
                int num = offsetBuffer.e(p);
                int num2 = offsetBuffer.e(p + 1);
                CheckOffsets(num, num2, childVector.GetValueCount());

                OGI<object> arrayList = new OGI<object>();
                for (int i = num; i < num2; i++)
                {
                    arrayList.Add(childVector.GetObject(i));
                }

                result = arrayList;
            }

            return result;
        }

        /// <summary>
        /// Releases the offset buffer and then closes the child, since parents close their
        /// children.
        /// </summary>
        public override void Close()
        {
            ((BufferHolder)offsetBuffer).n();
            childVector.Close();
        }

        private static void CheckOffsets(long start, long end, long limit)
        {
            if (start < 0 || end < start || end > limit)
            {
                throw new ArgumentOutOfRangeException("p",
                    "Offset range [" + start + ", " + end + ") exceeds child value count " + limit);
            }
        }
    }
}
