using System.Collections;
using System.Collections.Generic;
using QueryRewriting;

namespace QueryRewriting
{
    /// <summary>
    /// <p>Compares strings so that alphabetic case is ignored.</p>
    /// </summary>

    internal class CaseInsensitiveComparer : System.Collections.Generic.IComparer<string>
    {
        public int Compare(string o1, string o2)
        {
            // A null string sorts before any non-null string.
            return string.Compare(o1, o2, true);
        }
    }
}
