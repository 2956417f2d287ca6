/*
 * Relates two tables: the result is true when either is null, or when either table's x() matches
 * the other's i() by cwn.@is.
 */
namespace eg220n
{
    internal sealed class EVl : EVI
    {
        public bool lC(ERZ first, ERZ second)
        {
            bool firstMatches, secondMatches, result;
            // Both must be present for the name comparison, and a missing table counts as a match
            // rather than a failure.
            bool skip = first != null && second != null;
            if (!skip)
            {
                result = true;
            }
            else
            {
                firstMatches = cwn.@is(first.x(), second.i());
                secondMatches = cwn.@is(second.x(), first.i());
                result = firstMatches ? true : secondMatches;
            }
            return result;
        }
    }
}
