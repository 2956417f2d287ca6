using System;

namespace fpp240k
{
    internal sealed class HeT : Exception
    {
        private string value;

        public HeT(string value)
        {
            this.value = value;
        }

        public string T()
        {
            return value;
        }
    }
}
