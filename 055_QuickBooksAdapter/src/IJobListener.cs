/*
 * Observes a job through its IContextHolder: job start, stop and completion, and for each step its
 * start, completion and failure. A step failure also carries an exception.
 */
using System;

namespace QuickBooksAdapter {
    interface IJobListener {
        void OnStarted(IContextHolder context);
        void OnStopped(IContextHolder context);
        void OnCompleted(IContextHolder context);
        void OnStepStarted(IContextHolder context, IJobStep step);
        void OnStepCompleted(IContextHolder context, IJobStep step);
        void OnStepFailed(IContextHolder context, IJobStep step, System.Exception error);
    }
}
