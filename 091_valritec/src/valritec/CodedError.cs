/*
 * Error type whose constructors hand code and message to AUe.
 */
namespace valritec
{
    internal class CodedError : AUe
    {
        /// <summary>
        /// Passes zero as the code.
        /// </summary>
        public CodedError() : base(0) { return; }
        public CodedError(int code, string message) : base(code, message) { return; }
        public CodedError(string message) : base(message) { return; }
    }
}
