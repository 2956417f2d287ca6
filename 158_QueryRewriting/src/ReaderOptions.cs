/*
 * Declares a type with no state and only a public parameterless constructor.
 */
using QueryRewriting;

namespace QueryRewriting {
    internal class ReaderOptions {
        public ReaderOptions() {
        }
    }
}
