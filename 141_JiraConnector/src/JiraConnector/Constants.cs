/*
 * Numeric values stored as long, so UInt32.MaxValue fits as 4294967295.
 */
using System;

namespace JiraConnector
{
    internal sealed class Constants
    {
        public static long Zero = 0;
        public static long MaxUInt32 = UInt32.MaxValue;
        public static long One = 1;
    }
}
