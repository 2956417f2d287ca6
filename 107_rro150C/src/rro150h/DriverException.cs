/*
 * Exception type whose three constructors forward a code, a message or both to Xaa.
 */
namespace rro150h {
    internal class DriverException : Xaa {
        /// <summary>
        /// Supplies zero as the code when no arguments are given.
        /// </summary>
        public DriverException() : 
                base(0) {
        }

        public DriverException(int code, string message) : 
                base(code, message) {
        }

        public DriverException(string message) : 
                base(message) {
        }
    }
}
