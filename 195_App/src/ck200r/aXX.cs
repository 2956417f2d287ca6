/*
 * Provides one predicate, d, which takes no input and always returns false.
 */
using System;

namespace ck200r
{
    internal static class aXX
    {
        public static bool d()
        {
            return false;
        }
    }
}
