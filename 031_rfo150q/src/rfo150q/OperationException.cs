/*
 * Carries a numeric code and message, handing both unchanged to Fwr.
 */
namespace rfo150q
{
    internal class OperationException : Fwr
    {
        public OperationException(int code, string message)
            : base(code, message)
        {
        }
    }
}
