/*
 * Offers three ways to create a message item, each forwarding its arguments straight to the
 * matching base constructor.
 */
namespace NetSuiteConnector
{
    internal class MessageItem : mle
    {

        public MessageItem()
            : base(0)
        {
        }

        public MessageItem(int code, string message)
            : base(code, message)
        {
        }

        public MessageItem(string message)
            : base(message)
        {
        }
    }
}
