/*
 * Declares a sealed class with three public fields reset by its constructor, and a class holding
 * the platform newline in a static field.
 */
using System;
using dyo150R;

namespace dyo150R
{
    internal sealed class ywB
    {
        public int g = 0;
        public string t = null;
        public yfA<string> R = null;

        public ywB()
        {
            g = 0;
            t = null;
            R = null;
        }
    }

    internal class ywZ
    {
        public static string j = System.Environment.NewLine;
    }
}
