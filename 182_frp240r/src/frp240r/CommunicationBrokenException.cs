/*
 * Exception whose base message is the given text or, when that is null, a fixed two-sentence
 * default built by d.
 */
using System;

namespace frp240r
{
    sealed class CommunicationBrokenException : Exception
    {
        public CommunicationBrokenException(string message) : base(d(message))
        {
        }

        public static string d(string m)
        {
            return m != null ? m : string.Format("{0} {1}", "Communication with server broken.", "Unrecognizable or wrong message.");
        }
    }
}
