/*
 * Passes a numeric code and message unchanged to vfZ.
 */
namespace weldano
{
    internal class CodedError : vfZ
    {
        public CodedError(int code, string message) : base(code, message)
        {
        }
    }
}
