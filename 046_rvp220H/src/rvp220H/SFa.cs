/*
 * Subclass of SFC that passes both constructor strings unchanged to its base.
 */
using System;

namespace rvp220H
{
    internal class SFa : SFC
    {
        public SFa(
            String first,
            String second)
            : base(first, second)
        {
        }

        internal static Char[] d;
    }
}
