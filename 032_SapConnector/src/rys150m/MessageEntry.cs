/*
 * Message entry whose three constructors each only forward to qFd.
 */
namespace rys150m
{
    internal class MessageEntry : qFd
    {
        /// <summary>
        /// Default form passes code zero to base.
        /// </summary>
        public MessageEntry() : base(0)
        {
        }

        public MessageEntry(int code, string text) : base(code, text)
        {
        }

        public MessageEntry(string text) : base(text)
        {
        }
    }

}
