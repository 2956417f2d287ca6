using System;

namespace QueryEngine
{
    /// <summary>
    /// Exception that carries an error code.
    /// </summary>
    internal sealed class WrappedCodedException : CodecException
    {
        #region Constructors

        /// <summary>
        /// This method initializes this exception.
        /// </summary>
        /// <param name="code">An integer error code for the exception.</param>
        /// <param name="message">A message that describes the error.</param>
        internal WrappedCodedException(int code, string message) : base(code, message)
        {
        }

        /// <summary>
        /// This method initializes this exception with the specified values.
        /// </summary>
        /// <param name="ex">The inner exception that caused this exception.</param>
        /// <param name="code">The error code for this error.</param>
        /// <param name="message">The message for this error.</param>
        internal WrappedCodedException(Exception ex, int code, string message) : base(ex, code, message)
        {
        }

        #endregion
    }
}
