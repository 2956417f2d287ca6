/*
 * Empty context type; IsKnownError treats a DiagnosticException carrying it as known.
 */
namespace JiraConnector
{
    internal sealed class FallbackError : ErrorContext
    { }
}
