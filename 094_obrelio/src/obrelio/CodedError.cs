/*
 * Sealed error type that passes a numeric code and message straight to its base constructor.
 */
namespace obrelio
{
    internal sealed class CodedError : tK
    {
        public CodedError(int code, string message) : base(code, message)
        {
        }
    }
}
