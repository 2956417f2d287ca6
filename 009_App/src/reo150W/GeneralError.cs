/*
 * Error type whose constructors each forward their arguments to UkU; the parameterless one
 * supplies code 0.
 */
namespace reo150W
{
    class GeneralError : UkU
    {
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
