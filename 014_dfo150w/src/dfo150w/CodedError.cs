/*
 * Error type whose code and message go unchanged to the NhG base.
 */
namespace dfo150w {
    internal class CodedError : NhG {
        public CodedError(int code, string message) : base(code, message) {
        }
    }
}
