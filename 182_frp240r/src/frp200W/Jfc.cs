using System;

namespace frp200W
{
    /// <summary>
    /// Wraps an element that must be non-null and positive.
    /// </summary>
    internal sealed class Jfc : Jfo
    {
        /// <summary>
        /// Assigned only in the constructor, so after construction it always holds a non-null
        /// element that passed the sign test.
        /// </summary>
        private JEn inner = null;

        /// <summary>
        /// Initializes a new instance of the Jfc class with the specified element.
        /// </summary>
        /// <param name="b">The element to wrap.</param>
        /// <exception cref="NullReferenceException">Thrown when the provided element is null.</exception>
        /// <exception cref="ArgumentException">Thrown when the provided element is not positive.</exception>
        public Jfc(JEn b)
        {
            // The null check must run first, because the sign test below calls V() on the element.
            if (b == null)
            {
                throw new NullReferenceException("P is null");
            }

            // Only a sign result of exactly 1 passes, so zero, negative or any other value from
            // V() is rejected before the element is stored.
            if (b.V() != 1)
            {
                throw new ArgumentException("P is not positive");
            }

            inner = b;
        }

        /// <summary>
        /// Gets the integer value of the wrapped element.
        /// </summary>
        /// <returns>The integer value of the wrapped element.</returns>
        public int WC()
        {
            int num = inner.Q();
            return num;
        }

        /// <summary>
        /// Gets the wrapped element.
        /// </summary>
        /// <returns>The wrapped <see cref="JEn"/> instance.</returns>
        public JEn Q()
        {
            JEn k = inner;
            return k;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current <see cref="Jfc"/> object.
        /// </summary>
        /// <param name="obj">The object to compare with the current <see cref="Jfc"/> object.</param>
        /// <returns>true if the specified object is equal to the current <see cref="Jfc"/> object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(null, obj))
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact type comparison; the class is sealed, so this rejects any object that is not a
            // Jfc.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            // Equality is delegated entirely to the wrapped element's own Equals.
            return inner.Equals(((Jfc)obj).inner);
        }

        /// <summary>
        /// Serves as the default hash function.
        /// </summary>
        /// <returns>A hash code for the current <see cref="Jfc"/> object.</returns>
        public override int GetHashCode()
        {
            // Uses the same wrapped element that Equals compares, so two equal wrappers always
            // give the same hash code.
            int hashCode = inner.GetHashCode();
            return hashCode;
        }
    }
}
