using System;

namespace QueryEngine {
  /// <summary>
  /// Exception type for schema load failures, carrying the code and message through to
  /// SinkException.
  /// </summary>
  internal class SchemaLoadException : SinkException {
    public SchemaLoadException(string code, string message, Exception inner) : base(code, message, inner) {
    }
  }
}
