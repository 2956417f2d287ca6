/*
 * Signals the stages of an operation: begin, progress, completion, failure, error and
 * cancellation.
 */
using System;

namespace BigQueryConnector
{
    internal interface ILifecycle
    {
        void OnBegin();
        void SignalCompletion();
        void SetFailure(Exception error);
        void SetError(Exception error);
        void OnProgress();
        void MarkCancelled();
    }
}
