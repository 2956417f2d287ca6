/*
 * Exception type built from a code with a message, a message alone, or nothing.
 */
namespace eo160p {
  internal class ProtocolEngineException : Bfk {
    /// <summary>
    /// Passes code zero to the base.
    /// </summary>
    public ProtocolEngineException() : base(0) {
    }
    public ProtocolEngineException(int code, string message) : base(code, message) {
    }
    public ProtocolEngineException(string message) : base(message) {
    }
  }
}
