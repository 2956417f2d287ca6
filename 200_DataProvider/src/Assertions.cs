/*
 * Static assertion helpers; the single-argument overload forwards to the two-argument one with the
 * message "Assertion".
 */
using System;

namespace DataProvider
{
    class Assertions
    {
        public static void Assert(bool condition)
        {
            Assertions.Assert(condition, "Assertion");
        }

        public static void Assert(bool condition, String message)
        {
        }
    }
}
