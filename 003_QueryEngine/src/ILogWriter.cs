/*
 * Declares logging of exceptions, plain messages and messages with a category.
 */
using System;

namespace QueryEngine {
internal interface ILogWriter {
void LogException(Exception error);

void LogMessage(string message);

void LogEntry(string category, string message);
}
}
