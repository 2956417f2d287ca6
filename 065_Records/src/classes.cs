/*
 * Two error types that add no state and pass their constructor arguments unchanged to ErrorBase.
 */
namespace Records
{
    class CodedError : ErrorBase
    {
        public CodedError(int code, string message) : base(code, message) { }
    }
    class GenericError : ErrorBase
    {
        /// <summary>
        /// The parameterless form passes a fixed 0 to ErrorBase.
        /// </summary>
        public GenericError() : base(0) { }

        public GenericError(int code, string message) : base(code, message) { }

        public GenericError(string message) : base(message) { }
    }
}
