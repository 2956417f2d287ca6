/*
 * Exception whose text is kept in its own field and read through h; it is never passed to the base
 * Exception.
 */
using System;

namespace frp240r
{
    sealed class ChannelBusyException : Exception
    {
        private string text;

        public ChannelBusyException(string message)
        {
            text = message;
        }

        public string h()
        {
            return text;
        }
    }
}
