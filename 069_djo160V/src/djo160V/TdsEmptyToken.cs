/*
 * Token class with no data; its only constructor takes no arguments and does nothing.
 */
namespace djo160V
{
    #pragma warning disable 1591
    internal class TdsEmptyToken
    {
        public TdsEmptyToken()
        {
        }
    }
}
#pragma warning restore 1591
