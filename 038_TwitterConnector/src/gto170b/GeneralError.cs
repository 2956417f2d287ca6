/*
 * Error type with three constructors, each forwarding its arguments to Jwb.
 */
namespace gto170b
{
    internal class GeneralError : Jwb
    {
        /// <summary>
        /// Passes zero as the code.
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
