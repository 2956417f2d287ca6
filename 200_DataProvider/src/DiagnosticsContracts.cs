/*
 * Declares two reporting contracts with no behaviour of their own. IErrorSink2 takes message
 * strings at several levels plus one coded form, with parameterless Commit and Reset.
 * IDiagnosticsReporter takes messages against statements, schema rows, cursors, or an exception
 * with its ResultSet, and offers a string-returning GetReportText and ClearReport.
 */
using System;

namespace DataProvider
{
  internal interface IErrorSink2
  {
    void LogDebug(string message);
    void Commit();
    void LogWarning(string message);
    void LogCoded(int code, string message);
    void LogError(string message);
    void LogTrace(string message);
    void Reset();
    void LogInfo(string message);
  }

  internal interface IDiagnosticsReporter
  {
    void ReportIssue(EvdeFenStatement statement, string message, bool value, int code);
    /// <summary>
    /// Execute is overloaded on EvdeFenStatement and ColumnSchemaRow with the same string argument,
    /// so a call with a bare null first argument is ambiguous and needs a cast.
    /// </summary>
    void Execute(EvdeFenStatement statement, string text);
    void AddSlice(EvdeFenStatement statement, string text, int count);
    void Execute(ColumnSchemaRow row, string text);
    void Note(string text);
    void ReportException(Exception exception, ResultSet result);
    void ReportNamed(string name, TraceLevel level);
    void AddMessage(int code, string message);
    void ReportSymbol(ICursorState cursor, ArgumentKind kind);
    void ReportLocation(EvdeFenStatement statement);
    void ReportAll();
    string GetReportText();
    void ClearReport();
  }
}
