/*
 * Exception type that passes a numeric code and message unchanged to Bfk.
 */
namespace eo160p {
  internal class EngineException : Bfk {
    public EngineException(int code, string message) : base(code, message) {
    }
  }
}
