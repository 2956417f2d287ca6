/*
 * Observes a workflow's start, completion and cancellation, and row handlers' start, completion or
 * failure with the exception.
 */
using System;

namespace DataProviderSettings {
    internal interface IWorkflowObserver {
        void OnStarted(IStateHolder state);
        void OnCompleted(IStateHolder state);
        void OnCancelled(IStateHolder state);
        void OnRowStarted(IStateHolder state, IRowHandler handler);
        void OnRowCompleted(IStateHolder state, IRowHandler handler);
        void OnRowFailed(IStateHolder state, IRowHandler handler, Exception error);
    }
}
