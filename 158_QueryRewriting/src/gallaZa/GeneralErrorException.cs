/*
 * Defines an exception built from nothing, a code with a message, or a message alone, each
 * forwarded unchanged to an MJt constructor.
 */
namespace gallaZa
{
    using System.Runtime.CompilerServices;
    internal class GeneralErrorException : MJt
    {
        public GeneralErrorException() : base(0)
        {
        }

        public GeneralErrorException(int code, string message) : base(code, message)
        {
        }

        public GeneralErrorException(string message) : base(message)
        {
        }
    }
}
