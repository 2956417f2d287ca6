/*
 * Pairs a numeric code with message text and passes both to the base constructor.
 */
namespace NetSuiteConnector
{

    internal class CodedMessageItem : mle
    {
        // Methods
        public CodedMessageItem(int code, string message) : base(code, message)
        {
        }
    }
}
