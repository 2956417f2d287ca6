/*
 * Holds data in public fields. The constructor stores the given id in a and starts O at 1, and
 * every other field keeps its default.
 */
namespace owo240q
{
    using System;
    using RDX = NBW;

    internal class NBX
    {
        public string d;
        public int a;
        public int M;
        public int J;
        public int Q;
        public int G;
        public int O;
        public RDX j;
        public Exception F;
        public uB A;

        public NBX(int id)
        {
            a = id;
            O = 1;
        }
    }
}
