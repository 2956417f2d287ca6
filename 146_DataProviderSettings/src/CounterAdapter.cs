/*
 * Wraps a Counter, accepting it only when non-null and its c() returns exactly 1, then forwards
 * reads to it. Equality and hashing both go through the wrapped instance, so adapters around equal
 * counters compare equal and hash alike.
 */
using System;

namespace DataProviderSettings
{
    internal sealed class CounterAdapter : CountedBase
    {
        private Counter counter = null;

        public CounterAdapter(Counter value)
        {
            bool valid = !(value == null);
            if (!valid)
            {
                // Null is reported as NullReferenceException, not ArgumentNullException.
                throw new NullReferenceException("P is null");
            }
            // Only exactly 1 passes; 0 or 2 both throw.
            valid = value.c() == 1;
            if (!valid)
            {
                throw new ArgumentException("P is not positive");
            }
            counter = value;
        }

        public int ReadValue() => counter.X();

        public Counter GetCounter() => counter;

        public override bool Equals(object other)
        {
            bool result;
            bool check = !ReferenceEquals(null, other);
            if (!check)
            {
                result = false;
            }
            else
            {
                check = !ReferenceEquals(this, other);
                if (!check)
                {
                    result = true;
                }
                else
                {
                    // Requires the exact runtime type, not just a compatible one.
                    check = !(other.GetType() != GetType());
                    if (!check)
                    {
                        result = false;
                    }
                    else
                    {
                        // The cast cannot fail because the types matched just above.
                        result = counter.Equals(((CounterAdapter)other).counter);
                    }
                }
            }
            return result;
        }

        public override int GetHashCode() => counter.GetHashCode();
    }
}
