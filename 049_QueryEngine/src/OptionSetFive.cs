/*
 * Holds five public boolean flags; only Required and Unique start true.
 */
namespace QueryEngine {
    internal sealed class OptionSetFive {
        public bool Required = true;
        public bool Unique = true;
        public bool Indexed = false;
        public bool Computed = false;
        public bool Hidden = false;
    }
}
