/*
 * Holds two string-keyed sorted collections of CPs.lP values, an integer starting at -1 and an
 * empty string, with no behavior of its own.
 */
using System.Collections.Generic;

namespace dno150W
{
    internal sealed class CPD
    {
        internal SortedDictionary<string, CPs.lP> Q = new SortedDictionary<string, CPs.lP>();
        internal SortedDictionary<string, CPs.lP> S = new SortedDictionary<string, CPs.lP>();
        internal int j = -1;
        internal string T = "";
    }
}
