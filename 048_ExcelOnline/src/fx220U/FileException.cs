/*
 * Defines an exception type that passes a numeric code and message unchanged to DUC.
 */
using fx220U;

namespace fx220U {
  internal class FileException : DUC {
    public FileException(int code, string message) : base(code, message) {}
  }
}
