/*
 * Declares two sealed exception types that add no members to CodedException, so only their type
 * lets a catch clause tell them apart; each constructor passes its code, message and optional
 * inner exception unchanged to the base.
 */
using System;

namespace AccessDataProvider {
    internal sealed class FirstCodedException : CodedException {
        internal FirstCodedException(int code, string message) : base(code, message) {
        }

        /// <summary>
        /// The inner exception comes first here, ahead of code and message, in the same order as
        /// the base constructor it calls.
        /// </summary>
        internal FirstCodedException(Exception inner, int code, string message) : base(inner, code, message) {
        }
    }

    internal sealed class SecondCodedException : CodedException {
        internal SecondCodedException(int code, string message) : base(code, message) {
        }

        internal SecondCodedException(Exception inner, int code, string message) : base(inner, code, message) {
        }
    }
}
