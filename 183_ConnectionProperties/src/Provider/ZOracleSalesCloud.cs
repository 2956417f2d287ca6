/*
 * Defines two internal error types deriving from ProviderError, which only forward a code and/or
 * message to base constructors and add nothing else.
 */
namespace Provider
{
    internal class CodedError : ProviderError
    {
        public CodedError(int code, string message) : base(code, message)
        {
        }
    }

    internal class OperationError : ProviderError
    {
        /// <summary>
        /// Passes 0 as the base constructor's sole argument.
        /// </summary>
        public OperationError() : base(0)
        {
        }

        public OperationError(int code, string message) : base(code, message)
        {
        }

        public OperationError(string message) : base(message)
        {
        }
    }
}
