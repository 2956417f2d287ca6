/*
 * Defines an element type with no members of its own; constructors just forward a parent to the
 * base.
 */
using EvdeFen.AmazonS3;
using EvdeFen.AmazonS3.Metadata;

namespace sx220t {
    internal class ExtendedElement : tcK {
        /// <summary>
        /// Chains to the other constructor, passing a null parent.
        /// </summary>
        public ExtendedElement() : this((twI)null) {
        }
        public ExtendedElement(twI parent) : base((tcc)parent) {
        }
    }
}
