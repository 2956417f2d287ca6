using System;

namespace ProviderMetadata {
  /// <summary>
  /// An exception that carries an error code.
  /// </summary>
  internal sealed class CodedErrorException : CodedException {
    /// <summary>
    /// Initializes a new instance of the <see cref="CodedErrorException"/> class.
    /// </summary>
    /// <param name="code">The error code.</param>
    /// <param name="message">The error message.</param>
    internal CodedErrorException(int code, string message) : base(code, message) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CodedErrorException"/> class.
    /// </summary>
    /// <param name="innerException">The inner exception.</param>
    /// <param name="code">The error code.</param>
    /// <param name="message">The error message.</param>
    internal CodedErrorException(System.Exception innerException, int code, string message) : base(innerException, code, message) {
    }
  }
}
