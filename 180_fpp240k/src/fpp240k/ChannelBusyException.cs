/*
 * Exception holding one string from its constructor, returned unchanged by T; the base Exception
 * message is left at its default.
 */
using System;

namespace fpp240k
{
    internal sealed class ChannelBusyException : Exception
    {
        private string value;

        public ChannelBusyException(string value)
        {
            this.value = value;
        }

        public string T()
        {
            return value;
        }
    }
}
