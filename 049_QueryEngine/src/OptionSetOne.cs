/*
 * Holds five public boolean flags; IsEnabled and AllowNull start true and the others false.
 */
namespace QueryEngine {
    internal sealed class OptionSetOne {
        public bool IsEnabled = true;
        public bool IsStrict = false;
        public bool AllowNull = true;
        public bool IsCached = false;
        public bool IsDirty = false;
    }
}
