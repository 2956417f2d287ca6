/*
 * A second sealed CodedException subclass with the same two constructors as PrimaryFailure,
 * forwarding an integer code and message straight to the base.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Microsoft.Win32;

using System.Security.Permissions;
using System.Security.Policy;


using System.Runtime.CompilerServices;

namespace App.Failures {
    internal sealed class SecondaryFailure : CodedException {
        internal SecondaryFailure(int code, string message)
            : base(code, message)
        {
        }

        /// <summary>
        /// Overload for wrapping a caught exception, with arguments in the same order as the base
        /// constructor.
        /// </summary>
        internal SecondaryFailure(Exception inner, int code, string message)
            : base(inner, code, message)
        {
        }
    }
}
