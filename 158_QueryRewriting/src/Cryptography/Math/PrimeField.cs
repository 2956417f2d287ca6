/*
 * Wraps a positive BigNumber as the characteristic of a prime field. The constructor checks it
 * once and stores it, and every other member reads only that stored value.
 */
using System;

namespace Cryptography.Math
{
    internal sealed class PrimeField : IFiniteField
    {
        private BigNumber characteristic = null;
        public PrimeField(BigNumber prime)
        {
            // Null is rejected first, so GetSign below is never called on a null argument.
            bool isValid = !(prime == null);
            if (!isValid)
            {
                throw new System.NullReferenceException("P is null");
            }
            // Only a sign of exactly 1 passes, so any other sign is rejected.
            isValid = prime.GetSign() == 1;
            if (!isValid)
            {
                throw new System.ArgumentException("P is not positive");
            }
            characteristic = prime;
        }
        public int GetFieldSize()
        {
            // The field size is the characteristic's bit length, so a 256-bit characteristic gives
            // 256.
            int size = characteristic.GetBitLength();
            return size;
        }
        public BigNumber GetCharacteristic()
        {
            BigNumber result = characteristic;
            return result;
        }
        public override bool Equals(object other)
        {
            bool result;
            bool check = !object.ReferenceEquals((object)null, other);
            if (!check)
            {
                result = false;
            }
            else
            {
                check = !object.ReferenceEquals((object)this, other);
                if (!check)
                {
                    result = true;
                }
                else
                {
                    // Checking the runtime type first keeps the cast below from throwing when
                    // another IFiniteField implementation is passed.
                    check = !(other.GetType() != GetType());
                    if (!check)
                    {
                        result = false;
                    }
                    else
                    {
                        result = characteristic.Equals((object)((PrimeField)other).characteristic);
                    }
                }
            }
            return result;
        }
        public override int GetHashCode()
        {
            // Hashing only the characteristic matches Equals, so fields that compare equal also
            // hash equal.
            int hash = characteristic.GetHashCode();
            return hash;
        }
    }
}
