/*
 * Exception carrying a numeric code, handed with its message to ExceptionBase.
 */
namespace App.Keyed
{
    internal sealed class CodedIOException : ExceptionBase
    {
        public CodedIOException(int code, string message)
            : base(code, message)
        {
        }
    }
}
