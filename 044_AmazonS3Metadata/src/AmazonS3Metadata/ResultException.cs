/*
 * A sealed exception visible only inside its assembly that adds no members and passes its integer
 * code, message and optional inner exception straight to CodedException.
 */
using System;

namespace AmazonS3Metadata {
    internal sealed class ResultException : CodedException {
        /// <summary>Basic class constructor</summary>
        internal ResultException(int code, string message) : base(code, message) {}
        /// <summary>Basic class constructor</summary>
        internal ResultException(System.Exception inner, int code, string message) : base(inner, code, message) {}
    }
}
