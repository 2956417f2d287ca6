/*
 * Defines an exception type whose constructors pass a code and message, a message alone, or code 0
 * to DUC.
 */
using fx220U;

namespace fx220U {
    internal class ServiceException : DUC {
        /// <summary>Default constructor</summary>
        public ServiceException() : base(0) { }

        /// <summary>Parameterized constructor</summary>
        public ServiceException(int code, string message) : base(code, message) { }
        /// <summary>Parameterized constructor</summary>
        public ServiceException(string message) : base(message) { }
    }
}
