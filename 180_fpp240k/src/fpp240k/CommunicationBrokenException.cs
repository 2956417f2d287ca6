/*
 * Exception whose message is the text it is given, or a fixed two-sentence text when that text is
 * null; K is static so the base constructor call can use it.
 */
using System;

namespace fpp240k
{
    internal sealed class CommunicationBrokenException : Exception
    {
        public CommunicationBrokenException(string message) : base(K(message))
        {
        }

        public static string K(string message)
        {
            return (message != null) ? message : string.Format("{0} {1}", "Communication with server broken.", "Unrecognizable or wrong message.");
        }
    }
}
