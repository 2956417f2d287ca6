/*
 * Internal error type whose only constructor requires both a code and a message, forwarded to wXV.
 */
namespace djo160b
{
    internal class CodedError : wXV
    {
        public CodedError(int code, string message):base(code, message)
        {
        }
    }
}
