using System;

namespace QueryRewriting
{
    /// <summary>Exception thrown by query modification part</summary>
    internal partial class ModificationException : System.Exception
    {
        /// <summary>
        /// The kind and payload are fixed at construction.
        /// </summary>
        readonly ModificationException.ModificationErrorKind kind;
        readonly object payload;
        static internal char[] trimChars;

        /// <summary>Initializes a new instance of the <see cref="ModificationException" /> class.</summary>
        /// <param name="errorKind">The error kind.</param>
        /// <param name="value">The related value.</param>
        public ModificationException(ModificationException.ModificationErrorKind errorKind, object value)
        {
            kind = errorKind;
            payload = value;
        }

        /// <summary>Gets the error kind.</summary>
        public ModificationException.ModificationErrorKind GetKind() { var result = kind; return result; }

        /// <summary>Gets the related value.</summary>
        public object GetPayload() { var result = payload; return result; }
        /// <summary>Creates and returns a string representation of the current exception.</summary>
        /// <returns>A string representation of the current exception.</returns>
        public override string ToString()
        {
            // Only the kind appears in the text; the payload and message are not included.
            string result = "Internal query modification error: " + kind;
            return result;
        }
    }
}
