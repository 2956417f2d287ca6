/*
 * Exception type that Create returns; IsKnownError counts every instance as known.
 */
namespace JiraConnector
{
    internal sealed class ParsedError : BatchException
    {
        public ParsedError(string message, string details) : base(message, details) { }
    }
}
