/*
 * A sealed EdiDocument subtype that passes both constructor arguments to its base.
 */
namespace QueryRewriting {
    internal sealed class KeyedPair : EdiDocument {
        public KeyedPair(object b, object k) : base(b, k) {
            // Runs after the base constructor, always with the argument 1.
            Initialize(1);
        }
    }
}
