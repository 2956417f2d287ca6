/*
 * An exception type built on pqS that takes only an error number and message, both passed to the
 * base.
 */
using nortedex;

namespace nortedex {
    internal class CodedException : pqS {
        public CodedException(int error_number, string error_message) : base(error_number, error_message) {}
    } // CodedException
} // nortedex
