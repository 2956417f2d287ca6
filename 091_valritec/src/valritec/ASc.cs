/*
 * Overrides wL to return a new ASU instance on each call.
 */
namespace valritec
{
    internal sealed class ASc : WU
    {
        public override FR wL()
        {
            FR result = new ASU();
            return result;
        }
    }
}
