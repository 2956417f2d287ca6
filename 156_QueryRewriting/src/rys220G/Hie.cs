/*
 * Subclass of lJ holding one string-to-string Pdb map, which xd clears by setting it to null.
 */
using System;
using System.Runtime.CompilerServices;

namespace rys220G
{
    sealed class Hie : lJ
    {
        public void xd()
        {
            this.m = null;
        }

        public Pdb<String, String> m = null;
    }
}
