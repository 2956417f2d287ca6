using System;

namespace frp240r
{
    sealed class YTA : Exception
    {
        private string text;

        public YTA(string message)
        {
            text = message;
        }

        public string h()
        {
            var ret = text;
            return ret;
        }
    }
}
