/*
 * Error type deriving from AQN, whose three constructors forward a code, a message, or both to AQN
 * constructors.
 */
namespace elremex
{
    class GenericError : AQN
    {
        /// <summary>
        /// Parameterless form passes a code of 0 to the base.
        /// </summary>
        public GenericError() : base(0)
        {
        }

        public GenericError(int code, string message) : base(code, message)
        {
        }

        public GenericError(string message) : base(message)
        {
        }
    }
}
