/*
 * Declares a sealed subclass of Ze whose two constructors pass an integer code and message
 * straight to the matching base constructors.
 */
using System;

namespace lanmeTia
{
    internal sealed class CodedErrorException : Ze
    {
        internal CodedErrorException(int code, string message) : base(code, message)
        {
        }

        /// <summary>
        /// Same as above, but also passes the wrapped exception first.
        /// </summary>
        internal CodedErrorException(Exception innerException, int code, string message) : base(innerException, code, message)
        {
        }
    }
}
