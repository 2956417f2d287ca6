/*
 * Sealed nQ subtype that adds no members of its own, passing a code, a message and an optional
 * inner Exception to nQ.
 */
using System;

namespace cao220y
{
    internal sealed class Wl : nQ
    {
        internal Wl(int code, string message) : base(code, message)
        {
        }

        internal Wl(Exception innerException, int code, string message) : base(innerException, code, message)
        {
        }
    }
}
