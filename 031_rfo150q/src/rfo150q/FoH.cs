/*
 * A plain holder for two strings and two flags, which default to empty and false.
 */
using System;
using rfo150q.rfp120q;

namespace rfo150q
{
    sealed class FoH
    {
        public String R = "";
        public String Y = "";
        public bool f = false;
        public bool K = false;
    }
}
