/*
 * An error type that passes a numeric code and a message to its yBM base.
 */
namespace cw160O {
    internal class CodedError : yBM {
        public CodedError(int code, string message) : base(code, message) {
        }
    }
}
