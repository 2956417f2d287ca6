/*
 * Two internal classes derive from Lbd and pass their constructor arguments straight to its
 * constructors: a code with a message, or a message alone, with no other logic.
 */
namespace mivaNix
{

    internal class CodedException : Lbd
    {

        public CodedException(int code, string message) : base(code, message)
        {
        }
    }

    internal class GeneralException : Lbd
    {

        public GeneralException() : base(0)
        {
        }

        public GeneralException(int code, string message) : base(code, message)
        {
        }

        public GeneralException(string message) : base(message)
        {
        }
    }
}
