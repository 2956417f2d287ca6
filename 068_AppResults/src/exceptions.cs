/*
 * Two error types derived from ErrorBase, whose constructors add no state and only pass codes and
 * messages to ErrorBase.
 */
namespace App.Results
{
    class CodedError : ErrorBase
    {
        public CodedError(int code, string message) : base(code, message)
        {
        }
    }

    class GenericError : ErrorBase
    {
        /// <summary>
        /// Passes 0 as the only base argument, so no message is given.
        /// </summary>
        public GenericError() : base(0)
        {
        }

        public GenericError(int code, string message) : base(code, message)
        {
        }

        public GenericError(string message) : base(message)
        {
        }
    }
}
