/*
 * Reads date values from a fixed-width value buffer, choosing the accessor by the unit given to
 * the constructor: unit 0 reads through valueBuffer.e and unit 1 through valueBuffer.n. This is
 * the same split TypeLayout makes for date units, with hsK.g(32) for unit 0 and hsK.g(64) for unit
 * 1. Null handling comes from FixedWidthVector.GetObject, while the typed getters read the buffer
 * directly.
 */
using System;

namespace fi240Q
{
    /// <summary>
    /// DateVector implements a fixed width (64 or 32 bit) vector of
    /// date or time values where each entry is represented by an int
    /// or long.
    /// </summary>
    internal sealed class DateVector : FixedWidthVector
    {
        /// <summary>
        /// Every read dispatches on this value, so it must agree with the layout the buffers were
        /// written in.
        /// </summary>
        private short unit;

        public DateVector(heB field, short unit) : base(field)
        {
            this.unit = unit;
        }

        public override object ReadValue(int index)
        {
            object result;
            // Any unit other than 0 or 1 throws here, on every read rather than at construction.
            switch (unit)
            {
                case 0:
                {
                    result = (valueBuffer.e(index));
                    break;
                }
                case 1:
                {
                    result = (valueBuffer.n(index));
                    break;
                }
                default:
                    throw new NotImplementedException("Unsupported DATE unit: " + unit);
            }

            return result;
        }

        /// <summary>
        /// GetInt accepts only unit 0 and GetLong only unit 1, so each unit has exactly one typed
        /// getter and the other one throws.
        /// </summary>
        public override int GetInt(int index)
        {
            int result;
            if (unit != 0)
            {
                throw new NotImplementedException("Unsupported Integer value with unit: " + unit);
            }
            else
            {
                result = (valueBuffer.e(index));
            }

            return result;
        }

        public override long GetLong(int index)
        {
            long result;
            if (unit != 1)
            {
                throw new NotImplementedException("Unsupported Long value with unit: " + unit);
            }
            else
            {
                result = (valueBuffer.n(index));
            }

            return result;
        }
    }
}
