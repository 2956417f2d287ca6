/*
 * Passes an error code and message unchanged to PgpException.
 */
namespace ConnectionProperties
{
    internal class SmimeException : PgpException
    {
        internal SmimeException(int a, string b) : base(a, b)
        {
        }
    }
}
