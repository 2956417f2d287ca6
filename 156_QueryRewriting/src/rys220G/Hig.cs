/*
 * Pairs a name q with an integer H; the only constructor sets both.
 */
using System;
using System.Runtime.CompilerServices;

namespace rys220G
{
    sealed class Hig
    {
        public int H = -1;
        public String q = null;

        public Hig(String name, int value) { this.q = name; this.H = value; }
    }
}
