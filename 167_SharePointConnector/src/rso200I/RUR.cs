/*
 * Wraps a single Rbc value that must be non-null and whose P() must return exactly 1, then exposes
 * its R() result and the value itself, with equality and hashing delegated to the wrapped value.
 */
using System;

namespace rso200I
{
    internal sealed class RUR : RUb
    {
        private Rbc characteristic = null;
        public RUR(Rbc value)
        {
            bool isValid = !(value == null);
            if (!isValid)
            {
                throw new NullReferenceException("P is null");
            }
            // Null was already rejected above, so P() is safe to call here; any result other than
            // 1, such as 0 or 2, raises ArgumentException.
            isValid = value.P() == 1;
            if (!isValid)
            {
                throw new ArgumentException("P is not positive");
            }
            characteristic = value;
        }
        public int ao()
        {
            // Calls R() on each call rather than caching it at construction.
            int result = characteristic.R();
            return result;
        }
        public Rbc M()
        {
            Rbc result = characteristic;
            return result;
        }
        public override bool Equals(object other)
        {
            bool result;
            bool check = !object.ReferenceEquals(null, other);
            if (!check)
            {
                result = false;
            }
            else
            {
                check = !object.ReferenceEquals(this, other);
                if (!check)
                {
                    result = true;
                }
                else
                {
                    // Requires the exact runtime type, so the cast below cannot fail.
                    check = other.GetType() == GetType();
                    if (!check)
                    {
                        result = false;
                    }
                    else
                    {
                        result = characteristic.Equals(((RUR)other).characteristic);
                    }
                }
            }
            return result;
        }
        public override int GetHashCode()
        {
            // Uses only the wrapped value, as Equals does, so equal instances hash alike.
            int result = characteristic.GetHashCode();
            return result;
        }
    }
}
