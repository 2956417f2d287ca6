/*
 * Two error types derived from lSf whose constructors only pass their arguments, or a fixed zero,
 * on to lSf's constructors.
 */
namespace rfo150L
{
    internal class CodedDriverError : lSf
    {
        public CodedDriverError(int code, string message) : base(code, message)
        {
        }
    }

    internal class GeneralDriverError : lSf
    {
        /// <summary>
        /// The parameterless form passes the code zero and no message text.
        /// </summary>
        public GeneralDriverError() : base(0)
        {
        }

        public GeneralDriverError(int code, string message) : base(code, message)
        {
        }

        public GeneralDriverError(string message) : base(message)
        {
        }
    }
}
