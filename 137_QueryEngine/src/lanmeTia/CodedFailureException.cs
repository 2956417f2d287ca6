/*
 * Sealed Ze subclass, structurally identical to CodedErrorException; each constructor adds nothing
 * beyond forwarding its arguments to Ze.
 */
using System;

namespace lanmeTia
{
    internal sealed class CodedFailureException : Ze
    {
        internal CodedFailureException(int code, string message) : base(code, message)
        {
        }

        /// <summary>
        /// Takes the causing exception first, then code and message.
        /// </summary>
        internal CodedFailureException(Exception innerException, int code, string message) : base(innerException, code, message)
        {
        }
    }
}
