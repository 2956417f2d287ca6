/*
 * A retry hook called per operation and attempt number, and a failure hook that receives the
 * exception.
 */
using System;

namespace QuickBooksAdapter {
    interface IRetryPolicy {
        void Retry(string operation, int attempt);
        void OnFailure(Exception error, int attempt);
    }
}
