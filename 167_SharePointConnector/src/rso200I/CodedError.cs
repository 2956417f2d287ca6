/*
 * Sealed error type that forwards an integer code and message to its base.
 */
using System.Runtime.CompilerServices;

namespace rso200I
{
    internal sealed class CodedError : RlY
    {
        public CodedError(int code, string message) : base(code, message)
        {
        }
    }
}
