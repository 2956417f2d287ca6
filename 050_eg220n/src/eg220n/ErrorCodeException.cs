/*
 * Sealed um subclass whose two constructors forward a code, a message and, optionally, an inner
 * exception to um.
 */
namespace eg220n {
    internal sealed class ErrorCodeException : um {
        internal ErrorCodeException(int code, string message) : base(code, message) {}
        internal ErrorCodeException(System.Exception inner, int code, string message) : base(inner, code, message) {}
    }
}
