/*
 * Builds ParsedError exceptions from error entries and decides whether an exception is known:
 * either a ParsedError, or a DiagnosticException whose context is a FallbackError.
 */
namespace JiraConnector
{
    internal sealed class ErrorFactory : ExceptionFactory {
        public static BatchException Create(ErrorEntry entry)
        {
            BatchException error = new ParsedError(ExceptionFactory.GetMessage(entry, null), ExceptionFactory.GetDetails(entry, null));
            return error;
        }
        public static bool IsKnownError(BatchException error)
        {
            // A DiagnosticException is judged only by its context; a null error fails both type
            // tests, giving false.
            if (error is DiagnosticException)
            {
                DiagnosticException diagnostic = (DiagnosticException) error;
                return diagnostic.GetContext() is FallbackError;
            }
            return error is ParsedError;
        }
        public ErrorFactory() { }
    }
}
