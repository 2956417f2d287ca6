/*
 * Error type deriving from AQN whose only constructor requires both a code and a message.
 */
namespace elremex
{
    class SpecificError : AQN
    {
        public SpecificError(int code, string message) : base(code, message)
        {
        }
    }
}
