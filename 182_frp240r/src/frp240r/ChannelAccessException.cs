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
            var ret = remote;
            return ret;
        }

        public string I()
        {
            var ret = message;
            return ret;
        }
    }
}
