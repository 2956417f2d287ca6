/*
 * Builds an error from a numeric code and a message, passing both unchanged to the CodedErrorBase
 * constructor.
 */
namespace SalesforceConnector
{
    internal class CodedError : CodedErrorBase
    {
        public CodedError(int code, string message) : base(code, message) { }
    }
}
