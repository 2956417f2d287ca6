/*
 * Creates a new lKb on each call to wT.
 */
using cy160x;

namespace cy160x
{
    internal sealed class lKx : we
    {
        public override Ku wT()
        {
            Ku result = new lKb();
            return result;
        }
    }
}
