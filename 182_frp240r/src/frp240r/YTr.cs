using System;

namespace frp240r
{
    sealed class YTr : Exception
    {
        private bool remote;
        private string message;

        public YTr(bool isremote)
        {
            remote = isremote;
        }

        public YTr(bool isremote, string message)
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
