/*
 * Error type that forwards its numeric code and message unchanged to UkU's constructor.
 */
namespace reo150W
{
    class CodedError : UkU
    {
        public CodedError(int code, string message) : base(code, message)
        {
        }
    }
}
