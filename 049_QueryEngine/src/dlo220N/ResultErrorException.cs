/*
 * Exception type whose three constructors each pass straight through to a base constructor, adding
 * nothing of their own.
 */
namespace dlo220N {
    internal class ResultErrorException : fRo {
        /// <summary>
        /// Passes zero as the error code.
        /// </summary>
        public ResultErrorException()
            : base(0) {
        }

        public ResultErrorException(int errc, string desc)
            : base(errc, desc) {
        }

        public ResultErrorException(string fileName)
            : base(fileName) {
        }
    }
}
