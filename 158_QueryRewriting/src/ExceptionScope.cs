/*
 * Scope object with no behaviour. Begin returns a fresh instance, and IsHandled and Filter return
 * false. Log and Dispose do nothing, and LogAndRethrow only throws the exception it is given.
 */
using System;
using System.Data.Common;

namespace QueryRewriting {
    internal class ExceptionScope : IDisposable {
        private ExceptionScope(ExceptionScope outer) {}
        public bool IsHandled() { return false; }
        public static ExceptionScope Begin() { return new ExceptionScope(null); /* NOOP */ }
        public static bool Filter(Exception e) { return false; }
        public static void Log(Exception e) { /* NOOP */ }
        public static void LogAndRethrow(Exception e) { Log(e); throw e; }
        public void Dispose() { /* NOOP */ }
    }
}
