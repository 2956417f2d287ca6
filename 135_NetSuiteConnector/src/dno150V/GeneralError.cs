/*
 * Error type built from nothing, from a code and message, or from a message alone, each passed to
 * pXa.
 */
namespace dno150V
{
    using System.CodeDom.Compiler;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;

    internal class GeneralError : pXa
    {
        /// <summary>
        /// Supplies code 0 as the only base argument.
        /// </summary>
        public GeneralError() : base(0)
        {
        }

        public GeneralError(int code, string message) : base(code, message)
        {
        }

        public GeneralError(string message) : base(message)
        {
        }
    }
}
