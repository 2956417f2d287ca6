/*
 * Logs a query text or an exception at an integer level.
 */
using System;

namespace DataProviderSettings {
    internal interface IErrorSink {
        void LogQuery(string query, int level);
        void LogException(Exception e, int level);
    }
}
