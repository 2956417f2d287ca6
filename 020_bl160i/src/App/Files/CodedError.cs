/*
 * A sealed error type that hands its numeric code and message to ErrorBase.
 */
namespace App.Files
{
    internal sealed class CodedError : ErrorBase
    {
        public CodedError(int code, string message) : base(code, message)
        {
        }
    }
}
