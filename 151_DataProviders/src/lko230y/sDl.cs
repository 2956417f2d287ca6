/*
 * Holds a single static method, R, which returns false on every call.
 */
using System.Collections.Concurrent;
using System.Management;
using System.Runtime.CompilerServices;

namespace lko230y
{
    static class sDl
    {
        public static bool R()
        {
            return false;
        }
    }
}
