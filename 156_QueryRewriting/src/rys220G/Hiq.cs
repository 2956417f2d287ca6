/*
 * Mutable record of four strings and two integers; E starts at 16 and O at null.
 */
using System;

namespace rys220G
{
    sealed class Hiq
    {
        public int E = 16;
        public String H = "";
        public String B = "";
        public String O = null;
        public String I = "";
        public int b = 0;
    }
}
