/*
 * Supplies an ITracer that discards every call: each method does nothing and GetIdentifier returns
 * an empty string. GetInstance exposes one shared instance, while the public constructor still
 * allows separate ones.
 */
using System;
namespace QueryRewriting
{
    internal class NullTracer : ITracer
    {
        /// <summary>
        /// Returns the static instance built by the field initializer, so every caller receives the
        /// same object.
        /// </summary>
        public static NullTracer GetInstance()
        {
            NullTracer tracer = instance;
            return tracer;
        }
        public void BeginOperationWithFlags(ContextHost host, string description, bool flag, int value)
        {
        }
        public void BeginOperation(ContextHost host, string description)
        {
        }
        public void BeginSliceOperation(ContextHost host, string description, int slice)
        {
        }
        public void BeginDataOperation(TableStatement statement, string description)
        {
        }
        public void BeginNamedOperation(string description)
        {
        }
        public void EndOperation(Exception error, Result result)
        {
        }
        public void WriteMessage(string message, TraceLevel level)
        {
        }
        public void WriteSlice(int slice, string message)
        {
        }
        public void WriteEvaluationResult(ErrorReport report, ErrorKind kind)
        {
        }
        public void WriteParameters(ContextHost host)
        {
        }
        public void Flush()
        {
        }
        public string GetIdentifier()
        {
            string identifier = "";
            return identifier;
        }
        public void Reset()
        {
        }
        public NullTracer()
        {
        }
        /// <summary>
        /// Static initialization completes at or before the first access to this field, so
        /// GetInstance never sees it unset.
        /// </summary>
        private static NullTracer instance = new NullTracer();
    }
}
