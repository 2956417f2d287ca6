/*
 * Wraps three XnD base constructors; the parameterless one passes the single value 0.
 */
namespace meltevik
{
    using Microsoft.VisualBasic;

    internal class MessageItem : XnD
    {
        public MessageItem() : base(0)
        {
        }

        public MessageItem(int code, string message)
            : base(code, message)
        {
        }

        /// <summary>
        /// The message-only form passes no code to the base.
        /// </summary>
        public MessageItem(string message) : base(message)
        {
        }
    }
}
