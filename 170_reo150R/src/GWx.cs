using System;

namespace reo150R
{
    internal sealed class GWx : Exception
    {
        private int code;

        public GWx(int code, string message) : base(message)
        {
            this.code = code;
        }
    }
}
