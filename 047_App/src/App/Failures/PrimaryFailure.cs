/*
 * Sealed exception type whose constructors pass an integer code and message unchanged to the
 * CodedException base.
 */
using System;

using Microsoft.Win32;

using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;



using System.Runtime.CompilerServices;

namespace App.Failures {
    internal sealed class PrimaryFailure : CodedException {
        internal PrimaryFailure(int code, string message)
            : base(code, message)
        {
        }

        /// <summary>
        /// Wraps an underlying exception while forwarding the same code and message.
        /// </summary>
        internal PrimaryFailure(Exception inner, int code, string message)
            : base(inner, code, message)
        {
        }
    }
}
