/*
 * Value struct of public fields: four strings, an int and a Type.
 */
using System;

namespace aldetor
{
    internal struct Lpv
    {
        public string h;
        public string K;
        public string T;
        public int J;
        public Type ced;
        public string B;
    }
}
