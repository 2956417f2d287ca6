/*
 * Derives from aDK so an error can be built from a numeric code and a message.
 */
namespace eg220n
{
    internal class CodedRequestError : aDK
    {
        public CodedRequestError(int code, string message) : base(code, message)
        {
        }
    }
}
