/*
 * Error type whose only constructor hands a code and message to Jow.
 */
namespace rso150C
{
    internal class CodedError : Jow
    {
        public CodedError(int code, string message) : base(code, message)
        {
        }
    }
}
