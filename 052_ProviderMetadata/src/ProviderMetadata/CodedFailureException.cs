using System;

namespace ProviderMetadata {
  /// <summary>
  /// An exception that carries an error code.
  /// </summary>
  internal sealed class CodedFailureException : CodedException {
    /// <summary>
    /// Initializes a new instance of the <see cref="CodedFailureException"/> class.
    /// </summary>
    /// <param name="code">The error code.</param>
    /// <param name="message">The error message.</param>
    internal CodedFailureException(int code, string message) : base(code, message) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CodedFailureException"/> class.
    /// </summary>
    /// <param name="innerException">The inner exception.</param>
    /// <param name="code">The error code.</param>
    /// <param name="message">The error message.</param>
    internal CodedFailureException(System.Exception innerException, int code, string message) : base(innerException, code, message) {
    }
  }
}
