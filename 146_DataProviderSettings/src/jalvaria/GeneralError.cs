/*
 * KVK subclass whose constructors hand a code, a message or both to the base.
 */
namespace jalvaria
{
    class GeneralError : KVK
    {
        /// <summary>
        /// With no arguments, the base gets code 0.
        /// </summary>
        public GeneralError()
            : base(0)
        {
        }

        public GeneralError(int code, string message)
            : base(code, message)
        {
        }

        public GeneralError(string message)
            : base(message)
        {
        }
    }
}
