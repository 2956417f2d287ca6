/*
 * Two error types forward a code and message, or a message alone, unchanged to tBQ's constructors.
 */
namespace ck150U {
    internal class CodedError : tBQ {

        public CodedError(int code, string message) : base(code, message) {

        }
    }

    internal class GeneralError : tBQ {

        /// <summary>
        /// Passes only 0 to the base, with no message.
        /// </summary>
        public GeneralError() : base(0) {

        }

        public GeneralError(int code, string message) : base(code, message) {

        }

        public GeneralError(string message) : base(message) {

        }
    }

}
