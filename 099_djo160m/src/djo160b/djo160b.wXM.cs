/*
 * Internal error type whose constructors pass a code, a message, or both straight to wXV.
 */
namespace djo160b
{
    internal class GeneralError : wXV
    {
        public GeneralError():base(0)
        {
        }
        public GeneralError(int code, string message):base(code, message)
        {
        }
        public GeneralError(string message):base(message)
        {
        }
    }
}
