/*
 * Holds a replaceable static ErrorHandler. GetInstance installs a NullErrorHandler when none is
 * set. The base Fail throws ParseException, and subclasses may override it.
 */
namespace DataProvider {
    internal abstract class ErrorHandler {
        public static ErrorHandler Current;
        public static ErrorHandler GetInstance() {
            ErrorHandler handler;
            bool missing = (Current == null);
            if (missing) {
                Current = new NullErrorHandler();
            }
            handler = Current;
            return handler;
        }
        public virtual void Fail(string message) {
            throw new ParseException(message);
        }
        public abstract void Close();
    }
}
