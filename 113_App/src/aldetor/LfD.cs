/*
 * Lfv subtype whose sole constructor passes code and message to Lfv.
 */
namespace aldetor
{
    internal class LfD : Lfv
    {
        public LfD(int code, string message)
            : base(code, message)
        {
        }
    }
}
