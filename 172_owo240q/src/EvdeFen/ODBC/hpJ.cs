/*
 * Holds a set of public fields for one numbered item: the constructor stores the id in n and
 * starts v at 1.
 */
using System;

namespace EVDEFEN.ODBC
{
    internal class hpJ
    {
        public String D;

        public Int32 n;
        public Int32 L;
        public Int32 X;
        public Int32 c;
        public Int32 F;
        public Int32 v;
        public hVd T;
        public Exception m;

        public hpJ(Int32 id)
        {
            this.n = id;
            this.v = 1;
        }
    }
}
