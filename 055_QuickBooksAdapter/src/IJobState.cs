/*
 * Runnable job state: Start, a running flag, a message, output and error record lists, result
 * columns and the last exception.
 */
using System;

namespace QuickBooksAdapter {
    interface IJobState {
        void Start();
        bool IsRunning();
        string Message();
        JsonFragmentList<IStringStore> GetOutput();
        JsonFragmentList<IStringStore> GetErrors();
        ResultColumns GetColumns();
        Exception LastError();
    }
}
