using System;


namespace QueryEngine {
  /// <summary>
  /// Exception that carries an error code.
  /// </summary>
  internal sealed class CodedException : CodecException {
    #region Constructors

    /// <summary>
    /// This constructor creates a new instance of exception.
    /// </summary>
    /// <param name="code">An integer error code for the exception.</param>
    /// <param name="message">A message that describes the error.</param>
    internal CodedException(int code, string message) : base(code, message) {
    }

    /// <summary>
    /// This constructor initializes this exception with the specified values.
    /// </summary>
    /// <param name="ex">The inner exception that caused this exception.</param>
    /// <param name="code">The error code for this error.</param>
    /// <param name="message">The message for this error.</param>
    internal CodedException(Exception ex, int code, string message) : base(ex, code, message) {
    }

    #endregion
  }
}
