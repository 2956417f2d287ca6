/*
 * Fans every trace call out to two targets. The TracingWriter in tracer always receives the call
 * first, and the PZO in secondary receives the same arguments afterward, but only when it is
 * non-null. Because the calls run in sequence, an exception from tracer ends the call before
 * secondary sees it. GetResult is the exception to the fan-out: it returns only the writer's text.
 * Close shuts down both targets. No state is kept beyond the two references.
 */
using System;


namespace Compression
{
    class CompositeTracer : ExecutionTracer
    {
        public void BeginQuery(IStatement statement, string description, bool newQuery, int instance)
        {
            // tracer is dereferenced without a check, so it must be set before any call is made.
            // Only secondary is optional.
            tracer.BeginQuery(statement, description, newQuery, instance);

            // The same null test on secondary is repeated in every forwarding method below, in the
            // same order: tracer first, then secondary.
            bool noSecondary = secondary == null;

            if (!noSecondary)
            {
                secondary.BeginQuery(statement, description, newQuery, instance);
            }
        }

        public void BeginOperation(IStatement statement, string description)
        {
            tracer.BeginOperation(statement, description);

            bool noSecondary = secondary == null;

            if (!noSecondary)
            {
                secondary.BeginOperation(statement, description);
            }
        }

        public void BeginSlice(IStatement statement, string description, int instance)
        {
            tracer.BeginSlice(statement, description, instance);

            bool noSecondary = secondary == null;

            if (!noSecondary)
            {
                secondary.BeginSlice(statement, description, instance);
            }
        }

        public void BeginOperation(IOperation operation, string description)
        {
            tracer.BeginOperation(operation, description);

            bool noSecondary = secondary == null;

            if (!noSecondary)
            {
                secondary.BeginOperation(operation, description);
            }
        }

        public void BeginNamedOperation(string description)
        {
            tracer.BeginNamedOperation(description);

            bool noSecondary = secondary == null;

            if (!noSecondary)
            {
                secondary.BeginNamedOperation(description);
            }
        }

        public void EndLevel(Exception error, IResultReader reader)
        {
            tracer.EndLevel(error, reader);

            bool noSecondary = secondary == null;

            if (!noSecondary)
            {
                secondary.EndLevel(error, reader);
            }
        }

        public void LogMessage(string message, LogLevel level)
        {
            tracer.LogMessage(message, level);

            bool noSecondary = secondary == null;

            if (!noSecondary)
            {
                secondary.LogMessage(message, level);
            }
        }

        public void LogMessage(int ordinal, string message)
        {
            tracer.LogMessage(ordinal, message);

            bool noSecondary = secondary == null;

            if (!noSecondary)
            {
                secondary.LogMessage(ordinal, message);
            }
        }

        public void LogEvaluation(HPu result, DiagnosticKind level)
        {
            tracer.LogEvaluation(result, level);

            bool noSecondary = secondary == null;

            if (!noSecondary)
            {
                secondary.LogEvaluation(result, level);
            }
        }

        public void LogParameters(IStatement statement)
        {
            tracer.LogParameters(statement);

            bool noSecondary = secondary == null;

            if (!noSecondary)
            {
                secondary.LogParameters(statement);
            }
        }

        public void MarkQueryExecution()
        {
            tracer.MarkQueryExecution();

            bool noSecondary = secondary == null;

            if (!noSecondary)
            {
                secondary.MarkQueryExecution();
            }
        }

        public string GetResult()
        {
            // Output from secondary is never consulted, so the returned text comes from the writer
            // alone.
            string result = tracer.GetResult();

            return result;
        }

        public void Close()
        {
            tracer.Close();

            bool noSecondary = secondary == null;

            if (!noSecondary)
            {
                secondary.Close();
            }
        }

        /// <summary>
        /// Primary target. Every call reaches it first, and its GetResult text is the only text
        /// this class returns.
        /// </summary>
        private TracingWriter tracer;
        /// <summary>
        /// Optional second target. When it is null, each method skips it and only tracer is called.
        /// </summary>
        private PZO secondary;
    }
}
