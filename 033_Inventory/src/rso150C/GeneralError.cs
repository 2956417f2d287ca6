/*
 * Error type with three constructor forms, each forwarding its arguments to Jow.
 */
namespace rso150C
{
    internal class GeneralError : Jow
    {
        /// <summary>
        /// The parameterless form passes zero to the base constructor.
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
