/*
 * Accumulates error state: an error flag, message, results, warnings, severity and the underlying
 * exception, all removed by Clear.
 */
using System;

namespace AccessDataProvider {
    internal interface IErrorInfo {
        void Clear();
        bool HasErrors();
        string GetMessage();
        ResultList<ResultInfo> GetResults();
        ResultList<ResultInfo> GetWarnings();
        ErrorSeverity GetSeverity();
        Exception GetException();
    }
}
