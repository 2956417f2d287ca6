/*
 * An exception type built on pqS with three constructors that forward to the base; the
 * parameterless one passes only 0.
 */
using nortedex;

namespace nortedex {
    internal class GeneralException : pqS {
        public GeneralException() : base(0) {}
        public GeneralException(int error_number, string error_message) : base(error_number, error_message) {}
        public GeneralException(string error_message) : base(error_message) {}
    } // GeneralException
} // nortedex
