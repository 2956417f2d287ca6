/*
 * Turns each list element into an OGI<object> of child values, using 64-bit offsets from
 * offsetBuffer.n to find the element's range in the child vector. childVector is set by
 * RepeatedVector.InitializeChildren, which must run before GetObject is called.
 */
using System;
using fi240Q;

namespace fi240Q
{
    internal sealed class LargeListVector : RepeatedVector
    {
        public LargeListVector(heB A_0) : base(A_0)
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
                // Offsets [0, 2, 5] make element 1 the child entries 2, 3 and 4; a null child
                // entry becomes a null list item through the child's GetObject.
                long num = offsetBuffer.n(p);
                long num2 = offsetBuffer.n(p + 1);
                CheckOffsets(num, num2, childVector.GetValueCount());

                OGI<object> arrayList = new OGI<object>();
                for (long num3 = num; num3 < num2; num3 += 1L)
                {
                    arrayList.Add(this.childVector.GetObject((int)(num3)));
                }

                result = arrayList;
            }

            return result;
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
