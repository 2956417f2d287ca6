using System;

namespace frp240r
{
    sealed class ChannelAccessException : Exception
    {
        private bool remote;
        private string message;

        public ChannelAccessException(bool isremote)
        {
            remote = isremote;
        }

        public ChannelAccessException(bool isremote, string message)
        {
            remote = isremote;
            this.message = message;
        }

        public bool f()
        {
            return remote;
        }

        public string I()
        {
            return message;
        }
    }
}
