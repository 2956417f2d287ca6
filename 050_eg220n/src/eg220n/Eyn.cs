/*
 * Pairs an integer with a `Type`. Two shared static instances exist: `s` holds 0 and `Q` holds 1,
 * and both have a null type.
 */
using System;

namespace eg220n
{
    internal class Eyn
    {
        public readonly int k;
        public readonly Type S;

        public Eyn(int a, Type d)
        {
            k = a;
            S = d;
        }

        public static Eyn s = new Eyn(0, null);

        public static Eyn Q = new Eyn(1, null);
    }
}
