/*
 * Reads time values, choosing the accessor by unit code: units 0 and 1 read through valueBuffer.e,
 * and units 2 and 3 through valueBuffer.n. GetInt and GetLong apply the same split, so each unit
 * has exactly one typed getter.
 */
using System;

namespace fi240Q
{
    internal sealed class TimeVector : FixedWidthVector
    {
        private int bitWidth;
        private short unit;
        
        public TimeVector(heB field, short unit, int bitWidth) : base(field)
        {
            this.unit = unit;
            this.bitWidth = bitWidth;
        }

        public override object ReadValue(int index)
        {
            object result;
            // A negative unit code or one above 3 throws on each read rather than at construction.
            switch (unit)
            {
                case 0:
                case 1:
                {
                    result = (valueBuffer.e(index));
                    break;
                }
                case 2:
                case 3:
                {
                    result = (valueBuffer.n(index));
                    break;
                }
                default:
                    throw new NotImplementedException("Unsupported TIME unit: " + unit);
            }

            return result;
        }

        /// <summary>
        /// Passes for units 0 and 1 and throws for others, which follows the same grouping
        /// as ReadValue.
        /// </summary>
        public override int GetInt(int index)
        {
            int result;
            // Unit 0 short-circuits to false and is read; any other unit throws unless it equals
            // 1.
            if (unit != 0 ? unit != 1 : false)
            {
                throw new NotImplementedException("Unsupported Integer value with unit: " + unit);
            }
            else
            {
                result = (valueBuffer.e(index));
            }

            return result;
        }

        /// <summary>
        /// Passes for units 2 and 3 and throws for others.
        /// </summary>
        public override long GetLong(int index)
        {
            long result;
            // Unit 3 short-circuits to false; any other unit throws unless it equals 2.
            if (unit != 3 ? unit != 2 : false)
            {
                throw new NotImplementedException("Unsupported Long value unit: " + unit);
            }
            else
            {
                result = (valueBuffer.n(index));
            }

            return result;
        }
    }
}
