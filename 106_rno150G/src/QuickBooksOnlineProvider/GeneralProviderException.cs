/*
 * Offers three ways to build a provider exception, each constructor forwarding its arguments
 * unchanged to the base.
 */
namespace QuickBooksOnlineProvider
{
    class GeneralProviderException : ProviderException
    {
        /// <summary>
        /// Supplies code 0 to the base, with no message.
        /// </summary>
        public GeneralProviderException()
            : base(0)
        {
        }
        public GeneralProviderException(int code, string message)
            : base(code, message)
        {
        }
        public GeneralProviderException(string message)
            : base(message)
        {
        }
    }
}
