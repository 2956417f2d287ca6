/*
 * Exception subtype passing a numeric code and message to CodedException.
 */
namespace ErrorHandling
{
    internal class CodedErrorException : CodedException
    {
        public CodedErrorException(int code, string message) : base(code, message)
        {
        }
    }
}
