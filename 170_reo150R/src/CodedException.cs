/*
 * Exception type that pairs a message with an integer code.
 */
using System;

namespace reo150R
{
    internal sealed class CodedException : Exception
    {
        private int code;

        public CodedException(int code, string message) : base(message)
        {
            this.code = code;
        }
    }
}
