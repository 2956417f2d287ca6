/*
 * A sealed internal exception built like ResultException but as a distinct type, so a catch clause
 * can tell it apart; its constructors forward the code, message and inner exception to
 * CodedException.
 */
using System;

namespace AmazonS3Metadata {
    internal sealed class StatusException : CodedException {
        /// <summary>Basic class constructor</summary>
        internal StatusException(int code, string message) : base(code, message) {}
        /// <summary>Basic class constructor</summary>
        internal StatusException(System.Exception inner, int code, string message) : base(inner, code, message) {}
    }
}
