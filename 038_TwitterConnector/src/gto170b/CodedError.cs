/*
 * Error type whose only constructor passes a code and message to Jwb.
 */
namespace gto170b
{
    internal class CodedError : Jwb
    {
        public CodedError(int code, string message) : base(code, message)
        {
        }
    }
}
