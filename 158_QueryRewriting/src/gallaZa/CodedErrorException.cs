/*
 * Defines an exception whose code and message are passed straight to the MJt constructor.
 */
namespace gallaZa
{
    using System.Runtime.CompilerServices;
    internal class CodedErrorException : MJt
    {
        public CodedErrorException(int code, string message) : base(code, message)
        {
        }
    }
}
