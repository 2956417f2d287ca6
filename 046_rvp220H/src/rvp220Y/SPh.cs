/*
 * Tests whether two solutions match. YD is true when either is null, or when FtU.Pg holds for one
 * solution's C() against the other's E(), in either direction.
 */
namespace rvp220Y
{
    internal sealed class SPh : SPb
    {
        public bool YD(IRe first, IRe second)
        {
            bool result;

            if (null != first && null != second)
            {
                bool firstIsAlias = FtU.Pg(first.C(), second.E()); // first as alias for second
                
                bool secondIsAlias = FtU.Pg(second.C(), first.E());
                
                result = firstIsAlias ? true : secondIsAlias;
            }
            else
            {
                // Null on either side counts as a match, leaving SPC.YP to decide by its own
                // checks.
                result = true;
            }
            
            return result;
        }
    }
}
