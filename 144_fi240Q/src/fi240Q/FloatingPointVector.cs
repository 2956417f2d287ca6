/*
 * Reads floating-point elements by the precision code given at construction: precision 1 reads
 * through valueBuffer.m and precision 2 through valueBuffer.p. GetFloat serves only precision 1
 * and GetDouble only precision 2. The getter that does not match throws NotImplementedException
 * instead of converting.
 */
using System;

namespace fi240Q
{
    /// <summary>
    /// A vector representing Float type.
    /// </summary>
    internal sealed class FloatingPointVector : FixedWidthVector
    {
        private short precision;

        public FloatingPointVector(heB field, short precision) : base(field)
        {
            this.precision = precision;
        }

        public override object ReadValue(int index)
        {
            object result;
            // Any other precision code throws here on each read, not when the vector is built.
            switch (precision)
            {
                case 1:
                {
                    result = (valueBuffer.m(index));
                    break;
                }
                case 2:
                {
                    result = (valueBuffer.p(index));
                    break;
                }
                default:
                    throw new NotImplementedException("Unsupported FLOAT precision width: " + precision);
            }

            return result;
        }

        public override float GetFloat(int index)
        {
            float result;
            if (precision != 1)
            {
                throw new NotImplementedException("Unsupported FLOAT precision width: " + precision);
            }
            else
            {
                result = (valueBuffer.m(index));
            }

            return result;
        }

        public override double GetDouble(int index)
        {
            double result;
            if (precision != 2)
            {
                throw new NotImplementedException("Unsupported FLOAT precision width: " + precision);
            }
            else
            {
                result = (valueBuffer.p(index));
            }

            return result;
        }

        /// <summary>
        /// Goes straight to ReadValue without the IsNull check that GetObject performs, so a null
        /// element's slot is read as stored.
        /// </summary>
        public override object GetValue(int index)
        {
            object result = ReadValue(index);
            return result;
        }
    }
}
