using System;

namespace fi240Q
{
    /// <summary>
    /// A vector representing time intervals as a set of 2 integers. 'Interval' as defined by its 
    /// unit -> "YEAR_MONTH" and "DAY_TIME" have different underlying representations. 
    /// 1. YEAR_MONTH: represents a pair of int32(s) 
    ///    a) first 32-bit integer indicates YEAR
    ///    b) second 32-bit integer indicates MONTH
    /// 2. DAY_TIME: represents a pair of int32(s) 
    ///    a) first 32-bit integer indicates DAY 
    ///    b) second 32-bit integer indicates MILLISECONDS
    /// </summary>
    internal sealed class IntervalVector : FixedWidthVector
    {
        private short unit;

        public IntervalVector(heB field, short unit) : base(field)
        {
            this.unit = unit;
        }

        public override object ReadValue(int index)
        {
            int daysOrMonths;
            int millisecondsOrYears;
            object[] result;
            long nanoseconds;
            object result2;

            // When the field reports 1, both units 0 and 1 read two 32-bit words per element.
            if (this.GetField().B() == 1)
            {
                if (unit == 0)
                {
                    // Index * 2 selects the element's pair of 32-bit words; for element 3 these
                    // are words 6 and 7.
                    daysOrMonths = valueBuffer.e(index * 2);
                    millisecondsOrYears = valueBuffer.e(index * 2 + 1);
                    // Only the first word is returned; the second is read but not used.
                    result2 = daysOrMonths;
                }
                else if (unit == 1)
                {
                    daysOrMonths = valueBuffer.e(index * 2);
                    millisecondsOrYears = valueBuffer.e(index * 2 + 1);
                    result = new object[] {daysOrMonths, millisecondsOrYears};
                    result2 = result;
                }
                else
                {
                    throw new NotImplementedException("Unsupported TIMESTAMP unit: " + unit);
                }
            }
            else if (unit == 0)
            {
                // One 32-bit word per element.
                result2 = ((valueBuffer.e(index)));
            }
            else if (unit == 1)
            {
                daysOrMonths = valueBuffer.e(index * 2);
                millisecondsOrYears = valueBuffer.e(index * 2 + 1);
                result = new object[] {daysOrMonths, millisecondsOrYears};
                result2 = result;
            }
            else if (unit == 2)
            {
                // Each element spans 16 bytes: two 32-bit words followed by one 64-bit word.
                int days = valueBuffer.e(index * 4);
                millisecondsOrYears = valueBuffer.e(index * 4 + 1);
                // Word index index*4+2 becomes 64-bit index index*2+1; for element 1 that is
                // 32-bit word 6, which is 64-bit word 3.
                nanoseconds = valueBuffer.n((index * 4 + 2) / 2);

                result = new object[] {(long)(days), (long)(millisecondsOrYears), nanoseconds};
                result2 = result;
            }
            else
            {
                throw new NotImplementedException("Unsupported INTERVAL unit: " + unit);
            }

            return result2;
        }
    }
}
