/*
 * Declares a sealed, assembly-only error type that hands its code and message to the ErrorBase
 * constructor.
 */
namespace EvdeFen.ODBCm.QuickBooksOnline.Internal {
    internal sealed class InternalError : ErrorBase {
        public InternalError(int code, string message) : base(code, message) {
        }
    }
}
