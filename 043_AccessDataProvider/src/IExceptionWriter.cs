/*
 * Writes an exception, a bare message, or a message tagged with its source.
 */
using System;

namespace AccessDataProvider {
    internal interface IExceptionWriter {
        void Write(Exception exception);
        void Write(string message);
        void Write(string source, string message);
    }
}
