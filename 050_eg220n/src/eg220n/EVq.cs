/*
 * Compares two expressions. The tables from their PC() must first pass EVl.lC, and then either
 * expression's K() must match the other's V() by cwn.@is.
 */
namespace eg220n
{
    internal sealed class EVq : EVn
    {
        public bool ll(EIJ first, EIJ second)
        {
            bool firstMatches, secondMatches, result;
            // lC is true when either PC() is null, so such pairs still go on to the K()/V()
            // comparison.
            bool skip = A.lC(first.PC(), second.PC());
            if (!skip)
            {
                result = false;
            }
            else
            {
                firstMatches = cwn.@is(first.K(), second.V());
                secondMatches = cwn.@is(second.K(), first.V());
                result = firstMatches ? true : secondMatches;
            }
            return result;
        }
        private EVl A = new EVl();
    }
}
