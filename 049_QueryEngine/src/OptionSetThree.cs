/*
 * Holds four public boolean flags; only Readable starts true, and the rest start false.
 */
namespace QueryEngine {
    internal sealed class OptionSetThree {
        public bool Readable = true;
        public bool Writable = false;
        public bool Nullable = false;
        public bool Searchable = false;

    }
}
