/*
 * Carries a numeric code and message, handing both unchanged to the base exception.
 */
namespace QuickBooksOnlineProvider
{
    class CodedProviderException : ProviderException
    {
        public CodedProviderException(int code, string message) : base(code, message)
        {
        }
    }

}
