using System;

namespace dto200R
{
    /// <summary>
    /// A PositiveIntegerDto encapsulates a PositiveInteger.
    /// It is guaranteed to have a positive value.
    /// </summary>
    internal sealed class PositiveIntegerDto : USz
    {
        private UkD positiveInteger = null;

        /// <summary>
        /// Creates a new PositiveIntegerDto wrapper around the given PositiveInteger.
        /// </summary>
        /// <param name="p">A PositiveInteger to encapsulate.</param>
        public PositiveIntegerDto(UkD p)
        {
            // A null p throws NullReferenceException here rather than ArgumentNullException, so
            // callers catching the latter will not see it.
            if (null == p)
            {
                throw new NullReferenceException("P is null");
            }

            // Construction is accepted only when p.b() returns exactly 1; any other result, not
            // only zero or a negative, is rejected.
            if (1 != p.b())
            {
                throw new ArgumentException("P is not positive");
            }

            positiveInteger = p;
        }

        /// <summary>
        /// Unwraps the encapsulated value.
        /// </summary>
        /// <returns>The unwrapped value.</returns>
        public int GetValue()
        {
            return positiveInteger.d();
        }

        /// <summary>
        /// Unwraps the PositiveInteger encapsulated by this DTO.
        /// </summary>
        /// <returns>The wrapped PositiveInteger.</returns>
        public UkD GetPositiveInteger()
        {
            return positiveInteger;
        }

        /// <seealso cref="Object.Equals(object)"/>
        public override bool Equals(object other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (other.GetType() != GetType())
            {
                return false;
            }

            // Equality is delegated to UkD.Equals on the wrapped values, so two wrappers are equal
            // exactly when their UkD instances are.
            return positiveInteger.Equals(((PositiveIntegerDto)other).positiveInteger);
        }

        /// <seealso cref="Object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // Hashes the same field Equals compares, keeping equal wrappers in the same hash
            // bucket.
            return positiveInteger.GetHashCode();
        }
    }
}
