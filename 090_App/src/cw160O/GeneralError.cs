/*
 * An error type derived from yBM that can be built from a code and message, a message alone, or
 * nothing.
 */
namespace cw160O {
    internal class GeneralError : yBM {
        /// <summary>
        /// With no arguments, the base is given zero as the code.
        /// </summary>
        public GeneralError() : base(0) {
        }
        public GeneralError(int code, string message) : base(code, message) {
        }
        public GeneralError(string message) : base(message) {
        }
    }
}
