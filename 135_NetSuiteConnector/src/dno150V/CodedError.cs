/*
 * Error type that must be built with both a numeric code and a message, both handed to pXa.
 */
namespace dno150V
{
    using System.CodeDom.Compiler;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;

    internal class CodedError : pXa
    {
        public CodedError(int code, string message) : base(code, message)
        {
        }
    }
}
