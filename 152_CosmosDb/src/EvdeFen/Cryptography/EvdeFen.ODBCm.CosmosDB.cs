/*
 * Holds a positive BigInteger characteristic that is checked once in the constructor, then exposes
 * it and its bit length. Equality and hashing depend only on that value, so two separately built
 * instances with equal characteristics compare equal.
 */
using System;

namespace EvdeFen.Cryptography
{
    internal sealed class PrimeField : FiniteField
    {
        /// <summary>
        /// Assigned only after both constructor checks pass, so it is non-null on every constructed
        /// instance.
        /// </summary>
        private BigInteger characteristic = null;
        #region Constructor

        public PrimeField(BigInteger b)
        {
            // Null is rejected first so SignValue below is never called on null.
            bool c = !(b == null);
            if (!c)
            {
                throw new System.NullReferenceException("P is null");
            }
            c = b.SignValue() == 1;
            if (!c)
            {
                throw new System.ArgumentException("P is not positive");
            }
            characteristic = b;
        }
        #endregion

        #region Functions
        public int GetBitLength()
        {
            int b = characteristic.BitLength();
            return b;
        }
        public BigInteger GetCharacteristic()
        {
            BigInteger b = characteristic;
            return b;
        }
        public override bool Equals(Object b)
        {
            bool c;
            bool f = !object.ReferenceEquals((object)null, b);
            if (!f)
            {
                c = false;
            }
            else
            {
                f = !object.ReferenceEquals((object)this, b);
                if (!f)
                {
                    c = true;
                }

                else
                {
                    // The class is sealed, so matching runtime types means the argument is a
                    // PrimeField and the cast below cannot fail.
                    f = !(b.GetType() != GetType());
                    if (!f)
                    {
                        c = false;
                    }
                    else
                    {
                        c = characteristic.Equals((object)((PrimeField)b).characteristic);
                    }
                }
            }
            return c;
        }

        public override int GetHashCode()
        {
            // Uses the same value Equals compares, so equal instances share a hash code.
            int b = characteristic.GetHashCode();
            return b;
        }

        #endregion

    }
}
