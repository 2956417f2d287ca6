/*
 * Error type built only from a code and message, both handed straight to Wys.
 */
namespace dcp220h
{
    internal class CodedError : Wys
    {
        public CodedError(int code, string message) : base(code, message)
        {
        }
    }
}
