/*
 * Sealed um subclass that passes its integer code and message, plus any inner exception, straight
 * to um.
 */
namespace eg220n {
    internal sealed class StatusCodeException : um {
        internal StatusCodeException(int code, string message) : base(code, message) {}
        internal StatusCodeException(System.Exception inner, int code, string message) : base(inner, code, message) {}
    }
}
