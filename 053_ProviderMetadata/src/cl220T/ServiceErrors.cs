/*
 * Two error types that pass an integer code, a message or both straight to the Vub base
 * constructors and add no behavior of their own.
 */
using System.Xml.Serialization;
using evdefen.util;
using evdefen.util.agents;
using System.Web;

namespace cl220T {
  /// <summary>
  /// Only the code-and-message constructor exists here, so callers must always supply both values.
  /// </summary>
  internal class CodedServiceError : Vub {
    public CodedServiceError(int code, string message) : base(code, message) {
    }
  }

  internal class ServiceError : Vub {
    public ServiceError() : base(0) {
    }

    public ServiceError(int code, string message) : base(code, message) {
    }

    public ServiceError(string message) : base(message) {
    }
  }
}
