/*
 * Pairs a token header with its decoded text.
 */
namespace djo160V
{
    internal class TdsTextToken
    {
        public  TdsTokenHeader Header;
        public  string Text;
    }
}
