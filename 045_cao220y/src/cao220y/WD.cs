/*
 * Sealed nQ subtype whose two constructors forward a code, a message and an optional inner
 * Exception unchanged to nQ.
 */
using System;

namespace cao220y
{
    internal sealed class WD : nQ
    {
        internal WD(int code, string message) : base(code, message)
        {
        }

        internal WD(Exception innerException, int code, string message) : base(innerException, code, message)
        {
        }
    }
}
